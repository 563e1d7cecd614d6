/*
 * Backs a selection list for a form property. When navigated to with a PropertyDefinition, it
 * records the property and the sending editor view model. If the property is an enum, it also
 * fills Items with every value of that enum. Items and SelectedItems raise change notifications
 * only when a different reference is assigned. Assigning the current SelectedItem again raises a
 * separate SelectionCompleted notification, which lets listeners tell a fresh pick apart from a
 * confirming repeat pick.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Intersoft.Crosslight.ViewModels;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    public class SelectionListViewModel : ViewModelBase, IListViewModel
    {
        public SelectionListViewModel()
        {
            // SelectedItems starts as an empty list rather than null.
            _selectedItems = new List<object>();
        }

        public PropertyDefinition Property
        {
            get { return _propertyDefinition; }
            private set { _propertyDefinition = value; }
        }

        public IEnumerable Items
        {
            get { return _items; }
            set
            {
                if (_items == value)
                    return;

                _items = value;
                OnPropertyChanged("Items");
            }
        }

        public IList SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                if (_selectedItems == value)
                    return;

                _selectedItems = value;
                OnPropertyChanged("SelectedItems");
            }
        }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // The comparison is by reference. Reselecting the same object from Items raises
                // SelectionCompleted, but an equal value in a separate boxed instance counts as a
                // change.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
                else
                {
                     OnPropertyChanged("SelectionCompleted");
                }
            }
        }



        #region IListViewModel Members


        ICollection IListViewModel.SourceItems
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion

        IEnumerable _items;
        IList _selectedItems;
        object _selectedItem;
        private PropertyDefinition _propertyDefinition;

        public IEditorViewModel EditorViewModel
        {
            get { return _viewModel; }
            private set { _viewModel = value; }
        }

        IEditorViewModel _viewModel;

        public override void Navigated(NavigatedParameter parameter)
        {
            // Data that is not a PropertyDefinition is ignored. If the sender does not implement
            // IEditorViewModel, EditorViewModel becomes null.
            var definition = parameter.Data as PropertyDefinition;

            if (definition != null)
            {
                Property = definition;
                EditorViewModel = parameter.Sender as IEditorViewModel;

                // For an enum with members A, B and C, Items becomes a new list [A, B, C], in the
                // order Enum.GetValues returns them. Non-enum property types leave Items
                // unchanged.
                if (definition.PropertyType.IsEnum)
                {
                    Array values = Enum.GetValues(definition.PropertyType);
                    List<object> results = new List<object>();

                    foreach (var value in values)
                        results.Add(value);

                    this.Items = results;
                }
            }
        }

    }
}
