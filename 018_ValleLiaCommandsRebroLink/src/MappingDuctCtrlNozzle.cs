/*
 * Lets the user pick a single or double nozzle part for a mapping. The two radio buttons choose
 * which parts folder fills the list, and the text box holds a subset code remembered separately
 * for each choice. RadioButton_CheckedChanged does this on every switch: it refills the list,
 * saves the text for the choice being left and loads the text for the new one. So subSetCodeNZ,
 * subSetCodeNZDouble and radioButtonSelectIndex are state shared by the handler and the parameter
 * methods. AcquireParameters checks a radio before restoring the list index, and UpdateParameters
 * writes the same keys back.
 */
using ValleLia.Tools;
using System;
using System.Windows.Forms;
using Forms = System.Windows.Forms;

namespace ValleLia.Commands.RebroLink
{
  public class MappingDuctCtrlNozzle : MappingPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
  {
    private GroupBox groupBox3;
    private ValleLia.Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
    private RadioButton dnRadioButton;
    private ListBox partsListBox;
    private RadioButton snRadioButton;
    private System.ComponentModel.Container components;
    /// <summary>
    /// Subset code remembered for the single-nozzle choice; null until loaded from parameters,
    /// taken from a part or saved from the text box.
    /// </summary>
    private string subSetCodeNZ;
    /// <summary>
    /// Subset code remembered for the double-nozzle choice, with the same null rules.
    /// </summary>
    private string subSetCodeNZDouble;
    /// <summary>
    /// Which choice the handler last applied: 0 for double, 1 for single, -1 before any, so the
    /// first switch saves no text.
    /// </summary>
    private int radioButtonSelectIndex;

    public MappingDuctCtrlNozzle()
    {
      // If InitializeComponent or font setup throws, the finally block disposes the partly built
      // control before the exception propagates.
      bool initialized = false;
      try
      {
        this.InitializeComponent();
        ValleLia.Application.DpiHelper.SetupDefaultFont((ContainerControl) this);
        this.radioButtonSelectIndex = -1;
        initialized = true;
      }
      finally
      {
        if (!initialized)
          base.Dispose(true);
      }
    }

    private void DisposeComponents() => components?.Dispose();

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          this.DisposeComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (MappingDuctCtrlNozzle));
      this.groupBox3 = new GroupBox();
      this.partsSubSetCodeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.dnRadioButton = new RadioButton();
      this.partsListBox = new ListBox();
      this.snRadioButton = new RadioButton();
      this.groupBox3.SuspendLayout();
      this.SuspendLayout();
      resources.ApplyResources((object) this.groupBox3, "groupBox3");
      this.groupBox3.Controls.Add((Control) this.partsSubSetCodeTextBox);
      this.groupBox3.Controls.Add((Control) this.dnRadioButton);
      this.groupBox3.Controls.Add((Control) this.partsListBox);
      this.groupBox3.Controls.Add((Control) this.snRadioButton);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.TabStop = false;
      resources.ApplyResources((object) this.partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
      this.partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
      resources.ApplyResources((object) this.dnRadioButton, "dnRadioButton");
      this.dnRadioButton.Name = "dnRadioButton";
      this.dnRadioButton.TabStop = true;
      this.dnRadioButton.UseVisualStyleBackColor = true;
      this.dnRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      resources.ApplyResources((object) this.partsListBox, "partsListBox");
      this.partsListBox.FormattingEnabled = true;
      this.partsListBox.Name = "partsListBox";
      resources.ApplyResources((object) this.snRadioButton, "snRadioButton");
      this.snRadioButton.Name = "snRadioButton";
      this.snRadioButton.TabStop = true;
      this.snRadioButton.UseVisualStyleBackColor = true;
      this.snRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add((Control) this.groupBox3);
      this.Name = nameof (MappingDuctCtrlNozzle);
      this.groupBox3.ResumeLayout(false);
      this.groupBox3.PerformLayout();
      this.ResumeLayout(false);
    }

