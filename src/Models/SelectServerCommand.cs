/*
 * Bindable command, always enabled, that on execute asks MainViewController to select the line
 * object given at construction.
 */
using System;
using System.Windows.Input;
using cc.brirazo.evvetia.Views;

namespace cc.brirazo.evvetia.Models
{
    internal class SelectServerCommand: ICommand
    {
        private object _parameter;

        public SelectServerCommand(object parameter)
        {
            _parameter = parameter;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The execution argument is ignored; the stored constructor parameter is sent, with false
        /// and null.
        /// </summary>
        public void Execute(object parameter)
        {
            MainViewController.Instance.OnSelectLinkCommand(_parameter,false, null);
        }

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
