/*
 * Checks that Convert carries every field of the older print-name data into
 * ValleLia.Drawing.PrintViewportNameData. The enums are matched by member name across the two
 * types.
 */
using ValleLia.Entities.Drawing;
using Xunit;
using DrawingPrintType = ValleLia.Drawing.ViewportNamePrintType;

namespace ValleLia.Entities.Drawing.Tests
{
    /// <summary>
    /// The viewport name print setting of older documents (Viewport.PrintViewportNameData) turned
    /// into the drawing side's one when the document is loaded.
    /// </summary>
    public class ViewportTests
    {
        [Fact]
        public void OldPrintNameDataConvertsByMemberName()
        {
            Viewport.PrintViewportNameData old = new Viewport.PrintViewportNameData();
            old.Enable = true;
            // The enum is the Viewport-nested one, so the test expects the drawing-side value with
            // the same member name.
            old.PrintType = Viewport.ViewportNamePrintType.ViewportName;
            old.Position = ValleLia.Drawing.Text.Alignment.RightTop;
            old.Color = 3;
            old.FontName = "Gothic";
            old.Size = 5;
            old.FontRatio = 90;
            old.Bold = true;
            // The decoration comes from the Primitives text enum and is expected back as the
            // ValleLia.Drawing.Text one, again by member name.
            old.Decoration = ValleLia.Primitives.Text.DecorationType.Box;
            old.Margin = 1.5;

            ValleLia.Drawing.PrintViewportNameData data = old.Convert();

            Assert.True(data.Enable);
            Assert.Equal(DrawingPrintType.ViewportName, data.PrintType);
            Assert.Equal(ValleLia.Drawing.Text.Alignment.RightTop, data.Position);
            // The colour set as an int literal comes back as a short.
            Assert.Equal((short)3, data.Color);
            Assert.Equal("Gothic", data.FontName);
            Assert.Equal(5, data.Size);
            Assert.Equal(90, data.FontRatio);
            Assert.True(data.Bold);
            // Italic is never set on the old data here, so the converted value is expected to be
            // false.
            Assert.False(data.Italic);
            Assert.Equal(ValleLia.Drawing.Text.DecorationType.Box, data.Decoration);
            Assert.Equal(1.5, data.Margin);
        }
    }
}
