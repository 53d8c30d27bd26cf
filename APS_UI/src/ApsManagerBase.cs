/*
 * Shared base for APS fixture managers. It holds the driver, the selected settings and the GUI
 * event manager, and forwards most hardware operations to the driver: power source, power and
 * reset buttons, connectors, USB switch, SPI, and signal and state queries. Subclasses supply the
 * version, description and configuration text. ConfigureDevice takes the driver for that version
 * from APSDriverFactory and configures it from Settings. InitializeAndConfigureDevice must run
 * before the forwarding methods, which use the driver without creating it. GetCurrentStates turns
 * one read of the platform signals into an ApsUIStateContainer of display strings.
 */
using System;
using APSCommon.Drivers;
using APSCommon.General;
using System.Collections;
using log4net;
using System.Xml;
using System.Xml.Serialization;
using PowerDataStructure;
using StateSignalMapping;
using System.IO;
using System.Reflection;

namespace APS_UI
{
    abstract class ApsManagerBase : IApsManager, IDisposable
    {
        #region Members
        /// <summary>
        /// Replaced by ConfigureDevice on every initialise and never cleared, so CloseDevice leaves
        /// the closed driver referenced.
        /// </summary>
        protected IAPSDriver _apsDriver;
        protected APSUISettings _settings;
        /// <summary>
        /// May be null; every call on it is guarded, so a manager built without a GUI simply skips
        /// notifications.
        /// </summary>
        private GuiEventManager _eventManager;
        #endregion

        #region Public Properties
        private readonly ILog _logger = LogManager.GetLogger(typeof(ApsManagerBase));
        /// <summary>
        /// Describe the current type of APS fixture by using static enum class
        /// </summary>
        public abstract APSVersion Version { get; }

        /// <summary>
        /// Describe the APS fixture end user instructions
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// The ApsUISettings class of manager
        /// </summary>
        public APSUISettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

        /// <summary>
        /// Get the current configuration string
        /// </summary>
        public abstract string ConfigurationString { get; }

        public abstract string[] GetConnectedDevices();
        #endregion

