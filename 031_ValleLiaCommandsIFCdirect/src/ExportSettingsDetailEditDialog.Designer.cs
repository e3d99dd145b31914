using static ValleLia.Application;
using ValleLia.Tools.IFCdirect;
using System;
using ValleLia.Forms.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Point = System.Drawing.Point;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.IFCdirect
{
	public partial class ExportSettingsDetailEditDialog : Form
	{
		public ExportSettingsDetailEditDialog(Command command, ExportSaveSets importSets, int selectIndex)
		{
			bool initialized = false;
			try
			{
				this.SkipSave = true;
				this.InitializeComponent();
				base.FormBorderStyle = FormBorderStyle.Sizable;
				DpiHelper.SetupDefaultFont(this);
				this.command = command;
				this.selectIndex = selectIndex;
				this.InitializeControl();
				this.saveSets = importSets;
				this.SetComboBoxSetting();
				this.SetSettings(this.selectIndex);
				this.SkipSave = false;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportSettingsDetailEditDialog));
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.buttonSettingCopy = new FlatButton();
			this.buttonSettingDel = new FlatButton();
			this.buttonSettingEdit = new FlatButton();
			this.buttonSettingExp = new FlatButton();
			this.buttonSettingImp = new FlatButton();
			this.buttonSettingNew = new FlatButton();
			this.comboBoxSetting = new ValueBox();
			this.labelComment = new Label();
			this.labelSaveSetComment = new Label();
			this.groupBoxPsetVersion = new GroupBox();
			this.buttonPsetSetting = new FlatButton();
			this.labelInvalidPsetVerText2 = new Label();
			this.helpIcon2 = new HelpIcon();
			this.comboBoxPsetVersion = new ValueBox();
			this.groupEnableExternal = new GroupBox();
			this.checkBoxEnableExternal = new CheckBox();
			this.groupElementType = new GroupBox();
			this.checkBoxEnableFireCompartment = new CheckBox();
			this.checkBoxEnableSpace = new CheckBox();
			this.checkBoxEnablePipe = new CheckBox();
			this.checkBoxEnableDiffuser = new CheckBox();
			this.checkBoxEnableDuct = new CheckBox();
			this.checkBoxEnableSteel = new CheckBox();
			this.checkBoxEnableElectric = new CheckBox();
			this.checkBoxEnable3DGeneral = new CheckBox();
			this.checkBoxEnableArchitecture = new CheckBox();
			this.checkBoxEnableSleeve = new CheckBox();
			this.checkBoxEnableMachine = new CheckBox();
			this.groupStoreTheInsulatedShape = new GroupBox();
			this.helpIcon3 = new HelpIcon();
			this.checkBoxInsulationThickness = new CheckBox();
			this.radioButtonInsulationToDiameterOutSide = new RadioButton();
			this.radioButtonInsulationToIfcCoveringType = new RadioButton();
			this.groupTextFormat = new GroupBox();
			this.radioButtonStringUtf = new RadioButton();
			this.radioButtonStringJis = new RadioButton();
			this.groupBoxSaveStraightPartShapes = new GroupBox();
			this.helpIcon1 = new HelpIcon();
			this.radioButtonShapeBrep = new RadioButton();
			this.radioButtonShapeSwept = new RadioButton();
			this.groupColorSetting = new GroupBox();
			this.checkBoxEnableCGColor = new CheckBox();
			this.groupDivisionPrecision = new GroupBox();
			this.labelSlightlyRough = new Label();
			this.labelSlightlyBeautiful = new Label();
			this.labelBeautiful = new Label();
			this.labelNormal = new Label();
			this.labelMiddle = new Label();
			this.labelBig = new Label();
			this.labelSmall = new Label();
			this.labelRough = new Label();
			this.divideTrackBar = new TrackBar();
			this.labelQantityOfData = new Label();
			this.labelIndicationPrecision = new Label();
			this.groupBoxPsetVersion.SuspendLayout();
			this.groupEnableExternal.SuspendLayout();
			this.groupElementType.SuspendLayout();
			this.groupStoreTheInsulatedShape.SuspendLayout();
			this.groupTextFormat.SuspendLayout();
			this.groupBoxSaveStraightPartShapes.SuspendLayout();
			this.groupColorSetting.SuspendLayout();
			this.groupDivisionPrecision.SuspendLayout();
			((ISupportInitialize)this.divideTrackBar).BeginInit();
			base.SuspendLayout();
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.buttonSettingCopy, "buttonSettingCopy");
			this.buttonSettingCopy.FlatStyle = false;
			this.buttonSettingCopy.Name = "buttonSettingCopy";
			this.buttonSettingCopy.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonSettingCopy.ButtonClick += this.ButtonSettingCopy_ButtonClick;
			resources.ApplyResources(this.buttonSettingDel, "buttonSettingDel");
			this.buttonSettingDel.FlatStyle = false;
			this.buttonSettingDel.Name = "buttonSettingDel";
			this.buttonSettingDel.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonSettingDel.ButtonClick += this.ButtonSettingDel_ButtonClick;
			resources.ApplyResources(this.buttonSettingEdit, "buttonSettingEdit");
			this.buttonSettingEdit.FlatStyle = false;
			this.buttonSettingEdit.Name = "buttonSettingEdit";
			this.buttonSettingEdit.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonSettingEdit.ButtonClick += this.ButtonSettingEdit_ButtonClick;
			resources.ApplyResources(this.buttonSettingExp, "buttonSettingExp");
			this.buttonSettingExp.FlatStyle = false;
			this.buttonSettingExp.Name = "buttonSettingExp";
			this.buttonSettingExp.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonSettingExp.ButtonClick += this.ButtonSettingExp_ButtonClick;
			resources.ApplyResources(this.buttonSettingImp, "buttonSettingImp");
			this.buttonSettingImp.FlatStyle = false;
			this.buttonSettingImp.Name = "buttonSettingImp";
			this.buttonSettingImp.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonSettingImp.ButtonClick += this.ButtonSettingImp_ButtonClick;
			resources.ApplyResources(this.buttonSettingNew, "buttonSettingNew");
			this.buttonSettingNew.FlatStyle = false;
			this.buttonSettingNew.Name = "buttonSettingNew";
			this.buttonSettingNew.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonSettingNew.ButtonClick += this.ButtonSettingNew_Click;
			resources.ApplyResources(this.comboBoxSetting, "comboBoxSetting");
			this.comboBoxSetting.Name = "comboBoxSetting";
			this.comboBoxSetting.Style = ValueBoxStyle.DropDownList;
			this.comboBoxSetting.SelectedIndexChanged += this.ComboBoxSetting_SelectedIndexChanged;
			resources.ApplyResources(this.labelComment, "labelComment");
			this.labelComment.BorderStyle = BorderStyle.Fixed3D;
			this.labelComment.Name = "labelComment";
			resources.ApplyResources(this.labelSaveSetComment, "labelSaveSetComment");
			this.labelSaveSetComment.Name = "labelSaveSetComment";
			resources.ApplyResources(this.groupBoxPsetVersion, "groupBoxPsetVersion");
			this.groupBoxPsetVersion.Controls.Add(this.buttonPsetSetting);
			this.groupBoxPsetVersion.Controls.Add(this.labelInvalidPsetVerText2);
			this.groupBoxPsetVersion.Controls.Add(this.helpIcon2);
			this.groupBoxPsetVersion.Controls.Add(this.comboBoxPsetVersion);
			this.groupBoxPsetVersion.Name = "groupBoxPsetVersion";
			this.groupBoxPsetVersion.TabStop = false;
			resources.ApplyResources(this.buttonPsetSetting, "buttonPsetSetting");
			this.buttonPsetSetting.FlatStyle = false;
			this.buttonPsetSetting.Name = "buttonPsetSetting";
			this.buttonPsetSetting.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonPsetSetting.ButtonClick += this.ButtonPsetSetting_ButtonClick;
			resources.ApplyResources(this.labelInvalidPsetVerText2, "labelInvalidPsetVerText2");
			this.labelInvalidPsetVerText2.Name = "labelInvalidPsetVerText2";
			resources.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "IFCExportVer";
			resources.ApplyResources(this.comboBoxPsetVersion, "comboBoxPsetVersion");
			this.comboBoxPsetVersion.Name = "comboBoxPsetVersion";
			this.comboBoxPsetVersion.Style = ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.groupEnableExternal, "groupEnableExternal");
			this.groupEnableExternal.Controls.Add(this.checkBoxEnableExternal);
			this.groupEnableExternal.Name = "groupEnableExternal";
			this.groupEnableExternal.TabStop = false;
			resources.ApplyResources(this.checkBoxEnableExternal, "checkBoxEnableExternal");
			this.checkBoxEnableExternal.Name = "checkBoxEnableExternal";
			this.checkBoxEnableExternal.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.groupElementType, "groupElementType");
			this.groupElementType.Controls.Add(this.checkBoxEnableFireCompartment);
			this.groupElementType.Controls.Add(this.checkBoxEnableSpace);
			this.groupElementType.Controls.Add(this.checkBoxEnablePipe);
			this.groupElementType.Controls.Add(this.checkBoxEnableDiffuser);
			this.groupElementType.Controls.Add(this.checkBoxEnableDuct);
			this.groupElementType.Controls.Add(this.checkBoxEnableSteel);
			this.groupElementType.Controls.Add(this.checkBoxEnableElectric);
			this.groupElementType.Controls.Add(this.checkBoxEnable3DGeneral);
			this.groupElementType.Controls.Add(this.checkBoxEnableArchitecture);
			this.groupElementType.Controls.Add(this.checkBoxEnableSleeve);
			this.groupElementType.Controls.Add(this.checkBoxEnableMachine);
			this.groupElementType.Name = "groupElementType";
			this.groupElementType.TabStop = false;
			resources.ApplyResources(this.checkBoxEnableFireCompartment, "checkBoxEnableFireCompartment");
			this.checkBoxEnableFireCompartment.Name = "checkBoxEnableFireCompartment";
			this.checkBoxEnableFireCompartment.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnableSpace, "checkBoxEnableSpace");
			this.checkBoxEnableSpace.Name = "checkBoxEnableSpace";
			this.checkBoxEnableSpace.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnablePipe, "checkBoxEnablePipe");
			this.checkBoxEnablePipe.Name = "checkBoxEnablePipe";
			this.checkBoxEnablePipe.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnableDiffuser, "checkBoxEnableDiffuser");
			this.checkBoxEnableDiffuser.Name = "checkBoxEnableDiffuser";
			this.checkBoxEnableDiffuser.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnableDuct, "checkBoxEnableDuct");
			this.checkBoxEnableDuct.Name = "checkBoxEnableDuct";
			this.checkBoxEnableDuct.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnableSteel, "checkBoxEnableSteel");
			this.checkBoxEnableSteel.Name = "checkBoxEnableSteel";
			this.checkBoxEnableSteel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnableElectric, "checkBoxEnableElectric");
			this.checkBoxEnableElectric.Name = "checkBoxEnableElectric";
			this.checkBoxEnableElectric.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnable3DGeneral, "checkBoxEnable3DGeneral");
			this.checkBoxEnable3DGeneral.Name = "checkBoxEnable3DGeneral";
			this.checkBoxEnable3DGeneral.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnableArchitecture, "checkBoxEnableArchitecture");
			this.checkBoxEnableArchitecture.Name = "checkBoxEnableArchitecture";
			this.checkBoxEnableArchitecture.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnableSleeve, "checkBoxEnableSleeve");
			this.checkBoxEnableSleeve.Name = "checkBoxEnableSleeve";
			this.checkBoxEnableSleeve.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBoxEnableMachine, "checkBoxEnableMachine");
			this.checkBoxEnableMachine.Name = "checkBoxEnableMachine";
			this.checkBoxEnableMachine.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.groupStoreTheInsulatedShape, "groupStoreTheInsulatedShape");
			this.groupStoreTheInsulatedShape.Controls.Add(this.helpIcon3);
			this.groupStoreTheInsulatedShape.Controls.Add(this.checkBoxInsulationThickness);
			this.groupStoreTheInsulatedShape.Controls.Add(this.radioButtonInsulationToDiameterOutSide);
			this.groupStoreTheInsulatedShape.Controls.Add(this.radioButtonInsulationToIfcCoveringType);
			this.groupStoreTheInsulatedShape.Name = "groupStoreTheInsulatedShape";
			this.groupStoreTheInsulatedShape.TabStop = false;
			resources.ApplyResources(this.helpIcon3, "helpIcon3");
			this.helpIcon3.Name = "helpIcon3";
			this.helpIcon3.PageName = "IFCExportInsulation";
			resources.ApplyResources(this.checkBoxInsulationThickness, "checkBoxInsulationThickness");
			this.checkBoxInsulationThickness.Name = "checkBoxInsulationThickness";
			this.checkBoxInsulationThickness.UseVisualStyleBackColor = true;
			this.checkBoxInsulationThickness.CheckedChanged += this.CheckBoxInsulationThickness_CheckedChanged;
			resources.ApplyResources(this.radioButtonInsulationToDiameterOutSide, "radioButtonInsulationToDiameterOutSide");
			this.radioButtonInsulationToDiameterOutSide.Checked = true;
			this.radioButtonInsulationToDiameterOutSide.Name = "radioButtonInsulationToDiameterOutSide";
			this.radioButtonInsulationToDiameterOutSide.TabStop = true;
			this.radioButtonInsulationToDiameterOutSide.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.radioButtonInsulationToIfcCoveringType, "radioButtonInsulationToIfcCoveringType");
			this.radioButtonInsulationToIfcCoveringType.Name = "radioButtonInsulationToIfcCoveringType";
			this.radioButtonInsulationToIfcCoveringType.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.groupTextFormat, "groupTextFormat");
			this.groupTextFormat.Controls.Add(this.radioButtonStringUtf);
			this.groupTextFormat.Controls.Add(this.radioButtonStringJis);
			this.groupTextFormat.Name = "groupTextFormat";
			this.groupTextFormat.TabStop = false;
			resources.ApplyResources(this.radioButtonStringUtf, "radioButtonStringUtf");
			this.radioButtonStringUtf.Name = "radioButtonStringUtf";
			this.radioButtonStringUtf.TabStop = true;
			this.radioButtonStringUtf.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.radioButtonStringJis, "radioButtonStringJis");
			this.radioButtonStringJis.Name = "radioButtonStringJis";
			this.radioButtonStringJis.TabStop = true;
			this.radioButtonStringJis.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.groupBoxSaveStraightPartShapes, "groupBoxSaveStraightPartShapes");
			this.groupBoxSaveStraightPartShapes.Controls.Add(this.helpIcon1);
			this.groupBoxSaveStraightPartShapes.Controls.Add(this.radioButtonShapeBrep);
			this.groupBoxSaveStraightPartShapes.Controls.Add(this.radioButtonShapeSwept);
			this.groupBoxSaveStraightPartShapes.Name = "groupBoxSaveStraightPartShapes";
			this.groupBoxSaveStraightPartShapes.TabStop = false;
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "IFCExportSettingsDialog";
			resources.ApplyResources(this.radioButtonShapeBrep, "radioButtonShapeBrep");
			this.radioButtonShapeBrep.Name = "radioButtonShapeBrep";
			this.radioButtonShapeBrep.TabStop = true;
			this.radioButtonShapeBrep.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.radioButtonShapeSwept, "radioButtonShapeSwept");
			this.radioButtonShapeSwept.Name = "radioButtonShapeSwept";
			this.radioButtonShapeSwept.TabStop = true;
			this.radioButtonShapeSwept.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.groupColorSetting, "groupColorSetting");
			this.groupColorSetting.Controls.Add(this.checkBoxEnableCGColor);
			this.groupColorSetting.Name = "groupColorSetting";
			this.groupColorSetting.TabStop = false;
			resources.ApplyResources(this.checkBoxEnableCGColor, "checkBoxEnableCGColor");
			this.checkBoxEnableCGColor.Name = "checkBoxEnableCGColor";
			this.checkBoxEnableCGColor.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.groupDivisionPrecision, "groupDivisionPrecision");
			this.groupDivisionPrecision.Controls.Add(this.labelSlightlyRough);
			this.groupDivisionPrecision.Controls.Add(this.labelSlightlyBeautiful);
			this.groupDivisionPrecision.Controls.Add(this.labelBeautiful);
			this.groupDivisionPrecision.Controls.Add(this.labelNormal);
			this.groupDivisionPrecision.Controls.Add(this.labelMiddle);
			this.groupDivisionPrecision.Controls.Add(this.labelBig);
			this.groupDivisionPrecision.Controls.Add(this.labelSmall);
			this.groupDivisionPrecision.Controls.Add(this.labelRough);
			this.groupDivisionPrecision.Controls.Add(this.divideTrackBar);
			this.groupDivisionPrecision.Controls.Add(this.labelQantityOfData);
			this.groupDivisionPrecision.Controls.Add(this.labelIndicationPrecision);
			this.groupDivisionPrecision.Name = "groupDivisionPrecision";
			this.groupDivisionPrecision.TabStop = false;
			resources.ApplyResources(this.labelSlightlyRough, "labelSlightlyRough");
			this.labelSlightlyRough.Name = "labelSlightlyRough";
			resources.ApplyResources(this.labelSlightlyBeautiful, "labelSlightlyBeautiful");
			this.labelSlightlyBeautiful.Name = "labelSlightlyBeautiful";
			resources.ApplyResources(this.labelBeautiful, "labelBeautiful");
			this.labelBeautiful.Name = "labelBeautiful";
			resources.ApplyResources(this.labelNormal, "labelNormal");
			this.labelNormal.Name = "labelNormal";
			resources.ApplyResources(this.labelMiddle, "labelMiddle");
			this.labelMiddle.Name = "labelMiddle";
			resources.ApplyResources(this.labelBig, "labelBig");
			this.labelBig.Name = "labelBig";
			resources.ApplyResources(this.labelSmall, "labelSmall");
			this.labelSmall.Name = "labelSmall";
			resources.ApplyResources(this.labelRough, "labelRough");
			this.labelRough.Name = "labelRough";
			resources.ApplyResources(this.divideTrackBar, "divideTrackBar");
			this.divideTrackBar.BackColor = SystemColors.Control;
			this.divideTrackBar.LargeChange = 1;
			this.divideTrackBar.Maximum = 5;
			this.divideTrackBar.Minimum = 1;
			this.divideTrackBar.Name = "divideTrackBar";
			this.divideTrackBar.Value = 3;
			resources.ApplyResources(this.labelQantityOfData, "labelQantityOfData");
			this.labelQantityOfData.Name = "labelQantityOfData";
			resources.ApplyResources(this.labelIndicationPrecision, "labelIndicationPrecision");
			this.labelIndicationPrecision.Name = "labelIndicationPrecision";
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.CancelButton = this.buttonCancel;
			base.Controls.Add(this.groupStoreTheInsulatedShape);
			base.Controls.Add(this.groupTextFormat);
			base.Controls.Add(this.groupBoxSaveStraightPartShapes);
			base.Controls.Add(this.groupColorSetting);
			base.Controls.Add(this.groupDivisionPrecision);
			base.Controls.Add(this.groupElementType);
			base.Controls.Add(this.groupEnableExternal);
			base.Controls.Add(this.groupBoxPsetVersion);
			base.Controls.Add(this.buttonSettingCopy);
			base.Controls.Add(this.buttonSettingDel);
			base.Controls.Add(this.buttonSettingEdit);
			base.Controls.Add(this.buttonSettingExp);
			base.Controls.Add(this.buttonSettingImp);
			base.Controls.Add(this.buttonSettingNew);
			base.Controls.Add(this.comboBoxSetting);
			base.Controls.Add(this.labelComment);
			base.Controls.Add(this.labelSaveSetComment);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.buttonOK);
			base.FormBorderStyle = FormBorderStyle.None;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "ExportSettingsDetailEditDialog";
			base.ShowIcon = false;
			base.FormClosed += this.ExportSettingsDetailEditDialog_FormClosed;
			this.groupBoxPsetVersion.ResumeLayout(false);
			this.groupEnableExternal.ResumeLayout(false);
			this.groupElementType.ResumeLayout(false);
			this.groupStoreTheInsulatedShape.ResumeLayout(false);
			this.groupTextFormat.ResumeLayout(false);
			this.groupBoxSaveStraightPartShapes.ResumeLayout(false);
			this.groupColorSetting.ResumeLayout(false);
			this.groupDivisionPrecision.ResumeLayout(false);
			this.groupDivisionPrecision.PerformLayout();
			((ISupportInitialize)this.divideTrackBar).EndInit();
			base.ResumeLayout(false);
		}

		public ExportSaveSets SaveSets
		{
			get
			{
				return this.saveSets;
			}
		}

		private void InitializeControl()
		{
			if (ValleLia.Application.Info.AcademicOption)
			{
				ValueList valueList = ValleLia.Application.ValueLists["IfcExportVersionForAcademic"];
				if (valueList != null)
				{
					for (int i = 0; i < valueList.Count; i++)
					{
						this.comboBoxPsetVersion.Items.Add(valueList[i]);
					}
				}
				this.helpIcon2.Visible = false;
			}
			else
			{
				ValueList valueList2 = ValleLia.Application.ValueLists["IfcExportVersion"];
				if (valueList2 != null)
				{
					for (int j = 0; j < valueList2.Count; j++)
					{
						this.comboBoxPsetVersion.Items.Add(valueList2[j]);
					}
				}
				this.labelInvalidPsetVerText2.Visible = false;
				int labelHeight = this.labelInvalidPsetVerText2.Height;
				this.buttonPsetSetting.Location = new Point(this.buttonPsetSetting.Location.X, this.buttonPsetSetting.Location.Y - labelHeight);
				this.groupBoxPsetVersion.Height -= labelHeight;
				this.groupEnableExternal.Location = new Point(this.groupEnableExternal.Location.X, this.groupEnableExternal.Location.Y - labelHeight);
				this.groupElementType.Location = new Point(this.groupElementType.Location.X, this.groupElementType.Location.Y - labelHeight);
				this.groupColorSetting.Location = new Point(this.groupColorSetting.Location.X, this.groupColorSetting.Location.Y - labelHeight);
				this.groupDivisionPrecision.Location = new Point(this.groupDivisionPrecision.Location.X, this.groupDivisionPrecision.Location.Y - labelHeight);
				this.groupBoxSaveStraightPartShapes.Location = new Point(this.groupBoxSaveStraightPartShapes.Location.X, this.groupBoxSaveStraightPartShapes.Location.Y - labelHeight);
				this.groupStoreTheInsulatedShape.Location = new Point(this.groupStoreTheInsulatedShape.Location.X, this.groupStoreTheInsulatedShape.Location.Y - labelHeight);
				this.groupTextFormat.Location = new Point(this.groupTextFormat.Location.X, this.groupTextFormat.Location.Y - labelHeight);
				this.Size = new Size(this.Size.Width, this.Size.Height - labelHeight);
			}
			this.MinimumSize = this.Size;
			this.MaximumSize = new Size(DpiHelper.ToDevice(1280), base.Height);
			this.saveSets = new ExportSaveSets();
		}

		private void SetComboBoxSetting()
		{
			this.comboBoxSetting.Items.Clear();
			this.comboBoxSetting.Items.AddRange(this.saveSets.settingNames);
		}

		private double GetPsetVersionFromPsetVersionComboBox(int selectIndex)
		{
			switch (selectIndex)
			{
			case 0:
				return 1.0;
			case 1:
				return 1.2;
			case 2:
				return 1.3;
			case 3:
				return 2.0;
			case 4:
				return 2.1;
			default:
				return 1.3;
			}
		}

		private InsulationDrawings GetInsulationDrawingFromDialog()
		{
			if (this.checkBoxInsulationThickness.Checked)
			{
				if (this.radioButtonInsulationToDiameterOutSide.Checked)
				{
					return InsulationDrawings.WithDiameterOut;
				}
				return InsulationDrawings.WithIfcCoveringType;
			}
			else
			{
				return InsulationDrawings.None;
			}
		}

		private Tools.IfcSchemaVersionInfo.Versions GetIFCSchemaVersionFromDialog(bool Academic, int selectIndex, double PsetVersion)
		{
			if (Academic)
			{
				Tools.IfcSchemaVersionInfo.Versions result;
				if (selectIndex != 0)
				{
					result = Tools.IfcSchemaVersionInfo.Versions.IFCSchemaVersionIFC4;
				}
				else
				{
					result = Tools.IfcSchemaVersionInfo.Versions.IFCSchemaVersionIFC2x3;
				}
				return result;
			}
			if (PsetVersion < 2.0)
			{
				return Tools.IfcSchemaVersionInfo.Versions.IFCSchemaVersionIFC2x3;
			}
			return Tools.IfcSchemaVersionInfo.Versions.IFCSchemaVersionIFC4;
		}

		private static int GetSelectedIndexForPsetVersionComboBox(bool IsAcademic, double psetVersion, Tools.IfcSchemaVersionInfo.Versions IFCSchemaVersion)
		{
			if (IsAcademic)
			{
				int result;
				if (IFCSchemaVersion != Tools.IfcSchemaVersionInfo.Versions.IFCSchemaVersionIFC2x3)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
			if (psetVersion == 1.0)
			{
				return 0;
			}
			if (psetVersion == 1.2)
			{
				return 1;
			}
			if (psetVersion == 1.3)
			{
				return 2;
			}
			if (psetVersion == 2.0)
			{
				return 3;
			}
			return 4;
		}

		public int GetSelectedIndex()
		{
			return this.comboBoxSetting.SelectedIndex;
		}

		private void ComboBoxSetting_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SaveDialogSettingToSaveSet(this.selectIndex);
			bool hasSettings = 0 < this.comboBoxSetting.Items.Count;
			this.buttonSettingEdit.Enabled = hasSettings;
			this.buttonSettingDel.Enabled = hasSettings;
			this.buttonSettingCopy.Enabled = hasSettings;
			this.buttonSettingExp.Enabled = hasSettings;
			this.comboBoxPsetVersion.Enabled = hasSettings;
			this.buttonPsetSetting.Enabled = hasSettings;
			this.checkBoxEnableExternal.Enabled = hasSettings;
			this.checkBoxEnablePipe.Enabled = hasSettings;
			this.checkBoxEnableDuct.Enabled = hasSettings;
			this.checkBoxEnableDiffuser.Enabled = hasSettings;
			this.checkBoxEnableElectric.Enabled = hasSettings;
			this.checkBoxEnableMachine.Enabled = hasSettings;
			this.checkBoxEnableArchitecture.Enabled = hasSettings;
			this.checkBoxEnableSleeve.Enabled = hasSettings;
			this.checkBoxEnableSteel.Enabled = hasSettings;
			this.checkBoxEnable3DGeneral.Enabled = hasSettings;
			this.checkBoxEnableSpace.Enabled = hasSettings;
			this.checkBoxEnableFireCompartment.Enabled = hasSettings;
			this.checkBoxEnableCGColor.Enabled = hasSettings;
			this.divideTrackBar.Enabled = hasSettings;
			this.radioButtonShapeBrep.Enabled = hasSettings;
			this.radioButtonShapeSwept.Enabled = hasSettings;
			this.checkBoxInsulationThickness.Enabled = hasSettings;
			this.radioButtonInsulationToDiameterOutSide.Enabled = hasSettings;
			this.radioButtonInsulationToIfcCoveringType.Enabled = hasSettings;
			this.radioButtonStringJis.Enabled = hasSettings;
			this.radioButtonStringUtf.Enabled = hasSettings;
			this.buttonOK.Enabled = hasSettings;
			if (this.comboBoxSetting.Items.Count == 0)
			{
				this.comboBoxSetting.Value = "";
				return;
			}
			this.selectIndex = this.comboBoxSetting.SelectedIndex;
			int selectIndex = this.selectIndex;
			if (selectIndex >= this.saveSets.Count)
			{
				return;
			}
			this.SetSettings(selectIndex);
		}

		private void CheckBoxInsulationThickness_CheckedChanged(object sender, EventArgs e)
		{
			this.radioButtonInsulationToDiameterOutSide.Enabled = this.checkBoxInsulationThickness.Checked;
			this.radioButtonInsulationToIfcCoveringType.Enabled = this.checkBoxInsulationThickness.Checked;
		}

		private void ExportSettingsDetailEditDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (base.DialogResult == DialogResult.OK)
			{
				this.SaveDialogSettingToSaveSet(this.selectIndex);
			}
		}

		private void ButtonSettingNew_Click(object sender, EventArgs e)
		{
			IFCExportSaveSetNameDialog ifcexportSaveSetNameDialog = new IFCExportSaveSetNameDialog();
			ifcexportSaveSetNameDialog.UsedSettingName = this.saveSets.settingNames;
			if (this.comboBoxSetting.Items.Count == 0)
			{
				this.SkipSave = true;
			}
			if (ValleLia.Application.ModalDialog.Show(ifcexportSaveSetNameDialog, this) == DialogResult.OK)
			{
				ExportSaveSet exportSaveSet = new ExportSaveSet();
				exportSaveSet.settingName = ifcexportSaveSetNameDialog.SettingName;
				exportSaveSet.comment = ifcexportSaveSetNameDialog.Comment;
				exportSaveSet.PsetSettings.SetDefaultForIFCExport();
				this.saveSets.Add(exportSaveSet);
				string item = exportSaveSet.settingName;
				this.comboBoxSetting.SelectedIndex = this.comboBoxSetting.Items.Add(item);
			}
			this.SkipSave = false;
		}

		private void ButtonSettingEdit_ButtonClick(object sender, EventArgs e)
		{
			int selectedIndex = this.comboBoxSetting.SelectedIndex;
			if (selectedIndex < 0)
			{
				return;
			}
			IFCExportSaveSetNameDialog ifcexportSaveSetNameDialog = new IFCExportSaveSetNameDialog();
			ifcexportSaveSetNameDialog.SettingName = this.saveSets[selectedIndex].settingName;
			ifcexportSaveSetNameDialog.Comment = this.saveSets[selectedIndex].comment;
			List<string> settingNames = this.saveSets.settingNames;
			ifcexportSaveSetNameDialog.UsedSettingName = settingNames;
			settingNames.RemoveAt(selectedIndex);
			if (ValleLia.Application.ModalDialog.Show(ifcexportSaveSetNameDialog, this) == DialogResult.OK)
			{
				this.saveSets[selectedIndex].settingName = ifcexportSaveSetNameDialog.SettingName;
				this.saveSets[selectedIndex].comment = ifcexportSaveSetNameDialog.Comment;
				this.comboBoxSetting.Items[selectedIndex] = ifcexportSaveSetNameDialog.SettingName;
				this.comboBoxSetting.Invalidate();
				this.labelComment.Text = ifcexportSaveSetNameDialog.Comment;
			}
		}

		private void ButtonSettingDel_ButtonClick(object sender, EventArgs e)
		{
			if (ValleLia.Application.MessageBox.ShowInformationYesNo("プロパティ保存項目のセットを削除します。よろしいですか？", base.Text) != DialogResult.Yes)
			{
				return;
			}
			int selectedIndex = this.comboBoxSetting.SelectedIndex;
			if (selectedIndex < 0)
			{
				return;
			}
			this.comboBoxSetting.Items.RemoveAt(selectedIndex);
			this.labelComment.Text = "";
			this.saveSets.RemoveAt(selectedIndex);
			if (this.saveSets.Count > 0)
			{
				this.SkipSave = true;
				if (this.comboBoxSetting.SelectedIndex == 0)
				{
					this.ComboBoxSetting_SelectedIndexChanged(null, null);
				}
				this.comboBoxSetting.SelectedIndex = 0;
				this.SkipSave = false;
				return;
			}
			this.ComboBoxSetting_SelectedIndexChanged(null, null);
		}

		private void ButtonSettingCopy_ButtonClick(object sender, EventArgs e)
		{
			int selectedIndex = this.comboBoxSetting.SelectedIndex;
			if (selectedIndex < 0)
			{
				return;
			}
			this.SaveDialogSettingToSaveSet(selectedIndex);
			IFCExportSaveSetNameDialog ifcexportSaveSetNameDialog = new IFCExportSaveSetNameDialog();
			string settingName = this.saveSets[selectedIndex].settingName;
			ifcexportSaveSetNameDialog.SettingName = "コピー ～ " + settingName;
			ifcexportSaveSetNameDialog.Comment = this.saveSets[selectedIndex].comment;
			List<string> settingNames = this.saveSets.settingNames;
			ifcexportSaveSetNameDialog.UsedSettingName = settingNames;
			if (ValleLia.Application.ModalDialog.Show(ifcexportSaveSetNameDialog, this) == DialogResult.OK)
			{
				ExportSaveSet exportSaveSet = this.saveSets[selectedIndex].DeepCopy();
				exportSaveSet.settingName = ifcexportSaveSetNameDialog.SettingName;
				exportSaveSet.comment = ifcexportSaveSetNameDialog.Comment;
				this.saveSets.Add(exportSaveSet);
				string item = exportSaveSet.settingName;
				this.comboBoxSetting.SelectedIndex = this.comboBoxSetting.Items.Add(item);
			}
		}

		private void ButtonSettingExp_ButtonClick(object sender, EventArgs e)
		{
			int selectedIndex = this.comboBoxSetting.SelectedIndex;
			if (selectedIndex < 0)
			{
				return;
			}
			this.SaveDialogSettingToSaveSet(selectedIndex);
			ExportSaveSet exportSaveSet = this.saveSets[selectedIndex].DeepCopy();
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			string configID = "Cmd.IFCdirect.ExportSettingsDetailEditDialog.SaveFolder";
			saveFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(configID);
			saveFileDialog.Filter = string.Format("Rebro IFCの出力設定ファイル (*{0})|*{0}", Constant.GetSettingFileExt(ValleLia.Application.Info.AcademicOption));
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.DefaultExt = Constant.GetSettingFileExt(ValleLia.Application.Info.AcademicOption);
			saveFileDialog.Title = "設定の保存";
			saveFileDialog.FileName = "IFC出力設定（" + exportSaveSet.settingName + "）- " + DateTime.Today.ToString("yyMMdd");
			saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
			if (ValleLia.Application.ModalDialog.Show(saveFileDialog) == DialogResult.OK)
			{
				ValleLia.Application.Parameters.set_String(configID, Path.GetDirectoryName(saveFileDialog.FileName));
				string fileName = saveFileDialog.FileName;
				string text = ValleLia.Application.Temporary.BeginSaveForAcademic(saveFileDialog.FileName);
				bool saved = exportSaveSet.Save(text);
				bool academicSaved = ValleLia.Application.Temporary.EndSaveForAcademic(text, fileName);
				if (!academicSaved && !saved)
				{
					ValleLia.Application.MessageBox.Show("ファイルの保存に失敗しました。", base.Text);
				}
			}
		}

		private void ButtonSettingImp_ButtonClick(object sender, EventArgs e)
		{
			this.SaveDialogSettingToSaveSet(this.selectIndex);
			this.SkipSave = true;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			string configID = "Cmd.IFCdirect.ExportSettingsDetailEditDialog.SaveFolder";
			openFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(configID);
			if (ValleLia.Application.Info.AcademicOption)
			{
				openFileDialog.Filter = string.Format("Rebro IFCの出力設定ファイル (*{0};*{1})|*{0};*{1}", ".RebroIfcExportSetting", ".ARebroIfcExportSetting");
			}
			else
			{
				openFileDialog.Filter = string.Format("Rebro IFCの出力設定ファイル (*{0})|*{0}", ".RebroIfcExportSetting");
			}
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Title = "設定の読み込み";
			if (ValleLia.Application.ModalDialog.Show(openFileDialog) == DialogResult.OK)
			{
				ValleLia.Application.Parameters.set_String(configID, Path.GetDirectoryName(openFileDialog.FileName));
				string fileName = openFileDialog.FileName;
				string filepath = ValleLia.Application.Temporary.BeginLoadForAcademic(fileName, ".ARebroIfcExportSetting");
				ExportSaveSet exportSaveSet = new ExportSaveSet();
				if (exportSaveSet.Load(filepath))
				{
					string settingName = exportSaveSet.settingName;
					if (this.saveSets.settingNames.Contains(settingName))
					{
						if (ValleLia.Application.MessageBox.ShowInformationYesNo("同名の保存セットがあります。上書きしますか？", base.Text) == DialogResult.Yes)
						{
							string settingName2 = exportSaveSet.settingName;
							int index = this.saveSets.settingNames.IndexOf(settingName2);
							this.saveSets.RemoveAt(index);
							this.comboBoxSetting.Items.RemoveAt(index);
							this.ComboBoxSetting_SelectedIndexChanged(null, null);
						}
						else
						{
							this.SkipSave = false;
							return;
						}
					}
					this.saveSets.Add(exportSaveSet);
					string item = exportSaveSet.settingName;
					this.comboBoxSetting.SelectedIndex = this.comboBoxSetting.Items.Add(item);
					this.SetSettings(this.comboBoxSetting.SelectedIndex);
				}
				else
				{
					ValleLia.Application.MessageBox.Show("ファイルの読み込みに失敗しました。", base.Text);
				}
				ValleLia.Application.Temporary.EndLoadForAcademic(filepath, fileName);
			}
			this.SkipSave = false;
		}

		private void ButtonPsetSetting_ButtonClick(object sender, EventArgs e)
		{
			ExportSettingsPsetDialog exportSettingsPsetDialog = new ExportSettingsPsetDialog(this.command);
			exportSettingsPsetDialog.SetSettings(this.saveSets[this.comboBoxSetting.SelectedIndex].PsetSettings);
			string formName = "ExportSettingsPsetDialog.Size";
			ValleLia.Application.Parameters.GetWindowSize(formName, exportSettingsPsetDialog);
			if (ValleLia.Application.ModalDialog.Show(exportSettingsPsetDialog, this) == DialogResult.OK)
			{
				exportSettingsPsetDialog.GetSettings(this.saveSets[this.comboBoxSetting.SelectedIndex].PsetSettings);
			}
			string formName2 = "ExportSettingsPsetDialog.Size";
			ValleLia.Application.Parameters.SetWindowSize(formName2, exportSettingsPsetDialog);
		}

		private Label labelComment;

		private Label labelSaveSetComment;

		private Label labelInvalidPsetVerText2;

		private Label labelSlightlyRough;

		private Label labelSlightlyBeautiful;

		private Label labelBeautiful;

		private Label labelNormal;

		private Label labelMiddle;

		private Label labelBig;

		private Label labelSmall;

		private Label labelRough;

		private Label labelQantityOfData;

		private Label labelIndicationPrecision;

		private Button buttonCancel;

		private Button buttonOK;

		private CheckBox checkBoxEnableExternal;

		private CheckBox checkBoxEnableFireCompartment;

		private CheckBox checkBoxEnableSpace;

		private CheckBox checkBoxEnablePipe;

		private CheckBox checkBoxEnableDiffuser;

		private CheckBox checkBoxEnableDuct;

		private CheckBox checkBoxEnableSteel;

		private CheckBox checkBoxEnableElectric;

		private CheckBox checkBoxEnable3DGeneral;

		private CheckBox checkBoxEnableArchitecture;

		private CheckBox checkBoxEnableSleeve;

		private CheckBox checkBoxEnableMachine;

		private CheckBox checkBoxInsulationThickness;

		private RadioButton radioButtonInsulationToDiameterOutSide;

		private RadioButton radioButtonInsulationToIfcCoveringType;

		private RadioButton radioButtonStringUtf;

		private RadioButton radioButtonStringJis;

		private RadioButton radioButtonShapeBrep;

		private RadioButton radioButtonShapeSwept;

		private CheckBox checkBoxEnableCGColor;

		private TrackBar divideTrackBar;

		private GroupBox groupBoxPsetVersion;

		private GroupBox groupEnableExternal;

		private GroupBox groupElementType;

		private GroupBox groupStoreTheInsulatedShape;

		private GroupBox groupTextFormat;

		private GroupBox groupBoxSaveStraightPartShapes;

		private GroupBox groupColorSetting;

		private GroupBox groupDivisionPrecision;

		private HelpIcon helpIcon1;

		private HelpIcon helpIcon2;

		private ValueBox comboBoxPsetVersion;

		private ValueBox comboBoxSetting;

		private FlatButton buttonPsetSetting;

		private FlatButton buttonSettingCopy;

		private FlatButton buttonSettingDel;

		private FlatButton buttonSettingEdit;

		private FlatButton buttonSettingExp;

		private FlatButton buttonSettingImp;

		private FlatButton buttonSettingNew;

		private HelpIcon helpIcon3;

		private int selectIndex;

		private bool SkipSave;

		private ExportSaveSets saveSets;

		private Command command;

		private IContainer components;
	}
}
