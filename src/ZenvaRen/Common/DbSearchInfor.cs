/*
 * A plain holder for one film-library search hit: an id, name, type and two URLs, all unvalidated
 * strings.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 影片库搜索结果
    /// </summary>
    public class DbSearchInfor
    {
        public string FilmId { get; set; }
        public string FilmName { get; set; }
        public string FilmType { get; set; }
        public string ImgUrl { get; set; }
        public string DbUrl { get; set; }
    }
}
