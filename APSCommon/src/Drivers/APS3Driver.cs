/*
 * Drives one APS3 board through the service: each public call becomes one or more single-command
 * ExecuteCommand calls made by ServiceClient, tagged with the board id that InitializeComponent
 * stores. Register reads and writes carry three bytes, least significant first, so a register
 * holds 24 bits. Changes to relays, buttons and input enables read the register first and write it
 * back with only the chosen bits altered. Platform signals come from one register read and are
 * turned into named states by a mapping loaded once from the program's directory, while the flash
 * operations go to the service as SPI commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using APSCommon.General;
using APSCommonUtils;
using APSCommonUtils.SpiUtils;
using MpsseDrivers.Utils;
using StateSignalMapping;

namespace APSCommon.Drivers
{
    /// <summary>
    /// An APS3 board reached through the service: every call becomes USB register commands (or SPI
    /// commands) on the board. The register map below is the only one.
    /// </summary>
    [Description("Intel® APS 3: connect the APS board by USB and wire its relays to the platform's power, buttons and switches.")]
    public class APS3Driver : IAPSDriver, ISpiDriver
    {
        #region Register map
        /// <summary>Relay register: bit n is APSConnector n.</summary>
        private const byte RELAYS_REGISTER = 0x01;
        /// <summary>Button register: power and reset button bits.</summary>
        private const byte BUTTONS_REGISTER = 0x02;
        /// <summary>
        /// LED register: bit n lights LED n; SetLeds writes it whole.
        /// </summary>
        private const byte LEDS_REGISTER = 0x03;
        /// <summary>Enablement of the extended inputs: bit n is Inex(n+1).</summary>
        private const byte INEX_ENABLE_REGISTER = 0x04;
        /// <summary>Firmware version: major, minor, build in the high, middle and low byte.</summary>
        private const byte VERSION_REGISTER = 0x80;
        /// <summary>Platform signals (bits the mapping file names) and the extended inputs.</summary>
        private const byte SIGNALS_REGISTER = 0x81;
        /// <summary>
        /// POST code register; ReadPort80 returns its 24-bit value unchanged.
        /// </summary>
        private const byte POST_CODE_REGISTER = 0x82;

        /// <summary>
        /// Bits of BUTTONS_REGISTER; PressButton sets one, waits, then clears it.
        /// </summary>
        private const uint POWER_BUTTON_BIT = 0x1;
        private const uint RESET_BUTTON_BIT = 0x2;
        /// <summary>
        /// Inex1 is bit 16 of the signals register, Inex5 bit 20.
        /// </summary>
        private const int FIRST_INEX_SIGNAL_BIT = 16;
        /// <summary>
        /// UpdateLeds copies at most this many signal bits to the LEDs.
        /// </summary>
        private const int NUM_OF_LEDS = 10;
        /// <summary>
        /// Milliseconds that UnconditionalPowerDown holds the power button.
        /// </summary>
        private const int UNCONDITIONAL_POWER_DOWN_HOLD_TIME = 4000;
        #endregion

        /// <summary>Shipped beside the UI; turns platform signals into states.</summary>
        public const string MAPPING_FILE = "PlatformSignalMapping.xml";

        /// <summary>
        /// Static, so every driver instance shares the mapping that the first GetState call loads;
        /// it is not reloaded afterwards.
        /// </summary>
        private static PlatformSignalMapping _mapping;
        private APSUISettings _settings;
        /// <summary>
        /// Copied into the APSId of every command Execute sends; null until InitializeComponent
        /// runs.
        /// </summary>
        private string _deviceId;

        #region Connection
        public void ConfigureAPS(APSUISettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Selects the board (empty for the first one) and checks that it answers.
        /// </summary>
        public bool InitializeComponent(string deviceId)
        {
            _deviceId = deviceId;
            ReadRegister(VERSION_REGISTER);
            return true;
        }

        public void CloseComponent()
        {
            // Each call opens and closes its own channel to the service; nothing stays open.
        }

        public string[] GetConnectedDevices()
        {
            return ServiceClient.GetConnectedDevices();
        }

        public string GetCodeVersion()
        {
            uint version = ReadRegister(VERSION_REGISTER);
            // Example: a read of 0x010205 gives "1.2.5", major from bits 16-23, minor from 8-15,
            // build from 0-7.
            return string.Format("{0}.{1}.{2}", version >> 16, (version >> 8) & 0xFF, version & 0xFF);
        }

        public void SetDeviceName(string deviceName)
        {
            // Encoding.ASCII replaces characters outside ASCII with '?' before the name is sent.
            Execute(new USBCommand { USBOp = USBOptions.SetName, args = Encoding.ASCII.GetBytes(deviceName) });
        }
        #endregion

        #region Signals and states
        public void SetLeds(uint leds)
        {
            WriteRegister(LEDS_REGISTER, leds);
        }

        /// <summary>
        /// The LEDs show the first platform signals.
        /// </summary>
        public void UpdateLeds(BitArray platformSignals)
        {
            uint leds = 0;
            // Bit i of the LED word is signal i, for i below both NUM_OF_LEDS and the array
            // length; example: signals 0 and 3 set give 0x9, and a shorter array leaves the higher
            // LEDs off.
            for (int i = 0; i < NUM_OF_LEDS && i < platformSignals.Length; i++)
            {
                leds |= platformSignals[i] ? 1u << i : 0;
            }
            SetLeds(leds);
        }

        public BitArray GetPlatformSignals()
        {
            // BitConverter splits the 32-bit value in machine byte order, so on a little-endian
            // machine array index i is bit i of the register.
            return new BitArray(BitConverter.GetBytes(ReadRegister(SIGNALS_REGISTER)));
        }

        public T GetState<T>(BitArray platformSignals) where T : struct
        {
            if (_mapping == null)
            {
                // Loaded from the directory the program runs from, not the working directory.
                _mapping = PlatformSignalMapping.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MAPPING_FILE));
            }
            // The mapping is asked by the enum's type name, such as "SystemState"; when it names
            // no state the result is the enum's na member, and Enum.Parse throws if T has no
            // member of the returned name.
            return (T)Enum.Parse(typeof(T), _mapping.GetStateName(typeof(T).Name, platformSignals) ?? "na");
        }

        public T GetState<T>() where T : struct
        {
            // Each overload without a signals argument reads the register itself; callers that
            // need several values from one moment can read once and pass the array.
            return GetState<T>(GetPlatformSignals());
        }

        public SignalState GetExtendedSignalState(BitArray platformSignals, ExtendedSignals extendedSignal)
        {
            // Example: Inex3 has value 2, so its state is array bit 18.
            return platformSignals[FIRST_INEX_SIGNAL_BIT + (int)extendedSignal] ? SignalState.High : SignalState.Low;
        }

        public SignalState GetExtendedSignalState(ExtendedSignals extendedSignal)
        {
            return GetExtendedSignalState(GetPlatformSignals(), extendedSignal);
        }

        public void SetExtendedInputEnablementStatus(ExtendedSignals extendedSignal, EnablementStatus status)
        {
            // Example: Inex3 sets or clears bit 2 (0x4); the other inputs' enable bits are kept.
            SetRegisterBits(INEX_ENABLE_REGISTER, 1u << (int)extendedSignal, status == EnablementStatus.Enabled);
        }

        public int ReadPort80()
        {
            return (int)ReadRegister(POST_CODE_REGISTER);
        }
        #endregion

        #region Power source and buttons
        public uint GetCurrentAPSRelayBits()
        {
            return ReadRegister(RELAYS_REGISTER);
        }

        public PowerSource GetPowerSource(uint relayBits)
        {
            // No AC and no DC relay means G3 and both mean AcOrBattery; Unknown is never returned.
            bool ac = IsConnectorSet(APSConnector.AcPower, relayBits);
            bool dc = IsConnectorSet(APSConnector.DcPower, relayBits);
            return ac ? (dc ? PowerSource.AcOrBattery : PowerSource.Ac) : (dc ? PowerSource.DcOrBattery : PowerSource.G3);
        }

        public PowerSource GetPowerSource()
        {
            return GetPowerSource(GetCurrentAPSRelayBits());
        }

        public void SetPowerSource(PowerSource powerSource)
        {
            // Unknown is refused before any register is touched.
            if (powerSource == PowerSource.Unknown)
            {
                throw new APSException("Unknown is no power source to set");
            }
            // Both power relays (bits 0 and 1, mask 0x3) are cleared and every other relay kept,
            // so G3 writes neither; example: relays 0x0B with Ac become 0x09.
            uint relays = GetCurrentAPSRelayBits() & ~(ConnectorBit(APSConnector.AcPower) | ConnectorBit(APSConnector.DcPower));
            if (powerSource == PowerSource.Ac || powerSource == PowerSource.AcOrBattery)
            {
                relays |= ConnectorBit(APSConnector.AcPower);
            }
            if (powerSource == PowerSource.DcOrBattery || powerSource == PowerSource.AcOrBattery)
            {
                relays |= ConnectorBit(APSConnector.DcPower);
            }
            WriteRegister(RELAYS_REGISTER, relays);
        }

        public void PowerButton(int holdTime)
        {
            PressButton(POWER_BUTTON_BIT, holdTime);
        }

        public void ResetButton(int holdTime)
        {
            PressButton(RESET_BUTTON_BIT, holdTime);
        }

        public void UnconditionalPowerDown()
        {
            PressButton(POWER_BUTTON_BIT, UNCONDITIONAL_POWER_DOWN_HOLD_TIME);
        }

        /// <summary>
        /// The sequence that APSUISettings.GetClearCmosMessage describes.
        /// </summary>
        public void ClearCmos(int delayAfterFirstG3, int clearCmosHoldTime, int delayAfterSecondG3, int delayAfterAc)
        {
            // Every step is a register write followed by a blocking sleep, so the calling thread
            // waits for all three delays plus the hold time.
            SetPowerSource(PowerSource.G3);
            Thread.Sleep(delayAfterFirstG3);
            ConnectConnector(APSConnector.ClearCmos);
            Thread.Sleep(clearCmosHoldTime);
            DisconnectConnector(APSConnector.ClearCmos);
            SetPowerSource(PowerSource.G3);
            Thread.Sleep(delayAfterSecondG3);
            SetPowerSource(PowerSource.Ac);
            Thread.Sleep(delayAfterAc);
        }
        #endregion

        #region Connectors and USB switch
        public void ConnectConnector(APSConnector connector)
        {
            SetRegisterBits(RELAYS_REGISTER, ConnectorBit(connector), true);
        }

        public void DisconnectConnector(APSConnector connector)
        {
            SetRegisterBits(RELAYS_REGISTER, ConnectorBit(connector), false);
        }

        public bool IsConnectorSet(APSConnector connector, uint relayBits)
        {
            return (relayBits & ConnectorBit(connector)) != 0;
        }

        public bool IsConnectorEnabled(APSConnector connector)
        {
            // True for AcPower through EXT19 (values 0 to 21); Usb1S, value 22, selects the switch
            // output and is no connector.
            return connector >= APSConnector.AcPower && connector < APSConnector.Usb1S;
        }

        /// <summary>
        /// The Usb1S relay set switches the USB output to USB 2.
        /// </summary>
        public UsbSwitchOut GetActiveUsbSwitchOut()
        {
            // Reads the relay register on every call; a cleared Usb1S bit means USB 1.
            return IsConnectorSet(APSConnector.Usb1S, GetCurrentAPSRelayBits()) ? UsbSwitchOut.USB_2 : UsbSwitchOut.USB_1;
        }

        public void SetActiveUsbSwitchOut(UsbSwitchOut usbSwitch)
        {
            SetRegisterBits(RELAYS_REGISTER, ConnectorBit(APSConnector.Usb1S), usbSwitch == UsbSwitchOut.USB_2);
        }
        #endregion

        #region SPI flash
        public ISpiDriver GetSpiDriver()
        {
            // The same object serves both interfaces, so SPI calls go to the board this driver was
            // initialized with.
            return this;
        }

        public void Erase(ChipSelect chip)
        {
            RunSpi(SPIOptions.Erase, chip, null);
        }

        public bool Blank(ChipSelect chip)
        {
            // The first byte the service returns is 1 for a blank chip; any other value gives
            // false.
            return RunSpi(SPIOptions.Blank, chip, null)[0] == 1;
        }

        public void Burn(ChipSelect chip, string fileName)
        {
            RunSpi(SPIOptions.Burn, chip, fileName);
        }

        public bool Verify(ChipSelect chip, string fileName)
        {
            // As in Blank, a first returned byte of 1 means the chip matches the file.
            return RunSpi(SPIOptions.Verify, chip, fileName)[0] == 1;
        }

        public void Dump(ChipSelect chip, string fileName)
        {
            RunSpi(SPIOptions.Dump, chip, fileName);
        }

        public void OptimizationBurn(ChipSelect chip, string fileName)
        {
            RunSpi(SPIOptions.OptimizationBurn, chip, fileName);
        }

        public byte[] WriteRead(ChipSelect chip, byte[] writeBuffer, int readLength)
        {
            var command = new SPICommand { SpiOp = SPIOptions.WriteRead, FlashChip = chip, Buffer = writeBuffer };
            // Args replaces the constructor defaults: element 0 holds the channel options built
            // for SPI mode 0 and this chip instead of the config-file defaults, element 1 the
            // number of bytes to read back.
            command.Args = new[] { ChannelConfig.SetConfigOptions(SpiMode.SpiMode0, chip, false), (uint)readLength };
            return Execute(command);
        }

        private byte[] RunSpi(SPIOptions operation, ChipSelect chip, string fileName)
        {
            // Args keeps the constructor default, so these operations use the SpiConfig.xml
            // channel options; fileName is null for Erase and Blank.
            return Execute(new SPICommand { SpiOp = operation, FlashChip = chip, FileName = fileName });
        }
        #endregion

        #region Register access
        private byte[] Execute(APSCommand command)
        {
            byte[] retBytes;
            // Overwrites any APSId already on the command; ServiceClient throws APSException when
            // the service reports anything but Success.
            command.APSId = _deviceId;
            ServiceClient.Execute(new List<APSCommand> { command }, out retBytes);
            return retBytes;
        }

        private uint ReadRegister(byte register)
        {
            byte[] bytes = Execute(new USBCommand { USBOp = USBOptions.Read, USBOpCode = register });
            // Three bytes, least significant first; example: {0x05, 0x02, 0x01} gives 0x010205. A
            // reply shorter than three bytes throws IndexOutOfRangeException.
            return (uint)(bytes[0] | bytes[1] << 8 | bytes[2] << 16);
        }

        private void WriteRegister(byte register, uint value)
        {
            // Only the low 24 bits are sent, least significant first; example: 0x010203 goes as
            // {0x03, 0x02, 0x01}.
            Execute(new USBCommand { USBOp = USBOptions.Write, USBOpCode = register, args = new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16) } });
        }

        private void SetRegisterBits(byte register, uint bits, bool set)
        {
            // Two service calls: only the given bits change, and the rest of the register is
            // written back as read.
            uint value = ReadRegister(register);
            WriteRegister(register, set ? value | bits : value & ~bits);
        }

        private void PressButton(uint buttonBit, int holdTime)
        {
            // The bit is set and cleared by separate read-modify-writes, so other button bits keep
            // their values; the calling thread blocks for holdTime milliseconds between them.
            SetRegisterBits(BUTTONS_REGISTER, buttonBit, true);
            Thread.Sleep(holdTime);
            SetRegisterBits(BUTTONS_REGISTER, buttonBit, false);
        }

        private static uint ConnectorBit(APSConnector connector)
        {
            // The connector's enum value is its bit number; example: EXT1 (3) is 0x8 and Usb1S
            // (22) is 0x400000, inside the 24 bits a register write carries.
            return 1u << (int)connector;
        }
        #endregion
    }
}
