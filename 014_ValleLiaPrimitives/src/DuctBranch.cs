 /*
  * Models a three-dimensional rectangular duct junction: a lower main duct section, an upper duct
  * and one branch that leaves it to the right or the left. Every shape-dependent output is derived
  * from the public fields through DuctPartsCreator. Line drawing, hatch, fill, hidden-line data,
  * shading and 2D explosion all use either the combined side-face mesh from CreateMeshSideFace or
  * the separate elbow and main-duct meshes in the shading path. The drawing and hidden-line paths
  * first rotate and scale a clone into view space, so the stored fields stay as they are. Shading
  * and 2D explosion read the stored fields directly.
  */
 using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Primitives {
   // 3Dダクト分岐
   // 2分岐、直交配置のみ対応
   [Serializable]
   public class DuctBranch : Primitive {

      /// <summary>
      /// Pen and hatch attributes are short indices passed as they are to GDI items, hidden lines
      /// and PrimitiveCreator. A HatchStyle of 0 turns off every hatch block below. HatchPitch goes
      /// with HatchStyle into the application hatch-style lookup.
      /// </summary>
      public short PenColor;
      public short PenWidth;
      public short PenPattern;
      public short HatchStyle;
      public float HatchPitch;
      public short HatchWidth;
      /// <summary>
      /// ARGB colour used only for shading items. When the stored key is absent, Read derives it
      /// from the palette entry that PenColor points to.
      /// </summary>
      public uint CGColor;

      // 主ダクト
      public Math.Rectangle ShapeOfLower;

      // 主ダクトの直管タイプ
      public DuctPartsCreator.StraightTypeFlag StraightType;

      // 主ダクトの分岐先の幅
      public double WidthOfLowerBranch;

      // 右側分岐
      public bool RightBranch;

      // 上流ダクト
      public Math.Point CenterOfUpper;
      /// <summary>
      /// These are the upper duct cross-section sizes. Scale multiplies them, together with
      /// StraightOfUpper, but Move, Rotate and Reverse leave them alone and only touch
      /// CenterOfUpper.
      /// </summary>
      public double WidthOfUpper;
      public double HeightOfUpper;
      public double StraightOfUpper;

      // 分岐先の形
      // 通常経路の時は形状はこちら
      public Math.Point CenterOfBranch;
      /// <summary>
      /// CenterOfBranch is the only positional member of the branch section, so it is the only one
      /// that follows Move, Rotate and Reverse.
      /// </summary>
      public double WidthOfBranch;
      public double HeightOfBranch;
      /// <summary>
      /// AngleOfBranch goes straight to the DuctPartsCreator shape helpers. None of the transform
      /// methods changes it, and that includes Scale.
      /// </summary>
      public double AngleOfBranch;
      /// <summary>
      /// This is the bend radius of the elbow. CreateMeshSideFace adds it to the narrower of the
      /// two opening widths to get the adjacent width, and CreateHideMesh reduces it by the gap.
      /// </summary>
      public double RadiusOfBranch;

      // 微小寸法の形状は作成しない
      public bool IsEnableShape {
         // Calls the main-duct mesh builder with a null mesh, the shading divide setting and zero
         // adjacent widths, and returns only its boolean result. The branch parameters fill both
         // the right and the left slots, with RightBranch and its negation as the two side flags.
         // The four counters start at zero and are discarded after the call.
         get {
            int vertexIndex = 0, uvIndex = 0, normalIndex = 0, faceIndex = 0;
            return DuctPartsCreator.AddMeshMainDuct(
               null,
               Application.ShadingSettings.DivideSetting,
               ShapeOfLower,
               RightBranch,
               WidthOfLowerBranch,
               0,
               !RightBranch,
               WidthOfLowerBranch,
               0,
               CenterOfUpper,
               WidthOfUpper,
               HeightOfUpper,
               StraightOfUpper,
               StraightType,
               CenterOfBranch,
               WidthOfBranch,
               HeightOfBranch,
               AngleOfBranch,
               RadiusOfBranch,
               0,
               0,
               CenterOfBranch,
               WidthOfBranch,
               HeightOfBranch,
               AngleOfBranch,
               RadiusOfBranch,
               0,
               0,
               ref vertexIndex,
               ref uvIndex,
               ref normalIndex,
               ref faceIndex );
         }
      }

      /// <summary>
      /// Always false, because the branch is built as a solid.
      /// </summary>
      public override bool Is2D => false;

      /// <summary>
      /// Builds the solid used in hidden-line tests from a clone, so this instance is not changed.
      /// With a surface, the clone is rotated and then scaled into view space; with a null surface,
      /// model coordinates are used. A gap of 2 moves the lower centre 2 back along its normal and
      /// adds 4 to every width and height.
      /// </summary>
      private Math.Mesh CreateHideMesh( IDrawingSurface drawingSurface, double gap ) {

         // コピーを作成する
         var clone = Clone() as DuctBranch;

         if( drawingSurface != null ) {

            // 回転行列を取得する
            Matrix mat = drawingSurface.TransformMatrix;

            // 回転・拡大する
            clone.Rotate( mat );
            clone.Scale( drawingSurface.TransformScale );
         }

         // 立体隠線処理用の面メッシュを作成する
         // 隠線の線はこの面メッシュからの抽出

         // 立体隠線用の形状を算出する
         clone.ShapeOfLower.Center -= clone.ShapeOfLower.Normal * gap;

         // Each size grows by the gap on both sides, hence twice the gap. With a gap of 0 every
         // size is unchanged, and the mesh matches the normal side faces.
         double width = gap * 2;
         clone.ShapeOfLower.Height += width;
         clone.ShapeOfLower.Width += width;

         clone.HeightOfUpper += width;
         clone.WidthOfUpper += width;

         clone.HeightOfBranch += width;
         clone.WidthOfBranch += width;

         // The bend radius shrinks as the walls move out. If the stored radius was positive and
         // the result is zero or less, it is set to 0.01 so the bend keeps a curve. For example, a
         // radius of 1.5 with a gap of 2 gives -0.5, which becomes 0.01. A stored radius of zero
         // is not clamped.
         clone.RadiusOfBranch -= gap;
         if( RadiusOfBranch > 0 && clone.RadiusOfBranch <= 0 ) {
            clone.RadiusOfBranch = 0.01;
         }

         // Uses the default divide setting, the same one the drawing and explode paths use, and
         // not the shading setting.
         return CreateMeshSideFace(
            Calc.DefaultDivideSetting,
            clone.ShapeOfLower, clone.RightBranch, clone.WidthOfLowerBranch,
            clone.CenterOfUpper, clone.WidthOfUpper, clone.HeightOfUpper, clone.StraightOfUpper, clone.StraightType,
            clone.CenterOfBranch, clone.WidthOfBranch, clone.HeightOfBranch, clone.AngleOfBranch, clone.RadiusOfBranch );
      }

      /// <summary>
      /// Builds the side-face mesh only when the caller passes null, and returns it through ref so
      /// a later call can reuse it. A line list is allocated only for each item that is present.
      /// Lines extracted into the show list are added to showItem as polylines.
      /// </summary>
      private void AddDrawItemTo(
         IAddDrawItem showItem, IAddDrawItem hideItem,
         Math.Rectangle shapeOfLower, bool rightBranch, double widthOfLowerBranch,
         Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straightOfUpper, DuctPartsCreator.StraightTypeFlag straightType,
         Math.Point centerOfBranch, double widthOfBranch, double heightOfBranch, double angleOfBranch, double radiusOfBranch,
         ref Math.Mesh sideFaceMesh) {

         if( sideFaceMesh == null ) {
            // 側面メッシュを作成する
            sideFaceMesh = CreateMeshSideFace(
               Calc.DefaultDivideSetting,
               shapeOfLower, rightBranch, widthOfLowerBranch,
               centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
               centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusOfBranch );
         }

         List<PointFArray> showLines = null;
         List<PointFArray> hideLines = null;

         if( showItem != null )
            showLines = new List<PointFArray>();
         if( hideItem != null )
            hideLines = new List<PointFArray>();

         // 側面メッシュから線分を抽出し、側面の線のリストを作成する
         sideFaceMesh.GetDrawLine( showLines, hideLines );

         // 表示隠線
         if( showItem != null )
            showItem.AddPolyline( showLines );
      }

      // 形状の表現メッシュを作成する
      // 隠線、クロス線の計算は現行処理のまま、それぞれのサブクラスで作成して戻す
      public override Math.Mesh CreateMesh( DivideSetting divideSetting ) => CreateMeshSideFace( divideSetting, ShapeOfLower, RightBranch, WidthOfLowerBranch, CenterOfUpper, WidthOfUpper, HeightOfUpper, StraightOfUpper, StraightType, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch, RadiusOfBranch );

      /// <summary>
      /// Static form that takes every dimension as an argument and forwards each one unchanged,
      /// with the given divide setting, to CreateMeshSideFace.
      /// </summary>
      private static Math.Mesh CreateMesh(
         DivideSetting divideSetting, Math.Rectangle shapeOfLower, bool rightBranch, double widthOfLowerBranch,
         Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straightOfUpper, DuctPartsCreator.StraightTypeFlag straightType,
         Math.Point centerOfBranch, double widthOfBranch, double heightOfBranch, double angleOfBranch, double radiusOfBranch ) =>

         // 側面メッシュを作成する
         CreateMeshSideFace(
            divideSetting,
            shapeOfLower, rightBranch, widthOfLowerBranch,
            centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
            centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusOfBranch );

      //-------------------------------------------------------------------------

      private static Math.Mesh CreateMeshSideFace(
         DivideSetting divideSetting,
         Math.Rectangle lower, bool rightBranch, double widthOfLowerBranch,
         Math.Point upperCenter, double upperWidth, double upperHeight, double upperStraight, DuctPartsCreator.StraightTypeFlag straightType,
         Math.Point branchCenter, double branchWidth, double branchHeight, double branchAngle, double branchRadius ) {

         // The mesh is built in two steps: first the elbow faces on the branch side, then the main
         // duct through AddMeshMainDuct. The elbow step has to come first because it computes
         // adjacentWidth, which the main-duct call passes into both of its branch slots.
         Math.Mesh mesh = new Math.Mesh();
         double adjacentWidth;

         // 右外部曲線側
         if( rightBranch ) {

            // 右側分離
            Math.Rectangle lowerRight = DuctPartsCreator.GetShapeOfLowerRight(
               lower, widthOfLowerBranch, false, 0, upperWidth, branchWidth, 0 );

            Math.Rectangle right = DuctPartsCreator.GetShapeOfRight( lower, branchCenter, branchWidth, branchHeight, branchAngle );

            // adjacentWidth is the narrower of the lower-right opening and the branch opening,
            // plus the bend radius. For example, widths of 300 and 200 with a radius of 50 give
            // 200 + 50 = 250.
            adjacentWidth = System.Math.Min( lowerRight.Width, right.Width ) + branchRadius;

            //-------------------------------------------------------------------------
            // 右側 外部円弧側の側面
            DuctPartsCreator.AddMeshElbow( mesh,
               divideSetting, lowerRight, right, branchRadius, adjacentWidth );
         }

         // 左側曲線側
         else {

            // Mirror of the right case: widthOfLowerBranch and branchWidth move into the left-hand
            // argument slots of the lower-shape helper.
            Math.Rectangle lowerLeft = DuctPartsCreator.GetShapeOfLowerLeft(
               lower, false, 0, widthOfLowerBranch, upperWidth, 0, branchWidth );

            Math.Rectangle left = DuctPartsCreator.GetShapeOfLeft( lower, branchCenter, branchWidth, branchHeight, branchAngle );

            adjacentWidth = System.Math.Min( lowerLeft.Width, left.Width ) + branchRadius;

            //-------------------------------------------------------------------------
            // 左側 外部円弧側の側面
            DuctPartsCreator.AddMeshElbow( mesh,
               divideSetting, lowerLeft, left, branchRadius, adjacentWidth );
         }

         // The counters start at zero for this mesh and are not read again after the call. The
         // shading path is where such counters are passed on.
         int vertexIndex = 0, uvIndex = 0, normalIndex = 0, faceIndex = 0;

         // 主ダクトの断面
         DuctPartsCreator.AddMeshMainDuct(
            mesh, divideSetting,
            lower, rightBranch, widthOfLowerBranch, 0, !rightBranch,
            widthOfLowerBranch, 0,
            upperCenter, upperWidth, upperHeight, upperStraight, straightType,
            branchCenter, branchWidth, branchHeight, branchAngle, branchRadius,
            adjacentWidth, 0,
            branchCenter, branchWidth, branchHeight, branchAngle, branchRadius,
            adjacentWidth, 0,
            ref vertexIndex, ref uvIndex, ref normalIndex, ref faceIndex );

         return mesh;
      }

      /// <summary>
      /// Creates a new DuctBranch and lets Copy fill it, so base and derived fields come across
      /// exactly as Copy handles them.
      /// </summary>
      public override Primitive Clone() {
         var clone = new DuctBranch();
         clone.Copy( this );
         return clone;
      }

      /// <summary>
      /// Copies the base data first, then copies this type's fields only when the source is also a
      /// DuctBranch. From any other primitive type, only the base part is taken.
      /// </summary>
      public override void Copy( Primitive sourcePrimitive ) {

         base.Copy( sourcePrimitive );

         var sourceBranch = sourcePrimitive as DuctBranch;

         if( sourceBranch != null ) {

            PenColor = sourceBranch.PenColor;
            PenWidth = sourceBranch.PenWidth;
            PenPattern = sourceBranch.PenPattern;
            HatchStyle = sourceBranch.HatchStyle;
            HatchPitch = sourceBranch.HatchPitch;
            HatchWidth = sourceBranch.HatchWidth;
            CGColor = sourceBranch.CGColor;

            ShapeOfLower = sourceBranch.ShapeOfLower;

            StraightType = sourceBranch.StraightType;
            RightBranch = sourceBranch.RightBranch;
            WidthOfLowerBranch = sourceBranch.WidthOfLowerBranch;

            // 上流ダクト
            CenterOfUpper = sourceBranch.CenterOfUpper;
            WidthOfUpper = sourceBranch.WidthOfUpper;
            HeightOfUpper = sourceBranch.HeightOfUpper;
            StraightOfUpper = sourceBranch.StraightOfUpper;

            WidthOfBranch = sourceBranch.WidthOfBranch;
            HeightOfBranch = sourceBranch.HeightOfBranch;
            CenterOfBranch = sourceBranch.CenterOfBranch;
            AngleOfBranch = sourceBranch.AngleOfBranch;
            RadiusOfBranch = sourceBranch.RadiusOfBranch;
         }
      }

      /// <summary>
      /// Every key is the given key prefix plus a field name, and these names have to match the
      /// ones Write uses. Each field is passed by ref to its reader call.
      /// </summary>
      public override void Read( DictionaryReader reader, string key ) {

         base.Read( reader, key );

         reader.ReadInt16( key + "PenColor", ref PenColor );
         reader.ReadInt16( key + "PenWidth", ref PenWidth );
         reader.ReadInt16( key + "PenPattern", ref PenPattern );
         reader.ReadInt16( key + "HatchStyle", ref HatchStyle );
         reader.ReadSingle( key + "HatchPitch", ref HatchPitch );
         reader.ReadInt16( key + "HatchWidth", ref HatchWidth );

         // When no CGColor key is stored, the colour is taken as ARGB from the palette entry of
         // PenColor. If that index is not valid in the application colour table, the colour is 0.
         if( !reader.ReadUInt32( key + "CGColor", ref CGColor ) ) {
            int penColor = PenColor;
            if( Application.Colors.IsEnableIndex( penColor ) ) {
               int color = PenColor;
               CGColor = (uint)Application.Colors[color].Color.ToArgb();
            }
            else {
               CGColor = 0;
            }
         }

         // The lower rectangle is stored as five separate keys (normal, vector, centre, width and
         // height) rather than as one value.
         reader.ReadVector( key + "Normal", ref ShapeOfLower.Normal );
         reader.ReadVector( key + "Vector", ref ShapeOfLower.Vector );
         reader.ReadPoint( key + "CenterOfLower", ref ShapeOfLower.Center );
         reader.ReadDouble( key + "WidthOfLower", ref ShapeOfLower.Width );
         reader.ReadDouble( key + "HeightOfLower", ref ShapeOfLower.Height );

         reader.ReadEnum( key + "StraightType", ref StraightType );
         reader.ReadBoolean( key + "RightBranch", ref RightBranch );
         reader.ReadDouble( key + "WidthOfLowerBranch", ref WidthOfLowerBranch );

         // 上流ダクト
         reader.ReadPoint( key + "CenterOfUpper", ref CenterOfUpper );
         reader.ReadDouble( key + "WidthOfUpper", ref WidthOfUpper );
         reader.ReadDouble( key + "HeightOfUpper", ref HeightOfUpper );
         reader.ReadDouble( key + "StraightOfUpper", ref StraightOfUpper );

         reader.ReadPoint( key + "CenterOfBranch", ref CenterOfBranch );
         reader.ReadDouble( key + "WidthOfBranch", ref WidthOfBranch );
         reader.ReadDouble( key + "HeightOfBranch", ref HeightOfBranch );
         reader.ReadDouble( key + "AngleOfBranch", ref AngleOfBranch );
         reader.ReadDouble( key + "RadiusOfBranch", ref RadiusOfBranch );
      }

      /// <summary>
      /// Writes the same keys that Read expects, each prefixed by key, and splits the lower
      /// rectangle into its parts here as well.
      /// </summary>
      public override void Write( DictionaryWriter writer, string key ) {

         base.Write( writer, key );

         writer.WriteInt16( key + "PenColor", PenColor );
         writer.WriteInt16( key + "PenWidth", PenWidth );
         writer.WriteInt16( key + "PenPattern", PenPattern );
         writer.WriteInt16( key + "HatchStyle", HatchStyle );
         writer.WriteSingle( key + "HatchPitch", HatchPitch );
         writer.WriteInt16( key + "HatchWidth", HatchWidth );
         writer.WriteUInt32( key + "CGColor", CGColor );

         writer.WriteVector( key + "Normal", ShapeOfLower.Normal );
         writer.WriteVector( key + "Vector", ShapeOfLower.Vector );
         writer.WritePoint( key + "CenterOfLower", ShapeOfLower.Center );
         double widthOfLower = ShapeOfLower.Width;
         writer.WriteDouble( key + "WidthOfLower", widthOfLower );
         double heightOfLower = ShapeOfLower.Height;
         writer.WriteDouble( key + "HeightOfLower", heightOfLower );
         DuctPartsCreator.StraightTypeFlag type = StraightType;
         writer.WriteEnum( key + "StraightType", type );
         bool rightBranch = RightBranch;
         writer.WriteBoolean( key + "RightBranch", rightBranch );
         double widthOfLowerBranch = WidthOfLowerBranch;
         writer.WriteDouble( key + "WidthOfLowerBranch", widthOfLowerBranch );

         // 上流ダクト
         writer.WritePoint( key + "CenterOfUpper", CenterOfUpper );
         double widthOfUpper = WidthOfUpper;
         writer.WriteDouble( key + "WidthOfUpper", widthOfUpper );
         double heightOfUpper = HeightOfUpper;
         writer.WriteDouble( key + "HeightOfUpper", heightOfUpper );
         double straightOfUpper = StraightOfUpper;
         writer.WriteDouble( key + "StraightOfUpper", straightOfUpper );

         writer.WritePoint( key + "CenterOfBranch", CenterOfBranch );
         double widthOfBranch = WidthOfBranch;
         writer.WriteDouble( key + "WidthOfBranch", widthOfBranch );
         double heightOfBranch = HeightOfBranch;
         writer.WriteDouble( key + "HeightOfBranch", heightOfBranch );
         double angleOfBranch = AngleOfBranch;
         writer.WriteDouble( key + "AngleOfBranch", angleOfBranch );
         double radiusOfBranch = RadiusOfBranch;
         writer.WriteDouble( key + "RadiusOfBranch", radiusOfBranch );
      }

      /// <summary>
      /// Exports every field to the settings provider under targetName-prefixed names that
      /// SetParameter reads back. The names are the same as the Read and Write keys.
      /// </summary>
      public override void GetParameter( string targetName, SettingsProvider parameter ) {

         parameter.SetValue( targetName + "PenColor", PenColor );
         parameter.SetValue( targetName + "PenWidth", PenWidth );
         parameter.SetValue( targetName + "PenPattern", PenPattern );
         parameter.SetValue( targetName + "HatchStyle", HatchStyle );
         parameter.SetValue( targetName + "HatchPitch", HatchPitch );
         parameter.SetValue( targetName + "HatchWidth", HatchWidth );
         parameter.SetValue( targetName + "CGColor", CGColor );

         parameter.SetValue( targetName + "Normal", ShapeOfLower.Normal );
         parameter.SetValue( targetName + "Vector", ShapeOfLower.Vector );
         parameter.SetValue( targetName + "CenterOfLower", ShapeOfLower.Center );
         double widthOfLower = ShapeOfLower.Width;
         parameter.SetValue( targetName + "WidthOfLower", widthOfLower );
         double heightOfLower = ShapeOfLower.Height;
         parameter.SetValue( targetName + "HeightOfLower", heightOfLower );
         bool rightBranch = RightBranch;
         parameter.SetValue( targetName + "RightBranch", rightBranch );
         double widthOfLowerBranch = WidthOfLowerBranch;
         parameter.SetValue( targetName + "WidthOfLowerBranch", widthOfLowerBranch );

         parameter.SetValue( targetName + "CenterOfUpper", CenterOfUpper );
         double widthOfUpper = WidthOfUpper;
         parameter.SetValue( targetName + "WidthOfUpper", widthOfUpper );
         double heightOfUpper = HeightOfUpper;
         parameter.SetValue( targetName + "HeightOfUpper", heightOfUpper );
         double straightOfUpper = StraightOfUpper;
         parameter.SetValue( targetName + "StraightOfUpper", straightOfUpper );
         DuctPartsCreator.StraightTypeFlag type = StraightType;
         parameter.SetValue( targetName + "StraightType", type );

         parameter.SetValue( targetName + "CenterOfBranch", CenterOfBranch );
         double widthOfBranch = WidthOfBranch;
         parameter.SetValue( targetName + "WidthOfBranch", widthOfBranch );
         double heightOfBranch = HeightOfBranch;
         parameter.SetValue( targetName + "HeightOfBranch", heightOfBranch );
         double angleOfBranch = AngleOfBranch;
         parameter.SetValue( targetName + "AngleOfBranch", angleOfBranch );
         double radiusOfBranch = RadiusOfBranch;
         parameter.SetValue( targetName + "RadiusOfBranch", radiusOfBranch );
      }

      /// <summary>
      /// Reads the names that GetParameter writes directly into the fields by ref, including the
      /// parts of the lower rectangle.
      /// </summary>
      public override void SetParameter( string targetName, SettingsProvider parameter ) {

         parameter.GetValue( targetName + "PenColor", ref PenColor );
         parameter.GetValue( targetName + "PenWidth", ref PenWidth );
         parameter.GetValue( targetName + "PenPattern", ref PenPattern );
         parameter.GetValue( targetName + "HatchStyle", ref HatchStyle );
         parameter.GetValue( targetName + "HatchPitch", ref HatchPitch );
         parameter.GetValue( targetName + "HatchWidth", ref HatchWidth );
         parameter.GetValue( targetName + "CGColor", ref CGColor );

         parameter.GetValue( targetName + "Normal", ref ShapeOfLower.Normal );
         parameter.GetValue( targetName + "Vector", ref ShapeOfLower.Vector );
         parameter.GetValue( targetName + "CenterOfLower", ref ShapeOfLower.Center );
         parameter.GetValue( targetName + "WidthOfLower", ref ShapeOfLower.Width );
         parameter.GetValue( targetName + "HeightOfLower", ref ShapeOfLower.Height );

         parameter.GetValue( targetName + "RightBranch", ref RightBranch );
         parameter.GetValue( targetName + "WidthOfLowerBranch", ref WidthOfLowerBranch );

         parameter.GetValue( targetName + "CenterOfUpper", ref CenterOfUpper );
         parameter.GetValue( targetName + "WidthOfUpper", ref WidthOfUpper );
         parameter.GetValue( targetName + "HeightOfUpper", ref HeightOfUpper );
         parameter.GetValue( targetName + "StraightOfUpper", ref StraightOfUpper );
         parameter.GetValue( targetName + "StraightType", ref StraightType );

         parameter.GetValue( targetName + "CenterOfBranch", ref CenterOfBranch );
         parameter.GetValue( targetName + "WidthOfBranch", ref WidthOfBranch );
         parameter.GetValue( targetName + "HeightOfBranch", ref HeightOfBranch );
         parameter.GetValue( targetName + "AngleOfBranch", ref AngleOfBranch );
         parameter.GetValue( targetName + "RadiusOfBranch", ref RadiusOfBranch );
      }

      /// <summary>
      /// Registers display lines, hidden lines, hatch and fill for one drawing. The work is done on
      /// a clone that is rotated by the surface matrix and scaled by the surface scale, so all
      /// output is in view coordinates. One side-face mesh is created when first needed and then
      /// shared by the line, hatch and fill steps.
      /// </summary>
      public override void AddDrawItemsToDrawEntity(
         DrawEntity drawEntity, IDrawingSurface drawingSurface ) {
         // With a transform scale of zero the whole method is skipped, because scaling the clone
         // by 0 would collapse every size.
         if( drawingSurface.TransformScale != 0 ) {

            // コピーを作成する
            var clone = Clone() as DuctBranch;

            if( drawingSurface != null ) {

               // 回転行列を取得する
               Matrix mat = drawingSurface.TransformMatrix;

               // 回転・拡大する
               clone.Rotate( mat );
               clone.Scale( drawingSurface.TransformScale );
            }

            // Dimensions are copied from the transformed clone into locals, and every mesh build
            // below uses these locals instead of the instance fields.
            Math.Rectangle shapeOfLower = clone.ShapeOfLower;
            DuctPartsCreator.StraightTypeFlag straightType = clone.StraightType;

            bool rightBranch = clone.RightBranch;
            double widthOfLowerBranch = clone.WidthOfLowerBranch;

            Math.Point centerOfUpper = clone.CenterOfUpper;
            double widthOfUpper = clone.WidthOfUpper;
            double heightOfUpper = clone.HeightOfUpper;
            double straightOfUpper = clone.StraightOfUpper;

            Math.Point centerOfBranch = clone.CenterOfBranch;
            double widthOfBranch = clone.WidthOfBranch;
            double heightOfBranch = clone.HeightOfBranch;
            double angleOfBranch = clone.AngleOfBranch;
            double radiusOfBranch = clone.RadiusOfBranch;

            Math.Mesh mesh = null;

            // The visible pen is created only when the part is shown and at least one of these
            // holds: the drawing's hidden-line processing is not finished, this primitive has
            // hidden lines turned off, or the shown part is drawn as hidden.
            GdiItem penShow = null, penHide = null;
            if( !NoneShowPart ) {
               if( !drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart ) {
                  penShow = new GdiItem();
                  penShow.Hide = HideShowPart;
                  penShow.PenColor = PenColor;
                  penShow.PenWidth = PenWidth;
                  penShow.PenPattern = PenPattern;
               }
            }

            // 見えない部分は見えない
            if( !NoneHidePart ) {
               // The hidden pen copies the pen attributes and is marked Hide. It is created
               // whenever NoneHidePart is false, whatever the show-side flags are.
               penHide = new GdiItem {
                  Hide = true,
                  PenColor = PenColor,
                  PenWidth = PenWidth,
                  PenPattern = PenPattern
               };
            }

            #region 図面表示設定に基づいて線コレクションを登録する

            // 表示線と隠線がある場合
            if( penShow != null || penHide != null ) {

               // メッシュを作成する
               mesh ??= CreateMeshSideFace(
                   Calc.DefaultDivideSetting,
                   shapeOfLower, rightBranch, widthOfLowerBranch,
                   centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
                   centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusOfBranch );

               // --------
               // 線を抽出する

               // 表示線コレクション
               List<PointFArray> showLines = null;
               // A list stays null when its pen is absent, and only the lists that were allocated
               // receive extracted lines.
               List<PointFArray> hideLines = null;

               if( penShow != null )
                  showLines = new List<PointFArray>();
               if( penHide != null )
                  hideLines = new List<PointFArray>();

               // 側面メッシュから線分を抽出し、側面の線のリストを作成する
               mesh.GetDrawLine( showLines, hideLines );

               // 表示線を登録する
               if( penShow != null ) {
                  ((IAddDrawItem)penShow).AddPolyline( showLines );
                  // Each pen is added to the entity only after its polylines have been attached.
                  drawEntity.AddGdiItem( penShow );
               }

               // 隠線を登録する
               if( penHide != null ) {
                  ((IAddDrawItem)penHide).AddPolyline( hideLines );
                  drawEntity.AddGdiItem( penHide );
               }
            }
            #endregion

            #region 図面表示設定に基づいてハッチを登録する

            // Hatch uses the same show conditions as the visible pen. It also needs a nonzero
            // HatchStyle and a style that the application hatch table resolves from the style and
            // pitch.
            if( !NoneShowPart ) {
               if( HatchStyle != 0 ) {
                  if( !drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart ) {

                     // ハッチのスタイルを取得する
                     HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle( HatchStyle, HatchPitch );

                     // ハッチの線の幅を取得する
                     if( hatchStyle != null ) {
                        // Hatch lines use pattern 1 and a pen width derived from the hatch style
                        // and HatchWidth, narrowed to short.
                        var hatchLine = new GdiItem {
                           Hide = HideShowPart,
                           PenColor = PenColor,
                           PenWidth = (short)GetDrawingHatchPenWidth( hatchStyle, HatchWidth ),
                           PenPattern = 1
                        };

                        // Reuses the mesh from the line step if one was built. The mesh is created
                        // here only when neither pen existed.
                        mesh ??= CreateMeshSideFace(
                            Calc.DefaultDivideSetting,
                            shapeOfLower, rightBranch, widthOfLowerBranch,
                            centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
                            centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusOfBranch );

                        hatchLine.AddHatch( mesh, hatchStyle );
                        drawEntity.AddGdiItem( hatchLine );
                     }
                  }
               }
            }
            #endregion

            #region 図面表示設定に基づいて面塗を登録する

            // 面塗する
            if( ShowPaint && !drawEntity.NonePaint ) {

               // Fill runs when ShowPaint is set and the drawing does not turn painting off. It
               // uses PenColor together with the paint alpha and the always flag.
               var fillItem = new FillItem {
                  PenColor = PenColor,
                  Alpha = AlphaPaint,
                  Always = AlwaysPaint
               };

               // This is the third lazy build of the same mesh, so CreateMeshSideFace runs at most
               // once per call to this method.
               mesh ??= CreateMeshSideFace(
                   Calc.DefaultDivideSetting,
                   shapeOfLower, rightBranch, widthOfLowerBranch,
                   centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
                   centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusOfBranch );

               fillItem.AddMesh( mesh );
               drawEntity.AddFillItem( fillItem );
            }
            #endregion
         }
      }

      /// <summary>
      /// Fills one HiddenEntityItem with line sets and face meshes for hidden-line processing, and
      /// adds it to the entity in every case. Lines and hatch come from the side-face mesh of a
      /// transformed clone. The face meshes come from CreateHideMesh, which makes its own
      /// transformed clone.
      /// </summary>
      public override void AddHiddenItemsToHiddenEntity( HiddenEntity hiddenEntity, IDrawingSurface drawingSurface ) {

         // コピーを作成する
         var clone = Clone() as DuctBranch;

         if( drawingSurface != null ) {

            // 回転行列を取得する
            Matrix mat = drawingSurface.TransformMatrix;

            // 回転・拡大する
            clone.Rotate( mat );
            clone.Scale( drawingSurface.TransformScale );
         }

         Math.Rectangle shapeOfLower = clone.ShapeOfLower;
         DuctPartsCreator.StraightTypeFlag straightType = clone.StraightType;

         bool rightBranch = clone.RightBranch;
         double widthOfLowerBranch = clone.WidthOfLowerBranch;

         Math.Point centerOfUpper = clone.CenterOfUpper;
         double widthOfUpper = clone.WidthOfUpper;
         double heightOfUpper = clone.HeightOfUpper;
         double straightOfUpper = clone.StraightOfUpper;

         Math.Point centerOfBranch = clone.CenterOfBranch;
         double widthOfBranch = clone.WidthOfBranch;
         double heightOfBranch = clone.HeightOfBranch;
         double angleOfBranch = clone.AngleOfBranch;
         double radiusOfBranch = clone.RadiusOfBranch;

         // 隠線データを作成する
         var hiddenItem = new HiddenEntityItem();

         // 隠線処理関係の属性値を設定する
         hiddenItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
         // HiddenLineInItem is always on. HiddenLineInEntity is the negation of
         // HL_NotHiddenInEntity. Insulation comes from InsulationMesh, and the cross-line pen
         // copies the primitive pen.
         hiddenItem.HiddenLineInItem = true;
         hiddenItem.Insulation = InsulationMesh;
         hiddenItem.CrossLinePenColor = PenColor;
         hiddenItem.CrossLinePenWidth = PenWidth;
         hiddenItem.CrossLinePenPattern = PenPattern;

         // 見えない部分は隠線用の線を抽出しない
         if( !NoneShowPart && !HideShowPart ) {
            // 隠線を使う場合で、図面の隠線処理が終わっていない場合のみ隠線を作成する
            if( !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine ) {

               // -------------------
               // 隠線を登録する

               var hiddenLine = new HiddenLine();
               // Hidden lines are extracted only for a part that is shown and not drawn hidden,
               // and only while this primitive uses hidden lines and the entity has not finished
               // processing them.
               hiddenLine.PenColor = PenColor;
               hiddenLine.PenWidth = PenWidth;
               hiddenLine.PenPattern = PenPattern;

               // The mesh starts as null, so the ??= below always builds it, and the ??= in the
               // hatch step then reuses it.
               Math.Mesh mesh = null;

               // 側面メッシュを作成する
               mesh ??= CreateMeshSideFace(
                  Calc.DefaultDivideSetting,
                  shapeOfLower, rightBranch, widthOfLowerBranch,
                  centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
                  centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusOfBranch );

               // --------
               // 線を抽出する

               // 表示線コレクション
               List<PointFArray> showLines = null;
               List<PointFArray> hideLines = null;

               // Only the show list is allocated, so the hide list stays null and only the show
               // lines reach the hidden line.
               if( hiddenLine != null )
                  showLines = new List<PointFArray>();

               // 側面メッシュから線分を抽出し、側面の線のリストを作成する
               mesh.GetDrawLine( showLines, hideLines );

               // 表示線を登録する
               if( hiddenLine != null ) {
                  ((IAddDrawItem)hiddenLine).AddPolyline( showLines );
               }

               // 隠線データに追加する
               hiddenItem.HiddenLines.Add( hiddenLine );

               // 図面仕様に基づいてハッチを隠線と同じに処理する
               if( HatchStyle != 0 ) {

                  // ハッチのスタイルを取得する
                  HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle( HatchStyle, HatchPitch );

                  // ハッチの線の幅を取得する
                  if( hatchStyle != null ) {

                     // Hatch goes into the same item as a second HiddenLine, using pattern 1 and a
                     // width derived from the hatch style.
                     var hiddenHatch = new HiddenLine() {
                        PenColor = PenColor,
                        PenWidth = (short)GetDrawingHatchPenWidth( hatchStyle, HatchWidth ),
                        PenPattern = 1
                     };

                     mesh ??= CreateMeshSideFace(
                        Calc.DefaultDivideSetting,
                        shapeOfLower, rightBranch, widthOfLowerBranch,
                        centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
                        centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusOfBranch );

                     hiddenHatch.AddHatch( mesh, hatchStyle );
                     hiddenItem.HiddenLines.Add( hiddenHatch );
                  }
               }
            }
         }

         #region 図面表示設定に基づいて隠メッシュを登録する

         // 立体視隠線用の形状は隠線が図面設定でしない設定でも計算する
         Math.Mesh hideMesh = CreateHideMesh( drawingSurface, 0 );

         // 裏面を削除する
         hideMesh.DeleteBackFace();

         // 孤立した頂点を削除する
         hideMesh.PurgeVertex();

         // 隠メッシュ登録
         if( !HL_NoneHideMesh ) {
            // The zero-gap hide mesh is built even when hidden lines are off. Its back faces and
            // isolated vertices are removed, and then the same instance is added to each list
            // whose HL_None flag is clear.
            hiddenItem.HideMeshes.Add( hideMesh );

            // ギャップメッシュ登録
            if( !HL_NoneGapHideMesh ) {
               // A gap mesh is built only when hide meshes are on, the gap-mesh flag is clear and
               // the entity gap is greater than zero. Unlike the zero-gap mesh, it also has its
               // NaN faces removed.
               float gap = hiddenEntity.Gap;
               if( gap > 0 ) {
                  // For example, a gap of 0.5 adds 1 to every cross-section size and pulls the
                  // lower face 0.5 back along its normal before the faces are cleaned.
                  Math.Mesh gapHideMesh = CreateHideMesh( drawingSurface, gap );
                  gapHideMesh.DeleteBackFace();
                  gapHideMesh.DeleteNanFace();
                  gapHideMesh.PurgeVertex();
                  hiddenItem.GapHideMeshes.Add( gapHideMesh );
               }
            }
         }

         #endregion

         #region 図面表示設定に基づいてクロス線用面メッシュを登録する

         // クロス線面メッシュ登録
         if( !HL_NoneCrossLineMesh ) {
            // The cross-line list, the entity hide list and the entity cross-line list all hold
            // the one hideMesh object, so any later change to that mesh shows up in each of them.
            hiddenItem.CrossLineMeshes.Add( hideMesh );
         }

         // Entity単位の隠線処理のメッシュ登録
         if( !HL_NoneHideMeshInEntity ) {
            hiddenItem.HideMeshesInEntity.Add( hideMesh );
         }

         // Entity単位の隠線処理のクロス線作成のための面メッシュ登録
         if( !HL_NoneCrossLineMeshInEntity ) {
            hiddenItem.CrossLineMeshesInEntity.Add( hideMesh );
         }

         // 隠線に追加する
         hiddenEntity.Add( hiddenItem );
         #endregion

      }

      /// <summary>
      /// Builds a shading item from the stored, untransformed fields and gives it CGColor. The
      /// elbow mesh and the main-duct mesh are built separately, and each is passed to its own
      /// DuctPartsCreator step, which adds to the same item. Normals are then recalculated and the
      /// item is registered. A part that is not shown or is drawn hidden is skipped.
      /// </summary>
      public override void AddShadingItemsToShadingEntity( ShadingEntity shadingEntity, ShadingCreateSettings createSettings ) {

         // 非表示部分か図纸非表示の場合は登録しない
         if( !NoneShowPart && !HideShowPart ) {

            // Uses the application shading divide setting rather than Calc.DefaultDivideSetting,
            // so shading subdivision can differ from that of the line meshes.
            DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;

            // アイテムを作成する
            var item = new ShadingItem {
               Color = CGColor,
               AlphaType = ShadingAlphaType
            };

            var mesh = new Math.Mesh();
            // Uses the same right/left choice and adjacent-width rule as CreateMeshSideFace, but
            // keeps the elbow faces in a separate mesh.
            double branchRadius = RadiusOfBranch;
            double adjacentWidth;
            if( RightBranch ) {

               // 右側分離
               Math.Rectangle lowerRight = DuctPartsCreator.GetShapeOfLowerRight(
                  ShapeOfLower, WidthOfLowerBranch, false, 0, WidthOfUpper, WidthOfBranch, 0 );

               Math.Rectangle right = DuctPartsCreator.GetShapeOfRight( ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch );

               // Here too the adjacent width is the narrower opening plus the radius: for example,
               // 300 and 200 with a radius of 50 give 250.
               adjacentWidth = System.Math.Min( lowerRight.Width, right.Width ) + branchRadius;
               //-------------------------------------------------------------------------
               // 右側 外部円弧側の側面
               DuctPartsCreator.AddMeshElbow( mesh, divideSetting, lowerRight, right, branchRadius, adjacentWidth );

            }
            else {

               // 左に分岐している場合

               Math.Rectangle lowerLeft = DuctPartsCreator.GetShapeOfLowerLeft(
                  ShapeOfLower, false, 0, WidthOfLowerBranch, WidthOfUpper, 0, WidthOfBranch );

               Math.Rectangle left = DuctPartsCreator.GetShapeOfLeft( ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch );

               adjacentWidth = System.Math.Min( lowerLeft.Width, left.Width ) + branchRadius;
               //-------------------------------------------------------------------------
               // 左側 外部円弧側の側面
               DuctPartsCreator.AddMeshElbow( mesh, divideSetting, lowerLeft, left, branchRadius, adjacentWidth );
            }

            // 断面の補足
            DuctPartsCreator.AddShadingItemsElbow( shadingEntity, createSettings, mesh, item );

            // 主ダクトの部分
            var mesh2 = new Math.Mesh();

            // The counters start at zero for mesh2, and their values after AddMeshMainDuct are
            // passed with mesh2 to AddShadingItemsMainDuct.
            int vertexIndex = 0, uvIndex = 0, normalIndex = 0, faceIndex = 0;

            // 主ダクトの断面
            DuctPartsCreator.AddMeshMainDuct(
               mesh2, divideSetting,
               ShapeOfLower, RightBranch, WidthOfLowerBranch, 0, !RightBranch, WidthOfLowerBranch, 0,
               CenterOfUpper, WidthOfUpper, HeightOfUpper, StraightOfUpper, StraightType,
               CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch, RadiusOfBranch, adjacentWidth, 0,
               CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch, RadiusOfBranch, adjacentWidth, 0,
               ref vertexIndex, ref uvIndex, ref normalIndex, ref faceIndex );

            // 断面の補足
            DuctPartsCreator.AddShadingItemsMainDuct(
               shadingEntity, createSettings, mesh2, vertexIndex, uvIndex, normalIndex, faceIndex, item );

            // 法線ベクトル再計算
            item.ReCalcNormal( true );
            // Normals are recalculated only after both the elbow data and the main-duct data are
            // in the item.
            shadingEntity.Add( item ); // 今はまだポリゴンデータが本体にないのでここで登録
         }

      }
      /// <summary>
      /// Turns the branch into 2D primitives for the given settings, using the stored coordinates.
      /// Nothing is produced when the bounding box lies entirely outside the range. Outline, hatch
      /// and paint primitives are each made through PrimitiveCreator and then exploded again with a
      /// null envelope. One side-face mesh serves all three.
      /// </summary>
      public override PrimitiveList Explode2D( Explode2DSettings explode2DSettings, EnvelopeData envelopeData ) {
         PrimitiveList plist = new PrimitiveList();

         // 範囲内の図形か
         if( explode2DSettings.Range.Contains3D( GetBoundingBox() ) != Math.Rectangle.ContainsRes.Out ) {
            Math.Mesh mesh = null;

            // 表示部分かつクロスハッチとハッチの登録の場合のみ表示を行う
            if( !NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly ) {
               // 表示許可かつ図面が隠線を終了していない場合のみ実行する
               if( !explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine ) {

                  // 2次元線分変換用のオブジェクトを作成する
                  var impl = new PrimitiveCreator();
                  // The outline pen copies the primitive pen. This block runs only for a part that
                  // is shown and not hidden, when the settings are not paint-only, and when either
                  // hidden-line processing is unfinished or this primitive skips hidden lines.
                  impl.PenColor = PenColor;
                  impl.PenWidth = PenWidth;
                  impl.PenPattern = PenPattern;

                  // 側面メッシュを取得する
                  Math.Rectangle shapeOfLower = ShapeOfLower;
                  DuctPartsCreator.StraightTypeFlag straightType = StraightType;

                  bool rightBranch = RightBranch;
                  double widthOfLowerBranch = WidthOfLowerBranch;

                  Math.Point centerOfUpper = CenterOfUpper;
                  double widthOfUpper = WidthOfUpper;
                  double heightOfUpper = HeightOfUpper;
                  double straightOfUpper = StraightOfUpper;

                  Math.Point centerOfBranch = CenterOfBranch;
                  double widthOfBranch = WidthOfBranch;
                  double heightOfBranch = HeightOfBranch;
                  double angleOfBranch = AngleOfBranch;
                  double radiusOfBranch = RadiusOfBranch;

                  mesh ??= CreateMeshSideFace(
                     Calc.DefaultDivideSetting,
                     shapeOfLower, rightBranch, widthOfLowerBranch,
                     centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
                     centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusOfBranch );

                  // 表示線コレクション
                  List<PointFArray> showLines = null;
                  List<PointFArray> hideLines = null;

                  // impl was just created, so the show list is always allocated while the hide
                  // list stays null.
                  if( impl != null )
                     showLines = new List<PointFArray>();

                  // 側面メッシュから線分を抽出し、側面の線のリストを作成する
                  mesh.GetDrawLine( showLines, hideLines );

                  // 表示線を登録する
                  if( impl != null ) {
                     ((IAddDrawItem)impl).AddPolyline( showLines );
                  }

                  // プリミティブリストに登録する
                  foreach( Primitive newPrimitive in impl.List ) {
                     // Each created primitive takes on HL_NoneHiddenLine before its own Explode2D,
                     // so this primitive's hidden-line choice carries into the 2D result.
                     newPrimitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                     plist.AddRange( newPrimitive.Explode2D( explode2DSettings, null ) );

                  }

                  #region 図面表示設定に基づいてハッチを登録する

                  if( HatchStyle != 0 ) {

                     // ハッチのスタイルを取得する
                     HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle( HatchStyle, HatchPitch );

                     // ハッチの線の幅を取得する
                     if( hatchStyle != null ) {
                        // Hatch primitives use pattern 1 and a width derived from the hatch style,
                        // and they receive the same HL_NoneHiddenLine flag as the outline.
                        var impl2 = new PrimitiveCreator() {
                           PenColor = PenColor,
                           PenWidth = (short)GetDrawingHatchPenWidth( hatchStyle, HatchWidth ),
                           PenPattern = 1
                        };

                        mesh ??= CreateMeshSideFace(
                            Calc.DefaultDivideSetting,
                        ShapeOfLower, rightBranch, widthOfLowerBranch,
                        centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
                        centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusOfBranch );

                        impl2.AddHatch( mesh, hatchStyle );

                        // プリミティブリストに登録する
                        foreach( Primitive newPrimitive in impl2.List ) {
                           newPrimitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                           plist.AddRange( newPrimitive.Explode2D( explode2DSettings, null ) );
                        }
                     }
                  }
                  #endregion
               }
            }

            #region 図面表示設定に基づいて面塗を登録する

            // 面塗りを行っても良い場合
            if( ShowPaint ) {
               // 表示許可かつ Alwaysの場合は面塗を行う
               // 面塗を行わない場合以外、またはAlwaysが設定されていて面塗の処理を行う場合
               // 面塗を行わない場合は、面塗、２D面塗ともに行わない
               // 面塗優先の場合は、面塗はするが、面塗だけしない場合は２D面塗はしない
               if( !explode2DSettings.NonePaint || AlwaysPaint ) {
                  // 面塗優先の場合でないか、面塗の優先を考慮しない場合
                  if( !explode2DSettings.PaintOnly || !AlwaysPaint ) {

                     // Paint is made when ShowPaint is set and two tests pass: painting is not off
                     // or AlwaysPaint is set, and the settings are not paint-only or AlwaysPaint
                     // is clear. With NonePaint true and AlwaysPaint false, the first test fails.
                     // With PaintOnly true and AlwaysPaint true, the second test fails. With
                     // NonePaint and PaintOnly false, paint is made.
                     var impl2 = new PrimitiveCreator {
                        PenColor = PenColor,
                        AlphaPaint = AlphaPaint,
                        AlwaysPaint = AlwaysPaint
                     };

                     // This build reads the fields directly, and they hold the same values as the
                     // locals used in the blocks above.
                     mesh ??= CreateMeshSideFace(
                        Calc.DefaultDivideSetting,
                        ShapeOfLower, RightBranch, WidthOfLowerBranch,
                        CenterOfUpper, WidthOfUpper, HeightOfUpper, StraightOfUpper, StraightType,
                        CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch, RadiusOfBranch );

                     if( mesh != null ) {
                        impl2.AddPaint( mesh );
                     }

                     // プリミティブリストに登録する
                     foreach( Primitive newPrimitive in impl2.List ) {
                        // Paint primitives are exploded without setting HL_NoneHiddenLine on them.
                        plist.AddRange( newPrimitive.Explode2D( explode2DSettings, null ) );
                     }
                  }
               }
            }
            #endregion
         }
         // The list is empty when the shape is out of range or no block produced anything.
         return plist;
      }

      /// <summary>
      /// Adds snap points: four corners at the centre of the lower end, two on the branch side of
      /// the lower end, four at the upper end and four at the branch end, fourteen in all. Each
      /// corner is a centre plus or minus half the width along the section's Vector, and plus or
      /// minus half the height along its YVector.
      /// </summary>
      public override void AddSearchPoints( SearchPoints searchPoints, IDrawingSurface drawingSurface ) {
         // ReSharper disable InconsistentNaming

         Math.Point ZVector;
         Math.Point YVector;
         Math.Point primitiveCenter;
         Math.Point vec;
         Math.Point wvec;
         double width = 0;
         double sideWidth = 0;
         Math.Point p;

         // 下流幅選択点
         if( RightBranch ) {
            // GetPointOfLowerCenter returns a point and fills width through ref. The flag and
            // width arguments are mirrored between the right and left cases.
            p = DuctPartsCreator.GetPointOfLowerCenter(
               ShapeOfLower, true, WidthOfLowerBranch, false, 0, WidthOfUpper, WidthOfBranch, 0, ref width );
         }
         else {
            p = DuctPartsCreator.GetPointOfLowerCenter(
               ShapeOfLower, false, 0, true, WidthOfLowerBranch, WidthOfUpper, 0, WidthOfBranch, ref width );
         }

         // ZVector holds the lower rectangle's Vector and serves as the width direction, and
         // YVector serves as the height direction.
         ZVector = ShapeOfLower.Vector;
         YVector = ShapeOfLower.YVector;

         // 下流ダクト右上
         vec = YVector * ShapeOfLower.Height * 0.5;
         wvec = ZVector * width * 0.5;
         // For example, a width of 400 and a height of 200 give offsets of 200 along Vector and
         // 100 along YVector, so this corner is p - 200 * Vector + 100 * YVector.
         primitiveCenter = p - wvec + vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 下流ダクト右下
         vec = YVector * ShapeOfLower.Height * 0.5;
         wvec = ZVector * width * 0.5;
         primitiveCenter = p - wvec - vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 下流ダクト左上
         vec = YVector * ShapeOfLower.Height * 0.5;
         wvec = ZVector * width * 0.5;
         primitiveCenter = p + wvec + vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 下流ダクト左下
         vec = YVector * ShapeOfLower.Height * 0.5;
         wvec = ZVector * width * 0.5;
         primitiveCenter = p + wvec - vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 下流分岐側選択点
         Math.Point v0;

         // Only two points are added on this side: for a right branch they are offset by plus half
         // of sideWidth, for a left branch by minus half.
         if( RightBranch ) {
            v0 = DuctPartsCreator.GetPointOfLowerRight(
               ShapeOfLower, WidthOfLowerBranch, false, 0, WidthOfUpper, WidthOfBranch, 0, ref sideWidth );

            // 右側ダクト左上
            vec = YVector * ShapeOfLower.Height * 0.5;
            wvec = ZVector * sideWidth * 0.5;
            primitiveCenter = v0 + wvec + vec;
            searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

            // 右側ダクト左下
            vec = YVector * ShapeOfLower.Height * 0.5;
            wvec = ZVector * sideWidth * 0.5;
            primitiveCenter = v0 + wvec - vec;
            searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         }
         else {
            v0 = DuctPartsCreator.GetPointOfLowerLeft(
               ShapeOfLower, false, 0, WidthOfLowerBranch, WidthOfUpper, 0, WidthOfBranch, ref sideWidth );

            // 左側ダクト右上
            vec = YVector * ShapeOfLower.Height * 0.5;
            wvec = ZVector * sideWidth * 0.5;
            primitiveCenter = v0 - wvec + vec;
            searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

            // 左側ダクト右下
            vec = YVector * ShapeOfLower.Height * 0.5;
            wvec = ZVector * sideWidth * 0.5;
            primitiveCenter = v0 - wvec - vec;
            searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );
         }

         // 上流幅選択点
         Math.Rectangle v = DuctPartsCreator.GetShapeOfUpper( ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper );

         // 上流ダクト右上
         ZVector = v.Vector;
         // The upper and branch corners use the axes and size of the rectangle returned by the
         // shape helper, but their centre is the stored CenterOfUpper or CenterOfBranch.
         YVector = v.YVector;
         vec = YVector * v.Height * 0.5;
         wvec = ZVector * v.Width * 0.5;
         primitiveCenter = CenterOfUpper - wvec + vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 上流ダクト右下
         vec = YVector * v.Height * 0.5;
         wvec = ZVector * v.Width * 0.5;
         primitiveCenter = CenterOfUpper - wvec - vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 上流ダクト左上
         vec = YVector * v.Height * 0.5;
         wvec = ZVector * v.Width * 0.5;
         primitiveCenter = CenterOfUpper + wvec + vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 上流ダクト左下
         vec = YVector * v.Height * 0.5;
         wvec = ZVector * v.Width * 0.5;
         primitiveCenter = CenterOfUpper + wvec - vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 分岐幅選択点

         Math.Rectangle v2;
         if( RightBranch ) {
            v2 = DuctPartsCreator.GetShapeOfRight( ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch );
         }
         else {
            v2 = DuctPartsCreator.GetShapeOfLeft( ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch );
         }

         // 分岐ダクト右上
         ZVector = v2.Vector;
         YVector = v2.YVector;
         vec = YVector * v2.Height * 0.5;
         wvec = ZVector * v2.Width * 0.5;
         primitiveCenter = CenterOfBranch - wvec + vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 分岐ダクト右下
         vec = YVector * v2.Height * 0.5;
         wvec = ZVector * v2.Width * 0.5;
         primitiveCenter = CenterOfBranch - wvec - vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 分岐ダクト左上
         vec = YVector * v2.Height * 0.5;
         wvec = ZVector * v2.Width * 0.5;
         primitiveCenter = CenterOfBranch + wvec + vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );

         // 分岐ダクト左下
         vec = YVector * v2.Height * 0.5;
         wvec = ZVector * v2.Width * 0.5;
         primitiveCenter = CenterOfBranch + wvec - vec;
         searchPoints.AddPrimitivePoint( primitiveCenter, drawingSurface );
      }

      /// <summary>
      /// Builds a box aligned with the lower rectangle's axes from the edge points of the lower,
      /// upper and branch sections, twelve points in all. For each axis and its reverse the extreme
      /// point is found, and width, height and depth are the spans between those extremes along
      /// each axis.
      /// </summary>
      public override Box GetBoundingBox() {

         // 上流ダクトの断面
         Math.Rectangle shapeOfUpper = DuctPartsCreator.GetShapeOfUpper( ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper );

         // 分岐の断面
         Math.Rectangle v2;
         if( RightBranch ) {
            v2 = DuctPartsCreator.GetShapeOfRight(
                ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch );
         }
         else {
            v2 = DuctPartsCreator.GetShapeOfLeft(
                ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch );
         }

         // 座標配列
         var array = new PointArray();

         // 座標配列に各断面の４点を登録
         int i = 0;
         // get_Edge runs with indices 0 to 3 on each rectangle, and the points are added in lower,
         // upper, branch order at each index.
         do {
            Math.Point p = ShapeOfLower.get_Edge( i );
            array.Add( p );
            Math.Point u = shapeOfUpper.get_Edge( i );
            array.Add( u );
            Math.Point b = v2.get_Edge( i );
            array.Add( b );
            i++;
         }
         while( i < 4 );

         // 各方向の最大・最小の点を求める

         // 初期化
         Math.Point exMax = array[0];
         // All six extremes start at the first point. A later point replaces one when its offset
         // along the direction is zero or more, so on a tie the later point wins. For example,
         // with projections 0, 5 and -3 along Vector, exMax ends at 5, exMin at -3, and the width
         // is 8.
         Math.Point exMin = array[0];
         Math.Point eyMax = array[0];
         Math.Point eyMin = array[0];
         Math.Point ezMax = array[0];
         Math.Point ezMin = array[0];

         // 点ごとに検査する
         foreach( Math.Point v in array ) {

            // X方向+ 最大値
            Math.Point delta = v - exMax;
            if( delta.ComponentsOfVector( ShapeOfLower.Vector ) >= 0 ) {
               exMax = v;
            }

            // X方向- 最大値（反転したベクトルで計算)
            Math.Point negativeX = -ShapeOfLower.Vector;
            delta = v - exMin;
            if( delta.ComponentsOfVector( negativeX ) >= 0 ) {
               exMin = v;
            }

            // Y方向+ 最大値
            Math.Point yVec = ShapeOfLower.YVector;
            delta = v - eyMax;
            if( delta.ComponentsOfVector( yVec ) >= 0 ) {
               eyMax = v;
            }

            // Y方向- 最大値（反転したベクトルで計算)
            Math.Point negativeY = -ShapeOfLower.YVector;
            delta = v - eyMin;
            if( delta.ComponentsOfVector( negativeY ) >= 0 ) {
               eyMin = v;
            }

            // Z方向+ 最大値
            delta = v - ezMax;
            if( delta.ComponentsOfVector( ShapeOfLower.Normal ) >= 0 ) {
               ezMax = v;
            }

            // Z方向- 最大値（反転したベクトルで計算)
            Math.Point negativeZ = -ShapeOfLower.Normal;
            delta = v - ezMin;
            if( delta.ComponentsOfVector( negativeZ ) >= 0 ) {
               ezMin = v;
            }
         }

         // X方向のベクトルを方向ベクトルに設定する
         var box = new Box {
            Vector = ShapeOfLower.Vector,
            Normal = ShapeOfLower.Normal
         };

         // 幅を求める
         Math.Point xDelta = exMax - exMin;
         box.Width = xDelta.ComponentsOfVector( ShapeOfLower.Vector );

         // 高さを求める
         Math.Point yvec = ShapeOfLower.YVector;
         Math.Point yDelta = eyMax - eyMin;
         box.Height = yDelta.ComponentsOfVector( yvec );

         // 奥行きを求める
         Math.Point zDelta = ezMax - ezMin;
         box.Depth = zDelta.ComponentsOfVector( ShapeOfLower.Normal );

         // 奥行き方向は最小側の座標
         Math.Point zPart = ShapeOfLower.Normal * ezMin.ComponentsOfVector( ShapeOfLower.Normal );

         // Y方向の中心座標
         Math.Point yCenter = (eyMax + eyMin) * 0.5;
         Math.Point eyPart = ShapeOfLower.YVector * yCenter.ComponentsOfVector( yvec );

         // X方向の中心座標
         Math.Point xCenter = (exMax + exMin) * 0.5;
         // The centre is built per axis: the midpoint of the X extremes and of the Y extremes, but
         // the minimum along the normal, so the box centre lies on its lower side in depth.
         box.Center = ShapeOfLower.Vector * xCenter.ComponentsOfVector( ShapeOfLower.Vector ) + eyPart + zPart;
         return box;
      }

      /// <summary>
      /// Moves only the positional data, which is the lower rectangle and both centres.
      /// </summary>
      public override void Move( Math.Point vector ) {
         ShapeOfLower += vector;
         CenterOfUpper += vector;
         CenterOfBranch += vector;
      }

      /// <summary>
      /// Applies the matrix to the lower rectangle and both centres, while widths, heights, radius
      /// and AngleOfBranch stay as stored.
      /// </summary>
      public override void Rotate( Matrix mat ) {
         ShapeOfLower *= mat;
         CenterOfUpper *= mat;
         CenterOfBranch *= mat;
      }

      /// <summary>
      /// Scales every length, including both centres and the lower rectangle, but not
      /// AngleOfBranch. The drawing and hidden-line paths call this on a clone right after Rotate.
      /// </summary>
      public override void Scale( double scale ) {
         ShapeOfLower *= scale;
         WidthOfLowerBranch *= scale;
         CenterOfUpper *= scale;
         WidthOfUpper *= scale;
         HeightOfUpper *= scale;
         StraightOfUpper *= scale;
         CenterOfBranch *= scale;
         WidthOfBranch *= scale;
         HeightOfBranch *= scale;

         // 曲がっている部分の寸法
         RadiusOfBranch *= scale;
      }

      /// <summary>
      /// Mirrors the lower rectangle and both centres on the chosen axes, while sizes and angle are
      /// unchanged.
      /// </summary>
      public override void Reverse( bool x, bool y, bool z ) {
         ShapeOfLower.Reverse( x, y, z );
         CenterOfUpper.Reverse( x, y, z );
         CenterOfBranch.Reverse( x, y, z );
      }

      #region パラメータ登録
      /// <summary>
      /// No parametric points are registered for this primitive.
      /// </summary>
      public override void GetParametricPointParameter( string targetName, SettingsProvider parameter ) {
      }

      /// <summary>
      /// No parametric axis values are registered either.
      /// </summary>
      public override void GetParametricAxisParameter( Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter ) {
      }
      #endregion

      #region フィルタのためのプロパティアクセスメソッド

      // 色
      public override short GetPenColor() {
         // The filter accessors below read and write the style fields directly.
         return PenColor;
      }

      // 線幅タイプ
      public override short GetPenWidth() {
         return PenWidth;
      }

      // 線種
      public override short GetPenPattern() {
         return PenPattern;
      }

      // ハッチスタイル
      public override short GetHatchStyle() {
         return HatchStyle;
      }

      // ハッチピッチ
      public override float GetHatchPitch() {
         return HatchPitch;
      }

      // ハッチ線幅
      public override short GetHatchWidth() {
         return HatchWidth;
      }

      // CG用色
      public override uint GetCGColor() {
         return CGColor;
      }

      // 色
      public override void SetPenColor( short penColor ) {
         PenColor = penColor;
      }

      // 線幅タイプ
      public override void SetPenWidth( short penWidth ) {
         PenWidth = penWidth;
      }

      // 線種
      public override void SetPenPattern( short penPattern ) {
         PenPattern = penPattern;
      }

      // ハッチスタイル
      public override void SetHatchStyle( short hatchStyle ) {
         HatchStyle = hatchStyle;
      }

      // ハッチピッチ
      public override void SetHatchPitch( float hatchPitch ) {
         HatchPitch = hatchPitch;
      }

      // ハッチ線幅
      public override void SetHatchWidth( short hatchWidth ) {
         HatchWidth = hatchWidth;
      }

      // CG用色
      public override void SetCGColor( uint cgColor ) {
         CGColor = cgColor;
      }

      /// <summary>
      /// 基点座標取得 形状編集ボックスの中心
      /// </summary>
      public override Math.Point GetBasePoint() => ShapeOfLower.Center;
      #endregion

      /// <summary>
      /// 近くにいるか判定する
      /// 与えられた誤差の範囲内で一致していることを判定する
      /// 全パラメータを検査する
      /// </summary>
      /// <param name="primitive">プリミティブ</param>
      /// <param name="epsilon">誤差</param>
      /// <returns>判定結果</returns>
      public override bool IsNear( Primitive primitive, double epsilon ) {

         // Returns false for any other primitive type, then compares the fields in order and stops
         // at the first mismatch. StraightType and RightBranch must match exactly, and lengths and
         // the angle use Calc.IsNearValue with epsilon. The two centres are compared with the
         // point's own IsNear, which is called without epsilon.
         if( !(primitive is DuctBranch work) ) {
            return false;
         }

         // 下流ダクト
         if( !ShapeOfLower.IsNear( work.ShapeOfLower, epsilon ) ) {
            return false;
         }

         // 主ダクトの直管タイプ
         if( StraightType != work.StraightType ) {
            return false;
         }

         // 主ダクトの分岐先の幅
         if( !Calc.IsNearValue( WidthOfLowerBranch, work.WidthOfLowerBranch, epsilon ) ) {
            return false;
         }

         // 右側分岐
         if( RightBranch != work.RightBranch ) {
            return false;
         }

         // 上流ダクト
         if( !CenterOfUpper.IsNear( work.CenterOfUpper ) ) {
            return false;
         }

         // The upper width, height and straight length are each checked with the same epsilon.
         if( !Calc.IsNearValue( WidthOfUpper, work.WidthOfUpper, epsilon ) ) {
            return false;
         }

         if( !Calc.IsNearValue( HeightOfUpper, work.HeightOfUpper, epsilon ) ) {
            return false;
         }

         if( !Calc.IsNearValue( StraightOfUpper, work.StraightOfUpper, epsilon ) ) {
            return false;
         }

         // 分岐先の形
         if( !CenterOfBranch.IsNear( work.CenterOfBranch ) ) {
            return false;
         }

         if( !Calc.IsNearValue( WidthOfBranch, work.WidthOfBranch, epsilon ) ) {
            return false;
         }

         if( !Calc.IsNearValue( HeightOfBranch, work.HeightOfBranch, epsilon ) ) {
            return false;
         }

         if( !Calc.IsNearValue( AngleOfBranch, work.AngleOfBranch, epsilon ) ) {
            return false;
         }

         // The radius check is the last one, so its result becomes the overall result.
         return Calc.IsNearValue( RadiusOfBranch, work.RadiusOfBranch, epsilon );
      }

   }
}
