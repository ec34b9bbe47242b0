/*
 * Provides a process-wide lock object and a manual-reset event. Reset makes each later Wait block
 * until Set is called, and Set releases all waiting threads at once and keeps the event open.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;


namespace JaldaVo
{
    [Serializable]
    public class WorkingState
    {
        private static object _IsWorking = null;
        /// <summary>
        /// Starts signalled, so Wait returns at once until Reset is called.
        /// </summary>
        private static ManualResetEvent evtBusy = new ManualResetEvent(true);

        /// <summary>
        /// Created on the first read, after which the same object is returned, for use as a shared
        /// lock target.
        /// </summary>
        public static object IsWorking
        {
            get
            {
                if(_IsWorking == null)
                {
                    _IsWorking = new object();
                }
                return _IsWorking;
            }
        }


        public static void Set()
        {
            evtBusy.Set();
        }

        public static void Reset()
        {
            evtBusy.Reset();
        }

        public static void Wait()
        {
            evtBusy.WaitOne();
        }
    }
}
