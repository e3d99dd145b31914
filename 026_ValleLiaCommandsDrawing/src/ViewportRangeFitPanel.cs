/*
 * The settings panel for ViewportRangeFit, a single checkbox exposed as IsRound, which
 * ViewportRangeFit reads to decide whether to round the new scale down. AcquireParameters loads
 * the flag from a named parameter with true as the default, and UpdateParameters stores it under
 * the same key.
 */
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ViewportRangeFitPanel の概要の説明です。
    /// </summary>
    public class ViewportRangeFitPanel : UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.CheckBox checkBoxRound;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ViewportRangeFitPanel()
		{
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            Text = "設定";
        }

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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewportRangeFitPanel));
			this.checkBoxRound = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxRound
			// 
			resources.ApplyResources(this.checkBoxRound, "checkBoxRound");
			this.checkBoxRound.Name = "checkBoxRound";
			this.checkBoxRound.UseVisualStyleBackColor = true;
			// 
			// ViewportRangeFitPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxRound);
			this.Name = "ViewportRangeFitPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public bool IsRound
		{
			get { return this.checkBoxRound.Checked; }
			set { this.checkBoxRound.Checked = value; }
		}

		public virtual void AcquireParameters()
		{
			// Must match the key in UpdateParameters, or the saved value is never read back.
			string name = "Cmd.Drawing.ViewportRangeFit.IsRound";

			this.IsRound = Parameters.GetBoolean(name, true);
		}

		public virtual void UpdateParameters()
		{
			string name = "Cmd.Drawing.ViewportRangeFit.IsRound";

			Parameters.set_Boolean(name, this.IsRound);
		}
	}
}
