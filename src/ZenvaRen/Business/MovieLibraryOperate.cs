/*
 * Keeps the shared UserMovieFilePara.Instance.LocalMovieFileDic in step with a local XML file and
 * reports edit events to the server. SaveMovieLibrary writes the dictionary to a file under
 * CommonPara.GmDocumentPath, replacing any earlier one, and GetMovieLibrary rebuilds the
 * dictionary from that file, keyed by DirName. ReportFinishCount and GiveUpEditMovie each POST a
 * form built from the first entry of CommonMethod.GetMacByWMI, the internal version, the logged-in
 * user's id and token and MovieLinkPara's Workid. Errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Web;
using System.Xml;
using ZenvaRen.Common;

namespace ZenvaRen.Business
{
    /// <summary>
    /// 课程库操作，包括映画切片库操作
    /// </summary>
    public class MovieLibraryOperate
    {
        /// <summary>
        /// 本地电影文件列表路径
        /// </summary>
        private static string localMovieLibraryFilePath = CommonPara.GmDocumentPath + "\\GraphEditor\\GraphEditorLibrary\\GEL";

        #region 计数方法和编辑对象方法

        /// <summary>
        /// 定时更新电影适用
        /// </summary>
        private static string ReportMovieFinishCountFilePath = CommonPara.GmDocumentPath + "\\GraphEditor\\GraphEditorLibrary\\RMFC";

        /// <summary>
        /// 适用映画计数
        /// </summary>
        public static void ReportFinishCount()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(CommonPara.ReportMovieFinishCountUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                // The form is pk, v, userid, token, workid and percent, in that order; only the
                // token is URL-encoded, and the user and work ids come from the UserLoginPara and
                // MovieLinkPara singletons at call time.
                string postData = "pk";
                postData += "=" + CommonMethod.GetMacByWMI()[0];
                postData += "&v";
                postData += "=" + CommonPara.InternalVersion.ToString();
                postData += "&userid";
                postData += "=" + UserLoginPara.Instance.UserID;
                postData += "&token";
                postData += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                postData += "&workid";
                postData += "=" + MovieLinkPara.Instance.Workid;
                postData += "&percent";
                // FinishCount is sent as its string form, so a value of 40 ends the body with
                // &percent=40.
                postData += "=" + CommonPara.FinishCount.ToString();

                // ContentLength is taken from the UTF-8 bytes and must be set before the request
                // stream is opened.
                byte[] postByte = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postByte.Length;
                Stream postStream = request.GetRequestStream();   //发送数据
                postStream.Write(postByte, 0, postByte.Length);
                postStream.Close();

                // The reply is read in full and closed; nothing from it is returned, and an HTTP
                // error status comes back as a WebException through the catch.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string content = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 放弃编辑电影适用
        /// </summary>
        private static string GiveUpEditMovieFilePath = CommonPara.GmDocumentPath + "\\GraphEditor\\GraphEditorLibrary\\GUEM";

        /// <summary>
        /// 放弃编辑的映画对象
        /// </summary>
        public static void GiveUpEditMovie()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(CommonPara.GiveUpEditMovieUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                // Same form as ReportFinishCount without the percent field.
                string postData = "pk";
                postData += "=" + CommonMethod.GetMacByWMI()[0];
                postData += "&v";
                postData += "=" + CommonPara.InternalVersion.ToString();
                postData += "&userid";
                postData += "=" + UserLoginPara.Instance.UserID;
                postData += "&token";
                postData += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                postData += "&workid";
                postData += "=" + MovieLinkPara.Instance.Workid;

                byte[] postByte = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postByte.Length;
                Stream postStream = request.GetRequestStream();   //发送数据
                postStream.Write(postByte, 0, postByte.Length);
                postStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string content = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion

        /// <summary>
        /// 保存本地电影库
        /// </summary>
        public static void SaveMovieLibrary()
        {
            // A previous library file is removed so the writer starts from an empty file.
            if (File.Exists(localMovieLibraryFilePath))
            {
                File.Delete(localMovieLibraryFilePath);
            }

            //以_movielibrary为根结点，生成XML文件
            XmlTextWriter writer = new XmlTextWriter(localMovieLibraryFilePath, null);
            try
            {
                writer.Formatting = Formatting.Indented;
                // Layout: root GraphEditorMovieLibrary, one MovieLibraryContent, and one MovieFile
                // per dictionary entry with MovieName, DirName, OwnerId and MovieState;
                // GetMovieLibrary reads these tag names back, so the two methods must stay in
                // step.
                writer.WriteStartElement("GraphEditorMovieLibrary");

                writer.WriteStartElement("MovieLibraryContent");
                // The dictionary key itself is not written; GetMovieLibrary rebuilds it from
                // DirName, so an entry whose key differs from its DirName comes back under its
                // DirName.
                foreach (string key in UserMovieFilePara.Instance.LocalMovieFileDic.Keys)
                {
                    writer.WriteStartElement("MovieFile");
                    writer.WriteElementString("MovieName", UserMovieFilePara.Instance.LocalMovieFileDic[key].MovieName);
                    writer.WriteElementString("DirName", UserMovieFilePara.Instance.LocalMovieFileDic[key].DirName);
                    writer.WriteElementString("OwnerId", UserMovieFilePara.Instance.LocalMovieFileDic[key].OwnerId);
                    writer.WriteElementString("MovieState", UserMovieFilePara.Instance.LocalMovieFileDic[key].MovieState);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                // WriteFullEndElement closes the root, and Close flushes the document to disk.
                writer.WriteFullEndElement();
                writer.Close();
            }
            catch (Exception e)
            {
                // The writer is closed before rethrowing so the file handle is released.
                writer.Close();
                throw (e);
            }
        }

        /// <summary>
        /// 获得本地电影库文件
        /// </summary>
        public static void GetMovieLibrary()
        {
            try
            {
                // The dictionary is replaced before reading, so a missing file leaves it empty,
                // and a read error leaves only the entries added before it.
                UserMovieFilePara.Instance.LocalMovieFileDic = new Dictionary<string, LocalMovieFileInfor>();

                if (File.Exists(localMovieLibraryFilePath))  //如果课程库文件存在，更新课程库
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(localMovieLibraryFilePath);

                    XmlElement element = xml.DocumentElement;
                    // GetElementsByTagName searches all descendants, so MovieFile elements are
                    // found at any depth under the root.
                    XmlNodeList movieFileList = element.GetElementsByTagName("MovieFile");
                    foreach (XmlNode movieFileItem in movieFileList)
                    {
                        XmlNodeList movieNameList = ((XmlElement)movieFileItem).GetElementsByTagName("MovieName");
                        XmlNodeList movieDirNameList = ((XmlElement)movieFileItem).GetElementsByTagName("DirName");
                        XmlNodeList movieOwnerIdList = ((XmlElement)movieFileItem).GetElementsByTagName("OwnerId");
                        XmlNodeList movieMovieStateList = ((XmlElement)movieFileItem).GetElementsByTagName("MovieState");

                        // A MovieFile is skipped unless its MovieName and DirName counts match; in
                        // files written by SaveMovieLibrary each count is one.
                        if (movieNameList.Count == movieDirNameList.Count)
                        {
                            for (int i = 0; i < movieNameList.Count; i++)
                            {
                                LocalMovieFileInfor fileinfo = new LocalMovieFileInfor();
                                fileinfo.MovieName = movieNameList[i].InnerText;
                                fileinfo.DirName = movieDirNameList[i].InnerText;
                                // With no OwnerId elements the owner becomes an empty string.
                                fileinfo.OwnerId = movieOwnerIdList.Count > 0 ? movieOwnerIdList[i].InnerText : "";
                                // MovieState falls back to PC when the element is absent or empty:
                                // <MovieState/> gives PC, while <MovieState>X</MovieState> gives
                                // X.
                                fileinfo.MovieState = movieMovieStateList.Count == 0 ? "PC" : movieMovieStateList[i].InnerText == "" ? "PC" : movieMovieStateList[i].InnerText;

                                // Entries are keyed by DirName; a repeated DirName makes Add throw
                                // ArgumentException, which is rethrown and stops the load.
                                UserMovieFilePara.Instance.LocalMovieFileDic.Add(fileinfo.DirName, fileinfo);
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
    }
}
