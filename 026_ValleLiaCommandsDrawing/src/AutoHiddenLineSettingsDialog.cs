/*
 * A settings dialog for automatic hidden-line processing that edits an AutoHiddenLineSettings
 * object. SetSettings copies a settings object into check boxes, two pattern combos, gap value
 * boxes and radio buttons, and GetSettings builds a new settings object from the same controls.
 * SetEnabledOfControls works out which controls are usable from a few check boxes and the purpose
 * radio button, and the CheckedChanged handlers re-run it. The pattern-2 target list lives in a
 * field and is edited through a separate target dialog. EnabledReflect shows a reflect button; its
 * handler records the chosen reflect options in application parameters and public fields, then
 * closes this dialog with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// AutoHiddenLineSettingsDialog  の概要の説明です。
	/// </summary>
	public class AutoHiddenLineSettingsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label afterLabel;
		private System.Windows.Forms.CheckBox crossLineCheckBox;
		private System.Windows.Forms.CheckBox routeCenterLineCheckBox;
		private System.Windows.Forms.CheckBox externalCheckBox;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.CheckBox afterArchitectureCheckBox;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.PatternComboBox hidePatternComboBox;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.CheckBox architectureCheckBox;
		private System.Windows.Forms.CheckBox afterTwoDCheckBox;
		private System.Windows.Forms.CheckBox afterThreeDCheckBox;
		private System.Windows.Forms.CheckBox doubleGapCheckBox;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox afterSteelCheckBox;
		private System.Windows.Forms.CheckBox twoDCheckBox;
		private System.Windows.Forms.CheckBox threeDCheckBox;
		private System.Windows.Forms.CheckBox steelCheckBox;
		private System.Windows.Forms.CheckBox electricCheckBox;
		private System.Windows.Forms.CheckBox machineCheckBox;
		private System.Windows.Forms.CheckBox pipeCheckBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox ductCheckBox;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton dirHRadioButton;
		private System.Windows.Forms.RadioButton dirVRadioButton;
		private System.Windows.Forms.CheckBox routeDirectionCheckBox;
		private System.Windows.Forms.CheckBox purposeCheckBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Panel purposePanel;
		private System.Windows.Forms.RadioButton purposeRadioButton;
		private System.Windows.Forms.RadioButton heightRadioButton;
		private System.Windows.Forms.Button targetButton;
		private ValleLia.Forms.Controls.PatternComboBox hidePattern2ComboBox;
		private System.Windows.Forms.CheckBox enabledHidePattern2CheckBox;
		private System.Windows.Forms.Button reflectButton;
		private ValleLia.Forms.Controls.ValueBox doubleGapValueBox;
		private ValleLia.Forms.Controls.ValueBox singleGapValueBox;
		/// <summary>
		///  必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Entity types that hide pattern 2 applies to. No control holds this list: SetSettings
		/// fills it, TargetButton_Click replaces it only when the target dialog returns OK, and
		/// GetSettings reads it. It is null when the incoming settings carried no list.
		/// </summary>
		StringCollection targetEntityTypesOfHidePenPattern2;

		/// <summary>
		/// These five fields are written only in ReflectButton_Click, after the reflect dialog
		/// returns OK. Reflect marks that this dialog was closed through that path; the other four
		/// copy the reflect dialog's choices.
		/// </summary>
		public bool Reflect;
		public bool ReflectTarget;
		public bool ReflectPattern;
		public bool ReflectGap;
		public bool ReflectPriority;

		public AutoHiddenLineSettingsDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Each pattern combo gets its own PatternsEx built from Application.Patterns;
			// InitializeComponent must already have created the combos.
			this.hidePatternComboBox.Patterns = new PatternsEx(Application.Patterns);
			this.hidePattern2ComboBox.Patterns = new PatternsEx(Application.Patterns);

			// Sets the starting enabled state from the designer defaults. purposeRadioButton
			// starts checked, so the architecture and cross-line boxes start disabled until the
			// mode changes.
			this.SetEnabledOfControls();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AutoHiddenLineSettingsDialog));
			this.label4 = new System.Windows.Forms.Label();
			this.afterLabel = new System.Windows.Forms.Label();
			this.crossLineCheckBox = new System.Windows.Forms.CheckBox();
			this.routeCenterLineCheckBox = new System.Windows.Forms.CheckBox();
			this.externalCheckBox = new System.Windows.Forms.CheckBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.afterArchitectureCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.targetButton = new System.Windows.Forms.Button();
			this.hidePattern2ComboBox = new ValleLia.Forms.Controls.PatternComboBox();
			this.hidePatternComboBox = new ValleLia.Forms.Controls.PatternComboBox();
			this.enabledHidePattern2CheckBox = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.architectureCheckBox = new System.Windows.Forms.CheckBox();
			this.afterTwoDCheckBox = new System.Windows.Forms.CheckBox();
			this.afterThreeDCheckBox = new System.Windows.Forms.CheckBox();
			this.doubleGapCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.doubleGapValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.singleGapValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.afterSteelCheckBox = new System.Windows.Forms.CheckBox();
			this.twoDCheckBox = new System.Windows.Forms.CheckBox();
			this.threeDCheckBox = new System.Windows.Forms.CheckBox();
			this.steelCheckBox = new System.Windows.Forms.CheckBox();
			this.electricCheckBox = new System.Windows.Forms.CheckBox();
			this.machineCheckBox = new System.Windows.Forms.CheckBox();
			this.pipeCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.ductCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.purposePanel = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.dirHRadioButton = new System.Windows.Forms.RadioButton();
			this.dirVRadioButton = new System.Windows.Forms.RadioButton();
			this.routeDirectionCheckBox = new System.Windows.Forms.CheckBox();
			this.purposeCheckBox = new System.Windows.Forms.CheckBox();
			this.purposeRadioButton = new System.Windows.Forms.RadioButton();
			this.heightRadioButton = new System.Windows.Forms.RadioButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.reflectButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.purposePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// afterLabel
			// 
			resources.ApplyResources(this.afterLabel, "afterLabel");
			this.afterLabel.Name = "afterLabel";
			// 
			// crossLineCheckBox
			// 
			resources.ApplyResources(this.crossLineCheckBox, "crossLineCheckBox");
			this.crossLineCheckBox.Name = "crossLineCheckBox";
			this.crossLineCheckBox.UseVisualStyleBackColor = true;
			// 
			// routeCenterLineCheckBox
			// 
			resources.ApplyResources(this.routeCenterLineCheckBox, "routeCenterLineCheckBox");
			this.routeCenterLineCheckBox.Name = "routeCenterLineCheckBox";
			this.routeCenterLineCheckBox.UseVisualStyleBackColor = true;
			// 
			// externalCheckBox
			// 
			resources.ApplyResources(this.externalCheckBox, "externalCheckBox");
			this.externalCheckBox.Name = "externalCheckBox";
			this.externalCheckBox.UseVisualStyleBackColor = true;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// afterArchitectureCheckBox
			// 
			resources.ApplyResources(this.afterArchitectureCheckBox, "afterArchitectureCheckBox");
			this.afterArchitectureCheckBox.Name = "afterArchitectureCheckBox";
			this.afterArchitectureCheckBox.UseVisualStyleBackColor = true;
			this.afterArchitectureCheckBox.CheckedChanged += new System.EventHandler(this.AfterArchitectureCheckBox_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.targetButton);
			this.groupBox2.Controls.Add(this.hidePattern2ComboBox);
			this.groupBox2.Controls.Add(this.hidePatternComboBox);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.enabledHidePattern2CheckBox);
			this.groupBox2.Controls.Add(this.crossLineCheckBox);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// targetButton
			// 
			resources.ApplyResources(this.targetButton, "targetButton");
			this.targetButton.Name = "targetButton";
			this.targetButton.UseVisualStyleBackColor = true;
			this.targetButton.Click += new System.EventHandler(this.TargetButton_Click);
			// 
			// hidePattern2ComboBox
			// 
			resources.ApplyResources(this.hidePattern2ComboBox, "hidePattern2ComboBox");
			this.hidePattern2ComboBox.Name = "hidePattern2ComboBox";
			// 
			// hidePatternComboBox
			// 
			resources.ApplyResources(this.hidePatternComboBox, "hidePatternComboBox");
			this.hidePatternComboBox.Name = "hidePatternComboBox";
			// 
			// enabledHidePattern2CheckBox
			// 
			resources.ApplyResources(this.enabledHidePattern2CheckBox, "enabledHidePattern2CheckBox");
			this.enabledHidePattern2CheckBox.Name = "enabledHidePattern2CheckBox";
			this.enabledHidePattern2CheckBox.UseVisualStyleBackColor = true;
			this.enabledHidePattern2CheckBox.CheckedChanged += new System.EventHandler(this.EnabledHidePattern2CheckBox_CheckedChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// architectureCheckBox
			// 
			resources.ApplyResources(this.architectureCheckBox, "architectureCheckBox");
			this.architectureCheckBox.Name = "architectureCheckBox";
			this.architectureCheckBox.UseVisualStyleBackColor = true;
			this.architectureCheckBox.CheckedChanged += new System.EventHandler(this.ArchitectureCheckBox_CheckedChanged);
			// 
			// afterTwoDCheckBox
			// 
			resources.ApplyResources(this.afterTwoDCheckBox, "afterTwoDCheckBox");
			this.afterTwoDCheckBox.Name = "afterTwoDCheckBox";
			this.afterTwoDCheckBox.UseVisualStyleBackColor = true;
			// 
			// afterThreeDCheckBox
			// 
			resources.ApplyResources(this.afterThreeDCheckBox, "afterThreeDCheckBox");
			this.afterThreeDCheckBox.Name = "afterThreeDCheckBox";
			this.afterThreeDCheckBox.UseVisualStyleBackColor = true;
			// 
			// doubleGapCheckBox
			// 
			resources.ApplyResources(this.doubleGapCheckBox, "doubleGapCheckBox");
			this.doubleGapCheckBox.Name = "doubleGapCheckBox";
			this.doubleGapCheckBox.UseVisualStyleBackColor = true;
			this.doubleGapCheckBox.CheckedChanged += new System.EventHandler(this.DoubleGapCheckBox_CheckedChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.doubleGapValueBox);
			this.groupBox3.Controls.Add(this.singleGapValueBox);
			this.groupBox3.Controls.Add(this.doubleGapCheckBox);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// doubleGapValueBox
			// 
			resources.ApplyResources(this.doubleGapValueBox, "doubleGapValueBox");
			this.doubleGapValueBox.Name = "doubleGapValueBox";
			this.doubleGapValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// singleGapValueBox
			// 
			resources.ApplyResources(this.singleGapValueBox, "singleGapValueBox");
			this.singleGapValueBox.Name = "singleGapValueBox";
			this.singleGapValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// afterSteelCheckBox
			// 
			resources.ApplyResources(this.afterSteelCheckBox, "afterSteelCheckBox");
			this.afterSteelCheckBox.Name = "afterSteelCheckBox";
			this.afterSteelCheckBox.UseVisualStyleBackColor = true;
			// 
			// twoDCheckBox
			// 
			resources.ApplyResources(this.twoDCheckBox, "twoDCheckBox");
			this.twoDCheckBox.Name = "twoDCheckBox";
			this.twoDCheckBox.UseVisualStyleBackColor = true;
			// 
			// threeDCheckBox
			// 
			resources.ApplyResources(this.threeDCheckBox, "threeDCheckBox");
			this.threeDCheckBox.Name = "threeDCheckBox";
			this.threeDCheckBox.UseVisualStyleBackColor = true;
			// 
			// steelCheckBox
			// 
			resources.ApplyResources(this.steelCheckBox, "steelCheckBox");
			this.steelCheckBox.Name = "steelCheckBox";
			this.steelCheckBox.UseVisualStyleBackColor = true;
			// 
			// electricCheckBox
			// 
			resources.ApplyResources(this.electricCheckBox, "electricCheckBox");
			this.electricCheckBox.Name = "electricCheckBox";
			this.electricCheckBox.UseVisualStyleBackColor = true;
			// 
			// machineCheckBox
			// 
			resources.ApplyResources(this.machineCheckBox, "machineCheckBox");
			this.machineCheckBox.Name = "machineCheckBox";
			this.machineCheckBox.UseVisualStyleBackColor = true;
			// 
			// pipeCheckBox
			// 
			resources.ApplyResources(this.pipeCheckBox, "pipeCheckBox");
			this.pipeCheckBox.Name = "pipeCheckBox";
			this.pipeCheckBox.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.routeCenterLineCheckBox);
			this.groupBox1.Controls.Add(this.externalCheckBox);
			this.groupBox1.Controls.Add(this.pictureBox2);
			this.groupBox1.Controls.Add(this.afterLabel);
			this.groupBox1.Controls.Add(this.afterArchitectureCheckBox);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.afterSteelCheckBox);
			this.groupBox1.Controls.Add(this.architectureCheckBox);
			this.groupBox1.Controls.Add(this.afterTwoDCheckBox);
			this.groupBox1.Controls.Add(this.afterThreeDCheckBox);
			this.groupBox1.Controls.Add(this.twoDCheckBox);
			this.groupBox1.Controls.Add(this.threeDCheckBox);
			this.groupBox1.Controls.Add(this.steelCheckBox);
			this.groupBox1.Controls.Add(this.electricCheckBox);
			this.groupBox1.Controls.Add(this.ductCheckBox);
			this.groupBox1.Controls.Add(this.machineCheckBox);
			this.groupBox1.Controls.Add(this.pipeCheckBox);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// ductCheckBox
			// 
			resources.ApplyResources(this.ductCheckBox, "ductCheckBox");
			this.ductCheckBox.Name = "ductCheckBox";
			this.ductCheckBox.UseVisualStyleBackColor = true;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.purposePanel);
			this.groupBox4.Controls.Add(this.purposeRadioButton);
			this.groupBox4.Controls.Add(this.heightRadioButton);
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// purposePanel
			// 
			this.purposePanel.Controls.Add(this.label1);
			this.purposePanel.Controls.Add(this.dirHRadioButton);
			this.purposePanel.Controls.Add(this.dirVRadioButton);
			this.purposePanel.Controls.Add(this.routeDirectionCheckBox);
			this.purposePanel.Controls.Add(this.purposeCheckBox);
			resources.ApplyResources(this.purposePanel, "purposePanel");
			this.purposePanel.Name = "purposePanel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// dirHRadioButton
			// 
			resources.ApplyResources(this.dirHRadioButton, "dirHRadioButton");
			this.dirHRadioButton.Name = "dirHRadioButton";
			this.dirHRadioButton.TabStop = true;
			this.dirHRadioButton.UseVisualStyleBackColor = true;
			// 
			// dirVRadioButton
			// 
			resources.ApplyResources(this.dirVRadioButton, "dirVRadioButton");
			this.dirVRadioButton.Name = "dirVRadioButton";
			this.dirVRadioButton.TabStop = true;
			this.dirVRadioButton.UseVisualStyleBackColor = true;
			// 
			// routeDirectionCheckBox
			// 
			resources.ApplyResources(this.routeDirectionCheckBox, "routeDirectionCheckBox");
			this.routeDirectionCheckBox.Name = "routeDirectionCheckBox";
			this.routeDirectionCheckBox.UseVisualStyleBackColor = true;
			this.routeDirectionCheckBox.CheckedChanged += new System.EventHandler(this.RouteDirectionCheckBox_CheckedChanged);
			// 
			// purposeCheckBox
			// 
			resources.ApplyResources(this.purposeCheckBox, "purposeCheckBox");
			this.purposeCheckBox.Name = "purposeCheckBox";
			this.purposeCheckBox.UseVisualStyleBackColor = true;
			// 
			// purposeRadioButton
			// 
			resources.ApplyResources(this.purposeRadioButton, "purposeRadioButton");
			this.purposeRadioButton.Checked = true;
			this.purposeRadioButton.Name = "purposeRadioButton";
			this.purposeRadioButton.TabStop = true;
			this.purposeRadioButton.UseVisualStyleBackColor = true;
			this.purposeRadioButton.CheckedChanged += new System.EventHandler(this.PurposeRadioButton_CheckedChanged);
			// 
			// heightRadioButton
			// 
			resources.ApplyResources(this.heightRadioButton, "heightRadioButton");
			this.heightRadioButton.Name = "heightRadioButton";
			this.heightRadioButton.TabStop = true;
			this.heightRadioButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// reflectButton
			// 
			resources.ApplyResources(this.reflectButton, "reflectButton");
			this.reflectButton.Name = "reflectButton";
			this.reflectButton.UseVisualStyleBackColor = true;
			this.reflectButton.Click += new System.EventHandler(this.ReflectButton_Click);
			// 
			// AutoHiddenLineSettingsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.reflectButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutoHiddenLineSettingsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.purposePanel.ResumeLayout(false);
			this.purposePanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region ***** Public Methods *****

		public void EnabledReflect()
		{
			this.reflectButton.Visible = true;
		}

		#region SetSettings
		/// <summary>
		/// No explicit SetEnabledOfControls call is made here. Each changed check box or radio
		/// button that has a handler recomputes the enabled state. A value that does not change
		/// keeps the state the constructor already computed.
		/// </summary>
		public void SetSettings(AutoHiddenLineSettings settings, bool aroundView)
		{
			this.pipeCheckBox.Checked = settings.CheckPipe;
			this.ductCheckBox.Checked = settings.CheckDuct;
			this.electricCheckBox.Checked = settings.CheckElectric;
			this.machineCheckBox.Checked = settings.CheckMachine;
			this.architectureCheckBox.Checked = settings.CheckArchitecture;
			this.steelCheckBox.Checked = settings.CheckSteel;
			this.twoDCheckBox.Checked = settings.Check2D;
			this.threeDCheckBox.Checked = settings.Check3D;
			this.afterArchitectureCheckBox.Checked = settings.AfterCheckArchitecture;
			this.afterSteelCheckBox.Checked = settings.AfterCheckSteel;
			this.afterTwoDCheckBox.Checked = settings.AfterCheck2D;
			this.afterThreeDCheckBox.Checked = settings.AfterCheck3D;
			this.externalCheckBox.Checked = settings.CheckExternal;
			this.routeCenterLineCheckBox.Checked = settings.CheckRouteCenterLine;
			this.hidePatternComboBox.PatternNo = settings.HidePenPattern;
			this.enabledHidePattern2CheckBox.Checked = settings.EnabledHidePenPattern2;
			this.hidePattern2ComboBox.PatternNo = settings.HidePenPattern2;
			this.targetEntityTypesOfHidePenPattern2 = settings.TargetEntityTypesOfHidePenPattern2 != null ? settings.TargetEntityTypesOfHidePenPattern2.Clone() : null;

			this.crossLineCheckBox.Checked = settings.CheckCrossLine;			
			this.doubleGapCheckBox.Checked = settings.CheckDoubleLineGap;
            this.doubleGapValueBox.ValueSingle = settings.LineGapDouble;
			this.singleGapValueBox.ValueSingle = settings.LineGapSingle;
			
			// Both radio buttons of each pair are set explicitly, so exactly one ends up checked
			// whatever the designer default was. Unchecking purposeRadioButton fires its handler
			// and refreshes the enabled state.
			this.heightRadioButton.Checked = !settings.IsPurposeChecked;
			this.purposeRadioButton.Checked = settings.IsPurposeChecked;
			this.purposeCheckBox.Checked = settings.CheckPurposeOrder;
			this.routeDirectionCheckBox.Checked = settings.CheckRouteDirection;
			this.dirVRadioButton.Checked = settings.IsRouteDirectionVChecked;
			this.dirHRadioButton.Checked = !settings.IsRouteDirectionVChecked;

			// In around-view mode the external box and the whole priority group are hidden, and
			// the layout closes the gap. Example: external at top 100 and route center at 124
			// gives delta 24. Route center moves up to 100, groupBox1 shrinks by 24, groupBox2 and
			// groupBox3 move up 24, and the form loses groupBox4's height plus 24. Hidden controls
			// still hold their values and GetSettings still returns them.
			if (aroundView)
			{
				this.externalCheckBox.Visible = false;
				int delta = this.routeCenterLineCheckBox.Top - this.externalCheckBox.Top;
				int newTop = this.routeCenterLineCheckBox.Top - delta;
				this.routeCenterLineCheckBox.Top = newTop;
				int newHeight = this.groupBox1.Height - delta;
				this.groupBox1.Height = newHeight;
				newTop = this.groupBox2.Top - delta;
				this.groupBox2.Top = newTop;
				newTop = this.groupBox3.Top - delta;
				this.groupBox3.Top = newTop;
				this.groupBox4.Visible = false;
				int height = this.groupBox4.Height;
				this.Height = this.Height - height - delta;
			}
		}
		#endregion  
		#region GetSettings
		/// <summary>
		/// Returns a new object on every call. heightRadioButton and dirHRadioButton are not read;
		/// their state is implied by the opposite radio button of each pair.
		/// </summary>
		public AutoHiddenLineSettings GetSettings()
		{
			AutoHiddenLineSettings settings = new AutoHiddenLineSettings();
			settings.CheckPipe = this.pipeCheckBox.Checked;
			settings.CheckDuct = this.ductCheckBox.Checked;
			settings.CheckElectric = this.electricCheckBox.Checked;
			settings.CheckMachine = this.machineCheckBox.Checked;
			settings.CheckArchitecture = this.architectureCheckBox.Checked;
			settings.CheckSteel = this.steelCheckBox.Checked; 
			settings.Check2D = this.twoDCheckBox.Checked;
			settings.Check3D = this.threeDCheckBox.Checked;
			settings.AfterCheckArchitecture = this.afterArchitectureCheckBox.Checked;
			settings.AfterCheckSteel = this.afterSteelCheckBox.Checked;
			settings.AfterCheck2D = this.afterTwoDCheckBox.Checked;
			settings.AfterCheck3D = this.afterThreeDCheckBox.Checked;
			settings.CheckExternal = this.externalCheckBox.Checked;
			settings.CheckRouteCenterLine = this.routeCenterLineCheckBox.Checked;
			settings.HidePenPattern = this.hidePatternComboBox.PatternNo;
			settings.EnabledHidePenPattern2 = this.enabledHidePattern2CheckBox.Checked;
			settings.HidePenPattern2 = this.hidePattern2ComboBox.PatternNo;
			// Clone() is called again here, as in SetSettings, so the returned settings do not
			// share the field's list object.
			settings.TargetEntityTypesOfHidePenPattern2 = this.targetEntityTypesOfHidePenPattern2 != null ? this.targetEntityTypesOfHidePenPattern2.Clone() : null;
			
			settings.CheckCrossLine = this.crossLineCheckBox.Checked;
			settings.CheckDoubleLineGap = this.doubleGapCheckBox.Checked;
			settings.LineGapDouble = this.doubleGapValueBox.ValueSingle;
			settings.LineGapSingle = this.singleGapValueBox.ValueSingle;

			settings.IsPurposeChecked = this.purposeRadioButton.Checked;
			settings.CheckPurposeOrder = this.purposeCheckBox.Checked;
			settings.CheckRouteDirection = this.routeDirectionCheckBox.Checked;
			settings.IsRouteDirectionVChecked = this.dirVRadioButton.Checked;
			return settings;
		}
		#endregion

		#endregion

		#region **** Private Methods ****

		#region SetEnabledOfControls
		/// <summary>
		/// Purpose mode disables architecture, afterArchitecture and cross-line, and enables
		/// purposePanel. The after-label and the three after boxes need height mode and
		/// afterArchitecture checked. Example: height mode with afterArchitecture unchecked leaves
		/// afterSteel disabled. Only Enabled is changed, so disabled boxes keep their Checked
		/// values. The direction radios sit inside purposePanel, so they are usable only in purpose
		/// mode with route direction checked.
		/// </summary>
		private void SetEnabledOfControls()
		{
            this.architectureCheckBox.Enabled = !this.purposeRadioButton.Checked;
            this.afterArchitectureCheckBox.Enabled = !this.purposeRadioButton.Checked;
            this.afterLabel.Enabled = (!this.purposeRadioButton.Checked && this.afterArchitectureCheckBox.Checked);
            this.afterSteelCheckBox.Enabled = (!this.purposeRadioButton.Checked && this.afterArchitectureCheckBox.Checked);
			this.afterTwoDCheckBox.Enabled = (!this.purposeRadioButton.Checked && this.afterArchitectureCheckBox.Checked);
			this.afterThreeDCheckBox.Enabled = (!this.purposeRadioButton.Checked && this.afterArchitectureCheckBox.Checked);
			this.targetButton.Enabled = this.enabledHidePattern2CheckBox.Checked;
			this.hidePattern2ComboBox.Enabled = this.enabledHidePattern2CheckBox.Checked;
			this.crossLineCheckBox.Enabled = !this.purposeRadioButton.Checked;
			this.doubleGapValueBox.Enabled = this.doubleGapCheckBox.Checked;
			this.purposePanel.Enabled = this.purposeRadioButton.Checked;
			this.dirVRadioButton.Enabled = this.routeDirectionCheckBox.Checked;
			this.dirHRadioButton.Enabled = this.routeDirectionCheckBox.Checked;
		}
		#endregion

		#region Event Handler
		/// <summary>
		/// Keeps architecture and afterArchitecture mutually exclusive. Clearing the other box
		/// re-enters its handler, but the condition is then false, so the calls stop there.
		/// </summary>
		private void ArchitectureCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.architectureCheckBox.Checked && this.afterArchitectureCheckBox.Checked)
				this.afterArchitectureCheckBox.Checked = false;
		}

		/// <summary>
		/// Always refreshes the enabled state, because the after boxes depend on this box's value.
		/// </summary>
		private void AfterArchitectureCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.architectureCheckBox.Checked && this.afterArchitectureCheckBox.Checked)
				this.architectureCheckBox.Checked = false;
			this.SetEnabledOfControls();
		}

		private void DoubleGapCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.SetEnabledOfControls();
		}

		/// <summary>
		/// A radio button raises CheckedChanged when it is unchecked as well as when it is checked.
		/// Selecting heightRadioButton therefore also lands here, so that button needs no handler
		/// of its own.
		/// </summary>
		private void PurposeRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			this.SetEnabledOfControls();
		}

		private void RouteDirectionCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.SetEnabledOfControls();
		}

		private void EnabledHidePattern2CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.SetEnabledOfControls();
		}

		/// <summary>
		/// The target dialog is seeded with the current list, which may be null. Cancelling leaves
		/// the field unchanged.
		/// </summary>
		private void TargetButton_Click(object sender, EventArgs e)
		{
			AutoHiddenLineTargetDialog dialog = new AutoHiddenLineTargetDialog();
			dialog.SetChecked(this.targetEntityTypesOfHidePenPattern2);
			if (Application.ModalDialog.Show(dialog, this, "AutoHiddenLineTargetDialog.") == DialogResult.OK)
				this.targetEntityTypesOfHidePenPattern2 = dialog.GetCheckedEntityTypes();
		}

		/// <summary>
		/// Each reflect option defaults to true when no stored parameter exists. The parameters are
		/// saved again only on OK. Setting DialogResult on this modal form closes it with OK, as if
		/// the OK button had been pressed. Cancelling leaves the Reflect fields untouched and this
		/// dialog open.
		/// </summary>
		private void ReflectButton_Click(object sender, System.EventArgs e)
		{
			AutoHiddenLineReflectDialog dialog = new AutoHiddenLineReflectDialog();
			bool target, pattern, gap, priority;
			target = Application.Parameters.GetBoolean("AutoHiddenLineSettingsDialog.ReflectTarget", true);
			pattern = Application.Parameters.GetBoolean("AutoHiddenLineSettingsDialog.ReflectPattern", true);
			gap = Application.Parameters.GetBoolean("AutoHiddenLineSettingsDialog.ReflectGap", true);
			priority = Application.Parameters.GetBoolean("AutoHiddenLineSettingsDialog.ReflectPriority", true);
			dialog.Target = target;
			dialog.Pattern = pattern;
			dialog.Gap = gap;
			dialog.Priority = priority;

			DialogResult result = Application.ModalDialog.Show(dialog, this);

			if (result == DialogResult.OK)
			{
				Application.Parameters.set_Boolean("AutoHiddenLineSettingsDialog.ReflectTarget", dialog.Target);
				Application.Parameters.set_Boolean("AutoHiddenLineSettingsDialog.ReflectPattern", dialog.Pattern);
				Application.Parameters.set_Boolean("AutoHiddenLineSettingsDialog.ReflectGap", dialog.Gap);
				Application.Parameters.set_Boolean("AutoHiddenLineSettingsDialog.ReflectPriority", dialog.Priority);

				this.Reflect = true;
				this.ReflectTarget = dialog.Target;
				this.ReflectPattern = dialog.Pattern;
				this.ReflectGap = dialog.Gap;
				this.ReflectPriority = dialog.Priority;

				this.DialogResult = DialogResult.OK;
			}
		}
		#endregion

		#endregion
	}
}
