using System;
using System.Windows.Forms;

namespace DorlaTra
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
            MainForm mf = new MainForm();
            // A form that failed to initialize ends the program without starting the message loop.
            if (mf.Initialized)
                Application.Run(mf);
        }
    }
}
