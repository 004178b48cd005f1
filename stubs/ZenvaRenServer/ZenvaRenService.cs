// Stand-in for the ZenvaRen web service, which cannot be had here.
// It answers the library's form posts with the JSON fields its readers look up, keeping users, tokens,
// mailed codes, QR keys and works in memory; ServerData.json, built into it, holds what the real
// service reads from its store.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace ZenvaRenServer
{
    public partial class ZenvaRenService
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Func<NameValueCollection, object>> endpoints = new Dictionary<string, Func<NameValueCollection, object>>();
        private readonly JObject data;
        private readonly Random random = new Random();

        private readonly List<JObject> users = new List<JObject>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string[]> mails = new Dictionary<string, string[]>();
        private readonly Dictionary<string, string> loginKeys = new Dictionary<string, string>();
        private readonly Dictionary<string, JObject> ftpKeys = new Dictionary<string, JObject>();
        private List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
        private int lastUserId = 1000;

        /// <summary>What AppCollectUserInfor was sent, and each user's last UpdateUserLocation.</summary>
        public readonly List<NameValueCollection> Reports = new List<NameValueCollection>();
        public readonly Dictionary<string, NameValueCollection> Locations = new Dictionary<string, NameValueCollection>();

        public string Prefix { get; private set; }

        public ZenvaRenService(string prefix)
        {
            Prefix = prefix;
            listener.Prefixes.Add(prefix);
            using (StreamReader reader = new StreamReader(typeof(ZenvaRenService).Assembly.GetManifestResourceStream("ServerData.json"), Encoding.UTF8))
            {
                data = JObject.Parse(reader.ReadToEnd());
            }
            foreach (JObject user in data["users"])
            {
                user.AddFirst(new JProperty("userid", (++lastUserId).ToString()));
                users.Add(user);
            }

            endpoints["UpdatePost"] = form => Ok(data["release"]);
            endpoints["GetSkinList"] = form => Ok(new JObject { ["skins"] = data["skins"] });
            endpoints["AppCollectUserInfor"] = CollectUserInfor;
            endpoints["UpdateUserLocation"] = UpdateUserLocation;
            endpoints["EmailLogin"] = EmailLogin;
            endpoints["GetGms"] = GetGms;
            endpoints["GetLoginQrKey"] = GetLoginQrKey;
            endpoints["UserQrLogin"] = UserQrLogin;
            endpoints["GetFtpQrKey"] = GetFtpQrKey;
            endpoints["GetFtpMobileConnect"] = GetFtpMobileConnect;
            endpoints["CheckNickName"] = CheckNickName;
            endpoints["CheckEmail"] = CheckEmail;
            endpoints["SendVerifyEmail"] = SendVerifyEmail;
            endpoints["CheckVerifyEmail"] = CheckVerifyEmail;
            endpoints["NewUserRegist"] = NewUserRegist;
            endpoints["ChangeEmail"] = ChangeEmail;
            endpoints["ChangePwd"] = ChangePwd;
            endpoints["Mailbox"] = form => mails.ContainsKey(form["email"] ?? "") ? mails[form["email"]][0] : "";
            endpoints["MobileScan"] = MobileScan;
            AddWorkEndpoints();
        }

        partial void AddWorkEndpoints();

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        #region HTTP

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string answer;
                lock (this)
                {
                    answer = Answer(context.Request);
                }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private string Answer(HttpListenerRequest request)
        {
            byte[] body;
            using (MemoryStream stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }
            files = new List<KeyValuePair<string, byte[]>>();
            NameValueCollection form = (request.ContentType ?? "").StartsWith("multipart/form-data")
                ? ReadMultipart(body, request.ContentType.Substring(request.ContentType.IndexOf("boundary=") + 9))
                : HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body), Encoding.UTF8);
            form.Add(request.QueryString);

            string name = request.Url.Segments.Last().Trim('/');
            object answer = endpoints.ContainsKey(name) ? endpoints[name](form) : Fail("未知的接口：" + name);
            return answer is string ? (string)answer : ((JObject)answer).ToString(Newtonsoft.Json.Formatting.None);
        }

        // 库发出的 multipart：先是各字段，再是各文件，每段前是 "\r\n--boundary\r\n"，以 "\r\n--boundary--" 结束；没有结束分隔的不完整，不读
        private NameValueCollection ReadMultipart(byte[] body, string boundary)
        {
            NameValueCollection form = new NameValueCollection();
            byte[] separator = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            if (IndexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary + "--"), 0) < 0)
            {
                return form;
            }
            int start = 0;
            while (start <= body.Length)
            {
                int end = IndexOf(body, separator, start);
                if (end < 0)
                {
                    end = body.Length;
                }
                string part = Encoding.UTF8.GetString(body, start, end - start);
                int headerEnd = part.IndexOf("\r\n\r\n");
                if (headerEnd >= 0)
                {
                    string header = part.Substring(0, headerEnd);
                    string partName = Regex.Match(header, "name=\"([^\"]*)\"").Groups[1].Value;
                    Match fileName = Regex.Match(header, "filename=\"([^\"]*)\"");
                    if (fileName.Success)
                    {
                        int dataStart = start + Encoding.UTF8.GetByteCount(part.Substring(0, headerEnd + 4));
                        files.Add(new KeyValuePair<string, byte[]>(fileName.Groups[1].Value, body.Skip(dataStart).Take(end - dataStart).ToArray()));
                    }
                    else
                    {
                        form.Add(partName, part.Substring(headerEnd + 4));
                    }
                }
                start = end + separator.Length;
            }
            return form;
        }

        private static int IndexOf(byte[] body, byte[] pattern, int start)
        {
            for (int i = start; i <= body.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && body[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        private static JObject Ok(JToken fields = null)
        {
            JObject answer = new JObject { ["status"] = 1 };
            if (fields != null)
            {
                answer.Merge(fields);
            }
            return answer;
        }

        private static JObject Fail(string desc)
        {
            return new JObject { ["status"] = 0, ["desc"] = desc };
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        #endregion

        #region 用户

        private JObject UserById(string userid)
        {
            return users.FirstOrDefault(u => (string)u["userid"] == userid);
        }

        private JObject UserByEmail(string email)
        {
            return users.FirstOrDefault(u => (string)u["email"] == email);
        }

        // 带 userid 和 token 的请求：登录时发出的 token 才有效
        private JObject SignedIn(NameValueCollection form)
        {
            string userid;
            return tokens.TryGetValue(form["token"] ?? "", out userid) && userid == form["userid"] ? UserById(userid) : null;
        }

        private static JObject SignInAgain()
        {
            return Fail("登录已失效，请重新登录");
        }

        private JObject LoginAnswer(JObject user)
        {
            string token = NewKey();
            tokens[token] = (string)user["userid"];
            JObject answerUser = (JObject)user.DeepClone();
            AddWorkCounts(answerUser);
            return Ok(new JObject { ["opt"] = data["opt"], ["user"] = answerUser, ["token"] = HttpUtility.UrlEncode(token) });
        }

        partial void AddWorkCounts(JObject user);

        private bool CodeMatches(string email, string vfcode, string type)
        {
            string[] mail;
            return mails.TryGetValue(email ?? "", out mail) && mail[0] == vfcode && (type == null || mail[1] == type);
        }

        private object CollectUserInfor(NameValueCollection form)
        {
            Reports.Add(form);
            return Ok();
        }

        private object UpdateUserLocation(NameValueCollection form)
        {
            JObject user = SignedIn(form);
            if (user == null)
            {
                return SignInAgain();
            }
            Locations[(string)user["userid"]] = form;
            return Ok();
        }

        private object EmailLogin(NameValueCollection form)
        {
            JObject user = UserByEmail(form["email"]);
            if (user == null || (string)user["pwd"] != form["pwd"])
            {
                return Fail("邮箱或密码错误");
            }
            return LoginAnswer(user);
        }

        private object GetGms(NameValueCollection form)
        {
            JToken url = data["pages"][form["urlNum"] ?? ""];
            return url == null ? Fail("没有这个页面") : Ok(new JObject { ["url"] = url });
        }

        private object GetLoginQrKey(NameValueCollection form)
        {
            string key = form["qrcode"];
            if (string.IsNullOrEmpty(key) || loginKeys.ContainsKey(key))
            {
                return Fail("二维码无效，请刷新");
            }
            loginKeys[key] = "";
            return Ok(new JObject { ["qrcode"] = key });
        }

        private object UserQrLogin(NameValueCollection form)
        {
            string userid;
            if (!loginKeys.TryGetValue(form["qrcode"] ?? "", out userid) || userid == null)
            {
                return Fail("二维码无效，请刷新");
            }
            if (userid == "")
            {
                return Fail("请用手机扫码确认登录");
            }
            loginKeys[form["qrcode"]] = null;
            return LoginAnswer(UserById(userid));
        }

        private object GetFtpQrKey(NameValueCollection form)
        {
            JObject user = SignedIn(form);
            if (user == null)
            {
                return SignInAgain();
            }
            ftpKeys[form["qrcode"] ?? ""] = new JObject { ["userid"] = user["userid"] };
            return Ok(new JObject { ["qrcode"] = form["qrcode"] });
        }

        private object GetFtpMobileConnect(NameValueCollection form)
        {
            JObject user = SignedIn(form);
            if (user == null)
            {
                return SignInAgain();
            }
            JObject key;
            if (!ftpKeys.TryGetValue(form["qrcode"] ?? "", out key) || (string)key["userid"] != (string)user["userid"])
            {
                return Fail("二维码无效，请刷新");
            }
            return key["device"] == null ? Fail("手机尚未连接") : Ok(key["device"]);
        }

        // 手机客户端扫码：确认登录，或连接到电脑
        private object MobileScan(NameValueCollection form)
        {
            string key = form["qrcode"] ?? "";
            if (ftpKeys.ContainsKey(key))
            {
                JObject device = new JObject { ["qrcode"] = key };
                foreach (string field in new[] { "ip", "system", "model", "imei", "type", "path", "works" })
                {
                    device[field] = form[field] ?? "";
                }
                ftpKeys[key]["device"] = device;
                return Ok();
            }
            JObject user = SignedIn(form);
            if (user == null)
            {
                return SignInAgain();
            }
            if (!loginKeys.ContainsKey(key) || loginKeys[key] != "")
            {
                return Fail("二维码无效，请刷新");
            }
            loginKeys[key] = (string)user["userid"];
            return Ok();
        }

        #endregion

        #region 注册

        private object CheckNickName(NameValueCollection form)
        {
            JObject user = users.FirstOrDefault(u => (string)u["nickname"] == form["nickname"]);
            return user == null || (string)user["userid"] == form["userid"] ? Ok() : Fail("昵称已被使用");
        }

        private object CheckEmail(NameValueCollection form)
        {
            if (!Regex.IsMatch(form["email"] ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                return Fail("邮箱格式不正确");
            }
            JObject user = UserByEmail(form["email"]);
            return user == null || (string)user["userid"] == form["userid"] ? Ok() : Fail("邮箱已被注册");
        }

        private object SendVerifyEmail(NameValueCollection form)
        {
            string code = random.Next(100000, 1000000).ToString();
            mails[form["email"] ?? ""] = new[] { code, form["type"] };
            Console.WriteLine("mail to " + form["email"] + ": " + code);
            return Ok();
        }

        private object CheckVerifyEmail(NameValueCollection form)
        {
            return CodeMatches(form["email"], form["vfcode"], form["type"] ?? "") ? Ok() : Fail("验证码错误");
        }

        private object NewUserRegist(NameValueCollection form)
        {
            if (!CodeMatches(form["email"], form["vfcode"], null))
            {
                return Fail("验证码错误");
            }
            if (UserByEmail(form["email"]) != null)
            {
                return Fail("邮箱已被注册");
            }
            if (users.Any(u => (string)u["nickname"] == form["nickname"]))
            {
                return Fail("昵称已被使用");
            }
            string userid = (++lastUserId).ToString();
            users.Add(new JObject
            {
                ["userid"] = userid, ["email"] = form["email"], ["pwd"] = form["pwd"], ["nickname"] = form["nickname"], ["feeling"] = "",
                ["avatar"] = files.Count > 0 ? "avatar/" + userid + "/" + files[0].Key : "", ["role"] = "user", ["vip"] = "0", ["level"] = "1",
                ["lvexp"] = "0", ["currexp"] = "0", ["nextexp"] = "100", ["gold"] = "0", ["beplayed"] = "0", ["belike"] = "0", ["fans"] = "0",
                ["follow"] = "0", ["newmsg_count"] = "0",
            });
            return Ok();
        }

        private object ChangeEmail(NameValueCollection form)
        {
            JObject user = UserById(form["userid"]);
            if (user == null || (string)user["email"] != form["old_email"] || (string)user["pwd"] != form["pwd"])
            {
                return Fail("密码错误");
            }
            if (!CodeMatches(form["new_email"], form["vfcode"], null))
            {
                return Fail("验证码错误");
            }
            if (UserByEmail(form["new_email"]) != null)
            {
                return Fail("邮箱已被注册");
            }
            user["email"] = form["new_email"];
            return Ok();
        }

        private object ChangePwd(NameValueCollection form)
        {
            JObject user = UserByEmail(form["email"]);
            if (user == null || !CodeMatches(form["email"], form["vfcode"], null))
            {
                return Fail("验证码错误");
            }
            user["pwd"] = form["pwd"];
            return Ok();
        }

        #endregion
    }
}
