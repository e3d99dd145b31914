/*
 * Hosts the duct flange options panel in a fixed dialog with OK and Cancel buttons, and passes
 * setting loads and saves straight through to that panel. The panel is created in the constructor
 * but is added to the form's controls only when the form loads, so LoadSetting can be called
 * before the dialog is shown.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Primitives;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// DuctFlangeSettingDialog の概要の説明です。
	/// </summary>
	public class DuctFlangeSettingDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Created in the constructor instead of by the designer code, so it already exists for
		/// LoadSetting and SaveSetting before Load runs.
		/// </summary>
		private OptionDuctFlangePanel panel;

#pragma warning disable 1591
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
#pragma warning restore 1591

		/// <summary>
		/// フォームを初期化します。
		/// </summary>
		public DuctFlangeSettingDialog()
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				// DPI設定に応じたフォント調整
				DpiHelper.SetupDefaultFont(this);

				this.panel = new OptionDuctFlangePanel();
			}
			catch
			{
				// If any step fails, the partly built form is disposed before the exception is
				// rethrown.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctFlangeSettingDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// DuctFlangeSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DuctFlangeSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.DuctFlangeSettingDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion
#pragma warning restore 1591

		/// <summary>
		/// 設定を読み込む。
		/// </summary>
		/// <param name="setting">設定。</param>
		public void LoadSetting(ValleLia.Tools.SettingsProvider setting)
		{
			this.panel.LoadSetting(setting);
		}

		/// <summary>
		/// 設定を保存する。
		/// </summary>
		/// <param name="setting">設定。</param>
		public void SaveSetting(ValleLia.Tools.SettingsProvider setting)
		{
			this.panel.SaveSetting(setting);
		}

		/// <summary>
		/// The designer code does not place the panel, so it is added here at the top-left corner
		/// of the client area when the form loads.
		/// </summary>
		private void DuctFlangeSettingDialog_Load(object sender, System.EventArgs e)
		{
			//
			// パネル。
			//
			this.Controls.Add(this.panel);
			System.Drawing.Point p = new System.Drawing.Point(0, 0);
			this.panel.Location = p;
		}
	}
}
