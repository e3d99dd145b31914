/*
 * Provides a WinForms panel with one check box for the viewport scroll margin setting, which is
 * exposed inverted through ScrollMarginFix. AcquireParameters and UpdateParameters load and save
 * the setting under a single parameter key. A second instance can act as a context panel:
 * InitContextPanel copies the check box state from the ribbon instance, and later changes are
 * written back to it.
 */
using System;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ViewportScrollPanel の概要の説明です。
	/// </summary>
	public class ViewportScrollPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
        private System.Windows.Forms.CheckBox scrollMarginFixCheckBox;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// UI パネルです。
        /// </summary>
        ViewportScrollPanel contextPanel = null;

        public ViewportScrollPanel()
		{
			InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            // コントロールにコンボリボンタブのテキストを設定します。
            this.Text = "設定";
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportScrollPanel));
            this.scrollMarginFixCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // scrollMarginFixCheckBox
            // 
            resources.ApplyResources(this.scrollMarginFixCheckBox, "scrollMarginFixCheckBox");
            this.scrollMarginFixCheckBox.Name = "scrollMarginFixCheckBox";
            this.scrollMarginFixCheckBox.UseVisualStyleBackColor = true;
            this.scrollMarginFixCheckBox.CheckedChanged += new System.EventHandler(this.ScrollMarginFixCheckBox_CheckedChanged);
            // 
            // ViewportScrollPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.scrollMarginFixCheckBox);
            this.Name = "ViewportScrollPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
        /// <summary>
        /// スクロールの余白の設定です。チェックボックスの状態の逆を表します。
        /// </summary>
        public bool ScrollMarginFix
        {
            get
            {
                // A checked box means the margin is not fixed, so the property returns the
                // opposite of the check state.
                return scrollMarginFixCheckBox.Checked == false;
            }
            set
            {
                // Setting true unchecks the box, keeping the inversion consistent with the getter.
                scrollMarginFixCheckBox.Checked = (value == false);
            }
        }

		/// <summary>
		/// 設定値を取得します。
		/// </summary>
		public virtual void AcquireParameters()
		{
			string id;

			id = "ViewportScrollPanel.ScrollMarginFix";
			// When nothing is saved, the default is true, so the box starts unchecked.
			this.ScrollMarginFix = Parameters.GetBoolean(id, true);
		}

        /// <summary>
        /// 設定値を更新します。
        /// </summary>
        public virtual void UpdateParameters()
        {
            string id;

            id = "ViewportScrollPanel.ScrollMarginFix";
            // The saved value is the inverted property, so it reads back correctly through the
            // setter.
            Parameters.set_Boolean(id, this.ScrollMarginFix);
        }

        /// <summary>
        /// UI パネルを初期化します。
        /// </summary>
        public void InitContextPanel(ViewportScrollPanel control)
        {
            // 各値をコピーします。
            scrollMarginFixCheckBox.Checked = control.scrollMarginFixCheckBox.Checked;

            // 値変更用に保持しておきます。
            contextPanel = control;
        }

        /// <summary>
        /// スクロールの余白の設定が変更された時に呼ばれます。
        /// </summary>
        private void ScrollMarginFixCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // リボン及びコンテキストパネルの同期をとる。
            if (contextPanel != null)
            {
                // Only the context copy has contextPanel set, so changes flow from it to the
                // ribbon panel and do not echo back.
                contextPanel.scrollMarginFixCheckBox.Checked = scrollMarginFixCheckBox.Checked;
            }
        }
	}
}
