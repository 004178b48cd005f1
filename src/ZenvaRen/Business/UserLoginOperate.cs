/*
 * Talks to the login and site-address services over HTTP POST, and keeps the results in the shared
 * UserLoginPara.Instance and in small XML files under CommonPara.GmDocumentPath. Each request
 * method builds a form body by hand, posts it, and passes the response text with a target path to
 * CommonMethod.JsonToXml. A matching reader loads an XML file, deletes it, and copies its fields
 * out. For the site address, GetWebUrl and then GmsWebUrl share the fixed WUR path, while
 * GetUserLoginInfor takes its path from the caller. SaveLocalUserLogin and GetLocalUserLogin write
 * LocalUserDic to the LUI file and read it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Web;
using System.Xml;
using ZenvaRen.Common;

namespace ZenvaRen.Business
{
    /// <summary>
    /// 用户登录操作类
    /// </summary>
    public class UserLoginOperate
    {
        /// <summary>
        ///  上传getUserLogin请求，并获取返回结果。
        /// </summary>
        /// <param name="userEmail">邮箱</param>
        /// <param name="userPwd">密码</param>
        public static void UserLogin(string userEmail, string userPwd)
        {
            try
            {
                //创建HTTPWebRequest对象
                HttpWebRequest HttpWReq = (HttpWebRequest)WebRequest.Create(CommonPara.EmailLoginUrl);
                HttpWReq.Method = "POST";
                HttpWReq.ContentType = "application/x-www-form-urlencoded";

                //组装请求字符串
                string resData = "pk";
                // The body is built as key=value pairs joined by &. Only the email is URL-encoded;
                // pk, v and pwd go in exactly as CommonMethod and CommonPara return them. pk uses
                // element 0 of the array GetMacByWMI returns, so that array must not be empty.
                resData += "=" + CommonMethod.GetMacByWMI()[0];
                resData += "&v";
                resData += "=" + CommonPara.InternalVersion.ToString();
                resData += "&email";
                resData += "=" + HttpUtility.UrlEncode(userEmail, Encoding.UTF8);
                resData += "&pwd";
                resData += "=" + CommonMethod.GetMD5(userPwd);

                //转换请求字符串的编码
                byte[] bytes = Encoding.UTF8.GetBytes(resData);                
                // ContentLength counts UTF-8 bytes, not characters, and must be set before
                // GetRequestStream. For example, a 10-character body containing one "é" is 11
                // bytes.
                HttpWReq.ContentLength = bytes.Length;

                //提交请求
                Stream PostData = HttpWReq.GetRequestStream();
                PostData.Write(bytes, 0, bytes.Length);
                // Closing the request stream finishes the upload, and GetResponse is only called
                // after it.
                PostData.Close();

                //接收
                HttpWebResponse HttpWResp = (HttpWebResponse)HttpWReq.GetResponse();
                StreamReader reader = new StreamReader(HttpWResp.GetResponseStream(), Encoding.UTF8);
                string result = reader.ReadToEnd();
                reader.Close();
                // The response is read fully as UTF-8 before conversion. The target path nests a
                // folder named after the raw email text, as ...\ZenvaRens\<email>\ULGI.
                CommonMethod.JsonToXml(result, CommonPara.GmDocumentPath + "\\ZenvaRens\\" + userEmail + "\\ULGI", "ULGIXML");
            }
            catch (Exception ex)
            {
                // Any failure while building, sending or converting reaches the caller, and
                // nothing is written to UserLoginPara here.
                throw ex;
            }
        }

        /// <summary>
        /// 获取用户登录信息
        /// </summary>
        public static void GetUserLoginInfor(string userLoginInforPath)
        {
            try
            {
                // A missing file leaves UserLoginPara.Instance untouched and the method returns
                // silently.
                if (File.Exists(userLoginInforPath))
                {
                    //创建xml对象
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(userLoginInforPath);
                    // The file is deleted right after loading, so each result is consumed once. A
                    // second call with the same path finds nothing unless a new file has been
                    // written.
                    File.Delete(userLoginInforPath);
                    XmlElement root = xmlDoc.DocumentElement;
                    XmlNodeList nodeList = root.GetElementsByTagName("status");
                    // Any status text other than "1" counts as failure. If there is no status
                    // element, nodeList[0] is null and the resulting exception is rethrown.
                    if (nodeList[0].InnerText != "1")
                    {
                        //登录失败
                        UserLoginPara.Instance.IsLoginSuccess = false;
                        nodeList = root.GetElementsByTagName("desc");
                        // An empty desc is replaced by a fixed retry message, so LoginErrorInfor
                        // is never blank after a failed status.
                        UserLoginPara.Instance.LoginErrorInfor = nodeList[0].InnerText == "" ? "登录异常，请重新登录！" : nodeList[0].InnerText;
                    }
                    else if (nodeList[0].InnerText == "1")
                    {
                        //登录成功
                        UserLoginPara.Instance.IsLoginSuccess = true;
                        //用户访问高等级图片空间弹出框信息
                        nodeList = root.GetElementsByTagName("opt");
                        // foreach keeps enumerating the original opt list even though nodeList is
                        // reassigned inside the loop. The data search starts from the root, not
                        // from inside the opt element, so every data element in the document is
                        // visited for each opt. When there are several matches, the last one's
                        // values win.
                        foreach (XmlNode node in nodeList)
                        {
                            XmlNodeList childNodeList = ((XmlElement)node).GetElementsByTagName("name");
                            UserLoginPara.Instance.UserGmOptName = childNodeList[0].InnerText;
                            nodeList = root.GetElementsByTagName("data");
                            foreach (XmlNode newNode in nodeList)
                            {
                                XmlNodeList newChildNodeList = ((XmlElement)newNode).GetElementsByTagName("title");
                                UserLoginPara.Instance.UserGmOptDataTitle = newChildNodeList[0].InnerText;
                                newChildNodeList = ((XmlElement)newNode).GetElementsByTagName("url");
                                UserLoginPara.Instance.UserGmOptDataUrl = newChildNodeList[0].InnerText;
                                newChildNodeList = ((XmlElement)newNode).GetElementsByTagName("msg");
                                UserLoginPara.Instance.UserGmOptDataMsg = newChildNodeList[0].InnerText;
                            }
                        }

                        //登录用户信息
                        nodeList = root.GetElementsByTagName("user");
                        // Each field is taken from the first matching tag under the user element.
                        // A missing tag makes childNodeList[0] null and aborts the parse with an
                        // exception, leaving the fields already set in place.
                        foreach (XmlNode node in nodeList)
                        {
                            XmlNodeList childNodeList = ((XmlElement)node).GetElementsByTagName("userid");
                            UserLoginPara.Instance.UserID = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("nickname");
                            UserLoginPara.Instance.NickName = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("feeling");
                            UserLoginPara.Instance.Feeling = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("avatar");
                            UserLoginPara.Instance.Avatar = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("role");
                            UserLoginPara.Instance.Role = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("vip");
                            UserLoginPara.Instance.Vip = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("level");
                            UserLoginPara.Instance.UserLevel = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("lvexp");
                            UserLoginPara.Instance.Levelexp = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("currexp");
                            UserLoginPara.Instance.Currexp = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("nextexp");
                            UserLoginPara.Instance.Nextexp = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("email");
                            UserLoginPara.Instance.UserEmail = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("pwd");
                            UserLoginPara.Instance.UserPwd = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("gold");
                            UserLoginPara.Instance.Gold = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("beplayed");
                            UserLoginPara.Instance.BePlayed = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("belike");
                            UserLoginPara.Instance.Belike = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("fans");
                            UserLoginPara.Instance.Fans = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("follow");
                            UserLoginPara.Instance.Follow = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("work_ing");
                            UserLoginPara.Instance.Working = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("work_online");
                            UserLoginPara.Instance.WorkOnline = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("work_cked");
                            UserLoginPara.Instance.WorkCked = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("work_offline");
                            UserLoginPara.Instance.WorkOffline = childNodeList[0].InnerText;
                            childNodeList = ((XmlElement)node).GetElementsByTagName("newmsg_count");
                            UserLoginPara.Instance.NewmsgCount = childNodeList[0].InnerText;
                        }

                        //用户token值
                        nodeList = root.GetElementsByTagName("token");
                        // The token is URL-decoded as UTF-8 before it is stored, so "%2B" becomes
                        // "+" and a literal "+" becomes a space.
                        UserLoginPara.Instance.UserToken = HttpUtility.UrlDecode(nodeList[0].InnerText, Encoding.UTF8);
                        
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 记住密码

        /// <summary>
        /// 本地用户登录信息xml路径
        /// </summary>
        private static string localUserLoginFilePath = CommonPara.GmDocumentPath + "\\ZenvaRens\\LUI";
        /// <summary>
        /// 保存本地用户登录信息
        /// </summary>
        public static void SaveLocalUserLogin()
        {
            // The old file is removed and rewritten entirely from LocalUserDic, so entries missing
            // from the dictionary are dropped from disk.
            if (File.Exists(localUserLoginFilePath))
            {
                File.Delete(localUserLoginFilePath);
            }

            // A null encoding makes XmlTextWriter write UTF-8. No XML declaration is written
            // because WriteStartDocument is never called.
            XmlTextWriter writer = new XmlTextWriter(localUserLoginFilePath, null);

            try
            {
                //格式化书写
                writer.Formatting = Formatting.Indented;
                //开始 xml
                writer.WriteStartElement("GraphEditorUser");
                //添加信息
                writer.WriteStartElement("UserInforContent");
                // Each dictionary key becomes one UserItem with Email, Nickname and Password
                // children, the layout that GetLocalUserLogin reads back.
                foreach (string email in UserLoginPara.Instance.LocalUserDic.Keys)
                {
                    writer.WriteStartElement("UserItem");
                    writer.WriteElementString("Email", email);
                    writer.WriteElementString("Nickname", UserLoginPara.Instance.LocalUserDic[email].NickName);
                    writer.WriteElementString("Password", UserLoginPara.Instance.LocalUserDic[email].PassWord);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                //结束 xml
                writer.WriteFullEndElement();
                writer.Close();
            }
            catch (Exception ex)
            {
                // The writer is closed before the rethrow so the file handle is released. The file
                // may then hold an incomplete document.
                writer.Close();
                throw ex;
            }
        }

        /// <summary>
        /// 初始化本地用户登录信息
        /// </summary>
        public static void GetLocalUserLogin()
        {
            try
            {
                // The dictionary is replaced first, so a missing file yields an empty collection
                // rather than stale entries.
                UserLoginPara.Instance.LocalUserDic = new Dictionary<string, LocalLoginInfor>();
                if (File.Exists(localUserLoginFilePath))
                {
                    //创建xml对象
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(localUserLoginFilePath);
                    XmlElement root = xmlDoc.DocumentElement;
                    XmlNodeList nodeList = root.GetElementsByTagName("UserInforContent");
                    foreach (XmlNode node in nodeList)
                    {
                        XmlNodeList emailList = ((XmlElement)node).GetElementsByTagName("Email");
                        XmlNodeList pwdList = ((XmlElement)node).GetElementsByTagName("Password");
                        XmlNodeList nickList = ((XmlElement)node).GetElementsByTagName("Nickname");
                        // Email, Password and Nickname values are paired by position, so a block
                        // is skipped entirely unless all three counts match. For example, 3 emails
                        // with 2 passwords load nothing from that UserInforContent.
                        if (emailList.Count == pwdList.Count && pwdList.Count == nickList.Count)
                        {
                            for (int i = 0; i < emailList.Count;i++ )
                            {
                                LocalLoginInfor localLoginInfor = new LocalLoginInfor();
                                localLoginInfor.Email = emailList[i].InnerText;
                                localLoginInfor.NickName = nickList[i].InnerText;
                                localLoginInfor.PassWord = pwdList[i].InnerText;
                                // Add throws on a repeated email. The exception is rethrown, and
                                // the dictionary keeps the entries added before it.
                                UserLoginPara.Instance.LocalUserDic.Add(localLoginInfor.Email, localLoginInfor);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 获取Web站点地址

        /// <summary>
        /// Web站点地址返回结果保存路径
        /// </summary>
        private static string getWebUrlResultPath = CommonPara.GmDocumentPath + "\\ZenvaRens\\WUR";
        /// <summary>
        /// 获取Web站点地址
        /// </summary>
        /// <param name="urlNum">请求参数</param>
        public static void GetWebUrl(int urlNum)
        {
            try
            {
                //创建HTTPWebRequest对象
                HttpWebRequest HttpWReq = (HttpWebRequest)WebRequest.Create(CommonPara.GetGmsUrl);
                HttpWReq.Method = "POST";
                HttpWReq.ContentType = "application/x-www-form-urlencoded";

                //组装请求字符串
                string resData = "pk";
                resData += "=" + CommonMethod.GetMacByWMI()[0];
                resData += "&v";
                resData += "=" + CommonPara.InternalVersion.ToString();
                resData += "&userid";
                // userid is appended unencoded from UserLoginPara.Instance.UserID, which
                // GetUserLoginInfor sets after a successful status. Before that it holds whatever
                // the property was given.
                resData += "=" + UserLoginPara.Instance.UserID;
                resData += "&urlNum";
                resData += "=" + urlNum.ToString();

                //转换请求字符串的编码
                byte[] bytes = Encoding.UTF8.GetBytes(resData);
                HttpWReq.ContentLength = bytes.Length;

                //提交请求
                Stream PostData = HttpWReq.GetRequestStream();
                PostData.Write(bytes, 0, bytes.Length);
                PostData.Close();


                //接收并转换
                HttpWebResponse HttpWResp = (HttpWebResponse)HttpWReq.GetResponse();
                StreamReader reader = new StreamReader(HttpWResp.GetResponseStream(), Encoding.UTF8);
                string result = reader.ReadToEnd();
                reader.Close();
                // Unlike the login result, this output path does not depend on the user, so each
                // call replaces the same target.
                CommonMethod.JsonToXml(result, getWebUrlResultPath, "WURXML");

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 返回Web站点地址
        /// </summary>
        public static string GmsWebUrl()
        {
            string resStr = "";
            try
            {
                // If the file is absent, the method returns the empty string without touching
                // CommonPara.PostGetErrInfor.
                if (File.Exists(getWebUrlResultPath))
                {
                    //创建xml对象
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(getWebUrlResultPath);
                    // As in GetUserLoginInfor, the result is consumed on read, so only the first
                    // GmsWebUrl call after GetWebUrl sees it.
                    File.Delete(getWebUrlResultPath);
                    XmlElement root = xmlDoc.DocumentElement;
                    XmlNodeList nodeList = root.GetElementsByTagName("status");
                    if (nodeList[0].InnerText == "1")
                    {
                        nodeList = root.GetElementsByTagName("url");
                        resStr = nodeList[0].InnerText;
                        return resStr;
                    }
                    else
                    {
                        nodeList = root.GetElementsByTagName("desc");
                        // On a status other than "1", the server's desc text is left in
                        // CommonPara.PostGetErrInfor for the caller, and the return value stays
                        // empty.
                        CommonPara.PostGetErrInfor = nodeList[0].InnerText;
                    } 
                } 
                return resStr;
            }
            catch (Exception)
            {
                // Every exception is caught here and yields the empty string, including one from a
                // missing status, url or desc element. resStr is still empty at every point that
                // can throw.
                return resStr;
            }
        }
        #endregion
    }
}
