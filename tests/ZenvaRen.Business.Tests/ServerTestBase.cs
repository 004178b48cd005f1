/*
 * Starts one ZenvaRenService on a free loopback port and points CommonPara.ServerUrl at it, so
 * every operation class under test talks to it. ServerCollection makes xUnit create this fixture
 * once for the "server" collection and dispose it after the collection's last test. ServerTestBase
 * hands the Service to each test and adds helpers for signing in, reading mailed codes, phone
 * scans and registration.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using ZenvaRen.Common;
using ZenvaRenServer;

namespace ZenvaRen.Business.Tests
{
    /// <summary>
    /// 在本机空闲端口上启动服务替身，ServerUrl 指向它
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly ZenvaRenService Service;

        public ServerFixture()
        {
            // Binding to port 0 lets the OS choose a free port, which is read and released before
            // the service listens on it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Service = new ZenvaRenService("http://127.0.0.1:" + port + "/");
            Service.Start();
            CommonPara.ServerUrl = Service.Prefix;
        }

        public void Dispose()
        {
            Service.Stop();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    [Collection("server")]
    public abstract class ServerTestBase
    {
        protected const string DemoEmail = "demo@zenvaren.test";
        protected const string DemoPwd = "demo123";
        protected readonly ZenvaRenService Service;

        protected ServerTestBase(ServerFixture fixture)
        {
            Service = fixture.Service;
        }

        protected static string NewEmail()
        {
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "+gm@zr.test";
        }

        protected static void SignIn(string email, string pwd)
        {
            UserLoginOperate.UserLogin(email, pwd);
            // The sign-in result is then read from a per-email ULGI path under
            // GmDocumentPath\ZenvaRens.
            UserLoginOperate.GetUserLoginInfor(CommonPara.GmDocumentPath + "\\ZenvaRens\\" + email + "\\ULGI");
        }

        // 用户邮箱收到的验证码
        protected static string Mailbox(string email)
        {
            return new WebClient { Encoding = Encoding.UTF8 }.DownloadString(CommonPara.ServerUrl + "Mailbox?email=" + Uri.EscapeDataString(email));
        }

        // 手机客户端扫码
        protected static void MobileScan(NameValueCollection form)
        {
            new WebClient().UploadValues(CommonPara.ServerUrl + "MobileScan", form);
        }

        protected static string Register(string pwd)
        {
            string email = NewEmail();
            UserRegistOperate.SendVerifyEmail(email, 1);
            Assert.True(UserRegistOperate.SendVerifyEmailResult());
            UserRegistOperate.NewUserRegist(new Uri(CommonPara.ServerUrl + "NewUserRegist"), null, new NameValueCollection
            {
                { "email", email }, { "nickname", "昵称" + email.Substring(1, 6) }, { "pwd", CommonMethod.GetMD5(pwd) }, { "vfcode", Mailbox(email) },
            });
            Assert.True(UserRegistOperate.CheckNewUserRegistResult());
            return email;
        }
    }
}
