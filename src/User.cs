/*
 * One user of the practice log: name, ID and whether the online service also keeps the user's
 * days. Days holds the user's days keyed by date; Weeks holds them as Week rows, from the Monday
 * of the earliest day's week through the current week, for the main window's grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PracticeLog
{
    class User
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public bool isWeb { get; set; }

        private Dictionary<DateTime, Day> myDays = new Dictionary<DateTime, Day>();
        public Dictionary<DateTime, Day> Days { get { return myDays; } }

        private BindingList<Week> myWeeks = new BindingList<Week>();
        public BindingList<Week> Weeks { get { return myWeeks; } }

        public Day getDayForDate(DateTime date)
        {
            Day day;
            if (!myDays.TryGetValue(date.Date, out day))
            {
                day = new Day();
                day.Date = date.Date;
                myDays.Add(date.Date, day);
            }
            return day;
        }

        public void initWeeks()
        {
            DateTime first = myDays.Count > 0 ? myDays.Keys.Min() : DateTime.Today;
            // Days run Monday to Sunday, so Sunday goes back six days.
            DateTime monday = first.AddDays(-(((int)first.DayOfWeek + 6) % 7));
            myWeeks.Clear();
            for (; monday <= DateTime.Today; monday = monday.AddDays(7))
                myWeeks.Add(new Week(monday, this));
        }
    }
}
