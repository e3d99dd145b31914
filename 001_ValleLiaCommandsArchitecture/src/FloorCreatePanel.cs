/*
 * Holds the inputs for the floor creation command: base floor, drawing type, height, width,
 * thickness, distance from the floor top, material name, fire resistance and the position
 * alignment. AcquireParameters loads these from Application.Parameters and from two static
 * backups, and UpdateParameters writes them back, so a caller runs AcquireParameters before the
 * panel is used and UpdateParameters to keep the edits. floorHeightSetting has to be assigned
 * before AcquireParameters, because the floor list is built from it. Picking a drawing type turns
 * the size and position inputs on or off, and picking a material name sets the fire-resistance
 * box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing.Text;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture {
    /// <summary>
    /// 床作成コマンドのパネルです。
    /// </summary>
    public class FloorCreatePanel : UserControl,
                                    ICommandChildPanel, IBaseFloorOfCommandChildPanel,
                           IMoveFocusByEnterKey {
        #region Fields

        /// <summary>
        /// Keys for the values that UpdateParameters stores and AcquireParameters reads back; if a
        /// key is renamed, the stored value is no longer found and the default passed to the getter
        /// is used instead.
        /// </summary>
        private const string PARAM_HEIGHT = "CmdPanel.General.FloorCreatePanel.Height";
        private const string PARAM_WIDTH = "CmdPanel.General.FloorCreatePanel.Width";
        private const string PARAM_THICKNESS = "CmdPanel.General.FloorCreatePanel.Thickness";
        private const string PARAM_INTERVALFROMTOP = "CmdPanel.General.FloorCreatePanel.IntervalFromTop";
        private const string PARAM_FLOORMATERIALNAMECHECKED = "CmdPanel.General.FloorCreatePanel.IsUseMaterialName";
        private const string PARAM_FLOORMATERIALNAME = "CmdPanel.General.FloorCreatePanel.FloorMaterialName";
        private const string PARAM_FIREPROOF = "CmdPanel.General.FloorCreatePanel.FireProof";

        /// <summary>
        /// Base floor list, filled by SetFloorComboBox with the names from floorHeightSetting; its
        /// index is SelectedFloor.
        /// </summary>
        private FlatComboBox flatComboBoxFL;

        private ValueBox textBoxIntervalFromTop;
        private ValueBox textBoxWidth;
        private ValueBox textBoxThickness;
        private HelpIcon helpIcon2;
        /// <summary>
        /// Drawing type list with four image items, indexes 0 to 3; only index 1 enables the
        /// height, width and position inputs.
        /// </summary>
        private FlatComboBox radioTypeComboBox;
        private FlatButton buttonPosition;
        /// <summary>
        /// Items hold each material's FireProofType and DispleyTexts hold the material names,
        /// paired by the same index.
        /// </summary>
        private ValueBox valueBoxFloorMaterialName;

        /// <summary>床材料名称を使用するか</summary>
        private CheckBox floorMaterialNameCheckBox;

        /// <summary>
        /// Three entries mapped by the FireProof property: index 0 is Fireproof, 1 is Semifireproof
        /// and 2 is everything else.
        /// </summary>
        private ValueBox valueBoxFireProof;
        private ValueBox textBoxHeight;

        /// <summary>
        /// 前回の描画タイプ
        /// </summary>
        private static int radioTypeBackup = 0;

        /// <summary>次の描画文字列の位置を保持する変数</summary>
        private static Alignment positionBak = Alignment.Center;

        /// <summary>入力情報が更新されたときに発生するイベントです</summary>
        public event EventHandler RadioChanged;

        /// <summary>入力情報が更新されたときに発生するイベントです</summary>
        public event EventHandler FireProofChanged;

        /// <summary>
        /// Backing field for Position; the Position setter also changes the button image to match.
        /// </summary>
        private Alignment position;
        /// <summary>
        /// Drop-down currently open, created in ButtonPosition_Click and cleared in
        /// OnPositionDropDownClosed.
        /// </summary>
        private TextCreatePanelAlignmentDropDown positionDropDown = null;

        /// <summary>初期化中を示します</summary>
        private bool isInitialize = false;

        /// <summary>
        /// Source of the floor names and of the current floor used when a name lookup fails; while
        /// it is null the floor list stays empty.
        /// </summary>
        public FloorHeightSetting floorHeightSetting;
        public SettingsProvider documentSettings;

        #endregion

        #region プロパティ

        /// <summary>位置を取得、設定します</summary>
        public Alignment Position {
            get {
                return this.position;
            }
            set {
                this.position = value;
                // Each alignment selects its own image key; any value not listed falls into the
                // default branch and shows the LeftTop image.
                switch (value) {
                case Alignment.LeftBottom:
                    this.buttonPosition.ButtonImageKey = "SteelAlignVLeftBottom";
                    break;
                case Alignment.Bottom:
                    this.buttonPosition.ButtonImageKey = "SteelAlignVBottom";
                    break;
                case Alignment.RightBottom:
                    this.buttonPosition.ButtonImageKey = "SteelAlignVRightBottom";
                    break;
                case Alignment.Left:
                    this.buttonPosition.ButtonImageKey = "SteelAlignVLeft";
                    break;
                case Alignment.Center:
                    this.buttonPosition.ButtonImageKey = "SteelAlignVCenter";
                    break;
                case Alignment.Right:
                    this.buttonPosition.ButtonImageKey = "SteelAlignVRight";
                    break;
                case Alignment.LeftTop:
                default:
                    this.buttonPosition.ButtonImageKey = "SteelAlignVLeftTop";
                    break;
                case Alignment.Top:
                    this.buttonPosition.ButtonImageKey = "SteelAlignVTop";
                    break;
                case Alignment.RightTop:
                    this.buttonPosition.ButtonImageKey = "SteelAlignVRightTop";
                    break;
                }
            }
        }

        /// <summary>高さを取得、設定します</summary>
        public double Height {
            // Reads and writes the number in the height box, not the pixel height of the panel.
            get {
                return this.textBoxHeight.ValueDouble;
            }
            set {
                this.textBoxHeight.ValueDouble = value;
            }
        }
        /// <summary>幅を取得、設定します</summary>
        public double Width {
            // Reads and writes the number in the width box, not the pixel width of the panel.
            get {
                return this.textBoxWidth.ValueDouble;
            }
            set {
                this.textBoxWidth.ValueDouble = value;
            }
        }
        /// <summary>厚さを取得、設定します</summary>
        public double Thickness {
            get {
                return this.textBoxThickness.ValueDouble;
            }
            set {
                this.textBoxThickness.ValueDouble = value;
            }
        }
        /// <summary>床上からの距離を取得、設定します</summary>
        public double IntervalFromTop {
            get {
                return this.textBoxIntervalFromTop.ValueDouble;
            }
            set {
                this.textBoxIntervalFromTop.ValueDouble = value;
            }
        }

        /// <summary>作図タイプを取得、設定します</summary>
        public int RadioType {
            get {
                return this.radioTypeComboBox.Selected;
            }
            set {
                this.radioTypeComboBox.Selected = value;
            }
        }

        /// <summary>基準階のインデックスを取得、設定します</summary>
        public int SelectedFloor {
            get {
                return this.flatComboBoxFL.Selected;
            }
            set {
                // An index past the end of the list falls back to 0; for example, 5 with three
                // floors selects index 0, while a negative value passes this check unchanged.
                if (flatComboBoxFL.Items.Count > value) {
                    this.flatComboBoxFL.Selected = value;
                }
                else {
                    this.flatComboBoxFL.Selected = 0;
                }
            }
        }

        /// <summary>基準階名を取得、設定します</summary>
        public string SelectedFloorName {
            get {
                // Returns null when there is no selection or the list is empty, so UpdateBaseFloor
                // can hand back null.
                if (SelectedFloor >= 0 && flatComboBoxFL.Items.Count > SelectedFloor) {
                    return this.flatComboBoxFL.Items[SelectedFloor];
                }
                else {
                    return null;
                }
            }
            set {
                // Matches by text first; if the combo then reports no selection, it tries the
                // current floor name from floorHeightSetting, or the first item when there is no
                // setting.
                this.flatComboBoxFL.SelectedText = value;
                if (flatComboBoxFL.Selected < 0) {
                    if (floorHeightSetting != null) {
                        this.flatComboBoxFL.SelectedText = floorHeightSetting.CurrentFloorName;
                    }
                    else if (flatComboBoxFL.Items.Count > 0) {
                        this.flatComboBoxFL.Selected = 0;
                    }
                }
            }
        }

        /// <summary>床材料名称を使用するかを取得、設定します</summary>
        public bool IsUseMaterialName {
            get {
                return this.floorMaterialNameCheckBox.Checked;
            }
            set {
                if (value == floorMaterialNameCheckBox.Checked) {
                    return;
                }
                this.floorMaterialNameCheckBox.Checked = value;
            }
        }

        /// <summary>床材料名称を取得、設定します</summary>
        public string SelectedFloorMaterialName {
            get {
				// Returns the display name at the selected index, not the FireProofType item, or
				// an empty string when there is nothing to read.
				if (valueBoxFloorMaterialName.Items.Count == 0 ||
                    valueBoxFloorMaterialName.SelectedIndex < 0) {
					return string.Empty;
				}
                return valueBoxFloorMaterialName.DispleyTexts[valueBoxFloorMaterialName.SelectedIndex];
            }
            set {
				// With an empty list the value is dropped, so the material list has to be built
				// before this setter is used.
				if (valueBoxFloorMaterialName.Items.Count == 0) {
					return;
				}
				// Linear search over the display names; for example, with names A and B, the value
				// B selects index 1, and a name that is not found, including the empty string,
				// selects index 0.
				for (int i = 0; i < valueBoxFloorMaterialName.DispleyTexts.Length; i++) {
					if (value == valueBoxFloorMaterialName.DispleyTexts[i]) {
                        valueBoxFloorMaterialName.SelectedIndex = i;
						return;
					}
				}
				valueBoxFloorMaterialName.SelectedIndex = 0;
            }
        }

        /// <summary>耐火構造を取得、設定します</summary>
        public FireProofStructure FireProof {
            get {
                // Any index other than 0 or 1, including 2 or no selection, reads as None.
                if (this.valueBoxFireProof.SelectedIndex == 0) {
                    return FireProofStructure.Fireproof;
                }
                else if (this.valueBoxFireProof.SelectedIndex == 1) {
                    return FireProofStructure.Semifireproof;
                }
                else {
                    return FireProofStructure.None;
                }
            }
            set {
                if (value == FireProofStructure.Fireproof) {
                    this.valueBoxFireProof.SelectedIndex = 0;
                }
                else if (value == FireProofStructure.Semifireproof) {
                    this.valueBoxFireProof.SelectedIndex = 1;
                }
                else {
                    this.valueBoxFireProof.SelectedIndex = 2;
                }
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// FloorCreatePanelのコンストラクタです。
        /// </summary>
        public FloorCreatePanel() {
            // この呼び出しは 「Windows フォーム」デザイナで必要です。
            InitializeComponent();
            // Runs after InitializeComponent so the font reaches controls that already exist.
            Application.DpiHelper.SetupDefaultFont(this);
            Text = "Drawing method";

            // Sets the enabled state for the designer's initial drawing type 0; no handler can be
            // subscribed yet, so RadioChanged reaches no one.
            RadioTypeComboBox_SelectedChanged(null, null);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FloorCreatePanel));
            this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxIntervalFromTop = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWidth = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxThickness = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxHeight = new ValleLia.Forms.Controls.ValueBox();
            this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.buttonPosition = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxFloorMaterialName = new ValleLia.Forms.Controls.ValueBox();
            this.floorMaterialNameCheckBox = new System.Windows.Forms.CheckBox();
            this.valueBoxFireProof = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // flatComboBoxFL
            // 
            resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            // 
            // textBoxIntervalFromTop
            // 
            resources.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
            this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
            this.textBoxIntervalFromTop.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxWidth
            // 
            resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxThickness
            // 
            resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
            this.textBoxThickness.Name = "textBoxThickness";
            this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxHeight
            // 
            resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // helpIcon2
            // 
            resources.ApplyResources(this.helpIcon2, "helpIcon2");
            this.helpIcon2.Name = "helpIcon2";
            this.helpIcon2.PageName = "FloorCreatePanel1";
            // 
            // radioTypeComboBox
            // 
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter",
        "RectangleFourPoints",
        "PolyfaceFreePoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            // 
            // buttonPosition
            // 
            resources.ApplyResources(this.buttonPosition, "buttonPosition");
            this.buttonPosition.DropDownButton = true;
            this.buttonPosition.FlatStyle = false;
            this.buttonPosition.Name = "buttonPosition";
            this.buttonPosition.ShowImage = true;
            this.buttonPosition.ButtonClick += new System.EventHandler(this.ButtonPosition_Click);
            // 
            // valueBoxFloorMaterialName
            // 
            resources.ApplyResources(this.valueBoxFloorMaterialName, "valueBoxFloorMaterialName");
            this.valueBoxFloorMaterialName.Name = "valueBoxFloorMaterialName";
            this.valueBoxFloorMaterialName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.valueBoxFloorMaterialName.SelectedIndexChanged += new System.EventHandler(this.ValueBoxFloorMaterialName_SelectedIndexChanged);
            // 
            // floorMaterialNameCheckBox
            // 
            resources.ApplyResources(this.floorMaterialNameCheckBox, "floorMaterialNameCheckBox");
            this.floorMaterialNameCheckBox.Name = "floorMaterialNameCheckBox";
            this.floorMaterialNameCheckBox.UseVisualStyleBackColor = true;
            this.floorMaterialNameCheckBox.CheckedChanged += new System.EventHandler(this.FloorMaterialNameCheckBox_CheckedChanged);
            // 
            // valueBoxFireProof
            // 
            resources.ApplyResources(this.valueBoxFireProof, "valueBoxFireProof");
            this.valueBoxFireProof.Items.Add(resources.GetString("valueBoxFireProof.Items"));
            this.valueBoxFireProof.Items.Add(resources.GetString("valueBoxFireProof.Items1"));
            this.valueBoxFireProof.Items.Add(resources.GetString("valueBoxFireProof.Items2"));
            this.valueBoxFireProof.Name = "valueBoxFireProof";
            this.valueBoxFireProof.SelectedIndex = 1;
            this.valueBoxFireProof.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.valueBoxFireProof.SelectedIndexChanged += new System.EventHandler(this.ValueBoxFireProof_SelectedIndexChanged);
            // 
            // FloorCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.floorMaterialNameCheckBox);
            this.Controls.Add(this.valueBoxFloorMaterialName);
            this.Controls.Add(this.valueBoxFireProof);
            this.Controls.Add(this.buttonPosition);
            this.Controls.Add(this.radioTypeComboBox);
            this.Controls.Add(this.helpIcon2);
            this.Controls.Add(this.textBoxIntervalFromTop);
            this.Controls.Add(this.textBoxWidth);
            this.Controls.Add(this.textBoxThickness);
            this.Controls.Add(this.textBoxHeight);
            this.Controls.Add(this.flatComboBoxFL);
            this.Name = "FloorCreatePanel";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// 基準階リストを更新する
        /// </summary>
        public void SetFloorComboBox() {
            // Rebuilds the list from scratch; it stays empty when floorHeightSetting is null or
            // has no floors.
            flatComboBoxFL.Items.Clear();
            if (floorHeightSetting != null && floorHeightSetting.FloorCount > 0) {
                flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());
            }
        }

		/// <summary>
		/// 床材料名称リストを更新する
		/// 同時に床材料情報も更新します
		/// </summary>
		public void SetFloorMaterialNameComboBox() {
			valueBoxFloorMaterialName.Items.Clear();
			int i, n;
			// Reloads the material definitions from Application.Settings on every call, so each
			// refresh shows the current settings.
			FloorMaterialInfos infos = new FloorMaterialInfos();
			infos.Load(Application.Settings);
			n = infos.Infos.Count;
			if (n == 0) {
				// With no materials the checkbox is disabled and cleared; CheckedChanged then does
				// nothing because the list is empty, so the material box keeps its enabled state.
				this.floorMaterialNameCheckBox.Enabled = false;
				IsUseMaterialName = false;
                return;
			}
			this.floorMaterialNameCheckBox.Enabled = true;
			string[] disp = new string[n];
			for (i = 0; i < n; i++) {
                // Items receive FireProofType, which
                // ValueBoxFloorMaterialName_SelectedIndexChanged later casts to FireProofStructure
                // to set the fire-resistance box.
                valueBoxFloorMaterialName.Items.Add(infos.Infos[i].FireProofType);
                disp[i] = infos.Infos[i].FloorMaterialName;
			}
			valueBoxFloorMaterialName.DispleyTexts = disp;
			// Selects the first material only when nothing readable is selected after the refill.
			if (SelectedFloorMaterialName == string.Empty) {
				valueBoxFloorMaterialName.SelectedIndex = 0;
			}
		}

        /// <summary>床材料名称リストを取得する</summary>
        public ValueBoxItems GetFloorMaterialNameItems() {
        	return this.valueBoxFloorMaterialName.Items;
        }

        /// <summary>床材料名称表示用文字列リストを取得する</summary>
        public string[] GetFloorMaterialNameDispleyTexts() {
        	return this.valueBoxFloorMaterialName.DispleyTexts;
        }

        /// <summary>パラメータを読み込む</summary>
        public virtual void AcquireParameters() {
            // While this flag is set, selection changes in the material box leave the
            // fire-resistance box alone, so the stored FireProof value is not overwritten during
            // loading.
            this.isInitialize = true;
            
            // フロアリストを取得
            SetFloorComboBox();
            // The material list is built before SelectedFloorMaterialName is assigned below,
            // because that setter ignores values while the list is empty.
            SetFloorMaterialNameComboBox();

            // 文字列の書込位置
            Position = positionBak;

            // 作図タイプ
            RadioType = radioTypeBackup;
            
            // 床高さ
            this.Height = (double) Application.Parameters.GetDouble(PARAM_HEIGHT, 5000);
            // 床幅
            this.Width = (double) Application.Parameters.GetDouble(PARAM_WIDTH, 5000);
            // 床厚さ
            this.Thickness = (double) Application.Parameters.GetDouble(PARAM_THICKNESS, 180);
            // 床上からの距離
            this.IntervalFromTop = Application.Parameters.GetDouble(PARAM_INTERVALFROMTOP);

            // 床材料名称を使用するか
            this.IsUseMaterialName = Application.Parameters.GetBoolean(PARAM_FLOORMATERIALNAMECHECKED, false);
            
            // 床材料名称
            this.SelectedFloorMaterialName = (String) Application.Parameters.GetString(PARAM_FLOORMATERIALNAME, string.Empty);

            // 床耐火構造
            this.FireProof = (FireProofStructure) Application.Parameters.GetEnum(PARAM_FIREPROOF, FireProofStructure.None);

			// Applies the same enable rules as RadioTypeComboBox_SelectedChanged, so the inputs
			// match RadioType even if setting Selected raised no change event; an index outside 0
			// to 3 leaves them as they were.
			int selectedRadio = this.radioTypeComboBox.Selected;
			switch (selectedRadio) {
				case 0: // 二点指定
				case 2: // 四点指定
				case 3: // フリー指定
					this.textBoxHeight.Enabled = false;
					this.textBoxWidth.Enabled = false;
					this.textBoxHeight.Enabled = false;
					this.textBoxWidth.Enabled = false;
					this.buttonPosition.Enabled = false;
					break;
				case 1: // 中心指定
					this.textBoxHeight.Enabled = true;
					this.textBoxWidth.Enabled = true;
					this.textBoxHeight.Enabled = true;
					this.textBoxWidth.Enabled = true;
					this.buttonPosition.Enabled = true;
					break;
			}
            this.isInitialize = false;
        }

        /// <summary>パラメータを書き込む</summary>
        public virtual void UpdateParameters() {
            // 前回作図位置
            positionBak = this.Position;

            // 前回作図タイプ
			radioTypeBackup = RadioType;
            // Persists the numeric inputs and the fire resistance under the keys above; FireProof
            // is saved as the enum value that GetEnum reads back.
            Application.Parameters.SetValue(PARAM_HEIGHT, this.Height);
            Application.Parameters.SetValue(PARAM_WIDTH, this.Width);
            Application.Parameters.SetValue(PARAM_THICKNESS, this.Thickness);
            Application.Parameters.SetValue(PARAM_INTERVALFROMTOP, this.IntervalFromTop);

            Application.Parameters.SetValue(PARAM_FIREPROOF, this.FireProof);

            Application.Parameters.SetValue(PARAM_FLOORMATERIALNAMECHECKED, this.IsUseMaterialName);

            // Saves the display name, not the FireProofType item; on load the name is matched
            // again by text.
            Application.Parameters.SetValue(PARAM_FLOORMATERIALNAME, this.SelectedFloorMaterialName);
        }

        /// <summary>
        /// Goes through SelectedFloorName, so an unknown name falls back to the current floor or
        /// the first entry; the floor list has to be filled first.
        /// </summary>
        public virtual void AcquireBaseFloor(string baseFloor) {
            this.SelectedFloorName = baseFloor;
        }

        /// <summary>
        /// Returns null when no floor is selected.
        /// </summary>
        public virtual void UpdateBaseFloor(ref string baseFloor) {
            baseFloor = this.SelectedFloorName;
        }

        /// <summary>Enterキーによるフォーカス移動の対象を登録します</summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            // Only these three value boxes take part in Enter-key focus movement, in this order.
            list.Add(this.textBoxHeight);
            list.Add(this.textBoxWidth);
            list.Add(this.textBoxThickness);
        }

        #endregion

        #region イベントハンドラーメソッド
        /// <summary>
        /// Index 1 enables the height, width and position inputs; 0, 2 and 3 disable them.
        /// </summary>
        private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e) {
            int selectedRadio = this.radioTypeComboBox.Selected;
            switch (selectedRadio) {
                case 0: // 二点指定
                case 2: // 四点指定
                case 3: // フリー指定
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.buttonPosition.Enabled = false;
                    break;
                case 1: // 中心指定
                    this.textBoxHeight.Enabled = true;
                    this.textBoxWidth.Enabled = true;
                    this.textBoxHeight.Enabled = true;
                    this.textBoxWidth.Enabled = true;
                    this.buttonPosition.Enabled = true;
                    break;
            }
            // Raised on every call, with the panel as the sender whatever control triggered it.
            RaiseRadioChanged(this, e);
        }

        /// <summary>位置ボタンを押したときの処理を行います</summary>		
        private void ButtonPosition_Click(object sender, EventArgs e) {
            // A new drop-down is created on each click; its bounds come from the button rectangle
            // converted to screen coordinates, and it opens with the current Position.
            this.positionDropDown = new TextCreatePanelAlignmentDropDown(false);
            this.positionDropDown.DropDownClosed += new EventHandler(OnPositionDropDownClosed);
            Size dropDownSize = this.positionDropDown.Size;
            Rectangle buttonBounds = this.buttonPosition.Bounds;
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(buttonBounds), dropDownSize);
            this.positionDropDown.Bounds = dropDownBounds;
            this.positionDropDown.BaseAlignment = Position;
            this.positionDropDown.Show(this);
        }

        /// <summary>
        /// Forwards the change so subscribers see FireProofChanged with the panel as the sender.
        /// </summary>
        private void ValueBoxFireProof_SelectedIndexChanged(object sender, EventArgs e) {
            RaiseFireProofChanged(this, e);
        }

        private void ValueBoxFloorMaterialName_SelectedIndexChanged(object sender, EventArgs e) {
            // Skipped during AcquireParameters; otherwise the selected material's fire-resistance
            // type overrides the fire-resistance box, which in turn can raise FireProofChanged.
            if (!isInitialize) {
                // A value outside the three listed cases leaves the fire-resistance box unchanged.
                switch((FireProofStructure)this.valueBoxFloorMaterialName.SelectedItem){
                    case FireProofStructure.Fireproof:
                        this.valueBoxFireProof.SelectedIndex = 0;
                        break;
                    case FireProofStructure.Semifireproof:
                        this.valueBoxFireProof.SelectedIndex = 1;
                        break;
                    case FireProofStructure.None:
                        this.valueBoxFireProof.SelectedIndex = 2;
                        break;
                }
            }
        }

        private void FloorMaterialNameCheckBox_CheckedChanged(object sender, EventArgs e) {
            // The material box follows the checkbox only when it has entries; an empty list keeps
            // its enabled state.
            if (this.valueBoxFloorMaterialName.Items.Count > 0){
                this.valueBoxFloorMaterialName.Enabled = this.floorMaterialNameCheckBox.Checked;
            }
        }

        /// <summary>PositionDropDownが隠れたときの処理を行います</summary>
        protected void OnPositionDropDownClosed(object sender, EventArgs e) {
            // Copies the alignment chosen in the drop-down into Position, which also updates the
            // button image, then drops the reference so the next click creates a fresh drop-down.
            TextCreatePanelAlignmentDropDown dropDown = this.positionDropDown;
            if (dropDown != null) {
                this.Position = dropDown.BaseAlignment;
            }
            this.positionDropDown = null;
        }

        #endregion
        #region protected

        // イベントを発生させるメソッドです
        protected void RaiseRadioChanged(object sender, System.EventArgs e) {
            // Checks for null because the event has no subscribers until a handler is attached.
            if (RadioChanged != null) {
                RadioChanged(sender, e);
            }
        }

        // イベントを発生させるメソッドです
        protected void RaiseFireProofChanged(object sender, System.EventArgs e) {
            if (FireProofChanged != null) {
                FireProofChanged(sender, e);
            }
        }
        #endregion

		public void SetIntervalFromTop(double intervalFromTop)
		{
			// Goes through the IntervalFromTop property, so the value lands in the same box that
			// UpdateParameters saves.
			this.IntervalFromTop = intervalFromTop;
		}
    }
}