    public override void OnInitializeCtrl()
    {
      try
      {
        this.partsListBox.Items.Clear();
        // Fills the list from GetPartsFolder and selects the first item; any exception is
        // swallowed, leaving the list as far as it got.
        ValleLia.Databases.PartsFolder partsFolder = this.GetPartsFolder();
        if (partsFolder != null)
        {
          foreach (string itemId in partsFolder.ItemIDs)
          {
            ValleLia.Databases.PartsItem partsItem = partsFolder.GetPartsItem(itemId);
            if (partsItem != null)
              this.partsListBox.Items.Add((object) partsItem);
          }
          if (this.partsListBox.Items.Count > 0)
            this.partsListBox.SelectedIndex = 0;
        }
      }
      catch (Exception)
      {
      }
    }

    public override ValleLia.Tools.SettingsProvider GetSpotPartsParameters()
    {
      ValleLia.Tools.SettingsProvider provider = new ValleLia.Tools.SettingsProvider();
      // Exports the text box text under the parametric key that SetSpotPartsParameters reads back.
      provider.set_String("Parametric.略号", ((Control) this.partsSubSetCodeTextBox).Text);
      return provider;
    }

    /// <summary>
    /// Reads the same key, keeping the current text when the key is missing.
    /// </summary>
    public override void SetSpotPartsParameters(ValleLia.Tools.SettingsProvider @params) => ((Control) this.partsSubSetCodeTextBox).Text = @params.GetString("Parametric.略号", ((Control) this.partsSubSetCodeTextBox).Text);

    public override ValleLia.Databases.PartsItem GetPartsItem()
    {
      ValleLia.Databases.PartsItem partsItem = (ValleLia.Databases.PartsItem) null;
      // Returns the first selected item, or null when nothing is selected or it is not a
      // PartsItem.
      if (this.partsListBox.SelectedItems.Count > 0)
        partsItem = this.partsListBox.SelectedItems[0] as ValleLia.Databases.PartsItem;
      return partsItem;
    }

    public override bool SetPartsItem(ValleLia.Databases.PartsItem partsItem)
    {
      ValleLia.Tools.PartsID partsId = partsItem.PartsID;
      // A null PartsID leaves the double radio as it is; whenever double ends unchecked, single is
      // checked. Changing Checked raises CheckedChanged, which refills the list for that choice.
      if ((PartsID) null != partsId)
        this.dnRadioButton.Checked = partsId.IsNozzleDouble();
      if (!this.dnRadioButton.Checked)
        this.snRadioButton.Checked = true;
      this.RadioButton_CheckedChanged((object) this, (EventArgs) null);
      if ((PartsID) null != partsId)
      {
        // Selects the first entry whose PartsID matches; returns false when the id is null or none
        // matches.
        for (int index = 0; index < this.partsListBox.Items.Count; ++index)
        {
          if (partsId.IsEqual((this.partsListBox.Items[index] as ValleLia.Databases.PartsItem).PartsID))
          {
            this.partsListBox.SelectedIndex = index;
            return true;
          }
        }
      }
      return false;
    }

    public override void AcquireParameters(string prmKey)
    {
      // Missing keys give null, so the handler later falls back to the part's own property value.
      this.subSetCodeNZ = ValleLia.Application.Parameters.GetString(prmKey + "SubSetCode.NZ", (string) null);
      this.subSetCodeNZDouble = ValleLia.Application.Parameters.GetString(prmKey + "SubSetCode.NZDouble", (string) null);
      // Checking a radio raises CheckedChanged, which refills the list; that must happen before
      // the stored list index is applied below.
      if (ValleLia.Application.Parameters.GetInt32(prmKey + "radioNo", 0) == 1)
        this.dnRadioButton.Checked = true;
      else
        this.snRadioButton.Checked = true;
      int int32 = ValleLia.Application.Parameters.GetInt32(prmKey + "list", 0);
      // An index out of range for the refilled list, such as -1, or 5 with three items, is ignored
      // and the handler's first-item selection stays.
      if (0 > int32 || int32 >= this.partsListBox.Items.Count)
        return;
      this.partsListBox.SelectedIndex = int32;
    }

