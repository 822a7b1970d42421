/*
 * Shows a window that lists downloadable models fetched from a configured list URL, and hosts a
 * web page whose script can start downloads through SViewAppJSHelper. Loading the window fills the
 * list box and points the browser at the web URL; once that page loads, a helper object is exposed
 * to its script as window.SViewApp. Double-clicking a list entry either opens a local copy whose
 * size matches, or runs the confirmation dialog and then the progress dialog. After a download it
 * may close this window and raise OpenFileDelegate with the saved path. A changed download folder
 * is reported through SaveModelPathDelegate so the owner can keep it.
 */
using ElviLio.Frame;
using ElviLio.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Windows.Controls;
using System.Security.Permissions;
using System.Windows.Forms;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// CloudModelLibraryForm.xaml 的交互逻辑
    /// </summary>
    public partial class CloudModelLibraryForm : Window
    {
        /// <summary>
        /// Both URLs come from app settings when the key is present; otherwise the built-in
        /// defaults are used.
        /// </summary>
        private string cloudUrl = System.Configuration.ConfigurationManager.AppSettings["CloudModelListUrl"] ?? "http://cloud.example/ASView/getSvlList.jsp";
        private string valdedexSViewWebUrl = System.Configuration.ConfigurationManager.AppSettings["CloudModelWebUrl"] ?? "https://portal.example/Home/Sview/index";
        /// <summary>
        /// Public so SViewAppJSHelper can read it; it fills the folder box of each download dialog
        /// and is compared with the folder the user finally chose.
        /// </summary>
        public string savePath = UserUtility.DownloadDirectory;

        public delegate void OpenFileHandler(String[] fileNames);

        public delegate void SaveModelPathHandler(string saveModelPath);

        /// <summary>
        /// Raised by OpenFile with the paths of models to open; nothing happens when no handler is
        /// attached.
        /// </summary>
        public event OpenFileHandler OpenFileDelegate;
        public event SaveModelPathHandler SaveModelPathDelegate;
        public CloudModelLibraryForm()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                BindData();
                BindWebControl();
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// 绑定云模型库数据的方法
        /// </summary>
        private void BindData()
        {
            // An empty or null response leaves the list box without a source.
            string strCloudModel = PostData.HttpGet(cloudUrl);
            if (string.IsNullOrEmpty(strCloudModel))
            {
                return;
            }
            List<CloudModelSv3D> cloudModel = JSONHelper.ParseFromJson<List<CloudModelSv3D>>(strCloudModel);
            // Keeps only entries whose lowercased file extension appears in SupportFileExtensions;
            // a FileUrl ending in "/part.SVP" is checked as ".svp".
            cloudModel = cloudModel.FindAll(
                delegate(CloudModelSv3D m)
                {
                    return UserUtility.SupportFileExtensions.Contains(Path.GetExtension(m.FileUrl).ToLower());
                }
            );
            imageListBox.ItemsSource = cloudModel;



        }

        private void BindWebControl()
        {
            webBrowserMF.Source = new Uri(valdedexSViewWebUrl);
            // The handler reruns on every completed navigation, so pages reached inside the
            // browser also get the helper.
            webBrowserMF.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(WebBrowserMF_LoadCompleted);
         
        }

        private void WebBrowserMF_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The helper must be the scripting object before the eval runs, because the script
            // copies window.external into window.SViewApp for the page to call.
            SViewAppJSHelper helper = new SViewAppJSHelper(this);
            webBrowserMF.ObjectForScripting = helper;
                webBrowserMF.InvokeScript("eval", new object[] { @"
            //设置SViewApp对象
            window.SViewApp = window.external;
            " });
        }
        #region 事件
        private void imageListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (imageListBox.SelectedItem == null) return;
            // When a same-sized copy already exists, downLoadModelIsExist has already closed this
            // window and raised OpenFile, so nothing more is done.
            if (downLoadModelIsExist(savePath))
            {
                return;
            }
            CloudModelSv3D selectedCloudModel = imageListBox.SelectedItem as CloudModelSv3D;
            // A non-empty downLoadType makes the dialogs show the size text as given and download
            // straight from FileUrl rather than from the service endpoint.
            DownLoadDataModel downModel = new DownLoadDataModel()
            {
                img = selectedCloudModel.ImgUrl,
                name = selectedCloudModel.ModelName,
                file = selectedCloudModel.FileUrl,
                downLoadType = "cloudModelLibrary",
                user_file_id = selectedCloudModel.ID,
                size = selectedCloudModel.SizeStr
            };
            DownLoadMessageWindow downMessage = new DownLoadMessageWindow(downModel);
            downMessage.Owner = this;
            downMessage.downLoadPathTextBox.Text = this.savePath;
            // ShowDialog returns true only when the user pressed the download button, which also
            // stores the trimmed folder in the model's saveFilePath.
            if ((bool)downMessage.ShowDialog())
            {
                DownLoadFileProgressWindow downFile =
                    new DownLoadFileProgressWindow(downMessage.downLoadDataModel);
                if (downFile.ShowDialog().Value)
                {
                    if (UserUtility.MyMessageBoxOK("下载完成,是否打开模型?"))
                    {
                        // The window is closed before OpenFile is raised; the folder comparison
                        // below still runs afterwards.
                        Close();
                        String[] fileNames = new string[1] { downFile.saveModelPath };
                        OpenFile(fileNames);
                    }
                    // Only a folder that differs from savePath is reported; with savePath
                    // "D:\Models" and a chosen " E:\M ", "E:\M" is reported.
                    if (!this.savePath.Equals(downMessage.downLoadPathTextBox.Text.Trim()))
                    {
                        SaveModelPath(downMessage.downLoadPathTextBox.Text.Trim());
                    }
                }

            }
        }

        public void SaveModelPath(string saveModelPath)
        {
            if (SaveModelPathDelegate != null)
            {
                SaveModelPathDelegate(saveModelPath);
            }
        }

        /// <summary>
        /// Builds the expected local path from folder, model name and the URL's extension, and
        /// compares sizes formatted in megabytes to decide whether to reuse the file.
        /// </summary>
        private bool downLoadModelIsExist(string saveModelPath)
        {
            CloudModelSv3D downModel = imageListBox.SelectedItem as CloudModelSv3D;
            string fileUrl = downModel.FileUrl;
            // Taking the last path segment first keeps dots in directory names out of the
            // extension; "x/v1.2/gear.svl" gives "/gear.svl" and then ".svl".
            string sub = fileUrl.Substring(fileUrl.LastIndexOf("/"));
            string extension = sub.Substring(sub.LastIndexOf("."));
            // Path.GetFileName drops any directory part in the model name, so "sub\gear.svl"
            // becomes "gear.svl".
            string fileName = Path.GetFileName(string.Format("{0}{1}", downModel.ModelName, extension));
            string paths = string.Format("{0}\\{1}", saveModelPath, fileName);

            if (System.IO.File.Exists(paths))
            {
                FileInfo tempFile = new FileInfo(paths);
                // Byte length over 1048576 with two decimals; 3,145,728 bytes gives "3.00MB",
                // which must equal the uppercased SizeStr exactly.
                String tempSize = (Convert.ToDouble(tempFile.Length) / 1048576).ToString("F2") + "MB";
                if (downModel.SizeStr.ToUpper().Equals(tempSize))
                {
                    Close();
                    String[] newPath = new string[1] { paths };
                    OpenFile(newPath);
                    return true;
                }
                return false;
            }
            return false;
        }

        private void downLoadMenu_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A single left press drags the window; a double-click does nothing.
        /// </summary>
        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
                {
                }
                else
                {
                    this.DragMove();
                }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MaxButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.WindowState = WindowState.Normal;
            }
        }

        public void OpenFile(String[] fileNames)
        {
            if (OpenFileDelegate != null)
            {
                OpenFileDelegate(fileNames);
            }
        }
        #endregion

    }
}
