/*
 * A fixed dialog, built in code, that edits a drawing marker's output order. The MarkerOrder
 * setter stores a clone and loads it into the controls; only the OK button writes the controls
 * back into that copy, and the getter returns a clone, so before OK it still gives the values last
 * set. Proplib and CategoryListOrder rebuild the category list whenever set, so they can be given
 * in any order relative to MarkerOrder. Changing the category refills the property choices, and
 * the list button opens a single-choice property dialog whose pick fills the property text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    /// <summary>
    /// The order of a drawing marker's output: only the latest comment or all, where the pins
    /// start and whether they run down, and whether the comments follow a property of the
    /// linked entities (its category and name, typed or picked from the list). Built in code;
    /// it has no designer resources.
    /// </summary>
    public class DataLinkDefineMarkerOrderDialog : Form
    {
        private readonly CheckBox checkBoxCommentByLatest = new CheckBox();
        private readonly Label labelPinOrder = new Label();
        private readonly ComboBox comboBoxPinOrder = new ComboBox();
        private readonly CheckBox checkBoxPinVertical = new CheckBox();
        private readonly CheckBox checkBoxOrderByProperty = new CheckBox();
        private readonly ComboBox comboBoxCategory = new ComboBox();
        private readonly ComboBox comboBoxProperty = new ComboBox();
        private readonly Button buttonSelect = new Button();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();
        /// <summary>
        /// The working copy, written only by ButtonOK_Click.
        /// </summary>
        private DataLinkDrawingMarkerOrder markerOrder = new DataLinkDrawingMarkerOrder();
        /// <summary>
        /// Maps each category to a dictionary of property ID to property name.
        /// </summary>
        private DataLinkPropertyLibrary proplib = new DataLinkPropertyLibrary();
        private IEnumerable<string> categoryListOrder;

        /// <summary>Raised when the rows of the property list opened from this dialog are added.</summary>
        public event EventHandler PropertySelectRowsAdded;

        public DataLinkDefineMarkerOrderDialog()
        {
            this.Text = "並び順";
            this.ClientSize = new Size(340, 232);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;

            this.checkBoxCommentByLatest.Text = "最新のコメントのみ出力する";
            this.checkBoxCommentByLatest.SetBounds(12, 10, 316, 22);
            this.labelPinOrder.Text = "ピンの順序";
            this.labelPinOrder.SetBounds(12, 40, 90, 20);
            this.comboBoxPinOrder.DropDownStyle = ComboBoxStyle.DropDownList;
            // The item index is the PinOrder value: the setter selects it by the enum's integer
            // and OK casts the index back, so these items must stay in enum order.
            this.comboBoxPinOrder.Items.AddRange(new object[] { "設定ファイルの定義", "左上から", "右上から", "左下から", "右下から" });
            this.comboBoxPinOrder.SetBounds(108, 37, 220, 22);
            this.checkBoxPinVertical.Text = "ピンを縦に並べる";
            this.checkBoxPinVertical.SetBounds(12, 66, 316, 22);
            this.checkBoxOrderByProperty.Text = "プロパティでエンティティと対応付ける";
            this.checkBoxOrderByProperty.SetBounds(12, 96, 316, 22);
            // The category, property and list controls are active only while ordering by property
            // is ticked.
            this.checkBoxOrderByProperty.CheckedChanged += (sender, e) => this.UpdateEnabled();
            this.comboBoxCategory.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxCategory.SetBounds(30, 124, 298, 22);
            this.comboBoxCategory.SelectedIndexChanged += (sender, e) => this.UpdatePropertyItems();
            this.comboBoxProperty.SetBounds(30, 152, 216, 22);
            this.buttonSelect.Text = "一覧...";
            this.buttonSelect.SetBounds(252, 151, 76, 24);
            this.buttonSelect.Click += this.ButtonSelect_Click;
            this.buttonOK.Text = "OK";
            this.buttonOK.SetBounds(172, 196, 75, 26);
            this.buttonOK.Click += this.ButtonOK_Click;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.SetBounds(253, 196, 75, 26);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { this.checkBoxCommentByLatest, this.labelPinOrder, this.comboBoxPinOrder, this.checkBoxPinVertical,
                this.checkBoxOrderByProperty, this.comboBoxCategory, this.comboBoxProperty, this.buttonSelect, this.buttonOK, this.buttonCancel });
            // No AcceptButton is set, so Enter does not bypass the property check in
            // ButtonOK_Click.
            this.CancelButton = this.buttonCancel;
            this.MarkerOrder = new DataLinkDrawingMarkerOrder();
        }

        /// <summary>The properties that may be chosen, by category.</summary>
        public DataLinkPropertyLibrary Proplib
        {
            get { return this.proplib; }
            // A null library is replaced by an empty one, so UpdateCategoryItems can always read
            // it.
            set { this.proplib = value ?? new DataLinkPropertyLibrary(); this.UpdateCategoryItems(); }
        }

        /// <summary>The order the categories are listed in.</summary>
        public IEnumerable<string> CategoryListOrder
        {
            get { return this.categoryListOrder; }
            set { this.categoryListOrder = value; this.UpdateCategoryItems(); }
        }

        /// <summary>The order as set in the dialog (a copy).</summary>
        public DataLinkDrawingMarkerOrder MarkerOrder
        {
            get { return this.markerOrder.Clone(); }
            set
            {
                this.markerOrder = value == null ? new DataLinkDrawingMarkerOrder() : value.Clone();
                this.checkBoxCommentByLatest.Checked = this.markerOrder.IsCommentByLatest;
                int pin = (int)this.markerOrder.PinPosOrder;
                // A PinOrder value outside the list falls back to the first item.
                this.comboBoxPinOrder.SelectedIndex = pin >= 0 && pin < this.comboBoxPinOrder.Items.Count ? pin : 0;
                this.checkBoxPinVertical.Checked = this.markerOrder.IsPinVertical;
                this.checkBoxOrderByProperty.Checked = this.markerOrder.IsEntityOrderByProperty;
                this.UpdateCategoryItems();
                // Called even though ticking the box raises CheckedChanged, because an unchanged
                // value raises no event.
                this.UpdateEnabled();
            }
        }

        private void UpdateEnabled()
        {
            bool enabled = this.checkBoxOrderByProperty.Checked;
            this.comboBoxCategory.Enabled = enabled;
            this.comboBoxProperty.Enabled = enabled;
            this.buttonSelect.Enabled = enabled;
        }

        /// <summary>The categories of the library, in CategoryListOrder first, the rest after.</summary>
        private void UpdateCategoryItems()
        {
            // Example: CategoryListOrder ["B", "X", "A"] with library categories A, B, C gives [B,
            // A, C]; "X" is not in the library and is dropped, repeats are skipped.
            List<string> categories = new List<string>();
            if (this.categoryListOrder != null)
            {
                foreach (string category in this.categoryListOrder)
                {
                    if (this.proplib.ContainsCategory(category) && !categories.Contains(category))
                        categories.Add(category);
                }
            }
            foreach (string category in this.proplib.Categories)
            {
                if (!categories.Contains(category))
                    categories.Add(category);
            }
            this.comboBoxCategory.Items.Clear();
            this.comboBoxCategory.Items.AddRange(categories.ToArray());
            int index = categories.IndexOf(this.markerOrder.Category);
            // Selects the stored category, else the first one, else none; a change of index
            // refills the property choices.
            this.comboBoxCategory.SelectedIndex = index >= 0 ? index : (categories.Count > 0 ? 0 : -1);
            // The stored property name is set as text after the category is selected.
            this.comboBoxProperty.Text = this.markerOrder.PropertyName;
        }

        private void UpdatePropertyItems()
        {
            string category = this.comboBoxCategory.SelectedItem as string;
            // The typed text is kept and put back, since clearing the items must not lose a name
            // the user entered.
            string text = this.comboBoxProperty.Text;
            this.comboBoxProperty.Items.Clear();
            Dictionary<string, string> properties;
            if (category != null && this.proplib.CategoryDict.TryGetValue(category, out properties))
            {
                // The drop-down lists property names, the dictionary values, not their IDs.
                foreach (string name in properties.Values)
                    this.comboBoxProperty.Items.Add(name);
            }
            this.comboBoxProperty.Text = text;
        }

        /// <summary>Picks the property from the list of the category's properties.</summary>
        private void ButtonSelect_Click(object sender, EventArgs e)
        {
            string category = this.comboBoxCategory.SelectedItem as string;
            Dictionary<string, string> properties;
            // Nothing opens when no category is selected or the library lacks it.
            if (category == null || !this.proplib.CategoryDict.TryGetValue(category, out properties))
                return;
            PropertyExportPropertySelectDialog dialog = new PropertyExportPropertySelectDialog();
            dialog.OneSelectMode = true;
            dialog.NotTextLinkOnly = true;
            // The dialog gets the category's property IDs, and its rows-added event is passed on
            // through PropertySelectRowsAdded.
            dialog.PropertyIDs = new ValleLia.Tools.StringCollection();
            foreach (string id in properties.Keys)
                dialog.PropertyIDs.Add(id);
            dialog.DataGridViewRowsAdded += (s, args) => this.PropertySelectRowsAdded?.Invoke(s, args);
            if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
                return;
            List<string> selected = dialog.GetSelectPropertyIDs();
            // The first chosen ID is turned back into its name; an ID not in the category is
            // ignored.
            if (selected.Count > 0 && properties.ContainsKey(selected[0]))
                this.comboBoxProperty.Text = properties[selected[0]];
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // A property name is needed only when ordering by property; whitespace alone counts as
            // empty.
            if (this.checkBoxOrderByProperty.Checked && this.comboBoxProperty.Text.Trim().Length == 0)
            {
                Application.MessageBox.ShowError("プロパティを指定してください。", this.Text);
                return;
            }
            this.markerOrder.IsCommentByLatest = this.checkBoxCommentByLatest.Checked;
            // SelectedIndex is -1 when nothing is chosen; Max maps that to the first pin order.
            this.markerOrder.PinPosOrder = (DataLinkDrawingMarkerOrder.PinOrder)System.Math.Max(0, this.comboBoxPinOrder.SelectedIndex);
            this.markerOrder.IsPinVertical = this.checkBoxPinVertical.Checked;
            this.markerOrder.IsEntityOrderByProperty = this.checkBoxOrderByProperty.Checked;
            // With no category selected the stored category is the empty string, not null.
            this.markerOrder.Category = this.comboBoxCategory.SelectedItem as string ?? "";
            this.markerOrder.PropertyName = this.comboBoxProperty.Text.Trim();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
