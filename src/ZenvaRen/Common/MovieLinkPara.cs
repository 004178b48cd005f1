/*
 * A single eagerly created shared instance holds a work's link data: work and user ids, popup
 * title and text, the link, an int send-finished value, the last sent image and an ok count.
 * Program reads Workid from this instance right after creating a work.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 映画关联参数
    /// </summary>
    public class MovieLinkPara
    {
        private static MovieLinkPara instance = new MovieLinkPara();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static MovieLinkPara Instance
        {
            get { return instance; }
        }

        public string Workid { get; set; } = "";
        public string Userid { get; set; } = "";
        public string PopTitle { get; set; } = "";
        public string PopDesc { get; set; } = "";
        public string MovieLink { get; set; } = "";
        public int MovieSendFinish { get; set; }
        public string MovieLastSendImage { get; set; } = "";
        public int OkCount { get; set; }
    }
}
