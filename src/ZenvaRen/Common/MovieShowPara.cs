/*
 * A single eagerly created shared instance holds showcase state: two success flags, an error text,
 * raw information strings, the current movie's fields, and a dictionary of script entries keyed by
 * string.
 */
using System;
using System.Collections.Generic;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 映画展示参数
    /// </summary>
    public class MovieShowPara
    {
        private static MovieShowPara instance = new MovieShowPara();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static MovieShowPara Instance
        {
            get { return instance; }
        }

        public string BaseTime { get; set; } = "";
        public bool IsGetMovieSuccess { get; set; }
        public bool IsGetMovieScriptSuccess { get; set; }
        public string LoginErrorInfor { get; set; } = "";
        public string MovieShowInfor { get; set; } = "";
        public string MovieShowScriptInfor { get; set; } = "";
        public string MovieID { get; set; } = "";
        public string MovieName { get; set; } = "";
        public string SubTitle { get; set; } = "";
        public string Intro { get; set; } = "";
        public string MoviePic { get; set; } = "";
        /// <summary>
        /// The dictionary starts empty and nothing here clears it, so an earlier movie's entries
        /// remain unless the caller clears it before filling it again.
        /// </summary>
        public Dictionary<string, string> MovieShowScriptDic { get; set; } = new Dictionary<string, string>();
    }
}
