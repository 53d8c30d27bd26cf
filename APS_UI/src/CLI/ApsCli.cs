/*
 * Runs one command-line request against an APS board and reports the outcome on the console.
 * RunCommand matches the first argument to a Commands member, ignoring case, and checks the
 * argument count. For commands that need the board it first initializes the device, then hands off
 * to a handler in its own switch or, for every member it does not list, to RunCommandAps3Only.
 * Handlers end in Finalization, which closes the device when the command opened it. One shared
 * instance holds the manager taken from the factory until init or initDev swaps its manager or
 * settings, and its finalizer restores the console color saved at construction.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

using log4net;

using APSCommon.General;
using PowerDataStructure;

namespace APS_UI.CLI
{
    /// <summary>
    /// This is a singelton calss that represet the command line singelton.
    /// </summary>
    [Serializable]
    public class ApsCli
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ApsCli));
        /// <summary>
        /// Recognized only as the first argument. Usage is printed whenever it comes first, but the
        /// call reports success only when it is the sole argument.
        /// </summary>
        const string USAGE_SYMBOL = "/?";
        /// <summary>
        /// Created by the first GetInstance call and reused by every later call, so a manager
        /// chosen by init stays in place for later RunCommand calls on the same instance.
        /// </summary>
        static ApsCli _instance;
        
        /// <summary>
        /// Starts as the factory's default manager. InitDeviceCommand replaces it with a manager
        /// for the version it is asked for, and CliInitAps3Dev swaps only its Settings.
        /// </summary>
        IApsManager _apsMgr;
        /// <summary>
        /// Console color at construction. PrintOutUsage and WriteToConsoleSupportVersions overwrite
        /// Console.ForegroundColor, and the finalizer puts this value back.
        /// </summary>
        readonly ConsoleColor _fgColor;
        /// <summary>
        /// Holds the list from the last getDev command; nothing else in this class reads it.
        /// </summary>
        string[] _deviceArray;

        /// <summary>
        /// Member names are the command words typed by the user. Enum.Parse in RunCommand ignores
        /// case, so "PWR" selects pwr. Members missing from RunCommand's switch are dispatched to
        /// RunCommandAps3Only.
        /// </summary>
        internal enum Commands
        {
            // Both, these commands only works for Aps version 0 and version 3
            identify, getDev, initDev, init,

            // Power Management
            acdc, ac, dc, g3, pwr, rst, upwr, cmos,
            
            // APS 3 commands
            connect, disconnect,

            // Get information
            s, inex, delay, p, ver, postcode, upgrade, setActiveUSB, getActiveUSB
        }
 
        /// <summary>
        /// Private, so GetInstance is the only way to get an instance.
        /// </summary>
        ApsCli()
        {
            // Null is passed where the window passes its event manager, because nothing in the
            // console front end listens for state changes.
            _apsMgr = ApsManagerFactory.GetDefaultApsManager(null);

            _fgColor = Console.ForegroundColor;
        }

        /// <summary>
        /// Runs only when the runtime finalizes the instance, not when a command finishes. It
        /// undoes the color changes made while printing usage and disposes whichever manager was
        /// held last.
        /// </summary>
        ~ApsCli()
        {
            Console.ForegroundColor = _fgColor;
            if (_apsMgr != null)
            {
                _apsMgr.Dispose();
            }
        }

        public static ApsCli GetInstance()
        {
            return _instance ?? (_instance = new ApsCli());
        }

        /// <summary>
        /// Parses the command line and runs the command.
        /// </summary>
        /// <param name="args">argument array</param>
        /// <returns></returns>
        public bool RunCommand(string[] args)
        {
            // Set only for commands that need the device. It tells Finalization to close the
            // device, including on the exception path.
            var closeAps = false;

            // Any exception thrown by parsing or a handler ends in the catch below, which prints
            // the message and the help text and returns false. With an empty args array, the read
            // of args[0] throws here and is handled the same way.
            try
            {
                // Get Usage
                if (args[0] == USAGE_SYMBOL)
                {
                    PrintOutUsage();
                    return args.Length == 1;
                }

                // getting the first argument
                var strCommand = args[0];

                // get the Command
                Commands command;

                try
                {
                    // Enum.Parse also accepts numeric text. "3" selects init, the fourth member,
                    // and an undefined number such as "99" parses but is then refused by
                    // VerifyArgumentsLength's default branch.
                    command = (Commands)Enum.Parse(typeof(Commands), strCommand, true);
                }
                catch (Exception ex)
                {
                    _logger.Error(@"Wrong command line " + ex.Message + "\n", ex);
                    ConsoleManagment.WrongCommand(strCommand);
                    return false;
                }

                // check if the length of the arguments are ok
                if (!VerifyArgumentsLength(command, args.Length))
                {
                    // The argument count includes the command word, so "pwr 500" has length 2.
                    ConsoleManagment.WrongArguments(command);
                    return false;
                }

                // check if this command needs a device
                if (IsDeviceNeeded(command))
                {
                    // init and initDev skip the initialization that follows, because they choose
                    // settings first and initialize the device themselves.
                    closeAps = true;

                    // init in not the first command
                    if (!IsInitCommand(command) && !_apsMgr.InitializeAndConfigureDevice())
                    {
                        ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "ERROR: Intel® APS Software Failed to initialize " + _apsMgr.Version);
                        // The device is closed even though initialization failed, because closeAps
                        // is already true.
                        return Finalization(false, true);
                    }
                }

                // Run Command
                switch (command)
                {
                    case Commands.init:
                        // Returns directly because InitDeviceCommand calls Finalization itself on
                        // its success and init-failure paths.
                        return InitDeviceCommand(command, args);

                    case Commands.p:
                        // p is one of the commands IsDeviceNeeded exempts, so the configuration
                        // string is printed without initializing the board.
                        ConsoleManagment.PrintCliMessage(ConsoleColor.Green, false, _apsMgr.ConfigurationString);
                        break;

                    case Commands.s:
                        GetStatesCommand();
                        break;

                    case Commands.postcode:
                        ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "Post Code: " + _apsMgr.GetPostCodeString());
                        break;

                    case Commands.delay:
                        Delay(command, args);
                        break;

                    // acdc and dc pass checkBattary, so on a platform without a battery they print
                    // a red message and do not change the power source. ac and g3 are never
                    // checked.
                    case Commands.acdc:
                        SetPowerSourceCommand(PowerSource.AcOrBattery, "ACDC", true);
                        break;

                    case Commands.ac:
                        SetPowerSourceCommand(PowerSource.Ac, "AC Only");
                        break;

                    case Commands.dc:
                        SetPowerSourceCommand(PowerSource.DcOrBattery, "DC Only", true);
                        break;

                    case Commands.g3:
                        SetPowerSourceCommand(PowerSource.G3, "G3");
                        break;

                    case Commands.pwr:
                        // A bad hold-time argument returns false here after closing the device.
                        if (!PressPower(args))
                        {
                            return Finalization(false, closeAps);
                        }
                        break;
                        
                    case Commands.rst:
                        if (!PressReset(args))
                        {
                            return Finalization(false, closeAps);
                        }
                        break;

                    case Commands.upwr:
                        ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "Unconditional Power Down");
                        _apsMgr.UnconditionalPowerDown();
                        break;
                    
                    case Commands.cmos:
                        // The instructions come from the current settings and are printed before
                        // the clear is issued.
                        var strMessage = _apsMgr.Settings.GetClearCmosMessage();

                        ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, @"Clear CMOS:" + Environment.NewLine + strMessage);
                        _apsMgr.ClearCmos();
                        break;

                    case Commands.connect:
                        // An unknown connector name is reported inside GetExConnector, and then no
                        // connect call is made.
                        RunConnectCommand(args);
                        break;

                    case Commands.disconnect:
                        RunDisconnectCommand(args);
                        break;

                    default:
                        // identify, getDev, initDev, inex, ver, upgrade, setActiveUSB and
                        // getActiveUSB all land here. That method calls Finalization itself.
                        return RunCommandAps3Only(command, closeAps, args);
                }
            }
            catch (Exception ex)
            {
                // Logged with the stack trace, and the user gets the message plus the general help
                // text.
                _logger.Error(@"Error running command line " + ex.Message + "\n", ex);

                ConsoleManagment.PrintCliMessage(ConsoleColor.Red, false, "EXCEPTION: " + ex.Message);
                ConsoleManagment.PrintHelpMessage();

                return Finalization(false, closeAps);
            }

            // Reached by every case that breaks out of the switch.
            return Finalization(true, closeAps);
        }

        /// <summary>
        /// Closes the device only when closeAps is set, then passes returnStatus through, so
        /// callers can close and return in one statement.
        /// </summary>
        private bool Finalization(bool returnStatus, bool closeAps)
        {
            if (closeAps)
            {
                _apsMgr.CloseDevice();
            }

            return returnStatus;
        }

        /// <summary>
        /// Get states for Me,G3, Pg, DeepSx
        /// </summary>
        private void GetStatesCommand()
        {
            // Get SystemState
            var strsystemState = GetStateStringValue<SystemState>();

            // Get PowerSource
            var strpowerState = "N/A";

            // Get ME state
            var strMeState = GetStateStringValue<MeState>();
            
            // Get Pg state
            var strPgState = GetStateStringValue<PgState>();

            // Get DeepSx state
            var strDeepSxState = GetStateStringValue<DeepSleepState>();

            // Get S0Ix state
            var strS0IxState = GetStateStringValue<S0IxState>();

            // Power source is read apart from the enum states because GetPowerSource is not a
            // GetState call. When it fails, the value stays "N/A" and the other states are still
            // printed.
            try
            {
                strpowerState = _apsMgr.GetPowerSource().ToString();
            }
            catch (Exception ex)
            {
                _logger.Info(@"Error while getting PowerSource", ex);
            }

            // In the format, "{{{0}}}" prints the value in literal braces, so a value X appears as
            // "{X}".
            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "System State: {{{0}}}\nPower Source: {{{1}}}\nME State: {{{2}}}\nPG State: {{{3}}}\nDeepSx State: {{{4}}}\nS0Ix State: {{{5}}}",
                strsystemState, strpowerState, strMeState, strPgState, strDeepSxState, strS0IxState);
        }

        private bool SetPowerSourceCommand(PowerSource powerSource, string outputString, bool checkBattary=false)
        {
            // Only the commands that can leave the platform on battery power ask for this check.
            if (checkBattary && !_apsMgr.IsPlatformWithBattary)
            {
                ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "This command is not supported with current configuration (DC is enabled only for Mobile platforms)");
                return false;
            }

            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, outputString);
            _apsMgr.SetPowerSource(powerSource);
            return true;
        }

        /// <summary>
        /// Get State
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private string GetStateStringValue<T>() where T : struct
        {
            // Reads one state as the enum type T and turns it into its member name.
            var strState = string.Empty;

            try
            {
                var state = _apsMgr.GetState<T>();
                // Enum.GetName gives null when the value matches no named member. When T is not an
                // enum type it throws, which the catch turns into "N/A".
                strState = Enum.GetName(typeof(T), state);
            }
            catch (Exception ex)
            {
                _logger.Info(@"Error while getting " + typeof(T).Name, ex);
                strState = "N/A";
            }

            return strState;
        }

        private void RunDisconnectCommand(string[] args)
        {
            APSConnector connecter;

            // Prints and connects only when the argument names a connector. Otherwise
            // GetExConnector has already logged the error and printed it.
            if (GetExConnector(args, out connecter))
            {
                ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "Disconnect " + connecter);
                _apsMgr.DisconnectConnector(connecter);
            }
        }

        private void RunConnectCommand(string[] args)
        {
            APSConnector connecter;

            if (GetExConnector(args, out connecter))
            {
                ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "Connect " + connecter);
                _apsMgr.ConnectConnector(connecter);
            }
        }

        private bool PressPower(string[] args)
        {
            int holdtime;
            // With no second argument, the hold time is the short-press default from the settings,
            // so "pwr" and "pwr 800" both succeed while "pwr 0" or "pwr x" is refused.
            if (TryGetButtonHoldTime(args, _apsMgr.Settings.ShortPowerHoldTime, out holdtime))
            {
                ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "PWR with holdtime = " + holdtime + " (ms)");
                _apsMgr.PressPower(holdtime);
                return true;
            }

            ConsoleManagment.WrongArguments(Commands.pwr);
            return false;
        }

        private bool PressReset(string[] args)
        {
            int holdtime;
            // Same rule as PressPower, but the default comes from the reset hold time in the
            // settings.
            if (TryGetButtonHoldTime(args, _apsMgr.Settings.ShortResetHoldTime, out holdtime))
            {
                ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "RST with holdtime = " + holdtime + " (ms)");
                _apsMgr.PressReset(holdtime);
                return true;
            }
            ConsoleManagment.WrongArguments(Commands.rst);
            return false;
        }

        /// <summary>
        /// Run Init command
        /// </summary>
        /// <param name="args"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        private bool InitDeviceCommand(Commands command, string[] args)
        {
            // Enum.TryParse ignores case and also accepts numeric text for the version in args[1].
            APSVersion apsVersion;
            var deviceId = string.Empty;

            // parse the APS version
            if (!Enum.TryParse(args[1], true, out apsVersion))
            {
                ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "Failed to Init invalid argument for Intel® APS version");
                return false;
            }

            // Repeats the range check of VerifyArgumentsLength, which already allows only 2 or 3
            // arguments for init.
            if (args.Length > 3)
            {
                ConsoleManagment.WrongArguments(command);
                return false;
            }

            if (args.Length == 3)
            {
                // The optional third argument is the device ID. With only two arguments, the ID
                // stays empty.
                deviceId = args[2];
            }

            // Swaps the instance's manager for one of the requested version. Later commands on
            // this instance use the new manager.
            _apsMgr = ApsManagerFactory.SetApsDriverType(apsVersion, null);
            if (_apsMgr == null)
            {
                // Thrown to RunCommand's catch, which prints the message and the help text.
                throw new APSException("No APS manager available for " + apsVersion);
            }

            // Fresh default settings with only the requested ID set. A stored entry that
            // FindApsSettings matches to them is used instead, so saved values are reused.
            var newSettings = _apsMgr.CreateDefaultApsUISettings();
            newSettings.DeviceID = deviceId;

            // check whether there is a device to match the device ID or use default device.
            _apsMgr.Settings = APSSettingsList.Me.FindApsSettings(newSettings) ?? newSettings;

            // Initialization happens only after the settings are chosen, which is why RunCommand
            // skips its own initialization for init.
            if (!_apsMgr.InitializeAndConfigureDevice())
            {
                ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "ERROR: Intel® APS Software Failed to initialize " + _apsMgr.Settings.ApsVersion);
                return Finalization(false, true);
            }

            // Marked only after a successful initialization, so the saved entry records this board
            // as the selected one.
            _apsMgr.Settings.SelectedAPS = true;

            // save to the list if its not exist
            APSSettingsList.Me.AddSettingsIfNotExists(_apsMgr.Settings);

            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "Initialized " + _apsMgr.Settings.ApsVersion + " successfully.");
            // Reads the system state right after initialization as a quick check that the board
            // answers.
            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, false, "\t  System State:(" + _apsMgr.GetState<SystemState>() + ")");

            return Finalization(true, true);
        }

        bool RunCommandAps3Only(Commands command, bool closeAps, string[] args)
        {
            // The manager must both report version APS3 and implement IAps3FuncManger. If either
            // is missing, every command routed here is refused, getDev and upgrade included.
            var iAps3FuncManger = _apsMgr as IAps3FuncManger;
            if (_apsMgr.Version != APSVersion.APS3 || iAps3FuncManger == null)
            {
                ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "ERROR: Command not supported in current version.");
                return Finalization(false, closeAps);
            }

            switch (command)
            {
                case Commands.getDev:
                    // getDev is exempt from initialization in RunCommand, so the list is read
                    // without opening a particular device.
                    _deviceArray = _apsMgr.GetConnectedDevices();

                    if (_deviceArray.Length < 1)
                    {
                        ConsoleManagment.PrintCliMessage(ConsoleColor.DarkMagenta, true, "No connected devices.");
                    }
                    else
                    {
                        var strBuilder = new StringBuilder();
                        foreach (var device in _deviceArray)
                        {
                            strBuilder.AppendLine("\t" + device);
                        }

                        ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "Connected Devices: \n" + strBuilder);
                    }
                    break;

                case Commands.initDev:
                    // Initializes the named device. CliInitAps3Dev reports its outcome only on the
                    // console, and this case then returns Finalization(true, closeAps).
                    CliInitAps3Dev(args[1]);
                    break;

                case Commands.identify:
                    ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, " LEDs blinking for 10 seconds ...");
                    iAps3FuncManger.IdentifyConnectedDeviceIfAvailable();
                    break;

                case Commands.inex:
                    // The signals are read once and all five Inex values come from the same array,
                    // so they describe one moment.
                    var stateArr = _apsMgr.GetPlatformSignals();

                    var inex1State = _apsMgr.GetExtendedSignalState(stateArr, ExtendedSignals.Inex1);
                    var inex2State = _apsMgr.GetExtendedSignalState(stateArr, ExtendedSignals.Inex2);
                    var inex3State = _apsMgr.GetExtendedSignalState(stateArr, ExtendedSignals.Inex3);
                    var inex4State = _apsMgr.GetExtendedSignalState(stateArr, ExtendedSignals.Inex4);
                    var inex5State = _apsMgr.GetExtendedSignalState(stateArr, ExtendedSignals.Inex5);
                    ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true,
                                  "Inex1 (Deep-Sx) State: {{" + inex1State +
                           "}}, Inex2 State: {{" + inex2State +
                           "}}, Inex3 State: {{" + inex3State +
                           "}}, Inex4 State: {{" + inex4State +
                           "}}, Inex5 State: {{" + inex5State + "}}, ");
                    break;

                case Commands.ver:
                    // Printed without a timestamp prefix flag, like the configuration in the p
                    // command.
                    ConsoleManagment.PrintCliMessage(ConsoleColor.Green, false, "Code Version: " + iAps3FuncManger.GetCodeVersion());
                    break;

                // Has its own try so an update failure is reported as an FPGA error rather than
                // through the general help path.
                case Commands.upgrade:
                    try
                    {
                        var strFilePath = args[1];
                        // A relative path is resolved against the process's current directory by
                        // Path.GetFullPath.
                        if (!System.IO.Path.IsPathRooted(strFilePath))
                        {
                            strFilePath = System.IO.Path.GetFullPath(args[1]);
                        }

                        if (!iAps3FuncManger.UpdateApsFpgaVersion(strFilePath))
                        {
                            ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "FPGA Code Update Failed");
                            // Returns without Finalization. upgrade is exempt in IsDeviceNeeded,
                            // so closeAps is false here in any case.
                            return false;
                        }

                        ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "FPGA Code Update Done Successfully");
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(@"FPGA Code Update Failed: " + ex.Message + "\n", ex);
                        ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "FPGA Code Update Failed: " + ex.Message);
                        return Finalization(false, closeAps);
                    }
                    break;

                case Commands.setActiveUSB:
                    // Lowercased because SetActiveUsb compares only against lowercase names, so
                    // "USB1" and "Usb1" both work.
                    var usbSwitch = args[1].ToLower();
                    if (!SetActiveUsb(usbSwitch))
                    {
                        return Finalization(false, closeAps);
                    }
                    break;

                case Commands.getActiveUSB:
                    // The value returned by the manager is printed with its own ToString.
                    var activeUsb = _apsMgr.GetActiveUsbSwitchOut();
                    ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "The Active USB switch is " + activeUsb);
                    break;
            }

            // Reached by every case that breaks out of the switch, including a failed initDev.
            return Finalization(true, closeAps);
        }

        /// <summary>
        /// Sets the Active USB switch
        /// </summary>
        /// <param name="usbSwitch">USB switch parameter from the CLI.</param>
        /// <returns>true if the parameter is correct, false otherwise.</returns>
        bool SetActiveUsb(string usbSwitch)
        {
            // Only "usb1" and "usb2" are accepted. The confirmation message upper-cases the
            // argument, so "usb2" is shown as "USB2".
            switch (usbSwitch)
            {
                case "usb1":
                    _apsMgr.SetActiveUsbSwitchOut(UsbSwitchOut.USB_1);
                    break;

                case "usb2":
                    _apsMgr.SetActiveUsbSwitchOut(UsbSwitchOut.USB_2);
                    break;

                default:
                    // A bad parameter makes the caller return false after closing the device.
                    ConsoleManagment.PrintCliMessage(ConsoleColor.Red, false, "ERROR: USB switch parameter is wrong.");
                    return false;
            }

            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "The active USB switch was set to " + usbSwitch.ToUpper());
            return true;
        }

        /// <summary>
        /// Like InitDeviceCommand, but it keeps the current manager and matches stored settings by
        /// DeviceFullName instead of DeviceID.
        /// </summary>
        private bool CliInitAps3Dev(string cliDeviceName)
        {
            // copy the settings
            var newSettings = _apsMgr.CreateDefaultApsUISettings();
            newSettings.DeviceFullName = cliDeviceName;

            // check whether there is a device to match the device ID or use default device.
            _apsMgr.Settings = APSSettingsList.Me.FindApsSettings(newSettings) ?? newSettings;

            if (!_apsMgr.InitializeAndConfigureDevice())
            {
                // A failed initialization only prints a message. Nothing is saved, and the method
                // still returns true.
                ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "ERROR: Intel® APS version 3 " + _apsMgr.Settings.DeviceFullName + " initialization has failed.");
            }
            else
            {
                // mark as selected
                _apsMgr.Settings.SelectedAPS = true;

                // save to the list
                APSSettingsList.Me.AddSettingsIfNotExists(_apsMgr.Settings);

                // The formatted text reads as "initialized <product> Device: '<name>'".
                var message = String.Format("initialized {0} Device: '{1}'", "Intel® APS", _apsMgr.Settings.DeviceFullName);

                ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, message);
            }

            // Returns true on both branches, so callers cannot tell success from failure through
            // this value.
            return true;
        }

        static bool IsDeviceNeeded(Commands command)
        {
            // Only these four commands run without initializing the board. Every other command is
            // initialized in RunCommand, except init and initDev, which initialize themselves.
            if (command == Commands.getDev || command == Commands.delay || command == Commands.p || command == Commands.upgrade)
            {
                return false;
            }
            return true;
        }

        static bool IsInitCommand(Commands command)
        {
            // These two commands choose their own settings before initializing, so RunCommand must
            // not initialize the old settings first.
            if (command == Commands.init || command == Commands.initDev)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// delay command
        /// </summary>
        /// <param name="args"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        static void Delay(Commands command, string[] args)
        {
            // check if its ok
            if (args.Length < 2)
            {
                // Never reached through RunCommand, which already requires exactly two arguments
                // for delay.
                ConsoleManagment.WrongArguments(command);
                return;
            }

            double time;
            // Parsed with the current culture's number format, so the decimal separator follows
            // the system settings.
            if (!double.TryParse(args[1], out time))
            {
                ConsoleManagment.WrongArguments(command);
                return;
            }

            // check if its ok
            if (time <= 0.0)
            {
                // Zero is refused too, although the message says the time should be non-negative.
                ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "Invalid time to delay. Delay time should be non negative number.");
                return;
            }

            // Keeps time * 1000 below int.MaxValue so the cast to milliseconds cannot overflow.
            // The bound is about 2147483.647 seconds, and "delay 2.5" sleeps 2500 ms.
            if (time >= int.MaxValue / 1000.0)
            {
                // Integer division, so the printed limit is 2147483 seconds.
                ConsoleManagment.PrintCliMessage(ConsoleColor.Red, true, "Invalid time to delay. Delay time should be less than " + int.MaxValue / 1000 + " seconds.");
                return;
            }

            // The cast to int truncates, so a delay under one millisecond, such as 0.0004 seconds,
            // passes the checks but sleeps 0 ms.
            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, true, "Delay for " + time + " seconds");

            // delay for wanted time
            Thread.Sleep((int)(time * 1000));
        }

        static bool TryGetButtonHoldTime(string[] args, int defaultValue, out int holdtime)
        {
            // Length 2 means the command word plus a hold time. Any positive integer is accepted
            // here, without the range printed in the usage text.
            if (args.Length == 2)
            {
                return int.TryParse(args[1], out holdtime) && (holdtime > 0);
            }

            // Reached with only the command word, so the caller's default applies.
            holdtime = defaultValue;
            return true;
        }

        /// <summary>
        /// This function matches the string to the connector
        /// </summary>
        /// <param name="args"></param>
        /// <param name="connector"></param>
        /// <returns></returns>
        bool GetExConnector(string[] args, out APSConnector connector)
        {
            // Placeholder so the out parameter is set on every path. It is overwritten when a name
            // matches.
            connector = APSConnector.EXT1;
            bool customName = false;

            try
            {
                // Relay custom names are compared without regard to case. If several relays share
                // the name, the loop leaves the last one's connector.
                var relayEx = _apsMgr.Settings.RelaysEx.Where(r => r.CustomName.Equals(args[1], StringComparison.OrdinalIgnoreCase));
                foreach (var rEx in relayEx)
                {
                    // Index is an offset from EXT1, so Index 2 gives the member two places after
                    // EXT1.
                    connector = APSConnector.EXT1 + rEx.Index;
                    customName = true;
                }

                // The enum name is tried only when no custom name matched, and it also accepts
                // numeric text. In both cases, values at or after Usb1S are refused.
                if ((!customName && !Enum.TryParse(args[1], true, out connector)) || (connector >= APSConnector.Usb1S))
                {
                    throw new APSException(string.Format("The string {0} is not a legal connector", args[1]));
                }
            }
            catch(Exception ex)
            {
                _logger.Error(@"Error getting external connector", ex);
                // Receives the whole command line and the offending token so both can be shown.
                ConsoleManagment.WrongArgument(string.Join(" ", args), args[1]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check number of arguments
        /// </summary>
        /// <param name="command"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        static bool VerifyArgumentsLength(Commands command, int length)
        {
            // The length counts the command word, so it is at least 1 whenever args has an
            // element.
            if (length < 1)
            {
                return false;
            }

            // Values that parsed from numbers but match no member fall to the default branch and
            // are refused.
            switch (command)
            {
                case Commands.identify:
                case Commands.getDev:
                case Commands.acdc:
                case Commands.ac:
                case Commands.dc:
                case Commands.g3:
                case Commands.upwr:
                case Commands.cmos:
                case Commands.s:
                case Commands.inex:
                case Commands.p:
                case Commands.ver:
                case Commands.postcode:
                case Commands.getActiveUSB:
                    if (length != 1)
                    {
                        return false;
                    }
                    break;

                case Commands.init:
                    // Command, version and an optional device ID.
                    if (length < 2 || length > 3)
                    {
                        return false;
                    }
                    break;

                case Commands.pwr:
                case Commands.rst:
                    // The lower bound never fails here because lengths under 1 were already
                    // refused above.
                    if (length < 1  || length > 2)
                    {
                        return false;
                    }
                    break;

                case Commands.initDev:
                case Commands.connect:
                case Commands.disconnect:
                case Commands.delay:
                case Commands.upgrade:
                case Commands.setActiveUSB:
                    // Each of these takes exactly one argument after the command word.
                    if (length != 2)
                    {
                        return false;
                    }
                    break;

                default:
                    return false;
            }

            return true;  
        }

        static string GetSupportedConnectors()
        {
            // All connector names except the last in value order, because the list is reversed,
            // its first entry dropped and reversed back. For names A, B, C this gives "A, B".
            return string.Join(", ", Enum.GetNames(typeof(APSConnector)).Reverse().Skip(1).Reverse());
        }

        /// <summary>
        /// Prints out to the command line usage and commands
        /// </summary>
        static void PrintOutUsage()
        {
            // Leaves the console white. The color saved at construction returns only through the
            // finalizer.
            Console.ForegroundColor = ConsoleColor.White;
            ConsoleManagment.PrintApplicationDetails();

            ConsoleManagment.WriteLineToConsole("");
            ConsoleManagment.WriteLineToConsole(@"Usage:");
            ConsoleManagment.WriteLineToConsole(Process.GetCurrentProcess().ProcessName + " <command> <command arguments>");
            ConsoleManagment.PrintCliMessage(ConsoleColor.Yellow, false, "Examples are at the end.");
            ConsoleManagment.WriteLineToConsole("");
            ConsoleManagment.WriteLineToConsole(@"The commands are:");

            // Placeholders {2} and {3} both receive APS3.
            ConsoleManagment.WriteLineToConsole(@"  {0} <a> <i>" + "\t Initializes {1} devices.\n" +
                              "\t\t Arguments:\n" +
                              "\t\t For {2} device, add '{2}' in <a> argument, and do not add\n" +
                              "\t\t any more arguments.\n" +
                              "\t\t For {3} device, add '{3}' in <a> argument, and add its \n" +
                              "\t\t specific DeviceId in <i> argument, or add nothing to init\n" +
                              "\t\t the default device.\n" +
                              "\t\t Note: This command is used to initialize the device, and\n" +
                              "\t\t should be used in the beginning of any script.",

                                Commands.init, "Intel® APS", APSVersion.APS3, APSVersion.APS3);

            ConsoleManagment.WriteLineToConsole(@"  {0} <d>" + "\t Initializes {1} device <d> by name.",
                                Commands.initDev, APSVersion.APS3);
            // Adds a cyan note to the previous entry, printed by WriteToConsoleSupportVersions.
            WriteToConsoleSupportVersions(APSVersion.APS3);
            ConsoleManagment.WriteLineToConsole("\t\t Note: This command also updates the config file and \n\t\t the device <d> will be active for the next command.");

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t Print to console all the connected devices.",
                                Commands.getDev);
            WriteToConsoleSupportVersions(APSVersion.APS3);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Connects AC and DC power sources.", Commands.acdc);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Connects AC only.", Commands.ac);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Connects DC only.", Commands.dc);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Disconnects all power sources (G3).", Commands.g3);

            // The 50 and 6 * 60 * 1000 = 360000 values are printed as text only;
            // TryGetButtonHoldTime refuses only values of zero or less.
            ConsoleManagment.WriteLineToConsole(@"  {0} [t]" + "\t Presses and hold power button for [t] milliseconds.\n" +
                                                                  "\t\t [t] argument needs to be between {1} and {2} milliseconds.\n" +
                                                                  "\t\t (Note that [t] is optional argument).", Commands.pwr, 50, 6 * 60 * 1000);

            ConsoleManagment.WriteLineToConsole(@"  {0} [t]" + "\t Presses and hold reset button for [t] milliseconds.\n" +
                                                                  "\t\t [t] argument needs to be between {1} and {2} milliseconds.\n" +
                                                                  "\t\t (Note that [t] is optional argument).", Commands.rst, 50, 6 * 60 * 1000);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Presses and hold power button for Unconditional Power Down.",
                                Commands.upwr);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Clears CMOS.", Commands.cmos);

            ConsoleManagment.WriteLineToConsole(@"  {0} <c> " + "\t Connects connector <c> out cable.", Commands.connect);

            ConsoleManagment.WriteLineToConsole(@"  {0} <c> Disconnects connector <c> out cable.", Commands.disconnect);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Gets platform signals (System-State/Power-Source/ME-State/", Commands.s);
            ConsoleManagment.WriteLineToConsole("  \t\t PG-State).");

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Gets Input Extended signals.", Commands.inex);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t Gets platform Post Code.", Commands.postcode);

            ConsoleManagment.WriteLineToConsole(@"  {0} <t>" + "\t Delays <t> seconds.", Commands.delay);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Prints current device configuration.", Commands.p);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t\t Gets {1} FW version.", Commands.ver, "Intel® APS");
            WriteToConsoleSupportVersions(APSVersion.APS3);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t Identify the current device.", Commands.identify);
            WriteToConsoleSupportVersions(APSVersion.APS3);

            ConsoleManagment.WriteLineToConsole(@"  {0} <f> " + "\t Upgrades {1} code with the <f> file.", Commands.upgrade, "Intel® APS");
            WriteToConsoleSupportVersions(APSVersion.APS3);

            ConsoleManagment.WriteLineToConsole(@"  {0}" + "\t Gets the Active USB switch.", Commands.getActiveUSB);

            ConsoleManagment.WriteLineToConsole(@"  {0} <usb>" + "\tSets 'USB' to be the Active USB switch.\n" +
                                  "\t\t\tNote: available parameters are USB1 or USB2", Commands.setActiveUSB);
 
            ConsoleManagment.WriteLineToConsole("");

            ConsoleManagment.WriteLineToConsole("");
            ConsoleManagment.PrintCliMessage(ConsoleColor.Yellow, false, "Examples:");
            ConsoleManagment.WriteLineToConsole("");
            ConsoleManagment.WriteLineToConsole("To get all devices that connected:");
            ConsoleManagment.PrintCliMessage(ConsoleColor.Gray, false, "{0} getDev", Process.GetCurrentProcess().ProcessName);
            ConsoleManagment.WriteLineToConsole("The output will be:");
            // Example output is fixed text, including the time prefix and the device name, not
            // read from a board.
            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, false, "16:09:48: Connected Devices:");
            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, false, "\t99VBOAIYB");

            ConsoleManagment.WriteLineToConsole("");
            ConsoleManagment.WriteLineToConsole("To initialize {0} device 99VBOAIYB:", APSVersion.APS3);
            ConsoleManagment.PrintCliMessage(ConsoleColor.Gray, false, "{0} {1} 99VBOAIYB", Process.GetCurrentProcess().ProcessName, Commands.initDev);
            ConsoleManagment.WriteLineToConsole("Or:");
            ConsoleManagment.PrintCliMessage(ConsoleColor.Gray, false, "{0} {1} {2} 99VBOAIYB", Process.GetCurrentProcess().ProcessName,
                                                                                               Commands.init, APSVersion.APS3);

            ConsoleManagment.WriteLineToConsole("");
            ConsoleManagment.WriteLineToConsole("To press power button:");
            ConsoleManagment.PrintCliMessage(ConsoleColor.Gray, false, "{0} pwr", Process.GetCurrentProcess().ProcessName);
            ConsoleManagment.WriteLineToConsole("The output will be:");
            // The example shows a literal 500, not the hold time stored in the settings.
            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, false, "16:10:08: PWR with holdtime = {0} (ms)", 500);

            ConsoleManagment.WriteLineToConsole("");
            ConsoleManagment.WriteLineToConsole("To delay 10 seconds:");
            ConsoleManagment.PrintCliMessage(ConsoleColor.Gray, false, "{0} delay 10", Process.GetCurrentProcess().ProcessName);
            ConsoleManagment.WriteLineToConsole("The output will be:");
            ConsoleManagment.PrintCliMessage(ConsoleColor.Green, false, "16:11:54: Delay for 10 seconds");

            ConsoleManagment.WriteLineToConsole("");
            ConsoleManagment.WriteLineToConsole("");
            ConsoleManagment.WriteLineToConsole(@"Additional information:");
            // Placeholder {0} takes the connector list, while {1} and {2} take the two command
            // names.
            ConsoleManagment.WriteLineToConsole("*) Available Connectors for {1} and {2} commands are: {0}.", GetSupportedConnectors(), Commands.connect, Commands.disconnect);
        }

        /// <summary>
        /// Joins the names as prose. (A) prints "A.", (A, B) prints "A and B." and (A, B, C) prints
        /// "A, B and C.".
        /// </summary>
        private static void WriteToConsoleSupportVersions(params object[] devices)
        {
            if (devices == null || devices.Length == 0)
            {
                return;
            }

            Console.ForegroundColor = ConsoleColor.Cyan;

            ConsoleManagment.WriteToConsole("\t\t This command is supported only with {0}", devices[0]);
            
            // Covers the middle items only; the first is printed above and the last below.
            for (var i = 1; i < devices.Length - 1; i++)
            {
                ConsoleManagment.WriteToConsole(", {0}", devices[i]);
            }

            if (devices.Length > 1)
            {
                ConsoleManagment.WriteToConsole(" and {0}", devices[devices.Length - 1]);
            }

            ConsoleManagment.WriteLineToConsole(".");

            // Resets to white rather than the earlier color, which matches the white set by
            // PrintOutUsage.
            Console.ForegroundColor = ConsoleColor.White;  
        }
    }
}
