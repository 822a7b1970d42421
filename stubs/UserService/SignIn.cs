// A plain stand-in for WeChat's and QQ's sign-in services, which are not rebuilt. It serves only
// the requests WeChatForm and QQForm send once the app settings WeChatOpenUrl, WeChatApiUrl and
// QQGraphUrl point at this service. The sign-in page asks for an account name that stands for the
// person's WeChat or QQ account; confirming sends the browser to the form's redirect_uri with a new
// code and the state. A code is good once and gives an access token, the token gives the account,
// and the same account name always gives the same openid and unionid. An unknown code or token is
// answered, as those services answer, with status 200 and an error body holding no token.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UserService
{
    public static partial class Program
    {
        /// <summary>Sign-in code to "weixin:" or "qq:" and the account name.</summary>
        private static readonly Dictionary<string, string> signInCodes = new Dictionary<string, string>();
        /// <summary>Access token to "weixin:" or "qq:" and the account name.</summary>
        private static readonly Dictionary<string, string> signInTokens = new Dictionary<string, string>();

        /// <summary>
        /// Answers a request of the WeChat or QQ sign-in service; false for any other path.
        /// </summary>
        private static bool HandleSignIn(HttpListenerContext context, string path, NameValueCollection query)
        {
            string account, token;
            switch (path)
            {
                case "connect/qrconnect":
                    SignInPage(context, "weixin", "qrconnect", query);
                    return true;
                case "oauth2.0/authorize":
                    SignInPage(context, "qq", "authorize", query);
                    return true;
                case "sns/oauth2/access_token":
                    token = TokenFor("weixin", query["code"]);
                    Reply(context, token == null ? SignInError("errcode", 40029, "errmsg", "invalid code") : new JObject { ["access_token"] = token, ["openid"] = OpenId(signInTokens[token]) });
                    return true;
                case "sns/userinfo":
                    account = AccountOf("weixin", query["access_token"]);
                    Reply(context, account == null ? SignInError("errcode", 40001, "errmsg", "invalid access_token") : new JObject
                    {
                        ["openid"] = OpenId(account),
                        ["unionid"] = OpenId(account),
                        ["nickname"] = account.Substring("weixin:".Length),
                        ["sex"] = 0,
                        ["headimgurl"] = baseUrl + "image/blank.png"
                    });
                    return true;
                case "oauth2.0/token":
                    token = TokenFor("qq", query["code"]);
                    Reply(context, token == null ? SignInError("error", 100019, "error_description", "code to access token error") : new JObject { ["access_token"] = token });
                    return true;
                case "oauth2.0/me":
                    account = AccountOf("qq", query["access_token"]);
                    Reply(context, account == null ? SignInError("error", 100016, "error_description", "access token check failed") : new JObject { ["openid"] = OpenId(account) });
                    return true;
                case "user/get_user_info":
                    account = AccountOf("qq", query["access_token"]);
                    Reply(context, account == null ? SignInError("ret", -1, "msg", "access token check failed") : new JObject
                    {
                        ["ret"] = 0,
                        ["nickname"] = account.Substring("qq:".Length),
                        ["gender"] = "",
                        ["figureurl_qq_1"] = baseUrl + "image/blank.png"
                    });
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The sign-in page, a form sent back to itself with the query and the account name; with
        /// the name, a page that sends the browser to redirect_uri with a new code and the state.
        /// </summary>
        private static void SignInPage(HttpListenerContext context, string service, string action, NameValueCollection query)
        {
            StringBuilder page = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\">");
            if (string.IsNullOrEmpty(query["account"]))
            {
                page.AppendFormat("<title>Sign in</title></head><body><form action=\"{0}\" method=\"get\">", action);
                foreach (string key in query.AllKeys.Where(k => k != null))
                {
                    page.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\">", WebUtility.HtmlEncode(key), WebUtility.HtmlEncode(query[key]));
                }
                page.Append("<label>账号 <input name=\"account\"></label> <button type=\"submit\">确认登录</button></form>");
            }
            else
            {
                string code = Guid.NewGuid().ToString("N");
                signInCodes[code] = service + ":" + query["account"];
                string redirect = WebUtility.HtmlEncode(query["redirect_uri"] + (query["redirect_uri"].Contains("?") ? "&" : "?") + "code=" + code + "&state=" + Uri.EscapeDataString(query["state"] ?? ""));
                page.AppendFormat("<meta http-equiv=\"refresh\" content=\"0;url={0}\"><title>Sign in</title></head><body><a href=\"{0}\">继续</a>", redirect);
            }
            Send(context, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(page.Append("</body></html>").ToString()));
        }

        /// <summary>
        /// A new access token for a code of the service, which is then used up; null for an
        /// unknown code.
        /// </summary>
        private static string TokenFor(string service, string code)
        {
            string account;
            if (code == null || !signInCodes.TryGetValue(code, out account) || !account.StartsWith(service + ":"))
            {
                return null;
            }
            signInCodes.Remove(code);
            string token = Guid.NewGuid().ToString("N");
            signInTokens[token] = account;
            return token;
        }

        private static string AccountOf(string service, string token)
        {
            string account;
            return token != null && signInTokens.TryGetValue(token, out account) && account.StartsWith(service + ":") ? account : null;
        }

        private static string OpenId(string account)
        {
            return Hash(account).Substring(0, 32);
        }

        private static JObject SignInError(string codeName, int code, string messageName, string message)
        {
            return new JObject { [codeName] = code, [messageName] = message };
        }
    }
}
