/*
 * Exercises three pieces of the user module against real resources (a temporary config file, a
 * loopback HTTP server and a temporary file) and removes each resource in a finally block. The
 * config test saves a value through one SViewUserParameter and reads it back through a second one.
 * The download test starts the server on a background task, lets ExtWebClient post to it, and then
 * awaits that task before checking what the server captured.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ElviLio.Frame;
using ElviLio.Frame.Utils;
using ElviLio.SViewUser;
using Xunit;

namespace IxneVan.Tests
{
    public class SViewUserTests
    {
        [Fact]
        public void DownloadFolderIsKeptInSViewUserConfig()
        {
            // A GUID-named path means the file does not exist yet, so Load has to create it with
            // defaults.
            string configPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            try
            {
                SViewUserParameter parameter = new SViewUserParameter();
                parameter.ConfigPath = configPath;
                // Loading from a missing path writes a new file, and the download folder starts as
                // UserUtility.DownloadDirectory.
                parameter.Load();
                Assert.True(File.Exists(configPath));
                Assert.Equal(UserUtility.DownloadDirectory, parameter.DownLoadModelPath);

                parameter.DownLoadModelPath = "/models/kept";
                parameter.Save();

                SViewUserParameter reloaded = new SViewUserParameter();
                reloaded.ConfigPath = configPath;
                reloaded.Load();
                Assert.Equal("/models/kept", reloaded.DownLoadModelPath);
            }
            finally
            {
                File.Delete(configPath);
            }
        }

        [Fact]
        public async Task ExtWebClientPostsEveryParameterAndSavesTheAnswer()
        {
            // Binding a TcpListener to port 0 makes the OS choose a free port. The listener is
            // stopped so that HttpListener can take the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            string savePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".svlx");
            string method = null, contentType = null, body = null;
            // GetContext blocks until the one request arrives, so the server runs on its own task.
            // It records the method, content type and body in locals for the test thread to check.
            Task serve = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                method = context.Request.HttpMethod;
                contentType = context.Request.ContentType;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }
                byte[] answer = Encoding.UTF8.GetBytes("model bytes");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            });
            try
            {
                using (ExtWebClient client = new ExtWebClient())
                {
                    client.PostParam = new NameValueCollection();
                    client.PostParam["online_id"] = "on 1";
                    client.PostParam["download_type"] = "0";
                    client.PostParam["user_file_id"] = "7";
                    client.DownloadFile(new Uri(url + "userspace/files/download"), savePath);
                }
                // Awaiting serve makes sure the locals have been written, and rethrows any
                // server-side exception, before the asserts read them.
                await serve;
                Assert.Equal("POST", method);
                Assert.Equal("application/x-www-form-urlencoded", contentType);
                // The parameters come out in insertion order, and the space in "on 1" is sent as
                // %20 rather than '+'.
                Assert.Equal("online_id=on%201&download_type=0&user_file_id=7", body);
                Assert.Equal("model bytes", File.ReadAllText(savePath));
            }
            finally
            {
                listener.Close();
                File.Delete(savePath);
            }
        }

        [Fact]
        public void FileMD5IsTheLowerCaseHexOfTheContent()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "abc");
                // The expected value is the MD5 digest of the three ASCII bytes of "abc", written
                // as lowercase hex.
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", FilesHelper.GetFileMD5(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
