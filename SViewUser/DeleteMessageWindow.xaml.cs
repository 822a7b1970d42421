/*
 * Confirmation dialog for removing one file or folder from the user's space. The caller first
 * calls deleteModel or deleteFolder, which fill in the icon and prompt and remember the item.
 * Confirming posts the item's id, together with the session's online id, to the remove endpoint.
 * On a "0" response flag the item is taken out of the owning MySpaceWindow list, that window's
 * share, delete and download buttons are disabled, and the dialog closes; any other flag shows a
 * failure message.
 */
using ElviLio.Frame;
using ElviLio.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ElviLio.SViewUser
{ 
    /// <summary>
    /// DeleteMessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeleteMessageWindow : Window
    {
        /// <summary>
        /// deleteModel sets the file and deleteFolder the folder; a non-null folderModelr takes
        /// precedence in every later step.
        /// </summary>
        SpaceFilesJson fileModelr = null;
        SpaceFoldersJson folderModelr = null;
        MySpaceWindow mySpaceWindow = null;
        public DeleteMessageWindow(MySpaceWindow mySpaceWind)
        {
            InitializeComponent();
            this.mySpaceWindow = mySpaceWind;
        }

        private void deleteWindowUI(string iconImageUrl, string titleName)
        {
            BitmapImage iconBitmapImg = new BitmapImage();
            iconBitmapImg.BeginInit();
            iconBitmapImg.UriSource = new Uri(iconImageUrl, UriKind.RelativeOrAbsolute);
            // Decoding at 30 pixels keeps the icon image small in memory.
            iconBitmapImg.DecodePixelWidth = 30;
            iconBitmapImg.DecodePixelHeight = 30;
            iconBitmapImg.EndInit();
            iconImage.Source = iconBitmapImg;
            titelLabel.Content = string.Format("确定要删除\"{0}\"这个文件吗?", titleName);
        }

        public void deleteModel(SpaceFilesJson fileModel)
        {
            deleteWindowUI(fileModel.img, fileModel.name);
            this.fileModelr = fileModel;
        }

        public void deleteFolder(SpaceFoldersJson folderModel)
        {
            string iconImageUrl = "pack://application:,,,/SViewUser;Component/Image/icon_list_folder.png";
            deleteWindowUI(iconImageUrl, folderModel.name);
            this.folderModelr = folderModel;
        }

        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Folders are removed by their id and files by user_file_id, both through the same
            // endpoint.
            if (folderModelr == null)
            {
                deleteDataMethod(fileModelr.user_file_id);
            }
            else
            {
                deleteDataMethod(folderModelr.id);
            }
        }

        private void deleteDataMethod(string userFileId)
        {
            string online_id = LoginUserGlobal.OnlineId;
            string httpArg = string.Format("online_id={0}&user_file_id={1}", online_id, userFileId);
            string httpResult = PostData.HttpPost(UserUtility.GetServicePath() + "userspace/files/remove", httpArg);
            // An empty reply leaves the dialog open and shows no message.
            if (string.IsNullOrEmpty(httpResult))
            {
                return;
            }
            UpdataInfoJson updataInfo = JSONHelper.ParseFromJson<UpdataInfoJson>(httpResult);
            if (updataInfo.ResponseFlag == "0")
            {
                Console.WriteLine("删除成功");
                mySpaceWindow.shareButton.IsEnabled = false;
                mySpaceWindow.deleteButton.IsEnabled = false;
                mySpaceWindow.downLoadButton.IsEnabled = false;

                if (folderModelr == null)
                {
                    // Removal is by reference, so the list must hold the same object that was
                    // passed in.
                    mySpaceWindow.MySpacelistView.Items.Remove(fileModelr);
                }
                else
                {
                    mySpaceWindow.MySpacelistView.Items.Remove(folderModelr);
                }
                this.Close();
            }
            else
            {
                MessageBox.Show("删除失败");
            }
        }

        private void cancleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
