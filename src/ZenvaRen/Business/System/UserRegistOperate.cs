/*
 * Sends account requests to server URLs and reports their outcome: nickname check, email check,
 * sending and checking a verification code, registration, email change and password change. Each
 * request method posts a form body and passes the response text to CommonMethod.JsonToXml with its
 * own result path. Its paired Result method later loads that path as XML, deletes the file and
 * returns true only when the status element is "1". On any other status it stores the desc text in
 * CommonPara.PostGetErrInfor. Request methods rethrow failures, while Result methods turn every
 * exception into false.
 */
using ZenvaRen.Common;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Net;
using System.Text;
using System.Xml;

namespace ZenvaRen.Business
{
    public class UserRegistOperate
    {
        /// <summary>
        /// Each request/result pair owns one of these paths, so a Result method reads only the
        /// response of its own request.
        /// </summary>
        private static string checkNickNameResultPath = CommonPara.GmDocumentPath + "\\MineRexStudios\\CHKN";
        private static string checkEmailResultPath = CommonPara.GmDocumentPath + "\\MineRexStudios\\CHKE";
        private static string sendVerifyEmailResultPath = CommonPara.GmDocumentPath + "\\MineRexStudios\\SVFYE";
        private static string checkVerifyEmailResultPath = CommonPara.GmDocumentPath + "\\MineRexStudios\\CVFYE";
        private static string checkNewUserRegistResultPath = CommonPara.GmDocumentPath + "\\MineRexStudios\\CNUR";
        private static string checkChangeEmailResultPath = CommonPara.GmDocumentPath + "\\MineRexStudios\\CCER";
        private static string checkChangePwdResultPath = CommonPara.GmDocumentPath + "\\MineRexStudios\\CCPWDR";
        //检测昵称网络请求
        public static void CheckNickName(string nickName)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(CommonPara.CheckNickNameUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                // Body example: pk=<first GetMacByWMI value>&v=<InternalVersion>&nickname=<UTF-8
                // URL-encoded nickname>&userid=<UserID>. Only the nickname is encoded, so a space
                // in it is sent as +.
                string para = "pk" + "=" + CommonMethod.GetMacByWMI()[0];
                para = para + "&v" + "=" + CommonPara.InternalVersion.ToString();
                para = para + "&nickname" + "=" + HttpUtility.UrlEncode(nickName, Encoding.UTF8);
                // UserLoginPara.Instance.UserID is read at call time, so the check carries
                // whichever user ID the singleton holds at that moment.
                para = para + "&userid" + "=" + UserLoginPara.Instance.UserID;
                byte[] bs = Encoding.UTF8.GetBytes(para);
                // ContentLength is the UTF-8 byte count and must be set before the request stream
                // is opened.
                httpWebRequest.ContentLength = bs.Length;
                Stream reqStream = httpWebRequest.GetRequestStream();
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string resultStr = sr.ReadToEnd();
                sr.Close();
                
                // No result is returned, so CheckNickNameResult must be called after this to learn
                // the outcome.
                CommonMethod.JsonToXml(resultStr, checkNickNameResultPath, "CHKNXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //检测昵称返回结果
        public static bool CheckNickNameResult()
        {
            try
            {
                // With no result file, because no request was made or the result was already
                // consumed, the method returns false and leaves PostGetErrInfor as it was.
                if (File.Exists(checkNickNameResultPath) == true)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(checkNickNameResultPath);
                    // The file is deleted as soon as it is loaded, so each response can be read
                    // only once.
                    File.Delete(checkNickNameResultPath);
                    XmlElement xmlRoot = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xmlRoot.GetElementsByTagName("status");
                    // Status is compared as text: "1" means success, and any other text, such as
                    // "0", is a failure.
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else if (xnl[0].InnerText != "1")
                    {
                        xnl = xmlRoot.GetElementsByTagName("desc");
                        // The server's desc text becomes the shared error message that other code
                        // reads through CommonPara.PostGetErrInfor.
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception is reported as false, including a malformed file or a status or
                // desc element that is absent (the index then yields null and InnerText throws).
                return false;
            }
        }
        //检测邮箱正确性网络请求
        public static void CheckEmail(string email)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(CommonPara.CheckEmailUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                string para = "pk" + "=" + CommonMethod.GetMacByWMI()[0];
                para = para + "&v" + "=" + CommonPara.InternalVersion.ToString();
                para = para + "&email" + "=" + HttpUtility.UrlEncode(email, Encoding.UTF8);
                // The user ID is appended without encoding after the email.
                para = para + "&userid" + "=" + UserLoginPara.Instance.UserID;
                byte[] bs = Encoding.UTF8.GetBytes(para);
                httpWebRequest.ContentLength = bs.Length;
                Stream reqStream = httpWebRequest.GetRequestStream();
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string resultStr = sr.ReadToEnd();
                sr.Close();

                // The outcome is read later by CheckEmailResult from checkEmailResultPath.
                CommonMethod.JsonToXml(resultStr, checkEmailResultPath, "CHKEXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //检测邮箱正确性返回结果
        public static bool CheckEmailResult()
        {
            try
            {
                // This follows the same rules as CheckNickNameResult: it returns true only for
                // status "1", stores desc otherwise and consumes the file.
                if (File.Exists(checkEmailResultPath) == true)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(checkEmailResultPath);
                    File.Delete(checkEmailResultPath);
                    XmlElement xmlRoot = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xmlRoot.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else if (xnl[0].InnerText != "1")
                    {
                        xnl = xmlRoot.GetElementsByTagName("desc");
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //发送验证码请求
        public static void SendVerifyEmail(string email,int verifyType)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(CommonPara.SendVerifyEmailUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                string para = "pk" + "=" + CommonMethod.GetMacByWMI()[0];
                para = para + "&v" + "=" + CommonPara.InternalVersion.ToString();
                para = para + "&email" + "=" + HttpUtility.UrlEncode(email, Encoding.UTF8);
                // verifyType is sent as its decimal text, and unlike CheckEmail no userid field is
                // included.
                para = para + "&type" + "=" + verifyType.ToString();
                byte[] bs = Encoding.UTF8.GetBytes(para);
                httpWebRequest.ContentLength = bs.Length;
                Stream reqStream = httpWebRequest.GetRequestStream();
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string resultStr = sr.ReadToEnd();
                sr.Close();

                // The response is saved for SendVerifyEmailResult, which must run after this call
                // returns.
                CommonMethod.JsonToXml(resultStr, sendVerifyEmailResultPath, "SVFYEXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //发送验证码请求返回结果
        public static bool SendVerifyEmailResult()
        {
            try
            {
                // If this runs before SendVerifyEmail has finished writing its file, the file is
                // absent and the result is false.
                if (File.Exists(sendVerifyEmailResultPath) == true)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(sendVerifyEmailResultPath);
                    File.Delete(sendVerifyEmailResultPath);
                    XmlElement xmlRoot = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xmlRoot.GetElementsByTagName("status");
                    // Only status "1" counts as a sent code; anything else copies desc into
                    // PostGetErrInfor.
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else if (xnl[0].InnerText != "1")
                    {
                        xnl = xmlRoot.GetElementsByTagName("desc");
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //验证验证码请求
        public static void CheckEmailVerify(string email,string vfcode,int verifyType)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(CommonPara.CheckVerifyEmailUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                string para = "pk" + "=" + CommonMethod.GetMacByWMI()[0];
                para = para + "&v" + "=" + CommonPara.InternalVersion.ToString();
                para = para + "&email" + "=" + HttpUtility.UrlEncode(email, Encoding.UTF8);
                // vfcode is appended without URL-encoding, so it goes into the body exactly as
                // given.
                para = para + "&vfcode" + "=" + vfcode;
                para = para + "&type" + "=" + verifyType.ToString();
                byte[] bs = Encoding.UTF8.GetBytes(para);
                httpWebRequest.ContentLength = bs.Length;
                Stream reqStream = httpWebRequest.GetRequestStream();
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string resultStr = sr.ReadToEnd();
                sr.Close();

                // The outcome is read by CheckEmailVerifyResult from checkVerifyEmailResultPath.
                CommonMethod.JsonToXml(resultStr, checkVerifyEmailResultPath, "CVFYEXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //验证验证码请求返回结果
        public static bool CheckEmailVerifyResult()
        {
            try
            {
                if (File.Exists(checkVerifyEmailResultPath) == true)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(checkVerifyEmailResultPath);
                    File.Delete(checkVerifyEmailResultPath);
                    XmlElement xmlRoot = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xmlRoot.GetElementsByTagName("status");
                    // Status "1" means the code was accepted; anything else records desc as the
                    // error message.
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else if (xnl[0].InnerText != "1")
                    {
                        xnl = xmlRoot.GetElementsByTagName("desc");
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //新用户注册请求
        public static void NewUserRegist(Uri uri, IEnumerable<UploadFile> files, NameValueCollection values)
        {
            try
            {
                // The boundary is a dash prefix plus the current tick count in lowercase hex
                // (ticks 255 would end in ff), so it changes from call to call.
                string boundaryValue = "----------------------------" + DateTime.Now.Ticks.ToString("x");

                // The target URI and all fields come from the caller; unlike the other requests,
                // no pk, v or userid is added here.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);

                httpWebRequest.ContentType = "multipart/form-data; boundary=" + boundaryValue;
                httpWebRequest.Method = "POST";
                httpWebRequest.KeepAlive = true;
                // DefaultCredentials supplies the current security context's credentials if the
                // server asks for authentication.
                httpWebRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;

                // The whole body is built in memory first so that its exact length can be set as
                // ContentLength before sending.
                Stream stream = new MemoryStream();

                //boundary
                byte[] boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundaryValue + "\r\n");

                //表单数据
                if (values != null)
                {
                    // Each field part carries its own leading CRLF and boundary, so the body
                    // starts with "\r\n--boundary". The value has no trailing CRLF; the next
                    // part's leading CRLF supplies it.
                    string formdataTemplate = "\r\n--" + boundaryValue + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
                    foreach (string key in values.Keys)
                    {
                        // A key with several values is written once, using NameValueCollection's
                        // comma-joined string.
                        string formitem = string.Format(formdataTemplate, key, values[key]);
                        byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                        stream.Write(formitembytes, 0, formitembytes.Length);
                    }
                }

                //文件数据
                if (files != null)
                {
                    // File parts come after all form fields, and each declares
                    // application/octet-stream whatever its real content type.
                    string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                    foreach (UploadFile file in files)
                    {
                        string header = string.Format(headerTemplate, file.Name, file.Filename);
                        byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                        // boundarybytes also begins with CRLF, which closes the preceding field
                        // value or file data before this part opens.
                        stream.Write(boundarybytes, 0, boundarybytes.Length);
                        stream.Write(headerbytes, 0, headerbytes.Length);
                        // The raw bytes follow the headers directly, and the next boundary or the
                        // end delimiter supplies the CRLF after them.
                        stream.Write(file.Data, 0, file.Data.Length);
                    }
                }
                //结束分隔符
                byte[] endBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundaryValue + "--\r\n");
                // The closing delimiter ends with -- to mark the last part; with neither values
                // nor files, the body is just this delimiter.
                stream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                // The length is taken after every write, so it covers all fields, files and the
                // end delimiter, which is exactly what the server will expect.
                httpWebRequest.ContentLength = stream.Length;

                //发送请求
                Stream requeststream = httpWebRequest.GetRequestStream();
                // The rewind is needed because writing left the position at the end; without it
                // CopyTo would send nothing while ContentLength promised the full body.
                stream.Position = 0L;
                stream.CopyTo(requeststream);
                stream.Close();
                requeststream.Close();

                //获取响应
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string resultStr = streamReader.ReadToEnd();
                streamReader.Close();
                // The response goes to checkNewUserRegistResultPath for CheckNewUserRegistResult
                // to read.
                CommonMethod.JsonToXml(resultStr, checkNewUserRegistResultPath, "CNURXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //新用户注册返回结果
        public static bool CheckNewUserRegistResult()
        {
            try
            {
                if (File.Exists(checkNewUserRegistResultPath) == true)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(checkNewUserRegistResultPath);
                    File.Delete(checkNewUserRegistResultPath);
                    XmlElement xmlRoot = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xmlRoot.GetElementsByTagName("status");
                    // Status "1" means registration succeeded; otherwise desc is stored for
                    // display.
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else if (xnl[0].InnerText != "1")
                    {
                        xnl = xmlRoot.GetElementsByTagName("desc");
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //修改邮箱请求
        public static void ChangeEmail(string oldEmail, string newEmail, string vfcode, string pwd)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(CommonPara.ChangeEmailUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                string para = "pk" + "=" + CommonMethod.GetMacByWMI()[0];
                para = para + "&v" + "=" + CommonPara.InternalVersion.ToString();
                // Both addresses and the password are URL-encoded, but userid and vfcode are
                // appended as given.
                para = para + "&old_email" + "=" + HttpUtility.UrlEncode(oldEmail, Encoding.UTF8);
                para = para + "&new_email" + "=" + HttpUtility.UrlEncode(newEmail, Encoding.UTF8);
                para = para + "&userid" + "=" + UserLoginPara.Instance.UserID;
                para = para + "&vfcode" + "=" + vfcode;
                // The password travels as a form field in the request body alongside the
                // verification code.
                para = para + "&pwd" + "=" + HttpUtility.UrlEncode(pwd, Encoding.UTF8);
                byte[] bs = Encoding.UTF8.GetBytes(para);
                httpWebRequest.ContentLength = bs.Length;
                Stream reqStream = httpWebRequest.GetRequestStream();
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string resultStr = sr.ReadToEnd();
                sr.Close();

                // The outcome is read by CheckChangeEmailResult from checkChangeEmailResultPath.
                CommonMethod.JsonToXml(resultStr, checkChangeEmailResultPath, "CCERXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //修改邮箱返回结果
        public static bool CheckChangeEmailResult()
        {
            try
            {
                if (File.Exists(checkChangeEmailResultPath) == true)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(checkChangeEmailResultPath);
                    File.Delete(checkChangeEmailResultPath);
                    XmlElement xmlRoot = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xmlRoot.GetElementsByTagName("status");
                    // Status "1" means the email change was accepted; anything else records desc.
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else if (xnl[0].InnerText != "1")
                    {
                        xnl = xmlRoot.GetElementsByTagName("desc");
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //修改密码请求
        public static void ChangePwd(string email, string vfcode, string pwd)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(CommonPara.ChangePwdUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                string para = "pk" + "=" + CommonMethod.GetMacByWMI()[0];
                para = para + "&v" + "=" + CommonPara.InternalVersion.ToString();
                // Unlike ChangeEmail, no userid is sent: only email, vfcode and pwd follow pk and
                // v.
                para = para + "&email" + "=" + HttpUtility.UrlEncode(email, Encoding.UTF8);
                para = para + "&vfcode" + "=" + vfcode;
                para = para + "&pwd" + "=" + HttpUtility.UrlEncode(pwd, Encoding.UTF8);
                byte[] bs = Encoding.UTF8.GetBytes(para);
                // ContentLength is the UTF-8 byte count of the whole form string and must be set
                // before GetRequestStream.
                httpWebRequest.ContentLength = bs.Length;

                Stream reqStream = httpWebRequest.GetRequestStream();
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string resultStr = sr.ReadToEnd();
                sr.Close();

                // The outcome is read by CheckChangePwdResult from checkChangePwdResultPath.
                CommonMethod.JsonToXml(resultStr, checkChangePwdResultPath, "CCPWDRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //修改密码返回结果
        public static bool CheckChangePwdResult()
        {
            try
            {
                // A missing file gives false without changing PostGetErrInfor, so callers should
                // run ChangePwd first.
                if (File.Exists(checkChangePwdResultPath) == true)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(checkChangePwdResultPath);
                    File.Delete(checkChangePwdResultPath);
                    XmlElement xmlRoot = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xmlRoot.GetElementsByTagName("status");
                    // Status "1" means the password was changed; anything else copies desc into
                    // PostGetErrInfor.
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else if (xnl[0].InnerText != "1")
                    {
                        xnl = xmlRoot.GetElementsByTagName("desc");
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
