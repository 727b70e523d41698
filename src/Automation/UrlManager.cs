using System;
using System.Diagnostics;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;

namespace cc.brirazo.evvetia.Automation
{
	public class UrlManager
	{
		public static void HandleInAppUrl(string url, bool fromLinePage = false)
		{
			if (url == null) {
				return;
			}
			if (url.Equals("brirazo://home")) {
				MainViewController.Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MAIN);
				return;
			} else if (url.Equals("brirazo://myMessage")) {
				MainViewController.Instance.ShowNotificationWindow();
				return;
			} else if (url.Equals("brirazo://service")) {
				MainViewController.Instance.ShowCustomServiceWindow();
				return;
			} else if (url.Equals("brirazo://lines")) {
				// Switches to the main page before entering the lines page within it; the
				// proxyMode link does the same for the filter page.
				MainViewController.Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MAIN);
				MainViewController.Instance.EnterLinesPage();
				return;
			} else if (url.Equals("brirazo://proxyMode")) {
				MainViewController.Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MAIN);
				MainViewController.Instance.EnterFilterPage();
				return;
			} else if (url.Equals("brirazo://myVip?page=vip", StringComparison.CurrentCultureIgnoreCase)) {
				// fromLinePage is used only by these two VIP links.
				MainViewController.Instance.ShowLoginOrVipWindow(ConstConfig.USER_LEVEL_VIP, fromLinePage);
				return;
			} else if (url.Equals("brirazo://myVip?page=svip", StringComparison.CurrentCultureIgnoreCase)) {
				MainViewController.Instance.ShowLoginOrVipWindow(ConstConfig.USER_LEVEL_SVIP, fromLinePage);
				return;
			} else if (url.Equals("brirazo://payVipType", StringComparison.CurrentCultureIgnoreCase)) {
				MainViewController.Instance.ShowVipPayPanel();
				return;
			} else if (url.Equals("brirazo://mine")) {
				MainViewController.Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MY);
				return;
			} else if (url.Equals("brirazo://myCoupons")) {
				MainViewController.Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MY);
				MainViewController.Instance.OnMyCouponCommand();
				return;
			} else if (url.Equals("brirazo://login")) {
				MainViewController.Instance.OnEvvetiaLoginCommand(true, null, false);
				return;
			} else if (url.Equals("brirazo://signup")) {
				MainViewController.Instance.OnRegisterAccountCommand();
				return;
			}
			else if (url.Equals("brirazo://Invite"))
			{
				MainViewController.Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MY);
				MainViewController.Instance.ShowInviteFriendWindow();
				return;
			}

			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
				|| (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) {
				return;
			}

			// Launch failures are swallowed, so a bad link never throws to the caller.
			try {
				Process.Start(uri.AbsoluteUri);
			} catch (Exception) {
				;
			}
			return;
		}
	}
}
