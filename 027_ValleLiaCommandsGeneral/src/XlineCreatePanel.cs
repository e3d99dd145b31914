/*
 * Supplies the check box that sets the Xline command's IsBoth flag, in two roles. In the main
 * panel a change calls CommandOperation.RepeatTemp. A context copy, tied to the main panel through
 * InitContextPanel, forwards each change to it instead. Between uses the flag is kept in a static
 * field through AcquireParameters and UpdateParameters.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.Windows.Forms;
namespace ValleLia.Commands.General
{
	/// <summary>
	/// XlineCreatePanel の概要の説明です。
	/// </summary>
	public class XlineCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.CheckBox checkBoxBoth;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		public XlineCreatePanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// フォントをデフォルトフォントに設定
			DpiHelper.SetupDefaultFont(this);

			this.Text = "作図方法";
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XlineCreatePanel));
			this.checkBoxBoth = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxBoth
			// 
			resources.ApplyResources(this.checkBoxBoth, "checkBoxBoth");
			this.checkBoxBoth.Name = "checkBoxBoth";
			this.checkBoxBoth.UseVisualStyleBackColor = true;
			this.checkBoxBoth.CheckedChanged += new System.EventHandler(this.checkBoxBoth_CheckedChanged);
			// 
			// XlineCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxBoth);
			this.Name = "XlineCreatePanel";
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// IsBoth is the inverse of the check box: checked means false and unchecked means true,
		/// and the setter keeps the same mapping.
		/// </summary>
		public bool IsBoth
		{
			get
			{
				bool r = !this.checkBoxBoth.Checked;
				GC.KeepAlive(this);
				return r;
			}
			set
			{
				byte b = (byte)(!value ? 1 : 0);
				this.checkBoxBoth.Checked = b != 0;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Static, so every panel instance shares the last saved value; it starts as true, which
		/// shows as an unchecked box.
		/// </summary>
		private static bool isBothBackup = true;
		public virtual void AcquireParameters()
		{
			IsBoth = isBothBackup;
		}
		public virtual void UpdateParameters()
		{
			isBothBackup = IsBoth;
		}
		XlineCreatePanel contextRibbon;
		public void InitContextPanel(XlineCreatePanel control)
		{
			IsBoth = control.IsBoth;
			this.SuspendLayout();
			this.Height = DpiHelper.ToDevice(22);
			this.ResumeLayout(false);
			contextRibbon = control;
		}

		private void checkBoxBoth_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
				contextRibbon.IsBoth = IsBoth;
			else
				CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}
	}
}
