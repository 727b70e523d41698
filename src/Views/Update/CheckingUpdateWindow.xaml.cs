/*
 * A waiting box whose label key is fixed for each instance. UpdateBindings reads the translation
 * again, for example after a language change. Closing only hides the window, so the same instance
 * can be shown again.
 */
using System.ComponentModel;
using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Update
{
    /// <summary>
    /// Small waiting box showing one translated label, e.g. while the update check runs.
    /// </summary>
    public partial class CheckingUpdateWindow : MetroWindow
    {
        private readonly string _labelKey;

        public string WaitingLabelText => evvetiaTranslate.GetString(_labelKey);

        public CheckingUpdateWindow(string labelKey, bool topmost)
        {
            _labelKey = labelKey;
            InitializeComponent();
            Topmost = topmost;
            DataContext = this;
        }

        public void UpdateBindings()
        {
            Label_Waiting.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        /// <summary>
        /// The close is cancelled and the window is hidden, so the instance stays alive for the
        /// next Show.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
