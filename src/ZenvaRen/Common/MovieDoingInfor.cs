/*
 * A plain holder for one in-progress entry and the value type of DbSearchPara.MovieDoingInfotDic.
 * FinishCount is a string here, unlike the int CommonPara.FinishCount, so arithmetic on it needs a
 * parse.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 正在制作的影片信息
    /// </summary>
    public class MovieDoingInfor
    {
        public string IngID { get; set; }
        public string NickName { get; set; }
        public string Avatar { get; set; }
        public string AddTime { get; set; }
        public string FinishCount { get; set; }
    }
}
