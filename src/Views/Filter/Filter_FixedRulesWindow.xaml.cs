/*
 * Shows localized video and audio labels and two explanatory lines for a row of icons. When
 * Util.ConstConfig.UseWfp is set, the explanatory lines use WFP-specific string keys. The
 * constructor makes the control its own DataContext, and UpdateBindings pushes fresh strings into
 * the four named TextBlocks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    /// Interaction logic for Filter_FixedRulesWindow.xaml
    /// </summary>
    public partial class Filter_FixedRulesWindow : UserControl
    {
        public string VideoLabel
        {
            get { return evvetiaTranslate.GetString("S_Label_Video"); }
        }
        public string AudioLabel
        {
            get { return evvetiaTranslate.GetString("S_Label_Audio"); }
        }

        /// <summary>
        /// The key is chosen on every read, so a change to ConstConfig.UseWfp takes effect the next
        /// time the binding is refreshed.
        /// </summary>
        public string AlreadySupportManyTargetsLabel
        {
            get
            {
                if (Util.ConstConfig.UseWfp)
                    return evvetiaTranslate.GetString("S_Label_WfpAlreadySupportManyTargets");
                return evvetiaTranslate.GetString("S_Label_AlreadySupportManyTargets");
            }
        }
        public string TheAboveIconsAreClickableLabel
        {
            get
            {
                if (Util.ConstConfig.UseWfp)
                    return evvetiaTranslate.GetString("S_Label_WfpTheAboveIconsAreClickable");
                return evvetiaTranslate.GetString("S_Label_TheAboveIconsAreClickable");
            }
        }
        public Filter_FixedRulesWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }
        /// <summary>
        /// Each of the four TextBlocks reads its bound property again. A label without a Text
        /// binding is passed over by the null-conditional rather than throwing.
        /// </summary>
        public void UpdateBindings()
        {
            Label_Video.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Audio.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_AlreadySupportManyTargets.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_TheAboveIconsAreClickableLabel.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press as handled stops the routed MouseLeftButtonDown from bubbling
            // further up the element tree.
            e.Handled = true;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

    }
}
