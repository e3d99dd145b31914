/*
 * Holds a single keep-angle check box, stores its state as a boolean parameter, and can be linked
 * to another panel of the same type so that changes made here are copied to that panel.
 * AcquireParameters reads the stored flag, which defaults to false, and UpdateParameters writes it
 * back under the same key.
 */
using static ValleLia.Application;
using ValleLia.Commands;
using System;
using System.Windows.Forms;
#nullable enable

namespace ValleLia.Commands.General
{
	/// <summary>
	/// ZoneMoveLinePanel (辺移動パネル) の概要の説明です。
	/// </summary>
	public class ZoneMoveLinePanel : UserControl, ICommandChildPanel
	{
		private CheckBox checkBox_KeepAngle;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		// 変数定義 --------------------------------------------------------
		private ZoneMoveLinePanel? panel;
		// -----------------------------------------------------------------

		/// <summary>
		/// ZoneMoveLinePanel のインスタンスを初期化する
		/// </summary>
		public ZoneMoveLinePanel()
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();

			// DPI の異なる環境でも同じフォントになるように、フォントを再設定する。
			DpiHelper.SetupDefaultFont(this);

			// タイトルを変更
			this.Text = "作図方法";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneMoveLinePanel));
			this.checkBox_KeepAngle = new CheckBox();
			this.SuspendLayout();
			// 
			// checkBox_KeepAngle
			// 
			resources.ApplyResources(this.checkBox_KeepAngle, "checkBox_KeepAngle");
			this.checkBox_KeepAngle.Name = "checkBox_KeepAngle";
			this.checkBox_KeepAngle.UseVisualStyleBackColor = true;
			this.checkBox_KeepAngle.CheckedChanged += new System.EventHandler(this.checkBox_KeepAngle_CheckedChanged);
			// 
			// ZoneMoveLinePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBox_KeepAngle);
			this.Name = "ZoneMoveLinePanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// 角度を保持するフラグを取得、設定する
		/// </summary>
		public bool IsKeepAngle
		{
			get => checkBox_KeepAngle.Checked;
			set => checkBox_KeepAngle.Checked = value;
		}

		/// <summary>
		/// 各種パラメータを使いやすいように内部変数に転送する
		/// </summary>
		public virtual void AcquireParameters()
		{
			// This key must stay identical to the one in UpdateParameters, or the saved flag will
			// not be read back.
			string key = "CmdPanel.Common.ZoneMoveLinePanel.IsKeepAngle";
			// 角度を保持する
			this.IsKeepAngle = Parameters.GetBoolean(key, false);
		}

		/// <summary>
		/// 内部変数のパラメータを保存しやすい形にして戻す
		/// </summary>
		public virtual void UpdateParameters()
		{
			string key = "CmdPanel.Common.ZoneMoveLinePanel.IsKeepAngle";
			// 角度を保持する
			Parameters.set_Boolean(key, this.IsKeepAngle);
		}

		/// <summary>
		/// コンテキストのパネルを初期化し、変更を有効にする
		/// </summary>
		public void InitContextPanel(ZoneMoveLinePanel control)
		{
			// チェックボックスの状態を反映
			checkBox_KeepAngle.Checked = control.checkBox_KeepAngle.Checked;
			// 変更を有効にするため、パネルを保存
			panel = control;
		}

		/// <summary>
		/// On the first link, InitContextPanel copies the linked panel's state before it stores the
		/// link, so the event raised by that copy finds panel still null and writes nothing back.
		/// CheckBox raises CheckedChanged only when the value actually changes, so copying the
		/// value into the linked panel cannot loop.
		/// </summary>
		private void checkBox_KeepAngle_CheckedChanged(object? sender, EventArgs e)
		{
			if (panel != null)
				panel.checkBox_KeepAngle.Checked = this.IsKeepAngle;
		}
	}
}
