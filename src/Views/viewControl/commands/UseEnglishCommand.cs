/*
 * Always-enabled command that passes the switch to English on to the main view controller's
 * OnUseEnglish.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class UseEnglishCommand : ICommand
    {
        private MainViewController _controller;

        public UseEnglishCommand()
        {
            // Instance is read only once, here, so it must already be set when the command is
            // built; if it is null, Execute throws.
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnUseEnglish();
        }
        public event EventHandler CanExecuteChanged;
    }
}
