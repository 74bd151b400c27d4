/*
 * Checks that creating MagiCOM with no BelviLix server throws the plug-in's ApplicationException
 * with the not-loaded message.
 */
using BelviLix.Plugins.MagiCOM;
using Xunit;

namespace BelviLix.Tests
{
    public class MagiCOMTests
    {
        [Fact]
        public void ConstructingWithoutServerThrowsNotLoaded()
        {
            var ex = Assert.Throws<BelviLix.Plugins.ApplicationException>(() => new MagiCOM());
            Assert.Equal("BelviLix is not loaded", ex.Message);
        }
    }
}
