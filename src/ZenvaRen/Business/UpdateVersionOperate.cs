/*
 * Asks a remote update endpoint for version information and caches the JSON reply as an XML file
 * in the user's document folder. GetUpdateInfor must run first to create that file;
 * GetUpdateInforResult then copies its fields into ConfigPara.
 */
using System;
using System.Text;
using System.IO;
using ZenvaRen.Common;
using System.Net;
using System.Xml;

namespace ZenvaRen.Business
{
    public class UpdateVersionOperate
    {
        /// <summary>
        /// Built once, when the type is first used, from CommonPara.GmDocumentPath; later changes
        /// to that path do not affect it.
        /// </summary>
        private static string updateInforPath = CommonPara.GmDocumentPath + "\\ZenvaRens\\UpdateInfor";

        //获取最新的版本信息
        public static void GetUpdateInfor()
        {
            try
            {
                // 准备请求
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.UpdatePostUrl);

                // 设置参数
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                //参数
                string postData = "pk";
                // The body is form-encoded as "pk=<first MAC address>&v=<internal version>",
                // taking the first element returned by GetMacByWMI.
                postData = postData + "=" + CommonMethod.GetMacByWMI()[0];
                postData = (postData + "&v");
                postData = (postData + "=" + CommonPara.InternalVersion.ToString());

                // ContentLength must equal the byte count of the UTF-8 body, not the string
                // length, for the request to be sent correctly.
                byte[] postdatabyte = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postdatabyte.Length;
                Stream stream;
                stream = request.GetRequestStream();

                // 发送请求
                stream.Write(postdatabyte, 0, postdatabyte.Length);
                stream.Close();

                // Network or HTTP errors are thrown here and rethrown to the caller, and no cached
                // file is written in that case.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);

                // 解析结果
                string json = reader.ReadToEnd();
                reader.Close();

                // The JSON reply replaces the cached update file that GetUpdateInforResult reads.
                CommonMethod.JsonToXml(json, updateInforPath, "AUXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //获取最新的版本信息
        public static void GetUpdateInforResult()
        {
            try
            {
                // Without a cached file, the ConfigPara update fields keep their previous values.
                if (File.Exists(updateInforPath))//文件已经存在则加载
                {
                    XmlDocument xmlDoc = new XmlDocument();//创建实现
                    xmlDoc.XmlResolver = null;

                    xmlDoc.Load(updateInforPath);//加载文件
                    XmlElement xmlElement = xmlDoc.DocumentElement;

                    
                    XmlNodeList xmlNodeList;

                    //内部版本
                    xmlNodeList = xmlElement.GetElementsByTagName("InternalVersion");
                    // Each tag is read without a count check, so an absent tag makes
                    // xmlNodeList[0] null and the InnerText access throws, leaving the fields
                    // before it already assigned.
                    ConfigPara.Instance.InternalVersion = xmlNodeList[0].InnerText;
                    //App版本
                    xmlNodeList = xmlElement.GetElementsByTagName("AppVersion");
                    ConfigPara.Instance.AppVersion = xmlNodeList[0].InnerText;
                    //更新简介
                    xmlNodeList = xmlElement.GetElementsByTagName("VersionIntro");
                    ConfigPara.Instance.VersionIntro = xmlNodeList[0].InnerText;
                    //更新下载链接
                    xmlNodeList = xmlElement.GetElementsByTagName("DownloadUrl");
                    ConfigPara.Instance.DownloadUrl = xmlNodeList[0].InnerText;
                    //安装包的MD5
                    xmlNodeList = xmlElement.GetElementsByTagName("MD5");
                    ConfigPara.Instance.InstallAppMD5 = xmlNodeList[0].InnerText;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
