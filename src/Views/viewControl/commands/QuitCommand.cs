using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class QuitCommand : ICommand
    {
        private MainViewController _controller;

        /// <summary>
        /// The controller is read from Instance once, so it must exist when the command is built.
        /// </summary>
        public QuitCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnQuitCommand();
        }
        public event EventHandler CanExecuteChanged;
    }
}
