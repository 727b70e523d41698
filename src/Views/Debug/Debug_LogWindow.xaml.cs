using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Debug
{
    /// <summary>
    /// Hidden diagnostics window opened by the debug hotkey. It shows the version and IP state and
    /// is hidden, not closed, so it can be opened again.
    /// </summary>
    public partial class Debug_LogWindow : MetroWindow
    {
        public string LogText => MyMainViewModel.Instance.VersionAndIpLabelText;

        public Debug_LogWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            TextBox_Log.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }

        private void Debug_LogWindow_OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            this.Visibility = Visibility.Hidden;
        }
    }
}
