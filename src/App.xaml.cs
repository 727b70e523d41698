/*
 * Serves as the WPF application entry point and keeps a single running instance per named mutex.
 * On startup it sets the working directory, installs a crash dialog, initializes crypto and TLS
 * checks, then claims the mutex. A later launch that finds the mutex taken releases a shared named
 * semaphore and shuts itself down. The first instance builds the controller, loads configuration,
 * creates the view controller, and sets up analytics and advertising. It then starts a background
 * wait on the semaphore that brings its window forward. OnSessionEnding sets a flag that OnExit
 * reads to choose between closing only the tunnel and a full quit.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;
using System.Windows.Threading;
using System.IO.Pipes;
using System.IO;
using System.Net;
using cc.brirazo.evvetia.Encryption;
using BrirazoTutorDataSdk;
using cc.brirazo.evvetia.Myga;
using cc.brirazo.evvetia.Advertise;
using cc.brirazo.evvetia.Models;
using Infralution.Localization.Wpf;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Sensors;

namespace cc.brirazo.evvetia
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Built in OnStartup before _viewController, whose constructor receives it; its current
        /// configuration supplies the analytics values and the login table.
        /// </summary>
        ShadowsocksController _controller;
        MainViewController _viewController;
        ClientConfigChecker _clientConfigChecker;

        // Initially, Start with only one instance
        Mutex _onlyOneMutx = null;
        /// <summary>
        /// Shared by name across processes, with an initial count of 0 and a maximum of 9999; each
        /// Release by a duplicate launch wakes WaitingForShout once.
        /// </summary>
        Semaphore _shoutSemaphore = null;

        /// <summary>
        /// A static constructor runs before any instance code, so the UI culture matches the OS
        /// culture before translations load in OnStartup.
        /// </summary>
        static App()
        {
            CultureManager.UICulture = System.Globalization.CultureInfo.CurrentUICulture;
        }

        void quitTimerCallback(object state)
        {
        }

        /// <summary>
        /// Shows the message and stack trace in a dialog; it does not stop the runtime from ending
        /// the process afterwards.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception) e.ExceptionObject;

            MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Relative file paths then resolve against the executable's folder, whatever working
            // directory the launcher used.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Utils.ShowDebugDialog("startup step 0");
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Utils.ShowDebugDialog("startup step 0.1");


            // Runs before the controller is built, so crypto setup is in place before any
            // configuration or tunnel work.
            MbedTLS.Init();
            Utils.ShowDebugDialog("startup step 0.2");


            // A certificate passes only when no SSL policy errors are reported; this applies
            // process-wide to ServicePointManager-based requests.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => { return errors == System.Net.Security.SslPolicyErrors.None; };

            Utils.ShowDebugDialog("startup step 0.3");

            {
                // Created without ownership, so the non-blocking WaitOne below decides which
                // process owns the name.
                _onlyOneMutx = new Mutex(false, "brirazo_vpn");
                _shoutSemaphore = new Semaphore(0, 9999, "brirazo_shout");

                // Start with only one instance
               
                Utils.ShowDebugDialog("startup step 0.4");

                // WaitOne(0) returns at once; false means another process already owns the
                // "brirazo_vpn" mutex, so this copy wakes that one and shuts down. The first
                // process keeps ownership until it exits.
                if (!_onlyOneMutx.WaitOne(0, false))   
                {
                    Utils.ShowDebugDialog("startup step 0.5");
                    // Raises the shared count by one, which the first instance's WaitingForShout
                    // loop consumes.
                    _shoutSemaphore.Release();
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Application.Current.Shutdown(0);
                    }), DispatcherPriority.Normal);

                    // Returning right after the shutdown request skips every initialization step
                    // below for the duplicate process.
                    base.OnStartup(e);
                    return;
                }
            }
            Utils.ShowDebugDialog("startup step 0.6");

            //If still not exit, continue running

            ServicePointManager.DefaultConnectionLimit = 20;
            // With NoCacheNoStore, every HttpWebRequest goes to the server and no response is
            // stored.
            System.Net.HttpWebRequest.DefaultCachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);

            Utils.ShowDebugDialog("startup step 1");
            evvetiaTranslate.LoadFromResource();

            Utils.ShowDebugDialog("startup step 3");

            SensorsManager.Instance.Init();

            Utils.ShowDebugDialog("startup step 4");
            _controller = new ShadowsocksController();

            Utils.ShowDebugDialog("startup step 5");
            MyMainViewModel.Instance.LoadConfiguration();

            Utils.ShowDebugDialog("startup step 6");

            Utils.ShowDebugDialog("startup step 6.5");
            _viewController = new MainViewController(_controller);

            Utils.ShowDebugDialog("startup step 7");

            TDSClient.Instance.initWidthServerUrl("http://event.example/sa?project=procuction2",
                "brirazo",
                UpdateChecker.Version,
                UpdateChecker.OSVersion);
            TDSClient.Instance.SetPersistentString(_controller.GetCurrentConfiguration().evvetia_tdsContent);

            GaManager.Instance.Init(_controller.GetCurrentConfiguration().evvetia_userGuid);
            Utils.ShowDebugDialog("startup step 8");

            CaltarenBigDataManager.Instance.Init();
            Utils.ShowDebugDialog("startup step 8.5");

            Utils.ShowDebugDialog("startup step 9");

            GaManager.Instance.Action("Startup");
            CaltarenBigDataManager.Instance.Event("$AppStart");

            TDSClient.Instance.track("$AppStart", "track", null, _controller.GetCurrentConfiguration().evvetia_isFirstTime);

            Utils.ShowDebugDialog("startup step 10");

            var config = _controller.GetCurrentConfiguration();
            // The login table can be null; isVip is read only when one is present.
            if (config.evvetia_loginTable != null)
            {
                if (config.evvetia_loginTable.isVip)
                {
                    GaManager.Instance.Action("Startup with vip");
                }
            }
            _clientConfigChecker = new ClientConfigChecker();
            _clientConfigChecker.CheckClientConfig();
            Utils.ShowDebugDialog("startup step 11");

            AdvertiseManager.Instance.UpdateAdvertise();
            Utils.ShowDebugDialog("startup step 12");

            _viewController.RefreshUserLogin(false, false);

            Utils.ShowDebugDialog("startup step 13");

            // Lines are fetched at startup only when CheckVisitor returns false for the loaded
            // login table.
            if (!IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable))
            {
                _viewController.GetLinesInternal();
            }
            _viewController.OnAppStart();

            //Listen to anyone who want trry to wake me up.
            WaitingForShout();

            base.OnStartup(e);
        }

        /// <summary>
        /// Because of the first await, OnStartup resumes at once. The loop itself never ends and
        /// keeps one thread-pool thread blocked on the semaphore.
        /// </summary>
        async void WaitingForShout()
        {
            await Task.Run(()=> {
                while (true)
                {
                    _shoutSemaphore.WaitOne();
                    // Invoke blocks the pool thread until the window is shown, so several releases
                    // are handled one after another.
                    Application.Current.Dispatcher?.Invoke(new Action(() =>
                    {
                        if (Application.Current == null)
                        {
                            return;
                        }

                        if (Application.Current.Dispatcher == null)
                        {
                            return;
                        }
                          MainViewController.Instance.ShowCurrentWindow();
                    }));
                }
            });

        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Cleared first so the pipe loop stops after its current connection; it is static
            // because the pipe thread reads it.
            _bPipeServerRunning = false;
             
            SensorsManager.Instance.Uninit();

            if (MainViewController.Instance != null)
            {
                // True only after OnSessionEnding has run; in that case only the tunnel is closed,
                // because data was already saved there.
                if (MainViewController.Instance.IsSessionEnding())
                {
                    MainViewController.Instance.QuitTunnel();
                }
                else
                {
                    MainViewController.Instance?.doQuit();
                }
            }

            base.OnExit(e);
        }

        /// <summary>
        /// Runs on logoff or system shutdown before OnExit and sets the flag OnExit checks.
        /// </summary>
        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            MainViewController.Instance?.SetSessionEnding(true);
            MainViewController.Instance.beforeExit();
            MainViewController.Instance?.SaveData();

            base.OnSessionEnding(e);
        }

        private static bool _bPipeServerRunning = true;
        private static readonly string PIPE_NAME = "brirazo_pipe";

        #region Named Pipe
        // From SessionSwitch sample
        // Pipe command: 
        // Integer (int32), "\n"
        //
        // Command list: 
        // 1 - Notify duplication active.
        // 2 - Quit.
        private const int PIPE_COMMAND_DUPLICATE_ACTIVE = 1;
        private const int PIPE_COMMAND_QUIT = 2;

        /// <summary>
        /// Serves one client at a time on a dedicated thread. It reads one line as an int: command
        /// 1 calls OnTrayDoubleClick on the UI thread, and any other value, including 2, is
        /// ignored. It then replies "0" and disconnects. A line that is not an integer makes
        /// int.Parse throw on this thread.
        /// </summary>
        private static void PipeServer()
        {
            using (var server = new NamedPipeServerStream(PIPE_NAME,
            PipeDirection.InOut))
            {
                // The flag is checked only between connections, because WaitForConnection blocks
                // until a client arrives.
                while (_bPipeServerRunning)
                {
                    server.WaitForConnection();

                    StreamWriter writer = new StreamWriter(server);
                    StreamReader reader = new StreamReader(server);
                    int command = int.Parse(reader.ReadLine());
                    switch (command)
                    {
                        case PIPE_COMMAND_DUPLICATE_ACTIVE:
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                (Application.Current as App)._viewController.OnTrayDoubleClick();
                            }), DispatcherPriority.Normal);
                            break;
                        default:
                            break;
                    }
                    writer.WriteLine("0");
                    writer.Flush();

                    // Disconnecting lets the same server instance accept the next client.
                    server.Disconnect();
                }
            }
        }

        private void StartServerPipe()
        {
            // Uses its own thread because WaitForConnection and ReadLine block.
            new System.Threading.Thread(PipeServer).Start();
        }

        /// <summary>
        /// Connect has no timeout and waits until a server pipe exists. The reply line is read so
        /// the client waits for the server's answer, but its value is discarded.
        /// </summary>
        private void StartClientPipe(int command)
        {
            using (var client = new NamedPipeClientStream(".", PIPE_NAME,
            PipeDirection.InOut))
            {
                client.Connect();

                StreamWriter writer = new StreamWriter(client);
                StreamReader reader = new StreamReader(client);

                writer.WriteLine(command.ToString());
                writer.Flush();

                string output = reader.ReadLine();
                client.Close();
            }
        }
        #endregion
    }
}
