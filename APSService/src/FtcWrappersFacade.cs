/*
 * Lists the connected APS devices and runs USB, SPI, JTAG and delay commands against them, as a
 * single WCF service object. Both public operations hold one static lock for their whole body, so
 * calls run one at a time and the instance fields and the static HandlesDictionary are only
 * touched under it. GetConnectedDevices groups the USB device-list nodes into devices of two chip
 * types. InitAps opens a USB handle and an SPI burner for one device, tests the link, reads the
 * stored name and records the handles. ExecuteCommand maps each command's device id to those
 * handles, opening them when needed, and dispatches on the command type; an exception closes that
 * device so a later call reopens it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using APSCommon.General;
using APSCommonUtils;
using APSCommonUtils.Interfaces;
using APSService.ServiceDataStructure;
using FtcDrivers.Wrappers;
using SPICommon.Utils;
using log4net;
using Severity = APSCommonUtils.Interfaces.MessageSeverity.Severity;
using FT_DEVICE_LIST_INFO_NODE = FtcDrivers.Wrappers.FtcUsbWrapper.FT_DEVICE_LIST_INFO_NODE;
using NETDeviceHandle = FtcDrivers.Wrappers.FtcUsbWrapper.NETDeviceHandle;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using APSCommonUtils.SpiUtils;
using APSCommon;
using System.ComponentModel;

namespace APSService
{
    /// <summary>
    /// One instance serves every client and calls may arrive concurrently
    /// (InstanceContextMode.Single with ConcurrencyMode.Multiple), which is why both public methods
    /// take the static Mutex.
    /// </summary>
    [System.ServiceModel.ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single, 
        ConcurrencyMode = ConcurrencyMode.Multiple, 
        IncludeExceptionDetailInFaults = true)]
    public class FtcWrappersFacade : IFTCWrappersFacade
    {
        /// <summary>
        /// Device-list nodes whose description does not start with this prefix are ignored by
        /// GetApsDeviceInfoList.
        /// </summary>
        public const string APS_DESCRIPTION_PRODUCT_NAME = "Intel(R)APS";

        private const int INVALID_PARAMETER = 0;
        /// <summary>
        /// Byte values placed in the one-byte result of the SPI Blank and Verify operations.
        /// </summary>
        private const int TRUE_VALUE = 1;
        private const int FALSE_VALUE = 0;

        /// <summary>
        /// Serializes both public operations; because there is a single service instance, it also
        /// guards the instance fields below.
        /// </summary>
        private static readonly object Mutex = new object();
        private static readonly ILog Logger = LogManager.GetLogger(typeof(FtcWrappersFacade));

        /// <summary>
        /// Serial number of the device the current command targets, set from the command's APSId or
        /// from the default handle; SetName and the FPGA update key on it.
        /// </summary>
        private string _currentDeviceId;
        /// <summary>
        /// Rebuilt at the start of each public call and copied to returnMessage only on a failed or
        /// erroring path.
        /// </summary>
        private StringBuilder _retMsg;
        /// <summary>
        /// Handles of the device the current command uses, kept in a field so the catch block in
        /// ExecuteCommand can close them.
        /// </summary>
        private HandlesDictionary.FtcHandles _handles;

        #region IFTCWrappersFacade Members

        #region FTC Wrappers Access Methods

        /// <summary>
        /// Get devices names list
        /// </summary>
        /// <param name="connectedDevices">Connected devices full names</param>
        /// <param name="returnMessage">Return message</param>
        /// <returns>CommandStatus based status</returns>
        public ServiceCommandStatus GetConnectedDevicesFullName(out string[] connectedDevices, ref string returnMessage)
        {
            lock (Mutex)
            {
                var devicesNames = new List<string>();
                connectedDevices = null;
                _retMsg = new StringBuilder();

                try
                {
                    List<DEVICE_INFO> connectedDeviceList = GetConnectedDevices();
                    // GetAllHandlesSerialNumbers returns a copy of the keys, so removing stale
                    // entries inside this loop does not disturb the enumeration.
                    foreach (var handlesSerialNumber in HandlesDictionary.GetAllHandlesSerialNumbers())
                    {
                        bool isExist = connectedDeviceList.Exists(device => device.ContainsSerialNumber(handlesSerialNumber));
                        if (!isExist)
                        {
                            CloseDevice(handlesSerialNumber);
                            HandlesDictionary.RemoveHandleBySerialNumber(handlesSerialNumber);
                        }
                    }


                    foreach (var device in connectedDeviceList)
                    {
                        // A device is listed only if it has a chip typed Security_MCP, and that
                        // chip's serial is the key used for its handles.
                        CHIP_INFO chip = device.ChipList.Find(c => c.Type == ChipType.Security_MCP);
                        if (chip != null)
                        {
                            if (!HandlesDictionary.IsExist(chip.SerialNumber))
                            {
                                // Handles for a newly seen device are opened here, reusing the
                                // list just fetched so InitAps does not enumerate again.
                                InitAps(chip.SerialNumber, connectedDeviceList);
                            }
                            var name = HandlesDictionary.GetHandlesBySerialNumber(chip.SerialNumber).DeviceName;
                            // An empty name, or one starting with a NUL, gives the bare serial;
                            // otherwise "SERIAL - name", e.g. "AB12 - Bench1", which
                            // ExecuteCommand later splits back to "AB12".
                            devicesNames.Add(string.IsNullOrEmpty(name) || name.StartsWith("" + '\0', StringComparison.Ordinal) ? chip.SerialNumber : string.Format(chip.SerialNumber + " - " + name));
                        }
                    }

                    connectedDevices = devicesNames.ToArray();

                    return ServiceCommandStatus.Success;
                }
                catch (Exception ex)
                {
                    AddReturnMessage(ref _retMsg, "An error occurred while attempting to get connected devices.\nError: ", ex);
                    returnMessage = _retMsg.ToString();
                    Logger.Error(returnMessage, ex);
                    return ServiceCommandStatus.Error;
                }
            }
        }

        /// <summary>
        /// Executes command
        /// </summary>
        /// <param name="command">JTAG, USB, SPI or Delay command</param>
        /// <param name="retBytes">return result</param>
        /// <param name="returnMessage">return return message</param>
        /// <returns>CommandStatus based status</returns>
        public ServiceCommandStatus ExecuteCommand(List<APSCommand> command, out byte[] retBytes, ref string returnMessage)
        {
            lock (Mutex)
            {
                retBytes = null;
                _retMsg = new StringBuilder();
                try
                {
                    // A null list is reported as Failure, which is kept apart from Error, used for
                    // thrown exceptions.
                    if (command == null)
                    {
                        AddReturnMessage(ref _retMsg, "Error while attempting to execute command: Command is null");
                        returnMessage = _retMsg.ToString();
                        return ServiceCommandStatus.Failure;
                    }

                    foreach (var cmd in command)
                    {
                        if (cmd.APSId != null)
                        {
                            // Drops the " - name" suffix added by GetConnectedDevicesFullName,
                            // e.g. "AB12 - Bench1" becomes "AB12".
                            _currentDeviceId = cmd.APSId.Contains(" - ")
                                ? cmd.APSId.Substring(0, cmd.APSId.IndexOf(" - ", StringComparison.Ordinal))
                                : cmd.APSId;
                        }
                        else
                        {
                            // An empty id makes GetHandles fall back to the first stored handles,
                            // opening the first connected device if none are stored.
                            _currentDeviceId = string.Empty;
                        }
                        
                        _handles = GetHandles(_currentDeviceId); 
                        switch (cmd.CommandType)
                        {
                            case APSCommandType.USB:
                                // USB and SPI commands overwrite retBytes, while JTAG and delay
                                // commands leave it as it was, so the caller gets the output of
                                // the last USB or SPI command in the list.
                                RunUsbCommand(_handles.UsbHandle, cmd as USBCommand, out retBytes);
                                break;
                            case APSCommandType.SPI:
                                RunSpiCommand(_handles.SpiHandle, cmd as SPICommand, out retBytes);
                                break;
                            case APSCommandType.JTAG:
                                RunJtagCommand(cmd as JTAGCommand);
                                break;
                            case APSCommandType.Delay:
                                GotoSleep(cmd as DelayCommand);
                                break;
                            default:
                                // Commands earlier in the list have already run when this Failure
                                // is returned.
                                AddReturnMessage(ref _retMsg, "Error while attempting to execute command: Command not specified");
                                returnMessage = _retMsg.ToString();
                                return ServiceCommandStatus.Failure;
                        }
                    }

                    return  ServiceCommandStatus.Success;
                }
                catch (Exception ex)
                {
                    // Closing the handles also removes the device from HandlesDictionary, so the
                    // next command for it goes through InitAps again.
                    CloseDevice(_handles);
                    AddReturnMessage(ref _retMsg, "An error occurred while attempting to execute command");
                    AddReturnMessage(ref _retMsg, ex);
                    returnMessage = _retMsg.ToString();
                    Logger.Error(returnMessage, ex);
                    return ServiceCommandStatus.Error;
                }
            }
        }
        #endregion
        #endregion

        #region private methods
        /// <summary>
        /// Writes the context line first, then the message of the exception and of each inner
        /// exception.
        /// </summary>
        private static void AddReturnMessage(ref StringBuilder returnMessage, string exceptionInfo, Exception ex)
        {
            AddReturnMessage(ref returnMessage, exceptionInfo);
            AddReturnMessage(ref returnMessage, ex);
        }

        /// <summary>
        /// Recurses along the InnerException chain, one line per exception; an outer "A" wrapping
        /// an inner "B" appends "A\nB\n".
        /// </summary>
        private static void AddReturnMessage(ref StringBuilder returnMessage, Exception ex)
        {
            if (ex == null)
            {
                return;
            }
            // Inserting at Length has the same effect as appending.
            returnMessage.Insert(returnMessage.Length, ex.Message + "\n");
            AddReturnMessage(ref returnMessage, ex.InnerException);
        }

        private static void AddReturnMessage(ref StringBuilder returnMessage, string message)
        {
            returnMessage.Insert(returnMessage.Length, message + "\n");
        }

        /// <summary>
        /// Returns the handles for a serial, opening the device through InitAps when it has no
        /// entry or its USB or SPI handle has been cleared.
        /// </summary>
        private HandlesDictionary.FtcHandles GetHandles(string deviceId)
        {
            HandlesDictionary.FtcHandles handles;
            if (string.IsNullOrEmpty(deviceId))
            {
                if (HandlesDictionary.IsEmpty())
                {
                    InitAps(null);
                }
                // The default device is the first entry of the dictionary in its enumeration
                // order.
                handles = HandlesDictionary.FirstValue();
                // Records the resolved serial so later steps such as SetName and the FPGA update
                // use the right dictionary key.
                _currentDeviceId = handles.DeviceSerialNumber;

                return handles;
            }

            if (HandlesDictionary.IsExist(deviceId))
            {
                handles = HandlesDictionary.GetHandlesBySerialNumber(deviceId);
                if (handles.UsbHandle == null || handles.SpiHandle == null)
                {
                    InitAps(deviceId);
                    handles = HandlesDictionary.GetHandlesBySerialNumber(deviceId);
                }
            }
            else
            {
                InitAps(deviceId);
                handles = HandlesDictionary.GetHandlesBySerialNumber(deviceId);
            }

            return handles;
        }

        /// <summary>
        /// Opens a device and stores its handles under apsId; a null or empty apsId selects the
        /// first connected device. It throws when no device is found, when the SPI channel cannot
        /// be opened, or when both the link test and the FPGA reset fail, and closes the USB handle
        /// on each of these paths.
        /// </summary>
        private void InitAps(string apsId, List<DEVICE_INFO> deviceInfoList = null)
        {
            NETDeviceHandle usbHandle;
            // SpiConfig.xml is looked up in the folder of the running assembly.
            string configPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\SpiConfig.xml";
            var spiHandle = new SpiBurner(apsId, configPath);
            
            if (deviceInfoList == null)
            {
                deviceInfoList = GetConnectedDevices();
            }

            // An empty device list is an error here, so callers never get an entry for an absent
            // device.
            if (deviceInfoList.Count == 0)
            {
                Logger.Error("No connected device has been found.");
                throw new Exception("No connected device has been found.");
            }
            DEVICE_INFO devInfo;
            if (string.IsNullOrEmpty(apsId))
            {
                //Default device
                devInfo = deviceInfoList[0];
                // The first chip's serial of the first device becomes both the dictionary key and
                // the current device id.
                _currentDeviceId = devInfo.ChipList[0].SerialNumber;
                apsId = _currentDeviceId;
            }
            else
            {
                // Matches only against the serial of each device's first chip.
                devInfo = GetDeviceInfoByApsSerialNumber(apsId, deviceInfoList);
                if (devInfo == null)
                {
                    Logger.Error("Specified device has not been found. Specified device:" + apsId + ".");
                    throw new Exception("Specified device has not been found. Specified device:" + apsId + ".");
                }
            }

            // Closes and drops any handles already stored under that serial, so re-initializing
            // does not leave the old USB and SPI handles open.
            CloseDevice(devInfo.ChipList[0].SerialNumber);

            FtcUsbWrapper.FT_NET_InitSpecificUSB(apsId, out usbHandle);
            // The SPI channel is opened on the serial of the other chip, the one typed as the
            // serial IO engine, not on the key chip.
            var chipInfo = devInfo.GetChip(ChipType.Intel_Serial_IO_Engine);

            try
            {
                // The channel is opened here only so that an FPGA reset is possible if the link
                // test fails; it is closed again in the finally block.
                spiHandle.InitSpiChannel(SPICommand.DEFAULT_CONFIG_OPTIONS, true, chipInfo.SerialNumber);
            }
            catch (Exception ex)
            {
                FtcUsbWrapper.FT_NET_Close(usbHandle);
                Logger.Error("Failed to get SPI handle\n");
                throw new Exception("Failed to get SPI handle\n", ex);
            }

            try
            {
                //test communication
                TestApsConnection(usbHandle);
            }
            catch
            {
                try
                {
                    spiHandle.FpgaReset();
                }
                catch (Exception ex)
                {
                    spiHandle.Close();
                    FtcUsbWrapper.FT_NET_Close(usbHandle);
                    Logger.Error("Error on initialization of APS\n", ex);
                    throw new Exception("Error on initialization of APS\n", ex);
                }
            }
            finally
            {
                // Runs on every outcome, so the stored SpiBurner is left closed; RunSpiCommand
                // opens and closes it around each operation.
                if (spiHandle.IsInit)
                {
                    spiHandle.Close();
                }
            }

            string deviceName;
            try
            {
                // A failed read closes the USB handle and rethrows the original exception.
                deviceName = ReadFromApsUserArea(usbHandle);
            }
            catch
            {
                FtcUsbWrapper.FT_NET_Close(usbHandle);
                throw;
            }
            // The user area is cut at the first NUL and then trimmed of padding and control
            // characters, e.g. "Bench1\0\0\0" becomes "Bench1".
            int nameEnd = deviceName.IndexOf('\0');
            if (nameEnd >= 0)
            {
                deviceName = deviceName.Substring(0, nameEnd);
            }
            deviceName = deviceName.Trim('\0', '\t', ' ', '\r', '\u0001');
            // Replaces any existing entry for apsId; no JTAG handle is stored here.
            HandlesDictionary.AddHandle(apsId ,new HandlesDictionary.FtcHandles(apsId , deviceName, spiHandle, usbHandle, null));
        }


        /// <summary>
        /// Returns the device whose first chip has the given serial, or null when none matches.
        /// </summary>
        private DEVICE_INFO GetDeviceInfoByApsSerialNumber(string serialNumber, List<DEVICE_INFO> deviceInfoList)
        {
            foreach (var device in deviceInfoList)
            {
                if (serialNumber == device.ChipList[0].SerialNumber)
                {
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one DEVICE_INFO per physical device from the filtered node list, first reloading
        /// the drivers while any node looks inaccessible.
        /// </summary>
        private List<DEVICE_INFO> GetConnectedDevices()
        {
            List<DEVICE_INFO> connectedDevices = new List<DEVICE_INFO>();
            var devInfoList = GetApsDeviceInfoList();
            if (CheckForInaccessibleDevices(devInfoList))
            {
                devInfoList = WaitReloadAndGetDeviceList();
            }

            for (int i = 0; i < devInfoList.Length; i++)
            {
                string description = new string(devInfoList[i].Description);
                string deviceSn = new string(devInfoList[i].SerialNumber);

                // The serial minus its last character is passed to ContainsSerialNumber, so nodes
                // whose serials differ only in the final character, e.g. "AB12A" and "AB12B", are
                // merged into one device.
                int deviceIndex = connectedDevices.FindIndex(device => device.ContainsSerialNumber(deviceSn.Substring(0, deviceSn.Length - 1)));

                DEVICE_INFO device;
                if (deviceIndex == -1)
                {
                    // Aliases count up from the devices already found: Device0, Device1, and so
                    // on.
                    device = new DEVICE_INFO
                    {
                        Alias = "Device" + connectedDevices.Count
                    };
                    connectedDevices.Add(device);
                }
                else
                {
                    device = connectedDevices[deviceIndex];
                }
                ChipType chipType;
                // Each node's description selects its chip type; any other description aborts the
                // whole enumeration with an exception.
                switch (description)
                {
                    case "Intel(R)APS A":
                        chipType = ChipType.Intel_Serial_IO_Engine;
                        break;
                    case "Intel(R)APS B":
                        chipType = ChipType.Security_MCP;
                        break;
                    default:
                        Logger.Error("Unsupported Chip detected");
                        throw new Exception("Unsupported Chip detected");
                }
                CHIP_INFO chip = device.GetChip(chipType);
                chip.Description = description;
                chip.LocationID = devInfoList[i].LocId;
                // The stored serial is trimmed, while the grouping lookup above uses the untrimmed
                // string.
                chip.SerialNumber = new string(devInfoList[i].SerialNumber).Trim();
            }
            return connectedDevices;
        }

        /// <summary>
        /// Enumerates every device-list node and keeps those whose description starts with the
        /// product-name prefix.
        /// </summary>
        private FT_DEVICE_LIST_INFO_NODE[] GetApsDeviceInfoList()
        {
            var list = FtcUsbWrapper.FT_NET_GetDeviceInfoList();
            return
                list.Where(delegate(FT_DEVICE_LIST_INFO_NODE a)
                {
                    string description = new string(a.Description);
                    return description.StartsWith(APS_DESCRIPTION_PRODUCT_NAME);
                })
                    .ToArray();
        }

        /// <summary>
        /// Reloads all USB drivers, waits 3 s and enumerates again while some node is still
        /// inaccessible and less than 30 s have passed since the start, so about ten rounds at
        /// most; the last list is returned even if some nodes are still inaccessible.
        /// </summary>
        private FT_DEVICE_LIST_INFO_NODE[] WaitReloadAndGetDeviceList()
        {
            FT_DEVICE_LIST_INFO_NODE[] list;
            var startTime = DateTime.Now;
            TimeSpan timePassed;
            do
            {
                FtcUsbWrapper.FT_NET_ReloadAllUsbDrivers();
                Thread.Sleep(3000);

                list = GetApsDeviceInfoList();

                timePassed = DateTime.Now - startTime;
            }

            while ((timePassed.TotalMilliseconds < 30000) && CheckForInaccessibleDevices(list));

            return list;
        }

        /// <summary>
        /// A node with both LocId and ID equal to zero counts as inaccessible.
        /// </summary>
        private static bool CheckForInaccessibleDevices(IEnumerable<FT_DEVICE_LIST_INFO_NODE> list)
        {
            return list.Where(device => device.LocId == 0 && device.ID == 0).Count() > 0;
        }

        /// <summary>
        /// Closes the handles stored for a serial, or the first stored handles when the serial is
        /// empty; a missing entry or an empty dictionary makes the lookup throw, which is only
        /// logged as a warning.
        /// </summary>
        private void CloseDevice(string serialNumber)
        {
            try
            {
                HandlesDictionary.FtcHandles handles = string.IsNullOrEmpty(serialNumber) ? HandlesDictionary.FirstValue() : HandlesDictionary.GetHandlesBySerialNumber(serialNumber);

                CloseDevice(handles);
            }
            catch(Exception ex)
            {
                Logger.Warn("The device wasn't close as expectable\n", ex);
            }
        }

        /// <summary>
        /// Closes the SPI, USB and JTAG handles that are set, clears each one and removes the entry
        /// from HandlesDictionary.
        /// </summary>
        private void CloseDevice(HandlesDictionary.FtcHandles handles)
        {
            if (handles == null)
            {
                return;
            }
            try
            {
                if (handles.SpiHandle != null)
                {
                    handles.SpiHandle.Close();
                    handles.SpiHandle = null;
                }
                if (handles.UsbHandle != null)
                {
                    FtcUsbWrapper.FT_NET_Close(handles.UsbHandle);
                    handles.UsbHandle = null;
                }
                if (handles.JtagHandle != null)
                {
                    FtcJtagWrapper.JTAG_Close(handles.JtagHandle);
                    handles.JtagHandle = null;
                }
                HandlesDictionary.RemoveHandleBySerialNumber(handles.DeviceSerialNumber);
            }
            catch(Exception ex)
            {
                Logger.Warn("The device wasn't close as expectable\n", ex);
            }
        }

        /// <summary>
        /// Success means only that the read with this fixed command byte did not throw; the data
        /// read back is discarded.
        /// </summary>
        private static void TestApsConnection(NETDeviceHandle h)
        {
            byte[] retBytes;
            ReadFromAps(h, 0x80, out retBytes);
        }

        /// <summary>
        /// The device's reply is returned with its byte order reversed.
        /// </summary>
        private static void ReadFromAps(NETDeviceHandle h, byte command, out byte[] readBuffer)
        {
            FtcUsbWrapper.FT_NET_ReadAPS(h, command, out readBuffer);
            Array.Reverse(readBuffer);
        }

        /// <summary>
        /// Sends one 4-byte frame: the opcode followed by the first three data bytes in reverse
        /// order, e.g. opCode 0x05 with {0x11,0x22,0x33} sends {0x05,0x33,0x22,0x11}.
        /// </summary>
        private void WriteToAps(NETDeviceHandle handle, byte opCode, byte[] dataBits, params bool[] isBigEndian)
        {
            lock (this)
            {
                // When the optional flag is true, dataBits is reversed in place before framing,
                // which changes the caller's array and, for longer arrays, which three bytes are
                // sent.
                if (isBigEndian.Length != 0 && isBigEndian[0])
                {
                    Array.Reverse(dataBits);
                }
                byte[] buffer = new byte[4];
                buffer[0] = opCode;
                // dataBits must hold at least three bytes; bytes beyond the third are not sent.
                buffer[3] = dataBits[0];
                buffer[2] = dataBits[1];
                buffer[1] = dataBits[2];
                try
                {
                    FtcUsbWrapper.FT_NET_WriteAPS(handle, buffer);
                }
                catch (Exception ex)
                {
                    Logger.Error("Intel® APS communication failed.\n", ex);
                    throw new Exception("Intel® APS communication failed.\n", ex);
                }
            }
        }

        /// <summary>
        /// A null command does nothing and a zero delay sleeps for no time; a negative delay throws
        /// ArgumentException.
        /// </summary>
        private static void GotoSleep(DelayCommand delayCommand)
        {
            if (delayCommand == null)
            {
                return;
            }
            if (delayCommand.MsDelay >= 0)
            {
                Thread.Sleep(delayCommand.MsDelay);
            }
            else
            {
                Logger.Error("Delay can't be less than 0.");
                throw new ArgumentException("Delay can't be less than 0.");
            }
        }

        /// <summary>
        /// Runs one USB operation on the current device; a null command returns with retBytes set
        /// to null.
        /// </summary>
        private void RunUsbCommand(NETDeviceHandle handle, USBCommand cmd, out byte[] retBytes)
        {
            retBytes = null;
            if (cmd == null)
            {
                return;
            }
            switch (cmd.USBOp)
            {
                case USBOptions.Read:
                    ReadFromAps(handle, cmd.USBOpCode, out retBytes);
                    if (retBytes == null)
                    {
                        Logger.Error("retBytes is NULL !!!!");
                        throw new Exception("retBytes is NULL !!!!");
                    }
                    break;
                case USBOptions.Write:
                    WriteToAps(handle, cmd.USBOpCode, cmd.args);
                    break;
                case USBOptions.SetName:
                    // The written bytes are decoded as ASCII and stored as the name of the device
                    // selected by _currentDeviceId.
                    string name = WriteToApsUserArea(handle, cmd.args);
                    HandlesDictionary.GetHandlesBySerialNumber(_currentDeviceId).DeviceName = name;
                    break;
                case USBOptions.GetName:
                    // Returns the raw user-area bytes, without the NUL cutting and trimming that
                    // InitAps applies.
                    ReadFromApsUserArea(handle, out retBytes);
                    break;
                default:
                    Logger.Error(cmd.USBOp + " is an invalid Usb Operation\n");
                    throw new Exception(cmd.USBOp + " is an invalid Usb Operation\n");
            }
        }

        /// <summary>
        /// Reads the raw user-area bytes through the USB wrapper.
        /// </summary>
        private static void ReadFromApsUserArea(NETDeviceHandle handle, out byte[] retBytes)
        {
            retBytes = FtcUsbWrapper.FT_NET_EEReadUserArea(handle);
        }

        /// <summary>
        /// Decodes the user area as ASCII; the caller trims it.
        /// </summary>
        private static string ReadFromApsUserArea(NETDeviceHandle handle)
        {
            byte[] retBytes;
            ReadFromApsUserArea(handle, out retBytes);
            return Encoding.ASCII.GetString(retBytes);
        }

        /// <summary>
        /// Returns the written bytes decoded as ASCII so the caller can store the new name.
        /// </summary>
        private static string WriteToApsUserArea(NETDeviceHandle handle, byte[] byteArr)
        {
            FtcUsbWrapper.FT_NET_EEWriteUserArea(handle, byteArr);
            return Encoding.ASCII.GetString(byteArr);
        }

        /// <summary>
        /// Opens the SPI channel, runs one operation and closes the channel again, even when the
        /// operation fails; errors are logged and rethrown.
        /// </summary>
        private static void RunSpiCommand(SpiBurner spiHandle, SPICommand cmd, out byte[] retBytes)
        {
            retBytes = null;
            if (cmd == null)
            {
                return;
            }
            try
            {
                // Args[0] holds the channel configuration options for this command.
                spiHandle.InitSpiChannel(cmd.Args[0], true);

                switch (cmd.SpiOp)
                {
                    case SPIOptions.Erase:
                        spiHandle.Erase(cmd.FlashChip);
                        break;
                    case SPIOptions.Blank:
                        // Blank and Verify return a single byte: TRUE_VALUE (1) or FALSE_VALUE
                        // (0).
                        retBytes = new byte[1];
                        if (spiHandle.Blank(cmd.FlashChip))
                        {
                            retBytes[0] = TRUE_VALUE;
                        }
                        else
                        {
                            retBytes[0] = FALSE_VALUE;
                        }
                        break;
                    case SPIOptions.Verify:
                        retBytes = new byte[] { 0xFF };
                        if (spiHandle.Verify(cmd.FlashChip, cmd.FileName))
                        {
                            retBytes[0] = TRUE_VALUE;
                        }
                        else
                        {
                            retBytes[0] = FALSE_VALUE;
                        }
                        break;
                    case SPIOptions.Burn:
                        spiHandle.Burn(cmd.FlashChip, cmd.FileName);
                        break;
                    case SPIOptions.Dump:
                        spiHandle.Dump(cmd.FlashChip, cmd.FileName);
                        break;
                    case SPIOptions.OptimizationBurn:
                        spiHandle.OptimizationBurn(cmd.FlashChip, cmd.FileName);
                        break;
                    case SPIOptions.WriteRead:
                        // Args[1] sets the read length, e.g. 4 gives a 4-byte result filled by
                        // WriteReadBytes.
                        retBytes = new byte[(int)cmd.Args[1]];
                        spiHandle.WriteReadBytes(cmd.Buffer, retBytes);
                        break;
                    default:
                        Logger.Error("Invalid SPI operation.");
                        throw new APSException("Invalid SPI operation.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error on running SPI operation(" + cmd.SpiOp + ")\n", ex);
                throw;
            }
            finally
            {
                spiHandle.Close();
            }
        }

        /// <summary>
        /// FPGA_UPDATE is the only JTAG operation accepted; a null command is ignored.
        /// </summary>
        private void RunJtagCommand(JTAGCommand cmd)
        {
            if (cmd == null)
            {
                return;
            }
            if (cmd.JTAGOp == JTAGOptions.FPGA_UPDATE)
            {
                UpdateFpgaVersion(cmd);
            }
            else
            {
                Logger.Error("Invalid JTAG operation.");
                throw new Exception("Invalid JTAG operation.");
            }
        }

        /// <summary>
        /// Requires a non-empty SVF file path, checked before the device is touched.
        /// </summary>
        private void UpdateFpgaVersion(JTAGCommand cmd)
        {
            if (string.IsNullOrEmpty(cmd.FileName))
            {
                Logger.Error("svf file path can't be empty.");
                throw new ArgumentException("svf file path can't be empty.");
            }
            // The device's USB, SPI and JTAG handles are released and its entry removed before the
            // JTAG wrapper loads the file.
            CloseDevice(_currentDeviceId);
            FtcJtagWrapper.UpdateFpgaCode(cmd.FileName);
            // Reopens the same device afterwards, which also re-reads its name and stores fresh
            // handles.
            InitAps(_currentDeviceId);
        }


        #endregion
    }
}
