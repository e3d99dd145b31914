using ValleLia.Primitives;
using Xunit;

namespace ValleLia.Commands.Tests
{
    /// <summary>
    /// Command repairs: line compounds, the custom property order and the data-link
    /// view's merged cell ranges.
    /// </summary>
    public class CompoundAndCellRangeTests
    {
        /// <summary>A command that lets the compounding of lines be called.</summary>
        private class Compounder : Command
        {
            public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
            {
                return true;
            }

            public PrimitiveList Compound(PrimitiveList primList)
            {
                return CompoundLines(primList, 1, "");
            }
        }

        /// <summary>
        /// 1000 lines of one pen make one full compound, put out once and not a second time under
        /// its plain key.
        /// </summary>
        [Fact]
        public void CompoundLinesPutsOutAFullCompoundOnce()
        {
            var primList = new PrimitiveList();
            for (int i = 0; i < 1000; i++)
            {
                var line = new ValleLia.Primitives.Line();
                line.Shape = new ValleLia.Math.Line(new ValleLia.Math.Point(i, 0, 0), new ValleLia.Math.Point(i, 10, 0));
                primList.Add(line);
            }

            PrimitiveList result = new Compounder().Compound(primList);

            Assert.Single(result);
            Assert.Equal(1000, ((ValleLia.Primitives.Lines)result[0]).Count);
        }

        /// <summary>
        /// Two entries of the same order number and the same special name compare as equal both
        /// ways, so sorting them is consistent.
        /// </summary>
        [Fact]
        public void CustomPropertyInfosWithTheSameSpecialNameCompareEqual()
        {
            var a = new CustomPropertyInfo { Type = "A", Name = "未设置", SortNo = 1 };
            var b = new CustomPropertyInfo { Type = "B", Name = "未设置", SortNo = 1 };

            Assert.Equal(0, a.CompareTo(b));
            Assert.Equal(0, b.CompareTo(a));
            Assert.Equal(0, a.CompareTo(a));
        }

        /// <summary>
        /// A range that starts in the second row of a three-row merge and is two cells high ends
        /// with the cell under the merge: rows 0 to 3, not 0 to 4.
        /// </summary>
        [Fact]
        public void RealizedCellRangeFromInsideAMergeEndsUnderTheMerge()
        {
            using (var view = new DataLinkSpreadsheetGearView())
            {
                view.GetSheetCells(0)[0, 0, 2, 0].Merge();
                int row = 1, column = 0, width = 1, height = 2;

                Assert.True(view.TryChangeRealizeCellRange(0, ref row, ref column, ref width, ref height));

                Assert.Equal(0, row);
                Assert.Equal(4, height);
            }
        }
    }
}
