/*
 * Drives DockingManager through its saved layout file and DockingSplit through its section sizing,
 * using three controls A, B and C from CreateManager. Each test gets its own data folder: the
 * constructor points XDG_DATA_HOME at a new temporary directory, and Dispose restores the variable
 * and deletes the folder. That way a layout file written by one test never reaches another. Load
 * places the controls that DockingLayout.xml names as the file says and leaves the rest where they
 * started. When the file cannot be read, Load falls back to the default layout, with A and C
 * sharing one tab on the right.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Forms.Docking;
using Xunit;

namespace ValleLia.Forms.Tests
{
    /// <summary>
    /// The docking layout: DockingManager's save and load, and the rules DockingSplit sizes its
    /// sections by. Local data goes to a temporary folder (XDG_DATA_HOME), not the user's.
    /// </summary>
    public class DockingTests : IDisposable
    {
        /// <summary>
        /// The temporary folder for this test instance. xUnit creates the class anew for each test,
        /// so each test gets a new folder.
        /// </summary>
        private readonly string dataHome;
        /// <summary>
        /// The value of the variable before the test, possibly null, which Dispose puts back.
        /// </summary>
        private readonly string oldDataHome;

        public DockingTests()
        {
            oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // A fresh GUID in the name keeps the folders of concurrent or earlier runs apart.
            dataHome = Path.Combine(Path.GetTempPath(), "ValleLia.Forms.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            // The recursive delete also removes any layout file the test wrote.
            Directory.Delete(dataHome, true);
        }

        private static string LayoutFile
        {
            // The path is computed on every get, so it follows whatever folder
            // Application.Directories.LocalDataFiles gives at that moment.
            get { return Path.Combine(Application.Directories.LocalDataFiles, "DockingLayout.xml"); }
        }

        /// <summary>
        /// Registers the controls under the IDs A, B and C, which the Control entries in the tests'
        /// layout XML refer to.
        /// </summary>
        private static DockingManager CreateManager(out DockingControl a, out DockingControl b, out DockingControl c)
        {
            DockingManager manager = new DockingManager(null, true);
            a = new DockingControl();
            b = new DockingControl();
            c = new DockingControl();
            manager.AddControl("A", "a", a);
            manager.AddControl("B", "b", b);
            manager.AddControl("C", "c", c);
            return manager;
        }

        [Fact]
        public void SavedLayoutComesBackAfterReset()
        {
            DockingManager manager = CreateManager(out DockingControl a, out DockingControl b, out DockingControl c);
            // Hiding B and showing C as selected before Save gives Reset two changes to undo and
            // Load two changes to bring back from the file.
            b.HidePanel();
            c.IsShowSelected = true;
            manager.Save();

            manager.Reset();
            Assert.True(b.IsShow);
            Assert.False(c.IsShowSelected);

            manager.Load();
            Assert.False(b.IsShow);
            Assert.True(c.IsShowSelected);
            // Only C comes back selected after the load.
            Assert.False(a.IsSelected);
        }

        [Fact]
        public void LoadPlacesBarsAsTheFileSaysAndTheRestWhereTheyStart()
        {
            DockingManager manager = CreateManager(out DockingControl a, out DockingControl b, out DockingControl c);
            Directory.CreateDirectory(Path.GetDirectoryName(LayoutFile));
            // A and B each get their own Split in the left panel, and the Gone entry names no
            // registered control.
            File.WriteAllText(LayoutFile,
                "<DockingLayout><Panel Dock=\"Left\" Size=\"200\" Hover=\"false\">"
                + "<Split Width=\"100\"><Control ID=\"A\" Show=\"true\" Selected=\"true\" /><Control ID=\"Gone\" Show=\"true\" Selected=\"false\" /></Split>"
                + "<Split Width=\"100\"><Control ID=\"B\" Show=\"true\" Selected=\"true\" /></Split>"
                + "</Panel></DockingLayout>");

            manager.Load();

            Assert.Equal(DockStyle.Left, a.ParentTab.Panel.DockingStyle);
            Assert.Equal(DockStyle.Left, b.ParentTab.Panel.DockingStyle);
            Assert.NotSame(a.ParentTab, b.ParentTab);
            // C is absent from the file and stays where it started, on the right.
            Assert.Equal(DockStyle.Right, c.ParentTab.Panel.DockingStyle);
        }

        [Fact]
        public void UnreadableFileGivesTheDefaultLayout()
        {
            DockingManager manager = CreateManager(out DockingControl a, out DockingControl b, out DockingControl c);
            b.HidePanel();
            Directory.CreateDirectory(Path.GetDirectoryName(LayoutFile));
            // The XML is truncated, so Load must fall back to the default layout rather than keep
            // B hidden.
            File.WriteAllText(LayoutFile, "<DockingLayout><Panel");

            manager.Load();

            Assert.True(b.IsShow);
            Assert.Same(a.ParentTab, c.ParentTab);
            Assert.Equal(DockStyle.Right, a.ParentTab.Panel.DockingStyle);
        }

        /// <summary>
        /// Loads three sections of 100 into the left panel and refits them to a length.
        /// </summary>
        private DockingSplit LoadThreeSections()
        {
            DockingManager manager = CreateManager(out DockingControl a, out DockingControl b, out DockingControl c);
            Directory.CreateDirectory(Path.GetDirectoryName(LayoutFile));
            File.WriteAllText(LayoutFile,
                "<DockingLayout><Panel Dock=\"Left\" Size=\"200\" Hover=\"false\">"
                + "<Split Width=\"100\"><Control ID=\"A\" /></Split>"
                + "<Split Width=\"100\"><Control ID=\"B\" /></Split>"
                + "<Split Width=\"100\"><Control ID=\"C\" /></Split>"
                + "</Panel></DockingLayout>");
            manager.Load();
            // All three controls share one left panel, so the split under A's panel holds all
            // three sections.
            return a.ParentTab.Panel.Split;
        }

        [Theory]
        [InlineData(320)]
        [InlineData(321)]
        [InlineData(600)]
        [InlineData(80)]
        public void SectionsFillThePanelAndKeepTheirMinimum(int length)
        {
            DockingSplit split = LoadThreeSections();
            // The lengths 320 and 321 must be filled exactly, with the odd remainder absorbed, and
            // 600 must spread the extra length. 80 is smaller than the three 30-unit minimums
            // alone, so it exercises the overflow case.
            split.SplitSizeChange(new Rectangle(0, 0, 200, length));

            // Three sections have two separators of SplitSpace between them.
            int total = 2 * DockingSplit.SplitSpace;
            for (int i = 0; i < split.Count; i++)
            {
                Assert.True(split[(byte)i] >= DockingSplit.SplitMinWidth);
                total += split[(byte)i];
            }
            // When the minimums do not fit, the sections stay at the minimum and overflow.
            int fitted = System.Math.Max(length, 3 * DockingSplit.SplitMinWidth + 2 * DockingSplit.SplitSpace);
            Assert.Equal(fitted, total);
        }

        [Theory]
        [InlineData(10, 110, 40)]
        [InlineData(40, 120, 30)]
        [InlineData(-90, 30, 120)]
        public void DraggingASeparatorMovesOnlyItsTwoSectionsAndStopsAtTheMinimum(int move, int first, int second)
        {
            int min = DockingSplit.SplitMinWidth;
            DockingSplit split = LoadThreeSections();
            ActionInfo action = new ActionInfo();
            action.Type = ActionInfo.Types.SplitSize;
            action.SplitIndex = 0;
            // The drag starts from the sizes 100, 50 and 70 recorded in the action, not from the
            // loaded 100s. SplitIndex 0 selects the separator between sections 0 and 1.
            action.SplitSize.AddRange(new[] { 100, 50, 70 });

            // A move of +10 gives 110 and 40, keeping the pair's total of 150. A move of +40 would
            // leave 10, so section 1 stops at 30 and section 0 at 120. A move of -90 would leave
            // 10 in section 0, so it stops at 30 and section 1 takes 120.
            split.SplitSizeMove(action, new Rectangle(0, 0, 200, 300), move);

            // The expected sizes assume a minimum of 30 (96 dpi).
            Assert.Equal(30, min);
            Assert.Equal(first, split[(byte)0]);
            Assert.Equal(second, split[(byte)1]);
        }
    }
}
