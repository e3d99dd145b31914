/*
 * Models a flat plate face in 3D with an optional W1 or V3 groove along its Width direction,
 * rounded corners and a tilt along Width, and turns it into meshes for line drawing, hidden-line
 * data, shading, 2D export and snapping. Geometry lives in a local frame: BasePoint plus the
 * directions Normal and Vector, with YVector derived as their cross product; Width runs along
 * YVector, and LeftWidth and RightWidth run along -Vector and +Vector. CreatePolyMesh is the core.
 * It collects lateral break stations from groove arcs, corner fillet arcs and ridge points, then
 * builds one strip of quads across the face. Each quad corner is displaced by the groove, edge and
 * slope helper offsets, all computed from its flat position. Each output method builds a fresh
 * mesh from the current fields on every call, and Read/Write and Get/SetParameter use matching key
 * names.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Serializable primitive whose whole state is its public fields; derived points and meshes are
	/// recomputed on every access and never cached.
	/// </summary>
	[Serializable]
	public class TankTopside : Primitive
	{
		/// <summary>
		/// Bit flags combined with |. REdge and LEdge mark the outer side of the end quads as hard
		/// edges. RT and LT enable top-edge fillet insets, RB and LB enable bottom-edge ones. RT or
		/// RB (and LT or LB) add fillet arc stations near the right (left) end.
		/// </summary>
		[Flags]
		public enum EdgeTypeFlag : uint
		{
			None  = 0,
			REdge = (1 << 0), // x=1
			LEdge = (1 << 1), // x=2
			RT    = (1 << 2), // x=4
			RB    = (1 << 3), // x=8
			LT    = (1 << 4), // x=16
			LB    = (1 << 5),  // x=32
			Edge1 = 64,
			Edge2 = 128,
			Edge3 = 256,
			Edge4 = 512,
			Edge5 = 1024,
			Edge6 = 2048,
			Edge7 = 4096,
			Edge8 = 8192,
			NoEdge = 16384,
		}

		/// <summary>
		/// Only W1 and V3 have branches in RidgePoints and the GetArc builders. Any other non-None
		/// value still takes the groove path in CreatePolyMesh, but it gets default arcs and no
		/// ridge points.
		/// </summary>
		public enum GrooveTypeFlag
		{
			None,
			V3,
			W1,
			HalfCut = 3,
			Triangle = 4,
		}

		/// <summary>
		/// Chooses the sign of Slope. Back gives +SlopeNum/SlopeDen and Front gives the negative.
		/// None and Type1 give 0 once both terms are nonzero.
		/// </summary>
		public enum SlopeTypeFlag
		{
			Back,
			Front,
			None = 2,
			Type1 = 3,
		}

		/// <summary>
		/// Origin of the local frame. The flat face spans ±Width/2 from it along YVector, and
		/// LeftWidth and RightWidth along -Vector and +Vector.
		/// </summary>
		public Math.Point BasePoint;
		/// <summary>
		/// Groove depth and slope rise are offsets along this direction. Every offset multiplies it
		/// by a plain distance, so distances come out true only when it has unit length.
		/// </summary>
		public Math.Point Normal;
		/// <summary>
		/// Lateral direction. Side widths, ridge spacing and groove arc positions are measured
		/// along it, and mesh stations are sorted along it.
		/// </summary>
		public Math.Point Vector;
		/// <summary>
		/// Display attributes copied into GdiItem, FillItem and Polyline outputs; they do not
		/// affect geometry.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// Color for shading; Read derives it from the PenColor palette entry when the stored key
		/// is absent.
		/// </summary>
		public uint CGColor;
		public double Width;      // 縦
		public double LeftWidth;  // 左横
		public double RightWidth; // 右横
		/// <summary>
		/// Groove profile, centered on the lateral position of BasePoint and running along YVector.
		/// </summary>
		public GrooveTypeFlag Type;
		public EdgeTypeFlag EdgeType;
		/// <summary>
		/// Corner fillet radius used by the four GetArcEdge builders and by the edge insets;
		/// CheckParameters rejects negative values.
		/// </summary>
		public double Radius;
		/// <summary>
		/// Slope is SlopeNum/SlopeDen. If either term is zero, every slope offset in this class is
		/// skipped.
		/// </summary>
		public double SlopeDen;
		public double SlopeNum;
		public SlopeTypeFlag SlopeType;

		/// <summary>
		/// Always reports a 3D primitive.
		/// </summary>
		public override bool Is2D
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Width direction, computed as Normal × Vector, so it is perpendicular to both. It is
		/// recomputed on each access, so it follows Rotate at once.
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				Math.Point point = Math.Point.Cross(this.Normal, this.Vector);
				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// Returns 1.0 when either term is zero, but every caller here first checks that both terms
		/// are nonzero, so that value never becomes a rise. Example: SlopeNum 1, SlopeDen 50 with
		/// Back gives 0.02; with Front it gives -0.02.
		/// </summary>
		public double Slope
		{
			get
			{
				double slopeNum = this.SlopeNum;
				if (slopeNum != 0.0)
				{
					double slopeDen = this.SlopeDen;
					if (slopeDen != 0.0)
					{
						double slope = 0.0;
						switch (this.SlopeType)
						{
							case SlopeTypeFlag.Back:
								slope = slopeNum / slopeDen;
								break;
							case SlopeTypeFlag.Front:
								slope = -(slopeNum / slopeDen);
								break;
						}
						return slope;
					}
				}
				return 1.0;
			}
		}

		/// <summary>
		/// Center of the top edge including slope: BasePoint + YVector*Width/2 +
		/// Normal*Slope*Width/2. With Width 200 and Slope 0.02, that is 100 along YVector and 2
		/// along Normal.
		/// </summary>
		public Math.Point TopPoint
		{
			get
			{
				Math.Point point = this.YVector * (this.Width * 0.5);
				if (this.SlopeNum != 0.0 && this.SlopeDen != 0.0)
				{
					double width = this.Width * 0.5;
					double slope = this.Slope * width;
					Math.Point riseOffset = this.Normal * slope;
					point += riseOffset;
				}
				Math.Point result = this.BasePoint + point;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Subtracts the same combined offset, so the bottom edge drops by as much as the top rises
		/// and the face tilts about the lateral line through BasePoint. In the example above it
		/// lies 100 back along YVector and 2 down along Normal.
		/// </summary>
		public Math.Point BottomPoint
		{
			get
			{
				Math.Point point = this.YVector * (this.Width * 0.5);
				if (this.SlopeNum != 0.0 && this.SlopeDen != 0.0)
				{
					double width = this.Width * 0.5;
					double slope = this.Slope * width;
					Math.Point riseOffset = this.Normal * slope;
					point += riseOffset;
				}
				Math.Point result = this.BasePoint - point;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// LeftPoint and RightPoint are the lateral ends on the line through BasePoint;
		/// SlopeComponent uses that line as its hinge.
		/// </summary>
		public Math.Point LeftPoint
		{
			get
			{
				Math.Point sideOffset = this.Vector * this.LeftWidth;
				Math.Point result = this.BasePoint - sideOffset;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Math.Point RightPoint
		{
			get
			{
				Math.Point sideOffset = this.Vector * this.RightWidth;
				Math.Point result = this.BasePoint + sideOffset;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Sloped corner: the lateral offset plus the same Width-and-slope offset as BottomPoint.
		/// The four sloped corners feed GetBoundingBox and AddSearchPoints.
		/// </summary>
		public Math.Point LeftBottomPoint
		{
			get
			{
				Math.Point point = this.YVector * (this.Width * 0.5);
				Math.Point sideOffset = this.Vector * this.LeftWidth;
				if (this.SlopeNum != 0.0 && this.SlopeDen != 0.0)
				{
					double width = this.Width * 0.5;
					double slope = this.Slope * width;
					Math.Point riseOffset = this.Normal * slope;
					point += riseOffset;
				}
				Math.Point result = this.BasePoint - sideOffset - point;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Differs from LeftBottomPoint only by adding, instead of subtracting, the Width-and-slope
		/// offset.
		/// </summary>
		public Math.Point LeftTopPoint
		{
			get
			{
				Math.Point point = this.YVector * (this.Width * 0.5);
				Math.Point sideOffset = this.Vector * this.LeftWidth;
				if (this.SlopeNum != 0.0 && this.SlopeDen != 0.0)
				{
					double width = this.Width * 0.5;
					double slope = this.Slope * width;
					Math.Point riseOffset = this.Normal * slope;
					point += riseOffset;
				}
				Math.Point result = this.BasePoint - sideOffset + point;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Math.Point RightBottomPoint
		{
			get
			{
				Math.Point point = this.YVector * (this.Width * 0.5);
				Math.Point sideOffset = this.Vector * this.RightWidth;
				if (this.SlopeNum != 0.0 && this.SlopeDen != 0.0)
				{
					double width = this.Width * 0.5;
					double slope = this.Slope * width;
					Math.Point riseOffset = this.Normal * slope;
					point += riseOffset;
				}
				Math.Point result = this.BasePoint + sideOffset - point;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Math.Point RightTopPoint
		{
			get
			{
				Math.Point point = this.YVector * (this.Width * 0.5);
				Math.Point sideOffset = this.Vector * this.RightWidth;
				if (this.SlopeNum != 0.0 && this.SlopeDen != 0.0)
				{
					double width = this.Width * 0.5;
					double slope = this.Slope * width;
					Math.Point riseOffset = this.Normal * slope;
					point += riseOffset;
				}
				Math.Point result = this.BasePoint + sideOffset + point;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// The Plane points ignore slope and are the flat reference positions. CreatePolyMesh
		/// projects onto the lines between them, and the helper offsets add groove, edge and slope
		/// displacement afterwards.
		/// </summary>
		public Math.Point PlaneTopPoint
		{
			get
			{
				Math.Point halfOffset = this.YVector * (this.Width * 0.5);
				Math.Point result = this.BasePoint + halfOffset;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Math.Point PlaneBottomPoint
		{
			get
			{
				Math.Point halfOffset = this.YVector * (this.Width * 0.5);
				Math.Point result = this.BasePoint - halfOffset;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Math.Point PlaneLeftBottomPoint
		{
			get
			{
				Math.Point halfOffset = this.YVector * (this.Width * 0.5);
				Math.Point sideOffset = this.Vector * this.LeftWidth;
				Math.Point result = this.BasePoint - sideOffset - halfOffset;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Math.Point PlaneLeftTopPoint
		{
			get
			{
				Math.Point halfOffset = this.YVector * (this.Width * 0.5);
				Math.Point sideOffset = this.Vector * this.LeftWidth;
				Math.Point result = this.BasePoint - sideOffset + halfOffset;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Math.Point PlaneRightBottomPoint
		{
			get
			{
				Math.Point halfOffset = this.YVector * (this.Width * 0.5);
				Math.Point sideOffset = this.Vector * this.RightWidth;
				Math.Point result = this.BasePoint + sideOffset - halfOffset;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Math.Point PlaneRightTopPoint
		{
			get
			{
				Math.Point halfOffset = this.YVector * (this.Width * 0.5);
				Math.Point sideOffset = this.Vector * this.RightWidth;
				Math.Point result = this.BasePoint + sideOffset + halfOffset;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Lateral positions of the groove ridge lines, placed on the sloped top edge. W1 yields
		/// four points, in the order right outer, left outer, right inner, left inner (±97.5 and
		/// ±60 from TopPoint along Vector). V3 yields two points at ±42.5, and any other type
		/// yields none.
		/// </summary>
		public PointArray RidgePoints
		{
			get
			{
				PointArray pointArray = new PointArray();
				Math.Point topPoint = this.TopPoint;
				switch (this.Type)
				{
					case GrooveTypeFlag.W1:
					{
						double halfMaxWidth = TankTopside.W1MaxWidth * 0.5;
						Math.Point maxOffset = this.Vector * halfMaxWidth;
						double halfMinWidth = TankTopside.W1MinWidth * 0.5;
						Math.Point minOffset = this.Vector * halfMinWidth;
						Math.Point rightOuter = topPoint + maxOffset;
						pointArray.Add(rightOuter);
						Math.Point leftOuter = topPoint - maxOffset;
						pointArray.Add(leftOuter);
						Math.Point rightInner = topPoint + minOffset;
						pointArray.Add(rightInner);
						Math.Point leftInner = topPoint - minOffset;
						pointArray.Add(leftInner);
						break;
					}
					case GrooveTypeFlag.V3:
					{
						double halfRidge = TankTopside.V3Ridge * 0.5;
						Math.Point ridgeOffset = this.Vector * halfRidge;
						Math.Point rightRidge = topPoint + ridgeOffset;
						pointArray.Add(rightRidge);
						Math.Point leftRidge = topPoint - ridgeOffset;
						pointArray.Add(leftRidge);
						break;
					}
				}
				return pointArray;
			}
		}

		/// <summary>
		/// Builds the face as one strip of quads along Vector. With cg set, ridge sides are not
		/// forced to hard edges. With groove set, the top and bottom sides of quads touching the
		/// groove are marked Groove instead of Edge.
		/// </summary>
		private Math.PolygonMesh CreatePolyMesh(bool cg, bool groove)
		{
			Math.PolygonMesh polygonMesh = new Math.PolygonMesh();
			PointArray topPoints = new PointArray();
			PointArray bottomPoints = new PointArray();
			// These stay Edge for every quad unless the groove argument is set, in which case each
			// quad reassigns both.
			Math.Mesh.FaceEdgeFlags topFlag = Math.Mesh.FaceEdgeFlags.Edge;
			Math.Mesh.FaceEdgeFlags bottomFlag = Math.Mesh.FaceEdgeFlags.Edge;
			Math.Mesh.FaceEdgeFlags leftFlag;
			Math.Mesh.FaceEdgeFlags rightFlag;
			// 3D break candidates; the two flat top corners bound the strip.
			PointArray divisionPoints = new PointArray();
			divisionPoints.Add(this.PlaneRightTopPoint);
			divisionPoints.Add(this.PlaneLeftTopPoint);
			if (GrooveTypeFlag.None != this.Type)
			{
				// Divide() samples each groove arc. The samples are later projected onto the flat
				// top edge, so only their lateral position matters.
				PointArray arcRPoints = this.GetArcR(this.PlaneTopPoint).Divide();
				PointArray arcCRPoints = this.GetArcCR(this.PlaneTopPoint).Divide();
				PointArray arcLPoints = this.GetArcL(this.PlaneTopPoint).Divide();
				PointArray arcCLPoints = this.GetArcCL(this.PlaneTopPoint).Divide();
				divisionPoints.Add(arcRPoints);
				divisionPoints.Add(arcCRPoints);
				divisionPoints.Add(arcCLPoints);
				divisionPoints.Add(arcLPoints);
			}
			// Fillet arcs add stations near the right or left end so the edge inset can follow the
			// curve.
			if (0 != (EdgeTypeFlag.RT & this.EdgeType) || 0 != (EdgeTypeFlag.RB & this.EdgeType))
			{
				PointArray edgeRPoints = this.GetArcEdgeTopR(this.PlaneTopPoint).Divide();
				divisionPoints.Add(edgeRPoints);
			}
			if (0 != (EdgeTypeFlag.LT & this.EdgeType) || 0 != (EdgeTypeFlag.LB & this.EdgeType))
			{
				PointArray edgeLPoints = this.GetArcEdgeTopL(this.PlaneTopPoint).Divide();
				divisionPoints.Add(edgeLPoints);
			}
			// Near duplicates are removed before ridge points are appended, so a ridge point
			// survives even when it lies close to an arc sample.
			divisionPoints.RemoveNearPoint(true);
			divisionPoints.Add(this.RidgePoints);
			// Projected ridge positions, later compared with == against strip stations to force
			// hard edges.
			PointArray ridgeProjections = new PointArray();
			for (int i = 0; i < divisionPoints.Count; i++)
			{
				Math.Point divisionPoint = divisionPoints[i];
				Math.Point leftTop = this.PlaneLeftTopPoint;
				// Each candidate is projected onto the flat top edge line. IsOnLine then drops
				// projections beyond either corner, such as arc samples outside the face when a
				// side width is narrower than the groove.
				Math.Point projected = ValleLia.Math.Line.Project(this.PlaneRightTopPoint, leftTop, divisionPoint);
				Math.Point leftTop2 = this.PlaneLeftTopPoint;
				if (ValleLia.Math.Line.IsOnLine(this.PlaneRightTopPoint, leftTop2, projected))
				{
					topPoints.Add(projected);
					Math.Point divisionPoint2 = divisionPoints[i];
					Math.Point leftBottom = this.PlaneLeftBottomPoint;
					// Each kept top station gets a matching projection on the flat bottom edge.
					Math.Point projectedBottom = ValleLia.Math.Line.Project(this.PlaneRightBottomPoint, leftBottom, divisionPoint2);
					bottomPoints.Add(projectedBottom);
					int j = 0;
					// Exact equality means only the ridge points themselves match, not nearby arc
					// samples; the stored value is the projected top position.
					if (0 < this.RidgePoints.Count)
					{
						do
						{
							Math.Point divisionPoint3 = divisionPoints[i];
							if (this.RidgePoints[j] == divisionPoint3)
							{
								ridgeProjections.Add(projected);
							}
							j++;
						}
						while (j < this.RidgePoints.Count);
					}
				}
			}
			// Both edges are sorted the same way along Vector, so index i on the top and the
			// bottom is the same lateral station.
			topPoints.Sort(this.Vector);
			bottomPoints.Sort(this.Vector);
			topPoints.RemoveNearPoint(true);
			bottomPoints.RemoveNearPoint(true);
			// previous and k walk consecutive stations. n stations give n-1 quads, and fewer than
			// two stations give an empty mesh.
			int previous = 0;
			if (1 < topPoints.Count)
			{
				int k = 1;
				do
				{
					Math.Point topCurrent = topPoints[k];
					Math.Point topPrevious = topPoints[previous];
					Math.Point bottomPrevious = bottomPoints[previous];
					Math.Point bottomCurrent = bottomPoints[k];
					if (GrooveTypeFlag.None != this.Type)
					{
						// A side becomes Groove when either of its two end stations has a nonzero
						// groove offset; IsEmpty on the offset is the zero test.
						if (groove)
						{
							Math.Point grooveTop = this.GrooveComponentTop(topPoints[k]);
							if (grooveTop.IsEmpty() && this.GrooveComponentTop(topPoints[previous]).IsEmpty())
							{
								topFlag = Math.Mesh.FaceEdgeFlags.Edge;
							}
							else
							{
								topFlag = Math.Mesh.FaceEdgeFlags.Groove;
							}
							Math.Point grooveBottom = this.GrooveComponentBottom(bottomPoints[previous]);
							if (grooveBottom.IsEmpty() && this.GrooveComponentBottom(bottomPoints[k]).IsEmpty())
							{
								bottomFlag = Math.Mesh.FaceEdgeFlags.Edge;
							}
							else
							{
								bottomFlag = Math.Mesh.FaceEdgeFlags.Groove;
							}
						}
						// Every offset is computed from the flat station point, not from the
						// already displaced one, so groove, edge and slope contributions are
						// independent and simply add.
						topCurrent += this.GrooveComponentTop(topPoints[k]);
						topPrevious += this.GrooveComponentTop(topPoints[previous]);
						bottomPrevious += this.GrooveComponentBottom(bottomPoints[previous]);
						bottomCurrent += this.GrooveComponentBottom(bottomPoints[k]);
					}
					// Top insets run when RT or LT is set, bottom insets when RB or LB is set. The
					// helpers decide which end a station is near.
					if (0 != (EdgeTypeFlag.RT & this.EdgeType) || 0 != (EdgeTypeFlag.LT & this.EdgeType))
					{
						topCurrent += this.EdgeComponentTop(topPoints[k]);
						topPrevious += this.EdgeComponentTop(topPoints[previous]);
					}
					if (0 != (EdgeTypeFlag.RB & this.EdgeType) || 0 != (EdgeTypeFlag.LB & this.EdgeType))
					{
						bottomPrevious += this.EdgeComponentBottom(bottomPoints[previous]);
						bottomCurrent += this.EdgeComponentBottom(bottomPoints[k]);
					}
					if (this.SlopeNum != 0.0 && this.SlopeDen != 0.0)
					{
						topCurrent += this.SlopeComponent(topPoints[k]);
						topPrevious += this.SlopeComponent(topPoints[previous]);
						bottomPrevious += this.SlopeComponent(bottomPoints[previous]);
						bottomCurrent += this.SlopeComponent(bottomPoints[k]);
					}

					PointF point = (PointF)topCurrent;
					Math.PolygonMesh.Vertex topCurrentVertex = polygonMesh.AddVertex(point, true);
					PointF point2 = (PointF)topPrevious;
					Math.PolygonMesh.Vertex topPreviousVertex = polygonMesh.AddVertex(point2, true);
					PointF point3 = (PointF)bottomPrevious;
					Math.PolygonMesh.Vertex bottomPreviousVertex = polygonMesh.AddVertex(point3, true);
					PointF point4 = (PointF)bottomCurrent;
					Math.PolygonMesh.Vertex bottomCurrentVertex = polygonMesh.AddVertex(point4, true);

					// The first quad's left side is a hard edge when any left flag is set; all
					// other interior sides default to Groove.
					if (previous == 0 && (0 != (EdgeTypeFlag.LEdge & this.EdgeType) || 0 != (EdgeTypeFlag.LT & this.EdgeType) || 0 != (EdgeTypeFlag.LB & this.EdgeType)))
					{
						leftFlag = Math.Mesh.FaceEdgeFlags.Edge;
					}
					else
					{
						leftFlag = Math.Mesh.FaceEdgeFlags.Groove;
					}
					// previous + 2 == Count means k is the last station, so REdge marks the
					// outermost side. With RT or RB the check moves one quad inward (previous + 3
					// == Count). Example with 6 stations: previous is 4 for REdge and 3 for RT/RB.
					if (previous + 2 == topPoints.Count && 0 != (EdgeTypeFlag.REdge & this.EdgeType))
					{
						rightFlag = Math.Mesh.FaceEdgeFlags.Edge;
					}
					else if (previous + 3 == topPoints.Count && (0 != (EdgeTypeFlag.RT & this.EdgeType) || 0 != (EdgeTypeFlag.RB & this.EdgeType)))
					{
						rightFlag = Math.Mesh.FaceEdgeFlags.Edge;
					}
					else
					{
						rightFlag = Math.Mesh.FaceEdgeFlags.Groove;
					}
					// Without cg, a quad side lying on a ridge projection becomes a hard edge, so
					// the ridge line gets drawn.
					if (!cg)
					{
						for (int l = 0; l < ridgeProjections.Count; l++)
						{
							Math.Point currentPoint = topPoints[k];
							rightFlag = ((ridgeProjections[l] == currentPoint) ? Math.Mesh.FaceEdgeFlags.Edge : rightFlag);
							Math.Point previousPoint = topPoints[previous];
							leftFlag = ((ridgeProjections[l] == previousPoint) ? Math.Mesh.FaceEdgeFlags.Edge : leftFlag);
						}
					}
					// Corner order is top-current, top-previous, bottom-previous, bottom-current.
					// The side flags follow it, so the four flags belong to the top, left
					// (previous), bottom and right (current) sides.
					polygonMesh.AddFace(topCurrentVertex, topPreviousVertex, bottomPreviousVertex, bottomCurrentVertex, topFlag, leftFlag, bottomFlag, rightFlag);
					previous = k;
				}
				while (++k < topPoints.Count);
			}
			return polygonMesh;
		}

		/// <summary>
		/// Builds a second skin for shading. BasePoint is moved 1 unit against Normal, meshed with
		/// cg on and groove marking off, and then moved back. Every face is then reversed so it
		/// faces opposite to the main mesh. The object itself changes during the call, so nothing
		/// else may read it meanwhile.
		/// </summary>
		private Math.PolygonMesh CreatePolyMeshForCG()
		{
			Math.Point offset = this.Normal * 1.0;
			this.BasePoint -= offset;
			Math.PolygonMesh polygonMesh = this.CreatePolyMesh(true, false);
			Math.Point offset2 = this.Normal * 1.0;
			this.BasePoint += offset2;
			for (int i = 0; i < polygonMesh.FaceCount; i++)
			{
				polygonMesh.ReverseAtFace(i);
			}
			return polygonMesh;
		}

		/// <summary>
		/// Right side arc of the groove profile, in the plane through point whose normal is
		/// YVector. W1: center 111.5 along Vector (14 + 195/2) and 20 along Normal, radius 20. V3:
		/// center 64.5 along Vector and 31 along Normal, radius 31. Other types return the default
		/// arc.
		/// </summary>
		private Math.Arc GetArcR(Math.Point point)
		{
			Math.Arc arc = default(Math.Arc);
			switch (this.Type)
			{
				case GrooveTypeFlag.W1:
				{
					Math.Point rise = this.Normal * W1SideRadius;
					Math.Point sideOffset = this.Vector * (W1SideArc + W1MaxWidth * 0.5);
					arc.Radius = W1SideRadius;
					arc.StartAngle = 90.0;
					arc.SweepAngle = W1Angle;
					arc.Center = point + sideOffset + rise;
					arc.Normal = this.YVector;
					arc.Vector = this.Vector;
					break;
				}
				case GrooveTypeFlag.V3:
				{
					Math.Point rise = this.Normal * V3SideRadius;
					Math.Point sideOffset = this.Vector * (V3Width * 0.5);
					arc.Radius = V3SideRadius;
					arc.StartAngle = 90.0;
					arc.SweepAngle = V3Angle;
					arc.Center = point + sideOffset + rise;
					arc.Normal = this.YVector;
					arc.Vector = this.Vector;
					break;
				}
			}
			return arc;
		}

		/// <summary>
		/// Right arc at the groove center. W1: center 39.36 along Vector (120/2 - 20.64) and 68
		/// along Normal (98 - 30), radius 30. V3: center on the centerline, 45 along Normal (70 -
		/// 25), radius 25. Both start at 270 degrees.
		/// </summary>
		private Math.Arc GetArcCR(Math.Point point)
		{
			Math.Arc arc = default(Math.Arc);
			switch (this.Type)
			{
				case GrooveTypeFlag.W1:
				{
					Math.Point rise = this.Normal * (W1Height - W1CenterRadius);
					Math.Point sideOffset = this.Vector * (W1MinWidth * 0.5 - W1CenterArc);
					arc.Radius = W1CenterRadius;
					arc.StartAngle = 270.0;
					arc.SweepAngle = W1Angle;
					arc.Center = point + sideOffset + rise;
					arc.Normal = this.YVector;
					arc.Vector = this.Vector;
					break;
				}
				case GrooveTypeFlag.V3:
				{
					Math.Point rise = this.Normal * (V3Height - V3CenterRadius);
					arc.Radius = V3CenterRadius;
					arc.StartAngle = 270.0;
					arc.SweepAngle = V3Angle;
					arc.Center = point + rise;
					arc.Normal = this.YVector;
					arc.Vector = this.Vector;
					break;
				}
			}
			return arc;
		}

		/// <summary>
		/// Mirror of GetArcR across the centerline. The lateral offset is negated and each angle a
		/// maps to 180 - a, so 90..160 becomes 20..90.
		/// </summary>
		private Math.Arc GetArcL(Math.Point point)
		{
			Math.Arc arc = default(Math.Arc);
			switch (this.Type)
			{
				case GrooveTypeFlag.W1:
				{
					Math.Point rise = this.Normal * W1SideRadius;
					Math.Point sideOffset = -this.Vector * (W1SideArc + W1MaxWidth * 0.5);
					arc.Radius = W1SideRadius;
					arc.StartAngle = 20.0;
					arc.SweepAngle = W1Angle;
					arc.Center = point + sideOffset + rise;
					arc.Normal = this.YVector;
					arc.Vector = this.Vector;
					break;
				}
				case GrooveTypeFlag.V3:
				{
					Math.Point rise = this.Normal * V3SideRadius;
					Math.Point sideOffset = -this.Vector * (V3Width * 0.5);
					arc.Radius = V3SideRadius;
					arc.StartAngle = 20.0;
					arc.SweepAngle = V3Angle;
					arc.Center = point + sideOffset + rise;
					arc.Normal = this.YVector;
					arc.Vector = this.Vector;
					break;
				}
			}
			return arc;
		}

		/// <summary>
		/// Mirror of GetArcCR: 270..340 reflects to -160..-90, written as start 200 with the same
		/// 70 degree sweep.
		/// </summary>
		private Math.Arc GetArcCL(Math.Point point)
		{
			Math.Arc arc = default(Math.Arc);
			switch (this.Type)
			{
				case GrooveTypeFlag.W1:
				{
					Math.Point rise = this.Normal * (W1Height - W1CenterRadius);
					Math.Point sideOffset = -this.Vector * (W1MinWidth * 0.5 - W1CenterArc);
					arc.Radius = W1CenterRadius;
					arc.StartAngle = 200.0;
					arc.SweepAngle = W1Angle;
					arc.Center = point + sideOffset + rise;
					arc.Normal = this.YVector;
					arc.Vector = this.Vector;
					break;
				}
				case GrooveTypeFlag.V3:
				{
					Math.Point rise = this.Normal * (V3Height - V3CenterRadius);
					arc.Radius = V3CenterRadius;
					arc.StartAngle = 200.0;
					arc.SweepAngle = V3Angle;
					arc.Center = point + rise;
					arc.Normal = this.YVector;
					arc.Vector = this.Vector;
					break;
				}
			}
			return arc;
		}

		/// <summary>
		/// Quarter-circle fillet in the face plane (normal Normal) for the top right corner. The
		/// center is point + Vector*(RightWidth - Radius) + YVector*Radius, with start 270 and
		/// sweep 90. Without RT or RB the default arc is returned.
		/// </summary>
		private Math.Arc GetArcEdgeTopR(Math.Point point)
		{
			Math.Arc arc = default(Math.Arc);
			if (0 != (EdgeTypeFlag.RT & this.EdgeType) || 0 != (EdgeTypeFlag.RB & this.EdgeType))
			{
				Math.Point yOffset = this.YVector * this.Radius;
				Math.Point radiusOffset = -this.Vector * this.Radius;
				Math.Point sideOffset = this.Vector * this.RightWidth;
				arc.Radius = this.Radius;
				arc.StartAngle = 270.0;
				arc.SweepAngle = 90.0;
				arc.Center = point + sideOffset + radiusOffset + yOffset;
				arc.Normal = this.Normal;
				arc.Vector = this.Vector;
			}
			return arc;
		}

		/// <summary>
		/// Left counterpart: the center sits at -LeftWidth + Radius along Vector and the arc starts
		/// at 180.
		/// </summary>
		private Math.Arc GetArcEdgeTopL(Math.Point point)
		{
			Math.Arc arc = default(Math.Arc);
			if (0 != (EdgeTypeFlag.LT & this.EdgeType) || 0 != (EdgeTypeFlag.LB & this.EdgeType))
			{
				Math.Point yOffset = this.YVector * this.Radius;
				Math.Point radiusOffset = this.Vector * this.Radius;
				Math.Point sideOffset = -this.Vector * this.LeftWidth;
				arc.Radius = this.Radius;
				arc.StartAngle = 180.0;
				arc.SweepAngle = 90.0;
				arc.Center = point + sideOffset + radiusOffset + yOffset;
				arc.Normal = this.Normal;
				arc.Vector = this.Vector;
			}
			return arc;
		}

		/// <summary>
		/// The bottom fillets put the center at -YVector*Radius, mirroring the top ones below the
		/// edge. They start at 0 on the right and at 90 on the left.
		/// </summary>
		private Math.Arc GetArcEdgeBottomR(Math.Point point)
		{
			Math.Arc arc = default(Math.Arc);
			if (0 != (EdgeTypeFlag.RT & this.EdgeType) || 0 != (EdgeTypeFlag.RB & this.EdgeType))
			{
				Math.Point yOffset = -this.YVector * this.Radius;
				Math.Point radiusOffset = -this.Vector * this.Radius;
				Math.Point sideOffset = this.Vector * this.RightWidth;
				arc.Radius = this.Radius;
				arc.StartAngle = 0.0;
				arc.SweepAngle = 90.0;
				arc.Center = point + sideOffset + radiusOffset + yOffset;
				arc.Normal = this.Normal;
				arc.Vector = this.Vector;
			}
			return arc;
		}

		private Math.Arc GetArcEdgeBottomL(Math.Point point)
		{
			Math.Arc arc = default(Math.Arc);
			if (0 != (EdgeTypeFlag.LT & this.EdgeType) || 0 != (EdgeTypeFlag.LB & this.EdgeType))
			{
				Math.Point yOffset = -this.YVector * this.Radius;
				Math.Point radiusOffset = this.Vector * this.Radius;
				Math.Point sideOffset = -this.Vector * this.LeftWidth;
				arc.Radius = this.Radius;
				arc.StartAngle = 90.0;
				arc.SweepAngle = 90.0;
				arc.Center = point + sideOffset + radiusOffset + yOffset;
				arc.Normal = this.Normal;
				arc.Vector = this.Vector;
			}
			return arc;
		}

		/// <summary>
		/// Returns the Normal-direction offset that carves the groove profile at a flat top
		/// station. centerLine runs through PlaneTopPoint along Normal, and the station's distance
		/// from it picks the zone: flat bottom, center arc, straight flank between the arcs, side
		/// arc, or outside the groove, where the default zero is kept. Arc heights are found by
		/// cutting the arc with a plane through the station whose normal is Vector.
		/// </summary>
		private Math.Point GrooveComponentTop(Math.Point point)
		{
			Math.Point result = default(Math.Point);
			// Depth is W1Height for every type except V3.
			double depth = W1Height;
			if (Type == GrooveTypeFlag.V3)
			{
				depth = V3Height;
			}
			Math.Point depthOffset = -Normal * depth;
			Math.Point lowerPoint = this.PlaneTopPoint + depthOffset;
			Math.Point upperPoint = this.PlaneTopPoint;
			ValleLia.Math.Line line = new ValleLia.Math.Line(upperPoint, lowerPoint);
			ValleLia.Math.Line centerLine = line;
			Math.Arc arcR = this.GetArcR(this.PlaneTopPoint);
			Math.Arc arcCR = this.GetArcCR(this.PlaneTopPoint);
			Math.Arc arcL = this.GetArcL(this.PlaneTopPoint);
			Math.Arc arcCL = this.GetArcCL(this.PlaneTopPoint);
			Plane plane = default(Plane);
			plane.Point = point;
			plane.Normal = this.Vector;
			if (this.PlaneTopPoint.ComponentsOfVector(this.Vector) - point.ComponentsOfVector(this.Vector) > 0.0)
			{
				// Left zones, in order of growing distance: the flat bottom up to arcCL.E, then
				// arcCL up to its start, the flank up to arcL.S, and arcL up to its end.
				if (centerLine.Distance(point) < centerLine.Distance(arcCL.E))
				{
					result = -Normal * depth;
				}
				else if (centerLine.Distance(point) <= centerLine.Distance(arcCL.S))
				{
					PointArray crossPoint = arcCL.GetCrossPoint(plane);
					if (crossPoint.Count > 0)
					{
						// The offset is the arc point's component along -Normal minus the
						// station's, applied along Normal.
						double height = crossPoint[0].ComponentsOfVector(-Normal);
						height -= point.ComponentsOfVector(-Normal);
						result = Normal * height;
					}
				}
				else if (centerLine.Distance(point) <= centerLine.Distance(arcL.S))
				{
					// Linear flank: ratio is 0 at arcCL.S and 1 at arcL.S. Example: with distances
					// 40 and 100 and the station at 70, ratio is 0.5. The height is then halfway
					// between the two arc-start heights, before the station's own height is
					// subtracted.
					double ratio = (centerLine.Distance(point) - centerLine.Distance(arcCL.S)) / (centerLine.Distance(arcL.S) - centerLine.Distance(arcCL.S));
					double baseHeight = arcL.S.ComponentsOfVector(-Normal);
					double heightDiff = arcCL.S.ComponentsOfVector(-Normal) - baseHeight;
					double height = (heightDiff * (1.0 - ratio)) + baseHeight;
					height -= point.ComponentsOfVector(-Normal);
					result = Normal * height;
				}
				else if (centerLine.Distance(point) <= centerLine.Distance(arcL.E))
				{
					PointArray crossPoint = arcL.GetCrossPoint(plane);
					if (crossPoint.Count > 0)
					{
						double height = crossPoint[0].ComponentsOfVector(-Normal);
						height -= point.ComponentsOfVector(-Normal);
						result = Normal * height;
					}
				}
			}
			else if (centerLine.Distance(point) <= centerLine.Distance(arcCR.S))
			{
				result = -Normal * depth;
			}
			else if (centerLine.Distance(point) <= centerLine.Distance(arcCR.E))
			{
				PointArray crossPoint = arcCR.GetCrossPoint(plane);
				if (crossPoint.Count > 0)
				{
					double height = crossPoint[0].ComponentsOfVector(-Normal);
					height -= point.ComponentsOfVector(-Normal);
					result = Normal * height;
				}
			}
			else if (centerLine.Distance(point) <= centerLine.Distance(arcR.E))
			{
				double ratio = (centerLine.Distance(point) - centerLine.Distance(arcCR.E)) / (centerLine.Distance(arcR.E) - centerLine.Distance(arcCR.E));
				double baseHeight = arcR.E.ComponentsOfVector(-Normal);
				double heightDiff = arcCR.E.ComponentsOfVector(-Normal) - baseHeight;
				double height = (heightDiff * (1.0 - ratio)) + baseHeight;
				height -= point.ComponentsOfVector(-Normal);
				result = Normal * height;
			}
			else if (centerLine.Distance(point) <= centerLine.Distance(arcR.S))
			{
				PointArray crossPoint = arcR.GetCrossPoint(plane);
				if (crossPoint.Count > 0)
				{
					double height = crossPoint[0].ComponentsOfVector(-Normal);
					height -= point.ComponentsOfVector(-Normal);
					result = Normal * height;
				}
			}
			return result;
		}

		/// <summary>
		/// Same zoning as GrooveComponentTop, but the centerline and arcs are built from
		/// PlaneBottomPoint, so the bottom edge gets the same profile. The side test reads
		/// PlaneTopPoint; it differs from PlaneBottomPoint only along YVector, which is
		/// perpendicular to Vector.
		/// </summary>
		private Math.Point GrooveComponentBottom(Math.Point point)
		{
			Math.Point result = default(Math.Point);
			double depth = W1Height;
			if (Type == GrooveTypeFlag.V3)
			{
				depth = V3Height;
			}
			Math.Point depthOffset = -Normal * depth;
			Math.Point lowerPoint = this.PlaneBottomPoint + depthOffset;
			Math.Point upperPoint = this.PlaneBottomPoint;
			ValleLia.Math.Line line = new ValleLia.Math.Line(upperPoint, lowerPoint);
			ValleLia.Math.Line centerLine = line;
			Math.Arc arcR = this.GetArcR(this.PlaneBottomPoint);
			Math.Arc arcCR = this.GetArcCR(this.PlaneBottomPoint);
			Math.Arc arcL = this.GetArcL(this.PlaneBottomPoint);
			Math.Arc arcCL = this.GetArcCL(this.PlaneBottomPoint);
			Plane plane = default(Plane);
			plane.Point = point;
			plane.Normal = this.Vector;
			if (this.PlaneTopPoint.ComponentsOfVector(this.Vector) - point.ComponentsOfVector(this.Vector) > 0.0)
			{
				if (centerLine.Distance(point) <= centerLine.Distance(arcCL.E))
				{
					result = -Normal * depth;
				}
				else if (centerLine.Distance(point) <= centerLine.Distance(arcCL.S))
				{
					PointArray crossPoint = arcCL.GetCrossPoint(plane);
					if (crossPoint.Count > 0)
					{
						double height = crossPoint[0].ComponentsOfVector(-Normal);
						height -= point.ComponentsOfVector(-Normal);
						result = Normal * height;
					}
				}
				else if (centerLine.Distance(point) <= centerLine.Distance(arcL.S))
				{
					double ratio = (centerLine.Distance(point) - centerLine.Distance(arcCL.S)) / (centerLine.Distance(arcL.S) - centerLine.Distance(arcCL.S));
					double baseHeight = arcL.S.ComponentsOfVector(-Normal);
					double heightDiff = arcCL.S.ComponentsOfVector(-Normal) - baseHeight;
					double height = (heightDiff * (1.0 - ratio)) + baseHeight;
					height -= point.ComponentsOfVector(-Normal);
					result = Normal * height;
				}
				else if (centerLine.Distance(point) <= centerLine.Distance(arcL.E))
				{
					PointArray crossPoint = arcL.GetCrossPoint(plane);
					if (crossPoint.Count > 0)
					{
						double height = crossPoint[0].ComponentsOfVector(-Normal);
						height -= point.ComponentsOfVector(-Normal);
						result = Normal * height;
					}
				}
			}
			else if (centerLine.Distance(point) <= centerLine.Distance(arcCR.S))
			{
				result = -Normal * depth;
			}
			else if (centerLine.Distance(point) <= centerLine.Distance(arcCR.E))
			{
				PointArray crossPoint = arcCR.GetCrossPoint(plane);
				if (crossPoint.Count > 0)
				{
					double height = crossPoint[0].ComponentsOfVector(-Normal);
					height -= point.ComponentsOfVector(-Normal);
					result = Normal * height;
				}
			}
			else if (centerLine.Distance(point) <= centerLine.Distance(arcR.E))
			{
				double ratio = (centerLine.Distance(point) - centerLine.Distance(arcCR.E)) / (centerLine.Distance(arcR.E) - centerLine.Distance(arcCR.E));
				double baseHeight = arcR.E.ComponentsOfVector(-Normal);
				double heightDiff = arcCR.E.ComponentsOfVector(-Normal) - baseHeight;
				double height = (heightDiff * (1.0 - ratio)) + baseHeight;
				height -= point.ComponentsOfVector(-Normal);
				result = Normal * height;
			}
			else if (centerLine.Distance(point) <= centerLine.Distance(arcR.S))
			{
				PointArray crossPoint = arcR.GetCrossPoint(plane);
				if (crossPoint.Count > 0)
				{
					double height = crossPoint[0].ComponentsOfVector(-Normal);
					height -= point.ComponentsOfVector(-Normal);
					result = Normal * height;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a YVector-direction inset that pulls a top station toward the center near
		/// rounded corners. sideLine runs through PlaneLeftTopPoint along Normal, so its distance
		/// is the lateral distance from the left end; the distance from the right end is LeftWidth
		/// + RightWidth minus that. Stations within Radius of an end follow the matching fillet
		/// arc, cut by a plane with normal Vector. Other stations get zero.
		/// </summary>
		private Math.Point EdgeComponentTop(Math.Point point)
		{
			Math.Point result = default(Math.Point);
			Math.Point depthOffset = -Normal * W1Height;
			Math.Point lowerPoint = this.PlaneLeftTopPoint + depthOffset;
			Math.Point upperPoint = this.PlaneLeftTopPoint;
			ValleLia.Math.Line line = new ValleLia.Math.Line(upperPoint, lowerPoint);
			ValleLia.Math.Line sideLine = line;
			Math.Arc arcEdgeTopR = this.GetArcEdgeTopR(this.PlaneTopPoint);
			Math.Arc arcEdgeTopL = this.GetArcEdgeTopL(this.PlaneTopPoint);
			Plane plane = default(Plane);
			plane.Point = point;
			plane.Normal = this.Vector;
			// A station on a flagged corner moves inward by the full Radius without cutting any
			// arc.
			if (0 != (EdgeTypeFlag.RT & this.EdgeType) && this.PlaneRightTopPoint.IsNear(point))
			{
				result = -YVector * Radius;
			}
			else if (0 != (EdgeTypeFlag.LT & this.EdgeType) && this.PlaneLeftTopPoint.IsNear(point))
			{
				result = -YVector * Radius;
			}
			else if (sideLine.Distance(point) < Radius)
			{
				if (this.PlaneRightTopPoint.IsNear(point))
				{
					result = -YVector * Radius;
				}
				else
				{
					PointArray crossPoint = arcEdgeTopL.GetCrossPoint(plane);
					if (crossPoint.Count > 0)
					{
						double inset = crossPoint[0].ComponentsOfVector(-YVector);
						inset -= point.ComponentsOfVector(-YVector);
						result = YVector * inset;
					}
				}
			}
			else
			{
				// Example: LeftWidth 100, RightWidth 150, Radius 20, and a station 240 from the
				// left end. rightDistance is 10, which is below 20, so the right fillet is used.
				double totalWidth = RightWidth + LeftWidth;
				double rightDistance = totalWidth - sideLine.Distance(point);
				if (rightDistance < Radius)
				{
					if (this.PlaneLeftTopPoint.IsNear(point))
					{
						result = -YVector * Radius;
					}
					else
					{
						PointArray crossPoint = arcEdgeTopR.GetCrossPoint(plane);
						if (crossPoint.Count > 0)
						{
							double inset = crossPoint[0].ComponentsOfVector(-YVector);
							inset -= point.ComponentsOfVector(-YVector);
							result = YVector * inset;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Bottom counterpart of EdgeComponentTop. sideLine passes through PlaneLeftBottomPoint,
		/// the bottom fillet arcs are used, and the inset points along +YVector, moving bottom
		/// stations toward the center.
		/// </summary>
		private Math.Point EdgeComponentBottom(Math.Point point)
		{
			Math.Point result = default(Math.Point);
			Math.Point depthOffset = -Normal * W1Height;
			Math.Point lowerPoint = this.PlaneLeftBottomPoint + depthOffset;
			Math.Point upperPoint = this.PlaneLeftBottomPoint;
			ValleLia.Math.Line line = new ValleLia.Math.Line(upperPoint, lowerPoint);
			ValleLia.Math.Line sideLine = line;
			Math.Arc arcEdgeBottomR = this.GetArcEdgeBottomR(this.PlaneBottomPoint);
			Math.Arc arcEdgeBottomL = this.GetArcEdgeBottomL(this.PlaneBottomPoint);
			Plane plane = default(Plane);
			plane.Point = point;
			plane.Normal = this.Vector;
			if (0 != (EdgeTypeFlag.RT & this.EdgeType) && this.PlaneRightBottomPoint.IsNear(point))
			{
				result = YVector * Radius;
			}
			else if (0 != (EdgeTypeFlag.LT & this.EdgeType) && this.PlaneLeftBottomPoint.IsNear(point))
			{
				result = YVector * Radius;
			}
			else if (sideLine.Distance(point) < Radius)
			{
				if (this.PlaneRightBottomPoint.IsNear(point))
				{
					result = YVector * Radius;
				}
				else
				{
					PointArray crossPoint = arcEdgeBottomL.GetCrossPoint(plane);
					if (crossPoint.Count > 0)
					{
						double inset = crossPoint[0].ComponentsOfVector(-YVector);
						inset -= point.ComponentsOfVector(-YVector);
						result = YVector * inset;
					}
				}
			}
			else
			{
				double totalWidth = RightWidth + LeftWidth;
				double rightDistance = totalWidth - sideLine.Distance(point);
				if (rightDistance < Radius)
				{
					if (this.PlaneLeftBottomPoint.IsNear(point))
					{
						result = YVector * Radius;
					}
					else
					{
						PointArray crossPoint = arcEdgeBottomR.GetCrossPoint(plane);
						if (crossPoint.Count > 0)
						{
							double inset = crossPoint[0].ComponentsOfVector(-YVector);
							inset -= point.ComponentsOfVector(-YVector);
							result = YVector * inset;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the Normal-direction rise for a station: Slope times its distance from the hinge
		/// line LeftPoint–RightPoint. It is positive on the top side and negative on the bottom
		/// side, matching TopPoint and BottomPoint. An edge inset's YVector component shortens that
		/// distance. Example: Slope 0.02 and a top station 100 from the hinge with an inset of -20
		/// along YVector give 80, so the rise is 1.6.
		/// </summary>
		private Math.Point SlopeComponent(Math.Point point)
		{
			Math.Point result = default(Math.Point);
			Math.Point rightPoint = this.RightPoint;
			Math.Point leftPoint = this.LeftPoint;
			ValleLia.Math.Line line = new ValleLia.Math.Line(rightPoint, leftPoint);
			ValleLia.Math.Line centerLine = line;
			if (this.SlopeNum != 0.0 && this.SlopeDen != 0.0)
			{
				Math.Point edgeOffset = default(Math.Point);
				// A station whose YVector component is smaller than BasePoint's lies on the bottom
				// side.
				if (this.BasePoint.ComponentsOfVector(this.YVector) > point.ComponentsOfVector(this.YVector))
				{
					if (0 != (EdgeTypeFlag.RB & this.EdgeType) || 0 != (EdgeTypeFlag.LB & this.EdgeType))
					{
						Math.Point edgeComponent = this.EdgeComponentBottom(point);
						edgeOffset += edgeComponent;
					}
					double distance = edgeOffset.ComponentsOfVector(this.YVector);
					distance = centerLine.Distance(point) - distance;
					result = -Normal * (Slope * distance);
				}
				else
				{
					if (0 != (EdgeTypeFlag.RT & this.EdgeType) || 0 != (EdgeTypeFlag.LT & this.EdgeType))
					{
						Math.Point edgeComponent = this.EdgeComponentTop(point);
						edgeOffset += edgeComponent;
					}
					double distance = edgeOffset.ComponentsOfVector(this.YVector);
					distance = centerLine.Distance(point) + distance;
					distance = Slope * distance;
					result = Normal * distance;
				}
			}
			return result;
		}

		/// <summary>
		/// Checks every rule without stopping at the first failure, so one call can add several
		/// messages; errs may be null when only the result is wanted. Width must be at least 0.01,
		/// while LeftWidth, RightWidth and Radius may be zero but not negative.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CheckParameters(StringCollection errs)
		{
			bool result = true;
			if (this.Width < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("縦に0以下の数値は指定できません");
				}
			}
			if (this.RightWidth < 0.0)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("横に0以下の数値は指定できません");
				}
			}
			if (this.LeftWidth < 0.0)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("横に0以下の数値は指定できません");
				}
			}
			if (this.Radius < 0.0)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}
			return result;
		}

		/// <summary>
		/// Copy does the field transfer, so Clone picks up whatever Copy transfers.
		/// </summary>
		public override Primitive Clone()
		{
			TankTopside tankTopside = new TankTopside();
			tankTopside.Copy(this);
			return tankTopside;
		}

		/// <summary>
		/// Base fields are copied first. The fields of this class are copied only when the source
		/// is a TankTopside; otherwise they keep their current values.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			TankTopside tankTopside = sourcePrimitive as TankTopside;
			if (tankTopside != null)
			{
				PenColor = tankTopside.PenColor;
				PenWidth = tankTopside.PenWidth;
				PenPattern = tankTopside.PenPattern;
				HatchStyle = tankTopside.HatchStyle;
				HatchPitch = tankTopside.HatchPitch;
				HatchWidth = tankTopside.HatchWidth;
				CGColor = tankTopside.CGColor;
				BasePoint = tankTopside.BasePoint;
				Normal = tankTopside.Normal;
				Vector = tankTopside.Vector;
				Width = tankTopside.Width;
				LeftWidth = tankTopside.LeftWidth;
				RightWidth = tankTopside.RightWidth;
				Type = tankTopside.Type;
				EdgeType = tankTopside.EdgeType;
				Radius = tankTopside.Radius;
				SlopeDen = tankTopside.SlopeDen;
				SlopeNum = tankTopside.SlopeNum;
				SlopeType = tankTopside.SlopeType;
			}
		}

		/// <summary>
		/// Key names must match Write: Width is stored as TankWidth, Radius as EdgeRadius, Type as
		/// GrooveType and SlopeType as TopSlopeType.
		/// </summary>
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
			// When no CGColor is stored, it is derived from the palette entry for PenColor, which
			// must therefore be read first; an invalid index gives 0.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
			{
				if (Application.Colors.IsEnableIndex(PenColor))
				{
					int index = PenColor;
					CGColor = (uint)Application.Colors[index].Color.ToArgb();
				}
				else
				{
					CGColor = 0;
				}
			}
			reader.ReadPoint(key + "BasePoint", ref BasePoint);
			reader.ReadVector(key + "Normal", ref Normal);
			reader.ReadVector(key + "Vector", ref Vector);
			reader.ReadDouble(key + "TankWidth", ref Width);
			reader.ReadDouble(key + "LeftWidth", ref LeftWidth);
			reader.ReadDouble(key + "RightWidth", ref RightWidth);
			reader.ReadEnum(key + "GrooveType", ref Type);
			reader.ReadEnum(key + "EdgeType", ref EdgeType);
			reader.ReadDouble(key + "EdgeRadius", ref Radius);
			reader.ReadDouble(key + "SlopeDen", ref SlopeDen);
			reader.ReadDouble(key + "SlopeNum", ref SlopeNum);
			reader.ReadEnum(key + "TopSlopeType", ref SlopeType);
		}

		/// <summary>
		/// Writes the same keys Read expects, including CGColor, so reading back a written record
		/// never needs the palette fallback.
		/// </summary>
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			short penColor = PenColor;
			writer.WriteInt16(key + "PenColor", penColor);
			short penWidth = PenWidth;
			writer.WriteInt16(key + "PenWidth", penWidth);
			short penPattern = PenPattern;
			writer.WriteInt16(key + "PenPattern", penPattern);
			short hatchStyle = HatchStyle;
			writer.WriteInt16(key + "HatchStyle", hatchStyle);
			float hatchPitch = HatchPitch;
			writer.WriteSingle(key + "HatchPitch", hatchPitch);
			short hatchWidth = HatchWidth;
			writer.WriteInt16(key + "HatchWidth", hatchWidth);
			uint cgColor = CGColor;
			writer.WriteUInt32(key + "CGColor", cgColor);
			writer.WritePoint(key + "BasePoint", BasePoint);
			writer.WriteVector(key + "Normal", Normal);
			writer.WriteVector(key + "Vector", Vector);
			double width = Width;
			writer.WriteDouble(key + "TankWidth", width);
			double leftWidth = LeftWidth;
			writer.WriteDouble(key + "LeftWidth", leftWidth);
			double rightWidth = RightWidth;
			writer.WriteDouble(key + "RightWidth", rightWidth);
			GrooveTypeFlag type = Type;
			writer.WriteEnum(key + "GrooveType", type);
			EdgeTypeFlag edgeType = EdgeType;
			writer.WriteEnum(key + "EdgeType", edgeType);
			double radius = Radius;
			writer.WriteDouble(key + "EdgeRadius", radius);
			double slopeDen = SlopeDen;
			writer.WriteDouble(key + "SlopeDen", slopeDen);
			double slopeNum = SlopeNum;
			writer.WriteDouble(key + "SlopeNum", slopeNum);
			SlopeTypeFlag slopeType = SlopeType;
			writer.WriteEnum(key + "TopSlopeType", slopeType);
		}

		/// <summary>
		/// Builds a mesh for the current view and emits visible lines, hidden ridge lines, hatch
		/// and paint. edgeOn is set when the transformed Normal has near-zero Z. grooveVisible also
		/// needs the transformed Vector's X near zero. They become CreatePolyMesh's cg and groove
		/// arguments.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			bool edgeOn = false;
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			Math.Point transformedNormal = Normal * transformMatrix;
			if (Calc.IsNearZero(transformedNormal.Z))
			{
				edgeOn = true;
			}
			bool grooveVisible = false;
			Matrix transformMatrix2 = drawingSurface.TransformMatrix;
			Math.Point transformedVector = Vector * transformMatrix2;
			if (Calc.IsNearZero(transformedNormal.Z) && Calc.IsNearZero(transformedVector.X))
			{
				grooveVisible = true;
			}
			Math.PolygonMesh polygonMesh = CreatePolyMesh(edgeOn, grooveVisible);
			// The polygon mesh is converted, and the view transform and scale are then applied to
			// the converted mesh used for all output below.
			Math.Mesh mesh = polygonMesh.CreateMesh();
			if (drawingSurface != null)
			{
				Matrix transformMatrix3 = drawingSurface.TransformMatrix;
				mesh *= transformMatrix3;
				mesh *= drawingSurface.TransformScale;
			}
			// The visible outline is taken before back faces are deleted, so edges of every face
			// are included.
			if (!NoneShowPart && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
			{
				GdiItem gdiItem = new GdiItem();
				gdiItem.Hide = HideShowPart;
				gdiItem.PenColor = PenColor;
				gdiItem.PenWidth = PenWidth;
				gdiItem.PenPattern = PenPattern;
				List<PointFArray> list = new List<PointFArray>();
				mesh.GetDrawLine(list, null);
				gdiItem.AddPolyline(list);
				// When the converted mesh has fewer faces than the polygon mesh, the last polygon
				// face is checked for distinct corner positions. If exactly two remain, the face
				// has collapsed to a segment, which is drawn explicitly with the same view
				// transform.
				if (mesh.Faces.Count < polygonMesh.FaceCount)
				{
					PointArray pointArray = new PointArray();
					int faceCount = polygonMesh.FaceCount;
					Math.PolygonMesh.Face face = polygonMesh.Faces[faceCount - 1];
					for (int i = 0; i < 4; i++)
					{
						Math.PolygonMesh.Vertex vertex = face.Vertexs[i];
						if (vertex == null)
						{
							continue;
						}
						Math.Point point = new Math.Point(vertex.Point.X, vertex.Point.Y, vertex.Point.Z);
						bool found = false;
						for (int j = 0; j < pointArray.Count; j++)
						{
							if (pointArray[j] == point)
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							pointArray.Add(point);
						}
					}
					if (pointArray.Count == 2)
					{
						if (drawingSurface != null)
						{
							Matrix transformMatrix4 = drawingSurface.TransformMatrix;
							pointArray *= transformMatrix4;
							pointArray *= drawingSurface.TransformScale;
						}
						gdiItem.AddPolyline(pointArray, false);
					}
				}
				drawEntity.AddGdiItem(gdiItem);
			}
			if (!NoneHidePart)
			{
				GdiItem gdiItem2 = new GdiItem();
				gdiItem2.Hide = true;
				gdiItem2.PenColor = PenColor;
				gdiItem2.PenWidth = PenWidth;
				gdiItem2.PenPattern = PenPattern;
				gdiItem2.AddPolyline(mesh.GetHideRidgeLine());
				drawEntity.AddGdiItem(gdiItem2);
			}
			// Hatch needs only front faces, so back faces and orphaned vertices are removed first.
			if (!NoneShowPart && HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
			{
				float hatchPitch = HatchPitch;
				short hatchStyle = HatchStyle;
				HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
				if (hatchStyle2 != null)
				{
					GdiItem gdiItem3 = new GdiItem();
					gdiItem3.Hide = HideShowPart;
					gdiItem3.PenColor = PenColor;
					gdiItem3.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
					gdiItem3.PenPattern = 1;
					mesh.DeleteBackFace();
					mesh.PurgeVertex();
					gdiItem3.AddHatch(mesh, hatchStyle2);
					drawEntity.AddGdiItem(gdiItem3);
				}
			}
			// Runs again after the hatch step, so paint always receives a mesh without back faces
			// whether or not hatching happened.
			mesh.DeleteBackFace();
			mesh.PurgeVertex();
			if (ShowPaint && !drawEntity.NonePaint)
			{
				FillItem fillItem = new FillItem();
				fillItem.PenColor = PenColor;
				fillItem.Alpha = AlphaPaint;
				fillItem.Always = AlwaysPaint;
				fillItem.AddMesh(mesh);
				drawEntity.AddFillItem(fillItem);
			}
		}

		/// <summary>
		/// Adds one HiddenEntityItem built from the same view-dependent mesh as drawing. The single
		/// mesh instance goes into several lists, so it must not be changed after this method.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
			bool edgeOn = false;
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			Math.Point transformedNormal = Normal * transformMatrix;
			double z = transformedNormal.Z;
			if (Calc.IsNearZero(z))
			{
				edgeOn = true;
			}
			bool grooveVisible = false;
			Matrix transformMatrix2 = drawingSurface.TransformMatrix;
			Math.Point transformedVector = Vector * transformMatrix2;
			if (Calc.IsNearZero(z) && Calc.IsNearZero(transformedVector.X))
			{
				grooveVisible = true;
			}
			Math.PolygonMesh polygonMesh = CreatePolyMesh(edgeOn, grooveVisible);
			Math.Mesh mesh = polygonMesh.CreateMesh();
			if (drawingSurface != null)
			{
				Matrix transformMatrix3 = drawingSurface.TransformMatrix;
				mesh *= transformMatrix3;
				mesh *= drawingSurface.TransformScale;
			}
			hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
			hiddenEntityItem.HiddenLineInItem = true;
			hiddenEntityItem.Insulation = InsulationMesh;
			hiddenEntityItem.CrossLinePenColor = PenColor;
			hiddenEntityItem.CrossLinePenWidth = PenWidth;
			hiddenEntityItem.CrossLinePenPattern = PenPattern;
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				HiddenLine hiddenLine = new HiddenLine();
				hiddenLine.PenColor = PenColor;
				hiddenLine.PenWidth = PenWidth;
				hiddenLine.PenPattern = PenPattern;
				List<PointFArray> list = new List<PointFArray>();
				mesh.GetDrawLine(list, null);
				hiddenLine.AddPolyline(list);
				hiddenEntityItem.HiddenLines.Add(hiddenLine);
			}
			mesh.DeleteBackFace();
			mesh.PurgeVertex();
			if (!HL_NoneHideMesh)
			{
				hiddenEntityItem.HideMeshes.Add(mesh);
				// With a positive Gap, each of the four sides of every face (wrapping with (j + 1)
				// % 4) is widened by GetGapRange into a quad and collected in gapMesh next to the
				// main mesh.
				if (!HL_NoneGapHideMesh && hiddenEntity.Gap > 0f)
				{
					PointF[] array = new PointF[4];
					Math.Mesh gapMesh = new Math.Mesh();
					int faceCount = mesh.Faces.Count;
					for (int i = 0; i < faceCount; i++)
					{
						Math.Mesh.Face face = mesh.Faces[i];
						for (int j = 0; j < 4; j++)
						{
							Math.Mesh.Vertex[] vertexs = face.Vertexs;
							if (Line.GetGapRange(vertexs[j].Point, vertexs[(j + 1) % 4].Point, hiddenEntity.Gap, array))
							{
								gapMesh.AddVertexAndFace(array);
							}
						}
					}
					hiddenEntityItem.GapHideMeshes.Add(mesh);
					hiddenEntityItem.GapHideMeshes.Add(gapMesh);
				}
			}
			if (!HL_NoneCrossLineMesh)
			{
				hiddenEntityItem.CrossLineMeshes.Add(mesh);
			}
			if (!HL_NoneHideMeshInEntity)
			{
				hiddenEntityItem.HideMeshesInEntity.Add(mesh);
			}
			if (!HL_NoneCrossLineMeshInEntity)
			{
				hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh);
			}
			hiddenEntity.Add(hiddenEntityItem);
		}

		/// <summary>
		/// Builds a shading item from the main mesh plus the reversed CG skin. Vertices are split
		/// by crease angle. A corner between two hard sides always gets its own vertex. Other
		/// corners reuse an earlier copy of the same source vertex whose face normal passes the 45
		/// degree test, so smooth areas share vertices and creases stay sharp.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if (!NoneShowPart && !HideShowPart)
			{
				Math.PolygonMesh polygonMesh = this.CreatePolyMesh(true, false);
				Math.PolygonMesh cgMesh = this.CreatePolyMeshForCG();
				polygonMesh.Add(cgMesh.CreateMesh());
				// cos 45° ≈ 0.7071; a Valvavan result at or above it lets a vertex copy be shared.
				double threshold = System.Math.Cos(Angle.ToRadian(45.0));

				ShadingItem shadingItem = new ShadingItem();
				shadingItem.Color = CGColor;
				shadingItem.AlphaType = ShadingAlphaType;

				// Keyed by polygon-mesh vertex index; holds every shading copy made so far for
				// that vertex.
				Dictionary<int, List<IndexAndNormalForShading>> dictionary = new Dictionary<int, List<IndexAndNormalForShading>>();
				List<int> indices = new List<int>(4);
				List<bool> edgeFlags = new List<bool>(4);

				foreach (Math.PolygonMesh.Face face in polygonMesh.Faces)
				{
					indices.Clear();
					edgeFlags.Clear();
					int i = 0;

					// Collects the face's distinct corners. Null slots, and a corner equal to the
					// next one, are skipped, so degenerate quads become triangles. Each kept
					// corner records whether its outgoing side is Edge or Couple.
					do
					{
						int next;
						if (i != 3)
						{
							next = i + 1;
						}
						else
						{
							next = 0;
						}

						Math.PolygonMesh.Vertex[] vertexs = face.Vertexs;
						Math.PolygonMesh.Vertex vertex = vertexs[i];

						if (vertex != null && vertex != vertexs[next])
						{
							indices.Add(vertex.Index);
							Math.Mesh.FaceEdgeFlags faceEdgeFlags = face.Flags[i];
							byte item;
							if (faceEdgeFlags != Math.Mesh.FaceEdgeFlags.Edge && faceEdgeFlags != Math.Mesh.FaceEdgeFlags.Couple)
							{
								item = 0;
							}
							else
							{
								item = 1;
							}
							
							edgeFlags.Add(item != 0);
						}
						i++;
					}
					while (i < 4);

					if (indices.Count >= 3)
					{
						// Face normal from the first three kept corners; faces with fewer than
						// three are skipped entirely.
						PointF secondEdge = polygonMesh.Vertexs[indices[2]].Point - polygonMesh.Vertexs[indices[1]].Point;
						PointF normal = PointF.Cross(polygonMesh.Vertexs[indices[1]].Point - polygonMesh.Vertexs[indices[0]].Point, secondEdge);
						normal.Normalize();
						for (int k = 0; k < indices.Count; k++)
						{
							List<IndexAndNormalForShading> normals;
							int previous;
							if (k == 0)
							{
								previous = indices.Count - 1;
							}
							else
							{
								previous = k - 1;
							}

							// edgeFlags[k] is the side leaving corner k, and edgeFlags[previous]
							// is the side entering it.
							if (edgeFlags[k] && edgeFlags[previous])
							{
								// Normals are left empty here; ReCalcNormal(true) fills them in
								// once all triangles exist.
								Math.Point emptyNormal = Math.Point.Empty;
								Math.Point vertexPoint = polygonMesh.Vertexs[indices[k]].Point;
								shadingItem.AddVertex(vertexPoint, emptyNormal);
								indices[k] = shadingItem.VertexCount - 1;
							}
							else
							{
								if (dictionary.ContainsKey(indices[k]))
								{
									normals = dictionary[indices[k]];
								}
								else
								{
									normals = new List<IndexAndNormalForShading>();
									dictionary[indices[k]] = normals;
								}
								int sharedIndex = -1;
								foreach (IndexAndNormalForShading indexAndNormalForShading in normals)
								{
									PointF pointF = (PointF)indexAndNormalForShading.Normal;
									if (PointF.Valvavan(normal, pointF) >= threshold)
									{
										sharedIndex = indexAndNormalForShading.Index;
										break;
									}
								}
								if (sharedIndex >= 0)
								{
									indices[k] = sharedIndex;
									// Reused vertex: indices[k] now holds a shading index, and the
									// rest of this iteration is skipped.
									continue;
								}

								Math.Point emptyNormal2 = Math.Point.Empty;
								Math.Point vertexPoint2 = polygonMesh.Vertexs[indices[k]].Point;
								shadingItem.AddVertex(vertexPoint2, emptyNormal2);
								int newIndex = shadingItem.VertexCount - 1;
								IndexAndNormalForShading indexAndNormalForShading2 = new IndexAndNormalForShading();
								indexAndNormalForShading2.Index = newIndex;
								Math.Point normal2 = normal;
								indexAndNormalForShading2.Normal = normal2;
								
								normals.Add(indexAndNormalForShading2);
								indices[k] = newIndex;
							}
						}

						// Indices are narrowed to short, so they stay valid only below 32768.
						if (indices.Count == 4)
						{
							short index3 = (short)indices[3];
							short index2 = (short)indices[2];
							short index1 = (short)indices[1];
							short index0 = (short)indices[0];
							shadingItem.AddTriangle(index0, index1, index2, index3);
						}
						else
						{
							short index2 = (short)indices[2];
							short index1 = (short)indices[1];
							short index0 = (short)indices[0];
							shadingItem.AddTriangle(index0, index1, index2);
						}

						// Optional edge lines: each hard side is drawn between its two shading
						// vertices, wrapping from the last corner to the first.
						if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
						{
							int l = 0;
							if (l < indices.Count)
							{
								do
								{
									if (edgeFlags[l])
									{
										int nextIndex;
										if (l == indices.Count - 1)
										{
											nextIndex = 0;
										}
										else
										{
											nextIndex = l + 1;
										}
										short item2 = (short)indices[nextIndex];
										shadingItem.AddLine((short)indices[l], item2);
									}
									l++;
								}
								while (l < indices.Count);
							}
						}
					}
				}
				shadingItem.ReCalcNormal(true);
				shadingEntity.Add(shadingItem);
			}
		}

		/// <summary>
		/// View-independent mesh: ridge sides are marked as hard edges (cg false) and no groove
		/// marking is applied.
		/// </summary>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			Math.PolygonMesh polygonMesh = CreatePolyMesh(false, false);
			return polygonMesh.CreateMesh();
		}

		/// <summary>
		/// Converts to 2D primitives. A transformed clone supplies the bounding box for the range
		/// test, while the mesh gets the same rotate, scale and move separately. Nothing is
		/// produced when the box is fully outside the range. Otherwise mesh outlines become
		/// polylines and paint becomes primitives from PrimitiveCreator, each exploded further.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			PrimitiveList primitiveList = new PrimitiveList();
			Primitive primitive = Clone();
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			primitive.Rotate(transformMatrix);
			primitive.Scale(drawingSurface.TransformScale);
			Math.Point transformOffset = drawingSurface.TransformOffset;
			primitive.Move(transformOffset);
			Box boundingBox = primitive.GetBoundingBox();
			Math.Rectangle.ContainsRes containsRes = explode2DSettings.Range.Contains3D(boundingBox);
			Math.Mesh mesh = CreatePolyMesh(false, false).CreateMesh();
			if (drawingSurface != null)
			{
				Matrix transformMatrix2 = drawingSurface.TransformMatrix;
				mesh.Rotate(transformMatrix2);
				mesh.Scale(drawingSurface.TransformScale);
				PointF transformOffset2 = (PointF)drawingSurface.TransformOffset;
				mesh.Move(transformOffset2);
			}
			if (containsRes != Math.Rectangle.ContainsRes.Out)
			{
				if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
				{
					List<PointFArray> list = new List<PointFArray>();
					mesh.GetDrawLine(list, null);
					foreach (PointFArray item in list)
					{
						Polyline polyline = new Polyline();
						polyline.PenColor = PenColor;
						polyline.PenWidth = PenWidth;
						polyline.PenPattern = PenPattern;
						for (int i = 0; i < item.Count; i++)
						{
							PointF pointF = item[i];
							Math.Point point = pointF;
							polyline.Points.Add(point);
						}
						polyline.HL_NoneHiddenLine = HL_NoneHiddenLine;
						primitiveList.AddRange(polyline.Explode2D(explode2DSettings, null));
					}
				}
				if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
				{
					PrimitiveCreator primitiveCreator = new PrimitiveCreator();
					primitiveCreator.PenColor = PenColor;
					primitiveCreator.AlphaPaint = AlphaPaint;
					primitiveCreator.AlwaysPaint = AlwaysPaint;
					primitiveCreator.AddPaint(mesh);
					foreach (Primitive item2 in primitiveCreator.List)
					{
						primitiveList.AddRange(item2.Explode2D(explode2DSettings, null));
					}
				}
			}
			return primitiveList;
		}

		/// <summary>
		/// Snap targets: BasePoint, the four sloped edge points and the four sloped corners, plus
		/// the top, left, right, center and bottom lines. Groove and fillet shapes are not
		/// included.
		/// </summary>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			searchPoints.AddPrimitivePoint(BasePoint, drawingSurface);
			Math.Point topPoint = TopPoint;
			searchPoints.AddPrimitivePoint(topPoint, drawingSurface);
			Math.Point bottomPoint = BottomPoint;
			searchPoints.AddPrimitivePoint(bottomPoint, drawingSurface);
			Math.Point leftPoint = LeftPoint;
			searchPoints.AddPrimitivePoint(leftPoint, drawingSurface);
			Math.Point rightPoint = RightPoint;
			searchPoints.AddPrimitivePoint(rightPoint, drawingSurface);
			Math.Point rightTopPoint = RightTopPoint;
			searchPoints.AddPrimitivePoint(rightTopPoint, drawingSurface);
			Math.Point leftTopPoint = LeftTopPoint;
			searchPoints.AddPrimitivePoint(leftTopPoint, drawingSurface);
			Math.Point leftBottomPoint = LeftBottomPoint;
			searchPoints.AddPrimitivePoint(leftBottomPoint, drawingSurface);
			Math.Point rightBottomPoint = RightBottomPoint;
			searchPoints.AddPrimitivePoint(rightBottomPoint, drawingSurface);
			Math.Point topLineEnd = RightTopPoint;
			Math.Point topLineStart = LeftTopPoint;
			searchPoints.AddPrimitiveLine(topLineStart, topLineEnd, drawingSurface);
			Math.Point leftLineEnd = LeftBottomPoint;
			Math.Point leftLineStart = LeftTopPoint;
			searchPoints.AddPrimitiveLine(leftLineStart, leftLineEnd, drawingSurface);
			Math.Point rightLineEnd = RightBottomPoint;
			Math.Point rightLineStart = RightTopPoint;
			searchPoints.AddPrimitiveLine(rightLineStart, rightLineEnd, drawingSurface);
			Math.Point centerLineEnd = BottomPoint;
			Math.Point centerLineStart = TopPoint;
			searchPoints.AddPrimitiveLine(centerLineStart, centerLineEnd, drawingSurface);
			Math.Point bottomLineEnd = RightBottomPoint;
			Math.Point bottomLineStart = LeftBottomPoint;
			searchPoints.AddPrimitiveLine(bottomLineStart, bottomLineEnd, drawingSurface);
		}

		public override void Move(Math.Point vector)
		{
			BasePoint += vector;
		}

		/// <summary>
		/// Only the frame is transformed; widths stay as they are, and YVector follows because it
		/// is derived.
		/// </summary>
		public override void Rotate(Matrix mat)
		{
			BasePoint *= mat;
			Normal *= mat;
			Vector *= mat;
		}

		/// <summary>
		/// Widths take the scale factor of whichever world axis Vector is aligned with (a component
		/// near ±1). Example: Vector (0,1,0) with scaleY 2 doubles Width, LeftWidth and RightWidth.
		/// A Vector not aligned with any axis leaves them unchanged, and Radius and the slope terms
		/// are never scaled here.
		/// </summary>
		public override void Scale(double scaleX, double scaleY, double scaleZ)
		{
			BasePoint.Scale(scaleX, scaleY, scaleZ);
			if (Calc.IsNearValue(System.Math.Abs(Vector.X), 1.0))
			{
				Width *= scaleX;
				LeftWidth *= scaleX;
				RightWidth *= scaleX;
			}
			else if (Calc.IsNearValue(System.Math.Abs(Vector.Y), 1.0))
			{
				Width *= scaleY;
				LeftWidth *= scaleY;
				RightWidth *= scaleY;
			}
			else if (Calc.IsNearValue(System.Math.Abs(Vector.Z), 1.0))
			{
				Width *= scaleZ;
				LeftWidth *= scaleZ;
				RightWidth *= scaleZ;
			}
		}

		/// <summary>
		/// Uniform scale of position and widths; Radius, SlopeNum and SlopeDen keep their values.
		/// </summary>
		public override void Scale(double scale)
		{
			BasePoint *= scale;
			Width *= scale;
			LeftWidth *= scale;
			RightWidth *= scale;
		}

		/// <summary>
		/// Only BasePoint is mirrored; Normal and Vector keep their directions.
		/// </summary>
		public override void Reverse([MarshalAs(UnmanagedType.U1)]bool x, [MarshalAs(UnmanagedType.U1)]bool y, [MarshalAs(UnmanagedType.U1)]bool z)
		{
			BasePoint.Reverse(x, y, z);
		}

		/// <summary>
		/// A box in the local frame around BasePoint, grown to the four sloped corners; groove
		/// depth is not included.
		/// </summary>
		public override Box GetBoundingBox()
		{
			Box result = default(Box);
			result.Center = BasePoint;
			result.Normal = Normal;
			result.Vector = Vector;
			Math.Point rightTopPoint = RightTopPoint;
			result.ExpandArea(rightTopPoint);
			Math.Point rightBottomPoint = RightBottomPoint;
			result.ExpandArea(rightBottomPoint);
			Math.Point leftTopPoint = LeftTopPoint;
			result.ExpandArea(leftTopPoint);
			Math.Point leftBottomPoint = LeftBottomPoint;
			result.ExpandArea(leftBottomPoint);
			return result;
		}

		/// <summary>
		/// Same key names as Read and Write, but hatch style, pitch and width are not exchanged
		/// here.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "CGColor", ref CGColor);
			parameter.GetValue(targetName + "BasePoint", ref BasePoint);
			parameter.GetValue(targetName + "Normal", ref Normal);
			parameter.GetValue(targetName + "Vector", ref Vector);
			parameter.GetValue(targetName + "TankWidth", ref Width);
			parameter.GetValue(targetName + "LeftWidth", ref LeftWidth);
			parameter.GetValue(targetName + "RightWidth", ref RightWidth);
			parameter.GetValue(targetName + "GrooveType", ref Type);
			parameter.GetValue(targetName + "EdgeType", ref EdgeType);
			parameter.GetValue(targetName + "EdgeRadius", ref Radius);
			parameter.GetValue(targetName + "SlopeDen", ref SlopeDen);
			parameter.GetValue(targetName + "SlopeNum", ref SlopeNum);
			parameter.GetValue(targetName + "TopSlopeType", ref SlopeType);
		}

		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			short penColor = PenColor;
			parameter.SetValue(targetName + "PenColor", penColor);
			short penWidth = PenWidth;
			parameter.SetValue(targetName + "PenWidth", penWidth);
			short penPattern = PenPattern;
			parameter.SetValue(targetName + "PenPattern", penPattern);
			uint cgColor = CGColor;
			parameter.SetValue(targetName + "CGColor", cgColor);
			parameter.SetValue(targetName + "BasePoint", BasePoint);
			parameter.SetValue(targetName + "Normal", Normal);
			parameter.SetValue(targetName + "Vector", Vector);
			double width = Width;
			parameter.SetValue(targetName + "TankWidth", width);
			double leftWidth = LeftWidth;
			parameter.SetValue(targetName + "LeftWidth", leftWidth);
			double rightWidth = RightWidth;
			parameter.SetValue(targetName + "RightWidth", rightWidth);
			GrooveTypeFlag type = Type;
			parameter.SetValue(targetName + "GrooveType", type);
			EdgeTypeFlag edgeType = EdgeType;
			parameter.SetValue(targetName + "EdgeType", edgeType);
			double radius = Radius;
			parameter.SetValue(targetName + "EdgeRadius", radius);
			double slopeDen = SlopeDen;
			parameter.SetValue(targetName + "SlopeDen", slopeDen);
			double slopeNum = SlopeNum;
			parameter.SetValue(targetName + "SlopeNum", slopeNum);
			SlopeTypeFlag slopeType = SlopeType;
			parameter.SetValue(targetName + "TopSlopeType", slopeType);
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		public override short GetPenColor()
		{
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

		/// <summary>
		/// Compares geometry with separate tolerances: position by epsilonPoint, Normal and Vector
		/// by parallelism within epsilonAngle, sizes and slope terms by epsilonSize, and the three
		/// enums exactly. Pen, hatch and color values are not compared.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			TankTopside tankTopside = primitive as TankTopside;
			if (tankTopside == null)
			{
				return false;
			}
			if (!BasePoint.IsNear(tankTopside.BasePoint, epsilonPoint))
			{
				return false;
			}
			if (!Math.Point.IsParallel(Normal, tankTopside.Normal, epsilonAngle))
			{
				return false;
			}
			if (!Math.Point.IsParallel(Vector, tankTopside.Vector, epsilonAngle))
			{
				return false;
			}
			if (!Calc.IsNearValue(Width, tankTopside.Width, epsilonSize))
			{
				return false;
			}
			if (!Calc.IsNearValue(RightWidth, tankTopside.RightWidth, epsilonSize))
			{
				return false;
			}
			if (!Calc.IsNearValue(LeftWidth, tankTopside.LeftWidth, epsilonSize))
			{
				return false;
			}
			if (!Calc.IsNearValue(Radius, tankTopside.Radius, epsilonSize))
			{
				return false;
			}
			if (!Calc.IsNearValue(SlopeDen, tankTopside.SlopeDen, epsilonSize))
			{
				return false;
			}
			if (!Calc.IsNearValue(SlopeNum, tankTopside.SlopeNum, epsilonSize))
			{
				return false;
			}
			if (Type != tankTopside.Type)
			{
				return false;
			}
			if (EdgeType != tankTopside.EdgeType)
			{
				return false;
			}
			return SlopeType == tankTopside.SlopeType;
		}

		/// <summary>
		/// Applies one tolerance to point, angle and size.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			return IsNear(primitive, epsilon, epsilon, epsilon);
		}

		/// <summary>
		/// One emitted shading vertex and the face normal it was created with. A list of these per
		/// source vertex decides reuse in AddShadingItemsToShadingEntity.
		/// </summary>
		public class IndexAndNormalForShading
		{
			public int Index;
			public Math.Point Normal;
		}

		/// <summary>
		/// Fixed W1 groove dimensions used by RidgePoints, the GetArc builders and the groove
		/// depth. For example, W1 ridge points sit at half of 195 and half of 120 from the center.
		/// </summary>
		private static double W1MaxWidth = 195.0;
		private static double W1MinWidth = 120.0;
		private static double W1Height = 98.0;
		private static double W1CenterRadius = 30.0;
		private static double W1SideRadius = 20.0;
		private static double W1Angle = 70.0;
		private static double W1CenterArc = 20.64;
		private static double W1SideArc = 14.0;
		/// <summary>
		/// V3 dimensions: side arcs offset by half of 129, depth 70, and ridge points at ±42.5.
		/// </summary>
		private static double V3Width = 129.0;
		private static double V3Height = 70.0;
		private static double V3Angle = 70.0;
		private static double V3CenterRadius = 25.0;
		private static double V3SideRadius = 31.0;
		private static double V3Ridge = 85.0;
		private static Math.Mesh.FaceEdgeFlags rightFlag = Math.Mesh.FaceEdgeFlags.Groove;
	}
}
