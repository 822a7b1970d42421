/*
 * Edits one conversion configuration in a WPF dialog and writes it back to the place it came from.
 * Each constructor puts an ID on config that picks the source and the save target: the settings
 * file for "defaultConfig", a task's stored string for a task ID, or the caller's own object for
 * "tmpconfig". Window_Initialized loads the data, then updateControlStatus, refresh and
 * refreshSpecial copy it into the controls. While the dialog is open, the tree only switches tab
 * pages, and the slider, check boxes and lists mostly change the controls. SaveConfig reads every
 * control back into config and enforces the LOD count rule. OK and export both run it before they
 * write anything.
 */
using Microsoft.Win32;
using SView.Convert.Tasks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

namespace IxneVan
{
    using Convert = System.Convert;

    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Opened on Options.dbFilePath. The only use is on OK in task mode, where the task's
        /// serialized configuration is written under its ID.
        /// </summary>
        private DBManager dbManager;

        /// <summary>
        /// The object every control is loaded from and saved into. Its ID chooses the save target
        /// on OK. Window_Initialized, import and the default-mode load may replace it with whatever
        /// ConvertConfigUtil.Load returns.
        /// </summary>
        private ConvertConfig config;
        private ConvertConfigUtil xmldoc;
        /// <summary>
        /// Set only by the default constructor. Default mode loads this file in Window_Initialized
        /// and saves to it on OK, so both use the same path.
        /// </summary>
        private string configPath;

        /// <summary>
        /// Either ".svl" or ".svlx" drives which controls updateControlStatus enables, and
        /// SaveConfig copies it into config.OutputFormat. Task mode keeps this initializer until
        /// Window_Initialized reads the format from the task's configuration.
        /// </summary>
        private string OutputFormat = ".svlx";
        /// <summary>
        /// Set only in task mode. On OK it receives the same string that goes to the database.
        /// </summary>
        private ConvertTask settingTask;

        public ConfigWindow()
        {
            dbManager = new DBManager(Options.dbFilePath);
            config = new ConvertConfig();
            xmldoc = new ConvertConfigUtil();

            // Default mode: the marker makes Window_Initialized load configPath and makes OK save
            // back to it. If the file is missing, the fields a new ConvertConfig carries stay in
            // use.
            config.ID = "defaultConfig";
            configPath = LoadConfigFile();
            OutputFormat = Options.outputType;
            this.Title = FindResource("defaultconfig").ToString();//默认配置 
            InitializeComponent();
        }

        public ConfigWindow(ConvertTask task)
        {
            dbManager = new DBManager(Options.dbFilePath);
            config = new ConvertConfig();
            xmldoc = new ConvertConfigUtil();

            settingTask = task;

            // The task ID is also the database key that OK updates. It must not equal
            // "defaultConfig" or "tmpconfig", or Window_Initialized and OK would treat the task as
            // one of those modes.
            config.ID = task.ID;

            this.Title = task.Name + FindResource("convertconfig").ToString();//-转换配置

            InitializeComponent();
        }

        public ConfigWindow(ConvertConfig tmpConfig)
        {
            dbManager = new DBManager(Options.dbFilePath);

            xmldoc = new ConvertConfigUtil();

            config = tmpConfig;

            // The ID is overwritten so Window_Initialized loads nothing and OK saves nowhere.
            // After a successful OK the ID reads "changedcongifg"; Cancel or Esc leave it at
            // "tmpconfig".
            config.ID = "tmpconfig";

            this.Title = FindResource("strconfig").ToString();//配置
            OutputFormat = Options.outputType;
            InitializeComponent();
        }

        /// <summary>
        /// Raised from inside InitializeComponent, so every constructor sets config, settingTask,
        /// configPath and OutputFormat before calling it. The ID picks the source: "defaultConfig"
        /// loads the settings file, "tmpconfig" keeps the object the caller passed in, and any
        /// other ID is a task ID.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {

            if (config.ID == "defaultConfig")
            {
                // A missing settings file only raises a warning. The window still opens with the
                // values config already holds.
                if (File.Exists(configPath))
                {

                    config = ConvertConfigUtil.Load(config, configPath);
                }
                else
                {
                    MessageBox.Show(FindResource("noconfigfile").ToString(), FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);//没有初始文件，使用程序配置//警告
                }
            }
            else if (config.ID != "tmpconfig")
            {
                // A task with no stored string, whether null or empty, starts from the same
                // settings file that default mode uses.
                if (settingTask.StrConfig == null || settingTask.StrConfig == "")
                {
                    config = ConvertConfigUtil.Load(config, LoadConfigFile());
                    // The format is taken from the loaded configuration here because the task
                    // constructor leaves OutputFormat at its initializer.
                    OutputFormat = config.OutputFormat.ToString();
                }
                else
                {
                    config = ConvertConfigUtil.LoadFromString(config, settingTask.StrConfig);
                    OutputFormat = config.OutputFormat.ToString();
                }
            }

            // The log combo gets the .svl levels 2 and 3 before refresh selects the stored level.
            updateControlStatus();
            refresh();
            refreshSpecial();


            // The dialog always opens on the general node with the import page selected.
            itemGeneral.IsExpanded = true;
            itemImport.IsSelected = true;


            //加载PorpertyConfig
            Hyperlink hylink = new Hyperlink(new Run(FindResource("propertyconfig").ToString()));//转换属性配置
            textBlockProperty.Inlines.Add(hylink);
            // The handler is registered with handledEventsToo set to true, so it still runs after
            // the Hyperlink inside the TextBlock has marked the mouse-up as handled.
            textBlockProperty.AddHandler(TextBlock.MouseLeftButtonUpEvent, new MouseButtonEventHandler(textBlockProperty_MouseLeftButtonDown), true);

