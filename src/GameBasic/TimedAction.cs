/*
 * A delayed action: Update(), called once a frame by its owner, runs it once when its time is up.
 */
using CommonWorkFlow;
using UnityEngine;

namespace GameBasic
{
    public class TimedAction
    {
        private Callback mAction;
        private float mDelay;   //剩余时间（秒，不受 timeScale 影响）
        private bool mDone;

        public TimedAction(Callback action, float delay)
        {
            this.mAction = action;
            this.mDelay = delay;
        }

        public void Update()
        {
            if (this.mDone)
                return;
            this.mDelay -= Time.unscaledDeltaTime;
            if (this.mDelay > 0)
                return;
            this.mDone = true;
            if (this.mAction != null)
                this.mAction();
        }
    }
}
