/*
 * Keeps a working copy of the layout list in which moves, renames and deletions happen only in
 * memory. The name each layout had when the dialog opened is remembered, so OK can tell which
 * layouts were renamed. The list box mirrors the working list by index, and every edit rebuilds it
 * through UpdateList, which restores the selection and refreshes the buttons. Only OkButton_Click
 * writes to disk, in a fixed order: it deletes files, rewrites the headings of renamed layouts,
 * passes the renames to the layout creation items, saves those items and then saves the order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Tools;
using Application = ValleLia.Application;

namespace ValleLia.Commands
{
    /// <summary>
    /// Edits the registered layouts: their order, their names and which are kept. A layout used by
    /// a layout creation item cannot be deleted, and a name must be new. OK writes the changes to
    /// the Layouts folder (shared or local): deleted layout files are removed, a renamed layout's
    /// file is written again under its new name (its contents kept), layout creation items follow
    /// the new name, and the order is saved to layoutOrder.xml.
    /// </summary>
    public class EditLayoutsDialog : Form
    {
        /// <summary>
        /// Working list whose index always matches the list box index, which is why every edit ends
        /// by calling UpdateList.
        /// </summary>
        private readonly List<LayoutInfo> layouts = new List<LayoutInfo>();
        /// <summary>
        /// Name of each layout when the dialog opened. OK compares it with the current name to find
        /// renames. Deletion checks also use it, because layout creation items learn the new names
        /// only on OK.
        /// </summary>
        private readonly Dictionary<LayoutInfo, string> originalNames = new Dictionary<LayoutInfo, string>();
        /// <summary>
        /// Layouts removed from the list; their files are deleted only when OK is pressed.
        /// </summary>
        private readonly List<LayoutInfo> deleted = new List<LayoutInfo>();
        /// <summary>
        /// May be null; every use checks for that, and then no use check is made and nothing is
        /// saved for it.
        /// </summary>
        private readonly LayoutCreateItems layoutCreateItems;
        private readonly ListBox listBox = new ListBox();
        private readonly TextBox nameTextBox = new TextBox();
        private readonly Button upButton = new Button();
        private readonly Button downButton = new Button();
        private readonly Button renameButton = new Button();
        private readonly Button deleteButton = new Button();

        /// <summary>Whether the layouts are the shared ones rather than the local ones.</summary>
        public bool SharingModeDocument;

        public EditLayoutsDialog(LayoutInfos layoutInfos, LayoutCreateItems layoutCreateItems, Command command)
        {
            this.layoutCreateItems = layoutCreateItems;
            // A null collection leaves the dialog with an empty list.
            if (layoutInfos != null)
            {
                layouts.AddRange(layoutInfos);
            }
            foreach (LayoutInfo info in layouts)
            {
                originalNames[info] = info.Name;
            }

            Text = "レイアウトの編集";
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(Application.DpiHelper.ToDevice(360), Application.DpiHelper.ToDevice(320));

            listBox.Dock = DockStyle.Fill;
            // Every selection change refreshes the buttons and overwrites the name box with the
            // selected name, so text typed there is replaced when the selection moves.
            listBox.SelectedIndexChanged += (sender, e) => UpdateControls();
            nameTextBox.Dock = DockStyle.Top;

            FlowLayoutPanel side = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, AutoSize = true };
            upButton.Text = "上へ";
            downButton.Text = "下へ";
            renameButton.Text = "名前の変更";
            deleteButton.Text = "削除";
            upButton.Click += (sender, e) => Move(-1);
            downButton.Click += (sender, e) => Move(1);
            renameButton.Click += RenameButton_Click;
            deleteButton.Click += DeleteButton_Click;
            side.Controls.AddRange(new Control[] { upButton, downButton, renameButton, deleteButton });

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            Button cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
            // No DialogResult is set here: OkButton_Click sets it only after all writes succeed,
            // so a failure leaves the dialog open.
            Button okButton = new Button { Text = "OK" };
            okButton.Click += OkButton_Click;
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            CancelButton = cancelButton;

            // Docked controls are laid out from the last added to the first, so the bottom and
            // right panels and the name box take their edges before the list box fills what is
            // left.
            Controls.Add(listBox);
            Controls.Add(nameTextBox);
            Controls.Add(side);
            Controls.Add(buttons);
            Application.DpiHelper.SetupDefaultFont(this);
            UpdateList();
        }

        /// <summary>The layouts kept, in the order set.</summary>
        public LayoutInfos LayoutInfos
        {
            get
            {
                LayoutInfos infos = new LayoutInfos();
                infos.AddRange(layouts);
                return infos;
            }
        }

        /// <summary>The order set.</summary>
        public LayoutOrder LayoutOrder
        {
            get
            {
                LayoutOrder order = new LayoutOrder();
                foreach (LayoutInfo info in layouts)
                {
                    order.Add(info.Name);
                }
                return order;
            }
        }

        /// <summary>The layout selected; empty when none.</summary>
        public string SelectedLayoutName
        {
            get { return listBox.SelectedIndex >= 0 ? layouts[listBox.SelectedIndex].Name : string.Empty; }
            // A name not in the list makes FindIndex return -1, which clears the selection.
            set { listBox.SelectedIndex = layouts.FindIndex(info => info.Name == value); }
        }

        private void UpdateList()
        {
            // Keeps the selection at the same position, clamped to the new last item. For example,
            // deleting the third of three layouts selects index 1; with no selection or an empty
            // list it stays at -1.
            int index = listBox.SelectedIndex;
            listBox.Items.Clear();
            foreach (LayoutInfo info in layouts)
            {
                listBox.Items.Add(info.Name);
            }
            listBox.SelectedIndex = System.Math.Min(index, listBox.Items.Count - 1);
            UpdateControls();
        }

        /// <summary>Enables the buttons that act on the selected layout.</summary>
        public void UpdateListBoxEditControlEnabled()
        {
            UpdateControls();
        }

        private void UpdateControls()
        {
            int index = listBox.SelectedIndex;
            // Up is off for the first item and down for the last, so the buttons never send Move
            // an index outside the list.
            upButton.Enabled = index > 0;
            downButton.Enabled = index >= 0 && index < layouts.Count - 1;
            renameButton.Enabled = index >= 0;
            deleteButton.Enabled = index >= 0;
            nameTextBox.Text = index >= 0 ? layouts[index].Name : string.Empty;
        }

        private void Move(int step)
        {
            int index = listBox.SelectedIndex;
            int target = index + step;
            // The guard also covers a call when nothing is selected.
            if (index < 0 || target < 0 || target >= layouts.Count)
            {
                return;
            }
            LayoutInfo info = layouts[index];
            // Removing and then inserting at the target swaps two neighbours: index 2 with step -1
            // moves to 1, and the former item 1 becomes 2.
            layouts.RemoveAt(index);
            layouts.Insert(target, info);
            UpdateList();
            // UpdateList reselects the old position, so the moved item is selected again here.
            listBox.SelectedIndex = target;
        }

        private void RenameButton_Click(object sender, EventArgs e)
        {
            int index = listBox.SelectedIndex;
            // Leading and trailing spaces are dropped; an empty result or the current name does
            // nothing.
            string name = nameTextBox.Text.Trim();
            if (index < 0 || string.IsNullOrEmpty(name) || name == layouts[index].Name)
            {
                return;
            }
            // The comparison is exact and case-sensitive and looks only at the working list, so
            // the name of a layout deleted in this session can be reused.
            if (layouts.Exists(info => info.Name == name))
            {
                Application.MessageBox.ShowError("‘" + name + "’は既に存在します。", Text);
                return;
            }
            // Changes the LayoutInfo object held in the list; its file is rewritten only on OK.
            layouts[index].Name = name;
            UpdateList();
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            int index = listBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            LayoutInfo info = layouts[index];
            // The use check looks up the name the layout had at opening, since renames reach the
            // layout creation items only on OK. The fallback covers an object missing from
            // originalNames.
            string name = originalNames.ContainsKey(info) ? originalNames[info] : info.Name;
            if (layoutCreateItems != null && layoutCreateItems.IsUsedLayout(name))
            {
                Application.MessageBox.ShowError("‘" + name + "’はレイアウトの作成で使われているため削除できません。", Text);
                return;
            }
            layouts.RemoveAt(index);
            // The object keeps its FileName so that OK can remove the file.
            deleted.Add(info);
            UpdateList();
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Both roots are joined to file names by plain concatenation, so they must end with a
            // path separator.
            string root = SharingModeDocument ? Application.SharingSettings.FullPathDocument : Application.Directories.LocalDataFiles;
            try
            {
                // Deletion and heading rewrites use each layout's own FileName, not root.
                foreach (LayoutInfo info in deleted)
                {
                    if (!string.IsNullOrEmpty(info.FileName) && File.Exists(info.FileName))
                    {
                        File.Delete(info.FileName);
                    }
                }
                foreach (LayoutInfo info in layouts)
                {
                    // Every layout in the list came from the constructor, so it always has an
                    // entry here.
                    string oldName = originalNames[info];
                    if (oldName != info.Name)
                    {
                        // The file keeps its path; only its heading carries the new name.
                        RewriteHeading(info);
                        if (layoutCreateItems != null)
                        {
                            // The exchange uses the old name, so creation items that pointed at it
                            // follow the rename.
                            layoutCreateItems.ExchangeLayoutName(oldName, info.Name);
                        }
                    }
                }
                if (layoutCreateItems != null)
                {
                    layoutCreateItems.Save(root + "LayoutCreateInfos.dat");
                }
                // The order file lists the current names in list order, so it is saved after the
                // renames.
                LayoutOrder.Save(root + "Layouts\\layoutOrder.xml");
            }
            catch (IOException ex)
            {
                // Steps finished before the exception stay on disk; the message is shown and the
                // dialog stays open.
                Application.MessageBox.ShowError(ex.Message, Text);
                return;
            }
            catch (UnauthorizedAccessException ex)
            {
                Application.MessageBox.ShowError(ex.Message, Text);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>Writes the layout file again with the new heading and the contents it held.</summary>
        private static void RewriteHeading(LayoutInfo info)
        {
            // A layout without a file, or whose file no longer exists, is left alone.
            if (string.IsNullOrEmpty(info.FileName) || !File.Exists(info.FileName))
            {
                return;
            }
            byte[] rest;
            using (FileStream stream = new FileStream(info.FileName, FileMode.Open, FileAccess.Read))
            {
                LayoutInfo old = new LayoutInfo();
                // Load reads the heading and leaves the stream just after it; if Load fails, the
                // file is not changed.
                if (!old.Load(stream))
                {
                    return;
                }
                // Everything after the old heading is read into memory first, because opening the
                // file with FileMode.Create below truncates it.
                rest = new byte[stream.Length - stream.Position];
                int read = 0;
                // Read may return fewer bytes than asked, so it loops until the buffer is full or
                // the stream ends.
                while (read < rest.Length)
                {
                    int count = stream.Read(rest, read, rest.Length - read);
                    if (count <= 0)
                    {
                        break;
                    }
                    read += count;
                }
            }
            using (FileStream stream = new FileStream(info.FileName, FileMode.Create, FileAccess.Write))
            {
                // The new heading is written first, then the old contents unchanged, so the new
                // heading need not match the old one in length.
                info.Save(stream);
                stream.Write(rest, 0, rest.Length);
            }
        }
    }
}
