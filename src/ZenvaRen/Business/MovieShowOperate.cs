/*
 * Fetches movie details and scripts from the server in steps that pass data through files under
 * CommonPara.GmDocumentPath and the shared MovieShowPara singleton. A request method
 * (MovieShowById, MovieShowRadom or MovieShowList) POSTs a form and hands the JSON reply to
 * CommonMethod.JsonToXml, which saves it to a file; GetMovieShowInforState then reads and deletes
 * that file, checks status and saves the decoded content to a second file, which GetMovieShowInfor
 * reads and deletes to fill MovieID and other details. The script path repeats this with
 * MovieShowScript, GetMovieShowScriptState and GetMovieShowScript, ending in MovieShowScriptDic,
 * which ScriptAllValue reads and NewMovieShowScript writes to a caller-chosen file. Each step must
 * run after the one that writes its input file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using ZenvaRen.Common;
using System.Web;
using System.Text.RegularExpressions;

namespace ZenvaRen.Business
{
    /// <summary>
    /// 映画转换操作
    /// </summary>
    public class MovieShowOperate
    {
        #region 电影解析方法

        /// <summary>
        /// 得到列表随机路径
        /// </summary>
        private static string getMovieShowRandomPath = CommonPara.GmDocumentPath + "\\MineRexShow\\MSR";

        /// <summary>
        /// 通过电影ID获得映画详情
        /// </summary>
        /// <param name="curMovieId"></param>
        public static void MovieShowById(string curMovieId)
        {
            // movie_id is appended without URL encoding.
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(CommonPara.MovieShowByIdUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string postData = "movie_id";
                postData += "=" + curMovieId;

                byte[] postByte = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postByte.Length;
                Stream postStream = request.GetRequestStream();   //发送数据
                postStream.Write(postByte, 0, postByte.Length);
                postStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string content = sr.ReadToEnd();
                sr.Close();

                // The reply is not parsed here; it is saved to the MSR file for
                // GetMovieShowInforState to read.
                CommonMethod.JsonToXml(content, getMovieShowRandomPath, "MSRXML");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 随机得到映画
        /// </summary>
        public static void MovieShowRadom()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(CommonPara.MovieShowRandomUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                // The body is empty, so ContentLength is 0 and nothing is written, but the stream
                // is still opened and closed to send the POST.
                string postData = "";

                byte[] postByte = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postByte.Length;
                Stream postStream = request.GetRequestStream();   //发送数据
                postStream.Write(postByte, 0, postByte.Length);
                postStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string content = sr.ReadToEnd();
                sr.Close();

                CommonMethod.JsonToXml(content, getMovieShowRandomPath, "MSRXML");
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// 得到自己电影列表
        /// </summary>
        private static string getMovieShowListPath = CommonPara.GmDocumentPath + "\\MineRexShow\\MSL";

        /// <summary>
        /// 获得映画列表
        /// </summary>
        public static void MovieShowList()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(CommonPara.MovieShowListUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string postData = "Basetime";
                // BaseTime is read from MovieShowPara at call time and sent unencoded.
                postData += "=" + MovieShowPara.Instance.BaseTime;

                byte[] postByte = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postByte.Length;
                Stream postStream = request.GetRequestStream();   //发送数据
                postStream.Write(postByte, 0, postByte.Length);
                postStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string content = sr.ReadToEnd();
                sr.Close();

                // The list reply goes to the same MSR file as the two requests above, with MSLXML
                // as the last argument to JsonToXml.
                CommonMethod.JsonToXml(content, getMovieShowRandomPath, "MSLXML");
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// 获得映画状态
        /// </summary>
        public static void GetMovieShowInforState()
        {
            try
            {
                // With no file nothing changes, so IsGetMovieSuccess and LoginErrorInfor keep
                // their earlier values.
                if (File.Exists(getMovieShowRandomPath))
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(getMovieShowRandomPath);
                    // The file is deleted right after loading, so each saved reply is handled once
                    // and a second call without a new request does nothing.
                    File.Delete(getMovieShowRandomPath);
                    XmlElement element = xml.DocumentElement;	//得到根节点
                    XmlNodeList statusList = element.GetElementsByTagName("status");
                    // Status 0 means failure and 1 success; any other value changes nothing. If
                    // there is no status element, statusList[0] is null and the
                    // NullReferenceException is rethrown.
                    if (statusList[0].InnerText == "0")
                    {
                        MovieShowPara.Instance.IsGetMovieSuccess = false;
                        statusList = element.GetElementsByTagName("message");
                        // LoginErrorInfor is also where GetMovieShowScriptState puts its failure
                        // message, so it holds the message from whichever ran last with status 0.
                        MovieShowPara.Instance.LoginErrorInfor = statusList[0].InnerText;
                    }
                    else if (statusList[0].InnerText == "1")
                    {
                        MovieShowPara.Instance.IsGetMovieSuccess = true;

                        statusList = element.GetElementsByTagName("content");
                        // The content value is URL-decoded as UTF-8, so plus signs and %XX escapes
                        // become characters; a+b%20c becomes a b c. The decoded text is kept in
                        // MovieShowInfor and also saved to the MOVI file.
                        MovieShowPara.Instance.MovieShowInfor = HttpUtility.UrlDecode(statusList[0].InnerText, Encoding.UTF8);

                        CommonMethod.JsonToXml(MovieShowPara.Instance.MovieShowInfor, movieShowDetialPath, "MOVIXML");//写入详情页面
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 电影详情路径
        /// </summary>
        private static string movieShowDetialPath = CommonPara.GmDocumentPath + "\\MineRexShow\\MOVI";

        /// <summary>
        /// 课程详情
        /// </summary>
        public static void GetMovieShowInfor()
        {
            try
            {
                // Reads the MOVI file written by GetMovieShowInforState and deletes it, so the
                // details are read once per reply.
                if (File.Exists(movieShowDetialPath))
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(movieShowDetialPath);
                    File.Delete(movieShowDetialPath);
                    XmlElement element = xml.DocumentElement;	//得到根节点
                    // Each field takes the first matching element in document order at any depth;
                    // a missing tag gives a null node and a NullReferenceException, leaving the
                    // fields set before it in place.
                    XmlNodeList idList = element.GetElementsByTagName("id");
                    // The MovieID set here is the id MovieShowScript sends, so this must run
                    // before the script is requested.
                    MovieShowPara.Instance.MovieID = idList[0].InnerText;
                    idList = element.GetElementsByTagName("name");
                    MovieShowPara.Instance.MovieName = idList[0].InnerText;
                    idList = element.GetElementsByTagName("sub_title");
                    MovieShowPara.Instance.SubTitle = idList[0].InnerText;
                    idList = element.GetElementsByTagName("intro");
                    MovieShowPara.Instance.Intro = idList[0].InnerText;
                    idList = element.GetElementsByTagName("bpic");
                    MovieShowPara.Instance.MoviePic = idList[0].InnerText;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 脚本路径
        /// </summary>
        private static string getMovieShowScriptPath = CommonPara.GmDocumentPath + "\\MineRexShow\\MSS";

        /// <summary>
        /// 获得脚本
        /// </summary>
        public static void MovieShowScript()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(CommonPara.MovieShowScriptUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string postData = "movie_id";
                // The id comes from MovieShowPara.Instance.MovieID, set by GetMovieShowInfor.
                postData += "=" + MovieShowPara.Instance.MovieID;

                byte[] postByte = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postByte.Length;
                Stream postStream = request.GetRequestStream();   //发送数据
                postStream.Write(postByte, 0, postByte.Length);
                postStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string content = sr.ReadToEnd();
                sr.Close();

                // Saved to the MSS file for GetMovieShowScriptState.
                CommonMethod.JsonToXml(content, getMovieShowScriptPath, "MSSXML");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获得映画脚本状态
        /// </summary>
        public static void GetMovieShowScriptState()
        {
            try
            {
                if (File.Exists(getMovieShowScriptPath))
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(getMovieShowScriptPath);
                    File.Delete(getMovieShowScriptPath);
                    XmlElement element = xml.DocumentElement;	//得到根节点
                    XmlNodeList statusList = element.GetElementsByTagName("status");
                    // Same status rule as GetMovieShowInforState: 0 sets the failure flag and
                    // message, 1 decodes content, other values change nothing.
                    if (statusList[0].InnerText == "0")
                    {
                        MovieShowPara.Instance.IsGetMovieScriptSuccess = false;
                        statusList = element.GetElementsByTagName("message");
                        MovieShowPara.Instance.LoginErrorInfor = statusList[0].InnerText;
                    }
                    else if (statusList[0].InnerText == "1")
                    {
                        MovieShowPara.Instance.IsGetMovieScriptSuccess = true;
                        statusList = element.GetElementsByTagName("content");
                        MovieShowPara.Instance.MovieShowScriptInfor = HttpUtility.UrlDecode(statusList[0].InnerText, Encoding.UTF8);

                        // The decoded script is saved to the MOVSI file that GetMovieShowScript
                        // reads.
                        CommonMethod.JsonToXml(MovieShowPara.Instance.MovieShowScriptInfor, movieShowScriptPath, "MOVSIXML");//写入脚本页面
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 电影脚本路径
        /// </summary>
        private static string movieShowScriptPath = CommonPara.GmDocumentPath + "\\MineRexShow\\MOVSI";

        /// <summary>
        /// 获得映画脚本
        /// </summary>
        public static void GetMovieShowScript()
        {
            try
            {
                // The dictionary is replaced first, so with no MOVSI file it ends empty and
                // ScriptAllValue returns its defaults.
                MovieShowPara.Instance.MovieShowScriptDic = new Dictionary<string, string>();
                if (File.Exists(movieShowScriptPath))
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(movieShowScriptPath);
                    File.Delete(movieShowScriptPath);
                    XmlElement element = xml.DocumentElement;	//得到根节点
                    // Each Item element yields its own id, pindex, image and intro lists, searched
                    // among that Item's descendants.
                    XmlNodeList itemList = element.GetElementsByTagName("Item");

                    foreach (XmlNode item in itemList)
                    {
                        XmlNodeList keyList = ((XmlElement)item).GetElementsByTagName("id");
                        XmlNodeList indexList = ((XmlElement)item).GetElementsByTagName("pindex");
                        XmlNodeList imageList = ((XmlElement)item).GetElementsByTagName("image");
                        XmlNodeList introList = ((XmlElement)item).GetElementsByTagName("intro");

                        // An Item is skipped unless its id, image and intro counts are equal.
                        if (keyList.Count == imageList.Count && imageList.Count == introList.Count)
                        {
                            for (int i = 0; i < keyList.Count; i++)
                            {
                                // The value joins pindex, image and intro with &minerex&; pindex
                                // 3, image a.png and intro hi give 3&minerex&a.png&minerex&hi. A
                                // repeated id makes Add throw ArgumentException, which is rethrown
                                // with earlier items kept.
                                MovieShowPara.Instance.MovieShowScriptDic.Add(keyList[i].InnerText, indexList[i].InnerText + "&minerex&" + imageList[i].InnerText + "&minerex&" + introList[i].InnerText);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 得到脚本所有属性
        /// </summary>
        /// <returns></returns>
        public static string[] ScriptAllValue(string keyValue)
        {
            // These three empty strings are returned when the dictionary is empty or the lookup
            // fails.
            string[] strArray = { "", "", "" };
            try
            {
                if (MovieShowPara.Instance.MovieShowScriptDic.Count > 0)
                {
                    // A key not in the dictionary throws KeyNotFoundException, which the catch
                    // turns into the default array.
                    string temp = MovieShowPara.Instance.MovieShowScriptDic[keyValue];
                    Regex regex = new Regex("&minerex&");
                    // Splitting 3&minerex&a.png&minerex&hi gives 3, a.png and hi; an intro that
                    // itself contains &minerex& yields more than three parts.
                    strArray = regex.Split(temp);
                }
                return strArray;
            }
            catch (Exception)
            {
                return strArray;
            }
        }
        #endregion

        #region 电影编辑方法
        /// <summary>
        /// 创建映画脚本
        /// </summary>
        /// <returns></returns>
        public static void NewMovieShowScript(string movieShowScriptPath)
        {
            //生成XML文件

            XmlTextWriter writer = null;
            // The parameter hides the static field of the same name, so the file goes to the
            // caller's path, not to the MOVSI file.
            try
            {
                if (File.Exists(movieShowScriptPath))
                {
                    File.Delete(movieShowScriptPath);
                }
                // A null encoding makes XmlTextWriter write UTF-8.
                writer = new XmlTextWriter(movieShowScriptPath, null);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("GraphEditorScript");

                writer.WriteStartElement("ScriptContent");
                // One ScriptItem is written per dictionary entry, in the dictionary's enumeration
                // order.
                foreach (string key in MovieShowPara.Instance.MovieShowScriptDic.Keys)
                {
                    writer.WriteStartElement("ScriptItem");
                    // Image keeps only the file-name part of the key: a key of dir\p1.png is
                    // written as p1.png, while the full stored value goes into Content.
                    writer.WriteElementString("Image", Path.GetFileName(key));
                    writer.WriteElementString("Content", MovieShowPara.Instance.MovieShowScriptDic[key]);
                    writer.WriteEndElement();
                }
                // LastEditPage sits inside ScriptContent after the items and is taken from
                // CommonPara.LastEditPageNum.
                writer.WriteElementString("LastEditPage", CommonPara.LastEditPageNum.ToString());
                writer.WriteEndElement();

                // This closes the GraphEditorScript root; Close then flushes the file.
                writer.WriteFullEndElement();
                writer.Close();
            }
            catch (Exception e)
            {
                // writer is still null when the delete or the constructor failed, so it is closed
                // only if it was created.
                if (writer != null)
                {
                    writer.Close();
                }
                throw e;
            }
        }
        #endregion
    }
}
