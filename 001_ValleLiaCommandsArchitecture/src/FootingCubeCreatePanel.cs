using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing.Text;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture {
    /// <summary>
    /// 独立基礎作成コマンドのパネルです。
    /// Holds the values FootingCubeCreateContextPanel shows and edits: drawing type, size, thickness,
    /// distance from the floor below, base floor and anchor position.
    /// </summary>
    public class FootingCubeCreatePanel : UserControl,
                                      ICommandChildPanel, IBaseFloorOfCommandChildPanel,
                                      IMoveFocusByEnterKey {
        #region Fields

        private const string PARAM_HEIGHT = "CmdPanel.Architecture.FootingCubeCreatePanel.Height";
        private const string PARAM_WIDTH = "CmdPanel.Architecture.FootingCubeCreatePanel.Width";
        private const string PARAM_DEPTH1 = "CmdPanel.Architecture.FootingCubeCreatePanel.Depth1";
        private const string PARAM_INTERVALFROMTOP = "CmdPanel.Architecture.FootingCubeCreatePanel.IntervalFromTop";

        private FlatComboBox flatComboBoxFL;
        private FlatComboBox radioTypeComboBox;
        private ValueBox textBoxHeight1;
        private ValueBox textBoxWidth1;
        private ValueBox textBoxDepth1;
        private ValueBox textBoxIntervalFromTop;

        /// <summary>前回の描画タイプ</summary>
        private static int radioTypeBackup = 0;

        /// <summary>前回の位置</summary>
        private static Alignment positionBak = Alignment.MiddleCenter;

        /// <summary>作図タイプが変わったときに発生するイベントです</summary>
        public event EventHandler RadioChanged;

        private Alignment position = Alignment.MiddleCenter;

        public FloorHeightSetting floorHeightSetting;
        public SettingsProvider documentSettings;

        #endregion

        #region プロパティ

        /// <summary>位置を取得、設定します</summary>
        public Alignment Position {
            get { return this.position; }
            set { this.position = value; }
        }

        /// <summary>高さを取得、設定します</summary>
        public double Height1 {
            get { return this.textBoxHeight1.ValueDouble; }
            set { this.textBoxHeight1.ValueDouble = value; }
        }

        /// <summary>幅を取得、設定します</summary>
        public double Width1 {
            get { return this.textBoxWidth1.ValueDouble; }
            set { this.textBoxWidth1.ValueDouble = value; }
        }

        /// <summary>奥行きを取得、設定します</summary>
        public double Depth1 {
            get { return this.textBoxDepth1.ValueDouble; }
            set { this.textBoxDepth1.ValueDouble = value; }
        }

        /// <summary>床上からの距離を取得、設定します</summary>
        public double IntervalFromTop {
            get { return this.textBoxIntervalFromTop.ValueDouble; }
            set { this.textBoxIntervalFromTop.ValueDouble = value; }
        }

        /// <summary>作図タイプを取得、設定します</summary>
        public int RadioType {
            get { return this.radioTypeComboBox.Selected; }
            set { this.radioTypeComboBox.Selected = value; }
        }

        /// <summary>基準階のインデックスを取得、設定します</summary>
        public int SelectedFloor {
            get { return this.flatComboBoxFL.Selected; }
            set {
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
                if (SelectedFloor >= 0 && flatComboBoxFL.Items.Count > SelectedFloor) {
                    return this.flatComboBoxFL.Items[SelectedFloor];
                }
                return null;
            }
            set {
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
        #endregion

        #region メソッド
        public FootingCubeCreatePanel() {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            Text = "Drawing method";
            RadioTypeComboBox_SelectedChanged(null, null);
        }

        private void InitializeComponent() {
            this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxHeight1 = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWidth1 = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxDepth1 = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxIntervalFromTop = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter",
        "RectangleFourPoints",
        "PolyfaceFreePoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Location = new System.Drawing.Point(3, 3);
            this.radioTypeComboBox.Size = new System.Drawing.Size(60, 22);
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            int x = 66;
            foreach (ValueBox box in new ValueBox[] { this.textBoxHeight1, this.textBoxWidth1, this.textBoxDepth1, this.textBoxIntervalFromTop }) {
                box.ValueType = ValleLia.Forms.Controls.ValueType.Double;
                box.Location = new System.Drawing.Point(x, 3);
                box.Size = new System.Drawing.Size(70, 22);
                x += 73;
            }
            this.textBoxHeight1.Name = "textBoxHeight1";
            this.textBoxWidth1.Name = "textBoxWidth1";
            this.textBoxDepth1.Name = "textBoxDepth1";
            this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Location = new System.Drawing.Point(x, 3);
            this.flatComboBoxFL.Size = new System.Drawing.Size(60, 22);
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioTypeComboBox);
            this.Controls.Add(this.textBoxHeight1);
            this.Controls.Add(this.textBoxWidth1);
            this.Controls.Add(this.textBoxDepth1);
            this.Controls.Add(this.textBoxIntervalFromTop);
            this.Controls.Add(this.flatComboBoxFL);
            this.Name = "FootingCubeCreatePanel";
            this.Size = new System.Drawing.Size(x + 63, 28);
            this.ResumeLayout(false);
        }

        /// <summary>基準階リストを更新する</summary>
        public void SetFloorComboBox() {
            flatComboBoxFL.Items.Clear();
            if (floorHeightSetting != null && floorHeightSetting.FloorCount > 0) {
                flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());
            }
        }

        /// <summary>パラメータを読み込む</summary>
        public virtual void AcquireParameters() {
            SetFloorComboBox();
            Position = positionBak;
            RadioType = radioTypeBackup;
            this.Height1 = Application.Parameters.GetDouble(PARAM_HEIGHT, 1000);
            this.Width1 = Application.Parameters.GetDouble(PARAM_WIDTH, 2000);
            this.Depth1 = Application.Parameters.GetDouble(PARAM_DEPTH1, 2000);
            this.IntervalFromTop = Application.Parameters.GetDouble(PARAM_INTERVALFROMTOP, 0);
            SetControlEnabled();
        }

        /// <summary>パラメータを書き込む</summary>
        public virtual void UpdateParameters() {
            positionBak = this.Position;
            radioTypeBackup = RadioType;
            Application.Parameters.SetValue(PARAM_HEIGHT, this.Height1);
            Application.Parameters.SetValue(PARAM_WIDTH, this.Width1);
            Application.Parameters.SetValue(PARAM_DEPTH1, this.Depth1);
            Application.Parameters.SetValue(PARAM_INTERVALFROMTOP, this.IntervalFromTop);
        }

        public virtual void AcquireBaseFloor(string baseFloor) {
            this.SelectedFloorName = baseFloor;
        }

        public virtual void UpdateBaseFloor(ref string baseFloor) {
            baseFloor = this.SelectedFloorName;
        }

        /// <summary>Enterキーによるフォーカス移動の対象を登録します</summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            list.Add(this.textBoxHeight1);
            list.Add(this.textBoxWidth1);
            list.Add(this.textBoxDepth1);
            list.Add(this.textBoxIntervalFromTop);
        }

        /// <summary>中心指定 (type 1) だけが入力した高さと幅を使います</summary>
        private void SetControlEnabled() {
            bool center = this.radioTypeComboBox.Selected == 1;
            this.textBoxHeight1.Enabled = center;
            this.textBoxWidth1.Enabled = center;
        }
        #endregion

        #region イベントハンドラーメソッド
        private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e) {
            SetControlEnabled();
            if (RadioChanged != null) {
                RadioChanged(this, e);
            }
        }
        #endregion
    }
}
