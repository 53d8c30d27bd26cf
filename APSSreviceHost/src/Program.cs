/*
 * Runs the service host under the service control manager, or, when the first argument is
 * "console", starts it directly as a plain process.
 */
using System.Windows.Forms;
using System.ServiceProcess;

namespace APSSreviceHost
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            var apsService = new APS_ServiceHost();
            var servicesToRun = new ServiceBase[] { apsService };
            if (args.Length > 0 && args[0] == "console")
            {
                apsService.Start(args);
                // With no form, Application.Run only runs a message loop, which keeps the process
                // alive while the pipe host serves calls.
                Application.Run();
            }
            else
                ServiceBase.Run(servicesToRun);
        }
    }
}
