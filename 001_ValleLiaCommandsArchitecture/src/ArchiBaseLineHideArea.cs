// [通り芯 - 形状部分ナシ] - 通り芯図形の表示/非表示エリア設定コマンド

using System;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// [通り芯 - 非表示エリア設定 - 非表示エリア] コマンドクラス
	/// </summary>
	public class ArchiBaseLineHideArea : Command
	{
		// *SetHideAreaToEntities*******************************
		//	[概要]
		//		選択した図形の配列に対して、指定された矩形内を
		//		非表示にするように設定します。
		//
		//	[引数]
		//		rectangle	非表示にする矩形情報
		//		viewport	設定を行うビューポート情報
		// *****************************************************
		private void SetHideAreaToEntities(
			Math.Rectangle	rectangle,
			Viewport		viewport)
		{
			// 通り芯図形配列と通り芯円弧図形配列を選択図形配列から取得
			DbEntities	dbLines	  = new DbEntities();
			DbEntities	dbArcs	  = new DbEntities();

			// Sorts the selection by type into lines and arcs. Entities of any other type are
			// skipped, so a mixed selection does no harm.
			for (int i = 0; i < selectEntity.Count; i ++)
			{
				if (selectEntity[i].Entity is ArchiBaseLine)
					dbLines.Add(selectEntity[i].Entity);

				if (selectEntity[i].Entity is ArchiBaseLineArc)
					dbArcs.Add(selectEntity[i].Entity);
			}

			// 幅と高さが0でない場合のみ指定矩形を作成する
			Double	width	= rectangle.Width;

			// A rectangle of near-zero width or height, such as two clicks on the same spot, skips
			// area clipping and falls through to the code below, which hides the whole shape in
			// this viewport.
			if (Calc.IsNearZero(width) == false)
			{
				Double	height	= rectangle.Height;

				if (Calc.IsNearZero(height) == false)
				{
					// Rebuilds the rectangle in the viewport's paper coordinates: the center goes
					// through PointToPaper, the direction and normal through VectorToPaper, and
					// the sizes are multiplied by TransformScale. For example, with a
					// TransformScale of 0.01 a 5000 by 3000 box becomes 50 by 30.
					Math.Rectangle	rect	    = new Math.Rectangle();
					Point			center		= viewport.PointToPaper(rectangle.Center);
					rect.Center			    = center;
					Point			vector		= viewport.VectorToPaper(rectangle.Vector);
					rect.Vector			    = vector;
					Point			normal		= viewport.VectorToPaper(rectangle.Normal);
					rect.Normal			    = normal;
					rect.Width				= viewport.TransformScale * width;
					rect.Height				= viewport.TransformScale * height;

					// --------------------------------------
					// 通り芯図形の非表示エリアを設定
					// --------------------------------------
					foreach (ArchiBaseLine baseLine in dbLines.Values)
					{
						// 描く対象であるかを調べる
						if (baseLine.IsDraw(viewport) == true)
							SetHideAreaToEntities_SetLine(rect, viewport, baseLine);
					}
				
					// --------------------------------------
					// 通り芯円弧図形の非表示エリアを設定
					// --------------------------------------
					foreach (ArchiBaseLineArc baseLineArc in dbArcs.Values)
					{
						// 描く対象であるかを調べる
						if (baseLineArc.IsDraw(viewport) == true)
							SetHideAreaToEntities_SetArc(rect, viewport, baseLineArc);
					}

					// Returning here keeps the whole-shape hiding below from also running, so a
					// valid area and full hiding never both apply.
					return;
				}
			}

			// --------------------------------------
			// 通り芯図形を非表示
			// --------------------------------------
			foreach (ArchiBaseLine baseLine in dbLines.Values)
			{
				// 描く対象であるかを調べる
				if (!baseLine.IsDraw(viewport))
					continue;

				// 非表示を設定
				uint viewportID = viewport.ViewportID;

				// Hiding is per viewport: only this viewport ID's flag is turned off, and entities
				// not drawn in this viewport are left as they are.
				baseLine.set_ShowShape(viewportID, false);
			}
			

			// --------------------------------------
			// 通り芯円弧図形を非表示
			// --------------------------------------
			foreach (ArchiBaseLineArc baseLineArc in dbArcs.Values)
			{
				// 描く対象であるかを調べる
				if (!baseLineArc.IsDraw(viewport))
					continue;

				// 非表示を設定
				uint viewportID = viewport.ViewportID;

				// Arcs follow the same per-viewport rule as the lines above.
				baseLineArc.set_ShowShape(viewportID, false);
			}
		}

		// *SetHideAreaToEntities_SetLine***********************
		//	[概要]
		//		選択した図形に対して、指定された矩形内を
		//		非表示にするように設定します。
		//
		//	[引数]
		//		rectangle	非表示にする矩形情報
		//		viewport	設定を行うビューポート情報
		//		entity		通り芯図形
		// *****************************************************
		private void SetHideAreaToEntities_SetLine(
			Math.Rectangle			rectangle,
			Viewport				viewport,
			ArchiBaseLine	entity)
		{
			// Output flag filled by GetDrawShapeOfViewportLine; its only use is the early return
			// below.
			bool				dmyIsX = false;

			// 描く直線を取得
			Line	drawLine	= entity.GetDrawShapeOfViewportLine(viewport, rectangle, false, false, ref dmyIsX);

			// When the flag comes back true, no hide range is stored and the line keeps its
			// current settings.
			if (dmyIsX)
				return;					// 通り芯図形の水平/垂直の同時に交差することはあり得ない

			// 非表示エリアの開始･終了位置を求める
			// (直線の座標系)
			Point	drawVector	= drawLine.Vector;
			// Both ends of the clipped drawn line are taken relative to the entity's base point.
			// The end offset is paired with the line direction, and the start offset (below) with
			// the reversed direction.
			Point	dvec		= drawLine.E - entity.BasePoint;

			Point	vector		= -drawLine.Vector;
			Point	svec		= drawLine.S - entity.BasePoint;

			// axisStart and axisEnd both come from Point.Valvavan, each applied to an offset and
			// the direction pointing away from the opposite end.
			Double	axisStart	= Point.Valvavan(svec, vector);
			Double	axisEnd		= Point.Valvavan(dvec, drawVector);

			// The range is stored against this viewport ID only, so other viewports keep their own
			// ranges.
			entity.SetHideArea(viewport.ViewportID, axisStart, axisEnd);
		}

		// *SetHideAreaToEntities_SetArc************************
		//	[概要]
		//		選択した図形に対して、指定された矩形内を
		//		非表示にするように設定します。
		//
		//	[引数]
		//		rectangle	非表示にする矩形情報
		//		viewport	設定を行うビューポート情報
		//		entity		通り芯円弧図形
		// *****************************************************
		private void SetHideAreaToEntities_SetArc(
			Math.Rectangle			rectangle,
			Viewport				viewport,
			ArchiBaseLineArc	entity)
		{
			// 形状設定
			entity.SetHideArea(viewport, rectangle);
		}

		// *ResetHideArea****************************************
		//	[概要]
		//		非表示エリアを解除する。
		// *****************************************************
		private void ResetHideArea()
		{
			// Reset mode clears areas only for the viewport ID captured in OnInitialize, which
			// stays 0 when there was no current viewport.
			for (int i = 0; i < selectEntity.Count; i ++)
			{
				// -------------------------
				// 通り芯図形
				// -------------------------
				var	baseLine	= selectEntity[i].Entity as ArchiBaseLine;

				// Each `as` cast yields null for other types, so an entity is cleared only by the
				// branch whose type matches.
				if (baseLine != null)
					baseLine.ClearHideArea(this.resetViewportID);

				// -------------------------
				// 通り芯円弧図形
				// -------------------------
				var	baseLineArc	= selectEntity[i].Entity as ArchiBaseLineArc;

				if (baseLineArc != null)
					baseLineArc.ClearHideArea(this.resetViewportID);
			}
		}
		//================================================================================
		// パラメータ
		//================================================================================
		// 非表示エリア設定解除モードか
		private bool				isCommandReset;		

		// 選択クラス
		private SelectEntity		selectEntity;
		/// <summary>
		/// Collects the corner clicks; OnSelectChangedPoint applies the area once it holds two.
		/// </summary>
		private SelectPoint			selectPoint;

		// ラバーバンド
		private RubberOfPrimitive	rubberItemOfRectangle;

		/// <summary>
		/// The primitive drawn as the preview. Its Shape is also the rectangle passed to
		/// SetHideAreaToEntities, so SetRubberRectangle must fill it before that call.
		/// </summary>
		private Primitives.Rectangle		rubberRectangle;

		// 解除対象のビューポート
		private uint				resetViewportID;

		//================================================================================
		// コンストラクタ
		//================================================================================
		public ArchiBaseLineHideArea()
		{

		}

		//================================================================================
		// 選択した図形がコマンド対象かを調べる
		//================================================================================
		public static bool IsEnabledSelectingEntity(DbEntity entity)
		{
			// Lines and arcs are the only types this command acts on; OnCommandStatus relies on
			// this test.
			if (entity is ArchiBaseLine) return (true);  // 通り芯図形
			if (entity is ArchiBaseLineArc) return (true);  // 通り芯円弧

			return (false);
		}

		//================================================================================
		// コマンド状態取得イベントハンドラ
		//================================================================================
		public static void OnCommandStatus(
			SelectEntity		selectEntity,
			CommandStatus		status)
		{
			// Starts disabled. With a non-empty selection, one supported entity is enough to
			// enable the command; an empty selection enables it outright.
			status.Enabled = false;

			// 選択時点での状態取得
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i ++)
				{
					if (!IsEnabledSelectingEntity(selectEntity[i].Entity)) continue;

					// 処理可能な図形が選択された場合
					status.Enabled = true;
					// Stops at the first match; the rest of the selection is not checked.
					break;
				}
			}
			else 
			{
				status.Enabled = true;
			}
		}

		//================================================================================
		// 初期設定
		//================================================================================
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// 非表示エリア解除モード
			this.resetViewportID = 0;
			
			// Reset mode is chosen by a fourth command token equal to "Reset" at index 3. The
			// Length check keeps shorter command arrays from causing an out-of-range index.
			if (cmd.Length >= 4 && cmd[3] == "Reset")
			{
				// 解除対象のビューポートを取得
				this.isCommandReset = true;
				// Without a current viewport, resetViewportID keeps the 0 set above.
				if (this.CurrentViewport != null)
				{
					this.resetViewportID = this.CurrentViewport.ID;
				}
			}

			// The selection object passed in is kept and later cleared at the end of
			// OnSelectChangedPoint.
			this.selectEntity	 = selectEntity;
			this.selectPoint	 = new SelectPoint();

			// ラバーバンド生成
			this.rubberItemOfRectangle = new RubberOfPrimitive();

			// 矩形
			var c = Application.SystemColors.Rubber;
			this.rubberItemOfRectangle.SetFixColor(c);
			this.rubberItemOfRectangle.LayoutID = 0;

			// Pen settings are set once here; after this, only Shape changes, in
			// SetRubberRectangle.
			this.rubberRectangle = new Primitives.Rectangle();
			this.rubberRectangle.PenColor = 7;
			this.rubberRectangle.PenWidth = 1;
			this.rubberRectangle.PenPattern = 1;
			this.rubberItemOfRectangle.Add(rubberRectangle);

			// ラバーバンド登録
			AddRubberItem(rubberItemOfRectangle);
			// Returns true in every case, so initialization never cancels the command.
			return (true);
		}

		//================================================================================
		// 初期表示
		//================================================================================
		public override void OnStart()
		{
			// In reset mode the command finishes all its work during OnStart and ends without
			// asking for points. Otherwise point selection becomes active and the command waits
			// for two clicks.
			if (this.isCommandReset)
			{
				// --------------------
				// 非表示エリアの解除
				// --------------------
				ResetHideArea();

				// 更新
				this.FlushUpdateEntities();
				// The entity updates are flushed before Invalidate, so the repaint reflects the
				// cleared areas.
				this.Invalidate();

				// 終了
				this.CommandEnd();
			}
			else
			{
				// --------------------
				// ポイント指示
				// --------------------
				this.SelectItem = this.selectPoint;
			}

			// 操作メッセージを設定
			SetOperationMessage();
		}

		//================================================================================
		// 終了
		//================================================================================
		public override void OnEnd()
		{

		}

		//================================================================================
		// リターンキー
		//================================================================================
		public override void OnEnter()
		{
			// 連続処理をしないので終了する
			this.CommandEnd();
		}

		//================================================================================
		// コマンド状態取得イベントハンドラ
		//================================================================================
		public override void OnEnterStatus(CommandStatus status)
		{
			// リターンキーでコマンド終了
			status.Enabled = true;
		}

		//================================================================================
		// カレントポイントに移動イベントハンドラ
		//================================================================================
		//	[第1引数] tempItem カレントポイント
		//================================================================================
		public override void OnMovePoint(
			SelectedPoint	tempItem)
		{
			// 1点目
			if (this.selectPoint.Count < 1)
			{
				// Before the first point is fixed there is nothing to preview, so the band is
				// hidden. After that it stretches from the fixed first point to the cursor.
				SetRubberRectangle(null, null);
				return;
			}

			// カレントポイントまで作図
			SetRubberRectangle(this.selectPoint[0], tempItem);
		}

		//================================================================================
		// カレントポイントを外れたイベントハンドラ
		//================================================================================
		public override void OnLeavePoint()
		{
			// Hides the preview while the cursor is not on a valid point.
			SetRubberRectangle(null, null);
		}

		//================================================================================
		// ポイント確定イベントハンドラ
		//================================================================================
		public override void OnSelectChangedPoint()
		{
			// ラバーバンド描画欠けを防ぐ
			this.CancelUpdateEntities();

			// ポイント数確認(2個あればコマンド実行)
			if (this.selectPoint.Count == 2)
			{
				// --------------------------
				// 図形に非表示エリアを設定
				// --------------------------
				if (SetRubberRectangle(this.selectPoint[0], this.selectPoint[1]) == true)
				{
					// Uses the second click's viewport, the same viewport SetRubberRectangle
					// assigned to the band.
					Viewport	viewport	= this.selectPoint[1].Viewport;

					// Runs only when both points exist and have viewports. Otherwise no entity
					// changes, but the cleanup below still runs.
					SetHideAreaToEntities(this.rubberRectangle.Shape, viewport);
				}

				// 更新
				FlushUpdateEntities();

				// 初期化
				this.selectEntity.Clear();
				// Clearing both selections and hiding the band before CommandEnd leaves no stale
				// preview or selection behind.
				this.selectPoint.Clear();

				SetRubberRectangle(null, null);

				Invalidate();

				// 終了
				CommandEnd();
			}
		}

		//================================================================================
		// 操作メッセージ設定
		//================================================================================
		private void SetOperationMessage()
		{
			this.OperationMessage = "Specify area to make non-indication by two points";
		}

		//================================================================================
		// 矩形ラバーバンドを作図
		//================================================================================
		//	[戻り値] true:作図実行 false:中断
		//================================================================================
		//	[第1引数] p1		始点
		//	[第2引数] p2		終点
		//================================================================================
		private bool SetRubberRectangle(
			SelectedPoint	p1,
			SelectedPoint	p2)
		{
			// A missing point, or a point with no viewport, hides the preview and returns false,
			// which makes OnSelectChangedPoint skip applying the area.
			if ((p1 == null) || (p2 == null))
			{
				rubberItemOfRectangle.Visible = false;
				return (false);
			}

			if ((p1.Viewport == null) || (p2.Viewport == null))
			{
				rubberItemOfRectangle.Visible = false;
				return (false);
			}

			// 可視に設定
			rubberItemOfRectangle.Visible = true;

			// The band is drawn in the second point's viewport.
			rubberItemOfRectangle.ViewportName = p2.Viewport.Name;

			rubberRectangle.Shape.Normal = p2.Normal;
			rubberRectangle.Shape.Vector = p2.Vector;

			Matrix	m;
			// m is built from p2's normal and direction. Both clicks are transformed by it, and
			// the absolute X and Y differences give the sides. For example, transformed points
			// (0,0) and (-300,200) give Width 300 and Height 200 whatever the click order.
			m = Matrix.ToPlane(rubberRectangle.Shape.Normal, rubberRectangle.Shape.Vector);

			Point	s		 = p1.Point * m;
			Point	e		 = p2.Point * m;

			rubberRectangle.Shape.Width	 = System.Math.Abs(s.X - e.X);
			rubberRectangle.Shape.Height = System.Math.Abs(s.Y - e.Y);

			// The center is chosen by viewport kind. When PointReviseOnPaper is false, both clicks
			// go through Plane.Project with the viewport's base-plane normal and their midpoint is
			// used; otherwise the raw midpoint is used.
			if (!p2.Viewport.PointReviseOnPaper)
			{
				// 仮想ペーパーではない場合、p2とp1をpointReviseで出力座標とみて押し出す
				// （例えば、三面図で平面投影されたとき、p2とp1を
				// それぞれ平面投影し中心点として使う）
				Point		s1		 = Plane.Project(Point.Empty, p2.Viewport.BasePlaneNormal, p1.Point);
				Point		e1		 = Plane.Project(Point.Empty, p2.Viewport.BasePlaneNormal, p2.Point);

				Point		center	 = (s1 + e1) * 0.5;

				rubberRectangle.Shape.Center = center;
			}
			else
			{
				// 通常ビューポートの場合は、そのまま使う
				Point		center	 = (p1.Point + p2.Point) * 0.5;

				// Plain midpoint; for example, clicks (0,0,0) and (10,4,0) give (5,2,0).
				rubberRectangle.Shape.Center = center;
			}
			// Called only after every Shape field is set, so the redraw uses the finished
			// rectangle.
			SetRedrawRubber();

			// true means Shape holds the new rectangle. It may still have zero width or height,
			// which SetHideAreaToEntities handles by hiding whole shapes.
			return (true);
		}

	}
}
