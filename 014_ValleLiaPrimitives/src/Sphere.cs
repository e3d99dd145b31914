/*
 * Represents a sphere primitive stored as one circle (centre, radius, normal and reference
 * vector), with pen, hatch and shading colour attributes, and converts it into the forms the rest
 * of the program consumes. CreateMeshProc builds meshes ring by ring and serves both the public
 * CreateMesh helpers and the hidden-line path. The shading path builds its own full sphere of
 * vertices, each with an outward normal. For 2D drawing and explosion the sphere is reduced to its
 * silhouette circle, with the normal forced to Z and the reference vector to X. Read/Write and
 * Get/SetParameter use matching key suffixes, each prefixed by the caller's key.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	[Serializable]
	public class Sphere : Primitive
	{
		/// <summary>
		/// Pen index. Read also uses it as the palette index for deriving CGColor when that key is
		/// missing, and it colours outlines, hatches and fills.
		/// </summary>
		public Int16	PenColor;
		public Int16	PenWidth;
		public Int16	PenPattern;
		public Int16	HatchStyle;
		/// <summary>
		/// Passed together with HatchStyle to look up the hatch pattern whenever hatching is drawn.
		/// </summary>
		public Single	HatchPitch;
		public Int16	HatchWidth;
		/// <summary>
		/// Packed ARGB colour used only by the shading item; Read falls back to the palette colour
		/// of PenColor when it is not stored.
		/// </summary>
		public UInt32	CGColor;
		/// <summary>
		/// Holds the whole sphere geometry; Normal is the pole axis used by meshes, search points
		/// and the bounding box.
		/// </summary>
		public Math.Circle	Shape;
		/// <summary>
		/// A sphere reports itself as 3D even though 2D output draws it as a circle.
		/// </summary>
		public override bool Is2D
		{
			get { return false; }
		}

		/// <summary>
		/// 指定された円の上半分の球体メッシュの頂点列を計算する関数
		/// </summary>
		/// <param name="shape">円</param>
		/// <param name="gap">円の半径に gap を加算した円から計算する（負の場合は減算）</param>
		/// <returns>球体のメッシュ</returns>
		public static Math.Mesh CreateMeshHalf(Math.Circle shape,double gap)
		{
			// Half mode starts at the equator ring, so the mesh covers only the hemisphere on the
			// +Normal side and uses the default division setting.
			return CreateMeshProc(Calc.DefaultDivideSetting,shape,gap,true);
		}

		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			// Builds the full sphere at the stored radius with the caller's division setting;
			// unlike the static overloads, no gap is applied.
			return CreateMeshProc(divideSetting,Shape,0,false);
		}

		/// <summary>
		/// 指定された円の球体メッシュの頂点列を計算する関数
		/// </summary>
		/// <param name="shape">円</param>
		/// <param name="gap">円の半径に gap を加算した円データから計算する（負の場合は減算）</param>
		/// <returns>球体のメッシュ</returns>
		public static Math.Mesh CreateMesh(Math.Circle shape,double gap)
		{
			return CreateMeshProc(Calc.DefaultDivideSetting,shape,gap,false);
		}

		/// <summary>
		/// Builds a mesh from horizontal rings stacked along the normal, then joins each pair of
		/// neighbouring rings with a loop face. Full mode produces 2*count+1 rings from the -Normal
		/// pole to the +Normal pole; half mode produces count+1 rings from the equator up to the
		/// +Normal pole.
		/// </summary>
		private static Math.Mesh CreateMeshProc(DivideSetting divideSetting,Math.Circle shape,double gap,bool isHalf)
		{
			// gap が 0 以外の場合は shape の半径に加える
			if (gap != 0) {
				// A positive gap enlarges the sphere and a negative gap shrinks it; all later ring
				// sizes use the adjusted radius.
				shape.Radius = shape.Radius + gap;
			}

			double	radius = shape.Radius;
			// One more than the divisions of a quarter arc, so that k = ±count falls exactly on a
			// pole. For example, 3 divisions give count 4 and rings every 22.5 degrees.
			int		count = Calc.GetDivideCount(divideSetting,90,radius) + 1;
			int		vcount = Calc.GetDivideCount(divideSetting,360,radius);
			Math.Point	normalVector = shape.Normal * radius;
			Math.Mesh	mesh = new Math.Mesh();
			// Half meshes start at the equator (k = 0). Full meshes start at the -Normal pole (k =
			// -count).
			int		start = (isHalf) ? 0 : (-count);
		
			{
				int	k;
				for (k = start; k <= count; k++) {
					int			i;
					PointArray			vertices;
				
					// At a pole the ring collapses to a single point. It is still repeated vcount
					// times so every row has the same vertex count and the face indexing below
					// stays uniform.
					if ((k == (-count)) || (k == count)) {
						// 極は同一点を分割数分並べる
						vertices = new PointArray();
						if (0 < vcount) {
							for (i = 1; i <= vcount; i++) {
								if (k == (-count)) {
									Math.Point	point = shape.Center - normalVector;
									vertices.Add(point);
								}
								else {
									Math.Point	point = shape.Center + normalVector;
									vertices.Add(point);
								}
							}
						}
					}
					else {
						// Latitude angle in degrees is 90/count*k. With count 4 and k 2 this gives
						// 45 degrees, so the ring radius is r·cos45 ≈ 0.707r and its centre is
						// moved r·sin45 along the normal.
						double	a = Angle.ToRadian((90d / (double)count) * k);
						double	scale = System.Math.Cos(a) * radius;
						Math.Point	vector = normalVector * System.Math.Sin(a);
						Math.Circle	ring = shape;
						ring.Radius = scale;
						ring.Center += vector;
						vertices = ring.Divide(vcount);
					}
				
					// Rows are appended in order of increasing k, which is the order the face loop
					// below indexes them.
					mesh.AddVertex(vertices);
				}
			}
			{
				int	v = 0;
				int	i;
				// One loop face per band between consecutive rows. The band count is 2*count for a
				// full mesh and count for a half mesh.
				for (i = start; i < count; i++) {
					int	v1 = v;
					int	v2 = v + vcount;
					// Each band links the row starting at v to the next row at v + vcount. Indices
					// are passed as Int16, so offsets must stay within that range.
					mesh.AddLoopFace((Int16)v1,(Int16)v2,(Int16)vcount);
					v = v2;
				}
			}
			return mesh;
		}

		public override Primitive Clone()
		{
			// A fresh Sphere receives the base fields and the sphere fields through Copy.
			Sphere	newEntity = new Sphere();
			newEntity.Copy(this);
			return newEntity;
		}

		public override void Copy(Primitive sourcePrimitive)
		{
			// Base fields are copied first. Sphere fields are copied only when the source is a
			// Sphere, so a source of another type leaves them as they are.
			base.Copy(sourcePrimitive);
			Sphere src = sourcePrimitive as Sphere;
			if (src != null) {
				PenColor = src.PenColor;
				PenWidth = src.PenWidth;
				PenPattern = src.PenPattern;
				HatchStyle = src.HatchStyle;
				HatchPitch = src.HatchPitch;
				HatchWidth = src.HatchWidth;
				CGColor = src.CGColor;
				Shape = src.Shape;
			}
		}

		public override void Read(DictionaryReader reader,string key)
		{
			base.Read(reader,key);
			reader.ReadInt16(key + "PenColor",ref PenColor);
			reader.ReadInt16(key + "PenWidth",ref PenWidth);
			reader.ReadInt16(key + "PenPattern",ref PenPattern);
			reader.ReadInt16(key + "HatchStyle",ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch",ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth",ref HatchWidth);
			// CGColor is optional in stored data. When the key is absent, it is taken from the
			// palette entry of PenColor if that index is enabled, and otherwise set to 0. PenColor
			// must therefore be read before this step.
			if (!reader.ReadUInt32(key + "CGColor",ref CGColor)) {
				if (Application.Colors.IsEnableIndex(PenColor)) {
					CGColor = (UInt32)(Application.Colors[PenColor].Color.ToArgb());
				}
				else {
					CGColor = 0;
				}
			}
			// Geometry is read field by field straight into Shape, so any key that is missing
			// keeps the current value.
			reader.ReadVector(key + "Normal",ref Shape.Normal);
			reader.ReadVector(key + "Vector",ref Shape.Vector);
			reader.ReadPoint(key + "Center",ref Shape.Center);
			reader.ReadDouble(key + "Radius",ref Shape.Radius);
		}

		public override void Write(DictionaryWriter writer,string key)
		{
			base.Write(writer,key);
			{
				Int16	data;
		
				data = PenColor;
				writer.WriteInt16(key + "PenColor",data);
				data = PenWidth;
				writer.WriteInt16(key + "PenWidth",data);
				data = PenPattern;
				writer.WriteInt16(key + "PenPattern",data);
				// ハッチングの種類
				data = HatchStyle;
				writer.WriteInt16(key + "HatchStyle",data);
				Single	data1 = HatchPitch;
				writer.WriteSingle(key + "HatchPitch",data1);
				data = HatchWidth;
				writer.WriteInt16(key + "HatchWidth",data);
				UInt32	data2 = CGColor;
				// CGColor is always written, so data written here takes the stored value on reload
				// rather than the palette fallback.
				writer.WriteUInt32(key + "CGColor",data2);
			}
			writer.WriteVector(key + "Normal",Shape.Normal);
			writer.WriteVector(key + "Vector",Shape.Vector);
			writer.WritePoint(key + "Center",Shape.Center);
			{
				Double	data;
		
				data = Shape.Radius;
				writer.WriteDouble(key + "Radius",data);
			}
		}

        public override void AddDrawItemsToDrawEntity(Drawing.DrawEntity drawEntity, Drawing.IDrawingSurface drawingSurface)
        {
			// Works on a local copy of the circle so the stored geometry is not changed by the
			// view transform.
			Math.Circle	shape = Shape;
			
			{
				if (drawingSurface != null) {
					Matrix	mat = drawingSurface.TransformMatrix;
					// The circle is mapped into surface space by the matrix and then the scale.
					// Without a surface, model coordinates are used unchanged.
					shape *= mat;
					shape *= drawingSurface.TransformScale;
				}
			
				Math.Point	z = Math.Point.ZVector;
				// Forcing the normal to Z and the vector to X turns the sphere into its
				// screen-facing silhouette circle, whatever its stored orientation.
				shape.Normal = z;
				Math.Point	x = Math.Point.XVector;
				shape.Vector = x;
			}
		
			if (!NoneShowPart) {
				// The outline is emitted unless hidden-line processing has already produced it,
				// except when the part opts out of hidden lines or is shown as hidden.
				if (!(drawEntity.FinishedHiddenLine) || HL_NoneHiddenLine || HideShowPart) {
					GdiItem	gdiItem = new GdiItem();
					gdiItem.Hide = HideShowPart;
					gdiItem.PenColor = PenColor;
					gdiItem.PenWidth = PenWidth;
					gdiItem.PenPattern = PenPattern;
					gdiItem.AddCircle(shape);
					drawEntity.AddGdiItem(gdiItem);
					{
						Int16	t = HatchStyle;
			
						// Hatch style 0 means no hatch. A style that cannot be found for this
						// pitch is skipped silently.
						if (t != 0) {
							Single	pitch = HatchPitch;
							HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(t,pitch);
							if (hatchStyle != null) {
								{
									GdiItem	item = new GdiItem();
									item.Hide = HideShowPart;
									item.PenColor = PenColor;
									// Hatch lines use a width derived from the hatch style and
									// HatchWidth, drawn as a solid pen.
									item.PenWidth = (Int16)(Primitive.GetDrawingHatchPenWidth(hatchStyle,HatchWidth));
									item.PenPattern = 1; // 実線
									item.AddHatch(shape,hatchStyle);
									drawEntity.AddGdiItem(item);
								}
							}
						}
					}
				}
			}
		
			if (ShowPaint) {
				// Fill is added only when the part requests paint and the draw entity does not
				// suppress painting.
				if (!(drawEntity.NonePaint)) {
					FillItem	item = new FillItem();
					item.PenColor = PenColor;
					item.Alpha = AlphaPaint;
					item.Always = AlwaysPaint;
					item.AddCircle(shape);
					drawEntity.AddFillItem(item);
				}
			}
		}
		public override void AddHiddenItemsToHiddenEntity(Drawing.HiddenEntity hiddenEntity, Drawing.IDrawingSurface drawingSurface)
        {
			// Same surface transform and silhouette orientation as drawing, so hidden-line results
			// line up with the drawn outline.
			Math.Circle	shape = Shape;
			
			{
				if (drawingSurface != null) {
					Matrix	mat = drawingSurface.TransformMatrix;
					shape *= mat;
					shape *= drawingSurface.TransformScale;
				}
			
				Math.Point	z = Math.Point.ZVector;
				shape.Normal = z;
				Math.Point	x = Math.Point.XVector;
				shape.Vector = x;
			}
		
			// 幾何モデルの物体要素
			{
				HiddenEntityItem	item = new HiddenEntityItem();
				item.HiddenLineInEntity = !(HL_NotHiddenInEntity);
				item.Insulation = InsulationMesh;
				item.CrossLinePenColor = PenColor;
				item.CrossLinePenWidth = PenWidth;
				item.CrossLinePenPattern = PenPattern;
				Math.Circle	c = shape;
				// A half mesh of the transformed circle is used. With the normal forced to Z, it
				// is the hemisphere facing +Z in surface space.
				Math.Mesh	mesh = CreateMeshProc(Calc.DefaultDivideSetting,c,0,true);
				// Back faces are removed and unused vertices purged; this single mesh is then
				// shared by the hatch, hide and cross-line lists below.
				mesh.DeleteBackFace();
				mesh.PurgeVertex();
				{
					if (!NoneShowPart && !HideShowPart) {
						// Visible lines are generated here only when hidden-line processing has
						// not finished and the part takes part in it.
						if (!HL_NoneHiddenLine && !(hiddenEntity.FinishedHiddenLine)) {
							HiddenLine	line = new HiddenLine();
							line.PenColor = PenColor;
							line.PenWidth = PenWidth;
							line.PenPattern = PenPattern;
							line.AddCircle(shape);
							item.HiddenLines.Add(line);
							Int16	t = HatchStyle;
				
							if (t != 0) {
								Single	pitch = HatchPitch;
								HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(t,pitch);
								if (hatchStyle != null) {
									HiddenLine	hline = new HiddenLine();
									hline.PenColor = PenColor;
									hline.PenWidth = (Int16)(Primitive.GetDrawingHatchPenWidth(hatchStyle,HatchWidth));
									hline.PenPattern = 1; // 実線
									// The hatch is clipped to the hemisphere mesh rather than to
									// the flat circle.
									hline.AddHatch(mesh,hatchStyle);
									item.HiddenLines.Add(hline);
								}
							}
						}
					}
				}
		
				{
					if (!HL_NoneHideMesh) {
						item.HideMeshes.Add(mesh);
						if (!HL_NoneGapHideMesh) {
							Single	gap = hiddenEntity.Gap;
							// A positive gap builds a second, larger hemisphere of radius + gap,
							// processed the same way and kept separately as a gap mesh.
							if (gap > 0) {
								Math.Circle	newShape = shape;
								Math.Mesh	gapMesh = CreateMeshProc(Calc.DefaultDivideSetting,newShape,gap,true);
								gapMesh.DeleteBackFace();
								gapMesh.PurgeVertex();
                                item.GapHideMeshes.Add(gapMesh);
							}
						}
					}
				}
				{
					if (!HL_NoneCrossLineMesh) {
						// Each HL_None flag independently removes the shared mesh from one list;
						// the lists hold the same mesh object.
						item.CrossLineMeshes.Add(mesh);
					}
				}
				{
					if (!HL_NoneHideMeshInEntity) {
						item.HideMeshesInEntity.Add(mesh);
					}
				}
				{
					if (!HL_NoneCrossLineMeshInEntity) {
						item.CrossLineMeshesInEntity.Add(mesh);
					}
				}
				hiddenEntity.Add(item);
			}
		}
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
			// Parts that are not shown or are hidden produce no shading geometry.
			if (!NoneShowPart && !HideShowPart) {
				{
					int		a;
					ShadingItem	item = new ShadingItem();
					item.Color = CGColor;
		
					item.AlphaType = ShadingAlphaType;
					Math.Circle	shape = Shape;
					Math.Point		basePoint = shape.Center;
					Double		radius = shape.Radius;
					// Unlike CreateMeshProc, no +1 is added here, so the rings run from -hcount to
					// hcount (2*hcount+1 rows) and the pole rows sit at a = ±hcount.
					int		hcount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting,90,radius);
					int		vcount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting,360,radius);
					Math.Point		newVector = shape.Normal * radius;
					
					int aTo = (-hcount);
					a = aTo;
					// The guard makes the do-while behave like a for loop.
					if (a <= hcount) {
						do {
							if (a != aTo && a != hcount) {
								double	b = Angle.ToRadian((90d / (double)hcount) * a);
								double	scale = System.Math.Cos(b) * radius;
								Math.Point	vector = newVector * System.Math.Sin(b);
								Math.Circle	ring = shape;
								ring.Radius = scale;
								ring.Center += vector;
								PointArray		lp = ring.Divide(vcount);
								int j = 0;
								if (0 < lp.Count) {
									do {
											// The normal of each ring vertex is its direction from
											// the sphere centre, giving smooth outward shading.
											item.AddVertex(lp[j],(lp[j] - basePoint).UnitVector());
										j++;
									} while (!(j == lp.Count));
								}
							}
							else {
								// Pole rows repeat the pole point vcount times, with the unit
								// normal pointing along -Normal or +Normal, to keep every row the
								// same length.
								if (0 < vcount) {
									int	count = vcount;
									do {
										if (a == aTo) {
											Math.Point	vertex1 = basePoint - newVector;
											Math.Point	vertex = basePoint - newVector - basePoint;
											Math.Point	nv1 = vertex.UnitVector();
											item.AddVertex(vertex1,nv1);
										}
										else {
											Math.Point	vertex1 = basePoint + newVector;
											Math.Point	vertex = basePoint + newVector - basePoint;
											Math.Point	nv1 = vertex.UnitVector();
											item.AddVertex(vertex1,nv1);
										}
										count = count - 1;
									} while ((count != 0));
								}
							}
							a += 1;
						} while (a <= hcount);
					}
					{
						int	vertex = 0;
						// The total number of vertex indices covered by all bands: 2*hcount bands
						// of vcount each. With hcount 3 and vcount 8 this gives 48, so 6 triangle
						// loops are added.
						int	vcount2 = vcount * hcount * 2;
						if (0 < vcount2) {
							do {
								int	vertex1 = vertex + vcount;
								// Joins the row at vertex to the next row. The do-while ends once
								// the start index reaches the start of the last row.
								item.AddTriangleLoop((Int16)vertex,(Int16)vertex1,(Int16)vcount);
								vertex = vertex1;
							} while (!(vertex >= vcount2));
						}
					}
					shadingEntity.Add(item);
				}
			}
		}
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, Drawing.EnvelopeData envelopeData)
        {
            PrimitiveList	list = new PrimitiveList();
			Math.Box	box = GetBoundingBox();
			// Only spheres whose bounding box is at least partly inside the explode range produce
			// output.
			if (explode2DSettings.Range.Contains3D(box) != Math.Rectangle.ContainsRes.Outside) {
				if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly) {
					// The outline becomes a 2D Circle with the same pen and hatch but no paint. It
					// is then exploded in turn, using the untransformed centre and radius.
					if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
					{
						Circle	circle = new Circle();
						circle.PenColor = PenColor;
						circle.PenWidth = PenWidth;
						circle.PenPattern = PenPattern;
						circle.HatchStyle = HatchStyle;
						circle.HatchPitch = HatchPitch;
						circle.HatchWidth = HatchWidth;
						circle.ShowPaint = false;
						circle.AlphaPaint = false;
						circle.AlwaysPaint = false;
						circle.Shape.Center = Shape.Center;
						circle.Shape.Radius = Shape.Radius;
						Math.Point	x = Math.Point.XVector;
						circle.Shape.Vector = x;
						Math.Point	z = Math.Point.ZVector;
						circle.Shape.Normal = z;
						circle.HL_NoneHiddenLine = HL_NoneHiddenLine;
						list.AddRange(circle.Explode2D(explode2DSettings, null));
					}
				}
				if (ShowPaint) {
					if (!explode2DSettings.NonePaint || AlwaysPaint) {
						// In paint-only mode, always-painted parts are excluded here.
						if (!explode2DSettings.PaintOnly || !AlwaysPaint) {
							// Sketch paint is represented by a paint-only Circle whose outline is
							// suppressed by NoneShowPart. Other paint goes through
							// PrimitiveCreator, and each resulting primitive is exploded.
							if (AlwaysPaint && Paint == Drawing.PaintFlags.Sketch) {
								Circle	circle = new Circle();
								circle.PenColor = PenColor;
								circle.PenWidth = PenWidth;
								circle.PenPattern = PenPattern;
								circle.NoneShowPart = true;
								circle.ShowPaint = ShowPaint;
								circle.AlphaPaint = AlphaPaint;
								circle.AlwaysPaint = AlwaysPaint;
								circle.Shape.Center = Shape.Center;
								circle.Shape.Radius = Shape.Radius;
								Math.Point	x = Math.Point.XVector;
								circle.Shape.Vector = x;
								Math.Point	z = Math.Point.ZVector;
								circle.Shape.Normal = z;
								list.AddRange(circle.Explode2D(explode2DSettings, null));
							}
							else {
								PrimitiveCreator	creator = new PrimitiveCreator();
								creator.PenColor = PenColor;
								creator.AlphaPaint = AlphaPaint;
								creator.AlwaysPaint = AlwaysPaint;
								Math.Circle	circle = new Math.Circle();
								circle.Center = Shape.Center;
								circle.Radius = Shape.Radius;
								Math.Point	x = Math.Point.XVector;
								circle.Vector = x;
								Math.Point	z = Math.Point.ZVector;
								circle.Normal = z;
								creator.AddPaint(circle);
								foreach (Primitive primitive in creator.List) {
									list.AddRange(primitive.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}
			}
			return list;
		}

        public override void AddSearchPoints(SearchPoints searchPoints, Drawing.IDrawingSurface drawingSurface)
        {
			{
				// Snap points are both poles along the normal, four edge points, four points at
				// 45, 135, 225 and 315 degrees on the circumference, and the centre, eleven in
				// total.
				Math.Point	v = Shape.Normal * Shape.Radius;
				Math.Point	point = Shape.Center - v;
				searchPoints.AddPrimitivePoint(point,drawingSurface);
				Math.Point	v1 = Shape.Normal * Shape.Radius;
				searchPoints.AddPrimitivePoint(Shape.Center + v1,drawingSurface);
			}
			{
				int	i;
				for (i = 0; i < 4; i++) {
					Math.Point	point = Shape.get_Edge(i);
					searchPoints.AddPrimitivePoint(point,drawingSurface);
				}
			}
			{
				int	i;
				for (i = 0; i < 4; i++) {
					Math.Point	point = Shape.GetPointInCircumference(i * 90 + 45);
					searchPoints.AddPrimitivePoint(point,drawingSurface);
				}
			}
			searchPoints.AddPrimitivePoint(Shape.Center,drawingSurface);
		}

        public override void Move(Math.Point vector)
        {
			// All transformations delegate to the circle, which carries the full sphere geometry.
			Shape.Move(vector);
		}

        public override void Rotate(Matrix mat)
        {
			Shape.Rotate(mat);
		}

        public override void Scale(double scale)
        {
			Shape.Scale(scale);
		}

        public override void Reverse(bool x, bool y, bool z)
        {
			Shape.Reverse(x,y,z);
		}

        public override Math.Box GetBoundingBox()
        {
			Math.Box	box = new Math.Box();
			{
				// The box is a cube whose side is the diameter, oriented by the sphere's normal
				// and vector.
				double	radius = Shape.Radius;
				double	width = radius * 2;
				box.Width = width;
				box.Height = width;
				box.Depth = width;
				Math.Point	v = Shape.Normal * radius;
				// Box.Center is set to the pole on the -Normal side, not the sphere centre. For
				// example, with centre (0,0,5), normal Z and radius 2 it becomes (0,0,3).
				Math.Point	center = Shape.Center - v;
				box.Center = center;
				Math.Point	normal = Shape.Normal;
				box.Normal = normal;
				Math.Point	vector = Shape.Vector;
				box.Vector = vector;
			}
			return box;
		}
        public override void GetParameter(string targetName, Tools.SettingsProvider parameter)
        {
			{
				Int16	penColor = PenColor;
				// Writes the same key suffixes that SetParameter reads back, so a Get followed by
				// a Set gives the values back.
				parameter.SetValue(targetName + "PenColor",penColor);
				Int16	penWidth = PenWidth;
				parameter.SetValue(targetName + "PenWidth",penWidth);
				Int16	penPattern = PenPattern;
				parameter.SetValue(targetName + "PenPattern",penPattern);
				Int16	hatchStyle = HatchStyle;
				parameter.SetValue(targetName + "HatchStyle",hatchStyle);
				Single	hatchPitch = HatchPitch;
				parameter.SetValue(targetName + "HatchPitch",hatchPitch);
				Int16	hatchWidth = HatchWidth;
				parameter.SetValue(targetName + "HatchWidth",hatchWidth);
				UInt32	cgColor = CGColor;
				parameter.SetValue(targetName + "CGColor",cgColor);
			}
			parameter.SetValue(targetName + "Center",Shape.Center);
			parameter.SetValue(targetName + "Normal",Shape.Normal);
			parameter.SetValue(targetName + "Vector",Shape.Vector);
			double	radius = Shape.Radius;
			parameter.SetValue(targetName + "Radius",radius);
		}
        public override void SetParameter(string targetName, Tools.SettingsProvider parameter)
        {
			parameter.GetValue(targetName + "PenColor",ref PenColor);
			parameter.GetValue(targetName + "PenWidth",ref PenWidth);
			parameter.GetValue(targetName + "PenPattern",ref PenPattern);
			parameter.GetValue(targetName + "HatchStyle",ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch",ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth",ref HatchWidth);
			parameter.GetValue(targetName + "CGColor",ref CGColor);
			// Each value is read through ref, so any key the provider lacks is left at its current
			// value.
			parameter.GetValue(targetName + "Center",ref Shape.Center);
			parameter.GetValue(targetName + "Normal",ref Shape.Normal);
			parameter.GetValue(targetName + "Vector",ref Shape.Vector);
			parameter.GetValue(targetName + "Radius",ref Shape.Radius);
		}
        public override void GetParametricPointParameter(string targetName, Tools.SettingsProvider parameter)
        {
			parameter.SetValue(targetName + "Center",Shape.Center);
		}
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, Tools.SettingsProvider parameter)
        {
			Math.Point[]	vectors = new Math.Point[] { Shape.Vector, Shape.YVector, Shape.Normal };
			// Only a parameter that acts on all three axes at once maps to the radius; a
			// single-axis parameter changes nothing on a sphere.
			Primitive.ParameterAxis	nearAxis = GetNearAxis(axis,vectorBaseAxis,vectors);
			if (nearAxis == Primitive.ParameterAxis.XYZ) {
				// 具体的な影響を受けるベクトルは存在しない
				double	radius = Shape.Radius;
				parameter.SetValue(targetName + "Radius",radius);
			}
		}
        public override Int16 GetPenColor()
        {
			// Simple accessors let callers read and set the style fields through the base
			// Primitive interface.
			return PenColor;
		}
        public override Int16 GetPenWidth()
        {
			return PenWidth;
		}
        public override Int16 GetPenPattern()
        {
			return PenPattern;
		}
        public override Int16 GetHatchStyle()
        {
			return HatchStyle;
		}
        public override Single GetHatchPitch()
        {
			return HatchPitch;
		}
        public override Int16 GetHatchWidth()
        {
			return HatchWidth;
		}
        public override UInt32 GetCGColor()
        {
			return CGColor;
		}
        public override void SetPenColor(Int16 penColor)
        {
			PenColor = penColor;
		}
        public override void SetPenWidth(Int16 penWidth)
        {
			PenWidth = penWidth;
		}
        public override void SetPenPattern(Int16 penPattern)
        {
			PenPattern = penPattern;
		}
        public override void SetHatchStyle(Int16 hatchStyle)
        {
			HatchStyle = hatchStyle;
		}
        public override void SetHatchPitch(Single hatchPitch)
        {
			HatchPitch = hatchPitch;
		}
        public override void SetHatchWidth(Int16 hatchWidth)
        {
			HatchWidth = hatchWidth;
		}
        public override void SetCGColor(UInt32 cgColor)
        {
			CGColor = cgColor;
		}
        public override bool IsIfcSurfaceModelShape()
        {
			// True only for spheres with radius below 100e-3, in model units.
			return Shape.Radius < 100e-3;
		}
        public override Math.Point GetBasePoint()
        {
			return Shape.Center;
		}
        public override bool IsNear(Primitive primitive, double epsilon)
        {
			// Only another Sphere can match; the comparison is made entirely by the circles within
			// epsilon.
			Sphere	sphere = primitive as Sphere;
			if (sphere != null) {
				if (Shape.IsNear(sphere.Shape, epsilon)) {
					return true;
				}
			}
			return false;
		}
    }
}
