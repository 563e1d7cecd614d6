/*
 * Draws one day cell of a month calendar as a UIView whose subviews are created lazily, each sized
 * from the cell's Bounds at first access. The owner sets Calendar and then calls InitializeButton,
 * which copies the colors, font and button images from the calendar's settings, stacks the
 * subviews and hooks the tap. Setting Date, Event, IsCurrentMonth or IsToday calls
 * UpdateDateLabel, which rewrites the day number, note text, button state and highlight. A tap
 * runs the calendar's SelectDayCommand with the event's AdditionalData, or with null when the cell
 * has no event.
 */
using System;
using CoreAnimation;
using CoreGraphics;
using Intersoft.Crosslight;
using Intersoft.Crosslight.iOS.Services;
using UIKit;

namespace Intersoft.Crosslight.UI.iOS
{
       public class CalendarCell : UIView
    {
        DateTime date;
        UIButton button;
        UILabel dateLabel;
        CalendarEvent @event;
        UIView eventView;
        /// <summary>
        /// Copied from CalendarSettings in InitializeButton and read by UpdateDateLabel, so they
        /// stay null until InitializeButton has run.
        /// </summary>
        UIColor hasEventColor;
        bool isCurrentMonth;
        bool isToday;
        UIColor todayColor;
        UILabel noteLabel;
        UICalendar calendar;

        public DateTime Date
        {
            get { return date; }
            // Refreshes on every assignment, even when the value is unchanged.
            set
            {
                date = value;
                UpdateDateLabel();
            }
        }

        public UIButton DateButton
        {
            get
            {
                if (button == null)
                {
                    // The frame is fixed at first access, so the cell must be sized before this
                    // getter is first used.
                    button = new UIButton(new CGRect(Bounds.Left, Bounds.Top,
                        Bounds.Width, Bounds.Height));
                }

                return button;
            }
        }

        public UILabel DateLabel
        {
            get
            {
                if (dateLabel == null)
                {
                    // Right-aligned and a tenth narrower than the cell, leaving a right margin:
                    // with width 100 the label is 90 wide and 50 high.
                    dateLabel = new UILabel(new CGRect(Bounds.Left, Bounds.Top,
                        Bounds.Width - Bounds.Width / 10, 50))
                    {
                        TextAlignment = UITextAlignment.Right
                    };
                }

                return dateLabel;
            }
        }

        public CalendarEvent Event
        {
            get { return @event; }
            set
            {
                // CalendarEvent has no Equals override here, so this compares references.
                if (@event != value)
                {
                    @event = value;

                    UpdateDateLabel();
                }
            }
        }

        public UIView EventView
        {
            get
            {
                if (eventView == null)
                {
                    // Only its background color is used, as the today or has-event highlight
                    // behind the other subviews.
                    eventView = new UILabel(new CGRect(Bounds.Left, Bounds.Top,
                        Bounds.Width, Bounds.Height));
                }

                return eventView;
            }
        }

        public bool IsCurrentMonth
        {
            get { return isCurrentMonth; }
            set
            {
                if (isCurrentMonth != value)
                {
                    isCurrentMonth = value;

                    UpdateDateLabel();
                }
            }
        }

        public bool IsToday
        {
            get { return isToday; }
            set
            {
                if (isToday != value)
                {
                    isToday = value;

                    UpdateDateLabel();
                }
            }
        }

        public UILabel NoteLabel
        {
            get
            {
                if (noteLabel == null)
                {
                    // Starts halfway down and is indented by a tenth on the left: with width 100
                    // and height 80 it sits at x 10, y 40, 80 wide and 50 high.
                    noteLabel = new UILabel(new CGRect(Bounds.Left + Bounds.Width / 10, Bounds.Height / 2,
                        Bounds.Width - Bounds.Width / 5, 50))
                    {
                        TextAlignment = UITextAlignment.Left
                    };
                }

                return noteLabel;
            }
        }

        internal UICalendar Calendar
        {
            get { return calendar; }
            set { calendar = value; }
        }

