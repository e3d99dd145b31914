using System.IO;
using System.Reflection;
using ValleLia.Commands.Parts;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Parts.Tests
{
    /// <summary>
    /// Parts command repairs: a reader of the exported XML and the duct panels that
    /// restore a stored part.
    /// </summary>
    public class DradaVanReaderAndDuctPanelTests
    {
        /// <summary>
        /// An exported XML file with a comment before its root element is still read: the prefix
        /// binds to the root's namespace and queries find its elements.
        /// </summary>
        [Fact]
        public void DradaVanXmlReaderReadsAFileWithACommentBeforeTheRoot()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "<?xml version=\"1.0\"?><!-- export --><Root xmlns=\"urn:drada\"><Item>a</Item></Root>");
                var reader = new DradaVanXmlReader(path, "d");
                Assert.Equal("a", reader.SelectSingleNode("d:Item")?.Value);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The rectangle-to-round duct panels show again the height offset of a stored part, read
        /// under the key they write it with.
        /// </summary>
        [Fact]
        public void CubeCylinderPanelsRestoreTheHeightOffset()
        {
            var stored = new SettingsProvider();
            stored.set_String("揃え(高さ)", "天端");
            stored.set_Double("ズレ幅(高さ)", 150.0);

            Assert.Equal(150.0, RestoredOffsetZ(new DuctCtrlCubeCylinderCanvas(), stored));
            Assert.Equal(150.0, RestoredOffsetZ(new DuctCtrlCubeCylinderHopper(), stored));
        }

        private static double RestoredOffsetZ(SpotPartsControl panel, SettingsProvider stored)
        {
            using (panel)
            {
                panel.Arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal);
                panel.SetSpotPartsParameters(stored);
                var box = (ValleLia.Forms.Controls.ComboBoxWithHeadline)panel.GetType()
                    .GetField("comboBoxOffsetZ", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                return box.ValueDouble;
            }
        }

        /// <summary>
        /// A cardboard S-curve stored in angle mode comes back in angle mode with its own angle.
        /// </summary>
        [Fact]
        public void CardboardSCurveRestoresAnglePlacement()
        {
            var stored = new SettingsProvider();
            stored.set_Boolean("IsSetLength", false);
            stored.set_Double("Angle", 45.0);

            using (var panel = new DuctCtrlCardboardRectSCurve())
            {
                panel.Arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal);
                panel.SetSpotPartsParameters(stored);
                SettingsProvider again = panel.GetSpotPartsParameters();

                Assert.False(again.GetBoolean("IsSetLength", true));
                Assert.Equal(45.0, again.GetDouble("Angle", 0.0));
            }
        }

        /// <summary>
        /// The diffuser panels set up the simulation values with no part selected (an empty parts
        /// list) without failing.
        /// </summary>
        [Fact]
        public void DiffuserPanelsSetUpTheSimulationWithNoPartSelected()
        {
            foreach (SpotPartsControl panel in new SpotPartsControl[] { new DuctCtrlBendcap(), new DuctCtrlNozzle() })
            {
                using (panel)
                {
                    panel.Arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal);
                    Assert.Null(panel.GetPartsItem());
                    Assert.Null(Record.Exception(() => panel.SetSimulationDiffuser()));
                }
            }
        }
    }
}
