/*
 * Lets the user pick floors, listed from the floor height setting's reverse list and all checked
 * at first, and returns the checked entries through SelectedFloorNames. Closing with OK is refused
 * while nothing is checked; cancelling is not checked.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing {
  public class SimulationMainSystemMultiAddDialog : Form {
    private ValleLia.Forms.Controls.FlatButton numberAllUnselectButton;
    private ValleLia.Forms.Controls.FlatButton numberAllSelectButton;
    private ValleLia.Forms.Controls.CheckedListBox floorCheckedListBox;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Label label1;
    private System.ComponentModel.Container components;

    public SimulationMainSystemMultiAddDialog(FloorHeightSetting floorHeightSetting)
    {
      this.InitializeComponent();
      DpiHelper.SetupDefaultFont(this);
      // Overrides the borderless style set in InitializeComponent so the dialog can be resized.
      this.FormBorderStyle = FormBorderStyle.Sizable;

      // Each floor starts checked, so pressing OK straight away returns every floor.
      foreach (FloorHeightSetting.FloorData floor in floorHeightSetting.GetReverseList()) {
        this.floorCheckedListBox.Add(floor, CheckState.Checked);
      }
    }

    /// <summary>
    /// リソースの後始末をする。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try {
        if (disposing) {
          if (this.components != null) {
            this.components.Dispose();
          }
        }
      } finally {
        base.Dispose(disposing);
      }
    }

    #region Windows フォーム デザイナで生成されたコード

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SimulationMainSystemMultiAddDialog));
      this.numberAllUnselectButton = new ValleLia.Forms.Controls.FlatButton();
      this.numberAllSelectButton = new ValleLia.Forms.Controls.FlatButton();
      this.floorCheckedListBox = new ValleLia.Forms.Controls.CheckedListBox();
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // numberAllUnselectButton
      // 
      resources.ApplyResources(this.numberAllUnselectButton, "numberAllUnselectButton");
      this.numberAllUnselectButton.FlatStyle = false;
      this.numberAllUnselectButton.Name = "numberAllUnselectButton";
      this.numberAllUnselectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // numberAllSelectButton
      // 
      resources.ApplyResources(this.numberAllSelectButton, "numberAllSelectButton");
      this.numberAllSelectButton.FlatStyle = false;
      this.numberAllSelectButton.Name = "numberAllSelectButton";
      this.numberAllSelectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // floorCheckedListBox
      // 
      resources.ApplyResources(this.floorCheckedListBox, "floorCheckedListBox");
      this.floorCheckedListBox.CheckAllButton = this.numberAllSelectButton;
      this.floorCheckedListBox.MultiSelectMode = false;
      this.floorCheckedListBox.Name = "floorCheckedListBox";
      this.floorCheckedListBox.UncheckAllButton = this.numberAllUnselectButton;
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // cancelButton
      // 
      resources.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // SimulationMainSystemMultiAddDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.numberAllUnselectButton);
      this.Controls.Add(this.numberAllSelectButton);
      this.Controls.Add(this.floorCheckedListBox);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.cancelButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SimulationMainSystemMultiAddDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SimulationMainSystemMultiAddDialog_FormClosing);
      this.ResumeLayout(false);
    }

    #endregion

    #region プロパティ

    public List<string> SelectedFloorNames {
      get {
        // Returns whatever the list box reports as checked; FormClosing uses the count of this
        // list.
        return this.floorCheckedListBox.GetCheckedItemList();
      }
    }

    #endregion

    #region イベントハンドラ

    private void SimulationMainSystemMultiAddDialog_FormClosing(
                  object sender, FormClosingEventArgs e)
    {
      // Only an OK close is checked; the Cancel button or the Esc key closes as Cancel and passes.
      // Setting e.Cancel keeps the dialog open with its checks unchanged.
      if (this.DialogResult == DialogResult.OK &&
          this.SelectedFloorNames.Count == 0) {
        Application.MessageBox.ShowError(
            "Please select at least one floor to add.", this.Text);
        e.Cancel = true;
      }
    }

    #endregion
  }
}
