using System.IO;
using APS_UI;
using APSCommon.General;
using MpsseDrivers.Utils;
using Xunit;

namespace APS.Tests
{
    /// <summary>
    /// The manager calls that nothing in the program calls yet, through the manager the factory gives.
    /// </summary>
    [Collection("Service")]
    public class ManagerTests
    {
        private readonly ServiceFixture _fixture;

        public ManagerTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void CallsWithoutACallerWork()
        {
            // The cast is needed because the calls below are on Aps3Manager.
            var manager = (Aps3Manager)ApsManagerFactory.SetApsDriverType(APSVersion.APS3, null);
            manager.Settings = new APSUISettings { DeviceID = ServiceFixture.Board2 };
            Assert.True(manager.InitializeAndConfigureDevice());

            Assert.True(manager.CheckFileIsLegalXml("PlatformSignalMapping.xml"));
            var broken = Path.Combine(ServiceFixture.NewTempDir(), "broken.xml");
            // This file is well-formed XML, but its Bit attribute is not a number, and the check
            // must reject it.
            File.WriteAllText(broken, "<PlatformSignalMapping><Signal Name=\"A\" Bit=\"x\" /></PlatformSignalMapping>");
            Assert.False(manager.CheckFileIsLegalXml(broken));

            manager.UpdateHwNameIfAvailable("rack7");
            // The device list shows a named board as "<serial> - <name>".
            Assert.Contains(ServiceFixture.Board2 + " - rack7", ServiceFixture.RunUi("getDev").Item2);

            // Register 81 is preset here. The LED update must then leave 00021F in register 03.
            _fixture.SetRegister("APSTEST2", "81", "01021F");
            manager.UpdateLedsIfAvailable(manager.GetPlatformSignals());
            Assert.Equal("00021F", _fixture.Register("APSTEST2", "03"));

            var spi = manager.GetSpiDriver();
            // The chip is erased first so that Blank has a known state to report.
            spi.Erase(ChipSelect.FlashChip2);
            Assert.True(spi.Blank(ChipSelect.FlashChip2));
            Assert.Equal(new byte[] { 0xEF, 0x40, 0x14 }, spi.WriteRead(ChipSelect.FlashChip2, new byte[] { 0x9F }, 3));
        }
    }
}
