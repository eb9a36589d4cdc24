/*
 * Talks HTTP to the online service at Properties.Resources.WebHost. Values go up as form fields
 * and answers come back as plain text: an account's ID, or one line a day of date, minutes and
 * escaped notes separated by tabs. Dates cross the wire as yyyy-MM-dd whatever the culture. A
 * refusal comes back as an error status whose text says why.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace PracticeLog
{
    static class WebIF
    {
        private const string DateFormat = "yyyy-MM-dd";

        private static string post(string page, NameValueCollection values)
        {
            using (WebClient client = new WebClient())
                return Encoding.UTF8.GetString(client.UploadValues(Properties.Resources.WebHost + page, values));
        }

        /// <summary>
        /// The service's own reason for a refusal, or why it could not be reached.
        /// </summary>
        private static string reason(WebException e)
        {
            if (e.Response == null)
                return "Couldn't reach the online service: " + e.Message;
            using (StreamReader reader = new StreamReader(e.Response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The service's answer, or null once the user has been told why there is none.
        /// </summary>
        private static string askFor(string page, NameValueCollection values, string failure)
        {
            try
            {
                return post(page, values);
            }
            catch (WebException e)
            {
                MessageBox.Show(reason(e), failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Makes the account and returns its ID, or null.
        /// </summary>
        public static string addNewUser(string username, string password, string email)
        {
            return askFor("users", new NameValueCollection { { "username", username }, { "password", password }, { "email", email } },
                "Failed to create web user");
        }

        /// <summary>
        /// Returns the account's ID, or null.
        /// </summary>
        public static string loginUser(string username, string password)
        {
            return askFor("login", new NameValueCollection { { "username", username }, { "password", password } }, "Failed to log in");
        }

        /// <summary>
        /// Fills the user's days from the service. False when it can't be had, so that the caller
        /// loads the local copy instead.
        /// </summary>
        public static bool loadDays(User user)
        {
            string text;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    text = client.DownloadString(Properties.Resources.WebHost + "days?id=" + Uri.EscapeDataString(user.ID));
                }
            }
            catch (WebException)
            {
                return false;
            }
            foreach (string line in text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = line.Split('\t');
                Day day = user.getDayForDate(DateTime.ParseExact(fields[0], DateFormat, CultureInfo.InvariantCulture));
                day.Minutes = Int32.Parse(fields[1]);
                day.Notes = Uri.UnescapeDataString(fields[2]);
            }
            return true;
        }

        public static void saveDay(Day day, User user)
        {
            try
            {
                post("day", new NameValueCollection { { "id", user.ID }, { "date", day.Date.ToString(DateFormat, CultureInfo.InvariantCulture) },
                    { "minutes", day.Minutes.ToString() }, { "notes", day.Notes } });
            }
            catch (WebException)
            {
                // The local copy, which LocalDB.saveDay writes next, still holds the day.
            }
        }
    }
}
