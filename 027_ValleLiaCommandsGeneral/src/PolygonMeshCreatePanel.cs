/*
 * Implements a WinForms option panel for a polygon mesh editing command: radio buttons pick one
 * edit mode, a combo box picks the ridge type, and check boxes and a numeric box hold extra
 * options. The host reads the choices through EditType, EdgeFlag, HideBackFace, Angle and
 * SetBasePoint, and learns of changes through the public events. AcquireParameters loads the panel
 * and UpdateParameters saves it. The mode and ridge type go to static fields, so every instance
 * shares them for the life of the process. The other options go to the application parameter
 * store.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using static ValleLia.Math.Mesh;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.General
{
    public class PolygonMeshCreatePanel : UserControl, ICommandChildPanel
    {
        private RadioButton radioButtonMove;
        private RadioButton radioButtonDelete;
        private RadioButton radioButtonAdd2;
        private RadioButton radioButtonAdd4;
        private RadioButton radioButtonRidge;
        private ComboBox comboBoxRidgeType;
        private RadioButton radioButtonReverse;
        private RadioButton radioButtonJoin;
        private RadioButton radioButtonFaceDelete;
        /// <summary>
        /// Enabled only while ridge mode is selected; its Click is forwarded as ButtonAllClick.
        /// </summary>
        private Forms.Controls.FlatButton flatButtonAll;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private Forms.Controls.HelpIcon helpIcon2;
        /// <summary>
        /// Wired through the control's own ButtonClick event, not Click, and forwarded as
        /// Button2Click.
        /// </summary>
        private Forms.Controls.FlatButton flatButton2;
        private PictureBox pictureBox3;
        /// <summary>
        /// Set to ValueType.Double in InitializeComponent; Angle reads and writes it through
        /// ValueDouble.
        /// </summary>
        private TextBoxWithHeadline textBoxWithHeadline2;
        private Forms.Controls.HelpIcon helpIcon1;
        private CheckBox checkBox1;
        private RadioButton radioButtonFaceAdd;
        /// <summary>
        /// Backs SetBasePoint; radioButton_CheckedChanged enables it only while the move mode is
        /// checked.
        /// </summary>
        private CheckBox checkBox2;

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null unless other code sets it, and
        /// Dispose then skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 編集種別が変更されたときのイベント
        ///</summary>
        public event System.EventHandler EditTypeChanged;

        /// <summary>
        /// ボタン[隠す]が押されたときのイベント
        ///</summary>
        public event System.EventHandler ButtonHideClick;

        /// <summary>
        /// ボタン[すべて選択]が押されたときのイベント
        ///</summary>
        public event System.EventHandler ButtonAllClick;

        public PolygonMeshCreatePanel()
        {
            // この呼び出しは、Windows.Forms フォーム デザイナで必要です。
            InitializeComponent();
            // Runs after InitializeComponent, so every child control already exists when the font
            // setup is applied to the panel.
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.Text = "作図方法";
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose, not on the finalizer path.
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
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolygonMeshCreatePanel));
            this.radioButtonMove = new System.Windows.Forms.RadioButton();
            this.radioButtonDelete = new System.Windows.Forms.RadioButton();
            this.radioButtonAdd2 = new System.Windows.Forms.RadioButton();
            this.radioButtonAdd4 = new System.Windows.Forms.RadioButton();
            this.radioButtonRidge = new System.Windows.Forms.RadioButton();
            this.comboBoxRidgeType = new System.Windows.Forms.ComboBox();
            this.radioButtonReverse = new System.Windows.Forms.RadioButton();
            this.radioButtonJoin = new System.Windows.Forms.RadioButton();
            this.radioButtonFaceDelete = new System.Windows.Forms.RadioButton();
            this.flatButtonAll = new ValleLia.Forms.Controls.FlatButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
            this.flatButton2 = new ValleLia.Forms.Controls.FlatButton();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.textBoxWithHeadline2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.radioButtonFaceAdd = new System.Windows.Forms.RadioButton();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // radioButtonMove
            // 
            resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
            this.radioButtonMove.Name = "radioButtonMove";
            this.radioButtonMove.UseVisualStyleBackColor = true;
            this.radioButtonMove.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonDelete
            // 
            resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
            this.radioButtonDelete.Name = "radioButtonDelete";
            this.radioButtonDelete.UseVisualStyleBackColor = true;
            this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonAdd2
            // 
            resources.ApplyResources(this.radioButtonAdd2, "radioButtonAdd2");
            this.radioButtonAdd2.Name = "radioButtonAdd2";
            this.radioButtonAdd2.UseVisualStyleBackColor = true;
            this.radioButtonAdd2.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonAdd4
            // 
            resources.ApplyResources(this.radioButtonAdd4, "radioButtonAdd4");
            this.radioButtonAdd4.Checked = true;
            this.radioButtonAdd4.Name = "radioButtonAdd4";
            this.radioButtonAdd4.TabStop = true;
            this.radioButtonAdd4.UseVisualStyleBackColor = true;
            this.radioButtonAdd4.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonRidge
            // 
            resources.ApplyResources(this.radioButtonRidge, "radioButtonRidge");
            this.radioButtonRidge.Name = "radioButtonRidge";
            this.radioButtonRidge.UseVisualStyleBackColor = true;
            this.radioButtonRidge.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // comboBoxRidgeType
            // 
            resources.ApplyResources(this.comboBoxRidgeType, "comboBoxRidgeType");
            this.comboBoxRidgeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRidgeType.FormattingEnabled = true;
            this.comboBoxRidgeType.Items.AddRange(new object[] {
            resources.GetString("comboBoxRidgeType.Items"),
            resources.GetString("comboBoxRidgeType.Items1"),
            resources.GetString("comboBoxRidgeType.Items2"),
            resources.GetString("comboBoxRidgeType.Items3")});
            this.comboBoxRidgeType.Name = "comboBoxRidgeType";
            this.comboBoxRidgeType.SelectedIndexChanged += new System.EventHandler(this.comboBoxRidgeType_SelectedIndexChanged);
            // 
            // radioButtonReverse
            // 
            resources.ApplyResources(this.radioButtonReverse, "radioButtonReverse");
            this.radioButtonReverse.Name = "radioButtonReverse";
            this.radioButtonReverse.UseVisualStyleBackColor = true;
            this.radioButtonReverse.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonJoin
            // 
            resources.ApplyResources(this.radioButtonJoin, "radioButtonJoin");
            this.radioButtonJoin.Name = "radioButtonJoin";
            this.radioButtonJoin.UseVisualStyleBackColor = true;
            this.radioButtonJoin.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonFaceDelete
            // 
            resources.ApplyResources(this.radioButtonFaceDelete, "radioButtonFaceDelete");
            this.radioButtonFaceDelete.Name = "radioButtonFaceDelete";
            this.radioButtonFaceDelete.UseVisualStyleBackColor = true;
            this.radioButtonFaceDelete.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // flatButtonAll
            // 
            resources.ApplyResources(this.flatButtonAll, "flatButtonAll");
            this.flatButtonAll.FlatStyle = false;
            this.flatButtonAll.Name = "flatButtonAll";
            this.flatButtonAll.Click += new System.EventHandler(this.flatButtonAll_Click);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // helpIcon2
            // 
            resources.ApplyResources(this.helpIcon2, "helpIcon2");
            this.helpIcon2.Name = "helpIcon2";
            this.helpIcon2.PageName = "PolygonMeshCreatePanel";
            // 
            // flatButton2
            // 
            resources.ApplyResources(this.flatButton2, "flatButton2");
            this.flatButton2.FlatStyle = false;
            this.flatButton2.Name = "flatButton2";
            this.flatButton2.ButtonClick += new System.EventHandler(this.flatButton2_ButtonClick);
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // textBoxWithHeadline2
            // 
            resources.ApplyResources(this.textBoxWithHeadline2, "textBoxWithHeadline2");
            this.textBoxWithHeadline2.Name = "textBoxWithHeadline2";
            this.textBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "PolygonMeshCreatePanelRidge";
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.Click += new System.EventHandler(this.checkBox1_Click);
            // 
            // radioButtonFaceAdd
            // 
            resources.ApplyResources(this.radioButtonFaceAdd, "radioButtonFaceAdd");
            this.radioButtonFaceAdd.Name = "radioButtonFaceAdd";
            this.radioButtonFaceAdd.UseVisualStyleBackColor = true;
            this.radioButtonFaceAdd.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // PolygonMeshCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.radioButtonFaceAdd);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.textBoxWithHeadline2);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.flatButton2);
            this.Controls.Add(this.helpIcon2);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.flatButtonAll);
            this.Controls.Add(this.radioButtonFaceDelete);
            this.Controls.Add(this.radioButtonJoin);
            this.Controls.Add(this.comboBoxRidgeType);
            this.Controls.Add(this.radioButtonAdd4);
            this.Controls.Add(this.radioButtonRidge);
            this.Controls.Add(this.radioButtonReverse);
            this.Controls.Add(this.radioButtonMove);
            this.Controls.Add(this.radioButtonDelete);
            this.Controls.Add(this.radioButtonAdd2);
            this.Name = "PolygonMeshCreatePanel";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// 編集の種別
        ///</summary>
        public enum PolygonMeshCreateType
        {
            /// <summary>
            /// EditType returns None when no radio is checked. The setter has no case for None, so
            /// the current radio stays checked and the combo and All button end up disabled.
            /// </summary>
            None, //なし
            PointAdd4, //四つ座標を使って追加
            PointAdd2, //二つ座標を使って追加
            PointDelete, //削除
            PointMove, //移動
            FaceJoin, //面の結合
            FaceDelete, //面の削除
            FaceReverse, //表裏反転
            RidgeChange, //稜線形状変更
            FaceAdd //面追加
        }

        /// <summary>
        /// Static, so one value is shared by every panel instance. It starts as None until
        /// UpdateParameters first stores a mode.
        /// </summary>
        private static PolygonMeshCreateType type;

        /// <summary>
        /// Static like type. It starts as the default FaceEdgeFlags value until UpdateParameters
        /// stores the combo's choice.
        /// </summary>
        private static FaceEdgeFlags flag;

        public PolygonMeshCreateType EditType
        {
            get
            {
                // Tests the radios in a fixed order and returns the first checked one. Radios in
                // the same container uncheck each other, so normally at most one matches.
                if (radioButtonAdd2.Checked)
                    return PolygonMeshCreateType.PointAdd2;
                else if (radioButtonAdd4.Checked)
                    return PolygonMeshCreateType.PointAdd4;
                else if (radioButtonDelete.Checked)
                    return PolygonMeshCreateType.PointDelete;
                else if (radioButtonMove.Checked)
                    return PolygonMeshCreateType.PointMove;
                else if (radioButtonJoin.Checked)
                    return PolygonMeshCreateType.FaceJoin;
                else if (radioButtonFaceDelete.Checked)
                    return PolygonMeshCreateType.FaceDelete;
                else if (radioButtonReverse.Checked)
                    return PolygonMeshCreateType.FaceReverse;
                else if (radioButtonRidge.Checked)
                    return PolygonMeshCreateType.RidgeChange;
                else if (radioButtonFaceAdd.Checked)
                    return PolygonMeshCreateType.FaceAdd;
                else
                    return PolygonMeshCreateType.None;
            }
            set
            {

                // Both controls are disabled first, so only the RidgeChange case turns them back
                // on. Checking a radio that is already checked raises no CheckedChanged, so the
                // handler cannot be relied on to reset them.
                comboBoxRidgeType.Enabled = false;
                flatButtonAll.Enabled = false;
                switch (value)
                {

                    case PolygonMeshCreateType.PointAdd4:
                        radioButtonAdd4.Checked = true;
                        break;
                    case PolygonMeshCreateType.PointAdd2:
                        radioButtonAdd2.Checked = true;
                        break;

                    case PolygonMeshCreateType.PointDelete:
                        radioButtonDelete.Checked = true;
                        break;

                    case PolygonMeshCreateType.PointMove:
                        radioButtonMove.Checked = true;
                        break;

                    case PolygonMeshCreateType.FaceJoin:
                        radioButtonJoin.Checked = true;
                        break;
                    case PolygonMeshCreateType.FaceDelete:
                        radioButtonFaceDelete.Checked = true;
                        break;
                    case PolygonMeshCreateType.FaceReverse:
                        radioButtonReverse.Checked = true;
                        break;

                    case PolygonMeshCreateType.RidgeChange:
                        radioButtonRidge.Checked = true;
                        comboBoxRidgeType.Enabled = true;
                        flatButtonAll.Enabled = true;
                        break;
                    case PolygonMeshCreateType.FaceAdd:
                        radioButtonFaceAdd.Checked = true;
                        break;

                }
            }
        }

        public FaceEdgeFlags EdgeFlag
        {
            get
            {
                // Index -1, meaning nothing is selected, falls to the default and reads as
                // Visible.
                switch (comboBoxRidgeType.SelectedIndex)
                {
                    case 0:
                        return FaceEdgeFlags.Visible;
                    case 1:
                        return FaceEdgeFlags.BorderVisible;
                    case 2:
                        return FaceEdgeFlags.Invisible;
                    case 3:
                        return FaceEdgeFlags.BreaklineVisible;
                    default:
                        return FaceEdgeFlags.Visible;
                }
            }
            set
            {
                // Switches on the raw ushort value rather than on enum names. Any other value,
                // including combined bits, selects index 0. For example, a value of 256 selects
                // index 3, which the getter reads back as BreaklineVisible.
                switch ((ushort) value)
                {
                    case 0:
                        comboBoxRidgeType.SelectedIndex = 2;
                        break;
                    case 1:
                        comboBoxRidgeType.SelectedIndex = 1;
                        break;
                    case 16:
                        comboBoxRidgeType.SelectedIndex = 0;
                        break;
                    case 256:
                        comboBoxRidgeType.SelectedIndex = 3;
                        break;
                    default:
                        comboBoxRidgeType.SelectedIndex = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// 背面を隠すのフラグ
        ///</summary>
        public bool HideBackFace
        {
            get
            {
                return checkBox1.Checked;
            }
            set
            {
                checkBox1.Checked = value;
            }
        }

        /// <summary>
        /// Stored under the Angle key with a default of 30.0 when the key is absent.
        /// </summary>
        public double Angle
        {
            get
            {
                return textBoxWithHeadline2.ValueDouble;
            }
            set
            {
                textBoxWithHeadline2.ValueDouble = value;
            }
        }

        /// <summary>
        /// Read-only here; the stored value is loaded in AcquireParameters and saved in
        /// UpdateParameters.
        /// </summary>
        public bool SetBasePoint
        {
            get
            {
                return checkBox2.Checked;
            }
        }

        /// <summary>
        /// パネルを初期値にする
        /// </summary>
        public virtual void AcquireParameters()
        {
            // The mode is set before the flag. Checking a radio or changing the combo index can
            // raise EditTypeChanged, and that can happen before the check boxes and angle below
            // are loaded.
            EditType = type;
            EdgeFlag = flag;
            //背面を隠す
            const string key1 = "CmdPanel.General.PolygonMeshCreatePanel.HideBackFace";
            // Defaults to true when the key is absent. Setting Checked directly raises no
            // EditTypeChanged, because checkBox1 reports only Click.
            checkBox1.Checked = ValleLia.Application.Parameters.GetBoolean(key1, true);

            //法線ベクトルから作成するときの角度
            const string key2 = "CmdPanel.General.PolygonMeshCreatePanel.Angle";
            Angle = ValleLia.Application.Parameters.GetDouble(key2, 30.0);

            const string key3 = "CmdPanel.General.PolygonMeshCreatePanel.SetBasePoint";
            // Defaults to false. This goes through CheckedChanged, so it raises
            // SetBasePointChanged whenever the value actually changes.
            checkBox2.Checked = ValleLia.Application.Parameters.GetBoolean(key3, false);
        }

        /// <summary>
        /// パネルの内容を使って、環境設定データを更新する
        /// </summary>
        public virtual void UpdateParameters()
        {
            // Kept only in the static fields, not in the parameter store, so the next
            // AcquireParameters in the same process restores them.
            type = EditType;
            flag = EdgeFlag;
            //背面を隠す
            const string key1 = "CmdPanel.General.PolygonMeshCreatePanel.HideBackFace";
            ValleLia.Application.Parameters.set_Boolean(key1, checkBox1.Checked);

            //法線ベクトルから作成するときの角度
            const string key2 = "CmdPanel.General.PolygonMeshCreatePanel.Angle";
            ValleLia.Application.Parameters.set_Double(key2, Angle);

            const string key3 = "CmdPanel.General.PolygonMeshCreatePanel.SetBasePoint";
            ValleLia.Application.Parameters.set_Boolean(key3, checkBox2.Checked);
        }
        /// <summary>
        /// 四つ座標を用いた作図へ 
        /// </summary>
        public void SetAdd4Mode([MarshalAs(UnmanagedType.U1)] bool value)
        {
            // With value true, every mode radio except the four-point add radio is disabled,
            // leaving only that drawing mode usable.
            radioButtonMove.Enabled = value == false;
            radioButtonDelete.Enabled = value == false;
            radioButtonAdd2.Enabled = value == false;
            radioButtonRidge.Enabled = value == false;
            comboBoxRidgeType.Enabled = value == false;
            flatButtonAll.Enabled = value == false;
            helpIcon2.Enabled = value == false;
            radioButtonReverse.Enabled = value == false;
            radioButtonJoin.Enabled = value == false;
            radioButtonFaceDelete.Enabled = value == false;
            radioButtonFaceAdd.Enabled = value == false;

            // Recomputed after the loop so the combo and All button follow ridge mode. With value
            // true, Ridge is disabled, so both stay off. With value false, they turn on only if
            // Ridge is checked.
            comboBoxRidgeType.Enabled = radioButtonRidge.Checked && radioButtonRidge.Enabled;
            flatButtonAll.Enabled = radioButtonRidge.Checked && radioButtonRidge.Enabled;
        }

        private static bool isEntityDelete = true;

        /// <summary>
        /// 編集の種別のラジオボタンが変更されたときに発生するイベント
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both for the radio being unchecked and for the one being
            // checked. Filtering on Checked raises EditTypeChanged once per switch.
            if (((RadioButton)sender).Checked)
            {
                // This handler toggles flatButtonAll together with the combo, like the EditType
                // setter and SetAdd4Mode.
                comboBoxRidgeType.Enabled = radioButtonRidge.Checked;
                flatButtonAll.Enabled = radioButtonRidge.Checked;
                this.EditTypeChanged?.Invoke(this, e);
                // The base point option applies only to the move mode, so it is disabled for every
                // other mode.
                if (radioButtonMove.Checked)
                {
                    checkBox2.Enabled = true;
                }
                else
                {
                    checkBox2.Enabled = false;
                }
            }
        }

        private void comboBoxRidgeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A ridge-type change reuses EditTypeChanged, so a handler of that event sees both
            // mode and ridge-type changes.
            this.EditTypeChanged?.Invoke(this, e);
        }

        private void buttonHide_Click(object sender, EventArgs e)
        {
            this.ButtonHideClick?.Invoke(this, e);
        }

        private void flatButtonAll_Click(object sender, EventArgs e)
        {
            this.ButtonAllClick?.Invoke(this, e);
        }

        /// <summary>
        /// Uses Click rather than CheckedChanged, so only user clicks notify the host, not
        /// programmatic assignments.
        /// </summary>
        private void checkBox1_Click(object sender, System.EventArgs e)
        {
            this.EditTypeChanged?.Invoke(this, e);
        }

        private void flatButton2_ButtonClick(object sender, EventArgs e)
        {
            this.Button2Click?.Invoke(this, e);
        }

        public event EventHandler Button2Click;

        /// <summary>
        /// Raised on any change of Checked, including assignments made from code.
        /// </summary>
        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            this.SetBasePointChanged?.Invoke(this, e);
        }

        public event EventHandler SetBasePointChanged;
    }

}
