/*
 * Builds a form cell whose editor is an embedded, non-scrolling table listing the collection held
 * by the cell's property. CreateEditor reads list, selection and navigation attributes from the
 * property and uses reflection to create a resizing table controller for the collection's element
 * type. It then sets interaction, cell style and choice mode, binds selection and navigation back
 * to the form's view model, and adds the controller as a child of the form's view controller.
 * GetHeight reports the inner table's full content height, so the outer form sizes the cell to
 * show every row. GetHeight and Dispose use _tableView, which only CreateEditor assigns.
 */
using System;

using UIKit;
using Intersoft.Crosslight.Forms;
using CoreGraphics;
using System.Collections;
using System.Reflection;
using Intersoft.Crosslight.iOS.Views;

namespace Intersoft.Crosslight.iOS
{
    public class ListViewCell : FormViewCell
    {
        /// <summary>
        /// Inner table of the child controller; assigned only in CreateEditor.
        /// </summary>
        UITableView _tableView;

        /// <summary>
        /// CreateEditor reads these four attributes from the property on every call, overwriting
        /// any value assigned through the protected setters beforehand.
        /// </summary>
        ListViewAttribute _listViewAttribute;
        SelectedItemBindingAttribute _selectedItemBindingAttribute;
        NavigateActionAttribute _navigateActionAttribute;
        SelectedItemsBindingAttribute _selectedItemsBindingAttribute;

        public ListViewCell(UITableViewController controller, PropertyDefinition property)
            : base(controller, property)
        {

        }

        protected UITableView ListTableView
        {
            get
            {
                return _tableView;
            }
        }

        protected ListViewAttribute ListViewAttribute
        {
            get
            {
                return _listViewAttribute;
            }
            set
            {
                _listViewAttribute = value;
            }
        }

        protected SelectedItemBindingAttribute SelectedItemBindingAttribute
        {
            get
            {
                return _selectedItemBindingAttribute;
            }
            set
            {
                _selectedItemBindingAttribute = value;
            }
        }

        protected NavigateActionAttribute NavigateActionAttribute
        {
            get
            {
                return _navigateActionAttribute;
            }
            set
            {
                _navigateActionAttribute = value;
            }
        }

        protected SelectedItemsBindingAttribute SelectedItemsBindingAttribute
        {
            get
            {
                return _selectedItemsBindingAttribute;
            }
            set
            {
                _selectedItemsBindingAttribute = value;
            }
        }

