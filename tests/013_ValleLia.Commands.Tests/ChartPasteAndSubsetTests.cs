using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Tests
{
    /// <summary>
    /// Command repairs: the chart text editor's paste, the conversion that adds
    /// the parts subsets an old drawing lacks and the pasting of purposes from old drawings.
    /// </summary>
    public class ChartPasteAndSubsetTests
    {
        /// <summary>
        /// Paste from the chart text editor's menu with a selection puts the text after the
        /// selection and overwrites nothing.
        /// </summary>
        [Fact]
        public void ChartEditDialogPastesAfterTheSelection()
        {
            using (var dialog = new ChartEditDialog())
            {
                var box = (RichTextBox)typeof(ChartEditDialog)
                    .GetField("richTextBoxString", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                box.Text = "abcdef";
                box.Select(1, 2);
                Clipboard.SetText("X");

                typeof(ChartEditDialog).GetMethod("menuItemPaste_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dialog, new object[] { null, System.EventArgs.Empty });

                Assert.Equal("abcXdef", box.Text);
            }
        }

        /// <summary>
        /// A drawing opened with default subsets named in English gets the listed subset it
        /// lacks, though the Japanese names come first in the list.
        /// </summary>
        [Fact]
        public void ConvertPartsSubsetAddsAMissingSubsetNamedInEnglish()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            var command = new Probe();
            typeof(Command).GetField("database", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(command, db);
            const string name = "Ductile cast iron pipe (flange type 10K)";
            var infos = new Dictionary<string, PartsSubSetInfo> { { name, new PartsSubSetInfo { Name = name } } };

            db.BeginBackup("Test");
            typeof(Command).GetMethod("ConvertPartsSubset", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(command, new object[] { db.FindEntities(typeof(PartsSubSet)), infos });
            db.EndBackup(false, false, false);

            Assert.Single(db.FindEntities(typeof(PartsSubSet)).Values.OfType<PartsSubSet>(), s => s.Name == name);
        }

        /// <summary>
        /// A purpose pasted from a drawing older than two of the purpose conversions gets both: a
        /// purpose with a manual code from version 8.0.0.0 has its code quoted.
        /// </summary>
        [Fact]
        public void APurposePastedFromAnOldDrawingGetsEveryLaterConversion()
        {
            Database from = TheProgram.NewDrawing().Database;
            from.BeginBackup("Test");
            var purpose = (Purpose)from.CreateEntity(typeof(Purpose));
            purpose.Name = "Pasted";
            purpose.ManualCode = "M";
            from.EndBackup(false, false, false);
            Database db = TheProgram.NewDrawing().Database;
            var command = new Probe();
            typeof(Command).GetField("database", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(command, db);
            var entities = new DbEntities();
            entities.Add(purpose);

            db.BeginBackup("Test");
            typeof(Command).GetMethod("Paste_CreateFacilityPurpose", BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(DbEntities), typeof(ReplacedInformation), typeof(Int16Dictionary), typeof(uint) }, null)
                .Invoke(command, new object[] { entities, new ReplacedInformation(), new Int16Dictionary(), 0x08000000u });
            db.EndBackup(false, false, false);

            Assert.True(db.FindEntities(typeof(Purpose)).Values.OfType<Purpose>().Single(p => p.Name == "Pasted").QuoteCode);
        }
    }
}
