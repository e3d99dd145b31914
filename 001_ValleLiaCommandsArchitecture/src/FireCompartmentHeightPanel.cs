/*
 * Holds the height range of a fire compartment as plain values, with no controls of its own: two
 * floor names, a height above each, and the draw-to-floor-height flag. The setters raise
 * HeightChanged or DrawingToFloorHeightCheckChanged only when a value really changes. Static
 * backups carry the last heights and flag of a create panel into the next panel; an edit panel
 * reads them but never writes them.
 */
using System;
using System.Windows.Forms;

using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 防火区画の高さ範囲: from FloorName1 + Height1 to FloorName2 + Height2, and whether the
	/// compartment is drawn up to the floor height (IsDrawingToFloorHeight). The Enable* calls
	/// record which values the current mode takes; the context panel shows them.
	/// </summary>
	public class FireCompartmentHeightPanel : UserControl
	{
		/// <summary>
		/// Shared by every instance for the life of the process, and written only by non-edit
		/// panels.
		/// </summary>
		private static double height1Backup = 0;
		private static double height2Backup = 0;
		private static bool isDrawingToFloorHeightBackup = false;

		private readonly bool isEdit;
		private FloorHeightSetting floorHeightSetting;
		private string floorName1;
		private string floorName2;
		private double height1;
		private double height2;
		private bool isDrawingToFloorHeight;

		public event EventHandler HeightChanged;
		public event EventHandler DrawingToFloorHeightCheckChanged;

		public FireCompartmentHeightPanel(bool isEdit)
		{
			Text = "Height";
			this.isEdit = isEdit;
			this.height1 = height1Backup;
			this.height2 = height2Backup;
			this.isDrawingToFloorHeight = isDrawingToFloorHeightBackup;
		}

		public bool FloorName1Enabled { get; private set; }
		public bool Height1Enabled { get; private set; }
		public bool FloorName2Enabled { get; private set; }
		public bool Height2Enabled { get; private set; }
		public bool DrawingToFloorHeightEnabled { get; private set; }
		public bool DrawingToFloorHeightVisible { get; private set; }

		/// <summary>
		/// The range starts on the current floor and ends on the floor above it (the current one
		/// when it is the top floor).
		/// </summary>
		public void Initialize(FloorHeightSetting floorHeightSetting, SettingsProvider settings)
		{
			this.floorHeightSetting = floorHeightSetting;
			// Without floors the floor names stay null.
			if (floorHeightSetting == null || floorHeightSetting.FloorCount == 0)
				return;
			string[] names = floorHeightSetting.GetNamesArray();
			string current = floorHeightSetting.CurrentFloorName;
			// For example, with floors 1F, 2F and 3F and 2F current, the range runs from 2F to 3F.
			// With 3F current, or a current name that is not in the list (index -1), both names
			// are the current floor.
			int index = Array.IndexOf(names, current);
			// The fields are written directly here, so Initialize raises no HeightChanged.
			floorName1 = current;
			floorName2 = index >= 0 && index + 1 < names.Length ? names[index + 1] : current;
		}

		public void VisibleDrawingToFloorHeight(bool visible)
		{
			DrawingToFloorHeightVisible = visible;
		}

		public void EnableDrawingToFloorHeight(bool enable)
		{
			DrawingToFloorHeightEnabled = enable;
		}

		public void EnableHeightValue(bool floorName1, bool height1, bool floorName2, bool height2)
		{
			// The values are only recorded; the panel itself enables nothing.
			FloorName1Enabled = floorName1;
			Height1Enabled = height1;
			FloorName2Enabled = floorName2;
			Height2Enabled = height2;
		}

		public string FloorName1
		{
			get { return floorName1; }
			set { if (floorName1 != value) { floorName1 = value; RaiseHeightChanged(); } }
		}

		public string FloorName2
		{
			get { return floorName2; }
			set { if (floorName2 != value) { floorName2 = value; RaiseHeightChanged(); } }
		}

		public double Height1
		{
			get { return height1; }
			// A create panel stores the new height for the next panel; an edit panel leaves the
			// backup alone.
			set { if (height1 != value) { height1 = value; if (!isEdit) height1Backup = value; RaiseHeightChanged(); } }
		}

		public double Height2
		{
			get { return height2; }
			set { if (height2 != value) { height2 = value; if (!isEdit) height2Backup = value; RaiseHeightChanged(); } }
		}

		public bool IsDrawingToFloorHeight
		{
			get { return isDrawingToFloorHeight; }
			set
			{
				if (isDrawingToFloorHeight == value)
					return;
				isDrawingToFloorHeight = value;
				if (!isEdit)
					isDrawingToFloorHeightBackup = value;
				if (DrawingToFloorHeightCheckChanged != null)
					DrawingToFloorHeightCheckChanged(this, EventArgs.Empty);
			}
		}

		private void RaiseHeightChanged()
		{
			if (HeightChanged != null)
				HeightChanged(this, EventArgs.Empty);
		}
	}
}
