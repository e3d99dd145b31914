/*
 * Mirrors the settings held by several owning panels into one compact context panel for creating
 * vertical piping, and writes the user's edits back to those panels. The constructor takes the
 * piping, height, floor, insulation-and-flow, layer and rotate panels, then fills its own controls
 * from them through the Setup methods. It also shifts controls left, halves its width and shrinks
 * its height for hidden sections. The eventStarted flag stays false while controls are filled from
 * code, so change handlers skip write-back until construction ends; handlers that rebuild the size
 * controls clear it around the rebuild. User actions are passed on through public events, and
 * several buttons close the parent form as part of their click.
 */
#pragma warning disable RS0016, RS0036
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;
using ToolTip = ValleLia.Application.ToolTip;

namespace ValleLia.Commands.Facility
{
	public class VerticalPipingCreateContextPanel : UserControl, IMoveFocusByEnterKey
	{
		private System.ComponentModel.IContainer components;

		private LayerComboBox layerComboBox;

		private Label layerLabel;

		private Label size3Label;

		private FlatComboBox comboBoxKubun;

		private Label partsSubSetLabel;

		private ObjectTreeComboBox partsSubSetComboBox;

		private ValueBox wiringMaterialValueBox;

		private FlatButton flatButtonWHChange;

		private Label size2Label;

		private Label size1Label;

		private CheckBox reverseVerticalVectorCheckBox;

		private FlatComboBox baseFloor2ComboBox;

		private CheckBox sizeCheckBox;

		private Label height2Label;

		private Label height1Label;

		private FlatComboBox baseFloor1ComboBox;

		private FlatButton locationChangeButton;

		private FlatButton ductulatorButton;

		private FlatButton flatButtonElCalc;

		private CheckBox shaftCheckBox;

		private Panel panel1;

		/// <summary>
		/// The piping panel that owns the size, parts-subset and wiring-material state; most
		/// handlers read from and write to it, and many of them call it without a null check.
		/// </summary>
		private PipingCreatePanel panel;

		/// <summary>
		/// Source of the two heights, the floor names and the shaft flag; its values are used only
		/// when it is not null.
		/// </summary>
		private VerticalPipingCreateHeightPanel heightPanel;

		/// <summary>
		/// When not null, this panel takes over the shaft flag and supplies the base-floor name
		/// instead of the height panel.
		/// </summary>
		private VerticalPipingCreateFloorPanel floorPanel;

		/// <summary>
		/// Holds the layer division, the layer kind flag and the selected layer; the layer combo
		/// box is filled from it.
		/// </summary>
		private LayerPanel layerPanel;

		/// <summary>
		/// False while controls are being set from code. Most change handlers test it first, so
		/// setting a control's value during setup does not write back to the owning panels or raise
		/// SizeTextChanged.
		/// </summary>
		private bool eventStarted;

		private TextBoxWithUnit height1TextBox;

		private TextBoxWithUnit height2TextBox;

		private Label label1;

		private CheckBox rackBothSidescheckBox;

		private ValueBox divisionComboBox;

		private ValueBox comboBoxWithHeadlinePlanSubset;

		private ValueBox size1ComboBox;

		private ValueBox size3ComboBox;

		private ValueBox size2ComboBox;

		private ValueBox sizeRefrigerantPipeComboBox;

		private FlatButton refrigerantPipeSizeflatButton;

		private ValueBox comboBoxBaseFloorName;

		private SpotPartsRotateControlPlane contextControlRotate;

		private ValueBox sizeBusductComboBox;

		private CheckBox checkBoxT16;

		private FlatButton whSelectButton;

		private Panel panel2;

		private PipingCreateInsulationAndFlowPanel insulationAndFlowPanel;

		private CheckBox insulationDisplayCheckBox;

		private ValueBox insulationThicknessValueBox;

		private ValueBox insulationTypeValueBox;

		private CheckBox insulationCheckBox;

		private CheckBox flowDisplayCheckBox;

		private CheckBox flowReverseCheckBox;

		/// <summary>
		/// While true, LayerComboBox_SelectedChanged returns at once, so refilling the layer combo
		/// box from the layer panel does not change the panel's selected layer.
		/// </summary>
		private bool noEventLayerSelectedChanged;

		/// <summary>
		/// Set only around the constructor's assignment of comboBoxKubun.Selected, so that
		/// assignment does not write back to layerPanel.LayerKubun or rebuild the layer controls.
		/// </summary>
		private bool noEventKubunSelectedChanged;

		#region Event

		public event EventHandler ClickLocationChangeButton;

		public event EventHandler PartsSubSetSelectedChanged;

		public event EventHandler SizeTextChanged;

		public event EventHandler DuctulatorButtonClick;

		public event EventHandler RefrigerantPipeSizeflatButtonClick;

		public event EventHandler T16CheckedChanged;

