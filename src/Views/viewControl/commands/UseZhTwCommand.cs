/*
 * Always-enabled command that passes the switch to traditional Chinese on to the main view
 * controller's OnUseZhTw.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class UseZhTwCommand : ICommand
    {
        private MainViewController _controller;

        public UseZhTwCommand()
        {
            // Instance is read only once, at construction; if it is null then, Execute throws.
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnUseZhTw();
        }
        public event EventHandler CanExecuteChanged;
    }
}
