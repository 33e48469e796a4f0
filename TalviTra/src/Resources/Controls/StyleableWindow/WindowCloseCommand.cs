/*
 * Closes the Window passed as the command parameter and ignores any other parameter, including
 * null. It always reports that it can execute, so CanExecuteChanged is never raised.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TalviTra.Resources.Controls.StyleableWindow
{
    public class WindowCloseCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            Window window = parameter as Window;
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
