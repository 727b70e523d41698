using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace cc.brirazo.evvetia.Util
{
    /// <summary>
    /// Small helpers: the settings folder, request nonces, images, links and downloads.
    /// </summary>
    public static class Utils
    {
        private static readonly Random _random = new Random();

        /// <summary>
        /// The folder of the settings and cache files: the current directory, where the client's
        /// own files are too.
        /// </summary>
        public static string GetConfPath()
        {
            return Environment.CurrentDirectory;
        }

        /// <summary>
        /// A random 8-digit nonce for a request.
        /// </summary>
        public static string GetNonceParam()
        {
            lock (_random)
            {
                return _random.Next(0, 100000000).ToString("D8");
            }
        }

        /// <summary>
        /// Shows a start-up step, only while ConstConfig.UseStartupStepDialogs.
        /// </summary>
        public static void ShowDebugDialog(string s)
        {
            if (ConstConfig.UseStartupStepDialogs)
            {
                MessageBox.Show(s);
            }
        }

        public static string UnGzip(byte[] data)
        {
            using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The image is frozen, so it may be made on any thread and shown on the UI thread.
        /// </summary>
        public static BitmapImage CreateBitmapImage(byte[] data)
        {
            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(data))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// An image under Resources/ in this assembly.
        /// </summary>
        public static BitmapImage CreateBitmapImageFromResource(string name)
        {
            return new BitmapImage(new Uri("pack://application:,,,/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/" + name, UriKind.Absolute));
        }

        public static void OpenUri(string uri)
        {
            try
            {
                Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Downloads url on a worker thread, then calls callback there with the bytes, or null on
        /// failure, and state.
        /// </summary>
        public static void LoadWebContent(string url, object state, Action<byte[], object> callback)
        {
            Task.Run(() =>
            {
                byte[] data = null;
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        data = client.DownloadData(url);
                    }
                }
                catch (Exception)
                {
                }
                callback(data, state);
            });
        }
    }
}
