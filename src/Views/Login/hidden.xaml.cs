using System.Windows;

namespace cc.brirazo.evvetia.Views.Login
{
    /// <summary>
    /// The startup window App.xaml names. Its Visibility is set in XAML, so the application
    /// never shows it; the windows the user sees come from MainViewController.
    /// </summary>
    public partial class Hidden : Window
    {
        public Hidden()
        {
            InitializeComponent();
        }
    }
}
