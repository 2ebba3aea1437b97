/*
 * GameAnalytics value sets passed as typed arguments. Each starts with Undefined = 0, so a default
 * or unset field reads Undefined rather than a real value.
 */
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start,
        Complete,
        Fail
    }

    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source,
        Sink
    }

    public enum GAGender
    {
        Undefined = 0,
        male,
        female
    }

    public enum GAErrorSeverity
    {
        Undefined = 0,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}
