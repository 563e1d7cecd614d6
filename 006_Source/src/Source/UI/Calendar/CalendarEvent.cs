/*
 * Holds the data for one calendar day entry: the note text a cell shows and a payload passed to
 * the day-selection command.
 */
using System;

namespace Intersoft.Crosslight.UI.iOS
{
       public class CalendarEvent
    {
        /// <summary>
        /// Passed as the command parameter when the cell is tapped.
        /// </summary>
        object additionalData;
        DateTime date;
        string text;

        public object AdditionalData
        {
            get { return additionalData; }
            set { additionalData = value; }
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }
    }
}
