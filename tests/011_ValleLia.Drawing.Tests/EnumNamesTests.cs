using System;
using ValleLia.Drawing;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// Enum values that go through their names: settings keep ToString(), value lists are searched
    /// by it (ViewportNamePositionType, BaseAlignment, ViewportNamePrintType) and the marker commands
    /// hand the saved drawing mode to Doc.ModeChange, which tests for "Model". A value with a second
    /// name gives either name under Mono.
    /// </summary>
    public class EnumNamesTests
    {
        [Fact]
        public void PlacesAndModesKeepTheirNames()
        {
            foreach (string name in new[] { "LeftBottom", "Bottom", "RightBottom", "Left", "Center", "Right", "LeftTop", "Top", "RightTop" })
            {
                Assert.Equal(name, Enum.Parse(typeof(Text.Alignment), name).ToString());
            }
            Assert.Equal("Model", DrawingMode.Model.ToString());
            Assert.Equal("ViewportNameAndScale", ViewportNamePrintType.ViewportNameAndScale.ToString());
            // A mode of its own: as a second name of Paper it swapped SelectEntity's viewport and paper searches.
            Assert.NotEqual(DrawingMode.Paper, DrawingMode.LayoutMode);
        }
    }
}
