/*
 * Dialog that shows a model's name, size and thumbnail and lets the user pick a download folder.
 * The caller reads downLoadDataModel after ShowDialog returns true. The chosen, trimmed folder is
 * written into its saveFilePath only when the download button is pressed; cancelling or closing
 * leaves saveFilePath as it was.
 */
using ElviLio.Frame;
using ElviLio.Frame.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace ElviLio.SViewUser
{ 
    /// <summary>
    /// DownLoadMessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoadMessageWindow : Window
    {
        public DownLoadDataModel downLoadDataModel;

        public DownLoadMessageWindow(DownLoadDataModel downLoadModel)
        {
            InitializeComponent();
            downLoadDataModel = downLoadModel;
            InitializeWindow();
        }

        private void InitializeWindow()
        {
            nameLabel.Content = downLoadDataModel.name;
            // Service-space models carry size as a byte count, shown in megabytes, so "5242880"
            // shows "5.00M"; other types show the size text as given.
            if (string.IsNullOrEmpty(downLoadDataModel.downLoadType))
            {
                sizeLabel.Content = string.Format("{0}M",
            (float.Parse(downLoadDataModel.size) / 1048576f).ToString("F2"));
            }
            else
            {
                sizeLabel.Content = downLoadDataModel.size;
            }
            string iconImageUrl;
            // Without a thumbnail a bundled placeholder is used; iconImage_ImageFailed puts the
            // same image in place of a thumbnail that fails to load.
            if (string.IsNullOrEmpty(downLoadDataModel.img))
            {
                iconImageUrl = "pack://application:,,,/SViewUser;Component/Image/isloading.jpg";
            }
            else
            {
                iconImageUrl = downLoadDataModel.img;
            }
            BitmapImage iconBitmapImg = new BitmapImage();
            iconBitmapImg.BeginInit();
            iconBitmapImg.UriSource = new Uri(iconImageUrl, UriKind.RelativeOrAbsolute);//下载界面
            iconBitmapImg.DecodePixelWidth = 80;
            iconBitmapImg.DecodePixelHeight = 80;
            iconBitmapImg.EndInit();
            iconImage.Source = iconBitmapImg;
            // Defaults to the download directory; both callers overwrite it with savePath after
            // construction.
            downLoadPathTextBox.Text = UserUtility.DownloadDirectory;
        }

        private void downLoadButton_Click(object sender, RoutedEventArgs e)
        {
            downLoadDataModel.saveFilePath = downLoadPathTextBox.Text.Trim();
            this.DialogResult = true;
            this.Close();
        }

        private void openFolderButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            dialog.SelectedPath = this.downLoadPathTextBox.Text;
            DialogResult result = dialog.ShowDialog();
            // Only Cancel keeps the old folder; any other result takes the selected path.
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            this.downLoadPathTextBox.Text = dialog.SelectedPath.Trim();
        }

        private void cancleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void iconImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

            (sender as Image).Source= new BitmapImage(new
                 Uri("pack://application:,,,/SViewUser;Component/Image/isloading.jpg", UriKind.RelativeOrAbsolute));
        }
    }
}
