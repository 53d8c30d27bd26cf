using System.Runtime.Serialization;
using APSCommonUtils.SpiUtils;
using MpsseDrivers.Utils;

namespace APSCommon
{
    public enum ServiceCommandStatus
    {
        Success,
        Failure,
        Error
    }
}

namespace APSCommonUtils
{
    public enum APSCommandType
    {
        USB,
        SPI,
        JTAG,
        Delay
    }

    public enum USBOptions
    {
        Read,
        Write,
        SetName,
        GetName
    }

    public enum JTAGOptions
    {
        FPGA_UPDATE
    }

    /// <summary>
    /// One step of an ExecuteCommand call; APSId is the board's id, or its full name "id - name", or null
    /// for the first board.
    /// </summary>
    [DataContract]
    [KnownType(typeof(USBCommand))]
    [KnownType(typeof(SPICommand))]
    [KnownType(typeof(JTAGCommand))]
    [KnownType(typeof(DelayCommand))]
    public class APSCommand
    {
        [DataMember]
        public string APSId { get; set; }

        [DataMember]
        public APSCommandType CommandType { get; set; }
    }

    [DataContract]
    public class USBCommand : APSCommand
    {
        public USBCommand()
        {
            CommandType = APSCommandType.USB;
        }

        [DataMember]
        public USBOptions USBOp { get; set; }

        [DataMember]
        public byte USBOpCode { get; set; }

        /// <summary>
        /// Write: the three data bytes, least significant first. SetName: the name's ASCII bytes.
        /// </summary>
        [DataMember]
        public byte[] args { get; set; }
    }

    [DataContract]
    public class JTAGCommand : APSCommand
    {
        public JTAGCommand()
        {
            CommandType = APSCommandType.JTAG;
        }

        [DataMember]
        public JTAGOptions JTAGOp { get; set; }

        [DataMember]
        public string FileName { get; set; }
    }

    [DataContract]
    public class DelayCommand : APSCommand
    {
        public DelayCommand()
        {
            CommandType = APSCommandType.Delay;
        }

        [DataMember]
        public int MsDelay { get; set; }
    }
}

namespace APSCommonUtils.SpiUtils
{
    public enum SPIOptions
    {
        Erase,
        Blank,
        Verify,
        Burn,
        Dump,
        OptimizationBurn,
        WriteRead
    }

    [DataContract]
    public class SPICommand : APSCommand
    {
        /// <summary>
        /// Channel config options meaning "the defaults of SpiConfig.xml".
        /// </summary>
        public const uint DEFAULT_CONFIG_OPTIONS = 0xffffffff;

        public SPICommand()
        {
            CommandType = APSCommandType.SPI;
            Args = new uint[] { DEFAULT_CONFIG_OPTIONS, 0 };
        }

        [DataMember]
        public SPIOptions SpiOp { get; set; }

        [DataMember]
        public ChipSelect FlashChip { get; set; }

        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        /// Args[0]: the channel config options; Args[1]: for WriteRead, the number of bytes to read.
        /// </summary>
        [DataMember]
        public uint[] Args { get; set; }

        /// <summary>
        /// For WriteRead, the bytes to write.
        /// </summary>
        [DataMember]
        public byte[] Buffer { get; set; }
    }
}
