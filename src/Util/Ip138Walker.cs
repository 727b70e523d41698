using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Threading.Tasks;
using cc.brirazo.evvetia.Views;

namespace cc.brirazo.evvetia.Util
{
    /// <summary>
    ///     Summary description for Ip138Walker
    /// </summary>
    internal class Ip138Walker
    {

        /// <summary>
        /// resultAction is called only when both fetches and both parses succeed; a null page or an
        /// exception in either step ends the chain silently.
        /// </summary>
        public static void DetectIp(Action<string> resultAction)
        {
            // DateTime.Now.ToBinary changes on every call, so the query string makes each request
            // URL distinct.
            var tag = "?tag=" + DateTime.Now.ToBinary();
            GetWebContent("http://ip138.com" + tag, delegate(string contentFirst)
            {
                try
                {
                    if (contentFirst == null)
                        return;
                    var keyExp1 = "iframe src=";
                    // The +1 steps over the quote after "src=". For example, with iframe src="X"
                    // in the page, pos1 lands on the X and i on the closing quote. If the marker
                    // is absent, IndexOf gives -1, pos1 becomes 11, and the Substring either
                    // throws into the catch below or yields an unrelated fragment.
                    var pos1 = contentFirst.IndexOf(keyExp1, StringComparison.Ordinal) + keyExp1.Length + 1;
                    var i = contentFirst.IndexOf("\"", pos1, StringComparison.Ordinal);
                    var url = contentFirst.Substring(pos1, i - pos1);

                    var tag1 = "?tag=" + DateTime.Now.ToBinary();
                    url += tag1;
                    GetWebContent(url, delegate(string contentSecond)
                    {
                        if (contentSecond == null)
                            return;
                        try
                        {
                            var keyExp2 = "[";
                            var pos2 = contentSecond.IndexOf(keyExp2, StringComparison.Ordinal) + 1;
                            var j = contentSecond.IndexOf("]", StringComparison.Ordinal);
                            var ip = contentSecond.Substring(pos2, j - pos2);
                            resultAction(ip);
                        }
                        catch (Exception)
                        {
                            ;
                        }
                        return;
                    });
                }
                catch (Exception)
                {
                    ;
                }
            });
        }

        /// <summary>
        /// Unlike DetectIp, this sends the first request without a tag. Any exception, including
        /// those from GetWebContentAsync, ends in a null return.
        /// </summary>
        public static async Task<string> DetectIpAsync()
        {
            try
            {
                var contentFirst = await GetWebContentAsync("http://ip138.com");

                var keyExp1 = "iframe src=";
                var pos1 = contentFirst.IndexOf(keyExp1) + keyExp1.Length + 1;
                var i = contentFirst.IndexOf("\"", pos1);
                var url = contentFirst.Substring(pos1, i - pos1);

                var tag1 = "?tag=" + DateTime.Now.ToBinary();

                var contentSecond = await GetWebContentAsync(url + tag1);
                var keyExp2 = "[";
                var pos2 = contentSecond.IndexOf(keyExp2) + 1;
                var j = contentSecond.IndexOf("]");
                var ip = contentSecond.Substring(pos2, j - pos2);
                return ip;
            }
            catch (Exception)
            {
                ;
                return null;
            }
        }

        /// <summary>
        /// The action gets the body decoded as UTF-8 on status 200, and null on any other status or
        /// on any exception. It runs on the thread that completes the asynchronous response, not
        /// the caller's thread.
        /// </summary>
        private static void GetWebContent(string url, Action<string> action)
        {
            var request = (HttpWebRequest) WebRequest.Create(url);
            /*
             * 使用本地代理，保证可以直通。
             */
            request.Proxy = new WebProxy
            {
                Address = new Uri("http://127.0.0.1:" + MainViewController.Instance.GetProxyPort())
            };
            request.Method = "GET";

            try
            {
                // The request is passed as the async state, and the callback reads it back from
                // ar.AsyncState to call EndGetResponse.
                request.BeginGetResponse(ar =>
                {
                    try
                    {
                        using var response = (ar.AsyncState as HttpWebRequest).EndGetResponse(ar) as HttpWebResponse;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var ms = new MemoryStream(); // <--- copy to here
                            var buffer = new byte[1024];
                            var resStream = response.GetResponseStream();
                            int bytesSize;
                            // The body is read in 1024-byte chunks into a MemoryStream until Read
                            // returns 0.
                            while ((bytesSize = resStream.Read(buffer, 0, 1024)) > 0)
                            {
                                ms.Write(buffer, 0, bytesSize); // <-- write to there
                            }

                            response.Close();

                            var allBytes = ms.ToArray();
                            ms.Close();

                            //GB2312或utf-8
                            var content = Encoding.UTF8.GetString(allBytes, 0, allBytes.Length);
                            action(content);
                        }
                        else
                        {
                            response.Close();
                            action(null);
                        }
                    }
                    catch (Exception)
                    {
                        action(null);
                    }
                }, request);
            }
            catch (Exception)
            {
                action(null);
            }
        }

        /// <summary>
        /// Exceptions are not caught here; they go to DetectIpAsync. NoCacheNoStore stops a cached
        /// page from being returned.
        /// </summary>
        private static async Task<string> GetWebContentAsync(string url)
        {
            using var client = new WebClient();
            client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
            client.Proxy = new WebProxy
            {
                Address = new Uri("http://127.0.0.1:" + MainViewController.Instance.GetProxyPort())
            };

            using var resFirst = await client.OpenReadTaskAsync(url);
            // The body is read into one 512 KiB buffer. When pos reaches the end, ReadAsync is
            // asked for 0 bytes and returns 0, so any content past 524288 bytes is dropped.
            var bufferFirst = new byte[1024*512];
            var pos = 0;
            while (resFirst.CanRead)
            {
                var bytesSize = await resFirst.ReadAsync(bufferFirst, pos, 1024*512 - pos);
                if (bytesSize == 0)
                    break;
                pos += bytesSize;
            }

            return Encoding.UTF8.GetString(bufferFirst, 0, pos);
        }
    }
}
