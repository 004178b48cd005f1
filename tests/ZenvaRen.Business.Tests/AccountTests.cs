/*
 * Exercises the account operation classes against the locally started ZenvaRenService. It covers
 * update and skin lookups, usage and location reports, email and QR sign-in, phone FTP pairing,
 * registration, and email and password changes. Each operation is called as a request method
 * followed by its result reader. Outcomes are checked on the shared singletons UserLoginPara,
 * ConfigPara, FtpConnectPara and CommonPara rather than on return values, and some are checked on
 * what Service recorded (Reports, Locations). Every test overwrites those singletons, so the tests
 * rely on running one at a time, and each sets up the state it reads, usually by signing in first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xunit;
using ZenvaRen.Business;
using ZenvaRen.Common;

namespace ZenvaRen.Business.Tests
{
    /// <summary>
    /// Joins the "server" collection through ServerTestBase, so all tests here share one running
    /// service along with the accounts and reports it has accumulated.
    /// </summary>
    public class AccountTests : ServerTestBase
    {
        public AccountTests(ServerFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void S1_UpdateCheck()
        {
            UpdateVersionOperate.GetUpdateInfor();
            UpdateVersionOperate.GetUpdateInforResult();

            Assert.Equal("36", ConfigPara.Instance.InternalVersion);
            Assert.Equal("3.6.0", ConfigPara.Instance.AppVersion);
            Assert.StartsWith("http://", ConfigPara.Instance.DownloadUrl);
            // An MD5 digest written in hex is 32 characters, so this checks the format of the
            // install package hash, not its value.
            Assert.Equal(32, ConfigPara.Instance.InstallAppMD5.Length);
        }

        [Fact]
        public void S2_SkinList()
        {
            SkinResourceOperate.GetSkinResource();
            // Skins are keyed by identifier: the literal "DefaultSkin" for the default skin and
            // numeric strings such as "2" for the others; gPath is a relative resource path.
            Dictionary<string, SkinResource> skins = SkinResourceOperate.GetSkinResourceDic();

            Assert.Equal("默认皮肤", skins["DefaultSkin"].Title);
            Assert.Equal("海洋", skins["2"].Title);
            Assert.Equal("skin/2/g.png", skins["2"].gPath);
        }

        [Fact]
        public void S3_UsageReport()
        {
            // The JSON argument holds quotes, '&', '=' and '+', and the email holds '+', so the
            // assertions below also show these characters survive form encoding unchanged.
            AppGetUserInforOperate.PostCollectUserInfor("s3+gm@zr.test", "open_editor", "42", "{\"page\":\"A&B=1+1\"}");

            // Service.Reports keeps every report received during the run, so the last entry is the
            // one just posted. The fields le, op, ut and jd carry the four arguments, and sys
            // carries the OS version added by the client.
            NameValueCollection report = Service.Reports[Service.Reports.Count - 1];
            Assert.Equal("s3+gm@zr.test", report["le"]);
            Assert.Equal("open_editor", report["op"]);
            Assert.Equal("42", report["ut"]);
            Assert.Equal(CommonPara.OsVersion, report["sys"]);
            Assert.Equal("{\"page\":\"A&B=1+1\"}", report["jd"]);
        }

        [Fact]
        public void S4_UserLocation()
        {
            // Signing in first sets UserID, which is the key the service files the location under.
            SignIn(DemoEmail, DemoPwd);
            AppGetUserInforOperate.UpdateUserLocationInfor(new LoginUserLocationInfor { IpAdress = "10.1.2.3", Province = "浙江", City = "杭州", District = "西湖", Carrier = "电信" });

            NameValueCollection location = Service.Locations[UserLoginPara.Instance.UserID];
            Assert.Equal("杭州", location["city"]);
            Assert.Equal("电信", location["carrier"]);
        }

        [Fact]
        public void S5_EmailSignInAndWrongPassword()
        {
            SignIn(DemoEmail, DemoPwd);
            Assert.True(UserLoginPara.Instance.IsLoginSuccess);
            Assert.Equal("演示用户", UserLoginPara.Instance.NickName);
            Assert.Equal(DemoEmail, UserLoginPara.Instance.UserEmail);
            // The stored password is the MD5 of the plain text, not the plain text itself.
            Assert.Equal(CommonMethod.GetMD5(DemoPwd), UserLoginPara.Instance.UserPwd);
            Assert.Equal("高清图片空间", UserLoginPara.Instance.UserGmOptName);
            Assert.NotEqual("", UserLoginPara.Instance.UserToken);

            // A failed sign-in reuses the same singleton, so it must turn IsLoginSuccess back to
            // false and fill LoginErrorInfor, even after the earlier success.
            SignIn(DemoEmail, "wrong");
            Assert.False(UserLoginPara.Instance.IsLoginSuccess);
            Assert.Equal("邮箱或密码错误", UserLoginPara.Instance.LoginErrorInfor);
        }

        [Fact]
        public void S6_WebPageAddressAndUnknownNumber()
        {
            UserLoginOperate.GetWebUrl(2);
            Assert.Equal("http://www.zenvaren.test/user/center", UserLoginOperate.GmsWebUrl());

            // An unknown page number leaves GmsWebUrl empty and puts the server's message in
            // CommonPara.PostGetErrInfor, the shared error slot that several operations here use.
            UserLoginOperate.GetWebUrl(99);
            Assert.Equal("", UserLoginOperate.GmsWebUrl());
            Assert.Equal("没有这个页面", CommonPara.PostGetErrInfor);
        }

        [Fact]
        public void S11_LoginQrKeyAndUsedKey()
        {
            string key = Guid.NewGuid().ToString("N");
            QrCodeOperate.SendLoginQrCodeKey(key);
            QrCodeOperate.GetLoginQrCodeKey();
            Assert.Equal(key, UserLoginPara.Instance.QrCodekey);

            // Sending a key that was already fetched makes the next fetch return an empty key, so
            // each login QR key can be read back only once.
            QrCodeOperate.SendLoginQrCodeKey(key);
            QrCodeOperate.GetLoginQrCodeKey();
            Assert.Equal("", UserLoginPara.Instance.QrCodekey);
        }

        [Fact]
        public void S12_QrSignInOnlyAfterPhoneConfirms()
        {
            SignIn(DemoEmail, DemoPwd);
            // The signed-in user's id and token are reused as the phone's credentials when the
            // phone later confirms the scan.
            NameValueCollection phone = new NameValueCollection { { "userid", UserLoginPara.Instance.UserID }, { "token", UserLoginPara.Instance.UserToken } };
            string key = Guid.NewGuid().ToString("N");
            QrCodeOperate.SendLoginQrCodeKey(key);
            // Clearing NickName makes the later assertion prove that the QR sign-in filled it
            // again.
            UserLoginPara.Instance.NickName = "";

            QrCodeOperate.UserQRLogin(key);
            QrCodeOperate.QrCodeGetUserLoginInfor();
            Assert.False(UserLoginPara.Instance.IsLoginSuccess);
            Assert.Equal("请用手机扫码确认登录", UserLoginPara.Instance.LoginErrorInfor);

            phone.Add("qrcode", key);
            // The desktop QR sign-in succeeds only after the phone posts the key with valid
            // credentials, and it issues a fresh token instead of reusing the phone's.
            MobileScan(phone);
            QrCodeOperate.UserQRLogin(key);
            QrCodeOperate.QrCodeGetUserLoginInfor();
            Assert.True(UserLoginPara.Instance.IsLoginSuccess);
            Assert.Equal("演示用户", UserLoginPara.Instance.NickName);
            Assert.NotEqual(phone["token"], UserLoginPara.Instance.UserToken);
        }

        [Fact]
        public void S13_S14_FtpQrKeyAndPhoneConnection()
        {
            SignIn(DemoEmail, DemoPwd);
            string key = Guid.NewGuid().ToString("N");
            QrCodeOperate.SendFtpQrCodeKey(key);
            QrCodeOperate.GetFtpQrCodeKey();
            Assert.Equal(key, FtpConnectPara.Instance.FtpQrCode);

            QrCodeOperate.FtpConnectDevice(key);
            QrCodeOperate.FtpConnectDeviceInfor();
            // Before the phone scans, the connection poll reports failure.
            Assert.False(FtpConnectPara.Instance.IsFtpConnectSuccess);

            // FtpConnectPara is filled from these phone form fields (ip, model, works and the
            // rest) once the connection succeeds.
            MobileScan(new NameValueCollection { { "qrcode", key }, { "ip", "192.0.2.7" }, { "system", "Android 14" }, { "model", "Pixel" }, { "imei", "3569" }, { "type", "down" }, { "path", "/sdcard/gm" }, { "works", "海上.gm" } });
            QrCodeOperate.FtpConnectDevice(key);
            QrCodeOperate.FtpConnectDeviceInfor();
            Assert.True(FtpConnectPara.Instance.IsFtpConnectSuccess);
            Assert.Equal("192.0.2.7", FtpConnectPara.Instance.IpAdress);
            Assert.Equal("Pixel", FtpConnectPara.Instance.DeviceModel);
            Assert.Equal("海上.gm", FtpConnectPara.Instance.FtpGetFileName);
        }

        [Fact]
        public void TokenNotIssuedBySignInIsRefused()
        {
            SignIn(DemoEmail, DemoPwd);
            // Replacing the token with a random value the service never issued makes the FTP key
            // fetch fail.
            UserLoginPara.Instance.UserToken = Guid.NewGuid().ToString("N");
            QrCodeOperate.SendFtpQrCodeKey("k" + Guid.NewGuid().ToString("N"));
            // Presetting FtpQrCode shows that a refused fetch overwrites it with an empty string
            // instead of leaving the old value.
            FtpConnectPara.Instance.FtpQrCode = "earlier";
            QrCodeOperate.GetFtpQrCodeKey();
            Assert.Equal("", FtpConnectPara.Instance.FtpQrCode);
        }

        [Fact]
        public void S15_S16_NicknameAndEmailChecks()
        {
            // With an empty user id the checks run as for a visitor. The GUID suffix keeps the
            // first nickname unused, while the demo account's nickname is taken.
            UserLoginPara.Instance.UserID = "";
            UserRegistOperate.CheckNickName("新昵称" + Guid.NewGuid().ToString("N"));
            Assert.True(UserRegistOperate.CheckNickNameResult());
            UserRegistOperate.CheckNickName("演示用户");
            Assert.False(UserRegistOperate.CheckNickNameResult());
            Assert.Equal("昵称已被使用", CommonPara.PostGetErrInfor);

            UserRegistOperate.CheckEmail(NewEmail());
            Assert.True(UserRegistOperate.CheckEmailResult());
            UserRegistOperate.CheckEmail(DemoEmail);
            Assert.False(UserRegistOperate.CheckEmailResult());
        }

        [Fact]
        public void S17_S18_SendAndCheckCode()
        {
            string email = NewEmail();
            UserRegistOperate.SendVerifyEmail(email, 1);
            Assert.True(UserRegistOperate.SendVerifyEmailResult());
            string code = Mailbox(email);
            Assert.Matches("^[0-9]{6}$", code);

            // The wrong code is picked so it can never equal the real one: "123456", unless the
            // mailbox code happens to be "123456", in which case "654321".
            UserRegistOperate.CheckEmailVerify(email, code == "123456" ? "654321" : "123456", 1);
            Assert.False(UserRegistOperate.CheckEmailVerifyResult());
            Assert.Equal("验证码错误", CommonPara.PostGetErrInfor);
            UserRegistOperate.CheckEmailVerify(email, code, 1);
            Assert.True(UserRegistOperate.CheckEmailVerifyResult());
        }

        [Fact]
        public void S19_RegisterThenSignIn()
        {
            string email = Register("secret1");
            SignIn(email, "secret1");
            Assert.True(UserLoginPara.Instance.IsLoginSuccess);
            Assert.Equal(email, UserLoginPara.Instance.UserEmail);

            // 邮箱已注册
            UserRegistOperate.SendVerifyEmail(email, 1);
            // A second registration with a fresh valid code still fails because the email is
            // already registered.
            UserRegistOperate.NewUserRegist(new Uri(CommonPara.ServerUrl + "NewUserRegist"), null, new NameValueCollection
            {
                { "email", email }, { "nickname", "另一个" + email }, { "pwd", "x" }, { "vfcode", Mailbox(email) },
            });
            Assert.False(UserRegistOperate.CheckNewUserRegistResult());
            Assert.Equal("邮箱已被注册", CommonPara.PostGetErrInfor);
        }

        [Fact]
        public void S20_ChangeEmail()
        {
            string email = Register("secret2");
            SignIn(email, "secret2");
            string newEmail = NewEmail();
            UserRegistOperate.SendVerifyEmail(newEmail, 2);
            // ChangeEmail gets the hashed password that the sign-in above kept in UserLoginPara,
            // and the code mailed to the new address.
            UserRegistOperate.ChangeEmail(email, newEmail, Mailbox(newEmail), UserLoginPara.Instance.UserPwd);
            Assert.True(UserRegistOperate.CheckChangeEmailResult());

            SignIn(email, "secret2");
            Assert.False(UserLoginPara.Instance.IsLoginSuccess);
            SignIn(newEmail, "secret2");
            Assert.True(UserLoginPara.Instance.IsLoginSuccess);
        }

        [Fact]
        public void S21_ChangePassword()
        {
            string email = Register("secret3");
            UserRegistOperate.SendVerifyEmail(email, 3);
            // ChangePwd takes a new password that is already hashed; afterwards only the new
            // password signs in.
            UserRegistOperate.ChangePwd(email, Mailbox(email), CommonMethod.GetMD5("changed3"));
            Assert.True(UserRegistOperate.CheckChangePwdResult());

            SignIn(email, "secret3");
            Assert.False(UserLoginPara.Instance.IsLoginSuccess);
            SignIn(email, "changed3");
            Assert.True(UserLoginPara.Instance.IsLoginSuccess);
        }
    }
}
