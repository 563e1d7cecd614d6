/*
 * Binds a WatchKit table to view-model data. SetValue stores every incoming value, but it acts on
 * them only once IsComponentInitialized has been set. On that signal it makes sure table settings
 * exist, and it builds a WKObservableTableSource from the owner controller's view model, the
 * ItemsSource binding path and the member paths. It then stores that source on the table and
 * reloads it. Later ItemsSource values are pushed into the source's list view model. Disposing
 * releases the source and clears its references, and Detach resets the multiple-selection
 * observer.
 */
using System;
using System.Collections;
using Intersoft.Crosslight;
using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public class WKTableViewBindingAdapter : WKControlBindingAdapterBase<WKInterfaceTable>
    {
        /// <summary>
        /// Per-table slot for the multiple-selection observer; Detach of SelectedItems notifies the
        /// observer and then empties this slot.
        /// </summary>
        internal static readonly BindableProperty MultipleSelectionObserverProperty =
            BindableProperty.Register("MultipleSelectionObserver", typeof(IMultipleSelectionObserver));

        #region Constructors

        public WKTableViewBindingAdapter()
        {
            // Each property except the two selection properties is registered as non-native and
            // two-way, with the source updated on validation; SelectedItem and SelectedItems take
            // AddSupportedProperty's defaults.
            AddSupportedProperty(BindableProperties.IsComponentInitializedProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.EditItemCommandProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.AddItemCommandProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.DeleteItemCommandProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.RefreshCommandProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.ItemsSourceProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.DisplayMemberPathProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.DetailMemberPathProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.DetailNavigationTargetProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.ImageMemberPathProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.ItemTemplateBindingProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.SelectedCommandProperty, isNative: false, supportTwoWayBinding: true, defaultUpdateSourceTrigger: UpdateSourceTrigger.OnValidation);
            AddSupportedProperty(BindableProperties.SelectedItemProperty);
            AddSupportedProperty(BindableProperties.SelectedItemsProperty);
        }

        #endregion
        
        #region Public

        public bool IsComponentInitialized(WKInterfaceTable obj)
        {
            return ((object)obj).GetPropertyValue<bool>(BindableProperties.IsComponentInitializedProperty);
        }

        #endregion
        
        #region Private

        /// <summary>
        /// Only the first path segment picks the view model: "Detail.Items" gives root's Detail
        /// property, "A.B.Items" gives root's A, and "Items" (no dot) returns the root itself.
        /// </summary>
        private IViewModel GetViewModel(IViewModel rootViewModel, string itemsSourceBindingPath)
        {
            if (itemsSourceBindingPath.Contains("."))
            {
                string basePropertyPath = itemsSourceBindingPath.Substring(0, itemsSourceBindingPath.IndexOf("."));
                return rootViewModel.GetPropertyPathValue<IViewModel>(basePropertyPath);
            }
            else
            {
                return rootViewModel;
            }
        }

        #endregion
        
        #region Overriden

        public override void SetValue(WKInterfaceTable obj, BindableProperty property, object value)
        {
            // The flag is read before base.SetValue, so when IsComponentInitialized itself arrives
            // it falls through the gate below and starts setup.
            bool initialized = IsComponentInitialized(obj);
            
            base.SetValue(obj, property, value);

            // Values that arrive earlier are stored only; setup later reads the stored ItemsSource
            // binding, item template and member paths.
            if (!initialized && property != BindableProperties.IsComponentInitializedProperty)
            {
                return;
            }

            if (property == BindableProperties.IsComponentInitializedProperty)
            {
                WKTableViewSettings settings = obj.GetPropertyValue<WKTableViewSettings>(WKProperties.TableSettingsProperty);

                // Defaults the settings so later code can rely on TableSettingsProperty being set
                // once initialized.
                if (settings == null) //if no view settings providen
                {
                    settings = new WKTableViewSettings();
                    obj.SetPropertyValue(WKProperties.TableSettingsProperty, settings);
                }

                // Setup returns without creating a source when the table has no owner or
                // ItemsSource is not bound.
                SetupObservableTableSource(obj);
            }
            else if (property == WKProperties.IsDisposingProperty)
            {
                bool isDisposing = obj.GetPropertyValue<bool>(WKProperties.IsDisposingProperty);

                if (isDisposing)
                {
                    // The source is disposed first; then owner, source and settings are cleared so
                    // the table no longer holds them.
                    WKObservableTableSource tableSource = obj.GetPropertyValue<WKObservableTableSource>(WKProperties.TableSourceProperty);

                    if (tableSource != null)
                    {
                        tableSource.Dispose();
                    }

                    obj.SetPropertyValue(WKProperties.OwnerProperty, null);
                    obj.SetPropertyValue(WKProperties.TableSourceProperty, null);
                    obj.SetPropertyValue(WKProperties.TableSettingsProperty, null);
                }
            }
            else if (property == BindableProperties.SelectedItemsProperty)
            {
                //handled by multipleselectionobserver, do not touch here.
            }
            else if (property == BindableProperties.ItemsSourceProperty)
            {
                WKObservableTableSource tableSource = obj.GetPropertyValue<WKObservableTableSource>(WKProperties.TableSourceProperty);

                if (tableSource != null)
                {
                    // The new collection reaches the table only through an IListViewModel; a value
                    // that is not IEnumerable sets Items to null, and with no source yet the value
                    // is only stored.
                    var viewModel = tableSource.ViewModel as IListViewModel;

                    if (viewModel != null)
                    {
                        viewModel.Items = value as IEnumerable;
                    }
                }
            }
            else if (property == BindableProperties.SelectedItemProperty)
            {
                System.Diagnostics.Debug.WriteLine("SelectedItemProperty");
            }
        }

        public override void Detach(WKInterfaceTable obj, BindingContext context)
        {
            // The observer gets null before removal so it can drop its selection; base.Detach runs
            // for every property.
            if (context.Property == BindableProperties.SelectedItemsProperty)
            {
                IMultipleSelectionObserver ms = obj.GetPropertyValue<IMultipleSelectionObserver>(WKTableViewBindingAdapter.MultipleSelectionObserverProperty);

                if (ms != null)
                {
                    ms.OnSelectedItemsChanged(null);
                }

                obj.SetPropertyValue(WKTableViewBindingAdapter.MultipleSelectionObserverProperty, null);
            }

            base.Detach(obj, context);
        }

        #endregion

        #region Private

        private ItemBindingDescription GetItemBinding(WKInterfaceTable tableView)
        {
            ItemBindingDescription binding = null;

            // The binding context is null when ItemsSource is unbound; in that case
            // ItemsMemberPath comes from the template or the "Items" fallback.
            BindingContext bc = tableView.GetBindingContext(BindableProperties.ItemsSourceProperty);

            BindingContext context;
            if (bc != null)
            {
                context = bc;
            }
            else
            {
                context = null;
            }

            // An item-template binding takes priority; the separate member-path properties fill
            // only the paths it leaves empty.
            binding = tableView.GetPropertyValue<ItemBindingDescription>(BindableProperties.ItemTemplateBindingProperty);

            if (binding == null)
            {
                binding = new ItemBindingDescription();
            }

            if (context != null)
            {
                // This overwrites any template ItemsMemberPath with the part after the first dot:
                // "Detail.Items" gives "Items", "A.B.C" gives "B.C", and "Items" (IndexOf -1, plus
                // 1 is 0) stays "Items".
                binding.ItemsMemberPath = context.Binding.Path.Substring(context.Binding.Path.IndexOf(".") + 1);
            }

            if (string.IsNullOrEmpty(binding.DisplayMemberPath))
            {
                binding.DisplayMemberPath = tableView.GetPropertyValue<string>(BindableProperties.DisplayMemberPathProperty);
            }

            if (string.IsNullOrEmpty(binding.DetailMemberPath))
            {
                binding.DetailMemberPath = tableView.GetPropertyValue<string>(BindableProperties.DetailMemberPathProperty);
            }

            if (string.IsNullOrEmpty(binding.ImageMemberPath))
            {
                binding.ImageMemberPath = tableView.GetPropertyValue<string>(BindableProperties.ImageMemberPathProperty);
            }

            if (string.IsNullOrEmpty(binding.ItemsMemberPath))
            {
                // Reached only when ItemsSource is unbound and the template gives no items path.
                binding.ItemsMemberPath = "Items";
            }

            return binding;
        }

        private void SetupObservableTableSource(WKInterfaceTable tableView)
        {
            // The owner controller is read from a table property; without it no source is built.
            WKInterfaceController owner = tableView.GetPropertyValue<WKInterfaceController>(WKProperties.OwnerProperty);

            if (owner == null)
            {
                return;
            }

            // The direct cast throws InvalidCastException if the owner does not implement
            // ISupportViewModel.
            IViewModel viewModel = ((ISupportViewModel)owner).ViewModel;

            BindingContext c = tableView.GetBindingContext(BindableProperties.ItemsSourceProperty);

            if (c == null)
            {
                return;
            }

            // The source is stored on the table so that later ItemsSource updates and disposal can
            // find it.
            WKObservableTableSource wkSource = new WKObservableTableSource(tableView, GetItemBinding(tableView), GetViewModel(viewModel, c.Binding.Path));
            tableView.SetPropertyValue(WKProperties.TableSourceProperty, wkSource);

            // Fills the table right after creation.
            wkSource.ReloadTableView(null);
        }

        #endregion
    }
}
