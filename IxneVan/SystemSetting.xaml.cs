/*
 * Settings dialog that edits the maximum number of concurrent tasks and the interface language. On
 * open, it reads the task limit from the main window's convert service and the language from the
 * static Options state, and reflects both in two combo boxes. OK checks the chosen task limit,
 * applies it and persists it, then switches language only if the choice differs from the current
 * one. Cancel and Escape close without changing anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;


namespace IxneVan
{
    /// <summary>
    /// SystemSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetting : Window
    {
        private MainWindow mainWindow;
        public SystemSetting(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            InitializeComponent();
        }

		private void Window_Initialized(object sender, EventArgs e)
		{
            // The combo index is the task count minus one, so a stored count of 3 selects index 2.
            int number = mainWindow.convertService.GetMaxTaskCount();
            // Any language other than English selects index 0, the Chinese entry.
            if(Options.language == Options.English)
            {
                comboBoxLanguage.SelectedIndex = 1;
            }else
            {
                comboBoxLanguage.SelectedIndex = 0;
            }
            comboBoxMaxCount.SelectedIndex = number - 1;
        }

		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
            // With no selection, SelectedIndex is -1, which gives 0 and fails the 1 to 10 range
            // check.
            int number = comboBoxMaxCount.SelectedIndex + 1;
            if(number >= 1 && number <= 10)
            {
                // The limit goes to the live service first, then to Options and the saved
                // settings.
                mainWindow.convertService.SetMaxTaskCount(number);
                Options.maxTaskCount = number;
                Options.WriteOptions(Options.MaxTaskCount, Options.maxTaskCount.ToString());
            }else
            {
                System.Windows.MessageBox.Show(FindResource("numbertaskerror").ToString(), FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                // Returning here keeps the dialog open and skips the language change.
                return;
            }

			// Acts only when the selection differs from the current language, so re-picking the
			// same language changes nothing.
			if (comboBoxLanguage.SelectedIndex == 0 && Options.language == Options.English)
            {
                Options.language = Options.Chinese;
                Options.WriteOptions(Options.Language, Options.language);
                string file = "Resources\\zh-cn.xaml";
                // Both task lists are cleared and rebuilt before the new resource dictionary is
                // loaded.
                mainWindow.listView.Items.Clear();
                mainWindow.listViewFinish.Items.Clear();
                mainWindow.InitList();
                Options.LoadLangage(file);
                mainWindow.imageNew.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/image/newtask.png", UriKind.Absolute));
            }
            else if(comboBoxLanguage.SelectedIndex == 1 && Options.language == Options.Chinese)
            {

                Options.language = Options.English;
                Options.WriteOptions(Options.Language, Options.language);
                string file = "Resources\\en-us.xaml";
                mainWindow.listView.Items.Clear();
                mainWindow.listViewFinish.Items.Clear();
                mainWindow.InitList();
                Options.LoadLangage(file);
                mainWindow.imageNew.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/image/newtask-en.png", UriKind.Absolute));
            }
            this.Close();
		}


		private void buttonOpenfolder_Click(object sender, RoutedEventArgs e)
		{
            // Shows a single-file picker for .config files.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = FindResource("selectfile").ToString();
            dialog.Filter = "config|*.config;";
            dialog.Multiselect = false;
            dialog.FileName = string.Empty;
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            dialog.DefaultExt = "zip";
            dialog.ShowDialog();
        }

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
            this.Close();
		}

		private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
            // Escape closes without saving, like Cancel.
            if(e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
		}
	}
}
