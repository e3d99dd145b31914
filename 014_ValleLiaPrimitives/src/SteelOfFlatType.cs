/*
 * Models a flat steel bar as an eight-cornered box with optionally slanted ends. BasePoint sits
 * mid-depth on one face, Vector spans Width, Normal spans Depth, and the bar runs Thickness along
 * -YVector. GetPoints is the only place the corners are computed: CreateMesh, Edges, the two
 * planes, search points, drawing, hidden-line, shading and 2D explode all start from it, so a
 * change to corner order reaches every one of them. The draw and hidden-line paths first pass the
 * base point and directions through the drawing surface's matrix and scale, while shading, explode
 * and search points use the stored fields. Nothing is cached: Move, Rotate, Scale and Reverse edit
 * fields, and each property recomputes on access. Read, Write, GetParameter and SetParameter share
 * one key suffix per field.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
	/// <summary>
	/// プリミティブタイプ: 型鋼
	/// </summary>
	[Serializable()]
	public class SteelOfFlatType : Primitive
	{
		/// <summary>
		/// Chooses which edge of an end face GetPoints shifts along the depth axis. Left moves the
		/// corners on the +Vector side (indices 0 and 3 of that face), Right moves the -Vector side
		/// (1 and 2), and None leaves the face square to the axis.
		/// </summary>
		public enum	CutTypeFlag									/// <summary>切断方式</summary>
		{
			None,													/// <summary>切断無し</summary>
			Left,													/// <summary>左切断</summary>
			Right,													/// <summary>右切断</summary>
		}

		/// <summary>
		/// Used as a palette index: Read looks it up in Application.Colors to derive CGColor for
		/// files that lack one.
		/// </summary>
		public short				PenColor;					/// <summary>ペンの色</summary>
		public short				PenWidth;					/// <summary>線の太さ</summary>
		public short				PenPattern;					/// <summary>線種</summary>
		/// <summary>
		/// Zero means no hatching in the draw, hidden-line and explode paths; a nonzero value is
		/// resolved together with HatchPitch through Application.HatchStyles, and a null result
		/// also skips the hatch.
		/// </summary>
		public short				HatchStyle;					/// <summary>ハッチング図柄</summary>
		public float				HatchPitch;					/// <summary>ハッチングの間隔</summary>
		public short				HatchWidth;					/// <summary>ハッチングの線の太さ</summary>
		/// <summary>
		/// Packed as the uint of an ARGB value (Read fills it from Color.ToArgb) and handed
		/// unchanged to the shading item as its colour.
		/// </summary>
		public uint					CGColor;					/// <summary>実体の色</summary>
		/// <summary>
		/// Lies on the face at zero thickness, midway along both width and depth. Corners reach
		/// ±Width/2 along Vector, ±Depth/2 along Normal and Thickness along -YVector, each
		/// multiplied by the vector as given, so lengths follow the magnitudes of Normal and
		/// Vector.
		/// </summary>
		public Math.Point				BasePoint;					/// <summary>基準点</summary>
		public Math.Point				Normal;						/// <summary>法線ベクトル</summary>
		public Math.Point				Vector;						/// <summary>横方向ベクトル</summary>
		public double				Width;						/// <summary>横形</summary>
		/// <summary>
		/// Measured from the base face toward -YVector, not centred on BasePoint the way Width and
		/// Depth are.
		/// </summary>
		public double				Thickness;					/// <summary>厚さ</summary>
		public double				Depth;						/// <summary>奥行き</summary>
		public CutTypeFlag			CutTypeOfLower;				/// <summary>下面の切断方式</summary>
		/// <summary>
		/// Converted with Angle.ToRadian before tan is taken. A cut corner moves Width·tan(angle)
		/// along the depth axis: Width 100 at 45° gives a shift of 100, and 0° gives no shift even
		/// when the cut type is Left or Right.
		/// </summary>
		public double				CutAngleOfLower;			/// <summary>下面の切断角(厚さベクトルに対する±方向の角度)</summary>
		public CutTypeFlag			CutTypeOfUpper;				/// <summary>上面の切断方式</summary>
		public double				CutAngleOfUpper;			/// <summary>上面の切断角(厚さベクトルに対する±方向の角度)</summary>

		/// <summary>
		/// Cross(Normal, Vector); with Normal (0,0,1) and Vector (1,0,0) it is (0,1,0). It is
		/// recomputed on every access, so it follows Rotate and Reverse.
		/// </summary>
		public Math.Point YVector									/// <summary>厚さベクトル</summary>
		{
			get
			{
				Math.Point	v = Math.Point.Cross(Normal, Vector);
				GC.KeepAlive(this);
				return v;
			}
		}
		/// <summary>
		/// Centre of the uncut lower face, i.e. the mean of corners 0 to 3. Base (0,0,0), Normal
		/// +Z, Vector +X, Thickness 10, Depth 200 gives (0,-5,-100).
		/// </summary>
		public Math.Point CenterOfLower								/// <summary>下面の中心点</summary>
		{
			get
			{
				Math.Point	depth = Normal * (Depth * 0.5);
				Math.Point	thick = YVector * (Thickness * 0.5);
				Math.Point	c = BasePoint - thick - depth;
				GC.KeepAlive(this);
				return c;
			}
		}
		/// <summary>
		/// Built from the plain dimensions and CenterOfLower, so a slanted lower end does not
		/// change this rectangle.
		/// </summary>
		public Math.Rectangle ShapeOfLower							/// <summary>下面の形状</summary>
		{
			get
			{
				Math.Point	c;
				Math.Rectangle	r;

				r = new Math.Rectangle();													// 継投が見にくいのでnewして代入する
				r.Normal	= Normal;
				r.Vector	= Vector;
				c			= CenterOfLower;
				r.Center	= c;														// 左辺値には理解できる型がわからないので先に変数に入れる
				r.Height	= Thickness;
				r.Width		= Width;
				return r;
			}
		}
		/// <summary>
		/// A fresh eight-point array from GetPoints on every call, including any end cuts; callers
		/// index 0 to 3 for the lower face and 4 to 7 for the upper face.
		/// </summary>
		public PointArray Edges									/// <summary>頂点リスト</summary>
		{
			get
			{
				PointArray	a;

				a = GetPoints(BasePoint, Normal, Vector, Width, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper);
				GC.KeepAlive(this);
				return a;
			}
		}
		/// <summary>
		/// The point is the midpoint of diagonal corners 1 and 3, which stay on the face after a
		/// cut because each cut moves one full edge. For an orthonormal frame the cross product
		/// gives -Normal: p2-p3 is -Vector·Width, p1-p2 is YVector·Thickness, and Cross(-Vector,
		/// YVector) = -Normal, so the plane faces out of the lower end.
		/// </summary>
		public Plane PlaneOfLower								/// <summary>下面</summary>
		{
			get
			{
				PointArray	p;
				Plane		pl;

				p			= Edges;
				pl			= new Plane();				// 継投が見にくいのでnewして代入する
				pl.Point	= (p[1] + p[3]) * 0.5;		// 左辺値には理解できる型がわからないので先に変数に入れる
				pl.Normal	= Math.Point.Cross(p[2] - p[3], p[1] - p[2]).UnitVector();
				return pl;
			}
		}
		/// <summary>
		/// Mirror of PlaneOfLower: p7-p6 is Vector·Width, p4-p7 is YVector·Thickness, and
		/// Cross(Vector, YVector) = Normal, so for an orthonormal frame the upper plane faces
		/// +Normal, away from the solid.
		/// </summary>
		public Plane PlaneOfUpper								/// <summary>上面</summary>
		{
			get
			{
				PointArray	p;
				Plane		pl;

				p			= Edges;
				pl			= new Plane();				// 継投が見にくいのでnewして代入する
				pl.Point	= (p[5] + p[7]) * 0.5;		// 左辺値には理解できる型がわからないので先に変数に入れる
				pl.Normal	= Math.Point.Cross(p[7] - p[6], p[4] - p[7]).UnitVector();
				return pl;
			}
		}
		public override bool Is2D => false;						/// <summary>2D図形かどうか</summary>

		/// <summary>
		/// 角を切る
		/// </summary>
		/// <param name="p1">角の点1</param>
		/// <param name="p2">角の点2</param>
		/// <param name="normal">法線ベクトル</param>
		/// <param name="angle">切る角度</param>
		/// <returns>切った点</returns>
		static Math.Point Cutting(Math.Point p1,Math.Point p2,Math.Point normal,double angle)
		{
			// Moves p1 along normal by the p1–p2 distance times tan(angle in degrees); a distance
			// of 100 at 30° gives about 57.7. GetPoints computes the same displacement inline for
			// each cut corner.
			Math.Point	v = normal * p2.Distance(p1) * System.Math.Tan(Angle.ToRadian(angle));

			return p1 + v;										// 角を切った点2
		}
	
		/// <summary>
		/// 実体を構成する点リストの取得
		/// </summary>
		/// <param name="basePoint">配置基準点</param>
		/// <param name="normal">法線ベクトル</param>
		/// <param name="vector">横方向ベクトル</param>
		/// <param name="width">横</param>
		/// <param name="thickness">厚さ</param>
		/// <param name="depth">奥行き</param>
		/// <param name="cutTypeOfLower">下面の切断方式</param>
		/// <param name="cutAngleOfLower">下面の切断角</param>
		/// <param name="cutTypeOfUpper">上面の切断方式</param>
		/// <param name="cutAngleOfUpper">上面の切断角</param>
		/// <returns>点リスト</returns>
		private static PointArray GetPoints(Math.Point basePoint, Math.Point normal, Math.Point vector, double width, double thickness, double depth, CutTypeFlag cutTypeOfLower, double cutAngleOfLower, CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper)
		{
			PointArray		pts = new PointArray();
			// Thickness direction, matching the YVector property, so shading and the planes see
			// the same frame as these corners.
			Math.Point			yVec = Math.Point.Cross(normal, vector);
			int				sta;
			double			angle;
			Math.Point			wid = vector * (width * 0.5);
			CutTypeFlag		cutType;
			Math.Point			thick = yVec * thickness;
			Math.Point			depthVector;
			// Centre line of the lower face, half the depth back along normal from the base point.
			Math.Point			c = basePoint - normal * (depth * 0.5);
			Math.Point			arrowNormal;
			int				start;
			Math.Point			tmpNormal;

			// Lower ring in loop order: 0 = +width side, 1 = -width side, 2 and 3 are those two
			// corners pushed through the full thickness along -yVec.
			pts.Add(c + wid);
			pts.Add(c - wid);
			pts.Add(c - wid - thick);
			pts.Add(c + wid - thick);

			// The upper ring 4 to 7 is copied from the lower ring before any cut is applied. If
			// the cuts ran first, a lower cut would be dragged into the upper face as well.
			depthVector = normal * depth;
			for (sta = 0; sta < 4; ++sta)
			{
				pts.Add(pts[sta] + depthVector);
			}

			// Pass 0 cuts the lower ring (indices 0 to 3) and pass 1 the upper ring (4 to 7), each
			// with its own type and angle.
			for (sta = 0; sta < 2; ++sta)
			{						// 面の増やしが見にくくなるので先に求める
				if (sta == 0)
				{
					// Lower corners move along +normal and upper corners along -normal, so a
					// positive angle pulls the cut edge into the solid from either end, and a
					// negative angle pushes it outward.
					arrowNormal = normal;
					cutType = cutTypeOfLower;
					angle = cutAngleOfLower;
				}
				else
				{
					arrowNormal = -normal;
					cutType = cutTypeOfUpper;
					angle = cutAngleOfUpper;
				}
				start = sta * 4;

				// Shifts the +Vector edge (ring corners 0 and 3) by the ring's width times
				// tan(angle). Width 100, Depth 1000, lower Left at 45°: corners 0 and 3 move 100
				// toward the upper end, so that long edge becomes 900 while the -Vector edge stays
				// 1000.
				if (cutType == CutTypeFlag.Left)
				{						// 左カット
					tmpNormal	= arrowNormal;						
					pts[start + 0] = tmpNormal * pts[start + 1].Distance(pts[start + 0]) * System.Math.Tan(Angle.ToRadian(angle)) + pts[start + 0];
					tmpNormal	= arrowNormal;						
					pts[start + 3] = tmpNormal * pts[start + 2].Distance(pts[start + 3]) * System.Math.Tan(Angle.ToRadian(angle)) + pts[start + 3];
				}
				else if (cutType == CutTypeFlag.Right)
				{						// 右カット
					tmpNormal	= arrowNormal;						
					// Same shift applied to the -Vector edge (ring corners 1 and 2), using the
					// distance to the opposite corner, which is still unmoved at this point.
					pts[start + 1] = tmpNormal * pts[start + 0].Distance(pts[start + 1]) * System.Math.Tan(Angle.ToRadian(angle)) + pts[start + 1];
					tmpNormal	= arrowNormal;						
					pts[start + 2] = tmpNormal * pts[start + 3].Distance(pts[start + 2]) * System.Math.Tan(Angle.ToRadian(angle)) + pts[start + 2];
				}
			}
			return pts;
		}

		/// <summary>
		/// メッシュの作成
		/// </summary>
		/// <param name="divideSetting">円の分割情報</param>
		/// <returns>メッシュ</returns>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			// Builds from the stored fields with zero gap, giving the bar at its exact size.
			return CreateMesh(BasePoint, Normal, Vector, Width, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper, 0.0);
		}

		/// <summary>
		/// 実体の型鋼メッシュの作成
		/// </summary>
		/// <param name="basePoint">配置基準点</param>
		/// <param name="normal">法線ベクトル</param>
		/// <param name="vector">横方向ベクトル</param>
		/// <param name="width">横</param>
		/// <param name="thickness">厚さ</param>
		/// <param name="depth">奥行き</param>
		/// <param name="cutTypeOfLower">下面の切断方式</param>
		/// <param name="cutAngleOfLower">下面の切断角</param>
		/// <param name="cutTypeOfUpper">上面の切断方式</param>
		/// <param name="cutAngleOfUpper">上面の切断角</param>
		/// <param name="gap">外側にはみ出すサイズ</param>
		/// <returns>メッシュオブジェクト</returns>
		public static Math.Mesh CreateMesh(Math.Point basePoint, Math.Point normal, Math.Point vector, double width, double thickness, double depth, CutTypeFlag cutTypeOfLower, double cutAngleOfLower, CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper, double gap)
		{
			Math.Mesh	mesh = new Math.Mesh();
			PointArray	wrk;
			double	twice;

			// A nonzero gap grows the box by gap on every side. The base point moves gap along
			// +YVector and thickness grows by 2·gap, so the far face also moves gap outward; width
			// and depth are centred, so each grows by 2·gap. Width 100 with gap 2 becomes 104.
			if (gap != 0.0)
			{
				Math.Point	yVec = Math.Point.Cross(normal, vector) * gap;	// 幅ベクトル

				basePoint += yVec;
				twice = (double)(gap * 2);
				width     = twice + width;
				depth     = twice + depth;
				thickness = twice + thickness;
			}
			wrk = GetPoints(basePoint, normal, vector, width, thickness, depth, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper);
			// Vertices are added in GetPoints order, so the face indices below are corner numbers.
			mesh.AddVertex(wrk);

			mesh.AddLoopFace((short)0, (short)4, (short)4, Math.Mesh.FaceEdgeFlags.X_P, Math.Mesh.FaceEdgeFlags.X_P, Math.Mesh.FaceEdgeFlags.X_P);
			// The lower cap is listed 3,2,1,0 and the upper cap 4,5,6,7, so the two caps wind in
			// opposite directions when seen along Normal and face opposite ways.
			mesh.AddFace((short)3, (short)2, (short)1, (short)0, Math.Mesh.FaceEdgeFlags.X_P, Math.Mesh.FaceEdgeFlags.X_P, Math.Mesh.FaceEdgeFlags.X_P, Math.Mesh.FaceEdgeFlags.X_P);
			mesh.AddFace((short)4, (short)5, (short)6, (short)7, Math.Mesh.FaceEdgeFlags.X_P, Math.Mesh.FaceEdgeFlags.X_P, Math.Mesh.FaceEdgeFlags.X_P, Math.Mesh.FaceEdgeFlags.X_P);
			return mesh;
		}

		/// <summary>
		/// プリミティブのクローン作成
		/// </summary>
		/// <returns>複製されたプリミティブのクローン</returns>
		public override Primitive Clone()
		{
			SteelOfFlatType	clone = new SteelOfFlatType();
			
			// Clone depends entirely on Copy, so a field added to the class must also be added to
			// Copy or clones will lose it.
			clone.Copy(this);
			return clone;
		}
		
		/// <summary>
		/// プリミティブのコピー
		/// </summary>
		/// <param name="sourcePrimitive">コピー元プリミティブ</param>
		public override void Copy(Primitive sourcePrimitive)
		{
			// When the source is another primitive type, only the base state is copied and this
			// bar's own fields keep their current values.
			SteelOfFlatType	source = sourcePrimitive as SteelOfFlatType;

			base.Copy(sourcePrimitive);
			if (source != null)
			{
				PenColor		= source.PenColor;
				PenWidth		= source.PenWidth;
				PenPattern		= source.PenPattern;
				HatchStyle		= source.HatchStyle;
				HatchPitch		= source.HatchPitch;
				HatchWidth		= source.HatchWidth;
				CGColor			= source.CGColor;

				BasePoint		= source.BasePoint;
				Normal			= source.Normal;
				Vector			= source.Vector;

				Width			= source.Width;
				Thickness		= source.Thickness;
				Depth			= source.Depth;
				CutTypeOfLower	= source.CutTypeOfLower;
				CutAngleOfLower	= source.CutAngleOfLower;
				CutTypeOfUpper	= source.CutTypeOfUpper;
				CutAngleOfUpper	= source.CutAngleOfUpper;
			}
		}

		/// <summary>
		/// 配列を使わずにLoad
		/// </summary>
		/// <param name="reader">DictionaryReader</param>
		/// <param name="key">キー</param>
		public override void Read(DictionaryReader reader,string key)
		{
			int			colorIndex;

			base.Read(reader,key);

			// PenColor has to be read before CGColor, because the fallback below derives the solid
			// colour from it.
			reader.ReadInt16(key + "PenColor",ref PenColor);
			reader.ReadInt16(key + "PenWidth",ref PenWidth);
			reader.ReadInt16(key + "PenPattern",ref PenPattern);

			reader.ReadInt16(key + "HatchStyle",ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch",ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth",ref HatchWidth);

			// A false return from ReadUInt32 marks an absent key. The solid colour then comes from
			// the palette entry at PenColor if that index is valid, and otherwise is 0.
			if (!reader.ReadUInt32(key + "CGColor",ref CGColor))
			{					// 実体色情報が無いファイルは線色から実体色を作る
				colorIndex = PenColor;
				if (Application.Colors.IsEnableIndex(colorIndex))
				{
					colorIndex	= PenColor;
					CGColor		= (uint)Application.Colors[colorIndex].Color.ToArgb();
				}
				else
				{
					CGColor		= 0;
				}
			}

			// Key suffixes here must match those in Write exactly, or saved values will not load
			// back.
			reader.ReadPoint(key + "BasePoint",ref		BasePoint);
			reader.ReadVector(key + "Normal",ref		Normal);
			reader.ReadVector(key + "Vector",ref		Vector);

			reader.ReadDouble(key + "Width",ref			Width);
			reader.ReadDouble(key + "Thickness",ref		Thickness);
			reader.ReadDouble(key + "Depth",ref			Depth);
			reader.ReadEnum<CutTypeFlag>(key + "CutTypeOfLower",ref	CutTypeOfLower);
			reader.ReadDouble(key + "CutAngleOfLower",ref	CutAngleOfLower);
			reader.ReadEnum<CutTypeFlag>(key + "CutTypeOfUpper",ref	CutTypeOfUpper);
			reader.ReadDouble(key + "CutAngleOfUpper",ref	CutAngleOfUpper);

			return;
		}

		/// <summary>
		/// 配列を使わずにWrite
		/// </summary>
		/// <param name="writer">DictionaryWriter</param>
		/// <param name="key">キー</param>
		public override void Write(DictionaryWriter writer,string key)
		{
			// Uses the same keys as Read; a field added to the class needs a matching pair in both
			// methods.
			base.Write(writer,key);

			writer.WriteInt16(key + "PenColor",PenColor);
			writer.WriteInt16(key + "PenWidth",PenWidth);
			writer.WriteInt16(key + "PenPattern",PenPattern);

			writer.WriteInt16(key + "HatchStyle",HatchStyle);
			writer.WriteSingle(key + "HatchPitch",HatchPitch);
			writer.WriteInt16(key + "HatchWidth",HatchWidth);

			writer.WriteUInt32(key + "CGColor",CGColor);

			writer.WritePoint(key + "BasePoint",BasePoint);
			writer.WriteVector(key + "Normal",Normal);
			writer.WriteVector(key + "Vector",Vector);

			writer.WriteDouble(key + "Width",Width);
			writer.WriteDouble(key + "Thickness",Thickness);
			writer.WriteDouble(key + "Depth",Depth);
			writer.WriteEnum<CutTypeFlag>(key + "CutTypeOfLower",CutTypeOfLower);
			writer.WriteDouble(key + "CutAngleOfLower",CutAngleOfLower);
			writer.WriteEnum<CutTypeFlag>(key + "CutTypeOfUpper",CutTypeOfUpper);
			writer.WriteDouble(key + "CutAngleOfUpper",CutAngleOfUpper);
		}

		/// <summary>
		/// 描画アイテムを生成するためにDrawEntityに加える
		/// </summary>
		/// <param name="drawEntity">描画アイテムを作るDrawEntity</param>
		/// <param name="drawingSurface">描画面</param>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity,IDrawingSurface drawingSurface)
		{
			// Working copies, so the transform below never alters the stored geometry.
			Math.Point	wrkBasePoint = BasePoint,wrkNormal = Normal;
			Math.Point	wrkVector = Vector;
			double	wrkW,wrkH;
			double	wrkD;
			GdiItem	item,hiddenItem,hatchItem;
			FillItem fillItem;
			double	width		 = Width;
			double	thickness	 = Thickness;
			double	depth		 = Depth;
			CutTypeFlag	cutTypeOfLower=CutTypeOfLower;
			double	cutAngleOfLower= CutAngleOfLower;
			CutTypeFlag	cutTypeOfUpper = CutTypeOfUpper;
			double	cutAngleOfUpper= CutAngleOfUpper;
			HatchStyle	drawHatchStyle;

			if (drawingSurface != null)
			{
				// The base point gets both matrix and scale, while Normal and Vector get only the
				// matrix because they are directions. The three lengths are scaled to match, so
				// the transformed box keeps its proportions.
				wrkBasePoint *= drawingSurface.TransformMatrix;
				wrkBasePoint *= drawingSurface.TransformScale;
				wrkNormal	*= drawingSurface.TransformMatrix;
				wrkVector	*= drawingSurface.TransformMatrix;

				wrkD			= drawingSurface.TransformScale * depth;
				wrkH			= drawingSurface.TransformScale * thickness;
				wrkW			= drawingSurface.TransformScale * width;
			}
			else
			{
				wrkBasePoint = BasePoint;
				wrkNormal	 = Normal;
				wrkVector	 = Vector;
				wrkD		 = depth;
				wrkH		 = thickness;
				wrkW		 = width;
			}
			List<PointFArray> drawLines2, drawLines;
			GetPoints(wrkBasePoint, wrkNormal, wrkVector, wrkW, wrkH, wrkD, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper);

			drawLines2	= new List<PointFArray>();
			drawLines	= new List<PointFArray>();
			// The mesh is built from the transformed values, so the outline, hatch and fill below
			// are all in surface coordinates.
			var mesh = CreateMesh(wrkBasePoint, wrkNormal, wrkVector, wrkW, wrkH, wrkD, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper, 0.0);
			// GetDrawLine fills two lists: the first goes to the item whose Hide flag follows
			// HideShowPart, and the second to the item that is always marked Hide.
			mesh.GetDrawLine(drawLines2,drawLines);

			// Shared by both loops below, so a segment already added to the first item is skipped
			// when it appears again in the second.
			var drawedLines = new List<Math.Line>();

			hiddenItem = null;
			// The first item is built only for a shown part, and then only while hidden-line
			// processing is unfinished, hidden-line removal is switched off for this primitive, or
			// the part is drawn hidden.
			if (!NoneShowPart && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
			{
				hiddenItem				= new GdiItem();
				hiddenItem.Hide			= HideShowPart;
				hiddenItem.PenColor		= PenColor;
				hiddenItem.PenWidth		= PenWidth;
				hiddenItem.PenPattern	= PenPattern;
			}

			item				= null;
			if (!NoneHidePart)
			{
				item			= new GdiItem();
				// Every segment of this second item is drawn hidden, regardless of HideShowPart.
				item.Hide		= true;
				item.PenColor	= PenColor;
				item.PenWidth	= PenWidth;
				item.PenPattern	= PenPattern;
			}

			if (hiddenItem != null)
			{
				for (int i = 0; i < drawLines2.Count; i++)
					for (int j = 0; j < drawLines2[i].Count - 1; j++)
					{
						// Each polyline of n points gives n-1 segments; a three-point polyline
						// gives two.
						var wrkLine = new Math.Line((Math.Point)drawLines2[i][j], (Math.Point)drawLines2[i][j + 1]);
						bool IsOverlap = false;
						foreach (var x in drawedLines)
						{
							// A segment counts as already drawn when both endpoints match an
							// earlier one in either order, so A→B and B→A are treated as the same
							// line.
							if (wrkLine.S.IsNearXY(x.S) && wrkLine.E.IsNearXY(x.E) ||
								wrkLine.E.IsNearXY(x.S) && wrkLine.S.IsNearXY(x.E))
							{
								IsOverlap = true;
								break;
							}
						}
						if (!IsOverlap)
						{
							hiddenItem.AddLine(wrkLine);
							drawedLines.Add(wrkLine);
						}
					}
				drawEntity.AddGdiItem(hiddenItem);
			}
			if (item != null)
			{
				for (int i = 0; i < drawLines.Count; i++)
					for (int j = 0; j < drawLines[i].Count - 1; j++)
					{
						var wrkLine = new Math.Line((Math.Point)drawLines[i][j], (Math.Point)drawLines[i][j + 1]);
						bool IsOverlap = false;
						foreach (var x in drawedLines)
						{
							if (wrkLine.S.IsNearXY(x.S) && wrkLine.E.IsNearXY(x.E) ||
								wrkLine.E.IsNearXY(x.S) && wrkLine.S.IsNearXY(x.E))
							{
								IsOverlap = true;
								break;
							}
						}
						if (!IsOverlap)
						{
							item.AddLine(wrkLine);
							drawedLines.Add(wrkLine);
						}
					}
                drawEntity.AddGdiItem(item);
			}

			// Hatching uses the same visibility condition as the first line item and applies only
			// when a hatch style is set.
			if (!NoneShowPart && HatchStyle != 0 &&
				(!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
			{
				drawHatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle,HatchPitch);
				if (drawHatchStyle != null)
				{
					hatchItem				= new GdiItem();
					hatchItem.Hide			= HideShowPart;
					hatchItem.PenColor		= PenColor;
					// Hatch pen width comes from the resolved style and the HatchWidth setting,
					// and the pattern is fixed at 1 rather than taken from PenPattern.
					hatchItem.PenWidth		= (short)Primitive.GetDrawingHatchPenWidth(drawHatchStyle,HatchWidth);
					hatchItem.PenPattern	= 1;
					hatchItem.AddHatch(mesh,drawHatchStyle);
					drawEntity.AddGdiItem(hatchItem);		// ハッチ
				}
			}

			// Painting needs ShowPaint on the primitive and no NonePaint on the entity.
			if (ShowPaint && !drawEntity.NonePaint)
			{
				fillItem			= new FillItem();
				fillItem.PenColor	= PenColor;
				fillItem.Alpha		= AlphaPaint;
				fillItem.Always		= AlwaysPaint;

				foreach (var fa in mesh.Faces)
				{
					var vs = fa.Vertexs;
                    // Reads four vertices from each face, so it relies on every face of the mesh
                    // built above having at least four.
                    fillItem.AddPolyline(vs[0].Point,vs[1].Point,vs[2].Point,vs[3].Point);
				}
				drawEntity.AddFillItem(fillItem);
			}
		}

		/// <summary>
		/// 隠線データを生成するためにHiddenEntityに加える
		/// </summary>
		/// <param name="hiddenEntity">隠線データを作るHiddenEntity</param>
		/// <param name="drawingSurface">描画面</param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity,IDrawingSurface drawingSurface)
		{
			HiddenEntityItem	eItem;
			Math.Point	wrkBasePoint = BasePoint,wrkNormal = Normal;
			Math.Point	wrkVector = Vector;
			Math.Mesh	mesh;
			double	wrkW,wrkH;
			double	wrkD;
			double	width		 = Width;
			double	thickness	 = Thickness;
			double	depth		 = Depth;
			CutTypeFlag	cutTypeOfLower=CutTypeOfLower;
			double	cutAngleOfLower= CutAngleOfLower;
			CutTypeFlag	cutTypeOfUpper = CutTypeOfUpper;
			double	cutAngleOfUpper= CutAngleOfUpper;

			if (drawingSurface != null)
			{
				// Same transform as the draw path, so hidden lines and drawn lines line up on the
				// surface.
				wrkBasePoint *= drawingSurface.TransformMatrix;
				wrkBasePoint *= drawingSurface.TransformScale;
				wrkNormal	*= drawingSurface.TransformMatrix;
				wrkVector	*= drawingSurface.TransformMatrix;

				wrkD = drawingSurface.TransformScale * depth;
				wrkH = drawingSurface.TransformScale * thickness;
				wrkW = drawingSurface.TransformScale * width;
			}
			else
			{
				wrkBasePoint = BasePoint;
				wrkNormal	 = Normal;
				wrkVector	 = Vector;
				wrkD		 = depth;
				wrkH		 = thickness;
				wrkW		 = width;
			}
			eItem = new HiddenEntityItem();

			// Cross-line pen settings always come from this primitive's pen, whether or not
			// outlines are added below.
			eItem.HiddenLineInEntity	= !HL_NotHiddenInEntity;
			eItem.Insulation			= InsulationMesh;
			eItem.CrossLinePenColor		= PenColor;
			eItem.CrossLinePenWidth		= PenWidth;
			eItem.CrossLinePenPattern	= PenPattern;

			// Outlines and hatch enter hidden-line processing only for a visible part that allows
			// hidden-line removal, and only before the entity has finished it.
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				GetPoints(wrkBasePoint, wrkNormal, wrkVector, wrkW, wrkH, wrkD, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper);

				// 線種の線の場合
				HiddenLine	hLine;
				List<PointFArray> drawLines1;
				HatchStyle	drawHatchStyle;

				hLine				= new HiddenLine();
				hLine.PenColor		= PenColor;
				hLine.PenWidth		= PenWidth;
				hLine.PenPattern	= PenPattern;

				drawLines1	= new List<PointFArray>();
				mesh		= CreateMesh(wrkBasePoint, wrkNormal, wrkVector, wrkW, wrkH, wrkD, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper, 0.0);
				// Only the first line list is used; the second list is not requested here.
				mesh.GetDrawLine(drawLines1, null);
				hLine.AddPolyline(drawLines1);
				eItem.HiddenLineInItem = true;
				eItem.HiddenLines.Add(hLine);

				// The hatch goes in as a second hidden line of the same item, with the pen width
				// taken from the hatch style.
				if (HatchStyle != 0)
				{												// ハッチ
					drawHatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle,HatchPitch);
					if (drawHatchStyle != null)
					{
						hLine						= new HiddenLine();
						hLine.PenColor				= PenColor;
						hLine.PenWidth				= (short)Primitive.GetDrawingHatchPenWidth(drawHatchStyle,HatchWidth);
						hLine.PenPattern			= 1;
						hLine.AddHatch(mesh,drawHatchStyle);
						eItem.HiddenLines.Add(hLine);
					}
				}
			}

			// A fresh mesh is built here because the outline mesh exists only inside the branch
			// above, and this one is then trimmed to its front faces.
			mesh = CreateMesh(wrkBasePoint, wrkNormal, wrkVector, wrkW, wrkH, wrkD, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper, 0.0);
			mesh.DeleteBackFace();					// 裏向きのポリゴンを消去する
			mesh.PurgeVertex();						// 使ってない頂点の削除
			// The same trimmed mesh object is added to up to four lists, each switched by its own
			// HL_ flag, so changing it through one list affects the others.
			if (!HL_NoneHideMesh)
			{
				eItem.HideMeshes.Add(mesh);
				if (!HL_NoneGapHideMesh)
				{
					// The gap mesh is added only when the entity gap is positive; a zero or
					// negative gap adds nothing.
					float	gap = hiddenEntity.Gap;

					if (gap > 0.0)
					{
						// Same solid grown by gap on every side (see the static CreateMesh),
						// trimmed the same way as the exact mesh.
						Math.Mesh	gapHideMesh = CreateMesh(wrkBasePoint, wrkNormal, wrkVector, wrkW, wrkH, wrkD, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper, gap);
						gapHideMesh.DeleteBackFace();					// 裏向きのポリゴンを消去する
						gapHideMesh.PurgeVertex();						// 使ってない頂点の削除
						eItem.GapHideMeshes.Add(gapHideMesh);			// 立体のオフセットを持たせる
					}
				}
			}
			if (!HL_NoneCrossLineMesh)
			{
				eItem.CrossLineMeshes.Add(mesh);
			}
			if (!HL_NoneHideMeshInEntity)
			{
				eItem.HideMeshesInEntity.Add(mesh);
			}
			if (!HL_NoneCrossLineMeshInEntity)
			{
				eItem.CrossLineMeshesInEntity.Add(mesh);
			}

			hiddenEntity.Add(eItem);
		}

		/// <summary>
		/// 影データを生成するためにShadingEntityに加える
		/// </summary>
		/// <param name="shadingEntity">影データを作るShadingEntity</param>
		/// <param name="createSettings">生成設定</param>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Shading works from the stored, untransformed fields and is skipped entirely for
			// parts that are not shown or are drawn hidden.
			if (!NoneShowPart && !HideShowPart)
			{
				int i;
				
				var iItem = new ShadingItem();

				iItem.Color		= CGColor;
				iItem.AlphaType	= ShadingAlphaType;

				var points		= GetPoints(BasePoint, Normal, Vector, Width, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper);

				var normal		= new Math.Point();
				var yVec		= YVector;
				var wPoints		= new Math.Point[8];

				wPoints[0] = points[0]; wPoints[1] = points[1]; wPoints[2] = points[2]; wPoints[3] = points[3];
				wPoints[4] = points[4]; wPoints[5] = points[5]; wPoints[6] = points[6]; wPoints[7] = points[7];

				// Vertices 0 to 3 form the lower cap with normal -Normal and vertices 4 to 7 the
				// upper cap with +Normal, matching the outward directions of PlaneOfLower and
				// PlaneOfUpper.
				normal = -Normal;
				for (int j = 0; j < 4; j++)
				{
					iItem.AddVertex(wPoints[j], normal);
				}

				normal = Normal;
				for (int j = 4; j < 8; j++)
				{
					iItem.AddVertex(wPoints[j], normal);
				}

				// Each side face gets its own four vertices (8 to 23), so a corner shared by faces
				// can carry a different normal on each one.
				for (int j = 0; j < 4; j++)
				{
					// start is the next corner around the ring, wrapping 3 back to 0; end and
					// index are the upper copies of start and j.
					int	start	= j + 1;

					if (start == 4)
					{
						start = 0;
					}
					int	end		= start + 4;
					int index	= j + 4;

					// Side j lies between corners j and j+1: side 0 (corners 0,1) is the base face
					// at +YVector, side 1 the -Vector side, side 2 the far thickness face, and
					// side 3 the +Vector side. Cuts move corners only along Normal, so each side
					// stays in its plane and keeps this normal.
					switch (j)
					{
                        case 0: normal = yVec; break;
                        case 1: normal = -Vector; break;
                        case 2: normal = -yVec; break;
                        case 3: normal = Vector; break;
                    }

					iItem.AddVertex(wPoints[j], normal);
					iItem.AddVertex(wPoints[start], normal);
					iItem.AddVertex(wPoints[end], normal);
					iItem.AddVertex(wPoints[index], normal);
				}
				// The caps reuse vertices 0 to 7 with the same opposite winding as CreateMesh.
				iItem.AddTriangle(3,2,1,0);
				iItem.AddTriangle(4,5,6,7);
				// j takes the values 10, 14, 18 and 22, giving the side quads (8,9,10,11),
				// (12..15), (16..19) and (20..23), which are the four blocks added in the loop
				// above.
				for (int j = 10; j <= 22; j+=4)
				{
					iItem.AddTriangle((short)(j - 2), (short)(j - 1), (short)j, (short)(j + 1));
				}

				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
				{
					short	s,e;

					// For each i, this draws one edge of the lower ring, the matching edge of the
					// upper ring and the depth edge i to i+4, twelve edges in all. Only cap
					// vertices 0 to 7 are used.
					for (i = 0; i < 4; i++)
					{
						if (i != 3)
						{
                            e = (short)(i+1);
                        }
                        else
						{
                            e = 0;
                        }
						s = (short)i;
						iItem.AddLine(s,e);							// depth面の周り(Forward)

						e = (short)(i+4+1);
						s = (short)(i+4);
						if (i == 3)
						{
                            e = 4;
                        }
						iItem.AddLine(s,e);							// depth面の周り(back)

						iItem.AddLine((short)i,(short)(i+4));		// 前後を繋ぐ線
					}
				}
				shadingEntity.Add(iItem);
			}
			return;
		}

		/// <summary>
		/// 2Dで指定されたベクトルで投影を行う
		/// </summary>
		/// <param name="explode2DSettings">2D分解情報</param>
		/// <param name="envelopeData">包絡データ</param>
		/// <returns>プリミティブリスト</returns>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings,EnvelopeData envelopeData)
		{
			PrimitiveList	anser = new PrimitiveList();
			Box 			wrkBox = GetBoundingBox();
			PointArray		polPoints;
			List<PointFArray>	mLine;

			// A bounding box wholly outside the range returns an empty list without building any
			// geometry.
			if (explode2DSettings.Range.Contains3D(wrkBox) != Math.Rectangle.ContainsRes.Outside)
			{
				polPoints	= GetPoints(BasePoint, Normal, Vector, Width, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper);
				mLine		= new List<PointFArray>();
				var mesh	= CreateMesh(BasePoint, Normal, Vector, Width, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper, 0.0);
				mesh.GetDrawLine(mLine, null);

				// The outline and hatch are left out for hidden or unshown parts, and for a
				// paint-only explode.
				if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
				{												// 不透明分解では必要なし
					if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
					{
						var wrkPrim	= new PrimitiveCreator();

						wrkPrim.PenColor	= PenColor;
						wrkPrim.PenWidth	= PenWidth;
						wrkPrim.PenPattern	= PenPattern;

						// The mesh outline becomes ordinary line primitives that carry this bar's
						// pen and hidden-line flag, and each is exploded in turn with no envelope
						// data.
						wrkPrim.AddPolyline(mLine);

						foreach (var p in wrkPrim.List)
						{
							p.HL_NoneHiddenLine = HL_NoneHiddenLine;
							anser.AddRange(p.Explode2D(explode2DSettings, null));
						}


						// A hatch style of 0, or one that cannot be resolved, leaves out the hatch
						// primitives.
						short	pattern;
						pattern = HatchStyle;
						if (pattern != 0)
						{									// ハッチを作る
							HatchStyle	drawHatchStyle = Application.HatchStyles.GetHatchStyle(pattern,HatchPitch);

							if (drawHatchStyle != null)
							{
								var	hchPrim =	new PrimitiveCreator();

								hchPrim.PenColor	= PenColor;
								hchPrim.PenWidth	= (short)Primitive.GetDrawingHatchPenWidth(drawHatchStyle,HatchWidth);
								hchPrim.PenPattern	= 1;
								hchPrim.AddHatch(mesh,drawHatchStyle);

								foreach (var p in hchPrim.List)
								{
									p.HL_NoneHiddenLine = HL_NoneHiddenLine;
									anser.AddRange(p.Explode2D(explode2DSettings,null));
								}
							}
						}
					}
				}
				// Fill needs ShowPaint, then paint allowed (or AlwaysPaint), then not a paint-only
				// explode of an AlwaysPaint fill. NonePaint false and PaintOnly false paints;
				// PaintOnly true with AlwaysPaint true skips; NonePaint true with AlwaysPaint
				// false skips.
				if (ShowPaint)
				{											// 塗りつぶし
					if (!explode2DSettings.NonePaint || AlwaysPaint)
					{
						if (!explode2DSettings.PaintOnly || !AlwaysPaint)
						{									// ペイント分解
							var fillPrim	= new PrimitiveCreator();

							fillPrim.PenColor	= PenColor;
							fillPrim.AlphaPaint	= AlphaPaint;
							fillPrim.AlwaysPaint = AlwaysPaint;

							fillPrim.AddPaint(mesh);
							foreach (var p in fillPrim.List)
							{
								anser.AddRange(p.Explode2D(explode2DSettings,null));
							}
						}
					}
				}
			}
			return anser;
		}

		/// <summary>
		/// 参照ポイントを追加
		/// </summary>
		/// <param name="searchPoints">参照情報リスト</param>
		/// <param name="drawingSurface">描画面</param>
		public override void AddSearchPoints(SearchPoints searchPoints,IDrawingSurface drawingSurface)
		{
			// Corners come from Edges, so slanted ends move the search points with them.
			PointArray	p = Edges;

			searchPoints.AddPrimitivePoint(p[6],drawingSurface);
			searchPoints.AddPrimitivePoint(p[7],drawingSurface);
			searchPoints.AddPrimitivePoint(p[3],drawingSurface);
			searchPoints.AddPrimitivePoint(p[2],drawingSurface);
			searchPoints.AddPrimitivePoint(p[5],drawingSurface);
			searchPoints.AddPrimitivePoint(p[4],drawingSurface);
			searchPoints.AddPrimitivePoint(p[0],drawingSurface);
			searchPoints.AddPrimitivePoint(p[1],drawingSurface);

			// Midpoints of the diagonals 4–6 and 0–2, i.e. the upper and lower face centres when
			// the ends are uncut.
			searchPoints.AddPrimitivePoint((p[6] + p[4]) * 0.5, drawingSurface);
			searchPoints.AddPrimitivePoint((p[2] + p[0]) * 0.5, drawingSurface);

			// The first four lines ring the far thickness face (2,3,7,6), the next four the base
			// face (0,1,5,4), and the last four join the two faces across the thickness.
			searchPoints.AddPrimitiveLine(p[6],p[7],drawingSurface);
			searchPoints.AddPrimitiveLine(p[7],p[3],drawingSurface);
			searchPoints.AddPrimitiveLine(p[3],p[2],drawingSurface);
			searchPoints.AddPrimitiveLine(p[2],p[6],drawingSurface);
			searchPoints.AddPrimitiveLine(p[5],p[4],drawingSurface);
			searchPoints.AddPrimitiveLine(p[4],p[0],drawingSurface);
			searchPoints.AddPrimitiveLine(p[0],p[1],drawingSurface);
			searchPoints.AddPrimitiveLine(p[1],p[5],drawingSurface);
			searchPoints.AddPrimitiveLine(p[6],p[5],drawingSurface);
			searchPoints.AddPrimitiveLine(p[7],p[4],drawingSurface);
			searchPoints.AddPrimitiveLine(p[3],p[0],drawingSurface);
			searchPoints.AddPrimitiveLine(p[2],p[1],drawingSurface);
			// Axis line between the two face centres added above.
			searchPoints.AddPrimitiveLine((p[6] + p[4]) * 0.5, (p[2] + p[0]) * 0.5,drawingSurface);
		}

		/// <summary>
		/// プリミティブを平行移動
		/// </summary>
		/// <param name="vector">移動ベクトル</param>
		public override void Move(Math.Point vector)
		{
			// Only the base point moves; the directions and sizes stay as they are.
			BasePoint		+= vector;
		}

		/// <summary>
		/// プリミティブを回転
		/// </summary>
		/// <param name="mat">回転行列</param>
		public override void Rotate(Matrix mat)
		{
			// Normal and Vector take the same matrix as the point; YVector follows automatically
			// because it is derived.
			BasePoint		*= mat;
			Normal			*= mat;
			Vector			*= mat;
		}

		/// <summary>
		/// プリミティブを展開
		/// </summary>
		/// <param name="scale">展開する大きさ</param>
		public override void Scale(double scale)
		{
			// Scales position and the three lengths but not Normal or Vector; cut angles are
			// unchanged, so cut offsets grow in proportion to width.
			BasePoint			*= scale;
			Width				*= scale;
			Thickness			*= scale;
			Depth				*= scale;
		}

		/// <summary>
		/// プリミティブを反転
		/// <param name="x">X方向反転</param>
		/// <param name="y">Y方向反転</param>
		/// <param name="z">Z方向反転</param>
		/// </summary>
		public override void Reverse(bool x,bool y,bool z)
		{
			CutTypeFlag			wrkCutType;
			double				wrkCutAngle;

			// With no axis selected, nothing changes.
			if (x || y || z)
			{
				BasePoint.Reverse(x,y,z);
				Vector.Reverse(x,y,z);
				// Normal gets a parameterless Reverse before the axis mirror that BasePoint and
				// Vector also receive.
				Normal.Reverse();
				Normal.Reverse(x,y,z);
				// Swaps the lower and upper cut settings together with the change to Normal, since
				// the lower end is always the one at -Depth/2 along Normal.
				wrkCutType		= CutTypeOfLower;
				wrkCutAngle		= CutAngleOfLower;
				CutTypeOfLower	= CutTypeOfUpper;
				CutAngleOfLower = CutAngleOfUpper;
				CutTypeOfUpper	= wrkCutType;
				CutAngleOfUpper = wrkCutAngle;
			}
		}

		/// <summary>
		/// プリミティブの境界データを取得
		/// </summary>
		/// <returns>境界ボックス</returns>
		public override Box GetBoundingBox()
		{
			// Built from the plain dimensions with its centre at CenterOfLower rather than the
			// solid's midpoint; cut corners are not looked at.
			Box	b = new Box();		// 継投が見にくいのでnewして代入する

			b.Width		= Width;
			b.Height	= Thickness;
			b.Depth		= Depth;
			var	v		= CenterOfLower;
			b.Center	= v;
			b.Normal	= Normal;
			b.Vector	= Vector;
			return b;
		}

		/// <summary>
		/// ターゲット名を引数にした定数のパラメータの取得
		/// </summary>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">パラメータの取得のしかた</param>
		public override void GetParameter(string targetName,SettingsProvider parameter)
		{
			// Same key suffixes as Read and Write; SetParameter reads these names back.
			parameter.SetValue(targetName + "PenColor",PenColor);
			parameter.SetValue(targetName + "PenWidth",PenWidth);
			parameter.SetValue(targetName + "PenPattern",PenPattern);
			parameter.SetValue(targetName + "HatchStyle",HatchStyle);
			parameter.SetValue(targetName + "HatchPitch",HatchPitch);
			parameter.SetValue(targetName + "HatchWidth",HatchWidth);
			parameter.SetValue(targetName + "CGColor",CGColor);
			parameter.SetValue(targetName + "BasePoint",BasePoint);
			parameter.SetValue(targetName + "Normal",Normal);
			parameter.SetValue(targetName + "Vector",Vector);

			parameter.SetValue(targetName + "Width",Width);
			parameter.SetValue(targetName + "Thickness",Thickness);
			parameter.SetValue(targetName + "Depth",Depth);
			parameter.SetValue(targetName + "CutTypeOfLower",CutTypeOfLower);
			parameter.SetValue(targetName + "CutAngleOfLower",CutAngleOfLower);
			parameter.SetValue(targetName + "CutTypeOfUpper",CutTypeOfUpper);
			parameter.SetValue(targetName + "CutAngleOfUpper",CutAngleOfUpper);
			return;
		}

		/// <summary>
		/// ターゲット名を引数にした定数のパラメータの設定
		/// </summary>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">パラメータの設定のしかた</param>
		public override void SetParameter(string targetName,SettingsProvider parameter)
		{
			// Fills each field by ref from the provider under the names GetParameter uses.
			parameter.GetValue(targetName + "PenColor",ref PenColor);
			parameter.GetValue(targetName + "PenWidth",ref PenWidth);
			parameter.GetValue(targetName + "PenPattern",ref PenPattern);
			parameter.GetValue(targetName + "HatchStyle",ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch",ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth",ref HatchWidth);
			parameter.GetValue(targetName + "CGColor",ref CGColor);
			parameter.GetValue(targetName + "BasePoint",ref BasePoint);
			parameter.GetValue(targetName + "Normal",ref Normal);
			parameter.GetValue(targetName + "Vector",ref Vector);

			parameter.GetValue(targetName + "Width",ref Width);
			parameter.GetValue(targetName + "Thickness",ref Thickness);
			parameter.GetValue(targetName + "Depth",ref Depth);
			parameter.GetValue(targetName + "CutTypeOfLower",ref CutTypeOfLower);
			parameter.GetValue(targetName + "CutAngleOfLower",ref CutAngleOfLower);
			parameter.GetValue(targetName + "CutTypeOfUpper",ref CutTypeOfUpper);
			parameter.GetValue(targetName + "CutAngleOfUpper",ref CutAngleOfUpper);
			return;
		}

		/// <summary>
		/// パラメトリック変形の矩形取得
		/// </summary>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">パラメータの取得のしかた</param>
		public override void GetParametricPointParameter(string targetName,SettingsProvider parameter)
		{
			// Only the base point is exposed for the parametric rectangle.
			parameter.SetValue(targetName + "BasePoint",BasePoint);
		}

		/// <summary>
		/// パラメトリック変形の軸情報取得
		/// </summary>
		/// <param name="vectorBaseAxis">パラメトリック変形軸の基準ベクトル</param>
		/// <param name="axis">変形軸</param>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">パラメータの取得のしかた</param>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			double	width,thickness,depth;
			ParameterAxis	nearAxis;
			// Order matters: index 0 (Vector) maps to X and Width, 1 (YVector) to Y and Thickness,
			// 2 (Normal) to Z and Depth.
			Math.Point[]	vectors = new Math.Point[]{Vector,YVector,Normal};

			// Any axis value outside X, Y and Z falls through the switch and sets nothing.
			nearAxis = GetNearAxis(axis, vectorBaseAxis, vectors);	// 伸ばす方向を指定された軸に近い方向に向ける
			switch (nearAxis)
			{
			case ParameterAxis.X:
				width		= Width;
				parameter.SetValue(targetName + "Width",width);
				break;

			case ParameterAxis.Y:
				thickness	= Thickness;
				parameter.SetValue(targetName + "Thickness",thickness);
				break;

			case ParameterAxis.Z:
				depth   	= Depth;
				parameter.SetValue(targetName + "Depth",depth);
				break;
			}
		}

		/// <summary>
		/// この図形の線の色を取得
		/// </summary>
		/// <returns>線の色</returns>
		public override short GetPenColor()
		{
			return PenColor;
		}

		/// <summary>
		/// この図形の線の太さを取得
		/// </summary>
		/// <returns>線の太さ</returns>
		public override short GetPenWidth()
		{
			return PenWidth;
		}

		/// <summary>
		/// この図形の線種を取得
		/// </summary>
		/// <returns>線種</returns>
		public override short GetPenPattern()
		{
			return PenPattern;
		}

		/// <summary>
		/// この図形のハッチングスタイルを取得
		/// </summary>
		/// <returns>ハッチングスタイル</returns>
		public override short GetHatchStyle()
		{
			return HatchStyle;
		}

		/// <summary>
		/// この図形のハッチングピッチを取得
		/// </summary>
		/// <returns>ハッチングピッチ</returns>
		public override float GetHatchPitch()
		{
			return HatchPitch;
		}

		/// <summary>
		/// この図形のハッチングの線の太さを取得
		/// </summary>
		/// <returns>ハッチングの線の太さ</returns>
		public override short GetHatchWidth()
		{
			return HatchWidth;
		}

		/// <summary>
		/// この図形の実体モデルの色を取得
		/// </summary>
		/// <returns>実体の3D表示色</returns>
		public override uint GetCGColor()
		{
			return CGColor;
		}

		/// <summary>
		/// この図形の線の色を設定
		/// </summary>
		/// <param name="penColor">線の色</param>
		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}

		/// <summary>
		/// この図形の線の太さを設定
		/// </summary>
		/// <param name="penWidth">線の太さ</param>
		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		/// <summary>
		/// この図形の線種を設定
		/// </summary>
		/// <param name="penPattern">線種</param>
		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		/// <summary>
		/// この図形のハッチングスタイルを設定
		/// </summary>
		/// <param name="hatchStyle">ハッチングスタイル</param>
		public override void SetHatchStyle(short hatchStyle)
		{
			HatchStyle = hatchStyle;
		}

		/// <summary>
		/// この図形のハッチングピッチを設定
		/// </summary>
		/// <param name="hatchPitch">ハッチングピッチ</param>
		public override void SetHatchPitch(float hatchPitch)
		{
			HatchPitch = hatchPitch;
		}

		/// <summary>
		/// この図形のハッチングの線の太さを設定
		/// </summary>
		/// <param name="hatchWidth">ハッチングの線の太さ</param>
		public override void SetHatchWidth(short hatchWidth)
		{
			HatchWidth = hatchWidth;
		}

		/// <summary>
		/// この図形の実体モデルの色を設定
		/// </summary>
		/// <param name="cgColor">実体の3D表示色</param>
		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}

		/// <summary>
		/// 押出の軸方向に同形が続くかどうか(突き出した際に外形が変わらない)
		/// </summary>
		/// <returns>続く場合にtrueを返す</returns>
		public override bool IsIfcSweptShape()
		{
			// Checks the angles only, not the cut types: a Left cut at 0° still counts as swept,
			// which matches GetPoints, where tan 0 adds no shift.
			if (0.0 == CutAngleOfLower && 0.0 == CutAngleOfUpper)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// SurfaceModelとして作成が可能かどうか
		/// </summary>
		/// <returns>可能な場合にTrueを返す</returns>
		public override bool IsIfcSurfaceModelShape()
		{
			// True when any dimension is under 0.1, zero or negative ones included; Thickness 0.05
			// gives true.
			if (	Width < 0.1
				|| Thickness < 0.1
				|| Depth < 0.1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 図形の基準点を取得
		/// </summary>
		/// <returns>図形の基準点</returns>
		public override Math.Point GetBasePoint()
		{
			return BasePoint;
		}

		/// <summary>
		/// この図形とプリミティブが近いかどうか
		/// </summary>
		/// <param name="primitive">比較するプリミティブ</param>
		/// <param name="epsilon">誤差を表す定数</param>
		/// <returns>近い場合にtrueを返す</returns>
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			SteelOfFlatType		row;

			// A primitive of any other type is never near.
			row = primitive as SteelOfFlatType;
			if (row == null)
			{
				return false;
			}
			if (!BasePoint.IsNear(row.BasePoint,epsilon))
			{
				return false;
			}
			if (!Normal.IsNear(row.Normal,epsilon))
			{
				return false;
			}
			if (!Vector.IsNear(row.Vector,epsilon))
			{
				return false;
			}
			if (!Calc.IsNearValue(Width,row.Width,epsilon))
			{
				return false;
			}
			if (!Calc.IsNearValue(Thickness,row.Thickness,epsilon))
			{
				return false;
			}
			if (!Calc.IsNearValue(Depth,row.Depth,epsilon))
			{
				return false;
			}
			var ctLower = CutTypeOfLower;
			if (ctLower != row.CutTypeOfLower)
			{
				return false;
			}
			// The angle is compared only when a cut is applied, and through the two-argument
			// IsNearValue rather than the epsilon passed in; two None ends with different stored
			// angles still match.
			if (ctLower != CutTypeFlag.None && !Calc.IsNearValue(CutAngleOfLower,row.CutAngleOfLower))
			{
				return false;
			}
			var ctUpper = CutTypeOfUpper;
			if (ctUpper != row.CutTypeOfUpper)
			{
				return false;
			}
			if (ctUpper != CutTypeFlag.None && !Calc.IsNearValue(CutAngleOfUpper,row.CutAngleOfUpper))
			{
				return false;
			}
			return true;
		}
	}
}
