/*
 * Wraps a single check box that decides whether hidden lines are drawn, and loads and saves its
 * state in Application.Parameters under one fixed key. AcquireParameters copies the stored value
 * into the box, passing true alongside the key. UpdateParameters writes the box's current state
 * back.
 */
using System.Windows.Forms;

using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 配管標準記号を作成するパネルのクラスです。
	/// </summary>
	public class SpotPartsCreateSymbolHiddenLinePanel :UserControl,ICommandChildPanel
	{
		private CheckBox checkBoxHiddenLine;
		private System.ComponentModel.IContainer components;
		
		#region コンストラクタです。
		public SpotPartsCreateSymbolHiddenLinePanel()
		{
			try
			{
				//デザイナ生成コードをサポートするために必要なメソッドです。			
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				//ユーザーコントロールにタイトルを設定します。
				Text = "隠線";
			}catch {
				// Frees the partly built control before rethrowing a construction failure.
				base.Dispose(true);
				throw;
			}
		}
		#endregion

		#region 使用中のリソースをすべてクリーンアップします。
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		

		#region コンポーネント デザイナ生成コード
		/// <summary>
		/// デザイナサポートに必要なメソッドです。このメソッドの内容を
		/// コードエディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateSymbolHiddenLinePanel));
			this.checkBoxHiddenLine = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxHiddenLine
			// 
			resources.ApplyResources(this.checkBoxHiddenLine, "checkBoxHiddenLine");
			this.checkBoxHiddenLine.Name = "checkBoxHiddenLine";
			this.checkBoxHiddenLine.UseVisualStyleBackColor = true;
			// 
			// SpotPartsCreateSymbolHiddenLinePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxHiddenLine);
			this.Name = "SpotPartsCreateSymbolHiddenLinePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		
		#region 隠線を引くか否か
		/// <summary>
		/// 隠線を引くか否か
		/// </summary>
		public bool IsHiddenLine
		{
			// Reads and writes the check box directly; no separate field holds the value.
			get	{ return checkBoxHiddenLine.Checked; }
			set { checkBoxHiddenLine.Checked = value; }
		}
		#endregion

		#region パラメータの読み込み
		/// <summary>
		/// パラメータの読み込み
		/// </summary>
		public virtual void AcquireParameters()
		{
			//隠線を引くか否か
			this.IsHiddenLine = Application.Parameters.GetBoolean("CmdPanel.General.SpotPartsCreateSymbolHiddenLinePanel." + "IsHiddenLine",true);
		}
		#endregion

		#region パラメータの更新
		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			//隠線を引くか否か
			Application.Parameters.set_Boolean("CmdPanel.General.SpotPartsCreateSymbolHiddenLinePanel." + "IsHiddenLine",this.IsHiddenLine);
		}
		#endregion
	}
}
