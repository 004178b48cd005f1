/*
 * Sends a work's details, images and per-image intro text to server endpoints, and keeps local XML
 * files that record upload progress and script text. Each request method hands the response body
 * to CommonMethod.JsonToXml along with a fixed path. The matching Get...Result method then loads
 * that path, deletes it, and copies the status and error text into UploadMoviePara.Instance. So
 * every request must be followed by its own parser before the next request of the same kind.
 * UserLoginPara.Instance and UploadMoviePara.Instance supply the request fields and are the only
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Web;
using ZenvaRen.Common;
using System.Xml;
using System.Drawing;
using System.Web.Script.Serialization;
using System.Collections.Specialized;

namespace ZenvaRen.Business
{
    /// <summary>
    /// Apart from the path fields below, the class holds no state. Callers must fill
    /// UserLoginPara.Instance and UploadMoviePara.Instance before calling a request method, because
    /// every request reads its fields from there.
    /// </summary>
    public static class UploadMovieOperate
    {
        #region 变量及属性
        
        /// <summary>
        /// The paths are built once, when the type is first used, from CommonPara.GmDocumentPath.
        /// SetupMovieUpload passes this one to JsonToXml, and GetSetupMovieUploadResult reads it
        /// and then deletes it.
        /// </summary>
        private static string SetupMovieUploadResultPath = CommonPara.GmDocumentPath + "\\GraphEditor\\GraphEditorLibrary\\SMUR";
        /// <summary>
        /// Response path for MovieImageUpload. GetMovieUploadImageResult reads it and then deletes
        /// it.
        /// </summary>
        private static string MovieUploadImageResultPath = CommonPara.GmDocumentPath + "\\GraphEditor\\GraphEditorLibrary\\MUIR";
        /// <summary>
        /// Response path for CleanMovieFile. GetCleanMovieFileResult reads it and then deletes it.
        /// </summary>
        private static string CleanMovieFileResultPath = CommonPara.GmDocumentPath + "\\GraphEditor\\GraphEditorLibrary\\CMFR";

        /// <summary>
        /// Unlike the response files, this file is not deleted when it is read, so saved progress
        /// survives until SaveUploadMovieFileInforToXml replaces it.
        /// </summary>
        private static string UploadMovieFileInforPath = CommonPara.GmDocumentPath + "\\GraphEditor\\GraphEditorLibrary\\UMFI";
        /// <summary>
        /// Written by SaveUploadScript and read, without deletion, by GetUploadScriptInfo.
        /// </summary>
        private static string UploadMovieScriptInforPath = CommonPara.GmDocumentPath + "\\GraphEditor\\GraphEditorLibrary\\UPSI";
        /// <summary>
        /// Response path for UploadMovieIntroAndQiniuUrl. GetMovieIntroAndQiniuUrlUploadResult
        /// reads it and then deletes it.
        /// </summary>
        private static string UploadIntroAndQiniuUrlInforPath = CommonPara.GmDocumentPath + "\\GraphEditor\\GraphEditorLibrary\\UIQU";
                
        #endregion

        #region 作品上传接口
        /// <summary>
        /// 作品上传请求
        /// </summary>
        public static void SetupMovieUpload()
        {
            // Any failure, whether in the lookup, the network or the conversion, reaches the
            // caller. The catch only rethrows and records nothing in UploadMoviePara.
            try
            {
                //POST请求
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(CommonPara.SetupMovieUploadUrl);
                webRequest.Method = "POST";
                // The body is assembled by hand as name=value pairs joined by '&', so the field
                // order below is exactly what the server receives.
                webRequest.ContentType = "application/x-www-form-urlencoded";

                //POST数据 
                string postData = "pk";
                // The pk field takes element 0 of what GetMacByWMI returns, so this assumes the
                // call yields at least one entry.
                postData += "=" + CommonMethod.GetMacByWMI()[0];
                postData += "&v";
                postData += "=" + CommonPara.InternalVersion.ToString();
                postData += "&userid";
                postData += "=" + UserLoginPara.Instance.UserID;
                postData += "&token";
                // Free text and the token go through UrlEncode with UTF-8, so an '&' or '=' inside
                // them cannot split a field. The ids, keys, md5 values and counts are appended raw
                // and must not contain such characters.
                postData += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                postData += "&workid";
                // Workid and Uploadkey may still hold values from an earlier attempt.
                // GetSetupMovieUploadResult replaces them with the server's values when the
                // request succeeds.
                postData += "=" + UploadMoviePara.Instance.Workid;
                postData += "&dburl";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.Dburl, Encoding.UTF8);
                postData += "&uploadkey";
                postData += "=" + UploadMoviePara.Instance.Uploadkey;
                postData += "&movie_name";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.MovieName, Encoding.UTF8);
                postData += "&movie_direct";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.MovieDirect, Encoding.UTF8);
                postData += "&movie_actor";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.MovieActor, Encoding.UTF8);
                postData += "&movie_score";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.MovieScore, Encoding.UTF8);
                postData += "&movie_time";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.MovieTime, Encoding.UTF8);
                postData += "&movie_countory";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.MovieCountory, Encoding.UTF8);
                postData += "&subtitle";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.Subtitle, Encoding.UTF8);
                postData += "&movie_bza";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.Moviebza, Encoding.UTF8);
                postData += "&movie_intro";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.MovieIntro, Encoding.UTF8);
                postData += "&movie_type";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.MovieType, Encoding.UTF8);
                postData += "&movie_istv";
                postData += "=" + HttpUtility.UrlEncode(UploadMoviePara.Instance.MovieIstv, Encoding.UTF8);
                postData += "&bpic_md5";
                // The three picture hashes are appended without encoding, in the order bpic, spic,
                // fpic.
                postData += "=" + UploadMoviePara.Instance.BpicMd5;
                postData += "&spic_md5";
                postData += "=" + UploadMoviePara.Instance.SpicMd5;
                postData += "&fpic_md5";
                postData += "=" + UploadMoviePara.Instance.FpicMd5;
                postData += "&movie_imgcount";
                postData += "=" + UploadMoviePara.Instance.MovieImgcount;


                //转成网络流 
                byte[] buf = System.Text.Encoding.UTF8.GetBytes(postData);
                // ContentLength must be the UTF-8 byte count, not the character count. After
                // UrlEncode, one CJK character becomes three %XX escapes, which is nine ASCII
                // bytes.
                webRequest.ContentLength = buf.Length;

                // The body is fully written and the stream closed before GetResponse is called, so
                // the server gets a complete request of the declared length.
                Stream stream = webRequest.GetRequestStream();
                //写入请求流 
                stream.Write(buf, 0, buf.Length);
                stream.Close();

                //读取返回消息
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                // The response is decoded as UTF-8 whatever charset the server declares.
                StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                string responseMessage = streamReader.ReadToEnd();
                streamReader.Close();

                //进行xml解析
                CommonMethod.JsonToXml(responseMessage, SetupMovieUploadResultPath, "SMURXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 解析作品上传请求返回结果
        /// </summary>
        public static void GetSetupMovieUploadResult()
        {
            try
            {
                // If no response file exists, the method returns without touching UploadMoviePara.
                // The flags then keep whatever an earlier call left in them.
                if (File.Exists(SetupMovieUploadResultPath))
                {
                    //1.读取xml
                    XmlDocument xd = new XmlDocument();
                    // With the resolver cleared, loading does not fetch any external DTD or entity
                    // referenced by the document.
                    xd.XmlResolver = null;
                    xd.Load(SetupMovieUploadResultPath);
                    // The file is deleted as soon as it is loaded, so each response is consumed
                    // once. A second call finds no file and changes nothing.
                    File.Delete(SetupMovieUploadResultPath);

                    //2.分析操作结果
                    XmlElement xn = xd.DocumentElement;
                    // Only the first status element anywhere in the document counts. If there is
                    // none, xnl0[0] is null and reading InnerText throws a NullReferenceException,
                    // which is rethrown.
                    XmlNodeList xnl0 = xn.GetElementsByTagName("status");

                    // Any status text other than exactly "1", such as "0", "" or "1 ", is treated
                    // as failure.
                    if (xnl0[0].InnerText != "1")
                    {
                        //上传失败
                        UploadMoviePara.Instance.IsSetupMovieUploadOk = false;
                        //是否有链接诊息
                        XmlNodeList errorUploadkey = xn.GetElementsByTagName("error_uploadkey");
                        // UploadKeyError is set only when exactly one error_uploadkey element is
                        // present. If that element is empty, the key that was just sent is
                        // recorded instead.
                        if (errorUploadkey.Count == 1)
                        {
                            UploadMoviePara.Instance.UploadKeyError = errorUploadkey[0].InnerText == "" ? UploadMoviePara.Instance.Uploadkey : errorUploadkey[0].InnerText;
                        }
                        xnl0 = xn.GetElementsByTagName("desc");
                        // A desc element is required on failure. When it is empty, a fixed retry
                        // message is stored instead.
                        UploadMoviePara.Instance.SetupMovieUploadError = xnl0[0].InnerText == "" ? "上传请求失败，请重试！" : xnl0[0].InnerText;
                    }
                    else if (xnl0[0].InnerText == "1")
                    {
                        //上传成功
                        UploadMoviePara.Instance.IsSetupMovieUploadOk = true;
                        XmlNodeList xnl_workid = xn.GetElementsByTagName("workid");
                        // An empty workid keeps the current value. For example, if "" comes back
                        // after sending workid 12, Workid stays 12. The next line treats uploadkey
                        // the same way.
                        UploadMoviePara.Instance.Workid = xnl_workid[0].InnerText == "" ? UploadMoviePara.Instance.Workid : xnl_workid[0].InnerText;
                        XmlNodeList xnl_uploadkey = xn.GetElementsByTagName("uploadkey");
                        UploadMoviePara.Instance.Uploadkey = xnl_uploadkey[0].InnerText == "" ? UploadMoviePara.Instance.Uploadkey : xnl_uploadkey[0].InnerText;
                        XmlNodeList xnl_regcer = xn.GetElementsByTagName("regcer");
                        // Regcer is overwritten even when empty. UploadMovieIntroAndQiniuUrl later
                        // sends this value as its regcer field.
                        UploadMoviePara.Instance.Regcer = xnl_regcer[0].InnerText;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="files"></param>
        /// <param name="values"></param>
        public static void MovieImageUpload(Uri uri, IEnumerable<UploadFile> files, NameValueCollection values)
        {
            try
            {
                // The boundary is a run of dashes followed by the current tick count in hex.
                // Nothing checks that the file bytes do not contain it.
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
                webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                webRequest.Method = "POST";
                webRequest.KeepAlive = true;
                webRequest.Credentials = CredentialCache.DefaultCredentials;

                //创建一个新的内存流
                var memoryStream = new MemoryStream();
                // Each file part is preceded by CRLF, "--boundary", CRLF. Text parts carry the
                // same separator inside their own format string, so they do not use these bytes.
                byte[] boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

                // With null values no text parts are written, and the body holds only file parts
                // and the closing boundary.
                if (values != null)
                {
                    //写第一条内容分隔符
                    string stringFormat = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
                    foreach (string key in values.Keys)
                    {
                        // For key "workid" with value "12", this produces CRLF "--boundary" CRLF,
                        // the Content-Disposition line naming workid, a blank line, then 12. The
                        // value is written as UTF-8 without escaping.
                        var formattedTextValueItem = string.Format(stringFormat, key, values[key]);
                        byte[] formattedTextValueItemBytes = Encoding.UTF8.GetBytes(formattedTextValueItem);
                        memoryStream.Write(formattedTextValueItemBytes, 0, formattedTextValueItemBytes.Length);
                    }
                }

                if (files != null)
                {
                    //这里为第二部分 定义上传的文件信息和内容分割线
                    string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";

                    //遍历集合信息，拼接字符流
                    foreach (UploadFile file in files)
                    {
                        //这段信息有：<FilePara Name=“name1”   Filename=“文件名1”     内容1>
                        string headerItem = string.Format(headerTemplate, file.Name, file.Filename);

                        byte[] headerItemBytes = Encoding.UTF8.GetBytes(headerItem);
                        memoryStream.Write(boundarybytes, 0, boundarybytes.Length);
                        // Separator, then header, then raw data. The CRLF at the start of the next
                        // separator or of the closing boundary ends the data.
                        memoryStream.Write(headerItemBytes, 0, headerItemBytes.Length);

                        // Data must be non-null. Its bytes are copied unchanged into the body.
                        memoryStream.Write(file.Data, 0, file.Data.Length);
                    }
                }
                //结束分隔符
                byte[] endBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                // The closing boundary ends with "--". Without it the server cannot tell that the
                // last part is complete.
                memoryStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                //赋值
                webRequest.ContentLength = memoryStream.Length;

                //写入请求
                Stream requestStream = webRequest.GetRequestStream();

                // Writing left the position at the end of the stream. Without rewinding, CopyTo
                // would send no bytes even though ContentLength promises them.
                memoryStream.Position = 0;
                memoryStream.CopyTo(requestStream);
                memoryStream.Close();

                requestStream.Close();

                //请求过程
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                string responseMessage = streamReader.ReadToEnd();
                streamReader.Close();

                //进行xml解析
                CommonMethod.JsonToXml(responseMessage, MovieUploadImageResultPath, "MUIRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 解析图片上传请求返回结果
        /// </summary>
        public static void GetMovieUploadImageResult()
        {
            try
            {
                // This follows the same pattern as GetSetupMovieUploadResult. Its outcome goes to
                // IsImageUploadSuccess and UploadMovieImageError, the fields
                // GetMovieIntroAndQiniuUrlUploadResult also writes, so whichever parser ran last
                // decides their values.
                if (File.Exists(MovieUploadImageResultPath))
                {
                    //1.读取xml
                    XmlDocument xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.Load(MovieUploadImageResultPath);
                    File.Delete(MovieUploadImageResultPath);

                    //2.分析操作结果
                    XmlElement xn = xd.DocumentElement;
                    XmlNodeList xnl0 = xn.GetElementsByTagName("status");

                    if (xnl0[0].InnerText != "1")
                    {
                        //上传失败
                        UploadMoviePara.Instance.IsImageUploadSuccess = false;
                        xnl0 = xn.GetElementsByTagName("desc");
                        // When desc is empty, a fixed retry message is stored in place of the
                        // server's text.
                        UploadMoviePara.Instance.UploadMovieImageError = xnl0[0].InnerText == "" ? "作品上传失败，请重试！" : xnl0[0].InnerText;
                    }
                    else if (xnl0[0].InnerText == "1")
                    {
                        //上传成功
                        UploadMoviePara.Instance.IsImageUploadSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 清理空文件
        /// </summary>
        /// <param name="uploadKey"></param>
        public static void CleanMovieFile(string uploadKey)
        {
            try
            {
                //POST请求
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(CommonPara.CleanMovieFileUrl);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";

                //POST数据 
                string postData = "pk";
                // The shared fields are built as in SetupMovieUpload: pk from the first
                // GetMacByWMI entry, and the token URL-encoded.
                postData += "=" + CommonMethod.GetMacByWMI()[0];
                postData += "&v";
                postData += "=" + CommonPara.InternalVersion.ToString();
                postData += "&userid";
                postData += "=" + UserLoginPara.Instance.UserID;
                postData += "&token";
                postData += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                postData += "&workid";
                postData += "=" + UploadMoviePara.Instance.Workid;
                postData += "&uploadkey";
                // The key comes from the parameter rather than from
                // UploadMoviePara.Instance.Uploadkey, so the caller chooses which key to clean. It
                // is appended unencoded.
                postData += "=" + uploadKey;

                //转成网络流 
                byte[] buf = System.Text.Encoding.UTF8.GetBytes(postData);
                webRequest.ContentLength = buf.Length;

                Stream stream = webRequest.GetRequestStream();
                //写入请求流 
                stream.Write(buf, 0, buf.Length);
                stream.Close();

                //读取返回消息
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                string responseMessage = streamReader.ReadToEnd();
                streamReader.Close();

                //进行xml解析
                CommonMethod.JsonToXml(responseMessage, CleanMovieFileResultPath, "CMFRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取清理文件请求的结果
        /// </summary>
        public static void GetCleanMovieFileResult()
        {
            try
            {
                // As with the other parsers, a missing file leaves IsCleanMovieFileSuccess at its
                // previous value.
                if (File.Exists(CleanMovieFileResultPath))
                {
                    //1.读取xml
                    XmlDocument xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.Load(CleanMovieFileResultPath);
                    File.Delete(CleanMovieFileResultPath);
                    //2.分析操作结果
                    XmlElement xn = xd.DocumentElement;
                    XmlNodeList xnl0 = xn.GetElementsByTagName("status");
                    if (xnl0[0].InnerText != "1")
                    {
                        //清理失败
                        UploadMoviePara.Instance.IsCleanMovieFileSuccess = false;
                        xnl0 = xn.GetElementsByTagName("desc");
                        // The failure text goes into SetupMovieUploadError, the same field the
                        // setup parser uses, so a later read shows whichever failure happened
                        // last.
                        UploadMoviePara.Instance.SetupMovieUploadError = xnl0[0].InnerText == "" ? "操作失败，请重试！" : xnl0[0].InnerText;
                    }
                    else if (xnl0[0].InnerText == "1")
                    {
                        //清理成功
                        UploadMoviePara.Instance.IsCleanMovieFileSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 保存上传作品参数信息
        /// <summary>
        /// 保存上传作品时的基本信息到xml中
        /// </summary>
        public static void SaveUploadMovieFileInforToXml()
        {
            XmlTextWriter textWriter = null;
            try
            {
                if (File.Exists(UploadMovieFileInforPath))
                {
                    // The old file is removed before the new one is written. If writing then
                    // fails, no saved progress remains.
                    File.Delete(UploadMovieFileInforPath);
                }

                // A null encoding makes the writer emit UTF-8. No XML declaration is written,
                // because WriteStartDocument is never called.
                textWriter = new XmlTextWriter(UploadMovieFileInforPath, null);
                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartElement("GraphUploadMovieFilePara");
                textWriter.WriteStartElement("UploadMovieFileContent");
                // All six keys must exist in UploadMovieInforDic. A missing key throws
                // KeyNotFoundException, leaving a partly written file behind.
                textWriter.WriteElementString("MovieFilePath", UploadMoviePara.Instance.UploadMovieInforDic["MovieFilePath"]);
                textWriter.WriteElementString("GesMd5", UploadMoviePara.Instance.UploadMovieInforDic["GesMd5"]);
                textWriter.WriteElementString("WorkId", UploadMoviePara.Instance.UploadMovieInforDic["WorkId"]);
                textWriter.WriteElementString("UploadKey", UploadMoviePara.Instance.UploadMovieInforDic["UploadKey"]);
                textWriter.WriteElementString("Regcer", UploadMoviePara.Instance.UploadMovieInforDic["Regcer"]);
                textWriter.WriteElementString("LastSendImage", UploadMoviePara.Instance.UploadMovieInforDic["LastSendImage"]);
                textWriter.WriteEndElement();
                // WriteEndElement closes UploadMovieFileContent, and WriteFullEndElement closes
                // the root with an explicit end tag.
                textWriter.WriteFullEndElement();
                textWriter.Close();
            }
            catch (Exception ex)
            {
                // The writer is closed before rethrowing so that the file handle is released and a
                // later save can delete or overwrite the file.
                if (textWriter != null)
                {
                    textWriter.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 获取保存过的上传作品信息
        /// </summary>
        /// <returns>返回作品上传信息</returns>
        public static Dictionary<string, string> GetUploadMovieFileInfor()
        {
            try
            {
                // If the file does not exist, an empty dictionary is returned. Callers can test
                // Count to see whether progress was saved.
                Dictionary<string, string> desXMLDic = new Dictionary<string, string>();
                if (File.Exists(UploadMovieFileInforPath))
                {
                    XmlDocument xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.Load(UploadMovieFileInforPath);
                    XmlElement xn = xd.DocumentElement;
                    //获取模板部分信息
                    XmlNodeList xnl0 = xn.GetElementsByTagName("UploadMovieFileContent");
                    // Every UploadMovieFileContent block is visited, but the Contains checks keep
                    // the first value found for each key, so later duplicate blocks add nothing.
                    foreach (XmlNode xmlNode in xnl0)
                    {
                        XmlElement contentElement = (XmlElement)xmlNode;
                        XmlNodeList xnl_movieFilePath = contentElement.GetElementsByTagName("MovieFilePath");
                        if (!desXMLDic.Keys.Contains("MovieFilePath"))
                        {
                            // Each of the six child elements must be present. A missing one makes
                            // the indexer return null, and InnerText then throws.
                            desXMLDic.Add("MovieFilePath", xnl_movieFilePath[0].InnerText);
                        }
                        XmlNodeList xnl_gesMd5 = contentElement.GetElementsByTagName("GesMd5");
                        if (!desXMLDic.Keys.Contains("GesMd5"))
                        {
                            desXMLDic.Add("GesMd5", xnl_gesMd5[0].InnerText);
                        }
                        XmlNodeList xnl_workId = contentElement.GetElementsByTagName("WorkId");
                        if (!desXMLDic.Keys.Contains("WorkId"))
                        {
                            desXMLDic.Add("WorkId", xnl_workId[0].InnerText);
                        }
                        XmlNodeList xnl_uploadKey = contentElement.GetElementsByTagName("UploadKey");
                        if (!desXMLDic.Keys.Contains("UploadKey"))
                        {
                            desXMLDic.Add("UploadKey", xnl_uploadKey[0].InnerText);
                        }
                        XmlNodeList xnl_regcer = contentElement.GetElementsByTagName("Regcer");
                        if (!desXMLDic.Keys.Contains("Regcer"))
                        {
                            desXMLDic.Add("Regcer", xnl_regcer[0].InnerText);
                        }
                        XmlNodeList xnl_lastSendImage = contentElement.GetElementsByTagName("LastSendImage");
                        if (!desXMLDic.Keys.Contains("LastSendImage"))
                        {
                            desXMLDic.Add("LastSendImage", xnl_lastSendImage[0].InnerText);
                        }
                    }
                }

                return desXMLDic;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 保存上传作品脚本信息

        /// <summary>
        /// 保存上传脚本信息
        /// </summary>
        /// <param name="graphInfoDic">上传脚本，key图片完整地址，value收集的文字脚本</param>
        public static void SaveUploadScript(Dictionary<string, string> graphInfoDic)
        {
            XmlTextWriter textWriter = null;
            try
            {
                // As with the progress file, the old script file is deleted before rewriting.
                if (File.Exists(UploadMovieScriptInforPath))
                {
                    File.Delete(UploadMovieScriptInforPath);
                }

                textWriter = new XmlTextWriter(UploadMovieScriptInforPath, null);
                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartElement("UploadMovieScript");
                textWriter.WriteStartElement("ScriptContent");

                // Each dictionary entry becomes one ScriptItem holding its image path and text,
                // written in the dictionary's enumeration order.
                foreach (string graghKey in graphInfoDic.Keys)
                {
                    textWriter.WriteStartElement("ScriptItem");
                    textWriter.WriteElementString("Image", graghKey);
                    textWriter.WriteElementString("Content", graphInfoDic[graghKey]);
                    textWriter.WriteEndElement();
                }

                textWriter.WriteEndElement();
                // This closes the root with an explicit end tag. An empty dictionary still gives a
                // valid file with an empty ScriptContent.
                textWriter.WriteFullEndElement();
                textWriter.Close();
            }
            catch (Exception ex)
            {
                if (textWriter != null)
                {
                    textWriter.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 获取保存过的作品上传脚本
        /// </summary>
        /// <returns>返回脚本内容</returns>
        public static Dictionary<string, string> GetUploadScriptInfo()
        {
            try
            {
                Dictionary<string, string> desXMLDic = new Dictionary<string, string>();
                // If no file exists, an empty dictionary comes back, and the file is left in place
                // after reading.
                if (File.Exists(UploadMovieScriptInforPath))
                {
                    XmlDocument xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.Load(UploadMovieScriptInforPath);

                    XmlElement xn = xd.DocumentElement;

                    XmlNodeList xnl0 = xn.GetElementsByTagName("ScriptContent");

                    foreach (XmlNode xmlNode in xnl0)
                    {
                        XmlElement contentElement = (XmlElement)xmlNode;
                        // All Image and all Content descendants of the block are collected
                        // separately and then paired by position: the i-th Image goes with the
                        // i-th Content.
                        XmlNodeList xnl_image = contentElement.GetElementsByTagName("Image");
                        XmlNodeList xnl_content = contentElement.GetElementsByTagName("Content");
                        // If the counts differ, for example 3 Image elements and 2 Content
                        // elements, the whole block is skipped and none of its entries are
                        // returned.
                        if (xnl_image.Count == xnl_content.Count)
                        {
                            for (int i = 0; i < xnl_image.Count; i++)
                            {
                                // Add throws an ArgumentException if the same image path appears
                                // twice, which aborts the whole read.
                                desXMLDic.Add(xnl_image[i].InnerText, xnl_content[i].InnerText);
                            }
                        }
                    }
                }

                return desXMLDic;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 上传简介和七牛链接
        /// <summary>
        /// 上传图片简介和七牛链接
        /// </summary>
        public static void UploadMovieIntroAndQiniuUrl(string imageIndex, QiniuTransImageInfor qiniuTransImageInfor,string imagelast)
        {
            try
            {
                //POST请求
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(CommonPara.FileIntroAndQiniuUrl);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";

                //POST数据 
                string postData = "pk";
                postData += "=" + CommonMethod.GetMacByWMI()[0];
                postData += "&v";
                postData += "=" + CommonPara.InternalVersion.ToString();
                postData += "&userid";
                postData += "=" + UserLoginPara.Instance.UserID;
                postData += "&token";
                postData += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                postData += "&workid";
                // Workid, Uploadkey and Regcer come from UploadMoviePara.Instance, which
                // GetSetupMovieUploadResult fills on a successful setup.
                postData += "=" + UploadMoviePara.Instance.Workid;
                postData += "&uploadkey";
                postData += "=" + UploadMoviePara.Instance.Uploadkey;
                postData += "&regcer";
                postData += "=" + UploadMoviePara.Instance.Regcer;
                postData += "&pageindex";
                // imageIndex and imagelast are sent exactly as the caller formats them, without
                // encoding.
                postData += "=" + imageIndex;
                postData += "&intro";
                // Only the intro text is URL-encoded. The image URL and the numeric image fields
                // that follow are appended as raw strings.
                postData += "=" + HttpUtility.UrlEncode(qiniuTransImageInfor.ImageIntro, Encoding.UTF8);
                postData += "&islast";
                postData += "=" + imagelast;
                postData += "&imgurl";
                postData += "=" + qiniuTransImageInfor.ImageUrl;
                postData += "&imgtype";
                postData += "=" + qiniuTransImageInfor.ImageType;
                postData += "&imgwidth";
                postData += "=" + qiniuTransImageInfor.ImageWidth;
                postData += "&imgheight";
                postData += "=" + qiniuTransImageInfor.ImageHeight;
                postData += "&imgsize";
                postData += "=" + qiniuTransImageInfor.ImageSize;

                //转成网络流 
                byte[] buf = System.Text.Encoding.UTF8.GetBytes(postData);
                webRequest.ContentLength = buf.Length;

                Stream stream = webRequest.GetRequestStream();

                //写入请求流 
                stream.Write(buf, 0, buf.Length);
                stream.Close();

                //读取返回消息
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                string responseMessage = streamReader.ReadToEnd();
                streamReader.Close();

                //进行xml解析
                CommonMethod.JsonToXml(responseMessage, UploadIntroAndQiniuUrlInforPath, "UIQUXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取请求上传图片简介和七牛链接的结果
        /// </summary>
        public static void GetMovieIntroAndQiniuUrlUploadResult()
        {
            try
            {
                if (File.Exists(UploadIntroAndQiniuUrlInforPath))
                {
                    //1.读取xml
                    XmlDocument xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.Load(UploadIntroAndQiniuUrlInforPath);
                    // As with the other parsers, the response file is deleted once loaded, so each
                    // result is read only once.
                    File.Delete(UploadIntroAndQiniuUrlInforPath);
                    //2.分析操作结果
                    XmlElement xn = xd.DocumentElement;
                    XmlNodeList xnl0 = xn.GetElementsByTagName("status");
                    if (xnl0[0].InnerText != "1")
                    {
                        //上传失败
                        UploadMoviePara.Instance.IsImageUploadSuccess = false;
                        xnl0 = xn.GetElementsByTagName("desc");
                        UploadMoviePara.Instance.UploadMovieImageError = xnl0[0].InnerText == "" ? "作品上传失败，请重试！" : xnl0[0].InnerText;
                    }
                    else if (xnl0[0].InnerText == "1")
                    {
                        //上传成功
                        UploadMoviePara.Instance.IsImageUploadSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other parsers, this one marks the image upload as failed before
                // rethrowing, so a missing status or desc element counts as a failed image.
                UploadMoviePara.Instance.IsImageUploadSuccess = false;
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// 构造转码信息日志xml
        /// </summary>
        /// <param name="transInforDic">转码信息字典</param>
        /// <param name="logSavePath">保存路径</param>
        public static void SaveTransInforLog(Dictionary<string, QiniuTransImageInfor> transInforDic, string logSavePath)
        {
            XmlTextWriter textWriter = null;
            try
            {
                // No delete step is needed: opening the writer on a path creates the file or
                // truncates an existing one, and the caller supplies that path.
                textWriter = new XmlTextWriter(logSavePath, null);
                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartElement("QiNiuTransInforLog");
                foreach (string imgIndex in transInforDic.Keys)
                {
                    textWriter.WriteStartElement("ImageInfor");
                    textWriter.WriteElementString("Index", imgIndex);
                    // The stored return text is written as element content, and the writer escapes
                    // any markup characters in it.
                    textWriter.WriteElementString("QiniuJason", transInforDic[imgIndex].ImageQiniuRet);
                    textWriter.WriteEndElement();
                }

                // No inner wrapper element is used, so this one call closes the root. An empty
                // dictionary yields a root with an explicit end tag and no children.
                textWriter.WriteFullEndElement();
                textWriter.Close();
            }
            catch (Exception ex)
            {
                if (textWriter != null)
                {
                    // The writer is closed before rethrowing so the log file is not left locked.
                    textWriter.Close();
                }
                throw ex;
            }
        }
    }
}
