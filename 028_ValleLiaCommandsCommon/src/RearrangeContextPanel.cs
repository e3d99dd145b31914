/*
 * A WinForms user control for rearrange settings: a choice between paper scale and model scale, a
 * pitch for each, and a sleeve expand flag. The constructor fills the two pitch drop-downs from
 * named value lists and sets defaults. InitPanel copies a RearrangePanel's values into the
 * controls and then keeps that panel. Each change handler does nothing until a panel is kept, and
 * after that writes its control's value back to it; the scale selector also swaps which pitch box
 * is visible.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
  public class RearrangeContextPanel: UserControl
  {
    private Forms.Controls.ComboBoxWithHeadline comboBoxPitchOfModel;
    private Forms.Controls.ComboBoxWithHeadline comboBoxPitchOfPaper;
    private Forms.Controls.FlatComboBox flatComboBoxPaperScale;
    private CheckBox checkBoxSleeveExpand;
    private Forms.Controls.HelpIcon sleeveExpandHelpIcon;
    private IContainer components;
    private RearrangePanel rearrangePanel;
    public RearrangeContextPanel()
    {
      InitializeComponent();
      Application.DpiHelper.SetupDefaultFont(this);
      // A value list that is not found leaves that drop-down with no preset items.
      var valueList = Application.ValueLists["RearrangePitchOfPaper"];
      if (valueList != null)
        comboBoxPitchOfPaper.Items.AddRange(valueList.GetValueArray());
      valueList = Application.ValueLists["RearrangePitchOfModel"];
      if (valueList != null)
        comboBoxPitchOfModel.Items.AddRange(valueList.GetValueArray());
      // The change handlers are already wired but rearrangePanel is still null here, so these
      // defaults are not written anywhere.
      flatComboBoxPaperScale.Selected = 0;
      comboBoxPitchOfPaper.ValueDouble = 4d;
      comboBoxPitchOfModel.ValueDouble = 100d;
    }

    protected override void Dispose(bool disposing)
    {
      // Disposing releases the designer components, and base.Dispose(true) still runs in finally
      // if that throws.
      if(disposing)
      {
        try
        {
          Dispose();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }

    private void Dispose()
    {
      components?.Dispose();
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof (RearrangeContextPanel));
      this.comboBoxPitchOfModel = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.comboBoxPitchOfPaper = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.flatComboBoxPaperScale = new ValleLia.Forms.Controls.FlatComboBox();
      this.checkBoxSleeveExpand = new System.Windows.Forms.CheckBox();
      this.sleeveExpandHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
      this.SuspendLayout();
      resources.ApplyResources((object) this.comboBoxPitchOfModel, "comboBoxPitchOfModel");
      this.comboBoxPitchOfModel.DropDownMaximumHeight = 350;
      this.comboBoxPitchOfModel.Name = "comboBoxPitchOfModel";
      this.comboBoxPitchOfModel.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.comboBoxPitchOfModel.ValueType = ValleLia.Forms.Controls.ValueType.DoubleOrNull;
      this.comboBoxPitchOfModel.TextChanged += new System.EventHandler(this.ComboBoxPitchOfModel_TextChanged);
      resources.ApplyResources((object) this.comboBoxPitchOfPaper, "comboBoxPitchOfPaper");
      this.comboBoxPitchOfPaper.DropDownMaximumHeight = 350;
      this.comboBoxPitchOfPaper.Name = "comboBoxPitchOfPaper";
      this.comboBoxPitchOfPaper.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.comboBoxPitchOfPaper.ValueType = ValleLia.Forms.Controls.ValueType.DoubleOrNull;
      this.comboBoxPitchOfPaper.TextChanged += new System.EventHandler(this.ComboBoxPitchOfPaper_TextChanged);
      resources.ApplyResources((object) this.flatComboBoxPaperScale, "flatComboBoxPaperScale");
      this.flatComboBoxPaperScale.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ReadOnly;
      this.flatComboBoxPaperScale.FlatStyle = false;
      this.flatComboBoxPaperScale.ItemImageKeyArray = new string[0];
      this.flatComboBoxPaperScale.ItemWidth = 60;
      this.flatComboBoxPaperScale.Name = "flatComboBoxPaperScale";
      this.flatComboBoxPaperScale.SelectedChanged += new System.EventHandler(this.FlatComboBoxPaperScale_SelectedChanged);
      resources.ApplyResources((object) this.checkBoxSleeveExpand, "checkBoxSleeveExpand");
      this.checkBoxSleeveExpand.Name = "checkBoxSleeveExpand";
      this.checkBoxSleeveExpand.UseVisualStyleBackColor = true;
      this.checkBoxSleeveExpand.CheckedChanged += new System.EventHandler(this.CheckBoxSleeveExpand_CheckedChanged);
      resources.ApplyResources((object) this.sleeveExpandHelpIcon, "sleeveExpandHelpIcon");
      this.sleeveExpandHelpIcon.Name = "sleeveExpandHelpIcon";
      this.sleeveExpandHelpIcon.PageName = "MoveSleeveWithRoute";
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add((System.Windows.Forms.Control) this.sleeveExpandHelpIcon);
      this.Controls.Add((System.Windows.Forms.Control) this.checkBoxSleeveExpand);
      this.Controls.Add((System.Windows.Forms.Control) this.comboBoxPitchOfModel);
      this.Controls.Add((System.Windows.Forms.Control) this.comboBoxPitchOfPaper);
      this.Controls.Add((System.Windows.Forms.Control) this.flatComboBoxPaperScale);
      this.Name = "RearrangeContextPanel";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Selected index 0 means paper scale and index 1 means model scale; the setter writes Selected
    /// only when the state differs.
    /// </summary>
    private bool IsPaperScale
    {
      get => flatComboBoxPaperScale.Selected == 0;
      set
      {
        if(IsPaperScale != value)
          flatComboBoxPaperScale.Selected = value ? 0 : 1;
      }
    }

    private bool IsSleeveExpand
    {
      get => checkBoxSleeveExpand.Checked;
      set => checkBoxSleeveExpand.Checked = value;
    }

    public void InitPanel(RearrangePanel rearrangePanel)
    {
      IsPaperScale = rearrangePanel.IsPaperScale;
      IsSleeveExpand = rearrangePanel.IsSleeveExpand;
      comboBoxPitchOfPaper.ValueDouble = rearrangePanel.PitchOfPaper;
      comboBoxPitchOfModel.ValueDouble = rearrangePanel.PitchOfModel;
      comboBoxPitchOfPaper.Visible = IsPaperScale;
      comboBoxPitchOfModel.Visible = !IsPaperScale;
      // Stored last, so on a first call the control updates above do not write back through the
      // handlers.
      this.rearrangePanel = rearrangePanel;
    }

    private void FlatComboBoxPaperScale_SelectedChanged(object sender, EventArgs e)
    {
      if(rearrangePanel != null)
      {
        rearrangePanel.IsPaperScale = IsPaperScale;
        comboBoxPitchOfPaper.Visible = IsPaperScale;
        comboBoxPitchOfModel.Visible = !IsPaperScale;
      }
    }

    /// <summary>
    /// TextChanged fires on each edit, so the panel's pitch follows the text as it is typed.
    /// </summary>
    private void ComboBoxPitchOfModel_TextChanged(object sender, EventArgs e)
    {
      if(rearrangePanel != null)
        rearrangePanel.PitchOfModel = comboBoxPitchOfModel.ValueDouble;
    }

    private void ComboBoxPitchOfPaper_TextChanged(object sender, EventArgs e)
    {
      if(rearrangePanel != null)
        rearrangePanel.PitchOfPaper = comboBoxPitchOfPaper.ValueDouble;
    }

    private void CheckBoxSleeveExpand_CheckedChanged(object sender, EventArgs e)
    {
      if(rearrangePanel != null)
        rearrangePanel.IsSleeveExpand = IsSleeveExpand;
    }
  }
}
