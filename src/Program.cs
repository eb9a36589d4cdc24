/*
 * Starts the application with visual styles and the newer text rendering, then runs the message
 * loop until the TopLevel form closes.
 */
using System;
using System.Windows.Forms;

namespace PracticeLog
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TopLevel());
        }
    }
}
