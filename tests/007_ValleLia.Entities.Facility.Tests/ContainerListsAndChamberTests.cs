using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Entities.Facility.Tests
{
    public class ContainerListsAndChamberTests
    {
        /// <summary>
        /// A connecting duct whose part carries the duct sizes gives back the width and height
        /// that were set through SetSpotPartsParameters.
        /// </summary>
        [Fact]
        public void ConnectingDuctGivesBackItsDuctSizes()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Chamber chamber = (Chamber)db.CreateEntity(typeof(Chamber));
            chamber.EntityTypeName = "Facility.Chamber.ConnectingDuct";
            chamber.SetPropertyValue("Duct_W", "0");
            chamber.SetPropertyValue("Duct_H", "0");
            SettingsProvider settings = new SettingsProvider();
            settings.SetDouble("Duct_W", 200);
            settings.SetDouble("Duct_H", 150);
            chamber.SetSpotPartsParameters(settings, false);

            SettingsProvider result = chamber.GetSpotPartsParameters();

            Assert.Equal("200", result.GetString("Duct_W", ""));
            Assert.Equal("150", result.GetString("Duct_H", ""));
        }
    }
}
