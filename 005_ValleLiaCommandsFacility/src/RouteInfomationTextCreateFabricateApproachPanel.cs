/*
 * A WinForms panel for choosing single or multiple selection, whether routes and fittings are
 * targets, and the only-one option, and for keeping those choices as booleans in Parameters. The
 * constructor stores the format type, which sets the key prefix and hides the route and fitting
 * section for "FabricateNumberDuct". AcquireParameters loads the values into the controls, and
 * UpdateParameters writes them back under the same keys. Each control's change is raised again as
 * a panel event with the panel as sender.
 */
using static ValleLia.Application;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// ルート情報文字のコマンド操作コントロールクラスです。
    /// </summary>
    public class RouteInfomationTextCreateFabricateApproachPanel : UserControl, ICommandChildPanel
    {
        private System.Windows.Forms.RadioButton radioButtonSingle;
        private System.Windows.Forms.RadioButton radioButtonMulti;
        private System.Windows.Forms.Label labelSelect;
        private System.Windows.Forms.Label labelTarget;
        private System.Windows.Forms.CheckBox checkBoxRoute;
        private System.Windows.Forms.CheckBox checkBoxFitting;
        private System.Windows.Forms.CheckBox checkBoxOnlyOne;
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and Dispose only
        /// disposes the base control.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Used as the last segment of every parameter key, so each format type keeps its own saved
        /// settings.
        /// </summary>
        private string formatType;
        /// <summary>
        /// Holds the last mode reported. A mode change fires CheckedChanged on both radio buttons,
        /// and comparing with this field lets MultipleSelectModeChanged fire once per change.
        /// </summary>
        private bool prevSelectMode = false;
        private bool showTarget = true;

        /// <summary>
        /// ルート情報文字のコマンド操作コントロールのコンストラクタです。
        /// </summary>
        /// <param name="formatType">文字列の書式区分</param>
        public RouteInfomationTextCreateFabricateApproachPanel(string formatType)
        {
            // If construction fails, the controls already created are disposed before the
            // exception is rethrown.
            try
            {
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.formatType = formatType;

                if (formatType == "FabricateNumberDuct")
                {
                    this.ShowTarget = false;
                }

                // Sets the baseline to the designer default, so the first real switch to multiple
                // mode counts as a change.
                prevSelectMode = MultipleSelectMode;

                this.Text = "記入方法";
            }
            catch
            {
                Dispose();

                throw;
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージリソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteInfomationTextCreateFabricateApproachPanel));
            this.radioButtonSingle = new System.Windows.Forms.RadioButton();
            this.radioButtonMulti = new System.Windows.Forms.RadioButton();
            this.labelSelect = new System.Windows.Forms.Label();
            this.labelTarget = new System.Windows.Forms.Label();
            this.checkBoxRoute = new System.Windows.Forms.CheckBox();
            this.checkBoxFitting = new System.Windows.Forms.CheckBox();
            this.checkBoxOnlyOne = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // radioButtonSingle
            // 
            resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
            this.radioButtonSingle.Checked = true;
            this.radioButtonSingle.Name = "radioButtonSingle";
            this.radioButtonSingle.TabStop = true;
            this.radioButtonSingle.UseVisualStyleBackColor = true;
            this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.RadioButtonSingleMulti_CheckedChanged);
            // 
            // radioButtonMulti
            // 
            resources.ApplyResources(this.radioButtonMulti, "radioButtonMulti");
            this.radioButtonMulti.Name = "radioButtonMulti";
            this.radioButtonMulti.UseVisualStyleBackColor = true;
            this.radioButtonMulti.CheckedChanged += new System.EventHandler(this.RadioButtonSingleMulti_CheckedChanged);
            // 
            // labelSelect
            // 
            resources.ApplyResources(this.labelSelect, "labelSelect");
            this.labelSelect.Name = "labelSelect";
            // 
            // labelTarget
            // 
            resources.ApplyResources(this.labelTarget, "labelTarget");
            this.labelTarget.Name = "labelTarget";
            // 
            // checkBoxRoute
            // 
            resources.ApplyResources(this.checkBoxRoute, "checkBoxRoute");
            this.checkBoxRoute.Checked = true;
            this.checkBoxRoute.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRoute.Name = "checkBoxRoute";
            this.checkBoxRoute.UseVisualStyleBackColor = true;
            this.checkBoxRoute.CheckedChanged += new System.EventHandler(this.CheckBoxRoute_CheckedChanged);
            // 
            // checkBoxFitting
            // 
            resources.ApplyResources(this.checkBoxFitting, "checkBoxFitting");
            this.checkBoxFitting.Checked = true;
            this.checkBoxFitting.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFitting.Name = "checkBoxFitting";
            this.checkBoxFitting.UseVisualStyleBackColor = true;
            this.checkBoxFitting.CheckedChanged += new System.EventHandler(this.CheckBoxFitting_CheckedChanged);
            // 
            // checkBoxOnlyOne
            // 
            resources.ApplyResources(this.checkBoxOnlyOne, "checkBoxOnlyOne");
            this.checkBoxOnlyOne.Checked = true;
            this.checkBoxOnlyOne.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxOnlyOne.Name = "checkBoxOnlyOne";
            this.checkBoxOnlyOne.UseVisualStyleBackColor = true;
            this.checkBoxOnlyOne.CheckedChanged += new System.EventHandler(this.CheckBoxOnlyOne_CheckedChanged);
            // 
            // RouteInfomationTextCreateFabricateApproachPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxOnlyOne);
            this.Controls.Add(this.checkBoxFitting);
            this.Controls.Add(this.checkBoxRoute);
            this.Controls.Add(this.labelTarget);
            this.Controls.Add(this.labelSelect);
            this.Controls.Add(this.radioButtonMulti);
            this.Controls.Add(this.radioButtonSingle);
            this.Name = "RouteInfomationTextCreateFabricateApproachPanel";
            this.ResumeLayout(false);
        }


        #region プロパティ

        /// <summary>
        /// 複数選択モードかどうかを取得/設定します。
        /// </summary>
        public bool MultipleSelectMode
        {
            get
            {
                return this.radioButtonMulti.Checked;
            }

            // Both buttons are set because unchecking radioButtonMulti alone does not check
            // radioButtonSingle. Setting both keeps exactly one checked when value is false.
            set
            {
                this.radioButtonMulti.Checked = value;
                this.radioButtonSingle.Checked = !value;
            }
        }

        /// <summary>
        /// ルート指定チェックボックスの値を取得/設定します。
        /// </summary>
        public bool CheckedRoute
        {
            get
            {
                // When the target section is disabled or hidden, this reads true whatever the
                // checkbox shows. For example, with ShowTarget false it returns true even if
                // checkBoxRoute is unchecked.
                return EnableTarget ? this.checkBoxRoute.Checked : true;
            }

            set
            {
                this.checkBoxRoute.Checked = value;
            }
        }

        /// <summary>
        /// 継ぎ手指定チェックボックスの値を取得/設定します。
        /// </summary>
        public bool CheckedFitting
        {
            get
            {
                return EnableTarget ? this.checkBoxFitting.Checked : true;
            }

            set
            {
                this.checkBoxFitting.Checked = value;
            }
        }

        /// <summary>
        /// 複数出図チェックボックスの値を取得/設定します。
        /// </summary>
        public bool CheckedOnlyOne
        {
            get
            {
                return this.checkBoxOnlyOne.Checked;
            }

            set
            {
                this.checkBoxOnlyOne.Checked = value;
            }
        }

        /// <summary>
        /// ルート指定選択部を出すかどうかを取得/設定します。
        /// </summary>
        public bool ShowTarget
        {
            get
            {
                // Control.Visible also reads false while any parent is hidden, so this returns the
                // value last assigned and not the on-screen state.
                return this.showTarget;
            }

            set
            {
                // Visible stays false while any parent is hidden, so the assigned value is kept
                // here and read back by the getter.
                this.showTarget = value;
                this.labelTarget.Visible = value;
                this.checkBoxRoute.Visible = value;
                this.checkBoxFitting.Visible = value;
            }
        }

        /// <summary>
        /// ルート指定選択部の入力設定を取得/設定します。
        /// </summary>
        public bool EnableTarget
        {
            get
            {
                // This reads false whenever the section is hidden, even if labelTarget is still
                // enabled. That makes CheckedRoute and CheckedFitting fall back to true.
                return ShowTarget ? this.labelTarget.Enabled : false;
            }

            set
            {
                // While the section is hidden, the assignment is ignored and the controls keep
                // their previous Enabled state.
                if (ShowTarget == true)
                {
                    this.labelTarget.Enabled = value;
                    this.checkBoxRoute.Enabled = value;
                    this.checkBoxFitting.Enabled = value;
                }
            }
        }

        #endregion

        #region イベント

        /// <summary>
        /// 複数選択モードに変更されたときのイベントです。
        /// </summary>
        public event EventHandler MultipleSelectModeChanged;

        /// <summary>
        /// ルートチェックに変更されたときのイベントです。
        /// </summary>
        public event EventHandler TargetRouteCheckChanged;

        /// <summary>
        /// 継ぎ手チェックに変更されたときのイベントです。
        /// </summary>
        public event EventHandler TargetFittingCheckChanged;

        /// <summary>
        /// 複数出図チェックに変更されたときのイベントです。
        /// </summary>
        public event EventHandler OnlyOneCheckChanged;

        #endregion

        /// <summary>
        /// 子パネルコントロールからパラメータを取得します。
        /// </summary>
        public virtual void AcquireParameters()
        {
            // For example, the route key is
            // "CmdPanel.Facility.RouteInfomationTextCreateFabricateApproachPanel." followed by
            // formatType and ".Route".
            string parameterHeader = "CmdPanel.Facility.RouteInfomationTextCreateFabricateApproachPanel." + formatType;

            this.MultipleSelectMode = Parameters.GetBoolean($"{parameterHeader}.MultipleSelect", false);
            // A hidden section loads nothing here, so its checkboxes keep their designer default
            // of checked.
            if (ShowTarget == true)
            {
                // These assignments fire TargetRouteCheckChanged and TargetFittingCheckChanged
                // when the loaded value differs from the current one.
                this.CheckedRoute = Parameters.GetBoolean($"{parameterHeader}.Route", true);
                this.CheckedFitting = Parameters.GetBoolean($"{parameterHeader}.Fitting", true);
            }
            this.CheckedOnlyOne = Parameters.GetBoolean($"{parameterHeader}.OnlyOne", true);
        }

        /// <summary>
        /// 子パネルコントロールをパラメータに保存します。
        /// </summary>
        public virtual void UpdateParameters()
        {
            string parameterHeader = "CmdPanel.Facility.RouteInfomationTextCreateFabricateApproachPanel." + formatType;

            // Setting MultipleSelectMode also raises MultipleSelectModeChanged through the radio
            // handler when the mode differs.
            Parameters.set_Boolean($"{parameterHeader}.MultipleSelect", this.MultipleSelectMode);
            if (ShowTarget == true)
            {
                // The getter returns true while the section is disabled, so a disabled section
                // saves true rather than the checkbox's own state.
                Parameters.set_Boolean($"{parameterHeader}.Route", this.CheckedRoute);
                Parameters.set_Boolean($"{parameterHeader}.Fitting", this.CheckedFitting);
            }
            Parameters.set_Boolean($"{parameterHeader}.OnlyOne", this.CheckedOnlyOne);
        }


        #region イベント

        /// <summary>
        /// Shared by both radio buttons. The comparison filters out the intermediate event in which
        /// neither or both buttons look checked for the new mode.
        /// </summary>
        private void RadioButtonSingleMulti_CheckedChanged(object sender, EventArgs e)
        {
            if (prevSelectMode != this.MultipleSelectMode)
            {
                prevSelectMode = this.MultipleSelectMode;
                MultipleSelectModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void CheckBoxRoute_CheckedChanged(object sender, EventArgs e)
        {
            // Raised for user clicks and for programmatic sets alike, including those made by
            // AcquireParameters.
            TargetRouteCheckChanged?.Invoke(this, EventArgs.Empty);
        }

        private void CheckBoxFitting_CheckedChanged(object sender, EventArgs e)
        {
            TargetFittingCheckChanged?.Invoke(this, EventArgs.Empty);
        }

        private void CheckBoxOnlyOne_CheckedChanged(object sender, EventArgs e)
        {
            // Raised with the panel as sender, so subscribers read the value through
            // CheckedOnlyOne and not through the checkbox.
            OnlyOneCheckChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
