/*
 * Always-enabled WPF command that calls OnModifyPasswordCommand on the controller singleton
 * captured at construction and ignores the parameter.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class ModifyPasswordCommand : ICommand
    {
        private MainViewController _controller;

        public ModifyPasswordCommand()
        {
            _controller = MainViewController.Instance;
        }


        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnModifyPasswordCommand();
        }
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Guards against an empty invocation list, where calling the delegate would throw
        /// NullReferenceException.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
