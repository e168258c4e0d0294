using Xunit;

namespace comobrivia.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void InteropAssemblyLoads()
        {
            Assert.Equal("InstDev", typeof(InstDev.IPGIDX).Assembly.GetName().Name);
        }
    }
}
