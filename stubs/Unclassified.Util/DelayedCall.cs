// Stands in for the Unclassified.Util DelayedCall base class: a one-shot timer that calls OnFire
// after Milliseconds unless it was cancelled; derived classes post their callback to context.
using System.Threading;

namespace Unclassified.Util
{
    public class DelayedCall
    {
        /// <summary>
        /// The synchronization context of the thread that created the call.
        /// </summary>
        protected SynchronizationContext context;
        protected readonly object timerLock = new object();
        protected bool isCancelled;
        private System.Timers.Timer timer;
        private int milliseconds;

        protected DelayedCall()
        {
        }

        protected static void PrepareDCObject(DelayedCall dc, int milliseconds, bool async)
        {
            dc.context = SynchronizationContext.Current ?? new SynchronizationContext();
            dc.timer = new System.Timers.Timer { AutoReset = false };
            dc.timer.Elapsed += (s, e) => dc.Fire();
            dc.Milliseconds = milliseconds;
        }

        /// <summary>
        /// The delay; 0 fires at once (after 1 ms).
        /// </summary>
        public int Milliseconds
        {
            get { lock (timerLock) return milliseconds; }
            set
            {
                lock (timerLock)
                {
                    milliseconds = value;
                    timer.Interval = System.Math.Max(1, value);
                }
            }
        }

        public void Start()
        {
            lock (timerLock)
            {
                isCancelled = false;
                timer.Start();
            }
        }

        public void Cancel()
        {
            lock (timerLock)
            {
                isCancelled = true;
                timer.Stop();
            }
        }

        private void Fire()
        {
            lock (timerLock)
            {
                if (isCancelled)
                    return;
            }
            OnFire();
        }

        /// <summary>
        /// Called when the timer has fired without being cancelled.
        /// </summary>
        protected virtual void OnFire()
        {
        }
    }
}
