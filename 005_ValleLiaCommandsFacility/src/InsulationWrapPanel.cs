/*
 * A WinForms panel for wrapping insulation with three inputs: an auto/manual type list filled from
 * the "AutoInsulation" value list, a thickness combo, and a selected-only check box. Every input
 * change raises PanelChanged. AcquireParameters and UpdateParameters persist the inputs, and
 * SaveSelectedOnly decides whether the check box is written. AddHistoryFromCurrent keeps a
 * most-recent-first list of manual thicknesses, stores it, and rebuilds the thickness drop-down
 * from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Forms;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
    public class InsulationWrapPanel : UserControl, ICommandChildPanel
    {

        #region コンストラクタ

        /// <summary>
        /// The order matters: the controls are created first, then the type list is filled so
        /// IsAutoInsulation has items, then the history is loaded into the drop-down.
        /// SaveSelectedOnly defaults to true here.
        /// </summary>
        public InsulationWrapPanel()
        {
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                SaveSelectedOnly = true;

                this.InitializeComboBox();
                this.InitializeHistories();
                this.Text = "保温";
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        #endregion

        #region インスタンスメソッド

        /// <summary>
        /// 保温厚さを自動設定にする
        /// </summary>
        public bool IsAutoInsulation
        {
            get
            {
                // With no item selected, for example when the value list is empty, the panel
                // counts as automatic.
                if (this.insulationTypeValueBox.SelectedIndex < 0)
                {
                    return true;
                }

                // The selected item's value is a string that is converted to a boolean.
                return StringConvert.ToBoolean(this.insulationTypeValueBox.get_ItemValue(this.insulationTypeValueBox.SelectedIndex));
            }
            set
            {
                ValueBox box = this.insulationTypeValueBox;
                bool isAuto = value;

                // Looks up the item whose value equals the boolean's text, "True" or "False". If
                // no item matches, IndexOfValue gives -1, and Max turns it into index 0, the first
                // item.
                this.insulationTypeValueBox.SelectedIndex = System.Math.Max(0, box.IndexOfValue(isAuto.ToString()));
            }
        }

        /// <summary>
        /// 保温厚さを設定する
        /// </summary>
        public double InsulationThickness
        {
            get
            {
                return this.insulationThicknessValueBox.ValueDouble;
            }
            set
            {
                this.insulationThicknessValueBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// 選択された要素のみを処理する場合のみ true
        /// </summary>
        public bool SelectedOnly
        {
            get
            {
                return this.selectedOnlyCheckBox.Checked;
            }

            set
            {
                this.selectedOnlyCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// 情報書き込み時に「選択された要素のみ」の値を保存する場合 true
        /// </summary>
        public bool SaveSelectedOnly { get; set; }

        /// <summary>
        /// パネルの入力内容を変更した際に発生する。
        /// </summary>
        public event EventHandler PanelChanged;
        /// <summary>
        /// Invokes the handlers only when at least one is attached, so a change with no subscribers
        /// does nothing.
        /// </summary>
        protected void raise_PanelChanged(object value0, EventArgs value1)
        {
            if (this.PanelChanged != null)
            {
                this.PanelChanged(value0, value1);
            }
        }

        /// <summary>
        /// パネルの入力内容をデータベースから読み込む。
        /// </summary>
        public virtual void AcquireParameters()
        {
            // The defaults are automatic thickness, a thickness of 20, and selected-only off.
            this.IsAutoInsulation = Application.Parameters.GetBoolean("Cmd.Facility.InsulationWrapPanel.IsAutoInsulation", true);
            this.InsulationThickness = Application.Parameters.GetDouble("Cmd.Facility.InsulationWrapPanel.InsulationThickness", (double)(20));
            this.SelectedOnly = Application.Parameters.GetBoolean("Cmd.Facility.InsulationWrapPanel.SelectedOnly", (bool)(false));
        }

        /// <summary>
        /// パネルの入力内容を書き込み用データベースに書き込む。
        /// </summary>
        public virtual void UpdateParameters()
        {
            Application.Parameters.set_Boolean("Cmd.Facility.InsulationWrapPanel.IsAutoInsulation", this.IsAutoInsulation);
            Application.Parameters.set_Double("Cmd.Facility.InsulationWrapPanel.InsulationThickness", this.InsulationThickness);
            // When SaveSelectedOnly is false, the check box value is not written and the stored
            // value stays as it was.
            if (SaveSelectedOnly == true)
            {
                Application.Parameters.set_Boolean("Cmd.Facility.InsulationWrapPanel.SelectedOnly", this.SelectedOnly);
            }
        }

        /// <summary>
        /// 保温厚さを履歴に追加する
        /// </summary>
        public void AddHistoryFromCurrent()
        {
            // Only a manually entered thickness is recorded; automatic mode leaves the history
            // unchanged.
            if (IsAutoInsulation) return;

            double value = InsulationThickness;

            // An equal value is removed, the new one is put in front, and the list is cut to 10.
            // For example, [50, 25, 20] with 25 added becomes [25, 50, 20], and an eleventh entry
            // drops the value at index 10.
            thicknessHistories.Remove(value);
            thicknessHistories.Insert(0, value);
            if (thicknessHistories.Count > 10)
            {
                int removeCount = thicknessHistories.Count - 10;
                thicknessHistories.RemoveRange(10, removeCount);
            }

            // The count is written first, then each entry under the history key followed by its
            // index, 0 through count minus 1.
            Application.Parameters.set_Int32("Cmd.Facility.InsulationWrapPanel.InsulationThickness.History.Count", thicknessHistories.Count);
            for (int i = 0; i < thicknessHistories.Count; ++i)
            {
                Application.Parameters.set_Double("Cmd.Facility.InsulationWrapPanel.InsulationThickness.History" + i, thicknessHistories[i]);
            }

            // Rebuilding the drop-down also raises PanelChanged.
            UpdateThicknessValueBoxDropDown();
        }

        #region プライベートメソッド

        /// <summary>
        /// コンボボックスの初期化
        /// </summary>
        private void InitializeComboBox()
        {
            string listName = "AutoInsulation";
            // If the value list is empty, SelectedIndex stays -1, and IsAutoInsulation then
            // reports true.
            this.insulationTypeValueBox.Items.AddRange(Application.ValueLists[listName]);
            if (this.insulationTypeValueBox.Items.Count >= 1)
                this.insulationTypeValueBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 履歴リストを初期化し、コントロールを更新する
        /// </summary>
        private void InitializeHistories()
        {
            thicknessHistories = new List<double>();
            // Reads the stored count, defaulting to 0, then that many entries by index, each
            // defaulting to 0.
            int historyCount = Application.Parameters.GetInt32("Cmd.Facility.InsulationWrapPanel.InsulationThickness.History.Count", 0);
            for (int i = 0; i < historyCount; ++i)
            {
                double thickness = Application.Parameters.GetInt32("Cmd.Facility.InsulationWrapPanel.InsulationThickness.History" + i, 0);
                thicknessHistories.Add(thickness);
            }

            UpdateThicknessValueBoxDropDown();
        }

        /// <summary>
        /// 保温厚さ履歴リスト内容をコンボボックスに反映する
        /// </summary>
        private void UpdateThicknessValueBoxDropDown()
        {
            // Rebuilds the drop-down from the history and then sorts its items, so the order shown
            // can differ from the most-recent-first order kept in thicknessHistories.
            this.insulationThicknessValueBox.Items.Clear();
            for (int i = 0; i < thicknessHistories.Count; ++i)
            {
                this.insulationThicknessValueBox.Items.Add(thicknessHistories[i]);
            }
            this.insulationThicknessValueBox.Items.Sort();
            raise_PanelChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// 保温厚さ種別が変更されたら呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsulationTypeValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The thickness box can be edited only when the type is manual.
            this.insulationThicknessValueBox.Enabled = !IsAutoInsulation;
            raise_PanelChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// 保温厚さの値が変更されたら呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsulationThicknessValueBox_ValueChanged(object sender, EventArgs e)
        {
            raise_PanelChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// 選択された要素のみが変更されたら呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedOnlyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            raise_PanelChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// コンポーネントが使用しているリソースを破棄、必要に応じてマネージリソースを解放する
        /// </summary>
        /// <param name="isDisposing">破棄の場合は true。ファイナライズの場合は false</param>
        protected override void Dispose(bool isDisposing)
        {
            try
            {
                if (isDisposing)
                    if (components != null)
                        components.Dispose();
            }
            finally
            {
                base.Dispose(isDisposing);
            }
        }

        /// <summary>
        /// コンポーネントの初期化
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InsulationWrapPanel));
            this.selectedOnlyCheckBox = new CheckBox();
            this.insulationTypeValueBox = new ValueBox();
            this.insulationThicknessValueBox = new ValueBox();
            this.SuspendLayout();
            // 
            // selectedOnlyCheckBox
            // 
            resources.ApplyResources(this.selectedOnlyCheckBox, "selectedOnlyCheckBox");
            this.selectedOnlyCheckBox.Name = "selectedOnlyCheckBox";
            this.selectedOnlyCheckBox.UseVisualStyleBackColor = true;
            this.selectedOnlyCheckBox.CheckedChanged += new System.EventHandler(SelectedOnlyCheckBox_CheckedChanged);
            // 
            // insulationTypeValueBox
            // 
            resources.ApplyResources(this.insulationTypeValueBox, "insulationTypeValueBox");
            this.insulationTypeValueBox.Name = "insulationTypeValueBox";
            this.insulationTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ItemList;
            this.insulationTypeValueBox.SelectedIndexChanged += new System.EventHandler(InsulationTypeValueBox_SelectedIndexChanged);
            // 
            // insulationThicknessValueBox
            // 
            resources.ApplyResources(this.insulationThicknessValueBox, "insulationThicknessValueBox");
            this.insulationThicknessValueBox.Name = "insulationThicknessValueBox";
            this.insulationThicknessValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
            this.insulationThicknessValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.insulationThicknessValueBox.ValueChanged += new System.EventHandler(InsulationThicknessValueBox_ValueChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.insulationThicknessValueBox);
            this.Controls.Add(this.insulationTypeValueBox);
            this.Controls.Add(this.selectedOnlyCheckBox);
            this.Name = "InsulationWrapPanel";
            this.ResumeLayout(false);
        }

        #region 変数定義
        private CheckBox selectedOnlyCheckBox;
        private ValueBox insulationTypeValueBox;
        private ValueBox insulationThicknessValueBox;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Most recent first, and at most 10 entries after AddHistoryFromCurrent has run.
        /// </summary>
        private List<double> thicknessHistories;
        #endregion

        #endregion

        #endregion

    }
}
