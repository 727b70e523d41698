namespace cc.brirazo.evvetia.Sensors
{
    /// <summary>
    /// Start and stop points of the sensors analytics. Its service is not part of this program,
    /// so there is nothing to open or close.
    /// </summary>
    public class SensorsManager
    {
        private static SensorsManager _instance;
        public static SensorsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SensorsManager();
                }
                return _instance;
            }
        }

        public void Init()
        {
        }

        public void Uninit()
        {
        }
    }
}
