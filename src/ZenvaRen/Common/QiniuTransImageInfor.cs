/*
 * A plain holder for one image handled through Qiniu: a description, URL, type, width, height,
 * size and the Qiniu return text. All are strings, so sizes need parsing before any arithmetic.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 七牛转码图片信息
    /// </summary>
    public class QiniuTransImageInfor
    {
        public string ImageIntro { get; set; }
        public string ImageUrl { get; set; }
        public string ImageType { get; set; }
        public string ImageWidth { get; set; }
        public string ImageHeight { get; set; }
        public string ImageSize { get; set; }
        public string ImageQiniuRet { get; set; }
    }
}
