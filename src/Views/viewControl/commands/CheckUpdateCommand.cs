/*
 * Always-enabled WPF command whose Execute calls OnCheckUpdateCommand on the controller singleton
 * and ignores its parameter.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class CheckUpdateCommand : ICommand
    {
        private MainViewController _controller;

        public CheckUpdateCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnCheckUpdateCommand();
        }
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Checks for subscribers first, since invoking a null delegate would throw
        /// NullReferenceException. Being protected virtual, it lets a subclass raise or intercept
        /// the notification.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
