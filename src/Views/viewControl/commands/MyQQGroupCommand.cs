/*
 * Always-enabled WPF command that calls OnMyQQGroupCommand on the controller singleton and ignores
 * the bound parameter.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class MyQQGroupCommand : ICommand
    {
        private MainViewController _controller;

        public MyQQGroupCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Uses the controller captured in the constructor, so a later change to Instance does not
        /// redirect this call.
        /// </summary>
        public void Execute(object parameter)
        {
            _controller.OnMyQQGroupCommand();
        }
        public event EventHandler CanExecuteChanged;
        protected virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
