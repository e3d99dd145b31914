/*
 * Holds a 3D mesh shape with pen, hatch and shading colour settings, and turns it into the outputs
 * the drawing system asks for: line and fill items for display, hidden-line items, shaded
 * triangles, and exploded 2D primitives. Read and Write store the settings and the mesh under
 * string keys built from a caller-given prefix, and Write's key layout matches what Read expects.
 * Each output method that transforms or trims the mesh works on a clone, so the stored Shape only
 * changes through Move, Rotate, Scale and Reverse. A null Shape means an empty mesh, and most
 * methods then return early or produce nothing.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
	[Serializable]
	public class Mesh : Primitive
	{
		public ValleLia.Math.Mesh Shape;

		public short PenColor;

		public short PenWidth;

		public short PenPattern;

		public short HatchStyle;

		public float HatchPitch;

		public short HatchWidth;

		public uint CGColor;

		/// <summary>
		/// Always reports false, so the primitive is treated as a 3D item wherever the base class
		/// checks Is2D.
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
		/// Remembers a shading vertex already made for a mesh vertex, together with the face normal
		/// it was made for, so faces with a similar normal can share it.
		/// </summary>
		private class IndexAndNormalForShading
		{
			public int Index;

			public Math.Point Normal;
		}

		public override Primitive Clone()
		{
			Mesh mesh = new Mesh();
			// Copy does the field transfer, so Clone and Copy stay in step when fields are added.
			mesh.Copy(this);
			return mesh;
		}

		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			if (sourcePrimitive is Mesh mesh)
			{
				PenColor = mesh.PenColor;
				PenWidth = mesh.PenWidth;
				PenPattern = mesh.PenPattern;
				HatchStyle = mesh.HatchStyle;
				HatchPitch = mesh.HatchPitch;
				HatchWidth = mesh.HatchWidth;
				CGColor = mesh.CGColor;
				// The shape is cloned rather than shared, so later edits to either primitive's
				// mesh do not affect the other.
				Shape = ((mesh.Shape == null) ? null : mesh.Shape.Clone());
			}
		}

		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
			// When no CGColor key is stored, the colour is taken from the application palette
			// entry at PenColor if that index is enabled, and is 0 otherwise.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
			{
				int penColor = PenColor;
				if (Application.Colors.IsEnableIndex(penColor))
				{
					CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
				}
				else
				{
					CGColor = 0u;
				}
			}
			string text = key + "Point.";
			int itemCount = 0;
			reader.ReadInt32(text + "Count", ref itemCount);
			// Faces are read only when at least one point was stored; a zero or missing point
			// count leaves Shape null, which matches what Write stores for a null shape.
			if (itemCount > 0)
			{
				Shape = new ValleLia.Math.Mesh();
				PointF value = default(PointF);
				int i = 0;
				if (i < itemCount)
				{
					do
					{
						reader.ReadPointF(string.Concat(text, i), ref value);
						Shape.AddVertex(value);
						i++;
					}
					while (i < itemCount);
				}
				string faceKey = key + "Face.";
				PointF value2 = default(PointF);
				itemCount = 0;
				// itemCount is reset so that a missing face count reads as zero faces instead of
				// reusing the point count.
				reader.ReadInt32(faceKey + "Count", ref itemCount);
				ushort edges = 0;
				int v0 = 0;
				int v1 = 0;
				int v2 = 0;
				int v3 = 0;
				int j = 0;
				if (j < itemCount)
				{
					do
					{
						string faceItemKey = faceKey + j + ".";
						reader.ReadPointF(faceItemKey + "Normal", ref value2);
						reader.ReadUInt16(faceItemKey + "Edges", ref edges);
						reader.ReadInt32(faceItemKey + "V0", ref v0);
						reader.ReadInt32(faceItemKey + "V1", ref v1);
						reader.ReadInt32(faceItemKey + "V2", ref v2);
						reader.ReadInt32(faceItemKey + "V3", ref v3);
						// Every face is read as four vertex indexes plus an edge word and a
						// normal; the indexes point into the vertex list just loaded, in stored
						// order.
						Shape.AddSafeFace((short)v0, (short)v1, (short)v2, (short)v3, edges, value2);
						j++;
					}
					while (j < itemCount);
				}
			}
			else
			{
				Shape = null;
			}
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			writer.WriteInt16(key + "PenColor", PenColor);
			writer.WriteInt16(key + "PenWidth", PenWidth);
			writer.WriteInt16(key + "PenPattern", PenPattern);
			writer.WriteInt16(key + "HatchStyle", HatchStyle);
			writer.WriteSingle(key + "HatchPitch", HatchPitch);
			writer.WriteInt16(key + "HatchWidth", HatchWidth);
			writer.WriteUInt32(key + "CGColor", CGColor);
			string text = key + "Point.";
			if (Shape != null)
			{
				// Vertex indexes are set up first so that face.Vertexs[n].index below matches the
				// position each vertex is written at in the point list.
				Shape.SetupVertexIndex();
				int count = Shape.Vertexs.Count;
				writer.WriteInt32(text + "Count", count);
				int i = 0;
				if (i < count)
				{
					do
					{
						ref readonly PointF point = ref Shape.Vertexs[i].Point;
						writer.WritePointF(string.Concat(text, i), point);
						i++;
					}
					while (i < count);
				}
				string key2 = key + "Face.";
				int count2 = Shape.Faces.Count;
				writer.WriteInt32(key2 + "Count", count2);
				int j = 0;
				if (j < count2)
				{
					do
					{
						string faceItemKey = key2 + j + ".";
						ValleLia.Math.Mesh.Face face = Shape.Faces[j];
						writer.WritePointF(faceItemKey + "Normal", face.Normal);
						ushort edges = face.Edges;
						writer.WriteUInt16(faceItemKey + "Edges", edges);
						// All four corners are written, even for faces that repeat a vertex,
						// matching the four V keys that Read expects.
						int index = face.Vertexs[0].index;
						writer.WriteInt32(faceItemKey + "V0", index);
						int index2 = face.Vertexs[1].index;
						writer.WriteInt32(faceItemKey + "V1", index2);
						int index3 = face.Vertexs[2].index;
						writer.WriteInt32(faceItemKey + "V2", index3);
						int index4 = face.Vertexs[3].index;
						writer.WriteInt32(faceItemKey + "V3", index4);
						j++;
					}
					while (j < count2);
				}
			}
			else
			{
				// Only the point count is written for a null shape; Read sees zero and skips the
				// face keys.
				writer.WriteInt32(text + "Count", 0);
			}
			// Keeps this object reachable until the method has finished using its fields.
			GC.KeepAlive(this);
		}

		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			if (Shape == null)
			{
				return;
			}
			// The clone is transformed and later trimmed, which leaves the stored Shape untouched.
			ValleLia.Math.Mesh mesh = Shape.Clone();
			if (drawingSurface != null)
			{
				ValleLia.Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
				mesh *= transformMatrix;
				mesh *= drawingSurface.TransformScale;
			}
			GdiItem gdiItem = null;
			GdiItem gdiItem2 = null;
			// The visible-line item is made unless the visible part is switched off; after
			// hidden-line processing it is still made when this primitive is exempt from hidden
			// lines or its visible part is drawn hidden.
			if (!NoneShowPart && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
			{
				gdiItem = new GdiItem();
				gdiItem.Hide = HideShowPart;
				gdiItem.PenColor = PenColor;
				gdiItem.PenWidth = PenWidth;
				gdiItem.PenPattern = PenPattern;
			}
			if (!NoneHidePart)
			{
				gdiItem2 = new GdiItem();
				gdiItem2.Hide = true;
				gdiItem2.PenColor = PenColor;
				gdiItem2.PenWidth = PenWidth;
				gdiItem2.PenPattern = PenPattern;
			}
			if (gdiItem != null || gdiItem2 != null)
			{
				// A list is created only for each item that exists; GetDrawLine receives null for
				// the other one.
				List<PointFArray> list = null;
				List<PointFArray> hiddenLines = null;
				if (gdiItem != null)
				{
					list = new List<PointFArray>();
				}
				if (gdiItem2 != null)
				{
					hiddenLines = new List<PointFArray>();
				}
				mesh.GetDrawLine(list, hiddenLines);
				if (gdiItem != null)
				{
					gdiItem.AddPolyline(list);
					drawEntity.AddGdiItem(gdiItem);
				}
				if (gdiItem2 != null)
				{
					gdiItem2.AddPolyline(hiddenLines);
					drawEntity.AddGdiItem(gdiItem2);
				}
			}
			// Back faces and unused vertices are removed only after the lines are taken, so the
			// outlines include every face while the hatch and fill below use only the remaining
			// faces.
			mesh.DeleteBackFace();
			mesh.PurgeVertex();
			// Hatching needs a non-zero style and the same visibility conditions as the
			// visible-line item, and it is skipped when the style lookup returns null.
			if (!NoneShowPart && HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
			{
				float hatchPitch = HatchPitch;
				short hatchStyle = HatchStyle;
				ValleLia.Tools.HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
				if (hatchStyle2 != null)
				{
					GdiItem gdiItem3 = new GdiItem();
					gdiItem3.Hide = HideShowPart;
					gdiItem3.PenColor = PenColor;
					gdiItem3.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
					// Hatch lines always use pen pattern 1 whatever the primitive's own pattern
					// is, and their width comes from the hatch style and HatchWidth.
					gdiItem3.PenPattern = 1;
					gdiItem3.AddHatch(mesh, hatchStyle2);
					drawEntity.AddGdiItem(gdiItem3);
				}
			}
			// The fill is added when painting is on for this primitive and the entity does not
			// suppress painting.
			if (ShowPaint && !drawEntity.NonePaint)
			{
				FillItem fillItem = new FillItem();
				fillItem.PenColor = PenColor;
				fillItem.Alpha = AlphaPaint;
				fillItem.Always = AlwaysPaint;
				fillItem.AddMesh(mesh);
				drawEntity.AddFillItem(fillItem);
			}
			GC.KeepAlive(this);
		}

		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			if (Shape == null)
			{
				return;
			}
			ValleLia.Math.Mesh mesh = Shape.Clone();
			if (drawingSurface != null)
			{
				ValleLia.Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
				mesh *= transformMatrix;
				mesh *= drawingSurface.TransformScale;
			}
			HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
			// HL_NotHiddenInEntity is inverted here, so by default lines are hidden by other
			// meshes of the same entity.
			hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
			hiddenEntityItem.HiddenLineInItem = true;
			hiddenEntityItem.Insulation = InsulationMesh;
			hiddenEntityItem.CrossLinePenColor = PenColor;
			hiddenEntityItem.CrossLinePenWidth = PenWidth;
			hiddenEntityItem.CrossLinePenPattern = PenPattern;
			// Outline and hatch lines go into hidden-line processing only when the visible part is
			// shown normally, is not exempt, and the entity has not finished hidden-line work yet.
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
				short hatchStyle = HatchStyle;
				if (hatchStyle != 0)
				{
					float hatchPitch = HatchPitch;
					ValleLia.Tools.HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchStyle2 != null)
					{
						HiddenLine hiddenLine2 = new HiddenLine();
						hiddenLine2.PenColor = PenColor;
						hiddenLine2.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
						hiddenLine2.PenPattern = 1;
						hiddenLine2.AddHatch(mesh, hatchStyle2);
						hiddenEntityItem.HiddenLines.Add(hiddenLine2);
					}
				}
			}
			// The lines above are taken from the full mesh; the hiding and crossing meshes below
			// hold only the faces left after back faces are removed.
			mesh.DeleteBackFace();
			mesh.PurgeVertex();
			if (!HL_NoneHideMesh)
			{
				// The same trimmed mesh object is put into each list that is enabled, so these
				// lists share one instance.
				hiddenEntityItem.HideMeshes.Add(mesh);
				// The gap list gets the mesh only when the entity's gap is positive; a gap of 0
				// leaves it out even with gap hiding enabled.
				if (!HL_NoneGapHideMesh && hiddenEntity.Gap > 0f)
				{
					hiddenEntityItem.GapHideMeshes.Add(mesh);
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

		public override void AddShadingItemsToShadingEntity(ValleLia.Shading.ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if (Shape == null || NoneShowPart || HideShowPart)
			{
				return;
			}
			// About 0.7071; a shading vertex is reused for a face only when the comparison of
			// normals below reaches this value, which sets a 45 degree smoothing limit.
			double val = System.Math.Cos(Angle.ToRadian(45.0));
			ValleLia.Shading.ShadingItem shadingItem = new ValleLia.Shading.ShadingItem();
			shadingItem.Color = CGColor;
			shadingItem.AlphaType = ShadingAlphaType;
			Dictionary<int, List<IndexAndNormalForShading>> dictionary = new Dictionary<int, List<IndexAndNormalForShading>>();
			List<int> list = new List<int>(4);
			List<bool> lineEdges = new List<bool>(4);
			// Vertex indexes must be current because vertex.index is used below to look up points
			// in Shape.Vertexs.
			Shape.SetupVertexIndex();
			foreach (ValleLia.Math.Mesh.Face face in Shape.Faces)
			{
				list.Clear();
				lineEdges.Clear();
				// Corners that are null or equal to the next corner are skipped, so a quad stored
				// as A,B,C,C becomes the triangle A,B,C, keeping the edge flags of corners 0, 1
				// and 3.
				for (int i = 0; i < 4; i++)
				{
					int nextCorner = ((i != 3) ? (i + 1) : 0);
					ValleLia.Math.Mesh.Vertex[] vertexs = face.Vertexs;
					ValleLia.Math.Mesh.Vertex vertex = vertexs[i];
					if (vertex != null && (object)vertex != (object)vertexs[nextCorner])
					{
						list.Add(vertex.index);
						// lineEdges[n] records whether the edge leaving kept corner n is drawn as
						// a line, with or without shading.
						lineEdges.Add(face.get_FaceEdgeFlag(i) == ValleLia.Math.Mesh.FaceEdgeFlags.Line || face.get_FaceEdgeFlag(i) == ValleLia.Math.Mesh.FaceEdgeFlags.LineWithoutShade);
					}
				}
				// Fewer than three distinct corners cannot form a triangle, so the face adds
				// nothing.
				if (list.Count < 3)
				{
					continue;
				}
				PointF vector = Shape.Vertexs[list[2]].Point - Shape.Vertexs[list[1]].Point;
				PointF vector2 = Shape.Vertexs[list[0]].Point;
				// The face normal is the normalised cross product of (p1 - p0) and (p2 - p1),
				// taken from the first three kept corners.
				PointF point = PointF.Cross(Shape.Vertexs[list[1]].Point - vector2, vector);
				point.Normalize();
				for (int j = 0; j < list.Count; j++)
				{
					int prevCorner;
					if (j == 0)
					{
						prevCorner = list.Count - 1;
					}
					else
					{
						prevCorner = j - 1;
					}
					// A corner between two line edges gets its own vertex with no normal and is
					// not recorded in the dictionary, so no other face shares it and the shading
					// stays separate at that crease.
					if (lineEdges[j] && lineEdges[prevCorner])
					{
						ValleLia.Math.Point normal = ValleLia.Math.Point.Empty;
						Math.Point vertex2 = Shape.Vertexs[list[j]].Point.op_Implicit();
						shadingItem.AddVertex(vertex2, normal);
						list[j] = shadingItem.VertexCount - 1;
						continue;
					}
					List<IndexAndNormalForShading> madeVertices;
					// The dictionary is keyed by mesh vertex index and holds every shading vertex
					// made from that vertex so far, one for each distinct normal direction.
					if (dictionary.ContainsKey(list[j]))
					{
						madeVertices = dictionary[list[j]];
					}
					else
					{
						madeVertices = new List<IndexAndNormalForShading>();
						dictionary[list[j]] = madeVertices;
					}
					int shadingIndex = -1;
					foreach (IndexAndNormalForShading item in madeVertices)
					{
						PointF normal2 = (PointF)item.Normal;
						if (PointF.Valvavan(point, normal2) >= val)
						{
							shadingIndex = item.Index;
							break;
						}
					}
					// No earlier copy was close enough, so a new shading vertex is added and
					// remembered with this face's normal for later faces.
					if (shadingIndex < 0)
					{
						ValleLia.Math.Point normal3 = ValleLia.Math.Point.Empty;
						Math.Point vertex3 = Shape.Vertexs[list[j]].Point.op_Implicit();
						shadingItem.AddVertex(vertex3, normal3);
						shadingIndex = shadingItem.VertexCount - 1;
						IndexAndNormalForShading indexAndNormalForShading = new IndexAndNormalForShading();
						indexAndNormalForShading.Index = shadingIndex;
						Math.Point normal4 = point.op_Implicit();
						indexAndNormalForShading.Normal = normal4;
						madeVertices.Add(indexAndNormalForShading);
					}
					// From here on list holds shading-item indexes instead of mesh indexes, which
					// is what AddTriangle and AddLine use.
					list[j] = shadingIndex;
				}
				// Four corners go to the four-index AddTriangle overload and three corners to the
				// three-index one.
				if (list.Count == 4)
				{
					shadingItem.AddTriangle((short)list[0], (short)list[1], (short)list[2], (short)list[3]);
				}
				else
				{
					shadingItem.AddTriangle((short)list[0], (short)list[1], (short)list[2]);
				}
				if (!createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
				{
					continue;
				}
				// Edge lines follow the kept corners in order, wrapping from the last back to the
				// first, and only where the edge flag is a line.
				for (int k = 0; k < list.Count; k++)
				{
					if (lineEdges[k])
					{
						int edgeEnd;
						if (k == list.Count - 1)
						{
							edgeEnd = 0;
						}
						else
						{
							edgeEnd = k + 1;
						}
						short endIndex = (short)list[edgeEnd];
						shadingItem.AddLine((short)list[k], endIndex);
					}
				}
			}
			// Vertices were all added with empty normals, so the normals are recalculated once all
			// triangles are in.
			shadingItem.ReCalcNormal(true);
			shadingEntity.Add(shadingItem);
			GC.KeepAlive(this);
		}

		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			PrimitiveList primitiveList = new PrimitiveList();
			if (Shape == null)
			{
				return primitiveList;
			}
			Box boundingBox = GetBoundingBox();
			// A mesh whose bounding box lies wholly outside the explode range produces an empty
			// list.
			if (explode2DSettings.Range.Contains3D(boundingBox) == Math.Rectangle.ContainsRes.None)
			{
				return primitiveList;
			}
			if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
			{
				PrimitiveCreator primitiveCreator = new PrimitiveCreator();
				primitiveCreator.PenColor = PenColor;
				primitiveCreator.PenWidth = PenWidth;
				primitiveCreator.PenPattern = PenPattern;
				List<PointFArray> list = new List<PointFArray>();
				// Unlike drawing, the lines and hatch here come from the stored Shape itself, with
				// no transform and no back-face removal.
				Shape.GetDrawLine(list, null);
				primitiveCreator.AddPolyline(list);
				foreach (Primitive item in primitiveCreator.List)
				{
					item.HL_NoneHiddenLine = HL_NoneHiddenLine;
					// Each generated line primitive keeps this primitive's hidden-line exemption
					// and is exploded in turn with no envelope data.
					primitiveList.AddRange(item.Explode2D(explode2DSettings, null));
				}
				short hatchStyle = HatchStyle;
				if (hatchStyle != 0)
				{
					float hatchPitch = HatchPitch;
					ValleLia.Tools.HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchStyle2 != null)
					{
						PrimitiveCreator primitiveCreator2 = new PrimitiveCreator();
						primitiveCreator2.PenColor = PenColor;
						primitiveCreator2.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
						primitiveCreator2.PenPattern = 1;
						primitiveCreator2.AddHatch(Shape, hatchStyle2);
						foreach (Primitive item2 in primitiveCreator2.List)
						{
							item2.HL_NoneHiddenLine = HL_NoneHiddenLine;
							primitiveList.AddRange(item2.Explode2D(explode2DSettings, null));
						}
					}
				}
			}
			// Paint is produced when ShowPaint is set, when painting is not suppressed unless
			// AlwaysPaint overrides that, and when not in paint-only mode unless AlwaysPaint is
			// off; for example PaintOnly with AlwaysPaint set produces no paint.
			if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
			{
				PrimitiveCreator primitiveCreator3 = new PrimitiveCreator();
				primitiveCreator3.PenColor = PenColor;
				primitiveCreator3.AlphaPaint = AlphaPaint;
				primitiveCreator3.AlwaysPaint = AlwaysPaint;
				primitiveCreator3.AddPaint(Shape);
				foreach (Primitive item3 in primitiveCreator3.List)
				{
					primitiveList.AddRange(item3.Explode2D(explode2DSettings, null));
				}
			}
			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		/// Move, Rotate, Scale and Reverse change the stored Shape in place and do nothing when it
		/// is null.
		/// </summary>
		public override void Move(Math.Point vector)
		{
			if (Shape != null)
			{
				PointF vector2 = (PointF)vector;
				Shape.Move(vector2);
				GC.KeepAlive(this);
			}
		}

		public override void Rotate(ValleLia.Math.Matrix mat)
		{
			ValleLia.Math.Mesh shape = Shape;
			if (shape != null)
			{
				shape.Rotate(mat);
				GC.KeepAlive(this);
			}
		}

		public override void Scale(double scale)
		{
			ValleLia.Math.Mesh shape = Shape;
			if (shape != null)
			{
				shape.Scale(scale);
				GC.KeepAlive(this);
			}
		}

		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			ValleLia.Math.Mesh shape = Shape;
			if (shape != null)
			{
				shape.Reverse(x, y, z);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Points are turned into the frame given by normal and vector, boxed there axis-aligned,
		/// and the box is turned back, so the box follows that plane instead of the world axes.
		/// </summary>
		public override Box GetBoundingBox(Math.Point normal, Math.Point vector)
		{
			PointArray pointArray = new PointArray();
			if (Shape != null)
			foreach (ValleLia.Math.Mesh.Vertex vertex in Shape.Vertexs)
			{
				Math.Point point = vertex.Point.op_Implicit();
				pointArray.Add(point);
			}
			ValleLia.Math.Matrix mat = ValleLia.Math.Matrix.ToPlane(normal, vector);
			pointArray.Rotate(mat);
			Box boundingBox = pointArray.GetBoundingBox();
			ValleLia.Math.Matrix mat2 = ValleLia.Math.Matrix.FromPlane(normal, vector);
			boundingBox.Rotate(mat2);
			GC.KeepAlive(this);
			return boundingBox;
		}

		public override Box GetBoundingBox()
		{
			// The first face whose first three corners give a non-zero normal, cross of (v1 - v0)
			// and (v2 - v1), and a non-zero first edge sets the box plane; faces with collinear
			// corners are passed over.
			for (int faceIndex = 0; Shape != null && faceIndex < Shape.Faces.Count; faceIndex++)
			{
				ValleLia.Math.Mesh.Face face = Shape.Faces[faceIndex];
				ValleLia.Math.Mesh.Vertex[] vertexs = face.Vertexs;
				if (vertexs[0] != null)
				{
					ValleLia.Math.Mesh.Vertex vertex = vertexs[1];
					if (vertex != null)
					{
						ValleLia.Math.Mesh.Vertex vertex2 = vertexs[2];
						if (vertex2 != null)
						{
							Math.Point b = (vertex2.Point - vertex.Point).op_Implicit();
							ValleLia.Math.Mesh.Vertex[] vertexs2 = face.Vertexs;
							Math.Point a = (vertexs2[1].Point - vertexs2[0].Point).op_Implicit();
							Math.Point point = Math.Point.Cross(a, b);
							ValleLia.Math.Mesh.Vertex[] vertexs3 = face.Vertexs;
							Math.Point vector = (vertexs3[1].Point - vertexs3[0].Point).op_Implicit();
							point.Normalize();
							vector.Normalize();
							if (!point.IsEmpty() && !vector.IsEmpty())
							{
								return GetBoundingBox(point, vector);
							}
						}
					}
				}
			}
			// With no usable face or a null shape, the world XY plane with the X axis is used.
			Math.Point vector2 = Math.Point.XVector;
			Math.Point normal = Math.Point.ZVector;
			Box boundingBox = GetBoundingBox(normal, vector2);
			GC.KeepAlive(this);
			return boundingBox;
		}

		public override ValleLia.Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			if (Shape == null)
			{
				return null;
			}
			// A clone is returned, so the caller can change it freely without altering this
			// primitive.
			ValleLia.Math.Mesh result = Shape.Clone();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Stores the same seven settings under the same key suffixes that SetParameter reads back.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			short value7 = PenColor;
			parameter.SetValue(targetName + "PenColor", value7);
			short value6 = PenWidth;
			parameter.SetValue(targetName + "PenWidth", value6);
			short value5 = PenPattern;
			parameter.SetValue(targetName + "PenPattern", value5);
			short value4 = HatchStyle;
			parameter.SetValue(targetName + "HatchStyle", value4);
			float value3 = HatchPitch;
			parameter.SetValue(targetName + "HatchPitch", value3);
			short value2 = HatchWidth;
			parameter.SetValue(targetName + "HatchWidth", value2);
			uint value = CGColor;
			parameter.SetValue(targetName + "CGColor", value);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each value is read into its field by reference under the same key suffixes GetParameter
		/// writes.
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
			GC.KeepAlive(this);
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			// Only the requested axis gets a scale entry, always 1.0; any other axis value writes
			// nothing.
			switch (axis)
			{
			case Primitive.ParameterAxis.X:
				parameter.SetValue(targetName + "X_Scale", 1.0);
				break;
			case Primitive.ParameterAxis.Y:
				parameter.SetValue(targetName + "Y_Scale", 1.0);
				break;
			case Primitive.ParameterAxis.Z:
				parameter.SetValue(targetName + "Z_Scale", 1.0);
				break;
			}
			GC.KeepAlive(this);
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
			// The first stored vertex is the base point, and an empty vertex list gives
			// Point.Empty.
			if (Shape.Vertexs.Count > 0)
			{
				Math.Point result = Shape.Vertexs[0].Point.op_Implicit();
				GC.KeepAlive(this);
				return result;
			}
			Math.Point result2 = Math.Point.Empty;
			GC.KeepAlive(this);
			return result2;
		}
	}
}
