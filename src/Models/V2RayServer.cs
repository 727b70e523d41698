/*
 * Starts a local proxy core from a rule config, then a tun-to-socks process that feeds a TAP
 * adapter's traffic into that core's socks inbound, and then rewrites the IPv4 route table so
 * ordinary traffic enters the tunnel. Start gets the rule text through MyMainViewModel and fills
 * its placeholders, first requesting an authority token when the config needs one. It saves the
 * result as config.json, reads the first inbound to find the socks endpoint, launches both
 * processes, and on success stores the server address in GlobalTable.PROXY_TARGET_SERVER. Stop
 * acts only while that global is set, and Monitor needs Start to have created the core process
 * first. All route creation goes through the AddRouteTableRecord overloads, which retry failed
 * attempts.
 */
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;
using Tun2Sock;
using System.Text.RegularExpressions;
using cc.brirazo.evvetia.Controller.evvetia.login;

namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// Holds the two child processes and the route state between Start and Stop. ipLocalGateway is
    /// meaningful only after Start has reached configureRouteTable.
    /// </summary>
    public class V2RayServer
    {
        //config file name
        private string configFile;
        //v2ray.exe path
        private string v2rayExeFullPath;
        //tun2socks.exe process
        private Process tun2socksProcess;
        //v2ray.exe process
        private Process v2rayProcess;

        private BackgroundWorker worker;

        private bool meetError;

        //成功启动回调方法
        public Action<String> OnError;
        public Action OnSuccess;

        //The V2RayController client
        private V2RayController newController;

        //网卡转发规则表
        //目标服务器
        private string ipServerTargetProxy;

        //TUN网与网关设置
        private string ipTunAddr = "10.0.0.2";

        /// <summary>
        /// ipTunAddr and this gateway are passed to tun2socks as -tunAddr and -tunGw. The gateway
        /// is also the next hop of the metric-1 default route that configureRouteTable adds and
        /// restoreRouteTable removes.
        /// </summary>
        private string ipTunGateway = "10.0.0.1";

        //本机网关
        private string ipLocalGateway = "";

        //本地代理服务
        private string ipProxyServer = "127.0.0.1:1080";

        //启动回调
        public delegate void ProxyStatus(int status);

        /// <summary>
        /// Constructors
        /// Create a Controller for v2ray.exe
        /// </summary>
        /// <param name="v2rayExeFullPath">If not specified, will use default path (proxy\proxy-amd64.exe or proxy\proxy-386.exe in current path).</param>
        /// <param name="configFile">Config file name.</param>
        public V2RayServer(String v2rayExeFullPath = null, String configFile = null)
        {
            this.configFile = configFile;
            // The type test is true for any non-null string, so only a null argument selects a
            // default path. For example, on a 64-bit OS with current directory C:\app, the default
            // is C:\app\proxy\proxy-amd64.exe.
            if (v2rayExeFullPath is System.String)
            {
                this.v2rayExeFullPath = v2rayExeFullPath;
            }
            else
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    this.v2rayExeFullPath = System.IO.Path.Combine(Environment.CurrentDirectory, "proxy\\proxy-amd64.exe");
                }
                else
                {
                    this.v2rayExeFullPath = System.IO.Path.Combine(Environment.CurrentDirectory, "proxy\\proxy-386.exe");
                }
            }
            meetError = false;
            // Start uses this controller to write the filled config as config.json before
            // launching the core.
            newController = new V2RayController("proxy");
        }

        public static bool IsRightIP(string strIPadd)
        {
            if (Regex.IsMatch(strIPadd, "^[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}$"))
            {
                string[] strAry = strIPadd.Split('.');
                if (strAry.Length == 4 || strAry.Length == 6)
                {
                    if (int.Parse(strAry[0]) < 256 && int.Parse(strAry[1]) < 256 & int.Parse(strAry[2]) < 256 & int.Parse(strAry[3]) < 256)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断某个IP是否能够ping得通
        /// </summary>
        /// <param name="strIP">IP地址</param>
        /// <returns>TRUE:可以ping通 FALSE:不能ping通</returns>
        public static bool IsPingIP(string strIP)
        {
            // Send waits at most 1000 ms. Any status other than Success yields false, and so does
            // any exception, such as one for an unresolvable host.
            try
            {
                //创建Ping对象
                Ping pingSender = new Ping();
                //接收Ping返回值
                PingReply reply = pingSender.Send(strIP, 1000);
                if (reply.Status != IPStatus.Success)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Get net device name
        /// </summary>
        /// <returns></returns>
        private string GetTunDeviceName()
        {
            NetworkInterface[] fNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface fNetwork in fNetworkInterfaces)
            {
                // Returns the connection name, not the description, of the first interface whose
                // description contains the TAP text. Null means no such adapter exists, and Start
                // then kills the core and fails.
                if(fNetwork.Description.Contains("TAP-Windows"))
                {
                    return fNetwork.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Check the status of the v2ray proxy whether running
        /// </summary>
        /// <param name="cal">callback with the exit code when not running</param>
        public void Monitor(ProxyStatus cal)
        {
            // Start must have assigned v2rayProcess before this is called. The callback runs on
            // the new thread, not the caller's, and receives the exit code once the core exits.
            new Thread(() =>
            {
                v2rayProcess.WaitForExit();
                cal(v2rayProcess.ExitCode);
            }).Start();
        }

        /// <summary>
        /// Start v2ray when not already started.
        /// </summary>
        public bool Start(IneServer ineServer,out string errorMessage)
        {
            // The non-IP address exit below leaves this message empty, so a caller can get false
            // with no text.
            errorMessage = String.Empty;
            try
            {
                string channeConfig = null;
                // Smart mode takes the rule from RuleUrl, otherwise from DefaultRuleUrl. A null or
                // empty rule ends Start at the final else with an error message.
                if (MyMainViewModel.Instance.EnableSmartMode)
                {
                    channeConfig = MyMainViewModel.Instance.GetSmartRule(ineServer.RuleUrl);
                }
                else
                {
                    channeConfig = MyMainViewModel.Instance.GetDefaultRule(ineServer.DefaultRuleUrl);
                }

                string orginal_addr = ineServer.Address; 
                int orginal_port = ineServer.Port;

                // The address must be a literal IP, not a host name, because it is later parsed
                // with IPAddress.Parse for a host route and stored as PROXY_TARGET_SERVER.
                if (!IPAddress.TryParse(orginal_addr ,out _))
                {
                    return false;
                }
                if (!System.String.IsNullOrEmpty(channeConfig))
                {
                    // Configs containing "brirazo" need a fresh authority token before the
                    // placeholders can be filled. Configs containing "vless" only take the address
                    // and port, and any other config is used unchanged.
                    if (channeConfig.Contains("brirazo"))
                    {
                        // The request carries the user id, the session token, a 17-digit local
                        // timestamp in yyyyMMddHHmmssfff form, the active server language and a
                        // nonce.
                        Dictionary<String, Object> dicGetAuthority = new Dictionary<string, object>
                        {
                            {"userId", MyMainViewModel.Instance.VpnLoginTable.userId.ToString()??"" },
                            {"token", MyMainViewModel.Instance.VpnLoginTable.evvetiaToken },
                            {"time", DateTime.Now.ToString("yyyyMMddHHmmssfff")},
                            {"lang", LanguageManager.getActiveServerLang()},
                            {"nonce", Utils.GetNonceParam()}
                        };
                        string jsonGetAuthority = JsonConvert.SerializeObject(dicGetAuthority, Formatting.None);
                        UserLoginManager loginManager = new UserLoginManager();
                        // A null or empty response is reported as a network failure. A parsed
                        // response whose status is not 1 is reported as lapsed authority.
                        String login_response_json = loginManager.UserAction("/v4/evvetia/getAuthority.do", jsonGetAuthority, false, null, false);
                        if (!String.IsNullOrEmpty(login_response_json))
                        {
                            EvvetiaAuthorityResultTable invpnauthoritytable = JsonConvert.DeserializeObject<EvvetiaAuthorityResultTable>(login_response_json);
                            if (invpnauthoritytable.status == 1)
                            {
                                // authKey is decoded into a JSON object whose userId fills
                                // ${userId}, while the token comes from this response rather than
                                // from the login table. A missing userId key throws and ends in
                                // the catch below.
                                Dictionary<String, Object> dicAuthKeyJson = JsonConvert.DeserializeObject<Dictionary<String, Object>>(Test2LoginKeyDecode.decode(invpnauthoritytable.fields.authKey));
                                channeConfig = channeConfig.Replace("${userId}", dicAuthKeyJson["userId"].ToString());
                                channeConfig = channeConfig.Replace("${token}", invpnauthoritytable.fields.token);
                                channeConfig = channeConfig.Replace("${os}", "WINDOWS");
                                channeConfig = channeConfig.Replace("${address}", orginal_addr);//server
                                channeConfig = channeConfig.Replace("${port}", orginal_port.ToString());//port
                                channeConfig = channeConfig.Replace("${method}", "aes-128-gcm");
                                channeConfig = channeConfig.Replace("${password}", ineServer.Password);
                            }
                            else
                            {
                                errorMessage = "签权信息失效";
                                return false;
                            }
                        }
                        else
                        {
                            errorMessage = "网络异常，获取签权信息失败";
                            return false;
                        }
                    }
                    else if (channeConfig.Contains("vless"))
                    {
                        // Only address and port are filled here; any other placeholder stays in
                        // the text as written.
                        channeConfig = channeConfig.Replace("${address}", orginal_addr);//server
                        channeConfig = channeConfig.Replace("${port}", orginal_port.ToString());//port
                    }

                    // The file is written before the JSON is parsed, so a malformed config is
                    // still saved before its parse error reaches the catch.
                    newController.SaveConfigToFile(channeConfig, "config.json");

                    V2RayConfig v2Config = JsonConvert.DeserializeObject<V2RayConfig>(channeConfig);
                    ipProxyServer = string.Format("{0}:{1}", v2Config.inbounds[0].listen, v2Config.inbounds[0].port);
                    v2rayProcess = new Process();
                    // The core is launched hidden and with no arguments, from the path chosen in
                    // the constructor.
                    v2rayProcess.StartInfo.FileName = v2rayExeFullPath;
                    v2rayProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    v2rayProcess.Start();

                    bool isRunningV2ray = false;
                    // The start check looks for the process just launched among the running ones,
                    // so a proxy that exited at once fails it.
                    Process[] process = Process.GetProcesses();
                    foreach (var p in process)
                    {
                        if(p.Id == v2rayProcess.Id)
                        {
                            isRunningV2ray = true;
                            break;
                        }
                    }

                    if (isRunningV2ray)
                    {
                        //stream proxy started successfully and start tun2socks
                        tun2socksProcess = new Process();
                        // The tun2socks file name depends on OS bitness and is relative, so it is
                        // resolved from the working directory.
                        if (Environment.Is64BitOperatingSystem)
                        {
                            tun2socksProcess.StartInfo.FileName = "tun2socks-windows-4.0-amd64.exe";
                        }
                        else
                        {
                            tun2socksProcess.StartInfo.FileName = "tun2socks-windows-4.0-386.exe";
                        }
                        String tunDeviceName = GetTunDeviceName();
                        // Killing the running core here keeps a proxy from being left behind when
                        // there is no adapter to attach to.
                        if (null == tunDeviceName)
                        {
                            errorMessage = "tun2socks启动失败!";
                            v2rayProcess.Kill();
                            return false;
                        }
                        tun2socksProcess.StartInfo.Arguments = String.Format(@"-tunName ""{0}"" -tunAddr ""{1}"" -tunGw ""{2}"" -proxyType socks -proxyServer ""{3}"" -tunDns 114.114.114.114", tunDeviceName, ipTunAddr, ipTunGateway, ipProxyServer);
                        tun2socksProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        tun2socksProcess.Start();

                        process = Process.GetProcesses();
                        foreach (var p in process)
                        {
                            // Being found in the snapshot means tun2socks was running at that
                            // moment. Routes are changed only after a one-second pause, and when
                            // it is not found the core is killed instead.
                            if (p.Id == tun2socksProcess.Id)
                            {
                                //tun2socks started and need to configure route table
                                Thread.Sleep(1000);
                                this.configureRouteTable(orginal_addr);

                                // This global is set last, so Stop has an effect only after every
                                // step through the route change has completed.
                                GlobalTable.PROXY_TARGET_SERVER = orginal_addr;
                                return true;
                            }
                        }
                        errorMessage = "tun2socks启动失败!";
                        v2rayProcess.Kill();
                        return false;
                    }
                    else
                    {
                        // The core had already left the process list, so there is nothing to kill
                        // on this path.
                        errorMessage = "网关启动失败!";
                        return false;
                    }
                }
                else
                {
                    errorMessage = "获取规则文件失败!";
                    return false;
                }

                
            }
            catch
            {
                // Reached by any exception from rule retrieval, the authority call, JSON parsing,
                // process start or route setup.
                errorMessage = "网关启动异常";
                try
                {
                    // A tun2socks that cannot be started leaves no proxy behind it.
                    v2rayProcess?.Kill();
                }
                catch
                {
                }
                return false;
            }
        }

        /// <summary>
        /// 配置路由表
        /// route add 0.0.0.0/128.0.0.0 mask 255.0.0.0 tunGateway metric 1
        /// route add nodeServer mask 255.255.255.255 localgateway metric 1
        /// route add 0.0.0.0/128.0.0.0 mask 255.255.255.255 localgateway metric 300
        /// </summary>
        private void configureRouteTable(string proxyTargetAddr)
        {
            // The current default route's next hop must be read before that route is deleted,
            // because it becomes ipLocalGateway for the routes that bypass the tunnel.
            IPForwardRow row;
            RouteTableManager.GetIpForwardEntry(IPAddress.Parse("0.0.0.0"), out row);

            ipLocalGateway = row.NextHop.ToString();
            RouteTableManager.DeleteIpForwardEntry(IPAddress.Parse("0.0.0.0"));
           
            // Three routes follow, each with up to five retries. The default through the tun
            // gateway at metric 1 sends ordinary traffic into the tunnel. The host route sends
            // traffic for the proxy server through the real gateway, so the tunnel's own
            // connection does not loop back into it. The default through the real gateway at
            // metric 300 is outranked by the metric-1 default while that route exists.
            AddRouteTableRecord("0.0.0.0", "0.0.0.0", this.ipTunGateway, 1, 5);
            AddRouteTableRecord(proxyTargetAddr, ipLocalGateway, 1, 5);
            AddRouteTableRecord("0.0.0.0", "0.0.0.0", ipLocalGateway, 300, 5);
        }

        private void restoreRouteTable(string proxyTargetAddr)
        {
            // Removes only the tunnel default route, matched by its gateway, and the server host
            // route. The metric-300 default through the original gateway stays in place.
            RouteTableManager.DeleteIpForwardEntry(IPAddress.Parse("0.0.0.0"), IPAddress.Parse(this.ipTunGateway));
            RouteTableManager.DeleteIpForwardEntry(IPAddress.Parse(proxyTargetAddr));
        }

        /// <summary>
        /// Any positive status counts as failure and retries with retryCount one lower, so the
        /// default 0 makes a single attempt and 5 allows up to six. This overload uses metric 1 and
        /// no mask.
        /// </summary>
        private void AddRouteTableRecord(string src,string dest,int retryCount = 0)
        {
            int status = RouteTableManager.CreateIpForwardEntry(IPAddress.Parse(src), IPAddress.Parse(dest), 1);

            //添加路由完成
            if (status <= 0)
            {
                return;
            }
            else if (retryCount > 0)
            {
                retryCount--;
                AddRouteTableRecord(src, dest, retryCount);
            }
        }

        /// <summary>
        /// 添加路由（无掩码、跳数）
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        /// <param name="meric"></param>
        /// <param name="retryCount"></param>
        private void AddRouteTableRecord(string src, string dest, int meric, int retryCount = 0)
        {
            // Same retry rule as above, with a caller-given metric. configureRouteTable uses it
            // for the host route to the proxy server.
            int status = RouteTableManager.CreateIpForwardEntry(IPAddress.Parse(src), IPAddress.Parse(dest), meric);

            //添加路由完成
            if (status <= 0)
            {
                return;
            }
            else if (retryCount > 0)
            {
                retryCount--;
                AddRouteTableRecord(src, dest, meric, retryCount);
            }
        }

        /// <summary>
        /// 添加路由（无跳数）
        /// </summary>
        /// <param name="src"></param>
        /// <param name="mask"></param>
        /// <param name="dest"></param>
        /// <param name="retryCount"></param>
        private void AddRouteTableRecord(string src, string mask, string dest, int retryCount = 0)
        {
            // Same retry rule, with an explicit mask and metric fixed at 1.
            int status = RouteTableManager.CreateIpForwardEntry(IPAddress.Parse(src), IPAddress.Parse(mask), IPAddress.Parse(dest), 1);

            //添加路由完成
            if (status <= 0)
            {
                return;
            }
            else if (retryCount > 0)
            {
                retryCount--;
                AddRouteTableRecord(src, mask, dest, retryCount);
            }
        }

        /// <summary>
        /// 添加路由
        /// </summary>
        /// <param name="src"></param>
        /// <param name="mask"></param>
        /// <param name="dest"></param>
        /// <param name="meric"></param>
        /// <param name="retryCount"></param>
        private void AddRouteTableRecord(string src, string mask, string dest,int meric,int retryCount = 0)
        {
            int status = RouteTableManager.CreateIpForwardEntry(IPAddress.Parse(src), IPAddress.Parse(mask), IPAddress.Parse(dest), meric);

            //添加路由完成
            if (status <= 0 || status == RouteTableConst.ERROR_OBJECT_ALREADY_EXISTS)
            {
                return;
            }
            else if (retryCount > 0)
            {
                retryCount--;
                AddRouteTableRecord(src, mask, dest, meric, retryCount);
            }
        }

        /// <summary>
        /// Stop v2ray when not already stop.
        /// </summary>
        public void Stop()
        {
            // Stop does nothing until a successful Start has set the global. Routes are removed
            // before either process is killed.
            if(!String.IsNullOrEmpty(GlobalTable.PROXY_TARGET_SERVER))
            {
                this.restoreRouteTable(GlobalTable.PROXY_TARGET_SERVER);

                Process[] process = Process.GetProcesses();
                foreach (var p in process)
                {
                    // Matches on the core's file name without extension; for example,
                    // proxy\proxy-amd64.exe matches processes named proxy-amd64.
                    if (p.ProcessName == Path.GetFileNameWithoutExtension(v2rayExeFullPath))
                    {
                        try
                        {
                            // Only the first process with the core's own name is killed. A
                            // Win32Exception, such as one thrown when the process has already
                            // exited, is ignored.
                            p.Kill();
                        }
                        catch(System.ComponentModel.Win32Exception)
                        {
                        }
                        break;
                    }
                }
                // Reuses the same snapshot and kills the first process whose name contains
                // "tun2socks", ignoring a Win32Exception as above.
                foreach (var p in process)
                {
                    if (p.ProcessName.Contains("tun2socks"))
                    {
                        try
                        {
                            p.Kill();
                        }
                        catch (System.ComponentModel.Win32Exception)
                        {
                        }
                        break;
                    }
                }
            }

        }
    }
  }
