/*
 * Keeps banner ads for each position id, rotates their images on a timer and caches them on disk.
 * UpdateAdvertise first restores the cached ad.ini through LoadConfig, then asks AdvertiseQuery
 * for fresh data. Server text passed to OnGetAdvertiseResult is parsed into m_dictPositionsAds and
 * saved again. A 3.5 second DispatcherTimer steps each position to its next image or target and
 * pushes the bitmap to MainViewController. Images not yet loaded are fetched over HTTP in the
 * background, and their raw bytes are stored so that later saves can cache them. The dictionary is
 * shared by the parsing, UI-thread and load paths, which lock on it.
 */
using cc.brirazo.evvetia.Automation;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace cc.brirazo.evvetia.Advertise
{
    /// <summary>
    /// Used as a single instance reached through Instance, and that one object holds all ad state.
    /// </summary>
    class AdvertiseManager
    {
        /// <summary>
        /// Name of the binary cache file, placed in the folder returned by Utils.GetConfPath().
        /// </summary>
        private const string AdvertiseConfigName = "ad.ini";
        /// <summary>
        /// Only one timer should tick, so StartUpdateTimer stops the previous timer before it
        /// replaces it.
        /// </summary>
        private DispatcherTimer m_updateTimer = null;
        private static AdvertiseManager _instance;

        /// <summary>
        /// The instance is created on first access, and the getter takes no lock.
        /// </summary>
        public static AdvertiseManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AdvertiseManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Passes this manager to the query so that the results can come back to it.
        /// </summary>
        public void UpdateServerPopAdvertise()
        {
            m_adQuery.QueryServerPopAdvertis(this);
        }

        /// <summary>
        /// The cache is loaded before the server is queried, so banners can show before any reply.
        /// If loading fails, no rotation starts until HandleAdvertiseConfig accepts a server
        /// result.
        /// </summary>
        public void UpdateAdvertise()
        {
            if (LoadConfig())
            {
                StartUpdate();
            }
            m_adQuery.QueryAllAds(this);
        }

        /// <summary>
        /// A null result is ignored, and the cache file is rewritten only when the result parses
        /// with at least one ad.
        /// </summary>
        public void OnGetAdvertiseResult(string strResult)
        {
            if (strResult == null)
            {
                return;
            }

            if (HandleAdvertiseConfig(strResult))
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// Returns false both for an unknown position id and for a known one that is disabled.
        /// </summary>
        public bool IsAdEnabled(string positionId)
        {
            if (m_dictPositionsAds.ContainsKey(positionId) && m_dictPositionsAds[positionId].Enabled)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the URL of the target that is currently shown for this position. Nothing happens
        /// when the position is unknown or disabled, or when its index is outside the list.
        /// </summary>
        public void OnAdvertiseClick(string positionId)
        {
            if (m_dictPositionsAds.ContainsKey(positionId))
            {
                PositionAdvertise pa = m_dictPositionsAds[positionId];
                if (!pa.Enabled)
                {
                    return;
                }
                if (pa.m_currentTargetIndex < pa.m_listTargets.Count)
                {
                    UrlManager.HandleInAppUrl(pa.m_listTargets[pa.m_currentTargetIndex].Url, false);
                }
            }
        }

        /// <summary>
        /// The text is passed through TotalEvvetiaLineServerConfig.decode before the JSON is
        /// deserialized. Any exception, a null table or an empty ad list leaves the dictionary
        /// unchanged and returns false. Each returned position replaces its old entry as a whole,
        /// which resets its target index to 0 and drops its downloaded images. Positions missing
        /// from the response keep their old entries.
        /// </summary>
        private bool HandleAdvertiseConfig(string strResult)
        {
            try
            {
                AdDetailFeedbackTable table = JsonConvert.DeserializeObject<AdDetailFeedbackTable>(TotalEvvetiaLineServerConfig.decode(strResult));
                if (table != null)
                {
                    if (table.fields.ad != null && table.fields.ad.Count > 0) // ads服务器是否有返回有效广告数据
                    {
                        foreach (AdDetailFeedbackTable.Fields.AdDef adDef in table.fields.ad)//重新设置每个广告位的信息
                        {
                            PositionAdvertise posAd = new PositionAdvertise();
                            posAd.positionId = adDef.position;
                            // A position with no info entries is still stored, but as disabled, so
                            // UpdateBanner clears its banner.
                            if (adDef.info != null && adDef.info.Count > 0)
                            {
                                posAd.Enabled = true;
                                foreach (AdDetailFeedbackTable.Fields.AdDef.InfoDef info in adDef.info)//为每个广告位设置广告
                                {
                                    AdvertiseTarget target = new AdvertiseTarget();
                                    target.Url = info.url;
                                    // The three arrays share one length per image URL. Images and
                                    // ImageRaw start empty and are filled later by WebLoadImage
                                    // through OnImageLoaded.
                                    target.ImageUrls = new string[info.imgUrls.Count];
                                    target.Images = new BitmapImage[info.imgUrls.Count];
                                    target.ImageRaw = new byte[info.imgUrls.Count][];
                                    target.CurrentImageIndex = 0;
                                    for (int index = 0; index < target.ImageUrls.Length; index++)//为每个广告设置一个或多个图片
                                    {
                                        target.ImageUrls[index] = info.imgUrls[index];
                                    }
                                    posAd.m_listTargets.Add(target);
                                }
                            }
                            else
                            {
                                posAd.Enabled = false;
                            }
                            // 更新广告内容
                            lock (m_dictPositionsAds)
                            {
                                // The old entry is removed first because Dictionary.Add throws on
                                // an existing key.
                                if (m_dictPositionsAds.ContainsKey(posAd.positionId))
                                    m_dictPositionsAds.Remove(posAd.positionId);
                                m_dictPositionsAds.Add(posAd.positionId, posAd);
                            }
                        }
                        // Restarting shows the new content at once and restarts the 3.5 second
                        // timer.
                        StartUpdate();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Draws the current state right away instead of waiting for the first tick.
        /// </summary>
        private void StartUpdate()
        {
            UpdateBanner();

            // 开始动态效果
            StartUpdateTimer();
        }

        private void StartUpdateTimer()
        {
            if (m_updateTimer != null)
            {
                m_updateTimer.Stop();
            }

            // The timer is bound to the application dispatcher, so its Tick handler runs on the UI
            // thread.
            m_updateTimer = new DispatcherTimer(DispatcherPriority.Normal, Application.Current.Dispatcher);
            m_updateTimer.Interval = new TimeSpan(0, 0, 0, 0, 3500);
            m_updateTimer.Tick += (sender, args) =>
            {
                // The step moves first and the render follows, so each tick shows the newly
                // selected image.
                UpdateTarget();
                UpdateBanner();
            };
            m_updateTimer.IsEnabled = true;
            m_updateTimer.Start();
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. For each enabled position it shows the current
        /// image or, when that slot is still null, starts a download. While the slot stays null,
        /// each call starts another request. A disabled position gets a null image, which is passed
        /// on to clear its banner.
        /// </summary>
        private void UpdateBanner()
        {
            Application.Current.Dispatcher?.Invoke(() =>
            {
                if (Application.Current == null) return;
                if (Application.Current.Dispatcher == null) return;
                lock (m_dictPositionsAds)
                {
                    foreach (PositionAdvertise ad in m_dictPositionsAds.Values)
                    {
                        if (ad.Enabled)
                        {
                            if (ad.m_currentTargetIndex < ad.m_listTargets.Count)
                            {
                                AdvertiseTarget target = ad.m_listTargets[ad.m_currentTargetIndex];

                                // The index is checked against Images because a target loaded with
                                // zero images has empty arrays.
                                if (target.CurrentImageIndex < target.Images.Length)
                                {
                                    BitmapImage bitmap = target.Images[target.CurrentImageIndex];
                                    if (bitmap == null)
                                    {
                                        // 加载
                                        WebLoadImage(ad, target.CurrentImageIndex, target.ImageUrls[target.CurrentImageIndex]);
                                    }
                                    else
                                    {
                                        MainViewController.Instance.SetBannerImage(ad.positionId, bitmap);
                                    }
                                }
                            }
                        }
                        else
                        {
                            MainViewController.Instance.SetBannerImage(ad.positionId, null);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// BitmapCacheOption.OnLoad makes EndInit read the whole stream, so the MemoryStream can be
        /// disposed afterwards. Freeze lets the bitmap be used from the download callback thread.
        /// Bytes that cannot be decoded return null.
        /// </summary>
        private BitmapImage CreateBitmapImage(byte[] rawContent)
        {
            using (MemoryStream ms = new MemoryStream(rawContent))
            {
                try
                {
                    BitmapImage bitmap = new BitmapImage();
                    ms.Position = 0;
                    bitmap.BeginInit();
                    bitmap.StreamSource = ms;
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    bitmap.Freeze();
                    return bitmap;
                }
                catch (Exception)
                {
                }
                return null;
            }
        }
        /// <summary>
        /// Called on the web response thread. The raw bytes are stored even when decoding fails, so
        /// SaveConfig still writes them. The banner is updated only if the loaded image is still
        /// the one selected, because the rotation may have moved on during the download.
        /// </summary>
        private void OnImageLoaded(PositionAdvertise ad, int appIndex, int imageIndex, byte[] rawContent)
        {
            try
            {
                BitmapImage image = CreateBitmapImage(rawContent);
                ad.m_listTargets[appIndex].ImageRaw[imageIndex] = rawContent;
                ad.m_listTargets[appIndex].Images[imageIndex] = image;

                if (image != null && appIndex == ad.m_currentTargetIndex && imageIndex == ad.m_listTargets[appIndex].CurrentImageIndex)
                {
                    MainViewController.Instance.SetBannerImage(ad.positionId, image);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Moves to the next image of the current target. After its last image, it moves to the
        /// next target, wraps to 0 and resets that target's image index. Example: a target has 2
        /// images and its index is 1. Since 1 &lt; 1 is false, the position moves on, and with 3
        /// targets an index of 2 becomes 3, then wraps to 0.
        /// </summary>
        private void UpdateTarget()
        {
            Application.Current.Dispatcher?.Invoke(() =>
            {
                if (Application.Current == null) return;
                if (Application.Current.Dispatcher == null) return;
                lock(m_dictPositionsAds)
                {
                    foreach (PositionAdvertise ad in m_dictPositionsAds.Values)
                    {
                        // Positions with an empty target list, such as disabled ones from the
                        // server, are skipped here.
                        if (ad.m_currentTargetIndex < ad.m_listTargets.Count)
                        {
                            AdvertiseTarget target = ad.m_listTargets[ad.m_currentTargetIndex];
                            // With zero image URLs the test is 0 < -1, which is false, so the
                            // position moves straight to the next target.
                            if (target.CurrentImageIndex < target.ImageUrls.Length - 1)
                            {
                                target.CurrentImageIndex++;
                            }
                            else
                            {
                                ad.m_currentTargetIndex++;
                                if (ad.m_currentTargetIndex >= ad.m_listTargets.Count)
                                {
                                    ad.m_currentTargetIndex = 0;
                                }
                                ad.m_listTargets[ad.m_currentTargetIndex].CurrentImageIndex = 0;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Invoke blocks until the write has run on the UI thread.
        /// </summary>
        public void SaveConfig()
        {
            Application.Current.Dispatcher.Invoke(SaveConfigDispatched, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Layout: an int version of 2, the position count, and for each position its id string and
        /// target count. Each target then has its URL, image count, every image URL with its raw
        /// length (0 when not downloaded) followed by the bytes, and finally CurrentImageIndex.
        /// BinaryWriter strings carry a length prefix. m_currentTargetIndex is not stored, so
        /// loaded positions start at their first target. FileMode.Create truncates any existing
        /// file.
        /// </summary>
        public void SaveConfigDispatched()
        {
            string advPath = Path.Combine(Utils.GetConfPath(), AdvertiseConfigName);
            try
            {
                using BinaryWriter bw = new BinaryWriter(new FileStream(advPath, FileMode.Create));
                bw.Write(2);
                bw.Write(m_dictPositionsAds.Count);
                foreach (PositionAdvertise pos in m_dictPositionsAds.Values)
                {
                    bw.Write(pos.positionId);
                    bw.Write(pos.m_listTargets.Count);
                    foreach (AdvertiseTarget target in pos.m_listTargets)
                    {
                        bw.Write(target.Url);
                        bw.Write(target.ImageUrls.Length);
                        for (int imageindex = 0; imageindex < target.ImageUrls.Length; imageindex++)
                        {
                            bw.Write(target.ImageUrls[imageindex]);
                            if (target.ImageRaw[imageindex] == null)
                            {
                                bw.Write(0);
                            }
                            else
                            {
                                bw.Write(target.ImageRaw[imageindex].Length);
                                bw.Write(target.ImageRaw[imageindex]);
                            }
                        }
                        bw.Write(target.CurrentImageIndex);
                    }
                }
                bw.Close();
            }
            catch (Exception)
            {
            }
        }

        public bool LoadConfig()
        {
            string advPath = Path.Combine(Utils.GetConfPath(), AdvertiseConfigName);
            try
            {
                using FileStream file = new FileStream(advPath, FileMode.Open);
                if (file == null)
                {
                    return false;
                }
                using BinaryReader br = new BinaryReader(file);
                // Header 1 is the older single-position layout and header 2 is the layout
                // SaveConfigDispatched writes. Any other header reads nothing more and still
                // returns true.
                int header = br.ReadInt32();
                if (header == 1)
                {
                    LoadConfig_Version_1(br);
                }
                else if (header == 2)
                {
                    LoadConfig_Version_2(br);
                }

                br.Close();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// The version 1 layout has no position count and no ids. Its targets all go to
        /// ConstConfig.HomeAdPositionId, with the same per-target layout as version 2.
        /// </summary>
        private void LoadConfig_Version_1(BinaryReader br)
        {
            PositionAdvertise pos = new PositionAdvertise();
            pos.positionId = ConstConfig.HomeAdPositionId;
            List<AdvertiseTarget> targets = new List<AdvertiseTarget>();
            int apps = br.ReadInt32();
            for (int indexApp = 0; indexApp < apps; indexApp++)
            {
                AdvertiseTarget target = new AdvertiseTarget();
                target.Url = br.ReadString();
                int imageCount = br.ReadInt32();
                target.ImageUrls = new string[imageCount];
                target.ImageRaw = new byte[imageCount][];
                target.Images = new BitmapImage[imageCount];
                for (int imageIndex = 0; imageIndex < imageCount; imageIndex++)
                {
                    target.ImageUrls[imageIndex] = br.ReadString();
                    int length = br.ReadInt32();
                    // A zero length marks an image that was never downloaded. It stays null so
                    // that UpdateBanner requests it.
                    if (length == 0)
                    {
                        target.ImageRaw[imageIndex] = null;
                        target.Images[imageIndex] = null;
                    }
                    else
                    {
                        target.ImageRaw[imageIndex] = new byte[length];
                        br.Read(target.ImageRaw[imageIndex], 0, length);
                        target.Images[imageIndex] = CreateBitmapImage(target.ImageRaw[imageIndex]);
                    }
                }

                target.CurrentImageIndex = br.ReadInt32();
                targets.Add(target);
            }
            pos.m_listTargets = targets;
            // A position is enabled only when the file held at least one target for it.
            pos.Enabled = targets.Count > 0;
            lock (m_dictPositionsAds)
            {
                // Add, not replace: if this id is already in the dictionary it throws, LoadConfig
                // catches that and returns false.
                m_dictPositionsAds.Add(pos.positionId, pos);
            }
        }

        /// <summary>
        /// Reads posCount positions in sequence, each in the same layout that SaveConfigDispatched
        /// writes.
        /// </summary>
        private void LoadConfig_Version_2(BinaryReader br)
        {
            int posCount = br.ReadInt32();
            for (int indexPos = 0; indexPos < posCount; indexPos++)
            {
                PositionAdvertise pos = new PositionAdvertise();
                pos.positionId = br.ReadString();
                List<AdvertiseTarget> targets = new List<AdvertiseTarget>();
                int apps = br.ReadInt32();
                for (int indexApp = 0; indexApp < apps; indexApp++)
                {
                    AdvertiseTarget target = new AdvertiseTarget();
                    target.Url = br.ReadString();
                    int imageCount = br.ReadInt32();
                    target.ImageUrls = new string[imageCount];
                    target.ImageRaw = new byte[imageCount][];
                    target.Images = new BitmapImage[imageCount];
                    for (int imageIndex = 0; imageIndex < imageCount; imageIndex++)
                    {
                        target.ImageUrls[imageIndex] = br.ReadString();
                        int length = br.ReadInt32();
                        if (length == 0)
                        {
                            target.ImageRaw[imageIndex] = null;
                            target.Images[imageIndex] = null;
                        }
                        else
                        {
                            target.ImageRaw[imageIndex] = new byte[length];
                            br.Read(target.ImageRaw[imageIndex], 0, length);
                            target.Images[imageIndex] = CreateBitmapImage(target.ImageRaw[imageIndex]);
                        }
                    }

                    target.CurrentImageIndex = br.ReadInt32();
                    targets.Add(target);
                }
                pos.m_listTargets = targets;
                pos.Enabled = targets.Count > 0;
                lock (m_dictPositionsAds)
                {
                    // As in version 1, an id already present throws. The catch in LoadConfig then
                    // stops the load, and positions read before it stay in the dictionary.
                    m_dictPositionsAds.Add(pos.positionId, pos);
                }
            }
        }

        /// <summary>
        /// Downloads one image without blocking the caller. The target index is captured now, so
        /// the reply fills the target that was current when the request was made.
        /// </summary>
        private void WebLoadImage(PositionAdvertise ad, int imageIndex, string imgUrl)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(imgUrl);
            request.Proxy = new WebProxy();
            request.Method = "GET";
            int appIndex = ad.m_currentTargetIndex;
            try
            {
                // The request is passed as the async state, and the callback gets it back through
                // AsyncState to end the call.
                request.BeginGetResponse(ar =>
                {
                    try
                    {
                        HttpWebRequest req = ar.AsyncState as HttpWebRequest;
                        var httpWebResponse = req.EndGetResponse(ar) as HttpWebResponse;

                        // Non-OK responses are closed and dropped, which leaves the slot null so
                        // the next render requests it again.
                        if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                byte[] buff = new byte[1024];
                                using (Stream stream = httpWebResponse.GetResponseStream())
                                {
                                    int len;
                                    // The body is copied in 1024-byte chunks until Read returns 0.
                                    while ((len = stream.Read(buff, 0, 1024)) > 0)
                                    {
                                        ms.Write(buff, 0, len);
                                    }
                                }
                                httpWebResponse.Close();

                                byte[] rawContent = ms.ToArray();
                                ms.Close();
                                OnImageLoaded(ad, appIndex, imageIndex, rawContent);
                            }
                        }
                        else
                        {
                            httpWebResponse.Close();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }, request);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One destination of a position: the URL opened on click, plus three arrays indexed by
        /// image position, with CurrentImageIndex selecting one of them.
        /// </summary>
        private class AdvertiseTarget
        {
            public string Url;
            public string[] ImageUrls;
            public BitmapImage[] Images;
            public byte[][] ImageRaw;
            public int CurrentImageIndex;
        }
        /// <summary>
        /// State of one banner slot. m_currentTargetIndex selects the target that is shown and
        /// clicked.
        /// </summary>
        private class PositionAdvertise
        {
            public bool Enabled;
            public string positionId;
            public int m_currentTargetIndex = 0;
            public List<AdvertiseTarget> m_listTargets = new List<AdvertiseTarget>();
        }
        /// <summary>
        /// Maps each position id to its ads. Parsing, rendering, stepping and loading lock on this
        /// object.
        /// </summary>
        private Dictionary<string, PositionAdvertise> m_dictPositionsAds = new Dictionary<string, PositionAdvertise>();
        /// <summary>
        /// Sends the server requests that return ad data to this manager.
        /// </summary>
        private AdvertiseQuery m_adQuery = new AdvertiseQuery();
    }
}
