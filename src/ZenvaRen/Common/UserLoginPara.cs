/*
 * A single eagerly created shared instance holds the logged-in user's state: the login flag and
 * error text, notice fields, profile and level values, counters, the token and QR key, and a
 * dictionary of local accounts. Program checks IsLoginSuccess after the two login calls, then
 * prints LoginErrorInfor or NickName from this instance.
 */
using System;
using System.Collections.Generic;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 登录用户参数
    /// </summary>
    public class UserLoginPara
    {
        private static UserLoginPara instance = new UserLoginPara();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static UserLoginPara Instance
        {
            get { return instance; }
        }

        public bool IsLoginSuccess { get; set; }
        public string LoginErrorInfor { get; set; } = "";
        public string UserGmOptName { get; set; } = "";
        public string UserGmOptDataTitle { get; set; } = "";
        public string UserGmOptDataUrl { get; set; } = "";
        public string UserGmOptDataMsg { get; set; } = "";
        public string UserID { get; set; } = "";
        public string NickName { get; set; } = "";
        public string Feeling { get; set; } = "";
        public string Avatar { get; set; } = "";
        public string Role { get; set; } = "";
        public string Vip { get; set; } = "";
        public string UserLevel { get; set; } = "";
        /// <summary>
        /// Experience values and counters such as Gold and Fans are strings, so numeric comparisons
        /// need a parse first, and their empty defaults fail int.Parse.
        /// </summary>
        public string Levelexp { get; set; } = "";
        public string Currexp { get; set; } = "";
        public string Nextexp { get; set; } = "";
        public string UserEmail { get; set; } = "";
        public string UserPwd { get; set; } = "";
        public string Gold { get; set; } = "";
        public string BePlayed { get; set; } = "";
        public string Belike { get; set; } = "";
        public string Fans { get; set; } = "";
        public string Follow { get; set; } = "";
        public string Working { get; set; } = "";
        public string WorkOnline { get; set; } = "";
        public string WorkCked { get; set; } = "";
        public string WorkOffline { get; set; } = "";
        public string NewmsgCount { get; set; } = "";
        public string UserToken { get; set; } = "";
        public string QrCodekey { get; set; } = "";
        /// <summary>
        /// This dictionary is keyed by string and holds LocalLoginInfor values. It starts empty,
        /// and nothing in this class loads, saves or clears it.
        /// </summary>
        public Dictionary<string, LocalLoginInfor> LocalUserDic { get; set; } = new Dictionary<string, LocalLoginInfor>();
    }
}
