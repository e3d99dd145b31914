/*
 * A settings panel for the overlapping-entity deletion command with two check boxes whose states
 * persist in the application Parameters. The constructor loads both states, false by default,
 * before it attaches the change handlers. After that, every toggle is written at once, and only
 * the external-reference box is also forwarded as an event.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 重複図形の削除の設定パネル: 外部参照のレイヤーを含めるか、レイヤーの違う図形も削除するか。
    /// 指定は Parameters に残す。
    /// </summary>
    public class DeleteOfOverlapEntitySettingPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        /// <summary>
        /// Prefix shared by both Parameters keys: KEY + "External" and KEY + "DifferentLayer".
        /// </summary>
        private const string KEY = "CmdPanel.Drawing.DeleteOfOverlapEntitySettingPanel.";

        private System.Windows.Forms.CheckBox checkBoxExternal;
        private System.Windows.Forms.CheckBox checkBoxDifferentLayer;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="command">このパネルを使うコマンド</param>
        public DeleteOfOverlapEntitySettingPanel(Command command)
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.Text = "設定";
            this.checkBoxExternal.Checked = ValleLia.Application.Parameters.GetBoolean(KEY + "External", false);
            this.checkBoxDifferentLayer.Checked = ValleLia.Application.Parameters.GetBoolean(KEY + "DifferentLayer", false);
            // The handlers are attached only after the stored values are applied. Attaching them
            // first would make the load write the same values back and raise
            // External_CheckedChanged.
            this.checkBoxExternal.CheckedChanged += new System.EventHandler(this.checkBoxExternal_CheckedChanged);
            this.checkBoxDifferentLayer.CheckedChanged += new System.EventHandler(this.checkBoxDifferentLayer_CheckedChanged);
        }

        private void InitializeComponent()
        {
            this.checkBoxExternal = new System.Windows.Forms.CheckBox();
            this.checkBoxDifferentLayer = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxExternal
            // 
            this.checkBoxExternal.AutoSize = true;
            this.checkBoxExternal.Location = new System.Drawing.Point(8, 6);
            this.checkBoxExternal.Name = "checkBoxExternal";
            this.checkBoxExternal.Text = "外部参照を含む";
            this.checkBoxExternal.UseVisualStyleBackColor = true;
            // 
            // checkBoxDifferentLayer
            // 
            this.checkBoxDifferentLayer.AutoSize = true;
            this.checkBoxDifferentLayer.Location = new System.Drawing.Point(8, 28);
            this.checkBoxDifferentLayer.Name = "checkBoxDifferentLayer";
            this.checkBoxDifferentLayer.Text = "レイヤーが異なる要素も削除する";
            this.checkBoxDifferentLayer.UseVisualStyleBackColor = true;
            // 
            // DeleteOfOverlapEntitySettingPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxExternal);
            this.Controls.Add(this.checkBoxDifferentLayer);
            this.Name = "DeleteOfOverlapEntitySettingPanel";
            this.Size = new System.Drawing.Size(220, 54);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>外部参照を含むの指定が変わった</summary>
        public event EventHandler External_CheckedChanged;

        /// <summary>外部参照のレイヤーの図形も対象にする場合に true</summary>
        public bool IsContainsExternalLayer { get { return this.checkBoxExternal.Checked; } }

        /// <summary>レイヤーの違う重なった図形も削除する場合に true (false ならデザインの近いものだけ)</summary>
        public bool IsDeleteOfDifferentLayer { get { return this.checkBoxDifferentLayer.Checked; } }

        /// <summary>
        /// Both hooks are empty because each check box saves itself on every change.
        /// </summary>
        public virtual void AcquireParameters() { }

        public virtual void UpdateParameters() { }

        private void checkBoxExternal_CheckedChanged(object sender, EventArgs e)
        {
            ValleLia.Application.Parameters.set_Boolean(KEY + "External", this.checkBoxExternal.Checked);
            this.External_CheckedChanged?.Invoke(this, e);
        }

        private void checkBoxDifferentLayer_CheckedChanged(object sender, EventArgs e)
        {
            // This change is stored but raises no event, so callers see it only by reading
            // IsDeleteOfDifferentLayer.
            ValleLia.Application.Parameters.set_Boolean(KEY + "DifferentLayer", this.checkBoxDifferentLayer.Checked);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
