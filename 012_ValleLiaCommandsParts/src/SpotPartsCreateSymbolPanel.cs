/*
 * Shows the symbol size in a numeric text box beside a split button. The main part of the button
 * opens a StandardScaleDialog under the button, seeded with StandardScale and the current size as
 * text, and on OK keeps only the dialog's scale. The drop-down part opens a menu whose reset item
 * raises EventSizeReset, so a subscriber can work out the size again. StandardScale is loaded and
 * saved in Application.Parameters under one key, passing -1 alongside it on load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 配管標準記号を作成するパネルのクラスです。
	/// </summary>
	public class SpotPartsCreateSymbolPanel :UserControl,ICommandChildPanel
	{
		private TextBoxWithHeadline textBoxSize;
		private SplitFlatButton buttonEtc;
		private ContextMenuStrip contextMenuStripReset;
		private ToolStripMenuItem toolStripMenuItemReset;
		private System.ComponentModel.IContainer components;		
		private double standardScale;
		/// <summary>
		/// Holds the dialog only while buttonEtc_Click runs; it is cleared once the modal call
		/// returns.
		/// </summary>
		private StandardScaleDialog dlgStyle;

		#region コンストラクタです。
		public SpotPartsCreateSymbolPanel()
		{
			try
			{
				//デザイナ生成コードをサポートするために必要なメソッドです。			
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				//ユーザーコントロールにタイトルを設定します。
				Text = "記号サイズ";
			}catch {
				base.Dispose(true);
				throw;
			}
		}
		#endregion

		#region 使用中のリソースをすべてクリーンアップします。
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		

		#region コンポーネント デザイナ生成コード
		/// <summary>
		/// デザイナサポートに必要なメソッドです。このメソッドの内容を
		/// コードエディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateSymbolPanel));
			this.textBoxSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.buttonEtc = new ValleLia.Forms.Controls.SplitFlatButton();
			this.contextMenuStripReset = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemReset = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripReset.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxSize
			// 
			resources.ApplyResources(this.textBoxSize, "textBoxSize");
			this.textBoxSize.Name = "textBoxSize";
			this.textBoxSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// buttonEtc
			// 
			resources.ApplyResources(this.buttonEtc, "buttonEtc");
			this.buttonEtc.FlatStyle = false;
			this.buttonEtc.HelpTopic = null;
			this.buttonEtc.Name = "buttonEtc";
			this.buttonEtc.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.buttonEtc.DropDownButtonClick += new System.EventHandler(this.buttonReset_DropDownButtonClick);
			this.buttonEtc.ButtonClick += new System.EventHandler(this.buttonEtc_Click);
			// 
			// contextMenuStripReset
			// 
			resources.ApplyResources(this.contextMenuStripReset, "contextMenuStripReset");
			this.contextMenuStripReset.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemReset});
			this.contextMenuStripReset.Name = "contextMenuStripSetting";
			// 
			// toolStripMenuItemReset
			// 
			resources.ApplyResources(this.toolStripMenuItemReset, "toolStripMenuItemReset");
			this.toolStripMenuItemReset.Name = "toolStripMenuItemReset";
			this.toolStripMenuItemReset.Click += new System.EventHandler(this.toolStripMenuItemReset_Click);
			// 
			// SpotPartsCreateSymbolPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonEtc);
			this.Controls.Add(this.textBoxSize);
			this.Name = "SpotPartsCreateSymbol";
			this.contextMenuStripReset.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		
		#region 記号のサイズ。
		/// <summary>
		/// 記号のサイズ。
		/// </summary>
		public double SymbolSize
		{
			get	{ return textBoxSize.ValueDouble; }
			set { textBoxSize.ValueDouble = value; }
		}
		#endregion

		#region 標準図面縮尺 スタイル一覧ダイヤログ用。
		/// <summary>
		/// 標準図面縮尺 スタイル一覧ダイヤログ用。
		/// </summary>
		public double StandardScale
		{
			get { return standardScale; }
			set { standardScale = value; }
		}
		#endregion

		#region 記号サイズ(図面縮尺からサイズ取得)です。
		/// <summary>
		/// 記号サイズ(図面縮尺からサイズ取得)です。
		/// </summary>
		public event EventHandler EventSizeReset;
		#region EventSizeReset用のイベント発生メソッド
		/// <summary>
		/// Subscribers get the given sender and arguments; the menu path passes this panel and a
		/// null EventArgs.
		/// </summary>
		protected void raise_EventSizeReset(object sender,EventArgs e)
		{
			//イベントが設定されていなければ何もしません。
			if (EventSizeReset == null){ return; }
			//イベントを発生させます。
			EventSizeReset(sender,e);
		}
		#endregion
		#endregion

		#region パラメータの読み込み
		/// <summary>
		/// パラメータの読み込み
		/// </summary>
		public virtual void AcquireParameters()
		{
			// UpdateParameters writes to this same key.
			string cmdName ="CmdPanel.General.SpotPartsCreateSymbolPanel.StandardScale";
			//標準の図面縮尺
			StandardScale = Application.Parameters.GetDouble(cmdName,-1);
		}
		#endregion

		#region パラメータの更新
		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			string cmdName ="CmdPanel.General.SpotPartsCreateSymbolPanel.StandardScale";
			//標準の図面縮尺
			Application.Parameters.set_Double(cmdName,StandardScale);
		}
		#endregion

		#region 記号サイズ(図面縮尺からサイズ取得)ボタンをクリックした時に呼び出されます。
		/// <summary>
		/// 記号サイズ(図面縮尺からサイズ取得)ボタンをクリックした時に呼び出されます。
		/// </summary>
		private void buttonEtc_Click(object sender, EventArgs e)
		{
			//ドロップダウンリストを表示出来る領域を算出します。
			dlgStyle = new StandardScaleDialog();
			// Places the dialog like a drop-down list, using the button's bounds converted to
			// screen coordinates and the dialog's own size.
			dlgStyle.Bounds = Forms.ControlPaint.GetDropDownBounds(RectangleToScreen(buttonEtc.Bounds),dlgStyle.Size);
			dlgStyle.StandardScale = StandardScale;
			// The size goes in as text and is not read back, so the dialog cannot change
			// SymbolSize here.
			dlgStyle.SymbolSize = SymbolSize.ToString();
			if (Application.ModalDialog.Show(dlgStyle)== DialogResult.OK)
			{
				//設定情報を格納します。
				StandardScale = dlgStyle.StandardScale;
			}
			//ダイヤログが閉じたらダイヤログを破棄します。
			dlgStyle =null;
		}
		#endregion

		#region 記号サイズ(図面縮尺からサイズ取得)再設定ボタンをクリックした時に呼び出されます。
		/// <summary>
		/// 記号サイズ(図面縮尺からサイズ取得)再設定ボタンをクリックした時に呼び出されます。
		/// </summary>
		private void buttonReset_DropDownButtonClick(object sender,EventArgs e)
		{
			//ドロップダウンリストを表示出来る領域を算出します。
			SplitFlatButton samp = buttonEtc;
			// Offsetting by the button's height opens the menu just below the button's left edge.
			contextMenuStripReset.Show(samp,0,buttonEtc.Height);
		}
		#endregion

		#region 再設定ボタンをクリックした時の処理です。
		/// <summary>
		/// 再設定ボタンをクリックした時の処理です。
		/// </summary>
		private void toolStripMenuItemReset_Click(object sender,EventArgs e)
		{
			//記号サイズ(図面縮尺からサイズ取得)イベントを発生させます。
			raise_EventSizeReset(this,null);
		}
		#endregion
	}
}
