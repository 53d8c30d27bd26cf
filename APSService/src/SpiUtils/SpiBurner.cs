/*
 * Drives two SPI NOR flash chips over one MPSSE channel, using the single-byte opcodes declared
 * below with three-byte big-endian addresses. InitSpiChannel must succeed first. It finds the
 * channel by serial number, opens and configures it, and stores the handle that every later call
 * passes to MpsseSpiWrapper. Each public flash operation then switches chip select to the chip it
 * works on. Per-chip sizes, clock and SPI mode are read on demand from the FlashChip1 or
 * FlashChip2 element, which the constructor loads once. Erases and programs follow the flash's
 * sequence: write enable, then the command, then polling the status register until the busy bit
 * clears.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using APSCommonUtils.SpiUtils;
using MpsseDrivers;
using MpsseDrivers.Utils;

namespace SPICommon.Utils
{
    /// <summary>
    /// Erases, burns, verifies and dumps the two SPI NOR flash chips of one APS board through the
    /// MPSSE channel of its "A" chip. Chip sizes, page and sector sizes, clock and SPI mode come
    /// from SpiConfig.xml.
    /// </summary>
    public class SpiBurner
    {
        private const byte PAGE_PROGRAM = 0x02;
        private const byte READ_DATA = 0x03;
        private const byte READ_STATUS = 0x05;
        private const byte WRITE_ENABLE = 0x06;
        private const byte SECTOR_ERASE = 0x20;
        private const byte CHIP_ERASE = 0xC7;
        /// <summary>
        /// Reads are split into transactions of at most this many data bytes, and each one carries
        /// its own READ_DATA command and address.
        /// </summary>
        private const int READ_CHUNK_SIZE = 4096;
        /// <summary>
        /// Upper bound for one erase or page program to finish; a whole-chip erase is the longest
        /// wait.
        /// </summary>
        private static readonly TimeSpan BusyTimeout = TimeSpan.FromMinutes(2);

        private readonly string _apsId;
        private readonly XElement _config;
        /// <summary>
        /// Kept across calls so that InitSpiChannel can reopen the same channel without being given
        /// the serial again.
        /// </summary>
        private string _serialNumber;
        /// <summary>
        /// Only meaningful while IsInit is true.
        /// </summary>
        private uint _handle;

        public SpiBurner(string apsId, string configPath)
        {
            _apsId = apsId;
            // The whole file is parsed here, so a missing or malformed config fails construction
            // instead of a later flash operation.
            using (var stream = File.OpenRead(configPath))
            {
                _config = XElement.Load(stream);
            }
        }

        public bool IsInit { get; private set; }

        /// <summary>
        /// Opens the channel whose serial number is serialNumber (remembered from the first call).
        /// configOptions 0xffffffff selects FlashChip1 with its configured mode, chip select active low.
        /// </summary>
        public void InitSpiChannel(uint configOptions, bool openBuffer, string serialNumber = null)
        {
            if (serialNumber != null)
            {
                _serialNumber = serialNumber;
            }
            // Releases any channel this object already holds, so a second InitSpiChannel reopens
            // the channel instead of keeping two handles.
            Close();

            if (configOptions == SPICommand.DEFAULT_CONFIG_OPTIONS)
            {
                // The default options value is replaced by options built from FlashChip1's
                // configured SPI mode, with chip select active low.
                configOptions = ChannelConfig.SetConfigOptions(GetMode(ChipSelect.FlashChip1), ChipSelect.FlashChip1, false);
            }
            var config = new ChannelConfig { ConfigOptions = configOptions };
            // The clock rate is the ClockKhz attribute of the XML element for config.ChipSelect.
            config.ClockRateKhz = (uint)GetSetting(config.ChipSelect, "ClockKhz");

            // FindChannel throws when no connected channel has the stored serial, and it does so
            // before anything is opened.
            var handle = MpsseSpiWrapper.OpenChannel(FindChannel());
            try
            {
                MpsseSpiWrapper.InitChannel(handle, ref config);
                if (openBuffer)
                {
                    MpsseSpiWrapper.SpiOpenBuffer(handle);
                }
            }
            catch
            {
                // A failed init closes the new handle before rethrowing. _handle and IsInit are
                // set only after success, so the object stays closed.
                MpsseSpiWrapper.CloseChannel(handle);
                throw;
            }
            _handle = handle;
            IsInit = true;
        }

        public void Close()
        {
            if (!IsInit)
            {
                return;
            }
            // Cleared before the native close, so even if CloseChannel throws, the object counts
            // as closed and a repeated Close returns at once.
            IsInit = false;
            MpsseSpiWrapper.CloseChannel(_handle);
        }

        public void FpgaReset()
        {
            CheckInit();
            MpsseSpiWrapper.FpgaReset(_handle);
        }

        public void Erase(ChipSelect chip)
        {
            SelectChip(chip);
            // SPI NOR flash accepts erase and program commands only after WRITE_ENABLE; the
            // chip-erase wait can last up to BusyTimeout.
            WriteEnable();
            Write(new[] { CHIP_ERASE });
            WaitWhileBusy();
        }

        public bool Blank(ChipSelect chip)
        {
            SelectChip(chip);
            // Reads the whole configured Size and reports blank only when every byte is 0xFF, the
            // erased value of NOR flash.
            return ReadFlash(0, GetSetting(chip, "Size")).All(b => b == 0xFF);
        }

        public void Burn(ChipSelect chip, string fileName)
        {
            var data = ReadFile(chip, fileName);
            var sectorSize = GetSetting(chip, "SectorSize");
            // Erases only the sectors the file covers. For example, a 10000-byte file with
            // 4096-byte sectors erases the sectors at 0, 4096 and 8192; flash after them keeps its
            // content.
            for (var address = 0; address < data.Length; address += sectorSize)
            {
                EraseSector(address);
            }
            Program(chip, data, 0, data.Length);
        }

        public bool Verify(ChipSelect chip, string fileName)
        {
            var data = ReadFile(chip, fileName);
            // Compares only the first data.Length bytes, so the rest of the chip is not checked;
            // ReadFile has already selected the chip.
            return ReadFlash(0, data.Length).SequenceEqual(data);
        }

        public void Dump(ChipSelect chip, string fileName)
        {
            SelectChip(chip);
            File.WriteAllBytes(fileName, ReadFlash(0, GetSetting(chip, "Size")));
        }

        /// <summary>
        /// Erases and programs only the sectors whose content differs from the file.
        /// </summary>
        public void OptimizationBurn(ChipSelect chip, string fileName)
        {
            var data = ReadFile(chip, fileName);
            var sectorSize = GetSetting(chip, "SectorSize");
            for (var address = 0; address < data.Length; address += sectorSize)
            {
                // The last sector may be partial: 10000 bytes with 4096-byte sectors gives counts
                // of 4096, 4096 and 1808.
                var count = Math.Min(sectorSize, data.Length - address);
                if (!ReadFlash(address, count).SequenceEqual(data.Skip(address).Take(count)))
                {
                    // The whole sector is erased but only count bytes are reprogrammed, so bytes
                    // past the file's end in that sector are left at 0xFF.
                    EraseSector(address);
                    Program(chip, data, address, count);
                }
            }
        }

        /// <summary>
        /// One chip-select transaction on the selected chip; with an empty readBuffer only a write.
        /// </summary>
        public void WriteReadBytes(byte[] writeBuffer, byte[] readBuffer)
        {
            CheckInit();
            // A null or empty readBuffer sends only the write, through the same Write used for
            // plain commands.
            if (readBuffer == null || readBuffer.Length == 0)
            {
                Write(writeBuffer);
                return;
            }
            MpsseSpiWrapper.Write(_handle, writeBuffer, (uint)writeBuffer.Length, true);
            MpsseSpiWrapper.Read(_handle, readBuffer, (uint)readBuffer.Length, true);
        }

        #region Private Methods
        private uint FindChannel()
        {
            // Channels are checked by index, and the first whose serial equals _serialNumber wins;
            // that index is what OpenChannel takes.
            var channels = MpsseSpiWrapper.GetConnectedChannelsNum();
            for (uint i = 0; i < channels; i++)
            {
                if (MpsseSpiWrapper.GetChannelInfo(i).SerialNumber == _serialNumber)
                {
                    return i;
                }
            }
            throw new Exception("SPI channel " + _serialNumber + " of APS " + _apsId + " has not been found.");
        }

        private XElement GetChipConfig(ChipSelect chip)
        {
            // Any chip other than FlashChip2 uses the FlashChip1 element.
            return _config.Element(chip == ChipSelect.FlashChip2 ? "FlashChip2" : "FlashChip1");
        }

        private int GetSetting(ChipSelect chip, string name)
        {
            // The explicit XAttribute-to-int cast throws when the attribute is missing or not an
            // integer. A gap in the config therefore shows up at the first operation that needs
            // that setting.
            return (int)GetChipConfig(chip).Attribute(name);
        }

        private SpiMode GetMode(ChipSelect chip)
        {
            // The SpiMode attribute must be an SpiMode member name or number; Enum.Parse matches
            // it case-sensitively here.
            return (SpiMode)Enum.Parse(typeof(SpiMode), (string)GetChipConfig(chip).Attribute("SpiMode"));
        }

        private void CheckInit()
        {
            if (!IsInit)
            {
                throw new InvalidOperationException("SPI channel is not initialized.");
            }
        }

        private void SelectChip(ChipSelect chip)
        {
            CheckInit();
            // Reconfigures chip select on the open handle for this chip, with the chip's own SPI
            // mode and active low, without reopening the channel.
            var config = new ChannelConfig { ConfigOptions = ChannelConfig.SetConfigOptions(GetMode(chip), chip, false) };
            MpsseSpiWrapper.ChangeCs(_handle, ref config);
        }

        private byte[] ReadFile(ChipSelect chip, string fileName)
        {
            var data = File.ReadAllBytes(fileName);
            var size = GetSetting(chip, "Size");
            // Checked before the chip is selected, so a file too large for the chip fails without
            // touching the channel.
            if (data.Length > size)
            {
                throw new Exception("File " + fileName + " (" + data.Length + " bytes) is larger than " + chip + " (" + size + " bytes).");
            }
            SelectChip(chip);
            return data;
        }

        /// <summary>
        /// Builds the opcode followed by the address as three big-endian bytes; for example,
        /// 0x012345 gives 01 23 45, and only the low 24 bits are sent. dataLength zero bytes follow
        /// the 4-byte header for Program to fill.
        /// </summary>
        private static byte[] Command(byte opCode, int address, int dataLength = 0)
        {
            var buffer = new byte[4 + dataLength];
            buffer[0] = opCode;
            buffer[1] = (byte)(address >> 16);
            buffer[2] = (byte)(address >> 8);
            buffer[3] = (byte)address;
            return buffer;
        }

        private void Write(byte[] buffer)
        {
            MpsseSpiWrapper.Write(_handle, buffer, (uint)buffer.Length, false);
        }

        private byte[] WriteRead(byte[] command, int count)
        {
            var readBuffer = new byte[count];
            WriteReadBytes(command, readBuffer);
            return readBuffer;
        }

        private byte[] ReadFlash(int address, int count)
        {
            var data = new byte[count];
            for (var done = 0; done < count; done += READ_CHUNK_SIZE)
            {
                // For example, count 10000 reads 4096, 4096 and then 1808 bytes at address,
                // address+4096 and address+8192, and copies each chunk to its offset in data.
                var chunk = WriteRead(Command(READ_DATA, address + done), Math.Min(READ_CHUNK_SIZE, count - done));
                Buffer.BlockCopy(chunk, 0, data, done, chunk.Length);
            }
            return data;
        }

        private void WriteEnable()
        {
            Write(new[] { WRITE_ENABLE });
        }

        private void WaitWhileBusy()
        {
            var start = DateTime.Now;
            // Status bit 0 is the flash's busy flag. It is polled with no delay between reads
            // until it clears or the timeout passes.
            while ((WriteRead(new[] { READ_STATUS }, 1)[0] & 0x01) != 0)
            {
                if (DateTime.Now - start > BusyTimeout)
                {
                    throw new TimeoutException("SPI flash stays busy.");
                }
            }
        }

        private void EraseSector(int address)
        {
            WriteEnable();
            Write(Command(SECTOR_ERASE, address));
            WaitWhileBusy();
        }

        /// <summary>
        /// Programs data[offset, offset + count) at the same flash addresses, page by page; offset is
        /// page aligned.
        /// </summary>
        private void Program(ChipSelect chip, byte[] data, int offset, int count)
        {
            var pageSize = GetSetting(chip, "PageSize");
            for (var address = offset; address < offset + count; address += pageSize)
            {
                // Splits the range into pageSize pieces starting at offset. For example, pageSize
                // 256, offset 4096 and count 1000 give writes of 256 bytes at 4096, 4352 and 4608
                // and of 232 bytes at 4864. With a page-aligned offset, each piece stays inside
                // one page.
                var length = Math.Min(pageSize, offset + count - address);
                var buffer = Command(PAGE_PROGRAM, address, length);
                // The data index equals the flash address, so data must hold the bytes at their
                // flash positions; the payload goes after the 4-byte command header.
                Buffer.BlockCopy(data, address, buffer, 4, length);
                WriteEnable();
                Write(buffer);
                // Each page must finish before the next write enable is sent.
                WaitWhileBusy();
            }
        }
        #endregion
    }
}
