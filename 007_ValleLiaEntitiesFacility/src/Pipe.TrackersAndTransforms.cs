/*
 * Builds the editing handles for a pipe or duct run on a model surface, and applies rotate, mirror
 * and along-axis edits to it. CreateTrackers reads the two end chained items, and the container
 * node's movement line when there is one. From these it chooses rotate, create, stretch, move,
 * height, size and branch handles according to orientation, neighbours and pipe kind. ModifyOnAxis
 * acts on named edge points, such as the EdgePointS and EdgePointE names given to the stretch
 * handles. GetDependOnZoneList walks the bend route to report the zones the run passes through.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Entities.Facility
{
	public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
		{
			// Handles are offered only on model surfaces; any other surface type gets null rather
			// than an empty collection.
			if (drawingSurface.Type != DrawingSurfaceType.Model)
			{
				GC.KeepAlive(this);
				return null;
			}
			// Both end chained items (numbers 1 and 2) are required, because the axis line and the
			// grab segment below are built from them; if either is missing, the result is null.
			ChainedItem chainedItem = get_ChainedItem(1);
			ChainedItem chainedItem2 = get_ChainedItem(2);
			if (chainedItem == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			if (chainedItem2 == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			Trackers trackers = new Trackers();
			// The default axis runs from the centre of end 1 to the centre of end 2, with the
			// alignment vector as its direction. When the pipe sits in a container node, that
			// node's movement line and vector replace both.
			PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
			Point point2 = partsAlignmentInfo.Vector;
			Point centerPoint = chainedItem2.CenterPoint;
			Point centerPoint2 = chainedItem.CenterPoint;
			Line line = new Line(centerPoint2, centerPoint);
			ContainerNode containerNode = GetContainerNode();
			if (containerNode != null)
			{
				line = containerNode.Movement.GetLine();
				point2 = containerNode.Movement.Vector;
			}
			bool isDisplayed = IsDisplayPrimitive();
			bool notNeckCreate = !IsNeckCreateTracker();
			bool nextToMeasurePort = false;
			// A neighbouring poly header trims the axis line so its start or end is the projection
			// of the header's base point. An air volume measurement port on either side sets
			// nextToMeasurePort, which suppresses the whole rotate, stretch, create and unit-chart
			// block below. The move and branch handles are still built.
			if (containerNode != null)
			{
				ContainerNode mainNodeOfParentSide = containerNode.GetMainNodeOfParentSide();
				if (mainNodeOfParentSide != null)
				{
					DbEntity entity = FindEntity(mainNodeOfParentSide.ID);
					FacilityEntity facilityEntity = entity as FacilityEntity;
					if (facilityEntity != null)
					{
						if (facilityEntity.IsPolyHeader())
						{
							Point basePoint = facilityEntity.BasePoint;
							Point point3 = line.Project(basePoint);
							line.S = point3;
						}
						else
						{
							bool parentIsMeasurePort = facilityEntity.IsAirVolumeMeasurementPort();
							nextToMeasurePort |= parentIsMeasurePort;
						}
					}
				}
				ContainerNode mainNodeOfBranchSide = containerNode.GetMainNodeOfBranchSide();
				if (mainNodeOfBranchSide != null)
				{
					DbEntity entity = FindEntity(mainNodeOfBranchSide.ID);
					FacilityEntity facilityEntity = entity as FacilityEntity;
					if (facilityEntity != null)
					{
						if (facilityEntity.IsPolyHeader())
						{
							Point basePoint2 = facilityEntity.BasePoint;
							Point point4 = line.Project(basePoint2);
							line.E = point4;
						}
						else
						{
							bool branchIsMeasurePort = facilityEntity.IsAirVolumeMeasurementPort();
							nextToMeasurePort |= branchIsMeasurePort;
						}
					}
				}
			}
			// The direction is taken into surface coordinates before testing it. The run counts as
			// vertical only when that vector is parallel to Z. rotateAngle is the direction's
			// angle in the XY plane.
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			point2 *= transformMatrix;
			bool isVertical = true;
			Point zVector = Point.ZVector;
			isVertical = ((!point2.IsParallel(zVector)) ? false : isVertical);
			double rotateAngle = point2.AngleXY();
			if (!nextToMeasurePort)
			{
				if (notNeckCreate)
				{
					if (!isVertical)
					{
						// Route rotation is withheld when the main node on either side can change
						// parts but cannot turn, and its parent plus branch node count is not
						// exactly 1. The check runs only when both sides have a main node.
						bool skipRouteRotate = false;
						if (containerNode != null && containerNode.get_Node(0) != null && containerNode.get_Node(1) != null && containerNode.get_Node(0).GetMainNode() != null && containerNode.get_Node(1).GetMainNode() != null)
						{
							ContainerNode mainNode = containerNode.get_Node(0).GetMainNode();
							if (mainNode.Movement.CanChangeParts() && !mainNode.Movement.CanTurn() && mainNode.ParentNodeCount + mainNode.BranchNodeCount != 1)
							{
								skipRouteRotate = true;
							}
							ContainerNode mainNode2 = containerNode.get_Node(1).GetMainNode();
							if (!skipRouteRotate && mainNode2.Movement.CanChangeParts() && !mainNode2.Movement.CanTurn() && mainNode2.ParentNodeCount + mainNode2.BranchNodeCount != 1)
							{
								skipRouteRotate = true;
							}
						}
						if (!skipRouteRotate)
						{
							// Four rotate handles are produced: one at the start aimed along
							// rotateAngle, and one at the end aimed 180 degrees back. The same two
							// are then created again with Hover mode. For example, rotateAngle 30
							// gives an end angle of -150.
							Tracker tracker = CreateRouteRotateTracker(drawingSurface, line.S, rotateAngle, line.E);
							if (tracker != null)
							{
								trackers.Add(tracker);
							}
							double rotateAngle2 = rotateAngle - 180.0;
							tracker = CreateRouteRotateTracker(drawingSurface, line.E, rotateAngle2, line.S);
							if (tracker != null)
							{
								trackers.Add(tracker);
							}
							tracker = CreateRouteRotateTracker(drawingSurface, line.S, rotateAngle, line.E);
							if (tracker != null)
							{
								tracker.Mode = TrackerMode.Hover;
								trackers.Add(tracker);
							}
							tracker = CreateRouteRotateTracker(drawingSurface, line.E, rotateAngle2, line.S);
							if (tracker != null)
							{
								tracker.Mode = TrackerMode.Hover;
								trackers.Add(tracker);
							}
						}
					}
					else if (IsRefrigerantPipe())
					{
						Matrix transformMatrix2 = drawingSurface.TransformMatrix;
						Point normal = chainedItem.Normal * transformMatrix2;
						rotateAngle = normal.AngleXY();
						Tracker tracker = CreateRotateTracker(drawingSurface, line.S, rotateAngle);
						if (tracker != null)
						{
							trackers.Add(tracker);
						}
					}
					// Stretch handles on unconnected ends are added only when IsDisplayPrimitive
					// is true. Hide-area move handles are added in every case within this block.
					if (isDisplayed)
					{
						AddModifyOnAxisTrackers(trackers, drawingSurface, containerNode);
					}
					AddHideAreaMoveTrackers(trackers, drawingSurface);
				}
				Tracker tracker2 = null;
				short partNo = 0;
				// When the primitive is not displayed, a single create handle is tried at the
				// position that GetPipeCreateTrackerPoint reports. Only if that yields nothing
				// does the per-end loop below run.
				if (!isDisplayed)
				{
					Point placePoint = default(Point);
					if (GetPipeCreateTrackerPoint(ref partNo, ref placePoint))
					{
						tracker2 = CreatePipeCreateTracker(drawingSurface, partNo, placePoint);
						// Mode is set only when a handle was created; vertical runs hide it.
						if (isVertical && tracker2 != null)
						{
							tracker2.Mode = TrackerMode.Hidden;
						}
						if (tracker2 != null)
						{
							trackers.Add(tracker2);
						}
					}
				}
				// Fallback create handles are made per chained item. A connected end always gets
				// one, marked UseInModule. An unconnected end 1 or 2 gets one only when
				// IsCreatePipingTracker allows that end, and it is coloured as a convenience-parts
				// aid. Vertical runs hide all of them.
				if (tracker2 == null)
				{
					bool createAtStart = IsCreatePipingTracker(1);
					bool createAtEnd = IsCreatePipingTracker(2);
					for (int i = 1; i <= ChainedItems.Count; i++)
					{
						partNo = (short)i;
						ChainedItem chainedItem3 = get_ChainedItem(partNo);
						if (chainedItem3 == null)
						{
							continue;
						}
						if (chainedItem3.ConnectEnd)
						{
							Tracker tracker3 = CreatePipeCreateTracker(drawingSurface, partNo, chainedItem3.Point);
							if (tracker3 != null)
							{
								if (isVertical)
								{
									tracker3.Mode = TrackerMode.Hidden;
								}
								trackers.Add(tracker3);
								tracker3.UseInModule = true;
							}
							continue;
						}
						short itemNo = chainedItem3.No;
						// The assignment inside the condition leaves tracker2 holding the last
						// created convenience handle.
						if (((itemNo == 1 && createAtStart) || (itemNo == 2 && createAtEnd)) && (tracker2 = CreatePipeCreateTracker(drawingSurface, partNo, chainedItem3.Point)) != null)
						{
							tracker2.ClientColorNo = SystemColorNo.ConveniencePartsAssistance;
							if (isVertical)
							{
								tracker2.Mode = TrackerMode.Hidden;
							}
							trackers.Add(tracker2);
						}
					}
				}
				// Unit charts get a stretch handle at every chained item. The first is named
				// EdgePointS and all others EdgePointE, and each moves along the entity's own
				// Vector; ModifyOnAxis handles these names.
				if (IsUnitChart())
				{
					for (int j = 1; j <= ChainedItems.Count; j++)
					{
						ChainedItem chainedItem4 = get_ChainedItem((short)j);
						if (chainedItem4 != null)
						{
							Point vector = base.Vector;
							string arg = ((j != 1) ? "EdgePointE" : "EdgePointS");
							Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, arg, chainedItem4.Point, chainedItem4.Point, vector);
							trackers.Add(tracker);
						}
					}
				}
			}
			// The grab point is the cursor projected onto the end-to-end segment in surface XY. If
			// the projection falls outside the segment, it snaps to the nearer endpoint; for
			// example, a cursor past E at distances 900 from S and 100 from E becomes E.
			ChainedItem chainedItem5 = get_ChainedItem(1);
			ChainedItem chainedItem6 = get_ChainedItem(2);
			Point point5 = chainedItem5.Point;
			Point point6 = chainedItem6.Point;
			Line line2 = new Line(point5, point6);
			Matrix transformMatrix3 = drawingSurface.TransformMatrix;
			line2 *= transformMatrix3;
			Point point7 = line2.ProjectXYOnSegment(point * drawingSurface.TransformMatrix);
			if (!line2.IsOnLineXY(point7))
			{
				Point point8 = line2.S - point7;
				Point point9 = line2.E - point7;
				point7 = ((!(point8.LengthXY() < point9.LengthXY())) ? line2.E : line2.S);
			}
			// Segment and grab point are returned to model coordinates, because the move and
			// branch handles are built in those coordinates.
			line2 *= drawingSurface.TransformReverseMatrix;
			point7 *= drawingSurface.TransformReverseMatrix;
			bool connectEnd = chainedItem5.ConnectEnd;
			bool connectEnd2 = chainedItem6.ConnectEnd;
			if (notNeckCreate)
			{
				string suffix = "";
				Tracker tracker4;
				// Vertical runs use a plain move handle. Others use a route move handle that knows
				// whether each end is connected, and they tag the command with "|AddPointToArg".
				if (isVertical)
				{
					tracker4 = CreateMoveTracker(drawingSurface, point7);
				}
				else
				{
					tracker4 = CreateRouteMoveTracker(drawingSurface, line2, point7, connectEnd, connectEnd2);
					suffix = "|AddPointToArg";
				}
				if (tracker4 != null)
				{
					string command = tracker4.Command;
					// The final command is the handle's own command, then GetMoveTrackerCommand's
					// text, then the suffix, in that order.
					tracker4.Command = command + GetMoveTrackerCommand(drawingSurface) + suffix;
					trackers.Add(tracker4);
					if (!isVertical)
					{
						// Height and size handles sit at the grab point, oriented by the segment's
						// XY angle in surface coordinates. Electrical cable pipes get no size
						// handle.
						Line right = line2 * drawingSurface.TransformMatrix;
						double startAngle = right.AngleXY();
						trackers.Add(CreateRouteAdjustHeightTrackers(drawingSurface, point7, startAngle));
						if (!IsElCablePipe())
						{
							trackers.Add(CreateRouteSizeChangeTrackers(drawingSurface, point7, startAngle));
						}
					}
				}
				// The branch handle kind follows the pipe type: Pipe for pipes, ElPipe for
				// electrical pipes that are not flexible, Duct1 for circle or pipe ducts, Duct3
				// for flexible ducts, and Duct2 for any other type except electrical cable pipes.
				if (!isVertical)
				{
					if (IsPipe())
					{
						tracker4 = CreateRouteAddBranchTracker(drawingSurface, "Pipe", line2, point7, connectEnd, connectEnd2);
					}
					else if (IsElPipe())
					{
						if (!IsElFlexibleFreeSizePipe() && !IsElFlexibleFixSizePipe())
						{
							tracker4 = CreateRouteAddBranchTracker(drawingSurface, "ElPipe", line2, point7, connectEnd, connectEnd2);
						}
					}
					else if (IsCircleDuct() || IsPipeDuct())
					{
						tracker4 = CreateRouteAddBranchTracker(drawingSurface, "Duct1", line2, point7, connectEnd, connectEnd2);
					}
					else if (IsFlexibleDuct())
					{
						tracker4 = CreateRouteAddBranchTracker(drawingSurface, "Duct3", line2, point7, connectEnd, connectEnd2);
					}
					else if (!IsElCablePipe())
					{
						tracker4 = CreateRouteAddBranchTracker(drawingSurface, "Duct2", line2, point7, connectEnd, connectEnd2);
					}
					if (tracker4 != null)
					{
						trackers.Add(tracker4);
					}
				}
			}
			GC.KeepAlive(this);
			return trackers;
		}

		public override void Rotate(RotateArg arg)
		{
			// Backup runs before the base rotation so the prior state is saved first. A stored
			// input slope is cleared once the rotated run no longer matches it.
			Backup();
			base.Rotate(arg);
			if (!IsEqualSlopeForInputSlope())
			{
				ClearInputSlope();
			}
		}

		public override void Reverse(ReverseArg arg)
		{
			// The base point is made relative to the mirror origin, the alignment point, normal
			// and vector are reversed per axis flag, and the base point is then restored. The
			// alignment info is written back through its setter after all three reversals.
			Backup();
			Point y = BasePoint;
			Point x = arg.BasePoint;
			y -= x;
			BasePoint = y;
			PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
			partsAlignmentInfo.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			partsAlignmentInfo.Normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			partsAlignmentInfo.Vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			PartsAlignmentInfo = partsAlignmentInfo;
			y = BasePoint;
			x = arg.BasePoint;
			y += x;
			BasePoint = y;
			// Hide areas, purpose mark points and the private cover list each go through the same
			// steps: shift by minus the mirror origin, reverse, and shift back. This makes the
			// mirror act about arg.BasePoint rather than the origin.
			if (HideAreas != null)
			{
				Dictionary<uint, HideAreaList>.ValueCollection.Enumerator enumerator = HideAreas.Values.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						HideAreaList current = enumerator.Current;
						Point other = -arg.BasePoint;
						current.Move(other);
						current.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
						current.Move(arg.BasePoint);
					}
					while (enumerator.MoveNext());
				}
			}
			if (PurposeMarkPoints != null)
			{
				Dictionary<uint, PointArray>.ValueCollection.Enumerator enumerator2 = PurposeMarkPoints.Values.GetEnumerator();
				if (enumerator2.MoveNext())
				{
					do
					{
						PointArray current2 = enumerator2.Current;
						Point other = -arg.BasePoint;
						current2.Move(other);
						current2.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
						current2.Move(arg.BasePoint);
					}
					while (enumerator2.MoveNext());
				}
			}
			if (PrivateCoverList != null)
			{
				Point other = -arg.BasePoint;
				PrivateCoverList.Move(other);
				bool reverseZ = arg.ReverseZ;
				bool reverseY = arg.ReverseY;
				bool reverseX = arg.ReverseX;
				PrivateCoverList.Reverse(reverseX, reverseY, reverseZ);
				PrivateCoverList.Move(arg.BasePoint);
			}
			GC.KeepAlive(this);
		}

		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// Only the eight edge, separate, divide and spiral point names are acted on; any other
			// name returns without change and without Backup.
			if (arg.Name != "EdgePointS" && arg.Name != "EdgePointE" && arg.Name != "SeparatePointS" && arg.Name != "SeparatePointE" && arg.Name != "DivideEdgePointS" && arg.Name != "DivideEdgePointE" && arg.Name != "SpiralEdgePointS" && arg.Name != "SpiralEdgePointE")
			{
				GC.KeepAlive(this);
				return;
			}
			double moveLength = 0.0;
			Point other;
			bool centerBased = false;
			// centerBased is set only for a centre-based edit of a spiral point, or of a plain
			// edge point on a duct. It is passed on to the container move below and is not used in
			// the unit-chart path.
			if (arg.basePointIsCenter)
			{
				if (arg.Name == "SpiralEdgePointS" || arg.Name == "SpiralEdgePointE")
				{
					centerBased = true;
				}
				else if ((arg.Name == "EdgePointS" || arg.Name == "EdgePointE") && IsDuct())
				{
					centerBased = true;
				}
			}
			if (IsUnitChart())
			{
				Backup();
				Point point;
				// A centre-based unit-chart edit moves end 1 by Vector times Value and end 2 by
				// the negative of that. For Value 50, end 1 shifts +50 along Vector and end 2
				// shifts -50.
				if (arg.basePointIsCenter)
				{
					ChainedItem chainedItem2 = get_ChainedItem(1);
					if (chainedItem2 != null)
					{
						Point point2 = base.Vector * arg.Value;
						chainedItem2.Point += point2;
					}
					chainedItem2 = get_ChainedItem(2);
					if (chainedItem2 != null)
					{
						point = base.Vector * (0.0 - arg.Value);
						chainedItem2.Point += point;
					}
				}
				else
				{
					if (arg.Name == "EdgePointS")
					{
						ChainedItem chainedItem3 = get_ChainedItem(1);
						if (chainedItem3 != null)
						{
							point = base.Vector * arg.Value;
							chainedItem3.Point += point;
						}
					}
					else if (arg.Name == "EdgePointE")
					{
						ChainedItem chainedItem4 = get_ChainedItem(2);
						if (chainedItem4 != null)
						{
							point = base.Vector * arg.Value;
							chainedItem4.Point += point;
						}
					}
					// The one-sided unit-chart edit shifts a single end along Vector. It then
					// calls SetPartsAlignmentInfo with the current base point, normal and vector;
					// the centre-based edit does not make this call.
					Point normal = base.Normal;
					Point basePoint = BasePoint;
					Point vector = base.Vector;
					SetPartsAlignmentInfo(basePoint, normal, vector);
				}
			}
			else
			{
				// isSeparateOrDivide is true for the Separate and Divide names. Edge and spiral
				// edits below -0.001 are ignored, while separate and divide edits may be negative.
				bool isSeparateOrDivide = arg.Name != "EdgePointS" && arg.Name != "EdgePointE" && arg.Name != "SpiralEdgePointS" && arg.Name != "SpiralEdgePointE";
				if (arg.Value < -0.001 && !isSeparateOrDivide)
				{
					GC.KeepAlive(this);
					return;
				}
				// When automatic duct division is on and the edit is an edge or spiral edit, the
				// move length is the container's maximum duct length, if it reports one. A
				// cardboard duct's length is reduced by the insert length of the end opposite the
				// edited one, and the result is capped at arg.Value.
				moveLength = 1820.0;
				Container container = FindEntity(ContainerID) as Container;
				if (container != null)
				{
					string text = "StaticSettings.Facility.AutomaticDivisionDuct";
					bool boolean = DrawingSettings.GetBoolean(text, true);
					bool isStartEdit = arg.Name.EndsWith("S");
					if (boolean && !isSeparateOrDivide)
					{
						double maximumLength = 0.0;
						if (container.GetDuctMaximumLength(this, ref maximumLength))
						{
							moveLength = maximumLength;
						}
						if (IsCardboardDuct())
						{
							ChainedItem chainedItem5 = ((!isStartEdit) ? get_ChainedItem(1) : get_ChainedItem(2));
							if (chainedItem5 != null)
							{
								double insertLength = chainedItem5.InsertLength;
								if (insertLength > 0.0)
								{
									moveLength -= insertLength;
								}
							}
						}
						if (moveLength > arg.Value)
						{
							moveLength = arg.Value;
						}
					}
					else
					{
						moveLength = arg.Value;
					}
					// LengthChainedItems is taken off before scaling Vector. For example, a
					// maximum of 4000, an insert of 50, Value 5000 and LengthChainedItems 100 give
					// 3950, capped to 3950, then 3850.
					moveLength -= LengthChainedItems;
					other = base.Vector * moveLength;
					// Names ending in "S" edit the start, so the displacement is negated to point
					// backwards along the axis before the container moves the run.
					if (isStartEdit)
					{
						other = -other;
					}
					container.ModifyOnAxisMoveContainer(base.ID, isStartEdit, other, centerBased);
				}
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// The clip test uses the segment between chained items 1 and 2. Without both, it tests
			// a zero-length line at the base point.
			if (items[1] != null && items[2] != null)
			{
				ref Point point = ref items[2].Point;
				ref Point point2 = ref items[1].Point;
				Line figStraightLine = new Line(point2, point);
				bool result = viewport.ClipBox.Intersects(figStraightLine);
				GC.KeepAlive(this);
				return result;
			}
			Point p = base.BasePoint;
			Point point3 = base.BasePoint;
			Line figStraightLine2 = new Line(point3, p);
			bool result2 = viewport.ClipBox.Intersects(figStraightLine2);
			GC.KeepAlive(this);
			return result2;
		}

		public override int SearchPointRank => 1;

		public override List<string> GetDependOnZoneList(string categoryName, [MarshalAs(UnmanagedType.U1)] bool isContainExternal, ref bool existUnsetZone)
		{
			// existUnsetZone is reset on entry. Without a bend route, the method returns null;
			// with a route that yields no zones, it returns an empty list.
			existUnsetZone = false;
			DbEntities bendRouteEntities = GetBendRouteEntities();
			if (bendRouteEntities == null)
			{
				return null;
			}
			List<string> list = new List<string>();
			Dictionary<string, double> dictionary = new Dictionary<string, double>();
			List<string> resultNames = new List<string>();
			foreach (DbEntity dbEntity in bendRouteEntities)
			{
				Pipe pipe = dbEntity as Pipe;
				if (pipe != null)
				{
					Point point = pipe.StartPoint;
					Point point2 = pipe.EndPoint;
					// For sprinkler flex parts, flexible ducts and necks, zone lengths are
					// measured between the end centre points instead of StartPoint and EndPoint.
					if (pipe.PartsID.IsSprinklerFlex() || pipe.IsFlexibleDuct() || pipe.IsNeck())
					{
						point = pipe.get_ChainedItem(1).CenterPoint;
						point2 = pipe.get_ChainedItem(2).CenterPoint;
					}
					ZoneLines zoneInnerLinesWithOutsideLine = pipe.GetZoneInnerLinesWithOutsideLine(categoryName, point, point2, isContainExternal);
					if (zoneInnerLinesWithOutsideLine != null && zoneInnerLinesWithOutsideLine.Count > 0)
					{
						foreach (ZoneLine current in zoneInnerLinesWithOutsideLine)
						{
							if (!string.IsNullOrEmpty(current.ZoneName))
							{
								// Lengths are summed per zone name across all pipes in the route,
								// using DistanceE minus DistanceS for each piece. Unnamed pieces
								// only set existUnsetZone.
								if (!list.Contains(current.ZoneName))
								{
									list.Add(current.ZoneName);
									dictionary[current.ZoneName] = current.DistanceE - current.DistanceS;
								}
								else
								{
									double pieceLength = current.DistanceE - current.DistanceS;
									double total = dictionary[current.ZoneName] + pieceLength;
									dictionary[current.ZoneName] = total;
								}
							}
							else
							{
								existUnsetZone = true;
							}
						}
					}
				}
				else
				{
					PipeBend pipeBend = dbEntity as PipeBend;
					if (pipeBend != null)
					{
						// A bend contributes its zone at zero length, checked at CheckModePoint.
						// Its zone name is therefore listed but is not counted as a zone the run
						// passes through.
						Point checkModePoint = pipeBend.CheckModePoint;
						ZoneData zoneInnerPoint = pipeBend.GetZoneInnerPoint(categoryName, checkModePoint, isContainExternal);
						if (zoneInnerPoint != null && !list.Contains(zoneInnerPoint.Name))
						{
							list.Add(zoneInnerPoint.Name);
							dictionary[zoneInnerPoint.Name] = 0.0;
						}
					}
					else
					{
						ElPipeBend elPipeBend = dbEntity as ElPipeBend;
						if (elPipeBend != null)
						{
							Point checkModePoint2 = elPipeBend.CheckModePoint;
							ZoneData zoneInnerPoint2 = elPipeBend.GetZoneInnerPoint(categoryName, checkModePoint2, isContainExternal);
							if (zoneInnerPoint2 != null && !list.Contains(zoneInnerPoint2.Name))
							{
								list.Add(zoneInnerPoint2.Name);
								dictionary[zoneInnerPoint2.Name] = 0.0;
							}
						}
					}
				}
			}
			if (list.Count == 0)
			{
				GC.KeepAlive(this);
				return resultNames;
			}
			// With more than one zone, names are sorted by the order the category's zone setting
			// uses; when isContainExternal is true, the setting that includes external zones is
			// read.
			if (list.Count > 1)
			{
				ZoneSetting zoneSetting = Database.ZoneSetting;
				if (isContainExternal)
				{
					zoneSetting = Database.ZoneSettingWithExternal;
				}
				ZoneCategory zoneCategory = zoneSetting[categoryName];
				if (zoneCategory != null)
				{
					list.Sort(new StringListComparer(zoneCategory.GetUsingNames()));
				}
			}
			// For ordinary runs, every zone with a non-negligible summed length is returned. If
			// none qualifies and no unnamed piece was seen, the first sorted zone is returned.
			if (!PartsID.IsSprinklerFlex() && !IsFlexibleDuct() && !IsNeck())
			{
				foreach (string current2 in list)
				{
					if (!ValleLia.Math.Calc.IsNearZero(dictionary[current2]))
					{
						resultNames.Add(current2);
					}
				}
				if (!existUnsetZone && resultNames.Count == 0 && list.Count != 0)
				{
					resultNames.Add(list[0]);
				}
			}
			else
			{
				// Flexible parts and necks report only the single zone with the longest summed
				// length, which must be at least 0.001 longer than the best so far. For example,
				// A=300 and B=500 give B. Finding such a zone clears existUnsetZone.
				double longestLength = 0.0;
				string value = list[0];
				foreach (string current3 in list)
				{
					if (longestLength + 0.001 < dictionary[current3])
					{
						value = current3;
						longestLength = dictionary[current3];
						existUnsetZone = false;
					}
				}
				resultNames.Add(value);
			}
			GC.KeepAlive(this);
			return resultNames;
		}

		/// <summary>
		/// 管軸方向の伸縮トラッカーを、接続されていない端に加える。各端のトラッカーは、
		/// もう一方の端を管軸へ投影した点を基点にして、その端の向きに伸縮する。
		/// </summary>
		private void AddModifyOnAxisTrackers(Trackers trackers, IDrawingSurface drawingSurface, ContainerNode containerNode)
		{
			ChainedItem chain1 = get_ChainedItem(1);
			ChainedItem chain2 = get_ChainedItem(2);
			// Both ends are needed because each handle's base point is the other end projected
			// onto its own axis.
			if (chain1 == null || chain2 == null)
			{
				return;
			}
			if (!chain1.ConnectEnd)
			{
				Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "EdgePointS", chain1.Point, chain1.Project(chain2.Point), chain1.Vector);
				if (tracker != null)
				{
					// Both handles get the same "|0.0|Non" suffix after the command
					// CreateModifyOnAxisTracker produced, and both get AddSubEdit mode.
					tracker.Command = tracker.Command + "|0.0|Non";
					tracker.Mode = TrackerMode.AddSubEdit;
					trackers.Add(tracker);
				}
			}
			if (!chain2.ConnectEnd)
			{
				Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "EdgePointE", chain2.Point, chain2.Project(chain1.Point), chain2.Vector);
				if (tracker != null)
				{
					tracker.Command = tracker.Command + "|0.0|Non";
					tracker.Mode = TrackerMode.AddSubEdit;
					trackers.Add(tracker);
				}
			}
		}
	}
}
