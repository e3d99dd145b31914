/*
 * Lists the fields and properties of one object, or of two objects side by side, in a grid that
 * behaves like an expandable tree. SetObject reads members by reflection through AddObject,
 * GetFields and GetProperties, turns each into a ParameterItem, and stores it as a row of a
 * ten-column DataTable. A BindingSource sorts those rows by NameString and filters them by the
 * Status bits, access attributes and a name filter. Expanding a row adds its children, which are
 * linked to the parent only through the ParentPath text. Custom paint handlers draw each cell, and
 * toolbar actions send '|'-separated commands that carry the panel GUID to MainForm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using static ValleLia.Application;
using Label = System.Windows.Forms.Label;
using ProgressBar = System.Windows.Forms.ProgressBar;

namespace ValleLia.Forms
{
    public partial class DumpObjectPanel : UserControl
    {
        #region 内部クラス
        /// <summary>
        /// Wraps the DisplayFullName text so that the sorted grid column compares path pieces with
        /// the helper comparison instead of plain string order.
        /// </summary>
        public class NameString : IComparable
        {
            public string strItem;
            public List<object> strObject;

            /// <summary>
            /// Keeps the raw path and a piece list from DivideString. Square brackets are removed
            /// from string pieces, so "[" and "]" around list indexes do not affect the comparison.
            /// </summary>
            public NameString(string item)
            {
                strItem = item;
                strObject = new List<object>();
                foreach (var element in (List<object>)Math.StringConvert.DivideString(item))
                {
                    if (element is string str)
                    {
                        str = str.Replace("[", "");
                        str = str.Replace("]", "");
                        strObject.Add(str);
                    }
                    else
                    {
                        strObject.Add(element);
                    }
                }
            }

            public string OriginalString { get { return strItem; } }

            /// <summary>
            /// Sorts rows with empty paths after rows with non-empty ones: a non-empty item against
            /// an empty or non-NameString value gives -1, an empty item against a non-empty one
            /// gives 1, and two empty items give 0.
            /// </summary>
            public virtual int CompareTo(object x)
            {
                if (x is NameString nameString && !string.IsNullOrEmpty(nameString.strItem))
                {
                    if (string.IsNullOrEmpty(strItem))
                    {
                        return 1;
                    }
                    // Both paths are non-empty here, so the order comes from CompareDivideNumber
                    // using both raw strings and their piece lists.
                    return Math.StringConvert.CompareDivideNumber(strItem, strObject, nameString.strItem, nameString.strObject);
                }
                else if (string.IsNullOrEmpty(strItem))
                {
                    return 0;
                }
                return -1;
            }

            /// <summary>
            /// Shows only the last backslash-separated segment, so "\items\items[0]" is drawn as
            /// "items[0]". SelectedProperties also uses this text as its dictionary key.
            /// </summary>
            public override string ToString()
            {
                if (string.IsNullOrEmpty(strItem))
                {
                    return "";
                }
                string[] strArray = strItem.Split(new char[] { '\\' });
                return strArray[strArray.Length - 1];
            }
        }
        #endregion

        #region 列挙子
        /// <summary>
        /// Bit flags for the access kind of a member. AttributeString turns them into the text that
        /// the grid filter searches with LIKE.
        /// </summary>
        public enum AttributeFlags : ushort
        {
            None = 0,
            Private = 1 << 0,
            Protected = 1 << 1,
            Public = 1 << 2,
            Static = 1 << 3,
            Property = 1 << 4,
            /// <summary>
            /// Sets all sixteen bits. AddObject receives it as the parent attribute.
            /// </summary>
            All = 0xffff
        }

        /// <summary>
        /// NearContents makes FindParameterItem pair collection elements by name and type instead
        /// of by index or dictionary key, and lets a KeyValuePair value's own
        /// IsNearForObjectCompare method decide the match.
        /// </summary>
        public enum CompareFlags : ushort
        {
            None = 0,
            NearContents = 1 << 0
        }
        #endregion

        #region 内部クラス
        /// <summary>
        /// Describes one member or one collection element before AddObject copies it into a
        /// DataTable row.
        /// </summary>
        public class ParameterItem
        {
            public AttributeFlags Attribute;
            public int ListIndex = -1; // -1:通常アイテム 0～:リストアイテム
            public string DictionaryKey = null;
            public string Name;
            public Type ReturnType;
            /// <summary>
            /// Holds the DisplayFullName of the row this item belongs under, or "" for members of
            /// the top-level object. Expand, Collapse and SelectedParentObjects find child rows by
            /// matching this text.
            /// </summary>
            public string ParentPath;
            public object Value;
            public bool IsEnabledExpand; // 展開可能
            /// <summary>
            /// Holds the getter's parameter types for properties and an empty array for fields.
            /// NameEquals reads Length on both sides, so this must not be null.
            /// </summary>
            public Type[] ParameterTypes;

            /// <summary>
            /// Adds the list index and a "|Property" marker to the name. A property element with
            /// Name "Items" and ListIndex 2 becomes "Items[2]|Property".
            /// </summary>
            public string DisplayName
            {
                get
                {
                    string name = Name;
                    int listIndex = ListIndex;
                    if (0 <= listIndex)
                    {
                        name = name + "[" + listIndex + "]";
                    }
                    if ((AttributeFlags.Property & Attribute) != 0)
                    {
                        name = name + "|Property";
                    }
                    return name;
                }
            }

            /// <summary>
            /// Builds the tree path. A top-level field "items" gives "\items", and its first
            /// element, whose ParentPath is that value, gives "\items\items[0]".
            /// </summary>
            public string DisplayFullName
            {
                get
                {
                    return ParentPath + "\\" + DisplayName;
                }
            }

            public bool IsListItem
            {
                get
                {
                    return 0 <= ListIndex;
                }
            }

            /// <summary>
            /// Builds the starting Status value from the bit layout described at colStatus. An
            /// expandable top-level member gets 2|8 = 10, so it is visible and collapsed. A nested
            /// expandable member gets 2 and stays hidden until its parent is expanded.
            /// </summary>
            public int DefaultStatus
            {
                get
                {
                    int status = IsEnabledExpand ? (1 << 1) : 0;
                    if (string.IsNullOrEmpty(ParentPath))
                    {
                        status |= (1 << 3);
                    }
                    return status;
                }
            }

            /// <summary>
            /// Joins the flag names with no separator. Private and Static give "PrivateStatic", and
            /// a public static property gives "PublicStaticProperty". The filter relies on these
            /// substrings.
            /// </summary>
            public string AttributeString
            {
                get
                {
                    string str = "";
                    if ((AttributeFlags.Private & Attribute) != 0)
                    {
                        str = str + AttributeFlags.Private;
                    }
                    if ((AttributeFlags.Protected & Attribute) != 0)
                    {
                        str = str + AttributeFlags.Protected;
                    }
                    if ((AttributeFlags.Public & Attribute) != 0)
                    {
                        str = str + AttributeFlags.Public;
                    }
                    if ((AttributeFlags.Static & Attribute) != 0)
                    {
                        str = str + AttributeFlags.Static;
                    }
                    if ((AttributeFlags.Property & Attribute) != 0)
                    {
                        str = str + AttributeFlags.Property;
                    }
                    return str;
                }
            }

            /// <summary>
            /// Returns false for the signed and unsigned 16, 32 and 64-bit integers, Single,
            /// Double, SByte, Char, Boolean, String and Exception. Exception is also the type given
            /// to members whose value could not be read. Any other type is expandable.
            /// </summary>
            public static bool IsEnabledExpandByReturnType(Type type)
            {
                if ((type != typeof(Int16)) && (type != typeof(Int32)) && (type != typeof(Int64)))
                {
                    if ((type != typeof(UInt16)) && (type != typeof(UInt32)) && (type != typeof(UInt64)))
                    {
                        if ((type != typeof(Single)) && (type != typeof(Double)))
                        {
                            if ((type != typeof(SByte)) && (type != typeof(Char)))
                            {
                                if (type == (typeof(Boolean)))
                                {
                                    return false;
                                }
                                if (type == (typeof(String)))
                                {
                                    return false;
                                }
                                return type != typeof(Exception);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Decides whether two items describe the same member, for pairing the two sides in
            /// compare mode. Value is never compared here.
            /// </summary>
            public bool NameEquals(ParameterItem sourceItem, CompareFlags compareFlags)
            {
                // Without NearContents the position must match as well: the dictionary key when
                // this item has one, or else the list index, so -1 matches only -1.
                if ((CompareFlags.NearContents & compareFlags) == 0)
                {
                    if (!string.IsNullOrEmpty(DictionaryKey))
                    {
                        if (DictionaryKey != sourceItem.DictionaryKey)
                        {
                            return false;
                        }
                    }
                    else if (ListIndex != sourceItem.ListIndex)
                    {
                        return false;
                    }
                }
                // The rest of the checks always apply. Attribute, name, declared or element type,
                // parent path and expandability must all be equal.
                if (Attribute != sourceItem.Attribute)
                {
                    return false;
                }
                if (Name != sourceItem.Name)
                {
                    return false;
                }
                if (ReturnType != sourceItem.ReturnType)
                {
                    return false;
                }
                if (ParentPath != sourceItem.ParentPath)
                {
                    return false;
                }
                if (IsEnabledExpand != sourceItem.IsEnabledExpand)
                {
                    return false;
                }
                // Parameter types are compared one by one, so property overloads whose parameter
                // lists differ never pair.
                Type[] sourceTypes = ParameterTypes;
                int length = sourceTypes.Length;
                if (length != sourceItem.ParameterTypes.Length)
                {
                    return false;
                }
                for (int i = 0; i < length; i++)
                {
                    if (sourceTypes[i] != sourceItem.ParameterTypes[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Copies every descriptive field except Value. A copy starts with a null Value, and
            /// the element loops in GetFields and GetProperties set it afterwards.
            /// </summary>
            public void Copy(ParameterItem sourceItem)
            {
                Attribute = sourceItem.Attribute;
                ListIndex = sourceItem.ListIndex;
                DictionaryKey = sourceItem.DictionaryKey;
                Name = sourceItem.Name;
                ReturnType = sourceItem.ReturnType;
                ParentPath = sourceItem.ParentPath;
                IsEnabledExpand = sourceItem.IsEnabledExpand;
                ParameterTypes = sourceItem.ParameterTypes;
            }

            /// <summary>
            /// The clone shares the ParameterTypes array with the source, because Copy assigns the
            /// reference.
            /// </summary>
            public ParameterItem Clone()
            {
                ParameterItem clone = new ParameterItem();
                clone.Copy(this);
                return clone;
            }
        }

        /// <summary>
        /// A list of items for one object, with a lookup that finds the entry on the other side in
        /// compare mode.
        /// </summary>
        [DefaultMember("Item")]
        public class ParameterItems : List<DumpObjectPanel.ParameterItem>
        {
            /// <summary>
            /// Returns the index of the first entry that NameEquals the given item, or -1. With
            /// NearContents and a KeyValuePair value, a name match is accepted only when the pair
            /// values are judged near, as traced below.
            /// </summary>
            public int FindParameterItem(ParameterItem parameterItem, DumpObjectPanel.CompareFlags compareFlags)
            {
                ushort nearCompare = (ushort)(CompareFlags.NearContents & compareFlags);
                object subValue = null;
                if (nearCompare != 0)
                {
                    object v = parameterItem.Value;
                    // Only KeyValuePair values get the extra check. The type name is tested as a
                    // string, so any generic instantiation matches.
                    if ((v != null) && (v.GetType().ToString().StartsWith("System.Collections.Generic.KeyValuePair")))
                    {
                        DumpObjectPanel.GetParameter(parameterItem.Value, "value", ref subValue);
                    }
                }
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].NameEquals(parameterItem, compareFlags))
                    {
                        // If the candidate's member named "value" cannot be read, the candidate is
                        // skipped and the search goes on to later entries.
                        if ((nearCompare != 0) && (subValue != null))
                        {
                            object obj = null;
                            if (DumpObjectPanel.GetParameter(this[i].Value, "value", ref obj))
                            {
                                object[] arguments = new object[] { obj };
                                object result = null;
                                // When the value has no IsNearForObjectCompare(object) method, or
                                // calling it throws, the name match alone is enough.
                                if (!DumpObjectPanel.CallMethod(subValue, "IsNearForObjectCompare", new Type[] { typeof(object) }, ref result, arguments))
                                {
                                    return i;
                                }
                                // A method that returns anything other than a true bool rejects
                                // this candidate, and the loop keeps looking.
                                if ((result != null) && (result.GetType() == typeof(bool)) && ((bool)result))
                                {
                                    return i;
                                }
                            }
                        }
                        else
                        {
                            return i;
                        }
                    }
                }
                return -1;
            }
        }
        #endregion

        /// <summary>
        /// Covers instance and static, public and non-public members of the runtime type. It is
        /// used to list properties.
        /// </summary>
        private const BindingFlags getPropertyBindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Used to list fields, and also to look up methods in CallMethodEx and properties and
        /// fields in GetParameter.
        /// </summary>
        private const BindingFlags getFieldBindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField;
        /// <summary>
        /// These indexes address DataTable columns (ItemArray positions), not grid columns: the
        /// grid has only five columns and binds to four of these fields.
        /// </summary>
        private const int colDisplayFullName = 0;
        private const int colAttribute = 1;
        private const int colReturnType = 2;
        private const int colParamTypes = 3;
        private const int colValue1 = 4;
        private const int colValue2 = 5;
        private const int colName = 6;
        private const int colParentPath = 7;
        private const int colListIndex = 8;
        private const int colStatus = 9; // ビット0:展開 ビット1:展開可能 ビット3:表示
        /// <summary>
        /// Width of the expand button and indent per nesting level, before DPI scaling. The static
        /// properties after InitializeComponent scale them on each read.
        /// </summary>
        private const int expendButtonWidthOrg = 14;
        private const int nestTabWidthOrg = 12;

        /// <summary>
        /// Sits between dataTable and the grid and holds the Sort and Filter strings. Grid row
        /// indexes therefore follow the filtered, sorted view, not table order.
        /// </summary>
        private BindingSource bindingSource;
        /// <summary>
        /// The single store of rows for the current object. The SetObject overloads clear it, and
        /// Expand only adds to it.
        /// </summary>
        private System.Data.DataTable dataTable;
        /// <summary>
        /// Created once per instance and added to every command string, so the receiver of a
        /// command can tell which panel sent it.
        /// </summary>
        private Guid panelGuid;
        /// <summary>
        /// Set by SetObject and passed to FindParameterItem by every later AddObject, including the
        /// ones Expand triggers.
        /// </summary>
        private CompareFlags compareFlags = CompareFlags.None;
        /// <summary>
        /// Set by the SetObject overloads. Expand, SelectedParentObjects and ValueCell_DrawItem
        /// read it to decide whether Value2 is in use.
        /// </summary>
        private bool isCompareMode = false;
        /// <summary>
        /// Set only while FilterValueBox_ValueChanged re-applies the filter, so the selection
        /// changes that refiltering causes send no view command.
        /// </summary>
        private bool skipEvent;
        /// <summary>
        /// When true, every user selection change sends the DumpObjectView command.
        /// </summary>
        private bool isSelectView = false;

        #region フィールド
        private ValleLia.Forms.Controls.FlatButton updateButton;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn nameColumn;
        private ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn value1Column;
        private ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn value2Column;
        private ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn typeColumn;
        private ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn extendColumn;
        private ValleLia.Forms.Controls.SplitContainer splitContainer;
        private ProgressBar progressBar;
        private FlatButton privateCheckButton;
        private FlatButton publicCheckButton;
        private FlatButton staticCheckButton;
        private ValueBox filterValueBox;
        private Label label4;
        private FlatButton openButton;
        private Label label1;
        private FlatButton compareColorTextButton;
        private Panel panel1;
        private FlatButton functionButton;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion
        #region イベント
        /// <summary>
        /// Raised with the button's sender and arguments. This panel does not refresh anything by
        /// itself.
        /// </summary>
        public event EventHandler UpdateButtonClicked;
        #endregion

        #region コンストラクタ
        public DumpObjectPanel() : this(false)
        {}

        /// <summary>
        /// Builds the table schema, binds it through the sorted BindingSource, and sets the filter
        /// buttons before any object is loaded.
        /// </summary>
        public DumpObjectPanel(bool isSelectView)
        {
            try
            {
                // この呼び出しは、Windows フォーム デザイナで必要です。
                InitializeComponent();
                // パネルの固有アイディアを生成
                panelGuid = Guid.NewGuid();

                // Only the SelectionChanged handler reads this.
                this.isSelectView = isSelectView;

                // Row height follows the grid font plus 4 pixels, so a 12-pixel font gives
                // 16-pixel rows.
                int rowHeight = dataGridView.Font.Height + 4;
                dataGridView.RowTemplate.Height = rowHeight;
                // データグリッドビューに列を生成
                //DataGridView 列
                dataGridView.AutoGenerateColumns = false;

                // Column order must match the col* constants, because AddObject fills rows by
                // position with object arrays.
                dataTable = new DataTable();
                // Typed as NameString so that sorting this column goes through
                // NameString.CompareTo.
                dataTable.Columns.Add("DisplayFullName", typeof(NameString));
                dataTable.Columns.Add("Attribute");
                dataTable.Columns.Add("ReturnType", typeof(Type));
                dataTable.Columns.Add("ParamTypes", typeof(Type[]));
                dataTable.Columns.Add("Value1", typeof(object));
                dataTable.Columns.Add("Value2", typeof(object));
                dataTable.Columns.Add("Name");
                dataTable.Columns.Add("ParentPath");
                dataTable.Columns.Add("ListIndex", typeof(int));
                dataTable.Columns.Add("Status", typeof(int));

                //パラメータ項目列
                {
                    // Grid column 0 shows the path. Column 4, the extend column, stays unbound and
                    // is painted blank.
                    string fieldName = "DisplayFullName";
                    dataGridView.Columns[colDisplayFullName].DataPropertyName = fieldName;
                }

                //値1項目列
                {
                    string fieldName = "Value1";
                    // Grid columns 1, 2 and 3 are bound by literal index: 1 is value1Column, 2 is
                    // value2Column and 3 is typeColumn.
                    dataGridView.Columns[1].DataPropertyName = fieldName;
                }
                //値2項目列
                {
                    string fieldName = "Value2";
                    dataGridView.Columns[2].DataPropertyName = fieldName;
                }
                //分類名項目列
                {
                    string fieldName = "ReturnType";
                    dataGridView.Columns[3].DataPropertyName = fieldName;
                }

                // バインディングソース
                bindingSource = new BindingSource();
                bindingSource.DataSource = dataTable;
                // Sorting by full path text keeps each child near its parent, because the child
                // path starts with the parent path.
                bindingSource.Sort = "DisplayFullName ASC";
                dataGridView.DataSource = bindingSource;

                // フィルター
                publicCheckButton.Checked = true;
                privateCheckButton.Checked = true;
                staticCheckButton.Checked = true;
                // Applies the filter once all three buttons are set, so Status and attribute
                // filtering is in place before the first SetObject.
                FilterCheckButton_CheckedChange(this, null);
                compareColorTextButton.Checked = true;
            }
            catch
            {
                // Releases what InitializeComponent already created before the exception continues
                // to the caller.
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.nameColumn = new ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn();
            this.value1Column = new ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn();
            this.value2Column = new ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn();
            this.typeColumn = new ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn();
            this.extendColumn = new ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn();
            this.splitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.updateButton = new ValleLia.Forms.Controls.FlatButton();
            this.functionButton = new ValleLia.Forms.Controls.FlatButton();
            this.compareColorTextButton = new ValleLia.Forms.Controls.FlatButton();
            this.staticCheckButton = new ValleLia.Forms.Controls.FlatButton();
            this.filterValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.openButton = new ValleLia.Forms.Controls.FlatButton();
            this.publicCheckButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.privateCheckButton = new ValleLia.Forms.Controls.FlatButton();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.value1Column,
            this.value2Column,
            this.typeColumn,
            this.extendColumn});
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView.Location = new System.Drawing.Point(1, 23);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView.ShowCellToolTips = false;
            this.dataGridView.Size = new System.Drawing.Size(463, 315);
            this.dataGridView.TabIndex = 18;
            this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDown);
            this.dataGridView.ColumnDividerDoubleClick += new System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(this.DataGridView_ColumnDividerDoubleClick);
            this.dataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.DataGridView_RowsAdded);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            // 
            // nameColumn
            // 
            this.nameColumn.HeaderText = "Parameter";
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.Width = 180;
            // 
            // value1Column
            // 
            this.value1Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.value1Column.HeaderText = "Value1";
            this.value1Column.Name = "value1Column";
            // 
            // value2Column
            // 
            this.value2Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.value2Column.HeaderText = "Value2";
            this.value2Column.Name = "value2Column";
            this.value2Column.Visible = false;
            // 
            // typeColumn
            // 
            this.typeColumn.HeaderText = "Type";
            this.typeColumn.Name = "typeColumn";
            // 
            // extendColumn
            // 
            this.extendColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.extendColumn.HeaderText = "";
            this.extendColumn.Name = "extendColumn";
            this.extendColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.extendColumn.Width = 18;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.IsSplitterFixed = true;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.panel1);
            this.splitContainer.Panel1.Controls.Add(this.dataGridView);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.progressBar);
            this.splitContainer.Panel2Collapsed = true;
            this.splitContainer.Panel2MinSize = 22;
            this.splitContainer.Size = new System.Drawing.Size(465, 339);
            this.splitContainer.SplitterDistance = 316;
            this.splitContainer.SplitterWidth = 1;
            this.splitContainer.TabIndex = 19;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.updateButton);
            this.panel1.Controls.Add(this.functionButton);
            this.panel1.Controls.Add(this.compareColorTextButton);
            this.panel1.Controls.Add(this.staticCheckButton);
            this.panel1.Controls.Add(this.filterValueBox);
            this.panel1.Controls.Add(this.openButton);
            this.panel1.Controls.Add(this.publicCheckButton);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.privateCheckButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(465, 22);
            this.panel1.TabIndex = 62;
            // 
            // updateButton
            // 
            this.updateButton.ButtonImageKey = "Cmd.Common.Rotate.Copy";
            this.updateButton.ButtonText = "Update";
            this.updateButton.FlatStyle = false;
            this.updateButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.updateButton.Location = new System.Drawing.Point(0, 0);
            this.updateButton.Name = "updateButton";
            this.updateButton.ShowImage = true;
            this.updateButton.ShowText = false;
            this.updateButton.Size = new System.Drawing.Size(24, 22);
            this.updateButton.ButtonClick += new System.EventHandler(this.UpdateButton_ButtonClick);
            // 
            // functionButton
            // 
            this.functionButton.ButtonImageKey = "Cmd.Facility.PurposeConfigure";
            this.functionButton.ButtonText = "Open";
            this.functionButton.FlatStyle = false;
            this.functionButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.functionButton.Location = new System.Drawing.Point(48, 0);
            this.functionButton.Name = "functionButton";
            this.functionButton.ShowImage = true;
            this.functionButton.ShowText = false;
            this.functionButton.Size = new System.Drawing.Size(24, 22);
            this.functionButton.ButtonClick += new System.EventHandler(this.FunctionButton_ButtonClick);
            // 
            // compareColorTextButton
            // 
            this.compareColorTextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.compareColorTextButton.ButtonImageKey = "Shading.Markup.Text";
            this.compareColorTextButton.ButtonText = "CompareColorText";
            this.compareColorTextButton.CheckOnClick = true;
            this.compareColorTextButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.compareColorTextButton.Location = new System.Drawing.Point(441, 0);
            this.compareColorTextButton.Name = "compareColorTextButton";
            this.compareColorTextButton.ShowImage = true;
            this.compareColorTextButton.ShowText = false;
            this.compareColorTextButton.Size = new System.Drawing.Size(24, 22);
            this.compareColorTextButton.CheckedChange += new System.EventHandler(this.CompareOptionButton_CheckedChange);
            // 
            // staticCheckButton
            // 
            this.staticCheckButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.staticCheckButton.ButtonImageKey = "Cmd.Facility.SingleChange.Single";
            this.staticCheckButton.ButtonText = "viewStatic";
            this.staticCheckButton.CheckOnClick = true;
            this.staticCheckButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.staticCheckButton.Location = new System.Drawing.Point(414, 0);
            this.staticCheckButton.Name = "staticCheckButton";
            this.staticCheckButton.ShowImage = true;
            this.staticCheckButton.ShowText = false;
            this.staticCheckButton.Size = new System.Drawing.Size(24, 22);
            this.staticCheckButton.CheckedChange += new System.EventHandler(this.FilterCheckButton_CheckedChange);
            // 
            // filterValueBox
            // 
            this.filterValueBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filterValueBox.Location = new System.Drawing.Point(75, 0);
            this.filterValueBox.Name = "filterValueBox";
            this.filterValueBox.Size = new System.Drawing.Size(291, 22);
            this.filterValueBox.TabIndex = 43;
            this.filterValueBox.Title = "フィルタ";
            this.filterValueBox.TitleWidth = 50;
            this.filterValueBox.ValueChanged += new System.EventHandler(this.FilterValueBox_ValueChanged);
            // 
            // openButton
            // 
            this.openButton.ButtonImageKey = "Main.OpenDocument";
            this.openButton.ButtonText = "Open";
            this.openButton.FlatStyle = false;
            this.openButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.openButton.Location = new System.Drawing.Point(24, 0);
            this.openButton.Name = "openButton";
            this.openButton.ShowImage = true;
            this.openButton.ShowText = false;
            this.openButton.Size = new System.Drawing.Size(24, 22);
            this.openButton.ButtonClick += new System.EventHandler(this.OpenButton_ButtonClick);
            // 
            // publicCheckButton
            // 
            this.publicCheckButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.publicCheckButton.ButtonImageKey = "Doc.SaveDocument";
            this.publicCheckButton.ButtonText = "ViewPublic";
            this.publicCheckButton.CheckOnClick = true;
            this.publicCheckButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.publicCheckButton.Location = new System.Drawing.Point(366, 0);
            this.publicCheckButton.Name = "publicCheckButton";
            this.publicCheckButton.ShowImage = true;
            this.publicCheckButton.ShowText = false;
            this.publicCheckButton.Size = new System.Drawing.Size(24, 22);
            this.publicCheckButton.CheckedChange += new System.EventHandler(this.FilterCheckButton_CheckedChange);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(73, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(1, 20);
            this.label1.TabIndex = 55;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label4.Location = new System.Drawing.Point(439, 1);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(1, 20);
            this.label4.TabIndex = 48;
            // 
            // privateCheckButton
            // 
            this.privateCheckButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.privateCheckButton.ButtonImageKey = "Doc.SaveAsDocument";
            this.privateCheckButton.ButtonText = "ViewPrivate";
            this.privateCheckButton.CheckOnClick = true;
            this.privateCheckButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.privateCheckButton.Location = new System.Drawing.Point(390, 0);
            this.privateCheckButton.Name = "privateCheckButton";
            this.privateCheckButton.ShowImage = true;
            this.privateCheckButton.ShowText = false;
            this.privateCheckButton.Size = new System.Drawing.Size(24, 22);
            this.privateCheckButton.CheckedChange += new System.EventHandler(this.FilterCheckButton_CheckedChange);
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBar.Location = new System.Drawing.Point(0, 0);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(465, 20);
            this.progressBar.TabIndex = 0;
            // 
            // DumpObjectPanel
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainer);
            this.Name = "DumpObjectPanel";
            this.Size = new System.Drawing.Size(465, 339);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.DumpObjectPanel2_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.DumpObjectPanel2_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Converted on every access, so hit testing and drawing always use the current DPI scale.
        /// </summary>
        private static int expendButtonWidth { get { return DpiHelper.ToDevice(expendButtonWidthOrg); } }
        private static int nestTabWidth { get { return DpiHelper.ToDevice(nestTabWidthOrg); } }

        #region プロパティ
        /// <summary>
        /// The same GUID that goes into the command strings built by this panel.
        /// </summary>
        public Guid PanelGuid
        {
            get { return panelGuid; }
        }

        /// <summary>
        /// For each selected cell, finds the row that owns the cell's row and returns that owner's
        /// Value1, followed by its Value2 in compare mode. Selecting cells in the same row more
        /// than once adds the same owner again.
        /// </summary>
        public object[] SelectedParentObjects
        {
            get
            {
                List<object> objectList = new List<object>();
                foreach (DataGridViewCell dgCell in dataGridView.SelectedCells)
                {
                    DataRowView drv = (dgCell.OwningRow.DataBoundItem as DataRowView);
                    if (drv == null)
                    {
                        continue;
                    }
                    object[] itemArray = drv.Row.ItemArray;
                    if (itemArray == null)
                    {
                        continue;
                    }
                    // Reads the ParentPath column of the selected row.
                    string parentPath = itemArray[7] as string;
                    DataRow[] dataRows = null;
                    if (string.IsNullOrEmpty(parentPath))
                    {
                        // Top-level rows have no parent row, so the "this" row of the loaded
                        // object stands in for it.
                        dataRows = dataTable.Select("Name='this'");
                    }
                    else
                    {
                        // Splits the parent path at its last backslash. "\items\items[0]" gives
                        // the grandparent path "\items" and the display name "items[0]".
                        string typeName = parentPath.Substring(0, parentPath.LastIndexOf('\\'));
                        string displayName = parentPath.Substring(parentPath.LastIndexOf('\\') + 1);
                        int pos = displayName.LastIndexOf('|');
                        if (0 <= pos)
                        {
                            displayName = displayName.Substring(0, pos);
                        }
                        // An element row's display name carries "[index]"; the Name column holds
                        // the bare name and ListIndex holds the index.
                        string indexFilter = "";
                        // Turns a trailing index into a ListIndex condition. "items[0]" becomes
                        // Name 'items' with " AND ListIndex=0". A plain name adds no index
                        // condition.
                        int bracket = displayName.LastIndexOf('[');
                        if ((0 <= bracket) && displayName.EndsWith("]"))
                        {
                            indexFilter = " AND ListIndex=" + displayName.Substring(bracket + 1, displayName.Length - bracket - 2);
                            displayName = displayName.Substring(0, bracket);
                        }
                        // For the example above the filter is "ParentPath='\items' AND
                        // Name='items' AND ListIndex=0". A "|Property" suffix was already removed
                        // from the name.
                        string filter = "ParentPath='" + typeName + "' AND Name='" + displayName + "'" + indexFilter;
                        dataRows = dataTable.Select(filter);
                    }
                    if ((dataRows != null) && (0 < dataRows.Length))
                    {
                        // Only the first match is used. Position 4 is Value1 and position 5 is
                        // Value2.
                        object[] items = dataRows[0].ItemArray;
                        objectList.Add(items[4]);
                        if (isCompareMode)
                        {
                            objectList.Add(items[5]);
                        }
                    }
                }
                return objectList.ToArray();
            }
        }

        /// <summary>
        /// Maps the name shown in each selected value cell's row to that cell's value. Cells in
        /// other columns are ignored, and KeyValuePair values are replaced by their Value.
        /// </summary>
        public Dictionary<string, object> SelectedProperties
        {
            get
            {
                object value = null;
                Dictionary<string, object> retDic = new Dictionary<string, object>();
                foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                {
                    // Only grid columns bound to Value1 or Value2 qualify.
                    if (!cell.OwningColumn.DataPropertyName.StartsWith("Value"))
                    {
                        continue;
                    }
                    // Cell 0 holds the NameString, so the key is the last path segment, such as
                    // "items[0]" or "Count|Property".
                    DataGridViewCell cellName = cell.OwningRow.Cells[0];
                    object value2 = cell.Value;
                    // Like FindParameterItem, this recognises pairs by type-name prefix. The whole
                    // pair is kept if its Value cannot be read or is null.
                    if (cell.Value.GetType().ToString().StartsWith("System.Collections.Generic.KeyValuePair"))
                    {
                        value = null;
                        if (GetParameter(cell.Value, "Value", ref value))
                        {
                            value2 = value;
                        }
                    }
                    // Later cells overwrite earlier ones with the same key. Selecting both Value1
                    // and Value2 in one row keeps whichever comes later in SelectedCells.
                    retDic[cellName.Value.ToString()] = value2;
                }
                return retDic;
            }
        }

        #endregion
        #region メソッド
        /// <summary>
        /// Returns null when the type cannot be created. The type name is the assembly name, a valvavan,
        /// and the class name.
        /// </summary>
        private static object CreateInstance(string assemblyName, string className)
        {
            object instance;
            string itemName = assemblyName + "." + className;
            instance = null;
            try
            {
                // The type name is built by joining the two arguments with a dot, so assembly "A"
                // and class "B" ask for type "A.B" from assembly "A".
                instance = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, itemName);
            }
            catch (Exception)
            {
                instance = null;
            }
            return instance;
        }

        /// <summary>
        /// Formats a type for the Type column and for width fitting. Dictionary&lt;string, int&gt;
        /// becomes "Dictionary&lt;String, Int32&gt;".
        /// </summary>
        public static string GetTypeName(Type type)
        {
            if (!type.IsGenericType)
            {
                return type.Name;
            }
            Type definition = type.GetGenericTypeDefinition();
            Type[] arguments = type.GetGenericArguments();
            string typeName = definition.Name;
            // Removes the arity suffix from the definition name, so "Dictionary`2" becomes
            // "Dictionary".
            int pos = typeName.LastIndexOf('`');
            if (pos >= 0)
            {
                typeName = typeName.Substring(0, pos);
            }
            string[] argNames = new string[arguments.Length];
            for (int i = 0; i < arguments.Length; ++i)
            {
                // Argument names are not formatted recursively, so List<List<int>> shows as
                // "List<List`1>".
                argNames[i] = arguments[i].Name;
            }
            return $"{typeName}<{string.Join(", ", argNames)}>";
        }

        /// <summary>
        /// Returns a dictionary with exactly one entry, keyed by the runtime type of the object.
        /// Callers therefore group fields per runtime type.
        /// </summary>
        private Dictionary<Type, FieldInfo[]> GetFieldInfos(object targetObject)
        {
            Dictionary<Type, FieldInfo[]> fieldInfos = new Dictionary<Type, FieldInfo[]>();
            Type targetType = targetObject.GetType();
            if (targetType != null)
            {
                // フィールド情報の取得(typeは引数で得たオブジェクトのタイプ)
                FieldInfo[] fieldArray = targetType.GetFields(getFieldBindingFlags);
                // Standard reflection does not return private fields declared on base classes for
                // this call, even with FlattenHierarchy.
                fieldInfos[targetType] = fieldArray;
            }
            return fieldInfos;
        }

        /// <summary>
        /// Builds items for every field of the object, followed right after each field by one item
        /// per element when its value can be enumerated. At the top level it also adds a "this"
        /// item.
        /// </summary>
        private Dictionary<Type, ParameterItems> GetFields(object targetObject, string targetPath)
        {
            Dictionary<Type, ParameterItems> itemsDic = new Dictionary<Type, ParameterItems>();
            Dictionary<Type, FieldInfo[]> fieldInfos = GetFieldInfos(targetObject);

            object value = null;
            foreach (var key in fieldInfos.Keys)
            {
                ParameterItems parameterItems = new ParameterItems();
                FieldInfo[] fieldArray = fieldInfos[key];
                for (int i = 0; i < fieldArray.Length; i++)
                {
                    FieldInfo field = fieldArray[i];
                    // Advances the progress bar once per field. AddObject set Maximum to the sum
                    // of field and property counts.
                    progressBar.Value = progressBar.Value + 1;
                    ParameterItem parameter = new ParameterItem();
                    value = null;
                    // A field that cannot be read keeps a null value and a null ReturnType. The
                    // following steps then type it as Exception, which also makes it
                    // non-expandable.
                    try
                    {
                        value = field.GetValue(targetObject);
                        parameter.ReturnType = field.FieldType;
                    }
                    catch (Exception)
                    {}
                    if (parameter.ParameterTypes == null)
                    {
                        parameter.ParameterTypes = new Type[0];
                    }
                    // Placeholder type for members whose value could not be read.
                    if (parameter.ReturnType == null)
                    {
                        parameter.ReturnType = typeof(Exception);
                    }
                    parameter.Name = field.Name;
                    parameter.Value = value;
                    parameter.ParentPath = targetPath;
                    // Expandability depends on the declared field type here. Element rows below
                    // use each element's runtime type instead.
                    parameter.IsEnabledExpand = ParameterItem.IsEnabledExpandByReturnType(parameter.ReturnType);
                    {
                        // Internal, protected and readonly fields all get the Private flag, so a
                        // public readonly field carries both Public and Private and is hidden when
                        // either filter button is off.
                        parameter.Attribute = AttributeFlags.None;
                        if (field.IsPublic)
                        {
                            parameter.Attribute |= AttributeFlags.Public;
                        }
                        // Const fields count as static through IsLiteral.
                        if (field.IsPrivate || field.IsAssembly || field.IsFamily || field.IsInitOnly)
                        {
                            parameter.Attribute |= AttributeFlags.Private;
                        }
                        if (field.IsStatic || field.IsLiteral)
                        {
                            parameter.Attribute |= AttributeFlags.Static;
                        }
                        // A non-static protected internal field matches none of the checks above
                        // and falls back to Private.
                        if (parameter.Attribute == 0)
                        {
                            parameter.Attribute = AttributeFlags.Private;
                        }
                    }
                    parameterItems.Add(parameter);

                    // Element rows go in right after their field's row and have ParentPath equal
                    // to that row's DisplayFullName. Expand therefore finds them already present
                    // and only marks them visible.
                    if (value != null)
                    {
                        // Strings are IEnumerable as well, so a string value is enumerated here
                        // too, one Char element per character.
                        if (value is IEnumerable enumerable)
                        {
                            int index = 0;
                            IEnumerator enumerator = enumerable.GetEnumerator();
                            if (enumerator.MoveNext())
                            {
                                // Enumeration stops at the end or at the first null element.
                                // Elements after a null are not listed.
                                while (enumerator.Current != null)
                                {
                                    ParameterItem newItem = new ParameterItem();
                                    newItem.Copy(parameter);
                                    // Elements copy the field's name, attribute and parameter
                                    // types, so the field "items" yields "items[0]", "items[1]"
                                    // and so on.
                                    newItem.ParentPath = parameter.DisplayFullName;
                                    Type elementType = enumerator.Current.GetType();
                                    newItem.ReturnType = elementType;
                                    newItem.IsEnabledExpand = ParameterItem.IsEnabledExpandByReturnType(elementType);
                                    // ListIndex keeps the zero-based position in enumeration
                                    // order. NameEquals pairs elements by it when NearContents is
                                    // off.
                                    newItem.ListIndex = index;
                                    // Dictionary entries remember their key as text, so NameEquals
                                    // can pair entries by key rather than by position.
                                    if (newItem.ReturnType.ToString().Contains("KeyValuePair"))
                                    {
                                        object keyValue = null;
                                        if (GetParameter(enumerator.Current, "Key", ref keyValue))
                                        {
                                            if (keyValue != null)
                                            {
                                                newItem.DictionaryKey = keyValue.ToString();
                                            }
                                            else
                                            {
                                                newItem.DictionaryKey = "";
                                            }
                                        }
                                    }
                                    newItem.Value = enumerator.Current;
                                    parameterItems.Add(newItem);
                                    index++;
                                    if (!enumerator.MoveNext())
                                    {
                                        break;
                                    }
                                }
                                // When at least one element was listed, the field keeps the
                                // expandability computed from its type.
                                if (index != 0)
                                {
                                    continue;
                                }
                            }
                            // An empty collection, or one whose first element is null, gets no
                            // expand button.
                            parameter.IsEnabledExpand = false;
                        }
                    }
                }
                itemsDic[key] = parameterItems;
            }

            ParameterItems itemList = null;
            // Only the top-level call adds the "this" row. It lets SetObject select the object
            // itself and stands in as the parent for SelectedParentObjects.
            if (string.IsNullOrEmpty(targetPath))
            {
                // The lookup always succeeds, because GetFieldInfos keyed the single entry by this
                // same runtime type.
                if (itemsDic.TryGetValue(targetObject.GetType(), out itemList))
                {
                    ParameterItem item = new ParameterItem();
                    Type[] arguments = new Type[0];
                    item.ParameterTypes = arguments;
                    item.ReturnType = targetObject.GetType();
                    item.Name = "this";
                    item.Value = targetObject;
                    item.ParentPath = targetPath;
                    item.IsEnabledExpand = false;
                    item.Attribute = AttributeFlags.Private;
                    itemList.Add(item);
                }
            }
            return itemsDic;
        }

        /// <summary>
        /// Builds one item per readable property, with the same element expansion as GetFields.
        /// Access flags come from the public getter, when there is one.
        /// </summary>
        private ParameterItems GetProperties(object targetObject, string targetPath)
        {
            object value = null;
            ParameterItems listParameter = new ParameterItems();
            PropertyInfo[] propInfos = targetObject.GetType().GetProperties(getPropertyBindingFlags);
            for (int i = 0; i < propInfos.Length; i++)
            {
                PropertyInfo propInfo = propInfos[i];
                // Advanced for every property, including unreadable ones, so the count matches the
                // Maximum set in AddObject.
                progressBar.Value = progressBar.Value + 1;
                // Write-only properties are skipped entirely and produce no row.
                if (propInfo.CanRead)
                {
                    ParameterItem parameter = new ParameterItem();
                    MethodInfo getMethodInfo = null;
                    value = null;
                    try
                    {
                        value = propInfo.GetValue(targetObject, null);
                        // GetGetMethod without arguments returns only a public getter. A property
                        // with a non-public getter takes the branch that types it from its value.
                        getMethodInfo = propInfo.GetGetMethod();
                        if (getMethodInfo != null)
                        {
                            ParameterInfo[] infoArray = getMethodInfo.GetParameters();
                            if (infoArray != null)
                            {
                                parameter.ParameterTypes = new Type[infoArray.Length];
                                for (int j = 0; j < infoArray.Length; j++)
                                {
                                    parameter.ParameterTypes[j] = infoArray[j].ParameterType;
                                }
                            }
                            parameter.ReturnType = getMethodInfo.ReturnType;
                        }
                        else
                        {
                            // Without a public getter the type comes from the runtime value, or
                            // from the declared property type when the value is null.
                            if (value != null)
                            {
                                parameter.ReturnType = value.GetType();
                            }
                            else
                            {
                                parameter.ReturnType = propInfo.PropertyType;
                            }
                        }
                    }
                    catch (Exception)
                    {}
                    // Same fallbacks as in GetFields: an empty parameter list, and Exception when
                    // the getter threw before the type was set.
                    if (parameter.ParameterTypes == null)
                    {
                        parameter.ParameterTypes = new Type[0];
                    }
                    if (parameter.ReturnType == null)
                    {
                        parameter.ReturnType = typeof(Exception);
                    }
                    parameter.Name = propInfo.Name;
                    parameter.Value = value;
                    parameter.ParentPath = targetPath;
                    parameter.IsEnabledExpand = ParameterItem.IsEnabledExpandByReturnType(parameter.ReturnType);
                    listParameter.Add(parameter);
                    // The item is already in the list, so setting its Attribute here still updates
                    // the entry that was added.
                    if (getMethodInfo != null)
                    {
                        parameter.Attribute = AttributeFlags.Property;
                        if (getMethodInfo.IsPublic)
                        {
                            parameter.Attribute |= AttributeFlags.Public;
                        }
                        if (getMethodInfo.IsPrivate || getMethodInfo.IsAssembly || getMethodInfo.IsFamily)
                        {
                            parameter.Attribute |= AttributeFlags.Private;
                        }
                        if (getMethodInfo.IsStatic)
                        {
                            parameter.Attribute |= AttributeFlags.Static;
                        }
                        if (parameter.Attribute == 0)
                        {
                            parameter.Attribute = AttributeFlags.Private;
                        }
                    }
                    else
                    {
                        // Properties without a public getter are still labelled Public, so the
                        // Private filter button does not hide them.
                        parameter.Attribute = AttributeFlags.Property | AttributeFlags.Public;
                    }
                    // Collection expansion works as in GetFields, and element rows carry the
                    // Property flag and "|Property" suffix of their property.
                    if (value != null)
                    {
                        if (value is IEnumerable enumerable)
                        {
                            int index = 0;
                            IEnumerator enumerator = enumerable.GetEnumerator();
                            if (enumerator.MoveNext())
                            {
                                while (enumerator.Current != null)
                                {
                                    ParameterItem newItem = new ParameterItem();
                                    newItem.Copy(parameter);
                                    newItem.ParentPath = parameter.DisplayFullName;
                                    Type elementType = enumerator.Current.GetType();
                                    newItem.ReturnType = elementType;
                                    newItem.IsEnabledExpand = ParameterItem.IsEnabledExpandByReturnType(elementType);
                                    newItem.ListIndex = index;
                                    if (newItem.ReturnType.ToString().Contains("KeyValuePair"))
                                    {
                                        object keyValue = null;
                                        if (GetParameter(enumerator.Current, "Key", ref keyValue))
                                        {
                                            if (keyValue != null)
                                            {
                                                newItem.DictionaryKey = keyValue.ToString();
                                            }
                                            else
                                            {
                                                newItem.DictionaryKey = "";
                                            }
                                        }
                                    }
                                    newItem.Value = enumerator.Current;
                                    listParameter.Add(newItem);
                                    index++;
                                    if (!enumerator.MoveNext())
                                    {
                                        break;
                                    }
                                }
                                if (index != 0)
                                {
                                    continue;
                                }
                            }
                            parameter.IsEnabledExpand = false;
                        }
                    }
                }
            }
            return listParameter;
        }

        /// <summary>
        /// Decides whether the two compare values are drawn as equal. Nulls and runtime types are
        /// checked first, then Equals, then two optional fallbacks.
        /// </summary>
        private bool IsEqualsObjects(object object1, object object2)
        {
            bool isEqual;

            if (object1 == null)
            {
                if (object2 == null)
                {
                    return true;
                }
            }
            // Exactly one null, or different runtime types, always counts as different, before any
            // custom comparison runs.
            if (((object1 == null) || (object2 == null)) || (object1.GetType() != object2.GetType()))
            {
                return false;
            }
            isEqual = object1.Equals(object2);
            if (isEqual == false)
            {
                // Point values that fail Equals are accepted when Point.IsEqual reports them
                // equal.
                if (object1.GetType() == typeof(ValleLia.Math.Point))
                {
                    ValleLia.Math.Point point = (ValleLia.Math.Point)object1;
                    ValleLia.Math.Point point2 = (ValleLia.Math.Point)object2;
                    if (point.IsEqual(point2))
                    {
                        return true;
                    }
                }
                object result = null;
                object[] arguments = new object[] { object2 };
                // Lets a type supply IsEqualsForObjectCompare(object) on object1. Only a returned
                // bool true changes the result, and a missing method keeps false.
                if (CallMethod(object1, "IsEqualsForObjectCompare", new Type[] { typeof(object) }, ref result, arguments) && ((result != null) && (result.GetType() == typeof(bool))))
                {
                    isEqual = isEqual || ((bool)result);
                }
            }
            return isEqual;
        }

        /// <summary>
        /// Used only after IsEqualsObjects has returned false, to choose a softer colour. Only
        /// Point and double values can be near. Every other type returns false.
        /// </summary>
        private bool IsNearObjects(object object1, object object2)
        {
            if (object1 == null)
            {
                if (object2 == null)
                {
                    return true;
                }
            }
            if (((object1 == null) || (object2 == null)) || (object1.GetType() != object2.GetType()))
            {
                return false;
            }
            bool isNear = false;
            if (object1.GetType() == typeof(ValleLia.Math.Point))
            {
                ValleLia.Math.Point point = (ValleLia.Math.Point)object1;
                ValleLia.Math.Point point2 = (ValleLia.Math.Point)object2;
                if (point.IsNear(point2))
                {
                    isNear = true;
                }
            }
            else if (object1.GetType() == typeof(double))
            {
                // Both values are doubles here, because the runtime types were checked as equal
                // above.
                isNear = ValleLia.Math.Calc.IsNearValue((double)object1, (double)object2);
            }
            return isNear;
        }

        /// <summary>
        /// Adds rows for two objects at once: paired members get both Value1 and Value2, and
        /// unpaired ones get only the side they came from.
        /// </summary>
        private void AddObject(object object1, object object2, string parentPath, AttributeFlags parentAttribute, bool isExpand)
        {
            ParameterItems listItems = null;
            Dictionary<Type, FieldInfo[]> fieldInfos1 = GetFieldInfos(object1);
            PropertyInfo[] propertyInfos1 = object1.GetType().GetProperties(getPropertyBindingFlags);
            Dictionary<Type, FieldInfo[]> fieldInfos2 = GetFieldInfos(object2);
            // The progress maximum counts both objects' properties and fields, matching the
            // one-step-per-member advances in GetFields and GetProperties.
            int count = object2.GetType().GetProperties(getPropertyBindingFlags).Length + propertyInfos1.Length;
            foreach (FieldInfo[] fieldArray in fieldInfos1.Values)
            {
                count += fieldArray.Length;
            }
            foreach (FieldInfo[] fieldArray in fieldInfos2.Values)
            {
                count += fieldArray.Length;
            }
            progressBar.Minimum = 0;
            progressBar.Maximum = count;
            progressBar.Value = 0;
            // Shows the progress bar panel while reflection runs. It is collapsed again at the
            // end.
            splitContainer.Panel2Collapsed = false;
            Dictionary<Type, ParameterItems> items1 = GetFields(object1, parentPath);
            Dictionary<Type, ParameterItems> items2 = GetFields(object2, parentPath);
            // Items are paired only within the same runtime-type key of both dictionaries.
            foreach (Type type in items1.Keys)
            {
                listItems = null;
                // listItems is the second object's list. Matched entries are removed from it, so
                // each second-side item pairs at most once and the leftovers are added in the loop
                // after this one.
                if (items2.TryGetValue(type, out listItems))
                {
                    foreach (ParameterItem item1 in items1[type])
                    {
                        // For example, fields a and b on one side and a and c on the other give
                        // rows a (both values), b (Value1 only) and c (Value2 only).
                        int index = listItems.FindParameterItem(item1, compareFlags);
                        int status = item1.DefaultStatus;
                        // Rows added by Expand get the visible bit, except element rows, which
                        // wait for their own collection row to be expanded.
                        if (isExpand)
                        {
                            if (item1.ListIndex < 0)
                            {
                                status |= (1 << 3);
                            }
                        }
                        object[] itemArray = new object[dataTable.Columns.Count];
                        itemArray[0] = new NameString(item1.DisplayFullName);
                        itemArray[1] = item1.AttributeString;
                        itemArray[2] = item1.ReturnType;
                        itemArray[3] = item1.ParameterTypes;
                        itemArray[4] = item1.Value;
                        itemArray[6] = item1.Name;
                        itemArray[7] = item1.ParentPath;
                        itemArray[8] = item1.ListIndex;
                        itemArray[9] = status;
                        // Position 5 is left null when there is no match, and the table stores
                        // DBNull there. Expand checks for that before using Value2.
                        if (index >= 0)
                        {
                            object value2 = listItems[index].Value;
                            itemArray[5] = value2;
                            listItems.RemoveAt(index);
                        }
                        this.dataTable.Rows.Add(itemArray);
                    }
                }
            }
            // Whatever stayed unmatched in the second lists, including all items under keys absent
            // from the first object, becomes a row with only Value2.
            foreach (Type type2 in items2.Keys)
            {
                foreach (ParameterItem item2 in items2[type2])
                {
                    int status = item2.DefaultStatus;
                    if (isExpand)
                    {
                        if (item2.ListIndex < 0)
                        {
                            status |= (1 << 3);
                        }
                    }
                    object[] itemArray = new object[dataTable.Columns.Count];
                    itemArray[0] = new NameString(item2.DisplayFullName);
                    itemArray[1] = item2.AttributeString;
                    itemArray[2] = item2.ReturnType;
                    itemArray[3] = item2.ParameterTypes;
                    itemArray[4] = null;
                    itemArray[5] = item2.Value;
                    itemArray[6] = item2.Name;
                    itemArray[7] = item2.ParentPath;
                    itemArray[8] = item2.ListIndex;
                    itemArray[9] = status;
                    dataTable.Rows.Add(itemArray);
                }
            }

            // Properties are paired separately from fields, by the same match-and-remove rule.
            ParameterItems copyItems1 = GetProperties(object1, parentPath);
            ParameterItems copyItems2 = GetProperties(object2, parentPath);
            foreach (ParameterItem item3 in copyItems1)
            {
                int index = copyItems2.FindParameterItem(item3, compareFlags);
                object[] itemArray = new object[dataTable.Columns.Count];
                int status = item3.DefaultStatus;
                if (isExpand)
                {
                    if (item3.ListIndex < 0)
                    {
                        status |= (1 << 3);
                    }
                }
                itemArray[0] = new NameString(item3.DisplayFullName);
                itemArray[1] = item3.AttributeString;
                itemArray[2] = item3.ReturnType;
                itemArray[3] = item3.ParameterTypes;
                itemArray[4] = item3.Value;
                itemArray[6] = item3.Name;
                itemArray[7] = item3.ParentPath;
                itemArray[8] = item3.ListIndex;
                itemArray[9] = status;
                if (index >= 0)
                {
                    object value = copyItems2[index].Value;
                    itemArray[5] = value;
                    copyItems2.RemoveAt(index);
                }
                dataTable.Rows.Add(itemArray);
            }
            foreach (ParameterItem item4 in copyItems2)
            {
                object[] itemArray = new object[dataTable.Columns.Count];
                int status = item4.DefaultStatus;
                if (isExpand)
                {
                    if (item4.ListIndex < 0)
                    {
                        status |= (1 << 3);
                    }
                }
                itemArray[0] = new NameString(item4.DisplayFullName);
                itemArray[1] = item4.AttributeString;
                itemArray[2] = item4.ReturnType;
                itemArray[3] = item4.ParameterTypes;
                itemArray[4] = null;
                itemArray[5] = item4.Value;
                itemArray[6] = item4.Name;
                itemArray[7] = item4.ParentPath;
                itemArray[8] = item4.ListIndex;
                itemArray[9] = status;
                dataTable.Rows.Add(itemArray);
            }
            // Hides the progress panel again. It is not hidden if reflection above throws.
            splitContainer.Panel2Collapsed = true;
        }

        /// <summary>
        /// The single-object version: each field and property becomes a row with Value1 only.
        /// </summary>
        private void AddObject(object @object, string parentPath, AttributeFlags parentAttribute, bool isExpand)
        {
            Dictionary<Type, FieldInfo[]> fields = GetFieldInfos(@object);
            int length = @object.GetType().GetProperties(getPropertyBindingFlags).Length;
            foreach (FieldInfo[] infoArray in fields.Values)
            {
                length += infoArray.Length;
            }
            progressBar.Minimum = 0;
            progressBar.Maximum = length;
            progressBar.Value = 0;
            splitContainer.Panel2Collapsed = false;
            Dictionary<Type, ParameterItems> listParameterList = GetFields(@object, parentPath);
            foreach (Type type in listParameterList.Keys)
            {
                foreach (ParameterItem item in listParameterList[type])
                {
                    int status = item.DefaultStatus;
                    if (isExpand)
                    {
                        if (item.ListIndex < 0)
                        {
                            status |= (1 << 3);
                        }
                    }
                    object[] itemArray = new object[dataTable.Columns.Count];
                    itemArray[0] = new NameString(item.DisplayFullName);
                    itemArray[1] = item.AttributeString;
                    itemArray[2] = item.ReturnType;
                    itemArray[3] = item.ParameterTypes;
                    itemArray[4] = item.Value;
                    itemArray[6] = item.Name;
                    itemArray[7] = item.ParentPath;
                    itemArray[8] = item.ListIndex;
                    itemArray[9] = status;
                    dataTable.Rows.Add(itemArray);
                }
            }
            ParameterItems copyList = GetProperties(@object, parentPath);
            foreach (ParameterItem item2 in copyList)
            {
                object[] itemArray = new object[dataTable.Columns.Count];
                int status = item2.DefaultStatus;
                if (isExpand)
                {
                    if (item2.ListIndex < 0)
                    {
                        status |= (1 << 3);
                    }
                }
                itemArray[0] = new NameString(item2.DisplayFullName);
                itemArray[1] = item2.AttributeString;
                itemArray[2] = item2.ReturnType;
                itemArray[3] = item2.ParameterTypes;
                itemArray[4] = item2.Value;
                itemArray[6] = item2.Name;
                itemArray[7] = item2.ParentPath;
                itemArray[8] = item2.ListIndex;
                itemArray[9] = status;
                dataTable.Rows.Add(itemArray);
            }
            splitContainer.Panel2Collapsed = true;
        }

        /// <summary>
        /// Switches to compare mode and rebuilds the table from scratch. Previously expanded rows
        /// are dropped.
        /// </summary>
        public void SetObject(object object1, object object2, CompareFlags compareFlags)
        {
            // colReturnType is 2, and grid column 2 is value2Column, so this shows the Value2
            // column.
            dataGridView.Columns[colReturnType].Visible = true;
            this.compareFlags = compareFlags;
            isCompareMode = true;
            dataTable.Clear();
            // Loads only the top level. Nested rows are created later, when the user expands a
            // row.
            AddObject(object1, object2, "", AttributeFlags.All, false);
            if (dataGridView.RowCount >= 1)
            {
                dataGridView.CurrentCell = dataGridView.Rows[0].Cells[0];
            }
        }

        /// <summary>
        /// Switches to single mode, hides grid column 2 (Value2), and reloads the table.
        /// </summary>
        public void SetObject(object @object)
        {
            dataGridView.Columns[colReturnType].Visible = false;
            compareFlags = CompareFlags.None;
            isCompareMode = false;
            dataTable.Clear();
            AddObject(@object, "", AttributeFlags.All, false);
            if (dataGridView.RowCount >= 1)
            {
                // Find returns an index in the sorted, filtered view, which matches the grid's row
                // indexes. The "this" row is hidden when the Private filter is off, and then
                // nothing is selected.
                int rowIndex = bindingSource.Find("Name", "this");
                if ((0 <= rowIndex) && (rowIndex < dataGridView.RowCount))
                {
                    dataGridView.CurrentCell = dataGridView.Rows[rowIndex].Cells[1];
                }
            }
        }

        /// <summary>
        /// Shows the children of a row, creating them by reflection the first time. Finally it sets
        /// the expanded bit of the row.
        /// </summary>
        private void Expand(DataRow dataRow)
        {
            object[] itemArray = dataRow.ItemArray;
            if (itemArray == null)
            {
                return;
            }
            // Children store this row's full path as their ParentPath, so it is the lookup key.
            string parentPath = ((NameString)itemArray[colDisplayFullName]).strItem;
            // The path is placed into the filter expression as it is.
            DataRow[] dataRows = dataTable.Select("ParentPath='" + parentPath + "'");
            // Existing children, from an earlier expand or collection elements added up front, are
            // only marked visible by OR-ing 8 into Status. Their values are not re-read.
            if ((dataRows != null) && (dataRows.Length > 0))
            {
                for (int i = 0; i < dataRows.Length; i++)
                {
                    DataRow dataRow2 = dataRows[i];
                    object[] items = dataRow2.ItemArray;
                    items[colStatus] = (int)items[colStatus] | (1 << 3);
                    dataRow2.ItemArray = items;
                }
            }
            else if (isCompareMode && (itemArray[5] != null) && !(itemArray[5] is DBNull))
            {
                // In compare mode both sides are walked, as long as Value2 holds more than DBNull.
                AddObject(itemArray[4], itemArray[5], parentPath, AttributeFlags.All, true);
            }
            else if ((itemArray[4] != null) && !(itemArray[4] is DBNull))
            {
                // Single mode, or compare rows with only Value1, read the Value1 object alone. A
                // row with neither value gets no children but is still marked expanded.
                AddObject(itemArray[4], parentPath, AttributeFlags.All, true);
            }
            // ItemArray returns a copy, so the changed array must be assigned back for the table
            // to see the new Status.
            itemArray[colStatus] = (int)itemArray[colStatus] | (1 << 0);
            dataRow.ItemArray = itemArray;
        }

        /// <summary>
        /// Hides the descendants of a row and clears its expanded bit. Rows are kept, so a later
        /// Expand only shows them again.
        /// </summary>
        private void Collapse(DataRow dataRow)
        {
            object[] itemArray = dataRow.ItemArray;
            if (itemArray == null)
            {
                return;
            }
            string parentPath = ((NameString)itemArray[0]).strItem;
            DataRow[] dataRows;
            if (null != (dataRows = dataTable.Select("ParentPath='" + parentPath + "'")))
            {
                for (int i = 0; i < dataRows.Length; i++)
                {
                    DataRow dataRow2 = dataRows[i];
                    object[] items = dataRow2.ItemArray;
                    int status = (int)items[colStatus];
                    // Children that are expandable and expanded (bits 1 and 0 set, such as Status
                    // 11) are collapsed first, so their own subtrees get hidden too.
                    if ((((status >> 1) & 1) != 0) && ((status & 1) != 0))
                    {
                        this.Collapse(dataRow2);
                        // The recursive call replaced this row's values, so they are read again
                        // before the visible bit is cleared. Otherwise the expanded bit it cleared
                        // would come back.
                        items = dataRow2.ItemArray;
                    }
                    // -9 is every bit except bit 3, so Status 10 becomes 2 and the row drops out
                    // of the "Status>='8'" filter.
                    items[colStatus] = (int)items[colStatus] & -9;
                    dataRow2.ItemArray = items;
                }
            }
            // -2 clears bit 0 only, so a visible expanded row with Status 11 becomes 10.
            itemArray[colStatus] = (int)itemArray[colStatus] & -2;
            dataRow.ItemArray = itemArray;
        }

        /// <summary>
        /// CellMouseDown事件を表します。
        /// </summary>
        private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Handles only clicks on the expand button area of the path column. Every other click
            // is left to the grid.
            if (e.ColumnIndex < 0)
            {
                return;
            }

            int columnCount = dataGridView.ColumnCount;
            if ((e.ColumnIndex >= columnCount) || (e.RowIndex < 0))
            {
                return;
            }

            int rowCount = dataGridView.RowCount;
            if (e.RowIndex >= rowCount)
            {
                return;
            }

            DataRowView drv = dataGridView.Rows[e.RowIndex].DataBoundItem as DataRowView;
            if (drv == null)
            {
                return;
            }
            object[] items = drv.Row.ItemArray;
            if (items == null)
            {
                return;
            }

            /* クリック判定 */
            if (e.ColumnIndex == colDisplayFullName)
            {
                // Despite the name, this is the row's own full path, and its depth gives the
                // indent.
                string parentPath = ((NameString)items[0]).strItem;
                int depth = 0;
                if (!string.IsNullOrEmpty(parentPath))
                {
                    // A top-level path "\items" splits into two pieces, giving depth 0.
                    // "\items\items[0]" gives three pieces, so depth 1.
                    depth = parentPath.Split(new char[] { '\\' }).Length - 2;
                }
                // The button occupies one button width after the indent. Before scaling, a depth-1
                // row reacts when 12 < X < 26.
                if (e.Location.X > (nestTabWidth * depth))
                {
                    if (e.Location.X < (nestTabWidth * depth + expendButtonWidth))
                    {
                        int status = (int)items[colStatus];
                        // Only rows with the expandable bit respond. Bit 0 then decides between
                        // Collapse and Expand.
                        if (((status >> 1) & 1) != 0)
                        {
                            dataGridView.CurrentCell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                            if ((status & 1) != 0)
                            {
                                Collapse(drv.Row);
                            }
                            else
                            {
                                Expand(drv.Row);
                            }
                        }
                        // Forces a repaint so the plus or minus icon and the row set drawn match
                        // the new Status.
                        dataGridView.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// RowsAdded事件を表します。
        /// </summary>
        private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Attaches the custom paint handler of each cell for every new row. Cells that are not
            // custom combo box cells are left to default painting.
            for (int i = 0; i < e.RowCount; i++)
            {
                int rowIndex = e.RowIndex + i;
                var row = dataGridView.Rows[rowIndex];
                for (int j = 0; j < row.Cells.Count; j++)
                {
                    DataGridViewCustomComboBoxCell comboBox = row.Cells[j] as DataGridViewCustomComboBoxCell;
                    if (comboBox == null)
                    {
                        continue;
                    }
                    // The switch uses grid column positions: 0 is the path, 1 and 2 are the two
                    // values, 3 is the type and 4 is the blank extend column.
                    switch (j)
                    {
                        case 0:
                            comboBox.DrawItem += new DataGridViewCellPaintingEventHandler(NameCell_DrawItem);
                            break;
                        case 1:
                        case 2:
                            comboBox.DrawItem += new DataGridViewCellPaintingEventHandler(ValueCell_DrawItem);
                            break;
                        case 3:
                            comboBox.DrawItem += new DataGridViewCellPaintingEventHandler(TypeCell_DrawItem);
                            break;
                        case 4:
                            comboBox.DrawItem += new DataGridViewCellPaintingEventHandler(ExtendCell_DrawItem);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// SelectionChanged事件を表します。
        /// </summary>
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Sends the view command only for selections made by the user, and only for panels
            // created with isSelectView true.
            if (!skipEvent)
            {
                if (isSelectView)
                {
                    // The command has the form "name|guid". The grid gets focus back afterwards.
                    string command = "Cmd.Debug.DumpObjectView" + "|" + PanelGuid.ToString();
                    MainForm.OnCommand(command);
                    dataGridView.Select();
                }
            }
        }

        /// <summary>
        /// ColumnDividerDoubleClick事件を表します。
        /// </summary>
        private void DataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e)
        {
            if (e.ColumnIndex < 0)
            {
                return;
            }

            int columnCount = dataGridView.ColumnCount;
            if ((e.ColumnIndex >= columnCount))
            {
                return;
            }

            // Fill columns size themselves, so the double click is left to the grid's default
            // handling.
            if (dataGridView.Columns[e.ColumnIndex].AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
            {
                return;
            }

            // The header text sets the minimum width, with 4 pixels of padding.
            Size size = ControlPaint.MeasureTextItem(dataGridView.Columns[e.ColumnIndex].HeaderText, dataGridView.Font);
            size.Width = size.Width + 4;

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                DataGridViewCell cell = row.Cells[e.ColumnIndex];
                string text = "";
                int marginLeft = 0;
                // Only the path and type columns measure their cell text. Other columns measure an
                // empty string and keep the header width.
                switch (e.ColumnIndex)
                {
                    case 0:
                        text = NameCell_GetText(row, out marginLeft);
                        break;
                    case 3:
                        text = GetTypeName(cell.Value as Type);
                        break;
                }
                Size textSize = ControlPaint.MeasureTextItem(text, dataGridView.Font);
                textSize.Width = textSize.Width + 4;
                // Path cells add their indent and button width, so deeper rows need a wider
                // column.
                textSize.Width = textSize.Width + marginLeft;
                if (size.Width < textSize.Width)
                {
                    size.Width = textSize.Width;
                }
            }
            dataGridView.Columns[e.ColumnIndex].Width = size.Width;
            // Marks the event handled so the grid's default auto-size does not replace the
            // computed width.
            e.Handled = true;
        }

        /// <summary>
        /// Returns the text to draw in the path cell and, through marginLeft, how far it is pushed
        /// right for indent and expand button.
        /// </summary>
        private string NameCell_GetText(DataGridViewRow row, out int marginLeft)
        {
            if (!(row.DataBoundItem is DataRowView drv))
            {
                marginLeft = 0;
                return "";
            }
            object[] itemArray = drv.Row.ItemArray;
            if (itemArray == null)
            {
                marginLeft = 0;
                return "";
            }
            string str = itemArray[0].ToString();
            // Removes the "|Property" marker, so "Count|Property" is drawn as "Count".
            int pos = str.LastIndexOf('|');
            if (pos >= 0)
            {
                str = str.Substring(0, pos);
            }
            string path = ((((NameString)itemArray[colDisplayFullName]).strItem));
            int cnt = 0;
            if (!string.IsNullOrEmpty(path))
            {
                // Same depth rule as in DataGridView_CellMouseDown, so drawing and hit testing
                // line up.
                cnt = path.Split(new char[] { '\\' }).Length - 2;
            }
            int indentSize = nestTabWidth * cnt;
            // Before scaling, a depth-1 row has marginLeft 14 + 12 = 26.
            marginLeft = expendButtonWidth + indentSize;
            return str;
        }

        /// <summary>
        /// Draws the path text after the indent, then a plus or minus box in the button slot for
        /// expandable rows.
        /// </summary>
        private void NameCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            Color color = default(Color);
            Color color2 = default(Color);
            // A null font means the text should not be drawn here, and the default painting is
            // left in place.
            Font font = GetTextColorAndStyle(sender, e, ref color, ref color2);
            if (font != null)
            {
                DataGridViewCell cell;
                cell = sender as DataGridViewCell;
                if (cell == null)
                {
                    return;
                }
                if (!(cell.OwningRow.DataBoundItem is DataRowView drv))
                {
                    return;
                }
                object[] itemArray = drv.Row.ItemArray;
                if (itemArray == null)
                {
                    return;
                }

                int marginLeft = 0;
                string str = NameCell_GetText(cell.OwningRow, out marginLeft);
                Rectangle tBounds = e.CellBounds;
                // The text rectangle starts after the margin. The button is then placed relative
                // to this shifted rectangle.
                tBounds.X = tBounds.X + marginLeft;
                tBounds.Width = tBounds.Width - marginLeft;
                ControlPaint.DrawTextItem(e.Graphics, str, font, tBounds, color, color2);
                {
                    //展開ボタン
                    int status = (int)itemArray[colStatus];
                    if (((status >> 1) & 1) != 0)
                    {
                        int isExpanded = (status & 1);
                        // Before scaling, ex is (14-10)/2 - 14 = -12, which puts the icon 2 pixels
                        // into the button slot that lies left of the text.
                        int ex = (expendButtonWidth - DpiHelper.ToDevice(10)) / 2 - expendButtonWidth;
                        int px = tBounds.X + ex;
                        // Centres the icon vertically. In a 16-pixel row, ey is (16-11)/2 = 2.
                        int ey = (tBounds.Height - DpiHelper.ToDevice(11)) / 2;
                        int py = tBounds.Y + ey;
                        if (isExpanded != 0)
                        {
                            ControlPaint.DrawMinusBoxIcon(e.Graphics, color, color2, px, py);
                        }
                        else
                        {
                            ControlPaint.DrawPlusBoxIcon(e.Graphics, color, color2, px, py);
                        }
                    }
                }
                // Handled prevents the default painting from drawing over the custom text.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Draws a value as its ToString text. It highlights uint and PartsID values, and in
        /// compare mode colours values that differ.
        /// </summary>
        private void ValueCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            Color color = default(Color);
            Color color2 = default(Color);
            Font font = GetTextColorAndStyle(sender, e, ref color, ref color2);
            if (font != null)
            {
                string str = "";
                if (e.Value != null)
                {
                    str = e.Value.ToString();
                }

                DataGridViewCell cell = sender as DataGridViewCell;
                if (cell == null)
                {
                    return;
                }

                if (!(cell.OwningRow.DataBoundItem is DataRowView drv))
                {
                    return;
                }
                object[] itemArray = drv.Row.ItemArray;
                if (itemArray == null)
                {
                    return;
                }

                // Position 2 is the ReturnType. A uint, or a type whose name is
                // "ValleLia.Tools.PartsID", is drawn bold in the HotTrack colour.
                if (((itemArray[2] == (object)typeof(uint)) || ((itemArray[2]).ToString() == "ValleLia.Tools.PartsID")))
                {
                    color = System.Drawing.SystemColors.HotTrack;
                    font = new Font(font, FontStyle.Bold);
                }
                Rectangle bounds;
                // Colouring applies only in compare mode with the colour button checked. The
                // button's handler only repaints the grid.
                if (isCompareMode && compareColorTextButton.Checked)
                {
                    object value1 = itemArray[4];
                    object value2 = itemArray[5];
                    // Unequal values that are near, such as close doubles or Points, are drawn
                    // dark magenta. Any other difference is drawn red.
                    if (!IsEqualsObjects(value1, value2))
                    {
                        if (IsNearObjects(value1, value2) == true)
                        {
                            color = Color.FromKnownColor(KnownColor.DarkMagenta);
                        }
                        else
                        {
                            color = Color.FromKnownColor(KnownColor.Red);
                        }
                    }
                }
                bounds = e.CellBounds;
                ControlPaint.DrawTextItem(e.Graphics, str, font, bounds, color, color2);
                e.Handled = true;
            }
        }

        private void TypeCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            Color color = default(Color);
            Color color2 = default(Color);
            Font font = GetTextColorAndStyle(sender, e, ref color, ref color2);
            if (font != null)
            {
                string typeName = GetTypeName(e.Value as Type);
                Rectangle bounds = e.CellBounds;
                ControlPaint.DrawTextItem(e.Graphics, typeName, font, bounds, color, color2);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Paints the extend column with blank text, so the cell shows background only.
        /// </summary>
        private void ExtendCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            Color color = default(Color);
            Color color2 = default(Color);
            Font font = GetTextColorAndStyle(sender, e, ref color, ref color2);
            if (font != null)
            {
                Rectangle bounds = e.CellBounds;
                string emptyText = "";
                ControlPaint.DrawTextItem(e.Graphics, emptyText, font, bounds, color, color2);
                e.Handled = true;
            }
        }

        private void UpdateButton_ButtonClick(object sender, EventArgs e)
        {
            // Uses the null-conditional call, so the click does nothing when no handler is
            // attached.
            this.UpdateButtonClicked?.Invoke(sender, e);
        }

        private void OpenButton_ButtonClick(object sender, EventArgs e)
        {
            // Asks the main form to open a file for this panel. The drop handler sends the same
            // command with the path added.
            string command = "Cmd.Debug.DumpFile" + "|" + PanelGuid.ToString();
            MainForm.OnCommand(command);
            dataGridView.Select();
        }

        private void FunctionButton_ButtonClick(object sender, EventArgs e)
        {
            // Sends the method command with this panel's GUID and then returns focus to the grid.
            string command = "Cmd.Debug.DumpObjectMethod" + "|" + PanelGuid.ToString();
            MainForm.OnCommand(command);
            dataGridView.Select();
        }

        private void FilterValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Suppresses the selection command while the new filter rearranges the rows.
            skipEvent = true;
            FilterCheckButton_CheckedChange(this, null);
            skipEvent = false;
        }

        /// <summary>
        /// Rebuilds the whole BindingSource filter from the three buttons and the name text each
        /// time anything changes.
        /// </summary>
        private void FilterCheckButton_CheckedChange(object sender, EventArgs e)
        {
            bool isShowPublic = publicCheckButton.Checked;
            bool isShowPrivate = privateCheckButton.Checked;
            bool isShowStatic = staticCheckButton.Checked;
            // Status uses only bits 0, 1 and 3, so Status >= 8 holds exactly when the visible bit
            // is set.
            string filterStr = "( Status>='8' )";
            // With Public off and Static off the clause is "(Attribute not like '*Public*' AND
            // Attribute not like '*Static*')". The checks before each term decide whether " AND "
            // is needed.
            if (!isShowPublic || !isShowPrivate || !isShowStatic)
            {
                filterStr += " AND (";
                if (!isShowPublic)
                {
                    filterStr += "Attribute not like '*Public*'";
                }
                if (!isShowPrivate)
                {
                    if (!isShowPublic)
                    {
                        filterStr += " AND ";
                    }
                    filterStr += "Attribute not like '*Private*'";
                }
                if (!isShowStatic)
                {
                    // Private is included here. With Public and Private both off, both earlier
                    // terms exist, and a single " AND " still separates Static from them.
                    if (!isShowPublic || !isShowPrivate)
                    {
                        filterStr += " AND ";
                    }
                    filterStr += "Attribute not like '*Static*'";
                }
                filterStr += ")";
            }
            filterStr += " AND Attribute not like '*Method*'";
            string valueStr = "";
            if (!string.IsNullOrEmpty(filterValueBox.Value))
            {
                // Matches anywhere in the Name column. Special characters are escaped first, so
                // typing "*" finds names containing a literal asterisk.
                valueStr += "Name like '*" + EscapeLikeValue(filterValueBox.Value) + "*'";
            }
            if (!string.IsNullOrEmpty(valueStr))
            {
                bindingSource.Filter = filterStr + " AND " + valueStr;
            }
            else
            {
                bindingSource.Filter = filterStr;
            }
        }

        /// <summary>
        /// Makes user text safe inside a LIKE pattern within single quotes. "a*b'" becomes
        /// "a[*]b''".
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '*':
                    case '%':
                    case '[':
                    case ']':
                        builder.Append('[').Append(c).Append(']');
                        break;
                    case '\'':
                        builder.Append("''");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }

        private void CompareOptionButton_CheckedChange(object sender, EventArgs e)
        {
            dataGridView.Invalidate();
        }

        private void DumpObjectPanel2_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped file is used. Its path becomes the third '|' field of the
            // command.
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (0 < files.Length)
            {
                string filePath = files[0];
                string command = "Cmd.Debug.DumpFile" + "|" + PanelGuid.ToString() + "|" + filePath;
                MainForm.OnCommand(command);
                dataGridView.Select();
            }
        }

        private void DumpObjectPanel2_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileArray = e.Data.GetData(DataFormats.FileDrop) as string[];
                // The copy effect is offered only when every dropped path is an existing file. A
                // dropped directory fails File.Exists and leaves the effect unset.
                for (int i = 0; i < fileArray.Length; i++)
                {
                    if (!File.Exists(fileArray[i]))
                    {
                        return;
                    }
                }
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Invokes a method by name through reflection and reports success instead of throwing.
        /// types picks the overload.
        /// </summary>
        public static bool CallMethod(object @object, string name, Type[] types, ref object value, params object[] arguments)
        {
            return CallMethodEx(@object, name, types, ref value, ref arguments);
        }

        public static bool CallMethod(object @object, string name, ref object value, params object[] arguments)
        {
            // Passing null types means only a parameterless overload is looked up.
            return CallMethod(@object, name, null, ref value, arguments);
        }

        /// <summary>
        /// Looks for the method on the runtime type and then on each base type. It returns true
        /// with the return value in value after the first invoke that does not throw, and false for
        /// a null object or when no invoke succeeds.
        /// </summary>
        public static bool CallMethodEx(object @object, string name, Type[] types, ref object value, ref object[] arguments)
        {
            if (@object == null)
            {
                return false;
            }
            Type currentType = @object.GetType();
            // Walking BaseType also reaches private methods declared on base classes, which a
            // lookup on the derived type alone does not return.
            while (currentType != null)
            {
                // メソッド情報の取得(typeは引数で得たオブジェクトのタイプ)
                MethodInfo method;
                if (types != null)
                {
                    method = currentType.GetMethod(name, getFieldBindingFlags, null, types, null);
                }
                else
                {
                    // An empty type array asks for the overload with no parameters.
                    Type[] arguments2 = new Type[0];
                    method = currentType.GetMethod(name, getFieldBindingFlags, null, arguments2, null);
                }
                if ((method != null) && (method.Name == name))
                {
                    bool isSuccess = false;
                    try
                    {
                        // Invoke writes out and ref results back into the arguments array, which
                        // the caller passes by ref. A void method leaves value null.
                        value = method.Invoke(@object, arguments);
                        isSuccess = true;
                    }
                    catch (Exception)
                    {}
                    if (isSuccess == true)
                    {
                        return true;
                    }
                }
                // A thrown exception is swallowed, and the search continues with the base type.
                currentType = currentType.BaseType;
            }
            return false;
        }

        /// <summary>
        /// オブジェクトのプロパティ、フィールドを使って値を取得する　指定されたリストの先頭の名前を使う
        /// </summary>
        public static bool GetParameter(object @object, List<string> names, ref object value)
        {
            // Only the first name is used. A null or empty list fails immediately.
            if ((null == names) || (0 == names.Count))
            {
                return false;
            }
            return GetParameter(@object, names[0], null, null, ref value);
        }

        /// <summary>
        /// オブジェクトのプロパティ、フィールドを使って値を取得する
        /// </summary>
        public static bool GetParameter(object @object, string name, ref object value)
        {
            return GetParameter(@object, name, null, null, ref value);
        }

        /// <summary>
        /// 引数の型を指定してオブジェクトのプロパティ、フィールドを使って値を取得する
        /// </summary>
        public static bool GetParameter(object @object, string name, Type returnType, Type[] parameterTypes, ref object value)
        {
            // Reads a property or field by name, optionally with an index such as "items[2]", on
            // the type and each base type. It returns true only when the value found is not null.
            if (@object == null)
            {
                return false;
            }
            // "items[2]" is split into the member name "items" and index 2. A name with "[" but no
            // "]" is cut at the bracket and keeps index -1.
            string nameEx = name;
            int index = -1;
            int pos = name.IndexOf('[');
            if (pos >= 0)
            {
                int pos2 = name.IndexOf(']');
                if (pos2 >= 0)
                {
                    string numStr = name.Substring(pos + 1, pos2 - pos - 1);
                    index = ValleLia.Math.StringConvert.ToInt32(numStr);
                }
                nameEx = name.Substring(0, pos);
            }
            Type currentType = @object.GetType();
            while (currentType != null)
            {
                PropertyInfo prop;
                // プロパティ情報の取得(typeは引数で得たオブジェクトのタイプ)
                if ((returnType == null) && (parameterTypes == null))
                {
                    // Without type information the plain name lookup is used. Otherwise the
                    // overload that takes return and parameter types is used.
                    prop = currentType.GetProperty(nameEx, getFieldBindingFlags);
                }
                else
                {
                    prop = currentType.GetProperty(nameEx, getFieldBindingFlags, null, returnType, parameterTypes, null);
                }
                // Properties are tried first. A field with the same name is looked up on the same
                // type only when the property gives no usable value.
                if ((prop != null) && (prop.CanRead == true))
                {
                    if (prop.Name == nameEx)
                    {
                        try
                        {
                            object targetObj = prop.GetValue(@object, null);
                            value = targetObj;
                            // An index applies only to IEnumerable values. Any other value is
                            // returned as it is and the index is ignored.
                            if ((index != -1) && (targetObj != null))
                            {
                                if (targetObj is IEnumerable ienum)
                                {
                                    int curIndex = 0;
                                    IEnumerator enumerator = ienum.GetEnumerator();
                                    // MoveNext runs before the index check. For index 2 the loop
                                    // stops on the third element, so Current is the element at
                                    // position 2.
                                    while (enumerator.MoveNext() && (curIndex < index))
                                    {
                                        curIndex++;
                                    }
                                    if ((enumerator != null) && (enumerator.Current != null))
                                    {
                                        value = enumerator.Current;
                                    }
                                    else
                                    {
                                        value = null;
                                    }
                                }
                            }
                            // A null result counts as not found, so the search goes on to the
                            // field and then to the base types.
                            if (value != null)
                            {
                                return true;
                            }
                        }
                        catch (Exception)
                        {}
                    }
                }
                // Fields get the same index handling as properties above.
                FieldInfo field = currentType.GetField(nameEx, getFieldBindingFlags);
                if ((field != null) && (field.Name == nameEx))
                {
                    try
                    {
                        object targetObj = field.GetValue(@object);
                        value = targetObj;
                        if ((index != -1) && (targetObj != null))
                        {
                            if (targetObj is IEnumerable ienum)
                            {
                                int curIndex = 0;
                                IEnumerator enumerator = ienum.GetEnumerator();
                                while (enumerator.MoveNext() && (curIndex < index))
                                {
                                    curIndex++;
                                }
                                if ((enumerator != null) && (enumerator.Current != null))
                                {
                                    value = enumerator.Current;
                                }
                                else
                                {
                                    value = null;
                                }
                            }
                        }
                        if (value != null)
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {}
                }
                // Base types are searched so that private members declared on them can be reached.
                currentType = currentType.BaseType;
            }
            return false;
        }
        #endregion
    }
}
