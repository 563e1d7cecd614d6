/*
 * Turns a form property into a tappable table cell that runs a command taken from the view model.
 * ConfigureView reads the property's ButtonAttribute, or a default one, before the base
 * configuration runs. In Default style it then styles the cell's own text label as a centred
 * button; in the other styles it hides that label, clears the background and turns off selection
 * highlighting. CreateEditor builds a UIButton only in Button style, styled from space-separated
 * attribute strings, and sends its taps to Activate. Activate ends editing, resolves an ICommand
 * from the value binding path, runs it with the attribute's parameter and then deselects the row.
 */
namespace Intersoft.Crosslight.iOS.Views
{
    using System;
    using System.Windows.Input;
    using CoreGraphics;
    using Foundation;
    using Intersoft.Crosslight;
    using Intersoft.Crosslight.Drawing;
    using Intersoft.Crosslight.Forms;
    using UIKit;

    /// <summary>
    /// Provides <see cref="UITableViewCell"/> behavior for button-style representations.
    /// </summary>
    public class ButtonViewCell : FormViewCell
    {
        /// <summary>
        /// Created only by CreateEditor in Button style and released in Dispose; stays null in
        /// every other style.
        /// </summary>
        UIButton buttonView;
        /// <summary>
        /// Stays null until ConfigureView assigns it, which is why GetTitle and GetTitleKey check
        /// it for null.
        /// </summary>
        ButtonAttribute buttonAttribute;

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonViewCell"/> class.
        /// </summary>
        /// <param name="controller">The <see cref="UITableViewController"/> that will contain the cell.</param>
        /// <param name="property">The <see cref="PropertyDefinition"/> that describes the property the cell represents.</param>
        public ButtonViewCell(UITableViewController controller, PropertyDefinition property)
            : base(controller, property)
        {
        }

        /// <summary>
        /// Gets the <see cref="ButtonAttribute"/> associated with the cell.
        /// </summary>
        protected ButtonAttribute ButtonAttribute
        {
            get { return this.buttonAttribute; }
            set { this.buttonAttribute = value; }
        }

        /// <inheritdoc />
        protected override void ConfigureView()
        {
            ButtonAttribute buttonAttribute = this.Property.GetAttribute<ButtonAttribute>();

            // Falling back to a new ButtonAttribute means later reads of Style, TextColor,
            // BottomMargin and Parameter in this class always find an object.
            this.ButtonAttribute = buttonAttribute ?? new ButtonAttribute();

            base.ConfigureView();

            // Default style draws the button with the cell's own text label; every other style
            // hides that label instead.
            if (this.ButtonAttribute.Style == ButtonStyle.Default)
            {
                this.TextLabel.TextAlignment = UITextAlignment.Center;
                this.TextLabel.Font = this.DefaultButtonFont;
                this.TextLabel.Text = this.GetString(this.GetTitle(), this.GetTitleKey());

                if (String.IsNullOrEmpty(this.ButtonAttribute.TextColor))
                {
                    // With no TextColor, on iOS 7 the TintColorMode decides whether the tint
                    // colours the text or the whole cell background; any other mode leaves the
                    // colours as the base set them. Earlier systems reuse the detail label's
                    // colour.
                    if (this.IsOS7)
                    {
                        if (this.ButtonAttribute.TintColorMode == TintColorMode.Text)
                        {
                            this.TextLabel.TextColor = this.TextLabel.TintColor;
                        }
                        else if (this.ButtonAttribute.TintColorMode == TintColorMode.Background)
                        {
                            this.BackgroundColor = this.TextLabel.TintColor;
                        }
                    }
                    else
                    {
                        this.TextLabel.TextColor = this.DetailTextLabel.TextColor;
                    }
                }
                else
                {
                    // TextColor holds space-separated tokens, and only the first applies to the
                    // label; for "A B" the label gets colour A.
                    this.TextLabel.TextColor = Color.FromHex(this.GetTextColor(0)).ToUIColor();
                }
            }
            else
            {
                // A clear background view and no selection style mean the row draws no highlight
                // of its own when it is tapped.
                this.BackgroundView = new UIView(this.Bounds) { BackgroundColor = UIColor.Clear };

                this.SelectionStyle = UITableViewCellSelectionStyle.None;
                this.TextLabel.Hidden = true;
            }
        }

