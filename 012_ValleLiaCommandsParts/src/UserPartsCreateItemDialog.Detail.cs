using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using ButtonState = ValleLia.Forms.ButtonState;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The item dialog's detail menu, symbol ratio standard, links in the property grid, stem
	/// category box, IFC class box and closing check.
	/// </summary>
	public partial class UserPartsCreateItemDialog
	{
		/// <summary>
		/// Drawing work the detail menu asks the caller for when it closes the dialog with Retry,
		/// as the view buttons do through ViewMaskFlag.
		/// </summary>
		public enum DetailRequests
		{
			None,
			AdjustConnectingPort,
			HideArea,
			SymbolSubScript
		}

		/// <summary>The detail work asked for with the last Retry (None after a view button).</summary>
		public DetailRequests DetailRequest { get; private set; }

		#region detail menu
		private void FlatButtonDetailSetting_ButtonClick(object sender, EventArgs e)
		{
			contextMenuStripDetailSetting.Show(flatButtonDetailSetting, 0, flatButtonDetailSetting.Height);
		}

		// The ratio by view scale of a custom standard, set in the ratio drop-down.
		private void ToolStripMenuItemSymbolRatio_Click(object sender, EventArgs e)
		{
			double size = (editPartsItem != null) ? editPartsItem.GetDesignSymbolSize() : 0.0;
			var dropDown = new DesignSymbolRatioSettingDropDown(symbolRatioByViewScale, size);
			dropDown.Location = flatButtonDetailSetting.PointToScreen(new Point(0, flatButtonDetailSetting.Height));
			dropDown.DropDownClosed += delegate
			{
				SymbolRatioByViewScale = dropDown.GetSymbolRatioByViewScale();
			};
			dropDown.Show(this);
		}

		private void ToolStripMenuItemAdjustConnectingPort_Click(object sender, EventArgs e)
		{
			RequestDetail(DetailRequests.AdjustConnectingPort);
		}

		private void ToolStripMenuItemHideArea_Click(object sender, EventArgs e)
		{
			RequestDetail(DetailRequests.HideArea);
		}

		private void ToolStripMenuItemSymbolSubScript_Click(object sender, EventArgs e)
		{
			RequestDetail(DetailRequests.SymbolSubScript);
		}

		private void RequestDetail(DetailRequests request)
		{
			DetailRequest = request;
			ViewMaskFlag = ValleLia.Databases.Part.ViewMaskFlags.None;
			DialogResult = DialogResult.Retry;
		}

		// The first two standards are the built-in ratios; the third keeps the custom one.
		private void ValueBoxRatioStandard_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (init)
				return;
			if (valueBoxRatioStandard.SelectedIndex == 0)
				symbolRatioByViewScale = SymbolRatioByViewScale.NewInstanceBySHASE();
			else if (valueBoxRatioStandard.SelectedIndex == 1)
				symbolRatioByViewScale = SymbolRatioByViewScale.NewInstanceByJECA();
		}

		// A part needs a name before it is registered.
		private void UserPartsCreateItemDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK && string.IsNullOrEmpty(textBoxPartsName.Text.Trim()))
			{
				Application.MessageBox.ShowError("名称を入力してください。", Text);
				e.Cancel = true;
			}
		}
		#endregion

		#region links in the property grid
		private const int ColumnValue = 1;

		private static bool IsLink(object value)
		{
			string text = value as string;
			if (string.IsNullOrEmpty(text))
				return false;
			string lower = text.ToLowerInvariant();
			return lower.StartsWith("http://") || lower.StartsWith("https://") || lower.StartsWith("mailto:");
		}

		private bool IsLinkCell(int column, int row)
		{
			return row >= 0 && row < dataGridViewProperty.RowCount && column == ColumnValue && IsLink(dataGridViewProperty[column, row].Value);
		}

		// A link stays read-only: it is opened by a click and changed through the property dialog.
		private void DataGridViewProperty_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (IsLinkCell(e.ColumnIndex, e.RowIndex))
				dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = true;
		}

		// A click on a link opens it; on the button at its right edge it edits the property.
		private void DataGridViewProperty_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || !IsLinkCell(e.ColumnIndex, e.RowIndex))
				return;
			if (onButton)
				EditProperty();
			else
				Application.OpenHyperLink((string)dataGridViewProperty[e.ColumnIndex, e.RowIndex].Value);
		}

		private void DataGridViewProperty_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
		{
			dataGridViewProperty.Cursor = Cursors.Default;
		}

		// Over a link the cursor is a hand, except on the square button at the cell's right end.
		private void DataGridViewProperty_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
		{
			onButton = false;
			if (IsLinkCell(e.ColumnIndex, e.RowIndex))
			{
				var cell = dataGridViewProperty[e.ColumnIndex, e.RowIndex];
				onButton = e.Location.X >= cell.Size.Width - cell.Size.Height;
				dataGridViewProperty.Cursor = onButton ? Cursors.Default : Cursors.Hand;
				return;
			}
			dataGridViewProperty.Cursor = Cursors.Default;
		}

		// A link is drawn underlined in the link colour, with the edit button on the selected row.
		private void DataGridViewProperty_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (!IsLinkCell(e.ColumnIndex, e.RowIndex))
				return;
			bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			e.PaintBackground(e.CellBounds, selected);
			Rectangle textBounds = e.CellBounds;
			textBounds.Width--;
			textBounds.Height--;
			if (selected)
			{
				Rectangle button = new Rectangle(textBounds.Right - e.CellBounds.Height, textBounds.Y, System.Math.Min(e.CellBounds.Height, textBounds.Width), textBounds.Height);
				textBounds.Width -= button.Width;
				ValleLia.Forms.ControlPaint.DrawDropLeftCellButton(e.Graphics, button, ButtonState.Normal);
			}
			using (Font font = new Font(dataGridViewProperty.Font, FontStyle.Underline))
			{
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, (string)e.Value, font, textBounds, SystemColors.HotTrack);
			}
			e.Handled = true;
		}
		#endregion

		#region stem category and IFC class
		private void ValueBoxStem_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0 && e.Index < valueBoxStem.Items.Count)
			{
				TextRenderer.DrawText(e.Graphics, Convert.ToString(valueBoxStem.Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			}
			e.DrawFocusRectangle();
		}

		private void ValueBoxStem_PrevItem(object sender, EventArgs e)
		{
			if (valueBoxStem.SelectedIndex > 0)
				valueBoxStem.SelectedIndex--;
		}

		private void ValueBoxStem_NextItem(object sender, EventArgs e)
		{
			if (valueBoxStem.SelectedIndex < valueBoxStem.Items.Count - 1)
				valueBoxStem.SelectedIndex++;
		}

		// The categories are offered in a menu under the box.
		private void ValueBoxStem_DropDown(object sender, EventArgs e)
		{
			var menu = new System.Windows.Forms.ContextMenuStrip();
			for (int i = 0; i < valueBoxStem.Items.Count; i++)
			{
				int index = i;
				var item = new System.Windows.Forms.ToolStripMenuItem(Convert.ToString(valueBoxStem.Items[i]));
				item.Checked = (i == valueBoxStem.SelectedIndex);
				item.Click += delegate { valueBoxStem.SelectedIndex = index; };
				menu.Items.Add(item);
			}
			menu.Closed += delegate { menu.Dispose(); };
			menu.Show(valueBoxStem, 0, valueBoxStem.Height);
		}

		// The IFC class follows the entity as its group sets it; opening the box shows it anew.
		private void ValueBoxEntityClass4_DropDown(object sender, EventArgs e)
		{
			if (editEntity != null)
				UpdateIfc4EntityInformation();
		}
		#endregion
	}
}
