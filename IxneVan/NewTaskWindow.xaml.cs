using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SView.Convert.Tasks;

namespace IxneVan
{
    /// <summary>
    /// NewTaskWindow.xaml 的交互逻辑: the input files and the output format of new tasks.
    /// </summary>
    public partial class NewTaskWindow : Window
    {
        public NewTaskWindow()
        {
            InitializeComponent();
            // The output formats of the format table; the one whose extension is the OutputType
            // setting is chosen first.
            foreach (InOutPutInfo info in Options.infoList)
            {
                if (!comboBox_OutputType.Items.Contains(info.OutputFormat))
                {
                    comboBox_OutputType.Items.Add(info.OutputFormat);
                    if (info.OutputFormatExt == Options.outputType && comboBox_OutputType.SelectedIndex < 0)
                    {
                        comboBox_OutputType.SelectedItem = info.OutputFormat;
                    }
                }
            }
            if (comboBox_OutputType.SelectedIndex < 0 && comboBox_OutputType.Items.Count > 0)
            {
                comboBox_OutputType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A file's input format is the first InputFormat whose InputFormatExt ("*.stp;*.step")
        /// holds its extension; a file of no listed format is left out.
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Title = FindResource("selectfile").ToString();
            dialog.Filter = Options.openFilter;
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            foreach (string file in dialog.FileNames)
            {
                string extension = "*" + Path.GetExtension(file).ToLower();
                InOutPutInfo info = Options.infoList.Find(i => i.InputFormatExt.ToLower().Split(';').Contains(extension));
                if (info == null)
                {
                    continue;
                }
                listBox.Items.Add(new ConvertTask
                {
                    Name = Path.GetFileNameWithoutExtension(file),
                    FilePath = file,
                    FileType = info.InputFormat,
                    OutputFileType = (string)comboBox_OutputType.SelectedItem,
                    OutputPath = Options.outputPath,
                    FileSize = ConvertTask.SizeText(new FileInfo(file).Length)
                });
            }
        }

        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (listBox.SelectedItem != null)
            {
                listBox.Items.Remove(listBox.SelectedItem);
            }
        }

        private void comboBox_OutputType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (ConvertTask task in listBox.Items)
            {
                task.OutputFileType = (string)comboBox_OutputType.SelectedItem;
            }
        }

        private void buttonConfig_Click(object sender, RoutedEventArgs e)
        {
            ConvertConfigSettingWindow configSettingWindow = new ConvertConfigSettingWindow(this);
            configSettingWindow.Owner = this;
            configSettingWindow.ShowDialog();
        }

        /// <summary>
        /// The main window hands the tasks in listBox to the conversion service.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
