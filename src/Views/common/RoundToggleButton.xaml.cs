using System.Windows.Controls.Primitives;

namespace cc.brirazo.evvetia.Views.common
{
    /// <summary>
    /// A round on/off switch: a track with a thumb that moves right when checked.
    /// </summary>
    public partial class RoundToggleButton : ToggleButton
    {
        public RoundToggleButton()
        {
            InitializeComponent();
        }
    }
}
