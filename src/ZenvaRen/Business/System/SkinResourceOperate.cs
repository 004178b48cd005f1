/*
 * Fetches the skin list from the server and turns it into a dictionary of SkinResource objects
 * keyed by ID. GetSkinResource posts pk and v form fields to CommonPara.GetSkinListUrl and passes
 * the response text to CommonMethod.JsonToXml with getSkinResourceResultPath. GetSkinResourceDic
 * then loads that same path as XML, deletes it and builds the dictionary. The two must be called
 * in that order. Each saved result can be read only once, because the file is removed after
 * loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Xml;
using ZenvaRen.Common;

namespace ZenvaRen.Business
{
    public class SkinResourceOperate
    {
        /// <summary>
        /// Hand-off file between the two methods: GetSkinResource has it written through JsonToXml,
        /// and GetSkinResourceDic consumes and then deletes it.
        /// </summary>
        private static string getSkinResourceResultPath = CommonPara.GmDocumentPath + "\\GraphEditor\\SKIR";//获取皮肤下载资源目录
        /// <summary>
        /// Replaced by a fresh dictionary on every GetSkinResourceDic call, so a caller holding an
        /// earlier result keeps the old instance.
        /// </summary>
        private static Dictionary<string, SkinResource> skinResourceDic = new Dictionary<string, SkinResource>();//皮肤资源列表

        //获取皮肤资料
        public static void GetSkinResource()
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(CommonPara.GetSkinListUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                // The body is form-urlencoded text such as pk=<first GetMacByWMI
                // value>&v=<InternalVersion>, and neither value is URL-encoded here.
                string para = "pk" + "=" + CommonMethod.GetMacByWMI()[0];
                para = para + "&v" + "=" + CommonPara.InternalVersion.ToString();
                byte[] bs = Encoding.UTF8.GetBytes(para);
                // ContentLength is the UTF-8 byte count, not the character count, and it must be
                // set before GetRequestStream is opened.
                httpWebRequest.ContentLength = bs.Length;
                Stream reqStream = httpWebRequest.GetRequestStream();
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string resultStr = sr.ReadToEnd();
                sr.Close();
                // Nothing is returned from here, so GetSkinResourceDic must be called afterwards
                // to read the response from the result path.
                CommonMethod.JsonToXml(resultStr, getSkinResourceResultPath,"SKIRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Dictionary<string, SkinResource> GetSkinResourceDic()
        {
            skinResourceDic = new Dictionary<string, SkinResource>();
            try
            {
                // A missing file, meaning no prior GetSkinResource or a result already consumed,
                // yields the empty dictionary.
                if (File.Exists(getSkinResourceResultPath) == true)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(getSkinResourceResultPath);
                    // The file is deleted right after loading, so a second call without a new
                    // request returns an empty dictionary.
                    File.Delete(getSkinResourceResultPath);
                    XmlElement xmlRoot = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xmlRoot.GetElementsByTagName("status");
                    // Any status other than "1" returns the empty dictionary, and the desc text is
                    // not read.
                    if (xnl[0].InnerText != "1")
                    {
                        return skinResourceDic;
                    }
                    else if (xnl[0].InnerText == "1")
                    {
                        // Each skins element may hold several entries, and its id, title, subtitle
                        // and picture lists are matched by the same position i.
                        xnl = xmlRoot.GetElementsByTagName("skins");
                        foreach (XmlNode xn in xnl)
                        {
                            XmlNodeList xnlIDList = ((XmlElement)xn).GetElementsByTagName("id");
                            XmlNodeList xnlTitleist = ((XmlElement)xn).GetElementsByTagName("title");
                            XmlNodeList xnlSubTitleList = ((XmlElement)xn).GetElementsByTagName("subtitle");
                            XmlNodeList xnlMPicList = ((XmlElement)xn).GetElementsByTagName("mpic");
                            XmlNodeList xnlTPicList = ((XmlElement)xn).GetElementsByTagName("tpic");
                            XmlNodeList xnlLPicList = ((XmlElement)xn).GetElementsByTagName("lpic");
                            XmlNodeList xnlGPicList = ((XmlElement)xn).GetElementsByTagName("gpic");
                            // Entries of a skins element are added only when the id, title and
                            // subtitle counts agree; otherwise that whole element is skipped.
                            if (xnlIDList.Count == xnlTitleist.Count && xnlTitleist.Count == xnlSubTitleList.Count)
                            {
                                for (int i = 0; i < xnlIDList.Count; i++)
                                {
                                    SkinResource skinResource = new SkinResource();
                                    skinResource.ID = xnlIDList[i].InnerText;
                                    skinResource.Title = xnlTitleist[i].InnerText;
                                    skinResource.SubTitle = xnlSubTitleList[i].InnerText;
                                    skinResource.mPath = xnlMPicList[i].InnerText;
                                    skinResource.tPath = xnlTPicList[i].InnerText;
                                    skinResource.lPath = xnlLPicList[i].InnerText;
                                    skinResource.gPath = xnlGPicList[i].InnerText;
                                    // The entry whose title equals this literal is stored under
                                    // the key DefaultSkin, whatever ID the server gave it.
                                    if (skinResource.Title == "默认皮肤")
                                    {
                                        skinResource.ID = "DefaultSkin";
                                    }
                                    // Add throws on a repeated key, for example two entries with
                                    // the same id, or two with this title both becoming
                                    // DefaultSkin, and the catch rethrows it.
                                    skinResourceDic.Add(skinResource.ID, skinResource);
                                }
                            }
                        } 
                    }
                }
                return skinResourceDic;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
