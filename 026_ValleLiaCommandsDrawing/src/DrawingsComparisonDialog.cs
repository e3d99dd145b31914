/*
 * Lets the user pick a "before" and an "after" drawing source for a comparison. The two combo
 * boxes hold the same entries, with item data in the form "id|name": the current document, each
 * distinct layer file, then each external reference. The caller reads the choice back through the
 * ID and file-name properties, and SetBeforeFile/SetAfterFile preselect entries by matching both
 * parts. On closing with OK, the form refuses a pair where both boxes point at the same entry.
 */
namespace ValleLia.Commands.Drawing
{
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Document = ValleLia.Databases.Document;

    public partial class DrawingsComparisonDialog : Form
    {
        private Container components;
        /// <summary>
        /// Source of the document name, layers, external references and document used to fill the
        /// lists and open the search dialog; set once in the constructor.
        /// </summary>
        private Command command;

        public DrawingsComparisonDialog(Command com)
        {
            // Stays false until the whole setup has run, so the finally block disposes a
            // half-built form if any step throws.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.command = com;
                // Collects each non-empty layer file name once, so layers sharing a file produce a
                // single combo entry.
                StringCollection items = new StringCollection();
                foreach (Layer layer in this.command.Layers.LayerCollection)
                {
                    if (!string.IsNullOrEmpty(layer.Filename) && !items.Contains(layer.Filename))
                    {
                        items.Add(layer.Filename);
                    }
                }
                // The three image keys tag each entry's kind (current file, layer file, external
                // reference); the same ImageList is shared by both combo boxes.
                string[] keys = new string[] { "file_reb", "Cmd.Drawing.LayersSetting", "External" };
                ImageList list = ValleLia.Application.Images.CreateSmallIconList(keys);
                this.beforeComboBox.ImageList = list;
                this.afterComboBox.ImageList = list;
                // Entry 0 of both boxes is always the current document, with ID 0 in its item
                // data, so index 0 is a valid fallback elsewhere.
                this.beforeComboBox.AddItem(this.command.DocumentName + "(現在の図面)", "file_reb", "0|" + this.command.DocumentName + "(現在の図面)");
                this.afterComboBox.AddItem(this.command.DocumentName + "(現在の図面)", "file_reb", "0|" + this.command.DocumentName + "(現在の図面)");
                foreach (string str2 in items)
                {
                    string str4 = "Cmd.Drawing.LayersSetting";
                    string str5 = "0|" + str2;
                    this.beforeComboBox.AddItem(str2, str4, str5);
                    this.afterComboBox.AddItem(str2, str4, str5);
                }
                // External references carry their setting ID instead of 0, so an external
                // reference and a layer file with the same name still parse to different IDs.
                foreach (ExternalReferenceDatabases.Item item2 in this.command.ExternalReferenceDatabases)
                {
                    string itemData = item2.SettingItem.ID.ToString() + "|" + item2.SettingItem.Name;
                    string imageKey = "External";
                    string text = item2.SettingItem.Name + "(外部参照)";
                    this.beforeComboBox.AddItem(text, imageKey, itemData);
                    this.afterComboBox.AddItem(text, imageKey, itemData);
                }
                // Defaults to "current drawing vs. next entry": with at least one layer file or
                // reference, before is index 0 and after is index 1; with none, both are 0 and OK
                // will be refused until the user changes one.
                this.beforeComboBox.SelectedIndex = 0;
                if (this.afterComboBox.Items.Count >= 2)
                {
                    this.afterComboBox.SelectedIndex = 1;
                }
                else
                {
                    this.afterComboBox.SelectedIndex = 0;
                }
                this.beforeColorBox.BackColor = ValleLia.Application.SystemColors.DrawingsComparisonDelete;
                this.afterColorBox.BackColor = ValleLia.Application.SystemColors.DrawingsComparisonAdd;
                // Maximum and minimum share the designed height, so the form can only be resized
                // horizontally, up to a width of 0xfa0 (4000).
                Size size = new Size(0xfa0, this.Height);
                base.MaximumSize = size;
                // The minimum width is three quarters of the designed width, e.g. 400 gives 300.
                Size size2 = new Size((this.Width * 3) / 4, size.Height);
                base.MinimumSize = size2;
                // Keeps the form reachable up to this point; the same call closes most members
                // below.
                GC.KeepAlive(this);
                initialized = true;
            }
            finally
            {
                // Runs only when an exception escaped the try block, releasing the window handle
                // and controls created so far.
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// When the dialog closes with OK, both boxes are checked for the same selection. Since
        /// they hold identical lists in the same order, equal indexes mean the same source; the
        /// error message is shown and the close is cancelled so the user can choose again. Cancel
        /// closes without this check.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (base.DialogResult == DialogResult.OK)
            {
                int selectedIndex = this.afterComboBox.SelectedIndex;
                if (this.beforeComboBox.SelectedIndex == selectedIndex)
                {
                    ValleLia.Application.MessageBox.ShowError("同じファイル名は指定できません。", base.Text);
                    e.Cancel = true;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads the number before the first '|' of the selected entry's item data: 0 for the
        /// current document or a layer file, the setting ID for an external reference. Returns
        /// uint.MaxValue when nothing is selected.
        /// </summary>
        public uint BeforeExternalID
        {
            get
            {
                if (this.beforeComboBox.SelectedIndex >= 0)
                {
                    string itemData;
                    ImageComboBox comboBox = this.beforeComboBox;
                    if (this.beforeComboBox.SelectedIndex < comboBox.Items.Count)
                    {
                        itemData = (string)this.beforeComboBox.GetItemData(this.beforeComboBox.SelectedIndex);
                        uint externalId = StringConvert.ToUInt32(itemData.Substring(0, itemData.IndexOf('|')));
                        GC.KeepAlive(this);
                        return externalId;
                    }
                }
                GC.KeepAlive(this);
                return uint.MaxValue;
            }
        }

        /// <summary>
        /// Returns everything after the first '|' of the selected entry's item data, so a name that
        /// itself contains '|' comes back whole; e.g. "0|a|b" gives "a|b". An empty string means no
        /// selection.
        /// </summary>
        public string BeforeLayerFileName
        {
            get
            {
                if (this.beforeComboBox.SelectedIndex >= 0)
                {
                    ImageComboBox comboBox = this.beforeComboBox;
                    if (this.beforeComboBox.SelectedIndex < comboBox.Items.Count)
                    {
                        string itemData = (string)this.beforeComboBox.GetItemData(this.beforeComboBox.SelectedIndex);
                        string str2 = itemData.Substring(itemData.IndexOf('|') + 1);
                        GC.KeepAlive(this);
                        return str2;
                    }
                }
                GC.KeepAlive(this);
                return "";
            }
        }

        /// <summary>
        /// Same parsing as BeforeExternalID, applied to the after box.
        /// </summary>
        public uint AfterExternalID
        {
            get
            {
                if (this.afterComboBox.SelectedIndex >= 0)
                {
                    string itemData;
                    ImageComboBox comboBox = this.afterComboBox;
                    if (this.afterComboBox.SelectedIndex < comboBox.Items.Count)
                    {
                        itemData = (string)this.afterComboBox.GetItemData(this.afterComboBox.SelectedIndex);
                        uint externalId = StringConvert.ToUInt32(itemData.Substring(0, itemData.IndexOf('|')));
                        GC.KeepAlive(this);
                        return externalId;
                    }
                }
                GC.KeepAlive(this);
                return uint.MaxValue;
            }
        }

        /// <summary>
        /// Same parsing as BeforeLayerFileName, applied to the after box.
        /// </summary>
        public string AfterLayerFileName
        {
            get
            {
                if (this.afterComboBox.SelectedIndex >= 0)
                {
                    ImageComboBox comboBox = this.afterComboBox;
                    if (this.afterComboBox.SelectedIndex < comboBox.Items.Count)
                    {
                        string itemData = (string)this.afterComboBox.GetItemData(this.afterComboBox.SelectedIndex);
                        string str2 = itemData.Substring(itemData.IndexOf('|') + 1);
                        GC.KeepAlive(this);
                        return str2;
                    }
                }
                GC.KeepAlive(this);
                return "";
            }
        }

        /// <summary>
        /// Selects the first before entry whose ID and name both match the arguments. With no
        /// match, selection falls back to index 0 (the current document). For example, (0, "x.dat")
        /// picks the layer entry "0|x.dat", while (5, "x.dat") matches only an external reference
        /// with ID 5 and that name.
        /// </summary>
        public void SetBeforeFile(uint externalID, string fileName)
        {
            int selectedIndex = 0;
            for (int index = 0; index < this.beforeComboBox.Items.Count; index++)
            {
                string itemText = this.beforeComboBox.GetItemData(index) as string;
                if (!string.IsNullOrEmpty(itemText))
                {
                    uint itemExternalId = StringConvert.ToUInt32(itemText.Substring(0, itemText.IndexOf('|')));
                    string str = itemText.Substring(itemText.IndexOf('|') + 1);
                    // Both parts must match, since a layer file and an external reference can
                    // share a name.
                    if ((itemExternalId == externalID) && (str == fileName))
                    {
                        selectedIndex = index;
                        break;
                    }
                }
            }
            this.beforeComboBox.SelectedIndex = selectedIndex;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirror of SetBeforeFile for the after box, with the same fallback to index 0.
        /// </summary>
        public void SetAfterFile(uint externalID, string fileName)
        {
            int selectedIndex = 0;
            for (int index = 0; index < this.afterComboBox.Items.Count; index++)
            {
                string itemText = this.afterComboBox.GetItemData(index) as string;
                if (!string.IsNullOrEmpty(itemText))
                {
                    uint itemExternalId = StringConvert.ToUInt32(itemText.Substring(0, itemText.IndexOf('|')));
                    string str = itemText.Substring(itemText.IndexOf('|') + 1);
                    if ((itemExternalId == externalID) && (str == fileName))
                    {
                        selectedIndex = index;
                        break;
                    }
                }
            }
            this.afterComboBox.SelectedIndex = selectedIndex;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the search target dialog without blocking, owned by this form, for the command's
        /// document.
        /// </summary>
        private void flatButtonTerget_ButtonClick(object sender, EventArgs e)
        {
            PartsSearchTergetDialog item = new PartsSearchTergetDialog((Document)this.command.Document, false, true);
            // Places the dialog as a drop-down under the button, converting the button's bounds to
            // screen coordinates first.
            item.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.flatButtonTerget.Bounds), item.Size);
            item.Show(this);
        }
    }
}
