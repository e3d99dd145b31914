/*
 * Models an S-shaped duct as a lower face with a normal and in-plane vector, an upper face that
 * reuses the lower face's orientation, two straight run lengths and a curvature, and turns it into
 * meshes for screen drawing, hidden-line removal, shading and 2D explosion. Each geometric output
 * comes from DuctPartsCreator.AddMeshScurve called with the same shape arguments; the drawing and
 * hidden-line paths first clone the object and rotate and scale the clone by the drawing surface.
 * Within one drawing, hidden-line or explode call, the side-face mesh is built at most once, on
 * first need, and then shared by the outline, hatch and paint items. Read, Write, GetParameter and
 * SetParameter use one set of key suffixes, and Copy carries over every field declared here after
 * base.Copy.
 */
using System;
using System.Collections.Generic;

using DC=ValleLia;
using DF=ValleLia.Forms;
using DFC=ValleLia.Forms.Controls;
using DI=ValleLia.Drawing;
using DM=ValleLia.Math;
using DS=ValleLia.Shading;
using DT=ValleLia.Tools;

namespace ValleLia.Primitives
{
	/// <summary>
	/// S字ダクトのデータ
	/// </summary>
	[Serializable]
	public class DuctScurve : Primitive
	{
		/// <summary>
		/// The pen fields are copied into each GdiItem, HiddenLine and PrimitiveCreator built
		/// below. A HatchStyle of 0 turns hatching off in the draw, hidden-line and explode paths.
		/// </summary>
		public short PenColor   ; //ペン番号
		public short PenWidth   ; //ペンの太さ
		public short PenPattern ; //ペンのパターン
		public short HatchStyle ; //ハッチングスタイルのインデックス
		public float HatchPitch ; //ハッチングのピッチ
		public short HatchWidth ; //ハッチングの線幅

		/// <summary>
		/// Passed to ShadingItem.Color by the shading path. When Read finds no stored value, it is
		/// filled from the palette colour of PenColor, or 0 if that index is not valid.
		/// </summary>
		public uint CGColor; //色

		/// <summary>
		/// The only stored orientation (Normal and Vector) for the whole duct. The upper face is
		/// rebuilt from it, so only the upper face's centre, width and height are kept separately.
		/// </summary>
		public DM.Rectangle ShapeOfLower;  //下辺の形状(面：法線ベクトルを持つ)
		public DM.Point     CenterOfUpper; //上辺の中心座標
		public double       WidthOfUpper;  //上辺の幅
		public double       HeightOfUpper; //上辺の高さ
		/// <summary>
		/// Passed to AddMeshScurve together with AutoCalcCurvature. IsNear ignores this value when
		/// AutoCalcCurvature is true.
		/// </summary>
		public double       Curvature;     //曲率
		/// <summary>
		/// A value of zero or less gives a null cube from CubeOfLower or CubeOfUpper.
		/// AddSearchPoints skips the matching pass face only when the value is exactly zero.
		/// </summary>
		public double       Straight1;     //直線１(下辺側の直線部分の長さ)
		public double       Straight2;     //直線２(上辺側の直線部分の長さ)
		public bool         AutoCalcCurvature; //自動計算曲率（S曲げ）

		/// <summary>
		/// Takes the lower face's rectangle, including its normal and vector, and replaces only its
		/// centre, width and height with the upper values. Both faces therefore always share one
		/// orientation.
		/// </summary>
		public DM.Rectangle ShapeOfUpper
		{
			get
			{
				DM.Rectangle shape=this.ShapeOfLower;
				shape.Center=this.CenterOfUpper ;
				shape.Width =this.WidthOfUpper  ;
				shape.Height=this.HeightOfUpper ;
				return shape ;
			}
		}

		/// <summary>
		/// Moves the lower face forward along its normal by Straight1, giving the face where the
		/// lower straight run ends. For example, centre (0,0,0), normal (0,0,1) and Straight1 100
		/// give centre (0,0,100).
		/// </summary>
		public DM.Rectangle ShapeOfPassLower
		{
			get
			{
				DM.Rectangle shape = this.ShapeOfLower;
				DM.Point     vector= shape.Normal * this.Straight1 ;
				shape.Center += vector ;
				return shape ;
			}
		}

		/// <summary>
		/// Moves the upper face back against its normal by Straight2, giving the face where the
		/// upper straight run starts. For example, upper centre (0,0,500), normal (0,0,1) and
		/// Straight2 50 give centre (0,0,450).
		/// </summary>
		public DM.Rectangle ShapeOfPassUpper
		{
			get
			{
				DM.Rectangle shape = this.ShapeOfUpper;
				DM.Point     vector= shape.Normal * this.Straight2 ;
				shape.Center -= vector ;
				return shape ;
			}
		}

		/// <summary>
		/// Returns null unless Straight2 is positive; a NaN value also yields null, because the
		/// comparison is false. Its base is the pass face rather than the upper face, with depth
		/// Straight2. CubeOfLower instead uses the lower face itself as its base.
		/// </summary>
		public Cube CubeOfUpper
		{
			get
			{
				Cube c = null;
				if ( 0.0 < this.Straight2 )
				{
					c = new Cube();
					c.ShapeOfLower = this.ShapeOfPassUpper;
					c.Depth        = this.Straight2       ;
				}
				return c;
			}
		}

		/// <summary>
		/// Returns null unless Straight1 is positive, so callers must check for null before using
		/// the cube. The cube has the lower face as its base and Straight1 as its depth.
		/// </summary>
		public Cube CubeOfLower
		{
			get
			{
				Cube c = null;
				if ( 0.0 < this.Straight1 )
				{
					c = new Cube();
					c.ShapeOfLower = this.ShapeOfLower;
					c.Depth        = this.Straight1   ;
				}
				return c;
			}
		}

