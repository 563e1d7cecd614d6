/*
 * Token request fields that default to the fixed grant type and scope, so only the client id and
 * secret need setting; only access_token is read back.
 */
namespace EgyptianIntClassLibrary
{
    /// <summary>The form fields of ETA's client-credentials token request.</summary>
    public class EgyptianSetting
    {
        public string grant_type { get; set; } = "client_credentials";
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string scope { get; set; } = "InvoicingAPI";
    }

    public class Authresponse
    {
        public string access_token { get; set; }
    }
}
