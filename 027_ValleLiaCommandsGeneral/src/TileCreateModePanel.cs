/*
 * Radio-button panel that chooses whether the tile region is given by points or by picking
 * entities. IsSelectEntity reads the entity button and sets both buttons. Only the point button's
 * CheckedChanged raises RadioChanged, and it still fires on every switch because that button flips
 * with each change. The choice is loaded and saved as a boolean parameter that defaults to point
 * mode.
 */
namespace ValleLia.Commands.General
{
    using System;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    using static ValleLia.Application;

    public class TileCreateModePanel : UserControl, ICommandChildPanel
    {
        private System.Windows.Forms.RadioButton selectPointRadioButton;
        private System.Windows.Forms.RadioButton selectEntityRadioButton;

        // components 変数へのパスがデザイナに必要です。
        private System.ComponentModel.Container components = null;

        public TileCreateModePanel()
        {
            // If setup throws, the control is disposed and the exception rethrown, so a half-built
            // control is released.
            try
            {
                // この呼び出しは Windows.Forms フォーム デザイナで必要です。
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "指定方法";
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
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
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TileCreateModePanel));
            this.selectPointRadioButton = new System.Windows.Forms.RadioButton();
            this.selectEntityRadioButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // selectPointRadioButton
            // 
            resources.ApplyResources(this.selectPointRadioButton, "selectPointRadioButton");
            this.selectPointRadioButton.Name = "selectPointRadioButton";
            this.selectPointRadioButton.TabStop = true;
            this.selectPointRadioButton.UseVisualStyleBackColor = true;
            this.selectPointRadioButton.CheckedChanged += new System.EventHandler(this.SelectPointRadioButton_CheckedChanged);
            // 
            // selectEntityRadioButton
            // 
            resources.ApplyResources(this.selectEntityRadioButton, "selectEntityRadioButton");
            this.selectEntityRadioButton.Name = "selectEntityRadioButton";
            this.selectEntityRadioButton.TabStop = true;
            this.selectEntityRadioButton.UseVisualStyleBackColor = true;
            // 
            // TileCreateModePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.selectEntityRadioButton);
            this.Controls.Add(this.selectPointRadioButton);
            this.Name = "TileCreateModePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Raised on each mode switch; TileCreate subscribes to reset its selection.
        /// </summary>
        public event EventHandler RadioChanged;

        protected void RaiseRadioChanged(Object sender, EventArgs e)
        {
            EventHandler handler = RadioChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public bool IsSelectEntity
        {
            get { return selectEntityRadioButton.Checked; }
            set
            {
                // Both buttons are set explicitly, so exactly one is checked.
                selectEntityRadioButton.Checked = value;
                selectPointRadioButton.Checked = !value;
            }
        }

        public virtual void AcquireParameters()
        {
            string section = @"CmdPanel.General.TileCreateModePanel.IsSelectEntity";
            // A missing parameter gives false, which selects point mode.
            IsSelectEntity = Parameters.GetBoolean(section, false);
        }

        public virtual void UpdateParameters()
        {
            string section = @"CmdPanel.General.TileCreateModePanel.IsSelectEntity";
            Parameters.Boolean[section] = IsSelectEntity;
        }

        private void SelectPointRadioButton_CheckedChanged(Object sender, EventArgs e)
        {
            RaiseRadioChanged(this, null);
        }
    }
}
