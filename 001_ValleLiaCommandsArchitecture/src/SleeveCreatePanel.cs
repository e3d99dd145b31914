using System;
using System.Globalization;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Tools;
using ComboBox = System.Windows.Forms.ComboBox;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// The panel of the sleeve command: the sleeve type (SleeveCreate.SleeveType* codes 0 to 13), its
	/// nominal size (a diameter, or width and height of a box), the length, the height (from the
	/// centre, the top or the bottom, above the chosen floor or the pierced member's floor) and the
	/// base position of a box on the picked point. The hatch, the height rounding pitch and the floor
	/// look-up are kept in the program's settings with the rest.
	/// </summary>
	public class SleeveCreatePanel : UserControl, ICommandChildPanel
	{
		/// <summary>Where the base floor of a sleeve comes from.</summary>
		public enum FloorTypes
		{
			/// <summary>The floor chosen on the panel</summary>
			Floor = 0,
			/// <summary>The base floor of the pierced member</summary>
			Entity = 1,
		}

		private const string ParameterKey = "CmdPanel.Architecture.SleeveCreatePanel.";
		private static readonly string[] TypeNames = { "Round horizontal (paper)", "Round horizontal (real)", "Round horizontal (real, collar)",
			"Round horizontal (VU)", "Round horizontal (steel)", "Corner horizontal", "Box horizontal", "Round vertical (paper)",
			"Round vertical (real)", "Round vertical (real, collar)", "Round vertical (VU)", "Round vertical (steel)", "Corner vertical", "Box vertical" };
		private static readonly string[] HeightTypeNames = { "center", "top end", "bottom end" };
		private static readonly string[] PositionVNames = { "Center", "Upper left", "Lower left", "Upper right", "Lower right" };
		private static readonly string[] PositionHNames = { "Center", "Left", "Right" };

		/// <summary>The drawing's floors (set by the command).</summary>
		public FloorHeightSetting floorHeightSetting;
		/// <summary>The drawing's settings (set by the command).</summary>
		public SettingsProvider documentSettings;

		private readonly SettingsProvider settings;
		private readonly FlowLayoutPanel flowPanel = new FlowLayoutPanel();
		private readonly ComboBox comboBoxType = new ComboBox();
		private readonly ComboBox comboBoxSize1 = new ComboBox();
		private readonly ComboBox comboBoxSize2 = new ComboBox();
		private readonly TextBox textBoxLength = new TextBox();
		private readonly CheckBox checkBoxHeight = new CheckBox();
		private readonly ComboBox comboBoxHeightType = new ComboBox();
		private readonly TextBox textBoxHeight = new TextBox();
		private readonly ComboBox comboBoxFloor = new ComboBox();
		private readonly ComboBox comboBoxPosition = new ComboBox();
		private int sleeveType;
		private int positionH;
		private int positionV;
		private bool updating;

		public event EventHandler RadioChanged;
		public event EventHandler HeightTypeChanged;
		public event EventHandler PanelChanged;
		public event EventHandler PositionVChanged;

		public SleeveCreatePanel(SettingsProvider settings)
		{
			this.settings = settings;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.flowPanel.AutoSize = true;
			this.flowPanel.WrapContents = false;
			this.flowPanel.Dock = DockStyle.Fill;
			foreach (ComboBox combo in new ComboBox[] { this.comboBoxType, this.comboBoxHeightType, this.comboBoxFloor, this.comboBoxPosition })
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxType.Items.AddRange(TypeNames);
			this.comboBoxType.Width = 180;
			this.comboBoxHeightType.Items.AddRange(HeightTypeNames);
			this.comboBoxHeightType.SelectedIndex = 0;
			this.comboBoxSize1.Width = 70;
			this.comboBoxSize2.Width = 70;
			this.textBoxLength.Width = 60;
			this.textBoxHeight.Width = 60;
			this.checkBoxHeight.Text = "高さ";
			this.checkBoxHeight.AutoSize = true;

			this.comboBoxType.SelectedIndexChanged += (s, e) => { if (!this.updating) SetSleeveType(this.comboBoxType.SelectedIndex); };
			this.comboBoxHeightType.SelectedIndexChanged += (s, e) => Raise(this.HeightTypeChanged);
			this.checkBoxHeight.CheckedChanged += (s, e) => { this.comboBoxHeightType.Enabled = this.textBoxHeight.Enabled = this.comboBoxFloor.Enabled = this.checkBoxHeight.Checked; Raise(this.HeightTypeChanged); };
			this.comboBoxPosition.SelectedIndexChanged += (s, e) => PositionChanged();
			foreach (Control control in new Control[] { this.comboBoxSize1, this.comboBoxSize2, this.textBoxLength, this.textBoxHeight, this.comboBoxFloor })
				control.TextChanged += (s, e) => Raise(this.PanelChanged);

			this.flowPanel.Controls.AddRange(new Control[] { this.comboBoxType, this.comboBoxSize1, this.comboBoxSize2, this.textBoxLength,
				this.checkBoxHeight, this.comboBoxHeightType, this.textBoxHeight, this.comboBoxFloor, this.comboBoxPosition });
			this.Controls.Add(this.flowPanel);
		}

		/// <summary>The running command (set when it starts).</summary>
		public SleeveCreate SleeveCreateCommond { get; set; }

		/// <summary>The pen widths of the drawing, for the hatch width.</summary>
		public Widths Widths { get; set; }

		/// <summary>The sleeve type, one of the SleeveCreate.SleeveType* codes.</summary>
		public int SleeveType { get { return this.sleeveType; } }

		private bool IsCube
		{
			get
			{
				return this.sleeveType == SleeveCreate.SleeveTypeCornerHorizon || this.sleeveType == SleeveCreate.SleeveTypeCubeZituHorizon
					|| this.sleeveType == SleeveCreate.SleeveTypeCornerVertical || this.sleeveType == SleeveCreate.SleeveTypeCubeZituVertical;
			}
		}

		private bool IsVerticalCube
		{
			get { return this.sleeveType == SleeveCreate.SleeveTypeCornerVertical || this.sleeveType == SleeveCreate.SleeveTypeCubeZituVertical; }
		}

		/// <summary>The size texts as shown (diameter, or width and height of a box).</summary>
		public string Size1 { get { return this.comboBoxSize1.Text; } set { this.comboBoxSize1.Text = value; } }
		public string Size2 { get { return this.comboBoxSize2.Text; } set { this.comboBoxSize2.Text = value; } }

		/// <summary>The nominal diameter (or box width) and the box height, read from the size texts.</summary>
		public double SizeOutside1 { get { return ToDouble(this.comboBoxSize1.Text); } }
		public double SizeOutside2 { get { return ToDouble(this.comboBoxSize2.Text); } }

		public double Length { get { return ToDouble(this.textBoxLength.Text); } }
		public double Height { get { return ToDouble(this.textBoxHeight.Text); } }

		/// <summary>Whether the height on the panel is used (otherwise the picked point's).</summary>
		public bool IsHeightEnabled { get { return this.checkBoxHeight.Checked; } }

		/// <summary>What the height is measured to: 0 the centre, 1 the top, 2 the bottom.</summary>
		public int HeightType { get { return System.Math.Max(0, this.comboBoxHeightType.SelectedIndex); } }
		public string TextHeightType { get { return HeightTypeNames[this.HeightType]; } }

		/// <summary>The base of a horizontal box: 0 centre, 1 and 2 half the width to either side.</summary>
		public int PositionH { get { return this.positionH; } }
		/// <summary>The base of a vertical box: 0 centre, 1 to 4 a corner.</summary>
		public int PositionV { get { return this.positionV; } }
		public string TextVHeightPosition { get { return PositionVNames[this.positionV]; } }

		public FloorTypes FloorType { get; private set; }

		public string SelectedFloorName { get { return this.comboBoxFloor.Text; } }

		/// <summary>Whether the nearest floor is looked up for a height (FloorHeightSetting.GetReviceHeight).</summary>
		public bool IsLookup { get; private set; }

		/// <summary>The pitch heights are rounded to.</summary>
		public double RoundPich { get; private set; }

		public short HatchStyleType { get; private set; }
		public float HatchPitch { get; private set; }
		public short HatchWidth { get; private set; }

		private static double ToDouble(string text)
		{
			double value;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
		}

		private void Raise(EventHandler handler)
		{
			if (!this.updating && handler != null)
				handler(this, EventArgs.Empty);
		}

		private void PositionChanged()
		{
			if (this.updating)
				return;
			int index = System.Math.Max(0, this.comboBoxPosition.SelectedIndex);
			if (this.IsVerticalCube)
			{
				this.positionV = index;
				Raise(this.PositionVChanged);
			}
			else
			{
				this.positionH = index;
				Raise(this.PanelChanged);
			}
		}

		/// <summary>The sleeve type the command starts with (its command name picks it).</summary>
		public void SetSleeveSplitButton(int flag)
		{
			SetSleeveType(flag);
		}

		private void SetSleeveType(int type)
		{
			if (type < 0 || type >= TypeNames.Length)
				return;
			this.sleeveType = type;
			this.updating = true;
			this.comboBoxType.SelectedIndex = type;
			this.updating = false;
			UpdateSizeTypes();
			Raise(this.RadioChanged);
		}

		/// <summary>
		/// Fills the size list of the sleeve type from the sleeve outer diameter settings (the
		/// nominal diameters of round sleeves, the long sides of boxes) and the position list.
		/// </summary>
		public void UpdateSizeTypes()
		{
			this.updating = true;
			string size1 = this.comboBoxSize1.Text;
			this.comboBoxSize1.Items.Clear();
			SleeveOuterDiameterSettings outer = ValleLia.Application.SleeveOuterDiameterSettings;
			if (outer != null)
			{
				if (this.IsCube)
				{
					SleeveTypeCube cube = this.sleeveType == SleeveCreate.SleeveTypeCornerHorizon || this.sleeveType == SleeveCreate.SleeveTypeCornerVertical
						? SleeveTypeCube.SleeveTypesCorner : SleeveTypeCube.SleeveTypesCubeZitu;
					SleeveOuterDiameterCubeSettingList list = outer.GetSleeveOuterDiameterSettingList(cube);
					if (list != null)
						foreach (SleeveOuterDiameterCubeSetting item in list.List)
							this.comboBoxSize1.Items.Add(item.SleeveLongSideLength.ToString(CultureInfo.InvariantCulture));
				}
				else
				{
					SleeveOuterDiameterCylinderSettingList list = outer.GetSleeveOuterDiameterSettingList(CylinderType(this.sleeveType));
					if (list != null)
						foreach (SleeveOuterDiameterCylinderSetting item in list.List)
							this.comboBoxSize1.Items.Add(item.SleeveNominalDiameter.ToString(CultureInfo.InvariantCulture));
				}
			}
			this.comboBoxSize1.Text = size1;
			this.comboBoxSize2.Visible = this.IsCube;
			this.comboBoxPosition.Items.Clear();
			this.comboBoxPosition.Items.AddRange(this.IsVerticalCube ? PositionVNames : PositionHNames);
			this.comboBoxPosition.SelectedIndex = this.IsVerticalCube ? this.positionV : this.positionH;
			this.comboBoxPosition.Visible = this.IsCube;
			this.updating = false;
		}

		private static SleeveTypeCylinder CylinderType(int sleeveType)
		{
			switch (sleeveType % 7)
			{
				case 1: return SleeveTypeCylinder.SleeveTypesZitu;
				case 2: return SleeveTypeCylinder.SleeveTypesZituTuba;
				case 3: return SleeveTypeCylinder.SleeveTypesVU;
				case 4: return SleeveTypeCylinder.SleeveTypesTetu;
				default: return SleeveTypeCylinder.SleeveTypesKami;
			}
		}

		/// <summary>Shows the drawing's floors (the current one chosen) and the saved values.</summary>
		public void SetData()
		{
			this.updating = true;
			string floorName = this.comboBoxFloor.Text;
			this.comboBoxFloor.Items.Clear();
			if (this.floorHeightSetting != null && this.floorHeightSetting.FloorCount > 0)
			{
				this.comboBoxFloor.Items.AddRange(this.floorHeightSetting.GetNamesArray());
				int index = this.comboBoxFloor.Items.IndexOf(string.IsNullOrEmpty(floorName) ? this.floorHeightSetting.CurrentFloorName : floorName);
				this.comboBoxFloor.SelectedIndex = index >= 0 ? index : 0;
			}
			this.comboBoxHeightType.Enabled = this.textBoxHeight.Enabled = this.comboBoxFloor.Enabled = this.checkBoxHeight.Checked;
			this.updating = false;
			UpdateSizeTypes();
		}

		/// <summary>The context menu's copy of the panel takes the main panel's state.</summary>
		public void InitContextPanel(SleeveCreatePanel source)
		{
			this.floorHeightSetting = source.floorHeightSetting;
			this.documentSettings = source.documentSettings;
			this.SleeveCreateCommond = source.SleeveCreateCommond;
			this.updating = true;
			this.positionH = source.positionH;
			this.positionV = source.positionV;
			this.sleeveType = source.sleeveType;
			this.comboBoxType.SelectedIndex = source.sleeveType;
			this.textBoxLength.Text = source.textBoxLength.Text;
			this.checkBoxHeight.Checked = source.checkBoxHeight.Checked;
			this.comboBoxHeightType.SelectedIndex = source.comboBoxHeightType.SelectedIndex;
			this.textBoxHeight.Text = source.textBoxHeight.Text;
			this.FloorType = source.FloorType;
			this.IsLookup = source.IsLookup;
			this.RoundPich = source.RoundPich;
			this.HatchStyleType = source.HatchStyleType;
			this.HatchPitch = source.HatchPitch;
			this.HatchWidth = source.HatchWidth;
			this.comboBoxFloor.Text = source.comboBoxFloor.Text;
			this.updating = false;
			SetData();
			this.comboBoxFloor.Text = source.comboBoxFloor.Text;
		}

		public void AcquireParameters()
		{
			SettingsProvider parameters = ValleLia.Application.Parameters;
			this.updating = true;
			this.comboBoxSize1.Text = parameters.GetString(ParameterKey + "Size1", "100");
			this.comboBoxSize2.Text = parameters.GetString(ParameterKey + "Size2", "100");
			this.textBoxLength.Text = parameters.GetDouble(ParameterKey + "Length", 200.0).ToString(CultureInfo.InvariantCulture);
			this.checkBoxHeight.Checked = parameters.GetBoolean(ParameterKey + "IsHeightEnabled", false);
			int heightType = parameters.GetInt32(ParameterKey + "HeightType", 0);
			this.comboBoxHeightType.SelectedIndex = heightType >= 0 && heightType < HeightTypeNames.Length ? heightType : 0;
			this.textBoxHeight.Text = parameters.GetDouble(ParameterKey + "Height", 0.0).ToString(CultureInfo.InvariantCulture);
			this.positionH = System.Math.Max(0, System.Math.Min(PositionHNames.Length - 1, parameters.GetInt32(ParameterKey + "PositionH", 0)));
			this.positionV = System.Math.Max(0, System.Math.Min(PositionVNames.Length - 1, parameters.GetInt32(ParameterKey + "PositionV", 0)));
			this.FloorType = (FloorTypes)parameters.GetInt32(ParameterKey + "FloorType", (int)FloorTypes.Floor);
			this.IsLookup = parameters.GetBoolean(ParameterKey + "IsLookup", true);
			this.RoundPich = parameters.GetDouble(ParameterKey + "RoundPich", 5.0);
			this.HatchStyleType = parameters.GetInt16(ParameterKey + "HatchStyleType", (short)0);
			this.HatchPitch = (float)parameters.GetDouble(ParameterKey + "HatchPitch", 1.0);
			this.HatchWidth = parameters.GetInt16(ParameterKey + "HatchWidth", (short)0);
			this.updating = false;
		}

		public void UpdateParameters()
		{
			SettingsProvider parameters = ValleLia.Application.Parameters;
			parameters.set_String(ParameterKey + "Size1", this.Size1);
			parameters.set_String(ParameterKey + "Size2", this.Size2);
			parameters.set_Double(ParameterKey + "Length", this.Length);
			parameters.set_Boolean(ParameterKey + "IsHeightEnabled", this.IsHeightEnabled);
			parameters.set_Int32(ParameterKey + "HeightType", this.HeightType);
			parameters.set_Double(ParameterKey + "Height", this.Height);
			parameters.set_Int32(ParameterKey + "PositionH", this.positionH);
			parameters.set_Int32(ParameterKey + "PositionV", this.positionV);
			parameters.set_Int32(ParameterKey + "FloorType", (int)this.FloorType);
			parameters.set_Boolean(ParameterKey + "IsLookup", this.IsLookup);
			parameters.set_Double(ParameterKey + "RoundPich", this.RoundPich);
			parameters.set_Int16(ParameterKey + "HatchStyleType", this.HatchStyleType);
			parameters.set_Double(ParameterKey + "HatchPitch", this.HatchPitch);
			parameters.set_Int16(ParameterKey + "HatchWidth", this.HatchWidth);
		}
	}
}
