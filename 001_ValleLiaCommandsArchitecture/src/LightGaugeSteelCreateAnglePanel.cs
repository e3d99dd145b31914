using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Tools;
using ComboBox = System.Windows.Forms.ComboBox;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// The placing panel of the light gauge steel command: how a member is placed (0 between two
	/// points, 1 at one point), the turn of its section about its axis (0, 90, 180, 270), the
	/// point of the section on the picked line (BaseAlignment, read by the command as a horizontal
	/// and a vertical part), and the height: the base floor and the height above it (the second
	/// height is the top of a member placed at one point), used when HeightEnable is on. The values
	/// are kept in the drawing's settings.
	/// </summary>
	public class LightGaugeSteelCreateAnglePanel : UserControl, ICommandChildPanel
	{
		private const string ParameterKey = "CmdPanel.Architecture.LightGaugeSteelCreateAnglePanel.";

		private readonly FloorHeightSetting floorHeightSetting;
		private readonly SettingsProvider settings;
		private readonly ComboBox comboBoxFloor = new ComboBox();
		private int radioType;
		private double angleAxis;
		private Alignment baseAlignment = Alignment.LeftBottom;
		private bool heightEnable;
		private double floorHeight;
		private double floorHeight2;
		private int lightGaugeSteelType = 1;
		private bool updating;

		/// <summary>The placing method (RadioType) changed.</summary>
		public event EventHandler RadioTypeChanged;
		/// <summary>The turn, the base point or the height changed.</summary>
		public event EventHandler PanelChanged;

		public LightGaugeSteelCreateAnglePanel(FloorHeightSetting floorHeightSetting, SettingsProvider settings)
		{
			this.floorHeightSetting = floorHeightSetting;
			this.settings = settings;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.comboBoxFloor.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxFloor.Width = 100;
			this.comboBoxFloor.SelectedIndexChanged += (s, e) => { if (!this.updating) OnPanelChanged(); };
			this.Controls.Add(this.comboBoxFloor);
			SetFloors();
		}

		/// <summary>0: the member runs between two picked points; 1: it is placed at one point.</summary>
		public int RadioType
		{
			get { return this.radioType; }
			set
			{
				this.radioType = value;
				this.RadioTypeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>The turn of the section about the member's axis, in degrees.</summary>
		public double AngleAxis
		{
			get { return this.angleAxis; }
			set { this.angleAxis = value; OnPanelChanged(); }
		}

		/// <summary>The point of the section that lies on the picked line.</summary>
		public Alignment BaseAlignment
		{
			get { return this.baseAlignment; }
			set { this.baseAlignment = value; OnPanelChanged(); }
		}

		/// <summary>
		/// The horizontal part of BaseAlignment: BottomLeft (the left side, no shift), BottomRight
		/// (the right side) or BottomCenter (the middle).
		/// </summary>
		public Alignment BaseAlignH
		{
			get
			{
				switch (this.baseAlignment)
				{
					case Alignment.LeftBottom:
					case Alignment.Left:
					case Alignment.LeftTop:
						return Alignment.LeftBottom;
					case Alignment.RightBottom:
					case Alignment.Right:
					case Alignment.RightTop:
						return Alignment.RightBottom;
					default:
						return Alignment.Bottom;
				}
			}
		}

		/// <summary>
		/// The vertical part of BaseAlignment: BottomLeft (the bottom, no shift), TopLeft (the top)
		/// or MiddleLeft (the middle).
		/// </summary>
		public Alignment BaseAlignV
		{
			get
			{
				switch (this.baseAlignment)
				{
					case Alignment.LeftBottom:
					case Alignment.Bottom:
					case Alignment.RightBottom:
						return Alignment.LeftBottom;
					case Alignment.LeftTop:
					case Alignment.Top:
					case Alignment.RightTop:
						return Alignment.LeftTop;
					default:
						return Alignment.Left;
				}
			}
		}

		/// <summary>Whether the height below is used (otherwise the picked points' heights are kept).</summary>
		public bool HeightEnable
		{
			get { return this.heightEnable; }
			set { this.heightEnable = value; OnPanelChanged(); }
		}

		/// <summary>The height above the base floor.</summary>
		public double FloorHeight
		{
			get { return this.floorHeight; }
			set { this.floorHeight = value; OnPanelChanged(); }
		}

		/// <summary>The height of the top above the base floor, for a member placed at one point.</summary>
		public double FloorHeight2
		{
			get { return this.floorHeight2; }
			set { this.floorHeight2 = value; OnPanelChanged(); }
		}

		/// <summary>The index of the base floor in the floor list (top floor first).</summary>
		public int SelectedFloor
		{
			get { return this.comboBoxFloor.SelectedIndex; }
			set
			{
				if (value >= 0 && value < this.comboBoxFloor.Items.Count)
				{
					this.updating = true;
					this.comboBoxFloor.SelectedIndex = value;
					this.updating = false;
				}
				OnPanelChanged();
			}
		}

		/// <summary>The name of the base floor; empty when the drawing has no floors.</summary>
		public string SelectedFloorName
		{
			get
			{
				int index = this.comboBoxFloor.SelectedIndex;
				return index >= 0 ? (string)this.comboBoxFloor.Items[index] : string.Empty;
			}
		}

		/// <summary>
		/// The member kind: a square stud joint turns only by 0 or 90, so a larger turn goes back
		/// to 0.
		/// </summary>
		public void SetLightGaugeSteelType(int type)
		{
			this.lightGaugeSteelType = type;
			if (type == 6 && this.angleAxis > 90.0)
				this.angleAxis = 0.0;
		}

		/// <summary>The image key of a turn button for the current member kind.</summary>
		public string GetAngleIconKey(int angle)
		{
			return "Cmd.Architecture.LightGaugeSteelCreate.Angle" + this.lightGaugeSteelType + "_" + angle;
		}

		/// <summary>The image of a vertical base point button at the current turn (blank when missing).</summary>
		public Image GetAngleAxisIcon(Alignment alignment)
		{
			string name;
			switch (alignment)
			{
				case Alignment.Top: name = "Top"; break;
				case Alignment.Bottom: name = "Bottom"; break;
				default: name = "Center"; break;
			}
			string key = "SteelAlignV" + name + (this.angleAxis == 0.0 ? string.Empty : ((int)this.angleAxis).ToString());
			return ValleLia.Application.SmallImages[key] ?? new Bitmap(16, 16);
		}

		private void OnPanelChanged()
		{
			this.PanelChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Fills the floor list (top floor first) and selects the current floor.</summary>
		private void SetFloors()
		{
			this.updating = true;
			this.comboBoxFloor.Items.Clear();
			if (this.floorHeightSetting != null && this.floorHeightSetting.FloorCount > 0)
			{
				this.comboBoxFloor.Items.AddRange(this.floorHeightSetting.GetNamesArray());
				int currentFloorNo = this.floorHeightSetting.CurrentFloorNo;
				int index = currentFloorNo >= 0 ? this.floorHeightSetting.FloorCount - currentFloorNo - 1 : 0;
				if (index >= 0 && index < this.comboBoxFloor.Items.Count)
					this.comboBoxFloor.SelectedIndex = index;
			}
			this.updating = false;
		}

		public void AcquireParameters()
		{
			if (this.settings == null)
				return;
			this.radioType = this.settings.GetInt32(ParameterKey + "RadioType", 0);
			this.angleAxis = this.settings.GetDouble(ParameterKey + "AngleAxis", 0.0);
			this.baseAlignment = (Alignment)this.settings.GetInt32(ParameterKey + "BaseAlignment", (int)Alignment.LeftBottom);
			this.heightEnable = this.settings.GetBoolean(ParameterKey + "HeightEnable", false);
			this.floorHeight = this.settings.GetDouble(ParameterKey + "FloorHeight", 0.0);
			this.floorHeight2 = this.settings.GetDouble(ParameterKey + "FloorHeight2", 0.0);
			string floorName = this.settings.GetString(ParameterKey + "FloorName", string.Empty);
			int index = this.comboBoxFloor.Items.IndexOf(floorName);
			if (index >= 0)
			{
				this.updating = true;
				this.comboBoxFloor.SelectedIndex = index;
				this.updating = false;
			}
		}

		public void UpdateParameters()
		{
			if (this.settings == null)
				return;
			this.settings.set_Int32(ParameterKey + "RadioType", this.radioType);
			this.settings.set_Double(ParameterKey + "AngleAxis", this.angleAxis);
			this.settings.set_Int32(ParameterKey + "BaseAlignment", (int)this.baseAlignment);
			this.settings.set_Boolean(ParameterKey + "HeightEnable", this.heightEnable);
			this.settings.set_Double(ParameterKey + "FloorHeight", this.floorHeight);
			this.settings.set_Double(ParameterKey + "FloorHeight2", this.floorHeight2);
			this.settings.set_String(ParameterKey + "FloorName", this.SelectedFloorName);
		}
	}
}
