/*
 * Lets the user manage the named image settings of the selected entities, and reports the changes
 * through three separate collections instead of one edited copy. The list view holds the order:
 * each row's Tag holds its TagImageSetting, and NameOrder reads the names back from the rows.
 * Existing settings come in through the ImageSettings setter. Additions and edits go into
 * newImageSettings under increasing integer keys, and deletions of existing names are recorded in
 * removeImageSettings. Embed and Release pass the live dictionaries to event subscribers and then
 * redraw every row from the settings, which the subscribers may have changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Dialog of the image setting command: the images of the selected entities by name, to add,
    /// edit, delete and order, and to embed into the drawing or release to files. Existing settings
    /// stay in ImageSettings; additions and edits go to NewImageSettings, deletions to
    /// RemoveImageSettings, and the list order to NameOrder. Embedding and releasing are done by the
    /// command through the EmbeddedImagesInfo and ReleaseImages events.
    /// </summary>
    public class ImageSettingDialog : Form
    {
        /// <summary>
        /// One image name with its path, its relative code (0 absolute, 1 relative, 2 embedded)
        /// and state (0 embedded, 1 linked), and per entity ID the GUID, file name and relative
        /// code.
        /// </summary>
        public class TagImageSetting : ICloneable
        {
            public string Name;
            public string Path;
            public int RelativePath;
            /// <summary>
            /// Defaults to 1 (linked); SetItemText shows the embedded label only when State is 0.
            /// </summary>
            public int State = 1;
            /// <summary>
            /// Per-entity maps keyed by entity ID; Clone copies all three so a clone's maps can
            /// change without touching the original's.
            /// </summary>
            public Dictionary<uint, string> GUIDs = new Dictionary<uint, string>();
            public Dictionary<uint, string> FileNames = new Dictionary<uint, string>();
            public Dictionary<uint, int> Relatives = new Dictionary<uint, int>();

            public object Clone()
            {
                // MemberwiseClone copies Name, Path, RelativePath and State by value, but it would
                // share the dictionaries, so each one is replaced by a new copy below.
                TagImageSetting setting = (TagImageSetting)this.MemberwiseClone();
                setting.GUIDs = new Dictionary<uint, string>(this.GUIDs);
                setting.FileNames = new Dictionary<uint, string>(this.FileNames);
                setting.Relatives = new Dictionary<uint, int>(this.Relatives);
                return setting;
            }
        }

        /// <summary>
        /// The settings handed to the command to embed or release; the command changes them in
        /// place and counts the images it could not handle. Path is the folder to release to.
        /// </summary>
        public class EmbeddedEventArgs : EventArgs
        {
            /// <summary>
            /// These are the dialog's own dictionaries, not copies, so changes a handler makes show
            /// in the dialog afterwards and in what it returns.
            /// </summary>
            public Dictionary<string, TagImageSetting> ImageSettings;
            public Dictionary<int, TagImageSetting> NewImageSettings;
            public string Path;
            /// <summary>
            /// Read back by RefreshItems; any value above zero shows an error message with the
            /// count.
            /// </summary>
            public int ErrorCount;
        }

        /// <summary>
        /// Raised by Embed and Release; with no subscriber the buttons only redraw the rows.
        /// </summary>
        public event EventHandler<EmbeddedEventArgs> EmbeddedImagesInfo;
        public event EventHandler<EmbeddedEventArgs> ReleaseImages;

        /// <summary>
        /// Keyed by name; replaced whole by the ImageSettings setter and shrunk by Remove when an
        /// existing setting is deleted or renamed.
        /// </summary>
        private Dictionary<string, TagImageSetting> imageSettings = new Dictionary<string, TagImageSetting>();
        /// <summary>
        /// Keyed by newKey values, not by names, so a renamed clone and a fresh addition never
        /// collide here.
        /// </summary>
        private Dictionary<int, TagImageSetting> newImageSettings = new Dictionary<int, TagImageSetting>();
        /// <summary>
        /// Names of existing settings that were deleted or renamed away; only Remove adds to it.
        /// </summary>
        private List<string> removeImageSettings = new List<string>();
        /// <summary>
        /// Next key for newImageSettings. It only increments, so keys of deleted entries are never
        /// reused: after add, add, then delete the first, keys 0 and 1 have been used and the next
        /// is 2.
        /// </summary>
        private int newKey = 0;
        private bool readOnly = false;

        private ListView listView;
        private Button buttonAdd, buttonEdit, buttonDelete, buttonUp, buttonDown, buttonEmbed, buttonRelease, buttonOK, buttonCancel;

        public ImageSettingDialog()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Builds the list with single selection, so SelectedItem's first-item rule always gives
        /// the one chosen row. Selection changes re-evaluate the buttons, and a double-click edits
        /// like the edit button.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.listView = new ListView();
            this.listView.View = View.Details;
            this.listView.FullRowSelect = true;
            this.listView.HideSelection = false;
            this.listView.MultiSelect = false;
            this.listView.Columns.Add("項目名", 160);
            this.listView.Columns.Add("パス", 260);
            this.listView.Columns.Add("状態", 80);
            this.listView.SetBounds(8, 8, 520, 260);
            this.listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listView.SelectedIndexChanged += (s, e) => UpdateButtons();
            this.listView.DoubleClick += (s, e) => EditSelected();
            this.buttonAdd = NewButton("追加...", 8, (s, e) => AddNew());
            this.buttonEdit = NewButton("編集...", 40, (s, e) => EditSelected());
            this.buttonDelete = NewButton("削除", 72, (s, e) => DeleteSelected());
            this.buttonUp = NewButton("上へ", 112, (s, e) => MoveSelected(-1));
            this.buttonDown = NewButton("下へ", 144, (s, e) => MoveSelected(1));
            this.buttonEmbed = NewButton("埋め込む", 184, (s, e) => Embed());
            this.buttonRelease = NewButton("取り出す...", 216, (s, e) => Release());
            this.buttonOK = new Button();
            this.buttonOK.Text = "OK";
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.SetBounds(372, 276, 75, 23);
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel = new Button();
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.SetBounds(453, 276, 75, 23);
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Controls.Add(this.listView);
            this.Controls.AddRange(new Control[] { this.buttonAdd, this.buttonEdit, this.buttonDelete, this.buttonUp, this.buttonDown, this.buttonEmbed, this.buttonRelease, this.buttonOK, this.buttonCancel });
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(640, 307);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "ImageSettingDialog";
            this.Text = "イメージ設定";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Creates a button in the right-hand column at the given top offset, anchored top-right so
        /// it follows the right edge when the dialog is resized.
        /// </summary>
        private Button NewButton(string text, int top, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(536, top, 96, 26);
            button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button.Click += click;
            return button;
        }

        /// <summary>Folder of the drawing; the default folder to release images to.</summary>
        public string BaseDirectory { get; set; }

        /// <summary>Image names that other entities use (handed to the edit dialog).</summary>
        public StringCollection UsingNamesOne { get; set; }

        /// <summary>The settings the selected entities have now, by name.</summary>
        public Dictionary<string, TagImageSetting> ImageSettings
        {
            get { return this.imageSettings; }
            set
            {
                // Null becomes an empty dictionary, so later lookups and Remove never meet null.
                this.imageSettings = value ?? new Dictionary<string, TagImageSetting>();
                // Rebuilds the rows in the dictionary's enumeration order; newImageSettings,
                // removeImageSettings and newKey are left as they are.
                this.listView.Items.Clear();
                foreach (TagImageSetting setting in this.imageSettings.Values)
                {
                    this.listView.Items.Add(NewItem(setting));
                }
                // Needed because refilling changes the row count without any selection change.
                UpdateButtons();
            }
        }

        /// <summary>The settings added or edited in the dialog.</summary>
        public IEnumerable<TagImageSetting> NewImageSettings
        {
            // A live view of the dictionary values, not a snapshot.
            get { return this.newImageSettings.Values; }
        }

        /// <summary>Names of the settings deleted in the dialog.</summary>
        public IEnumerable<string> RemoveImageSettings
        {
            get { return this.removeImageSettings; }
        }

        /// <summary>The names in the order of the list.</summary>
        public IEnumerable<string> NameOrder
        {
            get
            {
                // Reads the Tag of each row, so the order reflects MoveSelected and includes both
                // existing and new settings.
                List<string> names = new List<string>();
                foreach (ListViewItem item in this.listView.Items)
                {
                    names.Add(((TagImageSetting)item.Tag).Name);
                }
                return names;
            }
        }

        /// <summary>Shows the settings without letting them change.</summary>
        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                // EditSelected also checks this flag, because a double-click reaches it even when
                // the edit button is disabled.
                this.readOnly = value;
                UpdateButtons();
            }
        }

        private static ListViewItem NewItem(TagImageSetting setting)
        {
            // Creates the three columns with an empty state cell; SetItemText then fills all three
            // from the setting stored as Tag.
            ListViewItem item = new ListViewItem(new string[] { setting.Name, setting.Path, "" });
            item.Tag = setting;
            SetItemText(item);
            return item;
        }

        private static void SetItemText(ListViewItem item)
        {
            TagImageSetting setting = (TagImageSetting)item.Tag;
            item.SubItems[0].Text = setting.Name;
            item.SubItems[1].Text = setting.Path;
            // State 0 shows the embedded label whatever RelativePath is. Otherwise RelativePath 1
            // shows the relative label, and any other value, including 2, shows the absolute
            // label; for example, State 1 with RelativePath 0 gives the absolute label.
            item.SubItems[2].Text = (setting.State == 0) ? "埋め込み" : ((setting.RelativePath == 1) ? "相対パス" : "絶対パス");
        }

        private ListViewItem SelectedItem
        {
            // Null when nothing is selected; with MultiSelect off there is at most one selected
            // row.
            get { return (this.listView.SelectedItems.Count > 0) ? this.listView.SelectedItems[0] : null; }
        }

        private void UpdateButtons()
        {
            bool selected = SelectedItem != null;
            this.buttonAdd.Enabled = !this.readOnly;
            this.buttonEdit.Enabled = !this.readOnly && selected;
            this.buttonDelete.Enabled = !this.readOnly && selected;
            // With three rows and the last one selected, Up is enabled and Down is not, because
            // index 2 is not below 3 - 1.
            this.buttonUp.Enabled = !this.readOnly && selected && SelectedItem.Index > 0;
            this.buttonDown.Enabled = !this.readOnly && selected && SelectedItem.Index < this.listView.Items.Count - 1;
            // Embed and Release need rows but no selection, because they act on the whole
            // dictionaries.
            this.buttonEmbed.Enabled = !this.readOnly && this.listView.Items.Count > 0;
            this.buttonRelease.Enabled = !this.readOnly && this.listView.Items.Count > 0;
        }

        /// <summary>
        /// Collects the list's names in order, skipping the one equal to except; passing null keeps
        /// every name.
        /// </summary>
        private StringCollection GetNames(string except)
        {
            StringCollection names = new StringCollection();
            foreach (string name in NameOrder)
            {
                if (name != except)
                {
                    names.Add(name);
                }
            }
            return names;
        }

        private void AddNew()
        {
            // Every current name is passed, since the new setting has no name yet.
            ImageSettingEditDialog dialog = new ImageSettingEditDialog(true, false, "", "", 0, GetNames(null), UsingNamesOne);
            if (ModalDialog.Show(dialog) != DialogResult.OK)
            {
                return;
            }
            // A new setting starts with empty per-entity maps and as linked (State 1).
            TagImageSetting setting = new TagImageSetting();
            setting.Name = dialog.Name;
            setting.Path = dialog.Path;
            setting.RelativePath = dialog.RelativePath;
            setting.State = 1;
            // Post-increment: the entry gets the current newKey, and then the counter advances.
            this.newImageSettings.Add(this.newKey++, setting);
            // Selecting the added row raises SelectedIndexChanged, which also re-evaluates the
            // buttons.
            this.listView.Items.Add(NewItem(setting)).Selected = true;
            UpdateButtons();
        }

        /// <summary>
        /// An edited setting becomes a new setting; when its name changes, the old name is
        /// deleted.
        /// </summary>
        private void EditSelected()
        {
            ListViewItem item = SelectedItem;
            // The read-only check is needed here because a double-click calls this method
            // directly.
            if (item == null || this.readOnly)
            {
                return;
            }
            TagImageSetting setting = (TagImageSetting)item.Tag;
            // Its own name is left out of the names passed, unlike in AddNew.
            ImageSettingEditDialog dialog = new ImageSettingEditDialog(false, setting.State == 0, setting.Name, setting.Path, setting.RelativePath, GetNames(setting.Name), UsingNamesOne);
            if (ModalDialog.Show(dialog) != DialogResult.OK)
            {
                return;
            }
            // A setting already in newImageSettings is changed in place below; otherwise a clone
            // takes its place.
            int key = FindNewKey(setting);
            if (key < 0)
            {
                // The clone keeps the original's GUIDs, FileNames and Relatives; only the name,
                // path and relative code are overwritten below.
                TagImageSetting edited = (TagImageSetting)setting.Clone();
                if (dialog.Name != setting.Name)
                {
                    // Remove is given the original while it still has its old name, so that name
                    // leaves imageSettings and is recorded for deletion. If the name is unchanged,
                    // the original stays in imageSettings and the clone sits beside it in
                    // newImageSettings.
                    Remove(setting);
                }
                key = this.newKey++;
                this.newImageSettings.Add(key, edited);
                setting = edited;
            }
            setting.Name = dialog.Name;
            setting.Path = dialog.Path;
            setting.RelativePath = dialog.RelativePath;
            // Pointing the row at the clone lets a later edit find it through FindNewKey and
            // change it in place instead of cloning again.
            item.Tag = setting;
            SetItemText(item);
        }

        /// <summary>
        /// Linear search by reference identity, not by name; returns -1 when the setting is not one
        /// of the new ones.
        /// </summary>
        private int FindNewKey(TagImageSetting setting)
        {
            foreach (KeyValuePair<int, TagImageSetting> pair in this.newImageSettings)
            {
                if (pair.Value == setting)
                {
                    return pair.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// A new setting is just dropped from newImageSettings and nothing is recorded. An existing
        /// one is recorded in removeImageSettings only if its name was still in imageSettings, so
        /// removing the same name twice records it once.
        /// </summary>
        private void Remove(TagImageSetting setting)
        {
            int key = FindNewKey(setting);
            if (key >= 0)
            {
                this.newImageSettings.Remove(key);
            }
            else if (this.imageSettings.Remove(setting.Name))
            {
                this.removeImageSettings.Add(setting.Name);
            }
        }

        private void DeleteSelected()
        {
            ListViewItem item = SelectedItem;
            if (item == null)
            {
                return;
            }
            // A row edited without renaming holds a clone, so deleting it drops only the clone;
            // the original stays in imageSettings.
            Remove((TagImageSetting)item.Tag);
            item.Remove();
            UpdateButtons();
        }

        private void MoveSelected(int step)
        {
            ListViewItem item = SelectedItem;
            if (item == null)
            {
                return;
            }
            // For example, the row at index 2 with step -1 goes to index 1; a target outside 0 to
            // Count - 1 leaves the list unchanged.
            int index = item.Index + step;
            if (index < 0 || index >= this.listView.Items.Count)
            {
                return;
            }
            // Removing the row clears its selection, so it is selected again after reinsertion,
            // and UpdateButtons re-evaluates Up and Down for the new index.
            this.listView.Items.Remove(item);
            this.listView.Items.Insert(index, item);
            item.Selected = true;
            UpdateButtons();
        }

        private EmbeddedEventArgs NewEventArgs()
        {
            // Path and ErrorCount start as null and 0; Release fills in Path.
            EmbeddedEventArgs arg = new EmbeddedEventArgs();
            arg.ImageSettings = this.imageSettings;
            arg.NewImageSettings = this.newImageSettings;
            return arg;
        }

        private void RefreshItems(EmbeddedEventArgs arg)
        {
            // Every row is redrawn because handlers may change State, Path or RelativePath of any
            // setting in place.
            foreach (ListViewItem item in this.listView.Items)
            {
                SetItemText(item);
            }
            if (arg.ErrorCount > 0)
            {
                ValleLia.Application.MessageBox.ShowError(arg.ErrorCount.ToString() + " 件のイメージを処理できませんでした。", this.Text);
            }
        }

        private void Embed()
        {
            EmbeddedEventArgs arg = NewEventArgs();
            // With no subscriber nothing changes, and ErrorCount stays 0.
            EmbeddedImagesInfo?.Invoke(this, arg);
            RefreshItems(arg);
        }

        private void Release()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // BaseDirectory is used as the starting folder only when it is set; otherwise the
                // browser's default is kept.
                if (!string.IsNullOrEmpty(BaseDirectory))
                {
                    dialog.SelectedPath = BaseDirectory;
                }
                // Cancelling the folder choice returns before any event is raised.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                EmbeddedEventArgs arg = NewEventArgs();
                arg.Path = dialog.SelectedPath;
                ReleaseImages?.Invoke(this, arg);
                RefreshItems(arg);
            }
        }
    }
}