        protected override UIView CreateEditor()
        {
            // The list's items come from evaluating the cell's value binding against the form's
            // view model.
            var items = EvaluateValueBinding<IEnumerable>();

            // The collection's generic arguments become the list view model's argument: for a
            // List<Customer> this gives FormListViewModel<Customer>, hosted by
            // UIResizingTableViewController<FormListViewModel<Customer>>. MakeGenericType throws
            // when the argument count does not match the one type parameter.
            var viewModelType = typeof(FormListViewModel<>).MakeGenericType(items.GetType().GetGenericArguments());
            var controllerType = typeof(UIResizingTableViewController<>).MakeGenericType(new Type[] { viewModelType });

            // Activator needs a public parameterless constructor; the `as` cast gives null if the
            // type is not an ITableViewHost.
            var controller = Activator.CreateInstance(controllerType) as ITableViewHost;

            var itemTemplate = new ItemBindingDescription();
            var tableViewModel = new TableViewModel();

            _listViewAttribute = Property.GetAttribute<ListViewAttribute>();
            _selectedItemBindingAttribute = Property.GetAttribute<SelectedItemBindingAttribute>();
            _selectedItemsBindingAttribute = Property.GetAttribute<SelectedItemsBindingAttribute>();
            _navigateActionAttribute = Property.GetAttribute<NavigateActionAttribute>();

            // A default attribute stands in when the property has none, so the member paths, mode
            // and style below can be read without null checks.
            if (_listViewAttribute == null)
                _listViewAttribute = new ListViewAttribute();

            // SelectionInputAttribute is likewise defaulted, because the choice mode is read from
            // it further down.
            if (SelectionInputAttribute == null)
                SelectionInputAttribute = new SelectionInputAttribute();

            itemTemplate.DisplayMemberPath = _listViewAttribute.DisplayMemberPath;
            itemTemplate.DetailMemberPath = _listViewAttribute.DetailMemberPath;
            itemTemplate.ImageMemberPath = _listViewAttribute.ImageMemberPath;
            itemTemplate.NavigateMemberPath = _listViewAttribute.NavigateMemberPath;

            // Any interaction mode not listed here leaves tableViewModel.Interaction at its
            // default.
            switch (_listViewAttribute.InteractionMode)
            {
                case ListViewInteractionMode.None:
                    tableViewModel.Interaction = TableViewInteraction.None;
                    break;
                case ListViewInteractionMode.Navigation:
                    tableViewModel.Interaction = TableViewInteraction.Navigation;
                    break;
                case ListViewInteractionMode.Selection:
                    tableViewModel.Interaction = TableViewInteraction.ChoiceInput;
                    break;
            }

            // Converts the style by member name: the attribute's style name must also exist in
            // TableViewCellStyle, otherwise Enum.Parse throws.
            tableViewModel.Style = (TableViewCellStyle)Enum.Parse(typeof(TableViewCellStyle), _listViewAttribute.Style.ToString());
            // Every selection mode other than Single maps to multiple choice.
            tableViewModel.ChoiceInput = SelectionInputAttribute.SelectionMode == Forms.SelectionMode.Single ? ChoiceInputMode.Single : ChoiceInputMode.Multiple;

            controller.TableViewModel = tableViewModel;
            controller.Appearance.HideSeparatorOnEmptyCell = true;

            controller.AddDirectBinding("TableView", BindableProperties.ItemTemplateBindingProperty, itemTemplate);
            ((IListViewModel)controller.ViewModel).SourceItems = items as System.Collections.ICollection;

            if (_selectedItemBindingAttribute != null)
            {
                // The selected item stays in sync with the form's view model at the attribute's
                // path, in the attribute's binding mode.
                controller.AddBinding("TableView", BindableProperties.SelectedItemProperty, new BindingDescription(_selectedItemBindingAttribute.Path, ViewModel, _selectedItemBindingAttribute.Mode));
            }

            if (_selectedItemsBindingAttribute != null)
            {
                controller.AddBinding("TableView", BindableProperties.SelectedItemsProperty, new BindingDescription(_selectedItemsBindingAttribute.Path, ViewModel, _selectedItemsBindingAttribute.Mode));
            }

            if (_navigateActionAttribute != null)
            {
                // A navigation target is bound only when the property carries a
                // NavigateActionAttribute, so tapping a row can open the detail view.
                var target = new NavigationTarget(_navigateActionAttribute.TargetType, _navigateActionAttribute.TargetNavigationIdentifier);
                target.Parameter.NavigationTargetKind = _navigateActionAttribute.NavigationTargetKind;
                target.Parameter.NavigationMode = _navigateActionAttribute.NavigationMode;
                target.Parameter.EnsureNavigationContext = true;

                controller.AddDirectBinding("TableView", BindableProperties.DetailNavigationTargetProperty, target);
            }

            _tableView = controller.TableView;

            // Scrolling is disabled so that the outer form scrolls instead. LayoutIfNeeded runs
            // first so that ContentSize already covers every row when the frame height is taken
            // from it.
            _tableView.ScrollEnabled = false;
            _tableView.LayoutIfNeeded();

            // The width comes from the cell's bounds and the height from the table's content.
            // FlexibleWidth keeps the width following the cell.
            _tableView.Frame = new CGRect(0, 0, Bounds.Width, _tableView.ContentSize.Height);
            _tableView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth;

            ((UIViewController)ViewController).AddChildViewController((UIViewController)controller);

            return _tableView;
        }

        protected override void ConfigureView()
        {
            base.ConfigureView();
            // The standard text label is hidden after base configuration.
            TextLabel.Hidden = true;
        }

        public override float GetHeight()
        {
            // Layout runs first so ContentSize matches the current rows, making the cell's height
            // equal to the full table height.
            _tableView.LayoutIfNeeded();
            var contentSize = _tableView.ContentSize;

            return (float)contentSize.Height;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the controller that CreateEditor added as a child of the form's view
                // controller.
                var controller = _tableView.GetViewController();
                controller.RemoveFromParentViewController();
            }

            base.Dispose(disposing);
        }
    }
}
