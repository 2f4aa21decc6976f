using System;
using System.Windows.Forms;

namespace ThrottleConfig
{
    static class Program
    {
        /// <summary>
        /// The configuration program: its one dialog.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new ThrottleConfigNew());
        }
    }
}
