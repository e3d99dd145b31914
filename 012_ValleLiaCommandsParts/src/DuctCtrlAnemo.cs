/*
 * Hosts a WinForms panel for placing a diffuser part with an optional box. The user picks a
 * rectangular or circular frame shape, a family entry in listBox1, single or double mode, a
 * supply/exhaust kind, frame and box sizes, insulation and airflow simulation values. Choosing a
 * shape refills listBox1 from that shape's parts folder. Choosing an entry fills the size boxes
 * from values stored for that entry in Application.Parameters, or else from defaults derived from
 * the entry's ItemID. The host calls OnInitializeCtrl, then AcquireParameters or
 * SetSpotPartsParameters to load state, and later IsValid, GetSpotPartsParameters and
 * UpdateParameters to read and persist it; skipEvent is raised during bulk loads so the size
 * handlers do not write loaded values back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	public partial class DuctCtrlAnemo : SpotPartsControl, IMoveFocusByEnterKey
	{
		
		private RadioButton radioButton0;
		private RadioButton radioButton1;
		private ValleLia.Forms.Controls.ListBox listBox1;
		private GroupBox groupBox1;
		private RadioButton radioButtonDouble;
		private RadioButton radioButtonSingle;
		private ValleLia.Forms.Controls.ValueBox comboBoxPithType;
		private GroupBox groupBox2;
		private GroupBox groupBox3;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineBoxHeight;
		private CheckBox checkBoxBox;
		private ValleLia.Forms.Controls.ValueBox comboBoxWidth;
		private CheckBox checkBoxInsulation;
		private ValleLia.Forms.Controls.ValueBox comboBoxInsulationThickness;
		private ValleLia.Forms.Controls.ValueBox comboBoxDepth;
		private ValleLia.Forms.Controls.ValueBox comboBoxHeight;
		private PictureBox pictureBox1;
		private Label labelBox;
		private ValleLia.Forms.Controls.ValueBox comboBoxInsulationType;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxPartsSubSetCode;
		private Label label1;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineMaterial;
		
		/// <summary>
		/// Sub-set code kept for the rectangular shape (radioButton0); swapped in and out of
		/// textBoxPartsSubSetCode when the shape changes, and persisted under "SubSetCode.E2".
		/// </summary>
		private string subSetCodeE2;
		
		/// <summary>
		/// Sub-set code kept for the circular shape (radioButton1); null until loaded, typed, or
		/// taken from the first entry's "略号" property.
		/// </summary>
		private string subSetCodeC2;
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameDepth;
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameHeight;
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameWidth;
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameCircleHeight;
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameCircleDiameter;
		
		/// <summary>
		/// Shape that was active before the latest shape change: -1 before any change, 0 for
		/// rectangular, 1 for circular. radioButton_CheckedChanged uses it to save the text box
		/// into the right sub-set code field.
		/// </summary>
		private int radioButtonSelectIndex;
		private GroupBox groupBox4;
		private ValleLia.Forms.Controls.ValueBox valueBoxApertureRatio;
		private CheckBox checkBoxAirVolume;
		private ValleLia.Forms.Controls.ValueBox valueBoxAirVolume;
		private Panel framePanel;
		/// <summary>
		/// Parameter key prefix last passed to AcquireParameters; combined with the selected entry
		/// in PreviousKeyEachItem.
		/// </summary>
		private string previousKey;
		/// <summary>
		/// While true, the frame and box size ValueChanged handlers neither store values nor
		/// recompute the surface area, so values assigned by code are not written back into
		/// Application.Parameters.
		/// </summary>
		private bool skipEvent;
		private Label label;
		private Label labelSurfaceArea;
		
		/// <summary>
		/// Key prefix for values stored per list entry (frame sizes, box sizes, airflow, aperture
		/// ratio). It is the result of passing previousKey and the current selection to
		/// SpotPartsCreateArg.GetParametersKeyWidthPartsItem, so it changes whenever the selection
		/// in listBox1 changes.
		/// </summary>
		private string PreviousKeyEachItem {
			get {
				string result = SpotPartsCreateArg.GetParametersKeyWidthPartsItem(previousKey, GetPartsItem());
				GC.KeepAlive(this);
				return result;
			}
		}
		public override bool IsDockStyleFill {
			get {
				return true;
			}
		}
		
		public DuctCtrlAnemo()
		{
			// If any step below throws, initializeCompleted stays false and the finally block
			// disposes the control before the exception propagates, so a half-built control is not
			// left holding its resources.
			bool initializeCompleted = false;
			try {
				
				this.InitializeComponent();
				
				Application.DpiHelper.SetupDefaultFont(this);
				
				// labelBox takes checkBoxBox's position so the two occupy the same spot;
				// checkBoxBox_CheckedChanged shows exactly one of them, depending on single or
				// double mode.
				this.labelBox.Location = this.checkBoxBox.Location;
				
				this.subSetCodeE2 = null;
				this.subSetCodeC2 = null;
				// -1 marks that no shape has been active yet, so the first shape change does not
				// copy the text box into either sub-set code field.
				this.radioButtonSelectIndex = -1;
				
				string key1 = "DiffuserWithBox" + ".Material";
				// Box material names come from the "DiffuserWithBox.Material" value list; if it is
				// absent the combo stays empty. Index 1 of this list is treated as cardboard by
				// GetDiffuserBoxPartsItem, and index 0 is the only material that allows
				// insulation.
				ValueList material = Application.ValueLists[key1];
				if (material != null){
					this.comboBoxWithHeadlineMaterial.Items.AddRange(material.GetNameArray());
				}
				

				GC.KeepAlive(this);
				initializeCompleted = true;
			} finally {
				if (initializeCompleted == false) {
					base.Dispose(true);
				}
			}
		}
		
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlAnemo));
			this.radioButton0 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.listBox1 = new ValleLia.Forms.Controls.ListBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.comboBoxPithType = new ValleLia.Forms.Controls.ValueBox();
			this.radioButtonDouble = new System.Windows.Forms.RadioButton();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.framePanel = new System.Windows.Forms.Panel();
			this.comboBoxFrameDepth = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxFrameCircleDiameter = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxFrameHeight = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxFrameCircleHeight = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxFrameWidth = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxPartsSubSetCode = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.comboBoxWithHeadlineMaterial = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxInsulationType = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWithHeadlineBoxHeight = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWidth = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxInsulation = new System.Windows.Forms.CheckBox();
			this.comboBoxDepth = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxHeight = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxInsulationThickness = new ValleLia.Forms.Controls.ValueBox();
			this.labelBox = new System.Windows.Forms.Label();
			this.checkBoxBox = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.labelSurfaceArea = new System.Windows.Forms.Label();
			this.label = new System.Windows.Forms.Label();
			this.valueBoxApertureRatio = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxAirVolume = new System.Windows.Forms.CheckBox();
			this.valueBoxAirVolume = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.framePanel.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.radioButton0, "radioButton0");
			this.radioButton0.Name = "radioButton0";
			this.radioButton0.TabStop = true;
			this.radioButton0.UseVisualStyleBackColor = true;
			this.radioButton0.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.Name = "listBox1";
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			this.listBox1.ItemDoubleClick += new System.EventHandler(this.listBox1_ItemDoubleClick);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.comboBoxPithType);
			this.groupBox1.Controls.Add(this.radioButtonDouble);
			this.groupBox1.Controls.Add(this.radioButtonSingle);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			resources.ApplyResources(this.comboBoxPithType, "comboBoxPithType");
			this.comboBoxPithType.Name = "comboBoxPithType";
			this.comboBoxPithType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxPithType.SelectedIndexChanged += new System.EventHandler(this.comboBoxPithType_SelectedIndexChanged);
			resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
			this.radioButtonDouble.Name = "radioButtonDouble";
			this.radioButtonDouble.UseVisualStyleBackColor = true;
			this.radioButtonDouble.CheckedChanged += new System.EventHandler(this.RadioButtonDouble_CheckedChanged);
			resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
			this.radioButtonSingle.Checked = true;
			this.radioButtonSingle.Name = "radioButtonSingle";
			this.radioButtonSingle.TabStop = true;
			this.radioButtonSingle.UseVisualStyleBackColor = true;
			this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.RadioButtonSingle_CheckedChanged);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.framePanel);
			this.groupBox2.Controls.Add(this.textBoxPartsSubSetCode);
			this.groupBox2.Controls.Add(this.radioButton0);
			this.groupBox2.Controls.Add(this.radioButton1);
			this.groupBox2.Controls.Add(this.listBox1);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			resources.ApplyResources(this.framePanel, "framePanel");
			this.framePanel.Controls.Add(this.comboBoxFrameDepth);
			this.framePanel.Controls.Add(this.comboBoxFrameCircleDiameter);
			this.framePanel.Controls.Add(this.comboBoxFrameHeight);
			this.framePanel.Controls.Add(this.comboBoxFrameCircleHeight);
			this.framePanel.Controls.Add(this.comboBoxFrameWidth);
			this.framePanel.Name = "framePanel";
			resources.ApplyResources(this.comboBoxFrameDepth, "comboBoxFrameDepth");
			this.comboBoxFrameDepth.Name = "comboBoxFrameDepth";
			this.comboBoxFrameDepth.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxFrameDepth.TitleAlwaysEnabled = true;
			this.comboBoxFrameDepth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			resources.ApplyResources(this.comboBoxFrameCircleDiameter, "comboBoxFrameCircleDiameter");
			this.comboBoxFrameCircleDiameter.Name = "comboBoxFrameCircleDiameter";
			this.comboBoxFrameCircleDiameter.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxFrameCircleDiameter.TitleAlwaysEnabled = true;
			this.comboBoxFrameCircleDiameter.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxFrameCircleDiameter.ValueChanged += new System.EventHandler(this.ComboBoxFrameCircleDiameter_ValueChanged);
			resources.ApplyResources(this.comboBoxFrameHeight, "comboBoxFrameHeight");
			this.comboBoxFrameHeight.Name = "comboBoxFrameHeight";
			this.comboBoxFrameHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxFrameHeight.TitleAlwaysEnabled = true;
			this.comboBoxFrameHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxFrameHeight.ValueChanged += new System.EventHandler(this.ComboBoxFrameHeight_ValueChanged);
			resources.ApplyResources(this.comboBoxFrameCircleHeight, "comboBoxFrameCircleHeight");
			this.comboBoxFrameCircleHeight.Name = "comboBoxFrameCircleHeight";
			this.comboBoxFrameCircleHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxFrameCircleHeight.TitleAlwaysEnabled = true;
			this.comboBoxFrameCircleHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			resources.ApplyResources(this.comboBoxFrameWidth, "comboBoxFrameWidth");
			this.comboBoxFrameWidth.Name = "comboBoxFrameWidth";
			this.comboBoxFrameWidth.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxFrameWidth.TitleAlwaysEnabled = true;
			this.comboBoxFrameWidth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxFrameWidth.ValueChanged += new System.EventHandler(this.ComboBoxFrameWidth_ValueChanged);
			resources.ApplyResources(this.textBoxPartsSubSetCode, "textBoxPartsSubSetCode");
			this.textBoxPartsSubSetCode.MaxLength = 32766;
			this.textBoxPartsSubSetCode.Name = "textBoxPartsSubSetCode";
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.comboBoxWithHeadlineMaterial);
			this.groupBox3.Controls.Add(this.comboBoxInsulationType);
			this.groupBox3.Controls.Add(this.comboBoxWithHeadlineBoxHeight);
			this.groupBox3.Controls.Add(this.comboBoxWidth);
			this.groupBox3.Controls.Add(this.checkBoxInsulation);
			this.groupBox3.Controls.Add(this.comboBoxDepth);
			this.groupBox3.Controls.Add(this.comboBoxHeight);
			this.groupBox3.Controls.Add(this.comboBoxInsulationThickness);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			resources.ApplyResources(this.comboBoxWithHeadlineMaterial, "comboBoxWithHeadlineMaterial");
			this.comboBoxWithHeadlineMaterial.Name = "comboBoxWithHeadlineMaterial";
			this.comboBoxWithHeadlineMaterial.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineMaterial.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxWithHeadlineMaterial.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineMaterial_SelectedIndexChanged);
			resources.ApplyResources(this.comboBoxInsulationType, "comboBoxInsulationType");
			this.comboBoxInsulationType.Name = "comboBoxInsulationType";
			this.comboBoxInsulationType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxWithHeadlineBoxHeight, "comboBoxWithHeadlineBoxHeight");
			this.comboBoxWithHeadlineBoxHeight.Name = "comboBoxWithHeadlineBoxHeight";
			this.comboBoxWithHeadlineBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxWithHeadlineBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxWithHeadlineBoxHeight.ValueChanged += new System.EventHandler(this.ComboBoxWithHeadlineBoxHeight_ValueChanged);
			resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
			this.comboBoxWidth.Name = "comboBoxWidth";
			this.comboBoxWidth.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxWidth.ValueChanged += new System.EventHandler(this.ComboBoxWidth_ValueChanged);
			resources.ApplyResources(this.checkBoxInsulation, "checkBoxInsulation");
			this.checkBoxInsulation.Name = "checkBoxInsulation";
			this.checkBoxInsulation.UseVisualStyleBackColor = true;
			this.checkBoxInsulation.CheckedChanged += new System.EventHandler(this.checkBoxInsulation_CheckedChanged);
			resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
			this.comboBoxDepth.Name = "comboBoxDepth";
			this.comboBoxDepth.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxDepth.ValueChanged += new System.EventHandler(this.ComboBoxDepth_ValueChanged);
			resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
			this.comboBoxHeight.Name = "comboBoxHeight";
			this.comboBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxHeight.ValueChanged += new System.EventHandler(this.ComboBoxHeight_ValueChanged);
			resources.ApplyResources(this.comboBoxInsulationThickness, "comboBoxInsulationThickness");
			this.comboBoxInsulationThickness.Name = "comboBoxInsulationThickness";
			this.comboBoxInsulationThickness.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxInsulationThickness.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			resources.ApplyResources(this.labelBox, "labelBox");
			this.labelBox.Name = "labelBox";
			resources.ApplyResources(this.checkBoxBox, "checkBoxBox");
			this.checkBoxBox.Name = "checkBoxBox";
			this.checkBoxBox.UseVisualStyleBackColor = true;
			this.checkBoxBox.CheckedChanged += new System.EventHandler(this.checkBoxBox_CheckedChanged);
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.labelSurfaceArea);
			this.groupBox4.Controls.Add(this.label);
			this.groupBox4.Controls.Add(this.valueBoxApertureRatio);
			this.groupBox4.Controls.Add(this.checkBoxAirVolume);
			this.groupBox4.Controls.Add(this.valueBoxAirVolume);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			resources.ApplyResources(this.labelSurfaceArea, "labelSurfaceArea");
			this.labelSurfaceArea.Name = "labelSurfaceArea";
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			resources.ApplyResources(this.valueBoxApertureRatio, "valueBoxApertureRatio");
			this.valueBoxApertureRatio.Name = "valueBoxApertureRatio";
			this.valueBoxApertureRatio.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.valueBoxApertureRatio.ValueChanged += new System.EventHandler(this.ValueBoxApertureRatio_ValueChanged);
			resources.ApplyResources(this.checkBoxAirVolume, "checkBoxAirVolume");
			this.checkBoxAirVolume.Name = "checkBoxAirVolume";
			this.checkBoxAirVolume.UseVisualStyleBackColor = true;
			this.checkBoxAirVolume.CheckedChanged += new System.EventHandler(this.CheckBoxAirVolume_CheckedChanged);
			resources.ApplyResources(this.valueBoxAirVolume, "valueBoxAirVolume");
			this.valueBoxAirVolume.Name = "valueBoxAirVolume";
			this.valueBoxAirVolume.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.valueBoxAirVolume.ValueChanged += new System.EventHandler(this.ValueBoxAirVolume_ValueChanged);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.labelBox);
			this.Controls.Add(this.checkBoxBox);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "DuctCtrlAnemo";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.framePanel.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		public override void OnInitializeCtrl()
		{
			try {
				
				// Raised while the size lists are filled so that any ValueChanged events they fire
				// are not stored as per-entry parameters.
				this.skipEvent = true;
				
				// 給排の区別
				string key2 = "DiffuserKind";
				ValueList vl = Application.ValueLists[key2];
				if (vl != null){
					this.comboBoxPithType.Items.AddRange(vl.ToArray());
				}
				
				// Each size box gets its preset choices from the named value list through
				// SetComboBoxItem.
				SetComboBoxItem(this.comboBoxFrameWidth, "Anemo.FrameWidth");
				SetComboBoxItem(this.comboBoxFrameHeight, "Anemo.FrameHeight");
				SetComboBoxItem(this.comboBoxFrameDepth, "Anemo.FrameDepth");
				SetComboBoxItem(this.comboBoxFrameCircleDiameter, "Anemo.FrameCircleDiameter");
				SetComboBoxItem(this.comboBoxFrameCircleHeight, "Anemo.FrameCircleHeight");
				SetComboBoxItem(this.comboBoxWidth, "Anemo.Width");
				SetComboBoxItem(this.comboBoxHeight, "Anemo.Height");
				SetComboBoxItem(this.comboBoxDepth, "Anemo.Depth");
				SetComboBoxItem(this.comboBoxInsulationThickness, "Insulation");
				SetComboBoxItem(this.comboBoxWithHeadlineBoxHeight, "Anemo.Length");
				
				// 種類の設定
				string kind;
				string kind2;

				// 内貼り
				kind = "内貼り";
				// The order matters: index 0 is the inner lining and index 1 the outer lining,
				// which GetSpotPartsParameters and SetSpotPartsParameters map to false and true.
				this.comboBoxInsulationType.Items.Add(kind);
				// 外貼り
				kind2 = "外貼り";
				this.comboBoxInsulationType.Items.Add(kind2);
				
				// When editing an existing part, the box options and simulation values are hidden,
				// and GetImagePath and checkBoxBox_CheckedChanged also ignore the box in this
				// mode.
				if (Arg.IsEdit) {
					
					// 外貼り、箱記号表示しない
					this.checkBoxBox.Checked = false;
					this.checkBoxBox.Visible = false;
					this.groupBox3.Visible = false;
					this.groupBox4.Visible = false;
				}

				this.skipEvent = false;
			} catch (Exception) {
			}
		}
		

		public override SettingsProvider GetSpotPartsParameters()
		{
			// Collects the current inputs into a new SettingsProvider. The circular frame values
			// are written twice, under the labelled keys and under "CircleFD"/"CircleFH"; both
			// shapes' frame values are always written, whichever shape is active.
			SettingsProvider p = new SettingsProvider();
			p.set_String("略号", this.textBoxPartsSubSetCode.Text);
			p.set_Double("FW(外枠の横)", this.comboBoxFrameWidth.ValueDouble);
			p.set_Double("FH(外枠の縦)", this.comboBoxFrameHeight.ValueDouble);
			p.set_Double("FD(外枠の厚み)", this.comboBoxFrameDepth.ValueDouble);
			p.set_Double("FD(外枠の直径)", this.comboBoxFrameCircleDiameter.ValueDouble);
			p.set_Double("FH(外枠の厚み)", this.comboBoxFrameCircleHeight.ValueDouble);
			p.set_Double("CircleFD", this.comboBoxFrameCircleDiameter.ValueDouble);
			p.set_Double("CircleFH", this.comboBoxFrameCircleHeight.ValueDouble);
			p.set_Double("WidthSize", this.comboBoxWidth.ValueDouble);
			p.set_Double("HeightSize", this.comboBoxHeight.ValueDouble);
			p.set_Double("DepthSize", this.comboBoxDepth.ValueDouble);
			
			// 内貼り外貼り箱記号
			byte insulationType;
			// Index 0 (inner) gives false and any other index, including -1 for no selection,
			// gives true. For example, selecting "外貼り" (index 1) stores InsulationType = true.
			if (this.comboBoxInsulationType.SelectedIndex == 0) {
				// 内貼り
				insulationType = 0;
			} else {
				// 外貼り
				insulationType = 1;
			}
			p.set_Boolean("InsulationType", insulationType != 0);
			
			double thickness;
			// Thickness is stored as 0 when insulation is off, and SetSpotPartsParameters reads 0
			// back as an unchecked insulation box.
			if (this.checkBoxInsulation.Checked) {
				thickness = this.comboBoxInsulationThickness.ValueDouble;
			} else {
				thickness = 0;
			}
			p.set_Double("InsulationThickness", thickness);
			
			// The key is written only in single mode; in double mode it is absent rather than
			// false.
			if (this.radioButtonSingle.Checked) {
				p.set_Boolean("HidePlaneSingle", true);
			}
			
			string key2 = "給排の区別";
			p.set_String(key2, comboBoxPithType.Value);
			
			GC.KeepAlive(this);
			return p; 
		}
		
		
		public override void SetSpotPartsParameters(SettingsProvider param)
		{
			// Raised for the whole load so the assignments below do not overwrite per-entry stored
			// sizes.
			this.skipEvent = true;
			{
				PartsID partsID = this.Arg.DefaultPartsID;
				if (partsID != null) {
					// Setting the shape radio runs radioButton_CheckedChanged, which refills
					// listBox1 for that shape; the loop below relies on that refill having
					// happened first so it searches the right family list.
					this.radioButton0.Checked = partsID.IsAnemoRect();
					// radioButton1 is set to the opposite of radioButton0, so exactly one shape is
					// selected.
					byte isCircle = (byte)(!this.radioButton0.Checked ? 1 : 0);
					this.radioButton1.Checked = isCircle != 0;
					
					// Selects the first entry whose PartsID matches; if none matches, the
					// selection made by the refill stays.
					for (int i = 0;i < this.listBox1.Items.Count;i = i + 1) {
						if (partsID.IsEqual(((PartsItem)this.listBox1.Items[i]).PartsID)) {
							this.listBox1.SelectedIndex = i;
							break;
						}
					}
				}
				
				// Single or double comes from Arg rather than from param, and the double radio is
				// always set to the opposite of the single one.
				byte isSingle = (byte)(Arg.SingleType == SpotPartsCommandArg.SingleTypes.Single ? 1 : 0);
				this.radioButtonSingle.Checked = isSingle != 0;
				this.radioButtonDouble.Checked = (byte)(!this.radioButtonSingle.Checked ? 1 : 0) != 0;
				// Falls back to "吹出口" when the parameter set has no supply/exhaust kind.
				comboBoxPithType.Value = param.GetString("給排の区別", "吹出口");
				
				textBoxPartsSubSetCode.Text = param.GetString("略号", this.textBoxPartsSubSetCode.Text);
				// Each size falls back to the value already in its box, so a missing key leaves
				// that field as it was.
				this.comboBoxFrameWidth.ValueDouble = param.GetDouble("FW(外枠の横)", this.comboBoxFrameWidth.ValueDouble);
				this.comboBoxFrameHeight.ValueDouble = param.GetDouble("FH(外枠の縦)", this.comboBoxFrameHeight.ValueDouble);
				this.comboBoxFrameDepth.ValueDouble = param.GetDouble("FD(外枠の厚み)", this.comboBoxFrameDepth.ValueDouble);
				this.comboBoxFrameCircleDiameter.ValueDouble = param.GetDouble("FD(外枠の直径)", this.comboBoxFrameCircleDiameter.ValueDouble);
				this.comboBoxFrameCircleHeight.ValueDouble = param.GetDouble("FH(外枠の厚み)", this.comboBoxFrameCircleHeight.ValueDouble);
				this.comboBoxWidth.ValueDouble = param.GetDouble("WidthSize", this.comboBoxWidth.ValueDouble);
				this.comboBoxHeight.ValueDouble = param.GetDouble("HeightSize", this.comboBoxHeight.ValueDouble);
				this.comboBoxDepth.ValueDouble = param.GetDouble("DepthSize", this.comboBoxDepth.ValueDouble);
				
				// 内貼り外貼り箱記号
				int insulationType = (int)(param.GetBoolean("InsulationType", true) ? 1 : 0);
				this.comboBoxInsulationType.SelectedIndex = insulationType;
				
				this.comboBoxInsulationThickness.ValueDouble = param.GetDouble("InsulationThickness", this.comboBoxInsulationThickness.ValueDouble);
				// Derived from the thickness just loaded: a thickness of 0 or less unchecks
				// insulation, anything above 0 checks it.
				checkBoxInsulation.Checked = 0 < this.comboBoxInsulationThickness.ValueDouble;
			}
			this.skipEvent = false;
		}

		/// <summary>
		/// Applies one scripted setting: "partsid", "sd", "se" and "box" are handled here, and any
		/// other ID goes to the base class. It returns true when the value was applied and false
		/// when the value was not recognised.
		/// </summary>
		public override bool SetRebroScriptParameter(string paramID, string value)
		{
			if (paramID == "partsid") {
				PartsID partsID = new PartsID(value);
				// A PartsID that is empty or has an empty item ID is rejected without changing
				// anything.
				if (!partsID.IsEmpty() && !partsID.IsEmptyItemID()) {
					//　種類
					if (partsID.IsAnemoRect()) {
						// 角型
						radioButton0.Checked = true;
					} else {
						// 丸形
						radioButton1.Checked = true;
					}
					// ファミリーの指定
					for (int i = 0; i < listBox1.Items.Count; i++) {
						// Runs after the shape radio has refilled listBox1. True is returned even
						// if no entry matches, and in that case the refill's first entry stays
						// selected.
						if (partsID.IsEqual(((PartsItem)this.listBox1.Items[i]).PartsID)) {
							listBox1.SelectedIndex = i;
							break;
						}
					}
					
					GC.KeepAlive(this); 
					return true;
				} else {
					GC.KeepAlive(this); 
					return false;
				}
			} else if (paramID == "sd") {
				//　シングルダブル指定
				if (value == "Double") {
					// ダブル
					this.radioButtonDouble.Checked = true;
				} else if (value == "Single") {
					// シングル
					this.radioButtonSingle.Checked = true;
				} else {
					GC.KeepAlive(this); 
					return false;
				}
				
				GC.KeepAlive(this); 
				return true;
			} else if (paramID == "se") {
				// 給排の区別
				int index = comboBoxPithType.IndexOfValue(value);
				// The value must be one of the supply/exhaust kinds loaded in OnInitializeCtrl;
				// for example an unknown name gives index -1 and returns false.
				if (index < 0) {
					GC.KeepAlive(this); 
					return false;
				}
				comboBoxPithType.SelectedIndex = index;
				
				GC.KeepAlive(this); 
				return true;
			} else if (paramID == "box") {
				// Only the exact strings "True" and "False" are accepted, so "true" returns false.
				if (value == "True") {
					checkBoxBox.Checked = true;
				} else if (value == "False") {
					checkBoxBox.Checked = false;
					
				} else {
					GC.KeepAlive(this); 
					return false;
				}
			
				GC.KeepAlive(this); 
				return true;
			} else {
				return base.SetRebroScriptParameter(paramID, value);
			}
		}
		

		public override PartsItem GetPartsItem()
		{
			// Returns the first selected entry, or null when nothing is selected or the entry is
			// not a PartsItem.
			if ((listBox1.SelectedItems != null) && (0 < listBox1.SelectedItems.Count)) {
				PartsItem result = listBox1.SelectedItems[0] as PartsItem;
				GC.KeepAlive(this);
				return result;
			} else {
				GC.KeepAlive(this);
				return null;
			}
		}
		
		
		/// <summary>
		/// Restores the panel from values stored under prmKey in Application.Parameters. The order
		/// is deliberate: previousKey is set first so PreviousKeyEachItem works in the handlers,
		/// and the sub-set codes are loaded before the shape radio so the shape change shows stored
		/// codes instead of the entry's default "略号".
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
			this.previousKey = prmKey;
			this.skipEvent = true;
			
			string str = prmKey + "SubSetCode.E2";
			this.subSetCodeE2 = Application.Parameters.GetString(str, null);
			string str1 = prmKey + "SubSetCode.C2";
			this.subSetCodeC2 = Application.Parameters.GetString(str1, null);
			string str2 = prmKey + "radio0";
			// A missing key defaults to rectangular, and the change refills listBox1 for that
			// shape.
			this.radioButton0.Checked = Application.Parameters.GetBoolean(str2, true);
			byte isCircle = (byte)(!this.radioButton0.Checked ? 1 : 0);
			this.radioButton1.Checked = isCircle != 0;
			string str3 = prmKey + "Single";
			// A missing key defaults to double, because single is false and double is set to its
			// opposite.
			this.radioButtonSingle.Checked = Application.Parameters.GetBoolean(str3, false);
			byte isDouble = (byte)(!this.radioButtonSingle.Checked ? 1 : 0);
			this.radioButtonDouble.Checked = isDouble != 0;
			string str4 = prmKey + "PithType";
			// The supply/exhaust kind is restored by index; the pictureBox1 image follows through
			// comboBoxPithType_SelectedIndexChanged.
			this.comboBoxPithType.SelectedIndex = Application.Parameters.GetInt32(str4, 0);
			string str5 = prmKey + "list";
			int savedIndex = Application.Parameters.GetInt32(str5, -1);
			// A stored index of -1 or one past the end of the refilled list falls back to the
			// first entry. For example, savedIndex 5 with 3 entries selects index 0.
			if ((savedIndex != -1) && (savedIndex < listBox1.Items.Count)) {
				// Changing the selection runs listBox1_SelectedIndexChanged, which loads the frame
				// and box sizes stored for that entry, so only frame depth and circle height are
				// read from prmKey below.
				this.listBox1.SelectedIndex = savedIndex;
				
			} else {
				this.listBox1.SelectedIndex = 0;
			}
			
			ValleLia.Forms.Controls.ValueBox frameDepthBox = this.comboBoxFrameDepth;
			string str7 = prmKey + "comboBoxFrameDepth";
			this.comboBoxFrameDepth.ValueDouble = Application.Parameters.GetDouble(str7, frameDepthBox.ValueDouble);
			
			ValleLia.Forms.Controls.ValueBox frameCircleHeightBox = this.comboBoxFrameCircleHeight;
			string str9 = prmKey + "comboBoxFrameCircleHeight";
			this.comboBoxFrameCircleHeight.ValueDouble = Application.Parameters.GetDouble(str9, frameCircleHeightBox.ValueDouble);
			
			string str10 = prmKey + "Insulation";
			checkBoxInsulation.Checked = Application.Parameters.GetBoolean(str10, true);
			
			ValleLia.Forms.Controls.ValueBox insulationThicknessBox = comboBoxInsulationThickness;
			string str13 = prmKey + "InsulationThickness";
			comboBoxInsulationThickness.ValueDouble = Application.Parameters.GetDouble(str13, insulationThicknessBox.ValueDouble);
			
			string str14 = prmKey + "InsulationType";
			this.comboBoxInsulationType.SelectedIndex = Application.Parameters.GetInt32(str14, 0);
			
			string str15 = prmKey + "Box";
			this.checkBoxBox.Checked = Application.Parameters.GetBoolean(str15, false);
			
			string str16 = prmKey + "BoxCardboard";
			this.comboBoxWithHeadlineMaterial.SelectedIndex = Application.Parameters.GetInt32(str16, 0);
			
			// Reloads the airflow, aperture ratio and surface area for the entry now selected.
			SetSimulationDiffuser();

			this.skipEvent = false;
			
			// Called after skipEvent is cleared so the box checkbox, labelBox and the enabled
			// state of the box and insulation fields match the restored single/double mode and
			// material.
			this.checkBoxBox_CheckedChanged(this, null);
		}
		public override void UpdateParameters(string prmKey)
		{
			// Nothing is persisted while editing an existing part, so stored defaults for new
			// placements stay unchanged.
			if (Arg.IsEdit) {
				GC.KeepAlive(this);
				return;
			}
			
			Application.Parameters.set_Boolean(prmKey + "radio0", this.radioButton0.Checked);
			Application.Parameters.set_Int32(prmKey + "list", this.listBox1.SelectedIndex);
			Application.Parameters.set_Boolean(prmKey + "Single", this.radioButtonSingle.Checked);
			Application.Parameters.set_Int32(prmKey + "PithType", this.comboBoxPithType.SelectedIndex);
			Application.Parameters.set_Double(prmKey + "comboBoxFrameDepth", this.comboBoxFrameDepth.ValueDouble);
			Application.Parameters.set_Double(prmKey + "comboBoxFrameCircleHeight", this.comboBoxFrameCircleHeight.ValueDouble);
			Application.Parameters.set_Boolean(prmKey + "Insulation", this.checkBoxInsulation.Checked);
			Application.Parameters.set_Double(prmKey + "InsulationThickness", this.comboBoxInsulationThickness.ValueDouble);
			Application.Parameters.set_Int32(prmKey + "InsulationType", this.comboBoxInsulationType.SelectedIndex);
			Application.Parameters.set_Boolean(prmKey + "Box", this.checkBoxBox.Checked);
			Application.Parameters.set_Int32(prmKey + "BoxCardboard", this.comboBoxWithHeadlineMaterial.SelectedIndex);
			// The visible text box belongs to the active shape, so it is saved into that shape's
			// field; the other shape keeps the code saved when the user last switched away from
			// it.
			if (this.radioButton0.Checked) {
				this.subSetCodeE2 = this.textBoxPartsSubSetCode.Text;
			} else {
				this.subSetCodeC2 = this.textBoxPartsSubSetCode.Text;
			}
			// A field that is still null is not written, which leaves any value already stored
			// under that key.
			if (this.subSetCodeE2 != null) {
				Application.Parameters.set_String(prmKey + "SubSetCode.E2", this.subSetCodeE2);
			}
			if (this.subSetCodeC2 != null) {
				Application.Parameters.set_String(prmKey + "SubSetCode.C2", this.subSetCodeC2);
			}
			// Simulation values are stored per list entry, under the selected entry's prefix and
			// not under prmKey.
			Application.Parameters.set_Boolean(this.PreviousKeyEachItem + "IsAirVolume", this.checkBoxAirVolume.Checked);
			Application.Parameters.set_Double(this.PreviousKeyEachItem + "AirVolume", StringConvert.ToDouble(this.valueBoxAirVolume.Value));
			Application.Parameters.set_String(this.PreviousKeyEachItem + "SurfaceArea", this.labelSurfaceArea.Text);
			Application.Parameters.set_String(this.PreviousKeyEachItem + "ApertureRatio", this.valueBoxApertureRatio.Value);
			
			GC.KeepAlive(this);
		}

		
		
		public override SpotPartsCommandArg.SingleTypes GetSingleType()
		{
			if (this.radioButtonSingle.Checked) {
				GC.KeepAlive(this);
				return SpotPartsCommandArg.SingleTypes.Single;
			} else {
				GC.KeepAlive(this);
				return SpotPartsCommandArg.SingleTypes.Double;
			}
		}
		
		public override StringCollection IsValid()
		{
			// Returns the labels of every invalid field; an empty collection means all inputs
			// pass.
			StringCollection list = new StringCollection();
			
			//外形サイズの入力値チェック
			if (this.radioButton0.Checked) {
				// Only the active shape's frame fields are checked. Each must be non-empty and at
				// least 1, so 0.5 is rejected.
				if(String.IsNullOrEmpty(this.comboBoxFrameWidth.Text) || (this.comboBoxFrameWidth.ValueDouble < 1)) {
					list.Add("FW(外枠の横)");
				}
				if(String.IsNullOrEmpty(this.comboBoxFrameHeight.Text) || (this.comboBoxFrameHeight.ValueDouble < 1)) {
					list.Add("FH(外枠の縦)");
				}
				if(String.IsNullOrEmpty(this.comboBoxFrameDepth.Text) || (this.comboBoxFrameDepth.ValueDouble < 1)) {
					list.Add("FD(外枠の厚み)");
				}
			} else {
				if(String.IsNullOrEmpty(this.comboBoxFrameCircleDiameter.Text) || (this.comboBoxFrameCircleDiameter.ValueDouble < 1)) {
					list.Add("FD(外枠の直径)");
				}
				if(String.IsNullOrEmpty(this.comboBoxFrameCircleHeight.Text) || (this.comboBoxFrameCircleHeight.ValueDouble < 1)) {
					list.Add("FH(外枠の厚み)");
				}
			}
			
			// Air volume is checked only when it is enabled by its checkbox, while the aperture
			// ratio is always checked; both use IsValidSimulationDiffuser on the text value.
			if (checkBoxAirVolume.Checked) {
				if(!IsValidSimulationDiffuser(this.valueBoxAirVolume.Value)) {
					list.Add("風量");
				}
			}
			if(!IsValidSimulationDiffuser(this.valueBoxApertureRatio.Value)) {
				list.Add("開口比");
			}
			
			// Box sizes are checked only when the box is on. Width, height and depth must be at
			// least 1, while elevation only needs to be above 0.
			if (checkBoxBox.Checked) {
				//箱形サイズの入力値チェック
				if(String.IsNullOrEmpty(this.comboBoxHeight.Text) || (this.comboBoxHeight.ValueDouble < 1)) {
					list.Add("BW(幅)");
				}
				if(String.IsNullOrEmpty(this.comboBoxWidth.Text) || (this.comboBoxWidth.ValueDouble < 1)) {
					list.Add("BL(長さ)");
				}
				if(String.IsNullOrEmpty(this.comboBoxDepth.Text) || (this.comboBoxDepth.ValueDouble < 1)) {
					list.Add("BH(厚み)");
				}
				if(String.IsNullOrEmpty(this.comboBoxWithHeadlineBoxHeight.Text) || (this.comboBoxWithHeadlineBoxHeight.ValueDouble <= 0)) {
					list.Add("LH(高さ)");
				}
				// Insulation thickness is checked only when insulation is both enabled (box on and
				// material index 0) and checked.
				if (this.checkBoxInsulation.Enabled && this.checkBoxInsulation.Checked) {
					if(String.IsNullOrEmpty(this.comboBoxInsulationThickness.Text) || (this.comboBoxInsulationThickness.ValueDouble <= 0)) {
						list.Add("保温");
					}
				}
			}
			
			GC.KeepAlive(this);
			return list;
		}
		
		public override string GetImagePath()
		{
			// Adds the shape and box state to the base path. For example, a base path "P" with a
			// circle and the box on, outside edit mode, becomes "P.CircleWithBox".
			string imagePath = base.GetImagePath();
			
			if (this.radioButton0.Checked) {
				imagePath += ".Rectangle";
			} else {
				imagePath += ".Circle";
			}
			
			if (this.checkBoxBox.Checked && !this.Arg.IsEdit) {
				imagePath += "WithBox";
			}
			
			GC.KeepAlive(this);
			return imagePath;
		}
		
		/// <summary>
		/// Lists the fields in the order the Enter key moves through them. Only the active shape's
		/// frame fields are included, and every field is placed in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.comboBoxPithType, 0);
			list.Add(this.textBoxPartsSubSetCode, 0);
			
			if (this.radioButton0.Checked) {
				list.Add(this.comboBoxFrameWidth, 0);
				list.Add(this.comboBoxFrameHeight, 0);
				list.Add(this.comboBoxFrameDepth, 0);
			} else {
				list.Add(this.comboBoxFrameCircleDiameter, 0);
				list.Add(this.comboBoxFrameCircleHeight, 0);
			}
			
			list.Add(this.valueBoxAirVolume, 0);
			list.Add(this.valueBoxApertureRatio, 0);
			list.Add(this.comboBoxWidth, 0);
			list.Add(this.comboBoxHeight, 0);
			list.Add(this.comboBoxDepth, 0);
			list.Add(this.comboBoxWithHeadlineBoxHeight, 0);
			list.Add(this.comboBoxInsulationType, 0);
			list.Add(this.comboBoxInsulationThickness, 0);
			list.Add(this.comboBoxWithHeadlineMaterial, 0);
			GC.KeepAlive(this);
		}
		
		public override bool GetDiffuserBoxChecked()
		{
			bool result = this.checkBoxBox.Checked;
			GC.KeepAlive(this);
			return result;
		}

		public override PartsItem GetDiffuserBoxPartsItem()
		{
			List<double> dims = new List<double>();
			dims.Add(this.comboBoxWidth.ValueDouble);
			dims.Add(this.comboBoxHeight.ValueDouble);
			dims.Add(this.comboBoxDepth.ValueDouble);
			// Material index 1 selects the cardboard box variant; any other index, including -1,
			// selects the other variant.
			byte useCardboard = ((int)this.comboBoxWithHeadlineMaterial.SelectedIndex == 1 ? (byte)1 : (byte)0);
			// Box dimensions are passed in the order width, height, depth to the base overload
			// that builds the box item.
			PartsItem result = GetDiffuserBoxPartsItem(useCardboard != 0, dims.ToArray());
			GC.KeepAlive(this);
			return result;
		}
		
		public override ValleLia.Math.Point GetDiffuserBoxOffset()
		{
			// The box is offset only along the third axis, by the box elevation; x and y stay 0.
			ValleLia.Math.Point result = new ValleLia.Math.Point(0.0, 0.0, comboBoxWithHeadlineBoxHeight.ValueDouble);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Loads the simulation inputs stored for the selected entry. When nothing is stored, the
		/// air volume and aperture ratio defaults come from the entry itself through
		/// GetDefDiffuserAirVolume and GetDefDiffuserApertureRatio.
		/// </summary>
		public override void SetSimulationDiffuser()
		{
			string str;
			string str2;
			
			string str5 = this.PreviousKeyEachItem + "IsAirVolume";
			// Assigning these boxes fires their unguarded change handlers, which write the same
			// values back under the same per-entry keys.
			this.checkBoxAirVolume.Checked = Application.Parameters.GetBoolean(str5, false);

			str = this.PreviousKeyEachItem + "AirVolume";
			double airVolume = Application.Parameters.GetDouble(str, GetDefDiffuserAirVolume(GetPartsItem()));
			this.valueBoxAirVolume.Value = airVolume.ToString();

			str2 = this.PreviousKeyEachItem + "ApertureRatio";
			this.valueBoxApertureRatio.Value = Application.Parameters.GetString(str2, GetDefDiffuserApertureRatio(GetPartsItem()));

			SetSurfaceArea();
			SetSimulationEnabled();
		}
		
		/// <summary>
		/// Air volume is editable only while its checkbox is checked; the aperture ratio stays
		/// editable.
		/// </summary>
		private void SetSimulationEnabled()
		{
			this.valueBoxAirVolume.Enabled = checkBoxAirVolume.Checked;
			GC.KeepAlive(this);
		}
		
		private void SetSurfaceArea()
		{
			// 有効開放面積（㎡)
			double diffuserSurfaceArea = StringConvert.ToDouble(GetPartsItem().ItemID.TrimStart('#')) * 10 + 5;
			this.labelSurfaceArea.Text = GetDiffuserSurfaceAreaText(diffuserSurfaceArea);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Both shape radios share this handler. When the selection moves, the radio being
		/// unchecked also fires, and only the call from the newly checked radio does any work.
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			PartsID key;
			PartsFolder value;
			PartsItem selectPartsItem;
			RadioButton radioButton = sender as RadioButton;
			if (radioButton != null && radioButton.Checked) {
				
				
				// 選択変更
				this.listBox1.Items.Clear();
				if (radioButton0.Checked == true) {
					// 角型
					key = PartsID.GetAnemoRectPartsID();
					// Swaps the frame inputs inside framePanel so only the active shape's fields
					// are present: width, height and depth for rectangular, or diameter and height
					// for circular.
					this.framePanel.Controls.Remove(this.comboBoxFrameCircleDiameter);
					this.framePanel.Controls.Remove(this.comboBoxFrameCircleHeight);
					this.framePanel.Controls.Add(this.comboBoxFrameWidth);
					this.framePanel.Controls.Add(this.comboBoxFrameHeight);
					this.framePanel.Controls.Add(this.comboBoxFrameDepth);
					this.comboBoxFrameWidth.Show();
					this.comboBoxFrameHeight.Show();
					this.comboBoxFrameDepth.Show();
					
				} else {
					// 丸形
					key = PartsID.GetAnemoCirclePartsID();
					this.framePanel.Controls.Remove(this.comboBoxFrameWidth);
					this.framePanel.Controls.Remove(this.comboBoxFrameHeight);
					this.framePanel.Controls.Remove(this.comboBoxFrameDepth);
					this.framePanel.Controls.Add(this.comboBoxFrameCircleDiameter);
					this.framePanel.Controls.Add(this.comboBoxFrameCircleHeight);
					this.comboBoxFrameCircleDiameter.Show();
					this.comboBoxFrameCircleHeight.Show();
				}
				// When another language is selected, the parts folder is looked up under that
				// language's PartsID.
				if (Arg.SelectedLanguage != Application.SpotPartsTreeDefaultLanguage) {
					key = key.GetPartsIDByLanguage(Arg.SelectedLanguage);
				}
				// The folder is also stored on Arg, so it is shared with whatever reads
				// Arg.SelectPartsFolder.
				Arg.SelectPartsFolder = Arg.LoadPartsSheets.GetPartsFolder(key);
				value = Arg.SelectPartsFolder;
				if (value != null){
					foreach(string itemID in value.ItemIDs) {
						selectPartsItem = value.GetPartsItem(itemID);
						if (selectPartsItem != null) {
							this.listBox1.Items.Add(selectPartsItem);
						}
					}
					// Selecting the first entry runs listBox1_SelectedIndexChanged, which
					// refreshes sizes and simulation values for it.
					if (this.listBox1.Items.Count > 0) {
						this.listBox1.SelectedIndex = 0;
					}
				}
				
				selectPartsItem = GetPartsItem();
				if (radioButton0.Checked == true) {
					// 角型
					if (this.radioButtonSelectIndex == 1) {
						this.subSetCodeC2 = textBoxPartsSubSetCode.Text;
					}
					if ((this.subSetCodeE2 == null) && (selectPartsItem != null)) {
						this.subSetCodeE2 = selectPartsItem.GetPropertyValue("略号");
					}
					textBoxPartsSubSetCode.Text = this.subSetCodeE2;
					this.radioButtonSelectIndex = 0;
				} else {
					// 丸形
					if (this.radioButtonSelectIndex == 0) {
						this.subSetCodeE2 = textBoxPartsSubSetCode.Text;
					}
					if ((this.subSetCodeC2 == null) && (selectPartsItem != null)) {
						this.subSetCodeC2 = selectPartsItem.GetPropertyValue("略号");
					}
					textBoxPartsSubSetCode.Text = this.subSetCodeC2;
					this.radioButtonSelectIndex = 1;
				}
				
				// Lets listeners refresh the preview image, whose path depends on the shape
				// through GetImagePath.
				raise_ImageChanged(this, null);
			} else {
				GC.KeepAlive(this);
			}
		}
		
		private void checkBoxBox_CheckedChanged(object sender, EventArgs e)
		{
			// In edit mode the box controls are hidden and left as they are.
			if (this.Arg.IsEdit) {
				GC.KeepAlive(this);
				return;
			}
			
			// シングルが指定された場合は、箱記号は常に表示
			if (this.radioButtonSingle.Checked) {
				// If the box checkbox is unchecked, this assignment re-enters the handler once;
				// the second pass sets the same states, so the result is unchanged.
				this.checkBoxBox.Checked = true;
			}
			
			// ダブルのときしか「箱記号」チェックボックスを表示しない
			bool isVisible = !this.radioButtonSingle.Checked;
			this.checkBoxBox.Visible = isVisible;
			// labelBox is shown in place of checkBoxBox in single mode, so the box always appears
			// as on.
			this.labelBox.Visible = this.radioButtonSingle.Checked;
			
			// 箱記号を表示する場合はBox寸法を有効にする
			bool isEnableBox = this.checkBoxBox.Checked;
			this.comboBoxWithHeadlineBoxHeight.Enabled = isEnableBox;
			this.comboBoxWidth.Enabled = isEnableBox;
			// Insulation is allowed only with the box on and material index 0. The type and
			// thickness additionally need the insulation checkbox to be checked.
			this.checkBoxInsulation.Enabled = (isEnableBox && this.comboBoxWithHeadlineMaterial.SelectedIndex == 0) ? true : false;
			this.comboBoxInsulationType.Enabled =  (this.checkBoxInsulation.Checked && isEnableBox && this.comboBoxWithHeadlineMaterial.SelectedIndex == 0) ? true : false;
			this.comboBoxInsulationThickness.Enabled = (this.checkBoxInsulation.Checked && isEnableBox && this.comboBoxWithHeadlineMaterial.SelectedIndex == 0) ? true : false;
			this.comboBoxDepth.Enabled = isEnableBox;
			this.comboBoxHeight.Enabled = isEnableBox;
			this.comboBoxWithHeadlineMaterial.Enabled = isEnableBox;
			raise_ImageChanged(this, null);
		}
		private void checkBoxInsulation_CheckedChanged(object sender, EventArgs e)
		{
			{
				bool insulationChecked = this.checkBoxInsulation.Checked;
				byte boxChecked = (byte)(this.checkBoxBox.Checked ? 1 : 0);
				// The bitwise AND of two 0/1 values acts as a logical AND, so each field is
				// enabled only when both the box and insulation are checked. Material is not
				// consulted here; ComboBoxWithHeadlineMaterial_SelectedIndexChanged handles that.
				byte enabledFlag = (byte)(boxChecked & (insulationChecked ? 1 : 0));
				bool enabled = enabledFlag != 0;
				this.comboBoxInsulationThickness.Enabled = enabled;
			}
			{
				bool insulationChecked = this.checkBoxInsulation.Checked;
				byte boxChecked = (byte)(this.checkBoxBox.Checked ? 1 : 0);
				byte enabledFlag = (byte)(boxChecked & (insulationChecked ? 1 : 0));
				bool enabled = enabledFlag != 0;
				this.comboBoxInsulationType.Enabled = enabled;
			}
			GC.KeepAlive(this);
		}

		
		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			string sizeText = null;
			// Defaults used when no entry can be read; per-entry stored values below take
			// precedence over all of them.
			double frameWidth = 285;
			double frameHeight = 285;
			double frameDiameter = 290;
			double boxWidth = 300;
			double boxHeight = 300;
			double boxDepth = 300;
			double boxElevation = 200;
			
			if (this.listBox1.SelectedItems.Count == 0) {
				GC.KeepAlive(this);
				return;
			}
			
			PartsItem selectPartsItem = this.GetPartsItem();
			if (selectPartsItem != null) {
				// ファミリーサイズから寸法を取得
				double size = StringConvert.ToDouble(selectPartsItem.ItemID.TrimStart('#')) * 10;
				
				if (radioButton0.Checked == true) {
					// 角型
					double frameSize = size + 160;
					frameWidth = frameSize;
					frameHeight = frameSize;
					double boxSize = size * 2;
					boxWidth = boxSize;
					boxHeight = boxSize;
					boxDepth = boxSize - 50;
					boxElevation = size < 200 ? 200 : 250;
				} else {
					// 丸形
					if (selectPartsItem.TryGetPropertyValue("FD(外枠の直径)", ref sizeText)) {
						frameDiameter = double.Parse(sizeText);
					}
					double circleBoxSize = size + 200;
					boxWidth = circleBoxSize;
					boxHeight = circleBoxSize;
					boxDepth = size + 150;
					boxElevation = 250;
				}
			}
			
			// The previous flag is saved, and after the block it is cleared only if it was clear
			// before, so a caller that had raised skipEvent still has it raised.
			bool skipEvent = this.skipEvent;
			this.skipEvent = true;
			this.comboBoxFrameWidth.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + "FrameWidth", frameWidth);
			this.comboBoxFrameHeight.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + "FrameHeight", frameHeight);
			this.comboBoxFrameCircleDiameter.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + "CircleDiameter", frameDiameter);
			this.comboBoxWidth.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + "BoxWidth", boxWidth);
			this.comboBoxHeight.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + "BoxHeight", boxHeight);
			this.comboBoxDepth.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + "BoxDepth", boxDepth);
			this.comboBoxWithHeadlineBoxHeight.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + "BoxElevation", boxElevation);
			
			this.SetSimulationDiffuser();
			
			if (!skipEvent) {
				this.skipEvent = false;
			}
		}
		
		private void comboBoxPithType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// 給排別によって画像を変更する。
			string key = "DiffuserMark";
			// The image key is "DiffuserMark" followed by the selected index; for example index 1
			// reads "DiffuserMark1".
			this.pictureBox1.Image = Application.OtherImages[key + this.comboBoxPithType.SelectedIndex];
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Single and double both rerun checkBoxBox_CheckedChanged so box visibility and enabled
		/// states follow the mode; a toggle fires both radios, so it runs twice.
		/// </summary>
		private void RadioButtonSingle_CheckedChanged(object sender, EventArgs e)
		{
			this.checkBoxBox_CheckedChanged(sender, e);
		}
		
		private void RadioButtonDouble_CheckedChanged(object sender, EventArgs e)
		{
			this.checkBoxBox_CheckedChanged(sender, e);
		}
		
		private void ComboBoxFrameWidth_ValueChanged(object sender, EventArgs e)
		{
			double frameWidth;
			// A user edit is stored for the selected entry and the surface area label is
			// refreshed; during bulk loads skipEvent blocks both.
			if (!this.skipEvent) {
				string str = this.PreviousKeyEachItem + "FrameWidth";
				frameWidth = this.comboBoxFrameWidth.ValueDouble;
				Application.Parameters.set_Double(str, frameWidth);
				this.SetSurfaceArea();
			}
		}
		
		private void ComboBoxFrameHeight_ValueChanged(object sender, EventArgs e)
		{
			double frameHeight;
			if (!this.skipEvent) {
				string str = this.PreviousKeyEachItem + "FrameHeight";
				frameHeight = this.comboBoxFrameHeight.ValueDouble;
				Application.Parameters.set_Double(str, frameHeight);
				this.SetSurfaceArea();
			}
		}

		
		private void ComboBoxFrameCircleDiameter_ValueChanged(object sender, EventArgs e)
		{
			double diameter;
			if (!this.skipEvent) {
				string str = this.PreviousKeyEachItem + "CircleDiameter";
				diameter = this.comboBoxFrameCircleDiameter.ValueDouble;
				Application.Parameters.set_Double(str, diameter);
				this.SetSurfaceArea();
			}
		}
		
		private void ComboBoxWithHeadlineMaterial_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Insulation controls are enabled only for material index 0 with the box on. This sets
			// the type and thickness the same way without considering the insulation checkbox,
			// until checkBoxInsulation_CheckedChanged or checkBoxBox_CheckedChanged runs again.
			bool insulationEnabled = checkBoxBox.Checked && comboBoxWithHeadlineMaterial.SelectedIndex == 0;
			checkBoxInsulation.Enabled = insulationEnabled;
			comboBoxInsulationType.Enabled = insulationEnabled;
			comboBoxInsulationThickness.Enabled = insulationEnabled;
			GC.KeepAlive(this);
		}
		
		private void ComboBoxWidth_ValueChanged(object sender, EventArgs e)
		{
			double boxWidth;
			// Stores the user's box size for the selected entry, so listBox1_SelectedIndexChanged
			// restores it the next time that entry is picked.
			if (!this.skipEvent) {
				string str = this.PreviousKeyEachItem + "BoxWidth";
				boxWidth = this.comboBoxWidth.ValueDouble;
				Application.Parameters.set_Double(str, boxWidth);
				GC.KeepAlive(this);
			}
		}
		
		private void ComboBoxHeight_ValueChanged(object sender, EventArgs e)
		{
			double boxHeight;
			if (!this.skipEvent) {
				string str = this.PreviousKeyEachItem + "BoxHeight";
				boxHeight = this.comboBoxHeight.ValueDouble;
				Application.Parameters.set_Double(str, boxHeight);
				GC.KeepAlive(this);
			}
		}
		
		private void ComboBoxDepth_ValueChanged(object sender, EventArgs e)
		{
			double boxDepth;
			if (!this.skipEvent) {
				string str = this.PreviousKeyEachItem + "BoxDepth";
				boxDepth = this.comboBoxDepth.ValueDouble;
				Application.Parameters.set_Double(str, boxDepth);
				GC.KeepAlive(this);
			}
		}
		
		private void ComboBoxWithHeadlineBoxHeight_ValueChanged(object sender, EventArgs e)
		{
			double boxElevation;
			if (!this.skipEvent) {
				string str = this.PreviousKeyEachItem + "BoxElevation";
				boxElevation = this.comboBoxWithHeadlineBoxHeight.ValueDouble;
				Application.Parameters.set_Double(str, boxElevation);
				GC.KeepAlive(this);
			}
		}
		
		private void listBox1_ItemDoubleClick(object sender, EventArgs e)
		{
			// Double-clicking an entry sets the parent form's DialogResult to OK, which closes a
			// modally shown form. Nothing happens without a selected entry or a parent form.
			if (this.GetPartsItem() != null) {
				Form form = this.ParentForm;
				if (form != null) {
					form.DialogResult = DialogResult.OK;
					GC.KeepAlive(this);
				}
			}
		}
		
		private void ValueBoxAirVolume_ValueChanged(object sender, EventArgs e)
		{
			// Not guarded by skipEvent, so every change, including one made by
			// SetSimulationDiffuser, is written under the selected entry's key.
			string str = this.PreviousKeyEachItem + "AirVolume";
			Application.Parameters.set_Double(str, StringConvert.ToDouble(this.valueBoxAirVolume.Value));
			GC.KeepAlive(this);
		}
		
		private void ValueBoxApertureRatio_ValueChanged(object sender, EventArgs e)
		{
			string str = this.PreviousKeyEachItem + "ApertureRatio";
			Application.Parameters.set_String(str, this.valueBoxApertureRatio.Value);
			GC.KeepAlive(this);
		}
		
		private void CheckBoxAirVolume_CheckedChanged(object sender, EventArgs e)
		{
			// Stores the flag for the selected entry and then enables or disables the air volume
			// box to match.
			string str = this.PreviousKeyEachItem + "IsAirVolume";
			Application.Parameters.set_Boolean(str, checkBoxAirVolume.Checked);
			SetSimulationEnabled();
			
		}
	}
}
