using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PracticeLog
{
    /// <summary>
    /// Runs against the stand-in service from stubs/, started on WebHost for each test.
    /// </summary>
    public class WebTests : IDisposable
    {
        private WebService myService = new WebService();
        private string myFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private string myOtherFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public WebTests()
        {
            myService.start(Properties.Resources.WebHost);
        }

        public void Dispose()
        {
            myService.stop();
            File.Delete(myFile);
            File.Delete(myOtherFile);
        }

        /// <summary>
        /// Fills in the New User dialog and presses OK, as the user does.
        /// </summary>
        private static string okUserDialog(string type, string username, string password, string email = "")
        {
            using (NewUserDlg dlg = new NewUserDlg())
            {
                dlg.Show();
                ((RadioButton)dlg.Controls.Find(type, true)[0]).Checked = true;
                dlg.Controls.Find("mUsernameText", true)[0].Text = username;
                dlg.Controls.Find("mPasswordBox", true)[0].Text = password;
                dlg.Controls.Find("mEmailBox", true)[0].Text = email;
                ((Button)dlg.Controls.Find("mOkBtn", true)[0]).PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                Assert.True(dlg.WebSave);
                return dlg.UserID;
            }
        }

        [Fact]
        public void WebUserDaysReachAnotherLogThroughTheService()
        {
            string id = okUserDialog("mNewWebBtn", "webplayer", "pass1234", "me@example.org");
            Assert.NotNull(id);
            LocalDB db = LogTests.newLog(myFile, "webplayer", id, true);
            User user = db.loadUser("webplayer");
            Day day = user.getDayForDate(DateTime.Today.AddDays(-9));
            day.setMinutes("1:05");
            day.Notes = "Bach, bars 1-8\nslowly";
            db.saveDay(day, user);

            // Existing Web on another machine: the same account, and its days come down.
            Assert.Equal(id, okUserDialog("mOldWebBtn", "webplayer", "pass1234"));
            User other = LogTests.newLog(myOtherFile, "webplayer", id, true).loadUser("webplayer");
            Assert.Equal(65, other.getDayForDate(DateTime.Today.AddDays(-9)).Minutes);
            Assert.Equal("Bach, bars 1-8\nslowly", other.getDayForDate(DateTime.Today.AddDays(-9)).Notes);
            Assert.Equal(LogTests.monday(DateTime.Today.AddDays(-9)).ToShortDateString(), other.Weeks[0].Date);

            // They were kept in the local log, which serves when the service can't be reached.
            myService.stop();
            User offline = LogTests.reopen(myOtherFile).loadUser("webplayer");
            Assert.Equal(65, offline.getDayForDate(DateTime.Today.AddDays(-9)).Minutes);
            Assert.Equal("Bach, bars 1-8\nslowly", offline.getDayForDate(DateTime.Today.AddDays(-9)).Notes);
        }
    }
}
