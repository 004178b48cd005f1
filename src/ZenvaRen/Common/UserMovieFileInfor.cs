/*
 * A plain holder for one work record in which every property is a string. It covers titles and
 * notes, TV type and numbering, credits and scores, and three picture groups. It also covers tags,
 * page count and size, state, online statistics, library links, timestamps and feedback ids.
 * Nothing here parses or validates values, so numbers and times need conversion by the reader.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 用户影片信息
    /// </summary>
    public class UserMovieFileInfor
    {
        /// <summary>
        /// Program prints WorkID, Title and State for each listed work, and it builds a new record
        /// with only FilmName set, leaving every other property null.
        /// </summary>
        public string WorkID { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string EditorNote { get; set; }
        public string TvType { get; set; }
        public string TvSnum { get; set; }
        public string TvEnum { get; set; }
        public string WeScore { get; set; }
        public string Author { get; set; }
        public string Actor { get; set; }
        public string Intro { get; set; }
        public string ShowTime { get; set; }
        public string Zone { get; set; }
        public string Score { get; set; }
        /// <summary>
        /// Each picture group has ID, MD5 and URL properties, in the order Bpic, Spic, then
        /// FirstPage.
        /// </summary>
        public string BpicID { get; set; }
        public string BpicMD5 { get; set; }
        public string BpicUrl { get; set; }
        public string SpicID { get; set; }
        public string SpicMD5 { get; set; }
        public string SpicUrl { get; set; }
        public string FirstPageID { get; set; }
        public string FirstPageMD5 { get; set; }
        public string FirstPageUrl { get; set; }
        public string Tags { get; set; }
        public string TagsText { get; set; }
        public string SeasonID { get; set; }
        public string ActID { get; set; }
        public string ActName { get; set; }
        public string PageCount { get; set; }
        public string Size { get; set; }
        /// <summary>
        /// State has no defined set of values in this class, and Program prints it exactly as
        /// stored.
        /// </summary>
        public string State { get; set; }
        public string MovieID { get; set; }
        public string MoviePlayed { get; set; }
        public string MoviePopTxt { get; set; }
        public string MovieLike { get; set; }
        public string MovieGold { get; set; }
        public string MovieComment { get; set; }
        public string MovieKeep { get; set; }
        public string MovieShare { get; set; }
        public string MovieScore { get; set; }
        public string MovieLv { get; set; }
        public string MovieUrl { get; set; }
        public string Progress { get; set; }
        public string DbUrl { get; set; }
        public string DbID { get; set; }
        public string DbName { get; set; }
        public string FilmID { get; set; }
        public string FilmName { get; set; }
        public string CreatTime { get; set; }
        public string SubmitTime { get; set; }
        public string UpdateTime { get; set; }
        public string TakeonTime { get; set; }
        public string OfflineTime { get; set; }
        public string OnlineTime { get; set; }
        public string CkFeedback { get; set; }
        public string FbRpayID { get; set; }
        public string FbVerifierID { get; set; }
    }
}
