/*
 * Holds the URL for a web view screen, taken from the navigation data, and raises a change
 * notification only when the value actually differs.
 */
using Intersoft.Crosslight.ViewModels;

namespace Intersoft.Crosslight.iOS
{
    public class WebViewModel : ViewModelBase
    {
        string _url;

        public string Url
        {
            get { return _url; }
            set
            {
                if (_url != value)
                {
                    _url = value;
                    OnPropertyChanged("Url");
                }
            }
        }

        public override void Navigated(NavigatedParameter parameter)
        {
            base.Navigated(parameter);
            // Data must be non-null. Its ToString result, such as a string or Uri, becomes the
            // Url.
            Url = parameter.Data.ToString();
        }
    }
}
