namespace Intersoft.Crosslight
{
    /// <summary>
    /// The result that a navigation target hands back when it closes.
    /// </summary>
    public class NavigationResult
    {
        public NavigationResult(NavigationResultAction action)
        {
            this.Action = action;
        }

        public NavigationResult(object data)
        {
            this.Data = data;
        }

        public NavigationResultAction Action { get; set; }

        public object Data { get; set; }

        public object Sender { get; set; }

        /// <summary>
        /// Gets or sets whether the closing view stays presented modally.
        /// </summary>
        public bool StaysModal { get; set; }
    }
}
