/*
 * Static helpers that share no state. One turns a JSON string into an XML file through
 * Newtonsoft.Json, creating the target folder first. One hashes UTF-8 text into a lowercase hex
 * MD5 string. One collects the physical addresses of every network interface that is not loopback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class CommonMethod
    {
        /// <summary>
        /// 将Json写成Xml文件
        /// </summary>
        /// <param name="json">Json字符串</param>
        /// <param name="xmlPath">Xml文件路径</param>
        /// <param name="rootName">根节点名称</param>
        public static void JsonToXml(string json, string xmlPath, string rootName)
        {
            try
            {
                // DeserializeXmlNode places the JSON under a single element named rootName. It
                // throws on input it cannot parse.
                XmlDocument xmlDoc = JsonConvert.DeserializeXmlNode(json, rootName);
                string dirPath = Path.GetDirectoryName(xmlPath);
                // The folder is created first because XmlDocument.Save does not create missing
                // directories.
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                xmlDoc.Save(xmlPath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获得字符串的MD5
        /// </summary>
        public static string GetMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Each of the 16 hash bytes becomes two lowercase hex digits through "x2", giving
                // a 32-character string; for example, byte 0x0A gives "0a".
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hashBytes)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 获得网卡的MAC地址
        /// </summary>
        public static List<string> GetMacByWMI()
        {
            List<string> macList = new List<string>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only loopback is excluded, so tunnel or disconnected adapters still add entries.
                // PhysicalAddress.ToString gives uppercase hex digits with no separators, and an
                // interface with no address adds an empty entry.
                if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    macList.Add(adapter.GetPhysicalAddress().ToString());
                }
            }
            return macList;
        }
    }
}