		/// <summary>
		/// 陰線処理用に、ギャップ分大きなメッシュを作成する
		/// </summary>
		private DM.Mesh CreateHideMesh(DI.IDrawingSurface drawingSurface, double gap)
		{
			// Works on a clone so the transform and enlargement below reassign the clone's fields
			// and not this instance's. Passing a null surface keeps the model coordinates
			// unchanged.
			var item = this.Clone() as DuctScurve;
			if ( drawingSurface!=null )
			{
				var mat = drawingSurface.TransformMatrix;
				item.Rotate (mat);
				item.Scale  (drawingSurface.TransformScale);
			}

			//大きくするギャップ
			var offsetV = item.ShapeOfLower.Normal * gap;

			//物体全体を移動させて、ギャップを含めて下方にもって行く
			item.ShapeOfLower.Center -= offsetV;

			//陰線用に、物全体を大きくしておく
			double xy = gap * 2.0;

			// The base centre was moved back by gap along the normal above; here every size grows
			// by twice the gap. Example with gap 5 and a unit normal: a 300×200 lower face becomes
			// 310×210, and Straight1 100 becomes 110, starting 5 behind the old base, so the run
			// sticks out 5 at each end. With gap 0, as AddHiddenItemsToHiddenEntity passes,
			// nothing changes.
			item.ShapeOfLower.Height+=xy;
			item.ShapeOfLower.Width +=xy;
			var heightUpper =item.HeightOfUpper + xy;	item.HeightOfUpper=heightUpper;
			var widthUpper  =item.WidthOfUpper  + xy;	item.WidthOfUpper =widthUpper ;
			var straoght1   =item.Straight1     + xy;	item.Straight1    =straoght1  ;
			var straoght2   =item.Straight2     + xy;	item.Straight2    =straoght2  ;
			// Read only after the enlargement, so the grown and shifted lower face and upper sizes
			// feed the mesh.
			var lower       =item.ShapeOfLower;
			var center      =item.CenterOfUpper;

			var curvature       =item.Curvature;
			var autoCalcCurvature=item.AutoCalcCurvature;

			var divideSetting = DM.Calc.DefaultDivideSetting  ;
			var sideFaceMesh = new DM.Mesh();
			int lowerAddCount=0;
			int lastPolyLineCount=0;
			int upperAddCount=0;
			int passCount=0;
			// fakeMode is true here, as in the other drawing paths. The four ref counters are
			// thrown away; only the shading path uses them.
			DuctPartsCreator.AddMeshScurve(sideFaceMesh, divideSetting, lower, center, widthUpper, heightUpper, curvature, straoght1, straoght2, true, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, autoCalcCurvature, true);

			return sideFaceMesh;
		}

		/// <summary>
		/// Accepts any IAddDrawItem, so GdiItem, HiddenLine and PrimitiveCreator can all receive
		/// outlines. The side-face mesh is built only when the caller passes null. It is returned
		/// through the ref, so the caller's later hatch and paint steps reuse it instead of
		/// building it again.
		/// </summary>
		private void AddDrawItemTo(DI.IAddDrawItem showItem, DI.IAddDrawItem hideItem,
			DM.Rectangle shapeOfLower, DM.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double curvature, double straight1, double straight2, ref DM.Mesh sideFaceMesh, bool autoCalcCurvature)
		{
			// The null check is what lets a caller build the mesh once and share it. A caller that
			// already holds a mesh has it used as is, with no check that it matches the shape
			// arguments.
			if ( sideFaceMesh == null )
			{
				var divideSetting = DM.Calc.DefaultDivideSetting  ;
				var mesh = new DM.Mesh();
				int lowerAddCount=0;
				int lastPolyLineCount=0;
				int upperAddCount=0;
				int passCount=0;
				DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, curvature, straight1, straight2, true, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, autoCalcCurvature, true);
				sideFaceMesh = mesh;
			}

			List<DM.PointFArray> drawLine=null;
			List<DM.PointFArray> hideLine=null;
			if ( showItem != null ) drawLine = new List<DM.PointFArray>();
			if ( hideItem != null ) hideLine = new List<DM.PointFArray>();

			// GetDrawLine is called with null for any list whose item is absent. The hidden-line
			// list goes to hideItem and the visible outline to showItem.
			sideFaceMesh.GetDrawLine(drawLine, hideLine);

			// Each item receives only its own list. An absent item never had a list created, so
			// nothing is added for it.
			if ( showItem != null ) showItem.AddPolyline(drawLine);
			if ( hideItem != null ) hideItem.AddPolyline(hideLine);
		}

		/// <summary>
		/// Uses the stored fields with no drawing-surface transform and with fakeMode false, unlike
		/// the drawing paths, which pass true on transformed values.
		/// </summary>
		public override DM.Mesh CreateMesh(DM.DivideSetting divideSetting)
		{
			return CreateMesh(divideSetting, this.ShapeOfLower, this.CenterOfUpper, this.WidthOfUpper, this.HeightOfUpper, this.Curvature, this.Straight1, this.Straight2, false, this.AutoCalcCurvature);
		}

