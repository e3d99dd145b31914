/*
 * Wraps one ribbon group panel in a control whose width can shrink below the panel's width.
 * UpdateSize takes the panel's size as the maximum size and sets a small minimum. SetCovered then
 * narrows the item and shifts the panel so one side is clipped, and ResetCovered restores the full
 * width. The visible mode decides whether the item is shown at all, and every change of size or
 * visibility asks the parent to lay out again. When focus enters the item, the parent page slides
 * so the whole panel can be seen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Forms
{
	//=======================================================================
	//【RibbonItemクラス】
	// リボンのグループ 1 つ分。パネルを載せ、RibbonPagePanel が幅を詰めた時は
	// パネルの左（LeftCovered）または右（RightCovered）を隠して表示する。
	//=======================================================================
	public class RibbonItem : UserControl
	{
		/// <summary>
		/// 表示モード
		/// </summary>
		public enum VisibleMode
		{
			/// <summary>常に表示</summary>
			Always,
			/// <summary>表示（コマンドが切り替える）</summary>
			Visible,
			/// <summary>非表示（コマンドが切り替える）</summary>
			Invisible,
		}

		/// <summary>
		/// 詰めた時に残す最小の幅
		/// </summary>
		private const int MinimumWidthBase = 24;

		private readonly RibbonPage ribbonPage;
		private readonly Control panel;
		private VisibleMode visibleMode;
		/// <summary>
		/// At most one of leftCovered and rightCovered is true. SetCovered sets them, and
		/// ResetCovered clears both.
		/// </summary>
		private bool leftCovered;
		private bool rightCovered;

		//========== constructor ==========

		public RibbonItem(RibbonPage ribbonPage, Control panel, VisibleMode visibleMode)
		{
			// If any step fails, the half-built control is disposed and the exception is passed
			// on.
			try
			{
				this.ribbonPage = ribbonPage;
				this.panel = panel;
				this.visibleMode = visibleMode;
				SuspendLayout();
				Name = panel.Name;
				// The panel is placed at the origin; SetCovered later moves only its Left.
				panel.Location = Point.Empty;
				Controls.Add(panel);
				ResumeLayout(false);
				UpdateSize();
				UpdateVisible();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		//========== property ==========

		/// <summary>
		/// 載せているパネル
		/// </summary>
		public Control Panel
		{
			get { return panel; }
		}

		/// <summary>
		/// パネルの左側が隠れているかどうか
		/// </summary>
		public bool LeftCovered
		{
			get { return leftCovered; }
		}

		/// <summary>
		/// パネルの右側が隠れているかどうか
		/// </summary>
		public bool RightCovered
		{
			get { return rightCovered; }
		}

		//========== method ==========

		/// <summary>
		/// 並べる対象かどうか。非表示モードは並べない。includeHide が false なら、いま隠れている（Visible でない）ものも除く。
		/// </summary>
		public bool IsVisible(bool includeHide)
		{
			// An item in Invisible mode is never laid out; items in the other two modes are.
			// includeHide decides whether an item whose Visible is currently false still counts.
			if (visibleMode == VisibleMode.Invisible)
				return false;
			return includeHide || Visible;
		}

		public void SetVisibleMode(VisibleMode visibleMode)
		{
			this.visibleMode = visibleMode;
			UpdateVisible();
		}

		/// <summary>
		/// 表示モードを表示に反映する
		/// </summary>
		public void UpdateVisible()
		{
			// Always and Visible both show the item; only Invisible hides it. The parent lays out
			// again only when Visible really changes.
			bool visible = visibleMode != VisibleMode.Invisible;
			if (Visible != visible)
			{
				Visible = visible;
				if (Parent != null)
					Parent.PerformLayout();
			}
		}

		/// <summary>
		/// パネルの大きさを幅の上限とし、最小の幅を決め直す
		/// </summary>
		public void UpdateSize()
		{
			Size size = panel.Size;
			// Both bounds are cleared first because WinForms adjusts MinimumSize when a smaller
			// MaximumSize is set, and the other way round. Without clearing, the old bounds could
			// clamp the new ones.
			MinimumSize = Size.Empty;
			MaximumSize = Size.Empty;
			MaximumSize = size;
			// The height is fixed at the panel's height. The minimum width is the scaled base
			// width, or the panel width if that is smaller, so a panel 16 wide gets a minimum of
			// 16.
			MinimumSize = new Size(System.Math.Min(size.Width, DpiHelper.ToDevice(MinimumWidthBase)), size.Height);
			ResetCovered();
			if (Parent != null)
				Parent.PerformLayout();
		}

		/// <summary>
		/// パネルの状態を更新する（状態が変わった時か、マウス・キー入力があった時）
		/// </summary>
		public void UpdateState(bool receivedMouseAndKeyMessage, bool stateChanged)
		{
			// Nothing is done when there was neither input nor a state change.
			if (!receivedMouseAndKeyMessage && !stateChanged)
				return;
			IRibbonItemPanel itemPanel = panel as IRibbonItemPanel;
			if (itemPanel != null && IsVisible(true))
				itemPanel.UpdateState(stateChanged);
		}

		/// <summary>
		/// 幅を詰める
		/// </summary>
		/// <param name="width">幅</param>
		/// <param name="right">true なら右側を、false なら左側を隠す</param>
		public void SetCovered(int width, bool right)
		{
			Width = width;
			// Width is read back after the assignment, so a width clamped by MinimumSize or
			// MaximumSize is what decides coverage.
			bool covered = Width < MaximumSize.Width;
			leftCovered = covered && !right;
			rightCovered = covered && right;
			// A left cover pushes the panel left so its right side stays in view. An item 120 wide
			// with a panel 200 wide gives panel.Left = -80, hiding the left 80 pixels. A right
			// cover keeps Left at 0, and the right side is clipped.
			panel.Left = leftCovered ? Width - panel.Width : 0;
		}

		/// <summary>
		/// 詰めていない状態に戻す
		/// </summary>
		public void ResetCovered()
		{
			leftCovered = false;
			rightCovered = false;
			Size = MaximumSize;
			panel.Left = 0;
		}

		/// <summary>
		/// 隠れている部分があれば、ページをずらしてパネル全体を見せる
		/// </summary>
		public void ShowRibbonItemForm()
		{
			RibbonPagePanel pagePanel = Parent as RibbonPagePanel;
			// Only a covered item inside a RibbonPagePanel asks the page to slide.
			if (pagePanel != null && (leftCovered || rightCovered))
				pagePanel.SlideItem(this);
		}

		//========== override method ==========

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			ShowRibbonItemForm();
		}
	}
}
