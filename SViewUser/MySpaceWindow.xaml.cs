/*
 * Lets a signed-in user browse the folders and files of their online space and download, share or
 * delete them. Each folder's contents come from userspace/folders by parent id and are loaded into
 * the list view. A list of visited folder ids, indexed by folderNum, works as a path stack:
 * double-click pushes onto it and back pops from it, with "0" as the root seeded on load. Download
 * first opens a matching local copy if one exists; otherwise it runs a confirmation dialog and
 * then a progress dialog. Opening a model and remembering a changed download folder are passed to
 * subscribers through the two events.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// MySpaceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MySpaceWindow : Window
    {
        public delegate void OpenFileHandler(string[] fileNames);

        public event OpenFileHandler OpenFileDelegate;

        public delegate void SaveModelPathHandler(string saveModelPath);

        public event SaveModelPathHandler SaveModelPathDelegate;

        /// <summary>
        /// Path of folder ids from the root "0" down to the folder on screen; folderNum indexes its
        /// last entry.
        /// </summary>
        private ArrayList folderArrayList = new ArrayList();

        /// <summary>
        /// Static, so every instance shares it; Window_Loaded resets it to 0.
        /// </summary>
        private static int folderNum = 0;

        /// <summary>
        /// Captured once when the window is constructed; later changes to the global id are not
        /// seen.
        /// </summary>
        private string CurOnlineId = LoginUserGlobal.OnlineId;

        public  string savePath = UserUtility.DownloadDirectory;
        /// <summary>
        /// ModelType and ModelName are filled by downLoadModelIsExist only when no local copy
        /// exists, and downLoadButton_Click reads them afterwards.
        /// </summary>
        private string ModelType;
        private string ModelName;
        public MySpaceWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends to the list without clearing it, so callers that reload clear the items first.
        /// Folders are added before files: folders get a fixed packaged icon and files get the icon
        /// from their img URL. A reply with a non-"0" flag adds nothing and shows no message.
        /// </summary>
        private void MySpaceRequestData(string folderId)
        {
            string postData = string.Format("online_id={0}&parent_folder_id={1}", CurOnlineId, folderId);
            string http_path = UserUtility.GetServicePath() + "userspace/folders";
            string strResult = PostData.HttpPost(http_path, postData);
            if (string.IsNullOrEmpty(strResult))
            {
                return;
            }
            UserSpaceJson userSpace = JSONHelper.ParseFromJson<UserSpaceJson>(strResult);
            if (userSpace.ResponseFlag == "0")
            {

                foreach (SpaceFoldersJson folderJson in userSpace.folders)
                {
                    string image = "pack://application:,,,/SViewUser;Component/Image/icon_list_folder.png";
                    folderJson.curImg = IconImage(image);
                    MySpacelistView.Items.Add(folderJson);
                }

                foreach (SpaceFilesJson fileJson in userSpace.files)
                {
                    fileJson.curImg = IconImage(fileJson.img);
                    MySpacelistView.Items.Add(fileJson);
                }
            }

        }

        private BitmapImage IconImage(string imageStr)
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // RelativeOrAbsolute accepts both the pack URI used for folders and the server URLs
            // given for files.
            bi.UriSource = new Uri(imageStr, UriKind.RelativeOrAbsolute);
            bi.DecodePixelWidth = 80;
            bi.DecodePixelHeight = 80;
            bi.EndInit();
            return bi;
        }


        private void MySpacelistView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only folders react to a double-click. Delete is disabled because reloading the list
            // drops the selection.
            if (MySpacelistView.SelectedItem != null && MySpacelistView.SelectedItem.GetType() == typeof(SpaceFoldersJson))
            {
                backButton.IsEnabled = true;
                deleteButton.IsEnabled = false;
                SpaceFoldersJson folderJson = MySpacelistView.SelectedItem as SpaceFoldersJson;
                // Trace: at the root the list is ["0"] with folderNum 0. Opening folder "A" makes
                // folderNum 1 and the list ["0","A"].
                folderNum++;
                folderArrayList.Insert(folderNum, folderJson.id);
                MySpacelistView.Items.Clear();
                MySpaceRequestData(folderJson.id);
            }

        }


        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (item != null)
            {
                // A file enables download, share and delete; a folder enables only delete.
                if (item.Content.GetType() == typeof(SpaceFilesJson))
                {
                    downLoadButton.IsEnabled = true;
                    shareButton.IsEnabled = true;
                    deleteButton.IsEnabled = true;
                }
                else
                {
                    downLoadButton.IsEnabled = false;
                    shareButton.IsEnabled = false;
                    deleteButton.IsEnabled = true;

                }
            }
        }

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            // Reverse of the push. From ["0","A"], this removes "A", leaves folderNum 0 and
            // reloads "0", which also disables back.
            folderArrayList.RemoveAt(folderNum);
            folderNum--;

            string curId = (string)folderArrayList[folderNum];
            if (curId.Equals("0"))
            {
                backButton.IsEnabled = false;
            }
            MySpacelistView.Items.Clear();
            MySpaceRequestData(curId);
        }

        private void downLoadButton_Click(object sender, RoutedEventArgs e)
        {
            // If a local copy exists, the call has already closed this window and raised OpenFile,
            // so nothing is downloaded.
            if (downLoadModelIsExist(savePath))
            {
                return;
            }
            SpaceFilesJson filesJson = MySpacelistView.SelectedItem as SpaceFilesJson;
            DownLoadDataModel downLoad = new DownLoadDataModel();
            downLoad.img = filesJson.img;
            downLoad.name = filesJson.name;
            downLoad.type = filesJson.type;
            downLoad.user_file_id = filesJson.user_file_id;
            downLoad.size = filesJson.size;
            downLoad.ModelType = ModelType;
            // ModelName here already holds "name.type", so this strips the type again. For a file
            // named "part.a" of type "stl", the field is "part.stl" and the download model gets
            // "part".
            string[] names = ModelName.Split('.');
            downLoad.ModelName = names.First();


            DownLoadMessageWindow downLoadMessageWindow = new DownLoadMessageWindow(downLoad);
            downLoadMessageWindow.Owner = this;
            downLoadMessageWindow.downLoadPathTextBox.Text = savePath;
            // The path box starts at savePath; the user may change it before confirming.
            if (downLoadMessageWindow.ShowDialog().Value)
            {
                DownLoadFileProgressWindow downLoadFileWindow = new DownLoadFileProgressWindow(downLoadMessageWindow.downLoadDataModel);
                if (downLoadFileWindow.ShowDialog().Value)
                {
                    if (UserUtility.MyMessageBoxOK("下载完成,是否打开模型?"))
                    {
                        // Close runs before the event is raised; the method keeps executing, so
                        // subscribers still receive the path.
                        this.Close();
                        this.OpenFile(new string[] { downLoadFileWindow.saveModelPath });
                    }
                    // A folder typed in the dialog that differs from savePath is reported to
                    // subscribers through SaveModelPathDelegate.
                    if (!savePath.Equals(downLoadMessageWindow.downLoadPathTextBox.Text.Trim()))
                    {
                        SaveModelPath(downLoadMessageWindow.downLoadPathTextBox.Text.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Builds "folder\name.type" from the first dot-separated part of the name and the file's
        /// type, with both parts sanitised. A match opens the existing file and returns true.
        /// Otherwise the sanitised values are stored in the fields for the download and false is
        /// returned.
        /// </summary>
        private bool downLoadModelIsExist(string saveModelPath)
        {
            SpaceFilesJson filesJson = MySpacelistView.SelectedItem as SpaceFilesJson;
            string ModelType = filesJson.type;
            string ModelName = filesJson.name;
            string[] names = ModelName.Split('.');
            ModelName = ToFileNamePart(names.First());
            ModelType = ToFileNamePart(ModelType);
            ModelName = string.Format("{0}.{1}", ModelName, ModelType);
            string modelName = string.Format("{0}\\{1}", saveModelPath, ModelName);
            if (System.IO.File.Exists(modelName))
            {
                this.Close();
                this.OpenFile(new string[] { modelName });
                return true;
            }
            this.ModelName = ModelName;
            this.ModelType = ModelType;
            return false;
        }

        /// <summary>
        /// Replaces every character that Path.GetInvalidFileNameChars lists with '_', so "a/b"
        /// becomes "a_b"; null or empty input is returned unchanged.
        /// </summary>
        private static string ToFileNamePart(string part)
        {
            if (string.IsNullOrEmpty(part))
            {
                return part;
            }
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                part = part.Replace(c, '_');
            }
            return part;
        }
        /// <summary>
        /// 打开模型
        /// </summary>
        /// <param name="fileNames"></param>
        public void OpenFile(string[] fileNames)
        {
            // With no subscriber the request is dropped silently; SaveModelPath behaves the same
            // way.
            if (OpenFileDelegate != null)
            {
                OpenFileDelegate(fileNames);
            }
        }


        public void SaveModelPath(string saveModelPath)
        {
            if (SaveModelPathDelegate != null)
            {
                SaveModelPathDelegate(saveModelPath);
            }
        }

        private void shareButton_Click(object sender, RoutedEventArgs e)
        {
            // The share button is enabled only for files, so the selection is expected to be a
            // file here.
            SpaceFilesJson filesJson = MySpacelistView.SelectedItem as SpaceFilesJson;
            ShareModelWindow shareModelForm = new ShareModelWindow();
            shareModelForm.isFromMySpace = true;
            shareModelForm.InitData(filesJson.name, filesJson.img, filesJson.size, filesJson.user_file_id, CurOnlineId);
            shareModelForm.ShowDialog();
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (MySpacelistView.SelectedItem == null)
            {
                return;
            }
            DeleteMessageWindow deleteMessageForm = new DeleteMessageWindow(this);
            // The exact runtime type picks the delete mode; any non-folder selection is handled as
            // a file.
            if (MySpacelistView.SelectedItem.GetType() == typeof(SpaceFoldersJson))
            {
                SpaceFoldersJson folder = MySpacelistView.SelectedItem as SpaceFoldersJson;
                deleteMessageForm.deleteFolder(folder);
            }
            else
            {
                SpaceFilesJson file = MySpacelistView.SelectedItem as SpaceFilesJson;
                deleteMessageForm.deleteModel(file);
            }
            deleteMessageForm.ShowDialog();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // All three actions are disabled only when nothing is selected after the uncheck.
            if (MySpacelistView.SelectedItem == null)
            {
                downLoadButton.IsEnabled = false;
                shareButton.IsEnabled = false;
                deleteButton.IsEnabled = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Seeds the path stack with the root id "0" before the first request.
            folderNum = 0;
            folderArrayList.Insert(folderNum, "0");
            MySpaceRequestData("0");
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount != 2)
                    this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
