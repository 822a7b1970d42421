namespace ElviLio.SViewUser.User
{
    /// <summary>
    /// The access token answer of the WeChat and QQ sign-in services.
    /// </summary>
    public class OAuth_Token
    {
        public string access_token { get; set; }
        public string openid { get; set; }
    }

    /// <summary>
    /// The user answer of the WeChat sign-in service; nickname, gender and figureurl_qq_1 are
    /// QQ's.
    /// </summary>
    public class OAuthUser
    {
        public string unionid { get; set; }
        public string nickname { get; set; }
        public int sex { get; set; }
        public string headimgurl { get; set; }
        public string gender { get; set; }
        public string figureurl_qq_1 { get; set; }
    }
}
