/*
 * Shows one translated label bound to the control itself. The property raises no change notice, so
 * after a language change UpdateBindings must re-read it.
 */
using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.Lines
{
    /// <summary>
    /// Header of the free lines section of the lines page.
    /// </summary>
    public partial class Lines_FreeTitleBar : UserControl
    {
        public string FreeZoneLabel
        {
            get { return evvetiaTranslate.GetString("S2_Label_FreeZone"); }
        }

        public Lines_FreeTitleBar()
        {
            InitializeComponent();
            // Binding to the control itself lets the XAML reach FreeZoneLabel.
            DataContext = this;
        }

        public void UpdateBindings()
        {
            Label_FreeZone.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }
    }
}
