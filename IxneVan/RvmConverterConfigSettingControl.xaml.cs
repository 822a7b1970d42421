/*
 * Edits an RvmConverterConfig through a WPF panel with two tabs: a precision tab, where a slider
 * and two tolerance boxes set the line and angle tolerances, and an LOD tab, where six checkboxes
 * pick levels. InitControl copies the config object into the controls, and SaveConfig copies the
 * controls back into it. Import runs InitControl after loading, while export and both
 * SaveConvertConfig overloads run SaveConfig before writing a file or building a string. Toggling
 * CustomLOD switches which group of controls is enabled, and the key and command handlers keep the
 * tolerance boxes to plain decimal text. The LOD list button opens RvmLODList on the config's own
 * tolerance level list.
 */
using Newtonsoft.Json.Linq;
using SView.Convert.Tasks;
using System;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;


namespace IxneVan
{
    /// <summary>
    /// RvmConverterConfigSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class RvmConverterConfigSettingControl : UserControl
    {
        /// <summary>
        /// Used as the owner of the LOD list dialog, so that dialog stays above this window.
        /// </summary>
        public Window parent;

        /// <summary>
        /// The object every handler reads and writes; ImportConvertConfig can replace it with a
        /// newly loaded one.
        /// </summary>
        private RvmConverterConfig config;

        /// <summary>
        /// Both fields are set before InitializeComponent, because loading the markup can raise
        /// Initialized, whose handler reads config through InitControl.
        /// </summary>
        public RvmConverterConfigSettingControl(Window parent, RvmConverterConfig config)
        {
            this.parent = parent;
            this.config = config;
            InitializeComponent();
        }

        /// <summary>
        /// Fills the controls once the markup is loaded, so they start from the config given to the
        /// constructor.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            InitControl();
        }
        private void treeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // Source is the element that raised the bubbling event; a click whose source is not a
            // TreeViewItem is ignored.
            TreeViewItem item = e.Source as TreeViewItem;
            if (item == null) { return; }

