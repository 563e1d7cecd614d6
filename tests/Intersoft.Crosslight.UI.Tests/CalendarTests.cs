/*
 * Binds an iOS calendar control to a view model holding one appointment and a display date of 15
 * February 2024, then checks the month grid, header paging, day taps and command enablement. Each
 * test launches the test app and shows the agenda view model, which yields the agenda controller
 * with its ImportBinding provider applied. The grid is read as 6 rows by 7 columns of cells
 * indexed [row, column].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using Intersoft.Crosslight.Input;
using Intersoft.Crosslight.iOS;
using Intersoft.Crosslight.UI.Core;
using Intersoft.Crosslight.UI.iOS;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.UI.Tests
{
    public class Appointment
    {
        public DateTime Day { get; set; }
        public string Subject { get; set; }
    }

    public class AgendaViewModel : ViewModelBase
    {
        public AgendaViewModel()
        {
            // The one appointment falls on 14 February, the day before the bound Date, so exactly
            // one grid day has a note and the selected day has none.
            Appointments = new List<Appointment> { new Appointment { Day = new DateTime(2024, 2, 14), Subject = "Review" } };
            // The can-execute check reads CanSelect each time it is asked, so a test disables the
            // command by setting CanSelect and raising CanExecuteChanged.
            SelectDayCommand = new DelegateCommand(o => Selected.Add(o), o => CanSelect);
        }

        public DateTime Date { get; set; } = new DateTime(2024, 2, 15);
        public List<Appointment> Appointments { get; set; }
        public DelegateCommand SelectDayCommand { get; private set; }
        public List<object> Selected { get; } = new List<object>();
        public bool CanSelect { get; set; } = true;
    }

    [ImportBinding(typeof(AgendaBindingProvider))]
    public class AgendaViewController : UIViewController<AgendaViewModel>
    {
        public UICalendar Calendar { get; private set; }

        protected override void InitializeView()
        {
            base.InitializeView();

            // DisplayDate starts at today, but the binding to Date replaces it, which is why the
            // tests see February 2024.
            Calendar = new UICalendar(this) { DisplayDate = DateTime.Today };
            Calendar.InitializeCalendarView();
        }
    }

    public class AgendaBindingProvider : BindingProvider
    {
        public AgendaBindingProvider()
        {
            // The description object is passed with a trailing true, while the other three
            // bindings name view-model properties; it maps Day to a cell's date and Subject to its
            // note.
            AddBinding("Calendar", CalendarProperties.CalendarEventBindingDescriptionProperty, new CalendarEventBindingDescription { DateMemberPath = "Day", TextMemberPath = "Subject" }, true);
            AddBinding("Calendar", CalendarProperties.DisplayDateProperty, "Date");
            AddBinding("Calendar", CalendarProperties.CalendarEventsProperty, "Appointments");
            AddBinding("Calendar", CalendarProperties.SelectDayCommandProperty, "SelectDayCommand");
        }
    }

    public class CalendarTests
    {
        private static AgendaViewController ShowAgenda()
        {
            TestApp.Launch();
            return Assert.IsType<AgendaViewController>(TestApp.Show<AgendaViewModel>());
        }

        /// <summary>
        /// Depth-first search for the first UILabel whose text matches exactly, returning null when
        /// none does.
        /// </summary>
        private static UILabel Find(UIView view, string text)
        {
            return view is UILabel && ((UILabel)view).Text == text ? (UILabel)view : view.Subviews.Select(o => Find(o, text)).FirstOrDefault(o => o != null);
        }

        /// <summary>
        /// February 2024 starts on a Thursday, so row 0 begins on Sunday 28 January, [0,4] is 1
        /// February, and 42 cells end on 9 March. [2,3] is 28 January + 17 days = 14 February, the
        /// appointment day; [2,4] is 15 February with no event. Cells outside the month have
        /// disabled date buttons.
        /// </summary>
        [Fact]
        public void TheMonthGridShowsTheBoundDateAndEvents()
        {
            var calendar = ShowAgenda().Calendar;

            Assert.Equal(new DateTime(2024, 1, 28), calendar.Cells[0, 0].Date);
            Assert.Equal(new DateTime(2024, 3, 9), calendar.Cells[5, 6].Date);
            Assert.False(calendar.Cells[0, 0].IsCurrentMonth);
            Assert.False(calendar.Cells[0, 0].DateButton.Enabled);
            Assert.True(calendar.Cells[0, 4].IsCurrentMonth);
            Assert.Equal("Review", calendar.Cells[2, 3].NoteLabel.Text);
            Assert.Equal("", calendar.Cells[2, 4].NoteLabel.Text);
            Assert.Equal("14", calendar.Cells[2, 3].DateLabel.Text);
        }

        [Fact]
        public void TheHeaderButtonsStepTheMonths()
        {
            // The header label is found by its text and its sibling buttons are taken in subview
            // order: [1] moves a month forward, [0] a month back.
            var screen = ShowAgenda();
            var header = Find(screen.View, "February 2024");
            var buttons = header.Superview.Subviews.OfType<UIButton>().ToArray();

            buttons[1].SendActionForControlEvents(UIControlEvent.TouchUpInside);

            Assert.Equal("March 2024", header.Text);
            // March 2024 starts on a Friday, so the grid begins on Sunday 25 February and [2,3]
            // becomes 13 March, with no appointment. Two steps back reach January, which starts on
            // a Monday, so the grid starts on 31 December 2023.
            Assert.Equal(new DateTime(2024, 2, 25), screen.Calendar.Cells[0, 0].Date);
            Assert.Equal("", screen.Calendar.Cells[2, 3].NoteLabel.Text);

            buttons[0].SendActionForControlEvents(UIControlEvent.TouchUpInside);
            buttons[0].SendActionForControlEvents(UIControlEvent.TouchUpInside);

            Assert.Equal("January 2024", header.Text);
            Assert.Equal(new DateTime(2023, 12, 31), screen.Calendar.Cells[0, 0].Date);
        }

        [Fact]
        public void TappingADayRunsTheDayCommandWithItsEventsItem()
        {
            var screen = ShowAgenda();
            var viewModel = screen.ViewModel;

            // Each tap passes that day's events item to the command: the appointment for 14
            // February, and null for 15 February, which has none.
            screen.Calendar.Cells[2, 3].DateButton.SendActionForControlEvents(UIControlEvent.TouchUpInside);
            screen.Calendar.Cells[2, 4].DateButton.SendActionForControlEvents(UIControlEvent.TouchUpInside);

            Assert.Equal(new object[] { viewModel.Appointments[0], null }, viewModel.Selected);
        }

        [Fact]
        public void TheCalendarFollowsTheDayCommandsCanExecute()
        {
            var screen = ShowAgenda();
            Assert.True(screen.Calendar.UserInteractionEnabled);

            // Disabling the command turns off interaction on the whole calendar, and a tap sent
            // straight to a day button then adds nothing.
            screen.ViewModel.CanSelect = false;
            screen.ViewModel.SelectDayCommand.RaiseCanExecuteChanged();
            screen.Calendar.Cells[2, 3].DateButton.SendActionForControlEvents(UIControlEvent.TouchUpInside);

            Assert.False(screen.Calendar.UserInteractionEnabled);
            Assert.Empty(screen.ViewModel.Selected);
        }
    }
}
