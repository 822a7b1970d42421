/*
 * Logs a user in through WeChat OAuth inside an embedded WebBrowser. The constructor loads the
 * QR-code login page, and every navigation is checked. When a URL carries a code query parameter,
 * the code is exchanged for an access token and openid, the user's profile is fetched, and that
 * profile is posted to the service's user/login endpoint. On success the session id goes into
 * LoginUserGlobal, and every open LoginWindow is closed with DialogResult true. Browser
 * script-error dialogs are hidden by setting the ActiveX control's Silent property through
 * reflection.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Reflection;
using System.Net;
using ElviLio.SViewUser.User;
using System.Windows.Threading;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// 微信登录：获取微信授权，绑定微信账户登录。  
    /// </summary>
    public partial class WeChatForm : Window
    {
       /// <summary>
       /// Records each URL seen while no user is logged in, adding one entry per navigation.
       /// </summary>
       private ArrayList addressList = new ArrayList();

        public string appid = "YOUR_WECHAT_APPID"; //微信AppID

        public string appsecret = "YOUR_WECHAT_APPSECRET";  //微信AppSecret

        /// <summary>
        /// The base URLs come from appSettings when present, or fall back to the defaults. They
        /// need a trailing slash, because the API paths are appended directly.
        /// </summary>
        private string openUrl = System.Configuration.ConfigurationManager.AppSettings["WeChatOpenUrl"] ?? "https://open.weixin.qq.com/";

        private string apiUrl = System.Configuration.ConfigurationManager.AppSettings["WeChatApiUrl"] ?? "https://api.weixin.qq.com/";

         //下面方法主要写调用微信接口，获取微信的openid，跟使用微信登录账户绑定

       
        protected OAuth_Token Get_token(string Code)
        {//获取access_token   
            // Exchanges the authorization code taken from the redirect URL for a token pair, and
            // parses the raw JSON reply into OAuth_Token.
            string url = apiUrl + "sns/oauth2/access_token?appid=" + appid + "&secret=" + appsecret + "&code=" + Code + "&grant_type=authorization_code";
            return JSONHelper.ParseFromJson<OAuth_Token>(GetJson(url));
        }
        protected OAuth_Token refresh_token(string REFRESH_TOKEN)
        {//刷新access_token   
            string url = apiUrl + "sns/oauth2/refresh_token?appid=" + appid + "&grant_type=refresh_token&refresh_token=" + REFRESH_TOKEN;
            return JSONHelper.ParseFromJson<OAuth_Token>(GetJson(url));
        }
        protected OAuthUser Get_UserInfo(string REFRESH_TOKEN, string OPENID)
        {//拉取用户信息
            // The first argument is sent as access_token; userLogin passes the access token
            // obtained from Get_token.
            string url = apiUrl + "sns/userinfo?access_token=" + REFRESH_TOKEN + "&openid=" + OPENID;
            return JSONHelper.ParseFromJson<OAuthUser>(GetJson(url));
        }
        protected string GetJson(string url)
        {
            // DownloadString is synchronous, so each call blocks the UI thread, where the
            // navigation handler runs. Network failures reach the caller as exceptions.
            using (WebClient wc = new WebClient())
            {
                wc.Credentials = CredentialCache.DefaultCredentials;
                wc.Encoding = Encoding.UTF8;
                string returntext = wc.DownloadString(url);
                return returntext;
            }
        }

        private void userLogin(OAuth_Token weChatModel)
        {
            OAuthUser userEntity = Get_UserInfo(weChatModel.access_token, weChatModel.openid);


            Computer computer = new Computer();
            // The MAC address serves as the device_id sent with the login request.
            string deviceId = computer.GetMacAddress();


            // The nickname and avatar URL are escaped because they can contain spaces, & or
            // non-ASCII text. For example, the nickname "A B" is sent as "A%20B".
            string requestBody = string.Format("type=weixin&union_id={0}&device_type=PC&device_id={1}&nick_name={2}&sex={3}&image={4}", userEntity.unionid,deviceId, Uri.EscapeDataString(userEntity.nickname), userEntity.sex, Uri.EscapeDataString(userEntity.headimgurl));

            String jsonResult = PostData.HttpPost(UserUtility.GetServicePath() + "user/login", requestBody);

            if (string.IsNullOrEmpty(jsonResult))
            {
                return;
            }

            LoginJson loginResult = JSONHelper.ParseFromJson<LoginJson>(jsonResult);
            if (loginResult.ResponseFlag == "0")
            {

                // Hides this window before the login windows close, so it does not remain visible
                // over the returning caller.
                this.Hide();

                LoginUserGlobal.OnlineId = loginResult.onlineid;

                LoginUserGlobal.bEdit = false;

                foreach (LoginWindow win in Application.Current.Windows.OfType<LoginWindow>())
                {

                    // Setting DialogResult closes each LoginWindow and makes its ShowDialog call
                    // return true. This works only for windows shown with ShowDialog.
                    win.DialogResult = true;
                }

            }
            else
            {
                MessageBox.Show(loginResult.FailureMsg);
            }


        }

        private void WeChatWebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {

            //已登录则不再处理
            String OnlineID = LoginUserGlobal.OnlineId;
            // Once a session id exists, later navigations are ignored, so the code in the redirect
            // is exchanged only once.
            if (!string.IsNullOrEmpty(OnlineID) && OnlineID.Length > 0)
            {
                return;
            }

            string strEventUrl = e.Uri.ToString();
            //处理打开页面绝对地址的情况
            addressList.Add(strEventUrl);

            // Takes the first parameter that starts with code=. For "?code=ab12&state=x" the
            // result is "ab12"; a query without one gives null.
            string code = e.Uri.Query.TrimStart('?').Split('&')
                .Where(p => p.StartsWith("code=")).Select(p => p.Substring(5)).FirstOrDefault();
            if (!string.IsNullOrEmpty(code))
            {
                OAuth_Token rtmodel = Get_token(code);
                // If the token reply lacks an access token or an openid, handling stops without a
                // message.
                if (string.IsNullOrEmpty(rtmodel.access_token) || string.IsNullOrEmpty(rtmodel.openid))
                {
                    return;
                }

                //处理得到openid，再返回激活原绑定界面
                userLogin(rtmodel);

                return;
            }
            else
            {
                SetWebBrowserSilent(sender as WebBrowser, true);
            }
        }

        //WebBrowser控件加载事件
        private void WeChatWebBrowser_LoadCompleted(Object sender, NavigationEventArgs e)
        {
            SetWebBrowserSilent(sender as WebBrowser, true);
        }
     

        //加载页面
        private void WeChatWebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void WeChatWebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
           
        }

        private void SetWebBrowserSilent(WebBrowser webBrowser, bool silent)
        {
            // Reads the WebBrowser's non-public ActiveX field. It can be null before the control
            // has loaded, which is why both null checks guard the call.
            FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fi != null)
            {
                object obj = fi.GetValue(webBrowser);
                if (obj != null)
                    obj.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, obj, new object[] { silent });
            }
        }




        public WeChatForm()
        {
            InitializeComponent();
            // Loads the QR-code login page. Its redirect carries the code parameter that
            // WeChatWebBrowser_Navigating picks up.
            WeChatWebBrowser.Navigate(new

Uri(openUrl + "connect/qrconnect?appid=YOUR_WECHAT_APPID&redirect_uri=http%3A%2F%2Flogin.example%2Fwechat%2Fcallback&response_type=code&scope=snsapi_login&state=123456#wechat_redirect"));
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks are left out so that DragMove runs only for a single left press.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount != 2)
                this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
