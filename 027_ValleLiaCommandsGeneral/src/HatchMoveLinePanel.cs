/*
 * A panel with a single "keep angle" check box stores that setting under a fixed application
 * parameter key. A second instance, such as one shown in a context menu, can be linked to a source
 * panel with InitContextPanel. Each change on the linked copy is then copied back to the source,
 * and IsKeepAngleChanged is raised.
 */
using ValleLia.Entities.Architecture;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    public class HatchMoveLinePanel : UserControl, ICommandChildPanel
    {
        private System.Windows.Forms.CheckBox checkBox_KeepAngle;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// This is the source panel this instance mirrors into. It is null until InitContextPanel
        /// is called.
        /// </summary>
        HatchMoveLinePanel panel;

        public HatchMoveLinePanel()
        {
            // If construction throws before ctorComplete is set, the finally block disposes the
            // control.
            bool ctorComplete = false;
            try
            {
                // この呼び出しは、Windows フォーム デザイナで必要です。
                InitializeComponent();
                // UserControlのフォントをシステムフォントに設定
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                Text = "作図方法";
                ctorComplete = true;
            }
            finally
            {
                if (!ctorComplete)
                    base.Dispose(true);
            }
        }


        #region Windows フォーム デザイナで生成されたコード
        /// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HatchMoveLinePanel));
            this.checkBox_KeepAngle = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBox_KeepAngle
            // 
            resources.ApplyResources(this.checkBox_KeepAngle, "checkBox_KeepAngle");
            this.checkBox_KeepAngle.Name = "checkBox_KeepAngle";
            this.checkBox_KeepAngle.UseVisualStyleBackColor = true;
            this.checkBox_KeepAngle.CheckedChanged += new System.EventHandler(this.checkBox_KeepAngle_CheckedChanged);
            // 
            // HatchMoveLinePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBox_KeepAngle);
            this.Name = "HatchMoveLinePanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        /// <summary>
        /// 破棄
        /// </summary> 
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public event System.EventHandler<System.EventArgs> IsKeepAngleChanged;

        protected void raise_IsKeepAngleChanged(object value0, System.EventArgs value1)
        {
            System.EventHandler<System.EventArgs> handler = IsKeepAngleChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        public bool IsKeepAngle
        {
            get
            {
                return checkBox_KeepAngle.Checked;
            }
            set
            {
                checkBox_KeepAngle.Checked = value;
            }
        }

        public virtual void AcquireParameters()
        {
            var name = "CmdPanel.Common.HatchMoveLinePanel.IsKeepAngle";
            // The value is read with false passed as the default. The key must match the one
            // written in UpdateParameters.
            IsKeepAngle = ValleLia.Application.Parameters.GetBoolean(name, false);
        }

        public virtual void UpdateParameters()
        {
            var name = "CmdPanel.Common.HatchMoveLinePanel.IsKeepAngle";
            // The value is written under the same key string that AcquireParameters reads.
            ValleLia.Application.Parameters.set_Boolean(name, IsKeepAngle);
        }

        /// <summary>
        /// コンテキストメユー用オプションパネルの初期化
        /// </summary>
        /// <param name="control"></param>
        public void InitContextPanel(HatchMoveLinePanel control)
        {
            // The state is copied before panel is set. The CheckedChanged this may fire therefore
            // finds panel still null and does not write back to the source.
            checkBox_KeepAngle.Checked = control.checkBox_KeepAngle.Checked;
            panel = control;
        }

        private void checkBox_KeepAngle_CheckedChanged(object sender, System.EventArgs e)
        {
            if (panel != null)
            {
                // Setting the source's check box fires its own handler, and that handler raises
                // the source's IsKeepAngleChanged when the value actually changes.
                panel.checkBox_KeepAngle.Checked = IsKeepAngle;
            }

            raise_IsKeepAngleChanged(this, EventArgs.Empty);
        }
    }
}
