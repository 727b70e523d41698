using System;
using System.IO;
using System.Text;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// The folder of a v2ray core: its config files are written there before the core starts.
    /// </summary>
    public class V2RayController
    {
        private readonly string _folder;

        /// <summary>
        /// A relative folder is taken from the current directory, as the core's own path is.
        /// </summary>
        public V2RayController(string folder)
        {
            _folder = Path.Combine(Environment.CurrentDirectory, folder);
        }

        public void SaveConfigToFile(string config, string fileName)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, fileName), config, new UTF8Encoding(false));
        }
    }
}
