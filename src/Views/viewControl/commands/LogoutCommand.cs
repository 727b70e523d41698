using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class LogoutCommand : ICommand
    {
        private MainViewController _controller;

        public LogoutCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The bound parameter is ignored; logout always goes to OnEvvetiaLogoutCommand on the
        /// controller captured when this command was constructed.
        /// </summary>
        public void Execute(object parameter)
        {
            _controller.OnEvvetiaLogoutCommand();
        }
        public event EventHandler CanExecuteChanged;
        protected virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
