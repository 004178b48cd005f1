/*
 * A plain holder for a login's location: an IP address, province, city, district and carrier, all
 * unvalidated strings.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 登录用户地域信息
    /// </summary>
    public class LoginUserLocationInfor
    {
        public string IpAdress { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string Carrier { get; set; }
    }
}
