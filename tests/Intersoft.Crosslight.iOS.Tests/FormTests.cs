/*
 * Tests the form built from OrderMetadata for an Order. It checks sections and rows, the editor
 * each attribute picks, how each editor writes to the item, commands, inline and modal pickers,
 * navigation rows, visibility and enabled bindings, and a growing text cell, plus an image row on
 * Profile. Order keeps its values in a dictionary keyed by property name. OrderEditorViewModel
 * supplies the list sources and commands, and the Form attribute routes the form's save and cancel
 * to PlaceCommand and DiscardCommand. Show pushes a fresh controller each call and stores it in
 * controller, which Cell and Tap read.
 */
using System;
using System.Collections.Generic;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using System.Linq;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.Input;
using Intersoft.Crosslight.iOS.Views;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    // The item a form edits: every property raises PropertyChanged; the item is valid when it has a name.
    [FormMetadataType(typeof(OrderMetadata))]
    public class Order : INotifyPropertyChanged, IDataValidation
    {
        /// <summary>
        /// A missing key reads as default(T), so a new Order gives null names, zero numbers, false
        /// flags and default(DateTime).
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string Pin { get { return Get<string>(); } set { Set(value); } }
        public int Quantity { get { return Get<int>(); } set { Set(value); } }
        public string Note { get { return Get<string>(); } set { Set(value); } }
        public bool Express { get { return Get<bool>(); } set { Set(value); } }
        public bool Gift { get { return Get<bool>(); } set { Set(value); } }
        public bool Wrapping { get { return Get<bool>(); } set { Set(value); } }
        public bool Small { get { return Get<bool>(); } set { Set(value); } }
        public bool Large { get { return Get<bool>(); } set { Set(value); } }
        public float Rating { get { return Get<float>(); } set { Set(value); } }
        public string Shade { get { return Get<string>(); } set { Set(value); } }
        public string Size { get { return Get<string>(); } set { Set(value); } }
        public string Color { get { return Get<string>(); } set { Set(value); } }
        public DateTime Delivery { get { return Get<DateTime>(); } set { Set(value); } }
        public double Count { get { return Get<double>(); } set { Set(value); } }
        public string Website { get { return Get<string>(); } set { Set(value); } }
        public string Country { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Changes only when Validate runs; it raises no PropertyChanged.
        /// </summary>
        public bool HasErrors { get; private set; }

        /// <summary>
        /// Reports an error when Name is null or empty. A new Order gets HasErrors true; with Name
        /// "Bo" it gets false.
        /// </summary>
        public void Validate() { HasErrors = string.IsNullOrEmpty(Name); }

        /// <summary>
        /// CallerMemberName fills name with the calling property. The stored object is cast
        /// straight to T, so a value of another type stored under the same key would throw.
        /// </summary>
        private T Get<T>([CallerMemberName] string name = null) { object value; return values.TryGetValue(name, out value) ? (T)value : default(T); }
        /// <summary>
        /// Stores the value first, then raises PropertyChanged with the same name, even when the
        /// value is unchanged.
        /// </summary>
        private void Set(object value, [CallerMemberName] string name = null) { values[name] = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); }
    }

    /// <summary>
    /// With IsNewItem true, the title renders as "Add Order". The form's save and cancel run
    /// PlaceCommand and DiscardCommand instead of the base commands.
    /// </summary>
    [Form(Title = "{FormState} Order", SaveCommand = "PlaceCommand", CancelCommand = "DiscardCommand")]
    public class OrderMetadata
    {
        /// <summary>
        /// The four sections appear in this order, with 4, 4, 6 and 3 rows. Booleans declares five
        /// fields but shows four while Wrapping is hidden.
        /// </summary>
        [Section("Text")] public static TextSection Text;
        [Section("Booleans")] public static BooleanSection Booleans;
        [Section("Choices")] public static ChoiceSection Choices;
        [Section("Actions")] public static ActionSection Actions;

        public class TextSection
        {
            /// <summary>
            /// MaxLength 5 cuts typed "Alexander" to "Alexa". Return runs the view model's
            /// FindCommand with the parameter "find".
            /// </summary>
            [StringInput(Placeholder = "Name", MaxLength = 5)]
            [CommandBinding(Path = "FindCommand", SourceType = BindingSourceType.ViewModel, Parameter = "find")]
            public static string Name;
            [Editor(EditorType.Password)] public static string Pin;
            /// <summary>
            /// Without an editor attribute, an int property gets a text field with a number pad
            /// keyboard.
            /// </summary>
            public static int Quantity;
            /// <summary>
            /// The multiline entry grows with its text, up to 80 points.
            /// </summary>
            [Editor(EditorType.Entry)] [StringInput(Placeholder = "Note", AutoResize = true, AcceptLineBreak = true, MaxHeight = 80)] public static string Note;
        }

        public class BooleanSection
        {
            [Editor(EditorType.Switch)] public static bool Express;
            public static bool Gift;
            /// <summary>
            /// Wrapping shows only while Gift is true and accepts input only while Express is true.
            /// </summary>
            [VisibilityBinding(Path = "Gift")] [EnabledBinding(Path = "Express")] public static bool Wrapping;
            /// <summary>
            /// Small and Large act as a pair of choices: picking Small sets it and clears Large.
            /// </summary>
            [Editor(EditorType.Switcher)] public static bool Small;
            [Editor(EditorType.Switcher)] public static bool Large;
        }

        public class ChoiceSection
        {
            [Editor(EditorType.Slider)] [RangeInput(MinValue = 1, MaxValue = 10)] public static float Rating;
            /// <summary>
            /// The segments come from Sizes, and the selected value goes to Size. Segment 1 gives
            /// "M".
            /// </summary>
            [Editor(EditorType.Segmented)] [SelectionInput(ListSourceMemberPath = "Sizes")] [SelectedValueBinding(Path = "Size")] public static string Size;
            /// <summary>
            /// An inline picker over Colors writes the selected item to Color. Row 2 gives "Blue".
            /// </summary>
            [Editor(EditorType.Picker)] [SelectionInput(ListSourceMemberPath = "Colors")] [SelectedItemBinding(Path = "Color")] public static string Color;
            /// <summary>
            /// A modal picker over the Shades pairs shows each Key and writes its Value. Row 1,
            /// "Dark", stores "#333".
            /// </summary>
            [Editor(EditorType.Picker)] [Picker(Style = PickerStyle.Modal)] [SelectionInput(ListSourceMemberPath = "Shades", DisplayMemberPath = "Key", ValueMemberPath = "Value")] [SelectedValueBinding(Path = "Shade")] public static string Shade;
            [Editor(EditorType.Date)] [RangeInput(MinValue = "2020-01-01", MaxValue = "2020-12-31")] public static DateTime Delivery;
            [Editor(EditorType.NumericStepper)] [RangeInput(MinValue = 0, MaxValue = 5)] public static double Count;
        }

        public class ActionSection
        {
            /// <summary>
            /// Submit has no Order property; the row only runs SubmitCommand with the parameter
            /// "now".
            /// </summary>
            [Editor(EditorType.Button)] [Button(Parameter = "now")] [Binding(Path = "SubmitCommand", SourceType = BindingSourceType.ViewModel)]
            public static string Submit;
            [Editor(EditorType.Web)] public static string Website;
            /// <summary>
            /// Opens a single-choice list from Countries and writes the chosen entry to Country.
            /// </summary>
            [Editor(EditorType.Selection)] [SelectionInput(SelectionMode.Single, ListSourceMemberPath = "Countries")] public static string Country;
        }
    }

    public class OrderEditorViewModel : EditorViewModelBase<Order>
    {
        /// <summary>
        /// Records each command run in order; Place and Discard add the fixed strings "place" and
        /// "discard".
        /// </summary>
        public List<object> Executed { get; } = new List<object>();
        public DelegateCommand FindCommand { get; private set; }
        public DelegateCommand SubmitCommand { get; private set; }
        public DelegateCommand PlaceCommand { get; private set; }
        public DelegateCommand DiscardCommand { get; private set; }
        public List<string> Countries { get; } = new List<string> { "Egypt", "Syria" };
        public List<string> Sizes { get; } = new List<string> { "S", "M", "L" };
        public List<string> Colors { get; } = new List<string> { "Red", "Green", "Blue" };
        public Dictionary<string, string> Shades { get; } = new Dictionary<string, string> { { "Light", "#eee" }, { "Dark", "#333" } };

        public OrderEditorViewModel()
        {
            FindCommand = new DelegateCommand(o => Executed.Add(o));
            SubmitCommand = new DelegateCommand(o => Executed.Add(o));
            // The base Validate runs before the base SaveCommand. The test expects an order
            // without a Name to stay on screen.
            PlaceCommand = new DelegateCommand(o => { Executed.Add("place"); Validate(); SaveCommand.Execute(o); });
            // "discard" is recorded before the base cancel runs. The test expects the form closed
            // and IsCancelled set.
            DiscardCommand = new DelegateCommand(o => { Executed.Add("discard"); CancelCommand.Execute(o); });
        }
    }

    public class OrderEditorViewController : UIFormViewController<OrderEditorViewModel>
    {
        public OrderEditorViewController(OrderEditorViewModel viewModel) : base(viewModel) { }
    }

    [FormMetadataType(typeof(ProfileMetadata))]
    public class Profile : INotifyPropertyChanged
    {
        private byte[] photo;
        public event PropertyChangedEventHandler PropertyChanged;
        public byte[] Photo { get { return photo; } set { photo = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Photo")); } }
        /// <summary>
        /// A plain property that raises no change.
        /// </summary>
        public string Name { get; set; }
    }

    public class ProfileMetadata
    {
        /// <summary>
        /// The section lays out the image with the other fields beside it. The test reaches the
        /// image part as the first property nested inside the section's first property.
        /// </summary>
        [Section(Style = SectionLayoutStyle.ImageWithFields)] public static PhotoSection Card;

        public class PhotoSection
        {
            [Editor(EditorType.Image)] [Image] public static byte[] Photo;
            public static string Name;
        }
    }

    public class ProfileViewModel : EditorViewModelBase<Profile> { }

    public class ProfileViewController : UIFormViewController<ProfileViewModel>
    {
        public ProfileViewController(ProfileViewModel viewModel) : base(viewModel) { }
    }

    public class FormTests
    {
        private OrderEditorViewController controller;

        /// <summary>
        /// isNew sets IsNewItem, which gives the "Add" title and a Cancel button in the bar. The
        /// key window's root must be a UINavigationController.
        /// </summary>
        private OrderEditorViewController Show(Order item, bool isNew = false)
        {
            TestHost.Launch();
            var navigation = (UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController;
            var viewModel = new OrderEditorViewModel { Item = item, IsNewItem = isNew };
            controller = new OrderEditorViewController(viewModel);
            navigation.PushViewController(controller, false);
            MainThread.Drain();
            return controller;
        }

        private T Cell<T>(string property) where T : FormViewCell { return (T)controller.Form.GetProperty(property).View; }

        /// <summary>
        /// Calling RowSelected with the cell's index path stands for a tap on the row.
        /// </summary>
        private void Tap(string property)
        {
            var table = controller.TableView;
            table.Source.RowSelected(table, table.IndexPathForCell(Cell<FormViewCell>(property)));
        }

        private static T Find<T>(UIView view) where T : UIView
        {
            return view as T ?? view.Subviews.Select(Find<T>).FirstOrDefault(o => o != null);
        }

        [Fact]
        public void FormShowsSectionsAndRowsFromTheMetadataClass()
        {
            Show(new Order { Name = "Ann" }, true);
            var table = controller.TableView;

            Assert.Equal(4, (int)table.Source.NumberOfSections(table));
            // Text holds Name, Pin, Quantity and Note. Booleans shows 4 because Wrapping is
            // hidden. Choices holds Rating, Size, Color, Shade, Delivery and Count. Actions holds
            // Submit, Website and Country.
            Assert.Equal(new[] { 4, 4, 6, 3 }, Enumerable.Range(0, 4).Select(o => (int)table.Source.RowsInSection(table, o)));
            Assert.Equal("Booleans", table.Source.TitleForHeader(table, 1));
            Assert.Equal("Add Order", controller.Title);
            Assert.IsType<SwitchViewCell>(Cell<FormViewCell>("Express"));
            Assert.IsType<TextViewCell>(Cell<FormViewCell>("Note"));
            Assert.IsType<DateViewCell>(Cell<FormViewCell>("Delivery"));
            Assert.IsType<ButtonViewCell>(Cell<FormViewCell>("Submit"));
        }

        [Fact]
        public void TextFieldsTakeTheirTraitsAndReturnMovesOn()
        {
            var item = new Order();
            Show(item);
            var name = Find<UITextField>(Cell<FormViewCell>("Name"));
            var pin = Find<UITextField>(Cell<FormViewCell>("Pin"));
            var quantity = Find<UITextField>(Cell<FormViewCell>("Quantity"));

            Assert.Equal("Name", name.Placeholder);
            Assert.True(pin.SecureTextEntry);
            Assert.Equal(UIKeyboardType.NumberPad, quantity.KeyboardType);

            Tap("Name");
            // Characters are typed one at a time, so the length limit stops input after "Alexa".
            foreach (var c in "Alexander") name.InsertText(c.ToString());
            Assert.Equal("Alexa", name.Text);
            // Return commits the text to the item, runs FindCommand, and moves focus to the next
            // field, Pin.
            name.InsertText("\n");

            Assert.Equal("Alexa", item.Name);
            Assert.Equal(new object[] { "find" }, controller.ViewModel.Executed);
            Assert.True(pin.IsFirstResponder);
        }

        [Fact]
        public void BooleanRowsSwitchToggleAndChooseOneInTheirSection()
        {
            var item = new Order { Large = true };
            Show(item);
            // The Express switch is the cell's accessory view.
            var express = (UISwitch)Cell<FormViewCell>("Express").AccessoryView;

            express.SetState(true, true);
            Tap("Gift");
            Tap("Small");

            Assert.True(item.Express);
            Assert.True(item.Gift);
            // A bool with no editor attribute toggles on tap and shows its state as a checkmark.
            Assert.Equal(UITableViewCellAccessory.Checkmark, Cell<FormViewCell>("Gift").Accessory);
            Assert.True(item.Small);
            Assert.False(item.Large);
            Assert.Equal(UITableViewCellAccessory.None, Cell<FormViewCell>("Large").Accessory);
        }

        [Fact]
        public void SliderSegmentsAndStepperTakeTheirRangeAndSetTheItem()
        {
            var item = new Order();
            Show(item);
            var slider = Find<UISlider>(Cell<FormViewCell>("Rating"));
            var segments = Find<UISegmentedControl>(Cell<FormViewCell>("Size"));
            var stepper = Find<UIStepper>(Cell<FormViewCell>("Count"));

            Assert.Equal(new[] { 1f, 10f }, new[] { slider.MinValue, slider.MaxValue });
            Assert.Equal(3, (int)segments.NumberOfSegments);
            Assert.Equal(new[] { 0d, 5d }, new[] { stepper.MinimumValue, stepper.MaximumValue });

            // Setting Value or SelectedSegment in code fires no ValueChanged, so each event is
            // sent by hand.
            slider.Value = 7;
            slider.SendActionForControlEvents(UIControlEvent.ValueChanged);
            segments.SelectedSegment = 1;
            segments.SendActionForControlEvents(UIControlEvent.ValueChanged);
            stepper.Value = 2;
            stepper.SendActionForControlEvents(UIControlEvent.ValueChanged);

            Assert.Equal(7f, item.Rating);
            Assert.Equal("M", item.Size);
            Assert.Equal(2d, item.Count);
        }

        [Fact]
        public void ButtonRowExecutesItsCommandWithItsParameter()
        {
            Show(new Order());

            Tap("Submit");

            Assert.Equal(new object[] { "now" }, controller.ViewModel.Executed);
        }

        [Fact]
        public void ItemPickersOpenInlineOrModalAndSetTheSelectedItemOrValue()
        {
            var item = new Order();
            Show(item);
            var table = controller.TableView;

            Tap("Color");
            // Color is row 2 of Choices, so its inline picker is inserted as row 3. Select only
            // moves the wheel; Model.Selected is what delivers the choice.
            var row = table.CellAt(NSIndexPath.FromRowSection(3, 2));
            var picker = Find<UIPickerView>(row);
            picker.Select(2, 0, false);
            picker.Model.Selected(picker, 2, 0);
            // The second tap closes the inline picker, so the section is back to 6 rows at the
            // end.
            Tap("Color");

            Tap("Shade");
            // A modal picker is not in the table, so it is searched for from the key window.
            var modal = Find<UIPickerView>(UIApplication.SharedApplication.KeyWindow);
            modal.Select(1, 0, false);
            modal.Model.Selected(modal, 1, 0);

            Assert.Equal("Blue", item.Color);
            Assert.Equal("#333", item.Shade);
            Assert.Equal(6, (int)table.Source.RowsInSection(table, 2));
            Assert.Same(modal, ((PickerBase<UIPickerView>)controller.ActivePicker).Picker);
        }

        [Fact]
        public void DatePickerTakesItsModeAndRangeAndSetsTheDate()
        {
            var item = new Order { Delivery = new DateTime(2020, 3, 1) };
            Show(item);

            Tap("Delivery");
            // Delivery is row 4, so its inline date picker sits at row 5. The date is passed as a
            // UTC NSDate, and the checks convert back to local time.
            var picker = Find<UIDatePicker>(controller.TableView.CellAt(NSIndexPath.FromRowSection(5, 2)));
            picker.SetDate(new DateTime(2020, 5, 6).ToUniversalTime().ToNSDate(), false);
            picker.SendActionForControlEvents(UIControlEvent.ValueChanged);

            Assert.Equal(UIDatePickerMode.Date, picker.Mode);
            Assert.Equal(new DateTime(2020, 1, 1), picker.MinimumDate.ToDateTime().ToLocalTime());
            Assert.Equal(new DateTime(2020, 12, 31), picker.MaximumDate.ToDateTime().ToLocalTime());
            Assert.Equal(new DateTime(2020, 5, 6), item.Delivery);
        }

        /// <summary>
        /// Sends the bar item's action to its target with the item as the sender, as a tap in the
        /// bar does.
        /// </summary>
        private static void Press(UIBarButtonItem button) { UIApplication.SharedApplication.SendAction(button.Action, button.Target, button, null); }

        private static UIViewController Top { get { return ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).TopViewController; } }

        [Fact]
        public void DoneSavesAndClosesOnlyAValidItemAndCancelCloses()
        {
            Show(new Order(), true);
            // For a new item, Cancel is the only left bar item.
            Assert.Same(controller.CancelButtonItem, controller.NavigationItem.LeftBarButtonItems.Single());

            // The order has no Name, so PlaceCommand's validation keeps the form on screen.
            Press(controller.NavigationItem.RightBarButtonItem);
            Assert.Same(controller, Top);
            Press(controller.CancelButtonItem);
            // Cancel pops the form back to the host's StartViewController.
            Assert.IsType<StartViewController>(Top);
            Assert.True(controller.ViewModel.IsCancelled);
            Assert.Equal(new object[] { "place", "discard" }, controller.ViewModel.Executed);

            var item = new Order();
            Show(item);
            Find<UITextField>(Cell<FormViewCell>("Name")).BecomeFirstResponder();
            Find<UITextField>(Cell<FormViewCell>("Name")).InsertText("Bo");
            // With Name "Bo" the order is valid, so Done saves it and closes the form.
            Press(controller.DoneButtonItem);

            Assert.IsType<StartViewController>(Top);
            Assert.Equal("Bo", item.Name);
        }

        [Fact]
        public void NavigationRowsOpenTheWebPageAndTheSelectionList()
        {
            var item = new Order { Website = "http://127.0.0.1/a", Country = "Syria" };
            Show(item);

            // The web row opens a WebViewController whose view model carries the item's Url.
            Tap("Website");
            MainThread.Drain();
            var web = Assert.IsType<WebViewController>(Top);
            Assert.Equal("http://127.0.0.1/a", web.ViewModel.Url);

            ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).PopViewController(false);
            Tap("Country");
            MainThread.Drain();
            // The selection list may be presented modally or pushed, so both places are checked.
            var selection = (SelectionTableViewController)(UIApplication.SharedApplication.KeyWindow.RootViewController.PresentedViewController ?? Top);
            // Row 0 is "Egypt", which replaces "Syria" and closes the list.
            selection.TableView.Source.RowSelected(selection.TableView, NSIndexPath.FromRowSection(0, 0));
            MainThread.Drain();

            Assert.Equal("Egypt", item.Country);
            Assert.Same(controller, Top);
        }

        [Fact]
        public void VisibilityAndEnabledBindingsFollowTheItem()
        {
            var item = new Order();
            Show(item);
            var table = controller.TableView;
            var wrapping = Cell<FormViewCell>("Wrapping");
            Assert.Equal(4, (int)table.Source.RowsInSection(table, 1));
            // Express is false, so Wrapping starts disabled; Gift is false, so it starts hidden.
            Assert.False(wrapping.UserInteractionEnabled);

            Tap("Gift");
            ((UISwitch)Cell<FormViewCell>("Express").AccessoryView).SetState(true, true);

            // Once Gift is true, Wrapping appears at row 2, after Express and Gift. Once Express
            // is true, it accepts input.
            Assert.Same(wrapping, table.CellAt(NSIndexPath.FromRowSection(2, 1)));
            Assert.True(wrapping.UserInteractionEnabled);
        }

        [Fact]
        public void MultilineTextCellGrowsToItsMaximumHeight()
        {
            var item = new Order();
            Show(item);
            var note = Cell<FormViewCell>("Note");
            var text = Find<UITextView>(note);
            var height = note.GetHeight();

            Tap("Note");
            text.InsertText("one\ntwo\nthree");
            var grown = note.GetHeight();
            // Twenty more lines would pass the maximum, so the height is expected to stop at 80.
            // Only the start of the note is checked.
            text.InsertText(string.Concat(Enumerable.Repeat("\nmore", 20)));
            text.ResignFirstResponder();

            Assert.True(grown > height);
            Assert.Equal(80f, note.GetHeight());
            Assert.StartsWith("one\ntwo", item.Note);
        }

        [Fact]
        public void ImageCellShowsThePhotoScaledAndTakesTheOnePickedFromTheLibrary()
        {
            TestHost.Launch();
            // A 4 × 3 PNG is stored; the image view is expected to show it scaled to 60 points
            // wide.
            var item = new Profile { Photo = new UIImage(new CoreGraphics.CGSize(4, 3)).AsPNG().ToArray() };
            var profile = new ProfileViewController(new ProfileViewModel { Item = item });
            ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).PushViewController(profile, false);
            MainThread.Drain();
            var part = (ImageCellPart)profile.Form.Sections[0].Properties[0].Properties[0].View;
            Assert.Equal(60, (double)Find<UIImageView>(part.GetView()).Image.Size.Width);

            // Makes the photo library available and queues the 8 × 6 image that the next pick
            // returns. Both are cleared at the end of the test.
            UIImagePickerController.AvailableSourceTypes.Add(UIImagePickerControllerSourceType.PhotoLibrary);
            UIImagePickerController.NextPick = new UIImagePickerMediaPickedEventArgs { OriginalImage = new UIImage(new CoreGraphics.CGSize(8, 6)) };
            part.Activate();
            // The source sheet is dismissed with its first button, which leads to the queued pick.
            Find<UIActionSheet>(UIApplication.SharedApplication.KeyWindow).DismissWithClickedButtonIndex(0, false);
            MainThread.Drain();

            // The stored photo decodes to the picked image, 8 points wide.
            Assert.Equal(8, (double)UIImage.LoadFromData(NSData.FromArray(item.Photo)).Size.Width);
            UIImagePickerController.AvailableSourceTypes.Clear();
        }
    }
}
