/*
 * Sends two kinds of client reports to the server as URL-encoded form POSTs: PostCollectUserInfor
 * sends the caller's email, operation, time and jsData, and UpdateUserLocationInfor sends a
 * LoginUserLocationInfor for the logged-in user. Both build the body by hand, starting with the
 * first entry of CommonMethod.GetMacByWMI and CommonPara.InternalVersion, write it as UTF-8, read
 * the reply to the end and return nothing. Any failure is rethrown to the caller.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Web;
using ZenvaRen.Common;

namespace ZenvaRen.Business
{
    /// <summary>
    /// 获得用户信息
    /// </summary>
    public class AppGetUserInforOperate
    {
        /// <summary>
        /// 获得用户信息
        /// </summary>
        public static void PostCollectUserInfor(string userEmail, string operatePara, string useSecond, string jsData)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(CommonPara.AppCollectUserInforUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                // Only le, op and jd are URL-encoded as UTF-8; pk, v, ut and sys are appended as
                // their plain string forms.
                string postData = "pk";
                postData += "=" + CommonMethod.GetMacByWMI()[0];
                postData += "&v";
                postData += "=" + CommonPara.InternalVersion.ToString();
                postData += "&le";
                postData += "=" + HttpUtility.UrlEncode(userEmail, Encoding.UTF8);
                postData += "&op";
                postData += "=" + HttpUtility.UrlEncode(operatePara, Encoding.UTF8);
                postData += "&ut";
                postData += "=" + useSecond;
                postData += "&sys";
                postData += "=" + CommonPara.OsVersion;
                postData += "&jd";
                postData += "=" + HttpUtility.UrlEncode(jsData, Encoding.UTF8);

                // ContentLength must be the UTF-8 byte count and must be set before
                // GetRequestStream; a character outside ASCII, such as one Chinese character, adds
                // three bytes, not one.
                byte[] postByte = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postByte.Length;
                Stream postStream = request.GetRequestStream();   //发送数据
                postStream.Write(postByte, 0, postByte.Length);
                postStream.Close();

                // GetResponse sends the request and waits; an HTTP error status surfaces as a
                // WebException, which the catch passes on.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string content = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 更新用户地域信息
        /// </summary>
        /// <param name="loginUserLocationInfor"></param>
        public static void UpdateUserLocationInfor(LoginUserLocationInfor loginUserLocationInfor)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(CommonPara.UpdateUserLocationUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                string postData = "pk";
                postData += "=" + CommonMethod.GetMacByWMI()[0];
                postData += "&v";
                postData += "=" + CommonPara.InternalVersion.ToString();
                postData += "&userid";
                // User id and token are read from the shared UserLoginPara singleton at call time,
                // and only the token is URL-encoded.
                postData += "=" + UserLoginPara.Instance.UserID;
                postData += "&token";
                postData += "=" + HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                postData += "&ip";
                // The location fields go in unencoded; a null loginUserLocationInfor throws a
                // NullReferenceException here, which reaches the caller.
                postData += "=" + loginUserLocationInfor.IpAdress;
                postData += "&province";
                postData += "=" + loginUserLocationInfor.Province;
                postData += "&city";
                postData += "=" + loginUserLocationInfor.City;
                postData += "&district";
                postData += "=" + loginUserLocationInfor.District;
                postData += "&carrier";
                postData += "=" + loginUserLocationInfor.Carrier;

                // For example a city of two Chinese characters adds six bytes to postByte, which
                // is why the length comes from the byte array rather than from postData.
                byte[] postByte = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postByte.Length;
                Stream postStream = request.GetRequestStream();   //发送数据
                postStream.Write(postByte, 0, postByte.Length);
                postStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string content = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
