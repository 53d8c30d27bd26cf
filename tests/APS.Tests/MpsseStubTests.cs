using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using MpsseDrivers;
using MpsseDrivers.Utils;
using Xunit;

namespace APS.Tests
{
    /// <summary>
    /// Runs alone: the stub folder is a process-wide setting and a channel can be open only once.
    /// </summary>
    [CollectionDefinition("MpsseStub", DisableParallelization = true)]
    public class MpsseStubCollection { }

    /// <summary>
    /// MpsseSpiWrapper against the stand-in in stubs/ftdi: a page programmed on flash chip 1 reads back.
    /// </summary>
    [Collection("MpsseStub")]
    public class MpsseStubTests
    {
        [Fact]
        public void ProgrammedPageReadsBack()
        {
            // The stub folder is process-wide, so the old value is kept and restored in the outer
            // finally.
            var oldDir = Environment.GetEnvironmentVariable("APS_STUB_DIR");
            // Each run gets a fresh folder, which is deleted afterwards.
            var dir = Path.Combine(Path.GetTempPath(), "MpsseStubTests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("APS_STUB_DIR", dir);
            try
            {
                // This picks the first channel whose serial number ends in A. First throws
                // InvalidOperationException if no channel does.
                var index = Enumerable.Range(0, (int)MpsseSpiWrapper.GetConnectedChannelsNum())
                    .First(i => MpsseSpiWrapper.GetChannelInfo((uint)i).SerialNumber.EndsWith("A"));
                // The inner finally closes the channel, because a channel can be open only once.
                var handle = MpsseSpiWrapper.OpenChannel((uint)index);
                try
                {
                    // The native record ends in a pointer-sized handle.
                    Assert.Equal(96 + IntPtr.Size, Marshal.SizeOf(typeof(FtDeviceListInfo)));
                    // The channel info must report the address of the handle that was just opened.
                    Assert.Equal((IntPtr)handle, MpsseSpiWrapper.GetChannelInfo((uint)index).ChipHandleAddress);
                    var config = new ChannelConfig { ClockRateKhz = 10000 };
                    config.ConfigOptions = ChannelConfig.SetConfigOptions(SpiMode.SpiMode0, ChipSelect.FlashChip1, false);
                    MpsseSpiWrapper.InitChannel(handle, ref config);
                    // The page is 256 bytes of (i * 7 + 1) truncated to a byte. For example, i =
                    // 40 gives 281, which is stored as 25.
                    var page = Enumerable.Range(0, 256).Select(i => (byte)(i * 7 + 1)).ToArray();
                    MpsseSpiWrapper.Write(handle, new byte[] { 0x06 }, 1, false);
                    // The program and read commands carry the same three bytes after their first
                    // byte, so the read targets the page just written.
                    var program = new byte[] { 0x02, 0x00, 0x01, 0x00 }.Concat(page).ToArray();
                    MpsseSpiWrapper.Write(handle, program, (uint)program.Length, false);
                    var readBack = new byte[page.Length];
                    MpsseSpiWrapper.Write(handle, new byte[] { 0x03, 0x00, 0x01, 0x00 }, 4, true);
                    MpsseSpiWrapper.Read(handle, readBack, (uint)readBack.Length, true);
                    Assert.Equal(page, readBack);
                }
                finally
                {
                    MpsseSpiWrapper.CloseChannel(handle);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("APS_STUB_DIR", oldDir);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
