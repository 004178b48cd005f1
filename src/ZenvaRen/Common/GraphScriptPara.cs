/*
 * A single eagerly created shared instance holds the path of the script file being edited. The
 * path is empty until assigned, and as one process-wide value it can hold only one path at a time.
 */
using System;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 脚本编辑参数
    /// </summary>
    public class GraphScriptPara
    {
        private static GraphScriptPara instance = new GraphScriptPara();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static GraphScriptPara Instance
        {
            get { return instance; }
        }

        public string EditFilePath { get; set; } = "";
    }
}
