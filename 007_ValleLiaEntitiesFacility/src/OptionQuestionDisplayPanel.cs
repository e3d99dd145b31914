/*
 * A WinForms settings panel that shows three check boxes, each bound to a boolean key under
 * StaticSettings.Facility in LocalSettings. ImportSettings copies the stored values into the
 * boxes, reading a missing key as true. ExportSettings writes the boxes back and sets
 * AllDrawingUpdate when either display key changed. The remaining interface hooks are empty.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// COption パネル
    /// </summary>
    public class OptionQuestionDisplayPanel : UserControl,ILocalSettingsPanel
    {
        private System.Windows.Forms.CheckBox checkBox;
        private System.Windows.Forms.CheckBox checkBox1;
        /// <summary>
        /// Laid out from the "checkBox2" resources, and bound to the CrossMarkDisplay key rather
        /// than QuestionDisplay.
        /// </summary>
        private System.Windows.Forms.CheckBox optionQuestionDisplay;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        public OptionQuestionDisplayPanel()
        {
            // この呼び出しは、コンストラクタ初期化には常に必要です。
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "禁止规则";
        }

        /// <summary>
        ///  使用されているすべてのリソースを後始末します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The try/finally makes sure base disposal still runs if freeing the designer
            // container throws.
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
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        #region コンポーネント デザイナにより生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionQuestionDisplayPanel));
            this.checkBox = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.optionQuestionDisplay = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBox
            // 
            resources.ApplyResources(this.checkBox, "checkBox");
            this.checkBox.Name = "checkBox";
            this.checkBox.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // optionQuestionDisplay
            // 
            resources.ApplyResources(this.optionQuestionDisplay, "checkBox2");
            this.optionQuestionDisplay.Name = "checkBox2";
            this.optionQuestionDisplay.UseVisualStyleBackColor = true;
            // 
            // OptionQuestionDisplayPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.optionQuestionDisplay);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.checkBox);
            this.Name = "OptionQuestionDisplayPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        virtual public void ImportSettings(LocalSettingsData data)
        {
            checkBox.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.QuestionDisplay", true);
            optionQuestionDisplay.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.CrossMarkDisplay", true);
            // NgOverLap is loaded like the other two keys, but ExportSettings never uses it to
            // trigger a redraw.
            checkBox1.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.NgOverLap", true);
        }
        virtual public void ExportSettings(LocalSettingsData data,LocalSettingsStatus status)
        {
            // The stored value is read before set_Boolean overwrites it. For example, if the key
            // is missing (read as true) and the box is unchecked, a full redraw is flagged.
            // Comparing after the write would never see a change.
            if (data.LocalSettings.GetBoolean("StaticSettings.Facility.QuestionDisplay", true) != checkBox.Checked)
            {
                status.AllDrawingUpdate = true;
            }
            data.LocalSettings.set_Boolean("StaticSettings.Facility.QuestionDisplay", this.checkBox.Checked);
            if (data.LocalSettings.GetBoolean("StaticSettings.Facility.CrossMarkDisplay", true) != optionQuestionDisplay.Checked)
            {
                status.AllDrawingUpdate = true;
            }

            data.LocalSettings.set_Boolean("StaticSettings.Facility.CrossMarkDisplay", this.optionQuestionDisplay.Checked);
            // There is no comparison here, so changing NgOverLap alone leaves AllDrawingUpdate as
            // it was.
            data.LocalSettings.set_Boolean("StaticSettings.Facility.NgOverLap", this.checkBox1.Checked);
        }
        /// <summary>
        /// Empty virtual implementations of ILocalSettingsPanel hooks that a subclass may override.
        /// </summary>
        virtual public void UpdatePanel (ILocalSettingsDialog dialog)
        { 
        }
        virtual public void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }
    }
}
