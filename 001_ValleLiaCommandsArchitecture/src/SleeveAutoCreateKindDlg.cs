/*
 * Shows a grid of combo boxes, one for each route kind and crossed structure, and keeps each
 * selection in Application.Parameters under a key built from the same route and structure names.
 * InitializeComponent builds the grid from RouteKinds and StructureKinds, fills each box with
 * GetKindNames and selects the stored index. Every later selection change is written back at once,
 * so nothing waits for a closing step. The public index properties read Parameters directly rather
 * than the combo boxes, so they return the last saved values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 自動スリーブ作成の種類設定ダイアログです。
	/// For each route kind (rows) and each structure it crosses (columns: beam, H beam, wall,
	/// floor, steel, other) the index of the sleeve kind SleeveAutoCreatePanel creates; the
	/// indexes persist in Application.Parameters, so each new dialog reads the last choice.
	/// The External check is forwarded through External_CheckedChanged.
	/// </summary>
	public class SleeveAutoCreateKindDlg : Form
	{
		/// <summary>
		/// Prefix of every key this dialog stores. A cell's key is this prefix followed by a name
		/// such as "PipeWithBeamSleeveKindIndex".
		/// </summary>
		private const string PARAM = "CmdPanel.Architecture.SleeveAutoCreateKindDlg.";
		/// <summary>
		/// No route and structure pair produces this key, because every cell key ends in
		/// "SleeveKindIndex".
		/// </summary>
		private const string PARAM_EXTERNAL = PARAM + "External";

		/// <summary>
		/// Row order of the grid, top to bottom. Each name must match the prefixes used by
		/// GetKindNames and the properties below, or its cells get no kinds.
		/// </summary>
		private static readonly string[] RouteKinds = { "Pipe", "RectDuct", "SpiralDuct", "CircleDuct", "ElRack", "ElLaceway", "ElDuct", "ElBusduct", "ElPipe", "ElCablePipe" };
		/// <summary>
		/// Column order of the grid, left to right, after the route label column.
		/// </summary>
		private static readonly string[] StructureKinds = { "Beam", "HBeam", "Wall", "Floor", "Steel", "Other" };

		private TableLayoutPanel table;
		private System.Windows.Forms.CheckBox checkBoxExternal;

		/// <summary>
		/// Raised after the new External state has been saved, so a handler that reads Parameters
		/// sees the new value.
		/// </summary>
		public event EventHandler External_CheckedChanged;

		/// <summary>
		/// All cell values are read from Parameters during construction, so a dialog created after
		/// a change elsewhere shows the newer values.
		/// </summary>
		public SleeveAutoCreateKindDlg()
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// Each property reads the key that InitializeComponent composes for the same route and
		/// structure. Renaming an entry in RouteKinds or StructureKinds separates the grid cell
		/// from its property, which then returns only the default 0.
		/// </summary>
		public int PipeWithBeamSleeveKindIndex { get { return GetIndex("PipeWithBeamSleeveKindIndex"); } }
		public int PipeWithHBeamSleeveKindIndex { get { return GetIndex("PipeWithHBeamSleeveKindIndex"); } }
		public int PipeWithWallSleeveKindIndex { get { return GetIndex("PipeWithWallSleeveKindIndex"); } }
		public int PipeWithFloorSleeveKindIndex { get { return GetIndex("PipeWithFloorSleeveKindIndex"); } }
		public int PipeWithSteelSleeveKindIndex { get { return GetIndex("PipeWithSteelSleeveKindIndex"); } }
		public int PipeWithOtherSleeveKindIndex { get { return GetIndex("PipeWithOtherSleeveKindIndex"); } }
		public int RectDuctWithBeamSleeveKindIndex { get { return GetIndex("RectDuctWithBeamSleeveKindIndex"); } }
		public int RectDuctWithHBeamSleeveKindIndex { get { return GetIndex("RectDuctWithHBeamSleeveKindIndex"); } }
		public int RectDuctWithWallSleeveKindIndex { get { return GetIndex("RectDuctWithWallSleeveKindIndex"); } }
		public int RectDuctWithFloorSleeveKindIndex { get { return GetIndex("RectDuctWithFloorSleeveKindIndex"); } }
		public int RectDuctWithSteelSleeveKindIndex { get { return GetIndex("RectDuctWithSteelSleeveKindIndex"); } }
		public int RectDuctWithOtherSleeveKindIndex { get { return GetIndex("RectDuctWithOtherSleeveKindIndex"); } }
		public int SpiralDuctWithBeamSleeveKindIndex { get { return GetIndex("SpiralDuctWithBeamSleeveKindIndex"); } }
		public int SpiralDuctWithHBeamSleeveKindIndex { get { return GetIndex("SpiralDuctWithHBeamSleeveKindIndex"); } }
		public int SpiralDuctWithWallSleeveKindIndex { get { return GetIndex("SpiralDuctWithWallSleeveKindIndex"); } }
		public int SpiralDuctWithFloorSleeveKindIndex { get { return GetIndex("SpiralDuctWithFloorSleeveKindIndex"); } }
		public int SpiralDuctWithSteelSleeveKindIndex { get { return GetIndex("SpiralDuctWithSteelSleeveKindIndex"); } }
		public int SpiralDuctWithOtherSleeveKindIndex { get { return GetIndex("SpiralDuctWithOtherSleeveKindIndex"); } }
		public int CircleDuctWithBeamSleeveKindIndex { get { return GetIndex("CircleDuctWithBeamSleeveKindIndex"); } }
		public int CircleDuctWithHBeamSleeveKindIndex { get { return GetIndex("CircleDuctWithHBeamSleeveKindIndex"); } }
		public int CircleDuctWithWallSleeveKindIndex { get { return GetIndex("CircleDuctWithWallSleeveKindIndex"); } }
		public int CircleDuctWithFloorSleeveKindIndex { get { return GetIndex("CircleDuctWithFloorSleeveKindIndex"); } }
		public int CircleDuctWithSteelSleeveKindIndex { get { return GetIndex("CircleDuctWithSteelSleeveKindIndex"); } }
		public int CircleDuctWithOtherSleeveKindIndex { get { return GetIndex("CircleDuctWithOtherSleeveKindIndex"); } }
		public int ElRackWithBeamSleeveKindIndex { get { return GetIndex("ElRackWithBeamSleeveKindIndex"); } }
		public int ElRackWithHBeamSleeveKindIndex { get { return GetIndex("ElRackWithHBeamSleeveKindIndex"); } }
		public int ElRackWithWallSleeveKindIndex { get { return GetIndex("ElRackWithWallSleeveKindIndex"); } }
		public int ElRackWithFloorSleeveKindIndex { get { return GetIndex("ElRackWithFloorSleeveKindIndex"); } }
		public int ElRackWithSteelSleeveKindIndex { get { return GetIndex("ElRackWithSteelSleeveKindIndex"); } }
		public int ElRackWithOtherSleeveKindIndex { get { return GetIndex("ElRackWithOtherSleeveKindIndex"); } }
		public int ElLacewayWithBeamSleeveKindIndex { get { return GetIndex("ElLacewayWithBeamSleeveKindIndex"); } }
		public int ElLacewayWithHBeamSleeveKindIndex { get { return GetIndex("ElLacewayWithHBeamSleeveKindIndex"); } }
		public int ElLacewayWithWallSleeveKindIndex { get { return GetIndex("ElLacewayWithWallSleeveKindIndex"); } }
		public int ElLacewayWithFloorSleeveKindIndex { get { return GetIndex("ElLacewayWithFloorSleeveKindIndex"); } }
		public int ElLacewayWithSteelSleeveKindIndex { get { return GetIndex("ElLacewayWithSteelSleeveKindIndex"); } }
		public int ElLacewayWithOtherSleeveKindIndex { get { return GetIndex("ElLacewayWithOtherSleeveKindIndex"); } }
		public int ElDuctWithBeamSleeveKindIndex { get { return GetIndex("ElDuctWithBeamSleeveKindIndex"); } }
		public int ElDuctWithHBeamSleeveKindIndex { get { return GetIndex("ElDuctWithHBeamSleeveKindIndex"); } }
		public int ElDuctWithWallSleeveKindIndex { get { return GetIndex("ElDuctWithWallSleeveKindIndex"); } }
		public int ElDuctWithFloorSleeveKindIndex { get { return GetIndex("ElDuctWithFloorSleeveKindIndex"); } }
		public int ElDuctWithSteelSleeveKindIndex { get { return GetIndex("ElDuctWithSteelSleeveKindIndex"); } }
		public int ElDuctWithOtherSleeveKindIndex { get { return GetIndex("ElDuctWithOtherSleeveKindIndex"); } }
		public int ElBusductWithBeamSleeveKindIndex { get { return GetIndex("ElBusductWithBeamSleeveKindIndex"); } }
		public int ElBusductWithHBeamSleeveKindIndex { get { return GetIndex("ElBusductWithHBeamSleeveKindIndex"); } }
		public int ElBusductWithWallSleeveKindIndex { get { return GetIndex("ElBusductWithWallSleeveKindIndex"); } }
		public int ElBusductWithFloorSleeveKindIndex { get { return GetIndex("ElBusductWithFloorSleeveKindIndex"); } }
		public int ElBusductWithSteelSleeveKindIndex { get { return GetIndex("ElBusductWithSteelSleeveKindIndex"); } }
		public int ElBusductWithOtherSleeveKindIndex { get { return GetIndex("ElBusductWithOtherSleeveKindIndex"); } }
		public int ElPipeWithBeamSleeveKindIndex { get { return GetIndex("ElPipeWithBeamSleeveKindIndex"); } }
		public int ElPipeWithHBeamSleeveKindIndex { get { return GetIndex("ElPipeWithHBeamSleeveKindIndex"); } }
		public int ElPipeWithWallSleeveKindIndex { get { return GetIndex("ElPipeWithWallSleeveKindIndex"); } }
		public int ElPipeWithFloorSleeveKindIndex { get { return GetIndex("ElPipeWithFloorSleeveKindIndex"); } }
		public int ElPipeWithSteelSleeveKindIndex { get { return GetIndex("ElPipeWithSteelSleeveKindIndex"); } }
		public int ElPipeWithOtherSleeveKindIndex { get { return GetIndex("ElPipeWithOtherSleeveKindIndex"); } }
		public int ElCablePipeWithBeamSleeveKindIndex { get { return GetIndex("ElCablePipeWithBeamSleeveKindIndex"); } }
		public int ElCablePipeWithHBeamSleeveKindIndex { get { return GetIndex("ElCablePipeWithHBeamSleeveKindIndex"); } }
		public int ElCablePipeWithWallSleeveKindIndex { get { return GetIndex("ElCablePipeWithWallSleeveKindIndex"); } }
		public int ElCablePipeWithFloorSleeveKindIndex { get { return GetIndex("ElCablePipeWithFloorSleeveKindIndex"); } }
		public int ElCablePipeWithSteelSleeveKindIndex { get { return GetIndex("ElCablePipeWithSteelSleeveKindIndex"); } }
		public int ElCablePipeWithOtherSleeveKindIndex { get { return GetIndex("ElCablePipeWithOtherSleeveKindIndex"); } }

		/// <summary>
		/// A key that was never set gives 0, the first kind. The value is not checked against the
		/// number of kinds in its cell.
		/// </summary>
		private static int GetIndex(string name)
		{
			return Parameters.GetInt32(PARAM + name, 0);
		}

		/// <summary>The sleeve kinds offered for one route kind and structure, in index order.</summary>
		private static string[] GetKindNames(string route, string structure)
		{
			// The combined name is the same string used for the Parameters key, so one spelling
			// ties together the grid cell, the stored value and the property.
			switch (route + "With" + structure + "SleeveKindIndex")
			{
			// Round routes crossing a beam, wall or floor get four kinds, so their indexes run
			// from 0 to 3.
			case "PipeWithBeamSleeveKindIndex":
			case "PipeWithWallSleeveKindIndex":
			case "PipeWithFloorSleeveKindIndex":
			case "SpiralDuctWithBeamSleeveKindIndex":
			case "SpiralDuctWithWallSleeveKindIndex":
			case "SpiralDuctWithFloorSleeveKindIndex":
			case "CircleDuctWithBeamSleeveKindIndex":
			case "CircleDuctWithWallSleeveKindIndex":
			case "CircleDuctWithFloorSleeveKindIndex":
			case "ElPipeWithBeamSleeveKindIndex":
			case "ElPipeWithWallSleeveKindIndex":
			case "ElPipeWithFloorSleeveKindIndex":
			case "ElCablePipeWithBeamSleeveKindIndex":
			case "ElCablePipeWithWallSleeveKindIndex":
			case "ElCablePipeWithFloorSleeveKindIndex":
				return new string[] { "Square", "Circle", "Rect", "Slot" };
			// Round routes crossing an H beam, steel or other add Octagon as index 4. A stored 4
			// is selected in these cells but not in the four-kind cells above.
			case "PipeWithHBeamSleeveKindIndex":
			case "PipeWithSteelSleeveKindIndex":
			case "PipeWithOtherSleeveKindIndex":
			case "SpiralDuctWithHBeamSleeveKindIndex":
			case "SpiralDuctWithSteelSleeveKindIndex":
			case "SpiralDuctWithOtherSleeveKindIndex":
			case "CircleDuctWithHBeamSleeveKindIndex":
			case "CircleDuctWithSteelSleeveKindIndex":
			case "CircleDuctWithOtherSleeveKindIndex":
			case "ElPipeWithHBeamSleeveKindIndex":
			case "ElPipeWithSteelSleeveKindIndex":
			case "ElPipeWithOtherSleeveKindIndex":
			case "ElCablePipeWithHBeamSleeveKindIndex":
			case "ElCablePipeWithSteelSleeveKindIndex":
			case "ElCablePipeWithOtherSleeveKindIndex":
				return new string[] { "Square", "Circle", "Rect", "Slot", "Octagon" };
			// Rectangular routes offer only Square, so their boxes are disabled with a single
			// item.
			case "RectDuctWithBeamSleeveKindIndex":
			case "RectDuctWithHBeamSleeveKindIndex":
			case "RectDuctWithWallSleeveKindIndex":
			case "RectDuctWithFloorSleeveKindIndex":
			case "RectDuctWithSteelSleeveKindIndex":
			case "RectDuctWithOtherSleeveKindIndex":
			case "ElRackWithBeamSleeveKindIndex":
			case "ElRackWithHBeamSleeveKindIndex":
			case "ElRackWithWallSleeveKindIndex":
			case "ElRackWithFloorSleeveKindIndex":
			case "ElRackWithSteelSleeveKindIndex":
			case "ElRackWithOtherSleeveKindIndex":
			case "ElLacewayWithBeamSleeveKindIndex":
			case "ElLacewayWithHBeamSleeveKindIndex":
			case "ElLacewayWithWallSleeveKindIndex":
			case "ElLacewayWithFloorSleeveKindIndex":
			case "ElLacewayWithSteelSleeveKindIndex":
			case "ElLacewayWithOtherSleeveKindIndex":
			case "ElDuctWithBeamSleeveKindIndex":
			case "ElDuctWithHBeamSleeveKindIndex":
			case "ElDuctWithWallSleeveKindIndex":
			case "ElDuctWithFloorSleeveKindIndex":
			case "ElDuctWithSteelSleeveKindIndex":
			case "ElDuctWithOtherSleeveKindIndex":
			case "ElBusductWithBeamSleeveKindIndex":
			case "ElBusductWithHBeamSleeveKindIndex":
			case "ElBusductWithWallSleeveKindIndex":
			case "ElBusductWithFloorSleeveKindIndex":
			case "ElBusductWithSteelSleeveKindIndex":
			case "ElBusductWithOtherSleeveKindIndex":
				return new string[] { "Square" };
			}
			// Any other pair gets an empty box, which InitializeComponent leaves unselected and
			// disabled.
			return new string[0];
		}

		/// <summary>
		/// Lays out a table of 7 columns by 11 rows. Row 0 holds the structure headers and column 0
		/// the route labels, so the cell for route r and structure c sits at (c+1, r+1). The stored
		/// index is applied only when it is below the item count; for example, a stored 4 in a
		/// four-kind cell leaves the box unselected. The change handler is attached after that
		/// selection, so opening the dialog writes nothing. name and comboBox are declared inside
		/// the loop, so each handler saves its own cell.
		/// </summary>
		private void InitializeComponent()
		{
			this.table = new TableLayoutPanel();
			this.checkBoxExternal = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			this.table.ColumnCount = StructureKinds.Length + 1;
			this.table.RowCount = RouteKinds.Length + 1;
			this.table.AutoSize = true;
			this.table.Location = new System.Drawing.Point(3, 3);
			this.table.Name = "table";
			for (int c = 0; c < StructureKinds.Length; c++)
			{
				this.table.Controls.Add(new System.Windows.Forms.Label { Text = StructureKinds[c], AutoSize = true }, c + 1, 0);
			}
			for (int r = 0; r < RouteKinds.Length; r++)
			{
				this.table.Controls.Add(new System.Windows.Forms.Label { Text = RouteKinds[r], AutoSize = true }, 0, r + 1);
				for (int c = 0; c < StructureKinds.Length; c++)
				{
					string name = RouteKinds[r] + "With" + StructureKinds[c] + "SleeveKindIndex";
					ComboBox comboBox = new ComboBox();
					comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
					comboBox.Width = 70;
					comboBox.Items.AddRange(GetKindNames(RouteKinds[r], StructureKinds[c]));
					int index = GetIndex(name);
					if (index < comboBox.Items.Count)
						comboBox.SelectedIndex = index;
					comboBox.Enabled = comboBox.Items.Count > 1;
					comboBox.SelectedIndexChanged += delegate
					{
						Parameters.SetValue(PARAM + name, comboBox.SelectedIndex);
					};
					this.table.Controls.Add(comboBox, c + 1, r + 1);
				}
			}
			this.checkBoxExternal.AutoSize = true;
			this.checkBoxExternal.Dock = DockStyle.Bottom;
			this.checkBoxExternal.Name = "checkBoxExternal";
			this.checkBoxExternal.Text = "External";
			this.checkBoxExternal.Checked = Parameters.GetBoolean(PARAM_EXTERNAL, false);
			this.checkBoxExternal.CheckedChanged += new EventHandler(this.CheckBoxExternal_CheckedChanged);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Controls.Add(this.table);
			this.Controls.Add(this.checkBoxExternal);
			this.Name = "SleeveAutoCreateKindDlg";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Runs only on later changes, because the initial Checked value is set before this handler
		/// is attached.
		/// </summary>
		private void CheckBoxExternal_CheckedChanged(object sender, EventArgs e)
		{
			Parameters.SetValue(PARAM_EXTERNAL, this.checkBoxExternal.Checked);
			// With no subscriber nothing is forwarded, but the value has still been saved.
			if (External_CheckedChanged != null)
				External_CheckedChanged(this, e);
		}
	}
}
