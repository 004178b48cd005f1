/*
 * A plain holder for one skin entry: an id, two titles, and the four path strings mPath, tPath,
 * lPath and gPath.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 皮肤资源
    /// </summary>
    public class SkinResource
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string mPath { get; set; }
        public string tPath { get; set; }
        public string lPath { get; set; }
        public string gPath { get; set; }
    }
}
