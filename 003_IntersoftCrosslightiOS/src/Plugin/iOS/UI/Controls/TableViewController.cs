/*
 * Declares the contract of a table view controller and of an internal table host. The public
 * interface exposes display switches, cell templates and styles, interaction, choice and editing
 * modes, image settings, the table and its two data sources, a loading indicator and edit actions.
 * The host interface is a narrower view: the table, its view model and cell styling. It also
 * offers two ways to attach a binding to a named target view, either as a fixed value or through a
 * binding description.
 */
using System.Collections.Generic;
using UIKit;
using Foundation;
using CoreGraphics;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    public interface ITableViewController : IViewContext, ISupportViewModel
    {
        bool ShowSectionIndex { get; }

        bool ShowGroupHeader { get; }

        bool DeselectRowOnNavigate { get; }

        bool EnableAsyncSearching { get; }

        string CellIdentifier { get; }

        TableViewAppearance Appearance { get; }

        UIViewTemplate CellTemplate { get; }

        /// <summary>
        /// Unlike the other templates, the selector has a setter, so it can be assigned after the
        /// controller exists.
        /// </summary>
        UIViewTemplateSelector CellTemplateSelector { get; set; }

        UIViewTemplate SectionHeaderTemplate { get; }

        UIViewTemplate SectionFooterTemplate { get; }

        TableViewCellStyle CellStyle { get; }

        TableViewInteraction InteractionMode { get; }

        ChoiceInputMode ChoiceInputMode { get; }

        EditingOptions EditingOptions { get; }

        ImageSettings CellImageSettings { get; }

        BasicImageLoaderSettings ImageLoaderSettings { get; }

        UITableView TableView { get; }

        UITableViewSource TableSource { get; set; }

        UITableViewSource FilteredTableSource { get; set; }

        UIView LoadingIndicatorView { get; set; }

        UIViewController ParentViewController { get; }

        List<UIEditAction> EditActions { get; }

        bool IsShowingEditActions { get; set; }

        TableSourceMode TableSourceMode { get; set; }

        UITableViewStyle TableViewStyle { get; }
    }

    internal interface ITableViewHost
    {
        TableViewModel TableViewModel { get; set; }
        TableViewCellStyle CellStyle { get; }
        TableViewInteraction InteractionMode { get; }
        ChoiceInputMode ChoiceInputMode { get; }
        TableViewAppearance Appearance { get; }
        IViewModel ViewModel { get; }
        UITableView TableView { get; }

        /// <summary>
        /// Binds a property of the named view directly to a fixed value rather than through a
        /// binding description.
        /// </summary>
        void AddDirectBinding(string targetViewName, BindableProperty property, object value);
        void AddBinding(string targetViewName, BindableProperty property, BindingDescription binding);
    }

    public enum TableSourceMode { Items, FilterItems }
}
