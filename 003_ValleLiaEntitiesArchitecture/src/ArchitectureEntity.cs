/*
 * Base behaviour for architectural entities: per-viewport manual envelope data, a set of
 * auto-envelope target IDs paired with linkage items named "AutoEnvelope." plus the ID, slab
 * solids clipped by a viewport and cut by openings, purpose labels for sleeves, and CEQ opening
 * records. Slab drawing runs through GetSlabPolyfaceSolids, which hands each clipped outline to
 * DividePolyface; that method recurses and calls DividePolyface_DeleteEnvelopeOpeningLines, which
 * calls DividePolyface_PartialDeletionXY. The methods that remove envelope entries set a field to
 * null once it is empty, and most edits call Backup before changing state. Read and Write persist
 * both envelope fields under "MED." and "AED." keys.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Drawing;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
	[Serializable]
	public abstract class ArchitectureEntity : Entity, IDeleteRange
	{
		#region メンバ変数

		/// <summary>
		/// Tolerance in DividePolyface_PartialDeletionXY for how far the midpoint of the cutting
		/// line may lie from the line being cut and still count as lying on it.
		/// </summary>
		protected const double epsilonEnvAuto = 0.1;
		/// <summary>
		/// Nothing in this class uses layoutID or viewportName beyond Copy, Read and Write, which
		/// carry them under the keys "LayoutID" and "ViewportName".
		/// </summary>
		private uint layoutID;							// 使用しない
		private string viewportName;					// 使用しない
		/// <summary>
		/// Envelope data keyed by viewport ID; the methods that remove entries set it to null once
		/// empty, so HasManualEnvelopeData() only has to test for null.
		/// </summary>
		private EnvelopeDataDictionary manualEnvelopeDataDictionary;
		/// <summary>
		/// IDs of entities this one takes auto-envelope data from; AddAutoEnvelopeTarget pairs each
		/// added ID with a linkage item named "AutoEnvelope." plus the ID, and
		/// RemoveAutoEnvelopeTarget and ClearAutoEnvelopeTarget drop both and null the field when
		/// it empties.
		/// </summary>
		private UInt32Collection autoEnvelopeTargets;

		#endregion

		#region コンストラクタ

		public ArchitectureEntity()
		{
		}

		#endregion

		#region 公開プロパティ

		/// <summary>
		/// Opening kinds for CEQ output; the integer value is written as "FG=" plus the number, so
		/// Door gives "FG=2".
		/// </summary>
		public enum CEQOpeningType
		{
			Other = 0,
			Window = 1,
			Door = 2,
			Inspect = 3,
			None = 4,
		}

		/// <summary>
		/// Capability flags are all false here; subclasses override the ones they support.
		/// </summary>
		public virtual bool CanManualEnvelope { get { return false; } }
		public virtual bool CanAutoEnvelope { get { return false; } }
		public virtual bool CanHaveOpening { get { return false; } }
		public virtual bool CanCreateOpening { get { return false; } }
		public virtual string ArchitectureTypeName { get { return ""; } }

		#endregion

		#region 保護メソッド

		/// <summary>
		/// The base ignores clipCheck and returns the same primitives either way.
		/// </summary>
		protected virtual PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck)
		{
			return GetPrimitives(drawingSurface);
		}

		/// <summary>
		/// Only entities that also implement ICreatePrimitiveList produce primitives; others get
		/// null.
		/// </summary>
		protected virtual PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
		{
			ICreatePrimitiveList icreatePrimitiveList = this as ICreatePrimitiveList;
			if (null == icreatePrimitiveList)
				return null;

			PrimitiveList primitives = icreatePrimitiveList.CreatePrimitiveList();

			// GC.KeepAlive keeps this object reachable until this point; the same call closes most
			// methods here.
			GC.KeepAlive(this);
			return primitives;
		}

		protected Tracker CreateModifyTiltTracker(IDrawingSurface drawingSurface, string name,
			Point point, Point basePoint, Point vector)
		{
			{
				// The axis is tested after mapping a copy by the surface's TransformMatrix: when
				// its XY part comes out near zero, no tilt handle is offered and null is returned.
				Point vector2 = vector;
				vector2 *= drawingSurface.TransformMatrix;
				if (vector2.IsNearXY())
				{
					GC.KeepAlive(this);
					return null;
				}
			}

			// The datum carries the untransformed base point and vector, e.g.
			// "TrackerInfo|Tilt|<basePoint>|<vector>" for the name "Tilt".
			string datum = string.Format("TrackerInfo|{0}|{1}|{2}", name, basePoint, vector);
			Tracker tracker = CreateBasicTracker(drawingSurface, point,
				"Cmd.Architecture.ModifyTilt", datum);
			if (null == tracker)
				return null;

			tracker.ClientColorNo = SystemColorNo.ReferenceMarker;
			tracker.Type = TrackerType.Axis;
			tracker.CursorName = "ModifyOnAxis";
			tracker.Mode = TrackerMode.Displacement;

			// The tracker's default tooltip is used as a format string whose {0} receives
			// Application.get_Names(name).
			string toolTip = tracker.ToolTipText;
			tracker.ToolTipText = string.Format(toolTip, Application.get_Names(name));

			GC.KeepAlive(this);
			return tracker;
		}

		// XY平面で、deleteLine でlineを分割する
		protected List<Line> DividePolyface_PartialDeletionXY(Line line, Line deleteLine)
		{
			// Returns null unless the absolute Point.Valvavan value of the two XY unit directions
			// is near 1.0 and deleteLine's midpoint lies within epsilonEnvAuto of line in XY; null
			// tells the caller to keep line whole.
			Point lineVector = line.Vector.UnitVectorXY();
			Point deleteLineVector = deleteLine.Vector.UnitVectorXY();
			if (Calc.IsNearValue(System.Math.Abs(Point.Valvavan(lineVector, deleteLineVector)), 1.0) &&
				Calc.IsNearZero(line.DistanceXY(deleteLine.Middle), epsilonEnvAuto))
			{
				// s and e are deleteLine's ends as parameters along line, the values Lerp takes,
				// with S at 0 and E at 1. Example: line (0,0)-(10,0) cut by (3,0)-(6,0) gives s
				// 0.3 and e 0.6, leaving the pieces (0,0)-(3,0) and (6,0)-(10,0).
				double s = line.GetProjectInterpolaterXY(deleteLine.S);
				double e = line.GetProjectInterpolaterXY(deleteLine.E);
				// Both ends beyond the same end of line means no overlap; the test is symmetric in
				// s and e, so it can run before the swap.
				if ((s <= 0.0 && e <= 0.0) ||
					(s >= 1.0 && e >= 1.0))
					return null;

				List<Line> lines = new List<Line>();

				// 入れ替え
				if (s > e)
				{
					double t = s;
					s = e;
					e = t;
				}

				// 全体
				if (s <= 0.0 && e >= 1.0)
					return lines;

				// Pieces with near-zero XY length are not kept, so a cut ending at an end of line
				// leaves one piece, or none if both ends are reached.
				if (s > 0.0)
				{
					Point p = line.Lerp(s);
					if (!line.S.IsNearXY(p))
					{
						Line line2 = new Line(line.S, p);
						lines.Add(line2);
					}
				}
				if (e < 1.0)
				{
					Point p = line.Lerp(e);
					if (!line.E.IsNearXY(p))
					{
						Line line2 = new Line(p, line.E);
						lines.Add(line2);
					}
				}
				return lines;
			}
			return null;
		}

		// XY平面で、開口ポリゴンからの線を削除する
		protected void DividePolyface_DeleteEnvelopeOpeningLines(Polyface clipPolyface,
			Point2DArrayArray openingVtxsList, ref List<Line> clippedLines)
		{
			// Each line is moved into the polyface's plane coordinates (Point subtracted, then
			// Matrix.ToPlane), where the opening vertices live, cut there, and moved back with
			// ~matrix and Point added again.
			var newClippedLines = new List<Line>();
			{
				Line line2;
				Matrix matrix = Matrix.ToPlane(clipPolyface.Normal, clipPolyface.Vector);
				foreach (var line in clippedLines)
				{
					line2 = line;
					line2 -= clipPolyface.Point;
					line2 *= matrix;

					List<Line> dividedLines = new List<Line>();
					dividedLines.Add(line2);

					// Each polygon edge runs from vertex i to i + 1, the last vertex wrapping to
					// 0, so an opening of 4 vertices gives 4 edges; every surviving piece is cut
					// again by each later edge.
					foreach (Point2DArray vertexes in openingVtxsList)
					{
						for (int i = 0; i < vertexes.Count; i++)
						{
							int j = i + 1;
							j = (j == vertexes.Count) ? 0 : j;

							List<Line> nextDividedLines = new List<Line>();
							foreach (Line line3 in dividedLines)
							{
								Point2D p2d = vertexes[j];
								Point p21 = p2d;
								Point2D p2d2 = vertexes[i];
								Point p22 = p2d2;
								Line line1 = new Line(p22, p21);
								// Null keeps the piece unchanged; an empty list removes a piece
								// lying fully on the edge.
								var newLines = DividePolyface_PartialDeletionXY(line3, line1);
								if (newLines != null)
									nextDividedLines.AddRange(newLines);
								else
									nextDividedLines.Add(line3);
							}
							dividedLines = nextDividedLines;
						}
					}

					if (dividedLines.Count > 0)
					{
						foreach (var line3 in dividedLines)
						{
							line2 = line3;
							line2 *= ~matrix;
							line2 += clipPolyface.Point;
							newClippedLines.Add(line2);
						}
					}
				}
			}
			// The ref list is replaced, not edited, so a line covered completely by opening edges
			// simply vanishes from the result.
			clippedLines = newClippedLines;

			GC.KeepAlive(this);
		}

		// XY平面で、左右または上下に分割する
		protected Dictionary<Polyface, Point2DArrayArray> DividePolyface(IDrawingSurface drawingSurface, Polyface clipPolyface,
			Point2DArrayArray openingVtxsList, Plane planeOfLower, Plane planeOfUpper, List<Line> envelopLines)
		{
			// 残りの開口ポリゴンを XY平面で取得
			List<RectangleF> rectangles = new List<RectangleF>();
			// Only openings whose 2D range intersects the clip polyface's range are passed on, so
			// each recursive piece works with a shorter list.
			foreach (Point2DArray vertexes in openingVtxsList)
			{
				rectangles.Add(vertexes.GetRange());
			}
			RectangleF clipRect = clipPolyface.Vertexs.GetRange();
			var currentOpeningVtxsList = new Point2DArrayArray();
			for (int i = 0; i < rectangles.Count; i++)
			{
				RectangleF rect = rectangles[i];
				if (System.Drawing.RectangleF.Intersect(clipRect, rect) != System.Drawing.RectangleF.Empty)
					currentOpeningVtxsList.Add(openingVtxsList[i]);
			}

			Dictionary<Polyface, Point2DArrayArray> dic = new Dictionary<Polyface, Point2DArrayArray>();
			// Splitting happens only when more than 10 openings overlap and one side of the range
			// is at least 1000; otherwise the polyface is returned as one key with its overlapping
			// openings.
			if (currentOpeningVtxsList.Count > 10)
			{
				// 幅か高さが 1m より大きい場合は、さらに分け下側と上側に分ける
				if (clipRect.Width >= 1000.0 || clipRect.Height >= 1000.0)
				{
					List<Line> dividedLines = null;
					// The cut plane passes through the middle of the range, across its longer
					// side. Example: a range 3000 wide and 800 high starting at X 0 gives a plane
					// at x 1500 with normal Vector; equal width and height use YVector.
					double xx = clipRect.Width * 0.5;
					double yy = clipRect.Height * 0.5;
					double y = clipRect.Y + yy;
					double x = clipRect.X + xx;
					Plane plane1 = new Plane();
					plane1.Point = clipPolyface.Point + clipPolyface.Vector * x + clipPolyface.YVector * y;
					if (clipRect.Width > clipRect.Height)
						plane1.Normal = clipPolyface.Vector;
					else
						plane1.Normal = clipPolyface.YVector;

					dividedLines = new List<Line>();
					// The first Cliping call also fills dividedLines; the second, with the normal
					// reversed, yields the pieces on the other side, so polyfaces holds both
					// halves.
					List<Polyface> polyfaces = clipPolyface.Cliping(plane1, dividedLines);
					plane1.Normal.Reverse();
					polyfaces.AddRange(clipPolyface.Cliping(plane1));

					// Parts of the dividing lines that run along opening edges are removed first,
					// so those parts are not projected below.
					DividePolyface_DeleteEnvelopeOpeningLines(clipPolyface, currentOpeningVtxsList, ref dividedLines);

					// 下のポリゴンの上面
					var downPolyfaceBottomFaceLines = new List<Line>();
					foreach (var dividedLine in dividedLines)
					{
						// Each remaining dividing line is projected along the polyface normal onto
						// the lower plane here and onto the upper plane below, giving edges on
						// both faces at the cut.
						var p1 = planeOfLower.Project(dividedLine.S, clipPolyface.Normal);
						var p2 = planeOfLower.Project(dividedLine.E, clipPolyface.Normal);
						var line1 = new Line(p1, p2);
						downPolyfaceBottomFaceLines.Add(line1);
					}

					// 上のポリゴンの底面
					var upPolyfaceTopFaceLines = new List<Line>();
					foreach (var dividedLine in dividedLines)
					{
						var p1 = planeOfUpper.Project(dividedLine.S, clipPolyface.Normal);
						var p2 = planeOfUpper.Project(dividedLine.E, clipPolyface.Normal);
						var line1 = new Line(p1, p2);
						upPolyfaceTopFaceLines.Add(line1);
					}

					if (envelopLines != null)
					{
						bool addUpper = true;
						// Without a drawing surface both sets are added; with one, a plane whose
						// normal, mapped by TransformMatrix, has near-zero Z is skipped.
						if (null != drawingSurface)
						{
							Matrix drawingSurfaceMatrix = drawingSurface.TransformMatrix;
							Point envelopeNormal = planeOfUpper.Normal * drawingSurfaceMatrix;
							if (Calc.IsNearZero(envelopeNormal.Z))
								addUpper = false;
						}
						if (addUpper)
							envelopLines.AddRange(upPolyfaceTopFaceLines);

						bool addLower = true;
						if (null != drawingSurface)
						{
							Matrix drawingSurfaceMatrix = drawingSurface.TransformMatrix;
							Point envelopeNormal = planeOfLower.Normal * drawingSurfaceMatrix;
							if (Calc.IsNearZero(envelopeNormal.Z))
								addLower = false;
						}
						if (addLower)
							envelopLines.AddRange(downPolyfaceBottomFaceLines);
					}

					// Each half recurses with the filtered openings and the shared envelopLines,
					// and the results are merged, a later key overwriting an equal one. Recursion
					// for a piece stops once it overlaps 10 or fewer openings or both its range
					// sides are under 1000.
					foreach (var p in polyfaces)
					{
						var ret = DividePolyface(drawingSurface, p, currentOpeningVtxsList, planeOfLower, planeOfUpper, envelopLines);
						foreach (var polyface in ret.Keys)
							dic[polyface] = ret[polyface];
					}
				}
				else
					dic[clipPolyface] = currentOpeningVtxsList;
			}
			else
				dic[clipPolyface] = currentOpeningVtxsList;

			GC.KeepAlive(this);
			return dic;
		}

		/// <summary>
		/// PolyfaceSolids of a slab (floor, ceiling, roof): prim's outline is clipped by the
		/// viewport and, with setOpening, each clipped piece is cut by the clip's openings and by
		/// the slab's openings (2D outlines in the slab's own plane), as a wall cuts its openings.
		/// Every piece is a copy of prim with that outline.
		/// </summary>
		protected PrimitiveList GetSlabPolyfaceSolids(IDrawingSurface drawingSurface, PolyfaceSolid prim, Point2DArrayArray openings,
			bool setOpening, bool clipCheck, ref bool clipped, List<Line> envelopeLines)
		{
			PrimitiveList result = new PrimitiveList();
			bool clippedOfExternalBaseViewport = false;
			// GetClipPolyfaceResult sets clipped by ref for the caller; each result carries a
			// clipped polyface and its own opening list.
			ViewportClipBox.ClipPolyfaceResultList clips = GetClipPolyfaceResult(ClipCutType, false, prim.GetPolyface(),
				drawingSurface, clipCheck, ref clipped, ref clippedOfExternalBaseViewport);
			foreach (ViewportClipBox.ClipPolyfaceResult clip in clips)
			{
				List<Polyface> pieces = new List<Polyface>();
				if (setOpening)
				{
					// The clip's openings come first and the slab's follow; DividePolyface filters
					// and splits by them, and Opening then cuts each piece with the openings kept
					// for it.
					Point2DArrayArray opList = new Point2DArrayArray();
					opList.Add(clip.Openings);
					opList.Add(openings);
					Dictionary<Polyface, Point2DArrayArray> dic = DividePolyface(drawingSurface, clip.Polyface, opList,
						prim.PlaneOfLower, prim.PlaneOfUpper, envelopeLines);
					foreach (Polyface pf in dic.Keys)
						pieces.AddRange(pf.Opening(dic[pf], null));
				}
				else
				{
					pieces.Add(clip.Polyface);
				}
				foreach (Polyface pf in pieces)
				{
					// Each piece goes into its own Clone of prim, with the polyface replaced and
					// both flags set.
					PolyfaceSolid ps = (PolyfaceSolid)prim.Clone();
					ps.SetPolyface(pf);
					ps.HL_NoneCrossLineMeshInEntity = true;
					ps.HideRidgeline = setOpening;
					result.Add(ps);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// A slab (floor, ceiling, roof) as one solid without openings: the outline lies in the upper
		/// face (through BasePoint, facing normalOfUpper) and the lower face is thickness below it
		/// along the outline's normal.
		/// </summary>
		protected PolyfaceSolid GetSlabPolyfaceSolid(Polyface polyface, Point normalOfUpper, double thickness)
		{
			PolyfaceSolid solid = new PolyfaceSolid();
			solid.SetPolyface(polyface);
			// Pen, hatch, colour and paint settings come from this entity, so the solid draws like
			// it.
			solid.PenColor = this.PenColor;
			solid.PenWidth = this.PenWidth;
			solid.PenPattern = this.PenPattern;
			solid.HatchStyle = this.HatchStyle;
			solid.HatchPitch = this.HatchPitch;
			solid.HatchWidth = this.HatchWidth;
			solid.CGColor = this.CGColor;
			solid.Paint = this.Paint;
			// Example: polyface.Point (0,0,3000), polyface.Normal (0,0,1) and thickness 150 give a
			// lower plane through (0,0,2850) facing (0,0,1), while the upper plane uses
			// normalOfUpper.
			solid.PlaneOfUpper = new Plane(polyface.Point, normalOfUpper);
			solid.PlaneOfLower = new Plane(polyface.Point - polyface.Normal * thickness, polyface.Normal);
			GC.KeepAlive(this);
			return solid;
		}

		/// <summary>
		/// A slab's solids for drawing: clipped by the viewport and, with setOpening, cut by its
		/// openings (a circular opening divided as finely as the surface's scale asks).
		/// </summary>
		protected PrimitiveList GetSlabPolyfaceSolids(IDrawingSurface drawingSurface, PolyfaceSolid prim, Polyface polyface,
			OpeningList openingList, bool setOpening, bool clipCheck, ref bool clipped, List<Line> envelopeLines)
		{
			// Circle subdivision follows the surface's TransformScale; without a surface the
			// shading settings' DivideSetting is used.
			DivideSetting divset = drawingSurface == null
				? Application.ShadingSettings.DivideSetting
				: Calc.GetModelDivideSetting(drawingSurface.TransformScale);
			Point2DArrayArray openings = new Point2DArrayArray();
			for (int i = 0; i < openingList.Count(); i++)
			{
				Point2DArray points;
				// A circular opening takes its radius from IOpeningEdit and its centre from the
				// first of GetOpeningPoints, then becomes a polygon in the slab plane; the entity
				// must implement IOpeningEdit, or the cast throws InvalidCastException.
				if (openingList.IsCircle(i))
				{
					Circle circle = ((IOpeningEdit)this).GetOpeningEditCircle(i);
					circle.Center = this.GetOpeningPoints(i)[0];
					points = polyface.CreateOpeningPoints(circle.Divide(divset));
				}
				else
				{
					points = openingList.GetOpeningPoints2D(i);
				}
				// Openings that give no points are skipped, so an index in openings can differ
				// from the index in openingList.
				if (points != null)
					openings.Add(points);
			}
			return this.GetSlabPolyfaceSolids(drawingSurface, prim, openings, setOpening, clipCheck, ref clipped, envelopeLines);
		}

		/// <summary>
		/// Moves BasePoint to the centre of the outline's range, projected along the normal onto the
		/// upper face, keeping every vertex and opening where it is in the model. Returns how far
		/// BasePoint moved along the normal.
		/// </summary>
		protected double MoveSlabBasePointToCenter(Polyface polyface, OpeningList openingList, Point normalOfUpper)
		{
			// Backup comes before the first change, including the removals below.
			this.Backup();
			// Openings without points are dropped; the others are kept in model coordinates
			// across the move and written back relative to the new base point.
			for (int i = 0; i < openingList.Count(); i++)
			{
				if (openingList.GetOpeningPoints2D(i) == null)
				{
					// i-- makes the loop look again at the index the next opening slid into.
					openingList.RemoveAt(i);
					i--;
				}
			}
			// The plane and the opening points are taken before BasePoint changes, so they
			// describe the old position.
			Plane plane = new Plane(this.BasePoint, normalOfUpper);
			List<PointArray> openings = new List<PointArray>();
			for (int i = 0; i < openingList.Count(); i++)
				openings.Add(this.GetOpeningPoints(i));

			// Vertices are read before BasePoint moves and set again after it, so the points read
			// in the old state are the ones stored.
			PointArray points = polyface.GetPoints();
			Rectangle range = polyface.GetRange();
			// The new BasePoint is the range centre projected along polyface.Normal onto the plane
			// through the old BasePoint facing normalOfUpper.
			this.BasePoint = plane.Project(range.Center, polyface.Normal);
			polyface.SetPoints(points);
			double moved = Point.Valvavan(polyface.Normal, this.BasePoint - plane.Point);

			IOpeningEdit edit = (IOpeningEdit)this;
			for (int i = 0; i < openingList.Count(); i++)
			{
				// Circles are set again from their saved first point and unchanged radius; other
				// openings from their saved points.
				if (openingList.IsCircle(i))
				{
					Circle circle = edit.GetOpeningEditCircle(i);
					edit.SetOpeningEditCircle(null, i, openings[i][0], circle.Radius);
				}
				else
				{
					this.SetOpeningPoints(i, openings[i]);
				}
			}
			GC.KeepAlive(this);
			return moved;
		}

		// CEQファイルの保存用（IFCファイル読み込み時も動作する）
		protected string GetCEQPoint(Point point, bool isIfcLoad)
		{
			// For IFC loading, Z is revised by FloorHeightSetting for the base floor when
			// EnabledBaseFloor is set, and only when that floor is in the settings.
			if (isIfcLoad)
			{
				string floor = "";
				if (EnabledBaseFloor)
					floor = BaseFloor;
				if (FloorHeightSetting.Contains(floor))
				{
					double z = point.Z;
					point.Z = FloorHeightSetting.GetReviceHeightFromFloor(z, floor);
				}
			}
			// A positive ExternalID shifts X and Y, not Z, by ExternalBasePoint; e.g. base
			// (1000,2000,0) turns (5,5,5) into (1005,2005,5).
			if (0 < ExternalID)
			{
				Point basePoint = ExternalBasePoint;
				point.X = basePoint.X + point.X;
				point.Y = basePoint.Y + point.Y;
			}
			string str = point.ToCEQString();
			GC.KeepAlive(this);
			return str;
		}

		/// <summary>
		/// Collects the distinct purpose kinds, groups and names of the route items passing through
		/// this sleeve and turns each into a display string and a key; returns false, with only the
		/// three display outputs cleared, when this is not an ISleeve, and true otherwise.
		/// </summary>
		protected bool CreateCachePurposeInfo(SleeveCreatePurposeDataArg arg,
			ref string cachePurposeKind, ref string cachePurposeGroupName, ref string cachePurposeName, ref uint cachePurposeIDKey,
			ref string cachePurposeKindKey, ref string cachePurposeGroupKey, ref string cachePurposeKey,
			DbEntitiesDictionary passedRouteEntities)
		{
			var categoryKinds = new StringCollection();
			var categoryGroups = new StringCollection();

			var purposeNames = new StringCollection();
			var purposeFullNames = new List<PurposeFullName>();

			// 初期化
			cachePurposeKind = "";
			cachePurposeGroupName = "";
			cachePurposeName = "";

			ISleeve sleeve = this as ISleeve;
			if (null == sleeve)
				return false;

			// The search box is the bounding box, moved by ExternalBasePoint for an external
			// entity, reduced to the min and max of its edge points for GetRouteItemList.
			Box box = GetBoundingBox();
			if (IsExternal)
			{
				Point externaliBasePoint = ExternalBasePoint;
				box.Move(externaliBasePoint);
			}
			PointArray pts = box.GetEdges();
			Point max = pts.Maximum();
			Point min = pts.Minimum();
			foreach (var routeItem in arg.GetRouteItemList(min, max))
			{
				// Only route items whose start and end nodes the sleeve contains count; empty
				// strings and repeats are not collected.
				if (sleeve.SleeveContainsRoute(routeItem.NodeStartPoint, routeItem.NodeEndPoint))
				{
					// Kind（配管種配管種別）
					string cachePurposeCategoryKind = routeItem.PurposeCategory.Kind;
					if (!string.IsNullOrEmpty(cachePurposeCategoryKind) && !categoryKinds.Contains(cachePurposeCategoryKind))
						categoryKinds.Add(cachePurposeCategoryKind);

					// GroupName（配管種類）
					string cachePurposeCategoryGroup = routeItem.PurposeCategory.GroupName;
					if (!string.IsNullOrEmpty(cachePurposeCategoryGroup) && !categoryGroups.Contains(cachePurposeCategoryGroup))
						categoryGroups.Add(cachePurposeCategoryGroup);

					// Name（アイテム）
					string cachePurposeName1 = routeItem.UserPurposeName;
					if (!string.IsNullOrEmpty(cachePurposeName1) && !purposeNames.Contains(cachePurposeName1))
					{
						purposeNames.Add(cachePurposeName1);
						purposeFullNames.Add(new PurposeFullName(routeItem, routeItem.PurposeKey, cachePurposeName1));
					}

					// The route's entity is looked up in this database, or in the parent database
					// when this entity has an ExternalID; found ones go into passedRouteEntities
					// under the route's ExternalID.
					DbEntity purposeRoute = null;
					if (ExternalID == 0)
						purposeRoute = FindEntity((uint)routeItem.ExternalID, (uint)routeItem.ID);
					else
					{
						var parentDb = Database.ParentDatabase;
						if (null != parentDb)
							purposeRoute = parentDb.FindEntity((uint)routeItem.ExternalID, (uint)routeItem.ID);
					}

					if (null != purposeRoute)
						passedRouteEntities.Add((uint)routeItem.ExternalID, purposeRoute);
				}
			}

			cachePurposeKindKey = "";
			// Two or more kinds are sorted by PurposeKindComparer; the key is the first after
			// sorting and the display joins every kind with "、". Example: kinds B and A, with A
			// first in PurposeList, give key A and the display of A then B.
			if (2 <= categoryKinds.Count)
			{
				List<string> order = new List<string>();
				// Application.PurposeListの順で、後でソートする
				foreach (string kind in categoryKinds)
					order.Add(kind);
				order.Sort(new PurposeKindComparer(Application.PurposeList));

				foreach (var kind in order)
				{
					if (string.IsNullOrEmpty(cachePurposeKindKey))
						cachePurposeKindKey = kind;
					if (!string.IsNullOrEmpty(cachePurposeKind))
						cachePurposeKind += "、";
					cachePurposeKind += SleeveCreatePurposeDataArg.RouteItem.GetDisplayPurposeKind(kind);
				}
			}
			else if (1 == categoryKinds.Count)
			{
				foreach (string kind in categoryKinds)
				{
					cachePurposeKindKey = kind;
					cachePurposeKind = SleeveCreatePurposeDataArg.RouteItem.GetDisplayPurposeKind(kind);
				}
			}
			else
			{
				// No kind found gives "未定" for both key and display; groups and names below follow
				// the same three cases.
				cachePurposeKindKey = "未定";
				cachePurposeKind = "未定";
			}

			cachePurposeGroupKey = "";
			if (2 <= categoryGroups.Count)
			{
				List<string> order = new List<string>();
				// Application.PurposeListの順で、後でソートする
				foreach (var group in categoryGroups)
					order.Add(group);
				order.Sort(new PurposeGroupNameComparer(Application.PurposeList));

				foreach (var group in order)
				{
					if (string.IsNullOrEmpty(cachePurposeGroupKey))
						cachePurposeGroupKey = group;
					if (!string.IsNullOrEmpty(cachePurposeGroupName))
						cachePurposeGroupName += "、";
					cachePurposeGroupName += SleeveCreatePurposeDataArg.RouteItem.GetDisplayPurposeGroupName(group);
				}
			}
			else if (1 == categoryGroups.Count)
			{
				foreach (string group in categoryGroups)
				{
					cachePurposeGroupKey = group;
					cachePurposeGroupName = SleeveCreatePurposeDataArg.RouteItem.GetDisplayPurposeGroupName(group);
				}
			}
			else
			{
				cachePurposeGroupKey = "未定";
				cachePurposeGroupName = "未定";
			}

			cachePurposeKey = "";
			// Names are ordered by the user order loaded from the document settings, taken from
			// the parent database for an external model, and the ID key comes from the first name
			// after sorting.
			if (2 <= purposeFullNames.Count)
			{
				// Database（スリーブ）が、外部参照モデルの場合は、
				// 親モデルの配管項目、配管名に従って、順序を決定する
				Database database = Database;
				if (database.IsExternal && null != database.ParentDatabase)
					database = database.ParentDatabase;
				var purposeOrder = new PurposeOrder(Application.PurposeList);
				purposeOrder.Load(database.DocumentSettings);

				purposeFullNames.Sort(new PurposeFullNameComparer(purposeOrder, Application.PurposeList));

				foreach (PurposeFullName purposeFullName in purposeFullNames)
				{
					if (string.IsNullOrEmpty(cachePurposeKey))
						cachePurposeKey = purposeFullName.Type;
					if (0 < cachePurposeName.Length)
						cachePurposeName += "、";
					cachePurposeName += purposeFullName.Name;
				}
				cachePurposeIDKey = purposeFullNames[0].RouteItem.PurposeID;
			}
			else if (1 == purposeFullNames.Count)
			{
				foreach (PurposeFullName purposeFullName in purposeFullNames)
				{
					cachePurposeKey = purposeFullName.Type;
					cachePurposeName = purposeFullName.Name;
					cachePurposeIDKey = purposeFullName.RouteItem.PurposeID;
				}
			}
			else
			{
				cachePurposeKey = "未定";
				cachePurposeName = "未定";
				cachePurposeIDKey = 0;
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Orders purpose kinds by first appearance in the PurposeList; unlisted kinds come after
		/// listed ones and are ordered among themselves with string.CompareTo. Example: list order
		/// A, B puts B after A and before an unlisted Z.
		/// </summary>
		private class PurposeKindComparer : IComparer<string>
		{
			private List<string> kindOrder;

			public PurposeKindComparer(PurposeList purposeList)
			{
				this.kindOrder = new List<string>();
				foreach (PurposeCategory purposeCategory in purposeList)
		        {
		        	if(!this.kindOrder.Contains(purposeCategory.Kind))
			            this.kindOrder.Add(purposeCategory.Kind);
		        }
			}

			public virtual int Compare(string x, string y)
			{
				int userOrderX = this.kindOrder.IndexOf(x);
				int userOrderY = this.kindOrder.IndexOf(y);

				if (userOrderX < 0)
				{
					if (userOrderY < 0)
						return x.CompareTo(y);
					else
						return 1;
				}
				else if (userOrderY < 0)
					return -1;
				else
					return userOrderX - userOrderY;
			}
		}

		/// <summary>
		/// Same rule for group names; the list may hold repeats, but IndexOf returns the first, so
		/// the earliest place counts.
		/// </summary>
		private class PurposeGroupNameComparer : IComparer<string>
		{
			private List<string> groupOrder;

			public PurposeGroupNameComparer(PurposeList purposeList)
			{
				this.groupOrder = new List<string>();
				foreach (PurposeCategory purposeCategory in purposeList)
		        	this.groupOrder.Add(purposeCategory.GroupName);
			}

			public virtual int Compare(string x, string y)
			{
				int userOrderX = this.groupOrder.IndexOf(x);
				int userOrderY = this.groupOrder.IndexOf(y);

				if (userOrderX < 0)
				{
					if (userOrderY < 0)
						return x.CompareTo(y);
					else
						return 1;
				}
				else if (userOrderY < 0)
					return -1;
				else
					return userOrderX - userOrderY;
			}
		}

		/// <summary>
		/// One collected name with its route item and the route's PurposeKey, stored as Type and
		/// used for the key output.
		/// </summary>
		private class PurposeFullName
		{
			public SleeveCreatePurposeDataArg.RouteItem RouteItem;
			public string Type;
			public string Name;

			public PurposeFullName(SleeveCreatePurposeDataArg.RouteItem routeItem, string type, string name)
			{
				RouteItem = routeItem;
				Name = name;
				Type = type;
			}
		}

		/// <summary>
		/// Names found in the user PurposeOrder come first, in that order; the rest are ordered by
		/// PurposeList.GetOrderIndex for the category name and Type, and ties by string.Compare on
		/// Name.
		/// </summary>
		private class PurposeFullNameComparer : IComparer<PurposeFullName>
		{
			private PurposeOrder purposeOrder;
			private PurposeList purposeList;

			public PurposeFullNameComparer(PurposeOrder purposeOrder, PurposeList purposeList)
			{
				this.purposeOrder = purposeOrder;
				this.purposeList = purposeList;
			}

			public virtual int Compare(PurposeFullName x, PurposeFullName y)
			{
				int userOrderX = this.purposeOrder.IndexOf(x.Name);
				int userOrderY = this.purposeOrder.IndexOf(y.Name);

				if (userOrderX >= 0)
				{
					if(userOrderY >= 0)
						return userOrderX - userOrderY;
					else
						return -1;
				}
				else if (userOrderY >= 0)
					return 1;

				var orderX = this.purposeList.GetOrderIndex(x.RouteItem.PurposeCategory.Name, x.Type);
				var orderY = this.purposeList.GetOrderIndex(y.RouteItem.PurposeCategory.Name, y.Type);
				if(orderX != orderY)
					return orderX - orderY;
				else
					return string.Compare(x.Name, y.Name);
			}
		}

		/// <summary>
		/// Checks a backslash-separated kind\group\item key against Application.PurposeList and
		/// replaces each unknown part with "未定". Fewer than three parts give "未定\未定\未定"; parts
		/// after the third are dropped. Example: "K\G\X" with K and G listed but no item X gives
		/// "K\G\未定".
		/// </summary>
		protected string GetRevisedPurposeFullKey(string purposeFullKey)
		{
			if (string.IsNullOrEmpty(purposeFullKey))
			{
				GC.KeepAlive(this);
				return "未定\\未定\\未定";
			}

			string ret = "";

			char[] separator = { '\\' };
			string[] folders = purposeFullKey.Split(separator);
			if (folders.Length <= 2)
			{
				GC.KeepAlive(this);
				return "未定\\未定\\未定";
			}

			bool findKind = false;
			bool findGroup = false;
			bool findItem = false;
			foreach (PurposeCategory purposeCategory in Application.PurposeList)
			{
				if (purposeCategory.Kind == folders[0])
				{
					findKind = true;
					// A group counts only inside a category of the matched kind, and an item only
					// inside a category matching both; the search ends at the first item found.
					if (purposeCategory.GroupName == folders[1])
					{
						findGroup = true;
						foreach (PurposeItem purposeItem in purposeCategory)
						{
							if (purposeItem.Name == folders[2])
							{
								findItem = true;
								break;
							}
						}
						if (findItem)
							break;
					}
					else if (findItem)
						break;
				}
			}

			ret = "";
			ret += (findKind ? folders[0] : "未定") + @"\";
			ret += (findGroup ? folders[1] : "未定") + @"\";
			ret += (findItem ? folders[2] : "未定");

			GC.KeepAlive(this);
			return ret;
		}

		#endregion

		#region 公開メソッド

		// ビューポートIDはレイアウトの表示ウィンドウ番号ではありません。
		public EnvelopeData GetManualEnvelopeData(uint viewportID)
		{
			if (null == manualEnvelopeDataDictionary)
				return null;
			if (!manualEnvelopeDataDictionary.Contains(viewportID))
			{
				GC.KeepAlive(this);
				return null;
			}
			// The caller gets the result of Clone, not the stored entry.
			EnvelopeData envelopeData = (EnvelopeData)manualEnvelopeDataDictionary[viewportID].Clone();
			GC.KeepAlive(this);
			return envelopeData;
		}

		public void SetManualEnvelopeData(uint viewportID, EnvelopeData envelopeData)
		{
			EnvelopeDataDictionary seEnvelopeDataDictionary = null;

			if (null != manualEnvelopeDataDictionary)
			{
				// The working dictionary starts from a Clone of the current one without viewports
				// the database no longer has, so stale entries are dropped on every set.
				seEnvelopeDataDictionary = manualEnvelopeDataDictionary.Clone();
				// すでに削除されているビューポートIDを削除
				foreach (var viewportId in manualEnvelopeDataDictionary.Keys)
					if (!Database.Viewports.Contains(viewportId))
						seEnvelopeDataDictionary.Remove(viewportId);
			}

			// The data is normalized for the viewport first; the base GetNormalizedEnvelopeData
			// returns null, so in the base class every call removes the entry.
			envelopeData = GetNormalizedEnvelopeData(Database.Viewports[viewportID], envelopeData);
			if (null != envelopeData && !envelopeData.IsEmpty)
			{
				if (null == seEnvelopeDataDictionary)
					seEnvelopeDataDictionary = new EnvelopeDataDictionary();
				seEnvelopeDataDictionary.Add(viewportID, envelopeData);
			}
			else
			{
				if (null != seEnvelopeDataDictionary && seEnvelopeDataDictionary.Contains(viewportID))
					seEnvelopeDataDictionary.Remove(viewportID);
			}
			// An emptied dictionary becomes null to keep the null-for-empty rule.
			if (null != seEnvelopeDataDictionary && seEnvelopeDataDictionary.IsEmpty)
				seEnvelopeDataDictionary = null;

			// Backup and assignment happen only when the result differs: not IsEqual when both
			// exist, or a change between null and non-null.
			if (null != manualEnvelopeDataDictionary && null != seEnvelopeDataDictionary)
			{
				if (!manualEnvelopeDataDictionary.IsEqual(seEnvelopeDataDictionary))
				{
					Backup();
					this.manualEnvelopeDataDictionary = seEnvelopeDataDictionary;
				}
			}
			else if (null != manualEnvelopeDataDictionary || null != seEnvelopeDataDictionary)
			{
				Backup();
				this.manualEnvelopeDataDictionary = seEnvelopeDataDictionary;
			}
		}

		public bool HasManualEnvelopeData(uint viewportID)
		{
			if (null == manualEnvelopeDataDictionary)
				return false;
			bool hasManualEnvelopeData = manualEnvelopeDataDictionary.Contains(viewportID);
			GC.KeepAlive(this);
			return hasManualEnvelopeData;
		}

		public bool HasManualEnvelopeData()
		{
			return null != manualEnvelopeDataDictionary;
		}

		public void MoveManualEnvelopeData(MoveArg arg)
		{
			// Every envelope entry moves by the same vector as the entity.
			if (null != manualEnvelopeDataDictionary)
			{
				Backup();
				manualEnvelopeDataDictionary.Move(arg.MoveVector);
			}
			GC.KeepAlive(this);
		}

		public void RotateManualEnvelopeData(RotateArg arg)
		{
			if (null != manualEnvelopeDataDictionary)
			{
				Backup();
				// Entries are moved so arg.BasePoint sits at the origin, rotated, and moved back,
				// which rotates them about arg.BasePoint; Scale and Reverse below use the same
				// pattern.
				Point point = -arg.BasePoint;
				manualEnvelopeDataDictionary.Move(point);
				manualEnvelopeDataDictionary.Rotate(arg.RotateMatrix);
				manualEnvelopeDataDictionary.Move(arg.BasePoint);
			}
			GC.KeepAlive(this);
		}

		public void ScaleManualEnvelopeData(ScaleArg arg)
		{
			if (null != manualEnvelopeDataDictionary)
			{
				Backup();
				Point point = -arg.BasePoint;
				manualEnvelopeDataDictionary.Move(point);
				manualEnvelopeDataDictionary.Scale(arg.Scale);
				manualEnvelopeDataDictionary.Move(arg.BasePoint);
			}
			GC.KeepAlive(this);
		}

		public void ReverseManualEnvelopeData(ReverseArg arg)
		{
			if (null != manualEnvelopeDataDictionary)
			{
				Backup();
				Point point = -arg.BasePoint;
				manualEnvelopeDataDictionary.Move(point);
				manualEnvelopeDataDictionary.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				manualEnvelopeDataDictionary.Move(arg.BasePoint);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Backup only runs when there is data to clear.
		/// </summary>
		public void ClearManualEnvelopeData()
		{
			if (null != manualEnvelopeDataDictionary)
			{
				Backup();
				this.manualEnvelopeDataDictionary = null;
			}
		}

		/// <summary>
		/// Subclasses map input data onto what is kept for the surface; returning null, as here,
		/// means SetManualEnvelopeData stores nothing for that viewport.
		/// </summary>
		public virtual EnvelopeData GetNormalizedEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			return null;
		}

		/// <summary>
		/// Never returns null: a Clone of the targets or a new empty collection, so callers can
		/// iterate without checks.
		/// </summary>
		public UInt32Collection GetAutoEnvelopeTargets()
		{
			UInt32Collection ids = this.autoEnvelopeTargets;
			UInt32Collection ids2;
			if (null != ids)
				ids2 = ids.Clone();
			else
				ids2 = new UInt32Collection();

			GC.KeepAlive(this);
			return ids2;
		}

		// このエンティティを設定されている有効なエンティティ
		public UInt32Collection GetAutoEnvelopeTargeted()
		{
			// Works in the opposite direction: finds linked entities holding an "AutoEnvelope."
			// linkage item that points at this ID. Each ID appears once; no linked list gives an
			// empty collection.
			UInt32Collection ids = new UInt32Collection();

			List<uint> linkedList = GetLinkedList();
			if (null == linkedList)
				return ids;

			foreach (uint linkedID in linkedList)
			{
				DbEntity dbEntity = FindEntity(linkedID);
				if (null != dbEntity)
				{
					foreach (LinkageItem li in dbEntity.GetLinkageItems())
					{
						if (li.ID == ID && li.Name.StartsWith(@"AutoEnvelope.") && !ids.Contains(linkedID))
							ids.Add(linkedID);
					}
				}
			}

			GC.KeepAlive(this);
			return ids;
		}

		public void AddAutoEnvelopeTarget(uint id)
		{
			// Does nothing when the ID is already a target or no entity with that ID is found.
			UInt32Collection ids = this.autoEnvelopeTargets;
			if (null != ids && ids.Contains(id))
			{
				GC.KeepAlive(this);
				return;
			}
			DbEntity dbEntity = FindEntity(id);
			if (null != dbEntity)
			{
				Backup();
				if (null == this.autoEnvelopeTargets)
					this.autoEnvelopeTargets = new UInt32Collection();
				this.autoEnvelopeTargets.Add(id);
				// 対象を更新するために、対象へリンクする
				AddLinkageItem(@"AutoEnvelope." + id, dbEntity, null, null);

				GC.KeepAlive(this);
			}
		}

		public void AddAutoEnvelopeTargets(UInt32Collection ids)
		{
			// A candidate is added when its range box overlaps this one on all three axes,
			// touching counting as overlap (X ranges 0-10 and 10-20 qualify), and
			// EnableAutoEnvelopeTarget accepts it. CreateAutoEnvelopeRangeInfo must return
			// non-null for this and each candidate, since Minimum and Maximum are read; the base
			// version returns null.
			AutoEnvelopeRangeInfo info = CreateAutoEnvelopeRangeInfo();

			foreach (uint id in ids)
			{
				ArchitectureEntity entity = this.FindEntity(id) as ArchitectureEntity;
				if(null != entity)
				{
					AutoEnvelopeRangeInfo info1 = entity.CreateAutoEnvelopeRangeInfo();

					if (info.Minimum.X <= info1.Maximum.X &&
						info.Minimum.Y <= info1.Maximum.Y &&
						info.Minimum.Z <= info1.Maximum.Z &&
						info.Maximum.X >= info1.Minimum.X &&
						info.Maximum.Y >= info1.Minimum.Y &&
						info.Maximum.Z >= info1.Minimum.Z &&
						EnableAutoEnvelopeTarget(entity))
					{
						AddAutoEnvelopeTarget(id);
					}
				}
			}

			GC.KeepAlive(this);
		}

		// このエンティティを設定されている有効なエンティティ
		public void AddAutoEnvelopeTargeted(UInt32Collection ids)
		{
			// Mirror of AddAutoEnvelopeTargets: the same overlap test, but each candidate decides
			// with its own EnableAutoEnvelopeTarget and gets this ID added to its targets.
			AutoEnvelopeRangeInfo info = CreateAutoEnvelopeRangeInfo();

			foreach (uint id in ids)
			{
				ArchitectureEntity entity = this.FindEntity(id) as ArchitectureEntity;
				if (null != entity)
				{
					AutoEnvelopeRangeInfo info1 = entity.CreateAutoEnvelopeRangeInfo();

					if (info.Minimum.X <= info1.Maximum.X &&
						info.Minimum.Y <= info1.Maximum.Y &&
						info.Minimum.Z <= info1.Maximum.Z &&
						info.Maximum.X >= info1.Minimum.X &&
						info.Maximum.Y >= info1.Minimum.Y &&
						info.Maximum.Z >= info1.Minimum.Z &&
						entity.EnableAutoEnvelopeTarget(this))
					{
						entity.AddAutoEnvelopeTarget(ID);
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Drops target relations whose boxes in normalInfos no longer overlap info1's box,
		/// removing both directions between info1.Entity and the target's entity. IDs missing from
		/// normalInfos are kept; touching boxes keep the relation.
		/// </summary>
		public void RemoveAutoEnvelopeTarget(
			AutoEnvelopeRangeInfo info1,
			Dictionary<uint, AutoEnvelopeRangeInfo> normalInfos
			)
		{
			UInt32Collection ids = this.autoEnvelopeTargets;
			if (null != ids)
			{
				// 最初に収集する
				uint[] array = ids.ToArray();
				for (int i = 0; i < array.Length; i++)
				{
					uint id = array[i];

					// Dictionaryを信じて判定する
					// AABBで計算するのは、移動時に機能エンティティ（断熱防露）の
					// 一部のエンティティによって、行われないせいで、計算誤差が大きく
					// 無効な関係が保持されてしまうため
					if (normalInfos.ContainsKey(id))
					{
						AutoEnvelopeRangeInfo info2 = normalInfos[id];
						if (
							info1.Minimum.X > info2.Maximum.X ||
							info1.Minimum.Y > info2.Maximum.Y ||
							info1.Minimum.Z > info2.Maximum.Z ||
							info1.Maximum.X < info2.Minimum.X ||
							info1.Maximum.Y < info2.Minimum.Y ||
							info1.Maximum.Z < info2.Minimum.Z)
						{
							if(null != info1.Entity)
							{
								var entity2 = info2.Entity;
								if (null != entity2)
								{
									// 双方を解除
									info1.Entity.RemoveAutoEnvelopeTarget(entity2.ID);
									info2.Entity.RemoveAutoEnvelopeTarget(info1.Entity.ID);
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Backup and removal of the ID and its "AutoEnvelope." linkage item happen only when the
		/// ID is present; an emptied set becomes null.
		/// </summary>
		public void RemoveAutoEnvelopeTarget(uint id)
		{
			UInt32Collection ids = this.autoEnvelopeTargets;
			if (null != ids)
			{
				if (!ids.Contains(id))
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();

				this.autoEnvelopeTargets.Remove(id);
				// リンクを削除
				DeleteLinkageItem(@"AutoEnvelope." + id);
				if (0 == this.autoEnvelopeTargets.Count)
					this.autoEnvelopeTargets = null;
			}
		}

		/// <summary>
		/// Targets whose entity is a Fixture are kept unless removeFixture is set; IDs whose entity
		/// no longer exists are removed, since FindEntity gives null. Backup runs even when nothing
		/// ends up removed.
		/// </summary>
		public void ClearAutoEnvelopeTarget(bool removeFixture)
		{
			if (null != this.autoEnvelopeTargets)
			{
				Backup();

				List<uint> removes = new List<uint>();
				// IDs are gathered first and removed after, so the collection is not changed while
				// foreach walks it.
				foreach (uint id in this.autoEnvelopeTargets)
				{
					Fixture fixture = this.FindEntity(id) as Fixture;
					if (removeFixture || null == fixture)
						removes.Add(id);
				}

				// 収集したエンティティを削除する
				foreach (var id in removes)
				{
					DeleteLinkageItem(@"AutoEnvelope." + id);
					this.autoEnvelopeTargets.Remove(id);
				}

				if (0 == this.autoEnvelopeTargets.Count)
					this.autoEnvelopeTargets = null;
			}
		}

		/// <summary>
		/// Keeps Fixture targets.
		/// </summary>
		public void ClearAutoEnvelopeTarget()
		{
			ClearAutoEnvelopeTarget(false);
		}

		public bool ContainsAutoEnvelopeTarget(uint id)
		{
			UInt32Collection ids = this.autoEnvelopeTargets;
			if (null == ids)
				return false;
			bool contains = ids.Contains(id);
			GC.KeepAlive(this);
			return contains;
		}

		/// <summary>
		/// The overloads chain down, dropping clipCheck and then viewport; the last one does
		/// nothing here, so a subclass overrides the level whose arguments it needs.
		/// </summary>
		public virtual void GetAutoEnvelopeData(Viewport viewport,
			ArchitectureEntity entity, bool clipCheck, EnvelopeData envelopeData)
		{
			GetAutoEnvelopeData(viewport, entity, envelopeData);
		}

		public virtual void GetAutoEnvelopeData(Viewport viewport,
			ArchitectureEntity entity, EnvelopeData envelopeData)
		{
			GetAutoEnvelopeData(entity, envelopeData);
		}

		public virtual void GetAutoEnvelopeData(ArchitectureEntity entity, EnvelopeData envelopeData)
		{
		}

		/// <summary>
		/// False by default, so no entity becomes a target unless a subclass accepts it.
		/// </summary>
		public virtual bool EnableAutoEnvelopeTarget(ArchitectureEntity entity)
		{
			return false;
		}

		public virtual AutoEnvelopeRangeInfo CreateAutoEnvelopeRangeInfo()
		{
			return null;
		}

		/// <summary>
		/// The opening members are empty defaults here (no storage, null points, count 0, no error)
		/// for subclasses that hold openings to override.
		/// </summary>
		public virtual void AddOpening(PointArray points)
		{
		}

		public virtual void SetOpeningPoints(int index, PointArray points)
		{
		}

		public virtual void SetOpeningVertexs(int index, Point2DArray points)
		{
		}

		public virtual PointArray GetOpeningPoints(int index)
		{ 
			return null;
		}

		public virtual PointArray GetOpeningPoints(int index, Plane plane)
		{
			return null;
		}

		public virtual Point2DArray GetOpeningVertexs(int index)
		{
			return null;
		}

		public virtual void RemoveOpeningAt(int index)
		{
		}

		public virtual void ClearOpening()
		{
		}

		public virtual int GetOpeningCount()
		{
			return 0;
		}

		public virtual void OptimizationOpenings()
		{
		}

		/// <summary>
		/// Point.Empty for entities without openings.
		/// </summary>
		public virtual Point OpeningVector
		{
			get
			{
				Point vector = Point.Empty;

				GC.KeepAlive(this);
				return vector;
			}
		}

		public virtual Point OpeningNormal
		{
			get
			{
				Point normal = Point.Empty;

				GC.KeepAlive(this);
				return normal;
			}
		}

		public virtual bool IsOpeningError()
		{
			return false;
		}

		public virtual double GetThicknessForOpeningCEQFormat()
		{
			return 0.0;
		}

		/// <summary>
		/// Builds a 37-slot CEQ opening record; slots 0 and 1 are left null here. Openings that
		/// convert to a circle use the circle form, with openingMajorVector passed as its normal
		/// and yvector unused.
		/// </summary>
		public static string[] GetOpeningCEQFormat(double fileVersion, Point2DArray opening, CEQOpeningType ceqOpeningType,
			Point point1, Point vector, Point yvector, Point openingMajorVector, double thickness)
		{
			string[] format = new string[37];
			if (opening.IsConvertToCircle())
				GetOpeningCircleCEQFormat(fileVersion, ref format, opening, ceqOpeningType,
					point1, vector, openingMajorVector, thickness);
			else
				GetOpeningCubeCEQFormat(fileVersion, ref format, opening, ceqOpeningType,
					point1, vector, yvector, openingMajorVector, thickness);
			return format;
		}

		public static string[] GetOpeningCubeCEQFormat(double fileVersion, ref string[] format, Point2DArray opening,
			CEQOpeningType ceqOpeningType,
			Point point1, Point vector, Point yvector, Point openingMajorVector, double thickness)
		{
			// The sides of the smallest enclosing rectangle come back as two 2D directions, and
			// rect is the rectangle aligned to them.
			Point2D pt2D1 = new Point2D();
			Point2D pt2D2 = new Point2D();
			opening.GetVectorForMinumumRectangle(ref pt2D1, ref pt2D2);
			Rectangle rect = opening.GetRectangleIncludeVector(pt2D1, pt2D2);
			var centerPoint = opening.CenterPoint;
			var r = opening.CenterPoint;
			// d3 is the opening's CenterPoint with Z 0, so p1 is the offset from that centre to
			// the rectangle's centre, mapped to the model through vector and yvector and added to
			// point1.
			Point d3 = new Point(r.X, centerPoint.Y, 0.0);
			Point p1 = rect.Center - d3;
			Point p11 = yvector * p1.Y;
			Point p12 = vector * p1.X + p11;
			point1 += p12;

			double rectWidth = rect.Width;
			double rectHeight = rect.Height;
			Point t2 = yvector * pt2D1.Y;
			Point p21 = vector * pt2D1.X + t2;
			Point t3 = yvector * pt2D2.Y;
			Point p22 = vector * pt2D2.X + t3;
			// After mapping to the model, p21 is made the side closer to vector; when swapped, p22
			// is negated and width and height trade places. Both then flip if p21 points against
			// vector by more than 0.001.
			p21.UnitVector();
			p22.UnitVector();
			if (System.Math.Abs(p21.ComponentsOfVector(vector)) <
				System.Math.Abs(p22.ComponentsOfVector(vector)))
			{
				Calc.Swap(ref p21, ref p22);
				p22 *= -1.0;
				Calc.Swap(ref rectWidth, ref rectHeight);
			}
			if (p21.ComponentsOfVector(vector) < -0.001)
			{
				p21 *= -1.0;
				p22 *= -1.0;
			}

			// Slot 3 holds "1" for this rectangular form and "2" for the circle form.
			format[2] = "8";
			format[3] = "1";
			format[4] = "W=" + rectWidth;
			format[5] = "H=" + rectHeight;
			format[6] = "FG=" + (int)ceqOpeningType;
			format[7] = "0";
			format[8] = "0";
			format[9] = "0";
			format[10] = "0";
			format[11] = "0";
			format[12] = "0";
			format[13] = "0";
			format[14] = "0";
			format[15] = "0";
			format[16] = "0";
			format[17] = "0";
			format[18] = "0";
			format[19] = "0";
			format[20] = "0";
			format[21] = "0";
			format[22] = "0";
			format[23] = "0";
			format[24] = point1.ToCEQString();
			format[25] = point1.ToCEQString();
			// Slot 26 is point1 moved along openingMajorVector by thickness: point1 (1000,0,0),
			// vector (0,1,0) and thickness 200 give (1000,200,0).
			Point openingVector = openingMajorVector * thickness;
			Point point2 = point1 + openingVector;
			format[26] = point2.ToCEQString();
			format[27] = "0";
			format[28] = "0";
			format[29] = openingMajorVector.ToCEQString();
			format[30] = p21.ToCEQString();
			format[31] = "0";
			format[32] = "0";
			format[33] = "0";
			format[34] = "0";
			// Files before version 7.0 get "0" in the last two slots, later ones empty strings.
			if (fileVersion < 7.0)
			{
				format[35] = "0";
				format[36] = "0";
			}
			else
			{
				format[35] = "";
				format[36] = "";
			}
			return format;
		}

		public static string[] GetOpeningCircleCEQFormat(double fileVersion, ref string[] format, Point2DArray opening,
			CEQOpeningType ceqOpeningType,
			Point point1, Point vector, Point normal, double thickness)
		{
			// FG sits in slot 5 instead of 6 because the circle form has a single diameter field
			// in slot 4 and no height.
			Circle circle = opening.GetCircle();

			format[2] = "8";
			format[3] = "2";
			format[4] = "D=" + (circle.Radius * 2.0).ToString();
			string cubeType = "FG=" + (int)ceqOpeningType;
			format[5] = cubeType;
			format[6] = "0";
			format[7] = "0";
			format[8] = "0";
			format[9] = "0";
			format[10] = "0";
			format[11] = "0";
			format[12] = "0";
			format[13] = "0";
			format[14] = "0";
			format[15] = "0";
			format[16] = "0";
			format[17] = "0";
			format[18] = "0";
			format[19] = "0";
			format[20] = "0";
			format[21] = "0";
			format[22] = "0";
			format[23] = "0";
			format[24] = point1.ToCEQString();
			format[25] = point1.ToCEQString();
			Point openingVector = normal * thickness;
			Point point2 = point1 + openingVector;
			format[26] = point2.ToCEQString();
			format[27] = "0";
			format[28] = "0";
			// Slot 29 takes the normal and slot 30 vector as given, without the reorientation the
			// rectangular form applies.
			format[29] = normal.ToCEQString();
			format[30] = vector.ToCEQString();
			format[31] = "0";
			format[32] = "0";
			format[33] = "0";
			format[34] = "0";
			if (fileVersion < 7.0)
			{
				format[35] = "0";
				format[36] = "0";
			}
			else
			{
				format[35] = "";
				format[36] = "";
			}
			return format;
		}

		#endregion

		#region 非公開/公開プロパティ

		public override bool EnableGUID { get { return true; } }

		public override bool UpdateDrawEntityInUpdateDrawLayer
		{
			get {
				// True while any auto-envelope target exists.
				return (false == (null == autoEnvelopeTargets));
			}
		}

		#endregion

		#region 保護/公開メソッド

		/// <summary>
		/// Both envelope fields are taken from the source through Clone; a null source field leaves
		/// null here.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			ArchitectureEntity entity = sourceEntity as ArchitectureEntity;
			if (null != entity)
			{
				this.layoutID = entity.layoutID;
				this.viewportName = entity.viewportName;

				var manadEnvDictionary = entity.manualEnvelopeDataDictionary;
				if (null == manadEnvDictionary)
					this.manualEnvelopeDataDictionary = null;
				else
					this.manualEnvelopeDataDictionary = manadEnvDictionary.Clone();

				var autoEnvIds = entity.autoEnvelopeTargets;
				if (null == autoEnvIds)
					this.autoEnvelopeTargets = null;
				else
					this.autoEnvelopeTargets = autoEnvIds.Clone();
			}
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			reader.ReadID("LayoutID", ref this.layoutID);							// 旧データ読み込み
			reader.ReadString("ViewportName", ref this.viewportName);				// 旧データ読み込み

			// Manual envelope data is read under the "MED." prefix and set to null when nothing
			// was read.
			var manualEnvelopeDataDictionary = new EnvelopeDataDictionary();
			this.manualEnvelopeDataDictionary = manualEnvelopeDataDictionary;
			manualEnvelopeDataDictionary.Read(reader, "MED.");
			if (this.manualEnvelopeDataDictionary.IsEmpty)
				this.manualEnvelopeDataDictionary = null;

			// Targets come from "AED.Count" and keys like "AED.2.ID" for index 2; a repeated ID is
			// kept once. With a count of 0 the field keeps whatever value it had before Read.
			int autoEnvelopeTargetsCount = 0;
			reader.ReadInt32("AED.Count", ref autoEnvelopeTargetsCount);
			if (0 < autoEnvelopeTargetsCount)
			{
				this.autoEnvelopeTargets = new UInt32Collection();

				string subDir;
				string dataKey;
				for (int i = 0; i < autoEnvelopeTargetsCount; i++)
				{
					uint id = 0;
					subDir = "AED.";
					dataKey = ".ID";
					reader.ReadUInt32(subDir + i + dataKey, ref id);
					if (!this.autoEnvelopeTargets.Contains(id))
						this.autoEnvelopeTargets.Add(id);
				}

			}

			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			writer.WriteID("LayoutID", this.layoutID);								// 旧データ読み込み
			writer.WriteString("ViewportName", this.viewportName);					// 旧データ読み込み

			var manualEnvelopeDataDictionary = this.manualEnvelopeDataDictionary;
			if (null != manualEnvelopeDataDictionary)
				manualEnvelopeDataDictionary.Write(writer, "MED.");

			var autoEnvelopeTargets = this.autoEnvelopeTargets;
			// The count and IDs are written only for a non-empty set, with the same keys Read
			// uses, indexed from 0.
			if (null != autoEnvelopeTargets && 0 < autoEnvelopeTargets.Count)
			{
				string subDir;
				string dataKey;

				subDir = "AED.Count";
				writer.WriteInt32(subDir, this.autoEnvelopeTargets.Count);
				int index = 0;
				foreach (uint id in this.autoEnvelopeTargets)
				{
					subDir = "AED.";
					dataKey = ".ID";
					writer.WriteUInt32(subDir + index + dataKey, id);
					index++;
				}
			}

			GC.KeepAlive(this);
		}

		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value))
				return true;

			// デッキプレート天端高さ収まり用で使用する
			const string beamSleeveType = "Architecture.ABeam.ABeam";
			// Except for the ABeam type, the ResistCover heights answer with the plain
			// BottomHeight values.
			if (this.EntityType != beamSleeveType)
			{
				if ("BottomHeightResistCover" == name)
				{
					GC.KeepAlive(this);
					return GetParameter("BottomHeight", ref value);
				}
				else if ("BottomHeightResistCover_Meter" == name)
				{
					GC.KeepAlive(this);
					return GetParameter("BottomHeight_Meter", ref value);
				}
			}

			// Gives the ArchitectureTypeName property, empty in the base class.
			if ("ArchitectureTypeName" == name)
			{
				value = this.ArchitectureTypeName;
				return true;
			}

			return false;
		}

		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);

			// エンベロープ領域を引き継ぐ
			if (null != manualEnvelopeDataDictionary)
			{
				// Manual envelope keys are remapped through GetNewID; a key mapping to 0 is
				// dropped, and an all-dropped dictionary becomes null.
				EnvelopeDataDictionary outputDictionary = new EnvelopeDataDictionary();
				foreach (uint key in manualEnvelopeDataDictionary.Keys)
				{
					uint idNew = info.GetNewID(key);
					if (idNew != 0)
						outputDictionary.Add(idNew, this.manualEnvelopeDataDictionary[key]);
				}
				if (!outputDictionary.IsEmpty)
					this.manualEnvelopeDataDictionary = outputDictionary;
				else
					this.manualEnvelopeDataDictionary = null;
			}

			if (null != this.autoEnvelopeTargets)
			{
				// Targets are remapped the same way; IDs mapping to 0 are dropped and an empty
				// result becomes null.
				UInt32Collection newIds = new UInt32Collection();
				foreach (uint id in this.autoEnvelopeTargets)
				{
					uint newId = info.GetNewID(id);
					if (newId != 0)
						newIds.Add(newId);
				}

				if (0 < newIds.Count)
					this.autoEnvelopeTargets = newIds;
				else
					this.autoEnvelopeTargets = null;

				var linkages = GetLinkageItems();
				if (null != linkages)
				{
					var nameTable = new Dictionary<string, string>();
					for (int i = 0; i < linkages.Count; i++)
					{
						var link = linkages[i];

						// リンクケージ名で、OriginalID に修正
						if (link.Name.StartsWith(@"AutoEnvelope."))
						{
							// The text after the first '.' is the old ID: "AutoEnvelope.123"
							// mapped to 456 becomes "AutoEnvelope.456"; names with no new ID stay
							// as they are.
							int fi = link.Name.IndexOf('.');
							if(0 <= fi)
							{
								uint id = StringConvert.ToUInt32(link.Name.Substring(fi + 1));
								uint newId = info.GetNewID(id);
								if (newId != 0)
								{
									string linkName = link.Name;
									nameTable[linkName] = @"AutoEnvelope." + newId;
								}
							}
						}
					}

					// Renames are applied only after every name has been read.
					foreach (string oldLinkName in nameTable.Keys)
						RenameLinkageItem(oldLinkName, nameTable[oldLinkName]);
				}
			}

			GC.KeepAlive(this);
		}

		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity,
			string parameter1, string parameter2)
		{
			if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
				return true;

			// Any "AutoEnvelope." linkage counts as handled, even when the entity is not in normal
			// status and nothing is redrawn.
			if (linkageName.StartsWith(@"AutoEnvelope.", StringComparison.Ordinal))
			{
				if (IsStatusNormal)
					DummyEdit();	// 再生限界では、Clipを実行していないので、ビューポートに反映されない

				return true;
			}

			return false;
		}

		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity,
			string parameter1, string parameter2)
		{
			if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
				return true;

			if (linkageName.StartsWith(@"AutoEnvelope.", StringComparison.Ordinal))
			{
				// Only the ID is removed here, with Backup; an emptied set becomes null.
				if (null != autoEnvelopeTargets && autoEnvelopeTargets.Contains(senderEntity.ID))
				{
					Backup();

					autoEnvelopeTargets.Remove(senderEntity.ID);
					if (0 == this.autoEnvelopeTargets.Count)
						this.autoEnvelopeTargets = null;
				}
				return true;
			}
			return false;
		}

		public override bool IsSelectDrawingMode(DrawingMode drawingMode)
		{
			// Only Select mode counts as a select drawing mode.
			return (DrawingMode.Select == drawingMode);
		}

		public override bool IsDraw(IDrawingSurface drawingSurface)
		{
			// Never drawn on layout surfaces; elsewhere the base class decides.
			if (DrawingSurfaceType.Layout == drawingSurface.Type)
			{
				GC.KeepAlive(this);
				return false;
			}
			return (base.IsDraw(drawingSurface) ? true : false);
		}

		public override bool IsShading(Viewport viewport)
		{
			return base.IsShading(viewport);
		}

		/// <summary>
		/// Copies the source viewport's envelope entry, through Clone, to the new viewport ID;
		/// nothing happens when the source has no entry.
		/// </summary>
		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			base.CopyViewportInfo(sourceViewportID, copyViewportID);

			// エンベロープ
			if (null != this.manualEnvelopeDataDictionary &&
				this.manualEnvelopeDataDictionary.Contains(sourceViewportID))
			{
                // Undo記録ビューポートの影響あり
                Backup(BackupHiddenLinesMode.Shared);

                // ビューポートIDをコピー
                this.manualEnvelopeDataDictionary.Add(copyViewportID,
					this.manualEnvelopeDataDictionary[sourceViewportID].Clone());
			}

			GC.KeepAlive(this);
		}

		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			ExportPrimitives ep = CreateBasicExportPrimitives(drawingSurface);
			if (null == ep)
				return null;

			// Export uses the clip-checked primitives; in CheckMode every primitive takes the
			// check colour.
			ep.AddRange(GetPrimitives(drawingSurface, true));

			if (CheckMode)
			{
				Color color = GetDisplayCheckColor();
				foreach (var primitive in ep)
					primitive.SetPenColor(color);
			}

			GC.KeepAlive(this);
			return ep;
		}

		public virtual EnvelopeData GetEnvelopeData(IDrawingSurface drawingSurface, bool clipCheck)
		{
			// エンベロープ
			var viewport = drawingSurface as Viewport;
			// Only Viewport surfaces carry envelope data; others get null.
			if (null == viewport)
				return null;

			EnvelopeData envelopeData = GetManualEnvelopeData(viewport.ID);
			// Auto data from targets is added only on viewports with CommonTopPlane; otherwise the
			// manual data alone is returned.
			if (viewport.CommonTopPlane &&
				null != this.autoEnvelopeTargets)
			{
				if (null == envelopeData)
					envelopeData = new EnvelopeData();

				foreach (uint id in this.autoEnvelopeTargets)
				{
					ArchitectureEntity entity = FindEntity(id) as ArchitectureEntity;
					if (null != entity)
					{
						// In print mode a target counts when it prints on this surface, otherwise
						// when it draws on it.
						if (CreateDrawEntityMode.Print == drawingSurface.CreateDrawEntityMode)
						{
							if (entity.IsPrint(drawingSurface))
								GetAutoEnvelopeData(viewport, entity, clipCheck, envelopeData);
						}
						else
						{
							if (entity.IsDraw(drawingSurface))
								GetAutoEnvelopeData(viewport, entity, clipCheck, envelopeData);
						}
					}
				}

				// An empty result, manual and auto together, becomes null.
				if (envelopeData.IsEmpty)
					envelopeData = null;
			}

			GC.KeepAlive(this);
			return envelopeData;
		}

		/// <summary>
		/// Always clip-checked.
		/// </summary>
		public override EnvelopeData GetEnvelopeData(IDrawingSurface drawingSurface)
		{
			return GetEnvelopeData(drawingSurface, true);
		}

		#endregion
	}

}