		/// <summary>
		/// Passes the caller's autoCalcCurvature straight through. The counters filled by
		/// AddMeshScurve are discarded.
		/// </summary>
		private static DM.Mesh CreateMesh(
			DM.DivideSetting divideSetting,
			DM.Rectangle shapeOfLower, DM.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double curvature, double straight1, double straight2,
			bool fakeMode, bool autoCalcCurvature)
		{
            DM.Mesh mesh = new DM.Mesh();
            int lowerAddCount=0;
            int lastPolyLineCount=0;
            int upperAddCount=0;
            int passCount=0;
            DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, curvature, straight1, straight2, fakeMode, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, autoCalcCurvature, true);
			return mesh;
		}

        /// <summary>
        /// The same call as the overload above, except that autoCalcCurvature is fixed to false.
        /// </summary>
        private static DM.Mesh CreateMesh(
			DM.DivideSetting divideSetting,
			DM.Rectangle shapeOfLower, DM.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double curvature, double straight1, double straight2,
			bool fakeMode)
		{
            DM.Mesh mesh = new DM.Mesh();
            int lowerAddCount=0;
            int lastPolyLineCount=0;
            int upperAddCount=0;
            int passCount=0;
            DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, curvature, straight1, straight2, fakeMode, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, false, true);
			return mesh;
		}

		/// <summary>
		/// Makes the same AddMeshScurve call as the CreateMesh overload with the same parameters,
		/// so both produce the same mesh.
		/// </summary>
		private static DM.Mesh CreateMeshSideFace(
			DM.DivideSetting divideSetting,
			DM.Rectangle shapeOfLower, DM.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double curvature, double straight1, double straight2,
			bool fakeMode, bool autoCalcCurvature)
		{
            DM.Mesh mesh = new DM.Mesh();
            int lowerAddCount=0;
            int lastPolyLineCount=0;
            int upperAddCount=0;
            int passCount=0;
            DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, curvature, straight1, straight2, fakeMode, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, autoCalcCurvature, true);
			return mesh;
		}

		/// <summary>
		/// Matches the four-flag CreateMesh overload above, with autoCalcCurvature fixed to false.
		/// </summary>
		private static DM.Mesh CreateMeshSideFace(
			DM.DivideSetting divideSetting,
			DM.Rectangle shapeOfLower, DM.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double curvature, double straight1, double straight2,
			bool fakeMode)
		{
            DM.Mesh mesh = new DM.Mesh();
            int lowerAddCount=0;
            int lastPolyLineCount=0;
            int upperAddCount=0;
            int passCount=0;
            DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, curvature, straight1, straight2, fakeMode, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, false, true);
			return mesh;
		}

		/// <summary>
		/// Passes a null mesh and returns AddMeshScurve's boolean result. The shape check therefore
		/// uses the same settings as the shading path: the ShadingSettings divide setting, fakeMode
		/// false and the stored AutoCalcCurvature.
		/// </summary>
		public bool IsEnableShape
		{
			get
			{
				var divideSetting = Application.ShadingSettings.DivideSetting  ;
				int lowerAddCount=0;
				int lastPolyLineCount=0;
				int upperAddCount=0;
				int passCount=0;
				var i = DuctPartsCreator.AddMeshScurve((DM.Mesh)null, divideSetting, this.ShapeOfLower, this.CenterOfUpper, this.WidthOfUpper, this.HeightOfUpper, this.Curvature, this.Straight1, this.Straight2, false, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, this.AutoCalcCurvature, true);
				return i;
			}
		}

		/// <summary>
		/// Always 3D, because the geometry spans the lower face, both straight runs and the upper
		/// face.
		/// </summary>
		public override bool Is2D
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// A new instance filled through Copy, so Clone stays correct as long as Copy lists every
		/// field.
		/// </summary>
		public override Primitive Clone()
		{
			var dist = new DuctScurve();
			dist.Copy(this);
			return dist ;
		}

		/// <summary>
		/// Base fields are copied first. The duct fields are copied only when the source is a
		/// DuctScurve; any other Primitive type leaves them unchanged.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			var temp = sourcePrimitive as DuctScurve;
			if ( temp!=null )
			{
				this.PenColor   = temp.PenColor   ; //ペン番号
				this.PenWidth   = temp.PenWidth   ; //ペンの太さ
				this.PenPattern = temp.PenPattern ; //ペンのパターン
				this.HatchStyle = temp.HatchStyle ; //ハッチングスタイルのインデックス
				this.HatchPitch = temp.HatchPitch ; //ハッチングのピッチ
				this.HatchWidth = temp.HatchWidth ; //ハッチングの線幅
				this.CGColor    = temp.CGColor    ; //色
				this.ShapeOfLower  =temp.ShapeOfLower ; //下辺の形状(面：法線ベクトルを持つ)
				this.WidthOfUpper  =temp.WidthOfUpper ; //上辺の幅
				this.HeightOfUpper =temp.HeightOfUpper; //上辺の高さ
				this.CenterOfUpper =temp.CenterOfUpper; //上辺の中心座標
				this.Curvature     =temp.Curvature    ; //曲率
				this.Straight1     =temp.Straight1    ; //直線１(下辺側の直線部分の長さ)
				this.Straight2     =temp.Straight2    ; //直線２(上辺側の直線部分の長さ)
				this.AutoCalcCurvature=temp.AutoCalcCurvature; //自動計算曲率（S曲げ）
			}
		}

		/// <summary>
		/// Every key is the caller's prefix plus a fixed suffix, and these must match Write and the
		/// parameter methods. PenColor is read before CGColor because the colour fallback below
		/// depends on it.
		/// </summary>
		public override void Read(DT.DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			reader.ReadInt16 (key + "PenColor"  , ref this.PenColor  );
			reader.ReadInt16 (key + "PenWidth"  , ref this.PenWidth  );
			reader.ReadInt16 (key + "PenPattern", ref this.PenPattern);
			reader.ReadInt16 (key + "HatchStyle", ref this.HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			reader.ReadInt16 (key + "HatchWidth", ref this.HatchWidth);

			// Covers stored data that has no CGColor entry. The palette colour's ARGB value is
			// reinterpreted as uint, and an index the palette rejects gives 0.
			if ( !reader.ReadUInt32(key + "CGColor", ref this.CGColor) )
			{
				var penColor = this.PenColor;
				if ( Application.Colors.IsEnableIndex(penColor) )
					this.CGColor   = (uint)Application.Colors[this.PenColor].Color.ToArgb();
				else
					this.CGColor   = 0;
			}

			// The lower face is stored as five separate values (normal, vector, centre, width and
			// height), each read directly into a field of ShapeOfLower.
			reader.ReadVector(key + "Normal"              , ref this.ShapeOfLower.Normal);
			reader.ReadVector(key + "Vector"              , ref this.ShapeOfLower.Vector);
			reader.ReadPoint (key + "CenterOfLower"       , ref this.ShapeOfLower.Center);
			reader.ReadDouble(key + "WidthOfLower"        , ref this.ShapeOfLower.Width);
			reader.ReadDouble(key + "HeightOfLower"       , ref this.ShapeOfLower.Height);
			reader.ReadDouble(key + "WidthOfUpper"        , ref this.WidthOfUpper);
			reader.ReadDouble(key + "HeightOfUpper"       , ref this.HeightOfUpper);
			reader.ReadPoint (key + "CenterOfUpper"       , ref this.CenterOfUpper);
			reader.ReadDouble(key + "Curvature"           , ref this.Curvature);
			reader.ReadDouble(key + "Straight1"           , ref this.Straight1);
			reader.ReadDouble(key + "Straight2"           , ref this.Straight2);
			reader.ReadBoolean(key + "AutoCalcCurvature"   , ref this.AutoCalcCurvature);
		}

		/// <summary>
		/// Writes the same suffixes that Read expects. CGColor is always written, so data written
		/// here never triggers the palette fallback when read back.
		/// </summary>
		public override void Write(DT.DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			var penColor = this.PenColor  ; writer.WriteInt16 (key + "PenColor"  , penColor  );
			var penWidth = this.PenWidth  ; writer.WriteInt16 (key + "PenWidth"  , penWidth  );
			var penPattern=this.PenPattern; writer.WriteInt16 (key + "PenPattern", penPattern);
			var hatchStyle=this.HatchStyle; writer.WriteInt16 (key + "HatchStyle", hatchStyle);
			var hatchPitch=this.HatchPitch; writer.WriteSingle(key + "HatchPitch", hatchPitch);
			var hatchWidth=this.HatchWidth; writer.WriteInt16 (key + "HatchWidth", hatchWidth);

			var cgColor= this.CGColor ; writer.WriteUInt32(key + "CGColor", cgColor);

			writer.WriteVector(key + "Normal"        , this.ShapeOfLower.Normal);
			writer.WriteVector(key + "Vector"        , this.ShapeOfLower.Vector);
			writer.WritePoint (key + "CenterOfLower" , this.ShapeOfLower.Center);
			var widthLow      =this.ShapeOfLower.Width;	writer.WriteDouble(key + "WidthOfLower"       , widthLow  );
			var heightLow     =this.ShapeOfLower.Height;	writer.WriteDouble(key + "HeightOfLower"      , heightLow );
			var widthUpper    =this.WidthOfUpper;		writer.WriteDouble(key + "WidthOfUpper"       , widthUpper );
			var heightUpper   =this.HeightOfUpper;		writer.WriteDouble(key + "HeightOfUpper"      , heightUpper );
									writer.WritePoint (key + "CenterOfUpper"      , this.CenterOfUpper);
			var curvature     =this.Curvature      ;	writer.WriteDouble(key + "Curvature"          , curvature     );
			var straight1     =this.Straight1      ;	writer.WriteDouble(key + "Straight1"          , straight1     );
			var straight2     =this.Straight2      ;	writer.WriteDouble(key + "Straight2"          , straight2     );

			var autoCalcCurvature=this.AutoCalcCurvature;
									writer.WriteBoolean(key + "AutoCalcCurvature"  , autoCalcCurvature);
		}

		/// <summary>
		/// Uses the same suffix names as Write. Only the order differs: CenterOfUpper comes before
		/// the upper width and height.
		/// </summary>
		public override void GetParameter(string targetName, DT.SettingsProvider parameter)
		{
			var penColor = this.PenColor  ; parameter.SetValue(targetName + "PenColor"  , penColor  );
			var penWidth = this.PenWidth  ; parameter.SetValue(targetName + "PenWidth"  , penWidth  );
			var penPattern=this.PenPattern; parameter.SetValue(targetName + "PenPattern", penPattern);
			var hatchStyle=this.HatchStyle; parameter.SetValue(targetName + "HatchStyle", hatchStyle);
			var hatchPitch=this.HatchPitch; parameter.SetValue(targetName + "HatchPitch", hatchPitch);
			var hatchWidth=this.HatchWidth; parameter.SetValue(targetName + "HatchWidth", hatchWidth);

			var cgColor= this.CGColor ; parameter.SetValue(targetName + "CGColor", cgColor);

			parameter.SetValue(targetName + "Normal"        , this.ShapeOfLower.Normal);
			parameter.SetValue(targetName + "Vector"        , this.ShapeOfLower.Vector);
			parameter.SetValue(targetName + "CenterOfLower" , this.ShapeOfLower.Center);

			var widthLow      =this.ShapeOfLower.Width;	parameter.SetValue(targetName + "WidthOfLower"       , widthLow      );
			var heightLow     =this.ShapeOfLower.Height;	parameter.SetValue(targetName + "HeightOfLower"      , heightLow     );
									parameter.SetValue(targetName + "CenterOfUpper"      , this.CenterOfUpper);
			var widthUpper    =this.WidthOfUpper;		parameter.SetValue(targetName + "WidthOfUpper"       , widthUpper    );
			var heightUpper   =this.HeightOfUpper;		parameter.SetValue(targetName + "HeightOfUpper"      , heightUpper   );
			var curvature     =this.Curvature      ;	parameter.SetValue(targetName + "Curvature"          , curvature     );
			var straight1     =this.Straight1      ;	parameter.SetValue(targetName + "Straight1"          , straight1     );
										parameter.SetValue(targetName + "Straight2"          , this.Straight2);

			var autoCalcCurvature=this.AutoCalcCurvature;
			parameter.SetValue(targetName + "AutoCalcCurvature"  , autoCalcCurvature);
		}

		/// <summary>
		/// Reads back the keys that GetParameter writes. Unlike Read, it has no CGColor fallback,
		/// so whatever the provider holds for that key is taken as given.
		/// </summary>
		public override void SetParameter(string targetName, DT.SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor"  , ref this.PenColor   );
			parameter.GetValue(targetName + "PenWidth"  , ref this.PenWidth   );
			parameter.GetValue(targetName + "PenPattern", ref this.PenPattern );
			parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle );
			parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch );
			parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth );

			parameter.GetValue(targetName + "CGColor", ref this.CGColor );

			parameter.GetValue(targetName + "Normal"              , ref this.ShapeOfLower.Normal);
			parameter.GetValue(targetName + "Vector"              , ref this.ShapeOfLower.Vector);
			parameter.GetValue(targetName + "CenterOfLower"       , ref this.ShapeOfLower.Center);
			parameter.GetValue(targetName + "WidthOfLower"        , ref this.ShapeOfLower.Width );
			parameter.GetValue(targetName + "HeightOfLower"       , ref this.ShapeOfLower.Height);
			parameter.GetValue(targetName + "CenterOfUpper"       , ref this.CenterOfUpper      );
			parameter.GetValue(targetName + "WidthOfUpper"        , ref this.WidthOfUpper       );
			parameter.GetValue(targetName + "HeightOfUpper"       , ref this.HeightOfUpper      );
			parameter.GetValue(targetName + "Curvature"           , ref this.Curvature          );
			parameter.GetValue(targetName + "Straight1"           , ref this.Straight1          );
			parameter.GetValue(targetName + "Straight2"           , ref this.Straight2          );
			parameter.GetValue(targetName + "AutoCalcCurvature"   , ref this.AutoCalcCurvature  );
		}

		public override void AddDrawItemsToDrawEntity(DI.DrawEntity drawEntity, DI.IDrawingSurface drawingSurface)
		{
			// A zero scale returns before anything is added. A null surface skips this test and
			// reaches the null check below.
			if ( drawingSurface!=null && drawingSurface.TransformScale == 0 )
				return ;

			// The clone is rotated and scaled into surface space so the stored model values are
			// not reassigned. All geometry below comes from the clone's fields.
			var item = this.Clone() as DuctScurve;
			if ( drawingSurface!=null )
			{
				var mat = drawingSurface.TransformMatrix;
				item.Rotate (mat);
				item.Scale  (drawingSurface.TransformScale);
			}

			// Taken once into locals so the outline, hatch and paint meshes are all built from
			// identical arguments.
			var shapeOfLower       =item.ShapeOfLower;
			var centerOfUpper      =item.CenterOfUpper;
			var widthUpper         =item.WidthOfUpper;
			var heightUpper        =item.HeightOfUpper;
			var curvature          =item.Curvature;
			var straight1          =item.Straight1;
			var straight2          =item.Straight2;
			var autoCalcCurvature  =item.AutoCalcCurvature;

			// Stays null until the first item that needs a mesh builds it; later steps reuse it
			// through the null checks.
			DM.Mesh sideFaceMesh=null;

			DI.GdiItem showItem=null;
			DI.GdiItem hideItem=null;

				// Example trace: with FinishedHiddenLine true, HL_NoneHiddenLine false and
				// HideShowPart false, no visible item is created. Setting HideShowPart true
				// creates one with Hide set to true.
				if ( !this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart ) )
				{
					showItem           =new DI.GdiItem();
					showItem.Hide      =this.HideShowPart;
					showItem.PenColor  =this.PenColor;
					showItem.PenWidth  =this.PenWidth;
					showItem.PenPattern=this.PenPattern;
				}

			// The hidden-part item does not depend on FinishedHiddenLine and is always flagged
			// Hide.
			if ( !this.NoneHidePart )
			{
				hideItem = new DI.GdiItem();
				hideItem.Hide      =true;
				hideItem.PenColor  =this.PenColor;
				hideItem.PenWidth  =this.PenWidth;
				hideItem.PenPattern=this.PenPattern;
			}

			// The outline mesh is built only when at least one line item exists. Otherwise the
			// hatch or paint block below builds it.
			if ( showItem != null || hideItem != null )
			{
				this.AddDrawItemTo(showItem, hideItem, shapeOfLower, centerOfUpper, widthUpper, heightUpper, curvature, straight1, straight2, ref sideFaceMesh, autoCalcCurvature);
				if ( showItem != null ) drawEntity.AddGdiItem(showItem);
				if ( hideItem != null ) drawEntity.AddGdiItem(hideItem);
			}

			if ( this.NoneShowPart == false && this.HatchStyle != 0 )
			{
				// Uses the same condition as the visible outline above. A hatch is drawn only
				// where that outline would be, and it takes the same Hide flag.
				if ( ( drawEntity.FinishedHiddenLine==false || this.HL_NoneHiddenLine) || this.HideShowPart )
				{
					var pitch = this.HatchPitch;
					var style = this.HatchStyle;
					// A null result for an unknown style or pitch means no hatch item is added.
					// The hatch pen pattern is fixed to 1, and its width comes from
					// GetDrawingHatchPenWidth, not from PenWidth.
					var hatch = Application.HatchStyles.GetHatchStyle(style, pitch);
					if ( hatch != null )
					{
						var hatchItem = new DI.GdiItem();
						hatchItem.Hide      =this.HideShowPart;
						hatchItem.PenColor  =this.PenColor;
						hatchItem.PenWidth  =(short)Primitive.GetDrawingHatchPenWidth(hatch, this.HatchWidth);
						hatchItem.PenPattern=1;

						if ( sideFaceMesh == null )
						{
							var divideSetting = DM.Calc.DefaultDivideSetting  ;
							var mesh = new DM.Mesh();
							int lowerAddCount=0;
							int lastPolyLineCount=0;
							int upperAddCount=0;
							int passCount=0;
							DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLower, centerOfUpper, widthUpper, heightUpper, curvature, straight1, straight2, true, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, autoCalcCurvature, true);
							sideFaceMesh = mesh;
						}

						hatchItem.AddHatch(sideFaceMesh, hatch);
						drawEntity.AddGdiItem(hatchItem);
					}
				}
			}

			// The paint step checks only drawEntity.NonePaint, so AlwaysPaint is passed on to the
			// fill item but cannot override NonePaint here, unlike in Explode2D.
			if ( this.ShowPaint )
			{
				if ( !drawEntity.NonePaint )
				{
					var fillItem=new DI.FillItem();
					fillItem.PenColor=this.PenColor;
					fillItem.Alpha   =this.AlphaPaint;
					fillItem.Always  =this.AlwaysPaint;
					if ( sideFaceMesh == null )
					{
						var divideSetting = DM.Calc.DefaultDivideSetting  ;
						var mesh = new DM.Mesh();
						int lowerAddCount=0;
						int lastPolyLineCount=0;
						int upperAddCount=0;
						int passCount=0;
						DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLower, centerOfUpper, widthUpper, heightUpper, curvature, straight1, straight2, true, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, autoCalcCurvature, true);
						sideFaceMesh = mesh;
					}

					fillItem.AddMesh(sideFaceMesh);
					drawEntity.AddFillItem(fillItem);
				}
			}
		}

		public override void AddHiddenItemsToHiddenEntity(DI.HiddenEntity hiddenEntity, DI.IDrawingSurface drawingSurface)
		{
			// Has no zero-scale early return, unlike AddDrawItemsToDrawEntity. The clone is
			// transformed the same way for the outline and hatch lines.
			var item = this.Clone() as DuctScurve;
			if ( drawingSurface != null )
			{
				var mat = drawingSurface.TransformMatrix;
				item.Rotate (mat);
				item.Scale  (drawingSurface.TransformScale);
			}

			var shapeOfLower       =item.ShapeOfLower;
			var centerOfUpper      =item.CenterOfUpper;
			var widthUpper         =item.WidthOfUpper;
			var heightUpper        =item.HeightOfUpper;
			var curvature          =item.Curvature;
			var straight1          =item.Straight1;
			var straight2          =item.Straight2;
			var autoCalcCurvature  =item.AutoCalcCurvature;

			var hitem = new DI.HiddenEntityItem();
			// Both the hidden-line flag and the cross-line pen settings are taken from this
			// primitive, so cross lines drawn for it match its own pen.
			hitem.HiddenLineInEntity=!this.HL_NotHiddenInEntity;
			hitem.HiddenLineInItem=true;
			hitem.Insulation=this.InsulationMesh;

			hitem.CrossLinePenColor  = this.PenColor;
			hitem.CrossLinePenWidth  = this.PenWidth;
			hitem.CrossLinePenPattern= this.PenPattern;

			DM.Mesh hideMesh=null;

				// Hidden lines are produced only when the visible part is shown and not hidden,
				// hidden-line removal applies to it, and the hidden-line pass has not finished
				// yet.
				if ( !this.NoneShowPart && !this.HideShowPart && !this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine )
				{
					var showItem=new DI.HiddenLine();
					showItem.PenColor  =this.PenColor;
					showItem.PenWidth  =this.PenWidth;
					showItem.PenPattern=this.PenPattern;
					hideMesh=null;
					// Only a visible item is passed, so GetDrawLine fills only the visible list.
					// The mesh it builds is returned in hideMesh for the hatch below.
					this.AddDrawItemTo(showItem, null, shapeOfLower, centerOfUpper, widthUpper, heightUpper, curvature, straight1, straight2, ref hideMesh, autoCalcCurvature);
					hitem.HiddenLines.Add(showItem);

					var style = this.HatchStyle;
					if ( style != 0 )
					{
						var pitch = this.HatchPitch;
						var hatch = Application.HatchStyles.GetHatchStyle(style, pitch);
						if ( hatch != null )
						{
							var hatchItem = new DI.HiddenLine();
							hatchItem.PenColor  =this.PenColor;
							hatchItem.PenWidth  =(short)Primitive.GetDrawingHatchPenWidth(hatch, this.HatchWidth);
							hatchItem.PenPattern=1;

							if ( hideMesh == null )
							{
								var divideSetting = DM.Calc.DefaultDivideSetting  ;
								var mesh = new DM.Mesh();
								int lowerAddCount=0;
								int lastPolyLineCount=0;
								int upperAddCount=0;
								int passCount=0;
								DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLower, centerOfUpper, widthUpper, heightUpper, curvature, straight1, straight2, true, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, autoCalcCurvature, true);
								hideMesh = mesh;
							}

							hatchItem.AddHatch(hideMesh, hatch);
							hitem.HiddenLines.Add(hatchItem);
						}
					}
				}

			// A separate mesh from hideMesh, made by CreateHideMesh with gap 0 on a fresh
			// transformed clone. It has its back faces removed and unused vertices purged before
			// any list receives it.
			var hpureMesh = CreateHideMesh(drawingSurface, 0.0);
			hpureMesh.DeleteBackFace();
			hpureMesh.PurgeVertex();

			// HL_NoneHideMesh suppresses both the plain and the gap hide mesh. The gap mesh is
			// built only when the entity's gap is positive; for example, gap 0 adds nothing.
			if ( !this.HL_NoneHideMesh )
			{
				hitem.HideMeshes.Add(hpureMesh);
				if ( !this.HL_NoneGapHideMesh )
				{
					var gap=hiddenEntity.Gap;
					if ( 0 < gap )
					{
						var hgapMesh = CreateHideMesh(drawingSurface, gap);
						hgapMesh.DeleteBackFace();
						hgapMesh.PurgeVertex();
						hitem.GapHideMeshes.Add(hgapMesh);
					}
				}
			}
			// The same hpureMesh object goes into every list whose flag allows it, and this
			// happens even when HL_NoneHideMesh is set.
			if ( !this.HL_NoneCrossLineMesh ) hitem.CrossLineMeshes.Add(hpureMesh);
			if ( !this.HL_NoneHideMeshInEntity ) hitem.HideMeshesInEntity.Add(hpureMesh);
			if ( !this.HL_NoneCrossLineMeshInEntity ) hitem.CrossLineMeshesInEntity.Add(hpureMesh);

			hiddenEntity.Add(hitem);
		}

		public override void AddShadingItemsToShadingEntity(DS.ShadingEntity shadingEntity, DT.ShadingCreateSettings createSettings)
		{
			// Builds the shading mesh from the stored, untransformed fields with the
			// ShadingSettings divide setting and fakeMode false. The four counters AddMeshScurve
			// fills must be passed unchanged to AddShadingItemsScurve, so the mesh must always be
			// built first.
			if ( this.NoneShowPart == false && this.HideShowPart == false )
			{
				var item = new DS.ShadingItem();
				item.Color = this.CGColor ;
				item.AlphaType = ShadingAlphaType;
				var divideSetting = Application.ShadingSettings.DivideSetting ;

				int lowerAddCount=0;
				int lastPolyLineCount=0;
				int upperAddCount=0;
				int passCount=0;
				var mesh = new DM.Mesh();
				DuctPartsCreator.AddMeshScurve(mesh, divideSetting, this.ShapeOfLower, this.CenterOfUpper, this.WidthOfUpper, this.HeightOfUpper, this.Curvature, this.Straight1, this.Straight2, false, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, this.AutoCalcCurvature, true);
							   DuctPartsCreator.AddShadingItemsScurve(shadingEntity, createSettings, mesh, passCount, upperAddCount, lastPolyLineCount, lowerAddCount, item);
				// Normals are recalculated only after AddShadingItemsScurve has filled the item
				// and before the item joins the entity.
				item.ReCalcNormal(true);

				shadingEntity.Add(item);
			}
		}

		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, DI.EnvelopeData envelopeData)
		{
			var primitives=new PrimitiveList();

			// Anything wholly outside the range gives an empty list. Partial overlap goes on, and
			// each child primitive's own Explode2D handles the clipping.
			var box = this.GetBoundingBox() ;
			if ( explode2DSettings.Range.Contains3D(box)!=DM.Rectangle.ContainsRes.AllOutSide )
			{
				DM.Mesh mesh=null;

				// PaintOnly skips both the outline and the hatch. The outline and hatch use the
				// stored, untransformed geometry, and the children are exploded with null envelope
				// data.
				if ( !this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly )
				{
					if ( !explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine )
					{
						{
							var ductPc = new PrimitiveCreator();
							ductPc.PenColor  =this.PenColor;
							ductPc.PenWidth  =this.PenWidth;
							ductPc.PenPattern=this.PenPattern;
							// PrimitiveCreator collects the polylines as primitives. Each one
							// inherits HL_NoneHiddenLine before being exploded, so later
							// hidden-line handling treats them like this duct.
							this.AddDrawItemTo(ductPc, null, this.ShapeOfLower, this.CenterOfUpper, this.WidthOfUpper, this.HeightOfUpper, this.Curvature, this.Straight1, this.Straight2, ref mesh, this.AutoCalcCurvature);
							foreach ( var p in ductPc.List )
							{
								p.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
								primitives.AddRange(p.Explode2D(explode2DSettings, null));
							}
						}

						var style=this.HatchStyle;
						if ( style != 0 )
						{
							var pitch=this.HatchPitch;
							var hatch = Application.HatchStyles.GetHatchStyle(style, pitch);
							if ( hatch != null )
							{
								var hatchPc = new PrimitiveCreator();
								hatchPc.PenColor  =this.PenColor;
								hatchPc.PenWidth  =(short)Primitive.GetDrawingHatchPenWidth(hatch, this.HatchWidth);
								hatchPc.PenPattern=1;

								if ( mesh == null )
								{
									var divideSetting = DM.Calc.DefaultDivideSetting  ;
									var hatchMesh = new DM.Mesh();
									int lowerAddCount=0;
									int lastPolyLineCount=0;
									int upperAddCount=0;
									int passCount=0;
									DuctPartsCreator.AddMeshScurve(hatchMesh, divideSetting, this.ShapeOfLower, this.CenterOfUpper, this.WidthOfUpper, this.HeightOfUpper, this.Curvature, this.Straight1, this.Straight2, true, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, this.AutoCalcCurvature, true);
									mesh = hatchMesh;
								}

								hatchPc.AddHatch(mesh, hatch);
								foreach ( var hp in hatchPc.List )
								{
									hp.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
									primitives.AddRange(hp.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}

				if ( this.ShowPaint )
				{
					// Example traces: NonePaint true with AlwaysPaint false skips painting;
					// PaintOnly true with AlwaysPaint true also skips; PaintOnly true with
					// AlwaysPaint false paints; and NonePaint true with AlwaysPaint true and
					// PaintOnly false paints.
					if ( !explode2DSettings.NonePaint || this.AlwaysPaint )
					{
						if ( !explode2DSettings.PaintOnly || !this.AlwaysPaint )
						{
							var paintPc = new PrimitiveCreator();
							paintPc.PenColor = this.PenColor ;
							paintPc.AlphaPaint=this.AlphaPaint;
							paintPc.AlwaysPaint=this.AlwaysPaint;
							if ( mesh == null )
							{
								var divideSetting = DM.Calc.DefaultDivideSetting  ;
								var paintMesh = new DM.Mesh();
								int lowerAddCount=0;
								int lastPolyLineCount=0;
								int upperAddCount=0;
								int passCount=0;
								DuctPartsCreator.AddMeshScurve(paintMesh, divideSetting, this.ShapeOfLower, this.CenterOfUpper, this.WidthOfUpper, this.HeightOfUpper, this.Curvature, this.Straight1, this.Straight2, true, ref passCount, ref upperAddCount, ref lastPolyLineCount, ref lowerAddCount, this.AutoCalcCurvature, true);
								mesh = paintMesh;
							}

							paintPc.AddPaint(mesh);
							foreach ( var sp in paintPc.List )
								primitives.AddRange(sp.Explode2D(explode2DSettings, null));
						}
					}
				}
			}

			return primitives ;
		}

		public override void AddSearchPoints(DI.SearchPoints searchPoints, DI.IDrawingSurface drawingSurface)
		{
			// The four get_Edge points of the lower face and of the upper face are always added.
			// The pass faces add four more each when their straight length is non-zero, giving 8
			// to 16 points.
			for ( int i=0 ; i<4 ; ++i )
			{
				var p = this.ShapeOfLower.get_Edge(i);
				searchPoints.AddPrimitivePoint(p, drawingSurface);
			}

			for ( int i=0 ; i<4 ; ++i )
			{
				var p = this.ShapeOfUpper.get_Edge(i);
				searchPoints.AddPrimitivePoint(p, drawingSurface);
			}

			if ( this.Straight1 != 0 )
			{
				for ( int i=0 ; i<4 ; ++i )
				{
					var p = this.ShapeOfPassLower.get_Edge(i);
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}
			}

			if ( this.Straight2 != 0 )
			{
				for ( int i=0 ; i<4 ; ++i )
				{
					var p = this.ShapeOfPassUpper.get_Edge(i);
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}
			}
		}

		public override DM.Box GetBoundingBox()
		{
			// The upper face comes from DuctPartsCreator.GetShapeOfUpper rather than from the
			// ShapeOfUpper property.
			var upper = DuctPartsCreator.GetShapeOfUpper(this.ShapeOfLower, this.CenterOfUpper, this.WidthOfUpper, this.HeightOfUpper);
			var lower = this.ShapeOfLower;

			//各方向について、より外側にある方を採用する
			var right  = ( 0.0 <= (upper.Right  - lower.Right ).ComponentsOfVector( lower.Vector ) ) ? upper.Right  : lower.Right ;
			var left   = ( 0.0 <= (upper.Left   - lower.Left  ).ComponentsOfVector(-lower.Vector ) ) ? upper.Left   : lower.Left  ;
			var top    = ( 0.0 <= (upper.Top    - lower.Top   ).ComponentsOfVector( lower.YVector) ) ? upper.Top    : lower.Top   ;
			var bottom = ( 0.0 <= (upper.Bottom - lower.Bottom).ComponentsOfVector(-lower.YVector) ) ? upper.Bottom : lower.Bottom;
			var front  = ( 0.0 <= (upper.Center - lower.Center).ComponentsOfVector( lower.Normal ) ) ? upper.Center : lower.Center;
			var back   = ( 0.0 <= (upper.Center - lower.Center).ComponentsOfVector(-lower.Normal ) ) ? upper.Center : lower.Center;

			var box = default(DM.Box);
			box.Vector = lower.Vector;
			box.Normal = lower.Normal;
			box.Width  = (right - left  ).ComponentsOfVector(lower.Vector );
			box.Height = (top   - bottom).ComponentsOfVector(lower.YVector);
			box.Depth  = (front - back  ).ComponentsOfVector(lower.Normal );
			// Along Vector and YVector the centre is the midpoint of the chosen sides. Along
			// Normal it takes back's component rather than a midpoint.
			box.Center = lower.Vector  * ((right + left  ) * 0.5).ComponentsOfVector(lower.Vector )
			           + lower.YVector * ((top   + bottom) * 0.5).ComponentsOfVector(lower.YVector)
			           + lower.Normal  * back.ComponentsOfVector(lower.Normal);
			return box;
		}

		/// <summary>
		/// Only the positions move; the upper width, height and straight lengths are lengths and do
		/// not change.
		/// </summary>
		public override void Move(DM.Point vector)
		{
			this.ShapeOfLower    += vector;
			this.CenterOfUpper   += vector;
		}

		/// <summary>
		/// The upper face's orientation is always taken from ShapeOfLower, so rotating the lower
		/// face and the upper centre turns the whole duct.
		/// </summary>
		public override void Rotate(DM.Matrix mat)
		{
			this.ShapeOfLower    *= mat;
			this.CenterOfUpper   *= mat;
		}

		/// <summary>
		/// Scales the positions and every length field. Curvature and the pen and hatch values are
		/// left as they are.
		/// </summary>
		public override void Scale(double scale)
		{
			this.ShapeOfLower    *= scale;
			this.CenterOfUpper   *= scale;
			this.WidthOfUpper  *= scale;
			this.HeightOfUpper *= scale;
			this.Straight1     *= scale;
			this.Straight2     *= scale;
		}

		/// <summary>
		/// The upper face's orientation follows ShapeOfLower, so only the lower face and the upper
		/// centre need to be mirrored.
		/// </summary>
		public override void Reverse(bool x, bool y, bool z)
		{
			this.ShapeOfLower.Reverse (x, y, z);
			this.CenterOfUpper.Reverse(x, y, z);
		}

		public override void GetParametricPointParameter(string targetName, DT.SettingsProvider parameter)
		{
		}

		public override void GetParametricAxisParameter(DM.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, DT.SettingsProvider parameter)
		{
		}

		/// <summary>
		/// These Get and Set overrides expose the style fields through the Primitive API with no
		/// validation or conversion.
		/// </summary>
		public override short GetPenColor()
		{
			return this.PenColor;
		}

		public override short GetPenWidth()
		{
			return this.PenWidth;
		}

		public override short GetPenPattern()
		{
			return this.PenPattern;
		}

		public override short GetHatchStyle()
		{
			return this.HatchStyle;
		}

		public override float GetHatchPitch()
		{
			return this.HatchPitch;
		}

		public override short GetHatchWidth()
		{
			return this.HatchWidth;
		}

		public override uint GetCGColor ()
		{
			return this.CGColor ;
		}

		public override void SetPenColor(short penColor)
		{
			this.PenColor = penColor;
		}

		public override void SetPenWidth(short penWidth)
		{
			this.PenWidth = penWidth;
		}

		public override void SetPenPattern(short penPattern)
		{
			this.PenPattern = penPattern;
		}

		public override void SetHatchStyle(short hatchStyle)
		{
			this.HatchStyle = hatchStyle;
		}

		public override void SetHatchPitch(float hatchPitch)
		{
			this.HatchPitch = hatchPitch;
		}

		public override void SetHatchWidth(short hatchWidth)
		{
			this.HatchWidth = hatchWidth;
		}

		public override void SetCGColor (uint cgColor)
		{
			this.CGColor  = cgColor ;
		}

		/// <summary>
		/// The reference point is the lower face centre, not the upper centre.
		/// </summary>
		public override DM.Point GetBasePoint()
		{
			return this.ShapeOfLower.Center;
		}

		/// <summary>
		/// Returns false for any other primitive type. Pen, hatch and colour fields are not
		/// compared. Curvature is compared only when both objects have AutoCalcCurvature false,
		/// because the flags were already checked to be equal.
		/// </summary>
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			var target = primitive as DuctScurve;
			if ( target == null ) return false;
			if ( !this.ShapeOfLower.IsNear(target.ShapeOfLower, epsilon)) return false;
			if ( !this.CenterOfUpper.IsNear(target.CenterOfUpper) ) return false;
			if ( !DM.Calc.IsNearValue(this.WidthOfUpper , target.WidthOfUpper , epsilon) ) return false;
			if ( !DM.Calc.IsNearValue(this.HeightOfUpper, target.HeightOfUpper, epsilon) ) return false;
			var autoCalcCurvature=this.AutoCalcCurvature;
			if ( autoCalcCurvature != target.AutoCalcCurvature) return false;
			if ( autoCalcCurvature == false && !DM.Calc.IsNearValue(this.Curvature    , target.Curvature    , epsilon) ) return false;
			if ( !DM.Calc.IsNearValue(this.Straight1    , target.Straight1    , epsilon) ) return false;
			if ( !DM.Calc.IsNearValue(this.Straight2    , target.Straight2    , epsilon) ) return false;
			return true ;
		}
	}
}
