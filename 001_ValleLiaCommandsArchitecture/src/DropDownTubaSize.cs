/*
 * A borderless tool-window drop-down that edits two double values, a radius offset and a
 * thickness, which travel together as one "offset,thickness" string. SetCellData stores a
 * callback, splits the string into the two text boxes and places the form at the given cell
 * bounds. While the form is shown it is registered with FormManager. Enter closes and commits, and
 * Escape closes without committing. On close the form replaces non-positive values with defaults
 * and unregisters. It calls the callback once with the joined text unless Escape was pressed or
 * either box is empty, and it always raises DropDownClosed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 管の半径差分と厚さの入力値を表示するドロップダウンコントロール
	/// </summary>
	public class DropDownTubaSize : Form, IMoveFocusByEnterKey
	{
		/// <summary>
		/// TubaRadiusOffsetの入力テキストボックス
		/// </summary>
		private TextBoxWithHeadline textBoxTubaRadiusOffset;
		/// <summary>
		/// TubaThicknessの入力テキストボックス
		/// </summary>
		private TextBoxWithHeadline textBoxTubaThickness;
		
		#region フィールド

		private System.ComponentModel.Container components = null;		// 必要なデザイナ変数

		/// <summary>
		/// ドロップダウンが閉じたことを表します。
		/// </summary>
		private bool closed = false;

		/// <summary>
		/// Escapeキーが押されたことを表します。
		/// </summary>
		private bool escape = false;

		/// <summary>
		/// イベントハンドラが格納されます。
		/// </summary>
		private ValueChangedEventHandler eventHandler = null;

		#endregion
		/// <summary>
		/// 新しいインスタンスを初期化します
		/// </summary>
		public DropDownTubaSize()
		{
			// Windows フォーム デザイナでサポートされているメソッドです。
			InitializeComponent();
			// The default font is set up after InitializeComponent, so it applies to the controls
			// created there.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}
		
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
						
		#region Windows フォーム デザイナで作成されたコード 

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。コード エディタでこのメソッドの内容を
		/// 変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(DropDownTubaSize));
			this.textBoxTubaRadiusOffset = new TextBoxWithHeadline();
			this.textBoxTubaThickness = new TextBoxWithHeadline();
			this.SuspendLayout();
			// 
			// textBoxTubaRadiusOffset
			// 
			resources.ApplyResources(this.textBoxTubaRadiusOffset, "textBoxTubaRadiusOffset");
			this.textBoxTubaRadiusOffset.Name = "textBoxTubaRadiusOffset";
			this.textBoxTubaRadiusOffset.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxTubaThickness
			// 
			resources.ApplyResources(this.textBoxTubaThickness, "textBoxTubaThickness");
			this.textBoxTubaThickness.Name = "textBoxTubaThickness";
			this.textBoxTubaThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// DropDownTubaSize
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.textBoxTubaRadiusOffset);
			this.Controls.Add(this.textBoxTubaThickness);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DropDownTubaSize";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		#region イベント
		
		#region DropDownClosedイベント

		/// <summary>
		/// ドロップダウンが閉じられたときに発生します。
		/// </summary>
		public event EventHandler DropDownClosed = delegate { };
		
		/// <summary>
		/// DropDownClosedイベントを発生させます。
		/// </summary>
		/// <param name="e">イベント データを格納している EventArgs</param>
		protected void raise_DropDownClosed(object sender, EventArgs e)
		{
			// DropDownClosed starts as an empty delegate, so this call is valid with no
			// subscribers.
			DropDownClosed(sender, e);
		}

		#endregion
		#endregion

		#region プロパティ

		/// <summary>
		/// 管芯内径のテキストボックス
		/// </summary>
		public double TubaRadiusOffset
		{
			// Reads and writes the text box's double value, not its raw Text.
			get { return this.textBoxTubaRadiusOffset.ValueDouble; }
			set { this.textBoxTubaRadiusOffset.ValueDouble = value; }
		}

		/// <summary>
		/// 管部厚さのテキストボックス
		/// </summary>
		public double TubaThickness
		{
			get { return this.textBoxTubaThickness.ValueDouble; }
			set { this.textBoxTubaThickness.ValueDouble = value; }
		}

		#endregion

		#region メソッド

		/// <summary>
		/// セルの値を編集
		/// </summary>
		/// <param name="cellBounds">セルの境界矩形</param>
		/// <param name="value">表示名</param>
		/// <param name="eventHandler">イベントハンドラ</param>
		public void SetCellData(Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
		{
			// Stored for OnClosed, which is the only place it is called.
			this.eventHandler = eventHandler;

			// The split happens before the empty check, and a null value counts as empty. For
			// example, "50,6" gives ["50", "6"].
			string[] strTubaRadiusOffset = (value ?? string.Empty).Split(',');

			// The form only grows to the cell width and never shrinks below its designed width.
			if (cellBounds.Width > this.Width)
			{
				this.Width = cellBounds.Width;
			}

			this.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, this.Size);

			if (string.IsNullOrEmpty(value))
			{
				this.textBoxTubaRadiusOffset.Text = string.Empty;
				this.textBoxTubaThickness.Text = string.Empty;
			}
			else
			{
				// The first part is always the radius offset.
				this.textBoxTubaRadiusOffset.Text = strTubaRadiusOffset[0];
				// A non-empty value without a comma, for example "50", gives one element and
				// leaves the thickness empty.
				this.textBoxTubaThickness.Text = strTubaRadiusOffset.Length > 1 ? strTubaRadiusOffset[1] : string.Empty;
			}
		}

		#endregion

		#region IMoveFocusByEnterKeyメンバ

		/// <summary>
		/// Return キーでフォーカスを移動させるコントロールの一覧を返します。
		/// </summary>
		/// <param name="list">Return キーでフォーカスを移動させるコントロールの一覧</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Both boxes are added with group 0, so Enter moves focus between them as one group.
			list.Add(this.textBoxTubaRadiusOffset, 0);
			list.Add(this.textBoxTubaThickness, 0);
		}
		#endregion
		
		/// <summary>
		/// ドロップダウン上でキーが押された
		/// </summary>
		/// <param name="keyData">キー</param>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Enter closes without setting escape, so OnClosed still passes the text to the
			// callback.
			if (keyData == Keys.Enter)
			{
				this.Close();
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				// The flag must be set before Close, because OnClosed reads it to skip the
				// callback.
				this.escape = true;
				this.Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// ドロップダウンが表示された
		/// </summary>
		/// <param name="e">イベント</param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// FormManager registration lasts only while the form is shown. OnClosed removes it.
			FormManager.AddDropDown(this);
		}

		/// <summary>
		/// ドロップダウンが閉じられた
		/// </summary>
		/// <param name="e">イベント</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			FormManager.Remove(this);

			// The defaults, 50 for the offset and 6 for the thickness, are applied before the text
			// check below. A zero or negative entry therefore never stays as it is.
			if(this.TubaRadiusOffset <= 0)
			{
				this.TubaRadiusOffset = 50.0;
			}
			if(this.TubaThickness <= 0)
			{
				this.TubaThickness = 6.0;
			}

			// The closed flag limits the callback to one call, even if OnClosed runs again.
			if (this.closed == false)
			{
				this.closed = true;
				
				// The joined text uses the same comma format that SetCellData splits.
				if (this.escape == false && this.eventHandler != null && !string.IsNullOrEmpty(this.textBoxTubaRadiusOffset.Text) && !string.IsNullOrEmpty(this.textBoxTubaThickness.Text))
				{
					// 表示文字列を返す
					this.eventHandler(this.textBoxTubaRadiusOffset.Text + "," + this.textBoxTubaThickness.Text);
				}
			}
			
			// This event is raised on every close, including after Escape and when the callback is
			// skipped.
			raise_DropDownClosed(null, null);
		}
	}
}
