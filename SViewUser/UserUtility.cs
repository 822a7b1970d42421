using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Windows;
using QRCoder;

namespace ElviLio.SViewUser
{
    public class UserUtility
    {
        /// <summary>
        /// The model extensions that the cloud model list keeps, lower case with the dot.
        /// </summary>
        public static List<string> SupportFileExtensions = new List<string> { ".svl", ".svlx", ".svp" };

        /// <summary>
        /// The user service's base URL, ending with "/", from the host program's appSettings key
        /// "SViewServicePath".
        /// </summary>
        public static string GetServicePath()
        {
            return ConfigurationManager.AppSettings["SViewServicePath"];
        }

        /// <summary>
        /// The default folder for downloaded models, My Documents\SViewModels; made when missing.
        /// </summary>
        public static string DownloadDirectory
        {
            get
            {
                string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SViewModels");
                Directory.CreateDirectory(directory);
                return directory;
            }
        }

        /// <summary>
        /// Asks a yes/no question; true on yes.
        /// </summary>
        public static bool MyMessageBoxOK(string text)
        {
            return MessageBox.Show(text, "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// The link of a shared model: the service gives the model's file there.
        /// </summary>
        public static string GetModelDownlaodUrl(string modelId)
        {
            return GetServicePath() + "userspace/share?user_share_id=" + Uri.EscapeDataString(modelId);
        }

        /// <summary>
        /// A QR code of the text, about size pixels wide.
        /// </summary>
        public static Bitmap GenQRCodeImg(string text, int size)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M))
            using (QRCode code = new QRCode(data))
            {
                return code.GetGraphic(Math.Max(1, (int)Math.Round((double)size / data.ModuleMatrix.Count)));
            }
        }
    }
}
