using System.Windows;

namespace SView.Convert.Tasks
{
    /// <summary>
    /// One conversion: an input file and the output format it is converted to. The times are
    /// text in "yyyy-MM-dd HH:mm:ss" form.
    /// </summary>
    public class ConvertTask
    {
        /// <summary>
        /// 等待 waiting, 转换中 converting, 完成 finished, 失败 failed.
        /// </summary>
        public enum ConvertState
        {
            等待,
            转换中,
            完成,
            失败
        }

        public string ID { get; set; }
        /// <summary>
        /// The input file's name without its extension; the output file is named after it.
        /// </summary>
        public string Name { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// The input format's text in the format table.
        /// </summary>
        public string FileType { get; set; }
        /// <summary>
        /// The output format's text in the format table.
        /// </summary>
        public string OutputFileType { get; set; }
        public string OutputPath { get; set; }
        /// <summary>
        /// The task's own converter settings; empty to use the per-user settings of its formats.
        /// </summary>
        public string StrConfig { get; set; }
        public ConvertState State { get; set; }
        public string FileSize { get; set; }
        public string SvlFileSize { get; set; }
        public string CreateTime { get; set; }
        public string BeginTime { get; set; }
        public string FinishTime { get; set; }

        /// <summary>
        /// The state's text in the program's language.
        /// </summary>
        public string StateShow
        {
            get { return Application.Current.FindResource("state" + (int)State).ToString(); }
        }

        /// <summary>
        /// A file size as shown, e.g. "12.50 KB".
        /// </summary>
        public static string SizeText(long bytes)
        {
            return (bytes / 1024.0).ToString("F2") + " KB";
        }
    }
}
