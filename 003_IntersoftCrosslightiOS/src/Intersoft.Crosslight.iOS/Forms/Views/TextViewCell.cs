/*
 * Provides a multi-line text editor for a form cell: a UITextView inside a container view, with an
 * optional gray placeholder label added beneath it. CreateEditor builds these views, wires the
 * editing callbacks and binds the text view's Text. The change callback works out the text an edit
 * would produce and uses it to resize the container, show or hide the placeholder and enforce the
 * maximum length. Sizing runs through InvalidateSize, which stores MeasureTextViewSize's result in
 * the container frame, and GetEditorHeight reports that frame's height to the cell. Both layout
 * paths branch on IsOS7 for insets, padding and colors.
 */
using System;
using System.Linq;
using CoreGraphics;
using Intersoft.Crosslight.Forms;
using UIKit;
using Foundation;


namespace Intersoft.Crosslight.iOS.Views
{
    /// <summary>
    /// Represents multiple-lines editing.
    /// </summary>
	public class TextViewCell : FormViewCell
    {
        #region Fields

        /// <summary>
        /// The text view that does the editing; it is a subview of content.
        /// </summary>
        UITextView editor;
        /// <summary>
        /// Stays null when no placeholder text is configured, so every use checks for null.
        /// </summary>
        UILabel placeHolderLabel;
        /// <summary>
        /// Container returned as the editor; its frame holds the measured editor size that
        /// GetEditorHeight reads.
        /// </summary>
        UIView content;

        #endregion

        #region Constructors
        
        public TextViewCell(UITableViewController controller, PropertyDefinition property)
            : base(controller, property)
		{
		}

        #endregion

        public override EditorControlType EditorControlType
        {
            get { return EditorControlType.ContentControl; }
        }

        #region Properties

        /// <summary>
        /// Added above the text in the initializing layout and added to the height for stacked
        /// layouts.
        /// </summary>
        protected virtual float TopMargin
		{
			get
			{
				return 10;
			}
		}

		protected virtual float BottomMargin
		{
			get
			{
				return 10;
			}
		}

		#endregion

		#region Methods

        /// <summary>
        /// Create a Text View control for editing longer text.
        /// </summary>
        /// <returns>The view UI editor.</returns>
        protected override UIView CreateEditor()
		{
            // Horizontal shift of the text view inside the container; it becomes -4 only on iOS 7.
            float textViewXOffest = 0;

            EditableAttribute editableAttribute = GetAttribute<EditableAttribute>();

            content = new UIView();

			editor = new UITextView();

			if (Property.InitialValue != null)
            {
			    editor.Text = Property.InitialValue.ToString();
			}
			
			editor.BackgroundColor = UIColor.Clear;
            editor.Font = DefaultDetailFont;
            editor.TextColor = DetailTextLabel.TextColor;
            editor.ContentInset = new UIEdgeInsets(-8, -8, -8, 0);
            // Maps the alignment by enum member name, so StringInputAttribute.Alignment's name
            // must match a UITextAlignment member or Enum.Parse throws.
            editor.TextAlignment = (UITextAlignment)Enum.Parse(typeof(UITextAlignment), StringInputAttribute.Alignment.ToString());
            // The text view is editable only when the input is not read-only and any
            // EditableAttribute allows editing; Editable then follows this flag.
            editor.UserInteractionEnabled = !StringInputAttribute.ReadOnly;
            
			if (editableAttribute != null &&
                !editableAttribute.AllowEdit)
			{
                editor.UserInteractionEnabled = false;
			}

		    editor.Editable = editor.UserInteractionEnabled;

            if (IsOS7)
            {
                editor.ContentInset = new UIEdgeInsets(-8, 0, -8, 0);
                textViewXOffest = -4;
            }

		    ConfigureInputTraits(editor);                                                 

            ConfigureTextViewEvents();

            ConfigureBinding(editor, BindableProperties.TextProperty);

            // Measures the container first, because the text view frame set next copies the
            // container's width and height.
            InvalidateSize(true);            

			editor.Frame = new CGRect(textViewXOffest, 0, content.Frame.Width, content.Frame.Height);
			editor.AutoresizingMask = UIViewAutoresizing.FlexibleHeight | UIViewAutoresizing.FlexibleWidth;
       
            
            String placeholderText = GetString(StringInputAttribute.Placeholder, StringInputAttribute.PlaceHolderKey);

            //placeholders
            if (!string.IsNullOrEmpty(placeholderText))
            {
                // The label is as wide as the text view and as tall as the measured placeholder
                // text.
                var labelSize = TableView.GetStringSize(placeholderText, DefaultDetailFont, new CGSize(editor.Frame.Width, editor.Frame.Height));

                placeHolderLabel = new UILabel();

                placeHolderLabel.BackgroundColor = UIColor.Clear;
                placeHolderLabel.Text = placeholderText;
                placeHolderLabel.Font = DefaultDetailFont;
                placeHolderLabel.TextColor = UIColor.LightGray;
                placeHolderLabel.AutoresizingMask = UIViewAutoresizing.FlexibleWidth;

                placeHolderLabel.Frame = new CGRect(0, 0, editor.Frame.Width, labelSize.Height);

                if (IsOS7)
                {
                    placeHolderLabel.TextColor = UIColor.FromRGB(199, 199, 205);  
                }

                // Hides the label at once if the initial text is not empty.
                EnsurePlaceholderVisibility();

                content.AddSubview(placeHolderLabel);
            }
            //placeholders

            content.AutoresizingMask = UIViewAutoresizing.FlexibleWidth;
            
            content.AddSubview(editor);

            return content;
		}

