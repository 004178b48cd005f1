/*
 * Sends form POSTs to the movie service and parses the replies. Each call is split into a sender
 * and a reader. A sender builds a URL-encoded body from the login singleton, its arguments or a
 * parameter singleton, and posts it to a URL held in CommonPara. It then passes the raw reply to
 * CommonMethod.JsonToXml with a fixed file path under GmDocumentPath. The matching reader loads
 * that file as XML, deletes it and checks that status is "1". It then fills a return value, a
 * static dictionary or a parameter singleton, so the sender must run before its reader and each
 * reply can be read once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Net;
using System.Data;
using System.Web.UI;
using System.IO;
using System.Web;

using ZenvaRen.Common;

namespace ZenvaRen.Business
{
    /// <summary>
    /// Has no instance state: all members are static, so every path and dictionary below is shared
    /// across the process. Each sender/reader pair owns one file path. A second send before the
    /// matching read replaces the earlier reply. A second read after a successful read finds no
    /// file and returns that reader's empty default.
    /// </summary>
    public class UserMovieFileOperate
    {
        /// <summary>
        /// Static initializers run once, when the type is first used, so GmDocumentPath is read at
        /// that moment and later changes to it do not move these paths. The reply file has no
        /// extension and sits in a GraphMovieStudios subfolder, as
        /// &lt;GmDocumentPath&gt;\GraphMovieStudios\MFR. GetUserMovieFile writes it and
        /// GetUserMovieFileDic reads and deletes it.
        /// </summary>
        static string getMoveiFileResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\MFR";
        /// <summary>
        /// GetUserMovieFileDic replaces this with a new empty dictionary at the start of every
        /// call. A dictionary returned earlier is therefore not changed by later calls, and the
        /// field only ever points at the latest result.
        /// </summary>
        static Dictionary<string, UserMovieFileInfor> userMovieFileDic = new Dictionary<string, UserMovieFileInfor>();

        /// <summary>
        /// Reply file written by CreatMovieFile and consumed by GetCreatMovieResult.
        /// </summary>
        static string getCreatMovieResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\CMR";

        /// <summary>
        /// Reply file written by OperateMovieFile and consumed by GetOperateMovieResult.
        /// </summary>
        static string getOperateMovieResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\OMR";

        /// <summary>
        /// Reply file written by ReplayMovieOfflineReason and consumed by
        /// GetReplayMovieReasonResult.
        /// </summary>
        static string getReplayOfflineMovieResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\ROMR";

        /// <summary>
        /// Reply file written by GetDbSearchMovie and consumed by GetDbSearchMovieDic.
        /// </summary>
        static string getDbSearchRsultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\DFR";
        /// <summary>
        /// Search results keyed by FilmId. GetDbSearchMovieDic replaces this on every call before
        /// it parses anything.
        /// </summary>
        static Dictionary<string, DbSearchInfor> dbSearchInforDic = new Dictionary<string, DbSearchInfor>();

        /// <summary>
        /// Reply file written by GetMovieDoing and consumed by GetMovieDoingResult, which fills the
        /// three dictionaries that follow.
        /// </summary>
        static string getMovieDoingRsultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\MDR";
        /// <summary>
        /// In-progress entries from the ingmsg section, keyed by their loop index as text.
        /// </summary>
        static Dictionary<string, MovieDoingInfor> movieDoingInforDic = new Dictionary<string, MovieDoingInfor>();
        /// <summary>
        /// Entries from the okmsg section, keyed by their loop index as text.
        /// </summary>
        static Dictionary<string, MovieOnlineInfor> movieOnlineInforDic = new Dictionary<string, MovieOnlineInfor>();
        /// <summary>
        /// Library entries from the dbmsg section, keyed by FilmName. GetMovieDoingResult resets
        /// all three dictionaries together at the start of every call.
        /// </summary>
        static Dictionary<string, DbMovieInfor> dbMovieInforDic = new Dictionary<string, DbMovieInfor>();

        /// <summary>
        /// Reply file written by ScoreOnlineMovie and consumed by GetScoreOnlineMovieResult.
        /// </summary>
        static string getScoreOnlineMovieResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\SOMR";

        /// <summary>
        /// The UOMR path is used by UrgeOnlineMovie and GetUrgeOnlineMovieResult. The DEMR path
        /// below is used by DeleteEditMovie and GetDeleteEditMovieResult.
        /// </summary>
        static string getUrgeOnlineMovieResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\UOMR";
        static string getDeleteEditMovieResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\DEMR";

        /// <summary>
        /// Reply file written by GetUserMovieNum and consumed by GetUserMovieNumResult.
        /// </summary>
        static string getUserMovieNumResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\UMNR";
        /// <summary>
        /// Holds the four count strings built by GetUserMovieNumResult. That method recreates it on
        /// every call, so it is empty whenever the last read failed.
        /// </summary>
        static Dictionary<string, string> userMovieFileNumDic = new Dictionary<string, string>();

        /// <summary>
        /// Reply file written by GetEditMovieInfor and consumed by GetEditMovieInforResult.
        /// </summary>
        static string getEditMovieInforResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\EMIR";

        /// <summary>
        /// Reply file written by UpdateEditMovieInfor and consumed by
        /// GetUpdateEditMovieInforResult.
        /// </summary>
        static string getUpdateEditMovieInforResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\UEMIR";

        /// <summary>
        /// Reply file written by GetMovieDownloadUrl and consumed by OfflineFileDownloadInfor.
        /// </summary>
        static string getOfflineFileDownloadResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\OFDR";

        /// <summary>
        /// Reply file written by UserMovieFileCheck and consumed by GetUserFileCheckedResult.
        /// </summary>
        static string getUserFileCheckedResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\UFCR";

        /**************2015-7-24 获取用户影片信息*************/
        public static void GetUserMovieFile()
        {
            // Posts the listing query for the logged-in user and stores the reply for
            // GetUserMovieFileDic. The filter and paging values (state, page, limit, tv, tag,
            // pcklv, weeklv, offtype) come from the UserMovieFilePara singleton, so callers set
            // them there before calling. Any exception passes up to the caller, including the
            // WebException that GetResponse raises for an HTTP error status. In that case this
            // call writes no reply file.
            try
            {
                // The endpoint comes from CommonPara.GetUserFileUrl. The form content type makes
                // the server read the body as key=value pairs joined by &.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.GetUserFileUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                // The body starts with pk, taken from the first element returned by
                // CommonMethod.GetMacByWMI. Indexing [0] needs at least one element, or an
                // exception is raised before anything is sent.
                string strUrl = "pk";
                strUrl += "=" + CommonMethod.GetMacByWMI()[0];
                strUrl += "&v";
                strUrl += "=" + CommonPara.InternalVersion.ToString();
                strUrl += "&userid";
                // UserID is appended as it is. The token is URL-encoded so that characters such as
                // + or = in it cannot break the key=value layout; a token "a+b" is sent as
                // "a%2bb".
                strUrl += "=" + UserLoginPara.Instance.UserID;
                strUrl += "&token";
                strUrl += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strUrl += "&state";
                // The paging and filter values are appended without encoding, so they must be
                // plain text with no & or = in them. A value that converts to an empty string
                // still sends its key: an empty PostTag yields "&tag=".
                strUrl += "=" + UserMovieFilePara.Instance.PostState;
                strUrl += "&page";
                strUrl += "=" + UserMovieFilePara.Instance.PostPageNum;
                strUrl += "&limit";
                strUrl += "=" + UserMovieFilePara.Instance.PostLimitNum;
                strUrl += "&tv";
                strUrl += "=" + UserMovieFilePara.Instance.PostTV;
                strUrl += "&tag";
                strUrl += "=" + UserMovieFilePara.Instance.PostTag;
                strUrl += "&pcklv";
                strUrl += "=" + UserMovieFilePara.Instance.PostPcklv;
                strUrl += "&weeklv";
                strUrl += "=" + UserMovieFilePara.Instance.PostWeeklv;
                strUrl += "&offtype";
                strUrl += "=" + UserMovieFilePara.Instance.PostOffType;

                // ContentLength is the UTF-8 byte count, not the character count, because a
                // non-ASCII character such as é takes two bytes. The header has to match the
                // number of bytes written next.
                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strUrl);
                request.ContentLength = bytePost.Length;
                // The whole body is written in one call and the stream is closed before
                // GetResponse is called.
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                // Because GetResponse throws WebException for an HTTP error status, only a
                // successful reply gets this far. The whole body is then read as UTF-8 text.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Converts the reply into XML with root MFRXML and saves it at the fixed MFR path,
                // replacing any earlier unread reply. GetUserMovieFileDic is the one method here
                // that reads this path.
                CommonMethod.JsonToXml(reslct, getMoveiFileResultPath, "MFRXML");
            }
            catch (Exception ex)
            {
                // Every sender passes failures up this way. The Boolean readers below do the
                // opposite and turn any exception into false.
                throw ex;
            }
        }

        public static Dictionary<string, UserMovieFileInfor> GetUserMovieFileDic()
        {
            // Parses the MFR reply into a dictionary keyed by WorkID and copies the paging totals
            // into UserMovieFilePara. With no reply file, or with a status other than "1", it
            // returns an empty dictionary; a failed status is also recorded in UserMovieFilePara.
            // A malformed reply throws and is rethrown: missing tags, non-numeric counts or a
            // repeated work id. By then the file has already been deleted.
            userMovieFileDic = new Dictionary<string, UserMovieFileInfor>();
            try
            {
                // No file means GetUserMovieFile has not run since the last read, or its reply was
                // already used. The method then skips everything and returns the empty dictionary.
                if (File.Exists(getMoveiFileResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With XmlResolver set to null, Load does not fetch any external DTD or entity
                    // the file refers to.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getMoveiFileResultPath);
                    // The file is deleted right after loading and before any parsing. A reply that
                    // later fails to parse is therefore still used up and cannot be read a second
                    // time.
                    File.Delete(getMoveiFileResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    // GetElementsByTagName searches all descendants, not just direct children. The
                    // list indexer returns null when the tag is absent, so a reply without status
                    // throws NullReferenceException at the next line.
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    // Any status text other than exactly "1" counts as failure, such as "0", "-1"
                    // or " 1" with a leading space.
                    if (xnl[0].InnerText != "1")
                    {
                        // This method only writes the failure flag and never sets IsGetFileSuccess
                        // to true. On success the flag is left as it was.
                        UserMovieFilePara.Instance.IsGetFileSuccess = false;
                        xnl = xe.GetElementsByTagName("desc");
                        // An empty desc is replaced by a fixed message asking the user to retry.
                        // If the desc element is missing, xnl[0] is null and the read throws.
                        if (xnl[0].InnerText != "")
                        {
                            XmlNodeList xnl2 = xe.GetElementsByTagName("desc");
                            UserMovieFilePara.Instance.DescInfor = xnl2[0].InnerText;
                        }
                        else
                        {
                            UserMovieFilePara.Instance.DescInfor = "数据获取失败，请重试！";
                        }
                    }
                    else if (xnl[0].InnerText == "1")
                    {
                        // These four counters are stored exactly as the server sends them; nothing
                        // is computed here. For example, work_total "37" with page_limit "10" is
                        // stored as 37 and 10, and PageTotal takes whatever page_total says.
                        // Convert.ToInt32 throws FormatException for empty or non-numeric text.
                        XmlNodeList xnl_workTotal = xe.GetElementsByTagName("work_total");
                        UserMovieFilePara.Instance.WorkTotal = Convert.ToInt32(xnl_workTotal[0].InnerText);
                        XmlNodeList xnl_pageTotal = xe.GetElementsByTagName("page_total");
                        UserMovieFilePara.Instance.PageTotal = Convert.ToInt32(xnl_pageTotal[0].InnerText);
                        XmlNodeList xnl_pageNow = xe.GetElementsByTagName("page_now");
                        UserMovieFilePara.Instance.PageNow = Convert.ToInt32(xnl_pageNow[0].InnerText);
                        XmlNodeList xnl_pageLimit = xe.GetElementsByTagName("page_limit");
                        UserMovieFilePara.Instance.PageLimit = Convert.ToInt32(xnl_pageLimit[0].InnerText);

                        // Each works element is handled on its own. The lists below come only from
                        // that element's descendants, so tags from different works elements are
                        // not mixed.
                        xnl = xe.GetElementsByTagName("works");
                        foreach (XmlNode xn in xnl)
                        {
                            XmlNodeList xnl_workid = ((XmlElement)xn).GetElementsByTagName("workid");
                            XmlNodeList xnl_title = ((XmlElement)xn).GetElementsByTagName("title");
                            XmlNodeList xnl_subTitle = ((XmlElement)xn).GetElementsByTagName("sub_title");
                            XmlNodeList xnl_editorNote = ((XmlElement)xn).GetElementsByTagName("editor_note");
                            XmlNodeList xnl_tvType = ((XmlElement)xn).GetElementsByTagName("tv_type");
                            XmlNodeList xnl_tvSNum = ((XmlElement)xn).GetElementsByTagName("tv_snum");
                            XmlNodeList xnl_tvENum = ((XmlElement)xn).GetElementsByTagName("tv_enum");
                            XmlNodeList xnl_weScore = ((XmlElement)xn).GetElementsByTagName("we_score");
                            XmlNodeList xnl_author = ((XmlElement)xn).GetElementsByTagName("author");
                            XmlNodeList xnl_actor = ((XmlElement)xn).GetElementsByTagName("actor");
                            XmlNodeList xnl_intro = ((XmlElement)xn).GetElementsByTagName("intro");
                            XmlNodeList xnl_showTime = ((XmlElement)xn).GetElementsByTagName("showtime");
                            XmlNodeList xnl_zone = ((XmlElement)xn).GetElementsByTagName("zone");
                            // Tag names match exactly, so score, we_score and movie_score form
                            // three separate lists. None of them picks up the others' nodes.
                            XmlNodeList xnl_score = ((XmlElement)xn).GetElementsByTagName("score");
                            XmlNodeList xnl_bpicID = ((XmlElement)xn).GetElementsByTagName("bpic_id");
                            XmlNodeList xnl_bpicMD5 = ((XmlElement)xn).GetElementsByTagName("bpic_md5");
                            XmlNodeList xnl_bpicUrl = ((XmlElement)xn).GetElementsByTagName("bpic_url");
                            XmlNodeList xnl_spicID = ((XmlElement)xn).GetElementsByTagName("spic_id");
                            XmlNodeList xnl_spicMD5 = ((XmlElement)xn).GetElementsByTagName("spic_md5");
                            XmlNodeList xnl_spicUrl = ((XmlElement)xn).GetElementsByTagName("spic_url");
                            XmlNodeList xnl_firstpageID = ((XmlElement)xn).GetElementsByTagName("firstpage_id");
                            XmlNodeList xnl_first_MD5 = ((XmlElement)xn).GetElementsByTagName("firstpage_md5");
                            XmlNodeList xnl_firstUrl = ((XmlElement)xn).GetElementsByTagName("firstpage_url");
                            XmlNodeList xnl_tags = ((XmlElement)xn).GetElementsByTagName("tags");
                            XmlNodeList xnl_tagsText = ((XmlElement)xn).GetElementsByTagName("tags_text");
                            XmlNodeList xnl_seasonID = ((XmlElement)xn).GetElementsByTagName("season_id");
                            XmlNodeList xnl_actID = ((XmlElement)xn).GetElementsByTagName("act_id");
                            XmlNodeList xnl_actName = ((XmlElement)xn).GetElementsByTagName("act_name");
                            XmlNodeList xnl_pageCount = ((XmlElement)xn).GetElementsByTagName("page_count");
                            XmlNodeList xnl_size = ((XmlElement)xn).GetElementsByTagName("size");
                            XmlNodeList xnl_state = ((XmlElement)xn).GetElementsByTagName("state");
                            XmlNodeList xnl_movieID = ((XmlElement)xn).GetElementsByTagName("movie_id");
                            XmlNodeList xnl_moviePlayed = ((XmlElement)xn).GetElementsByTagName("movie_played");
                            XmlNodeList xnl_moviePopTxt = ((XmlElement)xn).GetElementsByTagName("movie_poptxt");
                            XmlNodeList xnl_movieLike = ((XmlElement)xn).GetElementsByTagName("movie_like");
                            XmlNodeList xnl_movieGold = ((XmlElement)xn).GetElementsByTagName("movie_gold");
                            XmlNodeList xnl_movieComment = ((XmlElement)xn).GetElementsByTagName("movie_comment");
                            XmlNodeList xnl_movieKeep = ((XmlElement)xn).GetElementsByTagName("movie_keep");
                            XmlNodeList xnl_movieShare = ((XmlElement)xn).GetElementsByTagName("movie_share");
                            XmlNodeList xnl_movieScore = ((XmlElement)xn).GetElementsByTagName("movie_score");
                            XmlNodeList xnl_movieLv = ((XmlElement)xn).GetElementsByTagName("movie_lv");
                            XmlNodeList xnl_movieUrl = ((XmlElement)xn).GetElementsByTagName("movie_url");
                            XmlNodeList xnl_progress = ((XmlElement)xn).GetElementsByTagName("progress");
                            XmlNodeList xnl_dbUrl = ((XmlElement)xn).GetElementsByTagName("db_url");
                            XmlNodeList xnl_dbID = ((XmlElement)xn).GetElementsByTagName("db_id");
                            XmlNodeList xnl_dbName = ((XmlElement)xn).GetElementsByTagName("db_name");
                            XmlNodeList xnl_filmID = ((XmlElement)xn).GetElementsByTagName("film_id");
                            XmlNodeList xnl_filmName = ((XmlElement)xn).GetElementsByTagName("film_name");
                            XmlNodeList xnl_creatTime = ((XmlElement)xn).GetElementsByTagName("creat_time");
                            XmlNodeList xnl_submitTime = ((XmlElement)xn).GetElementsByTagName("submit_time");
                            XmlNodeList xnl_updateTime = ((XmlElement)xn).GetElementsByTagName("update_time");
                            XmlNodeList xnl_takeonTime = ((XmlElement)xn).GetElementsByTagName("takeon_time");
                            XmlNodeList xnl_offlineTime = ((XmlElement)xn).GetElementsByTagName("offline_time");
                            XmlNodeList xnl_onlineTime = ((XmlElement)xn).GetElementsByTagName("online_time");
                            XmlNodeList xnl_ckFeedback = ((XmlElement)xn).GetElementsByTagName("ck_feedback");
                            XmlNodeList xnl_fbRpayID = ((XmlElement)xn).GetElementsByTagName("fb_repay_id");
                            XmlNodeList xnl_fbVerfierID = ((XmlElement)xn).GetElementsByTagName("fb_verfier_id");

                            // The number of workid nodes sets the loop length, and every other
                            // list is read at the same index i, so all lists must line up one to
                            // one. If any tag has fewer nodes, its [i] is null and .InnerText
                            // throws. For example, two workid nodes and one title node fail at i =
                            // 1.
                            for (int i = 0; i < xnl_workid.Count; i++)
                            {
                                // A new object is created for each index, so every dictionary
                                // entry is a separate instance.
                                UserMovieFileInfor userMovieInfor = new UserMovieFileInfor();
                                userMovieInfor.WorkID = xnl_workid[i].InnerText;
                                userMovieInfor.Title = xnl_title[i].InnerText;
                                userMovieInfor.SubTitle = xnl_subTitle[i].InnerText;
                                userMovieInfor.EditorNote = xnl_editorNote[i].InnerText;
                                userMovieInfor.TvType = xnl_tvType[i].InnerText;
                                userMovieInfor.TvSnum = xnl_tvSNum[i].InnerText;
                                userMovieInfor.TvEnum = xnl_tvENum[i].InnerText;
                                userMovieInfor.WeScore = xnl_weScore[i].InnerText;
                                userMovieInfor.Author = xnl_author[i].InnerText;
                                userMovieInfor.Actor = xnl_actor[i].InnerText;
                                userMovieInfor.Intro = xnl_intro[i].InnerText;
                                userMovieInfor.ShowTime = xnl_showTime[i].InnerText;
                                userMovieInfor.Zone = xnl_zone[i].InnerText;
                                userMovieInfor.Score = xnl_score[i].InnerText;
                                // Each of the three images (big, small and first page) is read the
                                // same way, as an id, an MD5 and a URL.
                                userMovieInfor.BpicID = xnl_bpicID[i].InnerText;
                                userMovieInfor.BpicMD5 = xnl_bpicMD5[i].InnerText;
                                userMovieInfor.BpicUrl = xnl_bpicUrl[i].InnerText;
                                userMovieInfor.SpicID = xnl_spicID[i].InnerText;
                                userMovieInfor.SpicMD5 = xnl_spicMD5[i].InnerText;
                                userMovieInfor.SpicUrl = xnl_spicUrl[i].InnerText;
                                userMovieInfor.FirstPageID = xnl_firstpageID[i].InnerText;
                                userMovieInfor.FirstPageMD5 = xnl_first_MD5[i].InnerText;
                                userMovieInfor.FirstPageUrl = xnl_firstUrl[i].InnerText;
                                userMovieInfor.Tags = xnl_tags[i].InnerText;
                                userMovieInfor.TagsText = xnl_tagsText[i].InnerText;
                                userMovieInfor.SeasonID = xnl_seasonID[i].InnerText;
                                userMovieInfor.ActID = xnl_actID[i].InnerText;
                                userMovieInfor.ActName = xnl_actName[i].InnerText;
                                userMovieInfor.PageCount = xnl_pageCount[i].InnerText;
                                userMovieInfor.Size = xnl_size[i].InnerText;
                                userMovieInfor.State = xnl_state[i].InnerText;
                                userMovieInfor.MovieID = xnl_movieID[i].InnerText;
                                userMovieInfor.MoviePlayed = xnl_moviePlayed[i].InnerText;
                                userMovieInfor.MoviePopTxt = xnl_moviePopTxt[i].InnerText;
                                userMovieInfor.MovieLike = xnl_movieLike[i].InnerText;
                                userMovieInfor.MovieGold = xnl_movieGold[i].InnerText;
                                userMovieInfor.MovieComment = xnl_movieComment[i].InnerText;
                                userMovieInfor.MovieKeep = xnl_movieKeep[i].InnerText;
                                userMovieInfor.MovieShare = xnl_movieShare[i].InnerText;
                                userMovieInfor.MovieScore = xnl_movieScore[i].InnerText;
                                userMovieInfor.MovieLv = xnl_movieLv[i].InnerText;
                                userMovieInfor.MovieUrl = xnl_movieUrl[i].InnerText;
                                userMovieInfor.Progress = xnl_progress[i].InnerText;
                                userMovieInfor.DbUrl = xnl_dbUrl[i].InnerText;
                                userMovieInfor.DbID = xnl_dbID[i].InnerText;
                                userMovieInfor.DbName = xnl_dbName[i].InnerText;
                                userMovieInfor.FilmID = xnl_filmID[i].InnerText;
                                userMovieInfor.FilmName = xnl_filmName[i].InnerText;
                                userMovieInfor.CreatTime = xnl_creatTime[i].InnerText;
                                userMovieInfor.SubmitTime = xnl_submitTime[i].InnerText;
                                userMovieInfor.UpdateTime = xnl_updateTime[i].InnerText;
                                userMovieInfor.TakeonTime = xnl_takeonTime[i].InnerText;
                                userMovieInfor.OfflineTime = xnl_offlineTime[i].InnerText;
                                userMovieInfor.OnlineTime = xnl_onlineTime[i].InnerText;
                                userMovieInfor.CkFeedback = xnl_ckFeedback[i].InnerText;
                                userMovieInfor.FbRpayID = xnl_fbRpayID[i].InnerText;
                                userMovieInfor.FbVerifierID = xnl_fbVerfierID[i].InnerText;

                                // Entries are keyed by WorkID. Dictionary.Add throws
                                // ArgumentException if the reply repeats a workid, and that
                                // exception is rethrown after the file has already been deleted.
                                userMovieFileDic.Add(userMovieInfor.WorkID, userMovieInfor);
                            }
                        }
                    }
                }
                // Returns the static field itself. The caller shares that instance with the field
                // until the next call points the field at a new dictionary.
                return userMovieFileDic;
            }
            catch (Exception eX)
            {
                throw eX;
            }
        }
        /**************2015-7-24 获取用户影片信息*************/
        //1.create.movie(数据中心：影片创建)
        public static void CreatMovieFile(UserMovieFileInfor userCreatmovieInfor)
        {
            // Posts a new movie's details from the given UserMovieFileInfor and stores the reply
            // for GetCreatMovieResult. The server's key names differ from the property names:
            // FilmName goes out as movie_name, Author as movie_direct, EditorNote as movie_bza,
            // Tags as movie_type and Zone as movie_countory. The argument must not be null, or the
            // first property read throws and the exception is rethrown.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.CreatMovieFileUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&movie_name";
                // HttpUtility.UrlEncode returns null for null input, and string concatenation
                // turns null into an empty string. An unset text field is therefore sent as an
                // empty value, such as "&movie_name=".
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.FilmName, Encoding.UTF8);
                strCreatMovie += "&movie_direct";
                // UrlEncode turns spaces into + and non-ASCII text into UTF-8 percent escapes;
                // "The Film" is sent as "The+Film".
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Author, Encoding.UTF8);
                strCreatMovie += "&movie_actor";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Actor, Encoding.UTF8);
                strCreatMovie += "&movie_score";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Score, Encoding.UTF8);
                strCreatMovie += "&movie_time";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.ShowTime, Encoding.UTF8);
                strCreatMovie += "&movie_countory";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Zone, Encoding.UTF8);
                strCreatMovie += "&subtitle";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.SubTitle, Encoding.UTF8);
                strCreatMovie += "&movie_bza";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.EditorNote, Encoding.UTF8);
                strCreatMovie += "&movie_intro";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Intro, Encoding.UTF8);
                strCreatMovie += "&movie_type";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Tags, Encoding.UTF8);
                strCreatMovie += "&movie_istv";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.TvType, Encoding.UTF8);
                strCreatMovie += "&movie_snum";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.TvSnum, Encoding.UTF8);
                strCreatMovie += "&movie_enum";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.TvEnum, Encoding.UTF8);
                // The three MD5 values are appended without encoding. They must not contain & or
                // =, which would split the body into extra pairs.
                strCreatMovie += "&bpic_md5";
                strCreatMovie += "=" + userCreatmovieInfor.BpicMD5;
                strCreatMovie += "&spic_md5";
                strCreatMovie += "=" + userCreatmovieInfor.SpicMD5;
                strCreatMovie += "&fpic_md5";
                strCreatMovie += "=" + userCreatmovieInfor.FirstPageMD5;
                strCreatMovie += "&dburl";
                // dburl is sent only on creation. UpdateEditMovieInfor sends the same fields plus
                // workid, without dburl.
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.DbUrl, Encoding.UTF8);

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // The reply is stored at the CMR path under root CMRXML, where GetCreatMovieResult
                // picks it up.
                CommonMethod.JsonToXml(reslct, getCreatMovieResultPath, "CMRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Boolean GetCreatMovieResult()
        {
            // Returns true only when a CMR reply exists and its status is "1". On success it
            // stores the new workid in MovieLinkPara.Instance.Workid for later calls. For any
            // other status it copies desc into CommonPara.PostGetErrInfor and returns false. When
            // there is no file it returns false without touching PostGetErrInfor, so that field
            // may still hold a message from an earlier failure.
            try
            {
                if (File.Exists(getCreatMovieResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getCreatMovieResultPath);
                    File.Delete(getCreatMovieResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        // workid is searched across the whole document and the first match is
                        // taken.
                        xnl = xe.GetElementsByTagName("workid");
                        MovieLinkPara.Instance.Workid = xnl[0].InnerText;
                        return true;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
                        // All the Boolean readers here share CommonPara.PostGetErrInfor, so it
                        // holds the desc of whichever reader failed most recently.
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                    }

                }
                return false;
            }
            catch (Exception ex)
            {
                // Every exception is swallowed and reported as false, including one caused by a
                // missing workid or desc element. The file was deleted before parsing, so the
                // reply is lost in that case too.
                return false;
            }
        }

        /**************2015-8-7 影片文件操作--影片下线或申述*************/
        //2.operate.movie(数据中心影片操作)
        public static void OperateMovieFile(string movieWorkId, string operateDetial)
        {
            // Posts one operation on one work: movieWorkId goes out as workid and operateDetial as
            // operate. Both are appended without encoding, so neither may contain & or =. The
            // reply is saved at the OMR path for GetOperateMovieResult.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.OperateMovieFileUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&workid";
                strCreatMovie += "=" + movieWorkId;
                strCreatMovie += "&operate";
                strCreatMovie += "=" + operateDetial;

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root OMRXML. The reader looks only at status and desc.
                CommonMethod.JsonToXml(reslct, getOperateMovieResultPath, "OMRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Boolean GetOperateMovieResult()
        {
            // Works like GetCreatMovieResult but reads no payload. Status "1" gives true. Any
            // other status gives false and sets PostGetErrInfor. A missing file or a parse
            // exception gives false and sets nothing.
            try
            {
                if (File.Exists(getOperateMovieResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getOperateMovieResultPath);
                    File.Delete(getOperateMovieResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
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

        /**************2015-8-7 影片文件操作--影片下线理由回复*************/
        //3.replay.offline.reason
        public static void ReplayMovieOfflineReason(string replayWorkId, string verifierId, string replayInfor)
        {
            // Posts a reply message about a work, together with verifierId, and saves the answer
            // at the ROMR path. Only the message text is URL-encoded; replayWorkId and verifierId
            // go out raw. The verifierid pair comes before userid here, and the order of pairs
            // does not affect how a form body is parsed.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.ReplayOfflineReasonUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&verifierid";
                strCreatMovie += "=" + verifierId;
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&workid";
                strCreatMovie += "=" + replayWorkId;
                strCreatMovie += "&msg";
                // msg is free text, so it is encoded. "ok & thanks" becomes "ok+%26+thanks", which
                // keeps the & from starting a new pair.
                strCreatMovie += "=" + HttpUtility.UrlEncode(replayInfor, Encoding.UTF8);

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root ROMRXML, where GetReplayMovieReasonResult reads it.
                CommonMethod.JsonToXml(reslct, getReplayOfflineMovieResultPath, "ROMRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Boolean GetReplayMovieReasonResult()
        {
            // Returns true for status "1". Any other status sets PostGetErrInfor from desc and
            // returns false. No file, or any exception while parsing, returns false with nothing
            // recorded.
            try
            {
                if (File.Exists(getReplayOfflineMovieResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getReplayOfflineMovieResultPath);
                    File.Delete(getReplayOfflineMovieResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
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
        /*******************2015-10-22 继续使用豆瓣进行电影搜索***********************/
        //4.search.db 数据库搜索豆瓣
        public static void GetDbSearchMovie()
        {
            // Posts a search using the keyword, page number and page size held in DbSearchPara,
            // and stores the reply at the DFR path for GetDbSearchMovieDic. Callers set
            // PostKeyWord, PostPageNum and PostLimitNum on the singleton first. Only the keyword
            // is URL-encoded, because only it is free text.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.SearchDbInforUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&keywords";
                strCreatMovie += "=" + HttpUtility.UrlEncode(DbSearchPara.Instance.PostKeyWord, Encoding.UTF8);
                strCreatMovie += "&page";
                strCreatMovie += "=" + DbSearchPara.Instance.PostPageNum;
                strCreatMovie += "&limit";
                strCreatMovie += "=" + DbSearchPara.Instance.PostLimitNum;

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root DSRXML at the DFR path. The reader finds everything by tag
                // name, so the root name does not affect parsing.
                CommonMethod.JsonToXml(reslct, getDbSearchRsultPath, "DSRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Dictionary<string, DbSearchInfor> GetDbSearchMovieDic()
        {
            // Parses the DFR reply into results keyed by FilmId and copies the search counters
            // into DbSearchPara. Returns an empty dictionary when there is no file or the status
            // is not "1". Parse errors are rethrown after the file is gone.
            dbSearchInforDic = new Dictionary<string, DbSearchInfor>();
            try
            {
                if (File.Exists(getDbSearchRsultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getDbSearchRsultPath);
                    File.Delete(getDbSearchRsultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText != "1")
                    {
                        // As in the user listing, only the failure flag is written. A successful
                        // search leaves IsGetFileSuccess as it was.
                        DbSearchPara.Instance.IsGetFileSuccess = false;
                        xnl = xe.GetElementsByTagName("desc");
                        if (xnl[0].InnerText != "")
                        {
                            XmlNodeList xnl2 = xe.GetElementsByTagName("desc");
                            DbSearchPara.Instance.DescInfor = xnl2[0].InnerText;
                        }
                        else
                        {
                            DbSearchPara.Instance.DescInfor = "数据获取失败，请重试！";
                        }
                    }
                    else if (xnl[0].InnerText == "1")
                    {
                        // searchcount, page_total, page_now and page_limit are stored as integers
                        // exactly as sent. An empty or non-numeric value throws FormatException,
                        // and a missing tag throws NullReferenceException.
                        XmlNodeList xnl_searchCount = xe.GetElementsByTagName("searchcount");
                        DbSearchPara.Instance.SearchCount = Convert.ToInt32(xnl_searchCount[0].InnerText);
                        XmlNodeList xnl_pageTotal = xe.GetElementsByTagName("page_total");
                        DbSearchPara.Instance.PageTotal = Convert.ToInt32(xnl_pageTotal[0].InnerText);
                        XmlNodeList xnl_pageNow = xe.GetElementsByTagName("page_now");
                        DbSearchPara.Instance.PageNow = Convert.ToInt32(xnl_pageNow[0].InnerText);
                        XmlNodeList xnl_pageLimit = xe.GetElementsByTagName("page_limit");
                        DbSearchPara.Instance.PageLimit = Convert.ToInt32(xnl_pageLimit[0].InnerText);
                        // Each dbmsg element is handled on its own, and its descendants are read
                        // into parallel lists.
                        xnl = xe.GetElementsByTagName("dbmsg");
                        foreach (XmlNode xn in xnl)
                        {
                            XmlNodeList xnl_id = ((XmlElement)xn).GetElementsByTagName("id");
                            XmlNodeList xnl_name = ((XmlElement)xn).GetElementsByTagName("name");
                            XmlNodeList xnl_tag = ((XmlElement)xn).GetElementsByTagName("tag");
                            XmlNodeList xnl_imgUrl = ((XmlElement)xn).GetElementsByTagName("imgurl");
                            XmlNodeList xnl_dbUrl = ((XmlElement)xn).GetElementsByTagName("dburl");

                            // Here the dburl list sets the loop length, not the id list. Every
                            // other list needs at least as many nodes as dburl, and any nodes past
                            // that count are ignored; three dburl nodes and four id nodes read
                            // only the first three ids.
                            for (int i = 0; i < xnl_dbUrl.Count; i++)
                            {
                                DbSearchInfor dbSearchInfor = new DbSearchInfor();
                                dbSearchInfor.FilmId = xnl_id[i].InnerText;
                                dbSearchInfor.FilmName = xnl_name[i].InnerText;
                                // The tag element is stored as FilmType and imgurl as ImgUrl.
                                dbSearchInfor.FilmType = xnl_tag[i].InnerText;
                                dbSearchInfor.ImgUrl = xnl_imgUrl[i].InnerText;
                                dbSearchInfor.DbUrl = xnl_dbUrl[i].InnerText;

                                // Results are keyed by FilmId. Two results with the same id make
                                // Add throw ArgumentException, which is rethrown.
                                dbSearchInforDic.Add(dbSearchInfor.FilmId, dbSearchInfor);
                            }
                        }
                    }
                }
                return dbSearchInforDic;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /*******************2015-10-22 继续使用豆瓣进行电影搜索***********************/
        //5.get.movie.ing
        public static void GetMovieDoing()
        {
            // Posts DbSearchPara.Instance.PostDbUrl, URL-encoded, and saves the reply at the MDR
            // path for GetMovieDoingResult. The encoding keeps the URL's own ?, = and & from being
            // read as form syntax: "a?b=1&c=2" is sent as "a%3fb%3d1%26c%3d2".
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.GetMovieDoingInforUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&dburl";
                strCreatMovie += "=" + HttpUtility.UrlEncode(DbSearchPara.Instance.PostDbUrl, Encoding.UTF8);

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root MDRXML. The reader fills three dictionaries and several
                // counters from it.
                CommonMethod.JsonToXml(reslct, getMovieDoingRsultPath, "MDRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void GetMovieDoingResult()
        {
            // Rebuilds three static dictionaries from the MDR reply and publishes them, with six
            // integer counters, on DbSearchPara. The method returns nothing, and it sets
            // IsGetFileSuccess to true on success, so callers check that flag and read the
            // singleton afterwards. The three fields are reset first, so with no file they end up
            // empty while the singleton keeps whatever it held before.
            movieDoingInforDic = new Dictionary<string, MovieDoingInfor>();
            movieOnlineInforDic = new Dictionary<string, MovieOnlineInfor>();
            dbMovieInforDic = new Dictionary<string, DbMovieInfor>();
            try
            {
                if (File.Exists(getMovieDoingRsultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getMovieDoingRsultPath);
                    File.Delete(getMovieDoingRsultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    // The failure branch writes to the same DescInfor and IsGetFileSuccess that
                    // GetDbSearchMovieDic uses, so a failure here replaces any message left by a
                    // search.
                    if (xnl[0].InnerText != "1")
                    {
                        DbSearchPara.Instance.IsGetFileSuccess = false;
                        xnl = xe.GetElementsByTagName("desc");
                        if (xnl[0].InnerText != "")
                        {
                            XmlNodeList xnl2 = xe.GetElementsByTagName("desc");
                            DbSearchPara.Instance.DescInfor = xnl2[0].InnerText;
                        }
                        else
                        {
                            DbSearchPara.Instance.DescInfor = "数据获取失败，请重试！";
                        }
                    }
                    else if (xnl[0].InnerText == "1")
                    {
                        // This reader does set the flag back to true on success, unlike the other
                        // list readers in this class.
                        DbSearchPara.Instance.IsGetFileSuccess = true;
                        // The six counters are each parsed with Convert.ToInt32. A missing tag
                        // throws NullReferenceException and non-numeric text throws
                        // FormatException; both are rethrown.
                        XmlNodeList xnl_ingCount = xe.GetElementsByTagName("ingcount");
                        DbSearchPara.Instance.IngCount = Convert.ToInt32(xnl_ingCount[0].InnerText);
                        XmlNodeList xnl_okCount = xe.GetElementsByTagName("okcount");
                        DbSearchPara.Instance.OkCount = Convert.ToInt32(xnl_okCount[0].InnerText);
                        XmlNodeList xnl_weiCount = xe.GetElementsByTagName("weicount");
                        DbSearchPara.Instance.WeiCount = Convert.ToInt32(xnl_weiCount[0].InnerText);
                        XmlNodeList xnl_waitingCount = xe.GetElementsByTagName("waitingcount");
                        DbSearchPara.Instance.WaitingCount = Convert.ToInt32(xnl_waitingCount[0].InnerText);
                        XmlNodeList xnl_contributeCount = xe.GetElementsByTagName("contributecount");
                        DbSearchPara.Instance.ContributeCount = Convert.ToInt32(xnl_contributeCount[0].InnerText);
                        XmlNodeList xnl_firstFinishReward = xe.GetElementsByTagName("first_finished_reword");
                        DbSearchPara.Instance.FirstFinishReward = Convert.ToInt32(xnl_firstFinishReward[0].InnerText);
                        /////动漫库影片信息
                        xnl = xe.GetElementsByTagName("dbmsg");
                        // In each dbmsg element, library entries are read as parallel lists, and
                        // the number of name nodes sets how many entries are built.
                        foreach (XmlNode xn in xnl)
                        {
                            XmlNodeList xnl_name = ((XmlElement)xn).GetElementsByTagName("name");
                            XmlNodeList xnl_score = ((XmlElement)xn).GetElementsByTagName("score");
                            XmlNodeList xnl_author = ((XmlElement)xn).GetElementsByTagName("author");
                            XmlNodeList xnl_actors = ((XmlElement)xn).GetElementsByTagName("actors");
                            XmlNodeList xnl_tags = ((XmlElement)xn).GetElementsByTagName("tags");
                            XmlNodeList xnl_region = ((XmlElement)xn).GetElementsByTagName("region");
                            XmlNodeList xnl_pubDay = ((XmlElement)xn).GetElementsByTagName("pubday");
                            XmlNodeList xnl_coverImg = ((XmlElement)xn).GetElementsByTagName("coverimg");

                            for (int i = 0; i < xnl_name.Count; i++)
                            {
                                DbMovieInfor dbMovieInfor = new DbMovieInfor();
                                dbMovieInfor.FilmName = xnl_name[i].InnerText;
                                dbMovieInfor.Score = xnl_score[i].InnerText;
                                dbMovieInfor.Author = xnl_author[i].InnerText;
                                dbMovieInfor.Actors = xnl_actors[i].InnerText;
                                dbMovieInfor.FilmTags = xnl_tags[i].InnerText;
                                dbMovieInfor.FilmRegion = xnl_region[i].InnerText;
                                dbMovieInfor.PubDay = xnl_pubDay[i].InnerText;
                                dbMovieInfor.CoverImage = xnl_coverImg[i].InnerText;

                                // Entries are keyed by FilmName, so two entries with the same name
                                // make Add throw ArgumentException, which is rethrown.
                                dbMovieInforDic.Add(dbMovieInfor.FilmName, dbMovieInfor);//动漫库影片信息
                            }
                            // This assignment runs inside the loop, so DbMovieInfortDic is set
                            // only when at least one dbmsg element exists; with none, it keeps its
                            // earlier value. Every pass assigns the same instance, so after the
                            // loop it holds all the entries added.
                            DbSearchPara.Instance.DbMovieInfortDic = dbMovieInforDic;
                        }
                        /////正在制作网盘影片
                        xnl = xe.GetElementsByTagName("ingmsg");
                        foreach (XmlNode xn in xnl)
                        {
                            XmlNodeList xnl_ingId = ((XmlElement)xn).GetElementsByTagName("ingid");
                            XmlNodeList xnl_nickName = ((XmlElement)xn).GetElementsByTagName("nickname");
                            XmlNodeList xnl_avatar = ((XmlElement)xn).GetElementsByTagName("avatar");
                            XmlNodeList xnl_updateTime = ((XmlElement)xn).GetElementsByTagName("update_time");
                            XmlNodeList xnl_finishCount = ((XmlElement)xn).GetElementsByTagName("percent");

                            // Keys are the loop index as text within the current ingmsg element:
                            // three ingid nodes give "0", "1" and "2". percent is stored as
                            // FinishCount and update_time as AddTime.
                            for (int i = 0; i < xnl_ingId.Count; i++)
                            {
                                MovieDoingInfor movieDoingInfor = new MovieDoingInfor();
                                movieDoingInfor.IngID = xnl_ingId[i].InnerText;
                                movieDoingInfor.NickName = xnl_nickName[i].InnerText;
                                movieDoingInfor.Avatar = xnl_avatar[i].InnerText;
                                movieDoingInfor.AddTime = xnl_updateTime[i].InnerText;
                                movieDoingInfor.FinishCount = xnl_finishCount[i].InnerText;

                                movieDoingInforDic.Add(i.ToString(), movieDoingInfor);//正在制作网盘影片
                            }
                            // Published to the singleton the same way as the library entries, and
                            // only when at least one ingmsg element exists.
                            DbSearchPara.Instance.MovieDoingInfotDic = movieDoingInforDic;
                        }
                        /////制作者机房上映影片
                        xnl = xe.GetElementsByTagName("okmsg");
                        foreach (XmlNode xn in xnl)
                        {
                            XmlNodeList xnl_okId = ((XmlElement)xn).GetElementsByTagName("okid");
                            XmlNodeList xnl_movieId = ((XmlElement)xn).GetElementsByTagName("movie_id");
                            XmlNodeList xnl_userId = ((XmlElement)xn).GetElementsByTagName("userid");
                            XmlNodeList xnl_nickName = ((XmlElement)xn).GetElementsByTagName("nickname");
                            XmlNodeList xnl_coverImg = ((XmlElement)xn).GetElementsByTagName("coverimg");
                            XmlNodeList xnl_workName = ((XmlElement)xn).GetElementsByTagName("workname");
                            XmlNodeList xnl_subName = ((XmlElement)xn).GetElementsByTagName("worksubname");
                            XmlNodeList xnl_userScore = ((XmlElement)xn).GetElementsByTagName("workscore");
                            XmlNodeList xnl_scoreNum = ((XmlElement)xn).GetElementsByTagName("workscorenum");

                            // Entries are built according to the number of okid nodes and keyed by
                            // index, in the same way as the in-progress list. coverimg is stored
                            // as BigPicUrl, workscore as FilmScore and workscorenum as ScoreNum.
                            for (int i = 0; i < xnl_okId.Count; i++)
                            {
                                MovieOnlineInfor movieOnlineInfor = new MovieOnlineInfor();
                                movieOnlineInfor.OkID = xnl_okId[i].InnerText;
                                movieOnlineInfor.MovieID = xnl_movieId[i].InnerText;
                                movieOnlineInfor.UserID = xnl_userId[i].InnerText;
                                movieOnlineInfor.NickName = xnl_nickName[i].InnerText;
                                movieOnlineInfor.BigPicUrl = xnl_coverImg[i].InnerText;
                                movieOnlineInfor.WorkName = xnl_workName[i].InnerText;
                                movieOnlineInfor.SubTitle = xnl_subName[i].InnerText;
                                movieOnlineInfor.FilmScore = xnl_userScore[i].InnerText;
                                movieOnlineInfor.ScoreNum = xnl_scoreNum[i].InnerText;

                                movieOnlineInforDic.Add(i.ToString(), movieOnlineInfor);//制作者机房上映影片
                            }
                            // MovieOnlineInforDic is assigned only when at least one okmsg element
                            // exists. Without one, the singleton keeps its earlier dictionary even
                            // though the static field was reset.
                            DbSearchPara.Instance.MovieOnlineInforDic = movieOnlineInforDic;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrown to the caller. By this point the static dictionaries may already be
                // reset and partly filled, and the singleton may hold some of them.
                throw ex;
            }

        }

        //6.score.online.movie
        public static void ScoreOnlineMovie(string movieWorkId, string scoreNum, string scoreType)
        {
            // Posts a score for a work: movieWorkId goes out as workid, scoreNum as grade and
            // scoreType as sort. All three are appended raw, so they must be plain text with no &
            // or =. The reply goes to the SOMR path for GetScoreOnlineMovieResult.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.ScoreOnlineMovieUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&workid";
                strCreatMovie += "=" + movieWorkId;
                strCreatMovie += "&grade";
                strCreatMovie += "=" + scoreNum;
                strCreatMovie += "&sort";
                strCreatMovie += "=" + scoreType;

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root SOMRXML. Only status and desc are read back.
                CommonMethod.JsonToXml(reslct, getScoreOnlineMovieResultPath, "SOMRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Boolean GetScoreOnlineMovieResult()
        {
            // Status "1" returns true. Any other status records desc in PostGetErrInfor and
            // returns false. No file, or any exception, returns false without recording anything.
            try
            {
                if (File.Exists(getScoreOnlineMovieResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getScoreOnlineMovieResultPath);
                    File.Delete(getScoreOnlineMovieResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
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

        //7.urge.online.movie
        public static void UrgeOnlineMovie(string movieWorkId)
        {
            // Beyond the common pk, v, userid and token pairs, this sends only the work id,
            // unencoded. The reply is saved at the UOMR path.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.UrgeOnlineMovieUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&workid";
                strCreatMovie += "=" + movieWorkId;

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root UOMRXML for GetUrgeOnlineMovieResult.
                CommonMethod.JsonToXml(reslct, getUrgeOnlineMovieResultPath, "UOMRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Boolean GetUrgeOnlineMovieResult()
        {
            // Same outcome rules as the other Boolean readers: true only for status "1", and desc
            // goes to PostGetErrInfor only when a reply with another status was actually read.
            try
            {
                if (File.Exists(getUrgeOnlineMovieResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getUrgeOnlineMovieResultPath);
                    File.Delete(getUrgeOnlineMovieResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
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

        //9.delete.edit.movie
        public static void DeleteEditMovie(string movieWorkId)
        {
            // Posts the work id to the delete endpoint in CommonPara.DeleteEditMovieUrl and saves
            // the reply at the DEMR path. The id is appended without encoding.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.DeleteEditMovieUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&workid";
                strCreatMovie += "=" + movieWorkId;

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root DEMRXML for GetDeleteEditMovieResult.
                CommonMethod.JsonToXml(reslct, getDeleteEditMovieResultPath, "DEMRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Boolean GetDeleteEditMovieResult()
        {
            // Returns true for status "1". Other statuses set PostGetErrInfor and return false. A
            // missing file, or a reply whose parsing throws, also returns false, and the file is
            // already deleted in the second case.
            try
            {
                if (File.Exists(getDeleteEditMovieResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getDeleteEditMovieResultPath);
                    File.Delete(getDeleteEditMovieResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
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
        /**************2015-7-24 获取用户影片信息*************/
        //8.get.user.movie.num
        public static void GetUserMovieNum()
        {
            // Sends only the common pk, v, userid and token pairs. The reply holds per-state
            // counts, which GetUserMovieNumResult reads from the UMNR path.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.GetUserMovieNumUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root UMNRXML. The reader turns four of its values into dictionary
                // entries.
                CommonMethod.JsonToXml(reslct, getUserMovieNumResultPath, "UMNRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Dictionary<string, string> GetUserMovieNumResult()
        {
            try
            {
                // The dictionary is recreated before the file check, so every outcome except an
                // exception returns a new instance: empty on a missing file or failed status, four
                // entries on success.
                userMovieFileNumDic = new Dictionary<string, string>();
                if (File.Exists(getUserMovieNumResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getUserMovieNumResultPath);
                    File.Delete(getUserMovieNumResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        XmlNodeList xnl_edit = xe.GetElementsByTagName("edit");
                        XmlNodeList xnl_online = xe.GetElementsByTagName("online");
                        XmlNodeList xnl_schedule = xe.GetElementsByTagName("schedule");
                        XmlNodeList xnl_official = xe.GetElementsByTagName("official");
                        XmlNodeList xnl_offline = xe.GetElementsByTagName("offline");

                        // The keys are fixed and the values stay as raw text. online "3" and
                        // schedule "0" give ["OnlineNum"]="3" and ["OnDateNum"]="0". Add cannot
                        // collide because the dictionary was just recreated and the four keys
                        // differ.
                        userMovieFileNumDic.Add("OnlineNum", xnl_online[0].InnerText);
                        userMovieFileNumDic.Add("OnDateNum", xnl_schedule[0].InnerText);
                        userMovieFileNumDic.Add("OfficialNum", xnl_official[0].InnerText);
                        userMovieFileNumDic.Add("OfflineNum", xnl_offline[0].InnerText);
                        return userMovieFileNumDic;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
                        // On failure the desc goes to PostGetErrInfor and the empty dictionary is
                        // returned. Callers should test for a key before indexing.
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                    }
                }
                return userMovieFileNumDic;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //10.get.edit.movie.infor
        public static void GetEditMovieInfor(string workId)
        {
            // Requests the stored details of one work, passing workId unencoded, and saves the
            // reply at the EMIR path for GetEditMovieInforResult.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.GetEditMovieInforUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&workid";
                strCreatMovie += "=" + workId;

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root EMIRXML.
                CommonMethod.JsonToXml(reslct, getEditMovieInforResultPath, "EMIRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static UserMovieFileInfor GetEditMovieInforResult()
        {
            // Can return three things: a new empty UserMovieFileInfor when there is no EMIR file,
            // null when the status is not "1", and a filled object on success. Callers therefore
            // need to check for null as well as for empty fields.
            UserMovieFileInfor userMovieInfor = new UserMovieFileInfor();
            try
            {
                if (File.Exists(getEditMovieInforResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getEditMovieInforResultPath);
                    File.Delete(getEditMovieInforResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText != "1")
                    {
                        UserMovieFilePara.Instance.IsGetFileSuccess = false;
                        xnl = xe.GetElementsByTagName("desc");
                        if (xnl[0].InnerText != "")
                        {
                            XmlNodeList xnl2 = xe.GetElementsByTagName("desc");
                            UserMovieFilePara.Instance.DescInfor = xnl2[0].InnerText;
                        }
                        else
                        {
                            UserMovieFilePara.Instance.DescInfor = "影片信息获取失败，请重试！";
                        }
                        // null marks the failed status. The message is in
                        // UserMovieFilePara.DescInfor, not in PostGetErrInfor.
                        userMovieInfor = null;
                    }
                    else if (xnl[0].InnerText == "1")
                    {
                        // This reads work elements (singular). The list reader uses works.
                        xnl = xe.GetElementsByTagName("work");
                        foreach (XmlNode xn in xnl)
                        {
                            XmlNodeList xnl_workid = ((XmlElement)xn).GetElementsByTagName("workid");
                            XmlNodeList xnl_title = ((XmlElement)xn).GetElementsByTagName("title");
                            XmlNodeList xnl_subTitle = ((XmlElement)xn).GetElementsByTagName("sub_title");
                            XmlNodeList xnl_editorNote = ((XmlElement)xn).GetElementsByTagName("editor_note");
                            XmlNodeList xnl_tvType = ((XmlElement)xn).GetElementsByTagName("tv_type");
                            XmlNodeList xnl_tvSNum = ((XmlElement)xn).GetElementsByTagName("tv_snum");
                            XmlNodeList xnl_tvENum = ((XmlElement)xn).GetElementsByTagName("tv_enum");
                            XmlNodeList xnl_weScore = ((XmlElement)xn).GetElementsByTagName("we_score");
                            XmlNodeList xnl_author = ((XmlElement)xn).GetElementsByTagName("author");
                            XmlNodeList xnl_actor = ((XmlElement)xn).GetElementsByTagName("actor");
                            XmlNodeList xnl_intro = ((XmlElement)xn).GetElementsByTagName("intro");
                            XmlNodeList xnl_showTime = ((XmlElement)xn).GetElementsByTagName("showtime");
                            XmlNodeList xnl_zone = ((XmlElement)xn).GetElementsByTagName("zone");
                            XmlNodeList xnl_score = ((XmlElement)xn).GetElementsByTagName("score");
                            XmlNodeList xnl_bpicID = ((XmlElement)xn).GetElementsByTagName("bpic_id");
                            XmlNodeList xnl_bpicMD5 = ((XmlElement)xn).GetElementsByTagName("bpic_md5");
                            XmlNodeList xnl_spicID = ((XmlElement)xn).GetElementsByTagName("spic_id");
                            XmlNodeList xnl_spicMD5 = ((XmlElement)xn).GetElementsByTagName("spic_md5");
                            XmlNodeList xnl_firstpageID = ((XmlElement)xn).GetElementsByTagName("firstpage_id");
                            XmlNodeList xnl_first_MD5 = ((XmlElement)xn).GetElementsByTagName("firstpage_md5");
                            XmlNodeList xnl_tags = ((XmlElement)xn).GetElementsByTagName("tags");
                            XmlNodeList xnl_tagsText = ((XmlElement)xn).GetElementsByTagName("tags_text");
                            XmlNodeList xnl_seasonID = ((XmlElement)xn).GetElementsByTagName("season_id");
                            XmlNodeList xnl_state = ((XmlElement)xn).GetElementsByTagName("state");
                            XmlNodeList xnl_movieID = ((XmlElement)xn).GetElementsByTagName("movie_id");
                            XmlNodeList xnl_progress = ((XmlElement)xn).GetElementsByTagName("progress");
                            XmlNodeList xnl_dbUrl = ((XmlElement)xn).GetElementsByTagName("db_url");
                            XmlNodeList xnl_dbID = ((XmlElement)xn).GetElementsByTagName("db_id");
                            XmlNodeList xnl_filmID = ((XmlElement)xn).GetElementsByTagName("film_id");

                            // Every index writes into the same object, so when several work nodes
                            // exist the last one wins: two work elements leave the second one's
                            // values. Fewer fields are read than in the listing, so URLs, counters
                            // and times keep the defaults of a new object.
                            for (int i = 0; i < xnl_workid.Count; i++)
                            {
                                userMovieInfor.WorkID = xnl_workid[i].InnerText;
                                userMovieInfor.Title = xnl_title[i].InnerText;
                                userMovieInfor.SubTitle = xnl_subTitle[i].InnerText;
                                userMovieInfor.EditorNote = xnl_editorNote[i].InnerText;
                                userMovieInfor.TvType = xnl_tvType[i].InnerText;
                                userMovieInfor.TvSnum = xnl_tvSNum[i].InnerText;
                                userMovieInfor.TvEnum = xnl_tvENum[i].InnerText;
                                userMovieInfor.WeScore = xnl_weScore[i].InnerText;
                                userMovieInfor.Author = xnl_author[i].InnerText;
                                userMovieInfor.Actor = xnl_actor[i].InnerText;
                                userMovieInfor.Intro = xnl_intro[i].InnerText;
                                userMovieInfor.ShowTime = xnl_showTime[i].InnerText;
                                userMovieInfor.Zone = xnl_zone[i].InnerText;
                                userMovieInfor.Score = xnl_score[i].InnerText;
                                userMovieInfor.BpicID = xnl_bpicID[i].InnerText;
                                userMovieInfor.BpicMD5 = xnl_bpicMD5[i].InnerText;
                                userMovieInfor.SpicID = xnl_spicID[i].InnerText;
                                userMovieInfor.SpicMD5 = xnl_spicMD5[i].InnerText;
                                userMovieInfor.FirstPageID = xnl_firstpageID[i].InnerText;
                                userMovieInfor.FirstPageMD5 = xnl_first_MD5[i].InnerText;
                                userMovieInfor.Tags = xnl_tags[i].InnerText;
                                userMovieInfor.TagsText = xnl_tagsText[i].InnerText;
                                userMovieInfor.SeasonID = xnl_seasonID[i].InnerText;
                                userMovieInfor.State = xnl_state[i].InnerText;
                                userMovieInfor.MovieID = xnl_movieID[i].InnerText;
                                userMovieInfor.Progress = xnl_progress[i].InnerText;
                                userMovieInfor.DbUrl = xnl_dbUrl[i].InnerText;
                                userMovieInfor.DbID = xnl_dbID[i].InnerText;
                                userMovieInfor.FilmID = xnl_filmID[i].InnerText;
                            }
                        }
                    }
                }
                return userMovieInfor;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //11.update.edit.movie.infor
        public static void UpdateEditMovieInfor(UserMovieFileInfor userCreatmovieInfor)
        {
            // Posts edits to an existing work, with the same key mapping as CreatMovieFile plus
            // workid and without dburl. WorkID and the three MD5 values are appended raw, so they
            // must not contain & or =. A null argument throws on the first property read and is
            // rethrown.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.UpdateEditMovieInforUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&workid";
                strCreatMovie += "=" + userCreatmovieInfor.WorkID;
                strCreatMovie += "&movie_name";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.FilmName, Encoding.UTF8);
                strCreatMovie += "&movie_direct";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Author, Encoding.UTF8);
                strCreatMovie += "&movie_actor";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Actor, Encoding.UTF8);
                strCreatMovie += "&movie_score";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Score, Encoding.UTF8);
                strCreatMovie += "&movie_time";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.ShowTime, Encoding.UTF8);
                strCreatMovie += "&movie_countory";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Zone, Encoding.UTF8);
                strCreatMovie += "&subtitle";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.SubTitle, Encoding.UTF8);
                strCreatMovie += "&movie_bza";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.EditorNote, Encoding.UTF8);
                strCreatMovie += "&movie_intro";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Intro, Encoding.UTF8);
                strCreatMovie += "&movie_type";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.Tags, Encoding.UTF8);
                strCreatMovie += "&movie_istv";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.TvType, Encoding.UTF8);
                strCreatMovie += "&movie_snum";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.TvSnum, Encoding.UTF8);
                strCreatMovie += "&movie_enum";
                strCreatMovie += "=" + HttpUtility.UrlEncode(userCreatmovieInfor.TvEnum, Encoding.UTF8);
                strCreatMovie += "&bpic_md5";
                strCreatMovie += "=" + userCreatmovieInfor.BpicMD5;
                strCreatMovie += "&spic_md5";
                strCreatMovie += "=" + userCreatmovieInfor.SpicMD5;
                strCreatMovie += "&fpic_md5";
                strCreatMovie += "=" + userCreatmovieInfor.FirstPageMD5;

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root UEMIRXML at the UEMIR path for GetUpdateEditMovieInforResult.
                CommonMethod.JsonToXml(reslct, getUpdateEditMovieInforResultPath, "UEMIRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Boolean GetUpdateEditMovieInforResult()
        {
            // True only for a read reply whose status is "1". A failed status fills
            // PostGetErrInfor. A missing file or any parsing exception returns false silently.
            try
            {
                if (File.Exists(getUpdateEditMovieInforResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getUpdateEditMovieInforResultPath);
                    File.Delete(getUpdateEditMovieInforResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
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
        //12.offline.download off_file_download
        public static void GetMovieDownloadUrl(string workId)
        {
            // Asks for download details for one work, passing workId unencoded, and saves the
            // reply at the OFDR path for OfflineFileDownloadInfor.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.DownloadOfflineFileUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&workid";
                strCreatMovie += "=" + workId;

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root OFDRXML.
                CommonMethod.JsonToXml(reslct, getOfflineFileDownloadResultPath, "OFDRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static OfflineFileInfor OfflineFileDownloadInfor()
        {
            // Returns a new empty OfflineFileInfor when no file exists, null on a failed status
            // (with desc in PostGetErrInfor), and a filled object on success. Unlike the Boolean
            // readers, this one rethrows parse exceptions.
            OfflineFileInfor offlineFileInfor = new OfflineFileInfor();
            try
            {
                if (File.Exists(getOfflineFileDownloadResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getOfflineFileDownloadResultPath);
                    File.Delete(getOfflineFileDownloadResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        // Tag names are case-sensitive, so downLoadUrl and WorkName must match
                        // exactly. Otherwise [0] is null, the read throws, and the exception is
                        // rethrown.
                        xnl = xe.GetElementsByTagName("downLoadUrl");
                        offlineFileInfor.DownloadUrl = xnl[0].InnerText;
                        xnl = xe.GetElementsByTagName("WorkName");
                        offlineFileInfor.FileName = xnl[0].InnerText;
                        return offlineFileInfor;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
                        CommonPara.PostGetErrInfor = xnl[0].InnerText;
                        offlineFileInfor = null;
                    }
                }
                return offlineFileInfor;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //13.user.movie.link.check.file user_file_checked
        public static void UserMovieFileCheck(string workId)
        {
            // Posts a check request for one work, passing workId unencoded, and saves the reply at
            // the UFCR path for GetUserFileCheckedResult.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CommonPara.UserMovieFileCheckUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string strCreatMovie = "pk";
                strCreatMovie += "=" + CommonMethod.GetMacByWMI()[0];
                strCreatMovie += "&v";
                strCreatMovie += "=" + CommonPara.InternalVersion.ToString();
                strCreatMovie += "&userid";
                strCreatMovie += "=" + UserLoginPara.Instance.UserID;
                strCreatMovie += "&token";
                strCreatMovie += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                strCreatMovie += "&workid";
                strCreatMovie += "=" + workId;

                byte[] bytePost = System.Text.Encoding.UTF8.GetBytes(strCreatMovie);
                request.ContentLength = bytePost.Length;
                Stream myRequestStream = request.GetRequestStream();
                myRequestStream.Write(bytePost, 0, bytePost.Length);     //写入参数
                myRequestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string reslct = sr.ReadToEnd();
                sr.Close();

                // Saved under root UFCRXML. Only status and desc are read back.
                CommonMethod.JsonToXml(reslct, getUserFileCheckedResultPath, "UFCRXML");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Boolean GetUserFileCheckedResult()
        {
            // True only when a UFCR reply exists with status "1". Another status records desc in
            // PostGetErrInfor. No file, or any exception while parsing, returns false, and in the
            // exception case the file was already deleted.
            try
            {
                if (File.Exists(getUserFileCheckedResultPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(getUserFileCheckedResultPath);
                    File.Delete(getUserFileCheckedResultPath);
                    XmlElement xe = xmlDoc.DocumentElement;
                    XmlNodeList xnl = xe.GetElementsByTagName("status");
                    if (xnl[0].InnerText == "1")
                    {
                        return true;
                    }
                    else
                    {
                        xnl = xe.GetElementsByTagName("desc");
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
