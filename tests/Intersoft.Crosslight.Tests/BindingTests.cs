/*
 * Tests of data binding between plain view objects and models: property paths followed through
 * nested notifying models, updates pushed from the view back to the model, converters and string
 * formats, one-way binding needing change notification, and attached property values. Observable,
 * Customer and OrderModel raise change events. TextView is a plain view with a Text property, and
 * TextViewAdapter registers Text as bindable and pushes view edits to the source. Bindings are
 * registered under a view context and removed with it on Unregister.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Intersoft.Crosslight;
using Xunit;

namespace Intersoft.Crosslight.Tests
{
    public class Observable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        protected void Set<T>(ref T field, T value, string name)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class Customer : Observable
    {
        private string name;
        private int age;
        public string Name { get { return name; } set { Set(ref name, value, "Name"); } }
        public int Age { get { return age; } set { Set(ref age, value, "Age"); } }
    }

    public class OrderModel : Observable
    {
        private Customer customer;
        public Customer Customer { get { return customer; } set { Set(ref customer, value, "Customer"); } }
    }

    public class TextView
    {
        public string Text { get; set; }
    }

    public class FancyTextView : TextView { }

    public class TextViewAdapter : BindingAdapterBase<TextView>
    {
        public TextViewAdapter()
        {
            // Text is the only property this adapter registers.
            AddSupportedProperty(BindableProperties.TextProperty, true, true);
        }

        public void TextEdited(TextView view)
        {
            // Tests call this after changing view.Text directly, because TextView raises no event
            // the binding could listen to.
            UpdateSource(view, BindableProperties.TextProperty);
        }
    }

    public class UpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) { return value?.ToString().ToUpperInvariant(); }
        /// <summary>
        /// Parses the text and multiplies by ten, so "4" goes back as 40. Convert gives null for a
        /// null value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { return int.Parse((string)value) * 10; }
    }

    public class BindingTests
    {
        /// <summary>
        /// Binds the view's Text to the path on the source under the given context, so
        /// Unregister(context) removes it.
        /// </summary>
        private static BindingContext Bind(ViewBase<object> context, object target, string path, object source, BindingMode mode)
        {
            var binding = new BindingContext(target, BindableProperties.TextProperty, new BindingDescription(path, source, mode));
            BindingManager.Register(context, binding);
            return binding;
        }

        [Fact]
        public void PathBindingFollowsTheSourceBothWays()
        {
            BindingManager.AddBindingAdapter<TextView, TextViewAdapter>();
            var order = new OrderModel { Customer = new Customer { Name = "Bob" } };
            var view = new FancyTextView();
            var context = new ViewBase<object>();

            // The adapter registered for TextView is expected to serve the derived FancyTextView
            // as well.
            Assert.IsType<TextViewAdapter>(BindingManager.GetBindingAdapter(typeof(FancyTextView)));
            Bind(context, view, "Customer.Name", order, BindingMode.TwoWay);
            Assert.Equal("Bob", view.Text);

            order.Customer.Name = "Al";
            Assert.Equal("Al", view.Text);

            // Replacing the intermediate Customer moves the binding onto the new object's Name.
            order.Customer = new Customer { Name = "Cy" };
            Assert.Equal("Cy", view.Text);

            view.Text = "Di";
            new TextViewAdapter().TextEdited(view);
            Assert.Equal("Di", order.Customer.Name);

            BindingManager.Unregister(context);
            // Unregister clears the view's Text and stops later model changes from reaching it.
            Assert.Null(view.Text);
            order.Customer.Name = "Ed";
            Assert.Null(view.Text);
        }

        [Fact]
        public void ConverterAndStringFormatShapeTheValue()
        {
            BindingManager.AddBindingAdapter<TextView, TextViewAdapter>();
            var customer = new Customer { Name = "bob", Age = 3 };
            var named = new TextView();
            var aged = new TextView();
            var context = new ViewBase<object>();

            // The converter runs before the format: "bob" becomes "BOB" and then "Hi BOB". With
            // the format first, the result would be "HI BOB".
            var nameBinding = new BindingDescription("Name", customer) { StringFormat = "Hi {0}", Converter = new UpperConverter() };
            BindingManager.Register(context, new BindingContext(named, BindableProperties.TextProperty, nameBinding));
            var ageBinding = Bind(context, aged, "Age", customer, BindingMode.TwoWay);
            // A converter set after registration still applies to UpdateSource, so "4" becomes Age
            // 40.
            ageBinding.Binding.Converter = new UpperConverter();

            Assert.Equal("Hi BOB", named.Text);
            Assert.Equal("3", aged.Text);

            ageBinding.UpdateSource("4");
            Assert.Equal(40, customer.Age);
            BindingManager.Unregister(context);
        }

        [Fact]
        public void OneWayBindingNeedsANotifyingSource()
        {
            BindingManager.AddBindingAdapter<TextView, TextViewAdapter>();
            var context = new ViewBase<object>();
            var view = new TextView();

            // TextView raises no change events, so one-way binding to it is refused, while a
            // one-time binding reads the value once and is allowed.
            Assert.Throws<InvalidOperationException>(() => Bind(context, view, "Text", new TextView { Text = "x" }, BindingMode.OneWay));
            Bind(context, view, "Text", new TextView { Text = "once" }, BindingMode.OneTime);
            Assert.Equal("once", view.Text);
            BindingManager.Unregister(context);
        }

        [Fact]
        public void AttachedValuesLiveWhileTheirValueLives()
        {
            var owner = new TextView();
            var value = new Customer();
            var adapter = (IBindingAdapter)new TextViewAdapter();

            adapter.SetValue(owner, BindableProperties.NameProperty, value);
            // Values written through the adapter and through SetPropertyValue on the owner both
            // read back with GetPropertyValue.
            owner.SetPropertyValue(BindableProperties.SelectedItemsProperty, 7);
            Assert.Same(value, owner.GetPropertyValue(BindableProperties.NameProperty));
            Assert.Equal(7, owner.GetPropertyValue<int>(BindableProperties.SelectedItemsProperty));

            // Setting null removes the value, so GetValue then returns null.
            adapter.SetValue(owner, BindableProperties.NameProperty, null);
            Assert.Null(adapter.GetValue(owner, BindableProperties.NameProperty));
        }
    }
}
