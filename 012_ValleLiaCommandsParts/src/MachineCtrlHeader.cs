/*
 * Edits the settings of a header spot part: name and purpose, body length, size and height, leg
 * count, size and positions, flange and base plate sizes, and four lists of tappings for the
 * upper, lower, front and back sides. Values come in from a SettingsProvider through
 * SetSpotPartsParameters, or from application parameters under a key prefix through
 * AcquireParameters. They go out through GetSpotPartsParameters and UpdateParameters. Each side
 * keeps a List of TappingData that SetTappingControl sorts by distance and copies into that side's
 * grid, so a grid row index always equals a list index for the add, edit and delete paths. The
 * started flag is cleared while loading and set at the end, so DrawPreviewImage and the grid
 * change handler stay idle until every control is filled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ComboBoxWithHeadline = ValleLia.Forms.Controls.ComboBoxWithHeadline;
using TextBoxWithHeadline = ValleLia.Forms.Controls.TextBoxWithHeadline;
using DataGridView = ValleLia.Forms.Controls.DataGridView;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// SpotPartsControl の概要の説明です。
    /// </summary>
    public class MachineCtrlHeader : SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
    {
        #region タッピング用データクラス

        /// <summary>
        /// タッピングの情報を保持するクラス
        /// </summary>
        public class TappingData
        {
            /// <summary>
            /// Type key for this tapping. It is one of the TappingTypeKey strings, or the value
            /// that valueList2 maps from a name picked in the grid. PartsPath compares it against
            /// the eight keys, so any other text leads to an empty folder path.
            /// </summary>
            public string TypeName;
            /// <summary>
            /// Length shown in grid column 3. New tappings start at three quarters of the body
            /// size, e.g. 300 for a body size of 400.
            /// </summary>
            public double Length;
            /// <summary>
            /// Size shown in the column 2 combo cell, whose choices come from the item IDs in the
            /// folder named by PartsPath.
            /// </summary>
            public double Size;
            /// <summary>
            /// Absolute position along the header body. The side's list is kept sorted by it. The
            /// grid shows it in column 5 and the gap from the previous tapping in column 4.
            /// </summary>
            public double Distance;

            /// <summary>
            /// タッピング部品フォルダのパス
            /// タイプ名からつくる
            /// </summary>
            public string PartsPath
            {
                // Maps TypeName to the folder ID of its parts folder through a fixed chain of
                // comparisons. Null, empty or unknown names give an empty string.
                // SetDataGridSizeComboBox loads size choices from this folder.
                // GetSpotPartsParameters stores this path as the tapping type, and GetTypeName
                // maps it back on load.
                get
                {
                    PartsID partsID;
                    if (this.TypeName == TappingTypeKey01)
                    {
                        partsID = PartsID.GetWeldF5KFolderPartsID();
                    }
                    else if (this.TypeName == TappingTypeKey02)
                    {
                        partsID = PartsID.GetWeldF10KFolderPartsID();
                    }
                    else if (this.TypeName == TappingTypeKey03)
                    {
                        partsID = PartsID.GetWeldThickF10KFolderPartsID();
                    }
                    else if (this.TypeName == TappingTypeKey04)
                    {
                        partsID = PartsID.GetWeldF16KFolderPartsID();
                    }
                    else if (this.TypeName == TappingTypeKey05)
                    {
                        partsID = PartsID.GetWeldF20KFolderPartsID();
                    }
                    else if (this.TypeName == TappingTypeKey06)
                    {
                        partsID = PartsID.GetWeldF40KFolderPartsID();
                    }
                    else if (this.TypeName == TappingTypeKey07)
                    {
                        partsID = PartsID.GetWeldF63KFolderPartsID();
                    }
                    else if (this.TypeName == TappingTypeKey08)
                    {
                        partsID = PartsID.GetWedgeSocketFolderPartsID();
                    }
                    else
                    {
                        partsID = null;
                    }
                    return (partsID == null) ? "" : partsID.FolderFullID;
                }
            }

            /// <summary>
            /// Copies all four fields. ChangeTappingCount uses it so that an added tapping starts
            /// with the type, size and length of the last one.
            /// </summary>
            public void Copy(TappingData source)
            {
                this.TypeName = source.TypeName;
                this.Length = source.Length;
                this.Size = source.Size;
                this.Distance = source.Distance;
            }
        }

        #endregion

        #region 定数 ======================================================

        /// <summary>
        /// コントロール上のタッピングのキー文字列
        /// </summary>
        private const string TappingTypeKey01 = "フランジ JIS5K";
        /// <summary>
        /// TappingTypeKey02 is the fallback type. GetTypeName returns it for empty or unmatched
        /// paths, AcquireParameters uses it as the default, and ChangeTappingCount gives it to the
        /// first new tapping on any tab except the lower one.
        /// </summary>
        private const string TappingTypeKey02 = "フランジ JIS10K";
        private const string TappingTypeKey03 = "フランジ 薄形JIS10K";
        private const string TappingTypeKey04 = "フランジ JIS16K";
        private const string TappingTypeKey05 = "フランジ JIS20K";
        private const string TappingTypeKey06 = "フランジ JIS40K";
        private const string TappingTypeKey07 = "フランジ JIS63K";
        /// <summary>
        /// The default type for the first new tapping on the lower tab, both in AddTapping and in
        /// ChangeTappingCount.
        /// </summary>
        private const string TappingTypeKey08 = "鉄ソケット";

        #endregion

        #region プライベート メンバ変数 =====================================================

        /// <summary>
        /// Tab index 0 to 3 selects upper, lower, front and back. AddTapping, DelTapping,
        /// ChangeTappingCount and the count handler all pick their list, grid or count combo from
        /// SelectedIndex.
        /// </summary>
        private TabControl tabControl1;

        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;

        private PictureBox pictureBox1;
        private TextBoxWithHeadline textBoxWithHeadlineName;

        private Button buttonDelTapU;
        private Button buttonAddTapU;
        /// <summary>
        /// Each tapping grid has six columns: 0 is the row number (read-only), 1 the type combo, 2
        /// the size combo, 3 the length, 4 the interval from the previous tapping, and 5 the
        /// absolute distance (read-only). TappingChanged and SetTappingControl address cells by
        /// these indexes.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridViewTappingU;

        private ValleLia.Forms.Controls.DataGridView dataGridViewTappingD;

        private ValleLia.Forms.Controls.DataGridView dataGridViewTappingF;

        private ValleLia.Forms.Controls.DataGridView dataGridViewTappingB;

        private Button buttonDelTapD;
        private Button buttonAddTapD;

        private Button buttonDelTapF;
        private Button buttonAddTapF;

        private Button buttonDelTapB;
        private Button buttonAddTapB;

        private ComboBoxWithHeadline comboBoxWithHeadlineDirection;
        private ComboBoxWithHeadline comboBoxWithHeadlineCategory;
        private ComboBoxWithHeadline comboBoxWithHeadlinePurpose;
        private ComboBoxWithHeadline comboBoxWithHeadlineLegCount;
        private Button buttonEditLeg;
        private ComboBoxWithHeadline comboBoxWithHeadlineBodyLength;
        private ComboBoxWithHeadline comboBoxWithHeadlineBodySize;
        private ComboBoxWithHeadline comboBoxWithHeadlineHeight;
        private ComboBoxWithHeadline comboBoxWithHeadlineLegSize;

        /// <summary>
        /// Count combos offer 0 to 10. A new value makes comboBoxWithHeadlineTapCount_TextChanged
        /// add or remove tappings and respace them.
        /// </summary>
        private ComboBoxWithHeadline comboBoxWithHeadlineTapCountU;
        private ComboBoxWithHeadline comboBoxWithHeadlineTapCountD;
        private ComboBoxWithHeadline comboBoxWithHeadlineTapCountF;
        private ComboBoxWithHeadline comboBoxWithHeadlineTapCountB;

        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private TabControl tabControl2;
        private TabPage tabPage5;
        private TabPage tabPage6;
        private PictureBox pictureBox2;
        private Panel panel1;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;
        private int indexSelBefore;
        /// <summary>
        /// Leg positions along the body. Loading rebuilds them from stored values or evenly spread
        /// defaults, and the edit dialog's list replaces them on OK.
        /// </summary>
        private List<double> legs;
        private List<TappingData> tappingsU;
        private List<TappingData> tappingsD;
        private List<TappingData> tappingsF;
        private List<TappingData> tappingsB;
        /// <summary>
        /// True when leg positions count as set, and only then does GetSpotPartsParameters write
        /// them. A change of the leg count clears it, and buttonEditLeg_Click then regenerates
        /// default positions.
        /// </summary>
        private bool legSettinged = false;
        /// <summary>
        /// Flange size becomes body size plus 100 whenever the body size text changes. The leg
        /// dialog can override it, along with the other flange and plate values.
        /// </summary>
        private double flangeSize;
        private double flangeDepth;
        /// <summary>
        /// Plate size becomes twice the leg size whenever the leg size text changes.
        /// </summary>
        private double plateSize;
        private double plateDepth;
        /// <summary>
        /// False during loading. DrawPreviewImage and TappingChanged do nothing until it is true,
        /// so filling controls neither draws previews from half-set values nor writes grid edits
        /// back to the lists.
        /// </summary>
        private bool started = false;
        /// <summary>
        /// Upper grid columns in display order are Column4, Column6, Column5, Column7, Column9 and
        /// Column10. Column6 is the type combo and Column5 the size combo.
        /// </summary>
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewComboBoxColumn Column6;
        private DataGridViewComboBoxColumn Column5;
        private DataGridViewTextBoxColumn Column7;
        private DataGridViewTextBoxColumn Column9;
        private DataGridViewTextBoxColumn Column10;
        /// <summary>
        /// Lower grid columns in display order are 1, 3, 2, 4, 6 and 7. Column 3 is the type combo
        /// and column 2 the size combo.
        /// </summary>
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

        private DataGridViewComboBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewComboBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        /// <summary>
        /// This is the first column of the front grid, whose columns run 8, 10, 9, 11, 13 and 14.
        /// Column 10 is the type combo and column 9 the size combo.
        /// </summary>
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;

        private DataGridViewComboBoxColumn dataGridViewTextBoxColumn10;
        private DataGridViewComboBoxColumn dataGridViewTextBoxColumn9;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn13;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn14;
        /// <summary>
        /// This is the first column of the back grid, whose columns run 15, 17, 16, 18, 20 and 21.
        /// Column 17 is the type combo and column 16 the size combo.
        /// </summary>
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn15;

        private DataGridViewComboBoxColumn dataGridViewTextBoxColumn17;
        private DataGridViewComboBoxColumn dataGridViewTextBoxColumn16;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn18;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn20;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn21;
        /// <summary>
        /// Cached PreviewKeyDown delegates, one per grid, so the same instance can be removed and
        /// added again each time an editing control is shown.
        /// </summary>
        private PreviewKeyDownEventHandler previewKeyDownDelegateU;
        private PreviewKeyDownEventHandler previewKeyDownDelegateD;
        private PreviewKeyDownEventHandler previewKeyDownDelegateF;
        private PreviewKeyDownEventHandler previewKeyDownDelegateB;
        /// <summary>
        /// Value list that maps tapping type display names to stored values and back. When the
        /// application has none it is replaced by an empty list, so later lookups always have an
        /// object to call.
        /// </summary>
        private ValueList valueList2;
        /// <summary>
        /// Purpose list for the language chosen in Arg. CreateSelectedLanguageDefaultName reads
        /// default names from it, so LoadSelectedLanguagePurposeList must run before that method.
        /// </summary>
        private PurposeList selectedLangPurposeList;  // 選択されたコントロールの言語のPurposeList

        #endregion

        #region Constructor & Destructor =================================================

        /// <summary>
        /// SpotPartsControl のコンストラクタ
        /// </summary>
        public MachineCtrlHeader()
        {
            // Set true only after every step below succeeds. If anything throws first, the finally
            // block disposes the base control.
            bool initializing = false;
            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.legs = new List<double>();
                this.tappingsU = new List<TappingData>();
                this.tappingsD = new List<TappingData>();
                this.tappingsF = new List<TappingData>();
                this.tappingsB = new List<TappingData>();

                #region 方向の設定

                ValueList valueLists;

                string key = "View";
                // Direction names come from the "View" value list. DrawPreviewImage later looks up
                // the same list by the selected name to get direction and elevation.
                valueLists = ValleLia.Application.ValueLists[key];

                foreach (ValueListItem valueList in valueLists)
                {
                    this.comboBoxWithHeadlineDirection.Items.Add(valueList.Name);
                }

                #endregion

                #region 脚の数

                // Leg count choices run from 2 to 6.
                for (int i = 2; i < 7; i++)
                    this.comboBoxWithHeadlineLegCount.Items.Add(i);

                #endregion

                #region ヘッダ部分

                // Preset body lengths run from 1000 to 6000 in steps of 500. The combo holds a
                // Double, which the loaders set directly through ValueDouble.
                this.comboBoxWithHeadlineBodyLength.Items.AddRange(new object[] { 1000.0, 1500.0, 2000.0,
                        2500.0, 3000.0, 3500.0, 4000.0, 4500.0, 5000.0, 5500.0, 6000.0});

                // Body size presets run from 300 to 800 in steps of 50.
                this.comboBoxWithHeadlineBodySize.Items.AddRange(new object[]{300.0, 350.0, 400.0, 450.0,
                        500.0, 550.0, 600.0, 650.0, 700.0, 750.0, 800.0});

                // Height presets run from 1000 to 1500 in steps of 50.
                this.comboBoxWithHeadlineHeight.Items.AddRange(new object[] {1000.0, 1050.0, 1100.0, 1150.0, 1200.0, 
                        1250.0, 1300.0, 1350.0, 1400.0, 1450.0, 1500.0});

                #endregion

                #region 脚の部分

                // Leg size presets. Each change of this combo also sets plateSize to twice the
                // value.
                this.comboBoxWithHeadlineLegSize.Items.AddRange(new object[] { 150.0, 200.0, 250.0, 300.0 });

                #endregion

                #region タッピングの部分

                // タッピングの部品
                this.valueList2 = ValleLia.Application.ValueLists["MachineCtrlHeader.Kind"];

                ValueList vl;
                // All four grids get the same type names in their type column.
                if (this.valueList2 != null)
                {
                    this.Column6.Items.AddRange(this.valueList2.GetNameArray());
                    vl = this.valueList2;
                    this.dataGridViewTextBoxColumn3.Items.AddRange(vl.GetNameArray());
                    ValueList vl2 = this.valueList2;
                    this.dataGridViewTextBoxColumn10.Items.AddRange(vl2.GetNameArray());
                    ValueList vl3 = this.valueList2;
                    this.dataGridViewTextBoxColumn17.Items.AddRange(vl3.GetNameArray());
                }
                else
                {
                    this.valueList2 = new ValueList();
                }

                #endregion

                #region タッピング数の部分 

                // Each side allows 0 to 10 tappings through its count combo.
                for (int i = 0; i < 11; i++)
                {
                    this.comboBoxWithHeadlineTapCountU.Items.Add(i);
                    this.comboBoxWithHeadlineTapCountD.Items.Add(i);
                    this.comboBoxWithHeadlineTapCountF.Items.Add(i);
                    this.comboBoxWithHeadlineTapCountB.Items.Add(i);
                }

                #endregion

                // GC.KeepAlive(this) keeps this instance reachable up to the call. The same call
                // closes most methods in this class.
                GC.KeepAlive(this);
                initializing = true;
            }
            finally
            {
                // コンストラクタの最後まで到達してなかったら、Disposeする
                if (!initializing) base.Dispose(true);
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        /// <exclude/>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineCtrlHeader));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.comboBoxWithHeadlineTapCountU = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.buttonDelTapU = new System.Windows.Forms.Button();
            this.buttonAddTapU = new System.Windows.Forms.Button();
            this.dataGridViewTappingU = new ValleLia.Forms.Controls.DataGridView();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.comboBoxWithHeadlineTapCountD = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.buttonDelTapD = new System.Windows.Forms.Button();
            this.buttonAddTapD = new System.Windows.Forms.Button();
            this.dataGridViewTappingD = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.comboBoxWithHeadlineTapCountF = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.buttonDelTapF = new System.Windows.Forms.Button();
            this.buttonAddTapF = new System.Windows.Forms.Button();
            this.dataGridViewTappingF = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn10 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn13 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn14 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.comboBoxWithHeadlineTapCountB = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.buttonDelTapB = new System.Windows.Forms.Button();
            this.buttonAddTapB = new System.Windows.Forms.Button();
            this.dataGridViewTappingB = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumn15 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn17 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn16 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn18 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn20 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn21 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.comboBoxWithHeadlineDirection = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.buttonEditLeg = new System.Windows.Forms.Button();
            this.comboBoxWithHeadlineLegSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineHeight = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineBodySize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineBodyLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineLegCount = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlinePurpose = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineCategory = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.textBoxWithHeadlineName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTappingU)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTappingD)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTappingF)).BeginInit();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTappingB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPage6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();

            //
            // tabControl1
            //
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            //
            // tabPage1
            //
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.comboBoxWithHeadlineTapCountU);
            this.tabPage1.Controls.Add(this.buttonDelTapU);
            this.tabPage1.Controls.Add(this.buttonAddTapU);
            this.tabPage1.Controls.Add(this.dataGridViewTappingU);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            //
            // comboBoxWithHeadlineTapCountU
            //
            resources.ApplyResources(this.comboBoxWithHeadlineTapCountU, "comboBoxWithHeadlineTapCountU");
            this.comboBoxWithHeadlineTapCountU.Name = "comboBoxWithHeadlineTapCountU";
            this.comboBoxWithHeadlineTapCountU.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineTapCountU.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineTapCount_TextChanged);
            //
            // buttonDelTapU
            //
            resources.ApplyResources(this.buttonDelTapU, "buttonDelTapU");
            this.buttonDelTapU.Name = "buttonDelTapU";
            this.buttonDelTapU.UseVisualStyleBackColor = true;
            this.buttonDelTapU.Click += new System.EventHandler(this.buttonDelTapU_Click);
            //
            // buttonAddTapU
            //
            resources.ApplyResources(this.buttonAddTapU, "buttonAddTapU");
            this.buttonAddTapU.Name = "buttonAddTapU";
            this.buttonAddTapU.UseVisualStyleBackColor = true;
            this.buttonAddTapU.Click += new System.EventHandler(this.buttonAddTapU_Click);
            //
            // dataGridViewTappingU
            //
            resources.ApplyResources(this.dataGridViewTappingU, "dataGridViewTappingU");
            this.dataGridViewTappingU.AllowUserToAddRows = false;
            this.dataGridViewTappingU.AllowUserToDeleteRows = false;
            this.dataGridViewTappingU.AllowUserToResizeRows = false;
            this.dataGridViewTappingU.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewTappingU.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTappingU.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column4,
            this.Column6,
            this.Column5,
            this.Column7,
            this.Column9,
            this.Column10});
            this.dataGridViewTappingU.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Disabled;
            this.dataGridViewTappingU.MultiSelect = false;
            this.dataGridViewTappingU.Name = "dataGridViewTappingU";
            this.dataGridViewTappingU.NotSelectColumns = null;
            this.dataGridViewTappingU.RowHeadersVisible = false;
            this.dataGridViewTappingU.RowsDownButton = null;
            this.dataGridViewTappingU.RowsUpButton = null;
            this.dataGridViewTappingU.RowTemplate.Height = 21;
            this.dataGridViewTappingU.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewTappingU.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewTapping_DataError);
            this.dataGridViewTappingU.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTappingU_CellDoubleClick);
            this.dataGridViewTappingU.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewU_EditingControlShowing);
            this.dataGridViewTappingU.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTappingU_CellValueChanged);
            //
            // Column4
            //
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // Column6
            //
            this.Column6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column6.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.Column6, "Column6");
            this.Column6.Name = "Column6";
            this.Column6.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            //
            // Column5
            //
            this.Column5.AutoComplete = false;
            this.Column5.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            //
            // Column7
            //
            this.Column7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column7, "Column7");
            this.Column7.Name = "Column7";
            this.Column7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // Column9
            //
            this.Column9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column9, "Column9");
            this.Column9.Name = "Column9";
            this.Column9.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // Column10
            //
            this.Column10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column10, "Column10");
            this.Column10.Name = "Column10";
            this.Column10.ReadOnly = true;
            this.Column10.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.comboBoxWithHeadlineTapCountD);
            this.tabPage2.Controls.Add(this.buttonDelTapD);
            this.tabPage2.Controls.Add(this.buttonAddTapD);
            this.tabPage2.Controls.Add(this.dataGridViewTappingD);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            //
            // comboBoxWithHeadlineTapCountD
            //
            resources.ApplyResources(this.comboBoxWithHeadlineTapCountD, "comboBoxWithHeadlineTapCountD");
            this.comboBoxWithHeadlineTapCountD.Name = "comboBoxWithHeadlineTapCountD";
            this.comboBoxWithHeadlineTapCountD.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineTapCountD.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineTapCount_TextChanged);
            //
            // buttonDelTapD
            //
            resources.ApplyResources(this.buttonDelTapD, "buttonDelTapD");
            this.buttonDelTapD.Name = "buttonDelTapD";
            this.buttonDelTapD.UseVisualStyleBackColor = true;
            this.buttonDelTapD.Click += new System.EventHandler(this.buttonDelTapD_Click);
            //
            // buttonAddTapD
            //
            resources.ApplyResources(this.buttonAddTapD, "buttonAddTapD");
            this.buttonAddTapD.Name = "buttonAddTapD";
            this.buttonAddTapD.UseVisualStyleBackColor = true;
            this.buttonAddTapD.Click += new System.EventHandler(this.buttonAddTapD_Click);
            //
            // dataGridViewTappingD
            //
            resources.ApplyResources(this.dataGridViewTappingD, "dataGridViewTappingD");
            this.dataGridViewTappingD.AllowUserToAddRows = false;
            this.dataGridViewTappingD.AllowUserToDeleteRows = false;
            this.dataGridViewTappingD.AllowUserToResizeRows = false;
            this.dataGridViewTappingD.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewTappingD.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTappingD.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn4,
            this.dataGridViewTextBoxColumn6,
            this.dataGridViewTextBoxColumn7});
            this.dataGridViewTappingD.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Disabled;
            this.dataGridViewTappingD.Name = "dataGridViewTappingD";
            this.dataGridViewTappingD.NotSelectColumns = null;
            this.dataGridViewTappingD.RowHeadersVisible = false;
            this.dataGridViewTappingD.RowsDownButton = null;
            this.dataGridViewTappingD.RowsUpButton = null;
            this.dataGridViewTappingD.RowTemplate.Height = 21;
            this.dataGridViewTappingD.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTappingD.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewTapping_DataError);
            this.dataGridViewTappingD.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTappingD_CellDoubleClick);
            this.dataGridViewTappingD.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTappingD_CellValueChanged);
            this.dataGridViewTappingD.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewD_EditingControlShowing);
            //
            // dataGridViewTextBoxColumn1
            //
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // dataGridViewTextBoxColumn3
            //
            this.dataGridViewTextBoxColumn3.AutoComplete = false;
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn3.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.True;

            //
            // dataGridViewTextBoxColumn2
            //
            this.dataGridViewTextBoxColumn2.AutoComplete = false;
            this.dataGridViewTextBoxColumn2.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            //
            // dataGridViewTextBoxColumn4
            //
            this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // dataGridViewTextBoxColumn6
            //
            this.dataGridViewTextBoxColumn6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn6, "dataGridViewTextBoxColumn6");
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            this.dataGridViewTextBoxColumn6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // dataGridViewTextBoxColumn7
            //
            this.dataGridViewTextBoxColumn7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn7, "dataGridViewTextBoxColumn7");
            this.dataGridViewTextBoxColumn7.Name = "dataGridViewTextBoxColumn7";
            this.dataGridViewTextBoxColumn7.ReadOnly = true;
            this.dataGridViewTextBoxColumn7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // tabPage3
            //
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.comboBoxWithHeadlineTapCountF);
            this.tabPage3.Controls.Add(this.buttonDelTapF);
            this.tabPage3.Controls.Add(this.buttonAddTapF);
            this.tabPage3.Controls.Add(this.dataGridViewTappingF);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            //
            // comboBoxWithHeadlineTapCountF
            //
            resources.ApplyResources(this.comboBoxWithHeadlineTapCountF, "comboBoxWithHeadlineTapCountF");
            this.comboBoxWithHeadlineTapCountF.Name = "comboBoxWithHeadlineTapCountF";
            this.comboBoxWithHeadlineTapCountF.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineTapCountF.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineTapCount_TextChanged);
            //
            // buttonDelTapF
            //
            resources.ApplyResources(this.buttonDelTapF, "buttonDelTapF");
            this.buttonDelTapF.Name = "buttonDelTapF";
            this.buttonDelTapF.UseVisualStyleBackColor = true;
            this.buttonDelTapF.Click += new System.EventHandler(this.buttonDelTapF_Click);
            //
            // buttonAddTapF
            //
            resources.ApplyResources(this.buttonAddTapF, "buttonAddTapF");
            this.buttonAddTapF.Name = "buttonAddTapF";
            this.buttonAddTapF.UseVisualStyleBackColor = true;
            this.buttonAddTapF.Click += new System.EventHandler(this.buttonAddTapF_Click);
            //
            // dataGridViewTappingF
            //
            resources.ApplyResources(this.dataGridViewTappingF, "dataGridViewTappingF");
            this.dataGridViewTappingF.AllowUserToAddRows = false;
            this.dataGridViewTappingF.AllowUserToDeleteRows = false;
            this.dataGridViewTappingF.AllowUserToResizeRows = false;
            this.dataGridViewTappingF.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewTappingF.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTappingF.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn8,
            this.dataGridViewTextBoxColumn10,
            this.dataGridViewTextBoxColumn9,
            this.dataGridViewTextBoxColumn11,
            this.dataGridViewTextBoxColumn13,
            this.dataGridViewTextBoxColumn14});
            this.dataGridViewTappingF.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Disabled;
            this.dataGridViewTappingF.Name = "dataGridViewTappingF";
            this.dataGridViewTappingF.NotSelectColumns = null;
            this.dataGridViewTappingF.RowHeadersVisible = false;
            this.dataGridViewTappingF.RowsDownButton = null;
            this.dataGridViewTappingF.RowsUpButton = null;
            this.dataGridViewTappingF.RowTemplate.Height = 21;
            this.dataGridViewTappingF.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTappingF.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewTapping_DataError);
            this.dataGridViewTappingF.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTappingF_CellDoubleClick);
            this.dataGridViewTappingF.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewF_EditingControlShowing);
            this.dataGridViewTappingF.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTappingF_CellValueChanged);
            //
            // dataGridViewTextBoxColumn8
            //
            resources.ApplyResources(this.dataGridViewTextBoxColumn8, "dataGridViewTextBoxColumn8");
            this.dataGridViewTextBoxColumn8.Name = "dataGridViewTextBoxColumn8";
            this.dataGridViewTextBoxColumn8.ReadOnly = true;
            this.dataGridViewTextBoxColumn8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // dataGridViewTextBoxColumn10
            //
            this.dataGridViewTextBoxColumn10.AutoComplete = false;
            this.dataGridViewTextBoxColumn10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn10.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn10, "dataGridViewTextBoxColumn10");
            this.dataGridViewTextBoxColumn10.Name = "dataGridViewTextBoxColumn10";
            this.dataGridViewTextBoxColumn10.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            //
            // dataGridViewTextBoxColumn9
            //
            this.dataGridViewTextBoxColumn9.AutoComplete = false;
            this.dataGridViewTextBoxColumn9.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn9, "dataGridViewTextBoxColumn9");
            this.dataGridViewTextBoxColumn9.Name = "dataGridViewTextBoxColumn9";
            this.dataGridViewTextBoxColumn9.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            //
            // dataGridViewTextBoxColumn11
            //
            this.dataGridViewTextBoxColumn11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn11, "dataGridViewTextBoxColumn11");
            this.dataGridViewTextBoxColumn11.Name = "dataGridViewTextBoxColumn11";
            this.dataGridViewTextBoxColumn11.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // dataGridViewTextBoxColumn13
            //
            this.dataGridViewTextBoxColumn13.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn13, "dataGridViewTextBoxColumn13");
            this.dataGridViewTextBoxColumn13.Name = "dataGridViewTextBoxColumn13";
            this.dataGridViewTextBoxColumn13.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // dataGridViewTextBoxColumn14
            //
            this.dataGridViewTextBoxColumn14.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;

            resources.ApplyResources(this.dataGridViewTextBoxColumn14, "dataGridViewTextBoxColumn14");
            this.dataGridViewTextBoxColumn14.Name = "dataGridViewTextBoxColumn14";
            this.dataGridViewTextBoxColumn14.ReadOnly = true;
            this.dataGridViewTextBoxColumn14.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // tabPage4
            //
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Controls.Add(this.comboBoxWithHeadlineTapCountB);
            this.tabPage4.Controls.Add(this.buttonDelTapB);
            this.tabPage4.Controls.Add(this.buttonAddTapB);
            this.tabPage4.Controls.Add(this.dataGridViewTappingB);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            //
            // comboBoxWithHeadlineTapCountB
            //
            resources.ApplyResources(this.comboBoxWithHeadlineTapCountB, "comboBoxWithHeadlineTapCountB");
            this.comboBoxWithHeadlineTapCountB.Name = "comboBoxWithHeadlineTapCountB";
            this.comboBoxWithHeadlineTapCountB.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineTapCountB.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineTapCount_TextChanged);
            //
            // buttonDelTapB
            //
            resources.ApplyResources(this.buttonDelTapB, "buttonDelTapB");
            this.buttonDelTapB.Name = "buttonDelTapB";
            this.buttonDelTapB.UseVisualStyleBackColor = true;
            this.buttonDelTapB.Click += new System.EventHandler(this.buttonDelTapB_Click);
            //
            // buttonAddTapB
            //
            resources.ApplyResources(this.buttonAddTapB, "buttonAddTapB");
            this.buttonAddTapB.Name = "buttonAddTapB";
            this.buttonAddTapB.UseVisualStyleBackColor = true;
            this.buttonAddTapB.Click += new System.EventHandler(this.buttonAddTapB_Click);
            //
            // dataGridViewTappingB
            //
            resources.ApplyResources(this.dataGridViewTappingB, "dataGridViewTappingB");
            this.dataGridViewTappingB.AllowUserToAddRows = false;
            this.dataGridViewTappingB.AllowUserToDeleteRows = false;
            this.dataGridViewTappingB.AllowUserToResizeRows = false;
            this.dataGridViewTappingB.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewTappingB.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTappingB.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn15,
            this.dataGridViewTextBoxColumn17,
            this.dataGridViewTextBoxColumn16,
            this.dataGridViewTextBoxColumn18,
            this.dataGridViewTextBoxColumn20,
            this.dataGridViewTextBoxColumn21});
            this.dataGridViewTappingB.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Disabled;
            this.dataGridViewTappingB.Name = "dataGridViewTappingB";
            this.dataGridViewTappingB.NotSelectColumns = null;
            this.dataGridViewTappingB.RowHeadersVisible = false;
            this.dataGridViewTappingB.RowsDownButton = null;
            this.dataGridViewTappingB.RowsUpButton = null;
            this.dataGridViewTappingB.RowTemplate.Height = 21;
            this.dataGridViewTappingB.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTappingB.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewTapping_DataError);
            this.dataGridViewTappingB.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTappingB_CellDoubleClick);
            this.dataGridViewTappingB.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewB_EditingControlShowing);
            this.dataGridViewTappingB.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTappingB_CellValueChanged);
            //
            // dataGridViewTextBoxColumn15
            //
            resources.ApplyResources(this.dataGridViewTextBoxColumn15, "dataGridViewTextBoxColumn15");
            this.dataGridViewTextBoxColumn15.Name = "dataGridViewTextBoxColumn15";
            this.dataGridViewTextBoxColumn15.ReadOnly = true;
            this.dataGridViewTextBoxColumn15.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // dataGridViewTextBoxColumn17
            //
            this.dataGridViewTextBoxColumn17.AutoComplete = false;
            this.dataGridViewTextBoxColumn17.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn17.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn17, "dataGridViewTextBoxColumn17");
            this.dataGridViewTextBoxColumn17.Name = "dataGridViewTextBoxColumn17";
            this.dataGridViewTextBoxColumn17.Resizable = System.Windows.Forms.DataGridViewTriState.True;

            //
            // dataGridViewTextBoxColumn16
            //
            this.dataGridViewTextBoxColumn16.AutoComplete = false;
            this.dataGridViewTextBoxColumn16.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn16, "dataGridViewTextBoxColumn16");
            this.dataGridViewTextBoxColumn16.Name = "dataGridViewTextBoxColumn16";
            this.dataGridViewTextBoxColumn16.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            //
            // dataGridViewTextBoxColumn18
            //
            this.dataGridViewTextBoxColumn18.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn18, "dataGridViewTextBoxColumn18");
            this.dataGridViewTextBoxColumn18.Name = "dataGridViewTextBoxColumn18";
            this.dataGridViewTextBoxColumn18.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // dataGridViewTextBoxColumn20
            //
            this.dataGridViewTextBoxColumn20.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn20, "dataGridViewTextBoxColumn20");
            this.dataGridViewTextBoxColumn20.Name = "dataGridViewTextBoxColumn20";
            this.dataGridViewTextBoxColumn20.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // dataGridViewTextBoxColumn21
            //
            this.dataGridViewTextBoxColumn21.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn21, "dataGridViewTextBoxColumn21");
            this.dataGridViewTextBoxColumn21.Name = "dataGridViewTextBoxColumn21";
            this.dataGridViewTextBoxColumn21.ReadOnly = true;
            this.dataGridViewTextBoxColumn21.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // pictureBox1
            //
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.SizeChanged += new System.EventHandler(this.pictureBox1_SizeChanged);
            //
            // comboBoxWithHeadlineDirection
            //
            resources.ApplyResources(this.comboBoxWithHeadlineDirection, "comboBoxWithHeadlineDirection");
            this.comboBoxWithHeadlineDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineDirection.Name = "comboBoxWithHeadlineDirection";
            this.comboBoxWithHeadlineDirection.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineDirection_SelectedIndexChanged);
            //
            // buttonEditLeg
            //
            resources.ApplyResources(this.buttonEditLeg, "buttonEditLeg");
            this.buttonEditLeg.Name = "buttonEditLeg";
            this.buttonEditLeg.UseVisualStyleBackColor = true;
            this.buttonEditLeg.Click += new System.EventHandler(this.buttonEditLeg_Click);
            //
            // comboBoxWithHeadlineLegSize
            //
            resources.ApplyResources(this.comboBoxWithHeadlineLegSize, "comboBoxWithHeadlineLegSize");
            this.comboBoxWithHeadlineLegSize.Name = "comboBoxWithHeadlineLegSize";
            this.comboBoxWithHeadlineLegSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineLegSize.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineLegSize_TextChanged);
            //
            // comboBoxWithHeadlineHeight
            //
            resources.ApplyResources(this.comboBoxWithHeadlineHeight, "comboBoxWithHeadlineHeight");
            this.comboBoxWithHeadlineHeight.Name = "comboBoxWithHeadlineHeight";
            this.comboBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineHeight.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineHeight_TextChanged);
            //
            // comboBoxWithHeadlineBodySize
            //
            resources.ApplyResources(this.comboBoxWithHeadlineBodySize, "comboBoxWithHeadlineBodySize");
            this.comboBoxWithHeadlineBodySize.Name = "comboBoxWithHeadlineBodySize";
            this.comboBoxWithHeadlineBodySize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineBodySize.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineBodySize_TextChanged);
            //
            // comboBoxWithHeadlineBodyLength
            //
            resources.ApplyResources(this.comboBoxWithHeadlineBodyLength, "comboBoxWithHeadlineBodyLength");
            this.comboBoxWithHeadlineBodyLength.Name = "comboBoxWithHeadlineBodyLength";
            this.comboBoxWithHeadlineBodyLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineBodyLength.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineBodyLength_TextChanged);
            //
            // comboBoxWithHeadlineLegCount
            //
            resources.ApplyResources(this.comboBoxWithHeadlineLegCount, "comboBoxWithHeadlineLegCount");
            this.comboBoxWithHeadlineLegCount.Name = "comboBoxWithHeadlineLegCount";
            this.comboBoxWithHeadlineLegCount.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineLegCount.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineLegCount_TextChanged);
            //
            // comboBoxWithHeadlinePurpose
            //
            resources.ApplyResources(this.comboBoxWithHeadlinePurpose, "comboBoxWithHeadlinePurpose");
            this.comboBoxWithHeadlinePurpose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlinePurpose.Name = "comboBoxWithHeadlinePurpose";
            this.comboBoxWithHeadlinePurpose.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlinePurpose_SelectedIndexChanged);
            //
            // comboBoxWithHeadlineCategory
            //
            resources.ApplyResources(this.comboBoxWithHeadlineCategory, "comboBoxWithHeadlineCategory");
            this.comboBoxWithHeadlineCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineCategory.Name = "comboBoxWithHeadlineCategory";
            this.comboBoxWithHeadlineCategory.SelectedValueChanged += new System.EventHandler(this.comboBoxWithHeadlineCategory_SelectedIndexChanged);
            this.comboBoxWithHeadlineCategory.SelectedIndexChanged += this.comboBoxWithHeadlineCategory_SelectedIndexChanged;
            //
            // textBoxWithHeadlineName
            //
            resources.ApplyResources(this.textBoxWithHeadlineName, "textBoxWithHeadlineName");
            this.textBoxWithHeadlineName.Name = "textBoxWithHeadlineName";
            //
            // groupBox1
            //
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineLegCount);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineLegSize);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            //
            // groupBox2
            //
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineBodyLength);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineBodySize);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineHeight);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            //
            // groupBox3
            //
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.textBoxWithHeadlineName);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadlinePurpose);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadlineCategory);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            //
            // tabControl2
            //
            resources.ApplyResources(this.tabControl2, "tabControl2");
            this.tabControl2.Controls.Add(this.tabPage5);
            this.tabControl2.Controls.Add(this.tabPage6);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            //
            // tabPage5
            //
            resources.ApplyResources(this.tabPage5, "tabPage5");
            this.tabPage5.BackColor = System.Drawing.Color.White;
            this.tabPage5.Controls.Add(this.panel1);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.UseVisualStyleBackColor = true;
            //
            // panel1
            //
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.comboBoxWithHeadlineDirection);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Name = "panel1";
            //
            // tabPage6
            //
            resources.ApplyResources(this.tabPage6, "tabPage6");
            this.tabPage6.BackColor = System.Drawing.Color.White;
            this.tabPage6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabPage6.Controls.Add(this.pictureBox2);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.UseVisualStyleBackColor = true;
            //
            // pictureBox2
            //
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            //
            // this
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControl2);
            this.Controls.Add(this.buttonEditLeg);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.tabControl1);
            this.Name = "MachineCtrlHeader";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTappingU)).EndInit();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTappingD)).EndInit();
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTappingF)).EndInit();
            this.tabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTappingB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.tabControl2.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabPage6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region プライベート メソッド

        /// <summary>
        /// 二つのタッピングデータを距離で比較する
        /// </summary>
        /// <param name="tap1">タッピングデータ１</param>
        /// <param name="tap2">タッピングデータ２</param>
        /// <returns>比較結果</returns>
        private static int CompareTapping(TappingData tap1, TappingData tap2)
        {
            // Sorts in ascending order of Distance, and SetTappingControl sorts each side with it.
            // List.Sort is not stable, so tappings at an equal distance may swap order.
            return tap1.Distance.CompareTo(tap2.Distance);
        }

        #endregion

        #region オーバーライドメソッド =============================================

        /// <summary>
        /// Shows the image from the base class GetImage in the second picture box, while the first
        /// one holds the live preview.
        /// </summary>
        public override void OnInitializeCtrl()
        {
            this.pictureBox2.Image = this.GetImage();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// スポット部品作成のパラメータをサプライヤで取得する
        /// </summary>
        /// <returns></returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // The name and the header and leg sizes are copied as combo text strings. The flange
            // and plate values are written as doubles from the fields.
            SettingsProvider c = new SettingsProvider();

            string key;

            // 名称
            key = "名称";
            c.set_String(key, this.textBoxWithHeadlineName.Text);

            // ヘッダの幅
            string key2 = "ヘッダの幅";
            c.set_String(key2, this.comboBoxWithHeadlineBodyLength.Text);

            // ヘッダのサイズ
            string key3 = "ヘッダのサイズ";
            c.set_String(key3, this.comboBoxWithHeadlineBodySize.Text);

            // ヘッダの高さ
            string key4 = "ヘッダの高さ";
            c.set_String(key4, this.comboBoxWithHeadlineHeight.Text);

            // ヘッダの脚サイズ
            string key5 = "脚のサイズ";
            c.set_String(key5, this.comboBoxWithHeadlineLegSize.Text);

            // ヘッダのフランジサイズ
            c.set_Double("ヘッダのフランジサイズ", this.flangeSize);

            // ヘッダのフランジ厚
            c.set_Double("ヘッダのフランジ厚", this.flangeDepth);

            // ヘッダのベースプレートサイズ
            c.set_Double("ベースプレートのサイズ", this.plateSize);

            // ヘッダのベースプレート厚
            c.set_Double("ベースプレートの厚み", this.plateDepth);

            // ヘッダの脚の数
            string key22 = "脚の数";
            c.set_String(key22, this.comboBoxWithHeadlineLegCount.Text);

            // Leg keys are the label followed by the index, starting at 0. They are written only
            // when legSettinged is true.
            if (this.legSettinged)
            {
                if (this.legs != null)
                {
                    for (var i = 0; i < legs.Count; i++)
                    {
                        double legDistance = legs[i];
                        string str1 = "脚の位置";
                        c.set_String($"{str1}{i}", legDistance.ToString());
                    }
                }

            }

            // 用途
            key = "用途";
            // Stores the purpose value name, not the displayed text. GetPurposeValue falls back to
            // a fixed purpose when the category or purpose is not found.
            c.set_String(key, this.GetPurposeValue(this.comboBoxWithHeadlineCategory.Text, this.comboBoxWithHeadlinePurpose.Text));

            // Side suffixes in upper, lower, front and back order, aligned with the list array
            // below. Each key is label plus suffix plus index, e.g. the second upper tapping's
            // distance is stored under the position label followed by "(上)1".
            String[] strArray = new String[] { "(上)", "(下)", "(前)", "(後)" };

            List<TappingData>[] tappingArray = new List<TappingData>[] { this.tappingsU, this.tappingsD, this.tappingsF, this.tappingsB };

            for (int index = 0; index < 4; ++index)
            {
                int count1 = tappingArray[index].Count;
                String str1 = strArray[index];
                string str2 = "タッピングの数";
                // The count is written as text even when zero, so loaders read 0 and leave that
                // side empty.
                c.set_String(str2 + str1, count1.ToString());
                if (0 < tappingArray[index].Count)
                {
                    for (int count2 = 0; count2 < tappingArray[index].Count; count2++)
                    {
                        double distance = tappingArray[index][count2].Distance;
                        string str3 = "タッピングの位置";
                        c.set_Double($"{str3}{strArray[index]}{count2}", distance);

                        var tapData1 = tappingArray[index];
                        var str4 = strArray[index];
                        string str5 = "タッピングの種類";
                        // The type is stored as the parts folder path, not as TypeName.
                        // SetSpotPartsParameters maps it back through GetTypeName.
                        c.set_String($"{str5}{str4}{count2}", tapData1[count2].PartsPath);

                        double size = tappingArray[index][count2].Size;
                        var str7 = strArray[index];
                        string str8 = "タッピングのサイズ";
                        c.set_Double($"{str8}{str7}{count2}", size);

                        double length = (double)tappingArray[index][count2].Length;
                        var str9 = strArray[index];
                        string str10 = "タッピングの長さ";
                        c.set_Double($"{str10}{str9}{count2}", length);
                    }
                }
            }
            GC.KeepAlive(this);
            return c;
        }

        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            ComboBoxWithHeadline[] controlArray;

            int index;

            string value2 = null;

            List<TappingData>[] tappingsArray;

            // Cleared first so the control events fired while the controls below are filled
            // neither draw previews nor rewrite the tapping lists.
            this.started = false;
            value2 = string.Empty;

            string key2;

            string value;

            // 用途
            string purposeName = @params.GetString("用途", "冷温水(往)");
            // GetCategory returns the category display name and puts the purpose display name in
            // value2. The category handler is called directly to refill the purpose list before
            // the purpose text is set.
            this.comboBoxWithHeadlineCategory.Text = this.GetCategory(purposeName, ref value2);
            this.comboBoxWithHeadlineCategory_SelectedIndexChanged(null, null);
            this.comboBoxWithHeadlinePurpose.Text = value2;

            // 名称
            key2 = "名称";
            // The name is set after the purpose because the purpose selection handler overwrites
            // the name with a generated default.
            this.textBoxWithHeadlineName.Text = (string)@params.GetString(key2, this.CreateSelectedLanguageDefaultName());

            //ヘッダの幅
            key2 = "ヘッダの幅";
            // Defaults used when a key is missing are length 2000, size 300, height 800, leg size
            // 200 and 2 legs.
            this.comboBoxWithHeadlineBodyLength.ValueDouble = (double)@params.GetDouble(key2, 2000);

            // ヘッダのサイズ
            key2 = "ヘッダのサイズ";
            this.comboBoxWithHeadlineBodySize.ValueDouble = (double)@params.GetDouble(key2, 300);

            // ヘッダの高さ
            key2 = "ヘッダの高さ";
            this.comboBoxWithHeadlineHeight.ValueDouble = (double)@params.GetDouble(key2, 800);

            // ヘッダの脚サイズ
            key2 = "脚のサイズ";
            this.comboBoxWithHeadlineLegSize.ValueDouble = (double)@params.GetDouble(key2, 200);

            // ヘッダの脚の数
            key2 = "脚の数";
            this.comboBoxWithHeadlineLegCount.ValueInteger = (int)@params.GetInt32(key2, 2);

            // ヘッダのフランジサイズ
            this.flangeSize = (double)@params.GetDouble("ヘッダのフランジサイズ", 400);

            // ヘッダのフランジ厚
            this.flangeDepth = (double)@params.GetDouble("ヘッダのフランジ厚", 20);

            // ヘッダのベースプレートサイズ
            this.plateSize = (double)@params.GetDouble("ベースプレートのサイズ", 300);

            // ヘッダのベースプレート厚
            this.plateDepth = (double)@params.GetDouble("ベースプレートの厚み", 10);

            // The list is cleared before rebuilding. A stored position wins; otherwise legs spread
            // from 15% to 85% of the body length. E.g. a length of 2000 with 3 legs gives 300,
            // 1000 and 1700, and a single leg sits at the middle.
            this.legs.Clear();

            // 脚の位置
            double bodyLength = this.comboBoxWithHeadlineBodyLength.ValueDouble;
            int legCount = this.comboBoxWithHeadlineLegCount.ValueInteger;

            for (int i = 0; i < legCount; i++)
            {
                if (legCount == 1)
                {
                    this.legs.Add((double)@params.GetDouble($"脚の位置{i}", bodyLength * 0.5));
                }
                else
                {
                    this.legs.Add((double)@params.GetDouble($"脚の位置{i}", bodyLength * 0.7 / (legCount - 1) * i + bodyLength * 0.15));
                }
                // Set inside the loop, so it becomes true only when at least one leg is added.
                this.legSettinged = true;
            }

            // 位置方向
            this.comboBoxWithHeadlineDirection.SelectedIndex = 1;
            bool existTapping = false;

            // タッピング配列の値を初期化
            // タッピング[　上　下　前　後　]

            //値は内部で作成し、記号は表示に使用
            String[] strArray2 = new String[] { "(上)", "(下)", "(前)", "(後)" };

            // List<TappingData>[] はタッピング『クラス』
            tappingsArray = new List<TappingData>[] { this.tappingsU, this.tappingsD, this.tappingsF, this.tappingsB };

            // ComboBoxWithHeadline[] は『削除』あるいは『追加』の対象

            controlArray = new ComboBoxWithHeadline[] { this.comboBoxWithHeadlineTapCountU, this.comboBoxWithHeadlineTapCountD, 
                                              this.comboBoxWithHeadlineTapCountF, this.comboBoxWithHeadlineTapCountB };

            // For each side, this clears the list, reads its count and each tapping, rebuilds the
            // grid, and then sets the count combo to the same count.
            for ( index = 0; index < 4; ++index)
            {
                tappingsArray[index].Clear();

                var str1 = strArray2[index];
                string str2 = "タッピングの数";
                int count = (int)@params.GetInt32($"{str2}{str1}", 0);

                if (0 < count)
                {
                    existTapping = true;

                    for (int i = 0; i < count; i++)
                    {
                        TappingData tapData = new TappingData();

                        //各タッピング
                        var str3 = strArray2[index];
                        string str4 = "タッピングの位置";
                        tapData.Distance = (double)@params.GetDouble($"{str4}{str3}{i}", 0);

                        value = "";
                        var str5 = strArray2[index];
                        string str6 = "タッピングの種類";
                        // The stored value is a folder path. GetTypeName turns it back into a type
                        // key and gives TappingTypeKey02 when the path is empty or unknown.
                        tapData.TypeName = this.GetTypeName((string)@params.GetString($"{str6}{str5}{i}", value));

                        var str7 = strArray2[index];
                        string str8 = "タッピングのサイズ";
                        tapData.Size = (double)@params.GetDouble($"{str8}{str7}{i}", 0);

                        var str9 = strArray2[index];
                        string str10 = "タッピングの長さ";
                        tapData.Length = (double)@params.GetDouble($"{str10}{str9}{i}", 0);

                        tappingsArray[index].Add(tapData);
                    }
                }
                this.SetTappingControl(index);
                controlArray[index].ValueInteger = count;
            }

            // When no side has a tapping and the part is not being edited, the upper side gets
            // four tappings spaced by ChangeTappingCount.
            if (!existTapping && !Arg.IsEdit)
            {
                // ヘッダではタッピングのデフォルトは４箇所指定しておきたい
                this.comboBoxWithHeadlineTapCountU.ValueInteger = 4;

                DataGridView grid;

                List<TappingData> tapClass;
                grid = this.dataGridViewTappingU;
                tapClass = this.tappingsU;

                ChangeTappingCount(tapClass, grid, comboBoxWithHeadlineTapCountU.ValueInteger);
            }
            // Set before drawing, since DrawPreviewImage does nothing while started is false.
            this.started = true;
            this.DrawPreviewImage();
        }

        public override PartsItem GetPartsItem()
        {
            //パーツフォルダの取得
            PartsFolder partsFolder = this.Arg.SelectPartsFolder;

            //アイテム数
            if (partsFolder != null && partsFolder.Count > 0)
            {
                // Returns the first item of the selected parts folder. A missing or empty folder
                // gives null.
                foreach (string itemID in partsFolder.ItemIDs)
                {
                    //指定したＩＤのアイテムを選択
                    PartsItem partsItem = partsFolder.GetPartsItem(itemID);
                    GC.KeepAlive(this);
                    return partsItem;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        #endregion

        #region パラメータ

        /// <summary>
        /// prmKey から始まるパラメータをすべて読み込んで設定する。
        /// 指定されたキーのパラメータが無い場合か、値が無効な場合はデフォルト値がセットされる。
        /// </summary>
        /// <param name="prmKey">パラメータのキー</param>
        public override void AcquireParameters(string prmKey)
        {
            this.started = false;
            this.SetCategoryComboBox(); // カテゴリはこの処理を行ってから値を設定する
            // Loaded here because CreateSelectedLanguageDefaultName, used for the name default
            // below, reads this list.
            this.LoadSelectedLanguagePurposeList(); // コントロールの言語に応じたPurposeList取得

            String key, value;

            // 言語を意識して修正
            key = String.Concat(prmKey, "Category");
            value = "空調配管";
            // Keys are prmKey plus a fixed English suffix. The category handler is called directly
            // to refill the purposes before the purpose text is set.
            this.comboBoxWithHeadlineCategory.Text = ValleLia.Application.Parameters.GetString(key, value);
            this.comboBoxWithHeadlineCategory_SelectedIndexChanged(null, null);

            key = String.Concat(prmKey, "Purpose");
            value = "冷温水(往)";
            this.comboBoxWithHeadlinePurpose.Text = ValleLia.Application.Parameters.GetString(key, value);

            // 言語を意識して修正
            key = String.Concat(prmKey, "Name");
            // The name comes after the purpose, since the purpose handler overwrites it.
            this.textBoxWithHeadlineName.Text = ValleLia.Application.Parameters.GetString(key, this.CreateSelectedLanguageDefaultName());

            key = String.Concat(prmKey, "BodyLength");
            this.comboBoxWithHeadlineBodyLength.ValueDouble = ValleLia.Application.Parameters.GetDouble(key, 2000);

            key = String.Concat(prmKey, "BodySize");
            this.comboBoxWithHeadlineBodySize.ValueDouble = ValleLia.Application.Parameters.GetDouble(key, 300);

            key = String.Concat(prmKey, "Height");
            this.comboBoxWithHeadlineHeight.ValueDouble = ValleLia.Application.Parameters.GetDouble(key, 800);

            key = String.Concat(prmKey, "LegSize");
            this.comboBoxWithHeadlineLegSize.ValueDouble = ValleLia.Application.Parameters.GetDouble(key, 200);

            key = String.Concat(prmKey, "LegCount");
            this.comboBoxWithHeadlineLegCount.ValueInteger = ValleLia.Application.Parameters.GetInt32(key, 2);

            key = String.Concat(prmKey, "FlangeSize");
            this.flangeSize = ValleLia.Application.Parameters.GetDouble(key, 400);

            key = String.Concat(prmKey, "FlangeDepth");
            this.flangeDepth = ValleLia.Application.Parameters.GetDouble(key, 20);

            key = String.Concat(prmKey, "PlateSize");
            this.plateSize = ValleLia.Application.Parameters.GetDouble(key, 300);

            key = String.Concat(prmKey, "PlateDepth");
            this.plateDepth = ValleLia.Application.Parameters.GetDouble(key, 10);

            key = String.Concat(prmKey, "LegSettinged");
            // Unlike SetSpotPartsParameters, the flag is restored from the stored value here
            // rather than being set by the leg loop.
            this.legSettinged = ValleLia.Application.Parameters.GetBoolean(key, false);

            this.legs.Clear();
            double bodyLength = this.comboBoxWithHeadlineBodyLength.ValueDouble;
            int legCount = this.comboBoxWithHeadlineLegCount.ValueInteger;

            for (int i = 0; i < legCount; i++)
            {
                if (legCount == 1)
                {
                    key = String.Concat(prmKey, "LegDistance");
                    // Uses the same default spread as SetSpotPartsParameters: 15% to 85% of the
                    // body length, or the middle for a single leg.
                    this.legs.Add(ValleLia.Application.Parameters.GetDouble($"{key}{i}", bodyLength * 0.5));
                }
                else
                {
                    key = String.Concat(prmKey, "LegDistance");
                    this.legs.Add(ValleLia.Application.Parameters.GetDouble($"{key}{i}", bodyLength * 0.7 / (legCount - 1) * i + bodyLength * 0.15));
                }
            }

            // 位置方向
            this.comboBoxWithHeadlineDirection.SelectedIndex = 1;
            bool existTapping = false;

            // タッピング配列の値を初期化
            // タッピング[　上　下　前　後　]
            String[] strArray = new String[] { "(上)", "(下)", "(前)", "(後)" };

            // List<TappingData>[] はタッピング『クラス』
            List<TappingData>[] tappingArray = new List<TappingData>[] { this.tappingsU, this.tappingsD, this.tappingsF, this.tappingsB };

            // ComboBoxWithHeadline[] は『削除』あるいは『追加』の対象
            ComboBoxWithHeadline[] ctrlArray = new ComboBoxWithHeadline[] { this.comboBoxWithHeadlineTapCountU, this.comboBoxWithHeadlineTapCountD, 
                                              this.comboBoxWithHeadlineTapCountF, this.comboBoxWithHeadlineTapCountB };

            // Tapping keys here carry no prmKey prefix. They use the same label, side suffix and
            // index that UpdateParameters writes.
            for (int index = 0; index < 4; ++index)
            {
                tappingArray[index].Clear();

                String str1 = strArray[index];
                string str2 = "タッピングの数";
                int count = ValleLia.Application.Parameters.GetInt32($"{str2}{str1}", 0);

                if (0 < count)
                {
                    existTapping = true;

                    for (int i = 0; i < count; i++)
                    {
                        TappingData tapData = new TappingData();

                        //各タッピング
                        String str3 = strArray[index];
                        string dis = "タッピングの位置";
                        tapData.Distance = ValleLia.Application.Parameters.GetDouble($"{dis}{str3}{i}", 0);

                        var va = TappingTypeKey02;
                        var str5 = strArray[index];
                        var tp = "タッピングの種類";
                        // TypeName is stored directly as the type key here, not as a folder path,
                        // with TappingTypeKey02 as the default.
                        tapData.TypeName = ValleLia.Application.Parameters.GetString($"{tp}{str5}{i}", va);

                        var si = strArray[index];
                        string siz = "タッピングのサイズ";
                        tapData.Size = ValleLia.Application.Parameters.GetDouble($"{siz}{si}{i}", 0);

                        var le = strArray[index];
                        string length = "タッピングの長さ";
                        tapData.Length = ValleLia.Application.Parameters.GetDouble($"{length}{le}{i}", 0);

                        tappingArray[index].Add(tapData);
                    }
                }
                this.SetTappingControl(index);
                ctrlArray[index].ValueInteger = count;
            }

            // Unlike SetSpotPartsParameters, this default applies whatever the value of
            // Arg.IsEdit.
            if (!existTapping)
            {
                // ヘッダではタッピングのデフォルトは４箇所指定しておきたい
                this.comboBoxWithHeadlineTapCountU.ValueInteger = 4;

                DataGridView grid;

                List<TappingData> tapClass;
                grid = this.dataGridViewTappingU;
                tapClass = this.tappingsU;

                ChangeTappingCount(tapClass, grid, comboBoxWithHeadlineTapCountU.ValueInteger);
            }
            this.started = true;
            this.DrawPreviewImage();
        }

        #endregion

        /// <summary>
        /// prmKey から始まるパラメータを登録する。
        /// </summary>
        /// <param name="prmKey">パラメータのキー</param>
        public override void UpdateParameters(string prmKey)
        {
            // Writes the same keys that AcquireParameters reads, so the two methods must change
            // together.
            String key, value;

            value = this.comboBoxWithHeadlineCategory.Text;
            key = String.Concat(prmKey, "Category");
            ValleLia.Application.Parameters.set_String(key, value);

            value = this.comboBoxWithHeadlinePurpose.Text;
            key = String.Concat(prmKey, "Purpose");
            ValleLia.Application.Parameters.set_String(key, value);

            value = this.textBoxWithHeadlineName.Text;
            key = String.Concat(prmKey, "Name");
            ValleLia.Application.Parameters.set_String(key, value);

            double resultDouble;
            int resultInt;

            resultDouble = this.comboBoxWithHeadlineBodyLength.ValueDouble;
            key = String.Concat(prmKey, "BodyLength");
            ValleLia.Application.Parameters.set_Double(key, resultDouble);

            resultDouble = this.comboBoxWithHeadlineBodySize.ValueDouble;
            key = String.Concat(prmKey, "BodySize");
            ValleLia.Application.Parameters.set_Double(key, resultDouble);

            resultDouble = this.comboBoxWithHeadlineHeight.ValueDouble;
            key = String.Concat(prmKey, "Height");
            ValleLia.Application.Parameters.set_Double(key, resultDouble);

            resultDouble = this.comboBoxWithHeadlineLegSize.ValueDouble;
            key = String.Concat(prmKey, "LegSize");
            ValleLia.Application.Parameters.set_Double(key, resultDouble);

            resultInt = this.comboBoxWithHeadlineLegCount.ValueInteger;
            key = String.Concat(prmKey, "LegCount");
            ValleLia.Application.Parameters.set_Int32(key, resultInt);

            resultDouble = this.flangeSize;
            key = String.Concat(prmKey, "FlangeSize");
            ValleLia.Application.Parameters.set_Double(key, resultDouble);

            resultDouble = this.flangeDepth;
            key = String.Concat(prmKey, "FlangeDepth");
            ValleLia.Application.Parameters.set_Double(key, resultDouble);

            resultDouble = this.plateSize;
            key = String.Concat(prmKey, "PlateSize");
            ValleLia.Application.Parameters.set_Double(key, resultDouble);

            resultDouble = this.plateDepth;
            key = String.Concat(prmKey, "PlateDepth");
            ValleLia.Application.Parameters.set_Double(key, resultDouble);

            // The flag is stored so AcquireParameters can restore it. Leg positions below are
            // written for every leg, whatever the flag's value.
            key = String.Concat(prmKey, "LegSettinged");
            bool t1 = legSettinged;
            ValleLia.Application.Parameters.set_Boolean(key, t1);

            // AcquireParameters reads back only as many positions as the stored leg count.
            if (0 < this.legs.Count)
            {
                for (var i = 0; i < legs.Count; i++)
                {
                    var le = this.legs;
                    string leg = "LegDistance";
                    ValleLia.Application.Parameters.set_Double($"{String.Concat(prmKey, leg)}{i}", le[i]);
                }
            }

            // タッピングの数による変数作成
            // タッピング[　上　下　前　後　]
            String[] strArray = new String[] { "(上)", "(下)", "(前)", "(後)" };

            List<TappingData>[] tappingArray = new List<TappingData>[]
            {
                            this.tappingsU, this.tappingsD, this.tappingsF, this.tappingsB
            };

            for (int i = 0; i < 4; ++i)
            {
                var str1 = strArray[i];
                string str2 = "タッピングの数";
                // The count is written as text under the label and side suffix, with no prmKey
                // prefix.
                ValleLia.Application.Parameters.set_String($"{str2}{str1}", tappingArray[i].Count.ToString());

                if (0 < tappingArray[i].Count)
                {
                    for (int k = 0; k < tappingArray[i].Count; k++)
                    {
                        double da = tappingArray[i][k].Distance;
                        var str3 = strArray[i];
                        string str4 = "タッピングの位置";
                        ValleLia.Application.Parameters.set_Double($"{str4}{str3}{k}", da);

                        var va = tappingArray[i][k].TypeName;
                        var tp1 = strArray[i];
                        string tp2 = "タッピングの種類";
                        // TypeName is written as it is, so AcquireParameters can assign it without
                        // mapping.
                        ValleLia.Application.Parameters.set_String($"{tp2}{tp1}{k}", va);

                        double si = tappingArray[i][k].Size;
                        var str5 = strArray[i];
                        string str6 = "タッピングのサイズ";
                        ValleLia.Application.Parameters.set_Double($"{str6}{str5}{k}", si);

                        double le = tappingArray[i][k].Length;
                        var str7 = strArray[i];
                        string str8 = "タッピングの長さ";
                        ValleLia.Application.Parameters.set_Double($"{str8}{str7}{k}", le);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        #region IMoveFocusByEnterKey メンバ

        /// <summary>
        /// Enter moves focus through these five combos in this order: length, size, height, leg
        /// size, leg count. All share group 0.
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.comboBoxWithHeadlineBodyLength, 0);
            list.Add(this.comboBoxWithHeadlineBodySize, 0);
            list.Add(this.comboBoxWithHeadlineHeight, 0);
            list.Add(this.comboBoxWithHeadlineLegSize, 0);
            list.Add(this.comboBoxWithHeadlineLegCount, 0);
            GC.KeepAlive(this);
        }

        #endregion

        #region メソッド　===================================================

        /// <summary>
        /// プレビューを描画するメソッド
        /// </summary>
        private void DrawPreviewImage()
        {
            // Does nothing until started is true. Otherwise it builds the current parameters,
            // takes the first item of the selected parts folder and the default matrix, and asks
            // Arg.Command to render a bitmap into pictureBox1.
            if (this.started)
            {
                // プレビュー用パーツ図に用いる各種情報（投影方向、ビューのサイズ、など）をユーティリティにセット
                PreviewBitmapArg arg = null;
                PreviewBitmapPartsItemArg itemArg;
                // The preview is drawn from the same parameter provider that
                // GetSpotPartsParameters hands out, so it reflects the values that would be saved.
                SettingsProvider c = this.GetSpotPartsParameters();

                string[] paArray = null;

                char[] divideChara = new char[] { ',' };
                ValleLia.Math.View previewView;

                Matrix defaultView;

                PartsItem readPartsI = this.GetPartsItem();

                defaultView = this.GetDefaultMatrix();

                System.Drawing.Size bitmapSize;

                System.Drawing.Size controlSize = this.pictureBox1.Size;
                bitmapSize = (System.Drawing.Size)this.pictureBox1.Size;

                // Ten pixels are taken off each side, e.g. a 200 by 150 box gives a 190 by 140
                // bitmap. A box of 10 pixels or less in either direction skips drawing.
                int previewHeight = controlSize.Height - 10;
                System.Drawing.Size previewSize = new System.Drawing.Size((bitmapSize.Width - 10), previewHeight);

                // Stays at direction and elevation 0 if no "View" entry matches the direction
                // text.
                previewView = new ValleLia.Math.View(0, 0, 0);

                // ビューの投影方向を設定
                string value;
                foreach (ValueListItem valueList in ValleLia.Application.ValueLists["View"])
                {
                    if (this.comboBoxWithHeadlineDirection.Text == valueList.Name)
                    {
                        value = (string)valueList.Value;
                        // The entry value is split at commas; the first part is the direction and
                        // the second the elevation.
                        paArray = value.Split(divideChara);

                        previewView.Direction = StringConvert.ToDouble(paArray[0]);
                        previewView.Elevation = StringConvert.ToDouble(paArray[1]);
                        break;
                    }
                }

                if (previewSize.Width > 0 && previewSize.Height > 0)
                {
                    arg = new PreviewBitmapArg();
                    arg.View = previewView;
                    arg.ViewScale = 0;
                    arg.BitmapSize = previewSize;
                    System.Drawing.Color backColor = this.pictureBox1.BackColor;
                    arg.BackColor = backColor;
                    arg.Hidden = true;
                    arg.ShowBasepoint = true;

                    itemArg = new PreviewBitmapPartsItemArg();
                    itemArg.Matrix = defaultView;

                    itemArg.Params = c;

                    itemArg.Paint = true;
                    itemArg.Single = false;
                    itemArg.ShowNo = false;

                    // The bitmap is rendered from the chosen parts item and the parameter
                    // provider. A null item from GetPartsItem is passed on as it is.
                    this.pictureBox1.Image = this.Arg.Command.CreatePreviewBitmap(readPartsI, arg, itemArg);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Rebuilds one side's grid from its list and sets its tab caption. Indices 0 to 3 select
        /// upper, lower, front and back together with their caption text.
        /// </summary>
        private void SetTappingControl(int tabIndex)
        {
            List<TappingData> tappingClass = null;

            int tapIndex;

            DataGridView tapGrid = null;

            object[] valuesItem1;

            object[] valuesItem;

            string str = null;

            switch (tabIndex)
            {
                case 0:
                    tappingClass = this.tappingsU;
                    tapGrid = this.dataGridViewTappingU;
                    str = "上";
                    break;
                case 1:
                    tappingClass = this.tappingsD;
                    tapGrid = this.dataGridViewTappingD;
                    str = "下";
                    break;
                case 2:
                    tappingClass = this.tappingsF;
                    tapGrid = this.dataGridViewTappingF;
                    str = "手前";
                    break;
                case 3:
                    tappingClass = this.tappingsB;
                    tapGrid = this.dataGridViewTappingB;
                    str = "奥";
                    break;
            }

            // Rows are cleared and the list sorted before refilling, so row i always shows list
            // item i. TappingChanged, AddTapping and DelTapping index the list by row.
            tapGrid.Rows.Clear();

            tappingClass.Sort(CompareTapping);

            for (tapIndex = 0; tapIndex < tappingClass.Count; tapIndex++)
            {
                int rowIndex;

                double tapSize;

                // The first row's interval equals its own distance, and later rows show the
                // difference from the previous one. E.g. distances 200, 733 and 1266 give
                // intervals 200, 533 and 533.
                if (tapIndex == 0)
                {
                    // Column 1 shows the display name for the stored type. The size cell starts
                    // empty and is filled below.
                    valuesItem1 = new object[]{ ( tapIndex + 1 )
                                                , this.valueList2.get_NameOfValue(tappingClass[0].TypeName)
                                                , null
                                                , tappingClass[0].Length
                                                , tappingClass[0].Distance
                                                , tappingClass[0].Distance
                                         };

                    rowIndex = tapGrid.Rows.Add(valuesItem1);
                }// タッピングの位置　間隔距離
                else
                {
                    valuesItem = (new object[]{ ( tapIndex + 1 )
                                                , this.valueList2.get_NameOfValue(tappingClass[tapIndex].TypeName)
                                                , null
                                                , tappingClass[tapIndex].Length
                                                , tappingClass[tapIndex].Distance - tappingClass[ tapIndex-1].Distance
                                                , tappingClass[tapIndex].Distance
                                         });

                    rowIndex = tapGrid.Rows.Add(valuesItem);
                }

                tapSize = tappingClass[tapIndex].Size;

                // The size goes into the cell before its choices are loaded, so
                // SetDataGridSizeComboBox can keep it as the selection when the folder offers it.
                tapGrid[2, rowIndex].Value = tapSize;

                this.SetDataGridSizeComboBox(tappingClass, tapGrid, rowIndex);
            }

            // The caption shows the count when there are rows, e.g. "上(3)", and the bare side name
            // otherwise.
            if (tapGrid.RowCount > 0)
            {
                this.tabControl1.TabPages[tabIndex].Text = $"{str}({tapGrid.RowCount})";
            }
            else
            {
                this.tabControl1.TabPages[tabIndex].Text = str;

            }
            this.DrawPreviewImage();
        }

        /// <summary>
        /// Tapping情報追加メソッド
        /// </summary>
        /// <param name="tappings">DataUにtappingの値を追加</param>
        /// <param name="dataGrid">comboにデータを追加</param>
        private void AddTapping(List<TappingData> tappings, DataGridView dataGrid)
        {
            // Opens the add dialog for one side. On OK with a positive position, it adds the
            // tapping, rebuilds the grid, selects the new row and syncs the count combo. The list
            // and grid passed in must belong to the selected tab, since the rebuild and the count
            // update follow tabControl1.SelectedIndex.
            string typeName;

            TappingData tapData;

            MachineCtrlHeaderAddTappingDialog tappingDlg;

            int index;

            double distance;

            SpotPartsCommandArg arg = this.Arg;

            // タッピングのダイアルログをパーツフォルダを参照するようにした。それが引数に入る
            tappingDlg = new MachineCtrlHeaderAddTappingDialog(dataGrid.RowCount, arg.LoadPartsSheets);

            // datagridにselectedCellsがあって　＞＝０
            if (dataGrid.SelectedCells.Count > 0)
            {
                // With a selected cell, the dialog starts from that row's index as base, plus its
                // size, length and type display name.
                tappingDlg.BaseLeg = (int)dataGrid.SelectedCells[ 0].RowIndex;

                tappingDlg.Size = tappings[dataGrid.SelectedCells[0].RowIndex].Size;

                tappingDlg.Length = tappings[dataGrid.SelectedCells[0].RowIndex].Length;

                typeName = tappings[dataGrid.SelectedCells[0].RowIndex].TypeName;

                tappingDlg.TypeName = this.valueList2.get_NameOfValue(typeName);
            }
            else
            {
                // Without a selection, the length is three quarters of the body size and the size
                // is 100. On the lower tab the type is the socket type.
                tappingDlg.Length = this.comboBoxWithHeadlineBodySize.ValueDouble * 0.5 * 1.5;
                tappingDlg.Size = 100;
                if (tabControl1.SelectedIndex == 1)
                {
                    tappingDlg.TypeName = this.valueList2.get_NameOfValue(TappingTypeKey08);
                }
            }

            // タッピングダイアログで　OK が押された
            if (ValleLia.Application.ModalDialog.Show(tappingDlg, this) == DialogResult.OK)
            {
                tapData = new TappingData();

                distance = tappingDlg.Distance;

                // 基準のタッピングからの距離
                if (tappingDlg.BaseLeg > 0 && tappings.Count >= tappingDlg.BaseLeg)
                {
                    distance = tappings[tappingDlg.BaseLeg - 1].Distance + distance;
                }

                // 位置が正の場合
                if (distance > 0)
                {
                    tapData.Distance = distance;
                    // The dialog works with display names, and valueList2 converts them back to
                    // the stored value.
                    tapData.TypeName = valueList2.get_ValueOfName(tappingDlg.TypeName);
                    tapData.Length = tappingDlg.Length;
                    tapData.Size = tappingDlg.Size;

                    tappings.Add(tapData);
                    this.SetTappingControl(this.tabControl1.SelectedIndex);

                    dataGrid.ClearSelection();

                    // SetTappingControl has re-sorted the list, so the new tapping's row is found
                    // by its list index.
                    index = tappings.IndexOf(tapData);

                    if (index >= 0 && dataGrid.RowCount != 0)
                    {
                        dataGrid.Rows[index].Selected = true;
                    }

                    // The count combo is set to the list's count, so ChangeTappingCount returns at
                    // once and keeps the position just entered.
                    switch (tabControl1.SelectedIndex)
                    {
                        case 0: // 上
                            comboBoxWithHeadlineTapCountU.ValueInteger = tappings.Count;
                            break;
                        case 1: // 下
                            comboBoxWithHeadlineTapCountD.ValueInteger = tappings.Count;
                            break;
                        case 2: // 前
                            comboBoxWithHeadlineTapCountF.ValueInteger = tappings.Count;
                            break;
                        case 3: // 後
                            comboBoxWithHeadlineTapCountB.ValueInteger = tappings.Count;
                            break;
                    }
                }
                else
                {
                    ValleLia.Application.MessageBox.ShowError("作図できない位置が指定されました", "タッピングの追加");
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Tapping情報削除
        /// </summary>
        /// <param name="tappings">DataUからtappingの値を削除</param>
        /// <param name="dataGrid">comboのデータを削除</param>
        private void DelTapping(List<TappingData> tappings, DataGridView dataGrid)
        {
            // Removes the row of the first selected cell. Row and list indexes match because the
            // grid was built from the sorted list. With no selection nothing is removed, but the
            // count combo is still synced.
            if (dataGrid.SelectedCells.Count > 0)
            {
                tappings.RemoveAt(dataGrid.SelectedCells[0].RowIndex);
                this.SetTappingControl(this.tabControl1.SelectedIndex);
            }
            switch (this.tabControl1.SelectedIndex)
            {
                case 0: // 上
                    // This matches the list count, so the count handler leaves the remaining
                    // positions as they are.
                    this.comboBoxWithHeadlineTapCountU.ValueInteger = tappings.Count;
                    break;
                case 1: // 下
                    this.comboBoxWithHeadlineTapCountD.ValueInteger = tappings.Count;
                    break;
                case 2: // 前
                    this.comboBoxWithHeadlineTapCountF.ValueInteger = tappings.Count;
                    break;
                case 3: // 後
                    this.comboBoxWithHeadlineTapCountB.ValueInteger = tappings.Count;
                    break;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Tapping情報編集
        /// </summary>
        /// <param name="tappings">comboDataUからtappingの値を編集</param>
        /// <param name="dataGrid">combo</param>
        private void EditTapping(List<TappingData> tappings, DataGridView dataGrid)
        {
        }

        /// <summary>
        /// coimboBoxWithHeadlineTap が変更された時に呼ばれる。
        /// </summary>
        /// <param name="tappings">tappingBox値（配列）</param>
        /// <param name="dataGrid">dataGrid読み込み場所</param>
        /// <param name="count">タッピングの個数</param>
        private void ChangeTappingCount(List<TappingData> tappings, DataGridView dataGrid, int count)
        {
            // Resizes a side's list to count, spaces every tapping evenly along the body, and then
            // rebuilds the selected tab's grid. An unchanged count returns at once, which is what
            // keeps manual positions when AddTapping and DelTapping sync the combo.
            if (tappings.Count == count) { GC.KeepAlive(this); return; }

            TappingData tapData;

            //タッピング数が減った場合の配管位置と数の削除
            if (tappings.Count > count)
            {
                // Shrinking removes from the end, which holds the tappings farthest along because
                // the list is kept sorted.
                if (tappings.Count != count)
                {
                    do
                    {
                        tappings.RemoveAt(tappings.Count - 1);
                    }
                    while (tappings.Count != count);
                }
            }
            //タッピング数が増えた場合の配管位置と数の追加
            else
            {
                if (tappings.Count != count)
                {
                    do
                    {
                        tapData = new TappingData();

                        // A new tapping copies the last one. On an empty list it gets the default
                        // length, a size of 100, and a type that depends on the selected tab.
                        if (tappings.Count > 0)
                        {
                            tapData.Copy(tappings[tappings.Count - 1]);
                        }
                        else
                        {
                            tapData.Length = this.comboBoxWithHeadlineBodySize.ValueDouble * 0.5 * 1.5;
                            tapData.Size = 100;
                            if (tabControl1.SelectedIndex == 1)
                            {
                                tapData.TypeName = TappingTypeKey08;
                            }
                            else
                            {
                                tapData.TypeName = TappingTypeKey02;
                            }
                        }
                        // The distance set here is replaced by the respacing below whenever count
                        // is at least 1.
                        tapData.Distance = tapData.Distance + 1;
                        tappings.Add(tapData);
                    }
                    while (tappings.Count != count);
                }
            }

            //タッピング位置の計算
            int index;

            double distance_self;

            double distance2 = this.comboBoxWithHeadlineBodyLength.ValueDouble;

            // A single tapping goes to the middle of the body. For more, the first sits half its
            // size plus 150 from the start and the last half its size plus 150 from the end, with
            // an even step rounded to two decimals and each position truncated to an integer. With
            // length 2000 and four tappings of size 100, the step is 533.33 and the positions are
            // 200, 733, 1266 and 1799. A count of 0 leaves an empty list.
            if (count == 1)
            {
                tappings[0].Distance = distance2 * 0.5;
            }
            else if (count > 1)
            {
                distance_self = tappings[0].Size * 0.5 + 150;

                double tapSize = tappings[tappings.Count - 1].Size * 0.5 + 150;

                double distance3 = Calc.Round((distance2 - distance_self - tapSize) / (tappings.Count - 1), 2);

                for (index = 0; index < tappings.Count; index++)
                {
                    double result = index * distance3 + distance_self;
                    tappings[index].Distance = (int)result;
                }
            }

            // Rebuilds the selected tab's grid. The count handler and the loaders' default path
            // rely on that tab being the side just changed.
            SetTappingControl(this.tabControl1.SelectedIndex);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データテーブルにコンボボックスをセットする(寸法　ファイル読み取り)
        /// </summary>
        /// <param name="tappings"></param>
        /// <param name="dataGrid"></param>
        /// <param name="rowIndex"></param>
        private void SetDataGridSizeComboBox(List<TappingData> tappings, DataGridView dataGrid, int rowIndex)
        {
            // Remembers the current size, reloads the choices from the tapping's parts folder, and
            // reselects. If the folder is missing or has no items, the choices stay empty and the
            // cell value is left as it was.
            double selectedValue = 0;

            if (dataGrid[2, rowIndex].Value != null)
            {
                selectedValue = StringConvert.ToDouble(dataGrid[2, rowIndex].Value.ToString());
            }

            // The item list belongs to this cell, so each row can offer its own sizes for its own
            // type.
            DataGridViewComboBoxCell dataGridSizeBox = (DataGridViewComboBoxCell)dataGrid[2, rowIndex];

            dataGridSizeBox.Items.Clear();

            //Tappingフォルダの読み込み
            PartsFolder parsFolder = this.Arg.LoadPartsSheets.GetPartsFolder(tappings[rowIndex].PartsPath);

            // 配管フォルダが見つからない場合
            if (parsFolder == null)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (string subItemID in parsFolder.ItemIDs)
            {
                string subItemID2 = subItemID;
                // Item IDs are cut at the first "×" and parsed as a number, e.g. "100×50" gives
                // 100.
                if (subItemID2.Contains("×"))
                {
                    subItemID2 = subItemID2.Substring(0, subItemID2.IndexOf("×"));
                }
                dataGridSizeBox.Items.Add(StringConvert.ToDouble(subItemID2));
            }

            if (dataGridSizeBox.Items.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The previous size is kept when it is positive and among the new choices; otherwise
            // the first choice is selected.
            if (selectedValue > 0)
            {
                //選択肢内にselectedValueが有ればselectedValue、無ければ dataGridSizeBox.Items[ 0]
                if (dataGridSizeBox.Items.Contains(selectedValue))
                {
                    dataGridSizeBox.Value = selectedValue;
                }
                else
                {
                    dataGridSizeBox.Value = dataGridSizeBox.Items[ 0];
                }
            }
            else
            {
                dataGridSizeBox.Value = dataGridSizeBox.Items[ 0];
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 各パラメタの変更が行われた時の共通処理
        /// </summary>
        /// <param name="tappings"></param>
        /// <param name="dataGrid"></param>
        /// <param name="e"></param>
        private void TappingChanged(List<TappingData> tappings, DataGridView dataGrid, DataGridViewCellEventArgs e)
        {
            // Writes an edited cell back to the side's list and redraws the preview, and is
            // ignored while loading. Row indexes map straight to list indexes.
            if (this.started)
            {
                int rowIndex;
                double distance;
                int columnIndex = e.ColumnIndex;
                switch (columnIndex)
                {
                    case 1:
                        //位置　⇔　部品
                        string typeName;
                        // A type change stores the value for the picked name, or an empty type
                        // when the cell is cleared. It then reloads the size choices for the new
                        // folder.
                        if (dataGrid[e.ColumnIndex, e.RowIndex].Value != null)
                        {
                            typeName = this.valueList2.get_ValueOfName((string)dataGrid[e.ColumnIndex, e.RowIndex].Value.ToString());
                            tappings[e.RowIndex].TypeName = typeName;
                        }
                        else
                        {
                            typeName = "";
                            tappings[e.RowIndex].TypeName = typeName;
                        }

                        this.SetDataGridSizeComboBox(tappings, dataGrid, e.RowIndex);
                        break;
                    case 2:
                        //位置　⇔　寸法
                        if (dataGrid[e.ColumnIndex, e.RowIndex].Value != null)
                        {
                            // The parsed size is written back to the cell as a double, so the cell
                            // holds a number rather than the edited text.
                            tappings[e.RowIndex].Size = StringConvert.ToDouble(dataGrid[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }
                        else //値がnullの場合　デフォルト　０
                        {
                            tappings[e.RowIndex].Size = 0;
                        }
                        double newValue = tappings[e.RowIndex].Size;
                        dataGrid[e.ColumnIndex, e.RowIndex].Value = newValue;
                        break;
                    case 3:
                        //位置　⇔　長さ
                        if (dataGrid[e.ColumnIndex, e.RowIndex].Value != null)
                        {
                            tappings[e.RowIndex].Length = StringConvert.ToDouble(dataGrid[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }
                        else //値がnullの場合　デフォルト　０
                        {
                            tappings[e.RowIndex].Length = 0;
                        }
                        break;
                    case 4:
                        //位置　⇔　間隔
                        rowIndex = e.RowIndex;
                        // An interval edit recomputes absolute positions from the edited row to
                        // the end, each as the previous row's column 5 plus its own interval. E.g.
                        // distances 200, 733 and 1266 with the second interval changed to 600
                        // become 200, 800 and 1333, since later intervals keep their values.
                        if (rowIndex < tappings.Count)
                        {
                            do
                            {
                                distance = 0;
                                if (dataGrid[ 4, rowIndex].Value != null)
                                {
                                    distance = StringConvert.ToDouble(dataGrid[ 4, rowIndex].Value.ToString());
                                }
                                //間隔　⇔　位置
                                if (rowIndex > 0)
                                {
                                    if (dataGrid[ 5, rowIndex - 1].Value != null)
                                    {
                                        distance = StringConvert.ToDouble(dataGrid[ 5, rowIndex - 1].Value.ToString()) + distance;
                                    }
                                }
                                dataGrid[ 5, rowIndex].Value = distance;
                                // The list is not re-sorted here, so the rows keep their order
                                // until SetTappingControl runs again.
                                tappings[rowIndex].Distance = distance;
                                rowIndex++;
                            }
                            while (rowIndex < tappings.Count);
                        }
                        break;

                    // Other columns, including the read-only number and distance columns, lead
                    // only to a redraw.
                    default:

                        break;
                }

                this.DrawPreviewImage();
            }
        }

        /// <summary>
        /// Lists category display names from the application purpose list, leaving out the duct and
        /// electrical kinds.
        /// </summary>
        private void SetCategoryComboBox()
        {
            this.comboBoxWithHeadlineCategory.Items.Clear();

            foreach (PurposeCategory purposeCategory in ValleLia.Application.PurposeList)
            {
                if (purposeCategory.Kind != "ダクト" && purposeCategory.Kind != "電気")
                {
                    string val = purposeCategory.DisplayName;
                    this.comboBoxWithHeadlineCategory.Items.Add(val);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Does the reverse of TappingData.PartsPath: it tests a folder path with the PartsID
        /// checks in order and returns the matching type key. Null, empty or unmatched paths give
        /// TappingTypeKey02.
        /// </summary>
        private string GetTypeName(string path)
        {
            string typeName = TappingTypeKey02;
            PartsID partsID = new PartsID(path);

            if (!String.IsNullOrEmpty(path))
            {
                if (partsID.IsWeldF5K())
                {
                    typeName = TappingTypeKey01;
                }
                // 鋼管フランジで作った部品か
                else if (partsID.IsWeldF10K())
                {
                    typeName = TappingTypeKey02;
                }
                else if (partsID.IsWeldThickF10K())
                {
                    typeName = TappingTypeKey03;
                }
                else if (partsID.IsWeldF16K())
                {
                    typeName = TappingTypeKey04;
                }
                else if (partsID.IsWeldF20K())
                {
                    typeName = TappingTypeKey05;
                }
                else if (partsID.IsWeldF40K())
                {
                    typeName = TappingTypeKey06;
                }
                else if (partsID.IsWeldF63K())
                {
                    typeName = TappingTypeKey07;
                }
                else if (partsID.IsWedgeSocket())
                {
                    typeName = TappingTypeKey08;
                }
            }
            GC.KeepAlive(this);
            return typeName;
        }

        /// <summary>
        /// purpose名を元に、カテゴリを探して返します。見つからない場合は「空調配管」を返します。
        /// </summary>
        /// <param name="purposeName"></param>
        private string GetCategory(string purposeName, ref string displayName)
        {
            // Searches every non-duct category for a purpose whose name matches, and returns that
            // category's display name with the purpose display name in displayName. When nothing
            // matches, displayName gets a fixed fallback text.
            displayName = "その他の配管";

            foreach (PurposeCategory category in ValleLia.Application.PurposeList)
            {
                if (category.Kind == "ダクト")
                    continue;

                foreach (PurposeItem item in category)
                {
                    if (item.Name == purposeName)
                    {
                        displayName = item.DisplayName;
                        GC.KeepAlive(this);
                        return category.DisplayName;
                    }
                }
            }

            GC.KeepAlive(this);
            return "空調配管";
        }

        /// <summary>
        /// カテゴリ名のグループ値を返す。見つからない場合は空調配管グループを返します。
        /// </summary>
        /// <param name="displayName">カテゴリ名</param>
        /// <returns>グループ値</returns>
        private string GetCategoryValue(string displayName)
        {
            // Maps a category display name to its internal name, skipping duct categories; the
            // first match wins.
            foreach (PurposeCategory category in ValleLia.Application.PurposeList)
            {
                if (category.Kind == "ダクト")
                    continue;

                if (category.DisplayName == displayName)
                {
                    GC.KeepAlive(this);
                    return category.Name;
                }
            }

            GC.KeepAlive(this);
            return "空調配管";
        }

        /// <summary>
        /// 用途名から、グループ表示名を持つ用途の用途値を返してします。
        /// 見つからない場合は、空調配管グループの往き管用途の値を返す。
        /// </summary>
        /// <param name="displayName">グループ表示名</param>
        /// <param name="purposeDisplayName">用途表示名</param>
        /// <returns>用途値</returns>
        private string GetPurposeValue(string displayName, string purposeDisplayName)
        {
            // Finds the category by display name, then the purpose by display name inside it, and
            // returns the purpose's internal name. The fallback is the same default purpose the
            // loaders use.
            foreach (PurposeCategory category in ValleLia.Application.PurposeList)
            {
                if (category.Kind == "ダクト")
                    continue;

                if (category.DisplayName == displayName)
                {
                    foreach (PurposeItem item in category)
                    {
                        if (item.DisplayName == purposeDisplayName)
                        {
                            GC.KeepAlive(this);
                            return item.Name;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return "冷温水(往)";
        }

        /// <summary>
        /// 設定された言語を元に、PurposeListを取得
        /// </summary>
        private void LoadSelectedLanguagePurposeList()
        {
            // Japanese shares the application's own purpose list. Any other language loads a new
            // list from the application files folder: English and Chinese use their own files, and
            // the rest use the base file.
            SpotPartsTreeLanguage selectedLanguage = this.Arg.SelectedLanguage;

            if (selectedLanguage == SpotPartsTreeLanguage.JP)
            {
                // 選択された言語が日本語だったら日本語データ
                this.selectedLangPurposeList = ValleLia.Application.PurposeList;
                GC.KeepAlive(this);
                return;
            }

            this.selectedLangPurposeList = new PurposeList();

            if (selectedLanguage == SpotPartsTreeLanguage.EN)
            {
                // 選択された言語が英語だったら英語データロード
                string selectLang = @"PurposeList_EN.xml";
                this.selectedLangPurposeList.Load(Application.Directories.Files + selectLang);
            }
            else if (selectedLanguage == SpotPartsTreeLanguage.CN)
            {
                // 言語が中国語だったら中国語データロード
                string selectLang = @"PurposeList_CN.xml";
                this.selectedLangPurposeList.Load(Application.Directories.Files + selectLang);
            }
            else
            {
                // その他の言語は既定のデータをロード
                string selectLang = @"PurposeList.xml";
                this.selectedLangPurposeList.Load(Application.Directories.Files + selectLang);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定された言語を元に、該当プロパティ文字列を取得
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <returns>プロパティ文字列、取得できなければString.Empty</returns>
        private String GetSelectedLanguagePartsTranslateText(String name)
        {
            // Looks up a translated text in the "PartsTranslate" value list for the selected
            // language. A missing list gives an empty string.
            SpotPartsTreeLanguage language = this.Arg.SelectedLanguage;
            ValueList valueList;

            String key5 = "PartsTranslate";
            valueList = ValleLia.Application.get_ValueLists(language)[key5];

            if (valueList == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            String result = valueList.get_ValueOfName(name);
            GC.KeepAlive(this);
            return result;

        }

        /// <summary>
        /// 現在の運用言語から初期の名称文字列を作成
        /// </summary>
        /// <param name="categoryText">用途カテゴリの文字列</param>
        /// <param name="index">Purpose list から選択されているインデックス</param>
        /// <returns></returns>
        private String CreateSelectedLanguageDefaultName(String categoryText, int index)
        {
            // 初期値規定時用
            PurposeCategory purposeCategory;

            String purposeName, defaultName, formatName;

            // The category is resolved against the application list, and its internal name then
            // indexes the language list, so both lists must use the same category names. An index
            // outside the category gives an empty purpose name.
            purposeCategory = selectedLangPurposeList[this.GetCategoryValue(categoryText)];

            purposeName = "";
            if (index >= 0 && index < purposeCategory.Count)
                purposeName = purposeCategory[index].DisplayName;

            // The translated format string gets the purpose name as its only argument. Without a
            // format, the bare purpose name is used.
            formatName = this.GetSelectedLanguagePartsTranslateText("Facility.Header.DefaultNameFormat");
            if (String.IsNullOrEmpty(formatName))
            {
                GC.KeepAlive(this);
                return purposeName;
            }

            defaultName = String.Format(formatName, purposeName);
            GC.KeepAlive(this);
            return defaultName;
        }

        /// <summary>
        /// カテゴリー「空調配管」の purpose list 内最初文字列 でデフォルト名を作成
        /// </summary>
        /// <returns></returns>
        private String CreateSelectedLanguageDefaultName()
        {
            // Builds the default name from the first purpose of the category that the loaders also
            // use as their fallback.
            return this.CreateSelectedLanguageDefaultName("空調配管", 0);
        }

        #endregion

        #region Events

        /// <summary>
        /// タッピング（上）　追加ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonAddTapU_Click(object sender, System.EventArgs e)
        {
            // Passes the upper list and grid. The button sits on the upper tab, so they match the
            // selected tab that AddTapping works on.
            this.AddTapping(this.tappingsU, this.dataGridViewTappingU);
        }

        /// <summary>
        /// タッピング（下）　追加ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonAddTapD_Click(object sender, System.EventArgs e)
        {
            this.AddTapping(this.tappingsD, this.dataGridViewTappingD);
        }

        /// <summary>
        /// タッピング（前）　追加ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonAddTapF_Click(object sender, System.EventArgs e)
        {
            this.AddTapping(this.tappingsF, this.dataGridViewTappingF);
        }

        /// <summary>
        /// タッピング（後）　追加ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonAddTapB_Click(object sender, System.EventArgs e)
        {
            this.AddTapping(this.tappingsB, this.dataGridViewTappingB);
        }

        /// <summary>
        /// タッピング（上）　削除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonDelTapU_Click(object sender, System.EventArgs e)
        {
            // Pairs the upper list and grid for deletion, in the same way as the add button on the
            // upper tab.
            this.DelTapping(this.tappingsU, this.dataGridViewTappingU);
        }

        /// <summary>
        /// タッピング（下）　削除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonDelTapD_Click(object sender, System.EventArgs e)
        {
            this.DelTapping(this.tappingsD, this.dataGridViewTappingD);
        }

        /// <summary>
        /// タッピング（前）　削除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonDelTapF_Click(object sender, System.EventArgs e)
        {
            this.DelTapping(this.tappingsF, this.dataGridViewTappingF);
        }

        /// <summary>
        /// タッピング（後）　削除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonDelTapB_Click(object sender, System.EventArgs e)
        {
            this.DelTapping(this.tappingsB, this.dataGridViewTappingB);
        }

        /// <summary>
        /// タッピング（上）　編集ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonEditTapU_Click(object sender, System.EventArgs e)
        {
            this.EditTapping(this.tappingsU, this.dataGridViewTappingU);
        }

        /// <summary>
        /// タッピング（下）　編集ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonEditTapD_Click(object sender, System.EventArgs e)
        {
            this.EditTapping(this.tappingsD, this.dataGridViewTappingD);
        }

        /// <summary>
        /// タッピング（前）　編集ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonEditTapF_Click(object sender, System.EventArgs e)
        {
            this.EditTapping(this.tappingsF, this.dataGridViewTappingF);
        }

        /// <summary>
        /// タッピング（後）　編集ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonEditTapB_Click(object sender, System.EventArgs e)
        {
            this.EditTapping(this.tappingsB, this.dataGridViewTappingB);
        }

        /// <summary>
        /// タッピング（上）セルのダブルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewTappingU_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// タッピング（下）セルのダブルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewTappingD_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// タッピング（前）セルのダブルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewTappingF_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// タッピング（後）セルのダブルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewTappingB_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// 位置方向
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineDirection_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Redraws with the new direction and elevation.
            this.DrawPreviewImage();
        }

        /// <summary>
        /// 用途カテゴリー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineCategory_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Refills the purposes for the selected category from the application purpose list and
            // selects the first one. When the category is not found, the purpose list stays empty.
            this.comboBoxWithHeadlinePurpose.Items.Clear();

            PurposeCategory purposeCategory;

            purposeCategory = ValleLia.Application.PurposeList[this.GetCategoryValue(this.comboBoxWithHeadlineCategory.Text)];
            if (purposeCategory != null)
            {
                foreach (PurposeItem item in purposeCategory)
                {
                    string value = item.DisplayName;
                    this.comboBoxWithHeadlinePurpose.Items.Add(value);
                }
                // Selecting index 0 fires the purpose handler, which replaces the name with a
                // generated default.
                this.comboBoxWithHeadlinePurpose.SelectedIndex = 0;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 用途選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlinePurpose_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // purpose の変更により、名称を変更
            this.textBoxWithHeadlineName.Text = this.CreateSelectedLanguageDefaultName(this.comboBoxWithHeadlineCategory.Text, this.comboBoxWithHeadlinePurpose.SelectedIndex);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 脚数（始めは２個)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineLegCount_TextChanged(object sender, System.EventArgs e)
        {
            // Clearing the flag drops the stored leg positions from GetSpotPartsParameters and
            // makes the leg dialog start from default positions.
            this.legSettinged = false;
            DrawPreviewImage();
        }

        /// <summary>
        /// 脚の編集ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonEditLeg_Click(object sender, System.EventArgs e)
        {
            MachineCtrlHeaderEditLegDialog legdlg;
            short count;
            short index;
            double count2;
            double distance;

            // The count is taken from the combo. Without set positions the legs are spread evenly
            // again, e.g. 2 legs on a 2000 body land at 300 and 1700.
            count = (short)this.comboBoxWithHeadlineLegCount.ValueInteger;
            if (!this.legSettinged)
            {
                this.legs.Clear(); // 手動で入力したときに脚リストが定義されないので初期化

                count2 = this.comboBoxWithHeadlineBodyLength.ValueDouble;

                for (index = 0; index < count; index++)
                {
                    if (count == 1)
                    {
                        distance = (double)(count2 * 0.5);
                    }
                    else
                    {
                        distance = (double)(count2 * 0.7 / (double)(count - 1) * (double)index
                                                  + (double)count2 * 0.15);
                    }
                    this.legs.Add(distance);
                }
            }

            legdlg = new MachineCtrlHeaderEditLegDialog();
            // The dialog receives the field's list itself, along with the flange and plate values.
            legdlg.Legs = this.legs;
            legdlg.FlangeSize = this.flangeSize;
            legdlg.FlangeDepth = this.flangeDepth;
            legdlg.PlateSize = this.plateSize;
            legdlg.PlateDepth = this.plateDepth;

            //脚の位置 <- legdlg.legs
            if (ValleLia.Application.ModalDialog.Show(legdlg, this) == DialogResult.OK)
            {
                this.legs = legdlg.Legs;
                // The count combo is updated before legSettinged is set to true. Its text handler
                // clears the flag, so this order leaves the flag true after OK.
                this.comboBoxWithHeadlineLegCount.ValueInteger = this.legs.Count; // 脚数を input boxにセット

                this.flangeSize = legdlg.FlangeSize;
                this.flangeDepth = legdlg.FlangeDepth;
                this.plateSize = legdlg.PlateSize;
                this.plateDepth = legdlg.PlateDepth;
                this.legSettinged = true;

                this.DrawPreviewImage();
            }
        }

        /// <summary>
        /// ヘッダの幅
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineBodyLength_TextChanged(object sender, System.EventArgs e)
        {
            this.DrawPreviewImage();
        }

        /// <summary>
        /// ヘッダのサイズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineBodySize_TextChanged(object sender, System.EventArgs e)
        {
            // E.g. a body size of 300 gives a flange size of 400, the same as the loaders'
            // default.
            this.flangeSize = this.comboBoxWithHeadlineBodySize.ValueDouble + 100;
            this.DrawPreviewImage();
        }
        /// <summary>
        /// 高さ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineHeight_TextChanged(object sender, System.EventArgs e)
        {
            this.DrawPreviewImage();
        }
        /// <summary>
        /// フランジサイズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineFlangeSize_TextChanged(object sender, System.EventArgs e)
        {
            this.DrawPreviewImage();
        }
        /// <summary>
        /// フランジ幅
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineFlangeDepth_TextChanged(object sender, System.EventArgs e)
        {
            this.DrawPreviewImage();
        }
        /// <summary>
        /// 脚サイズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineLegSize_TextChanged(object sender, System.EventArgs e)
        {
            // E.g. a leg size of 150 gives a plate size of 300.
            this.plateSize = this.comboBoxWithHeadlineLegSize.ValueDouble * 2;
            this.DrawPreviewImage();
        }

        /// <summary>
        /// 脚プレート幅
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlinePlateSize_TextChanged(object sender, System.EventArgs e)
        {
            this.DrawPreviewImage();
        }

        /// <summary>
        /// 脚プレート厚み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlinePlateDepth_TextChanged(object sender, System.EventArgs e)
        {
            this.DrawPreviewImage();
        }


        /// <summary>
        /// 部品数　タッピング
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comboBoxWithHeadlineTapCount_TextChanged(object sender, System.EventArgs e)
        {
            // Picks the list by the selected tab rather than by sender. Each count combo lives on
            // its own tab page, so a combo the user edits belongs to the selected tab.
            switch (this.tabControl1.SelectedIndex)
            {
                case 0:
                    this.ChangeTappingCount(tappingsU, dataGridViewTappingU, comboBoxWithHeadlineTapCountU.ValueInteger);
                    break;
                case 1:
                    this.ChangeTappingCount(tappingsD, dataGridViewTappingD, comboBoxWithHeadlineTapCountD.ValueInteger);
                    break;
                case 2:
                    this.ChangeTappingCount(tappingsF, dataGridViewTappingF, comboBoxWithHeadlineTapCountF.ValueInteger);
                    break;
                case 3:
                    this.ChangeTappingCount(this.tappingsB, this.dataGridViewTappingB, this.comboBoxWithHeadlineTapCountB.ValueInteger);
                    break;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// dataGridView の各エラー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewTapping_DataError(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e)
        {
            // 数値以外の入力の例外処理
            e.Cancel = true;
            // Cancel is set so that a bad value, such as non-numeric text in a number column, is
            // rejected instead of passed on.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// タッピング（上）値の更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewTappingU_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Forwards with the upper list and grid. TappingChanged ignores the call while started
            // is false.
            this.TappingChanged(this.tappingsU, this.dataGridViewTappingU, e);
        }

        /// <summary>
        /// タッピング（下）値の更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewTappingD_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Forwards with the lower list and grid.
            this.TappingChanged(this.tappingsD, this.dataGridViewTappingD, e);
        }

        /// <summary>
        /// タッピング（前）値の更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewTappingF_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            this.TappingChanged(this.tappingsF, this.dataGridViewTappingF, e);
        }

        /// <summary>
        /// タッピング（後）値の更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewTappingB_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            this.TappingChanged(this.tappingsB, this.dataGridViewTappingB, e);
        }

        /// <summary>
        /// リセットボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonReset_Click(object sender, System.EventArgs e)
        {
            // Returns the direction to the second "View" entry, and its handler redraws.
            this.comboBoxWithHeadlineDirection.SelectedIndex = 1;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コントロールのイメージを作成・再作成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void pictureBox1_SizeChanged(object sender, System.EventArgs e)
        {
            // The bitmap size follows the picture box, so a resize needs a new render.
            this.DrawPreviewImage();
        }
        #endregion

        #region dataGrid編集に関する部品

        /// <summary>
        /// 配管（上）情報変更時の処理部分
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewU_EditingControlShowing(object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
        {
            // The grid can reuse editing controls, so the cached handler is removed before it is
            // added; each editing control then has it attached once.
            if (e.Control == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (this.previewKeyDownDelegateU == null)
            {
                this.previewKeyDownDelegateU = this.dataGridViewEditingU_PreviewKeyDown;
            }
            e.Control.PreviewKeyDown -= this.previewKeyDownDelegateU;
            e.Control.PreviewKeyDown += this.previewKeyDownDelegateU;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管（上）情報変更時の処理部分２
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewEditingU_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // With all text selected, the grid takes Home and End for moving between cells.
            // Clearing the selection leaves these keys to the text box. Combo box editors are not
            // text boxes and are left alone.
            if (e.KeyCode == System.Windows.Forms.Keys.Home
                || e.KeyCode == System.Windows.Forms.Keys.End)
            {
                DataGridViewTextBoxEditingControl ctrl
                    = (this.dataGridViewTappingU.EditingControl as DataGridViewTextBoxEditingControl);

                if (ctrl == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (ctrl.SelectionLength == ctrl.TextLength)
                {
                    ctrl.DeselectAll();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管（下）情報が変更した時の処理部分
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewD_EditingControlShowing(object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
        {
            // Attaches the handler once per editing control in the same way as for the upper grid,
            // using the lower grid's cached delegate.
            if (e.Control == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (this.previewKeyDownDelegateD == null)
            {
                this.previewKeyDownDelegateD = new System.Windows.Forms.PreviewKeyDownEventHandler(this.dataGridViewEditingD_PreviewKeyDown);
            }
            e.Control.PreviewKeyDown -= this.previewKeyDownDelegateD;
            e.Control.PreviewKeyDown += this.previewKeyDownDelegateD;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管（下）情報が変更した時の処理部分２
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewEditingD_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // Applies the same Home and End handling to the lower grid's text editor.
            if (e.KeyCode == System.Windows.Forms.Keys.Home
                || e.KeyCode == System.Windows.Forms.Keys.End)
            {
                DataGridViewTextBoxEditingControl ctrl
                    = (this.dataGridViewTappingD.EditingControl as DataGridViewTextBoxEditingControl);

                if (ctrl == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (ctrl.SelectionLength == ctrl.TextLength)
                {
                    ctrl.DeselectAll();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管（前）情報が変更した時の処理部分
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewF_EditingControlShowing(object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
        {
            // Attaches the handler once per editing control in the same way, for the front grid.
            if (e.Control == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (this.previewKeyDownDelegateF == null)
            {
                this.previewKeyDownDelegateF = this.dataGridViewEditingF_PreviewKeyDown;
            }
            e.Control.PreviewKeyDown -= this.previewKeyDownDelegateF;
            e.Control.PreviewKeyDown += this.previewKeyDownDelegateF;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管（前）情報が変更した時の処理部分２
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewEditingF_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // Applies the same Home and End handling to the front grid's text editor.
            if (e.KeyCode == System.Windows.Forms.Keys.Home
                || e.KeyCode == System.Windows.Forms.Keys.End)
            {
                DataGridViewTextBoxEditingControl ctrl
                    = (this.dataGridViewTappingF.EditingControl as DataGridViewTextBoxEditingControl);

                if (ctrl == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (ctrl.SelectionLength == ctrl.TextLength)
                {
                    ctrl.DeselectAll();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管（後）情報が変更した時の処理部分
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewB_EditingControlShowing(object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
        {
            // Attaches the handler once per editing control in the same way, for the back grid.
            if (e.Control == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (this.previewKeyDownDelegateB == null)
            {
                this.previewKeyDownDelegateB = this.dataGridViewEditingB_PreviewKeyDown;
            }
            e.Control.PreviewKeyDown -= this.previewKeyDownDelegateB;
            e.Control.PreviewKeyDown += this.previewKeyDownDelegateB;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管（後）情報が変更した時の処理部分２
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dataGridViewEditingB_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // Applies the same Home and End handling to the back grid's text editor.
            if (e.KeyCode == System.Windows.Forms.Keys.Home
                || e.KeyCode == System.Windows.Forms.Keys.End)
            {
                DataGridViewTextBoxEditingControl ctrl
                    = (this.dataGridViewTappingB.EditingControl as DataGridViewTextBoxEditingControl);

                if (ctrl == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (ctrl.SelectionLength == ctrl.TextLength)
                {
                    ctrl.DeselectAll();
                }
            }
            GC.KeepAlive(this);
        }

        #endregion

        #region コントロールの破棄 ==========================================

        /// <summary>
        /// Disposeメソッドは親クラスのSpotPartsControlから呼ばれる
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing true, the designer components go first, and base.Dispose(true) runs
            // in the finally block even if that throws. A call with false goes straight to the
            // base.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// 使用中のリソースに後処理を実行します。
        /// </summary>
        private void DisposeComponents()
        {
            // 必要なデザイナ変数です。
            if (this.components != null)
                this.components.Dispose();
            GC.KeepAlive(this);
        }

        #endregion
    }
}
