using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SView.Convert.Tasks;

namespace IxneVan
{
    public class Util
    {
        /// <summary>
        /// The format table's entry for the task's input and output format, or null.
        /// </summary>
        public static InOutPutInfo GetFormatInfo(ConvertTask task)
        {
            return Options.infoList.Find(info => info.InputFormat == task.FileType && info.OutputFormat == task.OutputFileType);
        }

        /// <summary>
        /// The task's output model file: OutputPath\Name plus the output extension of its format
        /// pair, as PropertyWindow builds it.
        /// </summary>
        public static string GetSvlFilePath(ConvertTask task)
        {
            InOutPutInfo info = GetFormatInfo(task);
            return task.OutputPath + @"\" + task.Name + (info == null ? "" : info.OutputFormatExt);
        }

        /// <summary>
        /// The snapshot image the converter writes beside the model file.
        /// </summary>
        public static string GetImgFilePath(ConvertTask task)
        {
            return Path.ChangeExtension(GetSvlFilePath(task), ".png");
        }

        /// <summary>
        /// The number in a tolerance box. The box's key filter lets only digits and one period in,
        /// so the text is read, as the settings editors write it, in the invariant culture. When it
        /// holds no number (empty, or a lone period) a warning is shown and false is returned.
        /// </summary>
        public static bool ReadTolerance(TextBox textBox, out double value)
        {
            if (double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }
            MessageBox.Show(textBox.FindResource("invalidtolerance").ToString(), textBox.FindResource("warning").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }
    }
}
