/*
 * Always-enabled WPF command that forwards Execute to OnFaqCommand on the controller singleton and
 * ignores the bound parameter.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class FaqCommand : ICommand
    {
        private MainViewController _controller;

        /// <summary>
        /// Reads Instance once. If the singleton is null at this point, every Execute throws
        /// NullReferenceException.
        /// </summary>
        public FaqCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnFaqCommand();
        }
        public event EventHandler CanExecuteChanged;
        protected virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
