/*
 * Defines a modal, topmost "working" window that watches a worker thread and closes itself.
 * ShowDialog stores the thread and the shared args and records the designed row heights. It
 * collapses the cancel, text and title rows that should not show yet, shrinks the window by their
 * heights, and makes it transparent when every row is hidden. It then starts a 200 ms timer. Each
 * tick closes the window once the thread has ended or m_bCanceled is set. When a delayed full
 * layout was requested, a tick restores the rows after the elapsed time passes the gap between the
 * two delays.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace JaldaVo
{
    // derived because this contains too much size in WPF, but Bitmap import takes to long for Serialize
    // It intends in loading by BitmapImage too...
    class SLImage : Image
    {
        /// <summary>
        /// Uses the bitmap's pixel size as the desired size, ignoring availableSize and DPI; a
        /// missing or non-bitmap source measures as 0 by 0.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = new Size();

            BitmapSource bitmapSource = Source as BitmapSource;
            if (bitmapSource != null)
            {
                size.Height = bitmapSource.PixelHeight;
                size.Width = bitmapSource.PixelWidth;
            }

            return size;
        }
    }



    /// <summary>
    /// Interaction logic for showworking.xaml
    /// </summary>
    public partial class ShowWorking : Window
    {
        /// <summary>
        /// Tick arrives through the window's message loop, so the handler runs on the dialog's
        /// thread and can touch controls directly.
        /// </summary>
        System.Windows.Forms.Timer _timerWatch = new System.Windows.Forms.Timer();
        Thread _watchedThread;
        ShowWorkingThreadArgs _ShowWorkingThreadArgs;
        /// <summary>
        /// Counts ticks; it is multiplied by the timer Interval to get elapsed milliseconds.
        /// </summary>
        ulong _nTimerCount = 0;      // stores delayed milliseconds
        /// <summary>
        /// These row heights hold the designed values captured in ShowDialog, so a tick can restore
        /// the collapsed rows.
        /// </summary>
        GridLength _TitleHeight = new GridLength(0);
        GridLength _TextHeight = new GridLength(0);
        GridLength _CancelBtnHeight = new GridLength(0);
        GridLength _GridLenZero = new GridLength(0);
        double _DlgHeight = 0;
        Brush _backGround = null;
        /// <summary>
        /// True while the delayed full layout has not been shown yet.
        /// </summary>
        bool _bWatchDlgRequired;

        public ShowWorking()
        {
            this.InitializeComponent();

            _watchedThread = null;
            _ShowWorkingThreadArgs = null;
            _timerWatch.Tick += timerMessage_Tick;
            _timerWatch.Interval = 200;         // 200ms should do, less means more screen work and more flickering
            _timerWatch.Stop();
        }


        /// <summary>
        /// With a thread given, the timer closes the window as soon as that thread is no longer
        /// alive.
        /// </summary>
        public void ShowDialog(Thread t, object workingThreadArgs)
        {
            _watchedThread = t;
            _ShowWorkingThreadArgs = workingThreadArgs as ShowWorkingThreadArgs;
            this.ShowDialog();
        }

        /// <summary>
        /// With no thread to watch, only m_bCanceled, the cancel button or CloseDialog end the
        /// window.
        /// </summary>
        public void ShowDialog(ref object workingThreadArgs)
        {
            _ShowWorkingThreadArgs = workingThreadArgs as ShowWorkingThreadArgs;
            this.ShowDialog();
        }

        /// <summary>
        /// Declared with new, so a call made through a plain Window reference skips this setup.
        /// </summary>
        public new bool? ShowDialog()
        {
            this.ShowInTaskbar = false;
            this.Topmost = true;
            _DlgHeight = this.Height;
            _TitleHeight = m_GridTitle.Height;
            _TextHeight= m_GridText.Height;
            _CancelBtnHeight = m_GridCancel.Height;
            _backGround = m_Grid.Background;
            this.m_Title.Text = "";
            this.m_Text.Text = "";

            // first try to hide optional elements
            double h = _DlgHeight;
            if (_ShowWorkingThreadArgs != null)
            {
                // Example: delays 200 and 1500 give a gap of 1300, so the cancel row stays hidden
                // at first. The subtraction is unsigned, and RunFuncInThread keeps it
                // non-negative.
                if (!_ShowWorkingThreadArgs.m_bAllowCancel || _ShowWorkingThreadArgs.m_nShowfullDlgAfterMS - _ShowWorkingThreadArgs.m_nShowWorkingAfterMS > 200)   // don't show LeadingDlg
                {
                    m_GridCancel.Height = _GridLenZero;
                    h -= _CancelBtnHeight.Value;
                }

                if (_ShowWorkingThreadArgs.m_sTitle != null)
                {
                    this.m_Title.Text = _ShowWorkingThreadArgs.m_sTitle;
                }

                if (_ShowWorkingThreadArgs.m_sText != null)
                {
                    this.m_Text.Text = _ShowWorkingThreadArgs.m_sText;
                }
                else
                {
                    m_GridText.Height = _GridLenZero;
                    h -= _TextHeight.Value;
                }

                // Applies only when the cancel row has been collapsed; the title row is hidden as
                // well, and the text row below.
                if (_ShowWorkingThreadArgs.m_nShowfullDlgAfterMS > 200 && m_GridCancel.Height == _GridLenZero)       // don't show LeadingDlg
                {
                    m_GridTitle.Height = _GridLenZero;
                    h -= _TitleHeight.Value;

                    // if the dlg should be hidden till late time, show only cancelBtn w/o text
                    if (m_GridText.Height.Value > _GridLenZero.Value)
                    {
                        m_GridText.Height = _GridLenZero;
                        h -= _TextHeight.Value;
                    }
                }

                if (_ShowWorkingThreadArgs.m_nShowfullDlgAfterMS > 200)       // don't show LeadingDlg
                {
                    _bWatchDlgRequired = true;
                }
            }

            // With every row collapsed, the window shows nothing visible during the first phase.
            if (m_GridTitle.Height == _GridLenZero && m_GridText.Height == _GridLenZero && m_GridCancel.Height == _GridLenZero)
            {
                m_Grid.Background = Brushes.Transparent;
                this.Background = Brushes.Transparent;
            }

            // Designed height minus the heights of the collapsed rows.
            this.Height = h;

            this.UpdateLayout();          // recalculate effective row heights to be settable
            _timerWatch.Start();

            return base.ShowDialog();          // kind of modal
        }


        #region Methods
        void title_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// The timer is stopped first, so no more ticks act on a closing window.
        /// </summary>
        public void CloseDialog()
        {
            _timerWatch.Stop();
            this.Close();
        }

        void timerMessage_Tick(object sender, EventArgs e)
        {
            _nTimerCount++;
            // The thread's end is checked before cancellation or layout, so a finished job closes
            // the window right away.
            if (_watchedThread != null && !_watchedThread.IsAlive)
            {
                CloseDialog();
                return;
            }

            if (_ShowWorkingThreadArgs != null && _ShowWorkingThreadArgs.m_bCanceled)
            {
                CloseDialog();
                return;
            }

            if (_bWatchDlgRequired)
            {
                // Example: with Interval 200 and delays 200 and 1500, the gap is 1300; tick 7
                // gives 1400, so the full layout appears about 1.4 s after the window opens.
                if (_ShowWorkingThreadArgs != null && (int)_nTimerCount * _timerWatch.Interval > (_ShowWorkingThreadArgs.m_nShowfullDlgAfterMS - _ShowWorkingThreadArgs.m_nShowWorkingAfterMS))
                {
                    if (_ShowWorkingThreadArgs.m_bAllowCancel)
                    {
                        m_GridCancel.Height = _CancelBtnHeight;
                    }
                    m_GridTitle.Height = _TitleHeight;

                    // Starts again from the designed height rather than the shrunken one.
                    double h = _DlgHeight;
                    if (!_ShowWorkingThreadArgs.m_bAllowCancel)
                    {
                        h -= _CancelBtnHeight.Value;
                    }
                    if (_ShowWorkingThreadArgs.m_sText != null)
                    {
                        this.m_Text.Text = _ShowWorkingThreadArgs.m_sText;
                        m_GridText.Height = _TextHeight;
                    }
                    else
                    {
                        m_Text.Height = _GridLenZero.Value;
                        h -= _TextHeight.Value;
                    }

                    this.Height = h;
                    m_Grid.Background = _backGround;
                    this.Background = _backGround;
                    // Cleared so the rows are restored only once.
                    _bWatchDlgRequired = false;
                }
            }
        }

        /// <summary>
        /// Closing the window hands control back to RunFuncInThread, which aborts the thread if it
        /// is still alive and cancel is allowed.
        /// </summary>
        void CancelClicked(object sender, MouseButtonEventArgs e)
        {
            if (_ShowWorkingThreadArgs != null)
            {
                _ShowWorkingThreadArgs.m_bCanceled = true;
            }
            CloseDialog();
        }
        #endregion
    }
}
