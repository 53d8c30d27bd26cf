/*
 * Registers the service with Windows through the installer framework, to run as LocalSystem and
 * start automatically. Before installing, it looks for a service with the same name and stops and
 * deletes it with the sc tool, so the new registration can reuse the name. StopService and
 * DeleteService log and rethrow errors. OnBeforeInstall logs them again and swallows them, so
 * installation still goes ahead. After commit it starts the service.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using log4net;
using System.Collections;
using System.Diagnostics;

namespace APSSreviceHost
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        //Service name
        public const string SERVICE_NAME = "Intel(R) APS Service";
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;
        /// <summary>
        /// The logger is keyed to the APS_ServiceHost type, so entries appear under that logger's
        /// name.
        /// </summary>
        private readonly ILog _logger = LogManager.GetLogger(typeof(APS_ServiceHost));

        public ProjectInstaller()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Stops service
        /// </summary>
        /// <param name="serviceName">Name of service to stop</param>
        private void StopService(string serviceName)
        {
            using (ServiceController serviceController = new ServiceController(serviceName))
            {
                try
                {
                    if (serviceController.Status != ServiceControllerStatus.Stopped)
                    {
                        serviceController.Stop();
                        // With no timeout, this blocks until the service reports Stopped, so the
                        // deletion that follows works on a stopped service.
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Error on stopping the old service", ex);
                    throw;
                }              
            }
        }
        /// <summary>
		/// Deletes windows service
		/// </summary>
		/// <param name="serviceName">Name of windows service to delete</param>
		private void DeleteService(string serviceName)
		{
			using (Process proc = new Process())
			{
				proc.StartInfo.FileName = "sc";
			    // The name is quoted because it contains spaces and parentheses, which sc would
			    // otherwise split into separate arguments.
			    proc.StartInfo.Arguments = " delete \"" + serviceName + "\"";
				proc.StartInfo.CreateNoWindow = false;
				try
				{
					proc.Start();
					// Waiting for sc to exit makes the delete request finish before the base
					// installer registers the same name again.
					proc.WaitForExit();
				}
				catch (Exception ex)
				{
                    _logger.Error("Error on deleting the old service", ex);
				    throw;
				}
			}
		}

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            try
            {
                var services = ServiceController.GetServices();
                foreach (var service in services)
                {
                    // Matches the service name exactly, compared case-sensitively, not its display
                    // name.
                    if (service.ServiceName == SERVICE_NAME)
                    {
                        StopService(SERVICE_NAME);
                        DeleteService(SERVICE_NAME);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error on service instalation", ex);
            }
            finally
            {
                // Running in finally lets the base installation go ahead even if removing the old
                // service failed.
                base.OnBeforeInstall(savedState);
            }
        }
        /// <summary>
        /// Additional installation action 
        /// </summary>
        /// <param name="savedState"></param>
        protected override void OnCommitted(IDictionary savedState)
        {
            using (var serviceController = new ServiceController(SERVICE_NAME))
            {
                // Start only sends the start request and returns without waiting for the service
                // to reach Running.
                serviceController.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new ServiceProcessInstaller();
            serviceInstaller1 = new ServiceInstaller();
            serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;
            serviceInstaller1.Description = "Intel® Automated Power Switch Software";
            serviceInstaller1.ServiceName = SERVICE_NAME;
            serviceInstaller1.StartType = ServiceStartMode.Automatic;
            Installers.AddRange(new Installer[] { serviceProcessInstaller1, serviceInstaller1 });
        }
    }
}
