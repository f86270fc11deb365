using System;
using System.Windows.Forms;

namespace FPUser
{
    static class Program
    {
        /// <summary>
        /// The first argument, when given, is the device's address host:port.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new FormMain(args.Length > 0 ? args[0] : ""));
        }
    }
}
