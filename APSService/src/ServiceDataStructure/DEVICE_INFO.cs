using System.Collections.Generic;

namespace APSService.ServiceDataStructure
{
    public enum ChipType
    {
        /// <summary>The "A" chip: SPI and JTAG engine.</summary>
        Intel_Serial_IO_Engine,
        /// <summary>The "B" chip: register access; its serial is the board's id.</summary>
        Security_MCP
    }

    public class CHIP_INFO
    {
        public ChipType Type { get; set; }
        public string Description { get; set; }
        public uint LocationID { get; set; }
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// One board: the FTDI chips whose serials differ only in the last character. The B chip is kept
    /// first in ChipList.
    /// </summary>
    public class DEVICE_INFO
    {
        public DEVICE_INFO()
        {
            ChipList = new List<CHIP_INFO>();
        }

        public string Alias { get; set; }
        public List<CHIP_INFO> ChipList { get; private set; }

        /// <summary>
        /// True when a chip has this serial, or this serial without its last character.
        /// </summary>
        public bool ContainsSerialNumber(string serialNumber)
        {
            return ChipList.Exists(c => c.SerialNumber != null &&
                (c.SerialNumber == serialNumber || c.SerialNumber.Substring(0, c.SerialNumber.Length - 1) == serialNumber));
        }

        /// <summary>
        /// The chip of this type, added when the board has none yet.
        /// </summary>
        public CHIP_INFO GetChip(ChipType chipType)
        {
            var chip = ChipList.Find(c => c.Type == chipType);
            if (chip == null)
            {
                chip = new CHIP_INFO { Type = chipType };
                ChipList.Insert(chipType == ChipType.Security_MCP ? 0 : ChipList.Count, chip);
            }
            return chip;
        }
    }
}
