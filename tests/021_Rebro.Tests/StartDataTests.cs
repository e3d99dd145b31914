using System.Linq;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tests
{
    public class StartDataTests
    {
        /// <summary>
        /// The start loads the shipped line patterns: each of the 29 numbers has its place in the
        /// sorted list the design panel and the layers dialog fill from (no number left at 0), 1 is
        /// the solid line and 2 a dashed one.
        /// </summary>
        [Fact]
        public void TheStartLoadsTheLinePatternsInTheirOrder()
        {
            Program.Initialize();

            short[] sorted = Application.Patterns.GetSortedNumbers();
            Assert.Equal(Enumerable.Range(1, 29).Select(i => (short)i), sorted.OrderBy(n => n));
            Assert.Null(Application.Patterns[1].Pattern);
            Assert.True(Application.Patterns[2].Pattern.Length >= 2);
        }

        /// <summary>
        /// The start loads the pen colours the screen draws with: every number is an opaque colour,
        /// and 7 (white, the new layers' and rubber lines' pen) is black on the white background and
        /// white on the black one; and the system colours the views clear and paint the paper with.
        /// </summary>
        [Fact]
        public void TheStartLoadsThePenColoursForEachBackground()
        {
            Program.Initialize();

            Assert.All(Enumerable.Range(1, Application.Colors.Count), i => Assert.Equal(255, Application.Colors[i].Color.A));
            Assert.Equal(System.Drawing.Color.Black.ToArgb(), Application.Colors[(int)Colors.DefaultColor.PenColor.WHITE].Color.ToArgb());
            Assert.Equal(System.Drawing.Color.White.ToArgb(), Application.BlackBackColors[(int)Colors.DefaultColor.PenColor.WHITE].Color.ToArgb());
            // The views clear to the paper's surround and paint the paper with the system colours.
            Assert.Equal(255, Application.SystemColors.PaperBackground.A);
            Assert.Equal(System.Drawing.Color.White.ToArgb(), Application.SystemColors.Paper.ToArgb());
        }

        /// <summary>
        /// The circuit types' default names come from the shipped ExtendedDecoration list, both ways:
        /// type to name and name to type; Empty, which the list leaves out, shows as a space.
        /// </summary>
        [Fact]
        public void TheCircuitTypesTakeTheirNamesFromTheShippedList()
        {
            Program.Initialize();

            ElectricCircuitTypeSetting setting = new ElectricCircuitTypeSetting(Application.ValueLists["ExtendedDecoration"]);
            string name = setting.get_Name(ElectricCircuitType.Circle1);
            Assert.False(string.IsNullOrEmpty(name));
            Assert.Equal(ElectricCircuitType.Circle1, setting[name]);
            Assert.Equal(" ", setting.get_Name(ElectricCircuitType.Empty));
        }

        /// <summary>
        /// The layout and viewport dialogs name papers and views from the shipped lists: A1 (a new
        /// frame layout's paper) has its size, an A3 size its name, and a viewport seen from above
        /// (direction 0, elevation 0) is the plan view.
        /// </summary>
        [Fact]
        public void TheLayoutsAndViewportsTakeTheirPaperAndViewNamesFromTheShippedLists()
        {
            Program.Initialize();

            Assert.Equal(new System.Drawing.SizeF(841, 594), ValleLia.Drawing.Layout.PaperNameToSize("A1"));
            Assert.Equal("A3", ValleLia.Drawing.Layout.SizeToPaperName(new System.Drawing.SizeF(420, 297)));
            Assert.Equal("平面", new ValleLia.Entities.Drawing.Viewport().ViewName);
        }
    }
}
