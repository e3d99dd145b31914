/*
 * Implements an interactive command that tidies geometry drawn with a PenWidth parameter of "0":
 * it turns curves into polylines, merges lines or polylines that touch, and drops short or folded
 * segments. The panel's buttons drive the work. OK deletes the source entities queued during
 * conversion, flushes pending updates and clears the collected state. Select-all groups every
 * eligible entity by kind, hands off to StartAdjust and then runs OK. The seido fields hold the
 * tolerances shared by the geometry helpers. Started with the PartsCleanup argument, the command
 * adds no panels and ends as soon as it starts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using Arc = ValleLia.Entities.General.Arc;
using Circle = ValleLia.Entities.General.Circle;
using Ellipse = ValleLia.Entities.General.Ellipse;
using EllipseArc = ValleLia.Entities.General.EllipseArc;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
	public partial class AdjustConnect : Command
	{
		/// <summary>
		/// Main options panel; it is created only outside PartsCleanup mode, so it stays null in
		/// that mode.
		/// </summary>
		private AdjustConnectPanel panel;

		private AdjustConnectQualityPanel panelQuality;

		/// <summary>
		/// Selection set passed in by the host; it is cleared on initialize, end, mode change,
		/// option change and after each commit.
		/// </summary>
		private SelectEntity selectItemEntity;

		/// <summary>
		/// Eligible entities grouped by EntityName, for example every "線" entity under one key;
		/// select-all fills it and every reset empties it.
		/// </summary>
		private Dictionary<string, List<DbEntity>> types;

		/// <summary>
		/// Source entities replaced by polylines in EntityToPolyline; they are deleted only when OK
		/// runs, and cancelling paths clear the list without deleting anything.
		/// </summary>
		private List<DbEntity> deleteEntitys;

		/// <summary>
		/// True only when exactly two args are given and the second is "PartsCleanup".
		/// </summary>
		private bool idPartsCleanup;

		/// <summary>
		/// Minimum segment length; the adjust helpers merge away or remove shorter segments.
		/// </summary>
		private double seidoLineLength;

		/// <summary>
		/// Limit for corner angles; the Detail pass also compares against 180 minus this value, so
		/// it is in degrees.
		/// </summary>
		private double seidoLineAngle;

		/// <summary>
		/// Distance within which two endpoints count as the same point.
		/// </summary>
		private double seidoLineEpsilon;

		/// <summary>
		/// Division setting passed to Calc.GetDivideCount when curves are sampled into polyline
		/// points.
		/// </summary>
		private DivideSetting seidoArcDivide;

		public AdjustConnect()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			AdjustConnectPanel adjustConnectPanel;
			this.idPartsCleanup = (args.Length == 2 && args[1] == "PartsCleanup");
			selectEntity.Clear();
			this.selectItemEntity = selectEntity;
			this.types = new Dictionary<string, List<DbEntity>>();
			this.deleteEntitys = new List<DbEntity>();
			this.panelQuality = new AdjustConnectQualityPanel();
			// Panels are registered only in interactive mode; the quality panel is created in both
			// modes but is added only here.
			if (!this.idPartsCleanup)
			{
				AdjustConnectPanel adjustConnectPanel1 = new AdjustConnectPanel();
				adjustConnectPanel = adjustConnectPanel1;
				this.panel = adjustConnectPanel1;
				base.AddPanel(adjustConnectPanel, 20);
				base.AddPanel(this.panelQuality);
			}
			return true;
		}

		public override void OnStart()
		{
			// PartsCleanup mode ends before any panel event is hooked, because panel is null in
			// that mode.
			if (this.idPartsCleanup)
			{
				base.CommandEnd();
				return;
			}
			this.panel.AdjustConnectPanel_ButtonOKClick += new EventHandler(AdjustConnectPanel_ButtonOKClick);
			this.panel.AdjustConnectPanel_ButtonSelectAllClick += new EventHandler(AdjustConnectPanel_ButtonSelectAllClick);
			this.panel.AdjustConnectPanel_CheckBoxPolylineCheckedChanged += new EventHandler(AdjustConnectPanel_CheckBoxPolylineCheckedChanged);
			this.panel.AdjustConnectPanel_ButtonLayerPenColorClick += new EventHandler(AdjustConnectPanel_ButtonLayerPenColorClick);
			base.OperationMessage = "";
			base.SelectItem = this.selectItemEntity;
			this.OnSelectChangedEntity();
		}

		public override void OnEnd()
		{
			// Pending entity edits are cancelled, not flushed, so leaving without OK discards
			// them.
			this.selectItemEntity.Clear();
			base.CancelUpdateEntities();
		}

		public override void OnModeChanged()
		{
			this.selectItemEntity.Clear();
			base.CancelUpdateEntities();
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		/// <summary>
		/// The context menu item and the Enter key both act exactly like pressing OK.
		/// </summary>
		public void ClickContextMenuItem(object sender, EventArgs e)
		{
			this.AdjustConnectPanel_ButtonOKClick(this, null);
		}

		public override void OnEnter()
		{
			this.AdjustConnectPanel_ButtonOKClick(this, null);
		}

		/// <summary>
		/// Uses the same test as select-all, so manual picks and bulk gathering accept the same
		/// entities.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			bool result = false;
			result = this.IsSelectingEntity(entity);
			return result;
		}

		/// <summary>
		/// Merges two lines that share an endpoint within seidoLineEpsilon. Returns false when no
		/// endpoints meet, and returns true without changes when both ends coincide in either
		/// direction, because the lines overlap.
		/// </summary>
		private bool AdjustConnectLine(DbEntity entity0, DbEntity entity1)
		{
			Line line = (Line)entity0;
			Line line1 = (Line)entity1;
			if (!line.StartPoint.IsNear(line1.StartPoint, this.seidoLineEpsilon) && !line.EndPoint.IsNear(line1.EndPoint, this.seidoLineEpsilon) && !line.StartPoint.IsNear(line1.EndPoint, this.seidoLineEpsilon) && !line.EndPoint.IsNear(line1.StartPoint, this.seidoLineEpsilon))
			{
				return false;
			}
			if ((line.StartPoint.IsNear(line1.StartPoint, this.seidoLineEpsilon) && line.EndPoint.IsNear(line1.EndPoint, this.seidoLineEpsilon)) || (line.StartPoint.IsNear(line1.EndPoint, this.seidoLineEpsilon) && line.EndPoint.IsNear(line1.StartPoint, this.seidoLineEpsilon)))
			{
				return true;
			}
			// point is the shared end, point1 is the far end of line and point2 is the far end of
			// line1. The first check guarantees that one of the four branches matches.
			Point point = new Point();
			Point point1 = new Point();
			Point point2 = new Point();
			if (line.StartPoint.IsNear(line1.StartPoint, this.seidoLineEpsilon))
			{
				point = line.StartPoint;
				point1 = line.EndPoint;
				point2 = line1.EndPoint;
			}
			else if (line.StartPoint.IsNear(line1.EndPoint, this.seidoLineEpsilon))
			{
				point = line.StartPoint;
				point1 = line.EndPoint;
				point2 = line1.StartPoint;
			}
			else if (line.EndPoint.IsNear(line1.StartPoint, this.seidoLineEpsilon))
			{
				point = line.EndPoint;
				point1 = line.StartPoint;
				point2 = line1.EndPoint;
			}
			else if (line.EndPoint.IsNear(line1.EndPoint, this.seidoLineEpsilon))
			{
				point = line.EndPoint;
				point1 = line.StartPoint;
				point2 = line1.StartPoint;
			}
			double angle = Point.Angle((point1 - point).UnitVector(), (point2 - point).UnitVector());
			// The lines stay apart only when the angle is at least seidoLineAngle and both lengths
			// are at least seidoLineLength. Example with seidoLineLength 1: (0,0)-(5,0) and
			// (5,0)-(5.5,0) share (5,0); line1 is 0.5 long, so the two are merged.
			if (!(this.seidoLineAngle > angle))
			{
				double minLength = this.seidoLineLength;
				if (!(minLength > line.Length))
				{
					minLength = this.seidoLineLength;
					if (!(minLength > line1.Length))
					{
						return false;
					}
				}
			}
			// line now runs from one far end to the other, (0,0)-(5.5,0) in the example, and line1
			// collapses to the single point point1.
			line.StartPoint = point1;
			line.EndPoint = point2;
			line1.StartPoint = point1;
			line1.EndPoint = point1;
			return true;
		}

		/// <summary>
		/// Removes an interior vertex when its corner angle is below seidoLineAngle or the segment
		/// from the previous vertex is shorter than seidoLineLength, calling Backup before each
		/// removal. A polyline with two or fewer points is left unchanged. Returns true if any
		/// vertex was removed.
		/// </summary>
		private bool AdjustConnectPolyline(DbEntity entity0)
		{
			Point point;
			Point endPoint0;
			Polyline polyline = (Polyline)entity0;
			int count = polyline.Count;
			if (2 < polyline.Count)
			{
				int vertexIndex = 1;
				do
				{
					Point passPoint1 = new Point();
					Point passPoint2 = new Point();
					Point point3 = new Point();
					passPoint2 = polyline.get_PassPoint(vertexIndex - 1);
					passPoint1 = polyline.get_PassPoint(vertexIndex);
					point3 = polyline.get_PassPoint(vertexIndex + 1);
					endPoint0 = point3 - passPoint1;
					point = endPoint0.UnitVector();
					endPoint0 = passPoint2 - passPoint1;
					// A small angle means the path folds back at the middle vertex. Example with
					// seidoLineLength 1: (0,0),(0.2,0),(5,0) loses (0.2,0), because its incoming
					// segment is 0.2 long.
					double cornerAngle = Point.Angle(endPoint0.UnitVector(), point);
					if (this.seidoLineAngle > cornerAngle || this.seidoLineLength > passPoint2.Distance(passPoint1))
					{
						DbEntity dbEntity = polyline;
						dbEntity.Backup();
						// After a removal the index still advances. The vertex that moved into
						// slot vertexIndex is therefore not tested again in this pass.
						polyline.Points.RemoveAt(vertexIndex);
					}
					vertexIndex = vertexIndex + 1;
				}
				while (vertexIndex + 1 < polyline.Count);
			}
			return count != polyline.Count;
		}

		/// <summary>
		/// Joins two open polylines that share an endpoint: entity0 receives entity1's points and
		/// entity1 is emptied. Returns false before any Backup when no endpoints meet, when either
		/// polyline has fewer than two points, or when either is closed.
		/// </summary>
		private bool AdjustConnectPolyline(DbEntity entity0, DbEntity entity1)
		{
			int pointIndex;
			Point point1;
			Point point;
			Point point2;
			Polyline polyline = (Polyline)entity0;
			Polyline polyline1 = (Polyline)entity1;
			if (!polyline.StartPoint.IsNear(polyline1.StartPoint, this.seidoLineEpsilon) && !polyline.EndPoint.IsNear(polyline1.EndPoint, this.seidoLineEpsilon) && !polyline.StartPoint.IsNear(polyline1.EndPoint, this.seidoLineEpsilon) && !polyline.EndPoint.IsNear(polyline1.StartPoint, this.seidoLineEpsilon))
			{
				return false;
			}
			if (polyline.Count <= 1 || polyline1.Count <= 1 || polyline.Closed || polyline1.Closed)
			{
				return false;
			}
			DbEntity dbEntity = polyline;
			dbEntity.Backup();
			dbEntity = polyline1;
			dbEntity.Backup();
			// Start to start: entity1's points from index 1 are each inserted at the front, so
			// they end up reversed and the shared start is skipped. Example: (0,0),(1,0) joined
			// with (0,0),(0,1),(0,2) gives (0,2),(0,1),(0,0),(1,0).
			if (polyline.StartPoint.IsNear(polyline1.StartPoint, this.seidoLineEpsilon))
			{
				if (1 < polyline1.Count)
				{
					pointIndex = 1;
					do
					{
						Point passPoint = polyline1.get_PassPoint(pointIndex);
						polyline.Points.Insert(0, passPoint);
						pointIndex = pointIndex + 1;
					}
					while (pointIndex < polyline1.Count);
				}
			}
			else if (polyline.StartPoint.IsNear(polyline1.EndPoint, this.seidoLineEpsilon))
			{
				// Start to end: inserting at the front from the last index down to 0 keeps
				// entity1's own order, and every point is inserted, the shared end included.
				pointIndex = polyline1.Count - 1;
				if (pointIndex >= 0)
				{
					do
					{
						point1 = new Point();
						point1 = polyline1.get_PassPoint(pointIndex);
						polyline.Points.Insert(0, point1);
						pointIndex = pointIndex - 1;
					}
					while (pointIndex >= 0);
				}
			}
			else if (polyline.EndPoint.IsNear(polyline1.StartPoint, this.seidoLineEpsilon))
			{
				// End to start: entity1's points from index 1 are appended in order, skipping its
				// shared start.
				if (1 < polyline1.Count)
				{
					pointIndex = 1;
					do
					{
						point = new Point();
						point = polyline1.get_PassPoint(pointIndex);
						polyline.Points.Add(point);
						pointIndex = pointIndex + 1;
					}
					while (pointIndex < polyline1.Count);
				}
			}
			else if (polyline.EndPoint.IsNear(polyline1.EndPoint, this.seidoLineEpsilon) && (pointIndex = polyline1.Count - 1) >= 0)
			{
				// End to end: entity1's points are appended from last to first, so they run away
				// from the join; every point is added, the shared end included.
				do
				{
					point2 = new Point();
					point2 = polyline1.get_PassPoint(pointIndex);
					polyline.Points.Add(point2);
					pointIndex = pointIndex - 1;
				}
				while (pointIndex >= 0);
			}
			// entity1 is emptied here rather than deleted.
			polyline1.ClearPoints();
			return true;
		}

		/// <summary>
		/// Simplifies one polyline in two passes. The first pass drops each interior vertex whose
		/// segment to either neighbour is shorter than seidoLineLength, and returns true at once if
		/// it removed anything. Only when nothing was removed does the second pass run, dropping
		/// points around parallel or sharply folded corners.
		/// </summary>
		private bool AdjustConnectPolyline_Detail(DbEntity entity0)
		{
			Point point;
			Point point1;
			Point point2;
			Polyline polyline = (Polyline)entity0;
			int count = polyline.Count;
			// In the first pass farIndex always equals cornerIndex + 1, and farIndex - 2 is the
			// previous vertex.
			int farIndex = 2;
			if (2 < polyline.Count)
			{
				int cornerIndex = 1;
				do
				{
					Point pass = new Point();
					Point point3 = new Point();
					Point pass0 = new Point();
					pass0 = polyline.get_PassPoint(farIndex - 2);
					pass = polyline.get_PassPoint(cornerIndex);
					point3 = polyline.get_PassPoint(farIndex);
					point = (point3 - pass).UnitVector();
					Point.Angle((pass0 - pass).UnitVector(), point);
					double prevLength = pass0.Distance(pass);
					double nextLength = (double)point3.Distance(pass);
					double minLength = this.seidoLineLength;
					if (minLength > prevLength || minLength > nextLength)
					{
						DbEntity dbEntity = polyline;
						dbEntity.Backup();
						polyline.Points.RemoveAt(cornerIndex);
						// Stepping both indices back cancels the increment below, so the vertex
						// that slid into cornerIndex is tested next. Example with seidoLineLength
						// 1: (0,0),(5,0),(5.3,0),(9,0) loses (5,0); then (5.3,0) is checked
						// against (0,0) and (9,0) and kept.
						farIndex = farIndex - 1;
						cornerIndex = cornerIndex - 1;
					}
					farIndex = farIndex + 1;
					cornerIndex = cornerIndex + 1;
				}
				while (farIndex < polyline.Count);
			}
			if (count != polyline.Count)
			{
				return true;
			}
			// Second pass: farIndex is the far point of a three-point window ending at farIndex-1 as the
			// corner. A parallel or sharply folded corner marks the point at farIndex for removal.
			farIndex = 2;
			if (2 < polyline.Count)
			{
				do
				{
					Point point3 = new Point();
					Point pass = new Point();
					Point pass1 = new Point();
					pass = polyline.get_PassPoint(farIndex - 2);
					int cornerIndex = farIndex - 1;
					point3 = polyline.get_PassPoint(cornerIndex);
					pass1 = polyline.get_PassPoint(farIndex);
					point1 = pass1 - point3;
					bool cornerParallel = (pass - point3).IsParallel(point1);
					point2 = (pass1 - point3).UnitVector();
					double cornerAngle = Point.Angle((pass - point3).UnitVector(), point2);
					double cornerToPrev = (double)pass.Distance(point3);
					double cornerToFar = (double)pass1.Distance(point3);
					// A corner is a candidate when its legs are parallel or its angle is below
					// seidoLineAngle.
					if (cornerParallel || this.seidoLineAngle > cornerAngle)
					{
						// If a point follows farIndex, the next corner, at farIndex, decides what
						// is removed; if farIndex is the last point, it is simply removed.
						if (farIndex + 1 < polyline.Count)
						{
							Point pass2 = polyline.get_PassPoint(farIndex + 1);
							point1 = pass2 - pass1;
							bool nextParallel = (point3 - pass1).IsParallel(point1);
							point2 = (pass2 - pass1).UnitVector();
							double nextAngle = Point.Angle((point3 - pass1).UnitVector(), point2);
							// A parallel next corner also removes the far point.
							if (!nextParallel)
							{
								double angleLimit = this.seidoLineAngle;
								// When the next corner is neither near 0 nor near 180 degrees, a
								// point is dropped only at the ends of the polyline. The shorter
								// side is the one removed: the first point when farIndex is 2, the last
								// point when farIndex is the final index.
								if (!(angleLimit > nextAngle) && !(nextAngle > 180 - angleLimit))
								{
									if (cornerToFar >= cornerToPrev && farIndex == 2)
									{
										DbEntity dbEntity = polyline;
										dbEntity.Backup();
										polyline.Points.RemoveAt(0);
										// Setting farIndex to 1 lets the increment below bring it
										// back to 2, so the new first window is tested.
										farIndex = 1;
									}
									else if (cornerToPrev >= cornerToFar && farIndex == polyline.Count - 1)
									{
										DbEntity dbEntity1 = polyline;
										dbEntity1.Backup();
										polyline.Points.RemoveAt(farIndex);
										// Setting farIndex to cornerIndex makes the increment
										// retest the same slot, which now holds the following
										// point.
										farIndex = cornerIndex;
									}
								}
								else
								{
									// A next corner below seidoLineAngle or above 180 minus it
									// removes the far point.
									DbEntity dbEntity2 = polyline;
									dbEntity2.Backup();
									polyline.Points.RemoveAt(farIndex);
									farIndex = cornerIndex;
								}
							}
							else
							{
								DbEntity dbEntity3 = polyline;
								dbEntity3.Backup();
								polyline.Points.RemoveAt(farIndex);
								farIndex = cornerIndex;
							}
						}
						else
						{
							DbEntity dbEntity4 = polyline;
							dbEntity4.Backup();
							polyline.Points.RemoveAt(farIndex);
							farIndex = cornerIndex;
						}
					}
					farIndex = farIndex + 1;
				}
				while (farIndex < polyline.Count);
			}
			// True when the second pass removed any point.
			if (count != polyline.Count)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a polyline from a line, circle, arc, ellipse or ellipse arc, copying viewport,
		/// layout, layer and pen settings and setting Paint to empty. The source entity is queued
		/// in deleteEntitys whatever its EntityName, so OK deletes it; an unmatched kind yields a
		/// polyline with no points.
		/// </summary>
		private Polyline EntityToPolyline(DbEntity entity)
		{
			Polyline polyline = (Polyline)base.CreateEntity(typeof(Polyline));
			if (entity.EntityName == "線")
			{
				Line line = (Line)entity;
				Point point4 = line.StartPoint;
				polyline.Add(point4);
				point4 = line.EndPoint;
				polyline.Add(point4);
				polyline.ViewportName = line.ViewportName;
				polyline.LayoutID = line.LayoutID;
				polyline.LayerID = line.LayerID;
				polyline.PenColor = line.PenColor;
				polyline.PenWidth = line.PenWidth;
				polyline.PenPattern = line.PenPattern;
				polyline.Paint = PaintFlags.PAINTFLAGS_EMPTY;
				polyline.Closed = false;
			}
			else if (entity.EntityName == "円")
			{
				Circle circle = (Circle)entity;
				// A full circle gets divideCount points at step/divideCount*360. No point is added
				// at 360, which would repeat the first, and the result is marked Closed instead.
				// Example: divideCount 4 gives the angles 0, 90, 180 and 270.
				double divideCount = Calc.GetDivideCount(this.seidoArcDivide, circle.Radius, 360);
				int pointIndex = 0;
				if (0 < divideCount)
				{
					double step = 0;
					do
					{
						Point point = circle[step / divideCount * 360];
						polyline.Add(point);
						pointIndex = pointIndex + 1;
						step = pointIndex;
					}
					while (step < divideCount);
				}
				polyline.ViewportName = circle.ViewportName;
				polyline.LayoutID = circle.LayoutID;
				polyline.LayerID = circle.LayerID;
				polyline.PenColor = circle.PenColor;
				polyline.PenWidth = circle.PenWidth;
				polyline.PenPattern = circle.PenPattern;
				polyline.Paint = PaintFlags.PAINTFLAGS_EMPTY;
				polyline.Closed = true;
			}
			else if (entity.EntityName == "円弧")
			{
				Arc arc = (Arc)entity;
				// Arcs include both ends, giving divideCount + 1 points from StartAngle to
				// StartAngle + SweepAngle. Example: StartAngle 0, SweepAngle 90 and divideCount 4
				// give 0, 22.5, 45, 67.5 and 90.
				double divideCount = Calc.GetDivideCount(this.seidoArcDivide, arc.Radius, arc.SweepAngle);
				int pointIndex = 0;
				if (0 <= divideCount)
				{
					double step = 0;
					do
					{
						double sweep = arc.SweepAngle * (step / divideCount);
						Point point = arc[arc.StartAngle + sweep];
						polyline.Add(point);
						pointIndex = pointIndex + 1;
						step = pointIndex;
					}
					while (step <= divideCount);
				}
				polyline.ViewportName = arc.ViewportName;
				polyline.LayoutID = arc.LayoutID;
				polyline.LayerID = arc.LayerID;
				polyline.PenColor = arc.PenColor;
				polyline.PenWidth = arc.PenWidth;
				polyline.PenPattern = arc.PenPattern;
				polyline.Paint = PaintFlags.PAINTFLAGS_EMPTY;
				polyline.Closed = false;
			}
			else if (entity.EntityName == "楕円")
			{
				Ellipse ellipse = (Ellipse)entity;
				// The sum of both radii is passed as the size from which the division count is
				// derived.
				double radiusSum = (double)ellipse.RadiusX + (double)ellipse.RadiusY;
				double divideCount = Calc.GetDivideCount(this.seidoArcDivide, radiusSum, 360);
				int pointIndex = 0;
				if (0 < divideCount)
				{
					double step = 0;
					do
					{
						Point point = ellipse.get_OnLineCircumPoint(step / divideCount * 360);
						polyline.Add(point);
						pointIndex = pointIndex + 1;
						step = pointIndex;
					}
					while (step < divideCount);
				}
				polyline.ViewportName = ellipse.ViewportName;
				polyline.LayoutID = ellipse.LayoutID;
				polyline.LayerID = ellipse.LayerID;
				polyline.PenColor = ellipse.PenColor;
				polyline.PenWidth = ellipse.PenWidth;
				polyline.PenPattern = ellipse.PenPattern;
				polyline.Paint = PaintFlags.PAINTFLAGS_EMPTY;
				polyline.Closed = true;
			}
			else if (entity.EntityName == "楕円弧")
			{
				EllipseArc ellipseArc = (EllipseArc)entity;
				double radiusSum = ellipseArc.RadiusX + (double)ellipseArc.RadiusY;
				// Uses the same inclusive sampling as the arc, through the ellipse arc's indexer.
				double divideCount = Calc.GetDivideCount(this.seidoArcDivide, radiusSum, ellipseArc.SweepAngle);
				int pointIndex = 0;
				if (0 <= divideCount)
				{
					double step = 0;
					do
					{
						double sweep = ellipseArc.SweepAngle * (step / divideCount);
						Point point = ellipseArc[ellipseArc.StartAngle + sweep];
						polyline.Add(point);
						pointIndex = pointIndex + 1;
						step = pointIndex;
					}
					while (step <= divideCount);
				}
				polyline.ViewportName = ellipseArc.ViewportName;
				polyline.LayoutID = ellipseArc.LayoutID;
				polyline.LayerID = ellipseArc.LayerID;
				polyline.PenColor = ellipseArc.PenColor;
				polyline.PenWidth = ellipseArc.PenWidth;
				polyline.PenPattern = ellipseArc.PenPattern;
				polyline.Paint = PaintFlags.PAINTFLAGS_EMPTY;
				polyline.Closed = false;
			}
			this.deleteEntitys.Add(entity);
			return polyline;
		}

		/// <summary>
		/// When the panel's LineOnly is set, only lines and polylines are eligible; otherwise
		/// circles, arcs, ellipses and ellipse arcs are too. In both cases the PenWidth parameter
		/// must read exactly "0".
		/// </summary>
		private bool IsSelectingEntity(DbEntity entity)
		{
			bool kindAccepted;
			string parameter = "";
			if (!this.panel.LineOnly)
			{
				kindAccepted = (entity.EntityName == "線" || entity.EntityName == "円" || entity.EntityName == "円弧" || entity.EntityName == "楕円" || entity.EntityName == "楕円弧" ? true : entity.EntityName == "ポリライン");
			}
			else
			{
				kindAccepted = (entity.EntityName == "線" ? true : entity.EntityName == "ポリライン");
			}
			if (kindAccepted && entity.GetParameter("PenWidth", ref parameter) && parameter == "0")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// With a null map, PenColor is reset to 0. With a map, only entities whose PenColor is 0
		/// get a colour from a per-layer counter. The counter starts at 2 and is advanced before
		/// use: by 1 below 10 and by 10 from 10 on, 7 jumps to 10, and values from 250 on wrap to
		/// 3. Entities on one layer thus get 3, 4, 5, 6, 10, 20, …, 240, then 3 again.
		/// </summary>
		public void SetPenColor(Dictionary<uint, int> layerIDToPenColor, DbEntity entity)
		{
			if (entity is CommonEntity)
			{
				if (layerIDToPenColor == null)
				{
					((CommonEntity)entity).PenColor = 0;
					return;
				}
				if (((CommonEntity)entity).PenColor != 0)
				{
					return;
				}
				if (!layerIDToPenColor.ContainsKey(((CommonEntity)entity).LayerID))
				{
					layerIDToPenColor.Add(((CommonEntity)entity).LayerID, 2);
				}
				if (layerIDToPenColor[((CommonEntity)entity).LayerID] >= 10)
				{
					int item = layerIDToPenColor[((CommonEntity)entity).LayerID] + 10;
					layerIDToPenColor[((CommonEntity)entity).LayerID] = item;
				}
				else
				{
					int item1 = layerIDToPenColor[((CommonEntity)entity).LayerID] + 1;
					layerIDToPenColor[((CommonEntity)entity).LayerID] = item1;
				}
				if (layerIDToPenColor[((CommonEntity)entity).LayerID] == 7)
				{
					layerIDToPenColor[((CommonEntity)entity).LayerID] = 10;
				}
				if (layerIDToPenColor[((CommonEntity)entity).LayerID] >= 250)
				{
					layerIDToPenColor[((CommonEntity)entity).LayerID] = 3;
				}
				((CommonEntity)entity).PenColor = (short)layerIDToPenColor[((CommonEntity)entity).LayerID];
			}
		}

		/// <summary>
		/// Commits the work: queued source entities are deleted before the pending updates are
		/// flushed and the rubber band is redrawn. Then both list views, the grouped entities and
		/// the delete queue are reset for the next run.
		/// </summary>
		public void AdjustConnectPanel_ButtonOKClick(object sender, EventArgs e)
		{
			List<DbEntity>.Enumerator enumerator = this.deleteEntitys.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					enumerator.Current.Delete();
				}
				while (enumerator.MoveNext());
			}
			this.selectItemEntity.Clear();
			base.FlushUpdateEntities();
			base.SetRedrawRubber();
			this.panel.listViewBeforeClearItem();
			this.panel.listViewAfterClearItem();
			this.types.Clear();
			this.deleteEntitys.Clear();
		}

		/// <summary>
		/// Rebuilds types from every entity that FindEntities returns and that passes
		/// IsSelectingEntity, grouped by EntityName, then runs StartAdjust and commits through the
		/// OK handler.
		/// </summary>
		public void AdjustConnectPanel_ButtonSelectAllClick(object sender, EventArgs e)
		{
			DbEntity current;
			List<DbEntity> dbEntities;
			this.panel.listViewBeforeClearItem();
			this.panel.listViewAfterClearItem();
			this.types.Clear();
			Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator = base.FindEntities().Values.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					current = enumerator.Current;
					if (!this.IsSelectingEntity(current))
					{
						continue;
					}
					if (this.types.ContainsKey(current.EntityName))
					{
						dbEntities = this.types[current.EntityName];
					}
					else
					{
						dbEntities = new List<DbEntity>();
						this.types.Add(current.EntityName, dbEntities);
					}
					dbEntities.Add(current);
				}
				while (enumerator.MoveNext());
			}
			this.StartAdjust();
			this.AdjustConnectPanel_ButtonOKClick(this, null);
		}

		/// <summary>
		/// Changing the option cancels uncommitted edits and drops all collected state, the
		/// selection included, so nothing gathered before the change is kept.
		/// </summary>
		public void AdjustConnectPanel_CheckBoxPolylineCheckedChanged(object sender, EventArgs e)
		{
			base.CancelUpdateEntities();
			this.panel.listViewBeforeClearItem();
			this.panel.listViewAfterClearItem();
			this.types.Clear();
			this.deleteEntitys.Clear();
			this.selectItemEntity.Clear();
		}

		/// <summary>
		/// Resets PenColor to 0 on every eligible entity by calling SetPenColor without a map.
		/// Pending updates are cancelled and the delete queue is emptied first, so the closing OK
		/// call deletes nothing.
		/// </summary>
		public void AdjustConnectPanel_ButtonLayerPenColorClick(object sender, EventArgs e)
		{
			DbEntity current;
			base.CancelUpdateEntities();
			this.deleteEntitys.Clear();
			Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator = base.FindEntities().Values.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					current = enumerator.Current;
					if (!this.IsSelectingEntity(current))
					{
						continue;
					}
					this.SetPenColor(null, current);
				}
				while (enumerator.MoveNext());
			}
			this.AdjustConnectPanel_ButtonOKClick(this, null);
		}
	}
}
