/*
 * A plain holder for one film from the film library. Every attribute is a string, including the
 * score and publication day, and nothing here parses or validates them.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 影片库影片信息
    /// </summary>
    public class DbMovieInfor
    {
        public string FilmName { get; set; }
        public string Score { get; set; }
        public string Author { get; set; }
        public string Actors { get; set; }
        public string FilmTags { get; set; }
        public string FilmRegion { get; set; }
        public string PubDay { get; set; }
        public string CoverImage { get; set; }
    }
}
