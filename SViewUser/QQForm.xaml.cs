/*
 * Signs the user in with a QQ account inside an embedded browser. The constructor opens QQ's
 * authorization page. When QQ redirects the browser back with a code, the navigating handler
 * cancels that navigation, trades the code for an access token, fetches the openid and the QQ
 * profile, and posts them to the user service's login. On success the session id goes into
 * LoginUserGlobal and each open LoginWindow gets a true dialog result. The title bar drags the
 * window and the close button closes it.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using ElviLio.SViewUser.User;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// QQ登录：获取QQ授权，用QQ账户登录。
    /// </summary>
    public partial class QQForm : Window
    {
        public string appid = "YOUR_QQ_APPID"; //QQ AppID

        public string appkey = "YOUR_QQ_APPKEY";  //QQ AppKey

        private string redirectUri = "http://login.example/qq/callback";

        /// <summary>
        /// The QQGraphUrl appSettings entry overrides the QQ API base, which must end with "/"
        /// because the paths are appended directly.
        /// </summary>
        private string graphUrl = System.Configuration.ConfigurationManager.AppSettings["QQGraphUrl"] ?? "https://graph.qq.com/";

        public QQForm()
        {
            InitializeComponent();
            QQWebBrowser.Navigate(new Uri(graphUrl + "oauth2.0/authorize?response_type=code&client_id=" + appid + "&redirect_uri=" + Uri.EscapeDataString(redirectUri) + "&state=123456"));
        }

        protected OAuth_Token Get_token(string code)
        {//获取access_token
            string url = graphUrl + "oauth2.0/token?grant_type=authorization_code&client_id=" + appid + "&client_secret=" + appkey + "&code=" + code + "&redirect_uri=" + Uri.EscapeDataString(redirectUri) + "&fmt=json";
            // The request asks for fmt=json so the answer parses into OAuth_Token. A failed
            // request throws from DownloadString, since GetJson catches nothing.
            return JSONHelper.ParseFromJson<OAuth_Token>(GetJson(url));
        }

        protected OAuth_Token Get_openid(string accessToken)
        {//获取openid
            return JSONHelper.ParseFromJson<OAuth_Token>(GetJson(graphUrl + "oauth2.0/me?access_token=" + accessToken + "&fmt=json"));
        }

        protected OAuthUser Get_UserInfo(string accessToken, string openid)
        {//拉取用户信息
            string url = graphUrl + "user/get_user_info?access_token=" + accessToken + "&oauth_consumer_key=" + appid + "&openid=" + openid;
            return JSONHelper.ParseFromJson<OAuthUser>(GetJson(url));
        }

        protected string GetJson(string url)
        {
            using (WebClient wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                return wc.DownloadString(url);
            }
        }

        private void userLogin(OAuth_Token token)
        {
            OAuthUser userEntity = Get_UserInfo(token.access_token, token.openid);
            string deviceId = new Computer().GetMacAddress();
            // The nickname and avatar URL are escaped because they may hold "&" or "=", while the
            // openid, device id and gender go in unescaped.
            string requestBody = string.Format("type=qq&open_id={0}&device_type=PC&device_id={1}&nick_name={2}&sex={3}&image={4}", token.openid, deviceId, Uri.EscapeDataString(userEntity.nickname), userEntity.gender, Uri.EscapeDataString(userEntity.figureurl_qq_1));
            string jsonResult = PostData.HttpPost(UserUtility.GetServicePath() + "user/login", requestBody);
            if (string.IsNullOrEmpty(jsonResult))
            {
                return;
            }
            LoginJson loginResult = JSONHelper.ParseFromJson<LoginJson>(jsonResult);
            if (loginResult.ResponseFlag == "0")
            {
                // The window hides instead of closing, and setting DialogResult ends each
                // LoginWindow that was shown as a dialog.
                this.Hide();
                LoginUserGlobal.OnlineId = loginResult.onlineid;
                LoginUserGlobal.bEdit = false;
                foreach (LoginWindow win in Application.Current.Windows.OfType<LoginWindow>())
                {
                    win.DialogResult = true;
                }
            }
            else
            {
                MessageBox.Show(loginResult.FailureMsg);
            }
        }

        /// <summary>
        /// QQ sends the browser to the redirect address with the code in its query once the user
        /// has agreed.
        /// </summary>
        private void QQWebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Returns when a user is already signed in, so a second redirect is not handled again.
            // Also returns for any address other than the redirect one, which the browser loads
            // normally.
            if (!string.IsNullOrEmpty(LoginUserGlobal.OnlineId) || e.Uri == null || !e.Uri.AbsoluteUri.StartsWith(redirectUri))
            {
                return;
            }
            // Takes the value after the first "code=" pair of the query; for example,
            // "?code=AB12&state=x" gives "AB12".
            string code = e.Uri.Query.TrimStart('?').Split('&')
                .Where(p => p.StartsWith("code=")).Select(p => p.Substring(5)).FirstOrDefault();
            if (string.IsNullOrEmpty(code))
            {
                return;
            }
            // Cancelled so the browser does not load the redirect address itself.
            e.Cancel = true;
            OAuth_Token token = Get_token(code);
            if (string.IsNullOrEmpty(token.access_token))
            {
                return;
            }
            token.openid = Get_openid(token.access_token).openid;
            userLogin(token);
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount != 2)
                this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
