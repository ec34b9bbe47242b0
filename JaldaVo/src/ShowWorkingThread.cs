/*
 * Runs a caller-supplied function on a new thread while the calling thread shows a wait cursor,
 * and shows a modal ShowWorking window if the work outlasts a short wait. ShowWorkingThreadArgs
 * carries the function, its argument, the window texts, two delays and the cancel settings. The
 * same instance is handed to the window, whose cancel button sets m_bCanceled on it.
 * RunFuncInThread returns true only when the worker thread has ended by the time it stops waiting.
 */
using System;
using System.Threading;
using System.Windows.Input;

namespace JaldaVo
{
    public class ShowWorkingThreadArgs
    {
        public ShowWorkingThreadArgs() 
        {
            Init();
        }
        /// <summary>
        /// Both delays start equal, so the window shows its full layout as soon as it appears;
        /// callers raise m_nShowfullDlgAfterMS afterwards to delay it.
        /// </summary>
        public ShowWorkingThreadArgs(System.Threading.ParameterizedThreadStart threadFunc, object threadArgs, string sTitle, string sText, bool bAllowCancel = false, uint nShowWorkingAfterMS = 0)
        {
            Init();
            m_threadFunc = threadFunc;
            m_threadArgs = threadArgs;
            m_sTitle = sTitle;
            m_sText = sText;
            m_bAllowCancel = bAllowCancel;
            m_nShowWorkingAfterMS = nShowWorkingAfterMS;
            m_nShowfullDlgAfterMS = nShowWorkingAfterMS;
        }

        /// <summary>
        /// m_nShowTitleDelayed is not reset here and keeps its default of zero.
        /// </summary>
        private void Init()
        {
            m_threadFunc = null;
            m_threadArgs = null;
            m_sTitle = "";
            m_sText = null;
            m_bAllowCancel = false;
            m_nShowWorkingAfterMS = 0;
            m_nShowfullDlgAfterMS = 0;
            m_bCanceled = false;
        }
        public System.Threading.ParameterizedThreadStart m_threadFunc;
        public object m_threadArgs;
        public string m_sTitle = "";
        public string m_sText;
        public uint m_nShowWorkingAfterMS;
        public uint m_nShowfullDlgAfterMS;
        public bool m_bAllowCancel;
        public int m_nShowTitleDelayed;
        /// <summary>
        /// Set by the window's cancel handler and read by its timer.
        /// </summary>
        public bool m_bCanceled;
    };

    public class ShowWorkingThread
    {
        /// <summary>
        /// Returns false for null args or a null function without starting a thread; otherwise it
        /// blocks the caller until the work ends, or until the user cancels when that is allowed.
        /// </summary>
        public static bool RunFuncInThread(object args)
        {
            if (args == null) return false;

            ShowWorkingThreadArgs twArgs = args as ShowWorkingThreadArgs;
            if (twArgs.m_threadFunc == null) return false;
            // Example: delays 0 and 0 become 200 and 200, and 100 and 1500 become 200 and 1500;
            // the full-layout delay never ends up below the first one.
            twArgs.m_nShowWorkingAfterMS = Math.Max(twArgs.m_nShowWorkingAfterMS, (uint)200);
            twArgs.m_nShowfullDlgAfterMS = Math.Max(twArgs.m_nShowWorkingAfterMS, twArgs.m_nShowfullDlgAfterMS);

            // Saved so that every exit path below can put back the previous override cursor.
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            bool bFinishedWell = false;
            try
            {
                Thread t = new Thread(twArgs.m_threadFunc);

                ShowWorking wDlg = new ShowWorking();
                t.Start(twArgs.m_threadArgs);
                // Short jobs finish within the wait and never show the window.
                if (t.Join((int)twArgs.m_nShowWorkingAfterMS))
                {
                    bFinishedWell = true;
                }
                else
                {
                    // Dialog could interrupt upcoming events, so cursor restored before
                    Mouse.OverrideCursor = cursor;
                    // Returns once the window closes: the thread has ended, m_bCanceled was set,
                    // or cancel was clicked.
                    wDlg.ShowDialog(t, twArgs);

                    // Without cancel, this polls every 200 ms until the thread ends, so the method
                    // never returns while the work is still running.
                    if (!twArgs.m_bAllowCancel)
                    {
                        // if we can't interrupt the thread, we wait until finished - or forever
                        while (t.IsAlive)
                        {
                            Thread.Sleep(200);
                        }
                    }
                    // The thread can only still be alive here when cancel is allowed, and in that
                    // case the result is false.
                    bFinishedWell = !t.IsAlive;
                    if (twArgs.m_bAllowCancel && t.IsAlive)
                    {
                        // Abort raises ThreadAbortException in the worker; the one-second sleep
                        // gives its catch and finally blocks time to run.
                        t.Abort();
                        Thread.Sleep(1000);                    //  allow cleaning
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while starting, joining, showing the window or aborting counts as
                // failure; the cursor is still restored below.
                bFinishedWell = false;
            }
            Mouse.OverrideCursor = cursor;

            return bFinishedWell;
        }

    }

}
