using System.IO;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using Xunit;

namespace ValleLia.Commands.RebroLink.Tests
{
    /// <summary>
    /// RebroLink repairs: duct outlet panels whose parts folder is missing, the
    /// register's manual outlet size and the single revise flag of older mapping files.
    /// </summary>
    public class OutletPanelAndMappingTests
    {
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static T Panel<T>() where T : MappingPartsControl, new()
        {
            T panel = new T();
            panel.PartsCache = new LoadPartsCache();
            panel.OnInitializeCtrl();
            return panel;
        }

        /// <summary>
        /// With no parts folder the outlet panels list no models and have no saved list index;
        /// they still restore their last values instead of failing on the empty list.
        /// </summary>
        [Fact]
        public void OutletPanelsRestoreTheirValuesWithNoPartsFolder()
        {
            using (var anemo = Panel<MappingDuctCtrlAnemo>())
                Assert.Null(Record.Exception(() => anemo.AcquireParameters("OutletPanelAndMapping.Anemo.")));
            using (var pan = Panel<MappingDuctCtrlPan>())
                Assert.Null(Record.Exception(() => pan.AcquireParameters("OutletPanelAndMapping.Pan.")));
            using (var register = Panel<MappingDuctCtrlRegister>())
                Assert.Null(Record.Exception(() => register.AcquireParameters("OutletPanelAndMapping.Register.")));
            using (var linear = Panel<MappingDuctCtrlLinear>())
                Assert.Null(Record.Exception(() => linear.AcquireParameters("OutletPanelAndMapping.Linear.")));
        }

        /// <summary>
        /// An outlet size typed by hand on the register panel is there again when the panel is
        /// opened the next time.
        /// </summary>
        [Fact]
        public void RegisterKeepsTheOutletSizeTypedByHand()
        {
            using (var register = Panel<MappingDuctCtrlRegister>())
            {
                Field<System.Windows.Forms.CheckBox>(register, "sizeCheckBox").Checked = true;
                Field<ComboBoxWithHeadline>(register, "widthComboBox").ValueDouble = 725.0;
                Field<ComboBoxWithHeadline>(register, "heightComboBox").ValueDouble = 375.0;
                register.UpdateParameters("OutletPanelAndMapping.RegisterSize.");
            }

            using (var register = Panel<MappingDuctCtrlRegister>())
            {
                register.AcquireParameters("OutletPanelAndMapping.RegisterSize.");

                Assert.True(Field<System.Windows.Forms.CheckBox>(register, "sizeCheckBox").Checked);
                Assert.Equal(725.0, Field<ComboBoxWithHeadline>(register, "widthComboBox").ValueDouble);
                Assert.Equal(375.0, Field<ComboBoxWithHeadline>(register, "heightComboBox").ValueDouble);
            }
        }

        /// <summary>
        /// An older mapping file marks a family type with the single PartsRevise attribute; once
        /// loaded, that type revises both the angle and the position of the placed part.
        /// </summary>
        [Fact]
        public void OlderMappingFileKeepsItsPartsReviseSetting()
        {
            string path = Path.Combine(Path.GetTempPath(), "OutletPanelAndMappingTests_RevitMEPMappings.xml");
            File.WriteAllText(path,
                "<RevitMEPMappings><FamilyMappings><Category BuiltInCategory=\"OST_PipeAccessory\">" +
                "<Family Name=\"Gate valve\"><Type Name=\"{default}\" PartsRevise=\"True\"><Parts PartsID=\"50A\" /></Type>" +
                "<Type Name=\"80A\"><Parts PartsID=\"80A\" /></Type></Family>" +
                "</Category></FamilyMappings></RevitMEPMappings>");
            try
            {
                RevitMEPMappings mappings = new RevitMEPMappings(new Database((ValleLia.Databases.Document)null), null);
                Assert.True(mappings.Load(path));

                RevitMEPFamilyMapping revised = mappings.FamilyMappings["OST_PipeAccessory|Gate valve|"][0];
                Assert.True(revised.ReviseAngle);
                Assert.True(revised.RevisePoint);
                RevitMEPFamilyMapping plain = mappings.FamilyMappings["OST_PipeAccessory|Gate valve||80A"][0];
                Assert.False(plain.ReviseAngle);
                Assert.False(plain.RevisePoint);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
