/*
 * Holds the inputs for creating an opening on one row: a combo picks how the opening is drawn, and
 * two number boxes hold its width and height. The boxes are enabled only for the size-at-a-point
 * type. A combo change re-runs the enabling and then raises RadioChanged. AcquireParameters and
 * UpdateParameters move the type, anchor position and sizes to and from Parameters, and Enter
 * moves focus from the width box to the height box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Alignment = ValleLia.Drawing.Text.Alignment;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 開口作成のパネルです。
	/// OpeningEdit reads the drawing type (0: two points, 1: size at a point), the width and height of
	/// the opening and its anchor position; OpeningCreateContextPanel edits them. The values persist in
	/// Parameters under "CmdPanel.General.OpeningCreatePanel.".
	/// </summary>
	public class OpeningCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{
		private const string ParameterPrefix = "CmdPanel.General.OpeningCreatePanel.";

		/// <summary>作図タイプが変わったときに発生するイベントです</summary>
		public event EventHandler RadioChanged;

		private FlatComboBox radioTypeComboBox;
		private ValueBox textBoxWidth;
		private ValueBox textBoxHeight;

		public OpeningCreatePanel()
		{
			SuspendLayout();
			radioTypeComboBox = new FlatComboBox();
			radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
			radioTypeComboBox.FlatStyle = false;
			// One image per drawing type, so Selected runs from 0 to 1.
			radioTypeComboBox.ItemImageKeyArray = new string[] { "RectangleTwoPoints", "CubeCenter" };
			radioTypeComboBox.ItemWidth = 60;
			radioTypeComboBox.Location = new Point(3, 3);
			radioTypeComboBox.Size = new Size(60, 22);
			radioTypeComboBox.Name = "radioTypeComboBox";
			// Type 0 comes first, so the constructor's final SetControlEnabled leaves the size
			// boxes disabled.
			radioTypeComboBox.Selected = 0;
			radioTypeComboBox.ShowImage = true;
			radioTypeComboBox.SelectedChanged += new EventHandler(RadioTypeComboBox_SelectedChanged);
			textBoxWidth = NewValueBox("textBoxWidth", 66);
			// Boxes at x 66 and 139, each 70 wide: the combo spans 3 to 63, width 66 to 136 and
			// height 139 to 209, all inside the 212-pixel panel.
			textBoxHeight = NewValueBox("textBoxHeight", 139);
			Controls.Add(radioTypeComboBox);
			Controls.Add(textBoxWidth);
			Controls.Add(textBoxHeight);
			AutoScaleMode = AutoScaleMode.Dpi;
			Size = new Size(212, 28);
			Name = "OpeningCreatePanel";
			ResumeLayout(false);
			DpiHelper.SetupDefaultFont(this);
			Text = "作图方法";
			SetControlEnabled();
		}

		/// <summary>
		/// Builds a double-valued size box at the given x on the single row; the caller adds it to
		/// Controls.
		/// </summary>
		private static ValueBox NewValueBox(string name, int x)
		{
			ValueBox box = new ValueBox();
			box.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			box.Location = new Point(x, 3);
			box.Size = new Size(70, 22);
			box.Name = name;
			return box;
		}

		/// <summary>作図タイプを取得、設定します (a change raises RadioChanged)</summary>
		public int RadioType
		{
			get { return radioTypeComboBox.Selected; }
			set { radioTypeComboBox.Selected = value; }
		}

		/// <summary>位置を取得、設定します</summary>
		public Alignment Position { get; set; } = Alignment.LeftBottom;

		/// <summary>高さを取得、設定します</summary>
		public new double Height
		{
			// This property hides Control.Height with the opening height, so code that holds the
			// panel as a Control still gets the pixel height.
			get { return textBoxHeight.ValueDouble; }
			set { textBoxHeight.ValueDouble = value; }
		}

		/// <summary>幅を取得、設定します</summary>
		public new double Width
		{
			// Hides Control.Width in the same way as Height does.
			get { return textBoxWidth.ValueDouble; }
			set { textBoxWidth.ValueDouble = value; }
		}

		/// <summary>パラメータを読み込む</summary>
		public virtual void AcquireParameters()
		{
			RadioType = Parameters.GetInt32(ParameterPrefix + "RadioType", 0);
			// Position has no control on this panel; it only round-trips through Parameters as its
			// integer value.
			Position = (Alignment)Parameters.GetInt32(ParameterPrefix + "Position", (int)Alignment.LeftBottom);
			Width = Parameters.GetDouble(ParameterPrefix + "Width", 1000.0);
			Height = Parameters.GetDouble(ParameterPrefix + "Height", 1000.0);
			// Run again so the boxes follow the loaded type without relying on the combo's change
			// event.
			SetControlEnabled();
		}

		/// <summary>パラメータを書き込む</summary>
		public virtual void UpdateParameters()
		{
			Parameters.set_Int32(ParameterPrefix + "RadioType", RadioType);
			Parameters.set_Int32(ParameterPrefix + "Position", (int)Position);
			Parameters.set_Double(ParameterPrefix + "Width", Width);
			Parameters.set_Double(ParameterPrefix + "Height", Height);
		}

		/// <summary>Enterキーによるフォーカス移動の対象を登録します</summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Only the size boxes take part; the type combo is left out.
			list.Add(textBoxWidth, 0);
			list.Add(textBoxHeight, 0);
		}

		/// <summary>The sizes are typed only when the opening is placed by size at a point (type 1).</summary>
		private void SetControlEnabled()
		{
			textBoxWidth.Enabled = textBoxHeight.Enabled = RadioType == 1;
		}

		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			SetControlEnabled();
			RadioChanged?.Invoke(this, e);
		}
	}
}
