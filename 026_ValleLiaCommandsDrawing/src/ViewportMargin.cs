/*
 * Shows and edits a viewport's four margins in one of three modes: dragging one of eight handle
 * trackers, a hot-button flag that names a side, or resetting all four margins to one value.
 * OnInitialize takes the viewport from args[1] or from the current viewport, refuses a locked
 * viewport, and chooses the mode. A tracker click, whether real or simulated by OnStart for a hot
 * button, saves the current margins, hides the trackers and starts point picking. While the mouse
 * moves, SetMargin applies the margins live as a preview; leaving, backing out or ending while
 * picking restores the saved values.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Databases;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ビューの余白の表示 / 余白の変更を行うコマンドクラスです。
	/// </summary>

	public class ViewportMargin : Command
	{
		/// <summary>
		/// While a side is being moved this is the SelectItem; comparing SelectItem with it is how
		/// the other methods tell picking from idle.
		/// </summary>
		private SelectPoint selectPoint;
		private Entities.Drawing.Viewport viewport;
		private Tracker leftTracker, topTracker, rightTracker, bottomTracker;
		/// <summary>
		/// Corner handles move two margins at once in SetMargin, and side handles move one.
		/// </summary>
		private Tracker leftTopTracker, leftBottomTracker, rightTopTracker, rightBottomTracker;
		/// <summary>
		/// Last clicked tracker; SetMargin uses it to decide which margins a point changes.
		/// </summary>
		private Tracker clickTracker;
		/// <summary>
		/// Margins saved in TrackerClickedEvent, written back on leave, back or end while picking.
		/// </summary>
		private float marginLeft, marginTop, marginRight, marginBottom;
		private bool reset;
		/// <summary>
		/// Value given to all four margins in reset mode; zero unless args[2] supplies one.
		/// </summary>
		private float margin;
		private ValleLia.Drawing.Viewport.HotButtonFlags hotButtonFlag;

		//////////////////////////////////////////////////////////////////////
		// コンストラクタ

		/// <summary>
		/// ビューの余白の表示 / 余白の変更を行うコマンドクラスのインスタンスを作成します。
		/// </summary>

		public ViewportMargin()
		{
		}

		//////////////////////////////////////////////////////////////////////
		// メソッド

		/// <summary>
		/// コマンドが呼び出された時の処理を行います。
		/// </summary>
		/// <param name="cmd">
		/// コマンド配列に格納されている場合はコマンド識別文字列が格納された配列
		/// </param>
		/// <param name="args">
		/// コマンド配列に格納されている場合は入力されたコマンド識別文字列などが格納された配列
		/// </param>
		/// <param name="selectEntity">
		/// 選択されている図形
		/// </param>
		/// <returns>
		/// trueなら選択を受け付ける、falseなら受け付けない
		/// </returns>
		
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			//////////////////////////////////////////////////
			// 各要素の初期化を行います

			selectEntity.Clear();

			//////////////////////////////////////////////////
			// ビューを検索します

			uint id;
			// An args[1] of "0" falls back to the current viewport only when there is exactly one
			// argument; with more arguments it is refused.
			if ((args.Length >= 2) && (args[1] != "0"))
			{
				id = StringConvert.ToUInt32(args[1]);
			}
			else if ((args.Length == 1) && (this.CurrentViewport != null))
			{
				id = this.CurrentViewport.ID;
			}
			else
			{
				return false;
			}

			if (id == 0)
			{
				return false;
			}

			viewport = FindEntity(id) as Entities.Drawing.Viewport;
			if (viewport == null)
			{
				return false;
			}

			// A locked viewport is refused with a warning before any trackers are created.
			if (viewport.Lock)
			{
				MessageBox.ShowWarning("ビューが固定されているため編集できません。", this.Name);
				return false;
			}

			//////////////////////////////////////////////////
			// 各要素の初期化を行います

			margin = 0;

			this.reset = false;

			if ((cmd.Length >= 4) && (cmd[3] == "Reset"))
			{
				this.reset = true;
			}

			// A fourth argument is parsed as a hot-button flag; a failed parse leaves it zero, and
			// args[2] is then not read as a margin.
			if (args.Length >= 4)
			{
				this.hotButtonFlag = 0;
				Enum.TryParse(args[3], out hotButtonFlag);
			}
			else if ((args.Length >= 3) && !string.IsNullOrEmpty(args[2]))
			{
				// A margin in args[2] implies reset, e.g. "5" sets all four margins to 5.
				margin = StringConvert.ToSingle(args[2]);
				this.reset = true;
			}

			// Trackers and selectPoint exist only outside reset mode; the reset path ends in
			// OnStart without them.
			if (this.reset == false)
			{
				this.selectPoint = new SelectPoint();
				this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;

				leftTracker = new Tracker();
				topTracker = new Tracker();
				rightTracker = new Tracker();
				bottomTracker = new Tracker();
				leftTopTracker = new Tracker();
				leftBottomTracker = new Tracker();
				rightTopTracker = new Tracker();
				rightBottomTracker = new Tracker();

				leftTracker.LayoutID = this.viewport.LayoutID;
				topTracker.LayoutID = this.viewport.LayoutID;
				rightTracker.LayoutID = this.viewport.LayoutID;
				bottomTracker.LayoutID = this.viewport.LayoutID;
				leftTopTracker.LayoutID = this.viewport.LayoutID;
				leftBottomTracker.LayoutID = this.viewport.LayoutID;
				rightTopTracker.LayoutID = this.viewport.LayoutID;
				rightBottomTracker.LayoutID = this.viewport.LayoutID;

				TrackerEventHandler clicked = new TrackerEventHandler(this.TrackerClickedEvent);

				leftTracker.Clicked += clicked;
				topTracker.Clicked += clicked;
				rightTracker.Clicked += clicked;
				bottomTracker.Clicked += clicked;
				leftTopTracker.Clicked += clicked;
				leftBottomTracker.Clicked += clicked;
				rightTopTracker.Clicked += clicked;
				rightBottomTracker.Clicked += clicked;

				leftTracker.CursorName = "SizeWE";
				topTracker.CursorName = "SizeNS";
				rightTracker.CursorName = "SizeWE";
				bottomTracker.CursorName = "SizeNS";
				leftTopTracker.CursorName = "SizeNWSE";
				leftBottomTracker.CursorName = "SizeNESW";
				rightTopTracker.CursorName = "SizeNESW";
				rightBottomTracker.CursorName = "SizeNWSE";

				// With a hot button the trackers are created but not added, because OnStart
				// simulates a click on the matching one.
				if (this.hotButtonFlag == ValleLia.Drawing.Viewport.HotButtonFlags.None)
				{
					SetTrackerPosition();

					this.AddTracker(this.leftTracker);
					this.AddTracker(this.topTracker);
					this.AddTracker(this.rightTracker);
					this.AddTracker(this.bottomTracker);
					this.AddTracker(this.leftTopTracker);
					this.AddTracker(this.leftBottomTracker);
					this.AddTracker(this.rightTopTracker);
					this.AddTracker(this.rightBottomTracker);
				}
			}

			return true;
		}

		/// <summary>
		/// コマンド実行時の処理を行います。
		/// </summary>

		public override void OnStart()
		{
			// In and Out variants of a side map to the same tracker; only the side matters here.
			if (this.hotButtonFlag != ValleLia.Drawing.Viewport.HotButtonFlags.None)
			{
				this.DisableChangeCurrentViewport = true;

				switch (this.hotButtonFlag)
				{
					case ValleLia.Drawing.Viewport.HotButtonFlags.MarginLeftIn:
					case ValleLia.Drawing.Viewport.HotButtonFlags.MarginLeftOut:
						this.TrackerClickedEvent(this.leftTracker, null);
						break;

					case ValleLia.Drawing.Viewport.HotButtonFlags.MarginRightIn:
					case ValleLia.Drawing.Viewport.HotButtonFlags.MarginRightOut:
						this.TrackerClickedEvent(this.rightTracker, null);
						break;

					case ValleLia.Drawing.Viewport.HotButtonFlags.MarginTopIn:
					case ValleLia.Drawing.Viewport.HotButtonFlags.MarginTopOut:
						this.TrackerClickedEvent(this.topTracker, null);
						break;

					case ValleLia.Drawing.Viewport.HotButtonFlags.MarginBottomIn:
					case ValleLia.Drawing.Viewport.HotButtonFlags.MarginBottomOut:
						this.TrackerClickedEvent(this.bottomTracker, null);
						break;
				}
			}
			else if (this.reset)
			{
				// Reset path: one value for all four sides, then the handle range is rebuilt and
				// committed.
				viewport.MarginLeft = margin;
				viewport.MarginTop = margin;
				viewport.MarginRight = margin;
				viewport.MarginBottom = margin;

				// トラッカー範囲を再作成する
				viewport.ResetMarginRange();

				// コマンドを中止する
				FlushUpdateEntities();
				CommandEnd();
			}
			else
			{
				// コマンドを中止しないように図形の選択解除する
				SelectItem = null;

				// SelectItem is null at this point, so the message asks the user to click a
				// handle.
				SetOperationMessage();

				// ボタンを非表示にする
				ValleLia.Drawing.Viewport drawingViewport = this.Viewports[this.viewport.ID];
				if (drawingViewport != null)
				{
					drawingViewport.HideButton = true;
				}

				SetRedrawRubber();
			}

			// Entered for both the hot-button and interactive paths, and undone in OnEnd under the
			// same condition.
			if (!this.reset)
			{
				// 図形を編集するとき用にビュー単体のスクロールモードに設定する
				this.StartViewportScrollMode(this.viewport.ID);
			}
		}

		/// <summary>
		/// コマンド終了時の処理を行います。
		/// </summary>

		public override void OnEnd()
		{
			if (this.reset == false)
			{
				// ビューのボタンを表示する
				ValleLia.Drawing.Viewport drawingViewport = this.Viewports[this.viewport.ID];
				if (drawingViewport != null)
				{
					drawingViewport.HideButton = false;
				}

				// 図形が選択されているときだけビューの表示を戻す
				if (this.SelectItem == selectPoint)
				{
					viewport.MarginLeft = marginLeft;
					viewport.MarginTop = marginTop;
					viewport.MarginRight = marginRight;
					viewport.MarginBottom = marginBottom;
				}
			}

			this.DisableChangeCurrentViewport = false;

			if (!this.reset)
			{
				// 図形を編集するとき用のスクロールモードを戻す
				this.EndViewportScrollMode(this.viewport.ID);
			}
		}

		/// <summary>
		/// ポイントにマウスが移動しているときの処理を行います。
		/// </summary>
		/// <param name="tempItem">
		/// マウストラッキング中の選択された図形
		/// </param>

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Applies the hovered point as a live preview.
			SetMargin(tempItem.Point);
		}

		/// <summary>
		/// ポイントからマウスが離れているときの処理を行います。
		/// </summary>

		public override void OnLeavePoint()
		{
			// Undoes the preview by restoring the margins saved at the click.
			viewport.MarginLeft = marginLeft;
			viewport.MarginTop = marginTop;
			viewport.MarginRight = marginRight;
			viewport.MarginBottom = marginBottom;
		}

		/// <summary>
		/// 選択した点を変更したときの処理を行います。
		/// </summary>

		public override void OnSelectChangedPoint()
		{
			// Commits the picked point, then ResetMarginRange rebuilds MarginRange before
			// SetTrackerPosition reads it.
			SelectedPoint item = this.selectPoint[0];
			if (item != null)
			{
				SetMargin(item.Point);

				// トラッカー範囲を再作成する
				viewport.ResetMarginRange();

				this.selectPoint.Clear();

				// Interactive mode returns to idle with all handles shown; a hot button ends the
				// command after one edit.
				if (this.hotButtonFlag == ValleLia.Drawing.Viewport.HotButtonFlags.None)
				{
					SetTrackerPosition();

					leftTracker.Visible = true;
					topTracker.Visible = true;
					rightTracker.Visible = true;
					bottomTracker.Visible = true;
					leftTopTracker.Visible = true;
					leftBottomTracker.Visible = true;
					rightTopTracker.Visible = true;
					rightBottomTracker.Visible = true;
					SelectItem = null;

					SetOperationMessage();

					FlushUpdateEntities();
				}
				else
				{
					// 図形を更新する
					FlushUpdateEntities();

					// コマンドを中止する
					CommandEnd();
				}
			}
		}

		/// <summary>
		/// コンテキストフォームを表示したときの処理を行います。
		/// </summary>
		/// <param name="contextForm">
		/// 表示したコンテキストフォーム
		/// </param>
		
		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		/// <summary>
		/// Enter キーが押されたときの処理を行います。
		/// </summary>
		
		public override void OnEnter()
		{
			// Enter ends the command only when no side is being moved.
			if (this.SelectItem != this.selectPoint)
			{
				// コマンドを中止する
				this.CommandEnd();
			}
		}

		/// <summary>
		/// Enter キーが利用できる状態を調べるときの処理を行います。
		/// </summary>
		/// <param name="status">
		/// Enter キーが利用できる状態か調べるオブジェクト
		/// </param>
		
		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
			// Enter is disabled while picking, which matches OnEnter.
			status.Enabled = (this.SelectItem == this.selectPoint) ? false : true;
		}

		/// <summary>
		/// ESC キーや 戻り矢印ボタンが押されたときの処理を行います。
		/// </summary>
		
		public override void OnBack()
		{
			// While picking, this cancels the drag; when idle with committed edits, it undoes one
			// and stays open; otherwise it ends the command.
			if (SelectItem == this.selectPoint)
			{
				// 図形を更新しない
				CancelUpdateEntities();

				// トラッカーの位置を戻す
				SetTrackerPosition();

				// マージンをキャンセルする
				CancelMargin();
			}
			else if (FlushCount > 0)
			{
				// 戻る
				Undo();

				// 図形を更新しない
				CancelUpdateEntities();

				// トラッカーの位置を戻す
				SetTrackerPosition();

				// マージンをキャンセルする
				CancelMargin();
			}
			else
			{
				// コマンドを中止する
				CommandEnd();
			}
		}

		/// <summary>
		/// ESC キーや 戻り矢印ボタンが利用できる状態を調べるときの処理を行います。
		/// </summary>
		/// <param name="status">
		/// ESC キーや 戻り矢印ボタンが利用できる状態か調べるオブジェクト
		/// </param>
		/// <remarks>
		/// ESC キーや 戻り矢印ボタンにエラーメッセージが設定されていない場合は
		/// 処理が行われます。
		/// </remarks>
		
		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// カレント図面レイアウトが切り替わったときの処理を行います。
		/// </summary>
		
		public override void OnCurrentLayoutChanged()
		{
			// ビューが存在しないのでコマンドを終了する
			this.CommandEnd();
		}

		//////////////////////////////////////////////////////////////////////
		// メソッド

		private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			// Also called from OnStart with null arguments. It saves the margins, hides every
			// handle and starts picking.
			this.clickTracker = tracker;
			marginLeft = viewport.MarginLeft;
			marginTop = viewport.MarginTop;
			marginRight = viewport.MarginRight;
			marginBottom = viewport.MarginBottom;

			leftTracker.Visible = false;
			topTracker.Visible = false;
			rightTracker.Visible = false;
			bottomTracker.Visible = false;
			leftTopTracker.Visible = false;
			leftBottomTracker.Visible = false;
			rightTopTracker.Visible = false;
			rightBottomTracker.Visible = false;

			SelectItem = this.selectPoint;

			SetOperationMessage();

			SetRedrawRubber();
		}

		/// <summary>
		/// Places handles on the MarginRange edges and corners. For example, with X 10, Y 20, width
		/// 100 and height 50, left sits at (10,45) and top at (60,70); the larger Y counts as the
		/// top.
		/// </summary>
		private void SetTrackerPosition()
		{
			// 四隅の交点を計算する
			float x1 = viewport.MarginRange.X;
			float y1 = viewport.MarginRange.Y;
			float x2 = viewport.MarginRange.X + viewport.MarginRange.Width;
			float y2 = viewport.MarginRange.Y + viewport.MarginRange.Height;

			float x = (x1 + x2) * 0.5f;
			float y = (y1 + y2) * 0.5f;

			leftTracker.Point = (Point)new System.Drawing.PointF(x1, y);
			topTracker.Point = (Point)new System.Drawing.PointF(x, y2);
			rightTracker.Point = (Point)new System.Drawing.PointF(x2, y);
			bottomTracker.Point = (Point)new System.Drawing.PointF(x, y1);
			leftTopTracker.Point = (Point)new System.Drawing.PointF(x1, y2);
			leftBottomTracker.Point = (Point)new System.Drawing.PointF(x1, y1);
			rightTopTracker.Point = (Point)new System.Drawing.PointF(x2, y2);
			rightBottomTracker.Point = (Point)new System.Drawing.PointF(x2, y1);
		}

		/// <summary>
		/// Each margin is the distance from the matching edge of viewport.Range, clamped at zero.
		/// For example, with range.Left 0, a point with X 15 gives MarginLeft 15, and X -3 gives 0.
		/// A corner tracker takes one horizontal and one vertical branch.
		/// </summary>
		private void SetMargin(Point point)
		{
			System.Drawing.RectangleF range = viewport.Range;
			float x;
			float y;

			ValleLia.Drawing.Tracker tracker = this.clickTracker;
			if ((tracker == this.leftTracker) || (tracker == this.leftTopTracker) || (tracker == this.leftBottomTracker))
			{
				x = (float)point.X - range.Left;
				viewport.MarginLeft = x > 0 ? x : 0;
			}
			else if ((tracker == this.rightTracker) || (tracker == this.rightTopTracker) || (tracker == this.rightBottomTracker))
			{
				x = range.Right - (float)point.X;
				viewport.MarginRight = x > 0 ? x : 0;
			}

			tracker = this.clickTracker;
			if ((tracker == this.topTracker) || (tracker == this.leftTopTracker) || (tracker == this.rightTopTracker))
			{
				// The top margin is measured down from range.Bottom, the larger Y, as in
				// SetTrackerPosition.
				y = range.Bottom - (float)point.Y;
				viewport.MarginTop = y > 0 ? y : 0;
			}
			else if ((tracker == this.bottomTracker) || (tracker == this.leftBottomTracker) || (tracker == this.rightBottomTracker))
			{
				y = (float)point.Y - range.Top;
				viewport.MarginBottom = y > 0 ? y : 0;
			}

			SetRedrawLayout();
		}

		private void CancelMargin()
		{
			// Restores and reshows the handles only while picking; when idle, only the message is
			// refreshed.
			if (SelectItem != null)
			{
				viewport.MarginLeft = marginLeft;
				viewport.MarginTop = marginTop;
				viewport.MarginRight = marginRight;
				viewport.MarginBottom = marginBottom;

				this.selectPoint.Clear();

				SetTrackerPosition();

				leftTracker.Visible = true;
				topTracker.Visible = true;
				rightTracker.Visible = true;
				bottomTracker.Visible = true;
				leftTopTracker.Visible = true;
				leftBottomTracker.Visible = true;
				rightTopTracker.Visible = true;
				rightBottomTracker.Visible = true;
				SelectItem = null;
			}

			SetOperationMessage();
		}

		private void SetOperationMessage()
		{
			// The message depends on SelectItem, so callers set SelectItem first.
			if (this.SelectItem == null)
			{
				OperationMessage = "余白を変更する辺にあるハンドルをクリックしてください";
			}
			else
			{
				OperationMessage = "余白の変更位置を指定してください";
			}
		}
	}
}
