/*
 * Always-enabled command that passes the switch to simplified Chinese on to the main view
 * controller's OnUseZhCn.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class UseZhCnCommand : ICommand
    {
        private MainViewController _controller;

        public UseZhCnCommand()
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
            _controller.OnUseZhCn();
        }
        public event EventHandler CanExecuteChanged;
    }
}
