using System;

namespace APSCommon.General
{
    public class APSException : Exception
    {
        public APSException(string message)
            : base(message)
        {
        }
    }

    public enum APSVersion
    {
        APS3 = 3
    }

    /// <summary>
    /// The board's relays; each value is its bit in the relay register. EXT1 to EXT19 are the external
    /// switches, Usb1S selects the USB switch's output and is no connector (the CLI refuses it).
    /// </summary>
    public enum APSConnector
    {
        AcPower, DcPower, ClearCmos,
        EXT1, EXT2, EXT3, EXT4, EXT5, EXT6, EXT7, EXT8, EXT9, EXT10,
        EXT11, EXT12, EXT13, EXT14, EXT15, EXT16, EXT17, EXT18, EXT19,
        Usb1S
    }

    public enum PowerSource
    {
        Ac,
        AcOrBattery,
        DcOrBattery,
        G3,
        Unknown
    }

    public enum UsbSwitchOut
    {
        USB_1,
        USB_2
    }

    public enum ExtendedSignals
    {
        Inex1,
        Inex2,
        Inex3,
        Inex4,
        Inex5
    }

    public enum SignalState
    {
        Low,
        High
    }

    public enum EnablementStatus
    {
        Disabled,
        Enabled
    }
}
