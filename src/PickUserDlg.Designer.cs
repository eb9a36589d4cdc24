namespace PracticeLog
{
    partial class PickUserDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mOKBtn = new System.Windows.Forms.Button();
            this.mUserList = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // mOKBtn
            // 
            this.mOKBtn.Location = new System.Drawing.Point(92, 227);
            this.mOKBtn.Name = "mOKBtn";
            this.mOKBtn.Size = new System.Drawing.Size(75, 23);
            this.mOKBtn.TabIndex = 0;
            this.mOKBtn.Text = "OK";
            this.mOKBtn.UseVisualStyleBackColor = true;
            this.mOKBtn.Click += new System.EventHandler(this.mOKBtn_Click);
            // 
            // mUserList
            // 
            this.mUserList.FormattingEnabled = true;
            this.mUserList.Location = new System.Drawing.Point(12, 12);
            this.mUserList.Name = "mUserList";
            this.mUserList.Size = new System.Drawing.Size(236, 199);
            this.mUserList.TabIndex = 2;
            this.mUserList.DoubleClick += new System.EventHandler(this.mOKBtn_Click);
            // 
            // PickUserDlg
            // 
            this.AcceptButton = this.mOKBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(260, 262);
            this.ControlBox = false;
            this.Controls.Add(this.mUserList);
            this.Controls.Add(this.mOKBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "PickUserDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Pick a User";
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button mOKBtn;

        private System.Windows.Forms.ListBox mUserList;
    }

}
