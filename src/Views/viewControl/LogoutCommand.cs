using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl
{
    public class LogoutCommand : ICommand
    {
        private MainViewController _controller;

        public LogoutCommand(MainViewController controller)
        {
            _controller = controller;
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

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
