/*
 * Contract for reading, writing and defaulting a bindable property on a target object, attaching
 * and detaching a BindingContext, and checking support for a property. BindingContext calls Attach
 * in Initialize, SetValue and GetValue during updates, and Detach on Dispose while it is attached.
 */
namespace Intersoft.Crosslight
{
    public interface IBindingAdapter
    {
        void SetValue(object obj, BindableProperty property, object value);

        object GetValue(object obj, BindableProperty property);

        object GetDefaultValue(object obj, BindableProperty property);

        void Attach(object obj, BindingContext context);

        void Detach(object obj, BindingContext context);

        bool IsPropertySupported(BindableProperty property, bool checkTwoWayBindingSupport = false);
    }

    public interface IBindingAdapter<T> : IBindingAdapter where T : class
    {
        void SetValue(T obj, BindableProperty property, object value);

        object GetValue(T obj, BindableProperty property);

        object GetDefaultValue(T obj, BindableProperty property);

        void Attach(T obj, BindingContext context);

        void Detach(T obj, BindingContext context);
    }
}
