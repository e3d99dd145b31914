/*
 * A dialog for naming an aggregation, picking its classification from Application.AggregateInfos,
 * and choosing the groups, plus the purposes for the first classification, that it should cover.
 * The caller may set Title, SelectBunrui and SelectPurpose before showing it. Load fills the
 * combo, and the resulting SelectedIndexChanged builds the group list and purpose tree,
 * pre-checking entries found in SelectBunrui and SelectPurpose. It then clears SelectBunrui. OK
 * writes all three fields back from the controls. Every check or text change goes through
 * listViewGroup_ItemChecked, which enables OK. The static selectedIndex carries the last confirmed
 * classification into the next instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 集計対象名称入力ダイアログです。
    /// </summary>
    public partial class AggregateTitleDlg : Form
    {
        /// <summary>
        /// 初期データ化フラグ
        /// </summary>
        private bool isInit;
        /// <summary>
        /// 集計名称
        /// </summary>
        public string Title;
        /// <summary>
        /// 大分類
        /// </summary>
        public AggregateInfosBunrui SelectBunrui;
        /// <summary>
        /// 用途キー
        /// </summary>
        public Queue<string> SelectPurpose;
        /// <summary>
        /// 選択された項目のインデックス
        /// </summary>
        static private int selectedIndex = 0;

        /// <summary>
        /// Builds the designer controls, then makes the form sizable with a DPI-scaled 448 by 455
        /// client area. The size before that resize becomes the minimum size.
        /// </summary>
        public AggregateTitleDlg()
        {
            // Stays false until every step has run, so the finally block can tell that
            // construction failed.
            bool success = false;
            try
            {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                FormBorderStyle = FormBorderStyle.Sizable;
                this.MinimumSize = Size;
                ClientSize = new Size(Application.DpiHelper.ToDevice(448), Application.DpiHelper.ToDevice(455));
                GC.KeepAlive(this);
                success = true;
            }
            finally
            {
                // On failure, the partly built form is disposed and the exception still propagates
                // to the caller.
                if (!success) // 例外発生
                {
                    // 部分的に初期化された this の Dispose を呼び出す
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the designer container is released first; the finally makes
            // sure base.Dispose(true) runs even if that throws.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Disposes the designer component container if one was created; components stays null only
        /// when InitializeComponent did not get that far.
        /// </summary>
        private void DisposeComponents()
        {
            IContainer iContainer1 = this.components;
            if (iContainer1 != null)
            {
                iContainer1.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// グループ管理のフラットチェックボックスを設定します。
        /// </summary>
        /// <param name="check">True=すべてチェック、False=すべて未チェック</param>
        private void SetCheckAllGroupControl(Boolean check)
        {
            // Setting Checked raises ItemChecked for each item, so the OK button is re-evaluated
            // as the loop runs.
            foreach (ListViewItem item in listViewGroup.Items)
            {
                item.Checked = check;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// フォームがロードされたときに初期化処理
        /// </summary>
        private void AggregateTitleDlg_Load(object sender, EventArgs e)
        {
            // Stays true while the combo and title are filled, so the ItemChecked and TextChanged
            // events they raise return early instead of validating half-built controls.
            isInit = true;

            //------------------
            // 分類コンボ
            //------------------
            AggregateInfos ai = Application.AggregateInfos;
            // Adds one combo entry per classification in AggregateInfos order, so a combo index
            // equals the get_Bunrui index used by the other handlers.
            for (int i = 0; i < ai.Count; i++)
            {
                AggregateInfosBunrui aib = ai.get_Bunrui(i);
                string item = aib.Name;
                comboBoxBunrui.Items.Add(item);
                // When editing an existing entry, its key picks the index. For a new entry the
                // static value is kept from the last OK, or 0 at first use.
                if (this.SelectBunrui != null && this.SelectBunrui.Key == aib.Key)
                {
                    selectedIndex = i;
                }
            }
            //新規の場合はEnabled
            comboBoxBunrui.Enabled = (this.SelectBunrui == null) ? true : false;
            // The combo starts at -1, so this assignment raises SelectedIndexChanged, which fills
            // the group list and purpose tree. The combo is disabled when SelectBunrui was given,
            // so the classification of an existing entry cannot change.
            comboBoxBunrui.SelectedIndex = selectedIndex;

            //------------------
            // タイトルテキスト
            //------------------
            textBoxTitle.Text = Title;     // 文字列挿入

            // Validation is switched on again and run once by hand, because the events raised
            // during loading were ignored.
            this.isInit = false;
            this.listViewGroup_ItemChecked(null, null);
        }
        /// <summary>
        /// Rebuilds the group list, and the purpose tree, for the chosen classification. Pre-checks
        /// use SelectBunrui and SelectPurpose, and SelectBunrui is cleared at the end so later
        /// combo changes start unchecked.
        /// </summary>
        private void comboBoxBunrui_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing first means the list holds only the groups of the current classification,
            // in get_Group order.
            this.listViewGroup.Items.Clear();
            int n = comboBoxBunrui.SelectedIndex;
            // Index -1 means nothing is selected, so the list is left empty.
            if (n < 0) { GC.KeepAlive(this); return; }  //selectindex = -1のときはこのまま
            AggregateInfosBunrui aibInfo;

            aibInfo = Application.AggregateInfos.get_Bunrui(n);

            for (int i = 0; i < aibInfo.GroupCount; i++)
            {
                AggregateInfosGroup aig = aibInfo.get_Group(i);
                // Child groups and, without PolykanOption, the three option groups get no list
                // item. buttonOK_Click repeats these exact filters to map list positions back to
                // groups, so both must change together.
                if (aig.Child) { continue; }
                //オプションが隠しの場合
                if (Application.Info.PolykanOption == false
                && (aig.Key == "PipeOption" || aig.Key == "JointOption" || aig.Key == "ValveOption")
                ) { continue; }

                //ListViewのアイテム名、ソート指定子を設定
                ListViewItem item = listViewGroup.Items.Add(aig.Name);

                //選択済みかチェック
                if (this.SelectBunrui != null)
                {
                    // A group is pre-checked when SelectBunrui holds a group with the same key.
                    // Matching is by key, not by position or name.
                    for (int j = 0; j < this.SelectBunrui.GroupCount; j++)
                    {
                        String key = aig.Key;
                        if (this.SelectBunrui.get_Group(j).Key == key)
                        {
                            item.Checked = true;
                            break;
                        }
                    }
                }
            }
            //配管の任意集計はplusは不要
            splitContainer1.Panel2Collapsed = (n == 0) ? false : true;
            //選択分類ごとの任意集計グループ設定
            if (splitContainer1.Panel1Collapsed == false)
            {
                // The tree is rebuilt from scratch from Application.PurposeList each time the
                // classification changes.
                this.treeViewPurpose.Nodes.Clear();
                TreeNode tnParent = null;
                for (int i = 0; i < Application.PurposeList.Count; i++)
                {
                    var purpose = Application.PurposeList[i];
                    // Only purposes of the two kinds compared here get nodes; all others are
                    // skipped.
                    if (purpose.Kind != "配管" && purpose.Kind != "ダクト") continue;

                    // Looks for an existing top-level node whose Name equals the purpose's group
                    // name, so purposes that share a group name end up under one parent.
                    tnParent = null;
                    foreach (TreeNode tnChild in treeViewPurpose.Nodes)
                    {
                        string GroupName = purpose.GroupName;
                        if (tnChild.Name == GroupName)
                        {
                            tnParent = tnChild;
                            break;
                        }
                    }
                    if (tnParent == null)
                    {
                        string nextDisplayGroupName = purpose.DisplayGroupName;
                        string nextGroupName = purpose.GroupName;
                        // Node Name holds the group name used in the lookup above; the text shown
                        // is the display group name.
                        tnParent = treeViewPurpose.Nodes.Add(nextGroupName, nextDisplayGroupName);
                        treeViewPurpose.SetCheckBox(tnParent, false);
                    }
                    for (int j = 0; j < purpose.Count; j++)
                    {
                        PurposeItem pi = purpose[j];
                        string tmp = pi.Name;
                        // The child key is the purpose name and item name joined by a bar: purpose
                        // "A" with item "B" gives "A|B". buttonOK_Click enqueues this same Name,
                        // and the Contains test below matches it, so the format must stay the same
                        // in all three places.
                        string key = purpose.Name + "|" + tmp;
                        string display = pi.DisplayName;
                        TreeNode tn = tnParent.Nodes.Add(key, display);
                        treeViewPurpose.SetCheckBox(tn, false);
                        //登録済み用途リストに重複使用用途があるか
                        Queue<string> tmpSelectPurpose = this.SelectPurpose;
                        if (tmpSelectPurpose != null)
                        {
                            if (tmpSelectPurpose.Contains(key))
                            {
                                treeViewPurpose.SetCheckBox(tn, true);
                            }
                        }
                        // Refreshes the parent's three-state box after each child is added, so a
                        // parent shows checked, unchecked or mixed to match its children.
                        this.treeViewPurpose.UpdateCheckBoxOfParentNode(tn);
                    }
                }
            }
            //初期化
            this.SelectBunrui = null;
        }
        /// <summary>
        /// 「OK」ボタンを押されたとき
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            //種別のみ代入
            int n = comboBoxBunrui.SelectedIndex;
            // n is assumed valid here; OK is only enabled once a group is checked, and the list is
            // only filled when the combo has a selection.
            AggregateInfosBunrui aibInfo = Application.AggregateInfos.get_Bunrui(n);
            // A new object is built rather than reusing the shared AggregateInfos entry. It copies
            // name and key and clones GroupsKeys, then adds only the checked groups.
            this.SelectBunrui = new AggregateInfosBunrui();
            this.SelectBunrui.Name = aibInfo.Name;
            this.SelectBunrui.Key = aibInfo.Key;
            this.SelectBunrui.GroupsKeys = aibInfo.GroupsKeys.Clone();
            //取込グループ処理
            int cnt = 0;
            // cnt walks the list items in step with the groups. It only advances for groups that
            // passed the same filters used to build the list, so item cnt belongs to group i.
            for (int i = 0; i < aibInfo.GroupCount; i++)
            {
                AggregateInfosGroup aig = aibInfo.get_Group(i);
                if (aig.Child) { continue; }
                //オプションが隠しの場合
                if (Application.Info.PolykanOption == false
                && (aig.Key == "PipeOption" || aig.Key == "JointOption" || aig.Key == "ValveOption")
                ) { continue; }

                if (listViewGroup.Items[cnt].Checked)
                {
                    this.SelectBunrui.AddGroup(aig);
                }
                cnt++;
            }
            //任意集計グループ一時データ
            this.SelectPurpose = new Queue<string>();
            // Only second-level nodes are collected, by their "purpose|item" Name. The queue is
            // recreated each time, so it replaces the caller's earlier selection.
            foreach (TreeNode tnParent in treeViewPurpose.Nodes)
            {
                foreach (TreeNode tnChild in tnParent.Nodes)
                {
                    if (treeViewPurpose.IsCheckBoxChecked(tnChild))
                    {
                        this.SelectPurpose.Enqueue(tnChild.Name);
                    }
                }
            }
            //集計名用
            this.Title = textBoxTitle.Text;
            // Saved in the static field so the next new dialog opens on this classification.
            selectedIndex = n;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// タイトルの文字列を変更したとき
        /// </summary>
        private void textBoxTitle_TextChanged(object sender, EventArgs e)
        {
            // A title change can enable or disable OK, so it reruns the shared validation.
            this.listViewGroup_ItemChecked(null, null);
        }
        /// <summary>
        /// リストアイテムのチェック状態を変更したとき
        /// </summary>
        private void listViewGroup_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Skips validation while Load is filling the controls.
            if (this.isInit == true) { return; }
            //チェックボックスの検証
            Boolean isChecked = false;
            // isChecked ends true if at least one group item is checked.
            for (int i = 0; i < listViewGroup.Items.Count; i++)
            {
                isChecked = listViewGroup.Items[i].Checked ? true : isChecked;
            }
            // When the purpose panel is collapsed, no purpose is required, so this starts true.
            // Otherwise at least one top-level node must be checked or mixed. OK is then enabled
            // only if a group is checked, this purpose test passes and the trimmed title is not
            // empty. For example, one group checked, tree shown but nothing in it checked gives a
            // disabled OK; a title of only spaces also disables it.
            Boolean isTreeNode = this.splitContainer1.Panel2Collapsed;
            if (this.treeViewPurpose.Nodes != null && isTreeNode != true)
            {
                foreach (TreeNode tnParent in treeViewPurpose.Nodes)
                {
                    if (treeViewPurpose.IsCheckBoxCheckedOrIndeterminate(tnParent))
                    {
                        isTreeNode = true;
                        break;
                    }
                }
            }
            //OKボタンの使用許可
            buttonOK.Enabled = isChecked && isTreeNode && !string.IsNullOrEmpty(this.textBoxTitle.Text.Trim()) ? true : false;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 用途チェックボックスを変更したとき
        /// </summary>
        private void treeViewPurpose_CheckBoxClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Clicking a purpose box changes whether a parent is checked, so OK is re-evaluated.
            this.listViewGroup_ItemChecked(null, null);
        }
        /// <summary>
        /// すべて取込のチェックイベント
        /// </summary>
        private void allCheckBox_Changed(object sender, EventArgs e)
        {
            // The tree's check-all and uncheck-all buttons change every node at once, so OK is
            // re-evaluated.
            this.listViewGroup_ItemChecked(null, null);
        }
        /// <summary>
        /// 任意集計リストの「すべてチェックする」ボタンがクリックされたときのイベントです。
        /// </summary>
        private void groupCheckallButton_ButtonClick(object sender, EventArgs e)
        {
            // Each item changed raises ItemChecked, which re-validates OK.
            this.SetCheckAllGroupControl(true);
        }
        /// <summary>
        /// 任意集計リストの「すべてチェックをはずす」ボタンがクリックされたときのイベントです。
        /// </summary>
        private void groupUncheckallButton_ButtonClick(object sender, EventArgs e)
        {
            // Unchecking every group leaves OK disabled through the validation that each change
            // triggers.
            this.SetCheckAllGroupControl(false);
        }
    }
}
