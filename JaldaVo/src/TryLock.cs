using System;
using System.Threading;

namespace JaldaVo
{
    /// <summary>
    /// Try obtaining a lock of an object.
    /// If successful, the lock is released when the objects goes out of scope.
    /// </summary>
    /// <example>
    /// var obj = new Object();
    /// using (var tryLock = new TryLock(obj){
    ///     if (tryLock.HasLock){
    ///         //Do stuff w/ lock
    ///     }
    ///     else {
    ///         //Couldn't obtain lock
    ///     }
    /// }
    /// </example>
    public class TryLock : IDisposable
    {
        public bool HasLock { get; private set; }
        private Object locked;

        /// <summary>
        /// This never waits. If another thread holds the lock, HasLock stays false and Dispose does
        /// nothing. The thread that already owns it succeeds again, because Monitor is reentrant.
        /// </summary>
        public TryLock(Object obj)
        {
            if (Monitor.TryEnter(obj))
            {
                HasLock = true;
                locked = obj;
            }
        }

        /// <summary>
        /// Must run on the thread that took the lock, or Monitor.Exit throws. Further calls do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (HasLock)
            {
                Monitor.Exit(locked);
                locked = null;
                HasLock = false;
            }
        }
    }
}
