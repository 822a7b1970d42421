/*
 * Shows the properties of one ConvertTask in a dialog and offers actions on its files. The task is
 * stored by the constructor, and Window_Initialized then fills the labels, either by giving them
 * the task as DataContext or by copying values into Content once. buttonRefresh_Click copies the
 * current values into every label again. GetTaskOutputFormat looks up the output extension for the
 * task's input/output format pair; that extension builds the displayed output name and the path to
 * open, and it gates sharing. Sharing also needs the .svlx file on disk and a login before
 * ShareModelWindow opens.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SView.Convert.Tasks;
using Microsoft.Win32;
using System.IO;

using System.Diagnostics;
using ElviLio.SViewUser;

namespace IxneVan
{
    /// <summary>
    /// PropertyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PropertyWindow : System.Windows.Window
    {
		    //定义
		    private ConvertTask taskProperty;        

		    public PropertyWindow(ConvertTask task)
		    {
					// The task is stored before InitializeComponent so that any handler raised
					// while the XAML loads can already read taskProperty.
					taskProperty = task;
					this.InitializeComponent();
		    }

		    //取出转换任务的输出文件格式
		    private string GetTaskOutputFormat(string inputFormat,string outputFormat)
		    {
			    // The first entry in Options.infoList whose input and output formats both match
			    // gives the extension; with no match the result is an empty string, and callers
			    // then append nothing to the name.
			    string strExt = "";
			    foreach(InOutPutInfo tmpInfo in Options.infoList)
			    {
				    if (tmpInfo.InputFormat == inputFormat && tmpInfo.OutputFormat == outputFormat)
				    {
					    strExt = tmpInfo.OutputFormatExt;
					    break;
				    }
			    }
			    return strExt;
		    }

        private void Window_Initialized(object sender, EventArgs e)
        {            
            // Labels given only a DataContext get nothing from this method directly; the labels
            // given Content hold a one-time snapshot that buttonRefresh_Click re-reads.
            this.labelName.DataContext = this.taskProperty;

            // English shows the raw State enum value; any other language shows the localized
            // StateShow text.
            if (Options.language == Options.English)
            {
                this.label4.Content = this.taskProperty.State;
            }
            else
            {
                this.label4.Content = this.taskProperty.StateShow;
            }

            
            this.label6.Content = this.taskProperty.FileSize;
            this.label10.DataContext = this.taskProperty;

            //显示SVLX文件的大小
            this.label12.Content = this.taskProperty.SvlFileSize;

            this.label14.DataContext = this.taskProperty;
            this.label16.DataContext = this.taskProperty;
            this.label18.DataContext = this.taskProperty;
            
            this.labelOutputFormat.DataContext = this.taskProperty;
            

            // The output file name shown is Name plus the looked-up extension, e.g. "part" +
            // ".svlx" gives "part.svlx".
            this.label24.Content = this.taskProperty.Name + GetTaskOutputFormat(this.taskProperty.FileType, this.taskProperty.OutputFileType);
            // Elapsed time is computed only for finished tasks, because unfinished ones have no
            // usable FinishTime; otherwise label26 keeps its XAML content.
            if (this.taskProperty.State == ConvertTask.ConvertState.完成)
            {
                this.label26.Content = GetUsedTime(this.taskProperty.BeginTime, this.taskProperty.FinishTime);
            }
            
            this.label21.DataContext = this.taskProperty;

            // The hyperlink only displays the path; clicks are handled by the TextBlock handler
            // added next, registered with handledEventsToo so it runs even if the Hyperlink marks
            // the mouse-up handled.
            Hyperlink hk = new Hyperlink(new Run(this.taskProperty.OutputPath));
            this.textBlockOutput.Inlines.Add(hk);

            //给textBlockOutput的鼠标弹起事件添加事件处理
            this.textBlockOutput.AddHandler(TextBlock.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.textBlockOutput_MouseLeftButtonDown), true);


            //添加输入路径超链接
            string strInputFile = taskProperty.FilePath;
            // Cuts the file name after the last backslash to leave the containing folder; FilePath
            // must contain a backslash, since LastIndexOf returns -1 otherwise and Substring then
            // throws.
            strInputFile = strInputFile.Substring(0, strInputFile.LastIndexOf("\\"));
            Hyperlink hlInput = new Hyperlink(new Run(strInputFile));
            this.textBlockInput.Inlines.Add(hlInput);

            //给textBlockInput的鼠标弹起事件添加事件处理
            this.textBlockInput.AddHandler(TextBlock.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.textBlockInput_MouseLeftButtonDown), true);
        }

        //转换格式为XX天XX小时XX分XX秒
        private string GetUsedTime(string strBeginTime, string strFinishTime)
        {
            // Both times are stored as strings and parsed with the current culture; text that does
            // not parse throws FormatException.
            DateTime dateBegin = System.Convert.ToDateTime(strBeginTime);
            DateTime dateFinish = System.Convert.ToDateTime(strFinishTime);
            System.TimeSpan ts = (dateFinish - dateBegin);
            string strTime = "";
            // Convert.ToBoolean on an int is true for any nonzero value, so zero days, hours or
            // minutes are left out, while seconds always appear; 1 day, 0 hours, 5 minutes, 3
            // seconds gives "1"+days+"5"+minutes+"3"+seconds.
            if (System.Convert.ToBoolean(ts.Days))
            {
                strTime += ts.Days.ToString() + this.FindResource("days").ToString();
            }
            if (System.Convert.ToBoolean(ts.Hours))
            {
                strTime += ts.Hours.ToString() + this.FindResource("hours").ToString();
            }
            if (System.Convert.ToBoolean(ts.Minutes))
            {
                strTime += ts.Minutes.ToString() + this.FindResource("minutes").ToString();
            }
            strTime += ts.Seconds.ToString() + this.FindResource("seconds").ToString();

            return strTime;
        }

        private void buttonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Refresh writes Content directly, including on labels that initialization only bound
            // through DataContext, so they show the task's current values.
            this.labelName.Content = this.taskProperty.Name;
            if (Options.language == Options.English)
            {
                this.label4.Content = this.taskProperty.State;
            }
            else
            {
                this.label4.Content = this.taskProperty.StateShow;
            }
            this.label6.Content = this.taskProperty.FileSize;
            this.label10.Content = this.taskProperty.CreateTime;
            this.label12.Content = this.taskProperty.SvlFileSize;
            this.label14.Content = this.taskProperty.FileType;
            this.labelOutputFormat.Content = this.taskProperty.OutputFileType;
            this.label16.Content = this.taskProperty.BeginTime;
            this.label18.Content = this.taskProperty.FinishTime;
            if (this.taskProperty.State == ConvertTask.ConvertState.完成)
            {
                this.label26.Content = GetUsedTime(this.taskProperty.BeginTime, this.taskProperty.FinishTime);
            }
        }

        private void buttonConfig_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal, owned by this window and kept off the taskbar, and it receives
            // the same task instance.
            ConvertConfigSettingWindow configSettingWindow = new ConvertConfigSettingWindow(this.taskProperty);
            configSettingWindow.ShowInTaskbar = false;
            configSettingWindow.Owner = this;
            configSettingWindow.ShowDialog();
        }

        private void textBlockOutput_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens Explorer on the output folder; a failure to start the process is reported as a
            // warning instead of propagating.
            string strPath = this.taskProperty.OutputPath;
            try
            {
                Process.Start("explorer.exe", strPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            // The path is OutputPath, a backslash, Name and the looked-up extension; with no
            // lookup match the name without extension is checked.
            string strFile = this.taskProperty.OutputPath
                + @"\" + this.taskProperty.Name
                + GetTaskOutputFormat(this.taskProperty.FileType, this.taskProperty.OutputFileType);
                
            if (File.Exists(strFile))
            {
                try
                {
                    // Process.Start with a file path asks the shell to open it with its associated
                    // application.
                    Process.Start(strFile);
                }
                catch (Exception ex)
                {                    
                    MessageBox.Show(ex.Message.ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {                
                MessageBox.Show(this.FindResource("nofile").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// The v3.5 Install value under HKLM is read; a missing key or any value other than "1"
        /// shows the nonet35 warning.
        /// </summary>
        private void buttonUpload_Click(object sender, RoutedEventArgs e)
        {
            //判断是否安装了.Net Frame 3.5，左提示
            using (RegistryKey ver35_key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v3.5"))
            {
                //如果没有安装，则提示
                if (ver35_key == null || System.Convert.ToString(ver35_key.GetValue("Install")) != "1")
                {
                    MessageBox.Show(this.FindResource("nonet35").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
        }

        /// <summary>
        /// Sharing checks in order: output extension is ".svlx", the .svlx file exists, the user is
        /// logged in; the first failing check ends the method.
        /// </summary>
        private void buttonShare_Click(object sender, RoutedEventArgs e)
        {
            //如果不是指定格式，要弹出提示，必须为SVLX格式
			      if (GetTaskOutputFormat(this.taskProperty.FileType, this.taskProperty.OutputFileType)!=".svlx")
            {
                // Only tasks whose looked-up output extension is exactly ".svlx" can be shared; the
                // comparison is case-sensitive.
                MessageBox.Show(this.FindResource("notsvlxfile").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The file checked here is the same path later handed to ShareModelWindow as the model
            // file.
            if (!File.Exists(Util.GetSvlFilePath(this.taskProperty)))
            {
                MessageBox.Show(this.FindResource("nofile").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }


            // An empty OnlineId means no login; the share window opens only if the login dialog
            // returns true, and cancelling ends silently.
            if (string.IsNullOrEmpty(LoginUserGlobal.OnlineId))
            {
                LoginWindow lw = new LoginWindow();
                if (lw.ShowDialog()==true)
                {
                    OpenShareModelWindow(this.taskProperty);
                }
            }
            else
            {
                OpenShareModelWindow(this.taskProperty);
            }

           


        }

        private void OpenShareModelWindow(ConvertTask inConvertTask)
        {
            #region 加载分享模型窗口
            // The image path and model file path are both derived from the task by Util, and the
            // current OnlineId is passed as the user name.
            string strViewFile = Util.GetImgFilePath(inConvertTask);

            //获取实体名称
            string strModelName = inConvertTask.Name;

            ShareModelWindow shareModelWindow = new ShareModelWindow();

            //获取用户账号
            string strUserName = LoginUserGlobal.OnlineId;

            string strModelFile = Util.GetSvlFilePath(inConvertTask);

            string strModelId = "";

            shareModelWindow.InitData(strModelName, strViewFile, strModelFile, strModelId, strUserName);
            // For a Window, GetWindow returns the window itself, so the share dialog is owned by
            // and centred relative to this dialog.
            shareModelWindow.Owner = Window.GetWindow(this);
            shareModelWindow.ShowDialog();
            
            #endregion
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the dialog the same way the Close button does.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void textBlockInput_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string strPath = this.taskProperty.FilePath;
            // The folder is recomputed from FilePath at click time with the same last-backslash
            // cut used when the link was built.
            strPath = strPath.Substring(0, strPath.LastIndexOf("\\"));
            try
            {
                Process.Start("explorer.exe", strPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
    }

}
