/*
 * Builds a grid dialog that sets shading display, opacity and cut state for each layer of the
 * current drawing and of any external references. SetLayer turns the drawing's layers, plus those
 * of external items registered earlier through AddExternalItem, into LayerItem objects. It groups
 * them into a FolderItem tree using the selected tab's TabSetting and flattens that tree into
 * DataGridView rows whose Tag points back at the item. Clicks in the display, opacity and cut
 * columns edit the dialog's own copies of the opacity tables and cut mask. The caller seeds these
 * copies through SetShadingOpacities and SetShadingCutMask and reads them back through
 * UpdateEntitie, UpdateScene or GetShadingCutMask. UpdateDataGridHide recomputes row visibility
 * from folder expansion, tab filters and the text filter, while sort keys and expanded folders are
 * kept per tab in application settings.
 */
using ValleLia.Shading;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Form implementing help-topic lookup and Enter-key focus movement; the nested types below
    /// model grid rows, per-tab options and opacity tables that the form's methods share through
    /// the Dialog back-reference.
    /// </summary>
    public class ShadingLayersSettingDialog : Form, ValleLia.Tools.IHelpTopic
                                                  , ValleLia.Forms.IMoveFocusByEnterKey
    {
        #region (public) 型宣言

        /// <summary>
        /// Base of every grid row object, with neutral defaults (no entities, empty name, not
        /// hidden, level 0) that LayerItem and FolderItem override; a row's Tag holds one of these
        /// so painting and click handlers can get from a row back to its data.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// Back-reference through which subclasses reach CurrentTabSetting, the purpose and
            /// material dictionaries, sort options and layer groups; it stays null when the
            /// parameterless constructor is used, so Dialog-based members of such an instance
            /// throw.
            /// </summary>
            ShadingLayersSettingDialog dialog;
            /// <summary>
            /// Owning folder in the tree built by InitDataGridView; null only for the root folder,
            /// and LayerItem.Level and LayerItem.Hide dereference it, so a layer must be attached
            /// to a folder before those are read.
            /// </summary>
            public FolderItem Parent;
            /// <summary>
            /// Zero marks the current drawing; a nonzero value names an external reference and
            /// selects that reference's opacity table, cut-mask entries and layer groups.
            /// </summary>
            public uint ExternalID;
            public uint ID;
            /// <summary>
            /// Grid row currently showing this item; InitDataGridView sets it to null for layers
            /// that the selected tab does not show.
            /// </summary>
            public DataGridViewRow DataGridRow;

            /// <summary>
            /// Leaves Dialog null, so members that reach the dialog cannot be used on objects built
            /// this way.
            /// </summary>
            public Item()
            { }

            public Item(ShadingLayersSettingDialog dialog)
            {
                this.dialog = dialog;
            }

            public ShadingLayersSettingDialog Dialog
            {
                get
                {
                    return dialog;
                }
            }

            /// <summary>
            /// The base ignores assignments; LayerItem stores the count and FolderItem sums its
            /// subtree.
            /// </summary>
            public virtual int EntityCount
            {
                get
                {
                    return 0;
                }

                set
                { }
            }

            public virtual string Name
            {
                get
                {
                    return "";
                }

                set
                { }
            }

            public virtual bool IsLayer
            {
                get
                {
                    return false;
                }
            }

            public virtual bool IsFolder
            {
                get
                {
                    return false;
                }
            }

            public virtual bool Hide
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Returns the next sibling in grid order in the subclasses; the base has no siblings.
            /// </summary>
            public virtual Item GetNext()
            {
                return null;
            }

            public virtual int Level
            {
                get
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// One drawing or external layer; IComparable lets List.Sort in InitDataGridView order
        /// layers by the current tab's sort keys.
        /// </summary>
        public class LayerItem : Item, IComparable
        {
            string name;
            /// <summary>
            /// Count of entities on the layer taken from the counter at creation; zero hides the
            /// layer, and for external layers it also disables it.
            /// </summary>
            int entityCount;

            /// <summary>
            /// Pen values are 1-based indexes into the dialog's Colors, Widths and Patterns tables;
            /// GetParameter raises values below 1 to 1 before indexing.
            /// </summary>
            public short PenColor;
            public short PenWidth;
            public short PenPattern;
            /// <summary>
            /// Zero means no explicit shading color; DrawNameCell then derives the swatch color
            /// from PenColor.
            /// </summary>
            public uint CGColor;
            public uint PurposeID;
            /// <summary>
            /// AddLayerItem fills this from the layer or, when the layer gives 0, from its
            /// purpose's SubSetID; it keys PartsSubSetDic for the "材料" sort and folder keys.
            /// </summary>
            public uint PartsSubSetID;
            public short SinglePenWidth;
            public short SinglePenPattern;
            public ValleLia.Drawing.Layer.LayerCategory Category;
            /// <summary>
            /// Values keyed by group-category name; AddLayerItem guarantees a non-empty "グループ"
            /// entry, and other keys act as extra sort and folder keys.
            /// </summary>
            public Dictionary<string, string> GroupNames;
            /// <summary>
            /// Empty string when the source had no filename; for external layers SetTreeData passes
            /// the external item's name, so grouping by "ファイル名" groups by reference.
            /// </summary>
            public string Filename;
            /// <summary>
            /// Set by AddLayerItem from the purpose category's group name, or "建築"/"汎用" when there
            /// is no purpose; tabs 4 to 6 filter on it through ContainsDivision.
            /// </summary>
            public string Division;
            public int GroupIndex;
            /// <summary>
            /// Position used by the "用途" sort: 0 for no purpose, i + 1 for the purpose at index i
            /// of the source's Purposes list, and -1 for an ID not found there.
            /// </summary>
            public int PurposeIndex;

            public LayerItem(ShadingLayersSettingDialog dialog)
                : base(dialog)
            {
                GroupNames = new Dictionary<string, string>();

                // The folder is attached later, when InitDataGridView rebuilds the tree for a tab.
                this.Parent = null;
            }

            /// <summary>
            /// Produces the text that SortForKey compares for one sort key and sets isInt when that
            /// text holds a number to compare numerically; keys not listed in the chain are looked
            /// up in GroupNames.
            /// </summary>
            public string GetSortKey(string keyName, ref bool isInt)
            {
                isInt = false;

                if (keyName == "区分")
                {
                    isInt = true;
                    // The division name is turned into a number so divisions sort in the order
                    // GetDivisionNo gives them rather than alphabetically.
                    int n = ValleLia.Drawing.Layer.GetDivisionNo(this.Division);
                    string result = n.ToString();

                    return result;
                }
                else if (keyName == "分類")
                {
                    string result = this.Category.ToString();

                    return result;
                }
                else if (keyName == "用途")
                {
                    // With Purposes holding IDs 7, 3 and 9, a layer with purpose 3 gets "2", one
                    // without a purpose "0" and one with an unknown purpose "-1", so layers
                    // without a known purpose sort before listed ones.
                    isInt = true;
                    string result = PurposeIndex.ToString();

                    return result;
                }
                else if (keyName == "材料")
                {
                    // When the ID is not in PartsSubSetDic this branch returns nothing, so control
                    // falls to the GroupNames lookup below with isInt still false, which normally
                    // yields "".
                    uint id = this.PartsSubSetID;

                    if (this.Dialog.PartsSubSetDic.ContainsKey(id))
                    {
                        isInt = true;

                        // Without an importance list every known material gives "-1", so materials
                        // tie here and later keys decide.
                        if (this.Dialog.PartsSubSetOrder == null)
                        {
                            string result = "-1";

                            return result;
                        }
                        else
                        {
                            // Position of the material's name in the importance list; names
                            // missing from the list give -1 and sort first.
                            int n = this.Dialog.PartsSubSetOrder.IndexOf(this.Dialog.PartsSubSetDic[this.PartsSubSetID].Name);
                            string result = n.ToString();

                            return result;
                        }
                    }
                }
                else if (keyName == "ファイル名")
                {
                    string result = this.Filename;

                    return result;
                }
                else if (keyName == "レイヤー名")
                {
                    string result = this.Name;

                    return result;
                }
                else if (keyName == "要素数")
                {
                    isInt = true;
                    int n = this.EntityCount;
                    string result = n.ToString();

                    return result;
                }
                else if (keyName == "色")
                {
                    isInt = true;
                    short n = this.PenColor;
                    string result = n.ToString();

                    return result;
                }
                else if (keyName == "太さ(単線/複線)" ||
                         keyName == "太さ")
                {
                    isInt = true;
                    short n = this.PenWidth;
                    string result = n.ToString();

                    return result;
                }
                else if (keyName == "線種(単線/複線)" ||
                         keyName == "線種")
                {
                    isInt = true;
                    short n = this.PenPattern;
                    string result = n.ToString();

                    return result;
                }

                // A separate if rather than another else-if: it is reached by keys not matched
                // above and by the "材料" branch when the material is unknown.
                if (keyName == "グループ")
                {
                    isInt = true;

                    if (this.GroupNames.ContainsKey("グループ"))
                    {
                        string key = "グループ";
                        var groupNames = this.GroupNames;

                        uint externalID = this.ExternalID;
                        // Sorts by the group's position in the layer-group list of the layer's own
                        // source; for example, with groups ["A", "B"] a layer in "B" yields "1"
                        // and one in an unlisted group "-1".
                        int n = this.Dialog.GetLayerGroups(externalID).IndexOf(groupNames[key]);
                        string result = n.ToString();

                        return result;
                    }
                    else
                    {
                        string result = "-1";

                        return result;
                    }
                }
                else
                {
                    // Any other key is treated as a group-category name; layers lacking it give ""
                    // and therefore compare equal on that key.
                    if (this.GroupNames.ContainsKey(keyName))
                    {
                        string result = this.GroupNames[keyName];

                        return result;
                    }
                    else
                    {
                        return "";
                    }
                }
            }

            /// <summary>
            /// Gives the readable value of one key, which InitDataGridView uses as the folder name
            /// when grouping layers by that key.
            /// </summary>
            public string GetParameter(string keyName)
            {
                if (keyName == "区分")
                {
                    return this.Division;
                }
                else if (keyName == "分類")
                {
                    // Only Architecture and Facility have their own labels; every other category
                    // is shown as "汎用".
                    switch (this.Category)
                    {
                        case ValleLia.Drawing.Layer.LayerCategory.Architecture:
                            {
                                return "建築";
                            }

                        case ValleLia.Drawing.Layer.LayerCategory.Facility:
                            {
                                return "設備";
                            }

                        default:
                            {
                                return "汎用";
                            }
                    }
                }
                else if (keyName == "用途")
                {
                    // A purpose or material ID missing from the dictionary skips to the final
                    // return, so such layers land in a folder with an empty name.
                    if (this.Dialog.PurposesDic.ContainsKey(this.PurposeID))
                    {
                        string result = this.Dialog.PurposesDic[this.PurposeID].Name;

                        return result;
                    }
                }
                else if (keyName == "材料")
                {
                    if (this.Dialog.PartsSubSetDic.ContainsKey(this.PartsSubSetID))
                    {
                        string result = this.Dialog.PartsSubSetDic[this.PartsSubSetID].Name;

                        return result;
                    }
                }
                else if (keyName == "レイヤー名")
                {
                    return this.Name;
                }
                else if (keyName == "ファイル名")
                {
                    return this.Filename;
                }
                else if (keyName == "色")
                {
                    short penColor = this.PenColor;

                    // Non-positive pen values are raised to 1, so a layer with PenColor 0 is
                    // grouped under the name of color entry 1.
                    if (penColor < 1)
                    {
                        penColor = 1;
                    }

                    string result = this.Dialog.Colors[penColor].Name;

                    return result;
                }
                else if (keyName == "太さ(単線/複線)")
                {
                    short penWidth = this.PenWidth;

                    if (penWidth < 1)
                    {
                        penWidth = 1;
                    }

                    string result = this.Dialog.Widths[penWidth].Name;

                    return result;
                }
                else if (keyName == "線種(単線/複線)")
                {
                    short penPattern = this.PenPattern;

                    if (penPattern < 1)
                    {
                        penPattern = 1;
                    }

                    string result = this.Dialog.Patterns[penPattern].Name;

                    return result;
                }
                else if (GroupNames.ContainsKey(keyName) == true && string.IsNullOrEmpty(GroupNames[keyName]) == false)
                {
                    string result = GroupNames[keyName];

                    return result;
                }

                // An empty folder name makes FolderItem.Name set Expand and FolderItem.Hide hide
                // the folder row, so its layers appear without a visible parent.
                return "";
            }

            public virtual string ImageKey
            {
                get
                {
                    return "Layer";
                }
            }

            public override string Name
            {
                get
                {
                    return name;
                }

                set
                {
                    name = value;
                }
            }

            public override int EntityCount
            {
                get
                {
                    return entityCount;
                }

                set
                {
                    entityCount = value;
                }
            }

            public override bool IsLayer
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// A layer row is hidden when it has no entities, when its named parent folder is
            /// collapsed or hidden, when the tab's category or division filter rejects it, or when
            /// an external tab belongs to another reference.
            /// </summary>
            public override bool Hide
            {
                get
                {
                    if (EntityCount == 0)
                    {
                        return true;
                    }

                    // A parent with an empty name has no visible row, so its expansion state is
                    // not consulted and its layers show directly.
                    if (string.IsNullOrEmpty(this.Parent.Name) == false)
                    {
                        var parent = this.Parent;

                        if (parent.Expand == false || parent.Hide == true)
                        {
                            return true;
                        }
                    }

                    ValleLia.Drawing.Layer.LayerCategory layerCategory = this.Category;

                    if (this.Dialog.CurrentTabSetting.ContainsCategory(layerCategory))
                    {
                        string division = this.Division;

                        if (this.Dialog.CurrentTabSetting.ContainsDivision(division))
                        {
                            // On an external tab only layers of that tab's reference stay visible;
                            // main-drawing layers have ExternalID 0 and are hidden.
                            if (this.Dialog.CurrentTabSetting.IsExternal() == true)
                            {
                                if (this.ExternalID == 0 ||
                                     this.ExternalID != this.Dialog.CurrentTabSetting.ExternalID)
                                {
                                    return true;
                                }
                            }

                            return false;
                        }
                    }

                    return true;
                }
            }

            /// <summary>
            /// Decides whether edits and folder summaries include this layer; unlike Hide it
            /// ignores folder expansion, so layers inside collapsed folders are still changed by
            /// folder clicks and the all-on and all-off buttons.
            /// </summary>
            public virtual bool Enabled
            {
                get
                {
                    ValleLia.Drawing.Layer.LayerCategory layerCategory = this.Category;

                    if (this.Dialog.CurrentTabSetting.ContainsCategory(layerCategory))
                    {
                        string division = this.Division;

                        if (this.Dialog.CurrentTabSetting.ContainsDivision(division))
                        {
                            // An external layer with no entities is never editable; main-drawing
                            // layers with no entities are already skipped by SetTreeData.
                            if (ExternalID != 0 && EntityCount == 0)
                            {
                                return false;
                            }

                            // The "一覧" tab is external but has AllExternal set, so it skips the
                            // per-reference check and enables layers of every reference.
                            if (this.Dialog.CurrentTabSetting.IsExternal() == true &&
                                this.Dialog.CurrentTabSetting.AllExternal == false)
                            {
                                if (this.ExternalID == 0 ||
                                     this.ExternalID != this.Dialog.CurrentTabSetting.ExternalID)
                                {
                                    return false;
                                }
                            }

                            return true;
                        }
                    }

                    return false;
                }
            }

            public virtual bool IsShow
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// One deeper than the parent folder: a layer under the root is level 2, one under a
            /// first-level folder is level 3.
            /// </summary>
            public override int Level
            {
                get
                {
                    return this.Parent.Level + 1;
                }
            }

            /// <summary>
            /// Falls back to "グループ未設定" when no group is stored; the setter creates GroupNames if
            /// needed so the property can be assigned in any state.
            /// </summary>
            public string GroupName
            {
                get
                {
                    if (GroupNames != null && GroupNames.ContainsKey("グループ") == true)
                    {
                        return GroupNames["グループ"];
                    }

                    return "グループ未設定";
                }

                set
                {
                    if (GroupNames == null)
                    {
                        GroupNames = new Dictionary<string, string>();
                    }

                    GroupNames["グループ"] = value;
                }
            }

            /// <summary>
            /// Read-only view of the layer name; assignments are ignored, and Name must be used to
            /// rename.
            /// </summary>
            public string LayerName
            {
                get
                {
                    return this.name;
                }

                set
                { }
            }

            /// <summary>
            /// Compares this layer with another on one key; an empty key returns 0, so the blank
            /// slots in TabSetting.SortKeys have no effect.
            /// </summary>
            public int SortForKey(LayerItem data, string keyName)
            {
                if (string.IsNullOrEmpty(keyName))
                {
                    return 0;
                }

                bool isInt = false;
                string value1 = GetSortKey(keyName, ref isInt);
                // The same isInt variable is passed to both calls, so the flag the second call
                // leaves decides whether the values compare as integers or as strings.
                string value2 = data.GetSortKey(keyName, ref isInt);

                if (isInt == true)
                {
                    // Numeric comparison keeps "10" after "9", which a plain string comparison
                    // would reverse.
                    int int1 = ValleLia.Math.StringConvert.ToInt32(value1);
                    int int2 = ValleLia.Math.StringConvert.ToInt32(value2);

                    if (int1 == int2)
                    {
                        return 0;
                    }

                    int result;

                    // Reversal swaps the operands rather than negating the result, giving a
                    // descending order for this key.
                    if (this.Dialog.SortReverse)
                    {
                        result = int2.CompareTo(int1);
                    }
                    else
                    {
                        result = int1.CompareTo(int2);
                    }

                    return result;
                }
                else
                {
                    // Text keys use CompareDivideNumber with the same operand swap for reverse
                    // order.
                    if (value1 == value2)
                    {
                        return 0;
                    }

                    int result;

                    if (this.Dialog.SortReverse)
                    {
                        result = ValleLia.Math.StringConvert.CompareDivideNumber(value2, value1);
                    }
                    else
                    {
                        result = ValleLia.Math.StringConvert.CompareDivideNumber(value1, value2);
                    }

                    return result;
                }
            }

            /// <summary>
            /// Returns the layer after this one in the parent's Layers list, or null for the last
            /// layer or one not attached to a folder.
            /// </summary>
            public override Item GetNext()
            {
                var parent = Parent;

                if (parent == null)
                {
                    return null;
                }

                int index = parent.Layers.IndexOf(this);

                if (index < 0)
                {
                    return null;
                }

                if (index < Parent.Layers.Count - 1)
                {
                    int nextIndex = index + 1;

                    if (nextIndex < Parent.Layers.Count)
                    {
                        Item result = Parent.Layers[nextIndex];

                        return result;
                    }

                    return null;
                }

                return null;
            }

            /// <summary>
            /// Orders layers by the tab's sort keys in slot order, then by layer name and finally
            /// by filename; the tie-breakers also follow SortReverse because they go through
            /// SortForKey.
            /// </summary>
            public virtual int CompareTo(object obj)
            {
                // Only exact LayerItem instances are accepted; any other type, subclasses
                // included, throws ArgumentException.
                if (obj.GetType() != typeof(LayerItem))
                {
                    throw new ArgumentException("object is not a LayerItem");
                }

                var data = (LayerItem)obj;

                // With the default keys ["", "用途", "レイヤー名", ""], layers compare by purpose index
                // first and then by name; the blank first and last slots return 0.
                for (int i = 0; i < this.Dialog.SortKeys.Count; i++)
                {
                    int result = SortForKey(data, this.Dialog.SortKeys[i]);

                    if (result != 0)
                    {
                        return result;
                    }
                }

                int layerNameResult = SortForKey(data, "レイヤー名");

                if (layerNameResult != 0)
                {
                    return layerNameResult;
                }

                int fileNameResult = SortForKey(data, "ファイル名");

                return fileNameResult;
            }
        }

        /// <summary>
        /// Tree node that groups layers and sub-folders; in the grid a folder's row is followed by
        /// its sub-folders' rows and then by its own layers.
        /// </summary>
        public class FolderItem : Item, IComparable
        {
            string name;
            public List<FolderItem> Folders;
            public List<LayerItem> Layers;
            /// <summary>
            /// Whether child rows are shown; UpdateDataGridHide reads it through Hide, and
            /// SaveExpandFolder stores it by folder name.
            /// </summary>
            public bool Expand;

            public FolderItem(ShadingLayersSettingDialog dialog)
                : base(dialog)
            {
                Folders = new List<FolderItem>();
                Layers = new List<LayerItem>();
                Expand = false;
            }

            /// <summary>
            /// Giving a folder an empty name also expands it, because its row is hidden and its
            /// children must stay visible.
            /// </summary>
            public override string Name
            {
                get
                {
                    return name;
                }

                set
                {
                    name = value;

                    if (string.IsNullOrEmpty(value) == true)
                    {
                        this.Expand = true;
                    }
                }
            }

            /// <summary>
            /// Counts this folder plus all its ancestors: the root is 1, a child of the root 2 (one
            /// loop pass reaching null), a grandchild 3.
            /// </summary>
            public override int Level
            {
                get
                {
                    var parent = this.Parent;

                    if (parent == null)
                    {
                        return 1;
                    }

                    FolderItem tmpParent = parent;
                    int level = 1;

                    do
                    {
                        tmpParent = tmpParent.Parent;
                        level++;
                    }
                    while (tmpParent != null);

                    return level;
                }
            }

            /// <summary>
            /// Same storage and empty-name rule as Name; painting and folder sorting use this
            /// alias.
            /// </summary>
            public string FolderName
            {
                get
                {
                    return name;
                }

                set
                {
                    name = value;

                    if (string.IsNullOrEmpty(value) == true)
                    {
                        Expand = true;
                    }
                }
            }

            public override bool IsFolder
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// A folder row is hidden when its parent is hidden or collapsed, or when its name is
            /// empty. On the "一覧" tab the remaining folders all show. On other tabs except the
            /// group tab, a folder also needs a sub-folder or at least one layer passing the tab's
            /// filters.
            /// </summary>
            public override bool Hide
            {
                get
                {
                    var parent = Parent;

                    if (parent == null)
                    {
                        // The root has no parent, so it is never hidden here; InitDataGridView
                        // also gives it no row.
                        return false;
                    }

                    if (parent.Hide)
                    {
                        return true;
                    }

                    if (parent.Expand == false)
                    {
                        return true;
                    }

                    if (this.Dialog.CurrentTabSetting.AllExternal)
                    {
                        return false;
                    }

                    if (this.Dialog.CurrentTabSetting.IsExternal())
                    {
                        if (string.IsNullOrEmpty(Name))
                        {
                            return true;
                        }
                    }

                    // Unnamed folders never show a row, whatever the tab.
                    if (string.IsNullOrEmpty(Name))
                    {
                        return true;
                    }

                    // Because && binds tighter than ||, this holds on every tab except the group
                    // tab that is not external, where any named folder under expanded parents
                    // shows.
                    if (this.Dialog.CurrentTabSetting.IsGroup() == false &&
                        this.Dialog.CurrentTabSetting.IsExternal() == false ||
                        this.Dialog.CurrentTabSetting.IsExternal() == true)
                    {
                        bool show = false;

                        if (Folders.Count > 0)
                        {
                            show = true;
                        }

                        int layersCount = 0;

                        if (show == false)
                        {
                            // Stops at the first layer that passes the tab's category and division
                            // filters and, on external tabs, has entities; show is reset on each
                            // pass so only that layer decides.
                            while (layersCount < Layers.Count)
                            {
                                show = true;

                                if (this.Dialog.CurrentTabSetting.IsExternal())
                                {
                                    if (Layers[layersCount].EntityCount == 0)
                                    {
                                        show = false;
                                    }
                                }

                                ValleLia.Drawing.Layer.LayerCategory layerCategory = Layers[layersCount].Category;

                                if (this.Dialog.CurrentTabSetting.ContainsCategory(layerCategory))
                                {
                                    string division = Layers[layersCount].Division;

                                    if (this.Dialog.CurrentTabSetting.ContainsDivision(division) == false)
                                    {
                                        show = false;
                                    }
                                }
                                else
                                {
                                    show = false;
                                }

                                layersCount++;

                                if (show == true)
                                {
                                    break;
                                }
                            }
                        }

                        return !show;
                    }

                    return false;
                }
            }

            /// <summary>
            /// Sum over the whole subtree; drawing and clicks treat a folder whose total is zero as
            /// having no content.
            /// </summary>
            public override int EntityCount
            {
                get
                {
                    int result = 0;

                    foreach (LayerItem layerItem in Layers)
                    {
                        result += layerItem.EntityCount;
                    }

                    foreach (FolderItem folderItem in Folders)
                    {
                        result += folderItem.EntityCount;
                    }

                    return result;
                }
            }

            public virtual string ImageKey
            {
                get
                {
                    return "Folder";
                }
            }

            /// <summary>
            /// Goes through the Name setter, so an empty folder name also sets Expand.
            /// </summary>
            public void Set(ValleLia.Drawing.LayerFolder layerFoleder)
            {
                Name = layerFoleder.Name;
                ID = layerFoleder.ID;
            }

            /// <summary>
            /// Sets Parent and list membership together; InitDataGridView instead assigns both by
            /// hand.
            /// </summary>
            public void SetChild(LayerItem layer)
            {
                layer.Parent = this;
                Layers.Add(layer);
            }

            public void SetChild(FolderItem folder)
            {
                folder.Parent = this;
                Folders.Add(folder);
            }

            /// <summary>
            /// Returns the next sibling folder; after the last sibling folder it returns the
            /// parent's first layer, matching the grid order where layers follow sub-folders, and
            /// null when the parent has no layers.
            /// </summary>
            public override Item GetNext()
            {
                var parent = Parent;

                if (parent == null)
                {
                    return null;
                }

                int index = parent.Folders.IndexOf(this);

                if (index < 0)
                {
                    return null;
                }

                if (index < Parent.Folders.Count - 1)
                {
                    FolderItem result = Parent.Folders[index + 1];

                    return result;
                }
                else
                {
                    if (Parent.Layers.Count > 0)
                    {
                        foreach (LayerItem layerItem in Parent.Layers)
                        {
                            Item result = layerItem;

                            return result;
                        }

                        return null;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            /// <summary>
            /// Row index of the last row belonging to this subtree: the last own layer if there is
            /// one, otherwise the last sub-folder's last row, otherwise the folder's own row, which
            /// relies on DataGridRow being set.
            /// </summary>
            public int GetLastRowIndex()
            {
                if (Layers.Count > 0)
                {
                    int index = Layers.Count - 1;
                    int result = Layers[index].DataGridRow.Index;

                    return result;
                }
                else if (Folders.Count > 0)
                {
                    int index = Folders.Count - 1;
                    int result = Folders[index].GetLastRowIndex();

                    return result;
                }
                else
                {
                    int result = this.DataGridRow.Index;

                    return result;
                }
            }

            /// <summary>
            /// On the group key, folders sort by the group's position in the layer-group list with
            /// empty names last; on other keys they sort by name. SortReverse flips both orders
            /// except the placement of empty names.
            /// </summary>
            public virtual int CompareTo(object obj)
            {
                if (obj.GetType() != typeof(FolderItem))
                {
                    throw new ArgumentException("object is not a FolderItem");
                }

                FolderItem data = obj as FolderItem;

                if (this.Dialog.CurrentTabSetting.FolderKey == "グループ")
                {
                    if (FolderName == data.FolderName)
                    {
                        return 0;
                    }

                    // Empty-named folders go after named ones in both directions, since this check
                    // comes before the SortReverse handling.
                    if (string.IsNullOrEmpty(FolderName) == true)
                    {
                        return 1;
                    }

                    if (string.IsNullOrEmpty(data.FolderName) == true)
                    {
                        return -1;
                    }

                    uint externalID = this.ExternalID;
                    // Each side uses the layer-group list of its own source; a name missing from
                    // the list gets -1 and so sorts before listed groups, or after them when
                    // reversed.
                    int index = this.Dialog.GetLayerGroups(externalID).IndexOf(FolderName);

                    uint dataExternalID = data.ExternalID;
                    int dataIndex = this.Dialog.GetLayerGroups(dataExternalID).IndexOf(data.FolderName);

                    // Equal positions, such as two unlisted groups both at -1, fall back to a name
                    // comparison so the order stays deterministic.
                    if (index == dataIndex)
                    {
                        int result;

                        if (this.Dialog.SortReverse)
                        {
                            result = ValleLia.Math.StringConvert.CompareDivideNumber(data.FolderName, FolderName);
                        }
                        else
                        {
                            result = ValleLia.Math.StringConvert.CompareDivideNumber(FolderName, data.FolderName);
                        }

                        return result;
                    }
                    else
                    {
                        int result;

                        if (this.Dialog.SortReverse)
                        {
                            result = dataIndex.CompareTo(index);
                        }
                        else
                        {
                            result = index.CompareTo(dataIndex);
                        }

                        return result;
                    }
                }

                {
                    // Non-group folder keys such as "ファイル名" sort by name alone.
                    int result;

                    if (this.Dialog.SortReverse)
                    {
                        result = ValleLia.Math.StringConvert.CompareDivideNumber(data.FolderName, FolderName);
                    }
                    else
                    {
                        result = ValleLia.Math.StringConvert.CompareDivideNumber(FolderName, data.FolderName);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Holds one mask for the current drawing and a set of masks for external references;
        /// GetMask picks between them by external ID.
        /// </summary>
        public class MaskItem
        {
            ValleLia.Drawing.Mask mask;
            ValleLia.Drawing.ExternalMask externalMask;

            public uint ID;
            public string Name;
            public System.Drawing.Color BackColor;

            public MaskItem()
            {
                mask = new ValleLia.Drawing.Mask();
                externalMask = new ValleLia.Drawing.ExternalMask();
            }

            public ValleLia.Drawing.Mask Mask
            {
                get
                {
                    return mask;
                }
            }

            public ValleLia.Drawing.ExternalMask ExternalMask
            {
                get
                {
                    return externalMask;
                }
            }

            public ValleLia.Drawing.Mask GetMask(uint externalID)
            {
                // External ID 0 means the current drawing, whose mask is held directly.
                if (externalID == 0)
                {
                    return mask;
                }

                var result = externalMask.GetMask(externalID);

                return result;
            }

            public ValleLia.Drawing.Mask GetMask(Item item)
            {
                var result = GetMask(item.ExternalID);

                return result;
            }
        }

        /// <summary>
        /// Everything the dialog needs about one external reference, registered through
        /// AddExternalItem and keyed by ID; GroupName decides which group folder the reference
        /// joins on the "一覧" tab.
        /// </summary>
        public class ExternalItem
        {
            public uint ID;
            public string Name;
            public string GroupName;

            public ValleLia.Drawing.Layers Layers;
            public ValleLia.Tools.LayerGroups LayerGroups;
            public ValleLia.Tools.UInt32Counter EntityCounter;
            public List<ValleLia.Entities.Facility.Purpose> Purposes;
            public Dictionary<uint, ValleLia.Entities.Facility.Purpose> PurposesDic;
            public Dictionary<uint, ValleLia.Entities.Facility.PartsSubSet> PartsSubSetDic;
        }

        /// <summary>
        /// Display options for one tab: how layers are grouped into folders, which categories and
        /// divisions are shown, sort keys and, for external tabs, which reference is shown.
        /// </summary>
        public class TabSetting
        {
            public string Name;
            /// <summary>
            /// GetParameter key used to name the first-level folders; the value "グループ" also marks
            /// the tab as the group tab through IsGroup.
            /// </summary>
            public string FolderKey;
            /// <summary>
            /// Reference shown by a single-external tab; 0 for every other tab, the "一覧" tab
            /// included.
            /// </summary>
            public uint ExternalID;
            /// <summary>
            /// A non-empty value makes IsExternal true; SetTreeData sets it for the "一覧" tab and
            /// for each reference's tab.
            /// </summary>
            public string ExternalFilename;
            /// <summary>
            /// Four key slots compared in order; empty slots are skipped by SortForKey.
            /// </summary>
            public List<string> SortKeys;
            public bool SortReverse;
            /// <summary>
            /// An empty list hides every layer, since ContainsCategory requires membership; tabs 0
            /// to 2 list one category, while the group and external tabs list all three.
            /// </summary>
            public List<ValleLia.Drawing.Layer.LayerCategory> Categories;
            /// <summary>
            /// An empty list accepts any division; only tabs 4 to 6 fill it.
            /// </summary>
            public List<string> Divisions;
            /// <summary>
            /// Set only on the "一覧" tab, which lists references as folders instead of listing
            /// layers.
            /// </summary>
            public bool AllExternal;

            /// <summary>
            /// Defaults group by "グループ" and sort by purpose and then layer name;
            /// InitializeTabDefault and SetTreeData adjust them per tab.
            /// </summary>
            public TabSetting()
            {
                FolderKey = "グループ";
                SortKeys = new List<string>();
                SortKeys.Add("");
                SortKeys.Add("用途");
                SortKeys.Add("レイヤー名");
                SortKeys.Add("");
                SortReverse = false;
                Categories = new List<ValleLia.Drawing.Layer.LayerCategory>();
                Divisions = new List<string>();
            }

            public void InitializeExternalTab()
            {
                Categories.Add(ValleLia.Drawing.Layer.LayerCategory.General);
                Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);
                Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Architecture);
                FolderKey = "グループ";
            }

            public void InitializeNormalTab()
            {
                FolderKey = "ファイル名";
            }

            public void InitializeGroupTab()
            {
                Categories.Add(ValleLia.Drawing.Layer.LayerCategory.General);
                Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);
                Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Architecture);
                FolderKey = "グループ";
            }

            /// <summary>
            /// Reads "LayersSettingDialog.{no}.SortKeyCount" and overwrites only the first
            /// min(count, 4) slots; with a stored count of 2 and keys "材料" and "", the keys become
            /// ["材料", "", "レイヤー名", ""]. Categories, divisions and FolderKey are left as they are.
            /// </summary>
            public void Load(int no, DataGridViewColumnCollection columns)
            {
                var settings = ValleLia.Application.Settings;
                string prefix = "LayersSettingDialog." + no;
                int sortKeyCount = settings.GetInt32(prefix + ".SortKeyCount", 0);

                for (int i = 0; i < SortKeys.Count; i++)
                {
                    if (i < sortKeyCount)
                    {
                        string defaultValue = "";
                        SortKeys[i] = settings.GetString(prefix + ".SortKey" + i, defaultValue);
                    }
                    else
                    {
                        break;
                    }
                }

                SortReverse = settings.GetBoolean(prefix + ".SortReverse", false);
            }

            public bool ContainsCategory(ValleLia.Drawing.Layer.LayerCategory category)
            {
                return Categories.Contains(category);
            }

            /// <summary>
            /// Filters only when divisions are listed, so tabs without a division list accept
            /// layers whose Division is anything.
            /// </summary>
            public bool ContainsDivision(string division)
            {
                if (Divisions != null && Divisions.Count > 0)
                {
                    return Divisions.Contains(division);
                }

                return true;
            }

            public bool IsGroup()
            {
                return FolderKey == "グループ";
            }

            /// <summary>
            /// Also true on the "一覧" tab, whose ExternalFilename is set; callers check AllExternal
            /// separately where that tab differs.
            /// </summary>
            public bool IsExternal()
            {
                bool result = !string.IsNullOrEmpty(ExternalFilename);

                return result;
            }

            /// <summary>
            /// True for tabs that are neither external nor the group tab, that is tabs 0 to 2 and 4
            /// to 6.
            /// </summary>
            public bool IsNormal()
            {
                bool result = !this.IsExternal() && !this.IsGroup();

                return result;
            }

            public bool IsAllExternal()
            {
                return AllExternal;
            }

        }

        /// <summary>
        /// Maps layer IDs to opacity percentages for one source. An ID not present reads as 100, so
        /// a layer with no stored entry counts as fully shown. GetOpacity and GetDisplay treat -1
        /// and -2 as undetermined, and UpdateOpacities does not copy them out.
        /// </summary>
        public class OpacitiesItem
        {
            Dictionary<uint, short> dictionary;

            public OpacitiesItem()
            {
                dictionary = new Dictionary<uint, short>();
            }

            public short this[uint id]
            {
                get
                {
                    // Missing IDs give 100 rather than failing, which lets callers read any layer
                    // without seeding the table.
                    if (dictionary.TryGetValue(id, out var result) == false)
                    {
                        return 100;
                    }

                    return result;
                }

                set
                {
                    dictionary[id] = value;
                }
            }

            public bool IsEmpty
            {
                get
                {
                    bool result = dictionary.Count == 0;

                    return result;
                }
            }

            public int Count
            {
                get
                {
                    int count = dictionary.Count;

                    return count;
                }
            }

            public Dictionary<uint, short>.KeyCollection IDs
            {
                get
                {
                    var result = dictionary.Keys;

                    return result;
                }
            }

            public bool Contains(uint id)
            {
                bool result = dictionary.ContainsKey(id);

                return result;
            }

            /// <summary>
            /// Replaces the contents with the drawing's values; a null source leaves the table
            /// empty, so every layer then reads 100.
            /// </summary>
            public void Copy(ValleLia.Drawing.Opacities opacities)
            {
                dictionary.Clear();

                if (opacities != null)
                {
                    foreach (uint id in opacities.IDs)
                    {
                        dictionary.Add(id, opacities[id]);
                    }
                }
            }

            public void Clear()
            {
                dictionary.Clear();
            }

            /// <summary>
            /// Replaces the values of opacities with a copy of this one's.
            /// </summary>
            public void CopyTo(OpacitiesItem opacities)
            {
                opacities.dictionary.Clear();

                foreach (var pair in dictionary)
                {
                    opacities.dictionary.Add(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Opacity tables for external references, one entry per reference ID, found by linear
        /// search; enumeration yields the entries of type c.
        /// </summary>
        public class ExternalOpacitiesItem : System.Collections.IEnumerable
        {
            /// <summary>
            /// Pairs one reference ID with the opacity table it owns.
            /// </summary>
            public class c
            {
                OpacitiesItem opacitiesItem;
                public uint ID;

                public c()
                {
                    opacitiesItem = new OpacitiesItem();
                }

                public OpacitiesItem Opacities
                {
                    get
                    {
                        return opacitiesItem;
                    }
                }
            }

            List<c> items;

            public ExternalOpacitiesItem()
            {
                items = new List<c>();
            }

            public int Count
            {
                get
                {
                    int count = items.Count;

                    return count;
                }
            }

            public c this[int index]
            {
                get
                {
                    c result = items[index];

                    return result;
                }
            }

            /// <summary>
            /// Rebuilds the target from this object's entries through Add, which copies each
            /// table's values into tables owned by the target.
            /// </summary>
            public void CopyTo(ExternalOpacitiesItem externalopacities)
            {
                externalopacities.items.Clear();

                foreach (c c in items)
                {
                    uint id = c.ID;

                    externalopacities.Add(id, c.Opacities);
                }
            }

            /// <summary>
            /// Loads from the drawing's external opacities, skipping references that have no table;
            /// values are copied, not shared.
            /// </summary>
            public void Copy(ValleLia.Drawing.ExternalOpacities externalopacities)
            {
                items.Clear();

                if (externalopacities != null)
                {
                    foreach (ValleLia.Drawing.ExternalOpacities.Item item in externalopacities)
                    {
                        if (item.Opacities != null)
                        {
                            OpacitiesItem opacities = new OpacitiesItem();

                            foreach (uint id in item.Opacities.IDs)
                            {
                                opacities[id] = item.Opacities[id];
                            }

                            Add(item.ID, opacities);
                        }
                    }
                }
            }

            /// <summary>
            /// Copies the given values rather than storing the object, and replaces an existing
            /// entry for the same ID instead of adding a second one.
            /// </summary>
            public void Add(uint id, OpacitiesItem opacitiesItem)
            {
                foreach (c c in items)
                {
                    if (c.ID == id)
                    {
                        opacitiesItem.CopyTo(c.Opacities);

                        return;
                    }
                }

                c newC = new c();

                newC.ID = id;
                opacitiesItem.CopyTo(newC.Opacities);
                items.Add(newC);
            }

            public void Clear()
            {
                items.Clear();
            }

            public bool Contains(uint id)
            {
                foreach (c c in items)
                {
                    if (c.ID == id)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Lookup without side effects; returns null for an unknown ID.
            /// </summary>
            public OpacitiesItem FindOpacities(uint id)
            {
                foreach (c c in items)
                {
                    if (c.ID == id)
                    {
                        var result = c.Opacities;

                        return result;
                    }
                }

                return null;
            }

            /// <summary>
            /// Unlike FindOpacities, creates and keeps an empty table for an unknown ID, so merely
            /// reading a reference's opacities adds an entry that UpdateOpacities will then write
            /// to the drawing.
            /// </summary>
            public OpacitiesItem GetOpacities(uint id)
            {
                foreach (c c in items)
                {
                    if (c.ID == id)
                    {
                        var result = c.Opacities;

                        return result;
                    }
                }

                c newC = new c();

                newC.ID = id;
                items.Add(newC);

                var result1 = newC.Opacities;

                return result1;
            }

            virtual public System.Collections.IEnumerator GetEnumerator()
            {
                System.Collections.IEnumerator result = items.GetEnumerator();

                return result;
            }
        }
        #endregion

        #region (private) フィールド

        System.Windows.Forms.Button okButton;
        System.Windows.Forms.Button cancelButton;
        ValleLia.Forms.Controls.DataGridView dataGridView;
        System.Windows.Forms.ContextMenuStrip dataGridViewContextMenuStrip;
        System.Windows.Forms.ToolStripMenuItem selectAllMenuItem;
        System.Windows.Forms.TabPage tabPageGroup;
        System.Windows.Forms.TabPage tabPage1;
        System.Windows.Forms.TabPage tabPage2;
        System.Windows.Forms.TabPage tabPage3;
        ValleLia.Forms.Controls.FlatRadioButton radioButtonExternal;
        ValleLia.Forms.Controls.FlatRadioButton radioButtonGroup;
        ValleLia.Forms.Controls.FlatRadioButton radioButtonFacility;
        ValleLia.Forms.Controls.FlatRadioButton radioButtonArchitecture;
        ValleLia.Forms.Controls.FlatRadioButton radioButtonGeneral;
        ValleLia.Forms.Controls.FlatRadioButton radioButtonAir;
        ValleLia.Forms.Controls.FlatRadioButton radioButtonSanitary;
        ValleLia.Forms.Controls.FlatRadioButton radioButtonElectric;
        ValleLia.Forms.Controls.FlatButton buttonMinus;
        ValleLia.Forms.Controls.FlatButton buttonPlus;
        ValleLia.Forms.Controls.FlatButton flatButtonDispAllOff;
        ValleLia.Forms.Controls.FlatButton flatButtonDispAll;
        System.Windows.Forms.Label viewportLabel;
        System.Windows.Forms.Panel panelAllDisplay;
        System.Windows.Forms.Panel panelAllCut;
        ValleLia.Forms.Controls.FlatButton flatButtonCutAll;
        ValleLia.Forms.Controls.FlatButton flatButtonCutAllOff;
        ValleLia.Forms.Controls.ExternalReferenceComboBox externalReferenceComboBox;
        /// <summary>
        /// The grid holds Column2, Column3, Column4 and Column1 in that order, which is what gives
        /// the column index constants below their values 0 to 3.
        /// </summary>
        System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        System.Windows.Forms.CheckBox infiPointsCheckBox;
        System.Windows.Forms.Panel panelFilter;
        ValleLia.Forms.Controls.FlatButton flatButtonClearFilter;
        ValleLia.Forms.Controls.FlatButton flatButtonFilter;
        ValleLia.Forms.Controls.ValueBox textBoxFilter;
        System.ComponentModel.IContainer components = null;

        #endregion

        #region (public) フィールド

        /// <summary>
        /// Tab position of the group tab; it matches the index TabIndex returns for
        /// radioButtonGroup and the tabSettings slot InitializeTabDefault prepares with
        /// InitializeGroupTab.
        /// </summary>
        public const int GroupTabIndex = 3;

        /// <summary>
        /// Lookup tables indexed by pen values in GetParameter; the caller has to fill them before
        /// grouping or sorting by color, width or pattern.
        /// </summary>
        public ValleLia.Tools.Colors Colors;
        public ValleLia.Tools.Widths Widths;
        public ValleLia.Tools.PatternsEx Patterns;
        /// <summary>
        /// Supplies DocumentSettings, Settings and the layer-mask entity; OnShown, OnFormClosed and
        /// UpdateEntitie dereference it, so it must be set before the dialog is shown.
        /// </summary>
        public ShadingLayersSetting Command;
        public ValleLia.Drawing.Layout Layout;

        // 材料の重要度リスト
        public ValleLia.Tools.PartsSubSetOrder PartsSubSetOrder;
        /// <summary>
        /// When true, closing the dialog does not store which folders were expanded.
        /// </summary>
        public bool NotSaveLoadTreeState;

        /// <summary>
        /// Cell indexes handled by painting and click code; the first three are the columns the
        /// designer lists in NotSelectColumns, whose clicks arrive through
        /// NotSelectColumnCellClick.
        /// </summary>
        public const int DisplayColumnIndex = 0;
        public const int OpacityColumnIndex = 1;
        public const int CutColumnIndex = 2;
        public const int NameColumnIndex = 3;

        /// <summary>
        /// Order of this list defines PurposeIndex for main-drawing layers, so reordering it
        /// changes the "用途" sort.
        /// </summary>
        public List<ValleLia.Entities.Facility.Purpose> Purposes;

        public ValleLia.Tools.LayerGroups LayerGroups;
        public bool SortByName;

        // 用途IDから配管等用途を得る
        public Dictionary<uint, ValleLia.Entities.Facility.Purpose> PurposesDic;

        // 材料IDから配管等材料を得る
        public Dictionary<uint, ValleLia.Entities.Facility.PartsSubSet> PartsSubSetDic;

        #endregion

        #region (private) 変数

        /// <summary>
        /// Registered references keyed by ID; the order of Values fixes which tab index 8 and above
        /// belongs to which reference in both TabIndex and SetTreeData.
        /// </summary>
        Dictionary<uint, ExternalItem> externalItems;
        /// <summary>
        /// Flat list of every layer item, main and external; each tab rebuilds its folder tree from
        /// this list.
        /// </summary>
        List<LayerItem> layerItems;
        List<TabSetting> tabSettings;
        /// <summary>
        /// Grouping keys for the first and second folder levels; UpdateTab copies the tab's
        /// FolderKey into the first and clears the second.
        /// </summary>
        string folderKey1, folderKey2;
        ValleLia.Drawing.Layers layers;
        ValleLia.Tools.UInt32Counter entityCounter;
        FolderItem rootFolder, externalRootFolder;
        bool updateDrawEntity;

        // [外部統合]
        OpacitiesItem shadingOpacities;
        /// <summary>
        /// Per-reference opacity tables edited by the grid; shadingOpacities beside it holds the
        /// current drawing's table.
        /// </summary>
        ExternalOpacitiesItem externalShadingOpacities;
        /// <summary>
        /// Set of (external ID, layer ID) pairs; a pair in the set is shown with the "CGCutOff"
        /// icon and counts as 2 in GetShadingCut.
        /// </summary>
        ValleLia.Tools.UInt32CollectionDictionary shadingCutLayerMask;
        /// <summary>
        /// Group order for the current drawing, loaded from the document settings in OnShown and
        /// extended by UpdateGroupNames.
        /// </summary>
        ValleLia.Tools.LayerGroups layerGroups;
        /// <summary>
        /// Tab whose expand state is saved when the user switches away; -1 until UpdateTab runs for
        /// the first time.
        /// </summary>
        int currentTabIndex;
        /// <summary>
        /// True while OnShown restores the tab, which makes SaveExpandFolder skip writing
        /// half-restored state.
        /// </summary>
        bool initializing;
        /// <summary>
        /// Null means no name filter; CancelFilter resets it to null.
        /// </summary>
        ValleLia.Tools.TextFilter textFilter;
        ValleLia.Tools.TextFilterHistory textFilterHistory;

        #endregion

        #region Constructor

        /// <summary>
        /// cutMode chooses between editing cut state and editing display and opacity; the choice is
        /// kept only in column visibility, which CutMode reads back.
        /// </summary>
        public ShadingLayersSettingDialog(bool cutMode)
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.Sizable;

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            if (cutMode == true)
            {
                this.Text = "カットするレイヤー一覧";
            }

            // Cut mode shows only the cut column; otherwise the display and opacity columns are
            // shown.
            Column2.Visible = (cutMode == false);
            Column3.Visible = (cutMode == false);
            Column4.Visible = (cutMode == true);
            string name = "Layers.NameFilterHistory";

            this.textFilterHistory = new ValleLia.Tools.TextFilterHistory(ValleLia.Application.Parameters, name, 20);

            // Must run after InitializeComponent because it positions panels the designer code
            // creates, and it relies on CutMode, which reads the column visibility set just above.
            InitializeMember();

            // The minimum width keeps every left-anchored control plus the right margin of the
            // cancel button; for example a rightmost control ending at 400 with a 600 wide form
            // and cancel button ending at 580 gives 420.
            int borderRight = 0;

            foreach (Control control in this.Controls)
            {
                if ((control.Anchor & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.Left)
                {
                    borderRight = System.Math.Max(borderRight, control.Right);
                }
            }

            int minOutWidth = this.Width - this.cancelButton.Right;
            // The minimum height is a fixed value scaled to the screen through DpiHelper.ToDevice.
            var minSize = new System.Drawing.Size(minOutWidth + borderRight, ValleLia.Application.DpiHelper.ToDevice(204));
            this.MinimumSize = minSize;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// 使用しているすべてのリソースをクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Standard form disposal: designer components first, with the base call in finally so
            // it still runs if a component throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }

                return;
            }
            base.Dispose(false);
        }
        #endregion

        #region (private) プロパティ

        /// <summary>
        /// Derived from the cut column's visibility, which the constructor sets from cutMode.
        /// </summary>
        bool CutMode
        {
            get
            {
                bool result = this.Column4.Visible;

                return result;
            }
        }

        #endregion

        #region (public) プロパティ

        public bool UpdateDrawEntity
        {
            get
            {
                return updateDrawEntity;
            }
        }

        /// <summary>
        /// Indexes tabSettings with TabIndex, so it depends on the radio buttons and the external
        /// combo box being in a consistent state.
        /// </summary>
        public TabSetting CurrentTabSetting
        {
            get
            {
                var result = tabSettings[this.TabIndex];

                return result;
            }
        }

        // [外部統合]
        public int TabIndex
        {
            // Maps the checked radio button to a tab: 0 to 6 for the fixed tabs, 7 for the "一覧"
            // view, and 8 onward for the reference picked in the combo box, in externalItems
            // order.
            get
            {
                if (radioButtonGeneral.Checked)
                {
                    return 0;
                }
                else if (radioButtonArchitecture.Checked)
                {
                    return 1;
                }
                else if (radioButtonFacility.Checked)
                {
                    return 2;
                }
                else if (radioButtonGroup.Checked)
                {
                    return 3;
                }
                else if (radioButtonAir.Checked)
                {
                    return 4;
                }
                else if (radioButtonSanitary.Checked)
                {
                    return 5;
                }
                else if (radioButtonElectric.Checked)
                {
                    return 6;
                }
                else if (radioButtonExternal.Checked)
                {
                    if (this.externalReferenceComboBox.SelectedAllExternal)
                    {
                        return 7;
                    }
                    else
                    {
                        uint externalID = this.externalReferenceComboBox.SelectedExternalID;
                        // With references 5 and 9 registered in that order, selecting reference 9
                        // returns 9 and reference 5 returns 8.
                        int i = 8;

                        foreach (var externalItem in this.externalItems.Values)
                        {
                            if (externalItem.ID == externalID)
                            {
                                return i;
                            }

                            i++;
                        }

                        int result;

                        // An ID not found leaves i equal to externalItems.Count + 8, which equals
                        // TabCount, so the result falls back to the "一覧" tab 7.
                        if (i < TabCount)
                        {
                            result = i;
                        }
                        else
                        {
                            result = 7;
                        }

                        return result;
                    }
                }
                // -1 is returned only when no radio button is checked.
                return -1;
            }

            // Inverse of the getter; checking a radio button raises CheckedChanged, which rebuilds
            // the grid through UpdateTab.
            set
            {
                switch (value)
                {
                    // [外部統合]
                    case 0: radioButtonGeneral.Checked = true; break;
                    case 1: radioButtonArchitecture.Checked = true; break;
                    case 2: radioButtonFacility.Checked = true; break;
                    case 3: radioButtonGroup.Checked = true; break;
                    case 4: radioButtonAir.Checked = true; break;
                    case 5: radioButtonSanitary.Checked = true; break;
                    case 6: radioButtonElectric.Checked = true; break;
                    case 7:
                        {
                            radioButtonExternal.Checked = true;
                            this.externalReferenceComboBox.SelectedAllExternal = true;
                        }
                        break;
                    default:
                        {
                            if (value >= 8 && value < TabCount)
                            {
                                // Skip(value - 8) walks externalItems.Values in the same order the
                                // getter counts, so index 8 is the first registered reference.
                                var externalItem = externalItems.Values.Skip(value - 8).FirstOrDefault();

                                radioButtonExternal.Checked = true;

                                if (externalItem == null)
                                {
                                    this.externalReferenceComboBox.SelectedAllExternal = true;
                                }
                                else
                                {
                                    externalReferenceComboBox.SelectedExternalID = externalItem.ID;
                                }
                            }
                            else
                            {
                                // Values outside the known range select the group tab.
                                radioButtonGroup.Checked = true;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Seven fixed tabs without references; with references the "一覧" tab and one tab per
        /// reference are added, for example 2 references give 10.
        /// </summary>
        public int TabCount
        {
            get
            {
                int result;

                if (externalItems.Count == 0)
                {
                    result = 7;
                }
                else
                {
                    result = externalItems.Count + 8;
                }

                return result;
            }
        }

        /// <summary>
        /// Both sort settings come from the current tab, so LayerItem comparisons change with the
        /// selected tab.
        /// </summary>
        public List<string> SortKeys
        {
            get
            {
                return this.CurrentTabSetting.SortKeys;
            }
        }

        public bool SortReverse
        {
            get
            {
                return this.CurrentTabSetting.SortReverse;
            }
        }

        /// <summary>
        /// Enabling also shows the check box, and disabling hides it.
        /// </summary>
        public bool EnabledCutInfiPoints
        {
            get
            {
                bool result = this.infiPointsCheckBox.Enabled;

                return result;
            }

            set
            {
                this.infiPointsCheckBox.Enabled = value;
                this.infiPointsCheckBox.Visible = value;
            }
        }

        public bool CutInfiPoints
        {
            get
            {
                bool result = this.infiPointsCheckBox.Checked;

                return result;
            }

            set
            {
                this.infiPointsCheckBox.Checked = value;
            }
        }
        #endregion

        #region  (public) インターフェイスの実装

        /// <summary>
        /// The help topic depends on whether the dialog edits cut state or display state.
        /// </summary>
        public virtual string GetHelpTopic()
        {
            if (this.CutMode)
            {
                return "Main.ShadingForm#CGCut_Layer";
            }

            return "Main.ShadingForm#CG_Layer";
        }
        #endregion

        #region IMoveFocusByEnterKey メンバ

        /// <summary>
        /// Registers only the filter box, so Enter moves focus away from it; ProcessCmdKey
        /// separately turns Enter in that box into applying the filter.
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxFilter, -1);
        }
        #endregion

        #region (public) メソッド

        /// <summary>
        /// Creates the empty containers the rest of the dialog writes into and shows only the
        /// button panel for the current mode.
        /// </summary>
        public void InitializeMember()
        {
            this.externalItems = new Dictionary<uint, ExternalItem>();
            this.shadingOpacities = new OpacitiesItem();
            this.externalShadingOpacities = new ExternalOpacitiesItem();
            this.shadingCutLayerMask = new ValleLia.Tools.UInt32CollectionDictionary();
            this.layerGroups = new ValleLia.Tools.LayerGroups();

            this.panelAllCut.Visible = this.CutMode;
            this.panelAllDisplay.Visible = (this.CutMode == false);

            // The cut panel is moved onto the display panel's position so both modes put their
            // buttons in the same spot.
            var location = this.panelAllDisplay.Location;

            this.panelAllCut.Location = location;
        }

        /// <summary>
        /// Builds layer items and tab settings first, then the grid; references must already be
        /// registered through AddExternalItem because SetTreeData reads externalItems.
        /// </summary>
        public void SetLayer(ValleLia.Drawing.Layers layers, ValleLia.Tools.UInt32Counter entityCounter)
        {
            this.layers = layers;
            this.entityCounter = entityCounter;

            SetTreeData();
            InitDataGridView();
        }

        /// <summary>
        /// Registering an ID again replaces the earlier entry rather than adding a second one.
        /// </summary>
        public void AddExternalItem(uint id, string name, string groupName
                                    , ValleLia.Drawing.Layers layers
                                    , ValleLia.Tools.LayerGroups layerGroups
                                    , ValleLia.Tools.UInt32Counter entityCounter
                                    , List<ValleLia.Entities.Facility.Purpose> purposes
                                    , Dictionary<uint, ValleLia.Entities.Facility.Purpose> purposesDic
                                    , Dictionary<uint, ValleLia.Entities.Facility.PartsSubSet> partsSubSetDic)

        {
            ExternalItem external = new ExternalItem();

            external.ID = id;
            external.Name = name;
            external.GroupName = groupName;
            external.Layers = layers;
            external.LayerGroups = layerGroups;
            external.EntityCounter = entityCounter;
            external.Purposes = purposes;
            external.PurposesDic = purposesDic;
            external.PartsSubSetDic = partsSubSetDic;
            externalItems[id] = external;
        }

        /// <summary>
        /// Copies values into the dialog's own tables, so edits do not reach the caller's objects
        /// until written back through UpdateEntitie or UpdateScene.
        /// </summary>
        public void SetShadingOpacities(OpacitiesItem opacities
                                            , ExternalOpacitiesItem externalOpacities)
        {
            opacities.CopyTo(shadingOpacities);
            externalOpacities.CopyTo(externalShadingOpacities);
        }

        /// <summary>
        /// Works on a clone; GetShadingCutMask hands back the dialog's own edited instance.
        /// </summary>
        public void SetShadingCutMask(ValleLia.Tools.UInt32CollectionDictionary mask)
        {
            shadingCutLayerMask = mask.Clone();
        }

        public ValleLia.Tools.UInt32CollectionDictionary GetShadingCutMask()
        {
            return shadingCutLayerMask;
        }

        /// <summary>
        /// Summarizes cut state as 0 when no pair is in the mask, 2 when all are, and 1 when mixed;
        /// a folder merges its enabled layers and then each sub-folder's result.
        /// </summary>
        public short GetShadingCut(Item item)
        {
            FolderItem folder = item as FolderItem;

            if (folder != null)
            {
                int result = -1;

                foreach (LayerItem layer in folder.Layers)
                {
                    if (layer.Enabled)
                    {
                        // A layer whose pair is in the mask scores 2 and one without scores 0; the
                        // first score seeds result and any different score returns 1 at once.
                        int value = shadingCutLayerMask.Contains(layer.ExternalID, layer.ID) ? 2 : 0;

                        if (result == -1)
                        {
                            result = value;
                        }
                        else if (result != value)
                        {
                            return 1;
                        }
                    }
                }

                foreach (FolderItem childFolder in folder.Folders)
                {
                    // An empty sub-folder reports 2, so a folder whose layers are all 0 but which
                    // has an empty sub-folder shows as mixed.
                    int result1 = GetShadingCut(childFolder);

                    if (result == -1)
                    {
                        result = result1;
                    }
                    else if (result != result1)
                    {
                        return 1;
                    }
                }

                // A folder with no enabled layers and no sub-folders reports 2.
                if (result == -1)
                {
                    return 2;
                }

                return (short)result;
            }
            else
            {
                int result = shadingCutLayerMask.Contains(item.ExternalID, item.ID) ? 2 : 0;

                return (short)result;
            }
        }

        /// <summary>
        /// cut == true removes the layer's pair from the mask and false adds it, matching
        /// GetShadingCut, where 0 is the state without a pair. Only enabled layers change, and
        /// folders apply the change to their whole subtree.
        /// </summary>
        public void SetShadingCut(Item item, bool cut)
        {
            FolderItem folder = item as FolderItem;

            if (folder != null)
            {
                foreach (LayerItem layer in folder.Layers)
                {
                    if (layer.Enabled)
                    {
                        if (cut == true)
                        {
                            if (shadingCutLayerMask.Contains(layer.ExternalID, layer.ID))
                            {
                                shadingCutLayerMask.Remove(layer.ExternalID, layer.ID);
                            }
                        }
                        else
                        {
                            if (!shadingCutLayerMask.Contains(layer.ExternalID, layer.ID))
                            {
                                shadingCutLayerMask.Add(layer.ExternalID, layer.ID);
                            }
                        }
                    }
                }

                foreach (FolderItem childFolder in folder.Folders)
                {
                    SetShadingCut(childFolder, cut);
                }
            }
            else
            {
                LayerItem layer = item as LayerItem;

                if (layer != null && layer.Enabled)
                {
                    if (cut == true)
                    {
                        if (shadingCutLayerMask.Contains(layer.ExternalID, layer.ID))
                        {
                            shadingCutLayerMask.Remove(layer.ExternalID, layer.ID);
                        }
                    }
                    else
                    {
                        if (!shadingCutLayerMask.Contains(layer.ExternalID, layer.ID))
                        {
                            shadingCutLayerMask.Add(layer.ExternalID, layer.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the edited opacities into the command's layer-mask entity, creating empty tables
        /// where the entity had none; no entity counters are passed, so every non-negative value is
        /// copied.
        /// </summary>
        public void UpdateEntitie()
        {
            var layerMask = this.Command.FindLayerMaskEntity();
            var opacities = layerMask.Opacities;

            if (opacities == null)
            {
                opacities = new ValleLia.Drawing.Opacities();
            }

            var externalOpacities = layerMask.ExternalOpacities;

            if (externalOpacities == null)
            {
                externalOpacities = new ValleLia.Drawing.ExternalOpacities();
            }

            // Merges into the tables before assigning them back, so tables that were newly created
            // here are stored on the entity as well.
            UpdateOpacities(opacities, externalOpacities, null, null);
            layerMask.Opacities = opacities;
            layerMask.ExternalOpacities = externalOpacities;
        }

        /// <summary>
        /// The three lists are parallel: entry i of entityScenes and entityExternalScenes hold the
        /// counters for selScenes[i], and every viewpoint of that scene shares them.
        /// </summary>
        public void UpdateScene(List<Scene> selScenes
                                , List<ValleLia.Tools.UInt32Counter> entityScenes
                                , List<Dictionary<uint, ValleLia.Tools.UInt32Counter>> entityExternalScenes)
        {
            for (int i = 0; i < selScenes.Count; i++)
            {
                foreach (var viewPoint in selScenes[i].Viewpoints)
                {
                    var opacities = viewPoint.LayerOpacities;

                    if (opacities == null)
                    {
                        opacities = new ValleLia.Drawing.Opacities();
                    }

                    var externalOpacities = viewPoint.ExternalLayerOpacities;

                    if (externalOpacities == null)
                    {
                        externalOpacities = new ValleLia.Drawing.ExternalOpacities();
                    }

                    ValleLia.Tools.UInt32Counter entityCounter = entityScenes[i];
                    var entityExternalCounter = entityExternalScenes[i];

                    UpdateOpacities(opacities, externalOpacities, entityCounter, entityExternalCounter);
                    viewPoint.LayerOpacities = opacities;
                    viewPoint.ExternalLayerOpacities = externalOpacities;
                }
            }
        }

        /// <summary>
        /// Copies the dialog's opacity values into drawing tables. A value is written only when it
        /// is non-negative and, if counters are given, when the layer has entities in that scene.
        /// Layers not edited keep their existing values.
        /// </summary>
        public void UpdateOpacities(ValleLia.Drawing.Opacities opacities
                                    , ValleLia.Drawing.ExternalOpacities externalOpacities
                                    , ValleLia.Tools.UInt32Counter entityCounter
                                    , Dictionary<uint, ValleLia.Tools.UInt32Counter> entityExternalCounter)

        {
            foreach (uint id in shadingOpacities.IDs)
            {
                // A null counter means no scene filtering, which is how UpdateEntitie calls it.
                if (entityCounter == null || entityCounter.GetCount(id) > 0)
                {
                    if (shadingOpacities[id] >= 0)
                    {
                        opacities[id] = shadingOpacities[id];
                    }
                }
            }

            foreach (ExternalOpacitiesItem.c c in this.externalShadingOpacities)
            {
                ValleLia.Drawing.Opacities divisions1 = externalOpacities.FindOpacities(c.ID);

                if (divisions1 == null)
                {
                    divisions1 = new ValleLia.Drawing.Opacities();
                }

                foreach (uint id in c.Opacities.IDs)
                {
                    // && binds tighter than ||: a null dictionary accepts every ID, otherwise the
                    // reference must have a counter and the layer a count above zero.
                    if (entityExternalCounter == null || entityExternalCounter.ContainsKey(c.ID) && entityExternalCounter[c.ID].GetCount(id) > 0)
                    {
                        if (c.Opacities[id] >= 0)
                        {
                            divisions1[id] = c.Opacities[id];
                        }
                    }
                }

                // A table that already existed was changed in place; only a newly created one has
                // to be added.
                if (!externalOpacities.Contains(c.ID))
                {
                    externalOpacities.Add(c.ID, divisions1);
                }
            }
        }

        // [外部統合]
        public ValleLia.Tools.LayerGroups GetLayerGroups(uint externalID)
        {
            // Returns the group list for a source, creating and keeping an empty one when the
            // stored list is null, so callers can call IndexOf without null checks.
            ExternalItem external = null;

            if (externalID == 0)
            {
                if (this.layerGroups == null)
                {
                    this.layerGroups = new ValleLia.Tools.LayerGroups();
                }

                return this.layerGroups;
            }
            else
            {
                if (this.externalItems.TryGetValue(externalID, out external))
                {
                    if (external.LayerGroups == null)
                    {
                        external.LayerGroups = new ValleLia.Tools.LayerGroups();
                    }

                    return external.LayerGroups;
                }
            }

            // An unknown reference ID gets a fresh empty list on every call, so lookups in it
            // return -1.
            return new ValleLia.Tools.LayerGroups();
        }

        #endregion

        #region (public) メソッド

        // [外部統合]
        public void SetCurrentViewportName(string name)
        {
            // Shows which viewport the edits refer to; the prefix is a fixed label.
            this.viewportLabel.Text = "参照ビュー： " + name;
        }
        #endregion

        #region (protected) メソッド

        /// <summary>
        /// Restores state once the dialog is visible. Group order is loaded and extended, saved
        /// sort settings are reread for every tab, and the saved tab is selected while initializing
        /// blocks expand-state saving. The grid is then rebuilt for that tab.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Loading the saved group order before UpdateGroupNames makes newly found group names
            // go after the saved ones instead of replacing their order.
            this.layerGroups.Load(this.Command.DocumentSettings);

            UpdateGroupNames();

            for (int i = 0; i < this.tabSettings.Count; i++)
            {
                this.tabSettings[i].Load(i, this.dataGridView.Columns);
            }

            UpdateDataGridHide();
            this.initializing = true;
            string tabIndexKey = "ShadingLayersSettingDialog.TabIndex";
            var tabIndex = this.Command.Settings.GetInt32(tabIndexKey, 0);

            // A saved index that no longer exists, such as 9 after references were removed, falls
            // back to tab 0.
            if (tabIndex >= 0 && tabIndex < this.TabCount)
            {
                this.TabIndex = tabIndex;
            }
            else
            {
                this.TabIndex = 0;
            }

            // Called directly because setting TabIndex to the tab that is already checked raises
            // no CheckedChanged event; a null sender passes the handler's check and runs
            // UpdateTab.
            radioButton_CheckedChanged(null, null);
            this.initializing = false;
        }

        /// <summary>
        /// Stores the selected tab and, unless NotSaveLoadTreeState is set, the expanded folders of
        /// the tab shown last.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            string tabIndexKey = "ShadingLayersSettingDialog.TabIndex";

            this.Command.Settings.set_Int32(tabIndexKey, this.TabIndex);

            if (this.NotSaveLoadTreeState == false)
            {
                SaveExpandFolder(this.currentTabIndex);
            }
        }

        /// <summary>
        /// Enter in the filter box applies the filter and is consumed, so it does not reach the
        /// form's default handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return && this.textBoxFilter.Focused)
            {
                FlatButtonFilter_ButtonClick(this, EventArgs.Empty);

                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region メソッド

        /// <summary>
        /// Adds rows for one folder subtree in grid order: the folder's own row, then its
        /// sub-folders recursively, then its layers as one batch. The root gets no row. On the "一覧"
        /// tab nothing is sorted and no layer rows are made.
        /// </summary>
        void InitDataGridView(FolderItem folder)
        {
            if (folder != null)
            {
                if (folder.Parent != null)
                {
                    int resultIndex;

                    resultIndex = this.dataGridView.Rows.Add(new Object[] { folder.Name });

                    folder.DataGridRow = this.dataGridView.Rows[resultIndex];
                    this.dataGridView.Rows[resultIndex].Tag = folder;
                }

                if (this.CurrentTabSetting.AllExternal == false)
                {
                    // Sorting uses FolderItem.CompareTo, which reads the current tab's sort
                    // settings.
                    folder.Folders.Sort();
                }

                foreach (FolderItem childFolder in folder.Folders)
                {
                    InitDataGridView(childFolder);
                }

                if (this.CurrentTabSetting.AllExternal == false)
                {
                    // Layers sort after sub-folders have been emitted, so a folder's layers always
                    // follow all of its sub-folder rows.
                    folder.Layers.Sort();

                    // Layer rows are built off-grid and added together with AddRange, with Visible
                    // set before insertion.
                    var arr = new DataGridViewRow[folder.Layers.Count];

                    for (int i = 0; i < folder.Layers.Count; i++)
                    {
                        LayerItem layerItem = folder.Layers[i];
                        DataGridViewRow row = new DataGridViewRow();

                        row.Tag = layerItem;

                        // Rows whose name fails the text filter are hidden regardless of Hide;
                        // rows that pass show unless Hide says otherwise.
                        if (this.textFilter != null)
                        {
                            if (this.textFilter.IsMatch(layerItem.Name))
                            {
                                row.Visible = !layerItem.Hide;
                            }
                            else
                            {
                                row.Visible = false;
                            }
                        }
                        else
                        {
                            row.Visible = !layerItem.Hide;
                        }

                        row.CreateCells(this.dataGridView, new Object[] { layerItem.Name });
                        layerItem.DataGridRow = row;
                        arr[i] = row;
                    }

                    this.dataGridView.Rows.AddRange(arr);
                }
            }
        }

        /// <summary>
        /// Rebuilds the folder tree and grid for the current tab. Selected layers are remembered by
        /// name and reselected afterwards, with their folders expanded. Layers that do not belong
        /// on the tab get a null DataGridRow.
        /// </summary>
        void InitDataGridView()
        {
            FolderItem externalFolder = null;

            if (this.layers != null)
            {
                this.SuspendLayout();

                var selections = GetSelections();

                this.dataGridView.Rows.Clear();

                // The root folder object is reused, so only its children are cleared.
                this.rootFolder.Layers.Clear();
                this.rootFolder.Folders.Clear();

                if (this.CurrentTabSetting.AllExternal)
                {
                    // Builds a two-level tree: one folder per reference group under the root, and
                    // under each group one folder per reference holding that reference's layers
                    // without rows.
                    Dictionary<string, FolderItem> dic = new Dictionary<string, FolderItem>();

                    foreach (var item in this.externalItems.Values)
                    {
                        FolderItem externalRootFolder = new FolderItem(this);

                        externalRootFolder.Name = item.Name;
                        externalRootFolder.ExternalID = item.ID;

                        for (int i = 0; i < this.layerItems.Count; i++)
                        {
                            if (this.layerItems[i].ExternalID == externalRootFolder.ExternalID)
                            {
                                externalRootFolder.Layers.Add(this.layerItems[i]);
                                this.layerItems[i].Parent = externalRootFolder;
                                // Layer rows are not made on this tab, so stale row links are
                                // cleared.
                                this.layerItems[i].DataGridRow = null;
                            }
                        }

                        externalFolder = null;

                        // References share a group folder when their GroupName is equal; an empty
                        // GroupName gets the display name "グループ未設定".
                        if (!dic.TryGetValue(item.GroupName, out externalFolder))
                        {
                            externalFolder = new FolderItem(this);

                            string name;

                            if (string.IsNullOrEmpty(item.GroupName))
                            {
                                name = "グループ未設定";
                            }
                            else
                            {
                                name = item.GroupName;
                            }

                            externalFolder.Name = name;
                            this.rootFolder.Folders.Add(externalFolder);
                            externalFolder.Parent = this.rootFolder;
                            dic.Add(item.GroupName, externalFolder);
                        }

                        externalFolder.Folders.Add(externalRootFolder);
                        externalRootFolder.Parent = externalFolder;
                    }
                }
                else if (string.IsNullOrEmpty(folderKey1) && string.IsNullOrEmpty(folderKey2))
                {
                    // Without folder keys every layer of the tab goes straight under the root.
                    for (int i = 0; i < layerItems.Count; i++)
                    {
                        if (this.CurrentTabSetting.IsExternal() == true)
                        {
                            // An external tab keeps only its own reference's layers; the check
                            // below keeps only main-drawing layers on the other tabs.
                            if (this.layerItems[i].ExternalID == 0 ||
                                 this.layerItems[i].ExternalID != this.CurrentTabSetting.ExternalID)
                            {
                                this.layerItems[i].DataGridRow = null;

                                continue;
                            }
                        }

                        if (this.CurrentTabSetting.IsExternal() == false && this.layerItems[i].ExternalID != 0)
                        {
                            this.layerItems[i].DataGridRow = null;

                            continue;
                        }

                        rootFolder.Layers.Add(layerItems[i]);
                        layerItems[i].Parent = rootFolder;
                    }

                    // Sorted here, and again when InitDataGridView(rootFolder) sorts each folder's
                    // layers.
                    this.rootFolder.Layers.Sort();
                }
                else
                {
                    // Groups layers into one first-level folder per distinct
                    // GetParameter(folderKey1) value; each folder takes the ExternalID of the
                    // first layer put into it.
                    Dictionary<string, FolderItem> dic = new Dictionary<string, FolderItem>();

                    for (int i = 0; i < layerItems.Count; i++)
                    {
                        if (this.CurrentTabSetting.IsExternal() == true)
                        {
                            if (this.layerItems[i].ExternalID == 0 ||
                                this.layerItems[i].ExternalID != this.CurrentTabSetting.ExternalID)
                            {
                                this.layerItems[i].DataGridRow = null;

                                continue;
                            }
                        }

                        if (this.CurrentTabSetting.IsExternal() == false && this.layerItems[i].ExternalID != 0)
                        {
                            this.layerItems[i].DataGridRow = null;

                            continue;
                        }

                        string parameter = layerItems[i].GetParameter(folderKey1);

                        if (dic.ContainsKey(parameter) == false)
                        {
                            dic[parameter] = new FolderItem(this);
                            dic[parameter].Name = parameter;
                            rootFolder.Folders.Add(dic[parameter]);
                            dic[parameter].Parent = rootFolder;
                            dic[parameter].ExternalID = this.layerItems[i].ExternalID;
                        }

                        dic[parameter].Layers.Add(layerItems[i]);
                        layerItems[i].Parent = dic[parameter];
                    }

                    if (!string.IsNullOrEmpty(folderKey2))
                    {
                        // Splits each first-level folder's layers by the second key, moving them
                        // into sub-folders by removing them one at a time from the front.
                        foreach (string name in dic.Keys)
                        {
                            Dictionary<string, FolderItem> dic1 = new Dictionary<string, FolderItem>();
                            var layers = dic[name].Layers;

                            while (layers.Count > 0)
                            {
                                string parameter = layers[0].GetParameter(folderKey2);

                                if (dic1.ContainsKey(parameter) == false)
                                {
                                    dic1[parameter] = new FolderItem(this);
                                    dic1[parameter].Name = parameter;
                                    dic[name].Folders.Add(dic1[parameter]);
                                    dic1[parameter].Parent = dic[name];
                                    dic1[parameter].ExternalID = this.layerItems[0].ExternalID;
                                }

                                dic1[parameter].Layers.Add(layers[0]);
                                layers[0].Parent = dic1[parameter];
                                layers.RemoveAt(0);
                            }
                        }
                    }
                }

                // The tree must be complete before rows are created, and rows must exist before
                // SetSelections can select them.
                InitDataGridView(rootFolder);
                SetSelections(selections, true);

                UpdateDataGridHide();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
        }

        /// <summary>
        /// Creates the root folder and the layer items for the current drawing and every registered
        /// reference. It also creates the fixed tab settings plus, when references exist, the "一覧"
        /// tab and one tab per reference, and fills the reference combo box.
        /// </summary>
        void SetTreeData()
        {
            this.rootFolder = new FolderItem(this);
            // The root has a non-empty name, so LayerItem.Hide consults its Expand, set to true
            // below, and DrawNameCell counts it as one level, which the painting code offsets with
            // nLevel - 1.
            rootFolder.Name = "現在の図面" + "\\";
            rootFolder.Expand = true;

            // Tab settings are recreated here, so SetLayer also resets any tab state from an
            // earlier call.
            InitializeTabDefault();
            this.layerItems = new List<LayerItem>();

            foreach (ValleLia.Drawing.Layer layer in this.layers.LayerCollection)
            {
                // Current-drawing layers without entities get no item at all; external layers
                // below are kept and handled by Hide and Enabled instead.
                if (entityCounter.GetCount(layer.ID) < 1)
                {
                    continue;
                }

                var groupNames = layer.GroupNames;
                string filename = layer.Filename;
                ValleLia.Drawing.Layer.LayerCategory category = layer.Category;
                uint layerID = layer.ID;
                ValleLia.Tools.UInt32Counter layerCounter = this.entityCounter;
                short singlePenPattern = layer.SinglePenPattern;
                short singlePenWidth = layer.SinglePenWidth;
                uint partsSubSetID = layer.PartsSubSetID;
                uint purposeID = layer.PurposeID;
                uint cgColor = layer.CGColor;
                short penPattern1 = layer.PenPattern;
                short penWidth1 = layer.PenWidth;
                short penColor = layer.PenColor;
                string name = layer.Name;
                uint id = layer.ID;
                var layerItem = this.AddLayerItem(0, id, name, penColor, penWidth1, penPattern1, cgColor, purposeID, partsSubSetID, singlePenWidth, singlePenPattern, layer.GroupName, layerCounter.GetCount(layerID), category, filename, groupNames);

                this.layerItems.Add(layerItem);
            }

            this.externalReferenceComboBox.ShowAllExternal = false;
            this.externalReferenceComboBox.ClearItems();

            if (this.externalItems.Count > 0)
            {
                var t = new TabSetting();

                t.InitializeExternalTab();
                t.Name = "一覧";
                // A non-empty ExternalFilename makes IsExternal true, and AllExternal marks this
                // as the "一覧" tab at index 7.
                t.ExternalFilename = "一覧";
                t.AllExternal = true;
                this.tabSettings.Add(t);

                this.externalReferenceComboBox.ShowAllExternal = true;

                foreach (ExternalItem external in this.externalItems.Values)
                {
                    foreach (var layer in external.Layers.LayerCollection)
                    {
                        var groupNames = layer.GroupNames;
                        string filename = external.Name;
                        ValleLia.Drawing.Layer.LayerCategory category = layer.Category;
                        uint layerID = layer.ID;
                        ValleLia.Tools.UInt32Counter entityCounter = external.EntityCounter;
                        short singlePenPattern = layer.SinglePenPattern;
                        short singlePenWidth = layer.SinglePenWidth;
                        uint partsSubSetID = layer.PartsSubSetID;
                        uint purposeID = layer.PurposeID;
                        uint cgColor = layer.CGColor;
                        short penPattern1 = layer.PenPattern;
                        short penWidth1 = layer.PenWidth;
                        short penColor = layer.PenColor;
                        string name = layer.Name;
                        uint id = layer.ID;
                        uint extID = external.ID;
                        var layerItem = this.AddLayerItem(extID, id, name, penColor, penWidth1, penPattern1, cgColor, purposeID, partsSubSetID, singlePenWidth, singlePenPattern, layer.GroupName, entityCounter.GetCount(layerID), category, filename, groupNames);

                        this.layerItems.Add(layerItem);
                    }

                    var t1 = new TabSetting();

                    t1.InitializeExternalTab();

                    string groupName;

                    if (string.IsNullOrEmpty(external.GroupName))
                    {
                        groupName = "グループ未設定";
                    }
                    else
                    {
                        groupName = external.GroupName;
                    }

                    t1.Name = external.Name + " (" + groupName + ")";
                    t1.ExternalID = external.ID;
                    t1.ExternalFilename = external.Name;
                    // Loaded with the current count before Add, so the settings index equals the
                    // tab's position in tabSettings.
                    t1.Load(this.tabSettings.Count, this.dataGridView.Columns);
                    tabSettings.Add(t1);
                    this.externalReferenceComboBox.AddItem(external.ID, external.GroupName, external.Name);
                }

                this.radioButtonExternal.Visible = true;
                // Combo box starts on the "一覧" entry whenever references exist.
                this.externalReferenceComboBox.SelectedAllExternal = true;
            }
        }

        /// <summary>
        /// Changes expansion and recomputes row visibility; the caller invalidates the row for the
        /// plus or minus box.
        /// </summary>
        void Expand(FolderItem folder)
        {
            if (folder != null)
            {
                folder.Expand = true;
                UpdateDataGridHide();
            }
        }

        void Collapse(FolderItem folder)
        {
            folder.Expand = false;
            UpdateDataGridHide();
        }

        /// <summary>
        /// Creates a LayerItem from raw layer values. The purpose and material come from the
        /// reference's dictionaries when externalID names a registered reference and from the
        /// dialog's own otherwise. The division, group names and PurposeIndex are derived here as
        /// well.
        /// </summary>
        LayerItem AddLayerItem(uint externalID
                                , uint id
                                , string name
                                , short penColor
                                , short penWidth
                                , short penPattern
                                , uint cgColor
                                , uint purposeID
                                , uint partsSubSetID
                                , short singlePenWidth
                                , short singlePenPattern
                                , string groupName
                                , int entityCount
                                , ValleLia.Drawing.Layer.LayerCategory category
                                , string filename
                                , Dictionary<string, string> groupNames)
        {
            ExternalItem external = null;

            // An unknown or zero ID leaves external null, which selects the dialog's own
            // dictionaries and purpose list.
            if (externalID > 0 && this.externalItems != null)
            {
                if (this.externalItems.ContainsKey(externalID) == true)
                {
                    external = this.externalItems[externalID];
                }
            }

            LayerItem item = new LayerItem(this);

            item.ExternalID = externalID;
            item.ID = id;
            item.Name = name;
            item.PenColor = penColor;
            item.PenWidth = penWidth;
            item.PenPattern = penPattern;
            item.CGColor = cgColor;
            item.PurposeID = purposeID;

            ValleLia.Entities.Facility.Purpose tmpPurpose = null;

            if (purposeID > 0)
            {
                if (external == null)
                {
                    if (this.PurposesDic != null)
                    {
                        if (this.PurposesDic.ContainsKey(purposeID) == true)
                        {
                            tmpPurpose = PurposesDic[purposeID];
                        }
                    }
                }
                else
                {
                    if (external.PurposesDic != null)
                    {
                        if (external.PurposesDic.ContainsKey(purposeID) == true)
                        {
                            tmpPurpose = external.PurposesDic[purposeID];
                        }
                    }
                }
            }

            if (tmpPurpose != null)
            {
                // A material ID of 0 on the layer is replaced by the purpose's default subset.
                if (partsSubSetID == 0)
                {
                    item.PartsSubSetID = tmpPurpose.SubSetID;
                }
                else
                {
                    item.PartsSubSetID = partsSubSetID;
                }

                // The division comes from the purpose category's group name; when the category has
                // no entry, Division stays null.
                var pc = ValleLia.Application.PurposeList[tmpPurpose.Category];

                if (pc != null)
                {
                    item.Division = pc.GroupName;
                }
            }
            else
            {
                item.PartsSubSetID = partsSubSetID;

                // Layers without a purpose are divided only by category: architecture layers get
                // "建築" and all others "汎用".
                if (category == ValleLia.Drawing.Layer.LayerCategory.Architecture)
                {
                    item.Division = "建築";
                }
                else
                {
                    item.Division = "汎用";
                }
            }

            item.SinglePenWidth = singlePenWidth;
            item.SinglePenPattern = singlePenPattern;
            item.EntityCount = entityCount;
            item.Category = category;

            if (string.IsNullOrEmpty(filename))
            {
                item.Filename = "";
            }
            else
            {
                item.Filename = filename;
            }

            if (groupNames != null)
            {
                if (groupNames.Count > 0)
                {
                    foreach (string key in groupNames.Keys)
                    {
                        item.GroupNames[key] = groupNames[key];
                    }
                }

                // Guarantees a non-empty "グループ" entry so grouping on the group tab never yields an
                // empty folder name for these layers.
                if (item.GroupNames.ContainsKey("グループ") == false ||
                     string.IsNullOrEmpty(item.GroupNames["グループ"]) == true)
                {
                    item.GroupNames["グループ"] = "グループ未設定";
                }
            }
            else
            {
                item.GroupNames["グループ"] = "グループ未設定";
            }

            if (item.PurposeID == 0)
            {
                item.PurposeIndex = 0;
            }
            else
            {
                // -1 remains when the ID is not in the list; a match at index i stores i + 1 so
                // that 0 stays reserved for no purpose.
                item.PurposeIndex = -1;

                List<ValleLia.Entities.Facility.Purpose> list;

                if (external == null)
                {
                    list = Purposes;
                }
                else
                {
                    list = external.Purposes;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].ID == item.PurposeID)
                    {
                        item.PurposeIndex = i + 1;

                        break;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Recomputes every row's visibility from the items' Hide flags and the text filter while
        /// keeping selection, current cell and scroll position. Rows are copied out, cleared from
        /// the grid, changed and added back in one AddRange.
        /// </summary>
        void UpdateDataGridHide()
        {
            int firstDisplayedScrollingRowIndex = this.dataGridView.FirstDisplayedScrollingRowIndex;
            List<DataGridViewRow> selectionRows;
            DataGridViewRow[] rows = new DataGridViewRow[this.dataGridView.RowCount];

            this.dataGridView.Rows.CopyTo(rows, 0);
            selectionRows = new List<DataGridViewRow>();

            // Only rows visible before the update are remembered as selected.
            foreach (DataGridViewRow selectionRow in this.dataGridView.SelectedRows)
            {
                if (selectionRow.Visible)
                {
                    selectionRows.Add(selectionRow);
                }
            }

            DataGridViewCell dataGridViewCell = this.dataGridView.CurrentCell;
            int horizontalScrollingOffset = this.dataGridView.HorizontalScrollingOffset;

            this.dataGridView.Rows.Clear();

            for (int i = 0; i < rows.Length; i++)
            {
                if (rows[i].Tag is Item item)
                {
                    // The text filter applies to layer rows only; folder rows follow Hide alone.
                    if (item.IsLayer && this.textFilter != null && !this.textFilter.IsMatch(item.Name))
                    {
                        rows[i].Visible = false;
                    }
                    else
                    {
                        int visible = item.Hide ? 0 : 1;

                        // Visible is assigned only when it changes.
                        if (rows[i].Visible != (visible != 0))
                        {
                            rows[i].Visible = item.Hide ? false : true;
                        }
                    }
                }
            }

            this.dataGridView.Rows.AddRange(rows);
            this.dataGridView.ClearSelection();

            // The previous current cell is kept only if it is still visible and its row was
            // selected; otherwise the first visible remembered row receives focus in the name
            // column.
            if (dataGridViewCell != null
                 && dataGridViewCell.Visible
                 && selectionRows.Contains(dataGridViewCell.OwningRow))
            {
                this.dataGridView.CurrentCell = dataGridViewCell;
            }
            else if (selectionRows.Count >= 1)
            {
                for (int i = 0; i < selectionRows.Count; i++)
                {
                    if (selectionRows[i].Visible)
                    {
                        this.dataGridView.CurrentCell = selectionRows[i].Cells[NameColumnIndex];
                        break;
                    }
                }
            }

            // Reselects every remembered row, including rows that became hidden.
            int j = 0;

            while (j < selectionRows.Count)
            {
                selectionRows[j].Selected = true;
                j++;
            }

            this.dataGridView.HorizontalScrollingOffset = horizontalScrollingOffset;

            // The old top row is restored only when it still exists and is visible.
            if (firstDisplayedScrollingRowIndex >= 0
                 && firstDisplayedScrollingRowIndex < this.dataGridView.RowCount
                 && this.dataGridView.Rows[firstDisplayedScrollingRowIndex].Visible)
            {
                this.dataGridView.FirstDisplayedScrollingRowIndex = firstDisplayedScrollingRowIndex;
            }
        }

        /// <summary>
        /// Returns the index of the first selected row, 0 when nothing is selected, and -1 for an
        /// empty grid.
        /// </summary>
        int GetCurrentRow()
        {
            if (this.dataGridView.RowCount == 0)
            {
                return -1;
            }

            if (this.dataGridView.SelectedRows != null && this.dataGridView.SelectedRows.Count != 0)
            {
                int currentRow = this.dataGridView.SelectedRows[0].Index;

                return currentRow;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Stores the names of expanded folders that have rows under
        /// "ShadingLayersSettingDialog.{tab}.Expand.*". Nothing is written while initializing or
        /// when there is no command.
        /// </summary>
        void SaveExpandFolder(int tabIndex)
        {
            if (this.Command != null && this.initializing == false)
            {
                StringCollection expands = new StringCollection();
                int i;

                for (i = 0; i < this.dataGridView.RowCount; i++)
                {
                    var folder = this.dataGridView.Rows[i].Tag as FolderItem;

                    if (folder != null && folder.Expand == true)
                    {
                        expands.Add(folder.Name);
                    }
                }

                string countKey = "ShadingLayersSettingDialog." + tabIndex + ".Expand.Count";

                this.Command.Settings.set_Int32(countKey, expands.Count);

                i = 0;

                foreach (string name in expands)
                {
                    string nameKey = "ShadingLayersSettingDialog." + tabIndex + ".Expand." + i;

                    this.Command.Settings.set_String(nameKey, name);
                    i++;
                }
            }
        }

        /// <summary>
        /// Expands folders whose names are stored for the tab, then refreshes visibility; folders
        /// are matched by name, so equally named folders share one state.
        /// </summary>
        void LoadExpandFolder(int tabIndex)
        {
            if (this.Command == null)
            {
                return;
            }

            if (this.dataGridView.RowCount <= 0)
            {
                return;
            }

            Dictionary<string, int> expands = new Dictionary<string, int>();
            string countKey = "ShadingLayersSettingDialog." + tabIndex + ".Expand.Count";
            int count = this.Command.Settings.get_Int32(countKey);

            for (int i = 0; i < count; i++)
            {
                string nameKey = "ShadingLayersSettingDialog." + tabIndex + ".Expand." + i;
                string name = this.Command.Settings.get_String(nameKey);

                expands[name] = 1;
            }

            for (int i = 0; i < this.dataGridView.RowCount; i++)
            {
                var folder = this.dataGridView.Rows[i].Tag as FolderItem;

                // Stored names only expand folders; folders not listed keep the state the rebuild
                // gave them.
                if (folder != null && expands.ContainsKey(folder.Name))
                {
                    folder.Expand = true;
                }
            }

            UpdateDataGridHide();
        }

        /// <summary>
        /// Remembers selected layers by name rather than by row, so the selection survives
        /// InitDataGridView recreating every row and item link; hidden and folder rows are ignored.
        /// </summary>
        StringCollection GetSelections()
        {
            StringCollection result = new StringCollection();

            foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
            {
                if (!row.Visible)
                {
                    continue;
                }

                if (row.Tag is LayerItem layer)
                {
                    result.Add(layer.Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Selects every layer row whose name is in values, so equally named layers in different
        /// folders are all selected. With expand set, their parent folders are opened before
        /// visibility is refreshed.
        /// </summary>
        void SetSelections(StringCollection values, bool expand)
        {
            List<DataGridViewRow> selectedRows = new List<DataGridViewRow>();

            this.dataGridView.ClearSelection();

            for (int i = 0; i < this.dataGridView.RowCount; i++)
            {
                LayerItem layer = this.dataGridView.Rows[i].Tag as LayerItem;

                if (layer == null)
                    continue;

                if (values.Contains(layer.Name))
                {
                    selectedRows.Add(this.dataGridView.Rows[i]);

                    if (expand)
                    {
                        var folder = layer.Parent;

                        if (folder != null && !folder.Expand)
                        {
                            folder.Expand = true;
                        }
                    }
                }
            }

            // Visibility is refreshed before the current cell is set, so a newly expanded row can
            // become the current cell.
            if (expand)
            {
                UpdateDataGridHide();
            }

            if (selectedRows.Count >= 1)
            {
                for (int j = 0; j < selectedRows.Count; j++)
                {
                    if (selectedRows[j].Visible)
                    {
                        this.dataGridView.CurrentCell = selectedRows[j].Cells[NameColumnIndex];
                        break;
                    }
                }

                int i = 0;

                while (i < selectedRows.Count)
                {
                    selectedRows[i].Selected = true;
                    i++;
                }
            }
        }

        /// <summary>
        /// Picks the opacity table an item edits: the reference's table for external items, and the
        /// main table for drawing items. On the "一覧" tab, group folders have ExternalID 0 and get
        /// null.
        /// </summary>
        OpacitiesItem GetShadingOpacities(Item item)
        {
            uint externalID = item.ExternalID;

            if (externalID != 0u)
            {
                var result = this.externalShadingOpacities.GetOpacities(externalID);

                return result;
            }
            else if (!this.CurrentTabSetting.AllExternal)
            {
                // Returning null on the "一覧" tab is harmless for group folders because they hold
                // only reference folders, which GetOpacity, GetDisplay and SetOpacity resolve to
                // their own tables.
                return this.shadingOpacities;
            }

            return null;
        }

        /// <summary>
        /// Creates the seven fixed tabs. Every tab except the group tab groups by "ファイル名", and each
        /// tab gets categories and divisions that match its radio button's index in TabIndex.
        /// </summary>
        void InitializeTabDefault()
        {
            this.tabSettings = new List<TabSetting>();

            for (int i = 0; i < 7; i++)
            {
                this.tabSettings.Add(new TabSetting());

                if (i != GroupTabIndex)
                {
                    this.tabSettings[i].FolderKey = "ファイル名";
                }
                else
                {
                    this.tabSettings[GroupTabIndex].InitializeGroupTab();
                }

                // Load only replaces sort keys and reverse order, so the folder key set just above
                // survives it.
                this.tabSettings[i].Load(i, this.dataGridView.Columns);
            }

            string neutral = "汎用";

            this.tabSettings[0].Name = neutral;
            this.tabSettings[0].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.General);

            string architecture = "建築";

            this.tabSettings[1].Name = architecture;
            this.tabSettings[1].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Architecture);

            string facility = "設備";

            this.tabSettings[2].Name = facility;
            this.tabSettings[2].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);

            string group = "グループ";

            this.tabSettings[GroupTabIndex].Name = group;
            this.tabSettings[GroupTabIndex].FolderKey = group;

            string air = "空調";

            this.tabSettings[4].Name = air;
            // Tabs 4 to 6 show facility layers further limited to the listed division names.
            this.tabSettings[4].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);

            string airTube = "空調－配管";

            this.tabSettings[4].Divisions.Add(airTube);

            string airDuct = "空調－ダクト";

            this.tabSettings[4].Divisions.Add(airDuct);

            string sanitary = "衛生";

            this.tabSettings[5].Name = sanitary;
            this.tabSettings[5].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);

            string sanitaryTube = "衛生－給排水";

            this.tabSettings[5].Divisions.Add(sanitaryTube);

            string sanitaryExtinguish = "衛生－消火";

            this.tabSettings[5].Divisions.Add(sanitaryExtinguish);

            string sanitaryGas = "衛生－ガス";

            this.tabSettings[5].Divisions.Add(sanitaryGas);

            string electric = "電気";

            this.tabSettings[6].Name = electric;
            this.tabSettings[6].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);

            string electricTube = "電気";

            this.tabSettings[6].Divisions.Add(electricTube);

            // No tab is current yet, so the first UpdateTab does not save an expand state.
            this.currentTabIndex = -1;
        }

        /// <summary>
        /// Opacity shown for a row: a layer's own value, or for a folder the common value of all
        /// enabled layers and sub-folders with entities. The result is -1 when they differ or any
        /// layer holds -1 or -2, and 100 when there is nothing to compare.
        /// </summary>
        short GetOpacity(OpacitiesItem opacities, Item item)
        {
            FolderItem folder = item as FolderItem;

            if (folder != null)
            {
                int result = -2;

                foreach (LayerItem layer in folder.Layers)
                {
                    if (layer.Enabled)
                    {
                        if (opacities[layer.ID] == -2 || opacities[layer.ID] == -1)
                        {
                            return -1;
                        }

                        short value = opacities[layer.ID];

                        if (result == -2)
                        {
                            result = value;
                        }
                        else if (result != value)
                        {
                            return -1;
                        }
                    }
                }

                // Sub-folders with no entities are ignored so empty folders do not make a parent
                // mixed.
                foreach (FolderItem childFolder in folder.Folders)
                {
                    if (childFolder.EntityCount > 0)
                    {
                        OpacitiesItem childOpacities = opacities;

                        // A sub-folder belonging to another reference reads from its own table;
                        // this happens on the "一覧" tab.
                        if (childFolder.ExternalID != folder.ExternalID)
                        {
                            childOpacities = GetShadingOpacities(childFolder);
                        }

                        short result1 = GetOpacity(childOpacities, childFolder);

                        if (result == -2)
                        {
                            result = result1;
                        }
                        else if (result != result1)
                        {
                            return (short)-1;
                        }
                    }
                }

                if (result == -2)
                {
                    return 100;
                }

                return (short)result;
            }

            if (opacities[item.ID] != -2 && opacities[item.ID] != -1)
            {
                return opacities[item.ID];
            }

            return -1;
        }

        /// <summary>
        /// Display state for a row as 0 off, 2 on and 1 mixed or undetermined. A layer counts as on
        /// when its opacity is above zero or -1, as mixed when it is -2, and as off otherwise;
        /// folders merge the states of their enabled layers and sub-folders with entities.
        /// </summary>
        short GetDisplay(OpacitiesItem opacities, Item item)
        {
            FolderItem folder = item as FolderItem;

            if (folder != null)
            {
                int result = -1;

                foreach (LayerItem layer in folder.Layers)
                {
                    if (layer.Enabled)
                    {
                        if (opacities[layer.ID] == -2)
                        {
                            return 1;
                        }
                        else
                        {
                            // With values 50, 100 and -1 all layers score 2, so the folder shows
                            // on; a 0 among them makes it mixed.
                            int value = ((opacities[layer.ID] > 0 || opacities[layer.ID] == -1) ? 2 : 0);

                            if (result == -1)
                            {
                                result = value;
                            }
                            else if (result != value)
                            {
                                return 1;
                            }
                        }
                    }
                }

                foreach (FolderItem childFolder in folder.Folders)
                {
                    if (childFolder.EntityCount > 0)
                    {
                        OpacitiesItem childOpacities = opacities;

                        if (childFolder.ExternalID != folder.ExternalID)
                        {
                            childOpacities = GetShadingOpacities(childFolder);
                        }

                        int result1 = GetDisplay(childOpacities, childFolder);

                        if (result == -1)
                        {
                            result = result1;
                        }
                        else if (result != result1)
                        {
                            return 1;
                        }
                    }
                }

                // A folder with nothing to compare shows as on.
                if (result == -1)
                {
                    return 2;
                }

                return (short)result;
            }
            else
            {
                if (opacities[item.ID] <= 0 && opacities[item.ID] != -1)
                {
                    if (opacities[item.ID] == -2)
                    {
                        return 1;
                    }

                    return 0;
                }

                return 2;
            }
        }

        /// <summary>
        /// Writes one opacity to a layer or to every enabled layer in a folder's subtree, switching
        /// to the right reference's table when a sub-folder belongs to another source.
        /// </summary>
        void SetOpacity(OpacitiesItem opacities, Item item, short opacity)
        {
            FolderItem folder = item as FolderItem;

            if (folder != null)
            {
                foreach (LayerItem layer in folder.Layers)
                {
                    if (layer.Enabled)
                    {
                        opacities[layer.ID] = opacity;
                    }
                }

                foreach (FolderItem childFolder in folder.Folders)
                {
                    var childOpacities = opacities;

                    if (childFolder.ExternalID != folder.ExternalID)
                    {
                        childOpacities = GetShadingOpacities(childFolder);
                    }

                    SetOpacity(childOpacities, childFolder, opacity);
                }
            }
            else
            {
                LayerItem layer = item as LayerItem;

                if (layer != null && layer.Enabled)
                {
                    opacities[layer.ID] = opacity;
                }
            }
        }

        /// <summary>
        /// Switches the grid to the selected tab. The previous tab's expand state is saved, the
        /// folder key and column header are updated, the tree and rows are rebuilt, and the new
        /// tab's saved expand state is applied.
        /// </summary>
        void UpdateTab()
        {
            if (this.CurrentTabSetting.IsExternal())
            {
                externalReferenceComboBox.Visible = true;
                // Filtering is disabled on the "一覧" view because it shows reference folders rather
                // than layer rows.
                this.panelFilter.Enabled = !this.externalReferenceComboBox.SelectedAllExternal;
            }
            else
            {
                externalReferenceComboBox.Visible = false;
                this.panelFilter.Enabled = true;
            }

            if (this.currentTabIndex >= 0 && this.currentTabIndex < this.tabSettings.Count)
            {
                // Saving happens before currentTabIndex changes, so the state is stored under the
                // tab being left.
                SaveExpandFolder(this.currentTabIndex);
            }

            int tabIndex = this.TabIndex;

            this.currentTabIndex = tabIndex;

            string folder1;

            // Tab 7 lists references, so the name column header changes with it.
            if (tabIndex == 7)
            {
                folder1 = "外部参照ファイル名";
            }
            else
            {
                folder1 = "レイヤー名";
            }

            this.Column1.HeaderText = folder1;
            this.folderKey1 = this.tabSettings[this.currentTabIndex].FolderKey;
            this.folderKey2 = "";
            InitDataGridView();
            // Expand state is loaded after InitDataGridView because it matches folder rows that
            // must already exist.
            LoadExpandFolder(this.currentTabIndex);
            this.dataGridView.Focus();
            ScrollToFirstSelectedRow();
        }

        /// <summary>
        /// Adds to the drawing's group list every group name used by current-drawing layers and not
        /// yet listed, in sorted order after the existing names; nothing is added while an external
        /// tab is current.
        /// </summary>
        void UpdateGroupNames()
        {
            var groupNames = new List<string>();

            foreach (var item in this.layerItems)
            {
                if (item.ExternalID == 0)
                {
                    string groupName = item.GroupName;

                    if (!string.IsNullOrEmpty(groupName) && !groupNames.Contains(groupName))
                    {
                        groupNames.Add(groupName);
                    }
                }
            }

            if (this.CurrentTabSetting.IsExternal() == false)
            {
                var newGroupNames = new List<string>();

                foreach (var name in groupNames)
                {
                    if (!this.layerGroups.Contains(name))
                    {
                        newGroupNames.Add(name);
                    }
                }

                newGroupNames.Sort();

                for (int i = 0; i < newGroupNames.Count; i++)
                {
                    this.layerGroups.Add(newGroupNames[i], true);
                }
            }
        }

        /// <summary>
        /// Scrolls so the first visible selected row is on screen; nothing moves if that row is
        /// already displayed.
        /// </summary>
        void ScrollToFirstSelectedRow()
        {
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    if (row.Selected && row.Visible)
                    {
                        if (row.Displayed == false)
                        {
                            this.dataGridView.FirstDisplayedScrollingRowIndex = row.Index;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether a row should be drawn and clicked as enabled. Layer rows reach this as
        /// null and count as enabled. A folder needs a sub-folder or a layer that passes the text
        /// filter, the tab's category and division, and, in reference folders, has entities.
        /// </summary>
        bool HaveFolderChild(FolderItem folderItem)
        {
            if (folderItem == null)
            {
                return true;
            }

            if (folderItem.Folders.Count >= 1)
            {
                return true;
            }

            foreach (LayerItem layerItem in folderItem.Layers)
            {
                if (this.textFilter != null)
                {
                    if (!this.textFilter.IsMatch(layerItem.Name))
                    {
                        continue;
                    }
                }

                if (layerItem.EntityCount == 0 && folderItem.ExternalID != 0)
                {
                    continue;
                }

                ValleLia.Drawing.Layer.LayerCategory category = layerItem.Category;

                if (this.CurrentTabSetting.ContainsCategory(category))
                {
                    string division = layerItem.Division;

                    if (this.CurrentTabSetting.ContainsDivision(division))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reapplies the text filter to layer rows only, leaving folder rows as they are, and then
        /// restores selection and current cell the same way UpdateDataGridHide does.
        /// </summary>
        void UpdateRowsByFilter()
        {
            DataGridViewRow[] rows = new DataGridViewRow[this.dataGridView.RowCount];

            this.dataGridView.Rows.CopyTo(rows, 0);

            var selectionRows = new List<DataGridViewRow>(this.dataGridView.SelectedRows.OfType<DataGridViewRow>());

            var currentCell = this.dataGridView.CurrentCell;

            for (int i = 0; i < rows.Length; i++)
            {
                var row = rows[i];
                var item = row.Tag as LayerItem;

                if (item != null)
                {
                    if (this.textFilter != null)
                    {
                        if (this.textFilter.IsMatch(item.Name))
                        {
                            row.Visible = item.Hide ? false : true;
                        }
                        else
                        {
                            row.Visible = false;
                        }
                    }
                    else
                    {
                        int visible = item.Hide ? 0 : 1;

                        row.Visible = (visible != 0);
                    }
                }
            }

            this.dataGridView.Rows.Clear();
            this.dataGridView.Rows.AddRange(rows);
            this.dataGridView.ClearSelection();

            if (currentCell != null
                 && currentCell.Visible
                 && selectionRows.Contains(currentCell.OwningRow))
            {
                this.dataGridView.CurrentCell = currentCell;
            }
            else
            {
                // When the old current cell is lost, focus goes to the first visible cell of the
                // first selected row that is still visible.
                foreach (DataGridViewRow selectionRow in selectionRows)
                {
                    if (selectionRow.Visible)
                    {
                        DataGridViewCell firstVisibleCell = null;

                        foreach (DataGridViewCell cell in selectionRow.Cells)
                        {
                            if (cell.Visible)
                            {
                                firstVisibleCell = cell;
                                break;
                            }
                        }

                        if (firstVisibleCell != null)
                        {
                            this.dataGridView.CurrentCell = firstVisibleCell;
                            break;
                        }
                    }
                }
            }

            foreach (var row in selectionRows)
            {
                if (row.Visible)
                {
                    row.Selected = true;
                }
            }
        }

        /// <summary>
        /// Disables the clear button, empties the box and drops the filter; callers refresh rows
        /// afterwards.
        /// </summary>
        void CancelFilter()
        {
            this.flatButtonClearFilter.Enabled = false;
            this.textBoxFilter.Text = "";
            this.textFilter = null;
        }
        #endregion

        #region Windows フォーム デザイナで生成されたコード
        #region コンポーネント デザイナ変数
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingLayersSettingDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabPageGroup = new System.Windows.Forms.TabPage();
            this.radioButtonExternal = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonGroup = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonFacility = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonArchitecture = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonGeneral = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonAir = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonSanitary = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonElectric = new ValleLia.Forms.Controls.FlatRadioButton();
            this.buttonMinus = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPlus = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDispAllOff = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDispAll = new ValleLia.Forms.Controls.FlatButton();
            this.viewportLabel = new System.Windows.Forms.Label();
            this.panelAllDisplay = new System.Windows.Forms.Panel();
            this.panelAllCut = new System.Windows.Forms.Panel();
            this.flatButtonCutAll = new ValleLia.Forms.Controls.FlatButton();
            this.infiPointsCheckBox = new System.Windows.Forms.CheckBox();
            this.flatButtonCutAllOff = new ValleLia.Forms.Controls.FlatButton();
            this.externalReferenceComboBox = new ValleLia.Forms.Controls.ExternalReferenceComboBox();
            this.panelFilter = new System.Windows.Forms.Panel();
            this.textBoxFilter = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonClearFilter = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonFilter = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.dataGridViewContextMenuStrip.SuspendLayout();
            this.panelAllDisplay.SuspendLayout();
            this.panelAllCut.SuspendLayout();
            this.panelFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column1});
            this.dataGridView.ContextMenuStrip = this.dataGridViewContextMenuStrip;
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.EnabledCellDrag = true;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] {
        0,
        1,
        2};
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseClick);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column4
            // 
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.FillWeight = 11.66353F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewContextMenuStrip
            // 
            resources.ApplyResources(this.dataGridViewContextMenuStrip, "dataGridViewContextMenuStrip");
            this.dataGridViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllMenuItem});
            this.dataGridViewContextMenuStrip.Name = "contextMenuStrip";
            // 
            // selectAllMenuItem
            // 
            resources.ApplyResources(this.selectAllMenuItem, "selectAllMenuItem");
            this.selectAllMenuItem.Name = "selectAllMenuItem";
            this.selectAllMenuItem.Click += new System.EventHandler(this.selectAllMenuItem_Click);
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            // 
            // tabPageGroup
            // 
            resources.ApplyResources(this.tabPageGroup, "tabPageGroup");
            this.tabPageGroup.Name = "tabPageGroup";
            // 
            // radioButtonExternal
            // 
            resources.ApplyResources(this.radioButtonExternal, "radioButtonExternal");
            this.radioButtonExternal.Name = "radioButtonExternal";
            this.radioButtonExternal.TabStop = true;
            this.radioButtonExternal.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonGroup
            // 
            resources.ApplyResources(this.radioButtonGroup, "radioButtonGroup");
            this.radioButtonGroup.ButtonImageKey = "Group";
            this.radioButtonGroup.Checked = true;
            this.radioButtonGroup.ImageOffset = 6;
            this.radioButtonGroup.Name = "radioButtonGroup";
            this.radioButtonGroup.ShowImage = true;
            this.radioButtonGroup.TabStop = true;
            this.radioButtonGroup.TextAlignmentedLeft = true;
            this.radioButtonGroup.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonFacility
            // 
            resources.ApplyResources(this.radioButtonFacility, "radioButtonFacility");
            this.radioButtonFacility.Name = "radioButtonFacility";
            this.radioButtonFacility.TabStop = true;
            this.radioButtonFacility.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonArchitecture
            // 
            resources.ApplyResources(this.radioButtonArchitecture, "radioButtonArchitecture");
            this.radioButtonArchitecture.Name = "radioButtonArchitecture";
            this.radioButtonArchitecture.TabStop = true;
            this.radioButtonArchitecture.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonGeneral
            // 
            resources.ApplyResources(this.radioButtonGeneral, "radioButtonGeneral");
            this.radioButtonGeneral.Name = "radioButtonGeneral";
            this.radioButtonGeneral.TabStop = true;
            this.radioButtonGeneral.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonAir
            // 
            resources.ApplyResources(this.radioButtonAir, "radioButtonAir");
            this.radioButtonAir.Name = "radioButtonAir";
            this.radioButtonAir.TabStop = true;
            this.radioButtonAir.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonSanitary
            // 
            resources.ApplyResources(this.radioButtonSanitary, "radioButtonSanitary");
            this.radioButtonSanitary.Name = "radioButtonSanitary";
            this.radioButtonSanitary.TabStop = true;
            this.radioButtonSanitary.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonElectric
            // 
            resources.ApplyResources(this.radioButtonElectric, "radioButtonElectric");
            this.radioButtonElectric.Name = "radioButtonElectric";
            this.radioButtonElectric.TabStop = true;
            this.radioButtonElectric.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // buttonMinus
            // 
            resources.ApplyResources(this.buttonMinus, "buttonMinus");
            this.buttonMinus.ButtonImageKey = "FolderMinus";
            this.buttonMinus.FlatStyle = false;
            this.buttonMinus.Name = "buttonMinus";
            this.buttonMinus.ShowImage = true;
            this.buttonMinus.ShowText = false;
            this.buttonMinus.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonMinus.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonMinus.ButtonClick += new System.EventHandler(this.buttonMinus_Click);
            // 
            // buttonPlus
            // 
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.ButtonImageKey = "FolderPlus";
            this.buttonPlus.FlatStyle = false;
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.ShowImage = true;
            this.buttonPlus.ShowText = false;
            this.buttonPlus.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPlus.ButtonClick += new System.EventHandler(this.buttonPlus_Click);
            // 
            // flatButtonDispAllOff
            // 
            resources.ApplyResources(this.flatButtonDispAllOff, "flatButtonDispAllOff");
            this.flatButtonDispAllOff.ButtonImageKey = "DisplayOff";
            this.flatButtonDispAllOff.FlatStyle = false;
            this.flatButtonDispAllOff.Name = "flatButtonDispAllOff";
            this.flatButtonDispAllOff.ShowImage = true;
            this.flatButtonDispAllOff.ButtonClick += new System.EventHandler(this.flatButtonDispAllOff_Click);
            // 
            // flatButtonDispAll
            // 
            resources.ApplyResources(this.flatButtonDispAll, "flatButtonDispAll");
            this.flatButtonDispAll.ButtonImageKey = "DisplayOn";
            this.flatButtonDispAll.FlatStyle = false;
            this.flatButtonDispAll.Name = "flatButtonDispAll";
            this.flatButtonDispAll.ShowImage = true;
            this.flatButtonDispAll.ButtonClick += new System.EventHandler(this.flatButtonDispAll_Click);
            // 
            // viewportLabel
            // 
            resources.ApplyResources(this.viewportLabel, "viewportLabel");
            this.viewportLabel.Name = "viewportLabel";
            // 
            // panelAllDisplay
            // 
            resources.ApplyResources(this.panelAllDisplay, "panelAllDisplay");
            this.panelAllDisplay.Controls.Add(this.flatButtonDispAll);
            this.panelAllDisplay.Controls.Add(this.flatButtonDispAllOff);
            this.panelAllDisplay.Name = "panelAllDisplay";
            // 
            // panelAllCut
            // 
            resources.ApplyResources(this.panelAllCut, "panelAllCut");
            this.panelAllCut.Controls.Add(this.flatButtonCutAll);
            this.panelAllCut.Controls.Add(this.infiPointsCheckBox);
            this.panelAllCut.Controls.Add(this.flatButtonCutAllOff);
            this.panelAllCut.Name = "panelAllCut";
            // 
            // flatButtonCutAll
            // 
            resources.ApplyResources(this.flatButtonCutAll, "flatButtonCutAll");
            this.flatButtonCutAll.ButtonImageKey = "CGCutOn";
            this.flatButtonCutAll.FlatStyle = false;
            this.flatButtonCutAll.Name = "flatButtonCutAll";
            this.flatButtonCutAll.ShowImage = true;
            this.flatButtonCutAll.ButtonClick += new System.EventHandler(this.flatButtonCutAll_Click);
            // 
            // infiPointsCheckBox
            // 
            resources.ApplyResources(this.infiPointsCheckBox, "infiPointsCheckBox");
            this.infiPointsCheckBox.Name = "infiPointsCheckBox";
            this.infiPointsCheckBox.UseVisualStyleBackColor = true;
            // 
            // flatButtonCutAllOff
            // 
            resources.ApplyResources(this.flatButtonCutAllOff, "flatButtonCutAllOff");
            this.flatButtonCutAllOff.ButtonImageKey = "CGCutOff";
            this.flatButtonCutAllOff.FlatStyle = false;
            this.flatButtonCutAllOff.Name = "flatButtonCutAllOff";
            this.flatButtonCutAllOff.ShowImage = true;
            this.flatButtonCutAllOff.ButtonClick += new System.EventHandler(this.flatButtonCutAllOff_Click);
            // 
            // externalReferenceComboBox
            // 
            resources.ApplyResources(this.externalReferenceComboBox, "externalReferenceComboBox");
            this.externalReferenceComboBox.Name = "externalReferenceComboBox";
            this.externalReferenceComboBox.SelectedAllExternal = false;
            this.externalReferenceComboBox.ShowAllExternal = true;
            this.externalReferenceComboBox.ShowToolTipWhenOverflow = true;
            this.externalReferenceComboBox.SelectedChanged += new System.EventHandler(this.externalReferenceComboBox_SelectedChanged);
            // 
            // panelFilter
            // 
            resources.ApplyResources(this.panelFilter, "panelFilter");
            this.panelFilter.Controls.Add(this.textBoxFilter);
            this.panelFilter.Controls.Add(this.flatButtonClearFilter);
            this.panelFilter.Controls.Add(this.flatButtonFilter);
            this.panelFilter.Name = "panelFilter";
            // 
            // textBoxFilter
            // 
            resources.ApplyResources(this.textBoxFilter, "textBoxFilter");
            this.textBoxFilter.DropDownMaximumHeight = 440;
            this.textBoxFilter.Name = "textBoxFilter";
            this.textBoxFilter.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.textBoxFilter.DropDownSelected += new System.EventHandler(this.TextBoxFilter_DropDownSelected);
            this.textBoxFilter.DropDown += new System.EventHandler(this.TextBoxFilter_DropDown);
            // 
            // flatButtonClearFilter
            // 
            resources.ApplyResources(this.flatButtonClearFilter, "flatButtonClearFilter");
            this.flatButtonClearFilter.FlatStyle = false;
            this.flatButtonClearFilter.Name = "flatButtonClearFilter";
            this.flatButtonClearFilter.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonClearFilter.ButtonClick += new System.EventHandler(this.FlatButtonClearFilter_ButtonClick);
            // 
            // flatButtonFilter
            // 
            resources.ApplyResources(this.flatButtonFilter, "flatButtonFilter");
            this.flatButtonFilter.FlatStyle = false;
            this.flatButtonFilter.Name = "flatButtonFilter";
            this.flatButtonFilter.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonFilter.ButtonClick += new System.EventHandler(this.FlatButtonFilter_ButtonClick);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.panelFilter);
            this.Controls.Add(this.externalReferenceComboBox);
            this.Controls.Add(this.panelAllCut);
            this.Controls.Add(this.panelAllDisplay);
            this.Controls.Add(this.viewportLabel);
            this.Controls.Add(this.buttonMinus);
            this.Controls.Add(this.buttonPlus);
            this.Controls.Add(this.radioButtonElectric);
            this.Controls.Add(this.radioButtonSanitary);
            this.Controls.Add(this.radioButtonAir);
            this.Controls.Add(this.radioButtonGeneral);
            this.Controls.Add(this.radioButtonExternal);
            this.Controls.Add(this.radioButtonGroup);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.radioButtonFacility);
            this.Controls.Add(this.radioButtonArchitecture);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShadingLayersSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.dataGridViewContextMenuStrip.ResumeLayout(false);
            this.panelAllDisplay.ResumeLayout(false);
            this.panelAllCut.ResumeLayout(false);
            this.panelFilter.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// Paints the display column: a centered on, off or mixed icon from GetDisplay, drawn
        /// greyed when the row has no content. Rows without a parent and rows without an item stay
        /// blank.
        /// </summary>
        void DrawDisplayCell(Item item, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            System.Drawing.Image img;

            // [外部統合]
            System.Drawing.Color backgroundColor = this.dataGridView.BackgroundColor;
            System.Drawing.Rectangle r = e.CellBounds;
            ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, r, backgroundColor);

            if (item != null && item.Parent != null)
            {
                var opacities = GetShadingOpacities(item);
                short display = GetDisplay(opacities, item);

                if (display == 1)
                {
                    img = ValleLia.Application.Images.GetSmallIcon("DisplayOn_Question");
                }
                else if (display == 2)
                {
                    img = ValleLia.Application.Images.GetSmallIcon("DisplayOn");
                }
                else
                {
                    img = ValleLia.Application.Images.GetSmallIcon("DisplayOff");
                }

                bool enabled = true;

                // On the "一覧" tab only reference folders without entities are greyed; on other
                // tabs HaveFolderChild decides.
                if (CurrentTabSetting.AllExternal == true)
                {
                    var folder = item as FolderItem;

                    if (folder != null)
                    {
                        if (folder.EntityCount == 0)
                        {
                            enabled = false;
                        }
                    }
                }
                else
                {
                    enabled = HaveFolderChild(item as FolderItem);
                }

                if (img != null)
                {
                    int x = (e.CellBounds.Width - img.Width) / 2 + e.CellBounds.X;
                    int y = (e.CellBounds.Height - img.Height) / 2 + e.CellBounds.Y;

                    if (enabled)
                    {
                        e.Graphics.DrawImage(img, x, y, img.Width, img.Height);
                    }
                    else
                    {
                        var bkgColor = dataGridView.BackgroundColor;
                        ControlPaint.DrawImageDisabled(e.Graphics, img, x, y, bkgColor);
                    }
                }
            }
        }

        /// <summary>
        /// Paints a folder's name cell: indentation by named ancestors, a plus or minus box when it
        /// has children, a file or group icon, then the name.
        /// </summary>
        void DrawNameCell(FolderItem folderItem, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            if (folderItem != null)
            {
                // Row step, box size and box offset are fixed pixel sizes scaled through
                // DpiHelper.ToDevice.
                int wh = ValleLia.Application.DpiHelper.ToDevice(20), ww = ValleLia.Application.DpiHelper.ToDevice(11), wx = ValleLia.Application.DpiHelper.ToDevice(15);
                int xx = e.CellBounds.X;
                int nLevel = 0;
                var p = folderItem.Parent;

                if (p != null)
                {
                    do
                    {
                        if (string.IsNullOrEmpty(p.Name) == false)
                        {
                            nLevel++;
                        }

                        p = p.Parent;
                    }
                    while (p != null);
                }

                // Named ancestors set the indent; a folder directly under the root has one, giving
                // no indent, and one under a group folder is shifted by one step.
                xx += (nLevel - 1) * wh;

                bool hasChild = folderItem.Folders.Count >= 1;

                // A folder with no sub-folders shows a box only if one of its layers passes the
                // text filter; on the "一覧" tab the layers are not checked.
                if (hasChild == false && this.CurrentTabSetting.AllExternal == false)
                {
                    for (int i = 0; i < folderItem.Layers.Count; i++)
                    {
                        if (this.textFilter == null || this.textFilter.IsMatch(folderItem.Layers[i].Name))
                        {
                            hasChild = true;

                            break;
                        }
                    }
                }

                if (hasChild)
                {
                    xx += wh;

                    // For a folder under the root the box starts at X + 20 - 15 = X + 5 in
                    // unscaled units, inside the range CellMouseClick treats as a toggle click.
                    int ax = xx - wx, ay = e.CellBounds.Y + (e.CellBounds.Height - ww) / 2;

                    if (ax < e.CellBounds.Right)
                    {
                        if (!folderItem.Expand)
                        {
                            ValleLia.Forms.ControlPaint.DrawPlusBoxIcon(e.Graphics, foreColor, backColor
                                                                , ax, ay, ww);
                        }
                        else
                        {
                            ValleLia.Forms.ControlPaint.DrawMinusBoxIcon(e.Graphics, foreColor, backColor
                                                                , ax, ay, ww);
                        }
                    }
                }

                System.Drawing.Image img = null;

                // On the "一覧" tab reference folders get the file icon for their name and group
                // folders an open or closed group icon; tabs grouped by filename use file icons,
                // and the rest use group icons.
                if (this.CurrentTabSetting.AllExternal)
                {
                    if (folderItem.ExternalID != 0)
                    {
                        img = ValleLia.Application.Images.GetFileIcon(folderItem.Name);
                    }
                    else
                    {
                        if (folderItem.Expand)
                        {
                            img = ValleLia.Application.SmallImages["GroupOpen"];
                        }
                        else
                        {
                            img = ValleLia.Application.SmallImages["Group"];
                        }
                    }
                }
                else if (this.CurrentTabSetting.IsGroup() == false && this.CurrentTabSetting.IsExternal() == false)
                {
                    img = ValleLia.Application.Images.GetFileIcon(folderItem.Name);
                }
                else
                {
                    if (folderItem.Expand)
                    {
                        img = ValleLia.Application.SmallImages["GroupOpen"];
                    }
                    else
                    {
                        img = ValleLia.Application.SmallImages["Group"];
                    }
                }

                if (img != null)
                {
                    int ax = (wh - img.Width) / 2;
                    int ay = e.CellBounds.Y + (e.CellBounds.Height - img.Height) / 2;

                    if (ax + xx < e.CellBounds.Right)
                    {
                        e.Graphics.DrawImage(img, ax + xx, ay, img.Width, img.Height);
                    }
                }

                xx += wh;

                var r = new System.Drawing.Rectangle();

                r.X = xx;
                r.Y = e.CellBounds.Y;
                r.Width = e.CellBounds.Width - xx + e.CellBounds.X;
                r.Height = e.CellBounds.Height;

                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, folderItem.FolderName
                                                    , e.CellStyle.Font
                                                    , r, foreColor, backColor);
            }
        }

        /// <summary>
        /// Paints a layer's name cell indented like its folder, with a color swatch and the part of
        /// the name after the last backslash.
        /// </summary>
        void DrawNameCell(LayerItem layerItem, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            if (layerItem != null)
            {
                int wh = ValleLia.Application.DpiHelper.ToDevice(20);
                int nLevel = 0;
                var folder = layerItem.Parent;
                int xx = e.CellBounds.X;

                if (folder != null)
                {
                    do
                    {
                        if (string.IsNullOrEmpty(folder.Name) == false)
                        {
                            nLevel++;
                        }

                        folder = folder.Parent;
                    }
                    while (folder != null);
                }

                xx += (nLevel - 1) * wh;

                var r = new System.Drawing.Rectangle();

                r.X = xx;
                r.Y = e.CellBounds.Y;
                r.Width = e.CellBounds.Width - xx + e.CellBounds.X;
                r.Height = e.CellBounds.Height;

                uint cgColor = layerItem.CGColor;
                string s = layerItem.Name.Substring(layerItem.Name.LastIndexOf("\\") + 1);

                // Layers without a shading color use the shading color at their pen index, or
                // entry 1 when the index is not valid.
                if (cgColor == 0)
                {
                    short penColor = layerItem.PenColor;

                    if (ValleLia.Application.ColorSettings.ShadingColors.IsEnableIndex(penColor) == false)
                    {
                        penColor = 1;
                    }

                    cgColor = (uint)(ValleLia.Application.ColorSettings.ShadingColors[penColor].Color.ToArgb());
                }

                ValleLia.Forms.ControlPaint.DrawCGColorItem(e.Graphics, cgColor, s
                                                    , e.CellStyle.Font
                                                    , r, foreColor, backColor);
            }
        }

        /// <summary>
        /// Clears the cell with the row's background color, then hands off to the layer or folder
        /// painter.
        /// </summary>
        void DrawNameCell(Item item, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            // [外部統合]
            System.Drawing.Rectangle r = e.CellBounds;
            ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, r, backColor);

            if (item == null)
            {
                return;
            }

            LayerItem layerItem = item as LayerItem;

            if (layerItem != null)
            {
                DrawNameCell(layerItem, e, foreColor, backColor);
                return;
            }

            FolderItem folderItem = item as FolderItem;

            if (folderItem != null)
            {
                DrawNameCell(folderItem, e, foreColor, backColor);
                return;
            }
        }

        /// <summary>
        /// Paints the opacity column as a pie filled from the top clockwise in proportion to the
        /// opacity, or as a question icon when GetOpacity reports -1.
        /// </summary>
        void DrawOpacityCell(Item item, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            // [外部統合]
            System.Drawing.Color backgroundColor = this.dataGridView.BackgroundColor;
            System.Drawing.Rectangle r = e.CellBounds;
            ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, r, backgroundColor);

            if (item != null && item.Parent != null)
            {
                var opacities = GetShadingOpacities(item);
                short opacity = GetOpacity(opacities, item);
                bool enabled = true;

                if (CurrentTabSetting.AllExternal == true)
                {
                    var folder = item as FolderItem;

                    if (folder != null)
                    {
                        if (folder.EntityCount == 0)
                        {
                            enabled = false;
                        }
                    }
                }
                else
                {
                    enabled = HaveFolderChild(item as FolderItem);
                }

                System.Drawing.Rectangle imgr = new System.Drawing.Rectangle();

                imgr.Width = ValleLia.Application.DpiHelper.ToDevice(13);
                imgr.Height = ValleLia.Application.DpiHelper.ToDevice(13);
                imgr.X = (e.CellBounds.Width - imgr.Width) / 2 + e.CellBounds.X;
                imgr.Y = (e.CellBounds.Height - imgr.Height) / 2 + e.CellBounds.Y;

                if (opacity != -1)
                {
                    System.Drawing.Brush brush;

                    if (enabled)
                    {
                        brush = new System.Drawing.SolidBrush(System.Drawing.Color.Green);
                    }
                    else
                    {
                        brush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.ControlDark);
                    }

                    // A 75 percent opacity sweeps 0.75 * 360 = 270 degrees from -90, the top of
                    // the circle.
                    e.Graphics.FillPie(brush, imgr, -90, (float)(opacity / 100.0 * 360.0));
                    brush.Dispose();

                    System.Drawing.Pen pen;

                    if (enabled)
                    {
                        pen = new System.Drawing.Pen(this.dataGridView.ForeColor);
                    }
                    else
                    {
                        pen = new System.Drawing.Pen(System.Drawing.SystemColors.GrayText);
                    }

                    e.Graphics.DrawEllipse(pen, imgr);
                    pen.Dispose();
                }
                else
                {
                    System.Drawing.Image img = ValleLia.Application.Images.GetSmallIcon("Opacity_Question");

                    if (img == null)
                    {
                        return;
                    }

                    int x = (e.CellBounds.Width - img.Width) / 2 + e.CellBounds.X;
                    int y = (e.CellBounds.Height - img.Height) / 2 + e.CellBounds.Y;

                    if (enabled)
                    {
                        e.Graphics.DrawImage(img, x, y, img.Width, img.Height);
                    }
                    else
                    {
                        var bkgColor = dataGridView.BackgroundColor;

                        ControlPaint.DrawImageDisabled(e.Graphics, img, x, y, bkgColor);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the cut column: pairs in the cut mask show "CGCutOff", layers outside it
        /// "CGCutOn", and mixed folders the question variant.
        /// </summary>
        void DrawCutCell(Item item, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            System.Drawing.Image img;
            System.Drawing.Color bc = this.dataGridView.BackgroundColor;
            System.Drawing.Rectangle r = e.CellBounds;
            ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, r, bc);

            if (item != null && item.Parent != null)
            {
                short cut = GetShadingCut(item);

                if (cut == 1)
                {
                    img = ValleLia.Application.Images.GetSmallIcon("CGCutOn_Question");
                }
                else if (cut == 2)
                {
                    img = ValleLia.Application.Images.GetSmallIcon("CGCutOff");
                }
                else
                {
                    img = ValleLia.Application.Images.GetSmallIcon("CGCutOn");
                }

                bool enabled;

                // On the "一覧" tab every cut cell is drawn enabled, even folders without entities.
                if (this.CurrentTabSetting.AllExternal == true)
                {
                    enabled = true;
                }
                else
                {
                    enabled = HaveFolderChild(item as FolderItem);
                }

                if (img != null)
                {
                    int x = (e.CellBounds.Width - img.Width) / 2 + e.CellBounds.X;
                    int y = (e.CellBounds.Height - img.Height) / 2 + e.CellBounds.Y;

                    if (enabled)
                    {
                        e.Graphics.DrawImage(img, x, y, img.Width, img.Height);
                    }
                    else
                    {
                        var bkgColor = dataGridView.BackgroundColor;

                        ControlPaint.DrawImageDisabled(e.Graphics, img, x, y, bkgColor);
                    }
                }
            }
        }

        /// <summary>
        /// Owner-draws every cell and marks it handled. Row background shows the selection or
        /// folder depth: on tabs grouped by filename second-level folders are AliceBlue and deeper
        /// ones Honeydew, on group and external tabs the reverse, and on "一覧" all folders are
        /// AliceBlue.
        /// </summary>
        void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            var item = this.dataGridView.Rows[e.RowIndex].Tag as Item;
            System.Drawing.Color foreColor, backColor;

            if ((e.State & DataGridViewElementStates.Selected) != 0)
            {
                foreColor = e.CellStyle.SelectionForeColor;
                backColor = e.CellStyle.SelectionBackColor;
            }
            else
            {
                foreColor = e.CellStyle.ForeColor;

                if (item != null && item.IsFolder == true)
                {
                    if (this.CurrentTabSetting.AllExternal == true)
                    {
                        backColor = System.Drawing.Color.AliceBlue;
                    }
                    else if (this.CurrentTabSetting.IsGroup() == false && this.CurrentTabSetting.IsExternal() == false)
                    {
                        if (item.Level == 2)
                        {
                            backColor = System.Drawing.Color.AliceBlue;
                        }
                        else
                        {
                            backColor = System.Drawing.Color.Honeydew;
                        }
                    }
                    else if (item.Level == 2)
                    {
                        backColor = System.Drawing.Color.Honeydew;
                    }
                    else
                    {
                        backColor = System.Drawing.Color.AliceBlue;
                    }
                }
                else
                {
                    backColor = e.CellStyle.BackColor;
                }
            }

            switch (e.ColumnIndex)
            {
                // [外部統合]
                case DisplayColumnIndex:
                    DrawDisplayCell(item, e, foreColor, backColor);
                    break;
                case OpacityColumnIndex:
                    DrawOpacityCell(item, e, foreColor, backColor);
                    break;
                case CutColumnIndex:
                    DrawCutCell(item, e, foreColor, backColor);
                    break;
                case NameColumnIndex:
                    DrawNameCell(item, e, foreColor, backColor);
                    break;

                default:
                    // Columns without a custom painter fall back to default painting.
                    e.Handled = false;
                    return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// A left click on a folder's name cell toggles expansion when it lands in the box area
        /// painted by DrawNameCell.
        /// </summary>
        void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < this.dataGridView.RowCount)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    if (e.ColumnIndex == NameColumnIndex)
                    {
                        if (this.dataGridView.Rows[e.RowIndex].Tag is FolderItem folder)
                        {
                            int w, wh;

                            wh = ValleLia.Application.DpiHelper.ToDevice(20);
                            // For a level-2 folder, w is 20 scaled units, so clicks between 0 and
                            // 20 toggle it; a level-3 folder uses 20 to 40.
                            w = (folder.Level - 1) * wh;

                            if (e.X >= w - wh && e.X <= w)
                            {
                                int expand = folder.Expand ? 0 : 1;

                                folder.Expand = (expand != 0);
                                this.dataGridView.InvalidateRow(e.RowIndex);

                                if (folder.Expand)
                                {
                                    Expand(folder);
                                }
                                else
                                {
                                    Collapse(folder);
                                }
                            }
                        }
                    }
                }
            }
        }

        // [外部統合]
        void checkBoxGroupName_CheckedChanged(object sender, EventArgs e)
        {
            // Refreshes row visibility; the handler is not attached in the designer code shown
            // here.
            UpdateDataGridHide();
        }

        /// <summary>
        /// Handles clicks in the display, opacity and cut columns. The clicked row gets the new
        /// state, and when that row is selected every other selected row receives the same value.
        /// </summary>
        void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            Item item = this.dataGridView.Rows[e.RowIndex].Tag as Item;

            if (item == null)
            {
                return;
            }

            FolderItem folderItem = item as FolderItem;

            if (folderItem != null)
            {
                // Greyed folders ignore clicks, except group folders on the "一覧" tab, which pass
                // through to their reference folders.
                if ((this.CurrentTabSetting.AllExternal == true
                     && folderItem.ExternalID == 0) == false
                     && HaveFolderChild(folderItem) == false)
                {
                    return;
                }
            }

            switch (e.ColumnIndex)
            {
                // [外部統合]
                case DisplayColumnIndex:
                    {
                        var opacities = GetShadingOpacities(item);
                        short opacity = GetOpacity(opacities, item);

                        // The display toggle turns any positive opacity off and everything else,
                        // mixed folders included, to 100.
                        if (opacity > 0)
                        {
                            opacity = 0;
                        }
                        else
                        {
                            opacity = 100;
                        }

                        SetOpacity(opacities, item, opacity);

                        if (this.dataGridView.Rows[e.RowIndex].Selected)
                        {
                            foreach (DataGridViewRow selectionRow in this.dataGridView.SelectedRows)
                            {
                                int index = selectionRow.Index;

                                if (index != e.RowIndex)
                                {
                                    Item selectionItem = this.dataGridView.Rows[index].Tag as Item;

                                    if (selectionItem != null)
                                    {
                                        opacities = GetShadingOpacities(selectionItem);

                                        short selectionOpacity = GetOpacity(opacities, selectionItem);

                                        if (selectionOpacity != opacity)
                                        {
                                            SetOpacity(opacities, selectionItem, opacity);
                                        }
                                    }
                                }
                            }
                        }

                        this.dataGridView.InvalidateColumn(DisplayColumnIndex);
                        this.dataGridView.InvalidateColumn(OpacityColumnIndex);
                    }
                    break;

                case OpacityColumnIndex:
                    {
                        var opacities = GetShadingOpacities(item);
                        short opacity = GetOpacity(opacities, item);

                        // Each click steps the opacity down one quarter: 100, 75, 50, 25, then
                        // back to 100. Values between steps round down first, so 60 becomes 25,
                        // and 0 or a mixed -1 becomes 100.
                        if (opacity <= 25)
                        {
                            opacity = 100;
                        }
                        else
                        {
                            opacity = (short)((opacity / 25 * 25) - 25);
                            opacity = System.Math.Max(opacity, (short)25);
                        }

                        SetOpacity(opacities, item, opacity);

                        if (this.dataGridView.Rows[e.RowIndex].Selected)
                        {
                            foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                            {
                                int index = row.Index;

                                if (index != e.RowIndex)
                                {
                                    Item rowItem = this.dataGridView.Rows[index].Tag as Item;

                                    if (rowItem != null)
                                    {
                                        var rowOpacities = GetShadingOpacities(rowItem);
                                        short rowOpacity = GetOpacity(rowOpacities, rowItem);

                                        if (rowOpacity != opacity)
                                        {
                                            SetOpacity(rowOpacities, rowItem, opacity);
                                        }
                                    }
                                }
                            }
                        }

                        this.dataGridView.InvalidateColumn(DisplayColumnIndex);
                        this.dataGridView.InvalidateColumn(OpacityColumnIndex);
                    }
                    break;

                case CutColumnIndex:
                    {
                        short cut = GetShadingCut(item);

                        // A row showing 2 or mixed has its pairs removed from the mask and ends at
                        // 0; a row at 0 has them added and ends at 2.
                        SetShadingCut(item, (cut != 0));

                        if (this.dataGridView.Rows[e.RowIndex].Selected)
                        {
                            foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                            {
                                int index = row.Index;

                                if (index != e.RowIndex)
                                {
                                    Item rowItem = this.dataGridView.Rows[index].Tag as Item;

                                    if (rowItem != null)
                                    {
                                        short rowCut = GetShadingCut(rowItem);

                                        // Other selected rows are changed only when they do not
                                        // already show the clicked row's new state.
                                        if (rowCut != (cut != 0 ? 0 : 2))
                                        {
                                            byte tmpCuts;

                                            if (cut == 0)
                                            {
                                                tmpCuts = 0;
                                            }
                                            else
                                            {
                                                tmpCuts = 1;
                                            }

                                            SetShadingCut(rowItem, (tmpCuts != 0));
                                        }
                                    }
                                }
                            }
                        }

                        this.dataGridView.InvalidateColumn(CutColumnIndex);
                    }
                    break;
            }
        }

        // [外部統合]
        void selectAllMenuItem_Click(object sender, EventArgs e)
        {
            // While a filter is active only visible layer rows are selected, so folders and
            // filtered-out layers are not included.
            if (this.textFilter != null)
            {
                this.dataGridView.ClearSelection();

                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    if (!row.Visible)
                        continue;

                    Item item = row.Tag as Item;

                    if (item == null)
                        continue;

                    if (!item.IsLayer)
                        continue;

                    row.Selected = true;
                }
            }
            else
            {
                this.dataGridView.SelectAll();
            }
        }

        void radioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            ValleLia.Forms.Controls.FlatRadioButton radioButton = sender as ValleLia.Forms.Controls.FlatRadioButton;

            // Unchecking the previous button also raises CheckedChanged; ignoring it makes a tab
            // switch rebuild the grid once.
            if (radioButton != null && radioButton.Checked == false)
            {
                return;
            }

            UpdateTab();
        }

        /// <summary>
        /// Expands every folder that has a row; rows of folders that were hidden become visible
        /// after the refresh.
        /// </summary>
        void buttonPlus_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                FolderItem folderItem = row.Tag as FolderItem;

                if (folderItem == null)
                {
                    continue;
                }

                folderItem.Expand = true;
            }

            UpdateDataGridHide();
        }

        void buttonMinus_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                FolderItem folderItem = row.Tag as FolderItem;

                // Collapses every folder row; the root, which has no parent, is excluded.
                if (folderItem != null && folderItem.Parent != null)
                {
                    folderItem.Expand = false;
                }
            }

            UpdateDataGridHide();
        }

        /// <summary>
        /// Turns every enabled layer fully on. On the "一覧" tab this covers the layers of each
        /// reference folder; elsewhere it covers all layer rows, including hidden ones inside
        /// collapsed folders.
        /// </summary>
        void flatButtonDispAll_Click(object sender, EventArgs e)
        {
            if (this.CurrentTabSetting.AllExternal == true)
            {
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    FolderItem folder = this.dataGridView.Rows[i].Tag as FolderItem;

                    if (folder != null && folder.ExternalID != 0)
                    {
                        for (int j = 0; j < folder.Layers.Count; j++)
                        {
                            if (folder.Layers[j] != null && folder.Layers[j].Enabled)
                            {
                                var opacities = GetShadingOpacities(folder.Layers[j]);

                                if (GetDisplay(opacities, folder.Layers[j]) != 2)
                                {
                                    SetOpacity(opacities, folder.Layers[j], 100);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    LayerItem layerItem = this.dataGridView.Rows[i].Tag as LayerItem;

                    if (layerItem != null && layerItem.Enabled)
                    {
                        var opacities = GetShadingOpacities(layerItem);

                        if (GetDisplay(opacities, layerItem) != 2)
                        {
                            SetOpacity(opacities, layerItem, 100);
                        }
                    }
                }
            }

            this.dataGridView.InvalidateColumn(DisplayColumnIndex);
            this.dataGridView.InvalidateColumn(OpacityColumnIndex);
        }

        /// <summary>
        /// Same walk as the all-on button but sets opacity 0.
        /// </summary>
        void flatButtonDispAllOff_Click(object sender, EventArgs e)
        {
            if (this.CurrentTabSetting.AllExternal == true)
            {
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    FolderItem folder = this.dataGridView.Rows[i].Tag as FolderItem;

                    if (folder != null && folder.ExternalID != 0)
                    {
                        for (int j = 0; j < folder.Layers.Count; j++)
                        {
                            if (folder.Layers[j] != null && folder.Layers[j].Enabled)
                            {
                                var opacities = GetShadingOpacities(folder.Layers[j]);

                                if (GetDisplay(opacities, folder.Layers[j]) != 0)
                                {
                                    SetOpacity(opacities, folder.Layers[j], 0);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    LayerItem layerItem = this.dataGridView.Rows[i].Tag as LayerItem;

                    if (layerItem != null && layerItem.Enabled)
                    {
                        var opacities = GetShadingOpacities(layerItem);

                        if (GetDisplay(opacities, layerItem) != 0)
                        {
                            SetOpacity(opacities, layerItem, 0);
                        }
                    }
                }
            }

            this.dataGridView.InvalidateColumn(DisplayColumnIndex);
            this.dataGridView.InvalidateColumn(OpacityColumnIndex);
        }

        /// <summary>
        /// Cuts every enabled layer. On the "一覧" tab, each reference folder with at least one
        /// enabled layer is cut as a whole, and repeated calls leave the same result.
        /// </summary>
        void flatButtonCutAll_Click(object sender, EventArgs e)
        {
            if (this.CurrentTabSetting.AllExternal == true)
            {
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    FolderItem folder = this.dataGridView.Rows[i].Tag as FolderItem;

                    if (folder != null && folder.ExternalID != 0)
                    {
                        for (int j = 0; j < folder.Layers.Count; j++)
                        {
                            if (folder.Layers[j] != null && folder.Layers[j].Enabled)
                            {
                                SetShadingCut(folder, true);
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    LayerItem layerItem = this.dataGridView.Rows[i].Tag as LayerItem;

                    if (layerItem != null && layerItem.Enabled)
                    {
                        SetShadingCut(layerItem, true);
                    }
                }
            }

            this.dataGridView.InvalidateColumn(CutColumnIndex);
        }

        /// <summary>
        /// Mirror of the cut-all handler that adds the pairs to the mask.
        /// </summary>
        void flatButtonCutAllOff_Click(object sender, EventArgs e)
        {
            if (this.CurrentTabSetting.AllExternal == true)
            {
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    FolderItem folder = this.dataGridView.Rows[i].Tag as FolderItem;

                    if (folder != null && folder.ExternalID != 0)
                    {
                        for (int j = 0; j < folder.Layers.Count; j++)
                        {
                            if (folder.Layers[j] != null && folder.Layers[j].Enabled)
                            {
                                SetShadingCut(folder, false);
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    LayerItem layerItem = this.dataGridView.Rows[i].Tag as LayerItem;

                    if (layerItem != null && layerItem.Enabled)
                    {
                        SetShadingCut(layerItem, false);
                    }
                }
            }

            this.dataGridView.InvalidateColumn(CutColumnIndex);
        }

        /// <summary>
        /// Selection changes made while the combo box is hidden, such as those during SetTreeData,
        /// do not rebuild the grid.
        /// </summary>
        void externalReferenceComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (this.externalReferenceComboBox.Visible == false)
            {
                return;
            }

            UpdateTab();
        }

        /// <summary>
        /// Applies the box text as the name filter and records it in the history; text that gives
        /// an empty filter clears the filter instead.
        /// </summary>
        void FlatButtonFilter_ButtonClick(object sender, EventArgs e)
        {
            var text = this.textBoxFilter.Text;
            var filter = new ValleLia.Tools.TextFilter(text);

            this.textFilter = filter;

            if (filter.Empty)
            {
                CancelFilter();
            }
            else
            {
                this.flatButtonClearFilter.Enabled = true;
                this.textFilterHistory.Add(text);
            }

            UpdateRowsByFilter();
        }

        /// <summary>
        /// Clears the filter and shows every layer row again, subject to Hide.
        /// </summary>
        void FlatButtonClearFilter_ButtonClick(object sender, EventArgs e)
        {
            CancelFilter();
            UpdateRowsByFilter();
        }

        /// <summary>
        /// Refills the drop-down from the history each time it opens, so entries added since the
        /// last opening appear.
        /// </summary>
        void TextBoxFilter_DropDown(object sender, EventArgs e)
        {
            this.textBoxFilter.Items.Clear();

            var items = this.textFilterHistory.GetItems();

            this.textBoxFilter.Items.AddRange(items);
        }

        /// <summary>
        /// Choosing a history entry copies it into the box and applies it as the filter at once.
        /// </summary>
        void TextBoxFilter_DropDownSelected(object sender, EventArgs e)
        {
            var item = this.textBoxFilter.SelectedItem;

            if (item != null)
            {
                this.textBoxFilter.Text = item.ToString();
                FlatButtonFilter_ButtonClick(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
