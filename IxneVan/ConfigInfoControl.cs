/*
 * Shows a conversion configuration (ConvertConfig) as check boxes, a tolerance slider, combo boxes
 * and two list views, and writes the user's edits back into it. The constructor either keeps a
 * supplied config or picks a config file path from the recent list. On Initialized, a missing
 * config is loaded from that path or left at defaults, the controls are adjusted for the output
 * format (.svl or .svlx), and then Refresh and RefreshSpecial copy the config into the UI.
 * SaveConfig does the reverse and returns null when tolerance text or a special-LOD row is
 * rejected; SaveConvertConfig and ExportConvertConfig call it before writing, and
 * ImportConvertConfig reloads the config and runs both refreshes again. The tree-view Selected
 * handlers keep the tree items and the two levels of tab pages in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Globalization;

using SView.Convert.Tasks;

namespace IxneVan
{
    /// <summary>
    /// ConfigInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigInfoControl : UserControl
    {
        /// <summary>
        /// Owner window for the modal LODList dialog opened by buttonLODList_Click.
        /// </summary>
        public Window parent;
        /// <summary>
        /// Shared state of the control: Refresh and RefreshSpecial read it, SaveConfig and
        /// ImportConvertConfig replace its contents, and the tolerance check-box handlers zero
        /// fields on it directly.
        /// </summary>
        private SView.Convert.Tasks.ConvertConfig config;
        /// <summary>
        /// Set only when no config is passed to the constructor; UserControl_Initialized loads from
        /// it.
        /// </summary>
        private string configPath;
        /// <summary>
        /// Overwritten by the constructor. It picks the branch in UpdateControlStatus, caps the log
        /// level in Refresh and is copied into config.OutputFormat by SaveConfig.
        /// </summary>
        private string OutputFormat = ".svlx";
        
        /// <summary>
        /// A non-null config is kept as given and no path is resolved; otherwise only the path is
        /// found here and loading waits for Initialized. The fields are assigned before
        /// InitializeComponent, so they are in place for anything that runs while the XAML loads.
        /// </summary>
        public ConfigInfoControl(Window parent, string outputType, ConvertConfig config)
        {
            this.parent = parent;
            if (config != null)
            {
                this.config = config;
            }
            else
            {
                configPath = LoadConfigFile();
            }
            OutputFormat = outputType;
            InitializeComponent();
        }

        /// <summary>
        /// Ensures config is non-null before any control reads it, then fills the UI and opens the
        /// tree on the Import page.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // 0 初始化配置
            if (config == null)
            {
                // Starts from defaults so the control still has a full config when the file is
                // missing or only partly sets values.
                config = new ConvertConfig();
                if (System.IO.File.Exists(this.configPath))
                {
                    // Load is given the default instance and its return value replaces config.
                    config = ConvertConfigUtil.Load(config, this.configPath);
                }
                else
                {

                    // With no file, the user is warned and config keeps its defaults.
                    string str = FindResource("noconfigfile").ToString();
                    MessageBox.Show(str, FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            // UpdateControlStatus comes first, so the log combo holds the .svl levels 2 and 3 when
            // Refresh selects the stored level.
            UpdateControlStatus();
            this.Refresh();
            this.RefreshSpecial();

            // Selecting itemImport runs itemImport_Selected, which shows basic tab page 0.
            itemGeneral.IsExpanded = true;
            itemImport.IsSelected = true;            

            // The property-table link text comes from a localized resource.
            Hyperlink hyperlink = new Hyperlink(new Run(FindResource("propertyconfig").ToString()));
            textBlockProperty.Inlines.Add(hyperlink);
            // Registered with handledEventsToo set to true, so the handler runs on mouse-button-up
            // even after the Hyperlink has marked the event handled.
            textBlockProperty.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(textBlockProperty_MouseLeftButtonDown), true);
        }

        //加载上次的配置文件
        private string LoadConfigFile()
        {
            // 获取最近速览列表
            var infolist = Options.infoList_Show;
            // With no recent entries, the default path is used.
            if (infolist == null || infolist.Count < 1)
            {
 
                return Options.defaultConfigPath;
            }

            // 获取转换配置文件
            for (int index = 0; index < infolist.Count; index++)
            {
                // Entries with an empty ConfigFile are skipped; the first entry that has one wins.
                if (infolist[index].ConfigFile == string.Empty ||
                    infolist[index].ConfigFile.Length <= 0)
                {
                    continue;
                }

                // The stored name is treated as relative to the current directory: "a.config"
                // becomes "<current directory>\a.config".
                return System.Environment.CurrentDirectory + "\\" + infolist[index].ConfigFile;
            }

            // Reached when every entry has an empty ConfigFile.
            return Options.defaultConfigPath;
        }

        // 根据输出格式不同，显示的控件状态也不同
        private void UpdateControlStatus()
        {

            // Any format other than .svl or .svlx leaves the controls as the XAML built them.
            switch (OutputFormat)
            {
                // .svl enables every option, hides the geometry-property box and shows the
                // property-table link.
                case ".svl":
                    checkBoxOnlyCurrent.IsEnabled = true;
                    radioButtonOutputMode2.IsEnabled = true;
                    comboBoxCompress.IsEnabled = true;
                    comboBoxMeshMerge.IsEnabled = true;
                    checkBoxOutputDebugInfo.IsEnabled = true;
                    checkBoxModelCompare.IsEnabled = true;
                    checkBoxPreView.IsEnabled = true;
                    checkBoxGeoProperty.Visibility = Visibility.Collapsed;
                    textBlockProperty.Visibility = Visibility.Visible;

                    // 初始化第3个/第4个日志选项（开发者问题/开发者文档）
                    if (2 == comboBoxOutputLog.Items.Count)
                    {
                        comboBoxOutputLog.Items.Add(comboBoxOutputLog.FindResource("senioruser"));
                        comboBoxOutputLog.Items.Add(comboBoxOutputLog.FindResource("developer"));
                    }
                    break;

                // .svlx disables output mode 2, compression, debug info, model compare and
                // preview, and swaps the property-table link for the geometry-property check box.
                case ".svlx":
                    checkBoxOnlyCurrent.IsEnabled = true;
                    radioButtonOutputMode2.IsEnabled = false;
                    comboBoxCompress.IsEnabled = false;
                    comboBoxMeshMerge.IsEnabled = true;
                    checkBoxOutputDebugInfo.IsEnabled = false;
                    checkBoxModelCompare.IsEnabled = false;
                    checkBoxPreView.IsEnabled = false;
                    checkBoxGeoProperty.Visibility = Visibility.Visible;
                    textBlockProperty.Visibility = Visibility.Collapsed;

                    // 去掉日志选项中开发者问题/开发者文档选项
                    if (4 == comboBoxOutputLog.Items.Count)
                    {
                        comboBoxOutputLog.Items.RemoveAt(3);
                        comboBoxOutputLog.Items.RemoveAt(2);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 刷新ConfigInfoControl
        /// </summary>
        public void Refresh()
        {
            // 1 大类转换参数
            // 勾选项
            checkBoxBoundaryLine.IsChecked = System.Convert.ToBoolean(config.BoundaryLine);
            // Each flag maps to one check box; SaveConfig reads them back in the same pairing.
            checkBoxHiddenObject.IsChecked = System.Convert.ToBoolean(config.HiddenObject);
            checkBoxSpaceSpot.IsChecked = System.Convert.ToBoolean(config.SpaceSpot);
            checkBoxSpaceLine.IsChecked = System.Convert.ToBoolean(config.SpaceLine);
            checkBoxCustomView.IsChecked = System.Convert.ToBoolean(config.CustomView);
            checkBoxModelProperty.IsChecked = System.Convert.ToBoolean(config.ModelProperty);
            checkBoxGeoProperty.IsChecked = System.Convert.ToBoolean(config.GeoProperty);
            checkBoxCable.IsChecked = System.Convert.ToBoolean(config.Cable);
            checkBoxCableSheath.IsChecked = System.Convert.ToBoolean(config.CableSheath);
            checkBoxLayer.IsChecked = System.Convert.ToBoolean(config.Layer);
            checkBoxPMI.IsChecked = System.Convert.ToBoolean(config.PMI);
            checkBoxForcetess.IsChecked = System.Convert.ToBoolean(config.Forcetess);
            checkBoxPreView.IsChecked = System.Convert.ToBoolean(config.PreView);
            checkBoxOnlyCurrent.IsChecked = System.Convert.ToBoolean(config.OnlyCurrent);
            checkBoxSnapshot.IsChecked = System.Convert.ToBoolean(config.Snapshot);
            checkBoxHiddenInstance.IsChecked = System.Convert.ToBoolean(config.HiddenInstance);

            // 滑动条
            slider.Value = 10 - (config.LineTolerance - 0.5) * 10.0 / 9.5;

            // 线性公差、角度公差
            if (config.LineTolerance != 0)
            {
                // The slider value set just above maps tolerance 0.5 to 10 and 10 to 0: for
                // LineTolerance 2.4 it is 10 - 1.9*10/9.5 = 8. A change of value runs
                // slider_ValueChanged, which rewrites both text boxes and ticks both boxes, so the
                // tolerance fields are set after the slider to undo that.
                checkBoxLineTolerance.IsChecked = true;
                textBoxLineTolerance.Text = config.LineTolerance.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // A tolerance of 0 means the option is off: the box is unticked, its text box
                // disabled and "0" shown.
                checkBoxLineTolerance.IsChecked = false;
                textBoxLineTolerance.IsEnabled = false;
                textBoxLineTolerance.Text = config.LineTolerance.ToString(CultureInfo.InvariantCulture);
            }
            // Angle tolerance follows the same zero-means-off rule as line tolerance.
            if (config.AngleTolerance != 0)
            {
                checkBoxAngleTolerance.IsChecked = true;
                textBoxAngleTolerance.Text = config.AngleTolerance.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                checkBoxAngleTolerance.IsChecked = false;
                textBoxAngleTolerance.IsEnabled = false;
                textBoxAngleTolerance.Text = config.AngleTolerance.ToString(CultureInfo.InvariantCulture);
            }

            // 输出文件类型
            switch (config.OutputMode)
            {
                // OutputMode 0 and 1 pick a radio button; any other value leaves both as they
                // were.
                case 0:
                    radioButtonOutputMode1.IsChecked = true;
                    break;
                case 1:
                    radioButtonOutputMode2.IsChecked = true;
                    break;
                default:
                    break;
            }
            // Stored integers are used directly as combo indexes, and SaveConfig stores
            // SelectedIndex back.
            comboBoxCompress.SelectedIndex = config.Compress;

            // 融合方式
            comboBoxMerge.SelectedIndex = config.Merge;
            comboBoxMeshMerge.SelectedIndex = config.MeshMerge;

            // 详细输出
            if (OutputFormat == ".svlx" && config.OutputLog > 1)
            {
                // After UpdateControlStatus the .svlx log combo has only indexes 0 and 1, so
                // levels 2 and 3 are clamped to 1 in config itself. For example, OutputLog 3
                // becomes 1.
                config.OutputLog = 1;
            }
            comboBoxOutputLog.SelectedIndex = config.OutputLog;
            checkBoxOutputDebugInfo.IsChecked = System.Convert.ToBoolean(config.OutputDebugInfo);

            // 模型比对
            checkBoxModelCompare.IsChecked = System.Convert.ToBoolean(config.ModelCompare);

            // 2 高级功能
            // 2.1 LOD设置
            checkBoxCustomLOD.IsChecked = System.Convert.ToBoolean(config.CustomLOD);

            // 控件状态
            if (config.CustomLOD)
            {
                // Custom LOD disables the slider and both tolerance inputs and enables the six LOD
                // boxes; otherwise the reverse, with each tolerance text box following its own
                // check box.
                slider.IsEnabled = false;
                checkBoxLineTolerance.IsEnabled = false;
                checkBoxAngleTolerance.IsEnabled = false;
                textBoxLineTolerance.IsEnabled = false;
                textBoxAngleTolerance.IsEnabled = false;

                checkBoxLOD1.IsEnabled = true;
                checkBoxLOD2.IsEnabled = true;
                checkBoxLOD3.IsEnabled = true;
                checkBoxLOD4.IsEnabled = true;
                checkBoxLOD5.IsEnabled = true;
                checkBoxLOD6.IsEnabled = true;
            }
            else
            {
                slider.IsEnabled = true;
                checkBoxLineTolerance.IsEnabled = true;
                checkBoxAngleTolerance.IsEnabled = true;
                textBoxLineTolerance.IsEnabled = checkBoxLineTolerance.IsChecked == true;
                textBoxAngleTolerance.IsEnabled = checkBoxAngleTolerance.IsChecked == true;

                checkBoxLOD1.IsEnabled = false;
                checkBoxLOD2.IsEnabled = false;
                checkBoxLOD3.IsEnabled = false;
                checkBoxLOD4.IsEnabled = false;
                checkBoxLOD5.IsEnabled = false;
                checkBoxLOD6.IsEnabled = false;
            }

            // 设置LOD勾选数
            checkBoxLOD1.IsChecked = checkBoxLOD2.IsChecked = checkBoxLOD3.IsChecked = checkBoxLOD4.IsChecked = checkBoxLOD5.IsChecked = checkBoxLOD6.IsChecked = false;
            // All six boxes are cleared first, then each level from 1 to 6 in listLevel ticks its
            // box. Other values are ignored and duplicates are harmless. For example, {1,3} ticks
            // LOD1 and LOD3.
            for (int index = 0; index < config.DefaultTolerance.listLevel.Count; ++index)
            {
                switch (config.DefaultTolerance.listLevel[index])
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

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 设置转换函数设置界面中的转换配置，在选择.svl1.0转换时设置configPath为CadConverter调用的配置文件路径
        /// 在其它情况下设置configPath为CadConverter输出的配置文件路径
        /// </summary>
        /// <returns>设置成功返回true</returns>
        public bool SaveConvertConfig(string convertConfigPath)
        {
            // False, with nothing written, when SaveConfig refuses the values on screen.
            // 设置高级参数
            if (SaveConfig() == null)
            {
                return false;
            }

            // 配置文件导出
            ConvertConfigUtil.Save(config, convertConfigPath);

            return true;
        }

        /// <summary>
        /// Same validation as the file overload, but returns the serialized config text instead of
        /// writing a file, or null when SaveConfig rejects the values.
        /// </summary>
        public string SaveConvertConfig()
        {
            // 设置高级参数
            if (SaveConfig() == null)
            {
                return null;
            }
            return ConvertConfigUtil.ToString(config);
        }

        // 导入配置文件
        public void ImportConvertConfig()
        {
            // A single-file picker limited to *.config files.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Title = FindResource("selectfile").ToString();
            ofd.Filter = "config|*.config";
            ofd.Multiselect = false;//只能选中一个文件  
            ofd.FileName = string.Empty;//默认文件名为“已选x个文件”
            ofd.FilterIndex = 1;
            ofd.RestoreDirectory = true;
            ofd.DefaultExt = @"zip";//默认配置文件后缀  
            // Cancel returns with config and the UI unchanged.
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            string configPath = ofd.FileName;//选中文件的文件名
            // The current ID is kept and restored at the end, so the imported settings are taken
            // but the config keeps its own ID.
            string tmp = config.ID;
            // Load's return value replaces config before loadStatus is read.
            config = ConvertConfigUtil.Load(config, configPath);
            // Any nonzero status counts as failure. Status -2 shows an extra message first, and
            // then the general failure box is shown as well; the UI is not refreshed.
            if (0 != ConvertConfigUtil.loadStatus)
            {
                if (-2 == ConvertConfigUtil.loadStatus)
                {
                    string errorStr = FindResource("importErrorConfig").ToString();
                    MessageBox.Show(errorStr, FindResource("importErrorConfig").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                string str = FindResource("importfail").ToString();
                MessageBox.Show(str, FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            config.ID = tmp;
            // Both refreshes run after the ID is restored, so the controls and list views show the
            // imported values.
            this.Refresh();
            this.RefreshSpecial();
            string infoStr = FindResource("importsuccess").ToString();
            MessageBox.Show(infoStr, FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        // 导出配置文件
        public void ExportConvertConfig()
        {
            // Offers CadConverter.config as the default name for saving a .config file.
            Microsoft.Win32.SaveFileDialog sf = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = "CadConverter.config",
                DefaultExt = ".config",
                Filter = "config|*.config"
            };
            string path = System.IO.Path.GetDirectoryName("d:\\");
            sf.InitialDirectory = path;//默认路径 
            // ShowDialog returns a nullable bool; only true goes on to save.
            if (sf.ShowDialog() == true)
            {
                string selectfileName = sf.FileName;

                // Pulls the UI values into config first so the exported file matches what is on
                // screen; values SaveConfig refuses are not exported.
                if (SaveConfig() == null)
                {
                    return;
                }
                // Writes the config that SaveConfig has just updated from the controls, then
                // confirms.
                ConvertConfigUtil.Save(config, selectfileName);
                string str = FindResource("savesuccess").ToString();
                MessageBox.Show(str, FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// 将转换函数设置界面中的值放入转换配置中
        /// </summary>
        /// <returns>放入转换配置并通过定制工具的转换配置</returns>
        public SView.Convert.Tasks.ConvertConfig SaveConfig()
        {
            // 1 大类参数
            config.BoundaryLine = System.Convert.ToBoolean(checkBoxBoundaryLine.IsChecked);
            // Each check box is copied into its flag, the reverse of Refresh. These assignments
            // happen even when a later check returns null.
            config.HiddenObject = System.Convert.ToBoolean(checkBoxHiddenObject.IsChecked);
            config.SpaceSpot = System.Convert.ToBoolean(checkBoxSpaceSpot.IsChecked);
            config.SpaceLine = System.Convert.ToBoolean(checkBoxSpaceLine.IsChecked);
            config.CustomView = System.Convert.ToBoolean(checkBoxCustomView.IsChecked);
            config.ModelProperty = System.Convert.ToBoolean(checkBoxModelProperty.IsChecked);
            config.GeoProperty = System.Convert.ToBoolean(checkBoxGeoProperty.IsChecked);
            config.Cable = System.Convert.ToBoolean(checkBoxCable.IsChecked);
            config.CableSheath = System.Convert.ToBoolean(checkBoxCableSheath.IsChecked);
            config.Layer = System.Convert.ToBoolean(checkBoxLayer.IsChecked);
            config.PMI = System.Convert.ToBoolean(checkBoxPMI.IsChecked);
            config.Forcetess = System.Convert.ToBoolean(checkBoxForcetess.IsChecked);
            config.PreView = System.Convert.ToBoolean(checkBoxPreView.IsChecked);
            config.Snapshot = System.Convert.ToBoolean(checkBoxSnapshot.IsChecked);
            config.OnlyCurrent = System.Convert.ToBoolean(checkBoxOnlyCurrent.IsChecked);
            config.HiddenInstance = System.Convert.ToBoolean(checkBoxHiddenInstance.IsChecked);
            // Records the target format (.svl or .svlx) in the saved config.
            config.OutputFormat = OutputFormat;//根据选择的参数转换成对应的.svlx/.svl
            // 线性公差、角度公差
            double tolerance;
            // A ticked tolerance must parse through Util.ReadTolerance, or SaveConfig stops with
            // null. An unticked one is stored as 0, which Refresh reads back as off.
            if (System.Convert.ToBoolean(checkBoxLineTolerance.IsChecked))
            {
                if (!Util.ReadTolerance(textBoxLineTolerance, out tolerance))
                {
                    return null;
                }
                config.LineTolerance = tolerance;
            }
            else
            {
                config.LineTolerance = 0;
            }
            // Angle tolerance uses the same rule as line tolerance.
            if (System.Convert.ToBoolean(checkBoxAngleTolerance.IsChecked))
            {
                if (!Util.ReadTolerance(textBoxAngleTolerance, out tolerance))
                {
                    return null;
                }
                config.AngleTolerance = tolerance;
            }
            else
            {
                config.AngleTolerance = 0;
            }

            // If neither radio button is checked, OutputMode keeps its previous value.
            if (System.Convert.ToBoolean(radioButtonOutputMode1.IsChecked))
            {
                config.OutputMode = 0;
            }
            else if (System.Convert.ToBoolean(radioButtonOutputMode2.IsChecked))
            {
                config.OutputMode = 1;
            }
            // SelectedIndex is -1 when nothing is selected, and that value is stored as is.
            config.Compress = comboBoxCompress.SelectedIndex;

            // 融合方式
            config.Merge = comboBoxMerge.SelectedIndex;
            config.MeshMerge = comboBoxMeshMerge.SelectedIndex;

            // 详细输出
            config.OutputLog = comboBoxOutputLog.SelectedIndex;
            config.OutputDebugInfo = System.Convert.ToBoolean(checkBoxOutputDebugInfo.IsChecked);

            // 模型比对
            config.ModelCompare = System.Convert.ToBoolean(checkBoxModelCompare.IsChecked);

            // 2 高级参数
            // 2.1 LOD设置
            config.CustomLOD = System.Convert.ToBoolean(checkBoxCustomLOD.IsChecked);

            // listLevel is rebuilt in ascending order from the six boxes, whether or not they are
            // enabled. For example, LOD2 and LOD5 give {2,5}.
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

            //2.1剔除设置参数
            config.listEliminate.Clear();
            // Each eliminate row becomes a new Eliminate; a null Value is stored as "".
            for (int i = 0; i < listViewEliminate.Items.Count; i++)
            {
                EliminateWin win = listViewEliminate.Items[i] as EliminateWin;
                Eliminate eliminate = new Eliminate();
                eliminate.Type = win.Type;
                eliminate.Comparison = win.Comparison;
                eliminate.Value = win.Value;
                if (eliminate.Value == null)
                {
                    eliminate.Value = "";
                }
                config.listEliminate.Add(eliminate);
            }

            // 2.2 特殊设置
            int lodCount = 1;
            // Without custom LOD a special row may tick one level; with it, up to the number of
            // ticked LOD boxes, which may be zero.
            if (System.Convert.ToBoolean(checkBoxCustomLOD.IsChecked))
            {
                lodCount = config.DefaultTolerance.listLevel.Count;
            }

            // Special rows are rebuilt in list order. The first row ticking more than lodCount
            // levels shows the limit and returns null, leaving earlier rows and the eliminate list
            // already stored. For example, with LOD1 and LOD2 ticked, lodCount is 2, so a row with
            // levels 1, 3 and 6 (3 > 2) is refused.
            config.listSpecialTolerance.Clear();
            for (int i = 0; i < listViewSpecialTol.Items.Count; i++)
            {
                LODToleranceConfigWin win = listViewSpecialTol.Items[i] as LODToleranceConfigWin;
                LODToleranceConfig lodtoleranceconfig = new LODToleranceConfig();
                lodtoleranceconfig.Type = win.Type;
                lodtoleranceconfig.Info = win.Info;
                if (lodtoleranceconfig.Info == null)
                {
                    lodtoleranceconfig.Info = "";
                }
                if (win.Level1)
                {
                    lodtoleranceconfig.listLevel.Add(1);
                }
                if (win.Level2)
                {
                    lodtoleranceconfig.listLevel.Add(2);
                }
                if (win.Level3)
                {
                    lodtoleranceconfig.listLevel.Add(3);
                }
                if (win.Level4)
                {
                    lodtoleranceconfig.listLevel.Add(4);
                }
                if (win.Level5)
                {
                    lodtoleranceconfig.listLevel.Add(5);
                }
                if (win.Level6)
                {
                    lodtoleranceconfig.listLevel.Add(6);
                }
                if (lodtoleranceconfig.listLevel.Count > lodCount)
                {
                    string str = FindResource("unreasonablelodcount").ToString() + lodCount;
                    System.Windows.MessageBox.Show(str, FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return null;
                }
                config.listSpecialTolerance.Add(lodtoleranceconfig);
            }
            // Returns the same config instance the control holds, not a copy.
            return config;
        }

        /// <summary>
        /// 特殊设置表的刷新
        /// </summary>
        public void RefreshSpecial()
        {
            // Both lists are cleared and rebuilt only from config, so rows not yet passed through
            // SaveConfig are dropped.
            this.listViewSpecialTol.Items.Clear();
            this.listViewEliminate.Items.Clear();
            for (int i = 0; i < config.listSpecialTolerance.Count; i++)
            {
                LODToleranceConfigWin win = new LODToleranceConfigWin();
                win.Type = config.listSpecialTolerance[i].Type;
                win.Info = config.listSpecialTolerance[i].Info;
                // Level values 1 to 6 set the matching flags; other values are ignored.
                for (int j = 0; j < config.listSpecialTolerance[i].listLevel.Count; j++)
                {
                    if (config.listSpecialTolerance[i].listLevel[j] == 1)
                    {
                        win.Level1 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 2)
                    {
                        win.Level2 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 3)
                    {
                        win.Level3 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 4)
                    {
                        win.Level4 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 5)
                    {
                        win.Level5 = true;
                    }
                    if (config.listSpecialTolerance[i].listLevel[j] == 6)
                    {
                        win.Level6 = true;
                    }
                }
                this.listViewSpecialTol.Items.Add(win);
            }
            // Eliminate rows copy Type, Comparison and Value unchanged, including an empty Value.
            for (int i = 0; i < config.listEliminate.Count; i++)
            {
                EliminateWin win = new EliminateWin();
                win.Type = config.listEliminate[i].Type;
                win.Comparison = config.listEliminate[i].Comparison;
                win.Value = config.listEliminate[i].Value;
                this.listViewEliminate.Items.Add(win);
            }
        }

        /// <summary>
        /// Opens PropertyTable.cfg under the current directory in Notepad. Only an exception from
        /// starting the process is caught, and its message is shown as a warning.
        /// </summary>
        private void textBlockProperty_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string filePath = System.Environment.CurrentDirectory + "\\Converters\\SVL1.0\\CadConverter\\PropertyTable.cfg";
            try
            {
                System.Diagnostics.Process.Start("notepad.exe", filePath);
            }
            catch (Exception ex)
            {
                string str = ex.Message.ToString();
                MessageBox.Show(str, FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // 高级设置参数，点选自定义LOD复选框
        private void checkBoxCustomLOD_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the same enabled states as Refresh's custom-LOD block; when turned off, both
            // tolerance text boxes are enabled.
            if (System.Convert.ToBoolean(checkBoxCustomLOD.IsChecked))
            {
                slider.IsEnabled = false;
                checkBoxLineTolerance.IsEnabled = false;
                checkBoxAngleTolerance.IsEnabled = false;
                textBoxLineTolerance.IsEnabled = false;
                textBoxAngleTolerance.IsEnabled = false;

                checkBoxLOD1.IsEnabled = true;
                checkBoxLOD2.IsEnabled = true;
                checkBoxLOD3.IsEnabled = true;
                checkBoxLOD4.IsEnabled = true;
                checkBoxLOD5.IsEnabled = true;
                checkBoxLOD6.IsEnabled = true;
            }
            else
            {
                slider.IsEnabled = true;
                checkBoxLineTolerance.IsEnabled = true;
                checkBoxAngleTolerance.IsEnabled = true;
                textBoxLineTolerance.IsEnabled = true;
                textBoxAngleTolerance.IsEnabled = true;

                checkBoxLOD1.IsEnabled = false;
                checkBoxLOD2.IsEnabled = false;
                checkBoxLOD3.IsEnabled = false;
                checkBoxLOD4.IsEnabled = false;
                checkBoxLOD5.IsEnabled = false;
                checkBoxLOD6.IsEnabled = false;
            }
        }

        // 高级设置参数，点选线性公差复选框
        private void checkBoxLineTolerance_Click(object sender, RoutedEventArgs e)
        {
            // Ticking only enables the text box and keeps its text. Unticking zeroes
            // config.LineTolerance at once and shows "0".
            if (System.Convert.ToBoolean(checkBoxLineTolerance.IsChecked))
            {
                textBoxLineTolerance.IsEnabled = true;
            }
            else
            {
                textBoxLineTolerance.IsEnabled = false;
                config.LineTolerance = 0;
                textBoxLineTolerance.Text = "0";
            }
        }

        // 高级设置参数，点选角度公差复选框
        private void checkBoxAngleTolerance_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the line-tolerance handler for the angle tolerance.
            if (System.Convert.ToBoolean(checkBoxAngleTolerance.IsChecked))
            {
                textBoxAngleTolerance.IsEnabled = true;
            }
            else
            {
                textBoxAngleTolerance.IsEnabled = false;
                config.AngleTolerance = 0;
                textBoxAngleTolerance.Text = "0";
            }
        }

        //滑动条变化
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //设置分级档位
            double[] angleSteps = { 10, 12, 15, 18, 20, 30, 36, 45, 60 };
            // The angle runs linearly from 10 at slider 10 to 60 at slider 0 and is snapped to the
            // nearest step, with ties going to the upper step. For example, slider 7.5 gives 22.5,
            // which snaps to 20 because 30-22.5 > 22.5-20; slider 9.8 gives 11, a tie between 10
            // and 12, so 12. A value above 60 matches no step and stays unsnapped.
            double ang = 10 + 50 * (10 - slider.Value) / 10.0;
            for (int i = 0; i < angleSteps.Length; i++)
            {
                if (ang <= angleSteps[i])
                {
                    if (i == 0)
                    {
                        ang = angleSteps[i];
                        break;
                    }
                    else if (angleSteps[i] - ang > ang - angleSteps[i - 1])
                    {
                        ang = angleSteps[i - 1];
                        break;
                    }
                    else
                    {
                        ang = angleSteps[i];
                        break;
                    }
                }
            }
            // Line tolerance runs from 0.5 at slider 10 to 10 at slider 0, with three decimals in
            // invariant culture. For example, slider 7.5 gives 0.5 + 9.5*0.25 = "2.875".
            textBoxLineTolerance.Text = (0.5 + 9.5 * (10-slider.Value)/10).ToString("F3", CultureInfo.InvariantCulture);
            textBoxAngleTolerance.Text = ang.ToString("F0");
            // Moving the slider turns both tolerances on, so SaveConfig reads both text boxes.
            checkBoxLineTolerance.IsChecked = true;
            checkBoxAngleTolerance.IsChecked = true;
            textBoxLineTolerance.IsEnabled = true;
            textBoxAngleTolerance.IsEnabled = true;           
        }

        //切换TreeViewItem的响应
        //总体
        private void itemGeneral_Selected(object sender, RoutedEventArgs e)
        {
            // Does nothing until tabControl is available.
            if (tabControl == null)
                return;
            // The General item hands its selection to the child matching the current basic tab
            // page, so the parent never stays selected; the child's own handler then sets the
            // tabs.
            tabControl.SelectedIndex = 0;
            itemGeneral.IsSelected = false;
            switch (tabControlBasic.SelectedIndex)
            {
                case 0:
                    itemImport.IsSelected = true;
                    break;
                case 1:
                    itemPrecision.IsSelected = true;
                    break;
                default:
                    itemImport.IsSelected = true;
                    break;
            }
        }
        //高级
        private void itemSenior_Selected(object sender, RoutedEventArgs e)
        {
            if (tabControl == null)
                return;
            // Senior shows tab 1, expands, and selects the child matching the current senior page,
            // in the same order as the child handlers (0 LOD, 1 Special, 2 File, 3 Log).
            tabControl.SelectedIndex = 1;
            itemSenior.IsExpanded = true;
            switch (tabControlSenior.SelectedIndex)
            {
                case 0:
                    itemLOD.IsSelected = true;
                    break;
                case 1:
                    itemSpecial.IsSelected = true;
                    break;
                case 2:
                    itemFile.IsSelected = true;
                    break;
                case 3:
                    itemLog.IsSelected = true;
                    break;
                default:
                    itemLOD.IsSelected = true;
                    break;
            }           
        }
        //基础
        private void itemImport_Selected(object sender, RoutedEventArgs e)
        {
            // Shows basic page 0 and clears the sibling Precision item; itemPrecision_Selected
            // does the reverse for page 1.
            tabControl.SelectedIndex = 0;
            tabControlBasic.SelectedIndex = 0;
            itemPrecision.IsSelected = false;
        }
        //精细度
        private void itemPrecision_Selected(object sender, RoutedEventArgs e)
        {
            tabControl.SelectedIndex = 0;
            tabControlBasic.SelectedIndex = 1;
            itemImport.IsSelected = false;
        }
        //LOD
        private void itemLOD_Selected(object sender, RoutedEventArgs e)
        {
            // Each senior child shows its page (LOD 0, Special 1, File 2, Log 3) and clears the
            // other three children.
            tabControl.SelectedIndex = 1;
            tabControlSenior.SelectedIndex = 0;

            itemFile.IsSelected = false;
            itemSpecial.IsSelected = false;
            itemLog.IsSelected = false;
        }
        //特殊
        private void itemSpecial_Selected(object sender, RoutedEventArgs e)
        {
            tabControl.SelectedIndex = 1;
            tabControlSenior.SelectedIndex = 1;

            itemFile.IsSelected = false;
            itemLOD.IsSelected = false;
            itemLog.IsSelected = false;

        }
        //文件
        private void itemFile_Selected(object sender, RoutedEventArgs e)
        {
            tabControl.SelectedIndex = 1;
            tabControlSenior.SelectedIndex = 2;

            itemLOD.IsSelected = false;
            itemSpecial.IsSelected = false;
            itemLog.IsSelected = false;
        }
        //日志
        private void itemLog_Selected(object sender, RoutedEventArgs e)
        {
            tabControl.SelectedIndex = 1;
            tabControlSenior.SelectedIndex = 3;

            itemFile.IsSelected = false;
            itemLOD.IsSelected = false;
            itemSpecial.IsSelected = false;
        }

        //检测特殊领域是否合理（在停止选中特殊LOD国际或父节点时触发，若不合理会自动定位到特殊设置界面中）
        private bool checkSpecial()
        {
            // Checks only while the Special page is showing; on any other page it returns true. It
            // uses the same level limit as SaveConfig.
            if (tabControl.SelectedIndex == 1 && tabControlSenior.SelectedIndex == 1)
            {
                int lodCount = 1;
                if (System.Convert.ToBoolean(checkBoxCustomLOD.IsChecked))
                {
                    lodCount = config.DefaultTolerance.listLevel.Count;
                }
                for (int i = 0; i < listViewSpecialTol.Items.Count; i++)
                {
                    LODToleranceConfigWin win = listViewSpecialTol.Items[i] as LODToleranceConfigWin;
                    // j counts the levels ticked in this row.
                    int j = 0;
                    if (win.Level1)
                    {
                        j++;
                    }
                    if (win.Level2)
                    {
                        j++;
                    }
                    if (win.Level3)
                    {
                        j++;
                    }
                    if (win.Level4)
                    {
                        j++;
                    }
                    if (win.Level5)
                    {
                        j++;
                    }
                    if (win.Level6)
                    {
                        j++;
                    }
                    if (j > lodCount)
                    {
                        // On the first row over the limit, the other tree items are deselected and
                        // General is collapsed so the Special page stays in view, and then a
                        // warning shows the limit.
                        this.itemGeneral.IsSelected = false;
                        this.itemGeneral.IsExpanded = false;
                        this.itemFile.IsSelected = false;
                        this.itemLOD.IsSelected = false;
                        this.itemLog.IsSelected = false;
                        string str = FindResource("unreasonablelodcount").ToString() + lodCount;
                        MessageBox.Show(str, FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
            return true;
        }

        /// 查看LOD清单，打开对话框
        /// buttonLODList_Click
        private void buttonLODList_Click(object sender, RoutedEventArgs e)
        {
            // Shows config.listToleranceLevel in a modal dialog owned by parent and kept off the
            // taskbar.
            LODList LODlist = new LODList(config.listToleranceLevel);
            LODlist.ShowInTaskbar = false;//把子窗体不放入任务栏
            LODlist.Owner = parent; //把主窗体传给子窗体的owner属性 注：Window被放在命名空间Winndows中
            LODlist.ShowDialog();
        }

        /// 3添加特殊
        /// buttonAddSpecial_Click
        private void buttonAddSpecial_Click(object sender, RoutedEventArgs e)
        {
            // Adds a default row; it reaches config only when SaveConfig runs.
            LODToleranceConfigWin win = new LODToleranceConfigWin();
            this.listViewSpecialTol.Items.Add(win);
        }
        /// 6删除特殊
        private void buttonDeleteSpecial_Click(object sender, RoutedEventArgs e)
        {
            // Only the first selected row is removed, and only after OK. With nothing selected, a
            // warning is shown.
            if (this.listViewSpecialTol.SelectedItems.Count > 0)
            {
                if (System.Windows.MessageBox.Show(FindResource("deletespecialsure").ToString(), FindResource("prompt").ToString(), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
                {
                    LODToleranceConfigWin win = this.listViewSpecialTol.SelectedItems[0] as LODToleranceConfigWin;
                    this.listViewSpecialTol.Items.Remove(win);
                }
            }
            else
            {
                System.Windows.MessageBox.Show(FindResource("selectedspecial").ToString(), FindResource("warning").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }
        /// 添加剔除
        private void buttonAddEliminate_Click(object sender, RoutedEventArgs e)
        {
            EliminateWin win = new EliminateWin();
            listViewEliminate.Items.Add(win);
        }

        /// 删除剔除
        private void buttonDeleteEliminate_Click(object sender, RoutedEventArgs e)
        {
            // Same as deleting a special row, using the same confirmation and warning resources.
            if (this.listViewEliminate.SelectedItems.Count > 0)
            {
                if (System.Windows.MessageBox.Show(FindResource("deletespecialsure").ToString(), FindResource("prompt").ToString(), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
                {
                    EliminateWin win = this.listViewEliminate.SelectedItems[0] as EliminateWin;
                    this.listViewEliminate.Items.Remove(win);
                }
            }
            else
            {
                System.Windows.MessageBox.Show(FindResource("selectedspecial").ToString(), FindResource("warning").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }

        /// 特殊剔除选择类型事件
        private void Tpye_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Finds the row behind the combo through its templated parent. Type 0 shows the file
            // picker and resets the comparison to 0; type 1 shows neither; type 2 shows the
            // comparison and keeps its value. Other types change nothing.
            ComboBox comboBoxSelectColor = e.OriginalSource as ComboBox;
            ContentPresenter cp = comboBoxSelectColor.TemplatedParent as ContentPresenter;
            EliminateWin win = cp.Content as EliminateWin;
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
        //线性公差不能输入非数字
        private void textBoxLineTolerance_KeyDown(object sender, KeyEventArgs e)
        {
            // Accepts numpad digits, the numpad decimal point and Tab, and top-row digits and
            // period unless Shift is held. A second decimal point is refused, so "1.5" plus "." is
            // rejected. Other keys reaching this handler are marked handled.
            TextBox textBox = sender as TextBox;
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                if (textBox.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }

                e.Handled = false;
            }
            else if (e.Key >= Key.D0 && e.Key <= Key.D9 || e.Key == Key.OemPeriod)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    if (textBox.Text.Contains(".") && e.Key == Key.OemPeriod)
                    {
                        e.Handled = true;
                        return;
                    }

                    e.Handled = false;
                    return;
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

        //禁用文本框的粘贴操作
        private void textBoxLineTolerance_CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reports the bound command as unavailable and marks the event handled, so the command
            // goes no further.
            e.CanExecute = false;
            e.Handled = true;
        }

        //角度公差不能输入非浮点数
        private void textBoxAngleTolerance_KeyDown(object sender, KeyEventArgs e)
        {
            // Uses the same filter as the line-tolerance box, so decimals are allowed here too.
            TextBox textBox = sender as TextBox;
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                if (textBox.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }

                e.Handled = false;
            }
            else if (e.Key >= Key.D0 && e.Key <= Key.D9 || e.Key == Key.OemPeriod)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    if (textBox.Text.Contains(".") && e.Key == Key.OemPeriod)
                    {
                        e.Handled = true;
                        return;
                    }

                    e.Handled = false;
                    return;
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

        //禁用文本框的粘贴操作
        private void textBoxAngleTolerance_CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same command block as for the line-tolerance box.
            e.CanExecute = false;
            e.Handled = true;
        }

        //特殊设置选择类型发生变化时事件
        private void SpecialTpye_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Type 0 shows the file picker for the special row; type 1 hides it.
            ComboBox comboBoxSelectColor = e.OriginalSource as ComboBox;
            ContentPresenter cp = comboBoxSelectColor.TemplatedParent as ContentPresenter;
            LODToleranceConfigWin win = cp.Content as LODToleranceConfigWin;
            if (win.Type == 0)
            {
                win.IsFile = true;
            }
            else if (win.Type == 1)
            {
                win.IsFile = false;
            }
        }

        //添加文件到内部编码
        private void buttonSpecialAddFile_Click(object sender, RoutedEventArgs e)
        {
            // The row is found through the button's templated parent. Only the file name, without
            // its directory, goes into Info, and Cancel leaves Info unchanged.
            Button button = e.OriginalSource as Button;
            ContentPresenter cp = button.TemplatedParent as ContentPresenter;
            LODToleranceConfigWin win = cp.Content as LODToleranceConfigWin;

            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Title = FindResource("selectfile").ToString();
            ofd.Filter = Options.openFilter;
            ofd.Multiselect = false;//只能选中一个文件  
            ofd.FileName = string.Empty;//默认文件名为“已选x个文件”
            ofd.FilterIndex = 1;
            ofd.RestoreDirectory = true;
            ofd.DefaultExt = @"zip";//默认配置文件后缀  
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            string splitfile = ofd.SafeFileName;
            win.Info = splitfile;
        }
        //添加文件到内部编码
        private void buttonEliminateAddFile_Click(object sender, RoutedEventArgs e)
        {
            // Works like the special-row picker, but stores the file name in the eliminate row's
            // Value.
            Button button = e.OriginalSource as Button;
            ContentPresenter cp = button.TemplatedParent as ContentPresenter;
            EliminateWin win = cp.Content as EliminateWin;

            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Title = FindResource("selectfile").ToString();
            ofd.Filter = Options.openFilter;
            ofd.Multiselect = false;//只能选中一个文件  
            ofd.FileName = string.Empty;//默认文件名为“已选x个文件”
            ofd.FilterIndex = 1;
            ofd.RestoreDirectory = true;
            ofd.DefaultExt = @"zip";//默认配置文件后缀  
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            string splitfile = ofd.SafeFileName;
            win.Value = splitfile;
        }

    }
}
