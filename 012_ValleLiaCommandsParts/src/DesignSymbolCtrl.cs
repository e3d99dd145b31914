/*
 * Serves as the design-symbol part of a parts-placement panel, with typed properties over its
 * input controls for aggregation, type number, height, electrical load, mark and diffuser settings
 * and the part name. It fills a list view of symbols, either from the folders of a parts tree or,
 * when no tree is given, from the edited selection. Each list item's Tag holds a tuple of tree
 * item, symbol item and reference item, which the selection helpers read back. Items without a
 * cached icon are collected in addedListItems. CreateIconTask later builds their icons off the UI
 * thread and hands each one back through Invoke to SetListIcon, which uses the same image-key
 * prefix as ClearListViewItems. Static helpers read design symbol tables and create symbol icons
 * for other callers.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.XPath;
using Db = ValleLia.Databases;
using Ent = ValleLia.Entities;
using Math = ValleLia.Math;
using Cmd = ValleLia.Commands;
using Ap = ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using Image = System.Drawing.Image;

namespace ValleLia.Commands.Parts
{
    public partial class DesignSymbolCtrl : SpotPartsControl, IMoveFocusByEnterKey
    {
        public event DesignSymbolCopyEventHandler? DesignSymbolCopyAddClicked;

        public override string CtrlType => "Ctrl";

        public string AggregateGroupKey
        {
            get
            {
                // Takes the key of the selected group entry. With no selection (index -1), or an
                // entry that is not an AggregateInfosGroup, the getter falls back to "Machine".
                int selectedIndex = valueBoxAggregateGroupKey.SelectedIndex;
                if (0 <= selectedIndex)
                {
                    Tools.AggregateInfosGroup? infos = valueBoxAggregateGroupKey.Items[selectedIndex] as Tools.AggregateInfosGroup;
                    if (infos != null)
                        return infos.Key;
                }
                return "Machine";
            }
            set
            {
                // The first entry whose key equals the value is selected. If no entry matches, the
                // previous selection stays as it is.
                for (int i = 0; i < valueBoxAggregateGroupKey.Items.Count; i++)
                {
                    Tools.AggregateInfosGroup? infos = valueBoxAggregateGroupKey.Items[i] as Tools.AggregateInfosGroup;
                    if (infos != null && infos.Key == value)
                    {
                        valueBoxAggregateGroupKey.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        public bool Aggregate
        {
            get => radioButtonAggregate.Checked;
            set
            {
                // Both radio buttons are set explicitly, so the pair stays opposite even when the
                // two are not grouped.
                radioButtonAggregate.Checked = value;
                radioButtonNonAggregate.Checked = !value;
            }
        }

        public string AggregateGroup1
        {
            get => valueBoxAggregateGroup1.Value;
            set => valueBoxAggregateGroup1.Value = value;
        }

        public string AggregateGroup2
        {
            get => valueBoxAggregateGroup2.Value;
            set => valueBoxAggregateGroup2.Value = value;
        }

        public string AggregateGroup3
        {
            get => valueBoxAggregateGroup3.Value;
            set => valueBoxAggregateGroup3.Value = value;
        }

        public bool IsSetTypeNumber
        {
            get => checkBoxTypeNumber.Checked;
            set => checkBoxTypeNumber.Checked = value;
        }

        public string TypeNumber
        {
            get => valueBoxTypeNumber.Value;
            set => valueBoxTypeNumber.Value = value;
        }

        public string HeightType
        {
            get => valueBoxHeight.Value;
            set => valueBoxHeight.Value = value;
        }

        public double ElExtraLength
        {
            get => valueBoxElExtraLength.ValueDouble;
            set => valueBoxElExtraLength.ValueDouble = value;
        }

        public bool UseElLoadCapacityW
        {
            // Index 0 of this combo box means the load is entered in W, and any other index means
            // kW.
            get => flatComboBoxUseElLoadCapacityW.Selected == 0;
            set
            {
                // The chosen index is also stored in the field of the same name, so the field and
                // the combo box agree after a programmatic set.
                int n = value ? 0 : 1;
                flatComboBoxUseElLoadCapacityW.Selected = n;
                flatComboBoxUseElLoadCapacityW_Selected = n;
            }
        }

        public double ElLoadCapacityKW
        {
            get
            {
                // Zero or negative entries read as 0. The value is converted to kW only when the
                // box is in W, e.g. 1500 shown with W selected gives 1.5.
                var value = valueBoxElLoadCapacityKW.ValueDouble;
                if (value <= 0.0)
                    value = 0.0;
                if (UseElLoadCapacityW)
                    value /= 1000.0;
                return value;
            }
            set
            {
                // The conversion uses the unit selected at the moment of the set, e.g. 2.0 kW with
                // W selected shows 2000. Set UseElLoadCapacityW before this property, or the
                // number will be read in the other unit.
                if (UseElLoadCapacityW)
                    value *= 1000.0;
                valueBoxElLoadCapacityKW.ValueDouble = value;
            }
        }

        public bool UseElLoadCapacityKVA
        {
            // Unlike the W combo box, index 1 here selects kVA and index 0 selects VA.
            get => flatComboBoxUseElLoadCapacityKVA.Selected == 1;
            set
            {
                int n = value ? 1 : 0;
                flatComboBoxUseElLoadCapacityKVA.Selected = n;
                flatComboBoxUseElLoadCapacityKVA_Selected = n;
            }
        }

        public double ElLoadCapacityVA
        {
            get
            {
                // Negative or zero entries read as 0. A kVA entry is scaled to VA, e.g. 3 in kVA
                // gives 3000.
                var value = valueBoxElLoadCapacityVA.ValueDouble;
                if (value <= 0.0)
                    value = 0.0;
                if (UseElLoadCapacityKVA)
                    value *= 1000.0;
                return value;
            }
            set
            {
                // Converts back using the current unit, e.g. 3000 VA with kVA selected shows 3.
                // Set UseElLoadCapacityKVA first.
                if (UseElLoadCapacityKVA)
                    value /= 1000.0;
                valueBoxElLoadCapacityVA.ValueDouble = value;
            }
        }

        public string ElPhase
        {
            get => valueBoxElPhase.Value;
            set => valueBoxElPhase.Value = value;
        }

        public double ElVoltage
        {
            get => valueBoxElVoltage.ValueDouble;
            set => valueBoxElVoltage.ValueDouble = value;
        }

        public double ElOpeRatedCurrent
        {
            get => valueBoxElOpeRatedCurrent.ValueDouble;
            set => valueBoxElOpeRatedCurrent.ValueDouble = value;
        }

        public double ElOpeMaxCurrent
        {
            get => valueBoxElOpeMaxCurrent.ValueDouble;
            set => valueBoxElOpeMaxCurrent.ValueDouble = value;
        }

        public string ElConstructionSection
        {
            get => valueBoxElConstructionSection.Value;
            set => valueBoxElConstructionSection.Value = value;
        }

        public string ElStartMethod
        {
            get => valueBoxElStartMethod.Value;
            set => valueBoxElStartMethod.Value = value;
        }

        public bool IsMoveWithElWire
        {
            get => checkBoxMoveWithWire.Checked;
            set => checkBoxMoveWithWire.Checked = value;
        }

        public bool IsElWireAutoOffset
        {
            get => checkBoxIsAutoOffsetForElectricWire.Checked;
            set => checkBoxIsAutoOffsetForElectricWire.Checked = value;
        }

        public bool IsAddMark
        {
            get => checkBoxAddMark.Checked;
            set => checkBoxAddMark.Checked = value;
        }

        public double AddMarkWidthLocation
        {
            // This value and the next mark and diffuser sizes are held in fields rather than
            // controls. They are only stored and returned here.
            get => addMarkWidthLocation;
            set => addMarkWidthLocation = value;
        }

        public double AddMarkHeightLocation
        {
            get => addMarkHeightLocation;
            set => addMarkHeightLocation = value;
        }

        public bool AddMarkIsNoPrint
        {
            get => addMarkIsNoPrint;
            set => addMarkIsNoPrint = value;
        }

        public bool IsDiffuserWithBox
        {
            get => checkBoxIsDiffuserWithBox.Checked;
            set => checkBoxIsDiffuserWithBox.Checked = value;
        }

        public bool IsDiffuserMark
        {
            get => checkBoxIsDiffuserMark.Checked;
            set => checkBoxIsDiffuserMark.Checked = value;
        }

        public double DiffuserMarkSize
        {
            get => diffuserMarkSize;
            set => diffuserMarkSize = value;
        }

        public bool DiffuserMarkIsBalloon
        {
            get => radioButtonDiffuserMarkIsBalloon.Checked;
            set
            {
                // Only a real change touches the radio buttons and raises
                // diffuserMarkDrawMarkFlag. Assigning the current value leaves the flag as it was.
                if (DiffuserMarkIsBalloon != value)
                {
                    // False checks the suction button instead of unchecking the balloon one, so
                    // one of the two buttons always ends up checked.
                    if (value)
                        radioButtonDiffuserMarkIsBalloon.Checked = true;
                    else
                        radioButtonDiffuserMarkIsSuction.Checked = true;
                    diffuserMarkDrawMarkFlag = true;
                }
            }
        }

        public bool DiffuserMarkDrawMarkFlag
        {
            // The flag is set by DiffuserMarkIsBalloon and is only cleared through this setter.
            get => diffuserMarkDrawMarkFlag;
            set => diffuserMarkDrawMarkFlag = value;
        }

        public double DiffuserMarkSeparation
        {
            get => diffuserMarkSeparation;
            set => diffuserMarkSeparation = value;
        }

        public short DiffuserMarkLayerWidth
        {
            get => diffuserMarkLayerWidth;
            set => diffuserMarkLayerWidth = value;
        }

        public short DiffuserMarkLineThickness
        {
            get => diffuserMarkLineThickness;
            set => diffuserMarkLineThickness = value;
        }

        public DesignSymbolAirDirection DiffuserMarkAirDirection
        {
            get
            {
                // Indices 0 to 8 map to the directions in list order. Any other index, such as -1
                // with nothing selected, reads as None.
                switch (valueBoxDiffuserMarkAirDirection.SelectedIndex)
                {
                    case 0: return DesignSymbolAirDirection.WholeAim;
                    case 1: return DesignSymbolAirDirection.Top2Direction;
                    case 2: return DesignSymbolAirDirection.Bottom2Direction;
                    case 3: return DesignSymbolAirDirection.Right2Direction;
                    case 4: return DesignSymbolAirDirection.Left2Direction;
                    case 5: return DesignSymbolAirDirection.Top1Direction;
                    case 6: return DesignSymbolAirDirection.Bottom1Direction;
                    case 7: return DesignSymbolAirDirection.Right1Direction;
                    case 8: return DesignSymbolAirDirection.Left1Direction;
                }
                return DesignSymbolAirDirection.None;
            }
            set
            {
                switch (value)
                {
                    case DesignSymbolAirDirection.WholeAim:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 0;
                        break;
                    case DesignSymbolAirDirection.Top2Direction:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 1;
                        break;
                    case DesignSymbolAirDirection.Bottom2Direction:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 2;
                        break;
                    case DesignSymbolAirDirection.Right2Direction:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 3;
                        break;
                    case DesignSymbolAirDirection.Left2Direction:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 4;
                        break;
                    case DesignSymbolAirDirection.Top1Direction:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 5;
                        break;
                    case DesignSymbolAirDirection.Bottom1Direction:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 6;
                        break;
                    case DesignSymbolAirDirection.Right1Direction:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 7;
                        break;
                    case DesignSymbolAirDirection.Left1Direction:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 8;
                        break;
                    // None and any unlisted value select index 0. Writing None and reading it back
                    // therefore gives WholeAim.
                    default:
                        valueBoxDiffuserMarkAirDirection.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string PartsName
        {
            get => valueBoxName.Value;
            set => valueBoxName.Value = value;
        }

        private bool IsSymbolSizeWH(Db.PartsItem symbolPartsItem)
        {
            // A missing selection counts as not sized by width and height.
            if (symbolPartsItem == null)
                return false;
            return symbolPartsItem.IsDesignSymbolSizeWH();
        }

        private bool IsSymbolSizeWH()
        {
            var symbolPartsItem = GetSelectedSymbolPartsItem();
            return IsSymbolSizeWH(symbolPartsItem);
        }

        private Db.PartsItem GetSelectedSymbolPartsItem()
        {
            Db.PartsItem? symbolPartsItem = null;
            // Only the first selected item is read. Placeholder entries whose Tag is null, and an
            // empty selection, both give null.
            if (listView.SelectedItems.Count != 0)
            {
                var tuple = listView.SelectedItems[0].Tag as Tuple<Tools.SpotPartsTreeItem, Db.PartsItem, Db.PartsItem>;
                if (tuple != null)
                    symbolPartsItem = tuple.Item2;
            }
            return symbolPartsItem;
        }

        private Tools.SpotPartsTreeItem GetSelectedSymbolTreeItem()
        {
            Tools.SpotPartsTreeItem? treeItem = null;
            if (listView.SelectedItems.Count != 0)
            {
                // Reads the same tuple as GetSelectedSymbolPartsItem, but returns its tree item.
                // For entries built from the edited selection this is null.
                var tuple = listView.SelectedItems[0].Tag as Tuple<Tools.SpotPartsTreeItem, Db.PartsItem, Db.PartsItem>;
                if (tuple != null)
                    treeItem = tuple.Item1;
            }
            return treeItem;
        }

        private string GetPreviousItemID(Db.PartsItem symbolPartsItem)
        {
            // With no symbol the ID is empty. Symbols in the shared user sheet get the
            // "\UserSharing" suffix on their FullID.
            if (symbolPartsItem == null)
                return "";
            if (Arg.DlgFileType == Db.PartsSheetFileTypes.DesignSymbolsUser)
            {
                string suffix = "\\UserSharing";
                return symbolPartsItem.FullID + suffix;
            }
            else
            {
                return symbolPartsItem.FullID;
            }
        }

        private string GetPreviousItemID()
        {
            Db.PartsItem? symbolPartsItem = GetSelectedSymbolPartsItem();
            return GetPreviousItemID(symbolPartsItem);
        }

        private void ClearListViewItems()
        {
            // Selection and items are cleared before the icons they point to are disposed.
            listView.SelectedItems.Clear();
            listView.Items.Clear();
            // The image list is detached first, so the list view holds no reference to images
            // while they are disposed.
            ImageList imageList = listView.LargeImageList;
            listView.LargeImageList = null;
            if (imageList != null)
            {
                // Only images under the symbol key prefix are disposed. Other entries in the list,
                // such as the one behind "None", are left alone.
                foreach (string key in imageList.Images.Keys)
                {
                    if (!key.StartsWith("Cmd.Parts.DesignSymbolCtrl.DesignSymbol."))
                        continue;
                    Image? image = imageList.Images[key];
                    if (image != null)
                        image.Dispose();
                }
            }
        }

        private void UpdateListView(Tools.SpotPartsTree treeList, ref int selectedIndex)
        {
            // The image list is detached while items and their images are added, and reattached
            // once the loop ends.
            ImageList imageList = listView.LargeImageList;
            listView.LargeImageList = null;
            selectedIndex = -1;
            for (int i = 0; i < treeList.TreeItemCount; i++)
            {
                var treeItem = treeList.get_TreeItem(i);
                // Tree items whose folder cannot be found in the loaded sheets are skipped.
                var folder = Arg.LoadPartsSheets.GetPartsFolder(treeItem.FolderFullID);
                if (folder == null)
                    continue;
                // The folder-level property gates the item-level check, so an item's flag is read
                // only when its folder declares that property.
                bool isNoPartConfig = folder.ContainsProperty("部材配置の非表示");
                foreach (var itemId in folder.ItemIDs)
                {
                    var symbolPartsItem = folder.GetPartsItem(itemId);
                    if (symbolPartsItem == null)
                        continue;
                    if (isNoPartConfig && symbolPartsItem.GetBooleanPropertyValue("部材配置の非表示", false))
                        continue;
                    // While editing, if a listed symbol needs revision and the selected folder of
                    // the same sheet holds the same item, that folder's copy is shown instead.
                    if (Arg.IsEdit && Arg.SelectPartsFolder != null && symbolPartsItem.IsNeedRevision() && !Arg.EditEqualsRevisionID && Arg.SelectPartsFolder.SheetID == symbolPartsItem.SheetID && Arg.SelectPartsFolder.ContainsItem(symbolPartsItem.ItemID))
                        symbolPartsItem = Arg.SelectPartsFolder.GetPartsItem(symbolPartsItem.ItemID);
                    var refSymbolPartsItem = Arg.FindDesignSymbolRefPartsItem(symbolPartsItem);

                    var listViewItem = new ListViewItem();
                    listViewItem.Name = itemId;
                    listViewItem.Text = symbolPartsItem.ItemName;
                    listViewItem.Tag = new Tuple<Tools.SpotPartsTreeItem, Db.PartsItem, Db.PartsItem>(treeItem, symbolPartsItem, refSymbolPartsItem);
                    // A symbol with no temporary icon gets the "None" image for now. It is
                    // recorded in addedListItems so CreateIconTask can build its icon later.
                    Image icon = LoadTemporarySymbolIcon(symbolPartsItem);
                    if (icon != null)
                    {
                        // The key is the prefix plus FullID, the same key SetListIcon uses, so a
                        // late icon and a cached icon share one naming scheme.
                        string key = "Cmd.Parts.DesignSymbolCtrl.DesignSymbol." + symbolPartsItem.FullID;
                        imageList.Images.Add(key, icon);
                        listViewItem.ImageKey = key;
                    }
                    else
                    {
                        addedListItems[symbolPartsItem] = listViewItem;
                        listViewItem.ImageKey = "None";
                    }
                    listView.Items.Add(listViewItem);
                    var defaultPartsID = new Tools.PartsID(symbolPartsItem.FullID);
                    // If several items match the default parts ID, the last one wins because
                    // selectedIndex is overwritten on each match.
                    if (defaultPartsID.IsEqual(Arg.DefaultPartsID))
                        selectedIndex = listView.Items.Count - 1;
                }
            }
            listView.LargeImageList = imageList;
            if (selectedIndex == -1 && listView.Items.Count > 0)
            {
                // With no default match, the index stored under the parameter key is reused. An
                // out-of-range value falls back to 0, e.g. a stored 7 with 5 items selects the
                // first item.
                string key = Arg.ParametersKeyList + ".SymbolIndex";
                int n = Parameters.GetInt32(key, 0);
                if (n < 0 || n >= listView.Items.Count)
                    n = 0;
                selectedIndex = n;
            }
            int index = selectedIndex;
            if (index >= 0)
            {
                listView.SelectedIndices.Add(index);
            }
            if (listView.SelectedIndices.Count > 0)
            {
                listView.EnsureVisible(listView.SelectedIndices[0]);
            }
        }

        private void UpdateListViewNotSelect(ref int selectedIndex)
        {
            // Three cases are handled. A mixed selection or a folder that is not a design-symbol
            // class gets a single placeholder entry. Otherwise, in edit mode, the folder's own
            // items are listed.
            selectedIndex = -1;
            var folder = Arg.SelectPartsFolder;
            if (Arg.EditMixiedSelect)
            {
                var listViewItem = new ListViewItem();
                listViewItem.Name = "Mixied";
                listViewItem.Text = "(複数種類の記号)";
                listViewItem.Tag = null;
                listViewItem.ImageKey = "None";
                listView.Items.Add(listViewItem);

                // Placeholder entries carry a null Tag, so the detail tab is disabled and the
                // ratio button hidden. The selection helpers return null for them.
                tabControlDetail.Enabled = false;
                buttonSymbolRatio.Visible = false;
            }
            else if (!folder.IsDesignSymbolClass())
            {
                var listViewItem = new ListViewItem();
                listViewItem.Name = "ByRefParts";
                listViewItem.Text = "(部材標準の記号)";
                listViewItem.Tag = null;
                listViewItem.ImageKey = "None";
                listView.Items.Add(listViewItem);

                tabControlDetail.Enabled = false;
                buttonSymbolRatio.Visible = false;
            }
            else
            {
                foreach (var itemId in folder.ItemIDs)
                {
                    var symbolPartsItem = folder.GetPartsItem(itemId);
                    if (symbolPartsItem == null)
                        continue;
                    if (Arg.IsEdit)
                    {
                        // A non-empty default parts ID narrows the list to the matching item. An
                        // empty one lists every item in the folder.
                        if (!Arg.DefaultPartsID.IsEmpty())
                        {
                            if (!symbolPartsItem.PartsID.IsEqual(Arg.DefaultPartsID))
                                continue;
                        }

                        var listViewItem = new ListViewItem();
                        listViewItem.Name = itemId;
                        listViewItem.Text = symbolPartsItem.ItemName;
                        listViewItem.Tag = new Tuple<Tools.SpotPartsTreeItem, Db.PartsItem, Db.PartsItem>(null, symbolPartsItem, null);
                        // Icons here are built at once on the calling thread. The key adds
                        // SheetRevisionID, so two revisions of one item get separate images.
                        Image icon = CreateSymbolIcon(null, false, Arg, symbolPartsItem);
                        if (icon != null)
                        {
                            string key = "Cmd.Parts.DesignSymbolCtrl.DesignSymbol." + symbolPartsItem.FullID + "." + symbolPartsItem.SheetRevisionID;
                            listView.LargeImageList.Images.Add(key, icon);
                            listViewItem.ImageKey = key;
                        }
                        listView.Items.Add(listViewItem);
                        addedListItems[symbolPartsItem] = listViewItem;
                    }
                }
            }
            // The last entry is selected, which is the placeholder or the last listed item. An
            // empty list leaves selectedIndex at -1.
            if (listView.Items.Count >= 1)
            {
                int index = listView.Items.Count - 1;
                selectedIndex = index;
                listView.SelectedIndices.Add(index);
            }
        }

        private void SetListIcon(Db.PartsItem partsItem, Image icon)
        {
            try
            {
                ListViewItem? listViewItem = null;
                // Only items recorded in addedListItems get an icon. The key matches the one
                // UpdateListView uses for cached icons.
                if (addedListItems.TryGetValue(partsItem, out listViewItem))
                {
                    string key = "Cmd.Parts.DesignSymbolCtrl.DesignSymbol." + partsItem.FullID;
                    listView.LargeImageList.Images.Add(key, icon);
                    listViewItem.ImageKey = key;
                }
            }
            catch (Exception) { }
        }

        private void CreateIconTask(object param)
        {
            // Waits in 10 ms steps until the control has a window handle, since Invoke needs one,
            // or until cancellation is requested.
            if (!IsHandleCreated)
            {
                while (!createTreeIconCancelTokenSource.IsCancellationRequested)
                {
                    Thread.Sleep(10);
                    if (IsHandleCreated)
                        break;
                }
            }
            // Cancellation is checked only after an icon is built. If cancellation comes during
            // the wait, at most one more icon is still created before the loop stops.
            foreach (var partsItem in addedListItems.Keys)
            {
                Image icon = CreateSymbolIcon(mLockObject, true, Arg, partsItem);
                if (icon != null)
                {
                    if (createTreeIconCancelTokenSource.IsCancellationRequested)
                        break;
                    // Each result goes through a short task running CreateIconInvokeTask. The
                    // worker waits for it up to 100 ms before moving on to the next item.
                    var task = new Task(CreateIconInvokeTask, new object[] { partsItem, icon }, new CancellationTokenSource().Token, TaskCreationOptions.PreferFairness);
                    task.Start();
                    task.Wait(100);
                }
            }
            // The handle is set whether the loop finished or was cancelled, so a caller waiting on
            // it is released in both cases.
            createTreeIconWaitHandle.Set();
        }

        private void CreateIconInvokeTask(object param)
        {
            // The array holds the parts item and its icon, in the order SetListIcon takes them.
            object[] args = (object[])param;
            // Without a handle, or once the control is disposed, the icon is dropped and the item
            // keeps its placeholder.
            if (IsHandleCreated && !IsDisposed)
            {
                try
                {
                    // Invoke runs SetListIcon on the UI thread and blocks until it returns.
                    // Exceptions from it are swallowed here.
                    Invoke(new SetIconInvoker(SetListIcon), args);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Reads a design symbol table (tableName + ".dat") from the place of the file type: the
        /// program's files for the system symbols (for a language other than Japanese, the table
        /// of its language pack in the common data, e.g. DesignSymbolTable_EN.dat), the sharing folder for
        /// shared user symbols, and the common parts folder for the local user's. Null when the
        /// file cannot be read.
        /// </summary>
        public static ValleLia.Tools.DesignSymbolTable LoadDesignSymbolTableBase(string tableName, Db.PartsSheetFileTypes fileType, ValleLia.Tools.SpotPartsTreeLanguage language)
        {
            string folder;
            string name = tableName;
            switch (fileType)
            {
                case Db.PartsSheetFileTypes.System:
                case Db.PartsSheetFileTypes.SystemDesignSymbol:
                    // The folder and the name are joined directly with ".dat", so each folder
                    // string must already end with a path separator.
                    folder = Directories.Parts.ProgramFiles;
                    if (language != ValleLia.Tools.SpotPartsTreeLanguage.JP)
                    {
                        // The language packs' tables, copied to the common data by the parts pack.
                        folder = Directories.Parts.Common;
                        name += "_" + language;
                    }
                    break;
                case Db.PartsSheetFileTypes.UserSharing:
                case Db.PartsSheetFileTypes.UserDesignSymbolSharing:
                    folder = Application.SharingSettings.FullPathDesignSymbolSheet;
                    break;
                default:
                    folder = Directories.Parts.Common;
                    break;
            }
            // An empty folder, for example a sharing path that is not set, gives null without any
            // attempt to load.
            if (string.IsNullOrEmpty(folder))
            {
                return null;
            }
            var table = new ValleLia.Tools.DesignSymbolTable();
            // Besides the built path, the loader receives the program default and common parts
            // folders. A failed load gives null rather than a partly filled table.
            if (!table.Load(folder + name + ".dat", Directories.Parts.ProgramDefault, Directories.Parts.Common))
            {
                return null;
            }
            return table;
        }

        public static Image CreateSymbolIcon(object lockObject, bool isSaveTemporary, Command command, Db.PartsItem symbolPartsItem)
        {
            // Passes a zero display size, no surrounding command argument and false to
            // CreateSymbolImage, the same as the overload below.
            Size dispSize = new Size(0, 0);
            return (CreateSymbolImage(lockObject, isSaveTemporary, null, command, symbolPartsItem, dispSize, false));
        }

        public static Image CreateSymbolIcon(object lockObject, bool isSaveTemporary, SpotPartsCommandArg arg, Db.PartsItem symbolPartsItem)
        {
            Size dispSize = new Size(0, 0);
            // Takes the command from the argument, so arg must not be null here, unlike the first
            // overload, which takes a command directly.
            return (CreateSymbolImage(lockObject, isSaveTemporary, arg, arg.Command, symbolPartsItem, dispSize, false));
        }
    }
}
