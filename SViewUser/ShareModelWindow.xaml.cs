/*
 * Shares one model and shows the resulting share id in a follow-up window. InitData must run
 * first: it stores the model's name, file or size, id and session, and fills the size label and
 * icon. For a local model, the share button first uploads the file to the user's space to get a
 * user_file_id, then asks the user service to share that id. On success it opens
 * ThirdShareModelWindow with the share_id under this window's owner and closes itself. A failure
 * stops with a message box, or silently when the service gives no answer.
 */
using ElviLio.Frame.Utils;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// ShareModelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareModelWindow : Window
    {
        /// <summary>
        /// Set before InitData. From My space the model is already in the user's space; otherwise
        /// the local model file is uploaded there first.
        /// </summary>
        public bool isFromMySpace = false;

        private string modelName;
        private string modelFile;
        private string modelId;
        private string onlineId;

        public ShareModelWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// From My space modelFileOrSize is the file's size in bytes and modelId its user_file_id;
        /// from the converter it is the local model file, and modelId is empty.
        /// </summary>
        public void InitData(string modelName, string image, string modelFileOrSize, string modelId, string onlineId)
        {
            this.modelName = modelName;
            this.modelFile = modelFileOrSize;
            this.modelId = modelId;
            this.onlineId = onlineId;

            // The size in bytes is parsed from the text when coming from My space, where text that
            // is not a number throws; otherwise it is read from the local file.
            long size = isFromMySpace ? long.Parse(modelFileOrSize) : new FileInfo(modelFileOrSize).Length;
            nameLabel.Content = modelName;
            // Megabytes with two decimals, so 3145728 bytes gives "3.00M".
            sizeLabel.Content = string.Format("{0}M", (size / 1048576f).ToString("F2"));
            // No image, or a local image path that does not exist, falls back to the loading
            // picture. The My space image is not checked here; a failed load is handled by
            // iconImage_ImageFailed.
            if (string.IsNullOrEmpty(image) || (!isFromMySpace && !File.Exists(image)))
            {
                image = "pack://application:,,,/SViewUser;Component/Image/isloading.jpg";
            }
            iconImage.Source = new BitmapImage(new Uri(image, UriKind.RelativeOrAbsolute));
        }

        private void shareButton_Click(object sender, RoutedEventArgs e)
        {
            string userFileId = modelId;
            if (!isFromMySpace)
            {
                userFileId = UploadModel();
                if (string.IsNullOrEmpty(userFileId))
                {
                    return;
                }
            }

            string httpArg = string.Format("online_id={0}&user_file_id={1}", onlineId, userFileId);
            string httpResult = PostData.HttpPost(UserUtility.GetServicePath() + "userspace/files/share", httpArg);
            if (string.IsNullOrEmpty(httpResult))
            {
                return;
            }
            ShareModelJson share = JSONHelper.ParseFromJson<ShareModelJson>(httpResult);
            if (share.ResponseFlag != "0")
            {
                MessageBox.Show(share.FailureMsg);
                return;
            }

            ThirdShareModelWindow thirdShareModelWindow = new ThirdShareModelWindow();
            thirdShareModelWindow.InitData(share.share_id);
            // The owner is copied before this window closes, so the next dialog stays tied to the
            // same parent window.
            thirdShareModelWindow.Owner = this.Owner;
            this.Close();
            thirdShareModelWindow.ShowDialog();
        }

        /// <summary>
        /// Puts the local model file into the root of the user's space; its user_file_id, or null.
        /// </summary>
        private string UploadModel()
        {
            // The file's MD5 and the escaped model name go in the query string, and the file
            // itself goes in the multipart body.
            string url = string.Format("{0}userspace/files/upload?online_id={1}&md5={2}&name={3}",
                UserUtility.GetServicePath(), onlineId, FilesHelper.GetFileMD5(modelFile), Uri.EscapeDataString(modelName));
            string httpResult = PostData.HttpUpload(url, modelFile);
            if (string.IsNullOrEmpty(httpResult))
            {
                // Null tells shareButton_Click to stop without sharing.
                return null;
            }
            UploadFileJson upload = JSONHelper.ParseFromJson<UploadFileJson>(httpResult);
            if (upload.ResponseFlag != "0")
            {
                MessageBox.Show(upload.FailureMsg);
                return null;
            }
            return upload.user_file_id;
        }

        private void cancleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void iconImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            (sender as Image).Source = new BitmapImage(new Uri("pack://application:,,,/SViewUser;Component/Image/isloading.jpg", UriKind.RelativeOrAbsolute));
        }
    }
}
