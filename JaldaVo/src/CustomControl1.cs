/*
 * Defines a WPF control with no members of its own, whose look comes entirely from a default style
 * keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    //------------------------------------------------------------------------------
    // Class Name:	    CustomControl1
    // Namespace : 	    JaldaVo
    //------------------------------------------------------------------------------
    public class CustomControl1 : Control
    {
        //--------------------------------------------------------------------------
        // Function Name:	 static CustomControl1
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        static CustomControl1()
        {
            // Overriding the default style key makes WPF look up the theme style registered for
            // this type; without it the lookup would use the key inherited from Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomControl1), new FrameworkPropertyMetadata(typeof(CustomControl1)));
        }
    }
}
