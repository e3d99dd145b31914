/*
 * Edits one joining method of a pipe or duct in a modal form. The caller assigns Pipe before
 * showing the form, which loads that pipe's methods and its duct flag. On Load, SetComboBox fills
 * the lists and SetMethod copies the current method into the controls. Up to three joint folder
 * IDs live in method.Joints and are mirrored by three panels, which SetJoint shows, labels and
 * uses to resize the form. OK writes the controls back into method, and on a validation error sets
 * panelCloseEsc so that FormClosing cancels that one close.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Collections.Generic;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Math;
using Label = ValleLia.Forms.Controls.Label;
using CheckBox = ValleLia.Forms.Controls.CheckBox;
using Container = System.ComponentModel.Container;

namespace ValleLia.Commands
{
    /// <summary>
    /// 配管局部設定ダイアログ
    /// </summary>
    public class PartsSubsetJoiningMethodDialog : Form
    {
        /// <summary>
        /// Backing field for Methods. SetComboBox reads this field directly, so while it is null
        /// the method combo box gets no items.
        /// </summary>
        List<PartsSubSetPipeJoiningMethod> methods = null;

        /// <summary>
        /// 設定対象の配管
        /// </summary>
        PartsSubSetPipe pipe;

        /// <summary>
        /// 入力エラー時にダイアログを閉じないとき真
        /// </summary>
        bool panelCloseEsc;

        /// <summary>
        /// Parts sheets given to the constructor. They resolve joint folder names in GetDisplayName
        /// and are passed to the picker dialogs and the flange check.
        /// </summary>
        PartsSheets partsSheets;

        /// <summary>
        /// Placeholder shown for an unspecified value, set in the constructor. GetBlank converts
        /// between it and the empty string.
        /// </summary>
        string strBlank;

        /// <summary>
        /// Value list looked up once in the constructor with the pipe key. It translates between
        /// the stored PipeMaterial value and the name shown in textBoxPipeMaterial; when it is null
        /// the raw text is used both ways.
        /// </summary>
        ValueList pipeMaterialValueList;

        /// <summary>
        /// The three joint panels in slot order, so panel i shows method.Joints[i]. The change and
        /// delete handlers find their slot by looking up the clicked button's parent in this array.
        /// </summary>
        Panel[] jointPanelList;

        /// <summary>
        /// ダクトのとき真
        /// </summary>
        public bool DuctSelection;

        /// <summary>
        /// 加工方法の項目数
        /// </summary>
        public int count;

        /// <summary>
        /// 編集中の接合方法
        /// </summary>
        public PartsSubSetPipeJoiningMethod method;

        /// <summary>
        /// 配管の名称
        /// </summary>
        public string PipeName;

        /// <summary>
        /// 編集中の接合方法の番号
        /// </summary>
        public int EditedNo;

        /// <summary>
        /// コピー元配管の工法名
        /// </summary>
        public string CopyMethodName;

        /// <summary>
        /// 工法タイプのリスト
        /// </summary>
        public List<PartsSubSetPipeJoiningMethod> Methods
        {
            // Creates an empty list on first read, so callers never get null from the getter,
            // although the setter can still store null.
            get
            {
                if (methods == null)
                {
                    methods = new List<PartsSubSetPipeJoiningMethod>();
                }
                return methods;
            }
            set
            {
                methods = value;
            }
        }

        /// <summary>
        /// 設定対照の配管
        /// </summary>
        public PartsSubSetPipe Pipe
        {
            // Write-only; it must run before Load, because SetComboBox and SetMethod read pipe and
            // DuctSelection. Assigning null throws at value.IsDuct().
            set
            {
                this.pipe = value;
                this.DuctSelection = value.IsDuct();
                // Replaces any previously set list with the methods the pipe returns.
                Methods = pipe.GetAllJointingMethod();
                this.PipeName = pipe.Name;
            }
        }

        /// <summary>
        /// ダイアログコンストラクタ
        /// </summary>
        /// <param name="sheets">部品表(部品図から取ってきたのを代入)</param>
        public PartsSubsetJoiningMethodDialog(PartsSheets sheets)
        {
            // If building the controls or looking up lists throws, the half-built form is disposed
            // and the exception is rethrown to the caller.
            try
            {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                // Starts with an empty method so SetMethod and SetJoint have an object to work on.
                // Its MethodNo is the one SetComboBox tries to match when choosing the initial
                // selection.
                method = new PartsSubSetPipeJoiningMethod();
                this.partsSheets = sheets;

                strBlank = "指定なし";

                string setType = "ChainedPipeTypeName.Pipe";
                pipeMaterialValueList = Application.ValueLists[setType];

                // The order must match the Joints indices, because SetJoint and the button
                // handlers map array position to slot.
                this.jointPanelList = new Panel[] { panelJoint1, panelJoint2, panelJoint3 };
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// コンポーネントを消す
        /// </summary>
        /// <param name="disposing">マネージリソースを破棄するとき真</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, then always calls the base Dispose through finally,
            // even if the container throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    // 基底クラスの Dispose() メソッドを呼び出す。
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// 追加モードにする(工法の選択を無効にする)
        /// </summary>
        public void SetAddMode()
        {
            // Stops the user from switching to another existing method, so only the method
            // prepared by the caller is edited.
            comboBoxWithHeadlineMethod.Enabled = false;
        }

        /// <summary>
        /// コンボボックスの項目を設定する
        /// </summary>
        public void SetComboBox()
        {
            // Only the method combo is cleared here; the other lists are appended to.
            // Connect-type, insert-type and material lists start with strBlank and then copy
            // source entries from index 1, leaving out entry 0. The processing-method list copies
            // from index 0.
            comboBoxWithHeadlineMethod.Items.Clear();

            // Stays -1 when no listed method has the current MethodNo, leaving the method combo
            // with no selection.
            int selectedIndex = -1;
            if (methods != null)
            {
                foreach (var item in methods)
                {
                    // Methods with an empty name are left out of the list, so they can never be
                    // selected.
                    if (!string.IsNullOrEmpty(item.Method))
                    {
                        int index = comboBoxWithHeadlineMethod.Items.Add(item);
                        if (item.MethodNo == method.MethodNo)
                        {
                            selectedIndex = index;
                        }
                    }
                }
            }

            ValueList connectTypeList;
            // Ducts and pipes draw their connect types from different lists of the judge table.
            if (DuctSelection)
            {
                connectTypeList = Application.PartAttributeJudgeTable.GetDuctConnectTypeList();
            }
            else
            {
                connectTypeList = Application.PartAttributeJudgeTable.GetPipeConnectTypeList();
            }
            if (connectTypeList != null)
            {
                comboBoxWithHeadlineConstruction.Items.Add(strBlank);
                comboBoxWithHeadlinePipeConstruction.Items.Add(strBlank);
                for (int i = 1; i < connectTypeList.Count; i++)
                {
                    var item = connectTypeList[i];
                    // Connect types that are inner-packing or non-packing types are excluded from
                    // both construction combos.
                    if (!ChainedItem.IsInnerPackingConnectType(item.Value) && !ChainedItem.IsNonPackingConnectType(item.Value))
                    {
                        comboBoxWithHeadlineConstruction.Items.Add(item);
                        comboBoxWithHeadlinePipeConstruction.Items.Add(item);
                    }
                }
            }

            ValueList insertTypeList = Application.ValueLists["ChainedInsertTypeName"];
            if (insertTypeList != null)
            {
                comboBoxWithHeadlineGender.Items.Add(strBlank);
                comboBoxWithHeadlinePipeGender.Items.Add(strBlank);
                for (int i = 1; i < insertTypeList.Count; i++)
                {
                    comboBoxWithHeadlineGender.Items.Add(insertTypeList[i]);
                    comboBoxWithHeadlinePipeGender.Items.Add(insertTypeList[i]);
                }
            }

            ValueList materialList;
            if (DuctSelection)
            {
                materialList = Application.ValueLists["ChainedPipeTypeName.Duct"];
            }
            else
            {
                materialList = Application.ValueLists["ChainedPipeTypeName.Pipe"];
            }
            if (materialList != null)
            {
                comboBoxWithHeadlineMaterial.Items.Add(strBlank);
                for (int i = 1; i < materialList.Count; i++)
                {
                    comboBoxWithHeadlineMaterial.Items.Add(materialList[i]);
                }
            }

            ValueList processingMethodList;
            if (DuctSelection)
            {
                // Ducts get no processing-method list, so that combo stays empty and count becomes
                // 0, which disables it in SetMethod.
                processingMethodList = null;
            }
            else
            {
                processingMethodList = Application.ValueLists["ChainedProcessingMethod.Pipe"];
            }
            if (processingMethodList != null)
            {
                comboBoxWithHeadlineProcessingMethod.Items.Add(strBlank);
                for (int i = 0; i < processingMethodList.Count; i++)
                {
                    comboBoxWithHeadlineProcessingMethod.Items.Add(processingMethodList[i]);
                }
            }

            // The size-limit controls apply only to pipes that are not refrigerant, duct or
            // electric pipes; for all others, and when pipe is null, they are hidden.
            if (pipe != null && !pipe.IsRefrigerantPipe() && !pipe.IsDuct() && !pipe.IsElectric())
            {
                comboBoxWithUnitSize.Items.Clear();
                foreach (var size in pipe.GetSizeAll())
                {
                    // Sizes are stored as doubles, and FormatString adds the pipe's size unit when
                    // they are shown.
                    comboBoxWithUnitSize.Items.Add(StringConvert.ToDouble(size));
                }
                comboBoxWithUnitSize.FormatString = "{0}" + pipe.GetSizeUnit();

                comboBoxWithUnitLimitType.Items.Clear();
                // Index 0 maps to LimitTypes.UpperEqual and index 1 to LowerEqual, both in
                // SetMethod and in buttonOK_Click.
                comboBoxWithUnitLimitType.Items.Add("以上");
                comboBoxWithUnitLimitType.Items.Add("以下");
                comboBoxWithUnitLimitType.SelectedIndex = 0;
            }
            else
            {
                checkBoxLimit.Visible = false;
                groupBoxLimit.Visible = false;
            }

            // Counts the processing-method items including the placeholder; for example, four
            // values give 5, and a duct gives 0.
            count = comboBoxWithHeadlineProcessingMethod.Items.Count;
            // A non-negative index raises SelectedIndexChanged, which replaces method with the
            // listed item and runs SetMethod(false) before Load calls SetMethod(true).
            comboBoxWithHeadlineMethod.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// 空白と「指定なし」を相互に変換する
        /// </summary>
        /// <param name="text">変換する文字列</param>
        /// <returns>空のときは「指定なし」、「指定なし」のときは空文字列、それ以外はそのまま</returns>
        private string GetBlank(string text)
        {
            // The mapping is its own inverse: null or "" becomes strBlank, strBlank becomes "",
            // and any other text is returned unchanged. This lets the same helper fill the
            // controls and read them back.
            if (string.IsNullOrEmpty(text))
            {
                return strBlank;

            }
            else if (text == strBlank)
            {
                return "";
            }

            return text;
        }

        /// <summary>
        /// 継手を追加するボタンを押したときの処理
        /// </summary>
        private void AddJoint()
        {
            // Opens the parts picker rooted at the duct or pipe material folder to pick a new
            // joint.
            var dialog = new PartsSubSetAssemblyFileDialog(partsSheets)
            {
                IsAddPipe = true,
            };
            dialog.DisplayLanguageComboBox(Application.SpotPartsTreeLanguage);

            //choose the appropriate folder of data according to the situation
            if (DuctSelection)
            {
                dialog.SetRootNodes("ダクト[材料]", 0, new List<string>[0]);
                dialog.Text = "ダクト局部の選択";
            }
            else
            {
                dialog.SetRootNodes("配管[材料]", 0, new List<string>[0]);
                dialog.Text = "継手の選択";
            }

            int p;
            dialog.CollapsePanel2();

            // Counts the leading visible panels, stopping at the first hidden one. For example,
            // panels 1 and 2 visible and panel 3 hidden gives p = 2, so the new joint goes into
            // Joints[2].
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                p = 0;
                for (int i = 0; i < jointPanelList.Length; i++)
                {
                    var item = jointPanelList[i];

                    if (item.Visible)
                    {
                        ++p;
                    }
                    else
                    {
                        break;
                    }
                }

                // With all three panels visible, p is 3 and the picked folder is dropped without a
                // message.
                if (p < 3)
                {
                    var sheets = partsSheets;
                    // When the check returns true, an error is shown and Joints is left unchanged.
                    if (OptionPartsSubsetJoiningMethodDialog.TwoOrMoreFlange(method.Joints, p, dialog.FolderFullID, sheets))
                    {
                        Application.MessageBox.Show(this, "複数のフランジを設定できません。", "接合方法の設定", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        method.Joints[p] = dialog.FolderFullID;
                    }

                }
            }
            // Runs whether or not the picker returned OK, so the panels always reflect Joints
            // afterwards.
            SetJoint();
        }

        /// <summary>
        /// 接合方法の内容をコントロールに表示する
        /// </summary>
        /// <param name="isFirst">はじめから</param>
        private void SetMethod(bool isFirst)
        {
            // A null method leaves every control as it is.
            if (method != null)
            {
                if (isFirst)
                {
                    // Only on first display, a copied-from method name replaces the method's own
                    // name in the text box. The method's other fields still come from method.
                    if (!string.IsNullOrEmpty(CopyMethodName))
                    {
                        // コピー後ダイアログで表示された工法名はコピー元配管の工法名にする(工法コードはダイアログで選ばれた工法のもの)
                        textBoxWithHeadlineMethod.Text = CopyMethodName;
                    }
                    else
                    {
                        textBoxWithHeadlineMethod.Text = GetBlank(method.Method);
                    }
                }
                else
                {
                    textBoxWithHeadlineMethod.Text = GetBlank(method.Method);
                }
                comboBoxWithHeadlineConstruction.Value = GetBlank(method.Construction);
                comboBoxWithHeadlineGender.Value = GetBlank(method.Gender);
                comboBoxWithHeadlineMaterial.Value = GetBlank(method.Material);
                comboBoxWithHeadlinePipeConstruction.Value = GetBlank(method.PipeConstruction);
                comboBoxWithHeadlinePipeGender.Value = GetBlank(method.PipeGender);
                if (pipeMaterialValueList != null)
                {
                    var vl = pipeMaterialValueList;
                    // The stored value goes through GetBlank and is then looked up as a name, so
                    // an empty PipeMaterial is looked up as the placeholder.
                    textBoxPipeMaterial.Text = vl.get_NameOfValue(GetBlank(method.PipeMaterial));
                }
                else
                {
                    textBoxPipeMaterial.Text = GetBlank(method.PipeMaterial);
                }
                comboBoxWithHeadlineProcessingMethod.Value = GetBlank(method.ProcessingMethod);

                SetJoint();


                textBoxWithHeadlineMethod.Enabled = true;
                comboBoxWithHeadlineConstruction.Enabled = true;
                comboBoxWithHeadlineGender.Enabled = true;
                comboBoxWithHeadlineMaterial.Enabled = true;
                comboBoxWithHeadlinePipeConstruction.Enabled = true;
                comboBoxWithHeadlinePipeGender.Enabled = true;
                textBoxPipeMaterial.Enabled = true;
                // The processing-method combo is enabled only when it has items, which never
                // happens for ducts.
                comboBoxWithHeadlineProcessingMethod.Enabled = count > 0;

                // The "is" test is also false for a null pipe, so the limit controls are only
                // filled for an eligible pipe.
                if (pipe is PartsSubSetPipe && !pipe.IsRefrigerantPipe() && !pipe.IsDuct() && !pipe.IsElectric())
                {
                    checkBoxLimit.Checked = !method.IsLimitNone();
                    var limitSize = method.LimitSize;
                    // A positive LimitSize is selected directly. Otherwise the middle item is
                    // chosen: 7 sizes give (int)3.5 = 3, and no sizes give -1.
                    if (limitSize > 0)
                    {
                        comboBoxWithUnitSize.ValueDouble = limitSize;
                    }
                    else
                    {
                        int i = (comboBoxWithUnitSize.Items.Count > 0) ? (int)(comboBoxWithUnitSize.Items.Count * 0.5) : -1;
                        comboBoxWithUnitSize.SelectedIndex = i;
                    }
                    // UpperEqual selects index 0; any other limit type selects 1.
                    int n = (!method.IsLimitUpperEqual()) ? 1 : 0;
                    comboBoxWithUnitLimitType.SelectedIndex = n;
                    // Called directly because setting Checked to its current value raises no
                    // CheckedChanged, which would leave groupBoxLimit.Enabled out of step.
                    checkBoxLimit_CheckedChanged(null, null);
                }

            }

        }

        /// <summary>
        /// 接合方法の内容をコントロールに表示する
        /// </summary>
        private void SetMethod()
        {
            // Used after the method combo changes, so CopyMethodName is not applied again.
            SetMethod(false);
        }

        /// <summary>
        /// 継ぎ手の工法タイプ名称を取得.
        /// </summary>
        /// <param name="folderFullPath">部品フォルダー名</param>
        /// <returns>継ぎ手の工法タイプ名称</returns>
        private string GetDisplayName(string folderFullPath)
        {
            //まず部品図が取れてるか確認
            var _sheets = partsSheets;
            // Returns "" when there are no sheets and null when the folder is not found. Otherwise
            // it returns the folder's "名称" property, defaulting to "".
            if (_sheets == null)
            {
                return "";
            }

            PartsFolder _folder;
            _folder = _sheets.GetPartsFolder(folderFullPath);
            if (_folder != null)
            {
                string value = _folder.GetPropertyValue("名称", "");
                return value;
            }
            return null;
        }

        /// <summary>
        /// 接合方法のラベルを取得
        /// </summary>
        /// <param name="panel">接合方法入力用のパネル</param>
        /// <returns>パネル上の最初のラベル</returns>
        private Label GetLabelOnPanelJoint(Panel panel)
        {
            // Returns the first Label among the panel's controls, or null if there is none. Each
            // joint panel holds two buttons and one label.
            foreach (Control control in panel.Controls)
            {
                var result = control as Label;
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }


        /// <summary>
        /// 表示中の継手パネルを除いたダイアログの高さを取得
        /// </summary>
        /// <returns>表示中の継手パネルの高さを差し引いたダイアログの高さ</returns>
        private int GetDialogHeightWithoutShownPanelJoint()
        {
            // Subtracts the heights of the visible joint panels. For example, a 400-pixel form
            // with two visible 30-pixel panels gives 340.
            var _sum = Height;

            foreach (Panel panel in jointPanelList)
            {
                if (panel.Visible)
                {
                    _sum -= panel.Height;
                }
            }
            return _sum;
        }

        /// <summary>
        /// 継手のパネルを設定する
        /// </summary>
        public void SetJoint()
        {
            // Layout is suspended while panels toggle, and the form height is rebuilt from the
            // base height plus each shown panel. Continuing the example, three joints give 340 +
            // 90 = 430.
            this.SuspendLayout();
            var newHeight = GetDialogHeightWithoutShownPanelJoint();

            // The three joint-level combos are visible only when at least one joint exists.
            // buttonOK_Click reads Construction and Gender from them when they are visible and
            // from the pipe combos otherwise.
            comboBoxWithHeadlineConstruction.Visible = false;
            comboBoxWithHeadlineGender.Visible = false;
            comboBoxWithHeadlineMaterial.Visible = false;

            buttonAdd.Enabled = true;

            // Hides every panel first, so slots cleared since the last call disappear.
            foreach (var item in jointPanelList)
            {
                item.Visible = false;
            }

            var _count = 0;

            for (var i = 0; i < 3; i++)
            {

                // Expects Joints to have at least three entries. A panel is shown for each
                // non-empty slot, and its Tag gets the folder ID that buttonChange_Click reads.
                if (string.IsNullOrEmpty(method.Joints[i]) == false)
                {
                    var _panel = jointPanelList[i];
                    var _label = GetLabelOnPanelJoint(_panel);
                    newHeight += _panel.Height;
                    _label.Text = GetDisplayName(method.Joints[i]);
                    _panel.Tag = method.Joints[i];
                    _panel.Visible = true;

                    comboBoxWithHeadlineConstruction.Visible = true;
                    comboBoxWithHeadlineGender.Visible = true;
                    comboBoxWithHeadlineMaterial.Visible = true;

                    //setting new bindings for all
                    this.ResetBindings();

                    ++_count;
                }
            }

            // Add is disabled only when all three slots are filled.
            if (_count == 3)
            {
                buttonAdd.Enabled = false;
            }

            // Applied before ResumeLayout so the form is laid out once at its new size.
            Height = newHeight;

            this.ResumeLayout(true);

        }

        /// <summary>
        /// [OK]ボタンの処理
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // buttonOK's DialogResult is OK, so the form tries to close after this handler. A
            // validation error sets panelCloseEsc so that FormClosing cancels the close.
            if (method == null)
            {
                method = new PartsSubSetPipeJoiningMethod();
            }
            method.Method = GetBlank(textBoxWithHeadlineMethod.Text);
            // Visible joint combos mean at least one joint exists, so Construction comes from the
            // joint-level combo in that case.
            if (comboBoxWithHeadlineConstruction.Visible)
            {
                method.Construction = GetBlank(comboBoxWithHeadlineConstruction.Value);
            }
            else
            {
                method.Construction = GetBlank(comboBoxWithHeadlinePipeConstruction.Value);
            }
            if (comboBoxWithHeadlineGender.Visible)
            {
                method.Gender = GetBlank(comboBoxWithHeadlineGender.Value);
            }
            else
            {
                method.Gender = GetBlank(comboBoxWithHeadlinePipeGender.Value);
            }
            method.Material = GetBlank(comboBoxWithHeadlineMaterial.Value);
            // Angle is always stored as "0" from this dialog.
            method.Angle = "0";
            method.PipeConstruction = GetBlank(comboBoxWithHeadlinePipeConstruction.Value);
            method.PipeGender = GetBlank(comboBoxWithHeadlinePipeGender.Value);
            if (pipeMaterialValueList != null)
            {
                // Converts the shown name back to its stored value, reversing the lookup done in
                // SetMethod.
                method.PipeMaterial = pipeMaterialValueList.get_ValueOfName(GetBlank(textBoxPipeMaterial.Text));
            }
            else
            {
                method.PipeMaterial = GetBlank(textBoxPipeMaterial.Text);
            }
            method.ProcessingMethod = GetBlank(comboBoxWithHeadlineProcessingMethod.Value);

            // The limit is written only for eligible pipes. LimitSize is saved even when the limit
            // is unchecked and LimitType is None.
            if (pipe != null && !pipe.IsRefrigerantPipe() && !pipe.IsDuct() && !pipe.IsElectric())
            {
                if (!checkBoxLimit.Checked)
                {
                    method.LimitType = PartsSubSetPipeJoiningMethod.LimitTypes.None;
                }
                else if (comboBoxWithUnitLimitType.SelectedIndex == 0)
                {
                    method.LimitType = PartsSubSetPipeJoiningMethod.LimitTypes.UpperEqual;
                }
                else
                {
                    method.LimitType = PartsSubSetPipeJoiningMethod.LimitTypes.LowerEqual;
                }
                method.LimitSize = comboBoxWithUnitSize.ValueDouble;
            }

            // An empty construction type blocks closing; no duplicate-name check runs in that
            // case.
            if (string.IsNullOrEmpty(method.Construction))
            {
                Application.MessageBox.Show(this, "工法タイプが選択されていません", "接合方法の設定", MessageBoxButtons.OK, MessageBoxIcon.Error);
                panelCloseEsc = true;
            }
            else
            {
                // Compares the name with every other method of the pipe. The entry at position
                // EditedNo is skipped, because it is the one being edited.
                int index = 0;
                foreach (var item in pipe.JoiningMethods)
                {
                    if (index != EditedNo && item.Method == method.Method)
                    {
                        Application.MessageBox.Show(this, "すでに同じ名称の接合方法が存在します。", "接合方法の設定", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        panelCloseEsc = true;
                        break;
                    }
                    index++;
                }
            }
        }

        private void PartsSubsetJoiningMethodDialog_Load(object sender, EventArgs e)
        {
            // The combo items must exist before SetMethod assigns their values, so SetComboBox
            // runs first.
            labelPipeName.Text = PipeName;
            SetComboBox();
            SetMethod(true);
        }

        private void comboBoxWithHeadlineMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 keeps the current method, and its fields are shown again.
            if (comboBoxWithHeadlineMethod.SelectedIndex >= 0)
            {
                method = comboBoxWithHeadlineMethod.Items[comboBoxWithHeadlineMethod.SelectedIndex] as PartsSubSetPipeJoiningMethod;
            }
            SetMethod();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            AddJoint();
        }

        /// <summary>
        /// 継手の変更ボタンの処理
        /// </summary>
        private void buttonChange_Click(object sender, EventArgs e)
        {
            // The clicked button's parent panel gives the slot index. Its Tag holds the folder ID
            // that SetJoint stored there.
            var panel = ((Control)sender).Parent;
            int index = Array.IndexOf(jointPanelList, panel);
            string folderFullID = panel.Tag.ToString();

            var dialog = new PartsSubSetAssemblyFileDialog(partsSheets)
            {
                IsAddPipe = true,
            };
            dialog.DisplayLanguageComboBox(Application.SpotPartsTreeLanguage);

            if (DuctSelection)
            {
                dialog.SetRootNodes("ダクト[材料]", 0, new List<string>[0]);
                dialog.Text = "ダクト局部の選択";
            }
            else
            {
                dialog.SetRootNodes("配管[材料]", 0, new List<string>[0]);
                dialog.Text = "継手の選択";
            }

            dialog.CollapsePanel2();
            // Opens the picker with the tree expanded to the joint currently in that slot.
            dialog.Expand(folderFullID, true);

            // The bounds check keeps a click from outside jointPanelList from indexing Joints.
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK && index >= 0 && index < 3)
            {
                var sheets = partsSheets;
                if (OptionPartsSubsetJoiningMethodDialog.TwoOrMoreFlange(method.Joints, index, dialog.FolderFullID, sheets))
                {
                    Application.MessageBox.Show(this, "複数のフランジを設定できません。", "接合方法の設定", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    method.Joints[index] = dialog.FolderFullID;
                }
            }
            SetJoint();
        }

        /// <summary>
        /// 継手の削除ボタンの処理
        /// </summary>
        private void buttonDel_Click(object sender, EventArgs e)
        {
            // Deleting shifts later joints up and appends "" to keep three slots. For example,
            // deleting slot 0 of [A, B, C] gives [B, C, ""].
            var panel = ((Control)sender).Parent;
            int index = Array.IndexOf(jointPanelList, panel);

            // The list copy allows RemoveAt, and its first three entries are written back into the
            // same array that method holds.
            var joints = new List<string>(method.Joints);
            joints.RemoveAt(index);
            joints.Add("");
            for (int i = 0; i < 3; i++)
            {
                method.Joints[i] = joints[i];
            }
            SetJoint();
        }

        private void PartsSubsetJoiningMethodDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancels exactly one close and then clears the flag, so the next attempt, such as
            // Cancel, closes normally.
            if (panelCloseEsc)
            {
                e.Cancel = true;
            }
            panelCloseEsc = false;
        }

        private void checkBoxLimit_CheckedChanged(object sender, EventArgs e)
        {
            // The size and limit-type controls can be edited only while the limit box is checked.
            groupBoxLimit.Enabled = checkBoxLimit.Checked;
        }

        /// <summary>
        /// Designer-created controls. The three joint panels each hold a delete button, a change
        /// button and a name label.
        /// </summary>
        private Button buttonOK;
        private Button buttonCancel;
        private ComboBoxWithHeadline comboBoxWithHeadlineConstruction;
        private ComboBoxWithHeadline comboBoxWithHeadlineGender;
        private ComboBoxWithHeadline comboBoxWithHeadlineMaterial;
        private ComboBoxWithHeadline comboBoxWithHeadlinePipeGender;
        private ComboBoxWithHeadline comboBoxWithHeadlinePipeConstruction;
        private TextBoxWithHeadline textBoxWithHeadlineMethod;
        private ComboBoxWithHeadline comboBoxWithHeadlineMethod;
        private GroupBox groupBox;
        private Label labelPipeName;
        private Button buttonAdd;
        private Label label1;
        private Label label3;
        private Label label2;
        private ComboBoxWithHeadline comboBoxWithHeadlineProcessingMethod;
        private CheckBox checkBoxLimit;
        private Label label4;
        private ComboBoxWithUnit comboBoxWithUnitSize;
        private ComboBoxWithUnit comboBoxWithUnitLimitType;
        private Label label5;
        private GroupBox groupBoxLimit;
        private TextBox textBoxPipeMaterial;
        private Panel panelJoint3;
        private Button buttonDel3;
        private Button buttonChange3;
        private Label labelJointName3;
        private Panel panelJoint2;
        private Button buttonDel2;
        private Button buttonChange2;
        private Label labelJointName2;
        private Panel panelJoint1;
        private Button buttonDel1;
        private Button buttonChange1;
        private Label labelJointName1;
        /// <summary>
        /// Owned by the designer code and released in Dispose.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Designer layout: all three delete buttons share buttonDel_Click and all three change
        /// buttons share buttonChange_Click, which is why those handlers find their slot from the
        /// sender's parent. buttonOK and buttonCancel carry their DialogResult values, and the
        /// form's Load and FormClosing events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PartsSubsetJoiningMethodDialog));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.comboBoxWithHeadlineMethod = new ComboBoxWithHeadline();
            this.textBoxWithHeadlineMethod = new TextBoxWithHeadline();
            this.comboBoxWithHeadlinePipeGender = new ComboBoxWithHeadline();
            this.comboBoxWithHeadlinePipeConstruction = new ComboBoxWithHeadline();
            this.comboBoxWithHeadlineMaterial = new ComboBoxWithHeadline();
            this.comboBoxWithHeadlineGender = new ComboBoxWithHeadline();
            this.comboBoxWithHeadlineConstruction = new ComboBoxWithHeadline();
            this.groupBox = new GroupBox();
            this.panelJoint3 = new Panel();
            this.buttonDel3 = new Button();
            this.buttonChange3 = new Button();
            this.labelJointName3 = new Label();
            this.panelJoint2 = new Panel();
            this.buttonDel2 = new Button();
            this.buttonChange2 = new Button();
            this.labelJointName2 = new Label();
            this.panelJoint1 = new Panel();
            this.buttonDel1 = new Button();
            this.buttonChange1 = new Button();
            this.labelJointName1 = new Label();
            this.textBoxPipeMaterial = new TextBox();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.buttonAdd = new Button();
            this.labelPipeName = new Label();
            this.comboBoxWithHeadlineProcessingMethod = new ComboBoxWithHeadline();
            this.checkBoxLimit = new CheckBox();
            this.label4 = new Label();
            this.comboBoxWithUnitSize = new ComboBoxWithUnit();
            this.comboBoxWithUnitLimitType = new ComboBoxWithUnit();
            this.label5 = new Label();
            this.groupBoxLimit = new GroupBox();
            this.groupBox.SuspendLayout();
            this.panelJoint3.SuspendLayout();
            this.panelJoint2.SuspendLayout();
            this.panelJoint1.SuspendLayout();
            this.groupBoxLimit.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // comboBoxWithHeadlineMethod
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineMethod, "comboBoxWithHeadlineMethod");
            this.comboBoxWithHeadlineMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineMethod.Name = "comboBoxWithHeadlineMethod";
            this.comboBoxWithHeadlineMethod.SelectedIndexChanged += new EventHandler(this.comboBoxWithHeadlineMethod_SelectedIndexChanged);
            // 
            // textBoxWithHeadlineMethod
            // 
            resources.ApplyResources(this.textBoxWithHeadlineMethod, "textBoxWithHeadlineMethod");
            this.textBoxWithHeadlineMethod.Name = "textBoxWithHeadlineMethod";
            // 
            // comboBoxWithHeadlinePipeGender
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePipeGender, "comboBoxWithHeadlinePipeGender");
            this.comboBoxWithHeadlinePipeGender.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlinePipeGender.Name = "comboBoxWithHeadlinePipeGender";
            // 
            // comboBoxWithHeadlinePipeConstruction
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePipeConstruction, "comboBoxWithHeadlinePipeConstruction");
            this.comboBoxWithHeadlinePipeConstruction.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlinePipeConstruction.Name = "comboBoxWithHeadlinePipeConstruction";
            // 
            // comboBoxWithHeadlineMaterial
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineMaterial, "comboBoxWithHeadlineMaterial");
            this.comboBoxWithHeadlineMaterial.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineMaterial.Name = "comboBoxWithHeadlineMaterial";
            // 
            // comboBoxWithHeadlineGender
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineGender, "comboBoxWithHeadlineGender");
            this.comboBoxWithHeadlineGender.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineGender.Name = "comboBoxWithHeadlineGender";
            // 
            // comboBoxWithHeadlineConstruction
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineConstruction, "comboBoxWithHeadlineConstruction");
            this.comboBoxWithHeadlineConstruction.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineConstruction.Name = "comboBoxWithHeadlineConstruction";
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.panelJoint3);
            this.groupBox.Controls.Add(this.panelJoint2);
            this.groupBox.Controls.Add(this.panelJoint1);
            this.groupBox.Controls.Add(this.textBoxPipeMaterial);
            this.groupBox.Controls.Add(this.label3);
            this.groupBox.Controls.Add(this.label2);
            this.groupBox.Controls.Add(this.label1);
            this.groupBox.Controls.Add(this.buttonAdd);
            this.groupBox.Controls.Add(this.labelPipeName);
            this.groupBox.Controls.Add(this.comboBoxWithHeadlineConstruction);
            this.groupBox.Controls.Add(this.comboBoxWithHeadlineGender);
            this.groupBox.Controls.Add(this.comboBoxWithHeadlineMaterial);
            this.groupBox.Controls.Add(this.comboBoxWithHeadlinePipeGender);
            this.groupBox.Controls.Add(this.comboBoxWithHeadlineProcessingMethod);
            this.groupBox.Controls.Add(this.comboBoxWithHeadlinePipeConstruction);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // panelJoint3
            // 
            resources.ApplyResources(this.panelJoint3, "panelJoint3");
            this.panelJoint3.Controls.Add(this.buttonDel3);
            this.panelJoint3.Controls.Add(this.buttonChange3);
            this.panelJoint3.Controls.Add(this.labelJointName3);
            this.panelJoint3.Name = "panelJoint3";
            // 
            // buttonDel3
            // 
            resources.ApplyResources(this.buttonDel3, "buttonDel3");
            this.buttonDel3.Name = "buttonDel3";
            this.buttonDel3.UseVisualStyleBackColor = true;
            this.buttonDel3.Click += new EventHandler(this.buttonDel_Click);
            // 
            // buttonChange3
            // 
            resources.ApplyResources(this.buttonChange3, "buttonChange3");
            this.buttonChange3.Name = "buttonChange3";
            this.buttonChange3.UseVisualStyleBackColor = true;
            this.buttonChange3.Click += new EventHandler(this.buttonChange_Click);
            // 
            // labelJointName3
            // 
            resources.ApplyResources(this.labelJointName3, "labelJointName3");
            this.labelJointName3.AutoEllipsis = true;
            this.labelJointName3.Name = "labelJointName3";
            // 
            // panelJoint2
            // 
            resources.ApplyResources(this.panelJoint2, "panelJoint2");
            this.panelJoint2.Controls.Add(this.buttonDel2);
            this.panelJoint2.Controls.Add(this.buttonChange2);
            this.panelJoint2.Controls.Add(this.labelJointName2);
            this.panelJoint2.Name = "panelJoint2";
            // 
            // buttonDel2
            // 
            resources.ApplyResources(this.buttonDel2, "buttonDel2");
            this.buttonDel2.Name = "buttonDel2";
            this.buttonDel2.UseVisualStyleBackColor = true;
            this.buttonDel2.Click += new EventHandler(this.buttonDel_Click);
            // 
            // buttonChange2
            // 
            resources.ApplyResources(this.buttonChange2, "buttonChange2");
            this.buttonChange2.Name = "buttonChange2";
            this.buttonChange2.UseVisualStyleBackColor = true;
            this.buttonChange2.Click += new EventHandler(this.buttonChange_Click);
            // 
            // labelJointName2
            // 
            resources.ApplyResources(this.labelJointName2, "labelJointName2");
            this.labelJointName2.AutoEllipsis = true;
            this.labelJointName2.Name = "labelJointName2";
            // 
            // panelJoint1
            // 
            resources.ApplyResources(this.panelJoint1, "panelJoint1");
            this.panelJoint1.Controls.Add(this.buttonDel1);
            this.panelJoint1.Controls.Add(this.buttonChange1);
            this.panelJoint1.Controls.Add(this.labelJointName1);
            this.panelJoint1.Name = "panelJoint1";
            // 
            // buttonDel1
            // 
            resources.ApplyResources(this.buttonDel1, "buttonDel1");
            this.buttonDel1.Name = "buttonDel1";
            this.buttonDel1.UseVisualStyleBackColor = true;
            this.buttonDel1.Click += new EventHandler(this.buttonDel_Click);
            // 
            // buttonChange1
            // 
            resources.ApplyResources(this.buttonChange1, "buttonChange1");
            this.buttonChange1.Name = "buttonChange1";
            this.buttonChange1.UseVisualStyleBackColor = true;
            this.buttonChange1.Click += new EventHandler(this.buttonChange_Click);
            // 
            // labelJointName1
            // 
            resources.ApplyResources(this.labelJointName1, "labelJointName1");
            this.labelJointName1.AutoEllipsis = true;
            this.labelJointName1.Name = "labelJointName1";
            // 
            // textBoxPipeMaterial
            // 
            resources.ApplyResources(this.textBoxPipeMaterial, "textBoxPipeMaterial");
            this.textBoxPipeMaterial.Name = "textBoxPipeMaterial";
            this.textBoxPipeMaterial.ReadOnly = true;
            this.textBoxPipeMaterial.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            // 
            // labelPipeName
            // 
            resources.ApplyResources(this.labelPipeName, "labelPipeName");
            this.labelPipeName.Name = "labelPipeName";
            // 
            // comboBoxWithHeadlineProcessingMethod
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineProcessingMethod, "comboBoxWithHeadlineProcessingMethod");
            this.comboBoxWithHeadlineProcessingMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineProcessingMethod.Name = "comboBoxWithHeadlineProcessingMethod";
            // 
            // checkBoxLimit
            // 
            resources.ApplyResources(this.checkBoxLimit, "checkBoxLimit");
            this.checkBoxLimit.Name = "checkBoxLimit";
            this.checkBoxLimit.UseVisualStyleBackColor = true;
            this.checkBoxLimit.CheckedChanged += new EventHandler(this.checkBoxLimit_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxWithUnitSize
            // 
            resources.ApplyResources(this.comboBoxWithUnitSize, "comboBoxWithUnitSize");
            this.comboBoxWithUnitSize.DropDownHeight = 300;
            this.comboBoxWithUnitSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWithUnitSize.Name = "comboBoxWithUnitSize";
            this.comboBoxWithUnitSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxWithUnitLimitType
            // 
            resources.ApplyResources(this.comboBoxWithUnitLimitType, "comboBoxWithUnitLimitType");
            this.comboBoxWithUnitLimitType.DropDownHeight = 300;
            this.comboBoxWithUnitLimitType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWithUnitLimitType.Name = "comboBoxWithUnitLimitType";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // groupBoxLimit
            // 
            resources.ApplyResources(this.groupBoxLimit, "groupBoxLimit");
            this.groupBoxLimit.Controls.Add(this.label5);
            this.groupBoxLimit.Controls.Add(this.label4);
            this.groupBoxLimit.Controls.Add(this.comboBoxWithUnitLimitType);
            this.groupBoxLimit.Controls.Add(this.comboBoxWithUnitSize);
            this.groupBoxLimit.Name = "groupBoxLimit";
            this.groupBoxLimit.TabStop = false;
            // 
            // PartsSubsetJoiningMethodDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.checkBoxLimit);
            this.Controls.Add(this.comboBoxWithHeadlineMethod);
            this.Controls.Add(this.textBoxWithHeadlineMethod);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxLimit);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSubsetJoiningMethodDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.PartsSubsetJoiningMethodDialog_FormClosing);
            this.Load += new EventHandler(this.PartsSubsetJoiningMethodDialog_Load);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.panelJoint3.ResumeLayout(false);
            this.panelJoint2.ResumeLayout(false);
            this.panelJoint1.ResumeLayout(false);
            this.groupBoxLimit.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
