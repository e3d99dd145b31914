/*
 * A WinForms user control that collects the edit options for a numbering command. The options are
 * a selection mode chosen by three radio buttons, three option checkboxes, and a button that opens
 * a target-entity dialog. Each child control's change is re-raised as one of this panel's own
 * events, so the host listens only to the panel. AcquireParameters loads the saved state into the
 * controls, and UpdateParameters writes it back. Both use keys suffixed with the command kind
 * passed to the constructor. The Is* methods combine each checkbox's enabled and checked state
 * into the value the command should act on.
 */
using ValleLia.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Fabricate
{
    public class NumberingCreateEditModePanel : UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.FlatButton enabledEntityTypeButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox useSameNumberForDuplicateCheckBox;
        private System.Windows.Forms.CheckBox overwriteNumberingCheckBox;
        private System.Windows.Forms.CheckBox selectSameBlockCheckBox;
        private System.Windows.Forms.RadioButton selectOneRadioButton;
        private System.Windows.Forms.RadioButton selectRangeRadioButton;
        private System.Windows.Forms.RadioButton selectSystemRadioButton;
        private System.Windows.Forms.Panel selectModePanel;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Appended to every parameter key and compared with "RectDuct" for layout. When it is null
        /// or empty, parameters are neither loaded nor saved.
        /// </summary>
        private string cmdKind;
        /// <summary>
        /// Passed to the target-entity dialog. SetClassification can replace it after construction.
        /// </summary>
        private NumberingClassification classification;

        /// <summary>
        /// 選択モード
        /// </summary>
        public enum SelectModeType
        {
            /// <summary>
            /// Returned by SelectMode when no radio button is checked. Assigning it leaves all
            /// three unchecked.
            /// </summary>
            Unknown = 0,
            One = 1,
            Range = 2,
            System = 3,
        }

        public NumberingCreateEditModePanel(string cmdKind, NumberingClassification classification)
        {
            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            this.cmdKind = cmdKind;
            this.classification = classification;
            this.Text = "編集方法";

            // For "RectDuct" the same-block checkbox is hidden, and the duplicate checkbox moves
            // up into its space. For example, if the duplicate checkbox sits at Y=60 and the
            // hidden box is 20 high, it moves to Y=40 with the same Left.
            if (cmdKind == "RectDuct")
            {
                this.selectSameBlockCheckBox.Visible = false;
                int top = this.useSameNumberForDuplicateCheckBox.Location.Y - this.selectSameBlockCheckBox.Height;
                System.Drawing.Point p = new Point(useSameNumberForDuplicateCheckBox.Left, top);
                this.useSameNumberForDuplicateCheckBox.Location = p;
            }
        }

        /// <summary>
        /// Designer-style setup: layout and text come from the resource file. All three checkboxes
        /// share EditCheckBox_CheckedChanged, and all three radio buttons share
        /// RadioButton_CheckedChanged. The radio buttons sit together in selectModePanel, so
        /// WinForms makes them mutually exclusive.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NumberingCreateEditModePanel));
            this.enabledEntityTypeButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.useSameNumberForDuplicateCheckBox = new System.Windows.Forms.CheckBox();
            this.overwriteNumberingCheckBox = new System.Windows.Forms.CheckBox();
            this.selectSameBlockCheckBox = new System.Windows.Forms.CheckBox();
            this.selectOneRadioButton = new System.Windows.Forms.RadioButton();
            this.selectRangeRadioButton = new System.Windows.Forms.RadioButton();
            this.selectSystemRadioButton = new System.Windows.Forms.RadioButton();
            this.selectModePanel = new System.Windows.Forms.Panel();
            this.selectModePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // enabledEntityTypeButton
            // 
            resources.ApplyResources(this.enabledEntityTypeButton, "enabledEntityTypeButton");
            this.enabledEntityTypeButton.FlatStyle = false;
            this.enabledEntityTypeButton.Name = "enabledEntityTypeButton";
            this.enabledEntityTypeButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.enabledEntityTypeButton.ButtonClick += new System.EventHandler(this.EnabledEntityTypeButton_ButtonClick);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // useSameNumberForDuplicateCheckBox
            // 
            resources.ApplyResources(this.useSameNumberForDuplicateCheckBox, "useSameNumberForDuplicateCheckBox");
            this.useSameNumberForDuplicateCheckBox.Name = "useSameNumberForDuplicateCheckBox";
            this.useSameNumberForDuplicateCheckBox.UseVisualStyleBackColor = true;
            this.useSameNumberForDuplicateCheckBox.CheckedChanged += new System.EventHandler(this.EditCheckBox_CheckedChanged);
            // 
            // overwriteNumberingCheckBox
            // 
            resources.ApplyResources(this.overwriteNumberingCheckBox, "overwriteNumberingCheckBox");
            this.overwriteNumberingCheckBox.Name = "overwriteNumberingCheckBox";
            this.overwriteNumberingCheckBox.UseVisualStyleBackColor = true;
            this.overwriteNumberingCheckBox.CheckedChanged += new System.EventHandler(this.EditCheckBox_CheckedChanged);
            // 
            // selectSameBlockCheckBox
            // 
            resources.ApplyResources(this.selectSameBlockCheckBox, "selectSameBlockCheckBox");
            this.selectSameBlockCheckBox.Name = "selectSameBlockCheckBox";
            this.selectSameBlockCheckBox.UseVisualStyleBackColor = true;
            this.selectSameBlockCheckBox.CheckedChanged += new System.EventHandler(this.EditCheckBox_CheckedChanged);
            // 
            // selectOneRadioButton
            // 
            resources.ApplyResources(this.selectOneRadioButton, "selectOneRadioButton");
            this.selectOneRadioButton.Name = "selectOneRadioButton";
            this.selectOneRadioButton.TabStop = true;
            this.selectOneRadioButton.UseVisualStyleBackColor = true;
            this.selectOneRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // selectRangeRadioButton
            // 
            resources.ApplyResources(this.selectRangeRadioButton, "selectRangeRadioButton");
            this.selectRangeRadioButton.Name = "selectRangeRadioButton";
            this.selectRangeRadioButton.TabStop = true;
            this.selectRangeRadioButton.UseVisualStyleBackColor = true;
            this.selectRangeRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // selectSystemRadioButton
            // 
            resources.ApplyResources(this.selectSystemRadioButton, "selectSystemRadioButton");
            this.selectSystemRadioButton.Name = "selectSystemRadioButton";
            this.selectSystemRadioButton.TabStop = true;
            this.selectSystemRadioButton.UseVisualStyleBackColor = true;
            this.selectSystemRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // selectModePanel
            // 
            this.selectModePanel.Controls.Add(this.selectSystemRadioButton);
            this.selectModePanel.Controls.Add(this.selectRangeRadioButton);
            this.selectModePanel.Controls.Add(this.selectOneRadioButton);
            resources.ApplyResources(this.selectModePanel, "selectModePanel");
            this.selectModePanel.Name = "selectModePanel";
            // 
            // NumberingCreateEditModePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.selectSameBlockCheckBox);
            this.Controls.Add(this.overwriteNumberingCheckBox);
            this.Controls.Add(this.useSameNumberForDuplicateCheckBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.enabledEntityTypeButton);
            this.Controls.Add(this.selectModePanel);
            this.Name = "NumberingCreateEditModePanel";
            this.selectModePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 同一ブロック選択変更イベント
        /// </summary>
        public event EventHandler SelectSameBlockChanged ;

        /// <summary>
        /// 選択モード変更イベント
        /// </summary>
        public event EventHandler RadioChanged ;

        /// <summary>
        /// 対象エンティティ変更イベント
        /// </summary>
        public event EventHandler TargetEntityChanged ;


        /// <summary>
        /// 編集チェック変更イベント
        /// </summary>
        public event EventHandler EditCheckedChanged;

        protected void OnSelectSameBlockChanged(object sender, EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler handler = SelectSameBlockChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnRadioChanged(object sender, EventArgs e)
        {
            EventHandler handler = RadioChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnTargetEntityChanged(object sender, EventArgs e)
        {
            EventHandler handler = TargetEntityChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnEditCheckedChanged(object sender, EventArgs e)
        {
            EventHandler handler = EditCheckedChanged;
            if (handler != null)
                handler(sender, e);
        }

        #region プロパティ

        /// <summary>
        /// 選択モードの状態
        /// </summary>
        public SelectModeType SelectMode
        {
            get
            {
                // Checked in the order One, Range, System. The first checked button wins.
                if (selectOneRadioButton.Checked)
                    return SelectModeType.One;
                if (selectRangeRadioButton.Checked)
                    return SelectModeType.Range;
                if (selectSystemRadioButton.Checked)
                    return SelectModeType.System;

                return SelectModeType.Unknown;
            }

            set
            {
                // Clearing all three first makes Unknown, or any unlisted value, leave nothing
                // selected. Each actual change raises CheckedChanged, so one assignment can raise
                // RadioChanged twice: once for the button turned off and once for the button
                // turned on.
                selectOneRadioButton.Checked = false;
                selectRangeRadioButton.Checked = false;
                selectSystemRadioButton.Checked = false;

                switch (value)
                {
                    case SelectModeType.One:
                        selectOneRadioButton.Checked = true;
                        break;
                    case SelectModeType.Range:
                        selectRangeRadioButton.Checked = true;
                        break;
                    case SelectModeType.System:
                        selectSystemRadioButton.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// 上書きチェックボックス
        /// </summary>
        public bool EnabledOverWriteCheckBox
        {
            get { return overwriteNumberingCheckBox.Enabled; }
            set { overwriteNumberingCheckBox.Enabled = value; }
        }

        /// <summary>
        /// 連動ブリッジ設定
        /// </summary>
        public bool EnabledSelectSameBlockCheckBox
        {
            // Returns false only when the checkbox is both disabled and visible. A hidden checkbox
            // reports true whatever its Enabled value, so IsSelectSameBlock then depends on the
            // checked state alone. WinForms' Visible also reads false while the panel itself is
            // not shown.
            get { return !this.selectSameBlockCheckBox.Enabled && this.selectSameBlockCheckBox.Visible ? false : true; }
            set { this.selectSameBlockCheckBox.Enabled = value; }
        }

        /// <summary>
        /// 重複する座標は同じ品番にする
        /// </summary>
        public bool EnabledUseSameNumberForDuplicateCheckBox
        {
            get { return useSameNumberForDuplicateCheckBox.Enabled; }
            set { useSameNumberForDuplicateCheckBox.Enabled = value; }
        }

        /// <summary>
        /// エンティティ変更
        /// </summary>
        public bool EnabledTargetEntityButton
        {
            get { return enabledEntityTypeButton.Enabled; }
            set { enabledEntityTypeButton.Enabled = value; }
        }

        /// <summary>
        /// 上書き
        /// </summary>
        public bool IsOverWriteChecked
        {
            get { return overwriteNumberingCheckBox.Checked; }
            set { overwriteNumberingCheckBox.Checked = value; }
        }

        /// <summary>
        /// 連動ブリッジ設定
        /// </summary>
        public bool IsSelectSameBlockChecked
        {
            get { return selectSameBlockCheckBox.Checked; }
            set { selectSameBlockCheckBox.Checked = value; }
        }

        /// <summary>
        /// 重複する座標は同じ品番にする
        /// </summary>
        public bool IsUseSameNumberForDuplicateChecked
        {
            get { return useSameNumberForDuplicateCheckBox.Checked; }
            set { useSameNumberForDuplicateCheckBox.Checked = value; }
        }
        #endregion

        /// <summary>
        /// 同じブロックに含まれるエンティティを連動させるか
        /// </summary>
        public bool IsSelectSameBlock()
        {
            // The effective setting: the box must count as enabled and also be checked.
            return EnabledSelectSameBlockCheckBox && IsSelectSameBlockChecked;
        }

        /// <summary>
        /// 重複する座標は同じ品番にする
        /// </summary>
        public bool IsUseSameNumberForDuplicate()
        {
            // A disabled checkbox yields false even if it is still checked.
            return EnabledUseSameNumberForDuplicateCheckBox && useSameNumberForDuplicateCheckBox.Checked;
        }

        /// <summary>
        /// 上書きを行うか
        /// </summary>
        public bool IsOverwrite()
        {
            // Same rule as the other Is* methods: a checked but disabled overwrite box does not
            // request overwriting.
            return EnabledOverWriteCheckBox && overwriteNumberingCheckBox.Checked;
        }

        /// <summary>
        /// 続けてＮＧの分類をセット
        /// </summary>
        public void SetClassification(NumberingClassification classification)
        {
            // Only replaces the stored value. Nothing is raised and no control changes.
            if (this.classification != classification)
            {
                this.classification = classification;
            }
        }

        /// <summary>
        ///　パラメタ取得
        /// </summary>
        public virtual void AcquireParameters()
        {
            // With no command kind, the controls keep their designer defaults.
            if (string.IsNullOrEmpty(cmdKind))
                return;

            // The key is the prefix, a dot, then the kind, for example "...SelectMode.RectDuct".
            // The default is System. Assigning SelectMode here can raise RadioChanged during
            // loading.
            SelectMode = ValleLia.Application.Parameters.GetEnum<SelectModeType>("Cmd.Fabricate.NumberingCreateEditModePanel.SelectMode." + this.cmdKind, SelectModeType.System);

            this.overwriteNumberingCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean("Cmd.Fabricate.NumberingCreateEditModePanel.OverwriteNumberingChecked." + this.cmdKind, false);

            // This key and the next join the kind with no dot, for example
            // "...IsSelectSameBlockCheckedRectDuct". Each must match its counterpart in
            // UpdateParameters exactly, or saved values will not be found. Changing a checked
            // state here raises EditCheckedChanged.
            this.selectSameBlockCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean("Cmd.Fabricate.NumberingCreateEditModePanel.IsSelectSameBlockChecked" + this.cmdKind, false);

            this.useSameNumberForDuplicateCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean("Cmd.Fabricate.NumberingCreateEditModePanel.IsUseSameNumberForDuplicateChecked" + this.cmdKind, false);
        }

        /// <summary>
        ///　パラメタ保存
        /// </summary>
        public virtual void UpdateParameters()
        {
            if (string.IsNullOrEmpty(cmdKind))
                return;

            // Saves the raw selection and checked states, not the enabled-filtered results of the
            // Is* methods. A disabled but checked box is stored as checked.
            ValleLia.Application.Parameters.SetValue<SelectModeType>("Cmd.Fabricate.NumberingCreateEditModePanel.SelectMode." + this.cmdKind , this.SelectMode);

            ValleLia.Application.Parameters.set_Boolean("Cmd.Fabricate.NumberingCreateEditModePanel.OverwriteNumberingChecked." + this.cmdKind, this.overwriteNumberingCheckBox.Checked);

            ValleLia.Application.Parameters.set_Boolean("Cmd.Fabricate.NumberingCreateEditModePanel.IsSelectSameBlockChecked" + this.cmdKind, this.selectSameBlockCheckBox.Checked);

            ValleLia.Application.Parameters.set_Boolean("Cmd.Fabricate.NumberingCreateEditModePanel.IsUseSameNumberForDuplicateChecked" + this.cmdKind, this.useSameNumberForDuplicateCheckBox.Checked);
        }

        #region イベントハンドラ

        /// <summary>
        /// エンティティ変更ボタンをクリックしたときに発生
        /// </summary>
        public void EnabledEntityTypeButton_ButtonClick(object sender, EventArgs e)
        {
            // The dialog gets the current command kind and classification. TargetEntityChanged is
            // raised only when the dialog returns OK, with the button as sender.
            if (ValleLia.Application.ModalDialog.Show(new NumberingCreateEditModePanelTargetDialog(cmdKind, classification)) == DialogResult.OK)
            {
                OnTargetEntityChanged(sender, e);
            }
        }

        /// <summary>
        /// エンティティ選択モード（１個選択、範囲選択、範囲選択内のエンティティ全追加）の値が変更されたときに発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Raised for both the button being unchecked and the one being checked. Handlers that
            // read SelectMode during the first call may see Unknown or the old mode.
            OnRadioChanged(sender, e );
        }

        /// <summary>
        /// 上書きチェックの値が変更されたときに発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // One handler serves all three checkboxes. The sender tells listeners which checkbox
            // changed.
            OnEditCheckedChanged(sender, e);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Child controls added to Controls are disposed by base.Dispose. Only the optional
        /// components container is handled here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }

}