            //恢复默认
            Hyperlink hylink1 = new Hyperlink(new Run(FindResource("resetdefault").ToString()));//"恢复默认");
            textBlockReset.Inlines.Add(hylink1);
            textBlockReset.AddHandler(TextBlock.MouseLeftButtonUpEvent, new MouseButtonEventHandler(textBlockReset_MouseLeftButtonDown), true);
        }

        private void updateControlStatus()
        {
            // Only the two formats are handled. Any other value leaves every control in the state
            // the XAML gave it.
            switch (OutputFormat)
            {
                case ".svl":
                    {
                        this.checkBoxOnlyCurrent.IsEnabled = true;
                        this.radioButtonOutputMode2.IsEnabled = true;
                        this.comboBoxCompress.IsEnabled = true;
                        this.comboBoxMeshMerge.IsEnabled = true;
                        this.checkBoxOutputDebugInfo.IsEnabled = true;
                        this.checkBoxModelCompare.IsEnabled = true;
                        this.checkBoxPreView.IsEnabled = true;

                        // The geometry-property check box is shown only for .svlx, and the
                        // property-table link only for .svl, so exactly one of the two is visible.
                        checkBoxGeoProperty.Visibility = System.Windows.Visibility.Hidden;
                        textBlockProperty.Visibility = System.Windows.Visibility.Visible;

                        // The count guard adds the two extra log levels only once, even when this
                        // method runs more than once.
                        if (comboBoxOutputLog.Items.Count==2)
                        {
                            comboBoxOutputLog.Items.Add(comboBoxOutputLog.FindResource("senioruser"));
                            comboBoxOutputLog.Items.Add(comboBoxOutputLog.FindResource("developer"));
                        }

                        break;
                    }
                case ".svlx":
                    {
                        this.checkBoxOnlyCurrent.IsEnabled = true;
                        this.radioButtonOutputMode2.IsEnabled = false;
                        this.comboBoxCompress.IsEnabled = false;
                        this.comboBoxMeshMerge.IsEnabled = true;
                        this.checkBoxOutputDebugInfo.IsEnabled = false;
                        this.checkBoxModelCompare.IsEnabled = false;
                        this.checkBoxPreView.IsEnabled = false;

                        checkBoxGeoProperty.Visibility = System.Windows.Visibility.Visible;
                        textBlockProperty.Visibility = System.Windows.Visibility.Hidden;

                        if (comboBoxOutputLog.Items.Count == 4)
                        {
                            comboBoxOutputLog.Items.RemoveAt(2);
                            comboBoxOutputLog.Items.RemoveAt(3);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// 确认转换配置
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // A failed save keeps the dialog open and moves the tree to the special-tolerance
            // page, where the LOD count rule applies. Fields that SaveConfig wrote before it
            // failed remain in config.
            if (!SaveConfig())
            {
                itemGeneral.IsSelected = false;
                itemGeneral.IsExpanded = false;
                itemSpecial.IsSelected = true;
                itemFile.IsSelected = false;
                itemLOD.IsSelected = false;
                itemLog.IsSelected = false;

                return;
            }

            // The save target depends on the ID. "defaultConfig" goes to the settings file,
            // "tmpconfig" is only renamed so the caller can see OK happened, and any other ID is a
            // task that is stored in the database and on the task object.
            if (config.ID == "defaultConfig")
            {

                ConvertConfigUtil.Save(config, configPath);
            }
            else if (config.ID == "tmpconfig")
            {
                config.ID = "changedcongifg";
            }
            else
            {
                // The string is serialized once and used for both the database row and the task,
                // so the two always match.
                string StrConfig = ConvertConfigUtil.ToString(config);
                dbManager.UpdateConfig(config.ID, StrConfig);
                settingTask.StrConfig = StrConfig;//保存配置文件
            }
            this.Close();
        }

        /// <summary>
        /// Copies every control into config, in order, and returns false on the first invalid
        /// value. Because each field is written as soon as it is read, a false return leaves the
        /// earlier fields already changed. Check boxes go through Convert.ToBoolean, which turns an
        /// indeterminate (null) IsChecked into false.
        /// </summary>
        private Boolean SaveConfig()
        {
            config.BoundaryLine = Convert.ToBoolean(this.checkBoxBoundaryLine.IsChecked);
            config.HiddenObject = Convert.ToBoolean(this.checkBoxHiddenObject.IsChecked);
            config.SpaceSpot = Convert.ToBoolean(this.checkBoxSpaceSpot.IsChecked);
            config.SpaceLine = Convert.ToBoolean(this.checkBoxSpaceLine.IsChecked);
            config.CustomView = Convert.ToBoolean(this.checkBoxCustomView.IsChecked);
            config.ModelProperty = Convert.ToBoolean(this.checkBoxModelProperty.IsChecked);
            config.GeoProperty = Convert.ToBoolean(this.checkBoxGeoProperty.IsChecked);
            config.Cable = Convert.ToBoolean(this.checkBoxCable.IsChecked);
            config.CableSheath = Convert.ToBoolean(this.checkBoxCableSheath.IsChecked);
            config.Layer = Convert.ToBoolean(this.checkBoxLayer.IsChecked);
            config.PMI = Convert.ToBoolean(this.checkBoxPMI.IsChecked);
            config.Forcetess = Convert.ToBoolean(this.checkBoxForcetess.IsChecked);
            config.PreView = Convert.ToBoolean(this.checkBoxPreView.IsChecked);
            config.Snapshot = Convert.ToBoolean(this.checkBoxSnapshot.IsChecked);
            config.OnlyCurrent = Convert.ToBoolean(this.checkBoxOnlyCurrent.IsChecked);

            config.OutputFormat = OutputFormat;

            double tolerance;
            // A tolerance of 0 means "off". An unchecked box stores 0, and refresh reads 0 back as
            // unchecked. When the box is checked, Util.ReadTolerance must parse the text, or the
            // whole save is abandoned.
            if (Convert.ToBoolean(this.checkBoxLineTolerance.IsChecked))
            {
                if (!Util.ReadTolerance(this.textBoxLineTolerance, out tolerance))
                {
                    return false;
                }
                config.LineTolerance = tolerance;
            }
            else
            {
                config.LineTolerance = 0;
            }

            if (Convert.ToBoolean(this.checkBoxAngleTolerance.IsChecked))
            {
                if (!Util.ReadTolerance(this.textBoxAngleTolerance, out tolerance))
                {
                    return false;
                }
                config.AngleTolerance = tolerance;
            }
            else
            {
                config.AngleTolerance = 0;
            }

            // If neither radio button is checked, OutputMode keeps its previous value.
            if (Convert.ToBoolean(this.radioButtonOutputMode1.IsChecked))
            {
                config.OutputMode = 0;
            }
            else if (Convert.ToBoolean(this.radioButtonOutputMode2.IsChecked))
            {
                config.OutputMode = 1;
            }

            // Combo indexes are stored as they are. An empty selection would store -1.
            config.Compress = this.comboBoxCompress.SelectedIndex;
            config.Merge = this.comboBoxMerge.SelectedIndex;
            config.MeshMerge = this.comboBoxMeshMerge.SelectedIndex;
            config.OutputLog = this.comboBoxOutputLog.SelectedIndex;
            config.OutputDebugInfo = Convert.ToBoolean(this.checkBoxOutputDebugInfo.IsChecked);
            config.ModelCompare = Convert.ToBoolean(this.checkBoxModelCompare.IsChecked);
            config.CustomLOD = Convert.ToBoolean(this.checkBoxCustomLOD.IsChecked);

            // The global level list is rebuilt in ascending order 1 to 6, whatever order the boxes
            // were clicked in. With boxes 5 and 2 checked, the list is {2, 5}.
            config.DefaultTolerance.listLevel.Clear();
            if (checkBoxLOD1.IsChecked == true)
            {
                config.DefaultTolerance.listLevel.Add(1);
            }
            if (checkBoxLOD2.IsChecked == true)
            {
                config.DefaultTolerance.listLevel.Add(2);
            }
            if (checkBoxLOD3.IsChecked == true)
            {
                config.DefaultTolerance.listLevel.Add(3);
            }
            if (checkBoxLOD4.IsChecked == true)
            {
                config.DefaultTolerance.listLevel.Add(4);
            }
            if (checkBoxLOD5.IsChecked == true)
            {
                config.DefaultTolerance.listLevel.Add(5);
            }
            if (checkBoxLOD6.IsChecked == true)
            {
                config.DefaultTolerance.listLevel.Add(6);
            }



            //高级
            config.listEliminate.Clear();
            // Each eliminate row is copied into a new Eliminate. A null Value becomes an empty
            // string, so every stored entry has a string value.
            for (int i = 0; i < this.listViewEliminate.Items.Count; i++)
            {
                EliminateWin TemEliminate = this.listViewEliminate.Items[i] as EliminateWin;
                Eliminate eli = new Eliminate();
                eli.Type = TemEliminate.Type;
                eli.Comparison = TemEliminate.Comparison;
                eli.Value = TemEliminate.Value;
                if (eli.Value == null)
                {
                    eli.Value = "";
                }
                config.listEliminate.Add(eli);
            }


            // LOD count rule: a special row may use at most LODCount levels. Without custom LOD,
            // the limit is 1. With custom LOD, it is the number of global levels just collected.
            // For example, global boxes 1, 3 and 5 give a limit of 3, so a row with levels 1, 2, 3
            // and 4 is rejected. With custom LOD on and no global box checked, the limit is 0 and
            // any row with a level fails.
            int LODCount = 1;//LOD数量
            //自选LOD
            if (Convert.ToBoolean(this.checkBoxCustomLOD.IsChecked))
            {
                LODCount = config.DefaultTolerance.listLevel.Count;
            }

            // Special rows are rebuilt from the list view in display order, and each row's levels
            // are collected in ascending order. A null Info becomes an empty string.
            config.listSpecialTolerance.Clear();
            for (int i = 0; i < this.listViewSpecialTol.Items.Count; i++)
            {
                LODToleranceConfigWin TemLODToleranceConfigWin = this.listViewSpecialTol.Items[i] as LODToleranceConfigWin;
                LODToleranceConfig lod = new LODToleranceConfig();
                lod.Type = TemLODToleranceConfigWin.Type;
                lod.Info = TemLODToleranceConfigWin.Info;
                if (lod.Info == null)
                {
                    lod.Info = "";
                }
                if (TemLODToleranceConfigWin.Level1 == true)
                {
                    lod.listLevel.Add(1);
                }
                if (TemLODToleranceConfigWin.Level2 == true)
                {
                    lod.listLevel.Add(2);
                }
                if (TemLODToleranceConfigWin.Level3 == true)
                {
                    lod.listLevel.Add(3);
                }
                if (TemLODToleranceConfigWin.Level4 == true)
                {
                    lod.listLevel.Add(4);
                }
                if (TemLODToleranceConfigWin.Level5 == true)
                {
                    lod.listLevel.Add(5);
                }
                if (TemLODToleranceConfigWin.Level6 == true)
                {
                    lod.listLevel.Add(6);
                }

                // The warning appends the limit number to the resource text. Rows before the
                // failing one have already been added to config.listSpecialTolerance.
                if (lod.listLevel.Count > LODCount)//切换全局配置数量为多个->自定义LOD少于全局配置数量
                {
                    MessageBox.Show(FindResource("unreasonablelodcount").ToString() + LODCount, FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);//LOD数量不合理!->LOD数量小于等于
                    return false;
                }
                config.listSpecialTolerance.Add(lod);
            }

            return true;
        }


        /// <summary>
        /// After confirmation, config is reloaded from the settings file and both views are
        /// redrawn. Nothing reaches the file, database or task until OK.
        /// </summary>
        private void textBlockReset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MessageBoxResult.OK == MessageBox.Show(FindResource("setdefaultsure").ToString(), FindResource("prompt").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question))//您确认设置默认配置吗-提示
            {
                setDefault();
                refresh();
                refreshSpecial();
            }
        }


        private void textBlockProperty_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The path is built from the process's current directory, not the executable's folder.
            // The file opens in Notepad, and a failed launch shows the exception message.
            string PropertyTablePath = Environment.CurrentDirectory + "\\Converters\\SVL1.0\\CadConverter\\PropertyTable.cfg";
            try
            {
                Process.Start("notepad.exe", PropertyTablePath);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message.ToString(), FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);//警告
            }
        }

        /// <summary>
        /// Uses the same LoadConfigFile lookup as startup, so "default" means the settings file
        /// that default mode edits. If that file is missing, a warning is shown and config stays as
        /// it was.
        /// </summary>
        private void setDefault()
        {
            string SourceConfig = LoadConfigFile();
            if (File.Exists(SourceConfig))
            {
                ConvertConfig TmpConfig = new ConvertConfig();
                TmpConfig.ID = "";
                TmpConfig = ConvertConfigUtil.Load(TmpConfig, SourceConfig);
                // The reloaded settings are copied into config, which keeps its ID, so OK still
                // saves to the same destination and a caller's temporary config gets them.
                ConvertConfigUtil.LoadFromString(config, ConvertConfigUtil.ToString(TmpConfig));
            }
            else
            {
                MessageBox.Show(FindResource("noinitialconfig").ToString(), FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);//没有初始文件，设置默认失败//警告
            }
        }


        /// <summary>
        /// Resolves the settings file path. The first entry in Options.infoList_Show with a
        /// non-empty ConfigFile wins, joined to the current directory. For example, entries "" and
        /// "a.config" give CurrentDirectory\a.config. A null list, or a list where no entry names a
        /// file, gives Options.defaultConfigPath.
        /// </summary>
        private String LoadConfigFile()
        {
            if (Options.infoList_Show == null || Options.infoList_Show.Count < 0)
            {
                return Options.defaultConfigPath;
            }

            for (int i = 0; i < Options.infoList_Show.Count; i++)
            {
                if (Options.infoList_Show[i].ConfigFile != string.Empty && Options.infoList_Show[i].ConfigFile.Length > 0)
                {
                    return Environment.CurrentDirectory + "\\" + Options.infoList_Show[i].ConfigFile;
                }
            }

            return Options.defaultConfigPath;
        }

        /// <summary>
        /// 取消转换配置
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without running SaveConfig, so nothing is written to the settings file, the
            // database or the task.
            this.Close();
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            // The local help is opened as a file URL with the #11 anchor. The existence check uses
            // the plain path, because a path with the anchor would never match a file.
            string HelpPath = "file:\\\\\\" + Environment.CurrentDirectory + "\\Help\\converter.html#11";
            try
            {
                if (File.Exists(Environment.CurrentDirectory + "\\Help\\converter.html"))
                {
                    Process.Start("iexplore.exe", HelpPath);
                }
                else
                {
                    // Without the local help file, the online page is started through the shell,
                    // which opens the system's default handler for the address. Any launch failure
                    // shows the exception message.
                    Process.Start("http://help.example/help/converter.html#11");//在线帮助地址
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message.ToString(), FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);//警告
            }
        }

        #region 基本配置

        /// <summary>
        /// Copies config into the controls. It also changes config itself: in .svlx mode, a stored
        /// log level above 1 is lowered to 1.
        /// </summary>
        private void refresh()
        {
            this.checkBoxBoundaryLine.IsChecked = config.BoundaryLine;
            this.checkBoxHiddenObject.IsChecked = config.HiddenObject;
            this.checkBoxSpaceSpot.IsChecked = config.SpaceSpot;
            this.checkBoxSpaceLine.IsChecked = config.SpaceLine;
            this.checkBoxCustomView.IsChecked = config.CustomView;

            this.checkBoxCable.IsChecked = config.Cable;
            this.checkBoxCableSheath.IsChecked = config.CableSheath;
            this.checkBoxLayer.IsChecked = config.Layer;
            this.checkBoxPMI.IsChecked = config.PMI;
            this.checkBoxModelProperty.IsChecked = config.ModelProperty;
            this.checkBoxGeoProperty.IsChecked = config.GeoProperty;
            this.checkBoxForcetess.IsChecked = config.Forcetess;

            this.checkBoxPreView.IsChecked = config.PreView;
            this.checkBoxOnlyCurrent.IsChecked = config.OnlyCurrent;
            this.checkBoxSnapshot.IsChecked = config.Snapshot;

            //精度
            this.slider.Value = 10 - (config.LineTolerance - 0.5) * 10 / (10 - 0.5);

            // Setting slider.Value above can raise slider_ValueChanged, which rewrites both text
            // boxes and checks both boxes. These branches therefore run afterwards to restore the
            // stored values. The slider position is the inverse of that handler's line mapping: a
            // tolerance of 5.25 gives 10 - 4.75*10/9.5 = 5.
            if (config.LineTolerance != 0)
            {
                this.checkBoxLineTolerance.IsChecked = true;
                this.textBoxLineTolerance.Text = config.LineTolerance.ToString(CultureInfo.InvariantCulture);

            }
            else
            {
                this.checkBoxLineTolerance.IsChecked = false;
                this.textBoxLineTolerance.IsEnabled = false;
                this.textBoxLineTolerance.Text = config.LineTolerance.ToString(CultureInfo.InvariantCulture);
            }

            if (config.AngleTolerance != 0)
            {
                this.checkBoxAngleTolerance.IsChecked = true;
                this.textBoxAngleTolerance.Text = config.AngleTolerance.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                this.checkBoxAngleTolerance.IsChecked = false;
                this.textBoxAngleTolerance.IsEnabled = false;
                this.textBoxAngleTolerance.Text = config.AngleTolerance.ToString(CultureInfo.InvariantCulture);
            }
            // A stored mode other than 0 or 1 leaves both radio buttons as they were.
            switch (config.OutputMode)
            {
                case 0:
                    {
                        this.radioButtonOutputMode1.IsChecked = true;
                        break;
                    }
                case 1:
                    {
                        this.radioButtonOutputMode2.IsChecked = true;
                        break;
                    }
            }

            this.comboBoxCompress.SelectedIndex = config.Compress;
            this.comboBoxMerge.SelectedIndex = config.Merge;
            this.comboBoxMeshMerge.SelectedIndex = config.MeshMerge;

            // The .svlx combo holds only two log levels after updateControlStatus, so the index is
            // lowered to 1 before selection to keep it inside that list.
            if (OutputFormat == ".svlx" && config.OutputLog > 1)
                config.OutputLog = 1;

            this.comboBoxOutputLog.SelectedIndex = config.OutputLog;
            this.checkBoxOutputDebugInfo.IsChecked = config.OutputDebugInfo;

            this.checkBoxModelCompare.IsChecked = config.ModelCompare;
            this.checkBoxCustomLOD.IsChecked = config.CustomLOD;

            // Custom LOD and the slider/tolerance controls exclude each other. Here, unlike in the
            // click handler, each tolerance text box is enabled only if its own box is checked.
            if (config.CustomLOD == true)
            {
                this.slider.IsEnabled = false;
                this.checkBoxLineTolerance.IsEnabled = false;
                this.checkBoxAngleTolerance.IsEnabled = false;
                this.textBoxLineTolerance.IsEnabled = false;
                this.textBoxAngleTolerance.IsEnabled = false;

                this.checkBoxLOD1.IsEnabled = true;
                this.checkBoxLOD2.IsEnabled = true;
                this.checkBoxLOD3.IsEnabled = true;
                this.checkBoxLOD4.IsEnabled = true;
                this.checkBoxLOD5.IsEnabled = true;
                this.checkBoxLOD6.IsEnabled = true;
            }
            else
            {
                this.slider.IsEnabled = true;
                this.checkBoxLineTolerance.IsEnabled = true;
                this.checkBoxAngleTolerance.IsEnabled = true;
                this.textBoxLineTolerance.IsEnabled = this.checkBoxLineTolerance.IsChecked == true;
                this.textBoxAngleTolerance.IsEnabled = this.checkBoxAngleTolerance.IsChecked == true;

                this.checkBoxLOD1.IsEnabled = false;
                this.checkBoxLOD2.IsEnabled = false;
                this.checkBoxLOD3.IsEnabled = false;
                this.checkBoxLOD4.IsEnabled = false;
                this.checkBoxLOD5.IsEnabled = false;
                this.checkBoxLOD6.IsEnabled = false;
            }

            int Level;
            // All six boxes are cleared first, so levels left over from an earlier refresh don't
            // remain checked. Stored levels outside 1 to 6 are ignored, and duplicates just check
            // the same box twice.
            checkBoxLOD1.IsChecked = checkBoxLOD2.IsChecked = checkBoxLOD3.IsChecked = checkBoxLOD4.IsChecked = checkBoxLOD5.IsChecked = checkBoxLOD6.IsChecked = false;
            for (int i = 0; i < config.DefaultTolerance.listLevel.Count; i++)
            {
                Level = config.DefaultTolerance.listLevel[i];
                switch (Level)
                {
                    case 1:
                        checkBoxLOD1.IsChecked = true;
                        break;
                    case 2:
                        checkBoxLOD2.IsChecked = true;
                        break;
                    case 3:
                        checkBoxLOD3.IsChecked = true;
                        break;
                    case 4:
                        checkBoxLOD4.IsChecked = true;
                        break;
                    case 5:
                        checkBoxLOD5.IsChecked = true;
                        break;
                    case 6:
                        checkBoxLOD6.IsChecked = true;
                        break;
                }
            }
        }


        /// <summary>
        /// Both lists are cleared before rebuilding, so calling this again after a reset or import
        /// replaces the rows instead of adding to them.
        /// </summary>
        private void refreshSpecial()
        {
            this.listViewSpecialTol.Items.Clear();
            this.listViewEliminate.Items.Clear();

            for (int i = 0; i < config.listSpecialTolerance.Count; i++)
            {
                LODToleranceConfigWin TemLODTolCon = new LODToleranceConfigWin();
                TemLODTolCon.Type = config.listSpecialTolerance[i].Type;
                TemLODTolCon.Info = config.listSpecialTolerance[i].Info;

                // Each stored level sets the matching flag, in any order. Levels outside 1 to 6
                // set nothing.
                for (int j = 0; j < config.listSpecialTolerance[i].listLevel.Count; j++)
                {
                    if (config.listSpecialTolerance[i].listLevel[j] == 1)
                    {
                        TemLODTolCon.Level1 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 2)
                    {
                        TemLODTolCon.Level2 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 3)
                    {
                        TemLODTolCon.Level3 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 4)
                    {
                        TemLODTolCon.Level4 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 5)
                    {
                        TemLODTolCon.Level5 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 6)
                    {
                        TemLODTolCon.Level6 = true;
                    }
                }

                this.listViewSpecialTol.Items.Add(TemLODTolCon);
            }

            for (int i = 0; i < config.listEliminate.Count; i++)
            {
                EliminateWin TemEliminate = new EliminateWin();
                TemEliminate.Type = config.listEliminate[i].Type;
                TemEliminate.Comparison = config.listEliminate[i].Comparison;
                TemEliminate.Value = config.listEliminate[i].Value;

                this.listViewEliminate.Items.Add(TemEliminate);
            }
        }

        /// <summary>
        /// Only enable states change here; config is not touched until SaveConfig reads the boxes.
        /// Turning custom LOD off enables both tolerance text boxes, whatever their check boxes
        /// show.
        /// </summary>
        private void checkBoxCustomLOD_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToBoolean(this.checkBoxCustomLOD.IsChecked))
            {
                this.slider.IsEnabled = false;
                this.checkBoxLineTolerance.IsEnabled = false;
                this.checkBoxAngleTolerance.IsEnabled = false;
                this.textBoxLineTolerance.IsEnabled = false;
                this.textBoxAngleTolerance.IsEnabled = false;

                this.checkBoxLOD1.IsEnabled = true;
                this.checkBoxLOD2.IsEnabled = true;
                this.checkBoxLOD3.IsEnabled = true;
                this.checkBoxLOD4.IsEnabled = true;
                this.checkBoxLOD5.IsEnabled = true;
                this.checkBoxLOD6.IsEnabled = true;
            }
            else
            {
                this.slider.IsEnabled = true;

                this.checkBoxLineTolerance.IsEnabled = true;
                this.checkBoxAngleTolerance.IsEnabled = true;
                this.textBoxLineTolerance.IsEnabled = true;
                this.textBoxAngleTolerance.IsEnabled = true;

                this.checkBoxLOD1.IsEnabled = false;
                this.checkBoxLOD2.IsEnabled = false;
                this.checkBoxLOD3.IsEnabled = false;
                this.checkBoxLOD4.IsEnabled = false;
                this.checkBoxLOD5.IsEnabled = false;
                this.checkBoxLOD6.IsEnabled = false;
            }
        }

        private void checkBoxLineTolerance_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToBoolean(this.checkBoxLineTolerance.IsChecked))
            {
                this.textBoxLineTolerance.IsEnabled = true;
            }
            else
            {
                this.textBoxLineTolerance.IsEnabled = false;
                // Unchecking clears the value at once, both in config and in the text, matching
                // the 0-means-off rule used by SaveConfig and refresh.
                config.LineTolerance = 0;
                this.textBoxLineTolerance.Text = "0";
            }
        }

        private void checkBoxAngleTolerance_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToBoolean(this.checkBoxAngleTolerance.IsChecked))
            {
                this.textBoxAngleTolerance.IsEnabled = true;
            }
            else
            {
                // Same 0-means-off rule as the line tolerance box.
                this.textBoxAngleTolerance.IsEnabled = false;
                config.AngleTolerance = 0;
                this.textBoxAngleTolerance.Text = "0";
            }
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double[] AngleValue = new double[] { 10.00, 12.00, 15.00, 18.00, 20.00, 30.00, 36.00, 45.00, 60.00 };
            // The slider maps linearly onto 10..60 degrees: 10 at Value 10 ("High") and 60 at
            // Value 0. The result is then snapped to the nearest entry in AngleValue. A tie goes
            // to the larger entry, because only a strictly closer lower entry is taken. Example:
            // Value 5 gives 35; the first entry at or above 35 is 36, which is 1 away, while 30 is
            // 5 away, so the result is 36.
            double temAngle = 10 + 50 * (10 - slider.Value) / 10;
            for (int i = 0; i < AngleValue.Length; i++)
            {
                if (temAngle <= AngleValue[i])
                {
                    if (i == 0)
                    {
                        temAngle = AngleValue[i];
                        break;
                    }
                    else if (AngleValue[i] - temAngle > temAngle - AngleValue[i - 1])
                    {
                        temAngle = AngleValue[i - 1];
                        break;
                    }
                    temAngle = AngleValue[i];
                    break;
                }
            }
            // The line tolerance maps linearly from 0.5 at Value 10 to 10 at Value 0. Value 5
            // gives 0.5 + 9.5*5/10 = 5.250. It is formatted with three decimals and the invariant
            // culture, so the separator is the "." that the key filter allows.
            this.textBoxLineTolerance.Text = (0.5 + (10 - 0.5) * (10 - slider.Value) / 10).ToString("F3", CultureInfo.InvariantCulture);
            this.textBoxAngleTolerance.Text = temAngle.ToString("F0");
            // Moving the slider turns both tolerances on, so SaveConfig will read the values just
            // written.
            this.checkBoxLineTolerance.IsChecked = true;
            this.checkBoxAngleTolerance.IsChecked = true;
            this.textBoxLineTolerance.IsEnabled = true;
            this.textBoxAngleTolerance.IsEnabled = true;
        }

        private void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Title = FindResource("selectfile").ToString();//选择文件夹//选择文件
            openFileDialog1.Filter = "config|*.config";
            openFileDialog1.Multiselect = false;
            openFileDialog1.FileName = string.Empty;
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.DefaultExt = "zip";

            // Cancelling the dialog leaves config and the controls unchanged.
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            string FileFullName = openFileDialog1.FileName;
            // The loaded file brings its own data, so the current ID is kept aside and put back.
            // That way OK still writes to the same file, database row or caller marker.
            string ConfigID = config.ID;
            config = ConvertConfigUtil.Load(config, FileFullName);
            // Success is read from the static ConvertConfigUtil.loadStatus after the call. A
            // nonzero status returns before the ID is restored and before the controls are
            // refreshed.
            if (ConvertConfigUtil.loadStatus != 0)
            {
                MessageBox.Show(FindResource("importfail").ToString(), FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);//导入失败,导入信息:-提示
                return;
            }
            config.ID = ConfigID;
            refresh();
            refreshSpecial();
            MessageBox.Show(FindResource("importsuccess").ToString(), FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);//导入成功-提示
        }

        private void buttonExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = "User.config";//默认文件名
            dlg.DefaultExt = ".config";//默认文件后缀
            dlg.Filter = "config|*.config";//文件后缀列表
            string initpath = System.IO.Path.GetDirectoryName(@"d:\");
            dlg.InitialDirectory = initpath;
            Nullable<bool> result = dlg.ShowDialog();//显示保存文件对话框
            string Path = dlg.FileName;//获取用户选择导出位置的文件夹            

            // Validation runs only after a path is chosen. SaveConfig also updates this window's
            // config, so a later OK saves the same values that were exported.
            if (result == true)
            {
                if (!SaveConfig())
                {
                    return;
                }
                ConvertConfigUtil.Save(config, Path);
                MessageBox.Show(FindResource("savesuccess").ToString(), FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);//保存成功-提示
            }
        }

        #endregion

        #region 字段限制

        /// <summary>
        /// Esc closes the window like Cancel, with no save.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Lets through only digits from either key row, a single decimal point and Tab, and marks
        /// every other key as handled. A second point is refused by checking the current text. For
        /// example, with "1.5" typed, another "." is dropped.
        /// </summary>
        private void textBoxLineTolerance_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textLin = sender as TextBox;
            //数字键0-9
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                if (textLin.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
            }
            //数字键0-9
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.OemPeriod)
            {
                // Main-row digits and the period pass only when the modifier state is not exactly
                // Shift.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    if (textLin.Text.Contains(".") && e.Key == Key.OemPeriod)
                    {
                        e.Handled = true;
                        return;
                    }
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        private void textBoxLineTolerance_CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every command that reaches this binding is reported unavailable and marked handled,
            // so it is not routed any further.
            e.CanExecute = false;//取消所有命令
            e.Handled = true;
        }

        private void textBoxAngleTolerance_CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;//取消所有命令
            e.Handled = true;
        }

        /// <summary>
        /// Applies the same key rules as the line tolerance box: digits, one decimal point and Tab
        /// only.
        /// </summary>
        private void textBoxAngleTolerance_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textLin = sender as TextBox;

            //数字键0-9
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                if (textLin.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
            }
            //数字键0-9
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.OemPeriod)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    if (textLin.Text.Contains(".") && e.Key == Key.OemPeriod)
                    {
                        e.Handled = true;
                        return;
                    }
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        #endregion

        #region 高级配置

        /// <summary>
        /// The general node only redirects. It shows the basic tab, collapses the senior node,
        /// drops its own selection and selects the child that matches the page already visible.
        /// Index 1 selects precision; any other index selects import.
        /// </summary>
        private void itemGeneral_Selected(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 0;

            this.itemGeneral.IsExpanded = true;
            this.itemSenior.IsExpanded = false;
            this.itemGeneral.IsSelected = false;
            switch (tabControlBasic.SelectedIndex)
            {
                case 0:
                    {
                        this.itemImport.IsSelected = true;
                        break;
                    }
                case 1:
                    {
                        this.itemPrecision.IsSelected = true;
                        break;
                    }
                default:
                    {
                        this.itemImport.IsSelected = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Same redirect for the senior node: inner tab 0 to 3 selects LOD, special, file or log,
        /// and any other index falls back to LOD.
        /// </summary>
        private void itemSenior_Selected(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 1;

            this.itemSenior.IsExpanded = true;
            this.itemGeneral.IsExpanded = false;
            this.itemSenior.IsSelected = false;
            switch (tabControlSenior.SelectedIndex)
            {
                case 0:
                    {
                        this.itemLOD.IsSelected = true;
                        break;
                    }
                case 1:
                    {
                        this.itemSpecial.IsSelected = true;
                        break;
                    }
                case 2:
                    {
                        this.itemFile.IsSelected = true;
                        break;
                    }
                case 3:
                    {
                        this.itemLog.IsSelected = true;
                        break;
                    }
                default:
                    {
                        this.itemLOD.IsSelected = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Each child node sets both tab controls and clears its siblings' selection, so only one
        /// child stays highlighted.
        /// </summary>
        private void itemImport_Selected(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 0;
            this.tabControlBasic.SelectedIndex = 0;
            this.itemPrecision.IsSelected = false;
        }

        private void itemPrecision_Selected(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 0;
            this.tabControlBasic.SelectedIndex = 1;
            this.itemImport.IsSelected = false;
        }

        /// <summary>
        /// Senior tab indexes used here and below: 0 is LOD, 1 is special, 2 is file and 3 is log.
        /// </summary>
        private void itemLOD_Selected(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 1;
            this.tabControlSenior.SelectedIndex = 0;
            this.itemFile.IsSelected = false;
            this.itemSpecial.IsSelected = false;
            this.itemLog.IsSelected = false;
        }

        private void itemSpecial_Selected(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 1;
            this.tabControlSenior.SelectedIndex = 1;
            this.itemFile.IsSelected = false;
            this.itemLOD.IsSelected = false;
            this.itemLog.IsSelected = false;
        }

        private void itemFile_Selected(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 1;
            this.tabControlSenior.SelectedIndex = 2;
            this.itemLOD.IsSelected = false;
            this.itemSpecial.IsSelected = false;
            this.itemLog.IsSelected = false;
        }

        private void itemLog_Selected(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 1;
            this.tabControlSenior.SelectedIndex = 3;
            this.itemFile.IsSelected = false;
            this.itemLOD.IsSelected = false;
            this.itemSpecial.IsSelected = false;
        }

        //检查特殊模型LOD数量
        private Boolean checkSpecial()
        {
            // Checks the rule only while the special page is visible, and passes otherwise. The
            // limit comes from config's stored global levels, not from the boxes currently on
            // screen. On failure, the other tree items are deselected so the special page stays in
            // view.
            if ((this.tabControl.SelectedIndex == 1) && (this.tabControlSenior.SelectedIndex == 1))
            {
                int LODCount = 1;
                //自选LOD
                if (Convert.ToBoolean(this.checkBoxCustomLOD.IsChecked))
                {
                    LODCount = config.DefaultTolerance.listLevel.Count;
                }
                for (int i = 0; i < this.listViewSpecialTol.Items.Count; i++)
                {
                    LODToleranceConfigWin lod = this.listViewSpecialTol.Items[i] as LODToleranceConfigWin;
                    int Count = 0;
                    if (lod.Level1 == true)
                    {
                        Count++;
                    }
                    if (lod.Level2 == true)
                    {
                        Count++;
                    }
                    if (lod.Level3 == true)
                    {
                        Count++;
                    }
                    if (lod.Level4 == true)
                    {
                        Count++;
                    }
                    if (lod.Level5 == true)
                    {
                        Count++;
                    }
                    if (lod.Level6 == true)
                    {
                        Count++;
                    }

                    // Applies the same per-row limit as SaveConfig: a row may not use more levels
                    // than LODCount.
                    if (Count > LODCount)//切换全局配置数量为多个->自定义LOD少于全局配置数量
                    {
                        this.itemGeneral.IsSelected = false;
                        this.itemGeneral.IsExpanded = false;
                        this.itemFile.IsSelected = false;
                        this.itemLOD.IsSelected = false;
                        this.itemLog.IsSelected = false;
                        MessageBox.Show(FindResource("unreasonablelodcount").ToString() + LODCount, FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);//LOD数量不合理!->LOD数量小于等于
                        return false;
                    }
                }
            }
            return true;
        }

        private void buttonLODList_Click(object sender, RoutedEventArgs e)
        {
            // Opens the tolerance level list as a modal child window owned by this one, with no
            // taskbar entry, passing it config.listToleranceLevel.
            var winLODList = new LODList(config.listToleranceLevel);
            winLODList.ShowInTaskbar = false;
            winLODList.Owner = this;
            winLODList.ShowDialog();
        }

        private void buttonAddSpecial_Click(object sender, RoutedEventArgs e)
        {
            // A new blank row is added to the list. It reaches config only when SaveConfig runs.
            LODToleranceConfigWin temLOD = new LODToleranceConfigWin();
            this.listViewSpecialTol.Items.Add(temLOD);
        }

        private void buttonDeleteSpecial_Click(object sender, RoutedEventArgs e)
        {
            // After confirmation, only the first selected row is removed. With no selection, a
            // warning is shown and nothing is removed.
            if (this.listViewSpecialTol.SelectedItems.Count > 0)
            {
                if (MessageBoxResult.OK == MessageBox.Show(FindResource("deletespecialsure").ToString(), FindResource("prompt").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question))
                {
                    LODToleranceConfigWin temLODToleranceConfigWin = this.listViewSpecialTol.SelectedItems[0] as LODToleranceConfigWin;
                    this.listViewSpecialTol.Items.Remove(temLODToleranceConfigWin);
                }
            }
            else
            {
                MessageBox.Show(FindResource("selectedspecial").ToString(), FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);//请选择需要操作的项//警告
            }
        }

        private void buttonAddEliminate_Click(object sender, RoutedEventArgs e)
        {
            EliminateWin EliWin = new EliminateWin();
            this.listViewEliminate.Items.Add(EliWin);
        }

        private void buttonDeleteEliminate_Click(object sender, RoutedEventArgs e)
        {
            // Same rule as deleting a special row: only the first selected entry is removed, and
            // only after confirmation.
            if (this.listViewEliminate.SelectedItems.Count > 0)
            {
                if (MessageBoxResult.OK == MessageBox.Show(FindResource("deletespecialsure").ToString(), FindResource("prompt").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question))
                {
                    EliminateWin TemEliminate = this.listViewEliminate.SelectedItems[0] as EliminateWin;
                    this.listViewEliminate.Items.Remove(TemEliminate);
                }
            }
            else
            {
                MessageBox.Show(FindResource("selectedspecial").ToString(), FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);//请选择需要操作的项
            }
        }

        private void Tpye_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The changed ComboBox sits inside a row template, so the row's EliminateWin is
            // reached through the template's ContentPresenter.
            EliminateWin el = ((e.OriginalSource as ComboBox).TemplatedParent as ContentPresenter).Content as EliminateWin;
            // An STL filter fixes the comparison to Less, locks it and switches the value to a
            // file pick. A triangle filter also fixes Less but keeps a typed value. A size filter
            // unlocks the comparison. Any other type leaves the row unchanged.
            if (el.Type == (int)FilterType.nStl)
            {
                el.Comparison = (int)Comparison.Less;
                el.IsComparison = false;
                el.IsFile = true;
            }
            else if (el.Type == (int)FilterType.nBrepTriangles)
            {
                el.Comparison = (int)Comparison.Less;
                el.IsComparison = false;
                el.IsFile = false;
            }
            else if (el.Type == (int)FilterType.nSize)
            {
                el.IsComparison = true;
                el.IsFile = false;
            }
        }

        private void SpecialTpye_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LODToleranceConfigWin el = ((e.OriginalSource as ComboBox).TemplatedParent as ContentPresenter).Content as LODToleranceConfigWin;
            // Only the STL type turns on the row's file pick, and the triangle type turns it off.
            // Other types leave IsFile as it is.
            if (el.Type == (int)FilterType.nStl)
            {
                el.IsFile = true;
            }
            else if (el.Type == (int)FilterType.nBrepTriangles)
            {
                el.IsFile = false;
            }
        }

        private void buttonSpecialAddFile_Click(object sender, RoutedEventArgs e)
        {
            LODToleranceConfigWin el = ((e.OriginalSource as Button).TemplatedParent as ContentPresenter).Content as LODToleranceConfigWin;
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Title = FindResource("selectfile").ToString();//选择文件夹//选择文件
            openFileDialog1.Filter = Options.openFilter;
            openFileDialog1.Multiselect = false;
            openFileDialog1.FileName = string.Empty;
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.DefaultExt = "zip";

            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            // Only the file name without its directory is stored in the row's Info.
            string FileName = openFileDialog1.SafeFileName;

            el.Info = FileName;
        }

        private void buttonEliminateAddFile_Click(object sender, RoutedEventArgs e)
        {
            EliminateWin el = ((e.OriginalSource as Button).TemplatedParent as ContentPresenter).Content as EliminateWin;
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Title = FindResource("selectfile").ToString();//选择文件夹//选择文件
            openFileDialog1.Filter = Options.openFilter;
            openFileDialog1.Multiselect = false;
            openFileDialog1.FileName = string.Empty;
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.DefaultExt = "zip";

            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            // As with special rows, only the bare file name is stored, here in the row's Value.
            string FileName = openFileDialog1.SafeFileName;

            el.Value = FileName;
        }

        #endregion
    }
}
