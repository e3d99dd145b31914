/*
 * A user control holding a single flat settings button, whose clicks it passes on to subscribers
 * as its own SettingButtonClick event.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	public class AutomaticShaftRouteCreateSettingPanel : System.Windows.Forms.UserControl
	{
		private ValleLia.Forms.Controls.FlatButton settingButton;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// クリックされた場合
		/// </summary>
		public event EventHandler SettingButtonClick;

		public AutomaticShaftRouteCreateSettingPanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			// Set after InitializeComponent, so this text replaces any value applied from
			// resources.
			this.Text = "設定";
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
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
		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticShaftRouteCreateSettingPanel));
			this.settingButton = new FlatButton();
			this.SuspendLayout();
			// 
			// settingButton
			// 
			resources.ApplyResources(this.settingButton, "settingButton");
			this.settingButton.ButtonImageKey = "Cmd.Drawing.LayerList";
			this.settingButton.FlatStyle = false;
			this.settingButton.Name = "settingButton";
			this.settingButton.TextHorizontalAlignment = FlatButton.TextAlignment.LeftAlignment;
			this.settingButton.ButtonClick += new EventHandler(this.SettingButton_ButtonClick);
			// 
			// @this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.settingButton);
			this.Name = "AutomaticShaftRouteCreateSettingPanel";
			this.ResumeLayout(false);
		}
		#endregion
		protected void raise_SettingButtonClick(object value0, System.EventArgs value1)
		{
			// The handler is copied to a local before the null check, so a subscriber removed
			// between the check and the call cannot cause a null reference; with no subscribers
			// nothing happens.
			EventHandler temp0 = SettingButtonClick; if (temp0 != null) temp0(value0, value1);
		}
		/// <summary>
		/// 設定ボタンがクリックされた場合
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SettingButton_ButtonClick(object sender, EventArgs e)
		{
			// Subscribers receive the panel, not the button, as sender, and null instead of
			// EventArgs.Empty.
			raise_SettingButtonClick (this, null);
		}
	}
}
