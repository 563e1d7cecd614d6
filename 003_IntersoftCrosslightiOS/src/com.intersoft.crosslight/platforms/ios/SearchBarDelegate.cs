/*
 * Overrides the search-button tap handler with an empty body, so tapping does nothing.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class SearchBarDelegate : UISearchBarDelegate
    {
        public override void SearchButtonClicked(UISearchBar searchBar)
        {
        }
    }
}
