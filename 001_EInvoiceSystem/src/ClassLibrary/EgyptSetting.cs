namespace ClassLibrary
{
    /// <summary>ETA client credentials and addresses, and the signer certificate that stands for the signing token.</summary>
    public class EgyptSetting
    {
        public string clientId { get; set; }
        public string clientSecret { get; set; }
        public string idSrvBaseUrl { get; set; }
        public string apiBaseUrl { get; set; }
        public string certificatePath { get; set; }
        public string certificatePassword { get; set; }
    }
}
