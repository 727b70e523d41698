using System.Windows;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.viewControl
{
    /// <summary>
    /// Shows the user the status codes that the server or the tunnel report besides the normal
    /// results: 3034 means the VIP information is no longer valid; any other code is shown as a
    /// feedback code for the customer service.
    /// </summary>
    class ExtraController
    {
        private const int CODE_VIP_INFO_EXPIRED = 3034;

        public ExtraController(ShadowsocksController controller)
        {
        }

        public void OnExtraResult(int code, int detail)
        {
            MyMainViewModel.Instance.LastExtraDetail = detail;
            ShowMessageDetail(code);
        }

        public void ShowMessageDetail(int code)
        {
            string message;
            if (code == CODE_VIP_INFO_EXPIRED)
            {
                message = evvetiaTranslate.GetString("S2_Label_ConnError3034");
            }
            else
            {
                message = string.Format(evvetiaTranslate.GetString("S_Label_ResultTip"), code);
            }
            evvetiaMessageBox.Show(message, evvetiaTranslate.GetString("S_Title_ApplicationConnectionFailed"), MessageBoxButton.OK);
        }
    }
}
