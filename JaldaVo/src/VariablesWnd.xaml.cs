/*
 * Hosts the VariableList control in a resizable, draggable window that closes itself when the
 * pointer moves away. ShowVariables wires the list's events, starts its search and a one-second
 * timer, and records the cursor position. Each tick shows the window once the list has rows. After
 * the cursor has moved with the left button up, a tick raises VariableNotifyEnd when the cursor is
 * far outside the list. A chosen variable is passed on through VariableSelected and, when a native
 * callback pointer is set, sent through SLAction. Stopping the list raises WndClosed and closes
 * the window.
 */
using Lucene.Net.Documents;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for VariablesWnd.xaml
    /// </summary>
    public partial class VariablesWnd : Window
    {

        System.Windows.Threading.DispatcherTimer dispatcherTimer;
        
        /// <summary>
        /// Matches the Win32 layout that GetCursorPos fills in; the implicit conversion lets it be
        /// passed to WPF hit testing.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
            public static implicit operator System.Windows.Point(POINT point)
            {
                return new System.Windows.Point(point.X, point.Y);
            }
        }
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool GetCursorPos(out POINT lpPoint);
        
        /// <summary>
        /// Carries out resizing, cursor changes and dragging for the mouse handlers below.
        /// </summary>
        WindowResizer ob;
        public object parentWnd;
        /// <summary>
        /// Set by OnClosed; keeps the timer from showing the window again.
        /// </summary>
        bool bClosed;
        AnimationWindow Anim;
        /// <summary>
        /// Cursor position when ShowVariables ran; the leave check waits until the cursor differs
        /// from it.
        /// </summary>
        POINT MouseOnStart;

        public VariablesWnd()
        {
            InitializeComponent();

            ob = new WindowResizer(this);
        }
        
        public event EventHandler VariableSelected;
        public event EventHandler VariableNotifyEnd;
        public event EventHandler WndClosed;
        /// <summary>
        /// Native callback address; when nonzero, a selected Variable's text is sent to it.
        /// </summary>
        public nint m_pSelVarCallback = new IntPtr(0);

        private void Resize(object sender, MouseButtonEventArgs e)
        {    
            ob.resizeWindow(sender);       
        }

        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            ob.displayResizeCursor(sender);            
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            ob.resetCursor();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            ob.dragWindow();     
        }

        public void SetIndexer(Indexer idx)
        {
            this.Variables.idx = idx;
        }
        
        /// <summary>
        /// Raised by the list when it stops; notifies WndClosed listeners before closing.
        /// </summary>
        public void UserStopped(Object sender, EventArgs e)
        {
            if (WndClosed != null)
                WndClosed(sender, e);
            this.Close();

        }

        /// <summary>
        /// Wires the list's events to this window and starts the list's search, then starts the
        /// one-second timer that shows and closes the window, and records the starting cursor
        /// position.
        /// </summary>
        public void ShowVariables(int varID, string seperator, string varsTxt, string Filter = null)
        {
            Variables.StoppedByUser += new EventHandler(this.UserStopped);
            this.Variables.ShowQuery(varID, seperator, varsTxt, Filter);
            Variables.VariableSelected += new EventHandler(this.OnVariableSelected);
            Variables.ItemsNotification += new VariableList.ItemsNotificationHandler(this.SetHeight);
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(this.dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start();
            GetCursorPos(out MouseOnStart);
        }

        private void Variables_VariableFound(object sender, EventArgs e)
        {
            this.Show();
        }

        public void BeforeStoped()
        {
            Variables.StopCalled();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The sender is the selected row, so only a Variable reaches the native callback; the
        /// event is forwarded either way.
        /// </summary>
        public void OnVariableSelected(object sender, EventArgs e) 
        {
            if (m_pSelVarCallback != new IntPtr(0) && sender is Variable)
            {
                Variable var = sender as Variable;
                SLSelectVariablesCallback cbVarsArg = new SLSelectVariablesCallback(m_pSelVarCallback, var.Context);
                SLCommandArgs selVarCmdArg = new SLCommandArgs(SLRoutedEventCommands.VariableSelectedCallback, cbVarsArg, null);

                SLAction action = new SLAction();
                action.DoAction(selVarCmdArg);

            }
            if (VariableSelected != null)
                VariableSelected(sender, e);
        }
        
        /// <summary>
        /// Twenty units per row plus 32, capped at 220; for example, 5 rows give 132, and 10 rows
        /// would give 232, which is capped to 220.
        /// </summary>
        public void SetHeight(Object sender, VariableListEventArgs e)
        {
            double height = e.Elements * 20;
            height += 32;
            this.Height = Math.Min(height, 220);
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (!this.IsVisible && Variables.GetCount() > 0 && (!bClosed) ) {
                this.Show(); 
            }
            if (this.IsVisible) {
                if (Anim != null)
                {
                    Anim.CloseWindow();
                    Anim = null;
                }
                // The check runs only while the left button is up, so dragging or resizing does
                // not end the list.
                if (System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
                {
                    POINT pt;
                    GetCursorPos(out pt);
                    if ((MouseOnStart.X != pt.X) || (MouseOnStart.Y != pt.Y))
                    {
                        HitTestResult htr = VisualTreeHelper.HitTest(this, pt);
                        if (htr != null)
                            htr.ToString();

                        if (this.IsMouseDirectlyOver)
                            return;

                        // Left and Top are in WPF units, so they are converted to pixels before
                        // being subtracted from the screen cursor position, giving the cursor's
                        // offset from the window's corner.
                        PointsToPixConverter conv = new PointsToPixConverter();
                        pt.X = pt.X - (int)conv.PointsToPixels(Left, PointsToPixConverter.LengthDirection.Horizontal);
                        pt.Y = pt.Y - (int)conv.PointsToPixels((int)Top, PointsToPixConverter.LengthDirection.Vertical);
                        Trace.WriteLine(String.Format("{0},{1} Vaiables Wnd", pt.X, pt.Y));


                        // The cursor counts as gone when it is more than 40 pixels above or left
                        // of the window, or more than 90 right of or 20 below the list's size in
                        // pixels.
                        if (pt.X < -40 || pt.Y < -40 ||
                            pt.X > (int)conv.PointsToPixels((int)Variables.ActualWidth, PointsToPixConverter.LengthDirection.Horizontal) + 90 ||
                            pt.Y > (int)conv.PointsToPixels((int)Variables.ActualHeight, PointsToPixConverter.LengthDirection.Vertical) + 20)
                        {
                             Trace.WriteLine("Should Close!");
                            VariableNotifyEnd(this, EventArgs.Empty);
                        }
                    }

                }
            }
                                   
        }

        public bool IsClosed()
        {
            return bClosed;
        }

        /// <summary>
        /// Stops the timer so no tick shows or tests a closed window.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            this.bClosed = true;
            this.dispatcherTimer.Stop();
            if (Anim != null)
            {
                Anim.CloseWindow();
                Anim = null;
            }
        }

        public void SetFocusAndSelectOne()
        {
            Variables.SetFocusAndSelectOne();
        }

    }

    /// <summary>
    /// Carries the grid's item count for SetHeight.
    /// </summary>
    public class VariableListEventArgs : EventArgs
    {
        public double Elements;
        public VariableListEventArgs(double ElementsInList)
        {
            Elements = ElementsInList;
        }

    }

    public class Variable
    {
        public int ID { get; set;}
        public string Context { get; set; }

    }

    /// <summary>
    /// Inclusive bounds of one Sys range parsed from the range list.
    /// </summary>
    public class QRange
    {
        public int begin { get; set;}
        public int end { get; set;}
    }

}
