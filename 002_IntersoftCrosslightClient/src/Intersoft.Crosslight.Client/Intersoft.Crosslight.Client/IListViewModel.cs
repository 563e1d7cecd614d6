/*
 * List view model contracts that expose items, selection and source items, in untyped and typed
 * forms.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Intersoft.Crosslight
{
    public interface IListViewModel : IViewModel, INotifyPropertyChanged
    {
        IEnumerable Items { get; set; }

        IList SelectedItems { get; set; }

        object SelectedItem { get; set; }

        ICollection SourceItems { get; set; }
    }

    /// <summary>
    /// The typed members hide the untyped ones with the same names, so an implementer supplies both
    /// sets, usually one of them explicitly.
    /// </summary>
    public interface IListViewModel<T> : IListViewModel, IViewModel, INotifyPropertyChanged where T : class
    {
        IEnumerable<T> Items { get; set; }

        IList<T> SelectedItems { get; set; }

        T SelectedItem { get; set; }
    }
}
