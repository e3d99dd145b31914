using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using Xunit;

namespace ValleLia.Entities.Architecture.Tests
{
    /// <summary>
    /// The property grid's state of a property: each entity names the three states its own way in
    /// the files; they must come out as 023's None (not handled), Normal (editable), ReadOnly.
    /// </summary>
    public class PropertyStateTests
    {
        [Fact]
        public void RoofPenIsEditableAndHatchPitchReadOnlyWithoutHatch()
        {
            ARoof roof = new ARoof();

            Assert.Equal(DbEntity.PropertyState.Normal, roof.GetPropertyState("Design.PenColor"));
            Assert.Equal(DbEntity.PropertyState.ReadOnly, roof.GetPropertyState("Design.HatchPitch"));
            Assert.Equal(DbEntity.PropertyState.None, roof.GetPropertyState("No.SuchProperty"));
        }

        [Fact]
        public void SteelChannelPenIsEditable()
        {
            // The channel's file called its editable state "ReadOnly" and its read-only one
            // "WriteOnly".
            LightGaugeSteelOfCChannelType channel = new LightGaugeSteelOfCChannelType();

            Assert.Equal(DbEntity.PropertyState.Normal, channel.GetPropertyState("Design.PenColor"));
            Assert.Equal(DbEntity.PropertyState.ReadOnly, channel.GetPropertyState("Route.LightGaugeSteelType"));
        }
    }
}
