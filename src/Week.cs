/*
 * Groups seven consecutive days of one user, starting at a given date, and exposes them as one
 * string property per weekday plus a total. Reading a weekday property formats the Day, and
 * assigning one passes the text to that Day's setMinutes.
 */
using System;
using System.Linq;

namespace PracticeLog
{
    class Week
    {
        public Week(DateTime startDay, User user)
        {
            for (int d = 0; d < 7; d++)
            {
                // Each slot holds the Day returned by the user's getDayForDate, the same call
                // loadDays uses to fill a user's days.
                myDays[d] = user.getDayForDate(startDay);
                startDay = startDay.AddDays(1);
            }
        }
        /// <summary>
        /// The field initializer runs before the constructor body, so the array exists when the
        /// loop fills it.
        /// </summary>
        private Day[] myDays = new Day[7];

        public string Date { get { return myDays[0].Date.ToShortDateString(); } }

        /// <summary>
        /// Index 0 is labelled Monday, so the labels are right only when startDay is a Monday; the
        /// constructor does not check this.
        /// </summary>
        public string Monday { get { return myDays[0].ToString(); } set { myDays[0].setMinutes(value); } }
        public string Tuesday { get { return myDays[1].ToString(); } set { myDays[1].setMinutes(value); } }
        public string Wednesday { get { return myDays[2].ToString(); } set { myDays[2].setMinutes(value); } }
        public string Thursday { get { return myDays[3].ToString(); } set { myDays[3].setMinutes(value); } }
        public string Friday { get { return myDays[4].ToString(); } set { myDays[4].setMinutes(value); } }
        public string Saturday { get { return myDays[5].ToString(); } set { myDays[5].setMinutes(value); } }
        public string Sunday { get { return myDays[6].ToString(); } set { myDays[6].setMinutes(value); } }
        /// <summary>
        /// Shows minutes as hours:minutes, e.g. 135 gives 135/60 = 2 and 135%60 = 15, so "02:15".
        /// </summary>
        public string TotalTime { get { int tm = totalTime(); return String.Format("{0:D2}:{1:D2}", tm / 60, tm % 60); } }
        public int totalTime()
        {
            return myDays.Sum(d => d.Minutes);
        }
    }
}
