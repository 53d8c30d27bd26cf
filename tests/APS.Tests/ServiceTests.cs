using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using APSCommon;
using APSCommonUtils;
using APSCommonUtils.Interfaces;
using APSCommonUtils.SpiUtils;
using FtcDrivers.Wrappers;
using MpsseDrivers.Utils;
using Xunit;

namespace APS.Tests
{
    /// <summary>
    /// The service's jobs, called through WCF on the host as a client calls it.
    /// </summary>
    [Collection("Service")]
    public class ServiceTests
    {
        private readonly ServiceFixture _fixture;
        /// <summary>
        /// This facade is the WCF client the fixture provides, not an in-process instance.
        /// </summary>
        private readonly IFTCWrappersFacade _facade = ServiceFixture.Facade;

        public ServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// A single command is wrapped in a list. A null command passes a null list, so the
        /// service's null-command path is reached. The message is reset before every call.
        /// </summary>
        private ServiceCommandStatus Execute(APSCommand command, out byte[] retBytes, out string message)
        {
            message = null;
            return _facade.ExecuteCommand(command == null ? null : new List<APSCommand> { command }, out retBytes, ref message);
        }

        /// <summary>
        /// Fails the test unless the status is Success, then returns the reply bytes.
        /// </summary>
        private byte[] Run(APSCommand command)
        {
            byte[] retBytes;
            string message;
            Assert.Equal(ServiceCommandStatus.Success, Execute(command, out retBytes, out message));
            return retBytes;
        }

        private string[] Devices()
        {
            string[] devices;
            string message = null;
            Assert.Equal(ServiceCommandStatus.Success, _facade.GetConnectedDevicesFullName(out devices, ref message));
            return devices;
        }

        [Fact]
        public void BoardsAreListedWithTheirNames()
        {
            Run(new USBCommand { APSId = ServiceFixture.Board2, USBOp = USBOptions.SetName, args = Encoding.ASCII.GetBytes("bench") });

            Assert.Equal(new[] { ServiceFixture.Board1, ServiceFixture.Board2 + " - bench" }, Devices());
            // Once a board is named, it is addressed by its full listed name.
            var name = Run(new USBCommand { APSId = ServiceFixture.Board2 + " - bench", USBOp = USBOptions.GetName });
            // The name comes back padded with zero bytes.
            Assert.Equal("bench", Encoding.ASCII.GetString(name).TrimEnd('\0'));
        }

        [Fact]
        public void ARegisterReadsWhatWasWritten()
        {
            Run(new USBCommand { APSId = ServiceFixture.Board1, USBOp = USBOptions.Write, USBOpCode = 0x10, args = new byte[] { 1, 2, 3 } });

            Assert.Equal(new byte[] { 1, 2, 3 }, Run(new USBCommand { APSId = ServiceFixture.Board1, USBOp = USBOptions.Read, USBOpCode = 0x10 }));
            // The stub logs the bytes in reverse order, so 1, 2, 3 written to register 10 appears
            // as "030201".
            Assert.Contains("10 = 030201", File.ReadAllText(Path.Combine(_fixture.BoardDir("APSTEST1"), "registers.txt")));
        }

