using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Tests
{
    /// <summary>A type that no layout holds; it notes when a formatter makes one.</summary>
    [Serializable]
    public class NotOfALayout
    {
        public static bool Made;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Made = true;
        }
    }

    public class LayoutFileTests
    {
        private static string Write(params object[] graphs)
        {
            string file = Path.GetTempFileName();
            using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                var formatter = new BinaryFormatter();
                foreach (object graph in graphs)
                    formatter.Serialize(stream, graph);
            }
            return file;
        }

        private static DbEntities Of(IEnumerable<DbEntity> list)
        {
            var entities = new DbEntities();
            foreach (DbEntity entity in list)
                entities.Add(entity);
            return entities;
        }

        /// <summary>
        /// A layout file (layout information, then the viewports, layers and shapes) whose second
        /// record is a type that no layout holds: loading it makes no such object.
        /// </summary>
        [Fact]
        public void LoadLayoutMakesNoTypeThatALayoutDoesNotHold()
        {
            string file = Write(new LayoutInfo { Name = "A3", Size = new SizeF(420, 297) }, new NotOfALayout());
            NotOfALayout.Made = false;

            Assert.Null(new Probe().LoadLayout("A3", file));
            Assert.False(NotOfALayout.Made);
        }

        /// <summary>
        /// The new layout dialog reads the layout files of the Layouts folder (the shared one in
        /// sharing mode) to list them; one whose second record is a type that no layout holds makes
        /// no such object.
        /// </summary>
        [Fact]
        public void TheNewLayoutDialogMakesNoTypeThatALayoutDoesNotHold()
        {
            TheProgram.NewDrawing();
            string folder = Application.Directories.LocalDataFiles + "Layouts\\";
            Directory.CreateDirectory(folder);
            string file = folder + "layoutNotOfALayout.dat";
            File.Copy(Write(new LayoutInfo { Name = "A3", Size = new SizeF(420, 297) }, new NotOfALayout()), file, true);
            NotOfALayout.Made = false;
            try
            {
                using (var dialog = new CreateLayoutDialog(null))
                    typeof(CreateLayoutDialog).GetMethod("LoadFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, null);
            }
            finally
            {
                File.Delete(file);
            }
            Assert.False(NotOfALayout.Made);
        }

        /// <summary>
        /// What a layout file holds as the save writes it, from a new drawing's layout (its
        /// viewports, layers and shapes, with a line and a text put on it, each set an entity
        /// collection), is written and reads back through the layout files' binder; a set or a
        /// file information (no part of a layout) does not.
        /// </summary>
        [Fact]
        public void TheLayoutFileBinderReadsALayoutAndRefusesOtherTypes()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            var line = (Line)db.CreateEntity(typeof(Line));
            var text = (Text)db.CreateEntity(typeof(Text));
            db.EndBackup(false, false, false);
            uint layoutID = db.CurrentLayout.ID;
            var viewports = new List<DbEntity>();
            for (int i = 0; i < db.CurrentLayout.ViewportList.Count; i++)
                viewports.Add(db.FindEntity(db.CurrentLayout.ViewportList[i].ID));
            var shapes = db.Entities.Values.OfType<CommonEntity>().Where(e => e.LayoutID == layoutID).Cast<DbEntity>().ToList();
            shapes.Add(line);
            shapes.Add(text);
            var layers = shapes.Select(e => db.FindEntity(((CommonEntity)e).LayerID)).Where(l => l != null).Distinct().ToList();
            var info = new LayoutInfo { Name = "A3", Size = new SizeF(420, 297), ViewportNames = "平面" };
            string file = Write(info, Of(viewports), Of(layers), Of(shapes));

            var formatter = new BinaryFormatter();
            formatter.Binder = (SerializationBinder)Activator.CreateInstance(typeof(Command).GetNestedType("LayoutFileBinder", BindingFlags.NonPublic));
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                Assert.Equal("A3", ((LayoutInfo)formatter.Deserialize(stream)).Name);
                Assert.Equal(viewports.Count, ((DbEntities)formatter.Deserialize(stream)).Count);
                Assert.Equal(layers.Count, ((DbEntities)formatter.Deserialize(stream)).Count);
                var read = (DbEntities)formatter.Deserialize(stream);
                Assert.IsType<Text>(read[text.ID]);
                Assert.Equal(shapes.Count, read.Count);
            }
            foreach (object foreign in new object[] { new SortedSet<string> { "a" }, new FileInfo(file) })
            {
                using (var stream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(stream, foreign);
                    stream.Position = 0;
                    Assert.Throws<SerializationException>(() => formatter.Deserialize(stream));
                }
            }
        }
    }
}
