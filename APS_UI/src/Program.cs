using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using APS_UI.CLI;

[assembly: InternalsVisibleTo("APS.Tests")]

namespace APS_UI
{
    static class Program
    {
        /// <summary>
        /// With arguments runs one command line command (exit code 0 on success, 1 otherwise);
        /// without arguments opens the main window.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length > 0)
            {
                return ApsCli.GetInstance().RunCommand(args) ? 0 : 1;
            }
            Application.EnableVisualStyles();
            Application.Run(new APSAppForm());
            return 0;
        }
    }
}
