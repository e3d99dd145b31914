/*
 * Models a rectangular box as a base rectangle, ShapeOfLower, swept by Depth along that
 * rectangle's Normal, and turns it into the forms the rest of the program uses: GDI line, hatch
 * and fill items, hidden-line meshes, shading quads, exploded 2D primitives and snap points. The
 * drawing, hidden-line, explode and envelope paths share two helpers. GetPoints builds the eight
 * corners: 0–3 on the base, and 4–7 are those corners shifted by Depth. GetDirectionFlag sets one
 * bit per face whose outward normal has a positive Z component. AddDrawItemTo uses those bits to
 * decide which of the twelve edges are shown or only hidden. Six HideShapeOf flags suppress single
 * faces in every path, and Read, Write, GetParameter and SetParameter carry the same data under
 * prefixed names.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Geometry lives only in ShapeOfLower and Depth. Every other face rectangle, corner and edge
	/// is computed from them on demand, so changing those two fields moves or resizes the whole
	/// box.
	/// </summary>
	[Serializable]
	public class Cube : Primitive
	{
		/// <summary>
		/// Pen attributes for outlines. PenColor is also a palette index, and Read derives CGColor
		/// from it when no CGColor entry exists.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		/// <summary>
		/// A HatchStyle of 0 turns hatching off in every output path. Any other value is looked up
		/// together with HatchPitch, and HatchWidth feeds the hatch pen width.
		/// </summary>
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// Packed ARGB colour handed to shading items. Read falls back to the pen colour's ARGB
		/// value, or to 0 when the pen index is not valid.
		/// </summary>
		public uint CGColor;
		/// <summary>
		/// Each flag suppresses one face: its fill, hatch and shading quad. It also keeps every
		/// edge bordering that face out of the shown outline and marks those mesh edges invisible.
		/// Read and Write pack the six flags into one byte: lower 0x01, upper 0x02, front 0x04,
		/// back 0x08, left 0x10, right 0x20. These are the same bits per face that GetDirectionFlag
		/// uses.
		/// </summary>
		public bool HideShapeOfLower;
		public bool HideShapeOfUpper;
		public bool HideShapeOfFront;
		public bool HideShapeOfBack;
		public bool HideShapeOfLeft;
		public bool HideShapeOfRight;
		/// <summary>
		/// Extent of the box along ShapeOfLower.Normal. The upper face lies Depth away from the
		/// base, and Scale multiplies Depth along with the rectangle.
		/// </summary>
		public double Depth;
		// ジオメトリ系
		public Math.Rectangle ShapeOfLower;
		/// <summary>
		/// Same size and orientation as the base, with Center moved Depth along Normal. For
		/// example, a base centred at (0,0,0) with Normal (0,0,1) and Depth 5 gives an upper face
		/// centred at (0,0,5). It is rebuilt on every read.
		/// </summary>
		public Math.Rectangle ShapeOfUpper
		{
			get
			{
				Math.Rectangle upper = ShapeOfLower;
				upper.Center += ShapeOfLower.Normal * this.Depth;
				return upper;
			}
		}
		/// <summary>
		/// Side face spanning base corners 1 and 2. Its centre is the midpoint of those corners
		/// raised by half of Depth. It faces along the base Vector, its width runs along YVector
		/// over the base Height, and its height is Depth.
		/// </summary>
		public Math.Rectangle ShapeOfLeft => new Math.Rectangle
		{
			Center = (ShapeOfLower.get_Edge(1) + ShapeOfLower.get_Edge(2)) / 2 + ShapeOfLower.Normal * (this.Depth * 0.5),
			Normal = ShapeOfLower.Vector,
			Vector = ShapeOfLower.YVector,
			Width = ShapeOfLower.Height,
			Height = this.Depth,
		};
		/// <summary>
		/// Side face spanning base corners 2 and 3, raised by half of Depth. It faces along
		/// YVector, takes the base Width as its width and Depth as its height.
		/// </summary>
		public Math.Rectangle ShapeOfFront => new Math.Rectangle
		{
			Center = (ShapeOfLower.get_Edge(2) + ShapeOfLower.get_Edge(3)) / 2 + ShapeOfLower.Normal * (this.Depth * 0.5),
			Normal = ShapeOfLower.YVector,
			Vector = ShapeOfLower.Vector,
			Width = ShapeOfLower.Width,
			Height = this.Depth,
		};
		/// <summary>
		/// Side face spanning base corners 0 and 1, raised by half of Depth, with the same axes and
		/// sizes as the face built over corners 2 and 3.
		/// </summary>
		public Math.Rectangle ShapeOfBack => new Math.Rectangle
		{
			Center = (ShapeOfLower.get_Edge(0) + ShapeOfLower.get_Edge(1)) / 2 + ShapeOfLower.Normal * (this.Depth * 0.5),
			Normal = ShapeOfLower.YVector,
			Vector = ShapeOfLower.Vector,
			Width = ShapeOfLower.Width,
			Height = this.Depth,
		};
		/// <summary>
		/// Vertical edge at a base corner: index k joins lower corner k to the point Depth along
		/// Normal above it. The valid index range is whatever get_Edge accepts.
		/// </summary>
		[IndexerName("RidgeLine")]
		public Math.Line this[int index] => new Math.Line
		{
			S = ShapeOfLower.get_Edge(index),
			E = ShapeOfLower.get_Edge(index) + ShapeOfLower.Normal * this.Depth,
		};
		/// <summary>
		/// Forwards to the base class's flag. When it is true, outline lines are skipped in
		/// drawing, hidden-line and explode output while hatching can still be produced, and
		/// shading is skipped entirely.
		/// </summary>
		public bool NoneShowPartExceptHatch { get => base.NoneShowPartExceptHatch; set => base.NoneShowPartExceptHatch = value; }

		public override bool Is2D => false;

		/// <summary>
		/// Routes each of the twelve edges to the shown and hidden items. Each test masks direction
		/// with the bits of the two faces meeting at that edge, for example 0x09 for lower and back
		/// on corners 0–1. An edge is shown, and also recorded as hidden, when neither face is
		/// hidden and at least one of them faces +Z. Otherwise it goes to the hidden item only if
		/// not exactly one face bit is set or one of its own faces is facing. Either item may be
		/// null, and only the shown item receives envelopeData.
		/// </summary>
		private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, PointArray points, byte direction, EnvelopeData envelopeData)
		{
			// True when exactly one face bit is set. Example: Normal (0,0,1), YVector (0,1,0) and
			// Vector (1,0,0) give direction 0x02. Only the four upper edges (masks 0x0A, 0x12,
			// 0x06, 0x22) match, so lower and vertical edges go to neither item. With zero bits,
			// or with two or more, edges that touch no facing face still reach the hidden item.
			// Example: direction 0x06 sends edge 0–1 (mask 0x09) to the hidden item only.
			bool bContact = (direction == 0x01 || direction == 0x02 || direction == 0x04 || direction == 0x08 || direction == 0x10 || direction == 0x20);
			// Lower rim: corners 0–1 border the back face, 1–2 the left, 2–3 the front and 3–0 the
			// right. The upper rim 4–7 and the vertical edges below follow the same pairing.
			if (!HideShapeOfLower && !HideShapeOfBack && (direction & 0x09) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[0], points[1], envelopeData);
				// The hidden item gets every shown edge too, but without envelopeData.
				if (hideItem != null)
					hideItem.AddLine(points[0], points[1]);
			}
			else if (!bContact || (direction & 0x09) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[0], points[1]);
			}
			if (!HideShapeOfLower && !HideShapeOfLeft && (direction & 0x11) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[1], points[2], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[1], points[2]);
			}
			else if (!bContact || (direction & 0x11) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[1], points[2]);
			}
			if (!HideShapeOfLower && !HideShapeOfFront && (direction & 0x05) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[2], points[3], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[2], points[3]);
			}
			else if (!bContact || (direction & 0x05) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[2], points[3]);
			}
			if (!HideShapeOfLower && !HideShapeOfRight && (direction & 0x21) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[3], points[0], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[3], points[0]);
			}
			else if (!bContact || (direction & 0x21) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[3], points[0]);
			}
			//Upper
			if (!HideShapeOfUpper && !HideShapeOfBack && (direction & 0x0A) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[4], points[5], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[4], points[5]);
			}
			else if (!bContact || (direction & 0x0A) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[4], points[5]);
			}
			if (!HideShapeOfUpper && !HideShapeOfLeft && (direction & 0x12) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[5], points[6], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[5], points[6]);
			}
			else if (!bContact || (direction & 0x12) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[5], points[6]);
			}
			if (!HideShapeOfUpper && !HideShapeOfFront && (direction & 0x06) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[6], points[7], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[6], points[7]);
			}
			else if (!bContact || (direction & 0x06) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[6], points[7]);
			}
			if (!HideShapeOfUpper && !HideShapeOfRight && (direction & 0x22) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[7], points[4], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[7], points[4]);
			}
			else if (!bContact || (direction & 0x22) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[7], points[4]);
			}
			//Side
			if (!HideShapeOfRight && !HideShapeOfBack && (direction & 0x28) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[0], points[4], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[0], points[4]);
			}
			else if (!bContact || (direction & 0x28) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[0], points[4]);
			}
			if (!HideShapeOfBack && !HideShapeOfLeft && (direction & 0x18) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[1], points[5], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[1], points[5]);
			}
			else if (!bContact || (direction & 0x18) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[1], points[5]);
			}
			if (!HideShapeOfLeft && !HideShapeOfFront && (direction & 0x14) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[2], points[6], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[2], points[6]);
			}
			else if (!bContact || (direction & 0x14) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[2], points[6]);
			}
			if (!HideShapeOfFront && !HideShapeOfRight && (direction & 0x24) != 0)
			{
				if (showItem != null)
					showItem.AddLine(points[3], points[7], envelopeData);
				if (hideItem != null)
					hideItem.AddLine(points[3], points[7]);
			}
			else if (!bContact || (direction & 0x24) != 0)
			{
				if (hideItem != null)
					hideItem.AddLine(points[3], points[7]);
			}
		}
		/// <summary>
		/// Sets one bit per face whose outward normal points toward +Z, judged from the Z
		/// components of the base axes with a dead band of ±0.001. The lower face's outward normal
		/// is -Normal, so Normal.Z ≤ -0.001 sets 0x01 (lower) and Normal.Z ≥ 0.001 sets 0x02
		/// (upper). YVector does the same for front 0x04 and back 0x08, and Vector for left 0x10
		/// and right 0x20. An axis with |Z| below 0.001 sets neither bit, so a horizontal Vector
		/// leaves left and right unset.
		/// </summary>
		private byte GetDirectionFlag(Math.Rectangle shapeOfLower)
		{
			byte direction = 0;
			double z;
			z = shapeOfLower.Normal.Z;
			if (z <= -0.001)
				direction = 0x01;
			else if (z >= 0.001)
				direction = 0x02;
			z = shapeOfLower.YVector.Z;
			if (z <= -0.001)
				direction |= 0x04;
			else if (z >= 0.001)
				direction |= 0x08;
			z = shapeOfLower.Vector.Z;
			if (z <= -0.001)
				direction |= 0x10;
			else if (z >= 0.001)
				direction |= 0x20;
			return direction;
		}
		/// <summary>
		/// Corners 0–3 walk round the base. Corner 0 is Center plus half Width along Vector plus
		/// half Height along YVector; 1 flips the Vector term, 2 flips both terms, and 3 flips only
		/// the YVector term. Example: Center (0,0,0), Width 4, Height 2, Vector X, YVector Y,
		/// Normal Z and depth 3 give 0 = (2,1,0), 1 = (-2,1,0), 2 = (-2,-1,0), 3 = (2,-1,0) and 4 =
		/// (2,1,3). Callers index these points by position, so the Add order must stay.
		/// </summary>
		private PointArray GetPoints(Math.Rectangle shapeOfLower, double depth)
		{
			//直方体の３Ｄ空間座標配列を返す
			PointArray points;
			Math.Point vMW;
			points = new PointArray();
			vMW = shapeOfLower.Vector * (shapeOfLower.Width * 0.5);
			Math.Point vYH = shapeOfLower.YVector * (shapeOfLower.Height * 0.5);
			// vD is one offset for all four upper corners, so the upper face is the base
			// translated along Normal.
			Math.Point vD = shapeOfLower.Normal * depth;
			//points[0]へのAdd
			points.Add(shapeOfLower.Center + vMW + vYH);
			//points[1]へのAdd
			points.Add(shapeOfLower.Center - vMW + vYH);
			//points[2]へのAdd
			points.Add(shapeOfLower.Center - vMW - vYH);
			//points[3]へのAdd
			points.Add(shapeOfLower.Center + vMW - vYH);
			//Upper
			//points[4]へのAdd．．．points[0]に法線方向へdepth分だけ足す
			points.Add(points[0] + vD);
			//points[5]へのAdd
			points.Add(points[1] + vD);
			//points[6]へのAdd
			points.Add(points[2] + vD);
			//points[7]へのAdd
			points.Add(points[3] + vD);
			return points;
		}
		/// <summary>
		/// Builds the solid mesh from the stored geometry and face flags with no gap. divideSetting
		/// is not used.
		/// </summary>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			bool hideShapeOfRight, hideShapeOfLeft, hideShapeOfBack, hideShapeOfFront, hideShapeOfUpper, hideShapeOfLower;
			double depth;
			Math.Rectangle shapeOfLower;
			hideShapeOfRight = this.HideShapeOfRight;
			hideShapeOfLeft = this.HideShapeOfLeft;
			hideShapeOfBack = this.HideShapeOfBack;
			hideShapeOfFront = this.HideShapeOfFront;
			hideShapeOfUpper = this.HideShapeOfUpper;
			hideShapeOfLower = this.HideShapeOfLower;
			depth = this.Depth;
			shapeOfLower = this.ShapeOfLower;
			return CreateMesh(shapeOfLower, depth, hideShapeOfLower, hideShapeOfUpper, hideShapeOfFront, hideShapeOfBack, hideShapeOfLeft, hideShapeOfRight, 0.0, false);
		}

		/// <summary>
		/// An edge of a face is a visible mesh edge only when that face and the face across the
		/// edge are both shown. Hiding either makes the edge Invisible.
		/// </summary>
		private static Math.Mesh.FaceEdgeFlags GetEdgeFlag(bool hideFace, bool hideNeighbour)
		{
			if (!hideFace && !hideNeighbour)
				return Math.Mesh.FaceEdgeFlags.VisibleMesh;
			return Math.Mesh.FaceEdgeFlags.Invisible;
		}

		/// <summary>
		/// Builds an eight-vertex, six-quad mesh, optionally grown by gap first. Vertices 0–3 are
		/// the base corners from get_Edge, and 4–7 are the same corners moved depth along Normal.
		/// Each face uses the same index quad that the hatch and fill code applies to GetPoints.
		/// The k-th edge flag of a face belongs to the edge from its k-th index to the next one,
		/// paired with the face that shares those two corners.
		/// </summary>
		public static Math.Mesh CreateMesh(Math.Rectangle shapeOfLower, double depth, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfFront, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfBack, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLeft, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfRight, double gap,
			[MarshalAs(UnmanagedType.U1)] bool noneShowPart)
		{
			Math.Mesh mesh;
			int i;
			Math.Point gapVectorL;
			PointF vertex;
			Math.Point point;
			PointF pv;
			// A non-zero gap adds 2·gap to Width and Height. It also moves the base back along
			// Normal by gap and adds 2·gap to depth, so the box grows by gap on all six sides
			// around the same middle. Example: Width 100, Height 50, depth 20 and gap 5 become
			// 110, 60 and 30, with the base 5 units behind its old place. A negative gap shrinks
			// the box the same way.
			if (gap != 0)
			{
				bool expandWidth = true;
				bool expandHeight = true;
				bool expandDepth = true;
				// With noneShowPart set, an axis whose Z component has magnitude at or above the
				// threshold keeps its size in that direction. For example, Normal (0,0,1) leaves
				// depth and the base position unchanged, while Vector (1,0,0) still widens Width.
				if (noneShowPart)
				{
					//幅奥行を広げない場合
					expandWidth = System.Math.Abs(shapeOfLower.Vector.Z) < 0.8660254037844386;
					expandHeight = System.Math.Abs(shapeOfLower.YVector.Z) < 0.8660254037844386;
					expandDepth = System.Math.Abs(shapeOfLower.Normal.Z) < 0.8660254037844386;
				}
				if (expandWidth)
				{
					shapeOfLower.Width = shapeOfLower.Width + gap * 2;
				}
				if (expandHeight)
				{
					//高さを広げるようにする（垂直面の場合）
					shapeOfLower.Height = shapeOfLower.Height + gap * 2;
				}
				if (expandDepth)
				{
					//直方体中心を法線の下方向へずらす（平面面の場合）
					gapVectorL = shapeOfLower.Normal * gap;
					shapeOfLower.Center -= gapVectorL;
					//平面の場合、法線方向の奥行も広げる
					depth = gap * 2 + depth;
				}
			}
			// Edge flag example: for the lower quad 3,2,1,0, the first edge 3→2 lies on the front
			// face, so it is VisibleMesh only when neither lower nor front is hidden. The lower
			// quad is listed in the opposite rotational sense to the upper quad 4,5,6,7.
			mesh = new Math.Mesh();
			for (i = 0; i < 4; i++)
			{
				vertex = (PointF)shapeOfLower.get_Edge(i);
				mesh.AddVertex(vertex);
			}
			// The upper vertices use the possibly enlarged depth and the moved base, so a gap
			// reaches both ends of the box.
			for (i = 0; i < 4; i++)
			{
				point = shapeOfLower.Normal * depth;
				pv = (PointF)(shapeOfLower.get_Edge(i) + point);
				mesh.AddVertex(pv);
			}
			//lower
			mesh.AddFace(3, 2, 1, 0,
				GetEdgeFlag(hideShapeOfLower, hideShapeOfFront),
				GetEdgeFlag(hideShapeOfLower, hideShapeOfLeft),
				GetEdgeFlag(hideShapeOfLower, hideShapeOfBack),
				GetEdgeFlag(hideShapeOfLower, hideShapeOfRight));
			//upper
			mesh.AddFace(4, 5, 6, 7,
				GetEdgeFlag(hideShapeOfUpper, hideShapeOfBack),
				GetEdgeFlag(hideShapeOfUpper, hideShapeOfLeft),
				GetEdgeFlag(hideShapeOfUpper, hideShapeOfFront),
				GetEdgeFlag(hideShapeOfUpper, hideShapeOfRight));
			//back
			mesh.AddFace(0, 1, 5, 4,
				GetEdgeFlag(hideShapeOfBack, hideShapeOfLower),
				GetEdgeFlag(hideShapeOfBack, hideShapeOfLeft),
				GetEdgeFlag(hideShapeOfBack, hideShapeOfUpper),
				GetEdgeFlag(hideShapeOfBack, hideShapeOfRight));
			//left
			mesh.AddFace(1, 2, 6, 5,
				GetEdgeFlag(hideShapeOfLeft, hideShapeOfLower),
				GetEdgeFlag(hideShapeOfLeft, hideShapeOfFront),
				GetEdgeFlag(hideShapeOfLeft, hideShapeOfUpper),
				GetEdgeFlag(hideShapeOfLeft, hideShapeOfBack));
			//front
			mesh.AddFace(2, 3, 7, 6,
				GetEdgeFlag(hideShapeOfFront, hideShapeOfLower),
				GetEdgeFlag(hideShapeOfFront, hideShapeOfRight),
				GetEdgeFlag(hideShapeOfFront, hideShapeOfUpper),
				GetEdgeFlag(hideShapeOfFront, hideShapeOfLeft));
			//right
			mesh.AddFace(3, 0, 4, 7,
				GetEdgeFlag(hideShapeOfRight, hideShapeOfLower),
				GetEdgeFlag(hideShapeOfRight, hideShapeOfBack),
				GetEdgeFlag(hideShapeOfRight, hideShapeOfUpper),
				GetEdgeFlag(hideShapeOfRight, hideShapeOfFront));
			return mesh;
		}
		/// <summary>
		/// Same as the full overload with noneShowPart false, so a gap grows every axis.
		/// </summary>
		public static Math.Mesh CreateMesh(Math.Rectangle shapeOfLower, double depth, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfFront, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfBack, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLeft, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfRight, double gap)
		{
			return CreateMesh(shapeOfLower, depth, hideShapeOfLower, hideShapeOfUpper, hideShapeOfFront, hideShapeOfBack, hideShapeOfLeft, hideShapeOfRight, gap, false);
		}
		/// <summary>
		/// Mesh with all six faces shown and every mesh edge visible, grown by gap.
		/// </summary>
		public static Math.Mesh CreateMesh(Math.Rectangle shapeOfLower, double depth, double gap)
		{
			return CreateMesh(shapeOfLower, depth, false, false, false, false, false, false, gap, false);
		}
		/// <summary>
		/// Creates an empty Cube and fills it through Copy, so any field that Copy leaves out stays
		/// at its default in the clone.
		/// </summary>
		public override Primitive Clone()
		{
			Cube result;
			result = new Cube();
			result.Copy(this);
			return result;
		}
		/// <summary>
		/// Copies base data first. The Cube fields are copied only when the source is a Cube;
		/// otherwise this cube keeps its own geometry, pens and face flags.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			Cube cube;
			base.Copy(sourcePrimitive);
			cube = sourcePrimitive as Cube;
			if (cube != null)
			{
				this.PenColor = cube.PenColor;
				this.PenWidth = cube.PenWidth;
				this.PenPattern = cube.PenPattern;
				this.HatchStyle = cube.HatchStyle;
				this.HatchPitch = cube.HatchPitch;
				this.HatchWidth = cube.HatchWidth;
				this.CGColor = cube.CGColor;
				this.HideShapeOfLower = cube.HideShapeOfLower;
				this.HideShapeOfUpper = cube.HideShapeOfUpper;
				this.HideShapeOfFront = cube.HideShapeOfFront;
				this.HideShapeOfBack = cube.HideShapeOfBack;
				this.HideShapeOfLeft = cube.HideShapeOfLeft;
				this.HideShapeOfRight = cube.HideShapeOfRight;
				this.ShapeOfLower = cube.ShapeOfLower;
				this.Depth = cube.Depth;
			}
		}
		/// <summary>
		/// Reads fields under names formed by prefixing key. The six face flags arrive packed in
		/// HideShapeBits and are unpacked after all reads.
		/// </summary>
		public override void Read(DictionaryReader reader, string key)
		{
			// Starts at 0, so if the reader leaves it unchanged every face is shown.
			byte hideShapeBits = 0;
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
			// When CGColor is absent, it is derived from the pen palette. A valid PenColor index
			// gives that palette colour's ARGB value, and an invalid index gives 0.
			if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
			{
				//CGColorがなければペン色から変換
				int penColor = this.PenColor;
				if (Application.Colors.IsEnableIndex(penColor))
				{
					penColor = this.PenColor;
					this.CGColor = (uint)Application.Colors[penColor].Color.ToArgb();
				}
				else
				{
					this.CGColor = 0;
				}
			}
			reader.ReadByte(key + "HideShapeBits", ref hideShapeBits);
			reader.ReadDouble(key + "Depth", ref this.Depth);
			// Only Normal, Vector, Center, Width and Height of the base are stored; YVector is not
			// read here.
			reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
			reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
			reader.ReadPoint(key + "Center", ref this.ShapeOfLower.Center);
			reader.ReadDouble(key + "Width", ref this.ShapeOfLower.Width);
			reader.ReadDouble(key + "Height", ref this.ShapeOfLower.Height);
			// Each bit sets one face flag. Example: 0x24 hides the front and right faces.
			this.HideShapeOfLower = ((hideShapeBits & 0x01) != 0);
			this.HideShapeOfUpper = ((hideShapeBits & 0x02) >> 1 != 0);
			this.HideShapeOfFront = ((hideShapeBits & 0x04) >> 2 != 0);
			this.HideShapeOfBack = ((hideShapeBits & 0x08) >> 3 != 0);
			this.HideShapeOfLeft = ((hideShapeBits & 0x10) >> 4 != 0);
			this.HideShapeOfRight = ((hideShapeBits & 0x20) >> 5 != 0);
		}
		/// <summary>
		/// Mirror of Read. It packs the six flags into one byte with the same bit per face and
		/// writes every other field under the same prefixed names. CGColor is always written, so a
		/// written Cube reads back without the pen-colour fallback.
		/// </summary>
		public override void Write(DictionaryWriter writer, string key)
		{
			byte hideShapeBits = 0;
			base.Write(writer, key);
			if (this.HideShapeOfLower)
				hideShapeBits = 0x01;
			if (this.HideShapeOfUpper)
				hideShapeBits |= 0x02;
			if (this.HideShapeOfFront)
				hideShapeBits |= 0x04;
			if (this.HideShapeOfBack)
				hideShapeBits |= 0x08;
			if (this.HideShapeOfLeft)
				hideShapeBits |= 0x10;
			if (this.HideShapeOfRight)
				hideShapeBits |= 0x20;
			writer.WriteInt16(key + "PenColor", this.PenColor);
			writer.WriteInt16(key + "PenWidth", this.PenWidth);
			writer.WriteInt16(key + "PenPattern", this.PenPattern);
			writer.WriteInt16(key + "HatchStyle", this.HatchStyle);
			writer.WriteSingle(key + "HatchPitch", this.HatchPitch);
			writer.WriteInt16(key + "HatchWidth", this.HatchWidth);
			writer.WriteUInt32(key + "CGColor", this.CGColor);
			writer.WriteByte(key + "HideShapeBits", hideShapeBits);
			writer.WriteDouble(key + "Depth", this.Depth);
			writer.WriteVector(key + "Normal", this.ShapeOfLower.Normal);
			writer.WriteVector(key + "Vector", this.ShapeOfLower.Vector);
			writer.WritePoint(key + "Center", this.ShapeOfLower.Center);
			writer.WriteDouble(key + "Width", this.ShapeOfLower.Width);
			writer.WriteDouble(key + "Height", this.ShapeOfLower.Height);
		}

		/// <summary>
		/// Emits up to four items into drawEntity: a shown outline, a hidden outline, a hatch and a
		/// fill. All of them are built from one set of corners and one set of facing bits.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			double depth;
			byte direction;
			PointArray points;
			GdiItem hh;
			GdiItem hsp;
			FillItem fp;
			HatchStyle hatchStyle;
			Math.Rectangle shapeOfLower = this.ShapeOfLower;
			depth = this.Depth;
			// Geometry is taken into the drawing surface's frame (matrix, then scale, with depth
			// scaled too), so the facing bits are computed in that frame. Without a surface, the
			// stored coordinates are used.
			if (drawingSurface != null)
			{
				shapeOfLower *= drawingSurface.TransformMatrix;
				shapeOfLower *= drawingSurface.TransformScale;
				depth *= drawingSurface.TransformScale;
			}
			direction = this.GetDirectionFlag(shapeOfLower);
			points = this.GetPoints(shapeOfLower, depth);
			hsp = null;
			hh = null;
			// The shown outline needs a visible part and NoneShowPartExceptHatch off. It is
			// skipped once hidden-line processing has finished, unless this cube opts out of
			// hidden lines or is itself drawn hidden.
			if (!this.NoneShowPart && !NoneShowPartExceptHatch && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
			{
				//show
				hsp = new GdiItem();
				hsp.Hide = this.HideShowPart;	//Modeにより線色変換時に非表示でない線の色を区別できるように
				hsp.PenColor = this.PenColor;
				hsp.PenWidth = this.PenWidth;
				hsp.PenPattern = this.PenPattern;
			}
			// The hidden outline depends only on NoneHidePart, not on the hidden-line state.
			if (!this.NoneHidePart)
			{
				//hide
				hh = new GdiItem();
				hh.Hide = true;
				hh.PenColor = this.PenColor;	//非表示であっても色は憶えておく。
				hh.PenWidth = this.PenWidth;
				hh.PenPattern = this.PenPattern;
			}
			// AddDrawItemTo fills both items in one pass. They are added to the entity afterwards,
			// and only those that were created.
			if (hsp != null || hh != null)
			{
				this.AddDrawItemTo(hsp, hh, points, direction, envelopeData);
				if (hsp != null)
					drawEntity.AddGdiItem(hsp);
				if (hh != null)
					drawEntity.AddGdiItem(hh);
			}
			//ハッチング
			if (!this.NoneShowPart && this.HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
			{
				// Hatching follows the same visibility rule as the shown outline but ignores
				// NoneShowPartExceptHatch. A style the table cannot resolve yields null, and then
				// no hatch item is made.
				hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
				if (hatchStyle != null)
				{
					// hh is reused for the hatch item; the hidden outline it held has already been
					// added to the entity.
					hh = new GdiItem();
					hh.Hide = this.HideShowPart;
					hh.PenColor = this.PenColor;
					hh.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
					hh.PenPattern = 1;
					// A face is hatched only when it faces +Z in the surface frame and is not
					// hidden. With direction 0x02, only the upper quad 4,5,6,7 is hatched.
					if ((direction & 0x01) != 0 && !this.HideShapeOfLower)
					{
						//lower
						hh.AddHatch(points[3], points[2], points[1], points[0], hatchStyle);
					}
					if ((direction & 0x02) != 0 && !this.HideShapeOfUpper)
					{
						//upper
						hh.AddHatch(points[4], points[5], points[6], points[7], hatchStyle);
					}
					if ((direction & 0x04) != 0 && !this.HideShapeOfFront)
					{
						//front
						hh.AddHatch(points[2], points[3], points[7], points[6], hatchStyle);
					}
					if ((direction & 0x08) != 0 && !this.HideShapeOfBack)
					{
						//back
						hh.AddHatch(points[0], points[1], points[5], points[4], hatchStyle);
					}
					if ((direction & 0x10) != 0 && !this.HideShapeOfLeft)
					{
						//left
						hh.AddHatch(points[1], points[2], points[6], points[5], hatchStyle);
					}
					if ((direction & 0x20) != 0 && !this.HideShapeOfRight)
					{
						//right
						hh.AddHatch(points[3], points[0], points[4], points[7], hatchStyle);
					}
					drawEntity.AddGdiItem(hh);
				}
			}
			// Fill uses the same per-face test as hatching and is skipped when the entity has
			// NonePaint set. All selected faces go into one FillItem.
			if (this.ShowPaint && !drawEntity.NonePaint)
			{
				//塗潰し
				fp = new FillItem();
				fp.PenColor = this.PenColor;
				fp.Alpha = this.AlphaPaint;
				fp.Always = this.AlwaysPaint;
				if ((direction & 0x01) != 0 && !HideShapeOfLower)
				{
					//lower
					fp.AddPolyline(points[3], points[2], points[1], points[0]);
				}
				if ((direction & 0x02) != 0 && !HideShapeOfUpper)
				{
					//upper
					fp.AddPolyline(points[4], points[5], points[6], points[7]);
				}
				if ((direction & 0x04) != 0 && !HideShapeOfFront)
				{
					//front
					fp.AddPolyline(points[2], points[3], points[7], points[6]);
				}
				if ((direction & 0x08) != 0 && !HideShapeOfBack)
				{
					//back
					fp.AddPolyline(points[0], points[1], points[5], points[4]);
				}
				if ((direction & 0x10) != 0 && !HideShapeOfLeft)
				{
					//left
					fp.AddPolyline(points[1], points[2], points[6], points[5]);
				}
				if ((direction & 0x20) != 0 && !HideShapeOfRight)
				{
					//right
					fp.AddPolyline(points[3], points[0], points[4], points[7]);
				}
				drawEntity.AddFillItem(fp);
			}
		}
		/// <summary>
		/// Overload without envelope data.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			this.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, null);
		}
		/// <summary>
		/// Builds one HiddenEntityItem holding hidden-line edges and the meshes that hide other
		/// geometry. Edges and hatch are added only while the cube has a shown, non-hidden part
		/// that takes part in hidden-line processing and the entity has not finished it. The mesh
		/// is built in every case.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			HiddenEntityItem hei;
			HiddenLine hl;
			HatchStyle hatchStyle;
			byte direction;
			Math.Mesh hideMesh;
			Math.Rectangle shapeOfLower = this.ShapeOfLower;
			double depth = this.Depth;
			PointArray points;
			HiddenLine hlhh;
			if (drawingSurface != null)
			{
				shapeOfLower *= drawingSurface.TransformMatrix;
				shapeOfLower *= drawingSurface.TransformScale;
				depth *= drawingSurface.TransformScale;
			}
			hei = new HiddenEntityItem();
			// HiddenLineInEntity is the inverse of HL_NotHiddenInEntity, and the cross-line pen
			// starts as the outline pen.
			hei.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
			//絶縁用に作成
			hei.Insulation = this.InsulationMesh;
			//クロス線色初期值を作成
			hei.CrossLinePenColor = this.PenColor;
			hei.CrossLinePenWidth = this.PenWidth;
			hei.CrossLinePenPattern = this.PenPattern;
			if (!this.NoneShowPart && !this.HideShowPart && !this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				direction = this.GetDirectionFlag(shapeOfLower);
				points = this.GetPoints(shapeOfLower, depth);
				if(!NoneShowPartExceptHatch)
                {
					hlhh = new HiddenLine();
					hlhh.PenColor = this.PenColor;
					hlhh.PenWidth = this.PenWidth;
					hlhh.PenPattern = this.PenPattern;
					// With hideItem null, only the edges that AddDrawItemTo would show are
					// collected.
					this.AddDrawItemTo(hlhh, null, points, direction, envelopeData);
					hei.HiddenLines.Add(hlhh);
				}
				//ハッチング
				if (this.HatchStyle != 0)
				{
					hatchStyle = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
					if (hatchStyle != null)
					{
						hl = new HiddenLine();
						hl.PenColor = this.PenColor;
						hl.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
						hl.PenPattern = 1;
						if ((direction & 0x01) != 0 && !this.HideShapeOfLower)
						{
							//lower
							hl.AddHatch(points[0], points[1], points[2], points[3], hatchStyle);
						}
						if ((direction & 0x02) != 0 && !this.HideShapeOfUpper)
						{
							//upper
							hl.AddHatch(points[4], points[5], points[6], points[7], hatchStyle);
						}
						if ((direction & 0x04) != 0 && !this.HideShapeOfFront)
						{
							//front
							hl.AddHatch(points[2], points[3], points[7], points[6], hatchStyle);
						}
						if ((direction & 0x08) != 0 && !this.HideShapeOfBack)
						{
							//back
							hl.AddHatch(points[0], points[1], points[5], points[4], hatchStyle);
						}
						if ((direction & 0x10) != 0 && !this.HideShapeOfLeft)
						{
							//left
							hl.AddHatch(points[1], points[2], points[6], points[5], hatchStyle);
						}
						if ((direction & 0x20) != 0 && !this.HideShapeOfRight)
						{
							//right
							hl.AddHatch(points[3], points[0], points[4], points[7], hatchStyle);
						}
						hei.HiddenLines.Add(hl);
					}
				}
			}
			// Built in the same surface frame as the edges, with zero gap and with hidden faces
			// turned into invisible mesh edges.
			hideMesh = CreateMesh(shapeOfLower, depth, this.HideShapeOfLower, this.HideShapeOfUpper, this.HideShapeOfFront, this.HideShapeOfBack, this.HideShapeOfLeft, this.HideShapeOfRight, 0.0, false);
			//Meshから背面を削除
			hideMesh.DeleteBackFace();
			//Meshの余分な座標を削除
			hideMesh.PurgeVertex();
			// The one hideMesh value is added to each list whose HL_None flag is false.
			if (this.HL_NoneHideMesh == false)
			{
				//Hide
				//作成したMeshをhiddenEntityItemのHideMeshへ格納
				hei.HideMeshes.Add(hideMesh);
				// The gap mesh is made only when hide meshes are wanted and the entity's Gap is
				// positive. Passing NoneShowPart keeps steep axes from growing, as CreateMesh
				// describes.
				if (this.HL_NoneGapHideMesh == false && hiddenEntity.Gap > 0)
				{
					//ギャップhide
					Math.Mesh gapHideMesh = CreateMesh(shapeOfLower, depth, this.HideShapeOfLower, this.HideShapeOfUpper, this.HideShapeOfFront, this.HideShapeOfBack, this.HideShapeOfLeft, this.HideShapeOfRight, hiddenEntity.Gap,
																		this.NoneShowPart);
					gapHideMesh.DeleteBackFace();
					gapHideMesh.PurgeVertex();
					hei.GapHideMeshes.Add(gapHideMesh);
				}
			}
			if (this.HL_NoneCrossLineMesh == false)
			{
				//クロス線
				//作成したMeshをhiddenEntityItemのCrossLineMeshへ格納
				hei.CrossLineMeshes.Add(hideMesh);
			}
			if (this.HL_NoneHideMeshInEntity == false)
			{
				//部材内非表示線
				//作成したMeshをhiddenEntityItemのHideMeshesInEntityへ格納
				hei.HideMeshesInEntity.Add(hideMesh);
			}
			if (this.HL_NoneCrossLineMeshInEntity == false)
			{
				//部材内クロス線
				//作成したMeshをhiddenEntityItemのCrossLineMeshesInEntityへ格納
				hei.CrossLineMeshesInEntity.Add(hideMesh);
			}
			// The item is added even when it carries no lines or meshes.
			hiddenEntity.Add(hei);
		}
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			this.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface, null);
		}

		/// <summary>
		/// Emits one ShadingItem with a quad for each shown face, and each vertex carries that
		/// face's outward normal. The corners are the stored, untransformed GetPoints corners. The
		/// whole item is skipped when no part is shown, when only hatch is meant to show, or when
		/// the shown part is drawn hidden.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			PointArray pos;
			Math.Point vec;
			ShadingItem sd;
			if (!this.NoneShowPart && !this.NoneShowPartExceptHatch && !this.HideShowPart)
			{
				sd = new ShadingItem();
				sd.Color = this.CGColor;
				sd.AlphaType = this.ShadingAlphaType;
				pos = GetPoints(ShapeOfLower, Depth);
				vec = new Math.Point();
				int idx;
				int idx1;
				int idx2;
				int idx3;
				short idxS;
				// Lower face: the normal is Normal reversed and the corners are taken as 3,2,1,0.
				// Indices start at the current VertexCount, so each quad refers to its own four
				// new vertices. At most 24 vertices are added, so the short casts stay small.
				if (!this.HideShapeOfLower)
				{
					vec = ShapeOfLower.Normal;
					vec.Reverse();
					idx = sd.VertexCount;
					sd.AddVertex(pos[3], vec);
					sd.AddVertex(pos[2], vec);
					sd.AddVertex(pos[1], vec);
					sd.AddVertex(pos[0], vec);
					idx3 = idx + 3;
					idx2 = idx + 2;
					idx1 = idx + 1;
					idxS = (short)idx;
					// Rim lines are added when the settings ask for edge lines for the entity's
					// material. Each one is dropped when the face across it is hidden; idxS–idx1
					// here is corners 3–2, on the front face.
					sd.AddTriangle(idxS, (short)idx1, (short)idx2, (short)idx3);
					if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
					{
						if (!this.HideShapeOfFront)
							sd.AddLine(idxS, (short)idx1);
						if (!this.HideShapeOfLeft)
							sd.AddLine((short)idx1, (short)idx2);
						if (!this.HideShapeOfBack)
							sd.AddLine((short)idx2, (short)idx3);
						if (!this.HideShapeOfRight)
							sd.AddLine((short)idx3, idxS);
					}
				}
				if (!this.HideShapeOfUpper)
				{
					vec = ShapeOfLower.Normal;
					idx = sd.VertexCount;
					sd.AddVertex(pos[4], vec);
					sd.AddVertex(pos[5], vec);
					sd.AddVertex(pos[6], vec);
					sd.AddVertex(pos[7], vec);
					idx3 = idx + 3;
					idx2 = idx + 2;
					idx1 = idx + 1;
					idxS = (short)idx;
					sd.AddTriangle(idxS, (short)idx1, (short)idx2, (short)idx3);
					if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
					{
						if (!this.HideShapeOfBack)
							sd.AddLine(idxS, (short)idx1);
						if (!this.HideShapeOfLeft)
							sd.AddLine((short)idx1, (short)idx2);
						if (!this.HideShapeOfFront)
							sd.AddLine((short)idx2, (short)idx3);
						if (!this.HideShapeOfRight)
							sd.AddLine((short)idx3, idxS);
					}
				}
				if (!this.HideShapeOfFront)
				{
					vec = ShapeOfLower.YVector;
					vec.Reverse();
					idx = sd.VertexCount;
					sd.AddVertex(pos[2], vec);
					sd.AddVertex(pos[3], vec);
					sd.AddVertex(pos[7], vec);
					sd.AddVertex(pos[6], vec);
					idx3 = idx + 3;
					idx2 = idx + 2;
					idx1 = idx + 1;
					idxS = (short)idx;
					sd.AddTriangle(idxS, (short)idx1, (short)idx2, (short)idx3);
					// Across all faces, each of the twelve edges is added at most once. Lower and
					// upper add their rims, front and back add the vertical edges, and left and
					// right add none. Example: idxS–idx3 here is corners 2–6, shared with the left
					// face, so HideShapeOfLeft drops it.
					if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
					{
						if (!this.HideShapeOfLeft)
							sd.AddLine(idxS, (short)idx3);
						if (!this.HideShapeOfRight)
							sd.AddLine((short)idx1, (short)idx2);
					}
				}
				if (!this.HideShapeOfBack)
				{
					vec = ShapeOfLower.YVector;
					idx = sd.VertexCount;
					sd.AddVertex(pos[0], vec);
					sd.AddVertex(pos[1], vec);
					sd.AddVertex(pos[5], vec);
					sd.AddVertex(pos[4], vec);
					idx3 = idx + 3;
					idx2 = idx + 2;
					idx1 = idx + 1;
					idxS = (short)idx;
					sd.AddTriangle(idxS, (short)idx1, (short)idx2, (short)idx3);
					if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
					{
						if (!this.HideShapeOfLeft)
							sd.AddLine((short)idx1, (short)idx2);
						if (!this.HideShapeOfRight)
							sd.AddLine(idxS, (short)idx3);
					}
				}
				if (!this.HideShapeOfLeft)
				{
					vec = ShapeOfLower.Vector;
					vec.Reverse();
					idx = sd.VertexCount;
					sd.AddVertex(pos[1], vec);
					sd.AddVertex(pos[2], vec);
					sd.AddVertex(pos[6], vec);
					sd.AddVertex(pos[5], vec);
					sd.AddTriangle((short)idx, (short)(idx + 1), (short)(idx + 2), (short)(idx + 3));
				}
				if (!this.HideShapeOfRight)
				{
					vec = ShapeOfLower.Vector;
					idx = sd.VertexCount;
					sd.AddVertex(pos[3], vec);
					sd.AddVertex(pos[0], vec);
					sd.AddVertex(pos[4], vec);
					sd.AddVertex(pos[7], vec);
					sd.AddTriangle((short)idx, (short)(idx + 1), (short)(idx + 2), (short)(idx + 3));
				}
				// With DrillMesh set, the item goes to AddDrill with the box's middle point (base
				// centre plus half of Depth along Normal) instead of being added directly.
				if (!this.DrillMesh)
				{
					shadingEntity.Add(sd);
				}
				else
				{
					Math.Point bp = ShapeOfLower.Normal * Depth * 0.5;
					Math.Point sp = ShapeOfLower.Center + bp;
					shadingEntity.AddDrill(sd, sp);
				}
			}
		}
		/// <summary>
		/// Converts the visible parts to 2D primitives. If the bounding box lies wholly outside the
		/// settings range, the result is empty. Otherwise outline, hatch and fill are built in
		/// stored coordinates through PrimitiveCreator. Each generated primitive is then exploded
		/// again with the same settings and no envelope.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			byte direction;
			PointArray points;
			PrimitiveCreator helpOutlines;
			PrimitiveCreator helpHatch;
			PrimitiveCreator helpPaint;
			HatchStyle hatchStyle;
			PrimitiveList result;
			Box boundingBox = this.GetBoundingBox();
			Math.Rectangle.ContainsRes res = explode2DSettings.Range.Contains3D(boundingBox);
			result = new PrimitiveList();
			if (res != Math.Rectangle.ContainsRes.Outside)
			{
				// The facing bits here come from the stored base, not from a surface frame as in
				// the drawing path.
				direction = this.GetDirectionFlag(this.ShapeOfLower);
				points = this.GetPoints(this.ShapeOfLower, this.Depth);
				// Outline and hatch need a shown, non-hidden part and no PaintOnly request. They
				// also need either unfinished hidden-line processing or HL_NoneHiddenLine.
				if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine))
				{
					if (!base.NoneShowPartExceptHatch)
					{
						helpOutlines = new PrimitiveCreator();
						helpOutlines.PenColor = this.PenColor;
						helpOutlines.PenWidth = this.PenWidth;
						helpOutlines.PenPattern = this.PenPattern;
						this.AddDrawItemTo(helpOutlines, null, points, direction, envelopeData);
						foreach (Primitive primitive in helpOutlines.List)
						{
							// Each generated line inherits this cube's HL_NoneHiddenLine before it
							// is exploded.
							primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
							result.AddRange(primitive.Explode2D(explode2DSettings, null));
						}
					}
					//ハッチング
					short shtHatchStyle = HatchStyle;
					if (shtHatchStyle != 0)
					{
						// The 2D hatch uses the same face test and quads as the drawing path's
						// hatch.
						hatchStyle = Application.HatchStyles.GetHatchStyle(shtHatchStyle, HatchPitch);
						if (hatchStyle != null)
						{
							helpHatch = new PrimitiveCreator();
							helpHatch.PenColor = this.PenColor;
							helpHatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
							helpHatch.PenPattern = 1;
							if ((direction & 0x01) != 0 && !this.HideShapeOfLower)
							{
								//lower
								helpHatch.AddHatch(points[3], points[2], points[1], points[0], hatchStyle);
							}
							if ((direction & 0x02) != 0 && !this.HideShapeOfUpper)
							{
								//upper
								helpHatch.AddHatch(points[4], points[5], points[6], points[7], hatchStyle);
							}
							if ((direction & 0x04) != 0 && !this.HideShapeOfFront)
							{
								//front
								helpHatch.AddHatch(points[2], points[3], points[7], points[6], hatchStyle);
							}
							if ((direction & 0x08) != 0 && !this.HideShapeOfBack)
							{
								//back
								helpHatch.AddHatch(points[0], points[1], points[5], points[4], hatchStyle);
							}
							if ((direction & 0x10) != 0 && !this.HideShapeOfLeft)
							{
								//left
								helpHatch.AddHatch(points[1], points[2], points[6], points[5], hatchStyle);
							}
							if ((direction & 0x20) != 0 && !this.HideShapeOfRight)
							{
								//right
								helpHatch.AddHatch(points[3], points[0], points[4], points[7], hatchStyle);
							}
							foreach (Primitive primitive in helpHatch.List)
							{
								primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
								result.AddRange(primitive.Explode2D(explode2DSettings, null));
							}
						}
					}
				}
				// NonePaint suppresses fill unless AlwaysPaint is set, and PaintOnly keeps fill
				// only when AlwaysPaint is false. Example: NonePaint true, AlwaysPaint true and
				// PaintOnly false paints; PaintOnly true with AlwaysPaint true does not.
				if (this.ShowPaint && (!explode2DSettings.NonePaint || this.AlwaysPaint) && (!explode2DSettings.PaintOnly || !this.AlwaysPaint))
				{
					//塗潰し
					helpPaint = new PrimitiveCreator();
					helpPaint.PenColor = this.PenColor;
					helpPaint.AlphaPaint = this.AlphaPaint;
					helpPaint.AlwaysPaint = this.AlwaysPaint;
					if ((direction & 0x01) != 0 && !this.HideShapeOfLower)
					{
						//lower
						helpPaint.AddPaint(points[3], points[2], points[1], points[0]);
					}
					if ((direction & 0x02) != 0 && !this.HideShapeOfUpper)
					{
						//upper
						helpPaint.AddPaint(points[4], points[5], points[6], points[7]);
					}
					if ((direction & 0x04) != 0 && !this.HideShapeOfFront)
					{
						//front
						helpPaint.AddPaint(points[2], points[3], points[7], points[6]);
					}
					if ((direction & 0x08) != 0 && !this.HideShapeOfBack)
					{
						//back
						helpPaint.AddPaint(points[0], points[1], points[5], points[4]);
					}
					if ((direction & 0x10) != 0 && !this.HideShapeOfLeft)
					{
						//left
						helpPaint.AddPaint(points[1], points[2], points[6], points[5]);
					}
					if ((direction & 0x20) != 0 && !this.HideShapeOfRight)
					{
						//right
						helpPaint.AddPaint(points[3], points[0], points[4], points[7]);
					}
					// Paint primitives are exploded without the HL_NoneHiddenLine copy given to
					// lines and hatch.
					foreach (Primitive primitive in helpPaint.List)
					{
						result.AddRange(primitive.Explode2D(explode2DSettings, null));
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Registers snap targets: centre, corners and edge midpoints of both end faces; the box's
		/// middle; the midpoints of the four vertical edges; and all twelve edges as lines.
		/// ShapeOfUpper is recomputed on each access in these loops.
		/// </summary>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			//Center
			searchPoints.AddPrimitivePoint(this.ShapeOfLower.Center, drawingSurface);
			for (int i = 0; i < 4; i++)
			{
				Math.Point edgePoint = this.ShapeOfLower.get_Edge(i);
				searchPoints.AddPrimitivePoint(edgePoint, drawingSurface);
			}
			for (int i = 0; i < 4; i++)
			{
				Math.Point p = this.ShapeOfLower.get_EdgeLine(i).Middle;
				searchPoints.AddPrimitivePoint(p, drawingSurface);
			}
			//ShapeOfUpper.Center
			searchPoints.AddPrimitivePoint(this.ShapeOfUpper.Center, drawingSurface);
			for (int i = 0; i < 4; i++)
			{
				Math.Point edgePoint = this.ShapeOfUpper.get_Edge(i);
				searchPoints.AddPrimitivePoint(edgePoint, drawingSurface);
			}
			for (int i = 0; i < 4; i++)
			{
				Math.Point p = this.ShapeOfUpper.get_EdgeLine(i).Middle;
				searchPoints.AddPrimitivePoint(p, drawingSurface);
			}
			//Edge
			Math.Point edgeCenter = (this.ShapeOfLower.Center + this.ShapeOfUpper.Center) * 0.5;
			searchPoints.AddPrimitivePoint(edgeCenter, drawingSurface);
			for (int i = 0; i < 4; i++)
			{
				// Midpoint of the vertical edge at corner i.
				Math.Point fourEdgeCenter = (this.ShapeOfLower.get_Edge(i) + this.ShapeOfUpper.get_Edge(i)) * 0.5;
				searchPoints.AddPrimitivePoint(fourEdgeCenter, drawingSurface);
			}
			// The vertical edges go in as lines first, followed by the rims of both faces.
			for (int i = 0; i < 4; i++)
			{
				Math.Point startP = this.ShapeOfLower.get_Edge(i);
				Math.Point endP = this.ShapeOfUpper.get_Edge(i);
				searchPoints.AddPrimitiveLine(startP, endP, drawingSurface);
			}
			for (int i = 0; i < 4; i++)
			{
				searchPoints.AddPrimitiveLine(this.ShapeOfLower.get_EdgeLine(i), drawingSurface);
			}
			for (int i = 0; i < 4; i++)
			{
				searchPoints.AddPrimitiveLine(this.ShapeOfUpper.get_EdgeLine(i), drawingSurface);
			}
		}

		/// <summary>
		/// Runs the same edge selection as drawing, in the surface frame, and passes envelopeData
		/// with each shown edge. The GdiItem is local and is not added to any entity.
		/// </summary>
		public override void CheckEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			Math.Rectangle shapeOfLower = this.ShapeOfLower;
			double depth = this.Depth;
			if (drawingSurface != null)
			{
				shapeOfLower *= drawingSurface.TransformMatrix;
				shapeOfLower *= drawingSurface.TransformScale;
				depth *= drawingSurface.TransformScale;
			}
			byte direction = this.GetDirectionFlag(shapeOfLower);
			PointArray points = this.GetPoints(shapeOfLower, depth);
			GdiItem gdiItem = new GdiItem();
			gdiItem.Hide = this.HideShowPart;
			gdiItem.PenColor = this.PenColor;
			gdiItem.PenWidth = this.PenWidth;
			gdiItem.PenPattern = this.PenPattern;
			this.AddDrawItemTo(gdiItem, null, points, direction, envelopeData);
		}
		/// <summary>
		/// Only the base moves; Depth is a length along Normal and does not change.
		/// </summary>
		public override void Move(Math.Point vector)
		{
			this.ShapeOfLower.Move(vector);
		}
		/// <summary>
		/// Rotating the base also turns its Normal, so the upper face follows; Depth stays the
		/// same.
		/// </summary>
		public override void Rotate(Matrix mat)
		{
			this.ShapeOfLower.Rotate(mat);
		}
		/// <summary>
		/// Both the base and Depth scale; for example, Depth 10 with scale 2 becomes 20.
		/// </summary>
		public override void Scale(double scale)
		{
			this.ShapeOfLower.Scale(scale);
			this.Depth *= scale;
		}
		/// <summary>
		/// Mirrors the base on the chosen axes, then tracks whether an odd number of axes was
		/// mirrored. Only an odd count swaps the front and back hide flags, and the other four
		/// flags are kept. Example: x and y together cancel and swap nothing, while x alone swaps.
		/// </summary>
		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			this.ShapeOfLower.Reverse(x, y, z);
			bool isOddMirror = false;
			if (x)
				isOddMirror = true;
			if (y)
				isOddMirror = !isOddMirror;
			if (z)
				isOddMirror = !isOddMirror;
			if (isOddMirror)
			{
				bool temp = this.HideShapeOfFront;
				this.HideShapeOfFront = this.HideShapeOfBack;
				this.HideShapeOfBack = temp;
			}
		}
		/// <summary>
		/// The box takes the base's width, height, axes and Center, plus Depth. Its Center is given
		/// the base centre.
		/// </summary>
		public override Box GetBoundingBox()
		{
			var box = new Box
			{
				Width = this.ShapeOfLower.Width,
				Height = this.ShapeOfLower.Height,
				Depth = Depth,
				Center = this.ShapeOfLower.Center,
				Normal = this.ShapeOfLower.Normal,
				Vector = this.ShapeOfLower.Vector,
			};
			return box;
		}
		/// <summary>
		/// Derives a beam-style box about the global Z axis from the bounding box. GC.KeepAlive
		/// keeps this cube reachable until that call has returned.
		/// </summary>
		public Box GetBeamBox()
		{
			Box baseBox = GetBoundingBox();
			Math.Point axis = Math.Point.ZVector;
			Box sameBox = baseBox.GetSameBoxforBeamCase(axis);
			GC.KeepAlive(this);
			return sameBox;
		}
		/// <summary>
		/// Publishes every field under targetName-prefixed names. SetParameter reads back the same
		/// names, so the two lists must stay in step. YVector is not among them.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			short penColor = PenColor;
			parameter.SetValue(targetName + "PenColor", penColor);
			short penWidth = PenWidth;
			parameter.SetValue(targetName + "PenWidth", penWidth);
			short penPattern = PenPattern;
			parameter.SetValue(targetName + "PenPattern", penPattern);
			short hatchStyle = HatchStyle;
			parameter.SetValue(targetName + "HatchStyle", hatchStyle);
			float hatchPitch = HatchPitch;
			parameter.SetValue(targetName + "HatchPitch", hatchPitch);
			short hatchWidth = HatchWidth;
			parameter.SetValue(targetName + "HatchWidth", hatchWidth);
			uint cgColor = CGColor;
			parameter.SetValue(targetName + "CGColor", cgColor);
			bool hSOZ = HideShapeOfLower;
			parameter.SetValue(targetName + "HideShapeOfLower", hSOZ);
			bool hSOU = HideShapeOfUpper;
			parameter.SetValue(targetName + "HideShapeOfUpper", hSOU);
			bool hSOF = HideShapeOfFront;
			parameter.SetValue(targetName + "HideShapeOfFront", hSOF);
			bool hSOB = HideShapeOfBack;
			parameter.SetValue(targetName + "HideShapeOfBack", hSOB);
			bool hSOL = HideShapeOfLeft;
			parameter.SetValue(targetName + "HideShapeOfLeft", hSOL);
			bool hSOR = HideShapeOfRight;
			parameter.SetValue(targetName + "HideShapeOfRight", hSOR);
			Math.Point center = ShapeOfLower.Center;
			parameter.SetValue(targetName + "Center", center);
			Math.Point normal = ShapeOfLower.Normal;
			parameter.SetValue(targetName + "Normal", normal);
			Math.Point vector = ShapeOfLower.Vector;
			parameter.SetValue(targetName + "Vector", vector);
			double width = ShapeOfLower.Width;
			parameter.SetValue(targetName + "Width", width);
			double height = ShapeOfLower.Height;
			parameter.SetValue(targetName + "Height", height);
			double depth = Depth;
			parameter.SetValue(targetName + "Depth", depth);
		}
		/// <summary>
		/// Values go by ref straight into the fields, including the parts of ShapeOfLower.
		/// </summary>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref this.PenColor);
			parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
			parameter.GetValue(targetName + "CGColor", ref this.CGColor);
			parameter.GetValue(targetName + "HideShapeOfLower", ref this.HideShapeOfLower);
			parameter.GetValue(targetName + "HideShapeOfUpper", ref this.HideShapeOfUpper);
			parameter.GetValue(targetName + "HideShapeOfFront", ref this.HideShapeOfFront);
			parameter.GetValue(targetName + "HideShapeOfBack", ref this.HideShapeOfBack);
			parameter.GetValue(targetName + "HideShapeOfLeft", ref this.HideShapeOfLeft);
			parameter.GetValue(targetName + "HideShapeOfRight", ref this.HideShapeOfRight);
			parameter.GetValue(targetName + "Center", ref this.ShapeOfLower.Center);
			parameter.GetValue(targetName + "Normal", ref this.ShapeOfLower.Normal);
			parameter.GetValue(targetName + "Vector", ref this.ShapeOfLower.Vector);
			parameter.GetValue(targetName + "Width", ref this.ShapeOfLower.Width);
			parameter.GetValue(targetName + "Height", ref this.ShapeOfLower.Height);
			parameter.GetValue(targetName + "Depth", ref this.Depth);
		}
		/// <summary>
		/// Only the base centre is exposed as the parametric point.
		/// </summary>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			Math.Point center = this.ShapeOfLower.Center;
			parameter.SetValue(targetName + "Center", center);
		}
		/// <summary>
		/// Maps the requested axis onto one of the cube's own axes (X = Vector, Y = YVector, Z =
		/// Normal) through GetNearAxis. It then reports the matching size: Width, Height or Depth.
		/// Any other result writes nothing.
		/// </summary>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			var vectorAxis = new Math.Point[3];
			vectorAxis[0] = ShapeOfLower.Vector;
			vectorAxis[1] = ShapeOfLower.YVector;
			vectorAxis[2] = ShapeOfLower.Normal;
			ParameterAxis slideAxis = GetNearAxis(axis, vectorBaseAxis, vectorAxis);
			switch (slideAxis)
			{
				case ParameterAxis.X:
					double width = ShapeOfLower.Width;
					parameter.SetValue(targetName + "Width", width);
					break;
				case ParameterAxis.Y:
					double height = ShapeOfLower.Height;
					parameter.SetValue(targetName + "Height", height);
					break;
				case ParameterAxis.Z:
					double depth = Depth;
					parameter.SetValue(targetName + "Depth", depth);
					break;
			}
		}

		/// <summary>
		/// Overrides that expose the pen, hatch and colour fields to Primitive callers.
		/// </summary>
		public override short GetPenColor() => this.PenColor;
		public override short GetPenWidth() => this.PenWidth;
		public override short GetPenPattern() => this.PenPattern;
		public override short GetHatchStyle() => this.HatchStyle;
		public override float GetHatchPitch() => this.HatchPitch;
		public override short GetHatchWidth() => this.HatchWidth;
		public override uint GetCGColor() => this.CGColor;

		public override void SetPenColor(short penColor) => this.PenColor = penColor;
		public override void SetPenWidth(short penWidth) => this.PenWidth = penWidth;
		public override void SetPenPattern(short penPattern) => this.PenPattern = penPattern;
		public override void SetHatchStyle(short hatchStyle) => this.HatchStyle = hatchStyle;
		public override void SetHatchPitch(float hatchPitch) => this.HatchPitch = hatchPitch;
		public override void SetHatchWidth(short hatchWidth) => this.HatchWidth = hatchWidth;
		public override void SetCGColor(uint cgColor) => this.CGColor = cgColor;

		/// <summary>
		/// Always reports the cube as a swept shape.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsIfcSweptShape()
		{
			return true;
		}

		/// <summary>
		/// A cube with Width, Height or Depth below 0.1 counts as a surface-model shape. For
		/// example, Width 0.05 gives true even when the other sizes are large.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsIfcSurfaceModelShape()
		{
			if (this.ShapeOfLower.Width < 0.1
				|| this.ShapeOfLower.Height < 0.1
				|| this.Depth < 0.1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The base centre serves as the reference point.
		/// </summary>
		public override Math.Point GetBasePoint()
		{
			return this.ShapeOfLower.Center;
		}

		/// <summary>
		/// Two cubes are near when base centre, Normal, Vector, Width, Height and Depth all match
		/// within epsilon. Face flags and pens are not compared, and any non-Cube gives false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			if (!(primitive is Cube cube))
			{
				return false;
			}
			if (!this.ShapeOfLower.Center.IsNear(cube.ShapeOfLower.Center, epsilon)) return false;
			if (!this.ShapeOfLower.Normal.IsNear(cube.ShapeOfLower.Normal, epsilon)) return false;
			if (!this.ShapeOfLower.Vector.IsNear(cube.ShapeOfLower.Vector, epsilon)) return false;
			if (!Calc.IsNearValue(this.ShapeOfLower.Width, cube.ShapeOfLower.Width, epsilon)) return false;
			if (!Calc.IsNearValue(this.ShapeOfLower.Height, cube.ShapeOfLower.Height, epsilon)) return false;
			if (!Calc.IsNearValue(this.Depth, cube.Depth, epsilon)) return false;
			return true;
		}
	}
}
