using ValleLia.Math;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Tests
{
    /// <summary>
    /// Command repairs: joining picked lines into one outline and the text style
    /// dialog's preset.
    /// </summary>
    public class OutlineAndTextStyleTests
    {
        /// <summary>
        /// Two picked lines that each have a single point are both dropped; the join gives an
        /// empty outline instead of throwing.
        /// </summary>
        [Fact]
        public void MultiPointsWithNoUsableLineGivesAnEmptyOutline()
        {
            var multiPoints = new MultiPoints();
            multiPoints.Add(new PointArray { new Point(0, 0, 0) }, new Point(0, 0, 0), false);
            multiPoints.Add(new PointArray { new Point(10, 0, 0) }, new Point(10, 0, 0), false);

            Assert.Empty(multiPoints.CreateMultiPoints(null, 8));
        }

        /// <summary>
        /// A preset loaded into the text style dialog and left unchanged is read back under its
        /// name, not as a custom style.
        /// </summary>
        [Fact]
        public void TextStyleDialogKeepsAnUnchangedPreset()
        {
            TheProgram.NewDrawing();
            using (var dialog = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.Text))
            {
                // The font list picks its own family for an empty name, so the preset is taken
                // once the controls hold a shown font.
                dialog.Format = dialog.Format;
                TextFormatSetting preset = dialog.Format;
                preset.FormatName = "Preset";
                preset.Bold = true;
                preset.TextSize = 7.0;
                dialog.Format = preset;

                TextFormatSetting read = dialog.Format;
                Assert.False(read.Custom);
                Assert.Equal("Preset", read.FormatName);
            }
        }
    }
}
