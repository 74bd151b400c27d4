/*
 * Checks that, with no server, a part attribute read through GetMagiComUtilsInstance returns the
 * default passed in.
 */
using BelviLix.Plugins.MagiCOM;
using Xunit;

namespace BelviLix.Tests
{
    public class MagiComUtilsTests
    {
        [Fact]
        public void WithoutServerAReadGivesItsDefault()
        {
            Assert.Equal(2.5, MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<double>("1F", "/part/qv_sizingflow/ls", 2.5));
        }
    }
}
