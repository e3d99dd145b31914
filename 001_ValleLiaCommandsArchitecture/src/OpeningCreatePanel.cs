using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing.Text;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture {
    /// <summary>
    /// 開口作成のパネルです。
    /// OpeningEdit reads the drawing type (0: two points, 1: size at a point), the width and
    /// height of the opening and its anchor position; OpeningCreateContextPanel edits them.
    /// </summary>
    public class OpeningCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey {
        #region Fields

        private const string PARAM_HEIGHT = "CmdPanel.Architecture.OpeningCreatePanel.Height";
        private const string PARAM_WIDTH = "CmdPanel.Architecture.OpeningCreatePanel.Width";

        private FlatComboBox radioTypeComboBox;
        private ValueBox textBoxHeight;
        private ValueBox textBoxWidth;

        /// <summary>前回の描画タイプ</summary>
        private static int radioTypeBackup = 0;

        /// <summary>前回の位置</summary>
        private static Alignment positionBak = Alignment.BottomLeft;

        /// <summary>作図タイプが変わったときに発生するイベントです</summary>
        public event EventHandler RadioChanged;

        private Alignment position = Alignment.BottomLeft;

        #endregion

        #region プロパティ

        /// <summary>位置を取得、設定します</summary>
        public Alignment Position {
            get { return this.position; }
            set { this.position = value; }
        }

        /// <summary>高さを取得、設定します</summary>
        public new double Height {
            get { return this.textBoxHeight.ValueDouble; }
            set { this.textBoxHeight.ValueDouble = value; }
        }

        /// <summary>幅を取得、設定します</summary>
        public new double Width {
            get { return this.textBoxWidth.ValueDouble; }
            set { this.textBoxWidth.ValueDouble = value; }
        }

        /// <summary>作図タイプを取得、設定します</summary>
        public int RadioType {
            get { return this.radioTypeComboBox.Selected; }
            set { this.radioTypeComboBox.Selected = value; }
        }
        #endregion

        #region メソッド
        public OpeningCreatePanel() {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            Text = "Drawing method";
            SetControlEnabled();
        }

        private void InitializeComponent() {
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxHeight = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWidth = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] { "RectangleTwoPoints", "CubeCenter" };
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Location = new System.Drawing.Point(3, 3);
            this.radioTypeComboBox.Size = new System.Drawing.Size(60, 22);
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWidth.Location = new System.Drawing.Point(66, 3);
            this.textBoxWidth.Size = new System.Drawing.Size(70, 22);
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxHeight.Location = new System.Drawing.Point(139, 3);
            this.textBoxHeight.Size = new System.Drawing.Size(70, 22);
            this.textBoxHeight.Name = "textBoxHeight";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioTypeComboBox);
            this.Controls.Add(this.textBoxWidth);
            this.Controls.Add(this.textBoxHeight);
            this.Name = "OpeningCreatePanel";
            this.Size = new System.Drawing.Size(212, 28);
            this.ResumeLayout(false);
        }

        /// <summary>パラメータを読み込む</summary>
        public virtual void AcquireParameters() {
            Position = positionBak;
            RadioType = radioTypeBackup;
            this.Height = Application.Parameters.GetDouble(PARAM_HEIGHT, 1000);
            this.Width = Application.Parameters.GetDouble(PARAM_WIDTH, 1000);
            SetControlEnabled();
        }

        /// <summary>パラメータを書き込む</summary>
        public virtual void UpdateParameters() {
            positionBak = this.Position;
            radioTypeBackup = RadioType;
            Application.Parameters.SetValue(PARAM_HEIGHT, this.Height);
            Application.Parameters.SetValue(PARAM_WIDTH, this.Width);
        }

        /// <summary>Enterキーによるフォーカス移動の対象を登録します</summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            list.Add(this.textBoxWidth);
            list.Add(this.textBoxHeight);
        }

        /// <summary>Type 1 takes the typed size; type 0 takes it from the two picked points.</summary>
        private void SetControlEnabled() {
            bool sized = this.radioTypeComboBox.Selected == 1;
            this.textBoxHeight.Enabled = sized;
            this.textBoxWidth.Enabled = sized;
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
