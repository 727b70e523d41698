/*
 * An always-enabled command that hands the forgot-password action's sibling, account registration,
 * to the shared MainViewController instance.
 */
using System;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.Login
{
    class RegisterAccountCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            MainViewController.Instance.OnRegisterAccountCommand();
        }

        /// <summary>
        /// Never raised here, because CanExecute always returns true.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
