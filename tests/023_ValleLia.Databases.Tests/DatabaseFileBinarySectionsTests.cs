/*
 * Lays a drawing file out as a four-byte version followed by sections, each a name string, an
 * Int64 absolute end position and the content, with no encryption. The tests either go through
 * DatabaseFile.Write and Read with these stream hooks, or build an older layout by hand with
 * WriteBinarySection (a Settings section, then an Entities section) and read it back. They check
 * that scenes, settings and entity values come back whole. They also check that a BinaryFormatter
 * graph holding a FileInfo makes Read return Error, with that type's name in LastErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Databases.Tests
{
    /// <summary>
    /// A drawing file whose sections are a name, the end position and the content, as the
    /// program's file lays them out, without its header and encryption.
    /// </summary>
    public class SectionDatabaseFile : DatabaseFile
    {
        /// <summary>
        /// BeginWriteDatabase writes this value as the file's version; set it before Write to
        /// produce a file of another version.
        /// </summary>
        public uint DatabaseVersion = 0x0203;

        /// <summary>
        /// Writes a section the way the binary formatted sections are written: a compress flag
        /// (off), the count of graphs where the entities of version 0 have it, and then the
        /// serialized graphs.
        /// </summary>
        public static void WriteBinarySection(BinaryWriter writer, string sectionName, bool withCount, params object[] graphs)
        {
            writer.Write(sectionName);
            // Remembers where the end position goes so it can be written once the content's length
            // is known. For "Settings" after the four-byte version, the name takes bytes 4 to 12
            // (a one-byte length prefix and eight characters), so this is 13.
            long lengthPosition = writer.BaseStream.Position;
            writer.Write(0L);
            writer.Write(false);
            if (withCount)
            {
                writer.Write(graphs.Length);
            }
            // Pushes what the writer holds into the stream before the formatter writes to
            // BaseStream directly; otherwise the two outputs could land out of order.
            writer.Flush();
            foreach (object graph in graphs)
            {
                new BinaryFormatter().Serialize(writer.BaseStream, graph);
            }
            // The value patched in is the absolute position of the section's end, not its length,
            // matching what BeginReadSection returns and EndReadSection seeks to.
            long end = writer.BaseStream.Position;
            writer.BaseStream.Position = lengthPosition;
            writer.Write(end);
            writer.Flush();
            // Returns to the end so the next section is written after this one rather than over
            // it.
            writer.BaseStream.Position = end;
        }

        protected override void BeginWriteDatabase(Stream stream, bool isAsAcademicStyle, ref uint databaseVersion, ref AesManaged aesManaged)
        {
            // Hands the version back through the ref parameter so the caller works with the same
            // value that goes into the file; aesManaged is left as given.
            databaseVersion = DatabaseVersion;
            new BinaryWriter(stream).Write(databaseVersion);
        }

        protected override void EndWriteDatabase(Stream stream, AesManaged aesManaged) { }

        protected override Stream BeginReadDatabase(Stream stream, SourceType sourceType, ref bool isAsAcademicStyle, ref uint databaseVersion, ref AesManaged aesManaged)
        {
            // Reads the same four bytes BeginWriteDatabase wrote and returns the stream unchanged,
            // so sections are read without unwrapping.
            databaseVersion = new BinaryReader(stream).ReadUInt32();
            return stream;
        }

        protected override long BeginWriteSection(Stream stream, string sectionName, bool isAsAcademicStyle, AesManaged aesManaged)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(sectionName);
            writer.Write(0L);
            writer.Flush();
            // The returned position is the content's start, just past the eight-byte placeholder,
            // which EndWriteSection steps back from.
            return stream.Position;
        }

        protected override void EndWriteSection(Stream stream, long position, AesManaged aesManaged)
        {
            long end = stream.Position;
            // Steps back over the Int64 placeholder. With content starting at 22, the placeholder
            // sits at 14 to 21.
            stream.Position = position - 8;
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(end);
            writer.Flush();
            stream.Position = end;
        }

        protected override long BeginReadSection(Stream stream, bool isAsAcademicStyle, ref string sectionName, AesManaged aesManaged)
        {
            if (stream.Position >= stream.Length)
            {
                // At the end of the stream it gives 0 instead of an end position and leaves
                // sectionName as it was.
                return 0;
            }
            BinaryReader reader = new BinaryReader(stream);
            sectionName = reader.ReadString();
            // Leaves the stream at the content's start; the value returned is the end position
            // stored by EndWriteSection or WriteBinarySection.
            return reader.ReadInt64();
        }

        protected override void EndReadSection(Stream stream, long position, AesManaged aesManaged)
        {
            // Jumps to the section's stored end, so the next header is read from the right place
            // even if the content reader stopped short.
            stream.Position = position;
        }

        /// <summary>
        /// The user-info and academic-style steps do nothing here, no key is made, and the style
        /// conversion reports Success, so only the sections themselves are exercised.
        /// </summary>
        protected override void WriteRecentUserInfosToSettingsForDownConvert() { }
        protected override void WriteConvertForAcademicStyle(Stream stream, Stream contentStream) { }
        protected override void ReadCheckRecentUserInfos() { }
        protected override void ReadTakeOverRecentUserInfosAtSettings() { }
        protected override void RemoveTakeOverRecentUserInfosAtSettings() { }
        protected override ReadResult ReadConvertForAcademicStyle(Stream stream, Stream contentStream) { return ReadResult.Success; }
        protected override AesManaged GenerateUserRecentAesManaged() { return null; }
        protected override void WriteUserRecentInfosSection(Stream stream) { }
        protected override void ReadUserRecentInfosSection(Stream stream, int sectionSize) { }
    }

    /// <summary>
    /// An entity with a value of any type, as entities hold in their lists and dictionaries.
    /// </summary>
    [Serializable]
    public class TagEntity : DbEntity
    {
        /// <summary>
        /// Holds any object, so a test can put a dictionary, a list or a FileInfo into the
        /// serialized entity graph.
        /// </summary>
        public object Tag;

        public override string EntityType { get { return "TagEntity"; } }

        public override DbEntity Clone()
        {
            // The clone gets only Tag, and by reference.
            TagEntity clone = new TagEntity();
            clone.Tag = this.Tag;
            return clone;
        }
    }

    /// <summary>
    /// The sections of a drawing file that are binary formatted read back what the program
    /// writes, and refuse a type that such a section never holds.
    /// </summary>
    public class DatabaseFileBinarySectionsTests
    {
        private static DatabaseFile.ReadResult Read(SectionDatabaseFile file, MemoryStream stream)
        {
            // Rewinds first, because the stream is still at the end left by writing.
            stream.Position = 0;
            return file.Read(stream, false, false, null, false, true, false);
        }

        [Fact]
        public void MovieScenesAndOldScenesSectionsReadBackWhatWasWritten()
        {
            // Builds one movie scene with one frame whose view and referenced scene carry distinct
            // values to compare after reading.
            MovieScenes movieScenes = new MovieScenes();
            MovieScene movieScene = new MovieScene("Tour");
            ShadingView view = new ShadingView();
            view.Distance = 5000f;
            view.Position = new ValleLia.Math.PointF(1f, 2f, 3f);
            MovieFrame frame = new MovieFrame(view, "Entrance");
            frame.RefScene = new MovieFrame.Scene();
            frame.RefScene.TabName = "タブ";
            frame.RefScene.ViewpointIndex = 1;
            movieScene.Add(frame);
            movieScenes.Add(movieScene);

            Scenes scenes = new Scenes();
            scenes.TabOrder.Add("タブ");
            Scene scene = new Scene();
            scene.Name = "Hall";
            // A four-pixel-wide bitmap, so the width read back shows that the thumbnail made the
            // round trip.
            scene.Thumbnail = new Bitmap(4, 4);
            scene.CutPlaneSettings = new SettingsProvider();
            scene.CutPlaneSettings.set_String("CutPlane", "On");
            scenes.AddByTabForInterference(scene);

            SectionDatabaseFile written = new SectionDatabaseFile();
            written.Version = "5.0.0.0";
            written.MovieScenes = movieScenes;
            written.Scenes = scenes;
            MemoryStream stream = new MemoryStream();
            written.Write(stream, false, null, false);

            SectionDatabaseFile read = new SectionDatabaseFile();
            Assert.Equal(DatabaseFile.ReadResult.Success, Read(read, stream));
            // Finds the frame by scene name and then frame name, as they were added.
            MovieFrame readFrame = read.MovieScenes["Tour"]["Entrance"];
            Assert.Equal(5000f, readFrame.View.Distance);
            Assert.Equal(3f, readFrame.View.Position.Z);
            Assert.Equal(1, readFrame.RefScene.ViewpointIndex);
            Assert.Equal(1, read.Scenes.Count);
            Assert.Equal("Hall", read.Scenes[0].Name);
            Assert.Equal(4, read.Scenes[0].Thumbnail.Width);
            Assert.Equal("On", read.Scenes[0].CutPlaneSettings.get_String("CutPlane"));
        }

        private static MemoryStream WriteOldFormat(uint databaseVersion, params DbEntity[] entities)
        {
            // These settings become the Settings section; the title is the value checked after
            // reading.
            SettingsProvider settings = new SettingsProvider();
            settings.set_String("Drawing.Title", "Old");
            settings.set_Int32("Database.EntityPartitionCount", 1);
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(databaseVersion);
            SectionDatabaseFile.WriteBinarySection(writer, "Settings", false, settings);
            // Version 0 writes each entity as its own graph after an Int32 count; other versions
            // write one List graph with no count.
            if (databaseVersion == 0)
            {
                SectionDatabaseFile.WriteBinarySection(writer, "Entities", true, entities);
            }
            else
            {
                SectionDatabaseFile.WriteBinarySection(writer, "Entities", false, new List<DbEntity>(entities));
            }
            return stream;
        }

        private static TagEntity[] CreateEntities(int count)
        {
            // Makes the entities inside a backup on a database with no document, so they get IDs
            // that Find can look up after reading.
            Database db = new Database((Document)null);
            db.BeginBackup("Create");
            TagEntity[] entities = new TagEntity[count];
            for (int i = 0; i < count; i++)
            {
                entities[i] = (TagEntity)db.CreateEntity(typeof(TagEntity));
            }
            db.EndBackup(false, true, false);
            return entities;
        }

        /// <summary>
        /// Runs both entity layouts that WriteOldFormat produces.
        /// </summary>
        [Theory]
        [InlineData(0u)]
        [InlineData(2u)]
        public void OldFormatSettingsAndEntitiesReadBackWhatWasWritten(uint databaseVersion)
        {
            TagEntity[] entities = CreateEntities(2);
            Dictionary<uint, ValleLia.Math.Point> points = new Dictionary<uint, ValleLia.Math.Point>();
            points.Add(5, new ValleLia.Math.Point(1, 2, 3));
            // A dictionary of points and a list of colours, typical of what entities store in
            // their lists and dictionaries.
            entities[0].Tag = points;
            entities[1].Tag = new List<Color> { Color.Red };
            MemoryStream stream = WriteOldFormat(databaseVersion, entities);

            SectionDatabaseFile read = new SectionDatabaseFile();
            Assert.Equal(DatabaseFile.ReadResult.Success, Read(read, stream));
            Assert.Equal("Old", read.Settings.get_String("Drawing.Title"));
            Assert.Equal(2, read.Entities.Count);
            TagEntity first = (TagEntity)read.Entities.Find(entities[0].ID);
            Assert.Equal(3.0, ((Dictionary<uint, ValleLia.Math.Point>)first.Tag)[5].Z);
            TagEntity second = (TagEntity)read.Entities.Find(entities[1].ID);
            Assert.Equal(Color.Red, ((List<Color>)second.Tag)[0]);
        }

        [Theory]
        [InlineData(0u)]
        [InlineData(2u)]
        public void OldFormatEntitiesRefuseAForeignType(uint databaseVersion)
        {
            TagEntity[] entities = CreateEntities(1);
            // FileInfo is a type these sections never hold; reading must stop with Error rather
            // than build it.
            entities[0].Tag = new FileInfo("drawing.reb");
            MemoryStream stream = WriteOldFormat(databaseVersion, entities);

            SectionDatabaseFile read = new SectionDatabaseFile();
            Assert.Equal(DatabaseFile.ReadResult.Error, Read(read, stream));
            Assert.Contains("System.IO.FileInfo", read.LastErrorMessage);
        }

        [Theory]
        [InlineData("MovieScenes")]
        [InlineData("Scenes")]
        public void MovieScenesAndOldScenesSectionsRefuseAForeignType(string sectionName)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // The version is written by hand here, and the section holds only the foreign graph.
            writer.Write(0x0203u);
            SectionDatabaseFile.WriteBinarySection(writer, sectionName, false, new FileInfo("drawing.reb"));

            SectionDatabaseFile read = new SectionDatabaseFile();
            Assert.Equal(DatabaseFile.ReadResult.Error, Read(read, stream));
            Assert.Contains("System.IO.FileInfo", read.LastErrorMessage);
        }
    }
}
