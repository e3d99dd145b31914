/*
 * Offers one check box for the hidden-line choice and keeps it in the application parameters.
 * AcquireParameters loads it with true passed as the default, and UpdateParameters writes the
 * current state back under the same key.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace ValleLia.Commands.Parts {
	public class SymbolCreateHiddenLinePanel : System.Windows.Forms.UserControl, ICommandChildPanel {
		private System.Windows.Forms.CheckBox checkBoxHiddenLine;
		#region Instance Methods
		/// <summary>
		/// デザイナー サポートに必要です
		/// </summary>
		private System.ComponentModel.IContainer components;

		///<summary>
		/// ｺﾝｽﾄﾗｸﾀ
		///</summary>
		public SymbolCreateHiddenLinePanel() {
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// この表示名は、コマンドメニューに表示されます。
			Text = "断线";
		}

		///<summary>
		/// 使用されているリソースに後処理を実行します。
		///</summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					if (components != null) {
						components.Dispose();
					}
				} finally {
					base.Dispose(disposing);
				}
			} else {
				base.Dispose (disposing);
			}
		}

		#region InitializeComponent
		///<summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		///</summary>
		void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolCreateHiddenLinePanel));
			this.checkBoxHiddenLine = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxHiddenLine
			// 
			resources.ApplyResources(this.checkBoxHiddenLine, "checkBoxHiddenLine");
			this.checkBoxHiddenLine.Name = "checkBoxHiddenLine";
			this.checkBoxHiddenLine.UseVisualStyleBackColor = true;
			// 
			// SymbolCreateHiddenLinePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxHiddenLine);
			this.Name = "SymbolCreateHiddenLinePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion

		/// <summary>
		/// Reads and writes the check box directly, so the value is always what the box currently
		/// shows.
		/// </summary>
		public bool IsHiddenLine {
			get { return checkBoxHiddenLine.Checked; }
			set { checkBoxHiddenLine.Checked = value; }
		}
		///<summary>
		/// Parameters/Regeditからに各設定値を読み出します。
		/// <see cref="ICommandChildPanel">ICommandChildPanel</see>インターフェースの実装です。
		///</summary>
		public virtual void AcquireParameters() {
			// This prefix must match the one in UpdateParameters, or a saved value will not be
			// read back.
			string topPath = "CmdPanel.General.SymbolCreateHiddenLinePanel.";
			IsHiddenLine = ValleLia.Application.Parameters.GetBoolean(topPath + "IsHiddenLine", true);
		}

		///<summary>
		/// ParametersやRegeditへ各設定値を保存します。
		/// <see cref="ICommandChildPanel">ICommandChildPanel</see>インターフェースの実装です。
		///</summary>
		public virtual void UpdateParameters() {
			string topPath = "CmdPanel.General.SymbolCreateHiddenLinePanel.";
			// Saves the box's state at the moment of the call, so it should run after the user has
			// finished editing.
			ValleLia.Application.Parameters.set_Boolean(topPath + "IsHiddenLine", IsHiddenLine);
		}
	}
}
