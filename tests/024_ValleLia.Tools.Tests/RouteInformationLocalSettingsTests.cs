using ValleLia;
using Xunit;

namespace ValleLia.Tools.Tests
{
    public class RouteInformationLocalSettingsTests
    {
        // The format dialogs add and overwrite through [formatType].Items; the panels read
        // GetFormatList and the placement kept by the format's place.
        [Fact]
        public void OverwrittenFormatKeepsItsPlaceAndPlacement()
        {
            var settings = new RouteInformationLocalSettings();
            settings.AddType("Pipe");
            settings["Pipe"].Items.Add("A");
            settings["Pipe"].Items.Add("B");
            settings.SetAlignment("Pipe", 1, "Right");

            settings["Pipe"].Items.Replace("B", "C");

            Assert.Equal(new[] { "A", "C" }, settings.GetFormatList("Pipe"));
            Assert.Equal("Right", settings.GetAlignment("Pipe", 1));
            Assert.False(settings["Pipe"].Items.Contains("B"));
        }
    }
}