        /// <summary>
        /// Needs Calendar and its CalendarSettings set and Bounds at final size, since the lazy
        /// subviews, images and borders are all sized here.
        /// </summary>
        internal void InitializeButton()
        {
            if (Calendar.CalendarSettings.CalendarFont != null)
            {
                DateLabel.Font = Calendar.CalendarSettings.CalendarFont;
                NoteLabel.Font = Calendar.CalendarSettings.CalendarFont;
            }
            
            // UIButton takes no per-state background color, so each state gets a solid image of
            // the cell's size instead.
            DateButton.SetBackgroundImage(ImageColor(Calendar.CalendarSettings.DisabledColor),
                UIControlState.Disabled);

            DateButton.SetBackgroundImage(ImageColor(Calendar.CalendarSettings.NormalColor),
                UIControlState.Normal);

            DateButton.SetBackgroundImage(ImageColor(Calendar.CalendarSettings.SelectedColor),
                UIControlState.Highlighted);

            hasEventColor = Calendar.CalendarSettings.HasEventColor;
            todayColor = Calendar.CalendarSettings.TodayColor;

            // Later views sit on top, so DateButton covers the whole cell and takes every touch,
            // and its translucent background lies over the highlight.
            AddSubviews(EventView, NoteLabel, DateLabel, DateButton);

            DateButton.TouchUpInside += delegate
            {
                if (Calendar != null && Calendar.SelectDayCommand != null)
                {
                    // Records this cell as the initiator before the command runs.
                    NavigationService.LastNavigationInitiator = this;

                    if (Event != null)
                    {
                        if (Calendar.SelectDayCommand.CanExecute(Event.AdditionalData))
                            Calendar.SelectDayCommand.Execute(Event.AdditionalData);
                    }
                    else
                    {
                        if (Calendar.SelectDayCommand.CanExecute(null))
                            Calendar.SelectDayCommand.Execute(null);
                    }
                }
            };

            // Each cell draws only its right and bottom 1-point edges as grid lines.
            var border = new CALayer();
            border.Frame = new CGRect(Bounds.Width - 1, 0f, 1f, Bounds.Height);
            border.BackgroundColor = Calendar.CalendarSettings.LineColor.CGColor;

            var bottomBorder = new CALayer();
            bottomBorder.Frame = new CGRect(0f, Bounds.Bottom - 1, Bounds.Width, 1f);
            bottomBorder.BackgroundColor = Calendar.CalendarSettings.LineColor.CGColor;

            Layer.AddSublayer(border);
            Layer.AddSublayer(bottomBorder);
        }

        void UpdateDateLabel()
        {
            DateLabel.Text = Date.Day.ToString();

            // Current-month cells are enabled with alpha 0.3, so more of the highlight shows
            // through; other cells are disabled with alpha 0.7, so the DisabledColor image covers
            // more.
            if (IsCurrentMonth)
            {
                DateButton.Enabled = true;
                DateButton.Alpha = 0.3f;
            }
            else
            {
                DateButton.Enabled = false;
                DateButton.Alpha = 0.7f;
            }

            // Today's color wins over the event color: a today cell with an event keeps
            // todayColor, and a plain cell falls back to clear.
            if (IsToday)
                EventView.BackgroundColor = todayColor;
            else
                EventView.BackgroundColor = UIColor.Clear;

            if (Event != null)
            {
                NoteLabel.Text = Event.Text;

                if (IsToday == false) EventView.BackgroundColor = hasEventColor;
            }
            else
            {
                // Clears any note left from an earlier event.
                NoteLabel.Text = "";

                if (IsToday == false)
                    EventView.BackgroundColor = UIColor.Clear;
            }
        }

        /// <summary>
        /// Renders a cell-sized image filled with one color, used as a button background.
        /// </summary>
        UIImage ImageColor(UIColor color)
        {
            var rect = Bounds;
            // Opaque context with scale 0, which takes the device's main screen scale.
            UIGraphics.BeginImageContextWithOptions(new CGSize(rect.Width, Bounds.Height), true, 0);
            var context = UIGraphics.GetCurrentContext();
            context.SetFillColor(color.CGColor);
            context.FillRect(new CGRect(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height));
            var image = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();
            return image;
        }
    }
}
