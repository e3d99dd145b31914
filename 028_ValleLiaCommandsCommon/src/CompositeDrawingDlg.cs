/*
 * Gathers the options for merging another drawing into this one. The command fills the dialog
 * through its setter methods and properties, calls AcquireParameters to restore the last run's
 * check states and shows it. It then reads the selected IDs and flags and calls UpdateParameters.
 * Layouts and base viewports are held in ID lists that stay index-parallel with their list
 * controls, and UpdateEnabled enables each dependent control only while its parent option is on.
 * Closing with OK is refused while a new tab group has no name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Dialog of the composite drawing command: which layers and layouts of the loaded drawing
    /// are merged, the tab group of the merged layouts, the file name and group of the merged
    /// layers, the floor exchange, the architecture base lines, the joining of routes and wires
    /// and the move vector. Retry asks the command to pick the move vector's point; the command
    /// shows the dialog again with it. The check states are kept in Settings between runs.
    /// </summary>
    public class CompositeDrawingDlg : Form
    {
        /// <summary>
        /// Prefix of every Settings key read or written here.
        /// </summary>
        private const string KeyHead = "Cmd.CompositeDrawingDlg.";

        private bool layoutMode;
        /// <summary>
        /// Starts empty, meaning no move, until the command sets MoveVector.
        /// </summary>
        private Point moveVector = new Point();
        private FloorHeightSetting currentFloors;
        private FloorHeightSetting loadFloors;
        private string[] loadLayoutGroups = new string[0];
        /// <summary>
        /// Entry i is the ID of the i-th item of checkedListBoxLayout; AddLayout appends to both
        /// together.
        /// </summary>
        private List<uint> layoutIDs = new List<uint>();
        /// <summary>
        /// These two lists are index-parallel with comboBoxWireViewport's items.
        /// </summary>
        private List<uint> baseLayoutIDs = new List<uint>();
        private List<uint> baseViewportIDs = new List<uint>();

        private ListView listViewLayer;
        private CheckBox checkBoxLayerUseOnly;
        private CheckedListBox checkedListBoxLayout;
        private RadioButton radioButtonAddGroup, radioButtonAddCurrentGroup, radioButtonCreateGroup;
        private TextBox textBoxGroupName;
        private CheckBox checkBoxNewFilename, checkBoxOriginalFilename, checkBoxFileNameGroup;
        private CheckBox checkBoxFloorExchange;
        private ComboBox comboBoxLoadBaseFloor, comboBoxBaseFloor;
        private CheckBox checkBoxArchiBaseLine;
        private CheckBox checkBoxCombineOfRoutes, checkBoxCombineWire;
        private Button buttonCombination;
        private ComboBox comboBoxWireViewport;
        private Label labelMoveVector;
        private Button buttonMoveVector, buttonOK, buttonCancel;

        public CompositeDrawingDlg(bool layoutMode)
        {
            this.layoutMode = layoutMode;
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Builds every control in code: layers on the left, and layouts, groups, floors, base
        /// lines, joining and the move vector on the right. The move-vector button closes the
        /// dialog with Retry, and OK and Cancel are the accept and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Text = "図面の読み込み";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(640, 470);

            Label labelLayer = new Label { Text = "読み込むレイヤ", Location = new System.Drawing.Point(8, 8), AutoSize = true };
            this.listViewLayer = new ListView { Location = new System.Drawing.Point(8, 28), Size = new Size(300, 300), View = View.Details, CheckBoxes = true, FullRowSelect = true };
            this.listViewLayer.Columns.Add("区分", 70);
            this.listViewLayer.Columns.Add("色", 30);
            this.listViewLayer.Columns.Add("レイヤ", 175);
            this.checkBoxLayerUseOnly = new CheckBox { Text = "要素のあるレイヤのみ読み込む", Location = new System.Drawing.Point(8, 332), AutoSize = true };
            this.checkBoxNewFilename = new CheckBox { Text = "レイヤのファイル名を読み込むファイル名にする", Location = new System.Drawing.Point(8, 356), AutoSize = true };
            this.checkBoxOriginalFilename = new CheckBox { Text = "元のファイル名を使う", Location = new System.Drawing.Point(28, 378), AutoSize = true };
            this.checkBoxFileNameGroup = new CheckBox { Text = "ファイル名のレイヤグループにする", Location = new System.Drawing.Point(8, 400), AutoSize = true };
            this.checkBoxNewFilename.CheckedChanged += (sender, e) => UpdateEnabled();

            Label labelLayout = new Label { Text = "読み込むレイアウト", Location = new System.Drawing.Point(320, 8), AutoSize = true };
            this.checkedListBoxLayout = new CheckedListBox { Location = new System.Drawing.Point(320, 28), Size = new Size(312, 100), CheckOnClick = true };
            this.radioButtonAddGroup = new RadioButton { Text = "読み込むファイルのグループ", Location = new System.Drawing.Point(320, 132), AutoSize = true };
            this.radioButtonAddCurrentGroup = new RadioButton { Text = "現在のグループ", Location = new System.Drawing.Point(320, 154), AutoSize = true };
            this.radioButtonCreateGroup = new RadioButton { Text = "新しいグループ", Location = new System.Drawing.Point(320, 176), AutoSize = true };
            this.textBoxGroupName = new TextBox { Location = new System.Drawing.Point(440, 174), Size = new Size(192, 20) };
            this.radioButtonCreateGroup.CheckedChanged += (sender, e) => UpdateEnabled();

            this.checkBoxFloorExchange = new CheckBox { Text = "フロアを変換する", Location = new System.Drawing.Point(320, 204), AutoSize = true };
            this.comboBoxLoadBaseFloor = new ComboBox { Location = new System.Drawing.Point(340, 226), Size = new Size(140, 20), DropDownStyle = ComboBoxStyle.DropDownList };
            this.comboBoxBaseFloor = new ComboBox { Location = new System.Drawing.Point(492, 226), Size = new Size(140, 20), DropDownStyle = ComboBoxStyle.DropDownList };
            this.checkBoxFloorExchange.CheckedChanged += (sender, e) => UpdateEnabled();

            this.checkBoxArchiBaseLine = new CheckBox { Text = "通り芯を読み込む", Location = new System.Drawing.Point(320, 256), AutoSize = true };

            this.checkBoxCombineOfRoutes = new CheckBox { Text = "ルートを結合する", Location = new System.Drawing.Point(320, 282), AutoSize = true };
            this.buttonCombination = new Button { Text = "設定...", Location = new System.Drawing.Point(540, 278), Size = new Size(92, 24) };
            this.checkBoxCombineWire = new CheckBox { Text = "電線を結合する（基準のビューポート）", Location = new System.Drawing.Point(340, 306), AutoSize = true };
            this.comboBoxWireViewport = new ComboBox { Location = new System.Drawing.Point(340, 328), Size = new Size(292, 20), DropDownStyle = ComboBoxStyle.DropDownList };
            this.checkBoxCombineOfRoutes.CheckedChanged += (sender, e) => UpdateEnabled();
            this.checkBoxCombineWire.CheckedChanged += (sender, e) => UpdateEnabled();
            this.buttonCombination.Click += ButtonCombinationClick;

            this.labelMoveVector = new Label { Location = new System.Drawing.Point(320, 362), Size = new Size(210, 20) };
            this.buttonMoveVector = new Button { Text = "基準座標...", Location = new System.Drawing.Point(540, 358), Size = new Size(92, 24), DialogResult = DialogResult.Retry };

            this.buttonOK = new Button { Text = "OK", Location = new System.Drawing.Point(452, 436), Size = new Size(86, 26), DialogResult = DialogResult.OK };
            this.buttonCancel = new Button { Text = "キャンセル", Location = new System.Drawing.Point(546, 436), Size = new Size(86, 26), DialogResult = DialogResult.Cancel };
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;

            this.Controls.AddRange(new Control[] {
                labelLayer, this.listViewLayer, this.checkBoxLayerUseOnly, this.checkBoxNewFilename, this.checkBoxOriginalFilename, this.checkBoxFileNameGroup,
                labelLayout, this.checkedListBoxLayout, this.radioButtonAddGroup, this.radioButtonAddCurrentGroup, this.radioButtonCreateGroup, this.textBoxGroupName,
                this.checkBoxFloorExchange, this.comboBoxLoadBaseFloor, this.comboBoxBaseFloor, this.checkBoxArchiBaseLine,
                this.checkBoxCombineOfRoutes, this.buttonCombination, this.checkBoxCombineWire, this.comboBoxWireViewport,
                this.labelMoveVector, this.buttonMoveVector, this.buttonOK, this.buttonCancel });
            this.ResumeLayout(false);
        }

        #region Values the command sets

        /// <summary>The colour table the layer list shows the pen colours with.</summary>
        public Colors Colors { get; set; }

        /// <summary>The vector the merged entities are moved by (empty: not moved).</summary>
        public Point MoveVector
        {
            get { return this.moveVector; }
            set
            {
                this.moveVector = value;
                // An empty vector shows a no-move text; otherwise the label shows the vector's own
                // text.
                this.labelMoveVector.Text = value.IsEmpty() ? "移動なし" : value.ToString();
            }
        }

        public string LayoutGroupName
        {
            get { return this.textBoxGroupName.Text; }
            set { this.textBoxGroupName.Text = value; }
        }

        /// <summary>
        /// The floors of this drawing and of the loaded one: each list offers its floors as the
        /// base floor of the exchange; the current floor and the first loaded floor are chosen.
        /// </summary>
        public void SetFloorHeight(FloorHeightSetting current, FloorHeightSetting load)
        {
            this.currentFloors = current;
            this.loadFloors = load;
            // Both lists are rebuilt from scratch on each call.
            this.comboBoxBaseFloor.Items.Clear();
            this.comboBoxLoadBaseFloor.Items.Clear();
            if (current != null)
            {
                this.comboBoxBaseFloor.Items.AddRange(current.GetNamesArray());
                // If the current floor name is not in the list, no item is chosen, and the
                // fallback below selects index 0.
                this.comboBoxBaseFloor.SelectedItem = current.CurrentFloorName;
            }
            if (load != null)
            {
                this.comboBoxLoadBaseFloor.Items.AddRange(load.GetNamesArray());
            }
            if (this.comboBoxBaseFloor.SelectedIndex < 0 && this.comboBoxBaseFloor.Items.Count > 0)
            {
                this.comboBoxBaseFloor.SelectedIndex = 0;
            }
            if (this.comboBoxLoadBaseFloor.Items.Count > 0)
            {
                // The loaded drawing's first floor is always proposed.
                this.comboBoxLoadBaseFloor.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The viewports of this drawing, as the base of wire joining (wire ends are found in the
        /// view of one viewport); the current viewport is chosen.
        /// </summary>
        public void SetLayouts(DocumentInformation.Layout[] layouts, uint currentViewportID)
        {
            // The items and both ID lists are cleared together to keep their indices aligned.
            this.comboBoxWireViewport.Items.Clear();
            this.baseLayoutIDs.Clear();
            this.baseViewportIDs.Clear();
            foreach (DocumentInformation.Layout layout in layouts)
            {
                if (layout.Viewports == null)
                {
                    // Layouts without viewports add nothing.
                    continue;
                }
                foreach (DocumentInformation.Viewport viewport in layout.Viewports)
                {
                    this.comboBoxWireViewport.Items.Add(layout.Name + " / " + viewport.Name);
                    this.baseLayoutIDs.Add(layout.ID);
                    this.baseViewportIDs.Add(viewport.ID);
                    if (viewport.ID == currentViewportID)
                    {
                        // Example: with layouts A (v1, v2) and B (v3) and current viewport v3,
                        // item 2, "B / v3", is selected, and baseLayoutIDs[2] is B's ID.
                        this.comboBoxWireViewport.SelectedIndex = this.comboBoxWireViewport.Items.Count - 1;
                    }
                }
            }
            if (this.comboBoxWireViewport.SelectedIndex < 0 && this.comboBoxWireViewport.Items.Count > 0)
            {
                // Falls back to the first viewport when the current one is not listed.
                this.comboBoxWireViewport.SelectedIndex = 0;
            }
        }

        /// <summary>Base lines of an old file (one entity): offered when it has lines.</summary>
        public void SetArchitectureBaseLine(ArchiBaseLineList current, ArchitectureBaseLineSetting load)
        {
            SetArchiBaseLineEnabled(current, load != null && load.Count > 0);
        }

        /// <summary>Base lines of a newer file (base line list): offered when it has lines.</summary>
        public void SetArchBaseLine(ArchiBaseLineList current, ArchiBaseLineList load)
        {
            SetArchiBaseLineEnabled(current, load != null && load.CountX + load.CountY > 0);
        }

        /// <summary>
        /// The loaded base lines are offered when there are any; they are proposed when this
        /// drawing has none of its own.
        /// </summary>
        private void SetArchiBaseLineEnabled(ArchiBaseLineList current, bool loadHasLines)
        {
            this.checkBoxArchiBaseLine.Enabled = loadHasLines;
            // Checked only when the loaded drawing has lines and this drawing has none; for
            // example, a current list with 2 X lines leaves the box enabled but unchecked.
            this.checkBoxArchiBaseLine.Checked = loadHasLines && (current == null || current.CountX + current.CountY == 0);
        }

        /// <summary>The loaded layers in the given order, all checked, with their category.</summary>
        public void SetLayerTree(List<ValleLia.Drawing.Layer> layers, Dictionary<uint, string> categories)
        {
            this.listViewLayer.Items.Clear();
            foreach (ValleLia.Drawing.Layer layer in layers)
            {
                // A PurposeID of 0 or a missing category table leaves the column empty.
                string category = "";
                if (layer.PurposeID != 0 && categories != null)
                {
                    // On a miss, TryGetValue sets category to null, which the next line turns back
                    // into an empty string.
                    categories.TryGetValue(layer.PurposeID, out category);
                }
                ListViewItem item = new ListViewItem(category ?? "");
                // Needed so that the colour cell's own BackColor is drawn instead of the row
                // style.
                item.UseItemStyleForSubItems = false;
                ListViewItem.ListViewSubItem colorItem = item.SubItems.Add("");
                if (this.Colors != null)
                {
                    // Colors must be set before this call, or the colour column stays blank.
                    colorItem.BackColor = this.Colors[layer.PenColor].Color;
                }
                item.SubItems.Add(layer.Name);
                // Tag holds the layer ID that SelectedLayerIDs casts back.
                item.Tag = layer.ID;
                item.Checked = true;
                this.listViewLayer.Items.Add(item);
            }
        }

        /// <summary>The tab groups of the loaded drawing; without any, its group can't be kept.</summary>
        public void SetLayoutGroups(string[] groups)
        {
            this.loadLayoutGroups = groups ?? new string[0];
            // Without loaded groups the keep-group option is disabled, and both AddGroup and
            // AcquireParameters respect that, so call this before AcquireParameters.
            this.radioButtonAddGroup.Enabled = this.loadLayoutGroups.Length > 0;
        }

        /// <summary>A loaded layout, checked; viewport bars are not offered.</summary>
        public void AddLayout(ValleLia.Drawing.Layout layout)
        {
            // Viewport-bar layouts are skipped before layoutIDs is touched, so the parallel lists
            // stay aligned.
            if (layout.IsViewportBar)
            {
                return;
            }
            // Shown as "group : name" when the layout has a tab group, otherwise as just the name.
            string name = string.IsNullOrEmpty(layout.TabGroupText) ? layout.Name : layout.TabGroupText + " : " + layout.Name;
            this.checkedListBoxLayout.Items.Add(name, true);
            this.layoutIDs.Add(layout.ID);
        }

        #endregion

        #region Values the command reads

        /// <summary>IDs (in the loaded drawing) of the layers checked.</summary>
        public UInt32Collection SelectedLayerIDs
        {
            get
            {
                UInt32Collection ids = new UInt32Collection();
                foreach (ListViewItem item in this.listViewLayer.Items)
                {
                    if (item.Checked)
                    {
                        // Unboxes the ID that SetLayerTree stored in Tag.
                        ids.Add((uint)item.Tag);
                    }
                }
                return ids;
            }
        }

        /// <summary>IDs (in the loaded drawing) of the layouts checked.</summary>
        public UInt32Collection SelectedLayoutIDs
        {
            get
            {
                UInt32Collection ids = new UInt32Collection();
                for (int i = 0; i < this.layoutIDs.Count; i++)
                {
                    // Relies on layoutIDs matching the list items one to one.
                    if (this.checkedListBoxLayout.GetItemChecked(i))
                    {
                        ids.Add(this.layoutIDs[i]);
                    }
                }
                return ids;
            }
        }

        public bool IsLayerUseOnly { get { return this.checkBoxLayerUseOnly.Checked; } }
        public bool SetNewFilename { get { return this.checkBoxNewFilename.Checked; } }
        /// <summary>
        /// The original-name option counts only while the new-file-name option is checked.
        /// </summary>
        public bool UseOriginalFilename { get { return this.checkBoxNewFilename.Checked && this.checkBoxOriginalFilename.Checked; } }
        public bool IsFileNameGroup { get { return this.checkBoxFileNameGroup.Checked; } }
        /// <summary>
        /// A keep-group button that is checked but disabled reads as false.
        /// </summary>
        public bool AddGroup { get { return this.radioButtonAddGroup.Enabled && this.radioButtonAddGroup.Checked; } }
        public bool AddCurrentGroup { get { return this.radioButtonAddCurrentGroup.Checked; } }
        /// <summary>
        /// A new group with an empty name reads as false, although OnFormClosing already blocks OK
        /// in that case.
        /// </summary>
        public bool CreateGroup { get { return this.radioButtonCreateGroup.Checked && !string.IsNullOrEmpty(this.LayoutGroupName); } }
        public bool IsImportArchiBaseLine { get { return this.checkBoxArchiBaseLine.Enabled && this.checkBoxArchiBaseLine.Checked; } }
        public bool IsCombineOfRoutes { get { return this.checkBoxCombineOfRoutes.Checked; } }

        /// <summary>
        /// Loaded floors to this drawing's floors, matched from the chosen base floors; null
        /// when the floors are not exchanged.
        /// </summary>
        public FloorExchangeSetting FloorExchangeSetting
        {
            get
            {
                // Null when the exchange is off or either floor table was never given.
                if (!this.checkBoxFloorExchange.Checked || this.currentFloors == null || this.loadFloors == null)
                {
                    return null;
                }
                FloorExchangeSetting setting = new FloorExchangeSetting();
                // SelectedItem may be null when a floor list is empty; it is passed on as it is.
                setting.Initialize(this.loadFloors, this.comboBoxLoadBaseFloor.SelectedItem as string, this.currentFloors, this.comboBoxBaseFloor.SelectedItem as string);
                return setting;
            }
        }

        /// <summary>Kinds of joins (bits: 1 route-route, 2 route-joint, 4 route-machine, 8 joint-joint, 0x10 joint-machine).</summary>
        public ushort CombineOfRoutes_Combination { get { return Settings.GetUInt16(KeyHead + "Combination", 0x1f); } }
        /// <summary>
        /// These three join values come straight from Settings at the time of the call, not from a
        /// control of this dialog; Combination defaults to 0x1f, which turns on all five join
        /// kinds.
        /// </summary>
        public double CombineOfRoutes_Distance { get { return Settings.GetDouble(KeyHead + "Distance", 10.0); } }
        public bool CombineOfRoutes_MakeIntoOne { get { return Settings.GetBoolean(KeyHead + "MakeIntoOne", true); } }
        /// <summary>
        /// Wire joining counts only while route joining is on.
        /// </summary>
        public bool CombineOfRoutes_MakeIntoOneElectricWire { get { return this.checkBoxCombineOfRoutes.Checked && this.checkBoxCombineWire.Checked; } }

        public uint CombineOfRoutes_ElectricWireBaseLayoutID
        {
            // 0 when no viewport is listed; otherwise the parallel ID lists supply the layout ID
            // here and the viewport ID below.
            get { return this.comboBoxWireViewport.SelectedIndex < 0 ? 0U : this.baseLayoutIDs[this.comboBoxWireViewport.SelectedIndex]; }
        }

        public uint CombineOfRoutes_ElectricWireBaseViewportID
        {
            get { return this.comboBoxWireViewport.SelectedIndex < 0 ? 0U : this.baseViewportIDs[this.comboBoxWireViewport.SelectedIndex]; }
        }

        #endregion

        #region Parameters

        /// <summary>The check states of the last run.</summary>
        public void AcquireParameters()
        {
            this.checkBoxLayerUseOnly.Checked = Settings.GetBoolean(KeyHead + "LayerUseOnly", false);
            this.checkBoxNewFilename.Checked = Settings.GetBoolean(KeyHead + "SetNewFilename", false);
            this.checkBoxOriginalFilename.Checked = Settings.GetBoolean(KeyHead + "UseOriginalFilename", false);
            this.checkBoxFileNameGroup.Checked = Settings.GetBoolean(KeyHead + "FileNameGroup", false);
            this.checkBoxFloorExchange.Checked = Settings.GetBoolean(KeyHead + "FloorExchange", false);
            this.checkBoxCombineOfRoutes.Checked = Settings.GetBoolean(KeyHead + "CombineOfRoutes", false);
            this.checkBoxCombineWire.Checked = Settings.GetBoolean(KeyHead + "MakeIntoOneElectricWire", false);
            // 2, new group, is the default. 0 is honoured only when SetLayoutGroups has enabled
            // that button; otherwise it falls through to a new group.
            int group = Settings.GetInt32(KeyHead + "LayoutGroup", 2);
            if (group == 0 && this.radioButtonAddGroup.Enabled)
            {
                this.radioButtonAddGroup.Checked = true;
            }
            else if (group == 1)
            {
                this.radioButtonAddCurrentGroup.Checked = true;
            }
            else
            {
                this.radioButtonCreateGroup.Checked = true;
            }
            // Re-assigning the vector fills the label even when the command never set MoveVector.
            this.MoveVector = this.moveVector;
            // Run once more because setting a check box to its current state raises no change
            // event.
            UpdateEnabled();
        }

        public void UpdateParameters()
        {
            Settings.set_Boolean(KeyHead + "LayerUseOnly", this.checkBoxLayerUseOnly.Checked);
            Settings.set_Boolean(KeyHead + "SetNewFilename", this.checkBoxNewFilename.Checked);
            Settings.set_Boolean(KeyHead + "UseOriginalFilename", this.checkBoxOriginalFilename.Checked);
            Settings.set_Boolean(KeyHead + "FileNameGroup", this.checkBoxFileNameGroup.Checked);
            Settings.set_Boolean(KeyHead + "FloorExchange", this.checkBoxFloorExchange.Checked);
            Settings.set_Boolean(KeyHead + "CombineOfRoutes", this.checkBoxCombineOfRoutes.Checked);
            Settings.set_Boolean(KeyHead + "MakeIntoOneElectricWire", this.checkBoxCombineWire.Checked);
            // Stored as 0 for keep group, 1 for current group and 2 for new group, matching
            // AcquireParameters.
            Settings.set_Int32(KeyHead + "LayoutGroup", this.radioButtonAddGroup.Checked ? 0 : (this.radioButtonAddCurrentGroup.Checked ? 1 : 2));
        }

        #endregion

        /// <summary>
        /// Child options follow their parents: the original name under the new file name, the group
        /// name under a new group, the floor lists under the exchange, and the join settings and
        /// wire option under route joining; the wire viewport needs both route joining and the wire
        /// option.
        /// </summary>
        private void UpdateEnabled()
        {
            this.checkBoxOriginalFilename.Enabled = this.checkBoxNewFilename.Checked;
            this.textBoxGroupName.Enabled = this.radioButtonCreateGroup.Checked;
            this.comboBoxLoadBaseFloor.Enabled = this.checkBoxFloorExchange.Checked;
            this.comboBoxBaseFloor.Enabled = this.checkBoxFloorExchange.Checked;
            this.buttonCombination.Enabled = this.checkBoxCombineOfRoutes.Checked;
            this.checkBoxCombineWire.Enabled = this.checkBoxCombineOfRoutes.Checked;
            this.comboBoxWireViewport.Enabled = this.checkBoxCombineOfRoutes.Checked && this.checkBoxCombineWire.Checked;
        }

        /// <summary>The join settings (kinds, distance, one route) in their own dialog.</summary>
        private void ButtonCombinationClick(object sender, EventArgs e)
        {
            // The join dialog is disposed when it closes.
            using (CompositeDrawingCombinationDlg dialog = new CompositeDrawingCombinationDlg())
            {
                dialog.StartPosition = FormStartPosition.Manual;
                // Opens the join dialog just below the button's bottom-left corner.
                dialog.Location = this.buttonCombination.PointToScreen(new System.Drawing.Point(0, this.buttonCombination.Height));
                dialog.ShowDialog(this);
            }
        }

        /// <summary>A new group needs a name.</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only OK is checked here, so Retry for picking the move vector, or Cancel, closes
            // without a name.
            if (this.DialogResult == DialogResult.OK && this.radioButtonCreateGroup.Checked && string.IsNullOrEmpty(this.LayoutGroupName))
            {
                ValleLia.Application.MessageBox.ShowError("グループ名を入力してください。");
                // Cancelling the close keeps the dialog open so the name can be entered.
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
