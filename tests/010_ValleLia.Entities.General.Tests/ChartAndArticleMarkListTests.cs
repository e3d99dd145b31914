using System.IO;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Entities.General.Tests
{
    /// <summary>
    /// Chart and article mark list repairs: row heights of merged cells, a copied
    /// hidden column, and an old mark list converted and saved.
    /// </summary>
    public class ChartAndArticleMarkListTests
    {
        private class Writer : DictionaryWriter
        {
            public void Save(BinaryWriter values, BinaryWriter buffer) { WriteValues(values); WriteBuffer(buffer); }
        }

        private class Reader : DictionaryReader
        {
            public void Load(BinaryReader values, BinaryReader buffer) { ReadBuffer(buffer); ReadValues(values); }
        }

        private static Reader Reopen(Writer writer)
        {
            MemoryStream values = new MemoryStream(), buffer = new MemoryStream();
            writer.Save(new BinaryWriter(values), new BinaryWriter(buffer));
            values.Position = buffer.Position = 0;
            Reader reader = new Reader();
            reader.Load(new BinaryReader(values), new BinaryReader(buffer));
            return reader;
        }

        /// <summary>
        /// A row holding the main cell of a two-row merge takes the merge's shortfall, and never
        /// less than a plain cell of the same row needs, both as minimum and when fitted.
        /// </summary>
        [Fact]
        public void RowMinimumHeightCountsMergedMainCellShortfall()
        {
            ChartForm form = new ChartForm();
            form.CreateChart(2, 2);
            form.Rows.set_Height(0, 5);
            form.Rows.set_Height(1, 5);
            form.DefaultCellStyle.FontSize = 3;
            form.JointCells(0, 1, 2, 1);
            form[0, 1].Text = "a\nb\nc\nd\ne\nf";
            double shortfall = form[0, 1].GetMinimumHeight() - form[0, 1].JointedHeight;
            Assert.True(shortfall > 0);

            Assert.Equal(5 + shortfall, form.GetMinimumHeight(0), 6);

            // A plain cell needing less than the merged text but more than its share sets the row's minimum.
            form[0, 0].Text = "a\nb\nc\nd\ne";
            Assert.True(form[0, 0].GetMinimumHeight() > 5 + shortfall);
            Assert.True(form[0, 0].GetMinimumHeight() < form[0, 1].GetMinimumHeight());
            Assert.Equal(form[0, 0].GetMinimumHeight(), form.GetMinimumHeight(0), 6);

            // Fitting the row gives it that same height.
            form.Rows.UpdateRowHight(0, true);
            Assert.Equal(form[0, 0].GetMinimumHeight(), form.Rows.get_Height(0), 6);
        }

        /// <summary>
        /// A copied table keeps the width of a hidden column, so it shows again at that width.
        /// </summary>
        [Fact]
        public void CopiedHiddenColumnKeepsItsWidth()
        {
            ChartForm form = new ChartForm();
            form.CreateChart(1, 2);
            form.Columns.set_Width(1, 30);
            form.Columns[1] = true;

            ChartForm copy = form.Clone();
            copy.Columns[1] = false;

            Assert.Equal(30, copy.Columns.get_Width(1));
        }

        /// <summary>
        /// A mark list of an old drawing, converted from its mark info IDs, is saved with a row
        /// for each ID.
        /// </summary>
        [Fact]
        public void ConvertedOldMarkListSavesEveryRow()
        {
            Writer old = new Writer();
            old.WriteInt32("ArticleMarkInfo.Count", 2);
            old.WriteUInt32("ArticleMarkInfo.ID0", 11);
            old.WriteUInt32("ArticleMarkInfo.ID1", 12);
            ArticleMarkList list = TestDatabase.Create<ArticleMarkList>();
            list.Read(Reopen(old));

            list.Convert(new ConstructDivisionSetting());
            Writer saved = new Writer();
            list.Write(saved);

            Reader reader = Reopen(saved);
            int count = 0;
            uint id = 0;
            reader.ReadInt32("ArticleMarkListCount", ref count);
            reader.ReadUInt32("ArticleMarkID.1", ref id);
            Assert.Equal(2, count);
            Assert.Equal(12u, id);
        }
    }
}
