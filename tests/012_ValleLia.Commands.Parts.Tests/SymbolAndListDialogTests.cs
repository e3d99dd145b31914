using System.Reflection;
using System.Windows.Forms;
using ValleLia.Commands.Parts;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Parts.Tests
{
    /// <summary>
    /// Parts command repairs: the symbol list that restores a stored choice, the list
    /// move dialog with no user tabs, the sprinkler design dialog's display design box and the
    /// parts registration tree with an unknown group.
    /// </summary>
    public class SymbolAndListDialogTests
    {
        /// <summary>
        /// The symbol list selects again the tile whose item name was stored under its key.
        /// </summary>
        [Fact]
        public void SymbolCtrlRestoresTheStoredItemName()
        {
            using (var ctrl = new SymbolCtrl())
            {
                var list = (ListView)typeof(SymbolCtrl)
                    .GetField("listView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ctrl);
                list.Items.Add(new ListViewItem { Name = "Symbols\\Sprinkler\\A01", Text = "Round" });
                list.Items.Add(new ListViewItem { Name = "Symbols\\Sprinkler\\A02", Text = "Square" });
                ValleLia.Application.Parameters.set_String("SymbolAndListDialog.Symbol.ItemName", "Square");

                ctrl.AcquireParameters("SymbolAndListDialog.Symbol.");

                Assert.False(list.Items[0].Selected);
                Assert.True(list.Items[1].Selected);
            }
        }

        /// <summary>
        /// OK in the list move dialog with no user tab to choose keeps the dialog open instead of
        /// throwing.
        /// </summary>
        [Fact]
        public void ListMoveDialogWithNoTabCancelsTheClose()
        {
            using (var dialog = new UserPartsCreateListMoveDialog())
            {
                dialog.DialogResult = DialogResult.OK;
                var e = new FormClosingEventArgs(CloseReason.UserClosing, false);

                typeof(UserPartsCreateListMoveDialog)
                    .GetMethod("UserPartsCreateListMoveDialog_FormClosing", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dialog, new object[] { dialog, e });

                Assert.True(e.Cancel);
                Assert.Null(dialog.TreeParentNew);
            }
        }

        /// <summary>
        /// Ticking the display design box of the sprinkler design dialog turns the display design
        /// on, and turning it on ticks the box.
        /// </summary>
        [Fact]
        public void TickingTheDisplayDesignBoxTurnsTheDisplayDesignOn()
        {
            using (var dialog = new SprinklerDesignDialog())
            {
                var box = (CheckBox)typeof(SprinklerDesignDialog)
                    .GetField("useDisplayDesignCheckBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);

                box.Checked = true;
                Assert.True(dialog.UseDisplayDesign);
                dialog.UseDisplayDesign = false;
                Assert.False(box.Checked);
            }
        }

        /// <summary>
        /// A top-level tree named in none of the three groups does not stop the registration tree
        /// from being built; the known groups still get their trees.
        /// </summary>
        [Fact]
        public void PartsRegistTreeSkipsAnUnknownGroup()
        {
            var trees = new SpotPartsTree();
            trees.AddByName("Other").AddByName("Sub");
            trees.AddByName("部材配置").AddByName("Valves");

            using (var control = new SpotPartsTreeControl())
            {
                control.InitPartsRegistTree(null, trees);

                Assert.Equal(3, control.Nodes.Count);
                Assert.Single(control.Nodes[1].Nodes);
                Assert.Equal("部材配置", control.Nodes[1].Nodes[0].Text);
            }
        }
    }
}
