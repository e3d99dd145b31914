/*
 * A Windows Forms panel that picks an edit operation and a part for a cover placed on a pipe, with
 * the title and layout chosen by the CoverAreaType passed in. Four radio buttons select add, move,
 * delete or change; only add enables the material, model and length inputs. Each radio event
 * raises RadioButtonChanged, and length edits raise PanelChanged only in change mode. The PartsID
 * property maps the two combo box positions to the ids and itemIDs lists, and changing the
 * material refreshes the model list through SetItemComboBox. Entering move mode saves the length;
 * the next event from another button puts it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using static ValleLia.Entities.FacilityItems.CoverArea;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管切穴カバー編集用パネル
    /// </summary>
    public partial class CoverPipeEditPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private System.Windows.Forms.RadioButton radioButtonAdd;
        private System.Windows.Forms.RadioButton radioButtonMove;
        private System.Windows.Forms.RadioButton radioButtonDelete;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineLength;
        private System.Windows.Forms.RadioButton radioButtonChange;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineMaterial;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineModelNo;
        private System.ComponentModel.Container components = null;

        /// <summary>パーツシートコントロールへの参照</summary>
        private PartsSheets sheets;
        /// <summary>交換情報設定へのポインタ</summary>
        private ExchangeNameSettings exNameSettings;
        /// <summary>パーツID検索用文字列 大分類 中分類 製品メーカー名</summary>
        private List<PartsID> ids = null;
        /// <summary>パーツID検索用文字列型式</summary>
        private List<string> itemIDs = null;

        /// <summary>編集一種</summary>
        private CoverAreaType coverType;

        /// <summary>
        /// Set by a move-button event and cleared by any other button's event, so the length is
        /// saved and restored only once per switch.
        /// </summary>
        private bool inputLength; //入力系かどうか
        private double keepLength; //入力系に切り替える前の長さ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inSheets">パーツシートコントロールへのポインタ</param>
        /// <param name="inExNameSettings">交換情報設定ポインタ</param>
        public CoverPipeEditPanel(PartsSheets inSheets,
            ExchangeNameSettings inExNameSettings,
            CoverAreaType coverType)
        {
            //初期化
            InitializeComponent();
            this.ids = null;
            this.itemIDs = null;
            this.coverType = coverType;
            // PartitalCover and Fireproof keep the designer size and the length box; any other
            // type keeps whatever title the resources set.
            if (coverType == CoverAreaType.PartitalCover)
            {
                Text = "部分さや管挿入";
            }
            else if (coverType == CoverAreaType.Fireproof)
            {
                Text = "防火区画処理キット挿入";
            }
            else if (coverType == CoverAreaType.SayaKan || coverType == CoverAreaType.Blockout)
            {
                this.SuspendLayout();
                if (this.coverType == CoverAreaType.SayaKan)
                {
                    this.Text = "さや管部材挿入";
                }
                else
                {
                    this.Text = "UB貫通キット挿入";
                }
                // The 245 x 66 size is scaled by DpiHelper.ToDevice before use; the length box is
                // hidden because these two types take no length here.
                this.Size = DpiHelper.ToDevice(new Size(245, 66));
                this.textBoxWithHeadlineLength.Visible = false;

                this.ResumeLayout(false);
            }

            this.sheets = inSheets;
            this.exNameSettings = inExNameSettings;
            //コンポボックスに値をセットする
            SetFolderComboBox();
            this.inputLength = false;
        }

        #region 初期化・終了
        /// <summary>
        /// 初期化
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoverPipeEditPanel));
            this.radioButtonAdd = new System.Windows.Forms.RadioButton();
            this.radioButtonMove = new System.Windows.Forms.RadioButton();
            this.radioButtonDelete = new System.Windows.Forms.RadioButton();
            this.radioButtonChange = new System.Windows.Forms.RadioButton();
            this.textBoxWithHeadlineLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxWithHeadlineMaterial = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineModelNo = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.SuspendLayout();
            // 
            // radioButtonAdd
            // 
            resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
            this.radioButtonAdd.Name = "radioButtonAdd";
            this.radioButtonAdd.TabStop = true;
            this.radioButtonAdd.UseVisualStyleBackColor = true;
            this.radioButtonAdd.CheckedChanged += new System.EventHandler(this.radioButtonAdd_CheckedChanged);
            // 
            // radioButtonMove
            // 
            resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
            this.radioButtonMove.Name = "radioButtonMove";
            this.radioButtonMove.TabStop = true;
            this.radioButtonMove.UseVisualStyleBackColor = true;
            this.radioButtonMove.CheckedChanged += new System.EventHandler(this.radioButtonMove_CheckedChanged);
            // 
            // radioButtonDelete
            // 
            resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
            this.radioButtonDelete.Name = "radioButtonDelete";
            this.radioButtonDelete.TabStop = true;
            this.radioButtonDelete.UseVisualStyleBackColor = true;
            this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.radioButtonDelete_CheckedChanged);
            // 
            // radioButtonChange
            // 
            resources.ApplyResources(this.radioButtonChange, "radioButtonChange");
            this.radioButtonChange.Name = "radioButtonChange";
            this.radioButtonChange.TabStop = true;
            this.radioButtonChange.UseVisualStyleBackColor = true;
            this.radioButtonChange.CheckedChanged += new System.EventHandler(this.radioButtonChange_CheckedChanged);
            // 
            // textBoxWithHeadlineLength
            // 
            resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
            this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
            this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineLength.TextChanged += new System.EventHandler(this.textBoxWithHeadlineLength_TextChanged);
            // 
            // comboBoxWithHeadlineMaterial
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineMaterial, "comboBoxWithHeadlineMaterial");
            this.comboBoxWithHeadlineMaterial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineMaterial.Name = "comboBoxWithHeadlineMaterial";
            this.comboBoxWithHeadlineMaterial.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineMaterial_SelectedIndexChanged);
            // 
            // comboBoxWithHeadlineModelNo
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineModelNo, "comboBoxWithHeadlineModelNo");
            this.comboBoxWithHeadlineModelNo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineModelNo.Name = "comboBoxWithHeadlineModelNo";
            // 
            // CoverPipeEditPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxWithHeadlineModelNo);
            this.Controls.Add(this.comboBoxWithHeadlineMaterial);
            this.Controls.Add(this.textBoxWithHeadlineLength);
            this.Controls.Add(this.radioButtonChange);
            this.Controls.Add(this.radioButtonDelete);
            this.Controls.Add(this.radioButtonMove);
            this.Controls.Add(this.radioButtonAdd);
            this.Name = "CoverPipeEditPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 終了
        /// </summary>
        /// <param name="disposing">マネージドリソースが破棄される場合は true (通常は true)。アンマネージドリソースだけを破棄する場合は false を指定します。 </param>
        protected override void Dispose(bool disposing)
        {
            // Child controls in Controls are disposed by the base call; only the components
            // container needs releasing here.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region プロパティ
        /// <summary>追加</summary>
        public bool Add
        {
            get { return this.radioButtonAdd.Checked; }
            set
            {
                // Setting true checks this button and clears the other three; setting false clears
                // all four. Each change fires its CheckedChanged handler, so one assignment can
                // run radioButtonCheckedChanged several times. The same holds for Move, Delete and
                // Change.
                this.radioButtonAdd.Checked = value;
                this.radioButtonMove.Checked = !value;
                this.radioButtonDelete.Checked = !value;
                this.radioButtonChange.Checked = !value;
            }
        }
        /// <summary>移動</summary>
        public bool Move
        {
            get { return this.radioButtonMove.Checked; }
            set
            {
                this.radioButtonAdd.Checked = !value;
                this.radioButtonMove.Checked = value;
                this.radioButtonDelete.Checked = !value;
                this.radioButtonChange.Checked = !value;
            }
        }
        /// <summary>削除</summary>
        public bool Delete
        {
            get { return this.radioButtonDelete.Checked; }
            set
            {
                this.radioButtonAdd.Checked = !value;
                this.radioButtonMove.Checked = !value;
                this.radioButtonDelete.Checked = value;
                this.radioButtonChange.Checked = !value;
            }
        }
        /// <summary>変更</summary>
        public bool Change
        {
            get { return this.radioButtonChange.Checked; }
            set
            {
                this.radioButtonAdd.Checked = !value;
                this.radioButtonMove.Checked = !value;
                this.radioButtonDelete.Checked = !value;
                this.radioButtonChange.Checked = value;
            }
        }
        /// <summary>長さ</summary>
        public double Length
        {
            // Read and written as a double through the text box, whose ValueType is Double.
            get { return this.textBoxWithHeadlineLength.ValueDouble; }
            set { this.textBoxWithHeadlineLength.ValueDouble = value; }
        }

        /// <summary>PartsID</summary>
        public PartsID PartsID
        {
            get
            {
                //コンボボックスから値を取得する
                Int32 materialIndex = this.comboBoxWithHeadlineMaterial.SelectedIndex;
                PartsID retId = new PartsID();
                // Any index outside the list, including -1 for no selection, returns an empty
                // PartsID. For example, with three ids and material index 1 the result is a copy
                // of ids[1].
                if (this.ids != null && this.ids.Count > 0 && materialIndex >= 0 && materialIndex < this.ids.Count)
                {
                    retId = new PartsID(this.ids[materialIndex]);
                    //型式
                    Int32 modelNoNdex = this.comboBoxWithHeadlineModelNo.SelectedIndex;
                    // ItemID is replaced only for a valid model index; otherwise the copy keeps
                    // the ItemID stored in ids.
                    if (itemIDs != null && itemIDs.Count > 0 && modelNoNdex >= 0 && modelNoNdex < this.itemIDs.Count)
                    {
                        retId.ItemID = this.itemIDs[modelNoNdex];
                    }
                }
                return retId;
            }
            set
            {
                // A null or empty value, or either list still null, leaves both selections as they
                // are.
                if (value != null && !value.IsEmpty())
                {
                    if (this.ids != null && this.itemIDs != null)
                    {
                        //設定したいフォルダーがリストの何番目にあるか
                        for (Int32 PartsIDCount = 0; PartsIDCount < this.ids.Count; PartsIDCount++)
                        {
                            //合致した場合
                            if (this.ids[PartsIDCount].IsEqualFolder(value))
                            {
                                // The first entry whose folder matches wins. Setting SelectedIndex
                                // also raises SelectedIndexChanged, which calls SetItemComboBox
                                // before the explicit call below.
                                this.comboBoxWithHeadlineMaterial.SelectedIndex = PartsIDCount;
                                break;
                            }
                        }
                        //選ばれなかった場合isEquelFolderが何もなかったので
                        if (this.comboBoxWithHeadlineMaterial.SelectedIndex < 0)
                        {
                            //開始位置からスタートさせる
                            this.comboBoxWithHeadlineMaterial.SelectedIndex = 0;
                        }
                        //値をセットする
                        this.SetItemComboBox();
                        //型式
                        for (Int32 itemCount = 0; itemCount < this.itemIDs.Count; itemCount++)
                        {
                            String str = value.ItemID;
                            //合致している
                            if (itemIDs[itemCount] == str)
                            {
                                this.comboBoxWithHeadlineModelNo.SelectedIndex = itemCount;
                                break;
                            }
                        }
                        //合致しなかった場合は先頭を選ぶ
                        if (this.comboBoxWithHeadlineModelNo.SelectedIndex < 0)
                        {
                            this.comboBoxWithHeadlineModelNo.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>機器名</summary>
        public String Material
        {
            // The combo boxes use DropDownList style, so these setters select by text among items
            // already in the list.
            get { return this.comboBoxWithHeadlineMaterial.Text; }
            set { this.comboBoxWithHeadlineMaterial.Text = value; }
        }

        /// <summary>型番</summary>
        public String ModelNo
        {
            get { return this.comboBoxWithHeadlineModelNo.Text; }
            set { this.comboBoxWithHeadlineModelNo.Text = value; }
        }

        /// <summary>
        /// 切り抜き種別
        /// </summary>
        public CoverAreaType CoverType
        {
            get { return coverType; }
        }

        /// <summary>
        /// 使用可能状態
        /// </summary>
        public Boolean Enabled
        {
            // This is read-only and reports the state last set by SetEnable on the material combo
            // box, not the panel's own enabled state.
            get
            {
                return comboBoxWithHeadlineMaterial.Enabled;
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// ツリーから配管ID取得
        /// </summary>
        /// <param name="tree">ツリー</param>
        /// <param name="ids">PartsID</param>
        private void GetPartsIDs(SpotPartsTree tree, List<PartsID> ids)
        {
            // A null tree adds nothing. ids must not be null, since the first item found is added
            // to it.
            if (tree != null)
            {
                for (Int32 sectionCnt = 0; sectionCnt < tree.Count; sectionCnt++)
                {
                    // A section that holds items adds their IDs and is not searched further; a
                    // section with no items is treated as a subtree and searched recursively.
                    if (tree[sectionCnt].TreeItemCount > 0)
                    {
                        for (Int32 index = 0; index < tree[sectionCnt].TreeItemCount; index++)
                        {
                            PartsID id = tree[sectionCnt].get_TreeItem(index).PartsID;
                            // Empty IDs and IDs already in the list, as judged by Contains, are
                            // skipped, so the list keeps first-seen order with no repeats.
                            if (!ids.Contains(id) && !id.IsEmpty())
                            {
                                ids.Add(id);
                            }
                        }
                    }
                    else
                    {
                        GetPartsIDs(tree[sectionCnt], ids);
                    }
                }
            }
        }

        /// <summary>
        /// 使用可能状態の設定
        /// </summary>
        /// <param name="enable">使用可能にするかどうか</param>
        public void SetEnable(Boolean enable)
        {
            this.comboBoxWithHeadlineMaterial.Enabled = enable;
            this.comboBoxWithHeadlineModelNo.Enabled = enable;
            this.textBoxWithHeadlineLength.Enabled = enable;
        }

        /// <summary>
        /// ラジオボタン制御フラグ設定
        /// </summary>
        private void SetEnable()
        {
            // Inputs are enabled only in add mode. While the property setters run, this follows
            // whichever button is checked at that moment.
            if (this.Add == true)
            {
                this.SetEnable(true);
            }
            else
            {
                this.SetEnable(false);
            }
        }

        /// <summary>
        /// ラジオボタン制御
        /// </summary>
        /// <param name="input">呼び出し元判定</param>
        private void radioButtonCheckedChanged(Boolean input, object sender, EventArgs e)
        {
            // Only the move button passes true. For example, with length 1200, a move event saves
            // 1200; if 500 is then typed, the next event from another button writes 1200 back.
            if (input)
            {
                if (!inputLength)
                {
                    inputLength = true;
                    keepLength = this.Length;
                }
            }
            else
            {
                if (inputLength)
                {
                    inputLength = false;
                    this.Length = keepLength;
                }
            }
            SetEnable();
            // Raised for unchecking as well as checking, so listeners can get more than one call
            // for a single switch.
            RadioButtonChanged?.Invoke(this, e);
        }

        public event EventHandler RadioButtonChanged;
        public event EventHandler PanelChanged;

        /// <summary>
        /// 材質一覧取得
        /// </summary>
        public List<String> GetMaterial()
        {
            List<String> retList = new List<string>();
            // Returns the display strings in list order, using ToString on each item; the list is
            // empty when there are no items.
            for (Int32 i = 0; i < this.comboBoxWithHeadlineMaterial.Items.Count; i++)
            {
                retList.Add(this.comboBoxWithHeadlineMaterial.Items[i].ToString());
            }
            return retList;
        }

        /// <summary>
        /// 型番一覧取得
        /// </summary>
        public List<String> GetModelNo()
        {
            List<String> retList = new List<string>();
            for (Int32 i = 0; i < this.comboBoxWithHeadlineModelNo.Items.Count; i++)
            {
                retList.Add(this.comboBoxWithHeadlineModelNo.Items[i].ToString());
            }
            return retList;
        }
        #endregion

        #region イベント受信
        /// <summary>
        /// 追加
        /// </summary>
        private void radioButtonAdd_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires when the button is cleared as well as when it is checked, so
            // this handler also runs when leaving add mode.
            this.radioButtonCheckedChanged(false, sender, e);
        }

        /// <summary>
        /// 移動
        /// </summary>
        private void radioButtonMove_CheckedChanged(object sender, EventArgs e)
        {
            // True means entering, or still in, the mode where the previous length must be saved
            // first.
            this.radioButtonCheckedChanged(true, sender, e);
        }

        /// <summary>
        /// 削除
        /// </summary>
        private void radioButtonDelete_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonCheckedChanged(false, sender, e);
        }

        /// <summary>
        /// 変更
        /// </summary>
        private void radioButtonChange_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonCheckedChanged(false, sender, e);
        }

        /// <summary>
        /// 材質変更
        /// </summary>
        private void comboBoxWithHeadlineMaterial_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps the model list in step with the chosen material, so the indexes read by
            // PartsID refer to that material's models.
            this.SetItemComboBox();
        }

        /// <summary>
        /// 長さ変更
        /// </summary>
        private void textBoxWithHeadlineLength_TextChanged(object sender, EventArgs e)
        {
            // Restoring the saved length also changes the text, but raises PanelChanged only if
            // change mode is checked at that moment.
            if (this.Change == true)
            {
                this.PanelChanged?.Invoke(this, e);
            }
        }
        #endregion
    }
}
