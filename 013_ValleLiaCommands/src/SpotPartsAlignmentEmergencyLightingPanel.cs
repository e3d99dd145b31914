/*
 * A WinForms panel with three check boxes whose labels give illuminance levels in lux for an
 * emergency lighting area. AcquireParameters loads stored booleans into the boxes and
 * UpdateParameters writes them back, both under keys built from one shared prefix. Any change to a
 * box raises PanelChanged so the hosting form can react. IncandescentLampMode relabels the three
 * boxes between two sets of lux values without touching their checked state, and
 * MoveFocusByEnterKey puts the boxes in one Enter-key group.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Application = ValleLia.Application;

using ValleLia.Forms;

namespace ValleLia.Commands
{
    /// <summary>
    /// 設計エリアのパネル
    /// </summary>
    public class SpotPartsAlignmentEmergencyLightingPanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        private Label label1;
        private CheckBox checkBoxBrightestLx;
        private CheckBox checkBoxMiddleLx;
        private CheckBox checkBoxDarkestLx;
        private Forms.Controls.HelpIcon helpIconEmergencyLightingArea;
        /// <summary>
        /// Never assigned in this class, so it stays null and Dispose skips it.
        /// </summary>
        private Container components = null;
        private const string prefixParametersKey = "CmdPanel.General.SpotPartsAlignmentEmergencyLightingPanel.Area.";

        /// <summary>
        /// Stored inverted, so its default false means incandescent mode is on from the start.
        /// </summary>
        private bool isNotIncandescentLampMode = false;

        /// <summary>
        /// 初期設定
        /// </summary>
        public SpotPartsAlignmentEmergencyLightingPanel()
        {
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

            }
            catch
            {
                // If building the controls fails partway, the partly built control is disposed
                // before the exception is rethrown.
                base.Dispose(true);
                throw;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                // Runs in finally so the control itself is disposed even if disposing the
                // components throws.
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SpotPartsAlignmentEmergencyLightingPanel));
            this.label1 = new Label();
            this.checkBoxBrightestLx = new CheckBox();
            this.checkBoxMiddleLx = new CheckBox();
            this.checkBoxDarkestLx = new CheckBox();
            this.helpIconEmergencyLightingArea = new Forms.Controls.HelpIcon();
            this.SuspendLayout();
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // checkBoxBrightestLx
            //
            resources.ApplyResources(this.checkBoxBrightestLx, "checkBoxBrightestLx");
            this.checkBoxBrightestLx.Checked = true;
            this.checkBoxBrightestLx.CheckState = CheckState.Checked;
            this.checkBoxBrightestLx.Name = "checkBoxBrightestLx";
            this.checkBoxBrightestLx.UseVisualStyleBackColor = true;
            this.checkBoxBrightestLx.CheckedChanged += new EventHandler(this.CheckBoxBrightestLx_CheckedChanged);
            //
            // checkBoxMiddleLx
            //
            resources.ApplyResources(this.checkBoxMiddleLx, "checkBoxMiddleLx");
            this.checkBoxMiddleLx.Name = "checkBoxMiddleLx";
            this.checkBoxMiddleLx.UseVisualStyleBackColor = true;
            this.checkBoxMiddleLx.CheckedChanged += new EventHandler(this.CheckBoxMiddleLx_CheckedChanged);
            //
            // checkBoxDarkestLx
            //
            resources.ApplyResources(this.checkBoxDarkestLx, "checkBoxDarkestLx");
            this.checkBoxDarkestLx.Name = "checkBoxDarkestLx";
            this.checkBoxDarkestLx.UseVisualStyleBackColor = true;
            this.checkBoxDarkestLx.CheckedChanged += new EventHandler(this.CheckBoxDarkestLx_CheckedChanged);
            //
            // helpIconEmergencyLightingArea
            //
            resources.ApplyResources(this.helpIconEmergencyLightingArea, "helpIconEmergencyLightingArea");
            this.helpIconEmergencyLightingArea.Name = "helpIconEmergencyLightingArea";
            this.helpIconEmergencyLightingArea.PageName = "LuminaireEmergencyLightingIlluminationArea";
            //
            // SpotPartsAlignmentEmergencyLightingPanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconEmergencyLightingArea);
            this.Controls.Add(this.checkBoxDarkestLx);
            this.Controls.Add(this.checkBoxMiddleLx);
            this.Controls.Add(this.checkBoxBrightestLx);
            this.Controls.Add(this.label1);
            this.Name = "SpotPartsAlignmentEmergencyLightingPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 白熱灯モード
        /// </summary>
        public bool IncandescentLampMode
        {
            get { return this.isNotIncandescentLampMode == false; }
            set
            {
                // Labels are rewritten only when the mode actually changes; setting true on a new
                // panel does nothing, so the texts applied from resources stay in place.
                if (this.isNotIncandescentLampMode != (value == false))
                {
                    if (value)
////白熱灯
                    {
                        this.checkBoxBrightestLx.Text = "1 (lx)";
                        this.checkBoxMiddleLx.Text = "0.5 (lx)";
                        this.checkBoxDarkestLx.Text = "0.25 (lx)";
                    }
                    else
                    {
                        // Each value here is double its incandescent counterpart: 2, 1 and 0.5 lx
                        // against 1, 0.5 and 0.25 lx.
                        this.checkBoxBrightestLx.Text = "2 (lx)";
                        this.checkBoxMiddleLx.Text = "1 (lx)";
                        this.checkBoxDarkestLx.Text = "0.5 (lx)";
                    }
                    this.isNotIncandescentLampMode = (value == false);
                }
            }
        }

        #region "チェックボックス"
        /// <summary>
        /// チェックボックス取得・設定（最明るさ(lx)）
        /// </summary>
        public bool CheckBrightestLux
        {
            get { return this.checkBoxBrightestLx.Checked; }
            set { this.checkBoxBrightestLx.Checked = value; }
        }
        /// <summary>
        /// チェックボックス取得・設定（中間）
        /// </summary>
        public bool CheckMiddleLux
        {
            get { return this.checkBoxMiddleLx.Checked; }
            set { this.checkBoxMiddleLx.Checked = value; }
        }
        /// <summary>
        /// チェックボックス取得・設定（最暗所）
        /// </summary>
        public bool CheckDarkestLux
        {
            get { return this.checkBoxDarkestLx.Checked; }
            set { this.checkBoxDarkestLx.Checked = value; }
        }
        #endregion

        public event EventHandler PanelChanged;

        /// <summary>
        /// 登録されたパラメータから入力項目に設定します。
        /// </summary>
        public virtual void AcquireParameters()
        {
////最明るさ(lx)
            this.CheckBrightestLux = Application.Parameters.GetBoolean(prefixParametersKey + "BrightestLux", true);
            // The defaults apply when nothing is stored; only the brightest box starts checked,
            // which matches the designer's initial state.
            this.CheckMiddleLux = Application.Parameters.GetBoolean(prefixParametersKey + "MiddleLux", false);
////最暗所
            this.CheckDarkestLux = Application.Parameters.GetBoolean(prefixParametersKey + "DarkestLux", false);
        }

        /// <summary>
        /// 入力項目を登録されたパラメータに設定します。
        /// </summary>
        public virtual void UpdateParameters()
        {
////最明るさ(lx)
            Application.Parameters.set_Boolean(prefixParametersKey + "BrightestLux", this.CheckBrightestLux);
            // These keys must stay identical to those in AcquireParameters, or saved choices will
            // not come back on the next load.
            Application.Parameters.set_Boolean(prefixParametersKey + "MiddleLux", this.CheckMiddleLux);
////最暗所
            Application.Parameters.set_Boolean(prefixParametersKey + "DarkestLux", this.CheckDarkestLux);
        }

        /// <summary>
        /// ダイアログのEnterキーの動作順序とグループを設定する。
        /// </summary>
        /// <param name="list"></param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // All three boxes share group 3, so the Enter key moves through them in the order they
            // are added here.
            list.Add(this.checkBoxBrightestLx, 3);
            list.Add(this.checkBoxMiddleLx, 3);
            list.Add(this.checkBoxDarkestLx, 3);
        }

        #region "コントロールの表示変更"

        /// <summary>
        /// 「最明るさ(lx)」がチェックされた場合、表示変更要求をする。
        /// </summary>
        private void CheckBoxBrightestLx_CheckedChanged(object sender, EventArgs e)
        {
            // Setting a Check property from code, as AcquireParameters does, also raises this when
            // the value changes, so PanelChanged can fire while loading.
            this.PanelChanged?.Invoke(this, e);
        }
        private void CheckBoxMiddleLx_CheckedChanged(object sender, EventArgs e)
        {
            this.PanelChanged?.Invoke(this, e);
        }
        /// <summary>
        /// 「最暗所」がチェックされた場合、表示変更要求をする。
        /// </summary>
        private void CheckBoxDarkestLx_CheckedChanged(object sender, EventArgs e)
        {
            this.PanelChanged?.Invoke(this, e);
        }

        #endregion
    }
}
