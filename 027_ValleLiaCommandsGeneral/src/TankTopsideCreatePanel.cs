/*
 * Holds the inputs for a tank topside figure. Three drop-down lists pick the groove, edge and
 * slope kinds, and six number boxes hold the widths, radius and slope ratio, stacked one per
 * 24-pixel row. A list change enables the radius box only when an edge is chosen and raises
 * RadioChanged; leaving a number box raises ParamChanged. AcquireParameters and UpdateParameters
 * move every value to and from Parameters, with the slope pair under the shared Tank key, and
 * CheckParameters reports bad sizes into a message list.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// The tank topside figure's panel (the figure 3D dialog names it "TankTopsideCreatePanel"):
	/// width, right and left widths, radius, slope, and the groove, edge and slope kinds by index
	/// (Figure3DCreate.CreateTankTopside maps each index to TankTopside's flags). Laid out like
	/// TankSideCreatePanel, its items written here since the panel has no resources.
	/// </summary>
	public class TankTopsideCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		/// <summary>
		/// RadioChanged follows a list choice, and ParamChanged follows a number box losing focus.
		/// </summary>
		public virtual event EventHandler RadioChanged;
		public virtual event EventHandler ParamChanged;

		/// <summary>
		/// Backs ArrBasePosition; no control shows it, and it only round-trips through Parameters.
		/// </summary>
		private int arrBasePosition;

		private ValleLia.Forms.Controls.ValueBox grooveTypeValueBox;
		private ValleLia.Forms.Controls.ValueBox edgeTypeValueBox;
		private ValleLia.Forms.Controls.ValueBox slopeTypeValueBox;
		private ValleLia.Forms.Controls.ValueBox textBoxWidth;
		private ValleLia.Forms.Controls.ValueBox textBoxRightWidth;
		private ValleLia.Forms.Controls.ValueBox textBoxLeftWidth;
		private ValleLia.Forms.Controls.ValueBox textBoxRadius;
		private ValleLia.Forms.Controls.ValueBox textBoxSlopeDen;
		private ValleLia.Forms.Controls.ValueBox textBoxSlopeNum;

		#region "プロパティ値"
		/// <summary>
		/// Always reports 0 and ignores writes, as the other tank panels do.
		/// </summary>
		public virtual int ProcessType
		{
			get { return 0; }
			set { }
		}
		public virtual int ArrBasePosition
		{
			get { return arrBasePosition; }
			set { arrBasePosition = value; }
		}
		/// <summary>0 none, 1 triangle, 2 half cut.</summary>
		public int GrooveType
		{
			// The list index is the value, so the item order in the constructor fixes what each
			// number means.
			get { return this.grooveTypeValueBox.SelectedIndex; }
			set { this.grooveTypeValueBox.SelectedIndex = value; }
		}
		/// <summary>0 no edge, 1 to 8 the edge kinds.</summary>
		public int EdgeType
		{
			get { return this.edgeTypeValueBox.SelectedIndex; }
			set { this.edgeTypeValueBox.SelectedIndex = value; }
		}
		/// <summary>0 flat, 1 sloped.</summary>
		public int SlopeType
		{
			get { return this.slopeTypeValueBox.SelectedIndex; }
			set { this.slopeTypeValueBox.SelectedIndex = value; }
		}
		public double Width
		{
			get { return this.textBoxWidth.ValueDouble; }
			set { this.textBoxWidth.ValueDouble = value; }
		}
		public double RightWidth
		{
			get { return this.textBoxRightWidth.ValueDouble; }
			set { this.textBoxRightWidth.ValueDouble = value; }
		}
		public double LeftWidth
		{
			get { return this.textBoxLeftWidth.ValueDouble; }
			set { this.textBoxLeftWidth.ValueDouble = value; }
		}
		public double Radius
		{
			get { return this.textBoxRadius.ValueDouble; }
			set { this.textBoxRadius.ValueDouble = value; }
		}
		public int SlopeDen
		{
			// SlopeDen and SlopeNum use integer boxes; the other sizes are doubles.
			get { return this.textBoxSlopeDen.ValueInteger; }
			set { this.textBoxSlopeDen.ValueInteger = value; }
		}
		public int SlopeNum
		{
			get { return this.textBoxSlopeNum.ValueInteger; }
			set { this.textBoxSlopeNum.ValueInteger = value; }
		}
		#endregion

		public TankTopsideCreatePanel()
		{
			// Rows 0 to 2 are the lists and rows 3 to 8 the number boxes; each row sits at y = 4 +
			// row*24, so row 8 starts at 196 and ends at 216.
			this.grooveTypeValueBox = NewList(new object[] { "溝なし", "三角溝", "半割溝" }, 0);
			this.edgeTypeValueBox = NewList(new object[] { "縁なし", "縁1", "縁2", "縁3", "縁4", "縁5", "縁6", "縁7", "縁8" }, 1);
			this.slopeTypeValueBox = NewList(new object[] { "勾配なし", "勾配あり" }, 2);
			this.textBoxWidth = NewValue(ValleLia.Forms.Controls.ValueType.Double, 3);
			this.textBoxRightWidth = NewValue(ValleLia.Forms.Controls.ValueType.Double, 4);
			this.textBoxLeftWidth = NewValue(ValleLia.Forms.Controls.ValueType.Double, 5);
			this.textBoxRadius = NewValue(ValleLia.Forms.Controls.ValueType.Double, 6);
			this.textBoxSlopeDen = NewValue(ValleLia.Forms.Controls.ValueType.Integer, 7);
			this.textBoxSlopeNum = NewValue(ValleLia.Forms.Controls.ValueType.Integer, 8);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "TankTopsideCreatePanel";
			// Nine rows give 9*24 + 4 = 220 pixels, four below the last box.
			this.Size = new System.Drawing.Size(180, 9 * 24 + 4);
			// Starts disabled because the edge list starts at index 0, no edge; after that the
			// list handler keeps it in step.
			this.textBoxRadius.Enabled = false;
		}

		/// <summary>
		/// Adds a drop-down list at the given row, starting on its first item, and wires it to the
		/// shared selection handler.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox NewList(object[] items, int row)
		{
			var box = new ValleLia.Forms.Controls.ValueBox();
			box.Items.AddRange(items);
			box.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// Set before the handler is attached, so this first selection raises no RadioChanged.
			box.SelectedIndex = 0;
			box.Location = new System.Drawing.Point(4, 4 + row * 24);
			box.Size = new System.Drawing.Size(170, 20);
			box.SelectedIndexChanged += this.ValueBox_SelectedChanged;
			this.Controls.Add(box);
			return box;
		}

		/// <summary>
		/// Adds a number box of the given type at the given row; only leaving the box reports a
		/// change.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox NewValue(ValleLia.Forms.Controls.ValueType type, int row)
		{
			var box = new ValleLia.Forms.Controls.ValueBox();
			box.ValueType = type;
			box.Location = new System.Drawing.Point(4, 4 + row * 24);
			box.Size = new System.Drawing.Size(170, 20);
			box.Leave += this.ValueBox_Leave;
			this.Controls.Add(box);
			return box;
		}

		#region パラメータ読み込み処理
		public virtual void AcquireParameters()
		{
			ArrBasePosition = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankTopside.ArrBasePosition", 0);
			// Groove defaults to index 1, triangle. Setting a list here raises RadioChanged when
			// the index changes, and for EdgeType it also updates the radius box.
			GrooveType = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankTopside.GrooveType", 1);
			EdgeType = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankTopside.EdgeType", 0);
			SlopeType = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankTopside.SlopeType", 0);
			Width = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankTopside.Width", 2000);
			RightWidth = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankTopside.RightWidth", 250);
			LeftWidth = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankTopside.LeftWidth", 250);
			Radius = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankTopside.Radius", 100);
			// Shared with the other tank panels, as they store the slope under "Tank.".
			SlopeDen = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.Tank.SlopeDen", 2000);
			SlopeNum = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.Tank.SlopeNum", 30);
		}

		public virtual void UpdateParameters()
		{
			// Writes the same keys that AcquireParameters reads, so a value saved here becomes the
			// next run's starting value.
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankTopside.ArrBasePosition", ArrBasePosition);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankTopside.GrooveType", GrooveType);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankTopside.EdgeType", EdgeType);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankTopside.SlopeType", SlopeType);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankTopside.Width", Width);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankTopside.RightWidth", RightWidth);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankTopside.LeftWidth", LeftWidth);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankTopside.Radius", Radius);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.Tank.SlopeDen", SlopeDen);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.Tank.SlopeNum", SlopeNum);
		}

		/// <summary>
		/// Sizes as the tank side panel checks them: every failing check adds its message.
		/// </summary>
		public virtual bool CheckParameters(StringCollection errs)
		{
			// errs may be null; the result is returned either way.
			bool isValid = true;
			// Width must reach 0.01: 0 or 0.005 fails, while 0.01 passes.
			if (Width < 0.01)
			{
				isValid = false;
				errs?.Add("幅に0以下の数値は指定できません");
			}
			// Side widths and radius fail only when negative, so 0 passes for them.
			if (RightWidth < 0 || LeftWidth < 0)
			{
				isValid = false;
				errs?.Add("横に0以下の数値は指定できません");
			}
			if (Radius < 0)
			{
				isValid = false;
				errs?.Add("直径、もしくは半径に0以下の数値は指定できません");
			}
			return isValid;
		}
		#endregion

		public virtual void MoveFocusByEnterKey(Forms.MoveFocusByEnterKeyGroupList list)
		{
			// Only the number boxes are registered, in the order they are stacked; the lists are
			// left out.
			list.Add(this.textBoxWidth, 0);
			list.Add(this.textBoxRightWidth, 0);
			list.Add(this.textBoxLeftWidth, 0);
			list.Add(this.textBoxRadius, 0);
			list.Add(this.textBoxSlopeDen, 0);
			list.Add(this.textBoxSlopeNum, 0);
		}

		/// <summary>
		/// A choice changes the figure at once; the radius counts only where there is an edge.
		/// </summary>
		private void ValueBox_SelectedChanged(object sender, EventArgs e)
		{
			// Every list's change lands here, so the radius box is checked again even when only
			// the groove or slope changed.
			this.textBoxRadius.Enabled = this.edgeTypeValueBox.SelectedIndex > 0;
			this.RadioChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Leaving a size box passes the box itself, as the other tank panels do.
		/// </summary>
		private void ValueBox_Leave(object sender, EventArgs e)
		{
			this.ParamChanged?.Invoke(sender, e);
		}
	}
}
