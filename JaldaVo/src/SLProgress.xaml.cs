/*
 * A progress dialog control hosted in an SLWindow, with text, a remaining-time line, a progress
 * bar and an optional Cancel button. Show centers it on a frame and records the instance in a
 * static list, returning its index as a handle. GetProgBar looks instances up by that handle and
 * RemoveProgBar clears their slots. A Cancel click only sets CancelClicked and disables the
 * button, so stopping the work is left to whoever reads the flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
	/// <summary>
	/// Interaction logic for SLProgress.xaml
	/// </summary>
	public partial class SLProgress : UserControl
	{
        private string _Caption;

        private SLWindow progWin;
        private bool _CancelClicked = false;
        /// <summary>
        /// Static registry; an instance's index in this list is the handle that Show returns.
        /// </summary>
        private static List<SLProgress> progBars = new List<SLProgress>();
        private string _sCancelButtonText = "";

        public bool CancelClicked
        {
            get
            {
                return _CancelClicked;
            }

            set
            {
                _CancelClicked = value;
            }
        }

        public string Caption
        {
            get
            {
                return _Caption;
            }

            set
            {
                _Caption = value;
                progWin.Caption = Caption;
            }
        }

        public string InnerText
        {
            set { Text.Text = value; }
        }

        public string RemainingText
        {
            set { Remaining.Text = value; }
        }

        public string CancelButtonText
        {
            // Only stores the text; the button's content changes through SetCancelButtonText.
            get { return _sCancelButtonText; }
            set { _sCancelButtonText = value; }
        }


        public int MaxVal
        {
            set { Progress.Maximum = value; }
        }

        public int Position
        {
            set { Progress.Value = value; }
        }

        public void ShowHideCancel(bool bVisible)
        {
            if (bVisible)
            {
                CancelArea.Visibility = Visibility.Visible;
            }
            else
            {
                CancelArea.Visibility = Visibility.Collapsed;
            }
        }

		public SLProgress()
		{
			this.InitializeComponent();

            progWin = new SLWindow();
            Text.Text = "";
        }

        public int Show(FrameworkElement MainFrame)
        {
            progWin.Attatch(this);
            progWin.Caption = Caption;
            progWin.Width = 400;
            progWin.ShowControl(MainFrame);

            // Centers the 400-wide window: on a 1000-wide frame the left edge is at 500 − 200 =
            // 300, and the top sits 100 above the vertical center.
            System.Windows.Controls.Canvas.SetLeft(progWin.Wnd, (MainFrame.ActualWidth / 2) - 200);
            System.Windows.Controls.Canvas.SetTop(progWin.Wnd, (MainFrame.ActualHeight / 2) - 100);


            progBars.Add(this);
            // Normally the last index; showing the same instance again adds a second entry but
            // returns the first index.
            return progBars.IndexOf(this);
        }

        public void DestroyWnd()
        {
            progWin.DestroyWnd();
        }

        public static SLProgress GetProgBar(int idx)
        {
            // A negative index gives null, and an index past the end throws.
            if (idx > -1)
                return progBars[idx];
            else
                return null;
        }


        public static SLProgress RemoveProgBar(int idx)
        {
            // The slot is set to null rather than removed, so later indices stay valid and
            // GetProgBar returns null for this one; the method always returns null.
            progBars[idx] = null;
            return null;
        }

        private void CancelBtnClicked(object sender, RoutedEventArgs e)
        {
            CancelClicked = true;
            // After one click the button is disabled, and CancelClicked stays true until some code
            // assigns it again.
            CancelBtn.IsEnabled = false;
        }
        public void SetCancelButtonText(string sCancelButtonText)
        {
            // Null or empty text leaves both the button and CancelButtonText unchanged.
            if (!string.IsNullOrEmpty(sCancelButtonText))
            {
                CancelBtn.Content = sCancelButtonText;
                CancelButtonText = sCancelButtonText;
            }
        }

        public void SetProgBarVisibility(bool bVisible)
        {
            progWin.Visibility = bVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
