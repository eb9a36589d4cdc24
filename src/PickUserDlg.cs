/*
 * A fixed dialog that lists usernames from a DataTable: the caller assigns Users, shows the
 * dialog, and reads User after it closes with OK.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace PracticeLog
{
    public partial class PickUserDlg : Form
    {
        public PickUserDlg()
        {
            InitializeComponent();
        }

        public DataTable Users
        {
            set
            {
                // Binding a DataTable makes each list item a DataRowView, which the User getter
                // relies on.
                mUserList.DataSource = value;
                mUserList.DisplayMember = "username";
                mUserList.ValueMember = "username";
            }
        }

        public string User
        {
            get 
            {
                DataRowView row = (DataRowView)mUserList.SelectedItem;
                // Null when the list is empty or nothing is selected.
                if (row == null)
                    return null;
                return row.Row.Field<string>("username");                    
            }
        }

        private void mOKBtn_Click(object sender, EventArgs e)
        {
            // The OK button and a double-click on the list both land here.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
