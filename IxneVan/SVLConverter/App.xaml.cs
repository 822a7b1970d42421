using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using IxneVan;

namespace SVLConverter
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// Held in a field for the whole run, so the named mutex stays owned and a second launch
        /// sees it as taken.
        /// </summary>
        private Mutex mutex;

        public App()
        {
            this.Startup += new StartupEventHandler(App_Startup);
        }
        private void App_Startup(object sender, StartupEventArgs e)
        {
            bool ret;
            // ret is false when another process already owns "IxneVan"; that copy shows the
            // message and exits before MainWindow opens.
            mutex = new Mutex(true, "IxneVan", out ret);
            if (!ret)
            {
                MessageBox.Show(FindResource("programruning").ToString());
                System.Environment.Exit(0);
            }

            // Settings, task database, format table, per-user converter settings and language.
            Options.ReadOptions();
            if (!File.Exists(Options.defaultConfigPath))
            {
                Options.InitDefaultConfigPath();
            }
            // The input files' filter: all formats first, then each format.
            List<string> listFilter = new List<string> { FindResource("allformats") + "|" };
            Options.ReadFilter(Environment.CurrentDirectory + "\\Filter.xml", listFilter);
            Options.openFilter = string.Concat(listFilter);
        }

        [STAThread]      //加上这个特性. 表示该线程主要用于创建和传送Ole对象,在程序中创建STA线程(一个线程只拥有一个窗体)
        public static void Main()
        {
            SplashScreen splash = new SplashScreen("image/splashscreen.png");
            // true closes the splash automatically once the main window has loaded.
            splash.Show(true);
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
