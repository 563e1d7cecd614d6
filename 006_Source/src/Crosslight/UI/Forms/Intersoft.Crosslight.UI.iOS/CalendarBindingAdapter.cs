/*
 * Connects a UICalendar to bound properties. SetValue pushes the display date, the event list and
 * the day-selection command into the view, then hands every value on to the base adapter. Bound
 * items become CalendarEvent objects through GetEvents. The command's CanExecuteChanged goes
 * through CommandManager, which maps the command back to each calendar registered for it, so that
 * calendar's user interaction can be switched on or off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.UI.iOS
{
    public class CalendarBindingAdapter : BindingAdapterBase<UICalendar>
    {
        public CalendarBindingAdapter()
        {
            // Registers six calendar properties. SetValue has its own handling for three of them;
            // the rest reach only base.SetValue.
            AddSupportedProperty(Core.CalendarProperties.CalendarEventBindingDescriptionProperty);
            AddSupportedProperty(Core.CalendarProperties.CalendarEventsProperty);
            AddSupportedProperty(Core.CalendarProperties.DisplayDateProperty);
            AddSupportedProperty(Core.CalendarProperties.SelectDayCommandProperty);
            AddSupportedProperty(Core.CalendarProperties.ViewEndDateProperty);
            AddSupportedProperty(Core.CalendarProperties.ViewStartDateProperty);
        }

        /// <summary>
        /// One command may be shared by several calendars, so every view registered for it is
        /// refreshed.
        /// </summary>
        private void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            ICommand command = sender as ICommand;

            foreach (object targetObject in CommandManager.GetViews(command))
            {
                UICalendar calendarView = targetObject as UICalendar;

                if (calendarView != null)
                    OnSelectedDayCanExecuteChanged(command, calendarView);
            }
        }

        private void OnSelectedDayCanExecuteChanged(ICommand command, UICalendar calendarView)
        {
            if (calendarView != null)
                calendarView.UserInteractionEnabled = command.CanExecute(calendarView.GetPropertyValue(BindableProperties.CommandParameterProperty));
        }

        public override void SetValue(UICalendar view, BindableProperty property, object value)
        {
            if (property == Core.CalendarProperties.DisplayDateProperty)
            {
                // A value that is not a DateTime, null included, leaves the display date
                // unchanged, though the base adapter still receives it.
                if (value is DateTime)
                    view.DisplayDate = (DateTime)value;
            }
            else if (property == Core.CalendarProperties.CalendarEventsProperty)
            {
                view.Events = GetEvents(view, value as IEnumerable);
            }
            else if (property == Core.CalendarProperties.SelectDayCommandProperty)
            {
                // The previous command is unhooked and unregistered first, so its
                // CanExecuteChanged no longer toggles this view.
                ICommand command = view.SelectDayCommand;

                if (command != null)
                {
                    command.CanExecuteChanged -= OnCommandCanExecuteChanged;
                    CommandManager.UnregisterCommand(command, view);
                }

                view.SelectDayCommand = command = value as ICommand;

                if (command != null)
                {
                    command.CanExecuteChanged += OnCommandCanExecuteChanged;
                    CommandManager.RegisterCommand(command, view);
                    // Applies the current CanExecute state right away instead of waiting for the
                    // first change event.
                    OnSelectedDayCanExecuteChanged(command, view);
                }
            }

            base.SetValue(view, property, value);
        }

        // The bound items become calendar events: as they are, or through the calendar's binding description, whose
        // members give each event's date and text while the item itself is the event's data.
        private static IEnumerable<CalendarEvent> GetEvents(UICalendar view, IEnumerable items)
        {
            // A null source gives null Events, which RenderCells treats as no events.
            if (items == null)
                return null;

            var description = view.BindingDescription;

            // With no description, only items that already are CalendarEvent are kept, and all
            // other items are dropped.
            if (description == null)
                return items.OfType<CalendarEvent>().ToList();

            return items.Cast<object>().Select(item => new CalendarEvent()
            {
                Date = item.GetPropertyPathValue<DateTime>(description.DateMemberPath),
                Text = Convert.ToString(item.GetPropertyPathValue(description.TextMemberPath)),
                AdditionalData = item
            }).ToList();
        }
    }
}