            // Headers are compared with localized resource strings, so a header that is not a
            // plain string, or that matches none of the three, leaves the tab as it is.
            string header = item.Header as string;
            //生成配置
            if (header == this.FindResource("generalconfig2").ToString() || header == this.FindResource("precisionconfig").ToString())
            {
                // The general and precision entries both lead to the first tab; the LOD entry
                // leads to the second.
                this.tabControlRvmConverterConfigSetting.SelectedIndex = 0;
                return;
            }
            //LOD设置
            if (header == this.FindResource("lodconfig").ToString())
            {
                this.tabControlRvmConverterConfigSetting.SelectedIndex = 1;
                return;
            }
        }
        /// <summary>
        /// Loads config into the controls, and runs again after an import. The slider position
        /// reverses the line-tolerance mapping of slider_ValueChanged: 0.5 gives 10, 10 gives 0,
        /// 5.25 gives 5, and a stored 0 gives about 10.53. The slider is set first, so any text and
        /// ticks that slider_ValueChanged writes for that move are then replaced by the stored
        /// values below.
        /// </summary>
        private void InitControl()
        {

            //精度设置
            slider.Value = 10 - ((config.LineTolerance - 0.5) * 10 / 9.5);

            // A stored 0 means the tolerance is off: the box is unticked and greyed out but still
            // shows "0".
            if (config.LineTolerance != 0)
            {
                checkBoxLineTolerance.IsChecked = true;
                textBoxLineTolerance.Text = config.LineTolerance.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                checkBoxLineTolerance.IsChecked = false;
                textBoxLineTolerance.IsEnabled = false;
                textBoxLineTolerance.Text = config.LineTolerance.ToString(CultureInfo.InvariantCulture);
            }

            // The same on/off rule as for the line tolerance, applied to the angle tolerance.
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

            //LOD设置
            checkBoxCustomLOD.IsChecked = config.CustomLOD;
            // CustomLOD greys out the whole precision group and enables the six level boxes;
            // without it the reverse holds.
            if (config.CustomLOD)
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
                // Each text box follows its own checkbox here, so a tolerance stored as off stays
                // greyed out even with CustomLOD off.
                textBoxLineTolerance.IsEnabled = checkBoxLineTolerance.IsChecked == true;
                textBoxAngleTolerance.IsEnabled = checkBoxAngleTolerance.IsChecked == true;
                checkBoxLOD1.IsEnabled = false;
                checkBoxLOD2.IsEnabled = false;
                checkBoxLOD3.IsEnabled = false;
                checkBoxLOD4.IsEnabled = false;
                checkBoxLOD5.IsEnabled = false;
                checkBoxLOD6.IsEnabled = false;
            }

            //CustomLOD选中
            checkBoxLOD1.IsChecked = checkBoxLOD2.IsChecked = checkBoxLOD3.IsChecked = checkBoxLOD4.IsChecked = checkBoxLOD5.IsChecked = checkBoxLOD6.IsChecked = false;
            // Reads DefaultTolerance.listLevel, the same list SaveConfig rebuilds; a repeated
            // level just ticks the same box again.
            for (int i = 0; i < config.DefaultTolerance.listLevel.Count; i++)
            {
                // Only levels 1..6 have a checkbox, and other values are ignored. The boxes are
                // cleared above, so after an import only the file's levels are ticked.
                switch (config.DefaultTolerance.listLevel[i])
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
        /// Asks for a .config file, loads it through ConvertConfigUtil and reports the outcome in
        /// message boxes; a cancelled dialog changes nothing.
        /// </summary>
        public void ImportConvertConfig()
        {
            System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
            open.Title = this.FindResource("selectfile").ToString();
            open.Filter = "config|*.config";
            open.Multiselect = false;
            open.FileName = String.Empty;
            open.FilterIndex = 1;
            open.RestoreDirectory = true;
            open.DefaultExt = "zip";

            if (open.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            string filePath = open.FileName;

            // config is replaced only when the file loads, so a failed import keeps the settings
            // the controls show.
            RvmConverterConfig loadedConfig = ConvertConfigUtil.LoadRvmConverterConfig(filePath);

            // loadStatus is a static field set by the load call. Any non-zero value counts as
            // failure, and -1 shows one extra message before the general failure message.
            if (ConvertConfigUtil.loadStatus != 0)
            {
                if (-1 == ConvertConfigUtil.loadStatus)
                {
                    System.Windows.MessageBox.Show(this.FindResource("importErrorConfig").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                System.Windows.MessageBox.Show(this.FindResource("importfail").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // From here this control works on the loaded object, not on the one passed to the
            // constructor, so later saves do not reach that earlier object.
            config = loadedConfig;
            InitControl();
            System.Windows.MessageBox.Show(this.FindResource("importsuccess").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        /// <summary>
        /// Asks for a target path, then writes the settings shown on screen there; a cancelled
        /// dialog writes nothing.
        /// </summary>
        public void ExportConvertConfig()
        {
            //提示保存路径
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = "RVMConverters.config",//设置保存时的文件名称
                DefaultExt = ".config",
                Filter = "config|*.config",//设置为*.config
            };
            string directory = System.IO.Path.GetDirectoryName(@"d:\");
            saveFileDialog.InitialDirectory = directory;

            bool? result = saveFileDialog.ShowDialog();
            string strPath = saveFileDialog.FileName;

            if (result == true)
            {
                // Copies the control values into config first, so the exported file matches what
                // is on screen and not the last loaded state; refused values are not exported.
                if (!SaveConfig())
                {
                    return;
                }

                ConvertConfigUtil.Save(config, strPath);
                System.Windows.MessageBox.Show(this.FindResource("savesuccess").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// False, with nothing saved, when a tolerance box holds no number.
        /// </summary>
        public bool SaveConvertConfig(string convertConfigPath)
        {
            if (!SaveConfig())
            {
                return false;
            }

            ConvertConfigUtil.Save(config, convertConfigPath);
            return true;
        }
        /// <summary>
        /// Works like the path overload but returns the settings as text from
        /// ConvertConfigUtil.ToString, or null when a tolerance box is refused. Both overloads
        /// write the controls into config first, so config changes even when only the text is
        /// wanted.
        /// </summary>
        public string SaveConvertConfig()
        {
            if (!SaveConfig())
            {
                return null;
            }
            return ConvertConfigUtil.ToString(config);
        }

        /// <summary>
        /// Writes the UI state into config. An unticked tolerance is stored as 0, which InitControl
        /// reads back as off. False when a ticked tolerance box holds no number.
        /// </summary>
        private bool SaveConfig()
        {
            //精度设置
            double tolerance;
            // Convert.ToBoolean turns a null IsChecked into false, so an indeterminate box counts
            // as off.
            if (System.Convert.ToBoolean(checkBoxLineTolerance.IsChecked))
            {
                if (!Util.ReadTolerance(textBoxLineTolerance, out tolerance))
                {
                    return false;
                }
                config.LineTolerance = tolerance;
            }
            else
            {
                config.LineTolerance = 0;
            }
            // If the angle box is refused here, LineTolerance has already been written above,
            // while the LOD fields keep their old values.
            if (System.Convert.ToBoolean(checkBoxAngleTolerance.IsChecked))
            {
                if (!Util.ReadTolerance(textBoxAngleTolerance, out tolerance))
                {
                    return false;
                }
                config.AngleTolerance = tolerance;
            }
            else
            {
                config.AngleTolerance = 0;
            }

            //LOD设置
            config.CustomLOD = System.Convert.ToBoolean(checkBoxCustomLOD.IsChecked);
            // The level list is rebuilt from the six boxes whether or not CustomLOD is ticked. It
            // comes out ascending and without duplicates: ticks on 2 and 5 give [2, 5].
            config.DefaultTolerance.listLevel.Clear();

            // Comparing with true handles the nullable IsChecked, so null counts as unticked.
            if (true == checkBoxLOD1.IsChecked)
            {
                config.DefaultTolerance.listLevel.Add(1);
            }
            if (true == checkBoxLOD2.IsChecked)
            {
                config.DefaultTolerance.listLevel.Add(2);
            }
            if (true == checkBoxLOD3.IsChecked)
            {
                config.DefaultTolerance.listLevel.Add(3);
            }
            if (true == checkBoxLOD4.IsChecked)
            {
                config.DefaultTolerance.listLevel.Add(4);
            }
            if (true == checkBoxLOD5.IsChecked)
            {
                config.DefaultTolerance.listLevel.Add(5);
            }
            if (true == checkBoxLOD6.IsChecked)
            {
                config.DefaultTolerance.listLevel.Add(6);
            }
            return true;
        }

        /// <summary>
        /// 函数：精度线公差启用选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxLineTolerance_Click(object sender, RoutedEventArgs e)
        {
            // Unticking writes 0 into config at once and shows "0", the value InitControl reads as
            // off. Ticking only enables the box, and the typed value reaches config at the next
            // SaveConfig.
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
        /// <summary>
        /// 函数：精度角度公差启用选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxAngleTolerance_Click(object sender, RoutedEventArgs e)
        {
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
        /// <summary>
        /// 函数：精度线公差限制只能输入double
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxLineTolerance_KeyDown(object sender, KeyEventArgs e)
        {
            /*限制输入多个小数点和小数点个数*/
            TextBox tbox1 = sender as TextBox;
            //限制右侧小键盘
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                // Numpad digits, the numpad decimal point and Tab get through. The point is
                // dropped when the text already contains one, whichever key typed the first.
                if (tbox1.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }
                else
                {
                    e.Handled = false;
                    return;
                }
            }
            //限制输入数字键和小数点
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.OemPeriod)
            {
                // Top-row digits and the main period get through only when the modifier state is
                // not exactly Shift, so Shift plus a digit is blocked; a second period is dropped
                // as above.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)//限制shift+数字键，防输入中文状态符号键
                {
                    if (tbox1.Text.Contains(".") && e.Key == Key.OemPeriod)//限制多个小数点
                    {
                        e.Handled = true;
                        return;
                    }
                    else
                    {
                        e.Handled = false;
                        return;
                    }
                }

            }
            // Every other key is marked handled, the same as a rejected key above.
            e.Handled = true;
        }
        /// <summary>
        /// The same key filter as textBoxLineTolerance_KeyDown, applied to the angle box.
        /// </summary>
        private void textBoxAngleTolerance_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tbox1 = sender as TextBox;
            //限制右侧小键盘
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                if (tbox1.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }
                else
                {
                    e.Handled = false;
                    return;
                }
            }
            //限制输入数字键和小数点
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.OemPeriod)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)//限制shift+数字键，防输入中文状态符号键
                {
                    if (tbox1.Text.Contains(".") && e.Key == Key.OemPeriod)//限制多个小数点
                    {
                        e.Handled = true;
                        return;
                    }
                    else
                    {
                        e.Handled = false;
                        return;
                    }
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// 函数：禁止粘贴复制剪切
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With CanExecute false and Handled set, the bound command stays disabled and the
            // query stops here instead of bubbling to outer bindings.
            e.CanExecute = false;
            e.Handled = true;
        }
        /// <summary>
        /// Has the same effect as CommandBinding_CanExecute for the binding that uses this handler.
        /// </summary>
        private void CommandBinding_CanExecute_1(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }
        /// <summary>
        /// Maps the slider to both tolerances. The line tolerance runs linearly from 10 at 0 to 0.5
        /// at 10 and is shown with three decimals, so 7.5 gives 2.875. The angle runs from 60 at 0
        /// to 10 at 10 and is then snapped to an entry of dAngleSetting.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)//slider滑动条值改变
        {
            double[] dAngleSetting = new double[] { 10, 12, 15, 18, 20, 30, 36, 45, 60 };
            // Example: a slider value of 7.5 gives 22.5, and 7 gives 25.
            double dValue = 10 + 50 * (10 - slider.Value) / 10;
            for (int i = 0; i < dAngleSetting.Length; i++)
            {
                if (dValue <= dAngleSetting[i])
                {
                    // Nothing lies below the first entry, so any value up to 10 becomes 10.
                    if (i == 0)
                    {
                        dValue = dAngleSetting[i];
                        break;
                    }
                    // Picks the nearer of this entry and the one below, and a tie takes the upper
                    // one. 22.5 is 7.5 from 30 and 2.5 from 20, so it becomes 20; 25 is 5 from
                    // each, so it becomes 30. A value above 60 matches no entry and is kept as
                    // computed.
                    if (dAngleSetting[i] - dValue > dValue - dAngleSetting[i - 1])
                    {
                        dValue = dAngleSetting[i - 1];
                        break;
                    }
                    else
                    {
                        dValue = dAngleSetting[i];
                        break;
                    }
                }
            }
            this.textBoxLineTolerance.Text = (((10 - slider.Value) / 10) * (10 - 0.5) + 0.5).ToString("F3", CultureInfo.InvariantCulture);
            this.textBoxAngleTolerance.Text = (dValue).ToString("F0");
            // Moving the slider turns both tolerances on, including any that were unticked before.
            checkBoxLineTolerance.IsChecked = true;
            checkBoxAngleTolerance.IsChecked = true;
            this.textBoxLineTolerance.IsEnabled = true;
            this.textBoxAngleTolerance.IsEnabled = true;
        }

        /// <summary>
        /// The dialog gets config.listToleranceLevel itself, so pressing OK in it writes straight
        /// into this control's config; it is modal and owned by parent.
        /// </summary>
        private void buttonLODList_Click(object sender, RoutedEventArgs e)
        {
            RvmLODList rvmLODList = new RvmLODList(config.listToleranceLevel);
            rvmLODList.ShowInTaskbar = false;
            rvmLODList.Owner = parent;
            rvmLODList.ShowDialog();
        }

        /// <summary>
        /// 函数：model树节点结构复选框自定义LOD状态改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxCustomLOD_Click(object sender, RoutedEventArgs e)
        {
            // Applies the same enable rules as InitControl, except that turning CustomLOD off
            // enables both text boxes whatever their checkboxes show. The tick itself reaches
            // config only in SaveConfig.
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
    }
}