		/// <summary>
		/// Each raise method copies the event to a local before the null test, so a handler removed
		/// between the test and the call does not cause a null invocation.
		/// </summary>
		protected void raise_ClickLocationChangeButton(object sender, EventArgs e)
		{
			EventHandler handler = this.ClickLocationChangeButton;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_PartsSubSetSelectedChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.PartsSubSetSelectedChanged;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_SizeTextChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.SizeTextChanged;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_DuctulatorButtonClick(object sender, EventArgs e)
		{
			EventHandler handler = this.DuctulatorButtonClick;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_RefrigerantPipeSizeflatButtonClick(object sender, EventArgs e)
		{
			EventHandler handler = this.RefrigerantPipeSizeflatButtonClick;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_T16CheckedChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.T16CheckedChanged;
			if (handler != null)
				handler(sender, e);
		}

		#endregion Event

		#region Init

		/// <summary>
		/// The panel arguments are stored by reference and shared with their owner, so edits made
		/// here appear in them right away. If any step throws, the finally block disposes the
		/// control before the exception leaves the constructor.
		/// </summary>
		public VerticalPipingCreateContextPanel(PipingCreatePanel panel1, VerticalPipingCreateHeightPanel panel2, VerticalPipingCreateFloorPanel panel3, PipingCreateInsulationAndFlowPanel panel4, LayerPanel layerPanel, SpotPartsRotateControlPlane contextControlRotate)
		{
			// Becomes true only after every step has run; the finally block reads it to tell a
			// failed construction from a successful one.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				int leftWidth = this.Width / 2;

				// Before the left shift, the wiring-material box takes the Y of the plan subset
				// box and the W/H change button takes the Y of the refrigerant size button, so
				// each pair ends up on a shared row.
				this.wiringMaterialValueBox.Location = new Point(this.wiringMaterialValueBox.Location.X, this.comboBoxWithHeadlinePlanSubset.Location.Y);
				this.flatButtonWHChange.Location = new Point(this.flatButtonWHChange.Location.X, this.refrigerantPipeSizeflatButton.Location.Y);
				this.wiringMaterialValueBox.Location = new Point(this.wiringMaterialValueBox.Location.X - leftWidth, this.wiringMaterialValueBox.Location.Y);
				this.comboBoxWithHeadlinePlanSubset.Location = new Point(this.comboBoxWithHeadlinePlanSubset.Location.X - leftWidth, this.comboBoxWithHeadlinePlanSubset.Location.Y);
				this.sizeCheckBox.Location = new Point(this.sizeCheckBox.Location.X - leftWidth, this.sizeCheckBox.Location.Y);
				this.sizeRefrigerantPipeComboBox.Location = new Point(this.sizeRefrigerantPipeComboBox.Location.X - leftWidth, this.sizeRefrigerantPipeComboBox.Location.Y);
				this.refrigerantPipeSizeflatButton.Location = new Point(this.refrigerantPipeSizeflatButton.Location.X - leftWidth, this.refrigerantPipeSizeflatButton.Location.Y);
				this.flatButtonWHChange.Location = new Point(this.flatButtonWHChange.Location.X - leftWidth, this.flatButtonWHChange.Location.Y);
				this.label1.Location = new Point(this.label1.Location.X - leftWidth, this.label1.Location.Y);
				this.comboBoxBaseFloorName.Location = new Point(this.comboBoxBaseFloorName.Location.X - leftWidth, this.comboBoxBaseFloorName.Location.Y);

				this.panel = panel1;
				this.heightPanel = panel2;
				this.floorPanel = panel3;
				this.insulationAndFlowPanel = panel4;
				this.layerPanel = layerPanel;
				this.contextControlRotate = contextControlRotate;
				// The width is cut only after every shifted control has been moved, because
				// leftWidth was read from the full width.
				this.Width = leftWidth;

				// Items for the kind combo box come from the application value list with this
				// name; if that list is missing, the combo box stays empty.
				string name1 = "LayerKubun";
				ValueList valueList2 = ValleLia.Application.ValueLists[name1];
				if (valueList2 != null)
				{
					this.comboBoxKubun.Items.AddRange(valueList2.GetNameArray());
				}
				this.eventStarted = false;

				Application.ToolTip.Set(this.whSelectButton, "PipingCreate.WHChange_ElBusduct");

				// The W/H change tooltip depends on the material mode: Duct gets one text key and
				// every other mode gets the other.
				if (panel1.MaterialMode == (int)ValleLia.Entities.FacilityItems.Size.MaterialMode.Duct)
				{
					Application.ToolTip.Set(this.flatButtonWHChange, "PipingCreate.WHChange");
				}
				else
				{
					Application.ToolTip.Set(this.flatButtonWHChange, "PipingCreate.WHChange_El");
				}

				// Piping mode gets one title and text for the sizing button; every other mode gets
				// a different pair shown as a message box.
				if (panel1.MaterialMode == (int)ValleLia.Entities.FacilityItems.Size.MaterialMode.Piping)
				{
					ValleLia.Application.ToolTip.Set(this.ductulatorButton, "フローメジャー", "配管のサイズを求めます。");
				}
				else
				{
					ValleLia.Application.ToolTip.Set(this.ductulatorButton, "ダクチュレーター", "ダクトのサイズを求めます。",
						(int)ToolTip.Type.MessageBox);
				}

				// The calculation button gets a tooltip only in Electric or Rack mode; other modes
				// set none here.
				if (panel1.MaterialMode == (int)ValleLia.Entities.FacilityItems.Size.MaterialMode.Electric)
				{
					ValleLia.Application.ToolTip.Set(this.flatButtonElCalc, "電線管サイズの計算", "電線管に敷設したケーブルに併せて、管サイズを計算します。");
				}
				else if (panel1.MaterialMode == (int)ValleLia.Entities.FacilityItems.Size.MaterialMode.Rack)
				{
					ValleLia.Application.ToolTip.Set(this.flatButtonElCalc, "ケーブルラックサイズの計算", "ケーブルラックに敷設したケーブルに併せて、ラックサイズを計算します。");
				}
				Application.ToolTip.Set(this.refrigerantPipeSizeflatButton, "冷媒サイズの設定", "冷媒サイズの追加、変更及び表示方法の設定を行います。");

				//コントロールの初期化

				this.SetupSizeControls();
				// Size controls are set up before the parts subset, and the parts subset before
				// the height and insulation sections, because each of the later steps may move
				// panel1 or reduce this control's Height, which the earlier steps depend on.
				this.SetupPartsSubSetComboBox();
				this.SetupHeightControls();
				this.SetupInsulationAndFlowPanel();

				// The kind combo box shows index 0 when layerPanel.LayerKubun is true and index 1
				// otherwise; the flag keeps this assignment from writing the same value back.
				this.noEventKubunSelectedChanged = true;
				this.comboBoxKubun.Selected = this.layerPanel.LayerKubun ? 0 : 1;
				this.noEventKubunSelectedChanged = false;

				// Passing true subscribes the layer panel to MaskStateChanged. This is the only
				// call with true, so the subscription is made once.
				this.SetupLayerControls(true);

				// Called again after SetupSizeControls has already run it, so the rotate panel's
				// Enabled state matches the final size state.
				this.SetRotateEnabled();

				this.reverseVerticalVectorCheckBox.Visible = this.panel.VisibleReverseVerticalVector;
				this.reverseVerticalVectorCheckBox.Checked = this.panel.ReverseVerticalVector;

				this.rackBothSidescheckBox.Visible = this.panel.VisibleRackBothSides;
				this.rackBothSidescheckBox.Checked = this.panel.RackBothSides;

				//フロア設定表示
				//基準面選択の表示。T16チェックボックスの表示。
				//スリーブ高さ設定表示
				this.comboBoxBaseFloorName.Visible = false;
				// When the reverse-direction check box is hidden, the shaft check box moves into
				// its slot and the T16 check box is placed right after it on the same row.
				if (!this.reverseVerticalVectorCheckBox.Visible)
				{
					this.shaftCheckBox.Location = this.reverseVerticalVectorCheckBox.Location; //スリーブはこっち
																							   //基準面選択
					this.checkBoxT16.Visible = panel1.IsVisibleT16CheckBox();
					this.checkBoxT16.Checked = panel1.T16CheckBoxChecked;
					this.checkBoxT16.Location = new Point(shaftCheckBox.Location.X + shaftCheckBox.Width, this.shaftCheckBox.Location.Y);
					// In plan mode, for material modes numbered below Electric, both height rows
					// are replaced by the single base-floor name box, and the control shrinks by
					// one row.
					if (ValleLia.Application.PlanMode && panel1.MaterialMode < (int)ValleLia.Entities.FacilityItems.Size.MaterialMode.Electric)
					{
						this.height1Label.Visible = false;
						this.height2Label.Visible = false;
						this.height1TextBox.Visible = false;
						this.height2TextBox.Visible = false;
						this.baseFloor1ComboBox.Visible = false;
						this.baseFloor2ComboBox.Visible = false;
						this.label1.Visible = true;
						this.comboBoxBaseFloorName.Visible = true;
						// The row pitch is the gap between the two height boxes. For example,
						// boxes at Y 100 and Y 125 give 25, so Height drops by 25 and the shaft
						// check box and location button move up by 25.
						int sizeWidth = this.height2TextBox.Location.Y - this.height1TextBox.Location.Y;
						this.Height -= sizeWidth;
						this.shaftCheckBox.Location = new Point(this.shaftCheckBox.Location.X, this.shaftCheckBox.Location.Y - sizeWidth);
						this.locationChangeButton.Location = new Point(this.locationChangeButton.Location.X, this.locationChangeButton.Location.Y - sizeWidth);
					}
				}

				// From here on, user edits are written back to the owning panels.
				this.eventStarted = true;

				initialized = true;
			}
			finally
			{
				// Disposes only when construction failed, so a half-built control is not left
				// holding its handles.
				if (!initialized)
					base.Dispose(true);
			}
		}

		#endregion Init

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		///  デザイナ サポートに必要なメソッドです。このメソッドの内容を
		///  コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VerticalPipingCreateContextPanel));
			this.layerComboBox = new LayerComboBox();
			this.layerLabel = new Label();
			this.size3Label = new Label();
			this.partsSubSetLabel = new Label();
			this.partsSubSetComboBox = new ObjectTreeComboBox();
			this.comboBoxKubun = new FlatComboBox();
			this.wiringMaterialValueBox = new ValueBox();
			this.flatButtonWHChange = new FlatButton();
			this.size2Label = new Label();
			this.size1Label = new Label();
			this.reverseVerticalVectorCheckBox = new CheckBox();
			this.baseFloor2ComboBox = new FlatComboBox();
			this.sizeCheckBox = new CheckBox();
			this.height2Label = new Label();
			this.height1Label = new Label();
			this.baseFloor1ComboBox = new FlatComboBox();
			this.locationChangeButton = new FlatButton();
			this.ductulatorButton = new FlatButton();
			this.flatButtonElCalc = new FlatButton();
			this.shaftCheckBox = new CheckBox();
			this.panel1 = new Panel();
			this.refrigerantPipeSizeflatButton = new FlatButton();
			this.panel2 = new Panel();
			this.flowReverseCheckBox = new CheckBox();
			this.insulationDisplayCheckBox = new CheckBox();
			this.insulationThicknessValueBox = new ValueBox();
			this.insulationTypeValueBox = new ValueBox();
			this.insulationCheckBox = new CheckBox();
			this.flowDisplayCheckBox = new CheckBox();
			this.whSelectButton = new FlatButton();
			this.checkBoxT16 = new CheckBox();
			this.comboBoxBaseFloorName = new ValueBox();
			this.sizeRefrigerantPipeComboBox = new ValueBox();
			this.size3ComboBox = new ValueBox();
			this.size2ComboBox = new ValueBox();
			this.size1ComboBox = new ValueBox();
			this.rackBothSidescheckBox = new CheckBox();
			this.label1 = new Label();
			this.height1TextBox = new TextBoxWithUnit();
			this.height2TextBox = new TextBoxWithUnit();
			this.sizeBusductComboBox = new ValueBox();
			this.divisionComboBox = new ValueBox();
			this.comboBoxWithHeadlinePlanSubset = new ValueBox();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// layerComboBox
			// 
			resources.ApplyResources(this.layerComboBox, "layerComboBox");
			this.layerComboBox.Name = "layerComboBox";
			this.layerComboBox.SelectedChanged += new System.EventHandler(this.LayerComboBox_SelectedChanged);
			// 
			// layerLabel
			// 
			resources.ApplyResources(this.layerLabel, "layerLabel");
			this.layerLabel.Name = "layerLabel";
			// 
			// size3Label
			// 
			resources.ApplyResources(this.size3Label, "size3Label");
			this.size3Label.Name = "size3Label";
			// 
			// partsSubSetLabel
			// 
			resources.ApplyResources(this.partsSubSetLabel, "partsSubSetLabel");
			this.partsSubSetLabel.Name = "partsSubSetLabel";
			// 
			// partsSubSetComboBox
			// 
			resources.ApplyResources(this.partsSubSetComboBox, "partsSubSetComboBox");
			this.partsSubSetComboBox.BoxOnly = true;
			this.partsSubSetComboBox.Expand = true;
			this.partsSubSetComboBox.Name = "partsSubSetComboBox";
			this.partsSubSetComboBox.SelectedChanged += new System.EventHandler(this.partsSubSetComboBox_SelectedChanged);
			// 
			// comboBoxKubun
			// 
			resources.ApplyResources(this.comboBoxKubun, "comboBoxKubun");
			this.comboBoxKubun.ItemImageKeyArray = new string[0];
			this.comboBoxKubun.ItemWidth = 60;
			this.comboBoxKubun.Name = "comboBoxKubun";
			this.comboBoxKubun.SelectedChanged += new System.EventHandler(this.comboBoxKubun_SelectedChanged);
			// 
			// wiringMaterialValueBox
			// 
			resources.ApplyResources(this.wiringMaterialValueBox, "wiringMaterialValueBox");
			this.wiringMaterialValueBox.DropDownMaximumHeight = 400;
			this.wiringMaterialValueBox.Name = "wiringMaterialValueBox";
			this.wiringMaterialValueBox.OwnerDrawItem = true;
			this.wiringMaterialValueBox.OwnerDrawTitle = true;
			this.wiringMaterialValueBox.OwnerDropDown = true;
			this.wiringMaterialValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.wiringMaterialValueBox.DrawItem += new DrawItemEventHandler(this.wiringMaterialValueBox_DrawItem);
			this.wiringMaterialValueBox.DropDown += new EventHandler(this.wiringMaterialValueBox_DropDown);
			this.wiringMaterialValueBox.DrawTitle += new DrawItemEventHandler(this.wiringMaterialValueBox_DrawTitle);
			// 
			// flatButtonWHChange
			// 
			resources.ApplyResources(this.flatButtonWHChange, "flatButtonWHChange");
			this.flatButtonWHChange.ButtonImageKey = "WHChange";
			this.flatButtonWHChange.FlatStyle = false;
			this.flatButtonWHChange.Name = "flatButtonWHChange";
			this.flatButtonWHChange.ShowImage = true;
			this.flatButtonWHChange.ShowText = false;
			this.flatButtonWHChange.ButtonClick += new System.EventHandler(this.flatButtonWHChange_ButtonClick);
			// 
			// size2Label
			// 
			resources.ApplyResources(this.size2Label, "size2Label");
			this.size2Label.Name = "size2Label";
			// 
			// size1Label
			// 
			resources.ApplyResources(this.size1Label, "size1Label");
			this.size1Label.Name = "size1Label";
			// 
			// reverseVerticalVectorCheckBox
			// 
			resources.ApplyResources(this.reverseVerticalVectorCheckBox, "reverseVerticalVectorCheckBox");
			this.reverseVerticalVectorCheckBox.Name = "reverseVerticalVectorCheckBox";
			this.reverseVerticalVectorCheckBox.UseVisualStyleBackColor = true;
			this.reverseVerticalVectorCheckBox.CheckedChanged += new System.EventHandler(this.ReverseVerticalVectorCheckBox_CheckedChanged);
			// 
			// baseFloor2ComboBox
			// 
			resources.ApplyResources(this.baseFloor2ComboBox, "baseFloor2ComboBox");
			this.baseFloor2ComboBox.ItemImageKeyArray = new string[0];
			this.baseFloor2ComboBox.ItemWidth = 60;
			this.baseFloor2ComboBox.Name = "baseFloor2ComboBox";
			this.baseFloor2ComboBox.SelectedChanged += new System.EventHandler(this.BaseFloor2ComboBox_SelectedChanged);
			// 
			// sizeCheckBox
			// 
			resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
			this.sizeCheckBox.Name = "sizeCheckBox";
			this.sizeCheckBox.UseVisualStyleBackColor = true;
			this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.sizeCheckBox_CheckedChanged);
			// 
			// height2Label
			// 
			resources.ApplyResources(this.height2Label, "height2Label");
			this.height2Label.Name = "height2Label";
			// 
			// height1Label
			// 
			resources.ApplyResources(this.height1Label, "height1Label");
			this.height1Label.Name = "height1Label";
			// 
			// baseFloor1ComboBox
			// 
			resources.ApplyResources(this.baseFloor1ComboBox, "baseFloor1ComboBox");
			this.baseFloor1ComboBox.ItemImageKeyArray = new string[0];
			this.baseFloor1ComboBox.ItemWidth = 60;
			this.baseFloor1ComboBox.Name = "baseFloor1ComboBox";
			this.baseFloor1ComboBox.SelectedChanged += new System.EventHandler(this.BaseFloor1ComboBox_SelectedChanged);
			// 
			// locationChangeButton
			// 
			resources.ApplyResources(this.locationChangeButton, "locationChangeButton");
			this.locationChangeButton.Name = "locationChangeButton";
			this.locationChangeButton.ButtonClick += new System.EventHandler(this.LocationChangeButton_Click);
			// 
			// ductulatorButton
			// 
			resources.ApplyResources(this.ductulatorButton, "ductulatorButton");
			this.ductulatorButton.ButtonImageKey = "Ductulator";
			this.ductulatorButton.FlatStyle = false;
			this.ductulatorButton.Name = "ductulatorButton";
			this.ductulatorButton.ShowImage = true;
			this.ductulatorButton.ShowText = false;
			this.ductulatorButton.ButtonClick += new System.EventHandler(this.ductulatorButton_ButtonClick);
			// 
			// flatButtonElCalc
			// 
			resources.ApplyResources(this.flatButtonElCalc, "flatButtonElCalc");
			this.flatButtonElCalc.FlatStyle = false;
			this.flatButtonElCalc.Name = "flatButtonElCalc";
			this.flatButtonElCalc.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
			this.flatButtonElCalc.ButtonClick += new System.EventHandler(this.flatButtonElCalc_ButtonClick);
			// 
			// shaftCheckBox
			// 
			resources.ApplyResources(this.shaftCheckBox, "shaftCheckBox");
			this.shaftCheckBox.Name = "shaftCheckBox";
			this.shaftCheckBox.UseVisualStyleBackColor = true;
			this.shaftCheckBox.CheckedChanged += new System.EventHandler(this.ShaftCheckBox_CheckedChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.refrigerantPipeSizeflatButton);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.whSelectButton);
			this.panel1.Controls.Add(this.checkBoxT16);
			this.panel1.Controls.Add(this.comboBoxBaseFloorName);
			this.panel1.Controls.Add(this.sizeRefrigerantPipeComboBox);
			this.panel1.Controls.Add(this.size3ComboBox);
			this.panel1.Controls.Add(this.size2ComboBox);
			this.panel1.Controls.Add(this.size1ComboBox);
			this.panel1.Controls.Add(this.rackBothSidescheckBox);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.shaftCheckBox);
			this.panel1.Controls.Add(this.flatButtonElCalc);
			this.panel1.Controls.Add(this.ductulatorButton);
			this.panel1.Controls.Add(this.locationChangeButton);
			this.panel1.Controls.Add(this.baseFloor1ComboBox);
			this.panel1.Controls.Add(this.height1Label);
			this.panel1.Controls.Add(this.height2Label);
			this.panel1.Controls.Add(this.sizeCheckBox);
			this.panel1.Controls.Add(this.height1TextBox);
			this.panel1.Controls.Add(this.height2TextBox);
			this.panel1.Controls.Add(this.baseFloor2ComboBox);
			this.panel1.Controls.Add(this.reverseVerticalVectorCheckBox);
			this.panel1.Controls.Add(this.size1Label);
			this.panel1.Controls.Add(this.size2Label);
			this.panel1.Controls.Add(this.flatButtonWHChange);
			this.panel1.Controls.Add(this.sizeBusductComboBox);
			this.panel1.Name = "panel1";
			// 
			// refrigerantPipeSizeflatButton
			// 
			resources.ApplyResources(this.refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
			this.refrigerantPipeSizeflatButton.FlatStyle = false;
			this.refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
			this.refrigerantPipeSizeflatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
			this.refrigerantPipeSizeflatButton.ButtonClick += new System.EventHandler(this.refrigerantPipeSizeflatButton_ButtonClick);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.flowReverseCheckBox);
			this.panel2.Controls.Add(this.insulationDisplayCheckBox);
			this.panel2.Controls.Add(this.insulationThicknessValueBox);
			this.panel2.Controls.Add(this.insulationTypeValueBox);
			this.panel2.Controls.Add(this.insulationCheckBox);
			this.panel2.Controls.Add(this.flowDisplayCheckBox);
			this.panel2.Name = "panel2";
			// 
			// flowReverseCheckBox
			// 
			resources.ApplyResources(this.flowReverseCheckBox, "flowReverseCheckBox");
			this.flowReverseCheckBox.Name = "flowReverseCheckBox";
			this.flowReverseCheckBox.UseVisualStyleBackColor = true;
			this.flowReverseCheckBox.CheckedChanged += new System.EventHandler(this.flowReverseCheckBox_CheckedChanged);
			// 
			// insulationDisplayCheckBox
			// 
			resources.ApplyResources(this.insulationDisplayCheckBox, "insulationDisplayCheckBox");
			this.insulationDisplayCheckBox.Name = "insulationDisplayCheckBox";
			this.insulationDisplayCheckBox.UseVisualStyleBackColor = true;
			this.insulationDisplayCheckBox.CheckedChanged += new System.EventHandler(this.InsulationDisplayCheckBox_CheckedChanged);
			// 
			// insulationThicknessValueBox
			// 
			resources.ApplyResources(this.insulationThicknessValueBox, "insulationThicknessValueBox");
			this.insulationThicknessValueBox.Name = "insulationThicknessValueBox";
			this.insulationThicknessValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.insulationThicknessValueBox.ValueType = ValleLia.Forms.Controls.ValueType.FloatPositive;
			this.insulationThicknessValueBox.TextChanged += new System.EventHandler(this.InsulationThicknessValueBox_ValueChanged);
			// 
			// insulationTypeValueBox
			// 
			resources.ApplyResources(this.insulationTypeValueBox, "insulationTypeValueBox");
			this.insulationTypeValueBox.Name = "insulationTypeValueBox";
			this.insulationTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.insulationTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.InsulationTypeValueBox_SelectedIndexChanged);
			// 
			// insulationCheckBox
			// 
			resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
			this.insulationCheckBox.Name = "insulationCheckBox";
			this.insulationCheckBox.UseVisualStyleBackColor = true;
			this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
			// 
			// flowDisplayCheckBox
			// 
			resources.ApplyResources(this.flowDisplayCheckBox, "flowDisplayCheckBox");
			this.flowDisplayCheckBox.Name = "flowDisplayCheckBox";
			this.flowDisplayCheckBox.UseVisualStyleBackColor = true;
			this.flowDisplayCheckBox.CheckedChanged += new System.EventHandler(this.FlowDisplayCheckBox_CheckedChanged);
			// 
			// whSelectButton
			// 
			resources.ApplyResources(this.whSelectButton, "whSelectButton");
			this.whSelectButton.ButtonImageKey = "WSelectBusduct";
			this.whSelectButton.FlatStyle = false;
			this.whSelectButton.Name = "whSelectButton";
			this.whSelectButton.ShowImage = true;
			this.whSelectButton.ShowText = false;
			this.whSelectButton.ButtonClick += new System.EventHandler(this.whSelectButton_ButtonClick);
			// 
			// checkBoxT16
			// 
			resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
			this.checkBoxT16.Name = "checkBoxT16";
			this.checkBoxT16.UseVisualStyleBackColor = true;
			this.checkBoxT16.CheckedChanged += new System.EventHandler(this.checkBoxT16_CheckedChanged);
			// 
			// comboBoxBaseFloorName
			// 
			resources.ApplyResources(this.comboBoxBaseFloorName, "comboBoxBaseFloorName");
			this.comboBoxBaseFloorName.BoxOnly = true;
			this.comboBoxBaseFloorName.Name = "comboBoxBaseFloorName";
			this.comboBoxBaseFloorName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxBaseFloorName.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBaseFloorName_SelectedIndexChanged);
			// 
			// sizeRefrigerantPipeComboBox
			// 
			resources.ApplyResources(this.sizeRefrigerantPipeComboBox, "sizeRefrigerantPipeComboBox");
			this.sizeRefrigerantPipeComboBox.BoxOnly = true;
			this.sizeRefrigerantPipeComboBox.DropDownMaximumHeight = 400;
			this.sizeRefrigerantPipeComboBox.Name = "sizeRefrigerantPipeComboBox";
			this.sizeRefrigerantPipeComboBox.OwnerDrawItem = true;
			this.sizeRefrigerantPipeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.sizeRefrigerantPipeComboBox.ValueType = ValleLia.Forms.Controls.ValueType.FloatPositive;
			this.sizeRefrigerantPipeComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.sizeRefrigerantPipeComboBox_DrawItem);
			this.sizeRefrigerantPipeComboBox.SelectedIndexChanged += new System.EventHandler(this.sizeRefrigerantPipeComboBox_SelectedIndexChanged);
			// 
			// size3ComboBox
			// 
			resources.ApplyResources(this.size3ComboBox, "size3ComboBox");
			this.size3ComboBox.BoxOnly = true;
			this.size3ComboBox.DropDownMaximumHeight = 400;
			this.size3ComboBox.Name = "size3ComboBox";
			this.size3ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.size3ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.FloatPositive;
			this.size3ComboBox.TextChanged += new System.EventHandler(this.Size3ComboBox_TextChanged);
			// 
			// size2ComboBox
			// 
			resources.ApplyResources(this.size2ComboBox, "size2ComboBox");
			this.size2ComboBox.BoxOnly = true;
			this.size2ComboBox.DropDownMaximumHeight = 400;
			this.size2ComboBox.Name = "size2ComboBox";
			this.size2ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.size2ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.FloatPositive;
			this.size2ComboBox.TextChanged += new System.EventHandler(this.Size2ComboBox_TextChanged);
			// 
			// size1ComboBox
			// 
			resources.ApplyResources(this.size1ComboBox, "size1ComboBox");
			this.size1ComboBox.BoxOnly = true;
			this.size1ComboBox.DropDownMaximumHeight = 400;
			this.size1ComboBox.Name = "size1ComboBox";
			this.size1ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.size1ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.FloatPositive;
			this.size1ComboBox.TextChanged += new System.EventHandler(this.Size1ComboBox_TextChanged);
			// 
			// rackBothSidescheckBox
			// 
			resources.ApplyResources(this.rackBothSidescheckBox, "rackBothSidescheckBox");
			this.rackBothSidescheckBox.Name = "rackBothSidescheckBox";
			this.rackBothSidescheckBox.UseVisualStyleBackColor = true;
			this.rackBothSidescheckBox.CheckedChanged += new System.EventHandler(this.RackBothSidescheckBox_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// height1TextBox
			// 
			resources.ApplyResources(this.height1TextBox, "height1TextBox");
			this.height1TextBox.BoxOnly = true;
			this.height1TextBox.MaxLength = 23;
			this.height1TextBox.Name = "height1TextBox";
			this.height1TextBox.ValueType = ValleLia.Forms.Controls.ValueType.FloatPositive;
			this.height1TextBox.TextChanged += new System.EventHandler(this.Height1TextBox_TextChanged);
			// 
			// height2TextBox
			// 
			resources.ApplyResources(this.height2TextBox, "height2TextBox");
			this.height2TextBox.BoxOnly = true;
			this.height2TextBox.MaxLength = 23;
			this.height2TextBox.Name = "height2TextBox";
			this.height2TextBox.ValueType = ValleLia.Forms.Controls.ValueType.FloatPositive;
			this.height2TextBox.TextChanged += new System.EventHandler(this.Height2TextBox_TextChanged);
			// 
			// sizeBusductComboBox
			// 
			resources.ApplyResources(this.sizeBusductComboBox, "sizeBusductComboBox");
			this.sizeBusductComboBox.DropDownMaximumHeight = 400;
			this.sizeBusductComboBox.Name = "sizeBusductComboBox";
			this.sizeBusductComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.sizeBusductComboBox.ValueType = ValleLia.Forms.Controls.ValueType.FloatPositive;
			this.sizeBusductComboBox.SelectedIndexChanged += new System.EventHandler(this.sizeBusductComboBox_SelectedIndexChanged);
			// 
			// divisionComboBox
			// 
			resources.ApplyResources(this.divisionComboBox, "divisionComboBox");
			this.divisionComboBox.Name = "divisionComboBox";
			this.divisionComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.divisionComboBox.SelectedIndexChanged += new System.EventHandler(this.DivisionComboBox_SelectedIndexChanged);
			// 
			// comboBoxWithHeadlinePlanSubset
			// 
			resources.ApplyResources(this.comboBoxWithHeadlinePlanSubset, "comboBoxWithHeadlinePlanSubset");
			this.comboBoxWithHeadlinePlanSubset.Name = "comboBoxWithHeadlinePlanSubset";
			this.comboBoxWithHeadlinePlanSubset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlinePlanSubset.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlinePlanSubset_SelectedIndexChanged);
			// 
			// VerticalPipingCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxWithHeadlinePlanSubset);
			this.Controls.Add(this.wiringMaterialValueBox);
			this.Controls.Add(this.partsSubSetLabel);
			this.Controls.Add(this.partsSubSetComboBox);
			this.Controls.Add(this.comboBoxKubun);
			this.Controls.Add(this.size3Label);
			this.Controls.Add(this.layerLabel);
			this.Controls.Add(this.layerComboBox);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.divisionComboBox);
			this.Name = "VerticalPipingCreateContextPanel";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// Reads or sets whether the location-change button can be clicked; GC.KeepAlive keeps this
		/// control reachable until the access has finished.
		/// </summary>
		public bool EnabledLocationChangeButton
		{
			get
			{
				bool ret = this.locationChangeButton.Enabled;
				GC.KeepAlive(this);
				return ret;
			}

			set
			{
				this.locationChangeButton.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The components container is disposed first; base.Dispose(true) runs in the finally
		/// block, so it runs even if that disposal throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
					GC.KeepAlive(this);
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

		#region IMoveFocusByEnterKey メンバ

		/// <summary>
		/// Adds the three size boxes as group 0 and the two height boxes as group 1 of the
		/// Enter-key focus order, in the order they are added.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.size1ComboBox, 0);
			list.Add(this.size2ComboBox, 0);
			list.Add(this.size3ComboBox, 0);
			list.Add(this.height1TextBox, 1);
			list.Add(this.height2TextBox, 1);
			GC.KeepAlive(this);
		}

		#endregion IMoveFocusByEnterKey メンバ

		#region Functon

		/// <summary>
		/// Refills the division list and reselects the layer panel's current division, then copies
		/// the layer list into the layer combo box. Only the constructor passes true, which adds
		/// the MaskStateChanged handler.
		/// </summary>
		private void SetupLayerControls(bool addMsg)
		{
			this.divisionComboBox.Items.Clear();
			this.divisionComboBox.Items.AddRange(this.layerPanel.LayerDivisionItems);
			this.divisionComboBox.Value = this.layerPanel.LayerDivision;

			// Setting the division value above can raise DivisionComboBox_SelectedIndexChanged,
			// which also copies the layer data.
			this.layerPanel.CopyLayerComboBoxData(this.layerComboBox);

			if (addMsg)
				this.layerComboBox.MaskStateChanged += new LayerComboBoxMaskStateChangedEventHandler(this.layerPanel.MaskStateChanged);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copies size, refrigerant and bus-duct state from the piping panel into this control's
		/// boxes and then lays them out. It runs at construction and again after size-affecting
		/// changes, with eventStarted false so the copies do not write back.
		/// </summary>
		private void SetupSizeControls()
		{
			if (null != this.panel)
			{
				// Each size box starts right after its label; the refrigerant branch below may
				// place them differently.
				this.size1ComboBox.Left = this.size1Label.Right;
				this.size2ComboBox.Left = this.size2Label.Right;
				this.size3ComboBox.Left = this.size3Label.Right;

				// Both labels are made visible before the copy so that the later lines take their
				// visibility from whatever the copy set on the matching boxes.
				this.size2Label.Visible = true;
				this.size3Label.Visible = true;

				this.panel.CopyToSizeCheckBox(this.sizeCheckBox);
				this.panel.CopyToSize1ComboBox(this.size1ComboBox);
				this.panel.CopyToSize2ComboBox(this.size2ComboBox);
				this.panel.CopyToSize3ComboBox(this.size3ComboBox);
				this.panel.CopyToSizeRefrigerantPipeComboBox(this.sizeRefrigerantPipeComboBox, this.refrigerantPipeSizeflatButton);
				this.panel.CopyToSizeBusductComboBox(this.sizeBusductComboBox);

				this.size2Label.Visible = this.size2ComboBox.Visible;
				this.size3Label.Visible = this.size3ComboBox.Visible;

				this.flatButtonWHChange.Visible = this.panel.IsWHChangeVisible();
				// The W/H change button is enabled only when the second size box is, since it
				// swaps the first and second sizes.
				this.flatButtonWHChange.Enabled = this.size2ComboBox.Enabled;

				this.whSelectButton.Visible = this.sizeBusductComboBox.Visible;
				this.whSelectButton.Enabled = this.sizeBusductComboBox.Enabled;
				if (this.whSelectButton.Visible)
				{
					this.whSelectButton.ButtonImageKey = this.panel.WhSelectButtonImageKey;
				}

				// The first size label is hidden whenever the size check box is shown, because the
				// two occupy the same place.
				this.size1Label.Visible = !this.sizeCheckBox.Visible;
				// When a refrigerant size box is shown, it takes the tab slot after size 1 and the
				// size boxes are chained to its right without labels. In replace order the chain
				// runs size 3, size 1, size 2 (or size 2, size 1 when size 3 is hidden); otherwise
				// it runs size 1, size 2, size 3.
				if (this.sizeRefrigerantPipeComboBox.Visible)
				{
					this.sizeRefrigerantPipeComboBox.TabIndex = this.size1ComboBox.TabIndex + 1;
					this.refrigerantPipeSizeflatButton.Left = this.sizeRefrigerantPipeComboBox.Right;
					if (this.panel.IsReplaceSizeControl())
					{
						if (this.size3ComboBox.Visible)
						{
							this.size3ComboBox.Left = this.refrigerantPipeSizeflatButton.Right;
							this.size1ComboBox.Left = this.size3ComboBox.Right;
							this.size2ComboBox.Left = this.size1ComboBox.Right;
						}
						else
						{
							this.size2ComboBox.Left = this.refrigerantPipeSizeflatButton.Right;
							this.size1ComboBox.Left = this.size2ComboBox.Right;
						}
					}
					else
					{
						this.size1ComboBox.Left = this.refrigerantPipeSizeflatButton.Right;
						this.size2ComboBox.Left = this.size1ComboBox.Right;
						this.size3ComboBox.Left = this.size2ComboBox.Right;
					}
					this.size2Label.Visible = false;
					this.size3Label.Visible = false;
				}

				this.ductulatorButton.Visible = this.panel.IsVisibleDuctulatorButton();
				this.ductulatorButton.Enabled = this.panel.IsEnabledDuctulatorButton();

				this.flatButtonElCalc.Visible = this.panel.IsVisibleElCalcButton();
				if (this.flatButtonElCalc.Visible)
				{
					this.flatButtonElCalc.Enabled = this.panel.IsEnableElCalcButton();
					this.flatButtonElCalc.Top = this.size1ComboBox.Top;
				}

				this.checkBoxT16.Visible = this.panel.IsVisibleT16CheckBox();
				this.checkBoxT16.Enabled = this.panel.IsEnableT16CheckBox();

				// The bus-duct W/H select button sits on the row of the W/H change button, just
				// right of the bus-duct box: for example, a box at X 40 and width 80 puts it at X
				// 120.
				if (this.whSelectButton.Visible)
				{
					Point locationWHChangeButton = this.flatButtonWHChange.Location;
					int x = sizeBusductComboBox.Location.X + sizeBusductComboBox.Width;
					Point location1 = new Point(x, locationWHChangeButton.Y);
					this.whSelectButton.Location = location1;
				}

				this.SetRotateEnabled();
			}
		}

		/// <summary>
		/// Copies heights, floor lists and selections from the height panel. If the floor panel
		/// exists, it supplies the shaft flag and the base-floor name; otherwise the height panel
		/// supplies the shaft flag.
		/// </summary>
		private void SetupHeightControls()
		{
			if (null != this.heightPanel)
			{
				this.height1TextBox.ValueDouble = this.heightPanel.HeightValue1;
				this.height2TextBox.ValueDouble = this.heightPanel.HeightValue2;

				// Both floor combo boxes get the same floor names, so their Selected indexes refer
				// to the same list.
				this.baseFloor1ComboBox.Items.AddRange(this.heightPanel.FloorHeightSetting.GetNamesArray());
				this.baseFloor2ComboBox.Items.AddRange(this.heightPanel.FloorHeightSetting.GetNamesArray());

				this.baseFloor1ComboBox.Selected = this.heightPanel.SelectedFloor1;
				this.baseFloor2ComboBox.Selected = this.heightPanel.SelectedFloor2;

				if (null != this.floorPanel)
				{
					this.shaftCheckBox.Checked = this.floorPanel.IsShaft;
					this.comboBoxBaseFloorName.Items.AddRange(this.heightPanel.FloorHeightSetting.GetNamesArray());
					// Selects the floor panel's base-floor name by its position in the list; the
					// result depends on what IndexOf returns for a name that is not present.
					this.comboBoxBaseFloorName.SelectedIndex = this.comboBoxBaseFloorName.IndexOf(this.floorPanel.BaseFloorName);
				}
				else
				{
					this.shaftCheckBox.Checked = this.heightPanel.IsShaft;
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Fills the plan subset, parts subset and wiring-material boxes from the piping panel.
		/// When the label is shown but all three boxes were hidden, the label is hidden too, panel1
		/// moves up into its place and the control loses one label height.
		/// </summary>
		private void SetupPartsSubSetComboBox()
		{
			if (null != this.panel)
			{
				this.panel.CopyToPlanPartsSubSetComboBox(this.comboBoxWithHeadlinePlanSubset);
				this.panel.CopyToPartsSubSetComboBox(this.partsSubSetComboBox);
				this.panel.CopyToWiringMaterialValueBox(this.wiringMaterialValueBox);
				if (this.partsSubSetLabel.Visible && !this.partsSubSetComboBox.Visible && !this.comboBoxWithHeadlinePlanSubset.Visible && !this.wiringMaterialValueBox.Visible)
				{
					this.partsSubSetLabel.Visible = this.partsSubSetComboBox.Visible;

					Point location = this.partsSubSetLabel.Location;
					this.panel1.Location = location;
					int widthBottomLabel = this.partsSubSetLabel.Height;
					this.Height -= widthBottomLabel;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// If there is no visible insulation-and-flow panel, panel2 is hidden, the location and
		/// calculation buttons move up by its height, and panel1 and this control each shrink by
		/// that height. Otherwise its controls are filled.
		/// </summary>
		private void SetupInsulationAndFlowPanel()
		{
			if (!(this.insulationAndFlowPanel != null && this.insulationAndFlowPanel.Visible))
			{
				this.panel2.Visible = false;
				int baseWidth = this.locationChangeButton.Top - this.panel2.Height;
				this.locationChangeButton.Top = baseWidth;
				baseWidth = this.flatButtonElCalc.Top - this.panel2.Height;
				this.flatButtonElCalc.Top = baseWidth;
				this.panel1.Height -= this.panel2.Height;
				int heightSize = this.panel2.Height;

				this.Height -= heightSize;
				return;
			}

			//リストボックス設定
			string name1 = "AutoInsulation";
			// The insulation type list comes from the application value list with this name; an
			// item's value is read back later as a boolean.
			this.insulationTypeValueBox.Items.AddRange(Application.ValueLists[name1]);

			this.insulationThicknessValueBox.Items.AddRange(this.insulationAndFlowPanel.GetThicknessHistories());

			//フローパネル
			this.flowDisplayCheckBox.Enabled = this.insulationAndFlowPanel.FlowEnable;

			//断熱パネル
			this.insulationCheckBox.Enabled = this.insulationAndFlowPanel.InsulationEnable;
			// Type and display settings are editable only when insulation is both enabled and
			// attached. Thickness also needs automatic insulation to be off, since it is entered
			// by hand only then.
			this.insulationTypeValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach ? true : false;
			this.insulationThicknessValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach && !this.insulationAndFlowPanel.IsAutoInsulation
				? true : false;
			this.insulationDisplayCheckBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach ? true : false;

			this.flowDisplayCheckBox.Checked = this.insulationAndFlowPanel.FlowDisplay;
			this.insulationCheckBox.Checked = this.insulationAndFlowPanel.InsulationAttach;
			// Looks up the item whose value is the text of the automatic-insulation boolean; a
			// negative (not found) index falls back to the first item.
			this.insulationTypeValueBox.SelectedIndex = System.Math.Max(this.insulationTypeValueBox.IndexOfValue(this.insulationAndFlowPanel.IsAutoInsulation.ToString()), 0);
			this.insulationThicknessValueBox.ValueDouble = this.insulationAndFlowPanel.InsulationThickness;
			this.insulationDisplayCheckBox.Checked = this.insulationAndFlowPanel.InsulationDisplay;

			//フローパネル内のチェック
			this.flowReverseCheckBox.Checked = this.insulationAndFlowPanel.FlowReverse;
			// Reverse flow can be set only while flow display is checked;
			// FlowDisplayCheckBox_CheckedChanged keeps this in step afterwards.
			this.flowReverseCheckBox.Enabled = this.flowDisplayCheckBox.Checked;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each size box writes its text into the matching size on the piping panel. The
		/// refrigerant size box is then refilled, because its choices may depend on the new size,
		/// and SizeTextChanged is raised to outside listeners.
		/// </summary>
		private void Size1ComboBox_TextChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && null != this.panel)
			{
				this.panel.Size1Text = this.size1ComboBox.Text;

				this.panel.CopyToSizeRefrigerantPipeComboBox(this.sizeRefrigerantPipeComboBox, this.refrigerantPipeSizeflatButton);

				this.raise_SizeTextChanged(sender, e);
			}
		}

		private void Size2ComboBox_TextChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && null != this.panel)
			{
				this.panel.Size2Text = this.size2ComboBox.Text;

				this.panel.CopyToSizeRefrigerantPipeComboBox(this.sizeRefrigerantPipeComboBox, this.refrigerantPipeSizeflatButton);

				this.raise_SizeTextChanged(sender, e);
			}
		}

		private void Size3ComboBox_TextChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && null != this.panel)
			{
				this.panel.Size3Text = this.size3ComboBox.Text;

				this.panel.CopyToSizeRefrigerantPipeComboBox(this.sizeRefrigerantPipeComboBox, this.refrigerantPipeSizeflatButton);

				this.raise_SizeTextChanged(sender, e);
			}
		}

		/// <summary>
		/// Sends the check state to the piping panel, then rebuilds the size controls with
		/// eventStarted false so the copied values do not fire these handlers again.
		/// </summary>
		private void sizeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				if (null != this.panel)
				{
					this.panel.SetPlanSizeCheckBox(this.sizeCheckBox.Checked);
				}

				this.eventStarted = false;
				this.SetupSizeControls();
				this.eventStarted = true;
			}
		}

		private void BaseFloor1ComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				if (null != this.heightPanel)
				{
					this.heightPanel.FloorName1 = this.baseFloor1ComboBox.SelectedText;
					// Setting the first floor name can change the second on the height panel, so
					// the second combo box is brought back in line with it.
					this.baseFloor2ComboBox.SelectedText = this.heightPanel.FloorName2;
				}
				GC.KeepAlive(this);
			}
		}

		private void BaseFloor2ComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				if (null != this.heightPanel)
				{
					this.heightPanel.FloorName2 = this.baseFloor2ComboBox.SelectedText;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Stores the parsed value of the height box in the height panel; no range check is done
		/// here.
		/// </summary>
		private void Height1TextBox_TextChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				if (null != this.heightPanel)
				{
					this.heightPanel.HeightValue1 = this.height1TextBox.ValueDouble;
				}
				GC.KeepAlive(this);
			}
		}

		private void Height2TextBox_TextChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				if (null != this.heightPanel)
				{
					this.heightPanel.HeightValue2 = this.height2TextBox.ValueDouble;
				}
				GC.KeepAlive(this);
			}
		}

		private void ReverseVerticalVectorCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				if (null != this.panel)
				{
					this.panel.ReverseVerticalVector = this.reverseVerticalVectorCheckBox.Checked;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Changing the both-sides setting can change sizes on the piping panel, so sizes 1 and 2
		/// are read back into their boxes.
		/// </summary>
		private void RackBothSidescheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				if (null != this.panel)
				{
					this.panel.RackBothSides = this.rackBothSidescheckBox.Checked;
					this.size1ComboBox.ValueDouble = this.panel.Size1;
					this.size2ComboBox.ValueDouble = this.panel.Size2;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// T16チェック時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkBoxT16_CheckedChanged(object sender, EventArgs e)
		{
			this.panel.T16CheckBoxChecked = this.checkBoxT16.Checked;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Stores the chosen division in the layer panel and refills the layer combo box with the
		/// layer-change handler muted. The parts subset path is then copied from the piping panel,
		/// which may have changed it.
		/// </summary>
		private void DivisionComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			//レイヤ区分
			this.layerPanel.LayerDivision = this.divisionComboBox.Value; //レイヤ区分

			//レイヤコンボ
			this.noEventLayerSelectedChanged = true;
			this.layerPanel.CopyLayerComboBoxData(this.layerComboBox);
			this.noEventLayerSelectedChanged = false;
			this.partsSubSetComboBox.SelectedPath = this.panel.PartsSubSetComboBox.SelectedPath;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clears the layer panel's selected layer when the name is empty or null; otherwise it
		/// selects the layer by name. This write-back happens even while eventStarted is false.
		/// </summary>
		private void LayerComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// Setした時用
			if (this.noEventLayerSelectedChanged)
				return;

			if (string.IsNullOrEmpty(this.layerComboBox.SelectedLayerName))
			{
				this.layerPanel.SelectedLayer = null;
			}
			else
			{
				this.layerPanel.LayerName = this.layerComboBox.SelectedLayerName;
			}

			// After a layer change, the parts subset and the insulation and flow values are read
			// back from the owning panels with eventStarted cleared, so refreshing them does not
			// write the same values back.
			if (this.eventStarted)
			{
				this.partsSubSetComboBox.SelectedPath = this.panel.PartsSubSetComboBox.SelectedPath;

				this.eventStarted = false;

				if (null != this.insulationAndFlowPanel)
				{
					this.flowDisplayCheckBox.Checked = this.insulationAndFlowPanel.FlowDisplay;
					this.insulationCheckBox.Checked = this.insulationAndFlowPanel.InsulationAttach;
					this.insulationTypeValueBox.SelectedIndex = System.Math.Max(this.insulationTypeValueBox.IndexOfValue(this.insulationAndFlowPanel.IsAutoInsulation.ToString()), 0);

					this.insulationThicknessValueBox.ValueDouble = this.insulationAndFlowPanel.InsulationThickness;

					this.insulationDisplayCheckBox.Checked = this.insulationAndFlowPanel.InsulationDisplay;
				}

				this.eventStarted = true;
			}
		}

		/// <summary>
		/// Raises the location-change event with this control as the sender, then closes the parent
		/// form if one exists.
		/// </summary>
		private void LocationChangeButton_Click(object sender, EventArgs values)
		{
			//ダイアログをクローズ
			this.raise_ClickLocationChangeButton(this, values);
			if (this.ParentForm != null)
				this.ParentForm.Close();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Asks the piping panel to swap width and height, reloads both size lists, and then sets
		/// their text to the panel's new sizes.
		/// </summary>
		private void flatButtonWHChange_ButtonClick(object sender, EventArgs e)
		{
			this.panel.WHChangeButtonButtonClick();
			this.panel.CopyToSize1ComboBox(this.size1ComboBox);
			this.panel.CopyToSize2ComboBox(this.size2ComboBox);
			this.size1ComboBox.Text = this.panel.Size1Text;
			this.size2ComboBox.Text = this.panel.Size2Text;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Index 0 means true for layerPanel.LayerKubun. The layer controls are then rebuilt with
		/// the layer-change handler muted and without adding another MaskStateChanged handler.
		/// </summary>
		private void comboBoxKubun_SelectedChanged(object sender, EventArgs e)
		{
			if (!this.noEventKubunSelectedChanged)
			{
				this.layerPanel.LayerKubun = this.comboBoxKubun.Selected == 0; //レイヤ区分
				this.noEventLayerSelectedChanged = true;
				this.SetupLayerControls(false);
				this.noEventLayerSelectedChanged = false;
			}
		}

		/// <summary>
		/// The rotate panel is disabled only when the second size box is hidden and the size type
		/// is neither of the two refrigerant pipe categories; otherwise it is enabled. Nothing is
		/// done if either panel is missing.
		/// </summary>
		private void SetRotateEnabled()
		{
			if ((this.panel != null) && (this.contextControlRotate != null))
			{
				if (!this.panel.IsVisibleSize2ComboBox() && !ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe2Category(this.panel.SizeType) && !ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(this.panel.SizeType))
				{
					this.contextControlRotate.Enabled = false;
				}
				else
				{
					this.contextControlRotate.Enabled = true;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Passes the chosen refrigerant size to the piping panel and lets it run its own handler,
		/// then copies back the parts subset and rebuilds the size controls before raising
		/// SizeTextChanged.
		/// </summary>
		private void sizeRefrigerantPipeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				this.panel.SizeRefrigerantPipe = this.sizeRefrigerantPipeComboBox.Text;
				this.panel.sizeRefrigerantPipeComboBox_SelectedIndexChanged(sender, e);
				this.partsSubSetComboBox.SelectedPath = this.panel.PartsSubSetComboBox.SelectedPath;

				this.eventStarted = false;
				this.SetupSizeControls();
				this.eventStarted = true;
				this.raise_SizeTextChanged(sender, e);
			}
		}

		/// <summary>
		/// Pushes the chosen subset path to the piping panel's combo box, then rebuilds sizes and
		/// refreshes which T16 and insulation controls are enabled, because these depend on the
		/// subset.
		/// </summary>
		private void partsSubSetComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				this.panel.PartsSubSetComboBox.SelectedPath = this.partsSubSetComboBox.SelectedPath;

				this.eventStarted = false;
				this.SetupSizeControls();
				this.checkBoxT16.Enabled = this.panel.IsEnableT16CheckBox();

				if (null != this.insulationAndFlowPanel)
				{
					this.insulationCheckBox.Enabled = this.insulationAndFlowPanel.InsulationEnable;
					this.insulationTypeValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;
					this.insulationThicknessValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach &&
						!this.insulationAndFlowPanel.IsAutoInsulation;
					this.insulationDisplayCheckBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;
				}
				this.eventStarted = true;
			}
		}

		/// <summary>
		/// Passes the selected index to the piping panel and then shows the parts subset path that
		/// the panel now holds.
		/// </summary>
		private void comboBoxWithHeadlinePlanSubset_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				if (null != this.panel)
				{
					this.panel.SetPlanPartsSubSelectedIndex(this.comboBoxWithHeadlinePlanSubset.SelectedIndex);
					this.partsSubSetComboBox.SelectedPath = this.panel.PartsSubSetComboBox.SelectedPath;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// フローメジャーボタンをクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ductulatorButton_ButtonClick(object sender, EventArgs e)
		{
			// The parent form is closed before the event is raised, so handlers run after the form
			// has closed.
			this.ParentForm.Close();
			this.raise_DuctulatorButtonClick(sender, e);
		}

		/// <summary>
		/// Draws the box title in the top half of the bounds only, matching the first line of the
		/// two-line items drawn below.
		/// </summary>
		private void wiringMaterialValueBox_DrawTitle(object sender, DrawItemEventArgs e)
		{
			Rectangle rect = e.Bounds;
			rect.Height = e.Bounds.Height / 2;
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, this.wiringMaterialValueBox.Title, e.Font, rect,
				this.wiringMaterialValueBox.ForeColor);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Opens a tree drop-down in place of the built-in list. OwnerDropDown is set to true here
		/// and reset when the drop-down closes.
		/// </summary>
		private void wiringMaterialValueBox_DropDown(object sender, EventArgs e)
		{
			this.wiringMaterialValueBox.OwnerDropDown = true;

			// The drop-down name of each wiring item is collected here, but the list is not used
			// further in this method.
			StringCollection nameArray = new StringCollection();

			for (int i = 0; i < this.wiringMaterialValueBox.Items.Count; i++)
			{
				WiringMaterialInfo info = this.wiringMaterialValueBox.Items[i] as WiringMaterialInfo;
				if (null != info)
				{
					nameArray.Add(info.GetCableValueBoxDropDownName());
				}
			}

			// The selected item's ID picks the tree node to select; when no wiring item is
			// selected, 0 is passed.
			int selectValue = 0;
			WiringMaterialInfo wiring = this.wiringMaterialValueBox.SelectedItem as WiringMaterialInfo;
			if (null != wiring)
			{
				selectValue = (int)wiring.ID;
			}

			//ドロップダウンフォーム生成
			DropDownFormTreeView dropDownForm = new DropDownFormTreeView();

			//表示位置探索
			Rectangle boxBounds = this.wiringMaterialValueBox.BoxBounds;
			// The box bounds are turned into screen coordinates so the drop-down form opens right
			// at the box.
			Rectangle bounds = this.wiringMaterialValueBox.RectangleToScreen(boxBounds);
			dropDownForm.CalcBounds(bounds);

			dropDownForm.SetTreeViewNodes(this.panel.ArticleMarkSetting.MaterialCandidate, selectValue);

			// A selection copies the chosen name into the box and passes it on to the piping
			// panel.
			dropDownForm.Selected += new DropDownFormTreeViewSelectedEventHandler(this.DropDownFormTreeView_Selected);

			dropDownForm.Closed += new EventHandler(this.DropDownFormTreeView_Closed);

			dropDownForm.Show(this);
		}

		/// <summary>
		/// Draws the box text on two lines, split at the first and second backslash-separated
		/// parts: "A\B" draws A on the top half and B on the bottom half. Text with no backslash is
		/// drawn whole on the top line.
		/// </summary>
		private void wiringMaterialValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			string text = this.wiringMaterialValueBox.Text;
			string hinsyu = "";

			string[] sp = this.wiringMaterialValueBox.Text.Split(new char[] { '\\' });
			if (null != sp && 1 < sp.Length)
			{
				text = sp[0];
				hinsyu = sp[1];
			}

			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.Bounds, e.BackColor);

			Rectangle rect = e.Bounds;
			rect.Height = e.Bounds.Height / 2;
			if (!string.IsNullOrEmpty(text))
			{
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, rect,
					this.wiringMaterialValueBox.ForeColor);
			}

			// The second line starts half the item height below the item's top. For example, a
			// 40-pixel item at Y 0 puts it at Y 20.
			rect.Y = e.Bounds.Y + rect.Height;
			if (!string.IsNullOrEmpty(hinsyu))
			{
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, hinsyu, e.Font, rect,
					this.wiringMaterialValueBox.ForeColor);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shows the chosen name in the box and then lets the piping panel handle the same
		/// selection.
		/// </summary>
		private void DropDownFormTreeView_Selected(object sender, string name)
		{
			this.wiringMaterialValueBox.Text = name;
			this.panel.DropDownFormTreeView_Selected(sender, name);
			GC.KeepAlive(this);
		}

		private void DropDownFormTreeView_Closed(object sender, EventArgs e)
		{
			this.wiringMaterialValueBox.OwnerDropDown = false;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs the piping panel's cable calculation and shows the resulting sizes 1 and 2 in their
		/// boxes.
		/// </summary>
		private void flatButtonElCalc_ButtonClick(object sender, EventArgs e)
		{
			this.panel.flatButtonCableCalc_ButtonClick(sender, e);
			this.size1ComboBox.ValueDouble = this.panel.Size1;
			this.size2ComboBox.ValueDouble = this.panel.Size2;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// スリーブチェックボックスを切り替え
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShaftCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The shaft flag goes to the floor panel when one exists and to the height panel
			// otherwise, the same choice SetupHeightControls makes when reading it.
			if (this.eventStarted)
			{
				if (this.floorPanel != null)
				{
					this.floorPanel.IsShaft = this.shaftCheckBox.Checked;
				}
				else
				{
					this.heightPanel.IsShaft = this.shaftCheckBox.Checked;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// An index outside the item range, including -1 for no selection, stores an empty
		/// base-floor name.
		/// </summary>
		private void ComboBoxBaseFloorName_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && this.floorPanel != null)
			{
				int selectedIdx = this.comboBoxBaseFloorName.SelectedIndex;
				if (selectedIdx < 0 || this.comboBoxBaseFloorName.Items.Count <= selectedIdx)
				{
					this.floorPanel.BaseFloorName = "";
				}
				else
				{
					this.floorPanel.BaseFloorName = (string)this.comboBoxBaseFloorName.Items[selectedIdx];
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Passes the chosen bus-duct size to the piping panel, lets the panel run its own handler
		/// and then raises SizeTextChanged.
		/// </summary>
		private void sizeBusductComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				this.panel.SizeBusdust = this.sizeBusductComboBox.Text;
				this.panel.sizeBusductComboBox_SelectedIndexChanged(sender, e);

				this.raise_SizeTextChanged(sender, e);
			}
		}

		/// <summary>
		/// Flips the piping panel's bus-duct select flag and shows the image key the panel gives
		/// for the new state.
		/// </summary>
		private void whSelectButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.eventStarted)
			{
				this.panel.IsHSelectBusduct = !this.panel.IsHSelectBusduct;

				this.whSelectButton.ButtonImageKey = this.panel.WhSelectButtonImageKey;

				this.raise_SizeTextChanged(sender, e);
			}
		}

		/// <summary>
		/// Enables reverse flow only while flow display is checked, and stores the display flag.
		/// </summary>
		private void FlowDisplayCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && null != this.insulationAndFlowPanel)
			{
				this.flowReverseCheckBox.Enabled = this.flowDisplayCheckBox.Checked;
				this.insulationAndFlowPanel.FlowDisplay = this.flowDisplayCheckBox.Checked;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Stores the attach flag, then re-applies the same enable rules as at setup: type and
		/// display need insulation enabled and attached, and thickness also needs automatic
		/// insulation off.
		/// </summary>
		private void InsulationCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && null != this.insulationAndFlowPanel)
			{
				this.insulationAndFlowPanel.InsulationAttach = this.insulationCheckBox.Checked;
				this.insulationTypeValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;
				this.insulationThicknessValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach && !this.insulationAndFlowPanel.IsAutoInsulation;
				this.insulationDisplayCheckBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;
				GC.KeepAlive(this);
			}
		}

		private void InsulationTypeValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && null != this.insulationAndFlowPanel)
			{
				// The selected item's value is converted to a boolean to set the
				// automatic-insulation flag, and the thickness box is then re-enabled or disabled
				// by the same rule.
				this.insulationAndFlowPanel.IsAutoInsulation = StringConvert.ToBoolean(this.insulationTypeValueBox.get_ItemValue(this.insulationTypeValueBox.SelectedIndex));
				this.insulationThicknessValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach && !this.insulationAndFlowPanel.IsAutoInsulation;
				GC.KeepAlive(this);
			}
		}

		private void InsulationThicknessValueBox_ValueChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && null != this.insulationAndFlowPanel)
			{
				this.insulationAndFlowPanel.InsulationThickness = this.insulationThicknessValueBox.ValueDouble;
				GC.KeepAlive(this);
			}
		}

		private void InsulationDisplayCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && null != this.insulationAndFlowPanel)
			{
				this.insulationAndFlowPanel.InsulationDisplay = this.insulationDisplayCheckBox.Checked;
				GC.KeepAlive(this);
			}
		}

		private void flowReverseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.eventStarted && null != this.insulationAndFlowPanel)
			{
				this.insulationAndFlowPanel.FlowReverse = this.flowReverseCheckBox.Checked;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Closes the parent form and then raises the event with a null sender and null arguments.
		/// </summary>
		private void refrigerantPipeSizeflatButton_ButtonClick(object sender, EventArgs e)
		{
			this.ParentForm.Close();
			this.raise_RefrigerantPipeSizeflatButtonClick(null, null);
		}

		/// <summary>
		/// Draws only indexes inside the item range. In the edit area, only the text before the
		/// first space is drawn: for example, "9.52 x" shows as "9.52", while list entries are
		/// drawn whole.
		/// </summary>
		private void sizeRefrigerantPipeComboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index >= 0 && this.sizeRefrigerantPipeComboBox.Items.Count > e.Index)
			{
				String item = this.sizeRefrigerantPipeComboBox.Items[(int)e.Index].ToString();

				if ((e.State & DrawItemState.ComboBoxEdit) != 0)
				{
					string[] sp = this.sizeRefrigerantPipeComboBox.Text.Split(new char[] { ' ' });
					if (null != sp && 1 < sp.Length)
					{
						item = sp[0];
					}
				}

				ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.Bounds, e.BackColor);

				Rectangle rect = e.Bounds;
				Color itemTextColor = e.ForeColor;

				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, item, e.Font, rect, itemTextColor);
				GC.KeepAlive(this);
			}
			return;
		}

		#endregion Function
	}
}
#pragma warning restore RS0016, RS0036
