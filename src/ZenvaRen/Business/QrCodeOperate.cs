/*
 * Produces QR code images with an optional centered logo, and runs a set of request/response
 * exchanges with a remote service for QR login and for connecting a device. Each exchange is split
 * into two steps. A Send-style method posts a URL-encoded form and converts the JSON reply into an
 * XML file at one of four fixed paths. A matching reader method then loads that file, deletes it
 * and copies its fields into the UserLoginPara or FtpConnectPara singleton. Callers therefore must
 * run the sender before its reader. The device requests also need the UserID and UserToken that
 * the login reader stores first.
 */
namespace ZenvaRen.Business
{
    using Common;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Xml;
    using ThoughtWorks.QRCode.Codec;

    public class QrCodeOperate
    {
        /// <summary>
        /// Each path is the handoff file between one sender and its reader. Writers and readers
        /// must agree on the path, and a reader does nothing when its file is absent.
        /// </summary>
        private static string getLoginQrCodeKeyResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\LQR";
        private static string userQrLoginInforPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\QLI";
        private static string getFtpQrCodeKeyResultPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\FQR";
        private static string ftpConnectInforPath = CommonPara.GmDocumentPath + @"\GraphMovieStudios\FCI";

        /// <summary>
        /// Encodes qrCode in byte mode at a fixed size and optionally stamps logoImage into the
        /// centre. With a logo, the returned image is the same Bitmap the encoder produced, drawn
        /// over in place.
        /// </summary>
        public static Image QrCodeImage(string qrCode, Image logoImage)
        {
            QRCodeEncoder encoder = new QRCodeEncoder();
            // The QR standard makes version 8 a 49-module square, so scale 4 gives a 196-pixel
            // module area. Level M can recover roughly 15% of codewords, which is what lets the
            // code stay readable under the logo. Text longer than version 8 at level M can hold
            // will not fit this fixed version.
            encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            encoder.QRCodeScale = 4;
            encoder.QRCodeVersion = 8;
            encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
            Image image = encoder.Encode(qrCode);
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            if (logoImage != null)
            {
                return CombinImage(image, logoImage);
            }
            return image;
        }

        /// <summary>
        /// Draws destImg over the centre of imgBack and returns imgBack itself, with no copy. Both
        /// offsets are derived from the width, which matches the height because QR images are
        /// square.
        /// </summary>
        private static Image CombinImage(Image imgBack, Image destImg)
        {
            // Any logo that is not exactly 50x50 is stretched to 50x50 without keeping its aspect
            // ratio, so a 100x60 logo is squashed. At 50x50 it covers about 6.5% of the 196-pixel
            // module area (2500 of 38416 pixels).
            if ((destImg.Height != 50) || (destImg.Width != 50))
            {
                destImg = KiResizeImage(destImg, 50, 50, 0);
            }
            Graphics graphics = Graphics.FromImage(imgBack);
            graphics.DrawImage(imgBack, 0, 0, imgBack.Width, imgBack.Height);
            // Worked example: with a 196-pixel-wide code, the offset is 98 - 25 = 73, so the logo
            // spans pixels 73 to 122 on both axes.
            graphics.DrawImage(destImg, (imgBack.Width / 2) - (destImg.Width / 2), (imgBack.Width / 2) - (destImg.Width / 2), destImg.Width, destImg.Height);
            graphics.Dispose();
            GC.Collect();
            return imgBack;
        }

