// Stand-in for the ThoughtWorks.QRCode library (not served by any registry): only the members that
// QrCodeOperate calls. The code's modules are computed by the served QRCoder package.
using System.Drawing;
using System.Drawing.Imaging;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { BYTE }

        public enum ERROR_CORRECTION { M }

        /// <summary>
        /// QRCodeEncodeMode is ignored here: this stub always encodes through QRCoder, unlike
        /// ThoughtWorks.QRCode, which encodes with the mode that is set.
        /// </summary>
        public ENCODE_MODE QRCodeEncodeMode { get; set; }
        public int QRCodeScale { get; set; }
        public int QRCodeVersion { get; set; }
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; }

        public Bitmap Encode(string content)
        {
            QRCodeGenerator.ECCLevel level = (QRCodeGenerator.ECCLevel)System.Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
            QRCodeData data = new QRCodeGenerator().CreateQrCode(content, level, true, false, QRCodeGenerator.EciMode.Default, QRCodeVersion);
            int size = data.ModuleMatrix.Count;
            Bitmap image = new Bitmap(size * QRCodeScale, size * QRCodeScale, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                for (int y = 0; y < size; y++)
                {
                    for (int x = 0; x < size; x++)
                    {
                        if (data.ModuleMatrix[y][x])
                        {
                            graphics.FillRectangle(Brushes.Black, x * QRCodeScale, y * QRCodeScale, QRCodeScale, QRCodeScale);
                        }
                    }
                }
            }
            return image;
        }
    }
}
