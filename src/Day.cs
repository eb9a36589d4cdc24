/*
 * Holds one day's practice: its date, minutes and notes, with changes to Minutes and Notes
 * announced to bound views. setMinutes turns typed text into minutes through
 * parseHourMinuteString, and ToString formats the minutes back as hours and minutes.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace PracticeLog
{
    class Day : INotifyPropertyChanged
    {
        private int myMinutes;
        private string myNotes = "";
        private DateTime myDate;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Minutes
        {
            get { return myMinutes; }
            set
            {
                myMinutes = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Minutes"));
            }
        }

        public string Notes
        {
            get { return myNotes; }
            set
            {
                myNotes = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Notes"));
            }
        }

        /// <summary>
        /// Changing the date raises no notification.
        /// </summary>
        public DateTime Date {
            get { return myDate; }
            set { myDate = value; }
        }

        /// <summary>
        /// Accepts "45", "1:30" (90) or a sum such as "1:30+0:45" (135). Text that does not parse
        /// gives 0, because TryParse sets its output to 0 on failure. Only the first '+' splits the
        /// text.
        /// </summary>
        public void setMinutes ( String text )
        {
            int min = 0;
            // Contains with a char argument is the LINQ extension, hence the System.Linq import.
            if (text.Contains('+'))
                min = Day.parseHourMinuteString(text.Substring(0, text.IndexOf('+'))) +
                    Day.parseHourMinuteString(text.Substring(text.IndexOf('+') + 1));
            else if (text.Contains(':'))
                min = Day.parseHourMinuteString ( text);
            else
                Int32.TryParse(text, out min);
            this.Minutes = min;
        }
        public static int parseHourMinuteString(string text)
        {
            int hour=0, min=0;
            if ( text.Contains ( ':' ) )
            {
                Int32.TryParse ( text.Substring ( 0, text.IndexOf ( ':' ) ), out hour );
                Int32.TryParse(text.Substring(text.IndexOf(':') + 1), out min);
            }
            else
            {
                Int32.TryParse ( text, out min );
            }
            // Hours come before the colon and minutes after, so "2:05" gives 125. Minutes over 59
            // are added unchanged.
            return hour * 60 + min;
        }
        public override string ToString()
        {
            // 135 minutes gives "02:15".
            return String.Format("{0:D2}:{1:D2}", Minutes / 60, Minutes % 60);
        }
    }
}
