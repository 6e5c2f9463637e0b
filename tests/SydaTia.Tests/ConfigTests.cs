/*
 * Checks how Config builds the API base URL from the APIBaseUrl app setting and how ProxyModel
 * joins host and port.
 */
using System.Configuration;
using SydaTia.Service;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// Shares this collection with MeetingTests, so xUnit runs them one after another rather than
    /// in parallel.
    /// </summary>
    [Collection("Static state")]
    public class ConfigTests
    {
        [Theory]
        [InlineData("127.0.0.1:18080", "http://127.0.0.1:18080")]
        [InlineData("https://api.example", "https://api.example")]
        [InlineData("", "")]
        public void APIBaseUrlPrefixesTheSchemeOnlyWhenMissing(string setting, string expected)
        {
            // The setting lives in process-wide AppSettings, so the old value is put back in
            // finally even when the assertion fails.
            string saved = ConfigurationManager.AppSettings["APIBaseUrl"];
            try
            {
                ConfigurationManager.AppSettings.Set("APIBaseUrl", setting);
                Assert.Equal(expected, Config.GetInstance().APIBaseUrl);
            }
            finally
            {
                ConfigurationManager.AppSettings.Set("APIBaseUrl", saved);
            }
        }

        [Fact]
        public void ProxyAddressJoinsHostAndPortOrIsEmpty()
        {
            Assert.Equal("http://10.1.2.3:3128", new ProxyModel { UrlAddress = "10.1.2.3", UrlPort = "3128" }.Address);
            Assert.Equal(string.Empty, new ProxyModel { UrlPort = "3128" }.Address);
        }
    }
}
