using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IXRINO
{
    /// <summary>
    /// Progress bars by number for long database tasks that run on the UI thread: the caller sets
    /// CurValue[n] and calls Update(n), which shows the value and lets the window redraw.
    /// </summary>
    public static class IXRINO_WPFProgressBarUpdate
    {
        private static readonly List<ProgressBar> m_Bars = new List<ProgressBar>();
        public static List<int> CurValue = new List<int>();

        public static int New(ProgressBar bar, int nMin, int nMax, int nCur)
        {
            bar.Minimum = nMin;
            bar.Maximum = nMax;
            m_Bars.Add(bar);
            CurValue.Add(nCur);
            return m_Bars.Count - 1;
        }

        public static void Update(int nBar)
        {
            ProgressBar bar = m_Bars[nBar];
            bar.Value = CurValue[nBar];
            bar.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }
    }
}
