using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views2
{
    /// <summary>
    /// Overlay with the full version text (IP, driver state, client and system version), opened
    /// from the version button of the side bar and closed by a click.
    /// </summary>
    public partial class FullVersionWndow : UserControl
    {
        public string VersionTitleLabel => evvetiaTranslate.GetString("S_Label_VersionNumber");
        public string FullVersionLabel => MyMainViewModel.Instance.VersionAndIpLabelText;

        public FullVersionWndow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            Label_VersionTitle.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_FullVersion.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void FullVersionWndow_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void FullVersionWndow_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }
    }
}
