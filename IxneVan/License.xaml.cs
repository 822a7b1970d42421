/*
 * Shows a license status window whose text box is filled once, at initialization, with a fixed
 * status listing for four reader modules. It also has buttons that open the activation and license
 * request windows as modal children. The window closes through either the close button or the OK
 * button, and dragging the license grid moves it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace IxneVan
{
    /// <summary>
    /// License.xaml 的交互逻辑
    /// </summary>
    public partial class License : Window
    {
        public License()
        {
            InitializeComponent();
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // Initialized fires after the XAML has loaded, so textBoxLicenseStatus exists when the
            // status text is written.
            initLicenseStatus();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void gridLicense_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is held down, which is why it is
            // called from the MouseLeftButtonDown handler.
            this.DragMove();
        }

        /// <summary>
        /// Builds the status text by string concatenation and queries nothing, so each module's
        /// activation state and remaining days are literal strings. Each module's block starts with
        /// a dashed separator line.
        /// </summary>
        private void initLicenseStatus()
        { 
            string licenseStatus="";
            #region stpProReaderLicenseStatus
            licenseStatus += "--------------------------\n ";
            licenseStatus += "Pro/E Reader: ";
            licenseStatus += "已激活\n";
            licenseStatus += "剩余天数：";
            licenseStatus +="30\n";
            #endregion

            #region stpCatiaV5ReaderLicenseStatus
            licenseStatus += "--------------------------\n";
            licenseStatus += "CatiaV5 Reader: ";
            licenseStatus += "未激活\n";

            #endregion

            #region UGReaderLicenseStatus
            licenseStatus += "--------------------------\n ";
            licenseStatus += "UG/NX Reader: ";
            licenseStatus += "已激活\n";
            licenseStatus += "剩余天数：";
            licenseStatus += "30\n";
            #endregion

            #region SolidWorksReaderLicenseStatus
            licenseStatus += "--------------------------\n ";
            licenseStatus += "SolidWorks Reader: ";
            licenseStatus += "已激活\n";
            licenseStatus += "剩余天数：";
            licenseStatus += "30\n";

            #endregion

            this.textBoxLicenseStatus.Text = licenseStatus;


        }

        private void InstallLicense_Click(object sender, RoutedEventArgs e)
        {
            LicenseActivation licenseActivationWindow = new LicenseActivation();
            licenseActivationWindow.ShowInTaskbar = false;
            licenseActivationWindow.Owner = this;
            // Setting Owner and calling ShowDialog keeps the activation window above this one and
            // blocks this window until the child closes.
            licenseActivationWindow.ShowDialog();
        }

        private void applyforLicense_Click(object sender, RoutedEventArgs e)
        {
            LicenseGet licenseGetWindow = new LicenseGet();
            licenseGetWindow.ShowInTaskbar = false;
            licenseGetWindow.Owner = this;
            licenseGetWindow.ShowDialog();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


    }
}
