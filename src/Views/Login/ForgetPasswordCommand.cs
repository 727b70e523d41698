/*
 * An always-enabled command that hands the register-account action to the shared
 * MainViewController instance, ignoring its parameter.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.Login
{
    class ForgetPasswordCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            MainViewController.Instance.OnForgetPasswordCommand();
        }

        /// <summary>
        /// Never raised here, because CanExecute always returns true.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
