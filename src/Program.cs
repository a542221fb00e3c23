using System;
using System.Windows.Forms;

namespace WindowsInitiate
{
    /// <summary>
    /// The program's start.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Makes the validity check, which ends the process unless it passes, then runs the main
        /// window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Initiate.GetWindowsDrives();
            Application.Run(new MainForm());
        }
    }
}
