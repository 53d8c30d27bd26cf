/*
 * Declares the contract a UI uses to drive a platform control device: connect, configure and close
 * it, read its signal, relay and power states, and act on power, reset, CMOS, connectors, the USB
 * switch and SPI. It extends IDisposable, so holders should dispose it when done. Several reads
 * come in pairs: one overload decodes a value the caller passes in, such as a signal BitArray or
 * relay uint, and the other takes no such argument.
 */
using System.Collections;
using APSCommon.Drivers;
using PowerDataStructure;
using APSCommon.General;

namespace APS_UI
{
    public interface IApsManager : System.IDisposable
    {
        APSVersion Version { get; }
        string Description { get; }
        string ConfigurationString { get; }
        APSUISettings Settings { get; set; }
        bool IsConnected { get;  }
        bool IsPlatformWithBattary { get; }
        bool InitializeAndConfigureDevice();
        string[] GetConnectedDevices();
        void CloseDevice();
        ApsUIStateContainer GetCurrentStates();
        bool CheckFileIsLegalXml(string fullPath);
        APSUISettings CreateDefaultApsUISettings();
        BitArray GetPlatformSignals();
        /// <summary>
        /// Passing one BitArray from GetPlatformSignals lets a caller decode several extended
        /// signals from a single read.
        /// </summary>
        SignalState GetExtendedSignalState(BitArray platformSignals, ExtendedSignals extendedSignal);
        SignalState GetExtendedSignalState(ExtendedSignals extendedSignal);
        void SetExtendedSignalState(ExtendedSignals extendedSignal,EnablementStatus status);
        /// <summary>
        /// The constraint limits T only to non-nullable value types.
        /// </summary>
        T GetState<T>(BitArray platformSignals) where T : struct;
        T GetState<T>() where T : struct;
        string GetPostCodeString();
        uint GetApsRelaysBytes();
        /// <summary>
        /// The uint can come from GetApsRelaysBytes, so one relay read serves both power source and
        /// connector checks.
        /// </summary>
        PowerSource GetPowerSource(uint relayOutBytes);
        PowerSource GetPowerSource();
        void SetPowerSource(PowerSource powerSource);
        /// <summary>
        /// Omitting delay passes 0.
        /// </summary>
        void PressPower(int delay = 0);
        void UnconditionalPowerDown();
        void PressReset(int delay = 0);
        void ClearCmos();
        void ConnectConnector(APSConnector connector);
        void DisconnectConnector(APSConnector connector);
        bool IsConnectorSet(APSConnector connector, uint relayBytes);
        bool IsConnectorEnabled(APSConnector connector);
        UsbSwitchOut GetActiveUsbSwitchOut();
        void SetActiveUsbSwitchOut(UsbSwitchOut usbSwitch);
        ISpiDriver GetSpiDriver();
    }

    internal delegate void PowerStateChangedEventHandler(SystemState systemState);
    internal delegate void SetGUIChanges();
    internal delegate void UpdateProgress_D(int percentage);
    internal delegate void WriteToUI_D(string str, System.Drawing.Color color);
    internal delegate void SettingChangedEventHandler(bool isConnected);

    /// <summary>
    /// Set is the first member, so default(State) is Set.
    /// </summary>
    internal enum State
    {
        Set,
        Clear,
    }
}
