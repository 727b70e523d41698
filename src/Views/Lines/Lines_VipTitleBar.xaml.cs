using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.Lines
{
    /// <summary>
    /// Header of the VIP zone of the lines page, with the downloaded VIP server banner under it.
    /// </summary>
    public partial class Lines_VipTitleBar : UserControl
    {
        public string VipZoneLabel
        {
            get { return evvetiaTranslate.GetString("S_Label_VipZone"); }
        }

        private BitmapImage _vipServerImage;
        /// <summary>
        /// Starts with the banner cached in the settings; a newly downloaded one replaces it.
        /// </summary>
        public BitmapImage VipServerImage
        {
            get { return _vipServerImage; }
            set
            {
                _vipServerImage = value;
                UpdateBindings();
            }
        }

        public Visibility VipServerImageVisibility
        {
            get { return _vipServerImage == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Lines_VipTitleBar()
        {
            InitializeComponent();
            _vipServerImage = MyMainViewModel.Instance.VipServerImage;
            DataContext = this;
        }

        public void UpdateBindings()
        {
            Label_VipZone.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_VipServer.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Image_VipServer.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }
    }
}
