/*
 * Implements a command that trims or extends two picked architectural members so they meet: a wall
 * with a wall or pillar, or a beam with a beam or pillar. OnCommandStatus and OnSelectingEntity
 * filter the candidates. Once two are picked, OnSelectChangedEntity runs TrimmingEntities between
 * a cancel and a flush of entity updates, then clears the selection. Each pair routine builds the
 * members' axis lines and finds where they meet. It then uses IsTrimmingEnd to choose the side
 * each member keeps, and rewrites the member from the segment MakeTrimmingLine builds: base point
 * at the segment's middle, length or breadth equal to the segment's length. With a preselection
 * the command trims once and ends; otherwise it keeps taking pairs until Enter with an empty
 * selection or Back.
 */
using System;
using System.Linq;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Entities;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture
{
	public partial class Trimming : Command
	{
		public Trimming()
		{
			EnabledUpdateAutoEnvelope = true;
			EnabledUpdateAutoEnvelopeInEdit = true;
		}

		/// <summary>
		/// Enabled with nothing selected, or with exactly two members that OnSelectingEntity would
		/// also accept as a pair. Types are compared exactly, so subclasses of AWall, ABeam or
		/// APillar do not count, and one selected member or three or more disable the command.
		/// </summary>
		public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = false;
			if (selectEntity.Count <= 0 || (selectEntity.Count == 2
				&& (selectEntity[0].Entity.GetType() == typeof(AWall) || selectEntity[0].Entity.GetType() == typeof(ABeam) || selectEntity[0].Entity.GetType() == typeof(APillar))
				&& (selectEntity[1].Entity.GetType() == typeof(AWall) || selectEntity[1].Entity.GetType() == typeof(ABeam) || selectEntity[1].Entity.GetType() == typeof(APillar))
				&& (selectEntity[0].Entity.GetType() != typeof(AWall) || (selectEntity[0].Entity as AWall).Type != AWall.WallType.Lower)
				&& (selectEntity[1].Entity.GetType() != typeof(AWall) || (selectEntity[1].Entity as AWall).Type != AWall.WallType.Lower)
				&& (selectEntity[0].Entity.GetType() != typeof(ABeam) || (selectEntity[0].Entity as ABeam).Type != ABeam.BeamType.Virtual)
				&& (selectEntity[1].Entity.GetType() != typeof(ABeam) || (selectEntity[1].Entity as ABeam).Type != ABeam.BeamType.Virtual)
				&& (selectEntity[0].Entity.GetType() != typeof(APillar) || selectEntity[1].Entity.GetType() != typeof(APillar))
				&& (selectEntity[0].Entity.GetType() != typeof(AWall) || selectEntity[1].Entity.GetType() != typeof(ABeam))
				&& (selectEntity[0].Entity.GetType() != typeof(ABeam) || selectEntity[1].Entity.GetType() != typeof(AWall))))
			{
				status.Enabled = true;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			bool objectStart;
			if (selectEntity.Count <= 0)
			{
				objectStart = false;
			}
			else
			{
				objectStart = true;
			}
			// ObjectStart records whether members were already selected when the command began;
			// OnEnd and OnSelectChangedEntity use it to decide whether to clear the selection and
			// whether to end after one trim.
			ObjectStart = objectStart;
			this.selectEntity = selectEntity;
			return true;
		}

		public override void OnStart()
		{
			base.OperationMessage = "Select two beams, walls, and columns to fillet.";
			base.SelectItem = this.selectEntity;
		}

		public override void OnEnd()
		{
			// A selection the command started with is not cleared here.
			if (!ObjectStart)
			{
				selectEntity.Clear();
			}
		}

		public override void OnEnter()
		{
			// Enter finishes the command only when no member is pending; OnEnterStatus disables
			// Enter while one is picked.
			if (selectEntity.Count == 0)
			{
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			bool enabled;
			if (selectEntity.Count == 0)
			{
				enabled = true;
			}
			else
			{
				enabled = false;
			}
			status.Enabled = enabled;
		}

		public override void OnBack()
		{
			// Back undoes while FlushCount is above zero and ends the command once it is zero.
			if (base.FlushCount > 0)
			{
				Undo();
				return;
			}
			CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnSelectChangedEntity()
		{
			// Nothing happens until the second member is picked.
			if (selectEntity.Count < 2)
			{
				return;
			}
			// Pending updates are dropped before trimming, so the flush afterwards carries the
			// changes TrimmingEntities made.
			base.CancelUpdateEntities();
			TrimmingEntities();
			base.FlushUpdateEntities();
			// Clearing lets the next pair be picked; with a preselection the command ends instead.
			selectEntity.Clear();
			if (ObjectStart)
			{
				CommandEnd();
			}
			return;
		}

		/// <summary>
		/// Admits walls, beams and pillars except lower walls and virtual beams. It then rejects a
		/// second pick that would form a pillar-pillar or wall-beam pair, so TrimmingEntities only
		/// sees pairs it handles.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if (entity.GetType() != typeof(AWall) && entity.GetType() != typeof(ABeam) && entity.GetType() != typeof(APillar))
			{
				return false;
			}
			if (entity.GetType() == typeof(AWall) && (entity as AWall).Type == AWall.WallType.Lower)
			{
				return false;
			}
			if (entity.GetType() == typeof(ABeam) && (entity as ABeam).Type == ABeam.BeamType.Virtual)
			{
				return false;
			}
			if (selectEntity.Count == 1 && selectEntity[0].Entity.GetType() == typeof(APillar) && entity.GetType() == typeof(APillar))
			{
				return false;
			}
			if (selectEntity.Count == 1 && selectEntity[0].Entity.GetType() == typeof(AWall) && entity.GetType() == typeof(ABeam))
			{
				return false;
			}
			if (selectEntity.Count == 1 && selectEntity[0].Entity.GetType() == typeof(ABeam) && entity.GetType() == typeof(AWall))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Finds where the two walls' faces meet, so the walls can close the corner past their axis
		/// crossing. The lines arrive running from cut end to kept end, since TrimmingWallWall
		/// swaps them; false tells the caller to keep the axis crossing.
		/// </summary>
		protected bool GetWallTrimPoint(Point p0S, Point p0E, double thickness0, Point p1S, Point p1E, double thickness1, ref Point trimPoint)
		{
			Point left = p0E - p0S;
			Point left2 = left.UnitVectorXY();
			Point right = p1E - p1S;
			Point right2 = right.UnitVectorXY();
			// Parallel walls have no corner.
			if (left2.IsParallelXY(right2))
			{
				return false;
			}
			Point zvector = Point.ZVector;
			Point left3 = Point.Cross(left2, zvector);
			Point left4 = left3.UnitVectorXY();
			Point zvector2 = Point.ZVector;
			Point left5 = Point.Cross(right2, zvector2);
			Point left6 = left5.UnitVectorXY();
			// Unless the walls are perpendicular, the distance between the unit directions is
			// compared with the X-to-Y distance, the square root of 2, which is their distance at
			// exactly 90 degrees. Directions under 90 degrees apart give no face corner: (1,0) and
			// (0.8,0.6) are 0.63 apart, under 1.41, so false.
			if (!left4.IsParallelXY(right2))
			{
				Point yvector = Point.YVector;
				Point xvector = Point.XVector;
				if (left2.DistanceXY(right2) < xvector.DistanceXY(yvector))
				{
					return false;
				}
			}
			// Each normal is flipped so it does not point along the other wall's direction, making
			// the offset lines the faces on the side away from the other wall's kept part.
			if (Point.ComponentsOfVector(right2, left4) > 0.0)
			{
				left4 = -left4;
			}
			if (Point.ComponentsOfVector(left2, left6) > 0.0)
			{
				left6 = -left6;
			}
			// Each axis is shifted by half its wall's thickness; a thickness of 100 moves it 50
			// along the normal.
			Point point = left4 * thickness0 * 0.5;
			Point end = p0E + point;
			Point start = p0S + point;
			Line line = new Line(start, end);
			point = left6 * thickness1 * 0.5;
			Point end2 = p1E + point;
			Point start2 = p1S + point;
			Line line2 = new Line(start2, end2);
			Point left7 = new Point();
			bool result;
			if (!line.GetCrossPointXY(line2.S, line2.E, ref left7))
			{
				result = false;
			}
			else
			{
				// The face crossing is used only if IsTrimCrossPoint accepts it for both face
				// lines.
				if (!IsTrimCrossPoint(line, left7) || !IsTrimCrossPoint(line2, left7))
				{
					return false;
				}
				trimPoint = left7;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Accepts a point that IsOnLineXY finds on the line. Otherwise it accepts the point only
		/// when the direction from S to it has a negative component along the line's vector, that
		/// is, the point lies behind S.
		/// </summary>
		protected bool IsTrimCrossPoint(Line line, Point crossPoint)
		{
			if (line.IsOnLineXY(crossPoint))
			{
				return true;
			}
			Point vector = line.Vector;
			Point left = crossPoint - line.S;
			Point left2 = left.UnitVectorXY();
			return left2.ComponentsOfVector(vector) < 0.0;
		}

		/// <summary>
		/// The wall axis runs from LeftPointOfLower to RightPointOfLower; the wall routines rebuild
		/// the wall from a part of this line.
		/// </summary>
		protected Line GetWallLine(AWall aWall)
		{
			Line result = default(Line);
			Point collection = aWall.LeftPointOfLower;
			result.S = collection;
			Point collection2 = aWall.RightPointOfLower;
			result.E = collection2;
			return result;
		}

		/// <summary>
		/// The beam axis is centred on BasePoint and reaches half of Length each way along Vector.
		/// For example, base (0,0), vector (1,0) and length 10 give S (-5,0) and E (5,0); setting
		/// BasePoint to a segment's middle and Length to its length reverses this.
		/// </summary>
		protected Line GetBeamLine(ABeam aBeam)
		{
			Line result = default(Line);
			Point left = aBeam.Vector * aBeam.Length * 0.5;
			Point right = aBeam.BasePoint - left;
			result.S = right;
			Point left2 = aBeam.Vector * aBeam.Length * 0.5;
			Point right2 = aBeam.BasePoint + left2;
			result.E = right2;
			return result;
		}

		/// <summary>
		/// True means the part toward endPoint beyond the cross point is cut and the start side
		/// kept; false means the start side is cut. A cross point at or before startPoint, or at or
		/// past endPoint, means extension, so the side reaching toward it is kept.
		/// </summary>
		protected bool IsTrimmingEnd(Point startPoint, Point endPoint, Point crossPoint, Point selectPoint, SelectedEntity.SelectMethod method)
		{
			double projectInterpolaterXY = Line.GetProjectInterpolaterXY(startPoint, crossPoint, selectPoint);
			double projectInterpolaterXY2 = Line.GetProjectInterpolaterXY(startPoint, endPoint, crossPoint);
			bool result;
			// A window pick gives no single pick point, so with the cross point inside the member
			// the longer part is kept: at parameter 0.3 the start side is cut, at 0.7 the end
			// side.
			if (method == SelectedEntity.SelectMethod.Window && projectInterpolaterXY2 > 0.0 && projectInterpolaterXY2 < 1.0)
			{
				if (projectInterpolaterXY2 < 0.5)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else if (projectInterpolaterXY2 <= 0.0)
			{
				result = false;
			}
			else if (projectInterpolaterXY2 >= 1.0)
			{
				result = true;
			}
			else if (projectInterpolaterXY > 1.0)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		protected Line MakeTrimmingLine(Point start, Point end, Point cross, bool isTrimmingEnd)
		{
			// The cross point is projected onto the axis first, so the kept segment stays on the
			// member's line even when the cross point lies off it.
			Point point = Line.ProjectXY(start, end, cross);
			Line result = default(Line);
			if (isTrimmingEnd)
			{
				result.S = start;
				result.E = point;
			}
			else
			{
				result.S = point;
				result.E = end;
			}
			return result;
		}

		protected void TrimmingWallWall(AWall aWall0, Point selectPoint0, AWall aWall1, Point selectPoint1, Viewport viewport, SelectedEntity.SelectMethod method)
		{
			if (aWall0 != null)
			{
				if (aWall1 != null)
				{
					if (viewport != null)
					{
						Line wallLine = GetWallLine(aWall0);
						Line wallLine2 = GetWallLine(aWall1);
						Point left = default(Point);
						// Axis lines that give no crossing leave both walls unchanged.
						if (!Line.GetCrossPointXY(wallLine.S, wallLine.E, wallLine2.S, wallLine2.E, ref left))
						{
							return;
						}
						// Each pick point is mapped with Plane.Project using the wall's base
						// point, its YVector and the viewport normal, so picks from any view are
						// compared on the wall.
						Point normal = viewport.Normal;
						Point yvector = aWall0.YVector;
						Point right = Plane.Project(aWall0.BasePoint, yvector, selectPoint0, normal);
						bool firstTrimsEnd = IsTrimmingEnd(wallLine.S, wallLine.E, left, right, method);
						Line startToCrossLine = MakeTrimmingLine(wallLine.S, wallLine.E, left, firstTrimsEnd);
						normal = viewport.Normal;
						yvector = aWall1.YVector;
						Point left2 = Plane.Project(aWall1.BasePoint, yvector, selectPoint1, normal);
						bool secondTrimsEnd = IsTrimmingEnd(wallLine2.S, wallLine2.E, left, left2, method);
						Line endToCrossLine = MakeTrimmingLine(wallLine2.S, wallLine2.E, left, secondTrimsEnd);
						// Swapping makes each line run from its cut end to its kept end, the
						// orientation GetWallTrimPoint expects, which is why both segments below
						// are built with false.
						if (firstTrimsEnd)
						{
							wallLine.Swap();
						}
						if (secondTrimsEnd)
						{
							wallLine2.Swap();
						}
						Point left3 = new Point();
						if (GetWallTrimPoint(wallLine.S, wallLine.E, aWall0.ThicknessOfWall, wallLine2.S, wallLine2.E, aWall1.ThicknessOfWall, ref left3))
						{
							startToCrossLine = MakeTrimmingLine(wallLine.S, wallLine.E, left3, false);
							endToCrossLine = MakeTrimmingLine(wallLine2.S, wallLine2.E, left3, false);
						}
						// Both lengths are checked before either wall changes, so a short result
						// leaves both walls as they were.
						if (IsUnderMiniLengthWall(startToCrossLine.Length()) || IsUnderMiniLengthWall(endToCrossLine.Length()))
						{
							Message.Error("Wall width cannot be less than 1mm.");
							return;
						}
						// The wall is rebuilt from the segment: base point at its middle, breadth
						// equal to its length.
						Point middle = startToCrossLine.Middle;
						aWall0.BasePoint = middle;
						aWall0.BreadthOfWall = startToCrossLine.Length();
						middle = endToCrossLine.Middle;
						aWall1.BasePoint = middle;
						aWall1.BreadthOfWall = endToCrossLine.Length();
					}
				}
			}
		}

		protected void TrimmingWallPillar(AWall aWall, Point selectPoint0, APillar aPillar, Viewport viewport, SelectedEntity.SelectMethod method)
		{
			if (aWall != null)
			{
				if (aPillar != null)
				{
					if (viewport != null)
					{
						Line wallLine = GetWallLine(aWall);
						Point left = default(Point);
						Point basePoint = aPillar.BasePoint;
						// The wall is cut or extended to the pillar's base point projected onto
						// its axis; the pillar itself is not changed.
						left = Line.ProjectXY(wallLine.S, wallLine.E, basePoint);
						Point normal = viewport.Normal;
						Point yvector = aWall.YVector;
						Point right = Plane.Project(aWall.BasePoint, yvector, selectPoint0, normal);
						bool trimsEnd = IsTrimmingEnd(wallLine.S, wallLine.E, left, right, method);
						Line startToCrossLine = MakeTrimmingLine(wallLine.S, wallLine.E, left, trimsEnd);
						if (IsUnderMiniLengthWall(startToCrossLine.Length()))
						{
							Message.Error("Wall width cannot be less than 1mm.");
							return;
						}
						Point middle = startToCrossLine.Middle;
						aWall.BasePoint = middle;
						aWall.BreadthOfWall = startToCrossLine.Length();
					}
				}
			}
		}

		protected void TrimmingBeamBeam(ABeam aBeam0, Point selectPoint0, ABeam aBeam1, Point selectPoint1, Viewport viewport, SelectedEntity.SelectMethod method)
		{
			if (aBeam0 != null)
			{
				if (aBeam1 != null)
				{
					if (viewport != null)
					{
						// Beams follow the wall steps on their axes with no thickness correction,
						// so they meet at the axis crossing.
						Line beamLine = GetBeamLine(aBeam0);
						Line beamLine2 = GetBeamLine(aBeam1);
						Point left = default(Point);
						if (!Line.GetCrossPointXY(beamLine.S, beamLine.E, beamLine2.S, beamLine2.E, ref left))
						{
							return;
						}
						Point normal = viewport.Normal;
						Point yvector = aBeam0.YVector;
						Point right = Plane.Project(aBeam0.BasePoint, yvector, selectPoint0, normal);
						bool firstTrimsEnd = IsTrimmingEnd(beamLine.S, beamLine.E, left, right, method);
						Line startToCrossLine = MakeTrimmingLine(beamLine.S, beamLine.E, left, firstTrimsEnd);
						normal = viewport.Normal;
						yvector = aBeam1.YVector;
						Point left2 = Plane.Project(aBeam1.BasePoint, yvector, selectPoint1, normal);
						bool secondTrimsEnd = IsTrimmingEnd(beamLine2.S, beamLine2.E, left, left2, method);
						Line endToCrossLine = MakeTrimmingLine(beamLine2.S, beamLine2.E, left, secondTrimsEnd);
						// Both lengths are checked before either beam changes.
						if (IsUnderMiniLengthBeam(startToCrossLine.Length()) || IsUnderMiniLengthBeam(endToCrossLine.Length()))
						{
							Message.Error("Beam length cannot be 0mm.");
							return;
						}
						Point middle = startToCrossLine.Middle;
						aBeam0.BasePoint = middle;
						aBeam0.Length = startToCrossLine.Length();
						middle = endToCrossLine.Middle;
						aBeam1.BasePoint = middle;
						aBeam1.Length = endToCrossLine.Length();
					}
				}
			}
		}

		protected void TrimmingBeamPillar(ABeam aBeam, Point selectPoint0, APillar aPillar, Viewport viewport, SelectedEntity.SelectMethod method)
		{
			if (aBeam != null)
			{
				if (aPillar != null)
				{
					if (viewport != null)
					{
						Line beamLine = GetBeamLine(aBeam);
						Point left = default(Point);
						Point basePoint = aPillar.BasePoint;
						// The beam is cut or extended to the pillar's base point projected onto
						// its axis, leaving the pillar unchanged.
						left = Line.ProjectXY(beamLine.S, beamLine.E, basePoint);
						Point normal = viewport.Normal;
						Point yvector = aBeam.YVector;
						Point right = Plane.Project(aBeam.BasePoint, yvector, selectPoint0, normal);
						bool trimsEnd = IsTrimmingEnd(beamLine.S, beamLine.E, left, right, method);
						Line startToCrossLine = MakeTrimmingLine(beamLine.S, beamLine.E, left, trimsEnd);
						if (IsUnderMiniLengthBeam(startToCrossLine.Length()))
						{
							Message.Error("Beam length cannot be 0mm.");
							return;
						}
						Point middle = startToCrossLine.Middle;
						aBeam.BasePoint = middle;
						aBeam.Length = startToCrossLine.Length();
					}
				}
			}
		}

		/// <summary>
		/// Trims the two picked members against each other: a wall with a wall or a pillar, a beam
		/// with a beam or a pillar, in whichever order they were picked (OnSelectingEntity admits
		/// no other pair). The second pick's viewport and selection method apply.
		/// </summary>
		protected void TrimmingEntities()
		{
			SelectedEntity s0 = selectEntity[0];
			SelectedEntity s1 = selectEntity[1];
			Viewport viewport = s1.Viewport;
			SelectedEntity.SelectMethod method = s1.Method;
			// A pillar picked first is moved to second place, so s0 holds the wall or beam; the
			// viewport and method were read from the second pick before this swap.
			if (s0.Entity is APillar)
			{
				SelectedEntity s = s0;
				s0 = s1;
				s1 = s;
			}
			if (s0.Entity is AWall aWall0)
			{
				if (s1.Entity is AWall aWall1)
				{
					TrimmingWallWall(aWall0, s0.SelectPoint, aWall1, s1.SelectPoint, viewport, method);
				}
				else if (s1.Entity is APillar aPillar)
				{
					TrimmingWallPillar(aWall0, s0.SelectPoint, aPillar, viewport, method);
				}
			}
			else if (s0.Entity is ABeam aBeam0)
			{
				if (s1.Entity is ABeam aBeam1)
				{
					TrimmingBeamBeam(aBeam0, s0.SelectPoint, aBeam1, s1.SelectPoint, viewport, method);
				}
				else if (s1.Entity is APillar aPillar)
				{
					TrimmingBeamPillar(aBeam0, s0.SelectPoint, aPillar, viewport, method);
				}
			}
		}

		protected bool IsUnderMiniLengthWall(double length)
		{
			// Under 1.0 is too short for a wall: 0.5 is rejected, 1.0 passes.
			if (length < 1.0)
			{
				return true;
			}
			return false;
		}

		protected bool IsUnderMiniLengthBeam(double length)
		{
			// Beams only need 0.01 or more.
			if (length < 0.01)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The selection handed to OnInitialize; OnStart passes it to the base as SelectItem, and
		/// it holds the current picks until a trim clears it.
		/// </summary>
		protected SelectEntity selectEntity;
	}
}
