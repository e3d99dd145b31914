/*
 * Builds a sloped surface, optionally cut by a W1 or V3 groove, in a local frame made of
 * BasePoint, Normal, Vector and YVector = Normal × Vector, and turns it into polygon meshes for
 * line drawing, hidden-line removal, shading, 2D explosion and snap points. Dimension fields feed
 * a family of point properties: the Plane* points lie in the base plane, the Offset* points pull
 * the top and bottom edges inward, and the lifted corner properties add a slope term from the
 * SlopeComponent* helpers plus the skirt term along Normal. CreatePolyMesh collects stations along
 * YVector and projects each onto the left edge, the centre line and the right edge. It then
 * stitches a left strip and a right strip of faces, shifting the centre line sideways by
 * GrooveComponentTop. The private width, height and radius stay coupled: every path that sets them
 * applies width first, then Height, then Radius, and HeightToRadius and RadiusToHeight re-derive
 * one value from the other.
 */
using System;
using ValleLia.Math;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Shading;
using static ValleLia.Application;

namespace ValleLia.Primitives
{
	[Serializable]
	public class TankBottom : Primitive
	{
		/// <summary>
		/// Origin of the local frame and the centre of the bottom edge of the base plane; every
		/// derived point is BasePoint plus multiples of YVector, Vector and Normal, so Move only
		/// has to shift this field.
		/// </summary>
		public Math.Point BasePoint;
		/// <summary>
		/// Direction of the slope lift and the skirt lift; HeightToRadius, GetArcSlope and the
		/// slope helpers all measure height along it.
		/// </summary>
		public Math.Point Normal;
		/// <summary>
		/// Sideways axis: the left edge lies LeftWidth along -Vector and the right edge RightWidth
		/// along +Vector. Scale and Reverse inspect its components to decide how to act.
		/// </summary>
		public Math.Point Vector;
		/// <summary>
		/// Pen and hatch settings are copied onto each GdiItem, HiddenLine, FillItem and Polyline
		/// produced by the draw, hidden-line and explode methods; a HatchStyle of 0 turns hatching
		/// off in AddDrawItemsToDrawEntity.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// Colour given to the shading item; when the key is absent, Read derives it from the
		/// palette entry that PenColor indexes.
		/// </summary>
		public uint CGColor;

		/// <summary>
		/// W1 groove profile. The side arcs are centred W1MaxWidth/2 + W1SideArc = 111.5 sideways
		/// and W1SideRadius = 20 below the top edge. The centre arcs are centred W1MinWidth/2 −
		/// W1CenterArc = 39.36 sideways and W1Height − W1CenterRadius = 68 below it. Every W1 arc
		/// sweeps W1Angle degrees.
		/// </summary>
		private static double W1MaxWidth = 195;
		private static double W1MinWidth = 120;
		private static double W1Height = 98;
		private static double W1CenterRadius = 30;
		private static double W1SideRadius = 20;
		private static double W1Angle = 70;
		private static double W1CenterArc = 20.64;
		private static double W1SideArc = 14;

		/// <summary>
		/// V3 groove profile: the side arcs are centred V3Width/2 = 64.5 sideways and V3SideRadius
		/// = 31 below the top edge, and both centre arcs share one centre on the centre line,
		/// V3Height − V3CenterRadius = 45 below it; each sweeps V3Angle.
		/// </summary>
		private static double V3Width = 129;
		private static double V3Height = 70;
		private static double V3Angle = 70;
		private static double V3CenterRadius = 25;
		private static double V3SideRadius = 31;

		/// <summary>
		/// None skips all groove work. Only W1 and V3 have cases in the arc builders, so any other
		/// value leaves those arcs as freshly constructed Arc objects, and GrooveComponentTop uses
		/// the W1 width for every type except V3.
		/// </summary>
		public GrooveTypeFlag GrooveType;
		/// <summary>
		/// True makes the slope follow the circular arc of GetArcSlope with radius radius; false
		/// makes it linear, rising height over width.
		/// </summary>
		public bool ShapeType;
		/// <summary>
		/// Lift along Normal added to each lifted corner point, and to every mesh vertex when
		/// nonzero.
		/// </summary>
		public double SkirtHeight;
		/// <summary>
		/// Distances from the centre line to the left edge along -Vector and to the right edge
		/// along +Vector; Reverse exchanges the two.
		/// </summary>
		public double LeftWidth;
		public double RightWidth;
		/// <summary>
		/// Extent along YVector from BasePoint to the top edge.
		/// </summary>
		private double width;
		/// <summary>
		/// Slope lift along Normal at the top edge; the Height setter keeps it no greater than
		/// width.
		/// </summary>
		private double height;
		/// <summary>
		/// Radius of the circular slope; a value set through Radius is either zero or at least
		/// width.
		/// </summary>
		private double radius;
		/// <summary>
		/// Offset1 moves the bottom of the meshed band up along YVector and Offset2 moves its top
		/// down; CreatePolyMesh keeps only the stations that fall between the two.
		/// </summary>
		public double Offset1;
		public double Offset2;

		public override bool Is2D
		{
			get
			{
				// The surface is always built as a 3D mesh.
				return false;
			}
		}

		/// <summary>
		/// Third frame axis, recomputed on every read so that it follows any change to Normal or
		/// Vector. Its length is |Normal|·|Vector|·sin of their angle, so it is a unit vector only
		/// when both are unit and perpendicular; all lengths along YVector assume this.
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				Math.Point vector	// Normalの方向が高さになる
					= Math.Point.Cross(Normal, Vector);

