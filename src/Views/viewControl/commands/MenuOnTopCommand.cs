/*
 * Always-enabled WPF command that passes its bound parameter, as an IneServer, to the controller's
 * OnTopLine.
 */
using System;
using System.Windows.Input;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class MenuOnTopCommand : ICommand
    {
        private MainViewController _controller;

        public MenuOnTopCommand()
        {
            _controller = MainViewController.Instance;
        }


        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A parameter of any other type becomes null through the as cast instead of throwing
            // InvalidCastException.
            _controller.OnTopLine(parameter as IneServer);
        }
        public event EventHandler CanExecuteChanged;
    }
}
