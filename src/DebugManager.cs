/*
 * Lazily creates one shared instance that writes debug messages to a text file.
 */
namespace cc.brirazo.evvetia
{
    public class DebugManager
    {
        static DebugManager instance;
        public static DebugManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DebugManager();
                }
                return instance;
            }
        }

        public void DebugNow(string debugMessage)
        {
            // Each call replaces the whole file, so only the latest message remains; the relative
            // path resolves against the current working directory.
            System.IO.File.WriteAllText("debug.txt", debugMessage);
        }
    }
}
