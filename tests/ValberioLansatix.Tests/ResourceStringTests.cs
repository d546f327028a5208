using SMD210API;
using SMD3API;
using Xunit;

namespace ValberioLansatix.Tests
{
    // How a resource string picks the transport: a string no pattern matches, or a route the device has no
    // transport for, is refused before any port is touched; a named port that does not exist fails the connect.
    public class ResourceStringTests
    {
        [Theory]
        [InlineData("NET")]
        [InlineData("NET 127.0.0.1 11312 TEXT")]
        [InlineData("COM3 MODBUS")]
        [InlineData("COM 3 TEXT")]
        [InlineData("TCP 127.0.0.1")]
        public void Smd3RefusesResourcesWithoutATransport(string resource)
        {
            Assert.False(new SMD3().Connect(resource));
        }

        [Fact]
        public void NamedPortThatDoesNotExistFailsTheConnect()
        {
            Assert.False(new SMD3().Connect("COM987 TEXT"));
            Assert.False(new NGC3().Connect("COM987 TEXT"));
            Assert.False(new SMD210().Connect("COM987 TEXT"));
        }
    }
}
