/*
 * Displays this machine's host name and a MAC address at initialization so the user can request a
 * license, and opens a web page from a hyperlink. Both values are stored in fields and shown in
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;
using System.Net.Mail;

using System.Diagnostics;

namespace IxneVan
{
    /// <summary>
    /// LicenseGet.xaml 的交互逻辑
    /// </summary>
    public partial class LicenseGet : Window
    {
        public LicenseGet()
        {
            InitializeComponent();
        }


        private void Window_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            getComputerName();
            getMACAddress();            
        }

        private void getComputerName()
        {
            // Dns.GetHostName returns the local host name, not a fully qualified domain name.
            ComputerName = Dns.GetHostName();
            this.labelComputeNameValue.Content = ComputerName;
        }

        private void getMACAddress()
        {

            // Collects the address of every interface, then keeps only the first in enumeration
            // order. With no interfaces, MacAddress stays null and the label shows nothing.
            List<string> ListMacAddress = new List<string>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // PhysicalAddress.ToString gives uppercase hex digits with no separators.
                ListMacAddress.Add(adapter.GetPhysicalAddress().ToString());
            }
            if (ListMacAddress.Count > 0)
            {
                MacAddress = ListMacAddress[0];
            }
            this.labelMACAddressValue.Content = MacAddress;
        }

        private string ComputerName;
        private string MacAddress;

        private void Hyperlink_Click_ApplyWebsite(object sender, RoutedEventArgs e)
        {
            Process.Start("http://license.example/license/windows");            
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


    }
}
