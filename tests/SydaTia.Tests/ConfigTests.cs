using SydaTia.Service;
using Xunit;

namespace SydaTia.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void APIBaseUrlPrefixesTheScheme()
        {
            Assert.StartsWith("http://", Config.GetInstance().APIBaseUrl);
        }
    }
}
