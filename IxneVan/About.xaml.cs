/*
 * An About window whose initialization builds a version-check link and shows it only outside
 * English mode. Clicking that text, or the site hyperlink, opens a web page in the default browser
 * through Process.Start, with the site address chosen by the current language. Esc or the close
 * button shuts the window, and dragging the grid moves it.
 */
using System.Windows;
using System.Windows.Input;
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Windows.Documents;

namespace IxneVan
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();

        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // The link is still built below when the text is hidden, so the text can be shown
            // later without rebuilding it.
            if (Options.language == Options.English)
            {
                textBlockVersionCheck.Visibility = Visibility.Hidden;
            }

            // FindResource throws if no resource with the "versioncheck" key is found.
            Hyperlink hyperlink = new Hyperlink(new Run(FindResource("versioncheck").ToString()));
            textBlockVersionCheck.Inlines.Add(hyperlink);
            // Passing true registers the handler for events already marked handled, so a click
            // consumed by the hyperlink still opens the tool page.
            textBlockVersionCheck.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(textBlockVersionCheck_MouseLeftButtonDown), true);
        }


        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            //快捷键退出：Esc
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void gridAbout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, which this event guarantees.
            this.DragMove();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        { }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            // English mode opens an English-language page on the site, and every other language
            // opens its home page.
            if (Options.language == Options.English)
            { Process.Start("http://www.vendor.example/index.php/Home/Index/index?l=en-us"); }
            else
            {
                Process.Start("http://www.vendor.example"); 
            }
        }

        //访问网站
        private void textBlockVersionCheck_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("http://tools.vendor.example/tool");
        }
    }
}
