/*
 * Collects the details for a new user and, when an online account is chosen, creates or logs in
 * that account before closing. The three radio buttons share one handler that enables only the
 * fields that choice needs. On OK the dialog checks the input, and for the two online choices
 * calls WebIF and keeps the returned ID. Any failure returns early, so the dialog stays open with
 * what was typed. The caller reads Username, Password, StartDate, WebSave and UserID once the
 * dialog has closed with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace PracticeLog
{
    public class NewUserDlg : Form
    {
        private IContainer components;
        private Button mOkBtn;
        private Button mCancelBtn;
        private Label label1;
        private TextBox mUsernameText;
        private Label mStartDateLabel;
        private DateTimePicker mStartDate;
        private ToolTip toolTip1;
        private RadioButton mNewWebBtn;
        private GroupBox groupBox1;
        private RadioButton mLocalBtn;
        private Label mPasswordLabel;
        private Label mEmailLabel;
        private TextBox mPasswordBox;
        private TextBox mEmailBox;
        private RadioButton mOldWebBtn;

        /// <summary>
        /// Set only by a successful WebIF call in the OK handler and stays null for local users,
        /// which is why UserID falls back to Username for them.
        /// </summary>
        private string myUserId;

        /// <summary>
        /// The container holds only the tooltip component; the form's controls are disposed by the
        /// base class.
        /// </summary>
        protected override void Dispose ( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose ( );
            }
            base.Dispose ( disposing );
        }

        /// <summary>
        /// Builds and lays out the controls. Tab order runs through the type radios (1 to 3), then
        /// username, password, email and start date, and ends with OK and Cancel (8 and 9).
        /// </summary>
        private void InitializeComponent ( )
        {
            this.components = new Container ( );
            this.mOkBtn = new Button ( );
            this.mCancelBtn = new Button ( );
            this.label1 = new Label ( );
            this.mUsernameText = new TextBox ( );
            this.mStartDateLabel = new Label ( );
            this.mStartDate = new DateTimePicker ( );
            this.mNewWebBtn = new RadioButton ( );
            this.groupBox1 = new GroupBox ( );
            this.mLocalBtn = new RadioButton ( );
            this.mPasswordLabel = new Label ( );
            this.mEmailLabel = new Label ( );
            this.mPasswordBox = new TextBox ( );
            this.mEmailBox = new TextBox ( );
            this.toolTip1 = new ToolTip ( this.components );
            this.mOldWebBtn = new RadioButton ( );
            this.groupBox1.SuspendLayout ( );
            this.SuspendLayout ( );
            // 
            // mOkBtn
            // 
            this.mOkBtn.Anchor = AnchorStyles.Bottom;
            this.mOkBtn.Location = new Point ( 44, 223 );
            this.mOkBtn.Name = "mOkBtn";
            this.mOkBtn.Size = new Size ( 75, 23 );
            this.mOkBtn.TabIndex = 8;
            this.mOkBtn.Text = "OK";
            this.mOkBtn.UseVisualStyleBackColor = true;
            this.mOkBtn.Click += new EventHandler ( this.mOkBtn_Click );
            // 
            // mCancelBtn
            // 
            this.mCancelBtn.Anchor = AnchorStyles.Bottom;
            this.mCancelBtn.DialogResult = DialogResult.Cancel;
            this.mCancelBtn.Location = new Point ( 170, 223 );
            this.mCancelBtn.Name = "mCancelBtn";
            this.mCancelBtn.Size = new Size ( 75, 23 );
            this.mCancelBtn.TabIndex = 9;
            this.mCancelBtn.Text = "Cancel";
            this.mCancelBtn.UseVisualStyleBackColor = true;
            this.mCancelBtn.Click += new EventHandler ( this.mCancelBtn_Click );
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point ( 12, 84 );
            this.label1.Name = "label1";
            this.label1.Size = new Size ( 55, 13 );
            this.label1.TabIndex = 2;
            this.label1.Text = "Username";
            // 
            // mUsernameText
            // 
            this.mUsernameText.Location = new Point ( 73, 81 );
            this.mUsernameText.Name = "mUsernameText";
            this.mUsernameText.Size = new Size ( 128, 20 );
            this.mUsernameText.TabIndex = 4;
            // 
            // mStartDateLabel
            // 
            this.mStartDateLabel.AutoSize = true;
            this.mStartDateLabel.Location = new Point ( 12, 167 );
            this.mStartDateLabel.Name = "mStartDateLabel";
            this.mStartDateLabel.Size = new Size ( 55, 13 );
            this.mStartDateLabel.TabIndex = 4;
            this.mStartDateLabel.Text = "Start Date";
            // 
            // mStartDate
            // 
            this.mStartDate.AllowDrop = true;
            this.mStartDate.Location = new Point ( 73, 161 );
            this.mStartDate.Name = "mStartDate";
            this.mStartDate.Size = new Size ( 200, 20 );
            this.mStartDate.TabIndex = 7;
            this.toolTip1.SetToolTip ( this.mStartDate, "Date that you started practicing." );
            // 
            // mNewWebBtn
            // 
            this.mNewWebBtn.AutoSize = true;
            // New Web starts checked, and the shared CheckedChanged handler is attached only
            // afterwards, so it does not run here. Every field therefore begins enabled, which is
            // the New Web layout.
            this.mNewWebBtn.Checked = true;
            this.mNewWebBtn.Location = new Point ( 6, 22 );
            this.mNewWebBtn.Name = "mNewWebBtn";
            this.mNewWebBtn.Size = new Size ( 73, 17 );
            this.mNewWebBtn.TabIndex = 1;
            this.mNewWebBtn.TabStop = true;
            this.mNewWebBtn.Text = "New Web";
            this.toolTip1.SetToolTip ( this.mNewWebBtn, "Create a new user connected to the internet to store data. Allows web access." );
            this.mNewWebBtn.UseVisualStyleBackColor = true;
            this.mNewWebBtn.CheckedChanged += new EventHandler ( this.mWebBtn_CheckedChanged );
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add ( this.mOldWebBtn );
            this.groupBox1.Controls.Add ( this.mLocalBtn );
            this.groupBox1.Controls.Add ( this.mNewWebBtn );
            this.groupBox1.Location = new Point ( 12, 12 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size ( 260, 54 );
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Type";
            // 
            // mLocalBtn
            // 
            this.mLocalBtn.AutoSize = true;
            this.mLocalBtn.Location = new Point ( 203, 22 );
            this.mLocalBtn.Name = "mLocalBtn";
            this.mLocalBtn.Size = new Size ( 51, 17 );
            this.mLocalBtn.TabIndex = 3;
            this.mLocalBtn.Text = "Local";
            this.toolTip1.SetToolTip ( this.mLocalBtn, "Store data in a local file." );
            this.mLocalBtn.UseVisualStyleBackColor = true;
            this.mLocalBtn.CheckedChanged += new EventHandler ( this.mWebBtn_CheckedChanged );
            // 
            // mPasswordLabel
            // 
            this.mPasswordLabel.AutoSize = true;
            this.mPasswordLabel.Location = new Point ( 14, 112 );
            this.mPasswordLabel.Name = "mPasswordLabel";
            this.mPasswordLabel.Size = new Size ( 53, 13 );
            this.mPasswordLabel.TabIndex = 8;
            this.mPasswordLabel.Text = "Password";
            // 
            // mEmailLabel
            // 
            this.mEmailLabel.AutoSize = true;
            this.mEmailLabel.Location = new Point ( 35, 138 );
            this.mEmailLabel.Name = "mEmailLabel";
            this.mEmailLabel.Size = new Size ( 32, 13 );
            this.mEmailLabel.TabIndex = 9;
            this.mEmailLabel.Text = "Email";
            // 
            // mPasswordBox
            // 
            this.mPasswordBox.Location = new Point ( 73, 109 );
            this.mPasswordBox.Name = "mPasswordBox";
            this.mPasswordBox.PasswordChar = '*';
            this.mPasswordBox.Size = new Size ( 128, 20 );
            this.mPasswordBox.TabIndex = 5;
            // 
            // mEmailBox
            // 
            this.mEmailBox.Location = new Point ( 73, 135 );
            this.mEmailBox.Name = "mEmailBox";
            this.mEmailBox.Size = new Size ( 128, 20 );
            this.mEmailBox.TabIndex = 6;
            this.toolTip1.SetToolTip ( this.mEmailBox, "Email is optional and will only be used to send a password reset." );
            // 
            // mOldWebBtn
            // 
            this.mOldWebBtn.AutoSize = true;
            this.mOldWebBtn.Location = new Point ( 98, 22 );
            this.mOldWebBtn.Name = "mOldWebBtn";
            this.mOldWebBtn.Size = new Size ( 87, 17 );
            this.mOldWebBtn.TabIndex = 2;
            this.mOldWebBtn.TabStop = true;
            this.mOldWebBtn.Text = "Existing Web";
            this.toolTip1.SetToolTip ( this.mOldWebBtn, "Login an existing web user (created with the web page or phone app)" );
            this.mOldWebBtn.UseVisualStyleBackColor = true;
            this.mOldWebBtn.CheckedChanged += new EventHandler ( this.mWebBtn_CheckedChanged );
            // 
            // NewUserDlg
            // 
            this.AcceptButton = this.mOkBtn;
            this.AutoScaleDimensions = new SizeF ( 6F, 13F );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.mCancelBtn;
            this.ClientSize = new Size ( 284, 256 );
            this.ControlBox = false;
            this.Controls.Add ( this.mEmailBox );
            this.Controls.Add ( this.mPasswordBox );
            this.Controls.Add ( this.mEmailLabel );
            this.Controls.Add ( this.mPasswordLabel );
            this.Controls.Add ( this.groupBox1 );
            this.Controls.Add ( this.mStartDate );
            this.Controls.Add ( this.mStartDateLabel );
            this.Controls.Add ( this.mUsernameText );
            this.Controls.Add ( this.label1 );
            this.Controls.Add ( this.mCancelBtn );
            this.Controls.Add ( this.mOkBtn );
            this.Name = "NewUserDlg";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Create a new User";
            this.groupBox1.ResumeLayout ( false );
            this.groupBox1.PerformLayout ( );
            this.ResumeLayout ( false );
            this.PerformLayout ( );
        }

        public NewUserDlg()
        {
            InitializeComponent();
            // Sets the picker to today with the time part zeroed, so StartDate starts as today at
            // midnight rather than the current time of day.
            DateTime now = DateTime.Now;
            mStartDate.Value = new DateTime(now.Year, now.Month, now.Day);
        }

        public string Username
        {
            // Returned as typed. It has passed the username check only if the dialog closed with
            // OK.
            get { return this.mUsernameText.Text; }
        }

        public DateTime StartDate
        {
            get { return this.mStartDate.Value; }
        }

        public bool WebSave
        {
            // True for both online choices and false only when Local is checked.
            get { return mNewWebBtn.Checked || mOldWebBtn.Checked; }
        }

        public string Password
        {
            get { return this.mPasswordBox.Text; }
        }

        /// <summary>
        /// For online users this is the ID returned by WebIF, and for local users the username
        /// itself serves as the ID. Read it after an OK close, because myUserId is filled in only
        /// then.
        /// </summary>
        public string UserID
        {
            get
            {
                if (WebSave)
                    return myUserId;
                return Username;
            }
        }

        private void mOkBtn_Click ( object sender, EventArgs e )
        {
            // \w accepts letters (including non-ASCII ones), digits and underscore, and 4 to 24 of
            // them must make up the whole text. For example "ab_12" passes, while "bob" (too
            // short) and "my-name" (hyphen) are rejected. This check applies to all three types.
            if ( !Regex.IsMatch ( mUsernameText.Text, @"^\w{4,24}$" ) )
            {
                MessageBox.Show ( "Username can't contain symbols and must be between 4 and 24 characters", "Bad username",
                                  MessageBoxButtons.OK, MessageBoxIcon.Hand );
                return;
            }
            // Only New Web checks the password and email here. Existing Web sends whatever was
            // typed, and Local skips both fields.
            if (mNewWebBtn.Checked)
            {
                // Any 4 to 24 characters are accepted, so symbols are allowed here, unlike in the
                // username.
                if ( !Regex.IsMatch ( mPasswordBox.Text, @"^.{4,24}$" ) )
                {
                    MessageBox.Show("Password must be between 4 and 24 characters", "Bad password",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                if ( mEmailBox.Text.Length > 0 && !Regex.IsMatch ( mEmailBox.Text.ToLower ( ), @"^[a-z0-9._%+-]+@[a-z0-9.-]+\.[a-z]{2,10}$" ) )
                {
                    MessageBox.Show("Email address appears to be invalid. (It is optional)", "Bad email",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                myUserId = WebIF.addNewUser ( mUsernameText.Text, mPasswordBox.Text, mEmailBox.Text );
                // A null ID means no account came back. Returning here leaves the dialog open with
                // the entered values, so the user can retry or cancel.
                if (myUserId == null)
                    return;
            }
            else if ( mOldWebBtn.Checked )
            {
                // Logs in with the typed credentials, and a null result likewise keeps the dialog
                // open.
                myUserId = WebIF.loginUser ( mUsernameText.Text, mPasswordBox.Text );
                if ( myUserId == null )
                    return;
            }
            // Reached for Local after only the username check, or for either online type once
            // WebIF has returned an ID.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void mCancelBtn_Click ( object sender, EventArgs e )
        {
            // Matches the DialogResult the Cancel button already carries, so closing gives the
            // same result either way.
            this.DialogResult = DialogResult.Cancel;
            Close();
        }
        private void mWebBtn_CheckedChanged ( object sender, EventArgs e )
        {
            // Runs for every radio button whose state changes, including the one being unchecked.
            // It reads the current state rather than the sender, so the outcome is the same
            // whichever button raised it.
            if (mNewWebBtn.Checked)
            {
                mPasswordLabel.Enabled = true;
                mPasswordBox.Enabled = true;
                mEmailLabel.Enabled = true;
                mEmailBox.Enabled = true;
                mStartDateLabel.Enabled = true;
                mStartDate.Enabled = true;
            } else if ( mOldWebBtn.Checked )
            {
                // Existing Web needs only the credentials, so email and start date are greyed out.
                mPasswordLabel.Enabled = true;
                mPasswordBox.Enabled = true;
                mEmailLabel.Enabled = false;
                mEmailBox.Enabled = false;
                mStartDateLabel.Enabled = false;
                mStartDate.Enabled = false;
            }
            else
            {
                // Local has no account, so password and email are disabled, but the start date
                // stays usable.
                mPasswordLabel.Enabled = false;
                mPasswordBox.Enabled = false;
                mEmailLabel.Enabled = false;
                mEmailBox.Enabled = false;
                mStartDateLabel.Enabled = true;
                mStartDate.Enabled = true;
            }
        }
    }
}
