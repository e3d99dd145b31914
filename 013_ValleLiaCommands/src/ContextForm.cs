/*
 * Hosts a caller-supplied control below a separator line in a tool-window drop-down that has
 * enter, back and cancel command buttons. The form then sizes itself to fit that control and
 * places itself beside its current Location, kept inside the screen working area. Set Panel first,
 * then call UpdateBounds, since sizing reads the panel. Showing and closing register and
 * unregister the form with Application.FormManager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.ExceptionServices;


namespace ValleLia.Commands
{
    /// <summary>
    /// コンテキスト用のドロップダウンフォームを定義するクラスです。
    /// </summary>
	public partial class ContextForm : Form
	{
		private Control panel;

		/// <summary>
		/// <see cref="ContextForm"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public ContextForm()
		{
    		// If InitializeComponent or the font setup throws, the flag stays false and the
    		// finally block disposes the partly built form before the exception propagates.
    		bool InitializeCompleted = false;
    			try {
    				   InitializeComponent();
					// Windowsのデフォルトフォントを設定する
					Application.DpiHelper.SetupDefaultFont(this);
					InitializeCompleted = true;
				} finally {			
					if (InitializeCompleted == false) {
						base.Dispose(true);
					}
				}
		}

		

		/// <summary>
		/// <see cref="Control"/> オブジェクトを取得または設定します。
		/// </summary>
		/// <value>
		/// ドロップダウンフォームに表示する <see cref="Control"/> オブジェクトです。
		/// </value>
		public Control Panel
		{
			get
			{
				return panel;
			}
			set
			{
				// The previous panel is only removed from Controls before being replaced; it is
				// not disposed here.
				if (panel != null) {
					Controls.Remove(panel);
				}
				panel = value;

				if (value != null) {
    				Point panelPosition;
    				Label lineLabelElement;
					Label lineLabelElement2 = lineLabel;
					lineLabelElement = lineLabel;
					// The new panel's top-left corner goes at lineLabel's left edge and bottom, so
					// it sits just under the separator line.
					panelPosition = new Point(lineLabelElement.Left, lineLabelElement2.Bottom);
					value.Location = panelPosition;
					Controls.Add(value);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 入力した文字列を取得または設定します。
		/// </summary>
		public string EnterText
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		internal void UpdateBounds()
		{
			UpdateSize();
			UpdateState();

			Rectangle bounds = new Rectangle(0, 0, Width, Height);
			Rectangle workingArea = Screen.GetWorkingArea(Location);

			// The horizontal offset is a tenth of the working-area width, e.g. 192 for a
			// 1920-pixel-wide area.
			int smalltooth = workingArea.Width / 10;
			                               
			bounds.X = Location.X + smalltooth;
			// Vertically centers the form on the current Location's Y.
			bounds.Y = Location.Y - bounds.Height / 2;

			// If the form would overflow on the right and its anchor is in the right half, it
			// flips to the left side: X=1500, offset 192 and width 300 give X=1008. Other cases
			// are left to the clamp below.
			if (bounds.Right > workingArea.Right) {
				if ((Location.X > (workingArea.X + workingArea.Width / 2))) {
					bounds.X = Location.X - smalltooth - bounds.Width;
				}
			}

			Bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea( bounds );
			GC.KeepAlive(this);
		}

		private void UpdateSize()
		{
			// Adds the panel height plus one pixel to MinimumSize and widens to panel.Right + 2
			// when that is larger; MinimumSize 200x80 with a panel of Right 250 and Height 100
			// gives 252x181.
			Size size = MinimumSize;
			Control panel = this.panel;
			if (panel != null) {
			
				int height = panel.Height;

				size.Height += height + 1;

				int width = panel.Right + 2;

				if (size.Width < width) {
					size.Width = panel.Right + 2;
				}
			}
				
			Size = size;
		}

		/// <summary>
		/// コマンドの状態に応じて表示を更新します。
		/// </summary>
		public void UpdateState()
		{
			enterButton.UpdateState();
			backButton.UpdateState();	
			endButton.UpdateState();
				        
			GC.KeepAlive( this );
		}

		/// <summary>
		/// <see cref="Form.Shown"/> イベントを発生させます。
		/// </summary>
		/// <param name="e">イベント データを格納している <see cref="EventArgs"/>。</param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.FormManager.AddDropDown(this);
		}

		/// <summary>
		/// <see cref="Form.Closed"/> イベントを発生させます。
		/// </summary>
		/// <param name="e">イベント データを格納している <see cref="EventArgs"/>。</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);
		}

		/// <summary>
		/// コントロールのダイアログ文字を処理します。
		/// </summary>
		/// <returns>
		/// キーが処理された場合は true。それ以外の場合は false。
		/// </returns>
		/// <param name="keyData">処理対象の <see cref="Keys"/> 値の 1 つ。</param>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Enter and Escape both just close the form and report the key as handled.
			if (keyData == Keys.Enter) {
				Close();
				return true;
			} else if (keyData == Keys.Escape) {
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		private void CloseContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the opening keeps the menu from ever appearing, so a right-click closes
			// the form instead.
			e.Cancel = true;
			Close();
		}

		private void DisposeComponents()
		{
			System.ComponentModel.IContainer container = components;
			if (container != null) {
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true。それ以外の場合は false。</param>
        [HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if (disposing) {
				try {
					DisposeComponents();
				} finally {
					// base.Dispose(true) sits in finally so the form is disposed even if disposing
					// the components container throws.
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
