/*
 * Provides a WinForms panel with two radio buttons that choose whether ViewportRotate aligns the
 * picked line horizontally or vertically. ViewportRotate reads the choice through Horizontal.
 * AcquireParameters and UpdateParameters load and save it under a single parameter key. A second
 * instance can serve as a context panel: InitContextPanel copies the ribbon instance's state into
 * it, and its change handler writes any change back to that instance.
 */
using System;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ViewportRotatePanel2 の概要の説明です。
    /// </summary>
    public class ViewportRotatePanel2 : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private System.Windows.Forms.RadioButton horizontalRadioButton;
        private System.Windows.Forms.RadioButton verticalRadioButton;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// UI パネルです。
        /// </summary>
        ViewportRotatePanel2 contextRibbon = null;

        public ViewportRotatePanel2()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            // コントロールにコンボリボンタブのテキストを設定します。
            this.Text = "回転方法";
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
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

		#region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportRotatePanel2));
            this.horizontalRadioButton = new System.Windows.Forms.RadioButton();
            this.verticalRadioButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // horizontalRadioButton
            // 
            resources.ApplyResources(this.horizontalRadioButton, "horizontalRadioButton");
            this.horizontalRadioButton.Checked = true;
            this.horizontalRadioButton.Name = "horizontalRadioButton";
            this.horizontalRadioButton.TabStop = true;
            this.horizontalRadioButton.UseVisualStyleBackColor = true;
            this.horizontalRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // verticalRadioButton
            // 
            resources.ApplyResources(this.verticalRadioButton, "verticalRadioButton");
            this.verticalRadioButton.Name = "verticalRadioButton";
            this.verticalRadioButton.UseVisualStyleBackColor = true;
            this.verticalRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // ViewportRotatePanel2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.verticalRadioButton);
            this.Controls.Add(this.horizontalRadioButton);
            this.Name = "ViewportRotatePanel2";
            this.ResumeLayout(false);
        }
		#endregion
        /// <summary>
        /// Only the horizontal button is read; vertical is assumed whenever horizontal is
        /// unchecked.
        /// </summary>
        public bool Horizontal
        {
            get
            {
                return horizontalRadioButton.Checked;
            }
        }

		/// <summary>
		/// 設定値を取得します。
		/// </summary>
		public virtual void AcquireParameters()
		{
			string id;

			id = "Cmd.Drawing.ViewportRotatePanel.Horizontal";
			// When nothing is saved, the default is true, so horizontal mode is chosen.
			horizontalRadioButton.Checked = Parameters.GetBoolean(id, true);
			// The vertical button is set explicitly so the two stay opposite even before any
			// layout or grouping takes effect.
			verticalRadioButton.Checked = !(horizontalRadioButton.Checked);
		}

        /// <summary>
        /// 設定値を更新します。
        /// </summary>
        public virtual void UpdateParameters()
        {
            string id;

            id = "Cmd.Drawing.ViewportRotatePanel.Horizontal";
            // Only the horizontal state is saved, since vertical is derived from it.
            Parameters.set_Boolean(id, horizontalRadioButton.Checked);
        }

        /// <summary>
        /// UI パネルを初期化します。
        /// </summary>
        public void InitContextPanel(ViewportRotatePanel2 control)
        {
			this.SuspendLayout();

            System.Drawing.Size s;
            System.Drawing.Size d;

            s = new System.Drawing.Size(205, 44);
            // The 205 by 44 logical size is scaled to the device DPI so the context panel matches
            // the ribbon layout.
            d = DpiHelper.ToDevice(s);
            this.Size = d;

            // 各値をコピーします。
            horizontalRadioButton.Checked = control.horizontalRadioButton.Checked;
            verticalRadioButton.Checked = control.verticalRadioButton.Checked;

            // 値変更用に保持しておきます。
            contextRibbon = control;

			this.ResumeLayout(false);
        }

        /// <summary>
        /// 回転方法が変更された時に呼ばれます。
        /// </summary>
        public void radioButton_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            // リボン及びコンテキストパネルの同期をとる。
            if (contextRibbon != null)
            {
                // The sync runs from the context panel to the ribbon panel only; the ribbon
                // instance has no contextRibbon set, so its own events do not echo back.
                contextRibbon.horizontalRadioButton.Checked = horizontalRadioButton.Checked;
                contextRibbon.verticalRadioButton.Checked = verticalRadioButton.Checked;
            }
        }
    }
}
