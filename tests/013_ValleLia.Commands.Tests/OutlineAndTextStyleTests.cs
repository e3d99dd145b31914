using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Tests
{
    /// <summary>
    /// Command repairs: joining picked lines into one outline, the text style
    /// dialog's preset and the IFC floor material dialog's OK.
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

        /// <summary>
        /// OK in the IFC floor material dialog with the classification left empty says so and
        /// keeps the dialog open.
        /// </summary>
        [Fact]
        public void FloorMaterialDialogKeepsOpenOnOkWithAnEmptyClassification()
        {
            TheProgram.NewDrawing();
            using (var dialog = new IfcImportSettingsFloorMaterialInfoEditDialog(null, null))
            {
                dialog.Show();
                dialog.DialogResult = DialogResult.OK;
                string message = TheProgram.CloseMessageBoxes(() => dialog.Close());

                Assert.Equal("分類が設定されていません。\n", message);
                Assert.True(dialog.Visible);
            }
        }
    }
}
