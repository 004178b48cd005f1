/*
 * A single shared instance, created by a static initializer before Instance is first read, holds
 * application configuration. Counters and option values are ints that start at 0; version, skin,
 * description and download details are strings that start empty rather than null.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 配置参数
    /// </summary>
    public class ConfigPara
    {
        private static ConfigPara instance = new ConfigPara();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static ConfigPara Instance
        {
            get { return instance; }
        }

        public int StartCount { get; set; }
        public string SkinPara { get; set; } = "";
        public int WordSize { get; set; }
        public int ExitShow { get; set; }
        public int ExitPara { get; set; }
        public int AppAutoRunPara { get; set; }
        public string InternalVersion { get; set; } = "";
        public string AppVersion { get; set; } = "";
        public string VersionIntro { get; set; } = "";
        public string DownloadUrl { get; set; } = "";
        public string InstallAppMD5 { get; set; } = "";
    }
}
