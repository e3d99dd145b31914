/*
 * Shows and edits the pipe processing-margin options, plus the weld and loose-flange flags. The
 * panel keeps its own working PipeInsertLengthSettings object, which ImportSettings fills from
 * LocalSettingsData. The three margin buttons edit clones of that object in a modal dialog and
 * copy the result back only on OK. ExportSettings then writes the object back to the data and
 * requests a full drawing update when the comparison reports a change. Weld and loose-flange
 * values bypass that object and go straight to LocalSettings keys.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.Fabricate {
  /// <summary>
  /// 加工代オプション設定
  /// </summary>
  public class OptionPipeInsertLengthPanel : UserControl, ILocalSettingsPanel {
    private System.Windows.Forms.Button buttonNeji;
    private System.Windows.Forms.Button buttonSashi;
    private System.Windows.Forms.Button buttonFlare;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineMachine;
    private System.Windows.Forms.GroupBox groupBox2;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineWeld;
    private System.Windows.Forms.CheckBox checkBoxWeld;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.CheckBox checkBoxLooseFlange;
    private System.ComponentModel.Container components;

    // 配管加工代設定
    private ValleLia.Tools.PipeInsertLengthSettings pipeInsertLengthSettings;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public OptionPipeInsertLengthPanel() {
      // The controls are created in InitializeComponent, so it must run before the combo box items
      // below are added.
      InitializeComponent();
      Application.DpiHelper.SetupDefaultFont(this);
      this.Text = "加工代";

      // 加工代設定
      this.pipeInsertLengthSettings = new PipeInsertLengthSettings();

      // 機械選択文字列の追加
      this.comboBoxWithHeadlineMachine.Items.Add("フレアマシン1");
      // The order of these two items matters: index 0 means OtherMachine false and index 1 means
      // true, both in ImportSettings and in ExportSettings.
      this.comboBoxWithHeadlineMachine.Items.Add("フレアマシン2");
    }
    /// <summary>
    /// リソースの破棄
    /// </summary>
    private void ReleaseComponents() {
      IContainer container = this.components;
      if (container != null) {
        container.Dispose();
      }
    }
    /// <summary>
    /// The finally block makes sure base.Dispose still runs if releasing the component container
    /// throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
          ReleaseComponents();
        } finally {
          base.Dispose(true);
        }
      } else {
        base.Dispose(false);
      }
    }
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPipeInsertLengthPanel));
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
      this.comboBoxWithHeadlineMachine.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropdownList;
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
      this.textBoxWithHeadlineWeld.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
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
      // OptionPipeInsertLengthPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.checkBoxLooseFlange);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.buttonFlare);
      this.Controls.Add(this.buttonSashi);
      this.Controls.Add(this.buttonNeji);
      this.Controls.Add(this.comboBoxWithHeadlineMachine);
      this.Name = "OptionPipeInsertLengthPanel";
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// 表示系同期
    /// </summary>
    /// <param name="data"></param>
    public virtual void ImportSettings(LocalSettingsData data) {
      // コピー
      this.pipeInsertLengthSettings.Copy(data.PipeInsertLengthSettings, false);

      // 機械
      int _index = (data.PipeInsertLengthSettings.OtherMachine == false) ? 0 : 1;
      // For example, OtherMachine true gives index 1, which selects the second machine entry.
      this.comboBoxWithHeadlineMachine.SelectedIndex = _index;

      // Defaults to false when the key is absent.
      this.checkBoxWeld.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.Weld", false);
      // Defaults to a weld length of 2.0 when the key is absent.
      this.textBoxWithHeadlineWeld.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.WeldLength", 2.0);
      // Set explicitly because CheckedChanged fires only when the value actually changes, so the
      // handler would not run if Checked already held this value.
      this.textBoxWithHeadlineWeld.Enabled = this.checkBoxWeld.Checked;

      // Defaults to true when the key is absent.
      this.checkBoxLooseFlange.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.LooseFlangeConstantThickness", true);
    }

    /// <summary>
    /// 表示系から設定値を取得
    /// </summary>
    /// <param name="data"></param>
    /// <param name="status"></param>
    public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
      // 表示する言語の配管加工代
      var _idListDrawing = Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack();
      // The JP, CN and EN flags are set from the enabled language packs before the comparison, so
      // the compared object carries the current language state.
      this.pipeInsertLengthSettings[ValleLia.Tools.SpotPartsTreeLanguage.JP] = _idListDrawing.Contains(ValleLia.Tools.SpotPartsTreeLanguage.JP);
      this.pipeInsertLengthSettings[ValleLia.Tools.SpotPartsTreeLanguage.CN] = _idListDrawing.Contains(ValleLia.Tools.SpotPartsTreeLanguage.CN);
      this.pipeInsertLengthSettings[ValleLia.Tools.SpotPartsTreeLanguage.EN] = _idListDrawing.Contains(ValleLia.Tools.SpotPartsTreeLanguage.EN);

      // 機械
      this.pipeInsertLengthSettings.OtherMachine = (this.comboBoxWithHeadlineMachine.SelectedIndex == 1) ? true : false;

      // 加工代設定に変更があったら全図面更新
      if (data.PipeInsertLengthSettings.IsAllDrawingUpdate(this.pipeInsertLengthSettings)) {
        // This only ever sets the flag to true and never clears it, so an update requested
        // elsewhere is not lost.
        status.AllDrawingUpdate = true;
      }
      // 配管加工代
      data.PipeInsertLengthSettings.Copy(this.pipeInsertLengthSettings);
      // The comparison above must come before this copy, because afterwards data holds the panel's
      // own values and nothing would differ.
      status.ExportPipeInsertLengthSettings = true;

      // These keys match the ones read in ImportSettings, so a value exported here reloads on the
      // next import.
      data.LocalSettings.set_Boolean("StaticSettings.Facility.Weld", this.checkBoxWeld.Checked);
      data.LocalSettings.set_Double("StaticSettings.Facility.WeldLength", this.textBoxWithHeadlineWeld.ValueDouble);

      data.LocalSettings.set_Boolean("StaticSettings.Facility.LooseFlangeConstantThickness", this.checkBoxLooseFlange.Checked);
    }
    /// <summary>
    /// パネルの更新
    /// </summary>
    /// <param name="dialog"></param>
    public virtual void UpdatePanel(ILocalSettingsDialog dialog) {
    }
    /// <summary>
    /// アクションイベント
    /// </summary>
    /// <param name="args"></param>
    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {
    }

    private void buttonNeji_Click(object sender, EventArgs e) {
      string _key = "ScrewMargin";

      // ねじ込み代
      PipeInsertLengthSettings _pipeInsertLengthSetting = this.pipeInsertLengthSettings;
      // The dialog receives a clone, so Cancel leaves the panel's settings untouched. The key
      // string selects which margin the dialog edits.
      OptionPipeInsertLengthForMaterialSettingsDialog dialog = new OptionPipeInsertLengthForMaterialSettingsDialog(new PartsSheets(), _pipeInsertLengthSetting.Clone(), "ねじ込み代", "ねじ込み代", _key);
      dialog.AcquireParameters();
      DialogResult result = ModalDialog.Show(dialog, "Cmds.Drawing.OptionPipeInsertLengthForMaterialSettingsDialog.FormSize");
      if (result == DialogResult.OK) {
        // Edits are copied back into the working object only on OK, and nothing reaches data until
        // ExportSettings runs.
        this.pipeInsertLengthSettings.Copy(dialog.Settings);
      }
      // This runs whether the dialog returned OK or not.
      dialog.UpdateParameters();
    }

    private void buttonSashi_Click(object sender, EventArgs e) {
      string _key = "PlugMargin";

      // 差込み代
      PipeInsertLengthSettings _pipeInsertLengthSetting = this.pipeInsertLengthSettings;
      OptionPipeInsertLengthForMaterialSettingsDialog dialog = new OptionPipeInsertLengthForMaterialSettingsDialog(new PartsSheets(), _pipeInsertLengthSetting.Clone(), "差込み代", "差込み代", _key);
      dialog.AcquireParameters();
      DialogResult result = ModalDialog.Show(dialog, "Cmds.Drawing.OptionPipeInsertLengthForMaterialSettingsDialog.FormSize");
      if (result == DialogResult.OK) {
        this.pipeInsertLengthSettings.Copy(dialog.Settings);
      }
      dialog.UpdateParameters();
    }

    /// <summary>
    /// The machine choice is written into the working settings before cloning, so the dialog sees
    /// the machine currently selected in the combo box rather than the last imported value.
    /// </summary>
    private void buttonFlare_Click(object sender, EventArgs e) {
      string _key = "FlareProcessingMargin";

      // 機械
      this.pipeInsertLengthSettings.OtherMachine = (this.comboBoxWithHeadlineMachine.SelectedIndex == 1) ? true : false;

      // フレア加工
      PipeInsertLengthSettings _pipeInsertLengthSetting = this.pipeInsertLengthSettings;
      OptionPipeInsertLengthForMaterialSettingsDialog dialog = new OptionPipeInsertLengthForMaterialSettingsDialog(new PartsSheets(), _pipeInsertLengthSetting.Clone(), "フレア加工代", "フレア加工代", _key);
      dialog.AcquireParameters();
      DialogResult result = ModalDialog.Show(dialog, "Cmds.Drawing.OptionPipeInsertLengthForMaterialSettingsDialog.FormSize");
      if (result == DialogResult.OK) {
        this.pipeInsertLengthSettings.Copy(dialog.Settings);
      }
      dialog.UpdateParameters();
    }

    private void checkBoxWeld_CheckedChanged(object sender, EventArgs e) {
      // Keeps the weld length editable only while welding is checked.
      this.textBoxWithHeadlineWeld.Enabled = this.checkBoxWeld.Checked;
    }
  }
}
