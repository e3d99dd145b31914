/*
 * Checks how the confirmed marks stored in a SettingsProvider are read back. Beam marks sit under
 * a key ending in a number and hold '|'-separated IDs. Fire penetration marks sit in two keys
 * whose lists are paired by position.
 */
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Entities.Drawing.Tests
{
    /// <summary>
    /// The confirmed-marks lists the parts search keeps in the document settings: beams by
    /// external reference ("10|42"), fire penetrations as two parallel lists matched by index.
    /// </summary>
    public class DocumentSettingsTests
    {
        [Fact]
        public void BeamConfirmedMatchesAnIdOfItsOwnExternalReferenceOnly()
        {
            SettingsProvider settings = new SettingsProvider();
            // The ".5" suffix is matched against the first part of EntityKey, and "10|42" lists
            // the IDs confirmed under it.
            settings.set_String("SearchPanelBeamComfirmed.5", "10|42");

            Assert.True(DocumentSettings.IsBeamComfirmed(settings, new EntityKey(5, 42)));
            Assert.True(DocumentSettings.IsBeamComfirmed(settings, new EntityKey(5, 10)));
            // 4 is false even though "42" begins with it, so IDs are compared whole and not as
            // text prefixes.
            Assert.False(DocumentSettings.IsBeamComfirmed(settings, new EntityKey(5, 4)));
            // 42 is listed, but only under suffix 5, so key 6 does not find it.
            Assert.False(DocumentSettings.IsBeamComfirmed(settings, new EntityKey(6, 42)));
        }

        [Fact]
        public void FirePenetrationConfirmedPairsTheTwoListsByIndex()
        {
            SettingsProvider settings = new SettingsProvider();
            settings.set_String("SearchPanelFirePenetrationComfirmed.0", "12|15");
            // The second list lines up with the first by index: 12 pairs with 3, and 15 pairs with
            // 7.
            settings.set_String("SearchPanelFirePenetrationComfirmed2.0", "3|7");

            Assert.True(DocumentSettings.IsFirePenetrationComfirmed(settings, new EntityKey(0, 12), new EntityKey(0, 3)));
            Assert.True(DocumentSettings.IsFirePenetrationComfirmed(settings, new EntityKey(0, 15), new EntityKey(0, 7)));
            // 12 is at index 0 and 7 is at index 1, so this pair is not confirmed even though each
            // ID appears in its own list.
            Assert.False(DocumentSettings.IsFirePenetrationComfirmed(settings, new EntityKey(0, 12), new EntityKey(0, 7)));
        }
    }
}
