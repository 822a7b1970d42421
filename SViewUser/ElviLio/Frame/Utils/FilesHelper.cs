/*
 * Static file helpers that delete one or several files, skipping missing ones, and compute a
 * file's MD5 as lowercase hex.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ElviLio.Frame.Utils
{
    class FilesHelper
    {
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

       
        public static void DeleteFiles(string[] paths)
        {
            // A null array is ignored; a null entry reaches File.Exists, which returns false for
            // it.
            if (paths != null)
            {
                foreach (string path in paths)
                {
                    DeleteFile(path);
                }
            }
        }

        public static string GetFileMD5(string filepath)
        {
            StringBuilder md5str = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream fs = File.OpenRead(filepath))
                {
                    // Each hash byte becomes two lowercase hex digits, giving a 32-character
                    // string.
                    foreach (byte b in md5.ComputeHash(fs))
                        md5str.Append(b.ToString("x2"));
                }
            }
            return md5str.ToString();
        }
    }
}
