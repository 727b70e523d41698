/*
 * Always-enabled WPF command that hands its bound parameter, cast to IneServer, to the
 * controller's OffTopLine.
 */
using cc.brirazo.evvetia.Models;
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class MenuOffTopCommand : ICommand
    {
        private MainViewController _controller;

        public MenuOffTopCommand()
        {
            _controller = MainViewController.Instance;
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The as cast yields null for a null or non-IneServer parameter, and that null is
            // passed on without a check.
            _controller.OffTopLine(parameter as IneServer);
        }
        public event EventHandler CanExecuteChanged;
    }
}
