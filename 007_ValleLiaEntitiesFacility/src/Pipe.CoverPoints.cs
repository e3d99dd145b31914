/*
 * Manages the pipe's cover areas and a set of query helpers. New or moved UBpenet covers are
 * written to CoverList only after a duplicate check. That check first tests whether the point lies
 * on the segment between chained items 1 and 2; on single-line views this segment is trimmed to
 * the single-line edge. Off the segment, it compares against the middle of the adjacent bend arc,
 * which GetBendmidPoint finds from the bend route. The remaining methods answer lookups or build
 * strings and values: cover points and indices, parameter names for a search point, move-tracker
 * commands, sizing checks against settings, IFC shape ids and aggregate option rows. Methods that
 * change the cover list or properties call Backup first.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Arc = ValleLia.Math.Arc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		/// <summary>
		/// Returns false without touching the list when an equal UBpenet cover is already present.
		/// Otherwise it adds a new UBpenet cover built from point, length, partsID and mode.
		/// midPoint is used only by the duplicate check and is not stored.
		/// </summary>
		public bool AddCoverListUBpenet(Point point, Point midPoint, double length, Tools.PartsID partsID, VecterMode mode, IDrawingSurface drawingSurface)
		{
			if (this.ContainsCoverListUBpenet(point, midPoint, length, partsID, mode, drawingSurface))
			{
				return false;
			}
			// Backup runs before the list is created or changed, so it sees the state before the
			// add.
			this.Backup();
			// The list is created lazily on the first add. Every reader in this file treats a null
			// list the same as an empty one.
			if (this.CoverList == null)
			{
				this.coverList = new CoverAreaList();
			}
			// The cover is added together with the pipe's current Vector, not with midPoint.
			this.CoverList.Add(this.Vector, new CoverArea(point, length, partsID, mode, CoverArea.CoverAreaType.UBpenet));
			// KeepAlive keeps this pipe reachable until the method has finished with it. The same
			// call appears before most returns in this file.
			GC.KeepAlive((object)this);
			return true;
		}

		/// <summary>
		/// With pointCheck, the looser point-only check runs first: any UBpenet near point, or a
		/// bend-middle match, rejects the add. The full field-by-field check then runs in the other
		/// overload.
		/// </summary>
		public bool AddCoverListUBpenet(Point point, Point midPoint, double length, Tools.PartsID partsID, VecterMode mode, bool pointCheck, IDrawingSurface drawingSurface)
		{
			if (pointCheck && this.ContainsCoverListUBpenet(point, midPoint, drawingSurface))
			{
				return false;
			}
			return this.AddCoverListUBpenet(point, midPoint, length, partsID, mode, drawingSurface);
		}

		/// <summary>
		/// Moves or resizes the UBpenet cover at index while keeping its PartsID and Mode. It does
		/// nothing and returns false when the slot is null, is not UBpenet, has the same point and
		/// length, or an equal cover already exists.
		/// </summary>
		public bool ReplaceCoverListUBpenet(int index, Point point, Point midPoint, double length, IDrawingSurface drawingSurface)
		{
			if (this.CoverList == null)
			{
				return false;
			}
			CoverArea coverArea = this.CoverList[index];
			if (coverArea != null && (!coverArea.IsEqual(point) || coverArea.Length != length) && coverArea.type == CoverArea.CoverAreaType.UBpenet && !this.ContainsCoverListUBpenet(point, midPoint, length, coverArea.PartsID, coverArea.Mode, drawingSurface))
			{
				this.Backup();
				// The entry is removed and re-added through Add rather than overwritten in place,
				// so its index afterwards depends on where Add places it.
				this.CoverList.RemoveAt(index);
				Point vector = this.Vector;
				CoverArea.CoverAreaType type = coverArea.type;
				this.CoverList.Add(vector, new CoverArea(point, length, coverArea.PartsID, coverArea.Mode, type));
				GC.KeepAlive((object)this);
				return true;
			}
			return false;
		}

		public bool ReplaceCoverListUBpenet(int index, Point point, Point midPoint, double length, bool pointCheck, IDrawingSurface drawingSurface)
		{
			if (pointCheck && this.ContainsCoverListUBpenet(point, midPoint, drawingSurface))
			{
				return false;
			}
			return this.ReplaceCoverListUBpenet(index, point, midPoint, length, drawingSurface);
		}

		/// <summary>
		/// Like the overload above, but the cover keeps its stored Length. It is replaced only when
		/// the point actually changes.
		/// </summary>
		public bool ReplaceCoverListUBpenet(int index, Point point, Point midPoint, IDrawingSurface drawingSurface)
		{
			if (this.CoverList == null)
			{
				return false;
			}
			CoverArea coverArea = this.CoverList[index];
			if (coverArea != null && !coverArea.IsEqual(point) && coverArea.type == CoverArea.CoverAreaType.UBpenet && !this.ContainsCoverListUBpenet(point, midPoint, coverArea.Length, coverArea.PartsID, coverArea.Mode, drawingSurface))
			{
				this.Backup();
				this.CoverList.RemoveAt(index);
				Point vector = this.Vector;
				CoverArea.CoverAreaType type = coverArea.type;
				this.CoverList.Add(vector, new CoverArea(point, coverArea.Length, coverArea.PartsID, coverArea.Mode, type));
				GC.KeepAlive((object)this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The pointCheck variant applies the point-only duplicate test before delegating.
		/// </summary>
		public bool ReplaceCoverListUBpenet(int index, Point point, Point midPoint, bool pointCheck, IDrawingSurface drawingSurface)
		{
			if (pointCheck && this.ContainsCoverListUBpenet(point, midPoint, drawingSurface))
			{
				return false;
			}
			return this.ReplaceCoverListUBpenet(index, point, midPoint, drawingSurface);
		}

		/// <summary>
		/// Point-only duplicate test. If point lies on the pipe segment, any UBpenet cover near
		/// point counts as a match. Otherwise each cover stored off the segment is mapped to its
		/// bend middle, and that middle is compared with midPoint.
		/// </summary>
		public bool ContainsCoverListUBpenet(Point point, Point midPoint, IDrawingSurface drawingSurface)
		{
			bool onLine = false;
			if (this.CoverList == null || this.CoverList.Count == 0)
			{
				GC.KeepAlive((object)this);
				return false;
			}
			// When chained item 1 or 2 is missing, both ends keep their default values and onLine
			// stays false, so only the bend-middle branch can run.
			Point point1 = new Point();
			Point point2 = new Point();
			if (this.get_ChainedItem(1) != null)
			{
				point1 = this.get_ChainedItem(1).Point;
				if (this.get_ChainedItem(2) != null)
				{
					point2 = this.get_ChainedItem(2).Point;
					// In single-line depiction the segment ends are replaced by the single-line
					// edge points before the on-line test.
					if (this.canSingleDepiction(drawingSurface))
					{
						GetPolypipeSingleLineEdge(ref point1, ref point2, drawingSurface);
					}
					if (Line.IsOnLine(point1, point2, point))
					{
						onLine = true;
					}
				}
			}
			bool found = false;
			if (onLine)
			{
				foreach (CoverArea cover in this.CoverList.Covers)
				{
					Point point3 = cover.Point;
					if (point.IsNear(point3) && cover.type == CoverArea.CoverAreaType.UBpenet)
					{
						found = true;
						break;
					}
				}
			}
			else
			{
				foreach (CoverArea cover in this.CoverList.Covers)
				{
					Point point3 = cover.Point;
					// Covers lying on the segment are skipped here, because only off-line covers
					// can belong to a bend.
					if (!Line.IsOnLine(point1, point2, point3))
					{
						Point point4 = cover.Point;
						// GetBendmidPoint rewrites point4 in place and its return value is
						// ignored. When no bend is found, point4 keeps the cover's stored point.
						this.GetBendmidPoint(drawingSurface, point1, point2, ref point4);
						if (midPoint.IsNear(point4))
						{
							found = true;
							break;
						}
					}
				}
			}
			GC.KeepAlive((object)this);
			return found;
		}

		/// <summary>
		/// Full duplicate test. It uses the same on-line split as the overload above, but each
		/// candidate must also be equal to a UBpenet cover built from length, partsID and mode.
		/// </summary>
		public bool ContainsCoverListUBpenet(Point point, Point midPoint, double length, Tools.PartsID partsID, VecterMode mode, IDrawingSurface drawingSurface)
		{
			bool onLine = false;
			if (this.CoverList == null || this.CoverList.Count == 0)
			{
				GC.KeepAlive((object)this);
				return false;
			}
			Point point1 = new Point();
			Point point2 = new Point();
			if (this.get_ChainedItem(1) != null)
			{
				point1 = this.get_ChainedItem(1).Point;
				if (this.get_ChainedItem(2) != null)
				{
					point2 = this.get_ChainedItem(2).Point;
					if (this.canSingleDepiction(drawingSurface))
					{
						this.GetPolypipeSingleLineEdge(ref point1, ref point2, drawingSurface);
					}
					if (Line.IsOnLine(point1, point2, point))
					{
						onLine = true;
					}
				}
			}
			bool found = false;
			if (onLine)
			{
				foreach (CoverArea cover in this.CoverList.Covers)
				{
					// On the segment, equality is judged by CoverArea.IsEqual against a cover
					// built at the requested point.
					if (cover.IsEqual(new CoverArea(point, length, partsID, mode, CoverArea.CoverAreaType.UBpenet)))
					{
						found = true;
						break;
					}
				}
			}
			else
			{
				foreach (CoverArea cover in this.CoverList.Covers)
				{
					Point point3 = cover.Point;
					if (!Line.IsOnLine(point1, point2, point3))
					{
						Point point4 = cover.Point;
						this.GetBendmidPoint(drawingSurface, point1, point2, ref point4);
						// The cover is compared at its stored point, so a cover stored off the
						// line still matches when its bend middle equals midPoint.
						if (midPoint.IsNear(point4) && cover.IsEqual(new CoverArea(point3, length, partsID, mode, CoverArea.CoverAreaType.UBpenet)))
						{
							found = true;
							break;
						}
					}
				}
			}
			GC.KeepAlive((object)this);
			return found;
		}

		/// <summary>
		/// Returns null, not an empty array, when there is no list or it is empty.
		/// </summary>
		public PointArray GetCoverPoints()
		{
			if (this.CoverList != null && this.CoverList.Count != 0)
			{
				PointArray points = this.CoverList.GetPoints();
				GC.KeepAlive((object)this);
				return points;
			}
			GC.KeepAlive((object)this);
			return null;
		}

		/// <summary>
		/// Returns -1 for a missing or empty list; otherwise the result comes straight from the
		/// list's GetIndex.
		/// </summary>
		public int GetCoverIndex(Point point)
		{
			if (this.CoverList != null && this.CoverList.Count != 0)
			{
				int index = this.CoverList.GetIndex(point);
				GC.KeepAlive((object)this);
				return index;
			}
			GC.KeepAlive((object)this);
			return -1;
		}

		/// <summary>
		/// Only SayaKan or Fireproof covers whose type equals the requested type are measured,
		/// through GetCoverAreaSidePoint. For any other case it returns false and the ref arguments
		/// are left untouched.
		/// </summary>
		public bool GetCoverPointWithEdgePoint(int index, CoverArea.CoverAreaType type, ref Point sPoint, ref Point ePoint, ref double length)
		{
			if (this.CoverList != null && this.CoverList.Count != 0 && (index >= 0 && index < this.CoverList.Count))
			{
				bool coverAreaSidePoint = false;
				if ((this.CoverList[index].type == CoverArea.CoverAreaType.SayaKan || this.CoverList[index].type == CoverArea.CoverAreaType.Fireproof) && this.CoverList[index].type == type)
				{
					coverAreaSidePoint = this.GetCoverAreaSidePoint(index, ref sPoint, ref ePoint, ref length);
				}
				return coverAreaSidePoint;
			}
			GC.KeepAlive((object)this);
			return false;
		}

		/// <summary>
		/// Gives the cover's point when it lies on the pipe segment, or the middle of the bend it
		/// belongs to. It returns false when the index is out of range, the type differs, a chained
		/// item is missing, or neither rule places the point.
		/// </summary>
		public bool GetCoverPoint(int index, CoverArea.CoverAreaType type, IDrawingSurface drawingSurface, ref Point point)
		{
			if (this.CoverList != null && this.CoverList.Count != 0 && (index >= 0 && index < this.CoverList.Count))
			{
				if (this.CoverList[index].type != type)
				{
					GC.KeepAlive((object)this);
					return false;
				}
				Point point1 = new Point();
				Point point2 = new Point();
				if (this.get_ChainedItem(1) != null)
				{
					point1 = this.get_ChainedItem(1).Point;
					if (this.get_ChainedItem(2) != null)
					{
						point2 = this.get_ChainedItem(2).Point;
						if (this.canSingleDepiction(drawingSurface))
						{
							this.GetPolypipeSingleLineEdge(ref point1, ref point2, drawingSurface);
						}
						// point is written before the final test, so the caller's value changes
						// even when false is returned.
						point = this.CoverList[index].Point;
						if (!Line.IsOnLine(point1, point2, point) && !this.GetBendmidPoint(drawingSurface, point1, point2, ref point))
						{
							GC.KeepAlive((object)this);
							return false;
						}
						GC.KeepAlive((object)this);
						return true;
					}
				}
				GC.KeepAlive((object)this);
				return false;
			}
			GC.KeepAlive((object)this);
			return false;
		}

		/// <summary>
		/// Finds this pipe in the bend route and picks the neighbour on the side of point. If that
		/// neighbour is a PipeBend, point becomes the middle of its arc. Otherwise it returns true
		/// only when startPoint, endPoint and point share an XY borderline, leaving point
		/// unchanged.
		/// </summary>
		public bool GetBendmidPoint(IDrawingSurface drawingSurface, Point startPoint, Point endPoint, ref Point point)
		{
			List<uint> bendRouteIDs = this.GetBendRouteIDs();
			int index = bendRouteIDs.IndexOf(this.ID);
			bool runsBackward = false;
			// The route list runs against this pipe when item 1 touches the next entity's
			// BasePoint or item 2 touches the previous one. Reversing the list makes "next" mean
			// the item-2 side.
			if (index < bendRouteIDs.Count - 1)
			{
				FacilityEntity facilityEntity = this.FindEntity(bendRouteIDs[index + 1]) as FacilityEntity;
				if (facilityEntity != null && this.get_ChainedItem(1) != null && this.get_ChainedItem(1).Point.IsNear(facilityEntity.BasePoint))
				{
					runsBackward = true;
				}
			}
			if (index > 0)
			{
				FacilityEntity facilityEntity = this.FindEntity(bendRouteIDs[index - 1]) as FacilityEntity;
				if (facilityEntity != null && this.get_ChainedItem(2) != null && this.get_ChainedItem(2).Point.IsNear(facilityEntity.BasePoint))
				{
					runsBackward = true;
				}
			}
			if (runsBackward)
			{
				bendRouteIDs.Reverse();
				index = bendRouteIDs.IndexOf(this.ID);
			}
			PipeBend pipeBend = (PipeBend)null;
			Point point1 = point - startPoint;
			// A positive component of (point - startPoint) along Vector selects the next entity.
			// Zero or a negative value selects the previous one.
			if (this.Vector.ComponentsOfVector(point1) > 0.0)
			{
				if (index < bendRouteIDs.Count - 1)
					pipeBend = (this.FindEntity(bendRouteIDs[index + 1]) as PipeBend);
			}
			else if (index > 0)
				pipeBend = (this.FindEntity(bendRouteIDs[index - 1]) as PipeBend);
			if (pipeBend != null)
			{
				point = pipeBend.BendArc.Middle;
				// In single-line depiction the bend arc is first shortened by the bend's single
				// length, and the middle of that shorter arc is used instead.
				if (pipeBend.canSingleDepiction(drawingSurface))
				{
					double singleLength = pipeBend.GetSingleLength((short)1, drawingSurface);
					Arc arc = Arc.GetArc(pipeBend.BendArc, singleLength);
					Point middle = arc.Middle;
					point = middle;
				}
				GC.KeepAlive((object)this);
				return true;
			}
			Line line1 = new Line(startPoint, endPoint);
			Line line2 = line1;
			Line line3 = new Line(startPoint, point);
			if (line2.IsSameBorderlineXY(line3))
			{
				GC.KeepAlive((object)this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns a Clone of the stored cover rather than the instance itself. It returns null
		/// when the list is missing or the slot is null.
		/// </summary>
		public CoverArea GetCoverArea(int index)
		{
			if (this.CoverList == null)
			{
				return (CoverArea)null;
			}
			if (this.CoverList[index] == null)
			{
				GC.KeepAlive((object)this);
				return (CoverArea)null;
			}
			CoverArea cloneOfCoverArea = this.CoverList[index].Clone();
			GC.KeepAlive((object)this);
			return cloneOfCoverArea;
		}

		/// <summary>
		/// Removes every Fireproof and UBpenet cover, and calls Backup only when at least one is
		/// found.
		/// </summary>
		public void DownConvertCoverList()
		{
			if (this.coverList == null)
			{
				GC.KeepAlive((object)this);
			}
			else
			{
				List<int> intList = new List<int>();
				for (int index = 0; index < this.coverList.Count; ++index)
				{
					if (this.coverList[index].type == CoverArea.CoverAreaType.Fireproof || this.coverList[index].type == CoverArea.CoverAreaType.UBpenet)
						intList.Add(index);
				}
				if (intList.Count > 0)
				{
					this.Backup();
					// Indices are removed from highest to lowest so earlier removals don't shift
					// later ones. For example, with [1, 3], index 3 is removed first and then
					// index 1.
					for (int index = intList.Count - 1; index >= 0; --index)
						this.coverList.RemoveAt(intList[index]);
				}
				GC.KeepAlive((object)this);
			}
		}

		/// <summary>
		/// Turns a search point into a parameter name. Three lines are tried in order: the
		/// centreline, then the outer-surface ridge line at the point's angle around the pipe, then
		/// the insulation ridge line at that angle. The result is the matching line's name plus the
		/// projection parameter, or an empty string when none is near.
		/// </summary>
		public string GetSearchPointParameterName(Point searchPoint, bool limitPipeRange)
		{
			double projectInterpolater = new Line(this.StartPoint, this.EndPoint).GetProjectInterpolater(searchPoint);
			Point point1 = new Line(this.StartPoint, this.EndPoint).Lerp(projectInterpolater);
			if (point1.IsNear(searchPoint))
			{
				if (limitPipeRange)
				{
					// With limitPipeRange, a projection beyond the ends is clamped. For example,
					// 1.2 becomes 1, giving "OnLine[1]".
					if (projectInterpolater < 0.0)
						projectInterpolater = 0.0;
					else if (projectInterpolater > 1.0)
						projectInterpolater = 1.0;
				}
				string str = "OnLine[" + (object)projectInterpolater + "]";
				GC.KeepAlive((object)this);
				return str;
			}
			if (this.items[1] == null)
			{
				GC.KeepAlive((object)this);
				return "";
			}
			// The angle is measured around item 1's Vector from its YVector, then rounded and
			// normalised to the 0–360 range used by the ridge lookups.
			Point unitVector = (searchPoint - point1).UnitVector();
			Point yvector = this.items[1].YVector;
			double rawAngle = Plane.GetAngle(Point.Empty, this.items[1].Vector, yvector, unitVector);
			double angle = Calc.Round(Angle.Revise360(rawAngle));
			Point onlineCircumOfLower = this.get_OnLineCircumOfLower(angle);
			Point onlineCircumOfUpper = this.get_OnLineCircumOfUpper(angle);
			Line line;
			projectInterpolater = (line = new Line(onlineCircumOfLower, onlineCircumOfUpper)).GetProjectInterpolater(searchPoint);
			point1 = line.Lerp(projectInterpolater);
			if (point1.IsNear(searchPoint))
			{
				if (limitPipeRange)
				{
					if (projectInterpolater < 0.0)
						projectInterpolater = 0.0;
					else if (projectInterpolater > 1.0)
						projectInterpolater = 1.0;
				}
				string str = PrmName.get_OnLineRidges(angle) + "[" + (object)projectInterpolater + "]";
				GC.KeepAlive((object)this);
				return str;
			}
			Point point2 = this.get_OnLineCircumOfLowerInsulation(angle);
			Point point3 = this.get_OnLineCircumOfUpperInsulation(angle);
			Line line1;
			projectInterpolater = (line1 = new Line(point2, point3)).GetProjectInterpolater(searchPoint);
			point1 = line1.Lerp(projectInterpolater);
			if (point1.IsNear(searchPoint))
			{
				if (limitPipeRange)
				{
					if (projectInterpolater < 0.0)
						projectInterpolater = 0.0;
					else if (projectInterpolater > 1.0)
						projectInterpolater = 1.0;
				}
				string str = PrmName.get_OnLineRidgesInsulation(angle) + "[" + (object)projectInterpolater + "]";
				GC.KeepAlive((object)this);
				return str;
			}
			GC.KeepAlive((object)this);
			return "";
		}

		/// <summary>
		/// Succeeds only when exactly one end is connected, and sets no to that end's number. point
		/// is that end's point, or the other end's point when IsInversionRoute reports a reversed
		/// route. In every other case it returns false and leaves the ref arguments as they are.
		/// </summary>
		public bool GetPipeCreateTrackerPoint(ref short no, ref Point point)
		{
			ChainedItem chainedItem1 = this.items[1];
			ChainedItem chainedItem2 = this.items[2];
			if (chainedItem1 != null && chainedItem2 != null)
			{
				bool connectEnd1 = chainedItem1.ConnectEnd;
				bool connectEnd2 = chainedItem2.ConnectEnd;
				if (connectEnd1 != connectEnd2)
				{
					if (connectEnd1 && !connectEnd2)
					{
						no = (short)1;
						if (this.IsInversionRoute(chainedItem1, chainedItem2))
							point = chainedItem2.Point;
						else
							point = chainedItem1.Point;
						return true;
					}
					if (!connectEnd1 && connectEnd2)
					{
						no = (short)2;
						if (this.IsInversionRoute(chainedItem1, chainedItem2))
							point = chainedItem1.Point;
						else
							point = chainedItem2.Point;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds a tracker command of the form "||angle|range". The direction comes from the
		/// container node's movement vector when one exists, otherwise from
		/// PartsAlignmentInfo.Vector. An empty string means no usable direction was found.
		/// </summary>
		public string GetMoveTrackerCommand(IDrawingSurface drawingSurface)
		{
			string str = "";
			Point centerPoint1 = this.get_ChainedItem(2).CenterPoint;
			Point centerPoint2 = this.get_ChainedItem(1).CenterPoint;
			Line line = new Line(centerPoint2, centerPoint1);
			Point vector = base.PartsAlignmentInfo.Vector;
			ContainerNode containerNode = this.GetContainerNode();
			if (containerNode != null)
			{
				line = containerNode.Movement.GetLine();
				vector = containerNode.Movement.Vector;
			}
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
			Point zVector = Point.ZVector * reverseMatrix;
			Viewport viewport = this.Database.Viewports[drawingSurface.ViewportID];
			// Perspective viewports use the identity matrix, so the vector is judged in model
			// coordinates.
			if (viewport != null && viewport.BaseAxis == Math.View.Axis.Perspective)
			{
				transformMatrix = Matrix.Identity;
			}
			vector *= transformMatrix;
			if (!vector.IsParallel(Point.ZVector))
			{
				double baseAngle = vector.AngleXY();
				double angleRange = 180.0;
				// When the view's Z maps onto world Z, the base angle is the vector's XY angle,
				// but a parent route node that is not vertical and not near this vector overrides
				// it with its own angle minus 90. In other views the angle is fixed at -90 with a
				// range of 90.
				if (zVector.IsParallel(Point.ZVector))
				{
					ContainerNode containerParentRouteNode = this.GetContainerParentRouteNode();
					if (containerParentRouteNode != null)
					{
						Point point = containerParentRouteNode.Movement.Vector * transformMatrix;
						if (!point.IsParallel(Point.ZVector) && !point.IsNear(vector))
							baseAngle = point.AngleXY() - 90.0;
					}
				}
				else
				{
					baseAngle = -90.0;
					angleRange = 90.0;
				}
				double num3 = angleRange;
				// For example, a vector along +X in a plan view with no overriding parent gives
				// "||90|180".
				double directionAngle = baseAngle + 90.0;
				str = "||" + directionAngle.ToString() + "|" + num3.ToString();
			}
			else
			{
				// A direction parallel to Z uses the first non-vertical route node among the
				// parallel nodes, with a range of 90. Only lists with more than one node are
				// searched.
				ContainerNode containerNode1 = this.GetContainerNode();
				if (containerNode1 != null)
				{
					Point point = new Point(0.0, 0.0, 0.0);
					List<ContainerNode> parallelNodeWithVerticalRouteNode = containerNode1.GetNodes_ParallelNodeWithVerticalRouteNode(transformMatrix);
					if (parallelNodeWithVerticalRouteNode != null && parallelNodeWithVerticalRouteNode.Count > 1)
					{
						foreach (ContainerNode containerNode2 in parallelNodeWithVerticalRouteNode)
						{
							if (containerNode2.Movement.IsRoute())
							{
								Point point1 = containerNode2.Movement.Vector * transformMatrix;
								if (!point1.IsParallel(Point.ZVector))
								{
									point = point1;
									break;
								}
							}
						}
					}
					if (!point.IsNear())
					{
						double verticalRange = 90.0;
						double verticalAngle = point.AngleXY() + 90.0;
						str = "||" + verticalAngle.ToString() + "|" + verticalRange.ToString();
					}
				}
			}
			GC.KeepAlive((object)this);
			return str;
		}

		public bool CheckCalculation()
		{
			// Ducts fail when AirVelocity reaches the limit: 20 by default for high-pressure duct
			// folders that are not pipe ducts, otherwise 15.
			if (this.IsDuct())
			{
				double val;
				if (this.PartsID != null && !this.PartsID.IsPipeDuct() && this.PartsID.IsHighPressureDuctFolder())
					val = Application.Settings.GetDouble("StaticSettings.Facility.Calculation.MaxVelocity.Duct.Hi", 20.0);
				else
					val = Application.Settings.GetDouble("StaticSettings.Facility.Calculation.MaxVelocity.Duct.Lo", 15.0);
				if (this.AirVelocity >= val)
					return false;
			}
			else
			{
				// Pipes with Value1 at or below 50 must have a flow velocity strictly between the
				// bounds. With the default maximum of 1.3, a velocity of exactly 1.3 fails.
				if (this.Size != null && this.Size.Value1 <= 50.0)
				{
					double velocityMax = Application.Settings.GetDouble("StaticSettings.Facility.Calculation.PipeVelocityMax", 1.3);
					double velocityMin = Application.Settings.GetDouble("StaticSettings.Facility.Calculation.PipeVelocityMin", 0.0);
					double flowVelocity = this.FlowVelocity;
					if (flowVelocity <= velocityMin || flowVelocity >= velocityMax)
						return false;
				}
				else
				{
					// Other pipes, including those with a null Size, are judged by unit pressure
					// loss strictly between the bounds (0 and 400 by default). The loss is the DW
					// or HW value, chosen by a setting.
					double lossMax = Application.Settings.GetDouble("StaticSettings.Facility.Calculation.PipeLossMax", 400.0);
					double v = Application.Settings.GetDouble("StaticSettings.Facility.Calculation.PipeLossMin", 0.0);
					double pressureLossUnit;
					if (Application.Settings.GetBoolean("StaticSettings.Facility.Calculation.Sizing.UseDW", true))
						pressureLossUnit = this.PressureLossUnit;
					else
						pressureLossUnit = this.PressureLossUnitHW;
					if (pressureLossUnit <= v || pressureLossUnit >= lossMax)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Produces "FullID|Size|length" for pipes without a bend connection that have a parts
		/// item, and an empty string otherwise.
		/// </summary>
		public override string GetIfcShapeID()
		{
			string str = "";
			if (this.ChainedItems != null && !this.ChainedItems.IsBendConnectType() && this.GetPartsItem() != null)
				str = this.PartsID.FullID + "|" + this.Size + "|" + (object)this.LengthChainedItems;
			GC.KeepAlive((object)this);
			return str;
		}

		public virtual PrimitiveList GetIfcInsulationPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
		{
			return this.GetIfcInsulationPrimitiveListIFCExport(drawingSurface, divide);
		}

		/// <summary>
		/// The parameterless form asks about viewport 0. Both forms return false for IsNewhope
		/// pipes.
		/// </summary>
		public virtual bool IsCreateInsulation()
		{
			if (IsNewhope())
				return false;
			return this.IsDrawInsulationIFCExport(0U);
		}

		public virtual bool IsCreateInsulation(uint viewportID)
		{
			if (IsNewhope())
				return false;
			return this.IsDrawInsulationIFCExport(viewportID);
		}

		/// <summary>
		/// Appends the insulation suffix to GetIfcShapeID, and stays empty whenever the base id is
		/// empty.
		/// </summary>
		public virtual string GetIfcInsulationShapeID()
		{
			string ifcShapeId = this.GetIfcShapeID();
			if (string.IsNullOrEmpty(ifcShapeId))
			{
				GC.KeepAlive((object)this);
				return string.Empty;
			}
			string str = ifcShapeId + this.GetIfcInsulationShapeIDIFCExport();
			GC.KeepAlive((object)this);
			return str;
		}

		public void SetFakedLength(double length)
		{
			this.FakedLengthLines = length;
		}

		/// <summary>
		/// Reports whether the property key reset by ClearFakedLength is present.
		/// </summary>
		public bool HaveFakedLength()
		{
			return this.ContainsProperty("入れ寸");
		}

		public void ClearFakedLength()
		{
			// Nothing is backed up or reset when the property is absent.
			if (!this.HaveFakedLength())
				return;
			this.Backup();
			this.ResetPropertyValue("入れ寸");
		}

		/// <summary>
		/// True only for flexible pipes whose non-null Size is in the poly pipe category.
		/// </summary>
		public bool IsPolyPipe()
		{
			if (!base.IsFlexiblePipe())
				return false;
			if (this.Size != null && this.Size.IsPolyPipeCategory())
			{
				GC.KeepAlive((object)this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds one pipe-duct aggregate row per option name, each copied from baseAggregateData.
		/// It returns an empty list, never null, when NonAggregateOption is set, there are no
		/// options, or the base data is null.
		/// </summary>
		public List<AggregateData> GetOptionAggregateDatas(
		  AggregateData baseAggregateData,
		  ExchangeNameSetting exNameSetting)
		{
			List<AggregateData> aggregateDataList = new List<AggregateData>();
			if (!this.NonAggregateOption && exNameSetting != null && (exNameSetting.Options != null && exNameSetting.Options.Count != 0) && baseAggregateData != null)
			{
				// The item label is looked up once in the parts language's AggregateOptionName
				// value list and then shared by every row.
				string str = Application.get_ValueLists(this.PartsID.GetPartsLanguage())["AggregateOptionName"].get_NameOfValue("配管付属品");
				for (int index = 0; index < exNameSetting.Options.Count; ++index)
				{
					AggregateDataPipeDuct aggregateDataPipeDuct = new AggregateDataPipeDuct();
					// The row is added before it is filled; this is safe because the list holds
					// the same instance that Copy and the assignments change.
					aggregateDataList.Add((AggregateData)aggregateDataPipeDuct);
					aggregateDataPipeDuct.Copy(baseAggregateData);
					aggregateDataPipeDuct.GroupKey = "PipeOption";
					aggregateDataPipeDuct.Item = str;
					// Each row's Size is the option string, and its Value is a count of 1.
					aggregateDataPipeDuct.Size = exNameSetting.Options[index];
					aggregateDataPipeDuct.Value = 1.0;
				}
				GC.KeepAlive((object)this);
				return aggregateDataList;
			}
			GC.KeepAlive((object)this);
			return aggregateDataList;
		}
	}
}
