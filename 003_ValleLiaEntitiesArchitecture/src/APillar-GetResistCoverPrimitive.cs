/*
 * Builds the fire-resistance cover of an H-type or O-type steel pillar as one mesh primitive, and
 * reads that cover's corner points back by name. GetResistCoverPrimitive reads the steel primitive
 * already at the front of the list. It traces the lower-end outline from the clip line's start,
 * and the upper-end outline either from its end or from the steel's cut edges, pushes both outward
 * by the cover thickness and appends one Mesh. GetParameterOfSerchMeshPoint fetches the primitives
 * again and picks cover vertices at fixed indices, so both methods depend on the same vertex
 * layout. CheckMeasureResistCoverName lists the eight corner names that lookup answers.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Mesh = ValleLia.Primitives.Mesh;

namespace ValleLia.Entities.Architecture
{
    /// <summary>柱</summary>
    public partial class APillar : ArchitectureEntity , IRouteInfomation , IBaseFloorName
    {
        /// <summary>
        /// Appends one cover mesh to prims only when the cover is on, the pillar is H-type or
        /// O-type and prims[0] is the matching steel primitive; every other path returns with prims
        /// unchanged. The steel primitive supplies the cut angles and, for a cut upper end, the
        /// upper outline points. Vertices are laid out as lower steel ring, lower cover ring, upper
        /// steel ring, upper cover ring, each ring closed by repeating its first point.
        /// </summary>
        protected void GetResistCoverPrimitive( PrimitiveList prims , IDrawingSurface drawingSurface , ViewportClipBox.ClipLineResult clipLineResult )
        {
            // With IsResistCover off nothing is added.
            if( IsResistCover == true )
            {
                //耐火被覆の頂点の配列
                PointArray meshEdges;
                //鉄骨端点の配列
                PointArray steelEdges;
                //切り上げる角度
                double cutAngleOfUpper;
                //切り下げる角度
                double cutAngleOfLower;

                // Only H and O sections get a cover outline; other pillar types return here.
                if( type != APillar.PillarType.HType && type != APillar.PillarType.OType )
                    return;

                // The steel section must already sit first in the list, because its edges and cut
                // angles are read below.
                if( ( prims[0] ) == null )
                {
                    // GC.KeepAlive keeps this instance reachable up to this point; the same call
                    // comes before the other returns.
                    GC.KeepAlive( this );
                    return;
                }

                Mesh mesh = new Mesh();
                meshEdges = new PointArray();
                // S is the lower end and E the upper end of the clipped axis; the lower outline is
                // built around S, and the upper around E when the ends are not cut.
                Line line = clipLineResult.Line;
                // v* are the steel outline points and lp* the cover points at the lower end; uv*
                // and up* are the same at the upper end. Points the chosen branch does not assign
                // keep their default value and are never added to the mesh.
                Point v0 = new Point();
                Point v1 = new Point();
                Point v2 = new Point();
                Point v3 = new Point();
                Point v4 = new Point();
                Point v5 = new Point();
                Point v6 = new Point();
                Point v7 = new Point();
                Point v8 = new Point();
                Point v9 = new Point();
                Point v10 = new Point();
                Point v11 = new Point();
                Point lp1 = new Point();
                Point lp2 = new Point();
                Point lp3 = new Point();
                Point lp4 = new Point();
                Point lp5 = new Point();
                Point lp6 = new Point();
                Point lp7 = new Point();
                Point lp8 = new Point();
                Point lp9 = new Point();
                Point lp10 = new Point();
                Point lp11 = new Point();
                Point lp12 = new Point();
                Point uv0 = new Point();
                Point uv1 = new Point();
                Point uv2 = new Point();
                Point uv3 = new Point();
                Point uv4 = new Point();
                Point uv5 = new Point();
                Point uv6 = new Point();
                Point uv7 = new Point();
                Point uv8 = new Point();
                Point uv9 = new Point();
                Point uv10 = new Point();
                Point uv11 = new Point();
                Point up1 = new Point();
                Point up2 = new Point();
                Point up3 = new Point();
                Point up4 = new Point();
                Point up5 = new Point();
                Point up6 = new Point();
                Point up7 = new Point();
                Point up8 = new Point();
                Point up9 = new Point();
                Point up10 = new Point();
                Point up11 = new Point();
                Point up12 = new Point();

                // The full H outline, with its flange and web recesses, is kept unless the surface
                // is a non-Parent Viewport whose normal is parallel to YVector; then the
                // four-corner box outline is used. A null surface, a Parent surface or a surface
                // that is not a Viewport keeps the H outline.
                bool isHShapeAndAngle = ResistCoverShape == ResistCoverSetting.Shape.HShape;
                if( isHShapeAndAngle && drawingSurface != null && drawingSurface.Type !=
                        DrawingSurfaceType.Parent )
                {
                    Viewport currentViewport = drawingSurface as Viewport;
                    if( currentViewport != null )
                    {
                        if( YVector.IsParallel( currentViewport.Normal ) )
                            isHShapeAndAngle = false;
                    }
                }

                if( type == APillar.PillarType.HType )
                {
                    // An H pillar whose first primitive is not a SteelOfHType gets no cover.
                    SteelOfHType steelObj = ( prims[0] ) as SteelOfHType;
                    if( steelObj == null )
                    {
                        GC.KeepAlive( this );
                        return;
                    }
                    steelEdges = steelObj.Edges;
                    cutAngleOfUpper = steelObj.CutAngleOfUpper;
                    cutAngleOfLower = steelObj.CutAngleOfLower;
                    // Corners in the (Vector, YVector) frame around S: v1 (+,+), v2 (−,+), v3
                    // (−,−), v4 (+,−). For example, Width 200 and Height 300 put v1 at (100, 150).
                    v1 = line.S + ( Vector * ( Width * 0.5 ) ) + ( YVector * ( Height * 0.5 ) );
                    v2 = line.S - ( Vector * ( Width * 0.5 ) ) + ( YVector * ( Height * 0.5 ) );
                    v3 = line.S - ( Vector * ( Width * 0.5 ) ) - ( YVector * ( Height * 0.5 ) );
                    v4 = line.S + ( Vector * ( Width * 0.5 ) ) - ( YVector * ( Height * 0.5 ) );
                    // v5 to v11 and v0 trace the inner flange faces and the web. v5 sits
                    // FlangeThickness below v2, and v6 then moves (Width − WebThickness)/2 inward.
                    // With Width 200 and WebThickness 8 that step is 96, so v6 lands at x = −4,
                    // the left face of the web.
                    v5 = v2 - ( YVector * FlangeThickness );
                    v6 = v5 + ( Vector * ( ( Width - WebThickness ) * 0.5 ) );
                    v8 = v3 + ( YVector * FlangeThickness );
                    v7 = v8 + ( Vector * ( ( Width - WebThickness ) * 0.5 ) );
                    v9 = v4 + ( YVector * FlangeThickness );
                    v10 = v9 - ( Vector * ( ( Width - WebThickness ) * 0.5 ) );
                    v0 = v1 - ( YVector * FlangeThickness );
                    v11 = v0 - ( Vector * ( ( Width - WebThickness ) * 0.5 ) );

                    // Each cover point is its steel point pushed out by ResistCoverThickness along
                    // both axes, with signs that point away from the steel faces meeting there; at
                    // the web the push goes into the flange recess. With thickness 50, v1 at (100,
                    // 150) gives lp1 at (150, 200).
                    lp1 = v1 + ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                    lp2 = v2 - ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                    lp3 = v3 - ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                    lp4 = v4 + ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                    lp5 = v5 - ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                    lp6 = v6 - ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                    lp7 = v7 - ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                    lp8 = v8 - ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                    lp9 = v9 + ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                    lp10 = v10 + ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                    lp11 = v11 + ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                    lp12 = v0 + ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                }
                else //OType
                {
                    // An O section uses only the four outer corners, so its cover is a box offset
                    // by the thickness on every side.
                    SteelOfOType steelObj = ( prims[0] ) as SteelOfOType;
                    if( steelObj == null )
                    {
                        GC.KeepAlive( this );
                        return;
                    }
                    steelEdges = steelObj.Edges;
                    cutAngleOfUpper = steelObj.CutAngleOfUpper;
                    cutAngleOfLower = steelObj.CutAngleOfLower;
                    v1 = line.S + ( Vector * ( Width * 0.5 ) ) + ( YVector * ( Height * 0.5 ) );
                    v2 = line.S - ( Vector * ( Width * 0.5 ) ) + ( YVector * ( Height * 0.5 ) );
                    v3 = line.S - ( Vector * ( Width * 0.5 ) ) - ( YVector * ( Height * 0.5 ) );
                    v4 = line.S + ( Vector * ( Width * 0.5 ) ) - ( YVector * ( Height * 0.5 ) );

                    lp1 = v1 + ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                    lp2 = v2 - ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                    lp3 = v3 - ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                    lp4 = v4 + ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                }

                //=============set mesh vertex of lower end=============
                if( Type == PillarType.HType && isHShapeAndAngle == true )
                {
                    // H layout: the 12 steel points in order around the outline plus the first one
                    // repeated (indices 0–12), then the 12 matching cover points plus the first
                    // one repeated (13–25). Because both rings share one order, a strip between
                    // them follows the section.
                    meshEdges.Add( v1 );
                    meshEdges.Add( v2 );
                    meshEdges.Add( v5 );
                    meshEdges.Add( v6 );
                    meshEdges.Add( v7 );
                    meshEdges.Add( v8 );
                    meshEdges.Add( v3 );
                    meshEdges.Add( v4 );
                    meshEdges.Add( v9 );
                    meshEdges.Add( v10 );
                    meshEdges.Add( v11 );
                    meshEdges.Add( v0 );
                    meshEdges.Add( v1 );
                    meshEdges.Add( lp1 );
                    meshEdges.Add( lp2 );
                    meshEdges.Add( lp5 );
                    meshEdges.Add( lp6 );
                    meshEdges.Add( lp7 );
                    meshEdges.Add( lp8 );
                    meshEdges.Add( lp3 );
                    meshEdges.Add( lp4 );
                    meshEdges.Add( lp9 );
                    meshEdges.Add( lp10 );
                    meshEdges.Add( lp11 );
                    meshEdges.Add( lp12 );
                    meshEdges.Add( lp1 );
                }
                else
                {
                    // Box layout: four steel corners plus the first repeated (0–4), then four
                    // cover corners plus the first repeated (5–9).
                    meshEdges.Add( v1 );
                    meshEdges.Add( v2 );
                    meshEdges.Add( v3 );
                    meshEdges.Add( v4 );
                    meshEdges.Add( v1 );
                    meshEdges.Add( lp1 );
                    meshEdges.Add( lp2 );
                    meshEdges.Add( lp3 );
                    meshEdges.Add( lp4 );
                    meshEdges.Add( lp1 );
                }

                //=============set mesh vertex of upper end=============

                bool existAngle = true;
                Point widthOffset = Vector;
                Point heightOffset = YVector;
                // Equal cut angles at both ends mean no slanted upper face, so the upper end is
                // rebuilt from line.E with the plain thickness offsets.
                if( ValleLia.Math.Calc.IsNearValue( cutAngleOfLower , cutAngleOfUpper ) )
                {
                    existAngle = false;
                }
                else
                {
                    // With a cut, the offset on the slanted upper face is lengthened: coverLength
                    // = cos(reviseAngle)·thickness / sin(90° − cutAngleOfUpper). For reviseAngle
                    // 0, cutAngleOfUpper 60 and thickness 50, that is 50 / 0.5 = 100.
                    double reviseAngle = ValleLia.Math.Angle.ReviseHalf( cutAngleOfLower );
                    double thickness = ResistCoverThickness;
                    double cosLength = System.Math.Cos( ValleLia.Math.Angle.ToRadian( reviseAngle ) ) * thickness;
                    double coverLength = cosLength / System.Math.Sin( ValleLia.Math.Angle.ToRadian( 90.0 - cutAngleOfUpper ) );
                    // Only when OffsetOfWidth is exactly zero and OffsetOfHeight is not does the
                    // lengthened offset run along the upper bottom-to-top edge; otherwise it runs
                    // along the upper left-to-right edge. The other axis keeps the plain
                    // thickness.
                    if( OffsetOfWidth == 0.0 && OffsetOfHeight != 0.0 )
                    {
                        widthOffset = Vector * ResistCoverThickness;
                        heightOffset = ( TopPointOfUpper - BottomPointOfUpper ).UnitVector() * coverLength;
                    }
                    else
                    {
                        widthOffset = ( RightPointOfUpper - LeftPointOfUpper ).UnitVector() * coverLength;
                        heightOffset = YVector * ResistCoverThickness;
                    }
                }


                if( existAngle == false ) //Section Of Rectangle
                {
                    // Uncut upper end: the same construction as the lower end with line.E in place
                    // of line.S, so the upper rings match the lower ones point for point.
                    if( Type == PillarType.HType && isHShapeAndAngle == true )
                    {
                        uv1 = line.E + ( Vector * ( Width * 0.5 ) ) + ( YVector * ( Height * 0.5 ) );
                        uv2 = line.E - ( Vector * ( Width * 0.5 ) ) + ( YVector * ( Height * 0.5 ) );
                        uv5 = uv2 - ( YVector * FlangeThickness );
                        uv6 = uv5 + ( Vector * ( ( Width - WebThickness ) * 0.5 ) );
                        uv3 = line.E - ( Vector * ( Width * 0.5 ) ) - ( YVector * ( Height * 0.5 ) );
                        uv8 = uv3 + ( YVector * FlangeThickness );
                        uv7 = uv8 + ( Vector * ( ( Width - WebThickness ) * 0.5 ) );
                        uv4 = line.E + ( Vector * ( Width * 0.5 ) ) - ( YVector * ( Height * 0.5 ) );
                        uv9 = uv4 + ( YVector * FlangeThickness );
                        uv10 = uv9 - ( Vector * ( ( Width - WebThickness ) * 0.5 ) );
                        uv0 = uv1 - ( YVector * FlangeThickness );
                        uv11 = uv0 - ( Vector * ( ( Width - WebThickness ) * 0.5 ) );

                        up1 = uv1 + ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                        up2 = uv2 - ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                        up5 = uv5 - ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                        up6 = uv6 - ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                        up7 = uv7 - ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                        up8 = uv8 - ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                        up3 = uv3 - ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                        up4 = uv4 + ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                        up9 = uv9 + ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                        up10 = uv10 + ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                        up11 = uv11 + ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                        up12 = uv0 + ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                    }
                    else
                    {
                        uv1 = line.E + ( Vector * ( Width * 0.5 ) ) + ( YVector * ( Height * 0.5 ) );
                        uv2 = line.E - ( Vector * ( Width * 0.5 ) ) + ( YVector * ( Height * 0.5 ) );
                        uv3 = line.E - ( Vector * ( Width * 0.5 ) ) - ( YVector * ( Height * 0.5 ) );
                        uv4 = line.E + ( Vector * ( Width * 0.5 ) ) - ( YVector * ( Height * 0.5 ) );

                        up1 = uv1 + ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                        up2 = uv2 - ( Vector * ResistCoverThickness ) + ( YVector * ResistCoverThickness );
                        up3 = uv3 - ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                        up4 = uv4 + ( Vector * ResistCoverThickness ) - ( YVector * ResistCoverThickness );
                    }
                }
                else if( Type == PillarType.HType && isHShapeAndAngle == true ) //Section Of Angle
                {
                    // Cut upper end: steelEdges 12–23 are read as the steel's upper H outline in
                    // the order v1, v2, v5, …, v0. The steel primitive must keep that order and
                    // hold at least 24 edges.
                    uv1 = steelEdges[12];
                    uv2 = steelEdges[13];
                    uv5 = steelEdges[14];
                    uv6 = steelEdges[15];
                    uv7 = steelEdges[16];
                    uv8 = steelEdges[17];
                    uv3 = steelEdges[18];
                    uv4 = steelEdges[19];
                    uv9 = steelEdges[20];
                    uv10 = steelEdges[21];
                    uv11 = steelEdges[22];
                    uv0 = steelEdges[23];

                    // The cut offsets replace the fixed thickness and keep the sign pattern used
                    // at the lower end.
                    up1 = uv1 + widthOffset + heightOffset;
                    up2 = uv2 - widthOffset + heightOffset;
                    up5 = uv5 - widthOffset - heightOffset;
                    up6 = uv6 - widthOffset - heightOffset;
                    up7 = uv7 - widthOffset + heightOffset;
                    up8 = uv8 - widthOffset + heightOffset;
                    up3 = uv3 - widthOffset - heightOffset;
                    up4 = uv4 + widthOffset - heightOffset;
                    up9 = uv9 + widthOffset + heightOffset;
                    up10 = uv10 + widthOffset + heightOffset;
                    up11 = uv11 + widthOffset - heightOffset;
                    up12 = uv0 + widthOffset - heightOffset;
                }
                else //Section Of Angle
                {
                    // Box outline on a cut end. For an H steel the upper corners are edges 12, 13,
                    // 18 and 19, the slots of uv1, uv2, uv3 and uv4 in the H order above. For an O
                    // steel they are edges 8–11.
                    if( Type == PillarType.HType )
                    {
                        uv1 = steelEdges[12];
                        uv2 = steelEdges[13];
                        uv3 = steelEdges[18];
                        uv4 = steelEdges[19];
                    }
                    else
                    {
                        uv1 = steelEdges[8];
                        uv2 = steelEdges[9];
                        uv3 = steelEdges[10];
                        uv4 = steelEdges[11];
                    }

                    up1 = uv1 + widthOffset + heightOffset;
                    up2 = uv2 - widthOffset + heightOffset;
                    up3 = uv3 - widthOffset - heightOffset;
                    up4 = uv4 + widthOffset - heightOffset;
                }

                if( Type == PillarType.HType && isHShapeAndAngle == true )
                {
                    // The upper rings follow the lower ones: H layout at 26–38 and 39–51, 52
                    // vertices in all, which GetParameterOfSerchMeshPoint relies on.
                    meshEdges.Add( uv1 );
                    meshEdges.Add( uv2 );
                    meshEdges.Add( uv5 );
                    meshEdges.Add( uv6 );
                    meshEdges.Add( uv7 );
                    meshEdges.Add( uv8 );
                    meshEdges.Add( uv3 );
                    meshEdges.Add( uv4 );
                    meshEdges.Add( uv9 );
                    meshEdges.Add( uv10 );
                    meshEdges.Add( uv11 );
                    meshEdges.Add( uv0 );
                    meshEdges.Add( uv1 );
                    meshEdges.Add( up1 );
                    meshEdges.Add( up2 );
                    meshEdges.Add( up5 );
                    meshEdges.Add( up6 );
                    meshEdges.Add( up7 );
                    meshEdges.Add( up8 );
                    meshEdges.Add( up3 );
                    meshEdges.Add( up4 );
                    meshEdges.Add( up9 );
                    meshEdges.Add( up10 );
                    meshEdges.Add( up11 );
                    meshEdges.Add( up12 );
                    meshEdges.Add( up1 );
                }
                else
                {
                    // Box layout upper rings at 10–14 and 15–19, 20 vertices in all.
                    meshEdges.Add( uv1 );
                    meshEdges.Add( uv2 );
                    meshEdges.Add( uv3 );
                    meshEdges.Add( uv4 );
                    meshEdges.Add( uv1 );
                    meshEdges.Add( up1 );
                    meshEdges.Add( up2 );
                    meshEdges.Add( up3 );
                    meshEdges.Add( up4 );
                    meshEdges.Add( up1 );
                }

                // A zero cover colour, width or pattern falls back to the pillar's own pen
                // setting.
                if( ResistCoverColor == 0 )
                    mesh.SetPenColor( PenColor );
                else
                    mesh.SetPenColor( ResistCoverColor );

                if( ResistCoverWidth == 0 )
                    mesh.SetPenWidth( PenWidth );
                else
                    mesh.SetPenWidth( ResistCoverWidth );

                if( ResistCoverPattern == 0 )
                    mesh.SetPenPattern( PenPattern );
                else
                    mesh.SetPenPattern( ResistCoverPattern );

                mesh.SetHatchStyle( ResistCoverHatchStyleType );
                mesh.SetHatchPitch( ResistCoverHatchPitch );
                mesh.SetHatchWidth( ResistCoverHatchWidth );
                mesh.SetCGColor( CGColor );
                mesh.Paint = ResistCoverPaint;
                mesh.ShadingAlphaType = ValleLia.Tools.ShadingSettings.AlphaTypes.Alpha1;
                // All vertices go in at once in the ring order built above, so the face indices
                // below refer to those positions.
                Math.Mesh shapedata = new Math.Mesh();
                mesh.Shape = shapedata;
                shapedata.AddVertex( meshEdges );

                if( Type == PillarType.HType && isHShapeAndAngle == true )
                {
                    // The index pairs match the H layout: lower steel ring 0 with lower cover ring
                    // 13, upper cover ring 39 with upper steel ring 26, and lower cover 13 with
                    // upper cover 39 for the outer side. Each run is 13 long, closing repeat
                    // included, and every edge flag on the last strip is Invisible.
                    mesh.Shape.AddStripFace( 0 , 13 , 13 , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Visible );
                    mesh.Shape.AddStripFace( 39 , 26 , 13 , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Visible );
                    mesh.Shape.AddStripFace( 13 , 39 , 13 , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible );
                }
                else
                {
                    // The same scheme for the box layout with runs of 5: rings 0 and 5 at the
                    // lower end, 15 and 10 at the upper end, 5 and 15 for the outer side.
                    mesh.Shape.AddStripFace( 0 , 5 , 5 , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Visible );
                    mesh.Shape.AddStripFace( 15 , 10 , 5 , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Visible , Math.Mesh.FaceEdgeFlags.Visible );
                    mesh.Shape.AddStripFace( 5 , 15 , 5 , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible );

                    // For an H pillar drawn as a box, two quads join the lower and upper steel
                    // sides. Face 1, 11, 12, 2 is v2, uv2, uv3, v3 on the −Vector side, and face
                    // 0, 3, 13, 10 is v1, v4, uv4, uv1 on the +Vector side, all edges hidden.
                    if( Type == PillarType.HType )
                    {
                        mesh.Shape.AddFace( 1 , 11 , 12 , 2 , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible );
                        mesh.Shape.AddFace( 0 , 3 , 13 , 10 , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible , Math.Mesh.FaceEdgeFlags.Invisible );
                    }
                }

                // The cover goes after the steel; with only the steel before it, it lands at index
                // 1, where GetParameterOfSerchMeshPoint looks for it.
                prims.Add( mesh );
                GC.KeepAlive( this );
            }
        }

        /// <summary>
        /// Returns true only for the eight cover corner names (right or left, top or bottom, at the
        /// upper or lower end), the same names GetParameterOfSerchMeshPoint answers. The comparison
        /// is exact and case-sensitive, so null or any other string gives false. The attribute
        /// marshals the bool as one byte.
        /// </summary>
        [return: MarshalAs( UnmanagedType.U1 )]
        private bool CheckMeasureResistCoverName( string name )
        {
            if( name == "CoverRightBottomPointOfUpper" || name == "CoverRightTopPointOfUpper"
               || name == "CoverRightBottomPointOfLower" || name == "CoverRightTopPointOfLower"
               || name == "CoverLeftBottomPointOfUpper" || name == "CoverLeftTopPointOfUpper"
               || name == "CoverLeftBottomPointOfLower" || name == "CoverLeftTopPointOfLower" )
            {
                GC.KeepAlive( this );
                return true;
            }
            else
            {
                return false;
            }
        }






        /// <summary>
        /// Returns the named cover corner as Point.ToString text. It returns an empty string when
        /// the pillar is neither H nor O, when the name is unknown, or when no cover mesh is found.
        /// </summary>
        private string GetParameterOfSerchMeshPoint( string prmName )
        {
            if( Type != PillarType.HType && Type != PillarType.OType )
                return "";

            // With resistCover off, each cover name maps to the pillar's own corner at the same
            // position, and no mesh is read.
            if( !resistCover )
            {
                if( prmName == "CoverRightTopPointOfLower" )
                {
                    Point coverPoint = RightTopPointOfLower;
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverLeftTopPointOfLower" )
                {
                    Point coverPoint = LeftTopPointOfLower;
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverLeftBottomPointOfLower" )
                {
                    Point coverPoint = LeftBottomPointOfLower;
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverRightBottomPointOfLower" )
                {
                    Point coverPoint = RightBottomPointOfLower;
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverRightTopPointOfUpper" )
                {
                    Point coverPoint = RightTopPointOfUpper;
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverLeftTopPointOfUpper" )
                {
                    Point coverPoint = LeftTopPointOfUpper;
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverLeftBottomPointOfUpper" )
                {
                    Point coverPoint = LeftBottomPointOfUpper;
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverRightBottomPointOfUpper" )
                {
                    Point coverPoint = RightBottomPointOfUpper;
                    return coverPoint.ToString();
                }
            }

            // The cover mesh is expected at index 1, right after the steel section. A null list, a
            // list of one or fewer primitives, or a non-Mesh at that index yields an empty string.
            var prims = GetPrimitives( null );

            if( prims == null || prims.Count <= 1 )
            {
                GC.KeepAlive( this );
                return "";
            }


            Mesh mesh = prims[1] as Mesh;
            if( mesh == null )
            {
                GC.KeepAlive( this );
                return "";
            }

            // Indices below follow the order GetResistCoverPrimitive adds vertices, where +Vector
            // is right and +YVector is top.
            PointArray meshPoints = mesh.Shape.GetVertexPoints();

            if( Type == PillarType.HType )
            {
                // 52 vertices is the H layout. The lower cover ring starts at 13 with lp1, lp2,
                // lp5, lp6, lp7, lp8, lp3, lp4, so its corners lp1, lp2, lp3 and lp4 sit at 13,
                // 14, 19 and 20. The upper ring from 39 likewise gives 39, 40, 45 and 46.
                if( meshPoints.Count == 52 )
                {
                    if( prmName == "CoverRightTopPointOfLower" )
                    {
                        Point coverPoint = meshPoints[13];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverLeftTopPointOfLower" )
                    {
                        Point coverPoint = meshPoints[14];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverLeftBottomPointOfLower" )
                    {
                        Point coverPoint = meshPoints[19];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverRightBottomPointOfLower" )
                    {
                        Point coverPoint = meshPoints[20];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverRightTopPointOfUpper" )
                    {
                        Point coverPoint = meshPoints[39];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverLeftTopPointOfUpper" )
                    {
                        Point coverPoint = meshPoints[40];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverLeftBottomPointOfUpper" )
                    {
                        Point coverPoint = meshPoints[45];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverRightBottomPointOfUpper" )
                    {
                        Point coverPoint = meshPoints[46];
                        return coverPoint.ToString();
                    }
                }
                else if( meshPoints.Count == 20 )
                {
                    // 20 vertices is the box layout: lower cover corners at 5–8 and upper ones at
                    // 15–18, each in the order right-top, left-top, left-bottom, right-bottom.
                    if( prmName == "CoverRightTopPointOfLower" )
                    {
                        Point coverPoint = meshPoints[5];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverLeftTopPointOfLower" )
                    {
                        Point coverPoint = meshPoints[6];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverLeftBottomPointOfLower" )
                    {
                        Point coverPoint = meshPoints[7];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverRightBottomPointOfLower" )
                    {
                        Point coverPoint = meshPoints[8];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverRightTopPointOfUpper" )
                    {
                        Point coverPoint = meshPoints[15];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverLeftTopPointOfUpper" )
                    {
                        Point coverPoint = meshPoints[16];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverLeftBottomPointOfUpper" )
                    {
                        Point coverPoint = meshPoints[17];
                        return coverPoint.ToString();
                    }
                    else if( prmName == "CoverRightBottomPointOfUpper" )
                    {
                        Point coverPoint = meshPoints[18];
                        return coverPoint.ToString();
                    }
                }
            }
            else if( Type == PillarType.OType )
            {
                // O pillars build only the box layout, so the same 5–8 and 15–18 indices apply.
                if( prmName == "CoverRightTopPointOfLower" )
                {
                    Point coverPoint = meshPoints[5];
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverLeftTopPointOfLower" )
                {
                    Point coverPoint = meshPoints[6];
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverLeftBottomPointOfLower" )
                {
                    Point coverPoint = meshPoints[7];
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverRightBottomPointOfLower" )
                {
                    Point coverPoint = meshPoints[8];
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverRightTopPointOfUpper" )
                {
                    Point coverPoint = meshPoints[15];
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverLeftTopPointOfUpper" )
                {
                    Point coverPoint = meshPoints[16];
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverLeftBottomPointOfUpper" )
                {
                    Point coverPoint = meshPoints[17];
                    return coverPoint.ToString();
                }
                else if( prmName == "CoverRightBottomPointOfUpper" )
                {
                    Point coverPoint = meshPoints[18];
                    return coverPoint.ToString();
                }
            }

            // Unknown names, and H meshes with any other vertex count, end here with an empty
            // string.
            GC.KeepAlive( this );
            return "";
        }






    }
}
