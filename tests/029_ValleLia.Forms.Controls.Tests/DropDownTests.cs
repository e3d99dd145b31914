/*
 * Checks the drop-down tree controls and a few other small controls of the forms library.
 * CreateTree loads a parts tree from backslash paths, and the tests check that a node's full name
 * and GetNode are inverses, that NextNode and PrevNode walk folders and items in display order,
 * and that collapsed folders can be read back by name. The remaining tests cover the group tree's
 * lookup, sibling clearing in FlatRadioButton, a missing report template, the folder tree's depth
 * and deleted folders, and the point drop-down's handling of empty axes.
 */
using System.Collections.Specialized;
using System.Windows.Forms;
using Xunit;

namespace ValleLia.Forms.Controls.Tests
{
    public class DropDownTests
    {
        private static DropDownFormPartsTree CreateTree()
        {
            var tree = new DropDownFormPartsTree();
            var names = new StringCollection();
            // One path lacks the leading backslash, yet its node is still found under
            // "\Duct\Round\Cap".
            names.AddRange(new[] { @"\Pipe\Elbow", @"\Pipe\Tee", @"Duct\Round\Cap", @"\Valve" });
            tree.SetNodes(names, "", false);
            return tree;
        }

        [Theory]
        [InlineData(@"\Pipe\Tee")]
        [InlineData(@"\Duct\Round\Cap")]
        [InlineData(@"\Duct\Round\")]
        [InlineData(@"\Valve")]
        public void APartsTreeNameFindsItsNodeAndBack(string name)
        {
            var tree = CreateTree();

            TreeNode node = tree.GetNode(name);

            Assert.NotNull(node);
            Assert.Equal(name, tree.NodeFullName(node));
        }

        [Fact]
        public void NextAndPreviousWalkTheTreeInDisplayOrder()
        {
            var tree = CreateTree();
            // Display order is depth-first: each folder comes before its contents, and folders and
            // items keep the order the paths were given in.
            string[] order = { @"\Pipe\", @"\Pipe\Elbow", @"\Pipe\Tee", @"\Duct\", @"\Duct\Round\", @"\Duct\Round\Cap", @"\Valve" };

            TreeNode node = tree.GetNode(order[0]);
            for (int i = 1; i < order.Length; i++)
            {
                node = tree.NextNode(node);
                Assert.Equal(order[i], tree.NodeFullName(node));
            }
            // The last node has no successor; the walk back then ends on the first folder.
            Assert.Null(tree.NextNode(node));
            for (int i = order.Length - 2; i >= 0; i--)
            {
                node = tree.PrevNode(node);
                Assert.Equal(order[i], tree.NodeFullName(node));
            }
        }

        [Fact]
        public void CollapsedFoldersAreRememberedByName()
        {
            var tree = CreateTree();
            tree.ExpandAll();
            var collapse = new StringCollection();
            collapse.Add(@"\Duct\Round\");

            tree.CollapseNames = collapse;

            StringCollection got = tree.CollapseNames;
            Assert.Equal(1, got.Count);
            Assert.Equal(@"\Duct\Round\", got[0]);
        }

        [Fact]
        public void AGroupTreeNamesItsItemsByGroupAndFindsThem()
        {
            var tree = new DropDownFormTreeView();
            var items = new ValleLia.Tools.StringPairList();
            items.Add("Pipe", "Elbow");
            items.Add("Duct", "Cap");

            tree.SetTreeViewNodes(items, "Cap");

            // NodeFind takes the group and the item joined by a backslash, so Cap is found only
            // under Duct.
            Assert.Equal("Cap", tree.NodeFind(@"Duct\Cap").Text);
            Assert.Null(tree.NodeFind(@"Pipe\Cap"));
        }

        [Fact]
        public void CheckingAFlatRadioButtonClearsItsSiblings()
        {
            var panel = new Panel();
            var a = new FlatRadioButton(); var b = new FlatRadioButton();
            panel.Controls.Add(a); panel.Controls.Add(b);
            int changes = 0;
            a.CheckedChanged += (s, e) => changes++;

            a.Checked = true;
            b.Checked = true;

            Assert.False(a.Checked);
            Assert.True(b.Checked);
            // a counts two changes: checked by the test, then cleared when its sibling b is
            // checked.
            Assert.Equal(2, changes);
        }

        [Fact]
        public void OpeningAMissingReportTemplateGivesNothing()
        {
            Assert.Null(ExcelReportCtrl.OpenFile("/nonexistent/template.xlsx"));
        }

        [Fact]
        public void APartsFolderTreeShowsTheFoldersBelowTheGivenOneToTheDepthAndLeavesOutDeletedOnes()
        {
            var root = new ValleLia.Tools.SpotPartsTree();
            root.AddByName("Pipe").AddByName("Elbow");
            root.AddByName("Trash");
            var view = new SpotPartsTreeView { DelFolders = new System.Collections.Generic.List<string> { "Trash" } };

            // Depth 1 shows Pipe without its Elbow child and leaves out Trash, which is listed in
            // DelFolders.
            view.InitTreeFolder(root, 1);

            Assert.Equal(1, view.Nodes.Count);
            Assert.Equal(0, view.Nodes[0].Nodes.Count);
            view.SelectedNode = view.Nodes[0];
            Assert.Equal("Pipe", view.GetSetectionPartsTree().Name);
            // A folder node yields its parts tree but no parts ID.
            Assert.Null(view.GetSetectionPartsID());
        }
        /// <summary>
        /// Axes are shown joined by " , ". When empty axes are not allowed they are filled with 0;
        /// when they are, trailing empties are dropped and a leading empty one stays as a blank.
        /// </summary>
        [Theory]
        [InlineData("1 , 2 , 3", false, "1 , 2 , 3")]
        [InlineData("1,,", false, "1 , 0 , 0")]
        [InlineData("1,,", true, "1")]
        [InlineData(",2,", true, " , 2")]
        [InlineData("", true, "")]
        public void APointDropDownGivesBackItsAxesAndFillsEmptyOnesOnlyWhenTheyAreNotAllowed(string value, bool enabledEmpty, string expected)
        {
            var form = new DropDownFormPoint { EnabledEmpty = enabledEmpty };

            form.SetCellData(new System.Drawing.Rectangle(0, 0, 100, 20), value, null);

            Assert.Equal(expected, form.GetValue());
        }
    }
}
