using System.Windows.Forms;
using ValleLia.Forms.Controls;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.General
{
    partial class MeasureCreatePanelSelect
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components is object)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureCreatePanelSelect));
            pointRadioButton = new RadioButton();
            entityRadioButton = new RadioButton();
            helpIcon = new HelpIcon();
            SuspendLayout();
            // 
            // pointRadioButton
            // 
            pointRadioButton.Checked = true;
            resources.ApplyResources(pointRadioButton, "pointRadioButton");
            pointRadioButton.Name = "pointRadioButton";
            pointRadioButton.TabStop = true;
            pointRadioButton.UseVisualStyleBackColor = true;
            pointRadioButton.CheckedChanged += new System.EventHandler(this.PointRadioButton_CheckedChanged);
            // 
            // entityRadioButton
            // 
            resources.ApplyResources(entityRadioButton, "entityRadioButton");
            entityRadioButton.Name = "entityRadioButton";
            entityRadioButton.UseVisualStyleBackColor = true;
            // 
            // helpIcon
            // 
            resources.ApplyResources(helpIcon, "helpIcon");
            helpIcon.Name = "helpIcon";
            helpIcon.PageName = "MeasureCreatePanelSelect";
            // 
            // MeasureCreatePanelSelect
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(helpIcon);
            Controls.Add(pointRadioButton);
            Controls.Add(entityRadioButton);
            Name = "MeasureCreatePanelSelect";
            ResumeLayout(false);
        }

        #endregion

        private MeasureCreatePanelSelect contextRibbon;

        private System.Windows.Forms.RadioButton pointRadioButton;
        private System.Windows.Forms.RadioButton entityRadioButton;

        private HelpIcon helpIcon;
        private MeasureCreatePanelLength lengthPanel;
    }
}
