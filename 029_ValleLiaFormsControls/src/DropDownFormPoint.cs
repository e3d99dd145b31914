/*
 * Edits a point in three numeric boxes shown under a grid cell, and hands the joined text to a
 * callback when the form closes. SetCellData must run before the form is shown, because it stores
 * the handler and sets the position. OnClosed then calls the handler once, unless Escape was
 * pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 座標を X、Y、Z の欄で入力するドロップダウン。値は「x , y , z」の文字列で受け渡します。
	/// Escape 以外で閉じると、入力した値をイベントハンドラに渡します。
	/// </summary>
	public class DropDownFormPoint : Form
	{
		private readonly TextBoxWithHeadline[] boxes = new TextBoxWithHeadline[3];
		private ValueChangedEventHandler eventHandler;
		private bool escape;
		private bool closed;

		public DropDownFormPoint()
		{
			string[] titles = { "X", "Y", "Z" };
			for (int i = 0; i < boxes.Length; i++)
			{
				boxes[i] = new TextBoxWithHeadline { Title = titles[i], TitleWidth = 20, ValueType = ValueType.Double };
				boxes[i].SetBounds(4, 4 + i * 24, 140, 22);
				Controls.Add(boxes[i]);
			}
			ClientSize = new Size(148, 4 + boxes.Length * 24);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
		}

		/// <summary>
		/// 欄を空のままにできるかどうか。できない時、空の欄は 0 になります。
		/// </summary>
		public bool EnabledEmpty { get; set; }

		/// <summary>
		/// 値と、値を返すハンドラを設定し、cellBounds(画面座標)の下に開くようにします。
		/// </summary>
		public void SetCellData(Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
		{
			this.eventHandler = eventHandler;
			// "1 , 2" splits into "1 " and " 2", which are trimmed into X and Y, and Z is left
			// empty. Any parts after the third are dropped.
			string[] values = (value ?? string.Empty).Split(',');
			for (int i = 0; i < boxes.Length; i++)
			{
				boxes[i].Value = i < values.Length ? values[i].Trim() : string.Empty;
			}
			if (cellBounds.Width > Width) Width = cellBounds.Width;
			Bounds = ControlPaint.GetDropDownBounds(cellBounds, Size);
		}

		/// <summary>
		/// 空の欄を許して SetCellData します。
		/// </summary>
		public void SetCellDataForEmpty(Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
		{
			// EnabledEmpty stays true afterwards, because SetCellData does not reset it.
			EnabledEmpty = true;
			SetCellData(cellBounds, value, eventHandler);
		}

		/// <summary>
		/// 入力した値を「x , y , z」にします。空の欄は EnabledEmpty でなければ 0 にします。
		/// </summary>
		public string GetValue()
		{
			string[] values = new string[boxes.Length];
			for (int i = 0; i < boxes.Length; i++)
			{
				string text = boxes[i].Value.Trim();
				values[i] = text.Length == 0 && !EnabledEmpty ? "0" : text;
			}
			// With EnabledEmpty set, X 1, Y 2 and an empty Z first join to "1 , 2 , ", and TrimEnd
			// cuts this to "1 , 2". Without it, Z becomes 0 and the result is "1 , 2 , 0".
			return string.Join(" , ", values).TrimEnd(' ', ',');
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				Close();
				return true;
			}
			if (keyData == Keys.Escape)
			{
				escape = true;
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.FormManager.AddDropDown(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);
			// The closed flag stops the handler from running a second time if OnClosed is reached
			// again.
			if (closed) return;
			closed = true;
			if (!escape && eventHandler != null) eventHandler(GetValue());
		}
	}
}
