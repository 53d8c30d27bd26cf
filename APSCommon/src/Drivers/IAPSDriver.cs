/*
 * Declares what the UI's managers need from one APS board and, separately, from its SPI flash
 * chips; APS3Driver implements both and returns itself from GetSpiDriver. Methods that take a
 * BitArray or relay bits work on a value already read, while their parameterless overloads read
 * the board first, so one read can serve several queries.
 */
using System.Collections;
using APSCommon.General;
using MpsseDrivers.Utils;

namespace APSCommon.Drivers
{
    /// <summary>
    /// One APS board, as the UI's managers drive it.
    /// </summary>
    public interface IAPSDriver
    {
        void ConfigureAPS(APSUISettings settings);
        /// <summary>
        /// Stores the board id that later calls target; in APS3Driver it also reads the version
        /// register, so an unreachable board throws rather than returning false.
        /// </summary>
        bool InitializeComponent(string deviceId);
        void CloseComponent();
        string[] GetConnectedDevices();
        string GetCodeVersion();
        void SetDeviceName(string deviceName);
        void SetLeds(uint leds);
        void UpdateLeds(BitArray platformSignals);
        BitArray GetPlatformSignals();
        T GetState<T>(BitArray platformSignals) where T : struct;
        T GetState<T>() where T : struct;
        SignalState GetExtendedSignalState(BitArray platformSignals, ExtendedSignals extendedSignal);
        SignalState GetExtendedSignalState(ExtendedSignals extendedSignal);
        void SetExtendedInputEnablementStatus(ExtendedSignals extendedSignal, EnablementStatus status);
        int ReadPort80();
        uint GetCurrentAPSRelayBits();
        PowerSource GetPowerSource(uint relayBits);
        PowerSource GetPowerSource();
        /// <summary>
        /// APS3Driver rejects PowerSource.Unknown with APSException.
        /// </summary>
        void SetPowerSource(PowerSource powerSource);
        void PowerButton(int holdTime);
        void ResetButton(int holdTime);
        void UnconditionalPowerDown();
        /// <summary>
        /// All arguments are milliseconds, and the caller blocks for their sum.
        /// </summary>
        void ClearCmos(int delayAfterFirstG3, int clearCmosHoldTime, int delayAfterSecondG3, int delayAfterAc);
        void ConnectConnector(APSConnector connector);
        void DisconnectConnector(APSConnector connector);
        bool IsConnectorSet(APSConnector connector, uint relayBits);
        bool IsConnectorEnabled(APSConnector connector);
        UsbSwitchOut GetActiveUsbSwitchOut();
        void SetActiveUsbSwitchOut(UsbSwitchOut usbSwitch);
        ISpiDriver GetSpiDriver();
    }

    /// <summary>
    /// The board's two SPI flash chips, programmed by the service.
    /// </summary>
    public interface ISpiDriver
    {
        void Erase(ChipSelect chip);
        bool Blank(ChipSelect chip);
        void Burn(ChipSelect chip, string fileName);
        bool Verify(ChipSelect chip, string fileName);
        void Dump(ChipSelect chip, string fileName);
        void OptimizationBurn(ChipSelect chip, string fileName);
        byte[] WriteRead(ChipSelect chip, byte[] writeBuffer, int readLength);
    }
}
