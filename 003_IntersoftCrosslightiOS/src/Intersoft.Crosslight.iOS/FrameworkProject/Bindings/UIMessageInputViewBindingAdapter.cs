/*
 * Maps bindable properties onto a UIMessageInputView. The constructor registers the properties the
 * adapter accepts. SetValue turns IsEditing into a focus change on the inner text view and
 * IsVisible into the Hidden flag, then passes every property, these two included, on to the base
 * adapter.
 */
using Intersoft.Crosslight.UI;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class UIMessageInputViewBindingAdapter : ControlBindingAdapterBase<UIMessageInputView>
    {
        public UIMessageInputViewBindingAdapter()
        {
            AddSupportedProperty( BindableProperties.TextProperty );
            AddSupportedProperty( BindableProperties.CommandProperty );
            AddSupportedProperty( BindableProperties.CommandParameterProperty );
            AddSupportedProperty( BindableProperties.IsVisibleProperty );
            AddSupportedProperty( BindableProperties.IsEditingProperty );
        }

        public override void SetValue( UIMessageInputView obj, BindableProperty property, object value )
        {
            if ( property == BindableProperties.IsEditingProperty )
            {
                var isEditing = ( bool )value;

                // The focus change is deferred, and a view with no Superview gets a delay of 600
                // instead of 100.
                var delay = 100;
                if ( obj.Superview == null )
                    delay = 600;

                obj.RunOnUIThread( delay, () =>
                {
                    if ( isEditing )
                        obj.TextView.BecomeFirstResponder();
                    else
                        obj.TextView.ResignFirstResponder();
                } );
            }
            else if ( property == BindableProperties.IsVisibleProperty )
                obj.Hidden = !( bool )value;

            base.SetValue( obj, property, value );
        }
    }
}
