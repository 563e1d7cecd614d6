using System;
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
            AddSupportedProperty(Core.CalendarProperties.CalendarEventBindingDescriptionProperty);
            AddSupportedProperty(Core.CalendarProperties.CalendarEventsProperty);
            AddSupportedProperty(Core.CalendarProperties.DisplayDateProperty);
            AddSupportedProperty(Core.CalendarProperties.SelectDayCommandProperty);
            AddSupportedProperty(Core.CalendarProperties.ViewEndDateProperty);
            AddSupportedProperty(Core.CalendarProperties.ViewStartDateProperty);
        }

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
                command.CanExecute(calendarView.GetPropertyValue(BindableProperties.CommandParameterProperty));
        }
    }
}
