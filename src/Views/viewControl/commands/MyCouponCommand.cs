/*
 * Always-enabled WPF command that forwards Execute to OnMyCouponCommand on the controller
 * singleton and ignores its parameter.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.viewControl.commands
{
    class MyCouponCommand : ICommand
    {
        private MainViewController _controller;

        /// <summary>
        /// MainViewController.Instance must already exist when this runs, because every Execute
        /// reuses the reference captured here.
        /// </summary>
        public MyCouponCommand()
        {
            _controller = MainViewController.Instance;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _controller.OnMyCouponCommand();
        }
        public event EventHandler CanExecuteChanged;
        protected virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