        /// <summary>
        /// A null argument means the text view's current text is checked; an empty result shows the
        /// placeholder.
        /// </summary>
        private void EnsurePlaceholderVisibility(string text = null)
        {
            if (text == null)
            {
                text = editor.Text;
            }
            
            if (placeHolderLabel != null)
            {
                placeHolderLabel.Hidden = !string.IsNullOrEmpty(text);
            }
        }

        /// <summary>
        /// Configure other things such as notifying about the editibility changes when text view editing started.
        /// </summary>
        void ConfigureTextViewEvents()
        {
            // Starting an edit marks this property as the controller's active one and shows the
            // Done button.
            editor.Started += (sender, e) =>
            {
                editor.FlashScrollIndicators();
                FormViewController.ActiveProperty = Property;

                ViewController.AutoShowDoneButton(true);
            };

            // The callback returns false to reject an edit and true to accept it.
            editor.ShouldChangeText = (tv, range, text) =>
            {
                bool isReturn = text == "\n";

                // With line breaks disallowed, Return moves focus to the next entry and the
                // newline is never inserted.
                if (isReturn && !StringInputAttribute.AcceptLineBreak)
                {
                    //We need to get out of editing mode and go to the
                    //next editor if it can be focused.

                    if (editor.IsFirstResponder)
                    {
                        editor.ResignFirstResponder();
                    }

                    ActivateNextEntry();

                    return false;
                }

                // Builds the text as it would read after this edit, since the text view has not
                // applied it yet.
                string pendingString = editor.Text;

                #region Get the entered text.

                if (string.IsNullOrEmpty(text))
                {
                    // Deletion removes the range: "hello" with range (1, 3) and empty text gives
                    // "h" + "o" = "ho".
                    pendingString = pendingString.Substring(0, (int)range.Location)
                        + pendingString.Substring((int)(range.Location + range.Length));
                }
                else
                {
                    if (range.Length > 0)
                    {
                        // Replacement first removes the selected range and then inserts: "hello"
                        // with range (0, 2) and "J" gives "llo" and then "Jllo".
                        pendingString = pendingString.Remove((int)range.Location, (int)range.Length);
                    }

                    pendingString = pendingString.Insert((int)range.Location, text);
                }

                #endregion

                if (StringInputAttribute.AutoResize || placeHolderLabel != null)
                {
                    // Resizing is skipped while the text view has no frame yet.
                    if (!editor.Frame.IsEmpty)
                    {
                        if (StringInputAttribute.AutoResize)
                        {
                            if (!IsOS7)
                            {
                                const double duration = 0.2;
                                
                                // The resize is animated only before iOS 7.
                                UIView.Animate(duration, () => { InvalidateSize(false, pendingString); });
                            }
                            else
                            {
                                InvalidateSize(false, pendingString);
                            }

                            // An empty update block makes the table recompute row heights, so the
                            // row grows or shrinks with the new container height.
                            TableView.BeginUpdates();
                            TableView.EndUpdates();
                        }

                        if (isReturn)
                        {
                            // After a delay the view scrolls so the bottom of the content, where
                            // the new line is, stays visible.
                            editor.RunOnUIThread(100, () =>
                            {
                                editor.ScrollRectToVisible(
                                    new CGRect(
                                        editor.Bounds.Left,
                                        editor.ContentSize.Height - 20,
                                        editor.ContentSize.Width,
                                        editor.ContentSize.Height
                                    ), true
                                );
                            });
                        }
                    }

                    EnsurePlaceholderVisibility(pendingString);
                }

                // A MaxLength of zero or less means no limit; with MaxLength 5, typing "!" after
                // "hello" gives length 6 and is rejected.
                if (StringInputAttribute.MaxLength > 0)
                {
                    return pendingString.Length <= StringInputAttribute.MaxLength;
                }

                return true;
            };
        }

        private void InvalidateSize(bool isInitializing, string text)
        {
            // A null text argument measures the text view's current text.
            content.Frame = MeasureTextViewSize(isInitializing, text == null ? editor.Text : text);
        }

        /// <summary>
        /// Measure changed size for multiple-lines editor.
        /// </summary>
        /// <param name="isInitializing">If Text View is being initialized.</param>
        public override void InvalidateSize(bool isInitializing)
        {
            base.InvalidateSize(isInitializing);

            Action invalidate = () =>
            {
                InvalidateSize(isInitializing, null);
            };

            // Outside initialization a visible cell resizes with animation; a cell that is not
            // visible is measured with the initializing layout instead.
            if (!isInitializing)
            {
                if (TableView.VisibleCells.Contains(this))
                {
                    UIView.Animate(0.2, invalidate);
                    return;
                }
            }
            else
            {
                invalidate.Invoke();

                return;
            }

            InvalidateSize(true, null);
        }

