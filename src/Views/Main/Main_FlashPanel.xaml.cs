using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.Main
{
    /// <summary>
    /// Start-up cover over the main window: shown when the application has started and faded
    /// out shortly after.
    /// </summary>
    public partial class Main_FlashPanel : UserControl
    {
        public string TitleLabel => evvetiaTranslate.GetString("S_Label_Title");
        public string FlashLoadingLabel => evvetiaTranslate.GetString("S2_Label_FlashLoading");

        public Main_FlashPanel()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void ShowAnimation()
        {
            Label_Title.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_FlashLoading.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            this.BeginAnimation(OpacityProperty, null);
            this.Opacity = 1;
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Fades out, then collapses so the cover no longer takes the clicks.
        /// </summary>
        public void HideAnimation()
        {
            DoubleAnimation fade = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromMilliseconds(400)));
            fade.Completed += (object sender, EventArgs e) =>
            {
                this.Visibility = Visibility.Collapsed;
            };
            this.BeginAnimation(OpacityProperty, fade);
        }
    }
}
