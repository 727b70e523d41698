using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Views.common;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    /// Help on adding user rules: the help title bar (whose close button hides this window) and
    /// the smart-mode help tips, the last with the customer-service QQ numbers filled in.
    /// </summary>
    public partial class Filter_UserRulesHelp : MetroWindow
    {
        private const int TipCount = 10;

        public Filter_UserRulesHelp()
        {
            InitializeComponent();
            UpdateBindings();
        }

        public void UpdateBindings()
        {
            Panel_HelpTitle.UpdateBindings();
            Stack_HelpTips.Children.Clear();
            for (int i = 1; i <= TipCount; i++)
            {
                Stack_HelpTips.Children.Add(new TextBlock { Text = CommonStrings.GetSmartModeHelpTip(i), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 2) });
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            MainViewController.Instance.OnCloseFilterHelpWindow();
        }
    }
}
