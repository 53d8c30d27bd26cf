using Xunit;

namespace APS.Tests
{
    public class CliUsageTests
    {
        [Fact]
        public void UsageSucceedsAndAnUnknownCommandFails()
        {
            var usage = ServiceFixture.RunUi("/?");
            Assert.Equal(0, usage.Item1);
            Assert.Contains("Usage:", usage.Item2);
            Assert.Contains("Available Connectors for connect and disconnect commands are: AcPower,", usage.Item2);
            Assert.DoesNotContain("Usb1S", usage.Item2);

            var unknown = ServiceFixture.RunUi("foo");
            Assert.Equal(1, unknown.Item1);
            Assert.Contains("ERROR: 'foo' is illegal command.", unknown.Item2);
        }
    }
}
