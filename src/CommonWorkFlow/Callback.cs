/*
 * Declares callback delegates taking zero to four arguments, and an event contract in which
 * ListenerDel<T> listeners are added, removed, checked for and dispatched or invoked by a string
 * key, each receiving that key and the event object.
 */
namespace CommonWorkFlow
{
    public delegate void Callback();
    public delegate void Callback<T>(T arg1);
    public delegate void Callback<T, U>(T arg1, U arg2);
    public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
    public delegate void Callback<T, U, V, Y>(T arg1, U arg2, V arg3, Y arg4);

    public interface IEventMonitor<T>
    {
        bool HasDBEventListent(string keyName);
        void DispatchDBEvent(string keyName, T cEventObj);
        void InvokeDBEvent(string keyName, T cEventObj);
        void AddDBEventListener(string keyName, ListenerDel<T> listener);
        void RemoveDBEventListener(string keyName, ListenerDel<T> listener);
    }

    public delegate void ListenerDel<T>(string keyName, T cEventObj);
}
