using System.Net;
using System.Text;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// Requests to the user service. Each returns the response text (UTF-8), or "" when the
    /// request fails, since every caller returns on an empty answer.
    /// </summary>
    public class PostData
    {
        public static string HttpPost(string url, string formBody)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    return client.UploadString(url, formBody);
                }
            }
            catch (WebException)
            {
                return "";
            }
        }

        public static string HttpGet(string url)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    return client.DownloadString(url);
                }
            }
            catch (WebException)
            {
                return "";
            }
        }

        /// <summary>
        /// Sends the file as a multipart form POST.
        /// </summary>
        public static string HttpUpload(string url, string filePath)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    return Encoding.UTF8.GetString(client.UploadFile(url, filePath));
                }
            }
            catch (WebException)
            {
                return "";
            }
        }
    }
}
