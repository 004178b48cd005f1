/*
 * A plain holder of email, nickname and password strings; it is the value type of
 * UserLoginPara.LocalUserDic.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 本地登录用户信息
    /// </summary>
    public class LocalLoginInfor
    {
        public string Email { get; set; }
        public string NickName { get; set; }
        public string PassWord { get; set; }
    }
}