        /// <summary>
        /// Get proper measured size for the given text using text view font. 
        /// </summary>
        /// <param name="isInitializing">If Text View is being initialized.</param>
        /// <param name="text">The text to be computed by the label.</param>
        /// <returns>A proper measured size for that label.</returns>
        public virtual CGRect MeasureTextViewSize(bool isInitializing, string text)
        {
            // Empty text is measured as "M" so the editor keeps at least one line of height, and a
            // trailing newline gets "M" so the empty last line is counted.
            if (string.IsNullOrEmpty(text))
            {
                text = "M";
            }
            else
            {
                if (text.EndsWith("\n"))
                {
                    text += "M";
                }
            }

            float maxHeight = StringInputAttribute.MaxHeight;

            var mString = new NSString("M");
            

            // A MaxHeight of 0 means auto-resizing editors may grow to the table's height, while
            // others are capped at the height of one "M" line.
            if (maxHeight == 0)
            {
                if (StringInputAttribute.AutoResize)
                {
                    maxHeight = (float)TableView.Bounds.Height;
                }
                else
                {
                    maxHeight = (float)mString.GetSizeUsingAttributes(new UIStringAttributes { Font = DefaultDetailFont }).Height;
                }
            }

            // The initializing layout computes position, width and height from the label and
            // table; later passes change only the height.
            if (isInitializing)
            {
                float[] labelWidth = MeasureLabel();

                // The container starts after the label and fills the rest of the content view,
                // less 4 points.
                nfloat editorWidth = ContentView.Bounds.Width - (float)labelWidth[0] - 4;

                nfloat textViewWidth = TableView.Bounds.Width;
                float heightOffset = 0;

                float padding = IsOS7
                    ? 18
                    : 36;

                var viewController = ViewController as UIViewController;

                // On iOS 7 in a popover, the popover's preferred width replaces the table width
                // when it is set.
                if (IsOS7 && IsInPopoverExplicit)
                {
                    var preferredContentSize = viewController.PreferredContentSize;

                    if (!preferredContentSize.IsEmpty)
                    {
                        textViewWidth = viewController.PreferredContentSize.Width;
                    }
                }

                if (Property.Style != LayoutStyle.Stacked)
                {
                    textViewWidth -= labelWidth[0] - 4;
                }

                // Text is wrapped at the available width minus the platform padding, 18 on iOS 7
                // and 36 otherwise.
                CGSize stringSize = TableView.GetStringSize(text, DefaultDetailFont, new CGSize(textViewWidth - padding, TableView.Frame.Height));

                // A measured height under 21 on iOS 7, roughly one line, moves the container down
                // by one point.
                if (IsOS7 && stringSize.Height < 21)
                {
                    heightOffset += 1;
                }

                // Height is clamped to between MinHeight and maxHeight: with MinHeight 30 and
                // maxHeight 40, a measured 60 gives 40 and a measured 20 gives 30.
                return new CGRect(
                    (float)labelWidth[0],
                    TopMargin + heightOffset,
                    editorWidth,
                    Math.Max(StringInputAttribute.MinHeight, Math.Min((float)stringSize.Height, maxHeight))
                );
            }

            // Later passes wrap at the text view's own width minus 10 on iOS 7 or 16 otherwise.
            int deductWidth = IsOS7
                ? 10
                : 16;
            
            CGSize size = TableView.GetStringSize(text, DefaultDetailFont, new CGSize(editor.Frame.Width - deductWidth, TableView.Frame.Height));

            CGRect oldFrame = content.Frame;

            // Keeps the container's position and width and replaces only its height, clamped as in
            // the initializing layout.
            return new CGRect(oldFrame.Left, content.Frame.Top, content.Frame.Width,
                Math.Max(StringInputAttribute.MinHeight, Math.Min((float)size.Height, maxHeight)));
        }

        /// <summary>
        /// Activate editor and become the first responder.
        /// </summary>
        public override void Activate()
        {
            // Focusing an editor that is already first responder does nothing.
            if (!editor.IsFirstResponder)
            {
                editor.BecomeFirstResponder();

                ViewController.AutoShowDoneButton(true);
            }
        }

        protected override float GetEditorHeight()
        {
            switch (Property.Style)
            {
                case LayoutStyle.Stacked:
                    // Stacked layouts add both margins: a 40-point container gives a 60-point
                    // editor height.
                    return (float)content.Frame.Height + TopMargin + BottomMargin;

                default:
                    return (float)content.Frame.Height;
            }
        }

        #endregion


        #region Dispose Methods

        protected override void Dispose(bool disposing)
        {
            // A non-managed disposal only clears the text view field before handing off to the
            // base class.
            if (!disposing)
            {
                editor = null;

                base.Dispose(disposing);

                return;
            }

            base.Dispose(disposing);

            // The container reference is cleared only after the base class has finished disposing.
            content = null;
        }
        #endregion
    }
}
