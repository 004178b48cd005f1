/*
 * Persists an image-to-text script, a recycle list of images and the application settings as XML
 * files, and reads them back into dictionaries and the shared CommonPara, MovieLinkPara and
 * ConfigPara singletons. Each save method deletes the target file and rewrites it completely with
 * XmlTextWriter. Each load method returns nothing or an empty result when the file is absent, and
 * rethrows any exception. SaveGraphEditorScript calls GetScriptInfo on the file it has just
 * written. That reload also refreshes the shared state, and it decides whether a backup copy is
 * taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using ZenvaRen.Common;

namespace ZenvaRen.Business
{
    /// <summary>
    /// Stateless helper: every member is static and works only through file paths and the shared
    /// singletons.
    /// </summary>
    public class GraphScriptOperate
    {
        /// <summary>
        /// Writes one ScriptItem per dictionary entry, in the dictionary's enumeration order,
        /// followed by the page counters, the times and the MovieLinkPara fields. lastBackUpTime is
        /// changed only when a backup copy is actually made, so the caller must keep the same
        /// variable between calls for the one-minute throttle to work.
        /// </summary>
        public static void SaveGraphEditorScript(Dictionary<string, string> graphInfoDic, string scriptFilePath, ref DateTime lastBackUpTime)
        {
            // Declared outside the try so the catch block can close a half-written file before
            // rethrowing.
            XmlTextWriter xmlTextWriter = null;
            try
            {
                // The old file is removed before anything is written, so a failure later in this
                // method leaves either no file or a partial one.
                if (File.Exists(scriptFilePath))//文件已经存在则删除
                {
                    File.Delete(scriptFilePath);
                }

                // A null encoding makes the writer use UTF-8.
                xmlTextWriter = new XmlTextWriter(scriptFilePath, null);//创建XmlTextWriter的新实例

                xmlTextWriter.Formatting = Formatting.Indented;

                //创建根元素
                xmlTextWriter.WriteStartElement("GraphEditorScript");

                //创建内容元素
                xmlTextWriter.WriteStartElement("ScriptContent");

                // Each Image/Content pair is written as siblings inside its own ScriptItem;
                // GetScriptInfo later pairs them back up by position.
                foreach (string image in graphInfoDic.Keys)
                {
                    xmlTextWriter.WriteStartElement("ScriptItem");

                    xmlTextWriter.WriteElementString("Image", image);
                    xmlTextWriter.WriteElementString("Content", graphInfoDic[image]);

                    xmlTextWriter.WriteEndElement();
                }

                //编辑页
                xmlTextWriter.WriteElementString("LastEditPage", CommonPara.LastEditPageNum.ToString());
                //完成页
                xmlTextWriter.WriteElementString("FinishCount", CommonPara.FinishCount.ToString());
                //创建时间
                xmlTextWriter.WriteElementString("CreatTime", CommonPara.CreatTime);
                //最后编辑时间
                xmlTextWriter.WriteElementString("LastEditTime", DateTime.Now.ToString());
                //设置生成影片的信息
                xmlTextWriter.WriteElementString("WorkID", MovieLinkPara.Instance.Workid);
                // An empty stored user id falls back to the logged-in user's id, so a script saved
                // before any user id was set records the current user.
                xmlTextWriter.WriteElementString("UserID", (MovieLinkPara.Instance.Userid == "" ? UserLoginPara.Instance.UserID : MovieLinkPara.Instance.Userid));
                xmlTextWriter.WriteElementString("SubTitle", MovieLinkPara.Instance.PopTitle);
                xmlTextWriter.WriteElementString("MovieType", MovieLinkPara.Instance.PopDesc);
                xmlTextWriter.WriteElementString("DouBanMovieLink", MovieLinkPara.Instance.MovieLink);
                xmlTextWriter.WriteElementString("MovieSendState", MovieLinkPara.Instance.MovieSendFinish.ToString());
                xmlTextWriter.WriteElementString("LastSendImage", MovieLinkPara.Instance.MovieLastSendImage);
                xmlTextWriter.WriteElementString("OkCount", MovieLinkPara.Instance.OkCount.ToString());

                //结束 根元素
                xmlTextWriter.WriteEndElement();

                // The WriteEndElement just above closes ScriptContent, not the root, so
                // LastEditPage and the following fields sit inside ScriptContent; this call closes
                // GraphEditorScript. GetScriptInfo searches all descendants, so it still finds
                // those fields.
                xmlTextWriter.WriteFullEndElement();//写入结束标记
                xmlTextWriter.Close();

                //保存备份文件
                TimeSpan sinceLastBackUp = (DateTime.Now - lastBackUpTime);

                // Example: with lastBackUpTime at 10:00:00, a save at 10:00:45 gives 0.75 minutes
                // and skips the backup step, while a save at 10:01:05 gives about 1.08 minutes and
                // proceeds to it.
                if (sinceLastBackUp.TotalMinutes >= 1)
                {
                    //获取配置文件信息
                    Dictionary<string, string> graphInfoDicNew = GetScriptInfo(scriptFilePath, false);
                    // Re-reading with isCreatFile false also recomputes FilmIntroMD5 and
                    // TotalPageNum and reloads every field from the file just written into the
                    // shared singletons.
                    int nullContentCount = 0;//内容为空的数量
                    foreach (string image in graphInfoDicNew.Keys)
                    {
                        //判断内容是否为空
                        if (graphInfoDicNew[image].Trim() == "")
                        {
                            nullContentCount++;
                        }
                    }

                    // The backup is made only when at least one item's content is empty or
                    // whitespace after trimming; otherwise lastBackUpTime keeps its old value and
                    // the check repeats on the next save.
                    if (nullContentCount > 0)
                    {
                        // The copy is taken from EditFilePath plus CommonPara.GraphEditorScript
                        // with a ".ges" extension, not from scriptFilePath, and it overwrites any
                        // earlier ".gesBak".
                        File.Copy(GraphScriptPara.Instance.EditFilePath + "\\" + CommonPara.GraphEditorScript + ".ges", GraphScriptPara.Instance.EditFilePath + "\\" + CommonPara.GraphEditorScript + ".gesBak", true);
                        lastBackUpTime = DateTime.Now;
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Close is reached here only when the constructor or a write failed, so the handle
                // is released before the exception propagates.
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Close();
                }
                throw ex;
            }
        }

        //获取文件信息
        public static Dictionary<string, string> GetScriptInfo(string scriptFilePath, bool isCreatFile)
        {
            // Stays empty, and is returned as is, when the file does not exist; in that case no
            // shared state is touched either.
            Dictionary<string, string> resultDic = new Dictionary<string, string>();

            try
            {
                if (File.Exists(scriptFilePath))//文件已经存在则加载
                {
                    XmlDocument xmlDoc = new XmlDocument();//创建实现
                    // With no resolver, external entities and DTDs referenced by the file are not
                    // fetched while it is loaded.
                    xmlDoc.XmlResolver = null;

                    xmlDoc.Load(scriptFilePath);//加载文件
                    XmlElement xmlElement = xmlDoc.DocumentElement;

                    XmlNodeList xmlNodeList;

                    //获取脚本内容信息
                    xmlNodeList = xmlElement.GetElementsByTagName("ScriptContent");

                    string infoForMD5 = "";
                    // Any ScriptContent element found at any depth is processed, and all of its
                    // pairs go into the same dictionary.
                    foreach (XmlNode node in xmlNodeList)
                    {
                        XmlNodeList imageNodes = ((XmlElement)node).GetElementsByTagName("Image");//获取图片的节点
                        XmlNodeList contentNodes = ((XmlElement)node).GetElementsByTagName("Content");//获取文字的节点

                        // Images and contents are matched by index, so a block whose counts differ
                        // (for example 3 Image and 2 Content nodes) is skipped entirely rather
                        // than partly read.
                        if(imageNodes.Count == contentNodes.Count){
                            for (int i = 0; i < imageNodes.Count; i++)
                            {
                                // Add throws on a repeated image name, and that exception is
                                // rethrown to the caller.
                                resultDic.Add(imageNodes[i].InnerText, contentNodes[i].InnerText);
                                // The hash input is every image name and content joined in file
                                // order with no separator; for example "a.png"+"x" followed by
                                // "b.png"+"y" gives "a.pngxb.pngy".
                                infoForMD5 += imageNodes[i].InnerText + contentNodes[i].InnerText;
                            }
                        }
                    }

                    #region 3.5版本新增数据
                    //计算回执确认MD5
                    if (!isCreatFile)
                    {
                        // isCreatFile true returns only the dictionary and leaves every shared
                        // value below unchanged.
                        CommonPara.FilmIntroMD5 = CommonMethod.GetMD5(infoForMD5);

                        // Counts only the pairs that were accepted, so skipped blocks do not add
                        // pages.
                        CommonPara.TotalPageNum = resultDic.Keys.Count;

                        xmlNodeList = xmlElement.GetElementsByTagName("LastEditPage");
                        // Each field is applied only when exactly one matching element exists; a
                        // missing or duplicated tag leaves the current shared value in place.
                        if (xmlNodeList.Count == 1)
                        {
                            // A non-numeric value makes Convert.ToInt32 throw a FormatException,
                            // which aborts the rest of the load after earlier fields have already
                            // been assigned.
                            CommonPara.LastEditPageNum = Convert.ToInt32(xmlNodeList[0].InnerText);
                        }

                        xmlNodeList = xmlElement.GetElementsByTagName("FinishCount");
                        if (xmlNodeList.Count == 1)
                        {
                            CommonPara.FinishCount = Convert.ToInt32(xmlNodeList[0].InnerText);
                        }

                        xmlNodeList = xmlElement.GetElementsByTagName("CreatTime");
                        if (xmlNodeList.Count == 1)
                        {
                            CommonPara.CreatTime = xmlNodeList[0].InnerText;
                        }

                        xmlNodeList = xmlElement.GetElementsByTagName("LastEditTime");
                        if (xmlNodeList.Count == 1)
                        {
                            CommonPara.LastEditTime = xmlNodeList[0].InnerText;
                        }

                        xmlNodeList = xmlElement.GetElementsByTagName("WorkID");
                        if (xmlNodeList.Count == 1)
                        {
                            MovieLinkPara.Instance.Workid = xmlNodeList[0].InnerText;
                        }
                        //使用此电影的使用者
                        xmlNodeList = xmlElement.GetElementsByTagName("UserID");
                        if (xmlNodeList.Count == 1)
                        {
                            MovieLinkPara.Instance.Userid = xmlNodeList[0].InnerText;
                        }
                        xmlNodeList = xmlElement.GetElementsByTagName("SubTitle");
                        if (xmlNodeList.Count == 1)
                        {
                            MovieLinkPara.Instance.PopTitle = xmlNodeList[0].InnerText;
                        }

                        xmlNodeList = xmlElement.GetElementsByTagName("MovieType");
                        if (xmlNodeList.Count == 1)
                        {
                            MovieLinkPara.Instance.PopDesc = xmlNodeList[0].InnerText;
                        }

                        xmlNodeList = xmlElement.GetElementsByTagName("DouBanMovieLink");
                        if (xmlNodeList.Count == 1)
                        {
                            MovieLinkPara.Instance.MovieLink = xmlNodeList[0].InnerText;
                        }
                        //发送进度状态
                        xmlNodeList = xmlElement.GetElementsByTagName("MovieSendState");
                        if (xmlNodeList.Count == 1)
                        {
                            // Read back as an integer because the save side writes MovieSendFinish
                            // with ToString().
                            MovieLinkPara.Instance.MovieSendFinish = Convert.ToInt32(xmlNodeList[0].InnerText);
                        }
                        //发送成功的图片记录
                        xmlNodeList = xmlElement.GetElementsByTagName("LastSendImage");
                        if (xmlNodeList.Count == 1)
                        {
                            MovieLinkPara.Instance.MovieLastSendImage = xmlNodeList[0].InnerText;
                        }
                        //成功的数量
                        xmlNodeList = xmlElement.GetElementsByTagName("OkCount");
                        if (xmlNodeList.Count == 1)
                        {
                            MovieLinkPara.Instance.OkCount = Convert.ToInt32(xmlNodeList[0].InnerText);
                        }
                    }
                    #endregion
                }

                // The dictionary maps image name to content text, in file order.
                return resultDic;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //保存回收站的图片
        public static void SaveRecycleImage(Dictionary<string, string> recycleDic)
        {
            // Uses the same write-then-close-on-failure pattern as the script save.
            XmlTextWriter xmlTextWriter = null;
            try
            {
                // The folder under EditFilePath is not created here, so RecycleImages must already
                // exist or the writer constructor throws.
                string recycleFilePath = GraphScriptPara.Instance.EditFilePath + "\\" + "RecycleImages\\" + "Recycle";

                if (File.Exists(recycleFilePath))//文件已经存在则删除
                {
                    File.Delete(recycleFilePath);
                }

                xmlTextWriter = new XmlTextWriter(recycleFilePath, null);//创建XmlTextWriter的新实例

                xmlTextWriter.Formatting = Formatting.Indented;

                //创建根元素
                xmlTextWriter.WriteStartElement("GraphEditorRecycleFile");

                //创建内容元素
                xmlTextWriter.WriteStartElement("RecycleContent");

                // Each entry is written as a RecycleImage/RecycleInfor pair that GetRecycleInfo
                // matches back up by position.
                foreach (string image in recycleDic.Keys)
                {
                    xmlTextWriter.WriteStartElement("RecycleItem");

                    xmlTextWriter.WriteElementString("RecycleImage", image);
                    xmlTextWriter.WriteElementString("RecycleInfor", recycleDic[image]);

                    xmlTextWriter.WriteEndElement();
                }

                //结束 根元素
                xmlTextWriter.WriteEndElement();

                // As in the script save, the previous WriteEndElement closed RecycleContent, and
                // this call closes the root.
                xmlTextWriter.WriteFullEndElement();//写入结束标记
                xmlTextWriter.Close();

            }
            catch (Exception ex)
            {
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Close();
                }
                throw ex;
            }
        }

        //获取回收站的图片
        public static Dictionary<string, string> GetRecycleInfo()
        {
            // Reads the file at the same path SaveRecycleImage writes to, so both methods depend
            // on EditFilePath having the same value when called.
            try
            {
                string recycleFilePath = GraphScriptPara.Instance.EditFilePath + "\\" + "RecycleImages\\" + "Recycle";

                Dictionary<string, string> resultDic = new Dictionary<string, string>();

                // A missing recycle file yields an empty dictionary rather than an error.
                if (File.Exists(recycleFilePath))//文件已经存在则加载
                {
                    XmlDocument xmlDoc = new XmlDocument();//创建实现
                    xmlDoc.XmlResolver = null;

                    xmlDoc.Load(recycleFilePath);//加载文件
                    XmlElement xmlElement = xmlDoc.DocumentElement;

                    XmlNodeList xmlNodeList;

                    //获取回收站内容信息
                    xmlNodeList = xmlElement.GetElementsByTagName("RecycleContent");

                    foreach (XmlNode node in xmlNodeList)
                    {
                        XmlNodeList imageNodes = ((XmlElement)node).GetElementsByTagName("RecycleImage");//获取图片的节点
                        XmlNodeList contentNodes = ((XmlElement)node).GetElementsByTagName("RecycleInfor");//获取文字的节点

                        if (imageNodes.Count == contentNodes.Count)
                        {
                            for (int i = 0; i < imageNodes.Count; i++)
                            {
                                // Blocks whose image and info counts differ are skipped, and a
                                // repeated image name throws out of Add.
                                resultDic.Add(imageNodes[i].InnerText, contentNodes[i].InnerText);
                            }
                        }
                    }
                }

                return resultDic;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //保存配置文件
        public static void SaveConfigParaToXml(string configParaFile)
        {
            // Writes the six ConfigPara values inside ConfigParaContent, which GetConfigPara reads
            // back element by element.
            XmlTextWriter xmlTextWriter = null;
            try
            {
                // Deleting first and then creating the directory means a first-time save to a new
                // folder works.
                if (File.Exists(configParaFile))//文件已经存在则删除
                {
                    File.Delete(configParaFile);
                }

                // Path.GetDirectoryName returns the folder part of the path, which is created here
                // together with any missing parents.
                if (!Directory.Exists(Path.GetDirectoryName(configParaFile)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(configParaFile));
                }

                xmlTextWriter = new XmlTextWriter(configParaFile, null);//创建XmlTextWriter的新实例

                xmlTextWriter.Formatting = Formatting.Indented;

                //创建根元素
                xmlTextWriter.WriteStartElement("GraphConfigPara");

                //创建内容元素
                xmlTextWriter.WriteStartElement("ConfigParaContent");
                //设置启动倒数
                xmlTextWriter.WriteElementString("StartCount", ConfigPara.Instance.StartCount.ToString());
                //设置系统皮肤
                xmlTextWriter.WriteElementString("SkinPara", ConfigPara.Instance.SkinPara.ToString());
                //设置界面字体大小
                xmlTextWriter.WriteElementString("WordSize", ConfigPara.Instance.WordSize.ToString());
                //设置出品广告是否显示
                xmlTextWriter.WriteElementString("ExitShowPara", ConfigPara.Instance.ExitShow.ToString());
                //设置播放结束的方式
                xmlTextWriter.WriteElementString("ExitPara", ConfigPara.Instance.ExitPara.ToString());
                //设置App启动的动画是否显示
                xmlTextWriter.WriteElementString("AppAutoRunPara", ConfigPara.Instance.AppAutoRunPara.ToString());
                //结束 根元素
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteFullEndElement();//写入结束标记
                xmlTextWriter.Close();

            }
            catch (Exception ex)
            {
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Close();
                }
                throw ex;
            }
        }

        //获取配置文件
        public static void GetConfigPara(string configParaFilePath)
        {
            // A missing file leaves ConfigPara at its current values, so the settings in place
            // before the call act as defaults.
            try
            {
                if (File.Exists(configParaFilePath))//文件已经存在则加载
                {
                    XmlDocument xmlDoc = new XmlDocument();//创建实现
                    xmlDoc.XmlResolver = null;

                    xmlDoc.Load(configParaFilePath);//加载文件
                    XmlElement xmlElement = xmlDoc.DocumentElement;

                    XmlNodeList xmlNodeList;

                    //获取配置文件的信息
                    xmlNodeList = xmlElement.GetElementsByTagName("ConfigParaContent");

                    foreach (XmlNode node in xmlNodeList)
                    {
                        //启动倒数
                        XmlNodeList parList = ((XmlElement)node).GetElementsByTagName("StartCount");
                        // Unlike the script loader, the first match is used whenever at least one
                        // element exists, and a missing tag keeps the current value.
                        if (parList.Count > 0)
                        {
                            ConfigPara.Instance.StartCount = Convert.ToInt32(parList[0].InnerText);
                        }
                        //系统皮肤
                        parList = ((XmlElement)node).GetElementsByTagName("SkinPara");
                        if (parList.Count > 0)
                        {
                            // SkinPara is stored as text, while the other settings are parsed with
                            // Convert.ToInt32 and throw a FormatException on non-numeric text.
                            ConfigPara.Instance.SkinPara = parList[0].InnerText;
                        }
                        //界面字体大小
                        parList = ((XmlElement)node).GetElementsByTagName("WordSize");
                        if (parList.Count > 0)
                        {
                            ConfigPara.Instance.WordSize = Convert.ToInt32(parList[0].InnerText);
                        }
                        //出品广告是否显示
                        parList = ((XmlElement)node).GetElementsByTagName("ExitShowPara");
                        if (parList.Count > 0)
                        {
                            ConfigPara.Instance.ExitShow = Convert.ToInt32(parList[0].InnerText);
                        }
                        //结束播放的方式
                        parList = ((XmlElement)node).GetElementsByTagName("ExitPara");
                        if (parList.Count > 0)
                        {
                            ConfigPara.Instance.ExitPara = Convert.ToInt32(parList[0].InnerText);
                        }
                        //App自动启动动画
                        parList = ((XmlElement)node).GetElementsByTagName("AppAutoRunPara");
                        if (parList.Count > 0)
                        {
                            ConfigPara.Instance.AppAutoRunPara = Convert.ToInt32(parList[0].InnerText);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
