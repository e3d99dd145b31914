/*
 * The commands here change how a viewport shows its content or where it sits in the drawing order.
 * ViewportScroll shifts the viewport's Offset by dragging with the left mouse button.
 * ViewportScroll2 shifts it by the vector between two picked points. ViewportScrollSave either
 * saves the current scroll position or resets the offset, and ViewportSort moves a viewport to the
 * front or the back. Each command reads the viewport ID from args[1] in OnInitialize and commits
 * its change with FlushUpdateEntities. The two scroll commands share ViewportScrollPanel, whose
 * ScrollMarginFix setting decides whether MarginFixRange is written back after the offset changes.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Math = System.Math;
using strings = System.String;
using ValleLia.Math;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Primitives;
using PointF = System.Drawing.PointF;
using Viewport = ValleLia.Entities.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ビューポートの移動のコマンド
	/// </summary>
	public class ViewportScroll : Command
	{
		/// <summary>
		/// パネル
		/// </summary>
		private ViewportScrollPanel panel;
		/// <summary>
		/// 対象の図面枠
		/// </summary>
		private Viewport viewport;
		/// <summary>
		/// マウスの最終位置
		/// </summary>
		private PointF lastPoint;
		/// <summary>
		/// カーソル
		/// </summary>
		private Cursor cursor;
		/// <summary>
		/// マウスドラッグ中か
		/// </summary>
		private bool drag;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ViewportScroll()
		{
		}

		/// <summary>
		/// コマンドの初期化
		/// </summary>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択中の図形</param>
		/// <returns>成否</returns>
		public override bool OnInitialize(strings[] cmd, strings[] args, SelectEntity selectEntity)
		{
			// Any current selection is dropped before the ID is parsed, so it is cleared even when
			// initialization then fails.
			selectEntity.Clear();
			if (args.Length >= 2)
			{
				// args[1] must hold the viewport ID; a missing argument or an ID of 0 makes
				// initialization return false.
				uint id = StringConvert.ToUInt32(args[1]);
				if (id != 0)
				{
					// The as cast yields null for an entity that is not a Viewport, and
					// initialization then fails.
					Viewport viewport = FindEntity(id) as Viewport;
					this.viewport = viewport;
					if (viewport == null)
					{
						return false;
					}
					ViewportScrollPanel panel = new ViewportScrollPanel();
					this.panel = panel;
					// The panel is kept in a field because OnMouseDrag reads its ScrollMarginFix
					// and OnShownContextForm copies its settings.
					AddPanel(panel, 20);
					return true;
				}
			}
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override void OnStart()
		{
			// Scroll mode is entered with the viewport ID here and left with the same ID in OnEnd.
			StartViewportScrollMode(viewport.ID);
			OperationMessage = "マウス左ボタンのドラッグでスクロールさせてください";
			// No point selector is used; input comes only from the raw mouse callbacks below.
			SelectItem = null;
			// The cursor is only stored here; OnSetCursor is what applies it to the drawing panel.
			cursor = Application.Cursors["Default"];
			SetRedrawRubber();
		}

		/// <summary>
		/// オフセットの移動のコマンドを終了
		/// </summary>
		public override void OnEnd()
		{
			EndViewportScrollMode(viewport.ID);
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ポップアップコンテキストメニュー
		/// </summary>
		/// <param name="contextForm">コンテキストフォーム</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form gets its own panel instance, initialized from the command's panel
			// rather than sharing it.
			ViewportScrollPanel panel = new ViewportScrollPanel();
			panel.InitContextPanel(this.panel);
			contextForm.Panel = panel;
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// マウスが押された
		/// </summary>
		/// <param name="drawingPanel">描画パネル</param>
		/// <param name="point">描画パネル内座標</param>
		public override void OnMouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			drag = true;
			PointF pt = drawingPanel.PointToPaper(point);
			lastPoint = pt;
			RectangleF range = viewport.Range;
			// A press outside the viewport's Range ends the command, although drag is already true
			// and the cursor is still changed below.
			if (!range.Contains(lastPoint.X, lastPoint.Y))
			{
				CommandEnd();
			}
			cursor = Application.Cursors["NoMove2D"];
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// マウスがドラッグされた
		/// </summary>
		/// <param name="drawingPanel">描画パネル</param>
		/// <param name="point">描画パネル内座標</param>
		public override void OnMouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			// Drags on a drawing panel that shows another layout are ignored and leave the offset
			// unchanged.
			uint id = this.viewport.LayoutID;
			if (drawingPanel.LayoutID != id)
			{
				// ガーベジコレクタの動作を抑止
				GC.KeepAlive(this);
				return;
			}
			// MarginFixRange is read before the offset changes so it can be written back
			// afterwards when margins are not fixed.
			RectangleF rangeF = viewport.MarginFixRange;
			PointF pt = drawingPanel.PointToPaper(point);
			double y = pt.Y;
			// The move is measured in paper coordinates from the previous event. For example,
			// lastPoint (10,5) and pt (13,4) give dx=3 and dy=-1, so Offset shifts by (3,-1,0).
			double dy = y - lastPoint.Y;
			double x = pt.X;
			double dx = x - lastPoint.X;
			ValleLia.Math.Point pt1 = new ValleLia.Math.Point(dx, dy, 0);
			ValleLia.Math.Point pt2 = viewport.Offset + pt1;
			viewport.Offset = pt2;
			if (!panel.ScrollMarginFix)
			{
				viewport.MarginFixRange = rangeF;
			}
			// Updating lastPoint makes each drag event add only its own increment; without it the
			// distance from the press point would be added again on every event.
			lastPoint = pt;
			// During the drag only the layout is redrawn; entity changes are flushed once, in
			// OnMouseUp.
			SetRedrawLayout();
		}

		/// <summary>
		/// マウスが離された
		/// </summary>
		/// <param name="drawingPanel">描画パネル</param>
		/// <param name="point">描画パネル内座標</param>
		public override void OnMouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			drag = false;
			cursor = Application.Cursors["Default"];
			// The whole drag is flushed as one update on release, which OnBack can then undo while
			// FlushCount is positive.
			FlushUpdateEntities();
			if (viewport.AutoHiddenLine)
			{
				// Hidden lines are recomputed once per drag, after release, and only for viewports
				// with AutoHiddenLine set.
				UpdateAutoHiddenLinesByScrolling(viewport.ID);
			}
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// マウスが動いた
		/// </summary>
		/// <param name="drawingPanel">描画パネル</param>
		/// <param name="point">描画パネル内座標</param>
		public override void OnMouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			PointF pt = drawingPanel.PointToPaper(point);
			// Plain moves also overwrite lastPoint, so a later drag measures its first step from
			// the latest known pointer position.
			lastPoint = pt;
			RectangleF range = viewport.Range;
			if (range.Contains(lastPoint.X, lastPoint.Y))
			{
				// The cursor shows whether a press here would scroll (inside Range) or end the
				// command (outside).
				cursor = Application.Cursors["Default"];
			}
			else
			{
				cursor = Application.Cursors["No"];
			}
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// マウスが描画エリアから外れた
		/// </summary>
		/// <param name="drawingPanel">描画パネル</param>
		public override void OnMouseLeave(DrawingPanel drawingPanel)
		{
			cursor = Application.Cursors["Default"];
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// カーソルの形状を指定してもらう
		/// </summary>
		/// <param name="drawingPanel">描画パネル</param>
		/// <param name="point">描画パネル内座標</param>
		public override void OnSetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			// The cursor field, set by the mouse handlers, is the only source of the shape shown.
			drawingPanel.Cursor = cursor;
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 入力するか
		/// </summary>
		public override void OnEnter()
		{
			// Enter ends the command only while no drag is in progress, matching OnEnterStatus.
			if (!drag)
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// [Enter]キーのステータスの変更
		/// </summary>
		/// <param name="status">ステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = !drag;
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 戻る
		/// </summary>
		public override void OnBack()
		{
			// Back calls Undo while FlushCount is above zero and ends the command only once it is
			// zero.
			if (FlushCount > 0)
			{
				Undo();
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// [BackSpace/Esc]キーのステータスの変更
		/// </summary>
		/// <param name="status">ステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			// Back is always available, since it either undoes or ends.
			status.Enabled = true;
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// ビューポートの移動(ポイント指定有り)のコマンド
	/// </summary>
	public class ViewportScroll2 : Command
	{
		/// <summary>
		/// パネル
		/// </summary>
		private ViewportScrollPanel panel;
		/// <summary>
		/// 対象の図面枠
		/// </summary>
		private Viewport viewport;
		/// <summary>
		/// 座標の選択
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// /コンストラクタ
		/// </summary>
		public ViewportScroll2()
		{
		}

		/// <summary>
		/// コマンドの初期化
		/// </summary>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択中の図形</param>
		/// <returns>成否</returns>
		public override bool OnInitialize(strings[] cmd, strings[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			if (args.Length >= 2)
			{
				uint id = StringConvert.ToUInt32(args[1]);
				if (id != 0)
				{
					Viewport viewport = FindEntity(id) as Viewport;
					this.viewport = viewport;
					if (viewport == null)
					{
						return false;
					}
					SelectPoint selectPoint = new SelectPoint();
					this.selectPoint = selectPoint;
					// Only plain point picks are accepted, and model geometry is searched for snap
					// points.
					selectPoint.SelectMode = SelectPoint.SelectModeFlags.OnlyPoint;
					selectPoint.SearchModel = true;
					ViewportScrollPanel panel = new ViewportScrollPanel();
					this.panel = panel;
					AddPanel(panel, 20);
					return true;
				}
			}
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override void OnStart()
		{
			OperationMessage = "スクロールする２点を指定します。";
			// Setting the selector makes the two scroll points come in through
			// OnSelectChangedPoint.
			SelectItem = selectPoint;
			SetRedrawRubber();
		}

		/// <summary>
		/// オフセットの移動のコマンドを終了
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// ポップアップコンテキストメニュー
		/// </summary>
		/// <param name="contextForm">コンテキストフォーム</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ViewportScrollPanel panel = new ViewportScrollPanel();
			panel.InitContextPanel(this.panel);
			contextForm.Panel = panel;
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ポイントをはずした
		/// </summary>
		public override void OnLeavePoint()
		{
		}

		/// <summary>
		/// ポイントの移動
		/// </summary>
		/// <param name="tempItem">一時的に追加される図形</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
		}

		/// <summary>
		/// ポイントが選択された
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			// With two points the offset moves by second minus first. For example, points (0,0,0)
			// and (5,2,0) with offset (1,1,0) give a new offset (6,3,0). The change is flushed and
			// the command ends.
			if (selectPoint.Count >= 2)
			{
				// As in the drag command, the margin range is captured before the offset change so
				// it can be restored when margins are not fixed.
				RectangleF rangeF = viewport.MarginFixRange;
				ref readonly ValleLia.Math.Point pt0 = ref selectPoint[0].Point;
				ValleLia.Math.Point dpt = selectPoint[1].Point - pt0;
				ValleLia.Math.Point pt = viewport.Offset + dpt;
				viewport.Offset = pt;
				if (!panel.ScrollMarginFix)
				{
					viewport.MarginFixRange = rangeF;
				}
				FlushUpdateEntities();
				if (viewport.AutoHiddenLine)
				{
					UpdateAutoHiddenLinesByScrolling(viewport.ID);
				}
				CommandEnd();
			}
			else if (selectPoint.Count == 1)
			{
				ref readonly ValleLia.Math.Point pt = ref selectPoint[0].Point;
				// After the first pick the base point is set to it, so the second pick is taken
				// relative to it.
				selectPoint.SetBasePoint(pt);
			}
			else
			{
				// With no points left, the base point is cleared.
				selectPoint.SetBasePoint();
			}
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 入力するか
		/// </summary>
		public override void OnEnter()
		{
			// Enter ends the command only before any point is picked; OnEnterStatus enables it
			// under the same condition.
			if (selectPoint.Count == 0)
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// [Enter]キーのステータスの変更
		/// </summary>
		/// <param name="status">ステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = (selectPoint.Count == 0);
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 戻る
		/// </summary>
		public override void OnBack()
		{
			// Back calls Undo while FlushCount is above zero and ends the command only once it is
			// zero.
			if (FlushCount > 0)
			{
				Undo();
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// [BackSpace/Esc]キーのステータスの変更
		/// </summary>
		/// <param name="status">ステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			// ガーベジコレクタの動作を抑止
			GC.KeepAlive(this);
		}
	}
	/// <summary>
	/// ビューポートの移動の保存・リセットのコマンド
	/// </summary>
	public class ViewportScrollSave : Command
	{
		/// <summary>
		/// 対象の図面枠
		/// </summary>
		private Viewport viewportEntity;
		/// <summary>
		/// 保存かリセットか
		/// </summary>
		private bool isSave;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ViewportScrollSave()
		{
			// Saving is the default; only an explicit Reset in cmd[3] switches to resetting.
			isSave = true;
		}

		/// <summary>
		/// コマンドの初期化
		/// </summary>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択中の図形</param>
		/// <returns>成否</returns>
		public override bool OnInitialize(strings[] cmd, strings[] args, SelectEntity selectEntity)
		{
			// A missing argument or an ID of 0 falls back to the current viewport, and
			// initialization fails if there is none.
			uint id = 0;
			if (args.Length >= 2)
			{
				id = StringConvert.ToUInt32(args[1]);
			}
			if (id == 0)
			{
				if (CurrentViewport == null)
				{
					return false;
				}
				id = CurrentViewport.ID;
			}
			Viewport viewportEntity = FindEntity(id) as Viewport;
			this.viewportEntity = viewportEntity;
			if (viewportEntity == null)
			{
				return false;
			}
			// Only the exact text "Reset" in cmd[3] selects resetting; any other value or a
			// shorter cmd saves.
			if(cmd.Length >= 4 && cmd[3] == "Reset")
			{
				isSave = false;
			}
			return true;
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override void OnStart()
		{
			if (isSave)
			{
				SaveScroll();
			}
			else
			{
				ResetScroll();
			}
			// The change is flushed and the command ends within OnStart, so this command takes no
			// user input.
			FlushUpdateEntities();
			CommandEnd();
		}

		/// <summary>
		/// オフセットの移動のコマンドを終了
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// スクロール位置を保存する
		/// </summary>
		private void SaveScroll()
		{
			Viewport viewport = viewportEntity;
			if (viewport != null)
			{
				viewport.SaveOffsetByCurrentScrollPosition();
				// ガーベジコレクタの動作を抑止
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// スクロール位置をリセットする
		/// </summary>
		private void ResetScroll()
		{
			Viewport viewport = viewportEntity;
			if (viewport != null)
			{
				viewport.ResetOffset();
				// ガーベジコレクタの動作を抑止
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// ビューポートの描画順のコマンド
	/// </summary>
	public class ViewportSort : Command
	{
		/// <summary>
		/// ビューポートのID
		/// </summary>
		private uint id;
		/// <summary>
		/// 最前面(最背面)か
		/// </summary>
		private bool front;

		/// <summary>
		/// /コンストラクタ
		/// </summary>
		public ViewportSort()
		{
		}

		/// <summary>
		/// コマンドの初期化
		/// </summary>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択中の図形</param>
		/// <returns>成否</returns>
		public override bool OnInitialize(strings[] cmd, strings[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			front = false;
			id = 0;
			if (args.Length >= 2)
			{
				id = StringConvert.ToUInt32(args[1]);
			}
			// Only a zero ID fails here; whether the ID names a Viewport is checked later, in
			// OnStart.
			if(id == 0)
			{
				return false;
			}
			// cmd[3] equal to "ToFront" brings the viewport to the front; anything else sends it
			// to the back.
			if (cmd.Length >= 4 && cmd[3] == "ToFront")
			{
				front = true;
			}
			return true;
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override void OnStart()
		{
			Viewport viewport = FindEntity(id) as Viewport;
			// If the ID does not name a Viewport, nothing is reordered, but the flush and
			// CommandEnd still run.
			if (viewport != null)
			{
				if (front)
				{
					viewport.ToFront();
				}
				else
				{
					viewport.ToBack();
				}
			}
			FlushUpdateEntities();
			CommandEnd();
		}

		/// <summary>
		/// コマンドのステータス
		/// </summary>
		/// <param name="database">データベース</param>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">引数</param>
		/// <param name="status">コマンドのステータス</param>
		public static void OnCommandStatus(Database database, strings[] cmd, strings[] args, CommandStatus status)
		{
			bool order;
			// The command always reports as existing, and stays disabled unless a valid viewport
			// ID is given.
			status.Exists = true;
			status.Enabled = false;
			if (args.Length >= 2)
			{
				uint id = StringConvert.ToUInt32(args[1]);
				if (id != 0)
				{
					order = false;
					if (cmd.Length >= 4)
					{
						if (cmd[3] == "ToFront")
						{
							order = true;
						}
					}
					Viewport viewport = database.FindEntity(id) as Viewport;
					if (viewport != null)
					{
						if (order)
						{
							// The command is enabled only when the viewport is not already at the
							// requested end of the order, so ToFront on the front viewport is
							// greyed out.
							status.Enabled = (!viewport.IsFront());
						}
						else
						{
							status.Enabled = (!viewport.IsBack());
						}
					}
				}
			}
		}
	}
}
