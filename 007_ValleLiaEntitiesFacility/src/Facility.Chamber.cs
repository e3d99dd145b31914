/*
 * Answers geometry and layout questions for a box-shaped duct part, such as a chamber, duct box or
 * connecting duct, and manages its chained connection items. Face selection, panel sizing, neck
 * connection and point snapping all work from the box returned by GetConnectableBox, one of its
 * six planes, and the Vector, YVector and Normal axes. New connections get negative item numbers
 * from GetNewChainedItemNo, and AdjustConnectPoint only moves items with negative numbers, so
 * these two methods must stay in step. Size changes edit WidthSize, HeightSize or DepthSize
 * directly, and the container refresh only runs after at least one change succeeds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using Math = System.Math;
namespace ValleLia.Entities.Facility
{
    public partial class Chamber : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IModifyOnAxis
    {
        /// <summary>
        ///     取出口に接続している吹出口を取得する
        /// </summary>
        /// <returns></returns>
        public DbEntity GetConnectedDiffuser( )
        {
            // Returns the first entry that GetConnectedDiffusers yields and stops there, or null
            // when it yields nothing.
            foreach( DbEntity entity in GetConnectedDiffusers( )) return entity;
            return null;
        }

        /// <summary>
        ///     インサレーションタイプがOldならtrueを返す
        /// </summary>
        /// <returns></returns>
        [ return : MarshalAs( UnmanagedType.U1 ) ]
        public bool IsOldInsulationType( )
        {
            // The count check runs first so that get_Data(9) is only read when index 9 exists.
            // Data with nine or fewer entries counts as the old layout, and so does an explicit
            // None at index 9.
            return Data.Count <= 9 || ( InsulationTypes ) get_Data( 9 ) == InsulationTypes.None;
        }

        /// <summary>
        ///     板金の面積を取得する
        /// </summary>
        /// <param name="panelVector"></param>
        /// <returns></returns>
        public double GetPanelArea( Point panelVector )
        {
            // Each panel axis is tested in turn and the first parallel one wins. The area is the
            // product of the two box sizes that lie across that axis. A vector that is parallel to
            // none of the three axes gives 0.
            if( Normal.IsParallel( panelVector ) )
            {
                return WidthSize * HeightSize;
            }

            if( Vector.IsParallel( panelVector ) )
            {
                return HeightSize * DepthSize;
            }

            if( YVector.IsParallel( panelVector ) )
            {
                return WidthSize * DepthSize;
            }

            return 0;
        }

        /// <summary>
        ///     板金の寸法テキストを取得する
        /// </summary>
        /// <param name="panelVector"></param>
        /// <param name="isConnectingDuctBox"></param>
        /// <returns></returns>
        public string GetPanelSizeText( Point panelVector, [ MarshalAs( UnmanagedType.U1 ) ]
                                        bool isConnectingDuctBox )
        {
            // GetPanelSize fills d1 and d2 as width and height. The same axis test then picks the
            // suffix letters. For example, a panel facing Normal with HeightSize 400 and WidthSize
            // 500 gives "400W×500L". An unmatched vector gives an empty string.
            double d2 = 0.0;
            double d1 = 0.0;
            if( !GetPanelSize( panelVector, isConnectingDuctBox, ref d1, ref d2 ) )
            {
                return "";
            }

            if( Normal.IsParallel( panelVector ) )
            {
                return $"{d1}W×{d2}L";
            }

            if( Vector.IsParallel( panelVector ) )
            {
                return $"{d1}W×{d2}H";
            }

            if( YVector.IsParallel( panelVector ) )
            {
                return $"{d1}L×{d2}H";
            }

            return "";
        }

        /// <summary>
        ///     板金の寸法を取得する
        /// </summary>
        /// <param name="panelVector"></param>
        /// <param name="isConnectingDuctBox"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// <returns></returns>
        [ return : MarshalAs( UnmanagedType.U1 ) ]
        public bool GetPanelSize( Point panelVector, [ MarshalAs( UnmanagedType.U1 ) ]
                                  bool isConnectingDuctBox, ref
                                  double w, ref
                                  double h )
        {
            // On the Normal face, the width is HeightSize. The second size switches to WidthSize2
            // only when the part is a connecting duct and the caller asks for the duct-box size.
            // The product therefore matches GetPanelArea except in that connecting-duct case.
            if( Normal.IsParallel( panelVector ) )
            {
                w = HeightSize;
                if( IsConnectingDuct( )
                    && isConnectingDuctBox )
                {
                    h = WidthSize2;
                }
                else
                {
                    h = WidthSize;
                }

                return true;
            }

            if( Vector.IsParallel( panelVector ) )
            {
                w = HeightSize;
                h = DepthSize;
                return true;
            }

            // On the YVector face, the same connecting-duct switch applies to the width, and
            // DepthSize is the height. If the vector is parallel to none of the three axes, the
            // method returns false and leaves w and h as they were.
            if( YVector.IsParallel( panelVector ) )
            {
                if( IsConnectingDuct( )
                    && isConnectingDuctBox )
                {
                    w = WidthSize2;
                }
                else
                {
                    w = WidthSize;
                }

                h = DepthSize;
                return true;
            }

            return false;
        }

        public short GetNewChainedItemNo( )
        {
            // Numbers start at -1 and count down until one is not a key in items, with no more
            // than items.Count steps. For example, with keys 1, -1 and -2, it checks -1 and then
            // -2 and returns -3. An empty items gives -1 at once.
            var itemNo = -1;
            var tryCount = 0;
            if( 0 < items.Count )
            {
                while( items.ContainsKey( ( short ) itemNo ) )
                {
                    --itemNo;
                    if( ++tryCount >= items.Count )
                    {
                        break;
                    }
                }
            }

            return ( short ) itemNo;
        }

        public ChainedItem GetRectangleToChainedItem( Point point, Point vector )
        {
            // The trailing flags true and false go to GetChainedItemChamber for this lookup.
            // CheckChainedItem passes different flags.
            var connectableBox = GetConnectableBox( vector );
            Rectangle onPlaneRectangle = default( Rectangle );
            var chainedItemChamber = GetChainedItemChamber( connectableBox, point, vector, ref
                onPlaneRectangle, true, false );
            if( chainedItemChamber != null )
            {
                // For items that do not point straight up, the item's normal is turned to
                // whichever of Normal or YVector has the larger Z component. It is then flipped so
                // that its Z is never negative.
                if( !chainedItemChamber.Vector.IsParallel( Point.ZVector ) )
                {
                    if( chainedItemChamber.Normal.Z < chainedItemChamber.YVector.Z )
                    {
                        chainedItemChamber.Normal = chainedItemChamber.YVector;
                    }

                    if( chainedItemChamber.Normal.Z < 0 )
                    {
                        var point1 = -chainedItemChamber.Normal;
                        chainedItemChamber.Normal = point1;
                    }
                }

                // The category is set to a fixed rectangular-duct string. The width and height of
                // the rectangle found on the plane are swapped when the item's normal runs along
                // that rectangle's Vector.
                chainedItemChamber.Size.Category = "矩形ダクト系";
                if( chainedItemChamber.Normal.IsParallel( onPlaneRectangle.Vector ) )
                {
                    chainedItemChamber.Size.W = onPlaneRectangle.Height;
                    chainedItemChamber.Size.H = onPlaneRectangle.Width;
                }
                else
                {
                    chainedItemChamber.Size.W = onPlaneRectangle.Width;
                    chainedItemChamber.Size.H = onPlaneRectangle.Height;
                }
            }

            return chainedItemChamber;
        }

        [ return : MarshalAs( UnmanagedType.U1 ) ]
        public bool IsHeightOut( double z )
        {
            // The vertical line runs through the box center and spans the box's extent in Z. If z
            // is near either end, the result is false. Otherwise the result is true only when both
            // ends lie strictly above z or both lie below it. A z between the ends counts as not
            // out.
            var zVectorCenterLine = GetZVectorCenterLine( );
            var z1 = zVectorCenterLine.S.Z;
            if( !Calc.IsNearValue( z1, z ) )
            {
                var z2 = zVectorCenterLine.E.Z;
                if( !Calc.IsNearValue( z2, z ) )
                {
                    if( z1 > z && z2 > z )
                    {
                        return true;
                    }

                    if( z1 < z && z2 < z )
                    {
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }

        public void ReverseChainedItem( ReverseArg arg, RotateArg ToPaper, RotateArg
                                        ToModel )
        {
            // The alignment info is rotated into paper space, mirrored, and then rotated back to
            // model space. The chained items later follow the same sequence.
            var panelAlignmentInfo = PartsAlignmentInfo;
            panelAlignmentInfo.Vector *= ToPaper.RotateMatrix;
            panelAlignmentInfo.Normal *= ToPaper.RotateMatrix;
            var result = Matrix.Identity;
            // Each requested axis recomputes the matrix with all three flags, so the last branch
            // taken decides the final matrix. Each branch also toggles ReverseX on the local
            // alignment info.
            if( arg.ReverseX )
            {
                panelAlignmentInfo.ReverseX = !panelAlignmentInfo.ReverseX;
                var yVector = panelAlignmentInfo.YVector;
                result = panelAlignmentInfo.GetReverseMatrix( yVector,
                                                              panelAlignmentInfo.Normal,
                                                              arg.ReverseX, arg.ReverseY,
                                                              arg.ReverseZ );
            }

            if( arg.ReverseY )
            {
                panelAlignmentInfo.ReverseX = !panelAlignmentInfo.ReverseX;
                var yVector = panelAlignmentInfo.YVector;
                result = panelAlignmentInfo.GetReverseMatrix( yVector,
                                                              panelAlignmentInfo.Normal,
                                                              arg.ReverseX, arg.ReverseY,
                                                              arg.ReverseZ );
            }

            if( arg.ReverseZ )
            {
                panelAlignmentInfo.ReverseX = !panelAlignmentInfo.ReverseX;
                var yVector = panelAlignmentInfo.YVector;
                result = panelAlignmentInfo.GetReverseMatrix( yVector,
                                                              panelAlignmentInfo.Normal,
                                                              arg.ReverseX, arg.ReverseY,
                                                              arg.ReverseZ );
            }

            panelAlignmentInfo.Vector *= result;
            panelAlignmentInfo.Normal *= result;
            panelAlignmentInfo.Vector *= ToModel.RotateMatrix;
            panelAlignmentInfo.Normal *= ToModel.RotateMatrix;
            var isSameDirection = false;
            // Items are only rebuilt when the mirrored normal is exactly opposite the current
            // Normal. The mirrored Vector must also still run along Vector. If it runs along
            // YVector instead, the cross section must be square, with WidthSize equal to
            // HeightSize, so that the swapped axes still fit.
            if( Normal.IsParallel( panelAlignmentInfo.Normal, ref isSameDirection )
                && !isSameDirection )
            {
                var vector = Vector;
                if( !vector.IsParallel( panelAlignmentInfo.Vector ) )
                {
                    vector = Vector;
                    if( !vector.IsParallel( panelAlignmentInfo.YVector ) )
                    {
                        return;
                    }

                    if( WidthSize != HeightSize )
                    {
                        return;
                    }
                }

                if( ChainedItems != null )
                {
                    // Backup runs before items is replaced. The clone is moved so that BasePoint
                    // sits at the origin, then rotated to paper, mirrored and rotated back. It is
                    // then moved back by BasePoint, so that the mirror happens about the part's
                    // own base point.
                    Backup( );
                    var chainedItems = ChainedItems.Clone( );
                    var moveVector = -BasePoint;
                    chainedItems.Move( moveVector );
                    chainedItems.Rotate( ToPaper.RotateMatrix );
                    chainedItems.Reverse( arg.ReverseX, arg.ReverseY, arg.ReverseZ );
                    chainedItems.Rotate( ToModel.RotateMatrix );
                    var basePoint = BasePoint;
                    chainedItems.Move( basePoint );
                    items = chainedItems;
                }
            }
        }

        public Point GetSymbolAddPoint( Point basePoint, Point vector,
                                        IDrawingSurface            drawingSurface )
        {
            // The offset length is the paper length along the vector times the per-direction
            // single scale and SingleScale. For example, a length of 10 with factors 2 and 1 gives
            // 20. In single paper mode the offset is further scaled by the view-scale ratio
            // divided by the surface's TransformScale.
            var paperSingleLength = GetPaperSingleLength( vector, 0.0 );
            paperSingleLength *= get_SingleScaleV( vector ) * SingleScale;
            if( SinglePaperMode )
            {
                paperSingleLength = GetSymbolRatioByViewScaleV( drawingSurface, vector )
                                    / drawingSurface.TransformScale * paperSingleLength;
            }

            var point = vector * paperSingleLength;
            return basePoint + point;
        }

        [ return : MarshalAs( UnmanagedType.U1 ) ]
        public bool CheckChainedItem( Point point, Point vector )
        {
            // For cardboard duct boxes and chambers, the box is first shrunk by twice the duct
            // thickness in the two dimensions across the connection direction. For example, a
            // thickness of 10 takes 20 off each. Only the inner space then counts.
            var connectableBox = GetConnectableBox( vector );
            if( IsCardboardDuctBox( ) || IsCardboardChamber( ) )
            {
                var wallAllowance = GetDuctThickness( ) * 2.0;
                if( connectableBox.Vector.IsParallel( vector ) )
                {
                    connectableBox.Height -= wallAllowance;
                    connectableBox.Depth -= wallAllowance;
                }
                else
                {
                    var yVector = connectableBox.YVector;
                    if( yVector.IsParallel( vector ) )
                    {
                        connectableBox.Width -= wallAllowance;
                        connectableBox.Depth -= wallAllowance;
                    }
                    else
                    {
                        var normal = connectableBox.Normal;
                        if( normal.IsParallel( vector ) )
                        {
                            connectableBox.Width -= wallAllowance;
                            connectableBox.Height -= wallAllowance;
                        }
                    }
                }
            }

            ChainedItem chainedItemChamber;
            var onPlaneRectangle = default( Rectangle );
            // The last flag to GetChainedItemChamber becomes true only in this case: hidden-plane
            // single display in a plan-facing viewport, with a diffuser connected, for a vector
            // that is not along Normal. The result only matters as found or not found.
            if( HidePlaneSingle
                && IsSingle( CurrentViewportID )
                && GetConnectedDiffuser( ) != null
                && CurrentViewport != null
                && CurrentViewport.Normal.IsParallel( Point.ZVector )
                && !Normal.IsParallel( vector ) )
            {
                chainedItemChamber = GetChainedItemChamber( connectableBox, point,
                                                            vector, ref
                                                                onPlaneRectangle,
                                                            false, true );
            }
            else
            {
                chainedItemChamber = GetChainedItemChamber( connectableBox, point, vector, ref
                                                                onPlaneRectangle, false,
                                                            false );
            }

            return chainedItemChamber != null;
        }

        [ return : MarshalAs( UnmanagedType.U1 ) ]
        public bool GetOrthogonalCrossPoint( Point point, Point vector,
                                             ref
                                             Point onRectanglePoint )
        {
            var connectableBox = GetConnectableBox( vector );
            var onPlaneRectangle = default( Rectangle );
            var res = false;
            var planeIndex = 0;
            // All six planes are checked, and the last one whose normal faces against the vector
            // is kept. If none faces that way, the method returns false.
            do
            {
                var oppositeVector = -vector;
                var same = connectableBox.get_Plane( planeIndex );
                if( same.Normal.IsSameDirection( oppositeVector ) )
                {
                    onPlaneRectangle = connectableBox.get_Plane( planeIndex );
                    res = true;
                }

                ++planeIndex;
            }
            while( planeIndex < 6 );

            if( !res )
            {
                return false;
            }

            // The point is projected along the vector onto the chosen face. onRectanglePoint is
            // written even when the method then returns false.
            point = Plane.Project( onPlaneRectangle.Center, onPlaneRectangle.Normal, point,
                                   vector );
            onRectanglePoint = point;
            // Besides a point inside the face, a point also counts when its projection onto the
            // face's width edge line, or onto its height edge line, falls within that segment.
            if( onPlaneRectangle.Contains3D( onRectanglePoint )
                == Rectangle.ContainsRes.Inside )
            {
                return true;
            }

            var widthLine = onPlaneRectangle.WidthLine;
            var point2 = widthLine.Project( onRectanglePoint );
            var widthLine2 = onPlaneRectangle.WidthLine;
            if( widthLine2.IsOnLine( point2 ) )
            {
                return true;
            }

            var heightLine = onPlaneRectangle.HeightLine;
            point2 = heightLine.Project( onRectanglePoint );
            var heightLine2 = onPlaneRectangle.HeightLine;
            if( heightLine2.IsOnLine( point2 ) )
            {
                return true;
            }

            return false;
        }

        public void AdjustConnectPoint( int no, Point point, Point vector )
        {
            // Only negative item numbers, as made by GetNewChainedItemNo, are adjusted. The method
            // also returns early when no item exists or the item already sits at the point.
            if( no >= 0 )
            {
                return;
            }

            var chainedItem = GetChainedItem( ( short ) no );
            if( chainedItem == null )
            {
                return;
            }

            if( chainedItem.Point.IsNear( point ) )
            {
                return;
            }

            var connectableBox = GetConnectableBox( );
            var point2 = default( Point );
            var point3 = default( Point );
            var isInit = false;
            // On notched parts, the plane is replaced by the notched-face version. Only faces
            // whose normal is perpendicular to the vector are candidates. The point must also be
            // off the face plane, as judged by Point.Valvavan of the normal and the offset not
            // being below 0.001.
            for( var planeIndex = 0; planeIndex < 6; ++planeIndex )
            {
                var same = connectableBox.get_Plane( planeIndex );
                if( IsNotch )
                {
                    same = GetPlane_BoxChamberWithNotch( planeIndex );
                }

                if( same.Normal.IsVertical( vector ) )
                {
                    var point4 = same.Project( point );
                    var point5 = point - point4;
                    if( !( Point.Valvavan( same.Normal, point5 ) < 0.001 ) )
                    {
                        var line = default( Line );
                        // The edge used is the face's height line when the face's Vector runs
                        // along the requested vector, or its width line when YVector does. Faces
                        // matching neither are skipped.
                        if( same.Vector.IsParallel( vector ) )
                        {
                            line = same.HeightLine;
                        }
                        else
                        {
                            var yVector = same.YVector;
                            if( !yVector.IsParallel( vector ) )
                            {
                                continue;
                            }

                            line = same.WidthLine;
                        }

                        var point6 = line.Project( point );
                        if( line.IsOnLine( point6 ) )
                        {
                            // Among the candidate edges, the projected point nearest to the input
                            // point wins. The item then takes that point and the face's normal as
                            // its new position and direction.
                            if( isInit )
                            {
                                if( point6.Distance( point ) < point2.Distance( point ) )
                                {
                                    point2 = point6;
                                    point3 = same.Normal;
                                }
                            }
                            else
                            {
                                point2 = point6;
                                point3 = same.Normal;
                                isInit = true;
                            }
                        }
                    }
                }
            }

            if( !isInit )
            {
                return;
            }

            chainedItem.Point = point2;
            chainedItem.Vector = point3;
            // If the item's normal now coincides with its new direction, the input vector becomes
            // the normal, so that the two never stay parallel.
            if( chainedItem.Normal.IsParallel( chainedItem.Vector ) )
            {
                chainedItem.Normal = vector;
            }

            UpdateChainedItem( chainedItem );
        }

        /// <summary>
        ///     ネック接続可能なChainedItemを作り出す
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        public ChainedItem GetChainedItemByNeck( Rectangle rectangle, [ MarshalAs(
                UnmanagedType.U1 ) ]
                                                 bool isNear )
        {
            // Only duct boxes, chambers and connecting ducts take neck connections. Other kinds
            // get null.
            if( !IsDuctBox( ) && !IsChamber( ) && !IsConnectingDuct( ) )
            {
                return null;
            }

            var chainedItem = GetChainedItem( 1 );
            var connectableBox = GetConnectableBox( );
            // The search takes the first face whose normal matches the neck's normal. When chained
            // item 1 exists, a matching face whose normal points the same way as that item's
            // vector is skipped. If no face is found after all six, the result is null.
            var planeIndex = 0;
            while( true )
            {
                var same2 = connectableBox.get_Plane( planeIndex );
                if( same2.Normal.IsSameDirection( rectangle.Normal ) )
                {
                    if( chainedItem == null )
                    {
                        break;
                    }

                    var same = connectableBox.get_Plane( planeIndex );
                    if( !same.Normal.IsSameDirection( chainedItem.Vector ) )
                    {
                        break;
                    }
                }

                ++planeIndex;
                if( planeIndex >= 6 )
                {
                    return null;
                }
            }

            var same3 = connectableBox.get_Plane( planeIndex );
            if( IsNotch )
            {
                same3 = GetPlane_BoxChamberWithNotch( planeIndex );
            }

            // With isNear, the neck center must lie within 0.01 of its projection onto the face.
            // Otherwise the neck is rejected.
            if( isNear )
            {
                var near = same3.PlaneProject( rectangle.Center );
                if( !rectangle.Center.IsNear( near, 0.01 ) )
                {
                    return null;
                }
            }

            var vertexes = new PointArray( );
            var neckRadius = 0.0;
            // A rectangle with zero height stands for a round neck whose diameter is Width. The
            // neck is kept if its center is within the radius of the face center or of any face
            // edge. It is also kept if the circle is not wholly outside the face.
            if( rectangle.Height == 0.0 )
            {
                var circle = default( Circle );
                circle.Center = rectangle.Center;
                circle.Normal = rectangle.Normal;
                circle.Vector = rectangle.Vector;
                circle.Radius = rectangle.Width * 0.5;
                var radius = circle.Radius;
                var res = rectangle.Center.Distance( same3.Center ) < radius;
                for( var j = 0; j < 4; ++j )
                {
                    if( res )
                    {
                        break;
                    }

                    var edge = same3.get_Edge( j );
                    if( rectangle.Center.Distance( edge ) < radius )
                    {
                        res = true;
                    }
                }

                if( !res && same3.Contains3D( circle ) == Rectangle.ContainsRes.Outside )
                {
                    return null;
                }

                vertexes.Add( rectangle.Center );
                // For a round neck, neckRadius is the radius passed to the notch-face test. It is 0 for
                // a rectangle.
                neckRadius = rectangle.Width * 0.5;
            }
            else
            {
                // A rectangular neck is rejected only when neither the neck nor the face overlaps
                // the other. The neck's edges then go into the notch test.
                if( rectangle.Contains3D( same3 ) == Rectangle.ContainsRes.Outside
                    && same3.Contains3D( rectangle ) == Rectangle.ContainsRes.Outside )
                {
                    return null;
                }

                vertexes.Add( rectangle.Edges );
            }

            if( !IsPointInsideTrapezoidalFace_BoxChamberWithNotch( same3, vertexes, neckRadius ) )
            {
                return null;
            }

            var chainedItem2 = new ChainedItem( );
            var point = same3.PlaneProject( rectangle.Center );
            chainedItem2.Point = point;
            chainedItem2.ConnectEnd = false;
            chainedItem2.ConnectTypeName = "";
            chainedItem2.InsertTypeName = "";
            chainedItem2.PipeTypeName = "";
            chainedItem2.Vector = rectangle.Normal;
            // The direction is decided by comparing the neck center with the point half the depth
            // along the box Normal from the box center. For example, with Depth 400 that point is
            // 200 along Normal. If the neck lies behind it along the neck normal, the item's
            // vector is flipped.
            var point2 = connectableBox.Normal * connectableBox.Depth * 0.5;
            var point3 = connectableBox.Center + point2;
            var point4 = rectangle.Center - point3;
            var normalOffset = point4.ComponentsOfVector( rectangle.Normal );
            if( normalOffset < 0.0 )
            {
                var point5 = -rectangle.Normal;
                chainedItem2.Vector = point5;
            }

            var point6 = chainedItem2.Vector.Vertical( );
            chainedItem2.Normal = point6;
            SetChainedItemLength( chainedItem2 );
            return chainedItem2;
        }

        public ChainedItem GetChainedItemByNeck( Rectangle rectangle )
        {
            return GetChainedItemByNeck( rectangle, false );
        }

        [ return : MarshalAs( UnmanagedType.U1 ) ]
        public bool IsConnectableByNeck( Rectangle rectangle, [ MarshalAs( UnmanagedType.U1 ) ]
                                         bool isNear )
        {
            // This is true exactly when GetChainedItemByNeck would build an item for the same
            // rectangle and isNear.
            return GetChainedItemByNeck( rectangle, isNear ) != null;
        }

        public short FindAndCreateChainedItemByNeck( Rectangle rectangle, [ MarshalAs(
                UnmanagedType.U1 ) ]
                                                     bool isNear )
        {
            // In single-paper plan mode, an existing extend item is reused instead of a new one.
            // It is only reused when its number is positive, and it is then renumbered with a
            // fresh negative number and its purpose name is cleared. The method returns 0 when
            // nothing is created.
            if( SinglePaperMode && Application.PlanMode && CurrentViewport != null
                && IsSingle( CurrentViewport.ViewportID ) )
            {
                var extendChainedItem = GetExtendChainedItem( rectangle.Center,
                                                              rectangle.Normal );
                if( extendChainedItem != null && extendChainedItem.No > 0 )
                {
                    extendChainedItem.No = GetNewChainedItemNo( );
                    extendChainedItem.PurposeName = "";
                    UpdateChainedItem( extendChainedItem );
                    return extendChainedItem.No;
                }

                return 0;
            }

            var chainedItemByNeck = GetChainedItemByNeck( rectangle, isNear );
            if( chainedItemByNeck != null )
            {
                chainedItemByNeck.No = GetNewChainedItemNo( );
                UpdateChainedItem( chainedItemByNeck );
                return chainedItemByNeck.No;
            }

            return 0;
        }

        public short FindAndCreateChainedItemByNeck( Rectangle rectangle )
        {
            return FindAndCreateChainedItemByNeck( rectangle, false );
        }

        public void ChangeBoxSizeWidthReplacePointContainer( Point vector0, double addSize0,
                                                             Point                vector1,
                                                             double               addSize1 )
        {
            // Both resizes always run, because the second call is placed before the || and is
            // never skipped. The container's points are refreshed for this entity only if either
            // call changed a size.
            var firstChanged = false;
            if( ChangeBoxSize( vector0, addSize0 ) )
            {
                firstChanged = true;
            }

            var wasChanged = firstChanged;
            if( ChangeBoxSize( vector1, addSize1 ) || wasChanged )
            {
                var container = GetContainer( );
                if( container != null )
                {
                    var dbEntities = new DbEntities( ) { this };
                    container.ReplacePointContainer( dbEntities,
                                                     ContainerNode.WorkFlag.Container,
                                                     true, false, true, true );
                }
            }
        }

        [ return : MarshalAs( UnmanagedType.U1 ) ]
        public bool ChangeBoxSize( Point vector, double addSize )
        {
            // A near-zero change returns false without touching any size. A vector that is
            // parallel to none of the axes also returns false.
            if( Calc.IsNearZero( addSize ) )
            {
                return false;
            }

            // Vector grows WidthSize, and also WidthSize2 on connecting ducts so that both stay in
            // step. YVector grows HeightSize.
            if( Vector.IsParallel( vector ) )
            {
                WidthSize += addSize;
                if( IsConnectingDuct( ) )
                {
                    WidthSize2 += addSize;
                }

                return true;
            }

            if( YVector.IsParallel( vector ) )
            {
                HeightSize += addSize;
                return true;
            }

            if( Normal.IsParallel( vector ) )
            {
                DepthSize += addSize;
                // Example: adding 100 along the normal makes DepthSize 100 larger and shifts
                // BasePoint by half of that, 50, against the normal.
                var point = -( Normal * addSize * 0.5 );
                BasePoint += point;
                return true;
            }

            return false;
        }

        /// <summary>
        ///     高さを基準にするRectangleの取得
        /// </summary>
        /// <param name="box"></param>
        /// <param name="alignmentHeight"></param>
        /// <returns></returns>
        private Rectangle GetAlignmentHeightRectangle( Box box,
                                                       SpotCreateAlignmentHeights
                                                           alignmentHeight )
        {
            // The face with the lowest center Z is chosen. On equal heights, the earlier index is
            // kept because of the <= test.
            var rectangle = box.get_Plane( 0 );
            var lowestPlane = 0;
            for( var i = 1; i < 6; ++i )
            {
                var planeCenter = box.get_PlaneCenter( i );
                if( rectangle.Center.Z <= planeCenter.Z )
                {
                    continue;
                }

                rectangle = box.get_Plane( i );
                lowestPlane = i;
            }

            // CenterMediam moves the lowest face's center to the box center point. None moves it
            // to the center of the opposite face, with faces paired 0 with 1, 2 with 4 and 3 with
            // 5. Any other value returns the lowest face unchanged.
            if( alignmentHeight == SpotCreateAlignmentHeights.CenterMediam )
            {
                var centerPoint = GetCenterPoint( box );
                rectangle.Center = centerPoint;
            }
            else if( alignmentHeight == SpotCreateAlignmentHeights.None )
            {
                var oppositePlane = 1;
                if( lowestPlane == 1 )
                {
                    oppositePlane = 0;
                }
                else if( lowestPlane == 2 )
                {
                    oppositePlane = 4;
                }
                else if( lowestPlane == 3 )
                {
                    oppositePlane = 5;
                }
                else if( lowestPlane == 4 )
                {
                    oppositePlane = 2;
                }
                else if( lowestPlane == 5 )
                {
                    oppositePlane = 3;
                }

                var rectangle2 = box.get_Plane( oppositePlane );
                rectangle.Center = rectangle2.Center;
            }

            return rectangle;
        }

        private Rectangle GetAlignmentHeightRectangle( SpotCreateAlignmentHeights
                                                           alignmentHeight )
        {
            var connectableBox = GetConnectableBox( );
            return GetAlignmentHeightRectangle( connectableBox, alignmentHeight );
        }

        /// <summary>
        ///     角ダクトのZ方向幅と同じ中心を通るLineを取得する
        /// </summary>
        /// <returns></returns>
        private Line GetZVectorCenterLine( )
        {
            var d = GetConnectableBox( );
            var line = default( Line );
            var centerPoint = GetCenterPoint( d );
            line.S = centerPoint;
            line.E = line.S;
            double halfExtent;
            // The half extent comes from whichever box axis is vertical. When none is vertical, it
            // comes from the first of Normal or Vector with a positive Z component, and otherwise
            // from Height. For example, a center at Z 1000 with Height 400 gives ends at 800 and
            // 1200.
            if( d.Vector.IsParallel( Point.ZVector ) )
            {
                halfExtent = d.Width * 0.5;
            }
            else if( d.YVector.IsParallel( Point.ZVector ) )
            {
                halfExtent = d.Height * 0.5;
            }
            else if( d.Normal.ComponentsOfVector( Point.ZVector ) > 0.0 )
            {
                halfExtent = d.Depth * 0.5;
            }
            else if( d.Vector.ComponentsOfVector( Point.ZVector ) > 0.0 )
            {
                halfExtent = d.Width * 0.5;
            }
            else
            {
                halfExtent = d.Height * 0.5;
            }

            line.S.Z -= halfExtent;
            line.E.Z += halfExtent;
            return line;
        }

        /// <summary>
        ///     各インスタンスごとのデータ配列を作成する
        /// </summary>
        /// <returns></returns>
        private List<object> GetInitializeData( )
        {
            // The kind checks run in order and the first match decides the defaults. Metal duct
            // boxes and metal chambers get different non-zero values than the other kinds. Every
            // other kind, including unmatched ones, gets the same all-zero tail.
            if( IsMetalDuctBox( ) )
            {
                var list = GetDataList( 500.0, 500.0, 400.0, true, false, 50.0, 1, "", true,
                                        InsulationTypes.Inside, 0.0, false, 0, 0, 100.0,
                                        250.0 );
                return list;
            }

            if( IsCardboardDuctBox( ) )
            {
                var list = GetDataList( 500.0, 500.0, 400.0, false, false, 0.0, 1, "", true,
                                        InsulationTypes.Inside, 0.0, false, 0, 0, 0.0,
                                        0.0 );
                return list;
            }

            if( IsElBox( ) )
            {
                var list = GetDataList( 500.0, 500.0, 400.0, false, false, 0.0, 1, "", true,
                                        InsulationTypes.Inside, 0.0, false, 0, 0, 0.0,
                                        0.0 );
                return list;
            }

            if( IsMetalChamber( ) )
            {
                var list = GetDataList( 500.0, 500.0, 400.0, true, false, 50.0, 1, "", true,
                                        InsulationTypes.Inside, 0.0, false, 0, 0, 200.0,
                                        400.0 );
                return list;
            }

            if( IsCardboardChamber( ) )
            {
                var list = GetDataList( 500.0, 500.0, 400.0, false, false, 0.0, 1, "", true,
                                        InsulationTypes.Inside, 0.0, false, 0, 0, 0.0,
                                        0.0 );
                return list;
            }

            if( IsConnectingDuct( ) )
            {
                var list = GetDataList( 500.0, 500.0, 400.0, false, false, 0.0, 1, "", true,
                                        InsulationTypes.Inside, 0.0, false, 0, 0, 0.0,
                                        0.0 );
                return list;
            }

            return GetDataList( 500.0, 500.0, 400.0, false, false, 0.0, 1, "", true,
                                InsulationTypes.Inside, 0.0, false, 0, 0, 0.0, 0.0 );
        }
    }
}
