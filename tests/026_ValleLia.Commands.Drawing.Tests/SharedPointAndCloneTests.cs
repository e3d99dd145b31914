using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing.Tests
{
    /// <summary>
    /// Fabrication records and the shared-coordinate box of the drawing commands: clones keep what
    /// grouping and naming read, system-order sorting takes a system without a hyphen, and the
    /// coordinate text splits on commas under any culture.
    /// </summary>
    public class SharedPointAndCloneTests
    {
        /// <summary>
        /// Under a culture whose decimal separator is a comma, the shown text still has one field
        /// per axis and reads back as the same point.
        /// </summary>
        [Fact]
        public void SharedPointTextReadsBackUnderCommaCulture()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var shared = new DuplicatePoint();
                shared.SetPoint(new Point(1.5, 2.25, 3));
                string text = shared.ToString();
                Assert.Equal("1.5 , 2.25 , 3", text);

                var read = new DuplicatePoint();
                Assert.True(read.TryParse(text));
                Point p = read.GetReplacedPoint(new Point(0, 0, 0));
                Assert.Equal(1.5, p.X);
                Assert.Equal(2.25, p.Y);
                Assert.Equal(3, p.Z);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        /// <summary>Sorting by system takes a system name without a hyphen as a whole label.</summary>
        [Fact]
        public void SystemOrderSortTakesSystemWithoutHyphen()
        {
            var rows = new List<FabricateDuctCreateList.ExportRowItem>
            {
                new FabricateDuctCreateList.ExportRowItem(new Dictionary<string, string> { { "**系统", "SA-2" } }),
                new FabricateDuctCreateList.ExportRowItem(new Dictionary<string, string> { { "**系统", "EA" } }),
                new FabricateDuctCreateList.ExportRowItem(new Dictionary<string, string> { { "**系统", "SA-1" } }),
            };
            rows.Sort(new FabricateDuctCreateList.ExportRowItemComparer { IsSortSystem = true });

            Assert.Equal(new[] { "EA", "SA-1", "SA-2" }, rows.ConvertAll(r => r.ExportValues["**系统"]));
        }

        /// <summary>A clone of a bent pipe record keeps its bends and source ID, so it groups with it.</summary>
        [Fact]
        public void BentPipeCloneEqualsItsOriginal()
        {
            var pipe = new FabricatePipe
            {
                Name = "SGP",
                Code = "SGP",
                LengthCenterLines = 1200,
                LengthRealLines = 1150,
                Size = 50,
                ID = 42,
                Bend = true,
                BendVectors = new List<Point> { new Point(1, 0, 0), new Point(0, 1, 0) },
                BendRadii = new List<double> { 150 },
            };

            FabricatePipe clone = pipe.Clone();

            Assert.Equal(42u, clone.ID);
            Assert.True(clone.Equals(pipe));
            Assert.True(pipe.Equals(clone));
        }

        /// <summary>A cloned joint still leaves a following weld out of its follow names.</summary>
        [Fact]
        public void ClonedJointLeavesWeldOutOfFollowNames()
        {
            var weld = new FabricateJoint { Name = "溶接", PartsSheetID = "2-01-99-01-002", PartsFolderID = "100" };
            var elbow = new FabricateJoint { Name = "L50", PartsSheetID = "2-01-01-05-101", PartsFolderID = "1" };
            var joint = new FabricateJoint { Name = "T50" };
            joint.FollowJoints = new List<FabricateJoint> { weld, elbow };
            Assert.Equal("L50", joint.GetFollowJointsNames());

            FabricateJoint clone = joint.Clone();

            Assert.True(clone.FollowJoints[0].IsWeld());
            Assert.Equal("L50", clone.GetFollowJointsNames());
        }
    }
}
