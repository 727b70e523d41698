/*
 * Always-enabled WPF command that forwards Execute to OnAboutCommand on the controller singleton
 * and ignores its parameter.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class AboutCommand : ICommand
    {
        private MainViewController _controller;

        /// <summary>
        /// Captures MainViewController.Instance once, so it must be set before construction. If it
        /// is null here, every Execute throws NullReferenceException.
        /// </summary>
        public AboutCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnAboutCommand();
        }
        public event EventHandler CanExecuteChanged;
        protected virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
