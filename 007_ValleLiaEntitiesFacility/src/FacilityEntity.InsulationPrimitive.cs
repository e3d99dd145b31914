/*
 * Turns one primitive of a facility part into its insulation shell. GetInsulationPrimitive checks
 * the primitive's exact runtime type against a fixed list of cube, cylinder, polygon, lens and
 * duct shapes. It enlarges that shape's size fields by the entity's InsulationThickness and
 * restyles it with the insulation pen pattern, pen width, transparent shading and the
 * InsulationMesh flag. Most width and height fields grow by twice the thickness, and radii and
 * depths by one thickness. The polyface, T-shaped and DuctTortevex cases also move vertices, bend
 * radii or straight lengths. The primitive passed in is changed in place and the same object is
 * returned, or null when its type is not listed.
 */
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using System.Windows.Forms;
using static ValleLia.Primitives.DuctPartsCreator;
using Arc = ValleLia.Math.Arc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// 断熱材プリミティブを求める
        /// </summary>
        /// <param name="key">パーツエンティティキー</param>
        /// <param name="prim">元プリミティブ</param>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <returns>デバイスプリミティブ</returns>
        /// <remarks>
        /// 継承クラスで呼び出す。
        /// </remarks>
        public virtual Primitive GetInsulationPrimitive(string key, Primitive prim, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // Each branch compares GetType() with typeof, so only that exact class matches. A
            // subclass of Cube falls through every test and gets null at the end. A null prim
            // throws NullReferenceException here, before any test runs.
            if (prim.GetType() == typeof(Cube))
            {
                // The cast reuses the caller's object, so every change below edits prim itself. A
                // caller that still needs the bare shape must pass a copy. Calling twice on the
                // same object adds the thickness twice, e.g. width 200 becomes 250 and then 300 at
                // thickness 25.
                Cube cube = (Cube)prim;

                // Width and height each gain 2 × InsulationThickness. With thickness 25, a 200 ×
                // 100 lower section becomes 250 × 150.
                double width;

                // 幅
                width = InsulationThickness * 2.0;
                cube.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                // Height gets the same doubled thickness as width, so a square section stays
                // square after widening.
                cube.ShapeOfLower.Height += height;

                // ペンパターン
                cube.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cube.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cube.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cube.InsulationMesh = true;

                // The styling lines just above are repeated word for word in every handled type.
                // They take pen pattern and pen width from Database.PipeCenterLine's insulation
                // settings, set transparent shading and mark the shape as insulation mesh.
                // GC.KeepAlive(this) keeps this entity reachable up to this call and does not
                // touch the returned primitive.
                GC.KeepAlive(this);
                // Returning here ends the method, so no later type test runs for this primitive.
                return cube;
            }

            // CubeBend gets the same changes as Cube: only the lower section's width and height
            // grow, each by twice the thickness.
            if (prim.GetType() == typeof(CubeBend))
            {
                CubeBend cubeBend = (CubeBend)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                cubeBend.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                cubeBend.ShapeOfLower.Height += height;

                // ペンパターン
                cubeBend.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cubeBend.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cubeBend.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cubeBend.InsulationMesh = true;

                GC.KeepAlive(this);
                return cubeBend;
            }

            // Both ends are enlarged here. The lower section and the separate upper width and
            // height fields each gain 2 × thickness. With thickness 20, a piece going from 300 ×
            // 200 to 200 × 100 becomes one going from 340 × 240 to 240 × 140.
            if (prim.GetType() == typeof(CubeVarious))
            {
                CubeVarious cubeVarious = (CubeVarious)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                cubeVarious.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                cubeVarious.ShapeOfLower.Height += height;

                // 上の幅
                width = InsulationThickness * 2.0;
                // The upper size lives in fields on the primitive itself, not in a shape object
                // like ShapeOfLower, so it is widened separately.
                cubeVarious.WidthOfUpper += width;

                // 上の高さ
                height = InsulationThickness * 2.0;
                cubeVarious.HeightOfUpper += height;

                // ペンパターン
                cubeVarious.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cubeVarious.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cubeVarious.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cubeVarious.InsulationMesh = true;

                GC.KeepAlive(this);
                return cubeVarious;
            }

            // CubeLean is handled like CubeVarious: the lower and upper rectangles are each
            // widened and heightened by twice the thickness.
            if (prim.GetType() == typeof(CubeLean))
            {
                CubeLean cubeLean = (CubeLean)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                cubeLean.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                cubeLean.ShapeOfLower.Height += height;

                // 上の幅
                width = InsulationThickness * 2.0;
                cubeLean.WidthOfUpper += width;

                // 上の高さ
                height = InsulationThickness * 2.0;
                cubeLean.HeightOfUpper += height;

                // ペンパターン
                cubeLean.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cubeLean.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cubeLean.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cubeLean.InsulationMesh = true;

                GC.KeepAlive(this);
                return cubeLean;
            }

            // Round sections grow by one thickness on the radius, which adds two thicknesses to
            // the diameter. Radius 50 with thickness 25 becomes 75, so the diameter goes from 100
            // to 150.
            if (prim.GetType() == typeof(Cylinder))
            {
                Cylinder cylinder = (Cylinder)prim;

                // 半径
                double r;
                r = cylinder.ShapeOfLower.Radius;
                // The radius read into r just above is written back as thickness + r, so a zero
                // radius becomes exactly the thickness.
                cylinder.ShapeOfLower.Radius = InsulationThickness + r;

                // ペンパターン
                cylinder.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cylinder.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cylinder.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cylinder.InsulationMesh = true;

                GC.KeepAlive(this);
                return cylinder;
            }

            // CylinderBend changes only its lower section radius, in the same way as Cylinder.
            if (prim.GetType() == typeof(CylinderBend))
            {
                CylinderBend cylinderBend = (CylinderBend)prim;

                // 半径
                double r;
                r = cylinderBend.ShapeOfLower.Radius;
                cylinderBend.ShapeOfLower.Radius = InsulationThickness + r;

                // ペンパターン
                cylinderBend.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cylinderBend.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cylinderBend.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cylinderBend.InsulationMesh = true;

                GC.KeepAlive(this);
                return cylinderBend;
            }

            // Both the lower radius and RadiusOfUpper gain one thickness. At thickness 10, radii
            // 40 and 60 become 50 and 70.
            if (prim.GetType() == typeof(CylinderSwell))
            {
                CylinderSwell cylinderSwell = (CylinderSwell)prim;

                // 半径
                double r;
                r = cylinderSwell.ShapeOfLower.Radius;
                cylinderSwell.ShapeOfLower.Radius = InsulationThickness + r;

                // 上半径
                r = cylinderSwell.RadiusOfUpper;
                cylinderSwell.RadiusOfUpper = InsulationThickness + r;

                // ペンパターン
                cylinderSwell.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cylinderSwell.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cylinderSwell.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cylinderSwell.InsulationMesh = true;

                GC.KeepAlive(this);
                return cylinderSwell;
            }

            // Elliptical ends: the X and Y radii of the lower and upper ends each gain one
            // thickness independently. An end with radii 40 × 20 becomes 50 × 30 at thickness 10,
            // so the X:Y ratio changes from 2 to about 1.67.
            if (prim.GetType() == typeof(CylinderVarious))
            {
                CylinderVarious cylinderVarious = (CylinderVarious)prim;

                // 下の半径
                double r;
                r = cylinderVarious.ShapeOfLower.XRadius;
                cylinderVarious.ShapeOfLower.XRadius = InsulationThickness + r;

                r = cylinderVarious.ShapeOfLower.YRadius;
                cylinderVarious.ShapeOfLower.YRadius = InsulationThickness + r;

                // 上の半径
                r = cylinderVarious.XRadiusOfUpper;
                // The upper X and Y radii are fields on the primitive, separate from ShapeOfLower,
                // and each gets its own addition.
                cylinderVarious.XRadiusOfUpper = InsulationThickness + r;

                r = cylinderVarious.YRadiusOfUpper;
                cylinderVarious.YRadiusOfUpper = InsulationThickness + r;

                // ペンパターン
                cylinderVarious.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cylinderVarious.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cylinderVarious.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cylinderVarious.InsulationMesh = true;

                GC.KeepAlive(this);
                return cylinderVarious;
            }

            // CylinderPenne changes only its lower radius, like Cylinder.
            if (prim.GetType() == typeof(CylinderPenne))
            {
                CylinderPenne cylinderPenne = (CylinderPenne)prim;

                // 半径
                double r;
                r = cylinderPenne.ShapeOfLower.Radius;
                cylinderPenne.ShapeOfLower.Radius = InsulationThickness + r;

                // ペンパターン
                cylinderPenne.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cylinderPenne.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cylinderPenne.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cylinderPenne.InsulationMesh = true;

                GC.KeepAlive(this);
                return cylinderPenne;
            }

            // CylinderLean grows both its lower radius and RadiusOfUpper by one thickness, like
            // CylinderSwell.
            if (prim.GetType() == typeof(CylinderLean))
            {
                CylinderLean cylinderLean = (CylinderLean)prim;

                // 半径
                double r;
                r = cylinderLean.ShapeOfLower.Radius;
                cylinderLean.ShapeOfLower.Radius = InsulationThickness + r;

                r = cylinderLean.RadiusOfUpper;
                cylinderLean.RadiusOfUpper = InsulationThickness + r;

                // ペンパターン
                cylinderLean.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cylinderLean.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cylinderLean.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cylinderLean.InsulationMesh = true;

                GC.KeepAlive(this);
                return cylinderLean;
            }

            // Mixed ends: the rectangular lower section gains 2 × thickness in width and height,
            // while the round upper end gains one thickness on RadiusOfUpper. Both ends therefore
            // gain the same amount across: thickness 15 turns 100 × 80 into 130 × 110, and radius
            // 40 into 55 (diameter 80 to 110).
            if (prim.GetType() == typeof(CubeCylinder))
            {
                CubeCylinder cubeCylinder = (CubeCylinder)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                cubeCylinder.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                cubeCylinder.ShapeOfLower.Height += height;

                double r;
                r = cubeCylinder.RadiusOfUpper;
                // Only RadiusOfUpper is read here. The lower section is sized by width and height,
                // not by a radius.
                cubeCylinder.RadiusOfUpper = InsulationThickness + r;

                // ペンパターン
                cubeCylinder.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cubeCylinder.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cubeCylinder.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cubeCylinder.InsulationMesh = true;

                GC.KeepAlive(this);
                return cubeCylinder;
            }

            // A polyface has no single size field, so each vertex is pushed away from the local
            // origin instead.
            if (prim.GetType() == typeof(PolyfaceSolid))
            {
                PolyfaceSolid polyfaceSolid = (PolyfaceSolid)prim;

                Polyface polmesh;

                // Clone gives a separate mesh to edit. The edits reach the solid only through
                // SetPolyface below.
                polmesh = polyfaceSolid.GetPolyface().Clone();

                // Each vertex moves by the thickness along its own unit vector, that is along the
                // line from the origin through it. Vertex (30, 40) has unit vector (0.6, 0.8), so
                // thickness 10 moves it to (36, 48). Far and near vertices move the same distance.
                for (int jj = 0; jj < polmesh.Vertexs.Count; jj++)
                {
                    Point2D pt;
                    pt = polmesh.Vertexs[jj].UnitVector();
                    pt *= InsulationThickness;
                    polmesh.Vertexs[jj] = polmesh.Vertexs[jj] + pt;
                }

                // Without this call the solid would keep its old mesh, because all changes were
                // made on the clone.
                polyfaceSolid.SetPolyface(polmesh);

                // ペンパターン
                polyfaceSolid.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                polyfaceSolid.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                polyfaceSolid.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                polyfaceSolid.InsulationMesh = true;

                GC.KeepAlive(this);
                return polyfaceSolid;
            }

            // The X and Y radii of the lower ellipse each gain one thickness. Unlike
            // CylinderVarious, there are no upper radii to change.
            if (prim.GetType() == typeof(EllipticCylinder))
            {
                EllipticCylinder ellipticCylinder = (EllipticCylinder)prim;

                // 半径
                double r;
                r = ellipticCylinder.ShapeOfLower.XRadius;
                ellipticCylinder.ShapeOfLower.XRadius = InsulationThickness + r;

                r = ellipticCylinder.ShapeOfLower.YRadius;
                ellipticCylinder.ShapeOfLower.YRadius = InsulationThickness + r;

                // ペンパターン
                ellipticCylinder.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                ellipticCylinder.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                ellipticCylinder.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                ellipticCylinder.InsulationMesh = true;

                GC.KeepAlive(this);
                return ellipticCylinder;
            }

            // RegularPolygon keeps its size in Shape rather than ShapeOfLower, and only its Radius
            // grows by one thickness.
            if (prim.GetType() == typeof(RegularPolygon))
            {
                RegularPolygon poly = (RegularPolygon)prim;

                // 半径
                double r;
                r = poly.Shape.Radius;
                poly.Shape.Radius = InsulationThickness + r;

                // ペンパターン
                poly.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                poly.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                poly.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                poly.InsulationMesh = true;

                GC.KeepAlive(this);
                return poly;
            }

            // Both the end radius and RadiusOfPass grow by one thickness. At thickness 10, 30 and
            // 45 become 40 and 55.
            if (prim.GetType() == typeof(CylinderBarrel))
            {
                CylinderBarrel cylBar = (CylinderBarrel)prim;

                // 半径
                double r;
                r = cylBar.ShapeOfLower.Radius;
                cylBar.ShapeOfLower.Radius = InsulationThickness + r;

                // 半径
                r = cylBar.RadiusOfPass;
                cylBar.RadiusOfPass = InsulationThickness + r;

                // ペンパターン
                cylBar.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                cylBar.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                cylBar.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                cylBar.InsulationMesh = true;

                GC.KeepAlive(this);
                return cylBar;
            }

            // Radius and Depth both gain one thickness. At thickness 10, a lens of radius 50 and
            // depth 20 becomes radius 60 and depth 30.
            if (prim.GetType() == typeof(Lens))
            {
                Lens lens = (Lens)prim;

                // 半径
                double r;
                r = lens.Shape.Radius;
                lens.Shape.Radius = InsulationThickness + r;

                r = lens.Depth;
                lens.Depth = InsulationThickness + r;

                // ペンパターン
                lens.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                lens.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                lens.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                lens.InsulationMesh = true;

                GC.KeepAlive(this);
                return lens;
            }

            // RegularPrism grows only ShapeOfLower.Radius by one thickness.
            if (prim.GetType() == typeof(RegularPrism))
            {
                RegularPrism prism = (RegularPrism)prim;

                // 半径
                double r;
                r = prism.ShapeOfLower.Radius;
                prism.ShapeOfLower.Radius = InsulationThickness + r;

                // ペンパターン
                prism.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                prism.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                prism.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                prism.InsulationMesh = true;

                GC.KeepAlive(this);
                return prism;
            }

            // DuctScurve gets the same four changes as CubeVarious: lower and upper width and
            // height each gain twice the thickness.
            if (prim.GetType() == typeof(DuctScurve))
            {
                DuctScurve scurve = (DuctScurve)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                scurve.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                scurve.ShapeOfLower.Height += height;

                // 上の幅
                width = InsulationThickness * 2.0;
                scurve.WidthOfUpper += width;

                // 上の高さ
                height = InsulationThickness * 2.0;
                scurve.HeightOfUpper += height;

                // ペンパターン
                scurve.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                scurve.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                scurve.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                scurve.InsulationMesh = true;

                GC.KeepAlive(this);
                return scurve;
            }

            // The lower, upper and branch rectangles each gain 2 × thickness in width and height.
            if (prim.GetType() == typeof(DuctBranch))
            {
                DuctBranch ductBranch = (DuctBranch)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                ductBranch.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                ductBranch.ShapeOfLower.Height += height;

                // 上の幅
                width = InsulationThickness * 2.0;
                ductBranch.WidthOfUpper += width;

                // 上の高さ
                height = InsulationThickness * 2.0;
                ductBranch.HeightOfUpper += height;

                width = InsulationThickness * 2.0;
                ductBranch.WidthOfBranch += width;

                height = InsulationThickness * 2.0;
                ductBranch.HeightOfBranch += height;

                // WidthOfLowerBranch is the one width here that gains a single thickness, not two.
                // At thickness 25, 100 becomes 125, while WidthOfBranch 100 becomes 150.
                width = ductBranch.WidthOfLowerBranch;
                ductBranch.WidthOfLowerBranch = InsulationThickness + width;

                // ペンパターン
                ductBranch.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                ductBranch.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                ductBranch.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                ductBranch.InsulationMesh = true;

                GC.KeepAlive(this);
                return ductBranch;
            }

            // DuctBranchHorizon gets the same field changes as DuctBranch, field for field,
            // including the single-thickness WidthOfLowerBranch.
            if (prim.GetType() == typeof(DuctBranchHorizon))
            {
                DuctBranchHorizon ductBranch = (DuctBranchHorizon)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                ductBranch.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                ductBranch.ShapeOfLower.Height += height;

                // 上の幅
                width = InsulationThickness * 2.0;
                ductBranch.WidthOfUpper += width;

                // 上の高さ
                height = InsulationThickness * 2.0;
                ductBranch.HeightOfUpper += height;

                width = InsulationThickness * 2.0;
                ductBranch.WidthOfBranch += width;

                height = InsulationThickness * 2.0;
                ductBranch.HeightOfBranch += height;

                width = ductBranch.WidthOfLowerBranch;
                ductBranch.WidthOfLowerBranch = InsulationThickness + width;

                // ペンパターン
                ductBranch.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                ductBranch.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                ductBranch.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                ductBranch.InsulationMesh = true;

                GC.KeepAlive(this);
                return ductBranch;
            }

            // DuctBranchVertical also mirrors DuctBranch exactly.
            if (prim.GetType() == typeof(DuctBranchVertical))
            {
                DuctBranchVertical ductBranch = (DuctBranchVertical)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                ductBranch.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                ductBranch.ShapeOfLower.Height += height;

                // 上の幅
                width = InsulationThickness * 2.0;
                ductBranch.WidthOfUpper += width;

                // 上の高さ
                height = InsulationThickness * 2.0;
                ductBranch.HeightOfUpper += height;

                width = InsulationThickness * 2.0;
                ductBranch.WidthOfBranch += width;

                height = InsulationThickness * 2.0;
                ductBranch.HeightOfBranch += height;

                width = ductBranch.WidthOfLowerBranch;
                ductBranch.WidthOfLowerBranch = InsulationThickness + width;

                // ペンパターン
                ductBranch.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                ductBranch.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                ductBranch.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                ductBranch.InsulationMesh = true;

                GC.KeepAlive(this);
                return ductBranch;
            }

            // DuctSeparaterVertical uses the same field set and the same amounts as the DuctBranch
            // types.
            if (prim.GetType() == typeof(DuctSeparaterVertical))
            {
                DuctSeparaterVertical ductSepa = (DuctSeparaterVertical)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                ductSepa.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                ductSepa.ShapeOfLower.Height += height;

                // 上の幅
                width = InsulationThickness * 2.0;
                ductSepa.WidthOfUpper += width;

                // 上の高さ
                height = InsulationThickness * 2.0;
                ductSepa.HeightOfUpper += height;

                width = InsulationThickness * 2.0;
                ductSepa.WidthOfBranch += width;

                height = InsulationThickness * 2.0;
                ductSepa.HeightOfBranch += height;

                width = ductSepa.WidthOfLowerBranch;
                ductSepa.WidthOfLowerBranch = InsulationThickness + width;

                // ペンパターン
                ductSepa.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                ductSepa.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                ductSepa.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                ductSepa.InsulationMesh = true;

                GC.KeepAlive(this);
                return ductSepa;
            }

            // Four rectangles (lower, upper, left and right) each gain twice the thickness in
            // width and height. The two lower-side widths gain one thickness each.
            if (prim.GetType() == typeof(DuctSplitter))
            {
                DuctSplitter ductSplitter = (DuctSplitter)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                ductSplitter.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                ductSplitter.ShapeOfLower.Height += height;

                // 上の幅
                width = InsulationThickness * 2.0;
                ductSplitter.WidthOfUpper += width;

                // 上の高さ
                height = InsulationThickness * 2.0;
                ductSplitter.HeightOfUpper += height;

                width = InsulationThickness * 2.0;
                ductSplitter.WidthOfLeft += width;

                height = InsulationThickness * 2.0;
                ductSplitter.HeightOfLeft += height;

                width = InsulationThickness * 2.0;
                ductSplitter.WidthOfRight += width;

                height = InsulationThickness * 2.0;
                ductSplitter.HeightOfRight += height;

                // With thickness 20, WidthOfLowerLeft 60 becomes 80, while WidthOfLeft 60 becomes
                // 100.
                width = ductSplitter.WidthOfLowerLeft;
                ductSplitter.WidthOfLowerLeft = InsulationThickness + width;

                width = ductSplitter.WidthOfLowerRight;
                ductSplitter.WidthOfLowerRight = InsulationThickness + width;

                // ペンパターン
                ductSplitter.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                ductSplitter.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                ductSplitter.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                ductSplitter.InsulationMesh = true;

                GC.KeepAlive(this);

                return ductSplitter;
            }

            // The lower, left and right rectangles grow by twice the thickness, and then the bend
            // radius on each side is adjusted after the styling.
            if (prim.GetType() == typeof(DuctTseparater))
            {
                DuctTseparater ductTse = (DuctTseparater)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                ductTse.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                ductTse.ShapeOfLower.Height += height;

                width = InsulationThickness * 2.0;
                ductTse.WidthOfLeft += width;

                height = InsulationThickness * 2.0;
                ductTse.HeightOfLeft += height;

                width = InsulationThickness * 2.0;
                ductTse.WidthOfRight += width;

                height = InsulationThickness * 2.0;
                ductTse.HeightOfRight += height;

                // ペンパターン
                ductTse.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                ductTse.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                ductTse.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                ductTse.InsulationMesh = true;

                // A left bend radius above zero but no larger than the thickness is not shrunk;
                // the side's type is set to ElbowTypeFlag.Squared instead. With thickness 25,
                // radius 20 takes this path, and so does radius 25, since the test uses <=.
                if (ductTse.RadiusOfLeft > 0.0 && ductTse.RadiusOfLeft <= InsulationThickness)
                {
                    ductTse.TypeOfLeft = ElbowTypeFlag.Squared;
                }
                else
                {
                    // A radius larger than the thickness is reduced by it, e.g. 100 becomes 75 at
                    // thickness 25. Here the bend radius goes down while the widths go up.
                    double r;
                    r = ductTse.RadiusOfLeft;
                    ductTse.RadiusOfLeft = r - InsulationThickness;
                }

                // The right side follows the same rule on its own, so one side can become Squared
                // while the other keeps a reduced radius.
                if (ductTse.RadiusOfRight > 0.0 && ductTse.RadiusOfRight <= InsulationThickness)
                {
                    ductTse.TypeOfRight = ElbowTypeFlag.Squared;
                }
                else
                {
                    double r;
                    r = ductTse.RadiusOfRight;
                    ductTse.RadiusOfRight = r - InsulationThickness;
                }

                return ductTse;
            }

            // Only the main lower rectangle and the branch rectangle are widened. The single
            // branch bend radius then follows the same rule as the T separator's sides.
            if (prim.GetType() == typeof(DuctTbranch))
            {
                DuctTbranch ductTbra = (DuctTbranch)prim;

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                ductTbra.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                ductTbra.ShapeOfLower.Height += height;

                width = InsulationThickness * 2.0;
                ductTbra.WidthOfBranch += width;

                height = InsulationThickness * 2.0;
                ductTbra.HeightOfBranch += height;

                // ペンパターン
                ductTbra.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                ductTbra.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                ductTbra.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                ductTbra.InsulationMesh = true;

                // At thickness 30, RadiusOfBranch 20 switches TypeOfBranch to Squared and stays
                // 20, while RadiusOfBranch 150 becomes 120.
                if (ductTbra.RadiusOfBranch > 0.0 && ductTbra.RadiusOfBranch <= InsulationThickness)
                {
                    ductTbra.TypeOfBranch = ElbowTypeFlag.Squared;
                }
                else
                {
                    double r;
                    r = ductTbra.RadiusOfBranch;
                    ductTbra.RadiusOfBranch = r - InsulationThickness;
                }

                return ductTbra;
            }

            // Besides widening the lower and upper rectangles, this case recomputes the straight
            // lengths where its curved sides meet the widened outline.
            if (prim.GetType() == typeof(DuctTortevex))
            {
                DuctTortevex ductTortevex = (DuctTortevex)prim;

                // The arcs are created first because GetLeftArc and GetRightArc write into them
                // through ref.
                Arc leftArc;
                leftArc = new Arc();

                Arc rightArc;
                rightArc = new Arc();

                // Both flags start false and are set by the arc getters. Each flag later chooses
                // between lower-end and upper-end geometry for its side.
                bool isLowwer = false;
                bool isLowwer2 = false;

                // The arcs are fetched before any size change, so they describe the shape as it
                // was passed in. The bool results decide below whether each side is adjusted at
                // all.
                bool leftResult;
                leftResult = ductTortevex.GetLeftArc(ref leftArc, ref isLowwer);

                bool rightResult;
                rightResult = ductTortevex.GetRightArc(ref rightArc, ref isLowwer2);

                double width;

                // 幅
                width = InsulationThickness * 2.0;
                // The widening runs before the arc step, so the Left and Right points read there
                // come from the shape after this change.
                ductTortevex.ShapeOfLower.Width += width;

                // 高さ
                double height;
                height = InsulationThickness * 2.0;
                ductTortevex.ShapeOfLower.Height += height;

                // 上の幅
                width = InsulationThickness * 2.0;
                ductTortevex.WidthOfUpper += width;

                // 上の高さ
                height = InsulationThickness * 2.0;
                ductTortevex.HeightOfUpper += height;

                // ペンパターン
                ductTortevex.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                ductTortevex.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                ductTortevex.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                ductTortevex.InsulationMesh = true;

                // The arc radius grows by one thickness. A line is then built from the Left point
                // of the lower or upper section, as isLowwer chooses, toward that point moved by
                // ShapeOfLower.Normal.
                if (leftResult)
                {
                    double r;
                    r = leftArc.Radius;
                    leftArc.Radius = InsulationThickness + r;

                    Line l1;
                    l1 = new Line();

                    if (isLowwer)
                    {
                        Point s, e;
                        s = new Point();
                        s = ductTortevex.ShapeOfLower.Left + ductTortevex.ShapeOfLower.Normal;
                        e = new Point();
                        e = ductTortevex.ShapeOfLower.Left;
                        l1 = new Line(e, s);
                    }
                    else
                    {
                        Point s, e;
                        s = new Point();
                        s = ductTortevex.ShapeOfUpper.Left + ductTortevex.ShapeOfLower.Normal;
                        e = new Point();
                        e = ductTortevex.ShapeOfUpper.Left;
                        l1 = new Line(e, s);
                    }

                    // The line and the arc are both mapped with the drawing surface's
                    // TransformMatrix, so GetCrossPointXY intersects them in the surface's XY
                    // plane. drawingSurface is used only in this branch, so its value matters only
                    // for a DuctTortevex with an arc.
                    l1 *= drawingSurface.TransformMatrix;

                    leftArc *= drawingSurface.TransformMatrix;

                    PointArray crossPts;
                    crossPts = leftArc.GetCrossPointXY(l1.S, l1.E);

                    // Only the first crossing point is used. With no crossing, the Straight value
                    // for this side is left as it was.
                    if (crossPts.Count > 0)
                    {
                        Point newPt;
                        newPt = new Point();
                        newPt = crossPts[0];

                        // TransformReverseMatrix brings the point back to the coordinates the line
                        // was built in, before it is measured against the shape's centers.
                        newPt *= drawingSurface.TransformReverseMatrix;

                        // For a lower arc, the offset runs from ShapeOfLower.Center to the point
                        // and is written to Straight1. For an upper arc, it runs from the point to
                        // CenterOfUpper and goes to Straight2. Both are passed to Point.Valvavan
                        // with ShapeOfLower.Normal.
                        if (isLowwer)
                        {
                            Point basePt;
                            basePt = new Point();
                            basePt = newPt - ductTortevex.ShapeOfLower.Center;
                            ductTortevex.Straight1 = Point.Valvavan(basePt, ductTortevex.ShapeOfLower.Normal);
                        }
                        else
                        {
                            Point basePt;
                            basePt = new Point();
                            basePt = ductTortevex.CenterOfUpper - newPt;
                            ductTortevex.Straight2 = Point.Valvavan(basePt, ductTortevex.ShapeOfLower.Normal);
                        }
                    }
                }

                // The right arc repeats the left steps with the Right points and isLowwer2.
                // Because it runs second, when both arcs sit on the same end, its result
                // overwrites the Straight value the left arc wrote.
                if (rightResult)
                {
                    double r;
                    r = rightArc.Radius;
                    rightArc.Radius = InsulationThickness + r;
                    Line l1;
                    l1 = new Line();
                    if (isLowwer2)
                    {
                        Point s, e;
                        s = new Point();
                        s = ductTortevex.ShapeOfLower.Right + ductTortevex.ShapeOfLower.Normal;
                        e = new Point();
                        e = ductTortevex.ShapeOfLower.Right;
                        l1 = new Line(e, s);
                    }
                    else
                    {
                        Point s, e;
                        s = new Point();
                        s = ductTortevex.ShapeOfUpper.Right + ductTortevex.ShapeOfLower.Normal;
                        e = new Point();
                        e = ductTortevex.ShapeOfUpper.Right;
                        l1 = new Line(e, s);
                    }

                    l1 *= drawingSurface.TransformMatrix;

                    rightArc *= drawingSurface.TransformMatrix;

                    PointArray crossPts;
                    crossPts = rightArc.GetCrossPointXY(l1.S, l1.E);

                    if (crossPts.Count > 0)
                    {
                        Point newPt;
                        newPt = new Point();
                        newPt = crossPts[0];

                        // The same reverse mapping as on the left side puts the crossing point
                        // back beside CenterOfUpper and ShapeOfLower.Center.
                        newPt *= drawingSurface.TransformReverseMatrix;

                        if (isLowwer2)
                        {
                            Point basePt;
                            basePt = new Point();
                            basePt = newPt - ductTortevex.ShapeOfLower.Center;
                            ductTortevex.Straight1 = Point.Valvavan(basePt, ductTortevex.ShapeOfLower.Normal);
                        }
                        else
                        {
                            Point basePt;
                            basePt = new Point();
                            basePt = ductTortevex.CenterOfUpper - newPt;
                            ductTortevex.Straight2 = Point.Valvavan(basePt, ductTortevex.ShapeOfLower.Normal);
                        }
                    }
                }

                // Straight1 and Straight2 are the only fields the arc step writes. The arcs
                // themselves are local copies and are not stored back.
                GC.KeepAlive(this);
                return ductTortevex;
            }

            // Shape.Radius and Depth each gain one thickness, like Lens. Radius 40 and depth 15
            // become 50 and 25 at thickness 10.
            if (prim.GetType() == typeof(EllipsoidHalf))
            {
                EllipsoidHalf e = (EllipsoidHalf)prim;

                // 半径
                double r;
                r = e.Shape.Radius;
                e.Shape.Radius = InsulationThickness + r;

                e.Depth = InsulationThickness + e.Depth;

                // ペンパターン
                e.PenPattern = Database.PipeCenterLine.InsulationPenPattern;

                // 線幅
                e.SetSystemPenWidth(Database.PipeCenterLine.InsulationPenWidth);

                //シェーディングのアルファタイプ
                e.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Transparent;
                //シェーディング対象化(＋断熱材化）
                e.InsulationMesh = true;

                GC.KeepAlive(this);
                return e;
            }

            // Reached for a type with no branch above, including a subclass of a listed type. prim
            // is then left unchanged and the caller receives null.
            return null;
        }
    }
}
