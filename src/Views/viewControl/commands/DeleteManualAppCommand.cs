/*
 * WPF command that takes the MainViewController singleton at construction and reports itself
 * executable for every parameter, null included.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class DeleteManualAppCommand : ICommand
    {
        private MainViewController _controller;

        public DeleteManualAppCommand()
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
        /// Nothing in this class raises it, so bound controls stay enabled.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
