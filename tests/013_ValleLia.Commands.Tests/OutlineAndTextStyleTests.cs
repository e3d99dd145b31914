using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Tests
{
    /// <summary>
    /// Command repairs: joining picked lines into one outline, the text style
    /// dialog's preset, the IFC floor material dialog's OK and the data link dialog's date formats.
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

        /// <summary>
        /// The last date format picked in the data link dialog is the one shown when it is opened
        /// again (the date property given three formats, as the program's lists give it).
        /// </summary>
        [Fact]
        public void DataLinkDialogRemembersTheLastDateFormat()
        {
            DbEntity settings = TheProgram.NewDrawing().Database.FindDocumentSettingsEntity();
            string file = Path.Combine(Path.GetTempPath(), "ValleLia.Commands.Tests.DateFormats.xml");
            File.WriteAllText(file, "<ValueLists><ValueList ID=\"TestDate\"><Item Name=\"yyyy\"/><Item Name=\"MM\"/><Item Name=\"dd\"/></ValueList>" +
                "<ValueList ID=\"TestDateTitle\"><Item Name=\"yyyy\" Value=\"Year\"/><Item Name=\"MM\" Value=\"Month\"/><Item Name=\"dd\" Value=\"Day\"/></ValueList></ValueLists>");
            Application.ValueLists.Load(file);
            ValleLia.Tools.PropertyInfo info = Application.PropertyInfos["DocumentSystemInfo.CurrentDateTime"];
            string formatID = info.FormatID;
            bool textLink = info.TextLink;
            info.FormatID = "TestDate";
            info.TextLink = true;
            try
            {
                foreach (bool reopen in new[] { false, true })
                {
                    using (var dialog = new TextLinkDialog { dbEntity = settings })
                    {
                        dialog.Show();
                        var grid = (DataGridView)typeof(TextLinkDialog).GetField("dataGridViewLink", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                        var combo = (DataGridViewComboBoxCell)grid[2, dialog.listIDs.IndexOf(info.ID)];
                        if (reopen)
                            Assert.Equal("Day", combo.Value);
                        combo.Value = "Day";
                        dialog.Close();
                    }
                }
            }
            finally
            {
                info.FormatID = formatID;
                info.TextLink = textLink;
            }
        }
    }
}
