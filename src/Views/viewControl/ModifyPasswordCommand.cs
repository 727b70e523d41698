/*
 * Routes a WPF command to a fixed account web page. Execute ignores its parameter and hands a
 * hard-coded address to Utils.OpenUri, and CanExecute is always true.
 */
using System;
using System.Windows.Input;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.viewControl
{
    public class ModifyPasswordCommand : ICommand
    {
        private MainViewController _controller;

        public ModifyPasswordCommand(MainViewController controller)
        {
            _controller = controller;
        }


        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Utils.OpenUri("http://www.vpnservice.example/user/myaccount.cfm");
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Uses ?. so raising the event with no subscribers does nothing instead of throwing
        /// NullReferenceException.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