        #region Properties
        /// <summary>
        /// Returns whether the driver is connected to an APS.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (_apsDriver == null)
                    return false;
                // Each read calls InitializeComponent on the driver, using DeviceFullName rather
                // than the DeviceID that InitializeDevice uses. A missing driver or any exception
                // reads as not connected.
                try
                {
                    return _apsDriver.InitializeComponent(Settings.DeviceFullName);
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool IsPlatformWithBattary
        {
            get
            {
                try
                {
                    // Looks up the enum member named after the platform type and reads the
                    // HasBattery flag of its FieldNameAttribute. A member without that attribute,
                    // null settings or any other failure is logged as a warning and reads as
                    // false.
                    Type enumTypeName = typeof(PowerDataStructure.PlatformType);
                    PowerDataStructure.PlatformType platformType = Settings.PlatformType;
                    FieldNameAttribute attribute = (FieldNameAttribute)enumTypeName.GetMember(platformType.ToString())[0]
                                                   .GetCustomAttributes(typeof(FieldNameAttribute), false)[0];
                    return attribute.HasBattery;
                }
                catch
                {
                    _logger.Warn("Failing on checking for platforms with battery \n");
                    return false;
                }
            }
        }
        #endregion
        
        #region Constructor
        protected ApsManagerBase(GuiEventManager eventManager)
        {
            _eventManager = eventManager;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes and configures the driver. 
        /// </summary>
        /// <returns>True if the device was successfuly initialized.</returns>
        public bool InitializeAndConfigureDevice()
        {
            //Only one connection at a time is allowed.
            CloseDevice();
            try
            {
                // Configure must come first because it creates the driver that InitializeDevice
                // then opens with Settings.DeviceID. The GUI is told the outcome on both the
                // success and failure paths; failures are also logged and rethrown.
                ConfigureDevice();
                Boolean initialized = InitializeDevice();
                if(_eventManager!=null)
                    _eventManager.OnInfrequentChanges(initialized);
                return initialized;
            }
            catch (Exception ex)
            {
                if(_eventManager!=null)
                     _eventManager.OnInfrequentChanges(false);
                _logger.Warn("Failed to initialize APS", ex);
                throw;
            }
        }

        /// <summary>
        /// Terminates the driver connection.
        /// </summary>
        public void CloseDevice()
        {
            // Closing is best effort: with no driver it returns at once, and a driver error is
            // only logged at debug level, so Dispose and re-initialisation still proceed.
            if (_apsDriver == null)
                return;
            try
            {
                _apsDriver.CloseComponent();
            }
            catch (Exception exc)
            {
                _logger.Debug("Error in closing " + Description + " connection: " + exc.Message, exc);
            }
        }

        /// <summary>
        /// Returns a state container that holds the current states.
        /// </summary>
        /// <returns></returns>
        public ApsUIStateContainer GetCurrentStates()
        {
            ApsUIStateContainer result = new ApsUIStateContainer();
            try
            {
                
                // The signals are read once, and the same BitArray is decoded for every state, so
                // all fields describe one snapshot rather than several reads.
                BitArray platformSignals = GetPlatformSignals();
                result.PlatformSignals = platformSignals;

                result.SystemState = GetState<SystemState>(platformSignals);

                result.DeepSxStr = GetStateStringValue<DeepSleepState>(platformSignals);

                result.MeStateStr = GetStateStringValue<MeState>(platformSignals);

                result.S0IxStateStr = GetStateStringValue<S0IxState>(platformSignals);

                result.PgStateStr = GetStateStringValue<PgState>(platformSignals);

                result.SystemPostCodeStr = GetPostCodeString();
                string[] inexes = new string[ApsUIStateContainer.NUM_OF_INEX_SIGNALS];
                for (int i = 0; i < ApsUIStateContainer.NUM_OF_INEX_SIGNALS; i++)
                {
                    try
                    {
                        // Relies on the Inex members of ExtendedSignals being consecutive: i = 0
                        // gives Inex1 and i = 4 gives Inex1 + 4. A failure on one signal only
                        // marks that slot N/A.
                        inexes[i] = this.GetExtendedSignalState(platformSignals, ExtendedSignals.Inex1 + i).ToString();
                    }
                    catch (Exception)
                    {
                        inexes[i] = "N/A";
                    }
                }
                result.UpdateInexesStr(inexes);
                return result;
            }
            catch (Exception exc)
            {
                _logger.Error("Failed to updated signals because APS is not Initialize or not connected.\n ", exc);
                // Any other failure, such as a driver not yet created, yields a fresh container
                // whose display strings read N/A.
                return new ApsUIStateContainer();
            }

        }

        /// <summary>
        /// Validate that XML file passes the XMLSerializer type of class PlatformMapping in xmls
        /// </summary>
        /// <param name="fullPath">The xml file name + file extension</param>
        /// <returns></returns>
        public virtual bool CheckFileIsLegalXml(string fullPath)
        {
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(PlatformSignalMapping));
                // A relative path is resolved against the executing assembly's folder;
                // Path.Combine returns an absolute second argument unchanged.
                string executableLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                
                using (FileStream file = File.OpenRead(Path.Combine(executableLocation, fullPath)))
                using (XmlReader reader = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    return deserializer.Deserialize(reader) is PlatformSignalMapping;
                }
            }
            catch
            {
                return false;
            }
        }

        public virtual APSUISettings CreateDefaultApsUISettings()
        {
            return new APSUISettings(Version);
        }
        #endregion
        
        #region signals and states Public Methods
        public BitArray GetPlatformSignals()
        {
            return _apsDriver.GetPlatformSignals();
        }

        public SignalState GetExtendedSignalState(BitArray platformSignals, ExtendedSignals extendedSignal)
        {
            return _apsDriver.GetExtendedSignalState(platformSignals, extendedSignal);
        }
        /// <summary>
        /// Query the extended signal value
        /// </summary>
        /// <param name="extendedSignal"></param>
        /// <returns></returns>
        public SignalState GetExtendedSignalState(ExtendedSignals extendedSignal)
        {
            return _apsDriver.GetExtendedSignalState(extendedSignal);
        }
        /// <summary>
        /// Set the extend signal as enable/disable
        /// </summary>
        /// <param name="extendedSignal"></param>
        /// <param name="status"></param>
        public void SetExtendedSignalState(ExtendedSignals extendedSignal, EnablementStatus status)
        { 
            _apsDriver.SetExtendedInputEnablementStatus(extendedSignal, status); 
        }

        public T GetState<T>(BitArray platformSignals) where T : struct
        {
            return _apsDriver.GetState<T>(platformSignals);
        }

        public T GetState<T>() where T : struct
        {
            return _apsDriver.GetState<T>();
        }

        public string GetPostCodeString()
        {
            try
            {
                int postCodeAsInt = _apsDriver.ReadPort80();
                // Only the low 16 bits are kept and printed as four upper-case hex digits. For
                // example, 0x1234ABCD gives "ABCD", 0x7 gives "0007" and -1 gives "FFFF". A read
                // failure gives "N/A".
                return String.Format("{0:X4}", (postCodeAsInt & 0x0000FFFF)).ToUpper();
            }
            catch (Exception)
            {
                return "N/A";
            }
        }

