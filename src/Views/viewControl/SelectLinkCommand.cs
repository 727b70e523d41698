/*
 * Always-enabled WPF command that forwards its bound parameter to
 * MainViewController.OnSelectLinkCommand.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl
{
    public class SelectLinkCommand : ICommand
    {
        private MainViewController _controller;

        public SelectLinkCommand(MainViewController controller)
        {
            _controller = controller;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Dispatches through the static Instance, not the controller passed to the
            // constructor. The parameter is passed on unchanged, with false and null as the fixed
            // remaining arguments.
            MainViewController.Instance.OnSelectLinkCommand(parameter, false, null);
        }

        public event EventHandler CanExecuteChanged;

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
