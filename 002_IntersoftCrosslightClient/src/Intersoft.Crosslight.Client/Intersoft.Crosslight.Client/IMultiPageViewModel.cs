/*
 * Multi-page view model that exposes navigation items, a settable selected index and a selected
 * view model.
 */
using System.ComponentModel;

namespace Intersoft.Crosslight
{
    public interface IMultiPageViewModel : IViewModel, INotifyPropertyChanged
    {
        NavigationItem[] Items { get; }

        int SelectedIndex { get; set; }

        IViewModel SelectedViewModel { get; set; }
    }
}
