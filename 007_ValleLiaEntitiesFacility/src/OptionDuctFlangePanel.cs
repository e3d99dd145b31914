/*
 * Shows one checkbox for the duct flange option and stores it as an inverted boolean setting.
 * LoadSetting checks the box when StaticSettings.Facility.AutoCutLength is false, and SaveSetting
 * writes the opposite of the box's state. The local settings import and export calls go through
 * these two methods, using the data's DatabaseSettings.
 */
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Forms;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// OptionDuctFlangePanel の概要の説明です。
	/// </summary>
	public class OptionDuctFlangePanel : System.Windows.Forms.UserControl, ILocalSettingsPanel
	{
#pragma warning disable 1591
		private System.Windows.Forms.CheckBox checkBoxFlangeCheck;
#pragma warning restore 1591

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.PreviewKeyDownEventHandler previewKeyDownDelegate;

		/// <summary>
		/// フォームを初期化します。
		/// </summary>
		public OptionDuctFlangePanel()
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				// DPI設定に応じたフォント調整
				DpiHelper.SetupDefaultFont(this);

				this.Text = "ダクト-フランジ";
			}
			catch
			{
				// If construction fails, the control is disposed before the exception is rethrown.
				Dispose(true);
				throw;
			}
		}

#pragma warning disable 1591
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionDuctFlangePanel));
			this.checkBoxFlangeCheck = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxFlangeCheck
			// 
			resources.ApplyResources(this.checkBoxFlangeCheck, "checkBoxFlangeCheck");
			this.checkBoxFlangeCheck.Name = "checkBoxFlangeCheck";
			this.checkBoxFlangeCheck.UseVisualStyleBackColor = true;
			// 
			// OptionDuctFlangePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxFlangeCheck);
			this.Name = "OptionDuctFlangePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
#pragma warning restore 1591

		/// <summary>
		/// 設定を読み込む。
		/// </summary>
		/// <param name="setting">設定。</param>
		public void LoadSetting(ValleLia.Tools.SettingsProvider setting)
		{
			// A missing setting reads as true, so the box starts unchecked; for example,
			// AutoCutLength false gives a checked box.
			bool autoCutLength = setting.GetBoolean("StaticSettings.Facility.AutoCutLength", true);
			this.checkBoxFlangeCheck.Checked = !autoCutLength;
		}

		/// <summary>
		/// 設定を保存する。
		/// </summary>
		/// <param name="setting">設定。</param>
		public void SaveSetting(ValleLia.Tools.SettingsProvider setting)
		{
			// Reverses the mapping used when loading: a checked box stores AutoCutLength as false,
			// and an unchecked box stores it as true.
			bool autoCutLength = !this.checkBoxFlangeCheck.Checked;
			setting.set_Boolean("StaticSettings.Facility.AutoCutLength", autoCutLength);
		}

		#region ILocalSettingsPanel メンバ

		/// <summary>
		/// ローカル設定をインポートする。
		/// </summary>
		/// <param name="data"></param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			LoadSetting(data.DatabaseSettings);
		}

		/// <summary>
		/// ローカル設定をエクスポートする。
		/// </summary>
		/// <param name="data"></param>
		/// <param name="status">ダイアログの状態。OKボタン、キャンセルボタンが押された状態が通知されます。</param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// The status argument is not checked, so the checkbox state is written whether OK or
			// Cancel was pressed.
			SaveSetting(data.DatabaseSettings);
		}

		/// <summary>
		/// パネル内の各コントロールを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログ。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		/// <summary>
		/// アクションメッセージを受信する。
		/// </summary>
		/// <param name="args">アクションメッセージオブジェクト。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
		#endregion

	}
}
