/*
 * Collects the inputs for one option support: weight, two lengths, three materials, an insert and
 * two anchors. A caller fills the drop-down lists with SetMaterialBComboBox, SetMaterialCComboBox,
 * SetInsertComboBox and SetAnchorComboBox, calls SetPanelType to show only titled rows stacked
 * upward, and reads results through the properties. Rows hidden by SetPanelType have an empty
 * Title, which the LengthH, MaterialB, MaterialC, Insert and Anchor getters test to return 0 or an
 * empty string instead of a leftover value. Material A is chosen in a separate steel size dialog
 * opened on drop-down and written back as key-hyphen-size text. Pressing OK runs FormClosing
 * validation on the visible boxes and then raises DialogClosing so the owner can reject a
 * duplicate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = ValleLia.Application.MessageBox;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Carries one flag back from DialogClosing handlers; any handler that sets Cancel to true
    /// keeps the dialog open with a duplicate-value error.
    /// </summary>
    public class OptionSupportSelectionAddDialogClosingEventArgs : EventArgs
    {
        private bool cancel;
        public bool Cancel { get => cancel; set => cancel = value; }

        public OptionSupportSelectionAddDialogClosingEventArgs()
        {
        }
    }

    public delegate void OptionSupportSelectionAddDialogClosingEventHandler(object sender, OptionSupportSelectionAddDialogClosingEventArgs e);

    public partial class OptionSupportSelectionAddDialog : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Steel type keys passed unchanged to each steel size dialog opened from material A.
        /// </summary>
        private string steelTypeKeys;
        /// <summary>
        /// Raised only after a closing with OK passes the empty and non-positive checks; handlers
        /// report a duplicate by setting Cancel.
        /// </summary>
        public event OptionSupportSelectionAddDialogClosingEventHandler DialogClosing;

        public Double Weight
        {
            get => weightTextBox.ValueDouble;
            set => weightTextBox.ValueDouble = value;
        }
        public Double LengthL
        {
            get => lengthLTextBox.ValueDouble;
            set => lengthLTextBox.ValueDouble = value;
        }
        /// <summary>
        /// Returns 0 while lengthH has no title, which is how SetPanelType marks a hidden row, so
        /// text left in a hidden box is ignored. Weight and LengthL have no such check.
        /// </summary>
        public Double LengthH
        {
            get
            {
                if (!string.IsNullOrEmpty(lengthHTextBox.Title))
                {
                    return lengthHTextBox.ValueDouble;
                }
                else
                {
                    return 0;
                }
            }
            set => lengthHTextBox.ValueDouble = value;
        }
        public String MaterialA
        {
            get => materialAComboBox.Value;
            set => materialAComboBox.Value = value;
        }
        /// <summary>
        /// Returns an empty string for a hidden, untitled row; MaterialC follows the same rule.
        /// </summary>
        public String MaterialB
        {
            get
            {
                if (!string.IsNullOrEmpty(materialBComboBox.Title))
                {
                    return materialBComboBox.Value;
                }
                else
                {
                    return "";
                }
            }
            set => materialBComboBox.Value = value;
        }
        public String MaterialC
        {
            get
            {
                if (!string.IsNullOrEmpty(materialCComboBox.Title))
                {
                    return materialCComboBox.Value;
                }
                else
                {
                    return "";
                }
            }
            set => materialCComboBox.Value = value;
        }
        /// <summary>
        /// Text form is quantity-hyphen-size, e.g. quantity "2" and size "S" read as "2-S"; the
        /// parsing rules are in GetInsertAnchorValueCommon and SetInsertAnchorValueCommon.
        /// </summary>
        public String Insert
        {
            get => GetInsertAnchorValueCommon(insertQuantityComboBox, insertValueComboBox);
            set => SetInsertAnchorValueCommon(insertQuantityComboBox, insertValueComboBox, value);
        }
        public String Anchor1
        {
            get => GetInsertAnchorValueCommon(anchor1QuantityComboBox, anchor1ValueComboBox);
            set => SetInsertAnchorValueCommon(anchor1QuantityComboBox, anchor1ValueComboBox, value);
        }
        public String Anchor2
        {
            get => GetInsertAnchorValueCommon(anchor2QuantityComboBox, anchor2ValueComboBox);
            set => SetInsertAnchorValueCommon(anchor2QuantityComboBox, anchor2ValueComboBox, value);
        }

        /// <summary>
        /// Disposes the half-built form before rethrowing, so a failure in InitializeComponent or
        /// the font setup does not leave the already created controls undisposed.
        /// </summary>
        public OptionSupportSelectionAddDialog(string steelTypeKeys)
        {
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.steelTypeKeys = steelTypeKeys;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Forwards the sender unchanged; with no subscribers nothing is invoked and the args keep
        /// Cancel false, so the closing goes ahead.
        /// </summary>
        protected void OnDialogClosing(object sender, OptionSupportSelectionAddDialogClosingEventArgs e)
        {
            DialogClosing?.Invoke(sender, e);
        }

        /// <summary>
        /// Replaces rather than appends the material B choices; SetMaterialCComboBox works the same
        /// way for material C.
        /// </summary>
        public void SetMaterialBComboBox(List<String> valueList)
        {
            materialBComboBox.Items.Clear();
            materialBComboBox.Items.AddRange(valueList);
        }

        public void SetMaterialCComboBox(List<String> valueList)
        {
            materialCComboBox.Items.Clear();
            materialCComboBox.Items.AddRange(valueList);
        }

        /// <summary>
        /// Replaces both lists and preselects the first quantity entry. An Insert value without a
        /// hyphen also selects this first entry, and the getter drops the quantity only when it is
        /// empty or spaces, so such values read back unchanged only if the first entry is blank.
        /// </summary>
        public void SetInsertComboBox(List<String> quantityList, List<String> valueList)
        {
            insertQuantityComboBox.Items.Clear();
            insertQuantityComboBox.Items.AddRange(quantityList);
            insertQuantityComboBox.SelectedIndex = 0;

            insertValueComboBox.Items.Clear();
            insertValueComboBox.Items.AddRange(valueList);
        }

        /// <summary>
        /// The same quantity and value lists fill both anchor rows, each with its first quantity
        /// preselected.
        /// </summary>
        public void SetAnchorComboBox(List<String> quantityList, List<String> valueList)
        {
            anchor1QuantityComboBox.Items.Clear();
            anchor1QuantityComboBox.Items.AddRange(quantityList);
            anchor1QuantityComboBox.SelectedIndex = 0;

            anchor2QuantityComboBox.Items.Clear();
            anchor2QuantityComboBox.Items.AddRange(quantityList);
            anchor2QuantityComboBox.SelectedIndex = 0;

            anchor1ValueComboBox.Items.Clear();
            anchor1ValueComboBox.Items.AddRange(valueList);

            anchor2ValueComboBox.Items.Clear();
            anchor2ValueComboBox.Items.AddRange(valueList);
        }

        /// <summary>
        /// Shows one row per non-empty title, moves the shown rows onto the existing Y positions in
        /// order (weight and lengths, materials, insert, anchors), then shrinks the form by one row
        /// height per unused slot. Nothing changes if any list is null.
        /// </summary>
        public void SetPanelType(List<String> primaryKeyTitles,
                                 List<String> materialTitles,
                                 List<String> insertTitles,
                                 List<String> anchorTitles)
        {
            if (primaryKeyTitles != null &&
                materialTitles != null &&
                insertTitles != null &&
                anchorTitles != null)
            {
                // Nine slot positions read from the current layout. The counts must fit the boxes,
                // at most 3 primary, 3 material, 1 insert and 2 anchor titles, or indexing throws.
                // Because positions are read live, a second call starts from the previous
                // arrangement and shrinks the form again.
                List<Int32> locationYList = new List<Int32>();
                locationYList.Add(weightTextBox.Location.Y);
                locationYList.Add(lengthLTextBox.Location.Y);
                locationYList.Add(lengthHTextBox.Location.Y);
                locationYList.Add(materialAComboBox.Location.Y);
                locationYList.Add(materialBComboBox.Location.Y);
                locationYList.Add(materialCComboBox.Location.Y);
                locationYList.Add(insertQuantityComboBox.Location.Y);
                locationYList.Add(anchor1QuantityComboBox.Location.Y);
                locationYList.Add(anchor2QuantityComboBox.Location.Y);

                List<ValueBox> lengthValueBoxes = new List<ValueBox>();
                lengthValueBoxes.Add(weightTextBox);
                lengthValueBoxes.Add(lengthLTextBox);
                lengthValueBoxes.Add(lengthHTextBox);

                List<ValueBox> materialValueBoxes = new List<ValueBox>();
                materialValueBoxes.Add(materialAComboBox);
                materialValueBoxes.Add(materialBComboBox);
                materialValueBoxes.Add(materialCComboBox);

                List<ValueBox> insertValueBoxes = new List<ValueBox>();
                insertValueBoxes.Add(insertQuantityComboBox);
                insertValueBoxes.Add(insertValueComboBox);

                List<ValueBox> anchorValueBoxes = new List<ValueBox>();
                anchorValueBoxes.Add(anchor1QuantityComboBox);
                anchorValueBoxes.Add(anchor1ValueComboBox);
                anchorValueBoxes.Add(anchor2QuantityComboBox);
                anchorValueBoxes.Add(anchor2ValueComboBox);

                // index is the next free slot and is shared by all four groups, so each shown row
                // lands directly under the previous one. An empty title still consumes a slot
                // while hiding its box.
                Int32 index = 0;
                for (Int32 i = 0; i < primaryKeyTitles.Count; i++)
                {
                    SetValueBoxVisibleAndTitle(lengthValueBoxes[i], primaryKeyTitles[i]);
                    lengthValueBoxes[i].Location = new Point(lengthValueBoxes[i].Location.X, locationYList[index]);
                    index++;
                }
                for (Int32 i = primaryKeyTitles.Count; i < lengthValueBoxes.Count; i++)
                {
                    SetValueBoxVisibleAndTitle(lengthValueBoxes[i], null);
                }

                for (Int32 i = 0; i < materialTitles.Count; i++)
                {
                    SetValueBoxVisibleAndTitle(materialValueBoxes[i], materialTitles[i]);
                    materialValueBoxes[i].Location = new Point(materialValueBoxes[i].Location.X, locationYList[index]);
                    index++;
                }
                for (Int32 i = materialTitles.Count; i < materialValueBoxes.Count; i++)
                {
                    SetValueBoxVisibleAndTitle(materialValueBoxes[i], null);
                }

                Int32 count = 0;
                // Steps by two because each insert or anchor row is a quantity box followed by its
                // value box; only the quantity box gets the title and visibility, and both boxes
                // move to the same slot. count walks the titles at half the rate of i.
                for (Int32 i = 0; i < insertTitles.Count * 2; i = i + 2)
                {
                    SetValueBoxVisibleAndTitle(insertValueBoxes[i], insertTitles[count]);
                    insertValueBoxes[i].Location = new Point(insertValueBoxes[i].Location.X, locationYList[index]);
                    insertValueBoxes[i + 1].Location = new Point(insertValueBoxes[i + 1].Location.X, locationYList[index]);
                    index++;
                    count++;
                }
                // Hides both boxes of every unused pair; e.g. with one anchor title the anchor
                // loop starts at 2 and hides the anchor2 quantity and value boxes.
                for (Int32 i = insertTitles.Count * 2; i < insertValueBoxes.Count; i++)
                {
                    SetValueBoxVisibleAndTitle(insertValueBoxes[i], null);
                }

                count = 0;
                for (Int32 i = 0; i < anchorTitles.Count * 2; i = i + 2)
                {
                    SetValueBoxVisibleAndTitle(anchorValueBoxes[i], anchorTitles[count]);
                    anchorValueBoxes[i].Location = new Point(anchorValueBoxes[i].Location.X, locationYList[index]);
                    anchorValueBoxes[i + 1].Location = new Point(anchorValueBoxes[i + 1].Location.X, locationYList[index]);
                    index++;
                    count++;
                }
                for (Int32 i = anchorTitles.Count * 2; i < anchorValueBoxes.Count; i++)
                {
                    SetValueBoxVisibleAndTitle(anchorValueBoxes[i], null);
                }

                // Worked example: 2 primary, 1 material, 1 insert and 2 anchor titles use 6 slots,
                // so the form shrinks by (9 - 6) times the weight box height. Hidden boxes keep
                // their old positions.
                Int32 itemHeight = weightTextBox.Height;
                Int32 removeCount = (locationYList.Count - index) * itemHeight;
                this.Height = this.Height - removeCount;
            }
        }

        /// <summary>
        /// Registers every box, shown or hidden, in group 0 in top-to-bottom order, each quantity
        /// box before its value box.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(weightTextBox, 0);
            list.Add(lengthLTextBox, 0);
            list.Add(lengthHTextBox, 0);
            list.Add(materialAComboBox, 0);
            list.Add(materialBComboBox, 0);
            list.Add(materialCComboBox, 0);
            list.Add(insertQuantityComboBox, 0);
            list.Add(insertValueComboBox, 0);
            list.Add(anchor1QuantityComboBox, 0);
            list.Add(anchor1ValueComboBox, 0);
            list.Add(anchor2QuantityComboBox, 0);
            list.Add(anchor2ValueComboBox, 0);
        }

        /// <summary>
        /// A null or empty text hides the box and clears its Title; that cleared Title is what the
        /// property getters and GetInsertAnchorValueCommon test to treat the row as absent.
        /// </summary>
        private void SetValueBoxVisibleAndTitle(ValueBox valueBox, String text)
        {
            if (valueBox != null)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    valueBox.Visible = true;
                    valueBox.Title = text;
                }
                else
                {
                    valueBox.Visible = false;
                    valueBox.Title = "";
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the row is untitled; a quantity of only spaces, e.g. " ",
        /// yields just the size, otherwise quantity "2" and size "S" give "2-S".
        /// </summary>
        private String GetInsertAnchorValueCommon(ValueBox quantity, ValueBox size)
        {
            if ((quantity != null) && (size != null))
            {
                if (!string.IsNullOrEmpty(quantity.Title))
                {
                    String empty = "";
                    String space = " ";
                    if (!string.IsNullOrEmpty(quantity.Value.Replace(space, empty)))
                    {
                        String hyphen = "-";
                        return quantity.Value + hyphen + size.Value;
                    }
                    else
                    {
                        return size.Value;
                    }
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Splits on every hyphen: "2-S" sets quantity 2 and size S; "S" selects the first quantity
        /// and sets size S; null, empty, or three or more parts such as "2-S-1" change nothing, so
        /// a size containing a hyphen cannot be restored this way.
        /// </summary>
        private void SetInsertAnchorValueCommon(ValueBox quantity, ValueBox size, String value)
        {
            if ((quantity != null) && (size != null))
            {
                if (!string.IsNullOrEmpty(value))
                {
                    String hyphen = "-";
                    String[] values = value.Split(Convert.ToChar(hyphen));

                    int length = values.Length;

                    if (length == 2)
                    {
                        quantity.Value = values[0];
                        size.Value = values[1];
                    }
                    else if ((length == 1))
                    {
                        quantity.SelectedIndex = 0;
                        size.Value = values[0];
                    }
                }
            }
        }

        /// <summary>
        /// Opens the steel size picker in place of a list, keeping its own size and placing it like
        /// a drop-down under material A in screen coordinates. If the current value splits into
        /// exactly two parts on the hyphen, they preselect the key and size. The picker is shown
        /// with this form as owner, and its result arrives in
        /// SupportCreateSteelSizeSelectDialogClosed.
        /// </summary>
        private void MaterialAComboBox_DropDown(object sender, EventArgs e)
        {
            OptionSupportSelectionSteelSizeSelectDialog form = new OptionSupportSelectionSteelSizeSelectDialog(this.steelTypeKeys);
            System.Drawing.Size size = form.Size;
            Rectangle rec = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.materialAComboBox.Bounds), size);
            form.Bounds = rec;
            form.Closed += new EventHandler(this.SupportCreateSteelSizeSelectDialogClosed);
            String lastValue = this.materialAComboBox.Value;
            if (!string.IsNullOrEmpty(lastValue))
            {
                char[] hyphen = { '-' };
                String[] values = lastValue.Split(hyphen);

                if (values.Length == 2)
                {
                    String lastKey = values[0];
                    SteelSizeTable.Item lastSize = SteelSizeTable.Item.Parse(values[1]);
                    form.SelectedSteelTypeKey = lastKey;
                    form.SelectedSteelSize = lastSize;
                }
            }
            form.Show(this);
        }

        /// <summary>
        /// Writes the picker's current key and size back as key-hyphen-size whenever the picker
        /// closes, with JIS turned off before ToRoundString formats the size.
        /// </summary>
        private void SupportCreateSteelSizeSelectDialogClosed(object sender, EventArgs e)
        {
            OptionSupportSelectionSteelSizeSelectDialog form = sender as OptionSupportSelectionSteelSizeSelectDialog;
            if (form != null)
            {
                SteelSizeTable.Item selectedSteelSize = form.SelectedSteelSize;
                selectedSteelSize.JIS = false;
                materialAComboBox.Value = form.SelectedSteelTypeKey + "-" + selectedSteelSize.ToRoundString(false);
            }
        }

        /// <summary>
        /// Validation runs only when DialogResult is OK; Cancel or any other result closes without
        /// checks.
        /// </summary>
        private void OptionSupportSelectionAddDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if ((this.DialogResult == DialogResult.OK) && (e != null))
            {
                // Checks direct child controls in collection order and stops at the first failure:
                // an empty visible box, or an INT box (weight and lengths) holding 0 or less, e.g.
                // 0 or -5, reported with its title. Hidden rows are skipped.
                foreach (Control control in this.Controls)
                {
                    ValueBox valueBox = control as ValueBox;
                    if ((valueBox != null) && valueBox.Visible)
                    {
                        if (string.IsNullOrEmpty(valueBox.Value))
                        {
                            MessageBox.ShowError("未入力の項目があります。", this.Text);
                            e.Cancel = true;
                            return;
                        }
                        if ((valueBox.ValueType == ValleLia.Forms.Controls.ValueType.INT) && (0 >= valueBox.ValueDouble))
                        {
                            MessageBox.ShowError(string.Format("{0}に0以下の値が設定されています。", valueBox.Title), this.Text);
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                // Only after every visible box passes is the owner asked, through DialogClosing,
                // whether the entry duplicates an existing one; a Cancel from any handler keeps
                // the dialog open.
                OptionSupportSelectionAddDialogClosingEventArgs eventArgs = new OptionSupportSelectionAddDialogClosingEventArgs();
                OnDialogClosing(this, eventArgs);
                if (eventArgs.Cancel)
                {
                    MessageBox.ShowError("既に同じ値が設定されています。", this.Text);
                    e.Cancel = true;
                }
            }
        }
    }
}
