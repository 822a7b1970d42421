/*
 * Object exposed to the cloud model web page as window.SViewApp, letting page script show messages
 * and start downloads. downloadFile mirrors the list double-click flow of CloudModelLibraryForm.
 * It reuses a local .svp copy whose size matches, or else runs the confirmation and progress
 * dialogs. After that it may close the form, raise the form's OpenFile event and report a changed
 * folder through SaveModelPath.
 */
using ElviLio.Frame;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// ComVisible lets the WebBrowser expose this object to script through window.external.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class SViewAppJSHelper
    {
        private CloudModelLibraryForm parentWindows;
        private DownLoadMessageWindow downMessageWindow;
        public SViewAppJSHelper(CloudModelLibraryForm p)
        {
            this.parentWindows = p;
        }

        public void ShowMessage(string str)
        {
            MessageBox.Show(str);
        }

        //下载模型
        public void downloadFile(
            String modelName, String fileName, String fileID,
            String fileSizeStr, String thumbUrl, String fileUrl)
        {
            // A blank fileUrl does nothing; when FileExist finds a matching copy, it has already
            // opened it.
            if (!string.IsNullOrWhiteSpace(fileUrl) && !FileExist(parentWindows.savePath, modelName, fileSizeStr))
            {
                // user_file_id stays null because the file is fetched straight from fileUrl; the
                // non-empty downLoadType selects that path.
                DownLoadDataModel downModel = new DownLoadDataModel()
                {
                    img = thumbUrl,
                    name = modelName,
                    file = fileUrl,
                    downLoadType = "cloudModelLibrary",
                    user_file_id = null,
                    size = fileSizeStr
                };
                this.downMessageWindow = new DownLoadMessageWindow(downModel);
                downMessageWindow.Owner = parentWindows;
                downMessageWindow.downLoadPathTextBox.Text = this.parentWindows.savePath;
                if (downMessageWindow.ShowDialog() == true)
                {
                    DownLoadFileProgressWindow downFile =
                        new DownLoadFileProgressWindow(downMessageWindow.downLoadDataModel);
                    if ((bool)downFile.ShowDialog())
                    {
                        if (UserUtility.MyMessageBoxOK("下载完成,是否打开模型?"))
                        {
                            downMessageWindow.Close();
                            // Closes the owning form before asking it to open the file, as the
                            // double-click path does.
                            this.parentWindows.Close();
                            String[] fileNames = new string[1] { downFile.saveModelPath };
                            this.parentWindows.OpenFile(fileNames);
                        }
                        if (!this.parentWindows.savePath.Equals(downMessageWindow.downLoadPathTextBox.Text.Trim()))
                        {
                            this.parentWindows.SaveModelPath(downMessageWindow.downLoadPathTextBox.Text.Trim());
                        }
                    }

                }
            }
        }

        //检查文件是否已存在
        private bool FileExist(string path, string chineseName, string size)
        {
            // Unlike the form's own check, the extension here is always .svp, whatever fileUrl
            // ends with; model "gear" in D:\M gives D:\M\gear.svp.
            string paths = string.Format("{0}\\{1}", path, Path.GetFileName(chineseName + ".svp"));
            if (System.IO.File.Exists(paths))
            {
                FileInfo tempFile = new FileInfo(paths);
                // Sizes match when the two-decimal MB string equals the uppercased fileSizeStr;
                // 1,572,864 bytes gives "1.50MB".
                String tempSize = (Convert.ToDouble(tempFile.Length) / 1048576).ToString("F2") + "MB";
                if (size.ToUpper().Equals(tempSize))
                {
                    this.parentWindows.Close();
                    String[] newPath = new string[1] { paths };
                    this.parentWindows.OpenFile(newPath);
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
