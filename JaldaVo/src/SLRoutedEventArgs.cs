using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    /// Used by SLAction
    public class SLRoutedEventArgs : RoutedEventArgs
    {
        // SLSBLArgs structure
        // Used for everything except MCRegister callback
        public SLCommandArgs m_args { get; set; }

        /// <summary>
        /// Wraps the command so a handler of the shared routed event can read it from m_args.
        /// </summary>
        public SLRoutedEventArgs(SLRoutedEventCommands cmd, object slobject)
        {
            m_args = new SLCommandArgs(cmd, slobject);
        }
    }

    /// <summary>
    /// RoutedEventArgsW arg's
    /// Raised by SLAction.PerformW.
    /// </summary>
    public class RoutedEventArgsW : RoutedEventArgs
    {
        public RoutedEventArgsW m_args { get; set; }
        public RoutedEventArgsW()
        { }
    }
}
