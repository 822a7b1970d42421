/*
 * Progress dialog that starts downloading as soon as it is constructed, choosing between two
 * sources by the model's downLoadType. An empty type posts the session id and a file or share id
 * to the service download endpoint through ExtWebClient, and saves the result as name.type. Any
 * other value fetches the file URL directly with a plain WebClient and keeps the URL's extension.
 * Both paths report progress to the bar and set DialogResult on completion, which ends ShowDialog.
 * Closing the window while a transfer is running cancels it and removes the partial file.
 */
using ElviLio.Frame.Utils;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using ElviLio.SViewUser;
using ElviLio.Frame;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// DownLoadFileProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoadFileProgressWindow : Window
    {
        DownLoadDataModel spaceFileModel;
        /// <summary>
        /// Set before the download starts to folder\filename of the target; public so callers can
        /// open the saved model.
        /// </summary>
        public string saveModelPath = null;

        /// <summary>
        /// Becomes true only after a download that completed without error.
        /// </summary>
        public bool isDownLoadFinish = false;
        public DownLoadFileProgressWindow(DownLoadDataModel fileModel)
        {
            InitializeComponent();
            this.spaceFileModel = fileModel;
            saveFilePathTextBox.Text = this.spaceFileModel.saveFilePath;
            // Window_Closing repeats this test to decide whether to cancel webDown or webdf, so
            // the two must stay in agreement.
            if (string.IsNullOrEmpty(spaceFileModel.downLoadType))
            {
                downLoadFile();
            }
            else
            {
                downLoadFileWithURL();
            }
        }
        private void downLoadFileWithURL()
        {
            //异步下载云模型文件
            WebClient webDown = new WebClient();
            if (webDown.IsBusy)
            {
                webDown.CancelAsync();
            }
            this.webdf = webDown;
            webDown.DownloadProgressChanged += webClient_DownloadProgressChanged;
            webDown.DownloadFileCompleted += webClient_DownloadFileCompleted;

            string url = spaceFileModel.file;

            // The extension comes from the URL path only, so a query string stays out of it; a
            // path /f/gear.svl with query ?x=1 gives ".svl".
            string extension = Path.GetExtension(new Uri(url).AbsolutePath);

            string fileName = Path.GetFileName(string.Format("{0}{1}", spaceFileModel.name, extension));
            string saveModelPath = string.Format("{0}\\{1}", spaceFileModel.saveFilePath, fileName);
            this.saveModelPath = saveModelPath;
            webDown.DownloadFileAsync(new Uri(url), saveModelPath);
        }

        private void downLoadFile()
        {
            ExtWebClient webDown = new ExtWebClient();
           string online_id = LoginUserGlobal.OnlineId;
            if (webDown.IsBusy)
            {
                webDown.CancelAsync();
            }
            this.webDown = webDown;
            webDown.DownloadProgressChanged += webClient_DownloadProgressChanged;
            webDown.DownloadFileCompleted += webClient_DownloadFileCompleted;
            webDown.PostParam = new NameValueCollection();
            webDown.PostParam["online_id"] = online_id;
            // Without a shareId, download_type "0" is sent with user_file_id; otherwise "1" is
            // sent with user_share_id.
            if (string.IsNullOrEmpty(spaceFileModel.shareId))
            {
                webDown.PostParam["download_type"] = "0";
                webDown.PostParam["user_file_id"] = spaceFileModel.user_file_id;
            }
            else
            {
                webDown.PostParam["download_type"] = "1";
                webDown.PostParam["user_share_id"] = spaceFileModel.shareId;
            }
            webDown.PostParam["is_source_file"] = "0";

            //异步下载模型文件
            string url = UserUtility.GetServicePath() + "userspace/files/download";
            // Unlike the direct path, the name comes from ModelName and ModelType, so "gear" and
            // "svl" give gear.svl.
            string fileName = Path.GetFileName(string.Format("{0}.{1}", spaceFileModel.ModelName, spaceFileModel.ModelType));
            string saveModelPath = string.Format("{0}\\{1}", spaceFileModel.saveFilePath, fileName);
            this.saveModelPath = saveModelPath;
            webDown.DownloadFileAsync(new Uri(url), saveModelPath);
        }

        void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // WebClient raises these events on the thread that started the download, here the UI
            // thread, so controls can be set directly.
            this.progressBar.Value = e.ProgressPercentage;
            this.progressLabel.Content = e.ProgressPercentage.ToString() + "%";

        }

        void webClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Cancellation comes from Window_Closing, which already deletes the file, so nothing
            // is done here.
            if (e.Cancelled)
            {
                return;
            }
            if (e.Error != null)
            {
                // The partial file is removed before the error is shown; setting DialogResult to
                // false closes the dialog.
                DeleteFile();
                MessageBox.Show(e.Error.Message);
                this.DialogResult = false;
                return;
            }
            this.progressLabel.Content = "下载完成";
            // Setting DialogResult closes the dialog and makes ShowDialog return true to the
            // caller.
            this.DialogResult = true;
            this.isDownLoadFinish = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(spaceFileModel.downLoadType))
            {
                // Only a transfer that is still running is cancelled and has its file deleted; a
                // finished file is kept.
                if (this.webDown.IsBusy)
                {
                    this.webDown.CancelAsync();
                    this.webDown.Dispose();
                    DeleteFile();
                }
            }
            else
            {
                if (this.webdf.IsBusy)
                {
                    this.webdf.CancelAsync();
                    this.webdf.Dispose();
                    DeleteFile();
                }
            }
            

        }
        //删除当前下载的文件
        private void DeleteFile()
        {
            if (System.IO.File.Exists(saveModelPath))
            {
                // Up to five attempts 100 ms apart give a just-cancelled transfer time to release
                // the file; failed attempts are only traced.
                for (int i = 0; i < 5; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    try
                    {
                        System.IO.File.Delete(saveModelPath);
                        break;
                    }
                    catch
                    {
                        System.Diagnostics.Trace.WriteLine("delete error " + i.ToString());
                    }
                }
            }
        }

        private ExtWebClient webDown;
        private WebClient webdf;
    }
}