        [Theory]
        [InlineData(ChipSelect.FlashChip1, "flash1.bin")]
        [InlineData(ChipSelect.FlashChip2, "flash2.bin")]
        public void FlashIsBurntVerifiedDumpedErasedAndOptimized(ChipSelect chip, string flashFile)
        {
            var dir = ServiceFixture.NewTempDir();
            // The image is 3 * 4096 + 100 = 12388 bytes, spanning four 4096-byte sectors. Byte
            // 4101 is flipped, which falls in the sector at 0x1000.
            var image = Enumerable.Range(0, 3 * 4096 + 100).Select(i => (byte)(i * 7)).ToArray();
            var changed = (byte[])image.Clone();
            changed[4096 + 5] ^= 0xFF;
            File.WriteAllBytes(Path.Combine(dir, "image.bin"), image);
            File.WriteAllBytes(Path.Combine(dir, "changed.bin"), changed);
            SPICommand Spi(SPIOptions op, string file = null) => new SPICommand { APSId = ServiceFixture.Board1, SpiOp = op, FlashChip = chip, FileName = file == null ? null : Path.Combine(dir, file) };

            Run(Spi(SPIOptions.Burn, "image.bin"));
            // The first reply byte is 1 on a match and 0 on a mismatch.
            Assert.Equal(1, Run(Spi(SPIOptions.Verify, "image.bin"))[0]);
            Assert.Equal(0, Run(Spi(SPIOptions.Verify, "changed.bin"))[0]);
            Run(Spi(SPIOptions.Dump, "dump.bin"));
            // The dump can be longer than the image, so only its prefix is compared.
            Assert.Equal(image, File.ReadAllBytes(Path.Combine(dir, "dump.bin")).Take(image.Length));
            Assert.Equal(0, Run(Spi(SPIOptions.Blank))[0]);
            Run(Spi(SPIOptions.Erase));
            Assert.Equal(1, Run(Spi(SPIOptions.Blank))[0]);

            Run(Spi(SPIOptions.Burn, "image.bin"));
            // Only log lines written after this point are searched.
            var logLength = _fixture.StubLog.Length;
            Run(Spi(SPIOptions.OptimizationBurn, "changed.bin"));
            var erases = _fixture.StubLog.Substring(logLength).Split('\n').Where(l => l.Contains(" ERASE ")).ToArray();
            // The 13 characters are " ERASE " plus six hex digits, so the one erase must be of the
            // sector at 001000.
            Assert.Equal(" ERASE 001000", Assert.Single(erases).Substring(erases[0].IndexOf(" ERASE "), 13));
            Assert.Equal(1, Run(Spi(SPIOptions.Verify, "changed.bin"))[0]);
            Assert.Equal(changed, File.ReadAllBytes(Path.Combine(_fixture.BoardDir("APSTEST1"), flashFile)).Take(changed.Length));

            var writeRead = Spi(SPIOptions.WriteRead);
            writeRead.Buffer = new byte[] { 0x9F };
            // Three reply bytes are read, and the third must be 20 (0x14).
            writeRead.Args = new[] { ChannelConfig.SetConfigOptions(SpiMode.SpiMode0, chip, false), 3u };
            Assert.Equal(20, Run(writeRead)[2]);
        }

        [Fact]
        public void FpgaUpdatePlaysTheSvfFileAndTheBoardAnswersAfterwards()
        {
            var dir = ServiceFixture.NewTempDir();
            var good = Path.Combine(dir, "good.svf");
            var bad = Path.Combine(dir, "bad.svf");
            // After 1234 is shifted in, good.svf expects TDO 1234 and bad.svf expects 4321. The
            // first must pass and the second must fail. The good file also has a comment line and
            // a command split across two lines.
            File.WriteAllText(good, "! test\nSIR 8 TDI (A5);\nSDR 16 TDI (1234);\nRUNTEST 10 TCK;\nSDR 16 TDI (0000)\n  TDO (1234) MASK (FFFF);\n");
            File.WriteAllText(bad, "SDR 16 TDI (1234);\nSDR 16 TDI (0000) TDO (4321) MASK (FFFF);\n");
            var named = ServiceFixture.Board2 + " - bench";
            Run(new USBCommand { APSId = ServiceFixture.Board2, USBOp = USBOptions.SetName, args = Encoding.ASCII.GetBytes("bench") });

            Run(new JTAGCommand { APSId = named, JTAGOp = JTAGOptions.FPGA_UPDATE, FileName = good });
            Assert.Contains("1234", _fixture.StubLog);
            // The board must still answer a register read after the update.
            Assert.NotNull(Run(new USBCommand { APSId = named, USBOp = USBOptions.Read, USBOpCode = 0x80 }));

            byte[] retBytes;
            string message;
            Assert.Equal(ServiceCommandStatus.Error, Execute(new JTAGCommand { APSId = named, JTAGOp = JTAGOptions.FPGA_UPDATE, FileName = bad }, out retBytes, out message));
            Assert.Equal(ServiceCommandStatus.Error, Execute(new JTAGCommand { APSId = named, JTAGOp = JTAGOptions.FPGA_UPDATE, FileName = "" }, out retBytes, out message));
            Assert.Contains("svf file path can't be empty.", message);
            // The board must answer even after the two failed updates.
            Assert.NotNull(Run(new USBCommand { APSId = named, USBOp = USBOptions.Read, USBOpCode = 0x80 }));
        }

