// Stands in for Xceed.Wpf.Toolkit.Core.Input: the argument of InputValidationError, raised when typed text is not a value.
using System;

namespace Xceed.Wpf.Toolkit.Core.Input
{
    public delegate void InputValidationErrorEventHandler(object sender, InputValidationErrorEventArgs e);

    public class InputValidationErrorEventArgs : EventArgs
    {
        public InputValidationErrorEventArgs(Exception e)
        {
            Exception = e;
        }

        public Exception Exception { get; private set; }
    }
}
