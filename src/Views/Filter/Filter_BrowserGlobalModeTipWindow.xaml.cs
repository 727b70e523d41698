/*
 * Supplies the title, tip text and picture for a panel about browser global mode. When
 * Util.ConstConfig.UseWfp is set, it picks the WFP wording and image instead. The constructor
 * makes the control its own DataContext, so XAML bindings read these getters directly. Each getter
 * computes its value fresh, and UpdateBindings makes the two labels read them again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    /// Interaction logic for Filter_BrowserGlobalModeTipWindow.xaml
    /// </summary>
    public partial class Filter_BrowserGlobalModeTipWindow : UserControl
    {
        public string GlobalModeTitleText
        {
            get { return Localization.evvetiaTranslate.GetString("S_Label_WfpBrowserGlobalMode"); }
        }

        public string GlobalModeTipLabel
        {
            get
            {
                if (Util.ConstConfig.UseWfp)
                    return Localization.evvetiaTranslate.GetString("S_Label_WfpBrowserGlobalModeTip");
                return Localization.evvetiaTranslate.GetString("S_Label_GlobalModeTip");
            }
        }

        /// <summary>
        /// The image comes from a pack URI that names the executing assembly's Resources folder,
        /// and each read builds a new BitmapImage. UpdateBindings does not refresh the image, only
        /// the two text labels.
        /// </summary>
        public BitmapImage GlobalModeImage
        {
            get
            {
                if (Util.ConstConfig.UseWfp)
                    return new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/s2globalmode.png"));
                else
                    return new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/global_pic.png"));
            }
        }
        public Filter_BrowserGlobalModeTipWindow()
        {
            InitializeComponent();
            // Because the control is its own DataContext, bindings in its XAML resolve against the
            // properties above with no separate view model.
            this.DataContext = this;
        }
        public void UpdateBindings()
        {
            // The null-conditional skips a label that has no Text binding. UpdateTarget reads the
            // property again, which calls GetString again.
            Label_GlobalModeTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_GlobalModeTitle.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }
    }
}
