/*
 * Shows a resizable dialog that lists facility purposes in category groups and lets the user add,
 * edit, delete, reorder and make layers for them, and save or load them through files or a master.
 * The caller fills it through the property setters, Clear, AddPartsSubSet and AddPurpose, and each
 * AddPurpose overload rebuilds the rows with SetListView. SetListView rebuilds the rows from the
 * purposes list, ordering them first by the names in purposeOrder and then by purpose type in
 * Application.PurposeList order, and UpdatePurposeOrder later reads the visible row order back
 * into purposeOrder. New purposes leave through the CreatePurpose event. Deletions raise
 * DeletePurposeEvent and are also removed locally. Edits are written straight into the Purpose
 * objects held in each row's Tag, while imports and layer creation go through the command object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using CustomPatterns = ValleLia.Tools.CustomPatterns;
using Point = System.Drawing.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Holds the working state for one purpose editing session; purposeOrder, patterns and widths
    /// must be set before SetListView runs with purposes present, because it reads them without
    /// null checks.
    /// </summary>
    public class PurposeConfigureDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Each row's Tag holds its Purpose and its Text holds the purpose name; GetCurrentPurpose,
        /// GetPurposeCount, UpdatePurposeOrder and GetAllPurposeNames all read the rows through
        /// these two values.
        /// </summary>
        private PurposeListView purposeListView1;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderCode;
        private System.Windows.Forms.ColumnHeader columnHeaderSubSet;
        private System.Windows.Forms.ColumnHeader columnHeaderSinglePattern;
        private System.Windows.Forms.ColumnHeader columnHeaderSingleWidth;
        private ContextMenuStrip contextMenuStripPurpose;
        private ToolStripMenuItem AddPurposeToolStripMenuItem;
        private ToolStripMenuItem EditPurposeToolStripMenuItem;
        private ToolStripMenuItem DelPurposeToolStripMenuItem;
        private FlatButton buttonAdd;
        private FlatButton buttonEdit;
        private FlatButton buttonDelete;
        private FlatButton flatButtonImport;
        private ContextMenuStrip contextMenuStripSetting;
        private ToolStripMenuItem ToolStripMenuItemLoad;
        private ToolStripMenuItem ToolStripMenuItemSave;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem ToolStripMenuItemLoadMaster;
        private ToolStripMenuItem ToolStripMenuItemSaveMaster;
        /// <summary>
        /// Registered as the list view's RowsDownButton, like upButton as RowsUpButton below;
        /// SetButtonEnabled turns both on or off from the selected row's place inside its group.
        /// </summary>
        private FlatButton downButton;
        private FlatButton upButton;
        private ColumnHeader columnHeaderIsAddInsulation;
        private ToolStripMenuItem AddLayerToolStripMenuItem;
        private FlatButton buttonAddLayer;
        private ColumnHeader columnHeaderPurposeCode;

        /// <summary>
        /// Working list of the purposes shown; SetListView replaces it with a rebuilt list in
        /// display order, and a purpose whose name is not in purposeOrder and whose PurposeType
        /// matches no entry of Application.PurposeList is not carried into that rebuilt list.
        /// </summary>
        private List<Purpose> purposes;
        private List<PartsSubSet> partsSubSets;
        private Colors colors;
        private Widths widths;
        private PatternsEx patterns;
        /// <summary>
        /// IDs of purposes in use by containers; DeletePurpose refuses to delete a purpose whose ID
        /// is in here or in usedPurposeByLayer.
        /// </summary>
        private UInt32Collection usedPurposeByContainer;
        /// <summary>
        /// AddLayer appends the current purpose's ID here after a layer is created, so the same
        /// session then refuses to delete that purpose.
        /// </summary>
        private UInt32Collection usedPurposeByLayer;
        /// <summary>
        /// Passed to each edit dialog and, wrapped in a TreeComboBoxSorter, to the layer dialog.
        /// </summary>
        private PartsSubSetOrder partsSubSetOrder;
        /// <summary>
        /// Sequence of purpose names; SetListView places purposes by it first, and
        /// UpdatePurposeOrder clears and refills it from the visible rows.
        /// </summary>
        private PurposeOrder purposeOrder;
        private PartsSheets sheets;
        /// <summary>
        /// Source of layer entities, layer groups, colors, patterns and widths, and the target of
        /// CreateLayer and Import calls.
        /// </summary>
        private PurposeConfigure command;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Needs sheets and command for the edit and layer dialogs it opens; the display data
        /// arrives later through the setters and AddPurpose.
        /// </summary>
        public PurposeConfigureDialog(PartsSheets sheets, PurposeConfigure command)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            // Must follow InitializeComponent, which sets the border style to None; reversing the
            // order would leave the form without a resizable frame.
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            // The minimum size is given in logical units and converted to device pixels so it
            // scales with the display DPI.
            this.MinimumSize = Application.DpiHelper.ToDevice(new System.Drawing.Size(408, 200));
            Application.DpiHelper.SetupDefaultFont(this);
            this.command = command;
            this.sheets = sheets;
            // The single image key registered here is the one SetListView uses for every row it
            // adds.
            purposeListView1.SmallImageList = Application.Images.CreateSmallIconList(new string[] { "PurposeListItem" });
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, not on the finalizer path, as
            // the standard dispose pattern requires.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            GC.KeepAlive(this);
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurposeConfigureDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.contextMenuStripPurpose = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AddPurposeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EditPurposeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DelPurposeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddLayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.buttonEdit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDelete = new ValleLia.Forms.Controls.FlatButton();
            this.purposeListView1 = new PurposeListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPurposeCode = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderCode = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSubSet = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSinglePattern = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSingleWidth = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderIsAddInsulation = new System.Windows.Forms.ColumnHeader();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonImport = new ValleLia.Forms.Controls.FlatButton();
            this.contextMenuStripSetting = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItemLoadMaster = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSaveMaster = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonAddLayer = new ValleLia.Forms.Controls.FlatButton();
            this.contextMenuStripPurpose.SuspendLayout();
            this.contextMenuStripSetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // contextMenuStripPurpose
            // 
            resources.ApplyResources(this.contextMenuStripPurpose, "contextMenuStripPurpose");
            this.contextMenuStripPurpose.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddPurposeToolStripMenuItem,
            this.EditPurposeToolStripMenuItem,
            this.DelPurposeToolStripMenuItem,
            this.AddLayerToolStripMenuItem});
            this.contextMenuStripPurpose.Name = "contextMenuStripPurpose";
            this.contextMenuStripPurpose.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripPurpose_Opening);
            // 
            // AddPurposeToolStripMenuItem
            // 
            resources.ApplyResources(this.AddPurposeToolStripMenuItem, "AddPurposeToolStripMenuItem");
            this.AddPurposeToolStripMenuItem.Name = "AddPurposeToolStripMenuItem";
            this.AddPurposeToolStripMenuItem.Click += new System.EventHandler(this.AddPurposeToolStripMenuItem_Click);
            // 
            // EditPurposeToolStripMenuItem
            // 
            resources.ApplyResources(this.EditPurposeToolStripMenuItem, "EditPurposeToolStripMenuItem");
            this.EditPurposeToolStripMenuItem.Name = "EditPurposeToolStripMenuItem";
            this.EditPurposeToolStripMenuItem.Click += new System.EventHandler(this.EditPurposeToolStripMenuItem_Click);
            // 
            // DelPurposeToolStripMenuItem
            // 
            resources.ApplyResources(this.DelPurposeToolStripMenuItem, "DelPurposeToolStripMenuItem");
            this.DelPurposeToolStripMenuItem.Name = "DelPurposeToolStripMenuItem";
            this.DelPurposeToolStripMenuItem.Click += new System.EventHandler(this.DelPurposeToolStripMenuItem_Click);
            // 
            // AddLayerToolStripMenuItem
            // 
            resources.ApplyResources(this.AddLayerToolStripMenuItem, "AddLayerToolStripMenuItem");
            this.AddLayerToolStripMenuItem.Name = "AddLayerToolStripMenuItem";
            this.AddLayerToolStripMenuItem.Click += new System.EventHandler(this.AddLayerToolStripMenuItem_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.FlatStyle = false;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEdit.ButtonClick += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.FlatStyle = false;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonDelete.ButtonClick += new System.EventHandler(this.buttonDelete_Click);
            // 
            // purposeListView1
            // 
            resources.ApplyResources(this.purposeListView1, "purposeListView1");
            this.purposeListView1.AllowDrop = true;
            this.purposeListView1.AllowUserToAddRows = false;
            this.purposeListView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.purposeListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderPurposeCode,
            this.columnHeaderCode,
            this.columnHeaderSubSet,
            this.columnHeaderSinglePattern,
            this.columnHeaderSingleWidth,
            this.columnHeaderIsAddInsulation});
            this.purposeListView1.ContextMenuStrip = this.contextMenuStripPurpose;
            this.purposeListView1.EnabledRowsMoveInsertByDragDrop = true;
            this.purposeListView1.FullRowSelect = true;
            this.purposeListView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.purposeListView1.HideSelection = false;
            this.purposeListView1.IntervalScrollByDragDrop = 100;
            this.purposeListView1.MultiSelect = false;
            this.purposeListView1.Name = "purposeListView1";
            this.purposeListView1.OwnerDraw = true;
            this.purposeListView1.RowsDownButton = downButton;
            this.purposeListView1.RowsUpButton = upButton;
            this.purposeListView1.UseCompatibleStateImageBehavior = false;
            this.purposeListView1.View = System.Windows.Forms.View.Details;
            this.purposeListView1.Scrolled += new ListViewScrollableEventHandler(purposeListView1_Scrolled);
            this.purposeListView1.RowsMoveInserted += new ListViewRowsMoveInsertEventHandler(purposeListView1_RowsMoveInserted);
            this.purposeListView1.RowsMoveInsert += new ListViewRowsMoveInsertEventHandler(purposeListView1_RowsMoveInsert);
            this.purposeListView1.RowsMove += new ListViewRowsMoveEventHandler(purposeListView1_RowsMove);
            this.purposeListView1.SelectedIndexChanged += new System.EventHandler(this.purposeListView1_SelectedIndexChanged);
            this.purposeListView1.DoubleClick += new System.EventHandler(this.purposeListView1_DoubleClick);
            // 
            // columnHeaderName
            // 
            resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
            // 
            // columnHeaderPurposeCode
            // 
            resources.ApplyResources(this.columnHeaderPurposeCode, "columnHeaderPurposeCode");
            // 
            // columnHeaderCode
            // 
            resources.ApplyResources(this.columnHeaderCode, "columnHeaderCode");
            // 
            // columnHeaderSubSet
            // 
            resources.ApplyResources(this.columnHeaderSubSet, "columnHeaderSubSet");
            // 
            // columnHeaderSinglePattern
            // 
            resources.ApplyResources(this.columnHeaderSinglePattern, "columnHeaderSinglePattern");
            // 
            // columnHeaderSingleWidth
            // 
            resources.ApplyResources(this.columnHeaderSingleWidth, "columnHeaderSingleWidth");
            // 
            // columnHeaderIsAddInsulation
            // 
            resources.ApplyResources(this.columnHeaderIsAddInsulation, "columnHeaderIsAddInsulation");
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // 
            // flatButtonImport
            // 
            resources.ApplyResources(this.flatButtonImport, "flatButtonImport");
            this.flatButtonImport.DropDownButton = true;
            this.flatButtonImport.FlatStyle = false;
            this.flatButtonImport.Name = "flatButtonImport";
            this.flatButtonImport.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonImport.ButtonClick += new System.EventHandler(this.flatButtonImport_Click);
            // 
            // contextMenuStripSetting
            // 
            resources.ApplyResources(this.contextMenuStripSetting, "contextMenuStripSetting");
            this.contextMenuStripSetting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemLoad,
            this.ToolStripMenuItemSave,
            this.toolStripSeparator1,
            this.ToolStripMenuItemLoadMaster,
            this.ToolStripMenuItemSaveMaster});
            this.contextMenuStripSetting.Name = "contextMenuStripSetting";
            // 
            // ToolStripMenuItemLoad
            // 
            resources.ApplyResources(this.ToolStripMenuItemLoad, "ToolStripMenuItemLoad");
            this.ToolStripMenuItemLoad.Name = "ToolStripMenuItemLoad";
            this.ToolStripMenuItemLoad.Click += new System.EventHandler(this.ToolStripMenuItemLoad_Click);
            // 
            // ToolStripMenuItemSave
            // 
            resources.ApplyResources(this.ToolStripMenuItemSave, "ToolStripMenuItemSave");
            this.ToolStripMenuItemSave.Name = "ToolStripMenuItemSave";
            this.ToolStripMenuItemSave.Click += new System.EventHandler(this.ToolStripMenuItemSave_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // ToolStripMenuItemLoadMaster
            // 
            resources.ApplyResources(this.ToolStripMenuItemLoadMaster, "ToolStripMenuItemLoadMaster");
            this.ToolStripMenuItemLoadMaster.Name = "ToolStripMenuItemLoadMaster";
            this.ToolStripMenuItemLoadMaster.Click += new System.EventHandler(this.ToolStripMenuItemLoadMaster_Click);
            // 
            // ToolStripMenuItemSaveMaster
            // 
            resources.ApplyResources(this.ToolStripMenuItemSaveMaster, "ToolStripMenuItemSaveMaster");
            this.ToolStripMenuItemSaveMaster.Name = "ToolStripMenuItemSaveMaster";
            this.ToolStripMenuItemSaveMaster.Click += new System.EventHandler(this.ToolStripMenuItemSaveMaster_Click);
            // 
            // buttonAddLayer
            // 
            resources.ApplyResources(this.buttonAddLayer, "buttonAddLayer");
            this.buttonAddLayer.FlatStyle = false;
            this.buttonAddLayer.Name = "buttonAddLayer";
            this.buttonAddLayer.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAddLayer.ButtonClick += new System.EventHandler(this.ButtonAddLayer_ButtonClick);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonAddLayer);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.flatButtonImport);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.purposeListView1);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonEdit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PurposeConfigureDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PurposeConfigureDialog_Load);
            this.contextMenuStripPurpose.ResumeLayout(false);
            this.contextMenuStripSetting.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Write-only; the value goes to the list view for its own use and is kept for the add and
        /// edit dialogs.
        /// </summary>
        public Colors Colors
        {
            set
            {
                colors = value;
                purposeListView1.Colors = value;
            }
        }

        /// <summary>
        /// Also read by SetListView to label the width column, so it must be set before purposes
        /// are added.
        /// </summary>
        public Widths Widths
        {
            set
            {
                widths = value;
                purposeListView1.Widths = value;
            }
        }

        /// <summary>
        /// Also read by SetListView to label the pattern column, where entry 1 is the fallback for
        /// an unknown pattern index.
        /// </summary>
        public PatternsEx Patterns
        {
            set
            {
                patterns = value;
                purposeListView1.Patterns = value;
            }
        }

        /// <summary>
        /// Replaced with an empty collection by Clear; only DeletePurpose reads it inside this
        /// dialog.
        /// </summary>
        public UInt32Collection UsedPurposeByContainer
        {
            get
            {
                return usedPurposeByContainer;
            }
            set
            {
                usedPurposeByContainer = value;
            }
        }

        /// <summary>
        /// The getter returns the same collection AddLayer appends to, so the caller can read which
        /// purposes gained a layer.
        /// </summary>
        public UInt32Collection UsedPurposeByLayer
        {
            get
            {
                return usedPurposeByLayer;
            }
            set
            {
                usedPurposeByLayer = value;
            }
        }

        public PartsSubSetOrder PartsSubSetOrder
        {
            set
            {
                partsSubSetOrder = value;
            }
        }

        /// <summary>
        /// The getter refreshes the order from the visible rows first; because UpdatePurposeOrder
        /// rewrites the stored instance in place, the object handed to the setter changes as well.
        /// </summary>
        public PurposeOrder PurposeOrder
        {
            get
            {
                UpdatePurposeOrder();
                return purposeOrder;
            }
            set
            {
                purposeOrder = value;
            }
        }

        /// <summary>
        /// Gives the text for the subset column, with a fixed placeholder when the purpose's subset
        /// ID matched no known subset.
        /// </summary>
        private string GetPartsSubsetName(PartsSubSet subset)
        {
            if (subset == null)
            {
                return "未設定";
            }

            string retValue = subset.Name;
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Linear search by ID; returns null when no subsets were added or none matches, and the
        /// first match wins if IDs repeat.
        /// </summary>
        private PartsSubSet GetPartsSubset(uint id)
        {
            if (partsSubSets == null)
            {
                return null;
            }
            foreach (PartsSubSet set in partsSubSets)
            {
                if (set.ID == id)
                {
                    GC.KeepAlive(this);
                    return set;
                }
            }
            return null;
        }

        /// <summary>
        /// Raised only after the add dialog closes with OK; the handler gets the filled PurposeArg,
        /// and the add handler does not put a row into the list itself.
        /// </summary>
        public delegate void CreatePurposeEventHandler(PurposeArg e);
        public event CreatePurposeEventHandler CreatePurpose;
        /// <summary>
        /// Calls the subscribers synchronously and does nothing when there are none.
        /// </summary>
        protected void raise_CreatePurpose(PurposeArg value0)
        {
            if (CreatePurpose != null)
            {
                CreatePurpose(value0);
            }
        }

        public delegate void DeletePurposeEventHandler(UInt32 id);
        /// <summary>
        /// Raised by DeletePurpose with the purpose ID just before the purpose is removed from the
        /// list and its row.
        /// </summary>
        public event DeletePurposeEventHandler DeletePurposeEvent;
        protected void raise_DeletePurposeEvent(UInt32 value0)
        {
            if (DeletePurposeEvent != null)
            {
                DeletePurposeEvent(value0);
            }
        }

        /// <summary>
        /// Flat copy of a purpose's editable fields, filled by the edit dialog through
        /// SetPurposeArg and read from or written to a Purpose with GetPurpose and SetPurpose.
        /// </summary>
        public class PurposeArg
        {
            public string Category;
            public string PurposeType;
            public string Name;
            public string ManualCode;
            public bool QuoteCode;
            public string CodePartsPath;
            public Int16 PenColor;
            public Int16 PenWidth;
            public Int16 SinglePenPattern;
            public Int16 SinglePenWidth;
            public string JointMarkSubSet;
            public UInt32 PartsSubSetID;
            public string BeBridgeCode;
            public int SectionMarkType;
            public string FlowDirection;
            public ValleLia.Entities.FacilityItems.Size Size;
            public int HeightFlag;
            public double Height;
            public Tools.SettingsProvider Options;
            public double PackingLength;
            public bool UsePacking;
            public Boolean IsAddThermalInsulationThickness;
            public System.Collections.Generic.Dictionary<double, double> PipeThermalInsulationThicknessDic;
            public System.Collections.Generic.Dictionary<double, double> DuctThermalInsulationThicknessDic;
            public double OverSizePipeThermalInsulationThickness;
            public double OverSizeDuctThermalInsulationThickness;

            /// <summary>
            /// Options is created here so SetPurpose and GetPurpose can clear and fill it without a
            /// null check.
            /// </summary>
            public PurposeArg()
            {
                Options = new SettingsProvider();
            }

            /// <summary>
            /// Writes every field onto the purpose; the two thickness dictionaries are assigned by
            /// reference, so afterwards the purpose and this argument share the same dictionary
            /// objects.
            /// </summary>
            public void SetPurpose(Purpose purpose)
            {
                purpose.Category = Category;
                purpose.PurposeType = PurposeType;
                purpose.Name = Name;
                purpose.ManualCode=ManualCode;
                purpose.QuoteCode = QuoteCode;
                purpose.CodePartsPath = CodePartsPath;
                purpose.PenColor = PenColor;
                purpose.PenWidth = PenWidth;
                purpose.SinglePenPattern = SinglePenPattern;
                purpose.SinglePenWidth = SinglePenWidth;
                purpose.SubSetID = PartsSubSetID;
                purpose.JointMarkSubSet = JointMarkSubSet;
                purpose.BeBridgeCode5 = BeBridgeCode;
                purpose.SectionMarkType = SectionMarkType;
                // The flow direction travels as text and is converted by the purpose itself.
                purpose.SetFlowDirection(FlowDirection);
                purpose.Size = Size;
                purpose.HeightFlag = HeightFlag;
                purpose.Height = Height;
                purpose.PackingLength = PackingLength;
                purpose.UsePacking = UsePacking;
                purpose.IsAddThermalInsulationThickness = IsAddThermalInsulationThickness;
                purpose.PipeThermalInsulationThicknessDic = PipeThermalInsulationThicknessDic;
                purpose.DuctThermalInsulationThicknessDic = DuctThermalInsulationThicknessDic;
                purpose.OverSizePipeThermalInsulationThickness = OverSizePipeThermalInsulationThickness;
                purpose.OverSizeDuctThermalInsulationThickness = OverSizeDuctThermalInsulationThickness;
                // Clearing first means option keys absent from this argument do not survive on the
                // purpose; AddByOverwrite then copies all of Options.
                purpose.Option.Clear();
                SettingsProvider provider = Options;
                purpose.Option.AddByOverwrite(provider);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Reads every field from the purpose; both thickness dictionaries on the purpose must
            /// be non-null, since their Keys are enumerated without a check.
            /// </summary>
            public void GetPurpose(Purpose purpose)
            {
                Category = purpose.Category;
                PurposeType = purpose.PurposeType;
                Name = purpose.Name;
                ManualCode = purpose.ManualCode;
                QuoteCode = purpose.QuoteCode;
                CodePartsPath = purpose.CodePartsPath;
                PenColor = purpose.PenColor;
                PenWidth = purpose.PenWidth;
                SinglePenPattern = purpose.SinglePenPattern;
                SinglePenWidth = purpose.SinglePenWidth;
                PartsSubSetID = purpose.SubSetID;
                JointMarkSubSet = purpose.JointMarkSubSet;
                BeBridgeCode = purpose.BeBridgeCode5;
                SectionMarkType = purpose.SectionMarkType;
                FlowDirection = purpose.GetFlowDirectionText();
                Size = purpose.Size;
                HeightFlag = purpose.HeightFlag;
                Height = purpose.Height;
                 PackingLength = purpose.PackingLength;
                UsePacking = purpose.UsePacking;
                IsAddThermalInsulationThickness = purpose.IsAddThermalInsulationThickness;
                // Copied key by key into new dictionaries so that later edits to this argument do
                // not change the purpose's own dictionaries.
                PipeThermalInsulationThicknessDic = new Dictionary<double, double>();
                foreach(var key in purpose.PipeThermalInsulationThicknessDic.Keys)
                {
                    PipeThermalInsulationThicknessDic[key] = purpose.PipeThermalInsulationThicknessDic[key];
                }
                DuctThermalInsulationThicknessDic = new Dictionary<double, double>();
                foreach (var key in purpose.DuctThermalInsulationThicknessDic.Keys)
                {
                    DuctThermalInsulationThicknessDic[key] = purpose.DuctThermalInsulationThicknessDic[key];
                }
                OverSizePipeThermalInsulationThickness = purpose.OverSizePipeThermalInsulationThickness;
                OverSizeDuctThermalInsulationThickness = purpose.OverSizeDuctThermalInsulationThickness;
                // Cleared before copying so options left from an earlier GetPurpose call do not
                // mix with this purpose's options.
                Options.Clear();
                Options.AddByOverwrite(purpose.Option);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Resets the purposes, subsets and both used-ID collections but leaves purposeOrder,
        /// colors, widths and patterns alone; the rows are not rebuilt until SetListView runs.
        /// </summary>
        public void Clear()
        {
            purposes = new List<Purpose>();
            partsSubSets = new List<PartsSubSet>();
            usedPurposeByContainer = new UInt32Collection();
            usedPurposeByLayer = new UInt32Collection();
        }

        /// <summary>
        /// PurposeEditDialog の LayerButtonClick イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void PurposeEditDialog_LayerSettingButtonClick(object sender, System.EventArgs e)
        {
            // Runs when the edit dialog's layer setting button is clicked; every Layer entity
            // whose PurposeID equals the edited purpose's ID is passed to the dialog's
            // UpdateLayer, and an ID of 0 skips the scan.
            PurposeEditDialog dialog = sender as PurposeEditDialog;
            if (dialog != null)
            {
                UInt32 id = dialog.EditPurposeID;
                if(id != 0)
                {
                    // Collects the results of all layers so the layer panel refresh and the
                    // information message happen once, however many layers changed.
                    Boolean isChanged = false;
                    foreach (ValleLia.Entities.Drawing.Layer layer in command.get_Entities(typeof(ValleLia.Entities.Drawing.Layer)))
                    {
                        if (layer.PurposeID == id)
                        {
                            if (dialog.UpdateLayer(layer))
                            {
                                isChanged = true;
                            }
                        }
                    }

                    //レイヤーが変更されたらレイヤタブの情報を更新
                    if (isChanged)
                    {
                        command.LayersPanel.UpdateItems();

                        Application.MessageBox.ShowInformation("レイヤーに設定を反映します。\n※[用途の設定]ダイアログを[OK]で閉じると反映します。", dialog.Text);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// contextMenuStripPurpose の Opening イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void contextMenuStripPurpose_Opening(object sender, CancelEventArgs e)
        {
            // The context menu copies the buttons' Enabled state, so SetButtonEnabled is the one
            // place that decides what is available.
            AddPurposeToolStripMenuItem.Enabled = buttonAdd.Enabled;
            EditPurposeToolStripMenuItem.Enabled = buttonEdit.Enabled;
            DelPurposeToolStripMenuItem.Enabled = buttonDelete.Enabled;
            AddLayerToolStripMenuItem.Enabled = buttonAddLayer.Enabled;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// AddPurposeToolStripMenuItem の Click イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void AddPurposeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The per-group name lists become the dialog's UsedNames; the selected purpose, if
            // any, seeds the new purpose's values.
            List<Tuple<string, StringCollection>> names = GetAllPurposeNames();
            PurposeEditDialog dialog = new PurposeEditDialog(sheets, false);
            dialog.PartsSubSets = partsSubSets;
            dialog.Colors = colors;
            dialog.Widths = widths;
            dialog.Patterns = patterns;
            dialog.UsedNames = names;
            dialog.PartsSubSetOrder = partsSubSetOrder;

            Purpose purpose = GetCurrentPurpose();
            if (purpose != null)
            {
                dialog.SetPurpose(purpose);
            }
            // On OK the dialog's values go into a new PurposeArg that is raised as CreatePurpose;
            // on cancel nothing is created.
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                PurposeArg args = new PurposeArg();
                dialog.SetPurposeArg(args);
                raise_CreatePurpose(args);
            }
            // Runs after OK and after cancel, so changes the dialog made to other purposes are
            // carried over in both cases, and the rows are rebuilt only when it reports an
            // insulation update.
            dialog.ReflectPurposes(purposes);
            if(dialog.IsUpdateInsulation)
            {
                SetListView();
            }
        }

        /// <summary>
        /// PurposeConfigureDialog の Load イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void PurposeConfigureDialog_Load(object sender, System.EventArgs e)
        {
            // Selecting the first row enables the edit, delete and layer buttons through
            // SelectedIndexChanged; with no rows nothing is selected.
            if (purposeListView1.Items.Count > 0)
            {
                purposeListView1.Items[0].Selected = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// purposeListView1 の DoubleClick イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void purposeListView1_DoubleClick(object sender, System.EventArgs e)
        {
            EditPurpose();
        }

        /// <summary>
        /// EditPurposeToolStripMenuItem の Click イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void EditPurposeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            EditPurpose();
        }

        /// <summary>
        /// Opens the edit dialog for the selected purpose and writes the result back into that same
        /// Purpose object; nothing happens when no row is selected.
        /// </summary>
        private void EditPurpose()
        {
            Purpose current = GetCurrentPurpose();
            if (current != null)
            {
                string oldName = current.Name;
                // The collections from GetAllPurposeNames are fresh, so removing the current name
                // from them changes nothing else; keeping the purpose's own name is then not seen
                // as a duplicate.
                List<Tuple<string, StringCollection>> oldNames = GetAllPurposeNames();
                List<Tuple<string, StringCollection>> newNames = new List<Tuple<string, StringCollection>>();

                foreach (Tuple<string, StringCollection> name in oldNames)
                {
                    StringCollection names = name.Item2;
                    if (names != null)
                    {
                        if (names.Contains(oldName))
                        {
                            names.Remove(oldName);
                        }
                        newNames.Add(new Tuple<string, StringCollection>(name.Item1, names));
                    }
                }

                PurposeEditDialog dialog = new PurposeEditDialog(sheets, true);
                dialog.Colors = colors;
                dialog.Widths = widths;
                dialog.Patterns = patterns;
                dialog.PartsSubSets = partsSubSets;
                dialog.UsedNames = newNames;
                dialog.EditPurpose = current;
                dialog.PartsSubSetOrder = partsSubSetOrder;
                dialog.InitEditDialog(current);
                dialog.LayerSettingButtonClick += new System.EventHandler(PurposeEditDialog_LayerSettingButtonClick);
                //for Electric, must not delete onlyone
                bool condition1 = false;
                string oldPurposeType = current.PurposeType;
                if (current.PurposeType == "未設定の配管" || current.PurposeType == "未設定のダクト")
                {
                    if (GetPurposeCount(current.PurposeType) == 1)
                        condition1 = true;
                }

                if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                {
                    // The order is read from the rows before the rename, so ExchangeName can put
                    // the new name in the old name's slot and the row keeps its position when the
                    // list is rebuilt.
                    UpdatePurposeOrder();
                    PurposeArg args = new PurposeArg();
                    dialog.SetPurposeArg(args);
                    // The refusal comes after the dialog has closed with OK; returning here also
                    // skips the ReflectPurposes call below.
                    if (condition1 && oldPurposeType != args.PurposeType)
                    {
                        Application.MessageBox.ShowError(string.Format("{0}の用途を変えることができません。{1}の用途は最低ひとつ必要です。", current.Name, current.PurposeType));
                        GC.KeepAlive(this);
                        return;
                    }
                    else
                    {
                        // The Purpose written here is the one held in the row's Tag and in
                        // purposes, so SetListView shows the new values without any lookup.
                        args.SetPurpose(current);

                        purposeOrder.ExchangeName(oldName, current.Name);
                        //ListView更新
                        SetListView(true);
                    }
                }

                // Runs whether the dialog closed with OK or not, as in the add path.
                dialog.ReflectPurposes(purposes);
                if (dialog.IsUpdateInsulation)
                {
                    SetListView(true);
                }


            }
        }

        /// <summary>
        /// Returns the Purpose in the first selected row's Tag; MultiSelect is off, so at most one
        /// row is selected, and null comes back when nothing is selected, purposes is null or the
        /// Tag is not a Purpose.
        /// </summary>
        private Purpose GetCurrentPurpose()
        {
            if (purposeListView1.SelectedItems != null && purposeListView1.SelectedItems.Count != 0)
            {
                if (purposes != null)
                {
                    var retValue = purposeListView1.SelectedItems[0].Tag as Purpose;
                    GC.KeepAlive(this);
                    return retValue;
                }
            }
            return null;
        }

        /// <summary>
        /// DelPurposeToolStripMenuItem の Click イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void DelPurposeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            DeletePurpose();
        }

        /// <summary>
        /// Deletes the selected purpose only after two checks: a protected type must keep at least
        /// one other purpose of that type, and the ID must be absent from both used-ID collections.
        /// </summary>
        private void DeletePurpose()
        {
            Purpose current = GetCurrentPurpose();
            if (current != null)
            {
                //for Electric, must not delete onlyone
                if (current.PurposeType == "未設定の配管" || current.PurposeType == "未設定のダクト")
                {
                    // A count below 2 means this row is the last of its type, so deletion stops
                    // with an error naming the type's display name.
                    if (GetPurposeCount(current.PurposeType) < 2)
                    {
                        string message = Application.PurposeList.GetDisplayNameOfPurposeType(current.PurposeType);
                        string title = "用途の削除";
                        Application.MessageBox.ShowError(string.Format("{0}は削除できません。{1}の用途は最低ひとつ必要です。", current.Name, message), title);
                        GC.KeepAlive(this);
                        return;
                    }
                }
                if (purposeListView1.SelectedItems.Count > 0)
                {
                    string message = null;
                    bool usedInDrawing = false;
                    // The error text names the container use, the layer use, or both joined
                    // together, depending on which collections hold the ID.
                    if (usedPurposeByContainer.Contains(current.ID))
                    {
                        message = "図面";
                        usedInDrawing = true;
                    }
                    if (usedPurposeByLayer.Contains(current.ID))
                    {
                        if (usedInDrawing)
                        {
                            message = message + "、";
                        }
                        message = message + "レイヤー";
                    }
                    else if (!usedInDrawing)
                    {
                        // Deletion happens only when neither collection holds the ID; the event
                        // fires first, then the purpose leaves purposes and its row leaves the
                        // list view, and purposeOrder is left as it is until the next
                        // UpdatePurposeOrder.
                        raise_DeletePurposeEvent(current.ID);
                        purposes.Remove(current);
                        purposeListView1.Items.Remove(purposeListView1.SelectedItems[0]);
                        GC.KeepAlive(this);
                        return;
                    }
                    Application.MessageBox.ShowError(string.Format("{0}で使用されているため、削除できません。", message), "用途の削除");
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// AddLayerToolStripMenuItem の Click イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void AddLayerToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            AddLayer();
        }

        /// <summary>
        /// Opens the layer dialog preset from the selected purpose and, when a layer is created,
        /// records the purpose as used by a layer; with nothing selected no dialog is shown.
        /// </summary>
        private void AddLayer()
        {
            LayerSettingDialog dialog = new LayerSettingDialog();
            dialog.Colors = command.Colors;
            dialog.Patterns = command.Patterns;
            dialog.Widths = command.Widths;

            Tools.LayerGroups groups = command.GetLayerGroups();
            dialog.GroupNames = groups.GetGroupNameList();

            dialog.UsedNames = command.Layers.GetLayerNames();
            dialog.IsUseNonSearchColor = Application.StaticSettings.IsUseNonSearchColor;
            dialog.NonSearchColors = command.Colors;
            dialog.NonSearchColor = Application.StaticSettings.NonSearchColor;

            // This local list, built from the grouped rows in display order, hides the purposes
            // field for the rest of the method.
            List<Purpose> purposes = new List<Purpose>();

            foreach (ListViewGroup group in purposeListView1.Groups)
            {
                foreach (ListViewItem item in group.Items)
                {
                    var purpose = item.Tag as Purpose;
                    if (purpose != null)
                    {
                        purposes.Add(purpose);
                    }
                }
            }

            dialog.Purposes = purposes;

            // Keyed by subset ID; a later subset with a repeated ID replaces the earlier one.
            Dictionary<uint, PartsSubSet> dic = new Dictionary<uint, PartsSubSet>();
            foreach (PartsSubSet set in partsSubSets)
            {
                dic[set.ID] = set;
            }
            dialog.PartsSubSetDic = dic;

            dialog.SetPartsSubSetSorter(new PartsSubSet.TreeComboBoxSorter(partsSubSetOrder));

            Purpose current = GetCurrentPurpose();
            if (current != null)
            {
                // Zero values on the purpose are replaced with fixed defaults: pen color 7, pen
                // width 1, single pen width 1 and single pen pattern 1; the pen pattern is always
                // set to 1.
                if (current.PenColor != 0)
                {
                    dialog.PenColor = current.PenColor;
                }
                else
                {
                    dialog.PenColor = 7;
                }

                if (current.PenWidth != 0)
                {
                    dialog.PenWidth = current.PenWidth;
                }
                else
                {
                    dialog.PenWidth = 1;
                }
                dialog.PenPattern = 1;

                if (current.SinglePenWidth != 0)
                {
                    dialog.SinglePenWidth = current.SinglePenWidth;
                }
                else
                {
                    dialog.SinglePenWidth = 1;
                }

                if (current.SinglePenPattern != 0)
                {
                    dialog.SinglePenPattern = current.SinglePenPattern;
                }
                else
                {
                    dialog.SinglePenPattern = 1;
                }
                // The category is fixed and its control disabled, so the layer dialog always
                // creates a facility layer tied to this purpose and its subset.
                dialog.Category = ValleLia.Drawing.Layer.LayerCategory.Facility;
                dialog.DisableCategory();

                dialog.PurposeID = current.ID;
                dialog.PartsSubSetID = current.SubSetID;

                dialog.SetDefaultName(current.PurposeName);

                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    // A nonzero return from CreateLayer is taken as success; only then is the ID
                    // recorded and the layer panel refreshed.
                    if (command.CreateLayer(dialog) != 0)
                    {
                        // The check keeps the ID from being stored twice when several layers are
                        // made for one purpose.
                        if (!usedPurposeByLayer.Contains(current.ID))
                        {
                            usedPurposeByLayer.Add(current.ID);
                        }
                        command.LayersPanel.UpdateItems();
                        Application.MessageBox.ShowInformation("レイヤーを追加します。\n※[用途の設定]ダイアログを[OK]で閉じると反映します。", dialog.Text);
                    }
                }
                GC.KeepAlive(this);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds a group with one extra row: every row of the group is taken out of the list
        /// view, the new item is placed at index, and all rows are added back to the list view and
        /// the group in that order.
        /// </summary>
        private void InsertToGroup(ListViewGroup group, int index, ListViewItem item)
        {
            //現存のアイテムを取得しリストビューから削除する。
            List<ListViewItem> list = new List<ListViewItem>();
            foreach (ListViewItem oldItem in group.Items)
            {
                list.Add(oldItem);
            }
            foreach (ListViewItem removeItem in list)
            {
                purposeListView1.Items.Remove(removeItem);
            }

            //iindex番目に挿入する。
            if (index >= 0 && index < list.Count)
            {
                list.Insert(index, item);
            }
            else
            {
                list.Add(item);
            }

            //グループにアイテムを追加する。
            foreach (ListViewItem newItem in list)
            {
                group.Items.Add(purposeListView1.Items.Add(newItem));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Walks the groups in collection order and the rows inside each group in order, so the
        /// names come out in the order the user sees, grouped by category.
        /// </summary>
        private void UpdatePurposeOrder()
        {
            purposeOrder.ClearPurpose();
            for (int groupIndex = 0; groupIndex < purposeListView1.Groups.Count; groupIndex++)
            {
                for (int index = 0; index < purposeListView1.Groups[groupIndex].Items.Count; index++)
                {
                    purposeOrder.Add(purposeListView1.Groups[groupIndex].Items[index].Text);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns one entry per group, pairing the group's header text with the distinct row names
        /// in it; a group without rows still yields an empty collection.
        /// </summary>
        private List<Tuple<string, StringCollection>> GetAllPurposeNames()
        {
            List<Tuple<string, StringCollection>> retValue = new List<Tuple<string, StringCollection>>();

            for (int groupIndex = 0; groupIndex < purposeListView1.Groups.Count; groupIndex++)
            {
                StringCollection purposeNames = new StringCollection();
                for (int index = 0; index < purposeListView1.Groups[groupIndex].Items.Count; index++)
                {
                    if (!purposeNames.Contains(purposeListView1.Groups[groupIndex].Items[index].Text))
                    {
                        purposeNames.Add(purposeListView1.Groups[groupIndex].Items[index].Text);
                    }
                }
                retValue.Add(new Tuple<string, StringCollection>(purposeListView1.Groups[groupIndex].Header, purposeNames));
            }
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Counts rows in the list view, not entries in purposes, whose Purpose has the given type.
        /// </summary>
        private Int32 GetPurposeCount(string purposeType)
        {
            Int32 retValue = 0;
            for (int i = 0; i < purposeListView1.Items.Count; i++)
            {
                var purpose = purposeListView1.Items[i].Tag as Purpose;
                if ((purpose != null) && (purpose.PurposeType == purposeType))
                    retValue++;
            }
            GC.KeepAlive(this);
            return retValue;
        }


        /// <summary>
        /// Builds a PurposeCreateItem holding every purpose keyed by name, the subsets those
        /// purposes use, any custom line patterns they use and the current row order, then saves it
        /// to filename.
        /// </summary>
        private void Export(string filename)
        {
            PurposeCreateItem item = new PurposeCreateItem();
            CustomPatterns ownerCustomPatterns = command.Patterns.CustomPatterns;
            // Used as a set of subset IDs; key and value are the same ID.
            Dictionary<uint, uint> subsetsForPurpose = new Dictionary<uint, uint>();
            foreach (Purpose purpose in purposes)
            {
                //Purpose情報格納
                item.PurposeInfos.Infos[purpose.Name] = purpose.GetPurposeInfo();

                // パーツサブセット情報の格納
                subsetsForPurpose[purpose.SubSetID] = purpose.SubSetID;

                //カスタムパターン格納
                if (CustomPatterns.IsCustomPattern(purpose.SinglePenPattern))
                {
                    // Custom patterns are copied into the file's own pattern table, and each
                    // purpose's stored pattern is rewritten to its index in that table.
                    if (item.CustomPatterns == null)
                    {
                        item.CustomPatterns = new CustomPatterns();
                    }
                    if (ownerCustomPatterns.Contains(purpose.SinglePenPattern))
                    {
                        string name = ((Tools.Patterns.Item)ownerCustomPatterns.get_Item(purpose.SinglePenPattern)).Name;
                        Int16 penPattern = item.CustomPatterns.Find(name);
                        // Find returning 0 means the pattern name is not in the file table yet, so
                        // it is added and Add's result becomes the index; a second purpose using
                        // the same name reuses that index.
                        if (penPattern == 0)
                        {
                            float[] pattern = ((Tools.Patterns.Item)ownerCustomPatterns.get_Item(purpose.SinglePenPattern)).Pattern;
                            string newname = ((Tools.Patterns.Item)ownerCustomPatterns.get_Item(purpose.SinglePenPattern)).Name;
                            penPattern = item.CustomPatterns.Add(newname, pattern);
                        }
                        item.PurposeInfos.Infos[purpose.Name].SinglePenPattern = penPattern;
                    }
                    else
                    {
                        // A custom pattern the owner does not have is written as 0.
                        item.PurposeInfos.Infos[purpose.Name].SinglePenPattern = 0;
                    }
                }
            }

            foreach (PartsSubSet partsSubSet in partsSubSets)
            {
                // Only subsets referenced by at least one purpose are written, keyed by subset
                // name.
                if (subsetsForPurpose.ContainsKey(partsSubSet.ID))
                {
                    item.PartsSubSetInfos.Infos[partsSubSet.Name] = partsSubSet.GetPartsSubSetInfo();
                }
            }

            // 用途順情報を格納
            UpdatePurposeOrder();
            item.PurposeOrder = purposeOrder;

            // セーブ
            if (item.Save(filename) == false)
            {
                Application.MessageBox.Show("用途の保存中にエラーが発生しました。", " ― ");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Loads a purpose file, upgrades older formats, lets the user confirm in the import dialog
        /// and passes the result to command.Import before rebuilding the rows; a failed load
        /// returns with no message.
        /// </summary>
        private void Import(string filename)
        {
            PurposeCreateItem createItem = new PurposeCreateItem();

            if (createItem.Load(filename))
            {
                if (createItem.PurposeOrder != null)
                {
                    createItem.PurposeOrder.SetDefaultCategories(Application.PurposeList);
                }

                // The upgrades are cumulative in ascending order: a file with LoadVersion 3 goes
                // through all three conversions, one with LoadVersion 5 only through the last.
                if (createItem.LoadVersion < 4)
                {
                    // The first conversion takes its reference values from the default purpose
                    // data file in the local data folder.
                    PurposeCreateItem Item = new PurposeCreateItem();
                    string filepath = Application.Directories.DefaultLocalDataFiles + "PurposeInfos.dat";
                    Item.Load(filepath);
                    createItem.ConvertPurposeInsulation2020SP1(Item);
                }

                if (createItem.LoadVersion < 5)
                {
                    createItem.ConvertUsePacking2022REV9();
                }
                if (createItem.LoadVersion < 6)
                {
                    createItem.ConvertPurposeCodeSetup2025();
                }
                PurposeConfigureImportDialog dialog = new PurposeConfigureImportDialog();
                PurposeOrder order = createItem.PurposeOrder;
                // A file without its own order is shown to the import dialog with the dialog's
                // current order instead.
                if (order != null)
                {
                    dialog.SetPurpose(createItem.PurposeInfos, order);
                }
                else
                {
                    dialog.SetPurpose(createItem.PurposeInfos, purposeOrder);
                }

                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    CustomPatterns customPatterns = createItem.CustomPatterns;
                    PartsSubSetInfos subsetInfos = createItem.PartsSubSetInfos;
                    PurposeOrder newOrder = createItem.PurposeOrder;
                    PurposeInfos purposeInfos = createItem.PurposeInfos;

                    // OverWrite comes from the user's choice in the import dialog; the rows are
                    // rebuilt afterwards from whatever the dialog's lists hold by then.
                    command.Import(
                        purposeInfos,
                        newOrder,
                        subsetInfos,
                        customPatterns,
                        dialog.OverWrite);

                    SetListView();
                }
            }
        }


        /// <summary>
        /// Appends only the Purpose entities from ents, replaces the order when one is given and
        /// rebuilds the rows; a null ents changes nothing.
        /// </summary>
        public void AddPurpose(DbEntities ents, PurposeOrder purposeOrder, Boolean select)
        {
            if (ents != null)
            {
                if (purposes == null)
                {
                    purposes = new List<Purpose>();
                }
                foreach (DbEntity entity in ents.Values)
                {
                    Purpose purpose = entity as Purpose;
                    if (purpose != null)
                    {
                        purposes.Add(purpose);
                    }
                }

                if (purposeOrder != null)
                {
                    this.purposeOrder = purposeOrder;
                }

                SetListView();
            }
        }

        /// <summary>
        /// Appends one purpose and rebuilds the rows, selecting and scrolling to its row.
        /// </summary>
        public void AddPurpose(Purpose purpose, Boolean select)
        {
            if (purposes == null)
            {
                purposes = new List<Purpose>();
            }
            purposes.Add(purpose);

            // Capturing the visible order first keeps the existing rows in place; the new name is
            // not in the order, so SetListView places it after the ordered purposes according to
            // its type.
            UpdatePurposeOrder();

            SetListView();

            foreach (ListViewItem item in purposeListView1.Items)
            {
                if ((item.Tag as Purpose) == purpose)
                {
                    item.Selected = true;
                    // Scrolls to the last row first and then back to the new row.
                    ListViewItem bottom = purposeListView1.GetBottomListViewItem();
                    if (bottom != null)
                    {
                        purposeListView1.EnsureVisible(bottom.Index);
                    }
                    purposeListView1.EnsureVisible(item.Index);
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends with no check for repeated IDs; the subset column shows it only after the next
        /// SetListView.
        /// </summary>
        public void AddPartsSubSet(PartsSubSet subset)
        {
            if (partsSubSets == null)
            {
                partsSubSets = new List<PartsSubSet>();
            }
            partsSubSets.Add(subset);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds every group and row from purposes, keeps the selection by purpose ID and, when
        /// keepOrigin is true, restores the previous scroll position.
        /// </summary>
        public void SetListView(Boolean keepOrigin)
        {
            SetButtonEnabled();
            Purpose current = GetCurrentPurpose();
            // Set only when the list view reports its origin, so the scroll restore below is
            // skipped if it cannot.
            Point? preOrign = null;

            if (keepOrigin)
            {
                Point preOrigin = Point.Empty;
                if (purposeListView1.TryGetOrigin(ref preOrigin))
                {
                    preOrign = preOrigin;
                }
            }

            //ListView.SelectedIndexChangedのイベントをキャンセルするために、まとめて更新する。
            purposeListView1.BeginUpdate();

            try
            {
                // Rows and groups are cleared before the null check, so with no purposes the list
                // simply ends up empty.
                purposeListView1.Items.Clear();

                purposeListView1.Groups.Clear();

                if (purposes == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                PurposeList list = Application.PurposeList;
                if (list != null)
                {
                    // Groups are created first in Application.PurposeList order, which fixes the
                    // order groups appear in.
                    foreach (PurposeCategory category in list)
                    {
                        purposeListView1.Groups.Add(category.GroupName, category.DisplayGroupName);
                    }
                }

                List<Purpose> newPurposes = new List<Purpose>();

                int pos;

                //存在するpurposeOrderで指定されたpartsをリストに追加。
                int index, orderIndex;
                // First pass: for order B, A and purposes A, B, C the result starts B, A and
                // purposes keeps only C; every purpose sharing a name lands at that name's slot.
                for (orderIndex = 0; orderIndex < purposeOrder.Count; orderIndex++)
                {
                    for (pos = 0; pos < purposes.Count; pos++)
                    {
                        if (purposes[pos].Name == purposeOrder[orderIndex])
                        {
                            newPurposes.Add(purposes[pos]);
                            purposes.RemoveAt(pos);
                            // RemoveAt shifts the later elements down, so stepping pos back keeps
                            // the next one from being skipped.
                            pos--;
                        }
                    }
                }

                // 残りのパーツを標準パーツリストの順にしたがって登録する。

                if (purposes.Count != 0)
                {
                    // Second pass: leftover purposes are taken by type, category by category and
                    // entry by entry in Application.PurposeList order.
                    for (int classNo = 0; classNo < Application.PurposeList.Count; classNo++)
                    {
                        for (int detailNo = 0; detailNo < Application.PurposeList[classNo].Count; detailNo++)
                        {
                            for (pos = 0; pos < purposes.Count; pos++)
                            {
                                string displayName = Application.PurposeList[classNo][detailNo].Name;
                                if (purposes[pos].PurposeType == displayName)
                                {
                                    newPurposes.Add(purposes[pos]);
                                    purposes.RemoveAt(pos);
                                    pos--;
                                }
                            }
                        }
                    }
                }

                // Purposes matched by neither pass are left in the old list and do not appear in
                // the new one.
                purposes = newPurposes;

                foreach (Purpose purpose in purposes)
                {
                    string imagekey = "PurposeListItem";
                    // The name serves as both the item key and the Text that UpdatePurposeOrder
                    // and GetAllPurposeNames read back.
                    ListViewItem item = purposeListView1.Items.Add(purpose.Name, purpose.Name, imagekey);
                    item.Tag = purpose;
                    item.SubItems.Add(purpose.GetNoteTextCode());

                    // The code column repeats the note code when QuoteCode is set, shows the
                    // symbol display name for a symbol path (Tag true), and is empty otherwise;
                    // the Tag tells the two text sources apart.
                    if (purpose.QuoteCode)
                    {
                        item.SubItems.Add(purpose.GetNoteTextCode()).Tag = false;
                    }
                    else if (!string.IsNullOrEmpty(purpose.CodePartsPath))
                    {
                        string text = purpose.CodePartsPath;
                        string displayMemberName = "OptionPurposeEditDialog.PurposeSymbol";
                        ValueList symbolList = Application.ValueLists[displayMemberName];
                        if (symbolList != null)
                        {
                            text = symbolList.get_NameOfValue(purpose.CodePartsPath);
                        }
                        item.SubItems.Add(text).Tag = true;
                    }
                    else
                    {
                        string nullString = "";
                        item.SubItems.Add(nullString).Tag = false;
                    }

                    PartsSubSet subSet = GetPartsSubset(purpose.SubSetID);

                    item.SubItems.Add(GetPartsSubsetName(subSet));

                    // 電気の場合は電気配管、電気配管兼用のサブセットのみ線種・線幅を表示する
                    if (!purpose.IsElectric() || (subSet != null && (subSet.IsElPipe() || subSet.IsElCablePipe())))
                    {
                        // An unknown pattern or width index shows the name of entry 1, while the
                        // Tag keeps the purpose's own value.
                        if (patterns.Contains(purpose.SinglePenPattern))
                        {
                            index = purpose.SinglePenPattern;
                            string handlename = patterns[index].Name;
                            item.SubItems.Add(handlename).Tag = purpose.SinglePenPattern;
                        }
                        else
                        {
                            string handlename = patterns[1].Name;
                            item.SubItems.Add(handlename).Tag = purpose.SinglePenPattern;
                        }

                        Int32 w = purpose.SinglePenWidth;
                        if (widths.IsEnableIndex(w))
                        {
                            string mm = "###";
                            int idx = purpose.SinglePenWidth;
                            string handleName = widths[idx].Name;
                            item.SubItems.Add(handleName + mm).Tag = purpose.SinglePenWidth;
                        }
                        else
                        {
                            string mm = "###";
                            string handleName = widths[1].Name;
                            item.SubItems.Add(handleName + mm).Tag = purpose.SinglePenWidth;
                        }
                    }
                    // The insulation column is added only for non-electric purposes, so electric
                    // rows carry fewer sub-items.
                    if (!purpose.IsElectric())
                    {
                        var isAdd=  purpose.IsAddThermalInsulationThickness;
                        var message = isAdd ? "あり" : "なし";
                        item.SubItems.Add(message).Tag=isAdd;
                    }

                    // The group comes from the purpose's category; an unknown category uses its
                    // raw text as both key and header.
                    string groupName = purpose.Category;
                    string displayGroupName = purpose.Category;
                    PurposeCategory category2 = Application.PurposeList[purpose.Category];
                    if (category2 != null)
                    {
                        groupName = category2.GroupName;
                        displayGroupName = category2.DisplayGroupName;
                    }
                    purposeListView1.Groups.Add(groupName, displayGroupName);
                    // The string indexer returns the first group with this key, so the row joins a
                    // group created earlier when one exists; any group left without rows is
                    // dropped by the pass below.
                    purposeListView1.Groups[groupName].Items.Add(item);
                }

                //組内にアイテムがない場合に、組列を削除。
                for (orderIndex = 0; orderIndex < purposeListView1.Groups.Count; )
                {
                    // The index moves on only when no group was removed, since RemoveAt shifts the
                    // rest down.
                    if (purposeListView1.Groups[orderIndex].Items.Count == 0)
                    {
                        purposeListView1.Groups.RemoveAt(orderIndex);
                    }
                    else
                    {
                        orderIndex++;
                    }
                }

                // Matching by ID lets the selection survive the rebuild even though every row
                // object is new.
                if (current != null)
                {
                    foreach (ListViewItem item2 in purposeListView1.Items)
                    {
                        var purpose3 = item2.Tag as Purpose;
                        if ((purpose3 != null) && (purpose3.ID == current.ID))
                        {
                            item2.Selected = true;
                            ListViewItem bottom = purposeListView1.GetBottomListViewItem();
                            if (bottom != null)
                            {
                                purposeListView1.EnsureVisible(bottom.Index);
                            }
                            purposeListView1.EnsureVisible(item2.Index);
                        }
                    }
                }
            }
            finally
            {
                // In a finally block so the list view redraws even after the early return for null
                // purposes.
                purposeListView1.EndUpdate();
            }

            // Restored after EndUpdate so the origin applies to the finished layout.
            if (preOrign != null)
            {
                purposeListView1.SetOrigin(preOrign.Value);
            }
            SetButtonEnabled();
            GC.KeepAlive(this);

        }

        public void SetListView()
        {
            SetListView(false);
        }

        /// <summary>
        /// Edit, delete and add layer follow whether a purpose is selected, OK needs at least one
        /// row, and up and down depend on the row's place in its group: in a group of three, index
        /// 0 enables only down and index 2 only up.
        /// </summary>
        public void SetButtonEnabled()
        {
            if (GetCurrentPurpose() != null)
            {
                buttonEdit.Enabled = true;
                buttonDelete.Enabled = true;
                buttonAddLayer.Enabled = true;
            }
            else
            {
                buttonEdit.Enabled = false;
                buttonDelete.Enabled = false;
                buttonAddLayer.Enabled = false;
            }
            buttonOK.Enabled = this.purposeListView1.Items.Count > 0;
            upButton.Enabled = false;
            downButton.Enabled = false;
            if ((purposeListView1.SelectedItems != null) && (purposeListView1.SelectedItems.Count != 0))
            {
                ListViewItem item = purposeListView1.SelectedItems[0];
                ListViewGroup group = item.Group;
                if (group == null)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    int index = item.Group.Items.IndexOf(item);
                    upButton.Enabled = (index > 0);
                    downButton.Enabled = ((index != -1) && (index < (group.Items.Count - 1)));
                    GC.KeepAlive(this);
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// purposeListView1 の SelectedIndexChanged イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void purposeListView1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.SetButtonEnabled();
        }

        /// <summary>
        /// buttonAddLayer の ButtonClick イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void ButtonAddLayer_ButtonClick(object sender, System.EventArgs e)
        {
            AddLayer();
        }

        /// <summary>
        /// listViewOption の SelectedIndexChanged イベントのハンドラです
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void listViewOption_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.SetButtonEnabled();
        }

        /// <summary>
        /// Cancels a drag move when the drop point is on no row or on a row in another group, so
        /// rows can only be reordered inside their own group.
        /// </summary>
        private void purposeListView1_RowsMove(object sender, ListViewRowsMoveEventArgs e)
        {
            int[] indexes = new int[e.RowIndexes.Length];
            for (int i = 0; i < indexes.Length; i++)
            {
                int row = e.RowIndexes[i];
                indexes[i] = row;
            }
            int selectedIndex = indexes[0];
            ListViewItem insertItem = purposeListView1.Items[selectedIndex];
            Point point = e.TargetPoint;
            ListViewItem item = purposeListView1.GetItemAt(point.X, point.Y);
            if ((item != null) && (insertItem != null))
            {
                int count = 0;
                int bottom = 0;
                int top = 0;
                this.purposeListView1.GetGroupIndexCount(insertItem.Group, ref top, ref bottom, ref count);
                if (item.Group != insertItem.Group)
                {
                    e.RowsMove = false;
                    GC.KeepAlive(this);
                }
            }
            else
            {
                e.RowsMove = false;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Chooses e.Manually only when the moved row or the target has no group, nothing is
        /// selected or the row is not found in its group; otherwise the flag is left unchanged.
        /// </summary>
        private void purposeListView1_RowsMoveInsert(object sender, ListViewRowsMoveInsertEventArgs e)
        {
            int insertIndex = e.RowIndexes[0];
            int targetIndex = e.TargetRowIndex;
            ListViewItem selectedItem = purposeListView1.Items[insertIndex];
            ListViewGroup selectedGroup = selectedItem.Group;
            ListViewItem targetItem = null;
            ListViewGroup targetGroup = null;
            if (targetIndex < purposeListView1.Items.Count)
            {
                targetItem = purposeListView1.Items[targetIndex];
                targetGroup = targetItem.Group;
            }
            int itemindex = 0;
            if (selectedGroup != null)
            {
                itemindex = selectedGroup.Items.IndexOf(selectedItem);
            }

            int bottom = 0;
            int top = 0;
            int count = 0;
            this.purposeListView1.GetGroupIndexCount(selectedItem.Group, ref top, ref bottom, ref count);

            if ((selectedGroup == null)
                || (targetGroup == null)
                || (this.purposeListView1.SelectedItems.Count == 0)
                || (itemindex < 0))
            {
                // A target at the end of the list, or right above or below the moved row's group
                // range taken from GetGroupIndexCount, gets Manually false; any other target gets
                // true.
                if (targetIndex != this.purposeListView1.Items.Count)
                {
                    int upperIndex = top - 1;
                    int lowerindex = bottom + 1;

                    if ((targetItem.Index != upperIndex)
                        && (targetItem.Index != lowerindex)
                        )
                    {
                        e.Manually = true;
                    }
                    else
                    {
                        e.Manually = false;
                    }
                }
                else
                {
                    e.Manually = false;
                }
            }
        }

        private void purposeListView1_RowsMoveInserted(object sender, ListViewRowsMoveInsertEventArgs e)
        {
            this.SetButtonEnabled();
        }

        /// <summary>
        /// Every scroll of the list view is reported back with LimitScroll set.
        /// </summary>
        private void purposeListView1_Scrolled(object sender, ListViewScrollableEventArgs e)
        {
            e.LimitScroll = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs the same add path as the menu and then refreshes the buttons for the new selection.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            this.AddPurposeToolStripMenuItem_Click(sender, e);
            SetButtonEnabled();
        }

        // 用途編集
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            EditPurpose();
        }

        /// <summary>
        /// 用途を削除します。   
        /// </summary>
        /// <param name="sender">イベントの発行元</param>
        /// <param name="e">イベント引数</param>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            //現在の選択項目を取得する。
            if (0 < this.purposeListView1.SelectedItems.Count)
            {
                //現在選択されている項目のインデックスおよび属するグループを取得する。
                ListViewItem item = this.purposeListView1.SelectedItems[0];
                // Records the row's list index, group name and place within the group before
                // deletion, since the row may be gone afterwards.
                int itemBeforeSelectedIndex = item.Index;
                string itemBeforeSelectedGroupName = item.Group.Name;
                int itemBeforeSelectedGroupIndex = this.purposeListView1.Groups[itemBeforeSelectedGroupName].Items.IndexOf(item);

                //選択を移動するグループを決定。
                int selectedMoveGroupIndex;
                for (selectedMoveGroupIndex = 0; selectedMoveGroupIndex < this.purposeListView1.Groups.Count; selectedMoveGroupIndex++)
                {
                    if (this.purposeListView1.Groups[selectedMoveGroupIndex].Name == itemBeforeSelectedGroupName)
                    {
                        break;
                    }
                }
                // Points at the group after the selected one; if no group name matched, the index
                // ends up past the end and the next-group search below is skipped.
                selectedMoveGroupIndex++;

                //用途を削除する。
                this.DeletePurpose();

                //現在より１つ前の項目をグループ内で検索し、存在した場合にはその項目を選択する。
                int upperIndex;
                // Picks the first row in the same group at or after the deleted row's place:
                // deleting B from A, B, C selects C, and if deletion was refused the same row is
                // selected again.
                for (upperIndex = itemBeforeSelectedIndex; upperIndex >= 0; upperIndex--)
                {
                    if ((upperIndex < purposeListView1.Items.Count)
                        && (this.purposeListView1.Items[upperIndex].Group.Name == itemBeforeSelectedGroupName)
                        && (itemBeforeSelectedGroupIndex <= this.purposeListView1.Groups[itemBeforeSelectedGroupName].Items.IndexOf(this.purposeListView1.Items[upperIndex])))
                    {
                        this.purposeListView1.Items[upperIndex].Selected = true;
                        SetButtonEnabled();
                        return;
                    }
                }

                //現在の項目とグループが同じで、現在の項目より下にある項目を上から順に検索し、存在した場合にはその項目を選択する。
                int lowerIndex;
                for (lowerIndex = 0; lowerIndex < this.purposeListView1.Items.Count; lowerIndex++)
                {
                    if ((this.purposeListView1.Items[lowerIndex].Group.Name == itemBeforeSelectedGroupName)
                        && (itemBeforeSelectedGroupIndex <= this.purposeListView1.Groups[itemBeforeSelectedGroupName].Items.IndexOf(this.purposeListView1.Items[lowerIndex])))
                    {
                        this.purposeListView1.Items[lowerIndex].Selected = true;
                        SetButtonEnabled();
                        return;
                    }
                }

                //選択されていた項目よりグループが下にあるグループ内で、項目を上から順に検索し、存在した場合にはその項目を選択する。
                if ((0 <= selectedMoveGroupIndex)
                    && (selectedMoveGroupIndex < this.purposeListView1.Groups.Count))
                {
                    int index;
                    for (index = selectedMoveGroupIndex; index < this.purposeListView1.Groups.Count; index++)
                    {
                        if (0 < this.purposeListView1.Groups[index].Items.Count)
                        {
                            this.purposeListView1.Groups[index].Items[0].Selected = true;
                            SetButtonEnabled();
                            return;
                        }
                    }
                }

                //項目がグループに存在しない場合を考慮し、グループの数が一つでもある場合には、下のグループから上のグループへ
                //項目が一つでもあるグループを検索し、存在した場合には先頭の項目を選択する。
                if (1 <= this.purposeListView1.Groups.Count)
                {
                    // Last resort: the first row of the lowest non-empty group is selected.
                    for (int groupIndex = this.purposeListView1.Groups.Count - 1; 0 <= groupIndex; groupIndex--)
                    {
                        if (0 < this.purposeListView1.Groups[groupIndex].Items.Count)
                        {
                            this.purposeListView1.Groups[groupIndex].Items[0].Selected = true;
                            break;
                        }
                    }
                }
            }
            SetButtonEnabled();
        }

        /// <summary>
        /// The button's DialogResult closes the dialog; refreshing the order here makes it match
        /// the final row order at that point.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            UpdatePurposeOrder();
        }

        private void flatButtonImport_Click(object sender, EventArgs e)
        {
            FlatButton button = this.flatButtonImport;
            // The settings menu opens just under the import button, at its left edge.
            this.contextMenuStripSetting.Show(button, 0, flatButtonImport.Height);
            GC.KeepAlive(this);
        }

        // 読込み
        private void ToolStripMenuItemLoad_Click(object sender, EventArgs e)
        {
            // The start folder is remembered under one parameter key that save and load share, and
            // it is updated to the chosen file's folder before importing.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Application.Parameters.GetDirectory("PurposeConfigureDialog.SaveFolder");
            dialog.Filter = "用途ファイル (*.RebroPurpose)|*.RebroPurpose";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            dialog.Title = "用途の読み込み";
            if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
            }
            else
            {
                Application.Parameters.set_String("PurposeConfigureDialog.SaveFolder", Path.GetDirectoryName(dialog.FileName));
                Import(dialog.FileName);
                GC.KeepAlive(this);
            }
        }

        // 保存
        private void ToolStripMenuItemSave_Click(object sender, EventArgs e)
        {
            // Saving stops with an error when there are no purposes, before any file dialog opens.
            if (this.purposes.Count == 0)
            {
                Application.MessageBox.ShowError("保存する用途がありません。", this.Text);
                GC.KeepAlive(this);
                return;
            }

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDirectory = Application.Parameters.GetDirectory("PurposeConfigureDialog.SaveFolder");
            dialog.Filter = "用途ファイル (*.RebroPurpose)|*.RebroPurpose";
            dialog.RestoreDirectory = true;
            dialog.DefaultExt = "RebroPurpose";

            // The default name is a fixed prefix with today's date as two-digit year, month and
            // day, then made unique against the start folder and extension.
            string name = $"用途{DateTime.Today.ToString("yyMMdd")}";

            dialog.FileName = name;
            dialog.FileName = Math.StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
            dialog.Title = "用途の保存";
            if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
            }
            else
            {
                Application.Parameters.set_String("PurposeConfigureDialog.SaveFolder", Path.GetDirectoryName(dialog.FileName));
                Export(dialog.FileName);
                GC.KeepAlive(this);
            }
        }

        // マスタ読込み
        private void ToolStripMenuItemLoadMaster_Click(object sender, EventArgs e)
        {
            // When Initialize returns false the method returns without showing the dialog.
            PurposeConfigureMasterImportDialog dialog = new PurposeConfigureMasterImportDialog();
            if (!dialog.Initialize())
            {
                GC.KeepAlive(this);
                return;
            }

            if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
            {
                // Takes purposes, order, subsets, patterns and the overwrite choice from the
                // master dialog, then rebuilds the rows.
                command.Import(
                    dialog.PurposeInfos,
                    dialog.PurposeOrder,
                    dialog.PartsSubSetInfos,
                    dialog.CustomPatterns,
                    dialog.OverWrite);

                SetListView();
            }
        }

        // マスタ書込み
        private void ToolStripMenuItemSaveMaster_Click(object sender, EventArgs e)
        {
            // Passes all purposes, all subsets, the refreshed order, the selected purpose's ID and
            // the command's custom patterns to the master export dialog.
            PurposeConfigureMasterExportDialog dialog = new PurposeConfigureMasterExportDialog();

            // 用途（創建作成分）
            DbEntities pps = new DbEntities();
            foreach (Purpose pp in purposes)
            {
                pps.Add(pp);
            }

            // パーツサブセット
            DbEntities pss = new DbEntities();
            foreach (PartsSubSet ps in partsSubSets)
            {
                pss.Add(ps);
            }

            // 選択フラグ
            UInt32Collection col = new UInt32Collection();
            Purpose current = GetCurrentPurpose();
            if (current != null)
            {
                col.Add(current.ID);
            }

            UpdatePurposeOrder();
            dialog.Purposes = pps;
            dialog.PartsSubSets = pss;
            dialog.PurposeOrder = purposeOrder;
            dialog.SelectedPurposeIDs = col;
            dialog.CustomPatterns = command.Patterns.CustomPatterns;

            Application.ModalDialog.Show(dialog, this);
        }
    }
}
