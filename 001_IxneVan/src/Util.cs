using System.IO;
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
    }
}
