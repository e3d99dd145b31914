/*
 * Shows the checked items of a list as one line of text in a value box, and edits them through a
 * dropdown form with a checked list. CheckedItemsText holds the checked texts joined by Separator.
 * Each time the box drops down, a new form gets the item texts, the current text, the separator
 * and the box's screen rectangle. When that form reports a change, the handler assigns
 * CheckedItemsText, which repaints the box and raises CheckedItemsTextChanged. Drawing shows the
 * text with Separator replaced by DisplaySeparator.
 */
using static ValleLia.Application;
using ValleLia.Math;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms.Controls
{
	[Designer(typeof(CheckedListComboBoxDesigner))]
	public class CheckedListComboBox : ValueBox
	{
		// Members
		private string separator;
		private string displaySeparator;
		private string checkedItemsText;

		// Constructors
		public CheckedListComboBox()
        {
			// The box starts with a minimum dropdown height of 80 and its own dropdown, with ","
			// as the stored separator and ", " for display.
			Style = ValueBoxStyle.ListComboBox;

			DropDownMinimumHeight = 80;
			OwnerDropDown = true;

			// 分割に用いるデリミタ
			separator = ",";
			displaySeparator = ", ";
			checkedItemsText = string.Empty;
		}

		[Category("4.値")]
		[Browsable(true)]
		[Description("CheckedItemsTextを分割するのに使用するセパレーターの取得、設定します。")]
		[DefaultValue(",")]
		[Localizable(true)]
		public string Separator
        {
            get => separator;
            set => separator = value;
        }

		[Category("4.値")]
		[Browsable(true)]
		[Description("CheckedItemsTextを分割するのに使用するセパレーターの取得、設定します。")]
		[DefaultValue(", ")]
		[Localizable(true)]
		public string DisplaySeparator
        {
            get => displaySeparator;
            set => displaySeparator = value;
        }


		[Category("5.ドロップダウン")]
		[Browsable(true)]
		[Description("ドロップダウンの最小高さを取得、設定します。")]
		[DefaultValue(80)]
		public new int DropDownMinimumHeight
        {
            get => base.DropDownMinimumHeight;
            set => base.DropDownMinimumHeight = value;
        }


		public string CheckedItemsText
		{
			get => checkedItemsText;
			set
            {
				// Null is stored as the empty string, and assigning an equal value does nothing,
				// so the event fires only on a real change.
				if (value is null)
					value = string.Empty;

				if (checkedItemsText == value)
					return;

				checkedItemsText = value;
				Invalidate();
				OnCheckedItemsTextChanged(EventArgs.Empty);
			}
		}

		[Category("2.値")]
		[Browsable(true)]
		[Description("CheckedItemsTextが変更された場合に発生します。")]
		public event EventHandler CheckedItemsTextChanged;

		public List<string> GetCheckedItems()
		{
			string p;
			var ret = new List<string>();

			// Each character of separator is a delimiter and empty pieces are dropped. For
			// example, with ",", ",A,,B" gives A and B, and "" gives an empty list.
			foreach (var p_loopVariable in checkedItemsText.Split(separator.ToCharArray()))
            {
				p = p_loopVariable;
				if (!string.IsNullOrEmpty(p))
					ret.Add(p);
			}

			return ret;
		}

		// Methods
		
		// 	 * Handlers - ドロップダウン
		
		protected override void OnDropDown(EventArgs e)
		{
            base.OnDropDown(e);

			// Items are passed to the form as their ToString text, which is what the checked texts
			// are matched against.
			var items = new List<string>();
			foreach (var p in Items)
				items.Add(p.ToString());

			var f = new DropDownFormCheckedListBox();
			f.MinimumHeight = DropDownMinimumHeight;
			f.MaximumHeight = DropDownMaximumHeight;
			f.SetItems(items, checkedItemsText, separator);

			// ドロップダウンフォームサイズを設定
			// 座標を実座標に変換して渡すこと
			var cell = BoxBounds;
			// BoxBounds is in client coordinates, so it is converted to screen coordinates before
			// the form uses it for placement.
			var cellp = RectangleToScreen(cell);
			f.SetCellData(cellp);

			// イベントの接続
			f.CheckedItemsChanged += DropDownFormCheckedListBox_CheckedItemsChanged;

			// フォームを表示する。
			f.Show(this);
		}
		

		// 	 * Handlers - 拡張部分
		
		protected override void OnNextItem(EventArgs e)
		{
			// KeyDown でスクロールしない
		}
		

		protected override void OnPrevItem(EventArgs e)
		{
			// KeyDown でスクロールしない
		}
		

		// 	 * Handlers - オーナー描画
		

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			Rectangle p_top_rect = e.Bounds;
			Color fore_color = e.ForeColor;
			Color back_color = e.BackColor;

			string checkedItemsText = this.checkedItemsText;
			string separator = this.separator;
			string displaySeparator = this.displaySeparator;
			// The whole separator string is replaced here, unlike the per-character split in
			// GetCheckedItems. For example, "A,B" is drawn as "A, B".
			checkedItemsText = checkedItemsText.Replace(separator, displaySeparator);
			ControlPaint.DrawTextItem(e.Graphics, checkedItemsText, e.Font, p_top_rect, fore_color, back_color);

			e.DrawFocusRectangle();
		}
		
		/// <summary>
		/// CheckedItemsTextChanged イベントを発生させます。
		/// </summary>
		/// <param name="e">
		/// イベントデータを格納している System.EventArgs。
		/// </param>
		protected virtual void OnCheckedItemsTextChanged(EventArgs e)
		{
			CheckedItemsTextChanged?.Invoke(this, e);
		}

		private void DropDownFormCheckedListBox_CheckedItemsChanged(object sender, SelectedValueEventArgs e)
		{
			CheckedItemsText = e.Value;
		}
	}
}
