/*
 * Code-behind for a window that only loads its XAML-defined content and holds no logic of its own.
 */
using System.Windows;

namespace cc.brirazo.evvetia.Views.PayTrack
{
    /// <summary>
    /// PayTrackHidenWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PayTrackHidenWindow : Window
    {
        public PayTrackHidenWindow()
        {
            InitializeComponent();
        }
    }
}
