using System.IO;
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Tests
{
    public class DownConvertAndHistoryTests
    {
        /// <summary>An entity with one value, so a test sees whether a step was taken back.</summary>
        private class ValueEntity : DbEntity
        {
            public int Value;

            public override string EntityType { get { return "ValueEntity"; } }

            public override DbEntity Clone()
            {
                ValueEntity clone = new ValueEntity();
                clone.Value = this.Value;
                return clone;
            }

            public override void Copy(DbEntity sourceEntity)
            {
                base.Copy(sourceEntity);
                this.Value = ((ValueEntity)sourceEntity).Value;
            }
        }

        /// <summary>
        /// A drawing written as the 2024 format (file version 9.1, as the down conversion command
        /// saves it) keeps its content: the file read back holds the drawing's settings, among them
        /// the conversion's own history entry.
        /// </summary>
        [Fact]
        public void ADrawingDownConvertedTo2024KeepsItsSettings()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rebro021downconvert");
            Directory.CreateDirectory(folder);
            string converted = Path.Combine(folder, "plan(2024形式).reb");
            File.Delete(converted);
            Document document = TheProgram.NewDrawing();

            Assert.True(document.Database.SaveDownConvert(converted, "9.1.0.0", "Rebro2024形式に変換", ""));

            ValleLia.Databases.DatabaseFile file = ((ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
            Assert.Equal(ValleLia.Databases.DatabaseFile.ReadResult.Success, file.Read(converted, false, null, false, 0, 100, true, false));
            Assert.True(file.Settings.ContainsKey("Database.DownConvertHistory.1"));
        }

        /// <summary>
        /// Undoing as many entries as the history holds, where the last step is made of two
        /// attached entries, takes the whole history back; redoing as many takes it forward again.
        /// </summary>
        [Fact]
        public void UndoAndRedoOfTheWholeHistoryWithAnAttachedStep()
        {
            Document document = TheProgram.NewDrawing();
            Database database = document.Database;
            database.BeginBackup("First");
            ValueEntity first = (ValueEntity)database.CreateEntity(typeof(ValueEntity));
            database.EndBackup(false, true, false);
            database.BeginBackup("Second");
            ValueEntity second = (ValueEntity)database.CreateEntity(typeof(ValueEntity));
            database.EndBackup(false, true, true);
            Assert.Equal(2, document.UndoCount);

            document.Undo(document.UndoCount);

            Assert.Null(database.FindEntity(first.ID));
            Assert.Null(database.FindEntity(second.ID));
            Assert.Equal(2, document.RedoCount);

            document.Redo(document.RedoCount);

            Assert.Same(first, database.FindEntity(first.ID));
            Assert.Same(second, database.FindEntity(second.ID));
            Assert.Equal(2, document.UndoCount);
        }
    }
}
