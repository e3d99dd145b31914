using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Forms.Controls.Tests
{
	/// <summary>
	/// Controls repairs: check boxes laid out on a form that is not scaled, lists and
	/// grids that paint and report items without a value, a search that starts with OR, stored pin
	/// names in the old form, and a layer tree filled twice.
	/// </summary>
	public class CheckBoxAndCellTests
	{
		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>
		/// Check boxes made at run time, where no DPI scaling runs, stand in rows of 22 pixels:
		/// a height of 50 holds two rows, so the third box opens a second column.
		/// </summary>
		[Fact]
		public void CheckBoxesAreLaidOutInRowsWithoutScaling()
		{
			using (var boxes = new CheckBoxes { Size = new Size(300, 50) })
			{
				boxes.AddCheckBox("a", "A", true);
				boxes.AddCheckBox("b", "B", false);
				boxes.AddCheckBox("c", "C", false);

				boxes.PerformLayout();

				Control a = boxes.Controls["a"], b = boxes.Controls["b"], c = boxes.Controls["c"];
				Assert.Equal(new Point(0, 0), a.Location);
				Assert.Equal(new Point(0, 22), b.Location);
				Assert.Equal(0, c.Top);
				Assert.True(c.Left >= a.Width, "the third box opens a second column");
				Assert.Equal(22, a.Height);
			}
		}

		/// <summary>
		/// An item without a value reads as empty text, so the checked items still give their text.
		/// </summary>
		[Fact]
		public void CheckedListBoxReadsAnItemWithoutValueAsEmptyText()
		{
			using (var list = new CheckedListBox())
			{
				list.Add(null, CheckState.Checked);
				list.Add("b", CheckState.Checked);

				Assert.Equal("", list.get_ItemText(0));
				Assert.Equal("b", list.GetCheckedItemsText(","));
			}
		}

		/// <summary>
		/// A colour grid whose rows hold no colour yet, such as the new row at the end, paints
		/// them without a swatch.
		/// </summary>
		[Fact]
		public void ColorCellWithoutValuePaints()
		{
			using (var grid = new DataGridView { Size = new Size(200, 100) })
			using (var bitmap = new Bitmap(200, 100))
			{
				grid.Columns.Add(new DataGridViewColumn(new DataGridViewColorCell()) { Name = "color" });
				grid.Rows.Add();
				grid.CreateControl();

				grid.DrawToBitmap(bitmap, new Rectangle(0, 0, 200, 100));

				Assert.Null(grid.Rows[0].Cells[0].Value);
				Assert.True(grid.Rows[1].IsNewRow);
			}
		}

		/// <summary>
		/// A width list without a by-layer row reports no choice as -1, not as the by-layer entry.
		/// </summary>
		[Fact]
		public void WidthListWithoutByLayerReportsNoSelection()
		{
			using (var dropDown = new DropDownFormListBox())
			{
				dropDown.SetDropDownItems(new Widths());

				Assert.Equal(-1, dropDown.SelectedIndex);
				dropDown.SelectedIndex = 3;
				Assert.Equal(3, dropDown.SelectedIndex);
			}
		}

		/// <summary>
		/// A search that starts with OR filters on the words after it.
		/// </summary>
		[Fact]
		public void SearchStartingWithOrFiltersTheList()
		{
			using (var dropDown = new DropDownFormListBoxWithSearchBox())
			{
				dropDown.SetItems(new[] { "bolt", "nut", "washer" });

				Field<ValueBox>(dropDown, "searchValueBox").Value = "or nut";

				BindingSource source = Field<BindingSource>(dropDown, "bindingSource");
				Assert.Equal(1, source.Count);
			}
		}

		/// <summary>
		/// Stored names with the old electric prefix open the list: one without a dash stays as it
		/// is, and one with several dashes keeps all the text after the first.
		/// </summary>
		[Fact]
		public void PinListOpensWithOldPrefixedNames()
		{
			const string key = "CheckBoxAndCell.PinList";
			SettingsProvider parameters = ValleLia.Application.Parameters;
			parameters.set_Int32(key + ".Count", 2);
			parameters.set_String(key + ".0.Name", "[電気器具]");
			parameters.set_String(key + ".1.Name", "[電気器具]-L-1");
			try
			{
				using (var pins = new DropDownFormPinList(key, null))
				{
					DataGridView grid = Field<DataGridView>(pins, "dataGridView1");
					Assert.Equal(2, grid.Rows.Count);
					Assert.Equal("[電気器具]", grid.Rows[0].Cells[0].Value);
					Assert.Equal("[電気属性]-L-1", grid.Rows[1].Cells[0].Value);
				}
			}
			finally
			{
				parameters.RemoveStartsWith(key);
			}
		}

		/// <summary>
		/// Filling a layer tree again replaces the old tree instead of adding to it.
		/// </summary>
		[Fact]
		public void LayerTreeFilledAgainHoldsOnlyTheNewLayers()
		{
			using (var tree = new LayerTreeView())
			{
				tree.SetNodes(new List<LayerTreeView.Item> { new LayerTreeView.Item { Name = @"\A\one" } }, "first", false);

				tree.SetNodes(new List<LayerTreeView.Item> { new LayerTreeView.Item { Name = @"\B\two" } }, "second", false);

				Assert.Equal(1, tree.Nodes.Count);
				Assert.EndsWith("second", tree.Nodes[0].Text);
				Assert.Null(tree.GetNode(@"\A\one"));
				Assert.NotNull(tree.GetNode(@"\B\two"));
			}
		}
	}
}
