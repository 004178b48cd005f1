/*
 * A single eagerly created shared instance holds film-library search state. It groups
 * Post-prefixed string members, a success flag and description text, int paging and count figures,
 * and three string-keyed dictionaries of DbMovieInfor, MovieDoingInfor and MovieOnlineInfor
 * values.
 */
using System;
using System.Collections.Generic;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 影片库搜索参数
    /// </summary>
    public class DbSearchPara
    {
        private static DbSearchPara instance = new DbSearchPara();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static DbSearchPara Instance
        {
            get { return instance; }
        }

        public string PostKeyWord { get; set; } = "";
        /// <summary>
        /// PostPageNum and PostLimitNum are strings while PageNow and PageLimit are ints, so
        /// copying between the two needs a parse or ToString; an empty string fails int.Parse.
        /// </summary>
        public string PostPageNum { get; set; } = "";
        public string PostLimitNum { get; set; } = "";
        public string PostDbUrl { get; set; } = "";
        public bool IsGetFileSuccess { get; set; }
        public string DescInfor { get; set; } = "";
        public int SearchCount { get; set; }
        public int PageTotal { get; set; }
        public int PageNow { get; set; }
        public int PageLimit { get; set; }
        public int IngCount { get; set; }
        public int OkCount { get; set; }
        public int WeiCount { get; set; }
        public int WaitingCount { get; set; }
        public int ContributeCount { get; set; }
        public int FirstFinishReward { get; set; }
        /// <summary>
        /// The dictionaries start empty and nothing in this class clears them, so entries stay
        /// until a caller clears or replaces a dictionary.
        /// </summary>
        public Dictionary<string, DbMovieInfor> DbMovieInfortDic { get; set; } = new Dictionary<string, DbMovieInfor>();
        public Dictionary<string, MovieDoingInfor> MovieDoingInfotDic { get; set; } = new Dictionary<string, MovieDoingInfor>();
        public Dictionary<string, MovieOnlineInfor> MovieOnlineInforDic { get; set; } = new Dictionary<string, MovieOnlineInfor>();
    }
}
