/*
 * Runs actions once after a delay, counted in logic frames (TimeHelper.LogicFrameRate a second), so it
 * keeps going while Time.timeScale is 0. GameController calls OnLogicLoop every frame.
 */
using System;
using System.Collections.Generic;
using CommonWorkFlow;
using UnityEngine;

namespace CProj
{
    /// <summary>
    /// Due times are absolute logic-frame indices. Schedule adds to the index from the last
    /// OnLogicLoop, so calls before the first loop count from 0.
    /// </summary>
    public class LogicScheduler
    {
        private class ScheduleItem
        {
            public Callback action;
            public int runIndex;    //到期的逻辑帧
            public string key;
            public bool dropped;
        }

        private List<ScheduleItem> mItems = new List<ScheduleItem>();
        /// <summary>
        /// Items due this frame sit here while they run, which lets UnSchedule cancel them from
        /// inside another callback.
        /// </summary>
        private List<ScheduleItem> mRunning = new List<ScheduleItem>();
        private int mLoopIndex;

        /// <summary>
        /// delay 秒后执行一次；key 不为空时替换同 key 的未执行项
        /// </summary>
        public void Schedule(Callback action, float delay, string key = "")
        {
            if (action == null)
                return;
            if (!string.IsNullOrEmpty(key))
                this.UnSchedule(key);
            // At least one frame, so a zero delay runs on the next loop. At loop 100, a delay of
            // 0.5 s is 30 frames, giving runIndex 130.
            int frames = Mathf.Max(1, Mathf.RoundToInt(delay * TimeHelper.LogicFrameRate));
            this.mItems.Add(new ScheduleItem { action = action, runIndex = this.mLoopIndex + frames, key = key });
        }

        public void UnSchedule(string key)
        {
            if (string.IsNullOrEmpty(key))
                return;
            for (int i = this.mItems.Count - 1; i >= 0; i--)
            {
                if (this.mItems[i].key == key)
                    this.mItems.RemoveAt(i);
            }
            // 本帧已到期但还没执行的也取消
            for (int i = 0; i < this.mRunning.Count; i++)
            {
                if (this.mRunning[i].key == key)
                    this.mRunning[i].dropped = true;
            }
        }

        public void OnLogicLoop(int loopIndex)
        {
            this.mLoopIndex = loopIndex;
            // Due items move to mRunning; the rest are compacted forward in place, keeping their
            // order, and the tail is cut off.
            this.mRunning.Clear();
            int keep = 0;
            for (int i = 0; i < this.mItems.Count; i++)
            {
                ScheduleItem item = this.mItems[i];
                if (item.runIndex <= loopIndex)
                    this.mRunning.Add(item);
                else
                    this.mItems[keep++] = item;
            }
            this.mItems.RemoveRange(keep, this.mItems.Count - keep);

            // 执行中新加的项最早下一帧才到期
            for (int i = 0; i < this.mRunning.Count; i++)
            {
                ScheduleItem item = this.mRunning[i];
                if (item.dropped)
                    continue;
                // Marking before the call means a later UnSchedule of the same key in this frame
                // has nothing left to cancel.
                item.dropped = true;
                try
                {
                    item.action();
                }
                catch (Exception e)
                {
                    // An exception is logged and the remaining due items still run.
                    Debug.LogException(e);
                }
            }
            this.mRunning.Clear();
        }
    }
}
