/*
 * A plain holder for one online work: ids, nickname, picture URL, names, score and score count,
 * all strings. It is the value type of DbSearchPara.MovieOnlineInforDic.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 上映影片信息
    /// </summary>
    public class MovieOnlineInfor
    {
        public string OkID { get; set; }
        public string MovieID { get; set; }
        public string UserID { get; set; }
        public string NickName { get; set; }
        public string BigPicUrl { get; set; }
        public string WorkName { get; set; }
        public string SubTitle { get; set; }
        public string FilmScore { get; set; }
        public string ScoreNum { get; set; }
    }
}
