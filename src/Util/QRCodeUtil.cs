/*
 * Renders a string as a QR code bitmap with QRCoder at error correction level Q. If generation
 * fails, it logs the text and returns null.
 */
using QRCoder;
using System;

namespace JalviNo.Dinner.MobileShop.ClientService.Util
{
    public class QRCodeUtil
    {
        /// <summary>
        /// 二维码图片
        /// </summary>
        /// <returns></returns>
        public static System.Drawing.Bitmap GetQRCode(string str)
        {
            try
            {
                using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
                using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(str, QRCodeGenerator.ECCLevel.Q))
                using (QRCode qrCode = new QRCode(qrCodeData))
                {
                    // Draws 5 pixels per module, black on white, with no logo image, and false
                    // leaves out the quiet-zone border. The Bitmap is not disposed here, so the
                    // caller owns it.
                    System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(5, System.Drawing.Color.Black, System.Drawing.Color.White, null, 15, 6, false);
                    return qrCodeImage;//返回二维码图片
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Info("二维码生成失败:" + str, ex);
                return null;
            }
        }
    }
}
