/*
 * Tests the practice log against real SQLite files, with no online service involved. xUnit makes a
 * new instance for each test, so each test gets its own temp file name, which Dispose deletes.
 * newLog creates, opens and fills a log. reopen then reads it back through a fresh LocalDB, so
 * every value checked after a reload comes from the file and not from the writer's memory. The
 * TopLevel tests call openLog and setUser directly, so the form is never shown and its Shown
 * handler's dialogs never run.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// The forms and the one stand-in service on WebHost are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PracticeLog
{
    public class LogTests : IDisposable
    {
        private string myFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public void Dispose()
        {
            File.Delete(myFile);
        }

        /// <summary>
        /// A new practice log holding one user, opened in a LocalDB of its own.
        /// </summary>
        internal static LocalDB newLog(string file, string name, string id = null, bool web = false)
        {
            LocalDB db = new LocalDB();
            Assert.True(db.newDatabase(file));
            Assert.True(db.openDatabase(file));
            User user = new User();
            user.Name = name;
            // A local user with no ID given gets its name as ID.
            user.ID = id ?? name;
            user.isWeb = web;
            Assert.True(db.addNewUser(user));
            return db;
        }

        internal static LocalDB reopen(string file)
        {
            LocalDB db = new LocalDB();
            Assert.True(db.openDatabase(file));
            return db;
        }

        internal static DateTime monday(DateTime date)
        {
            // Same step back to Monday as User.initWeeks: Sunday (0) goes back (0+6)%7 = 6 days,
            // Monday (1) goes back 0, and Saturday (6) goes back 5.
            return date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        }

        [Fact]
        public void NewLogHoldsAddedUsersAndMissingOrBrokenFileIsNotOpened()
        {
            // The temp file does not exist yet, so opening it must fail rather than create it.
            Assert.False(new LocalDB().openDatabase(myFile));
            newLog(myFile, "player1");
            LocalDB db = reopen(myFile);
            Assert.True(db.userExists("player1"));
            Assert.False(db.userExists("player2"));
            Assert.Null(db.loadUser("player2"));

            // A log that lacks a table throws, and leaves the log closed for its next use.
            User user = db.loadUser("player1");
            using (SQLiteConnection c = new SQLiteConnection("Data Source=" + myFile))
            {
                c.Open();
                // With Day renamed, loading a user throws, but the User table is still there, so
                // adding a user must still work afterwards.
                new SQLiteCommand("ALTER TABLE Day RENAME TO Days", c).ExecuteNonQuery();
                Assert.Throws<SQLiteException>(() => db.loadUser("player1"));
                Assert.True(db.addNewUser(new User { Name = "player2", ID = "player2" }));
                // Restoring Day and renaming User away makes opening itself throw.
                new SQLiteCommand("ALTER TABLE Days RENAME TO Day; ALTER TABLE User RENAME TO Users", c).ExecuteNonQuery();
            }
            Assert.Throws<SQLiteException>(() => db.openDatabase(myFile));
            // The test ends with a save against the altered log; an exception there would fail the
            // test.
            user.getDayForDate(DateTime.Today).Minutes = 30;
            db.saveDay(user.getDayForDate(DateTime.Today), user);
        }

        [Fact]
        public void SavedDaysComeBackInWeeksFromTheEarliestDaysWeek()
        {
            LocalDB db = newLog(myFile, "player1");
            User user = db.loadUser("player1");
            DateTime early = DateTime.Today.AddDays(-20);
            Day day = user.getDayForDate(early);
            // 1:30 is 90 minutes plus 0:45 is 45, which gives 135; the tab in the notes checks
            // that it survives the round trip.
            day.setMinutes("1:30+0:45");
            day.Notes = "scales, then\tarpeggios";
            db.saveDay(day, user);
            day = user.getDayForDate(early.AddDays(1));
            day.setMinutes("45");
            db.saveDay(day, user);

            user = reopen(myFile).loadUser("player1");
            Assert.Equal(135, user.getDayForDate(early).Minutes);
            Assert.Equal("scales, then\tarpeggios", user.getDayForDate(early).Notes);
            Assert.Equal(monday(early).ToShortDateString(), user.Weeks[0].Date);
            Assert.Equal(monday(DateTime.Today).ToShortDateString(), user.Weeks.Last().Date);
            // Both saved days together: 135 + 45 = 180 minutes, which TotalTime writes as hours
            // and minutes.
            Assert.Equal(180, user.Weeks.Sum(w => w.totalTime()));
            Assert.Equal("03:00", user.Weeks.Single(w => w.totalTime() > 0).TotalTime);
        }

        [Fact]
        public void UserWithoutDaysGetsThisWeek()
        {
            User user = newLog(myFile, "player1").loadUser("player1");
            // With no days, initWeeks starts from today, so there is exactly one week.
            Assert.Equal(monday(DateTime.Today).ToShortDateString(), user.Weeks.Single().Date);
        }

        [Fact]
        public void TypedTimeTurnsIntoMinutes()
        {
            Day day = new Day();
            // The same Day is reused, so each setMinutes replaces the previous value: "2:05+10" is
            // 125 + 10 = 135, and text that doesn't parse gives 0.
            string[] typed = { "45", "1:30", "1:30+0:45", "2:05+10", "abc" };
            int[] minutes = { 45, 90, 135, 135, 0 };
            for (int i = 0; i < typed.Length; i++)
            {
                day.setMinutes(typed[i]);
                Assert.Equal(minutes[i], day.Minutes);
            }
            Assert.Equal("02:15", new Day { Minutes = 135 }.ToString());
        }

        [Fact]
        public void GridEditIsSavedAndComesBackOnReload()
        {
            LocalDB db = newLog(myFile, "player1");
            using (TopLevel top = new TopLevel())
            {
                Assert.True(top.openLog(myFile));
                User user = db.loadUser("player1");
                top.setUser(user);
                // What the grid's binding does with a typed cell.
                user.Weeks.Last().Monday = "1:30+0:45";
                Assert.Equal("02:15", user.Weeks.Last().TotalTime);
            }
            // The value reaching the file shows that the setter's change went through the Day's
            // change event to saveDay.
            User back = reopen(myFile).loadUser("player1");
            Assert.Equal(135, back.getDayForDate(monday(DateTime.Today)).Minutes);
            Assert.Equal("02:15", back.Weeks.Last().TotalTime);
        }

        [Fact]
        public void TimerMinutesGoToTodayAndNotesToTheSelectedDay()
        {
            LocalDB db = newLog(myFile, "player1");
            // Index of the weekday after today, wrapping within the week: on Wednesday (2+1)%7 = 3
            // is Thursday, and on Sunday (6+1)%7 = 0 is Monday, so it is never today.
            int other = ((DateTime.Today - monday(DateTime.Today)).Days + 1) % 7;
            using (TopLevel top = new TopLevel())
            {
                Assert.True(top.openLog(myFile));
                top.setUser(db.loadUser("player1"));
                // Two timer runs add up: 20 + 25 = 45 minutes.
                top.addToToday(20);
                top.addToToday(25);
                // The notes box shows today's notes at first.
                Control notes = top.Controls.Find("mNotesText", true)[0];
                notes.Text = "long tones";
                // Selecting another day's cell shows that day's notes instead.
                DataGridView grid = (DataGridView)top.Controls.Find("mWeekGrid", true)[0];
                // Row 0 is the current week because the user had no days when loaded, and column 1
                // is Monday.
                grid.CurrentCell = grid[1 + other, 0];
                Assert.Equal("", notes.Text);
                notes.Text = "sight reading";
            }
            User back = reopen(myFile).loadUser("player1");
            Assert.Equal(45, back.getDayForDate(DateTime.Today).Minutes);
            Assert.Equal("long tones", back.getDayForDate(DateTime.Today).Notes);
            Assert.Equal("sight reading", back.getDayForDate(monday(DateTime.Today).AddDays(other)).Notes);
        }

        [Fact]
        public void CountdownGivesTheMinutesPractised()
        {
            using (TimerDlg dlg = new TimerDlg(30))
            {
                // For a countdown, Minutes is what is left: 30 − 12.25 = 17.75 practised, which
                // rounds to 18.
                dlg.Minutes = 12.25;
                Assert.Equal(18, dlg.elapsedTime());
            }
            using (TimerDlg dlg = new TimerDlg())
            {
                // For the stopwatch, Minutes is the time run: 17.75 also gives 18.
                dlg.Minutes = 17.75;
                Assert.Equal(18, dlg.elapsedTime());
            }
        }
    }
}
