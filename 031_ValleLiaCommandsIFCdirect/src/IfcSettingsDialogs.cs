/*
 * Builds the modal dialogs used for IFC settings on a shared base form that supplies fixed OK and
 * Cancel buttons and label-plus-text-box rows. The caller fills a dialog before showing it: the
 * used names, the Pset settings or the property set list with the pair being edited. After the
 * dialog returns OK, the caller reads the values back. Validation lives in each derived dialog's
 * OK Click handler. Setting DialogResult to None there cancels the close that the button's own
 * DialogResult would otherwise cause, so the form stays open until the input passes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Tools.IFCdirect;

using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>A small OK/Cancel form, the frame of the settings dialogs below.</summary>
    public class IfcSettingsForm : Form
    {
        /// <summary>
        /// Protected so derived dialogs can attach their validating Click handlers to the same
        /// button the base form places.
        /// </summary>
        protected readonly Button buttonOK;
        protected readonly Button buttonCancel;

        public IfcSettingsForm(int width, int height)
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(width, height);
            // Both buttons are placed from the client size, 88 px apart and 34 px above the
            // bottom; for 400 x 110 that puts OK at (224, 76) and Cancel at (312, 76).
            this.buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(width - 176, height - 34) };
            this.buttonCancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(width - 88, height - 34) };
            // Enter presses OK (running its validation) and Esc presses Cancel.
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
        }

        /// <summary>
        /// The label sits 4 px lower than the box to line up with its text, and the box runs from x
        /// 120 to 12 px short of the right edge (400 - 132 = 268 wide, ending at 388); ClientSize
        /// must already be set, which the base constructor does.
        /// </summary>
        protected TextBox AddTextBox(string label, int y)
        {
            this.Controls.Add(new Label { Text = label, Location = new Point(12, y + 4), AutoSize = true });
            TextBox textBox = new TextBox { Location = new Point(120, y), Width = this.ClientSize.Width - 132 };
            this.Controls.Add(textBox);
            return textBox;
        }
    }

    /// <summary>
    /// The name and comment of an export setting set. OK needs a name that no other set has.
    /// </summary>
    public class IFCExportSaveSetNameDialog : IfcSettingsForm
    {
        private readonly TextBox textBoxName;
        private readonly TextBox textBoxComment;

        /// <summary>The names of the other sets.</summary>
        public List<string> UsedSettingName = new List<string>();

        public IFCExportSaveSetNameDialog()
            : base(400, 110)
        {
            this.Text = "設定名";
            this.textBoxName = AddTextBox("設定名", 12);
            this.textBoxComment = AddTextBox("コメント", 40);
            this.buttonOK.Click += this.ButtonOK_Click;
        }

        public string SettingName
        {
            // Trimmed on read, so a name of only spaces counts as empty and " A " is compared as
            // "A".
            get { return this.textBoxName.Text.Trim(); }
            set { this.textBoxName.Text = value; }
        }

        public string Comment
        {
            get { return this.textBoxComment.Text; }
            set { this.textBoxComment.Text = value; }
        }

        /// <summary>
        /// Runs before the form closes; the empty check comes first, and the duplicate check is an
        /// exact, case-sensitive match against the trimmed name.
        /// </summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.SettingName))
            {
                ValleLia.Application.MessageBox.ShowError("設定名を入力してください。");
                this.DialogResult = DialogResult.None;
            }
            else if (this.UsedSettingName != null && this.UsedSettingName.Contains(this.SettingName))
            {
                ValleLia.Application.MessageBox.ShowError("同じ設定名が既にあります。");
                this.DialogResult = DialogResult.None;
            }
        }
    }

    /// <summary>
    /// Which property sets an IFC export writes: the program's own sets (with their name
    /// prefix), the sets an import kept, the light distribution and the user sets.
    /// </summary>
    public class ExportSettingsPsetDialog : IfcSettingsForm
    {
        private readonly Command command;
        private readonly TextBox textBoxPrefix;
        private readonly CheckBox[] checkBoxes;
        /// <summary>
        /// The order of these ten labels must match the values array in SetSettings and the indexes
        /// 0 to 9 in GetSettings; the count also fixes the form height.
        /// </summary>
        private static readonly string[] labels = { "部材データ", "カスタムプロパティ", "ゾーン", "システム", "配光データ", "製作", "防火区画貫通", "取込時の属性", "照明計算", "ユーザー属性" };

        public ExportSettingsPsetDialog(Command command)
            : base(360, 80 + 24 * 10)
        {
            this.command = command;
            this.Text = "IFC属性";
            this.textBoxPrefix = AddTextBox("接頭辞", 12);
            this.checkBoxes = new CheckBox[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                this.checkBoxes[i] = new CheckBox { Text = labels[i], Location = new Point(12, 42 + 24 * i), AutoSize = true };
                this.Controls.Add(this.checkBoxes[i]);
            }
        }

        public void SetSettings(ExportSettings_Pset settings)
        {
            // Copies each flag into the check box at the same index; settings must not be null.
            this.textBoxPrefix.Text = settings.PrefixRebroPset;
            bool[] values = { settings.SaveRebroPset_PartsData, settings.SaveRebroPset_CustomProperty, settings.SaveRebroPset_Zone,
                settings.SaveRebroPset_System, settings.SaveRebroPset_LightDistribution, settings.SaveRebroPset_Fabrication,
                settings.SaveRebroPset_FireCompartmentPenetration, settings.SaveImportPset, settings.SaveLuminousPlannerPset, settings.SaveUserPset };
            for (int i = 0; i < values.Length; i++)
            {
                this.checkBoxes[i].Checked = values[i];
            }
        }

        public void GetSettings(ExportSettings_Pset settings)
        {
            // Writes the values back into the given object, normally after OK; the prefix is
            // stored untrimmed.
            settings.PrefixRebroPset = this.textBoxPrefix.Text;
            settings.SaveRebroPset_PartsData = this.checkBoxes[0].Checked;
            settings.SaveRebroPset_CustomProperty = this.checkBoxes[1].Checked;
            settings.SaveRebroPset_Zone = this.checkBoxes[2].Checked;
            settings.SaveRebroPset_System = this.checkBoxes[3].Checked;
            settings.SaveRebroPset_LightDistribution = this.checkBoxes[4].Checked;
            settings.SaveRebroPset_Fabrication = this.checkBoxes[5].Checked;
            settings.SaveRebroPset_FireCompartmentPenetration = this.checkBoxes[6].Checked;
            settings.SaveImportPset = this.checkBoxes[7].Checked;
            settings.SaveLuminousPlannerPset = this.checkBoxes[8].Checked;
            settings.SaveUserPset = this.checkBoxes[9].Checked;
        }
    }

    /// <summary>
    /// A property set item an import reads: the set's name and the item's name, picked from or
    /// typed beside the items already listed. OK needs both names and a pair not listed yet
    /// (other than the one being edited, BfPsetName/BfItemName).
    /// </summary>
    public class ImportSettingsPsetDialog : IfcSettingsForm
    {
        private readonly ComboBox comboPsetName;
        private readonly ComboBox comboItemName;
        /// <summary>
        /// Starts empty so the duplicate check in the OK handler works even if SetPropertySetList
        /// is never called.
        /// </summary>
        private IfcPropertySetList propertySetList = new IfcPropertySetList();

        /// <summary>
        /// The pair under edit, left null when adding an item; only this exact pair may be kept
        /// without a duplicate error.
        /// </summary>
        public string BfPsetName;
        public string BfItemName;

        public ImportSettingsPsetDialog()
            : base(400, 110)
        {
            this.Text = "Pset";
            this.Controls.Add(new Label { Text = "Pset名", Location = new Point(12, 16), AutoSize = true });
            // The default DropDown style lets the user pick a listed name or type a new one.
            this.comboPsetName = new ComboBox { Location = new Point(120, 12), Width = 268 };
            this.Controls.Add(new Label { Text = "項目名", Location = new Point(12, 44), AutoSize = true });
            this.comboItemName = new ComboBox { Location = new Point(120, 40), Width = 268 };
            this.Controls.Add(this.comboPsetName);
            this.Controls.Add(this.comboItemName);
            this.buttonOK.Click += this.ButtonOK_Click;
        }

        public string PsetName
        {
            get { return this.comboPsetName.Text.Trim(); }
            set { this.comboPsetName.Text = value; }
        }

        public string ItemName
        {
            get { return this.comboItemName.Text.Trim(); }
            set { this.comboItemName.Text = value; }
        }

        /// <summary>
        /// A null list is replaced by an empty one. Each combo gets distinct names in list order,
        /// and the two are not linked. Entries (A,x), (A,y), (B,x) give Pset names A, B and item
        /// names x, y, and the item combo offers every item whatever Pset is chosen.
        /// </summary>
        public void SetPropertySetList(IfcPropertySetList list)
        {
            this.propertySetList = list ?? new IfcPropertySetList();
            this.comboPsetName.Items.Clear();
            this.comboItemName.Items.Clear();
            for (int i = 0; i < this.propertySetList.Count; i++)
            {
                if (!this.comboPsetName.Items.Contains(this.propertySetList[i].PsetName))
                {
                    this.comboPsetName.Items.Add(this.propertySetList[i].PsetName);
                }
                if (!this.comboItemName.Items.Contains(this.propertySetList[i].ItemName))
                {
                    this.comboItemName.Items.Add(this.propertySetList[i].ItemName);
                }
            }
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Compares the trimmed entries with the stored pair, so re-confirming an unchanged
            // item passes the lookup below.
            bool isSame = this.PsetName == this.BfPsetName && this.ItemName == this.BfItemName;
            if (string.IsNullOrEmpty(this.PsetName) || string.IsNullOrEmpty(this.ItemName))
            {
                ValleLia.Application.MessageBox.ShowError("Pset名と項目名を入力してください。");
                this.DialogResult = DialogResult.None;
            }
            else if (!isSame && this.propertySetList.Contains(this.PsetName, this.ItemName))
            {
                ValleLia.Application.MessageBox.ShowError("同じPsetの項目が既にあります。");
                this.DialogResult = DialogResult.None;
            }
        }
    }
}
