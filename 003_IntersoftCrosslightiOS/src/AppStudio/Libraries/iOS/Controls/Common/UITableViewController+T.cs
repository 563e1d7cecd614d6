using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using Intersoft.Crosslight.ViewModels;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// The base List Controller for iOS platform when using UITableViewController as direct interface implementation.
    /// </summary>
    /// <typeparam name="T">The type of the list view model.</typeparam>
    /// <remarks>
    /// The implementation of this class resizes the table view according to the number of items in the source when the collection changes.
    /// </remarks>
    internal class UIResizingTableViewController<T> : UITableViewController<T>, ITableViewHost where T : class, IListViewModel
    {
        #region Ctor

        public UIResizingTableViewController()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIResizingTableViewController&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="viewModel">The related view model.</param>
        public UIResizingTableViewController(T viewModel)
            : base(viewModel)
        {
        }

        private bool _changed;

        #endregion

        #region Interface Implementations

        private TableViewModel _tableViewModel;

        /// <summary>
        /// Gets or sets the related table view model.
        /// </summary>
        /// <value>The table view model.</value>
        public TableViewModel TableViewModel
        {
            get { return _tableViewModel; }
            set { _tableViewModel = value; }
        }

        /// <summary>
        /// Gets the indication for the table view interaction mode.
        /// </summary>
        public override TableViewInteraction InteractionMode
        {
            get { return TableViewModel.Interaction; }
        }

        /// <summary>
        /// Gets the indication for the style of the cell.
        /// </summary>
        public override TableViewCellStyle CellStyle
        {
            get { return TableViewModel.Style; }
        }

        /// <summary>
        /// Gets the indication for the input mode in the case of selection.
        /// </summary>
        public override ChoiceInputMode ChoiceInputMode
        {
            get { return TableViewModel.ChoiceInput; }
        }

        /// <summary>
        /// Gets or sets the appearance.
        /// </summary>
        /// <value>The appearance.</value>
        public override TableViewAppearance Appearance
        {
            get
            {
                if (TableViewModel.Appearance != null)
                    return TableViewModel.Appearance;
                return base.Appearance;
            }
            internal set { TableViewModel.Appearance = value; }
        }

        IViewModel ITableViewHost.ViewModel
        {
            get { return (IViewModel)ViewModel; }
        }

        #endregion

        #region Overridables

        /// <summary>
        /// Called after the controller's view is loaded into memory. Override to perform additional tasks after load.
        /// </summary>
        protected override void OnViewCreated()
        {
            base.OnViewCreated();

            INotifyCollectionChanged notify = ViewModel.Items as INotifyCollectionChanged;

            if (notify != null)
                notify.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleCollectionChanged);
        }

        #endregion

        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var viewReference = ServiceProvider.GetService<IViewService>();
            viewReference.RunOnUIThread(() =>
            {
                var tableController = ParentViewController as UIKit.UITableViewController;
                nfloat cellHeight = 44f;

                if (TableView.VisibleCells.Length > 0)
                    cellHeight = TableView.VisibleCells[0].Frame.Height;

                if (_changed)
                    return;

                Task.Delay(20).ContinueWith(task =>
                {
                    TableView.RunOnUIThread(0, () =>
                    {
                        var src = TableSource as ObservableTableSource;
                        UIView.Animate(0.3,
                           () =>
                           {
                               TableView.Frame = new CGRect(TableView.Frame.Left, TableView.Frame.Top, TableView.Frame.Width, src.Count * cellHeight);
                               _changed = false;
                           });

                        tableController.TableView.BeginUpdates();
                        tableController.TableView.EndUpdates();
                    });
                });
                _changed = true;
            });
        }

        /// <summary>
        /// Releases the resources used by the view controller and optionally disposes of the managed resources.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> to dispose of the managed resources, otherwise only the unmanaged resources are disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                INotifyCollectionChanged notify = ViewModel.Items as INotifyCollectionChanged;

                if (notify != null)
                    notify.CollectionChanged -= new NotifyCollectionChangedEventHandler(HandleCollectionChanged);
            }

            base.Dispose(disposing);
        }
    }

}
