/*
 * Inserts a new vertex into a flexible pipe at the point on the pipe closest to a clicked
 * position. The command only starts when there is already a selection, and it narrows picking to a
 * single FlexiblePipe. Pointer moves call PointAdd with a rubber preview: a polyline of the pipe
 * plus a marker at the projected point, drawn in paper coordinates. A click calls it for real,
 * flushes the edit, recalculates head and static pressure, and ends the command. Back undoes
 * flushed edits, if there are any, before ending.
 */
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
	public class FlexiblePipePointAdd : Command
	{
		private SelectEntity selectEntity;

		private DbEntities entities;

		private SelectPoint selectPoint;

		private RubberOfPrimitive rubberItem;

		private bool selected;

		/// <summary>
		/// The command is enabled when any selected entity is a FlexiblePipe or a subclass of it.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			for (int i = 0; i < selectEntity.Count; i++)
			{
				if (((object)selectEntity[i].Entity) is FlexiblePipe)
				{
					status.Enabled = true;
					break;
				}
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Without a pre-existing selection, initialization fails, so every later path runs
			// with ObjectStart true.
			bool objectStart= (selectEntity.Count > 0);
			ObjectStart = objectStart;
			if (!objectStart)
			{
				return false;
			}
			EnterByObjectStart = false;
			this.selectEntity = selectEntity;
			SelectPoint selectPoint = (this.selectPoint = new SelectPoint());
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.LayoutFlag;
			rubberItem = new RubberOfPrimitive();
			System.Drawing.Color rubber = ValleLia.Application.SystemColors.Rubber;
			rubberItem.SetFixColor(rubber);
			AddRubberItem(rubberItem);
			return true;
		}

		public override void OnStart()
		{
			base.OperationMessage = "Choose pipe and duct to add top to";
			base.SelectItem = selectEntity;
			selectEntity.SetSingleSelect();
			selected = false;
		}

		public override void OnEnd()
		{
			CancelUpdateEntities();
			if (!ObjectStart)
			{
				selectEntity.Clear();
			}
			rubberItem.Clear();
			selectPoint.Clear();
		}

		public override void OnEnter()
		{
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
		}

		public override void OnBack()
		{
			CancelUpdateEntities();
			if (FlushCount > 0)
			{
				Undo();
				return;
			}
			ReSelectOnEnd = true;
			CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Once one pipe has been accepted, further picks are refused, so at most one pipe is
			// selected.
			if (ObjectStart && selected)
			{
				return false;
			}
			if (!(entity is FlexiblePipe))
			{
				return false;
			}
			selected = true;
			return true;
		}

		public override void OnSelectChangedEntity()
		{
			if (selectEntity.Count > 0)
			{
				entities = selectEntity.GetEntities();
				base.OperationMessage = "Specify position to add top";
				base.SelectItem = selectPoint;
			}
			else
			{
				// Emptying the selection re-arms picking.
				selected = false;
			}
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// PointAdd edits the pipe even while only previewing, so pending updates are cancelled
			// before each call.
			CancelUpdateEntities();
			PointAdd(tempItem, bRubber: true);
		}

		public override void OnLeavePoint()
		{
			CancelUpdateEntities();
			rubberItem.Clear();
			Invalidate();
		}

		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count > 0)
			{
				CancelUpdateEntities();
				// Passing null works because PointAdd prefers the committed selectPoint[0] over
				// tempItem.
				PointAdd(null, bRubber: false);
				FlushUpdateEntities();
				Invalidate();
				Calc_UpdateLiftingHeight();
				Calc_UpdateStaticPressure();
				rubberItem.Clear();
				selectPoint.Clear();
				selectEntity.Clear();
				entities = null;
				selected = false;
				// ObjectStart is always true here after a successful initialization, so the
				// command ends after one insertion.
				if (ObjectStart)
				{
					CommandEnd();
					return;
				}
				base.OperationMessage = "Choose pipe and duct to add top to";
				base.SelectItem = selectEntity;
			}
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		private bool PointAdd(SelectedPoint tempItem, bool bRubber)
		{
			SelectedPoint selectedPoint = tempItem;
			if (selectPoint.Count > 0)
			{
				selectedPoint = selectPoint[0];
			}
			if (selectedPoint == null)
			{
				return false;
			}
			Point point = selectedPoint.Point;
			FlexiblePipe flexiblePipe = GetFlexiblePipe();
			if (flexiblePipe == null)
			{
				return false;
			}
			double nearestDistance = double.MaxValue;
			Point point2 = default(Point);
			int segmentIndex = -1;
			// Segment i runs from vertex i to vertex i+1. Because of the strict '<', an earlier
			// segment wins ties. Example: with vertices (0,0),(10,0),(10,10) and a click at (4,3),
			// segment 0 projects to (4,0) at distance 3 and segment 1 to (10,3) at distance 6. So
			// (4,0) is inserted at index 1.
			for (int i = 0; i < flexiblePipe.VertexCount - 1; i++)
			{
				Point vertexPoint = flexiblePipe.GetVertexPoint(i + 1);
				Point vertexPoint2 = flexiblePipe.GetVertexPoint(i);
				Line line = new Line(vertexPoint2, vertexPoint);
				Point point3 = line.ProjectOnSegment(point);
				double distance = point3.Distance(point);
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					point2 = point3;
					segmentIndex = i;
				}
			}
			if (bRubber)
			{
				rubberItem.Clear();
				// The rubber belongs to the layout, so pipe vertices and the projected point are
				// converted from model to paper coordinates through the pointed viewport.
				rubberItem.LayoutID = selectedPoint.Layout.ID;
				rubberItem.Visible = true;
				Polyline polyline = new Polyline();
				polyline.PenColor = 7;
				polyline.PenPattern = 2;
				polyline.PenWidth = 1;
				foreach (Point vertexPoint3 in flexiblePipe.VertexPoints)
				{
					Point key = selectedPoint.Viewport.PointToPaper(vertexPoint3);
					polyline.Points.Add(key);
				}
				rubberItem.Add(polyline);
				Primitives.Point point4 = new Primitives.Point();
				point4.PenColor = 7;
				point4.PenPattern = 1;
				point4.PenWidth = 1;
				point4.Type = ValleLia.Drawing.PointMark.Type.Create;
				Point key2 = selectedPoint.Viewport.PointToPaper(point2);
				point4.Location = key2;
				rubberItem.Add(point4);
			}
			else
			{
				rubberItem.Visible = false;
			}
			// segmentIndex stays -1 when the pipe has fewer than two vertices.
			if (segmentIndex == -1)
			{
				return false;
			}
			Point vertexPoint4 = flexiblePipe.GetVertexPoint(segmentIndex);
			// No vertex is inserted when the projection is near either end of the chosen segment,
			// which avoids duplicate vertices.
			if (!vertexPoint4.IsNear(point2))
			{
				int insertIndex = segmentIndex + 1;
				Point vertexPoint5 = flexiblePipe.GetVertexPoint(insertIndex);
				if (!vertexPoint5.IsNear(point2))
				{
					PointArray vertexPoints = flexiblePipe.VertexPoints;
					vertexPoints.Insert(insertIndex, point2);
					flexiblePipe.Set(vertexPoints);
					ContainerNode containerNode = flexiblePipe.ContainerNode;
					if (containerNode != null && containerNode.Movement is MvFlexibleRoute mvFlexibleRoute)
					{
						// The same array is given to the route movement so that its pass points
						// match the pipe's new vertices.
						mvFlexibleRoute.PassPoints = vertexPoints;
					}
					ReviceRouteInfomationPoint(flexiblePipe);
					return true;
				}
			}
			return false;
		}

		private FlexiblePipe GetFlexiblePipe()
		{
			foreach (DbEntity value in entities.Values)
			{
				if (((object)value).GetType() == typeof(FlexiblePipe))
				{
					return (FlexiblePipe)value;
				}
			}
			return null;
		}

		/// <summary>
		/// Route information texts linked to a linked route entity are re-attached at their current
		/// base points, so their leaders follow the changed geometry.
		/// </summary>
		private void ReviceRouteInfomationPoint(FacilityEntity remakeEntity)
		{
			if (remakeEntity != null && remakeEntity.IsRoute() && remakeEntity.IsLinked())
			{
				List<uint> linkedList = remakeEntity.GetLinkedList();
				if (linkedList != null && linkedList.Count != 0)
				{
					foreach (uint item in linkedList)
					{
						DbEntity dbEntity = FindEntity(item);
						if (dbEntity != null && ((object)dbEntity) is RouteInfomationText routeInfomationText)
						{
							Point basePoint = routeInfomationText.BasePoint;
							routeInfomationText.UpdateLinkPoint(remakeEntity, basePoint);
						}
					}
				}
			}
		}
	}
}
