/*
 * Each test builds a control in code, drives it through a public member or a protected one opened
 * by a small subclass, and then checks the control's items, selection or child controls. No window
 * is shown except the board drop-down's, and no mouse is used. The board test catches exceptions
 * from message handling through Application.ThreadException and removes its handler in a finally
 * block. The last test loads a generated category file into the application's property infos
 * before it builds its button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Forms.Controls.Tests
{
    /// <summary>
    /// Plain inputs that used to crash or show a wrong result: a linked list's cells, three tiles
    /// moved down, a page bar that shrinks while scrolled, a part removed before the selected one,
    /// the first subset of a new list, a board drop-down closed with nothing chosen, and the board
    /// info category added to a category list shorter than the application's.
    /// </summary>
    public class ListViewAndTileTests
    {
        /// <summary>
        /// Opens the protected OnDrawSubItem so one cell can be painted onto the test's own
        /// Graphics.
        /// </summary>
        private class DrawnLinkedListView : LinkedListView
        {
            public void Draw(DrawListViewSubItemEventArgs e) { this.OnDrawSubItem(e); }
        }

        [Fact]
        public void LinkedListViewDrawsTheTextOfItsCells()
        {
            using (var list = new DrawnLinkedListView())
            using (var bitmap = new Bitmap(100, 20))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                list.Columns.Add("Pipe", 100);
                // The cell text carries link markup around SGP, followed by plain text.
                var item = list.Items.Add("<link arg=\"Pipe\">SGP</link> 20A");
                graphics.Clear(Color.White);

                // Paints the first subitem of item 0 over the whole 100 by 20 bitmap.
                list.Draw(new DrawListViewSubItemEventArgs(graphics, new Rectangle(0, 0, 100, 20), item, item.SubItems[0], 0, 0, list.Columns[0], 0));

                // Passes when any pixel is darker than brightness 0.6 on the white background, so
                // some text was drawn; which text is not checked.
                Assert.Contains(Enumerable.Range(0, 100), x => Enumerable.Range(0, 20).Any(y => bitmap.GetPixel(x, y).GetBrightness() < 0.6f));
            }
        }

        /// <summary>
        /// Opens the protected OnButtonClick so the test can fire the button that the list was
        /// given.
        /// </summary>
        private class TestButton : FlatButton
        {
            public void PerformClick() { OnButtonClick(EventArgs.Empty); }
        }

        [Fact]
        public void ThreeTilesMoveDownByOne()
        {
            using (var list = new ListView { View = View.Tile })
            {
                var down = new TestButton();
                list.RowsDownButton = down;
                foreach (string text in new[] { "A", "B", "C", "D", "E" }) list.Items.Add(text);
                // Selects B, C and D, indices 1 to 3.
                for (int i = 1; i <= 3; i++) list.Items[i].Selected = true;

                down.PerformClick();

                // The three selected tiles step down past E, which moves up above them.
                Assert.Equal("AEBCD", string.Concat(list.Items.Cast<ListViewItem>().Select(item => item.Text)));
            }
        }

        [Fact]
        public void PageBarShrunkWhileScrolledStillShowsItsLastPages()
        {
            using (var bar = new PaginationButtonsBar())
            {
                bar.ButtonCount = 20;
                // Scrolls until button 19, the last of 20, is in view.
                bar.ScrollSelectButtonVisible(19);

                bar.ButtonCount = 10;

                string[] shown = bar.Controls.Cast<Control>().Where(c => c.Name.StartsWith("Button")).Select(c => c.Name).ToArray();
                // After the bar shrinks to 10, the last five buttons stay visible instead of a
                // range left over from the old scroll.
                Assert.Equal(new[] { "Button5", "Button6", "Button7", "Button8", "Button9" }, shown);
            }
        }

        [Fact]
        public void RemovingAPartBeforeTheSelectedOneKeepsThatSelection()
        {
            using (var view = new PartsListView())
            {
                var parts = new[] { "A", "B", "C" }.Select(name => new PartsID("S", "F", name)).ToArray();
                foreach (PartsID part in parts) view.Add(part, new Dictionary<string, string> { { "Name", part.ItemID } });
                // Selects C. Removing A moves C from index 2 to 1, so the selection has to follow
                // C's ID.
                view.SelectedIndex = 2;

                view.Remove(parts[0]);

                Assert.Equal(parts[2].FullID, view.SelectedPartsID.FullID);
            }
        }

        [Fact]
        public void FirstObjectOfANewListIsItsFirstItemNotAFolder()
        {
            using (var box = new ObjectTreeComboBox())
            {
                // Two items share the folder \Steel, which comes before the plain item \VP.
                box.Items = new Dictionary<string, object> { { @"\Steel\SGP", 1 }, { @"\Steel\STPG", 2 }, { @"\VP", 3 } };

                box.SelectFirstObject();

                // The folder \Steel itself is not taken; its first item is.
                Assert.Equal(@"\Steel\SGP", box.SelectedPath);
                Assert.Equal(1, box.SelectedObject);
            }
        }

        [Fact]
        public void BoardDropDownClosedWithNothingChosenReportsNothing()
        {
            bool reported = false;
            Exception thrown = null;
            // Exceptions raised while handling window messages during Show or Close arrive here
            // instead of being thrown.
            ThreadExceptionEventHandler onThrown = (sender, e) => thrown = e.Exception;
            System.Windows.Forms.Application.ThreadException += onThrown;
            try
            {
                using (var form = new DropDownFormElectricBoardManagement(null))
                {
                    // Selected is called with a chosen value; closing with nothing chosen must not
                    // call it.
                    form.Selected = value => reported = true;
                    form.Show();

                    form.Close();
                }
            }
            finally
            {
                System.Windows.Forms.Application.ThreadException -= onThrown;
            }

            Assert.Null(thrown);
            Assert.False(reported);
        }

        /// <summary>
        /// The board info category added to a drop-down that leaves out categories of the
        /// application's list goes just before the next category that the drop-down holds.
        /// </summary>
        [Fact]
        public void BoardInfoCategoryGoesBeforeTheNextCategoryOfAShortList()
        {
            string file = System.IO.Path.GetTempFileName();
            // Writes five categories with one text property each; the board info category is
            // second, between A and B.
            System.IO.File.WriteAllText(file, "<Infos>" + string.Concat(new[] { "A", "盤情報 (1次側)", "B", "C", "D" }.Select((c, i) =>
                $"<Category Name=\"{c}\"><PropertyInfo Name=\"P\" ID=\"Test{i}.P\"><CellType>Text</CellType></PropertyInfo></Category>")) + "</Infos>");
            ValleLia.Application.PropertyInfos.Load(file);
            using (var button = new SelectPropertyButton())
            {
                // The drop-down holds only A and D, leaving out B and C.
                button.CategoryItems.AddRange(new[] { "A", "D" });

                // After the board info category in the application's list, B and C are missing
                // from the drop-down, so D is the next one it holds, and the new entry goes just
                // before it.
                button.AddElBoardManagementPrimaryTableItemTitles(new[] { "X" });

                Assert.Equal(new object[] { "A", "盤情報 (1次側)", "D" }, button.CategoryItems.ToArray());
            }
        }
    }
}
