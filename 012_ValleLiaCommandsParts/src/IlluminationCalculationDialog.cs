/*
 * Estimates how many light fixtures a room needs and lays that number out as a grid of columns and
 * rows. The inputs are the room's size and heights, its surface reflectances, the design
 * illuminance, the fixture flux, the lighting rate and the maintenance rate. Each input box's
 * change handler calls the Update methods, which recompute the derived properties (area, light
 * height, room index, lighting rate, fixture count) and rewrite the result labels.
 * AcquireParameters fills the boxes from saved settings and UpdateParameters writes them back, so
 * LayoutID must be set before either call because it is part of the keys. The calculate button
 * gets the grid from an external batch executable when that add-in is enabled and otherwise
 * computes it locally.
 */
#nullable enable

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using ValueType = ValleLia.Forms.Controls.ValueType;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	public class IlluminationCalculationDialog : Form, IMoveFocusByEnterKey
	{
		private Button buttonOK;
		private Button buttonCancel;
		private GroupBox groupBox1;
		private ValueBox textBoxWithHeadlineDesignIllumination;
		private ValueBox comboBoxWithHeadlineRoomName;
		private GroupBox groupBox2;
		private HelpIcon helpIcon1;
		private Label labelRoomIndex;
		private Label labelLightingHeight;
		private ValueBox textBoxWithHeadlineDeskHeight;
		private ValueBox textBoxWithHeadlineDown;
		private ValueBox textBoxWithHeadlineCeilingHeight;
		private Label labelArea;
		private ValueBox textBoxWithHeadlineY;
		private ValueBox textBoxWithHeadlineX;
		private GroupBox groupBox3;
		private ValueBox comboBoxWithHeadlineFloor;
		private ValueBox comboBoxWithHeadlineWall;
		private ValueBox comboBoxWithHeadlineCeiling;
		private GroupBox groupBox4;
		private FlatButton flatButtonCalc;
		private Label labelLastCount;
		private HelpIcon helpIcon2;
		private Label labelCount;
		private ValueBox textBoxWithHeadlineMaintenanceRate;
		private FlatButton flatButtonDisp;
		private ValueBox textBoxWithHeadlineSpecificLightingRate;
		private ValueBox textBoxWithHeadlineLightFlux;
		private FlatButton flatButtonSelectRange;
		private ValueBox numericUpDownCountH;
		private ValueBox numericUpDownCountW;
		/// <summary>
		/// Designer component container, released in Dispose through gc.
		/// </summary>
		private System.ComponentModel.Container? components = null;

		/// <summary>
		/// Fixture data passed to the constructor; may be null, which disables the external-tool
		/// path in flatButtonCalc_ButtonClick.
		/// </summary>
		private LightDistributionData? lightData;
		/// <summary>
		/// Utilization table taken from lightData; while null, UpdateSpecificLightingRate leaves
		/// the lighting rate as typed and the display button stays disabled.
		/// </summary>
		private UtilizationFactor? utilFactor;

		/// <summary>
		/// Appended after a "." to the per-layout setting keys, so each layout keeps its own room
		/// name, size and heights.
		/// </summary>
		public uint LayoutID;
		/// <summary>
		/// Rotation applied to the X unit vector in flatButtonCalc_ButtonClick to decide whether
		/// the fixture's X and Y sizes must be swapped.
		/// </summary>
		public Matrix RotateMat;
		/// <summary>
		/// Set by the select-range button before the dialog closes with OK; callers tell that case
		/// apart from a plain OK by this flag.
		/// </summary>
		public bool SelectRangeMode;

		public IlluminationCalculationDialog(LightDistributionData? lightData)
		{
			// Stays false if any step below throws; the finally block then disposes the half-built
			// form so its controls are released.
			var _disposing = false;
			try
			{
				this.lightData = lightData;
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				// Fixed reflectance choices for ceiling and wall; the floor starts with a single
				// choice. The ceiling handler later rebuilds the wall and floor lists when the
				// ceiling is set to 0.
				comboBoxWithHeadlineCeiling.Items.Add(80);
				comboBoxWithHeadlineCeiling.Items.Add(70);
				comboBoxWithHeadlineCeiling.Items.Add(50);
				comboBoxWithHeadlineCeiling.Items.Add(30);
				comboBoxWithHeadlineCeiling.Items.Add(0);

				comboBoxWithHeadlineWall.Items.Add(70);
				comboBoxWithHeadlineWall.Items.Add(50);
				comboBoxWithHeadlineWall.Items.Add(30);
				comboBoxWithHeadlineWall.Items.Add(10);

				comboBoxWithHeadlineFloor.Items.Add(10);

				// When a "LpRoomName" value list exists, its names replace whatever the designer
				// put in the room combo.
				if (Application.ValueLists["LpRoomName"] is ValueList valueList)
				{
					comboBoxWithHeadlineRoomName.Items.Clear();
					for (var i = 0; i < valueList.Count; ++i)
						comboBoxWithHeadlineRoomName.Items.Add(valueList[i].Name);
				}

				// Flux and maintenance rate come from the fixture data; with no data both start at
				// 0, which makes LightCount return 0 until the user types them in.
				if (lightData != null)
				{
					LightFlux = lightData.All_Lmp_Flux1;
					MaintenanceRate = this.lightData.All_Maint;
					var utilFactor = lightData.GetUtilizationFactor();
					this.utilFactor = utilFactor;
					if (utilFactor != null)
						flatButtonDisp.Enabled = true;
				}
				else
				{
					LightFlux = 0;
					MaintenanceRate = 0;
				}
				_disposing = true;
			}
			finally
			{
				if (!_disposing)
					base.Dispose(true);
			}
		}

		private void gc() => components?.Dispose();

		protected override void Dispose(bool disposing)
		{
			// Components are disposed inside try so that base disposal still runs if that step
			// throws.
			if (disposing)
			{
				try
				{
					gc();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(IlluminationCalculationDialog));
			buttonOK = new Button();
			buttonCancel = new Button();
			groupBox1 = new GroupBox();
			textBoxWithHeadlineDesignIllumination = new ValueBox();
			comboBoxWithHeadlineRoomName = new ValueBox();
			groupBox2 = new GroupBox();
			flatButtonSelectRange = new FlatButton();
			helpIcon1 = new HelpIcon();
			labelRoomIndex = new Label();
			labelLightingHeight = new Label();
			textBoxWithHeadlineDeskHeight = new ValueBox();
			textBoxWithHeadlineDown = new ValueBox();
			textBoxWithHeadlineCeilingHeight = new ValueBox();
			labelArea = new Label();
			textBoxWithHeadlineY = new ValueBox();
			textBoxWithHeadlineX = new ValueBox();
			groupBox3 = new GroupBox();
			comboBoxWithHeadlineFloor = new ValueBox();
			comboBoxWithHeadlineWall = new ValueBox();
			comboBoxWithHeadlineCeiling = new ValueBox();
			groupBox4 = new GroupBox();
			numericUpDownCountH = new ValueBox();
			flatButtonCalc = new FlatButton();
			labelLastCount = new Label();
			numericUpDownCountW = new ValueBox();
			helpIcon2 = new HelpIcon();
			labelCount = new Label();
			textBoxWithHeadlineMaintenanceRate = new ValueBox();
			flatButtonDisp = new FlatButton();
			textBoxWithHeadlineSpecificLightingRate = new ValueBox();
			textBoxWithHeadlineLightFlux = new ValueBox();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			groupBox3.SuspendLayout();
			groupBox4.SuspendLayout();
			SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(buttonOK, "buttonOK");
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Name = "buttonOK";
			buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(textBoxWithHeadlineDesignIllumination);
			groupBox1.Controls.Add(comboBoxWithHeadlineRoomName);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// textBoxWithHeadlineDesignIllumination
			// 
			resources.ApplyResources(textBoxWithHeadlineDesignIllumination, "textBoxWithHeadlineDesignIllumination");
			textBoxWithHeadlineDesignIllumination.Name = "textBoxWithHeadlineDesignIllumination";
			textBoxWithHeadlineDesignIllumination.ValueType = ValueType.Double;
			textBoxWithHeadlineDesignIllumination.ValueChanged += textBoxWithHeadlineDesignIllumination_TextChanged;
			// 
			// comboBoxWithHeadlineRoomName
			// 
			resources.ApplyResources(comboBoxWithHeadlineRoomName, "comboBoxWithHeadlineRoomName");
			comboBoxWithHeadlineRoomName.DropDownMaximumHeight = 600;
			comboBoxWithHeadlineRoomName.Name = "comboBoxWithHeadlineRoomName";
			comboBoxWithHeadlineRoomName.Style = ValueBoxStyle.DropDown;
			comboBoxWithHeadlineRoomName.SelectedIndexChanged += comboBoxWithHeadlineRoomName_SelectedIndexChanged;
			comboBoxWithHeadlineRoomName.ValueChanged += comboBoxWithHeadlineRoomName_TextChanged;
			// 
			// groupBox2
			// 
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Controls.Add(flatButtonSelectRange);
			groupBox2.Controls.Add(helpIcon1);
			groupBox2.Controls.Add(labelRoomIndex);
			groupBox2.Controls.Add(labelLightingHeight);
			groupBox2.Controls.Add(textBoxWithHeadlineDeskHeight);
			groupBox2.Controls.Add(textBoxWithHeadlineDown);
			groupBox2.Controls.Add(textBoxWithHeadlineCeilingHeight);
			groupBox2.Controls.Add(labelArea);
			groupBox2.Controls.Add(textBoxWithHeadlineY);
			groupBox2.Controls.Add(textBoxWithHeadlineX);
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// 
			// flatButtonSelectRange
			// 
			resources.ApplyResources(flatButtonSelectRange, "flatButtonSelectRange");
			flatButtonSelectRange.FlatStyle = false;
			flatButtonSelectRange.Name = "flatButtonSelectRange";
			flatButtonSelectRange.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonSelectRange.ButtonClick += flatButtonSelectRange_ButtonClick;
			// 
			// helpIcon1
			// 
			resources.ApplyResources(helpIcon1, "helpIcon1");
			helpIcon1.Name = "helpIcon1";
			helpIcon1.PageName = "IlluminationCalculationDialog1";
			// 
			// labelRoomIndex
			// 
			resources.ApplyResources(labelRoomIndex, "labelRoomIndex");
			labelRoomIndex.Name = "labelRoomIndex";
			// 
			// labelLightingHeight
			// 
			resources.ApplyResources(labelLightingHeight, "labelLightingHeight");
			labelLightingHeight.Name = "labelLightingHeight";
			// 
			// textBoxWithHeadlineDeskHeight
			// 
			resources.ApplyResources(textBoxWithHeadlineDeskHeight, "textBoxWithHeadlineDeskHeight");
			textBoxWithHeadlineDeskHeight.Name = "textBoxWithHeadlineDeskHeight";
			textBoxWithHeadlineDeskHeight.ValueType = ValueType.Double;
			textBoxWithHeadlineDeskHeight.ValueChanged += textBoxWithHeadlineDeskHeight_TextChanged;
			// 
			// textBoxWithHeadlineDown
			// 
			resources.ApplyResources(textBoxWithHeadlineDown, "textBoxWithHeadlineDown");
			textBoxWithHeadlineDown.Name = "textBoxWithHeadlineDown";
			textBoxWithHeadlineDown.ValueType = ValueType.Double;
			textBoxWithHeadlineDown.ValueChanged += textBoxWithHeadlineDown_TextChanged;
			// 
			// textBoxWithHeadlineCeilingHeight
			// 
			resources.ApplyResources(textBoxWithHeadlineCeilingHeight, "textBoxWithHeadlineCeilingHeight");
			textBoxWithHeadlineCeilingHeight.Name = "textBoxWithHeadlineCeilingHeight";
			textBoxWithHeadlineCeilingHeight.ValueType = ValueType.Double;
			textBoxWithHeadlineCeilingHeight.ValueChanged += textBoxWithHeadlineCeilingHeight_TextChanged;
			// 
			// labelArea
			// 
			resources.ApplyResources(labelArea, "labelArea");
			labelArea.Name = "labelArea";
			// 
			// textBoxWithHeadlineY
			// 
			resources.ApplyResources(textBoxWithHeadlineY, "textBoxWithHeadlineY");
			textBoxWithHeadlineY.Name = "textBoxWithHeadlineY";
			textBoxWithHeadlineY.ValueType = ValueType.Double;
			textBoxWithHeadlineY.ValueChanged += textBoxWithHeadlineY_TextChanged;
			// 
			// textBoxWithHeadlineX
			// 
			resources.ApplyResources(textBoxWithHeadlineX, "textBoxWithHeadlineX");
			textBoxWithHeadlineX.Name = "textBoxWithHeadlineX";
			textBoxWithHeadlineX.ValueType = ValueType.Double;
			textBoxWithHeadlineX.ValueChanged += textBoxWithHeadlineX_TextChanged;
			// 
			// groupBox3
			// 
			resources.ApplyResources(groupBox3, "groupBox3");
			groupBox3.Controls.Add(comboBoxWithHeadlineFloor);
			groupBox3.Controls.Add(comboBoxWithHeadlineWall);
			groupBox3.Controls.Add(comboBoxWithHeadlineCeiling);
			groupBox3.Name = "groupBox3";
			groupBox3.TabStop = false;
			// 
			// comboBoxWithHeadlineFloor
			// 
			resources.ApplyResources(comboBoxWithHeadlineFloor, "comboBoxWithHeadlineFloor");
			comboBoxWithHeadlineFloor.Name = "comboBoxWithHeadlineFloor";
			comboBoxWithHeadlineFloor.Style = ValueBoxStyle.List;
			comboBoxWithHeadlineFloor.ValueType = ValueType.Int32;
			comboBoxWithHeadlineFloor.SelectedIndexChanged += comboBoxWithHeadlineFloor_SelectedIndexChanged;
			// 
			// comboBoxWithHeadlineWall
			// 
			resources.ApplyResources(comboBoxWithHeadlineWall, "comboBoxWithHeadlineWall");
			comboBoxWithHeadlineWall.Name = "comboBoxWithHeadlineWall";
			comboBoxWithHeadlineWall.Style = ValueBoxStyle.List;
			comboBoxWithHeadlineWall.ValueType = ValueType.Int32;
			comboBoxWithHeadlineWall.SelectedIndexChanged += comboBoxWithHeadlineWall_SelectedIndexChanged;
			// 
			// comboBoxWithHeadlineCeiling
			// 
			resources.ApplyResources(comboBoxWithHeadlineCeiling, "comboBoxWithHeadlineCeiling");
			comboBoxWithHeadlineCeiling.Name = "comboBoxWithHeadlineCeiling";
			comboBoxWithHeadlineCeiling.Style = ValueBoxStyle.List;
			comboBoxWithHeadlineCeiling.ValueType = ValueType.Int32;
			comboBoxWithHeadlineCeiling.SelectedIndexChanged += comboBoxWithHeadlineCeiling_SelectedIndexChanged;
			// 
			// groupBox4
			// 
			resources.ApplyResources(groupBox4, "groupBox4");
			groupBox4.Controls.Add(numericUpDownCountH);
			groupBox4.Controls.Add(flatButtonCalc);
			groupBox4.Controls.Add(labelLastCount);
			groupBox4.Controls.Add(numericUpDownCountW);
			groupBox4.Controls.Add(helpIcon2);
			groupBox4.Controls.Add(labelCount);
			groupBox4.Controls.Add(textBoxWithHeadlineMaintenanceRate);
			groupBox4.Controls.Add(flatButtonDisp);
			groupBox4.Controls.Add(textBoxWithHeadlineSpecificLightingRate);
			groupBox4.Controls.Add(textBoxWithHeadlineLightFlux);
			groupBox4.Name = "groupBox4";
			groupBox4.TabStop = false;
			// 
			// numericUpDownCountH
			// 
			resources.ApplyResources(numericUpDownCountH, "numericUpDownCountH");
			numericUpDownCountH.Name = "numericUpDownCountH";
			numericUpDownCountH.Style = ValueBoxStyle.UpDown;
			numericUpDownCountH.UpDownMaximum = 1000;
			numericUpDownCountH.ValueType = ValueType.Int32;
			numericUpDownCountH.ValueChanged += numericUpDownCountH_ValueChanged;
			// 
			// flatButtonCalc
			// 
			resources.ApplyResources(flatButtonCalc, "flatButtonCalc");
			flatButtonCalc.ButtonImageKey = "ArrowDown";
			flatButtonCalc.FlatStyle = false;
			flatButtonCalc.Name = "flatButtonCalc";
			flatButtonCalc.ShowImage = true;
			flatButtonCalc.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonCalc.ButtonClick += flatButtonCalc_ButtonClick;
			// 
			// labelLastCount
			// 
			resources.ApplyResources(labelLastCount, "labelLastCount");
			labelLastCount.Name = "labelLastCount";
			// 
			// numericUpDownCountW
			// 
			resources.ApplyResources(numericUpDownCountW, "numericUpDownCountW");
			numericUpDownCountW.Name = "numericUpDownCountW";
			numericUpDownCountW.Style = ValueBoxStyle.UpDown;
			numericUpDownCountW.UpDownMaximum = 1000;
			numericUpDownCountW.ValueType = ValueType.Int32;
			numericUpDownCountW.ValueChanged += numericUpDownCountW_ValueChanged;
			// 
			// helpIcon2
			// 
			resources.ApplyResources(helpIcon2, "helpIcon2");
			helpIcon2.Name = "helpIcon2";
			helpIcon2.PageName = "IlluminationCalculationDialog2";
			// 
			// labelCount
			// 
			resources.ApplyResources(labelCount, "labelCount");
			labelCount.Name = "labelCount";
			// 
			// textBoxWithHeadlineMaintenanceRate
			// 
			resources.ApplyResources(textBoxWithHeadlineMaintenanceRate, "textBoxWithHeadlineMaintenanceRate");
			textBoxWithHeadlineMaintenanceRate.Name = "textBoxWithHeadlineMaintenanceRate";
			textBoxWithHeadlineMaintenanceRate.ValueType = ValueType.Double;
			textBoxWithHeadlineMaintenanceRate.ValueChanged += textBoxWithHeadlineMaintenanceRate_TextChanged;
			// 
			// flatButtonDisp
			// 
			resources.ApplyResources(flatButtonDisp, "flatButtonDisp");
			flatButtonDisp.FlatStyle = false;
			flatButtonDisp.Name = "flatButtonDisp";
			flatButtonDisp.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonDisp.ButtonClick += flatButtonDisp_ButtonClick;
			// 
			// textBoxWithHeadlineSpecificLightingRate
			// 
			resources.ApplyResources(textBoxWithHeadlineSpecificLightingRate, "textBoxWithHeadlineSpecificLightingRate");
			textBoxWithHeadlineSpecificLightingRate.Name = "textBoxWithHeadlineSpecificLightingRate";
			textBoxWithHeadlineSpecificLightingRate.ValueType = ValueType.Double;
			textBoxWithHeadlineSpecificLightingRate.ValueChanged += textBoxWithHeadlineSpecificLightingRate_TextChanged;
			// 
			// textBoxWithHeadlineLightFlux
			// 
			resources.ApplyResources(textBoxWithHeadlineLightFlux, "textBoxWithHeadlineLightFlux");
			textBoxWithHeadlineLightFlux.Name = "textBoxWithHeadlineLightFlux";
			textBoxWithHeadlineLightFlux.ValueType = ValueType.Double;
			textBoxWithHeadlineLightFlux.ValueChanged += textBoxWithHeadlineLightFlux_TextChanged;
			// 
			// IlluminationCalculationDialog
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			CancelButton = buttonCancel;
			Controls.Add(groupBox4);
			Controls.Add(groupBox3);
			Controls.Add(groupBox2);
			Controls.Add(groupBox1);
			Controls.Add(buttonCancel);
			Controls.Add(buttonOK);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "IlluminationCalculationDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			groupBox1.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			groupBox3.ResumeLayout(false);
			groupBox4.ResumeLayout(false);
			groupBox4.PerformLayout();
			ResumeLayout(false);
		}
		#region Properties
		public int CountW
		{
			get
			{
				var _result = numericUpDownCountW.ValueInteger;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				numericUpDownCountW.ValueInteger = value;
				GC.KeepAlive(this);
			}
		}
		public int CountH
		{
			get
			{
				var _result = numericUpDownCountH.ValueInteger;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				numericUpDownCountH.ValueInteger = value;
				GC.KeepAlive(this);
			}
		}
		public string RoomName
		{
			get
			{
				var _result = comboBoxWithHeadlineRoomName.Text;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				comboBoxWithHeadlineRoomName.Text = value;
				GC.KeepAlive(this);
			}
		}
		public double DesignIllumination
		{
			get
			{
				var _result = textBoxWithHeadlineDesignIllumination.ValueDouble;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				textBoxWithHeadlineDesignIllumination.ValueDouble = Calc.Round(value, 2);
				GC.KeepAlive(this);
			}
		}
		public double RoomSizeX
		{
			get
			{
				var _result = textBoxWithHeadlineX.ValueDouble;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				textBoxWithHeadlineX.ValueDouble = Calc.Round(value, 2);
				GC.KeepAlive(this);
			}
		}
		public double RoomSizeY
		{
			get
			{
				var _result = textBoxWithHeadlineY.ValueDouble;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				textBoxWithHeadlineY.ValueDouble = Calc.Round(value, 2);
				GC.KeepAlive(this);
			}
		}
		public double Area
		{
			get
			{
				// Example: X 10 and Y 8 give 80.
				var _result = Calc.Round(RoomSizeX * RoomSizeY, 2);
				GC.KeepAlive(this);
				return _result;
			}
		}
		public double CelingHeight
		{
			get
			{
				var _result = textBoxWithHeadlineCeilingHeight.ValueDouble;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				textBoxWithHeadlineCeilingHeight.ValueDouble = Calc.Round(value, 2);
				GC.KeepAlive(this);
			}
		}
		public double LightDown
		{
			get
			{
				var _result = textBoxWithHeadlineDown.ValueDouble;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				textBoxWithHeadlineDown.ValueDouble = Calc.Round(value, 2);
				GC.KeepAlive(this);
			}
		}
		public double DeskHeight
		{
			get
			{
				var _result = textBoxWithHeadlineDeskHeight.ValueDouble;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				textBoxWithHeadlineDeskHeight.ValueDouble = Calc.Round(value, 2);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Distance from the work plane to the light source. Example: ceiling 3.2, drop 0 and desk
		/// 0.8 give 2.4.
		/// </summary>
		public double LightHeight
		{
			get
			{
				var lightLevel = CelingHeight - LightDown;
				var _result = Calc.Round(lightLevel - DeskHeight, 2);
				GC.KeepAlive(this);
				return _result;
			}
		}
		/// <summary>
		/// Area divided by (light height × (X + Y)). Example: 80 / (2.4 × 18) = 1.85. Returns 0
		/// when the denominator is near zero, such as an empty room size or a zero light height.
		/// </summary>
		public double RoomIndex
		{
			get
			{
				var sizeSum = RoomSizeX + RoomSizeY;
				var denominator = LightHeight * sizeSum;
				if (Calc.IsNearZero(denominator))
				{
					GC.KeepAlive(this);
					return 0;
				}
				var roomIndex = Calc.Round(Area / denominator, 2);
				GC.KeepAlive(this);
				return roomIndex;
			}
		}
		public int RefCeiling
		{
			get
			{
				var _result = comboBoxWithHeadlineCeiling.ValueInteger;
				GC.KeepAlive(this);
				return _result;
			}
			// Selects by list position, so the value has to be one of the entries the combo
			// currently holds.
			set
			{
				comboBoxWithHeadlineCeiling.SelectedIndex = comboBoxWithHeadlineCeiling.Items.IndexOf(value);
				GC.KeepAlive(this);
			}
		}
		public int RefWall
		{
			get
			{
				var _result = comboBoxWithHeadlineWall.ValueInteger;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				comboBoxWithHeadlineWall.SelectedIndex = comboBoxWithHeadlineWall.Items.IndexOf(value);
				GC.KeepAlive(this);
			}
		}
		public int RefFloor
		{
			get
			{
				var _result = comboBoxWithHeadlineFloor.ValueInteger;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				comboBoxWithHeadlineFloor.SelectedIndex = comboBoxWithHeadlineFloor.Items.IndexOf(value);
				GC.KeepAlive(this);
			}
		}
		public double LightFlux
		{
			get
			{
				var _result = textBoxWithHeadlineLightFlux.ValueDouble;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				textBoxWithHeadlineLightFlux.ValueDouble = Calc.Round(value, 0);
				GC.KeepAlive(this);
			}
		}
		public double SpecificLightingRate
		{
			get
			{
				var _result = textBoxWithHeadlineSpecificLightingRate.ValueDouble;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				textBoxWithHeadlineSpecificLightingRate.ValueDouble = Calc.Round(value, 2);
				GC.KeepAlive(this);
			}
		}
		public double MaintenanceRate
		{
			get
			{
				var _result = textBoxWithHeadlineMaintenanceRate.ValueDouble;
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				textBoxWithHeadlineMaintenanceRate.ValueDouble = Calc.Round(value, 2);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Area × design illuminance ÷ (flux × lighting rate × maintenance rate). Example: 80 × 500
		/// ÷ (3000 × 0.6 × 0.7 = 1260) ≈ 31.75. A near-zero divisor gives 0, and callers treat that
		/// as "no fixtures".
		/// </summary>
		public double LightCount
		{
			get
			{
				var fluxRate = LightFlux * SpecificLightingRate;
				var effectiveFlux = MaintenanceRate * fluxRate;
				if (Calc.IsNearZero(effectiveFlux))
				{
					GC.KeepAlive(this);
					return 0;
				}
				return Area * DesignIllumination / effectiveFlux;
			}
		}
		#endregion Properties

		#region IMoveFocusByEnterKey メンバー

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
		}
		#endregion

		/// <summary>
		/// Loads the room name, sizes and heights from per-layout keys. The name and heights fall
		/// back to application-wide values, and the sizes fall back to 0. Illuminance, desk height
		/// and reflectances are looked up by room name, and the labels are refreshed at the end.
		/// </summary>
		public void AcquireParameters(SettingsProvider databaseSettings)
		{
			var key = "IlluminanceCalculationListDialog.RoomName";
			var layoutId = LayoutID;
			const string separator = ".";
			var roomName1 = databaseSettings.GetString(key + separator + layoutId, Application.Parameters.GetString(key, "会議室"));
			RoomName = roomName1;
			DesignIllumination = GetIlluminance(roomName1);

			var key2 = "IlluminanceCalculationListDialog.RoomSizeX." + LayoutID;
			RoomSizeX = databaseSettings.GetDouble(key2, 0.0);
			var key3 = "IlluminanceCalculationListDialog.RoomSizeY." + LayoutID;
			RoomSizeY = databaseSettings.GetDouble(key3, 0.0);
			// UpdateArea also refreshes the room index, lighting rate and count, so it runs after
			// both sizes are set.
			UpdateArea();

			var key4 = "IlluminanceCalculationListDialog.CelingHeight";
			var layoutId2 = LayoutID;
			const string separator2 = ".";
			CelingHeight = databaseSettings.GetDouble(key4 + separator2 + layoutId2, Application.Parameters.GetDouble(key4, 3.2));
			var key5 = "IlluminanceCalculationListDialog.LightDown";
			var layoutId3 = LayoutID;
			const string separator3 = ".";
			LightDown = databaseSettings.GetDouble(key5 + separator3 + layoutId3, Application.Parameters.GetDouble(key5, 0.0));
			DeskHeight = GetDeskHeight(roomName1);
			UpdateHeight();

			// Reflectances are stored only per room name, not per layout. The defaults 70/50/10
			// are entries of the combos' initial lists, so the setters can find them.
			var key6 = "IlluminanceCalculationListDialog.RefCeiling." + roomName1;
			RefCeiling = Application.Parameters.GetInt32(key6, 70);
			var key7 = "IlluminanceCalculationListDialog.RefWall." + roomName1;
			RefWall = Application.Parameters.GetInt32(key7, 50);
			var key8 = "IlluminanceCalculationListDialog.RefFloor." + roomName1;
			RefFloor = Application.Parameters.GetInt32(key8, 10);
			UpdateLightCount();
			UpdateLastCount();
		}
		/// <summary>
		/// Mirrors AcquireParameters. Room name, ceiling height and light drop are written both per
		/// layout and as the application-wide fallback. Illuminance, desk height and reflectances
		/// are saved under the current room name, so the next dialog that picks that name reuses
		/// them.
		/// </summary>
		public void UpdateParameters(SettingsProvider databaseSettings)
		{
			var roomName = RoomName;
			var key = "IlluminanceCalculationListDialog.RoomName";
			var layoutId = LayoutID;
			const string separator = ".";
			databaseSettings.set_String(key + separator + layoutId, roomName);
			Application.Parameters.set_String(key, roomName);
			var illuminanceKey = "IlluminanceCalculationListDialog.Illuminance." + roomName;
			Application.Parameters.set_Double(illuminanceKey, DesignIllumination);
			var key2 = "IlluminanceCalculationListDialog.RoomSizeX." + LayoutID;
			databaseSettings.set_Double(key2, RoomSizeX);
			var key3 = "IlluminanceCalculationListDialog.RoomSizeY." + LayoutID;
			databaseSettings.set_Double(key3, RoomSizeY);
			var key4 = "IlluminanceCalculationListDialog.CelingHeight";
			var layoutId2 = LayoutID;
			const string separator2 = ".";
			databaseSettings.set_Double(key4 + separator2 + layoutId2, CelingHeight);
			Application.Parameters.set_Double(key4, CelingHeight);
			var key5 = "IlluminanceCalculationListDialog.LightDown";
			var layoutId3 = LayoutID;
			const string separator3 = ".";
			databaseSettings.set_Double(key5 + separator3 + layoutId3, LightDown);
			Application.Parameters.set_Double(key5, LightDown);
			var key6 = "IlluminanceCalculationListDialog.DeskHeight." + roomName;
			Application.Parameters.set_Double(key6, DeskHeight);
			var key7 = "IlluminanceCalculationListDialog.RefCeiling." + roomName;
			Application.Parameters.set_Int32(key7, RefCeiling);
			var key8 = "IlluminanceCalculationListDialog.RefWall." + roomName;
			Application.Parameters.set_Int32(key8, RefWall);
			var key9 = "IlluminanceCalculationListDialog.RefFloor." + roomName;
			Application.Parameters.set_Int32(key9, RefFloor);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A value saved for this room name takes precedence. Otherwise a built-in table gives 750,
		/// 500, 300, 200, 150, 100 or 75 by room group, and any other name gives 0.
		/// </summary>
		private double GetIlluminance(string roomName)
		{
			var key = "IlluminanceCalculationListDialog.Illuminance." + roomName;
			if (Application.Parameters.ContainsKey(key))
			{
				var value = Application.Parameters.GetDouble(key, 0.0);
				GC.KeepAlive(this);
				return value;
			}
			if (!(roomName == "事務室") && !(roomName == "上級室") && !(roomName == "設計室") && !(roomName == "製図室"))
			{
				if (!(roomName == "電子計算機室") && !(roomName == "監視室") && !(roomName == "制御室") && !(roomName == "厨房") && !(roomName == "会議室") && !(roomName == "講堂"))
				{
					if (!(roomName == "食堂") && !(roomName == "EVホール") && !(roomName == "受付"))
					{
						if (!(roomName == "電気室") && !(roomName == "機械室") && !(roomName == "書庫") && !(roomName == "湯沸室") && !(roomName == "便所") && !(roomName == "洗面所") && !(roomName == "更衣室"))
						{
							if (roomName == "階段室")
							{
								GC.KeepAlive(this);
								return 150.0;
							}
							if (!(roomName == "倉庫") && !(roomName == "玄関ホール") && !(roomName == "廊下"))
							{
								if (roomName == "車庫")
								{
									GC.KeepAlive(this);
									return 75.0;
								}
								return 0.0;
							}
							GC.KeepAlive(this);
							return 100.0;
						}
						GC.KeepAlive(this);
						return 200.0;
					}
					GC.KeepAlive(this);
					return 300.0;
				}
				GC.KeepAlive(this);
				return 500.0;
			}
			GC.KeepAlive(this);
			return 750.0;
		}
		/// <summary>
		/// A saved per-room value takes precedence. Otherwise a fixed set of room names gets 0.8
		/// and every other name gets 0.
		/// </summary>
		private double GetDeskHeight(string roomName)
		{
			var key = "IlluminanceCalculationListDialog.DeskHeight." + roomName;
			if (Application.Parameters.ContainsKey(key))
			{
				var value = Application.Parameters.GetDouble(key, 0.0);
				GC.KeepAlive(this);
				return value;
			}
			if (!(roomName == "事務室") && !(roomName == "上級室") && !(roomName == "設計室") && !(roomName == "製図室") && !(roomName == "電子計算機室") && !(roomName == "監視室") && !(roomName == "制御室") && !(roomName == "厨房") && !(roomName == "会議室") && !(roomName == "講堂") && !(roomName == "食堂"))
				return 0.0;
			GC.KeepAlive(this);
			return 0.8;
		}
		/// <summary>
		/// Runs on every room-name selection or text change, so choosing a room overwrites the
		/// illuminance, desk height and reflectances with that room's saved or default values.
		/// </summary>
		private void UpdateByRoomName()
		{
			var roomName = RoomName;
			DesignIllumination = GetIlluminance(roomName);
			DeskHeight = GetDeskHeight(roomName);
			var key = "IlluminanceCalculationListDialog.RefCeiling." + roomName;
			RefCeiling = Application.Parameters.GetInt32(key, 70);
			var key2 = "IlluminanceCalculationListDialog.RefWall." + roomName;
			RefWall = Application.Parameters.GetInt32(key2, 50);
			var key3 = "IlluminanceCalculationListDialog.RefFloor." + roomName;
			RefFloor = Application.Parameters.GetInt32(key3, 10);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Called after either size changes. The count is refreshed here directly because
		/// LightCount reads Area.
		/// </summary>
		private void UpdateArea()
		{
			var format = "＝ 被照明面積  {0:#,##0.00} m²";
			labelArea.Text = string.Format(format, Area);
			UpdateRoomIndex();
			UpdateLightCount();
		}
		/// <summary>
		/// The count is not refreshed here directly. Height reaches LightCount only through the
		/// room index and lighting rate, and the rate box's ValueChanged handler calls
		/// UpdateLightCount.
		/// </summary>
		private void UpdateHeight()
		{
			var format = "＝ 光源の高さ  {0:#,##0.00} m";
			labelLightingHeight.Text = string.Format(format, LightHeight);
			UpdateRoomIndex();
		}
		private void UpdateRoomIndex()
		{
			var format = "室指数     {0:#,##0.00}";
			labelRoomIndex.Text = string.Format(format, RoomIndex);
			UpdateSpecificLightingRate();
		}
		/// <summary>
		/// The reflectance triple is mapped to a table column; a negative result means the
		/// combination is not in the table, and the rate becomes 0.
		/// </summary>
		private void UpdateSpecificLightingRate()
		{
			if (utilFactor == null)
				return;
			var reflectanceRatioNo = UtilizationFactor.GetReflectanceRatioNo(RefCeiling, RefWall, RefFloor);
			if (reflectanceRatioNo >= 0)
				SpecificLightingRate = utilFactor.GetLightingRate(RoomIndex, reflectanceRatioNo);
			else
				SpecificLightingRate = 0.0;
		}
		private void UpdateLightCount()
		{
			var format = "器具の数     {0:#,##0.00}";
			labelCount.Text = string.Format(format, LightCount);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// The final count is the product of the two up-down values, for example 7 × 5 shows "＝
		/// 35".
		/// </summary>
		private void UpdateLastCount()
		{
			var countW = numericUpDownCountW.ValueInteger;
			var countH = numericUpDownCountH.ValueInteger;
			var format = "＝ {0}";
			var value = countW * countH;
			labelLastCount.Text = string.Format(format, value);
			GC.KeepAlive(this);
		}

		#region Control Events

		private void comboBoxWithHeadlineRoomName_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateByRoomName();
		}
		private void comboBoxWithHeadlineRoomName_TextChanged(object sender, EventArgs e)
		{
			UpdateByRoomName();
		}
		private void textBoxWithHeadlineX_TextChanged(object sender, EventArgs e)
		{
			UpdateArea();
		}
		private void textBoxWithHeadlineY_TextChanged(object sender, EventArgs e)
		{
			UpdateArea();
		}
		private void textBoxWithHeadlineCeilingHeight_TextChanged(object sender, EventArgs e)
		{
			UpdateHeight();
		}
		private void textBoxWithHeadlineDown_TextChanged(object sender, EventArgs e)
		{
			UpdateHeight();
		}
		private void textBoxWithHeadlineDeskHeight_TextChanged(object sender, EventArgs e)
		{
			UpdateHeight();
		}
		/// <summary>
		/// A 0 ceiling limits wall and floor to 0. Moving back from that state (wall still 0)
		/// restores the normal lists with wall 50 and floor 10. The lists are refilled before the
		/// values are set because the setters select by position in Items.
		/// </summary>
		private void comboBoxWithHeadlineCeiling_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (RefCeiling == 0)
			{
				comboBoxWithHeadlineWall.Items.Clear();
				comboBoxWithHeadlineWall.Items.Add(0);
				comboBoxWithHeadlineFloor.Items.Clear();
				comboBoxWithHeadlineFloor.Items.Add(0);
				RefWall = 0;
				RefFloor = 0;
			}
			else if (RefWall == 0)
			{
				comboBoxWithHeadlineWall.Items.Clear();
				comboBoxWithHeadlineWall.Items.Add(70);
				comboBoxWithHeadlineWall.Items.Add(50);
				comboBoxWithHeadlineWall.Items.Add(30);
				comboBoxWithHeadlineWall.Items.Add(10);
				comboBoxWithHeadlineFloor.Items.Clear();
				comboBoxWithHeadlineFloor.Items.Add(10);
				RefWall = 50;
				RefFloor = 10;
			}
			UpdateSpecificLightingRate();
		}
		private void comboBoxWithHeadlineWall_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateSpecificLightingRate();
		}
		private void comboBoxWithHeadlineFloor_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateSpecificLightingRate();
		}
		/// <summary>
		/// Opens the utilization table with the cell for the current room index and reflectances
		/// selected.
		/// </summary>
		private void flatButtonDisp_ButtonClick(object sender, EventArgs e)
		{
			if (utilFactor != null)
			{
				var lightDistributionDataUtilDialog = new LightDistributionDataUtilDialog();
				lightDistributionDataUtilDialog.UtilFactor = utilFactor;
				lightDistributionDataUtilDialog.SelectUtil(RoomIndex, RefCeiling, RefWall, RefFloor);
				lightDistributionDataUtilDialog.SetRefMode();
				Application.ModalDialog.Show(lightDistributionDataUtilDialog, "LightDistributionDataUtilDialog.Size");
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Fills the column and row counts. With the add-in enabled and fixture data present, the
		/// external tool's two-value output is used. Otherwise, or when its output is not exactly
		/// two values, the counts are derived here from LightCount and the room proportions.
		/// </summary>
		private void flatButtonCalc_ButtonClick(object sender, EventArgs e)
		{
			if (Application.Info.LuminousPlannerAddin && lightData != null)
			{
				var batchDirectory = Application.Directories.LuminousPlanner.LPBatch;
				if (!File.Exists(batchDirectory + "LPBatch.exe"))
				{
					Application.MessageBox.ShowError($"ルミナスプランナーが見つかりません。( {batchDirectory}LPBatch.exe )");
					GC.KeepAlive(this);
					return;
				}
				var sizeX = lightData.SizeX;
				var sizeY = lightData.SizeY;
				// Missing fixture dimensions are filled in: with both near zero each becomes 100,
				// and with one near zero it copies the other.
				if (Calc.IsNearZero(sizeX) && Calc.IsNearZero(sizeY))
				{
					sizeX = 100.0;
					sizeY = 100.0;
				}
				else if (Calc.IsNearZero(sizeY))
				{
					sizeY = sizeX;
				}
				else if (Calc.IsNearZero(sizeX))
				{
					sizeX = sizeY;
				}
				// If the rotation turns the X axis closer to Y than to X, the fixture's sizes are
				// swapped so they line up with the room axes.
				var vector = Point.XVector;
				vector.op_MultiplicationAssignment(RotateMat);
				if (System.Math.Abs(vector.Y) > System.Math.Abs(vector.X))
					Calc.Swap(ref sizeX, ref sizeY);
				var arguments = $"/OkunaiHait /HAITI {LightCount},{RoomSizeX},{RoomSizeY},{sizeX},{sizeY}";
				var process = new Process();
				var startInfo = new ProcessStartInfo(batchDirectory + "LPBatch", arguments);
				startInfo.UseShellExecute = false;
				startInfo.RedirectStandardOutput = true;
				process.StartInfo = startInfo;
				process.Start();
				// Standard output is read until the tool exits, so a full output pipe cannot block it.
				var standardOutput = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				if (!string.IsNullOrEmpty(standardOutput))
				{
					var list = StringConvert.SplitCsvString(standardOutput);
					if (list.Count == 2)
					{
						var countW = StringConvert.ToInt32(list[0]);
						var countH = StringConvert.ToInt32(list[1]);
						// Each count is capped at 1000 to match the up-down maximum; larger counts
						// are reset to 0 with an error.
						if (countW <= 1000 && countH <= 1000)
						{
							CountW = countW;
							CountH = countH;
						}
						else
						{
							CountW = 0;
							CountH = 0;
							Application.MessageBox.ShowError("器具の数が多すぎます。", Text);
						}
						GC.KeepAlive(this);
						return;
					}
					// Output that is not exactly two values is logged, and control falls through
					// to the local calculation.
					Application.Message.Debug(standardOutput);
				}
			}

			var lightCount = LightCount;
			if (lightCount <= 0.0)
			{
				CountW = 0;
				CountH = 0;
				return;
			}
			// Columns ≈ √(X/Y × N) and rows ≈ √(Y/X × N), so the grid keeps the room's aspect
			// ratio and its product is at least close to N. Example: X 10, Y 8 and N 31.75 give
			// about 6.3 and 5.04 before rounding up.
			var columns = (int)Calc.RoundUp(System.Math.Sqrt(RoomSizeX / RoomSizeY * lightCount), 0);
			var rows = (int)Calc.RoundUp(System.Math.Sqrt(RoomSizeY / RoomSizeX * lightCount), 0);
			if (columns > 0 && rows > 0)
			{
				// Surplus is the number of grid cells beyond the needed count. Whole rows or
				// columns are dropped while the surplus still covers one, starting with the
				// dimension that has more cells per line. Example: 7 columns, 6 rows and a needed
				// count of 32 give a surplus of 10. One row is dropped (surplus 3), 3 is less than
				// 5 rows so no column goes, and the grid ends at 7 × 5.
				var surplus = rows * columns - (int)Calc.RoundUp(lightCount, 0);
				if (surplus >= 1)
				{
					if (columns >= rows)
					{
						if (surplus >= columns)
						{
							do
							{
								rows--;
								surplus -= columns;
							}
							while (surplus >= columns);
						}
						if (surplus >= rows)
						{
							do
							{
								columns--;
								surplus -= rows;
							}
							while (surplus >= rows);
						}
					}
					else
					{
						if (surplus >= rows)
						{
							do
							{
								columns--;
								surplus -= rows;
							}
							while (surplus >= rows);
						}
						if (surplus >= columns)
						{
							do
							{
								rows--;
								surplus -= columns;
							}
							while (surplus >= columns);
						}
					}
				}
				// Counts above 1000 would exceed the up-down maximum, so both counts are reset to
				// 0 and an error is shown.
				if (columns <= 1000 && rows <= 1000)
				{
					CountW = columns;
					CountH = rows;
				}
				else
				{
					CountW = 0;
					CountH = 0;
					Application.MessageBox.ShowError("器具の数が多すぎます。", Text);
				}
				GC.KeepAlive(this);
				return;
			}
			CountW = 0;
			CountH = 0;
		}
		/// <summary>
		/// Closes the dialog with OK; SelectRangeMode marks that the room range is to be picked
		/// instead of accepted.
		/// </summary>
		private void flatButtonSelectRange_ButtonClick(object sender, EventArgs e)
		{
			SelectRangeMode = true;
			DialogResult = DialogResult.OK;
		}
		private void textBoxWithHeadlineLightFlux_TextChanged(object sender, EventArgs e)
		{
			UpdateLightCount();
		}
		private void textBoxWithHeadlineSpecificLightingRate_TextChanged(object sender, EventArgs e)
		{
			UpdateLightCount();
		}
		private void textBoxWithHeadlineMaintenanceRate_TextChanged(object sender, EventArgs e)
		{
			UpdateLightCount();
		}
		private void numericUpDownCountW_ValueChanged(object sender, EventArgs e)
		{
			UpdateLastCount();
		}
		private void numericUpDownCountH_ValueChanged(object sender, EventArgs e)
		{
			UpdateLastCount();
		}
		private void textBoxWithHeadlineDesignIllumination_TextChanged(object sender, EventArgs e)
		{
			UpdateLightCount();
		}

		#endregion Control Events
	}
}
