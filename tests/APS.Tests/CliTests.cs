using System;
using System.IO;
using System.Linq;
using Xunit;

namespace APS.Tests
{
    /// <summary>
    /// The command line's commands, each one a new process of the UI exe, against the host and the
    /// stand-in with two boards.
    /// </summary>
    [Collection("Service")]
    public class CliTests
    {
        private const string Relays = "01";
        private readonly ServiceFixture _fixture;
        private readonly string _dataHome = ServiceFixture.NewTempDir();

        public CliTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        private string Run(params string[] args)
        {
            var result = ServiceFixture.RunUiWithSettingsIn(_dataHome, args);
            Assert.True(result.Item1 == 0, result.Item2);
            return result.Item2;
        }

        private string Fails(params string[] args)
        {
            var result = ServiceFixture.RunUiWithSettingsIn(_dataHome, args);
            Assert.Equal(1, result.Item1);
            return result.Item2;
        }

        [Fact]
        public void GetDevListsTheBoards()
        {
            var output = Run("getDev");
            Assert.Contains(ServiceFixture.Board1, output);
            Assert.Contains(ServiceFixture.Board2, output);
        }

        [Fact]
        public void TheBoardChosenByInitOrInitDevIsUsedByTheNextRuns()
        {
            _fixture.SetRegister("APSTEST1", Relays, "000000");
            _fixture.SetRegister("APSTEST2", Relays, "000000");

            Run("connect", "EXT1");
            Assert.Equal("000008", _fixture.Register("APSTEST1", Relays));

            Assert.Contains("Initialized APS3 successfully.", Run("init", "APS3", ServiceFixture.Board2));
            Run("connect", "ext2");
            Assert.Equal("000010", _fixture.Register("APSTEST2", Relays));

            var name = Run("getDev").Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(ServiceFixture.Board1));
            Assert.Contains("initialized Intel(R) APS Device: '" + name + "'", Run("initDev", name));
            Run("disconnect", "EXT1");
            Assert.Equal("000000", _fixture.Register("APSTEST1", Relays));
            Assert.Equal("000010", _fixture.Register("APSTEST2", Relays));
        }

        [Fact]
        public void PowerSourcesAreSetAndDcNeedsABattery()
        {
            Run("init", "APS3", ServiceFixture.Board1);
            Run("ac");
            Assert.Contains("Power Source: {Ac}", Run("s"));
            Run("g3");
            Assert.Contains("Power Source: {G3}", Run("s"));
            Assert.Contains("DC is enabled only for Mobile platforms", Run("dc"));
            Assert.Contains("DC is enabled only for Mobile platforms", Run("acdc"));
            Assert.Contains("Power Source: {G3}", Run("s"));

            ServiceFixture.EditSettings(_dataHome, s => s.Replace("<PlatformType>Desktop</PlatformType>", "<PlatformType>Mobile</PlatformType>"));
            Run("dc");
            Assert.Contains("Power Source: {DcOrBattery}", Run("s"));
            Run("acdc");
            Assert.Contains("Power Source: {AcOrBattery}", Run("s"));
        }

        [Fact]
        public void ButtonsArePressedForTheirHoldTime()
        {
            Run("init", "APS3", ServiceFixture.Board1);
            var log = _fixture.StubLog.Length;
            Assert.Contains("PWR with holdtime = 700 (ms)", Run("pwr", "700"));
            Assert.Contains("RST with holdtime = 500 (ms)", Run("rst"));
            Assert.Contains("illegal argument", Fails("rst", "-5"));
            Run("upwr");

            var presses = _fixture.Writes(ServiceFixture.Board1, "02", log);
            Assert.Equal(new[] { "000001", "000000", "000002", "000000", "000001", "000000" }, presses.Select(p => p.Item2));
            Assert.InRange(presses[1].Item1 - presses[0].Item1, 700, 1500);
            Assert.InRange(presses[3].Item1 - presses[2].Item1, 500, 1300);
            Assert.InRange(presses[5].Item1 - presses[4].Item1, 4000, 4800);
        }

        [Fact]
        public void ClearCmosRunsTheSequenceItDescribes()
        {
            Run("init", "APS3", ServiceFixture.Board1);
            ServiceFixture.EditSettings(_dataHome, s => s.Replace(">10000<", ">100<"));
            _fixture.SetRegister("APSTEST1", Relays, "000001");
            var log = _fixture.StubLog.Length;

            var output = Run("cmos");
            Assert.Contains("Connect the clear CMOS jumper for 8000 ms", output);
            var writes = _fixture.Writes(ServiceFixture.Board1, Relays, log);
            Assert.Equal(new[] { "000000", "000004", "000000", "000000", "000001" }, writes.Select(w => w.Item2));
            Assert.InRange(writes[2].Item1 - writes[1].Item1, 8000, 8800);
        }

