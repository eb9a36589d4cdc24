/*
 * Shows a running stopwatch, or a countdown from a given number of minutes, in a large label, and
 * lets the user pause, resume, save or cancel. A 200 ms Forms timer recomputes elapsed time from
 * the clock on each tick and stores it in Minutes. The Minutes setter raises a Display change that
 * the label's binding picks up. Pausing moves the start time forward by the paused span, so paused
 * time is not counted. After OK, elapsedTime gives the whole minutes practised.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using System.ComponentModel;

namespace PracticeLog
{
    public class TimerDlg : Form, INotifyPropertyChanged
    {
        private IContainer components;
        private Label label1;
        private Button mPauseBtn;
        private Button mSaveBtn;
        private Button mCancelBtn;
        private Timer mTimer;
        private BindingSource timerDlgBindingSource;

        protected override void Dispose ( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose ( );
            }
            base.Dispose ( disposing );
        }

        private void InitializeComponent ( )
        {
            this.components = new Container ( );
            this.label1 = new Label ( );
            this.mPauseBtn = new Button ( );
            this.mSaveBtn = new Button ( );
            this.mCancelBtn = new Button ( );
            this.mTimer = new Timer ( this.components );
            this.timerDlgBindingSource = new BindingSource ( this.components );
            ( ( ISupportInitialize ) ( this.timerDlgBindingSource ) ).BeginInit ( );
            this.SuspendLayout ( );
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            // The label shows Display through the binding source and refreshes whenever
            // PropertyChanged names "Display".
            this.label1.DataBindings.Add ( new Binding ( "Text", this.timerDlgBindingSource, "Display", true ) );
            this.label1.Font = new Font ( "Microsoft Sans Serif", 72F, FontStyle.Regular, GraphicsUnit.Point, 0 );
            this.label1.Location = new Point ( 12, 9 );
            this.label1.Name = "label1";
            this.label1.Size = new Size ( 417, 108 );
            this.label1.TabIndex = 0;
            this.label1.Text = "00:00.00";
            // 
            // mPauseBtn
            // 
            this.mPauseBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.mPauseBtn.Location = new Point ( 30, 137 );
            this.mPauseBtn.Name = "mPauseBtn";
            this.mPauseBtn.Size = new Size ( 75, 23 );
            this.mPauseBtn.TabIndex = 1;
            this.mPauseBtn.Text = "Pause";
            this.mPauseBtn.UseVisualStyleBackColor = true;
            this.mPauseBtn.Click += new EventHandler ( this.mPauseBtn_Click );
            // 
            // mSaveBtn
            // 
            this.mSaveBtn.Anchor = AnchorStyles.Bottom;
            this.mSaveBtn.Location = new Point ( 158, 137 );
            this.mSaveBtn.Name = "mSaveBtn";
            this.mSaveBtn.Size = new Size ( 105, 23 );
            this.mSaveBtn.TabIndex = 2;
            this.mSaveBtn.Text = "Stop and Save";
            this.mSaveBtn.UseVisualStyleBackColor = true;
            this.mSaveBtn.Click += new EventHandler ( this.mSaveBtn_Click );
            // 
            // mCancelBtn
            // 
            this.mCancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.mCancelBtn.DialogResult = DialogResult.Cancel;
            this.mCancelBtn.Location = new Point ( 318, 137 );
            this.mCancelBtn.Name = "mCancelBtn";
            this.mCancelBtn.Size = new Size ( 75, 23 );
            this.mCancelBtn.TabIndex = 3;
            this.mCancelBtn.Text = "Cancel";
            this.mCancelBtn.UseVisualStyleBackColor = true;
            this.mCancelBtn.Click += new EventHandler ( this.mCancelBtn_Click );
            // 
            // mTimer
            // 
            this.mTimer.Interval = 200;
            this.mTimer.Tick += new EventHandler ( this.mTimer_Tick );
            // 
            // timerDlgBindingSource
            // 
            this.timerDlgBindingSource.DataSource = typeof ( TimerDlg );
            // 
            // TimerDlg
            // 
            this.AcceptButton = this.mSaveBtn;
            this.AutoScaleDimensions = new SizeF ( 6F, 13F );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.mCancelBtn;
            this.ClientSize = new Size ( 440, 165 );
            this.ControlBox = false;
            this.Controls.Add ( this.mCancelBtn );
            this.Controls.Add ( this.mSaveBtn );
            this.Controls.Add ( this.mPauseBtn );
            this.Controls.Add ( this.label1 );
            this.Name = "TimerDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Practice Timer";
            ( ( ISupportInitialize ) ( this.timerDlgBindingSource ) ).EndInit ( );
            this.ResumeLayout ( false );
            this.PerformLayout ( );
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True only when the dialog is built with a starting number of minutes. It chooses
        /// countdown over stopwatch in the tick handler and in elapsedTime.
        /// </summary>
        private bool myCountdown;
        private double myMinutes;
        public double Minutes
        {
            get { return myMinutes; }
            // Every change is announced as Display, the only property the label is bound to.
            set { myMinutes = value; if ( PropertyChanged != null ) PropertyChanged ( this, new PropertyChangedEventArgs ( "Display" ) ); }
        }
        private double myStartMinutes;

        public string Display
        {
            // Minutes is split into hours, minutes and seconds, so 75.5 gives "01:15.30". Each
            // part is truncated, not rounded.
            get { return String.Format ( "{0:D2}:{1:D2}.{2:D2}", ( int ) Minutes / 60, ( int ) Minutes % 60, ( int ) ( ( Minutes - ( int ) Minutes ) * 60.0 ) ); }
        }

        public TimerDlg()
        {
            InitializeComponent();
            // This Forms timer delivers its ticks through the message loop, so no tick can run
            // before the constructor sets myStartTicks below.
            mTimer.Start();
            timerDlgBindingSource.DataSource = this;
            myStartTicks = DateTime.Now.Ticks;
        }
        public TimerDlg(int minutes)
        {
            InitializeComponent();
            mTimer.Start();
            myStartMinutes = minutes;
            // Nothing is listening yet because the binding source does not have this instance. The
            // label reads Display when DataSource is assigned just after.
            Minutes = minutes;
            myCountdown = true;
            timerDlgBindingSource.DataSource = this;
            myStartTicks = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Holds the clock reading taken when Pause was pressed, and is meaningful only while
        /// paused.
        /// </summary>
        long myPauseStartTicks;
        /// <summary>
        /// Start reference in DateTime ticks (100 ns each). It is shifted forward on resume so that
        /// paused time is dropped.
        /// </summary>
        long myStartTicks;

        private void mPauseBtn_Click ( object sender, EventArgs e )
        {
            // The button's caption doubles as the paused flag.
            if (mPauseBtn.Text.Equals("Resume"))
            {
                mTimer.Start();
                mPauseBtn.Text = "Pause";
                // Example: started at T, paused at T+60 s and resumed at T+90 s, the start becomes
                // T+30 s, so at T+100 s the tick sees 70 s elapsed.
                myStartTicks += DateTime.Now.Ticks - myPauseStartTicks;
                myPauseStartTicks = 0;
            } else
            {
                mTimer.Stop();
                myPauseStartTicks = DateTime.Now.Ticks;
                mPauseBtn.Text = "Resume";
            }
        }

        private void mTimer_Tick ( object sender, EventArgs e )
        {
            // Whole seconds since the start, truncated.
            long seconds = ( DateTime.Now.Ticks - myStartTicks ) / TimeSpan.TicksPerSecond;
            if ( myCountdown )
            {
                // The test is strictly greater. A 30-minute countdown shows zero at 1800 s, then
                // stops and plays the sound on the first tick past 1800 s. The sound plays once
                // because the timer is stopped.
                if ( seconds > myStartMinutes * 60.0 )
                {
                    mTimer.Stop ( );
                    Minutes = 0;
                    SystemSounds.Exclamation.Play ( );
                }
                else
                    Minutes = myStartMinutes - seconds / 60.0;
            }
            else
            {
                Minutes = seconds / 60.0;
            }
        }
        public int elapsedTime() {
            // Result is rounded to whole minutes. Counting down from 30 with 12.25 left gives
            // 17.75, which is returned as 18.
            if (myCountdown)
                return (int) Math.Round(myStartMinutes - Minutes);
            else
                return (int)Math.Round(Minutes);
        }

        private void mSaveBtn_Click ( object sender, EventArgs e )
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void mCancelBtn_Click ( object sender, EventArgs e )
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
