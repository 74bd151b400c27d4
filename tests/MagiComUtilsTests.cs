using BelviLix.Plugins.MagiCOM;
using Xunit;

namespace BelviLix.Tests
{
    public class MagiComUtilsTests
    {
        [Fact]
        public void WithoutServerNothingIsLoadedAndReadsFallBack()
        {
            MagiComUtils utils = MagiComUtils.GetMagiComUtilsInstance();
            Assert.Same(utils, MagiComUtils.GetMagiComUtilsInstance());
            Assert.False(utils.IsBelviLixLoaded(0, false));
            Assert.Throws<BelviLix.Plugins.ApplicationException>(() => utils.GetVersion());
            Assert.Equal(2.5, utils.GetPartAttribute<double>("1F", "/part/qv_sizingflow/ls", 2.5));
            Assert.Equal("none", utils.GetPartAttribute<string>("1F", "/part/system/id", "none"));
        }
    }
}
