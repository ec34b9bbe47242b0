/*
 * Holds a XAML-backed user control that makes the main frame window active when the mouse is
 * pressed on it. It also holds a tree view item subclass that carries extra per-item data in
 * public fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using JaldaVo.Win32;

namespace JaldaVo
{
    /// <summary>
    /// This tree item can carry an ID string, a numeric index starting at 0 and a related framework
    /// element alongside its normal header and children; the ID and the element may be null.
    /// </summary>
    public class TreeViewItem1 : TreeViewItem
    {
        public string? ID;
        public int index = 0;
        public FrameworkElement? elem;
    }

    //------------------------------------------------------------------------------
    // Class Name:	    DialogSpace
    // Namespace : 	    JaldaVo
    //------------------------------------------------------------------------------
    public partial class DialogSpace : UserControl
    {
        //--------------------------------------------------------------------------
        // Function Name:	 DialogSpace
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public DialogSpace()
        {
            InitializeComponent();
        }

        //--------------------------------------------------------------------------
        // Function Name:	 MouseDownSetActiveWindow
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void MouseDownSetActiveWindow(object sender, MouseButtonEventArgs e)
        {
            // Passes the handle held in MainView.MainFrameHandle to User32.SetActiveWindow on each
            // mouse-down routed here, whatever button was pressed.
            User32.SetActiveWindow(MainView.MainFrameHandle);
        }
    }
}
