namespace ElviLio.SViewUser
{
    /// <summary>
    /// A model to download. From My space: user_file_id (or shareId), ModelName and ModelType
    /// name the file and its size is in bytes; from the cloud model library: downLoadType is set,
    /// file is the model's URL and size is the text shown. saveFilePath is the chosen folder.
    /// </summary>
    public class DownLoadDataModel
    {
        public string img;
        public string name;
        public string type;
        public string size;
        public string file;
        public string user_file_id;
        public string shareId;
        public string downLoadType;
        public string ModelName;
        public string ModelType;
        public string saveFilePath;
    }
}
