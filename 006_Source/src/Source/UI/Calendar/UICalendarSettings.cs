using UIKit;

namespace Intersoft.Crosslight.UI.iOS
{
       /// <summary>
       /// Appearance values for the calendar. CalendarCell reads these once while initializing,
       /// turning colors into button images and border layers and copying HasEventColor and
       /// TodayColor. Changing a value afterwards does not affect cells that already exist.
       /// </summary>
       public class UICalendarSettings
    {
        UIColor backgroundColor;
        /// <summary>
        /// May be null. CalendarCell then leaves its labels' default font in place.
        /// </summary>
        UIFont calendarFont;
        UITextAlignment dateAlignment;
        float dateHeaderHeight;
        UIColor dateColor;
        /// <summary>
        /// Drawn as the button background for days outside the current month. It must not be null,
        /// since CalendarCell reads its CGColor.
        /// </summary>
        UIColor disabledColor;
        /// <summary>
        /// Fills the cell behind the labels on event days that are not today.
        /// </summary>
        UIColor hasEventColor;
        UIColor headerColor;
        UIFont headerFont;
        /// <summary>
        /// Must not be null, since CalendarCell reads its CGColor to draw the right and bottom cell
        /// borders.
        /// </summary>
        UIColor lineColor;
        /// <summary>
        /// Background image for enabled days, drawn under the button's 0.3 alpha. It must not be
        /// null.
        /// </summary>
        UIColor normalColor;
        /// <summary>
        /// Applied to the Highlighted state, so it shows only while a day is being pressed. It must
        /// not be null.
        /// </summary>
        UIColor selectedColor;
        /// <summary>
        /// Overrides HasEventColor when a day is both today and has an event.
        /// </summary>
        UIColor todayColor;

        /// <summary>
        /// Gets or sets the <see cref="UIColor"/> used for
        /// background of the calendar.
        /// </summary>
        /// <value>The color of the background.</value>
        public UIColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the font used to display the calendar days and
        /// notes inside the calendar.
        /// </summary>
        /// <value>The calendar font.</value>
        public UIFont CalendarFont
        {
            get
            {
                return calendarFont;
            }
            set
            {
                calendarFont = value;
            }
        }

        /// <summary>
        /// Gets or sets <see cref="UITextAlignment"/> used to place
        /// the numbers in the calendar cells.
        /// </summary>
        /// <value>The date alignment.</value>
        public UITextAlignment DateAlignment
        {
            get
            {
                return dateAlignment;
            }
            set
            {
                dateAlignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the height used for the date header of the calendar.
        /// </summary>
        /// <value>The height of the date header.</value>
        public float DateHeaderHeight
        {
            get
            {
                return dateHeaderHeight;
            }
            set
            {
                dateHeaderHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the color used to display the calendar day numbers.
        /// </summary>
        /// <value>The color of the date.</value>
        public UIColor DateColor
        {
            get
            {
                return dateColor;
            }
            set
            {
                dateColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="UIColor"/> used to tint a disabled button.
        /// </summary>
        /// <value>The color of the disabled.</value>
        public UIColor DisabledColor
        {
            get
            {
                return disabledColor;
            }
            set
            {
                disabledColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="UIColor"/> used to tint a button that has an event.
        /// </summary>
        /// <value>The color of the has event.</value>
        public UIColor HasEventColor
        {
            get
            {
                return hasEventColor;
            }
            set
            {
                hasEventColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color used to display the text of calendar header.
        /// </summary>
        /// <value>The color of the header.</value>
        public UIColor HeaderColor
        {
            get
            {
                return headerColor;
            }
            set
            {
                headerColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the font used to display the text of calendar header.
        /// </summary>
        /// <value>The header font.</value>
        public UIFont HeaderFont
        {
            get
            {
                return headerFont;
            }
            set
            {
                headerFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="UIColor"/> used to display the calendar cell lines.
        /// </summary>
        /// <value>The color of the line.</value>
        public UIColor LineColor
        {
            get
            {
                return lineColor;
            }
            set
            {
                lineColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="UIColor"/> used to tint a normal button.
        /// </summary>
        /// <value>The color of the normal.</value>
        public UIColor NormalColor
        {
            get
            {
                return normalColor;
            }
            set
            {
                normalColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="UIColor"/> used to tint a selected button.
        /// </summary>
        /// <value>The color of the selected.</value>
        public UIColor SelectedColor
        {
            get
            {
                return selectedColor;
            }
            set
            {
                selectedColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the <see cref="UIColor"/> used to tint today's button.
        /// </summary>
        /// <value>The color of the today.</value>
        public UIColor TodayColor
        {
            get
            {
                return todayColor;
            }
            set
            {
                todayColor = value;
            }
        }

        public UICalendarSettings()
        {
            BackgroundColor = UIColor.White;
            // UIFont.FromName yields null when the name does not resolve. CalendarCell checks
            // CalendarFont for null before applying it.
            CalendarFont = UIFont.FromName("Helvetica", 17f);
            DateAlignment = UITextAlignment.Right;
            DateHeaderHeight = 50;
            DateColor = UIColor.Black.ColorWithAlpha(0.8f);
            DisabledColor = UIColor.White;
            // The 0.5 alpha keeps the event fill translucent.
            HasEventColor = UIColor.Blue.ColorWithAlpha(0.5f);
            HeaderColor = UIColor.DarkGray;
            // FromName yields null for a name that does not resolve, which would leave HeaderFont
            // null.
            HeaderFont = UIFont.FromName(".HelveticaNeueInterface-Light", 28f);
            LineColor = UIColor.LightGray.ColorWithAlpha(0.5f);
            NormalColor = UIColor.White;
            SelectedColor = UIColor.FromRGB(0, 162, 255);
            // The same RGB as SelectedColor at 0.8 alpha, so today reads as a slightly lighter
            // version of the pressed color.
            TodayColor = UIColor.FromRGB(0, 162, 255).ColorWithAlpha(0.8f);
        }
    }
}