        #endregion

        #region APS Operations Public Methods

        #region Power Source and POWER/RESET Buttons

        public uint GetApsRelaysBytes()
        {
            // Returns the raw relay bits so GetPowerSource(uint) and IsConnectorSet can be
            // evaluated against one reading.
            return _apsDriver.GetCurrentAPSRelayBits();
        }

        public PowerSource GetPowerSource(uint relayOutBytes)
        {
            return _apsDriver.GetPowerSource(relayOutBytes);
        }

        /// <summary>
        /// Returns the current power source.
        /// </summary>
        /// <returns></returns>
        public PowerSource GetPowerSource()
        {
            return this._apsDriver.GetPowerSource();
        }

        /// <summary>
        /// Set the current power source of the APS to a specific power source.
        /// </summary>
        /// <param name="powerSource"></param>
        public void SetPowerSource(PowerSource powerSource)
        {
            _apsDriver.SetPowerSource(powerSource);
        }

        public void PressPower(int delay = 0)
        {
            // A zero or negative delay means the configured short hold time; a positive value goes
            // to the driver as given.
            delay = delay <= 0 ? Settings.ShortPowerHoldTime : delay;
            
            _apsDriver.PowerButton(delay);
        }

        public void UnconditionalPowerDown()
        {
            _apsDriver.UnconditionalPowerDown();
        }

        public void PressReset(int delay = 0)
        {
            // Same rule as PressPower, with ShortResetHoldTime as the default.
            delay = delay <= 0 ? Settings.ShortResetHoldTime : delay;
            _apsDriver.ResetButton(delay);
        }

        public void ClearCmos()
        {
            // Without settings both configurable delays fall back to 10000. The second and fourth
            // arguments are fixed at 8000 and 2000 regardless of the settings.
            int firstDelay = _settings == null ? 10000 : Settings.ClearCmosDelayAfterFirstG3;
            int secondDelay = _settings == null ? 10000 : Settings.ClearCmosDelayAfterSecondG3;
            _apsDriver.ClearCmos(firstDelay,8000,secondDelay,2000);
        }

        #endregion

        #region Connectors

        public void ConnectConnector(APSConnector connector)
        {
            _apsDriver.ConnectConnector(connector);
        }

        public void DisconnectConnector(APSConnector connector)
        {
            _apsDriver.DisconnectConnector(connector);
        }

        public bool IsConnectorSet(APSConnector connector, uint relayBytes)
        {
            return _apsDriver.IsConnectorSet(connector, relayBytes);
        }

        public bool IsConnectorEnabled(APSConnector connector)
        {
            return _apsDriver.IsConnectorEnabled(connector);
        }

        #endregion

        #region USB Switch

        /// <summary>
        /// Get the current active output of the USB switch
        /// </summary>
        public UsbSwitchOut GetActiveUsbSwitchOut()
        {
            return this._apsDriver.GetActiveUsbSwitchOut();
        }

        /// <summary>
        /// Set the current active output of the USB switch
        /// </summary>
        public void SetActiveUsbSwitchOut(UsbSwitchOut usbSwitch)
        {
            _apsDriver.SetActiveUsbSwitchOut(usbSwitch);
        }

        #endregion

        #endregion

        #region SPI Operations

        public ISpiDriver GetSpiDriver()
        {
            return _apsDriver.GetSpiDriver();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Disposing only closes the connection; the settings stay, and a later
            // InitializeAndConfigureDevice builds a fresh driver.
            CloseDevice();
        }

        #endregion

        #region Protected Methods
        protected virtual void ConfigureDevice()
        {
            // Every configure takes a new driver from the factory, replacing the reference that
            // CloseDevice has just closed.
            _apsDriver = APSDriverFactory.GetDriver(this.Version);
            _apsDriver.ConfigureAPS(Settings);
        }
        #endregion

        #region Private Methods
        private bool InitializeDevice()
        {
            return _apsDriver.InitializeComponent(Settings.DeviceID);
        }

        private string GetStateStringValue<T>(BitArray platformSignals) where  T:struct
        {
            T stat = GetState<T>(platformSignals);
            String stateStr = String.Empty;
            try
            {
                // Enum.GetName throws when T is not an enum, and that becomes N/A. For a value
                // with no named member it returns null; the container's setters then throw when
                // parsing it, and GetCurrentStates falls back to an empty container.
                stateStr = Enum.GetName(typeof(T), stat);
            }
            catch (Exception)
            {
                stateStr = "N/A";
            }
            return stateStr;

        }


        #endregion
    }
}
