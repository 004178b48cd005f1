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
        private static string getLoginQrCodeKeyResultPath = (CommonPara.GmDocumentPath + @"\GraphMovieStudios\LQR");
        private static string userQrLoginInforPath = (CommonPara.GmDocumentPath + @"\GraphMovieStudios\QLI");
        private static string getFtpQrCodeKeyResultPath = (CommonPara.GmDocumentPath + @"\GraphMovieStudios\FQR");
        private static string ftpConnectInforPath = (CommonPara.GmDocumentPath + @"\GraphMovieStudios\FCI");

        public static Image QrCodeImage(string qrCode, Image logoImage)
        {
            QRCodeEncoder encoder = new QRCodeEncoder();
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

        private static Image CombinImage(Image imgBack, Image destImg)
        {
            if ((destImg.Height != 50) || (destImg.Width != 50))
            {
                destImg = KiResizeImage(destImg, 50, 50, 0);
            }
            Graphics graphics = Graphics.FromImage(imgBack);
            graphics.DrawImage(imgBack, 0, 0, imgBack.Width, imgBack.Height);
            graphics.DrawImage(destImg, (int) ((imgBack.Width / 2) - (destImg.Width / 2)), (int) ((imgBack.Width / 2) - (destImg.Width / 2)), destImg.Width, destImg.Height);
            GC.Collect();
            return imgBack;
        }

        private static Image KiResizeImage(Image bmp, int newW, int newH, int Mode)
        {
            try
            {
                Image image = new Bitmap(newW, newH);
                Graphics graphics = Graphics.FromImage(image);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                graphics.Dispose();
                return image;
            }
            catch
            {
                return null;
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public static void SendLoginQrCodeKey(string qrCode)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(CommonPara.GetLoginQrKeyUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                string s = "pk";
                s = s + "=" + CommonMethod.GetMacByWMI()[0];
                s = s + "&v";
                s = s + "=" + CommonPara.InternalVersion;
                s = s + "&qrcode";
                string str2 = s + "=" + qrCode;
                byte[] bytes = Encoding.UTF8.GetBytes(str2);
                request.ContentLength = bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                HttpWebResponse response = (HttpWebResponse) request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string jsonString = reader.ReadToEnd();
                reader.Close();
                CommonMethod.JsonToXml(jsonString, getLoginQrCodeKeyResultPath, "LQRXML");
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        public static void GetLoginQrCodeKey()
        {
            try
            {
                if (File.Exists(getLoginQrCodeKeyResultPath))
                {
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.Load(getLoginQrCodeKeyResultPath);
                    File.Delete(getLoginQrCodeKeyResultPath);
                    XmlElement documentElement = document.DocumentElement;
                    XmlNodeList elementsByTagName = documentElement.GetElementsByTagName("status");
                    if (elementsByTagName[0].InnerText == "1")
                    {
                        elementsByTagName = documentElement.GetElementsByTagName("qrcode");
                        UserLoginPara.Instance.QrCodekey = elementsByTagName[0].InnerText;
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

        public static void UserQRLogin(string qrCode)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(CommonPara.UserQrLoginUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                string s = "pk";
                s = s + "=" + CommonMethod.GetMacByWMI()[0];
                s = s + "&v";
                s = s + "=" + CommonPara.InternalVersion;
                s = s + "&qrcode";
                string str2 = s + "=" + qrCode;
                byte[] bytes = Encoding.UTF8.GetBytes(str2);
                request.ContentLength = bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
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
                    XmlElement documentElement = document.DocumentElement;
                    XmlNodeList elementsByTagName = documentElement.GetElementsByTagName("status");
                    if (elementsByTagName[0].InnerText != "1")
                    {
                        UserLoginPara.Instance.IsLoginSuccess = false;
                        elementsByTagName = documentElement.GetElementsByTagName("desc");
                        UserLoginPara.Instance.LoginErrorInfor = elementsByTagName[0].InnerText == "" ? "登录异常，请重新登录！" : elementsByTagName[0].InnerText;
                    }
                    else if (elementsByTagName[0].InnerText == "1")
                    {
                        UserLoginPara.Instance.IsLoginSuccess = true;
                        elementsByTagName = documentElement.GetElementsByTagName("opt");
                        foreach (XmlNode node in elementsByTagName)
                        {
                            XmlNodeList list2 = ((XmlElement) node).GetElementsByTagName("name");
                            UserLoginPara.Instance.UserGmOptName = list2[0].InnerText;
                            elementsByTagName = documentElement.GetElementsByTagName("data");
                            foreach (XmlNode node2 in elementsByTagName)
                            {
                                XmlNodeList list42 = ((XmlElement) node2).GetElementsByTagName("title");
                                UserLoginPara.Instance.UserGmOptDataTitle = list42[0].InnerText;
                                XmlNodeList list43 = ((XmlElement) node2).GetElementsByTagName("url");
                                UserLoginPara.Instance.UserGmOptDataUrl = list43[0].InnerText;
                                XmlNodeList list44 = ((XmlElement) node2).GetElementsByTagName("msg");
                                UserLoginPara.Instance.UserGmOptDataMsg = list44[0].InnerText;
                            }
                        }
                        elementsByTagName = documentElement.GetElementsByTagName("user");
                        foreach (XmlNode node3 in elementsByTagName)
                        {
                            XmlNodeList list3 = ((XmlElement) node3).GetElementsByTagName("userid");
                            UserLoginPara.Instance.UserID = list3[0].InnerText;
                            XmlNodeList list4 = ((XmlElement) node3).GetElementsByTagName("nickname");
                            UserLoginPara.Instance.NickName = list4[0].InnerText;
                            XmlNodeList list5 = ((XmlElement) node3).GetElementsByTagName("feeling");
                            UserLoginPara.Instance.Feeling = list5[0].InnerText;
                            XmlNodeList list6 = ((XmlElement) node3).GetElementsByTagName("avatar");
                            UserLoginPara.Instance.Avatar = list6[0].InnerText;
                            XmlNodeList list7 = ((XmlElement) node3).GetElementsByTagName("role");
                            UserLoginPara.Instance.Role = list7[0].InnerText;
                            XmlNodeList list8 = ((XmlElement) node3).GetElementsByTagName("vip");
                            UserLoginPara.Instance.Vip = list8[0].InnerText;
                            XmlNodeList list9 = ((XmlElement) node3).GetElementsByTagName("level");
                            UserLoginPara.Instance.UserLevel = list9[0].InnerText;
                            XmlNodeList list10 = ((XmlElement) node3).GetElementsByTagName("lvexp");
                            UserLoginPara.Instance.Levelexp = list10[0].InnerText;
                            XmlNodeList list11 = ((XmlElement) node3).GetElementsByTagName("currexp");
                            UserLoginPara.Instance.Currexp = list11[0].InnerText;
                            XmlNodeList list12 = ((XmlElement) node3).GetElementsByTagName("nextexp");
                            UserLoginPara.Instance.Nextexp = list12[0].InnerText;
                            XmlNodeList list13 = ((XmlElement) node3).GetElementsByTagName("email");
                            UserLoginPara.Instance.UserEmail = list13[0].InnerText;
                            XmlNodeList list14 = ((XmlElement) node3).GetElementsByTagName("pwd");
                            UserLoginPara.Instance.UserPwd = list14[0].InnerText;
                            XmlNodeList list15 = ((XmlElement) node3).GetElementsByTagName("gold");
                            UserLoginPara.Instance.Gold = list15[0].InnerText;
                            XmlNodeList list16 = ((XmlElement) node3).GetElementsByTagName("beplayed");
                            UserLoginPara.Instance.BePlayed = list16[0].InnerText;
                            XmlNodeList list17 = ((XmlElement) node3).GetElementsByTagName("belike");
                            UserLoginPara.Instance.Belike = list17[0].InnerText;
                            XmlNodeList list18 = ((XmlElement) node3).GetElementsByTagName("fans");
                            UserLoginPara.Instance.Fans = list18[0].InnerText;
                            XmlNodeList list19 = ((XmlElement) node3).GetElementsByTagName("follow");
                            UserLoginPara.Instance.Follow = list19[0].InnerText;
                            XmlNodeList list20 = ((XmlElement) node3).GetElementsByTagName("work_ing");
                            UserLoginPara.Instance.Working = list20[0].InnerText;
                            XmlNodeList list21 = ((XmlElement) node3).GetElementsByTagName("work_online");
                            UserLoginPara.Instance.WorkOnline = list21[0].InnerText;
                            XmlNodeList list22 = ((XmlElement) node3).GetElementsByTagName("work_cked");
                            UserLoginPara.Instance.WorkCked = list22[0].InnerText;
                            XmlNodeList list23 = ((XmlElement) node3).GetElementsByTagName("work_offline");
                            UserLoginPara.Instance.WorkOffline = list23[0].InnerText;
                            XmlNodeList list24 = ((XmlElement) node3).GetElementsByTagName("newmsg_count");
                            UserLoginPara.Instance.NewmsgCount = list24[0].InnerText;
                        }
                        elementsByTagName = documentElement.GetElementsByTagName("token");
                        UserLoginPara.Instance.UserToken = System.Web.HttpUtility.UrlDecode(elementsByTagName[0].InnerText, Encoding.UTF8);
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        public static void SendFtpQrCodeKey(string qrCode)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(CommonPara.GetFtpQrKeyUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                string s = "pk";
                s = s + "=" + CommonMethod.GetMacByWMI()[0];
                s = s + "&v";
                s = s + "=" + CommonPara.InternalVersion;
                s = s + "&qrcode";
                s = s + "=" + qrCode;
                s = s + "&userid";
                s = s + "=" + UserLoginPara.Instance.UserID;
                s = s + "&token";
                string str2 = s + "=" + System.Web.HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                byte[] bytes = Encoding.UTF8.GetBytes(str2);
                request.ContentLength = bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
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
                    XmlElement documentElement = document.DocumentElement;
                    XmlNodeList elementsByTagName = documentElement.GetElementsByTagName("status");
                    if (elementsByTagName[0].InnerText == "1")
                    {
                        elementsByTagName = documentElement.GetElementsByTagName("qrcode");
                        FtpConnectPara.Instance.FtpQrCode = elementsByTagName[0].InnerText;
                    }
                    else
                    {
                        FtpConnectPara.Instance.FtpQrCode = "";
                    }
                }
            }
            catch (Exception exception)
            {
                FtpConnectPara.Instance.FtpQrCode = "";
                throw exception;
            }
        }

        public static void FtpConnectDevice(string qrCode)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(CommonPara.GetFtpMobileConnectUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                string s = "pk";
                s = s + "=" + CommonMethod.GetMacByWMI()[0];
                s = s + "&v";
                s = s + "=" + CommonPara.InternalVersion;
                s = s + "&qrcode";
                s = s + "=" + qrCode;
                s = s + "&userid";
                s = s + "=" + UserLoginPara.Instance.UserID;
                s = s + "&token";
                string str2 = s + "=" + System.Web.HttpUtility.UrlEncode(UserLoginPara.Instance.UserToken, Encoding.UTF8);
                byte[] bytes = Encoding.UTF8.GetBytes(str2);
                request.ContentLength = bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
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
                    XmlElement documentElement = document.DocumentElement;
                    XmlNodeList elementsByTagName = documentElement.GetElementsByTagName("status");
                    if (elementsByTagName[0].InnerText != "1")
                    {
                        FtpConnectPara.Instance.IsFtpConnectSuccess = false;
                    }
                    else if (elementsByTagName[0].InnerText == "1")
                    {
                        FtpConnectPara.Instance.IsFtpConnectSuccess = true;
                        elementsByTagName = documentElement.GetElementsByTagName("qrcode");
                        FtpConnectPara.Instance.FtpQrCode = elementsByTagName[0].InnerText;
                        elementsByTagName = documentElement.GetElementsByTagName("ip");
                        FtpConnectPara.Instance.IpAdress = elementsByTagName[0].InnerText;
                        elementsByTagName = documentElement.GetElementsByTagName("system");
                        FtpConnectPara.Instance.DeviceSystem = elementsByTagName[0].InnerText;
                        elementsByTagName = documentElement.GetElementsByTagName("model");
                        FtpConnectPara.Instance.DeviceModel = elementsByTagName[0].InnerText;
                        elementsByTagName = documentElement.GetElementsByTagName("imei");
                        FtpConnectPara.Instance.DeviceIMEI = elementsByTagName[0].InnerText;
                        elementsByTagName = documentElement.GetElementsByTagName("type");
                        FtpConnectPara.Instance.FtpOperateType = elementsByTagName[0].InnerText;
                        elementsByTagName = documentElement.GetElementsByTagName("path");
                        FtpConnectPara.Instance.FtpFilePath = elementsByTagName[0].InnerText;
                        elementsByTagName = documentElement.GetElementsByTagName("works");
                        FtpConnectPara.Instance.FtpGetFileName = elementsByTagName[0].InnerText;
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
