using System;
using System.ServiceProcess;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// The WFP redirect driver, a kernel service named ConstConfig.WfpServiceName. It sends the
    /// chosen programs' traffic to the WFP proxy port, and is used only while ConstConfig.UseWfp.
    /// </summary>
    public static class DriverManager
    {
        private static int _mode;

        /// <summary>
        /// Starts the driver service with this process id, the proxy port and the mode last set.
        /// False when the service could not be started.
        /// </summary>
        public static bool DriverStart(int processId, int proxyPort)
        {
            try
            {
                using (ServiceController service = new ServiceController(ConstConfig.WfpServiceName))
                {
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start(new string[] { processId.ToString(), proxyPort.ToString(), _mode.ToString() });
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void DriverSetMode(int mode)
        {
            _mode = mode;
        }

        public static void DriverStop()
        {
            try
            {
                using (ServiceController service = new ServiceController(ConstConfig.WfpServiceName))
                {
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
