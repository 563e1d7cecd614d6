/*
 * A table cell that keeps the view model and model item handed to it through PerformBinding.
 * Binders can call the untyped interface method, which casts both values and forwards to the typed
 * overload. All constructors pass straight to the UIKit base cell.
 */
using System;

namespace Intersoft.Crosslight.iOS
{
    public class UITableViewCell<TViewModel, TModel> : UIKit.UITableViewCell, IViewModelBinder<TViewModel, TModel>
        where TViewModel : class, IViewModel
        where TModel : class
    {
        public UITableViewCell( IntPtr handle )
            : base( handle )
        {
        }

        public UITableViewCell( Foundation.NSObjectFlag t )
            : base( t )
        {
        }

        public UITableViewCell( UIKit.UITableViewCellStyle style, Foundation.NSString reuseIdentifier )
            : base( style, reuseIdentifier )
        {
        }

        public UITableViewCell( CoreGraphics.CGRect frame )
            : base( frame )
        {
        }

        /// <summary>
        /// A null reuse identifier is passed on as null rather than wrapped in an NSString.
        /// </summary>
        public UITableViewCell( UIKit.UITableViewCellStyle style, string reuseIdentifier )
            : this( style, reuseIdentifier != null ? new Foundation.NSString( reuseIdentifier ) : null )
        {
        }

        public UITableViewCell()
            : base()
        {
        }

        /// <summary>
        /// Key-value lookups for unknown keys return null instead of going through the base
        /// handling.
        /// </summary>
        public override Foundation.NSObject ValueForUndefinedKey( Foundation.NSString key )
        {
            return null;
        }

        private TViewModel viewModel;
        public virtual TViewModel ViewModel
        {
            get { return viewModel; }
            private set { viewModel = value; }
        }

        private TModel item;
        public virtual TModel Item
        {
            get { return item; }
            private set { item = value; }
        }

        /// <summary>
        /// The setters are private, so a subclass that overrides this must call base to keep
        /// ViewModel and Item filled.
        /// </summary>
        public virtual void PerformBinding( TViewModel viewModel, TModel model )
        {
            ViewModel = viewModel;
            Item = model;
        }

        void IViewModelBinder.PerformBinding( IViewModel viewModel, object model )
        {
            // A wrong argument type throws InvalidCastException, while null values pass through
            // both casts as null.
            PerformBinding( ( TViewModel ) viewModel, ( TModel ) model );
        }
    }
}
