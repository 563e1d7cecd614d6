using System.Windows.Input;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// An entry of a navigation list or of a multi-page view model.
    /// </summary>
    public class NavigationItem
    {
        public string Title { get; set; }

        public string Image { get; set; }

        public NavigationTarget Target { get; set; }

        public ICommand Command { get; set; }
    }
}
