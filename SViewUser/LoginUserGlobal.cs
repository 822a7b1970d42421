namespace ElviLio.SViewUser
{
    /// <summary>
    /// The signed-in user of this run. OnlineId is the service's session id, empty while signed
    /// out; the windows treat a non-empty OnlineId as signed in.
    /// </summary>
    public class LoginUserGlobal
    {
        public static string OnlineId = "";

        public static bool bEdit = false;
    }
}
