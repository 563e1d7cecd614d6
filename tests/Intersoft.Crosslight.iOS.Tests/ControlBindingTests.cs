/*
 * Tests that a binding provider links a view model's properties and command to UIKit controls on a
 * pushed screen, in both directions. ControlsViewModel raises PropertyChanged from every notifying
 * setter. ControlsViewController creates the controls in InitializeView, and its ImportBinding
 * attribute attaches ControlsBindingProvider, whose AddBinding entries pair the controller's
 * control property names with view model paths. Each test first calls Show so the screen is loaded
 * and bound. It then either sets view model properties and reads the controls, or acts on the
 * controls as a touch would and reads the view model.
 */
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Drawing;
using Intersoft.Crosslight.Input;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    // Screens whose controls are bound to their view model by a binding provider, shown on the test app's
    // navigation controller, their controls acted on as a touch or the keyboard does.
    public class ControlsViewModel : ViewModelBase
    {
        /// <summary>
        /// These start values are the ones a new UIView already has (alpha 1, shown, interactive),
        /// so the panel changes only when a test changes them.
        /// </summary>
        private float opacity = 1;
        private bool isVisible = true, isEnabled = true, isChecked, isOn;
        private string caption, name;
        private StyleAttributes style;
        private float volume;
        private double count;

        public ControlsViewModel()
        {
            Title = "Controls";
            // Execution records the parameter and CommandManager.LastCommandInitiator, the control
            // that ran the command. Can-execute reads CanSave, which raises no change, so a test
            // must call RaiseCanExecuteChanged after setting CanSave before bound controls
            // re-check it.
            SaveCommand = new DelegateCommand(o => { Saved.Add(o); Initiator = CommandManager.LastCommandInitiator; }, o => CanSave);
        }

        public float Opacity { get { return opacity; } set { opacity = value; OnPropertyChanged("Opacity"); } }
        public bool IsVisible { get { return isVisible; } set { isVisible = value; OnPropertyChanged("IsVisible"); } }
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; OnPropertyChanged("IsEnabled"); } }
        public StyleAttributes Style { get { return style; } set { style = value; OnPropertyChanged("Style"); } }
        public string Caption { get { return caption; } set { caption = value; OnPropertyChanged("Caption"); } }
        public string Name { get { return name; } set { name = value; OnPropertyChanged("Name"); } }
        public bool IsChecked { get { return isChecked; } set { isChecked = value; OnPropertyChanged("IsChecked"); } }
        public bool IsOn { get { return isOn; } set { isOn = value; OnPropertyChanged("IsOn"); } }
        public float Volume { get { return volume; } set { volume = value; OnPropertyChanged("Volume"); } }
        public double Count { get { return count; } set { count = value; OnPropertyChanged("Count"); } }

        /// <summary>
        /// A plain auto-property with no notification; only SaveCommand's can-execute reads it.
        /// </summary>
        public bool CanSave { get; set; }
        public DelegateCommand SaveCommand { get; private set; }
        /// <summary>
        /// Holds each SaveCommand parameter in run order, so a test can check both which parameter
        /// was passed and how many runs happened.
        /// </summary>
        public List<object> Saved { get; } = new List<object>();
        public object Initiator { get; private set; }
    }

    /// <summary>
    /// The strings in ControlsBindingProvider's AddBinding calls are the names of the control
    /// properties declared below.
    /// </summary>
    [ImportBinding(typeof(ControlsBindingProvider))]
    public class ControlsViewController : UIViewController<ControlsViewModel>
    {
        public UIView Panel { get; private set; }
        public UILabel CaptionLabel { get; private set; }
        public UIButton SaveButton { get; private set; }
        public UIButton CheckButton { get; private set; }
        public UIBarButtonItem SaveItem { get; private set; }
        public UISwitch OnSwitch { get; private set; }
        public UISlider VolumeSlider { get; private set; }
        public UIStepper CountStepper { get; private set; }
        public UIRoundedButton ToggleButton { get; private set; }

        /// <summary>
        /// The constructor sets Title to "Controls", and LabelShowsTextAndStyle checks that the
        /// controller's title follows it.
        /// </summary>
        public override string TitleMemberPath { get { return "Title"; } }

        protected override void InitializeView()
        {
            base.InitializeView();

            // Each control is assigned to its property inside the call, so one statement both
            // keeps a reference for the bindings and tests and adds the control to the view.
            View.AddSubviews(Panel = new UIView(), CaptionLabel = new UILabel(), SaveButton = new UIButton(), CheckButton = new UIButton(),
                OnSwitch = new UISwitch(), VolumeSlider = new UISlider(), CountStepper = new UIStepper(),
                ToggleButton = new UIRoundedButton { IsToggleMode = true });
            // The Save item is not a subview; it sits in the navigation bar and is reached through
            // its Action and Target.
            NavigationItem.RightBarButtonItem = SaveItem = new UIBarButtonItem(UIBarButtonSystemItem.Save);
        }
    }

    /// <summary>
    /// Several controls share sources: Style styles both Panel and CaptionLabel, Name titles three
    /// controls, and IsOn drives both OnSwitch and ToggleButton. Only the TwoWay entries are ones
    /// whose control changes the tests read back into the view model.
    /// </summary>
    public class ControlsBindingProvider : BindingProvider
    {
        public ControlsBindingProvider()
        {
            // Opacity changes animate, so the test drains the main thread after setting Opacity
            // and before it reads Alpha.
            AddBinding("Panel", BindableProperties.OpacityProperty, new BindingDescription("Opacity") { AnimateChanges = true });
            AddBinding("Panel", BindableProperties.IsVisibleProperty, "IsVisible");
            AddBinding("Panel", BindableProperties.IsEnabledProperty, "IsEnabled");
            AddBinding("Panel", BindableProperties.StyleAttributesProperty, "Style");
            AddBinding("CaptionLabel", BindableProperties.TextProperty, "Caption");
            AddBinding("CaptionLabel", BindableProperties.StyleAttributesProperty, "Style");
            AddBinding("SaveButton", BindableProperties.TextProperty, "Name");
            AddBinding("SaveButton", BindableProperties.CommandProperty, "SaveCommand");
            // A tap on SaveButton passes the current Name as the parameter. For example, "Invoice"
            // ends up in Saved.
            AddBinding("SaveButton", BindableProperties.CommandParameterProperty, "Name");
            AddBinding("CheckButton", BindableProperties.IsCheckedProperty, "IsChecked", BindingMode.TwoWay);
            AddBinding("CheckButton", BindableProperties.CommandProperty, "SaveCommand");
            AddBinding("ToggleButton", BindableProperties.TextProperty, "Name");
            AddBinding("ToggleButton", BindableProperties.IsSelectedProperty, "IsOn", BindingMode.TwoWay);
            AddBinding("ToggleButton", BindableProperties.CommandProperty, "SaveCommand");
            AddBinding("SaveItem", BindableProperties.TextProperty, "Name");
            AddBinding("SaveItem", BindableProperties.CommandProperty, "SaveCommand");
            // The bar item passes Caption instead of Name, so after the button run Saved grows
            // from { "Invoice" } to { "Invoice", "Due" }.
            AddBinding("SaveItem", BindableProperties.CommandParameterProperty, "Caption");
            AddBinding("OnSwitch", BindableProperties.ValueProperty, "IsOn", BindingMode.TwoWay);
            AddBinding("VolumeSlider", BindableProperties.ValueProperty, "Volume", BindingMode.TwoWay);
            AddBinding("CountStepper", BindableProperties.ValueProperty, "Count", BindingMode.TwoWay);
        }
    }

    public class ControlBindingTests
    {
        /// <summary>
        /// Launches the host and pushes the controller, without animation, onto the key window's
        /// root, which must be a UINavigationController or the cast throws. Draining the main
        /// thread lets the view load and its bindings apply before the caller asserts.
        /// </summary>
        internal static T Show<T>(T controller) where T : UIViewController
        {
            TestHost.Launch();
            ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).PushViewController(controller, false);
            MainThread.Drain();
            return controller;
        }

        [Fact]
        public void BaseBindingsSetOpacityAnimatedVisibilityBackgroundAndEnabled()
        {
            var screen = Show(new ControlsViewController());
            var vm = screen.ViewModel;

            // Draining after the animated opacity change lets it finish. The later changes are
            // checked with no drain at all.
            vm.Opacity = 0.5f;
            MainThread.Drain();
            vm.IsVisible = false;
            vm.IsEnabled = false;
            vm.Style = new StyleAttributes { BackgroundColor = Color.FromHex("#FF0000") };

            Assert.Equal(0.5f, (float)screen.Panel.Alpha);
            Assert.True(screen.Panel.Hidden);
            Assert.False(screen.Panel.UserInteractionEnabled);
            // "#FF0000" should reach the panel as opaque red, 255, 0, 0, 255.
            Assert.Equal(UIColor.FromRGBA(255, 0, 0, 255), screen.Panel.BackgroundColor);
        }

        [Fact]
        public void LabelShowsTextAndStyle()
        {
            var screen = Show(new ControlsViewController());
            screen.ViewModel.Caption = "Due";
            screen.ViewModel.Style = new StyleAttributes { Strikethrough = true, ForegroundColor = Color.FromHex("#0000FF") };

            Assert.Equal("Due", screen.CaptionLabel.Text);
            var text = screen.CaptionLabel.AttributedText;
            // GetAttribute returns an object, so the strikethrough style is compared as the text
            // of NSUnderlineStyle.Single's integer value, read at character 0.
            Assert.Equal(((int)NSUnderlineStyle.Single).ToString(), text.GetAttribute(UIStringAttributeKey.StrikethroughStyle, 0, out var range).ToString());
            Assert.Equal(UIColor.FromRGBA(0, 0, 255, 255), text.GetAttribute(UIStringAttributeKey.ForegroundColor, 0, out range));
            Assert.Equal("Controls", screen.Title);
        }

        [Fact]
        public void ButtonsFollowTheirCommandAndATapRunsItWithItsParameter()
        {
            var screen = Show(new ControlsViewController());
            var vm = screen.ViewModel;
            vm.Name = "Invoice";
            vm.Caption = "Due";

            Assert.Equal("Invoice", screen.SaveButton.CurrentTitle);
            Assert.Equal("Invoice", screen.SaveItem.Title);
            // CanSave is still false, so both controls bound to SaveCommand start disabled.
            Assert.False(screen.SaveButton.Enabled);
            Assert.False(screen.SaveItem.Enabled);

            vm.CanSave = true;
            // Without this call the controls would keep their disabled state, because setting
            // CanSave notifies nothing.
            vm.SaveCommand.RaiseCanExecuteChanged();
            Assert.True(screen.SaveButton.Enabled);
            Assert.True(screen.SaveItem.Enabled);

            // Sending TouchUpInside stands for a tap. The command receives Name as its parameter
            // and records the button as the initiator.
            screen.SaveButton.SendActionForControlEvents(UIControlEvent.TouchUpInside);
            Assert.Equal(new object[] { "Invoice" }, vm.Saved);
            Assert.Same(screen.SaveButton, vm.Initiator);

            // A bar item has no control events, so its action is sent to its target with the item
            // as the sender, as a tap in the bar does.
            UIApplication.SharedApplication.SendAction(screen.SaveItem.Action, screen.SaveItem.Target, screen.SaveItem, null);
            Assert.Equal(new object[] { "Invoice", "Due" }, vm.Saved);
            Assert.Same(screen.SaveItem, vm.Initiator);
        }

        [Fact]
        public void CheckedAndToggleButtonsFlipTheirSourceOnATap()
        {
            var screen = Show(new ControlsViewController());
            var vm = screen.ViewModel;
            // CanSave is enabled because CheckButton and ToggleButton are also bound to
            // SaveCommand, and a disabled command would leave them disabled.
            vm.IsChecked = true;
            vm.Name = "Paid";
            vm.CanSave = true;
            vm.SaveCommand.RaiseCanExecuteChanged();
            Assert.True(screen.CheckButton.Selected);
            Assert.Equal("Paid", screen.ToggleButton.Title);

            // The tap flips Selected from true to false, and the two-way binding carries false
            // back to IsChecked.
            screen.CheckButton.SendActionForControlEvents(UIControlEvent.TouchUpInside);
            Assert.False(screen.CheckButton.Selected);
            Assert.False(vm.IsChecked);

            vm.IsOn = true;
            Assert.True(screen.ToggleButton.Selected);
            // The touch is tracked from begin to end before TouchUpInside, in the order a real tap
            // goes through the toggle button. The test then expects IsOn to go from true to false.
            var touch = new UITouch(screen.ToggleButton, CGPoint.Empty);
            screen.ToggleButton.BeginTracking(touch, null);
            screen.ToggleButton.EndTracking(touch, null);
            screen.ToggleButton.SendActionForControlEvents(UIControlEvent.TouchUpInside);
            Assert.False(vm.IsOn);
        }

        [Fact]
        public void SwitchSliderAndStepperCarryTheirValueBothWays()
        {
            var screen = Show(new ControlsViewController());
            var vm = screen.ViewModel;
            vm.IsOn = true;
            vm.Volume = 0.3f;
            vm.Count = 4;
            Assert.True(screen.OnSwitch.On);
            Assert.Equal(0.3f, screen.VolumeSlider.Value);
            Assert.Equal(4, screen.CountStepper.Value);

            // For the switch, SetState alone is expected to reach IsOn. For the slider and
            // stepper, ValueChanged is sent after setting Value, because setting Value in code
            // does not fire it.
            screen.OnSwitch.SetState(false, true);
            screen.VolumeSlider.Value = 0.7f;
            screen.VolumeSlider.SendActionForControlEvents(UIControlEvent.ValueChanged);
            screen.CountStepper.Value = 5;
            screen.CountStepper.SendActionForControlEvents(UIControlEvent.ValueChanged);

            Assert.False(vm.IsOn);
            Assert.Equal(0.7f, vm.Volume);
            Assert.Equal(5, vm.Count);
        }
    }
}
