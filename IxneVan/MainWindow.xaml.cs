/*
 * Shows the conversion tasks and runs new ones. On construction it loads the stored tasks from the
 * task database and builds a ConvertService on the same DBManager. It fills the two lists and
 * queues again the tasks left waiting or converting. The service reports each task change from its
 * worker thread, and the window posts a rebuild of both lists from the shared tasks list onto its
 * own thread. Toolbar buttons open the other windows. The static userParameter and the static
 * handlers let both the cloud model library and my space read and save the download folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ElviLio.SViewUser;
using SView.Convert.Tasks;

namespace IxneVan
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Built in the constructor on the same DBManager that loaded tasks; its TaskChanged event
        /// is what keeps the lists current.
        /// </summary>
        public ConvertService convertService;

        /// <summary>
        /// Every task, as the lists show them; changed on this window's thread only.
        /// </summary>
        private List<ConvertTask> tasks;

        /// <summary>
        /// The download folder of the user module, kept in SViewUser.config.
        /// </summary>
        private static SViewUserParameter userParameter = new SViewUserParameter();

        /// <summary>
        /// A static constructor runs once, before the first MainWindow, and a class handler for
        /// LoadedEvent reaches every MySpaceWindow however it is created, so no code that opens one
        /// has to pass the path or delegates.
        /// </summary>
        static MainWindow()
        {
            // My space is opened from the user centre: its downloads open, and its folder is
            // kept, as the cloud model library's are.
            EventManager.RegisterClassHandler(typeof(MySpaceWindow), LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                MySpaceWindow mySpaceWindow = (MySpaceWindow)sender;
                mySpaceWindow.savePath = userParameter.DownLoadModelPath;
                // Static methods are needed here because the class handler has no MainWindow
                // instance to call into.
                mySpaceWindow.OpenFileDelegate += OpenModelFiles;
                mySpaceWindow.SaveModelPathDelegate += SaveModelPath;
            }));
        }

        public MainWindow()
        {
            InitializeComponent();
            // Loads the saved download folder that the cloud library and my space windows are
            // later given.
            userParameter.Load();
            if (Options.language == Options.English)
            {
                imageNew.Source = new BitmapImage(new Uri(@"pack://application:,,,/image/newtask-en.png", UriKind.Absolute));
            }

            // One DBManager serves both the initial read and every later write, which the service
            // makes through it.
            DBManager dbManager = new DBManager(Options.dbFilePath);
            tasks = dbManager.GetTasks();
            convertService = new ConvertService(dbManager, Options.maxTaskCount);
            // TaskChanged fires on a worker thread, so the refresh is posted to this window's
            // dispatcher; the task argument is ignored and both lists are rebuilt from tasks,
            // whose objects are the same ones the service changes.
            convertService.TaskChanged += task => Dispatcher.BeginInvoke(new Action(RefreshList));
            InitList();
            // Tasks still waiting or converting when the program last closed run again.
            foreach (ConvertTask task in tasks.Where(t => t.State == ConvertTask.ConvertState.等待 || t.State == ConvertTask.ConvertState.转换中))
            {
                // Queue rather than AddTasks, so the stored row, its ID and CreateTime are kept
                // and no second row is inserted.
                convertService.Queue(task);
            }
        }

        /// <summary>
        /// Adds the finished and failed tasks to listViewFinish and the others to listView.
        /// </summary>
        public void InitList()
        {
            // Appends without clearing, so calling it twice would list each task twice;
            // RefreshList clears both lists first.
            foreach (ConvertTask task in tasks)
            {
                // A task in 完成 or 失败 goes to the second tab, one in 等待 or 转换中 to the first.
                if (task.State == ConvertTask.ConvertState.完成 || task.State == ConvertTask.ConvertState.失败)
                {
                    listViewFinish.Items.Add(task);
                }
                else
                {
                    listView.Items.Add(task);
                }
            }
        }

        private void RefreshList()
        {
            listView.Items.Clear();
            listViewFinish.Items.Clear();
            InitList();
        }

        private void buttonNew_Click(object sender, RoutedEventArgs e)
        {
            NewTaskWindow newTaskWindow = new NewTaskWindow();
            newTaskWindow.Owner = this;
            if (newTaskWindow.ShowDialog() == true)
            {
                // The dialog's listBox holds the ConvertTask objects built when files were added;
                // an empty list queues nothing.
                List<ConvertTask> newTasks = newTaskWindow.listBox.Items.Cast<ConvertTask>().ToList();
                // Added to tasks before the service gets them, so a refresh posted by the first
                // TaskChanged already finds them; AddTasks then sets their state, time and ID.
                tasks.AddRange(newTasks);
                convertService.AddTasks(newTasks);
                RefreshList();
            }
        }

        private void buttonProperty_Click(object sender, RoutedEventArgs e)
        {
            // Tab 0 is the running list; any other tab reads the finished list.
            ListView list = tabControlTask.SelectedIndex == 0 ? listView : listViewFinish;
            ConvertTask task = list.SelectedItem as ConvertTask;
            // With no selected task the button does nothing.
            if (task == null)
            {
                return;
            }
            PropertyWindow propertyWindow = new PropertyWindow(task);
            propertyWindow.Owner = this;
            propertyWindow.ShowDialog();
        }

        private void buttonConfig_Click(object sender, RoutedEventArgs e)
        {
            ConvertConfigSettingWindow configSettingWindow = new ConvertConfigSettingWindow();
            configSettingWindow.Owner = this;
            configSettingWindow.ShowDialog();
        }

        private void buttonSystemSetting_Click(object sender, RoutedEventArgs e)
        {
            SystemSetting systemSetting = new SystemSetting(this);
            systemSetting.Owner = this;
            systemSetting.ShowDialog();
        }

        private void buttonLicense_Click(object sender, RoutedEventArgs e)
        {
            License license = new License();
            license.Owner = this;
            license.ShowDialog();
        }

        private void buttonAbout_Click(object sender, RoutedEventArgs e)
        {
            About about = new About();
            about.Owner = this;
            about.ShowDialog();
        }

        private void buttonMine_Click(object sender, RoutedEventArgs e)
        {
            MineWindow mineWindow = new MineWindow();
            mineWindow.Owner = this;
            // Show, not ShowDialog, so this window stays usable while it is open.
            mineWindow.Show();
        }

        private void buttonUserInfo_Click(object sender, RoutedEventArgs e)
        {
            UserInfoWindow userInfoWindow = new UserInfoWindow();
            userInfoWindow.Owner = this;
            userInfoWindow.ShowDialog();
        }

        private void buttonCloud_Click(object sender, RoutedEventArgs e)
        {
            CloudModelLibraryForm cloudModelLibraryForm = new CloudModelLibraryForm();
            // Gets the same folder and handlers that the static class handler gives MySpaceWindow.
            cloudModelLibraryForm.savePath = userParameter.DownLoadModelPath;
            cloudModelLibraryForm.OpenFileDelegate += OpenModelFiles;
            cloudModelLibraryForm.SaveModelPathDelegate += SaveModelPath;
            cloudModelLibraryForm.Owner = this;
            cloudModelLibraryForm.ShowDialog();
        }

        /// <summary>
        /// Opens downloaded models with the shell, as PropertyWindow opens an output file.
        /// </summary>
        private static void OpenModelFiles(string[] fileNames)
        {
            foreach (string fileName in fileNames)
            {
                // Each file has its own try, so a file that cannot be opened shows its message and
                // the rest still open.
                try
                {
                    Process.Start(fileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Application.Current.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        private static void SaveModelPath(string saveModelPath)
        {
            userParameter.DownLoadModelPath = saveModelPath;
            // Saved at once, so the next window opened starts in the folder chosen here.
            userParameter.Save();
        }
    }
}
