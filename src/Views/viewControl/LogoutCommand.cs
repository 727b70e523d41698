using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl
{
    public class LogoutCommand : ICommand
    {
        public LogoutCommand(MainViewController controller)
        {
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// MyMainViewModel creates this before MainViewController exists, so the logout goes to
        /// MainViewController.Instance at the time of the click.
        /// </summary>
        public void Execute(object parameter)
        {
            MainViewController.Instance.OnEvvetiaLogoutCommand();
        }

        public event EventHandler CanExecuteChanged;
    }
}
