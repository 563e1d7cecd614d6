namespace Intersoft.Crosslight.UI.Core
{
    /// <summary>
    /// Says which members of a bound item give a calendar event's date and text; the item itself is the event's data.
    /// </summary>
    public class CalendarEventBindingDescription
    {
        public string DateMemberPath { get; set; }

        public string TextMemberPath { get; set; }
    }
}
