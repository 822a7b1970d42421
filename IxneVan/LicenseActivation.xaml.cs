/*
 * Lets the user pick a .lic file and registers the folder that contains it under the current
 * user's FLEXlm License Manager registry key. The browse button only fills textBoxLicenseFile. The
 * activation button reads that text, strips the file name and appends the folder to the
 * DATAKIT_LICENSE_FILE value, creating the key if it is absent. Any exception in either step is
 * reported with the same warning message box.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxneVan
{
    /// <summary>
    /// LicenseActivation.xaml 的交互逻辑
    /// </summary>
    public partial class LicenseActivation : Window
    {

        public LicenseActivation()
        {
            InitializeComponent();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {   

        }
        private void Window_Initialized(object sender, EventArgs e)
        {
            
        }

        private void buttonBrowseLicenseFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDlg = new System.Windows.Forms.OpenFileDialog
            {
                Title = this.FindResource("selectfile").ToString(),
                Filter = "license file|*.lic",
                Multiselect = true,
                FileName = string.Empty,
                FilterIndex = 1,    
                RestoreDirectory = true,                
                DefaultExt = "zip"
            };
            // A cancelled dialog leaves the text box unchanged.
            if (openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            try
            {
                string[] files = openFileDlg.FileNames;     
                // Multiselect allows several files, but the loop breaks after the first one, so
                // only the first selected path is kept.
                foreach (string file in files)
                {
                    this.textBoxLicenseFile.Text = file;
                    break;
                }
            }
            catch (Exception)
            {
                MessageBox.Show(this.FindResource("closesure").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;

            }
        }

        private void buttonActivation_Click(object sender, RoutedEventArgs e)
        {


            try
            {     
                string DATAKIT_LICENSE_FILE = this.textBoxLicenseFile.Text;
                // Keeps only the directory: for C:\lic\a.lic the text becomes C:\lic. If there is
                // no backslash, LastIndexOf returns -1 and Substring throws, so control moves to
                // the catch below.
                DATAKIT_LICENSE_FILE = DATAKIT_LICENSE_FILE.Substring(0, DATAKIT_LICENSE_FILE.LastIndexOf("\\"));
                // The key is opened writable (true) because SetValue is called on it later.
                RegistryKey subFlexlmKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\FLEXlm License Manager", true);
                if (subFlexlmKey == null)
                {
                    subFlexlmKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\FLEXlm License Manager");
                }
                string licenseFilePath = "";
                // An existing value is extended rather than replaced: with C:\old stored, the new
                // value becomes C:\old;C:\lic. Selecting the same folder again appends it a second
                // time.
                if (RegeditItemExist("DATAKIT_LICENSE_FILE", subFlexlmKey))
                {
                    licenseFilePath = subFlexlmKey.GetValue("DATAKIT_LICENSE_FILE").ToString();
                    licenseFilePath += (";" + DATAKIT_LICENSE_FILE);
                }
                else
                {
                    licenseFilePath = DATAKIT_LICENSE_FILE;
                }                
                subFlexlmKey.SetValue("DATAKIT_LICENSE_FILE", licenseFilePath);
                subFlexlmKey.Close();



            }
            catch (Exception)
            {
                MessageBox.Show(this.FindResource("closesure").ToString(), this.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;

            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Returns true when the key has a value named itemName, comparing names with exact,
        /// case-sensitive string equality. A null key gives false.
        /// </summary>
        public static bool RegeditItemExist(string itemName, RegistryKey subFlexlmKey)
        {
            if (subFlexlmKey == null)
            {
                return false;
            }
            string[] subKeyNames = subFlexlmKey.GetValueNames();
            foreach (string subKeyName in subKeyNames)
            {
                if (subKeyName == itemName)
                {
                    return true;
                }
            }
            return false;
        }

        private void radioButtonLicenseFile_Checked(object sender, RoutedEventArgs e)
        {

        }

    }

}
