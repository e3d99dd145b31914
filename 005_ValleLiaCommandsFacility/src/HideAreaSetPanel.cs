/*
 * Settings panel with one drop-down that chooses whether hide marks are shown or hidden. It loads
 * and stores that choice as a boolean application parameter through AcquireParameters and
 * UpdateParameters.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
	public class HideAreaSetPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private ValleLia.Forms.Controls.HelpIcon helpIcon;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline OnOffComboBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HideAreaSetPanel()
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// このパネルのヘッドラインにテキストを追加
			Text = "省略記号の設定";

			#region 表示フラグ

			// Order matters: index 0 maps to HideMarkHide false and index 1 to true.
			OnOffComboBox.Items.Add( "表示");
			OnOffComboBox.Items.Add( "非表示");

			#endregion 表示フラグ
		}

		void InitializeComponent() {
			var resources = new ComponentResourceManager(typeof(HideAreaSetPanel));
			this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
			this.OnOffComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// helpIcon
			// 
			resources.ApplyResources(this.helpIcon, "helpIcon");
			this.helpIcon.Name = "helpIcon";
			this.helpIcon.PageName = "HideAreaSetPanel";
			// 
			// OnOffComboBox
			// 
			resources.ApplyResources(this.OnOffComboBox, "OnOffComboBox");
			this.OnOffComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.OnOffComboBox.Name = "OnOffComboBox";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.OnOffComboBox);
			this.Controls.Add(this.helpIcon);
			this.Name = "HideAreaSetPanel";
			this.ResumeLayout(false);
		}
		#region パラメータのプロパティ

		/// <summary>
		/// 非表示にする印＋指示線の表示・非表示フラグ
		/// </summary>
		public bool HideMarkHide
		{
			get
			{
				// Any index other than 0, including -1 when nothing is selected, reads as true.
				if( OnOffComboBox.SelectedIndex == 0)
				{
					return false;
				}
				return true;
			}
			set
			{
				if( value)
				{
					OnOffComboBox.SelectedIndex = 1;
				}
				else
				{
					OnOffComboBox.SelectedIndex = 0;
				}
			}
		}
		#endregion パラメータのプロパティ

		#region インターフェース
		public virtual void AcquireParameters()
		{
			// 非表示にする印
			string parameterName = "CmdPanel.General.HideAreaSetPanel.HideMarkHide";
			// Defaults to false, and so to index 0, when no value is stored.
			HideMarkHide = ValleLia.Application.Parameters.GetBoolean(parameterName, false);
		}

		public virtual void UpdateParameters()
		{
			// 非表示にする印
			string parameterName = "CmdPanel.General.HideAreaSetPanel.HideMarkHide";
			ValleLia.Application.Parameters.set_Boolean(parameterName, HideMarkHide);
		}
		#endregion インターフェース
		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()] 
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The finally block makes base.Dispose run even if disposing the components
				// throws.
				try {
				if( components != null )
				{
					components.Dispose();
				}
				
				} finally {
				 base.Dispose( true );
				}
			}else
				base.Dispose(false);
		}

	}
}
