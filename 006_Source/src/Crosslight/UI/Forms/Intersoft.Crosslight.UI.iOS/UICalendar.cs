/*
 * Draws a month calendar into the owning view controller's view, not into this view. It shows a
 * header with previous and next buttons and a month label, a row of weekday names, and a fixed 6
 * by 7 grid of CalendarCell. InitializeCalendarView must run first. It builds the header and then
 * the content, because the content sizes itself from the header's frame, and then it fills the
 * cells. Changing DisplayDate or Events calls UpdateCalendar, which relabels the header and
 * recomputes each cell's date, event, current-month and today flags, but only once Cells exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight.UI.Core;
using CalendarProperties = Intersoft.Crosslight.UI.Core.CalendarProperties;

namespace Intersoft.Crosslight.UI.iOS
{
    public class UICalendar : UIView
    {
        UIViewController viewController;
        UIView headerView;
        UIView contentView;
        UIButton previousButton;
        UILabel headerLabel;
        UIButton nextButton;

        private UICalendarSettings _calendarSettings = new UICalendarSettings();
        private CalendarEventBindingDescription _bindingDescription;
        private DateTime _displayDate;
        private IEnumerable<CalendarEvent> _events;
        private CalendarCell[,] _cells;
        private DayOfWeek _firstDayOfWeek = DayOfWeek.Sunday;
        private ICommand _selectDayCommand;

        public UICalendarSettings CalendarSettings
        {
            get { return _calendarSettings; }
            private set { _calendarSettings = value; }
        }

        /// <summary>
        /// The description is read from the bindable property only while the cached field is null.
        /// Once a non-null value is cached, later changes to the property are not picked up.
        /// </summary>
        public CalendarEventBindingDescription BindingDescription
        {
            get
            {
                if (_bindingDescription == null)
                {
                    var description = this.GetPropertyValue<CalendarEventBindingDescription>(CalendarProperties.CalendarEventBindingDescriptionProperty);
                    if (description != null)
                        _bindingDescription = description;
                }
                return _bindingDescription;
            }
            set { _bindingDescription = value; }
        }

        public CalendarCell[,] Cells
        {
            get { return _cells; }
            set { _cells = value; }
        }

        public DateTime DisplayDate
        {
            get { return _displayDate; }
            set
            {
                // Setting the same date does nothing. A new date is written back to the bindable
                // property, so navigation from the arrow buttons reaches bound sources, and then
                // the grid is redrawn.
                if (_displayDate != value)
                {
                    _displayDate = value;
                    this.SetPropertyValue(CalendarProperties.DisplayDateProperty, _displayDate);
                    UpdateCalendar();
                }
            }
        }

        public IEnumerable<CalendarEvent> Events
        {
            get { return _events; }
            set
            {
                // The comparison is by reference, so a list changed in place does not trigger a
                // redraw.
                if (_events != value)
                {
                    _events = value;
                    UpdateCalendar();
                }
            }
        }

        /// <summary>
        /// The weekday labels are built once from this value in GetContentView, while RenderCells
        /// reads it on every redraw, so a later change moves the dates but not the labels.
        /// </summary>
        public DayOfWeek FirstDayOfWeek
        {
            get { return _firstDayOfWeek; }
            set { _firstDayOfWeek = value; }
        }

        public ICommand SelectDayCommand
        {
            get { return _selectDayCommand; }
            set { _selectDayCommand = value; }
        }

        public UICalendar (UIViewController viewController)
        {
            this.viewController = viewController;
        }

        /// <summary>
        /// Removes the handlers added to the arrow buttons in GetInitialHeaderView.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (previousButton != null)
                this.previousButton.TouchUpInside -= GotoPreviousMonth;

            if (nextButton != null)
                this.nextButton.TouchUpInside -= GotoNextMonth;

            base.Dispose(disposing);
        }

        UIView GetContentView()
        { 
            // Builds seven consecutive days starting at FirstDayOfWeek and wraps from Saturday to
            // Sunday. For example, Monday gives Monday through Sunday.
            var firstdayFromMondaySunday = FirstDayOfWeek;
            // Weekday names come from the culture of the first preferred language, while the month
            // header uses the current culture.
            var userLanguage = NSLocale.PreferredLanguages[0].ToString();
            var ci = new CultureInfo(userLanguage);
            var resultDayOfWeek = new DayOfWeek[7];

            for (int i = 0; i < 7; i++)
            {
                if (i != 0 && firstdayFromMondaySunday == DayOfWeek.Saturday)
                {
                    firstdayFromMondaySunday = DayOfWeek.Sunday;
                }
                else if (i != 0)
                { 
                    firstdayFromMondaySunday = (DayOfWeek)(((int)firstdayFromMondaySunday) + 1);
                }
                resultDayOfWeek[i] = firstdayFromMondaySunday;
            }
           
            // The content sits below the header, and its height leaves out the header and the
            // navigation bar. This needs headerView to exist already and the controller to have a
            // NavigationController.
            var view = new UIView(new CGRect(0, headerView.Frame.Bottom, viewController.View.Frame.Width, viewController.View.Frame.Height - headerView.Frame.Height - viewController.NavigationController.NavigationBar.Frame.Bottom));

            var dayLabels = new UILabel[7];
            for (int x = 0; x <= 6; x++)
            {
                dayLabels[x] = new UILabel(new CGRect(view.Frame.Width / 7 * x, 0, view.Frame.Width / 8, CalendarSettings.DateHeaderHeight))
                {
                    TextAlignment = CalendarSettings.DateAlignment,
                    Text = ci.DateTimeFormat.GetDayName(resultDayOfWeek[x]),
                    Font = CalendarSettings.CalendarFont,
                    TextColor = CalendarSettings.DateColor
                };
            }

            foreach (var label in dayLabels)
            {
                view.AddSubview(label);
            }

            // Each of the six rows gets an equal share of the height under the day labels, rounded
            // down. For example, 500 minus 30 gives 470, and 470 / 6 = 78.33, which becomes 78.
            nfloat recommendedHeight = GetPixelPerfectPosition((view.Frame.Height - dayLabels[0].Frame.Height) / 6);

            //-- create cells
            var cells = new CalendarCell[6, 7];
            for (int x = 0; x < 6; x++)
            { 
                for (int y = 0; y < 7; y++)
                {
                    if (x == 0)
                    {
                        // The first row starts under the day labels, and each later row starts at
                        // the bottom of the cell above it in the same column.
                        cells[x, y] = new CalendarCell()
                        {
                            Frame = new CGRect(view.Bounds.Left + (Convert.ToInt32((view.Frame.Width / 7)) * y), dayLabels[0].Frame.Height, GetPixelPerfectPosition(view.Frame.Width / 7), recommendedHeight)
                        };
                    }
                    else
                    {
                        cells[x, y] = new CalendarCell()
                        {
                            Frame = new CGRect(view.Bounds.Left + (Convert.ToInt32((view.Frame.Width / 7)) * y), cells[x - 1, y].Frame.Bottom, GetPixelPerfectPosition(view.Frame.Width / 7), recommendedHeight)
                        };
                    }

                    // Each cell gets its back-reference to this calendar before its button is
                    // created.
                    cells[x, y].Calendar = this;
                    cells[x, y].InitializeButton();
                }
            }

            Cells = cells;

            for (int rowIndex = 0; rowIndex < 6; rowIndex++)
            {
                for (var columnIndex = 0; columnIndex < 7; columnIndex++)
                {
                    view.AddSubview(cells[rowIndex, columnIndex]);
                }
            }
            return view;
        }

        /// <summary>
        /// Rounds down to a whole point so frames do not land on fractional positions.
        /// </summary>
        nfloat GetPixelPerfectPosition(nfloat value)
        {
            return (nfloat)Convert.ToSingle(System.Math.Floor(Convert.ToDouble(value)));
        }

        UIView GetInitialHeaderView()
        {
            // The label is as wide as the widest month name with the year, and the two buttons
            // split the extra 400 points: (width + 400 − width) / 2 = 200 each.
            if (DateTimeFormatInfo.CurrentInfo != null)
            {
                var monthNames = DateTimeFormatInfo.CurrentInfo.MonthNames;
                nfloat width = 0;
                nfloat height = 0;
                foreach (var month in monthNames)
                {
                    var textString = string.Format("{0} {1}", month, DisplayDate.Year);
                    var s = new NSString(textString);
                    var attribute = new UIStringAttributes() { Font = this.CalendarSettings.HeaderFont };
                    var size = s.GetSizeUsingAttributes(attribute);
                    if (size.Width > width) { width = size.Width; height = size.Height; }
                }
                headerView = new UIView(new CGRect(0, 4, viewController.View.Bounds.Width, height + 4));
                var headerPlaceholderView = new UIView();
                headerPlaceholderView.Frame = new CGRect(0, 0, width + 400, height);
                var frameWidth = headerPlaceholderView.Frame.Width;
                var buttonWidth = (frameWidth - width) / 2;
                previousButton = new UIButton(new CGRect(headerPlaceholderView.Bounds.Left, headerView.Bounds.Top, buttonWidth, height));
                previousButton.SetImage(new UIImage("arrow_left.png"), UIControlState.Normal);
                previousButton.TouchUpInside += GotoPreviousMonth;
                headerLabel = new UILabel(new CGRect(previousButton.Frame.Right + 1, headerView.Bounds.Top, width, height));
                headerLabel.TextAlignment = UITextAlignment.Center;
                headerLabel.TextColor = this.CalendarSettings.HeaderColor;
                headerLabel.Font = this.CalendarSettings.HeaderFont;
                nextButton = new UIButton(new CGRect(headerLabel.Frame.Right + 1, headerView.Bounds.Top, buttonWidth, height));
                nextButton.SetImage(new UIImage("arrow_right.png"), UIControlState.Normal);
                nextButton.TouchUpInside += GotoNextMonth;
                // Centres the button and label group inside the header strip.
                headerPlaceholderView.Center = headerView.Center;
                headerPlaceholderView.AddSubviews(previousButton, headerLabel, nextButton);
                headerView.AddSubviews(headerPlaceholderView);
            }
            return headerView;
        }

        public void InitializeCalendarView()
        {
            var calendarView = new UIView(new CGRect(0, viewController.NavigationController.NavigationBar.Frame.Bottom, viewController.View.Frame.Width, viewController.View.Frame.Height));
            calendarView.BackgroundColor = CalendarSettings.BackgroundColor;
            calendarView.AddSubview(GetInitialHeaderView());
            calendarView.AddSubview(GetContentView());

            this.viewController.View.AddSubview(calendarView);
            // Cells exists by now, so this fills the grid for the current DisplayDate.
            this.UpdateCalendar();
        }

        void GotoNextMonth(object sender, EventArgs e)
        {
            // Goes through the DisplayDate setter, so the binding is updated and the grid redrawn.
            this.DisplayDate = this.DisplayDate.AddMonths(1);
        }
        void GotoPreviousMonth(object sender, EventArgs e)
        {
            this.DisplayDate = this.DisplayDate.AddMonths(-1);
        }

        private void RenderCells()
        {
            // Steps back from the first of the month to the nearest earlier FirstDayOfWeek. For
            // example, a month starting on Wednesday (3) with Monday (1) first goes back 2 days.
            // With Monday first and a month starting on Sunday, day is −1, so it goes back 7 − 1 =
            // 6 days.
            var firstDateOfMonth = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);

            var firstDayOfWeek = firstDateOfMonth.DayOfWeek;
            var displayDate = firstDateOfMonth;
            int day = (int)firstDayOfWeek;

            day = day - (int)FirstDayOfWeek;
            if (day >= 0)
            {
                for (var i = 0; i < day; i++)
                {
                    displayDate = displayDate.AddDays(-1d);
                }
            }
            else
            {
                for (var i = 0; i < 7 + day; i++)
                {
                    displayDate = displayDate.AddDays(-1d);
                }
            }

            for (var row = 0; row < 6; row++)
            {
                for (var column = 0; column < 7; column++)
                {
                    if (row == 0 && column == 0)
                    {
                        Cells[row, column].Date = displayDate;
                    }
                    else
                    {
                        // (row * 6) + column + row equals row * 7 + column, so the grid shows 42
                        // consecutive days from the top-left date.
                        Cells[row, column].Date = displayDate.AddDays((row * 6) + column + row);
                    }

                    // Cleared first so a cell keeps no stale event. When several events match, the
                    // last one wins. DateTime equality includes the time, so only events dated
                    // exactly at midnight match a cell.
                    Cells[row, column].Event = null;

                    if (Events != null)
                    {
                        foreach (var calendarEvent in Events.Where(calendarEvent => calendarEvent.Date == this.Cells[row, column].Date))
                        {
                            Cells[row, column].Event = calendarEvent;
                        }
                    }

                    if (Cells[row, column].Date.Month != DisplayDate.Month)
                    {
                        Cells[row, column].IsCurrentMonth = false;
                    }
                    else
                    {
                        Cells[row, column].IsCurrentMonth = true;
                    }

                    // Compared with today's date at midnight, matching how cell dates are built.
                    if (Cells[row, column].Date == DateTime.Now.Date)
                    {
                        Cells[row, column].IsToday = true;
                    }
                    else
                    {
                        Cells[row, column].IsToday = false;
                    }
                }
            }
        }

        private void UpdateCalendar()
        {
            // Does nothing until InitializeCalendarView has built the grid. After that, the header
            // shows the current culture's month name with the year.
            if (Cells != null)
            {
                this.headerLabel.Text = string.Format("{0} {1}", this.DisplayDate.ToString("MMMM"), this.DisplayDate.Year);
                this.RenderCells();
            }
        }
    }
}
