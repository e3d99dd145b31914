/*
 * Lets the user edit the size of a facility item through one of four panels that share a single
 * slot: a three-field size panel, a refrigerant preset list shown to the left of the size panel, a
 * busduct preset list, and an empty placeholder. Callers load it with SetSizeList,
 * SetRefrigerantSizeList or SetBusductSizeList. Each of these sets the sizeChange flag while it
 * writes values, so the change handlers stay silent. Later user edits raise Size_Changed,
 * Size_ChangedForRefrigerantPipeSize or Size_ChangedForBusductSize. A second instance can mirror a
 * loaded panel through InitContextPanel; its handlers then forward each change to originalPanel
 * and copy the resulting values back. The height and width base combo boxes and the route-divide
 * button sit outside the four panels and are used in every mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using FacilitySize = ValleLia.Entities.FacilityItems.Size;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
    public class SizeChangePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        #region コントロールとフィールド
        /// <summary>
        /// Holds the three size boxes with their down/up buttons, then the swap, ductulator and
        /// calc buttons, in that Controls order; SetVisibleControl depends on this order when it
        /// shifts siblings.
        /// </summary>
        private System.Windows.Forms.Panel normalPanel;
        private ValueBox comboBoxWithUnitSize1;
        private ValueBox comboBoxWithUnitSize2;
        private ValueBox comboBoxWithUnitSize3;
        private FlatButton size1UpButton;
        private FlatButton size1DownButton;
        private FlatButton size2UpButton;
        private FlatButton size2DownButton;
        private FlatButton size3UpButton;
        private FlatButton size3DownButton;
        private FlatButton swapButton;
        private FlatButton ductulatorButton;
        private FlatButton calcButton;
        /// <summary>
        /// Holds the refrigerant preset combo, its down/up buttons and the settings button; when it
        /// is shown, normalPanel stays visible beside it.
        /// </summary>
        private System.Windows.Forms.Panel refrigerantPanel;
        private ValueBox sizeRefrigerantPipeComboBox;
        private FlatButton refrigerantUpButton;
        private FlatButton refrigerantDownButton;
        /// <summary>
        /// Holds the busduct preset combo and its down/up buttons; the busduct entries pair a width
        /// with a height.
        /// </summary>
        private System.Windows.Forms.Panel busductPanel;
        private ValueBox sizeBusductCombobox;
        private FlatButton busductUpButton;
        private FlatButton busductDownButton;
        /// <summary>
        /// Placeholder panel shown by InitializeControl and DisibleControl when no size can be
        /// edited.
        /// </summary>
        private System.Windows.Forms.Panel blankPanel;
        private ValueBox blankValueBox;
        private FlatButton blankUpButton;
        private FlatButton blankDownButton;
        private ValueBox heightBaseComboBox;
        private FlatButton routeDivideButton;
        private ValueBox widthBaseComboBox;
        private FlatButton refrigerantPipeSizeflatButton;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Category string checked by every FacilitySize predicate here; the refrigerant combo
        /// handler can replace it with a pair or triple category when the selected preset is of the
        /// other kind.
        /// </summary>
        private string sizeType;
        private string propertyName1;
        private string propertyName2;
        private string propertyName3;
        /// <summary>
        /// Guard that is true while this class writes values itself; SizeValueBox_ValueChanged and
        /// the base combo handlers raise nothing while it is set.
        /// </summary>
        private bool sizeChange;
        /// <summary>
        /// True only while SizeValueBox_ValueChanged re-matches the refrigerant list, so the
        /// combo's SelectedIndexChanged handler neither trims the list nor raises the refrigerant
        /// event during that rebuild.
        /// </summary>
        private bool sizeChange_RefrigerantSize;
        /// <summary>
        /// True while the busduct selection handler writes Size1/Size2, so the value handler does
        /// not raise Size_Changed on top of the busduct event.
        /// </summary>
        private bool sizeChange_KyodoKytecBusDuct;
        /// <summary>
        /// Preset list for refrigerant sizes; while it is null, SetPlanSizeToRefrigerant builds no
        /// list and ReplaceSizeControl keeps the gas-first order.
        /// </summary>
        private Tools.RefrigerantSizeSetting refrigerantSizeSetting;
        private string layerName;
        private PartsSubSet subset;
        /// <summary>
        /// Cables laid in the item; the calc button is enabled only when this holds at least one
        /// entry at the time SetSizeList runs.
        /// </summary>
        private List<Tuple<WiringMaterialInfo, string>> cables;
        /// <summary>
        /// Round-duct equivalent of the loaded rectangular duct size, stored as the table value
        /// divided by 1000; zero means there is none to keep.
        /// </summary>
        private double keepCircleDuctSize;
        /// <summary>
        /// Set only by InitContextPanel; it switches every handler into forwarding mode.
        /// </summary>
        private bool contextPanel;
        /// <summary>
        /// Panel being mirrored; handlers set it to null while they copy values back, so nested
        /// change events from those writes find no panel and do nothing.
        /// </summary>
        private SizeChangePanel originalPanel;
        /// <summary>
        /// sizeType as it was when the sizes were loaded; the value handler compares it with
        /// sizeType to see whether the refrigerant category has been switched since.
        /// </summary>
        private string baseSizeType;
        /// <summary>
        /// Refrigerant sizes passed at load time; they are written back into sibling boxes that
        /// still show the "サイズ未定" placeholder once the user enters a real value in one box.
        /// </summary>
        private double refrigerantSize1;
        private double refrigerantSize2;
        private double refrigerantSize3;
        /// <summary>
        /// Layout widths of the first and second size boxes as laid out at construction;
        /// SetNormalPanel restores them after SetRefrigerantPanel has narrowed the boxes.
        /// </summary>
        private int sizeTitleWidth;
        private int sizeWidth;
        private int sizeTitleWidth2;
        private int sizeWidth2;

        /// <summary>
        /// Read for the KeepSize options; a context panel writes its checkbox states into the
        /// FacilityModePanel of originalPanel.
        /// </summary>
        public SelectFacilityModePanel FacilityModePanel;
        #endregion

        public SizeChangePanel()
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            this.Text = "サイズ";

            Application.ToolTip.Set(this.swapButton, "PipingCreate.WHChange", 2);
            Application.ToolTip.Set(this.refrigerantPipeSizeflatButton, "冷媒サイズの設定", "冷媒サイズの追加、変更及び表示方法の設定を行います。", 2);
            Application.ToolTip.Set(this.refrigerantUpButton, "", "サイズアップ", 0);
            Application.ToolTip.Set(this.refrigerantDownButton, "", "サイズダウン", 0);
            Application.ToolTip.Set(this.busductUpButton, "", "サイズアップ", 0);
            Application.ToolTip.Set(this.busductDownButton, "", "サイズダウン", 0);

            // Stacks the three alternative panels on the same top edge as normalPanel, so they
            // occupy one row and only SetVisiblePanel decides which one shows.
            this.busductPanel.Top = this.normalPanel.Top;
            this.refrigerantPanel.Top = this.normalPanel.Top;
            this.blankPanel.Top = this.normalPanel.Top;

            // Removes the heights of the three stacked panels from the laid-out height, leaving
            // room for a single panel row: a 200-pixel control with three 30-pixel panels becomes
            // 110 pixels high.
            int height = this.Height - this.busductPanel.Height - this.refrigerantPanel.Height;
            this.Height = height - this.blankPanel.Height;

            // Captured before any mode has changed a width, because SetRefrigerantPanel later
            // shrinks these boxes and SetNormalPanel needs the starting values.
            this.sizeTitleWidth = this.comboBoxWithUnitSize1.TitleWidth;
            this.sizeWidth = this.comboBoxWithUnitSize1.Width;
            this.sizeTitleWidth2 = this.comboBoxWithUnitSize2.TitleWidth;
            this.sizeWidth2 = this.comboBoxWithUnitSize2.Width;

            this.sizeChange_RefrigerantSize = false;
            this.sizeChange_KyodoKytecBusDuct = false;
        }

        #region 公開プロパティとイベント
        public event EventHandler Size_Changed;  // サイズが変更されたイベント
        public event EventHandler Size_ChangedForRefrigerantPipeSize;  // 冷媒サイズが変更されたイベント
        public event EventHandler Size_ChangedForBusductSize; // 共同母線ダクトのサイズが変更されたイベント
        public event EventHandler RefrigerantPipeSizeflatButtonClick;

        /// <summary>
        /// Copies the delegate to a local first so the handler list cannot change between the null
        /// check and the call; the other raise methods follow the same pattern.
        /// </summary>
        protected void raise_Size_Changed(object sender, EventArgs e)
        {
            EventHandler handler = this.Size_Changed;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void raise_Size_ChangedForRefrigerantPipeSize(object sender, EventArgs e)
        {
            EventHandler handler = this.Size_ChangedForRefrigerantPipeSize;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void raise_Size_ChangedForBusductSize(object sender, EventArgs e)
        {
            EventHandler handler = this.Size_ChangedForBusductSize;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void raise_RefrigerantPipeSizeflatButtonClick(object sender, EventArgs e)
        {
            EventHandler handler = this.RefrigerantPipeSizeflatButtonClick;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Values of zero or below clear the box instead of showing them. Load code writes these
        /// properties inside a sizeChange block so the value handler stays quiet.
        /// </summary>
        public double Size1 { get{ return this.comboBoxWithUnitSize1.ValueDouble; } set { if(value > 0){ this.comboBoxWithUnitSize1.ValueDouble = value; } else {this.comboBoxWithUnitSize1.Value = "";}}}
        public double Size2 { get{ return this.comboBoxWithUnitSize2.ValueDouble; } set { if(value > 0){ this.comboBoxWithUnitSize2.ValueDouble = value; } else {this.comboBoxWithUnitSize2.Value = "";}}}
        public double Size3 { get{ return this.comboBoxWithUnitSize3.ValueDouble; } set { if(value > 0){ this.comboBoxWithUnitSize3.ValueDouble = value; } else {this.comboBoxWithUnitSize3.Value = "";}}}
        /// <summary>
        /// With nothing selected, GetChangeToBusductSizeInfo returns a newly constructed info, so
        /// this yields that object's Name rather than the empty string.
        /// </summary>
        public string BusductSize { get { BusductSizeInfo info = GetChangeToBusductSizeInfo(); if(info == null) { return ""; } return info.Name; } }
        public Tools.RefrigerantSizeSetting RefrigerantSizeSetting { get { return refrigerantSizeSetting; } }

        public string SizeType { get { return sizeType; } }
        public string PropertyName1 { get { return propertyName1; } }
        public string PropertyName2 { get { return propertyName2; } }
        public string PropertyName3 { get { return propertyName3; } }

        /// <summary>
        /// A negative index falls back to 0, the first entry ("自動" after InitializeControl); the
        /// index is what callers store, so the entry order is part of the contract.
        /// </summary>
        public int BaseHeight { get { return this.heightBaseComboBox.SelectedIndex; } set { this.heightBaseComboBox.SelectedIndex = (value > -1) ? value : 0;} }
		public int BaseWidth { get { return this.widthBaseComboBox.SelectedIndex; } set { this.widthBaseComboBox.SelectedIndex = (value > -1) ? value : 0;} }

        public string LayerName
        {
            get { return this.layerName;}
            set { this.layerName = value; }
        }

        /// <summary>
		/// PartsSubset
		/// </summary>
		public PartsSubSet PartsSubSet
		{
			get { return this.subset; }
			set { this.subset = value; }
		}

        public bool EnabledRouteDivideButton
        {
            get { return this.routeDivideButton.Enabled; }
            set { this.routeDivideButton.Enabled = value; }
        }

        public bool EnabledHeightBaseComboBox { get { return this.heightBaseComboBox.Enabled; } set  { this.heightBaseComboBox.Enabled = value; } }
        public bool EnabledWidthBaseComboBox { get { return this.widthBaseComboBox.Enabled; } set  { this.widthBaseComboBox.Enabled = value; } }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// Makes this instance mirror a panel that is already loaded. It copies visibility, items,
        /// selections and widths from that panel, then keeps a reference so later edits are
        /// forwarded to it. The cmd argument is cast to SizeChange to subscribe
        /// FacilityModeChanged, so any other command type throws InvalidCastException.
        /// </summary>
        public void InitContextPanel(SizeChangePanel panel, Command cmd)
        {
            contextPanel = true;
            this.sizeType = panel.sizeType;

            this.normalPanel.Visible = panel.normalPanel.Visible;
            this.normalPanel.Enabled = panel.normalPanel.Enabled;
            this.refrigerantPanel.Visible = panel.refrigerantPanel.Visible;
            this.refrigerantPanel.Enabled = panel.refrigerantPanel.Enabled;
            this.busductPanel.Visible = panel.busductPanel.Visible;
            this.busductPanel.Enabled = panel.busductPanel.Enabled;
            this.blankPanel.Visible = panel.blankPanel.Visible;
            this.blankPanel.Enabled = panel.blankPanel.Enabled;

            //横サイズを設定する
            int baseWidth = this.routeDivideButton.Width;
            // Minimum width is the route-divide button plus the height base combo plus 10 device
            // pixels, e.g. 80 + 90 + 10 = 180 at a DPI where ToDevice returns its argument.
            int basePosWidth = baseWidth + this.heightBaseComboBox.Width;
            int width = Application.DpiHelper.ToDevice(10) + basePosWidth;
            if (panel.normalPanel.Visible == true)
            {
                // Visibility goes through SetVisibleControl so the siblings shift by the same
                // amounts as they did in the source panel.
                this.SetVisibleControl(this.comboBoxWithUnitSize1, panel.comboBoxWithUnitSize1.Visible);
                this.SetVisibleControl(this.size1DownButton, panel.size1DownButton.Visible);
                this.SetVisibleControl(this.size1UpButton, panel.size1UpButton.Visible);
                this.SetVisibleControl(this.comboBoxWithUnitSize2, panel.comboBoxWithUnitSize2.Visible);
                this.SetVisibleControl(this.size2DownButton, panel.size2DownButton.Visible);
                this.SetVisibleControl(this.size2UpButton, panel.size2UpButton.Visible);
                this.SetVisibleControl(this.comboBoxWithUnitSize3, panel.comboBoxWithUnitSize3.Visible);
                this.SetVisibleControl(this.size3DownButton, panel.size3DownButton.Visible);
                this.SetVisibleControl(this.size3UpButton, panel.size3UpButton.Visible);
                this.SetVisibleControl(this.swapButton, panel.swapButton.Visible);
                this.SetVisibleControl(this.ductulatorButton, panel.ductulatorButton.Visible);
                this.SetVisibleControl(this.calcButton, panel.calcButton.Visible);
                // Enabled is copied only for a visible calc button, because SetVisibleControl has
                // already made Enabled equal to Visible.
                if (panel.calcButton.Visible)
                {
                    this.calcButton.Enabled = panel.calcButton.Enabled;
                }

                if (FacilitySize.IsDuctCategory(sizeType))
                {
                    Application.ToolTip.Set(this.ductulatorButton, "ダクチュレーター", "ダクトのサイズを求めます。", 2);
                }
                else
                {
                    Application.ToolTip.Set(this.ductulatorButton, "フローメジャー", "配管のサイズを求めます。", 2);
                }

                if (FacilitySize.IsElRackCategory(sizeType))
                {
                    Application.ToolTip.Set(this.calcButton, "ケーブルラックサイズの計算", "ケーブルラックに敷設したケーブルに併せて、ラックサイズを計算します。", 2);
                }
                else if (FacilitySize.IsElPipeCategory(sizeType))
                {
                    Application.ToolTip.Set(this.calcButton, "電線管サイズの計算", "電線管に敷設したケーブルに併せて、管サイズを計算します。", 2);
                }

                // AddRange appends, so the lists end up equal to the source only when this
                // instance starts with empty boxes.
                this.comboBoxWithUnitSize1.Items.AddRange(panel.comboBoxWithUnitSize1.Items);
                this.comboBoxWithUnitSize1.Value = panel.comboBoxWithUnitSize1.Value;
                this.comboBoxWithUnitSize2.Items.AddRange(panel.comboBoxWithUnitSize2.Items);
                this.comboBoxWithUnitSize2.Value = panel.comboBoxWithUnitSize2.Value;
                this.comboBoxWithUnitSize3.Items.AddRange(panel.comboBoxWithUnitSize3.Items);
                this.comboBoxWithUnitSize3.Value = panel.comboBoxWithUnitSize3.Value;

                // Rectangular duct and rectangular electrical categories get W/H tooltips on the
                // first two fields; the third field's tooltips are left unchanged in that case.
                if (FacilitySize.IsRectDuctCategory(sizeType) == false && FacilitySize.IsElRectCategory(sizeType) == false)
                {
                    Application.ToolTip.Set(this.size1UpButton, "", "サイズアップ", 0);
                    Application.ToolTip.Set(this.size1DownButton, "", "サイズダウン", 0);
                    Application.ToolTip.Set(this.size2UpButton, "", "サイズアップ", 0);
                    Application.ToolTip.Set(this.size2DownButton, "", "サイズダウン", 0);
                    Application.ToolTip.Set(this.size3UpButton, "", "サイズアップ", 0);
                    Application.ToolTip.Set(this.size3DownButton, "", "サイズダウン", 0);
                }
                else
                {
                    Application.ToolTip.Set(this.size1UpButton, "", "サイズ(W)アップ", 0);
                    Application.ToolTip.Set(this.size1DownButton, "", "サイズ(W)ダウン", 0);
                    Application.ToolTip.Set(this.size2UpButton, "", "サイズ(H)アップ", 0);
                    Application.ToolTip.Set(this.size2DownButton, "", "サイズ(H)ダウン", 0);
                }

                // Width of the source normalPanel is taken from the rightmost visible child:
                // visible controls ending at 120 and 150 and a hidden one ending at 200 give 150.
                int width1 = 0;
                foreach(Control control in panel.normalPanel.Controls)
                {
                    if(control.Visible == true && width1 < control.Right)
                    {
                        width1 = control.Right;
                    }
                }
                this.normalPanel.Width = width1;
                this.Width = System.Math.Max(width, this.normalPanel.Width);

                if (panel.refrigerantPanel.Visible == true)
                {
                    // SetRefrigerantPanel reads refrigerantSizeSetting for the field order, so the
                    // setting must be copied before that call.
                    this.refrigerantSizeSetting = panel.RefrigerantSizeSetting;
                    this.SetRefrigerantPanel();

                    this.sizeRefrigerantPipeComboBox.Items.AddRange(panel.sizeRefrigerantPipeComboBox.Items);
                    this.sizeRefrigerantPipeComboBox.SelectedIndex = panel.sizeRefrigerantPipeComboBox.SelectedIndex;
                    this.sizeRefrigerantPipeComboBox.DropDownWidth = panel.sizeRefrigerantPipeComboBox.DropDownWidth;

                    //　同じ液管径でガス管径のコントロールが非表示の時は、サイズボタンのコントロールと、液のサイズボタンのコントロールの
                    // 幅を考慮して、横幅を設定する。
                    if (this.comboBoxWithUnitSize3.Visible == false)
                    {
                        // Adds room for the liquid field's buttons when the third field is hidden.
                        // With size1UpButton.Right = 100 and size2UpButton.Right = 220, sizeRight1
                        // = 120 and the other term is -120, so normalPanel grows by 120.
                        int sizeRight1 = panel.size2UpButton.Right - panel.size1UpButton.Right;
                        int sizeRight2 = panel.size2UpButton.Right;
                        int sizeRight = System.Math.Max(panel.size1UpButton.Right - sizeRight2, sizeRight1);
                        int width2 = this.normalPanel.Width + sizeRight;
                        this.normalPanel.Width = width2;
                        this.Width = System.Math.Max(width, this.normalPanel.Width);
                    }

                    int width3 = panel.refrigerantPanel.Width;
                    // The refrigerant panel sits to the left of normalPanel, so the whole control
                    // grows by its width.
                    this.Width += width3;
                }
            }
            else
            {
                if (panel.busductPanel.Visible == true)
                {
                    // Busduct mode copies only the preset list and its selection; the size boxes
                    // are not mirrored.
                    this.sizeBusductCombobox.Items.AddRange(panel.sizeBusductCombobox.Items);
                    this.sizeBusductCombobox.SelectedIndex = panel.sizeBusductCombobox.SelectedIndex;
                    this.Width = System.Math.Max(width, this.busductPanel.Width);
                }
                else
                {
                    this.Width = System.Math.Max(width, this.blankPanel.Width);
                }
            }

            // The base combos and the route-divide state are copied in every mode, since they sit
            // outside the four panels.
            this.heightBaseComboBox.Enabled = panel.heightBaseComboBox.Enabled;
            this.heightBaseComboBox.Items.AddRange(panel.heightBaseComboBox.Items);
            this.heightBaseComboBox.SelectedIndex = panel.heightBaseComboBox.SelectedIndex;
            this.widthBaseComboBox.Enabled = panel.widthBaseComboBox.Enabled;
            this.widthBaseComboBox.Items.AddRange(panel.widthBaseComboBox.Items);
            this.widthBaseComboBox.SelectedIndex = panel.widthBaseComboBox.SelectedIndex;
            this.EnabledRouteDivideButton = panel.EnabledRouteDivideButton;

            this.originalPanel = panel;

            SizeChange cmdSizeChange = (SizeChange)cmd;
            cmdSizeChange.ContextFacilityModeChanged += new EventHandler(FacilityModeChanged);
        }

        /// <summary>
        /// Must be called before SetSizeList, which reads the list to enable the calc button;
        /// InitializeControl resets it to null.
        /// </summary>
        public void SetCables(List<Tuple<WiringMaterialInfo, string>> cables)
        {
            this.cables = cables;
        }

        /// <summary>
        /// Returns only the material half of each pair; with no cables set it returns an empty
        /// list, not null.
        /// </summary>
        public List<WiringMaterialInfo> GetWireMaterials()
        {
            List<WiringMaterialInfo> ret = new List<WiringMaterialInfo>();
            if (this.cables == null) { return ret; }

            foreach(var value in this.cables)
            {
                ret.Add(value.Item1);
            }

            return ret;
        }

        public void SetSizeList(List<string> sizes1, List<string> sizes2, List<string> sizes3, string sizeType, double size1, string propertyName1, double size2, string propertyName2, double size3, string propertyName3)
        {
            // Raised during the whole load, so none of the writes below reach the change events;
            // it is cleared again at the end.
            this.sizeChange = true;
            this.sizeType = sizeType;
            this.propertyName1 = propertyName1;
            this.propertyName2 = propertyName2;
            this.propertyName3 = propertyName3;

            // Recorded as the load-time category so the value handler can later tell whether the
            // refrigerant category was switched.
            this.baseSizeType = sizeType;

            // Resets widths and positions first; SetVisibleControl below then shifts controls
            // relative to this fresh layout.
            SetNormalPanel();
            this.SetVisiblePanel(this.normalPanel);

            // Cleared on every load; only the rectangular duct branch further down stores a new
            // round-duct equivalent.
            this.keepCircleDuctSize = 0;
            // The ductulator button is shown only for categories that are not refrigerant, copper
            // refrigerant or electrical, and its tooltip depends on whether the category is a
            // duct.
            if(FacilitySize.IsRefrigerantPipeCategory(sizeType) == false && 
                FacilitySize.IsCopperRefrigerantPipeCategory(this.sizeType) == false &&
                FacilitySize.IsElCategory(sizeType) == false)
            {
                //配管とケーブルB工事以外は、
                SetVisibleControl(this.ductulatorButton, true);
                if (FacilitySize.IsDuctCategory(this.sizeType))
                {
                    Application.ToolTip.Set(this.ductulatorButton, "ダクチュレーター", "ダクトのサイズを求めます。", 2);
                }
                else
                {
                    Application.ToolTip.Set(this.ductulatorButton, "フローメジャー", "配管のサイズを求めます。", 2);
                }
            }
            else
            {
                SetVisibleControl(this.ductulatorButton, false);

                // For racks, electrical ducts and raceways, the larger size goes to the left
                // field: with size1 50 and size2 200 the two lists trade places. size1 and size2
                // themselves keep their values and are matched against the exchanged lists below.
                if (FacilitySize.IsElRackCategory(sizeType) ||
                    FacilitySize.IsElDuctCategory(sizeType) ||
                    FacilitySize.IsElLacewayCategory(sizeType))
                {
                    //高圧ケーブルは電線管のように、どちらかは 細い方になるので、
                    //大きいサイズを優先して、comboBoxの左に来るように入れ替える。
                    if (size1 < size2) { List<string> tmp = sizes1; sizes1 = sizes2; sizes2 = tmp; }
                }
            }

            // The swap button appears only for a two-field rectangular duct, meaning no third list
            // was given.
            if (sizes3 == null && FacilitySize.IsRectDuctCategory(sizeType))
            {
                SetVisibleControl(this.swapButton, true);
            }
            else
            {
                SetVisibleControl(this.swapButton, false);
            }

            this.comboBoxWithUnitSize1.Items.Clear();
            this.comboBoxWithUnitSize2.Items.Clear();
            this.comboBoxWithUnitSize3.Items.Clear();

            // A null list hides the field together with its buttons; SetVisibleControl also
            // disables them, which is what GetSizeList checks.
            if (sizes1 != null)
            {
                Application.ToolTip.Set(this.comboBoxWithUnitSize1, "", " 呼径", 0);
                Application.ToolTip.Set(this.size1UpButton, "", "サイズアップ", 0);
                Application.ToolTip.Set(this.size1DownButton, "", "サイズダウン", 0);

                this.comboBoxWithUnitSize1.Items.AddRange(sizes1.ToArray());
                //3再線冷媒
                if (Application.PlanMode && FacilitySize.IsRefrigerantPipeCategory(sizeType))
                {
                    string na = "サイズ未定";
                    this.comboBoxWithUnitSize1.Items.Add(na);
                }

                this.SetVisibleControl(this.comboBoxWithUnitSize1, true);
                this.SetVisibleControl(this.size1UpButton, true);
                this.SetVisibleControl(this.size1DownButton, true);
            }
            else
            {
                this.SetVisibleControl(this.comboBoxWithUnitSize1, false);
                this.SetVisibleControl(this.size1UpButton, false);
                this.SetVisibleControl(this.size1DownButton, false);
            }

            if (sizes2 != null)
            {
                // Refrigerant categories label the first two fields gas and liquid; all other
                // categories label them width and thickness and use W/H tooltips on the buttons.
                if (FacilitySize.IsRefrigerantPipeCategory(sizeType))
                {
                    Application.ToolTip.Set(this.comboBoxWithUnitSize1, "", " ガス", 0);
                    Application.ToolTip.Set(this.comboBoxWithUnitSize2, "", " 液", 0);
                    Application.ToolTip.Set(this.size2UpButton, "", "サイズアップ", 0);
                    Application.ToolTip.Set(this.size2DownButton, "", "サイズダウン", 0);
                }
                else
                {
                    Application.ToolTip.Set(this.comboBoxWithUnitSize1, "", " 幅", 0);
                    Application.ToolTip.Set(this.comboBoxWithUnitSize2, "", " 厚み", 0);
                    Application.ToolTip.Set(this.size1UpButton, "", "サイズ(W)アップ", 0);
                    Application.ToolTip.Set(this.size1DownButton, "", "サイズ(W)ダウン", 0);
                    Application.ToolTip.Set(this.size2UpButton, "", "サイズ(H)アップ", 0);
                    Application.ToolTip.Set(this.size2DownButton, "", "サイズ(H)ダウン", 0);
                }

                this.comboBoxWithUnitSize2.Items.AddRange(sizes2.ToArray());
                //3再線冷媒
                if (Application.PlanMode && FacilitySize.IsRefrigerantPipeCategory(sizeType))
                {
                    string na = "サイズ未定";
                    this.comboBoxWithUnitSize2.Items.Add(na);
                }

                this.SetVisibleControl(this.comboBoxWithUnitSize2, true);
                this.SetVisibleControl(this.size2UpButton, true);
                this.SetVisibleControl(this.size2DownButton, true);
            }
            else
            {
                this.SetVisibleControl(this.comboBoxWithUnitSize2, false);
                this.SetVisibleControl(this.size2UpButton, false);
                this.SetVisibleControl(this.size2DownButton, false);
            }

            if (sizes3 != null)
            {
                // A third list means a triple refrigerant layout, so the first two labels are
                // overwritten here with gas and high/low pressure gas.
                Application.ToolTip.Set(this.comboBoxWithUnitSize1, "", " ガス", 0);
                Application.ToolTip.Set(this.comboBoxWithUnitSize2, "", " 高低圧出ガス", 0);
                Application.ToolTip.Set(this.comboBoxWithUnitSize3, "", " 液", 0);
                Application.ToolTip.Set(this.size3UpButton, "", "サイズアップ", 0);
                Application.ToolTip.Set(this.size3DownButton, "", "サイズダウン", 0);

                this.comboBoxWithUnitSize3.Items.AddRange(sizes3.ToArray());
                //3再線冷媒
                if (Application.PlanMode && FacilitySize.IsRefrigerantPipeCategory(sizeType))
                {
                    string na = "サイズ未定";
                    this.comboBoxWithUnitSize3.Items.Add(na);
                }

                this.SetVisibleControl(this.comboBoxWithUnitSize3, true);
                this.SetVisibleControl(this.size3UpButton, true);
                this.SetVisibleControl(this.size3DownButton, true);
            }
            else
            {
                // With no third list, the third box is still filled from the first list but is
                // hidden and disabled, so GetSizeList leaves it out.
                Application.ToolTip.Set(this.size3UpButton, "", "サイズアップ", 0);
                Application.ToolTip.Set(this.size3DownButton, "", "サイズダウン", 0);

                this.comboBoxWithUnitSize3.Items.AddRange(sizes1.ToArray());
                //3再線冷媒
                if (Application.PlanMode && FacilitySize.IsRefrigerantPipeCategory(sizeType))
                {
                    string na = "サイズ未定";
                    this.comboBoxWithUnitSize3.Items.Add(na);
                }

                this.SetVisibleControl(this.comboBoxWithUnitSize3, false);
                this.SetVisibleControl(this.size3UpButton, false);
                this.SetVisibleControl(this.size3DownButton, false);
            }

            // Catalogue categories snap the incoming values to the nearest list entry. Rectangular
            // electrical items, flexible free-size pipes and rectangular and round ducts keep the
            // exact values instead.
            if (FacilitySize.IsElRectCategory(this.sizeType) == false && 
                FacilitySize.IsElFlexibleFreeSizePipeCategory(this.sizeType) == false &&
                FacilitySize.IsRectDuctCategory(this.sizeType) == false &&
                FacilitySize.IsCircleDuctCategory(this.sizeType) == false)
            {
                //既存設定を反映
                if (sizes1 != null)
                {
                    // Nearest-entry search: for items "50", "65", "80" and size 70 the differences
                    // are 20, 5 and 10, so 65 is chosen. Ties keep the earlier entry because the
                    // comparison is strict. A size of zero or below skips the search, and the
                    // Size1 setter then clears the box.
                    double size = size1;
                    if (!this.comboBoxWithUnitSize1.Items.Contains(size.ToString()))
                    {
                        if(size1 > 0)
                        {
                            double minValue = -1;
                            foreach(string i in this.comboBoxWithUnitSize1.Items)
                            {
                                double val = StringConvert.ToDouble(i);
                                if(minValue < 0)
                                {
                                    minValue = System.Math.Abs(val - size);
                                    size1 = val;
                                }
                                else
                                {
                                    double diff = System.Math.Abs(val - size);
                                    if(diff < minValue)
                                    {
                                        minValue = diff;
                                        size1 = val;
                                    }
                                }
                            }
                        }

                        this.Size1 = size1;
                    }
                    else
                    {
                        this.Size1 = size1;
                    }
                }
                // Same nearest-entry search for the second field.
                if (sizes2 != null)
                {
                    double size = size2;
                    if (!this.comboBoxWithUnitSize2.Items.Contains(size.ToString()))
                    {
                        if(size2 > 0)
                        {
                            double minValue = -1;
                            foreach(string i in this.comboBoxWithUnitSize2.Items)
                            {
                                double val = StringConvert.ToDouble(i);
                                if(minValue < 0)
                                {
                                    minValue = System.Math.Abs(val - size);
                                    size2 = val;
                                }
                                else
                                {
                                    double diff = System.Math.Abs(val - size);
                                    if(diff < minValue)
                                    {
                                        minValue = diff;
                                        size2 = val;
                                    }
                                }
                            }
                        }

                        this.Size2 = size2;
                    }
                    else
                    {
                        this.Size2 = size2;
                    }
                }
                // Same nearest-entry search for the third field.
                if (sizes3 != null)
                {
                    double size = size3;
                    if (!this.comboBoxWithUnitSize3.Items.Contains(size.ToString()))
                    {
                        if(size3 > 0)
                        {
                            double minValue = -1;
                            foreach(string i in this.comboBoxWithUnitSize3.Items)
                            {
                                double val = StringConvert.ToDouble(i);
                                if(minValue < 0)
                                {
                                    minValue = System.Math.Abs(val - size);
                                    size3 = val;
                                }
                                else
                                {
                                    double diff = System.Math.Abs(val - size);
                                    if(diff < minValue)
                                    {
                                        minValue = diff;
                                        size3 = val;
                                    }
                                }
                            }
                        }

                        this.Size3 = size3;
                    }
                    else
                    {
                        this.Size3 = size3;
                    }
                }
            }
            else
            {
                // Free-size categories take the given values as they are, without snapping them to
                // a list entry.
                this.Size1 = size1;
                this.Size2 = size2;
                this.Size3 = size3;

                if (FacilitySize.IsRectDuctCategory(this.sizeType))
                {
                    // Keeps the round-duct equivalent of the loaded rectangle: a table result of
                    // 500 is stored as 0.5. SizeValueBox_ValueChanged uses it to recompute the
                    // other side when KeepSize is on.
                    this.keepCircleDuctSize = CalculationTables.GetCircleDuctSize(size1, size2) / 1000d;
                }
            }

            // The calc button is shown only for cable racks and electrical pipes, and it is
            // enabled only when cables were supplied beforehand.
            if(FacilitySize.IsElRackCategory(this.sizeType) == true)
            {
                Application.ToolTip.Set(this.calcButton, "ケーブルラックサイズの計算", "ケーブルラックに敷設したケーブルに併せて、ラックサイズを計算します。", 2);
                this.SetVisibleControl(this.calcButton, true);

                calcButton.Enabled = (this.cables != null && this.cables.Count > 0) ? true : false;
            }
            else if (FacilitySize.IsElPipeCategory(this.sizeType) == true)
            {
                Application.ToolTip.Set(this.calcButton, "電線管サイズの計算", "電線管に敷設したケーブルに併せて、管サイズを計算します。", 2);
                this.SetVisibleControl(this.calcButton, true);

                calcButton.Enabled = (this.cables != null && this.cables.Count > 0) ? true : false;
            }
            else
            {
                this.SetVisibleControl(this.calcButton, false);
            }

            // From here on, value changes are treated as user edits and raise events.
            this.sizeChange = false;
        }

        public void SetRefrigerantSizeList(Tools.RefrigerantSizeSetting setting, string sizeType,
            double size1, string propertyName1,
            double size2, string propertyName2,
            double size3, string propertyName3,
            bool isUnfixedSize, bool notAdd)
        {
            // Loads refrigerant mode. It records the category and property names, narrows the
            // fields beside the preset panel and shows it, then builds and selects the preset
            // list. The normal size lists are left untouched.
            this.sizeChange = true;

            this.sizeType = sizeType;
            this.propertyName1 = propertyName1;
            this.propertyName2 = propertyName2;
            this.propertyName3 = propertyName3;

            this.refrigerantSizeSetting = setting;
            this.SetRefrigerantPanel();
            this.SetVisiblePanel(this.refrigerantPanel);

            this.baseSizeType = sizeType;

            // Kept so the value handler can put these sizes back into sibling fields that show the
            // placeholder when the user types a size into one field.
            this.refrigerantSize1 = size1;
            this.refrigerantSize2 = size2;
            this.refrigerantSize3 = size3;

            this.SetPlanSizeToRefrigerant(size1, size2, size3, isUnfixedSize, notAdd);

            this.sizeChange = false;
        }
        /// <summary>
		/// 共同母線ダクトサイズ情報を設定する
		/// </summary>
		public void SetBusductSizeList(List<string> sizes1, List<string> sizes2, List<string> sizes3, string sizeType,
            double size1, string propertyName1,
            double size2, string propertyName2,
            double size3, string propertyName3, PartsSubSet subset)
		{
            // propertyName1 is forced to "ElBusductSize" whatever was passed in. The normal layout
            // is reset before the busduct panel is shown, and the hidden size boxes are still
            // filled with each entry's width and height.
            this.sizeChange = true;
            this.sizeType = sizeType;
            this.propertyName1 = "ElBusductSize";
            this.propertyName2 = propertyName2;
            this.propertyName3 = propertyName3;

            this.SetNormalPanel();
            this.SetVisiblePanel(this.busductPanel);

            this.comboBoxWithUnitSize1.Items.Clear();
            this.comboBoxWithUnitSize2.Items.Clear();
            this.comboBoxWithUnitSize3.Items.Clear();
            this.sizeBusductCombobox.Items.Clear();

            // Throws if subset is null; the busduct list comes only from the subset, not from the
            // size lists passed in.
            List<BusductSizeInfo> sizeList = subset.GetBusductSizeList();

            //数値をコンボボックスに格納
            int index = -1;
            int i = 0;
            foreach (BusductSizeInfo sizeInfo in sizeList)
            {
                double W = sizeInfo.Width;
                this.comboBoxWithUnitSize1.Items.Add(W.ToString());
                double H = sizeInfo.Height;
                this.comboBoxWithUnitSize2.Items.Add(H.ToString());

                //選択できるボタンを設定
                BusductSizeSettingItem sizeSettingItem = new BusductSizeSettingItem();
                sizeSettingItem.sizeInfo = sizeInfo;
                this.sizeBusductCombobox.Items.Add(sizeSettingItem);

                // Needs an exact match on both values in order: size1 400 with size2 100 matches a
                // 400 x 100 entry but not a 100 x 400 one. With no match, index stays -1 and
                // nothing is selected.
                if (size1 == sizeInfo.Width && size2 == sizeInfo.Height)
                {
                    index = i;
                }
                i++;
            }

            this.Size1 = size1;
            this.Size2 = size2;

            this.sizeBusductCombobox.SelectedIndex = index;
            this.sizeChange = false;
        }

        /// <summary>
        /// サイズのリストを取得
        /// </summary>
        /// <param name="sizes1"></param>
        /// <param name="sizes2"></param>
        /// <param name="sizes3"></param>
        public void GetSizeList(ref List<string> sizes1, ref List<string> sizes2, ref List<string> sizes3)
        {
            // Each output starts as null and gets a list only for an enabled box, so a hidden
            // field (SetVisibleControl disables it) yields null rather than an empty list.
            sizes1 = null;
            sizes2 = null;
            sizes3 = null;

            if (this.comboBoxWithUnitSize1.Enabled == true)
            {
                sizes1 = new List<string>();
                for (int i = 0; i < this.comboBoxWithUnitSize1.Items.Count; i++)
                {
                    sizes1. Add(this.comboBoxWithUnitSize1.Items[i].ToString());
                }
            }
            if (this.comboBoxWithUnitSize2.Enabled == true)
            {
                sizes2 = new List<string>();
                for (int i = 0; i < this.comboBoxWithUnitSize2.Items.Count; i++)
                {
                    sizes2. Add(this.comboBoxWithUnitSize2.Items[i].ToString());
                }
            }
            if (this.comboBoxWithUnitSize3.Enabled == true)
            {
                sizes3 = new List<string>();
                for (int i = 0; i < this.comboBoxWithUnitSize3.Items.Count; i++)
                {
                    sizes3. Add(this.comboBoxWithUnitSize3.Items[i].ToString());
                }
            }
        }

        public void InitializeControl(bool isDuct)
		{
            // Resets the panel to the blank state. It then refills both base combos with six fixed
            // entries in a fixed order, because BaseHeight and BaseWidth are indices into these
            // lists.
            this.SetVisiblePanel(this.blankPanel);
            this.heightBaseComboBox.Enabled = true;
            this.heightBaseComboBox.Items.Clear();
            {
                string value = "自動";
                this.heightBaseComboBox.Items.Add(value);
            }
            {
                string value = "天端";
                this.heightBaseComboBox.Items.Add(value);
            }
            {
                string value = "中心";
                this.heightBaseComboBox.Items.Add(value);
            }
            {
                string value = "下端";
                this.heightBaseComboBox.Items.Add(value);
            }
            {
                string value = "天端(保温含む)";
                this.heightBaseComboBox.Items.Add(value);
            }
            {
                string value = "下端(保温含む)";
                this.heightBaseComboBox.Items.Add(value);
            }
            this.widthBaseComboBox.Enabled = true;
            this.widthBaseComboBox.Items.Clear();
            {
                string value = "自動";
                this.widthBaseComboBox.Items.Add(value);
            }
            {
                string value = "左端";
                this.widthBaseComboBox.Items.Add(value);
            }
            {
                string value = "中心";
                this.widthBaseComboBox.Items.Add(value);
            }
            {
                string value = "右端";
                this.widthBaseComboBox.Items.Add(value);
            }
            {
                string value = "左端(保温含む)";
                this.widthBaseComboBox.Items.Add(value);
            }
            {
                string value = "右端(保温含む)";
                this.widthBaseComboBox.Items.Add(value);
            }
            // The initial selection is written under sizeChange so that choosing index 0 here
            // raises no size event.
            this.sizeChange = true;
            this.heightBaseComboBox.SelectedIndex = 0;
            this.widthBaseComboBox.SelectedIndex = 0;
            this.sizeChange = false;
            // Clears the cables, so the calc button stays disabled until SetCables is called again
            // before the next SetSizeList.
            this.cables = null;
        }

        public void DisibleControl()
        {
            // Restores the default field layout before switching to the blank panel, so a later
            // SetSizeList starts from standard positions.
            this.SetNormalPanel();
            this.SetVisiblePanel(this.blankPanel);
        }

        /// <summary>
        /// 冷媒配管のサイズかどうか
        /// </summary>
        /// <returns>冷媒配管のサイズの場合はtrue</returns>
		public bool IsRefrigerantSize()
		{
			return FacilitySize.IsRefrigerantPipeCategory(this.sizeType);
		}

        public bool IsTripleRefrigerantSize()
        {
            return FacilitySize.IsRefrigerantPipe3Category(this.sizeType);
        }

        public RefrigerantSizeInfo GetChangeToRefrigerantSizeInfo()
        {
            // Returns the selected preset's SizeInfo. This is null for the "サイズ未定" entry, which
            // carries no info, and an empty new instance when nothing is selected.
            RefrigerantSizeInfo ret = new RefrigerantSizeInfo();

            if(this.sizeRefrigerantPipeComboBox.SelectedIndex != -1)
            {
                RefrigerantSizeSettingItem item = (RefrigerantSizeSettingItem)this.sizeRefrigerantPipeComboBox.Items[this.sizeRefrigerantPipeComboBox.SelectedIndex];
                ret = item.SizeInfo;
            }

            return ret;
        }
        /// <summary>
        /// 選択中の冷媒配管サイズを、指定したものに設定する。
        /// リストになければ、追加して設定する。
        /// </summary>
        /// <param name="info"></param>
        public void SetSelectedRefrigerantSizeInfo(RefrigerantSizeInfo info)
        {
            // In plan mode, a null info selects the last item, which SetPlanSizeToRefrigerant
            // fills with the "サイズ未定" placeholder. Outside plan mode, a null info goes through the
            // search below.
            if(info == null && Application.PlanMode == true)
            {
                int last = this.sizeRefrigerantPipeComboBox.Items.Count - 1;
                this.sizeRefrigerantPipeComboBox.SelectedIndex = last;
            }
            else
            {
                // Linear search with EqualsInfo; the first match is selected and the method
                // returns.
                for(int i = 0; i < this.sizeRefrigerantPipeComboBox.Items.Count; i++)
                {
                    RefrigerantSizeInfo values = ((RefrigerantSizeSettingItem)this.sizeRefrigerantPipeComboBox.Items[i]).SizeInfo;
                    if(values != null)
                    {
                        if(values.EqualsInfo(info) == true)
                        {
                            this.sizeRefrigerantPipeComboBox.SelectedIndex = i;
                            return;
                        }
                    }
                }

                RefrigerantSizeSettingItem item = new RefrigerantSizeSettingItem();
                // A size not in the list is inserted at the top with a leading-space prefix.
                // IsSelectRefrigerantSize_NotExistList uses that prefix to recognise such inserted
                // entries.
                string sp = "    ";
                item.Name = sp + this.refrigerantSizeSetting.get_SizeText(info);
                item.SizeInfo = info;
                this.sizeRefrigerantPipeComboBox.Items.Insert(0, item);
                this.sizeRefrigerantPipeComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 選択中の共同母線ダクトサイズを、指定したものに設定する
        /// </summary>
        /// <param name="info"></param>
        public void SetSelectedBusductSizeInfo(BusductSizeInfo info)
        {
            // Unlike the refrigerant version, a busduct size with no match is not inserted: the
            // first entry is selected instead, and a null info selects the last entry.
            if (info == null)
            {
                int last = this.sizeBusductCombobox.Items.Count - 1;
                this.sizeBusductCombobox.SelectedIndex = last;
            }
            else
            {
                for (int i = 0; i < this.sizeBusductCombobox.Items.Count; i++)
                {
                    BusductSizeInfo values = ((BusductSizeSettingItem)this.sizeBusductCombobox.Items[i]).sizeInfo;
                    if (values != null)
                    {
                        if (values.EqualsInfo(info) == true)
                        {
                            this.sizeBusductCombobox.SelectedIndex = i;
                            return;
                        }
                    }
                }

                this.sizeBusductCombobox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 冷媒管サイズを指定したサイズに設定する（平面モード時に使用）
        /// </summary>
        /// <param name="size1">ガス管（高圧ガス管）径</param>
        /// <param name="size2">液管（高圧ガス管）径</param>
        /// <param name="size3">液管径</param>
        /// <param name="isUnfixedSize">サイズ未定のとき:true</param>
        /// <param name="notAdd">リストに定義名が存在しない場合に「リストに追加しない」場合:true</param>
        public void SetPlanSizeToRefrigerant(double size1, double size2, double size3, bool isUnfixedSize, bool notAdd)
        {
            // Rebuilds the refrigerant preset list from the setting and picks an entry for the
            // given sizes: an exact match first, otherwise a new entry inserted at the top, or the
            // nearest entry when notAdd is set. Nothing happens without a setting or a category.
            if (this.refrigerantSizeSetting != null && string.IsNullOrEmpty(sizeType) == false)
            {
                RefrigerantSizeInfo info = null;

                bool is3refrigerant = FacilitySize.IsRefrigerantPipe3Category(this.sizeType);

                //　同じサイズが設定されている場合は、それを選択、なければ近似値を選択、最後に同じサイズを追加する
                int index2 = -1;
                double nearValue = 0;
                bool equalValue = false;
                this.sizeRefrigerantPipeComboBox.Items.Clear();
                {
                    // The drop-down starts at the box's own width and widens to the widest
                    // measured item text, so long preset names are not cut off.
                    System.Drawing.Size size = this.sizeRefrigerantPipeComboBox.Size;
                    for (int i = 0; i < this.refrigerantSizeSetting.Count; i++)
                    {
                        RefrigerantSizeSettingItem item = new RefrigerantSizeSettingItem();
                        string sp = " ";
                        item.Name = this.refrigerantSizeSetting.get_NameTextWithParenthesis(i) + sp + this.refrigerantSizeSetting.get_SizeText(i);
                        item.SizeInfo = this.refrigerantSizeSetting.get_Item(i);
                        this.sizeRefrigerantPipeComboBox.Items.Add(item);

                        System.Drawing.Size measureSize = TextRenderer.MeasureText(item.Name, this.sizeRefrigerantPipeComboBox.Font);
                        if (size.Width < measureSize.Width)
                        {
                            size.Width = measureSize.Width;
                        }
                    }

                    this.sizeRefrigerantPipeComboBox.DropDownWidth = size.Width;
                }
                // Pair categories consider only non-triple presets and triple categories only
                // triple ones; entries of the other kind and entries with no info are skipped.
                for (int i = 0; i < this.sizeRefrigerantPipeComboBox.Items.Count; i++)
                {
                    info = ((RefrigerantSizeSettingItem)this.sizeRefrigerantPipeComboBox.Items[i]).SizeInfo;
                    if (info == null)
                    {
                        continue;
                    }
                    if (is3refrigerant == true)
                    {
                        if (info.IsTriple == true)
                        {
                            // 今のサイズと同じ
                            if (Calc.IsNearValue(info.InGasSize, size1) && Calc.IsNearValue(info.OutGasSize, size2) && Calc.IsNearValue(info.LiquidSize, size3))
                            {
                                this.sizeRefrigerantPipeComboBox.SelectedIndex = i;
                                equalValue = true;
                            }
                            else
                            {
                                // Closeness is the sum of absolute differences over all three
                                // sizes; ties keep the earlier entry because the comparison is
                                // strict.
                                double diff = System.Math.Abs(size1 - info.InGasSize) + System.Math.Abs(size2 - info.OutGasSize) + System.Math.Abs(size3 - info.LiquidSize);
                                if (index2 == -1 || diff < nearValue)
                                {
                                    index2 = i;
                                    nearValue = diff;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (info.IsTriple == false)
                        {
                            // 今のサイズと同じ
                            if (Calc.IsNearValue(info.GasSize, size1) && Calc.IsNearValue(info.LiquidSize, size2))
                            {
                                this.sizeRefrigerantPipeComboBox.SelectedIndex = i;
                                equalValue = true;
                            }
                            else
                            {
                                // For pairs the target (15.88, 9.52) against an entry (12.7, 6.35)
                                // gives 3.18 + 3.17 = 6.35.
                                double diff = System.Math.Abs(size1 - info.GasSize) + System.Math.Abs(size2 - info.LiquidSize);
                                if (index2 == -1 || diff < nearValue)
                                {
                                    index2 = i;
                                    nearValue = diff;
                                }
                            }
                        }
                    }
                }

                // リストに存在しない場合は追加する
                RefrigerantSizeSettingItem item2 = new RefrigerantSizeSettingItem();
                // The plan-mode placeholder is appended after matching, so the indices already
                // found stay valid. With isUnfixedSize the placeholder is selected and the method
                // returns before any entry can be inserted.
                if (Application.PlanMode == true)
                {
                    item2.Name = "サイズ未定";
                    item2.SizeInfo = null;
                    this.sizeRefrigerantPipeComboBox.Items.Add(item2);

                    if (isUnfixedSize == true)
                    {
                        int last1 = this.sizeRefrigerantPipeComboBox.Items.Count - 1;
                        this.sizeRefrigerantPipeComboBox.SelectedIndex = last1;
                        return;
                    }
                }

                // index2 is read only when notAdd is set, because in the other branch inserting at
                // index 0 would have moved every index by one.
                if (equalValue == false)
                {
                    if(notAdd == false)
                    {
                        if (is3refrigerant == false)
                        {
                            info = new RefrigerantSizeInfo(size1, size2);
                        }
                        else
                        {
                            info = new RefrigerantSizeInfo(size1, size2, size3);
                        }
                        RefrigerantSizeSettingItem item1 = new RefrigerantSizeSettingItem();
                        string sp = "    ";
                        item1.Name = sp + this.refrigerantSizeSetting.GetSizeText(info, is3refrigerant);
                        item1.SizeInfo = info;
                        this.sizeRefrigerantPipeComboBox.Items.Insert(0, item1);
                        this.sizeRefrigerantPipeComboBox.SelectedIndex = 0;
                    }
                    else if(index2 != -1)
                    {
                        this.sizeRefrigerantPipeComboBox.SelectedIndex = index2;
                    }
                }
            }
        }
        public void SetPlanRefrigerantToSize()
        {
            // Brings the size fields in line with the selected preset: it shows or hides the third
            // field to suit a triple or pair category, lays the fields out again and writes the
            // preset sizes.
            bool is3Refrigerant = FacilitySize.IsRefrigerantPipe3Category(this.sizeType);

            if (is3Refrigerant == true)
            {
                // Visibility is set directly here instead of through SetVisibleControl, so no
                // sibling is shifted; ReplaceSizeControl then places every field at an absolute
                // position.
                if(IsSize3Visible() == false)
                {
                    Application.ToolTip.Set(this.comboBoxWithUnitSize1, "", " ガス", 0);
                    Application.ToolTip.Set(this.comboBoxWithUnitSize2, "", " 高低圧出ガス", 0);
                    Application.ToolTip.Set(this.comboBoxWithUnitSize3, "", " 液", 0);

                    this.comboBoxWithUnitSize3.Visible = true;
                    this.size3UpButton.Visible = true;
                    this.size3DownButton.Visible = true;
                    this.comboBoxWithUnitSize3.Enabled = true;
                    this.size3UpButton.Enabled = true;
                    this.size3DownButton.Enabled = true;
                }
            }
            else
            {
                if (IsSize3Visible() == true)
                {
                    Application.ToolTip.Set(this.comboBoxWithUnitSize1, "", " ガス", 0);
                    Application.ToolTip.Set(this.comboBoxWithUnitSize2, "", " 液", 0);

                    this.comboBoxWithUnitSize3.Visible = false;
                    this.size3UpButton.Visible = false;
                    this.size3DownButton.Visible = false;
                    this.comboBoxWithUnitSize3.Enabled = false;
                    this.size3UpButton.Enabled = false;
                    this.size3DownButton.Enabled = false;
                }
            }

            this.ReplaceSizeControl();

            // A null info comes only from the placeholder entry, or from an item holding no info,
            // and leads to the placeholder text branch below; with nothing selected an empty info
            // is returned and its sizes are written.
            RefrigerantSizeInfo info = GetChangeToRefrigerantSizeInfo();
            if (info != null)
            {
                // The sizes are written under sizeChange, so mirroring a preset does not raise
                // Size_Changed.
                this.sizeChange = true;

                if (is3Refrigerant == true)
                {
                    this.Size2 = info.OutGasSize;
                    this.Size3 = info.LiquidSize;
                    this.Size1 = info.InGasSize;
                }
                else
                {
                    this.Size2 = info.LiquidSize;
                    this.Size1 = info.GasSize;
                }

                this.sizeChange = false;
            }
            else
            {
                // Each field shows the placeholder as plain text instead of a value, and the value
                // handler later treats this text as an undecided size.
                this.sizeChange = true;

                string sp = "サイズ未定";
                this.comboBoxWithUnitSize3.Text = sp;
                this.comboBoxWithUnitSize2.Text = sp;
                this.comboBoxWithUnitSize1.Text = sp;

                this.sizeChange = false;
            }
        }

        /// <summary>
        /// 選択した共同母線ダクトのサイズを返す
        /// </summary>
        /// <returns>選択している共同母線ダクトのサイズ情報</returns>
        public BusductSizeInfo GetChangeToBusductSizeInfo()
        {
            // With no selection, this returns a new empty BusductSizeInfo rather than null, so
            // callers can read its properties without a null check.
            BusductSizeInfo ret = new BusductSizeInfo();

            if (this.sizeBusductCombobox.SelectedIndex != -1)
            {
                BusductSizeSettingItem item = (BusductSizeSettingItem)this.sizeBusductCombobox.Items[this.sizeBusductCombobox.SelectedIndex];

                ret = item.sizeInfo;
            }

            return ret;
        }

        public virtual void AcquireParameters()
        {
        }
		
        public virtual void UpdateParameters()
        {
        }

        /// <summary>
		/// EnterキーでFocusを移動させる時に使用されるグループを追加する
		/// </summary>
		/// <param name="list">Enterキーでフォーカスを移動させるコントロールのグループリスト</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// The Enter key moves focus through these five controls in this order, all in group 0.
			list.Add(this.comboBoxWithUnitSize1, 0);
            list.Add(this.comboBoxWithUnitSize2, 0);
            list.Add(this.comboBoxWithUnitSize3, 0);
            list.Add(this.heightBaseComboBox, 0);
            list.Add(this.widthBaseComboBox, 0);
		}
        /// <summary>
        /// These accessors report the controls' current Enabled or Visible state. SetVisibleControl
        /// keeps Enabled equal to Visible, but SetPlanRefrigerantToSize and the context panel set
        /// them separately.
        /// </summary>
        public bool IsSize2Enabled()
        {
            return this.comboBoxWithUnitSize2.Enabled;
        }
        public bool IsSize3Enabled()
        {
            return this.comboBoxWithUnitSize3.Enabled;
        }
        public bool IsSize1Visible()
        {
            return this.comboBoxWithUnitSize1.Visible;
        }
        public bool IsSize2Visible()
        {
            return this.comboBoxWithUnitSize2.Visible;
        }
        public bool IsSize3Visible()
        {
            return this.comboBoxWithUnitSize3.Visible;
        }


        public bool IsExchangeButtonVisible()
        {
            return this.swapButton.Visible;
        }
        public bool IsFlatButtonCalcVisible()
        {
            return this.calcButton.Visible;
        }
        public bool IsFlatButtonCalcEnabled()
        {
            return this.calcButton.Enabled;
        }
        public bool IsDuctulatorButtonVisible()
        {
            return this.ductulatorButton.Visible;
        }

        /// <summary>
        /// Walks the parent's Controls in collection order. Once the target's visibility actually
        /// changes, every later sibling is moved by the target's width, while earlier siblings stay
        /// put. For example, hiding an 80-pixel second box moves its buttons and everything after
        /// them left by 80. If the visibility already matches, nothing moves. The control must have
        /// a parent.
        /// </summary>
        public void SetVisibleControl(Control control, bool visible)
        {
            //コントロールの横幅分だけ、横に移動する
            int moveWidth = 0;
            foreach (Control control2 in control.Parent.Controls)
            {
                if (control2 == control && control.Visible != visible)
                {
                    control.Visible = visible;
                    control.Enabled = visible;
                    if (visible == true)
                    {
                        moveWidth += control.Width;
                    }
                    else
                    {
                        moveWidth -= control.Width;
                    }
                }
                else if (moveWidth != 0)
                {
                    control2.Left += moveWidth;
                }
            }
        }

        public void SetVisiblePanel(Control panel)
        {
            // normalPanel is also shown for the refrigerant panel, because the size fields stay in
            // normalPanel beside the preset list. Passing any other control hides all four panels.
            this.normalPanel.Visible = panel == normalPanel || panel == refrigerantPanel;
            this.normalPanel.Enabled = panel == normalPanel || panel == refrigerantPanel;
            this.busductPanel.Visible = panel == busductPanel;
            this.busductPanel.Enabled = panel == busductPanel;
            this.refrigerantPanel.Visible = panel == refrigerantPanel;
            this.refrigerantPanel.Enabled = panel == refrigerantPanel;
            this.blankPanel.Visible = panel == blankPanel;
            this.blankPanel.Enabled = panel == blankPanel;
        }

        public event EventHandler RouteDivide;

        protected void raise_RouteDivide(object sender, EventArgs e)
        {
            EventHandler handler = this.RouteDivide;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Entry point for size-up from outside the control. An enabled busduct or refrigerant
        /// panel takes priority and buttonNo is ignored; otherwise 3 and 2 pick those fields and
        /// any other number picks the first.
        /// </summary>
        public void UpButtonClick(int buttonNo)
        {
            if(this.busductPanel.Enabled == true)
            {
                BusductUpButton_ButtonClick(this.busductUpButton, EventArgs.Empty);
            }
            else if (this.refrigerantPanel.Enabled  == true)
            {
                RefrigerantUpButton_ButtonClick(this.refrigerantUpButton, EventArgs.Empty);
            }
            else if (buttonNo == 3)
            {
                SizeUpButton_ButtonClick(size3UpButton, EventArgs.Empty);
            }
            else if (buttonNo == 2)
            {
                SizeUpButton_ButtonClick(size2UpButton, EventArgs.Empty);
            }
            else
            {
                SizeUpButton_ButtonClick(size1UpButton, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Size-down counterpart with the same priority order and the same fallback to the first
        /// field.
        /// </summary>
        public void DownButtonClick(int buttonNo)
        {
            if(this.busductPanel.Enabled == true)
            {
                BusductDownButton_ButtonClick(this.busductDownButton, EventArgs.Empty);
            }
            else if (this.refrigerantPanel.Enabled  == true)
            {
                RefrigerantDownButton_ButtonClick(this.refrigerantDownButton, EventArgs.Empty);
            }
            else if (buttonNo == 3)
            {
                SizeDownButton_ButtonClick(size3DownButton, EventArgs.Empty);
            }
            else if (buttonNo == 2)
            {
                SizeDownButton_ButtonClick(size2DownButton, EventArgs.Empty);
            }
            else
            {
                SizeDownButton_ButtonClick(size1DownButton, EventArgs.Empty);
            }
        }
        #endregion

        #region 非公開メソッド
		bool IsSelectRefrigerantSize_NotExistList()
        {
            // True when the combo text starts with a space, which is the prefix given to entries
            // inserted for sizes that are not in the setting.
            if (string.IsNullOrEmpty(this.sizeRefrigerantPipeComboBox.Text) == false)
            {
                string sp = " ";
                if (this.sizeRefrigerantPipeComboBox.Text.StartsWith(sp) == true)
                {
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// keyDataのコマンドを処理するかどうかを判断する。
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
            // Enter while focus is inside this control also sends the Enter command to the main
            // form; the key is still passed on to the base class afterwards.
            if(keyData == (Keys.Enter) && this.ContainsFocus == true)
            {
                string value = "Cmd.Operation.Enter";
                Application.MainForm.OnCommand(value);
            }

			return base.ProcessCmdKey(ref msg, keyData);
		}

        /// <summary>
        /// Combo item for a refrigerant preset. ToString returns Name so the list shows it, and a
        /// null SizeInfo marks the "サイズ未定" entry.
        /// </summary>
        private class RefrigerantSizeSettingItem
        {
            public string Name;
            public RefrigerantSizeInfo SizeInfo;

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Combo item for a busduct size; the list displays the info's Name.
        /// </summary>
        private class BusductSizeSettingItem
        {
            public BusductSizeInfo sizeInfo;

            public override string ToString()
            {
                return sizeInfo.Name;
            }
        }
        /// <summary>
        /// サイズ1からサイズ3までの横位置及び横幅を設定する
        /// </summary>
        private void SetNormalPanel()
        {
            // Restores the captured widths and chains each control's Left to the previous
            // control's Right. It then pulls each down button 1 and each up button 2 device pixels
            // left. With a 100-pixel box and 20-pixel buttons, the down button covers 99–119 and
            // the up button 118–138, while the next box starts at 140.
            this.comboBoxWithUnitSize1.Width = sizeWidth;
            this.comboBoxWithUnitSize2.Width = sizeWidth2;
            this.comboBoxWithUnitSize3.Width = sizeWidth2;
            this.comboBoxWithUnitSize1.TitleWidth = sizeTitleWidth;
            this.comboBoxWithUnitSize2.TitleWidth = sizeTitleWidth2;
            this.comboBoxWithUnitSize3.TitleWidth = sizeTitleWidth2;
            this.comboBoxWithUnitSize1.Left = 0;
            this.size1DownButton.Left = this.comboBoxWithUnitSize1.Right;
            this.size1UpButton.Left = this.size1DownButton.Right;
            this.comboBoxWithUnitSize2.Left = this.size1UpButton.Right;
            this.size2DownButton.Left = this.comboBoxWithUnitSize2.Right;
            this.size2UpButton.Left = this.size2DownButton.Right;
            this.comboBoxWithUnitSize3.Left = this.size2UpButton.Right;
            this.size3DownButton.Left = this.comboBoxWithUnitSize3.Right;
            this.size3UpButton.Left = this.size3DownButton.Right;

            //　間を少し近づける
            int size1DownButtonLeft = this.size1DownButton.Left - Application.DpiHelper.ToDevice(1);
            this.size1DownButton.Left = size1DownButtonLeft;
            int size1UpButtonLeft = this.size1UpButton.Left - Application.DpiHelper.ToDevice(2);
            this.size1UpButton.Left = size1UpButtonLeft;
            int size2DownButtonLeft = this.size2DownButton.Left - Application.DpiHelper.ToDevice(1);
            this.size2DownButton.Left = size2DownButtonLeft;
            int size2UpButtonLeft = this.size2UpButton.Left - Application.DpiHelper.ToDevice(2);
            this.size2UpButton.Left = size2UpButtonLeft;
            int size3DownButtonLeft = this.size3DownButton.Left - Application.DpiHelper.ToDevice(1);
            this.size3DownButton.Left = size3DownButtonLeft;
            int size3UpButtonLeft = this.size3UpButton.Left - Application.DpiHelper.ToDevice(2);
            this.size3UpButton.Left = size3UpButtonLeft;

            // Moves normalPanel into the slot of the refrigerant panel, which the constructor
            // aligned with the other panels, so the next SetVisiblePanel shows it in the shared
            // row.
            System.Drawing.Point point = this.refrigerantPanel.Location;
            this.normalPanel.Location = point;
        }

        void SetRefrigerantPanel()
        {
            // Drops the title area of each field: a 120-pixel box with a 40-pixel title becomes 80
            // pixels wide with no title. The preset list beside the fields takes the title's
            // place.
            this.comboBoxWithUnitSize1.Width = this.sizeWidth - this.sizeTitleWidth;
            this.comboBoxWithUnitSize2.Width = this.sizeWidth2 - this.sizeTitleWidth2;
            this.comboBoxWithUnitSize3.Width = this.sizeWidth2 - this.sizeTitleWidth2;
            this.comboBoxWithUnitSize1.TitleWidth = 0;
            this.comboBoxWithUnitSize2.TitleWidth = 0;
            this.comboBoxWithUnitSize3.TitleWidth = 0;

            this.ReplaceSizeControl();

            // normalPanel goes immediately to the right of the refrigerant panel, so the preset
            // list and the fields read as one row.
            this.normalPanel.Left = this.refrigerantPanel.Right;
        }

        void ReplaceSizeControl()
        {
            Tools.RefrigerantSizeSetting setting = this.refrigerantSizeSetting;
            // When the setting puts gas size second, the liquid field comes first: in triple mode
            // the order is third, first, second, and in pair mode it is second, first. Otherwise
            // the order is first, second, third. Groups are 6 device pixels apart.
            if (setting != null && setting.IsGasSizeFirst() == false)
            {
                if (IsSize3Visible() == true)
                {
                    this.comboBoxWithUnitSize3.Left = 0;
                    this.size3DownButton.Left = this.comboBoxWithUnitSize3.Right;
                    this.size3UpButton.Left = this.size3DownButton.Right;

                    // Example for the triple order: a third box covering 0–80 with 20-pixel
                    // buttons ends at 120, so the first box starts at 126 when ToDevice returns
                    // its argument.
                    int size3UpButtonLeft = this.size3UpButton.Right;
                    int comboBoxWithUnitSize1Left = Application.DpiHelper.ToDevice(6) + size3UpButtonLeft;
                    this.comboBoxWithUnitSize1.Left = comboBoxWithUnitSize1Left;
                    this.size1DownButton.Left = this.comboBoxWithUnitSize1.Right;
                    this.size1UpButton.Left = this.size1DownButton.Right;

                    int size1UpButtonLeft = this.size1UpButton.Right;
                    int comboBoxWithUnitSize2Left = Application.DpiHelper.ToDevice(6) + size1UpButtonLeft;
                    this.comboBoxWithUnitSize2.Left = comboBoxWithUnitSize2Left;
                    this.size2DownButton.Left = this.comboBoxWithUnitSize2.Right;
                    this.size2UpButton.Left = this.size2DownButton.Right;
                }
                else
                {
                    this.comboBoxWithUnitSize2.Left = 0;
                    this.size2DownButton.Left = this.comboBoxWithUnitSize2.Right;
                    this.size2UpButton.Left = this.size2DownButton.Right;

                    int size2UpButtonLeft = this.size2UpButton.Right;
                    int comboBoxWithUnitSize1Left = Application.DpiHelper.ToDevice(6) + size2UpButtonLeft;
                    this.comboBoxWithUnitSize1.Left = comboBoxWithUnitSize1Left;
                    this.size1DownButton.Left = this.comboBoxWithUnitSize1.Right;
                    this.size1UpButton.Left = this.size1DownButton.Right;
                }
            }
            else
            {
                this.comboBoxWithUnitSize1.Left = 0;
                this.size1DownButton.Left = this.comboBoxWithUnitSize1.Right;
                this.size1UpButton.Left = this.size1DownButton.Right;

                int size1UpButtonLeft = this.size1UpButton.Right;
                int comboBoxWithUnitSize2Left = Application.DpiHelper.ToDevice(6) + size1UpButtonLeft;
                this.comboBoxWithUnitSize2.Left = comboBoxWithUnitSize2Left;
                this.size2DownButton.Left = this.comboBoxWithUnitSize2.Right;
                this.size2UpButton.Left = this.size2DownButton.Right;

                int size2UpButtonLeft = this.size2UpButton.Right;
                int comboBoxWithUnitSize3Left = Application.DpiHelper.ToDevice(6) + size2UpButtonLeft;
                this.comboBoxWithUnitSize3.Left = comboBoxWithUnitSize3Left;
                this.size3DownButton.Left = this.comboBoxWithUnitSize3.Right;
                this.size3UpButton.Left = this.size3DownButton.Right;
            }

            // 間を少し近づける
            int size1DownButtonLeft = this.size1DownButton.Left - Application.DpiHelper.ToDevice(1);
            this.size1DownButton.Left = size1DownButtonLeft;
            int size1UpButtonLeft2 = this.size1UpButton.Left - Application.DpiHelper.ToDevice(2);
            this.size1UpButton.Left = size1UpButtonLeft2;
            int size2DownButtonLeft = this.size2DownButton.Left - Application.DpiHelper.ToDevice(1);
            this.size2DownButton.Left = size2DownButtonLeft;
            int size2UpButtonLeft2 = this.size2UpButton.Left - Application.DpiHelper.ToDevice(2);
            this.size2UpButton.Left = size2UpButtonLeft2;
            int size3DownButtonLeft = this.size3DownButton.Left - Application.DpiHelper.ToDevice(1);
            this.size3DownButton.Left = size3DownButtonLeft;
            int size3UpButtonLeft2 = this.size3UpButton.Left - Application.DpiHelper.ToDevice(2);
            this.size3UpButton.Left = size3UpButtonLeft2;
        }

        void SizeValueBox_ValueChanged(object sender, EventArgs e)
        {
            // In a context panel, the edit is pushed into originalPanel and then every visible
            // value is read back from it. The write there can trigger that panel's own size logic,
            // such as KeepSize or refrigerant matching.
            if (this.contextPanel == true)
            {
                if (this.originalPanel != null)
                {
                    if (sender == this.comboBoxWithUnitSize1)
                    {
                        this.originalPanel.comboBoxWithUnitSize1.Value = this.comboBoxWithUnitSize1.Value;
                    }
                    else if (sender == this.comboBoxWithUnitSize2)
                    {
                        this.originalPanel.comboBoxWithUnitSize2.Value = this.comboBoxWithUnitSize2.Value;
                    }
                    else if (sender == this.comboBoxWithUnitSize3)
                    {
                        this.originalPanel.comboBoxWithUnitSize3.Value = this.comboBoxWithUnitSize3.Value;
                    }

                    // originalPanel is set to null while copying back, so the ValueChanged events
                    // caused by these writes take this branch, find no panel and stop instead of
                    // forwarding again.
                    SizeChangePanel panel = this.originalPanel;
                    this.originalPanel = null;

                    if (this.comboBoxWithUnitSize1.Visible == true)
                    {
                        this.comboBoxWithUnitSize1.Value = panel.comboBoxWithUnitSize1.Value;
                    }
                    if (this.comboBoxWithUnitSize2.Visible == true)
                    {
                        this.comboBoxWithUnitSize2.Value = panel.comboBoxWithUnitSize2.Value;
                    }
                    if (this.comboBoxWithUnitSize3.Visible == true)
                    {
                        this.comboBoxWithUnitSize3.Value = panel.comboBoxWithUnitSize3.Value;
                    }

                    // The preset list is copied again, because the write to originalPanel may have
                    // rebuilt its refrigerant list and selection.
                    if(this.sizeRefrigerantPipeComboBox.Visible == true)
                    {
                        this.sizeRefrigerantPipeComboBox.Items.Clear();
                        this.sizeRefrigerantPipeComboBox.Items.AddRange(panel.sizeRefrigerantPipeComboBox.Items);
                        this.sizeRefrigerantPipeComboBox.SelectedIndex = panel.sizeRefrigerantPipeComboBox.SelectedIndex;
                        this.sizeRefrigerantPipeComboBox.DropDownWidth = panel.sizeRefrigerantPipeComboBox.DropDownWidth;
                    }

                    this.originalPanel = panel;
                }
            }
            else if (this.sizeChange == false)
            {
                //作図以外の時にサイズの変更で、
                if (this.FacilityModePanel != null && this.FacilityModePanel.EnabledKeepSize == true && this.FacilityModePanel.KeepSize == true)
                {
                    //　保持する丸ダクトサイズがある時に、前値を再現する。  (矩形ダクトの寸法で丸ダクトとして寸法が元にもどる）
                    if (this.keepCircleDuctSize != 0)
                    {
                        if (sender == this.comboBoxWithUnitSize1)
                        {
                            double size2 = 0;
                            CalculationTables.GetRectDuctSizeWithWidth(this.keepCircleDuctSize, this.comboBoxWithUnitSize1.ValueDouble, true, ref size2);
                            //[AC-2190]
                            // 変更イベントを処理させないようにする為、sizeChangeフラグを立てる
                            this.sizeChange = true;
                            this.comboBoxWithUnitSize2.ValueDouble = size2;
                            this.sizeChange = false;
                        }
                        else if (sender == this.comboBoxWithUnitSize2)
                        {
                            double size1 = 0;
                            CalculationTables.GetRectDuctSizeWithWidth(this.keepCircleDuctSize, this.comboBoxWithUnitSize2.ValueDouble, true, ref size1);
                            //[AC-2190]
                            // 変更イベントを処理させないようにする為、sizeChangeフラグを立てる
                            this.sizeChange = true;
                            this.comboBoxWithUnitSize1.ValueDouble = size1;
                            this.sizeChange = false;
                        }
                    }
                }

                // In refrigerant mode, choosing the placeholder in a field sets equal and leaves
                // the siblings alone. A real value refills sibling fields that show the
                // placeholder with the sizes loaded earlier: with 15.88/9.52 loaded and both
                // fields undecided, picking 12.7 in the first gives the second 9.52.
                if (this.refrigerantPanel.Visible == true)
                {
                    bool equal = false;

                    if (sender == this.comboBoxWithUnitSize1 )
                    {
                        string str = "サイズ未定";
                        if (this.comboBoxWithUnitSize1.Text == str)
                        {
                            //値が「サイズ未定」は、設定しない。
                            equal = true;
                        }
                        else
                        {
                            this.sizeChange = true;

                            string str2 = "サイズ未定";
                            if (this.comboBoxWithUnitSize2.Text == str2)
                            {
                                this.comboBoxWithUnitSize2.ValueDouble = this.refrigerantSize2;
                            }
                            string str3 = "サイズ未定";
                            if (this.comboBoxWithUnitSize3.Text == str3)
                            {
                                this.comboBoxWithUnitSize3.ValueDouble = this.refrigerantSize3;
                            }

                            this.sizeChange = false;
                        }
                    }
                    if (sender == this.comboBoxWithUnitSize2)
                    {
                        string str = "サイズ未定";
                        if (this.comboBoxWithUnitSize2.Text == str)
                        {
                            equal = true;
                        }
                        else
                        {
                            this.sizeChange = true;

                            string str2 = "サイズ未定";
                            if (this.comboBoxWithUnitSize1.Text == str2)
                            {
                                this.comboBoxWithUnitSize1.ValueDouble = this.refrigerantSize1;
                            }
                            string str3 = "サイズ未定";
                            if (this.comboBoxWithUnitSize3.Text == str3)
                            {
                                this.comboBoxWithUnitSize3.ValueDouble = this.refrigerantSize3;
                            }

                            this.sizeChange = false;
                        }
                    }
                    if (sender == this.comboBoxWithUnitSize3)
                    {
                        string str = "サイズ未定";
                        if (this.comboBoxWithUnitSize3.Text == str)
                        {
                            equal = true;
                        }
                        else
                        {
                            this.sizeChange = true;

                            string str2 = "サイズ未定";
                            if (this.comboBoxWithUnitSize1.Text == str2)
                            {
                                this.comboBoxWithUnitSize1.ValueDouble = this.refrigerantSize1;
                            }
                            string str3 = "サイズ未定";
                            if (this.comboBoxWithUnitSize2.Text == str3)
                            {
                                this.comboBoxWithUnitSize2.ValueDouble = this.refrigerantSize2;
                            }

                            this.sizeChange = false;
                        }
                    }

                    // The preset list is matched again under sizeChange_RefrigerantSize. equal is
                    // passed as isUnfixedSize, so choosing the placeholder selects the placeholder
                    // entry, and sizes with no matching preset are added as a new entry.
                    this.sizeChange_RefrigerantSize = true;
                    this.SetPlanSizeToRefrigerant(this.Size1, this.Size2, this.Size3, equal, false);
                    this.sizeChange_RefrigerantSize = false;

                    bool isValue = false;
                    // isValue means every required size is nonzero: the first two always, and the
                    // third only for categories that are not pair categories.
                    if (this.Size1 != 0 && this.Size2 != 0 )
                    {
                        if (FacilitySize.IsRefrigerantPipe2Category(this.sizeType) == true || this.Size3 != 0)
                        {
                            isValue = true;
                        }
                    }

                    // Size_Changed is raised only for a real value while the category is unchanged
                    // and some required size is still zero; every other case raises the
                    // refrigerant event. A pair 12.7/9.52 has isValue true and so raises the
                    // refrigerant event.
                    if(equal == false && this.baseSizeType == this.sizeType && isValue == false)
                    {
                        //　「サイズ未定」の設定時は、サイズは変更していないので Size_Changedイベントは発生しない。
                        //　有効な値が入力されている時もサイズは変更していないので Size_Changedイベントは発生しない。
                        this.raise_Size_Changed(this, e);
                    }
                    else
                    {
                        this.raise_Size_ChangedForRefrigerantPipeSize(null, null);
                    }
                   
                }
                else if (this.sizeChange_KyodoKytecBusDuct == false)
                {
                    //　共同母線ダクト以外で変更した時は
                    this.raise_Size_Changed(this, e);
                }
            }
        }

        private void SwapButton_ButtonClick(object sender, EventArgs e)
        {
            // A context panel lets originalPanel do the swap and then copies the first two visible
            // values back.
            if (this.contextPanel == true)
            {
                if (this.originalPanel != null)
                {
                    this.originalPanel.SwapButton_ButtonClick(sender, e);

                    if (this.comboBoxWithUnitSize1.Visible == true)
                    {
                        this.comboBoxWithUnitSize1.Value = this.originalPanel.comboBoxWithUnitSize1.Value;
                    }
                    if (this.comboBoxWithUnitSize2.Visible == true)
                    {
                        this.comboBoxWithUnitSize2.Value = this.originalPanel.comboBoxWithUnitSize2.Value;
                    }
                }
            }
            else
            {
                //値を取得して入れ替える
                if (this.comboBoxWithUnitSize2.Enabled == false && this.sizeBusductCombobox.Enabled == false)
                {
                    return;
                }

                this.sizeChange = true;

                double value2 = this.comboBoxWithUnitSize2.ValueDouble;
                double value1 = this.comboBoxWithUnitSize1.ValueDouble;

                this.Size2 = value1;
                this.Size1 = value2;

                this.sizeChange = false;

                this.raise_Size_Changed(this, e);
            }
        }
        
        private void ductulatorButton_ButtonClick(object sender, EventArgs e)
        {
            // Opens the measuring tool through a main-form command: the duct tool for duct
            // categories and the flow tool for all others.
            if (FacilitySize.IsDuctCategory(this.sizeType))
            {
                string value = "Main.HvacMeasureBar|Show|Ductulator";
                Application.MainForm.OnCommand(value);
            }
            else
            {
                string value = "Main.HvacMeasureBar|Show|FlowMeasure";
                Application.MainForm.OnCommand(value);
            }
        }

        /// <summary>
        /// 冷媒配管の呼称サイズが変更された時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		void SizeRefrigerantPipeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
            // A context panel pushes the index into originalPanel, copies back its category and
            // third-field state, re-lays the fields, and then mirrors its list and values with
            // originalPanel set to null so the nested events stop.
            if (this.contextPanel == true)
            {
                if (this.originalPanel != null)
                {
                    this.originalPanel.sizeRefrigerantPipeComboBox.SelectedIndex = this.sizeRefrigerantPipeComboBox.SelectedIndex;
                    this.sizeType = this.originalPanel.SizeType;
                    this.comboBoxWithUnitSize3.Visible = this.originalPanel.comboBoxWithUnitSize3.Visible;
                    this.size3DownButton.Visible = this.originalPanel.size3DownButton.Visible;
                    this.size3UpButton.Visible = this.originalPanel.size3UpButton.Visible;
                    this.comboBoxWithUnitSize3.Enabled = this.originalPanel.comboBoxWithUnitSize3.Enabled;
                    this.size3DownButton.Enabled = this.originalPanel.size3DownButton.Enabled;
                    this.size3UpButton.Enabled = this.originalPanel.size3UpButton.Enabled;
                    this.ReplaceSizeControl();

                    SizeChangePanel panel = this.originalPanel;
                    this.originalPanel = null;

                    this.sizeRefrigerantPipeComboBox.Items.Clear();
                    this.sizeRefrigerantPipeComboBox.Items.AddRange(panel.sizeRefrigerantPipeComboBox.Items);
                    this.sizeRefrigerantPipeComboBox.SelectedIndex = panel.sizeRefrigerantPipeComboBox.SelectedIndex;
                    this.sizeRefrigerantPipeComboBox.DropDownWidth = panel.sizeRefrigerantPipeComboBox.DropDownWidth;

                    if (this.comboBoxWithUnitSize1.Visible == true)
                    {
                        this.comboBoxWithUnitSize1.Value = panel.comboBoxWithUnitSize1.Value;
                    }
                    if (this.comboBoxWithUnitSize2.Visible == true)
                    {
                        this.comboBoxWithUnitSize2.Value = panel.comboBoxWithUnitSize2.Value;
                    }
                    if (this.comboBoxWithUnitSize3.Visible == true)
                    {
                        this.comboBoxWithUnitSize3.Value = panel.comboBoxWithUnitSize3.Value;
                    }

                    this.originalPanel = panel;
                }
            }
            else
            {
                // Only a user choice of a listed preset is handled here. Inserted entries and
                // rebuilds done under sizeChange_RefrigerantSize are skipped. Picking a pair
                // preset under a triple category, or the reverse, switches sizeType to the
                // matching category.
                if (this.IsSelectRefrigerantSize_NotExistList() == false && this.sizeChange_RefrigerantSize == false)
                {
                    RefrigerantSizeInfo info = this.GetChangeToRefrigerantSizeInfo();
                    if (info != null)
                    {
                        if (info.IsPair == true && FacilitySize.IsRefrigerantPipe2Category(this.sizeType) == false)
                        {
                            sizeType = "冷媒ペア管系";
                        }
                        else if (info.IsTriple == true && FacilitySize.IsRefrigerantPipe3Category(this.sizeType) == false)
                        {
                            this.sizeType = "冷媒トリプル管系";
                        }
                    }

                    // A leftover inserted entry at index 0 is removed once a listed preset is
                    // chosen, and the selection moves down by one so it stays on the same item: a
                    // choice at index 3 becomes index 2.
                    RefrigerantSizeSettingItem item = this.sizeRefrigerantPipeComboBox.Items[0] as RefrigerantSizeSettingItem;
                    if (item != null && string.IsNullOrEmpty(item.Name) == false && item.Name.StartsWith(" ") == true)
                    {
                        //先頭が空の項目は削除
                        this.sizeRefrigerantPipeComboBox.Items.RemoveAt(0);
                        this.sizeRefrigerantPipeComboBox.SelectedIndex -= 1;
                    }
                }

                // The fields are synced in every case; the refrigerant event is raised only when
                // the change did not come from the value handler's own rebuild.
                this.SetPlanRefrigerantToSize();

                //　サイズを切替えていない時に発生するイベント
                if(this.sizeChange_RefrigerantSize == false)
                {
                    this.raise_Size_ChangedForRefrigerantPipeSize(null, null);
                }
            }
        }

        void RouteDivideButton_ButtonClick(object sender, EventArgs e)
        {
            // A context panel forwards the click to originalPanel; a normal panel raises
            // RouteDivide.
            if (this.contextPanel == true)
            {
                if (this.originalPanel != null)
                {
                    this.originalPanel.RouteDivideButton_ButtonClick(sender, e);
                }
            }
            else
            {
                this.raise_RouteDivide(this, e);
            }
        }

        void sizeBusductCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A context panel only forwards the index to originalPanel.
            if (this.contextPanel == true)
            {
                if (this.originalPanel != null)
                {
                    this.originalPanel.sizeBusductCombobox.SelectedIndex = this.sizeBusductCombobox.SelectedIndex;
                }
            }
            else
            {
                //選択したサイズの幅が現在のサイズ1と同じ場合はそのまま、
                //異なる場合は幅と高さを入れ替えて設定する。
                BusductSizeInfo info = this.GetChangeToBusductSizeInfo();
                // Keeps the current orientation. If the selected width equals Size1, width and
                // height go in as they are; otherwise they are swapped. With Size1 100, choosing
                // 400 x 100 gives Size1 100 and Size2 400.
                if (info.Width == this.Size1)
                {
                    this.sizeChange_KyodoKytecBusDuct = true;

                    this.Size1 = info.Width;
                    this.Size2 = info.Height;

                    this.sizeChange_KyodoKytecBusDuct = false;
                }
                else
                {
                    this.sizeChange_KyodoKytecBusDuct = true;

                    this.Size1 = info.Height;
                    this.Size2 = info.Width;

                    this.sizeChange_KyodoKytecBusDuct = false;
                }

                // The writes above are made under sizeChange_KyodoKytecBusDuct, so the busduct
                // event raised here is the only one.
                this.raise_Size_ChangedForBusductSize(null, null);
            }
        }

        /// <summary>
        /// The clicked button decides which field to change. The next index is: the selected index
        /// plus one; the first entry larger than the typed value when that value is not in the
        /// list; or 0 for an empty field. Unusable sizes are then skipped upward. With items 50,
        /// 65, 80, 100 and a typed 70, the result is 80, or 100 when 80 cannot be used.
        /// </summary>
        void SizeUpButton_ButtonClick(object sender, EventArgs e)
        {
            ValueBox valueBox;
            if (sender == this.size3UpButton)
            {
                valueBox = this.comboBoxWithUnitSize3;
            }
            else if (sender == this.size2UpButton)
            {
                valueBox = this.comboBoxWithUnitSize2;
            }
            else
            {
                valueBox = this.comboBoxWithUnitSize1;
            }

            int index = valueBox.SelectedIndex;
            // At the last entry the index becomes Count, which fails the range check below, so the
            // top size stays selected.
            if (index >= 0 && index < valueBox.Items.Count)
            {
                index++;
            }
            else if (string.IsNullOrEmpty(valueBox.Value) == false)
            {
                //値は入っていて、リストに同じ値がなかった場合
                //一つ大きい寸法を探す
                double valueDouble = valueBox.ValueDouble;
                // If no entry is larger than the typed value, index stays at the unselected -1 and
                // the field is not changed.
                for (int i = 0; i < valueBox.Items.Count; i++)
                {
                    if (valueBox.get_ItemValueDouble(i) > valueDouble)
                    {
                        index = i;
                        break;
                    }
                }
            }
            else
            {
                //値は入っていない
                index = 0;
            }
            
            if (0 <= index && index < valueBox.Items.Count)
            {
                //　条件によっては未使用サイズのチェックを行う（空調ダクト、衛生配管で実施する）
                UnusedSizeTable table = new UnusedSizeTable();
                // The unused-size table is loaded from the application settings on every click, so
                // changes to those settings apply right away.
                table.Load(Application.Settings);
                string sizeType = this.sizeType;

                //未使用サイズの該当しない場合は、進める
                if (table.CanUse(sizeType, valueBox.get_ItemValueDouble(index)) == false)
                {
                    // Runs off the end when no later size is usable; the range check below then
                    // leaves the field unchanged.
                    while( true)
                    {
                        index++;
                        if( index >= valueBox.Items.Count)
                        {
                            break;
                        }
                        string ss = this.sizeType;
                        if (table.CanUse(ss, valueBox.get_ItemValueDouble(index)) == true)
                        {
                            break;
                        }
                    }
                }

                //次のサイズに変更する
                if( 0 <= index &&  index < valueBox.Items.Count)
                {
                    valueBox.SelectedIndex = index;
                }
            }

        }

        /// <summary>
        /// Mirror image of size-up. The index steps down from the selection, a typed value not in
        /// the list goes to the last entry smaller than it, and an empty field starts at the last
        /// entry. Unusable sizes are skipped downward.
        /// </summary>
        void SizeDownButton_ButtonClick(object sender, EventArgs e)
        {
            ValueBox valueBox;
            if (sender == this.size3DownButton)
            {
                valueBox = this.comboBoxWithUnitSize3;
            }
            else if (sender == this.size2DownButton)
            {
                valueBox = this.comboBoxWithUnitSize2;
            }
            else
            {
                valueBox = this.comboBoxWithUnitSize1;
            }

            int index = valueBox.SelectedIndex;
            // At index 0 the step gives -1, which the check below rejects, so the smallest size
            // stays selected.
            if (index >= 0 && index < valueBox.Items.Count)
            {
                index--;
            }
            else if (string.IsNullOrEmpty(valueBox.Value) == false)
            {
                //値は入っていて、リストに同じ値がなかった場合
                //一つ小さい寸法を探す
                double valueDouble = valueBox.ValueDouble;
                for (int i = valueBox.Items.Count - 1; i >= 0; i--)
                {
                    if (valueBox.get_ItemValueDouble(i) < valueDouble)
                    {
                        index = i;
                        break;
                    }
                }
            }
            else
            {
                //値は入っていない
                index = valueBox.Items.Count - 1;
            }

            if (0 <= index)
            {
                if (index < valueBox.Items.Count)
                {
                    //　条件によっては未使用サイズのチェックを行う（空調ダクト、衛生配管で実施する）
                    UnusedSizeTable table = new UnusedSizeTable();
                    table.Load(Application.Settings);
                    string sizeType = this.sizeType;

                    //未使用サイズの該当しない場合は、進める
                    if (table.CanUse(sizeType, valueBox.get_ItemValueDouble(index)) == false)
                    {
                        // Stops at -1 when no smaller size is usable, and the field is left
                        // unchanged.
                        while( true)
                        {
                            index--;
                            if( index < 0)
                            {
                                break;
                            }
                            string ss = this.sizeType;
                            if (table.CanUse(ss, valueBox.get_ItemValueDouble(index)) == true)
                            {
                                break;
                            }
                        }
                    }

                    //次のサイズに変更する
                    if( 0 <= index && index < valueBox.Items.Count)
                    {
                        valueBox.SelectedIndex = index;
                    }
                }

            }

        }

        private void BusductUpButton_ButtonClick(object sender, EventArgs e)
        {
            this.sizeBusductCombobox.UpSelectedIndex(false);
        }

        private void BusductDownButton_ButtonClick(object sender, EventArgs e)
        {
            this.sizeBusductCombobox.DownSelectedIndex(false);
        }

        private void RefrigerantUpButton_ButtonClick(object sender, EventArgs e)
        {
            this.sizeRefrigerantPipeComboBox.UpSelectedIndex(false);
        }

        private void RefrigerantDownButton_ButtonClick(object sender, EventArgs e)
        {
            this.sizeRefrigerantPipeComboBox.DownSelectedIndex(false);
        }

        private void refrigerantPipeSizeflatButton_ButtonClick(object sender, EventArgs e)
        {
            // A context panel closes its hosting form first and then runs the handler of
            // originalPanel, so the settings request comes from the main panel; a normal panel
            // raises RefrigerantPipeSizeflatButtonClick.
            if (this.contextPanel == true)
            {
                if (this.originalPanel != null)
                {
                    this.ParentForm.Close();
                    this.originalPanel.refrigerantPipeSizeflatButton_ButtonClick(null, e);
                }
            }
            else
            {
                this.raise_RefrigerantPipeSizeflatButtonClick(null, null);
            }
        }
        
        private void sizeRefrigerantPipeComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Drop-down rows show the full item text. The edit area shows only the text before the
            // first space when the combo text contains one, so a "name size" item shows just its
            // name.
            if (e.Index >= 0)
            {
                ValueBox valueBox = this.sizeRefrigerantPipeComboBox;
                if (e.Index < valueBox.Items.Count)
                {
                    string text = this.sizeRefrigerantPipeComboBox.Items[e.Index].ToString();
                    if ((e.State & DrawItemState.ComboBoxEdit) != 0)
                    {
                        char[] c = { ' ' };
                        string[] t = this.sizeRefrigerantPipeComboBox.Text.Split(c);
                        if (t != null && t.Length > 1)
                        {
                            text = t[0];
                        }
                    }

                    System.Drawing.Color backColor = e.BackColor;
                    System.Drawing.Rectangle rect1 = e.Bounds;
                    ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, rect1, backColor);

                    System.Drawing.Rectangle rect = e.Bounds;
                    System.Drawing.Color textColor = e.ForeColor;
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, rect, textColor);
                }
            }
        }

        private void widthBaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A context panel copies the index and enabled state into originalPanel. Otherwise,
            // outside loading, a change raises the event of the active mode: the refrigerant or
            // busduct event when all three size fields are disabled, and Size_Changed otherwise.
            if (this.contextPanel == true)
            {
                if (this.originalPanel != null)
                {
                    this.originalPanel.widthBaseComboBox.SelectedIndex = this.widthBaseComboBox.SelectedIndex;
                    this.originalPanel.widthBaseComboBox.Enabled = this.widthBaseComboBox.Enabled;
                }
            }
            else
            {
                if (this.sizeChange == false)
                {
                    // When all size fields are disabled and neither preset combo is enabled, as on
                    // the blank panel, no event is raised.
                    if (this.comboBoxWithUnitSize1.Enabled == false
                        && this.comboBoxWithUnitSize2.Enabled == false
                        && this.comboBoxWithUnitSize3.Enabled == false)
                    {
                        if (this.sizeRefrigerantPipeComboBox.Enabled == true)
                        {
                            this.raise_Size_ChangedForRefrigerantPipeSize(this, e);
                        }
                        else if (this.sizeBusductCombobox.Enabled == true)
                        {
                            this.raise_Size_ChangedForBusductSize(null, null);
                        }
                   
                    }
                    else
                    {
                        this.raise_Size_Changed(this, e);
                    }
                }
            }
        }

        private void heightBaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same routing as the width base handler, for the vertical base.
            if (this.contextPanel == true)
            {
                if (this.originalPanel != null)
                {
                    this.originalPanel.heightBaseComboBox.SelectedIndex = this.heightBaseComboBox.SelectedIndex;
                    this.originalPanel.heightBaseComboBox.Enabled = this.heightBaseComboBox.Enabled;
                }
            }
            else
            {
                if (this.sizeChange == false)
                {
                    if (this.comboBoxWithUnitSize1.Enabled == false
                        && this.comboBoxWithUnitSize2.Enabled == false
                        && this.comboBoxWithUnitSize3.Enabled == false)
                    {
                        if (this.sizeRefrigerantPipeComboBox.Enabled == true)
                        {
                            this.raise_Size_ChangedForRefrigerantPipeSize(this, e);
                        }
                        else if (this.sizeBusductCombobox.Enabled == true)
                        {
                            this.raise_Size_ChangedForBusductSize(null, null);
                        }
                    }
                    else
                    {
                        this.raise_Size_Changed(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// コンテキストパネの計算ボタンの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CalcButton_ButtonClick(object sender, EventArgs e)
        {
            // A context panel lets originalPanel run the calculation and copies back only the
            // first value, the one the dialogs set.
            if (this.contextPanel == true)
            {
                if (this.originalPanel != null)
                {
                    this.originalPanel.CalcButton_ButtonClick(sender, e);
                    this.comboBoxWithUnitSize1.Value = this.originalPanel.comboBoxWithUnitSize1.Value;
                }
            }
            else
            {
                // Racks get the rack-width dialog with the layer name and the cable materials. OK
                // writes the result into Size1 outside sizeChange, so it raises Size_Changed like
                // a user edit.
                if (FacilitySize.IsElRackCategory(this.sizeType))
                {
                    CalcCableRackWidthDialog dialog = new CalcCableRackWidthDialog(this.layerName, this.GetWireMaterials());
                    if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                    {
                        this.Size1 = dialog.RackWidth;
                    }
                }
                else if (FacilitySize.IsElPipeCategory(this.sizeType))
                {
                    PartsSubSet subset = this.subset;
                    // The pipe dialog needs a subset whose first pipe is electrical; it gets the
                    // metal flag, every size and every inner size of that pipe. Without such a
                    // pipe, the click does nothing.
                    if (subset != null && subset.Pipes.Count > 0 && subset.Pipes[0].IsElPipe() == true)
                    {
                        var dialog = new CalcElPipeSizeDialog(this.layerName, subset.Pipes[0].IsElMetalPipe(), this.GetWireMaterials(), subset.Pipes[0].GetSizeAll(), subset.Pipes[0].GetAllInnerSize());
                        if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                        {
                            this.Size1 = dialog.PipeSize;
                        }
                    }
                }
            }
        }

        public void ContextCheckedChanged(object sender, EventArgs e)
        {
            // Sets the option named by the checkbox, ExpandEntity or KeepSize, on the
            // FacilityModePanel of originalPanel. It then re-reads that panel's values, or its
            // selection, for whichever of this panel's panels is visible. Requires the
            // FacilityModePanel of originalPanel to be set.
            if (this.contextPanel == true && this.originalPanel != null)
            {
                CheckBox checkBox = sender as CheckBox;
                if (checkBox != null)
                {
                    string expandEntity = "ExpandEntity";
                    if(checkBox.Name == expandEntity)
                    {
                        this.originalPanel.FacilityModePanel.ExpandEntity = checkBox.Checked;
                    }
                    else
                    {
                        string keepSize = "KeepSize";
                        if(checkBox.Name == keepSize)
                        {
                            this.originalPanel.FacilityModePanel.KeepSize = checkBox.Checked;
                        }
                    }

                    if (this.normalPanel.Visible == true)
                    {
                        if (this.comboBoxWithUnitSize1.Visible == true)
                        {
                            this.comboBoxWithUnitSize1.Value = this.originalPanel.comboBoxWithUnitSize1.Value;
                        }
                        if (this.comboBoxWithUnitSize2.Visible == true)
                        {
                            this.comboBoxWithUnitSize2.Value = this.originalPanel.comboBoxWithUnitSize2.Value;
                        }
                        if (this.comboBoxWithUnitSize3.Visible == true)
                        {
                            this.comboBoxWithUnitSize3.Value = this.originalPanel.comboBoxWithUnitSize3.Value;
                        }
                    }
                    else if (this.refrigerantPanel.Visible == true)
                    {
                        this.sizeRefrigerantPipeComboBox.SelectedIndex = this.originalPanel.sizeRefrigerantPipeComboBox.SelectedIndex;
                    }
                    else if (this.busductPanel.Visible == true)
                    {
                        this.sizeBusductCombobox.SelectedIndex = this.originalPanel.sizeBusductCombobox.SelectedIndex;
                    }
                }
            }
        }

        /// <summary>
        /// 作図方法が変更された時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void FacilityModeChanged(object sender, EventArgs e)
        {
            // The sender carries the new enabled states, not the command: Item1 applies to the
            // height base combo and Item2 to the width base combo. Any other sender type throws
            // InvalidCastException.
            Tuple<bool, bool> tuple = (Tuple<bool, bool>)sender;
            this.EnabledHeightBaseComboBox = tuple.Item1;
            this.EnabledWidthBaseComboBox = tuple.Item2;
        }
        #endregion

        #region コンポーネント デザイナーで生成されたコード
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the handlers. All three size boxes share
        /// SizeValueBox_ValueChanged, and all down and all up buttons share one handler each, which
        /// picks the field by sender. The Controls.Add order inside normalPanel is the order
        /// SetVisibleControl walks.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SizeChangePanel));
            this.swapButton = new FlatButton();
            this.comboBoxWithUnitSize1 = new ValueBox();
            this.comboBoxWithUnitSize2 = new ValueBox();
            this.comboBoxWithUnitSize3 = new ValueBox();
            this.ductulatorButton = new FlatButton();
            this.sizeRefrigerantPipeComboBox = new ValueBox();
            this.busductPanel = new System.Windows.Forms.Panel();
            this.sizeBusductCombobox = new ValueBox();
            this.busductDownButton = new FlatButton();
            this.busductUpButton = new FlatButton();
            this.normalPanel = new System.Windows.Forms.Panel();
            this.size1DownButton = new FlatButton();
            this.size1UpButton = new FlatButton();
            this.size2DownButton = new FlatButton();
            this.size2UpButton = new FlatButton();
            this.size3DownButton = new FlatButton();
            this.size3UpButton = new FlatButton();
            this.calcButton = new FlatButton();
            this.heightBaseComboBox = new ValueBox();
            this.refrigerantUpButton = new FlatButton();
            this.refrigerantDownButton = new FlatButton();
            this.refrigerantPanel = new System.Windows.Forms.Panel();
            this.refrigerantPipeSizeflatButton = new FlatButton();
            this.blankPanel = new System.Windows.Forms.Panel();
            this.blankValueBox = new ValueBox();
            this.blankUpButton = new FlatButton();
            this.blankDownButton = new FlatButton();
            this.routeDivideButton = new FlatButton();
            this.widthBaseComboBox = new ValueBox();
            this.busductPanel.SuspendLayout();
            this.normalPanel.SuspendLayout();
            this.refrigerantPanel.SuspendLayout();
            this.blankPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // swapButton
            // 
            this.swapButton.ButtonImageKey = "WHChange";
            this.swapButton.FlatStyle = false;
            resources.ApplyResources(this.swapButton, "swapButton");
            this.swapButton.Name = "swapButton";
            this.swapButton.ShowImage = true;
            this.swapButton.ShowText = false;
            this.swapButton.ButtonClick += new EventHandler(this.SwapButton_ButtonClick);
            // 
            // comboBoxWithUnitSize1
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize1, "comboBoxWithUnitSize1");
            this.comboBoxWithUnitSize1.Name = "comboBoxWithUnitSize1";
            this.comboBoxWithUnitSize1.Style = ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithUnitSize1.ValueChanged += new EventHandler(this.SizeValueBox_ValueChanged);
            // 
            // comboBoxWithUnitSize2
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize2, "comboBoxWithUnitSize2");
            this.comboBoxWithUnitSize2.Name = "comboBoxWithUnitSize2";
            this.comboBoxWithUnitSize2.Style = ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithUnitSize2.ValueChanged += new EventHandler(this.SizeValueBox_ValueChanged);
            // 
            // comboBoxWithUnitSize3
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize3, "comboBoxWithUnitSize3");
            this.comboBoxWithUnitSize3.Name = "comboBoxWithUnitSize3";
            this.comboBoxWithUnitSize3.Style = ValueBoxStyle.DropDown;
            this.comboBoxWithUnitSize3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithUnitSize3.ValueChanged += new EventHandler(this.SizeValueBox_ValueChanged);
            // 
            // ductulatorButton
            // 
            this.ductulatorButton.ButtonImageKey = "Ductulator";
            this.ductulatorButton.FlatStyle = false;
            resources.ApplyResources(this.ductulatorButton, "ductulatorButton");
            this.ductulatorButton.Name = "ductulatorButton";
            this.ductulatorButton.ShowImage = true;
            this.ductulatorButton.ShowText = false;
            this.ductulatorButton.ButtonClick += new EventHandler(this.ductulatorButton_ButtonClick);
            // 
            // sizeRefrigerantPipeComboBox
            // 
            this.sizeRefrigerantPipeComboBox.DropDownMaximumHeight = 400;
            resources.ApplyResources(this.sizeRefrigerantPipeComboBox, "sizeRefrigerantPipeComboBox");
            this.sizeRefrigerantPipeComboBox.Name = "sizeRefrigerantPipeComboBox";
            this.sizeRefrigerantPipeComboBox.OwnerDrawItem = true;
            this.sizeRefrigerantPipeComboBox.Style = ValueBoxStyle.DropDownList;
            this.sizeRefrigerantPipeComboBox.DrawItem += new DrawItemEventHandler(this.sizeRefrigerantPipeComboBox_DrawItem);
            this.sizeRefrigerantPipeComboBox.SelectedIndexChanged += new EventHandler(this.SizeRefrigerantPipeComboBox_SelectedIndexChanged);
            // 
            // busductPanel
            // 
            this.busductPanel.Controls.Add(this.sizeBusductCombobox);
            this.busductPanel.Controls.Add(this.busductDownButton);
            this.busductPanel.Controls.Add(this.busductUpButton);
            resources.ApplyResources(this.busductPanel, "busductPanel");
            this.busductPanel.Name = "busductPanel";
            // 
            // sizeBusductCombobox
            // 
            resources.ApplyResources(this.sizeBusductCombobox, "sizeBusductCombobox");
            this.sizeBusductCombobox.Name = "sizeBusductCombobox";
            this.sizeBusductCombobox.Style = ValueBoxStyle.DropDownList;
            this.sizeBusductCombobox.SelectedIndexChanged += new EventHandler(this.sizeBusductCombobox_SelectedIndexChanged);
            // 
            // busductDownButton
            // 
            this.busductDownButton.ButtonImageKey = "SizeDn";
            this.busductDownButton.FlatStyle = false;
            resources.ApplyResources(this.busductDownButton, "busductDownButton");
            this.busductDownButton.Name = "busductDownButton";
            this.busductDownButton.ShowImage = true;
            this.busductDownButton.ShowText = false;
            this.busductDownButton.ButtonClick += new EventHandler(this.BusductDownButton_ButtonClick);
            // 
            // busductUpButton
            // 
            this.busductUpButton.ButtonImageKey = "SizeUp";
            this.busductUpButton.FlatStyle = false;
            resources.ApplyResources(this.busductUpButton, "busductUpButton");
            this.busductUpButton.Name = "busductUpButton";
            this.busductUpButton.ShowImage = true;
            this.busductUpButton.ShowText = false;
            this.busductUpButton.ButtonClick += new EventHandler(this.BusductUpButton_ButtonClick);
            // 
            // normalPanel
            // 
            this.normalPanel.Controls.Add(this.comboBoxWithUnitSize1);
            this.normalPanel.Controls.Add(this.size1DownButton);
            this.normalPanel.Controls.Add(this.size1UpButton);
            this.normalPanel.Controls.Add(this.comboBoxWithUnitSize2);
            this.normalPanel.Controls.Add(this.size2DownButton);
            this.normalPanel.Controls.Add(this.size2UpButton);
            this.normalPanel.Controls.Add(this.comboBoxWithUnitSize3);
            this.normalPanel.Controls.Add(this.size3DownButton);
            this.normalPanel.Controls.Add(this.size3UpButton);
            this.normalPanel.Controls.Add(this.swapButton);
            this.normalPanel.Controls.Add(this.ductulatorButton);
            this.normalPanel.Controls.Add(this.calcButton);
            resources.ApplyResources(this.normalPanel, "normalPanel");
            this.normalPanel.Name = "normalPanel";
            // 
            // size1DownButton
            // 
            this.size1DownButton.ButtonImageKey = "SizeDn";
            this.size1DownButton.FlatStyle = false;
            resources.ApplyResources(this.size1DownButton, "size1DownButton");
            this.size1DownButton.Name = "size1DownButton";
            this.size1DownButton.ShowImage = true;
            this.size1DownButton.ShowText = false;
            this.size1DownButton.ButtonClick += new EventHandler(this.SizeDownButton_ButtonClick);
            // 
            // size1UpButton
            // 
            this.size1UpButton.ButtonImageKey = "SizeUp";
            this.size1UpButton.FlatStyle = false;
            resources.ApplyResources(this.size1UpButton, "size1UpButton");
            this.size1UpButton.Name = "size1UpButton";
            this.size1UpButton.ShowImage = true;
            this.size1UpButton.ShowText = false;
            this.size1UpButton.ButtonClick += new EventHandler(this.SizeUpButton_ButtonClick);
            // 
            // size2DownButton
            // 
            this.size2DownButton.ButtonImageKey = "SizeDn";
            this.size2DownButton.FlatStyle = false;
            resources.ApplyResources(this.size2DownButton, "size2DownButton");
            this.size2DownButton.Name = "size2DownButton";
            this.size2DownButton.ShowImage = true;
            this.size2DownButton.ShowText = false;
            this.size2DownButton.ButtonClick += new EventHandler(this.SizeDownButton_ButtonClick);
            // 
            // size2UpButton
            // 
            this.size2UpButton.ButtonImageKey = "SizeUp";
            this.size2UpButton.FlatStyle = false;
            resources.ApplyResources(this.size2UpButton, "size2UpButton");
            this.size2UpButton.Name = "size2UpButton";
            this.size2UpButton.ShowImage = true;
            this.size2UpButton.ShowText = false;
            this.size2UpButton.ButtonClick += new EventHandler(this.SizeUpButton_ButtonClick);
            // 
            // size3DownButton
            // 
            this.size3DownButton.ButtonImageKey = "SizeDn";
            this.size3DownButton.FlatStyle = false;
            resources.ApplyResources(this.size3DownButton, "size3DownButton");
            this.size3DownButton.Name = "size3DownButton";
            this.size3DownButton.ShowImage = true;
            this.size3DownButton.ShowText = false;
            this.size3DownButton.ButtonClick += new EventHandler(this.SizeDownButton_ButtonClick);
            // 
            // size3UpButton
            // 
            this.size3UpButton.ButtonImageKey = "SizeUp";
            this.size3UpButton.FlatStyle = false;
            resources.ApplyResources(this.size3UpButton, "size3UpButton");
            this.size3UpButton.Name = "size3UpButton";
            this.size3UpButton.ShowImage = true;
            this.size3UpButton.ShowText = false;
            this.size3UpButton.ButtonClick += new EventHandler(this.SizeUpButton_ButtonClick);
            // 
            // calcButton
            // 
            resources.ApplyResources(this.calcButton, "calcButton");
            this.calcButton.FlatStyle = false;
            this.calcButton.Name = "calcButton";
            this.calcButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.calcButton.ButtonClick += new EventHandler(this.CalcButton_ButtonClick);
            // 
            // heightBaseComboBox
            // 
            resources.ApplyResources(this.heightBaseComboBox, "heightBaseComboBox");
            this.heightBaseComboBox.Name = "heightBaseComboBox";
            this.heightBaseComboBox.Style = ValueBoxStyle.DropDownList;
            this.heightBaseComboBox.SelectedIndexChanged += new EventHandler(this.heightBaseComboBox_SelectedIndexChanged);
            // 
            // refrigerantUpButton
            // 
            this.refrigerantUpButton.ButtonImageKey = "SizeUp";
            this.refrigerantUpButton.FlatStyle = false;
            resources.ApplyResources(this.refrigerantUpButton, "refrigerantUpButton");
            this.refrigerantUpButton.Name = "refrigerantUpButton";
            this.refrigerantUpButton.ShowImage = true;
            this.refrigerantUpButton.ShowText = false;
            this.refrigerantUpButton.ButtonClick += new EventHandler(this.RefrigerantUpButton_ButtonClick);
            // 
            // refrigerantDownButton
            // 
            this.refrigerantDownButton.ButtonImageKey = "SizeDn";
            this.refrigerantDownButton.FlatStyle = false;
            resources.ApplyResources(this.refrigerantDownButton, "refrigerantDownButton");
            this.refrigerantDownButton.Name = "refrigerantDownButton";
            this.refrigerantDownButton.ShowImage = true;
            this.refrigerantDownButton.ShowText = false;
            this.refrigerantDownButton.ButtonClick += new EventHandler(this.RefrigerantDownButton_ButtonClick);
            // 
            // refrigerantPanel
            // 
            this.refrigerantPanel.Controls.Add(this.refrigerantPipeSizeflatButton);
            this.refrigerantPanel.Controls.Add(this.sizeRefrigerantPipeComboBox);
            this.refrigerantPanel.Controls.Add(this.refrigerantDownButton);
            this.refrigerantPanel.Controls.Add(this.refrigerantUpButton);
            resources.ApplyResources(this.refrigerantPanel, "refrigerantPanel");
            this.refrigerantPanel.Name = "refrigerantPanel";
            // 
            // refrigerantPipeSizeflatButton
            // 
            resources.ApplyResources(this.refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
            this.refrigerantPipeSizeflatButton.FlatStyle = false;
            this.refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
            this.refrigerantPipeSizeflatButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.refrigerantPipeSizeflatButton.ButtonClick += new EventHandler(this.refrigerantPipeSizeflatButton_ButtonClick);
            // 
            // blankPanel
            // 
            this.blankPanel.Controls.Add(this.blankValueBox);
            this.blankPanel.Controls.Add(this.blankUpButton);
            this.blankPanel.Controls.Add(this.blankDownButton);
            resources.ApplyResources(this.blankPanel, "blankPanel");
            this.blankPanel.Name = "blankPanel";
            // 
            // blankValueBox
            // 
            resources.ApplyResources(this.blankValueBox, "blankValueBox");
            this.blankValueBox.Name = "blankValueBox";
            this.blankValueBox.Style = ValueBoxStyle.DropDown;
            this.blankValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // blankUpButton
            // 
            this.blankUpButton.ButtonImageKey = "SizeUp";
            resources.ApplyResources(this.blankUpButton, "blankUpButton");
            this.blankUpButton.FlatStyle = false;
            this.blankUpButton.Name = "blankUpButton";
            this.blankUpButton.ShowImage = true;
            this.blankUpButton.ShowText = false;
            // 
            // blankDownButton
            // 
            this.blankDownButton.ButtonImageKey = "SizeDn";
            resources.ApplyResources(this.blankDownButton, "blankDownButton");
            this.blankDownButton.FlatStyle = false;
            this.blankDownButton.Name = "blankDownButton";
            this.blankDownButton.ShowImage = true;
            this.blankDownButton.ShowText = false;
            // 
            // routeDivideButton
            // 
            resources.ApplyResources(this.routeDivideButton, "routeDivideButton");
            this.routeDivideButton.FlatStyle = false;
            this.routeDivideButton.Name = "routeDivideButton";
            this.routeDivideButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.routeDivideButton.ButtonClick += new EventHandler(this.RouteDivideButton_ButtonClick);
            // 
            // widthBaseComboBox
            // 
            resources.ApplyResources(this.widthBaseComboBox, "widthBaseComboBox");
            this.widthBaseComboBox.Name = "widthBaseComboBox";
            this.widthBaseComboBox.Style = ValueBoxStyle.DropDownList;
            this.widthBaseComboBox.SelectedIndexChanged += new EventHandler(this.widthBaseComboBox_SelectedIndexChanged);
            // 
            // SizeChangePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.widthBaseComboBox);
            this.Controls.Add(this.normalPanel);
            this.Controls.Add(this.refrigerantPanel);
            this.Controls.Add(this.busductPanel);
            this.Controls.Add(this.blankPanel);
            this.Controls.Add(this.heightBaseComboBox);
            this.Controls.Add(this.routeDivideButton);
            this.Name = "SizeChangePanel";
            this.busductPanel.ResumeLayout(false);
            this.normalPanel.ResumeLayout(false);
            this.refrigerantPanel.ResumeLayout(false);
            this.blankPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
