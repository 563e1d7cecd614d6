namespace SyrianIntClassLibrary
{
    /// <summary>Body of the tax system's POST /liveapi/api/account/AccountingSoftwarelogin.</summary>
    public class LoginInfo
    {
        public string userName { get; set; }
        public string passWord { get; set; }
        public string taxNumber { get; set; }
    }

    /// <summary>The tax system's answer to a login; the token begins with "Bearer ".</summary>
    public class LoginResult
    {
        public bool succeed { get; set; }
        public string message { get; set; }
        public LoginData data { get; set; }
    }

    public class LoginData
    {
        public string token { get; set; }
    }
}
