/*
 * Shows one shortcut sheet as an owner-drawn ListView, either as tiles with large icons or as
 * single-line detail rows, and keeps the sheet's ShortcutInfos and GroupNames in step with the
 * displayed items and groups. A left click sends the item's command string to the main form. A
 * context menu adds, deletes, copies, cuts, pastes and edits items, and drag and drop reorders
 * items or moves them into another group. The hot item under the mouse and the edit item captured
 * when the menu opens both drive the highlight painted in OnDrawItem. Shortcuts with the command
 * Cmd.Common.Paste.LoadToLibrary own a file under LibraryPath\LibraryFiles\, which paste creates,
 * copy buffers and delete may remove, and most changing actions end by saving through the parent
 * panel.
 */
namespace ValleLia.Forms.ShortcutPanel
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using ListView = System.Windows.Forms.ListView;
    using StringCollection = ValleLia.Tools.StringCollection;

    /// <summary>
    /// Serves as its own ListViewItemSorter: Compare orders items by their current index in Items,
    /// so calling Sort after moving an item or changing its group keeps the order the code has set
    /// up instead of sorting by text.
    /// </summary>
    public class ShortcutListView : ListView, IComparer
    {
        /// <summary>
        /// Used only for its color table, which supplies the border and fill colors of the hot or
        /// edit highlight in OnDrawItem.
        /// </summary>
        private ToolStripProfessionalRenderer renderer;
        /// <summary>
        /// Item the context menu acts on; set from HotItem when the menu opens and cleared after a
        /// menu command runs or the menu closes without a click.
        /// </summary>
        private ListViewItem editItem;
        /// <summary>
        /// Item under the mouse pointer, updated by OnMouseMove and cleared on mouse leave and on a
        /// left click.
        /// </summary>
        private ListViewItem hotItem;
        /// <summary>
        /// Item the dragged shortcut would be dropped next to; OnDragOver sets it, OnDrawItem
        /// paints the insert line on it, and OnDragDrop or OnDragLeave clears it.
        /// </summary>
        private ListViewItem dragInsertItem;
        /// <summary>
        /// True when the drop goes before dragInsertItem, false when it goes after it; decided by
        /// which half of the item the pointer is over.
        /// </summary>
        private bool dragFrontInsert;
        private ShortcutSheetInfo sheetInfo;
        /// <summary>
        /// Copy buffer for Paste: a reference to the copied item's ShortcutInfo, not a clone, so
        /// later edits to that item show up in a paste.
        /// </summary>
        private ShortcutInfo copyInfo;
        /// <summary>
        /// Bytes of the copied shortcut's library file, held in memory so a paste can write a new
        /// file even after a cut has deleted the old one.
        /// </summary>
        private MemoryStream copyDataStream;
        /// <summary>
        /// User icon loaded from its PNG at copy time; PasteItem writes it out again under a new
        /// key.
        /// </summary>
        private System.Drawing.Image copyUserImage;
        private int freezeCount;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        public ImageCollection UserImages;
        public ShortcutPanelInfo ShortcutPanelInfo;
        public ShortcutPanel ParentPanel;
        /// <summary>
        /// Icon edge in logical pixels, one of 16, 32, 64, 96 or 128 when set by NextIconSize; 32
        /// and above selects tile view, 16 selects detail rows.
        /// </summary>
        private int largeIconSize;

        public ShortcutListView()
        {
            // Starts at 32; SheetInfo replaces it with the size stored for the sheet.
            this.largeIconSize = 0x20;
            this.renderer = new ToolStripProfessionalRenderer();
            // With OwnerDraw on, OnDrawItem paints every item, so icons and text come from
            // UserImages and the shared image sets instead of the ListView's own image lists.
            base.OwnerDraw = true;
            base.DoubleBuffered = true;
            base.Dock = System.Windows.Forms.DockStyle.Fill;
            base.SmallImageList = new ImageList();
            // The small image list holds no images; its image size sets the row height of the
            // Details view so a row fits the 16-pixel icon OnDrawItem draws.
            base.SmallImageList.ImageSize = new System.Drawing.Size(DpiHelper.ToDevice(0x10), DpiHelper.ToDevice(0x10));
            base.BackgroundImageTiled = true;
            base.BackgroundImageLayout = ImageLayout.Zoom;
            base.Scrollable = true;
            base.AllowDrop = true;
            base.MultiSelect = false;
            base.FullRowSelect = true;
            // Ascending sorting with this control as the sorter makes the ListView call Compare
            // whenever it sorts.
            base.Sorting = System.Windows.Forms.SortOrder.Ascending;
            base.ListViewItemSorter = this;
            // A single column that OnResize and the LargeIcon setter keep at the full client
            // width; the header is hidden, so detail rows look like a plain list.
            base.Columns.Add("アイテム", this.ClientSize.Width);
            base.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            // One handler is shared by every menu item; ContextMenuItem_Click tells the commands
            // apart by each item's Name, so these Name strings must match the ones tested there
            // and in ContextMenu_Opened.
            EventHandler onClick = new EventHandler(this.ContextMenuItem_Click);
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip();
            this.contextMenu.ShowImageMargin = false;
            // Opened captures the edit item and sets which entries are enabled; Closed drops the
            // edit item unless an entry was clicked.
            this.contextMenu.Opened += new EventHandler(this.ContextMenu_Opened);
            this.contextMenu.Closed += new ToolStripDropDownClosedEventHandler(this.ContextMenu_Closed);
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem {
                Text = "追加",
                Name = "Add"
            };
            item.Click += onClick;
            this.contextMenu.Items.Add(item);
            System.Windows.Forms.ToolStripMenuItem item2 = new System.Windows.Forms.ToolStripMenuItem {
                Text = "削除",
                Name = "Delete"
            };
            item2.Click += onClick;
            this.contextMenu.Items.Add(item2);
            this.contextMenu.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
            System.Windows.Forms.ToolStripMenuItem item3 = new System.Windows.Forms.ToolStripMenuItem {
                Text = "コピー",
                Name = "Copy"
            };
            item3.Click += onClick;
            this.contextMenu.Items.Add(item3);
            System.Windows.Forms.ToolStripMenuItem item4 = new System.Windows.Forms.ToolStripMenuItem {
                Text = "切り取り",
                Name = "Cut"
            };
            item4.Click += onClick;
            this.contextMenu.Items.Add(item4);
            System.Windows.Forms.ToolStripMenuItem item5 = new System.Windows.Forms.ToolStripMenuItem {
                Text = "貼り付け",
                Name = "Paste"
            };
            item5.Click += onClick;
            this.contextMenu.Items.Add(item5);
            this.contextMenu.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
            System.Windows.Forms.ToolStripMenuItem item6 = new System.Windows.Forms.ToolStripMenuItem {
                Text = "プロパティ",
                Name = "Property"
            };
            item6.Click += onClick;
            this.contextMenu.Items.Add(item6);
            System.Windows.Forms.ToolStripMenuItem item7 = new System.Windows.Forms.ToolStripMenuItem {
                Text = "アイコンの変更",
                Name = "ChangeIcom"
            };
            item7.Click += onClick;
            this.contextMenu.Items.Add(item7);
            // Assigning the strip makes it the active menu; EnabledContextMenu swaps this field in
            // and out to turn the menu and item dragging on or off.
            base.ContextMenuStrip = this.contextMenu;
        }

        /// <summary>
        /// Setting a different sheet rebuilds the items, applies the sheet's background and
        /// restores its icon size; setting the same reference again does nothing.
        /// </summary>
        public ShortcutSheetInfo SheetInfo
        {
            get
            {
                return this.sheetInfo;
            }
            set
            {
                if (!object.ReferenceEquals(this.sheetInfo, value))
                {
                    this.sheetInfo = value;
                    this.UpdateItems();
                    ShortcutSheetInfo info = this.sheetInfo;
                    if (info != null)
                    {
                        base.BackgroundImage = info.BackgroundImage;
                        // The last used size, read with 96 given as the default, seeds the
                        // per-sheet size the first time a sheet is shown.
                        int lastSize = Parameters.GetInt32("ShortcutPanel.LastLargeIconSize", 0x60);
                        // Sizes are stored per sheet under the key ShortcutPanel.LargeIconSize
                        // followed by the sheet ID, so each sheet remembers its own view.
                        if (!Parameters.ContainsKey("ShortcutPanel.LargeIconSize" + this.SheetInfo.ID.ToString()))
                        {
                            Parameters.set_Int32("ShortcutPanel.LargeIconSize" + this.SheetInfo.ID.ToString(), lastSize);
                        }
                        // Assigning LargeIconSize rebuilds the items once more with the restored
                        // size; LargeIcon then picks tiles for 32 and above and detail rows for
                        // 16.
                        this.LargeIconSize = Parameters.get_Int32("ShortcutPanel.LargeIconSize" + this.SheetInfo.ID.ToString());
                        this.LargeIcon = this.LargeIconSize >= 0x20;
                    }
                    else
                    {
                        base.BackgroundImage = null;
                    }
                }
            }
        }

        /// <summary>
        /// True means Tile view and false means Details view; the setter only touches View when it
        /// actually changes.
        /// </summary>
        public bool LargeIcon
        {
            get
            {
                return base.View == System.Windows.Forms.View.Tile;
            }
            set
            {
                if (value)
                {
                    if (base.View != System.Windows.Forms.View.Tile)
                    {
                        base.View = System.Windows.Forms.View.Tile;
                    }
                }
                else if (base.View != System.Windows.Forms.View.Details)
                {
                    base.View = System.Windows.Forms.View.Details;
                    // Details view shows the single hidden-header column, which is stretched to
                    // the client width here just as OnResize does.
                    base.Columns[0].Width = this.ClientSize.Width;
                }
            }
        }

        /// <summary>
        /// Enabling or disabling the menu also gates dragging, because OnItemDrag only starts a
        /// drag while a context menu is attached.
        /// </summary>
        public bool EnabledContextMenu
        {
            get
            {
                return base.ContextMenuStrip != null;
            }
            set
            {
                if (value)
                {
                    base.ContextMenuStrip = this.contextMenu;
                }
                else
                {
                    base.ContextMenuStrip = null;
                }
            }
        }

        /// <summary>
        /// Every assignment, even of the same value, rebuilds all items so the tile size matches
        /// the new icon size.
        /// </summary>
        public int LargeIconSize
        {
            get
            {
                return this.largeIconSize;
            }
            set
            {
                this.largeIconSize = value;
                this.UpdateItems();
            }
        }

        /// <summary>
        /// The setter invalidates the bounds of the old and the new item and calls Update, so the
        /// highlight moves right away instead of on the next idle paint.
        /// </summary>
        private ListViewItem HotItem
        {
            get
            {
                return this.hotItem;
            }
            set
            {
                ListViewItem oldItem = this.hotItem;
                if (oldItem != value)
                {
                    if (oldItem != null)
                    {
                        base.Invalidate(oldItem.Bounds);
                    }
                    if (value != null)
                    {
                        base.Invalidate(value.Bounds);
                    }
                    this.hotItem = value;
                    base.Update();
                }
            }
        }

        /// <summary>
        /// Works like HotItem; OnDrawItem highlights either item, so the item the menu acts on
        /// stays marked while the pointer is over the menu.
        /// </summary>
        private ListViewItem EditItem
        {
            get
            {
                return this.editItem;
            }
            set
            {
                ListViewItem oldItem = this.editItem;
                if (oldItem != value)
                {
                    if (oldItem != null)
                    {
                        base.Invalidate(oldItem.Bounds);
                    }
                    if (value != null)
                    {
                        base.Invalidate(value.Bounds);
                    }
                    this.editItem = value;
                    base.Update();
                }
            }
        }

        /// <summary>
        /// Rebuilds every item and group from sheetInfo, dropping hot, edit and drag-marker state
        /// because the old ListViewItem objects are gone; with no sheet the list is simply left
        /// empty.
        /// </summary>
        public void UpdateItems()
        {
            base.Items.Clear();
            base.Groups.Clear();
            this.editItem = null;
            this.hotItem = null;
            this.dragInsertItem = null;
            if (this.sheetInfo != null)
            {
                // Repaints the emptied control before the groups and items are added back.
                base.Update();
                foreach (string groupName in this.sheetInfo.GroupNames)
                {
                    base.Groups.Add(groupName, groupName);
                }
                // Text is measured against the tile width, icon size plus 32 logical pixels, with
                // unlimited height so word-wrapped names report their full height.
                System.Drawing.Size proposedSize = new System.Drawing.Size(DpiHelper.ToDevice(this.largeIconSize + 0x20), int.MaxValue);
                System.Drawing.Size tileSize = new System.Drawing.Size(proposedSize.Width, 0);
                ListViewItem[] items = new ListViewItem[this.sheetInfo.ShortcutInfos.Count];
                for (int i = 0; i < this.sheetInfo.ShortcutInfos.Count; i++)
                {
                    ShortcutInfo info = this.sheetInfo.ShortcutInfos[i];
                    ListViewItem item = new ListViewItem();
                    item.Name = info.ID;
                    item.Text = info.Name;
                    item.ImageIndex = 0;
                    if (!string.IsNullOrEmpty(info.GroupName))
                    {
                        item.Group = base.Groups[info.GroupName];
                    }
                    item.Tag = info;
                    items[i] = item;
                    System.Drawing.Size textSize = TextRenderer.MeasureText(info.Name, this.Font, proposedSize, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
                    // The tile height follows the tallest wrapped name on the sheet, since all
                    // tiles share one TileSize.
                    if (textSize.Height > tileSize.Height)
                    {
                        tileSize.Height = textSize.Height;
                    }
                }
                // Caps the text area at 60 logical pixels; longer names are cut with an ellipsis
                // when drawn. Example at 64 px icons: a name measuring 40 px gives a height of 40
                // + ToDevice(80), and one measuring 90 px gives ToDevice(60) + ToDevice(80).
                if (tileSize.Height > DpiHelper.ToDevice(60))
                {
                    tileSize.Height = DpiHelper.ToDevice(60);
                }
                tileSize.Height += DpiHelper.ToDevice(this.largeIconSize + 0x10);
                base.TileSize = tileSize;
                // Items are built first and added in one AddRange, in ShortcutInfos order, which
                // Compare then keeps.
                base.Items.AddRange(items);
            }
        }

        /// <summary>
        /// Cycles the icon size 16, 32, 64, 96, 128 and back to 16; any other stored value restarts
        /// at 32. Going to 16 switches to detail rows and leaving 16 switches back to tiles.
        /// </summary>
        public void NextIconSize()
        {
            if (this.LargeIconSize == 0x10)
            {
                this.LargeIconSize = 0x20;
            }
            else if (this.LargeIconSize == 0x20)
            {
                this.LargeIconSize = 0x40;
            }
            else if (this.LargeIconSize == 0x40)
            {
                this.LargeIconSize = 0x60;
            }
            else if (this.LargeIconSize == 0x60)
            {
                this.LargeIconSize = 0x80;
            }
            else if (this.LargeIconSize == 0x80)
            {
                this.LargeIconSize = 0x10;
            }
            else
            {
                this.LargeIconSize = 0x20;
            }
            this.LargeIcon = this.LargeIconSize >= 0x20;
        }

        /// <summary>
        /// Asks for a new shortcut through AddShortcutDialog and adds it with no argument and an
        /// empty SubArg; nothing happens without a sheet or when the dialog is not confirmed.
        /// </summary>
        public void AddItem()
        {
            if (this.sheetInfo != null)
            {
                AddShortcutDialog dialog = new AddShortcutDialog();
                dialog.Initialize(this.sheetInfo.GroupNames, this.UserImages);
                // Taken names are passed as group + "_" + name, so the dialog can check a name
                // against the shortcuts of the same group.
                StringCollection usingNames = new StringCollection();
                foreach (ShortcutInfo info in this.sheetInfo.ShortcutInfos)
                {
                    usingNames.Add(info.GroupName + "_" + info.Name);
                }
                dialog.UsingNames = usingNames;
                if (ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
                {
                    this.AddItem(dialog.Command, null, dialog.ShortcutName, dialog.GroupName, dialog.ImageKey, dialog.UserImageKey, "");
                }
            }
        }

        /// <summary>
        /// Adds a shortcut to both the sheet and the list and scrolls to it; returns false only
        /// when no sheet is shown.
        /// </summary>
        public bool AddItem(string command, string argument, string name, string group, string imageKey, string userImageKey, string subArg)
        {
            if (this.sheetInfo == null)
            {
                return false;
            }
            // Makes the name unique within its group by trying name, name(2) up to name(99); e.g.
            // with Door and Door(2) taken the result is Door(3). When all 99 are taken the name is
            // kept as given.
            for (int i = 1; i < 100; i++)
            {
                string str = name;
                if (i > 1)
                {
                    str = name + "(" + i + ")";
                }
                if (!this.sheetInfo.Contains(group, str))
                {
                    name = str;
                    break;
                }
            }
            ShortcutInfo info = new ShortcutInfo();
            info.ID = command;
            info.Arg = argument;
            info.Name = name;
            info.GroupName = group;
            info.ImageKey = imageKey;
            info.UserImageKey = userImageKey;
            info.SubArg = subArg;
            // A group named for the first time is added both to sheetInfo.GroupNames and to the
            // ListView groups, keeping the two lists in step.
            if (!string.IsNullOrEmpty(info.GroupName))
            {
                if (!this.sheetInfo.GroupNames.Contains(info.GroupName))
                {
                    this.sheetInfo.GroupNames.Add(info.GroupName);
                    base.Groups.Add(info.GroupName, info.GroupName);
                }
            }
            this.sheetInfo.ShortcutInfos.Add(info);
            // The item is appended directly, with the command ID as its key, instead of rebuilding
            // the whole list.
            ListViewItem item = base.Items.Add(info.ID, info.Name, 0);
            if (!string.IsNullOrEmpty(info.GroupName))
            {
                item.Group = base.Groups[info.GroupName];
            }
            item.Tag = info;
            base.EnsureVisible(item.Index);
            return true;
        }

        /// <summary>
        /// Copies the whole stream, from position 0, into a new library file and adds a
        /// Cmd.Common.Paste.LoadToLibrary shortcut whose argument is that file name; the stream
        /// must support Seek.
        /// </summary>
        public bool AddItem(Stream stream, string name, string group, string imageKey, string userImageKey, string subArg)
        {
            bool result = false;
            string fileName = ShortcutPanel.GetNewLibraryFilename();
            FileStream outStream = null;
            try
            {
                // CreateNew throws if a file of that name exists; like any read or write failure
                // it is caught below, shown as an error, and the method returns false.
                outStream = new FileStream((ShortcutPanel.LibraryPath + @"LibraryFiles\") + fileName, FileMode.CreateNew, FileAccess.Write);
                byte[] buffer = new byte[0x400];
                stream.Seek(0L, SeekOrigin.Begin);
                while (true)
                {
                    // Copies in 1024-byte blocks; a read returning 0 marks the end, and only then
                    // is the shortcut added, so a failed copy never adds a shortcut.
                    int count = stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                    {
                        result = this.AddItem("Cmd.Common.Paste.LoadToLibrary", fileName, name, group, imageKey, userImageKey, subArg);
                        break;
                    }
                    outStream.Write(buffer, 0, count);
                }
            }
            catch (Exception exception)
            {
                ValleLia.Application.MessageBox.ShowError(exception.Message);
            }
            finally
            {
                if (outStream != null)
                {
                    outStream.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Orders two items by their current positions in Items, so sorting keeps the existing
        /// order and only regroups the items.
        /// </summary>
        public virtual int Compare(object x, object y)
        {
            ListViewItem item = (ListViewItem)x;
            ListViewItem item2 = (ListViewItem)y;
            int index = base.Items.IndexOf(item);
            return index.CompareTo(base.Items.IndexOf(item2));
        }

        /// <summary>
        /// A null item empties the copy buffer; otherwise the item's info is kept, its user icon is
        /// loaded from LibraryImages, and for library-file shortcuts the file is read into memory.
        /// </summary>
        public void CopyItem(ListViewItem item)
        {
            if (item == null)
            {
                this.copyInfo = null;
                this.copyDataStream = null;
                this.copyUserImage = null;
            }
            else
            {
                this.copyInfo = item.Tag as ShortcutInfo;
                // A stream left by an earlier copy is closed before being replaced, so a shortcut
                // without a library file pastes as a plain command.
                if (this.copyDataStream != null)
                {
                    this.copyDataStream.Close();
                    this.copyDataStream = null;
                }
                if (this.copyUserImage != null)
                {
                    this.copyUserImage = null;
                }
                if (!string.IsNullOrEmpty(this.copyInfo.UserImageKey))
                {
                    // The user icon is read from the PNG named after UserImageKey, so an icon
                    // whose file is missing throws out of CopyItem.
                    this.copyUserImage = System.Drawing.Image.FromFile((ShortcutPanel.LibraryPath + @"LibraryImages\") + this.copyInfo.UserImageKey + ".png");
                }
                if (this.copyInfo.ID == "Cmd.Common.Paste.LoadToLibrary")
                {
                    FileStream inStream = null;
                    try
                    {
                        string fileName = this.copyInfo.Arg;
                        // The library file name is the shortcut's Arg; a read error is shown to
                        // the user and leaves copyDataStream holding whatever had been read so
                        // far.
                        inStream = new FileStream(((ShortcutPanel.LibraryPath + @"LibraryFiles\") + fileName), FileMode.Open, FileAccess.Read);
                        this.copyDataStream = new MemoryStream();
                        byte[] buffer = new byte[0x400];
                        while (true)
                        {
                            int count = inStream.Read(buffer, 0, buffer.Length);
                            if (count <= 0)
                            {
                                this.copyDataStream.Flush();
                                break;
                            }
                            this.copyDataStream.Write(buffer, 0, count);
                        }
                    }
                    catch (Exception exception)
                    {
                        ValleLia.Application.MessageBox.ShowError(exception.Message);
                    }
                    finally
                    {
                        if (inStream != null)
                        {
                            inStream.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies first so the buffer still holds the data and file bytes after deletion;
        /// DeleteItem asks for confirmation, and declining still leaves the item copied.
        /// </summary>
        public void CutItem(ListViewItem item)
        {
            this.CopyItem(item);
            this.DeleteItem(item);
        }

        /// <summary>
        /// Adds a new shortcut from the copy buffer, giving a copied user icon a fresh key and
        /// recreating a library file from the buffered bytes; does nothing if nothing was copied.
        /// </summary>
        public void PasteItem()
        {
            if (this.copyInfo != null)
            {
                string userImageKey = "";
                if (this.copyUserImage != null)
                {
                    // The copied icon is written as a new file whose lowercased name without
                    // extension becomes the new key, so the pasted shortcut does not share icon
                    // files with the original.
                    string path = IconSettingDialog.CreateUserImageFile(this.copyUserImage);
                    if (!string.IsNullOrEmpty(path))
                    {
                        userImageKey = System.IO.Path.GetFileNameWithoutExtension(path).ToLowerInvariant();
                        this.UserImages.Add(userImageKey, path);
                    }
                    // Size variants are looked up under the original key with _64, _96 and _128
                    // suffixes and stored under the new key; variants missing from UserImages are
                    // skipped by CreateUserImageFileAndAddUserImages.
                    this.CreateUserImageFileAndAddUserImages(userImageKey, this.UserImages[this.copyInfo.UserImageKey + "_64"]);
                    this.CreateUserImageFileAndAddUserImages(userImageKey, this.UserImages[this.copyInfo.UserImageKey + "_96"]);
                    this.CreateUserImageFileAndAddUserImages(userImageKey, this.UserImages[this.copyInfo.UserImageKey + "_128"]);
                }
                // With no buffered file the command and its argument are reused; otherwise the
                // bytes go to a new library file whose name becomes the argument.
                if (this.copyDataStream == null)
                {
                    ShortcutInfo info = this.copyInfo;
                    this.AddItem(info.ID, info.Arg, info.Name, info.GroupName, info.ImageKey, userImageKey, info.SubArg);
                }
                else
                {
                    ShortcutInfo info2 = this.copyInfo;
                    this.AddItem(this.copyDataStream, info2.Name, info2.GroupName, info2.ImageKey, userImageKey, info2.SubArg);
                }
            }
        }

        /// <summary>
        /// Edits the name, icon, group and room settings of a shortcut through AddShortcutDialog;
        /// changes apply only when the dialog returns OK, and temporary icons made for library
        /// files are removed afterwards either way.
        /// </summary>
        public void PropertyItem(ListViewItem item)
        {
            if ((this.sheetInfo != null) && (item != null))
            {
                ShortcutInfo tag = item.Tag as ShortcutInfo;
                if (tag != null)
                {
                    bool isLibraryFile = false;
                    if (!string.IsNullOrEmpty(tag.Arg))
                    {
                        // For library-file shortcuts the main form is asked to create temporary
                        // bitmaps first, which DeleteTempUserImageFile removes at the end.
                        isLibraryFile = tag.ID == "Cmd.Common.Paste.LoadToLibrary";
                        if (isLibraryFile)
                        {
                            ValleLia.Application.MainForm.OnCommand(tag.ID + "|" + tag.Arg + "|CreateTempBitmap");
                        }
                    }
                    AddShortcutDialog dialog = new AddShortcutDialog();
                    dialog.Initialize(tag, this.sheetInfo.GroupNames, this.UserImages);
                    StringCollection usingNames = new StringCollection();
                    foreach (ShortcutInfo info in this.sheetInfo.ShortcutInfos)
                    {
                        // The item's own group and name are left out of the taken list, so keeping
                        // the current name is not reported as a clash.
                        if ((info.GroupName != tag.GroupName) || (info.Name != tag.Name))
                        {
                            usingNames.Add(info.GroupName + "_" + info.Name);
                        }
                    }
                    dialog.UsingNames = usingNames;
                    if (ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
                    {
                        tag.Name = dialog.ShortcutName;
                        item.Text = dialog.ShortcutName;
                        tag.ImageKey = dialog.ImageKey;
                        tag.UserImageKey = dialog.UserImageKey;
                        // A group change creates the new group when needed, takes the item out of
                        // any group for an empty name, and removes the old group once it has no
                        // items.
                        if (tag.GroupName != dialog.GroupName)
                        {
                            ListViewGroup oldGroup = item.Group;
                            tag.GroupName = dialog.GroupName;
                            if (!string.IsNullOrEmpty(tag.GroupName))
                            {
                                if (!this.sheetInfo.GroupNames.Contains(tag.GroupName))
                                {
                                    this.sheetInfo.GroupNames.Add(tag.GroupName);
                                    base.Groups.Add(tag.GroupName, tag.GroupName);
                                }
                                item.Group = base.Groups[tag.GroupName];
                            }
                            else
                            {
                                item.Group = null;
                            }
                            if ((oldGroup != null) && (oldGroup.Items.Count <= 0))
                            {
                                base.Groups.Remove(oldGroup);
                                this.sheetInfo.GroupNames.Remove(oldGroup.Name);
                            }
                            // Tile view only needs a Sort to place the item in its new group;
                            // Details view is rebuilt from the sheet.
                            if (this.LargeIcon)
                            {
                                base.Sort();
                                base.EnsureVisible(item.Index);
                            }
                            else
                            {
                                this.UpdateItems();
                            }
                        }
                        // A user icon key containing "temp" refers to a temporary image, which is
                        // saved as a permanent file and replaced by that file's key.
                        if (!string.IsNullOrEmpty(tag.UserImageKey) && tag.UserImageKey.Contains("temp"))
                        {
                            tag.UserImageKey = this.CreateUserImageFileforTempImage(tag.UserImageKey);
                        }
                        // Room data and ceiling flag and offset height from the dialog are folded
                        // into SubArg by ShortcutInfo.SetRoomData.
                        tag.SubArg = ShortcutInfo.SetRoomData(tag.SubArg, dialog.IsRoomData, dialog.IsCeiling, dialog.OffsetHeight);
                    }
                    if (isLibraryFile)
                    {
                        this.DeleteTempUserImageFile();
                    }
                }
            }
        }

        /// <summary>
        /// Like PropertyItem but lets every stored field, including command ID and argument, be
        /// edited through ShortcutPropertyDialog; there is no temporary-image handling and SubArg
        /// is left unchanged.
        /// </summary>
        public void PropertyItemFullEdit(ListViewItem item)
        {
            if ((this.sheetInfo != null) && (item != null))
            {
                ShortcutInfo tag = item.Tag as ShortcutInfo;
                if (tag != null)
                {
                    ShortcutPropertyDialog dialog = new ShortcutPropertyDialog();
                    dialog.InfoID = tag.ID;
                    dialog.InfoArg = tag.Arg;
                    dialog.InfoName = tag.Name;
                    dialog.InfoGroupName = tag.GroupName;
                    dialog.InfoImageKey = tag.ImageKey;
                    dialog.InfoUserImageKey = tag.UserImageKey;
                    if (ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
                    {
                        // The dialog values are copied back field by field, then the same group
                        // move as in PropertyItem follows when the group name changed.
                        item.Text = dialog.InfoName;
                        tag.ID = dialog.InfoID;
                        tag.Arg = dialog.InfoArg;
                        tag.Name = dialog.InfoName;
                        tag.ImageKey = dialog.InfoImageKey;
                        tag.UserImageKey = dialog.InfoUserImageKey;
                        if (tag.GroupName != dialog.InfoGroupName)
                        {
                            ListViewGroup oldGroup = item.Group;
                            tag.GroupName = dialog.InfoGroupName;
                            if (!string.IsNullOrEmpty(tag.GroupName))
                            {
                                if (!this.sheetInfo.GroupNames.Contains(tag.GroupName))
                                {
                                    this.sheetInfo.GroupNames.Add(tag.GroupName);
                                    base.Groups.Add(tag.GroupName, tag.GroupName);
                                }
                                item.Group = base.Groups[tag.GroupName];
                            }
                            else
                            {
                                item.Group = null;
                            }
                            if ((oldGroup != null) && (oldGroup.Items.Count <= 0))
                            {
                                base.Groups.Remove(oldGroup);
                                this.sheetInfo.GroupNames.Remove(oldGroup.Name);
                            }
                            if (this.LargeIcon)
                            {
                                base.Sort();
                                base.EnsureVisible(item.Index);
                            }
                            else
                            {
                                this.UpdateItems();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a new icon for a shortcut; library-file shortcuts get temporary bitmaps first,
        /// and without tempimage0 the user is told the icon cannot be changed and the method
        /// returns.
        /// </summary>
        public void ChangeIcomItem(ListViewItem item)
        {
            if ((this.sheetInfo != null) && (item != null))
            {
                ShortcutInfo tag = item.Tag as ShortcutInfo;
                if (tag != null)
                {
                    bool isLibraryFile = false;
                    if (!string.IsNullOrEmpty(tag.Arg))
                    {
                        isLibraryFile = tag.ID == "Cmd.Common.Paste.LoadToLibrary";
                        if (isLibraryFile)
                        {
                            ValleLia.Application.MainForm.OnCommand(tag.ID + "|" + tag.Arg + "|CreateTempBitmap");
                            if (this.UserImages["tempimage0"] == null)
                            {
                                ValleLia.Application.MessageBox.Show("レイアウトがない状態で、変更できません", "アイコンの変更", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                return;
                            }
                        }
                    }
                    // The radio button state comes from the stored parameter, falling back to
                    // whether the shortcut has no built-in ImageKey, and is saved again after the
                    // dialog whatever its result.
                    bool defaultChecked = Parameters.GetBoolean("Cmd.ShortcutPanel.SelectCommandIconDialog.DefaultRadioButtonChecked", string.IsNullOrEmpty(tag.ImageKey));
                    SelectCommandIconDialog dialog = new SelectCommandIconDialog();
                    dialog.SetImages(this.UserImages, defaultChecked);
                    dialog.UserImageKey = tag.UserImageKey;
                    if (ModalDialog.Show(dialog, "Cmd.ShortcutPanel.SelectCommandIconDialog") == System.Windows.Forms.DialogResult.OK)
                    {
                        // A new user key is applied only if the dialog returned one or the
                        // shortcut has a built-in image to fall back on, so a shortcut with
                        // neither keeps its current user icon.
                        if (!string.IsNullOrEmpty(dialog.UserImageKey) || !string.IsNullOrEmpty(tag.ImageKey))
                        {
                            tag.UserImageKey = dialog.UserImageKey;
                            if (tag.UserImageKey.Contains("temp"))
                            {
                                tag.UserImageKey = this.CreateUserImageFileforTempImage(tag.UserImageKey);
                            }
                        }
                    }
                    Parameters.set_Boolean("Cmd.ShortcutPanel.SelectCommandIconDialog.DefaultRadioButtonChecked", dialog.DefaultRadioButtonChecked);
                    if (isLibraryFile)
                    {
                        this.DeleteTempUserImageFile();
                    }
                }
            }
        }

        /// <summary>
        /// Saves one size variant of a user icon; the key gets a size suffix from the image width,
        /// e.g. key abc and width 96 give abc_96, while widths of 32 or less keep the bare key. A
        /// null image is ignored.
        /// </summary>
        public void CreateUserImageFileAndAddUserImages(string imageKey, System.Drawing.Image image)
        {
            if (image != null)
            {
                string userImagekeyforSize = this.GetUserImagekeyforSize(imageKey, image.Width);
                string str2 = IconSettingDialog.CreateUserImageFile(userImagekeyforSize, image);
                this.UserImages.Add(userImagekeyforSize, str2);
            }
        }

        /// <summary>
        /// Turns a temporary image into a permanent user icon with its 64, 96 and 128 variants and
        /// returns the new key, or an empty string when no file was created.
        /// </summary>
        public string CreateUserImageFileforTempImage(string tempImageKey)
        {
            // The temporary key is stored in the parameters before the file is written.
            Parameters.set_String("Cmd.ShortcutPanel.SelectCommandIconDialog.ImageKey", tempImageKey);
            string path = IconSettingDialog.CreateUserImageFile(this.UserImages[tempImageKey]);
            string imagekey = "";
            if (!string.IsNullOrEmpty(path))
            {
                imagekey = System.IO.Path.GetFileNameWithoutExtension(path).ToLowerInvariant();
                this.UserImages.Add(imagekey, path);
                this.CreateUserImageFileAndAddUserImages(imagekey, this.UserImages[tempImageKey + "_64"]);
                this.CreateUserImageFileAndAddUserImages(imagekey, this.UserImages[tempImageKey + "_96"]);
                this.CreateUserImageFileAndAddUserImages(imagekey, this.UserImages[tempImageKey + "_128"]);
            }
            return imagekey;
        }

        /// <summary>
        /// Removes a shortcut after the user confirms; in library-sharing mode the write must first
        /// be started, and a refused start leaves everything unchanged.
        /// </summary>
        public void DeleteItem(ListViewItem item)
        {
            if ((this.sheetInfo != null) && (item != null))
            {
                ShortcutInfo tag = item.Tag as ShortcutInfo;
                if (tag != null)
                {
                    if (ValleLia.Application.MessageBox.Show(string.Format("{0}を削除します。よろしいですか？", tag.Name), "削除", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK)
                    {
                        if (ValleLia.Application.SharingSettings.SharingModeLibrary && !ValleLia.Application.SharingSettings.WriteStartLibrary())
                        {
                            return;
                        }
                        // The group is read before removal so it can be dropped, from both the
                        // view and the sheet, once it is empty.
                        ListViewGroup group = item.Group;
                        base.Items.Remove(item);
                        this.sheetInfo.ShortcutInfos.Remove(tag);
                        if ((group != null) && (group.Items.Count <= 0))
                        {
                            base.Groups.Remove(group);
                            this.sheetInfo.GroupNames.Remove(group.Name);
                        }
                        // A library file may be referenced by shortcuts on any sheet, so the file
                        // is deleted only when no remaining shortcut in any sheet has the same
                        // command and argument; this runs after the item was removed from its own
                        // sheet.
                        if (tag.ID == "Cmd.Common.Paste.LoadToLibrary")
                        {
                            bool notRegistered = true;
                            foreach (ShortcutSheetInfo info2 in this.ShortcutPanelInfo.ShortcutSheetInfos)
                            {
                                foreach (ShortcutInfo info3 in info2.ShortcutInfos)
                                {
                                    if ((info3.ID == tag.ID) && (info3.Arg == tag.Arg))
                                    {
                                        notRegistered = false;
                                        break;
                                    }
                                }
                            }
                            if (notRegistered)
                            {
                                string path = tag.Arg;
                                File.Delete((ShortcutPanel.LibraryPath + @"LibraryFiles\") + path);
                            }
                        }
                        // In sharing mode the write is ended and the parent panel saves.
                        if (ValleLia.Application.SharingSettings.SharingModeLibrary && (this.ParentPanel != null))
                        {
                            ValleLia.Application.SharingSettings.WriteEndLibrary();
                            this.ParentPanel.Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the temporary images tempimage0 to tempimage13 in sizes 32, 64, 96 and 128 from
        /// UserImages and disposes them; size 32 uses the bare key, e.g. tempimage3, the others a
        /// suffix, e.g. tempimage3_96.
        /// </summary>
        public void DeleteTempUserImageFile()
        {
            int[] numArray = new int[] { 0x20, 0x40, 0x60, 0x80 };
            for (int i = 0; i < 14; i++)
            {
                string str = "tempimage" + i.ToString();
                foreach (int keySize in numArray)
                {
                    string userImagekeyforSize = this.GetUserImagekeyforSize(str, keySize);
                    System.Drawing.Image image = this.UserImages[userImagekeyforSize];
                    this.UserImages.Remove(userImagekeyforSize);
                    if (image != null)
                    {
                        image.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Saves through the parent panel; without one nothing is saved.
        /// </summary>
        public void SaveLocalLibrary()
        {
            ShortcutPanel panel = this.ParentPanel;
            if (panel != null)
            {
                panel.SaveLocalLibrary();
            }
        }

        /// <summary>
        /// Hit-tests items by bounds; in Details view each row is one pixel taller because
        /// Rectangle.Contains excludes the bottom edge, so the line between two rows still hits the
        /// upper row.
        /// </summary>
        public System.Windows.Forms.ListViewItem GetItem(System.Drawing.Point point)
        {
            foreach (ListViewItem item in this.Items)
            {
                Rectangle bounds = item.Bounds;
                if (!this.LargeIcon)
                {
                    bounds.Height++;
                }
                if (bounds.Contains(point))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the icon size to draw a fallback image at: from keySize it steps down by 32 while
        /// the image's longer side is at most keySize - 16, never going below 32. Example: 64-pixel
        /// image, keySize 128 → 96 → 64, and 64 &gt; 48 stops at 64; a 40-pixel image with keySize
        /// 96 ends at 32.
        /// </summary>
        public int GetNearImageSize(System.Drawing.Image image, int keySize)
        {
            if (image == null)
            {
                return 0x20;
            }
            int largerSide = image.Width;
            if (largerSide < image.Height)
            {
                largerSide = image.Height;
            }
            if ((largerSide > 0x20) && (keySize > 0x20))
            {
                while (largerSide <= (keySize - 0x10))
                {
                    keySize -= 0x20;
                    if (keySize <= 0x20)
                    {
                        return 0x20;
                    }
                }
                return keySize;
            }
            return 0x20;
        }

        /// <summary>
        /// Builds the UserImages key for a size: ("abc", 64) gives abc_64, while any size of 32 or
        /// less gives abc unchanged.
        /// </summary>
        public string GetUserImagekeyforSize(string imagekey, int size)
        {
            string str = imagekey;
            if (size > 0x20)
            {
                str = imagekey + "_" + size.ToString();
            }
            return str;
        }

        /// <summary>
        /// Moves a shortcut from one index of the sheet to another and rebuilds the list; equal or
        /// out-of-range indexes do nothing.
        /// </summary>
        public void InsertItem(int forIndex, int toIndex)
        {
            if (forIndex != toIndex)
            {
                if ((forIndex < 0) || (forIndex >= this.sheetInfo.ShortcutInfos.Count))
                {
                    return;
                }
                if ((toIndex < 0) || (toIndex >= this.sheetInfo.ShortcutInfos.Count))
                {
                    return;
                }
                ShortcutInfo item = this.sheetInfo.ShortcutInfos[forIndex];
                this.sheetInfo.ShortcutInfos.RemoveAt(forIndex);
                // After RemoveAt the list is one shorter, so a target that was the last index now
                // lies past the end and is appended; e.g. 5 items, moving 1 to 4: 4 > 3, so the
                // item is added at the end and lands at index 4.
                if (toIndex > (this.sheetInfo.ShortcutInfos.Count - 1))
                {
                    this.sheetInfo.ShortcutInfos.Add(item);
                }
                else
                {
                    this.sheetInfo.ShortcutInfos.Insert(toIndex, item);
                }
                this.UpdateItems();
                base.EnsureVisible(toIndex);
            }
        }

        /// <summary>
        /// Completes a move onto the marked item: the dragged shortcut is taken out of the sheet,
        /// renamed to be unique in the target group, inserted before or after the target and moved
        /// into its group.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            ListViewItem insertItem = this.dragInsertItem;
            int margin = DpiHelper.ToDevice(4);
            if (this.dragInsertItem != null)
            {
                // The area is widened by 4 logical pixels on each side because the insert line is
                // drawn across the item's edge.
                Rectangle bounds = this.dragInsertItem.Bounds;
                bounds.X -= margin;
                bounds.Y -= margin;
                int doubleMargin = margin * 2;
                bounds.Width += doubleMargin;
                bounds.Height += doubleMargin;
                base.Invalidate(bounds);
                this.dragInsertItem = null;
                if (!e.Data.GetDataPresent(typeof(ListViewItem)))
                {
                    return;
                }
                ListViewItem data = e.Data.GetData(typeof(ListViewItem)) as ListViewItem;
                if ((data != null) && (data != insertItem))
                {
                    ShortcutInfo tag = data.Tag as ShortcutInfo;
                    ShortcutInfo info2 = insertItem.Tag as ShortcutInfo;
                    if ((tag != null) && (info2 != null))
                    {
                        // Removing first means the name check ignores the dragged shortcut itself
                        // and the target index below is taken from the shortened list.
                        this.sheetInfo.ShortcutInfos.Remove(tag);
                        for (int i = 1; i < 100; i++)
                        {
                            string str = tag.Name;
                            if (i > 1)
                            {
                                str = str + "(" + i + ")";
                            }
                            if (!this.sheetInfo.Contains(info2.GroupName, str))
                            {
                                tag.Name = str;
                                break;
                            }
                        }
                        // Example: target at index 3 and a drop behind it inserts at 4; a drop in
                        // front inserts at 3 and pushes the target to 4.
                        int index = this.sheetInfo.ShortcutInfos.IndexOf(info2);
                        if (this.dragFrontInsert)
                        {
                            this.sheetInfo.ShortcutInfos.Insert(index, tag);
                        }
                        else
                        {
                            this.sheetInfo.ShortcutInfos.Insert(index + 1, tag);
                        }
                        tag.GroupName = info2.GroupName;
                        // In tile view the ListViewItem is moved to the same index and Sort
                        // applies the new order and group; Details view is rebuilt from the sheet.
                        if (this.LargeIcon)
                        {
                            base.Items.Remove(data);
                            if (this.dragFrontInsert)
                            {
                                base.Items.Insert(index, data);
                            }
                            else
                            {
                                base.Items.Insert(index + 1, data);
                            }
                            data.Group = insertItem.Group;
                            base.Sort();
                        }
                        else
                        {
                            this.UpdateItems();
                            if (this.dragFrontInsert)
                            {
                                base.EnsureVisible(index);
                            }
                            else
                            {
                                base.EnsureVisible(index + 1);
                            }
                        }
                        // Drops every group left empty by the move, in the view and in the sheet;
                        // j is stepped back so the group that slides into the removed slot is
                        // checked too.
                        for (int j = 0; j < base.Groups.Count; j++)
                        {
                            ListViewGroup group = base.Groups[j];
                            if (group.Items.Count <= 0)
                            {
                                base.Groups.Remove(group);
                                this.sheetInfo.GroupNames.Remove(group.Name);
                                j--;
                            }
                        }
                        this.SaveLocalLibrary();
                    }
                }
            }
        }

        /// <summary>
        /// Overridden without calling the base class, so DragEnter is not raised; the drop effect
        /// is decided in OnDragOver.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
        }

        /// <summary>
        /// Clears the insert marker and repaints the whole control when the drag leaves.
        /// </summary>
        protected override void OnDragLeave(EventArgs e)
        {
            if (this.dragInsertItem != null)
            {
                this.dragInsertItem = null;
                base.Invalidate();
            }
        }

        /// <summary>
        /// The effect stays None unless a ShortcutInfo item is dragged over another item; the old
        /// marker area is repainted first so only one insert line is ever shown.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            e.Effect = System.Windows.Forms.DragDropEffects.None;
            int margin = DpiHelper.ToDevice(4);
            if (this.dragInsertItem != null)
            {
                Rectangle bounds = this.dragInsertItem.Bounds;
                bounds.X -= margin;
                bounds.Y -= margin;
                int doubleMargin = margin * 2;
                bounds.Width += doubleMargin;
                bounds.Height += doubleMargin;
                base.Invalidate(bounds);
                this.dragInsertItem = null;
            }
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                ListViewItem data = e.Data.GetData(typeof(ListViewItem)) as ListViewItem;
                if (data == null)
                {
                    return;
                }
                if (!(data.Tag is ShortcutInfo))
                {
                    return;
                }
                Point location = new Point(e.X, e.Y);
                location = base.PointToClient(location);
                if ((this.dragInsertItem = this.GetItem(location)) != null)
                {
                    // Tiles split at the horizontal middle and detail rows at the vertical middle;
                    // a point exactly on the middle counts as in front.
                    if (this.LargeIcon)
                    {
                        int left = this.dragInsertItem.Bounds.Left +
                            (this.dragInsertItem.Bounds.Width / 2);
                        if (location.X <= left)
                        {
                            this.dragFrontInsert = true;
                        }
                        else
                        {
                            this.dragFrontInsert = false;
                        }
                    }
                    else
                    {
                        int top = this.dragInsertItem.Bounds.Top + 
                            (this.dragInsertItem.Bounds.Height / 2);
                        if (location.Y <= top)
                        {
                            this.dragFrontInsert = true;
                        }
                        else
                        {
                            this.dragFrontInsert = false;
                        }
                    }
                    e.Effect = System.Windows.Forms.DragDropEffects.Move;
                    Rectangle rectangle2 = this.dragInsertItem.Bounds;
                    rectangle2.X -= margin;
                    rectangle2.Y -= margin;
                    int textDoubleMargin = margin * 2;
                    rectangle2.Width += textDoubleMargin;
                    rectangle2.Height += textDoubleMargin;
                    base.Invalidate(rectangle2);
                }
            }
        }

        /// <summary>
        /// Paints each item itself: a highlight for the hot or edit item, the icon, the name below
        /// or beside it, and the insert line while dragging; items without a ShortcutInfo tag are
        /// not drawn.
        /// </summary>
        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            int largeIconSize;
            ShortcutInfo tag = e.Item.Tag as ShortcutInfo;
            if (tag != null)
            {
                System.Drawing.Image image;
                if ((this.hotItem == e.Item) || (this.editItem == e.Item))
                {
                    Rectangle bounds = e.Bounds;
                    bounds.Width--;
                    bounds.Height--;
                    // A one-pixel border in the menu border color, then the inside filled with the
                    // selection color; a flat gradient uses its begin color, otherwise
                    // MenuItemSelected is used.
                    Pen pen = new Pen(this.renderer.ColorTable.MenuItemBorder);
                    e.Graphics.DrawRectangle(pen, bounds);
                    pen.Dispose();
                    bounds.X++;
                    bounds.Y++;
                    bounds.Width--;
                    bounds.Height--;
                    Color color = new Color();
                    if (this.renderer.ColorTable.MenuItemSelectedGradientBegin == this.renderer.ColorTable.MenuItemSelectedGradientEnd)
                    {
                        color = this.renderer.ColorTable.MenuItemSelectedGradientBegin;
                    }
                    else
                    {
                        color = this.renderer.ColorTable.MenuItemSelected;
                    }
                    SolidBrush brush = new SolidBrush(color);
                    e.Graphics.FillRectangle(brush, bounds);
                }
                Rectangle destRect = new Rectangle();
                Rectangle rectangle3 = new Rectangle();
                if (this.LargeIcon)
                {
                    // A user icon is looked up at the current size first; if that variant is
                    // missing the base image is used at the size GetNearImageSize picks, and
                    // built-in icons are always drawn at 32.
                    largeIconSize = this.LargeIconSize;
                    if (!string.IsNullOrEmpty(tag.UserImageKey))
                    {
                        string userImagekeyforSize = this.GetUserImagekeyforSize(tag.UserImageKey, largeIconSize);
                        image = this.UserImages[userImagekeyforSize];
                        if (image == null)
                        {
                            image = this.UserImages[tag.UserImageKey];
                            largeIconSize = this.GetNearImageSize(image, this.LargeIconSize);
                        }
                    }
                    else
                    {
                        largeIconSize = 0x20;
                        image = LargeImages[tag.ImageKey];
                    }
                    int spacing = DpiHelper.ToDevice(1);
                    largeIconSize = DpiHelper.ToDevice(largeIconSize);
                    // The icon is centered across the tile and within the icon slot below a
                    // two-pixel gap; e.g. at 96 with a 64-pixel fallback it is shifted down (96 -
                    // 64) / 2 = 16 logical pixels.
                    destRect.X = e.Bounds.X + ((e.Bounds.Width - largeIconSize) / 2);
                    destRect.Y = e.Bounds.Y + (spacing * 2) + ((DpiHelper.ToDevice(this.LargeIconSize) - largeIconSize) / 2);
                    destRect.Width = largeIconSize;
                    destRect.Height = largeIconSize;
                    rectangle3.X = e.Bounds.X;
                    // The name takes the space below the full icon slot plus three spacing units,
                    // whatever size the icon was drawn at, so names line up across tiles.
                    rectangle3.Y = (DpiHelper.ToDevice(this.LargeIconSize) + e.Bounds.Y) + (spacing * 3);
                    rectangle3.Width = e.Bounds.Width;
                    rectangle3.Height = e.Bounds.Bottom - rectangle3.Y;
                }
                else
                {
                    int smallSpacing = DpiHelper.ToDevice(1);
                    int smallIconSize = DpiHelper.ToDevice(0x10);
                    if (!string.IsNullOrEmpty(tag.UserImageKey))
                    {
                        image = this.UserImages[tag.UserImageKey];
                    }
                    else
                    {
                        image = SmallImages[tag.ImageKey];
                    }
                    // In detail rows the 16-pixel icon sits two spacing units from the left,
                    // centered vertically, with the name right of it on one line.
                    destRect.X = e.Bounds.X + (smallSpacing * 2);
                    destRect.Y = e.Bounds.Y + ((e.Bounds.Height - smallIconSize) / 2);
                    destRect.Width = smallIconSize;
                    destRect.Height = smallIconSize;
                    rectangle3.X = destRect.Right + smallSpacing;
                    rectangle3.Y = e.Bounds.Y;
                    rectangle3.Width = e.Bounds.Right - rectangle3.X;
                    rectangle3.Height = e.Bounds.Height;
                }
                if (image != null)
                {
                    e.Graphics.DrawImage(image, destRect);
                }
                else
                {
                    // A missing image is shown as a black square, keeping the layout the same.
                    e.Graphics.FillRectangle(System.Drawing.Brushes.Black, destRect);
                }
                TextFormatFlags flags2 = this.LargeIcon ? (TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.HorizontalCenter) : (TextFormatFlags.SingleLine | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                System.Drawing.Color foreColor = base.ForeColor;
                TextRenderer.DrawText(e.Graphics, tag.Name, this.Font, rectangle3, foreColor, flags2);
                if (this.dragInsertItem == e.Item)
                {
                    // The insert line is a strip 2 × 4 logical pixels wide centered on the left or
                    // right edge for tiles, or on the top or bottom edge for rows, matching the
                    // 4-pixel margin the drag handlers repaint.
                    Rectangle rect = e.Bounds;
                    int dy = DpiHelper.ToDevice(4);
                    if (this.LargeIcon)
                    {
                        if (this.dragFrontInsert)
                        {
                            rect.X = rect.Left - dy;
                        }
                        else
                        {
                            rect.X = rect.Right - dy;
                        }
                        rect.Width = dy * 2;
                    }
                    else
                    {
                        if (this.dragFrontInsert)
                        {
                            rect.Y = rect.Top - dy;
                        }
                        else
                        {
                            rect.Y = rect.Bottom - dy;
                        }
                        rect.Height = dy * 2;
                    }
                    System.Drawing.Color foreColor2 = base.ForeColor;
                    ValleLia.Forms.ControlPaint.DrawInsertLine(e.Graphics, rect, this.LargeIcon, foreColor2);
                }
            }
        }

        /// <summary>
        /// A drag starts only while the context menu is enabled and the dragged item is the one
        /// under the pointer.
        /// </summary>
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            if (this.EnabledContextMenu && (this.hotItem == e.Item))
            {
                base.DoDragDrop(e.Item, System.Windows.Forms.DragDropEffects.Move);
            }
        }

        /// <summary>
        /// A left click on the hot item runs its command: ID|Arg|SubArg when both are set, ID|Arg
        /// when only Arg is set, and the bare ID otherwise; SubArg is never sent without Arg.
        /// HotItem is cleared before the command runs.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                ListViewItem hotItem = this.HotItem;
                this.HotItem = null;
                if (hotItem != null)
                {
                    ShortcutInfo tag = hotItem.Tag as ShortcutInfo;
                    if (tag != null)
                    {
                        if (!string.IsNullOrEmpty(tag.Arg))
                        {
                            if (!string.IsNullOrEmpty(tag.SubArg))
                            {
                                string str3 = "|";
                                string arg = tag.Arg;
                                string id = tag.ID;
                                ValleLia.Application.MainForm.OnCommand(id + str3 + arg + str3 + tag.SubArg);
                            }
                            else
                            {
                                string str2 = "|";
                                string str = tag.Arg;
                                string str9 = tag.ID;
                                ValleLia.Application.MainForm.OnCommand(str9 + str2 + str);
                            }
                        }
                        else
                        {
                            string id = tag.ID;
                            ValleLia.Application.MainForm.OnCommand(id);
                        }
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.HotItem = null;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point location = e.Location;
            Point point = e.Location;
            // Tracks the item under the pointer so OnDrawItem can highlight it and a later click
            // or menu knows its target.
            this.HotItem = base.GetItemAt(point.X, location.Y);
            base.OnMouseMove(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps the single column as wide as the control in Details view so names are not cut
            // off early.
            if (base.View == System.Windows.Forms.View.Details)
            {
                base.Columns[0].Width = this.ClientSize.Width;
            }
        }

        /// <summary>
        /// Copies the hot item into EditItem because the hot item is cleared once the pointer
        /// leaves the list for the menu; entries that need an item are enabled only when one was
        /// under the pointer, and Paste only when something was copied.
        /// </summary>
        private void ContextMenu_Opened(object sender, EventArgs e)
        {
            this.EditItem = this.HotItem;
            foreach (ToolStripItem menuItem in base.ContextMenuStrip.Items)
            {
                if (menuItem.Name == "Add")
                {
                    menuItem.Enabled = true;
                }
                else if (menuItem.Name == "Delete")
                {
                    menuItem.Enabled = this.EditItem != null;
                }
                else if (menuItem.Name == "Copy")
                {
                    menuItem.Enabled = this.EditItem != null;
                }
                else if (menuItem.Name == "Cut")
                {
                    menuItem.Enabled = this.EditItem != null;
                }
                else if (menuItem.Name == "Paste")
                {
                    menuItem.Enabled = this.copyInfo != null;
                }
                else if (menuItem.Name == "Property")
                {
                    menuItem.Enabled = this.EditItem != null;
                }
                else if (menuItem.Name == "ChangeIcom")
                {
                    menuItem.Enabled = this.EditItem != null;
                }
            }
        }

        private void ContextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // When an entry was clicked, EditItem is kept for ContextMenuItem_Click, which clears
            // it itself after running the command.
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
            {
                this.EditItem = null;
            }
        }

        private void ContextMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                if (menuItem.Name == "Add")
                {
                    this.AddItem();
                    this.SaveLocalLibrary();
                }
                else if (menuItem.Name == "Delete")
                {
                    this.DeleteItem(this.EditItem);
                    this.SaveLocalLibrary();
                }
                else if (menuItem.Name == "Copy")
                {
                    this.CopyItem(this.EditItem);
                }
                else if (menuItem.Name == "Cut")
                {
                    this.CutItem(this.EditItem);
                    this.SaveLocalLibrary();
                }
                else if (menuItem.Name == "Paste")
                {
                    this.PasteItem();
                    this.SaveLocalLibrary();
                }
                else if (menuItem.Name == "Property")
                {
                    // The full editor is used only when debug mode is on and the
                    // ShortcutItemFullEdit debug flag is set.
                    if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("ShortcutItemFullEdit"))
                    {
                        this.PropertyItemFullEdit(this.EditItem);
                    }
                    else
                    {
                        this.PropertyItem(this.EditItem);
                    }
                    this.SaveLocalLibrary();
                }
                else if (menuItem.Name == "ChangeIcom")
                {
                    this.ChangeIcomItem(this.EditItem);
                    this.SaveLocalLibrary();
                }
            }
            // Cleared after every command, which also removes the edit highlight.
            this.EditItem = null;
        }
    }
}
