/*
 * Plain settable data: a user name, a password and two integer period fields, serialized as one
 * request body.
 */
namespace ClassLibrary
{
    /// <summary>Body of the gateway's /api/User/apiAuth.</summary>
    public class Authentication
    {
        public string userName { get; set; }
        public string password { get; set; }
        public int periodType { get; set; }
        public int period { get; set; }
    }
}
