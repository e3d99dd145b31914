/*
 * A drop-down form that lets the user edit the interference check settings held in
 * Application.InterferenceSettings, spread over four tab pages. OnShown copies every stored flag
 * and clearance value into the controls. It then calls the dependency handlers so each dependent
 * control starts with the right Enabled state. OnClosed writes every control back into the same
 * settings object, so any way of closing the form, Escape included, commits what is on screen. The
 * clearance part is a grid of three source rows (pipe, duct, electric) by thirteen target columns.
 * The loops in OnShown and OnClosed reach it through three arrays indexed by the integer value of
 * ClearanceType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The form is registered with FormManager while shown and removed when closed; it holds no
	/// settings of its own between openings.
	/// </summary>
	public class InterferenceOptionDlg : global::System.Windows.Forms.Form
	{
		private global::System.Windows.Forms.CheckBox checkBoxBeam;

		private global::System.Windows.Forms.CheckBox checkBoxSteel;

		private global::System.Windows.Forms.CheckBox checkBoxPillar;

		private global::System.Windows.Forms.CheckBox checkBoxGeneral;

		private global::System.Windows.Forms.CheckBox checkBoxMachine;

		private global::System.Windows.Forms.CheckBox checkBoxFloor;

		private global::System.Windows.Forms.CheckBox checkBoxWall;

		private global::System.Windows.Forms.CheckBox checkBoxArchitecture;

		private global::ValleLia.Forms.Controls.HelpIcon helpIcon1;

		private global::System.Windows.Forms.CheckBox checkBoxCeiling;

		private global::System.Windows.Forms.CheckBox checkBoxFooting;

		private global::System.Windows.Forms.CheckBox checkBoxPipe;

		private global::System.Windows.Forms.CheckBox checkBoxDuct;

		private global::System.Windows.Forms.CheckBox checkBoxFlexibleDuct;

		private global::System.Windows.Forms.CheckBox checkBoxElectric;

		private global::System.Windows.Forms.CheckBox checkBoxFitting;

		private global::System.Windows.Forms.CheckBox checkBoxDiffuser;

		private global::System.Windows.Forms.CheckBox checkBoxSprinkler;

		private global::System.Windows.Forms.CheckBox checkBoxExternal;

		private global::System.Windows.Forms.CheckBox checkBoxLayer;

		private global::System.Windows.Forms.GroupBox groupBox3;

		private global::System.Windows.Forms.RadioButton radioButtonNone;

		private global::System.Windows.Forms.RadioButton radioButtonGroup;

		private global::System.Windows.Forms.CheckBox checkBoxSupport;

		private global::System.Windows.Forms.CheckBox checkBoxRoof;

		private global::System.Windows.Forms.CheckBox checkBoxLayerGroup;

		private global::System.Windows.Forms.CheckBox checkBoxFixture;

		private global::System.Windows.Forms.CheckBox checkBoxEachOtherUserParts;

		private global::System.Windows.Forms.CheckBox checkBoxEachOtherMachine;

		private global::System.Windows.Forms.CheckBox checkBoxUserParts;

		private global::System.Windows.Forms.CheckBox checkBoxIncludeResistCover;

		private global::System.Windows.Forms.CheckBox checkBoxMeterBox;

		private global::System.Windows.Forms.CheckBox checkBoxLightGaugeSteel;

		private global::System.Windows.Forms.CheckBox checkBoxSameLayer;

		private global::System.Windows.Forms.CheckBox checkBoxArchitectureLayer;

		private global::System.Windows.Forms.CheckBox checkBoxMachineFoundation;

		private global::System.Windows.Forms.CheckBox checkBoxEachOtherSupport;

		private global::System.Windows.Forms.TabControl tabControl1;

		private global::System.Windows.Forms.TabPage tabPage1;

		private global::System.Windows.Forms.TabPage tabPage2;

		private global::System.Windows.Forms.TabPage tabPage3;

		private global::System.Windows.Forms.TabPage tabPage4;

		private global::System.Windows.Forms.CheckBox checkBoxIncludeInsulation;

		private global::System.Windows.Forms.CheckBox checkBoxEachRootRefrigerantPipeRack;

		private global::System.Windows.Forms.CheckBox checkBoxCollectingPipe;

		private global::System.Windows.Forms.CheckBox checkBoxCell;

		private global::System.Windows.Forms.CheckBox checkBoxRefrigerantPipeRack;

		private global::System.Windows.Forms.CheckBox checkBoxPipeRoot;

		private global::System.Windows.Forms.CheckBox checkBoxElectricRoot;

		private global::System.Windows.Forms.CheckBox checkBoxDuctRoot;

		private global::System.Windows.Forms.CheckBox checkBoxDuctSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxPipeSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxBeamSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxPillarSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxMachineSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxElectricSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxCeilingSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxFloorSeparation;

		private global::ValleLia.Forms.Controls.HelpIcon helpIcon2;

		private global::ValleLia.Forms.Controls.HelpIcon helpIcon3;

		private global::ValleLia.Forms.Controls.HelpIcon helpIcon4;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootFloor;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootCeiling;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootPillar;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootBeam;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootMachine;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootElectric;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootDuct;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootPipe;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootPipe;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootPipe;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootFloor;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootCeiling;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootPillar;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootBeam;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootMachine;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootElectric;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootDuct;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootFloor;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootCeiling;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootPillar;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootBeam;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootMachine;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootElectric;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootDuct;

		private global::System.Windows.Forms.Label label1;

		private global::System.Windows.Forms.Label label2;

		private global::System.Windows.Forms.CheckBox checkBoxEachOtherMaintenanceSpace;

		private global::System.Windows.Forms.CheckBox checkBoxMaintenanceSpace;

		private global::System.Windows.Forms.CheckBox checkBoxBeamPenetrationArea;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootFooting;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootFooting;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootFooting;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootRoofTop;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootRoofTop;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootRoofTop;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootRoof;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootRoof;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootRoof;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootWall;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootWall;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootWall;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxElectricRootFloorTop;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxDuctRootFloorTop;

		private global::ValleLia.Forms.Controls.ValueBox valueBoxPipeRootFloorTop;

		private global::System.Windows.Forms.CheckBox checkBoxFootingSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxRoofTopSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxRoofSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxWallSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxFloorTopSeparation;

		private global::System.Windows.Forms.CheckBox checkBoxExternalEachOther;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private global::System.ComponentModel.Container components;

		/// <summary>
		/// Row switches of the clearance grid, in the order pipe, duct, electric. The position in
		/// this array is the ClearanceType integer used by EnableClearanceBase and by the first
		/// index of clearanceValueBoxes.
		/// </summary>
		private global::System.Windows.Forms.CheckBox[] clearanceEnableBaseCheckBoxes;

		/// <summary>
		/// Column switches of the clearance grid, thirteen entries. Their order must match the
		/// inner arrays of clearanceValueBoxes, because the same ClearanceType integer selects a
		/// column switch here and a value box there.
		/// </summary>
		private global::System.Windows.Forms.CheckBox[] clearanceEnableTargetCheckBoxes;

		/// <summary>
		/// Jagged grid of clearance inputs: three rows, each holding thirteen boxes in the same
		/// column order as clearanceEnableTargetCheckBoxes. The value box at [row][column] is read
		/// and written through Clearance(rowType, columnType).
		/// </summary>
		private global::ValleLia.Forms.Controls.ValueBox[][] clearanceValueBoxes;

		/// <summary>
		/// Builds the controls and then the three lookup arrays. The arrays can only be filled
		/// after InitializeComponent, because before that the fields they copy are still null.
		/// </summary>
		public InterferenceOptionDlg()
		{
			// If construction throws after the controls are created, the finally block disposes
			// the form so its handles are not left behind; succeeded is set only once all arrays are
			// built.
			bool succeeded = false;
			try
			{
				this.InitializeComponent();
				// This replaces the border style None set inside InitializeComponent, so the shown
				// form gets a fixed tool-window frame.
				this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedToolWindow;
				// Applies the application's default font after the designer layout has been built,
				// so the font reaches controls that already exist.
				global::ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				// Index 0 is pipe, 1 is duct and 2 is electric. Reordering these without matching
				// ClearanceType would load each row's switch from another type's setting.
				this.clearanceEnableBaseCheckBoxes = new global::System.Windows.Forms.CheckBox[]
				{
					this.checkBoxPipeRoot,
					this.checkBoxDuctRoot,
					this.checkBoxElectricRoot
				};
				// Thirteen column switches. For example, index 4 is the beam column, matching
				// valueBoxPipeRootBeam at position 4 of the first inner array below.
				this.clearanceEnableTargetCheckBoxes = new global::System.Windows.Forms.CheckBox[]
				{
					this.checkBoxPipeSeparation,
					this.checkBoxDuctSeparation,
					this.checkBoxElectricSeparation,
					this.checkBoxMachineSeparation,
					this.checkBoxBeamSeparation,
					this.checkBoxPillarSeparation,
					this.checkBoxCeilingSeparation,
					this.checkBoxFloorSeparation,
					this.checkBoxFloorTopSeparation,
					this.checkBoxWallSeparation,
					this.checkBoxRoofSeparation,
					this.checkBoxRoofTopSeparation,
					this.checkBoxFootingSeparation
				};
				// Row order must equal clearanceEnableBaseCheckBoxes, and column order must equal
				// clearanceEnableTargetCheckBoxes. Example: clearanceValueBoxes[1][3] is
				// valueBoxDuctRootMachine, and it pairs with checkBoxDuctRoot and
				// checkBoxMachineSeparation.
				this.clearanceValueBoxes = new global::ValleLia.Forms.Controls.ValueBox[][]
				{
					new global::ValleLia.Forms.Controls.ValueBox[]
					{
						this.valueBoxPipeRootPipe,
						this.valueBoxPipeRootDuct,
						this.valueBoxPipeRootElectric,
						this.valueBoxPipeRootMachine,
						this.valueBoxPipeRootBeam,
						this.valueBoxPipeRootPillar,
						this.valueBoxPipeRootCeiling,
						this.valueBoxPipeRootFloor,
						this.valueBoxPipeRootFloorTop,
						this.valueBoxPipeRootWall,
						this.valueBoxPipeRootRoof,
						this.valueBoxPipeRootRoofTop,
						this.valueBoxPipeRootFooting
					},
					new global::ValleLia.Forms.Controls.ValueBox[]
					{
						this.valueBoxDuctRootPipe,
						this.valueBoxDuctRootDuct,
						this.valueBoxDuctRootElectric,
						this.valueBoxDuctRootMachine,
						this.valueBoxDuctRootBeam,
						this.valueBoxDuctRootPillar,
						this.valueBoxDuctRootCeiling,
						this.valueBoxDuctRootFloor,
						this.valueBoxDuctRootFloorTop,
						this.valueBoxDuctRootWall,
						this.valueBoxDuctRootRoof,
						this.valueBoxDuctRootRoofTop,
						this.valueBoxDuctRootFooting
					},
					new global::ValleLia.Forms.Controls.ValueBox[]
					{
						this.valueBoxElectricRootPipe,
						this.valueBoxElectricRootDuct,
						this.valueBoxElectricRootElectric,
						this.valueBoxElectricRootMachine,
						this.valueBoxElectricRootBeam,
						this.valueBoxElectricRootPillar,
						this.valueBoxElectricRootCeiling,
						this.valueBoxElectricRootFloor,
						this.valueBoxElectricRootFloorTop,
						this.valueBoxElectricRootWall,
						this.valueBoxElectricRootRoof,
						this.valueBoxElectricRootRoofTop,
						this.valueBoxElectricRootFooting
					}
				};
				// Reached only when every array is assigned; an exception earlier leaves the flag
				// false for the finally block.
				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					// Releases the partly built form before the exception continues, so the caller
					// never receives a half-made instance.
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Creates every control, lays each out from the resource manager under its own name, and
		/// places it on one of four tab pages. Layout is suspended throughout and resumed at the
		/// end. Every root and separation switch starts checked. Its CheckedChanged handler is
		/// attached only after that default is set, so no handler runs during construction. Most
		/// other check boxes keep the CheckBox default of unchecked. Each help icon gets a
		/// PageName, and the form itself is set borderless, without a control box and hidden from
		/// the taskbar.
		/// </summary>
		private void InitializeComponent()
		{
			global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Drawing.InterferenceOptionDlg));
			this.checkBoxEachOtherSupport = new global::System.Windows.Forms.CheckBox();
			this.checkBoxMachineFoundation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxLightGaugeSteel = new global::System.Windows.Forms.CheckBox();
			this.checkBoxMeterBox = new global::System.Windows.Forms.CheckBox();
			this.checkBoxIncludeResistCover = new global::System.Windows.Forms.CheckBox();
			this.checkBoxUserParts = new global::System.Windows.Forms.CheckBox();
			this.checkBoxEachOtherUserParts = new global::System.Windows.Forms.CheckBox();
			this.checkBoxEachOtherMachine = new global::System.Windows.Forms.CheckBox();
			this.checkBoxFixture = new global::System.Windows.Forms.CheckBox();
			this.checkBoxRoof = new global::System.Windows.Forms.CheckBox();
			this.checkBoxSprinkler = new global::System.Windows.Forms.CheckBox();
			this.checkBoxFitting = new global::System.Windows.Forms.CheckBox();
			this.checkBoxCeiling = new global::System.Windows.Forms.CheckBox();
			this.checkBoxBeam = new global::System.Windows.Forms.CheckBox();
			this.checkBoxSupport = new global::System.Windows.Forms.CheckBox();
			this.checkBoxSteel = new global::System.Windows.Forms.CheckBox();
			this.checkBoxDiffuser = new global::System.Windows.Forms.CheckBox();
			this.checkBoxFooting = new global::System.Windows.Forms.CheckBox();
			this.checkBoxPillar = new global::System.Windows.Forms.CheckBox();
			this.checkBoxGeneral = new global::System.Windows.Forms.CheckBox();
			this.checkBoxMachine = new global::System.Windows.Forms.CheckBox();
			this.checkBoxFloor = new global::System.Windows.Forms.CheckBox();
			this.checkBoxWall = new global::System.Windows.Forms.CheckBox();
			this.checkBoxArchitecture = new global::System.Windows.Forms.CheckBox();
			this.helpIcon1 = new global::ValleLia.Forms.Controls.HelpIcon();
			this.checkBoxExternal = new global::System.Windows.Forms.CheckBox();
			this.checkBoxLayer = new global::System.Windows.Forms.CheckBox();
			this.groupBox3 = new global::System.Windows.Forms.GroupBox();
			this.radioButtonNone = new global::System.Windows.Forms.RadioButton();
			this.radioButtonGroup = new global::System.Windows.Forms.RadioButton();
			this.checkBoxLayerGroup = new global::System.Windows.Forms.CheckBox();
			this.checkBoxSameLayer = new global::System.Windows.Forms.CheckBox();
			this.checkBoxArchitectureLayer = new global::System.Windows.Forms.CheckBox();
			this.tabControl1 = new global::System.Windows.Forms.TabControl();
			this.tabPage1 = new global::System.Windows.Forms.TabPage();
			this.checkBoxBeamPenetrationArea = new global::System.Windows.Forms.CheckBox();
			this.label1 = new global::System.Windows.Forms.Label();
			this.checkBoxIncludeInsulation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxPipe = new global::System.Windows.Forms.CheckBox();
			this.checkBoxEachRootRefrigerantPipeRack = new global::System.Windows.Forms.CheckBox();
			this.checkBoxCollectingPipe = new global::System.Windows.Forms.CheckBox();
			this.checkBoxCell = new global::System.Windows.Forms.CheckBox();
			this.checkBoxRefrigerantPipeRack = new global::System.Windows.Forms.CheckBox();
			this.checkBoxElectric = new global::System.Windows.Forms.CheckBox();
			this.checkBoxFlexibleDuct = new global::System.Windows.Forms.CheckBox();
			this.checkBoxDuct = new global::System.Windows.Forms.CheckBox();
			this.tabPage2 = new global::System.Windows.Forms.TabPage();
			this.checkBoxMaintenanceSpace = new global::System.Windows.Forms.CheckBox();
			this.checkBoxEachOtherMaintenanceSpace = new global::System.Windows.Forms.CheckBox();
			this.label2 = new global::System.Windows.Forms.Label();
			this.helpIcon2 = new global::ValleLia.Forms.Controls.HelpIcon();
			this.tabPage3 = new global::System.Windows.Forms.TabPage();
			this.valueBoxElectricRootFooting = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootFooting = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootFooting = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootRoofTop = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootRoofTop = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootRoofTop = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootRoof = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootRoof = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootRoof = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootWall = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootWall = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootWall = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootFloorTop = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootFloorTop = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootFloorTop = new global::ValleLia.Forms.Controls.ValueBox();
			this.checkBoxFootingSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxRoofTopSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxRoofSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxWallSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxFloorTopSeparation = new global::System.Windows.Forms.CheckBox();
			this.valueBoxElectricRootFloor = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootCeiling = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootPillar = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootBeam = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootMachine = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootElectric = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootDuct = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootFloor = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootCeiling = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootPillar = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootBeam = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootMachine = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootElectric = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootDuct = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootFloor = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootCeiling = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootPillar = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootBeam = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootMachine = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootElectric = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootDuct = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxElectricRootPipe = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDuctRootPipe = new global::ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPipeRootPipe = new global::ValleLia.Forms.Controls.ValueBox();
			this.helpIcon3 = new global::ValleLia.Forms.Controls.HelpIcon();
			this.checkBoxCeilingSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxFloorSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxPipeRoot = new global::System.Windows.Forms.CheckBox();
			this.checkBoxElectricRoot = new global::System.Windows.Forms.CheckBox();
			this.checkBoxDuctRoot = new global::System.Windows.Forms.CheckBox();
			this.checkBoxDuctSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxPipeSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxBeamSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxPillarSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxMachineSeparation = new global::System.Windows.Forms.CheckBox();
			this.checkBoxElectricSeparation = new global::System.Windows.Forms.CheckBox();
			this.tabPage4 = new global::System.Windows.Forms.TabPage();
			this.checkBoxExternalEachOther = new global::System.Windows.Forms.CheckBox();
			this.helpIcon4 = new global::ValleLia.Forms.Controls.HelpIcon();
			this.groupBox3.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.checkBoxEachOtherSupport, "checkBoxEachOtherSupport");
			this.checkBoxEachOtherSupport.Name = "checkBoxEachOtherSupport";
			this.checkBoxEachOtherSupport.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxMachineFoundation, "checkBoxMachineFoundation");
			this.checkBoxMachineFoundation.Name = "checkBoxMachineFoundation";
			this.checkBoxMachineFoundation.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxLightGaugeSteel, "checkBoxLightGaugeSteel");
			this.checkBoxLightGaugeSteel.Name = "checkBoxLightGaugeSteel";
			this.checkBoxLightGaugeSteel.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxMeterBox, "checkBoxMeterBox");
			this.checkBoxMeterBox.Name = "checkBoxMeterBox";
			this.checkBoxMeterBox.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxIncludeResistCover, "checkBoxIncludeResistCover");
			this.checkBoxIncludeResistCover.Name = "checkBoxIncludeResistCover";
			this.checkBoxIncludeResistCover.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxUserParts, "checkBoxUserParts");
			this.checkBoxUserParts.Name = "checkBoxUserParts";
			this.checkBoxUserParts.UseVisualStyleBackColor = true;
			this.checkBoxUserParts.CheckedChanged += new global::System.EventHandler(this.checkBoxUserParts_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxEachOtherUserParts, "checkBoxEachOtherUserParts");
			this.checkBoxEachOtherUserParts.Name = "checkBoxEachOtherUserParts";
			this.checkBoxEachOtherUserParts.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxEachOtherMachine, "checkBoxEachOtherMachine");
			this.checkBoxEachOtherMachine.Name = "checkBoxEachOtherMachine";
			this.checkBoxEachOtherMachine.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxFixture, "checkBoxFixture");
			this.checkBoxFixture.Name = "checkBoxFixture";
			this.checkBoxFixture.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxRoof, "checkBoxRoof");
			this.checkBoxRoof.Name = "checkBoxRoof";
			this.checkBoxRoof.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxSprinkler, "checkBoxSprinkler");
			this.checkBoxSprinkler.Name = "checkBoxSprinkler";
			this.checkBoxSprinkler.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxFitting, "checkBoxFitting");
			this.checkBoxFitting.Name = "checkBoxFitting";
			this.checkBoxFitting.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxCeiling, "checkBoxCeiling");
			this.checkBoxCeiling.Name = "checkBoxCeiling";
			this.checkBoxCeiling.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxBeam, "checkBoxBeam");
			this.checkBoxBeam.Name = "checkBoxBeam";
			this.checkBoxBeam.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxSupport, "checkBoxSupport");
			this.checkBoxSupport.Name = "checkBoxSupport";
			this.checkBoxSupport.UseVisualStyleBackColor = true;
			this.checkBoxSupport.CheckedChanged += new global::System.EventHandler(this.CheckBoxSupport_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxSteel, "checkBoxSteel");
			this.checkBoxSteel.Name = "checkBoxSteel";
			this.checkBoxSteel.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxDiffuser, "checkBoxDiffuser");
			this.checkBoxDiffuser.Name = "checkBoxDiffuser";
			this.checkBoxDiffuser.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxFooting, "checkBoxFooting");
			this.checkBoxFooting.Name = "checkBoxFooting";
			this.checkBoxFooting.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxPillar, "checkBoxPillar");
			this.checkBoxPillar.Name = "checkBoxPillar";
			this.checkBoxPillar.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxGeneral, "checkBoxGeneral");
			this.checkBoxGeneral.Name = "checkBoxGeneral";
			this.checkBoxGeneral.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxMachine, "checkBoxMachine");
			this.checkBoxMachine.Name = "checkBoxMachine";
			this.checkBoxMachine.UseVisualStyleBackColor = true;
			this.checkBoxMachine.CheckedChanged += new global::System.EventHandler(this.checkBoxMachine_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxFloor, "checkBoxFloor");
			this.checkBoxFloor.Name = "checkBoxFloor";
			this.checkBoxFloor.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxWall, "checkBoxWall");
			this.checkBoxWall.Name = "checkBoxWall";
			this.checkBoxWall.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxArchitecture, "checkBoxArchitecture");
			this.checkBoxArchitecture.Name = "checkBoxArchitecture";
			this.checkBoxArchitecture.UseVisualStyleBackColor = true;
			this.checkBoxArchitecture.CheckedChanged += new global::System.EventHandler(this.checkBoxArchitecture_CheckedChanged);
			componentResourceManager.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "InterferenceOptionDlg";
			componentResourceManager.ApplyResources(this.checkBoxExternal, "checkBoxExternal");
			this.checkBoxExternal.Name = "checkBoxExternal";
			this.checkBoxExternal.UseVisualStyleBackColor = true;
			this.checkBoxExternal.CheckedChanged += new global::System.EventHandler(this.CheckBoxExternal_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxLayer, "checkBoxLayer");
			this.checkBoxLayer.Name = "checkBoxLayer";
			this.checkBoxLayer.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.radioButtonNone);
			this.groupBox3.Controls.Add(this.radioButtonGroup);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			componentResourceManager.ApplyResources(this.radioButtonNone, "radioButtonNone");
			this.radioButtonNone.Name = "radioButtonNone";
			this.radioButtonNone.TabStop = true;
			this.radioButtonNone.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.radioButtonGroup, "radioButtonGroup");
			this.radioButtonGroup.Name = "radioButtonGroup";
			this.radioButtonGroup.TabStop = true;
			this.radioButtonGroup.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxLayerGroup, "checkBoxLayerGroup");
			this.checkBoxLayerGroup.Name = "checkBoxLayerGroup";
			this.checkBoxLayerGroup.UseVisualStyleBackColor = true;
			this.checkBoxLayerGroup.CheckedChanged += new global::System.EventHandler(this.checkBoxLayerGroup_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxSameLayer, "checkBoxSameLayer");
			this.checkBoxSameLayer.Name = "checkBoxSameLayer";
			this.checkBoxSameLayer.UseVisualStyleBackColor = true;
			this.checkBoxSameLayer.CheckedChanged += new global::System.EventHandler(this.checkBoxSameLayer_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxArchitectureLayer, "checkBoxArchitectureLayer");
			this.checkBoxArchitectureLayer.Name = "checkBoxArchitectureLayer";
			this.checkBoxArchitectureLayer.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			componentResourceManager.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.checkBoxBeamPenetrationArea);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.checkBoxIncludeInsulation);
			this.tabPage1.Controls.Add(this.helpIcon1);
			this.tabPage1.Controls.Add(this.checkBoxPipe);
			this.tabPage1.Controls.Add(this.checkBoxEachRootRefrigerantPipeRack);
			this.tabPage1.Controls.Add(this.checkBoxCollectingPipe);
			this.tabPage1.Controls.Add(this.checkBoxCell);
			this.tabPage1.Controls.Add(this.checkBoxRefrigerantPipeRack);
			this.tabPage1.Controls.Add(this.checkBoxElectric);
			this.tabPage1.Controls.Add(this.checkBoxFlexibleDuct);
			this.tabPage1.Controls.Add(this.checkBoxDuct);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxBeamPenetrationArea, "checkBoxBeamPenetrationArea");
			this.checkBoxBeamPenetrationArea.Name = "checkBoxBeamPenetrationArea";
			this.checkBoxBeamPenetrationArea.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.BackColor = global::System.Drawing.SystemColors.ControlText;
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.checkBoxIncludeInsulation, "checkBoxIncludeInsulation");
			this.checkBoxIncludeInsulation.Name = "checkBoxIncludeInsulation";
			this.checkBoxIncludeInsulation.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxPipe, "checkBoxPipe");
			this.checkBoxPipe.Name = "checkBoxPipe";
			this.checkBoxPipe.UseVisualStyleBackColor = true;
			this.checkBoxPipe.CheckedChanged += new global::System.EventHandler(this.checkBoxPipe_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxEachRootRefrigerantPipeRack, "checkBoxEachRootRefrigerantPipeRack");
			this.checkBoxEachRootRefrigerantPipeRack.Name = "checkBoxEachRootRefrigerantPipeRack";
			this.checkBoxEachRootRefrigerantPipeRack.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxCollectingPipe, "checkBoxCollectingPipe");
			this.checkBoxCollectingPipe.Name = "checkBoxCollectingPipe";
			this.checkBoxCollectingPipe.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxCell, "checkBoxCell");
			this.checkBoxCell.Name = "checkBoxCell";
			this.checkBoxCell.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxRefrigerantPipeRack, "checkBoxRefrigerantPipeRack");
			this.checkBoxRefrigerantPipeRack.Name = "checkBoxRefrigerantPipeRack";
			this.checkBoxRefrigerantPipeRack.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxElectric, "checkBoxElectric");
			this.checkBoxElectric.Name = "checkBoxElectric";
			this.checkBoxElectric.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxFlexibleDuct, "checkBoxFlexibleDuct");
			this.checkBoxFlexibleDuct.Name = "checkBoxFlexibleDuct";
			this.checkBoxFlexibleDuct.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxDuct, "checkBoxDuct");
			this.checkBoxDuct.Name = "checkBoxDuct";
			this.checkBoxDuct.UseVisualStyleBackColor = true;
			this.checkBoxDuct.CheckedChanged += new global::System.EventHandler(this.checkBoxDuct_CheckedChanged);
			componentResourceManager.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.checkBoxMaintenanceSpace);
			this.tabPage2.Controls.Add(this.checkBoxEachOtherMaintenanceSpace);
			this.tabPage2.Controls.Add(this.label2);
			this.tabPage2.Controls.Add(this.helpIcon2);
			this.tabPage2.Controls.Add(this.checkBoxEachOtherSupport);
			this.tabPage2.Controls.Add(this.checkBoxMachine);
			this.tabPage2.Controls.Add(this.checkBoxMachineFoundation);
			this.tabPage2.Controls.Add(this.checkBoxArchitecture);
			this.tabPage2.Controls.Add(this.checkBoxLightGaugeSteel);
			this.tabPage2.Controls.Add(this.checkBoxWall);
			this.tabPage2.Controls.Add(this.checkBoxMeterBox);
			this.tabPage2.Controls.Add(this.checkBoxFloor);
			this.tabPage2.Controls.Add(this.checkBoxIncludeResistCover);
			this.tabPage2.Controls.Add(this.checkBoxGeneral);
			this.tabPage2.Controls.Add(this.checkBoxUserParts);
			this.tabPage2.Controls.Add(this.checkBoxPillar);
			this.tabPage2.Controls.Add(this.checkBoxFooting);
			this.tabPage2.Controls.Add(this.checkBoxEachOtherUserParts);
			this.tabPage2.Controls.Add(this.checkBoxDiffuser);
			this.tabPage2.Controls.Add(this.checkBoxEachOtherMachine);
			this.tabPage2.Controls.Add(this.checkBoxSteel);
			this.tabPage2.Controls.Add(this.checkBoxFixture);
			this.tabPage2.Controls.Add(this.checkBoxSupport);
			this.tabPage2.Controls.Add(this.checkBoxRoof);
			this.tabPage2.Controls.Add(this.checkBoxBeam);
			this.tabPage2.Controls.Add(this.checkBoxSprinkler);
			this.tabPage2.Controls.Add(this.checkBoxCeiling);
			this.tabPage2.Controls.Add(this.checkBoxFitting);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxMaintenanceSpace, "checkBoxMaintenanceSpace");
			this.checkBoxMaintenanceSpace.Name = "checkBoxMaintenanceSpace";
			this.checkBoxMaintenanceSpace.UseVisualStyleBackColor = true;
			this.checkBoxMaintenanceSpace.CheckedChanged += new global::System.EventHandler(this.checkBoxMaintenanceSpace_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxEachOtherMaintenanceSpace, "checkBoxEachOtherMaintenanceSpace");
			this.checkBoxEachOtherMaintenanceSpace.Name = "checkBoxEachOtherMaintenanceSpace";
			this.checkBoxEachOtherMaintenanceSpace.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.BackColor = global::System.Drawing.SystemColors.ControlText;
			this.label2.Name = "label2";
			componentResourceManager.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "InterferenceOptionDlg";
			componentResourceManager.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Controls.Add(this.valueBoxElectricRootFooting);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootFooting);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootFooting);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootRoofTop);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootRoofTop);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootRoofTop);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootRoof);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootRoof);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootRoof);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootWall);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootWall);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootWall);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootFloorTop);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootFloorTop);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootFloorTop);
			this.tabPage3.Controls.Add(this.checkBoxFootingSeparation);
			this.tabPage3.Controls.Add(this.checkBoxRoofTopSeparation);
			this.tabPage3.Controls.Add(this.checkBoxRoofSeparation);
			this.tabPage3.Controls.Add(this.checkBoxWallSeparation);
			this.tabPage3.Controls.Add(this.checkBoxFloorTopSeparation);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootFloor);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootCeiling);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootPillar);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootBeam);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootMachine);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootElectric);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootDuct);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootFloor);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootCeiling);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootPillar);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootBeam);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootMachine);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootElectric);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootDuct);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootFloor);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootCeiling);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootPillar);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootBeam);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootMachine);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootElectric);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootDuct);
			this.tabPage3.Controls.Add(this.valueBoxElectricRootPipe);
			this.tabPage3.Controls.Add(this.valueBoxDuctRootPipe);
			this.tabPage3.Controls.Add(this.valueBoxPipeRootPipe);
			this.tabPage3.Controls.Add(this.helpIcon3);
			this.tabPage3.Controls.Add(this.checkBoxCeilingSeparation);
			this.tabPage3.Controls.Add(this.checkBoxFloorSeparation);
			this.tabPage3.Controls.Add(this.checkBoxPipeRoot);
			this.tabPage3.Controls.Add(this.checkBoxElectricRoot);
			this.tabPage3.Controls.Add(this.checkBoxDuctRoot);
			this.tabPage3.Controls.Add(this.checkBoxDuctSeparation);
			this.tabPage3.Controls.Add(this.checkBoxPipeSeparation);
			this.tabPage3.Controls.Add(this.checkBoxBeamSeparation);
			this.tabPage3.Controls.Add(this.checkBoxPillarSeparation);
			this.tabPage3.Controls.Add(this.checkBoxMachineSeparation);
			this.tabPage3.Controls.Add(this.checkBoxElectricSeparation);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.valueBoxElectricRootFooting, "valueBoxElectricRootFooting");
			this.valueBoxElectricRootFooting.Name = "valueBoxElectricRootFooting";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootFooting, "valueBoxDuctRootFooting");
			this.valueBoxDuctRootFooting.Name = "valueBoxDuctRootFooting";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootFooting, "valueBoxPipeRootFooting");
			this.valueBoxPipeRootFooting.Name = "valueBoxPipeRootFooting";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootRoofTop, "valueBoxElectricRootRoofTop");
			this.valueBoxElectricRootRoofTop.Name = "valueBoxElectricRootRoofTop";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootRoofTop, "valueBoxDuctRootRoofTop");
			this.valueBoxDuctRootRoofTop.Name = "valueBoxDuctRootRoofTop";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootRoofTop, "valueBoxPipeRootRoofTop");
			this.valueBoxPipeRootRoofTop.Name = "valueBoxPipeRootRoofTop";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootRoof, "valueBoxElectricRootRoof");
			this.valueBoxElectricRootRoof.Name = "valueBoxElectricRootRoof";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootRoof, "valueBoxDuctRootRoof");
			this.valueBoxDuctRootRoof.Name = "valueBoxDuctRootRoof";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootRoof, "valueBoxPipeRootRoof");
			this.valueBoxPipeRootRoof.Name = "valueBoxPipeRootRoof";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootWall, "valueBoxElectricRootWall");
			this.valueBoxElectricRootWall.Name = "valueBoxElectricRootWall";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootWall, "valueBoxDuctRootWall");
			this.valueBoxDuctRootWall.Name = "valueBoxDuctRootWall";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootWall, "valueBoxPipeRootWall");
			this.valueBoxPipeRootWall.Name = "valueBoxPipeRootWall";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootFloorTop, "valueBoxElectricRootFloorTop");
			this.valueBoxElectricRootFloorTop.Name = "valueBoxElectricRootFloorTop";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootFloorTop, "valueBoxDuctRootFloorTop");
			this.valueBoxDuctRootFloorTop.Name = "valueBoxDuctRootFloorTop";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootFloorTop, "valueBoxPipeRootFloorTop");
			this.valueBoxPipeRootFloorTop.Name = "valueBoxPipeRootFloorTop";
			componentResourceManager.ApplyResources(this.checkBoxFootingSeparation, "checkBoxFootingSeparation");
			this.checkBoxFootingSeparation.Checked = true;
			this.checkBoxFootingSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxFootingSeparation.Name = "checkBoxFootingSeparation";
			this.checkBoxFootingSeparation.UseVisualStyleBackColor = true;
			this.checkBoxFootingSeparation.CheckedChanged += new global::System.EventHandler(this.CheckBoxFootingSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxRoofTopSeparation, "checkBoxRoofTopSeparation");
			this.checkBoxRoofTopSeparation.Checked = true;
			this.checkBoxRoofTopSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxRoofTopSeparation.Name = "checkBoxRoofTopSeparation";
			this.checkBoxRoofTopSeparation.UseVisualStyleBackColor = true;
			this.checkBoxRoofTopSeparation.CheckedChanged += new global::System.EventHandler(this.CheckBoxRoofTopSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxRoofSeparation, "checkBoxRoofSeparation");
			this.checkBoxRoofSeparation.Checked = true;
			this.checkBoxRoofSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxRoofSeparation.Name = "checkBoxRoofSeparation";
			this.checkBoxRoofSeparation.UseVisualStyleBackColor = true;
			this.checkBoxRoofSeparation.CheckedChanged += new global::System.EventHandler(this.CheckBoxRoofSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxWallSeparation, "checkBoxWallSeparation");
			this.checkBoxWallSeparation.Checked = true;
			this.checkBoxWallSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxWallSeparation.Name = "checkBoxWallSeparation";
			this.checkBoxWallSeparation.UseVisualStyleBackColor = true;
			this.checkBoxWallSeparation.CheckedChanged += new global::System.EventHandler(this.CheckBoxWallSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxFloorTopSeparation, "checkBoxFloorTopSeparation");
			this.checkBoxFloorTopSeparation.Checked = true;
			this.checkBoxFloorTopSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxFloorTopSeparation.Name = "checkBoxFloorTopSeparation";
			this.checkBoxFloorTopSeparation.UseVisualStyleBackColor = true;
			this.checkBoxFloorTopSeparation.CheckedChanged += new global::System.EventHandler(this.CheckBoxFloorTopSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.valueBoxElectricRootFloor, "valueBoxElectricRootFloor");
			this.valueBoxElectricRootFloor.Name = "valueBoxElectricRootFloor";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootCeiling, "valueBoxElectricRootCeiling");
			this.valueBoxElectricRootCeiling.Name = "valueBoxElectricRootCeiling";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootPillar, "valueBoxElectricRootPillar");
			this.valueBoxElectricRootPillar.Name = "valueBoxElectricRootPillar";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootBeam, "valueBoxElectricRootBeam");
			this.valueBoxElectricRootBeam.Name = "valueBoxElectricRootBeam";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootMachine, "valueBoxElectricRootMachine");
			this.valueBoxElectricRootMachine.Name = "valueBoxElectricRootMachine";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootElectric, "valueBoxElectricRootElectric");
			this.valueBoxElectricRootElectric.Name = "valueBoxElectricRootElectric";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootDuct, "valueBoxElectricRootDuct");
			this.valueBoxElectricRootDuct.Name = "valueBoxElectricRootDuct";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootFloor, "valueBoxDuctRootFloor");
			this.valueBoxDuctRootFloor.Name = "valueBoxDuctRootFloor";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootCeiling, "valueBoxDuctRootCeiling");
			this.valueBoxDuctRootCeiling.Name = "valueBoxDuctRootCeiling";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootPillar, "valueBoxDuctRootPillar");
			this.valueBoxDuctRootPillar.Name = "valueBoxDuctRootPillar";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootBeam, "valueBoxDuctRootBeam");
			this.valueBoxDuctRootBeam.Name = "valueBoxDuctRootBeam";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootMachine, "valueBoxDuctRootMachine");
			this.valueBoxDuctRootMachine.Name = "valueBoxDuctRootMachine";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootElectric, "valueBoxDuctRootElectric");
			this.valueBoxDuctRootElectric.Name = "valueBoxDuctRootElectric";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootDuct, "valueBoxDuctRootDuct");
			this.valueBoxDuctRootDuct.Name = "valueBoxDuctRootDuct";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootFloor, "valueBoxPipeRootFloor");
			this.valueBoxPipeRootFloor.Name = "valueBoxPipeRootFloor";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootCeiling, "valueBoxPipeRootCeiling");
			this.valueBoxPipeRootCeiling.Name = "valueBoxPipeRootCeiling";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootPillar, "valueBoxPipeRootPillar");
			this.valueBoxPipeRootPillar.Name = "valueBoxPipeRootPillar";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootBeam, "valueBoxPipeRootBeam");
			this.valueBoxPipeRootBeam.Name = "valueBoxPipeRootBeam";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootMachine, "valueBoxPipeRootMachine");
			this.valueBoxPipeRootMachine.Name = "valueBoxPipeRootMachine";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootElectric, "valueBoxPipeRootElectric");
			this.valueBoxPipeRootElectric.Name = "valueBoxPipeRootElectric";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootDuct, "valueBoxPipeRootDuct");
			this.valueBoxPipeRootDuct.Name = "valueBoxPipeRootDuct";
			componentResourceManager.ApplyResources(this.valueBoxElectricRootPipe, "valueBoxElectricRootPipe");
			this.valueBoxElectricRootPipe.Name = "valueBoxElectricRootPipe";
			componentResourceManager.ApplyResources(this.valueBoxDuctRootPipe, "valueBoxDuctRootPipe");
			this.valueBoxDuctRootPipe.Name = "valueBoxDuctRootPipe";
			componentResourceManager.ApplyResources(this.valueBoxPipeRootPipe, "valueBoxPipeRootPipe");
			this.valueBoxPipeRootPipe.Name = "valueBoxPipeRootPipe";
			componentResourceManager.ApplyResources(this.helpIcon3, "helpIcon3");
			this.helpIcon3.Name = "helpIcon3";
			this.helpIcon3.PageName = "InterferenceOptionDlg_Separation";
			componentResourceManager.ApplyResources(this.checkBoxCeilingSeparation, "checkBoxCeilingSeparation");
			this.checkBoxCeilingSeparation.Checked = true;
			this.checkBoxCeilingSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxCeilingSeparation.Name = "checkBoxCeilingSeparation";
			this.checkBoxCeilingSeparation.UseVisualStyleBackColor = true;
			this.checkBoxCeilingSeparation.CheckedChanged += new global::System.EventHandler(this.checkBoxCeilingSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxFloorSeparation, "checkBoxFloorSeparation");
			this.checkBoxFloorSeparation.Checked = true;
			this.checkBoxFloorSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxFloorSeparation.Name = "checkBoxFloorSeparation";
			this.checkBoxFloorSeparation.UseVisualStyleBackColor = true;
			this.checkBoxFloorSeparation.CheckedChanged += new global::System.EventHandler(this.checkBoxFloorSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxPipeRoot, "checkBoxPipeRoot");
			this.checkBoxPipeRoot.Checked = true;
			this.checkBoxPipeRoot.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxPipeRoot.Name = "checkBoxPipeRoot";
			this.checkBoxPipeRoot.UseVisualStyleBackColor = true;
			this.checkBoxPipeRoot.CheckedChanged += new global::System.EventHandler(this.checkBoxPipeRoot_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxElectricRoot, "checkBoxElectricRoot");
			this.checkBoxElectricRoot.Checked = true;
			this.checkBoxElectricRoot.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxElectricRoot.Name = "checkBoxElectricRoot";
			this.checkBoxElectricRoot.UseVisualStyleBackColor = true;
			this.checkBoxElectricRoot.CheckedChanged += new global::System.EventHandler(this.checkBoxElectricRoot_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxDuctRoot, "checkBoxDuctRoot");
			this.checkBoxDuctRoot.Checked = true;
			this.checkBoxDuctRoot.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxDuctRoot.Name = "checkBoxDuctRoot";
			this.checkBoxDuctRoot.UseVisualStyleBackColor = true;
			this.checkBoxDuctRoot.CheckedChanged += new global::System.EventHandler(this.checkBoxDuctRoot_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxDuctSeparation, "checkBoxDuctSeparation");
			this.checkBoxDuctSeparation.Checked = true;
			this.checkBoxDuctSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxDuctSeparation.Name = "checkBoxDuctSeparation";
			this.checkBoxDuctSeparation.UseVisualStyleBackColor = true;
			this.checkBoxDuctSeparation.CheckedChanged += new global::System.EventHandler(this.checkBoxDuctSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxPipeSeparation, "checkBoxPipeSeparation");
			this.checkBoxPipeSeparation.Checked = true;
			this.checkBoxPipeSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxPipeSeparation.Name = "checkBoxPipeSeparation";
			this.checkBoxPipeSeparation.UseVisualStyleBackColor = true;
			this.checkBoxPipeSeparation.CheckedChanged += new global::System.EventHandler(this.checkBoxPipeSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxBeamSeparation, "checkBoxBeamSeparation");
			this.checkBoxBeamSeparation.Checked = true;
			this.checkBoxBeamSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxBeamSeparation.Name = "checkBoxBeamSeparation";
			this.checkBoxBeamSeparation.UseVisualStyleBackColor = true;
			this.checkBoxBeamSeparation.CheckedChanged += new global::System.EventHandler(this.checkBoxBeamSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxPillarSeparation, "checkBoxPillarSeparation");
			this.checkBoxPillarSeparation.Checked = true;
			this.checkBoxPillarSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxPillarSeparation.Name = "checkBoxPillarSeparation";
			this.checkBoxPillarSeparation.UseVisualStyleBackColor = true;
			this.checkBoxPillarSeparation.CheckedChanged += new global::System.EventHandler(this.checkBoxPillarSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxMachineSeparation, "checkBoxMachineSeparation");
			this.checkBoxMachineSeparation.Checked = true;
			this.checkBoxMachineSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxMachineSeparation.Name = "checkBoxMachineSeparation";
			this.checkBoxMachineSeparation.UseVisualStyleBackColor = true;
			this.checkBoxMachineSeparation.CheckedChanged += new global::System.EventHandler(this.checkBoxMachineSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.checkBoxElectricSeparation, "checkBoxElectricSeparation");
			this.checkBoxElectricSeparation.Checked = true;
			this.checkBoxElectricSeparation.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxElectricSeparation.Name = "checkBoxElectricSeparation";
			this.checkBoxElectricSeparation.UseVisualStyleBackColor = true;
			this.checkBoxElectricSeparation.CheckedChanged += new global::System.EventHandler(this.checkBoxElectricSeparation_CheckedChanged);
			componentResourceManager.ApplyResources(this.tabPage4, "tabPage4");
			this.tabPage4.Controls.Add(this.checkBoxExternalEachOther);
			this.tabPage4.Controls.Add(this.helpIcon4);
			this.tabPage4.Controls.Add(this.groupBox3);
			this.tabPage4.Controls.Add(this.checkBoxArchitectureLayer);
			this.tabPage4.Controls.Add(this.checkBoxLayer);
			this.tabPage4.Controls.Add(this.checkBoxSameLayer);
			this.tabPage4.Controls.Add(this.checkBoxLayerGroup);
			this.tabPage4.Controls.Add(this.checkBoxExternal);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxExternalEachOther, "checkBoxExternalEachOther");
			this.checkBoxExternalEachOther.Name = "checkBoxExternalEachOther";
			this.checkBoxExternalEachOther.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.helpIcon4, "helpIcon4");
			this.helpIcon4.Name = "helpIcon4";
			this.helpIcon4.PageName = "InterferenceOptionDlg_Other";
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
			this.Name = "InterferenceOptionDlg";
			this.ShowInTaskbar = false;
			this.groupBox3.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Write-only switch that lets the caller grey out the layer option. It changes only
		/// Enabled, not Checked, so OnClosed still saves whatever checked state the box holds.
		/// </summary>
		public bool CheckBoxLayerEnabled
		{
			set
			{
				this.checkBoxLayer.Enabled = value;
			}
		}

		/// <summary>
		/// Loads the settings into the controls after the base Shown event has run. The order
		/// matters: the plain flags first, then the clearance grid, then the explicit handler calls
		/// that fix the Enabled states.
		/// </summary>
		protected override void OnShown(global::System.EventArgs e)
		{
			base.OnShown(e);
			// Registers the form as a drop-down with FormManager; OnClosed removes it again.
			global::ValleLia.Application.FormManager.AddDropDown(this);
			// Setting Checked raises CheckedChanged only when the value really changes. Some of
			// these assignments therefore fire their handlers and others do not, which is why the
			// handlers are called again at the end.
			this.checkBoxPipe.Checked = global::ValleLia.Application.InterferenceSettings.CheckPipe;
			this.checkBoxCollectingPipe.Checked = global::ValleLia.Application.InterferenceSettings.CheckCollectingPipe;
			this.checkBoxCell.Checked = global::ValleLia.Application.InterferenceSettings.CheckCell;
			this.checkBoxDuct.Checked = global::ValleLia.Application.InterferenceSettings.CheckDuct;
			this.checkBoxFlexibleDuct.Checked = global::ValleLia.Application.InterferenceSettings.CheckFlexibleDuct;
			this.checkBoxElectric.Checked = global::ValleLia.Application.InterferenceSettings.CheckElectric;
			this.checkBoxRefrigerantPipeRack.Checked = global::ValleLia.Application.InterferenceSettings.CheckRefrigerantPipeRack;
			this.checkBoxIncludeInsulation.Checked = global::ValleLia.Application.InterferenceSettings.CheckIncludeInsulation;
			this.checkBoxEachRootRefrigerantPipeRack.Checked = global::ValleLia.Application.InterferenceSettings.CheckEachRootRefrigerantPipeRack;
			this.checkBoxBeamPenetrationArea.Checked = global::ValleLia.Application.InterferenceSettings.CheckBeamPenetrationArea;
			this.checkBoxMachine.Checked = global::ValleLia.Application.InterferenceSettings.CheckMachine;
			this.checkBoxUserParts.Checked = global::ValleLia.Application.InterferenceSettings.CheckUserParts;
			this.checkBoxDiffuser.Checked = global::ValleLia.Application.InterferenceSettings.CheckDiffuser;
			this.checkBoxMaintenanceSpace.Checked = global::ValleLia.Application.InterferenceSettings.CheckMaintenanceSpace;
			this.checkBoxMachineFoundation.Checked = global::ValleLia.Application.InterferenceSettings.CheckMachineFoundation;
			this.checkBoxSupport.Checked = global::ValleLia.Application.InterferenceSettings.CheckSupport;
			this.checkBoxSprinkler.Checked = global::ValleLia.Application.InterferenceSettings.CheckSprinkler;
			this.checkBoxFitting.Checked = global::ValleLia.Application.InterferenceSettings.CheckFitting;
			this.checkBoxSteel.Checked = global::ValleLia.Application.InterferenceSettings.CheckSteel;
			this.checkBoxMeterBox.Checked = global::ValleLia.Application.InterferenceSettings.CheckMeterBox;
			this.checkBoxGeneral.Checked = global::ValleLia.Application.InterferenceSettings.CheckGeneral3D;
			this.checkBoxArchitecture.Checked = global::ValleLia.Application.InterferenceSettings.CheckArchitecture;
			this.checkBoxWall.Checked = global::ValleLia.Application.InterferenceSettings.CheckWall;
			this.checkBoxPillar.Checked = global::ValleLia.Application.InterferenceSettings.CheckPillar;
			this.checkBoxBeam.Checked = global::ValleLia.Application.InterferenceSettings.CheckBeam;
			this.checkBoxFixture.Checked = global::ValleLia.Application.InterferenceSettings.CheckFixture;
			this.checkBoxLightGaugeSteel.Checked = global::ValleLia.Application.InterferenceSettings.CheckLightGaugeSteel;
			this.checkBoxFloor.Checked = global::ValleLia.Application.InterferenceSettings.CheckFloor;
			this.checkBoxCeiling.Checked = global::ValleLia.Application.InterferenceSettings.CheckCeiling;
			this.checkBoxRoof.Checked = global::ValleLia.Application.InterferenceSettings.CheckRoof;
			this.checkBoxFooting.Checked = global::ValleLia.Application.InterferenceSettings.CheckFooting;
			this.checkBoxEachOtherMachine.Checked = global::ValleLia.Application.InterferenceSettings.CheckEachOtherMachine;
			this.checkBoxEachOtherMaintenanceSpace.Checked = global::ValleLia.Application.InterferenceSettings.CheckEachOtherMaintenanceSpace;
			this.checkBoxEachOtherUserParts.Checked = global::ValleLia.Application.InterferenceSettings.CheckEachOtherUserParts;
			this.checkBoxIncludeResistCover.Checked = global::ValleLia.Application.InterferenceSettings.CheckIncludeResistCover;
			this.checkBoxEachOtherSupport.Checked = global::ValleLia.Application.InterferenceSettings.CheckEachOtherSupport;
			// The two radio buttons share groupBox3, so only one can stay checked. Setting
			// radioButtonNone to the inverse makes the None choice explicit when Group is false.
			this.radioButtonGroup.Checked = global::ValleLia.Application.InterferenceSettings.Group;
			// Example: Group false leaves radioButtonGroup unchecked and checks radioButtonNone,
			// so one option is always visibly selected.
			this.radioButtonNone.Checked = !this.radioButtonGroup.Checked;
			this.checkBoxExternal.Checked = global::ValleLia.Application.InterferenceSettings.External;
			this.checkBoxExternalEachOther.Checked = global::ValleLia.Application.InterferenceSettings.ExternalEachOther;
			this.checkBoxLayer.Checked = global::ValleLia.Application.InterferenceSettings.Layer;
			// The three layer boxes below store the inverse of their settings, and OnClosed
			// inverts again. Example: ArchitectureLayer true leaves the box unchecked; closing
			// with it unchecked writes !false, which is true.
			this.checkBoxArchitectureLayer.Checked = !global::ValleLia.Application.InterferenceSettings.ArchitectureLayer;
			// LayerGroup and SameLayer boxes clear each other when checked, so the order of these
			// two lines decides the result. If both settings are false, LayerGroup is checked
			// first. SameLayer is checked next and its handler unchecks LayerGroup, so only
			// SameLayer stays checked.
			this.checkBoxLayerGroup.Checked = !global::ValleLia.Application.InterferenceSettings.LayerGroup;
			this.checkBoxSameLayer.Checked = !global::ValleLia.Application.InterferenceSettings.SameLayer;
			// Walks every ClearanceType member and uses its integer value as an index into the
			// three arrays.
			global::System.Array values = global::System.Enum.GetValues(typeof(global::ValleLia.Tools.InterferenceSettings.ClearanceType));
			foreach (global::ValleLia.Tools.InterferenceSettings.ClearanceType clearanceType in values)
			{
				// The enum's integer value serves directly as the array position, so this loop
				// depends on ClearanceType numbering matching the array order.
				int baseIndex = (int)clearanceType;
				// Negative members have no slot in any array and are skipped.
				if (baseIndex >= 0)
				{
					// Only the first three type values have a row switch. A type with value 4
					// skips this step but still loads the column switch at index 4, the beam
					// separation box.
					if (baseIndex < this.clearanceEnableBaseCheckBoxes.Length)
					{
						this.clearanceEnableBaseCheckBoxes[baseIndex].Checked = global::ValleLia.Application.InterferenceSettings.get_EnableClearanceBase(clearanceType);
					}
					// The same enum value indexes the column array, so a type that is both row and
					// column, such as value 0, drives checkBoxPipeRoot and checkBoxPipeSeparation.
					if (baseIndex < this.clearanceEnableTargetCheckBoxes.Length)
					{
						this.clearanceEnableTargetCheckBoxes[baseIndex].Checked = global::ValleLia.Application.InterferenceSettings.get_EnableClearanceTarget(clearanceType);
					}
					// Rows exist only for values 0 to 2; for any other type the whole inner loop
					// is skipped.
					if (baseIndex < this.clearanceValueBoxes.Length)
					{
						// The inner loop pairs this row type with every enum member as the target.
						foreach (global::ValleLia.Tools.InterferenceSettings.ClearanceType clearanceType2 in values)
						{
							int targetIndex = (int)clearanceType2;
							if (targetIndex >= 0)
							{
								// Columns beyond 12 are ignored. Example: row 0 with target 7 sets
								// valueBoxPipeRootFloor from Clearance(pipe type, type 7).
								if (targetIndex < this.clearanceValueBoxes[baseIndex].Length)
								{
									this.clearanceValueBoxes[baseIndex][targetIndex].ValueDouble = global::ValleLia.Application.InterferenceSettings.get_Clearance(clearanceType, clearanceType2);
								}
							}
						}
					}
				}
			}
			// The handlers are called directly because the designer default may already match the
			// loaded value, and then no CheckedChanged fires. For example, checkBoxArchitecture
			// starts unchecked; if the setting is also false, no event fires. Without this call,
			// beam, pillar and the other dependents would stay enabled. The handlers ignore sender
			// and e, so null is passed.
			this.checkBoxArchitecture_CheckedChanged(null, null);
			this.checkBoxDuct_CheckedChanged(null, null);
			this.checkBoxPipe_CheckedChanged(null, null);
			this.checkBoxMachine_CheckedChanged(null, null);
			this.checkBoxMaintenanceSpace_CheckedChanged(null, null);
			this.checkBoxUserParts_CheckedChanged(null, null);
			this.CheckBoxSupport_CheckedChanged(null, null);
			// The root and separation handlers are not called here. Their boxes start checked, so
			// a handler runs only when a loaded value turns one off. A value that stays checked
			// keeps the value boxes in their initial Enabled state.
			this.CheckBoxExternal_CheckedChanged(null, null);
		}

		/// <summary>
		/// Saves every control back into InterferenceSettings after the base Closed event, with no
		/// check of how the form was closed. Disabled boxes are saved too: an unchecked duct still
		/// writes checkBoxFlexibleDuct's own checked state.
		/// </summary>
		protected override void OnClosed(global::System.EventArgs e)
		{
			base.OnClosed(e);
			// Unregisters the drop-down before the settings are written.
			global::ValleLia.Application.FormManager.Remove(this);
			global::ValleLia.Application.InterferenceSettings.CheckPipe = this.checkBoxPipe.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckCollectingPipe = this.checkBoxCollectingPipe.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckCell = this.checkBoxCell.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckDuct = this.checkBoxDuct.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckFlexibleDuct = this.checkBoxFlexibleDuct.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckElectric = this.checkBoxElectric.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckRefrigerantPipeRack = this.checkBoxRefrigerantPipeRack.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckIncludeInsulation = this.checkBoxIncludeInsulation.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckEachRootRefrigerantPipeRack = this.checkBoxEachRootRefrigerantPipeRack.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckBeamPenetrationArea = this.checkBoxBeamPenetrationArea.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckMachine = this.checkBoxMachine.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckUserParts = this.checkBoxUserParts.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckDiffuser = this.checkBoxDiffuser.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckMaintenanceSpace = this.checkBoxMaintenanceSpace.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckMachineFoundation = this.checkBoxMachineFoundation.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckSupport = this.checkBoxSupport.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckSprinkler = this.checkBoxSprinkler.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckFitting = this.checkBoxFitting.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckSteel = this.checkBoxSteel.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckMeterBox = this.checkBoxMeterBox.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckGeneral3D = this.checkBoxGeneral.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckArchitecture = this.checkBoxArchitecture.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckWall = this.checkBoxWall.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckPillar = this.checkBoxPillar.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckBeam = this.checkBoxBeam.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckFixture = this.checkBoxFixture.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckLightGaugeSteel = this.checkBoxLightGaugeSteel.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckFloor = this.checkBoxFloor.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckCeiling = this.checkBoxCeiling.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckRoof = this.checkBoxRoof.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckFooting = this.checkBoxFooting.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckEachOtherMachine = this.checkBoxEachOtherMachine.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckEachOtherMaintenanceSpace = this.checkBoxEachOtherMaintenanceSpace.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckEachOtherUserParts = this.checkBoxEachOtherUserParts.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckIncludeResistCover = this.checkBoxIncludeResistCover.Checked;
			global::ValleLia.Application.InterferenceSettings.CheckEachOtherSupport = this.checkBoxEachOtherSupport.Checked;
			// Only radioButtonGroup is read; None is implied when Group is false.
			global::ValleLia.Application.InterferenceSettings.Group = this.radioButtonGroup.Checked;
			global::ValleLia.Application.InterferenceSettings.External = this.checkBoxExternal.Checked;
			global::ValleLia.Application.InterferenceSettings.ExternalEachOther = this.checkBoxExternalEachOther.Checked;
			global::ValleLia.Application.InterferenceSettings.Layer = this.checkBoxLayer.Checked;
			// The inversion undoes the one applied in OnShown, so an untouched dialog writes back
			// the same three values it read.
			global::ValleLia.Application.InterferenceSettings.LayerGroup = !this.checkBoxLayerGroup.Checked;
			global::ValleLia.Application.InterferenceSettings.SameLayer = !this.checkBoxSameLayer.Checked;
			global::ValleLia.Application.InterferenceSettings.ArchitectureLayer = !this.checkBoxArchitectureLayer.Checked;
			// Mirrors the loading loop in OnShown with the same index rules, so a type value that
			// loaded no control also writes nothing back.
			global::System.Array values = global::System.Enum.GetValues(typeof(global::ValleLia.Tools.InterferenceSettings.ClearanceType));
			foreach (global::ValleLia.Tools.InterferenceSettings.ClearanceType clearanceType in values)
			{
				int baseIndex = (int)clearanceType;
				if (baseIndex >= 0)
				{
					// Only the first three type values have a row switch whose state is written
					// back as EnableClearanceBase.
					global::System.Windows.Forms.CheckBox[] baseCheckBoxes = this.clearanceEnableBaseCheckBoxes;
					if (baseIndex < baseCheckBoxes.Length)
					{
						global::System.Windows.Forms.CheckBox checkBox = baseCheckBoxes[baseIndex];
						global::ValleLia.Application.InterferenceSettings.set_EnableClearanceBase(clearanceType, checkBox.Checked);
					}
					global::System.Windows.Forms.CheckBox[] targetCheckBoxes = this.clearanceEnableTargetCheckBoxes;
					if (baseIndex < targetCheckBoxes.Length)
					{
						global::System.Windows.Forms.CheckBox checkBox2 = targetCheckBoxes[baseIndex];
						global::ValleLia.Application.InterferenceSettings.set_EnableClearanceTarget(clearanceType, checkBox2.Checked);
					}
					if (baseIndex < this.clearanceValueBoxes.Length)
					{
						foreach (global::ValleLia.Tools.InterferenceSettings.ClearanceType clearanceType2 in values)
						{
							int targetIndex = (int)clearanceType2;
							if (targetIndex >= 0)
							{
								// Row of the grid for this type; its length, thirteen, bounds the
								// target index.
								global::ValleLia.Forms.Controls.ValueBox[] array = this.clearanceValueBoxes[baseIndex];
								if (targetIndex < array.Length)
								{
									// ValueDouble is written whether or not the box is enabled, so
									// a greyed-out clearance keeps its last value.
									global::ValleLia.Forms.Controls.ValueBox valueBox = array[targetIndex];
									global::ValleLia.Application.InterferenceSettings.set_Clearance(clearanceType, clearanceType2, valueBox.ValueDouble);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Escape is handled here, at command-key level, so it closes the form before any focused
		/// child control sees the key.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessCmdKey(ref global::System.Windows.Forms.Message msg, global::System.Windows.Forms.Keys keyData)
		{
			// Escape closes the drop-down and consumes the key. Other keys go to the base
			// ProcessCmdKey.
			if (keyData == global::System.Windows.Forms.Keys.Escape)
			{
				// Closing goes through OnClosed, so Escape saves the on-screen settings just as
				// any other close does.
				base.Close();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// The architecture master switch sets Enabled on nine structural boxes without changing
		/// their Checked state, so their choices survive being greyed out.
		/// </summary>
		private void checkBoxArchitecture_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxArchitecture.Checked;
			this.checkBoxBeam.Enabled = enabled;
			this.checkBoxPillar.Enabled = enabled;
			this.checkBoxFloor.Enabled = enabled;
			this.checkBoxWall.Enabled = enabled;
			this.checkBoxFooting.Enabled = enabled;
			this.checkBoxCeiling.Enabled = enabled;
			this.checkBoxRoof.Enabled = enabled;
			this.checkBoxFixture.Enabled = enabled;
			this.checkBoxLightGaugeSteel.Enabled = enabled;
		}

		/// <summary>
		/// Flexible duct is only selectable while duct checking is on.
		/// </summary>
		private void checkBoxDuct_CheckedChanged(object sender, global::System.EventArgs e)
		{
			this.checkBoxFlexibleDuct.Enabled = this.checkBoxDuct.Checked;
		}

		/// <summary>
		/// Collecting pipe and cell both follow the pipe switch.
		/// </summary>
		private void checkBoxPipe_CheckedChanged(object sender, global::System.EventArgs e)
		{
			this.checkBoxCollectingPipe.Enabled = this.checkBoxPipe.Checked;
			this.checkBoxCell.Enabled = this.checkBoxPipe.Checked;
		}

		/// <summary>
		/// Each of the small handlers from here on enables an each-other option only while its main
		/// option is checked.
		/// </summary>
		private void checkBoxMachine_CheckedChanged(object sender, global::System.EventArgs e)
		{
			this.checkBoxEachOtherMachine.Enabled = this.checkBoxMachine.Checked;
		}

		private void checkBoxMaintenanceSpace_CheckedChanged(object sender, global::System.EventArgs e)
		{
			this.checkBoxEachOtherMaintenanceSpace.Enabled = this.checkBoxMaintenanceSpace.Checked;
		}

		private void checkBoxUserParts_CheckedChanged(object sender, global::System.EventArgs e)
		{
			this.checkBoxEachOtherUserParts.Enabled = this.checkBoxUserParts.Checked;
		}

		/// <summary>
		/// Checking LayerGroup clears SameLayer, and SameLayer's handler does the reverse, so at
		/// most one stays checked. Unchecking either leaves the other alone.
		/// </summary>
		private void checkBoxLayerGroup_CheckedChanged(object sender, global::System.EventArgs e)
		{
			if (this.checkBoxLayerGroup.Checked)
			{
				this.checkBoxSameLayer.Checked = false;
			}
		}

		/// <summary>
		/// Setting LayerGroup to false fires LayerGroup's handler, which does nothing when
		/// unchecked, so the pair cannot loop.
		/// </summary>
		private void checkBoxSameLayer_CheckedChanged(object sender, global::System.EventArgs e)
		{
			if (this.checkBoxSameLayer.Checked)
			{
				this.checkBoxLayerGroup.Checked = false;
			}
		}

		private void CheckBoxSupport_CheckedChanged(object sender, global::System.EventArgs e)
		{
			this.checkBoxEachOtherSupport.Enabled = this.checkBoxSupport.Checked;
		}

		/// <summary>
		/// Each value box in the pipe row is enabled only when both its row switch and its column
		/// switch are checked. Example: pipe row on and beam column off leaves valueBoxPipeRootBeam
		/// disabled.
		/// </summary>
		private void checkBoxPipeRoot_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxPipeRoot.Checked;
			this.valueBoxPipeRootPipe.Enabled = enabled && this.checkBoxPipeSeparation.Checked;
			this.valueBoxPipeRootDuct.Enabled = enabled && this.checkBoxDuctSeparation.Checked;
			this.valueBoxPipeRootElectric.Enabled = enabled && this.checkBoxElectricSeparation.Checked;
			this.valueBoxPipeRootMachine.Enabled = enabled && this.checkBoxMachineSeparation.Checked;
			this.valueBoxPipeRootBeam.Enabled = enabled && this.checkBoxBeamSeparation.Checked;
			this.valueBoxPipeRootPillar.Enabled = enabled && this.checkBoxPillarSeparation.Checked;
			this.valueBoxPipeRootCeiling.Enabled = enabled && this.checkBoxCeilingSeparation.Checked;
			this.valueBoxPipeRootFloor.Enabled = enabled && this.checkBoxFloorSeparation.Checked;
			this.valueBoxPipeRootFloorTop.Enabled = enabled && this.checkBoxFloorTopSeparation.Checked;
			this.valueBoxPipeRootWall.Enabled = enabled && this.checkBoxWallSeparation.Checked;
			this.valueBoxPipeRootRoof.Enabled = enabled && this.checkBoxRoofSeparation.Checked;
			this.valueBoxPipeRootRoofTop.Enabled = enabled && this.checkBoxRoofTopSeparation.Checked;
			this.valueBoxPipeRootFooting.Enabled = enabled && this.checkBoxFootingSeparation.Checked;
		}

		/// <summary>
		/// The same row rule for the duct row; the thirteen lines follow the column order of
		/// clearanceValueBoxes.
		/// </summary>
		private void checkBoxDuctRoot_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxDuctRoot.Checked;
			this.valueBoxDuctRootPipe.Enabled = enabled && this.checkBoxPipeSeparation.Checked;
			this.valueBoxDuctRootDuct.Enabled = enabled && this.checkBoxDuctSeparation.Checked;
			this.valueBoxDuctRootElectric.Enabled = enabled && this.checkBoxElectricSeparation.Checked;
			this.valueBoxDuctRootMachine.Enabled = enabled && this.checkBoxMachineSeparation.Checked;
			this.valueBoxDuctRootBeam.Enabled = enabled && this.checkBoxBeamSeparation.Checked;
			this.valueBoxDuctRootPillar.Enabled = enabled && this.checkBoxPillarSeparation.Checked;
			this.valueBoxDuctRootCeiling.Enabled = enabled && this.checkBoxCeilingSeparation.Checked;
			this.valueBoxDuctRootFloor.Enabled = enabled && this.checkBoxFloorSeparation.Checked;
			this.valueBoxDuctRootFloorTop.Enabled = enabled && this.checkBoxFloorTopSeparation.Checked;
			this.valueBoxDuctRootWall.Enabled = enabled && this.checkBoxWallSeparation.Checked;
			this.valueBoxDuctRootRoof.Enabled = enabled && this.checkBoxRoofSeparation.Checked;
			this.valueBoxDuctRootRoofTop.Enabled = enabled && this.checkBoxRoofTopSeparation.Checked;
			this.valueBoxDuctRootFooting.Enabled = enabled && this.checkBoxFootingSeparation.Checked;
		}

		/// <summary>
		/// The same row rule for the electric row.
		/// </summary>
		private void checkBoxElectricRoot_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxElectricRoot.Checked;
			this.valueBoxElectricRootPipe.Enabled = enabled && this.checkBoxPipeSeparation.Checked;
			this.valueBoxElectricRootDuct.Enabled = enabled && this.checkBoxDuctSeparation.Checked;
			this.valueBoxElectricRootElectric.Enabled = enabled && this.checkBoxElectricSeparation.Checked;
			this.valueBoxElectricRootMachine.Enabled = enabled && this.checkBoxMachineSeparation.Checked;
			this.valueBoxElectricRootBeam.Enabled = enabled && this.checkBoxBeamSeparation.Checked;
			this.valueBoxElectricRootPillar.Enabled = enabled && this.checkBoxPillarSeparation.Checked;
			this.valueBoxElectricRootCeiling.Enabled = enabled && this.checkBoxCeilingSeparation.Checked;
			this.valueBoxElectricRootFloor.Enabled = enabled && this.checkBoxFloorSeparation.Checked;
			this.valueBoxElectricRootFloorTop.Enabled = enabled && this.checkBoxFloorTopSeparation.Checked;
			this.valueBoxElectricRootWall.Enabled = enabled && this.checkBoxWallSeparation.Checked;
			this.valueBoxElectricRootRoof.Enabled = enabled && this.checkBoxRoofSeparation.Checked;
			this.valueBoxElectricRootRoofTop.Enabled = enabled && this.checkBoxRoofTopSeparation.Checked;
			this.valueBoxElectricRootFooting.Enabled = enabled && this.checkBoxFootingSeparation.Checked;
		}

		/// <summary>
		/// Column handlers recompute one column across all three rows with the same AND rule. Rows
		/// and columns therefore agree, whichever switch changes last.
		/// </summary>
		private void checkBoxPipeSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxPipeSeparation.Checked;
			this.valueBoxPipeRootPipe.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootPipe.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootPipe.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		/// <summary>
		/// Duct column: position 1 in every row.
		/// </summary>
		private void checkBoxDuctSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxDuctSeparation.Checked;
			this.valueBoxPipeRootDuct.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootDuct.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootDuct.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		private void checkBoxElectricSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxElectricSeparation.Checked;
			this.valueBoxPipeRootElectric.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootElectric.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootElectric.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		private void checkBoxMachineSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxMachineSeparation.Checked;
			this.valueBoxPipeRootMachine.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootMachine.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootMachine.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		private void checkBoxBeamSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxBeamSeparation.Checked;
			this.valueBoxPipeRootBeam.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootBeam.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootBeam.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		private void checkBoxPillarSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxPillarSeparation.Checked;
			this.valueBoxPipeRootPillar.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootPillar.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootPillar.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		private void checkBoxCeilingSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxCeilingSeparation.Checked;
			this.valueBoxPipeRootCeiling.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootCeiling.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootCeiling.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		private void checkBoxFloorSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxFloorSeparation.Checked;
			this.valueBoxPipeRootFloor.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootFloor.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootFloor.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		/// <summary>
		/// Floor-top column, position 8; like every column handler, it updates three boxes.
		/// </summary>
		private void CheckBoxFloorTopSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxFloorTopSeparation.Checked;
			this.valueBoxPipeRootFloorTop.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootFloorTop.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootFloorTop.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		private void CheckBoxWallSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxWallSeparation.Checked;
			this.valueBoxPipeRootWall.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootWall.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootWall.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		private void CheckBoxRoofSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxRoofSeparation.Checked;
			this.valueBoxPipeRootRoof.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootRoof.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootRoof.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		private void CheckBoxRoofTopSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxRoofTopSeparation.Checked;
			this.valueBoxPipeRootRoofTop.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootRoofTop.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootRoofTop.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		/// <summary>
		/// Footing column, position 12, the last entry of each row.
		/// </summary>
		private void CheckBoxFootingSeparation_CheckedChanged(object sender, global::System.EventArgs e)
		{
			bool enabled = this.checkBoxFootingSeparation.Checked;
			this.valueBoxPipeRootFooting.Enabled = enabled && this.checkBoxPipeRoot.Checked;
			this.valueBoxDuctRootFooting.Enabled = enabled && this.checkBoxDuctRoot.Checked;
			this.valueBoxElectricRootFooting.Enabled = enabled && this.checkBoxElectricRoot.Checked;
		}

		/// <summary>
		/// The external each-other option depends on the external switch.
		/// </summary>
		private void CheckBoxExternal_CheckedChanged(object sender, global::System.EventArgs e)
		{
			this.checkBoxExternalEachOther.Enabled = this.checkBoxExternal.Checked;
		}

		/// <summary>
		/// Disposing through managed code runs DisposeComponents and then always runs the base
		/// disposal. A finalizer call passes straight to the base with false.
		/// </summary>
		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					// Runs in finally, so the base still releases the form's handle and child
					// controls even if disposing the component container throws.
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}

		/// <summary>
		/// Disposes the component container when one exists; a null container is skipped.
		/// </summary>
		private void DisposeComponents()
		{
			global::System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			// Keeps the form reachable until the container disposal above has finished.
			global::System.GC.KeepAlive(this);
		}
	}
}
