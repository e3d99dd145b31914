/*
 * Models a triangular prism: a lower triangle swept along its own Normal by Depth, with the upper
 * triangle rebuilt from those two on every read. The drawing, hidden-line and 2D explosion paths
 * all start from the same six corners (three lower, then three upper). They also share a five-bit
 * facing mask, so only faces whose normal has Z of at least 0.001 are hatched, painted or drawn as
 * visible edges. Shading builds its own per-face vertices from the same geometry. Five hide flags
 * remove single faces and the edges they bound in every path. Move, Rotate, Scale and Reverse
 * change only the lower triangle, plus Depth for Scale.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives;

/// <summary>
/// Style and geometry are public fields that Copy, Read, Write, GetParameter and SetParameter each
/// list one by one, so a new field must be added to all of them to survive cloning, saving and
/// parameter editing.
/// </summary>
[Serializable]
public class TrianglePrism : Primitive
{
	/// <summary>
	/// PenColor is a palette index: Read checks it with Application.Colors.IsEnableIndex when
	/// deriving CGColor, and every edge, hatch, hidden-line and fill item reuses it.
	/// </summary>
	public short PenColor;

	public short PenWidth;

	public short PenPattern;

	/// <summary>
	/// Zero means no hatch; any other value is looked up together with HatchPitch through
	/// Application.HatchStyles, and a null result from that lookup also yields no hatch.
	/// </summary>
	public short HatchStyle;

	public float HatchPitch;

	/// <summary>
	/// Not used directly as a pen width; it passes through Primitive.GetDrawingHatchPenWidth
	/// together with the resolved hatch style.
	/// </summary>
	public short HatchWidth;

	/// <summary>
	/// Packed colour handed to shading items; Read derives it from the PenColor palette entry when
	/// its key cannot be read.
	/// </summary>
	public uint CGColor;

	/// <summary>
	/// The only stored geometry besides Depth; the upper triangle, the six corners, the mesh and
	/// the bounding box are all derived from it when needed.
	/// </summary>
	public Triangle ShapeOfLower;

	/// <summary>
	/// Offset of the upper triangle from the lower one along ShapeOfLower.Normal; Scale multiplies
	/// it, the other transforms leave it unchanged.
	/// </summary>
	public double Depth;

	/// <summary>
	/// Each hide flag removes one face (its fill, hatch and shading triangle) and drops every edge
	/// that face bounds from the visible set; cap edge i (corners i to i+1) belongs to side i.
	/// </summary>
	public bool HideShapeOfLower;

	public bool HideShapeOfUpper;

	public bool HideShapeOfSide0;

	public bool HideShapeOfSide1;

	public bool HideShapeOfSide2;

	/// <summary>
	/// Only the base point is shifted, by Normal * Depth; e.g. Normal (0,0,1) with Depth 5 places
	/// the upper triangle 5 above the lower one in Z.
	/// </summary>
	public Triangle ShapeOfUpper
	{
		get
		{
			Triangle shapeOfLower = ShapeOfLower;
			shapeOfLower.BasePoint += ShapeOfLower.Normal * Depth;
			return shapeOfLower;
		}
	}

	/// <summary>
	/// Length0..Length2 are corner-to-corner distances of the lower triangle: corners 0 to 1, 1 to
	/// 2 and 2 to 0.
	/// </summary>
	public double Length0
	{
		get
		{
			double result = ShapeOfLower.get_Edge(0).Distance(ShapeOfLower.get_Edge(1));
			GC.KeepAlive(this);
			return result;
		}
	}

	public double Length1
	{
		get
		{
			double result = ShapeOfLower.get_Edge(1).Distance(ShapeOfLower.get_Edge(2));
			GC.KeepAlive(this);
			return result;
		}
	}

	public double Length2
	{
		get
		{
			double result = ShapeOfLower.get_Edge(2).Distance(ShapeOfLower.get_Edge(0));
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// Reported as 3D regardless of the value of Depth, including zero.
	/// </summary>
	public override bool Is2D => false;

	/// <summary>
	/// Routes each of the nine edges to one of two sinks. An edge goes to showItem only when
	/// neither face it bounds is hidden and at least one of them has its facing bit; the masks pair
	/// faces, e.g. 5 = lower (1) + side 0 (4) for edge 0-1, 0x14 = side 0 + side 2 for vertical
	/// edge 0-3. Otherwise the edge goes to hideItem, so edges of hidden faces and edges of back
	/// faces both land there. Either sink may be null; with a null hideItem only visible edges are
	/// emitted.
	/// </summary>
	private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, PointArray points, byte direction)
	{
		// For the lower edges the hidden copy is skipped when the mask is exactly 2, i.e. only the
		// upper cap has its bit and no side does; Normal (0,0,1) gives that mask because every
		// side test yields 0.
		if (!HideShapeOfLower && !HideShapeOfSide0 && (direction & 5u) != 0)
		{
			if (showItem != null)
			{
				showItem.AddLine(points[0], points[1]);
			}
		}
		else if (direction != 2 && hideItem != null)
		{
			hideItem.AddLine(points[0], points[1]);
		}
		if (!HideShapeOfLower && !HideShapeOfSide1 && (direction & 9u) != 0)
		{
			if (showItem != null)
			{
				showItem.AddLine(points[1], points[2]);
			}
		}
		else if (direction != 2 && hideItem != null)
		{
			hideItem.AddLine(points[1], points[2]);
		}
		if (!HideShapeOfLower && !HideShapeOfSide2 && (direction & 0x11u) != 0)
		{
			if (showItem != null)
			{
				showItem.AddLine(points[2], points[0]);
			}
		}
		else if (direction != 2 && hideItem != null)
		{
			hideItem.AddLine(points[2], points[0]);
		}
		// Upper edges mirror the lower ones; their hidden copy is skipped when the mask is exactly
		// 1, e.g. Normal (0,0,-1).
		if (!HideShapeOfUpper && !HideShapeOfSide0 && (direction & 6u) != 0)
		{
			if (showItem != null)
			{
				showItem.AddLine(points[3], points[4]);
			}
		}
		else if (direction != 1 && hideItem != null)
		{
			hideItem.AddLine(points[3], points[4]);
		}
		if (!HideShapeOfUpper && !HideShapeOfSide1 && (direction & 0xAu) != 0)
		{
			if (showItem != null)
			{
				showItem.AddLine(points[4], points[5]);
			}
		}
		else if (direction != 1 && hideItem != null)
		{
			hideItem.AddLine(points[4], points[5]);
		}
		if (!HideShapeOfUpper && !HideShapeOfSide2 && (direction & 0x12u) != 0)
		{
			if (showItem != null)
			{
				showItem.AddLine(points[5], points[3]);
			}
		}
		else if (direction != 1 && hideItem != null)
		{
			hideItem.AddLine(points[5], points[3]);
		}
		// Vertical edges join corner i to corner i+3; their hidden copy is skipped for both
		// single-cap masks 1 and 2.
		if (!HideShapeOfSide0 && !HideShapeOfSide2 && (direction & 0x14u) != 0)
		{
			if (showItem != null)
			{
				showItem.AddLine(points[0], points[3]);
			}
		}
		else if (direction != 1 && direction != 2 && hideItem != null)
		{
			hideItem.AddLine(points[0], points[3]);
		}
		if (!HideShapeOfSide0 && !HideShapeOfSide1 && (direction & 0xCu) != 0)
		{
			if (showItem != null)
			{
				showItem.AddLine(points[1], points[4]);
			}
		}
		else if (direction != 1 && direction != 2 && hideItem != null)
		{
			hideItem.AddLine(points[1], points[4]);
		}
		if (!HideShapeOfSide1 && !HideShapeOfSide2 && (direction & 0x18u) != 0)
		{
			if (showItem != null)
			{
				showItem.AddLine(points[2], points[5]);
			}
		}
		else if (direction != 1 && direction != 2 && hideItem != null)
		{
			hideItem.AddLine(points[2], points[5]);
		}
	}

	/// <summary>
	/// Builds the facing mask: bit 1 lower, 2 upper, 4/8/0x10 sides 0/1/2. The lower cap's bit is
	/// set when Normal.Z is at most -0.001, because that cap's normal is -Normal; if |Normal.Z| is
	/// under 0.001, neither cap bit is set. Each side tests the Z component of edge direction ×
	/// Normal (negated when Clockwise) against 0.001. Example: counter-clockwise, Normal (0,1,0),
	/// edge 0→1 along (1,0,0): 1·1 − 0·0 = 1, so bit 4 is set and neither cap bit is.
	/// </summary>
	private byte GetDirectionFlag(Triangle shapeOfLower, PointArray points)
	{
		byte b = 0;
		bool clockwise = shapeOfLower.Clockwise;
		double viewZ = shapeOfLower.Normal.Z;
		if (viewZ <= -0.001)
		{
			b = 1;
		}
		else if (viewZ >= 0.001)
		{
			b = 2;
		}
		Math.Point point = new Math.Point();
		// Only the X and Y of the unit edge direction enter the test, since it is the Z component
		// of a cross product; this is the same side normal the shading builds.
		point = points[1] - points[0];
		point.Normalize();
		viewZ = ((!clockwise) ? (shapeOfLower.Normal.Y * point.X - shapeOfLower.Normal.X * point.Y) : (shapeOfLower.Normal.X * point.Y - shapeOfLower.Normal.Y * point.X));
		if (viewZ >= 0.001)
		{
			b |= 4;
		}
		point = points[2] - points[1];
		point.Normalize();
		viewZ = ((!clockwise) ? (shapeOfLower.Normal.Y * point.X - shapeOfLower.Normal.X * point.Y) : (shapeOfLower.Normal.X * point.Y - shapeOfLower.Normal.Y * point.X));
		if (viewZ >= 0.001)
		{
			b |= 8;
		}
		point = points[0] - points[2];
		point.Normalize();
		viewZ = ((!clockwise) ? (shapeOfLower.Normal.Y * point.X - shapeOfLower.Normal.X * point.Y) : (shapeOfLower.Normal.X * point.Y - shapeOfLower.Normal.Y * point.X));
		if (viewZ >= 0.001)
		{
			b |= 0x10;
		}
		return b;
	}

	/// <summary>
	/// Fixed corner order that every caller indexes into: 0..2 are the lower corners, 3..5 the same
	/// corners shifted by Normal * depth. Depth comes in as a parameter so callers can pass a
	/// scaled value alongside a transformed triangle.
	/// </summary>
	private PointArray GetPoints(Triangle shapeOfLower, double depth)
	{
		PointArray pointArray = new PointArray();
		Math.Point point = shapeOfLower.Normal * depth;
		pointArray.Add(shapeOfLower.get_Edge(0));
		pointArray.Add(shapeOfLower.get_Edge(1));
		pointArray.Add(shapeOfLower.get_Edge(2));
		pointArray.Add(pointArray[0] + point);
		pointArray.Add(pointArray[1] + point);
		pointArray.Add(pointArray[2] + point);
		return pointArray;
	}

	/// <summary>
	/// Ignores divideSetting and every hide flag, returning the whole closed prism in model
	/// coordinates.
	/// </summary>
	public override Math.Mesh CreateMesh(DivideSetting divideSetting)
	{
		Triangle shapeOfUpper = ShapeOfUpper;
		return CreateMesh(ShapeOfLower, shapeOfUpper, hideShapeOfLower: false, hideShapeOfUpper: false, hideShapeOfSide0: false, hideShapeOfSide1: false, hideShapeOfSide2: false);
	}

	/// <summary>
	/// Vertex order is the reverse of GetPoints: 0..2 are upper corners, 3..5 lower. Flags 1..3 are
	/// upper edges 0-1, 1-2 and 2-0; flags 4, 6 and 8 are the matching lower edges; flags 7, 9 and
	/// 5 are the vertical edges at corners 0, 1 and 2. Triangles are added with four indices, the
	/// last repeating the first.
	/// </summary>
	public static Math.Mesh CreateMesh(Triangle shapeOfLower, Triangle shapeOfUpper, bool hideShapeOfLower, bool hideShapeOfUpper, bool hideShapeOfSide0, bool hideShapeOfSide1, bool hideShapeOfSide2)
	{
		bool clockwise = shapeOfLower.Clockwise;
		Math.Mesh mesh = new Math.Mesh();
		Math.Mesh.FaceEdgeFlags faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Drawing;
		Math.Mesh.FaceEdgeFlags faceEdgeFlags2 = Math.Mesh.FaceEdgeFlags.Drawing;
		Math.Mesh.FaceEdgeFlags faceEdgeFlags3 = Math.Mesh.FaceEdgeFlags.Drawing;
		Math.Mesh.FaceEdgeFlags faceEdgeFlags4 = Math.Mesh.FaceEdgeFlags.Drawing;
		Math.Mesh.FaceEdgeFlags faceEdgeFlags5 = Math.Mesh.FaceEdgeFlags.Drawing;
		Math.Mesh.FaceEdgeFlags faceEdgeFlags6 = Math.Mesh.FaceEdgeFlags.Drawing;
		Math.Mesh.FaceEdgeFlags faceEdgeFlags7 = Math.Mesh.FaceEdgeFlags.Drawing;
		Math.Mesh.FaceEdgeFlags faceEdgeFlags8 = Math.Mesh.FaceEdgeFlags.Drawing;
		Math.Mesh.FaceEdgeFlags faceEdgeFlags9 = Math.Mesh.FaceEdgeFlags.Drawing;
		// A shared edge becomes Hiding if either adjacent face is hidden, because each face's
		// block sets all of its edges and nothing resets them afterwards.
		if (hideShapeOfLower)
		{
			faceEdgeFlags4 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags6 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags8 = Math.Mesh.FaceEdgeFlags.Hiding;
		}
		if (hideShapeOfUpper)
		{
			faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags2 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags3 = Math.Mesh.FaceEdgeFlags.Hiding;
		}
		if (hideShapeOfSide0)
		{
			faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags4 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags7 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags9 = Math.Mesh.FaceEdgeFlags.Hiding;
		}
		if (hideShapeOfSide1)
		{
			faceEdgeFlags2 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags6 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags9 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags5 = Math.Mesh.FaceEdgeFlags.Hiding;
		}
		if (hideShapeOfSide2)
		{
			faceEdgeFlags3 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags8 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags7 = Math.Mesh.FaceEdgeFlags.Hiding;
			faceEdgeFlags5 = Math.Mesh.FaceEdgeFlags.Hiding;
		}
		// Winding flips with Clockwise: both branches add the same five faces with opposite vertex
		// order. The edge flags are permuted so each flag stays with its edge, e.g. clockwise
		// upper 0,2,1 takes flags 3,2,1.
		mesh.AddVertex(shapeOfUpper.get_Edge(0));
		mesh.AddVertex(shapeOfUpper.get_Edge(1));
		mesh.AddVertex(shapeOfUpper.get_Edge(2));
		if (!clockwise)
		{
			mesh.AddFace(0, 1, 2, 0, faceEdgeFlags, faceEdgeFlags2, faceEdgeFlags3);
		}
		else
		{
			mesh.AddFace(0, 2, 1, 0, faceEdgeFlags3, faceEdgeFlags2, faceEdgeFlags);
		}
		mesh.AddVertex(shapeOfLower.get_Edge(0));
		mesh.AddVertex(shapeOfLower.get_Edge(1));
		mesh.AddVertex(shapeOfLower.get_Edge(2));
		if (!clockwise)
		{
			mesh.AddFace(3, 5, 4, 3, faceEdgeFlags8, faceEdgeFlags6, faceEdgeFlags4);
		}
		else
		{
			// The clockwise branch adds the lower face and all three sides here, then returns, so
			// the side faces below run only in the counter-clockwise case.
			mesh.AddFace(3, 4, 5, 3, faceEdgeFlags4, faceEdgeFlags6, faceEdgeFlags8);
			mesh.AddFace(0, 1, 4, 3, faceEdgeFlags, faceEdgeFlags9, faceEdgeFlags4, faceEdgeFlags7);
			mesh.AddFace(1, 2, 5, 4, faceEdgeFlags2, faceEdgeFlags5, faceEdgeFlags6, faceEdgeFlags9);
			mesh.AddFace(2, 0, 3, 5, faceEdgeFlags3, faceEdgeFlags7, faceEdgeFlags8, faceEdgeFlags5);
			return mesh;
		}
		// Each counter-clockwise side quad reverses its clockwise counterpart, e.g. (1,0,3,4)
		// against (0,1,4,3).
		mesh.AddFace(1, 0, 3, 4, faceEdgeFlags, faceEdgeFlags7, faceEdgeFlags4, faceEdgeFlags9);
		mesh.AddFace(2, 1, 4, 5, faceEdgeFlags2, faceEdgeFlags9, faceEdgeFlags6, faceEdgeFlags5);
		mesh.AddFace(0, 2, 5, 3, faceEdgeFlags3, faceEdgeFlags5, faceEdgeFlags8, faceEdgeFlags7);
		return mesh;
	}

	/// <summary>
	/// Filled entirely through Copy, so any field Copy omits is missing from the clone.
	/// </summary>
	public override Primitive Clone()
	{
		TrianglePrism trianglePrism = new TrianglePrism();
		trianglePrism.Copy(this);
		return trianglePrism;
	}

	public override void Copy(Primitive sourcePrimitive)
	{
		base.Copy(sourcePrimitive);
		// For a source of another type, only the base state is copied and this prism's own fields
		// keep their values.
		if (sourcePrimitive is TrianglePrism trianglePrism)
		{
			PenColor = trianglePrism.PenColor;
			PenWidth = trianglePrism.PenWidth;
			PenPattern = trianglePrism.PenPattern;
			HatchStyle = trianglePrism.HatchStyle;
			HatchPitch = trianglePrism.HatchPitch;
			HatchWidth = trianglePrism.HatchWidth;
			CGColor = trianglePrism.CGColor;
			ShapeOfLower = trianglePrism.ShapeOfLower;
			Depth = trianglePrism.Depth;
			HideShapeOfLower = trianglePrism.HideShapeOfLower;
			HideShapeOfUpper = trianglePrism.HideShapeOfUpper;
			HideShapeOfSide0 = trianglePrism.HideShapeOfSide0;
			HideShapeOfSide1 = trianglePrism.HideShapeOfSide1;
			HideShapeOfSide2 = trianglePrism.HideShapeOfSide2;
		}
	}

	public override void Read(DictionaryReader reader, string key)
	{
		base.Read(reader, key);
		// All keys are key + field name, the same keys Write uses; res receives the packed hide
		// flags.
		byte res = 0;
		reader.ReadInt16(key + "PenColor", ref PenColor);
		reader.ReadInt16(key + "PenWidth", ref PenWidth);
		reader.ReadInt16(key + "PenPattern", ref PenPattern);
		reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
		reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
		reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
		// If the CGColor key cannot be read, the colour comes from PenColor: the palette entry's
		// ARGB when the index is valid, otherwise 0.
		if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
		{
			int penColor = PenColor;
			if (Application.Colors.IsEnableIndex(penColor))
			{
				int penColor2 = PenColor;
				CGColor = (uint)Application.Colors[penColor2].Color.ToArgb();
			}
			else
			{
				CGColor = 0u;
			}
		}
		// The triangle is stored through its defining values only: base point, normal, vector and
		// the two offset pairs.
		reader.ReadPoint(key + "BasePoint", ref ShapeOfLower.BasePoint);
		reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
		reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
		reader.ReadDouble(key + "OffsetX2", ref ShapeOfLower.OffsetX2);
		reader.ReadDouble(key + "OffsetY2", ref ShapeOfLower.OffsetY2);
		reader.ReadDouble(key + "OffsetX3", ref ShapeOfLower.OffsetX3);
		reader.ReadDouble(key + "OffsetY3", ref ShapeOfLower.OffsetY3);
		reader.ReadDouble(key + "Depth", ref Depth);
		// The five hide flags are packed into one byte: bit 0 lower, bit 1 upper, bits 2..4 sides
		// 0..2; e.g. 0x0C hides sides 0 and 1.
		reader.ReadByte(key + "HideShapeBits", ref res);
		bool isHidden = (res & 1) != 0;
		HideShapeOfLower = isHidden;
		isHidden = ((res & 2) >> 1 != 0);
		HideShapeOfUpper = isHidden;
		isHidden = ((res & 4) >> 2 != 0);
		HideShapeOfSide0 = isHidden;
		isHidden = ((res & 8) >> 3 != 0);
		HideShapeOfSide1 = isHidden;
		isHidden = ((res & 0x10) >> 4 != 0);
		HideShapeOfSide2 = isHidden;
	}

	public override void Write(DictionaryWriter writer, string key)
	{
		base.Write(writer, key);
		// Same bit layout that Read unpacks; e.g. upper and side 2 hidden gives 2 | 0x10 = 0x12.
		byte b = (byte)(HideShapeOfLower ? 1 : 0);
		if (HideShapeOfUpper)
		{
			b |= 2;
		}
		if (HideShapeOfSide0)
		{
			b |= 4;
		}
		if (HideShapeOfSide1)
		{
			b |= 8;
		}
		if (HideShapeOfSide2)
		{
			b |= 0x10;
		}
		short shortValue = PenColor;
		writer.WriteInt16(key + "PenColor", shortValue);
		shortValue = PenWidth;
		writer.WriteInt16(key + "PenWidth", shortValue);
		shortValue = PenPattern;
		writer.WriteInt16(key + "PenPattern", shortValue);
		shortValue = HatchStyle;
		writer.WriteInt16(key + "HatchStyle", shortValue);
		float hatchPitch = HatchPitch;
		writer.WriteSingle(key + "HatchPitch", hatchPitch);
		shortValue = HatchWidth;
		writer.WriteInt16(key + "HatchWidth", shortValue);
		uint colorValue = CGColor;
		writer.WriteUInt32(key + "CGColor", colorValue);
		writer.WritePoint(key + "BasePoint", ShapeOfLower.BasePoint);
		writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
		writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
		double offsetX = ShapeOfLower.OffsetX2;
		writer.WriteDouble(key + "OffsetX2", offsetX);
		double offsetY = ShapeOfLower.OffsetY2;
		writer.WriteDouble(key + "OffsetY2", offsetY);
		double offsetX2 = ShapeOfLower.OffsetX3;
		writer.WriteDouble(key + "OffsetX3", offsetX2);
		double offsetY2 = ShapeOfLower.OffsetY3;
		writer.WriteDouble(key + "OffsetY3", offsetY2);
		double depth = Depth;
		writer.WriteDouble(key + "Depth", depth);
		writer.WriteByte(key + "HideShapeBits", b);
	}

	/// <summary>
	/// Draws in surface coordinates: the lower triangle goes through the surface matrix and then
	/// its scale, and Depth is multiplied by the same scale so the height keeps its proportion. The
	/// facing mask comes from these transformed corners. Without a surface, model coordinates are
	/// used unchanged.
	/// </summary>
	public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
	{
		Triangle shapeOfLower = ShapeOfLower;
		double depth = Depth;
		if (drawingSurface != null)
		{
			shapeOfLower *= drawingSurface.TransformMatrix;
			shapeOfLower *= drawingSurface.TransformScale;
			depth = drawingSurface.TransformScale * depth;
		}
		PointArray points = GetPoints(shapeOfLower, depth);
		byte directionFlag = GetDirectionFlag(shapeOfLower, points);
		GdiItem gdiItem = null;
		GdiItem gdiItem2 = null;
		// The visible-edge item is made only when the show part exists, and then only while the
		// entity's hidden-line pass is unfinished, or HL_NoneHiddenLine is set, or the show part
		// is flagged hidden.
		if (!NoneShowPart && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
		{
			gdiItem = new GdiItem();
			gdiItem.Hide = HideShowPart;
			gdiItem.PenColor = PenColor;
			gdiItem.PenWidth = PenWidth;
			gdiItem.PenPattern = PenPattern;
		}
		// Edges not shown go to an item marked Hide, regardless of the hidden-line state.
		if (!NoneHidePart)
		{
			gdiItem2 = new GdiItem();
			gdiItem2.Hide = true;
			gdiItem2.PenColor = PenColor;
			gdiItem2.PenWidth = PenWidth;
			gdiItem2.PenPattern = PenPattern;
		}
		// AddDrawItemTo accepts either item as null, so a single call serves both.
		if (gdiItem != null || gdiItem2 != null)
		{
			AddDrawItemTo(gdiItem, gdiItem2, points, directionFlag);
			if (gdiItem != null)
			{
				drawEntity.AddGdiItem(gdiItem);
			}
			if (gdiItem2 != null)
			{
				drawEntity.AddGdiItem(gdiItem2);
			}
		}
		// Hatching uses the same gating as the visible-edge item and covers only faces with their
		// facing bit and no hide flag. Triangles are closed by repeating the first corner; a side
		// runs along its lower edge and back along its upper edge, e.g. side 0 is 0,1,4,3.
		if (!NoneShowPart && HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
		{
			// A null style from the lookup drops the hatch without any other effect.
			HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
			if (hatchStyle != null)
			{
				GdiItem obj = new GdiItem
				{
					Hide = HideShowPart,
					PenColor = PenColor,
					PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, HatchWidth),
					PenPattern = 1
				};
				if ((directionFlag & 1u) != 0 && !HideShapeOfLower)
				{
					obj.AddHatch(points[0], points[1], points[2], points[0], hatchStyle);
				}
				if ((directionFlag & 2u) != 0 && !HideShapeOfUpper)
				{
					obj.AddHatch(points[3], points[4], points[5], points[3], hatchStyle);
				}
				if ((directionFlag & 4u) != 0 && !HideShapeOfSide0)
				{
					obj.AddHatch(points[0], points[1], points[4], points[3], hatchStyle);
				}
				if ((directionFlag & 8u) != 0 && !HideShapeOfSide1)
				{
					obj.AddHatch(points[1], points[2], points[5], points[4], hatchStyle);
				}
				if ((directionFlag & 0x10u) != 0 && !HideShapeOfSide2)
				{
					obj.AddHatch(points[2], points[0], points[3], points[5], hatchStyle);
				}
				drawEntity.AddGdiItem(obj);
			}
		}
		// The fill is skipped unless ShowPaint is set and the entity allows painting; its polygons
		// are the same faces the hatch uses.
		if (!ShowPaint || drawEntity.NonePaint)
		{
			return;
		}
		FillItem fillItem = new FillItem();
		fillItem.PenColor = PenColor;
		fillItem.Alpha = AlphaPaint;
		fillItem.Always = AlwaysPaint;
		if ((directionFlag & 1u) != 0 && !HideShapeOfLower)
		{
			fillItem.AddPolyline(points[0], points[1], points[2], points[0]);
		}
		if ((directionFlag & 2u) != 0 && !HideShapeOfUpper)
		{
			fillItem.AddPolyline(points[3], points[4], points[5], points[3]);
		}
		if ((directionFlag & 4u) != 0 && !HideShapeOfSide0)
		{
			fillItem.AddPolyline(points[0], points[1], points[4], points[3]);
		}
		if ((directionFlag & 8u) != 0 && !HideShapeOfSide1)
		{
			fillItem.AddPolyline(points[1], points[2], points[5], points[4]);
		}
		if ((directionFlag & 0x10u) != 0 && !HideShapeOfSide2)
		{
			fillItem.AddPolyline(points[2], points[0], points[3], points[5]);
		}
		drawEntity.AddFillItem(fillItem);
	}

	/// <summary>
	/// Feeds the hidden-line stage two kinds of data: edge and hatch lines, only while the show
	/// part is visible and the pass is pending, and a mesh built with the hide flags, which is
	/// always added. The upper triangle is transformed on its own here, while depth is scaled for
	/// the corner list.
	/// </summary>
	public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
	{
		Triangle triangle = ShapeOfLower;
		Triangle triangle2 = ShapeOfUpper;
		double depth = Depth;
		if (drawingSurface != null)
		{
			triangle *= drawingSurface.TransformMatrix;
			triangle *= drawingSurface.TransformScale;
			triangle2 *= drawingSurface.TransformMatrix;
			triangle2 *= drawingSurface.TransformScale;
			depth = drawingSurface.TransformScale * depth;
		}
		HiddenEntityItem obj = new HiddenEntityItem
		{
			HiddenLineInEntity = !HL_NotHiddenInEntity,
			Insulation = InsulationMesh,
			CrossLinePenColor = PenColor,
			CrossLinePenWidth = PenWidth,
			CrossLinePenPattern = PenPattern
		};
		// Passing null as hideItem keeps only the visible edges in hiddenLine.
		if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
		{
			PointArray points = GetPoints(triangle, depth);
			byte directionFlag = GetDirectionFlag(triangle, points);
			HiddenLine hiddenLine = new HiddenLine();
			hiddenLine.PenColor = PenColor;
			hiddenLine.PenWidth = PenWidth;
			hiddenLine.PenPattern = PenPattern;
			AddDrawItemTo(hiddenLine, null, points, directionFlag);
			obj.HiddenLines.Add(hiddenLine);
			short hatchStyleNo = HatchStyle;
			if (hatchStyleNo != 0)
			{
				float hatchPitch = HatchPitch;
				HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleNo, hatchPitch);
				if (hatchStyle != null)
				{
					HiddenLine hiddenLine2 = new HiddenLine();
					hiddenLine2.PenColor = PenColor;
					hiddenLine2.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
					hiddenLine2.PenPattern = 1;
					if ((directionFlag & 1u) != 0 && !HideShapeOfLower)
					{
						hiddenLine2.AddHatch(points[0], points[1], points[2], points[0], hatchStyle);
					}
					if ((directionFlag & 2u) != 0 && !HideShapeOfUpper)
					{
						hiddenLine2.AddHatch(points[3], points[4], points[5], points[3], hatchStyle);
					}
					if ((directionFlag & 4u) != 0 && !HideShapeOfSide0)
					{
						hiddenLine2.AddHatch(points[0], points[1], points[4], points[3], hatchStyle);
					}
					if ((directionFlag & 8u) != 0 && !HideShapeOfSide1)
					{
						hiddenLine2.AddHatch(points[1], points[2], points[5], points[4], hatchStyle);
					}
					if ((directionFlag & 0x10u) != 0 && !HideShapeOfSide2)
					{
						hiddenLine2.AddHatch(points[2], points[0], points[3], points[5], hatchStyle);
					}
					obj.HiddenLines.Add(hiddenLine2);
				}
			}
		}
		// The hide flags become Hiding edges in the mesh, then back faces and unused vertices are
		// removed. This one instance is added to every mesh list below, so all of those lists
		// share it.
		Math.Mesh mesh = CreateMesh(triangle, triangle2, HideShapeOfLower, HideShapeOfUpper, HideShapeOfSide0, HideShapeOfSide1, HideShapeOfSide2);
		mesh.DeleteBackFace();
		mesh.PurgeVertex();
		if (!HL_NoneHideMesh)
		{
			obj.HideMeshes.Add(mesh);
			// Gap strips are built only when the entity gap is positive. Every face was added with
			// four indices, so four edges are walked with wrap-around; for a triangle the last
			// edge runs from its first corner back to itself. Each edge for which Line.GetGapRange
			// succeeds adds one four-point face to mesh2.
			if (!HL_NoneGapHideMesh && hiddenEntity.Gap > 0f)
			{
				PointF[] array = new PointF[4];
				Math.Mesh mesh2 = new Math.Mesh();
				int count = mesh.Faces.Count;
				for (int i = 0; i < count; i++)
				{
					Math.Mesh.Face face = mesh.Faces[i];
					for (int j = 0; j < 4; j++)
					{
						Math.Mesh.Vertex[] vertexs = face.Vertexs;
						if (Line.GetGapRange(vertexs[j].Point, vertexs[(j + 1) % 4].Point, hiddenEntity.Gap, array))
						{
							mesh2.AddVertexAndFace(array);
						}
					}
				}
				// The gap list receives both the main mesh and the strip mesh.
				obj.GapHideMeshes.Add(mesh);
				obj.GapHideMeshes.Add(mesh2);
			}
		}
		if (!HL_NoneCrossLineMesh)
		{
			obj.CrossLineMeshes.Add(mesh);
		}
		if (!HL_NoneHideMeshInEntity)
		{
			obj.HideMeshesInEntity.Add(mesh);
		}
		if (!HL_NoneCrossLineMeshInEntity)
		{
			obj.CrossLineMeshesInEntity.Add(mesh);
		}
		hiddenEntity.Add(obj);
	}

	/// <summary>
	/// Shading vertices are grouped by the face they belong to. Indices 0..2 are the lower corners
	/// with the downward normal, and 3..5 are the upper corners with the upward normal. Each
	/// visible side then appends four vertices with its own flat normal, so edges stay sharp. nextIndex
	/// tracks the next free index, starting at 6.
	/// </summary>
	public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
	{
		// Nothing is shaded when the show part is absent or hidden. Shading uses model coordinates
		// and ignores the facing mask, so every face that is not hidden gets triangles.
		if (NoneShowPart || HideShowPart)
		{
			return;
		}
		ShadingItem shadingItem = new ShadingItem();
		shadingItem.Color = CGColor;
		shadingItem.AlphaType = ShadingAlphaType;
		int nextIndex = 6;
		bool clockwise = ShapeOfLower.Clockwise;
		for (int i = 0; i < 3; i++)
		{
			// Corner vertices are added even when their cap is hidden, because the edge lines
			// below index corners 0..5.
			Math.Point vertex = ShapeOfLower.Normal * -1.0;
			Math.Point vertex2 = ShapeOfLower.get_Edge(i);
			shadingItem.AddVertex(vertex2, vertex);
		}
		if (!HideShapeOfLower)
		{
			if (!clockwise)
			{
				// The lower cap winds opposite to the upper one (2,1,0 against 3,4,5) because its
				// vertex normal is -Normal; the fourth index repeats a corner, as in the mesh.
				shadingItem.AddTriangle(2, 1, 0, 0);
			}
			else
			{
				shadingItem.AddTriangle(2, 0, 1, 1);
			}
		}
		for (int j = 0; j < 3; j++)
		{
			Math.Point vertex3 = ShapeOfUpper.get_Edge(j);
			shadingItem.AddVertex(vertex3, ShapeOfLower.Normal);
		}
		if (!HideShapeOfUpper)
		{
			if (!clockwise)
			{
				shadingItem.AddTriangle(3, 4, 5, 5);
			}
			else
			{
				shadingItem.AddTriangle(3, 5, 4, 4);
			}
		}
		// The side normal is edge unit vector × Normal, negated when Clockwise, which is the same
		// rule GetDirectionFlag tests for this side.
		if (!HideShapeOfSide0)
		{
			Math.Point point = new Math.Point();
			Math.Point point2 = ShapeOfLower.get_Edge(0);
			Math.Point point3 = ShapeOfLower.get_Edge(1) - point2;
			point = Math.Point.Cross(point3.UnitVector(), ShapeOfLower.Normal);
			if (clockwise)
			{
				point *= -1.0;
			}
			Math.Point vertex4 = ShapeOfLower.get_Edge(0);
			shadingItem.AddVertex(vertex4, point);
			Math.Point vertex5 = ShapeOfLower.get_Edge(1);
			shadingItem.AddVertex(vertex5, point);
			Math.Point vertex6 = ShapeOfUpper.get_Edge(1);
			shadingItem.AddVertex(vertex6, point);
			Math.Point vertex7 = ShapeOfUpper.get_Edge(0);
			shadingItem.AddVertex(vertex7, point);
			// Winding flips with Clockwise, as for the caps; vertices run along the lower edge and
			// back along the upper edge, e.g. side 0 is lower 0, lower 1, upper 1, upper 0.
			if (!clockwise)
			{
				shadingItem.AddTriangle((short)nextIndex, (short)(nextIndex + 1), (short)(nextIndex + 2), (short)(nextIndex + 3));
			}
			else
			{
				shadingItem.AddTriangle((short)(nextIndex + 3), (short)(nextIndex + 2), (short)(nextIndex + 1), (short)nextIndex);
			}
			nextIndex += 4;
		}
		if (!HideShapeOfSide1)
		{
			Math.Point point4 = new Math.Point();
			Math.Point point5 = ShapeOfLower.get_Edge(1);
			Math.Point point6 = ShapeOfLower.get_Edge(2) - point5;
			point4 = Math.Point.Cross(point6.UnitVector(), ShapeOfLower.Normal);
			if (clockwise)
			{
				point4 *= -1.0;
			}
			Math.Point vertex8 = ShapeOfLower.get_Edge(1);
			shadingItem.AddVertex(vertex8, point4);
			Math.Point vertex9 = ShapeOfLower.get_Edge(2);
			shadingItem.AddVertex(vertex9, point4);
			Math.Point vertex10 = ShapeOfUpper.get_Edge(2);
			shadingItem.AddVertex(vertex10, point4);
			Math.Point vertex11 = ShapeOfUpper.get_Edge(1);
			shadingItem.AddVertex(vertex11, point4);
			if (!clockwise)
			{
				shadingItem.AddTriangle((short)nextIndex, (short)(nextIndex + 1), (short)(nextIndex + 2), (short)(nextIndex + 3));
			}
			else
			{
				shadingItem.AddTriangle((short)(nextIndex + 3), (short)(nextIndex + 2), (short)(nextIndex + 1), (short)nextIndex);
			}
			nextIndex += 4;
		}
		if (!HideShapeOfSide2)
		{
			Math.Point point7 = new Math.Point();
			Math.Point point8 = ShapeOfLower.get_Edge(2);
			Math.Point point9 = ShapeOfLower.get_Edge(0) - point8;
			point7 = Math.Point.Cross(point9.UnitVector(), ShapeOfLower.Normal);
			if (clockwise)
			{
				point7 *= -1.0;
			}
			Math.Point vertex12 = ShapeOfLower.get_Edge(2);
			shadingItem.AddVertex(vertex12, point7);
			Math.Point vertex13 = ShapeOfLower.get_Edge(0);
			shadingItem.AddVertex(vertex13, point7);
			Math.Point vertex14 = ShapeOfUpper.get_Edge(0);
			shadingItem.AddVertex(vertex14, point7);
			Math.Point vertex15 = ShapeOfUpper.get_Edge(2);
			shadingItem.AddVertex(vertex15, point7);
			if (!clockwise)
			{
				shadingItem.AddTriangle((short)nextIndex, (short)(nextIndex + 1), (short)(nextIndex + 2), (short)(nextIndex + 3));
			}
			else
			{
				shadingItem.AddTriangle((short)(nextIndex + 3), (short)(nextIndex + 2), (short)(nextIndex + 1), (short)nextIndex);
			}
		}
		// Edge lines use only corner indices 0..5 and, as in AddDrawItemTo, an edge is added only
		// when neither face it bounds is hidden; the vertical edges are 0-3, 1-4 and 2-5.
		if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
		{
			if (!HideShapeOfLower)
			{
				if (!HideShapeOfSide0)
				{
					shadingItem.AddLine(0, 1);
				}
				if (!HideShapeOfSide1)
				{
					shadingItem.AddLine(1, 2);
				}
				if (!HideShapeOfSide2)
				{
					shadingItem.AddLine(2, 0);
				}
			}
			if (!HideShapeOfUpper)
			{
				if (!HideShapeOfSide0)
				{
					shadingItem.AddLine(3, 4);
				}
				if (!HideShapeOfSide1)
				{
					shadingItem.AddLine(4, 5);
				}
				if (!HideShapeOfSide2)
				{
					shadingItem.AddLine(5, 3);
				}
			}
			if (!HideShapeOfSide0)
			{
				if (!HideShapeOfSide1)
				{
					shadingItem.AddLine(1, 4);
				}
				if (!HideShapeOfSide2)
				{
					shadingItem.AddLine(0, 3);
				}
			}
			if (!HideShapeOfSide1 && !HideShapeOfSide2)
			{
				shadingItem.AddLine(2, 5);
			}
		}
		shadingEntity.Add(shadingItem);
	}

	/// <summary>
	/// Returns an empty list when the bounding box lies entirely outside the range. Lines, hatches
	/// and paint are first collected through PrimitiveCreator in model coordinates; each result is
	/// then exploded again with no envelope and appended.
	/// </summary>
	public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
	{
		PrimitiveList primitiveList = new PrimitiveList();
		Box boundingBox = GetBoundingBox();
		if (explode2DSettings.Range.Contains3D(boundingBox) == Math.Rectangle.ContainsRes.No)
		{
			return primitiveList;
		}
		PointArray points = GetPoints(ShapeOfLower, Depth);
		byte directionFlag = GetDirectionFlag(ShapeOfLower, points);
		// Edges and hatches are skipped for paint-only output, and after the hidden-line pass has
		// finished unless HL_NoneHiddenLine is set; that flag is copied onto every generated
		// primitive.
		if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
		{
			PrimitiveCreator primitiveCreator = new PrimitiveCreator();
			primitiveCreator.PenColor = PenColor;
			primitiveCreator.PenWidth = PenWidth;
			primitiveCreator.PenPattern = PenPattern;
			AddDrawItemTo(primitiveCreator, null, points, directionFlag);
			foreach (Primitive item in primitiveCreator.List)
			{
				item.HL_NoneHiddenLine = HL_NoneHiddenLine;
				primitiveList.AddRange(item.Explode2D(explode2DSettings, null));
			}
			short hatchStyleNo = HatchStyle;
			if (hatchStyleNo != 0)
			{
				float hatchPitch = HatchPitch;
				HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleNo, hatchPitch);
				if (hatchStyle != null)
				{
					PrimitiveCreator primitiveCreator2 = new PrimitiveCreator();
					primitiveCreator2.PenColor = PenColor;
					primitiveCreator2.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
					primitiveCreator2.PenPattern = 1;
					if ((directionFlag & 1u) != 0 && !HideShapeOfLower)
					{
						primitiveCreator2.AddHatch(points[0], points[1], points[2], points[0], hatchStyle);
					}
					if ((directionFlag & 2u) != 0 && !HideShapeOfUpper)
					{
						primitiveCreator2.AddHatch(points[3], points[4], points[5], points[3], hatchStyle);
					}
					if ((directionFlag & 4u) != 0 && !HideShapeOfSide0)
					{
						primitiveCreator2.AddHatch(points[0], points[1], points[4], points[3], hatchStyle);
					}
					if ((directionFlag & 8u) != 0 && !HideShapeOfSide1)
					{
						primitiveCreator2.AddHatch(points[1], points[2], points[5], points[4], hatchStyle);
					}
					if ((directionFlag & 0x10u) != 0 && !HideShapeOfSide2)
					{
						primitiveCreator2.AddHatch(points[2], points[0], points[3], points[5], hatchStyle);
					}
					foreach (Primitive item2 in primitiveCreator2.List)
					{
						item2.HL_NoneHiddenLine = HL_NoneHiddenLine;
						primitiveList.AddRange(item2.Explode2D(explode2DSettings, null));
					}
				}
			}
		}
		// Ordinary paint is emitted unless NonePaint is set; AlwaysPaint paint ignores NonePaint
		// but is dropped when PaintOnly is set. E.g. NonePaint true, PaintOnly false, AlwaysPaint
		// true gives paint.
		if (ShowPaint && ((!explode2DSettings.NonePaint && !AlwaysPaint) || (!explode2DSettings.PaintOnly && AlwaysPaint)))
		{
			PrimitiveCreator primitiveCreator3 = new PrimitiveCreator();
			primitiveCreator3.PenColor = PenColor;
			primitiveCreator3.AlphaPaint = AlphaPaint;
			primitiveCreator3.AlwaysPaint = AlwaysPaint;
			if ((directionFlag & 1u) != 0 && !HideShapeOfLower)
			{
				primitiveCreator3.AddPaint(points[0], points[1], points[2], points[0]);
			}
			if ((directionFlag & 2u) != 0 && !HideShapeOfUpper)
			{
				primitiveCreator3.AddPaint(points[3], points[4], points[5], points[3]);
			}
			if ((directionFlag & 4u) != 0 && !HideShapeOfSide0)
			{
				primitiveCreator3.AddPaint(points[0], points[1], points[4], points[3]);
			}
			if ((directionFlag & 8u) != 0 && !HideShapeOfSide1)
			{
				primitiveCreator3.AddPaint(points[1], points[2], points[5], points[4]);
			}
			if ((directionFlag & 0x10u) != 0 && !HideShapeOfSide2)
			{
				primitiveCreator3.AddPaint(points[2], points[0], points[3], points[5]);
			}
			foreach (Primitive item3 in primitiveCreator3.List)
			{
				primitiveList.AddRange(item3.Explode2D(explode2DSettings, null));
			}
		}
		return primitiveList;
	}

	/// <summary>
	/// Snap targets per corner index: the lower and upper corner, the midpoints of the lower and
	/// upper edge lines with that index, and the midpoint of the vertical edge, 15 points in all;
	/// the six cap edges follow as lines. Vertical edges are offered only through their midpoints.
	/// </summary>
	public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
	{
		for (int i = 0; i < 3; i++)
		{
			Math.Point point = ShapeOfLower.get_Edge(i);
			searchPoints.AddPrimitivePoint(point, drawingSurface);
			Math.Point point2 = ShapeOfLower.get_EdgeLine(i).Middle;
			searchPoints.AddPrimitivePoint(point2, drawingSurface);
			Math.Point point3 = ShapeOfUpper.get_Edge(i);
			searchPoints.AddPrimitivePoint(point3, drawingSurface);
			Math.Point point4 = ShapeOfUpper.get_EdgeLine(i).Middle;
			searchPoints.AddPrimitivePoint(point4, drawingSurface);
			Math.Point point5 = ShapeOfUpper.get_Edge(i);
			Math.Point point6 = (ShapeOfLower.get_Edge(i) + point5) * 0.5;
			searchPoints.AddPrimitivePoint(point6, drawingSurface);
		}
		for (int j = 0; j < 3; j++)
		{
			ValleLia.Math.Line primitiveLine = ShapeOfLower.get_EdgeLine(j);
			searchPoints.AddPrimitiveLine(primitiveLine, drawingSurface);
			ValleLia.Math.Line primitiveLine2 = ShapeOfUpper.get_EdgeLine(j);
			searchPoints.AddPrimitiveLine(primitiveLine2, drawingSurface);
		}
	}

	/// <summary>
	/// Move, Rotate and Reverse change only the lower triangle; the upper one follows because
	/// ShapeOfUpper is rebuilt from it and Depth on every read.
	/// </summary>
	public override void Move(Math.Point vector)
	{
		ShapeOfLower.Move(vector);
	}

	public override void Rotate(Matrix mat)
	{
		ShapeOfLower.Rotate(mat);
	}

	/// <summary>
	/// Depth is scaled together with the triangle; otherwise scale 2 on a Depth of 5 would leave
	/// the height at 5 while the sides double.
	/// </summary>
	public override void Scale(double scale)
	{
		ShapeOfLower.Scale(scale);
		Depth *= scale;
	}

	public override void Reverse(bool x, bool y, bool z)
	{
		ShapeOfLower.Reverse(x, y, z);
	}

	/// <summary>
	/// Axis-aligned box over the six corners: each corner goes into three arrays sorted by X, Y and
	/// Z, and the first and last entries of each give the extremes.
	/// </summary>
	public override Box GetBoundingBox()
	{
		PointArray pointArray = new PointArray();
		PointArray pointArray2 = new PointArray();
		PointArray pointArray3 = new PointArray();
		for (int i = 0; i < 3; i++)
		{
			Math.Point vertex = ShapeOfLower.get_Edge(i);
			pointArray.AddXSort(vertex);
			Math.Point vertex2 = ShapeOfLower.get_Edge(i);
			pointArray2.AddYSort(vertex2);
			Math.Point vertex3 = ShapeOfLower.get_Edge(i);
			pointArray3.AddZSort(vertex3);
			vertex = ShapeOfUpper.get_Edge(i);
			pointArray.AddXSort(vertex);
			vertex2 = ShapeOfUpper.get_Edge(i);
			pointArray2.AddYSort(vertex2);
			vertex3 = ShapeOfUpper.get_Edge(i);
			pointArray3.AddZSort(vertex3);
		}
		Box result = default(Box);
		Math.Point normal = (result.Normal = Math.Point.ZVector);
		Math.Point vector = (result.Vector = Math.Point.XVector);
		result.Width = System.Math.Abs(pointArray[0].X - pointArray[pointArray.Count - 1].X);
		result.Height = System.Math.Abs(pointArray2[0].Y - pointArray2[pointArray2.Count - 1].Y);
		result.Depth = System.Math.Abs(pointArray3[0].Z - pointArray3[pointArray3.Count - 1].Z);
		// Center X and Y start at corner 0 and add half of each extreme's offset from it, which
		// lands on the midpoint: min X 2, max X 10 and corner X 4 give 4 + (2−4)/2 + (10−4)/2 = 6.
		Math.Point vector2 = Math.Point.XVector * ((pointArray[0].X - ShapeOfLower.get_Edge(0).X) * 0.5);
		result.Center = ShapeOfLower.get_Edge(0) + vector2;
		vector2 = Math.Point.XVector * ((pointArray[pointArray.Count - 1].X - ShapeOfLower.get_Edge(0).X) * 0.5);
		result.Center += vector2;
		vector2 = Math.Point.YVector * ((pointArray2[0].Y - ShapeOfLower.get_Edge(0).Y) * 0.5);
		result.Center += vector2;
		vector2 = Math.Point.YVector * ((pointArray2[pointArray2.Count - 1].Y - ShapeOfLower.get_Edge(0).Y) * 0.5);
		result.Center += vector2;
		// Center Z instead adds the full offset to the first Z entry, so it ends at that Z value
		// and not at the middle.
		vector2 = Math.Point.ZVector * (pointArray3[0].Z - ShapeOfLower.get_Edge(0).Z);
		result.Center += vector2;
		return result;
	}

	/// <summary>
	/// Exposes the values that Write stores, under targetName + field name, but gives the hide
	/// flags as five separate booleans and not as one packed byte.
	/// </summary>
	public override void GetParameter(string targetName, SettingsProvider parameter)
	{
		short value = PenColor;
		parameter.SetValue(targetName + "PenColor", value);
		value = PenWidth;
		parameter.SetValue(targetName + "PenWidth", value);
		value = PenPattern;
		parameter.SetValue(targetName + "PenPattern", value);
		value = HatchStyle;
		parameter.SetValue(targetName + "HatchStyle", value);
		float hatchPitch = HatchPitch;
		parameter.SetValue(targetName + "HatchPitch", hatchPitch);
		value = HatchWidth;
		parameter.SetValue(targetName + "HatchWidth", value);
		uint cGColor = CGColor;
		parameter.SetValue(targetName + "CGColor", cGColor);
		parameter.SetValue(targetName + "Normal", ShapeOfLower.Normal);
		parameter.SetValue(targetName + "Vector", ShapeOfLower.Vector);
		parameter.SetValue(targetName + "BasePoint", ShapeOfLower.BasePoint);
		double depth = Depth;
		parameter.SetValue(targetName + "Depth", depth);
		double offsetX = ShapeOfLower.OffsetX2;
		parameter.SetValue(targetName + "OffsetX2", offsetX);
		double offsetY = ShapeOfLower.OffsetY2;
		parameter.SetValue(targetName + "OffsetY2", offsetY);
		double offsetX2 = ShapeOfLower.OffsetX3;
		parameter.SetValue(targetName + "OffsetX3", offsetX2);
		double offsetY2 = ShapeOfLower.OffsetY3;
		parameter.SetValue(targetName + "OffsetY3", offsetY2);
		bool hideShapeOfLower = HideShapeOfLower;
		parameter.SetValue(targetName + "HideShapeOfLower", hideShapeOfLower);
		bool hideShapeOfUpper = HideShapeOfUpper;
		parameter.SetValue(targetName + "HideShapeOfUpper", hideShapeOfUpper);
		bool hideShapeOfSide = HideShapeOfSide0;
		parameter.SetValue(targetName + "HideShapeOfSide0", hideShapeOfSide);
		hideShapeOfSide = HideShapeOfSide1;
		parameter.SetValue(targetName + "HideShapeOfSide1", hideShapeOfSide);
		hideShapeOfSide = HideShapeOfSide2;
		parameter.SetValue(targetName + "HideShapeOfSide2", hideShapeOfSide);
	}

	/// <summary>
	/// Mirror of GetParameter with the same keys; each value is read straight into its field.
	/// </summary>
	public override void SetParameter(string targetName, SettingsProvider parameter)
	{
		parameter.GetValue(targetName + "PenColor", ref PenColor);
		parameter.GetValue(targetName + "PenWidth", ref PenWidth);
		parameter.GetValue(targetName + "PenPattern", ref PenPattern);
		parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
		parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
		parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
		parameter.GetValue(targetName + "CGColor", ref CGColor);
		parameter.GetValue(targetName + "Normal", ref ShapeOfLower.Normal);
		parameter.GetValue(targetName + "Vector", ref ShapeOfLower.Vector);
		parameter.GetValue(targetName + "BasePoint", ref ShapeOfLower.BasePoint);
		parameter.GetValue(targetName + "Depth", ref Depth);
		parameter.GetValue(targetName + "OffsetX2", ref ShapeOfLower.OffsetX2);
		parameter.GetValue(targetName + "OffsetY2", ref ShapeOfLower.OffsetY2);
		parameter.GetValue(targetName + "OffsetX3", ref ShapeOfLower.OffsetX3);
		parameter.GetValue(targetName + "OffsetY3", ref ShapeOfLower.OffsetY3);
		parameter.GetValue(targetName + "HideShapeOfLower", ref HideShapeOfLower);
		parameter.GetValue(targetName + "HideShapeOfUpper", ref HideShapeOfUpper);
		parameter.GetValue(targetName + "HideShapeOfSide0", ref HideShapeOfSide0);
		parameter.GetValue(targetName + "HideShapeOfSide1", ref HideShapeOfSide1);
		parameter.GetValue(targetName + "HideShapeOfSide2", ref HideShapeOfSide2);
	}

	/// <summary>
	/// Only the lower triangle's base point is offered as a parametric point.
	/// </summary>
	public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
	{
		parameter.SetValue(targetName + "BasePoint", ShapeOfLower.BasePoint);
	}

	/// <summary>
	/// GetNearAxis picks which local axis (Vector, YVector or Normal) lines up with the requested
	/// axis. The matching lengths are then exposed: both X offsets, both Y offsets, or Depth. Any
	/// other result writes nothing.
	/// </summary>
	public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
	{
		Math.Point[] vectorAxis = new Math.Point[3]
		{
			ShapeOfLower.Vector,
			ShapeOfLower.YVector,
			ShapeOfLower.Normal
		};
		switch (GetNearAxis(axis, vectorBaseAxis, vectorAxis))
		{
		case ParameterAxis.X:
		{
			double value2 = ShapeOfLower.OffsetX2;
			parameter.SetValue(targetName + "OffsetX2", value2);
			double value3 = ShapeOfLower.OffsetX3;
			parameter.SetValue(targetName + "OffsetX3", value3);
			break;
		}
		case ParameterAxis.Y:
		{
			double value = ShapeOfLower.OffsetY2;
			parameter.SetValue(targetName + "OffsetY2", value);
			value = ShapeOfLower.OffsetY3;
			parameter.SetValue(targetName + "OffsetY3", value);
			break;
		}
		case ParameterAxis.Z:
		{
			double value4 = Depth;
			parameter.SetValue(targetName + "Depth", value4);
			break;
		}
		}
	}

	/// <summary>
	/// Plain accessors over the style fields, so code that holds a Primitive can read and set them.
	/// </summary>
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

	/// <summary>
	/// The lower triangle's base point; the upper one sits at this point plus Normal * Depth.
	/// </summary>
	public override Math.Point GetBasePoint()
	{
		return ShapeOfLower.BasePoint;
	}

	/// <summary>
	/// Compares geometry only: the other primitive must be a TrianglePrism with a near lower
	/// triangle and a Depth within epsilon; style and hide flags are not compared.
	/// </summary>
	public override bool IsNear(Primitive primitive, double epsilon)
	{
		if (!(primitive is TrianglePrism val))
		{
			return false;
		}
		if (!ShapeOfLower.IsNear(val.ShapeOfLower, epsilon))
		{
			return false;
		}
		if (Calc.IsNearValue(Depth, val.Depth, epsilon))
		{
			return true;
		}
		return false;
	}
}
