using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Alignment = ValleLia.Drawing.Text.Alignment;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// The steel command's placement panel: how a steel is placed (RadioType 0 two points, 1 one
	/// point, 2 one run after another with CornerType at the joints), its turn about its own axis
	/// (AngleAxis 0/90/180/270, ReverseAxis), where the section sits on the picked line
	/// (BaseAlignment, split into BaseAlignH and BaseAlignV), and the height above a floor of the
	/// drawing (HeightEnable, SelectedFloor, FloorHeight, FloorHeight2). SteelCreateContextPanel
	/// shows and edits the same values through these members.
	/// </summary>
	public class SteelCreateAnglePanel : UserControl, ICommandChildPanel
	{
		private static readonly string[] TypeNames = { "HType", "LType", "CType", "LipType", "TType", "IType", "OType", "CubeType", "CylinderType", "FlatType", "DactorType" };

		public event EventHandler RadioTypeChanged;
		public event EventHandler PanelChanged;

		private readonly FloorHeightSetting floorHeightSetting;
		private readonly SettingsProvider databaseSettings;
		private int steelType = 1;
		private double angleAxis;
		private int cornerType;
		private Alignment baseAlignment = Alignment.Center;
		private bool noEvent;

		private ValueBox radioTypeValueBox;
		private ValueBox angleValueBox;
		private CheckBox checkBoxReverse;
		private CheckBox checkBoxHeight;
		private ValueBox floorValueBox;
		private ValueBox textBoxHeight;
		private ValueBox textBoxHeight2;

		public SteelCreateAnglePanel(FloorHeightSetting floorHeightSetting, SettingsProvider databaseSettings)
		{
			this.floorHeightSetting = floorHeightSetting;
			this.databaseSettings = databaseSettings;
			this.noEvent = true;
			this.radioTypeValueBox = NewList(new object[] { "2点指定", "1点指定", "連続" }, 0);
			this.angleValueBox = NewList(new object[] { "0°", "90°", "180°", "270°" }, 1);
			this.checkBoxReverse = NewCheck("反転", 2);
			this.checkBoxHeight = NewCheck("高さ指定", 3);
			this.floorValueBox = NewList(floorHeightSetting != null ? floorHeightSetting.GetNamesArray() : new object[0], 4);
			this.textBoxHeight = NewValue(5);
			this.textBoxHeight2 = NewValue(6);
			// The floor list runs top floor first, so the current floor n of count floors is
			// index count - n - 1.
			if (floorHeightSetting != null && floorHeightSetting.FloorCount > 0 && floorHeightSetting.CurrentFloorNo >= 0)
			{
				this.floorValueBox.SelectedIndex = floorHeightSetting.FloorCount - floorHeightSetting.CurrentFloorNo - 1;
			}
			this.Name = "SteelCreateAnglePanel";
			this.Text = "配置方法";
			this.Size = new System.Drawing.Size(180, 7 * 24 + 4);
			this.noEvent = false;
		}

		private ValueBox NewList(object[] items, int row)
		{
			var box = new ValueBox();
			box.Items.AddRange(items);
			box.Style = ValueBoxStyle.DropDownList;
			if (items.Length > 0)
			{
				box.SelectedIndex = 0;
			}
			Place(box, row);
			box.SelectedIndexChanged += this.Control_Changed;
			return box;
		}

		private CheckBox NewCheck(string text, int row)
		{
			var box = new CheckBox();
			box.Text = text;
			Place(box, row);
			box.CheckedChanged += this.Control_Changed;
			return box;
		}

		private ValueBox NewValue(int row)
		{
			var box = new ValueBox();
			box.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			Place(box, row);
			box.Leave += this.Control_Changed;
			return box;
		}

		private void Place(Control control, int row)
		{
			control.Location = new System.Drawing.Point(4, 4 + row * 24);
			control.Size = new System.Drawing.Size(170, 20);
			this.Controls.Add(control);
		}

		#region プロパティ
		public int RadioType
		{
			get { return System.Math.Max(0, this.radioTypeValueBox.SelectedIndex); }
			set { this.radioTypeValueBox.SelectedIndex = value; }
		}

		/// <summary>
		/// The turn about the steel's axis in degrees; the list offers the four right angles.
		/// </summary>
		public double AngleAxis
		{
			get { return this.angleAxis; }
			set
			{
				this.angleAxis = value;
				int index = (int)System.Math.Round(ValleLia.Math.Angle.Revise360(value) / 90.0) % 4;
				this.noEvent = true;
				this.angleValueBox.SelectedIndex = index;
				this.noEvent = false;
			}
		}

		public bool ReverseAxis
		{
			get { return this.checkBoxReverse.Checked; }
			set { this.checkBoxReverse.Checked = value; }
		}

		/// <summary>
		/// The joint of a run (RadioType 2): 0 none, 1 and 2 the L joints, 3 cut.
		/// </summary>
		public int CornerType
		{
			get { return this.cornerType; }
			set { this.cornerType = value; }
		}

		public Alignment BaseAlignment
		{
			get { return this.baseAlignment; }
			set { this.baseAlignment = value; }
		}

		/// <summary>
		/// The across part of BaseAlignment: MiddleLeft, MiddleCenter or MiddleRight.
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
						return Alignment.Left;
					case Alignment.RightBottom:
					case Alignment.Right:
					case Alignment.RightTop:
						return Alignment.Right;
					default:
						return Alignment.Center;
				}
			}
		}

		/// <summary>
		/// The up-down part of BaseAlignment: TopCenter, MiddleCenter or BottomCenter.
		/// </summary>
		public Alignment BaseAlignV
		{
			get
			{
				switch (this.baseAlignment)
				{
					case Alignment.LeftTop:
					case Alignment.Top:
					case Alignment.RightTop:
						return Alignment.Top;
					case Alignment.LeftBottom:
					case Alignment.Bottom:
					case Alignment.RightBottom:
						return Alignment.Bottom;
					default:
						return Alignment.Center;
				}
			}
		}

		/// <summary>
		/// Whether the next steel joins the last one (a run); the command clears it when a run
		/// ends.
		/// </summary>
		public bool ConnectDrawing { get; set; }

		public bool HeightEnable
		{
			get { return this.checkBoxHeight.Checked; }
			set { this.checkBoxHeight.Checked = value; }
		}

		public int SelectedFloor
		{
			get { return this.floorValueBox.SelectedIndex; }
			set { this.floorValueBox.SelectedIndex = value; }
		}

		/// <summary>
		/// The chosen floor's name, or empty when the drawing has no floors.
		/// </summary>
		public string SelectedFloorName
		{
			get
			{
				int index = this.floorValueBox.SelectedIndex;
				if (index < 0 || index >= this.floorValueBox.Items.Count)
				{
					return string.Empty;
				}
				return this.floorValueBox.Items[index].ToString();
			}
			set
			{
				int index = this.floorValueBox.Items.IndexOf(value);
				if (index >= 0)
				{
					this.floorValueBox.SelectedIndex = index;
				}
			}
		}

		/// <summary>
		/// The height above the chosen floor of the first point.
		/// </summary>
		public double FloorHeight
		{
			get { return this.textBoxHeight.ValueDouble; }
			set { this.textBoxHeight.ValueDouble = value; }
		}

		/// <summary>
		/// The height above the chosen floor of the second point.
		/// </summary>
		public double FloorHeight2
		{
			get { return this.textBoxHeight2.ValueDouble; }
			set { this.textBoxHeight2.ValueDouble = value; }
		}
		#endregion

		/// <summary>
		/// The steel kind (SteelCreatePanel.typeFlag, 1 H to 11 Dactor) whose icons the angle
		/// buttons show.
		/// </summary>
		public void SetSteelType(int typeFlag)
		{
			this.steelType = typeFlag;
		}

		/// <summary>
		/// The image key of the section turned by angle, e.g. "SteelAngleHType90".
		/// </summary>
		public string GetAngleIconKey(int angle)
		{
			int index = System.Math.Max(1, System.Math.Min(TypeNames.Length, this.steelType)) - 1;
			return "SteelAngle" + TypeNames[index] + angle;
		}

		/// <summary>
		/// The picture of the section sitting at alignment; the pictures are not in the tree,
		/// so it is a blank placeholder.
		/// </summary>
		public System.Drawing.Image GetAngleAxisIcon(Alignment alignment)
		{
			return new System.Drawing.Bitmap(16, 16);
		}

		public virtual void AcquireParameters()
		{
			this.noEvent = true;
			RadioType = Parameters.GetInt32("CmdPanel.General.SteelCreateAnglePanel.RadioType", 0);
			AngleAxis = Parameters.GetDouble("CmdPanel.General.SteelCreateAnglePanel.AngleAxis", 0);
			ReverseAxis = Parameters.GetBoolean("CmdPanel.General.SteelCreateAnglePanel.ReverseAxis", false);
			CornerType = Parameters.GetInt32("CmdPanel.General.SteelCreateAnglePanel.CornerType", 0);
			BaseAlignment = Parameters.GetEnum<Alignment>("CmdPanel.General.SteelCreateAnglePanel.BaseAlignment", Alignment.Center);
			HeightEnable = Parameters.GetBoolean("CmdPanel.General.SteelCreateAnglePanel.HeightEnable", false);
			FloorHeight = Parameters.GetDouble("CmdPanel.General.SteelCreateAnglePanel.FloorHeight", 0);
			FloorHeight2 = Parameters.GetDouble("CmdPanel.General.SteelCreateAnglePanel.FloorHeight2", 0);
			// The floor belongs to the drawing, so it is kept in the drawing's settings.
			if (this.databaseSettings != null && this.databaseSettings.ContainsKey("CmdPanel.General.SteelCreateAnglePanel.FloorName"))
			{
				SelectedFloorName = this.databaseSettings.GetString("CmdPanel.General.SteelCreateAnglePanel.FloorName", "");
			}
			this.noEvent = false;
		}

		public virtual void UpdateParameters()
		{
			Parameters.set_Int32("CmdPanel.General.SteelCreateAnglePanel.RadioType", RadioType);
			Parameters.set_Double("CmdPanel.General.SteelCreateAnglePanel.AngleAxis", AngleAxis);
			Parameters.set_Boolean("CmdPanel.General.SteelCreateAnglePanel.ReverseAxis", ReverseAxis);
			Parameters.set_Int32("CmdPanel.General.SteelCreateAnglePanel.CornerType", CornerType);
			Parameters.SetValue("CmdPanel.General.SteelCreateAnglePanel.BaseAlignment", BaseAlignment);
			Parameters.set_Boolean("CmdPanel.General.SteelCreateAnglePanel.HeightEnable", HeightEnable);
			Parameters.set_Double("CmdPanel.General.SteelCreateAnglePanel.FloorHeight", FloorHeight);
			Parameters.set_Double("CmdPanel.General.SteelCreateAnglePanel.FloorHeight2", FloorHeight2);
			this.databaseSettings?.set_String("CmdPanel.General.SteelCreateAnglePanel.FloorName", SelectedFloorName);
		}

		/// <summary>
		/// The placement kind raises RadioTypeChanged; any other change raises PanelChanged.
		/// The angle list writes AngleAxis.
		/// </summary>
		private void Control_Changed(object sender, EventArgs e)
		{
			if (this.noEvent)
			{
				return;
			}
			if (sender == this.angleValueBox)
			{
				this.angleAxis = System.Math.Max(0, this.angleValueBox.SelectedIndex) * 90;
			}
			if (sender == this.radioTypeValueBox)
			{
				this.RadioTypeChanged?.Invoke(this, e);
			}
			else
			{
				this.PanelChanged?.Invoke(this, e);
			}
		}
	}
}