        /// <summary>
        /// Returns a new newW x newH bitmap holding bmp scaled to fill it, sampled with bicubic
        /// interpolation. The source image is left untouched and stays owned by the caller.
        /// </summary>
        private static Image KiResizeImage(Image bmp, int newW, int newH, int Mode)
        {
            try
            {
                Image image = new Bitmap(newW, newH);
                Graphics graphics = Graphics.FromImage(image);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // Maps the whole source rectangle onto the whole target rectangle, so width and
                // height are scaled independently.
                graphics.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                graphics.Dispose();
                return image;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the machine key, version and the given qrCode to the login-key endpoint. It then
        /// saves the reply, converted to XML, for GetLoginQrCodeKey to read. Network or HTTP errors
        /// propagate to the caller, and no file is written in that case.
        /// </summary>
        public static void SendLoginQrCodeKey(string qrCode)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(CommonPara.GetLoginQrKeyUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Builds the form body as pk=…&v=…&qrcode=…. The pk value is the first element of
                // the list from CommonMethod.GetMacByWMI, so that list must not be empty.
                string postData = "pk";
                postData = postData + "=" + CommonMethod.GetMacByWMI()[0];
                postData = postData + "&v";
                postData = postData + "=" + CommonPara.InternalVersion;
                postData = postData + "&qrcode";
                postData = postData + "=" + qrCode;
                // ContentLength is taken from the UTF-8 byte count rather than the string length,
                // so multi-byte characters in the body are counted correctly.
                byte[] bytes = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                HttpWebResponse response = (HttpWebResponse) request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string jsonString = reader.ReadToEnd();
                reader.Close();
                // CommonMethod.JsonToXml receives the reply text, the handoff path and a name
                // string. The reader expects the resulting file to contain a status element.
                CommonMethod.JsonToXml(jsonString, getLoginQrCodeKeyResultPath, "LQRXML");
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Consumes the reply file written by SendLoginQrCodeKey. If status is "1", the qrcode
        /// value goes into QrCodekey. Any other status sets QrCodekey to an empty string. If the
        /// file does not exist, QrCodekey is left unchanged.
        /// </summary>
        public static void GetLoginQrCodeKey()
        {
            try
            {
                if (File.Exists(getLoginQrCodeKeyResultPath))
                {
                    XmlDocument document = new XmlDocument();
                    // With no resolver, loading does not fetch external DTDs or entities that the
                    // file refers to.
                    document.XmlResolver = null;
                    document.Load(getLoginQrCodeKeyResultPath);
                    // The file is deleted before any parsing, so each reply is read at most once.
                    // A reply that then fails to parse is also gone, and a retry finds nothing.
                    File.Delete(getLoginQrCodeKeyResultPath);
                    XmlElement root = document.DocumentElement;
                    XmlNodeList nodeList = root.GetElementsByTagName("status");
                    // If the document has no status element, the list indexer returns null and
                    // reading InnerText throws. That exception is rethrown to the caller.
                    if (nodeList[0].InnerText == "1")
                    {
                        nodeList = root.GetElementsByTagName("qrcode");
                        UserLoginPara.Instance.QrCodekey = nodeList[0].InnerText;
                    }
                    else
                    {
                        UserLoginPara.Instance.QrCodekey = "";
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Posts the same pk, v and qrcode form as SendLoginQrCodeKey, but to the user QR login
        /// endpoint. It stores the converted reply for QrCodeGetUserLoginInfor to read.
        /// </summary>
        public static void UserQRLogin(string qrCode)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(CommonPara.UserQrLoginUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                string postData = "pk";
                postData = postData + "=" + CommonMethod.GetMacByWMI()[0];
                postData = postData + "&v";
                postData = postData + "=" + CommonPara.InternalVersion;
                postData = postData + "&qrcode";
                postData = postData + "=" + qrCode;
                byte[] bytes = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                HttpWebResponse response = (HttpWebResponse) request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string jsonString = reader.ReadToEnd();
                reader.Close();
                CommonMethod.JsonToXml(jsonString, userQrLoginInforPath, "QLIXML");
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Consumes the login reply file and fills UserLoginPara.Instance. It sets IsLoginSuccess
        /// in both branches. Profile fields are written only when status is "1", so after a failed
        /// login they keep their previous values.
        /// </summary>
        public static void QrCodeGetUserLoginInfor()
        {
            try
            {
                if (File.Exists(userQrLoginInforPath))
                {
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.Load(userQrLoginInforPath);
                    File.Delete(userQrLoginInforPath);
                    XmlElement root = document.DocumentElement;
                    XmlNodeList nodeList = root.GetElementsByTagName("status");
                    // The else-if that follows is always true when reached, so exactly one of the
                    // two branches runs for any status text.
                    if (nodeList[0].InnerText != "1")
                    {
                        UserLoginPara.Instance.IsLoginSuccess = false;
                        nodeList = root.GetElementsByTagName("desc");
                        // An empty desc is replaced by a fixed fallback message, so
                        // LoginErrorInfor is never left empty on failure. A missing desc element
                        // throws instead.
                        UserLoginPara.Instance.LoginErrorInfor = nodeList[0].InnerText == "" ? "登录异常，请重新登录！" : nodeList[0].InnerText;
                    }
                    else if (nodeList[0].InnerText == "1")
                    {
                        UserLoginPara.Instance.IsLoginSuccess = true;
                        nodeList = root.GetElementsByTagName("opt");
                        // The foreach enumerates the "opt" list it started with, even though
                        // nodeList is reassigned inside the loop. The "data" search runs from the
                        // root rather than the current opt. So every data element in the document
                        // is visited for each opt, and the last one's title, url and msg are the
                        // values kept.
                        foreach (XmlNode node in nodeList)
                        {
                            XmlNodeList nameList = ((XmlElement) node).GetElementsByTagName("name");
                            UserLoginPara.Instance.UserGmOptName = nameList[0].InnerText;
                            nodeList = root.GetElementsByTagName("data");
                            foreach (XmlNode dataNode in nodeList)
                            {
                                XmlNodeList titleList = ((XmlElement) dataNode).GetElementsByTagName("title");
                                UserLoginPara.Instance.UserGmOptDataTitle = titleList[0].InnerText;
                                XmlNodeList urlList = ((XmlElement) dataNode).GetElementsByTagName("url");
                                UserLoginPara.Instance.UserGmOptDataUrl = urlList[0].InnerText;
                                XmlNodeList msgList = ((XmlElement) dataNode).GetElementsByTagName("msg");
                                UserLoginPara.Instance.UserGmOptDataMsg = msgList[0].InnerText;
                            }
                        }
                        nodeList = root.GetElementsByTagName("user");
                        // GetElementsByTagName searches all descendants and takes the first match
                        // in document order. With several user elements, each one overwrites the
                        // same singleton fields, and the last one wins. Every tag listed must
                        // exist under each user, or the null from the indexer throws.
                        foreach (XmlNode userNode in nodeList)
                        {
                            XmlNodeList useridList = ((XmlElement) userNode).GetElementsByTagName("userid");
                            UserLoginPara.Instance.UserID = useridList[0].InnerText;
                            XmlNodeList nicknameList = ((XmlElement) userNode).GetElementsByTagName("nickname");
                            UserLoginPara.Instance.NickName = nicknameList[0].InnerText;
                            XmlNodeList feelingList = ((XmlElement) userNode).GetElementsByTagName("feeling");
                            UserLoginPara.Instance.Feeling = feelingList[0].InnerText;
                            XmlNodeList avatarList = ((XmlElement) userNode).GetElementsByTagName("avatar");
                            UserLoginPara.Instance.Avatar = avatarList[0].InnerText;
                            XmlNodeList roleList = ((XmlElement) userNode).GetElementsByTagName("role");
                            UserLoginPara.Instance.Role = roleList[0].InnerText;
                            XmlNodeList vipList = ((XmlElement) userNode).GetElementsByTagName("vip");
                            UserLoginPara.Instance.Vip = vipList[0].InnerText;
                            XmlNodeList levelList = ((XmlElement) userNode).GetElementsByTagName("level");
                            UserLoginPara.Instance.UserLevel = levelList[0].InnerText;
                            XmlNodeList lvexpList = ((XmlElement) userNode).GetElementsByTagName("lvexp");
                            UserLoginPara.Instance.Levelexp = lvexpList[0].InnerText;
                            XmlNodeList currexpList = ((XmlElement) userNode).GetElementsByTagName("currexp");
                            UserLoginPara.Instance.Currexp = currexpList[0].InnerText;
                            XmlNodeList nextexpList = ((XmlElement) userNode).GetElementsByTagName("nextexp");
                            UserLoginPara.Instance.Nextexp = nextexpList[0].InnerText;
                            XmlNodeList emailList = ((XmlElement) userNode).GetElementsByTagName("email");
                            UserLoginPara.Instance.UserEmail = emailList[0].InnerText;
                            XmlNodeList pwdList = ((XmlElement) userNode).GetElementsByTagName("pwd");
                            UserLoginPara.Instance.UserPwd = pwdList[0].InnerText;
                            XmlNodeList goldList = ((XmlElement) userNode).GetElementsByTagName("gold");
                            UserLoginPara.Instance.Gold = goldList[0].InnerText;
                            XmlNodeList beplayedList = ((XmlElement) userNode).GetElementsByTagName("beplayed");
                            UserLoginPara.Instance.BePlayed = beplayedList[0].InnerText;
                            XmlNodeList belikeList = ((XmlElement) userNode).GetElementsByTagName("belike");
                            UserLoginPara.Instance.Belike = belikeList[0].InnerText;
                            XmlNodeList fansList = ((XmlElement) userNode).GetElementsByTagName("fans");
                            UserLoginPara.Instance.Fans = fansList[0].InnerText;
                            XmlNodeList followList = ((XmlElement) userNode).GetElementsByTagName("follow");
                            UserLoginPara.Instance.Follow = followList[0].InnerText;
                            XmlNodeList workIngList = ((XmlElement) userNode).GetElementsByTagName("work_ing");
                            UserLoginPara.Instance.Working = workIngList[0].InnerText;
                            XmlNodeList workOnlineList = ((XmlElement) userNode).GetElementsByTagName("work_online");
                            UserLoginPara.Instance.WorkOnline = workOnlineList[0].InnerText;
                            XmlNodeList workCkedList = ((XmlElement) userNode).GetElementsByTagName("work_cked");
                            UserLoginPara.Instance.WorkCked = workCkedList[0].InnerText;
                            XmlNodeList workOfflineList = ((XmlElement) userNode).GetElementsByTagName("work_offline");
                            UserLoginPara.Instance.WorkOffline = workOfflineList[0].InnerText;
                            XmlNodeList newmsgCountList = ((XmlElement) userNode).GetElementsByTagName("newmsg_count");
                            UserLoginPara.Instance.NewmsgCount = newmsgCountList[0].InnerText;
                        }
                        nodeList = root.GetElementsByTagName("token");
                        // The token is URL-decoded for storage and re-encoded when sent in the
                        // device requests. For example, "a%2Bb" is stored as "a+b" and later sent
                        // as "a%2bb".
                        UserLoginPara.Instance.UserToken = System.Web.HttpUtility.UrlDecode(nodeList[0].InnerText, Encoding.UTF8);
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Posts pk, v and qrcode plus the stored UserID and UserToken to the device QR key
        /// endpoint. It needs a successful QrCodeGetUserLoginInfor first. Without it, userid and
        /// token are sent with whatever values the singleton currently holds.
        /// </summary>
        public static void SendFtpQrCodeKey(string qrCode)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(CommonPara.GetFtpQrKeyUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                string postData = "pk";
                postData = postData + "=" + CommonMethod.GetMacByWMI()[0];
                postData = postData + "&v";
                postData = postData + "=" + CommonPara.InternalVersion;
                postData = postData + "&qrcode";
                postData = postData + "=" + qrCode;
                postData = postData + "&userid";
                postData = postData + "=" + UserLoginPara.Instance.UserID;
                postData = postData + "&token";
                // Only the token is URL-encoded here. The other values are appended as they are.
                postData = postData + "=" + System.Web.HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                byte[] bytes = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                HttpWebResponse response = (HttpWebResponse) request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string jsonString = reader.ReadToEnd();
                reader.Close();
                CommonMethod.JsonToXml(jsonString, getFtpQrCodeKeyResultPath, "FQRXML");
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Consumes the file from SendFtpQrCodeKey. FtpQrCode gets the qrcode value when status is
        /// "1" and an empty string otherwise. A missing file leaves it unchanged.
        /// </summary>
        public static void GetFtpQrCodeKey()
        {
            try
            {
                if (File.Exists(getFtpQrCodeKeyResultPath))
                {
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.Load(getFtpQrCodeKeyResultPath);
                    File.Delete(getFtpQrCodeKeyResultPath);
                    XmlElement root = document.DocumentElement;
                    XmlNodeList nodeList = root.GetElementsByTagName("status");
                    if (nodeList[0].InnerText == "1")
                    {
                        nodeList = root.GetElementsByTagName("qrcode");
                        FtpConnectPara.Instance.FtpQrCode = nodeList[0].InnerText;
                    }
                    else
                    {
                        FtpConnectPara.Instance.FtpQrCode = "";
                    }
                }
            }
            catch (Exception exception)
            {
                // Unlike the login-key reader, this reader also clears FtpQrCode before
                // rethrowing. A caller catching the exception therefore sees an empty code, not a
                // stale one.
                FtpConnectPara.Instance.FtpQrCode = "";
                throw exception;
            }
        }

        /// <summary>
        /// Sends the same authenticated form as SendFtpQrCodeKey, but to the mobile connect
        /// endpoint. It stores the converted reply for FtpConnectDeviceInfor.
        /// </summary>
        public static void FtpConnectDevice(string qrCode)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(CommonPara.GetFtpMobileConnectUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                string postData = "pk";
                postData = postData + "=" + CommonMethod.GetMacByWMI()[0];
                postData = postData + "&v";
                postData = postData + "=" + CommonPara.InternalVersion;
                postData = postData + "&qrcode";
                postData = postData + "=" + qrCode;
                postData = postData + "&userid";
                postData = postData + "=" + UserLoginPara.Instance.UserID;
                postData = postData + "&token";
                postData = postData + "=" + System.Web.HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                byte[] bytes = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                HttpWebResponse response = (HttpWebResponse) request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string jsonString = reader.ReadToEnd();
                reader.Close();
                CommonMethod.JsonToXml(jsonString, ftpConnectInforPath, "FCIXML");
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Consumes the connect reply file and sets IsFtpConnectSuccess from status. The device
        /// fields are filled only on status "1", so a failed reply leaves the previous device
        /// details in place.
        /// </summary>
        public static void FtpConnectDeviceInfor()
        {
            try
            {
                if (File.Exists(ftpConnectInforPath))
                {
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.Load(ftpConnectInforPath);
                    File.Delete(ftpConnectInforPath);
                    XmlElement root = document.DocumentElement;
                    XmlNodeList nodeList = root.GetElementsByTagName("status");
                    // As in the login reader, exactly one branch runs: any status text other than
                    // "1" counts as failure.
                    if (nodeList[0].InnerText != "1")
                    {
                        FtpConnectPara.Instance.IsFtpConnectSuccess = false;
                    }
                    else if (nodeList[0].InnerText == "1")
                    {
                        FtpConnectPara.Instance.IsFtpConnectSuccess = true;
                        // On success, FtpQrCode is overwritten with the qrcode value from this
                        // reply. That can differ from the one stored by GetFtpQrCodeKey.
                        nodeList = root.GetElementsByTagName("qrcode");
                        FtpConnectPara.Instance.FtpQrCode = nodeList[0].InnerText;
                        nodeList = root.GetElementsByTagName("ip");
                        FtpConnectPara.Instance.IpAdress = nodeList[0].InnerText;
                        nodeList = root.GetElementsByTagName("system");
                        FtpConnectPara.Instance.DeviceSystem = nodeList[0].InnerText;
                        nodeList = root.GetElementsByTagName("model");
                        FtpConnectPara.Instance.DeviceModel = nodeList[0].InnerText;
                        nodeList = root.GetElementsByTagName("imei");
                        FtpConnectPara.Instance.DeviceIMEI = nodeList[0].InnerText;
                        nodeList = root.GetElementsByTagName("type");
                        FtpConnectPara.Instance.FtpOperateType = nodeList[0].InnerText;
                        nodeList = root.GetElementsByTagName("path");
                        FtpConnectPara.Instance.FtpFilePath = nodeList[0].InnerText;
                        // Each lookup takes the first element of that name anywhere in the
                        // document. A generic name such as type or path is read from whichever
                        // element with that name comes first.
                        nodeList = root.GetElementsByTagName("works");
                        FtpConnectPara.Instance.FtpGetFileName = nodeList[0].InnerText;
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
    }
}
