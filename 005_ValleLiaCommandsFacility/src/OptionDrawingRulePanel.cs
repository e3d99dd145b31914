/*
 * Shows three numeric facility drawing-rule values in text boxes. ImportSettings reads them from
 * the local settings of a LocalSettingsData, and ExportSettings writes them back under the same
 * three keys. On both paths a slope below 0.001 is replaced by 2.0, so a zero or negative tilt
 * limit is neither shown nor stored. UpdatePanel and OnActionMessage have empty bodies.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// OptionDrawingRulePanel の概要の説明です。
	/// </summary>
	public class OptionDrawingRulePanel : System.Windows.Forms.UserControl,ILocalSettingsPanel
	{
		private System.Windows.Forms.Label label1;

		/// <summary>
		/// InitializeComponent sets each box to ValueType.Double, and the panel reads and writes
		/// each one only through ValueDouble.
		/// </summary>
		private TextBoxWithHeadline textBoxWithHeadlineMargin;
		private TextBoxWithHeadline textBoxWithHeadlineSlope;
		private TextBoxWithHeadline textBoxWithHeadlineReducer;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptionDrawingRulePanel()
		{
			// If any setup step throws, the finally block disposes the partly built control before
			// the exception leaves the constructor.
			bool bInitialized = false;
			try
			{
				//
				// Windows.Forms フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				//本来は resx で指定できる耐性
				this.Text = "作図規則";

				bInitialized = true;
			}
			finally
			{
				if (!bInitialized)
					Dispose();
			}
		}
	  
		
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		
		{
			// components is released only on explicit disposal. base.Dispose runs in both
			// branches, and through the try/finally it still runs when disposing components
			// throws.
			if( disposing )
			{
				try
				{
					if(components != null)
						components.Dispose();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}

		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionDrawingRulePanel));
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxWithHeadlineMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineSlope = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineReducer = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// textBoxWithHeadlineMargin
			// 
			resources.ApplyResources(this.textBoxWithHeadlineMargin, "textBoxWithHeadlineMargin");
			this.textBoxWithHeadlineMargin.Name = "textBoxWithHeadlineMargin";
			this.textBoxWithHeadlineMargin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxWithHeadlineSlope
			// 
			resources.ApplyResources(this.textBoxWithHeadlineSlope, "textBoxWithHeadlineSlope");
			this.textBoxWithHeadlineSlope.Name = "textBoxWithHeadlineSlope";
			this.textBoxWithHeadlineSlope.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxWithHeadlineReducer
			// 
			resources.ApplyResources(this.textBoxWithHeadlineReducer, "textBoxWithHeadlineReducer");
			this.textBoxWithHeadlineReducer.Name = "textBoxWithHeadlineReducer";
			this.textBoxWithHeadlineReducer.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// OptionDrawingRulePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxWithHeadlineMargin);
			this.Controls.Add(this.textBoxWithHeadlineSlope);
			this.Controls.Add(this.textBoxWithHeadlineReducer);
			this.Name = "OptionDrawingRulePanel";
			this.ResumeLayout(false);

		}
		#endregion

		#region ILocalSettingsPanel メンバ

		public virtual void ImportSettings(LocalSettingsData data)
		{
			this.textBoxWithHeadlineReducer.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.SpacingLength", 50.0);
			this.textBoxWithHeadlineSlope.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.TiltMax", 2.0);
			// A TiltMax below 0.001, such as 0 or 0.0005, is shown as 2.0 instead.
			if (this.textBoxWithHeadlineSlope.ValueDouble < 0.001)
				this.textBoxWithHeadlineSlope.ValueDouble = 2.0;
			this.textBoxWithHeadlineMargin.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.MarginOfError", 2.0);
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			data.LocalSettings.set_Double("StaticSettings.Facility.SpacingLength", textBoxWithHeadlineReducer.ValueDouble);
			var dSlope = textBoxWithHeadlineSlope.ValueDouble;
			// This uses the same floor as on import, so an entered 0 is saved as 2.0.
			if (dSlope < 0.001)
				dSlope = 2.0;
			data.LocalSettings.set_Double("StaticSettings.Facility.TiltMax", dSlope);
			data.LocalSettings.set_Double("StaticSettings.Facility.MarginOfError", textBoxWithHeadlineMargin.ValueDouble);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion
	}
}
