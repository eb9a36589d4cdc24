/*
 * The main window. At start it opens the practice log in the user's application-data folder, or
 * creates it when there is none, then asks for the user: Pick a User when the log has users, New
 * User when it has none. The grid shows the current user's weeks; a typed cell goes through Week's
 * setter into the Day, and every change to a Day's minutes or notes is saved through LocalDB
 * (which also sends it to the online service for a web user). The notes box shows the selected
 * day's notes, and the stopwatch and countdown add the minutes practised to today.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PracticeLog
{
    public class TopLevel : Form
    {
        private ToolStrip mToolStrip;
        private ToolStripButton mNewUserBtn;
        private ToolStripButton mPickUserBtn;
        private ToolStripButton mTimerBtn;
        private ToolStripTextBox mCountdownMinutes;
        private ToolStripButton mCountdownBtn;
        private ToolStripLabel mUserLabel;
        private DataGridView mWeekGrid;
        private GroupBox mNotesGroup;
        private TextBox mNotesText;

        private LocalDB myDB = new LocalDB();
        private User myUser;
        /// <summary>
        /// The day whose notes the notes box shows.
        /// </summary>
        private Day myNotesDay;

        private static readonly string LogFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PracticeLog", "PracticeLog.db");

        private void InitializeComponent()
        {
            this.mToolStrip = new ToolStrip();
            this.mNewUserBtn = new ToolStripButton();
            this.mPickUserBtn = new ToolStripButton();
            this.mTimerBtn = new ToolStripButton();
            this.mCountdownMinutes = new ToolStripTextBox();
            this.mCountdownBtn = new ToolStripButton();
            this.mUserLabel = new ToolStripLabel();
            this.mWeekGrid = new DataGridView();
            this.mNotesGroup = new GroupBox();
            this.mNotesText = new TextBox();
            ((ISupportInitialize)(this.mWeekGrid)).BeginInit();
            this.mToolStrip.SuspendLayout();
            this.mNotesGroup.SuspendLayout();
            this.SuspendLayout();
            //
            // mToolStrip
            //
            this.mToolStrip.Items.AddRange(new ToolStripItem[] {
                this.mNewUserBtn, this.mPickUserBtn, this.mTimerBtn, this.mCountdownMinutes, this.mCountdownBtn, this.mUserLabel });
            this.mToolStrip.Name = "mToolStrip";
            this.mNewUserBtn.Text = "New User";
            this.mNewUserBtn.Click += new EventHandler(this.mNewUserBtn_Click);
            this.mPickUserBtn.Text = "Pick User";
            this.mPickUserBtn.Click += new EventHandler(this.mPickUserBtn_Click);
            this.mTimerBtn.Text = "Timer";
            this.mTimerBtn.Click += new EventHandler(this.mTimerBtn_Click);
            this.mCountdownMinutes.Text = "30";
            this.mCountdownMinutes.Size = new Size(40, 25);
            this.mCountdownMinutes.ToolTipText = "Minutes to count down from";
            this.mCountdownBtn.Text = "Countdown";
            this.mCountdownBtn.Click += new EventHandler(this.mCountdownBtn_Click);
            this.mUserLabel.Alignment = ToolStripItemAlignment.Right;
            //
            // mWeekGrid
            //
            this.mWeekGrid.AllowUserToAddRows = false;
            this.mWeekGrid.AllowUserToDeleteRows = false;
            this.mWeekGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.mWeekGrid.Dock = DockStyle.Fill;
            this.mWeekGrid.Name = "mWeekGrid";
            this.mWeekGrid.RowHeadersVisible = false;
            this.mWeekGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.mWeekGrid.TabIndex = 0;
            this.mWeekGrid.CurrentCellChanged += new EventHandler(this.mWeekGrid_CurrentCellChanged);
            //
            // mNotesGroup
            //
            this.mNotesGroup.Controls.Add(this.mNotesText);
            this.mNotesGroup.Dock = DockStyle.Bottom;
            this.mNotesGroup.Name = "mNotesGroup";
            this.mNotesGroup.Size = new Size(640, 110);
            this.mNotesGroup.Text = "Notes";
            this.mNotesText.Dock = DockStyle.Fill;
            this.mNotesText.Multiline = true;
            this.mNotesText.Name = "mNotesText";
            this.mNotesText.ScrollBars = ScrollBars.Vertical;
            this.mNotesText.TabIndex = 1;
            this.mNotesText.TextChanged += new EventHandler(this.mNotesText_TextChanged);
            //
            // TopLevel
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(640, 400);
            this.Controls.Add(this.mWeekGrid);
            this.Controls.Add(this.mNotesGroup);
            this.Controls.Add(this.mToolStrip);
            this.Icon = Properties.Resources.icon;
            this.Name = "TopLevel";
            this.Text = "Practice Log";
            this.Shown += new EventHandler(this.TopLevel_Shown);
            ((ISupportInitialize)(this.mWeekGrid)).EndInit();
            this.mToolStrip.ResumeLayout(false);
            this.mToolStrip.PerformLayout();
            this.mNotesGroup.ResumeLayout(false);
            this.mNotesGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public TopLevel()
        {
            InitializeComponent();
        }

        private void TopLevel_Shown(object sender, EventArgs e)
        {
            if (!openLog(LogFile))
            {
                Close();
                return;
            }
            if (myDB.UserTable.Rows.Count > 0)
                pickUser();
            else
                newUser();
        }

        /// <summary>
        /// Opens the practice log, or asks to create it when the file is not there. False when
        /// there is no log to work with.
        /// </summary>
        internal bool openLog(string file)
        {
            if (myDB.openDatabase(file))
                return true;
            if (MessageBox.Show("There is no practice log at " + file + ".\nCreate a new one?", "Practice Log",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return myDB.newDatabase(file) && myDB.openDatabase(file);
        }

        private void pickUser()
        {
            using (PickUserDlg dlg = new PickUserDlg())
            {
                dlg.Users = myDB.UserTable;
                if (dlg.ShowDialog(this) == DialogResult.OK && dlg.User != null)
                    setUser(myDB.loadUser(dlg.User));
            }
        }

        private void newUser()
        {
            using (NewUserDlg dlg = new NewUserDlg())
            {
                while (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    if (myDB.userExists(dlg.Username))
                    {
                        MessageBox.Show("The practice log already has a user named " + dlg.Username, "Failed to create user",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }
                    User user = new User();
                    user.Name = dlg.Username;
                    user.ID = dlg.UserID;
                    user.isWeb = dlg.WebSave;
                    if (!myDB.addNewUser(user))
                        return;
                    // Loading brings an existing web user's days down from the service.
                    user = myDB.loadUser(user.Name);
                    // A start date before the weeks shown becomes the user's first day, so that the
                    // weeks start there. Existing Web leaves the start date at today.
                    if (!user.Days.ContainsKey(dlg.StartDate.Date))
                    {
                        myDB.saveDay(user.getDayForDate(dlg.StartDate), user);
                        user.initWeeks();
                    }
                    setUser(user);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows the user's weeks and saves every later change to their days.
        /// </summary>
        internal void setUser(User user)
        {
            myUser = user;
            foreach (Day day in user.Days.Values)
                day.PropertyChanged += new PropertyChangedEventHandler(this.day_PropertyChanged);
            mUserLabel.Text = user.Name;
            mWeekGrid.DataSource = user.Weeks;
            showNotes(user.getDayForDate(DateTime.Today));
        }

        private void day_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            myDB.saveDay((Day)sender, myUser);
            mWeekGrid.Invalidate();
        }

        private void showNotes(Day day)
        {
            myNotesDay = day;
            mNotesGroup.Text = "Notes for " + day.Date.ToLongDateString();
            mNotesText.Text = day.Notes;
        }

        private void mNotesText_TextChanged(object sender, EventArgs e)
        {
            if (myNotesDay != null && myNotesDay.Notes != mNotesText.Text)
                myNotesDay.Notes = mNotesText.Text;
        }

        private void mWeekGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Columns 1 to 7 are Monday to Sunday; Date and TotalTime leave the notes as they are.
            DataGridViewCell cell = mWeekGrid.CurrentCell;
            if (cell == null || cell.ColumnIndex < 1 || cell.ColumnIndex > 7)
                return;
            DateTime monday = DateTime.Parse(myUser.Weeks[cell.RowIndex].Date);
            showNotes(myUser.getDayForDate(monday.AddDays(cell.ColumnIndex - 1)));
        }

        /// <summary>
        /// Adds the minutes practised to today's, which saves them.
        /// </summary>
        internal void addToToday(int minutes)
        {
            if (myUser != null)
                myUser.getDayForDate(DateTime.Today).Minutes += minutes;
        }

        private void mNewUserBtn_Click(object sender, EventArgs e)
        {
            newUser();
        }

        private void mPickUserBtn_Click(object sender, EventArgs e)
        {
            pickUser();
        }

        private void mTimerBtn_Click(object sender, EventArgs e)
        {
            runTimer(new TimerDlg());
        }

        private void mCountdownBtn_Click(object sender, EventArgs e)
        {
            int minutes;
            if (Int32.TryParse(mCountdownMinutes.Text, out minutes))
                runTimer(new TimerDlg(minutes));
        }

        private void runTimer(TimerDlg dlg)
        {
            using (dlg)
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    addToToday(dlg.elapsedTime());
        }
    }
}
