namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// State of the lines page. PageIndex 0 shows the VIP lines, 1 the SVIP lines.
    /// </summary>
    public class MyLineModel
    {
        private static MyLineModel _instance;
        public static MyLineModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MyLineModel();
                }
                return _instance;
            }
        }

        public int PageIndex { get; set; }
    }
}
