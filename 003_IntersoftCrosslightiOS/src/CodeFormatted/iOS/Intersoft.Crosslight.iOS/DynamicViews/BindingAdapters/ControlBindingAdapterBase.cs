/*
 * Maps opacity, style attributes, visibility and enabled state onto the properties of a
 * UIView-derived control. SetValue first applies the UIKit change for whichever property matched,
 * then passes every call on to the base adapter. GetValue reads alpha and visibility back from the
 * view and leaves all other properties to the base.
 */
using Intersoft.Crosslight.Drawing;

using UIKit;
using Foundation;

namespace Intersoft.Crosslight.iOS
{
    public class ControlBindingAdapterBase<T> : BindingAdapterBase<T> where T : UIView
    {
        public ControlBindingAdapterBase()
        {
            this.AddSupportedProperty(BindableProperties.OpacityProperty);
            this.AddSupportedProperty(BindableProperties.StyleAttributesProperty);
            this.AddSupportedProperty(BindableProperties.IsVisibleProperty);
        }

        public override void SetValue(T obj, BindableProperty property, object value)
        {
            if (property == BindableProperties.StyleAttributesProperty)
            {
                var attributes = value as StyleAttributes;

                if (attributes != null)
                {
                    // An empty background color resets the background to transparent instead of
                    // keeping the old color. A null value, or one that is not StyleAttributes,
                    // leaves the view unchanged.
                    if (!attributes.BackgroundColor.IsEmpty)
                        obj.BackgroundColor = UIColor.FromRGBA(attributes.BackgroundColor.R, attributes.BackgroundColor.G, attributes.BackgroundColor.B, attributes.BackgroundColor.A);
                    else
                        obj.BackgroundColor = UIColor.Clear;
                }
            }
            else if (property == BindableProperties.OpacityProperty)
            {
                var context = obj.GetBindingContext(property);

                // When the binding asks for animated changes, alpha moves to the new value over
                // 0.3 seconds. The value must be a boxed float, or the cast throws.
                if (context.Binding.AnimateChanges)
                {
                    UIView.Animate(0.3, () => obj.Alpha = (float)value);
                }
                else
                    obj.Alpha = (float)value;
            }
            else if (property == BindableProperties.IsVisibleProperty)
            {
                // Non-boolean values are ignored, and true shows the view by clearing Hidden.
                if (value is bool)
                    obj.Hidden = !(bool)value;
            }
            else if (property == BindableProperties.IsEnabledProperty)
            {
                // Enabled maps to UserInteractionEnabled, so a false value stops the view from
                // receiving touches.
                if (value is bool)
                    obj.UserInteractionEnabled = (bool)value;
            }

            // The base call goes through the view service, which runs it on the UI thread, or
            // directly if the caller is already there.
            ServiceProvider.GetService<IViewService>().RunOnUIThreadIfNeeded(() => base.SetValue(obj, property, value));
        }

        public override object GetValue(T obj, BindableProperty property)
        {
            // Visibility is reported as the inverse of Hidden, mirroring SetValue.
            if (property == BindableProperties.OpacityProperty)
                return obj.Alpha;
            else if (property == BindableProperties.IsVisibleProperty)
                return !obj.Hidden;

            return base.GetValue(obj, property);
        }
    }
}
