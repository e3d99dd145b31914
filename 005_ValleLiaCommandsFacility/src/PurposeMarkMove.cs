/*
 * Moves one purpose mark of a SingleLine to a point the user picks, keeping the moved mark on the
 * line. OnInitialize reads the target line and the mark's index from the tracker arguments and
 * creates a point selector. OnMovePoint previews a move without flushing, while
 * OnSelectChangedPoint applies the move from the first picked point, flushes it and ends the
 * command. Each move reads the line's current marks for the viewport and projects the picked point
 * onto the line. It then replaces the indexed mark and writes the list to the route entities on
 * the line before backing the line up.
 */
using System;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;

namespace ValleLia.Commands.Facility
{
	public class PurposeMarkMove : Command
	{
		public PurposeMarkMove()
		{
		}

		/// <summary>
		/// Any other argument shape returns false, as do an empty selection, an entity ID that
		/// matches no selected SingleLine, and a tracker number above int.MaxValue.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// TrackerInfo は、 Presenter.Drawing.DrawingForm で送信しているので、そちらの正しさは省いて、ここでは受信側のみの処理整合性チェック

			// PurposeMarkMove/TrackerInfo/ViewportID/EntityID/TrackerNumber
			if (args.Length >= 6 && args[1] == "TrackerInfo")
			{
				string viewportIDstring = args[3];

				ValleLia.Drawing.Viewport tmpViewport =  this.Viewports[StringConvert.ToUInt32(viewportIDstring)];
				this.trackerViewport = tmpViewport;
				// When the lookup yields null, the current viewport is used instead, so the normal
				// below can still come from a viewport.
				if (tmpViewport == null)
				{ this.trackerViewport = this.CurrentViewport; }

				ValleLia.Drawing.Viewport viewport = this.trackerViewport; ;
				if (viewport != null)
				{
					ValleLia.Math.Point normal = viewport.Normal;

					this.basePointNormal = normal;
				}

                // 　POINT以下のデータを設定
                this.entityID = (int)StringConvert.ToUInt32(args[4]);

				ValleLia.Databases.DbEntities tmpEntities = selectEntity.GetEntities();
				if (tmpEntities != null && tmpEntities.Count != 0)
				{
					// entitiesからentityID
					foreach (DbEntity entity in tmpEntities.Values)
					{
						// Every entity with the matching ID is visited, so the last match decides
						// singleLine, and a last match that is not a SingleLine leaves it null.
						if ((int)entity.ID == this.entityID)
						{
							this.singleLine = entity as SingleLine;
						}
					}
					if (this.singleLine == null)
					{ return false; }

					uint tmpValue = StringConvert.ToUInt32(args[5]);

					this.trakerNumber = (int)tmpValue;
					// The uint is cast to int, so values above int.MaxValue turn negative and are
					// rejected here; indexes past the mark count are caught later in
					// MovePurposeMark.
					if ((int)tmpValue < 0)
					{ return false; }

					// INITIALIZE 設定
					SelectPoint selectPoint = new SelectPoint();
					this.selectPoint = selectPoint;
					selectPoint.SelectMode = SelectPoint.SelectModeFlags.PointSelect;

					GC.KeepAlive(this);
					return true;
				}
				GC.KeepAlive(this);
			}
			return false;
		}

		//	Initializer から返される場合はこれは起動しない
		public override void OnStart()
		{
			this.OperationMessage = "移動先の位置を指定します。";
			
			this.SelectItem = this.selectPoint;
		}

		public override void OnEnd()
		{
			this.selectPoint.Clear();

			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			this.CommandEnd();
		}

		/// <summary>
		/// Enter is offered only once a point has been picked.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
            if (this.selectPoint.Count == 0)
            { status.Enabled = false; }
            else
            { status.Enabled = true; }
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
            this.ReSelectOnEnd = true;
            base.CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Pending updates from the previous preview are cancelled first, so each preview starts
		/// from the stored marks; nothing is flushed here.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			this.CancelUpdateEntities();

