/*
 * Edits the box part settings (width, height, depth, elevation, insulation and material) of one or
 * more diffuser-with-box items at once. InitializePanel fills the controls from the first usable
 * item. For each later item whose value differs, it adds that setting's key to mixiedValueKeys and
 * blanks the control. GetSpotPartsParameters then builds parameters for each item: it takes the
 * panel's value for shared or edited settings, and the chamber's stored value for keys still in
 * mixiedValueKeys. Outside InitializePanel, which sets isSkipEvent while it loads, a control's
 * change handler removes its key. Width, height or depth changes raise
 * BoxSizeByDiffuserWidthChanged or BoxSizeByDiffuserHeightChanged when that dimension is the one
 * mapped to the diffuser's width or height.
 */
using Point = ValleLia.Math.Point;
namespace ValleLia.Commands.Parts
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using ValleLia.Entities.Facility;
    using ValleLia.Entities.General;
    using ValleLia.Math;
    using ValleLia.Tools;
    using ValleLia.Databases;
    using ValleLia.Forms;
    using Point = ValleLia.Math.Point;

    /// <summary>
    /// 箱パーツ編集パネル
    /// </summary>
    public class DiffuserWithBoxEditBoxPanel : UserControl, IMoveFocusByEnterKey, IDiffuserWithBoxEditPanel, IDiffuserWithBoxEditPanelPartsItem
    {
        /// <summary>
        /// Released in Dispose, and only when it is not null.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// イベント処理を抑止するか否か
        /// </summary>
        private bool isSkipEvent;

        /// <summary>
        /// 直前に入力していたキー
        /// </summary>
        private string previousKeyEachItem;

        /// <summary>
        /// Taken from the database in InitializePanel and read by GetPartsItem, so GetPartsItem
        /// needs InitializePanel to have run first; until then this field is null.
        /// </summary>
        private PartsSheets cachePartsSheets;

        /// <summary>
        /// 複数選択時にすべての部材に異なる値が設定されているか否か
        /// </summary>
        private StringCollection mixiedValueKeys;

        /// <summary>
        /// ディフューザー計算に使用する箱パーツサイズのパラメータ名
        /// </summary>
        private string parameterNameOfBoxSizeByDiffuserWidth;

        /// <summary>
        /// ディフューザー計算に使用する箱パーツサイズのパラメータ名
        /// </summary>
        private string parameterNameOfBoxSizeByDiffuserHeight;

        /// <summary>
        /// 寸法の増減値
        /// </summary>
        private int widthSizePitch;

        /// <summary>
        /// 寸法の増減値
        /// </summary>
        private int heightSizePitch;

        /// <summary>
        /// 寸法の増減値
        /// </summary>
        private int depthSizePitch;

        /// <summary>
        /// Taken from the first usable item in InitializePanel; IsValid uses it to accept an
        /// elevation of zero.
        /// </summary>
        private bool isDiffuserSmoke2;

        #region BoxSizeByDiffuserWidthChanged

        /// <summary>
        /// BoxSizeByDiffuserWidthChanged
        /// </summary>
        public event EventHandler BoxSizeByDiffuserWidthChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void raise_BoxSizeByDiffuserWidthChanged(object value0, EventArgs value1) {
            EventHandler eh;
            eh = this.BoxSizeByDiffuserWidthChanged;
            if (eh != null) {
                eh(value0, value1);
            }
        }

        #endregion

        #region BoxSizeByDiffuserHeightChanged

        /// <summary>
        /// BoxSizeByDiffuserHeightChanged
        /// </summary>
        public event EventHandler BoxSizeByDiffuserHeightChanged;

        /// <summary>
        /// Same copy-then-check pattern as raise_BoxSizeByDiffuserWidthChanged.
        /// </summary>
        protected void raise_BoxSizeByDiffuserHeightChanged(object value0, EventArgs value1) {
            EventHandler eh;
            eh = this.BoxSizeByDiffuserHeightChanged;
            if (eh != null) {
                eh(value0, value1);
            }
        }

        #endregion

        /// <summary>
        /// diffuserPartsKey only selects the item lists of the size, elevation and insulation
        /// thickness boxes. All data values come later from InitializePanel.
        /// </summary>
        public DiffuserWithBoxEditBoxPanel(string diffuserPartsKey)
        {
            this.InitializeComponent();
            {
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                {
                    // Created before the value lists are loaded, since the change handlers read
                    // and update it.
                    this.mixiedValueKeys = new StringCollection();
                    {
                        string partsKey;
                        string basePartsKey;
                        string boxPartsKey;
                        // "Anemo" and "Pan" use flat keys, so "Anemo" gives "Anemo.Width",
                        // "Anemo.Length" and the bare "Insulation". Any other key K gives
                        // "K.BoxWidth", "K.NeckLength" and "K.BoxInsulation".
                        if (diffuserPartsKey == "Anemo" || diffuserPartsKey == "Pan") {
                            partsKey = diffuserPartsKey + ".";
                            basePartsKey = diffuserPartsKey + ".";
                            boxPartsKey = "";
                        } else {
                            partsKey = diffuserPartsKey + ".Box";
                            basePartsKey = diffuserPartsKey + ".Neck";
                            boxPartsKey = diffuserPartsKey + ".Box";
                        }
                        {
                            widthValueBox.SetComboBoxItem(partsKey + "Width");
                            heightValueBox.SetComboBoxItem(partsKey + "Height");
                            depthValueBox.SetComboBoxItem(partsKey + "Depth");
                            elevationValueBox.SetComboBoxItem(basePartsKey + "Length");
                            insulationThicknessValueBox.SetComboBoxItem(boxPartsKey + "Insulation");
                        }
                    }
                    {
                        string key;
                        ValueList items;
                        // IsInsulationOuter reads index 1 of this list as outer and index 0 as not
                        // outer, so the order of the BooleanType list matters.
                        key = "BooleanType";
                        {
                            ValueList newItems = ValleLia.Application.ValueLists[key];
                            items = newItems;
                        }
                        insulationTypeValueBox.Items.AddRange(items);
                    }
                    {
                        string key;
                        ValueList items;
                        // IsCardboardDuctBox reads index 1 of this list as cardboard duct box, so
                        // the order of the material list matters.
                        key = "DiffuserWithBox.Material";
                        {
                            ValueList newItems = ValleLia.Application.ValueLists[key];
                            items = newItems;
                        }
                        materialValueBox.Items.AddRange(items);
                    }
                }
                // Sets the enabled state of the insulation type and thickness boxes from the check
                // box before any data is loaded.
                this.InsulationCheckBox_CheckedChanged(this, null);
            }
        }

        /// <summary>
        /// The base Dispose sits in finally so that it still runs if releasing components throws.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try {
                if (disposing) {
                    if (components != null) {
                        components.Dispose();
                    }
                }
            } finally {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the layout, applies localized resources to each control, places every value box
        /// and the check box inside groupBox1, and wires each control's change event to the
        /// handlers below.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiffuserWithBoxEditBoxPanel));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.materialValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.insulationTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.elevationValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.widthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.insulationCheckBox = new System.Windows.Forms.CheckBox();
            this.depthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.heightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.insulationThicknessValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.materialValueBox);
            this.groupBox1.Controls.Add(this.insulationTypeValueBox);
            this.groupBox1.Controls.Add(this.elevationValueBox);
            this.groupBox1.Controls.Add(this.widthValueBox);
            this.groupBox1.Controls.Add(this.insulationCheckBox);
            this.groupBox1.Controls.Add(this.depthValueBox);
            this.groupBox1.Controls.Add(this.heightValueBox);
            this.groupBox1.Controls.Add(this.insulationThicknessValueBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // materialValueBox
            // 
            resources.ApplyResources(this.materialValueBox, "materialValueBox");
            this.materialValueBox.Name = "materialValueBox";
            this.materialValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
            this.materialValueBox.SelectedIndexChanged += new System.EventHandler(this.MaterialValueBox_SelectedIndexChanged);
            // 
            // insulationTypeValueBox
            // 
            resources.ApplyResources(this.insulationTypeValueBox, "insulationTypeValueBox");
            this.insulationTypeValueBox.Name = "insulationTypeValueBox";
            this.insulationTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
            this.insulationTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.InsulationTypeValueBox_SelectedIndexChanged);
            // 
            // elevationValueBox
            // 
            resources.ApplyResources(this.elevationValueBox, "elevationValueBox");
            this.elevationValueBox.Name = "elevationValueBox";
            this.elevationValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.InputValidate;
            this.elevationValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.elevationValueBox.ValueChanged += new System.EventHandler(this.ElevationValueBox_ValueChanged);
            // 
            // widthValueBox
            // 
            resources.ApplyResources(this.widthValueBox, "widthValueBox");
            this.widthValueBox.Name = "widthValueBox";
            this.widthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.InputValidate;
            this.widthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.widthValueBox.ValueChanged += new System.EventHandler(this.WidthValueBox_ValueChanged);
            // 
            // insulationCheckBox
            // 
            resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
            this.insulationCheckBox.Name = "insulationCheckBox";
            this.insulationCheckBox.UseVisualStyleBackColor = true;
            this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
            // 
            // depthValueBox
            // 
            resources.ApplyResources(this.depthValueBox, "depthValueBox");
            this.depthValueBox.Name = "depthValueBox";
            this.depthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.InputValidate;
            this.depthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.depthValueBox.ValueChanged += new System.EventHandler(this.DepthValueBox_ValueChanged);
            // 
            // heightValueBox
            // 
            resources.ApplyResources(this.heightValueBox, "heightValueBox");
            this.heightValueBox.Name = "heightValueBox";
            this.heightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.InputValidate;
            this.heightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.heightValueBox.ValueChanged += new System.EventHandler(this.HeightValueBox_ValueChanged);
            // 
            // insulationThicknessValueBox
            // 
            resources.ApplyResources(this.insulationThicknessValueBox, "insulationThicknessValueBox");
            this.insulationThicknessValueBox.Name = "insulationThicknessValueBox";
            this.insulationThicknessValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.InputValidate;
            this.insulationThicknessValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.insulationThicknessValueBox.ValueChanged += new System.EventHandler(this.InsulationThicknessValueBox_ValueChanged);
            // 
            // DiffuserWithBoxEditBoxPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "DiffuserWithBoxEditBoxPanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Holds every editing control of the panel.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// 材質
        /// </summary>
        private Forms.Controls.ValueBox materialValueBox;

        /// <summary>
        /// 保温材種別
        /// </summary>
        private Forms.Controls.ValueBox insulationTypeValueBox;

        /// <summary>
        /// 取付高さ
        /// </summary>
        private Forms.Controls.ValueBox elevationValueBox;

        /// <summary>
        /// 幅
        /// </summary>
        private Forms.Controls.ValueBox widthValueBox;

        /// <summary>
        /// Insulation on or off. It becomes Indeterminate when the selected items disagree, and
        /// MaterialValueBox_SelectedIndexChanged disables it for cardboard duct boxes.
        /// </summary>
        private System.Windows.Forms.CheckBox insulationCheckBox;

        /// <summary>
        /// 奥行
        /// </summary>
        private Forms.Controls.ValueBox depthValueBox;

        /// <summary>
        /// 高さ
        /// </summary>
        private Forms.Controls.ValueBox heightValueBox;

        /// <summary>
        /// 保温厚
        /// </summary>
        private Forms.Controls.ValueBox insulationThicknessValueBox;

        /// <summary>
        /// そのほかパーツ基本項目編集パネルの初期化
        /// </summary>
        public virtual bool InitializePanel(
            Database database,
            List<DiffuserWithBoxEditItem> diffuserItems,
            string previousKey,
            ref string errorMessage)
        {
            // Kept for GetPartsItem, which looks up the duct box folders in this cache.
            this.cachePartsSheets = database.CachePartsSheets;
            // A value already set by SetPreviousKeyEachItem or by an earlier call wins;
            // previousKey is used only when the field is null or empty.
            if (string.IsNullOrEmpty(this.previousKeyEachItem)) {
                this.previousKeyEachItem = previousKey;
            }
            // While set, the change handlers leave mixiedValueKeys alone, so values assigned here
            // are not taken as user edits. The box size events are still raised.
            this.isSkipEvent = true;
            {
                // Only the first item that has both a chamber and a box connection point seeds the
                // controls; each later one is only compared against it.
                bool isFirst = true;
                foreach (DiffuserWithBoxEditItem diffuserItem in diffuserItems) {
                    Diffuser diffuser = diffuserItem.Diffuser;
                    Chamber chamber = diffuserItem.Chamber;
                    // Items without a chamber are skipped and never become the first item.
                    if (chamber == null) {
                        continue;
                    }
                    // A single item whose parts language pack is not enabled aborts the whole
                    // call. The method returns false with the message in errorMessage, even when
                    // earlier items were already loaded into the controls.
                    if (!ValleLia.Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(chamber.PartsID.GetPartsLanguage())) {
                        errorMessage = "部材パックが読み込まれていないため編集できません。";
                        return false;
                    }
                    Point boxConnectedPoint = new Point();
                    // Items without a box connection point are skipped in the same way.
                    if (!diffuser.TryGetBoxConnectedPoint(ref boxConnectedPoint)) {
                        continue;
                    }
                    string parameterNameWidthSizeL = diffuser.GetBoxParameterNameWidthSizeL();
                    string parameterNameHeightSizeW = diffuser.GetBoxParameterNameHeightSizeW();
                    string parameterNameDepthSizeH = diffuser.GetBoxParameterNameDepthSizeH();
                    double boxWidth;
                    double boxHeight;
                    double boxDepth;
                    {
                        SettingsProvider sp = chamber.GetSpotPartsParameters();
                        // Each dimension defaults to 450 when the chamber lacks the parameter name
                        // the diffuser reports for it.
                        boxWidth = sp.GetDouble(parameterNameWidthSizeL, 450);
                        boxHeight = sp.GetDouble(parameterNameHeightSizeW, 450);
                        boxDepth = sp.GetDouble(parameterNameDepthSizeH, 450);
                    }
                    Point normal = diffuser.Normal;
                    Point basePoint = diffuser.BasePoint;
                    // Elevation is Point.Valvavan of two values: the offset from the diffuser base
                    // point to the box connection point, and the diffuser normal.
                    double boxElevation = Point.Valvavan(boxConnectedPoint - basePoint, normal);
                    bool isInsulationOuter;
                    bool isInsulationEnabled;
                    double insulationThickness;
                    {
                        SettingsProvider sp = chamber.GetSpotPartsParameters();
                        isInsulationOuter = sp.GetBoolean("InsulationType", false);
                        // A missing thickness falls back to the current box value. A thickness of
                        // exactly 0.0 means insulation is disabled, so 25 gives enabled with 25,
                        // and 0 gives disabled.
                        double value = sp.GetDouble("InsulationThickness", this.InsulationThickness);
                        insulationThickness = value;
                        isInsulationEnabled = value != 0.0;
                    }
                    bool isDuctCardboardBox = chamber.IsCardboardDuctBox();
                    string parameterNameOfBoxSizeByDiffuserWidth;
                    // Picks the box dimension that matches the diffuser width: DepthSize when
                    // IsXVectorModelElevation is true, otherwise WidthSize. The height mapping
                    // below follows the same rule with IsYVectorModelElevation.
                    if (diffuser.IsXVectorModelElevation()) {
                        parameterNameOfBoxSizeByDiffuserWidth = "DepthSize";
                    }
                    else {
                        parameterNameOfBoxSizeByDiffuserWidth = "WidthSize";
                    }
                    string parameterNameOfBoxSizeByDiffuserHeight;
                    if (diffuser.IsYVectorModelElevation()) {
                        parameterNameOfBoxSizeByDiffuserHeight = "DepthSize";
                    }
                    else {
                        parameterNameOfBoxSizeByDiffuserHeight = "HeightSize";
                    }
                    // The sizes are assigned before the two mapping fields, so any size handler
                    // fired here still sees the previous mapping; the explicit handler calls after
                    // the loop make up for that.
                    if (isFirst) {
                        this.BoxWidth = boxWidth;
                        this.BoxHeight = boxHeight;
                        this.BoxDepth = boxDepth;
                        this.BoxElevation = boxElevation;
                        this.IsInsulationOuter = isInsulationOuter;
                        this.InsulationThickness = insulationThickness;
                        this.IsInsulationEnabled = isInsulationEnabled;
                        this.IsCardboardDuctBox = isDuctCardboardBox;
                        this.parameterNameOfBoxSizeByDiffuserWidth = parameterNameOfBoxSizeByDiffuserWidth;
                        this.parameterNameOfBoxSizeByDiffuserHeight = parameterNameOfBoxSizeByDiffuserHeight;
                        this.isDiffuserSmoke2 = diffuser.IsSmoke2();
                        isFirst = false;
                    }
                    else {
                        // A key is added only once and is not compared again, since the blanked
                        // control may no longer hold the first item's value. For example, widths
                        // 450, 450 and 600 add WidthSize at the third item.
                        if (!this.mixiedValueKeys.Contains("WidthSize") && this.BoxWidth != boxWidth) {
                            this.mixiedValueKeys.Add("WidthSize");
                            widthValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("HeightSize") && this.BoxHeight != boxHeight) {
                            this.mixiedValueKeys.Add("HeightSize");
                            heightValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("DepthSize") && this.BoxDepth != boxDepth) {
                            this.mixiedValueKeys.Add("DepthSize");
                            depthValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("Elevation") && this.BoxElevation != boxElevation) {
                            this.mixiedValueKeys.Add("Elevation");
                            elevationValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("InsulationType") && this.IsInsulationOuter != isInsulationOuter) {
                            this.mixiedValueKeys.Add("InsulationType");
                            insulationTypeValueBox.SelectedIndex = -1;
                        }
                        if (!this.mixiedValueKeys.Contains("InsulationThickness") && this.InsulationThickness != insulationThickness) {
                            this.mixiedValueKeys.Add("InsulationThickness");
                            insulationThicknessValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("IsCardboardDuctBox") && this.IsCardboardDuctBox != isDuctCardboardBox) {
                            this.mixiedValueKeys.Add("IsCardboardDuctBox");
                            materialValueBox.SelectedIndex = -1;
                        }
                        // A differing mapping is cleared to empty and stays empty for every later
                        // item. The TryGet methods then return false, and the Set methods write
                        // nothing.
                        if (this.parameterNameOfBoxSizeByDiffuserWidth != parameterNameOfBoxSizeByDiffuserWidth) {
                            this.parameterNameOfBoxSizeByDiffuserWidth = "";
                        }
                        if (this.parameterNameOfBoxSizeByDiffuserHeight != parameterNameOfBoxSizeByDiffuserHeight) {
                            this.parameterNameOfBoxSizeByDiffuserHeight = "";
                        }
                        // Insulation on/off has no mixiedValueKeys entry. Because CheckBox.Checked
                        // reports true for Indeterminate, IsInsulationEnabled then reads as
                        // enabled.
                        if (this.IsInsulationEnabled != isInsulationEnabled) {
                            insulationCheckBox.CheckState = CheckState.Indeterminate;
                        }
                    }
                }
            }
            // These handlers are called directly once all fields are final. The material handler
            // sets the insulation controls' enabled state, and the size handlers raise the box
            // size events with the final mapping.
            this.MaterialValueBox_SelectedIndexChanged(this, null);
            this.WidthValueBox_ValueChanged(this, null);
            this.HeightValueBox_ValueChanged(this, null);
            this.DepthValueBox_ValueChanged(this, null);
            this.isSkipEvent = false;
            return true;
        }

        /// <summary>
        /// スポット部材計算用パラメータの取得
        /// </summary>
        public virtual SettingsProvider GetSpotPartsParameters(DiffuserWithBoxEditItem diffuserItem)
        {
            // Builds a new parameter set for one item. Each key takes the panel's value unless it
            // is in mixiedValueKeys, in which case the chamber's stored value is copied, so an
            // unedited mixed setting leaves every item as it was.
            SettingsProvider sp = new SettingsProvider();
            {
                Chamber chamber = diffuserItem.Chamber;
                // Without a chamber, the result has no keys at all.
                if (chamber == null) {
                    return sp;
                }
                SettingsProvider csp = chamber.GetSpotPartsParameters();
                Diffuser diffuser = diffuserItem.Diffuser;
                {
                    string key = "WidthSize";
                    if (this.mixiedValueKeys.Contains("WidthSize")) {
                        // Reads the chamber under the diffuser-specific parameter name but writes
                        // under the fixed key WidthSize; a missing value gives 0.0 here. Height
                        // and depth below follow the same pattern.
                        sp.set_Double(key, csp.GetDouble(diffuser.GetBoxParameterNameWidthSizeL(), 0.0));
                    }
                    else {
                        sp.set_Double(key, this.BoxWidth);
                    }
                }
                {
                    string key = "HeightSize";
                    if (this.mixiedValueKeys.Contains("HeightSize")) {
                        sp.set_Double(key, csp.GetDouble(diffuser.GetBoxParameterNameHeightSizeW(), 0.0));
                    }
                    else {
                        sp.set_Double(key, this.BoxHeight);
                    }
                }
                {
                    string key = "DepthSize";
                    if (this.mixiedValueKeys.Contains("DepthSize")) {
                        sp.set_Double(key, csp.GetDouble(diffuser.GetBoxParameterNameDepthSizeH(), 0.0));
                    }
                    else {
                        sp.set_Double(key, this.BoxDepth);
                    }
                }
                {
                    string key = "Elevation";
                    // When the elevation is mixed and this item has no box connection point,
                    // Elevation is left out of the result.
                    if (this.mixiedValueKeys.Contains("Elevation")) {
                        Point boxConnectedPoint = new Point();
                        if (diffuser.TryGetBoxConnectedPoint(ref boxConnectedPoint)) {
                            Point normal = diffuser.Normal;
                            Point basePoint = diffuser.BasePoint;
                            Point diff = boxConnectedPoint - basePoint;
                            sp.set_Double(key, Point.Valvavan(diff, normal));
                        }
                    }
                    else {
                        sp.set_Double(key, this.BoxElevation);
                    }
                }
                {
                    string key = "InsulationType";
                    if (this.mixiedValueKeys.Contains("InsulationType")) {
                        // If the chamber has no stored type, this falls back to false, as
                        // InitializePanel reads the same missing value.
                        sp.set_Boolean(key, csp.GetBoolean("InsulationType", false));
                    }
                    else {
                        sp.set_Boolean(key, this.IsInsulationOuter);
                    }
                }
                {
                    string key = "InsulationThickness";
                    if (this.mixiedValueKeys.Contains("InsulationThickness")) {
                        // A mixed thickness keeps the chamber's stored value, or 0 when there is
                        // none.
                        sp.set_Double(key, csp.GetDouble("InsulationThickness", 0));
                    }
                    else {
                        double insulationThickness;
                        // Writes 0 when insulation is off or the box is cardboard. For example,
                        // enabled and non-cardboard with 25 gives 25, while cardboard gives 0
                        // whatever the box shows.
                        if (this.IsInsulationEnabled && !this.IsCardboardDuctBox) {
                            insulationThickness = this.InsulationThickness;
                        }
                        else {
                            insulationThickness = 0;
                        }
                        sp.set_Double(key, insulationThickness);
                    }
                }
                {
                    string key = "T16";
                    // T16 is copied from the chamber whenever there is one; the panel has no
                    // control for it.
                    sp.set_Boolean(key, csp.GetBoolean("T16", false));
                }
            }
            return sp;
        }

        /// <summary>
        /// スポット部材処理用パーツデータの取得
        /// </summary>
        public virtual PartsItem GetPartsItem()
        {
            // Mixed materials leave the list at index -1, and then there is no parts item.
            if (this.materialValueBox.SelectedIndex == -1) {
                return null;
            }
            PartsFolder partsFolder;
            // The folder depends on the material: the cardboard duct box folder or the duct box
            // folder, each for the current spot parts tree language.
            if (this.IsCardboardDuctBox) {
                partsFolder = this.cachePartsSheets.GetPartsFolder(PartsID.GetDuctCardboardBoxFolderPartsID(ValleLia.Application.SpotPartsTreeLanguage));
            }
            else {
                partsFolder = this.cachePartsSheets.GetPartsFolder(PartsID.GetDuctBoxFolderPartsID(ValleLia.Application.SpotPartsTreeLanguage));
            }
            if (partsFolder == null) {
                return null;
            }
            PartsItem partsItem;
            // Returns the first item ID in the folder that resolves to a parts item. It returns
            // null when none does or when the folder has no IDs.
            foreach (string itemID in partsFolder.ItemIDs) {
                partsItem = partsFolder.GetPartsItem(itemID);
                if (partsItem != null) {
                    return partsItem;
                }
            }
            return null;
        }

        /// <summary>
        /// The local isValid is set when any check fails, and the method returns its negation. All
        /// failing field titles are collected, and invalidMessages is replaced only on failure;
        /// otherwise it is left as passed. Checks skip mixed keys, since their blanked controls
        /// hold no single value.
        /// </summary>
        public virtual bool IsValid(ref string[] invalidMessages)
        {
            bool isValid;
            List<string> inputIsOver = new List<string>();
            isValid = false;
            // Sizes must be at least 1, so 0.5 fails and 1 passes.
            if (!mixiedValueKeys.Contains("WidthSize") && BoxWidth < 1) {
                isValid = true;
                inputIsOver.Add(widthValueBox.Title);
            }
            if (!mixiedValueKeys.Contains("HeightSize") && BoxHeight < 1) {
                isValid = true;
                inputIsOver.Add(heightValueBox.Title);
            }
            if (!mixiedValueKeys.Contains("DepthSize") && BoxDepth < 1) {
                isValid = true;
                inputIsOver.Add(depthValueBox.Title);
            }
            // SMOKEⅡ底面用はELVに0が入っているので個別処理をおこなう
            if (this.isDiffuserSmoke2) {
                // In this branch the mixed check is not applied, and only a negative elevation
                // fails, so 0 passes.
                if (BoxElevation < 0) {
                    isValid = true;
                    inputIsOver.Add(elevationValueBox.Title);
                }
            } else {
                // Every other diffuser needs an elevation above 0.
                if (!mixiedValueKeys.Contains("Elevation") && BoxElevation <= 0) {
                    isValid = true;
                    inputIsOver.Add(elevationValueBox.Title);
                }
            }
            // Thickness must be positive only when insulation is on and the box is not cardboard.
            // The check box text names the failing field.
            if (!this.mixiedValueKeys.Contains("InsulationThickness") && this.IsInsulationEnabled && !this.IsCardboardDuctBox && this.InsulationThickness <= 0) {
                isValid = true;
                inputIsOver.Add(this.insulationCheckBox.Text);
            }
            if (isValid) {
                invalidMessages = inputIsOver.ToArray();
            }
            return !isValid;
        }

        /// <summary>
        /// フォーカス移動をエンターキーに変更
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves through the boxes in this order: width, height, depth, elevation,
            // insulation type, thickness and material.
            list.Add(this.widthValueBox, 0);
            list.Add(this.heightValueBox, 0);
            list.Add(this.depthValueBox, 0);
            list.Add(this.elevationValueBox, 0);
            list.Add(this.insulationTypeValueBox, 0);
            list.Add(this.insulationThicknessValueBox, 0);
            list.Add(this.materialValueBox, 0);
        }

        /// <summary>
        /// 直前に入力していた値が／をセット
        /// </summary>
        public void SetPreviousKeyEachItem(string previousKeyEachItem)
        {
            // When called before InitializePanel, this value takes precedence over the previousKey
            // passed there.
            this.previousKeyEachItem = previousKeyEachItem;
        }

        /// <summary>
        /// 幅を取得、セット
        /// </summary>
        public double BoxWidth
        {
            // The value box is the only storage for the width; there is no separate field.
            get { return widthValueBox.ValueDouble; }
            set {
                widthValueBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// 高さを取得、セット
        /// </summary>
        public double BoxHeight
        {
            get { return heightValueBox.ValueDouble; }
            set {
                heightValueBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// 奥行を取得、セット
        /// </summary>
        public double BoxDepth
        {
            get { return depthValueBox.ValueDouble; }
            set {
                depthValueBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// 取付高さを取得、セット
        /// </summary>
        public double BoxElevation
        {
            get { return elevationValueBox.ValueDouble; }
            set {
                elevationValueBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// 保温材の有無を取得、セット
        /// </summary>
        public bool IsInsulationEnabled
        {
            get { return this.insulationCheckBox.Checked; }
            set {
                insulationCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// 保温材有りの場合、保温材外巻きか否かを取得、セット
        /// </summary>
        public bool IsInsulationOuter
        {
            // Index 1 means outer. Any other index, including -1 after mixed values, reads as
            // false.
            get { return this.insulationTypeValueBox.SelectedIndex == 1; }
            set {
                int selectedIndex;
                if (value) {
                    selectedIndex = 1;
                }
                else {
                    selectedIndex = 0;
                }
                this.insulationTypeValueBox.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// 保温厚を取得、セット
        /// </summary>
        public double InsulationThickness
        {
            get { return this.insulationThicknessValueBox.ValueDouble; }
            set {
                this.insulationThicknessValueBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// ダクト用段ボール製であるか否かの取得
        /// </summary>
        public bool IsCardboardDuctBox
        {
            // Index 1 means cardboard. Index -1 after mixed materials reads as false, so
            // GetSpotPartsParameters then treats the box as not cardboard.
            get { return this.materialValueBox.SelectedIndex == 1; }
            set {
                int selectedIndex;
                if (value) {
                    selectedIndex = 1;
                }
                else {
                    selectedIndex = 0;
                }
                this.materialValueBox.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// ディフューザー計算に使用する箱パーツサイズの取得
        /// </summary>
        public bool TryGetBoxSizeByDiffuserWidth(ref double boxSize)
        {
            // The mapping field picks which dimension is returned. When it is empty (mixed items)
            // or null (before InitializePanel), the method returns false and boxSize is left
            // unchanged.
            if (this.parameterNameOfBoxSizeByDiffuserWidth == "WidthSize") {
                boxSize = this.BoxWidth;
                return true;
            }
            else if (this.parameterNameOfBoxSizeByDiffuserWidth == "HeightSize") {
                boxSize = this.BoxHeight;
                return true;
            }
            else if (this.parameterNameOfBoxSizeByDiffuserWidth == "DepthSize") {
                boxSize = this.BoxDepth;
                return true;
            }
            return false;
        }

        /// <summary>
        /// ディフューザー計算に使用する箱パーツサイズの取得
        /// </summary>
        public bool TryGetBoxSizeByDiffuserHeight(ref double boxSize)
        {
            if (this.parameterNameOfBoxSizeByDiffuserHeight == "WidthSize") {
                boxSize = this.BoxWidth;
                return true;
            }
            else if (this.parameterNameOfBoxSizeByDiffuserHeight == "HeightSize") {
                boxSize = this.BoxHeight;
                return true;
            }
            else if (this.parameterNameOfBoxSizeByDiffuserHeight == "DepthSize") {
                boxSize = this.BoxDepth;
                return true;
            }
            return false;
        }

        public void SetBoxSizeByDiffuserWidth(double boxSize)
        {
            // Truncates toward zero, then rounds up to the next multiple of 50. For example, 437.8
            // gives 437 and then 450, and 450.9 gives 450, which stays 450. The result goes to the
            // mapped dimension, and nothing is written when the mapping is empty.
            int boxSizeInt = (int)(boxSize);
            int boxSizeIntPitch = (boxSizeInt / 50) * 50;
            if ((boxSizeInt - boxSizeIntPitch) != 0) {
                boxSizeInt = boxSizeIntPitch + 50;
            }
            if (this.parameterNameOfBoxSizeByDiffuserWidth == "WidthSize") {
                this.BoxWidth = boxSizeInt;
            }
            else if (this.parameterNameOfBoxSizeByDiffuserWidth == "HeightSize") {
                this.BoxHeight = boxSizeInt;
            }
            else if (this.parameterNameOfBoxSizeByDiffuserWidth == "DepthSize") {
                this.BoxDepth = boxSizeInt;
            }
        }

        public void SetBoxSizeByDiffuserHeight(double boxSize)
        {
            // Same rounding as SetBoxSizeByDiffuserWidth, so 601 gives 650, applied to the
            // dimension mapped to the diffuser height.
            int boxSizeInt = (int)(boxSize);
            int boxSizeIntPitch = (boxSizeInt / 50) * 50;
            if ((boxSizeInt - boxSizeIntPitch) != 0) {
                boxSizeInt = boxSizeIntPitch + 50;
            }
            if (this.parameterNameOfBoxSizeByDiffuserHeight == "WidthSize") {
                this.BoxWidth = boxSizeInt;
            }
            else if (this.parameterNameOfBoxSizeByDiffuserHeight == "HeightSize") {
                this.BoxHeight = boxSizeInt;
            }
            else if (this.parameterNameOfBoxSizeByDiffuserHeight == "DepthSize") {
                this.BoxDepth = boxSizeInt;
            }
        }

        /// <summary>
        /// 箱奥行、幅、高さ長さ編集チェンジイベント呼
        /// </summary>
        private void WidthValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Raises the width event when the width box is mapped to the diffuser width, else the
            // height event when it is mapped to the diffuser height. Because of the else, only one
            // event fires even if both mappings name WidthSize.
            if (this.parameterNameOfBoxSizeByDiffuserWidth == "WidthSize") {
                this.raise_BoxSizeByDiffuserWidthChanged(this, null);
            }
            else if (this.parameterNameOfBoxSizeByDiffuserHeight  == "WidthSize") {
                this.raise_BoxSizeByDiffuserHeightChanged(this, null);
            }
            // Only a change outside InitializePanel clears the mixed flag; from then on the
            // panel's width applies to every item.
            if (this.isSkipEvent == false) {
                this.mixiedValueKeys.Remove("WidthSize");
            }
        }

        /// <summary>
        /// 箱奥行、幅、高さ長さ編集チェンジイベント呼
        /// </summary>
        private void HeightValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Same routing as the width handler, for the height box.
            if (this.parameterNameOfBoxSizeByDiffuserWidth == "HeightSize") {
                this.raise_BoxSizeByDiffuserWidthChanged(this, null);
            }
            else if (this.parameterNameOfBoxSizeByDiffuserHeight  == "HeightSize") {
                this.raise_BoxSizeByDiffuserHeightChanged(this, null);
            }
            if (this.isSkipEvent == false) {
                this.mixiedValueKeys.Remove("HeightSize");
            }
        }

        /// <summary>
        /// 箱奥行、幅、高さ長さ編集チェンジイベント呼
        /// </summary>
        private void DepthValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Same routing as the width handler, for the depth box.
            if (this.parameterNameOfBoxSizeByDiffuserWidth == "DepthSize") {
                this.raise_BoxSizeByDiffuserWidthChanged(this, null);
            }
            else if (this.parameterNameOfBoxSizeByDiffuserHeight  == "DepthSize") {
                this.raise_BoxSizeByDiffuserHeightChanged(this, null);
            }
            if (this.isSkipEvent == false) {
                this.mixiedValueKeys.Remove("DepthSize");
            }
        }

        /// <summary>
        /// 箱高さ編集チェンジイベント呼
        /// </summary>
        private void ElevationValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Elevation has no diffuser mapping, so only the mixed flag is cleared.
            if (this.isSkipEvent == false) {
                this.mixiedValueKeys.Remove("Elevation");
            }
        }

        /// <summary>
        /// 保温厚編集チェンジイベント呼
        /// </summary>
        private void InsulationThicknessValueBox_ValueChanged(object sender, EventArgs e)
        {
            // A thickness edit makes the panel's thickness apply to every item.
            if (this.isSkipEvent == false) {
                this.mixiedValueKeys.Remove("InsulationThickness");
            }
        }

        /// <summary>
        /// 材質編集チェンジイベント呼
        /// </summary>
        private void MaterialValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cardboard box disables the insulation check box, and the following call then also
            // disables the type and thickness boxes. Index -1 counts as not cardboard, so it
            // enables them.
            bool isInsulation = !this.IsCardboardDuctBox;
            this.insulationCheckBox.Enabled = isInsulation;
            this.InsulationCheckBox_CheckedChanged(this, null);
            if (this.isSkipEvent == false) {
                this.mixiedValueKeys.Remove("IsCardboardDuctBox");
            }
        }

        /// <summary>
        /// 保温材有無チェックボックスチェンジイベント呼出
        /// </summary>
        private void InsulationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool enabled;
            // Type and thickness stay editable when the check box is Checked or Indeterminate and
            // is itself enabled.
            if ((this.insulationCheckBox.CheckState != CheckState.Unchecked) && this.insulationCheckBox.Enabled) {
                enabled = true;
            }
            else {
                enabled = false;
            }
            this.insulationTypeValueBox.Enabled = enabled;
            this.insulationThicknessValueBox.Enabled = enabled;
        }

        /// <summary>
        /// 保温材種別編集チェンジイベント呼出
        /// </summary>
        private void InsulationTypeValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A type edit makes the panel's type apply to every item.
            if (this.isSkipEvent == false) {
                this.mixiedValueKeys.Remove("InsulationType");
            }
        }
    }
}
