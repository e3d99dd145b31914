/*
 * Checks that a TemporaryEntities record written by Save reads back field for field with Load. It
 * also checks that records written back to back in one stream are read one per Load call.
 */
using System.IO;
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Databases.Tests
{
    /// <summary>
    /// The records of the temporary registration file: what AppendTemporary writes after each
    /// change is read back the same when a drawing is restored.
    /// </summary>
    public class TemporaryEntitiesTests
    {
        [Fact]
        public void ARecordReadsBackWhatWasSaved()
        {
            TemporaryEntities saved = new TemporaryEntities();
            saved.NewEntityID = 300;
            saved.CurrentLayoutID = 7;
            saved.DocumentGUID = "doc";
            saved.DocumentRevisionGUID = "rev";
            // Delete IDs are kept in the order added, and 380 expects them in that order.
            saved.AddDeleteID(260);
            saved.AddDeleteID(261);
            // Maps entity 270 to container 5, which comes back in ContainerIDs[270].
            saved.AddContainerID(270, 5);
            saved.ReloadFrameExternalReferenceDatabases = true;
            ValleLia.Tools.SettingsProvider settings = new ValleLia.Tools.SettingsProvider();
            settings.set_String("Drawing.Title", "A");
            saved.Settings = settings;

            MemoryStream stream = new MemoryStream();
            saved.Save(stream);
            // Two records are appended to the same stream, as repeated saves would append them.
            saved.Save(stream);
            stream.Position = 0;

            TemporaryEntities first = new TemporaryEntities();
            first.Load(stream);
            TemporaryEntities second = new TemporaryEntities();
            // Each Load has to stop exactly at the end of its own record, so the second Load
            // starts at the second record.
            second.Load(stream);

            // Both records were consumed with nothing left over, so Load reads neither too few nor
            // too many bytes.
            Assert.Equal(stream.Length, stream.Position);
            foreach (TemporaryEntities read in new[] { first, second })
            {
                Assert.Equal(300u, read.NewEntityID);
                Assert.Equal(7u, read.CurrentLayoutID);
                Assert.Equal("doc", read.DocumentGUID);
                Assert.Equal("rev", read.DocumentRevisionGUID);
                Assert.Equal(new uint[] { 260, 261 }, read.DeleteIDs);
                Assert.Equal(5u, read.ContainerIDs[270]);
                Assert.True(read.ReloadFrameExternalReferenceDatabases);
                // Never set before saving, so the expected false shows that an unset flag
                // round-trips as false.
                Assert.False(read.UpdateFrameExternalReferenceSetting);
                Assert.Equal("A", read.Settings.get_String("Drawing.Title"));
                // Scenes was never set and comes back null. No entities were added, so the list
                // comes back empty, not null.
                Assert.Null(read.Scenes);
                Assert.Equal(0, read.Entities.Count);
            }
        }
    }
}
