/*
 * A plain holder of name, folder, owner id and state strings for one local work; it is the value
 * type of UserMovieFilePara.LocalMovieFileDic.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 本地影片文件信息
    /// </summary>
    public class LocalMovieFileInfor
    {
        public string MovieName { get; set; }
        public string DirName { get; set; }
        public string OwnerId { get; set; }
        public string MovieState { get; set; }
    }
}
