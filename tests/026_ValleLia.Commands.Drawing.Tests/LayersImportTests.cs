/*
 * Calls the layer settings command's non-public Import through reflection on a database that
 * already has layer "A". It checks that layers missing from the drawing are created and that
 * existing ones change only when overwriting is asked for. Even then, only the pen settings
 * switched on are changed.
 */
using System.Linq;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Drawing.Tests
{
    public class LayersImportTests
    {
        /// <summary>
        /// Picks the one non-public Import overload with 14 parameters, and Single throws if there
        /// is not exactly one. After the infos, the collections are empty. Then come the overwrite,
        /// colour and width switches, and the six remaining flags are false.
        /// </summary>
        private static void Import(LayersSetting command, LayerInfos infos, bool overWrite, bool color, bool width)
        {
            typeof(LayersSetting).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .Single(m => m.Name == "Import" && m.GetParameters().Length == 14)
                .Invoke(command, new object[] { infos, new LayerGroups(), new PurposeInfos(), new PartsSubSetInfos(), new ValleLia.Tools.CustomPatterns(),
                    overWrite, color, width, false, false, false, false, false, false });
        }

        /// <summary>
        /// Returns the drawing's layer with this name, or null if there is none. SingleOrDefault
        /// throws if two layers share the name.
        /// </summary>
        private static ValleLia.Entities.Drawing.Layer Find(Database db, string name)
        {
            return db.FindEntities(typeof(ValleLia.Entities.Drawing.Layer)).Values.Cast<ValleLia.Entities.Drawing.Layer>().SingleOrDefault(l => l.Name == name);
        }

        /// <summary>
        /// A layer set read into the drawing makes the layers it lacks, leaves the ones it has as
        /// they are, and overwrites them only when asked, and then only in the settings asked for.
        /// </summary>
        [Fact]
        public void ImportMakesMissingLayersAndOverwritesExistingOnesOnlyAsAsked()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            var existing = (ValleLia.Entities.Drawing.Layer)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layer));
            // Layer "A" starts with pen colour 1 and width 1, so any change made by the import is
            // visible.
            existing.SetLayerInfo(0, 0, new LayerInfo { Name = "A", PenColor = 1, PenWidth = 1 });
            var infos = new LayerInfos();
            infos.Infos["A"] = new LayerInfo { Name = "A", PenColor = 5, PenWidth = 3 };
            infos.Infos["B"] = new LayerInfo { Name = "B", PenColor = 7, PenWidth = 2 };
            var command = new LayersSetting();
            command.Initialize("Cmd.Drawing.LayersSetting".Split('.'), new string[0], null, db, null);

            // Without overwriting, "A" keeps colour 1 even though its info says 5, and the missing
            // "B" is created with colour 7. That makes two layers.
            Import(command, infos, false, true, true);
            Assert.Equal(1, Find(db, "A").PenColor);
            Assert.Equal(7, Find(db, "B").PenColor);
            Assert.Equal(2, db.FindEntities(typeof(ValleLia.Entities.Drawing.Layer)).Count);

            // With overwriting and only colour switched on, "A" takes colour 5 but keeps width 1.
            // "B" is not created twice.
            Import(command, infos, true, true, false);
            Assert.Equal(5, Find(db, "A").PenColor);
            Assert.Equal(1, Find(db, "A").PenWidth);
            Assert.Equal(2, db.FindEntities(typeof(ValleLia.Entities.Drawing.Layer)).Count);
        }
    }
}
