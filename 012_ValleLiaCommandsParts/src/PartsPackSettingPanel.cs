/*
 * Lets the user pick the language of the parts tree and open the parts-pack dialog from a
 * local-settings panel. The combo box lists only the entries of the "LaunguageType" value list
 * whose values match an enabled language pack, and each selection change is written straight to
 * Application.SpotPartsTreeLanguage. OnActionMessage stores the open-document count when the
 * settings dialog loads, and the parts-pack button checks that count. The dialog's ReNewPartsPack
 * event rebuilds the combo box, because registering a pack can change which languages are enabled.
 * ImportSettings and ExportSettings do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts;

public class PartsPackSettingPanel : UserControl, ILocalSettingsPanel
{
    private Button buttonPartsPack;
    private ComboBoxWithHeadline languageComboBox;
    private Label label1;
    private Label label2;
    private GroupBox groupBox1;
    private Label label3;
    /// <summary>
    /// Disposed in Dispose; it stays null here.
    /// </summary>
    private Container components = null;
    /// <summary>
    /// Number of open documents, taken from the settings dialog when it loads; while it is zero the
    /// parts-pack dialog may open.
    /// </summary>
    private int countDocuments = 0;

    public PartsPackSettingPanel()
    {
        try
        {
            // If any setup step throws, the catch disposes the half-built control and rethrows, so
            // its child controls are released.
            this.InitializeComponent();
            Application.DpiHelper.SetupDefaultFont((ContainerControl)this);
            this.SetLanguageComboBox();
        }
        catch
        {
            this.Dispose(true);
            throw;
        }
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            if (disposing)
            {
                if (this.components != null)
                    ((IDisposable)this.components).Dispose();
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PartsPackSettingPanel));
        this.buttonPartsPack = new Button();
        this.languageComboBox = new ComboBoxWithHeadline();
        this.label1 = new Label();
        this.label2 = new Label();
        this.groupBox1 = new GroupBox();
        this.label3 = new Label();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        componentResourceManager.ApplyResources((object)this.buttonPartsPack, "buttonPartsPack");
        this.buttonPartsPack.Name = "buttonPartsPack";
        this.buttonPartsPack.UseVisualStyleBackColor = true;
        this.buttonPartsPack.Click += new EventHandler(this.ButtonPartsPack_Click);
        componentResourceManager.ApplyResources((object)this.languageComboBox, "languageComboBox");
        this.languageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        ((ValueBox)this.languageComboBox).Name = "languageComboBox";
        ((ValueBox)this.languageComboBox).SelectedIndexChanged += new EventHandler(this.LanguageComboBox_SelectedIndexChanged);
        componentResourceManager.ApplyResources((object)this.label1, "label1");
        this.label1.Name = "label1";
        componentResourceManager.ApplyResources((object)this.label2, "label2");
        this.label2.Name = "label2";
        componentResourceManager.ApplyResources((object)this.groupBox1, "groupBox1");
        this.groupBox1.Controls.Add((Control)this.label1);
        this.groupBox1.Controls.Add((Control)this.label2);
        this.groupBox1.Controls.Add((Control)this.languageComboBox);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.TabStop = false;
        componentResourceManager.ApplyResources((object)this.label3, "label3");
        this.label3.Name = "label3";
        componentResourceManager.ApplyResources((object)this, "$this");
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.Controls.Add((Control)this.label3);
        this.Controls.Add((Control)this.groupBox1);
        this.Controls.Add((Control)this.buttonPartsPack);
        this.Name = "PartsPackSettingPanel";
        this.groupBox1.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    public SpotPartsTreeLanguage LanguageType
    {
        get
        {
            SpotPartsTreeLanguage spotPartsTreeLanguage = SpotPartsTreeLanguage.JP;
            // With no selection (-1) the first item is read, so the getter reports the top entry
            // rather than failing on a negative index.
            int index = ((ValueBox)this.languageComboBox).SelectedIndex;
            if (index < 0)
                index = 0;
            // Falls back to JP when the item is not a ValueListItem.
            if (((ValueBox)this.languageComboBox).Items[index] is ValueListItem obj)
                spotPartsTreeLanguage = StringConvert.ToEnum<SpotPartsTreeLanguage>(obj.Value);
            return spotPartsTreeLanguage;
        }
        set
        {
            // Items are matched by comparing their Value with the enum name, e.g. EN matches an
            // item whose Value is "EN".
            for (int index = 0; index < ((ValueBox)this.languageComboBox).Items.Count; ++index)
            {
                if (((ValueBox)this.languageComboBox).Items[index] is ValueListItem obj && obj.Value == value.ToString())
                {
                    if (index > -1)
                    {
                        ((ValueBox)this.languageComboBox).SelectedIndex = index;
                        // Setting SelectedIndex above also raises SelectedIndexChanged, which
                        // writes the same setting from the getter.
                        Application.SpotPartsTreeLanguage = value;
                        return;
                    }
                    break;
                }
            }
            ((ValueBox)this.languageComboBox).SelectedIndex = 0;
            // No item matched the requested language, so the first item is shown and the
            // application's default language is stored.
            Application.SpotPartsTreeLanguage = Application.SpotPartsTreeDefaultLanguage;
        }
    }

    public virtual void ImportSettings(LocalSettingsData data)
    {
    }

    public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
    {
    }

    public virtual void UpdatePanel(ILocalSettingsDialog dialog)
    {
        this.LanguageType = Application.SpotPartsTreeLanguage;
    }

    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
    {
        // Only the dialog-loaded message matters here; every other action is ignored.
        if (args.Action != LocalSettingsPanelMessageAction.LocalSettingsDialogLoaded)
            return;
        this.countDocuments = args.Dialog.CountDocuments;
    }

    private void SetLanguageComboBox()
    {
        ValueList valueList = Application.ValueLists["LaunguageType"];
        // Without the value list the combo box keeps whatever it already showed.
        if (valueList == null)
            return;
        List<string> stringList = new List<string>();
        foreach (SpotPartsTreeLanguage language in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
            stringList.Add(language.ToString());
        // The box is enabled for zero or two or more enabled packs; with exactly one there is
        // nothing to choose.
        if (Application.SpotPartsTreeLanguagePack.Enabled && stringList.Count != 1)
        {
            ((Control)this.languageComboBox).Enabled = true;
            ((ValueBox)this.languageComboBox).Items.Clear();
            // Items keep the value list's order; for example, with JP and EN enabled only those
            // two entries are added.
            for (int index = 0; index < valueList.Count; ++index)
            {
                if (stringList.Contains(valueList[index].Value))
                    ((ValueBox)this.languageComboBox).Items.Add((object)valueList[index]);
            }
            this.LanguageType = Application.SpotPartsTreeLanguage;
        }
        else
        {
            // Shows the first value-list entry's name as fixed text in the disabled box.
            this.languageComboBox.Text = valueList[0].Name;
            ((Control)this.languageComboBox).Enabled = false;
        }
    }

    private void ReNewLanguageComboBox(object sender, EventArgs e)
    {
        this.SetLanguageComboBox();
    }

    private void ButtonPartsPack_Click(object sender, EventArgs e)
    {
        // Holds the count from the last dialog-loaded message; any open document shows an
        // information message instead of opening the dialog.
        if (this.countDocuments != 0)
        {
            Application.MessageBox.ShowInformation("部材パックの登録は、すべての図面を閉じてから行ってください。", "部材パック");
        }
        else
        {
            PartsPackDialog form = new PartsPackDialog();
            form.ReNewPartsPack += new EventHandler(this.ReNewLanguageComboBox);
            // The second argument is a key built from the class name and passed along with the
            // dialog.
            Application.ModalDialog.Show((Form)form, nameof(PartsPackSettingPanel) + ".PartsPackDialog.AddPartsPack.Size");
        }
    }

    private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        Application.SpotPartsTreeLanguage = this.LanguageType;
    }
}
