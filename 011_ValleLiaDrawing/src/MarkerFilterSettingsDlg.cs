/*
 * Lets the user narrow which markers are shown by condition, shape, type name and an optional
 * target tree, and turns those choices into either a WHERE-style filter string (GetFilterText) or
 * a MarkerFilterSetting object (GetFilterSetting). When the dialog is shown it fills its controls
 * from the setting passed to SetFilterSetting if there is one, otherwise from application
 * temporary parameters under the "MarkerFilterSettingsDlg." key prefix. On close it writes those
 * parameters back, but only in the second mode, and then raises DialogClosed. Three tri-state
 * group checkboxes summarize their member checkboxes, and the eventSkip flag stops member change
 * events from recomputing a group while a group click sets every member. SetTargetTree and
 * SetFilterSetting feed fields that OnShown reads, so they take effect when called before the
 * dialog is shown.
 */
#region Source

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Drawing
{
    /// <summary>
    /// マーカー絞込み設定ダイアログ
    /// </summary>
    public class MarkerFilterSettingsDlg : Form
    {
        #region Members

        /// <summary>
        /// マーカー状態チェックボックス
        /// </summary>
        private CheckBox conditionOKCheckBox;
        /// <summary>
        /// The individual condition and shape checkboxes all start checked. Each condition box is
        /// wired to EachConditionCheckBox_CheckedChanged and each shape box to
        /// EachShapeCheckBox_CheckedChanged, which keep the matching group checkbox in step.
        /// </summary>
        private CheckBox conditionNGCheckBox;
        private CheckBox conditionConfirmedCheckBox;
        private CheckBox shapePinCheckBox;
        private CheckBox shapeCloudCheckBox;
        private CheckBox shapeArrowCheckBox;
        private CheckBox shapeTextCheckBox;
        private CheckBox shapeNoneCheckBox;
        private CheckBox conditionNoneCheckBox;

        /// <summary>
        /// マーカー種別チェックリストボックス
        /// </summary>
        private ValleLia.Forms.Controls.CheckedListBox typeCheckedListBox;

        /// <summary>
        /// 全クリアボタン
        /// </summary>
        private FlatButton buttonClearAll;

        /// <summary>
        /// 全チェックボタン
        /// </summary>
        private FlatButton buttonSelectAll;

        /// <summary>
        /// マーカー状態チェックボックス
        /// </summary>
        private CheckBox conditionCheckBox;

        /// <summary>
        /// マーカー形状種別チェックボックス
        /// </summary>
        private CheckBox shapeCheckBox;

        /// <summary>
        /// マーカー種別チェックボックス
        /// </summary>
        private CheckBox typeCheckBox;
        private Label label1;
        private Label label2;
        private Label label3;
        /// <summary>
        /// Holds the target tree and its four buttons; its height is what VisibleTargetPanel adds
        /// to or removes from the form.
        /// </summary>
        private System.Windows.Forms.Panel panelTree;
        /// <summary>
        /// InitializeComponent hands the four panel buttons to this tree as its check-all,
        /// uncheck-all, expand-all and collapse-all buttons; this class itself only enables them.
        /// </summary>
        private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeViewTarget;
        private System.Windows.Forms.Label labelCaption;
        private FlatButton checkallButtonTarget;
        private FlatButton uncheckallButtonTarget;
        private FlatButton minusButtonTarget;
        private FlatButton plusButtonTarget;
        /// <summary>
        /// Container created in InitializeComponent and disposed in Dispose(bool).
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// ダイアログ非表示イベント
        /// </summary>
        public event EventHandler DialogClosed = null;

        /// <summary>
        /// マーカー種別名称リスト
        /// </summary>
        private List<string> typeList;

        /// <summary>
        /// イベント抑止フラグ
        /// </summary>
        private bool eventSkip;

        /// <summary>
        /// 絞り込み対象ツリーノード
        /// </summary>
        private TreeNode[] targetNodes;

        /// <summary>
        /// 絞込み設定情報
        /// </summary>
        private MarkerFilterSetting setting;


        #endregion Members


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="typeList">マーカー種別名称リスト</param>
        public MarkerFilterSettingsDlg(List<string> typeList)
        {
            // Becomes true only after every setup step has run; if any step throws, the finally
            // block disposes the half-built form and the exception still propagates to the caller.
            bool success = false;

            try
            {

                InitializeComponent();

                // Runs after InitializeComponent because the font setup needs the controls to
                // already exist.
                Application.DpiHelper.SetupDefaultFont(this);

                //マーカー種別名称リスト設定
                this.typeList = typeList;

                //絞り込み対象を非表示にしておく
                VisibleTargetPanel = false;

                // Reached only when nothing above threw, so the finally block leaves the form
                // alive.
                success = true;
            }
            finally
            {
                // Disposing here does not swallow the exception; it only releases the form before
                // the exception leaves the constructor.
                if (!success)
                {
                    //終了する場合フォームをDisposeする（Closingイベントや
                    //Closedイベント等のハンドラのモーダレス実行対策）
                    Dispose();
                }
            }
        }

        /// <summary>
        /// 使用中のリソースを解放する
        /// </summary>
        /// <param name="disposing">マネージリソースを解放する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose; the base class still
            // runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region ANCHOR Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerFilterSettingsDlg));
            this.conditionOKCheckBox = new System.Windows.Forms.CheckBox();
            this.conditionNGCheckBox = new System.Windows.Forms.CheckBox();
            this.conditionConfirmedCheckBox = new System.Windows.Forms.CheckBox();
            this.conditionNoneCheckBox = new System.Windows.Forms.CheckBox();
            this.shapePinCheckBox = new System.Windows.Forms.CheckBox();
            this.shapeCloudCheckBox = new System.Windows.Forms.CheckBox();
            this.shapeArrowCheckBox = new System.Windows.Forms.CheckBox();
            this.shapeTextCheckBox = new System.Windows.Forms.CheckBox();
            this.shapeNoneCheckBox = new System.Windows.Forms.CheckBox();
            this.typeCheckedListBox = new ValleLia.Forms.Controls.CheckedListBox();
            this.buttonClearAll = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSelectAll = new ValleLia.Forms.Controls.FlatButton();
            this.conditionCheckBox = new System.Windows.Forms.CheckBox();
            this.shapeCheckBox = new System.Windows.Forms.CheckBox();
            this.typeCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panelTree = new System.Windows.Forms.Panel();
            this.checkallButtonTarget = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButtonTarget = new ValleLia.Forms.Controls.FlatButton();
            this.minusButtonTarget = new ValleLia.Forms.Controls.FlatButton();
            this.plusButtonTarget = new ValleLia.Forms.Controls.FlatButton();
            this.labelCaption = new System.Windows.Forms.Label();
            this.treeViewTarget = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.panelTree.SuspendLayout();
            this.SuspendLayout();
            //
            // conditionOKCheckBox
            //
            resources.ApplyResources(this.conditionOKCheckBox, "conditionOKCheckBox");
            this.conditionOKCheckBox.Checked = true;
            this.conditionOKCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.conditionOKCheckBox.Name = "conditionOKCheckBox";
            this.conditionOKCheckBox.UseVisualStyleBackColor = true;
            this.conditionOKCheckBox.CheckedChanged += new System.EventHandler(this.EachConditionCheckBox_CheckedChanged);
            //
            // conditionNGCheckBox
            //
            resources.ApplyResources(this.conditionNGCheckBox, "conditionNGCheckBox");
            this.conditionNGCheckBox.Checked = true;
            this.conditionNGCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.conditionNGCheckBox.Name = "conditionNGCheckBox";
            this.conditionNGCheckBox.UseVisualStyleBackColor = true;
            this.conditionNGCheckBox.CheckedChanged += new System.EventHandler(this.EachConditionCheckBox_CheckedChanged);
            //
            // conditionConfirmedCheckBox
            //
            resources.ApplyResources(this.conditionConfirmedCheckBox, "conditionConfirmedCheckBox");
            this.conditionConfirmedCheckBox.Checked = true;
            this.conditionConfirmedCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.conditionConfirmedCheckBox.Name = "conditionConfirmedCheckBox";
            this.conditionConfirmedCheckBox.UseVisualStyleBackColor = true;
            this.conditionConfirmedCheckBox.CheckedChanged += new System.EventHandler(this.EachConditionCheckBox_CheckedChanged);
            //
            // conditionNoneCheckBox
            //
            resources.ApplyResources(this.conditionNoneCheckBox, "conditionNoneCheckBox");
            this.conditionNoneCheckBox.Checked = true;
            this.conditionNoneCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.conditionNoneCheckBox.Name = "conditionNoneCheckBox";
            this.conditionNoneCheckBox.UseVisualStyleBackColor = true;
            this.conditionNoneCheckBox.CheckedChanged += new System.EventHandler(this.EachConditionCheckBox_CheckedChanged);
            //
            // shapePinCheckBox
            //
            resources.ApplyResources(this.shapePinCheckBox, "shapePinCheckBox");
            this.shapePinCheckBox.Checked = true;
            this.shapePinCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.shapePinCheckBox.Name = "shapePinCheckBox";
            this.shapePinCheckBox.UseVisualStyleBackColor = true;
            this.shapePinCheckBox.CheckedChanged += new System.EventHandler(this.EachShapeCheckBox_CheckedChanged);
            //
            // shapeCloudCheckBox
            //
            resources.ApplyResources(this.shapeCloudCheckBox, "shapeCloudCheckBox");
            this.shapeCloudCheckBox.Checked = true;
            this.shapeCloudCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.shapeCloudCheckBox.Name = "shapeCloudCheckBox";
            this.shapeCloudCheckBox.UseVisualStyleBackColor = true;
            this.shapeCloudCheckBox.CheckedChanged += new System.EventHandler(this.EachShapeCheckBox_CheckedChanged);
            //
            // shapeArrowCheckBox
            //
            resources.ApplyResources(this.shapeArrowCheckBox, "shapeArrowCheckBox");
            this.shapeArrowCheckBox.Checked = true;
            this.shapeArrowCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.shapeArrowCheckBox.Name = "shapeArrowCheckBox";
            this.shapeArrowCheckBox.UseVisualStyleBackColor = true;
            this.shapeArrowCheckBox.CheckedChanged += new System.EventHandler(this.EachShapeCheckBox_CheckedChanged);
            //
            // shapeTextCheckBox
            //
            resources.ApplyResources(this.shapeTextCheckBox, "shapeTextCheckBox");
            this.shapeTextCheckBox.Checked = true;
            this.shapeTextCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.shapeTextCheckBox.Name = "shapeTextCheckBox";
            this.shapeTextCheckBox.UseVisualStyleBackColor = true;
            this.shapeTextCheckBox.CheckedChanged += new System.EventHandler(this.EachShapeCheckBox_CheckedChanged);
            //
            // shapeNoneCheckBox
            //
            resources.ApplyResources(this.shapeNoneCheckBox, "shapeNoneCheckBox");
            this.shapeNoneCheckBox.Checked = true;
            this.shapeNoneCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.shapeNoneCheckBox.Name = "shapeNoneCheckBox";
            this.shapeNoneCheckBox.UseVisualStyleBackColor = true;
            this.shapeNoneCheckBox.CheckedChanged += new System.EventHandler(this.EachShapeCheckBox_CheckedChanged);
            //
            // typeCheckedListBox
            //
            resources.ApplyResources(this.typeCheckedListBox, "typeCheckedListBox");
            this.typeCheckedListBox.MultiSelectMode = false;
            this.typeCheckedListBox.Name = "typeCheckedListBox";
            this.typeCheckedListBox.CheckBoxClick += new System.EventHandler(this.TypeCheckedListBox_CheckBoxClick);
            //
            // buttonClearAll
            //
            resources.ApplyResources(this.buttonClearAll, "buttonClearAll");
            this.buttonClearAll.FlatStyle = false;
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonClearAll.TextSingleLine = true;
            this.buttonClearAll.ButtonClick += new System.EventHandler(this.ButtonClearAll_ButtonClick);
            //
            // buttonSelectAll
            //
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.buttonSelectAll.FlatStyle = false;
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSelectAll.TextSingleLine = true;
            this.buttonSelectAll.ButtonClick += new System.EventHandler(this.ButtonSelectAll_ButtonClick);
            //
            // conditionCheckBox
            //
            resources.ApplyResources(this.conditionCheckBox, "conditionCheckBox");
            this.conditionCheckBox.AutoCheck = false;
            this.conditionCheckBox.Checked = true;
            this.conditionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.conditionCheckBox.Name = "conditionCheckBox";
            this.conditionCheckBox.ThreeState = true;
            this.conditionCheckBox.UseVisualStyleBackColor = true;
            this.conditionCheckBox.Click += new System.EventHandler(this.ConditionCheckBox_Click);
            //
            // shapeCheckBox
            //
            resources.ApplyResources(this.shapeCheckBox, "shapeCheckBox");
            this.shapeCheckBox.AutoCheck = false;
            this.shapeCheckBox.Checked = true;
            this.shapeCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.shapeCheckBox.Name = "shapeCheckBox";
            this.shapeCheckBox.ThreeState = true;
            this.shapeCheckBox.UseVisualStyleBackColor = true;
            this.shapeCheckBox.Click += new System.EventHandler(this.ShapeCheckBox_Click);
            //
            // typeCheckBox
            //
            resources.ApplyResources(this.typeCheckBox, "typeCheckBox");
            this.typeCheckBox.AutoCheck = false;
            this.typeCheckBox.Checked = true;
            this.typeCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.typeCheckBox.Name = "typeCheckBox";
            this.typeCheckBox.ThreeState = true;
            this.typeCheckBox.UseVisualStyleBackColor = true;
            this.typeCheckBox.Click += new System.EventHandler(this.TypeCheckBox_Click);
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.SystemColors.ControlText;
            this.label1.Name = "label1";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.SystemColors.ControlText;
            this.label2.Name = "label2";
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.SystemColors.ControlText;
            this.label3.Name = "label3";
            //
            // panelTree
            //
            resources.ApplyResources(this.panelTree, "panelTree");
            this.panelTree.Controls.Add(this.checkallButtonTarget);
            this.panelTree.Controls.Add(this.uncheckallButtonTarget);
            this.panelTree.Controls.Add(this.minusButtonTarget);
            this.panelTree.Controls.Add(this.plusButtonTarget);
            this.panelTree.Controls.Add(this.labelCaption);
            this.panelTree.Controls.Add(this.treeViewTarget);
            this.panelTree.Name = "panelTree";
            //
            // checkallButtonTarget
            //
            resources.ApplyResources(this.checkallButtonTarget, "checkallButtonTarget");
            this.checkallButtonTarget.FlatStyle = false;
            this.checkallButtonTarget.Name = "checkallButtonTarget";
            this.checkallButtonTarget.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButtonTarget.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            //
            // uncheckallButtonTarget
            //
            resources.ApplyResources(this.uncheckallButtonTarget, "uncheckallButtonTarget");
            this.uncheckallButtonTarget.FlatStyle = false;
            this.uncheckallButtonTarget.Name = "uncheckallButtonTarget";
            this.uncheckallButtonTarget.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButtonTarget.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            //
            // minusButtonTarget
            //
            resources.ApplyResources(this.minusButtonTarget, "minusButtonTarget");
            this.minusButtonTarget.ButtonImageKey = "FolderMinus";
            this.minusButtonTarget.FlatStyle = false;
            this.minusButtonTarget.Name = "minusButtonTarget";
            this.minusButtonTarget.ShowImage = true;
            this.minusButtonTarget.ShowText = false;
            this.minusButtonTarget.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButtonTarget.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            //
            // plusButtonTarget
            //
            resources.ApplyResources(this.plusButtonTarget, "plusButtonTarget");
            this.plusButtonTarget.ButtonImageKey = "FolderPlus";
            this.plusButtonTarget.FlatStyle = false;
            this.plusButtonTarget.Name = "plusButtonTarget";
            this.plusButtonTarget.ShowImage = true;
            this.plusButtonTarget.ShowText = false;
            this.plusButtonTarget.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButtonTarget.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            //
            // labelCaption
            //
            resources.ApplyResources(this.labelCaption, "labelCaption");
            this.labelCaption.Name = "labelCaption";
            //
            // treeViewTarget
            //
            resources.ApplyResources(this.treeViewTarget, "treeViewTarget");
            this.treeViewTarget.CheckAllButton = this.checkallButtonTarget;
            this.treeViewTarget.CollapseAllButton = this.minusButtonTarget;
            this.treeViewTarget.ExpandAllButton = this.plusButtonTarget;
            this.treeViewTarget.Name = "treeViewTarget";
            this.treeViewTarget.UncheckAllButton = this.uncheckallButtonTarget;
            //
            // MarkerFilterSettingsDlg
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.panelTree);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.typeCheckBox);
            this.Controls.Add(this.shapeCheckBox);
            this.Controls.Add(this.conditionCheckBox);
            this.Controls.Add(this.buttonClearAll);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.typeCheckedListBox);
            this.Controls.Add(this.shapeNoneCheckBox);
            this.Controls.Add(this.shapeTextCheckBox);
            this.Controls.Add(this.shapeArrowCheckBox);
            this.Controls.Add(this.shapeCloudCheckBox);
            this.Controls.Add(this.shapePinCheckBox);
            this.Controls.Add(this.conditionNoneCheckBox);
            this.Controls.Add(this.conditionConfirmedCheckBox);
            this.Controls.Add(this.conditionNGCheckBox);
            this.Controls.Add(this.conditionOKCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MarkerFilterSettingsDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panelTree.ResumeLayout(false);
            this.panelTree.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// 絞り込みターゲットパネルの表示状態
        /// </summary>
        public bool VisibleTargetPanel
        {
            // WinForms reports Visible as false while a parent is not visible, so before the form
            // is shown this can read false even if the panel was never hidden.
            get
            {
                return panelTree.Visible;
            }
            set
            {
                //値に変更がない場合は、何もしない
                if (panelTree.Created && panelTree.Visible == value)
                {
                    return;
                }

                // Layout is suspended so the height change and every Top change land in one pass.
                // ResumeLayout(false) then skips forcing an immediate layout.
                SuspendLayout();

                int h;

                if (value)
                {
                    //ツリービューが非表示に設定されている場合は表示にする。
                    panelTree.Visible = true;

                    //表示するパネルの高さを取得する
                    h = panelTree.Height;
                }
                else
                {
                    panelTree.Visible = false;

                    // A negative offset shrinks the form and moves every control up by the panel's
                    // height.
                    h = -panelTree.Height;
                }

                // Example: with a panel 120 pixels high, showing it adds 120 to the form height
                // and moves every control down by 120, and hiding it reverses both changes.
                Height += h;

                foreach (Control c in Controls)
                {
                    // The panel moves with everything else, so the controls keep their positions
                    // relative to each other.
                    c.Top += h;
                }

                ResumeLayout(false);
            }
        }

        /// <summary>
        /// ダイアログ起動イベント処理
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnShown(EventArgs e)
        {
            // The form registers itself with FormManager and loads the checkbox images only when
            // shown, not when constructed.
            base.OnShown(e);

            //フォームを管理するリストに情報を保存する
            Application.FormManager.AddDropDown(this);

            //マーカー状態のイメージ設定
            conditionOKCheckBox.Image = Application.Images.GetOther("MarkerButtonImageOK_ON" + "_Small");
            conditionNGCheckBox.Image = Application.Images.GetOther("MarkerButtonImageNG_ON" + "_Small");
            conditionConfirmedCheckBox.Image = Application.Images.GetOther("MarkerButtonImageConfirmed_ON" + "_Small");

            //マーカー種別のイメージ設定
            shapePinCheckBox.Image = Application.Images.GetSmallIcon("Cmd.General.PinCreate");
            shapeCloudCheckBox.Image = Application.Images.GetSmallIcon("Cmd.General.CloudMarkCreate");
            shapeArrowCheckBox.Image = Application.Images.GetSmallIcon("Cmd.General.LineArrowedCreate");
            shapeTextCheckBox.Image = Application.Images.GetSmallIcon("Cmd.General.TextCreate.Text");

            // An explicit setting, set through SetFilterSetting, takes priority. Without one, the
            // last state saved in temporary parameters is restored, and the target tree is not
            // filled.
            if (setting != null)
            {
                //該当フィルタ設定情報が明示的に設定されている場合
                InitializeControlStatesByFilterSetting();
            }
            else
            {
                //テンポラリパラメータから制御状態を取得
                GetControlStatesFromTemporaryParameters();
            }
        }

        /// <summary>
        /// ダイアログ終了イベント処理
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnClosed(EventArgs e)
        {
            // The form unregisters itself from FormManager, which mirrors the AddDropDown call in
            // OnShown.
            base.OnClosed(e);

            //フォーム管理リストから情報を削除する
            Application.FormManager.Remove(this);

            // State is written back only in temporary-parameter mode, so a dialog opened with an
            // explicit setting leaves the shared temporary state untouched.
            if (setting == null)
            {
                //テンポラリパラメータに制御状態を設定
                SetControlStatesToTemporaryParameters();
            }

            //ダイアログ非表示イベントを発生させる
            if (DialogClosed != null)
            {
                // Handlers receive null as the EventArgs and must not dereference it.
                DialogClosed(this, null);
            }
        }

        /// <summary>
        /// コマンドキーの処理
        /// </summary>
        /// <param name="msg">処理するWindowsメッセージ。</param>
        /// <param name="keyData">処理するキーを表す Keys 値のひとつ。</param>
        /// <returns>キー メッセージが処理された場合は true。それ以外の場合は false。</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            //返値
            bool ret;


            // The form has no control box, so Escape is the keyboard way to close it. Returning
            // true stops further processing of the key.
            if (keyData == Keys.Escape)
            {
                //Escキーの場合は、ダイアログを閉じる

                Close();
                ret = true;

            }
            else
            {
                //それ以外の場合は親クラスの処理をコールする
                ret = base.ProcessCmdKey(ref msg, keyData);

            }

            return ret;
        }

        /// <summary>
        /// テンポラリパラメータの値をクリア
        /// </summary>
        public static void Clear()
        {
            //共通のキー部分
            string key = typeof(MarkerFilterSettingsDlg).Name + ".";

            //指定開始文字列のキー群を削除
            Application.TemporaryParameters.RemoveStartsWith(key);
        }

        /// <summary>
        /// マーカーフィルタ文字列を取得する
        /// </summary>
        public string GetFilterText()
        {
            //返値
            string whereText;

            //マーカー状態WHERE文テキスト
            string conditionFilter = " Condition_Filter = '' ";

            // Each group starts with a term that matches an empty value, so every checked box can
            // simply append "OR ...". Rows with an empty Condition_Filter therefore pass this
            // group even when no condition box is checked.
            if (conditionOKCheckBox.Checked)
            {
                // Example: with only OK and NG checked the group reads " Condition_Filter = '' OR
                // Condition_Filter = '<OK text>' OR Condition_Filter = '<NG text>' ", where each
                // text comes from ConditionTypes ToString.
                conditionFilter += "OR Condition_Filter = '" +
                    MarkerComment.ConditionTypes.OK.ToString() + "' ";
            }

            if (conditionNGCheckBox.Checked)
            {
                conditionFilter += "OR Condition_Filter = '" +
                    MarkerComment.ConditionTypes.NG.ToString() + "' ";
            }

            if (conditionConfirmedCheckBox.Checked)
            {
                conditionFilter += "OR Condition_Filter = '" +
                    MarkerComment.ConditionTypes.Confirmed.ToString() + "' ";
            }

            if (conditionNoneCheckBox.Checked)
            {
                conditionFilter += "OR Condition_Filter = '" +
                    MarkerComment.ConditionTypes.None.ToString() + "' ";
            }

            //マーカー形状種別WHERE文テキスト
            string shapeTypeFilter = " ShapeType_Filter = '' ";

            // Shape terms use LIKE with wildcards on both sides, so a ShapeType_Filter value
            // matches if it contains "Pin" anywhere. With every shape box cleared, only rows with
            // an empty ShapeType_Filter pass.
            if (shapePinCheckBox.Checked)
            {
                shapeTypeFilter = shapeTypeFilter + "OR ShapeType_Filter like '%Pin%' ";
            }

            if (shapeCloudCheckBox.Checked)
            {
                shapeTypeFilter = shapeTypeFilter + "OR ShapeType_Filter like '%Cloud%' ";
            }

            if (shapeArrowCheckBox.Checked)
            {
                shapeTypeFilter = shapeTypeFilter + "OR ShapeType_Filter like '%Arrow%' ";
            }

            if (shapeTextCheckBox.Checked)
            {
                shapeTypeFilter = shapeTypeFilter + "OR ShapeType_Filter like '%Text%' ";
            }

            if (shapeNoneCheckBox.Checked)
            {
                shapeTypeFilter = shapeTypeFilter + "OR ShapeType_Filter like '%None%' ";
            }

            //マーカー種別WHERE文テキスト
            string typeFilter = " Type_Filter IS NULL ";

            // Only items that are fully Checked add a term; Indeterminate and Unchecked items are
            // left out. The seed term lets rows whose Type_Filter is NULL always pass.
            for (int i = 0; i < typeCheckedListBox.Items.Count; ++i)
            {
                if (typeCheckedListBox.get_ItemCheckState(i) == CheckState.Checked)
                {
                    // Single quotes in the item text are doubled, so a type named A'B becomes
                    // 'A''B' inside the literal.
                    typeFilter += "OR Type_Filter = '" +
                        typeCheckedListBox.get_ItemText(i).Replace("'", "''") + "' ";
                }
            }

            //WHERE文テキストにして返す
            whereText = "(" + conditionFilter + ") AND (" + shapeTypeFilter + ") AND (" + typeFilter + ")";

            // The result has the form "(condition terms) AND (shape terms) AND (type terms)", so a
            // row must pass all three groups.
            return whereText;
        }

        /// <summary>
        /// フィルタ設定に準拠して、制御状態を初期化する
        /// </summary>
        public void InitializeControlStatesByFilterSetting()
        {
            //ツリービューを一旦クリアする
            treeViewTarget.Nodes.Clear();

            //カスタムツリー情報から図面一覧ツリーを再構成
            if (targetNodes != null)
            {
                // These are the clones built by SetTargetTree. The earlier Nodes.Clear detaches
                // them, so this method can add them again on a later call.
                treeViewTarget.Nodes.AddRange(targetNodes);
                if (treeViewTarget.Nodes.Count > 0)
                {
                    // Every node is unchecked before the saved states are applied, so nodes with
                    // no entry in the setting end up unchecked.
                    treeViewTarget.ExpandAll();
                    treeViewTarget.SetCheckBoxOfAll(false);
                    treeViewTarget.Nodes[0].EnsureVisible();
                    // The tree buttons are enabled here when the tree has nodes; this method never
                    // disables them.
                    checkallButtonTarget.Enabled = true;
                    uncheckallButtonTarget.Enabled = true;
                    plusButtonTarget.Enabled = true;
                    minusButtonTarget.Enabled = true;
                }
            }

            //該当絞り込み対象情報を適用する
            LoadTargetNodeStatusFromSetting(treeViewTarget.Nodes);

            //該当マーカー状態情報を適用する
            conditionOKCheckBox.Checked = setting.HasCondition(MarkerFilterSetting.ConditionFlags.OK);
            // This method reads setting without a null check, so the caller must set it first;
            // OnShown calls it only when setting is not null.
            conditionNGCheckBox.Checked = setting.HasCondition(MarkerFilterSetting.ConditionFlags.NG);
            conditionConfirmedCheckBox.Checked = setting.HasCondition(MarkerFilterSetting.ConditionFlags.Confirmed);
            // Each assignment can raise CheckedChanged and recompute the group box. CheckedChanged
            // does not fire when the value is unchanged, so the explicit SetConditionCheckBoxState
            // call below is still needed to set the group state.
            conditionNoneCheckBox.Checked = setting.HasCondition(MarkerFilterSetting.ConditionFlags.None);

            //状態チェックボックス表示状態
            SetConditionCheckBoxState();

            //該当マーカー形状情報を適用する
            shapePinCheckBox.Checked = setting.HasShape(MarkerFilterSetting.ShapeFlags.Pin);
            shapeCloudCheckBox.Checked = setting.HasShape(MarkerFilterSetting.ShapeFlags.Cloud);
            shapeArrowCheckBox.Checked = setting.HasShape(MarkerFilterSetting.ShapeFlags.Arrow);
            shapeTextCheckBox.Checked = setting.HasShape(MarkerFilterSetting.ShapeFlags.Text);
            // The same rule applies to shapes: the explicit SetShapeCheckBoxState call below
            // settles the group box even when none of these assignments changed a value.
            shapeNoneCheckBox.Checked = setting.HasShape(MarkerFilterSetting.ShapeFlags.None);

            //形状チェックボックス表示状態
            SetShapeCheckBoxState();

            //該当マーカー種別情報を適用する
            Dictionary<string, CheckState> typeStatus = setting.GetTypeListStatus(typeList);
            // GetTypeListStatus receives the constructor's type list and returns the state for
            // each name. Its keys become the list-box items, in dictionary enumeration order.
            foreach (string typeText in typeStatus.Keys)
            {
                typeCheckedListBox.Add(typeText, typeStatus[typeText]);
            }

            //種別チェックボックス表示状態
            SetTypeCheckBoxState();
        }

        /// <summary>
        /// 制御状態に準拠して、該当フィルタ設定情報を返却
        /// </summary>
        /// <returns>該当フィルタ設定情報</returns>
        public MarkerFilterSetting GetFilterSetting()
        {
            //該当フィルタ設定情報を生成
            MarkerFilterSetting setting = new MarkerFilterSetting();

            //該当絞り込み対象情報を設定する
            setting.Clear();
            // The local setting shadows the field, so this builds a new object from the current
            // controls and leaves the field's contents alone. The tree is saved first, into a
            // cleared object.
            SaveTargetNodeStatusToSetting(setting, treeViewTarget.Nodes);

            //該当マーカー状態情報を設定する
            if (conditionOKCheckBox.Checked)
            {
                setting.SetCondition(MarkerFilterSetting.ConditionFlags.OK);
            }
            if (conditionNGCheckBox.Checked)
            {
                setting.SetCondition(MarkerFilterSetting.ConditionFlags.NG);
            }
            if (conditionConfirmedCheckBox.Checked)
            {
                setting.SetCondition(MarkerFilterSetting.ConditionFlags.Confirmed);
            }
            if (conditionNoneCheckBox.Checked)
            {
                setting.SetCondition(MarkerFilterSetting.ConditionFlags.None);
            }

            //該当マーカー形状情報を設定する
            if (shapePinCheckBox.Checked)
            {
                setting.SetShape(MarkerFilterSetting.ShapeFlags.Pin);
            }
            if (shapeCloudCheckBox.Checked)
            {
                setting.SetShape(MarkerFilterSetting.ShapeFlags.Cloud);
            }
            if (shapeArrowCheckBox.Checked)
            {
                setting.SetShape(MarkerFilterSetting.ShapeFlags.Arrow);
            }
            if (shapeTextCheckBox.Checked)
            {
                setting.SetShape(MarkerFilterSetting.ShapeFlags.Text);
            }
            if (shapeNoneCheckBox.Checked)
            {
                setting.SetShape(MarkerFilterSetting.ShapeFlags.None);
            }

            //該当マーカー種別情報を設定する
            for (int i = 0; i < typeCheckedListBox.Items.Count; ++i)
            {
                // The key comes from the item value, while GetFilterText and the temporary
                // parameters use the item text.
                string typeText = typeCheckedListBox.get_ItemValue(i).ToString();
                // An Indeterminate item is stored as false, just like an Unchecked one.
                bool check = (typeCheckedListBox.get_ItemCheckState(i) == CheckState.Checked) ? true : false;

                setting.AddTypeText(typeText, check);
            }

            // The result reflects the controls at the moment of the call, so it can be taken
            // before or after the dialog closes.
            return setting;
        }

        /// <summary>
        /// Stores a Clone of the given setting in the field that OnShown and OnClosed check.
        /// Passing null switches both back to temporary-parameter mode.
        /// </summary>
        public void SetFilterSetting(MarkerFilterSetting setting)
        {
            //該当フィルタ設定情報をコピーして保存する
            this.setting = (setting != null) ? setting.Clone() : null;
        }

        /// <summary>
        /// Prepares the nodes that InitializeControlStatesByFilterSetting will show. Each root is
        /// cloned, and duplicate titles are then removed from the clone. Passing null leaves the
        /// tree empty the next time it is rebuilt.
        /// </summary>
        public void SetTargetTree(TreeNode[] nodes)
        {
            //カスタムツリー情報が指定されている場合
            if (nodes != null)
            {
                //カスタムツリー情報を複製する
                List<TreeNode> nodeList = new List<TreeNode>();
                // A nodes array of length zero leaves an empty targetNodes array, not null, so the
                // tree is cleared and the buttons are not enabled.
                for (int i = 0; i < nodes.Length; ++i)
                {
                    // TreeNode.Clone copies the node and its subtree, so the caller's nodes are
                    // not attached to this dialog's tree and the pruning below does not touch
                    // them.
                    TreeNode node = (TreeNode)nodes[i].Clone();
                    // Pruning starts at the root's children. In the detached clone the root is
                    // Level 0, so Level 2 nodes are its grandchildren.
                    RemoveSameTitleNode(node.Nodes);
                    nodeList.Add(node);
                }
                targetNodes = nodeList.ToArray();
            }
            else
            {
                targetNodes = null;
            }

        }

        /// <summary>
        /// テンポラリパラメータから制御状態を取得
        /// </summary>
        private void GetControlStatesFromTemporaryParameters()
        {
            // Every read supplies a default of true, or Checked, so the first time the dialog is
            // shown everything starts checked.
            string key;

            //マーカー状態のテンポラリパラメータを取得
            key = "MarkerFilterSettingsDlg.ConditionOKCheckBox.Checked";
            conditionOKCheckBox.Checked = Application.TemporaryParameters.GetBoolean(key, true);

            //マーカー状態のテンポラリパラメータを取得
            key = "MarkerFilterSettingsDlg.ConditionNGCheckBox.Checked";
            conditionNGCheckBox.Checked = Application.TemporaryParameters.GetBoolean(key, true);

            //マーカー状態のテンポラリパラメータを取得
            key = "MarkerFilterSettingsDlg.ConditionComfirmedCheckBox.Checked";
            // The key is spelled "Comfirmed", and SetControlStatesToTemporaryParameters uses the
            // same spelling. Both strings must stay identical or the saved value will not be
            // found.
            conditionConfirmedCheckBox.Checked = Application.TemporaryParameters.GetBoolean(key, true);

            //マーカー状態のテンポラリパラメータを取得
            key = "MarkerFilterSettingsDlg.ConditionNoneCheckBox.Checked";
            conditionNoneCheckBox.Checked = Application.TemporaryParameters.GetBoolean(key, true);

            //状態チェックボックスの状態を設定
            SetConditionCheckBoxState();

            //マーカー形状種別のテンポラリパラメータを取得
            key = "MarkerFilterSettingsDlg.ShapePinCheckBox.Checked";
            shapePinCheckBox.Checked = Application.TemporaryParameters.GetBoolean(key, true);

            //マーカー形状種別のテンポラリパラメータを取得
            key = "MarkerFilterSettingsDlg.ShapeCloudCheckBox.Checked";
            shapeCloudCheckBox.Checked = Application.TemporaryParameters.GetBoolean(key, true);

            //マーカー形状種別のテンポラリパラメータを取得
            key = "MarkerFilterSettingsDlg.ShapeArrowCheckBox.Checked";
            shapeArrowCheckBox.Checked = Application.TemporaryParameters.GetBoolean(key, true);

            //マーカー形状種別のテンポラリパラメータを取得
            key = "MarkerFilterSettingsDlg.ShapeTextCheckBox.Checked";
            shapeTextCheckBox.Checked = Application.TemporaryParameters.GetBoolean(key, true);

            //マーカー形状種別のテンポラリパラメータを取得
            key = "MarkerFilterSettingsDlg.ShapeNoneCheckBox.Checked";
            shapeNoneCheckBox.Checked = Application.TemporaryParameters.GetBoolean(key, true);

            //形状チェックボックスの状態を設定
            SetShapeCheckBoxState();

            //マーカー種別名称リスト
            foreach (string typeText in typeList)
            {
                //マーカー種別のテンポラリパラメータを取得
                key = "MarkerFilterSettingsDlg.Type." + typeText;
                // The state is read back as a CheckState name with Checked as the default. Only
                // names in typeList are restored, and stored entries for other names stay in the
                // parameters unused.
                CheckState check = Application.TemporaryParameters.GetEnum(key, CheckState.Checked);
                // Items are added in typeList order.
                typeCheckedListBox.Add(typeText, check);
            }

            //種別チェックボックスの状態を設定
            SetTypeCheckBoxState();
        }

        /// <summary>
        /// テンポラリパラメータに制御状態を設定
        /// </summary>
        private void SetControlStatesToTemporaryParameters()
        {

            //マーカー状態のテンポラリパラメータを設定
            string key = "MarkerFilterSettingsDlg.ConditionOKCheckBox.Checked";
            // Key names here must match GetControlStatesFromTemporaryParameters one for one, and
            // every key must start with the prefix that Clear removes.
            Application.TemporaryParameters.set_Boolean(key, conditionOKCheckBox.Checked);

            //マーカー状態のテンポラリパラメータを設定
            key = "MarkerFilterSettingsDlg.ConditionNGCheckBox.Checked";
            Application.TemporaryParameters.set_Boolean(key, conditionNGCheckBox.Checked);

            //マーカー状態のテンポラリパラメータを設定
            key = "MarkerFilterSettingsDlg.ConditionComfirmedCheckBox.Checked";
            Application.TemporaryParameters.set_Boolean(key, conditionConfirmedCheckBox.Checked);

            //マーカー状態のテンポラリパラメータを設定
            key = "MarkerFilterSettingsDlg.ConditionNoneCheckBox.Checked";
            Application.TemporaryParameters.set_Boolean(key, conditionNoneCheckBox.Checked);

            //マーカー形状種別のテンポラリパラメータを設定
            key = "MarkerFilterSettingsDlg.ShapePinCheckBox.Checked";
            Application.TemporaryParameters.set_Boolean(key, shapePinCheckBox.Checked);

            //マーカー形状種別のテンポラリパラメータを設定
            key = "MarkerFilterSettingsDlg.ShapeCloudCheckBox.Checked";
            Application.TemporaryParameters.set_Boolean(key, shapeCloudCheckBox.Checked);

            //マーカー形状種別のテンポラリパラメータを設定
            key = "MarkerFilterSettingsDlg.ShapeArrowCheckBox.Checked";
            Application.TemporaryParameters.set_Boolean(key, shapeArrowCheckBox.Checked);

            //マーカー形状種別のテンポラリパラメータを設定
            key = "MarkerFilterSettingsDlg.ShapeTextCheckBox.Checked";
            Application.TemporaryParameters.set_Boolean(key, shapeTextCheckBox.Checked);

            //マーカー形状種別のテンポラリパラメータを設定
            key = "MarkerFilterSettingsDlg.ShapeNoneCheckBox.Checked";
            Application.TemporaryParameters.set_Boolean(key, shapeNoneCheckBox.Checked);

            // Each type's state is stored as its CheckState name, for example "Indeterminate", so
            // GetEnum can parse it back on the next show.
            for (int i = 0; i < typeCheckedListBox.Items.Count; ++i)
            {
                //マーカー種別のテンポラリパラメータを設定
                key = "MarkerFilterSettingsDlg.Type." + typeCheckedListBox.get_ItemText(i);
                int check = (int)typeCheckedListBox.get_ItemCheckState(i);
                Application.TemporaryParameters.set_String(key, ((CheckState)check).ToString());
            }
        }

        /// <summary>
        /// 状態4つのチェック状態からチェックボックスの状態を設定する
        /// </summary>
        private void SetConditionCheckBoxState()
        {
            // Example: with OK and NG checked and Confirmed and None unchecked, both flags are
            // false, so the group box becomes Indeterminate.
            bool allChecked = (conditionOKCheckBox.Checked && conditionNGCheckBox.Checked &&
                conditionConfirmedCheckBox.Checked && conditionNoneCheckBox.Checked);

            bool allUnchecked = (!conditionOKCheckBox.Checked && !conditionNGCheckBox.Checked &&
                !conditionConfirmedCheckBox.Checked && !conditionNoneCheckBox.Checked);

            if (allChecked)
            {
                conditionCheckBox.CheckState = CheckState.Checked;
            }
            else if (allUnchecked)
            {
                conditionCheckBox.CheckState = CheckState.Unchecked;
            }
            else
            {
                conditionCheckBox.CheckState = CheckState.Indeterminate;
            }
        }

        /// <summary>
        /// 形状5つのチェック状態からチェックボックスの状態を設定する
        /// </summary>
        private void SetShapeCheckBoxState()
        {
            // The same rule applies over five boxes: all checked gives Checked, none checked gives
            // Unchecked, and any mix gives Indeterminate.
            bool allChecked = (shapePinCheckBox.Checked && shapeCloudCheckBox.Checked &&
                shapeArrowCheckBox.Checked && shapeTextCheckBox.Checked && shapeNoneCheckBox.Checked);

            bool allUnchecked = (!shapePinCheckBox.Checked && !shapeCloudCheckBox.Checked &&
                !shapeArrowCheckBox.Checked && !shapeTextCheckBox.Checked && !shapeNoneCheckBox.Checked);

            if (allChecked)
            {
                shapeCheckBox.CheckState = CheckState.Checked;
            }
            else if (allUnchecked)
            {
                shapeCheckBox.CheckState = CheckState.Unchecked;
            }
            else
            {
                shapeCheckBox.CheckState = CheckState.Indeterminate;
            }
        }

        /// <summary>
        /// 種別のチェック状態からチェックボックスの状態を設定する
        /// </summary>
        private void SetTypeCheckBoxState()
        {
            // Both flags start true, and an Indeterminate item clears neither. An empty list
            // therefore gives Checked, and a list of Checked and Indeterminate items also gives
            // Checked.
            bool allChecked = true;
            bool allUnchecked = true;

            for (int i = 0; i < typeCheckedListBox.Items.Count; ++i)
            {
                switch (typeCheckedListBox.get_ItemCheckState(i))
                {
                    //チェックあり
                    case CheckState.Checked:
                        allUnchecked = false;
                        break;
                    //チェックなし
                    case CheckState.Unchecked:
                        allChecked = false;
                        break;
                }
            }

            if (allChecked)
            {
                typeCheckBox.CheckState = CheckState.Checked;
            }
            else if (allUnchecked)
            {
                typeCheckBox.CheckState = CheckState.Unchecked;
            }
            else
            {
                typeCheckBox.CheckState = CheckState.Indeterminate;
            }
        }

        #region ANCHOR イベント処理

        /// <summary>
        /// 状態のチェックボックスがクリックされた時のイベント処理
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ConditionCheckBox_Click(object sender, EventArgs e)
        {
            // AutoCheck is off, so a click does not change the state by itself. This handler sets
            // it: Checked becomes Unchecked, and both Unchecked and Indeterminate become Checked.
            if (conditionCheckBox.CheckState == CheckState.Checked)
            {
                conditionCheckBox.CheckState = CheckState.Unchecked;
            }
            else
            {
                conditionCheckBox.CheckState = CheckState.Checked;
            }

            //各種別のチェック状態をスキップする
            eventSkip = true;

            // The group box is now either Checked or Unchecked, so its Checked value is the value
            // to copy to every member.
            bool check = conditionCheckBox.Checked;
            // With eventSkip set, these assignments do not recompute the group box after each
            // change. The group state chosen above is already final.
            conditionOKCheckBox.Checked = check;
            conditionNGCheckBox.Checked = check;
            conditionConfirmedCheckBox.Checked = check;
            conditionNoneCheckBox.Checked = check;

            // The flag is cleared so later single-box clicks update the group box again.
            eventSkip = false;
        }

        /// <summary>
        /// 形状のチェックボックスがクリックされた時のイベント処理
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ShapeCheckBox_Click(object sender, EventArgs e)
        {
            // This follows the same click cycle as the condition group: Checked becomes Unchecked,
            // and anything else becomes Checked.
            if (shapeCheckBox.CheckState == CheckState.Checked)
            {
                shapeCheckBox.CheckState = CheckState.Unchecked;
            }
            else
            {
                shapeCheckBox.CheckState = CheckState.Checked;
            }

            //各種別のチェック状態をスキップする
            eventSkip = true;

            bool check = shapeCheckBox.Checked;
            shapePinCheckBox.Checked = check;
            shapeCloudCheckBox.Checked = check;
            shapeArrowCheckBox.Checked = check;
            shapeTextCheckBox.Checked = check;
            shapeNoneCheckBox.Checked = check;

            // The flag is cleared once all five members match the group.
            eventSkip = false;
        }

        /// <summary>
        /// 種別のチェックボックスがクリックされた時のイベント処理
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void TypeCheckBox_Click(object sender, EventArgs e)
        {
            // This also cycles Checked to Unchecked, and Unchecked or Indeterminate to Checked.
            if (typeCheckBox.CheckState == CheckState.Checked)
            {
                typeCheckBox.CheckState = CheckState.Unchecked;
            }
            else
            {
                typeCheckBox.CheckState = CheckState.Checked;
            }

            // The group's new state, now Checked or Unchecked, is copied to every item. An item
            // that was Indeterminate therefore becomes definite.
            CheckState check = typeCheckBox.CheckState;
            for (int i = 0; i < typeCheckedListBox.Items.Count; ++i)
            {
                typeCheckedListBox.set_ItemCheckState(i, check);
            }
        }

        /// <summary>
        /// 状態の各チェックボックスのチェックが変化した時のイベント処理
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void EachConditionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            //イベント抑止フラグが立っている場合は一括設定中なのでスキップする
            if (eventSkip)
            {
                // The flag is set only inside ConditionCheckBox_Click and ShapeCheckBox_Click,
                // while they copy the group state to the members.
                return;
            }

            //状態チェックボックスの状態を設定
            SetConditionCheckBoxState();
        }

        /// <summary>
        /// 形状の各チェックボックスのチェックが変化した時のイベント処理
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void EachShapeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            //イベント抑止フラグが立っている場合は一括設定中なのでスキップする
            if (eventSkip)
            {
                // This is skipped for the same reason as the condition handler.
                return;
            }

            //形状チェックボックスの状態を設定
            SetShapeCheckBoxState();
        }

        /// <summary>
        /// マーカー種別チェックボックスがクリックされた時のイベント処理
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void TypeCheckedListBox_CheckBoxClick(object sender, EventArgs e)
        {
            //種別チェックボックスの状態を設定
            SetTypeCheckBoxState();
        }


        /// <summary>
        /// 全選択ボタンクリック時のイベント処理
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ButtonSelectAll_ButtonClick(object sender, EventArgs e)
        {
            //全部チェックを入れる
            conditionCheckBox.CheckState = CheckState.Checked;
            // eventSkip is not set here, so each member that actually changes recomputes the group
            // box. The final state matches the value set above.
            conditionOKCheckBox.Checked = true;
            conditionNGCheckBox.Checked = true;
            conditionConfirmedCheckBox.Checked = true;
            conditionNoneCheckBox.Checked = true;

            shapeCheckBox.CheckState = CheckState.Checked;
            shapePinCheckBox.Checked = true;
            shapeCloudCheckBox.Checked = true;
            shapeArrowCheckBox.Checked = true;
            shapeTextCheckBox.Checked = true;
            shapeNoneCheckBox.Checked = true;

            typeCheckBox.CheckState = CheckState.Checked;
            for (int i = 0; i < typeCheckedListBox.Items.Count; ++i)
            {
                typeCheckedListBox.set_ItemCheckState(i, CheckState.Checked);
            }
        }

        /// <summary>
        /// 全クリアボタンクリック時のイベント処理
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ButtonClearAll_ButtonClick(object sender, EventArgs e)
        {
            //全部チェックを外し
            conditionCheckBox.CheckState = CheckState.Unchecked;
            // This mirrors select-all. The group box is cleared first, and the members then follow
            // without the skip flag.
            conditionOKCheckBox.Checked = false;
            conditionNGCheckBox.Checked = false;
            conditionConfirmedCheckBox.Checked = false;
            conditionNoneCheckBox.Checked = false;

            shapeCheckBox.CheckState = CheckState.Unchecked;
            shapePinCheckBox.Checked = false;
            shapeCloudCheckBox.Checked = false;
            shapeArrowCheckBox.Checked = false;
            shapeTextCheckBox.Checked = false;
            shapeNoneCheckBox.Checked = false;

            //全部チェックを外し
            typeCheckBox.CheckState = CheckState.Unchecked;
            for (int i = 0; i < typeCheckedListBox.Items.Count; ++i)
            {
                // Every item is set to Unchecked, so GetFilterText afterwards keeps only rows with
                // a NULL Type_Filter.
                typeCheckedListBox.set_ItemCheckState(i, CheckState.Unchecked);
            }
        }

        #endregion ANCHOR イベント処理

        /// <summary>
        /// 絞り込み対象ツリーチェック状態を絞込み設定情報に保存する
        /// </summary>
        /// <param name="setting">絞込み設定情報</param>
        /// <param name="treeNodes">ノードのコレクション</param>
        private void SaveTargetNodeStatusToSetting(MarkerFilterSetting setting, TreeNodeCollection treeNodes)
        {
            // A node that is fully Checked or Unchecked is saved as one entry and its subtree is
            // not visited. Example: a Parent node whose children are A, Checked, and B, Unchecked,
            // saves A=true and B=false and no entry for itself.
            foreach (TreeNode node in treeNodes)
            {
                ValleLia.Forms.Controls.ThreeStateCheckTreeView.CheckBoxState state
                    = treeViewTarget.GetCheckBoxState(node);

                // States other than Unchecked, Checked and Parent are not saved, and neither is a
                // Parent node with no children.
                if (state == ValleLia.Forms.Controls.ThreeStateCheckTreeView.CheckBoxState.Unchecked)
                {
                    //非チェック状態の場合
                    setting.SetCheckedTarget(node, false);
                }
                else if (state == ValleLia.Forms.Controls.ThreeStateCheckTreeView.CheckBoxState.Checked)
                {
                    //チェック状態の場合
                    setting.SetCheckedTarget(node, true);
                }
                else if (state == ValleLia.Forms.Controls.ThreeStateCheckTreeView.CheckBoxState.Parent)
                {
                    //一部チェック状態の場合
                    if (node.Nodes.Count > 0)
                    {
                        //子ノードがまだある場合
                        SaveTargetNodeStatusToSetting(setting, node.Nodes);
                    }
                }
            }
        }

        /// <summary>
        /// 絞込み設定情報にしたがって、絞込み対象ツリーチェック状態を読み込む
        /// </summary>
        /// <param name="treeNodes">ノードのコレクション</param>
        private void LoadTargetNodeStatusFromSetting(TreeNodeCollection treeNodes)
        {
            // This mirrors the save method. A node with an entry gets that state applied and its
            // subtree is not visited; a node without an entry passes the search down to its
            // children.
            foreach (TreeNode node in treeNodes)
            {
                bool check = false;
                // This reads the setting field without a null check, so the caller must have set
                // it.
                if (setting.TryGetCheckedTarget(node, ref check))
                {
                    //チェック状態をツリービューに設定する
                    treeViewTarget.SetCheckBox(node, check);
                    //親は編集中にチェックを復元してもチェックつけてくれんみたい＾＾；
                    //　ということでしょうがないからもっかい情報更新＾＾！
                    treeViewTarget.UpdateCheckBoxOfChildNode(node);
                    // After a check is restored, the change is pushed down to the children and up
                    // to the ancestors so the tri-state display stays consistent.
                    treeViewTarget.UpdateCheckBoxOfParentNode(node);
                }
                else
                {
                    //設定情報がない場合
                    if (node.Nodes.Count > 0)
                    {
                        //子ノードがまだある場合
                        LoadTargetNodeStatusFromSetting(node.Nodes);
                    }
                }
            }
        }

        /// <summary>
        /// Among Level 2 siblings that share a parent, this keeps the first node with each title
        /// and removes later nodes with the same Text. At Levels 0 and 1 it recurses into the
        /// children. Children of Level 2 nodes are not visited.
        /// </summary>
        private void RemoveSameTitleNode(TreeNodeCollection nodes)
        {
            // The title set and the removal list are created lazily, and only when the collection
            // holds Level 2 nodes. Duplicates are judged within each collection separately.
            StringCollection titles = null;
            List<TreeNode> dels = null;

            foreach (TreeNode node in nodes)
            {
                if (node.Level == 2)
                {
                    //特定レイヤーの場合
                    if (titles == null)
                    {
                        titles = new StringCollection();
                    }
                    if (dels == null)
                    {
                        dels = new List<TreeNode>();
                    }

                    // StringCollection.Contains compares case-sensitively, so "A" and "a" both
                    // stay. Example: siblings titled "A", "B", "A" keep the first "A" and "B" and
                    // drop the second "A".
                    if (titles.Contains(node.Text))
                    {
                        //同名のレイヤーがある場合
                        dels.Add(node);
                    }
                    else
                    {
                        //同名のレイヤーがない場合
                        titles.Add(node.Text);
                    }
                }
                else
                {
                    //それ以外のレイヤーの場合
                    RemoveSameTitleNode(node.Nodes);
                }
            }
            //構築後の削除リストを削除
            if (dels != null)
            {
                // Removals wait until after the foreach so the collection is not changed while it
                // is being enumerated.
                foreach (TreeNode node in dels)
                {
                    nodes.Remove(node);
                }
            }
        }
    }
}
#endregion Source
