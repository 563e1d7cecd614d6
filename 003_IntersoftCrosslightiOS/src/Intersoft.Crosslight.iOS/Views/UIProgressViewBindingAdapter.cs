namespace Intersoft.Crosslight.iOS
{
    using System;
    using UIKit;

    /// <summary>
    /// Implements a binding adapter for <see cref="UIProgressView"/> instances.
    /// </summary>
    public class UIProgressViewBindingAdapter : ControlBindingAdapterBase<UIProgressView>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UIProgressViewBindingAdapter"/> class.
        /// </summary>
        public UIProgressViewBindingAdapter()
        {
            this.AddSupportedProperty(BindableProperties.ValueProperty);
        }

        /// <inheritdoc />
        public override object GetValue(UIProgressView obj, BindableProperty property)
        {
            if (property == BindableProperties.ValueProperty)
            {
                return obj.Progress;
            }

            return base.GetValue(obj, property);
        }

        /// <inheritdoc />
        public override void SetValue(UIProgressView obj, BindableProperty property, object value)
        {
            if (property == BindableProperties.ValueProperty)
            {
                obj.SetProgress(Convert.ToSingle(value), true);
            }

            base.SetValue(obj, property, value);
        }
    }
}
