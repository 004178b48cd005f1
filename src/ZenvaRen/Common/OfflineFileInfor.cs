/*
 * A plain pair of strings: a download URL and a file name.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 下线文件信息
    /// </summary>
    public class OfflineFileInfor
    {
        public string DownloadUrl { get; set; }
        public string FileName { get; set; }
    }
}