			Viewport viewport = tempItem.Viewport;
            if (viewport == null)
            { viewport = this.CurrentViewport; }
            this.MovePurposeMark(tempItem.Point, viewport);

		}

		/// <summary>
		/// Only the first picked point is used, and the move is flushed before the command ends.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			if (this.selectPoint.Count >= 1)
			{
				this.CancelUpdateEntities();
				SelectedPoint selectedPoint = this.selectPoint[0];

				Viewport viewport = selectedPoint.Viewport;
				if (viewport == null)
					viewport = CurrentViewport;
				this.MovePurposeMark(selectedPoint.Point, viewport);
				this.FlushUpdateEntities();

				this.CommandEnd();
			}
		}

		private void MovePurposeMark(Point newPoint, Viewport viewport)
		{
			if(viewport != null) 
			{
				PointArray purposePoints = this.GetPurposPoints(viewport);
				if (purposePoints != null)
				{
					// An index at or past the mark count, for example 3 on a line with three
					// marks, leaves the marks unchanged.
					if (this.trakerNumber >= purposePoints.Count)
					{
						GC.KeepAlive(this);
						return;
					}

					Point tPoint = new Point();
					// A pick whose projection falls outside the line leaves the marks unchanged.
					if(this.GetProjectPoint(viewport, newPoint, ref tPoint))
                    {
                        // The moved mark is removed and the new point appended, so the order
                        // changes: marks [A, B, C] with trakerNumber 0 become [B, C, P], and a
                        // later move with index 0 would take B.
                        purposePoints.RemoveAt(this.trakerNumber);
                        purposePoints.Add(tPoint);
						this.SetPurposPoints(viewport, purposePoints);
					}
				}
			}
		}

		/// <summary>
		/// Returns the line's stored marks for this viewport, projected onto its start–end line
		/// with the viewport transform. When none are stored or the projection gives null, it
		/// returns the line's automatic marks, and the result may still be null.
		/// </summary>
		private PointArray GetPurposPoints(Viewport viewport)
		{
			if (viewport == null)
			{ return null; }

			PointArray tmpPurposePoints = this.singleLine.GetPurposeMarkPoints(viewport.ID);
			if (tmpPurposePoints != null)
			{
				//「赤いマーク」の2点座標をビューポートの回転角で正常化する
				Matrix matrix = viewport.TransformMatrix;
				Point endPoint = this.singleLine.EndPoint;
				Point startPoint = this.singleLine.StartPoint;

				tmpPurposePoints = tmpPurposePoints.GetOnLineXYProjectPoints(startPoint, endPoint, matrix);
			}
			if (tmpPurposePoints == null)
				tmpPurposePoints = this.singleLine.GetAutoPurposeMarkPoints(viewport);
			GC.KeepAlive(this);
			return tmpPurposePoints;
		}

		private void SetPurposPoints(Viewport viewport, PointArray points)
		{
			if (viewport == null)
			{ return; }


			// 単線に属する複線について、赤いマークの座標をセットする
			//    単線(SingleLine)
			//        複線(1本以上)(FacilitiesRouteLine)
			//             ・複線の座標を赤いマークの座標の間に移動
			//             ・複線の赤いマークの数は変更しない。
			foreach (uint entityID in this.singleLine.OnLineIDs)
			{
				FacilityEntity entity = this.FindEntity(entityID) as FacilityEntity;

				// 複線の場合
				//         1.複線上で、赤いマークの位置を求める。
				//         2.複線のStartPoint,EndPoint座標点をセットする
				if (entity != null && entity.IsRoute() == true &&
					entity.get_ChainedItem(1) != null && entity.get_ChainedItem(2) != null)
				{
					ValleLia.Math.Matrix matrix = viewport.TransformMatrix;
					ValleLia.Math.Point endPoint = entity.get_ChainedItem(2).CenterPoint;
					ValleLia.Math.Point startPoint = entity.get_ChainedItem(1).CenterPoint;
					// Each route projects the same marks onto its own segment between the centres
					// of chained items 1 and 2; a null projection leaves that route unchanged.
					ValleLia.Math.PointArray newPoints = points.GetOnLineXYProjectPoints(startPoint, endPoint, matrix);
					if (newPoints != null)
					{
						entity.SetPurposeMarkPoints(viewport.ID, newPoints);
					}
				}
			}

			this.singleLine.Backup();		//	set_PurposeMarkPoints()では複線情報を更新してBackup()実行まで行わないので、ここでBackup()実行

			GC.KeepAlive(this);
		}

		/// <summary>
		/// The interpolation parameter is measured in paper coordinates when a viewport is given,
		/// but the result comes from Lerp on the model-space line.
		/// </summary>
		private bool GetProjectPoint(Viewport viewport, Point point, ref Point projectPoint)
		{
			double lerp;
            Point startPoint, endPoint;

            Line centerLine = new Line();
            endPoint = this.singleLine.EndPoint;
            startPoint = this.singleLine.StartPoint;
			centerLine.Set(startPoint, endPoint);

			if (viewport != null)
			{
				Point point1 = viewport.PointToPaper(point);
				Point point2 = viewport.PointToPaper(centerLine.E);
				lerp = Line.GetProjectInterpolaterXY(viewport.PointToPaper(centerLine.S), point2, point1);
			}
			else
			{
				lerp = Line.GetProjectInterpolaterXY(centerLine.S, centerLine.E, point);
			}
			// Allows 0.001 past each end: a parameter of 1.0005 is accepted and lands just past
			// EndPoint, while 1.002 returns false and leaves projectPoint unchanged.
			if (!(lerp < -0.001) && !(lerp > 1.001))
			{
                Point lLine = centerLine.Lerp(lerp);
				projectPoint = lLine;
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		private int entityID;
		/// <summary>
		/// Index of the mark being moved, within the list returned by GetPurposPoints.
		/// </summary>
		private int trakerNumber;
		private SingleLine singleLine;
		/// <summary>
		/// Normal of the tracker viewport, captured in OnInitialize.
		/// </summary>
		private Point basePointNormal;
        private Viewport trackerViewport;
		/// <summary>
		/// Created in OnInitialize; OnStart, OnEnd and the status methods assume it is set.
		/// </summary>
		private SelectPoint selectPoint;
	}
}
