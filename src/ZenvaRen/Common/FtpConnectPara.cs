/*
 * A single eagerly created shared instance holds phone-connection state: a QR code string, a
 * success flag, the device's address, system, model and IMEI, and the current FTP operation type,
 * file path and file name. Strings start empty and the flag starts false, so the state reads as
 * not connected until something assigns it.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 手机连接参数
    /// </summary>
    public class FtpConnectPara
    {
        private static FtpConnectPara instance = new FtpConnectPara();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static FtpConnectPara Instance
        {
            get { return instance; }
        }

        public string FtpQrCode { get; set; } = "";
        public bool IsFtpConnectSuccess { get; set; }
        public string IpAdress { get; set; } = "";
        public string DeviceSystem { get; set; } = "";
        public string DeviceModel { get; set; } = "";
        public string DeviceIMEI { get; set; } = "";
        public string FtpOperateType { get; set; } = "";
        public string FtpFilePath { get; set; } = "";
        public string FtpGetFileName { get; set; } = "";
    }
}
