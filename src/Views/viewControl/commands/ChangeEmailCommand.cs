/*
 * Always-enabled WPF command that forwards Execute to OnChangeEmailCommand and ignores the bound
 * parameter.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class ChangeEmailCommand : ICommand
    {
        private MainViewController _controller;

        /// <summary>
        /// Execute uses the reference taken here, so later changes to MainViewController.Instance
        /// are not seen.
        /// </summary>
        public ChangeEmailCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnChangeEmailCommand();
        }
        public event EventHandler CanExecuteChanged;
        protected virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
