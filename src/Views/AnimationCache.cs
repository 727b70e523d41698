using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Keeps the start button's status animation strip (idle, connecting, bridging, connected and
    /// disconnect frames) decoded in memory from start-up on.
    /// </summary>
    public static class AnimationCache
    {
        private static BitmapImage _startButtonAnimation;

        public static BitmapImage StartButtonAnimation
        {
            get { return _startButtonAnimation; }
        }

        /// <summary>
        /// Loads the strip once; later calls keep the loaded one.
        /// </summary>
        public static void LoadStartButtonAnimation()
        {
            if (_startButtonAnimation == null)
            {
                _startButtonAnimation = Utils.CreateBitmapImageFromResource("status_animation.gif");
            }
        }
    }
}
