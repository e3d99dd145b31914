/*
 * A small drop-down form with two buttons, each raising its own event and then closing the form.
 * Return or Escape closes it without raising either event. The form registers itself with
 * FormManager when shown and unregisters when closed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	///  注記印情報追加ドロップダウン
	/// </summary>
	public class ArticleMarkAddSettingDropDown : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.FlatButton buttonAddSetting;
		private ValleLia.Forms.Controls.FlatButton buttonCopyAndAddSetting;
		private System.ComponentModel.Container components = null;
		public event EventHandler AddSettingClick;
		public event EventHandler CopyAndAddSettingClick;

		public ArticleMarkAddSettingDropDown()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so this style replaces the None set there.
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
		}

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				DisposeComponents();
			}

			base.Dispose( disposing );
		}
		#endregion

		protected void OnAddSettingClick(object sender, EventArgs e)
		{
			// Raised only when a handler is attached.
			if (AddSettingClick != null)
			{
				this.AddSettingClick(sender, e);
			}
		}
		protected void OnCopyAndAddSettingClick(object sender, EventArgs e)
		{
			if (CopyAndAddSettingClick != null)
			{
				this.CopyAndAddSettingClick(sender, e);
			}
		}

		private void DisposeComponents()
		{
			if( components != null )
			{
				components.Dispose();
			}
		}


		#region Windows フォーム コンポーネント コードCreated by デザイナ
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkAddSettingDropDown));
			this.buttonAddSetting = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCopyAndAddSetting = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// buttonAddSetting
			// 
			resources.ApplyResources(this.buttonAddSetting, "buttonAddSetting");
			this.buttonAddSetting.Name = "buttonAddSetting";
			this.buttonAddSetting.ButtonClick += new System.EventHandler(this.ButtonAddSetting_ButtonClick);
			// 
			// buttonCopyAndAddSetting
			// 
			resources.ApplyResources(this.buttonCopyAndAddSetting, "buttonCopyAndAddSetting");
			this.buttonCopyAndAddSetting.Name = "buttonCopyAndAddSetting";
			this.buttonCopyAndAddSetting.ButtonClick += new System.EventHandler(this.ButtonCopyAndAddSetting_ButtonClick);
			// 
			// ArticleMarkAddSettingDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.buttonCopyAndAddSetting);
			this.Controls.Add(this.buttonAddSetting);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ArticleMarkAddSettingDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		#endregion

		#region Method

		/// <summary>
		/// キーボードが強制的に押された場合の処理
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Both keys close the form without raising either click event.
			if (keyData == Keys.Return)
			{
				Close();
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// ドロップダウン表示時に行う処理
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			FormManager.AddDropDown(this);
		}

		/// <summary>
		/// 終了時に行う処理
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			FormManager.Remove(this);
		}
		#endregion

		#region private event Method
		private void ButtonAddSetting_ButtonClick(object sender, EventArgs e)
		{
			this.OnAddSettingClick(sender, e);
			// The event fires before Close, so handlers run while the form is still open.
			Close();
		}
		private void ButtonCopyAndAddSetting_ButtonClick(object sender, EventArgs e)
		{
			this.OnCopyAndAddSettingClick(sender, e);
			Close();
		}
		#endregion
	}
}
