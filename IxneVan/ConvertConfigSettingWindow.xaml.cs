/*
 * Edits converter settings in a dialog that runs in one of three modes, chosen by which
 * constructor was used. The modes are: a batch of new tasks (edits are kept per input/output
 * format pair, then handed to every task on OK), one existing task (edits go to its StrConfig), or
 * the per-user default config files under the Documents folder. Changing either format combo box
 * leads to UpdateConvertConfigSettingControl, which finds the pair's config file in
 * Options.infoList and hosts one of four editor controls in the container. Apply, Import and
 * Export act on whichever editor that container holds as its first child.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SView.Convert.Tasks;
using System.IO;
using System.Text;

namespace IxneVan
{
    /// <summary>
    /// ConvertConfigSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertConfigSettingWindow : Window
    {
        /// <summary>
        /// Edited config strings from new-task mode, keyed by input format followed directly by
        /// output format (input "A" with output "B" gives key "AB"); both
        /// UpdateConvertConfigSettingControl and the OK handler look here before reading any file.
        /// </summary>
        Dictionary<string, string> dicInputOutputFormatToConvertConfig = new Dictionary<string, string>();
        /// <summary>
        /// Set only when an editor was filled from the user's config file; in default mode OnApply
        /// writes the edited values back to this path.
        /// </summary>
        string curConvertConfigPath;
        /// <summary>
        /// Non-null only in new-task mode; together with convertTask it decides the mode everywhere
        /// in this class.
        /// </summary>
        NewTaskWindow newTaskWindow;
        /// <summary>
        /// Non-null only in single-task mode, where the editor reads and writes this task's
        /// StrConfig.
        /// </summary>
        SView.Convert.Tasks.ConvertTask convertTask;
        /// <summary>
        /// Leaves both mode fields null, which selects default-settings mode.
        /// </summary>
        public ConvertConfigSettingWindow()
        {
            newTaskWindow = null;
            InitializeComponent();
        }
        public ConvertConfigSettingWindow(NewTaskWindow inNewTaskWindow)
        {
            // Assigned before InitializeComponent so the mode is already known if a handler runs
            // while the XAML loads.
            newTaskWindow = inNewTaskWindow;
            InitializeComponent();
        }
        public ConvertConfigSettingWindow(SView.Convert.Tasks.ConvertTask inConvertTask)
        {
            convertTask = inConvertTask;
            InitializeComponent();
        }

        /// <summary>
        /// Sets the title and fills the combo boxes for the mode, testing new-task mode first, then
        /// single-task mode, then falling back to default mode.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            if (null != newTaskWindow)
            { 
                Title = this.FindResource("strconfig").ToString();
                InitControlByNewTask();
            } 
            else if (null != convertTask)
            {
                Title = convertTask.Name + this.FindResource("strconfig").ToString();
                InitControlByTask();
            }
            else
            { 
                Title = this.FindResource("defaultconfig").ToString();
                InitControl();
            }
        }

        /// <summary>
        /// Offers each distinct FileType among the new task window's listed tasks, in list order;
        /// every list item is expected to be a ConvertTask.
        /// </summary>
        private void AddInputFormat()
        {
            List<string> lstType = new List<string>();
            foreach (object task in newTaskWindow.listBox.Items)
            {
                ConvertTask convertTask = task as ConvertTask;
                if (!lstType.Contains(convertTask.FileType))
                {
                    lstType.Add(convertTask.FileType);
                    comboBoxInputFormat.Items.Add(convertTask.FileType);
                }
            }
            // With no tasks listed, nothing is selected and no editor is built.
            if (comboBoxInputFormat.Items.Count > 0)
            {
                comboBoxInputFormat.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The output box is filled before the input box because UpdateConvertConfigSettingControl
        /// returns early while either box is empty.
        /// </summary>
        private void InitControlByNewTask()
        { 
            // The output type is the one already chosen in the new task window, so it is fixed and
            // disabled here.
            comboBoxOutputFormat.Items.Add(newTaskWindow.comboBox_OutputType.SelectedItem.ToString());
            comboBoxOutputFormat.SelectedIndex = 0;
            comboBoxOutputFormat.IsEnabled = false;

            AddInputFormat();
        }

        /// <summary>
        /// Both formats come from the task and are locked. UpdateConvertConfigSettingControl needs
        /// both boxes filled, so an editor can first be built once the output selection below is
        /// made.
        /// </summary>
        private void InitControlByTask()
        {
            comboBoxInputFormat.Items.Add(convertTask.FileType);
            comboBoxInputFormat.SelectedIndex = 0;
            comboBoxInputFormat.IsEnabled = false;
            comboBoxOutputFormat.Items.Add(convertTask.OutputFileType);
            comboBoxOutputFormat.SelectedIndex = 0;
            comboBoxOutputFormat.IsEnabled = false;
        }

        /// <summary>
        /// Default mode: lists every known input format and adds the reset link, which is only
        /// offered in this mode.
        /// </summary>
        private void InitControl()
        {
            foreach (InOutPutInfo inOutPutInfo in GetAllInputFileFormat())
            {
                comboBoxInputFormat.Items.Add(inOutPutInfo.InputFormat);
            }
            
            if (comboBoxInputFormat.Items.Count > 0)
            {
                comboBoxInputFormat.SelectedIndex = 0;
            }

            Hyperlink hyperlink = new Hyperlink(new Run(this.FindResource("resetdefault").ToString()));

            textBlockResetConfig.Inlines.Add(hyperlink);
            // Passing true for handledEventsToo makes the handler run even when the Hyperlink has
            // already marked the mouse-up as handled.
            textBlockResetConfig.AddHandler(TextBlock.MouseLeftButtonUpEvent, new MouseButtonEventHandler(textBlockResetConfig_MouseLeftButtonDown), true);
        }

        /// <summary>
        /// Keeps the first entry for each InputFormat and preserves the order of Options.infoList,
        /// so each input format appears once in the combo box.
        /// </summary>
        private List<InOutPutInfo> GetAllInputFileFormat()
        {
            List<InOutPutInfo> tempList = new List<InOutPutInfo>();

            foreach (InOutPutInfo inOutPutInfo in Options.infoList)
            {
                bool bIsExist = false;
                foreach (InOutPutInfo tempInfo in tempList)
                {
                    if(tempInfo.InputFormat == inOutPutInfo.InputFormat)
                    {
                        bIsExist = true;
                        break;
                    }
                }

                if(!bIsExist)
                {
                    tempList.Add(inOutPutInfo);
                }
            }
            return tempList;
        }

        /// <summary>
        /// Returns the ConfigFile of the first entry matching both formats, or "" when none
        /// matches. With "" the full path is just the user folder, which File.Exists rejects, so no
        /// editor is shown.
        /// </summary>
        private string GetConvertConfigFilePath(string inputFormat, string outputFormat)
        {
            string configPath = "";
            foreach (InOutPutInfo inOutPutInfo in Options.infoList)
            {
                if (inOutPutInfo.InputFormat == inputFormat && inOutPutInfo.OutputFormat == outputFormat)
                {
                    configPath = inOutPutInfo.ConfigFile;
                    break;
                }
            }
            
            return configPath;
        }

        /// <summary>
        /// Returns every entry with this input format, in list order, without removing repeated
        /// output formats.
        /// </summary>
        private List<InOutPutInfo> GetOutputFileFormatByInputFileFormat(string inputFormat)
        {
            List<InOutPutInfo> tempList = new List<InOutPutInfo>();
            foreach (InOutPutInfo inOutPutInfo in Options.infoList)
            {
                if (inputFormat == inOutPutInfo.InputFormat)
                {
                    tempList.Add(inOutPutInfo);
                }
            }
            return tempList;
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {

        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without applying; in single-task mode an earlier Apply has already written to
            // the task and stays.
            this.Close();
        }

        /// <summary>
        /// Takes the values from the hosted editor. In either task mode the editor returns them as
        /// a string. In default mode it saves them straight to curConvertConfigPath, strConfig
        /// stays "" and nothing further is stored.
        /// </summary>
        private void OnApply()
        {
            string strConfig = "";
            if (convertConfigSettingControlContainer.Children.Count > 0)
            {
                object controlElement = convertConfigSettingControlContainer.Children[0];
                if (controlElement is ConfigInfoControl)
                {
                    ConfigInfoControl infoControl = controlElement as ConfigInfoControl;
                    if (null != newTaskWindow || null != convertTask)
                    {
                        strConfig = infoControl.SaveConvertConfig();
                    }
                    else
                    {
                        infoControl.SaveConvertConfig(curConvertConfigPath);
                    }
                    
                }
                else if (controlElement is CadExchangerConfigSettingControl)
                {
                    CadExchangerConfigSettingControl infoControl = controlElement as CadExchangerConfigSettingControl;
                    if (null != newTaskWindow || null != convertTask)
                    {
                        strConfig = infoControl.SaveConvertConfig();
                    }
                    else
                    {
                        infoControl.SaveConvertConfig(curConvertConfigPath);
                    }
                }
                else if (controlElement is RvmConverterConfigSettingControl)
                {
                    RvmConverterConfigSettingControl infoControl = controlElement as RvmConverterConfigSettingControl;
                    if (null != newTaskWindow || null != convertTask)
                    {
                        strConfig = infoControl.SaveConvertConfig();
                    }
                    else
                    {
                        infoControl.SaveConvertConfig(curConvertConfigPath);
                    }
                }
                else if (controlElement is JcdConvertConfigSettingControl)
                {
                    JcdConvertConfigSettingControl infoControl = controlElement as JcdConvertConfigSettingControl;
                    if (null != newTaskWindow || null != convertTask)
                    {
                        strConfig = infoControl.SaveConvertConfig();
                    }
                    else
                    {
                        infoControl.SaveConvertConfig(curConvertConfigPath);
                    }
                }   

                // A task's settings are kept as they were when the editor refuses the values on
                // screen.
                if (null == strConfig)
                {
                    return;
                }

                // Storing per pair lets UpdateConvertConfigSettingControl reopen the edited values
                // instead of the file when this pair is shown again.
                if (null != newTaskWindow)
                {
                    string inputFormat = comboBoxInputFormat.SelectedItem.ToString();
                    string outputFormat = comboBoxOutputFormat.SelectedItem.ToString();
                    string inputOutputPath = inputFormat + outputFormat;
                    if (dicInputOutputFormatToConvertConfig.ContainsKey(inputOutputPath))
                    {
                        dicInputOutputFormatToConvertConfig[inputOutputPath] = strConfig;
                    }
                    else 
                    {
                        dicInputOutputFormatToConvertConfig.Add(inputOutputPath, strConfig);
                    }
                }
                else if (null != convertTask)
                {
                    // A single task is updated at once, so Apply alone is enough for it.
                    convertTask.StrConfig = strConfig;
                }
            }
        }

        private void buttonApply_Click(object sender, RoutedEventArgs e)
        {
            this.OnApply();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The window still proceeds and closes if the editor refused the values; those pairs
            // then use the dictionary or the file as below.
            this.OnApply();

            // Gives every listed task a config: the edited string for its pair if there is one,
            // otherwise the user's config file for that pair. For example, three tasks with the
            // same pair and no edits read the file once, because the first read is cached in the
            // dictionary. A task whose file does not exist keeps its StrConfig.
            if (null != newTaskWindow)
            {
                foreach (object obj in newTaskWindow.listBox.Items)
                {
                    ConvertTask task = obj as ConvertTask;
                    string inputOutputPath = task.FileType + task.OutputFileType;
                    if (dicInputOutputFormatToConvertConfig.ContainsKey(inputOutputPath))
                    {
                        task.StrConfig = dicInputOutputFormatToConvertConfig[inputOutputPath];
                    }
                    else
                    {
                        string inputFormat = task.FileType;
                        string outputFormat = task.OutputFileType;
                        string configRelativePath = GetConvertConfigFilePath(inputFormat, outputFormat);
                        // Relative config paths in Options.infoList begin with a backslash, so
                        // they are appended straight to the user folder.
                        string ConfigFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\TalraTo\IxneVan\6.2" + configRelativePath;
                        if (File.Exists(ConfigFilePath))
                        {
                            using (TextReader textReader = new StreamReader(new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Read), Encoding.UTF8))
                            {
                                task.StrConfig = textReader.ReadToEnd();
                            }
                            dicInputOutputFormatToConvertConfig.Add(inputOutputPath, task.StrConfig);
                        }
                    }
                }
            }

            this.Close();
        }

        /// <summary>
        /// Forwards to the hosted editor's own import; it does nothing while no editor is shown.
        /// </summary>
        private void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            if (convertConfigSettingControlContainer.Children.Count > 0)
            {
                object controlElement = convertConfigSettingControlContainer.Children[0];
                if (controlElement is ConfigInfoControl)
                {
                    ConfigInfoControl infoControl = controlElement as ConfigInfoControl;
                    infoControl.ImportConvertConfig();
                }
                else if (controlElement is CadExchangerConfigSettingControl)
                {
                    CadExchangerConfigSettingControl infoControl = controlElement as CadExchangerConfigSettingControl;
                    infoControl.ImportConvertConfig();
                }
                else if (controlElement is RvmConverterConfigSettingControl)
                {
                    RvmConverterConfigSettingControl infoControl = controlElement as RvmConverterConfigSettingControl;
                    infoControl.ImportConvertConfig();
                }
                else if (controlElement is JcdConvertConfigSettingControl)
                {
                    JcdConvertConfigSettingControl infoControl = controlElement as JcdConvertConfigSettingControl;
                    infoControl.ImportConvertConfig();
                }
            }
        }

        /// <summary>
        /// Forwards to the hosted editor's own export; it does nothing while no editor is shown.
        /// </summary>
        private void buttonExport_Click(object sender, RoutedEventArgs e)
        {
            if (convertConfigSettingControlContainer.Children.Count > 0)
            {
                object controlElement = convertConfigSettingControlContainer.Children[0];
                if (controlElement is ConfigInfoControl)
                {
                    ConfigInfoControl infoControl = controlElement as ConfigInfoControl;
                    infoControl.ExportConvertConfig();
                }
                else if (controlElement is CadExchangerConfigSettingControl)
                {
                    CadExchangerConfigSettingControl infoControl = controlElement as CadExchangerConfigSettingControl;
                    infoControl.ExportConvertConfig();
                }
                else if (controlElement is RvmConverterConfigSettingControl)
                {
                     RvmConverterConfigSettingControl infoControl = controlElement as RvmConverterConfigSettingControl;
                     infoControl.ExportConvertConfig();
                }
                else if (controlElement is JcdConvertConfigSettingControl)
                {
                    JcdConvertConfigSettingControl infoControl = controlElement as JcdConvertConfigSettingControl;
                    infoControl.ExportConvertConfig();
                }
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the editor for the selected format pair. The area is cleared first, so any
        /// early return leaves it empty. The user's copy of the config file must exist even when
        /// the values come from a string.
        /// </summary>
        private void UpdateConvertConfigSettingControl()
        {
            convertConfigSettingControlContainer.Children.Clear();
            if (comboBoxInputFormat.Items.Count == 0 || comboBoxOutputFormat.Items.Count == 0)
            {
                return;
            }
            string inputFormat = comboBoxInputFormat.SelectedItem.ToString();
            string outputFormat = comboBoxOutputFormat.SelectedItem.ToString();
            string configRelativePath = GetConvertConfigFilePath(inputFormat, outputFormat);

            string ConfigFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\TalraTo\IxneVan\6.2" + configRelativePath;

            if (!File.Exists(ConfigFilePath))
            { 
                return;
            }
            
            // Both SVL converter configs share ConfigInfoControl; later on, a path containing
            // "SVL2.0" gives it ".svlx" and any other gives ".svl".
            if (configRelativePath == @"\Converters\SVL2.0\CadConverter\CadConverter.config"|| configRelativePath == @"\Converters\SVL1.0\CadConverter\CadConverter.config") 
            {
                ConvertConfig config = new ConvertConfig();
                // The values come from the task's StrConfig in single-task mode, otherwise from an
                // edited string in the dictionary, otherwise from the file. Only the file case
                // records curConvertConfigPath for saving.
                if (dicInputOutputFormatToConvertConfig.ContainsKey(inputFormat + outputFormat)||(null != convertTask))
                {
                    string strConfig;
                    if (null != convertTask)
                    { 
                        strConfig = convertTask.StrConfig;
                    }
                    else
                    { 
                        strConfig = dicInputOutputFormatToConvertConfig[inputFormat + outputFormat];
                    }
                    config = ConvertConfigUtil.LoadFromString(config, strConfig);
                }
                else
                {
                    curConvertConfigPath = ConfigFilePath;
                    config = ConvertConfigUtil.Load(config, ConfigFilePath);
                }

                ConfigInfoControl dataControl;

                if (configRelativePath.Contains("SVL2.0"))
                {
                     dataControl = new ConfigInfoControl(this, ".svlx", config);
                }
                else
                { 
                    dataControl = new ConfigInfoControl(this, ".svl", config);
                }
                convertConfigSettingControlContainer.Children.Add(dataControl);
            }
            else if (configRelativePath == @"\Converters\CADExchanger\CADExchanger.config") 
            {
                CadExchangerConvertConfig config;
                string strConfig;
                if (dicInputOutputFormatToConvertConfig.ContainsKey(inputFormat + outputFormat)||(null != convertTask))
                {
                    if (null != convertTask)
                    { 
                        strConfig = convertTask.StrConfig;
                    }
                    else
                    { 
                        strConfig = dicInputOutputFormatToConvertConfig[inputFormat + outputFormat];
                    }
                    config = ConvertConfigUtil.LoadFromString(strConfig);
                }
                else
                {
                    curConvertConfigPath = ConfigFilePath;
                    config = ConvertConfigUtil.Load(ConfigFilePath);
                }
                CadExchangerConfigSettingControl dataControl = new CadExchangerConfigSettingControl(this, config, inputFormat, outputFormat);
                convertConfigSettingControlContainer.Children.Add(dataControl);
            }
            else if (configRelativePath == @"\Converters\SVL2.0\RVMConverter\RVMConverter.config") 
            {
                RvmConverterConfig config;
                string strConfig;
                if (dicInputOutputFormatToConvertConfig.ContainsKey(inputFormat + outputFormat)||(null != convertTask))
                {
                    if (null != convertTask)
                    { 
                        strConfig = convertTask.StrConfig;
                    }
                    else
                    { 
                        strConfig = dicInputOutputFormatToConvertConfig[inputFormat + outputFormat];
                    }
                    config = ConvertConfigUtil.LoadRvmConverterConfigFromString(strConfig);
                }
                else
                {
                    curConvertConfigPath = ConfigFilePath;
                    config = ConvertConfigUtil.LoadRvmConverterConfig(ConfigFilePath);
                }
                RvmConverterConfigSettingControl dataControl = new RvmConverterConfigSettingControl(this, config);
                convertConfigSettingControlContainer.Children.Add(dataControl);
            }
            else if (configRelativePath == @"\Converters\SVL2.0\JcdConverter\JcdConverter.config") 
            {
                JcdConvertConfig config;

                string strConfig;
                if (dicInputOutputFormatToConvertConfig.ContainsKey(inputFormat + outputFormat)||(null != convertTask))
                {
                    if (null != convertTask)
                    {
                        strConfig = convertTask.StrConfig;
                    }
                    else
                    { 
                        strConfig = dicInputOutputFormatToConvertConfig[inputFormat + outputFormat];
                    }
                    config = ConvertConfigUtil.LoadJcdConvertConfigFromString(strConfig);
                }
                else
                {
                    curConvertConfigPath = ConfigFilePath;
                    config = ConvertConfigUtil.LoadJcdConvertConfig(ConfigFilePath);
                }
                JcdConvertConfigSettingControl dataControl = new JcdConvertConfigSettingControl(this, config);
                convertConfigSettingControlContainer.Children.Add(dataControl);
            }
        }

        /// <summary>
        /// New-task mode is skipped because its output box is locked and the input handler rebuilds
        /// the editor. The count check covers the output box being emptied while it is refilled.
        /// </summary>
        private void comboBoxOutputFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxOutputFormat.Items.Count == 0 || null != newTaskWindow)
            {
                return;
            }

            UpdateConvertConfigSettingControl();
        }
        /// <summary>
        /// In both task modes the output format is fixed, so only a rebuild is needed. In default
        /// mode the output list is refilled for the new input, and choosing an output then leads to
        /// the rebuild.
        /// </summary>
        private void comboBoxInputFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (null != newTaskWindow||(null != convertTask))
            { 
                UpdateConvertConfigSettingControl();
                return;
            }
            string inputFormat = comboBoxInputFormat.SelectedItem.ToString();
            List<InOutPutInfo> tempInfoList = GetOutputFileFormatByInputFileFormat(inputFormat);

            comboBoxOutputFormat.Items.Clear();
            foreach (InOutPutInfo inOutPutInfo in tempInfoList)
            {
                comboBoxOutputFormat.Items.Add(inOutPutInfo.OutputFormat);
            }

            if (comboBoxOutputFormat.Items.Count == 0)
            { 
                return;
            }

            // "SVL2.0 (*.svlx)" is preferred when this input offers it; otherwise the first listed
            // output is chosen.
            if (comboBoxOutputFormat.Items.Contains("SVL2.0 (*.svlx)"))
            { 
                comboBoxOutputFormat.SelectedItem = "SVL2.0 (*.svlx)";
            }
            else
            {
                comboBoxOutputFormat.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// After OK in the confirmation box, copies the shipped config (under the current
        /// directory) over the user's copy and rebuilds the editor. Because this runs only in
        /// default mode, the rebuild reads the file.
        /// </summary>
        private void textBlockResetConfig_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MessageBox.Show(this.FindResource("setdefaultsure").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                string inputFormat = comboBoxInputFormat.SelectedItem.ToString();
                string outputFormat = comboBoxOutputFormat.SelectedItem.ToString();
                string userConfigDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\TalraTo\IxneVan\6.2";
                string configRelativePath = GetConvertConfigFilePath(inputFormat, outputFormat);
                string fileFullName = Environment.CurrentDirectory + configRelativePath;

                string userFileFullName = userConfigDir + configRelativePath;

                // If no shipped copy exists, the user's file is left unchanged, but the editor is
                // still rebuilt from it.
                if (File.Exists(fileFullName))
                {
                    File.Copy(fileFullName, userFileFullName, true);
                }

                UpdateConvertConfigSettingControl();
            }
        }
    }
}
