using System;
using System.Linq;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Models;
using Xunit;

namespace evvetia.Tests
{
    /// <summary>Account jobs of UserLoginManager against the stand-in backend.</summary>
    [Collection("program statics")]
    public class AccountTests
    {
        [Fact]
        public void LoginAndRefreshKeepTheSession()
        {
            using var b = new Backend();
            var first = b.SignUp("ann@mail.test", "pw-ann");
            var login = b.Login("ann@mail.test", "pw-ann");
            Assert.Equal(1, login.status);
            Assert.Equal(first.fields.userId, login.fields.userId);
            Assert.False(login.fields.isVip);

            b.Manager.Refresh(login.fields.userId.ToString(), login.fields.token, b.Replies, false, true);
            var refreshed = b.Replies.Next<EvvetiaLoginResponseTable>("OnRefreshResult");
            Assert.Equal(1, refreshed.status);
            Assert.Equal(login.fields.token, refreshed.fields.token);
        }

        [Fact]
        public void RegisterAndBindEmail()
        {
            using var b = new Backend();
            var visitor = new IneVpnLoginTable();
            var login = b.SignUp(visitor.evvetiaVisitorAccount, visitor.evvetiaVisitorPassword);
            b.Manager.BindEmail(visitor.evvetiaVisitorPassword, "pw-bound", visitor.evvetiaVisitorAccount, "bound@mail.test", 4, login.fields.token, login.fields.userId, b.Replies);
            Assert.Equal(1, b.Replies.Status("OnBindEmailResult"));

            var bound = b.Login("bound@mail.test", "pw-bound");
            Assert.Equal(login.fields.userId, bound.fields.userId);
        }

        [Fact]
        public void ForgetAndChangePassword()
        {
            using var b = new Backend();
            var login = b.SignUp("cy@mail.test", "pw-1");
            b.Manager.ForgetPasswrod("cy@mail.test", b.Replies);
            Assert.Equal(1, b.Replies.Status("OnForgetPasswordResult"));
            Assert.Equal("cy@mail.test", b.Replies.LastDetail);
            string code = b.Server.MailedCode("cy@mail.test");
            b.Manager.ForgetUpdatePassword("cy@mail.test", code, "pw-2", b.Replies);
            Assert.Equal(1, b.Replies.Status("OnForgetUpdatePasswordResult"));
            Assert.Equal(1, b.Login("cy@mail.test", "pw-2").status);

            b.Manager.UpdatePassword(login.fields.userId, "pw-2", "pw-3", login.fields.token, 0, b.Replies);
            Assert.Equal(1, b.Replies.Status("OnUpdatePasswordResult"));
            Assert.Equal(1, b.Login("cy@mail.test", "pw-3").status);
        }

        /// <summary>
        /// As UserManagerController does it: the visitor login fails until the machine's visitor
        /// account is registered; the server then marks the account a visitor's.
        /// </summary>
        [Fact]
        public void VisitorLogin()
        {
            using var b = new Backend();
            var table = new IneVpnLoginTable();
            Assert.EndsWith("@brirazo.in", table.evvetiaVisitorAccount);
            Assert.Equal(-4, b.Login(table.evvetiaVisitorAccount, table.evvetiaVisitorPassword).status);

            var login = b.SignUp(table.evvetiaVisitorAccount, table.evvetiaVisitorPassword);
            Assert.Equal(119, login.status);
            Assert.Contains(login.fields.vipGroups, g => g.groupName.ToLower().Contains("_common"));
            table.openId = login.fields.openId;
            Assert.True(IneVpnLoginTable.CheckVisitor(table));
        }

        [Fact]
        public void QrLogin()
        {
            using var b = new Backend();
            var account = b.SignUp("qr@mail.test", "pw-qr");
            b.Manager.GetLoginBarcode(Backend.Mac, "test-uuid", b.Replies);
            var barcode = b.Replies.Next<EvvetiaLoginBarcodeResponseTable>("OnLoginBarcodeResult");
            Assert.Equal(1, barcode.status);
            Assert.True(barcode.fields.expire > 0);
            byte[] png = Convert.FromBase64String(barcode.fields.qrcode);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());

            b.Manager.QueryBarcodeLoginResult(barcode.fields.tag, b.Replies);
            var pending = b.Replies.Next<EvvetiaLoginResponseTable>("OnBarcodeLoginResult");
            Assert.NotEqual(1, pending.status);
            Assert.Null(pending.fields);

            Assert.True(b.Server.ConfirmQrLogin(barcode.fields.tag, "qr@mail.test", "pw-qr"));
            b.Manager.QueryBarcodeLoginResult(barcode.fields.tag, b.Replies);
            var login = b.Replies.Next<EvvetiaLoginResponseTable>("OnBarcodeLoginResult");
            Assert.Equal(1, login.status);
            Assert.Equal(account.fields.userId, login.fields.userId);
        }

        [Fact]
        public void LogoutEndsTheToken()
        {
            using var b = new Backend();
            var login = b.SignUp("dee@mail.test", "pw-dee");
            b.Manager.Logout(login.fields.userId.ToString(), login.fields.token, b.Replies);
            Assert.Equal(1, b.Replies.Status("OnLogoutResult"));
            b.Manager.Refresh(login.fields.userId.ToString(), login.fields.token, b.Replies, false, false);
            Assert.Equal(-5, b.Replies.Status("OnRefreshResult"));
        }
    }
}
