/*
 * Holds a single Start button and re-raises its click as the panel's ButtonStartClick event, with
 * the panel as sender, so callers subscribe to the panel instead of the button.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Security.Permissions;
using System.Security.Cryptography;
using ValleLia.Drawing;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 機器の配置パネルです。
	/// </summary>
	public class NorleTiaPartsArrangementPanel : System.Windows.Forms.UserControl
	{
		#region フィールド

		/// <summary>
		/// コンテナです。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 開始するボタンです。
		/// </summary>
		private FlatButton buttonStart;

		#endregion
		/// <summary>
		/// 開始するボタンのクリック イベントのハンドラです。
		/// </summary>
		private EventHandler buttonStartClick;
		/// <summary>
		/// Custom accessors combine and remove handlers on the private delegate;
		/// MethodImplOptions.Synchronized locks each accessor so that concurrent adds and removes
		/// do not lose handlers.
		/// </summary>
		public event EventHandler ButtonStartClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				buttonStartClick = (EventHandler)Delegate.Combine(buttonStartClick, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				buttonStartClick = (EventHandler)Delegate.Remove(buttonStartClick, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Raises the event with the given sender and arguments; with no subscribers the delegate
		/// is null and nothing happens.
		/// </summary>
		[SpecialName]
		protected void raise_ButtonStartClick(Object value0, EventArgs value1)
		{
			if (buttonStartClick != null)
				buttonStartClick(value0, value1);
		} // event

		#region コンストラクター
		// =========================================================
		/// <summary>
		/// <see cref="NorleTiaPartsArrangementPanel"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public NorleTiaPartsArrangementPanel()
		{
			// On any failure during construction, the panel is disposed before the exception is
			// rethrown.
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				// DPI設定情報を反映します。
				DpiHelper.SetupDefaultFont(this);

				// ユーザー コントロールの名前を機器の配置にします。
				this.Text = "機器の配置";
			}
			catch
			{
				// Dispose メソッド 内でフォームの破棄を行います。
				Dispose(true);
				// 例外処理へのスロー
				throw;
			}
		}
		#endregion 

		#region メソッド

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
        void DisposeComponents()
        {
            // The container may never have been created, so it is checked before disposal.
            if (this.components != null)
                this.components.Dispose();
            GC.KeepAlive(this);
        }

		/// <summary>
		/// 使用中のリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを解放する場合は true です。</param>
		protected override void Dispose(bool disposing)
		{
			// Components are disposed first, and the finally block makes the base cleanup run even
			// if that throws.
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#endregion 

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonStart = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// buttonStart
			// 
			this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
			this.buttonStart.ButtonText = "開始する";
			this.buttonStart.FlatStyle = false;
			this.buttonStart.Location = new System.Drawing.Point(0, 0);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.ShowImage = true;
			this.buttonStart.Size = new System.Drawing.Size(75, 44);
			this.buttonStart.TabIndex = 0;
			this.buttonStart.Click += new System.EventHandler(this.ButtonStart_Click);
			// 
			// NorleTiaPartsArrangementPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonStart);
			this.Name = "NorleTiaPartsArrangementPanel";
			this.Size = new System.Drawing.Size(75, 66);
			this.ResumeLayout(false);

		}
		#endregion

		#region ButtonStartイベント関係
		// =========================================================
		/// <summary>
		/// 開始するボタンをクリックした場合の処理を行います。
		/// </summary>
		/// <param name="sender">イベント発生元のオブジェクトです。</param>
		/// <param name="e">イベント パラメータです。</param>
		private void ButtonStart_Click(object sender, System.EventArgs e)
		{
			// 開始するイベントを行います。
			raise_ButtonStartClick(this, e);
		}
		#endregion
    }
}
