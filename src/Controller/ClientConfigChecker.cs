/*
 * Asks the server once per call which client modules are open and keeps the answer in OpenModules.
 * The object passes itself as the receiver, so the reply comes back later on
 * OnClientModuleCheckResult; only that callback changes the list.
 */
using System;
using System.Collections.Generic;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Util;
using Newtonsoft.Json;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// Asks the server at start which client modules are open (/v4/client/moduleCheck.do) and
    /// keeps the answer.
    /// </summary>
    public class ClientConfigChecker : ClientManagerResultReceiver
    {
        private UserLoginManager _loginManager = new UserLoginManager();

        public List<string> OpenModules { get; private set; } = new List<string>();

        public void CheckClientConfig()
        {
            _loginManager.ClientModuleCheck(ConstConfig.promoPlatformCode, UpdateChecker.Version, UpdateChecker.OsWindows, this);
        }

        public void OnClientModuleCheckResult(UserActionData userActionData, string result)
        {
            try
            {
                EvvetiaClientModuleCheckResponseTable table = JsonConvert.DeserializeObject<EvvetiaClientModuleCheckResponseTable>(result);
                // OpenModules is replaced only when status is 1 and the open list is present; a
                // failed, empty or unreadable reply keeps the previous list, which starts out
                // empty.
                if (table != null && table.status == 1 && table.fields != null && table.fields.open != null)
                {
                    OpenModules = table.fields.open;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This class only ever sends the module check, so a version reply has nothing to do here.
        /// </summary>
        public void OnClientVersionCheckResult(UserActionData userActionData, string result)
        {
        }
    }
}
