/*
 * Abstract UIControl base that keeps its appearance properties in a name-keyed dictionary and
 * applies them to a root view's layer. Property setters go through SetValue, which stores only
 * changed values, raises PropertyChanged and by default calls InvalidateView, which reruns
 * InitializeView. InitializeView also runs each time the control is about to join a superview.
 * Getters fall back to a default when a name was never set. In design mode (a Site reporting
 * DesignMode) they swap in design-time values, and the control shows a centered label with its
 * type name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using UIKit;
using System.Linq.Expressions;

namespace Intersoft.Crosslight.iOS
{
    public abstract class UIViewBase : UIControl, IComponent, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds each property set through SetValue, keyed by name. Whether a key is present, not
        /// what it holds, decides if a getter returns the stored value or the default. It is
        /// cleared on Dispose.
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private UILabel label;
        /// <summary>
        /// True only while the design-mode block of LayoutSubviews runs; while it is set,
        /// LayoutSubviews returns at once.
        /// </summary>
        private bool needsLayout;

        /// <summary>
        /// Every constructor calls the virtual Initialize, so a subclass override runs before the
        /// subclass constructor body.
        /// </summary>
        public UIViewBase()
        {
            Initialize();
        }

        public UIViewBase( IntPtr handle )
            : base( handle )
        {
            Initialize();
        }

        public UIViewBase( NSObjectFlag t )
            : base( t )
        {
            Initialize();
        }

        public UIViewBase( CoreGraphics.CGRect frame )
            : base( frame )
        {
            Initialize();
        }

        public UIViewBase( Foundation.NSCoder coder )
            : base( coder )
        {
            Initialize();
        }

        public event EventHandler Disposed;

        private bool isInitialized;
        public bool IsInitialized
        {
            get { return isInitialized; }
            protected set { isInitialized = value; }
        }

        private ISite site;
        public ISite Site
        {
            get { return site; }
            set { site = value; }
        }

        public bool IsDesign
        {
            // A control with no Site is never in design mode.
            get { return Site != null && Site.DesignMode; }
        }

        [Export( "BackgroundColor" )]
        [Browsable( true )]
        public override UIColor BackgroundColor
        {
            // An unset color reads as Clear at runtime. In design mode, a color that IsEmpty
            // reports as empty becomes LightGray at 0.2 alpha. The setter passes false for
            // invalidation because it assigns base.BackgroundColor itself.
            get { return GetValue<UIColor>( "BackgroundColor", UIColor.Clear, o => o.IsEmpty() ? UIColor.LightGray.ColorWithAlpha( 0.2f ) : o ); }
            set { SetValue( "BackgroundColor", value, false ); base.BackgroundColor = value; }
        }

        [Browsable( true )]
        [Export( "BorderWidth" )]
        public int BorderWidth
        {
            // An unset width reads as 0, so no border is drawn at runtime; in design mode 0
            // becomes 1.
            get { return GetValue<int>( "BorderWidth", 0, o => o == 0 ? 1 : o ); }
            set { SetValue( "BorderWidth", value ); }
        }

        [Browsable( true )]
        [Export( "BorderColor" )]
        public UIColor BorderColor
        {
            get { return GetValue<UIColor>( "BorderColor", UIColor.Clear, o => o.IsEmpty() ? UIColor.LightGray : o ); }
            set { SetValue( "BorderColor", value ); }
        }

        [Browsable( true )]
        [Export( "CornerRadius" )]
        public float CornerRadius
        {
            get { return GetValue<float>( "CornerRadius", 0f ); }
            set { SetValue( "CornerRadius", value ); }
        }

        protected virtual UIView RootView
        {
            get { return this; }
        }

        protected UILabel DesignerLabel
        {
            get { return label; }
        }

        /// <summary>
        /// Unboxes the stored object to T, so a value stored as another type fails the cast.
        /// </summary>
        protected virtual T GetValue<T>( string propertyName )
        {
            if ( values.ContainsKey( propertyName ) )
                return ( T )values[ propertyName ];

            return ( T ) GetDefaultTypeValue<T>();
        }

        protected virtual T GetValue<T>( string propertyName, T defaultValue, Func<T, T> designValueCallback = null )
        {
            var result = GetValue<T>( propertyName );
            // emptyValue is computed only for unset names. Trace: unset CornerRadius gives result
            // 0f and emptyValue 0f, so defaultValue is returned; unset BackgroundColor gives null,
            // so Clear is returned. Once a name is set, the stored value is kept even if it equals
            // default(T).
            var emptyValue = values.ContainsKey( propertyName ) ? null : GetDefaultTypeValue<T>();

            if ( !values.ContainsKey( propertyName ) && ( ( emptyValue != null && emptyValue.Equals( result ) ) || result == null ) )
                result = defaultValue;

            // In the Designer, all controls will appear with a LightGray border
            // returned by GetValue. This is a custom behavior that
            // can be overridden.
            if ( IsDesign && designValueCallback != null )
                result = designValueCallback( result );

            return result;
        }


        protected virtual void SetValue( string propertyName, object value, bool invalidateView = true, bool recreateView = false )
        {
            var changesDetected = false;

            if ( values.ContainsKey( propertyName ) )
            {
                var oldValue = values[ propertyName ];
                var newValue = value;

                // != compares object references. Value types boxed separately always count as
                // changed, while passing the same reference instance again does not.
                if ( oldValue != newValue )
                {
                    values[ propertyName ] = value;
                    changesDetected = true;
                }
            }
            else
            {
                values.Add( propertyName, value );
                changesDetected = true;
            }

            // Unchanged values stop here, with no notification, no Initialize and no invalidation.
            if ( !changesDetected )
                return;

            OnPropertyChanged( propertyName );

            // The notification fires first, then Initialize reruns, then InitializeView reapplies
            // the appearance.
            if ( recreateView )
                Initialize();

            if ( invalidateView )
                InvalidateView();
        }

        protected virtual object GetDefaultTypeValue<T>()
        {
            return default( T );
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeView()
        {
            if ( IsDesign )
            {
                // The designer label is created once and reused on later calls.
                if ( label == null )
                {
                    label = new UILabel();
                    label.TextColor = UIColor.LightGray;
                    label.Text = GetType().Name;
                    label.TextAlignment = UITextAlignment.Center;
                    label.SizeToFit();

                    AddSubview( label );
                }
            }

            // A subclass can override RootView to style an inner view instead, or return null to
            // skip all styling below.
            if ( RootView != null )
            {
                RootView.BackgroundColor = BackgroundColor;

                // A radius of 0 or less leaves the layer's current CornerRadius and MasksToBounds
                // as they are.
                if ( CornerRadius > 0 )
                {
                    RootView.Layer.CornerRadius = ( nfloat ) CornerRadius;
                    RootView.Layer.MasksToBounds = true;
                }

                // skip the border when no positive width is set
                if ( BorderWidth <= 0 )
                    return;

                // Both values come through the getters, so design-mode substitutions apply here.
                RootView.Layer.BorderWidth = ( nfloat ) BorderWidth;
                RootView.Layer.BorderColor = BorderColor.CGColor;
            }
        }

        public virtual void InvalidateView()
        {
            InitializeView();
        }

        public override void LayoutSubviews()
        {
            if ( needsLayout )
                return;

            base.LayoutSubviews();

            if ( IsDesign )
            {
                needsLayout = true;

                var desiredHeight = Bounds.Height;
                // A zero-height view is centered as if 75 high, matching the 100 by 75 frame set
                // below.
                if ( desiredHeight == 0 )
                    desiredHeight = 75;

                if ( Frame.Size.IsEmpty )
                {
                    var position = Frame.Location;

                    if ( position.IsEmpty )
                        position = new CoreGraphics.CGPoint( 0, 0 );

                    // A view with an empty size gets a 100 by 75 frame and keeps its
                    // Frame.Location.
                    Frame = new CoreGraphics.CGRect( Frame.Location, new CoreGraphics.CGSize( 100, 75 ) );
                }

                // The label spans the full width at its fitted height, centered at half the width
                // and half of desiredHeight.
                label.Frame = new CoreGraphics.CGRect( 0, 0, Bounds.Width, label.Bounds.Height );
                label.Center = new CoreGraphics.CGPoint( Bounds.Width / 2, desiredHeight / 2 );

                needsLayout = false;
            }
        }

        public override void WillMoveToSuperview( UIView newsuper )
        {
            base.WillMoveToSuperview( newsuper );

            // Appearance is reapplied each time the view is about to join a superview; removal
            // passes null and does nothing here.
            if ( newsuper != null )
                InitializeView();
        }

        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );

            if ( disposing )
            {
                // Disposed is raised only for explicit disposal, after the base class has
                // disposed; the value store is cleared either way.
                if ( Disposed != null )
                    Disposed( this, EventArgs.Empty );
            }

            values.Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged( string propertyName )
        {
            // The handler is copied to a local, so a subscriber removed after the null check
            // cannot cause a null call.
            var @event = PropertyChanged;
            if ( @event != null )
                @event( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }
}
