using System;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.viewControl
{
    /// <summary>
    /// DataContext of the menu of the lines page, whose item fetches the lines again.
    /// </summary>
    public class RefreshLinesMenuDataContext
    {
        public string RefreshLinesMenu => evvetiaTranslate.GetString("S_Label_Refresh");

        public ICommand RefreshLinesCommand { get; } = new RefreshCommand();

        private class RefreshCommand : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                MainViewController.Instance.RefreshLinesPage(true);
            }
            public event EventHandler CanExecuteChanged;
        }
    }
}
