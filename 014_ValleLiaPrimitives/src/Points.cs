/*
 * Holds an ordered list of locations that share one pen color, width, pattern and mark type, and
 * acts as a single primitive. Move, rotate, scale, reverse and bounding-box work is passed to the
 * inner point array. Read and Write store the shared attributes, then a count, then one key per
 * point. Drawing, search points and exploding work point by point, and exploding turns each
 * location into a separate Point primitive carrying the shared attributes. Shading builds a small
 * cube at each location and groups the cubes into batched shading items, while the hatch and CG
 * color accessors return zero or do nothing.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	/// <summary>
	/// データクラス : Points
	/// </summary>
	[Serializable]
	public class Points : Primitive
	{
		/// <summary>
		/// The only place the locations are kept. Copy and Read clear and refill this instance's
		/// own array rather than replacing it.
		/// </summary>
		private PointArray pointArray = new PointArray();

		public short PenColor;

		public short PenWidth;

		public short PenPattern;

		public ValleLia.Drawing.PointMark.Type Type;

		public override bool Is2D => true;

		public int Count
		{
			get
			{
				int pointCount = pointArray.Count;
				// GC.KeepAlive only keeps this object reachable up to this call. The same pattern
				// appears in most members and does not change any returned value.
				GC.KeepAlive(this);
				return pointCount;
			}
		}

		/// <summary>
		/// Returns the first stored point, or Point.Empty when the list is empty. GetPoint relies
		/// on this as its fallback, and calls GetPoint(0) only when the count is positive, so the
		/// two never recurse into each other.
		/// </summary>
		public ValleLia.Math.Point BasePoint
		{
			get
			{
				ValleLia.Math.Point result = ValleLia.Math.Point.Empty;
				int pointCount = pointArray.Count;
				GC.KeepAlive(this);
				if (pointCount > 0)
				{
					result = GetPoint(0);
				}
				return result;
			}
		}

		public override Primitive Clone()
		{
			Points points = new Points();
			points.Copy(this);
			return points;
		}

		/// <summary>
		/// The base state is always copied. The pen attributes and points are copied only when the
		/// source is also a Points, so any other primitive type passes on just its base-class
		/// fields.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			Points points = sourcePrimitive as Points;
			if (points != null)
			{
				PenColor = points.PenColor;
				PenWidth = points.PenWidth;
				PenPattern = points.PenPattern;
				Type = points.Type;
				pointArray.Clear();
				pointArray.Add(points.pointArray);
			}
			GC.KeepAlive(this);
		}

		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			// Every key is the caller's prefix plus a fixed name, and these names match those used
			// by Write. For example, key "A." reads "A.PenColor", then "A.Count", then "A.Pt.0",
			// "A.Pt.1" and so on.
			reader.ReadInt16($"{key}PenColor", ref PenColor);
			reader.ReadInt16($"{key}PenWidth", ref PenWidth);
			reader.ReadInt16($"{key}PenPattern", ref PenPattern);
			reader.ReadEnum<ValleLia.Drawing.PointMark.Type>($"{key}Type", ref Type);
			pointArray.Clear();
			// count starts at 0, so if the reader leaves it unchanged, the loop adds no points and
			// the list stays empty after the Clear above.
			int count = 0;
			reader.ReadInt32($"{key}Count", ref count);
			// One buffer is reused for every point. Each iteration reads into it and then adds its
			// current value.
			ValleLia.Math.Point vector = default(ValleLia.Math.Point);
			for (int i = 0; i < count; i++)
			{
				reader.ReadPoint($"{key + "Pt."}{i}", ref vector);
				pointArray.Add(vector);
			}
			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			writer.WriteInt16($"{key}PenColor", PenColor);
			writer.WriteInt16($"{key}PenWidth", PenWidth);
			writer.WriteInt16($"{key}PenPattern", PenPattern);
			writer.WriteEnum<ValleLia.Drawing.PointMark.Type>($"{key}Type", Type);
			// The count is written before the points because Read needs it to know how many "Pt."
			// keys to look up.
			writer.WriteInt32($"{key}Count", pointArray.Count);
			for (int i = 0; i < pointArray.Count; i++)
			{
				writer.WritePoint($"{key + "Pt."}{i}", pointArray[i]);
			}
			GC.KeepAlive(this);
		}

		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// A NoneShowPart primitive gives no draw items at all. A HideShowPart primitive still
			// gives one item per point, with the item's Hide flag set.
			if (NoneShowPart)
			{
				return;
			}
			foreach (ValleLia.Math.Point point in pointArray)
			{
				ValleLia.Math.Point point2 = point;
				// With no surface, the stored coordinates are used as they are. Otherwise each
				// point is multiplied by the surface matrix first and by its scale second.
				if (drawingSurface != null)
				{
					Matrix matrix = drawingSurface.TransformMatrix;
					point2 *= matrix;
					point2 *= drawingSurface.TransformScale;
				}
				GdiPointItem gdiPointItem = new GdiPointItem();
				gdiPointItem.Hide = HideShowPart;
				gdiPointItem.PenColor = PenColor;
				// The Point to PointF conversion keeps only X and Y for
				// the GDI item.
				System.Drawing.PointF point3 = (System.Drawing.PointF)point2;
				gdiPointItem.Point = point3;
				gdiPointItem.Type = Type;
				drawEntity.AddGdiItem(gdiPointItem);
			}
			GC.KeepAlive(this);
		}

		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
		}

		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
		}

		/// <summary>
		/// Each location becomes its own Point primitive, which is then exploded in turn.
		/// HL_NoneHiddenLine is set on the new primitive before it is exploded.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			PrimitiveList result = new PrimitiveList();
			int count = pointArray.Count;
			GC.KeepAlive(this);
			for (int i = 0; i < count; i++)
			{
				Point pointPrimitive = GetPointPrimitive(i);
				pointPrimitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
				result.AddRange(pointPrimitive.Explode2D(explode2DSettings, envelopeData));
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Unlike Explode2D, the per-location Point primitives are returned as they are, without
		/// being exploded further.
		/// </summary>
		public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
		{
			PrimitiveList primitiveList = new PrimitiveList();
			int count = pointArray.Count;
			GC.KeepAlive(this);
			for (int i = 0; i < count; i++)
			{
				Point primitive = GetPointPrimitive(i);
				primitiveList.Add(primitive);
			}
			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		/// Points are handed over in stored order, one search point per location.
		/// </summary>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			int count = pointArray.Count;
			GC.KeepAlive(this);
			for (int i = 0; i < count; i++)
			{
				ValleLia.Math.Point point = GetPoint(i);
				searchPoints.AddPrimitivePoint(point, drawingSurface);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// All transforms change only the coordinates. The pen attributes and mark type stay the
		/// same.
		/// </summary>
		public override void Move(ValleLia.Math.Point vector)
		{
			pointArray.Move(vector);
			GC.KeepAlive(this);
		}

		public override void Rotate(Matrix mat)
		{
			pointArray.Rotate(mat);
			GC.KeepAlive(this);
		}

		public override void Scale(double xscale, double yscale, double zscale)
		{
			pointArray.Scale(xscale, yscale, zscale);
			GC.KeepAlive(this);
		}

		public override void Scale(double scale)
		{
			pointArray.Scale(scale);
			GC.KeepAlive(this);
		}

		public override void Reverse(bool x, bool y, bool z)
		{
			pointArray.Reverse(x, y, z);
			GC.KeepAlive(this);
		}

		public override Box GetBoundingBox()
		{
			Box boundingBox = pointArray.GetBoundingBox();
			GC.KeepAlive(this);
			return boundingBox;
		}

		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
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

		/// <summary>
		/// This primitive has no hatch or CG color. The getters return zero and the matching
		/// setters below ignore their arguments.
		/// </summary>
		public override short GetHatchStyle()
		{
			return 0;
		}

		public override float GetHatchPitch()
		{
			return 0f;
		}

		public override short GetHatchWidth()
		{
			return 0;
		}

		public override uint GetCGColor()
		{
			return 0u;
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
		}

		public override void SetHatchPitch(float hatchPitch)
		{
		}

		public override void SetHatchWidth(short hatchWidth)
		{
		}

		public override void SetCGColor(uint cgColor)
		{
		}

		public override ValleLia.Math.Point GetBasePoint()
		{
			return BasePoint;
		}

		public void Add(ValleLia.Math.Point point)
		{
			pointArray.Add(point);
			GC.KeepAlive(this);
		}

		public void Clear()
		{
			pointArray.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An index outside 0..Count-1 is ignored without any error, and RemoveAt does the same.
		/// </summary>
		public void SetAt(int index, ValleLia.Math.Point point)
		{
			if (index >= 0 && index < pointArray.Count)
			{
				pointArray[index] = point;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		public void RemoveAt(int index)
		{
			if (index >= 0 && index < pointArray.Count)
			{
				pointArray.RemoveAt(index);
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// An out-of-range index returns BasePoint. With points A, B and C, GetPoint(5) gives A,
		/// and on an empty list it gives Point.Empty.
		/// </summary>
		public ValleLia.Math.Point GetPoint(int index)
		{
			if (index >= 0 && index < pointArray.Count)
			{
				ValleLia.Math.Point result = pointArray[index];
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return BasePoint;
		}

		/// <summary>
		/// Copy(this) brings over the base-class state, and the shared pen attributes are then set
		/// explicitly. The location follows GetPoint's fallback for a bad index.
		/// </summary>
		public Point GetPointPrimitive(int index)
		{
			Point point = new Point();
			point.Copy(this);
			point.PenColor = PenColor;
			point.PenWidth = PenWidth;
			point.PenPattern = PenPattern;
			point.Type = Type;
			point.Location = GetPoint(index);
			return point;
		}

		/// <summary>
		/// Does nothing when point creation is turned off, or when the primitive is in the none or
		/// hidden state. Otherwise it adds one cube per point, in the given color, to the shading
		/// entity.
		/// </summary>
		public void AddShadingItemsToCubePoint(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, uint cgColor)
		{
			if (!createSettings.CreatePoint || NoneShowPart || HideShowPart)
			{
				return;
			}
			ShadingItem shadingItem = new ShadingItem();
			shadingItem.Color = cgColor;
			int cubeCount = 0;
			for (int index = 0; index < pointArray.Count; index++)
			{
				// The cube is 10 units wide in X and Y, centered on the point, and rises 10 units
				// in Z, so the point sits at the center of the bottom face. For (0,0,0), corners
				// 0..3 are (5,5,0), (-5,5,0), (-5,-5,0) and (5,-5,0), and corners 4..7 are the
				// same corners at z=10.
				ValleLia.Math.Point halfY = ValleLia.Math.Point.YVector * 10.0 * 0.5;
				ValleLia.Math.Point halfX = ValleLia.Math.Point.XVector * 10.0 * 0.5;
				ValleLia.Math.Point height = ValleLia.Math.Point.ZVector * 10.0;

				PointArray corners = new PointArray();
				corners.Add(pointArray[index] + halfX + halfY);
				corners.Add(pointArray[index] - halfX + halfY);
				corners.Add(pointArray[index] - halfX - halfY);
				corners.Add(pointArray[index] + halfX - halfY);
				corners.Add(corners[0] + height);
				corners.Add(corners[1] + height);
				corners.Add(corners[2] + height);
				corners.Add(corners[3] + height);

				// Each cube adds 6 faces of 4 vertices, which is 24 vertices, so a full batch of
				// 200 cubes holds 4800 vertices and stays within the short indices used by
				// AddTriangle. The batch is flushed before the 201st cube is started.
				if (cubeCount >= 200)
				{
					shadingEntity.Add(shadingItem);
					shadingItem = new ShadingItem();
					shadingItem.Color = cgColor;
					cubeCount = 0;
				}

				// 底面
				ValleLia.Math.Point normal = ValleLia.Math.Point.ZVector;
				normal.Reverse();
				// The vertex count is taken before the four vertices are added, so the indices
				// passed to AddTriangle point at exactly those new vertices. On every face the
				// corners are listed counterclockwise as seen from outside the cube, looking
				// against the normal.
				int vertexCount = shadingItem.VertexCount;
				shadingItem.AddVertex(corners[3], normal);
				shadingItem.AddVertex(corners[2], normal);
				shadingItem.AddVertex(corners[1], normal);
				shadingItem.AddVertex(corners[0], normal);
				shadingItem.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 2), (short)(vertexCount + 3));

				// 上面
				normal = ValleLia.Math.Point.ZVector;
				vertexCount = shadingItem.VertexCount;
				shadingItem.AddVertex(corners[4], normal);
				shadingItem.AddVertex(corners[5], normal);
				shadingItem.AddVertex(corners[6], normal);
				shadingItem.AddVertex(corners[7], normal);
				shadingItem.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 2), (short)(vertexCount + 3));

				normal = ValleLia.Math.Point.YVector;
				normal.Reverse();
				vertexCount = shadingItem.VertexCount;
				shadingItem.AddVertex(corners[2], normal);
				shadingItem.AddVertex(corners[3], normal);
				shadingItem.AddVertex(corners[7], normal);
				shadingItem.AddVertex(corners[6], normal);
				shadingItem.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 2), (short)(vertexCount + 3));

				normal = ValleLia.Math.Point.YVector;
				vertexCount = shadingItem.VertexCount;
				shadingItem.AddVertex(corners[0], normal);
				shadingItem.AddVertex(corners[1], normal);
				shadingItem.AddVertex(corners[5], normal);
				shadingItem.AddVertex(corners[4], normal);
				shadingItem.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 2), (short)(vertexCount + 3));

				normal = ValleLia.Math.Point.XVector;
				normal.Reverse();
				vertexCount = shadingItem.VertexCount;
				shadingItem.AddVertex(corners[1], normal);
				shadingItem.AddVertex(corners[2], normal);
				shadingItem.AddVertex(corners[6], normal);
				shadingItem.AddVertex(corners[5], normal);
				shadingItem.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 2), (short)(vertexCount + 3));

				normal = ValleLia.Math.Point.XVector;
				vertexCount = shadingItem.VertexCount;
				shadingItem.AddVertex(corners[3], normal);
				shadingItem.AddVertex(corners[0], normal);
				shadingItem.AddVertex(corners[4], normal);
				shadingItem.AddVertex(corners[7], normal);
				shadingItem.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 2), (short)(vertexCount + 3));

				cubeCount++;
			}
			// The last batch, partly filled or full, is added after the loop. When there are no
			// points, an item with no vertices is still added.
			shadingEntity.Add(shadingItem);
			GC.KeepAlive(this);
		}

		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			// Two Points are near only if they hold the same number of points and each pair at the
			// same index is within epsilonPoint. The same locations stored in a different order do
			// not count as near.
			if (!(primitive is Points points))
			{
				return false;
			}
			int count = pointArray.Count;
			GC.KeepAlive(this);
			int count2 = points.pointArray.Count;
			GC.KeepAlive(points);
			if (count != count2)
			{
				GC.KeepAlive(this);
				return false;
			}
			int count3 = pointArray.Count;
			GC.KeepAlive(this);
			for (int i = 0; i < count3; i++)
			{
				ValleLia.Math.Point point = points.pointArray[i];
				ValleLia.Math.Point point2 = pointArray[i];
				if (!point2.IsNear(point, epsilonPoint))
				{
					return false;
				}
				count3 = pointArray.Count;
				GC.KeepAlive(this);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Uses the one tolerance for the point, angle and size arguments of the full overload.
		/// </summary>
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			return IsNear(primitive, epsilon, epsilon, epsilon);
		}
	}
}
