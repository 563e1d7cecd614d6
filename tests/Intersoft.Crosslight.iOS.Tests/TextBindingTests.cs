/*
 * Checks when text inputs write to the view model. With a plain two-way binding a control updates
 * its source only when it loses focus. With UpdateSourceTrigger.PropertyChanged it updates on
 * every edit. A value the setter refuses is put back in the field. It also covers the return key:
 * on a text field it hides the keyboard, moves focus to the next input and runs the bound command,
 * while on a text view it only ends editing. TextBindingProvider ties TextViewController's four
 * inputs to TextViewModel by name.
 */
using System;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Input;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    // A screen of text inputs bound to a view model whose Name refuses an empty value.
    public class TextViewModel : ViewModelBase
    {
        /// <summary>
        /// Name starts as "Ann" so the field has text to show and extend; the other three start
        /// null.
        /// </summary>
        private string name = "Ann", code, note, remark;

        public TextViewModel()
        {
            // Each run counts one submit, which the return key on NameField triggers.
            SubmitCommand = new DelegateCommand(o => Submitted++);
        }

        public string Name
        {
            get { return name; }
            // A null or empty value throws before name changes, so the last good value stays. The
            // test then sees the binding write that value back into the field.
            set { if (string.IsNullOrEmpty(value)) throw new ArgumentException("A name is required."); name = value; OnPropertyChanged("Name"); }
        }

        public string Code { get { return code; } set { code = value; OnPropertyChanged("Code"); } }
        public string Note { get { return note; } set { note = value; OnPropertyChanged("Note"); } }
        public string Remark { get { return remark; } set { remark = value; OnPropertyChanged("Remark"); } }
        /// <summary>
        /// Read-only, bound one way as the name field's placeholder.
        /// </summary>
        public string Hint { get { return "Your name"; } }
        public DelegateCommand SubmitCommand { get; private set; }
        public int Submitted { get; private set; }
    }

    [ImportBinding(typeof(TextBindingProvider))]
    public class TextViewController : UIViewController<TextViewModel>
    {
        public UITextField NameField { get; private set; }
        public UITextField CodeField { get; private set; }
        public UITextView NoteView { get; private set; }
        public UITextView RemarkView { get; private set; }

        protected override void InitializeView()
        {
            base.InitializeView();
            // No identifiers are registered here; the binding provider names these controls by
            // their property names.
            View.AddSubviews(NameField = new UITextField(), CodeField = new UITextField(), NoteView = new UITextView(), RemarkView = new UITextView());
        }
    }

    public class TextBindingProvider : BindingProvider
    {
        public TextBindingProvider()
        {
            AddBinding("NameField", BindableProperties.TextProperty, "Name", BindingMode.TwoWay);
            AddBinding("NameField", BindableProperties.PlaceholderProperty, "Hint");
            AddBinding("NameField", BindableProperties.CommandProperty, "SubmitCommand");
            // The return key on NameField hides the keyboard.
            AddBinding("NameField", BindableProperties.HideKeyboardOnReturnProperty, true, true);
            // After return, focus moves to the control named "CodeField".
            AddBinding("NameField", BindableProperties.NextInputFocusProperty, "CodeField", true);
            // The PropertyChanged trigger makes each keystroke reach Code, instead of waiting for
            // focus to leave.
            AddBinding("CodeField", BindableProperties.TextProperty, new BindingDescription("Code", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            // Default trigger, so Note is only written when editing ends.
            AddBinding("NoteView", BindableProperties.TextProperty, "Note", BindingMode.TwoWay);
            // The same per-change trigger on a text view, so Remark follows every insert.
            AddBinding("RemarkView", BindableProperties.TextProperty, new BindingDescription("Remark", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            AddBinding("RemarkView", BindableProperties.HideKeyboardOnReturnProperty, true, true);
        }
    }

    public class TextBindingTests
    {
        [Fact]
        public void TextFieldsUpdateOnLostFocusOrEachChangeAndPutBackRefusedText()
        {
            var screen = ControlBindingTests.Show(new TextViewController());
            var vm = screen.ViewModel;
            Assert.Equal("Ann", screen.NameField.Text);
            Assert.Equal("Your name", screen.NameField.Placeholder);

            screen.NameField.BecomeFirstResponder();
            screen.NameField.InsertText("a");
            // The plain two-way binding waits: while the field has focus, Name is still "Ann".
            Assert.Equal("Ann", vm.Name);
            screen.NameField.ResignFirstResponder();
            Assert.Equal("Anna", vm.Name);

            screen.NameField.BecomeFirstResponder();
            // Setting Text in code and then resigning pushes an empty string, which the setter
            // refuses.
            screen.NameField.Text = string.Empty;
            screen.NameField.ResignFirstResponder();
            Assert.Equal("Anna", vm.Name);
            // The refused empty text is replaced in the field by the model's "Anna".
            Assert.Equal("Anna", screen.NameField.Text);

            screen.CodeField.BecomeFirstResponder();
            screen.CodeField.InsertText("7");
            Assert.Equal("7", vm.Code);
            vm.Code = "8";
            // Source changes reach the field at once through OnPropertyChanged.
            Assert.Equal("8", screen.CodeField.Text);
        }

        [Fact]
        public void ReturnKeyHidesTheKeyboardFocusesTheNextInputAndRunsTheCommand()
        {
            var screen = ControlBindingTests.Show(new TextViewController());

            screen.NameField.BecomeFirstResponder();
            // Inserting a newline acts as the return key.
            screen.NameField.InsertText("\n");

            Assert.False(screen.NameField.IsFirstResponder);
            Assert.True(screen.CodeField.IsFirstResponder);
            // One return both moves focus and runs SubmitCommand exactly once.
            Assert.Equal(1, screen.ViewModel.Submitted);
        }

        [Fact]
        public void TextViewsUpdateOnEndEditingOrEachChangeAndReturnHidesTheKeyboard()
        {
            var screen = ControlBindingTests.Show(new TextViewController());
            var vm = screen.ViewModel;

            screen.NoteView.BecomeFirstResponder();
            screen.NoteView.InsertText("late");
            // Nothing reaches Note while the view keeps focus.
            Assert.Null(vm.Note);
            screen.NoteView.ResignFirstResponder();
            Assert.Equal("late", vm.Note);

            screen.RemarkView.BecomeFirstResponder();
            screen.RemarkView.InsertText("ok");
            Assert.Equal("ok", vm.Remark);
            // Return on RemarkView only ends editing.
            screen.RemarkView.InsertText("\n");
            Assert.False(screen.RemarkView.IsFirstResponder);
            // The newline is not added to the text.
            Assert.Equal("ok", screen.RemarkView.Text);
        }
    }
}
