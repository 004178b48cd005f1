/*
 * A plain holder for one file to upload: a field name, a file name, and the raw bytes, which are
 * null until assigned.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 上传文件
    /// </summary>
    public class UploadFile
    {
        public string Name { get; set; }
        public string Filename { get; set; }
        public byte[] Data { get; set; }
    }
}