        /// <inheritdoc />
        public override void LayoutSubviews()
        {
            base.LayoutSubviews();

            // The label spans the full content width and leaves BottomMargin free at the bottom; a
            // 44-point content view with BottomMargin 4 gives a 40-point label.
            this.TextLabel.Frame = new CGRect(0, 0, this.ContentView.Bounds.Width, this.ContentView.Bounds.Height - this.ButtonAttribute.BottomMargin);
        }

        /// <inheritdoc />
        protected override UIView CreateEditor()
        {
            // Only Button style yields an editor; every other style falls through and returns
            // null.
            switch (this.ButtonAttribute.Style)
            {
                case ButtonStyle.Button:
                    {
                        string[] shadowArgs = null;
                        string[] imageArgs = null;

                        if (!String.IsNullOrEmpty(this.ButtonAttribute.TextShadow))
                        {
                            // TextShadow reads "colour [x,y]"; for example "C 0,-1" gives shadow
                            // colour C and offset (0, -1). RemoveEmptyEntries keeps repeated
                            // spaces from producing empty tokens.
                            shadowArgs = this.ButtonAttribute.TextShadow.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        }

                        if (!String.IsNullOrEmpty(this.ButtonAttribute.BackgroundImage))
                        {
                            // BackgroundImage reads "normalImage highlightedImage
                            // top,left,bottom,right": two bundle image names and the cap insets
                            // shared by both.
                            imageArgs = this.ButtonAttribute.BackgroundImage.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        }

                        // Starts with the same frame as the label in LayoutSubviews, leaving
                        // BottomMargin free; the autoresizing mask keeps it sized with the content
                        // view afterwards.
                        this.buttonView = new UIButton(new CGRect(
                            0,
                            0,
                            this.ContentView.Bounds.Width,
                            this.ContentView.Bounds.Height - this.ButtonAttribute.BottomMargin));

                        this.buttonView.SetTitle(this.GetString(this.GetTitle(), this.GetTitleKey()), UIControlState.Normal);
                        this.buttonView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;
                        this.buttonView.TitleLabel.Font = UIFont.BoldSystemFontOfSize(17);

                        // Without TextColor the title copies the detail label's colour; otherwise
                        // the first token sets the Normal colour and the second, when present,
                        // sets Highlighted.
                        if (String.IsNullOrEmpty(this.ButtonAttribute.TextColor))
                        {
                            this.buttonView.SetTitleColor(this.DetailTextLabel.TextColor, UIControlState.Normal);
                        }
                        else
                        {
                            this.buttonView.SetTitleColor(Color.FromHex(this.GetTextColor(0)).ToUIColor(), UIControlState.Normal);

                            // GetTextColor returns an empty string when TextColor has only one
                            // token, so the Highlighted title colour is left unset.
                            if (!String.IsNullOrEmpty(this.GetTextColor(1)))
                            {
                                this.buttonView.SetTitleColor(Color.FromHex(this.GetTextColor(1)).ToUIColor(), UIControlState.Highlighted);
                            }
                        }

                        if (shadowArgs != null)
                        {
                            this.buttonView.SetTitleShadowColor(Color.FromHex(shadowArgs[0]).ToUIColor(), UIControlState.Normal);

                            if (shadowArgs.Length > 1)
                            {
                                string[] offsetArgs = shadowArgs[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                                this.buttonView.TitleLabel.ShadowOffset = new CGSize(
                                    (nfloat)float.Parse(offsetArgs[0]),
                                    (nfloat)float.Parse(offsetArgs[1]));
                            }
                        }

                        if (imageArgs != null)
                        {
                            // The third token holds four comma-separated values in UIEdgeInsets
                            // order: top, left, bottom, right.
                            string[] inset = imageArgs[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            UIEdgeInsets edgeInsets = new UIEdgeInsets(
                                (nfloat)float.Parse(inset[0]),
                                (nfloat)float.Parse(inset[1]),
                                (nfloat)float.Parse(inset[2]),
                                (nfloat)float.Parse(inset[3]));

                            // With Stretch mode the inset edges keep their size and only the
                            // middle stretches, so one image fits any button size.
                            this.buttonView.SetBackgroundImage(
                                UIImage.FromBundle(imageArgs[0]).CreateResizableImage(
                                edgeInsets,
                                UIImageResizingMode.Stretch),
                                UIControlState.Normal
                            );

                            this.buttonView.SetBackgroundImage(
                                UIImage.FromBundle(imageArgs[1]).CreateResizableImage(
                                edgeInsets,
                                UIImageResizingMode.Stretch),
                                UIControlState.Highlighted
                            );
                        }

                        // A button tap goes through the same Activate path as selecting the row.
                        this.buttonView.TouchUpInside += (sender, e) => this.Activate();

                        return this.buttonView;
                    }
            }

            return null;
        }

        /// <inheritdoc />
        public override void Activate()
        {
            base.Activate();

            ICommand command = null;

            // Resigning the current first responder ends any editing elsewhere in the table before
            // the command runs.
            UIView firstResponder = this.TableView.GetFirstResponder();

            if (firstResponder != null)
            {
                firstResponder.ResignFirstResponder();
            }

            // With no value binding no command is found, but the row is still deselected below.
            // Self source type reads the path from ViewModel.Item; any other source type reads it
            // from the view model itself.
            if (this.ValueBinding != null)
            {
                if (this.BindingAttribute.SourceType == BindingSourceType.Self)
                {
                    command = this.ViewModel.Item.GetPropertyPathValue<ICommand>(this.ValueBinding);
                }
                else
                {
                    command = this.ViewModel.GetPropertyPathValue<ICommand>(this.ValueBinding);
                }
            }

            if (command != null)
            {
                // The cell is exposed as the initiator only while CanExecute and Execute run, and
                // the initiator is cleared afterwards.
                CommandManager.LastCommandInitiator = this;

                // CanExecute and Execute receive the same attribute Parameter; when CanExecute
                // returns false nothing runs.
                if (command.CanExecute(this.ButtonAttribute.Parameter))
                {
                    command.Execute(this.ButtonAttribute.Parameter);
                }

                CommandManager.LastCommandInitiator = null;
            }

            // Relinquish after processing ...
            if (this.Selected)
            {
                // The property's visible index path is converted to a table index path, and the
                // row is deselected without animation.
                this.TableView.DeselectRow(IndexPathHelper.FromIndexPath(this.Property.GetVisibleIndexPath()), false);
            }
        }

        /// <summary>
        /// Uses the attribute title when it is non-empty and the display caption otherwise;
        /// checking the field for null lets it work before ConfigureView has assigned the
        /// attribute.
        /// </summary>
        string GetTitle()
        {
            return this.buttonAttribute != null && !String.IsNullOrEmpty(this.buttonAttribute.Title) ? this.buttonAttribute.Title : this.DisplayAttribute.Caption;
        }

        /// <summary>
        /// Chooses the localisation key by the same rule as GetTitle; GetString receives both the
        /// title and the key.
        /// </summary>
        string GetTitleKey()
        {
            return this.buttonAttribute != null && !String.IsNullOrEmpty(this.buttonAttribute.TitleKey) ? this.buttonAttribute.TitleKey : this.DisplayAttribute.CaptionKey;
        }

        /// <summary>
        /// Returns the token at index from the space-separated TextColor, or an empty string when
        /// there are too few tokens; for "A B", index 0 gives A, 1 gives B and 2 gives "". Callers
        /// only use it once TextColor is known to be non-empty.
        /// </summary>
        string GetTextColor(int index)
        {
            string[] args = this.ButtonAttribute.TextColor.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (index < args.Length)
            {
                return args[index];
            }

            return String.Empty;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting the field to null after disposing means a second dispose skips the
                // button.
                if (this.buttonView != null)
                {
                    this.buttonView.Dispose();
                    this.buttonView = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
