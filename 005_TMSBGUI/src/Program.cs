using System;
using System.Windows.Forms;

namespace TMSBGUI
{
    static class Program
    {
        /// <summary>
        /// Runs the main window until it is closed.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }
    }
}
