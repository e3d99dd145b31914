/*
 * Edits the background gradation: a CG colour, a shade from 0 to 255 and one of eight directions.
 * The properties map between the controls and the caller's values. Shade clamps into the control's
 * range. Type turns the combo index into a ShadingGradationTypes value, which relies on TypeNames
 * being listed in the enum's order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Shading
{
	/// <summary>
	/// 背景のグラデーション設定パネル: the colour, the depth of shade and the direction of the
	/// gradation behind the CG.
	/// </summary>
	public class ViewSettingGradationPanel : UserControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		private Label labelColor;
		private Label labelShade;
		private Label labelType;
		private ValleLia.Forms.Controls.CGColorComboBox cgColorComboBoxColor;
		private NumericUpDown numericUpDownShade;
		private System.Windows.Forms.ComboBox comboBoxType;

		/// <summary>The directions in the order of ShadingGradationTypes.</summary>
		private static readonly string[] TypeNames =
		{
			"上 → 下", "右上 → 左下", "右 → 左", "右下 → 左上",
			"下 → 上", "左下 → 右上", "左 → 右", "左上 → 右下",
		};

		public ViewSettingGradationPanel()
		{
			this.labelColor = new Label { Text = "色", Location = new Point(8, 10), AutoSize = true };
			this.cgColorComboBoxColor = new ValleLia.Forms.Controls.CGColorComboBox { Location = new Point(80, 6), ByLayer = false };
			this.labelShade = new Label { Text = "濃淡", Location = new Point(8, 38), AutoSize = true };
			this.numericUpDownShade = new NumericUpDown { Location = new Point(80, 34), Width = 120, Minimum = 0, Maximum = 255 };
			this.labelType = new Label { Text = "方向", Location = new Point(8, 66), AutoSize = true };
			this.comboBoxType = new System.Windows.Forms.ComboBox { Location = new Point(80, 62), Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
			this.comboBoxType.Items.AddRange(TypeNames);
			// The panel starts on BottomToTop, using the enum value as its index in TypeNames.
			this.comboBoxType.SelectedIndex = (int)ShadingGradationTypes.BottomToTop;
			this.Controls.AddRange(new Control[] { this.labelColor, this.cgColorComboBoxColor, this.labelShade, this.numericUpDownShade, this.labelType, this.comboBoxType });
			this.Size = new Size(220, 92);
			this.Name = "ViewSettingGradationPanel";
			Application.DpiHelper.SetupDefaultFont(this);
		}

		public int Color
		{
			get { return (int)this.cgColorComboBoxColor.CGColor; }
			// The int is cast to and from the combo box's uint, so the colour bits pass through
			// unchanged.
			set { this.cgColorComboBoxColor.CGColor = (uint)value; }
		}

		public int Shade
		{
			get { return (int)this.numericUpDownShade.Value; }
			// Clamping keeps NumericUpDown from throwing on out-of-range values: 300 becomes 255
			// and -5 becomes 0.
			set { this.numericUpDownShade.Value = System.Math.Max(this.numericUpDownShade.Minimum, System.Math.Min(this.numericUpDownShade.Maximum, value)); }
		}

		public ShadingGradationTypes Type
		{
			// With no selection (-1) the getter reports index 0. The setter uses the enum value as
			// the index, so the value must lie in 0 to 7.
			get { return (ShadingGradationTypes)System.Math.Max(0, this.comboBoxType.SelectedIndex); }
			set { this.comboBoxType.SelectedIndex = (int)value; }
		}

		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
		}
	}
}
