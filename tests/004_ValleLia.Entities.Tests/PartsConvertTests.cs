/*
 * Checks that converting a part against its catalogue item keeps the part's own property values.
 * The test builds sheet S, folder F and item I, caches the sheet in the database, and links the
 * part to the item by that PartsID before converting.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Tests
{
    public class PartsConvertTests
    {
        /// <summary>
        /// A minimal PartsEntity with only the overrides needed for the database to create one.
        /// </summary>
        private sealed class Part : PartsEntity
        {
            public override Point BasePoint { get; set; }
            public override DbEntity Clone() => new Part();
            public override string EntityType => "Test.Part";
        }

        /// <summary>
        /// Converting a part rebuilds its typed properties from the catalogue item; they take the
        /// part's own value of a key the item lacks, and of a key the item has.
        /// </summary>
        [Fact]
        public void ConvertingKeepsThePartsOwnValues()
        {
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            var item = new PartsItem { ItemID = "I" };
            var folder = new PartsFolder { FolderID = "F" };
            folder.Add(item);
            var sheet = new PartsSheet { SheetID = "S" };
            sheet.Add(folder);
            // The sheet is cached before conversion, because the part reaches its item only
            // through the IDs S, F and I.
            database.CachePartsSheets.Add(sheet);
            item.PropertyDatasReferrer.SetValue("型番", "A-1");

            Part part = (Part)database.CreateEntity(typeof(Part));
            part.SetPartsID(new PartsID("S", "F", "I"));
            // The item holds A-1 for 型番 and the part holds B-2, so the part's value must win; メモ
            // exists only on the part.
            part.SetPropertySystemValue("型番", "B-2");
            part.SetPropertySystemValue("メモ", "own");

            Assert.True(part.ConvertPartsParametr());
            Assert.Equal("own", Property(part, "メモ"));
            Assert.Equal("B-2", Property(part, "型番"));
        }

        private static string Property(PartsEntity part, string key)
        {
            PartsData data = null;
            // A missing key fails this assertion, so a dropped property shows up as a failed test
            // rather than as a null value.
            Assert.True(part.TryGetPropertyPartsData(key, ref data));
            return data.Value;
        }
    }
}
