/*
 * Measures wall time from construction to each Log call and writes the elapsed milliseconds as a
 * warning tagged with logTag, when they reach the threshold.
 */
using UnityEngine;
using System;

namespace CProj
{
    public struct TimerCounter
    {
        private string logTag;
        private DateTime orginTime;
        private float threshold;//阈值（单位毫秒）
        public TimerCounter(string logTag, float threshold = 0f)
        {
            this.logTag = logTag;
            // The start is taken once, so repeated Log calls each report the total since
            // construction, for example 120 ms and then 300 ms.
            this.orginTime = TimeHelper.GetCurrentTime();
            this.threshold = threshold;
        }
        public void Log()
        {
            var endtime = TimeHelper.GetCurrentTime();
            var offset = endtime - orginTime;
            var milliseconds = offset.TotalMilliseconds;
            if (milliseconds >= threshold)
                Debug.LogWarningFormat("Invoke:{0} 耗时:{1}毫秒", logTag, milliseconds);
        }
    }
}
