using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace cc.brirazo.evvetia.Views2
{
    /// <summary>
    /// Covers the whole main window with a spinning ring while a request runs.
    /// </summary>
    public partial class FullClientLoading : UserControl
    {
        public FullClientLoading()
        {
            InitializeComponent();
            Loading_Client.SetColor(Color.FromRgb(0, 190, 153));
            Loading_Client.SetThickness(5d);
        }

        public void Start()
        {
            Loading_Client.StartAnimation();
            this.Visibility = Visibility.Visible;
        }

        public void Stop()
        {
            Loading_Client.StopAnimation();
            this.Visibility = Visibility.Collapsed;
        }
    }
}
