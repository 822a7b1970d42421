// A small working replacement, on this machine, for the user and cloud service that SViewUser
// (UserUtility.GetServicePath()) and the cloud model library talk to. It serves exactly the
// requests the module sends (README, "The user service") and keeps its state for real in the
// folder it is given: users, sessions, verify codes and shares in state.json, each user's space
// as a folder tree under spaces/<user id> (its subfolders are the space's folders), and the cloud
// model library as the files under cloud/. With no SMS or mail here, verify codes are printed on
// the console. Usage: UserService <port> <data folder>; it listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UserService
{
    public class User
    {
        public string id, user_name, phone, email, password, weixin, qq, nick_name, sex, image;
    }

    public class Share
    {
        public string user_id, path;
    }

    public class State
    {
        public List<User> users = new List<User>();
        /// <summary>onlineid to user id.</summary>
        public Dictionary<string, string> sessions = new Dictionary<string, string>();
        /// <summary>Phone number or e-mail to the verify code sent to it.</summary>
        public Dictionary<string, string> codes = new Dictionary<string, string>();
        public Dictionary<string, Share> shares = new Dictionary<string, Share>();
    }

    public static partial class Program
    {
        private static readonly byte[] BlankImage = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==");
        private static readonly Random random = new Random();
        private static string dataFolder, statePath, baseUrl;
        private static State state;

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: UserService <port> <data folder>");
                return 1;
            }
            dataFolder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(Path.Combine(dataFolder, "cloud"));
            statePath = Path.Combine(dataFolder, "state.json");
            state = File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : new State();
            baseUrl = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Console.WriteLine("user service at " + baseUrl + ", data in " + dataFolder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            NameValueCollection query = context.Request.QueryString;
            Console.WriteLine(context.Request.HttpMethod + " " + path);
            if (HandleSignIn(context, path, query))
            {
                return;
            }
            if (path == "userspace/files/upload")
            {
                Reply(context, Upload(UserOf(query["online_id"]), query, context.Request));
                return;
            }
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
            User user = UserOf(form["online_id"]);
            switch (path)
            {
                case "user/reqvcode":
                    Reply(context, RequestCode(form["phone"] ?? form["email"]));
                    return;
                case "user/reg":
                    Reply(context, Register(form));
                    return;
                case "user/login":
                    Reply(context, Login(form));
                    return;
                case "user/getinfo":
                    Reply(context, user == null ? Answer("请先登录") : Answer(null, "nick_name", user.nick_name ?? "", "image", user.image ?? "", "email", user.email ?? "", "phone", user.phone ?? ""));
                    return;
                case "userspace/folders":
                    Reply(context, Folders(user, form["parent_folder_id"]));
                    return;
                case "userspace/files/remove":
                    Reply(context, Remove(user, form["user_file_id"]));
                    return;
                case "userspace/files/share":
                    Reply(context, ShareFile(user, form["user_file_id"]));
                    return;
                case "userspace/files/download":
                    SendFile(context, form["download_type"] == "1" ? SharedFile(form["user_share_id"]) : SpacePath(user, form["user_file_id"]));
                    return;
                case "userspace/share":
                    SendFile(context, SharedFile(query["user_share_id"]));
                    return;
                case "cloud/list":
                    Send(context, "application/json", Encoding.UTF8.GetBytes(new JArray(CloudModels()).ToString(Formatting.None)));
                    return;
                case "cloud/index":
                    Send(context, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(CloudPage()));
                    return;
                case "image/blank.png":
                    Send(context, "image/png", BlankImage);
                    return;
            }
            string fileName = path.StartsWith("cloud/files/") ? Uri.UnescapeDataString(path.Substring("cloud/files/".Length)) : null;
            SendFile(context, fileName != null && fileName == Path.GetFileName(fileName) ? Path.Combine(dataFolder, "cloud", fileName) : null);
        }

        private static JObject RequestCode(string account)
        {
            if (string.IsNullOrEmpty(account))
            {
                return Answer("请输入手机号或邮箱");
            }
            string code = random.Next(100000, 1000000).ToString();
            state.codes[account] = code;
            Save();
            Console.WriteLine("verify code for " + account + ": " + code);
            return Answer(null);
        }

        private static JObject Register(NameValueCollection form)
        {
            bool byEmail = form["type"] == "email";
            string account = byEmail ? form["email"] : form["phone"];
            string code;
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(form["password"]))
            {
                return Answer("账号和密码不能为空");
            }
            if (!state.codes.TryGetValue(account, out code) || code != form["verify_code"])
            {
                return Answer("验证码错误");
            }
            if (state.users.Exists(u => u.user_name == account || u.phone == account || u.email == account))
            {
                return Answer("该账号已注册");
            }
            state.users.Add(new User { id = Guid.NewGuid().ToString("N"), user_name = account, phone = byEmail ? null : account, email = byEmail ? account : null, password = Hash(form["password"]) });
            state.codes.Remove(account);
            Save();
            return Answer(null);
        }

        private static JObject Login(NameValueCollection form)
        {
            User user;
            switch (form["type"])
            {
                case "namePass":
                case "phonePass":
                case "email":
                    string account = form["user_name"] ?? form["phone"] ?? form["email"];
                    user = state.users.Find(u => account != null && (u.user_name == account || u.phone == account || u.email == account));
                    if (user == null || user.password != Hash(form["password"] ?? ""))
                    {
                        return Answer("用户名或密码错误");
                    }
                    break;
                case "weixin":
                case "qq":
                    string identity = form["type"] == "qq" ? form["open_id"] : form["union_id"];
                    if (string.IsNullOrEmpty(identity))
                    {
                        return Answer("缺少第三方账号");
                    }
                    user = state.users.Find(u => (form["type"] == "qq" ? u.qq : u.weixin) == identity);
                    if (user == null)
                    {
                        user = new User { id = Guid.NewGuid().ToString("N"), qq = form["type"] == "qq" ? identity : null, weixin = form["type"] == "qq" ? null : identity };
                        state.users.Add(user);
                    }
                    user.nick_name = form["nick_name"];
                    user.sex = form["sex"];
                    user.image = form["image"];
                    break;
                default:
                    return Answer("不支持的登录方式");
            }
            string onlineId = Guid.NewGuid().ToString("N");
            state.sessions[onlineId] = user.id;
            Save();
            return Answer(null, "onlineid", onlineId);
        }

        private static JObject Folders(User user, string folderId)
        {
            string folder = SpacePath(user, folderId);
            if (folder == null || !Directory.Exists(folder))
            {
                return Answer(user == null ? "请先登录" : "文件夹不存在");
            }
            JObject answer = Answer(null);
            answer["folders"] = new JArray(Directory.GetDirectories(folder).OrderBy(d => d).Select(d => new JObject { ["id"] = IdOf(user, d), ["name"] = Path.GetFileName(d) }));
            answer["files"] = new JArray(Directory.GetFiles(folder).OrderBy(f => f).Select(f => new JObject
            {
                ["user_file_id"] = IdOf(user, f),
                ["name"] = Path.GetFileNameWithoutExtension(f),
                ["type"] = Path.GetExtension(f).TrimStart('.'),
                ["size"] = new FileInfo(f).Length.ToString(),
                ["img"] = baseUrl + "image/blank.png"
            }));
            return answer;
        }

        private static JObject Remove(User user, string id)
        {
            string path = SpacePath(user, id);
            if (path == null || id == "0" || !(File.Exists(path) || Directory.Exists(path)))
            {
                return Answer("文件不存在");
            }
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else
            {
                File.Delete(path);
            }
            return Answer(null);
        }

        private static JObject ShareFile(User user, string id)
        {
            string path = SpacePath(user, id);
            if (path == null || !File.Exists(path))
            {
                return Answer("文件不存在");
            }
            string shareId = Guid.NewGuid().ToString("N").Substring(0, 12);
            state.shares[shareId] = new Share { user_id = user.id, path = path.Substring(SpaceRoot(user).Length) };
            Save();
            return Answer(null, "share_id", shareId);
        }

        /// <summary>
        /// The model file of a multipart form, put at the root of the user's space as name plus the
        /// file's extension once its MD5 is the one given.
        /// </summary>
        private static JObject Upload(User user, NameValueCollection query, HttpListenerRequest request)
        {
            if (user == null)
            {
                return Answer("请先登录");
            }
            byte[] body;
            using (MemoryStream stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }
            byte[] boundary = Encoding.ASCII.GetBytes("\r\n--" + request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None).Last().Trim('"'));
            int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0);
            int dataEnd = headerEnd < 0 ? -1 : IndexOf(body, boundary, headerEnd);
            if (dataEnd < 0)
            {
                return Answer("没有收到文件");
            }
            string header = Encoding.UTF8.GetString(body, 0, headerEnd);
            string extension = Path.GetExtension(header.Split(new[] { "filename=\"" }, StringSplitOptions.None).Last().Split('"')[0]);
            byte[] data = body.Skip(headerEnd + 4).Take(dataEnd - headerEnd - 4).ToArray();
            if (string.Concat(MD5.Create().ComputeHash(data).Select(b => b.ToString("x2"))) != query["md5"])
            {
                return Answer("文件校验失败");
            }
            string path = Path.Combine(SpaceRoot(user), Path.GetFileName(query["name"] + extension));
            File.WriteAllBytes(path, data);
            return Answer(null, "user_file_id", IdOf(user, path));
        }

        private static IEnumerable<JObject> CloudModels()
        {
            return Directory.GetFiles(Path.Combine(dataFolder, "cloud")).OrderBy(f => f).Select(f => new JObject
            {
                ["ID"] = Path.GetFileName(f),
                ["ModelName"] = Path.GetFileNameWithoutExtension(f),
                ["FileUrl"] = baseUrl + "cloud/files/" + Uri.EscapeDataString(Path.GetFileName(f)),
                ["ImgUrl"] = baseUrl + "image/blank.png",
                ["SizeStr"] = (new FileInfo(f).Length / 1048576.0).ToString("F2") + "MB"
            });
        }

        /// <summary>
        /// The online models page: each model's link calls the program's SViewApp.downloadFile.
        /// </summary>
        private static string CloudPage()
        {
            StringBuilder page = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Cloud models</title></head><body><ul>");
            foreach (JObject model in CloudModels())
            {
                string call = string.Format("SViewApp.downloadFile({0},{1},{2},{3},{4},{5});return false;",
                    model["ModelName"].ToString(Formatting.None), model["ID"].ToString(Formatting.None), model["ID"].ToString(Formatting.None),
                    model["SizeStr"].ToString(Formatting.None), model["ImgUrl"].ToString(Formatting.None), model["FileUrl"].ToString(Formatting.None));
                page.AppendFormat("<li><a href=\"#\" onclick=\"{0}\">{1}</a> {2}</li>", WebUtility.HtmlEncode(call), WebUtility.HtmlEncode((string)model["ModelName"]), model["SizeStr"]);
            }
            return page.Append("</ul></body></html>").ToString();
        }

        private static User UserOf(string onlineId)
        {
            string userId;
            return onlineId != null && state.sessions.TryGetValue(onlineId, out userId) ? state.users.Find(u => u.id == userId) : null;
        }

        private static string SpaceRoot(User user)
        {
            string root = Path.Combine(dataFolder, "spaces", user.id);
            Directory.CreateDirectory(root);
            return root;
        }

        /// <summary>
        /// A folder or file id of the user's space is the URL-safe base64 of its path there;
        /// "0" is the root. Null for no user or a path outside the space.
        /// </summary>
        private static string SpacePath(User user, string id)
        {
            if (user == null || string.IsNullOrEmpty(id))
            {
                return null;
            }
            string root = SpaceRoot(user);
            if (id == "0")
            {
                return root;
            }
            string base64 = id.Replace('-', '+').Replace('_', '/');
            string path = Path.GetFullPath(root + Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='))));
            return path.StartsWith(root + Path.DirectorySeparatorChar) ? path : null;
        }

        private static string IdOf(User user, string path)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(path.Substring(SpaceRoot(user).Length))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static string SharedFile(string shareId)
        {
            Share share;
            return shareId != null && state.shares.TryGetValue(shareId, out share) ? Path.Combine(dataFolder, "spaces", share.user_id) + share.path : null;
        }

        private static void SendFile(HttpListenerContext context, string path)
        {
            if (path == null || !File.Exists(path))
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(path) + "\"");
            Send(context, "application/octet-stream", File.ReadAllBytes(path));
        }

        private static void Send(HttpListenerContext context, string contentType, byte[] data)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        private static void Reply(HttpListenerContext context, JObject answer)
        {
            Send(context, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
        }

        /// <summary>
        /// A service answer: ResponseFlag "0" when failure is null, else "1" with failure as
        /// FailureMsg; then the given name and value pairs.
        /// </summary>
        private static JObject Answer(string failure, params string[] fields)
        {
            JObject answer = new JObject { ["ResponseFlag"] = failure == null ? "0" : "1", ["FailureMsg"] = failure ?? "" };
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                answer[fields[i]] = fields[i + 1];
            }
            return answer;
        }

        private static string Hash(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        private static void Save()
        {
            File.WriteAllText(statePath, JsonConvert.SerializeObject(state, Formatting.Indented));
        }
    }
}
