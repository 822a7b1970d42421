/*
 * Lets the user edit conversion settings for each output format listed in Options.infoList, one
 * tab per format. Window_Initialized collects the distinct output extensions, shows the .svl,
 * .svlx and .fbx tabs that apply, loads each format's config file into the shared config field,
 * records it in configDic, and hosts a ConfigInfoControl on the svl and svlx tabs. OK, export,
 * import and reset all work through those controls: OK and export ask them to save into config,
 * and import and reset refresh them. OK then stores config as a file, in memory or in the
 * database, depending on its ID. The remaining handlers serve templated list rows (EliminateWin,
 * LODToleranceConfigWin), setting their flags from the chosen Type or filling a file name from an
 * open dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Convert = SView.Convert;
using System.IO;
using System.Diagnostics;

namespace IxneVan
{
    /// <summary>
    /// Declares no members; the window's behaviour is in the partial class ConfigWindowMain below.
    /// </summary>
    class ConfigWin
    {
    }

    public partial class ConfigWindowMain : Window
    {
        /// <summary>
        /// Opened on Options.dbFilePath and written only from buttonOK_Click, when the config ID is
        /// neither "defaultConfig" nor "tmpconfig".
        /// </summary>
        private SView.Convert.Tasks.DBManager dbManager;
        /// <summary>
        /// Working config shared by every tab. Each Load in Window_Initialized reassigns it, and
        /// import replaces it. OK and export save it. Being public, a caller can read it after the
        /// window closes, for example to see the ID changed to "changedcongifg".
        /// </summary>
        public Convert.Tasks.ConvertConfig config;
        private Convert.Tasks.ConvertConfigUtil xmldoc;
        /// <summary>
        /// Starts as Options.defaultConfigPath and is overwritten by every format path loaded in
        /// Window_Initialized. After start-up it holds the last one in the order svl, svlx, fbx,
        /// and buttonOK_Click saves a "defaultConfig" there.
        /// </summary>
        private string configPath;

        /// <summary>
        /// Receives the serialized config text when OK stores a config in the database.
        /// </summary>
        private SView.Convert.Tasks.ConvertTask settingTask;

        /// <summary>
        /// Keyed by extension (".svl", ".svlx", ".fbx"). Dictionary.Add throws on a duplicate key,
        /// and each key is added at most once per initialization.
        /// </summary>
        private Dictionary<string,Configinfo> configDic=new Dictionary<string,Configinfo>();

        /// <summary>
        /// Stays null when its format is absent, so handlers test it before calling SaveConfig or
        /// Refresh.
        /// </summary>
        private ConfigInfoControl config_svl;
        private ConfigInfoControl config_svlx;

        /// <summary>
        /// Distinct output extensions gathered from Options.infoList; it decides which tabs appear
        /// and which export dialogs are offered.
        /// </summary>
        private List<string> allOutType = new List<string>();

        /// <summary>
        /// Fields are set before InitializeComponent, so they already exist when the XAML-raised
        /// Initialized event runs Window_Initialized. The title comes from the "defaultconfig"
        /// resource; FindResource throws if that key cannot be found.
        /// </summary>
        public ConfigWindowMain()
        {
            dbManager = new SView.Convert.Tasks.DBManager(Options.dbFilePath);
            config = new Convert.Tasks.ConvertConfig();
            xmldoc = new Convert.Tasks.ConvertConfigUtil();
            configPath = Options.defaultConfigPath;

            this.Title = this.FindResource("defaultconfig").ToString();

            InitializeComponent();        
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // Rebuilt from scratch so the list holds each extension once.
            allOutType = new List<string>();
             
            // Example: outputs .svl, .svl and .fbx give [".svl", ".fbx"], so only the svl and fbx
            // tabs are shown.
            foreach (InOutPutInfo info in Options.infoList)
            {
                if (!allOutType.Contains(info.OutputFormatExt))
                {
                    allOutType.Add(info.OutputFormatExt);
                }
            }


            //当输出格式为Svl时，打开配置窗口
            if (allOutType.Contains(".svl"))
            {
                tab_svl.Visibility = Visibility.Visible;
                // Overwrites configPath, so a later format replaces this path as the save target
                // used by buttonOK_Click.
                configPath = Options.LoadTypeConfigPath(".svl");
                if (File.Exists(configPath))
                {
                    // Load takes the current config and its result replaces the field. If the file
                    // is missing, only a warning appears and the control below is still built on
                    // whatever config already holds.
                    config = Convert.Tasks.ConvertConfigUtil.Load(config, configPath);
                    Configinfo info = new Configinfo();
                    info.Config = config;
                    info.ConfigPath = configPath;
                    configDic.Add(".svl", info);
                }
                else
                {
                    MessageBox.Show(this.FindResource("noconfigfile").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // The control receives this window and the config object held at this moment.
                config_svl = new ConfigInfoControl(this, ".svl", config);
                grid_svl.Children.Add(config_svl);
            }
            //当输出格式为Svlx时，打开配置窗口
            if (allOutType.Contains(".svlx"))
            {
                tab_svlx.Visibility = Visibility.Visible;
                // Loading into the same field replaces config. config_svl keeps the object it was
                // given when it was built.
                configPath = Options.LoadTypeConfigPath(".svlx");
                if (File.Exists(configPath))
                {
                    config = Convert.Tasks.ConvertConfigUtil.Load(config, configPath);
                    Configinfo info = new Configinfo();
                    info.Config = config;
                    info.ConfigPath = configPath;
                    configDic.Add(".svlx", info);
                }
                else
                {
                    MessageBox.Show(this.FindResource("noconfigfile").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                config_svlx = new ConfigInfoControl(this, ".svlx", config);
                grid_svlx.Children.Add(config_svlx);
            }
            //当输出格式为fbx时，打开配置窗口
            if (allOutType.Contains(".fbx"))
            {
                // The fbx config is loaded and registered, but unlike the two tabs above, no
                // ConfigInfoControl is created for it here.
                tab_fbx.Visibility = Visibility.Visible;
                configPath = Options.LoadTypeConfigPath(".fbx");
                if (File.Exists(configPath))
                {
                    config = Convert.Tasks.ConvertConfigUtil.Load(config, configPath);
                    Configinfo info = new Configinfo();
                    info.Config = config;
                    info.ConfigPath = configPath;
                    configDic.Add(".fbx", info);
                }
                else
                {
                    MessageBox.Show(this.FindResource("noconfigfile").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            // The reset link is a Hyperlink inside textBlockReset. Passing handledEventsToo = true
            // lets the handler run even after the Hyperlink marks the mouse-up event handled.
            Hyperlink hyperLink = new Hyperlink(new Run(this.FindResource("resetdefault").ToString()));
            textBlockReset.Inlines.Add(hyperLink);
            textBlockReset.AddHandler(TextBlock.MouseLeftButtonUpEvent, new MouseButtonEventHandler(textBlockReset_MouseLeftButtonDown), true);

        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // SaveConfig is called on each tab present. When one returns null, the dialog stays
            // open: it switches to the first tab and selects each tree's Special node.
            if ((config_svl != null && config_svl.SaveConfig() == null) || (config_svlx != null && config_svlx.SaveConfig() == null))
            {
                // Because || short-circuits, a failed svl save means SaveConfig is never called on
                // svlx. When svl succeeds and svlx fails, the svl save has already run.
                tabControl.SelectedIndex = 0;
                if (config_svl != null)
                {
                    config_svl.itemGeneral.IsSelected = false;
                    config_svl.itemGeneral.IsExpanded = false;
                    config_svl.itemSpecial.IsSelected = true;
                    config_svl.itemFile.IsSelected = false;
                    config_svl.itemLOD.IsSelected = false;
                    config_svl.itemLog.IsSelected = false;
                }

                if (config_svlx != null)
                {
                    config_svlx.itemGeneral.IsSelected = false;
                    config_svlx.itemGeneral.IsExpanded = false;
                    config_svlx.itemSpecial.IsSelected = true;
                    config_svlx.itemFile.IsSelected = false;
                    config_svlx.itemLOD.IsSelected = false;
                    config_svlx.itemLog.IsSelected = false;
                }

                return;
            }

            // The config ID decides where changes are stored. "defaultConfig" is written to the
            // file at configPath. "tmpconfig" is only renamed in memory for the caller to detect.
            // Any other ID is written to the database and copied into settingTask.
            if (config.ID == "defaultConfig")
            {
                // Written to configPath, the last format path loaded during start-up, or
                // Options.defaultConfigPath if no format was present.
                Convert.Tasks.ConvertConfigUtil.Save(config, configPath);
            }
            else if (config.ID == "tmpconfig")
            {
                // Nothing is written. The window closes with the renamed ID.
                config.ID = "changedcongifg";
            }
            else
            {
                // The same serialized text goes to the database row for config.ID and to
                // settingTask.StrConfig.
                string str = Convert.Tasks.ConvertConfigUtil.ToString(config);
                dbManager.UpdateConfig(config.ID, str);
                settingTask.StrConfig = str;
            }

            // Reached only when every present control saved successfully.
            this.Close();
        }

        /// <summary>
        /// 设置默认的设置，仅在选项卡中生效
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBlockReset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs only on OK. Each present tab reloads its controls, including the Special
            // section. This handler writes no file and no database row itself, so nothing is
            // stored until OK.
            if (MessageBox.Show(this.FindResource("setdefaultsure").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                if (config_svl != null)
                {
                    config_svl.Refresh();
                    config_svl.RefreshSpecial();
                }
                if (config_svlx != null)
                {
                    config_svlx.Refresh();
                    config_svlx.RefreshSpecial();
                }
            }
        }

        /// <summary>
        /// Loads the default config into a fresh object, then swaps it into config but keeps the
        /// current ID. That way a later OK still chooses the same storage; for example, ID "abc"
        /// stays "abc" after the swap.
        /// </summary>
        private void setDefault()
        {
            #region 加载默认配置

            string configPath = LoadConfigFile();
            if (File.Exists(configPath))
            {
                Convert.Tasks.ConvertConfig defaultConfig = new Convert.Tasks.ConvertConfig();
                // The ID is blanked before Load. The current ID is restored afterwards either way.
                defaultConfig.ID = "";
                defaultConfig = Convert.Tasks.ConvertConfigUtil.Load(defaultConfig, configPath);
                string configID = config.ID;
                config = defaultConfig;
                config.ID = configID;
            }
            else
            {
                MessageBox.Show(this.FindResource("noinitialconfig").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            #endregion
        }

        /// <summary>
        /// Returns the first infoList_Show entry with a non-empty ConfigFile, joined to the current
        /// directory; for example "a.config" becomes CurrentDirectory\a.config. A null list, or no
        /// such entry, gives Options.defaultConfigPath.
        /// </summary>
        private string LoadConfigFile()
        {
            if (Options.infoList_Show == null || Options.infoList_Show.Count < 0)
            {
                return Options.defaultConfigPath;
            }
            else
            {
                for (int i = 0; i < Options.infoList_Show.Count; i++)
                {
                    if (Options.infoList_Show[i].ConfigFile != string.Empty && Options.infoList_Show[i].ConfigFile.Length > 0)
                    {
                        return System.Environment.CurrentDirectory + "\\" + Options.infoList_Show[i].ConfigFile;
                    }
                }
                return Options.defaultConfigPath;
            }

        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 帮助
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            // The local help page is opened in iexplore.exe at anchor #11 when the file exists.
            // Otherwise the online page is opened through the system's default handler. Any start
            // failure is shown as a warning.
            string path = "file:\\\\\\" + System.Environment.CurrentDirectory + "\\Help\\converter.html#11";
            try
            {
                if (System.IO.File.Exists(System.Environment.CurrentDirectory + "\\Help\\converter.html"))
                {
                    System.Diagnostics.Process.Start("iexplore.exe", path);
                }
                else
                {
                    System.Diagnostics.Process.Start("http://docs.example/help/converter.html#11");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), this.FindResource("warning").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }

        }

        /// <summary>
        /// 导入配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user pick one *.config file; cancelling leaves config untouched.
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Title = this.FindResource("selectfile").ToString();
            fileDialog.Filter = "config|*.config";
            fileDialog.Multiselect = false;
            fileDialog.FileName = string.Empty;
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;
            fileDialog.DefaultExt = "zip";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            string filePath = fileDialog.FileName;
            // The current ID is kept so the imported values are stored where this config already
            // belongs when OK is pressed.
            string id = config.ID;
            config = Convert.Tasks.ConvertConfigUtil.Load(config, filePath);

            // loadStatus is a static status set by the Load call just made; 0 counts as success.
            // Any other value shows the failure message.
            if (Convert.Tasks.ConvertConfigUtil.loadStatus == 0)
            {
                config.ID = id;

                // Each tab control present is refreshed so it shows the imported values, including
                // the Special section.
                if (config_svl != null)
                {
                    config_svl.Refresh();
                    config_svl.RefreshSpecial();
                }
                if (config_svlx != null)
                {
                    config_svlx.Refresh();
                    config_svlx.RefreshSpecial();
                }
                MessageBox.Show(this.FindResource("importsuccess").ToString(), this.FindResource("prompt").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(this.FindResource("importfail").ToString(), this.FindResource("prompt").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }

        }

        /// <summary>
        /// 导出配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonExport_Click(object sender, RoutedEventArgs e)
        {
            // With no output formats there is nothing to export.
            if (allOutType == null || allOutType.Count < 1)
            {
                return;
            }

            // One save dialog is offered per format. Cancelling the svl dialog still leads on to
            // the svlx dialog, but a refused svl SaveConfig returns before svlx is offered.
            if (allOutType.Contains(".svl"))
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog()
                {
                    FileName = "User_svl.config",
                    DefaultExt = ".config",
                    Filter = "config|*.config"
                };

                string dir = Path.GetDirectoryName("d:\\");
                dialog.InitialDirectory = dir;

                Nullable<bool> result = dialog.ShowDialog();
                string exportText = dialog.FileName;

                if (result == true)
                {
                    // Overwrites the shared config, which this tab edits, with the tab's values. After
                    // exporting both formats, config holds the svlx values. Refused values are not
                    // exported.
                    if (config_svl.SaveConfig() == null)
                    {
                        return;
                    }
                    Convert.Tasks.ConvertConfigUtil.Save(config, exportText);
                    MessageBox.Show(this.FindResource("savesuccess").ToString(), this.FindResource("prompt").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
            }
            if (allOutType.Contains(".svlx"))
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog()
                {
                    FileName = "User_svlx.config",
                    DefaultExt = ".config",
                    Filter = "config|*.config"
                };

                string dir = Path.GetDirectoryName("d:\\");
                dialog.InitialDirectory = dir;
                Nullable<bool> result = dialog.ShowDialog();
                string exportText = dialog.FileName;

                if (result == true)
                {
                    if (config_svlx.SaveConfig() == null)
                    {
                        return;
                    }
                    Convert.Tasks.ConvertConfigUtil.Save(config, exportText);
                    MessageBox.Show(this.FindResource("savesuccess").ToString(), this.FindResource("prompt").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Finds the row's EliminateWin through the ComboBox's templated ContentPresenter. Type 0
        /// means file-based with comparison off and reset to 0; Type 1 turns both flags off; Type 2
        /// enables comparison and keeps the existing Comparison value. Any other Type is left
        /// unchanged.
        /// </summary>
        private void Tpye_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EliminateWin win = ((e.OriginalSource as ComboBox).TemplatedParent as ContentPresenter).Content as EliminateWin;
            if (win.Type == 0)
            {
                win.Comparison = 0;
                win.IsComparison = false;
                win.IsFile = true;
            }
            else if (win.Type == 1)
            {
                win.Comparison = 0;
                win.IsComparison = false;
                win.IsFile = false;
            }
            else if (win.Type == 2)
            {
                win.IsComparison = true;
                win.IsFile = false;
            }
        }
        /// <summary>
        /// Same lookup for a LODToleranceConfigWin row. Type 0 sets IsFile, Type 1 clears it, and
        /// other values change nothing.
        /// </summary>
        private void SpecialTpye_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LODToleranceConfigWin win = ((e.OriginalSource as ComboBox).TemplatedParent as ContentPresenter).Content as LODToleranceConfigWin;
            if (win.Type == 0)
            {
                win.IsFile = true;
            }
            else if (win.Type == 1)
            {
                win.IsFile = false;
            } 
        }

        /// <summary>
        /// SafeFileName holds only the file name without its directory, so Info receives just that
        /// name.
        /// </summary>
        private void buttonSpecialAddFile_Click(object sender, RoutedEventArgs e)
        {
            LODToleranceConfigWin win = ((e.OriginalSource as Button).TemplatedParent as ContentPresenter).Content as LODToleranceConfigWin;
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Title = this.FindResource("selectfile").ToString();
            fileDialog.Filter = Options.openFilter;
            fileDialog.Multiselect = false;
            fileDialog.FileName = string.Empty;
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;
            fileDialog.DefaultExt = "zip";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            win.Info =fileDialog.SafeFileName ;
        }

        /// <summary>
        /// Same dialog as above, but the chosen file name, without its directory, goes into the
        /// EliminateWin row's Value.
        /// </summary>
        private void buttonEliminateAddFile_Click(object sender, RoutedEventArgs e)
        {
            EliminateWin win = ((e.OriginalSource as Button).TemplatedParent as ContentPresenter).Content as EliminateWin;
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Title = this.FindResource("selectfile").ToString();
            fileDialog.Filter = Options.openFilter;
            fileDialog.Multiselect = false;
            fileDialog.FileName = string.Empty;
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;
            fileDialog.DefaultExt = "zip";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            win.Value = fileDialog.SafeFileName;
        }

        /// <summary>
        /// Escape closes without saving, the same as Cancel.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
    /// <summary>
    /// Pairs one output format's loaded config with the path it was read from. Instances are keyed
    /// by extension in configDic.
    /// </summary>
    class Configinfo
    {
        private string configPath;

        public string ConfigPath
        {
            get { return configPath; }
            set { configPath = value; }
        }
        private SView.Convert.Tasks.ConvertConfig config;

        public SView.Convert.Tasks.ConvertConfig Config
        {
            get { return config; }
            set { config = value; }
        }
    }
}
