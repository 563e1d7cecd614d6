/*
 * Declares presenters for button lists that answer through an int callback, for activity
 * indicators, and for dialogs that show a view model and report back through a DialogResult
 * callback. DialogOptions defaults to Positive and Negative buttons labelled OK and Cancel, and it
 * creates a separate style object for each of the three buttons.
 */
using System;
using Intersoft.Crosslight.Drawing;

namespace Intersoft.Crosslight
{
    public interface IActionPresenter : IPresenter
    {
        void Show(string title, string[] buttons, Action<int> actionCallback);

        /// <summary>
        /// Unlike the shorter overload, this one also takes highlight and cancel positions as ints.
        /// </summary>
        void Show(string title, string[] buttons, int highlightButtonIndex, int cancelButtonIndex, Action<int> actionCallback);

        void Dismiss();
    }

    public interface IActivityPresenter : IPresenter
    {
        void Show(string message, ActivityStyle style);

        void Show(string message, ActivityStyle style, bool useOverlay);

        void Hide();
    }

    public enum ActivityStyle
    {
        Default,
        Gray,
        Minimalist,
        Cell
    }

    public interface IDialogPresenter : IPresenter
    {
        void Show<TViewModel>(Action<DialogResult> callback) where TViewModel : class, IViewModel;

        void Show<TViewModel>(DialogOptions dialogOptions, Action<DialogResult> callback) where TViewModel : class, IViewModel;

        void Show<TViewModel>(NavigationParameter parameter, DialogOptions dialogOptions, Action<DialogResult> callback) where TViewModel : class, IViewModel;

        void Show(NavigationTarget target, DialogOptions dialogOptions, Action<DialogResult> callback);

        void Show<TViewModel>(string targetName, DialogOptions dialogOptions, Action<DialogResult> callback) where TViewModel : class, IViewModel;

        void Dismiss();
    }

    /// <summary>
    /// The values are powers of two so they combine with |; for example, Positive | Negative is 6,
    /// the DialogOptions default.
    /// </summary>
    [Flags]
    public enum DialogButton
    {
        Neutral = 1,
        Negative = 2,
        Positive = 4
    }

    public class DialogButtonStyle
    {
        public Color ForegroundColor { get; set; }

        public Color BackgroundColor { get; set; }

        public string Image { get; set; }
    }

    /// <summary>
    /// Describes the title and buttons of a dialog.
    /// </summary>
    public class DialogOptions
    {
        public DialogOptions()
        {
            // Neutral (1) is left out of the default, and NeutralButtonText is given no default,
            // so it stays null.
            Buttons = DialogButton.Positive | DialogButton.Negative;
            PositiveButtonText = "OK";
            NegativeButtonText = "Cancel";
            // These are separate objects, so restyling one button leaves the others unchanged;
            // their colour and image properties keep their default values.
            PositiveButtonStyle = new DialogButtonStyle();
            NegativeButtonStyle = new DialogButtonStyle();
            NeutralButtonStyle = new DialogButtonStyle();
        }

        public string Title { get; set; }

        public bool HideButtons { get; set; }

        public DialogButton Buttons { get; set; }

        public string PositiveButtonText { get; set; }

        public string NegativeButtonText { get; set; }

        public string NeutralButtonText { get; set; }

        public DialogButtonStyle PositiveButtonStyle { get; set; }

        public DialogButtonStyle NegativeButtonStyle { get; set; }

        public DialogButtonStyle NeutralButtonStyle { get; set; }
    }

    /// <summary>
    /// The result of a dialog: the button chosen, or dismissal, and the dialog's view model.
    /// </summary>
    public class DialogResult
    {
        public bool IsDismissed { get; set; }

        public DialogButton Button { get; set; }

        public IViewModel ViewModel { get; set; }
    }
}
