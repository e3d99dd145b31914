/*
 * A WinForms panel for editing shading display settings: anti-aliasing, the background type (with
 * one of three background sub-panels shown in panel1), how transparency is rendered for each kind
 * of object and its values, and which named display preset is chosen for facility and architecture
 * objects. ImportSettings loads the presets and a ShadingSettings object from the local settings
 * and copies their values into the controls. ExportSettings reloads ShadingSettings, overwrites it
 * from the controls and saves it, then writes the presets and copies the two selected presets
 * under flat keys. The indicateSettings field holds the preset list that fills both combo boxes
 * and that the edit dialog opened by the Edit button works on.
 */
using System;
using System.Data;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Shading
{
	/// <summary>
	/// シェーディングの表示設定パネルです。
	/// </summary>
	public class ViewSettingPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		#region フィールド
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.GroupBox groupBox3;

		private System.Windows.Forms.CheckBox checkBoxUseExternalColor;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label alpha3Label;
		private System.Windows.Forms.Label alpha2Label;
		private System.Windows.Forms.Label alpha1Label;
		private System.Windows.Forms.CheckBox alphaSpecularCheckBox;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioButtonSkyGroundColor;
		private System.Windows.Forms.RadioButton radioButtonGradation;
		private ValleLia.Forms.Controls.HelpIcon helpIconAntiAliasing;
		private System.Windows.Forms.CheckBox checkBoxAntiAliasing;
		private System.Windows.Forms.Button buttonEdit;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxArchitecture;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxFacility;
		private System.Windows.Forms.RadioButton radioButtonImageFile;
		private ValleLia.Forms.Controls.ValueBox alpha3TextBox;
		private ValleLia.Forms.Controls.ValueBox alpha2TextBox;
		private ValleLia.Forms.Controls.ValueBox alpha1TextBox;
		private ValleLia.Forms.Controls.ValueBox alphaOfInsulationWrapTextBox;
		private ValleLia.Forms.Controls.ValueBox alphaOfResistCoverTextBox;
		private ValleLia.Forms.Controls.ValueBox alphaOfInsulationWrapComboBox;
		private ValleLia.Forms.Controls.ValueBox alphaModeComboBox;
		private ValleLia.Forms.Controls.ValueBox alphaOfResistCoverComboBox;
		private ValleLia.Forms.Controls.ValueBox alphaOfCoverTextBox;
		private ValleLia.Forms.Controls.ValueBox alphaOfCoverComboBox;

		/// <summary>
		/// 空の色グラデーションパネル
		/// </summary>
		private ViewSettingGradationPanel gradationPanel;
		/// <summary>
		/// 空と地表の色パネル
		/// </summary>
		private ViewSettingSkyGroundColorPanel skyGroundColorPanel;
		/// <summary>
		/// 背景画像パネル
		/// </summary>
		private ViewSettingBackgroundImagePanel backgroundImagePanel;
		/// <summary>
		/// 対象物の表示設定
		/// </summary>
		private ShadingIndicateSettings indicateSettings;
		#endregion

		#region 生成
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ViewSettingPanel() : base()
		{
			// The flag lets the finally block tell success from an exception; if any step in the
			// try throws, the partly built control is disposed through base.Dispose(true) before
			// the exception propagates.
			bool succeeded = false;
			try
			{
				//
				// デザイナ サポートに必要です。
				//
				InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);

				this.Text = "シェーディング";

				// The three background sub-panels are created here but added to no container; the
				// radio-button CheckedChanged handlers move the one that matches the background
				// type into panel1.
				this.indicateSettings = new ShadingIndicateSettings();
				this.skyGroundColorPanel = new ViewSettingSkyGroundColorPanel();
				this.gradationPanel = new ViewSettingGradationPanel();
				this.backgroundImagePanel = new ViewSettingBackgroundImagePanel();
				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Dispose します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、それ以外の場合は false を指定します。</param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the disposing path releases components. The null check matters because
			// InitializeComponent never assigns that field.
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					// The base cleanup is in finally, so the control is still disposed if
					// disposing components throws.
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region デザイン
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewSettingPanel));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.radioButtonImageFile = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.radioButtonSkyGroundColor = new System.Windows.Forms.RadioButton();
			this.radioButtonGradation = new System.Windows.Forms.RadioButton();
			this.checkBoxUseExternalColor = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.helpIconAntiAliasing = new ValleLia.Forms.Controls.HelpIcon();
			this.checkBoxAntiAliasing = new System.Windows.Forms.CheckBox();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.comboBoxArchitecture = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxFacility = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.alphaOfCoverTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.alpha3TextBox = new ValleLia.Forms.Controls.ValueBox();
			this.alpha2TextBox = new ValleLia.Forms.Controls.ValueBox();
			this.alpha1TextBox = new ValleLia.Forms.Controls.ValueBox();
			this.alphaOfInsulationWrapTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.alphaOfResistCoverTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.label8 = new System.Windows.Forms.Label();
			this.alphaSpecularCheckBox = new System.Windows.Forms.CheckBox();
			this.alpha3Label = new System.Windows.Forms.Label();
			this.alpha2Label = new System.Windows.Forms.Label();
			this.alpha1Label = new System.Windows.Forms.Label();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.alphaOfCoverComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.alphaOfInsulationWrapComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.alphaModeComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.alphaOfResistCoverComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.radioButtonImageFile);
			this.groupBox3.Controls.Add(this.panel1);
			this.groupBox3.Controls.Add(this.radioButtonSkyGroundColor);
			this.groupBox3.Controls.Add(this.radioButtonGradation);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// radioButtonImageFile
			// 
			resources.ApplyResources(this.radioButtonImageFile, "radioButtonImageFile");
			this.radioButtonImageFile.Name = "radioButtonImageFile";
			this.radioButtonImageFile.UseVisualStyleBackColor = true;
			this.radioButtonImageFile.CheckedChanged += new System.EventHandler(this.RadioButtonImageFile_CheckedChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// radioButtonSkyGroundColor
			// 
			resources.ApplyResources(this.radioButtonSkyGroundColor, "radioButtonSkyGroundColor");
			this.radioButtonSkyGroundColor.Name = "radioButtonSkyGroundColor";
			this.radioButtonSkyGroundColor.UseVisualStyleBackColor = true;
			this.radioButtonSkyGroundColor.CheckedChanged += new System.EventHandler(this.RadioButtonSkyGroundColor_CheckedChanged);
			// 
			// radioButtonGradation
			// 
			resources.ApplyResources(this.radioButtonGradation, "radioButtonGradation");
			this.radioButtonGradation.Name = "radioButtonGradation";
			this.radioButtonGradation.UseVisualStyleBackColor = true;
			this.radioButtonGradation.CheckedChanged += new System.EventHandler(this.RadioButtonGradation_CheckedChanged);
			// 
			// checkBoxUseExternalColor
			// 
			resources.ApplyResources(this.checkBoxUseExternalColor, "checkBoxUseExternalColor");
			this.checkBoxUseExternalColor.Name = "checkBoxUseExternalColor";
			this.checkBoxUseExternalColor.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.helpIconAntiAliasing);
			this.groupBox2.Controls.Add(this.checkBoxAntiAliasing);
			this.groupBox2.Controls.Add(this.buttonEdit);
			this.groupBox2.Controls.Add(this.comboBoxArchitecture);
			this.groupBox2.Controls.Add(this.comboBoxFacility);
			this.groupBox2.Controls.Add(this.checkBoxUseExternalColor);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// helpIconAntiAliasing
			// 
			resources.ApplyResources(this.helpIconAntiAliasing, "helpIconAntiAliasing");
			this.helpIconAntiAliasing.Name = "helpIconAntiAliasing";
			this.helpIconAntiAliasing.PageName = "ViewSettingPanel_AntiAliasing";
			// 
			// checkBoxAntiAliasing
			// 
			resources.ApplyResources(this.checkBoxAntiAliasing, "checkBoxAntiAliasing");
			this.checkBoxAntiAliasing.Checked = true;
			this.checkBoxAntiAliasing.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAntiAliasing.Name = "checkBoxAntiAliasing";
			this.checkBoxAntiAliasing.UseVisualStyleBackColor = true;
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.ButtonEdit_Click);
			// 
			// comboBoxArchitecture
			// 
			resources.ApplyResources(this.comboBoxArchitecture, "comboBoxArchitecture");
			this.comboBoxArchitecture.Name = "comboBoxArchitecture";
			this.comboBoxArchitecture.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// comboBoxFacility
			// 
			resources.ApplyResources(this.comboBoxFacility, "comboBoxFacility");
			this.comboBoxFacility.Name = "comboBoxFacility";
			this.comboBoxFacility.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.alphaOfCoverTextBox);
			this.groupBox4.Controls.Add(this.alpha3TextBox);
			this.groupBox4.Controls.Add(this.alpha2TextBox);
			this.groupBox4.Controls.Add(this.alpha1TextBox);
			this.groupBox4.Controls.Add(this.alphaOfInsulationWrapTextBox);
			this.groupBox4.Controls.Add(this.alphaOfResistCoverTextBox);
			this.groupBox4.Controls.Add(this.label8);
			this.groupBox4.Controls.Add(this.alphaSpecularCheckBox);
			this.groupBox4.Controls.Add(this.alpha3Label);
			this.groupBox4.Controls.Add(this.alpha2Label);
			this.groupBox4.Controls.Add(this.alpha1Label);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// alphaOfCoverTextBox
			// 
			resources.ApplyResources(this.alphaOfCoverTextBox, "alphaOfCoverTextBox");
			this.alphaOfCoverTextBox.Name = "alphaOfCoverTextBox";
			this.alphaOfCoverTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			// 
			// alpha3TextBox
			// 
			resources.ApplyResources(this.alpha3TextBox, "alpha3TextBox");
			this.alpha3TextBox.Name = "alpha3TextBox";
			this.alpha3TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			// 
			// alpha2TextBox
			// 
			resources.ApplyResources(this.alpha2TextBox, "alpha2TextBox");
			this.alpha2TextBox.Name = "alpha2TextBox";
			this.alpha2TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			// 
			// alpha1TextBox
			// 
			resources.ApplyResources(this.alpha1TextBox, "alpha1TextBox");
			this.alpha1TextBox.Name = "alpha1TextBox";
			this.alpha1TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			// 
			// alphaOfInsulationWrapTextBox
			// 
			resources.ApplyResources(this.alphaOfInsulationWrapTextBox, "alphaOfInsulationWrapTextBox");
			this.alphaOfInsulationWrapTextBox.Name = "alphaOfInsulationWrapTextBox";
			this.alphaOfInsulationWrapTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			// 
			// alphaOfResistCoverTextBox
			// 
			resources.ApplyResources(this.alphaOfResistCoverTextBox, "alphaOfResistCoverTextBox");
			this.alphaOfResistCoverTextBox.Name = "alphaOfResistCoverTextBox";
			this.alphaOfResistCoverTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// alphaSpecularCheckBox
			// 
			resources.ApplyResources(this.alphaSpecularCheckBox, "alphaSpecularCheckBox");
			this.alphaSpecularCheckBox.Name = "alphaSpecularCheckBox";
			this.alphaSpecularCheckBox.UseVisualStyleBackColor = true;
			// 
			// alpha3Label
			// 
			resources.ApplyResources(this.alpha3Label, "alpha3Label");
			this.alpha3Label.Name = "alpha3Label";
			this.alpha3Label.Paint += new System.Windows.Forms.PaintEventHandler(this.AlphaLabel_Paint);
			// 
			// alpha2Label
			// 
			resources.ApplyResources(this.alpha2Label, "alpha2Label");
			this.alpha2Label.Name = "alpha2Label";
			this.alpha2Label.Paint += new System.Windows.Forms.PaintEventHandler(this.AlphaLabel_Paint);
			// 
			// alpha1Label
			// 
			resources.ApplyResources(this.alpha1Label, "alpha1Label");
			this.alpha1Label.Name = "alpha1Label";
			this.alpha1Label.Paint += new System.Windows.Forms.PaintEventHandler(this.AlphaLabel_Paint);
			// 
			// groupBox5
			// 
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.alphaOfCoverComboBox);
			this.groupBox5.Controls.Add(this.alphaOfInsulationWrapComboBox);
			this.groupBox5.Controls.Add(this.alphaModeComboBox);
			this.groupBox5.Controls.Add(this.alphaOfResistCoverComboBox);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// alphaOfCoverComboBox
			// 
			resources.ApplyResources(this.alphaOfCoverComboBox, "alphaOfCoverComboBox");
			this.alphaOfCoverComboBox.Items.AddRange(new object[] {
									resources.GetString("alphaOfCoverComboBox.Items"),
									resources.GetString("alphaOfCoverComboBox.Items1"),
									resources.GetString("alphaOfCoverComboBox.Items2")});
			this.alphaOfCoverComboBox.Name = "alphaOfCoverComboBox";
			this.alphaOfCoverComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// alphaOfInsulationWrapComboBox
			// 
			resources.ApplyResources(this.alphaOfInsulationWrapComboBox, "alphaOfInsulationWrapComboBox");
			this.alphaOfInsulationWrapComboBox.Items.AddRange(new object[] {
									resources.GetString("alphaOfInsulationWrapComboBox.Items"),
									resources.GetString("alphaOfInsulationWrapComboBox.Items1"),
									resources.GetString("alphaOfInsulationWrapComboBox.Items2")});
			this.alphaOfInsulationWrapComboBox.Name = "alphaOfInsulationWrapComboBox";
			this.alphaOfInsulationWrapComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// alphaModeComboBox
			// 
			resources.ApplyResources(this.alphaModeComboBox, "alphaModeComboBox");
			this.alphaModeComboBox.Items.AddRange(new object[] {
									resources.GetString("alphaModeComboBox.Items"),
									resources.GetString("alphaModeComboBox.Items1"),
									resources.GetString("alphaModeComboBox.Items2")});
			this.alphaModeComboBox.Name = "alphaModeComboBox";
			this.alphaModeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// alphaOfResistCoverComboBox
			// 
			resources.ApplyResources(this.alphaOfResistCoverComboBox, "alphaOfResistCoverComboBox");
			this.alphaOfResistCoverComboBox.Items.AddRange(new object[] {
									resources.GetString("alphaOfResistCoverComboBox.Items"),
									resources.GetString("alphaOfResistCoverComboBox.Items1"),
									resources.GetString("alphaOfResistCoverComboBox.Items2")});
			this.alphaOfResistCoverComboBox.Name = "alphaOfResistCoverComboBox";
			this.alphaOfResistCoverComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// ViewSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox3);
			this.Name = "ViewSettingPanel";
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// レンダーモード
		/// </summary>
		public ShadingSettings.AlphaModes AlphaMode
		{
			// The combo index maps to a mode: 1 gives Faces, 2 gives Lines, and any other index,
			// including -1 when nothing is selected, falls back to Tones.
			get
			{
				ShadingSettings.AlphaModes m = ShadingSettings.AlphaModes.Tones;
				switch (this.alphaModeComboBox.SelectedIndex)
				{
					case 1:
						m = ShadingSettings.AlphaModes.Faces;
						break;
					case 2:
						m = ShadingSettings.AlphaModes.Lines;
						break;
				}
				return m;
			}
			set
			{
				// This is the reverse of the getter's mapping; an enum value outside the three
				// cases leaves the current selection unchanged.
				switch (value)
				{
					case ShadingSettings.AlphaModes.Tones:
						this.alphaModeComboBox.SelectedIndex = 0;
						break;
					case ShadingSettings.AlphaModes.Faces:
						this.alphaModeComboBox.SelectedIndex = 1;
						break;
					case ShadingSettings.AlphaModes.Lines:
						this.alphaModeComboBox.SelectedIndex = 2;
						break;
				}
			}
		}

		/// <summary>
		/// レンダーモード(DoNothing以外時の断熱材抵抗層)
		/// </summary>
		public ShadingSettings.AlphaModes AlphaOfResistCoverMode
		{
			// Uses the same index-to-mode mapping as AlphaMode, read from the resist-cover combo
			// box; with no selection the result is Tones.
			get
			{
				ShadingSettings.AlphaModes m = ShadingSettings.AlphaModes.Tones;
				switch (this.alphaOfResistCoverComboBox.SelectedIndex)
				{
					case 1:
						m = ShadingSettings.AlphaModes.Faces;
						break;
					case 2:
						m = ShadingSettings.AlphaModes.Lines;
						break;
				}
				return m;
			}
			// Same reverse mapping as the AlphaMode setter; other values leave the selection as it
			// is.
			set
			{
				switch (value)
				{
					case ShadingSettings.AlphaModes.Tones:
						this.alphaOfResistCoverComboBox.SelectedIndex = 0;
						break;
					case ShadingSettings.AlphaModes.Faces:
						this.alphaOfResistCoverComboBox.SelectedIndex = 1;
						break;
					case ShadingSettings.AlphaModes.Lines:
						this.alphaOfResistCoverComboBox.SelectedIndex = 2;
						break;
				}
			}
		}

		/// <summary>
		/// レンダーモード(DoNothing以外時の断熱材付属部材)
		/// </summary>
		public ShadingSettings.AlphaModes AlphaOfInsulationWrapMode
		{
			// Same index-to-mode mapping as AlphaMode, for the insulation-wrap combo box.
			get
			{
				ShadingSettings.AlphaModes m = ShadingSettings.AlphaModes.Tones;
				switch (this.alphaOfInsulationWrapComboBox.SelectedIndex)
				{
					case 1:
						m = ShadingSettings.AlphaModes.Faces;
						break;
					case 2:
						m = ShadingSettings.AlphaModes.Lines;
						break;
				}
				return m;
			}
			set
			{
				switch (value)
				{
					case ShadingSettings.AlphaModes.Tones:
						this.alphaOfInsulationWrapComboBox.SelectedIndex = 0;
						break;
					case ShadingSettings.AlphaModes.Faces:
						this.alphaOfInsulationWrapComboBox.SelectedIndex = 1;
						break;
					case ShadingSettings.AlphaModes.Lines:
						this.alphaOfInsulationWrapComboBox.SelectedIndex = 2;
						break;
				}
			}
		}

		/// <summary>
		/// レンダーモード(DoNothing以外時の仕上、内装、外装等)
		/// </summary>
		public ShadingSettings.AlphaModes AlphaOfCoverMode
		{
			// Same index-to-mode mapping as AlphaMode, for the cover combo box.
			get
			{
				ShadingSettings.AlphaModes m = ShadingSettings.AlphaModes.Tones;
				switch (this.alphaOfCoverComboBox.SelectedIndex)
				{
					case 1:
						m = ShadingSettings.AlphaModes.Faces;
						break;
					case 2:
						m = ShadingSettings.AlphaModes.Lines;
						break;
				}
				return m;
			}
			set
			{
				switch (value)
				{
					case ShadingSettings.AlphaModes.Tones:
						this.alphaOfCoverComboBox.SelectedIndex = 0;
						break;
					case ShadingSettings.AlphaModes.Faces:
						this.alphaOfCoverComboBox.SelectedIndex = 1;
						break;
					case ShadingSettings.AlphaModes.Lines:
						this.alphaOfCoverComboBox.SelectedIndex = 2;
						break;
				}
			}
		}
		/// <summary>
		/// アンチエイリアスをつける
		/// </summary>
		public bool AntiAliasing
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.checkBoxAntiAliasing.Checked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.checkBoxAntiAliasing.Checked = value;
			}
		}

		/// <summary>
		/// 背景の種類
		/// </summary>
		public ShadingBackgroundTypes BackgroundType
		{
			// Sky/ground is tested first and image file second; when neither is checked, including
			// when no button is checked at all, the result is Gradation.
			get
			{
				ShadingBackgroundTypes result;
				if (this.radioButtonSkyGroundColor.Checked)
				{
					result = ShadingBackgroundTypes.SkyGroundColor;
				}
				else if (this.radioButtonImageFile.Checked)
				{
					result = ShadingBackgroundTypes.ImageFile;
				}
				else
				{
					result = ShadingBackgroundTypes.Gradation;
				}
				return result;
			}
			set
			{
				// Setting Checked on each button raises its CheckedChanged handler, which adds or
				// removes a sub-panel in panel1, so drawing of the group is suspended across all
				// three changes and resumed once at the end. The matching button is checked before
				// the others are cleared, so a handler that reads BackgroundType during the change
				// already sees the new type.
				Application.Windows.SuspendDrawing(this.groupBox3);
				if (value == ShadingBackgroundTypes.SkyGroundColor)
				{
					this.radioButtonSkyGroundColor.Checked = true;
					this.radioButtonGradation.Checked = false;
					this.radioButtonImageFile.Checked = false;
				}
				else if (value == ShadingBackgroundTypes.ImageFile)
				{
					this.radioButtonImageFile.Checked = true;
					this.radioButtonGradation.Checked = false;
					this.radioButtonSkyGroundColor.Checked = false;
				}
				else
				{
					this.radioButtonGradation.Checked = true;
					this.radioButtonSkyGroundColor.Checked = false;
					this.radioButtonImageFile.Checked = false;
				}
				Application.Windows.ResumeDrawing(this.groupBox3, true);
			}
		}

		/// <summary>
		/// 現在の外部対象物の表示設定
		/// </summary>
		public string IndicateCurrentOtherName
		{
			// With no selection the getter returns an empty string rather than null;
			// ExportIndicateSetting and other callers treat that empty string as "no preset".
			get
			{
				string result;
				if (this.comboBoxFacility.SelectedIndex < 0)
				{
					result = "";
				}
				else
				{
					result = (string) this.comboBoxFacility.Items[this.comboBoxFacility.SelectedIndex];
				}
				return result;
			}
			// A null or empty name, or a name not in the list, leaves the current selection
			// unchanged and does not clear it.
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					int index = this.comboBoxFacility.Items.IndexOf(value);
					if (index >= 0)
					{
						this.comboBoxFacility.SelectedIndex = index;
					}
				}
			}
		}

		/// <summary>
		/// 現在の建築対象物の表示設定
		/// </summary>
		public string IndicateCurrentArchitectureName
		{
			get
			{
				string result;
				if (this.comboBoxArchitecture.SelectedIndex < 0)
				{
					result = "";
				}
				else
				{
					result = (string) this.comboBoxArchitecture.Items[this.comboBoxArchitecture.SelectedIndex];
				}
				return result;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					int index = this.comboBoxArchitecture.Items.IndexOf(value);
					if (index >= 0)
					{
						this.comboBoxArchitecture.SelectedIndex = index;
					}
				}
			}
		}

		#endregion

		#region イベント

		/// <summary>
		/// 表示名設定の更新
		/// </summary>
		private void UpdateOtherNames()
		{
			// The current name is read before Clear removes the selection. After the list is
			// refilled, IndexOf restores it, or returns -1 when the name is gone: with "A"
			// selected and new names "B","C", SelectedIndex becomes -1 and
			// IndicateCurrentOtherName then returns "".
			string text = this.IndicateCurrentOtherName;
			this.comboBoxFacility.Items.Clear();

			ShadingIndicateSettings is2 = this.indicateSettings;
			this.comboBoxFacility.Items.AddRange(is2.Names);

			this.comboBoxFacility.SelectedIndex = this.comboBoxFacility.Items.IndexOf(text);
		}

		/// <summary>
		/// 表示名設定の更新
		/// </summary>
		private void UpdateArchitectureNames()
		{
			// Same rebuild for the architecture list: the old name is kept only if it still exists
			// among the preset names.
			string text = this.IndicateCurrentArchitectureName;
			this.comboBoxArchitecture.Items.Clear();

			ShadingIndicateSettings is2 = this.indicateSettings;
			this.comboBoxArchitecture.Items.AddRange(is2.Names);

			this.comboBoxArchitecture.SelectedIndex = this.comboBoxArchitecture.Items.IndexOf(text);
		}

		/// <summary>
		/// 表示設定のエクスポート
		/// </summary>
		private void ExportIndicateSetting(LocalSettingsData data, string name, string key)
		{
			// Nothing is written when the name is empty or no preset has that name. Most keys are
			// "Shading." + key + field, so key "Other" gives "Shading.OtherAmbient". The edge flag
			// uses "Shading.Create" + key + "EdgeLine", and StripedBrightness is stored under
			// "LineBrightness".
			if (!string.IsNullOrEmpty(name) && this.indicateSettings.Contains(name))
			{
				ShadingIndicateSetting is2 = this.indicateSettings[name];

				bool lineLight = is2.LineLight;
				data.LocalSettings.set_Boolean("Shading." + key + "LineLight", lineLight);

				short ambient = is2.Ambient;
				data.LocalSettings.set_Int16("Shading." + key + "Ambient", ambient);

				short diffuse = is2.Diffuse;
				data.LocalSettings.set_Int16("Shading." + key + "Diffuse", diffuse);

				short specular = is2.Specular;
				data.LocalSettings.set_Int16("Shading." + key + "Specular", specular);

				short specularSharpness = is2.SpecularSharpness;
				data.LocalSettings.set_Int16("Shading." + key + "SpecularSharpness", specularSharpness);

				short edgeLineBrightness = is2.EdgeLineBrightness;
				data.LocalSettings.set_Int16("Shading." + key + "EdgeLineBrightness", edgeLineBrightness);

				short stripedBrightness = is2.StripedBrightness;
				data.LocalSettings.set_Int16("Shading." + key + "LineBrightness", stripedBrightness);

				bool showEdge = is2.ShowEdge;
				data.LocalSettings.set_Boolean("Shading.Create" + key + "EdgeLine", showEdge);

				// The stored flag is the inverse of ShowEdgeByBlack: ShowEdgeByBlack true gives
				// byte 0, which is saved as false.
				byte useEdgeLineBrightness = is2.ShowEdgeByBlack ? (byte)0 : (byte)1;
				data.LocalSettings.set_Boolean("Shading." + key + "UseEdgeLineBrightness", useEdgeLineBrightness != 0);
			}
		}

		/// <summary>
		/// 設定インポート
		/// </summary>
		/// <param name="data"></param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			// The presets are loaded and both combo lists rebuilt before ShadingSettings is read,
			// so the later GetName lookups select among the new items.
			this.indicateSettings.Load(data.LocalSettings);

			this.UpdateOtherNames();
			this.UpdateArchitectureNames();

			ShadingSettings shadingSettings = new ShadingSettings();
			shadingSettings.Load(data.LocalSettings);

			this.AntiAliasing = shadingSettings.AntiAliasing;
			this.BackgroundType = shadingSettings.BackgroundType;
			this.gradationPanel.Color = shadingSettings.GradationColor;
			this.gradationPanel.Shade = shadingSettings.GradationShade;
			this.gradationPanel.Type = shadingSettings.GradationType;
			this.skyGroundColorPanel.SkyRightAbove = shadingSettings.SkyTopColor;
			this.skyGroundColorPanel.Sky = shadingSettings.SkyButtomColor;
			this.skyGroundColorPanel.Ground = shadingSettings.EarthFarColor;
			this.skyGroundColorPanel.GroundRightUnder = shadingSettings.EarthNearColor;
			this.backgroundImagePanel.ImageFullPath = shadingSettings.ImageFileName;
			this.AlphaMode = shadingSettings.AlphaMode;
			this.AlphaOfResistCoverMode = shadingSettings.AlphaOfResistCoverMode;
			this.AlphaOfInsulationWrapMode = shadingSettings.AlphaOfInsulationWrapMode;
			this.AlphaOfCoverMode = shadingSettings.AlphaOfCoverMode;
			// The check box shows the inverse of UseExternalColor: a stored true leaves it
			// unchecked.
			checkBoxUseExternalColor.Checked = shadingSettings.UseExternalColor ? false : true;
			alpha1TextBox.ValueInteger = shadingSettings.Alpha1;
			alpha2TextBox.ValueInteger = shadingSettings.Alpha2;
			alpha3TextBox.ValueInteger = shadingSettings.Alpha3;
			alphaOfResistCoverTextBox.ValueInteger = shadingSettings.AlphaOfResistCover;
			alphaOfInsulationWrapTextBox.ValueInteger = shadingSettings.AlphaOfInsulationWrap;
			alphaOfCoverTextBox.ValueInteger = shadingSettings.AlphaOfCover;
			alphaSpecularCheckBox.Checked = shadingSettings.AlphaSpecular;

			// The name GetName returns for the Other material type chooses the facility item; an
			// empty name, or one that is not in the list (IndexOf gives -1), leaves no selection.
			string name = this.indicateSettings.GetName(shadingSettings, ShadingMaterialTypes.Other);
			if (!string.IsNullOrEmpty(name))
			{
				comboBoxFacility.SelectedIndex = comboBoxFacility.Items.IndexOf(name);
			}
			else
			{
				comboBoxFacility.SelectedIndex = -1;
			}

			// Same selection rule for the architecture combo box, using the Architecture material
			// type.
			string name2 = this.indicateSettings.GetName(shadingSettings, ShadingMaterialTypes.Architecture);
			if (!string.IsNullOrEmpty(name2))
			{
				comboBoxArchitecture.SelectedIndex = comboBoxArchitecture.Items.IndexOf(name2);
			}
			else
			{
				comboBoxArchitecture.SelectedIndex = -1;
			}
		}

		/// <summary>
		/// 設定エクスポート: the values of the controls go into the local settings, with the
		/// chosen presets of facility and architecture.
		/// </summary>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// The stored settings are loaded first, so any field not assigned below keeps its
			// loaded value when Save writes the object back.
			ShadingSettings shadingSettings = new ShadingSettings();
			shadingSettings.Load(data.LocalSettings);

			shadingSettings.AntiAliasing = this.AntiAliasing;
			shadingSettings.BackgroundType = this.BackgroundType;
			shadingSettings.GradationColor = this.gradationPanel.Color;
			shadingSettings.GradationShade = this.gradationPanel.Shade;
			shadingSettings.GradationType = this.gradationPanel.Type;
			shadingSettings.SkyTopColor = this.skyGroundColorPanel.SkyRightAbove;
			shadingSettings.SkyButtomColor = this.skyGroundColorPanel.Sky;
			shadingSettings.EarthFarColor = this.skyGroundColorPanel.Ground;
			shadingSettings.EarthNearColor = this.skyGroundColorPanel.GroundRightUnder;
			shadingSettings.ImageFileName = this.backgroundImagePanel.ImageFullPath;
			shadingSettings.AlphaMode = this.AlphaMode;
			shadingSettings.AlphaOfResistCoverMode = this.AlphaOfResistCoverMode;
			shadingSettings.AlphaOfInsulationWrapMode = this.AlphaOfInsulationWrapMode;
			shadingSettings.AlphaOfCoverMode = this.AlphaOfCoverMode;
			// The check box is the opposite of UseExternalColor, as in ImportSettings.
			shadingSettings.UseExternalColor = !checkBoxUseExternalColor.Checked;
			// The alpha fields are short, so each integer read from a value box is narrowed with a
			// cast before it is stored.
			shadingSettings.Alpha1 = (short)alpha1TextBox.ValueInteger;
			shadingSettings.Alpha2 = (short)alpha2TextBox.ValueInteger;
			shadingSettings.Alpha3 = (short)alpha3TextBox.ValueInteger;
			shadingSettings.AlphaOfResistCover = (short)alphaOfResistCoverTextBox.ValueInteger;
			shadingSettings.AlphaOfInsulationWrap = (short)alphaOfInsulationWrapTextBox.ValueInteger;
			shadingSettings.AlphaOfCover = (short)alphaOfCoverTextBox.ValueInteger;
			shadingSettings.AlphaSpecular = alphaSpecularCheckBox.Checked;
			shadingSettings.Save(data.LocalSettings);

			// The preset list is saved first; then each selected preset's values are copied under
			// its flat keys. A selection left empty writes nothing for that key.
			this.indicateSettings.Save(data.LocalSettings);
			this.ExportIndicateSetting(data, this.IndicateCurrentOtherName, "Other");
			this.ExportIndicateSetting(data, this.IndicateCurrentArchitectureName, "Architecture");
		}

		/// <summary>
		/// 再描画が必要な時に呼ばれる
		/// </summary>
		/// <param name="dialog">パネルが表示されるダイアログ</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		/// <summary>
		/// パネルのアクションメッセージを受けとった時
		/// </summary>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		/// <summary>
		/// Enterキー押下によりフォーカスを移動するコントロールを追加する
		/// </summary>
		/// <param name="list">Enter キー押下によりフォーカスを移動する入力欄が登録されている配列</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// All six alpha value boxes are registered in group 1 for moving focus with the Enter
			// key.
			list.Add(this.alpha1TextBox, 1);
			list.Add(this.alpha2TextBox, 1);
			list.Add(this.alpha3TextBox, 1);
			list.Add(this.alphaOfInsulationWrapTextBox, 1);
			list.Add(this.alphaOfResistCoverTextBox, 1);
			list.Add(this.alphaOfCoverTextBox, 1);
		}

		/// <summary>
		/// ButtonEdit_Click
		/// </summary>
		private void ButtonEdit_Click(object sender, System.EventArgs e)
		{
			// Both selected names go into InUseNames, with no duplicate when the two combo boxes
			// pick the same preset; the facility name is added even when it is an empty string.
			// After the modal dialog returns, both lists are rebuilt from indicateSettings, and
			// each selection survives only if its name still exists.
			ViewSettingIndicationEditDialog dialog = new ViewSettingIndicationEditDialog();
			dialog.IndicateSettings = this.indicateSettings;

			dialog.InUseNames.Add(this.IndicateCurrentOtherName);
			if (!dialog.InUseNames.Contains(this.IndicateCurrentArchitectureName))
			{
				dialog.InUseNames.Add(this.IndicateCurrentArchitectureName);
			}

			dialog.InitDialog();
			dialog.CurrentName = this.IndicateCurrentOtherName;
			Application.ModalDialog.Show(dialog);

			this.UpdateOtherNames();
			this.UpdateArchitectureNames();
		}

		/// <summary>
		/// 背景の種類変更時
		/// </summary>
		private void RadioButtonGradation_CheckedChanged(object sender, System.EventArgs e)
		{
			// The handler runs both for the button being checked and for the one being unchecked.
			// It asks BackgroundType for the current choice and adds or removes only its own
			// sub-panel. Switching from gradation to image file, the image handler adds
			// backgroundImagePanel and this one removes gradationPanel, so panel1 ends up holding
			// one sub-panel.
			if (this.BackgroundType == ShadingBackgroundTypes.Gradation)
			{
				this.panel1.Controls.Add(this.gradationPanel);
			}
			else
			{
				this.panel1.Controls.Remove(this.gradationPanel);
			}
		}

		/// <summary>
		/// 背景の種類変更時
		/// </summary>
		private void RadioButtonSkyGroundColor_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same add-or-remove rule as the gradation handler, applied to the sky/ground colour
			// sub-panel.
			if (this.BackgroundType == ShadingBackgroundTypes.SkyGroundColor)
			{
				this.panel1.Controls.Add(this.skyGroundColorPanel);
			}
			else
			{
				this.panel1.Controls.Remove(this.skyGroundColorPanel);
			}
		}

		/// <summary>
		/// 背景の種類変更時
		/// </summary>
		private void RadioButtonImageFile_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same add-or-remove rule as the gradation handler, applied to the background image
			// sub-panel.
			if (this.BackgroundType == ShadingBackgroundTypes.ImageFile)
			{
				this.panel1.Controls.Add(this.backgroundImagePanel);
			}
			else
			{
				this.panel1.Controls.Remove(this.backgroundImagePanel);
			}
		}

		/// <summary>
		/// 透明度ラベルの描画
		/// </summary>
		private void AlphaLabel_Paint(object sender, PaintEventArgs e)
		{
			// One handler paints all three labels, and the label name chooses the sweep:
			// alpha1Label 270, alpha2Label 180, alpha3Label 90 degrees. FillPie starts at -90, the
			// top of the circle, and sweeps clockwise, giving a three-quarter, half or quarter
			// green pie.
			Label label = sender as Label;
			if (label != null)
			{
				float startAngle = 270f;
				if (label.Name == "alpha2Label")
				{
					startAngle = 180f;
				}
				else if (label.Name == "alpha3Label")
				{
					startAngle = 90f;
				}

				// The 13-pixel circle is scaled to device DPI and centred with integer division:
				// for a 40x20 label and a 13-pixel circle, X = 27/2 = 13 and Y = 7/2 = 3.
				Rectangle bounds = default(Rectangle);
				bounds.Width = Application.DpiHelper.ToDevice(13);
				bounds.Height = Application.DpiHelper.ToDevice(13);
				bounds.X = (label.Width - bounds.Width) / 2;
				bounds.Y = (label.Height - bounds.Height) / 2;

				Brush brush = new SolidBrush(Color.Green);
				e.Graphics.FillPie(brush, bounds, -90, startAngle);
				brush.Dispose();

				// The circle's outline is drawn in the label's ForeColor over the pie, so the
				// unfilled part of the circle stays visible.
				Pen pen = new Pen(label.ForeColor);
				e.Graphics.DrawEllipse(pen, bounds);
				pen.Dispose();
			}
		}

		#endregion
	}
}
