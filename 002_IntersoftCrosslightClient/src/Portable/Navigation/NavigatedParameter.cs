namespace Intersoft.Crosslight
{
    /// <summary>
    /// The data handed to a view model when its view has been navigated to.
    /// </summary>
    public class NavigatedParameter
    {
        public object Data { get; set; }

        public object Sender { get; set; }

        public NavigationMode NavigationMode { get; set; }
    }
}
