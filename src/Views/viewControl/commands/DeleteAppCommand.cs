/*
 * WPF command bound to the controller singleton at construction. CanExecute returns true for any
 * parameter, including null.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class DeleteAppCommand : ICommand
    {
        private MainViewController _controller;

        public DeleteAppCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {

        }
        /// <summary>
        /// Never raised here, so bound controls keep their enabled state.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
