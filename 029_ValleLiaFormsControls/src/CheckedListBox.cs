/*
 * Draws a list box whose rows each have a check box, storing each row's state in a
 * CheckedListBoxItem, and toggles the check box when the mouse is pressed and released over it.
 * The index-based get_/set_ accessors all go through get_Item, so an out-of-range index or a row
 * that is not a CheckedListBoxItem reads as a default value and is ignored on write. Each setter
 * repaints only that row. Mouse handlers keep hotIndex and mouseDownIndex, and OnDrawItem reads
 * them to pick the Hot, Pressed, Normal or Disabled check box look. Optional FlatButtons check or
 * uncheck every row when clicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Controls
{
	[Designer(typeof(CheckedListBoxDesigner))]
	public class CheckedListBox : ListBox
	{
		/// <summary>
		/// Base list selection is turned off, so row selection lives in each item's own Selected
		/// flag instead. The value -1 means "no row" for the three index fields.
		/// </summary>
		public CheckedListBox() : base()
		{
			SelectionMode = SelectionMode.None;
			multiSelectMode = false;
			beforeSelectIndex = -1;
			hotIndex = -1;
			mouseDownIndex = -1;
		}

		[Category("3.アクション")]
		[Description("チェックボックスクリック")]	// Description 属性
		public event EventHandler CheckBoxClick;

		private bool multiSelectMode;
		private int beforeSelectIndex;

		/// <summary>
		/// hotIndex is the row under the mouse, or -1, and mouseDownIndex is the row where a press
		/// is pending, or -1. OnDrawItem draws Pressed only while both hold the same row.
		/// </summary>
		private int hotIndex;
		private int mouseDownIndex;
		private FlatButton checkAllButton;
		private FlatButton uncheckAllButton;

		[Category("2.スタイル")]
		[DefaultValue(false)]	// DefaultValue 属性
		[Browsable(true)]	// Browsable 属性
		[Description("複数選択して一括でチェックを変更できるモード")]	// Description 属性
		public bool MultiSelectMode
		{
			get { return multiSelectMode; }
			set { multiSelectMode = value; }
		}

		[Category("5.チェック")]
		[Browsable(true)]	// Browsable 属性
		[Description("すべて選択ボタンを指定します。")]	// Description 属性
		[DefaultValue(null)]	// DefaultValue 属性
		public FlatButton CheckAllButton
		{
			get { return checkAllButton; }
			// Assigning a button hooks its ButtonClick to check every row. Assigning null only
			// clears the field.
			set
			{
				checkAllButton = value;
				if (value != null)
				{
					checkAllButton.ButtonClick
						+= CheckAllButton_ButtonClick;
				}
			}
		}

		[Category("5.チェック")]
		[DefaultValue(null)]	// DefaultValue 属性
		[Description("すべて解除ボタンを指定します。")]	// Description 属性
		[Browsable(true)]	// Browsable 属性
		public FlatButton UncheckAllButton
		{
			get { return uncheckAllButton; }
			set
			{
				uncheckAllButton = value;
				if (value != null)
				{
					uncheckAllButton.ButtonClick
						+= UncheckAllButton_ButtonClick;
				}
			}
		}

		/// <summary>
		/// Returns null both for an index outside 0..Count-1 and for a row object that is not a
		/// CheckedListBoxItem.
		/// </summary>
		public CheckedListBoxItem get_Item(int index)
		{
			if (index >= 0 && index < Items.Count)
				return Items[index] as CheckedListBoxItem;
			return null;
		}

		public void set_Item(int index, CheckedListBoxItem item)
		{
			if (index >= 0 && index < Items.Count)
			{
				Items[index] = item;

				// アイテム領域だけ再描画
				var rect = GetItemRectangle(index);
				this.Invalidate(rect);
			}
		}

		public object get_ItemValue(int index)
		{
			var item = this.get_Item(index);
			if (item is null)
				return null;
			return item.Value;
		}

		public void set_ItemValue(int index, object value)
		{
			var item = this.get_Item(index);
			if (item != null)
			{
				item.Value = value;

				// アイテム領域だけ再描画
				var rect = GetItemRectangle(index);
				this.Invalidate(rect);
			}
		}

		public object get_ItemTag(int index)
		{
			var item = this.get_Item(index);
			if (item is null)
				return null;
			return item.Tag;
		}

		public void set_ItemTag(int index, object value)
		{
			var item = this.get_Item(index);
			if (item != null)
			{
				item.Tag = value;

				// アイテム領域だけ再描画
				var rect = GetItemRectangle(index);
				this.Invalidate(rect);
			}
		}

		/// <summary>
		/// A missing row reads as Unchecked.
		/// </summary>
		public CheckState get_ItemCheckState(int index)
		{
			var item = this.get_Item(index);
			if (item is null)
				return CheckState.Unchecked;
			return item.CheckState;
		}

		public void set_ItemCheckState(int index, CheckState value)
		{
			var item = this.get_Item(index);
			if (item != null)
			{
				item.CheckState = value;

				// アイテム領域だけ再描画
				var rect = GetItemRectangle(index);
				this.Invalidate(rect);
			}
		}

		public bool get_ItemChecked(int index)
		{
			var item = this.get_Item(index);
			bool hasValue = item != null;
			if (!hasValue)
				return false;
			// Indeterminate counts as checked here, so it also counts in GetCheckedItemsText and
			// GetCheckedItemList.
			return item.CheckState != CheckState.Unchecked;
		}

		public void set_ItemChecked(int index, bool value)
		{
			var item = this.get_Item(index);
			bool hasValue = item != null;
			CheckState CheckState = default;
			Rectangle rect = default;
			if (hasValue)
			{
				// Only Checked or Unchecked can be set this way, never Indeterminate.
				CheckState = value ? CheckState.Checked : CheckState.Unchecked;
				item.CheckState = CheckState;

				// アイテム領域だけ再描画
				rect = GetItemRectangle(index);
				this.Invalidate(rect);
			}
		}

		public bool get_ItemDisabled(int index)
		{
			var item = this.get_Item(index);
			bool hasValue = item != null;
			if (!hasValue)
				return false;
			return item.Disabled;
		}

		public void set_ItemDisabled(int index, bool value)
		{
			var item = this.get_Item(index);
			if (item != null)
			{
				item.Disabled = value;

				// アイテム領域だけ再描画
				var rect = GetItemRectangle(index);
				this.Invalidate(rect);
			}
		}

		public string get_ItemText(int index)
		{
			var item = this.get_Item(index);
			if (item is null)
				return string.Empty;
			// A null Value gives an empty string.
			return item.Value?.ToString() ?? string.Empty;
		}

		/// <summary>
		/// Per-row selection flag used by multi-select mode, exposed to reflection under the name
		/// ItemSelected.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ItemSelected")]
		internal bool this[int index]
		{
			get
			{
				var item = this.get_Item(index);
				if (item is null)
					return false;
				return item.Selected;
			}
			set
			{
				var item = this.get_Item(index);
				if (item != null)
				{
					item.Selected = value;

					// アイテム領域だけ再描画
					var rect = GetItemRectangle(index);
					this.Invalidate(rect);
				}
			}
		}

		public int Add(object value, CheckState state, bool disable)
		{
			return Items.Add(new CheckedListBoxItem(value, state, disable));
		}

		public int Add(object value, CheckState state)
		{
			return Items.Add(new CheckedListBoxItem(value, state));
		}

		public int Add(object value)
		{
			return Items.Add(new CheckedListBoxItem(value));
		}

		public void SetChecked(List<string> itemTextList, bool @checked)
		{
			SetChecked(itemTextList.ToArray(), @checked);
		}

		public void SetChecked(string[] itemTextList, bool @checked)
		{
			int i;

			var loopTo = itemTextList.Length - 1;
			for (i = 0; i <= loopTo; i++)
				SetChecked(itemTextList[i], @checked);
		}

		/// <summary>
		/// Split treats each character of separator as its own delimiter. With separator ", ", the
		/// text "A, B" gives "A", "" and "B", and the empty entry matches only rows whose text is
		/// empty.
		/// </summary>
		public void SetChecked(string itemsText, string separator, bool @checked)
		{
			SetChecked(itemsText.Split(separator.ToCharArray()), @checked);
		}

		/// <summary>
		/// Every row whose text matches is updated, so duplicate texts all change together. A row
		/// with a null Value matches the empty string.
		/// </summary>
		public void SetChecked(string itemText, bool @checked)
		{
			int i;

			var loopTo = Items.Count - 1;
			for (i = 0; i <= loopTo; i++)
			{
				if (get_ItemText(i) == itemText)
					set_ItemChecked(i, @checked);
			}
		}

		public void SetAllChecked(bool @checked)
		{
			int index;

			var loopTo = Items.Count - 1;
			for (index = 0; index <= loopTo; index++)
				set_ItemChecked(index, @checked);
		}

		/// <summary>
		/// Example: rows A (Checked), B (Unchecked) and C (Indeterminate) with separator "," give
		/// "A,C". The separator is added only before the second and later texts, so no check leads
		/// to "".
		/// </summary>
		public string GetCheckedItemsText(string separator)
		{
			string ret = "";

			int i;
			var loopTo = Items.Count - 1;
			for (i = 0; i <= loopTo; i++)
			{
				if (get_ItemChecked(i))
				{
					if (ret != "")
						ret += separator;
					ret += get_ItemText(i);
				}
			}

			return ret;
		}

		public List<string> GetCheckedItemList()
		{
			List<string> ret;

			int i;
			ret = new List<string>();
			var loopTo = Items.Count - 1;
			for (i = 0; i <= loopTo; i++)
			{
				if (get_ItemChecked(i))
					ret.Add(get_ItemText(i));
			}

			return ret;
		}

		private void CheckAllButton_ButtonClick(object sender, EventArgs e)
		{
			this.SetAllChecked(true);
		}

		private void UncheckAllButton_ButtonClick(object sender, EventArgs e)
		{
			this.SetAllChecked(false);
		}

		protected virtual void OnCheckBoxClick(EventArgs e)
		{
			CheckBoxClick?.Invoke(this, e);
		}

		// 
		// Ownerdrawing
		// 
		protected override void OnDrawItem(DrawItemEventArgs e)
		{

			// 通常の描画
			if (this.OwnerDrawItem)
			{
				base.OnDrawItem(e);
				DrawRowsMoveInsertLine(e);
				return;
			}


			// 描画範囲のチェック
			if (e.Index < 0 || e.Index >= Items.Count)
			{
				DrawRowsMoveInsertLine(e);
				return;
			}

			// 描画範囲を取得する
			var p_top_rect = e.Bounds;
			// The check box column is 20 logical units wide, converted for the display DPI. The
			// label rectangle is shifted right by that width and shrunk to match.
			p_top_rect.Width = DpiHelper.ToDevice(20);
			var p_label_rect = e.Bounds;
			p_label_rect.X += p_top_rect.Width;
			p_label_rect.Width -= p_top_rect.Width;

			var check_state = get_ItemCheckState(e.Index);

			// フォントやブラシを取得する
			var back_color = BackColor;
			var fore_color = ForeColor;

			ButtonState button_state;
			if (Enabled == true && get_ItemDisabled(e.Index) == false)
			{
				// Hot means the row is hovered with no pending press. Pressed means the press
				// started on this same hovered row.
				if (hotIndex == e.Index && mouseDownIndex == -1)
					button_state = ButtonState.Hot;
				else if (hotIndex == e.Index && mouseDownIndex == e.Index)
					button_state = ButtonState.Pressed;
				else
					button_state = ButtonState.Normal;
			}
			else
			{
				button_state = ButtonState.Disabled;
			}

			ControlPaint.FillRectangle(e.Graphics, p_top_rect, back_color);
			ControlPaint.DrawCheckBox(
				e.Graphics,
				p_top_rect,
				check_state,
				button_state);

			// The highlight colours apply only in multi-select mode to selected, enabled rows.
			// Disabled rows or a disabled control draw grey text instead.
			if (Enabled == true && get_ItemDisabled(e.Index) == false)
			{
				if (MultiSelectMode == true && this[e.Index] == true)
				{
					back_color = SystemColors.Highlight;
					fore_color = SystemColors.HighlightText;
				}
			}
			else
			{
				fore_color = SystemColors.GrayText;
			}

			var text = get_ItemText(e.Index);
			ControlPaint.DrawTextItem(e.Graphics, text, e.Font, p_label_rect, fore_color, back_color);

			DrawRowsMoveInsertLine(e);
		}

		// 
		// Events
		// 
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			var point = e.Location;
			int index = IndexFromPoint(point);

			// This local shadows the field until it is compared with and stored into
			// this.hotIndex. Disabled rows never become hot.
			int hotIndex = -1;
			if (index >= 0 && index < Items.Count)
			{
				if (get_ItemDisabled(index) == false)
				{
					var rect = GetItemRectangle(index);
					// In multi-select mode only the check box column counts as hot. Otherwise the
					// whole row does.
					if (MultiSelectMode == true)
						rect.Width = DpiHelper.ToDevice(20);
					point = e.Location;
					hotIndex = rect.Contains(point) ? index : hotIndex;
				}
			}


			// When the hot row changes, the old and the new row are both repainted so the Hot look
			// moves with the pointer. The old index is checked against Items.Count because rows
			// may have been removed since it was stored.
			if (this.hotIndex != hotIndex)
			{
				{
					var withBlock1 = this;
					var p = withBlock1.hotIndex;
					var p1 = withBlock1.hotIndex;
					var p2 = p >= 0
						&& p1 < Items.Count
						? (Rectangle?)withBlock1.GetItemRectangle(p1)
						: null;
					if (withBlock1.hotIndex >= 0 && p2.HasValue)
						withBlock1.Invalidate(p2.Value);
				}

				this.hotIndex = hotIndex;

				{
					var withBlock2 = this;
					var p3 = hotIndex;
					var p4 = hotIndex;
					var p5 = p3 >= 0
						&& p4 < Items.Count
						? (Rectangle?)withBlock2.GetItemRectangle(p4)
						: null;
					if (hotIndex >= 0 && p5.HasValue)
						withBlock2.Invalidate(p5.Value);
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			// Repaints the row that was hot, then clears hover and any pending press so no row
			// stays Hot or Pressed.
			if (hotIndex >= 0)
			{
				var index = hotIndex;
				if (index < Items.Count)
				{
					var rect = GetItemRectangle(index);
					this.Invalidate(rect);
				}
			}

			this.hotIndex = -1;
			this.mouseDownIndex = -1;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// A toggle happens only when the pending press is on the row still under the pointer,
			// so releasing elsewhere cancels it.
			if (mouseDownIndex >= 0
				&& mouseDownIndex == hotIndex)
			{
				// All selected rows take the inverse of the clicked row's state. For example, if
				// the clicked row is checked, every selected row becomes unchecked, whatever its
				// own state was.
				if (MultiSelectMode == true && this[mouseDownIndex] == true)
				{
					bool @checked = !get_ItemChecked(mouseDownIndex);

					int i;
					var loopTo = Items.Count - 1;
					for (i = 0; i <= loopTo; i++)
					{
						if (this[i] == true)
						{
							set_ItemChecked(i, @checked);
						}
					}
				}
				else
				{
					var @checked = !get_ItemChecked(mouseDownIndex);
					set_ItemChecked(mouseDownIndex, @checked);
				}

				// Raised after the states have changed, so handlers read the new values.
				OnCheckBoxClick(System.EventArgs.Empty);
			}

			// Cleared on every release, whether or not a toggle happened.
			mouseDownIndex = -1;
		}
	}
}
