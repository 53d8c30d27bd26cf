/*
 * Runs a Windows service that hosts a WCF ServiceHost for FtcWrappersFacade and exposes the
 * IFTCWrappersFacade contract on a local named pipe. OnStart closes any host left from an earlier
 * start before it builds and opens a new one, and OnStop closes it. Start is a public wrapper, so
 * a console run can reach the protected OnStart.
 */
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceProcess;
using APSService;
using APSCommonUtils.Interfaces;

namespace APSSreviceHost
{
    public class APS_ServiceHost: ServiceBase
    {

        #region Class Data Members

        private ServiceHost _apsServieHost;

        private IContainer components;
	
		#endregion

        #region Constructor and OS overrides

        /// <summary>
        /// Intialization of component. 
        /// </summary>
        public APS_ServiceHost()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts service
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // Closing and dropping an earlier host first leaves only one host bound to the pipe
            // address at a time.
            if (_apsServieHost != null)
            {
                _apsServieHost.Close();
                _apsServieHost = null;
            }
            // Create a ServiceHost for the FtcWrappersFacade type.
            _apsServieHost = new ServiceHost(typeof(FtcWrappersFacade));
            // NetNamedPipeBinding takes calls only from processes on the same machine.
            _apsServieHost.AddServiceEndpoint(typeof(IFTCWrappersFacade), new NetNamedPipeBinding(), "net.pipe://localhost/APSService");
            _apsServieHost.Open();
        }

        /// <summary>
        /// Stops service, disposes _apsServieHost 
        /// </summary>
        protected override void OnStop()
        {
            // Close the ServiceHostBase to shutdown the service.
            if (_apsServieHost != null)
            {
                // The field keeps the closed host, and the next OnStart closes and replaces it.
                _apsServieHost.Close();
            }
        }

        public void Start(string[] args)
        {
            OnStart(args);
        }

        #endregion

        #region Component Designer generated code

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
            components = new Container();
            this.ServiceName = "APSService";
        }

        #endregion

    }
}
