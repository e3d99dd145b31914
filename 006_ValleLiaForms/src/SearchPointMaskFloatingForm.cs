/*
 * Hosts the same SearchPointMaskPanel in a floating, borderless window with a hand-drawn caption
 * bar, a close button and a header holding two clear buttons. Dragging either caption panel with
 * the mouse moves the window through captionDrag and captionDragPoint. Initialize first places the
 * window from a cell and then applies the bounds stored in Parameters under the form's key.
 * OnClosed saves the bounds again, unless the close button was used; in that case the stored
 * bounds are removed and SearchPointMaskPinned is cleared. The panel's two change events are
 * raised again with this form as the sender. UpdateState refreshes the panel and enables each
 * clear button to match its side.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Forms.Docking;
using ValleLia.Math;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms
{
	/// <summary>
	/// 検索オプションフローティングフォームのクラスです。
	/// </summary>
	public class SearchPointMaskFloatingForm : FloatingForm
	{
		private SearchPointMaskPanel searchPointMaskPanel;
		
		private Panel captionOuterPanel;
		private Panel captionInnerPanel;
		private DockingHideButton closeButton;
		
		private Panel headerPanel;
		private Controls.FlatButton clearButton1;
		private Controls.Label label2;
		private Controls.Label label1;
		private Controls.FlatButton clearButton2;
		private System.ComponentModel.Container? components = null;
		/// <summary>
		/// True from a mouse press on either caption panel until the button is released or the
		/// mouse leaves that panel.
		/// </summary>
		private bool captionDrag;
		/// <summary>
		/// The press position in the caption panel's client coordinates. CaptionMouseMove measures
		/// the drag offset from this point.
		/// </summary>
		private Point captionDragPoint;
		/// <summary>
		/// Set only by the close button, so OnClosed deletes the stored bounds instead of saving
		/// the current ones.
		/// </summary>
		private bool resetBounds;
		/// <summary>
		/// Raised with this form as the sender whenever the hosted panel raises the event of the
		/// same name.
		/// </summary>
		public event EventHandler? SearchPointMaskChanged;
		public event EventHandler? SearchEntityKeyChanged;
		
		/// <summary>
		/// 検索オプションオプションフローティングフォームのインスタンスを初期化します。
		/// </summary>
		public SearchPointMaskFloatingForm
		(
		)
		{
			var Finalize = false;
			try
			{
				InitializeComponent();
				
				// フォントのサイズを補正する。
				ValleLia.Application.DpiHelper.SetupDefaultFont( this);

				// フォームのプロパティを設定します。
				FormBorderStyle = FormBorderStyle.SizableToolWindow;
				MinimumSize = Size;

				// フィールドを初期化する。
				captionDrag = false;
				// A new window starts with no drag and saves its bounds on close unless the close
				// button changes this.
				resetBounds = false;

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
		/// 表示の初期化を実行します。
		/// </summary>
		/// <param name="cellBounds"></param>
		public void Initialize( Rectangle cellBounds)
		{
			// ドロップダウンの大きさと位置を初期化する。
			Size sz = Size;
			// The cell-based position is only the default. GetWindowBounds is then given the same
			// key and the current DPI that OnClosed uses when it saves the bounds.
			Bounds = ControlPaint.GetDropDownBounds( cellBounds, sz);
			// 前回終了時の位置と大きさに設定する。
			string key = "SearchPointMaskFloatingForm";
			ValleLia.Application.Parameters.GetWindowBounds( key, ValleLia.Application.DpiHelper.DeviceDpi, this);
		}
		/// <summary>
		/// 状態を更新します。
		/// </summary>
		public void UpdateState()
		{
			searchPointMaskPanel.UpdateState();
			// クリアボタンを有効にする。
			clearButton1.Enabled = searchPointMaskPanel.LeftPanelEnabled && searchPointMaskPanel.LeftPanelSelected;
			// Each clear button is enabled only when its side of the panel is both enabled and
			// selected.
			clearButton2.Enabled = searchPointMaskPanel.RightPanelEnabled && searchPointMaskPanel.RightPanelSelected;
		}
		/// <summary>
		/// フォームがアクティベートした。
		/// </summary>
		protected override void OnActivated( EventArgs e)
		{
			base.OnActivated( e);
			// キャプション色を変更する。
			captionInnerPanel.ForeColor = ValleLia.Application.SystemColors.RibonItemText;
			// Only the back color tells an active caption from an inactive one, because the fore
			// color is the same in both handlers.
			captionInnerPanel.BackColor = ValleLia.Application.SystemColors.RibonItemBorder;
			GC.KeepAlive( this);
		}
		/// <summary>
		/// フォームが非アクティベートした。
		/// </summary>
		protected override void OnDeactivate( EventArgs e)
		{
			base.OnDeactivate( e);
			// キャプション色を変更する。
			captionInnerPanel.ForeColor = ValleLia.Application.SystemColors.RibonItemText;
			captionInnerPanel.BackColor = System.Drawing.SystemColors.ControlDark;
			GC.KeepAlive( this);
		}
		/// <summary>
		/// フォームが閉じられました。
		/// </summary>
		protected override void OnClosed( EventArgs e)
		{
			if( resetBounds)
			{
				// 保存した位置と大きさを削除する。
				string key = "SearchPointMaskFloatingForm";
				ValleLia.Application.Parameters.RemoveStartsWith( key);
			}
			else
			{
				// 前回終了時の位置と大きさを保存する。
				string key = "SearchPointMaskFloatingForm";
				// The bounds are saved together with the current DPI under the same key that
				// Initialize reads.
				ValleLia.Application.Parameters.SetWindowBounds( key, ValleLia.Application.DpiHelper.DeviceDpi, this);
			}
		}

		/// <summary>
		/// キャプションパネルの再描画を実行します。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CaptionPaint( object sender, PaintEventArgs e)
		{
			using( SolidBrush sb = new SolidBrush( ValleLia.Application.SystemColors.RibonItemText))
			{
				Control ctrl = (Control)sender;
				e.Graphics.DrawString( "座標指定", SystemFonts.DefaultFont, sb, ctrl.Bounds);
			}
			GC.KeepAlive( this);
		}
		/// <summary>
		/// キャプションのマウス押下処理を行います。
		/// </summary>
		private void CaptionMouseDown( object? sender, MouseEventArgs e)
		{
			captionDrag = true;
			captionDragPoint = e.Location;
			GC.KeepAlive( this);
		}
		/// <summary>
		/// キャプションのマウス押上処理を行います。
		/// </summary>
		private void CaptionMouseUp( object? sender, MouseEventArgs e)
		{
			captionDrag = false;
		}
		/// <summary>
		/// キャプションのマウス移動処理を行います。
		/// </summary>
		private void CaptionMouseMove( object? sender, MouseEventArgs e)
		{
			if( captionDrag)
			{
				// The caption panel moves with the form, so adding the cursor's shift inside it to
				// Left and Top keeps the grabbed spot under the cursor. For example, a press at
				// (5,3) on a form at (100,200) followed by a move to (15,8) gives a new location
				// of (110,205).
				Location = new Point( e.X + Left - captionDragPoint.X, e.Y + Top - captionDragPoint.Y);
				GC.KeepAlive( this);
			}
		}
		/// <summary>
		/// キャプションからマウスが離れたときの処理を行います。
		/// </summary>
		private void CaptionMouseLeave( object? sender, EventArgs e)
		{
			// Leaving the caption ends the drag, so a drag can stop early if the mouse gets out of
			// the panel faster than the form follows it.
			captionDrag = false;
		}
		/// <summary>
		/// 閉じるボタンのクリック処理を実行します。
		/// </summary>
		private void CloseButtonClick( object? sender, EventArgs e)
		{
			// This flag must be set before Close, because OnClosed reads it to choose between
			// removing and saving the bounds.
			resetBounds = true;
			// 検索点オプション設定の固定を解除する。
			SelectPointSettings.SearchPointMaskPinned = false;
			// フローティングフォームを閉じます。
			Close();
		}
		/// <summary>
		/// クリアボタンのクリック処理を実行します。
		/// </summary>
		private void ClearButton1ButtonClick( object? sender, EventArgs e)
		{
			// 座標指定の検索点オプションの優先順位をクリアする。
			searchPointMaskPanel.ResetSearchPointMask();
		}
		/// <summary>
		/// クリアボタンのクリック処理を実行します。
		/// </summary>
		private void ClearButton2ButtonClick( object? sender, EventArgs e)
		{
			// 座標指定の検索点オプションの優先順位をクリアする。
			searchPointMaskPanel.ResetSearchPointEntity();
		}
		private void SearchPointMaskPanelLoad( object? sender, EventArgs e)
		{
			// 見出しの位置を調整する。
			int w = searchPointMaskPanel.RightPanelWidth;
			// The left edge of the right-hand column is the header width minus the right panel's
			// width. For example, with a header 300 wide and a right panel 120 wide, x is 180, and
			// if ToDevice(10) returns 10, label2 is placed at 190.
			int x = headerPanel.Width - w;
			int left = ValleLia.Application.DpiHelper.ToDevice( 10) + x;
			label2.Left = left;
		}
		/// <summary>
		/// The panel's own sender is replaced with this form, so subscribers receive the floating
		/// form.
		/// </summary>
		private void SearchPointMaskPanelSearchPointMaskChanged( object? sender, EventArgs e)
		{
			// イベントを発生する
			SearchPointMaskChanged?.Invoke( this, EventArgs.Empty);
		}
		private void SearchPointMaskPanelSearchEntityKeyChanged( object? sender, EventArgs e)
		{
			// イベントを発生する
			SearchEntityKeyChanged?.Invoke( this, EventArgs.Empty);
		}
		protected override void Dispose( bool disposing)
		{
			if( disposing)
			{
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchPointMaskFloatingForm));
            this.captionOuterPanel = new System.Windows.Forms.Panel();
            this.captionInnerPanel = new System.Windows.Forms.Panel();
            this.closeButton = new ValleLia.Forms.Controls.DockingHideButton();
            this.headerPanel = new System.Windows.Forms.Panel();
            this.label2 = new ValleLia.Forms.Controls.Label();
            this.label1 = new ValleLia.Forms.Controls.Label();
            this.clearButton2 = new ValleLia.Forms.Controls.FlatButton();
            this.clearButton1 = new ValleLia.Forms.Controls.FlatButton();
            this.searchPointMaskPanel = new ValleLia.Forms.SearchPointMaskPanel();
            this.captionOuterPanel.SuspendLayout();
            this.captionInnerPanel.SuspendLayout();
            this.headerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // captionOuterPanel
            // 
            resources.ApplyResources(this.captionOuterPanel, "captionOuterPanel");
            this.captionOuterPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.captionOuterPanel.Controls.Add(this.captionInnerPanel);
            this.captionOuterPanel.Name = "captionOuterPanel";
            this.captionOuterPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CaptionMouseDown);
            this.captionOuterPanel.MouseLeave += new System.EventHandler(this.CaptionMouseLeave);
            this.captionOuterPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CaptionMouseMove);
            this.captionOuterPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CaptionMouseUp);
            // 
            // captionInnerPanel
            // 
            resources.ApplyResources(this.captionInnerPanel, "captionInnerPanel");
            this.captionInnerPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.captionInnerPanel.Controls.Add(this.closeButton);
            this.captionInnerPanel.Name = "captionInnerPanel";
            this.captionInnerPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.CaptionPaint);
            this.captionInnerPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CaptionMouseDown);
            this.captionInnerPanel.MouseLeave += new System.EventHandler(this.CaptionMouseLeave);
            this.captionInnerPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CaptionMouseMove);
            this.captionInnerPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CaptionMouseUp);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Name = "closeButton";
            this.closeButton.Click += new System.EventHandler(this.CloseButtonClick);
            // 
            // headerPanel
            // 
            resources.ApplyResources(this.headerPanel, "headerPanel");
            this.headerPanel.Controls.Add(this.label2);
            this.headerPanel.Controls.Add(this.label1);
            this.headerPanel.Controls.Add(this.clearButton2);
            this.headerPanel.Controls.Add(this.clearButton1);
            this.headerPanel.Name = "headerPanel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // clearButton2
            // 
            resources.ApplyResources(this.clearButton2, "clearButton2");
            this.clearButton2.FlatStyle = false;
            this.clearButton2.Name = "clearButton2";
            this.clearButton2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.clearButton2.ButtonClick += new System.EventHandler(this.ClearButton2ButtonClick);
            // 
            // clearButton1
            // 
            resources.ApplyResources(this.clearButton1, "clearButton1");
            this.clearButton1.FlatStyle = false;
            this.clearButton1.Name = "clearButton1";
            this.clearButton1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.clearButton1.ButtonClick += new System.EventHandler(this.ClearButton1ButtonClick);
            // 
            // searchPointMaskPanel
            // 
            resources.ApplyResources(this.searchPointMaskPanel, "searchPointMaskPanel");
            this.searchPointMaskPanel.Name = "searchPointMaskPanel";
            this.searchPointMaskPanel.SearchEntityKeyChanged += new System.EventHandler(this.SearchPointMaskPanelSearchEntityKeyChanged);
            this.searchPointMaskPanel.SearchPointMaskChanged += new System.EventHandler(this.SearchPointMaskPanelSearchPointMaskChanged);
            this.searchPointMaskPanel.Load += new System.EventHandler(this.SearchPointMaskPanelLoad);
            // 
            // SearchPointMaskFloatingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.searchPointMaskPanel);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.captionOuterPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SearchPointMaskFloatingForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.captionOuterPanel.ResumeLayout(false);
            this.captionInnerPanel.ResumeLayout(false);
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            this.ResumeLayout(false);
		}
		#endregion
	}
}