        [Fact]
        public void ConnectorsAreSwitchedByEnumOrCustomName()
        {
            Run("init", "APS3", ServiceFixture.Board1);
            _fixture.SetRegister("APSTEST1", Relays, "000000");
            ServiceFixture.EditSettings(_dataHome, s => s.Replace("<RelaysEx />", "<RelaysEx><RelayEx><Index>4</Index><CustomName>Fan</CustomName></RelayEx></RelaysEx>"));

            Assert.Contains("Connect EXT5", Run("connect", "fan"));
            Assert.Equal("000080", _fixture.Register("APSTEST1", Relays));
            Run("disconnect", "Fan");
            Assert.Equal("000000", _fixture.Register("APSTEST1", Relays));
            Assert.Contains("the argument 'Usb1S' is illegal", Run("connect", "Usb1S"));
            Assert.Contains("the argument 'nothing' is illegal", Run("connect", "nothing"));
            Assert.Equal("000000", _fixture.Register("APSTEST1", Relays));
        }

        [Fact]
        public void SignalsInexAndPostCodeAreDecoded()
        {
            Run("init", "APS3", ServiceFixture.Board2);
            _fixture.SetRegister("APSTEST2", "81", "05003F");
            _fixture.SetRegister("APSTEST2", "82", "12ABCD");

            var states = Run("s");
            Assert.Contains("System State: {On}", states);
            Assert.Contains("ME State: {M0}", states);
            Assert.Contains("PG State: {Good}", states);
            Assert.Contains("DeepSx State: {NotDeepSx}", states);
            Assert.Contains("S0Ix State: {S0i3}", states);
            Assert.Contains("Inex1 (Deep-Sx) State: {High}, Inex2 State: {Low}, Inex3 State: {High}, Inex4 State: {Low}", Run("inex"));
            Assert.Contains("Post Code: ABCD", Run("postcode"));

            _fixture.SetRegister("APSTEST2", "81", "000000");
            Assert.Contains("System State: {Off}", Run("s"));
        }

        [Fact]
        public void DelayWaitsAndRefusesBadTimes()
        {
            Assert.Contains("Delay for 0.3 seconds", Run("delay", "0.3"));
            Assert.Contains("Invalid time to delay", Run("delay", "-1"));
            Assert.Contains("illegal argument", Run("delay", "soon"));
            Assert.Contains("illegal argument", Fails("delay"));
        }

        [Fact]
        public void ConfigurationAndVersionArePrinted()
        {
            Run("init", "APS3", ServiceFixture.Board2);
            var configuration = Run("p");
            Assert.Contains("Device version: APS3", configuration);
            Assert.Contains("Device ID: " + ServiceFixture.Board2, configuration);
            Assert.Contains("Code Version: 3.1.0", Run("ver"));
        }

        [Fact]
        public void IdentifyBlinksTheLeds()
        {
            Run("init", "APS3", ServiceFixture.Board1);
            var log = _fixture.StubLog.Length;
            Run("identify");
            var writes = _fixture.Writes(ServiceFixture.Board1, "03", log).Select(w => w.Item2).ToArray();
            Assert.Equal(Enumerable.Range(0, 20).Select(i => i % 2 == 0 ? "0003FF" : "000000"), writes);
        }

        [Fact]
        public void UpgradePlaysTheSvfFile()
        {
            var svf = Path.Combine(_dataHome, "fpga.svf");
            File.WriteAllText(svf, "SIR 8 TDI (C3);\nSDR 24 TDI (ABCDEF);\n");
            Run("init", "APS3", ServiceFixture.Board1);
            Assert.Contains("FPGA Code Update Done Successfully", Run("upgrade", svf));
            Assert.Contains("ABCDEF", _fixture.StubLog);
            Assert.Contains("FPGA Code Update Failed", Fails("upgrade", Path.Combine(_dataHome, "missing.svf")));
        }

        [Fact]
        public void TheActiveUsbIsSetAndRead()
        {
            Run("init", "APS3", ServiceFixture.Board1);
            Run("setActiveUSB", "USB2");
            Assert.Contains("The Active USB switch is USB_2", Run("getActiveUSB"));
            Run("setActiveUSB", "usb1");
            Assert.Contains("The Active USB switch is USB_1", Run("getActiveUSB"));
            Assert.Contains("USB switch parameter is wrong", Fails("setActiveUSB", "usb3"));
        }

        [Fact]
        public void WithTheServiceDownACommandFailsWithAnError()
        {
            _fixture.StopHost();
            try
            {
                Assert.Contains("EXCEPTION", Fails("ver"));
            }
            finally
            {
                _fixture.StartHost();
            }
        }
    }
}
