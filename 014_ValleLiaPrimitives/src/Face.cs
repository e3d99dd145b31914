/*
 * Models a four-cornered face primitive: four corner points, pen and hatch settings, a shading
 * color, an optional texture image and a 4-bit HideLine mask saying which edges are hidden. Edge k
 * runs from corner k to corner (k+1) mod 4, and every output path follows that numbering. The
 * drawing, hidden-line, shading and 2D-explode paths each read the mask to choose the visible
 * edges, hatch and fill they emit. Move, Rotate, Scale and Reverse change the corners in place.
 * Read/Write and Get/SetParameter use the same name suffixes after a caller-given key prefix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;
using Matrix = ValleLia.Math.Matrix;

namespace ValleLia.Primitives
{
	/// <summary>
	/// <c>Face</c> は四角形の面を表すプリミティブクラスです。四角形の頂点は４つの<c>Point</c>フィールドに保存されます。
	/// </summary>
	[Serializable]
	public class Face : Primitive
	{
		/// <summary>
		/// Optional texture; when non-null, shading emits a textured face instead of a colored one,
		/// and Copy shares this reference between faces.
		/// </summary>
		public System.Drawing.Image Bitmap;
		/// <summary>
		/// Pen color index used for edges, hatch and paint; Read also uses it to derive CGColor
		/// when no stored CGColor entry exists.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		/// <summary>
		/// Zero means no hatch in every output path; any other value is resolved together with
		/// HatchPitch through Application.HatchStyles.GetHatchStyle.
		/// </summary>
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// Color used by shading items; Read fills it from PenColor's palette entry when it is not
		/// stored, or with 0 when that index is not valid.
		/// </summary>
		public uint CGColor;
		/// <summary>
		/// Corners in winding order; the mesh triangles, hatch, paint polygon and search points are
		/// all built in the order Point0, Point1, Point2, Point3.
		/// </summary>
		public Math.Point Point0;
		public Math.Point Point1;
		public Math.Point Point2;
		public Math.Point Point3;
		/// <summary>
		/// Bit k set hides edge k, so only the low four bits matter: 0 shows every edge and 15
		/// hides all four, in which case no visible-edge item is built.
		/// </summary>
		public byte HideLine;

		/// <summary>
		/// Getter tests bit 0; setter ORs in 1 or ANDs with 14, which keeps bits 1 to 3 but also
		/// clears any bit above bit 3.
		/// </summary>
		public bool HideLine0
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (HideLine & 1) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value)
				{
					HideLine |= 1;
				}
				else
				{
					HideLine &= 14;
				}
			}
		}

		/// <summary>
		/// Same pattern for bit 1 (edge Point1 to Point2): set ORs 2, clear ANDs 13.
		/// </summary>
		public bool HideLine1
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (HideLine >> 1 & 1) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value)
				{
					HideLine |= 2;
				}
				else
				{
					HideLine &= 13;
				}
			}
		}

		/// <summary>
		/// Bit 2 controls edge Point2 to Point3: set ORs 4, clear ANDs 11.
		/// </summary>
		public bool HideLine2
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (HideLine >> 2 & 1) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value)
				{
					HideLine |= 4;
				}
				else
				{
					HideLine &= 11;
				}
			}
		}

		/// <summary>
		/// Bit 3 controls the closing edge Point3 to Point0: set ORs 8, clear ANDs 7.
		/// </summary>
		public bool HideLine3
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (HideLine >> 3 & 1) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value)
				{
					HideLine |= 8;
				}
				else
				{
					HideLine &= 7;
				}
			}
		}

		/// <summary>
		/// Length of edge 0 in model coordinates; Length1 to Length3 use the same edge numbering,
		/// Length3 closing back to Point0.
		/// </summary>
		public double Length0
		{
			get
			{
				double result = Point0.Distance(Point1);
				GC.KeepAlive(this);
				return result;
			}
		}

		public double Length1
		{
			get
			{
				double result = Point1.Distance(Point2);
				GC.KeepAlive(this);
				return result;
			}
		}

		public double Length2
		{
			get
			{
				double result = Point2.Distance(Point3);
				GC.KeepAlive(this);
				return result;
			}
		}

		public double Length3
		{
			get
			{
				double result = Point3.Distance(Point0);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Plain average of the four corners, e.g. (0,0,0),(2,0,0),(2,2,0),(0,2,0) gives (1,1,0);
		/// for an irregular quad this differs from the area centroid.
		/// </summary>
		public Math.Point BasePoint
		{
			get
			{
				Math.Point a = Point0;
				Math.Point a2 = default(Math.Point);
				a2 = a + Point1;
				Math.Point a3 = default(Math.Point);
				a3 = a2 + Point2;
				Math.Point a4 = default(Math.Point);
				a4 = a3 + Point3;
				Math.Point result = a4 / 4.0;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Always false, so the face is handled as a 3D primitive.
		/// </summary>
		public override bool Is2D
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}

		/// <summary>
		/// divideSetting is not used: the mesh is always the same four-vertex quad with no gap
		/// strips.
		/// </summary>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			Math.Mesh result = CreateMesh(Point0, Point1, Point2, Point3, 0.0);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Builds the quad as two triangles, (0,1,2) and (2,3,0), plus the same two in reverse
		/// order, (2,1,0) and (0,3,2), so the mesh has triangles on both sides; the hidden-line
		/// path later calls DeleteBackFace to drop one side. A nonzero gap adds one extra strip per
		/// edge from Line.GetGapRange.
		/// </summary>
		public static Math.Mesh CreateMesh(Math.Point p0, Math.Point p1, Math.Point p2, Math.Point p3, double gap)
		{
			Math.Mesh mesh = new Math.Mesh();
			PointF p4 = (PointF)p0;
			mesh.AddVertex(p4);
			PointF p5 = (PointF)p1;
			mesh.AddVertex(p5);
			PointF p6 = (PointF)p2;
			mesh.AddVertex(p6);
			PointF p7 = (PointF)p3;
			mesh.AddVertex(p7);
			mesh.AddFace(0, 1, 2, 2);
			mesh.AddFace(2, 3, 0, 0);
			mesh.AddFace(2, 1, 0, 0);
			mesh.AddFace(0, 3, 2, 2);
			// Each edge is passed start-then-end, in winding order; an edge whose GetGapRange
			// returns false adds no strip. The same four-element buffer is refilled for every
			// edge.
			if (gap != 0.0)
			{
				PointF[] vertexArray = new PointF[4];
				PointF p8 = (PointF)p1;
				PointF p9 = (PointF)p0;
				float gap2 = (float)gap;
				if (Line.GetGapRange(p9, p8, gap2, vertexArray))
				{
					mesh.AddVertexAndFace(vertexArray);
				}
				PointF p10 = (PointF)p2;
				if (Line.GetGapRange((PointF)p1, p10, gap2, vertexArray))
				{
					mesh.AddVertexAndFace(vertexArray);
				}
				PointF p11 = (PointF)p3;
				if (Line.GetGapRange((PointF)p2, p11, gap2, vertexArray))
				{
					mesh.AddVertexAndFace(vertexArray);
				}
				PointF p12 = (PointF)p0;
				if (Line.GetGapRange((PointF)p3, p12, gap2, vertexArray))
				{
					mesh.AddVertexAndFace(vertexArray);
				}
			}
			return mesh;
		}

		/// <summary>
		/// Creates an empty Face and fills it through Copy, so base fields and Face fields come
		/// over together.
		/// </summary>
		public override Primitive Clone()
		{
			Face face = new Face();
			face.Copy(this);
			return face;
		}

		/// <summary>
		/// Base fields are always copied; the Face fields change only when the source really is a
		/// Face, otherwise they keep their current values.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			Face face = sourcePrimitive as Face;
			if (face != null)
			{
				Bitmap = face.Bitmap;
				PenColor = face.PenColor;
				PenWidth = face.PenWidth;
				PenPattern = face.PenPattern;
				HatchStyle = face.HatchStyle;
				HatchPitch = face.HatchPitch;
				HatchWidth = face.HatchWidth;
				CGColor = face.CGColor;
				Point0 = face.Point0;
				Point1 = face.Point1;
				Point2 = face.Point2;
				Point3 = face.Point3;
				HideLine = face.HideLine;
			}
		}

		/// <summary>
		/// Reads the keys Write produces, each prefixed by key; for most fields an absent entry is
		/// passed to the reader by ref with the field's current value.
		/// </summary>
		public override void Read(DictionaryReader reader, string key)
		{
			object result = null;
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
			// Runs only when ReadUInt32 returns false, i.e. there is no stored CGColor. The color
			// is then taken from PenColor's palette entry.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
			{
				int penColor = PenColor;
				if (Application.Colors.IsEnableIndex(penColor))
				{
					int colorIndex = PenColor;
					// ToArgb gives a signed int; the cast to uint keeps the same 32 bits so the
					// ARGB layout is unchanged.
					CGColor = (uint)Application.Colors[colorIndex].Color.ToArgb();
				}
				else
				{
					CGColor = 0u;
				}
			}
			reader.ReadPoint(key + "Point0", ref Point0);
			reader.ReadPoint(key + "Point1", ref Point1);
			reader.ReadPoint(key + "Point2", ref Point2);
			reader.ReadPoint(key + "Point3", ref Point3);
			reader.ReadByte(key + "HideLine", ref HideLine);
			result = null;
			// The Bitmap entry is read as a plain object; if it is missing or is not an Image, the
			// cast yields null and the face goes back to untextured shading.
			reader.ReadObject(key + "Bitmap", ref result);
			Bitmap = result as System.Drawing.Image;
		}

		/// <summary>
		/// Writes the base data first, then every field under the same suffixes Read uses; Bitmap
		/// is written even when null.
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
			uint cGColor = CGColor;
			writer.WriteUInt32(key + "CGColor", cGColor);
			writer.WritePoint(key + "Point0", Point0);
			writer.WritePoint(key + "Point1", Point1);
			writer.WritePoint(key + "Point2", Point2);
			writer.WritePoint(key + "Point3", Point3);
			byte hideLine = HideLine;
			writer.WriteByte(key + "HideLine", hideLine);
			System.Drawing.Image bitmap = Bitmap;
			writer.WriteObject(key + "Bitmap", bitmap);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Works on transformed copies of the corners (surface matrix, then scale; no offset is
		/// added here), so the stored points never change. It then adds up to four items: visible
		/// edges, hatch, hidden edges and fill.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			Math.Point point = Point0;
			Math.Point point2 = Point1;
			Math.Point point3 = Point2;
			Math.Point point4 = Point3;
			// With no surface the corners are used in model coordinates.
			if (drawingSurface != null)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				point *= transformMatrix;
				point *= drawingSurface.TransformScale;
				Matrix transformMatrix2 = drawingSurface.TransformMatrix;
				point2 *= transformMatrix2;
				point2 *= drawingSurface.TransformScale;
				Matrix transformMatrix3 = drawingSurface.TransformMatrix;
				point3 *= transformMatrix3;
				point3 *= drawingSurface.TransformScale;
				Matrix transformMatrix4 = drawingSurface.TransformMatrix;
				point4 *= transformMatrix4;
				point4 *= drawingSurface.TransformScale;
			}
			// Visible edges and hatch are built when the shown part is enabled and hidden-line
			// processing is not yet finished. Hidden-line exclusion (HL_NoneHiddenLine) or a
			// hidden shown part (HideShowPart) overrides the finished state.
			if (!NoneShowPart && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
			{
				GdiItem gdiItem;
				// A mask of 15 hides every edge; the hatch below is still considered.
				if (HideLine != 15)
				{
					gdiItem = new GdiItem();
					gdiItem.Hide = HideShowPart;
					gdiItem.PenColor = PenColor;
					gdiItem.PenWidth = PenWidth;
					gdiItem.PenPattern = PenPattern;
					// With exactly one edge hidden, the three visible edges form one open path
					// starting just after the hidden edge. For example, mask 2 hides Point1 to
					// Point2, so the path runs Point2, Point3, Point0, Point1.
					switch (HideLine)
					{
					case 0:
						gdiItem.AddPolyline(point, point2, point3, point4);
						break;
					case 1:
					{
						PointArray pointArray4 = new PointArray();
						pointArray4.Add(point2);
						pointArray4.Add(point3);
						pointArray4.Add(point4);
						pointArray4.Add(point);
						gdiItem.AddPolyline(pointArray4, false);
						break;
					}
					case 2:
					{
						PointArray pointArray3 = new PointArray();
						pointArray3.Add(point3);
						pointArray3.Add(point4);
						pointArray3.Add(point);
						pointArray3.Add(point2);
						gdiItem.AddPolyline(pointArray3, false);
						break;
					}
					case 4:
					{
						PointArray pointArray2 = new PointArray();
						pointArray2.Add(point4);
						pointArray2.Add(point);
						pointArray2.Add(point2);
						pointArray2.Add(point3);
						gdiItem.AddPolyline(pointArray2, false);
						break;
					}
					case 8:
					{
						PointArray pointArray = new PointArray();
						pointArray.Add(point);
						pointArray.Add(point2);
						pointArray.Add(point3);
						pointArray.Add(point4);
						gdiItem.AddPolyline(pointArray, false);
						break;
					}
					// Two or three hidden edges (masks other than 0, 1, 2, 4, 8 and 15): each
					// visible edge becomes its own line segment.
					default:
						if ((HideLine & 1) == 0)
						{
							gdiItem.AddLine(point, point2);
						}
						if ((HideLine >> 1 & 1) == 0)
						{
							gdiItem.AddLine(point2, point3);
						}
						if ((HideLine >> 2 & 1) == 0)
						{
							gdiItem.AddLine(point3, point4);
						}
						if ((HideLine >> 3 & 1) == 0)
						{
							gdiItem.AddLine(point4, point);
						}
						break;
					}
					drawEntity.AddGdiItem(gdiItem);
				}
				// The hatch always uses pen pattern 1 and a width computed by
				// GetDrawingHatchPenWidth from the style and HatchWidth. A style that cannot be
				// resolved is skipped.
				short hatchStyle = HatchStyle;
				if (hatchStyle != 0)
				{
					float hatchPitch = HatchPitch;
					HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchStyle2 != null)
					{
						gdiItem = new GdiItem();
						gdiItem.Hide = HideShowPart;
						gdiItem.PenColor = PenColor;
						gdiItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
						gdiItem.PenPattern = 1;
						gdiItem.AddHatch(point, point2, point3, point4, hatchStyle2);
						drawEntity.AddGdiItem(gdiItem);
					}
				}
			}
			// Collects exactly the edges the mask hides, the complement of the visible set, into
			// an item marked Hide. This does not depend on the visible-part condition above.
			if (!NoneHidePart && HideLine != 0)
			{
				GdiItem gdiItem = new GdiItem();
				gdiItem.Hide = true;
				gdiItem.PenColor = PenColor;
				gdiItem.PenWidth = PenWidth;
				gdiItem.PenPattern = PenPattern;
				if ((HideLine & 1) != 0)
				{
					gdiItem.AddLine(point, point2);
				}
				if ((HideLine >> 1 & 1) != 0)
				{
					gdiItem.AddLine(point2, point3);
				}
				if ((HideLine >> 2 & 1) != 0)
				{
					gdiItem.AddLine(point3, point4);
				}
				if ((HideLine >> 3 & 1) != 0)
				{
					gdiItem.AddLine(point4, point);
				}
				drawEntity.AddGdiItem(gdiItem);
			}
			// The fill uses the same four corners; DrawEntity.NonePaint suppresses it for the
			// whole entity.
			if (ShowPaint && !drawEntity.NonePaint)
			{
				FillItem fillItem = new FillItem();
				fillItem.PenColor = PenColor;
				fillItem.Alpha = AlphaPaint;
				fillItem.Always = AlwaysPaint;
				fillItem.AddPolyline(point, point2, point3, point4);
				drawEntity.AddFillItem(fillItem);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Transforms the corners as in AddDrawItemsToDrawEntity and builds one mesh. The same mesh
		/// instance is added to every mesh list the HL_ flags allow, and only the gap mesh is
		/// separate. Everything is wrapped in a single HiddenEntityItem added at the end.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			Math.Point point = Point0;
			Math.Point point2 = Point1;
			Math.Point point3 = Point2;
			Math.Point point4 = Point3;
			if (drawingSurface != null)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				point *= transformMatrix;
				point *= drawingSurface.TransformScale;
				Matrix transformMatrix2 = drawingSurface.TransformMatrix;
				point2 *= transformMatrix2;
				point2 *= drawingSurface.TransformScale;
				Matrix transformMatrix3 = drawingSurface.TransformMatrix;
				point3 *= transformMatrix3;
				point3 *= drawingSurface.TransformScale;
				Matrix transformMatrix4 = drawingSurface.TransformMatrix;
				point4 *= transformMatrix4;
				point4 *= drawingSurface.TransformScale;
			}
			HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
			hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
			hiddenEntityItem.Insulation = InsulationMesh;
			hiddenEntityItem.CrossLinePenColor = PenColor;
			hiddenEntityItem.CrossLinePenWidth = PenWidth;
			hiddenEntityItem.CrossLinePenPattern = PenPattern;
			Math.Mesh mesh = CreateMesh(point, point2, point3, point4, 0.0);
			// The quad has triangles on both sides, so DeleteBackFace is applied here after the
			// surface transform.
			mesh.DeleteBackFace();
			mesh.PurgeVertex();
			// Stricter than the drawing path: a hidden shown part, hidden-line exclusion or a
			// finished hidden-line pass each suppress the visible lines and hatch here.
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				if (HideLine != 15)
				{
					HiddenLine hiddenLine = new HiddenLine();
					hiddenLine.PenColor = PenColor;
					hiddenLine.PenWidth = PenWidth;
					hiddenLine.PenPattern = PenPattern;
					// Same edge selection as the drawing path: one open path for a single hidden
					// edge, separate segments for two or three.
					switch (HideLine)
					{
					case 0:
						hiddenLine.AddPolyline(point, point2, point3, point4);
						break;
					case 1:
					{
						PointArray pointArray4 = new PointArray();
						pointArray4.Add(point2);
						pointArray4.Add(point3);
						pointArray4.Add(point4);
						pointArray4.Add(point);
						hiddenLine.AddPolyline(pointArray4, false);
						break;
					}
					case 2:
					{
						PointArray pointArray3 = new PointArray();
						pointArray3.Add(point3);
						pointArray3.Add(point4);
						pointArray3.Add(point);
						pointArray3.Add(point2);
						hiddenLine.AddPolyline(pointArray3, false);
						break;
					}
					case 4:
					{
						PointArray pointArray2 = new PointArray();
						pointArray2.Add(point4);
						pointArray2.Add(point);
						pointArray2.Add(point2);
						pointArray2.Add(point3);
						hiddenLine.AddPolyline(pointArray2, false);
						break;
					}
					case 8:
					{
						PointArray pointArray = new PointArray();
						pointArray.Add(point);
						pointArray.Add(point2);
						pointArray.Add(point3);
						pointArray.Add(point4);
						hiddenLine.AddPolyline(pointArray, false);
						break;
					}
					default:
						if ((HideLine & 1) == 0)
						{
							hiddenLine.AddLine(point, point2);
						}
						if ((HideLine >> 1 & 1) == 0)
						{
							hiddenLine.AddLine(point2, point3);
						}
						if ((HideLine >> 2 & 1) == 0)
						{
							hiddenLine.AddLine(point3, point4);
						}
						if ((HideLine >> 3 & 1) == 0)
						{
							hiddenLine.AddLine(point4, point);
						}
						break;
					}
					hiddenEntityItem.HiddenLines.Add(hiddenLine);
				}
				short hatchStyle = HatchStyle;
				if (hatchStyle != 0)
				{
					float hatchPitch = HatchPitch;
					HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchStyle2 != null)
					{
						HiddenLine hiddenLine = new HiddenLine();
						hiddenLine.PenColor = PenColor;
						hiddenLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
						hiddenLine.PenPattern = 1;
						hiddenLine.AddHatch(point, point2, point3, point4, hatchStyle2);
						hiddenEntityItem.HiddenLines.Add(hiddenLine);
					}
				}
			}
			// The gap mesh is added only when hide meshes are enabled, gap meshes are not excluded
			// and the entity's Gap is positive; it is built fresh with that gap and given the same
			// back-face and vertex cleanup.
			if (!HL_NoneHideMesh)
			{
				hiddenEntityItem.HideMeshes.Add(mesh);
				if (!HL_NoneGapHideMesh)
				{
					float gap = hiddenEntity.Gap;
					if (gap > 0f)
					{
						Math.Mesh mesh2 = CreateMesh(point, point2, point3, point4, gap);
						mesh2.DeleteBackFace();
						mesh2.PurgeVertex();
						hiddenEntityItem.GapHideMeshes.Add(mesh2);
					}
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
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A textured face is emitted whenever Bitmap is set, even if the shown part is off or
		/// hidden. Otherwise a colored face is emitted only when the shown part is visible.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if (Bitmap != null)
			{
				ShadingTextureItem shadingTextureItem = new ShadingTextureItem();
				shadingTextureItem.Bitmap = Bitmap;
				shadingTextureItem.AlphaType = ShadingAlphaType;
				shadingTextureItem.HideBack = true;
				// Offset direction is the cross product of the unit vectors Point0−Point1 and
				// Point1−Point2, normalized and scaled to length 2. For (0,0,0),(1,0,0),(1,1,0)
				// this is (−1,0,0)×(0,−1,0) = (0,0,1), giving an offset of (0,0,2).
				Math.Point p = Point0 - Point1;
				Math.Point p2 = p.UnitVector();
				p = Point1 - Point2;
				Math.Point p3 = p.UnitVector();
				Math.Point p4 = Math.Point.Cross(p2, p3);
				Math.Point p5 = p4.UnitVector() * 2.0;
				Math.Point p6 = Point3 + p5;
				Math.Point p7 = Point2 + p5;
				Math.Point p8 = Point1 + p5;
				Math.Point p9 = Point0 + p5;
				// Every corner is shifted by the same offset, so the textured face is parallel to
				// the face at a distance of 2 and keeps its winding order.
				shadingTextureItem.AddFace(p9, p8, p7, p6);
				shadingEntity.Add(shadingTextureItem);
			}
			else if (!NoneShowPart && !HideShowPart)
			{
				ShadingItem shadingItem = new ShadingItem();
				shadingItem.Color = CGColor;
				shadingItem.AlphaType = ShadingAlphaType;
				// Edge flags are passed in edge order 0 to 3, each true when that edge's HideLine
				// bit is clear; without edge lines all four flags are false.
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
				{
					byte hideLine = HideLine;
					byte a = (byte)((hideLine >> 3 & 1) == 0 ? 1u : 0u);
					byte a2 = (byte)((hideLine >> 2 & 1) == 0 ? 1u : 0u);
					byte a3 = (byte)((hideLine >> 1 & 1) == 0 ? 1u : 0u);
					byte b = (byte)((hideLine & 1) == 0 ? 1u : 0u);
					shadingItem.AddPrimitive(Point0, Point1, Point2, Point3, b != 0, a3 != 0, a2 != 0, a != 0, false);
				}
				else
				{
					shadingItem.AddPrimitive(Point0, Point1, Point2, Point3, false, false, false, false, false);
				}
				shadingEntity.Add(shadingItem);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Converts the face into 2D primitives through PrimitiveCreator using the untransformed
		/// corners, then explodes each created primitive again with the same settings. envelopeData
		/// is not used, and null is passed down.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			PrimitiveList primitiveList = new PrimitiveList();
			// Edges and hatch are skipped for a hidden or disabled shown part, for paint-only
			// output, and for a finished hidden-line pass unless the face is excluded from
			// hidden-line processing.
			if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
			{
				PrimitiveCreator primitiveCreator = new PrimitiveCreator();
				primitiveCreator.PenColor = PenColor;
				primitiveCreator.PenWidth = PenWidth;
				primitiveCreator.PenPattern = PenPattern;
				switch (HideLine)
				{
				case 0:
					primitiveCreator.AddPolyline(Point0, Point1, Point2, Point3);
					break;
				case 1:
				{
					PointArray pointArray4 = new PointArray();
					pointArray4.Add(Point1);
					pointArray4.Add(Point2);
					pointArray4.Add(Point3);
					pointArray4.Add(Point0);
					primitiveCreator.AddPolyline(pointArray4, false);
					break;
				}
				case 2:
				{
					PointArray pointArray3 = new PointArray();
					pointArray3.Add(Point2);
					pointArray3.Add(Point3);
					pointArray3.Add(Point0);
					pointArray3.Add(Point1);
					primitiveCreator.AddPolyline(pointArray3, false);
					break;
				}
				case 4:
				{
					PointArray pointArray2 = new PointArray();
					pointArray2.Add(Point3);
					pointArray2.Add(Point0);
					pointArray2.Add(Point1);
					pointArray2.Add(Point2);
					primitiveCreator.AddPolyline(pointArray2, false);
					break;
				}
				case 8:
				{
					PointArray pointArray = new PointArray();
					pointArray.Add(Point0);
					pointArray.Add(Point1);
					pointArray.Add(Point2);
					pointArray.Add(Point3);
					primitiveCreator.AddPolyline(pointArray, false);
					break;
				}
				default:
					if ((HideLine & 1) == 0)
					{
						primitiveCreator.AddLine(Point0, Point1);
					}
					if ((HideLine >> 1 & 1) == 0)
					{
						primitiveCreator.AddLine(Point1, Point2);
					}
					if ((HideLine >> 2 & 1) == 0)
					{
						primitiveCreator.AddLine(Point2, Point3);
					}
					if ((HideLine >> 3 & 1) == 0)
					{
						primitiveCreator.AddLine(Point3, Point0);
					}
					break;
				}
				// The face's HL_NoneHiddenLine is copied onto each generated line before it is
				// exploded, so that line is judged the same way as the face.
				using (List<Primitive>.Enumerator enumerator = primitiveCreator.List.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Primitive current = enumerator.Current;
						current.HL_NoneHiddenLine = HL_NoneHiddenLine;
						primitiveList.AddRange(current.Explode2D(explode2DSettings, null));
					}
				}
				short hatchStyle = HatchStyle;
				if (hatchStyle != 0)
				{
					float hatchPitch = HatchPitch;
					HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchStyle2 != null)
					{
						PrimitiveCreator primitiveCreator2 = new PrimitiveCreator();
						primitiveCreator2.PenColor = PenColor;
						primitiveCreator2.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
						primitiveCreator2.PenPattern = 1;
						primitiveCreator2.AddHatch(Point0, Point1, Point2, Point3, hatchStyle2);
						using (List<Primitive>.Enumerator enumerator = primitiveCreator2.List.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								Primitive current2 = enumerator.Current;
								current2.HL_NoneHiddenLine = HL_NoneHiddenLine;
								primitiveList.AddRange(current2.Explode2D(explode2DSettings, null));
							}
						}
					}
				}
			}
			// Paint rule traced: with NonePaint set, only AlwaysPaint faces are painted; with
			// PaintOnly set, only faces without AlwaysPaint are painted; with both set, nothing is
			// painted.
			if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
			{
				PrimitiveCreator primitiveCreator3 = new PrimitiveCreator();
				primitiveCreator3.PenColor = PenColor;
				primitiveCreator3.AlphaPaint = AlphaPaint;
				primitiveCreator3.AlwaysPaint = AlwaysPaint;
				primitiveCreator3.AddPaint(Point0, Point1, Point2, Point3);
				using (List<Primitive>.Enumerator enumerator = primitiveCreator3.List.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Primitive current3 = enumerator.Current;
						primitiveList.AddRange(current3.Explode2D(explode2DSettings, null));
					}
				}
			}
			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		/// Already a 3D primitive, so the result is a single clone of this face.
		/// </summary>
		public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
		{
			PrimitiveList primitiveList = new PrimitiveList();
			primitiveList.Add(Clone());
			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		/// Registers eight snap points (four corners and four edge midpoints, e.g. (0,0,0) and
		/// (2,0,0) give (1,0,0)) and then the four edges, all in winding order.
		/// </summary>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			searchPoints.AddPrimitivePoint(Point0, drawingSurface);
			Math.Point p = (Point0 + Point1) * 0.5;
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			searchPoints.AddPrimitivePoint(Point1, drawingSurface);
			Math.Point p2 = (Point1 + Point2) * 0.5;
			searchPoints.AddPrimitivePoint(p2, drawingSurface);
			searchPoints.AddPrimitivePoint(Point2, drawingSurface);
			Math.Point p3 = (Point2 + Point3) * 0.5;
			searchPoints.AddPrimitivePoint(p3, drawingSurface);
			searchPoints.AddPrimitivePoint(Point3, drawingSurface);
			Math.Point p4 = (Point3 + Point0) * 0.5;
			searchPoints.AddPrimitivePoint(p4, drawingSurface);
			searchPoints.AddPrimitiveLine(Point0, Point1, drawingSurface);
			searchPoints.AddPrimitiveLine(Point1, Point2, drawingSurface);
			searchPoints.AddPrimitiveLine(Point2, Point3, drawingSurface);
			searchPoints.AddPrimitiveLine(Point3, Point0, drawingSurface);
			GC.KeepAlive(this);
		}

		public override void Move(Math.Point vector)
		{
			Point0 += vector;
			Point1 += vector;
			Point2 += vector;
			Point3 += vector;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Multiplies each corner by mat; the result depends on how Point multiplication by Matrix
		/// is defined.
		/// </summary>
		public override void Rotate(Matrix mat)
		{
			Point0 *= mat;
			Point1 *= mat;
			Point2 *= mat;
			Point3 *= mat;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Scales about the origin: a factor of 2 moves (1,1,0) to (2,2,0).
		/// </summary>
		public override void Scale(double scale)
		{
			Point0 *= scale;
			Point1 *= scale;
			Point2 *= scale;
			Point3 *= scale;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Mirrors the corners on the chosen axes. isOddMirror ends up as x XOR y XOR z, and an odd
		/// number of mirrors reverses the winding. Swapping Point1 and Point3 restores the winding,
		/// with new corners P0, P3, P2, P1.
		/// </summary>
		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			Point0.Reverse(x, y, z);
			Point1.Reverse(x, y, z);
			Point2.Reverse(x, y, z);
			Point3.Reverse(x, y, z);
			bool isOddMirror = false;
			isOddMirror = x;
			if (y)
			{
				isOddMirror = !isOddMirror;
			}
			if (z)
			{
				isOddMirror = !isOddMirror;
			}
			if (isOddMirror)
			{
				// After the swap, new edge 0 is old edge 3, new edge 1 is old edge 2, new edge 2
				// is old edge 1 and new edge 3 is old edge 0. So mask 1 (old edge 0 hidden)
				// becomes 8.
				Calc.Swap(ref Point1, ref Point3);
				byte hideLine = HideLine;
				// All four old bits are read before any setter runs, because each setter changes
				// HideLine and later reads would see mixed old and new bits.
				int oldBit3 = (int)(hideLine >> 3) & 1;
				int oldBit2 = (int)(hideLine >> 2) & 1;
				int oldBit1 = (int)(hideLine >> 1) & 1;
				int oldBit0 = hideLine & 1;
				HideLine0 = oldBit3 != 0;
				HideLine1 = oldBit2 != 0;
				HideLine2 = oldBit1 != 0;
				HideLine3 = oldBit0 != 0;
			}
		}

		/// <summary>
		/// Box of the four stored corners in model coordinates, with no surface transform.
		/// </summary>
		public override Box GetBoundingBox()
		{
			PointArray pointArray = new PointArray();
			pointArray.Add(Point0);
			pointArray.Add(Point1);
			pointArray.Add(Point2);
			pointArray.Add(Point3);
			Box boundingBox = pointArray.GetBoundingBox();
			GC.KeepAlive(this);
			return boundingBox;
		}

		/// <summary>
		/// Unlike the item builders, the range applies the matrix, then the scale, then the surface
		/// offset. The rectangle is the result's extent on the XY plane.
		/// </summary>
		public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
		{
			PointArray pointArray = new PointArray();
			pointArray.Add(Point0);
			pointArray.Add(Point1);
			pointArray.Add(Point2);
			pointArray.Add(Point3);
			if (drawingSurface != null)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				pointArray *= transformMatrix;
				pointArray *= drawingSurface.TransformScale;
				Math.Point transformOffset = drawingSurface.TransformOffset;
				pointArray += transformOffset;
			}
			RectangleF rangeOnXY = pointArray.GetRangeOnXY();
			GC.KeepAlive(this);
			return rangeOnXY;
		}

		/// <summary>
		/// Exposes the same fields and suffixes as Write except Bitmap, so SetParameter can read
		/// them back.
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
			uint cGColor = CGColor;
			parameter.SetValue(targetName + "CGColor", cGColor);
			parameter.SetValue(targetName + "Point0", Point0);
			parameter.SetValue(targetName + "Point1", Point1);
			parameter.SetValue(targetName + "Point2", Point2);
			parameter.SetValue(targetName + "Point3", Point3);
			byte hideLine = HideLine;
			parameter.SetValue(targetName + "HideLine", hideLine);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads back the values GetParameter exposes, under the same suffixes; Bitmap is neither
		/// read nor changed.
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
			parameter.GetValue(targetName + "Point0", ref Point0);
			parameter.GetValue(targetName + "Point1", ref Point1);
			parameter.GetValue(targetName + "Point2", ref Point2);
			parameter.GetValue(targetName + "Point3", ref Point3);
			parameter.GetValue(targetName + "HideLine", ref HideLine);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only the four corners are exposed for point-based parametric editing.
		/// </summary>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			parameter.SetValue(targetName + "Point0", Point0);
			parameter.SetValue(targetName + "Point1", Point1);
			parameter.SetValue(targetName + "Point2", Point2);
			parameter.SetValue(targetName + "Point3", Point3);
			GC.KeepAlive(this);
		}

		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		/// <summary>
		/// These getters and setters expose the fields to base-class callers without any range
		/// checks.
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
		/// Always reports the face as a surface-model shape.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsIfcSurfaceModelShape()
		{
			return true;
		}

		public override Math.Point GetBasePoint()
		{
			return BasePoint;
		}

		/// <summary>
		/// Near only when the other primitive is a Face and corresponding corners match index by
		/// index within epsilon. The same quad listed from a different starting corner is not near,
		/// and pen, hatch and color are not compared.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			Face face = primitive as Face;
			if (face == null)
			{
				return false;
			}
			if (!Point0.IsNear(face.Point0, epsilon))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Point1.IsNear(face.Point1, epsilon))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Point2.IsNear(face.Point2, epsilon))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Point3.IsNear(face.Point3, epsilon))
			{
				GC.KeepAlive(this);
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}
	}
}
