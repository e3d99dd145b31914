/*
 * Models a box-section steel member as sixteen corner points and sixteen quad faces, and feeds
 * them to the drawing, hidden-line and shading outputs. GetPoints is the only place the corners
 * are computed. Edges calls it with model values, and GetSurfacePoints calls it with values mapped
 * onto a drawing surface and optionally grown. CreateMesh then joins the points using the static
 * face table. The drawing and hidden-line output work on meshes built from surface points, while
 * shading and the bounding box use Edges in model coordinates. Move, Rotate, Scale and Reverse
 * change only stored fields, so every derived shape is recomputed on its next use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Box steel (a square or rectangular hollow section): SizeB wide along Vector, SizeA high along
	/// YVector, walls Thickness thick, Depth long along Normal. BasePoint is the centre of the
	/// section halfway along Depth. Either end may be cut on a slant: the cut type names the side
	/// that is pulled back most (Top and Bottom lie across Vector, Upper and Lower across YVector),
	/// by the section size times tan(cut angle in degrees); the opposite side keeps its length.
	/// </summary>
	[Serializable]
	public class SteelOfOType : Primitive
	{
		/// <summary>
		/// None adds no pull-back at any angle, because GetPoints leaves the distance at zero for
		/// it; each of the other four picks which section coordinate sets the pull-back.
		/// </summary>
		public enum CutTypeFlag
		{
			None,
			Top,
			Bottom,
			Upper,
			Lower,
		}

		/// <summary>
		/// Pen and hatch settings pass straight into the GdiItems built in
		/// AddDrawItemsToDrawEntity, where a HatchStyle of 0 turns hatching off.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// Colour given to the ShadingItem; Read derives it from the PenColor palette entry when
		/// the file holds no CGColor.
		/// </summary>
		public uint CGColor;

		/// <summary>
		/// BasePoint is the only positional field, so Move shifts it alone; Normal and Vector are
		/// directions, and YVector is derived from them.
		/// </summary>
		public Math.Point BasePoint;
		public Math.Point Normal;
		public Math.Point Vector;
		public double SizeA;
		public double SizeB;
		public double Thickness;
		public double Depth;
		/// <summary>
		/// When set, hidden edges are drawn with BrokenLinePenPattern instead of being left out.
		/// </summary>
		public bool HaveBrokenLine;
		public const short BrokenLinePenPattern = 2;

		/// <summary>
		/// GetPoints takes these angles in degrees, and Reverse swaps the lower and upper settings.
		/// </summary>
		public CutTypeFlag CutTypeOfLower;
		public double CutAngleOfLower;
		public CutTypeFlag CutTypeOfUpper;
		public double CutAngleOfUpper;

		/// <summary>
		/// Corner order of Edges: outer corners 0-3 and inner corners 4-7 of the lower end, then the
		/// same of the upper end (8-11, 12-15), each ring counter-clockwise seen from the Normal side.
		/// </summary>
		private static readonly int[] cornerSignX = { 1, 1, -1, -1 };
		/// <summary>
		/// Read as pairs, the two arrays put corner 0 at (+SizeB/2, -SizeA/2), corner 1 at (+, +),
		/// corner 2 at (-, +) and corner 3 at (-, -) along Vector and YVector.
		/// </summary>
		private static readonly int[] cornerSignY = { -1, 1, 1, -1 };

		/// <summary>
		/// The faces as four corner indices into Edges, ordered so that each face's normal points
		/// out of the steel, with the edges (0-1, 1-2, 2-3, 3-0) that are drawn as lines. The seams
		/// across the end rings are not drawn.
		/// </summary>
		private static readonly int[][] faces = CreateFaces();
		/// <summary>
		/// faceLines[f] belongs to faces[f]; both builders add four entries per i in the same
		/// order, so reordering one without the other attaches drawn edges to the wrong face.
		/// </summary>
		private static readonly bool[][] faceLines = CreateFaceLines();

		/// <summary>
		/// Sixteen faces come out, four per side i, where j is the next corner and wraps from 3 to
		/// 0. For i = 1 they are outer {1, 2, 10, 9}, inner {6, 5, 13, 14}, lower end {1, 5, 6, 2}
		/// and upper end {9, 10, 14, 13}.
		/// </summary>
		private static int[][] CreateFaces()
		{
			List<int[]> list = new List<int[]>();
			for (int i = 0; i < 4; i++)
			{
				int j = (i + 1) % 4;
				list.Add(new[] { i, j, 8 + j, 8 + i });					// outer side
				list.Add(new[] { 4 + j, 4 + i, 12 + i, 12 + j });			// inner side
				list.Add(new[] { i, 4 + i, 4 + j, j });					// lower end
				list.Add(new[] { 8 + i, 8 + j, 12 + j, 12 + i });			// upper end
			}
			return list.ToArray();
		}

		private static bool[][] CreateFaceLines()
		{
			List<bool[]> list = new List<bool[]>();
			for (int i = 0; i < 4; i++)
			{
				list.Add(new[] { true, true, true, true });
				list.Add(new[] { true, true, true, true });
				// On the lower end face, edges 0-1 and 2-3 are the seams between the rings, and
				// 1-2 and 3-0 are the inner and outer borders. The upper end face starts with its
				// outer border, so its pattern is the swap of this one.
				list.Add(new[] { false, true, false, true });
				list.Add(new[] { true, false, true, false });
			}
			return list.ToArray();
		}

		/// <summary>
		/// Third axis of the section, along which SizeA is measured; swapping the operands would
		/// flip it and mirror every corner.
		/// </summary>
		public Math.Point YVector
		{
			get { return Math.Point.Cross(Normal, Vector); }
		}

		/// <summary>
		/// Centre of the uncut lower end, the same point GetPoints uses as its lower centre.
		/// </summary>
		public Math.Point CenterOfLower
		{
			get { return BasePoint - Normal * (Depth * 0.5); }
		}

		/// <summary>
		/// The outer outline of the lower end before any cut.
		/// </summary>
		public Math.Rectangle ShapeOfLower
		{
			get
			{
				Math.Rectangle r = new Math.Rectangle();
				r.Normal = Normal;
				r.Vector = Vector;
				r.Center = CenterOfLower;
				// Width runs along Vector and Height along YVector, matching how GetPoints uses
				// SizeB and SizeA.
				r.Width = SizeB;
				r.Height = SizeA;
				return r;
			}
		}

		/// <summary>
		/// The sixteen corners with the end cuts applied (order as for cornerSignX).
		/// </summary>
		public PointArray Edges
		{
			get
			{
				// Recomputed on every read, so code that needs the points more than once keeps the
				// returned array, as the shading and bounding-box code do.
				return GetPoints(BasePoint, Normal, Vector, SizeA, SizeB, Thickness, Depth,
					CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper);
			}
		}

		public override bool Is2D
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return false; }
		}

		/// <summary>
		/// Returns sixteen points indexed end * 8 + ring * 4 + corner, with ring 0 outer and ring 1
		/// inner. Every value is passed in, so the same code serves model coordinates and scaled,
		/// grown surface coordinates.
		/// </summary>
		private static PointArray GetPoints(Math.Point basePoint, Math.Point normal, Math.Point vector, double sizeA, double sizeB, double thickness, double depth,
			CutTypeFlag cutTypeOfLower, double cutAngleOfLower, CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper)
		{
			PointArray points = new PointArray();
			Math.Point yVector = Math.Point.Cross(normal, vector);
			Math.Point lower = basePoint - normal * (depth * 0.5);
			Math.Point upper = basePoint + normal * (depth * 0.5);
			for (int end = 0; end < 2; end++)
			{
				Math.Point center = end == 0 ? lower : upper;
				CutTypeFlag cutType = end == 0 ? cutTypeOfLower : cutTypeOfUpper;
				double cutAngle = end == 0 ? cutAngleOfLower : cutAngleOfUpper;
				// The lower end is pulled back along +Normal and the upper end along -Normal, so
				// both cuts bite into the member.
				Math.Point cutDirection = end == 0 ? normal : -normal;
				// A zero angle gives tan 0 and no pull-back; the same tangent serves both rings of
				// this end.
				double tan = System.Math.Tan(Angle.ToRadian(cutAngle));
				for (int ring = 0; ring < 2; ring++)
				{
					// The inner ring is inset by thickness on every side; a thickness of half a
					// size or more makes that half-size zero or negative.
					double halfB = ring == 0 ? sizeB * 0.5 : sizeB * 0.5 - thickness;
					double halfA = ring == 0 ? sizeA * 0.5 : sizeA * 0.5 - thickness;
					for (int i = 0; i < 4; i++)
					{
						double x = cornerSignX[i] * halfB;
						double y = cornerSignY[i] * halfA;
						Math.Point p = center + vector * x + yVector * y;
						double distance = 0.0;
						switch (cutType)
						{
							// Distances use the outer half-size on both rings, so inner corners
							// lie on the same slanted plane. Example: sizeB 100, thickness 5, Top
							// at 45 degrees: outer corners at x = +50 move 100, inner at +45 move
							// 95, inner at -45 move 5, and outer at -50 stay put.
							case CutTypeFlag.Top: distance = x + sizeB * 0.5; break;
							case CutTypeFlag.Bottom: distance = sizeB * 0.5 - x; break;
							case CutTypeFlag.Upper: distance = y + sizeA * 0.5; break;
							case CutTypeFlag.Lower: distance = sizeA * 0.5 - y; break;
						}
						// The shift is along the member axis only, so the outline seen along
						// Normal is unchanged.
						points.Add(p + cutDirection * (distance * tan));
					}
				}
			}
			return points;
		}

		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			// Built from the model-coordinate Edges, unlike the drawing paths, which use surface
			// points.
			return CreateMesh(Edges);
		}

		/// <summary>
		/// Vertices are the sixteen points in order, so face indices refer to them directly; the
		/// short casts stay in range since indices stop at 15.
		/// </summary>
		private static Math.Mesh CreateMesh(PointArray points)
		{
			Math.Mesh mesh = new Math.Mesh();
			mesh.AddVertex(points);
			for (int f = 0; f < faces.Length; f++)
			{
				int[] face = faces[f];
				bool[] lines = faceLines[f];
				mesh.AddFace((short)face[0], (short)face[1], (short)face[2], (short)face[3],
					EdgeFlag(lines[0]), EdgeFlag(lines[1]), EdgeFlag(lines[2]), EdgeFlag(lines[3]));
			}
			return mesh;
		}

		private static Math.Mesh.FaceEdgeFlags EdgeFlag(bool line)
		{
			return line ? Math.Mesh.FaceEdgeFlags.Edge : Math.Mesh.FaceEdgeFlags.None;
		}

		/// <summary>
		/// The corners in surface coordinates, or in model coordinates without a surface.
		/// </summary>
		private PointArray GetSurfacePoints(IDrawingSurface drawingSurface, double grow)
		{
			Math.Point basePoint = BasePoint, normal = Normal, vector = Vector;
			double scale = 1.0;
			if (drawingSurface != null)
			{
				// BasePoint is transformed and then scaled, but Normal and Vector are only
				// transformed: they are directions, and the scale enters through the sizes below.
				basePoint *= drawingSurface.TransformMatrix;
				basePoint *= drawingSurface.TransformScale;
				normal *= drawingSurface.TransformMatrix;
				vector *= drawingSurface.TransformMatrix;
				scale = drawingSurface.TransformScale;
			}
			// grow is added twice to SizeA, SizeB and Depth, widening each side by grow, while
			// Thickness only scales, so the inner hole widens by grow as well. Example: SizeA 100,
			// scale 0.5, Thickness 5 and grow 2 give an outer half of 27 and an inner half of
			// 24.5, against 25 and 22.5 with no grow.
			return GetPoints(basePoint, normal, vector, SizeA * scale + grow * 2, SizeB * scale + grow * 2, Thickness * scale, Depth * scale + grow * 2,
				CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper);
		}

		public override Primitive Clone()
		{
			SteelOfOType steel = new SteelOfOType();
			// Copy does the field transfer, so Clone stays in step with it.
			steel.Copy(this);
			return steel;
		}

		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			// When the source is another Primitive type, only the base fields are copied.
			SteelOfOType source = sourcePrimitive as SteelOfOType;
			if (source != null)
			{
				PenColor = source.PenColor;
				PenWidth = source.PenWidth;
				PenPattern = source.PenPattern;
				HatchStyle = source.HatchStyle;
				HatchPitch = source.HatchPitch;
				HatchWidth = source.HatchWidth;
				CGColor = source.CGColor;
				BasePoint = source.BasePoint;
				Normal = source.Normal;
				Vector = source.Vector;
				SizeA = source.SizeA;
				SizeB = source.SizeB;
				Thickness = source.Thickness;
				Depth = source.Depth;
				HaveBrokenLine = source.HaveBrokenLine;
				CutTypeOfLower = source.CutTypeOfLower;
				CutAngleOfLower = source.CutAngleOfLower;
				CutTypeOfUpper = source.CutTypeOfUpper;
				CutAngleOfUpper = source.CutAngleOfUpper;
			}
		}

		/// <summary>
		/// The keys are those of Write. Files without CGColor take the palette colour of PenColor.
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
			// CGColor has to be read after PenColor, because the fallback looks up the colour just
			// read into PenColor; an index the palette rejects gives 0.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
			{
				CGColor = Application.Colors.IsEnableIndex(PenColor) ? (uint)Application.Colors[PenColor].Color.ToArgb() : 0;
			}
			reader.ReadPoint(key + "BasePoint", ref BasePoint);
			reader.ReadVector(key + "Normal", ref Normal);
			reader.ReadVector(key + "Vector", ref Vector);
			reader.ReadDouble(key + "SizeA", ref SizeA);
			reader.ReadDouble(key + "SizeB", ref SizeB);
			reader.ReadDouble(key + "Thickness", ref Thickness);
			reader.ReadDouble(key + "Depth", ref Depth);
			reader.ReadBoolean(key + "HaveBrokenLine", ref HaveBrokenLine);
			reader.ReadEnum(key + "CutTypeOfLower", ref CutTypeOfLower);
			reader.ReadDouble(key + "CutAngleOfLower", ref CutAngleOfLower);
			reader.ReadEnum(key + "CutTypeOfUpper", ref CutTypeOfUpper);
			reader.ReadDouble(key + "CutAngleOfUpper", ref CutAngleOfUpper);
		}

		/// <summary>
		/// Key names and types must match Read, which fills the same fields under the same
		/// suffixes.
		/// </summary>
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
			writer.WritePoint(key + "BasePoint", BasePoint);
			writer.WriteVector(key + "Normal", Normal);
			writer.WriteVector(key + "Vector", Vector);
			writer.WriteDouble(key + "SizeA", SizeA);
			writer.WriteDouble(key + "SizeB", SizeB);
			writer.WriteDouble(key + "Thickness", Thickness);
			writer.WriteDouble(key + "Depth", Depth);
			writer.WriteBoolean(key + "HaveBrokenLine", HaveBrokenLine);
			writer.WriteEnum(key + "CutTypeOfLower", CutTypeOfLower);
			writer.WriteDouble(key + "CutAngleOfLower", CutAngleOfLower);
			writer.WriteEnum(key + "CutTypeOfUpper", CutTypeOfUpper);
			writer.WriteDouble(key + "CutAngleOfUpper", CutAngleOfUpper);
		}

		/// <summary>
		/// The visible edges of the mesh in surface coordinates; the hidden ones as broken lines when
		/// HaveBrokenLine is set; the hatch over the faces seen from the front.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// Parts with HideShowPart set still add their items, each marked Hide.
			if (NoneShowPart)
			{
				return;
			}
			Math.Mesh mesh = CreateMesh(GetSurfacePoints(drawingSurface, 0.0));
			List<PointFArray> showLines = new List<PointFArray>();
			// hideLines stays null when HaveBrokenLine is off, and the broken-line item below is
			// then skipped.
			List<PointFArray> hideLines = HaveBrokenLine ? new List<PointFArray>() : null;
			mesh.GetDrawLine(showLines, hideLines);

			GdiItem lineItem = new GdiItem();
			lineItem.Hide = HideShowPart;
			lineItem.PenColor = PenColor;
			lineItem.PenWidth = PenWidth;
			lineItem.PenPattern = PenPattern;
			lineItem.AddPolyline(showLines);
			drawEntity.AddGdiItem(lineItem);

			if (hideLines != null && hideLines.Count > 0)
			{
				GdiItem brokenItem = new GdiItem();
				brokenItem.Hide = HideShowPart;
				brokenItem.PenColor = PenColor;
				brokenItem.PenWidth = PenWidth;
				// Same pen as the visible lines except for the fixed BrokenLinePenPattern.
				brokenItem.PenPattern = BrokenLinePenPattern;
				brokenItem.AddPolyline(hideLines);
				drawEntity.AddGdiItem(brokenItem);
			}

			if (HatchStyle != 0)
			{
				HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
				if (hatchStyle != null)
				{
					// The line output above was taken from the full mesh, so this culling affects
					// only the hatch.
					mesh.DeleteBackFace();
					mesh.PurgeVertex();
					GdiItem hatchItem = new GdiItem();
					hatchItem.Hide = HideShowPart;
					hatchItem.PenColor = PenColor;
					hatchItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
					hatchItem.PenPattern = 1;
					hatchItem.AddHatch(mesh, hatchStyle);
					drawEntity.AddGdiItem(hatchItem);
				}
			}
		}

		/// <summary>
		/// The edge lines for hidden-line processing inside the item, and the front faces as the
		/// meshes that hide other lines, as the other steels do.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			HiddenEntityItem item = new HiddenEntityItem();
			item.HiddenLineInEntity = !HL_NotHiddenInEntity;
			item.Insulation = InsulationMesh;
			item.CrossLinePenColor = PenColor;
			item.CrossLinePenWidth = PenWidth;
			item.CrossLinePenPattern = PenPattern;

			// Edge lines are added only for a visible part, when hidden lines are wanted and the
			// entity has not finished its hidden-line pass.
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				HiddenLine lines = new HiddenLine();
				lines.PenColor = PenColor;
				lines.PenWidth = PenWidth;
				lines.PenPattern = PenPattern;
				List<PointFArray> showLines = new List<PointFArray>();
				// This mesh keeps its back faces for the line output; a second mesh is built below
				// for culling.
				CreateMesh(GetSurfacePoints(drawingSurface, 0.0)).GetDrawLine(showLines, null);
				lines.AddPolyline(showLines);
				item.HiddenLineInItem = true;
				item.HiddenLines.Add(lines);
			}

			// The culled mesh goes into up to four lists, chosen by the flags below.
			Math.Mesh mesh = CreateMesh(GetSurfacePoints(drawingSurface, 0.0));
			mesh.DeleteBackFace();
			mesh.PurgeVertex();
			if (!HL_NoneHideMesh)
			{
				item.HideMeshes.Add(mesh);
				float gap = hiddenEntity.Gap;
				if (!HL_NoneGapHideMesh && gap > 0)
				{
					// Grown by the entity gap on every side through GetSurfacePoints, and built
					// only when hide meshes are wanted and the gap is positive.
					Math.Mesh gapMesh = CreateMesh(GetSurfacePoints(drawingSurface, gap));
					gapMesh.DeleteBackFace();
					gapMesh.PurgeVertex();
					item.GapHideMeshes.Add(gapMesh);
				}
			}
			if (!HL_NoneCrossLineMesh)
			{
				item.CrossLineMeshes.Add(mesh);
			}
			if (!HL_NoneHideMeshInEntity)
			{
				item.HideMeshesInEntity.Add(mesh);
			}
			if (!HL_NoneCrossLineMeshInEntity)
			{
				item.CrossLineMeshesInEntity.Add(mesh);
			}
			hiddenEntity.Add(item);
		}

		/// <summary>
		/// Each face gets its own four vertices with its flat normal; the drawn edges become edge
		/// lines when the settings ask for them.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Unlike the drawing path, parts with HideShowPart set add nothing to shading.
			if (NoneShowPart || HideShowPart)
			{
				return;
			}
			ShadingItem item = new ShadingItem();
			item.Color = CGColor;
			item.AlphaType = ShadingAlphaType;
			bool edgeLine = createSettings.get_CreateEdgeLine(shadingEntity.MaterialType);
			// Model coordinates, not surface ones, read once because Edges recomputes on each
			// access.
			PointArray points = Edges;
			for (int f = 0; f < faces.Length; f++)
			{
				int[] face = faces[f];
				// The face order makes this cross product of edges p0→p1 and p1→p2 point out of
				// the steel.
				Math.Point normal = Math.Point.Cross(points[face[1]] - points[face[0]], points[face[2]] - points[face[1]]).UnitVector();
				// VertexCount before the adds is the index of this face's first vertex: 0 for face
				// 0, 4 for face 1, up to 60 for face 15.
				short first = (short)item.VertexCount;
				for (int i = 0; i < 4; i++)
				{
					item.AddVertex(points[face[i]], normal);
				}
				item.AddTriangle(first, (short)(first + 1), (short)(first + 2), (short)(first + 3));
				if (edgeLine)
				{
					for (int i = 0; i < 4; i++)
					{
						if (faceLines[f][i])
						{
							// (i + 1) % 4 closes the loop, so edge 3 joins the fourth vertex back
							// to the first.
							item.AddLine((short)(first + i), (short)(first + (i + 1) % 4));
						}
					}
				}
			}
			shadingEntity.Add(item);
		}

		public override void Move(Math.Point vector)
		{
			// Every other shape is placed relative to BasePoint, so moving it moves the whole
			// member, cuts included.
			BasePoint += vector;
		}

		public override void Rotate(Matrix mat)
		{
			// Applies the matrix to the position and both directions; the sizes and cut angles are
			// unchanged.
			BasePoint *= mat;
			Normal *= mat;
			Vector *= mat;
		}

		public override void Scale(double scale)
		{
			// BasePoint is scaled about the origin along with the sizes. Cut angles need no change
			// because the pull-back grows with the section sizes.
			BasePoint *= scale;
			SizeA *= scale;
			SizeB *= scale;
			Thickness *= scale;
			Depth *= scale;
		}

		/// <summary>
		/// As for the lip steel: Normal is turned round before the mirror so the section keeps its
		/// handedness, and the two ends, which trade places, swap their cuts.
		/// </summary>
		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			// With no axis chosen nothing changes, so Normal is never flipped on its own.
			if (x || y || z)
			{
				BasePoint.Reverse(x, y, z);
				Vector.Reverse(x, y, z);
				Normal.Reverse();
				Normal.Reverse(x, y, z);
				Calc.Swap(ref CutTypeOfUpper, ref CutTypeOfLower);
				Calc.Swap(ref CutAngleOfUpper, ref CutAngleOfLower);
			}
		}

		/// <summary>
		/// The box round the section, its depth reaching the furthest corner of each end (cuts pull
		/// corners in, never out). Center is the middle of the box's lower face.
		/// </summary>
		public override Box GetBoundingBox()
		{
			PointArray points = Edges;
			// Both start at zero, so each extent counts from BasePoint and is never negative.
			double lower = 0.0, upper = 0.0;
			for (int i = 0; i < points.Count; i++)
			{
				double distance = Math.Point.Valvavan(points[i] - BasePoint, Normal);
				lower = System.Math.Max(lower, -distance);
				upper = System.Math.Max(upper, distance);
			}
			Box box = new Box();
			// Width and Height are the uncut section sizes; only the depth reflects the cuts.
			box.Width = SizeB;
			box.Height = SizeA;
			box.Depth = lower + upper;
			box.Normal = Normal;
			box.Vector = Vector;
			box.Center = BasePoint - Normal * lower;
			return box;
		}

		/// <summary>
		/// Keys mirror SetParameter one for one.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.SetValue(targetName + "PenColor", PenColor);
			parameter.SetValue(targetName + "PenWidth", PenWidth);
			parameter.SetValue(targetName + "PenPattern", PenPattern);
			parameter.SetValue(targetName + "HatchStyle", HatchStyle);
			parameter.SetValue(targetName + "HatchPitch", HatchPitch);
			parameter.SetValue(targetName + "HatchWidth", HatchWidth);
			parameter.SetValue(targetName + "CGColor", CGColor);
			parameter.SetValue(targetName + "BasePoint", BasePoint);
			parameter.SetValue(targetName + "Normal", Normal);
			parameter.SetValue(targetName + "Vector", Vector);
			parameter.SetValue(targetName + "SizeA", SizeA);
			parameter.SetValue(targetName + "SizeB", SizeB);
			parameter.SetValue(targetName + "Thickness", Thickness);
			parameter.SetValue(targetName + "Depth", Depth);
			parameter.SetValue(targetName + "CutTypeOfLower", CutTypeOfLower);
			parameter.SetValue(targetName + "CutAngleOfLower", CutAngleOfLower);
			parameter.SetValue(targetName + "CutTypeOfUpper", CutTypeOfUpper);
			parameter.SetValue(targetName + "CutAngleOfUpper", CutAngleOfUpper);
		}

		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
			parameter.GetValue(targetName + "CGColor", ref CGColor);
			parameter.GetValue(targetName + "BasePoint", ref BasePoint);
			parameter.GetValue(targetName + "Normal", ref Normal);
			parameter.GetValue(targetName + "Vector", ref Vector);
			parameter.GetValue(targetName + "SizeA", ref SizeA);
			parameter.GetValue(targetName + "SizeB", ref SizeB);
			parameter.GetValue(targetName + "Thickness", ref Thickness);
			parameter.GetValue(targetName + "Depth", ref Depth);
			parameter.GetValue(targetName + "CutTypeOfLower", ref CutTypeOfLower);
			parameter.GetValue(targetName + "CutAngleOfLower", ref CutAngleOfLower);
			parameter.GetValue(targetName + "CutTypeOfUpper", ref CutTypeOfUpper);
			parameter.GetValue(targetName + "CutAngleOfUpper", ref CutAngleOfUpper);
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		public override short GetPenColor() { return PenColor; }
		public override short GetPenWidth() { return PenWidth; }
		public override short GetPenPattern() { return PenPattern; }
		public override short GetHatchStyle() { return HatchStyle; }
		public override float GetHatchPitch() { return HatchPitch; }
		public override short GetHatchWidth() { return HatchWidth; }
		public override uint GetCGColor() { return CGColor; }
		public override void SetPenColor(short penColor) { PenColor = penColor; }
		public override void SetPenWidth(short penWidth) { PenWidth = penWidth; }
		public override void SetPenPattern(short penPattern) { PenPattern = penPattern; }
		public override void SetHatchStyle(short hatchStyle) { HatchStyle = hatchStyle; }
		public override void SetHatchPitch(float hatchPitch) { HatchPitch = hatchPitch; }
		public override void SetHatchWidth(short hatchWidth) { HatchWidth = hatchWidth; }
		public override void SetCGColor(uint cgColor) { CGColor = cgColor; }

		public override Math.Point GetBasePoint()
		{
			return BasePoint;
		}

		/// <summary>
		/// Cut angles count only where a cut type is set.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// A different Primitive type is never near.
			SteelOfOType other = primitive as SteelOfOType;
			if (other == null)
			{
				return false;
			}
			// Only geometry and cut settings are compared; pen, hatch and colour values play no
			// part. An angle is skipped when its cut type is None, since GetPoints then ignores
			// it.
			return BasePoint.IsNear(other.BasePoint, epsilon)
				&& Normal.IsNear(other.Normal, epsilon)
				&& Vector.IsNear(other.Vector, epsilon)
				&& Calc.IsNearValue(SizeA, other.SizeA, epsilon)
				&& Calc.IsNearValue(SizeB, other.SizeB, epsilon)
				&& Calc.IsNearValue(Thickness, other.Thickness, epsilon)
				&& Calc.IsNearValue(Depth, other.Depth, epsilon)
				&& CutTypeOfLower == other.CutTypeOfLower
				&& (CutTypeOfLower == CutTypeFlag.None || Calc.IsNearValue(CutAngleOfLower, other.CutAngleOfLower, epsilon))
				&& CutTypeOfUpper == other.CutTypeOfUpper
				&& (CutTypeOfUpper == CutTypeFlag.None || Calc.IsNearValue(CutAngleOfUpper, other.CutAngleOfUpper, epsilon));
		}
	}
}
