using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// What every answer of the user service carries: ResponseFlag "0" is success, and
    /// FailureMsg says why not.
    /// </summary>
    public class ResponseJson
    {
        public string ResponseFlag { get; set; }
        public string FailureMsg { get; set; }
    }

    public class LoginJson : ResponseJson
    {
        public string onlineid { get; set; }
    }

    public class RegisterJson : ResponseJson
    {
    }

    public class ReqPhoneCodeJson : ResponseJson
    {
    }

    public class UpdataInfoJson : ResponseJson
    {
    }

    public class GetInfoJson : ResponseJson
    {
        public string nick_name { get; set; }
        public string image { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
    }

    /// <summary>
    /// The folders and files under one folder of the user's space.
    /// </summary>
    public class UserSpaceJson : ResponseJson
    {
        public List<SpaceFoldersJson> folders { get; set; }
        public List<SpaceFilesJson> files { get; set; }
    }

    public class SpaceFoldersJson
    {
        public string id { get; set; }
        public string name { get; set; }

        /// <summary>
        /// The icon the list shows; set by the window, not by the service.
        /// </summary>
        [IgnoreDataMember]
        public BitmapImage curImg { get; set; }
    }

    public class SpaceFilesJson
    {
        public string user_file_id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// The extension without the dot, e.g. "svlx".
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// The size in bytes.
        /// </summary>
        public string size { get; set; }
        public string img { get; set; }

        [IgnoreDataMember]
        public BitmapImage curImg { get; set; }
    }

    public class UploadFileJson : ResponseJson
    {
        public string user_file_id { get; set; }
    }

    public class ShareModelJson : ResponseJson
    {
        public string share_id { get; set; }
    }

    /// <summary>
    /// One entry of the cloud model list.
    /// </summary>
    public class CloudModelSv3D
    {
        public string ID { get; set; }
        public string ModelName { get; set; }
        public string FileUrl { get; set; }
        public string ImgUrl { get; set; }
        /// <summary>
        /// The size as shown, e.g. "1.25MB".
        /// </summary>
        public string SizeStr { get; set; }
    }
}
