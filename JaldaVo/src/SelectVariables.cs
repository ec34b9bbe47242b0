/*
 * Command that can always run and shows its parameter's text in a message box, or "null" when no
 * parameter is given.
 */
using System;
using System.Windows.Input;

namespace JaldaVo
{
    class SelectVariables : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            Xceed.Wpf.Toolkit.MessageBox.Show((parameter ?? "null").ToString());
        }
    }
}
