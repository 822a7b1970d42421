/*
 * A WPF settings control that edits a JcdConvertConfig through a line tolerance text box and a
 * jewel type combo box. The constructor stores the config, the Initialized handler copies its
 * values into the controls, and SaveConfig copies the control values back into it. Each save and
 * export path runs SaveConfig first, so what gets written matches the screen. An import replaces
 * the held config only when the load status is zero, then refreshes the controls. Key handlers
 * limit the tolerance boxes to digits and a single decimal point, and the command binding keeps
 * its commands from running.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

using SView.Convert.Tasks;

namespace IxneVan
{
    /// <summary>
    /// JcdConvertConfigSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class JcdConvertConfigSettingControl : UserControl
    {
        public Window parent;

        /// <summary>
        /// The config being edited. SaveConfig updates it in place, and a successful import
        /// replaces it.
        /// </summary>
        JcdConvertConfig config;

        public JcdConvertConfigSettingControl(Window parent, JcdConvertConfig config)
        {
            this.parent = parent;
            this.config = config;
            // config is assigned before InitializeComponent, so it is already set when the
            // Initialized handler calls InitControl.
            InitializeComponent();
        }


        private void UserControl_Initialized(object sender, EventArgs e)
        {
            InitControl();
        }


        private void InitControl()
        {
            // Invariant culture always writes '.' as the separator, which matches the key filter.
            // For example, 0.05 shows as "0.05" even where the culture uses a comma.
            textBoxLineTolerance.Text = config.LineTolerance.ToString(CultureInfo.InvariantCulture);

            // JewelType is used as a position in the combo list, and SaveConfig stores the
            // selected position back, so the two must line up.
            comboBoxJewelType.SelectedIndex = config.JewelType;
        }

        public void ImportConvertConfig()
        {
            System.Windows.Forms.OpenFileDialog localOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            localOpenFileDialog.Title = this.FindResource("selectfile").ToString();
            localOpenFileDialog.Filter = "config|*.config";
            localOpenFileDialog.Multiselect = false;
            localOpenFileDialog.FileName = string.Empty;
            localOpenFileDialog.FilterIndex = 1;
            localOpenFileDialog.RestoreDirectory = true;
            localOpenFileDialog.DefaultExt = "zip";
            // Only Cancel returns early here. Any other result goes on to read FileName.
            System.Windows.Forms.DialogResult localDialogResult = localOpenFileDialog.ShowDialog();
            if (localDialogResult == System.Windows.Forms.DialogResult.Cancel) //取消选择文件
            {
                return;
            }
            string path = localOpenFileDialog.FileName;
            // The outcome of the load is read afterwards from the static
            // ConvertConfigUtil.loadStatus, so the check has to follow this call directly.
            JcdConvertConfig loadedConfig = ConvertConfigUtil.LoadJcdConvertConfig(path);
            // A status of -1 adds a specific message before the generic failure message. Any
            // nonzero status keeps config and skips the refresh of the controls.
            if (ConvertConfigUtil.loadStatus != 0)
            {
                if (-1 == ConvertConfigUtil.loadStatus)
                {
                    System.Windows.MessageBox.Show(this.FindResource("importErrorConfig").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                System.Windows.MessageBox.Show(this.FindResource("importfail").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            config = loadedConfig;
            // Refreshes the boxes from the loaded config. Without this, the next save would write
            // the old screen values into the newly loaded config.
            InitControl();
            System.Windows.MessageBox.Show(this.FindResource("importsuccess").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public void ExportConvertConfig()
        {
            string dir = System.IO.Path.GetDirectoryName(@"d:\");
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog() {
                FileName = "JcdConverter.config",
                DefaultExt = ".config",
                Filter = "config|*.config",
                InitialDirectory = dir
            };

            bool? result = dlg.ShowDialog();
            string filename = dlg.FileName;
            if (result == true)
            {
                // If the tolerance box can't be read, the export stops after the user has picked a
                // file, with no file written and no message.
                if (!SaveConfig())
                {
                    return;
                }
                ConvertConfigUtil.Save(config, filename);
                System.Windows.MessageBox.Show(this.FindResource("savesuccess").ToString(), this.FindResource("prompt").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        public bool SaveConvertConfig(string convertConfigPath)
        {
            // Writes the box values back into config before saving; false, with nothing saved,
            // when the tolerance box holds no number.
            if (!SaveConfig())
            {
                return false;
            }
            ConvertConfigUtil.Save(config, convertConfigPath);
            return true;
        }

        public string SaveConvertConfig()
        {
            // The box values are copied into config first, so the returned string matches the
            // screen; null when the tolerance box holds no number.
            if (!SaveConfig())
            {
                return null;
            }
            return ConvertConfigUtil.ToString(config);
        }
        
        private bool SaveConfig()
        {
            double tolerance;
            // If the text can't be read, config is left as it was. The jewel type is not copied
            // either, because the return comes first.
            if (!Util.ReadTolerance(textBoxLineTolerance, out tolerance))
            {
                return false;
            }
            config.LineTolerance = tolerance;

            config.JewelType = comboBoxJewelType.SelectedIndex;
            return true;
        }
        /// <summary>
        /// Clicking a tree item whose header equals either of two resource strings selects the
        /// first tab. e.Source is the item the event came from, and a header that is not a string
        /// becomes null and matches neither.
        /// </summary>
        private void treeView_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TreeViewItem item = e.Source as TreeViewItem;
            if (item != null)
            {
                var name = item.Header as string;
                if (name == this.FindResource("generalconfig2").ToString()|| name == this.FindResource("strconfig").ToString())
                {
                    this.tabControlJcdConvertConfigSetting.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Lets through number pad digits, main-row digits without Shift, Tab, and a decimal point
        /// key only while the text has no '.' yet. Every other key is marked handled and dropped.
        /// For example, with "1.5" in the box a further period is blocked, while with "15" it
        /// passes.
        /// </summary>
        private void textBoxLineTolerance_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                if (textBox.Text.Contains(".") && e.Key == Key.Decimal)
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
                // With Shift held, the main-row digit and period keys type symbols, so those
                // presses are marked handled and dropped.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    if (textBox.Text.Contains(".") && e.Key == Key.OemPeriod)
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
        /// Uses the same filter as the line tolerance handler: digits, Tab and at most one '.',
        /// checked against the whole current text.
        /// </summary>
        private void textBoxAngleTolerance_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key == Key.Decimal || e.Key.ToString() == "Tab")
            {
                if (textBox.Text.Contains(".") && e.Key == Key.Decimal)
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
                    if (textBox.Text.Contains(".") && e.Key == Key.OemPeriod)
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
        /// Reports every command routed through this binding as unable to run, and marks the query
        /// handled so it goes no further up the tree.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }


    }
}
