/*
 * Each property a calendar view exposes is declared once, registered by name and value type: the
 * events, the description of which members of each event give its date and text, the displayed
 * date, the first and last dates of the visible range, and the command run when a day is selected.
 */
using System;
using System.Collections;
using System.Windows.Input;

namespace Intersoft.Crosslight.UI.Core
{
    /// <summary>
    /// The bindable properties of a calendar view.
    /// </summary>
    public static class CalendarProperties
    {
        /// <summary>
        /// The member paths in this value are read from the items bound to CalendarEvents.
        /// </summary>
        public static readonly BindableProperty CalendarEventBindingDescriptionProperty = BindableProperty.Register("CalendarEventBindingDescription", typeof(CalendarEventBindingDescription));

        public static readonly BindableProperty CalendarEventsProperty = BindableProperty.Register("CalendarEvents", typeof(IEnumerable));

        public static readonly BindableProperty DisplayDateProperty = BindableProperty.Register("DisplayDate", typeof(DateTime));

        public static readonly BindableProperty SelectDayCommandProperty = BindableProperty.Register("SelectDayCommand", typeof(ICommand));

        public static readonly BindableProperty ViewEndDateProperty = BindableProperty.Register("ViewEndDate", typeof(DateTime));

        public static readonly BindableProperty ViewStartDateProperty = BindableProperty.Register("ViewStartDate", typeof(DateTime));
    }
}
