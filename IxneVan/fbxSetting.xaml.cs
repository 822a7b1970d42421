/*
 * Edits one ConvertConfig. The only value this code takes from the UI is OutputMode, from
 * comboBox's selected index. The parameterless constructor loads the config from the file
 * LoadConfigFile picks, while the other uses the caller's object. Export saves the config to a
 * chosen file, Import replaces it from a file while keeping its ID, and Reset reloads the shipped
 * default; OK and Cancel only close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SView.Convert.Tasks;
using Microsoft.Win32;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using System.IO;
using System.Linq;

namespace IxneVan
{
    /// <summary>
    /// fbxSetting.xaml 的交互逻辑
    /// </summary>
    public partial class fbxSetting : Window
    {
        private ConvertConfig config;

        public fbxSetting()
        {
            config = new ConvertConfig();
            // The file is chosen from Options by LoadConfigFile.
            config = ConvertConfigUtil.Load(config, LoadConfigFile());
            InitializeComponent();
        }

        public fbxSetting(ConvertConfig config)
        {
            this.config = config;
            InitializeComponent();
        }

        private void itemImport_Selected(object sender, RoutedEventArgs e)
        {
            // Shows the first tab when the import item is selected.
            tabControl.SelectedIndex = 0;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Closes without copying the combo box into the config; only Export does that.
            Close();
        }

        private void buttonExport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();
            fileDialog.FileName = "User.config";
            fileDialog.DefaultExt = ".config";
            fileDialog.Filter = "config|*.config";
            string DirPath = System.IO.Path.GetDirectoryName(@"d:\");
            fileDialog.InitialDirectory = DirPath;
            bool? b = fileDialog.ShowDialog();
            string fileName = fileDialog.FileName;
            // ShowDialog returns a nullable bool, so the save happens only on an explicit true.
            if (b.HasValue && b.Value)
            {
                // Copies the combo box index into the config first, so the exported file matches
                // the screen.
                SaveConfig();
                ConvertConfigUtil.Save(config, fileName);
                System.Windows.MessageBox.Show(this.FindResource("savesuccess").ToString(), this.FindResource("prompt").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
        }

        private void SaveConfig()
        { 
            config.OutputMode = comboBox.SelectedIndex;
        }

        /// <summary>
        /// Loads a user-chosen file into the config. The ID is read before loading and written back
        /// only when loadStatus reports 0, so a successful import keeps this config's ID.
        /// </summary>
        private void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog();
            
            dialog.Title = this.FindResource("selectfile").ToString();
            dialog.Filter = "config|*.config";
            dialog.Multiselect = false;
            dialog.FileName = string.Empty;
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            dialog.DefaultExt = "zip";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            string userConfigPath = dialog.FileName;
            string confID = config.ID;
            config = ConvertConfigUtil.Load(config, userConfigPath);
            if (ConvertConfigUtil.loadStatus != 0)
            {
                System.Windows.MessageBox.Show(this.FindResource("importfail").ToString(), this.FindResource("prompt").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }
            config.ID = confID;
        }

        private void textBlockReset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The combo box goes back to index 0 even when no default file was found.
            setDefault();
            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Loads the shipped default into a fresh ConvertConfig and gives it the current config's
        /// ID. If the file is missing, a warning is shown and the config is left as it was.
        /// </summary>
        private void setDefault()
        {
            string initialConfigPath = LoadConfigFile();
            if (File.Exists(initialConfigPath))
            {
                ConvertConfig defaultConfig = new ConvertConfig();
                defaultConfig.ID = "";
                defaultConfig = ConvertConfigUtil.Load(defaultConfig, initialConfigPath);
                ConvertConfig tempConvertConfig = this.config;
                this.config = defaultConfig;
                this.config.ID = tempConvertConfig.ID;
            }
            else
            {
                System.Windows.MessageBox.Show(this.FindResource("noinitialconfig").ToString(), this.FindResource("warning").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// 加载配置文件路径
        /// </summary>
        /// <returns></returns>
        private string LoadConfigFile()
        {
            // Returns the first infoList_Show entry whose OutputFormatExt equals
            // Options.outputType and whose ConfigFile is non-empty, joined to the current
            // directory. Otherwise it returns Options.defaultConfigPath; an empty list falls
            // through the loop to that same default.
            string converterType = Options.outputType;

            if (Options.infoList_Show == null || Options.infoList_Show.Count < 0)
            {
                return Options.defaultConfigPath;
            }

            for (int i = 0; i < Options.infoList_Show.Count; i++)
            {
                if (Options.infoList_Show[i].OutputFormatExt == converterType && Options.infoList_Show[i].ConfigFile != string.Empty & Options.infoList_Show[i].ConfigFile.Length > 0)
                {
                    return Environment.CurrentDirectory + "\\" + Options.infoList_Show[i].ConfigFile;
                }
            }
            return Options.defaultConfigPath;
        }
    }
}