        [Fact]
        public void DelaySleepsAndBadCommandsGetErrorReplies()
        {
            var watch = Stopwatch.StartNew();
            Run(new DelayCommand { MsDelay = 300 });
            Assert.True(watch.ElapsedMilliseconds >= 300);

            byte[] retBytes;
            string message;
            Assert.Equal(ServiceCommandStatus.Error, Execute(new DelayCommand { MsDelay = -1 }, out retBytes, out message));
            Assert.Contains("Delay can't be less than 0.", message);
            // A null command gives Failure, not Error.
            Assert.Equal(ServiceCommandStatus.Failure, Execute(null, out retBytes, out message));
            Assert.Contains("Command is null", message);
            // A command type that no client can send over WCF; the facade is called in this process.
            message = null;
            Assert.Equal(ServiceCommandStatus.Failure, new APSService.FtcWrappersFacade().ExecuteCommand(
                new List<APSCommand> { new APSCommand { CommandType = (APSCommandType)99 } }, out retBytes, ref message));
            Assert.Contains("Command not specified", message);
        }
    }

    /// <summary>
    /// The facade in this process, on the second board, which no other test in this process opens.
    /// </summary>
    [Collection("MpsseStub")]
    public class FacadeHandleTests
    {
        /// <summary>
        /// The handle is closed directly in the native library, behind the facade's back.
        /// </summary>
        [DllImport("ftd2xx.dll")]
        private static extern uint FT_Close(IntPtr handle);

        [Fact]
        public void ABoardWhoseUsbHandleWentBadAnswersAgainAfterOneError()
        {
            // Both stub variables are process-wide, so they are kept and restored in finally.
            var oldDir = Environment.GetEnvironmentVariable("APS_STUB_DIR");
            var oldBoards = Environment.GetEnvironmentVariable("APS_STUB_BOARDS");
            Environment.SetEnvironmentVariable("APS_STUB_DIR", ServiceFixture.NewTempDir());
            Environment.SetEnvironmentVariable("APS_STUB_BOARDS", "APSTEST1,APSTEST2");
            try
            {
                var facade = new APSService.FtcWrappersFacade();
                byte[] retBytes;
                string message = null;
                Func<APSCommand, ServiceCommandStatus> execute = c => facade.ExecuteCommand(new List<APSCommand> { c }, out retBytes, ref message);
                var read = new USBCommand { APSId = ServiceFixture.Board2, USBOp = USBOptions.Read, USBOpCode = 0x80 };
                Assert.Equal(ServiceCommandStatus.Success, execute(read));
                // The handle goes bad underneath, as when the board is plugged in again.
                Assert.Equal(0u, FT_Close(FtcUsbWrapper.FT_NET_GetDeviceInfoList().Single(n => new string(n.SerialNumber) == ServiceFixture.Board2).ftHandle));

                // Exactly one command fails on the bad handle. The SPI command after it and the
                // repeated read must both succeed.
                Assert.Equal(ServiceCommandStatus.Error, execute(read));
                Assert.Equal(ServiceCommandStatus.Success, execute(new SPICommand { APSId = ServiceFixture.Board2, SpiOp = SPIOptions.Blank, FlashChip = ChipSelect.FlashChip1 }));
                Assert.Equal(ServiceCommandStatus.Success, execute(read));
            }
            finally
            {
                Environment.SetEnvironmentVariable("APS_STUB_DIR", oldDir);
                Environment.SetEnvironmentVariable("APS_STUB_BOARDS", oldBoards);
            }
        }
    }
}
