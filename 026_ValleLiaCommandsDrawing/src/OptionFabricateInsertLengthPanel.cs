/*
 * Edits pipe insert-length settings, plus weld and loose-flange options, in a panel that keeps its
 * own working PipeInsertLengthSettings object. ImportSettings loads that object and the controls
 * from LocalSettingsData, and ExportSettings writes them back. In between, the three buttons let
 * the user edit clones of the working object in a modal dialog. The machine combo maps index 1 to
 * OtherMachine true and any other index to false. Until ImportSettings runs, the working object is
 * the one created in the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Web;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using SpotPartsTreeLanguage = ValleLia.Tools.SpotPartsTreeLanguage;

namespace ValleLia.Commands.Drawing
{
	public class OptionFabricateInsertLengthPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel 
	{
		private Button buttonNeji;
		private Button buttonSashi;
		private Button buttonFlare;
		private ComboBoxWithHeadline comboBoxWithHeadlineMachine;
		private GroupBox groupBox2;
		private TextBoxWithHeadline textBoxWithHeadlineWeld;
		private CheckBox checkBoxWeld;
		private Label label7;
		private CheckBox checkBoxLooseFlange;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Owned by this panel. Dialogs only ever receive clones, and edits come back through Copy
		/// only when a dialog returns OK, so Cancel leaves this object as it was.
		/// </summary>
		private PipeInsertLengthSettings pipeInsertLengthSettings;

		public OptionFabricateInsertLengthPanel( )
		{
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			this.Text							= "加工线";
			this.pipeInsertLengthSettings				= new PipeInsertLengthSettings();
			// These two entries give indexes 0 and 1, which the import, export and flare handler
			// translate to OtherMachine false and true.
			this.comboBoxWithHeadlineMachine.Items.Add("翻边机1");
			this.comboBoxWithHeadlineMachine.Items.Add("翻边机2");
		}

		/// <summary>使用されているリソースをすべてクリーンアップします。</summary>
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

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>デザイナ サポートに必要なメソッドです。</summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateInsertLengthPanel));
			this.buttonNeji = new System.Windows.Forms.Button();
			this.buttonSashi = new System.Windows.Forms.Button();
			this.buttonFlare = new System.Windows.Forms.Button();
			this.comboBoxWithHeadlineMachine = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxWithHeadlineWeld = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.checkBoxWeld = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.checkBoxLooseFlange = new System.Windows.Forms.CheckBox();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonNeji
			// 
			resources.ApplyResources(this.buttonNeji, "buttonNeji");
			this.buttonNeji.Name = "buttonNeji";
			this.buttonNeji.UseVisualStyleBackColor = true;
			this.buttonNeji.Click += new System.EventHandler(this.buttonNeji_Click);
			// 
			// buttonSashi
			// 
			resources.ApplyResources(this.buttonSashi, "buttonSashi");
			this.buttonSashi.Name = "buttonSashi";
			this.buttonSashi.UseVisualStyleBackColor = true;
			this.buttonSashi.Click += new System.EventHandler(this.buttonSashi_Click);
			// 
			// buttonFlare
			// 
			resources.ApplyResources(this.buttonFlare, "buttonFlare");
			this.buttonFlare.Name = "buttonFlare";
			this.buttonFlare.UseVisualStyleBackColor = true;
			this.buttonFlare.Click += new System.EventHandler(this.buttonFlare_Click);
			// 
			// comboBoxWithHeadlineMachine
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineMachine, "comboBoxWithHeadlineMachine");
			this.comboBoxWithHeadlineMachine.Name = "comboBoxWithHeadlineMachine";
			this.comboBoxWithHeadlineMachine.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineWeld);
			this.groupBox2.Controls.Add(this.checkBoxWeld);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// textBoxWithHeadlineWeld
			// 
			resources.ApplyResources(this.textBoxWithHeadlineWeld, "textBoxWithHeadlineWeld");
			this.textBoxWithHeadlineWeld.Name = "textBoxWithHeadlineWeld";
			this.textBoxWithHeadlineWeld.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// checkBoxWeld
			// 
			resources.ApplyResources(this.checkBoxWeld, "checkBoxWeld");
			this.checkBoxWeld.Name = "checkBoxWeld";
			this.checkBoxWeld.UseVisualStyleBackColor = true;
			this.checkBoxWeld.CheckedChanged += new System.EventHandler(this.checkBoxWeld_CheckedChanged);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// checkBoxLooseFlange
			// 
			resources.ApplyResources(this.checkBoxLooseFlange, "checkBoxLooseFlange");
			this.checkBoxLooseFlange.Name = "checkBoxLooseFlange";
			this.checkBoxLooseFlange.UseVisualStyleBackColor = true;
			// 
			// OptionFabricateInsertLengthPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxLooseFlange);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.buttonFlare);
			this.Controls.Add(this.buttonSashi);
			this.Controls.Add(this.buttonNeji);
			this.Controls.Add(this.comboBoxWithHeadlineMachine);
			this.Name = "OptionFabricateInsertLengthPanel";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region ILocalSettingsPanel メンバ

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// Later edits go to this panel's own object. The data object is written only in
			// ExportSettings.
			this.pipeInsertLengthSettings.Copy(data.PipeInsertLengthSettings, false);

			int index = data.PipeInsertLengthSettings.OtherMachine ? 1 : 0;
			this.comboBoxWithHeadlineMachine.SelectedIndex = index;
			this.checkBoxWeld.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.Weld", false);
			// When the key is absent, the weld length falls back to 2.0.
			this.textBoxWithHeadlineWeld.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.WeldLength", 2.0);
			// Set explicitly because CheckedChanged fires only when Checked actually changes. If
			// the stored value equals the current state, the handler would not run and the text
			// box would keep a stale Enabled state.
			this.textBoxWithHeadlineWeld.Enabled = this.checkBoxWeld.Checked;
			this.checkBoxLooseFlange.Checked =
				data.LocalSettings.GetBoolean("StaticSettings.Facility.LooseFlangeConstantThickness", true);
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			//データのセット
			var enableLanuages = Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack();
			// Language flags are refreshed from the language packs enabled at export time. For
			// example, if only JP and EN packs are enabled, CN is stored as false.
			pipeInsertLengthSettings[SpotPartsTreeLanguage.JP] = enableLanuages.Contains(SpotPartsTreeLanguage.JP);
			pipeInsertLengthSettings[SpotPartsTreeLanguage.CN] = enableLanuages.Contains(SpotPartsTreeLanguage.CN);
			pipeInsertLengthSettings[SpotPartsTreeLanguage.EN] = enableLanuages.Contains(SpotPartsTreeLanguage.EN);
			data.PipeInsertLengthSettings.Copy(pipeInsertLengthSettings);
			// Index 1 yields true; index 0 or -1 (nothing selected) yields false.
			byte machineIndex = (byte)((this.comboBoxWithHeadlineMachine.SelectedIndex == 1) ? 1 : 0);
			data.PipeInsertLengthSettings.OtherMachine = (machineIndex != 0);
			// Marks in the status that insert-length settings were part of this export.
			status.ExportPipeInsertLengthSettings = true;
			data.LocalSettings.set_Boolean("StaticSettings.Facility.Weld", this.checkBoxWeld.Checked);
			data.LocalSettings.set_Double("StaticSettings.Facility.WeldLength", this.textBoxWithHeadlineWeld.ValueDouble);
			data.LocalSettings.set_Boolean("StaticSettings.Facility.LooseFlangeConstantThickness", this.checkBoxLooseFlange.Checked);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion

		/// <summary>
		/// 「ねじ込み代」ボタンイベント
		/// </summary>
		private void buttonNeji_Click(object sender, System.EventArgs e)
		{
			PartsSheets partsSheets = new PartsSheets();

			// The dialog gets a clone, two titles and a key. AcquireParameters runs before showing
			// it and UpdateParameters after, whatever the result.
			var dialog = new PipeInsertLengthSettingsDialog(partsSheets, this.pipeInsertLengthSettings.Clone(), "ねじ込み代", "螺纹线", "ScrewMargin");
			dialog.AcquireParameters();
			if (ModalDialog.Show(dialog, "Cmds.Drawing.PipeInsertLengthForMaterialSettingsDialog.FormSize") == DialogResult.OK)
			{
				this.pipeInsertLengthSettings.Copy(dialog.Settings);
			}
			dialog.UpdateParameters();
		}

		/// <summary>
		/// 「差込み代」ボタンイベント
		/// </summary>
		private void buttonSashi_Click(object sender, System.EventArgs e)
		{
			PartsSheets partsSheets = new PartsSheets();

			var dialog = new PipeInsertLengthSettingsDialog(partsSheets, this.pipeInsertLengthSettings.Clone(), "差込み代", "承插线", "PlugMargin");
			dialog.AcquireParameters();
			if (ModalDialog.Show(dialog, "Cmds.Drawing.PipeInsertLengthForMaterialSettingsDialog.FormSize") == DialogResult.OK)
			{
				this.pipeInsertLengthSettings.Copy(dialog.Settings);
			}
			dialog.UpdateParameters();
		}

		/// <summary>
		/// 「フレア加工代」ボタンイベント
		/// </summary>
		private void buttonFlare_Click(object sender, System.EventArgs e)
		{
			PartsSheets partsSheets = new PartsSheets();
			// Pushes the current combo choice into the working object before cloning, so the flare
			// dialog sees the selected machine even before any export.
			byte machineIndex = (byte)((this.comboBoxWithHeadlineMachine.SelectedIndex == 1) ? 1 : 0);
			this.pipeInsertLengthSettings.OtherMachine = (machineIndex != 0);
			var dialog = new PipeInsertLengthSettingsDialog(partsSheets, this.pipeInsertLengthSettings.Clone(), "フレア加工代", "翻边加工线", "FlareProcessingMargin");
			dialog.AcquireParameters();
			if (ModalDialog.Show(dialog, "Cmds.Drawing.PipeInsertLengthForMaterialSettingsDialog.FormSize") == DialogResult.OK)
			{
				this.pipeInsertLengthSettings.Copy(dialog.Settings);
			}
			dialog.UpdateParameters();
		}

		/// <summary>
		/// 「溶接幅」チェックボックスイベント
		/// </summary>
		private void checkBoxWeld_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only disables input. ExportSettings still writes the weld length when the box is
			// unchecked.
			this.textBoxWithHeadlineWeld.Enabled = this.checkBoxWeld.Checked;
		}

	}
}
