/*
 * Runs an interactive command that creates, moves, resizes and deletes polygonal openings on one
 * selected wall, floor, ceiling or roof. OnInitialize builds the panels and selectors. OnStart and
 * the mode handlers then choose between point picking for Create and clickable trackers for Move
 * and Delete. CreateTrackers copies the element's opening outlines into openingList, and later
 * handlers index into that copy with numbers parsed back out of tracker cursor names, so the copy
 * is rebuilt after every change. Previews are written to the element between CancelUpdateEntities
 * and FlushUpdateEntities and are kept only when the element's IsOpeningError reports no error.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Each handler identifies the element with four as casts and checks them in a fixed order:
	/// wall, then floor, ceiling and roof. An element that is none of these gets no outlines, no
	/// trackers and no projection.
	/// </summary>
	public class OpeningEdit : Command
	{
		/// <summary>
		/// Selection passed to OnInitialize, which accepts it only when it holds exactly one
		/// element. Every method reads index 0.
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// Point picker used for rectangle corners, for the single placement point and for a move's
		/// destination. It is created with the NoZ mode.
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// Picker for a replacement move base point. It becomes active only through
		/// basePointTracker.
		/// </summary>
		private SelectPoint baseSelectPoint;

		/// <summary>
		/// Picks a signed distance along moveVector while an edge is being resized.
		/// </summary>
		private SelectVectorOnAxis selectVectorOnAxis;

		/// <summary>
		/// Dashed outline preview of every opening on the element. It is rebuilt from the element's
		/// current state.
		/// </summary>
		private RubberOfPrimitive rubberItem;

		/// <summary>
		/// Outlines captured by CreateTrackers. Positions match the element's opening indices and
		/// the numbers embedded in tracker cursor names. Move and resize previews are computed from
		/// this copy, not from the element, so offsets never pile up across mouse moves.
		/// </summary>
		private List<PointArray> openingList;

		/// <summary>
		/// In-plane direction perpendicular to the edge being resized. It is set in
		/// TrackerModifyOnAxisClickedEvent.
		/// </summary>
		private Point moveVector;

		private OpeningEditPanel panelEdit;

		private OpeningCreatePanel panelCreate;

		/// <summary>
		/// Opening targeted by the last move, resize or delete tracker click.
		/// </summary>
		private int moveOpeningIndex;

		/// <summary>
		/// First vertex of the edge being resized. The edge runs to the next vertex and wraps to
		/// vertex 0 after the last one.
		/// </summary>
		private int moveIndex;

		/// <summary>
		/// Stays null until a move starts. It is hidden while a new base point is being picked and
		/// shown again afterwards.
		/// </summary>
		private Tracker basePointTracker;

		/// <summary>
		/// Re-reads every outline into openingList, then replaces all trackers. In Move mode, each
		/// opening gets one tracker per edge midpoint for resizing plus one at its centre for
		/// moving. In Delete mode, each opening gets one centre tracker. In Create mode no trackers
		/// are added, but the old ones are still cleared. For example, the square
		/// (0,0),(2,0),(2,2),(0,2) gets edge trackers at (1,0),(2,1),(1,2),(0,1).
		/// </summary>
		protected void CreateTrackers()
		{
			int i;
			Tracker tracker;
			Tracker tracker1;
			int j;
			Trackers trackers;
			int k;
			int next;
			AWall wall = this.selectEntity[0].Entity as AWall;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			// A fresh list is made on every call. If the element is none of the four types, the
			// list stays empty.
			this.openingList = new List<PointArray>();
			if (wall == null)
			{
				if (floor == null)
				{
					if (ceiling == null)
					{
						if (roof != null)
						{
							k = 0;
							// The guard keeps zero openings from adding anything. The count is
							// read again on each pass.
							if (0 < roof.GetOpeningCount())
							{
								do
								{
									this.openingList.Add(roof.GetOpeningPoints(k));
									k = k + 1;
								}
								while (k < roof.GetOpeningCount());
							}
						}
					}
					else
					{
						k = 0;
						if (0 < ceiling.GetOpeningCount())
						{
							do
							{
								this.openingList.Add(ceiling.GetOpeningPoints(k));
								k = k + 1;
							}
							while (k < ceiling.GetOpeningCount());
						}
					}
				}
				else
				{
					k = 0;
					if (0 < floor.GetOpeningCount())
					{
						do
						{
							this.openingList.Add(floor.GetOpeningPoints(k));
							k = k + 1;
						}
						while (k < floor.GetOpeningCount());
					}
				}
			}
			else
			{
				k = 0;
				if (0 < wall.GetOpeningCount())
				{
					do
					{
						this.openingList.Add(wall.GetOpeningPoints(k));
						k = k + 1;
					}
					while (k < wall.GetOpeningCount());
				}
			}
			trackers = new Trackers();
			// Create mode falls through with an empty set, so the later ClearTracker simply
			// removes all trackers.
			if (this.panelEdit.EditType != OpeningEditPanel.OpeningEditType.Move)
			{
				if (this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Delete)
				{
					j = 0;
					if (0 < this.openingList.Count)
					{
						do
						{
							tracker1 = new Tracker();
							tracker1.LayoutID = this.selectEntity[0].Layout.LayoutID;
							// The index in the name is the only link back to the opening.
							// TrackerDeleteClickedEvent parses it out with
							// GetParameterBracketToInt.
							tracker1.CursorName = string.Concat(new object[] { "Opening[", j, "].BasePoint" });
							tracker1.Clicked += new TrackerEventHandler(this.TrackerDeleteClickedEvent);
							tracker1.ToolTipText = "删除开孔。";
							tracker1.ClientColorNo = SystemColorNo.Tracker_OpeningDelete;
							tracker1.Viewport = this.selectEntity[0].Viewport;
							Point point = this.openingList[j].CenterPoint;
							tracker1.Point = point;
							trackers.Add(tracker1);
							j = j + 1;
						}
						while (j < this.openingList.Count);
					}
				}
			}
			else
			{
				i = 0;
				if (0 < this.openingList.Count)
				{
					do
					{
						k = 0;
						if (0 < this.openingList[i].Count)
						{
							do
							{
								tracker = new Tracker();
								tracker.LayoutID = this.selectEntity[0].Layout.LayoutID;
								// Gives names such as "Opening[2].Line[1]". Bracket 0 is read back
								// as the opening and bracket 1 as the edge.
								tracker.CursorName = string.Concat(new object[] { "Opening[", i, "].Line[", k, "]" });
								tracker.Clicked += new TrackerEventHandler(this.TrackerModifyOnAxisClickedEvent);
								// The last edge closes the polygon back to vertex 0. For example,
								// in a four-point outline edge 3 joins vertex 3 to vertex 0.
								if (k == this.openingList[i].Count - 1)
								{
									next = 0;
								}
								else
								{
									next = k + 1;
								}
								PointArray pointArray = this.openingList[i];
								PointArray pointArray1 = this.openingList[i];
								Point item = pointArray[k];
								Point item1 = pointArray1[next];
								// The tracker sits at the edge midpoint, and
								// TrackerModifyOnAxisClickedEvent later uses that position as the
								// axis origin.
								Point pressPoint = (item + item1) * 0.5;
								tracker.ToolTipText = "修改开孔尺寸。";
								tracker.ClientColorNo = SystemColorNo.Tracker_OpeningModifyOnAxis;
								tracker.Viewport = this.selectEntity[0].Viewport;
								tracker.Point = pressPoint;
								trackers.Add(tracker);
								k = k + 1;
							}
							while (k < this.openingList[i].Count);
						}
						// After the edge trackers, a centre tracker for moving the whole opening
						// is added.
						tracker = new Tracker();
						tracker.LayoutID = this.selectEntity[0].Layout.LayoutID;
						tracker.CursorName = string.Concat(new object[] { "Opening[", i, "].BasePoint" });
						tracker.Clicked += new TrackerEventHandler(this.TrackerMoveClickedEvent);
						tracker.ToolTipText = "移动开孔。";
						tracker.ClientColorNo = SystemColorNo.Tracker_OpeningMove;
						tracker.Viewport = this.selectEntity[0].Viewport;
						Point centerPoint = this.openingList[i].CenterPoint;
						tracker.Point = centerPoint;
						trackers.Add(tracker);
						i = i + 1;
					}
					while (i < this.openingList.Count);
				}
			}
			// Old trackers are cleared first, so none from an earlier copy of the outlines can
			// survive with stale indices.
			base.ClearTracker();
			base.AddTrackers(trackers);
		}

		/// <summary>
		/// Redraws all outlines from the element's live data rather than from openingList. This
		/// lets it show the preview that OnMovePoint or OnMoveVectorOnAxis just wrote. Each edge
		/// becomes one line, including the closing edge from the last vertex back to the first.
		/// </summary>
		protected void CreateRubbers()
		{
			List<PointArray> pointArrays;
			int i;
			ValleLia.Primitives.Line line;
			int j;
			int k;
			int next;
			AWall wall = this.selectEntity[0].Entity as AWall;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			pointArrays = new List<PointArray>();
			if (wall == null)
			{
				if (floor == null)
				{
					if (ceiling == null)
					{
						if (roof != null)
						{
							k = 0;
							if (0 < roof.GetOpeningCount())
							{
								do
								{
									pointArrays.Add(roof.GetOpeningPoints(k));
									k = k + 1;
								}
								while (k < roof.GetOpeningCount());
							}
						}
					}
					else
					{
						k = 0;
						if (0 < ceiling.GetOpeningCount())
						{
							do
							{
								pointArrays.Add(ceiling.GetOpeningPoints(k));
								k = k + 1;
							}
							while (k < ceiling.GetOpeningCount());
						}
					}
				}
				else
				{
					k = 0;
					if (0 < floor.GetOpeningCount())
					{
						do
						{
							pointArrays.Add(floor.GetOpeningPoints(k));
							k = k + 1;
						}
						while (k < floor.GetOpeningCount());
					}
				}
			}
			else
			{
				k = 0;
				if (0 < wall.GetOpeningCount())
				{
					do
					{
						pointArrays.Add(wall.GetOpeningPoints(k));
						k = k + 1;
					}
					while (k < wall.GetOpeningCount());
				}
			}
			// Lines from the previous draw are dropped before refilling.
			this.rubberItem.Clear();
			i = 0;
			if (0 < pointArrays.Count)
			{
				do
				{
					j = 0;
					if (0 < pointArrays[i].Count)
					{
						do
						{
							if (j == pointArrays[i].Count - 1)
							{
								next = 0;
							}
							else
							{
								next = j + 1;
							}
							line = new ValleLia.Primitives.Line();
							PointArray pointArray = pointArrays[i];
							PointArray pointArray1 = pointArrays[i];
							Point point = pointArray[j];
							line.Shape.S = point;
							Point point1 = pointArray1[next];
							line.Shape.E = point1;
							line.PenColor = 7;
							line.PenPattern = 2;
							line.PenWidth = 1;
							this.rubberItem.Add(line);
							j = j + 1;
						}
						while (j < pointArrays[i].Count);
					}
					i = i + 1;
				}
				while (i < pointArrays.Count);
			}
			// The rubber is made visible even when there are no openings to draw.
			this.rubberItem.Visible = true;
		}

		/// <summary>
		/// Picks the prompt from the edit mode. In Create mode the prompt also depends on the radio
		/// type and how many points are picked. In Move mode it depends on which selector is
		/// active.
		/// </summary>
		protected void SetOperationMessage()
		{
			switch (this.panelEdit.EditType)
			{
				case OpeningEditPanel.OpeningEditType.Create:
				{
					// RadioType 0 is a two-corner rectangle, so a count of 1 means the first
					// corner is already placed.
					if (this.panelCreate.RadioType == 0)
					{
						if (this.selectPoint.Count != 1)
						{
							base.OperationMessage = "指定开孔的顶点";
							return;
						}
						else
						{
							base.OperationMessage = "指定对角的另一顶点";
							return;
						}
					}
					else if (this.panelCreate.RadioType == 1)
					{
						if (this.selectPoint.Count != 1)
						{
							base.OperationMessage = "指定布置开孔的位置。选项卡中的[基准位置]指定的位置为基准。";
							return;
						}
						else
						{
							base.OperationMessage = "指定开孔的顶点";
							return;
						}
					}
					else
					{
						return;
					}
				}
				case OpeningEditPanel.OpeningEditType.Move:
				{
					// The Move sub-state is read from the active selector. A null selector means
					// no opening is chosen yet, selectPoint means the destination is being picked,
					// baseSelectPoint means a new base is being picked, and selectVectorOnAxis
					// means an edge is being resized.
					if (base.SelectItem != this.selectVectorOnAxis)
					{
						if (base.SelectItem != this.selectPoint)
						{
							if (base.SelectItem != this.baseSelectPoint)
							{
								base.OperationMessage = "指定要移动或尺寸修改的开孔";
								return;
							}
							else
							{
								base.OperationMessage = "修改要移动对象的基点。";
								return;
							}
						}
						else
						{
							base.OperationMessage = "指定移动后的位置";
							return;
						}
					}
					else
					{
						base.OperationMessage = "指定更改后的位置";
						return;
					}
				}
				case OpeningEditPanel.OpeningEditType.Delete:
				{
					base.OperationMessage = "指定要删除的开孔";
					return;
				}
				default:
				{
					return;
				}
			}
		}

		/// <summary>
		/// Projects both picks onto the element's plane and builds a rectangle aligned to the frame
		/// axes, with the picks on opposite corners. Width and height are absolute valvavan
		/// products of the diagonal with xVector and yVector. For example, components of 4 and -2
		/// give width 4 and height 2. The corners are then middle+(2,1), middle+(-2,1),
		/// middle+(-2,-1) and middle+(2,-1), in that order.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool SetOpening(SelectedPoint p1, SelectedPoint p2)
		{
			Point planeNormal;
			PointArray pointArray;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			AWall wall = this.selectEntity[0].Entity as AWall;
			Point firstPoint = new Point();
			Point secondPoint = new Point();
			if (wall == null)
			{
				if (floor == null)
				{
					if (ceiling == null)
					{
						if (roof != null)
						{
							planeNormal = roof.Normal;
							firstPoint = Plane.Project(roof.BasePoint, planeNormal, p1.Point, p2.Normal);
							planeNormal = roof.Normal;
							secondPoint = Plane.Project(roof.BasePoint, planeNormal, p2.Point, p2.Normal);
						}
					}
					else
					{
						planeNormal = ceiling.Normal;
						firstPoint = Plane.Project(ceiling.BasePoint, planeNormal, p1.Point, p2.Normal);
						planeNormal = ceiling.Normal;
						secondPoint = Plane.Project(ceiling.BasePoint, planeNormal, p2.Point, p2.Normal);
					}
				}
				else
				{
					planeNormal = floor.Normal;
					firstPoint = Plane.Project(floor.BasePoint, planeNormal, p1.Point, p2.Normal);
					planeNormal = floor.Normal;
					secondPoint = Plane.Project(floor.BasePoint, planeNormal, p2.Point, p2.Normal);
				}
			}
			else
			{
				// For a wall the plane normal is its YVector, which is also what GetVectorOfFrame
				// returns as the wall's zv.
				planeNormal = wall.YVector;
				firstPoint = Plane.Project(wall.BasePoint, planeNormal, p1.Point, p2.Normal);
				planeNormal = wall.YVector;
				secondPoint = Plane.Project(wall.BasePoint, planeNormal, p2.Point, p2.Normal);
			}
			// This is called before AddOpening on every preview. The callers later flush on
			// success or cancel on error, so repeated mouse moves build one pending opening at a
			// time.
			base.CancelUpdateEntities();
			Point middlePoint = (firstPoint + secondPoint) * 0.5;
			Point xVector = new Point();
			Point yVector = new Point();
			Point zVector = new Point();
			this.GetVectorOfFrame(ref xVector, ref yVector, ref zVector);
			double width = System.Math.Abs(Point.Valvavan(secondPoint - firstPoint, xVector));
			double height = System.Math.Abs(Point.Valvavan(secondPoint - firstPoint, yVector));
			pointArray = new PointArray();
			Point point3 = yVector * height * 0.5;
			Point point4 = xVector * width * 0.5;
			Point item = middlePoint + point4 + point3;
			pointArray.Add(item);
			Point point5 = yVector * height * 0.5;
			Point point6 = xVector * width * 0.5;
			Point point7 = middlePoint - point6 + point5;
			pointArray.Add(point7);
			Point point8 = yVector * height * 0.5;
			Point point9 = xVector * width * 0.5;
			Point point10 = middlePoint - point9 - point8;
			pointArray.Add(point10);
			Point point11 = yVector * height * 0.5;
			Point point12 = xVector * width * 0.5;
			Point point13 = middlePoint + point12 - point11;
			pointArray.Add(point13);
			return this.SetPointsToFrame(pointArray);
		}

		/// <summary>
		/// Places an opening of the panel's Width and Height against one picked point. The panel's
		/// Position chooses which point of the rectangle lands on the pick. Width fraction 0 puts
		/// the pick on the left edge and 1 on the right. Height fraction 1 puts it on the top edge
		/// and 0 on the bottom.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool SetOpening(SelectedPoint center)
		{
			base.CancelUpdateEntities();
			Point xVector = default(Point);
			Point yVector = default(Point);
			Point zVector = default(Point);
			this.GetVectorOfFrame(ref xVector, ref yVector, ref zVector);
			// The frame x axis is flipped to agree with the picked point's own Vector, so "left"
			// and "right" follow the viewer rather than the element.
			if (Point.Valvavan(center.Vector, xVector) < 0)
			{
				xVector.Reverse();
			}
			// The y axis is matched in the same way to the picked Normal crossed with Vector.
			Point crossVector = Point.Cross(center.Normal, center.Vector);
			if (Point.Valvavan(crossVector.UnitVector(), yVector) < 0)
			{
				yVector.Reverse();
			}
			AWall wall = this.selectEntity[0].Entity as AWall;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			// If the element is none of the four types, the pick is used without projection.
			Point point2 = center.Point;
			if (wall != null)
			{
				Point planeNormal = wall.YVector;
				point2 = Plane.Project(wall.BasePoint, planeNormal, point2, center.Normal);
			}
			else if (floor != null)
			{
				Point planeNormal = floor.Normal;
				point2 = Plane.Project(floor.BasePoint, planeNormal, point2, center.Normal);
			}
			else if (ceiling != null)
			{
				Point planeNormal = ceiling.Normal;
				point2 = Plane.Project(ceiling.BasePoint, planeNormal, point2, center.Normal);
			}
			else if (roof != null)
			{
				Point planeNormal = roof.Normal;
				point2 = Plane.Project(roof.BasePoint, planeNormal, point2, center.Normal);
			}
			PointArray pointArray = new PointArray();
			// These defaults act as Center for any Position value not listed below.
			double width = 0.5;
			double height = 0.5;
			switch (this.panelCreate.Position)
			{
				case Alignment.LeftTop:
				{
					width = 0;
					height = 1;
					break;
				}
				case Alignment.Top:
				{
					width = 0.5;
					height = 1;
					break;
				}
				case Alignment.RightTop:
				{
					width = 1;
					height = 1;
					break;
				}
				case Alignment.Left:
				{
					width = 0;
					height = 0.5;
					break;
				}
				case Alignment.Center:
				{
					width = 0.5;
					height = 0.5;
					break;
				}
				case Alignment.Right:
				{
					width = 1;
					height = 0.5;
					break;
				}
				case Alignment.LeftBottom:
				{
					width = 0;
					height = 0;
					break;
				}
				case Alignment.Bottom:
				{
					width = 0.5;
					height = 0;
					break;
				}
				case Alignment.RightBottom:
				{
					width = 1;
					height = 0;
					break;
				}
			}
			// For example, with Width 2, Height 1, width fraction 0 and height fraction 1, the
			// corners are p+(2,0), p, p-(0,1) and p+(2,-1): a top anchor hangs the opening below p.
			Point point6 = yVector * this.panelCreate.Height * (1 - height);
			Point width1 = xVector * this.panelCreate.Width;
			// rightFraction is the share of Width that lies to the right of the anchor. For
			// example, width fraction 0.5 leaves 0.5 on each side.
			double rightFraction = 1 - width;
			Point point7 = width1 * rightFraction;
			Point item = point2 + point7 + point6;
			pointArray.Add(item);
			Point point8 = yVector * this.panelCreate.Height * (1 - height);
			Point point9 = xVector * this.panelCreate.Width * width;
			Point point10 = point2 - point9 + point8;
			pointArray.Add(point10);
			// The third corner is the lower-left: the full width-fraction share to the left and
			// the full height-fraction share below.
			Point height1 = yVector * this.panelCreate.Height;
			Point point11 = height1 * height;
			Point width2 = xVector * this.panelCreate.Width * width;
			Point point12 = point2 - width2 - point11;
			pointArray.Add(point12);
			Point point13 = yVector * this.panelCreate.Height * height;
			Point point14 = xVector * this.panelCreate.Width * rightFraction;
			Point point15 = point2 + point14 - point13;
			pointArray.Add(point15);
			// The result is true only when the element accepts the outline without an opening
			// error.
			return this.SetPointsToFrame(pointArray);
		}

		/// <summary>
		/// Adds the outline as a new opening and reports whether the element then has no opening
		/// error. For a non-matching element nothing is added and true is returned. Callers treat
		/// false as a signal to cancel the pending change.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool SetPointsToFrame(PointArray points)
		{
			bool isValid;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			AWall wall = this.selectEntity[0].Entity as AWall;
			isValid = true;
			if (wall == null)
			{
				if (floor == null)
				{
					if (ceiling == null)
					{
						if (roof != null)
						{
							roof.AddOpening(points);
							isValid = !roof.IsOpeningError();
						}
					}
					else
					{
						ceiling.AddOpening(points);
						isValid = !ceiling.IsOpeningError();
					}
				}
				else
				{
					floor.AddOpening(points);
					isValid = !floor.IsOpeningError();
				}
			}
			else
			{
				wall.AddOpening(points);
				isValid = !wall.IsOpeningError();
			}
			return isValid;
		}

		/// <summary>
		/// Returns the element's in-plane x and y axes and its normal. Floors, ceilings and roofs
		/// use Vector, YVector and Normal. A wall supplies Vector, then Normal as the in-plane y,
		/// then YVector as the normal, which matches the wall projections elsewhere. For other
		/// elements the refs keep the values the caller passed in.
		/// </summary>
		protected void GetVectorOfFrame(ref Point xv, ref Point yv, ref Point zv)
		{
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			AWall wall = this.selectEntity[0].Entity as AWall;
			if (wall == null)
			{
				if (floor == null)
				{
					if (ceiling == null)
					{
						if (roof != null)
						{
							xv = roof.Vector;
							yv = roof.YVector;
							zv = roof.Normal;
							return;
						}
						else
						{
							return;
						}
					}
					else
					{
						xv = ceiling.Vector;
						yv = ceiling.YVector;
						zv = ceiling.Normal;
						return;
					}
				}
				else
				{
					xv = floor.Vector;
					yv = floor.YVector;
					zv = floor.Normal;
					return;
				}
			}
			else
			{
				xv = wall.Vector;
				yv = wall.Normal;
				zv = wall.YVector;
				return;
			}
		}

		/// <summary>
		/// Enters Create: restarts point picking from scratch and hides the outline preview.
		/// </summary>
		protected void ClickContextMenuItemCreate(object sender, EventArgs e)
		{
			this.panelEdit.EditType = OpeningEditPanel.OpeningEditType.Create;
			this.panelCreate.Enabled = true;
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			base.SelectItem = this.selectPoint;
			this.rubberItem.Visible = false;
			this.SetOperationMessage();
		}

		/// <summary>
		/// Enters Delete: clears the active selector so the trackers take input, then rebuilds
		/// trackers and outlines.
		/// </summary>
		protected void ClickContextMenuItemDelete(object sender, EventArgs e)
		{
			this.panelEdit.EditType = OpeningEditPanel.OpeningEditType.Delete;
			this.panelCreate.Enabled = false;
			base.SelectItem = null;
			this.CreateTrackers();
			this.CreateRubbers();
			this.SetOperationMessage();
		}

		/// <summary>
		/// Enters Move in the same way as Delete, with move and resize trackers.
		/// </summary>
		protected void ClickContextMenuItemMove(object sender, EventArgs e)
		{
			this.panelEdit.EditType = OpeningEditPanel.OpeningEditType.Move;
			this.panelCreate.Enabled = false;
			base.SelectItem = null;
			this.CreateTrackers();
			this.CreateRubbers();
			this.SetOperationMessage();
		}

		/// <summary>
		/// Changing the create radio discards any half-built preview and restarts corner or
		/// position picking.
		/// </summary>
		public void CreateModeChangedEvent(object sender, EventArgs e)
		{
			base.CancelUpdateEntities();
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			this.SetOperationMessage();
		}

		/// <summary>
		/// Responds to the edit panel's own mode change. It clears trackers and pending previews
		/// first, then sets up either point picking or trackers for the new mode.
		/// </summary>
		public void EditModeChangedEvent(object sender, EventArgs e)
		{
			base.ClearTracker();
			base.CancelUpdateEntities();
			if (this.panelEdit.EditType != OpeningEditPanel.OpeningEditType.Create)
			{
				this.panelCreate.Enabled = false;
				base.SelectItem = null;
				this.CreateTrackers();
				this.CreateRubbers();
			}
			else
			{
				this.panelCreate.Enabled = true;
				this.selectPoint.Clear();
				this.selectPoint.SetBasePoint();
				base.SelectItem = this.selectPoint;
				this.rubberItem.Visible = false;
			}
			this.SetOperationMessage();
		}

		/// <summary>
		/// Builds the context menu with one button per mode. The fifth argument is true only for
		/// the button matching the current EditType. The create options panel wraps panelCreate and
		/// is disabled outside Create.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel contextPanel = new ContextPanel();
			contextPanel.AddButton("开孔绘制", null, null, true, this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create, new EventHandler(this.ClickContextMenuItemCreate));
			contextPanel.AddButton("开孔移动", null, null, true, this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Move, new EventHandler(this.ClickContextMenuItemMove));
			contextPanel.AddButton("开孔删除", null, null, true, this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Delete, new EventHandler(this.ClickContextMenuItemDelete));
			contextPanel.AddSeparator();
			OpeningCreateContextPanel createContextPanel = new OpeningCreateContextPanel(this.panelCreate);
			if (this.panelEdit.EditType != OpeningEditPanel.OpeningEditType.Create)
			{
				createContextPanel.Enabled = false;
			}
			contextPanel.AddControl(createContextPanel);
			contextForm.Panel = contextPanel;
		}

		/// <summary>
		/// The command is available only for exactly one selected element whose plane is not seen
		/// edge-on. A valvavan product near zero between the plane normal and the view normal means
		/// points could not be projected onto the plane. Any other entity type keeps a zero normal
		/// and stays disabled.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = false;
			if (selectEntity.Count == 1)
			{
				Point planeNormal = new Point();
				AWall wall = selectEntity[0].Entity as AWall;
				AFloor floor = selectEntity[0].Entity as AFloor;
				ACeiling ceiling = selectEntity[0].Entity as ACeiling;
				ARoof roof = selectEntity[0].Entity as ARoof;
				if (wall != null)
				{
					planeNormal = wall.YVector;
				}
				else if (floor != null)
				{
					planeNormal = floor.Normal;
				}
				else if (ceiling != null)
				{
					planeNormal = ceiling.Normal;
				}
				else if (roof != null)
				{
					planeNormal = roof.Normal;
				}
				// The view normal comes from the selected element's viewport.
				Point viewNormal = selectEntity[0].Viewport.Normal;
				double valvavan = Point.Valvavan(planeNormal, viewNormal);
				if (!Calc.IsNearZero(valvavan))
				{
					status.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Steps back one level. In Create mode, and when no selector is active in Move or Delete,
		/// it undoes the last flushed edit if any exist, otherwise it ends the command. While a new
		/// base point is being picked, it returns to destination picking with the opening centre as
		/// base. While a destination or edge distance is being picked, it drops the preview and
		/// returns to the trackers.
		/// </summary>
		public override void OnBack()
		{
			if (this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create)
			{
				if (this.FlushCount != 0)
				{
					this.Undo();
				}
				else
				{
					this.CommandEnd();
				}
			}
			else if (base.SelectItem != this.selectPoint && base.SelectItem != this.selectVectorOnAxis)
			{
				if (base.SelectItem != this.baseSelectPoint)
				{
					if (this.FlushCount != 0)
					{
						this.Undo();
						// Undo changes the element's openings, so trackers and outlines are
						// rebuilt to match the restored indices.
						this.CreateTrackers();
						this.CreateRubbers();
					}
					else
					{
						this.CommandEnd();
					}
				}
				else
				{
					Point point = this.openingList[this.moveOpeningIndex].CenterPoint;
					this.selectPoint.SetBasePoint(point);
					base.SelectItem = this.selectPoint;
					Tracker tracker = this.basePointTracker;
					if (tracker != null)
					{
						tracker.Visible = true;
					}
				}
			}
			else
			{
				// The unflushed move or resize preview is discarded before the trackers return.
				base.CancelUpdateEntities();
				this.CreateTrackers();
				this.CreateRubbers();
				base.SelectItem = null;
			}
			this.SetOperationMessage();
		}

		/// <summary>
		/// Back is disabled only in Create mode once at least one point has been picked. Everywhere
		/// else it stays available.
		/// </summary>
		public override void OnBackStatus(CommandStatus status)
		{
			if (this.panelEdit.EditType != OpeningEditPanel.OpeningEditType.Create || this.selectPoint.Count <= 0)
			{
				status.Enabled = true;
			}
			else
			{
				status.Enabled = false;
			}
		}

		/// <summary>
		/// Rejects any selection that is not exactly one element, and rejects arc walls with an
		/// error message. It then creates both panels, the two NoZ point pickers, the axis picker
		/// and the rubber with a fixed colour, and subscribes to the panel change events.
		/// SelectItem starts as the entity selection until OnStart replaces it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (selectEntity.Count != 1)
			{
				return false;
			}
			else
			{
				this.selectEntity = selectEntity;
				AWall item = selectEntity[0].Entity as AWall;
				if (item != null && item.Type == AWall.WallType.Arc)
				{
					Message.Error("无法在圆弧墙上开孔");
					return false;
				}
				else
				{
					OpeningEditPanel openingEditPanel = new OpeningEditPanel();
					this.panelEdit = openingEditPanel;
					base.AddPanel(openingEditPanel, 10);
					OpeningCreatePanel openingCreatePanel = new OpeningCreatePanel();
					this.panelCreate = openingCreatePanel;
					base.AddPanel(openingCreatePanel, 10);
					SelectPoint selectPoint = new SelectPoint();
					this.selectPoint = selectPoint;
					selectPoint.SelectMode = SelectPoint.SelectModeFlags.NoZ;
					this.selectVectorOnAxis = new SelectVectorOnAxis();
					SelectPoint selectPoint1 = new SelectPoint();
					this.baseSelectPoint = selectPoint1;
					selectPoint1.CursorName = "SelectPointMoveBasePoint";
					this.baseSelectPoint.SelectMode = SelectPoint.SelectModeFlags.NoZ;
					this.rubberItem = new RubberOfPrimitive();
					this.rubberItem.SetFixColor(Application.SystemColors.Rubber);
					base.SelectItem = selectEntity;
					this.panelEdit.PanelChanged += new EventHandler(this.EditModeChangedEvent);
					this.panelCreate.RadioChanged += new EventHandler(this.CreateModeChangedEvent);
					this.basePointTracker = null;
					return true;
				}
			}
		}

		public override void OnEnter()
		{
			base.CommandEnd();
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// Any unflushed preview is dropped when the pointer leaves.
		/// </summary>
		public override void OnLeavePoint()
		{
			base.CancelUpdateEntities();
		}

		/// <summary>
		/// Accepts a point only when the plane normal from GetVectorOfFrame is not edge-on to the
		/// view. The viewport normal is used when the point has a viewport, otherwise the point's
		/// own Normal. This is the same test OnCommandStatus applies before the command starts.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			double num;
			Point normal;
			Point vector = new Point();
			Point normal1 = new Point();
			Point normal2 = new Point();
			this.GetVectorOfFrame(ref vector, ref normal1, ref normal2);
			Viewport viewport = tempItem.Viewport;
			if (viewport != null)
			{
				normal = viewport.Normal;
				num = Point.Valvavan(normal2, normal);
			}
			else
			{
				num = Point.Valvavan(normal2, tempItem.Normal);
			}
			return !Calc.IsNearZero(num);
		}

		/// <summary>
		/// Drives live previews. In Create mode with RadioType 0, it previews the rectangle from
		/// the first corner to the cursor. With RadioType 1 and no pick yet, it previews the placed
		/// opening at the cursor. In Move mode it shifts the chosen opening by the cursor offset.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create)
			{
				if (this.panelCreate.RadioType == 0)
				{
					if (this.selectPoint.Count == 1)
					{
						this.SetOpening(this.selectPoint[0], tempItem);
					}
				}
				else if (this.panelCreate.RadioType == 1 && this.selectPoint.Count == 0)
				{
					this.SetOpening(tempItem);
				}
			}
			else if (this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Move)
			{
				if (base.SelectItem == this.baseSelectPoint)
				{
					// While a base point is being picked, the opening is not moved and only the
					// outlines are redrawn.
					this.CreateRubbers();
				}
				else
				{
					Point centerPoint = this.openingList[this.moveOpeningIndex].CenterPoint;
					// The offset is measured from the centre in the copied outline, or from a
					// chosen base point when one exists. For example, centre (1,1) and cursor
					// (4,1) give offset (3,0), which shifts every vertex 3 along x.
					Point offset = tempItem.Point - centerPoint;
					if (this.baseSelectPoint != null && this.baseSelectPoint.Count > 0)
					{
						offset = tempItem.Point - this.baseSelectPoint[0].Point;
					}
					PointArray points = new PointArray();
					// The moved points are built from the openingList copy, so each call offsets
					// the original outline rather than the last preview.
					for (int i = 0; i < this.openingList[this.moveOpeningIndex].Count; i++)
					{
						Point movedPoint = this.openingList[this.moveOpeningIndex][i] + offset;
						points.Add(movedPoint);
					}
					AWall wall = this.selectEntity[0].Entity as AWall;
					AFloor floor = this.selectEntity[0].Entity as AFloor;
					ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
					ARoof roof = this.selectEntity[0].Entity as ARoof;
					base.CancelUpdateEntities();
					if (wall != null)
					{
						wall.SetOpeningPoints(this.moveOpeningIndex, points);
					}
					else if (floor != null)
					{
						floor.SetOpeningPoints(this.moveOpeningIndex, points);
					}
					else if (ceiling != null)
					{
						ceiling.SetOpeningPoints(this.moveOpeningIndex, points);
					}
					else if (roof != null)
					{
						roof.SetOpeningPoints(this.moveOpeningIndex, points);
					}
					this.CreateRubbers();
				}
			}
		}

		/// <summary>
		/// Handles a completed pick. In RadioType 0, the first corner becomes the base point, and
		/// the second corner commits the rectangle or reports an error, then picking restarts. In
		/// RadioType 1, one pick commits the placed opening. In Move mode, a picked base point
		/// switches to destination picking, and any other pick commits the move when the element
		/// reports no opening error.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			// entityName holds a display name for the element type and is used only in the error
			// message.
			string entityName = null;
			AWall wall = this.selectEntity[0].Entity as AWall;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			if (wall != null)
			{
				entityName = "墙";
			}
			else if (floor != null)
			{
				entityName = "楼板";
			}
			else if (ceiling != null)
			{
				entityName = "吊顶";
			}
			else if (roof != null)
			{
				entityName = "屋顶";
			}
			if (this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create)
			{
				if (this.panelCreate.RadioType == 0)
				{
					if (this.selectPoint.Count == 0)
					{
						base.CancelUpdateEntities();
						this.selectPoint.SetBasePoint();
					}
					else if (this.selectPoint.Count == 1)
					{
						this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
						this.selectPoint.Panel.AnglePitch = "X,Y";
						this.selectPoint.Panel.LengthPitchModel = 0;
					}
					else if (this.selectPoint.Count == 2)
					{
						// SetOpening is run again with the two final picks, which replaces the
						// last mouse-move preview before the flush.
						if (this.SetOpening(this.selectPoint[0], this.selectPoint[1]))
						{
							base.FlushUpdateEntities();
						}
						else
						{
							base.CancelUpdateEntities();
							Message.Error(string.Format("{0}范围以外以及要打断{0}时无法绘制开孔。", entityName));
						}
						this.selectPoint.Clear();
						this.selectPoint.SetBasePoint();
					}
				}
				else if (this.panelCreate.RadioType == 1 && this.selectPoint.Count == 1)
				{
					if (this.SetOpening(this.selectPoint[0]))
					{
						base.FlushUpdateEntities();
					}
					else
					{
						base.CancelUpdateEntities();
						Message.Error(string.Format("{0}范围以外以及要打断{0}时无法绘制开孔。", entityName));
					}
					this.selectPoint.Clear();
				}
			}
			else if (this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Move)
			{
				if (base.SelectItem == this.baseSelectPoint)
				{
					// The new base point becomes selectPoint's reference, and the base tracker is
					// shown at it for the destination pick.
					SelectedPoint basePoint = this.baseSelectPoint[0];
					this.selectPoint.SetBasePoint(basePoint.Point);
					base.SelectItem = this.selectPoint;
					if (this.basePointTracker != null)
					{
						this.basePointTracker.Visible = true;
						this.basePointTracker.Point = basePoint.Point;
					}
				}
				else
				{
					bool isError = false;
					if (wall != null)
					{
						isError = wall.IsOpeningError();
					}
					else if (floor != null)
					{
						isError = floor.IsOpeningError();
					}
					else if (ceiling != null)
					{
						isError = ceiling.IsOpeningError();
					}
					else if (roof != null)
					{
						isError = roof.IsOpeningError();
					}
					if (isError)
					{
						base.CancelUpdateEntities();
						Message.Error(string.Format("{0}范围以外以及要打断{0}时无法绘制开孔。", entityName));
					}
					else
					{
						base.FlushUpdateEntities();
					}
					// With no selector active, input goes back to the freshly rebuilt trackers.
					base.SelectItem = null;
					this.CreateTrackers();
					this.CreateRubbers();
				}
			}
			this.SetOperationMessage();
		}

		/// <summary>
		/// Previews an edge resize. Both endpoints of edge moveIndex in the copied outline are
		/// shifted by moveVector times the picked value, and the other vertices stay put. For
		/// example, with moveVector (0,-1) and value 0.5, the edge (0,0)-(2,0) becomes
		/// (0,-0.5)-(2,-0.5).
		/// </summary>
		public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			int index = this.moveIndex;
			int next;
			if (index == this.openingList[this.moveOpeningIndex].Count - 1)
			{
				next = 0;
			}
			else
			{
				next = index + 1;
			}
			PointArray points = new PointArray();
			// The new array is filled from the openingList copy, not from the element, so each
			// call applies the full offset to the original edge.
			points.Add(this.openingList[this.moveOpeningIndex]);
			Point offset = this.moveVector * tempItem.Value;
			points[index] = points[index] + offset;
			Point nextOffset = this.moveVector * tempItem.Value;
			points[next] = points[next] + nextOffset;
			AWall wall = this.selectEntity[0].Entity as AWall;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			base.CancelUpdateEntities();
			if (wall != null)
			{
				wall.SetOpeningPoints(this.moveOpeningIndex, points);
			}
			else if (floor != null)
			{
				floor.SetOpeningPoints(this.moveOpeningIndex, points);
			}
			else if (ceiling != null)
			{
				ceiling.SetOpeningPoints(this.moveOpeningIndex, points);
			}
			else if (roof != null)
			{
				roof.SetOpeningPoints(this.moveOpeningIndex, points);
			}
			this.CreateRubbers();
		}

		/// <summary>
		/// Commits or rolls back the resize previewed by OnMoveVectorOnAxis, using the same error
		/// check as a move commit. It then returns to tracker selection.
		/// </summary>
		public override void OnSelectVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			string entityName = null;
			AWall wall = this.selectEntity[0].Entity as AWall;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			if (wall != null)
			{
				entityName = "墙";
			}
			else if (floor != null)
			{
				entityName = "楼板";
			}
			else if (ceiling != null)
			{
				entityName = "吊顶";
			}
			else if (roof != null)
			{
				entityName = "屋顶";
			}
			bool isError = false;
			if (wall != null)
			{
				isError = wall.IsOpeningError();
			}
			else if (floor != null)
			{
				isError = floor.IsOpeningError();
			}
			else if (ceiling != null)
			{
				isError = ceiling.IsOpeningError();
			}
			else if (roof != null)
			{
				isError = roof.IsOpeningError();
			}
			if (isError)
			{
				base.CancelUpdateEntities();
				Message.Error(string.Format("{0}范围以外以及要打断{0}时无法绘制开孔。", entityName));
			}
			else
			{
				base.FlushUpdateEntities();
			}
			base.SelectItem = null;
			this.CreateTrackers();
			this.CreateRubbers();
			this.SetOperationMessage();
		}

		/// <summary>
		/// Registers the outline rubber, then opens in the mode the edit panel already shows.
		/// Create mode starts with point picking and the rubber hidden. The other modes start with
		/// trackers.
		/// </summary>
		public override void OnStart()
		{
			base.AddRubberItem(this.rubberItem);
			if (this.panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create)
			{
				this.panelCreate.Enabled = true;
				base.SelectItem = this.selectPoint;
				this.rubberItem.Visible = false;
			}
			else
			{
				this.panelCreate.Enabled = false;
				base.SelectItem = null;
				this.CreateTrackers();
				this.CreateRubbers();
			}
			this.SetOperationMessage();
		}

		/// <summary>
		/// Removes the opening whose index is parsed from the clicked tracker's name, then flushes
		/// at once. The trackers are rebuilt afterwards because later openings shift down. For
		/// example, deleting opening 1 of 3 makes the former opening 2 become opening 1.
		/// </summary>
		public void TrackerDeleteClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			this.moveOpeningIndex = StringConvert.GetParameterBracketToInt(tracker.CursorName, 0);
			base.ClearTracker();
			AWall wall = this.selectEntity[0].Entity as AWall;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			if (wall != null)
			{
				wall.RemoveOpeningAt(this.moveOpeningIndex);
			}
			else if (floor != null)
			{
				floor.RemoveOpeningAt(this.moveOpeningIndex);
			}
			else if (ceiling != null)
			{
				ceiling.RemoveOpeningAt(this.moveOpeningIndex);
			}
			else if (roof != null)
			{
				roof.RemoveOpeningAt(this.moveOpeningIndex);
			}
			base.FlushUpdateEntities();
			this.CreateTrackers();
			this.CreateRubbers();
		}

		/// <summary>
		/// Starts an edge resize. It parses the opening and edge indices from the tracker name and
		/// takes the edge direction from start to next vertex. It turns that direction 90 degrees
		/// about the negated plane normal to get an in-plane perpendicular. The axis picker then
		/// runs along that perpendicular through the edge midpoint.
		/// </summary>
		public void TrackerModifyOnAxisClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			Point startPoint;
			int openingIndex = StringConvert.GetParameterBracketToInt(tracker.CursorName, 0);
			this.moveOpeningIndex = openingIndex;
			int lineIndex = StringConvert.GetParameterBracketToInt(tracker.CursorName, 1);
			this.moveIndex = lineIndex;
			int item = lineIndex;
			int nextIndex = 0;
			// nextIndex stays 0 for the last edge, closing the polygon.
			if (item != this.openingList[this.moveOpeningIndex].Count - 1)
			{
				nextIndex = item + 1;
			}
			Point endPoint = this.openingList[this.moveOpeningIndex][nextIndex];
			startPoint = this.openingList[this.moveOpeningIndex][item];
			Point lineVector = (new ValleLia.Math.Line(startPoint, endPoint)).Vector;
			this.moveVector = lineVector;
			AWall wall = this.selectEntity[0].Entity as AWall;
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			Point point = new Point();
			if (wall != null)
			{
				point = wall.YVector;
			}
			else if (floor != null)
			{
				point = floor.Normal;
			}
			else if (ceiling != null)
			{
				point = ceiling.Normal;
			}
			else if (roof != null)
			{
				point = roof.Normal;
			}
			// The plane normal is chosen with the same per-type rule used for projection, so the
			// rotation stays within the element's plane.
			Point normal1 = -point;
			this.moveVector.RotateV(normal1, 90);
			base.ClearTracker();
			base.SelectItem = this.selectVectorOnAxis;
			this.selectVectorOnAxis.SetAxis(DrawingMode.Model, tracker.Point, this.moveVector);
			this.SetOperationMessage();
		}

		/// <summary>
		/// Switches the move to picking a new base point. It clears both pickers, hides the base
		/// tracker, discards the current preview and hides the outlines.
		/// </summary>
		public void TrackerMoveBasePointClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			this.selectPoint.Clear();
			this.baseSelectPoint.Clear();
			base.SelectItem = this.baseSelectPoint;
			Tracker tracker1 = this.basePointTracker;
			if (tracker1 != null)
			{
				tracker1.Visible = false;
			}
			base.CancelUpdateEntities();
			this.rubberItem.Visible = false;
			this.SetOperationMessage();
		}

		/// <summary>
		/// Starts moving one opening. All trackers are replaced by a single base-point tracker at
		/// the opening's centre. baseSelectPoint is cleared, so OnMovePoint measures offsets from
		/// the centre until a new base point is picked.
		/// </summary>
		public void TrackerMoveClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			this.moveOpeningIndex = StringConvert.GetParameterBracketToInt(tracker.CursorName, 0);
			base.ClearTracker();
			this.baseSelectPoint.Clear();
			this.basePointTracker = new Tracker();
			this.basePointTracker.LayoutID = this.selectEntity[0].Layout.LayoutID;
			this.basePointTracker.Name = "MoveBasePoint";
			this.basePointTracker.Clicked += new TrackerEventHandler(this.TrackerMoveBasePointClickedEvent);
			this.basePointTracker.ToolTipText = "修改要移动对象的基点。";
			this.basePointTracker.ClientColorNo = SystemColorNo.Tracker_OpeningBasePoint;
			this.basePointTracker.Viewport = this.selectEntity[0].Viewport;
			Point centerPoint = this.openingList[this.moveOpeningIndex].CenterPoint;
			this.basePointTracker.Point = centerPoint;
			base.AddTracker(this.basePointTracker);
			base.SelectItem = this.selectPoint;
			// The clicked tracker sits at the opening centre, so the destination pick starts
			// relative to the same point the offset is measured from.
			this.selectPoint.SetBasePoint(tracker.Point);
			this.SetOperationMessage();
		}
	}
}
