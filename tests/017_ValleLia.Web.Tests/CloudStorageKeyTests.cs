/*
 * Checks the text form of cloud storage keys: a service name alone, or a service name followed by
 * a colon and parameters joined by "//". Keys are parsed into these parts and must rebuild to the
 * same text. Malformed keys are refused, and a shared link's URL is mapped to a service name.
 */
using ValleLia.Web.CloudStorage;
using Xunit;

namespace ValleLia.Web.Tests
{
    public class CloudStorageKeyTests
    {
        [Theory]
        [InlineData("Box", "Box", new string[0])]
        [InlineData("CatendaHub:p1", "CatendaHub", new[] { "p1" })]
        [InlineData("ACC:h1//p1", "ACC", new[] { "h1", "p1" })]
        public void KeyIsSplitIntoServiceAndParameters(string key, string service, string[] parameters)
        {
            Assert.True(CloudStorageManager.TryParseCloudStorageKey(key, out var serviceKey, out var serviceParams));
            Assert.Equal(service, serviceKey);
            Assert.Equal(parameters, serviceParams);
            // Rebuilding a key from its parsed parts must give back the exact original text.
            Assert.Equal(key, CloudStorageManager.GetCloudStorageKey(serviceKey, serviceParams));
        }

        [Theory]
        [InlineData("ACC:a/b")]
        [InlineData("ACC:h1//p1//x")]
        [InlineData("")]
        public void MalformedKeyIsRefused(string key)
        {
            // A single slash, a third ACC parameter, or an empty key each make parsing fail.
            Assert.False(CloudStorageManager.TryParseCloudStorageKey(key, out _, out _));
        }

        [Theory]
        [InlineData("https://app.box.com/s/abc123", "Box")]
        [InlineData("https://example.com/s/abc123", null)]
        public void SharedLinkNamesItsService(string url, string expected)
        {
            // Only the host differs between the two cases, and a link on the unlisted host gives
            // null.
            Assert.Equal(expected, CloudStorageManager.GetServiceName(new System.Uri(url)));
        }
    }
}
