/*
 * Keeps a SQLite practice-log file's user list in memory as a DataTable and reads and writes
 * per-day practice records for one user at a time. openDatabase has to succeed first, because it
 * creates the connection object and user table that addNewUser, loadUser and saveDay reuse; each
 * of those opens and closes that connection around its own work. newDatabase builds a fresh file
 * with Version, User and Day tables but leaves the current connection and user list untouched.
 * Changes to the user list are announced through PropertyChanged under the name "UserTable".
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace PracticeLog
{
    // Class to reference the SQLite database that contains:
    //   * User table: name, id, and is it backed by the web?
    //   * Day table: user_id, date, minutes, notes
    class LocalDB : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Created by openDatabase and held closed between calls; every later method opens it and
        /// closes it in a finally block.
        /// </summary>
        private SQLiteConnection myDBConnection;

        private DataTable myUserTable;
        public DataTable UserTable
        {
            get
            {
                return myUserTable;
            }
            private set {
                myUserTable = value;
                // Fires only when the property itself is assigned; code that writes myUserTable
                // directly or edits its rows has to raise the event itself.
                if ( PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UserTable"));
            }
        }

        public bool userExists(string username)
        {
            // Rows.Contains and Rows.Find search the table's primary key, so both expect the
            // loaded User table to be keyed on the username column.
            return UserTable.Rows.Contains(username);
        }

        // this returns false if the file we are asked to open doesn't exist.
        // This is handled elsewhere by prompting the user to create a new file.
        public bool openDatabase(string fileLocation)
        {
            // A missing file leaves myDBConnection and the user table as they were.
            if (!File.Exists(fileLocation)) return false;
            // Open the database and pull in the schema
            myDBConnection = new SQLiteConnection("Data Source=" + fileLocation);
            myDBConnection.Open();
            // The finally closes the connection even if the query throws; the exception still
            // reaches the caller.
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("select username, user_id, web from User", myDBConnection))
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    // A new table replaces any earlier one, so reopening a file discards users
                    // cached from the previous file.
                    myUserTable = new DataTable();
                    myUserTable.Load(reader);
                }
            }
            finally
            {
                myDBConnection.Close();
            }
            return true;
        }

        public bool newDatabase(string filename)
        {
            try
            {
                // File.Delete does not throw for a file that is not there, so this only fails when
                // an existing file cannot be removed, such as when it is locked or the path is
                // invalid.
                File.Delete(filename);
            }
            catch (Exception)
            {
                MessageBox.Show("Couldn't write to file: " + filename);
                return false;
            }
            // http://www.ehow.com/how_4480481_create-sqlite-database-using-c.html
            SQLiteConnectionStringBuilder s = new SQLiteConnectionStringBuilder();
            s.DataSource = filename;
            SQLiteConnection sqc = new SQLiteConnection(s.ConnectionString);
            try
            {
                // Opening a connection on a path with no file creates an empty SQLite database
                // there.
                sqc.Open();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Failed to Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(sqc);
                // The Version row and both tables are written in one transaction; an exception
                // jumps to the catch before COMMIT is reached.
                cmd.CommandText = "BEGIN TRANSACTION";
                cmd.ExecuteNonQuery();
                cmd.CommandText = " CREATE TABLE Version (Version text primary key)";
                cmd.ExecuteNonQuery();
                cmd.CommandText = " INSERT INTO Version (Version) values (1.0)";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "CREATE TABLE [User] ( [username] TEXT PRIMARY KEY NOT NULL, [user_id] TEXT NOT NULL, [web] BOOLEAN NOT NULL);";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "CREATE TABLE [Day] ( [user_id] TEXT  NOT NULL, [date] TEXT  NOT NULL, [minutes] INTEGER  NULL, [notes] TEXT  NULL);";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "COMMIT";
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException e)
            {
                MessageBox.Show("Couldn't create new database: " + filename + "\nError: " + e.Message, "Failed to Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // To use the new file, openDatabase still has to be called on it.
                sqc.Close();
            }
            return true;
        }
    
        public bool addNewUser(User user)
        {
            // Null means openDatabase has never succeeded.
            if (myDBConnection == null)
            {
                MessageBox.Show("Couldn't create new user because we haven't opened a practice log yet.", "Failed to create user", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            myDBConnection.Open();
            SQLiteCommand cmd = new SQLiteCommand(myDBConnection);
            try
            {
                // A username already in the file breaks the PRIMARY KEY, throws SQLiteException,
                // and returns false before the cached table is touched.
                cmd.CommandText = " INSERT INTO User (username, user_id, web) values (@name, @id, @web)";
                cmd.Parameters.AddWithValue("@name", user.Name);
                cmd.Parameters.AddWithValue("@id", user.ID);
                cmd.Parameters.AddWithValue("@web", user.isWeb);
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException e)
            {
                MessageBox.Show("Couldn't add new user: " + user.Name + " to database\nError: " + e.Message, "Failed to create user", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                myDBConnection.Close();
            }            
            // The in-memory row is added only after the insert succeeds, keeping the cached list
            // in step with the file.
            DataRow row = myUserTable.NewRow();
            row["username"] = user.Name;
            row["user_id"] = user.ID;
            row["web"] = user.isWeb;
            myUserTable.Rows.Add(row);

            // Adding a row does not go through the UserTable setter, so the change event is raised
            // here by hand.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UserTable"));

            return true;
        }

        public User loadUser(string username)
        {
            // Returns null for an unknown username.
            DataRow userRow = UserTable.Rows.Find(username);
            if (userRow == null) return null;

            User user = new User();
            user.Name = (string)userRow["username"];
            user.ID = (string)userRow["user_id"];
            user.isWeb = (bool)userRow["web"];

            // Days are loaded first so the user's Day objects already hold stored minutes and
            // notes when initWeeks runs.
            loadDays(user);

            user.initWeeks();
            return user;
        }

        private void loadDays(User user)
        {
            // Taken only for a web user whose remote load returns true; a local user or a failed
            // web load falls through to reading the local Day rows.
            if (user.isWeb && WebIF.loadDays(user))  // web user
            {
                    // yay, we have read the days from the web repository.  Lets cache them locally
                    myDBConnection.Open();
                    SQLiteCommand sc = new SQLiteCommand(myDBConnection);
                    try 
                    {
                        sc.CommandText = "BEGIN TRANSACTION";
                        sc.ExecuteNonQuery();
                        // The Day.user_id column holds user.Name, here and in saveDay, so rows are
                        // matched by username.
                        sc.CommandText = "delete from Day where user_id = @name";
                        sc.Parameters.AddWithValue("@name", user.Name);
                        sc.ExecuteNonQuery();
                        foreach (Day d in user.Days.Values)
                        {
                            sc.CommandText = "insert into Day (user_id, date, minutes, notes) values (@name, @date, " + d.Minutes + ", @notes)";
                            // Clearing drops the @name added for the delete; it is added again
                            // with @date and @notes for each insert.
                            sc.Parameters.Clear();
                            sc.Parameters.AddWithValue("@name", user.Name);
                            // The date is stored as short-date text in the current culture and
                            // read back with DateTime.Parse, so both steps rely on the same
                            // culture settings.
                            sc.Parameters.AddWithValue("@date", d.Date.ToShortDateString());
                            sc.Parameters.AddWithValue("@notes", d.Notes);
                            sc.ExecuteNonQuery();
                        }
                        sc.CommandText = "COMMIT";
                        sc.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        // A failure is only reported; the user keeps the days loaded from the web.
                        MessageBox.Show("Error inserting into database: " + e.Message);
                    }
                    finally
                    {
                        myDBConnection.Close();
                    }
            }
            else // local user, or the web load failed
            {
                myDBConnection.Open();
                DataTable dayTable = new DataTable();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("select date, minutes, notes from Day where user_id = @name", myDBConnection))
                    {
                        cmd.Parameters.AddWithValue("@name", user.Name);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                            dayTable.Load(reader);
                    }
                }
                finally
                {
                    myDBConnection.Close();
                }

                foreach (DataRow row in dayTable.Rows)
                {
                    DateTime date = DateTime.Parse(row.Field<string>("date"));
                    Day day = user.getDayForDate(date);
                    // SQLite INTEGER values are read as long and narrowed to int.
                    day.Minutes = (int)row.Field<long>("minutes");
                    day.Notes = row.Field<string>("notes");
                }
            }
        }

        public void saveDay(Day day, User user)
        {
            // The web save runs first and its outcome does not stop the local write.
            if (user.isWeb)
                WebIF.saveDay(day, user);

            myDBConnection.Open();
            SQLiteCommand sc = new SQLiteCommand(myDBConnection);
            try
            {
                // Deleting then inserting keeps at most one row per user and date; the insert
                // reuses the @name and @date parameters added here.
                sc.CommandText = "delete from Day where user_id = @name and date = @date";
                sc.Parameters.AddWithValue("@name", user.Name);
                sc.Parameters.AddWithValue("@date", day.Date.ToShortDateString());
                sc.ExecuteNonQuery();
                sc.CommandText = "insert into Day (user_id, date, minutes, notes) values (@name, @date, " + day.Minutes + ", @notes)";
                sc.Parameters.AddWithValue("@notes", day.Notes);

                sc.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error inserting into database: " + e.Message);
            }
            finally
            {
                myDBConnection.Close();
            }
        }
    }
}
