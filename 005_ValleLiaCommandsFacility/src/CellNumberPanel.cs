/*
 * A WinForms user control for editing cell-numbering settings: a counter value, whether to append
 * the number, whether duplicates may be updated, three mark flags, a memo mark and the counter's
 * character type. AcquireParameters loads these from Application.Parameters and UpdateParameters
 * saves them back. InitContextPanel copies another panel's values and links to it. From then on,
 * the change handlers push each edited value back to that linked panel. The text-type combo picks
 * which input is shown and where the counter restarts. The commandSet and numberChanged flags tell
 * program writes from user edits, which decides whether comboBox_Kind raises Kind_SelectedIndex.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Commands.Drawing;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility {
    /// <summary>
    /// セル番号を指定する変数が有るパネルクラスの定義
    /// </summary>
    public class CellNumberPanel : UserControl, ICommandChildPanel {
        private CheckBox checkBoxAdd;
        private ValueBox numericUpDownNumber;
        private CheckBox checkBoxIsUpdate;
        private ValueBox comboBox_Kind;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private CheckBox checkBox3;
        private GroupBox groupBox1;
        private ValueBox comboBox_TextType;
        private ValueBox textBox1;
        private System.ComponentModel.Container components;
        /// <summary>
        /// The panel this one was filled from by InitContextPanel; while it is null, the change
        /// handlers write nothing back.
        /// </summary>
        private CellNumberPanel contextRibbon;
        /// <summary>
        /// True after the user edits the number or text box; while true, changing comboBox_Kind
        /// does not raise Kind_SelectedIndex.
        /// </summary>
        private bool numberChanged;
        /// <summary>
        /// True only while the CellTextNumber setter runs, so change handlers fired by that write
        /// record a program change rather than a user edit.
        /// </summary>
        private bool commandSet;
        /// <summary>
        /// Holds the character set matching TextType; assigned here and in SetCountupText.
        /// </summary>
        private string CountupText;
        /// <summary>
        /// 既定のコンストラクタ
        /// </summary>
        public CellNumberPanel() {
            //フォームデザイナを使って画面部品を作成
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            //表示文字の初期化
            CountupText = "0123456789";
            Text = "ナンバリング";
            //記号リストから記号を取得し、コンボボックスにセットする
            //リストが無ければ、何もセットしない
            ValueList list = Application.ValueLists["CellNoMark"];
            // If the value list is missing, the mark combo stays empty.
            if (list != null) {
                comboBox_Kind.Items.AddRange((System.Collections.Generic.List<ValueListItem>)list);
            }
            //文字種類のコンボボックスに種類を設定する
            comboBox_TextType.Items.Add("数字");
            comboBox_TextType.Items.Add("英大文字");
            comboBox_TextType.Items.Add("英小文字");
            numberChanged = false;
            commandSet = false;
            //文字種類、にあわせてコンポーネントの表示不表示を選択
            SetVisible();
        }
        /// <summary>
        /// Both branches call base.Dispose; the designer container is released only when disposing
        /// is true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
                base.Dispose(disposing);
            } else {
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// 必要なコンポーネントコードを作成する
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CellNumberPanel));
            this.checkBoxAdd = new System.Windows.Forms.CheckBox();
            this.numericUpDownNumber = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxIsUpdate = new System.Windows.Forms.CheckBox();
            this.comboBox_Kind = new ValleLia.Forms.Controls.ValueBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox_TextType = new ValleLia.Forms.Controls.ValueBox();
            this.textBox1 = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxAdd
            // 
            resources.ApplyResources(this.checkBoxAdd, "checkBoxAdd");
            this.checkBoxAdd.Name = "checkBoxAdd";
            this.checkBoxAdd.UseVisualStyleBackColor = true;
            this.checkBoxAdd.CheckedChanged += new System.EventHandler(this.checkBoxAdd_CheckedChanged);
            // 
            // numericUpDownNumber
            // 
            resources.ApplyResources(this.numericUpDownNumber, "numericUpDownNumber");
            this.numericUpDownNumber.Name = "numericUpDownNumber";
            this.numericUpDownNumber.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumber;
            this.numericUpDownNumber.UpDownMaximum = 99999;
            this.numericUpDownNumber.ValueType = ValleLia.Forms.Controls.ValueType.Int32;
            this.numericUpDownNumber.ValueChanged += new System.EventHandler(this.numericUpDownNumber_TextChanged);
            // 
            // checkBoxIsUpdate
            // 
            resources.ApplyResources(this.checkBoxIsUpdate, "checkBoxIsUpdate");
            this.checkBoxIsUpdate.Name = "checkBoxIsUpdate";
            this.checkBoxIsUpdate.UseVisualStyleBackColor = true;
            this.checkBoxIsUpdate.CheckedChanged += new System.EventHandler(this.checkBoxIsUpdate_CheckedChanged);
            // 
            // comboBox_Kind
            // 
            resources.ApplyResources(this.comboBox_Kind, "comboBox_Kind");
            this.comboBox_Kind.Name = "comboBox_Kind";
            this.comboBox_Kind.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.comboBox_Kind.SelectedIndexChanged += new System.EventHandler(this.comboBox_Kind_SelectedIndexChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // checkBox3
            // 
            resources.ApplyResources(this.checkBox3, "checkBox3");
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.UseVisualStyleBackColor = true;
            this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.checkBox3);
            this.groupBox1.Controls.Add(this.checkBox2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBox_TextType
            // 
            resources.ApplyResources(this.comboBox_TextType, "comboBox_TextType");
            this.comboBox_TextType.Name = "comboBox_TextType";
            this.comboBox_TextType.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.comboBox_TextType.SelectedIndexChanged += new System.EventHandler(this.comboBox_TextType_SelectedIndexChanged);
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            this.textBox1.ValueChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.comboBox_TextType);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.comboBox_Kind);
            this.Controls.Add(this.numericUpDownNumber);
            this.Controls.Add(this.checkBoxIsUpdate);
            this.Controls.Add(this.checkBoxAdd);
            this.Name = "CellNumberPanel";
            this.Load += new System.EventHandler(this.CellNumberPanel_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// 増えていくIntのセル番号
        /// </summary>
        public int CellNumber {
            get {
                return numericUpDownNumber.ValueInteger;
            }
            // The setter clamps into the up-down range before assigning; with UpDownMaximum set to
            // 99999 in InitializeComponent, 120000 is stored as 99999.
            set {
                if (value > numericUpDownNumber.UpDownMaximum) {
                    value = numericUpDownNumber.UpDownMaximum;
                } else if (value < numericUpDownNumber.UpDownMinimum) {
                    value = numericUpDownNumber.UpDownMinimum;
                }
                numericUpDownNumber.ValueInteger = value;
            }
        }
        /// <summary>
        /// 番号付きの番号を追記するかの指定
        /// </summary>
        public bool AddNumber {
            get {
                return checkBoxAdd.Checked;
            }
            set {
                checkBoxAdd.Checked = value;
            }
        }
        /// <summary>
        /// 番号がかぶっている物を更新できるようにするかの指定
        /// </summary>
        public bool IsUpdate {
            get {
                return checkBoxIsUpdate.Checked;
            }
            set {
                checkBoxIsUpdate.Checked = value;
            }
        }
        /// <summary>
        /// 絵記号をつけるかどうかを設定するフラグ--<;
        /// </summary>
        public bool CellKind1 {
            get {
                return checkBox1.Checked;
            }
            set {
                checkBox1.Checked = value;
            }
        }
        /// <summary>
        /// 絵記号をつけるかどうかを設定するフラグ--く;
        /// </summary>
        public bool CellKind2 {
            get {
                return checkBox2.Checked;
            }
            set {
                checkBox2.Checked = value;
            }
        }
        /// <summary>
        /// 絵記号をつけるかどうかを設定するフラグ--旧;
        /// </summary>
        public bool CellKind3 {
            get {
                return checkBox3.Checked;
            }
            set {
                checkBox3.Checked = value;
            }
        }
        /// <summary>
        /// メモを表わす記号--["","×","↑","↓","←","→","↖","↑↑","↓↑"]
        /// </summary>
        public string NumberKind {
            get {
                return comboBox_Kind.Text;
            }
            set {
                comboBox_Kind.Text = value;
            }
        }
        /// <summary>
        /// このフォームで使用する、文字の番号
        /// </summary>
        public string CellTextNumber {
            // The getter formats by type: the numeric value as a decimal string, otherwise the
            // text box case-folded, so "ab" reads as "AB" under 英大文字. Any type other than 数字 or
            // 英大文字, including an empty combo, takes the lower-case branch.
            get {
                if (TextType == "数字") {
                    return CellNumber.ToString();
                } else if (TextType == "英大文字") {
                    return textBox1.Text.ToUpper();
                } else {
                    return textBox1.Text.ToLower();
                }
            }
            // Numbers are parsed with StringConvert.ToInt32 and clamped through CellNumber.
            // Letters are stored as typed, and the getter applies the case. commandSet brackets
            // the write so the resulting change events count as program changes.
            set {
                commandSet = true;
                if (TextType == "数字") {
                    CellNumber = StringConvert.ToInt32(value);
                } else {
                    textBox1.Text = value;
                }
                commandSet = false;
            }
        }
        /// <summary>
        /// 番号の種類、数字、英大文字、英小文字
        /// </summary>
        public string TextType {
            get {
                return comboBox_TextType.Text;
            }
            set {
                comboBox_TextType.Text = value;
            }
        }
        /// <summary>
        /// システムデータからパラメータを読み込む
        /// </summary>
        public virtual void AcquireParameters() {
            //番号を追記するか？
            AddNumber = Application.Parameters.GetBoolean("CmdPanel.Commands.CellNumberPanel.AddNumber", true);
            //番号が重複したら更新するフラグ
            IsUpdate = Application.Parameters.GetBoolean("CmdPanel.Commands.CellNumberPanel.IsUpdate", false);
            //記号を加えるフラグ　<
            CellKind1 = Application.Parameters.GetBoolean("CmdPanel.Commands.CellNumberPanel.CellKind1", true);
            //記号を加えるフラグ　く;
            CellKind2 = Application.Parameters.GetBoolean("CmdPanel.Commands.CellNumberPanel.CellKind2", true);
            //記号を加えるフラグ　旧;
            CellKind3 = Application.Parameters.GetBoolean("CmdPanel.Commands.CellNumberPanel.CellKind3", true);
            //メモを表わす記号　["","×","↑","↓","←","→","↖","↑↑","↓↑"]
            NumberKind = Application.Parameters.GetString("CmdPanel.Commands.CellNumberPanel.NumberKind", "なし");
            //番号の種類、数字、英大文字、英小文字
            TextType = Application.Parameters.GetString("CmdPanel.Commands.CellNumberPanel.TextType", "数字");
            // Runs after TextType is loaded, so the counter restarts at the first value of that
            // type ("1", "A" or "a"). No counter value is read from the parameters.
            SetCountupText();
        }

        /// <summary>
        /// システムデータにパラメータを退避する
        /// </summary>
        public virtual void UpdateParameters() {
            //番号を追記するか？
            Application.Parameters.set_Boolean("CmdPanel.Commands.CellNumberPanel.AddNumber", AddNumber);
            //番号が重複したら更新するフラグ
            Application.Parameters.set_Boolean("CmdPanel.Commands.CellNumberPanel.IsUpdate", IsUpdate);
            //記号を加えるフラグ　<
            Application.Parameters.set_Boolean("CmdPanel.Commands.CellNumberPanel.CellKind1", CellKind1);
            //記号を加えるフラグ　く;
            Application.Parameters.set_Boolean("CmdPanel.Commands.CellNumberPanel.CellKind2", CellKind2);
            //記号を加えるフラグ　旧;
            Application.Parameters.set_Boolean("CmdPanel.Commands.CellNumberPanel.CellKind3", CellKind3);
            //メモを表わす記号　["","×","↑","↓","←","→","↖","↑↑","↓↑"]
            Application.Parameters.set_String("CmdPanel.Commands.CellNumberPanel.NumberKind", NumberKind);
            //番号の種類、数字、英大文字、英小文字
            Application.Parameters.set_String("CmdPanel.Commands.CellNumberPanel.TextType", TextType);
        }
        /// <summary>
        /// 文字文字列を取得する
        /// </summary>
        private void SetCountupText() {
            // Chooses the character set for the current type and resets the counter to its first
            // entry. Any type other than the two letter types, including an empty one, uses digits
            // starting at "1".
            if (TextType == "英大文字") {
                string countupText = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                CountupText = countupText;
                CellTextNumber = countupText.Substring(0, 1);
            } else if (TextType == "英小文字") {
                string countupText = "abcdefghijklmnopqrstuvwxyz";
                CountupText = countupText;
                CellTextNumber = countupText.Substring(0, 1);
            } else {
                CountupText = "0123456789";
                CellTextNumber = "1";
            }
        }
        /// <summary>
        /// 文字入力の場合は、数値入力欄を非表示にする
        /// </summary>
        private void SetVisible() {
            // Only one input is visible at a time: the up-down for 数字, the text box for every
            // other type.
            if (TextType == "数字") {
                textBox1.Visible = false;
                numericUpDownNumber.Visible = true;
            } else {
                textBox1.Visible = true;
                numericUpDownNumber.Visible = false;
            }
        }
        /// <summary>
        /// フォームの値を設定する
        /// </summary>
        /// <param name="control">値を取得してくるフォーム</param>
        public void InitContextPanel(CellNumberPanel control) {
            //番号を追記するか？
            AddNumber = control.AddNumber;
            //番号が重複したら更新するフラグ
            IsUpdate = control.IsUpdate;
            //記号を加えるフラグ　<
            CellKind1 = control.CellKind1;
            //記号を加えるフラグ　く;
            CellKind2 = control.CellKind2;
            //記号を加えるフラグ　旧;
            CellKind3 = control.CellKind3;
            // メモを表わす記号　["","×","↑","↓","←","→","↖","↑↑","↓↑"]
            NumberKind = control.NumberKind;
            //番号の種類、数字、英大文字、英小文字
            TextType = control.TextType;
            // TextType is assigned before CellTextNumber so the setter writes into the matching
            // input. Changing the type can also run comboBox_TextType_SelectedIndexChanged and
            // reset the counter, which this line then overwrites. contextRibbon is assigned only
            // after these copies, so handlers fired by them do not write back into the source
            // panel.
            CellTextNumber = control.CellTextNumber;
            //コンテキストパネルに戻り先を設定する
            contextRibbon = control;
        }
        /// <summary>
        /// 文字列番号を追加する
        /// </summary>
        public void CountUpCellTextNumber() {
            // Does nothing unless AddNumber is checked. A nonzero number steps up by one, so 5
            // becomes 6. A numeric 0 falls to the else branch, reads as "0" and stays 0. Letters
            // advance through StringConvert.GetNextText unless they hold the "0" marker.
            if (AddNumber) {
                if (TextType == "数字" && CellNumber != 0) {
                    CellTextNumber = (CellNumber + 1).ToString();
                } else {
                    if (CellTextNumber != "0") {
                        CellTextNumber = StringConvert.GetNextText(CellTextNumber);
                    }
                }
            }
        }
        /// <summary>
        /// 文字列番号を最小値にする
        /// </summary>
        public void SetMinCellTextNumber() {
            // "0" acts as a reset marker that CountUpCellTextNumber skips and the parameterless
            // SetMaxCellTextNumber replaces with the type's first value. In numeric mode it
            // becomes 0 subject to the up-down clamp; in letter modes it is put into the text box.
            CellTextNumber = "0";
        }
        /// <summary>
        /// 文字列番号のうち大きい方を設定する
        /// </summary>
        public void SetMaxCellTextNumber(string vaule) {
            // Acts only when the detected type of the value matches TextType; otherwise the call
            // is ignored. For numbers the value replaces the counter only if larger: with 4
            // current, "7" gives 7 and "3" is ignored. For letters StringConvert.GetMaxText
            // chooses between the value and the current text.
            StringConvert.NumberType type = StringConvert.GetStringNumberType(vaule);
            if (TextType == "数字" && type == StringConvert.NumberType.Integer) {
                if (StringConvert.ToInt32(vaule) > CellNumber) {
                    CellTextNumber = vaule;
                }
            } else if (TextType == "英大文字" && type == StringConvert.NumberType.UpperNumber) {
                CellTextNumber = StringConvert.GetMaxText(vaule, CellTextNumber);
            } else if (TextType == "英小文字" && type == StringConvert.NumberType.LowerNumber) {
                CellTextNumber = StringConvert.GetMaxText(vaule, CellTextNumber);
            }
        }
        /// <summary>
        /// 文字列番号を最大値にする
        /// </summary>
        public void SetMaxCellTextNumber() {
            // Unlike CountUpCellTextNumber, this ignores AddNumber and increments a numeric 0 as
            // well, giving 1. For letters the "0" marker restarts at the first letter through
            // SetCountupText; any other text advances to the next value.
            if (TextType == "数字") {
                CellTextNumber = (CellNumber + 1).ToString();
            } else {
                if (CellTextNumber == "0") {
                    SetCountupText();
                } else {
                    CellTextNumber = StringConvert.GetNextText(CellTextNumber);
                }
            }
        }
        /// <summary>
        /// Comboタイプを変更した際に発生するイベントハンドラ
        /// </summary>
        public event System.EventHandler Kind_SelectedIndex;
        /// <summary>
        /// 番号を追記するかが選択された
        /// </summary>
        private void checkBoxAdd_CheckedChanged(object sender, EventArgs e) {
            // Copies the new check state to the linked panel, if any; the other check box handlers
            // do the same for their own flags.
            if (contextRibbon != null) {
                contextRibbon.AddNumber = AddNumber;
            }
        }
        /// <summary>
        /// IsUpdateで番号を更新するかが選択された
        /// </summary>
        private void checkBoxIsUpdate_CheckedChanged(object sender, EventArgs e) {
            if (contextRibbon != null) {
                contextRibbon.IsUpdate = IsUpdate;
            }
        }
        /// <summary>
        /// セル番号が変更された
        /// </summary>
        private void numericUpDownNumber_TextChanged(object sender, EventArgs e) {
            // A user edit sets the flag and only a later write through CellTextNumber clears it,
            // so one user edit keeps Kind_SelectedIndex suppressed.
            if (commandSet) {
                //ソフトウェアのボタン
                numberChanged = false;
            } else {
                //ユーザのボタン
                numberChanged = true;
            }
            // Sends the formatted value, so the linked panel receives the number as a string or
            // the case-converted text.
            if (contextRibbon != null) {
                contextRibbon.CellTextNumber = CellTextNumber;
            }
        }
        /// <summary>
        /// CellKind1　<　を使用するかが選択された
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e) {
            if (contextRibbon != null) {
                contextRibbon.CellKind1 = CellKind1;
            }
        }
        /// <summary>
        /// CellKind2　く　を使用するかが選択された
        /// </summary>

        private void checkBox2_CheckedChanged(object sender, EventArgs e) {
            if (contextRibbon != null) {
                contextRibbon.CellKind2 = CellKind2;
            }
        }
        /// <summary>
        /// CellKind3　旧　を使用するかが選択された
        /// </summary>

        private void checkBox3_CheckedChanged(object sender, EventArgs e) {
            if (contextRibbon != null) {
                contextRibbon.CellKind3 = CellKind3;
            }
        }
        /// <summary>
        /// NumberKindのコンボでアイテムを変更された
        /// </summary>

        private void comboBox_Kind_SelectedIndexChanged(object sender, EventArgs e) {
            if (contextRibbon != null) {
                contextRibbon.NumberKind = NumberKind;
            }
            // While a user number edit is pending, the mark change is copied to the linked panel
            // but no event is raised.
            if (!numberChanged) {
                Kind_SelectedIndex?.Invoke(this, e);
            }
        }
        /// <summary>
        /// NumberTypeのコンボでアイテムを変更された
        /// </summary>
        private void comboBox_TextType_SelectedIndexChanged(object sender, EventArgs e) {
            // Order matters: the linked panel gets the new type first, then the counter resets to
            // the type's first value, then the visible input switches. The event is raised even if
            // the user had edited the number.
            if (contextRibbon != null) {
                contextRibbon.TextType = TextType;
            }
            SetCountupText();
            SetVisible();
            Kind_SelectedIndex?.Invoke(this, e);
        }
        /// <summary>
        /// セル番号が変更された
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e) {
            // Same rule as the numeric handler, applied to edits in the letter text box.
            if (commandSet) {
                //ソフトウェアのボタン
                numberChanged = false;
            } else {
                //ユーザのボタン
                numberChanged = true;
            }
            if (contextRibbon != null) {
                contextRibbon.CellTextNumber = CellTextNumber;
            }
        }

        /// <summary>
        /// Wired to Load in InitializeComponent and left empty; setup happens in the constructor
        /// and AcquireParameters instead.
        /// </summary>
        private void CellNumberPanel_Load(object sender, EventArgs e) {

        }
    }
}
