/*
 * A single eagerly created shared instance holds the state of a user's works list. It contains a
 * dictionary of local files, Post-prefixed string filters and paging, a success flag, a
 * description text and int totals. Program sets PostPageNum to "1" and PostLimitNum to "20" here
 * before calling GetUserMovieFile.
 */
using System;
using System.Collections.Generic;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 用户影片参数
    /// </summary>
    public class UserMovieFilePara
    {
        private static UserMovieFilePara instance = new UserMovieFilePara();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static UserMovieFilePara Instance
        {
            get { return instance; }
        }

        public Dictionary<string, LocalMovieFileInfor> LocalMovieFileDic { get; set; } = new Dictionary<string, LocalMovieFileInfor>();
        public string PostState { get; set; } = "";
        public string PostPageNum { get; set; } = "";
        public string PostLimitNum { get; set; } = "";
        public string PostTV { get; set; } = "";
        public string PostTag { get; set; } = "";
        public string PostPcklv { get; set; } = "";
        public string PostWeeklv { get; set; } = "";
        public string PostOffType { get; set; } = "";
        public bool IsGetFileSuccess { get; set; }
        public string DescInfor { get; set; } = "";
        public int WorkTotal { get; set; }
        public int PageTotal { get; set; }
        public int PageNow { get; set; }
        public int PageLimit { get; set; }
    }
}