				GC.KeepAlive(this);
				return vector;
			}
		}

		public double Width
		{
			get
			{
				return this.width;
			}
			set
			{
				// The equality test skips the work when the value is unchanged; a new width
				// re-derives radius from the current height.
				if(this.width != value)
				{
					this.width = value;
					HeightToRadius();
				}
			}
		}

		public double Height
		{
			get
			{
				return this.height;
			}
			set
			{
				if(this.height != value)
				{
					// Height is clamped to width before radius is re-derived. With width 100, a
					// requested 150 is stored as 100, which HeightToRadius turns into the radius
					// (100² + 100²)/(2·100) = 100, the smallest nonzero radius the Radius setter
					// accepts.
					double tmpRadius = this.width;
					if(value > tmpRadius)	// 高さが半円を超えた
					{
						this.height = tmpRadius;
					}
					else
					{
						this.height = value;
					}
					HeightToRadius();
				}
			}
		}

		public double Radius
		{
			get
			{
				return this.radius;
			}
			set
			{
				if(this.radius != value)
				{
					// A nonzero radius below width is raised to width: with width 100, a requested
					// 60 is stored as 100. A zero radius passes through and RadiusToHeight then
					// sets height to 0. Any other value is stored as given, and height is
					// recomputed from it.
					double tmpRadius = this.width;
					if(value < tmpRadius && value != 0)
					{
						this.radius = tmpRadius;
					}
					else
					{
						this.radius = value;
					}
					RadiusToHeight();
				}
			}
		}

		public Math.Point TopPoint
		{
			get
			{
				// Each lifted point adds two terms to a base-plane point: its slope lift and the
				// skirt lift. Here the base-plane point is the centre of the top edge, which in
				// the linear case rises by exactly height.
				Math.Point slopeComponentCenter;
				slopeComponentCenter = SlopeComponentCenter(PlaneTopPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = PlaneTopPoint + slopeComponentCenter + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point BottomPoint
		{
			get
			{
				// No slope term is added: the slope helpers measure from the bottom edge, where
				// both the linear and the circular lift are zero, so only the skirt lift applies.
				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = BasePoint + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point LeftPoint
		{
			get
			{
				// The midpoint of the left edge is lifted by the slope measured from
				// PlaneLeftBottomPoint, which keeps the left edge level with the centre line at
				// the same station.
				Math.Point slopeComponentLeft;
				slopeComponentLeft = SlopeComponentLeft(PlaneLeftPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = PlaneLeftPoint + slopeComponentLeft + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point RightPoint
		{
			get
			{
				Math.Point slopeComponentRight;
				slopeComponentRight = SlopeComponentRight(PlaneRightPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = PlaneRightPoint + slopeComponentRight + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point LeftBottomPoint
		{
			get
			{
				// The four lifted corners are used by AddSearchPoints and GetBoundingBox, and as
				// the ends of the hidden offset lines. Left corners take their lift from
				// SlopeComponentLeft and right corners from SlopeComponentRight.
				Math.Point slopeComponentLeft;
				slopeComponentLeft = SlopeComponentLeft(PlaneLeftBottomPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = PlaneLeftBottomPoint + slopeComponentLeft + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point LeftTopPoint
		{
			get
			{
				Math.Point slopeComponentLeft;
				slopeComponentLeft = SlopeComponentLeft(PlaneLeftTopPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = PlaneLeftTopPoint + slopeComponentLeft + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point RightBottomPoint
		{
			get
			{
				Math.Point slopeComponentRight;
				slopeComponentRight = SlopeComponentRight(PlaneRightBottomPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = PlaneRightBottomPoint + slopeComponentRight + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point RightTopPoint
		{
			get
			{
				Math.Point slopeComponentRight;
				slopeComponentRight = SlopeComponentRight(PlaneRightTopPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = PlaneRightTopPoint + slopeComponentRight + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point PlaneTopPoint
		{
			get
			{
				// Centre of the top edge in the base plane, BasePoint + YVector·width;
				// CreatePolyMesh and GrooveComponentTop place every groove arc relative to this
				// point.
				Math.Point lengthYvector
					= YVector * this.width;

				Math.Point tp = BasePoint + lengthYvector;

				GC.KeepAlive(this);
				return tp;
			}
		}

		public Math.Point PlaneBottomPoint
		{
			get
			{
				return this.BasePoint;
			}
		}

		public Math.Point PlaneLeftPoint
		{
			get
			{
				// Halfway up the left edge: BasePoint + YVector·width/2 − Vector·LeftWidth.
				Math.Point wvector
					= YVector * this.width * 0.5;

				Math.Point lvector
					= -Vector * LeftWidth;

				Math.Point lp = BasePoint + wvector + lvector;

				GC.KeepAlive(this);
				return lp;
			}
		}

		public Math.Point PlaneRightPoint
		{
			get
			{
				Math.Point wvector
					= YVector * this.width * 0.5;

				Math.Point rvector
					= Vector * RightWidth;

				Math.Point rp = BasePoint + wvector + rvector;

				GC.KeepAlive(this);
				return rp;
			}
		}

		public Math.Point PlaneLeftBottomPoint
		{
			get
			{
				// The unlifted base-plane corners: the bottom ones lie on the line through
				// BasePoint along Vector, and the top ones lie width further along YVector.
				Math.Point vector
					= Vector * LeftWidth;

				Math.Point point = BasePoint - vector;

				GC.KeepAlive(this);
				return point;
			}
		}

		public Math.Point PlaneLeftTopPoint
		{
			get
			{
				Math.Point wvector
					= YVector * this.width;

				Math.Point vector
					= Vector * LeftWidth;

				Math.Point point = BasePoint - vector + wvector;

				GC.KeepAlive(this);
				return point;
			}
		}

		public Math.Point PlaneRightBottomPoint
		{
			get
			{
				Math.Point vector
					= Vector * RightWidth;

				Math.Point point = BasePoint + vector;

				GC.KeepAlive(this);
				return point;
			}
		}

		public Math.Point PlaneRightTopPoint
		{
			get
			{
				Math.Point wvector
					= YVector * this.width;

				Math.Point vector
					= Vector * RightWidth;

				Math.Point point = BasePoint + vector + wvector;

				GC.KeepAlive(this);
				return point;
			}
		}

		public Math.Point OffsetPlaneTopPoint
		{
			get
			{
				// Top edge pulled back toward BasePoint by Offset2: with width 100 and Offset2 10,
				// it lies 90 along YVector.
				Math.Point lengthYvector
					= YVector * Offset2;

				Math.Point tp = PlaneTopPoint - lengthYvector;

				GC.KeepAlive(this);
				return tp;
			}
		}

		public Math.Point OffsetPlaneBottomPoint
		{
			get
			{
				// Bottom edge pushed up by Offset1; with width 100 and both offsets 10, the meshed
				// band runs from 10 to 90 along YVector.
				Math.Point lengthYvector
					= YVector * Offset1;

				Math.Point tp = BasePoint + lengthYvector;

				GC.KeepAlive(this);
				return tp;
			}
		}

		public Math.Point OffsetPlaneLeftBottomPoint
		{
			get
			{
				// The offset corners bound the left and right edge segments onto which
				// CreatePolyMesh projects its stations.
				Math.Point lengthYvector
					= YVector * Offset1;

				Math.Point tp = PlaneLeftBottomPoint + lengthYvector;

				GC.KeepAlive(this);
				return tp;
			}
		}

		public Math.Point OffsetPlaneLeftTopPoint
		{
			get
			{
				Math.Point lengthYvector
					= YVector * Offset2;

				Math.Point tp = PlaneLeftTopPoint - lengthYvector;

				GC.KeepAlive(this);
				return tp;
			}
		}

		public Math.Point OffsetPlaneRightBottomPoint
		{
			get
			{
				Math.Point lengthYvector
					= YVector * Offset1;

				Math.Point tp = PlaneRightBottomPoint + lengthYvector;

				GC.KeepAlive(this);
				return tp;
			}
		}

		public Math.Point OffsetPlaneRightTopPoint
		{
			get
			{
				Math.Point lengthYvector
					= YVector * Offset2;

				Math.Point tp = PlaneRightTopPoint - lengthYvector;

				GC.KeepAlive(this);
				return tp;
			}
		}

		public Math.Point OffsetLeftBottomPoint
		{
			get
			{
				// Lifted offset corners; they serve as snap points when the matching offset is
				// nonzero.
				Math.Point slopeComponentLeft;
				slopeComponentLeft = SlopeComponentLeft(OffsetPlaneLeftBottomPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = OffsetPlaneLeftBottomPoint + slopeComponentLeft + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point OffsetLeftTopPoint
		{
			get
			{
				Math.Point slopeComponentLeft;
				slopeComponentLeft = SlopeComponentLeft(OffsetPlaneLeftTopPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = OffsetPlaneLeftTopPoint + slopeComponentLeft + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point OffsetRightBottomPoint
		{
			get
			{
				Math.Point slopeComponentRight;
				slopeComponentRight = SlopeComponentRight(OffsetPlaneRightBottomPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = OffsetPlaneRightBottomPoint + slopeComponentRight + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point OffsetRightTopPoint
		{
			get
			{
				Math.Point slopeComponentRight;
				slopeComponentRight = SlopeComponentRight(OffsetPlaneRightTopPoint);

				Math.Point skirtComponent
					= SkirtComponent;

				Math.Point p = OffsetPlaneRightTopPoint + slopeComponentRight + skirtComponent;

				GC.KeepAlive(this);
				return p;
			}
		}

		public Math.Point SkirtComponent
		{
			get
			{
				// Normal scaled by SkirtHeight, so the lift equals SkirtHeight only when Normal is
				// a unit vector.
				Math.Point vector
					= Normal * SkirtHeight;

				GC.KeepAlive(this);
				return vector;
			}
		}

		/// <summary>
		/// ポリゴンメッシュの作成
		/// </summary>
		/// <returns>作成したポリゴンメッシュ</returns>
		private Math.PolygonMesh CreatePolyMesh()
		{
			// Works in three phases: gather stations along YVector, project each onto the left
			// edge, the centre line and the right edge, then join consecutive stations into a left
			// strip (left edge to centre line) and a right strip (centre line to right edge).
			PointArray baseLine;
			Math.PolygonMesh polyMesh = new Math.PolygonMesh();
			PointArray points = new PointArray();
			// Height is re-derived from radius before any point is computed, so each mesh build
			// leaves height as RadiusToHeight computes it.
			RadiusToHeight();

			// 頂面
			points.Add(this.OffsetPlaneTopPoint);
			// 底面
			points.Add(this.OffsetPlaneBottomPoint);

			// 溝用のライン
			if(this.GrooveType != GrooveTypeFlag.None)
			{
				// Every groove arc is placed from the top-edge centre and divided into points;
				// their positions along YVector become extra stations, so the strips bend at the
				// arc samples.
				PointArray pointsR;
				PointArray pointsL;
				PointArray pointsCR;
				PointArray pointsCL;

				Math.Point ctp = PlaneTopPoint;
				Math.Arc arcR = GetArcTopR(ctp);
				pointsR = arcR.Divide();

				Math.Point ltp = PlaneTopPoint;
				Math.Arc arcL = GetArcTopL(ltp);
				pointsL = arcL.Divide();

				Math.Point ctp2 = PlaneTopPoint;
				Math.Arc arcCR = GetArcTopCR(ctp2);
				pointsCR = arcCR.Divide();

				Math.Point ctp3 = PlaneTopPoint;
				Math.Arc arcCL = GetArcTopCL(ctp3);
				pointsCL = arcCL.Divide();

				points.Add(pointsR);
				points.Add(pointsCR);
				points.Add(pointsCL);
				points.Add(pointsL);

				// Adds one more station 0.1 beyond the end of the left centre arc, toward
				// -YVector, so a station lies just past the point where that arc ends.
				Math.Point offsetVector = -YVector * 0.1;
				Math.Point lastPoint = arcCL.E + offsetVector;
				points.Add(lastPoint);
			}

			// 底面の傾斜が付いているか
			if (this.ShapeType == true)
			{
				// Arc samples are added only for a nonzero circular slope. A linear slope needs no
				// extra stations, because its lift varies linearly between the top and bottom
				// stations.
				if (this.height != 0 || this.radius != 0)
				{
					// 円弧で処理
					Math.Arc arc;
					arc = GetArcSlope(BasePoint);

					PointArray tmpBaseLine;
					// 等間隔のポイントを取得
					tmpBaseLine = arc.Divide();

					points.Add(tmpBaseLine);
				}
			}

			// Orders the stations along -YVector, so consecutive entries are neighbours on each
			// edge.
			Math.Point axis = -YVector;
			points.Sort(axis);

			PointArray rightLine = new PointArray();
			PointArray leftLine = new PointArray();
			baseLine = new PointArray();
			// Each station is projected onto the left offset edge. Stations whose projection falls
			// outside that segment, such as those cut off by Offset1 or Offset2, are dropped. Each
			// kept station adds one point to leftLine, one to rightLine and one to baseLine, so at
			// this stage index i names the same station in all three.
			for(int p = 0; p < points.Count; p++)
			{
				Math.Point tmpPoint;
				Math.Point offsetLKB = OffsetPlaneLeftBottomPoint;
				Math.Point offsetLKT = OffsetPlaneLeftTopPoint;
				Math.Point offsetRKB = OffsetPlaneRightBottomPoint;
				Math.Point offsetRKT = OffsetPlaneRightTopPoint;
				Math.Point pp	= points[p];

				// 左面の計算
				tmpPoint = Math.Line.Project(offsetLKT, offsetLKB, pp);
				if(Math.Line.IsOnLine(offsetLKT, offsetLKB, tmpPoint))
				{
					// 左面のラインの追加
					leftLine.Add(tmpPoint);

					// 右面の計算
					tmpPoint = Math.Line.Project(offsetRKT, offsetRKB, pp);
					rightLine.Add(tmpPoint);

					// 底面の計算
					tmpPoint = Math.Line.Project(OffsetPlaneTopPoint, OffsetPlaneBottomPoint, pp);
					baseLine.Add(tmpPoint);
				}
			}
			// Each line is thinned on its own; the strip loops below expect the three lines to
			// still match index by index after thinning.
			leftLine.RemoveNearPoint(true);
			rightLine.RemoveNearPoint(true);
			baseLine.RemoveNearPoint(true);

			// Left strip: for each pair of consecutive stations, a quad joins ip and oip on the
			// left edge with np and onp on the centre line. Each point is lifted by the slope,
			// shifted by the groove and lifted by the skirt before it becomes a vertex.
			int oldBaseIndex = 0;
			if(1 < leftLine.Count)
			{
				for(int i = 1; i < leftLine.Count; i++)
				{
					Math.Point ip = leftLine[i];
					Math.Point oip = leftLine[oldBaseIndex];
					Math.Point onp = baseLine[oldBaseIndex];
					Math.Point np = baseLine[i];

					// Left-edge points take the slope measured from the left bottom corner, and
					// centre points take the slope measured from BasePoint.
					if (this.height != 0 || this.radius != 0)
					{
						//
						// 根本で傾きの計算を行わない場合は、
						// 計算を行わない。
						//
						Math.Point sc;
						Math.Point sl;
						sl = SlopeComponentLeft(leftLine[i]);
						ip.op_AdditionAssignment(sl);
						sl = SlopeComponentLeft(leftLine[oldBaseIndex]);
						oip.op_AdditionAssignment(sl);
						sc = SlopeComponentCenter(baseLine[oldBaseIndex]);
						onp.op_AdditionAssignment(sc);
						sc = SlopeComponentCenter(baseLine[i]);
						np.op_AdditionAssignment(sc);
					}

					// Adding the groove shift moves centre points toward -Vector. At the top edge
					// GrooveComponentTop returns −Vector·111.5 for W1, so the centre line swings
					// that far left.
					if (this.GrooveType != GrooveTypeFlag.None)
					{
						Math.Point vector;
						// 溝をつける
						vector = GrooveComponentTop(baseLine[oldBaseIndex]);
						onp.op_AdditionAssignment(vector);

						vector = GrooveComponentTop(baseLine[i]);
						np.op_AdditionAssignment(vector);
					}

					//
					// 台板があるかどうか
					//
					if(SkirtHeight != 0)
					{
						// 台板を適用する
						Math.Point sv;
						sv = SkirtComponent;
						ip.op_AdditionAssignment(sv);
						sv = SkirtComponent;
						oip.op_AdditionAssignment(sv);
						sv = SkirtComponent;
						onp.op_AdditionAssignment(sv);
						sv = SkirtComponent;
						np.op_AdditionAssignment(sv);
					}

					Math.PolygonMesh.Vertex upperLeftVertex;
					upperLeftVertex = polyMesh.AddVertex((PointF)ip, true);
					Math.PolygonMesh.Vertex upperRightVertex;
					upperRightVertex = polyMesh.AddVertex((PointF)oip, true);
					Math.PolygonMesh.Vertex lowerRightVertex;
					lowerRightVertex = polyMesh.AddVertex((PointF)onp, true);
					Math.PolygonMesh.Vertex lowerLeftVertex;
					lowerLeftVertex = polyMesh.AddVertex((PointF)np, true);

					// Flags apply to the edges ul→ur, ur→lr, lr→ll and ll→ul in that order. The
					// first quad marks its previous-station edge with Edge2Overlap and later quads
					// use Edge3Overlap. The shading pass counts Edge1Overlap and Edge2Overlap as
					// marked edges and Edge3Overlap as unmarked.
					Math.Mesh.FaceEdgeFlags rightFlag;
					if(oldBaseIndex != 0)
						rightFlag = Math.Mesh.FaceEdgeFlags.Edge3Overlap;
					else
						rightFlag = Math.Mesh.FaceEdgeFlags.Edge2Overlap;
					Math.Mesh.FaceEdgeFlags leftFlag;

					// The centre-line edge is marked wherever the groove has moved the previous
					// centre point.
					if(GrooveType != GrooveTypeFlag.None && GrooveComponentTop(baseLine[oldBaseIndex]).Length() != 0)
					{
						// これから作った面の線分に左右からの溝をつける
						leftFlag = Math.Mesh.FaceEdgeFlags.Edge2Overlap;
					}
					else
					{
						leftFlag = Math.Mesh.FaceEdgeFlags.Edge3Overlap;
					}

					// A face is added only while the current left point stays on the -Vector side
					// of the current centre point. If the previous centre point has crossed past
					// the previous left point, which a groove shift larger than LeftWidth can
					// cause, only the triangle ip, crossing point, np is added. If the two lines
					// do not cross, nothing is added.
					if(ip.ComponentsOfVector(Vector) < np.ComponentsOfVector(Vector))
					{
						if(onp.ComponentsOfVector(Vector) < oip.ComponentsOfVector(Vector))
						{
							// おかしい場所があるのでやり直し
							Math.Line topBaseLine = new Math.Line(ip, oip);
							Math.Line baseTopLine = new Math.Line(onp, np);
							Math.Line cp = new Math.Line();
							if(topBaseLine.GetCrossPoint(baseTopLine, ref cp))
							{
								Math.PolygonMesh.Vertex cpVertex;
								cpVertex = polyMesh.AddVertex((PointF)cp.S, true);
								polyMesh.AddFace(upperLeftVertex, cpVertex, lowerLeftVertex, null, Math.Mesh.FaceEdgeFlags.Edge3Overlap,  Math.Mesh.FaceEdgeFlags.Edge2Overlap,  Math.Mesh.FaceEdgeFlags.Edge3Overlap,  Math.Mesh.FaceEdgeFlags.Edge3Overlap);
							}
						}
						else
						{
							// 面を作る
							polyMesh.AddFace(upperLeftVertex, upperRightVertex, lowerRightVertex, lowerLeftVertex, Math.Mesh.FaceEdgeFlags.Edge3Overlap,  rightFlag, leftFlag, Math.Mesh.FaceEdgeFlags.Edge3Overlap);
						}
					}

					// The index advances even when no face was added, so a skipped pair is never
					// bridged by a later quad.
					oldBaseIndex = i;
				}
			}

			// Right strip, the mirror of the left: the groove shift is subtracted, pushing centre
			// points toward +Vector, so both sides share one groove profile, and edge points take
			// their slope from the right bottom corner.
			int old_i = 0;
			if(1 < rightLine.Count)
			{
				int i;
				for(i = 1; i < rightLine.Count; i++)
				{
					Math.Point np = baseLine[i];
					Math.Point onp = baseLine[old_i];
					Math.Point oip = rightLine[old_i];
					Math.Point ip = rightLine[i];
					if (this.height != 0 || this.radius != 0)
					{
						Math.Point sc;
						sc = SlopeComponentCenter(baseLine[i]);
						np.op_AdditionAssignment(sc);
						sc = SlopeComponentCenter(baseLine[old_i]);
						onp.op_AdditionAssignment(sc);
						sc = SlopeComponentRight(rightLine[old_i]);
						oip.op_AdditionAssignment(sc);
						sc = SlopeComponentRight(rightLine[i]);
						ip.op_AdditionAssignment(sc);
					}

					if(GrooveType != GrooveTypeFlag.None)
					{
						Math.Point vector;
						// 溝をつける
						vector = GrooveComponentTop(baseLine[i]);
						np.op_SubtractionAssignment(vector);
						vector = GrooveComponentTop(baseLine[old_i]);
						onp.op_SubtractionAssignment(vector);
					}

					//
					// 台板があるかどうか
					//
					if(SkirtHeight != 0)
					{
						// 台板を適用する
						Math.Point sv;
						sv = SkirtComponent;
						np.op_AdditionAssignment(sv);
						sv = SkirtComponent;
						onp.op_AdditionAssignment(sv);
						sv = SkirtComponent;
						oip.op_AdditionAssignment(sv);
						sv = SkirtComponent;
						ip.op_AdditionAssignment(sv);
					}

					Math.PolygonMesh.Vertex upperLeftVertex;
					upperLeftVertex = polyMesh.AddVertex((PointF)np, true);
					Math.PolygonMesh.Vertex upperRightVertex;
					upperRightVertex = polyMesh.AddVertex((PointF)onp, true);
					Math.PolygonMesh.Vertex lowerRightVertex;
					lowerRightVertex = polyMesh.AddVertex((PointF)oip, true);
					Math.PolygonMesh.Vertex lowerLeftVertex;
					lowerLeftVertex = polyMesh.AddVertex((PointF)ip, true);

					//
					// フェイスのコントロールフラグを作る
					//
					Math.Mesh.FaceEdgeFlags sideEdgeFlags;
					// Same flag scheme as the left strip, with the centre-line edge first and the
					// previous-station edge second in the face's edge order.
					if(old_i != 0)
						sideEdgeFlags = Math.Mesh.FaceEdgeFlags.Edge3Overlap;
					else
						sideEdgeFlags = Math.Mesh.FaceEdgeFlags.Edge2Overlap;
					Math.Mesh.FaceEdgeFlags topEdgeFlags;

					if(GrooveType != GrooveTypeFlag.None && GrooveComponentTop(baseLine[old_i]).Length() != 0)
					{
						// これから作った面の線分に左右からの溝をつける
						topEdgeFlags = Math.Mesh.FaceEdgeFlags.Edge2Overlap;
					}
					else
					{
						topEdgeFlags = Math.Mesh.FaceEdgeFlags.Edge3Overlap;
					}

					// Mirror of the left-strip test: a face is added only while the centre point
					// stays on the -Vector side of the right-edge point. A crossing at the
					// previous station produces the triangle np, crossing point, ip.
					if(np.ComponentsOfVector(Vector) < ip.ComponentsOfVector(Vector))
					{
						if(oip.ComponentsOfVector(Vector) < onp.ComponentsOfVector(Vector))
						{
							// おかしい場所があるのでやり直し
							Math.Line topBaseLine = new Math.Line(np, onp);
							Math.Line baseTopLine = new Math.Line(oip, ip);
							Math.Line cp = new Math.Line();
							if(topBaseLine.GetCrossPoint(baseTopLine, ref cp))
							{
								Math.PolygonMesh.Vertex cpVertex;
								cpVertex = polyMesh.AddVertex((PointF)cp.S, true);
								polyMesh.AddFace(upperLeftVertex, cpVertex, lowerLeftVertex, null, Math.Mesh.FaceEdgeFlags.Edge2Overlap,  Math.Mesh.FaceEdgeFlags.Edge3Overlap,  Math.Mesh.FaceEdgeFlags.Edge3Overlap,  Math.Mesh.FaceEdgeFlags.Edge3Overlap);
							}
						}
						else
						{
							// 面を作る
							polyMesh.AddFace(upperLeftVertex, upperRightVertex, lowerRightVertex, lowerLeftVertex, topEdgeFlags, sideEdgeFlags, Math.Mesh.FaceEdgeFlags.Edge3Overlap, Math.Mesh.FaceEdgeFlags.Edge3Overlap);
						}
					}

					old_i = i;
				}
			}

			return polyMesh;
		}

		private Math.PolygonMesh CreatePolyMeshForCG()
		{
			// BasePoint is raised 1.0 along Normal for the build and lowered again afterwards.
			// Every face is then reversed, giving a lifted copy that faces the opposite way; the
			// shading pass merges this copy with the ordinary mesh.
			Math.PolygonMesh polyMesh = new Math.PolygonMesh();

			//
			// 影付き用のポリゴンメッシュを作成する
			//
			// モデルの作成区間をあげる
			BasePoint.op_AdditionAssignment(Normal * 1.0);
			// その区間で作成する
			polyMesh = this.CreatePolyMesh();
			// 区間を戻す
			BasePoint.op_SubtractionAssignment(Normal * 1.0);
			// 面の表裏を逆にする
			for(int i = 0; i < polyMesh.FaceCount; i++)
			{
				polyMesh.ReverseAtFace(i);
			}

			return polyMesh;
		}

		/// <summary>
		/// 指定された点を通る円弧（曲線抜き）
		/// </summary>
		/// <param name="point">円弧を通る点</param>
		/// <returns>円弧</returns>
		private Math.Arc GetArcTopR(Math.Point point)
		{
			// Right side arc of the groove, centred from the given point (the top-edge centre in
			// every call) toward +Vector and -YVector. W1: centre 111.5 across and 20 down, radius
			// 20, starting at 90° for 70°. V3: centre 64.5 across and 31 down, radius 31.
			Math.Point sc;
			Math.Arc arc = new Math.Arc();

			switch(GrooveType)
			{
				case GrooveTypeFlag.W1:
					//
					// 溝付きＷ１
					//
					// 根元の点の計算
					Math.Point wc;
					wc = -YVector * W1SideRadius;		// -YVectorでオフセット位置になる
					// 移動距離を計算
					double length;
					length = W1MaxWidth * 0.5;
					double moveLength;
					moveLength = W1SideArc + length;
				
					//
					// 移動距離 + 建具で計算出来る距離で移動させた位置を定点で計算
					//
					// 点指定で移動させる位置を計算 
					Math.Point moveVector;
					moveVector =  Vector * moveLength;
					// 根本線から移動距離で移動
					sc = point + moveVector + wc;
				
					// 点を通る円弧を作る
					arc.Radius  = W1SideRadius;
					arc.StartAngle	= 90;
					arc.SweepAngle	= W1Angle;
					arc.Center = sc;
					arc.Normal = Normal;
					arc.Vector = Vector;
					break;

				case GrooveTypeFlag.V3:
					//
					// 溝付きＶ３
					//
					// 根元の点の計算
					Math.Point vc;
					vc = -YVector * V3SideRadius;		// -YVectorでオフセット位置になる
					// 移動距離を計算
					double v3Length;
					v3Length = V3Width * 0.5;
					// 根本線から移動距離で移動
					sc = point + Vector * v3Length + vc;

					// 点を通る円弧を作る
					arc.Radius	= V3SideRadius;
					arc.StartAngle	= 90;
					arc.SweepAngle	= V3Angle;
					arc.Center = sc;
					arc.Normal = Normal;
					arc.Vector = Vector;
					break;
			}

			return arc;
		}

		/// <summary>
		/// 指定された点を通る円弧（曲線抜き）
		/// </summary>
		/// <param name="point">円弧を通る点</param>
		/// <returns>円弧</returns>
		private Math.Arc GetArcTopCR(Math.Point point)
		{
			// Right centre arc. W1: centre 39.36 toward +Vector and 68 down, radius 30, starting
			// at 270° for 70°. V3: centre on the centre line, 45 down, radius 25. GetArcTopCL uses
			// the same depth and starts at 200°, so the spans 200–270 and 270–340 mirror each
			// other about 270°.
			Math.Point tmpPoint, sketchPoint;
			Math.Arc arc = new Math.Arc();

			switch(GrooveType)
			{
				case GrooveTypeFlag.W1:
					//
					// 溝付きＷ１
					//
					tmpPoint = -YVector * (W1Height - W1CenterRadius);

					// 移動距離を計算
					double length;
					length = W1MinWidth * 0.5;

					double moveLength;
					moveLength = length - W1CenterArc;
				
					//
					// 移動距離 + 建具で計算出来る距離で移動させた位置を定点で計算
					//
					// 点指定で移動させる位置を計算 
					Math.Point moveVector;
					moveVector =  Vector * moveLength;
					// 根本線から移動距離で移動
					sketchPoint = point + moveVector + tmpPoint;
				
					// 点を通る円弧を作る
					arc.Radius  = W1CenterRadius;
					arc.StartAngle	= 270;
					arc.SweepAngle	= W1Angle;
					arc.Center = sketchPoint;
					arc.Normal = Normal;
					arc.Vector = Vector;
					break;

				case GrooveTypeFlag.V3:
					//
					// 溝付きＶ３
					//
					tmpPoint = -YVector * (V3Height - V3CenterRadius);
					// 移動距離を計算しない
					// 根本線から移動距離で移動
					sketchPoint = point + tmpPoint;

					// 点を通る円弧を作る
					arc.Radius  = V3CenterRadius;
					arc.StartAngle	= 270;
					arc.SweepAngle	= V3Angle;
					arc.Center = sketchPoint;
					arc.Normal = Normal;
					arc.Vector = Vector;
					break;
			}

			return arc;
		}

		/// <summary>
		/// 指定された点を通る円弧（曲線抜き）
		/// </summary>
		/// <param name="point">円弧を通る点</param>
		/// <returns>円弧</returns>
		private Math.Arc GetArcTopCL(Math.Point point)
		{
			// Left centre arc: the W1 centre moves 39.36 toward -Vector instead of +Vector, while
			// for V3 both centre arcs share one centre and differ only in start angle.
			Math.Point tmpPoint, sketchPoint;
			Math.Arc arc = new Math.Arc();

			switch(GrooveType)
			{
				case GrooveTypeFlag.W1:
					//
					// 溝付きＷ１
					//
					tmpPoint = -YVector * (W1Height - W1CenterRadius);

					// 移動距離を計算
					double length = W1MinWidth * 0.5;

					double moveLength = length - W1CenterArc;
				
					//
					// 移動距離 + 建具で計算出来る距離で移動させた位置を定点で計算
					//
					// 点指定で移動させる位置を計算 
					Math.Point moveVector;
					moveVector =  Vector * moveLength;
					// 根本線から移動距離で移動
					sketchPoint = point - moveVector + tmpPoint;
				
					// 点を通る円弧を作る
					arc.Radius = W1CenterRadius;
					arc.StartAngle	= 200;
					arc.SweepAngle	= W1Angle;
					arc.Center = sketchPoint;
					arc.Normal = Normal;
					arc.Vector = Vector;
					break;

				case GrooveTypeFlag.V3:
					//
					// 溝付きＶ３
					//
					tmpPoint = -YVector * (V3Height - V3CenterRadius);
					// 移動距離を計算しない
					// 根本線から移動距離で移動
					sketchPoint = point + tmpPoint;

					// 点を通る円弧を作る
					arc.Radius = V3CenterRadius;
					arc.StartAngle	= 200;
					arc.SweepAngle	= V3Angle;
					arc.Center = sketchPoint;
					arc.Normal = Normal;
					arc.Vector = Vector;
					break;
			}

			return arc;
		}

		/// <summary>
		/// 指定された点を通る円弧（曲線抜き）
		/// </summary>
		/// <param name="point">円弧を通る点</param>
		/// <returns>円弧</returns>
		private Math.Arc GetArcTopL(Math.Point point)
		{
			// Left side arc, the mirror of GetArcTopR: the centre moves toward -Vector, and the
			// arc starts at 20° instead of 90°, so its 20–90 span mirrors 90–160 about 90°.
			Math.Point sc;
			Math.Arc arc = new Math.Arc();

			switch(GrooveType)
			{
				case GrooveTypeFlag.W1:
					//
					// 溝付きＷ１
					//
					// 根元の点の計算
					Math.Point wc;
					wc = -YVector * W1SideRadius;
					double length;
					length = W1MaxWidth * 0.5;
					double moveLength;
					moveLength = W1SideArc + length;

					// 移動距離 + 建具で計算出来る距離で移動させた位置を定点で計算
					// 点指定で移動させる位置を計算 
					Math.Point moveVector;
					moveVector = Vector * moveLength;
					// 根本線から移動距離で移動
					sc = point - moveVector + wc;
				
					// 点を通る円弧を作る
					arc.Radius  = W1SideRadius;
					arc.StartAngle	= 20;
					arc.SweepAngle	= W1Angle;
					arc.Center = sc;
					arc.Normal = Normal;
					arc.Vector = Vector;
					break;

				case GrooveTypeFlag.V3:
					//
					// 溝付きＶ３
					//
					// 根元の点の計算
					Math.Point vc;
					vc = -YVector * V3SideRadius;
					// 移動距離を計算
					double v3Length;
					v3Length = V3Width * 0.5;

					// 根本線から移動距離で移動
					sc = point - Vector * v3Length + vc;

					// 点を通る円弧を作る
					arc.Radius	= V3SideRadius;
					arc.StartAngle	= 20;
					arc.SweepAngle	= V3Angle;
					arc.Center = sc;
					arc.Normal = Normal;
					arc.Vector = Vector;
					break;
			}

			return arc;
		}

		/// <summary>
		/// 指定された点を通る円弧（曲線抜き）
		/// </summary>
		/// <param name="point">円弧を通る点</param>
		/// <returns>円弧</returns>
		private Math.Arc GetArcSlope(Math.Point point)
		{
			Math.Point vector, sc;
			Math.Arc arc = new Math.Arc();

			// The centre lies radius along Normal from the given point, so that point is the
			// circle's lowest point along Normal, and the arc's plane is perpendicular to Vector.
			// A circle of radius 260 rises 260 − √(260² − 100²) = 20 at 100 along YVector, the
			// same width, height and radius that HeightToRadius links.
			vector = Normal * radius;

			sc = point + vector;

			// 点を通る円弧を作る
			arc.Radius = radius;
			arc.StartAngle = 270;
			arc.SweepAngle = 90;
			arc.Center = sc;
			arc.Normal = Vector;
			arc.Vector = YVector;
			return arc;
		}

		private Math.Point GrooveComponentTop(Math.Point point)
		{
			Math.Point baseline;

			// Returns the sideways shift along Vector from a centre-line point to the left groove
			// profile at the same depth below the top edge line l2. The depth selects one of the
			// zones tested below; below the end of the inner arc, and in any zone where no cut is
			// found, the shift stays zero.
			baseline = new Math.Point();

			double width;

			PointArray crossPoints;
			Math.Point s;
			double wTemp;

			// The shift at the top edge is half this width: W1 uses 195 + 2·14 = 223, giving
			// 111.5, and V3 uses 129, giving 64.5. These equal the sideways offsets of the side
			// arc centres.
			double moveV = W1SideArc * 2;
			width = W1MaxWidth + moveV;

			if(this.GrooveType == GrooveTypeFlag.V3)
			{
				width = V3Width;
			}

			Math.Point eb = PlaneLeftTopPoint;
			Math.Point fb = PlaneRightTopPoint;
			Math.Line l2 = new Math.Line(fb, eb);

			Math.Point ctp = PlaneTopPoint;
			Math.Arc arcSC = GetArcTopR(ctp);

			Math.Point ltp = PlaneTopPoint;
			Math.Arc arcCS = GetArcTopCR(ltp);

			Math.Point ctp2 = PlaneTopPoint;
			Math.Arc arcEC = GetArcTopL(ctp2);

			Math.Point ltp2 = PlaneTopPoint;
			Math.Arc arcES = GetArcTopCL(ltp2);

			// クロスポイントを算出
			Plane PlaneV = new Plane();
			PlaneV.Point = point;
			PlaneV.Normal = YVector;

			// An exact-zero test, so only points lying on the top edge line get the fixed
			// half-width shift.
			if(l2.Distance(point) == 0)
			{
				//
				// 頂点
				//
				baseline = -Vector * (width * 0.5);
			}
			else
			{
				Math.Point es = arcEC.S;
				// Shallower than the start of the outer arc: the shift comes from where the plane
				// through the point, normal to YVector, cuts the outer left arc.
				if(l2.Distance(point) < l2.Distance(es))
				{
					// 外側の溝用の円弧がある
					crossPoints = arcEC.GetCrossPoint(PlaneV);
					if(crossPoints.Count > 0)
					{
						s = crossPoints[0];
						wTemp = s.ComponentsOfVector(Vector);
						wTemp = wTemp - point.ComponentsOfVector(Vector);
						baseline = Vector * wTemp;
					}
				}
				else
				{
					Math.Point es2 = arcES.S;
					// Between the start of the outer arc and the start of the inner arc the shift
					// is interpolated linearly. ldd3 runs from 0 at the outer start to 1 at the
					// inner start, so a point at depth 30, with starts at depths 20 and 40, takes
					// the Vector position midway between the two start points.
					if(l2.Distance(point) <= l2.Distance(es2))
					{
						Math.Point outerStart = arcEC.S;
						double ldd = l2.Distance(point) - l2.Distance(outerStart);

						Math.Point innerStart = arcES.S;
						Math.Point outerStart2 = arcEC.S;
						double ldd2 = l2.Distance(innerStart) - l2.Distance(outerStart2);

						double ldd3 = ldd / ldd2;

						Math.Point cs2 = arcES.S;
						double cv = cs2.ComponentsOfVector(Vector);

						Math.Point es3 = arcEC.S;
						double al = (es3.ComponentsOfVector(Vector) - cv) * (1 - ldd3);
						al = al + cv;
						al = al - point.ComponentsOfVector(Vector);

						baseline = Vector * al;
					}
					else
					{
						// Between the start and the end of the inner arc, the inner left arc is
						// cut the same way.
						Math.Point ec = arcES.E;
						double sd = l2.Distance(ec);
						double sd2 = l2.Distance(point);
						if(sd2 < sd)
						{
							// 内側の溝用の円弧がある
							crossPoints = arcES.GetCrossPoint(PlaneV);
							if(crossPoints.Count > 0)
							{
								s = crossPoints[0];
								wTemp = s.ComponentsOfVector(Vector);
								wTemp = wTemp - point.ComponentsOfVector(Vector);
								baseline = Vector * wTemp;
							}
						}
					}
				}
			}
			return baseline;
		}

		/// <summary>
		/// 指定された点を通る円弧（曲線抜き）
		/// </summary>
		/// <param name="point">円弧を通る点</param>
		/// <returns>円弧</returns>
		private Math.Point SlopeComponentCenter(Math.Point point)
		{
			Math.Point baseline;

			// Lift along Normal at a point, measured from BasePoint. With both height and radius
			// zero the lift is zero. The circular case cuts the slope arc with the plane through
			// the point normal to YVector and returns the difference in Normal components, or zero
			// when nothing is cut. The linear case scales height by the straight-line distance
			// over width: width 100, height 20 and a point 50 away give 10. That distance equals
			// the station along YVector only for points on the centre line.
			baseline = new Math.Point();

			if(this.height == 0 && this.radius == 0)
				return baseline;

			double dd;

			if(this.ShapeType == true)
			{
				//
				// 半円で計算する
				//
				dd = 0;
				Math.Point a = YVector;
				Plane PlaneV = new Plane();
				PlaneV.Point = point;
				PlaneV.Normal = a;
				PointArray crossPoints;
				Math.Arc arc = GetArcSlope(BasePoint);
				crossPoints = arc.GetCrossPoint(PlaneV);
				if(crossPoints.Count > 0)
				{
					Math.Point s = crossPoints[0];
					dd = s.ComponentsOfVector(Normal);
					dd = dd - point.ComponentsOfVector(Normal);
					baseline = Normal * dd;
				}

			}
			else
			{
				//
				// 直線で計算する
				//
				// 左右同じ長さ
				dd = BasePoint.Distance(point);
				baseline = Normal * (dd / width * height);
			}
			return baseline;
		}

		/// <summary>
		/// 指定された点を通る円弧
		/// </summary>
		/// <param name="point">円弧を通る点</param>
		/// <returns>円弧</returns>
		private Math.Point SlopeComponentLeft(Math.Point point)
		{
			Math.Point result;

			// Same lift rule as SlopeComponentCenter, but measured from PlaneLeftBottomPoint, with
			// the arc starting there, so a left-edge point gets the same lift as a centre point at
			// the same station.
			result = new Math.Point();

			if(this.height == 0 && this.radius == 0)
				return result;

			// クロスポイント算出用
			PointArray cross;
			// クロスポイント
			Math.Point crossPoint;
			// 根本
			Math.Point bottomPoint;

			double xx;

			if(this.ShapeType == true)
			{
				xx = 0;
				Math.Point v;
				v = YVector;
				Plane PlaneV = new Plane();
				PlaneV.Point = point;
				PlaneV.Normal = v;
				Math.Point right;
				right = this.PlaneLeftBottomPoint;
				Math.Arc arc = GetArcSlope(right);
				cross = arc.GetCrossPoint(PlaneV);
				if(cross.Count > 0)
				{
					crossPoint = cross[0];
					xx = crossPoint.ComponentsOfVector(Normal);
					xx = xx - point.ComponentsOfVector(Normal);
					result = Normal * xx;
				}
			}
			else
			{
				bottomPoint = this.PlaneLeftBottomPoint;
				xx = bottomPoint.Distance(point);
				result = Normal * (xx / width * height);
			}

			return result;
		}

		/// <summary>
		/// 指定された点を通る円弧
		/// </summary>
		/// <param name="point">円弧を通る点</param>
		/// <returns>円弧</returns>
		private Math.Point SlopeComponentRight(Math.Point point)
		{
			Math.Point result;

			// Right-side counterpart, measured from PlaneRightBottomPoint.
			result = new Math.Point();

			if(this.height == 0 && this.radius == 0)
				return result;

			PointArray cross;
			Math.Point crossPoint, bottomPoint;
			double xx;

			if(this.ShapeType == true)
			{
				//
				// 半円で計算する
				//
				xx = 0;
				Math.Point v;
				v = YVector;
				Plane PlaneV = new Plane();
				PlaneV.Point = point;
				PlaneV.Normal = v;
				Math.Point right;
				right = this.PlaneRightBottomPoint;
				Math.Arc arc = GetArcSlope(right);
				cross = arc.GetCrossPoint(PlaneV);
				if(cross.Count > 0)
				{
					crossPoint = cross[0];
					xx = crossPoint.ComponentsOfVector(Normal);
					xx = xx - point.ComponentsOfVector(Normal);
					result = Normal * xx;
				}

			}
			else
			{
				bottomPoint = this.PlaneRightBottomPoint;
				xx = bottomPoint.Distance(point);
				result = Normal * (xx / width * height);
			}

			return result;
		}

		private void HeightToRadius()
		{
			// Finds the radius of the circle whose centre lies on the line from the skirt-lifted
			// base point p along Normal and which passes through p and p + YVector·width +
			// Normal·height. The perpendicular bisector of that chord is intersected with the
			// Normal line through p; for width 100 and height 20 this gives (100² + 20²)/(2·20) =
			// 260. When GetCrossPoint reports no intersection, both height and radius fall back to
			// 0.
			if(height == 0)
			{
				radius = 0;
			}
			else
			{
				Math.Point p, tmpPoint, p1, p2;
				Math.Line baseLine;
				Math.Point s;
				Math.Point e;
				Math.Line l;
				Math.Point temp2, temp1, temp;
				Math.Line l2;
				p = BasePoint + SkirtComponent;
				e = Normal * height;
				s = YVector * width;
				temp = p + s + e;
				l = new Math.Line(p, temp);
				tmpPoint = l.Middle;
				// temp1 reduces to Vector itself; crossing the chord with it gives a direction, in
				// the plane normal to Vector, perpendicular to the chord.
				temp1 = tmpPoint + Vector - tmpPoint;
				temp2 = tmpPoint + Math.Point.Cross(p - temp, temp1);
				l2 = new Math.Line(tmpPoint, temp2);
				// 線分の終端を作る
				// 高さを考慮して半径を計算する
				p1 = Normal * height;
				p2 = p + p1;
				baseLine = new Math.Line(p, p2);

				Math.Line cp = new Math.Line();
				if(l2.GetCrossPoint(baseLine, ref cp))
				{
					radius = cp.S.Distance(p);
				}
				else
				{
					height = 0;
					radius = 0;
				}
			}
		}

		private void RadiusToHeight()
		{
			// Reads height back from TopPoint. The distance from PlaneTopPoint to TopPoint is the
			// slope lift plus the skirt lift, so subtracting SkirtHeight leaves the lift. A zero
			// radius forces height to 0.
			if(radius == 0)
			{
				height = 0;
			}
			else
			{
				Math.Point end = this.TopPoint;
				Math.Point begin = this.PlaneTopPoint;
				height = begin.Distance(end) - SkirtHeight;
			}
		}

		/// <summary>
		/// 縦、横幅や傾斜高さが０の時エラーを返す
		/// </summary>
		/// <param name="errs">エラー内容のリスト</param>
		/// <returns></returns>
		public bool CheckParameters(System.Collections.Specialized.StringCollection errs)
		{
			// Every check runs rather than stopping at the first. Each failed check adds one
			// message when errs is not null, and a null errs still yields the result. LeftWidth
			// and RightWidth share one message text, so if both fail the same text is added twice.
			bool result = true;

			if (this.width < 0.01)
			{
				result = false;
				if (errs != null)
					errs.Add("縦に0以下の数値は指定できません");
			}

			if (this.RightWidth < 0)
			{
				result = false;
				if (errs != null)
					errs.Add("横に0以下の数値は指定できません");
			}

			if (this.LeftWidth < 0)
			{
				result = false;
				if (errs != null)
					errs.Add("横に0以下の数値は指定できません");
			}

			if (this.height < 0)
			{
				result = false;
				if (errs != null)
					errs.Add("高さに0以下の数値は指定できません");
			}

			if (this.radius < 0)
			{
				result = false;
				if (errs != null)
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
			}

			if (this.SkirtHeight < 0)
			{
				result = false;
				if (errs != null)
					errs.Add("スカートの高さに０以下の数値は指定できません");
			}

			if (this.Offset1 < 0)
			{
				result = false;
				if (errs != null)
					errs.Add("オフセット1に０以下の数値は指定できません");
			}

			if (this.Offset2 < 0)
			{
				result = false;
				if (errs != null)
					errs.Add("オフセット2に０以下の数値は指定できません");
			}

			// Matches the Radius setter: a radius above 0 but below width is rejected, so width
			// 100 with radius 60 fails, while 0 or 100 passes.
			double cirHeight = this.radius;
			if(cirHeight > 0 && cirHeight < this.width)
			{
				result = false;
				if (errs != null)
					errs.Add("半径と底面描画幅の関係は、半径が底面描画幅以上である必要があります");
			}

			return result;
		}

		#region ICloneable メンバ

		public override Primitive Clone()
		{
			// Goes through Copy, so the clone's width, height and radius pass through the same
			// coupling as any other copy.
			TankBottom clone = new TankBottom();
			clone.Copy(this);

			return clone;
		}

		public override void Copy(Primitive sourcePrimitive)
		{
			// 元クラスのコピー
			base.Copy(sourcePrimitive);

			TankBottom tankBottom = sourcePrimitive as TankBottom;
			if(tankBottom != null)
			{
				this.PenColor = tankBottom.PenColor;
				this.PenWidth = tankBottom.PenWidth;
				this.PenPattern = tankBottom.PenPattern;

				this.HatchStyle = tankBottom.HatchStyle;
				this.HatchPitch = tankBottom.HatchPitch;
				this.HatchWidth = tankBottom.HatchWidth;

				this.CGColor = tankBottom.CGColor;

				this.BasePoint = tankBottom.BasePoint;
				this.Normal = tankBottom.Normal;
				this.Vector = tankBottom.Vector;

				this.GrooveType			= tankBottom.GrooveType;

				this.ShapeType = tankBottom.ShapeType;

				this.SkirtHeight		= tankBottom.SkirtHeight;
				this.LeftWidth			= tankBottom.LeftWidth;
				this.RightWidth			= tankBottom.RightWidth;
				
				// 座標の設定
				double width = tankBottom.width;
				if(this.width != width)
				{
					this.width = width;
					this.HeightToRadius();
				}

				this.Height = tankBottom.height;

				this.Radius				= tankBottom.radius;

				this.Offset1			= tankBottom.Offset1;
				this.Offset2			= tankBottom.Offset2;
			}
		}

		#endregion

		#region IDataIO メンバ

		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			reader.ReadInt16(key + "PenColor", ref this.PenColor);

			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);

			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);

			reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);

			// When the CGColor key is missing, signalled by ReadUInt32 returning false, the colour
			// becomes the ARGB value of the palette entry PenColor indexes, or 0 when that index
			// is not enabled; this is why PenColor is read first.
			if(!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
			{
				int penColor = this.PenColor;
				if(Application.Colors.IsEnableIndex(penColor))
				{
					this.CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
				}
				else
				{
					this.CGColor = 0;
				}
			}

			reader.ReadPoint(key + "BasePoint", ref this.BasePoint);
			reader.ReadVector(key + "Normal", ref this.Normal);
			reader.ReadVector(key + "Vector", ref this.Vector);

			reader.ReadEnum<GrooveTypeFlag>(key + "GrooveType", ref this.GrooveType);

			reader.ReadBoolean(key + "ShapeType", ref this.ShapeType);

			reader.ReadDouble(key + "SkirtHeight", ref this.SkirtHeight);
			reader.ReadDouble(key + "LeftWidth", ref this.LeftWidth);
			reader.ReadDouble(key + "RightWidth", ref this.RightWidth);
			// Width, height and radius are read into a local reset to 0 before each read and
			// applied in the same order as Copy; if a read leaves the local unchanged, 0 is
			// applied.
			double width = 0;
			reader.ReadDouble(key + "TankWidth", ref width);
			if(this.width != width)
			{
				this.width = width;
				HeightToRadius();
			}

			width = 0;
			reader.ReadDouble(key + "TankHeight", ref width);
			this.Height = width;

			width = 0;
			reader.ReadDouble(key + "EdgeRadius", ref width);
			this.Radius = width;

			reader.ReadDouble(key + "Offset1", ref this.Offset1);
			reader.ReadDouble(key + "Offset2", ref this.Offset2);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			// Writes the keys Read expects, storing the private width, height and radius under
			// TankWidth, TankHeight and EdgeRadius.
			base.Write(writer, key);

			short penColor = this.PenColor;
			writer.WriteInt16(key + "PenColor", penColor);

			short penWidth = this.PenWidth;
			writer.WriteInt16(key + "PenWidth", penWidth);

			short penPattern = this.PenPattern;
			writer.WriteInt16(key + "PenPattern", penPattern);

			short hatchStyle = this.HatchStyle;
			writer.WriteInt16(key + "HatchStyle", hatchStyle);
			float hatchPitch = this.HatchPitch;
			writer.WriteSingle(key + "HatchPitch", hatchPitch);
			short hatchWidth = this.HatchWidth;
			writer.WriteInt16(key + "HatchWidth", hatchWidth);

			uint cGColor = this.CGColor;
			writer.WriteUInt32(key + "CGColor", cGColor);

			writer.WritePoint(key + "BasePoint", this.BasePoint);
			writer.WriteVector(key + "Normal", this.Normal);
			writer.WriteVector(key + "Vector", this.Vector);

			GrooveTypeFlag grooveType = this.GrooveType;
			writer.WriteEnum<GrooveTypeFlag>(key + "GrooveType", grooveType);

			bool shapeType = this.ShapeType;
			writer.WriteBoolean(key + "ShapeType", shapeType);

			double skirtHeight = this.SkirtHeight;
			writer.WriteDouble(key + "SkirtHeight", skirtHeight);
			double leftWidth = this.LeftWidth;
			writer.WriteDouble(key + "LeftWidth", leftWidth);
			double rightWidth = this.RightWidth;
			writer.WriteDouble(key + "RightWidth", rightWidth);
			double width = this.width;
			writer.WriteDouble(key + "TankWidth", width);

			double height = this.height;
			writer.WriteDouble(key + "TankHeight", height);

			double radius = this.radius;
			writer.WriteDouble(key + "EdgeRadius", radius);

			double offset1 = this.Offset1;
			writer.WriteDouble(key + "Offset1", offset1);
			double offset2 = this.Offset2;
			writer.WriteDouble(key + "Offset2", offset2);
		}

		#endregion

		#region IDrawable メンバ

		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			Math.Mesh mesh;
			// Builds one mesh and feeds it to the visible-line, hidden-line, hatch and paint items
			// in that order. The mesh is first transformed by the surface matrix and scale. Back
			// faces are removed only in the hatch and paint steps, so both line items see the full
			// mesh.
			Math.PolygonMesh polyMesh = CreatePolyMesh();
			mesh = polyMesh.CreateMesh();

			//
			// 描画面のマトリックスをコピー
			//
			if(drawingSurface != null)
			{
				mesh *= drawingSurface.TransformMatrix;
				mesh *= drawingSurface.TransformScale;
			}

			//
			// 表示部分
			//
			if(NoneShowPart == false)
			{
				// Visible lines are emitted unless hidden-line removal has already finished;
				// HL_NoneHiddenLine or HideShowPart forces them in any case.
				if(drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true)
				{
					GdiItem showLine = new GdiItem();
					showLine.Hide = this.HideShowPart;
					showLine.PenColor = PenColor;
					showLine.PenWidth = PenWidth;
					showLine.PenPattern = PenPattern;
					List<PointFArray> lineArray = new List<PointFArray>();
					mesh.GetDrawLine(lineArray, null);
					showLine.AddPolyline(lineArray);
					
					// When CreateMesh produced fewer faces than the polygon mesh holds, the last
					// polygon face is examined. Its distinct non-null vertices are collected, and
					// if exactly two remain they are drawn as a separate line, transformed the
					// same way as the mesh.
					if(mesh.Faces.Count < polyMesh.FaceCount)
					{
						// 面が作られていないので、ラインを別に分けて表記する
						PointArray points = new PointArray();
						int index = polyMesh.FaceCount - 1;
						Math.PolygonMesh.Face face = polyMesh.Faces[index];
						for(int i = 0; i < 4; i++)
						{
							Math.PolygonMesh.Vertex v = face.Vertexs[i];
							if(v != null)
							{
								Math.Point p = new Math.Point(v.Point.X, v.Point.Y, v.Point.Z);
								int j;
								// The linear duplicate search keeps the list free of repeated
								// points, so a face that collapses to two points is recognised.
								for(j = 0; j < points.Count; j++)
								{
									if(points[j] == p)
										break;
								}
								if(j == points.Count)
									points.Add(p);
							}
						}

						if(points.Count == 2)
						{
							// 描画面のマトリックスをコピー
							if(drawingSurface != null)
							{
								points.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
								points.op_MultiplicationAssignment(drawingSurface.TransformScale);
							}
							showLine.AddPolyline(points, false);
						}
					}
					drawEntity.AddGdiItem(showLine);
				}
			}

			//
			// 隠れ部分
			//
			if(this.NoneHidePart == false)
			{
				GdiItem hideLine = new GdiItem();
				hideLine.Hide = true;
				hideLine.PenColor = PenColor;
				hideLine.PenWidth = PenWidth;
				hideLine.PenPattern = PenPattern;

				hideLine.AddPolyline(mesh.GetHideRidgeLine());

				// When Offset1 trims the bottom, the untrimmed lifted bottom edge, from
				// LeftBottomPoint to RightBottomPoint, is still drawn as a hidden line; Offset2
				// does the same for the top edge. These points are not part of the mesh, so they
				// are transformed one by one.
				if(Offset1 != 0)
				{
					// オフセット部分の創造
					Math.Point p1 = LeftBottomPoint;
					Math.Point p2 = RightBottomPoint;
					if(drawingSurface != null)
					{
						p1.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
						p1.op_MultiplicationAssignment(drawingSurface.TransformScale);
						p2.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
						p2.op_MultiplicationAssignment(drawingSurface.TransformScale);
					}
					hideLine.AddLine(p1, p2);
				}
				if(Offset2 != 0)
				{
					Math.Point p1 = LeftTopPoint;
					Math.Point p2 = RightTopPoint;
					if(drawingSurface != null)
					{
						p1.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
						p1.op_MultiplicationAssignment(drawingSurface.TransformScale);
						p2.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
						p2.op_MultiplicationAssignment(drawingSurface.TransformScale);
					}
					hideLine.AddLine(p1, p2);
				}

				drawEntity.AddGdiItem(hideLine);
			}

			//
			// ハッチング部
			//
			// 表示部分
			if(NoneShowPart == false)
			{
				if(HatchStyle != 0)
				{
					if(drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true)
					{
						// 引数でhatchパターン番号からパターンコードを割り出す
						short hatchStyleIndex = this.HatchStyle;
						float hatchStylePicth = this.HatchPitch;
						// Maps the hatch index and pitch to a pattern; a null result skips
						// hatching.
						HatchStyle hatchCode = Application.HatchStyles.GetHatchStyle(hatchStyleIndex, hatchStylePicth);
						
						if(hatchCode != null)
						{
							GdiItem hatchLine = new GdiItem();
							hatchLine.Hide = this.HideShowPart;
							hatchLine.PenColor = PenColor;
							hatchLine.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchCode, this.HatchWidth);
							hatchLine.PenPattern = 1;
							
							// Back faces are removed and vertices purged before hatching. The same
							// calls repeat below for painting, so the fill item gets a stripped
							// mesh whether or not hatching ran.
							mesh.DeleteBackFace();
							mesh.PurgeVertex();
							hatchLine.AddHatch(mesh, hatchCode);
							drawEntity.AddGdiItem(hatchLine);
						}
					}
				}
			}

			// ペイント部用に裏面の削除とバーテクスの最適化
			mesh.DeleteBackFace();
			mesh.PurgeVertex();

			//
			// ペイント部
			//
			if(this.ShowPaint == true)
			{
				if(drawEntity.NonePaint != true)
				{
					FillItem fillItem = new FillItem();
					fillItem.PenColor = PenColor;
					fillItem.Alpha = AlphaPaint;
					fillItem.Always = AlwaysPaint;
					fillItem.AddMesh(mesh);
					drawEntity.AddFillItem(fillItem);
				}
			}
		}

		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			Math.PolygonMesh polyMesh = CreatePolyMesh();
			// A single transformed mesh, after back-face removal, is the same instance added to
			// every mesh list that the HL_ flags allow.
			Math.Mesh mesh = polyMesh.CreateMesh();

			//
			// 描画面のマトリックスをコピー
			//
			if(drawingSurface != null)
			{
				mesh *= drawingSurface.TransformMatrix;
				mesh *= drawingSurface.TransformScale;
			}

			HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
			// Hidden lines inside the entity stay on unless HL_NotHiddenInEntity is set.
			hiddenEntityItem.HiddenLineInEntity = (this.HL_NotHiddenInEntity ? false : true);
			hiddenEntityItem.HiddenLineInItem = true;
			hiddenEntityItem.Insulation	= this.InsulationMesh;
			hiddenEntityItem.CrossLinePenColor = PenColor;
			hiddenEntityItem.CrossLinePenWidth = PenWidth;
			hiddenEntityItem.CrossLinePenPattern = PenPattern;

			if(NoneShowPart == false && HideShowPart == false && this.HL_NoneHiddenLine == false)
			{
				if(hiddenEntity.FinishedHiddenLine == false)
				{
					HiddenLine hiddenLine = new HiddenLine();
					hiddenLine.PenColor = PenColor;
					hiddenLine.PenWidth = PenWidth;
					hiddenLine.PenPattern = PenPattern;

					List<PointFArray> lineArray = new List<PointFArray>();
					mesh.GetDrawLine(lineArray, null);
					hiddenLine.AddPolyline(lineArray);
					hiddenEntityItem.HiddenLines.Add(hiddenLine);
				}
			}

			//
			// ハイドメッシュ作成
			//
			mesh.DeleteBackFace();
			mesh.PurgeVertex();
			if(this.HL_NoneHideMesh == false)
			{
				hiddenEntityItem.HideMeshes.Add(mesh);
		
				// With a positive Gap, each of a face's four edges is passed to GetGapRange. For
				// each edge where it succeeds, the four points it fills become a new face in
				// newMesh, and both the original mesh and this edge mesh are added to
				// GapHideMeshes.
				if(this.HL_NoneGapHideMesh == false && hiddenEntity.Gap > 0)
				{
					PointF[] p = new PointF[4];
					Math.Mesh newMesh = new Math.Mesh();
					int polyCount = mesh.Faces.Count;
					int polyIndex;
					for(polyIndex = 0; polyIndex < polyCount; polyIndex++)
					{
						Math.Mesh.Face f = mesh.Faces[polyIndex];
						int pointIndex;
						for(pointIndex = 0; pointIndex < 4; pointIndex++)
						{
							Math.Mesh.Vertex[] vs = f.Vertexs;
							if(Line.GetGapRange(vs[pointIndex].Point, vs[(pointIndex + 1) % 4].Point, hiddenEntity.Gap, p))
								newMesh.AddVertexAndFace(p);
						}
					}
					
					hiddenEntityItem.GapHideMeshes.Add(mesh);
					hiddenEntityItem.GapHideMeshes.Add(newMesh);
				}
			}

			if(this.HL_NoneCrossLineMesh == false)
			{
				hiddenEntityItem.CrossLineMeshes.Add(mesh);
			}

			if(this.HL_NoneHideMeshInEntity == false)
			{
				hiddenEntityItem.HideMeshesInEntity.Add(mesh);
			}
			
			if(this.HL_NoneCrossLineMeshInEntity == false)
			{
				hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh);
			}

			hiddenEntity.Add(hiddenEntityItem);
		}

		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// 表示部分
			if(NoneShowPart == false && HideShowPart == false)
			{
				// Shades the polygon mesh merged with the reversed CG copy. Each face chooses
				// shading vertices so that corners with a marked edge on both sides get their own
				// vertex, while other corners share a vertex with faces of similar normal.
				// ReCalcNormal at the end sets the normals, because every vertex is added with an
				// empty normal.
				Math.PolygonMesh polyMesh = CreatePolyMesh();
				int i;

				//
				// 影付き用のポリゴンメッシュを作成する
				//
				Math.PolygonMesh cgMesh = CreatePolyMeshForCG();

				polyMesh.Add(cgMesh.CreateMesh());

				// cos 45° ≈ 0.7071 is the threshold for reusing an existing shading vertex.
				double cos45 = System.Math.Cos(Angle.ToRadian(45));
				ShadingItem gameItem = new ShadingItem();
				gameItem.Color = CGColor;
				gameItem.AlphaType = ShadingAlphaType;
				// Maps a polygon-mesh vertex index to the shading vertices already created for it,
				// each stored with the face normal it was created for.
				Dictionary<int, List<IndexAndNormalForShading>> vertexDictionary = new Dictionary<int, List<IndexAndNormalForShading>>();
				List<int> indexArray = new List<int>(4);
				List<bool> edgeArray = new List<bool>(4);

				foreach(Math.PolygonMesh.Face face in polyMesh.Faces)
				{
					indexArray.Clear();
					edgeArray.Clear();
					// 4点取るので、null以外の場合は、同じ点を連続では取らないような方法が取られている。
					for(int j = 0; j < 4; j++)
					{
						// Vertices are collected in order, skipping null slots and any vertex
						// equal to the next one (slot 3 wraps to 0), so a quad whose last two
						// slots repeat becomes a triangle. Each kept vertex also records whether
						// its outgoing edge flag is Edge1Overlap or Edge2Overlap.
						Math.PolygonMesh.Vertex vertex;
						int nextIndex;
						if(j == 3)
							nextIndex = 0;
						else
							nextIndex = j + 1;
						// 0 - 1 - 2 - 3
						Math.PolygonMesh.Vertex[] vertexs = face.Vertexs;
						vertex = vertexs[j];
						if(vertex != null)
						{
							if(vertex != vertexs[nextIndex])
							{
								indexArray.Add(vertex.Index);
								Math.Mesh.FaceEdgeFlags faceEdgeFlag = face.Flags[j];
								bool tmpEdge;
								if(faceEdgeFlag == Math.Mesh.FaceEdgeFlags.Edge1Overlap || faceEdgeFlag == Math.Mesh.FaceEdgeFlags.Edge2Overlap)
									tmpEdge = true;
								else
									tmpEdge = false;
								edgeArray.Add(tmpEdge);
							}
						}
					}
					
					// Faces left with fewer than three vertices are skipped. The face normal is
					// the normalised cross product of the first two edges.
					if(indexArray.Count >= 3)
					{
						// 法線ベクトルを求める
						PointF v1 = polyMesh.Vertexs[indexArray[1]].Point - polyMesh.Vertexs[indexArray[0]].Point;
						PointF v2 = polyMesh.Vertexs[indexArray[2]].Point - polyMesh.Vertexs[indexArray[1]].Point;

						// 外積のベクトルに対して単位ベクトルを求める
						PointF v3 = PointF.Cross(v1, v2);
						v3.Normalize();

						for(i = 0; i < indexArray.Count; i++)
						{
							int startVertexIndex;
							if(i == 0)
								startVertexIndex = indexArray.Count - 1;
							else
								startVertexIndex = i - 1;

							// A corner whose incoming and outgoing edges are both marked always
							// gets a new shading vertex. Otherwise a vertex already made for the
							// same polygon index is reused when Valvavan of the face normal and
							// its stored normal is at least 0.7071; a value of 0.8 reuses it,
							// while 0.6 leads to a new vertex recorded with this face's normal.
							if(edgeArray[i] == true && edgeArray[startVertexIndex] == true)
							{
								Math.Point normal = Math.Point.Empty;
								Math.Point vector = polyMesh.Vertexs[indexArray[i]].Point.op_Implicit();
								gameItem.AddVertex(vector, normal);
								indexArray[i] = gameItem.VertexCount - 1;
							}
							else
							{
								List<IndexAndNormalForShading> indexList;
								if(vertexDictionary.ContainsKey(indexArray[i]))
								{
									indexList = vertexDictionary[indexArray[i]];
								}
								else
								{
									indexList = new List<IndexAndNormalForShading>();
									vertexDictionary[indexArray[i]] = indexList;
								}

								int newIndexNew = -1;
								foreach(IndexAndNormalForShading indexItem in indexList)
								{
									PointF indexNormal = (PointF)indexItem.Normal;
									// 現在の法線との比較、内積を取ることで類似度が判断できる
									if(PointF.Valvavan(v3, indexNormal) >= cos45)
									{
										newIndexNew = indexItem.Index;
										break;
									}
								}
								if(newIndexNew < 0)
								{
									Math.Point normalNew = Math.Point.Empty;
									Math.Point vectorNew = polyMesh.Vertexs[indexArray[i]].Point.op_Implicit();
									gameItem.AddVertex(vectorNew, normalNew);
									newIndexNew = gameItem.VertexCount - 1;
									IndexAndNormalForShading indexNew = new IndexAndNormalForShading();
									indexNew.Index = newIndexNew;
									indexNew.Normal = v3.op_Implicit();
									indexList.Add(indexNew);
								}
								indexArray[i] = newIndexNew;
							}
						}
						// 入れ替わりの調整
						if(indexArray.Count == 4)
						{
							// Indices are narrowed to short, which holds at most 32767.
							// AddTriangle receives four indices for a quad and three for a
							// triangle.
							short vertexIndex3 = (short)indexArray[3];
							short vertexIndex2 = (short)indexArray[2];
							short vertexIndex1 = (short)indexArray[1];
							short vertexIndex0 = (short)indexArray[0];
							gameItem.AddTriangle(vertexIndex0, vertexIndex1, vertexIndex2, vertexIndex3);
						}
						else
						{
							short vertexIndex2 = (short)indexArray[2];
							short vertexIndex1 = (short)indexArray[1];
							short vertexIndex0 = (short)indexArray[0];
							gameItem.AddTriangle(vertexIndex0, vertexIndex1, vertexIndex2);
						}
					}
				}
				gameItem.ReCalcNormal(true);
				shadingEntity.Add(gameItem);
			}
		}

		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			// Same polygon mesh as the one used for drawing, converted without any transform.
			Math.PolygonMesh polyMesh = CreatePolyMesh();
			return polyMesh.CreateMesh();
		}

		#endregion

		#region IDeformable メンバ

		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			PrimitiveList primitiveList = new PrimitiveList();

			// The transformed clone is used only to test its bounding box against Range. The
			// output geometry comes from this object's mesh, rotated, scaled and moved by the same
			// surface transform, and nothing is produced when the box is NotIncluded.
			Primitive copyPrimitive = this.Clone();
			if(drawingSurface != null)
			{
				copyPrimitive.Rotate((drawingSurface.TransformMatrix));
				copyPrimitive.Scale(drawingSurface.TransformScale);
				copyPrimitive.Move(drawingSurface.TransformOffset);
			}

			Box box = copyPrimitive.GetBoundingBox();
			Math.Rectangle.ContainsRes containsRes = explode2DSettings.Range.Contains3D(box);

			Math.PolygonMesh polyMesh = CreatePolyMesh();
			Math.Mesh mesh = polyMesh.CreateMesh();

			//
			// 描画面
			//
			if(drawingSurface != null)
			{
				mesh.Rotate(drawingSurface.TransformMatrix);
				mesh.Scale(drawingSurface.TransformScale);
				mesh.Move((PointF)drawingSurface.TransformOffset);
			}

			if(containsRes != Math.Rectangle.ContainsRes.NotIncluded)	// 描画領域(Range)以内
			{	
				//
				// 表示部分
				//
				if(this.NoneShowPart == false && this.HideShowPart == false && explode2DSettings.PaintOnly == false)
				{
					if(explode2DSettings.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true)
					{
						// Each draw line becomes a Polyline carrying the pen settings and
						// HL_NoneHiddenLine, which is then exploded in turn.
						List<PointFArray> lineArray = new List<PointFArray>();
						mesh.GetDrawLine(lineArray, null);
						foreach(PointFArray points in lineArray)
						{
							Polyline showLine = new Polyline();
							showLine.PenColor = PenColor;
							showLine.PenWidth = PenWidth;
							showLine.PenPattern = PenPattern;
						
							int pointIndex;
							for(pointIndex = 0; pointIndex < points.Count; pointIndex++)
							{
								Math.Point p = points[pointIndex].op_Implicit();
								showLine.Points.Add(p);
							}

							showLine.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
							primitiveList.AddRange(showLine.Explode2D(explode2DSettings, null));
						}
					}
				}

				//
				// ペイント部
				//
				if(this.ShowPaint == true && (explode2DSettings.NonePaint == false || this.AlwaysPaint == true))
				{
					// Paint appears when ShowPaint is set and painting is allowed, with
					// AlwaysPaint overriding NonePaint; under PaintOnly it is emitted only when
					// AlwaysPaint is false.
					if(explode2DSettings.PaintOnly == false || this.AlwaysPaint == false)
					{
						PrimitiveCreator primitiveCreator = new PrimitiveCreator();
						primitiveCreator.PenColor = PenColor;
						primitiveCreator.AlphaPaint = AlphaPaint;
						primitiveCreator.AlwaysPaint = AlwaysPaint;
						primitiveCreator.AddPaint(mesh);
						foreach(Primitive primitive in primitiveCreator.List)
						{
							primitiveList.AddRange(primitive.Explode2D(explode2DSettings, null));
						}
					}
				}
			}
			return primitiveList;
		}

		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			// 基準点
			searchPoints.AddPrimitivePoint(this.BasePoint, drawingSurface);

			// 上面中点
			Math.Point topPoint = this.TopPoint;
			searchPoints.AddPrimitivePoint(topPoint, drawingSurface);

			// 地面中点
			Math.Point bottomPoint = this.BottomPoint;
			searchPoints.AddPrimitivePoint(bottomPoint, drawingSurface);

			//
			// 頂面側
			//
			// 右上
			Math.Point rightTopPoint = this.RightTopPoint;
			searchPoints.AddPrimitivePoint(rightTopPoint, drawingSurface);

			// 左上
			Math.Point leftTopPoint = this.LeftTopPoint;
			searchPoints.AddPrimitivePoint(leftTopPoint, drawingSurface);

			//
			// 底面側
			//
			// 左下
			Math.Point leftBottomPoint = this.LeftBottomPoint;
			searchPoints.AddPrimitivePoint(leftBottomPoint, drawingSurface);

			// 右下
			Math.Point rightBottomPoint = this.RightBottomPoint;
			searchPoints.AddPrimitivePoint(rightBottomPoint, drawingSurface);

			//
			// 頂面側ライン
			//
			// 右上⇔左上
			Math.Point rightTopPoint2 = this.RightTopPoint;
			Math.Point leftTopPoint2 = this.LeftTopPoint;
			searchPoints.AddPrimitiveLine(leftTopPoint2, rightTopPoint2, drawingSurface);

			//
			// 側面左
			//
			// 底面左下⇔左上
			Math.Point leftBottomPoint2 = this.LeftBottomPoint;
			Math.Point leftTopPoint3 = this.LeftTopPoint;
			searchPoints.AddPrimitiveLine(leftTopPoint3, leftBottomPoint2, drawingSurface);

			//
			// 側面右
			//
			// 底面右下⇔右上
			Math.Point rightTopPoint3 = this.RightTopPoint;
			Math.Point rightBottomPoint2 = this.RightBottomPoint;
			searchPoints.AddPrimitiveLine(rightTopPoint3, rightBottomPoint2, drawingSurface);

			//
			// 底面側ライン
			//
			// 左下⇔右下
			Math.Point leftBottomPoint3 = this.LeftBottomPoint;
			Math.Point rightBottomPoint3 = this.RightBottomPoint;
			searchPoints.AddPrimitiveLine(leftBottomPoint3, rightBottomPoint3, drawingSurface);

			//
			// 底面側オフセットポイント
			//
			if(this.Offset1 != 0)
			{
				// 底面オフセット
				Math.Point offsetLeftBottomPoint = this.OffsetLeftBottomPoint;
				searchPoints.AddPrimitivePoint(offsetLeftBottomPoint, drawingSurface);

				// 底面オフセット
				Math.Point offsetRightBottomPoint = this.OffsetRightBottomPoint;
				searchPoints.AddPrimitivePoint(offsetRightBottomPoint, drawingSurface);
			}

			//
			// 頂面オフセットポイント
			//
			if(this.Offset2 != 0)
			{
				// 頂面オフセット
				Math.Point offsetLeftTopPoint = this.OffsetLeftTopPoint;
				searchPoints.AddPrimitivePoint(offsetLeftTopPoint, drawingSurface);

				// 頂面オフセット
				Math.Point offsetRightTopPoint = this.OffsetRightTopPoint;
				searchPoints.AddPrimitivePoint(offsetRightTopPoint, drawingSurface);
			}
		}
		#endregion

		#region IShape メンバ

		/// <summary>
		/// 指定された量だけプリミティブを移動します
		/// </summary>
		/// <param name="vector">移動を表すベクトル</param>
		public override void Move(Math.Point vector)
		{
			// Only BasePoint moves; every other point is derived from it.
			this.BasePoint.op_AdditionAssignment(vector);
		}

		/// <summary>
		/// 指定されたマトリックスにしたがってプリミティブを回転させます。
		/// </summary>
		/// <param name="mat">回転マトリックス</param>
		public override void Rotate(Matrix mat)
		{
			// Transforming the frame carries every derived point with it, while the scalar
			// dimensions stay as they are.
			BasePoint.op_MultiplicationAssignment(mat);
			Normal.op_MultiplicationAssignment(mat);
			Vector.op_MultiplicationAssignment(mat);
		}

		/// <summary>
		/// 指定された係数に従ってプリミティブをスケール変換します。
		/// </summary>
		/// <param name="scaleX">Ｘ方向のスケール係数</param>
		/// <param name="scaleY">Ｙ方向のスケール係数</param>
		/// <param name="scaleZ">Ｚ方向のスケール係数</param>
		public override void Scale(double scaleX, double scaleY, double scaleZ)
		{
			// Dimensions are scaled by the factor of the axis that Vector nearly follows (absolute
			// component near 1), checked in the order X, Y, Z; if Vector follows none of them,
			// only BasePoint changes. Width is set before Height so the clamp sees the new width:
			// width 100 and height 20 scaled by 2 give 200, 40 and radius (200² + 40²)/(2·40) =
			// 520, twice the earlier 260.
			BasePoint.Scale(scaleX, scaleY, scaleZ);

			if(Calc.IsNearValue(System.Math.Abs(Vector.X), 1.0))		// ベクトルがＸ方向に向いている
			{
				Width = width * scaleX;
				Height = height * scaleX;
				LeftWidth = LeftWidth * scaleX;
				RightWidth = RightWidth * scaleX;
				Offset1 = Offset1 * scaleX;
				Offset2 = Offset2 * scaleX;
				SkirtHeight = SkirtHeight * scaleX;
			}
			else if(Calc.IsNearValue(System.Math.Abs(Vector.Y), 1.0))	// ベクトルがＹ方向に向いている
			{
				Width = width * scaleY;
				Height = height * scaleY;
				LeftWidth = LeftWidth * scaleY;
				RightWidth = RightWidth * scaleY;
				Offset1 = Offset1 * scaleY;
				Offset2 = Offset2 * scaleY;
				SkirtHeight = SkirtHeight * scaleY;
			}
			else if(Calc.IsNearValue(System.Math.Abs(Vector.Z), 1.0))	// ベクトルがＺ方向に向いている
			{
				Width = width * scaleZ;
				Height = height * scaleZ;
				LeftWidth = LeftWidth * scaleZ;
				RightWidth = RightWidth * scaleZ;
				Offset1 = Offset1 * scaleZ;
				Offset2 = Offset2 * scaleZ;
				SkirtHeight = SkirtHeight * scaleZ;
			}
		}

		/// <summary>
		/// 指定された係数でプリミティブを同寸スケール変換します。
		/// </summary>
		/// <param name="scale">スケール係数</param>
		public override void Scale(double scale)
		{
			BasePoint.op_MultiplicationAssignment(scale);

			// Same order as the per-axis version, Width first and then Height, so radius is
			// re-derived against the scaled width.
			Width = width * scale;
			Height = height * scale;
			LeftWidth = LeftWidth * scale;
			RightWidth = RightWidth * scale;
			Offset1 = Offset1 * scale;
			Offset2 = Offset2 * scale;
			SkirtHeight = SkirtHeight * scale;
		}

		/// <summary>
		/// Ｘ軸、Ｙ軸、Ｚ軸方向に順にプリミティブを反転します。
		/// </summary>
		/// <param name="x">true...Ｘ axisを中心として反転させます。</param>
		/// <param name="y">true...Ｙ axisを中心として反転させます。</param>
		/// <param name="z">true...Ｚ axisを中心として反転させます。</param>
		public override void Reverse(bool x, bool y, bool z)
		{
			double angle;
			Math.Point temp;
			Math.Point vectorX = Math.Point.XVector;

			// BasePoint is reversed. Vector is negated when x is set and Vector's XY angle from
			// the X axis lies between 45 and 135, or when y is set and it lies outside that range;
			// Normal is left as it is. LeftWidth and RightWidth are then exchanged.
			angle = Vector.AngleXY(vectorX);

			BasePoint.Reverse(x, y, z);
			if((45 < angle) && (angle < 135))
			{
				if(x)
				{
					temp = -Vector;
					Vector = temp;
				}
			}
			else
			{
				if(y)
				{
					temp = -Vector;
					Vector = temp;
				}
			}

			// 左右の幅を入れ替える
			double tmpWidth = LeftWidth;
			LeftWidth = RightWidth;
			RightWidth = tmpWidth;
		}

		/// <summary>
		/// 境界ボックスを取得。
		/// </summary>
		/// <returns>境界ボックス</returns>
		public override Box GetBoundingBox()
		{
			// The box is oriented by Normal and Vector around BasePoint and grows only to the four
			// lifted corners.
			Box box = new Box();

			box.Center = BasePoint;
			box.Normal = Normal;
			box.Vector = Vector;

			Math.Point temp = this.RightTopPoint;
			box.ExpandArea(temp);
			temp = this.RightBottomPoint;
			box.ExpandArea(temp);
			temp = this.LeftTopPoint;
			box.ExpandArea(temp);
			temp = this.LeftBottomPoint;
			box.ExpandArea(temp);

			return box;
		}

		#endregion

		#region IData メンバ

		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			// Reads the same keys as Read, except the hatch fields, and applies width, height and
			// radius in the same order as Copy. A missing CGColor has no palette fallback here.
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "CGColor", ref CGColor);

			parameter.GetValue(targetName + "BasePoint", ref BasePoint);
			parameter.GetValue(targetName + "Normal", ref Normal);
			parameter.GetValue(targetName + "Vector", ref Vector);

			parameter.GetValue<GrooveTypeFlag>(targetName + "GrooveType", ref GrooveType);

			parameter.GetValue(targetName + "ShapeType", ref ShapeType);

			parameter.GetValue(targetName + "SkirtHeight", ref SkirtHeight);
			parameter.GetValue(targetName + "LeftWidth", ref LeftWidth);
			parameter.GetValue(targetName + "RightWidth", ref RightWidth);
			double width = 0;
			parameter.GetValue(targetName + "TankWidth", ref width);
			if(this.width != width)
			{
				this.width = width;
				HeightToRadius();
			}

			width = 0;
			parameter.GetValue(targetName + "TankHeight", ref width);
			this.Height = width;

			width = 0;
			parameter.GetValue(targetName + "EdgeRadius", ref width);
			this.Radius = width;
			parameter.GetValue(targetName + "Offset1", ref Offset1);
			parameter.GetValue(targetName + "Offset2", ref Offset2);
		}

		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			// Writes the keys that GetParameter reads, with the hatch fields left out.
			short penColor = this.PenColor;
			parameter.SetValue<short>(targetName + "PenColor", penColor);

			short penWidth = this.PenWidth;
			parameter.SetValue<short>(targetName + "PenWidth", penWidth);

			short penPattern = this.PenPattern;
			parameter.SetValue<short>(targetName + "PenPattern", penPattern);

			uint cGColor = this.CGColor;
			parameter.SetValue<uint>(targetName + "CGColor", cGColor);

			parameter.SetValue<Math.Point>(targetName + "BasePoint", this.BasePoint);
			parameter.SetValue<Math.Point>(targetName + "Normal", this.Normal);
			parameter.SetValue<Math.Point>(targetName + "Vector", this.Vector);

			GrooveTypeFlag grooveType = this.GrooveType;
			parameter.SetValue<GrooveTypeFlag>(targetName + "GrooveType", grooveType);
			
			bool shapeType = this.ShapeType;
			parameter.SetValue<bool>(targetName + "ShapeType", shapeType);

			double skirtHeight = this.SkirtHeight;
			parameter.SetValue<double>(targetName + "SkirtHeight", skirtHeight);
			double leftWidth = this.LeftWidth;
			parameter.SetValue<double>(targetName + "LeftWidth", leftWidth);
			double rightWidth = this.RightWidth;
			parameter.SetValue<double>(targetName + "RightWidth", rightWidth);
			double width = this.width;
			parameter.SetValue<double>(targetName + "TankWidth", width);

			double height = this.height;
			parameter.SetValue<double>(targetName + "TankHeight", height);

			double radius = this.radius;
			parameter.SetValue<double>(targetName + "EdgeRadius", radius);
			double offset1 = this.Offset1;
			parameter.SetValue<double>(targetName + "Offset1", offset1);
			double offset2 = this.Offset2;
			parameter.SetValue<double>(targetName + "Offset2", offset2);
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		public override short GetPenColor()
		{
			// Plain accessors for the pen, hatch and colour fields used by shared primitive code.
			return PenColor;
		}

		public override short GetPenWidth()
		{
			return PenWidth;
		}

		public override short GetPenPattern()
		{
			return PenPattern;
		}

		public override short GetHatchStyle()
		{
			return HatchStyle;
		}

		public override float GetHatchPitch()
		{
			return HatchPitch;
		}

		public override short GetHatchWidth()
		{
			return HatchWidth;
		}

		public override uint GetCGColor()
		{
			return CGColor;
		}

		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}

		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		public override void SetHatchStyle(short hatchStyle)
		{
			HatchStyle = hatchStyle;
		}

		public override void SetHatchPitch(float hatchPitch)
		{
			HatchPitch = hatchPitch;
		}

		public override void SetHatchWidth(short hatchWidth)
		{
			HatchWidth = hatchWidth;
		}

		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}

		public override Math.Point GetBasePoint()
		{
			return BasePoint;
		}

		#endregion

		#region その他のメソッド

		/// <summary>
		/// 指定されたプリミティブと、誤差の範囲で同じかどうかを調べます。
		/// </summary>
		/// <param name="primitive">比較対象のプリミティブ</param>
		/// <param name="epsilonPoint">位置関係の誤差</param>
		/// <param name="epsilonAngle">角度の誤差</param>
		/// <param name="epsilonSize">寸法関係の誤差</param>
		/// <returns><c>true</c> 誤差の範囲で同じです。<c>false</c> 同じではありません。</returns>
		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			// Returns false at the first mismatch: a primitive that is not a TankBottom, a
			// BasePoint beyond epsilonPoint, a Normal or Vector not parallel within epsilonAngle,
			// any dimension beyond epsilonSize, or a different ShapeType or GrooveType.
			TankBottom tankBottom = primitive as TankBottom;

			if(tankBottom == null)
			{
				return false;
			}
			
			if(!BasePoint.IsNear(tankBottom.BasePoint, epsilonPoint))
			{
				return false;
			}

			if(!Math.Point.IsParallel(Normal, tankBottom.Normal, epsilonAngle))
			{
				return false;
			}

			if(!Math.Point.IsParallel(Vector, tankBottom.Vector, epsilonAngle))
			{
				return false;
			}

			if(!Calc.IsNearValue(SkirtHeight, tankBottom.SkirtHeight, epsilonSize))
			{
				return false;
			}

			if(!Calc.IsNearValue(RightWidth, tankBottom.RightWidth, epsilonSize))
			{
				return false;
			}

			if(!Calc.IsNearValue(LeftWidth, tankBottom.LeftWidth, epsilonSize))
			{
				return false;
			}

			double width = tankBottom.width;

			double width2 = this.width;

			if(!Calc.IsNearValue(width2, width, epsilonSize))
			{
				return false;
			}

			//
			// 丸底
			//
			double radius1 = tankBottom.radius;
			double radius2 = this.radius;

			if(!Calc.IsNearValue(radius2, radius1, epsilonSize))
			{
				return false;
			}

			if(!Calc.IsNearValue(Offset1, tankBottom.Offset1, epsilonSize))
			{
				return false;
			}

			if(!Calc.IsNearValue(Offset2, tankBottom.Offset2, epsilonSize))
			{
				return false;
			}

			double height = tankBottom.height;

			double height2 = this.height;
			if(!Calc.IsNearValue(height2, height, epsilonSize))
			{
				return false;
			}

			double radius3 = tankBottom.radius;
			double radius4 = this.radius;
			if(!Calc.IsNearValue(radius4, radius3, epsilonSize))
			{
				return false;
			}
			
			//
			// 底面の傾斜あり
			//
			if(ShapeType != tankBottom.ShapeType)
			{
				return false;
			}
			
			//
			// 溝あり
			//
			if(GrooveType != tankBottom.GrooveType)
			{
				return false;
			}

			return true;
		}

		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// Uses one tolerance for position, angle and size.
			return IsNear(primitive, epsilon, epsilon, epsilon);
		}

		#endregion

		/// <summary>
		/// Pairs a shading-item vertex index with the face normal it was created for;
		/// AddShadingItemsToShadingEntity compares each new face normal against Normal to decide
		/// whether to reuse the vertex.
		/// </summary>
		public class IndexAndNormalForShading
		{
			public int Index;
			public Math.Point Normal;
		}

		/// <summary>
		/// Stored as an enum by Write and SetParameter; the geometry code branches only on None, V3
		/// and W1.
		/// </summary>
		public enum GrooveTypeFlag
		{
			None = 0,
			V3 = 1,
			W1 = 2,
			InsideFill = 3,
			OutsideFill = 4,
		}
	}
}
