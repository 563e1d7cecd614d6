namespace Intersoft.Crosslight
{
    /// <summary>
    /// Carries the account and the provider of a synchronization request.
    /// </summary>
    public class SyncContext
    {
        public SyncContext(IAccount account, string provider)
        {
            this.Account = account;
            this.Provider = provider;
        }

        public IAccount Account { get; private set; }

        public string Provider { get; private set; }
    }
}
