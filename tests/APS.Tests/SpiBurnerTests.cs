/*
 * Tests burning, verifying, dumping and sector-by-sector rewriting of SPI flash through SpiBurner,
 * giving each test a fresh temporary folder that APS_STUB_DIR points at. The constructor sets the
 * variable before creating the burner and opening the channel of board 0; Dispose closes the
 * burner, restores the variable and deletes the folder. Results are checked through Verify, a Dump
 * file and new lines in stub.log.
 */
using System;
using System.IO;
using System.Linq;
using MpsseDrivers;
using MpsseDrivers.Utils;
using SPICommon.Utils;
using Xunit;

namespace APS.Tests
{
    /// <summary>
    /// SpiBurner against the stand-in in stubs/ftdi on its first board, one fresh stub folder per test.
    /// </summary>
    [Collection("MpsseStub")]
    public class SpiBurnerTests : IDisposable
    {
        private const int SECTOR = 4096;
        /// <summary>
        /// Kept so Dispose can restore the process-wide variable.
        /// </summary>
        private readonly string _oldDir = Environment.GetEnvironmentVariable("APS_STUB_DIR");
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "SpiBurnerTests-" + Guid.NewGuid().ToString("N"));
        private readonly SpiBurner _spi;

        public SpiBurnerTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("APS_STUB_DIR", _dir);
            _spi = new SpiBurner(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SpiConfig.xml"));
            _spi.InitSpiChannel(0xffffffff, true, MpsseSpiWrapper.GetChannelInfo(0).SerialNumber);
        }

        public void Dispose()
        {
            // Closes the burner before its folder is deleted.
            _spi.Close();
            Environment.SetEnvironmentVariable("APS_STUB_DIR", _oldDir);
            Directory.Delete(_dir, true);
        }

        private string WriteFile(string name, byte[] data)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        [Theory]
        [InlineData(ChipSelect.FlashChip1)]
        [InlineData(ChipSelect.FlashChip2)]
        public void BurnErasesTheCoveredSectorsAndProgramsAcrossPageEdges(ChipSelect chip)
        {
            // Zero-fills three sectors first, so erased bytes (0xFF) can be told apart from
            // untouched ones (0x00).
            _spi.Burn(chip, WriteFile("zeros.bin", new byte[3 * SECTOR]));
            // 4096 + 256 + 17 = 4369 bytes: a full sector, a full page, then 17 bytes into the
            // next page.
            var data = new byte[SECTOR + 256 + 17];
            new Random(1).NextBytes(data);
            var file = WriteFile("data.bin", data);

            _spi.Burn(chip, file);

            Assert.True(_spi.Verify(chip, file));
            // Changing only the final byte shows Verify compares up to the file's end.
            data[data.Length - 1] ^= 0xFF;
            Assert.False(_spi.Verify(chip, WriteFile("other.bin", data)));
            _spi.Dump(chip, Path.Combine(_dir, "dump.bin"));
            var dump = File.ReadAllBytes(Path.Combine(_dir, "dump.bin"));
            // Bytes 4369 to 8191 read 0xFF, so the partly written second sector was erased as a
            // whole.
            Assert.All(dump.Skip(data.Length).Take(2 * SECTOR - data.Length), b => Assert.Equal(0xFF, b));
            // The third sector keeps its zeros, so erasing stopped at the covered sectors.
            Assert.All(dump.Skip(2 * SECTOR).Take(SECTOR), b => Assert.Equal(0x00, b));
        }

        [Fact]
        public void OptimizationBurnRewritesOnlyTheChangedSector()
        {
            var data = new byte[3 * SECTOR + 100];
            new Random(2).NextBytes(data);
            _spi.Burn(ChipSelect.FlashChip1, WriteFile("data.bin", data));
            // Byte 4106 lies in the second sector, at address 0x001000.
            data[SECTOR + 10] ^= 0xFF;
            var file = WriteFile("changed.bin", data);
            var linesBefore = File.ReadAllLines(Path.Combine(_dir, "stub.log")).Length;

            _spi.OptimizationBurn(ChipSelect.FlashChip1, file);

            Assert.True(_spi.Verify(ChipSelect.FlashChip1, file));
            var flashLines = File.ReadAllLines(Path.Combine(_dir, "stub.log")).Skip(linesBefore).Where(l => l.Contains(" FLASH1 ")).ToList();
            Assert.Single(flashLines, l => l.EndsWith(" FLASH1 ERASE 001000 4096"));
            // 4096 / 256 = 16 page programs, all at addresses 0x001000 to 0x001F00.
            Assert.Equal(SECTOR / 256, flashLines.Count(l => l.Contains(" FLASH1 PROGRAM 001")));
            // One erase plus 16 programs leaves no other flash operation on chip 1.
            Assert.Equal(1 + SECTOR / 256, flashLines.Count);
        }
    }
}
