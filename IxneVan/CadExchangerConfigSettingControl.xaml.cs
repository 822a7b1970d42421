/*
 * Shows and edits the CAD Exchanger conversion settings held in a CadExchangerConvertConfig
 * object. InitControl copies the config into the form's check boxes, combo boxes and text boxes,
 * and SaveConfig copies them back in the same order with the same conversions. UpdateControlStatus
 * collapses every format-specific tree entry and then reveals only those that match the input and
 * output format strings. Import replaces the config from a file and refreshes the form. Export and
 * both SaveConvertConfig overloads call SaveConfig first, and stop if it fails, so unsaved edits
 * are never written.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using SView.Convert.Tasks;
using Microsoft.Win32;


namespace IxneVan
{
    using Convert = System.Convert;

    /// <summary>
    /// CadExchangerConfigSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class CadExchangerConfigSettingControl : System.Windows.Controls.UserControl
    {
        public Window parent;
        /// <summary>
        /// The single object that InitControl reads and SaveConfig writes; ImportConvertConfig
        /// swaps in a freshly loaded instance, so edits are made in place on whichever instance is
        /// current.
        /// </summary>
        SView.Convert.Tasks.CadExchangerConvertConfig config;
        string inputFormat;
        string outputFormat;
        /// <summary>
        /// Matched by plain substring containment in UpdateControlStatus, not by list entry: "STL"
        /// matches because the text contains it, and a short name such as "JT" appears in both this
        /// list and allSurf.
        /// </summary>
        string allMesh = "STL, VRML, OBJ, 3MF, 3DXML, PDF 3D, PRC, JT, Collada,CGR";
        string allSurf = "ACIS,Catia V5 3D,Caita V6/3DEXPERIENCE 3D,IGESG,Inventor 3D,JT,PARASOLIDProE/Creo Parametric 3D,Revit,Rhino,SolidWorks 3D,STEP,UG NX 3D";
        /// <summary>
        /// The fields are assigned before InitializeComponent so that they are already set by the
        /// time UserControl_Initialized reads config and the format strings.
        /// </summary>
        public CadExchangerConfigSettingControl(Window parent, SView.Convert.Tasks.CadExchangerConvertConfig config, string inputFormat, string outputFormat)
        {
            this.parent = parent;
            this.config = config;
            this.inputFormat = inputFormat;
            this.outputFormat = outputFormat;
            InitializeComponent();

        }

        /// <summary>
        /// Fills the controls from config first, then decides which format pages the tree shows.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            InitControl();
            UpdateControlStatus();
        }

        /// <summary>
        /// Most config fields are stored as integers; Convert.ToBoolean gives true for any nonzero
        /// value. The lines with "!" check the box when the field is 0, and SaveConfig writes them
        /// back inverted the same way.
        /// </summary>
        private void InitControl()
        {
            //通用选项
            checkBoxBoundaryLine.IsChecked = !Convert.ToBoolean(config.FILAIRE);
            // The visibility fields use -1 and 0: a value of -1 becomes 0 and leaves the box
            // unchecked, while 0 becomes 1 and checks it. SaveConfig maps checked back to 0 and
            // unchecked back to -1.
            checkBoxBlankedPart.IsChecked = Convert.ToBoolean(config.VISIBILITY + 1);
            checkBoxBlankedAssembly.IsChecked = Convert.ToBoolean(config.ASM_VISIBILITY + 1);
            checkBoxBlankedPMI.IsChecked = Convert.ToBoolean(config.FDT_VISIBILITY + 1);
            checkBoxCustomView.IsChecked = !Convert.ToBoolean(config.MODEL_DISPLAY);
            checkBoxModelProperty.IsChecked = !Convert.ToBoolean(config.META_PARAMETERS);
            checkBoxForcetessmode.IsChecked = !Convert.ToBoolean(config.tessellationConfig.USE_TESSEL);
            checkBoxPMI.IsChecked = !Convert.ToBoolean(config.FDT);
            checkPerBody.IsChecked = Convert.ToBoolean(config.PAR_SOLIDE);
            checkperCatalog.IsChecked = Convert.ToBoolean(config.PER_CATALOG);
            checkBoxLog.IsChecked = Convert.ToBoolean(config.WRITE_LOG_FILE);
            //精度控制
            checkBoxLineTolerance.IsChecked = !Convert.ToBoolean(config.tessellationConfig.LINEAR_DIS);
            // Invariant culture always writes a period as the decimal separator, which is the only
            // separator the key filters on these boxes accept.
            textBoxLineTolerance.Text = config.tessellationConfig.LINEAR_TOL.ToString(CultureInfo.InvariantCulture);
            checkBoxAngleTolerance.IsChecked = !Convert.ToBoolean(config.tessellationConfig.ANGULAR_DIS);
            // The config holds radians and the box shows degrees: 0.523596 / 0.0174532 = 30.
            textBoxAngleTolerance.Text = (config.tessellationConfig.ANGULAR_TOL / 0.0174532).ToString(CultureInfo.InvariantCulture);

            //模型处理
            checkBodyToNurbs.IsChecked = Convert.ToBoolean(config.BODY_TO_NURBS);
            checkBoxKeepAssembyInformation.IsChecked = Convert.ToBoolean(config.KEEP_ASSEMBLY);
            checkBoxMergeBodies.IsChecked = Convert.ToBoolean(config.MERGE_BODIES);
            //iges文件读取配置
            checkBodyNameAs406.IsChecked = Convert.ToBoolean(config.igesConfig.NAME_AS_406);
            //parasolid输出配置
            checkBoxWriteBodyAttributes.IsChecked = Convert.ToBoolean(config.parasolidConfig.WRITE_BODY_ATTRIBUTES);
            checkBoxUsePartName.IsChecked = Convert.ToBoolean(config.parasolidConfig.USE_PART_NAME);
            //CatiaV5输出配置      
            checkBoxHiddenReferencePlane.IsChecked = Convert.ToBoolean(config.catiaV5Config.WRITE_REF_PLANE_AS_HIDDEN);
            checkBoxWriteHybridBodies.IsChecked = Convert.ToBoolean(config.catiaV5Config.WRITE_HYBRID_BODIES);
            // The release number is shown with an "R" prefix, so 21 becomes "R21"; SaveConfig
            // strips that first character again.
            comboBoxCatiaV5OutputVersion.Text = "R" + config.catiaV5Config.WRITE_RELEASE;
            //solidwork文件读取配置
            checkBoxMultiBody.IsChecked = Convert.ToBoolean(config.solidworksConfig.MULTI_BODY);
            //step文件读取配置
            comboBoxStepReaderPMI.SelectedIndex = config.stepConfig.READ_FDT;
            //step输出配置   
            comboBoxStepWriterPMI.SelectedIndex = config.stepConfig.WRITE_FDT;
            // The STEP, PDF and JT combo boxes map item index directly to the stored value, so the
            // order of items in each box must match the numbering the config uses.
            comboBoxStepWriterPMIPolyline.SelectedIndex = config.stepConfig.WRITE_FDT_POLYLINE;
            comboBoxStepWriterVersion.SelectedIndex = config.stepConfig.WRITE_VERSION;
            comboBoxStepWriterItemName.SelectedIndex = config.stepConfig.WRITE_ITEMNAME;
            comboBoxStepWriterProperty.SelectedIndex = config.stepConfig.WRITE_PROPERTY;
            //pdf文件输出配置
            checkBoxPdfWriterRasterizeTexts.IsChecked = Convert.ToBoolean(config.pdfConfig.RASTERIZE_TEXTS);
            checkBoxPdfWriterPrc.IsChecked = Convert.ToBoolean(config.pdfConfig.WRITE_PRC);
            comboBoxPdfWriterGeoFormat.SelectedIndex = config.pdfConfig.Geo_FORMAT;
            //jt文件读取配置
            checkBoxJtReaderPMIAsSemantic.IsChecked = Convert.ToBoolean(config.jtConfig.JT_PMI_AS_SEMANTIC);
            //jt输出配置
            checkBoxJtWriterXtBrep.IsChecked = Convert.ToBoolean(config.jtConfig.WRITE_XTBREP);
            // Shown as plain text; SaveConfig parses it back with Convert.ToInt16.
            comboBoxJtWriterVersion.Text = config.jtConfig.WRITE_RELEASE.ToString();
            comboBoxJtWriterType.SelectedIndex = config.jtConfig.WRITE_EXPORT_TYPE;

            // Setting IsChecked from code does not raise Click, so the enabled state that
            // checkBoxLineTolerance_Click and checkBoxAngleTolerance_Click would set is applied
            // here by hand.
            if (Convert.ToBoolean(checkBoxLineTolerance.IsChecked))
            { textBoxLineTolerance.IsEnabled = true; }
            else
            { textBoxLineTolerance.IsEnabled = false; }
            if (Convert.ToBoolean(checkBoxAngleTolerance.IsChecked))
            { textBoxAngleTolerance.IsEnabled = true; }
            else
            { textBoxAngleTolerance.IsEnabled = false; };
        }

        /// <summary>
        /// Collapses all seventeen format entries first, so that calling this again after an import
        /// never leaves a page from the earlier state visible.
        /// </summary>
        void UpdateControlStatus()
        {
            itemPrecision.Visibility = Visibility.Collapsed;
            itemIges.Visibility = Visibility.Collapsed;
            itemIgesReader.Visibility = Visibility.Collapsed;
            itemParasolid.Visibility = Visibility.Collapsed;
            itemParasolidWriter.Visibility = Visibility.Collapsed;
            itemCatiaV5.Visibility = Visibility.Collapsed;
            itemCatiaV5Writer.Visibility = Visibility.Collapsed;
            itemSolidworks.Visibility = Visibility.Collapsed;
            itemSolidworksReader.Visibility = Visibility.Collapsed;
            itemStep.Visibility = Visibility.Collapsed;
            itemStepReader.Visibility = Visibility.Collapsed;
            itemStepWriter.Visibility = Visibility.Collapsed;
            itemPdf.Visibility = Visibility.Collapsed;
            itemPdfWriter.Visibility = Visibility.Collapsed;
            itemJt.Visibility = Visibility.Collapsed;
            itemJtReader.Visibility = Visibility.Collapsed;
            itemJtWriter.Visibility = Visibility.Collapsed;

            // An else-if chain, so at most one format pair is shown and the first match wins. With
            // IGES input and STEP output, only the IGES reader page appears and the STEP writer
            // page stays hidden.
            if (inputFormat.Contains("IGES"))
            {
                itemIges.Visibility = Visibility.Visible;
                itemIgesReader.Visibility = Visibility.Visible;
            }
            else if (outputFormat.Contains("PARASOLID"))
            {
                itemParasolid.Visibility = Visibility.Visible;
                itemParasolidWriter.Visibility = Visibility.Visible;
            }
            else if (outputFormat.Contains("Catia V5 3D"))
            {
                itemCatiaV5.Visibility = Visibility.Visible;
                itemCatiaV5Writer.Visibility = Visibility.Visible;
            }
            else if (inputFormat.Contains("SolidWorks 3D"))
            {
                itemSolidworks.Visibility = Visibility.Visible;
                itemSolidworksReader.Visibility = Visibility.Visible;
            }
            else if (inputFormat.Contains("STEP"))
            {
                itemStep.Visibility = Visibility.Visible;
                itemStepReader.Visibility = Visibility.Visible;
            }
            else if (outputFormat.Contains("STEP"))
            {
                itemStep.Visibility = Visibility.Visible;
                itemStepWriter.Visibility = Visibility.Visible;
            }
            else if (outputFormat.Contains("PDF 3D"))
            {
                itemPdf.Visibility = Visibility.Visible;
                itemPdfWriter.Visibility = Visibility.Visible;
            }
            else if (inputFormat.Contains("JT"))
            {
                itemJt.Visibility = Visibility.Visible;
                itemJtReader.Visibility = Visibility.Visible;
            }
            else if (outputFormat.Contains("JT"))
            {
                itemJt.Visibility = Visibility.Visible;
                itemJtWriter.Visibility = Visibility.Visible;
            }
            // Takes the text before the parenthesis and also drops the character just before it.
            // For example, "STEP (*.stp)" becomes "STEP". Both strings must contain "(" at index 1
            // or later, or Substring throws.
            string inF = inputFormat.Substring(0, inputFormat.IndexOf("(") - 1);
            string outF = outputFormat.Substring(0, outputFormat.IndexOf("(") - 1);
            // The precision page appears only for a surface-to-mesh conversion, for example STEP
            // to STL. Because this is a substring test, a name that happens to appear inside
            // either list also counts.
            if (allSurf.Contains(inF) && allMesh.Contains(outF))
            {
                itemPrecision.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 导入xml配置文件
        /// </summary>
        public void ImportConvertConfig()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = this.FindResource("selectfile").ToString();
            openFileDialog.Filter = "config|*.config";
            openFileDialog.Multiselect = false;
            openFileDialog.FileName = string.Empty;
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.DefaultExt = "zip";
            
            // Only Cancel returns early; any other dialog result goes on to load the chosen path.
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            // 获取选择的文件路径
            string path = openFileDialog.FileName;
            // Load reports its outcome through the static ConvertConfigUtil.loadStatus, which must
            // be read right after this call. Any nonzero value is a failure.
            CadExchangerConvertConfig loadedConfig = ConvertConfigUtil.Load(path);
            if (ConvertConfigUtil.loadStatus != 0)
            {
                // A status of -1 shows an extra message first; the generic failure message follows
                // for every nonzero status.
                if (ConvertConfigUtil.loadStatus == -1)
                {
                    MessageBox.Show(this.FindResource("importErrorConfig").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                
                MessageBox.Show(this.FindResource("importfail").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The old config is dropped, so unsaved edits on the form are lost; the form and the
            // visible pages are then rebuilt from the loaded values.
            config = loadedConfig;
            InitControl();
            UpdateControlStatus();
            MessageBox.Show(this.FindResource("importsuccess").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ExportConvertConfig()
        {

            SaveFileDialog saveFileDialog = new SaveFileDialog() { FileName = "CADExchanger.config", DefaultExt = ".config", Filter = "config|*.config" };
            string path = System.IO.Path.GetDirectoryName("d:\\");
            saveFileDialog.InitialDirectory = path;
            // ShowDialog returns a nullable bool; only true counts as confirmed, so Cancel or a
            // closed dialog saves nothing.
            Nullable<bool> result = saveFileDialog.ShowDialog();
            
            string filepath = saveFileDialog.FileName;
            if (result == true)
            {
                // SaveConfig copies the current control values into config first; without it, the
                // export would write the values as last loaded. Refused values are not exported.
                if (!SaveConfig())
                {
                    return;
                }
                // Writes the config that SaveConfig has just updated to the chosen file.
                ConvertConfigUtil.Save(config, filepath);
                MessageBox.Show(this.FindResource("savesuccess").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            }

        }

        /// <summary>
        /// 保存转换配置到指定路径
        /// </summary>
        /// <param name="convertConfigPath"></param>
        /// <returns></returns>
        public Boolean SaveConvertConfig(string convertConfigPath)
        {
            // False, with nothing saved, when a tolerance box holds no number; a failure inside
            // Save surfaces as an exception.
            if (!SaveConfig())
            {
                return false;
            }
            // Writes to the caller's path with no dialog or message.
            ConvertConfigUtil.Save(config, convertConfigPath);
            return true;
        }

        /// <summary>
        /// Returns the config serialized as a string, or null when a tolerance box holds no number.
        /// </summary>
        public string SaveConvertConfig()
        {
            //保存数据
            if (!SaveConfig())
            {
                return null;
            }
            return ConvertConfigUtil.ToString(config);
        }

        /// <summary>
        /// This must mirror InitControl field by field, with the same inversions, offsets and unit
        /// conversions, or a load followed by a save changes values. False when a tolerance box
        /// holds no number.
        /// </summary>
        private bool SaveConfig()
        {
            //通用选项
            config.FILAIRE = Convert.ToInt16(!checkBoxBoundaryLine.IsChecked);
            // Convert.ToInt16 on the nullable IsChecked gives 1 for true and 0 for false or null,
            // so checked gives 1 - 1 = 0 and unchecked gives -1.
            config.VISIBILITY = Convert.ToInt16(checkBoxBlankedPart.IsChecked) - 1;
            config.ASM_VISIBILITY = Convert.ToInt16(checkBoxBlankedAssembly.IsChecked) - 1;
            config.FDT_VISIBILITY = Convert.ToInt16(checkBoxBlankedPMI.IsChecked) - 1;
            config.MODEL_DISPLAY = Convert.ToInt16(!checkBoxCustomView.IsChecked);
            config.META_PARAMETERS = Convert.ToInt16(!checkBoxModelProperty.IsChecked);
            // Negating a nullable bool keeps null as null, so an indeterminate box stores 0 here,
            // the same as a checked one.
            config.tessellationConfig.USE_TESSEL = Convert.ToInt16(!checkBoxForcetessmode.IsChecked);
            config.FDT = Convert.ToInt16(!checkBoxPMI.IsChecked);
            config.PAR_SOLIDE = Convert.ToInt16(checkPerBody.IsChecked);
            config.PER_CATALOG = Convert.ToInt16(checkperCatalog.IsChecked);
            config.WRITE_LOG_FILE = Convert.ToInt16(checkBoxLog.IsChecked);
            //精度控制
            config.tessellationConfig.LINEAR_DIS = Convert.ToInt16(!checkBoxLineTolerance.IsChecked);
            double tolerance;
            // A false return stops the method here, but the general options above have already
            // been written into config; only the fields from this point onward keep their earlier
            // values.
            if (!Util.ReadTolerance(textBoxLineTolerance, out tolerance))
            {
                return false;
            }
            config.tessellationConfig.LINEAR_TOL = tolerance;
            config.tessellationConfig.ANGULAR_DIS = Convert.ToInt16(!checkBoxAngleTolerance.IsChecked);
            // The text box holds degrees and this converts back to radians: 30 * 0.0174532 =
            // 0.523596.
            if (!Util.ReadTolerance(textBoxAngleTolerance, out tolerance))
            {
                return false;
            }
            config.tessellationConfig.ANGULAR_TOL = tolerance * 0.0174532;

            //模型处理
            config.BODY_TO_NURBS = Convert.ToInt16(checkBodyToNurbs.IsChecked);
            config.KEEP_ASSEMBLY = Convert.ToInt16(checkBoxKeepAssembyInformation.IsChecked);
            config.MERGE_BODIES = Convert.ToInt16(checkBoxMergeBodies.IsChecked);
            //iges文件读取配置
            config.igesConfig.NAME_AS_406 = Convert.ToInt16(checkBodyNameAs406.IsChecked);
            //parasolid输出配置
            config.parasolidConfig.WRITE_BODY_ATTRIBUTES = Convert.ToInt16(checkBoxWriteBodyAttributes.IsChecked);
            config.parasolidConfig.USE_PART_NAME = Convert.ToInt16(checkBoxUsePartName.IsChecked);
            //CatiaV5输出配置
            config.catiaV5Config.WRITE_REF_PLANE_AS_HIDDEN = Convert.ToInt16(checkBoxHiddenReferencePlane.IsChecked);
            config.catiaV5Config.WRITE_HYBRID_BODIES = Convert.ToInt16(checkBoxWriteHybridBodies.IsChecked);
            // Drops the first character and parses the rest, so "R21" becomes 21. Empty text makes
            // Substring throw, and non-digit text makes ToInt16 throw.
            string cata5OutputVersion = comboBoxCatiaV5OutputVersion.Text;
            cata5OutputVersion = cata5OutputVersion.Substring(1, cata5OutputVersion.Length - 1);
            config.catiaV5Config.WRITE_RELEASE = Convert.ToInt16(cata5OutputVersion);
            //solidwork文件读取配置
            config.solidworksConfig.MULTI_BODY = Convert.ToInt16(checkBoxMultiBody.IsChecked);
            //step文件读取配置
            config.stepConfig.READ_FDT = comboBoxStepReaderPMI.SelectedIndex;
            //step输出配置
            config.stepConfig.WRITE_FDT = comboBoxStepWriterPMI.SelectedIndex;
            // Stores SelectedIndex as it is; with nothing selected, that value is -1.
            config.stepConfig.WRITE_FDT_POLYLINE = comboBoxStepWriterPMIPolyline.SelectedIndex;
            config.stepConfig.WRITE_VERSION = comboBoxStepWriterVersion.SelectedIndex;
            config.stepConfig.WRITE_ITEMNAME = comboBoxStepWriterItemName.SelectedIndex;
            config.stepConfig.WRITE_PROPERTY = comboBoxStepWriterProperty.SelectedIndex;
            //pdf文件输出配置
            config.pdfConfig.RASTERIZE_TEXTS = Convert.ToInt16(checkBoxPdfWriterRasterizeTexts.IsChecked);
            config.pdfConfig.WRITE_PRC = Convert.ToInt16(checkBoxPdfWriterPrc.IsChecked);
            config.pdfConfig.Geo_FORMAT = comboBoxPdfWriterGeoFormat.SelectedIndex;
            //jt文件读取配置
            config.jtConfig.JT_PMI_AS_SEMANTIC = Convert.ToInt16(checkBoxJtReaderPMIAsSemantic.IsChecked);
            //jt输出配置
            config.jtConfig.WRITE_XTBREP = Convert.ToInt16(checkBoxJtWriterXtBrep.IsChecked);
            // Non-numeric text in the JT version box makes this throw a FormatException rather
            // than return false.
            config.jtConfig.WRITE_RELEASE = Convert.ToInt16(comboBoxJtWriterVersion.Text);
            config.jtConfig.WRITE_EXPORT_TYPE = comboBoxJtWriterType.SelectedIndex;
            return true;
        }

        /// <summary>
        /// The general, precision and model pages are matched by header text against localized
        /// resources, and the format pages by element Name. The tab indices 0 to 11 must follow the
        /// tab order in the control's layout. The STEP and JT parent entries open their reader
        /// tabs, and each writer entry has a tab of its own.
        /// </summary>
        private void treeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = e.Source as TreeViewItem;
            // A click whose source is not a tree item, such as one on empty space, changes
            // nothing.
            if (item == null)
            {
                return;
            }
            string itemString = item.Header as string;
            string itemName = item.Name;
            
            if (itemString == this.FindResource("generalconfig2").ToString() || itemString == this.FindResource("convertcontent").ToString())
            { tabControlCadExchangerConfigSetting.SelectedIndex = 0; }
            else if (itemString == this.FindResource("precisionconfig").ToString())
            { tabControlCadExchangerConfigSetting.SelectedIndex = 1; }
            else if (itemString == this.FindResource("modelProcessing").ToString())
            { tabControlCadExchangerConfigSetting.SelectedIndex = 2; }
            else if (itemName == "itemIges" || itemName == "itemIgesReader")
            { tabControlCadExchangerConfigSetting.SelectedIndex = 3; }
            else if (itemName == "itemParasolid" || itemName == "itemParasolidWriter")
            { tabControlCadExchangerConfigSetting.SelectedIndex = 4; }
            else if (itemName == "itemCatiaV5" || itemName == "itemCatiaV5Writer")
            { tabControlCadExchangerConfigSetting.SelectedIndex = 5; }
            else if (itemName == "itemSolidworks" || itemName == "itemSolidworksReader")
            { tabControlCadExchangerConfigSetting.SelectedIndex = 6; }
            else if (itemName == "itemStep" || itemName == "itemStepReader")
            { tabControlCadExchangerConfigSetting.SelectedIndex = 7; }
            else if (itemName == "itemStepWriter")
            { tabControlCadExchangerConfigSetting.SelectedIndex = 8; }
            else if (itemName == "itemPdf" || itemName == "itemPdfWriter")
            { tabControlCadExchangerConfigSetting.SelectedIndex = 9; }
            else if (itemName == "itemJt" || itemName == "itemJtReader")
            { tabControlCadExchangerConfigSetting.SelectedIndex = 10; }
            else if (itemName == "itemJtWriter")
            { tabControlCadExchangerConfigSetting.SelectedIndex = 11; }
        }

        /// <summary>
        /// Enables the line tolerance box only while its check box is checked; an indeterminate
        /// state converts to false.
        /// </summary>
        private void checkBoxLineTolerance_Click(object sender, RoutedEventArgs e)
        {
            
            if (Convert.ToBoolean(checkBoxLineTolerance.IsChecked))
            { textBoxLineTolerance.IsEnabled = true; }
            else
            { textBoxLineTolerance.IsEnabled = false; }
        }

        /// <summary>
        /// Same rule as checkBoxLineTolerance_Click, applied to the angle tolerance box.
        /// </summary>
        private void checkBoxAngleTolerance_Click(object sender, RoutedEventArgs e)
        {
            
            if (Convert.ToBoolean(checkBoxAngleTolerance.IsChecked))
            { textBoxAngleTolerance.IsEnabled = true; }
            else
            { textBoxAngleTolerance.IsEnabled = false; }
        }

        /// <summary>
        /// Allows keypad digits, keypad decimal, Tab, top-row digits and the period; every other
        /// key is marked handled.
        /// </summary>
        private void textBoxLineTolerance_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox teb = sender as TextBox;
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                // Permits only one decimal point: with "1.5" already in the box, another period is
                // refused.
                if (teb.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
                
            }
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.OemPeriod)
            {
                // Shifted top-row keys are refused, since Shift turns those digit keys into
                // symbols.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    if (teb.Text.Contains(".") && e.Key == Key.OemPeriod)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                    }
                    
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

        /// <summary>
        /// Reports the bound command as unavailable and marks the query handled, so nothing further
        /// along the route can enable the command for this box.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            
            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// Same filter as textBoxLineTolerance_KeyDown: digits, Tab and at most one period.
        /// </summary>
        private void textBoxAngleTolerance_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox teb = sender as TextBox;
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                if (teb.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }

            }
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.OemPeriod)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    if (teb.Text.Contains(".") && e.Key == Key.OemPeriod)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                    }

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

        /// <summary>
        /// Same as CommandBinding_CanExecute, for the other tolerance box.
        /// </summary>
        private void CommandBinding_CanExecute_1(object sender, CanExecuteRoutedEventArgs e)
        {
            
            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// Maps a single slider value to both tolerances, with higher values giving finer results.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double[] tolList = { 10, 12, 15, 18, 20, 30, 36, 45, 60 };
            // A linear map from the slider to degrees: a value of 10 gives 10 and a value of 0
            // gives 60.
            double aTol = 10 + 50 * (10.0 - slider.Value) / 10;
            // Snaps to the nearest list entry, and a tie goes to the larger one. For example, 7
            // gives 25, which lies 5 from both 20 and 30, so 30 is chosen; 5 gives 35, which
            // becomes 36. A result above 60 matches no entry and is left as computed.
            for (int i = 0; i < tolList.Length; i++)
            {
                if(aTol <= tolList[i])
                {
                    if(i==0)
                    {
                        aTol = tolList[i];
                        break;
                    }
                    else if(tolList[i] - aTol > aTol - tolList[i -1])
                    {
                        aTol = tolList[i - 1];
                        break;
                    }
                    else
                    {
                        aTol = tolList[i];
                        break;
                    }
                }
            }

            // 0.5 mm at a slider value of 10, rising to 10 at 0; for example, 5 gives "5.250".
            textBoxLineTolerance.Text = (0.5 + 9.5 * (10.0 - slider.Value) / 10).ToString("F3", CultureInfo.InvariantCulture);
            textBoxAngleTolerance.Text = aTol.ToString("F0");

            // Checks both boxes and enables the text boxes directly, because setting IsChecked
            // from code does not run the Click handlers.
            checkBoxLineTolerance.IsChecked = true;
            checkBoxAngleTolerance.IsChecked = true;
            textBoxLineTolerance.IsEnabled = true;
            textBoxAngleTolerance.IsEnabled = true;
        }
    }
}
