using System;
using System.Windows.Forms;

namespace KapiKart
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

            // Lets controls such as the log TextBox be updated from other threads without the
            // cross-thread exception.
            Control.CheckForIllegalCrossThreadCalls = false;

            Application.Run(new FrmMain());
        }
    }
}
