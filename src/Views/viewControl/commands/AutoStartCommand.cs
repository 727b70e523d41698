/*
 * Always-enabled WPF command that calls OnAutoStartCommand on the controller singleton captured at
 * construction.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class AutoStartCommand : ICommand
    {
        private MainViewController _controller;

        public AutoStartCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnAutoStartCommand();
        }
        /// <summary>
        /// No member here raises this event, so bound controls keep the first CanExecute result,
        /// which is always true.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
