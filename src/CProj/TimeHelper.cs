/*
 * Frame rate of the game's logic loop and wall-clock helpers.
 */
using System;

namespace CProj
{
    public static class TimeHelper
    {
        public const int LogicFrameRate = 60;    //逻辑帧率（每秒帧数）

        /// <summary>
        /// 时间转为 Unix 时间戳（秒）
        /// </summary>
        public static long ConvertDateTimeInt(DateTime time)
        {
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();
            return (long)(time - startTime).TotalSeconds;
        }

        public static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }
    }
}
