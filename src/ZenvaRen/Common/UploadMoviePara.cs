/*
 * A single eagerly created shared instance collects the data for uploading a work. It holds string
 * movie details such as name, director, actors, score, intro and type, three picture MD5 strings,
 * and three success flags with their matching error texts. It also holds a string-to-string
 * dictionary. Strings start empty and flags start false.
 */
using System;
using System.Collections.Generic;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 作品上传参数
    /// </summary>
    public class UploadMoviePara
    {
        private static UploadMoviePara instance = new UploadMoviePara();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static UploadMoviePara Instance
        {
            get { return instance; }
        }

        public string Workid { get; set; } = "";
        public string Dburl { get; set; } = "";
        public string Uploadkey { get; set; } = "";
        public string Regcer { get; set; } = "";
        public string MovieName { get; set; } = "";
        public string MovieDirect { get; set; } = "";
        public string MovieActor { get; set; } = "";
        public string MovieScore { get; set; } = "";
        public string MovieTime { get; set; } = "";
        public string MovieCountory { get; set; } = "";
        public string Subtitle { get; set; } = "";
        public string Moviebza { get; set; } = "";
        public string MovieIntro { get; set; } = "";
        public string MovieType { get; set; } = "";
        public string MovieIstv { get; set; } = "";
        public string BpicMd5 { get; set; } = "";
        public string SpicMd5 { get; set; } = "";
        public string FpicMd5 { get; set; } = "";
        /// <summary>
        /// MovieImgcount and MovieScore are strings, so counting or comparing them needs a parse,
        /// and their empty defaults fail int.Parse.
        /// </summary>
        public string MovieImgcount { get; set; } = "";
        public bool IsSetupMovieUploadOk { get; set; }
        public bool IsImageUploadSuccess { get; set; }
        public bool IsCleanMovieFileSuccess { get; set; }
        public string UploadKeyError { get; set; } = "";
        public string SetupMovieUploadError { get; set; } = "";
        public string UploadMovieImageError { get; set; } = "";
        /// <summary>
        /// The dictionary starts empty and nothing here clears it, so a second upload sees the
        /// first upload's entries unless the caller clears it.
        /// </summary>
        public Dictionary<string, string> UploadMovieInforDic { get; set; } = new Dictionary<string, string>();
    }
}