    public override void UpdateParameters(string prmKey)
    {
      int radioNumber = this.dnRadioButton.Checked ? 1 : 0;
      ValleLia.Application.Parameters.set_Int32(prmKey + "radioNo", radioNumber);
      // SelectedIndex is -1 when nothing is selected; AcquireParameters then ignores it.
      ValleLia.Application.Parameters.set_Int32(prmKey + "list", this.partsListBox.SelectedIndex);
      // The text box belongs to the checked radio, so only that choice's code is refreshed; the
      // other keeps its remembered value.
      if (this.dnRadioButton.Checked)
        this.subSetCodeNZDouble = ((Control) this.partsSubSetCodeTextBox).Text;
      else
        this.subSetCodeNZ = ((Control) this.partsSubSetCodeTextBox).Text;
      // Null codes are not written, so stored values for a choice never shown stay unchanged.
      if (this.subSetCodeNZDouble != null)
        ValleLia.Application.Parameters.set_String(prmKey + "SubSetCode.NZDouble", this.subSetCodeNZDouble);
      if (this.subSetCodeNZ == null)
        return;
      ValleLia.Application.Parameters.set_String(prmKey + "SubSetCode.NZ", this.subSetCodeNZ);
    }

    /// <summary>
    /// Performs no checks and returns an empty collection of messages.
    /// </summary>
    public override StringCollection IsValid() => new StringCollection();

    /// <summary>
    /// Registers only the subset code text box for Enter-key focus movement.
    /// </summary>
    public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list) => list.Add((Control) this.partsSubSetCodeTextBox, 0);

    private void RadioButton_CheckedChanged(object sender, EventArgs e)
    {
      RadioButton radioButton = sender as RadioButton;
      // A switch raises CheckedChanged on both buttons; only the one becoming checked is handled,
      // so the work runs once per switch.
      if (radioButton != null && radioButton.Checked)
      {
        // Double picks the double-nozzle folder id, otherwise the single one; a non-default tree
        // language gets the translated id.
        ValleLia.Tools.PartsID partsId = !this.dnRadioButton.Checked ? ValleLia.Tools.PartsID.GetNozzlePartsID() : ValleLia.Tools.PartsID.GetNozzleDoublePartsID();
        SpotPartsTreeLanguage selectedLanguage = this.SelectedLanguage;
        if (selectedLanguage != ValleLia.Application.SpotPartsTreeDefaultLanguage)
          partsId = partsId.GetPartsIDByLanguage(selectedLanguage);
        ValleLia.Databases.PartsFolder partsFolder = this.PartsCache.GetPartsFolder(this.Database, partsId);
        this.partsListBox.Items.Clear();
        if (partsFolder != null)
        {
          foreach (string itemId in partsFolder.ItemIDs)
          {
            ValleLia.Databases.PartsItem partsItem = partsFolder.GetPartsItem(itemId);
            if (partsItem != null)
              this.partsListBox.Items.Add((object) partsItem);
          }
          // The new list always starts with its first item selected.
          if (this.partsListBox.Items.Count > 0)
            this.partsListBox.SelectedIndices.Add(0);
        }
        // Saves the text box into the code of the choice being left, but only if that code is
        // already non-null; a null code stays null and is later filled from the part.
        switch (this.radioButtonSelectIndex)
        {
          case 0:
            if (this.subSetCodeNZDouble != null)
            {
              this.subSetCodeNZDouble = ((Control) this.partsSubSetCodeTextBox).Text;
              break;
            }
            break;
          case 1:
            if (this.subSetCodeNZ != null)
            {
              this.subSetCodeNZ = ((Control) this.partsSubSetCodeTextBox).Text;
              break;
            }
            break;
        }
        // Example: single shows "A", the user types "B" and clicks double, so subSetCodeNZ becomes
        // "B"; a null subSetCodeNZDouble is read from the first double part, shown, and the index
        // becomes 0. Switching back shows "B" again.
        ValleLia.Databases.PartsItem partsItem1 = this.GetPartsItem();
        if (this.dnRadioButton.Checked)
        {
          if (this.subSetCodeNZDouble == null && partsItem1 != null)
            this.subSetCodeNZDouble = partsItem1.GetPropertyValue("略号");
          ((Control) this.partsSubSetCodeTextBox).Text = this.subSetCodeNZDouble;
          this.radioButtonSelectIndex = 0;
        }
        else
        {
          if (this.subSetCodeNZ == null && partsItem1 != null)
            this.subSetCodeNZ = partsItem1.GetPropertyValue("略号");
          ((Control) this.partsSubSetCodeTextBox).Text = this.subSetCodeNZ;
          this.radioButtonSelectIndex = 1;
        }
      }
    }
  }
}
