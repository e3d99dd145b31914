/*
 * Shows a SearchPointMaskPanel and a pin button in a small resizable tool window that drops down
 * from a cell. Initialize places the window from the cell's rectangle. The window registers itself
 * with FormManager as a drop-down once it is shown and removes itself when it closes. The window
 * closes on any SearchPointMaskChanged from the panel, on Return or Escape, or on the pin button.
 * The pin button first sets SelectPointSettings.SearchPointMaskPinned to true.
 */
using static ValleLia.Application;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// 検索オプションドロップダウンフォームのクラスです。
	/// </summary>
	public class SearchPointMaskDropDown : Form, IHelpTopic
	{
		private SearchPointMaskPanel searchPointMaskPanel;
		private Controls.FlatPinButton pinButton;
		private System.ComponentModel.Container? components = null;
		
		/// <summary>
		/// 検索オプションオプションドロップダウンフォームのインスタンスを初期化します。
		/// </summary>
		public SearchPointMaskDropDown
		(
		)
		{
			// Finalize becomes true only after all setup succeeds, so if InitializeComponent or
			// the font setup throws, the finally block disposes the partly built form before the
			// exception leaves the constructor.
			var Finalize = false;
			try
			{
				InitializeComponent();
				// フォントのサイズを補正する。
				ValleLia.Application.DpiHelper.SetupDefaultFont( this);
				
				// フォームのプロパティを設定します。
				FormBorderStyle = FormBorderStyle.SizableToolWindow;
				// The size is read after the designer layout and the font correction, so the user
				// can never shrink the window below its initial, DPI-adjusted size.
				MinimumSize = Size;
				
				Finalize = true;
			}
			finally
			{
				if( !Finalize)
				{
					Dispose( true);
				}
			}
		}
		/// <summary>
		/// アプリケーションヘルプのトピックを取得します。
		/// </summary>
		/// <returns></returns>
		public virtual string GetHelpTopic()
		{
			return "Guide.ChoosePoint#Option";
		}
		/// <summary>
		/// キーの入力を処理します。
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessDialogKey( Keys keyData)
		{
			// Return and Escape take the same path and only close the form. Returning true marks
			// the key as handled, so base processing never sees it.
			if( keyData == Keys.Return)
			{
				// 完了します。
				Close();
				return true;
			}
			if( keyData == Keys.Escape)
			{
				// 終了します。
				Close();
				return true;
			}
			return base.ProcessDialogKey( keyData);
		}
		/// <summary>
		/// フォームが表示されました。
		/// </summary>
		protected override void OnShown( EventArgs e)
		{
			// Registration happens after base.OnShown, so FormManager only tracks a drop-down that
			// is already shown.
			base.OnShown( e);
			// フォームマネージャにドロップダウンとして追加する。
			FormManager.AddDropDown( this);
		}
		/// <summary>
		/// フォームが閉じられました。
		/// </summary>
		protected override void OnClosed( EventArgs e)
		{
			base.OnClosed( e);
			// フォームマネージャから取り除く。
			FormManager.Remove( this);
		}
		/// <summary>
		/// 表示の初期化を実行します。
		/// </summary>
		/// <param name="cellBounds"></param>
		public void Initialize( Rectangle cellBounds)
		{
			// サイズと位置を初期化する。
			Size sz = Size;
			// The current size is kept and the bounds are computed from the cell rectangle, so
			// Initialize should be called after construction and before the form is shown.
			Bounds = ControlPaint.GetDropDownBounds( cellBounds, sz);
		}
		/// <summary>
		/// フォーム上のコントロールのイベントを処理するメソッドです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PanelEventHandler( object? sender, EventArgs e)
		{
			// 確定してドロップダウンを閉じます。
			Close();
		}
		/// <summary>
		/// ピンボタンを押下処理を実行するメソッドです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PinButtonClickEventHandler( object? sender, EventArgs e)
		{
			// 検索点オプション設定を固定する。
			SelectPointSettings.SearchPointMaskPinned = true;
			// ドロップダウンを閉じる。
			Close();
		}
		protected override void Dispose(bool disposing)
		{
			if( disposing)
			{
				// The components field is only disposed when it has been assigned. Base disposal
				// then releases the child controls.
				if( components != null)
				{
					components.Dispose();
				}
				GC.KeepAlive( this);
			}
			base.Dispose( disposing);
		}
		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchPointMaskDropDown));
            this.searchPointMaskPanel = new ValleLia.Forms.SearchPointMaskPanel();
            this.pinButton = new ValleLia.Forms.Controls.FlatPinButton();
            this.SuspendLayout();
            // 
            // searchPointMaskPanel
            // 
            resources.ApplyResources(this.searchPointMaskPanel, "searchPointMaskPanel");
            this.searchPointMaskPanel.Name = "searchPointMaskPanel";
            this.searchPointMaskPanel.SearchPointMaskChanged += new System.EventHandler(this.PanelEventHandler);
            // 
            // pinButton
            // 
            resources.ApplyResources(this.pinButton, "pinButton");
            this.pinButton.Name = "pinButton";
            this.pinButton.Pushed = false;
            this.pinButton.Click += new System.EventHandler(this.PinButtonClickEventHandler);
            // 
            // SearchPointMaskDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.pinButton);
            this.Controls.Add(this.searchPointMaskPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SearchPointMaskDropDown";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
		}
		#endregion
	}
}
