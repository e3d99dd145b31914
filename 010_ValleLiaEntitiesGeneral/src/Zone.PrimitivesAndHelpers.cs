/*
 * Keeps a zone's outline and its related records consistent, and turns the outline into drawable
 * geometry. Vertex cleanup removes duplicate and collinear points next to an edited vertex and
 * keeps the caller's index pointing at the same vertex. Database sync writes the zone's range,
 * area and names into the drawing zone record and into the caches of linked smoke exhaust areas.
 * Primitive building either returns the plain outline, or cuts openings out of it and can extrude
 * each region into a solid between two horizontal planes. The revisedPoints2D field is shared
 * state: BeginRevisedPoints2DBuffering fills it, GetRevisedPoints2D returns it while set, and
 * EndRevisedPoints2DBuffering clears it, so edits made in between are not seen by readers.
 */
namespace ValleLia.Entities.General {
    using System;
    using System.Collections.Generic;

    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using static ValleLia.Application;
    using ValleLia.Tools;
    using ValleLia.Databases;
    using ValleLia.Shading;

    /// <summary>ゾーンの要素へのアクセスを提供します。</summary>
    public partial class Zone : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, 
        IModifyOnAxis, IDeleteRange, IBaseFloorName, IRouteInfomation, IZone, IOpeningEdit {

        /// <summary>指定した点の次の線を修正します。</summary>
        public void ChangeNextEdgeLine(ref int index) {

            // The two vertices after index are checked first; the preceding pair is checked
            // afterwards, using the list as already shortened. Each DeletePoint before index moves
            // index down by one, so it still names the same vertex when the method returns.
            int index2 = this.CorrectIndex(index + 1);
            int index3 = CorrectIndex(index2 + 1);
            // Two coincident vertices are removed together only if the edge into them runs
            // parallel to the edge leaving them, so the whole run becomes one straight edge.
            if(this.Vertex[index2].IsNear(this.Vertex[index3])) {
                if((this.Vertex[index] - this.Vertex[index2]).Implicit().IsParallel((this.Vertex[index3] - this.Vertex[this.CorrectIndex(index3 + 1)]).Implicit())) {
                    // The higher position is deleted first so the lower one still holds. For
                    // example, with index=5, index2=6 and index3=7, vertex 7 goes, then 6, and
                    // index stays 5. The else branch covers index3 below index2.
                    if(index2 < index3) {
                        this.DeletePoint(index3);
                        // The comparison uses the original index3, which is still valid because
                        // only positions above it have shifted.
                        if(index > index3) {
                            index = index - 1;
                        }
                        this.DeletePoint(index2);
                        if(index > index2) {
                            index = index - 1;
                        }
                    }
                    else {
                        this.DeletePoint(index2);
                        if(index > index2) {
                            index = index - 1;
                        }
                        this.DeletePoint(index3);
                        if(index > index3) {
                            index = index - 1;
                        }
                    }
                }
            }
            else {
                // When the next two vertices are distinct, index2 is dropped only if it is a
                // straight-through point between index and index3.
                if((this.Vertex[index] - this.Vertex[index2]).Implicit().IsParallel((this.Vertex[index2] - this.Vertex[index3]).Implicit())) {
                    this.DeletePoint(index2);
                    if(index > index2) {
                        index = index - 1;
                    }
                }
            }
            // Recomputed after the forward deletions, because index may have moved down and
            // vertices may have been removed.
            int index1 = this.CorrectIndex(index - 1);
            int index0 = this.CorrectIndex(index1 - 1);
            // Mirrors the forward case on the two vertices before index, with the edge tests
            // turned toward the earlier vertex.
            if(this.Vertex[index1].IsNear(Vertex[index0])) {
                if((this.Vertex[index1] - this.Vertex[index]).Implicit().IsParallel((this.Vertex[this.CorrectIndex(index0 - 1)] - this.Vertex[index0]).Implicit())) {
                    // Again the larger of index1 and index0 is removed first, so the smaller index
                    // stays valid for the second deletion.
                    if(index1 > index0) {
                        this.DeletePoint(index1);
                        if(index > index1) {
                            index = index - 1;
                        }
                        this.DeletePoint(index0);
                        if(index > index0) {
                            index = index - 1;
                        }
                    }
                    else {
                        this.DeletePoint(index0);
                        if(index > index0) {
                            index = index - 1;
                        }
                        this.DeletePoint(index1);
                        if(index > index1) {
                            index = index - 1;
                        }
                    }
                }
            }
            else {
                // index1 is removed when it lies on a straight line between index0 and index.
                if((this.Vertex[index1] - this.Vertex[index]).Implicit().IsParallel((this.Vertex[index0] - this.Vertex[index1]).Implicit())) {
                    this.DeletePoint(index1);
                    if(index > index1) {
                        index = index - 1;
                    }
                }
            }
        }
        /// <summary>
        /// Takes an uncached snapshot of the counterclockwise outline. GetRevisedPoints2D returns
        /// this snapshot until EndRevisedPoints2DBuffering is called, even if vertices change in
        /// between.
        /// </summary>
        public void BeginRevisedPoints2DBuffering() {
            this.revisedPoints2D = this.GetRevisedPoints2DNoCache();
        }
        /// <summary>
        /// Clearing the field makes later GetRevisedPoints2D calls recompute the outline from the
        /// current vertices.
        /// </summary>
        public void EndRevisedPoints2DBuffering() {
            this.revisedPoints2D = null;
        }
        public Box GetBoundingBoxByLongSideReference() {
            return this.primitive.GetBoundingBoxByLongSideReference();
        }

        #region   "パブリック メソッド"
        //* 視点の初期設定を行います。
        public void ResetCGPointOfView() {

            // Only room zones that have vertices get a viewpoint. The loop keeps the vertex with
            // the smallest X and breaks near-equal X ties by the smaller Y, despite the variable
            // name.
            if(this.IsRoom && this.Vertex != null) {
                this.Backup();
                ValleLia.Math.Point ptMax = this.Vertex[0].Implicit();
                for(int i = 1;i < this.VertexCount;i += 1) {
                    if(ptMax.X > this.Vertex[i].X) {
                        ptMax = this.Vertex[i].Implicit();
                    }
                    else if(Calc.IsNearValue(ptMax.X,this.Vertex[i].X)) {
                        if(ptMax.Y > this.Vertex[i].Y) {
                            ptMax = this.Vertex[i].Implicit();
                        }
                    }
                }
                // The viewpoint is offset 1000 in X and Y from that vertex and set 1500 above the
                // rounded base Z. For example, a vertex at (0,0) with base Z 0 gives
                // (1000,1000,1500).
                ptMax.X = ptMax.X + 1000;
                ptMax.Y = ptMax.Y + 1000;
                ptMax.Z = Calc.RoundEntity(this.BasePoint.Z) + 1500;

                this.CGPointOfView = ptMax;
                // Finds the vertex farthest from the viewpoint in plan. d starts at -1, so the
                // first vertex always replaces it.
                ValleLia.Math.Point ptpold = this.Vertex[0].Implicit();
                double d = -1;
                for(int i = 0; i < this.VertexCount; i += 1) {
                    ValleLia.Math.Point pt = this.Vertex[i].Implicit();
                    double dd = this.CGPointOfView.DistanceXY(pt);
                    if(d < dd) {
                        ptpold = this.Vertex[i].Implicit();
                        d = dd;
                    }
                }
                // The view direction is 90 minus the plan angle toward the farthest vertex,
                // normalized by Angle.Revise. The elevation is fixed at 90.
                ValleLia.Math.Point pts = ptpold - this.CGPointOfView;
                this.CGDirection = (float)(ValleLia.Math.Angle.Revise(90 - pts.AngleXY()));
                this.CGElevation = 90;
            }
        }
        /// <summary>データベースの室データの値を再設定します。</summary>
        public void ReNewZoneData() {

            // The record is looked up by ID. If none exists, one is created, filled and added;
            // otherwise the existing record gets the same fields.
            ValleLia.Drawing.Zone zd = this.Database.Zones.FindZone(this.ID);
            if(zd == null) {
                zd = new ValleLia.Drawing.Zone();
                zd.ID = this.ID;
                zd.ExternalID = this.ExternalID;
                zd.CategoryName = this.zoneCategory;
                zd.ZoneName = this.zoneName;
                zd.BaseFloorName = this.baseFloorName;
                zd.AreaSize = this.SpaceArea;
                this.Database.Zones.AddZone(zd);
            }
            else {
                zd.ID = this.ID;
                zd.ExternalID = this.ExternalID;
                zd.CategoryName = this.zoneCategory;
                zd.ZoneName = this.zoneName;
                zd.AreaSize = this.SpaceArea;
                zd.BaseFloorName = this.baseFloorName;
            }

            // The simple range comes from the primitive. For external zones it is moved by
            // ExternalBasePoint so it sits in the parent's coordinates.
            ValleLia.Drawing.Zone.Range rng = this.primitive.GetRange();
            zd.SimpleRange = rng;
            if(this.IsExternal) {
                ValleLia.Math.Point pnt = this.ExternalBasePoint;
                zd.SimpleRange.Move(pnt);
            }
            // Linked smoke exhaust areas are refreshed after the record has the new names and
            // area. Then the sort order and the zone cache are rebuilt, so readers of the database
            // see the new values.
            this.UpdateSmokeExhaustAreaBaseFloorName();
            this.UpdateSmokeExhaustAreaName();
            this.UpdateSmokeExhaustAreaSize();
            this.Database.UpdateDrawingZonesSortID(this.ID);
            this.Database.ResetCacheZones();
        }
        /// <summary>指定したゾーンからデータを取り込みます。</summary>
        public void ImportOpenings(Zone zone) {

            // A backup is taken only when the source zone has openings. Each opening is read
            // relative to the source zone's BasePoint.
            if(zone.ExistsOpening) {
                this.Backup();
                for(int i = 0;i < zone.openingList.Count();i += 1) {
                    // Circular openings are copied as a centre and radius, so they stay circles.
                    // All other openings are copied as their edge points.
                    if(zone.openingList.IsCircle(i)) {
                        ValleLia.Math.Circle circle = new ValleLia.Math.Circle();
                        ValleLia.Math.Point pntBse = zone.BasePoint;
                        zone.TryGetOpeningCircle(i,pntBse,ref circle);
                        this.AddOpening(circle.Center,circle.Radius);
                    }
                    else {
                        ValleLia.Math.Point pntBse = zone.BasePoint;
                        PointArray arry3 = zone.GetOpeningEdgePoints(i,pntBse);
                        this.AddOpening(arry3);
                    }
                }
                // After all openings are added, any opening contained in another is removed, so
                // imported copies that fall inside existing openings do not remain.
                this.openingList.RemoveContainsOpenings();
            }
        }
        /// <summary>外形の外側にある開口を削除します。</summary>
        public void RemoveOutsideOpenings() {

            if(this.ExistsOpening) {
                this.Backup();
                // The outline is placed in a polyface with the zone's base point, normal and
                // vector, so openings can be tested in the same plane coordinates.
                PointArray pntc = this.primitive.GetPoints(null);
                Polyface polyface2 = new Polyface();
                polyface2.Point = this.BasePoint;
                polyface2.Normal = this.Normal;
                polyface2.Vector = this.Vector;
                polyface2.SetPoints(pntc);

                // The loop runs backwards so that removing an opening does not shift the ones
                // still to be visited. Only a result of exactly Outer removes an opening, so
                // openings that overlap the outline are kept.
                for(int i = this.openingList.Count() - 1;i >= 0;i -= 1) {
                    Point2DArray openingPoints = this.openingList[i].GetClockwisePoints(null);
                    if(polyface2.Vertexs.Spatial(openingPoints) == SpatialResult.Outer) {
                        this.RemoveOpeningAt(i);
                    }
                }
            }
        }
        #endregion

        #region   "内部メソッド"
        /// <summary>
        /// With no surface, the global shading setting is used. In file mode a clone of the default
        /// is used and its epsilon is divided by the surface scale, so epsilon 1 at scale 100
        /// becomes 0.01. Otherwise the model setting for that scale is used.
        /// </summary>
        private DivideSetting GetDivideSetting(IDrawingSurface drawingSurface) {

            DivideSetting result;
            if(drawingSurface == null) {
                result = Application.ShadingSettings.DivideSetting;
            }
            else if(drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.CreateFileMode) {
                result = Calc.DefaultDivideSetting.Clone();
                ValleLia.Tools.ShadingSettings.SetDivideSetting(0,result);
                double epsilon = result.Epsilon;
                result.Epsilon = epsilon / drawingSurface.TransformScale;
            }
            else {
                result = Calc.GetModelDivideSetting(drawingSurface.TransformScale);
            }
            return result;
        }
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface,DivideSetting divideSetting,bool isPolyfaceSolidMode) {
            PrimitiveList result = new PrimitiveList();
            // Work is done on a clone of the primitive, and the stored primitive is used only as a
            // template.
            ValleLia.Primitives.Zone zone = (ValleLia.Primitives.Zone)this.primitive.Clone();

            // With openings, the outline is split into the regions left after the openings are cut
            // out, and each region becomes one primitive.
            if(this.ExistsOpening) {
                if(divideSetting == null) {
                    divideSetting = this.GetDivideSetting(drawingSurface);
                }
                var points = zone.GetPoints(divideSetting, drawingSurface);
                ValleLia.Math.Point normal = Vector;
                ValleLia.Math.Point vector = Normal;
                ValleLia.Math.Point point = BasePoint;
                Point2DArray outlinePoints = Polyface.CreateOpeningPoints(points,point,vector,normal);

                // Spike points are removed and the outline is turned counterclockwise before the
                // openings are cut from it.
                outlinePoints.RemovePricklePoint(true);
                if(outlinePoints.IsClockwise()) {
                    outlinePoints.Reverse();
                }
                var list = this.openingList.GetOpenedPoints2DArrayArray(outlinePoints,divideSetting,null);
                var polyface = new Polyface();
                polyface.Point = BasePoint;
                polyface.Normal = Normal;
                polyface.Vector = Vector;
                // One polyface is reused, and its vertices are overwritten with each region in
                // turn.
                foreach(Point2DArray array in list) {
                    polyface.Vertexs.Copy(array);
                    // In solid mode each region becomes a solid bounded by a Z-normal plane
                    // through the base point and a parallel plane raised by the primitive's depth.
                    if(isPolyfaceSolidMode) {
                        var solid = new ValleLia.Primitives.PolyfaceSolid();
                        solid.SetPolyface(polyface);
                        var planeLower = ValleLia.Math.Point.ZVector;
                        var lowerPlane = new Plane(polyface.Point,planeLower);
                        solid.PlaneOfLower = lowerPlane;
                        var planeUpper = ValleLia.Math.Point.ZVector;
                        var depthVect = ValleLia.Math.Point.ZVector * this.primitive.Depth;
                        var pointUpper = polyface.Point + depthVect;
                        var planeRight = new Plane(pointUpper,planeUpper);
                        solid.PlaneOfUpper = planeRight;
                        result.Add(solid);
                    }
                    else {
                        // Otherwise the region's points go into a fresh clone of the primitive,
                        // with the connection hidden and the in-entity mesh flag set.
                        var points3 = polyface.GetPoints();
                        var zone2 = (ValleLia.Primitives.Zone)this.primitive.Clone();
                        zone2.CopyVertexs(new Point2DArray(points3), null);
                        zone2.HL_NoneCrossLineMeshInEntity = true;
                        zone2.HideConnection = true;
                        result.Add(zone2);
                    }
                }
            }
            else if(isPolyfaceSolidMode) {
                if(divideSetting == null) {
                    divideSetting = this.GetDivideSetting(drawingSurface);
                }
                var points2 = zone.GetPoints(divideSetting, drawingSurface);
                ValleLia.Math.Point normal2 = this.Vector;
                ValleLia.Math.Point vector2 = this.Normal;
                ValleLia.Math.Point point2 = this.BasePoint;
                Point2DArray outlinePoints2 = Polyface.CreateOpeningPoints(points2,point2,vector2,normal2);
                outlinePoints2.RemovePricklePoint(true);
                if(outlinePoints2.IsClockwise()) {
                    outlinePoints2.Reverse();
                }
                var polyface = new Polyface();
                polyface.Point = BasePoint;
                polyface.Normal = Normal;
                polyface.Vector = Vector;
                polyface.Vertexs.Copy(outlinePoints2);
                var solid = new ValleLia.Primitives.PolyfaceSolid();
                solid.SetPolyface(polyface);
                var planeLower = ValleLia.Math.Point.ZVector;
                var lowerPlane = new Plane(polyface.Point,planeLower);
                solid.PlaneOfLower = lowerPlane;
                var planeUpper = ValleLia.Math.Point.ZVector;
                var depthVect = ValleLia.Math.Point.ZVector * this.Depth;
                var pointUpper = polyface.Point + depthVect;
                var planeRight = new Plane(pointUpper,planeUpper);
                solid.PlaneOfUpper = planeRight;
                result.Add(solid);
            }
            else {
                zone.HideConnection = false;
                result.Add(zone);
            }
            return result;
        }
        /// <summary>
        /// Resolves the divide setting from the surface and builds flat primitives.
        /// </summary>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface) {
            return this.GetPrimitives(drawingSurface,null,false);
        }
        //* 室用途名が設定されていない場合はグレー表示にします。
        private void UpdateCheckModeColor(ValleLia.Primitives.Zone zone) {
            // In zone or board territory check mode, only zones whose category differs from the
            // checked category are recoloured, and matching zones keep their colour. Outside those
            // modes the display check colour is always applied.
            if(this.CheckModeSetting.IsZoneCheckMode() || this.CheckModeSetting.IsBoardTerritoryCheckMode()) {
                if(this.ZoneCategory != this.CheckModeSetting.GetZoneCategory()) {
                    System.Drawing.Color clr = Application.SystemColors.CheckModeUnsetEntity;
                    zone.ZoneColor = clr;
                }
            }
            else {
                System.Drawing.Color clr = this.GetDisplayCheckColor();
                zone.ZoneColor = clr;
            }
        }
        //* 自身の内部にある直線を抽出してくる。
        private List<ValleLia.Math.Line> GetInsideLineXY(PointArray points,ValleLia.Math.Point s,ValleLia.Math.Point e,Point2DArray points2D) {
            List<ValleLia.Math.Line> result = new List<ValleLia.Math.Line>();
            // The inputs are cloned so that sorting and cleanup leave the caller's arrays
            // unchanged. The points are sorted along s→e, then s and e are added as the ends.
            points = points.Clone();
            ValleLia.Math.Point v = (e - s).UnitVector();
            points.Sort(v);
            points.Insert(0,s);
            points.Add(e);
            points.RemoveNearPointXY(false);
            points2D = points2D.Clone();
            points2D.RemoveContinueNearPoint(true);
            points2D.RemoveOnLinePoint(true);
            ValleLia.Math.Point? pointOld = null;
            // Each piece between neighbouring sorted points is kept when its midpoint is inside or
            // on the outline. For example, with cuts at x=0,2,5,10 where 2–5 lies outside, 0–2 and
            // 5–10 are returned.
            for(int i = 0;i < points.Count - 1;i += 1) {
                var point = points[i + 1];
                var pointBef = points[i];
                ValleLia.Math.Line line = new ValleLia.Math.Line(pointBef,point);
                var pointMidle = line.Middle;
                if(IsInSidePointXY(points2D,pointMidle)) {
                    if(pointOld != null) {
                        if(pointOld.Value.IsNearXY(line.S)) {
                            var line2 = result[result.Count - 1];
                            line2.E = line.E;
                            result[result.Count - 1] = line2;
                        }
                        else {
                            result.Add(line);
                        }
                    }
                    else {
                        result.Add(line);
                    }
                    pointOld = line.E;
                }
            }
            return result;
        }
        /// <summary>
        /// Computes the negated Z cross product of p1→p2 and p1→p3. A left turn gives a negative
        /// value, as with (0,0),(1,0),(0,1), which gives -1. Because the limit is 0.001, nearly
        /// collinear points also return true.
        /// </summary>
        private bool IsCounterclockwise(ValleLia.Math.Point point1,ValleLia.Math.Point point2,ValleLia.Math.Point point3) {
            var v12 = point2 - point1;
            var v23 = point3 - point1;
            if((v23.X * v12.Y - v12.X * v23.Y) < 0.001) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// HasFlag is used so that combined results still count. Points on an edge or a vertex are
        /// treated as inside.
        /// </summary>
        private static bool IsInSidePointXY(Point2DArray points2D,ValleLia.Math.Point point) {
            var result = points2D.Spatial(new Point2D(point.X,point.Y));
            if(result.HasFlag(SpatialResult.Inner)) {
                return true;
            }
            if(result.HasFlag(SpatialResult.OnLine)) {
                return true;
            }
            if(result.HasFlag(SpatialResult.OnPoint)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Each line's ends are projected onto the start→end line through the plan interpolation
        /// parameter, so the results lie on that line and take its Z. An end already near start or
        /// end is replaced by that point when it also matches in plan.
        /// </summary>
        private List<ValleLia.Math.Line> ProjectInterpolaterList(ValleLia.Math.Point startPoint,ValleLia.Math.Point endPoint,PointArray crossPoints,List<ValleLia.Math.Line> lineList) {
            List<ValleLia.Math.Line> result = new List<ValleLia.Math.Line>();
            var basicLine = new ValleLia.Math.Line(startPoint,endPoint);
            foreach(var projectLine in lineList) {
                ValleLia.Math.Line line2 = new ValleLia.Math.Line();
                if(!startPoint.IsNear(projectLine.S)) {
                    var v = basicLine.GetProjectInterpolaterXY(projectLine.S);
                    var projectPoint = basicLine.Lerp(v);
                    line2.S = projectPoint;
                }
                else {
                    if(new Point2D(startPoint.X,startPoint.Y).IsNear(new Point2D(projectLine.S.X,projectLine.S.Y))) {
                        line2.S = startPoint;
                    }
                    else {
                        line2.S = projectLine.S;
                    }
                }
                if(!endPoint.IsNear(projectLine.E)) {
                    var v = basicLine.GetProjectInterpolaterXY(projectLine.E);
                    var projectPoint = basicLine.Lerp(v);
                    line2.E = projectPoint;
                }
                else {
                    if(new Point2D(endPoint.X,endPoint.Y).IsNear(new Point2D(projectLine.E.X,projectLine.E.Y))) {
                        line2.E = endPoint;
                    }
                    else {
                        line2.E = projectLine.E;
                    }
                }
                result.Add(line2);
            }
            return result;
        }
        private bool GetZoneHeightCrossPoint(ValleLia.Math.Point input1,ValleLia.Math.Point input2,bool ceilingSpace,ref ValleLia.Math.Point output1,ref ValleLia.Math.Point output2) {

            // Normally the band runs from Height up to Height+Depth. For ceiling space it runs
            // from Height+Depth up to the ceiling space height derived from it.
            double baseHeight = this.Height + this.Depth;
            double zoneHeight = this.Height;
            if(ceilingSpace) {
                zoneHeight = baseHeight;
                baseHeight = this.FloorHeightSetting.GetCeilingSpaceHeight(baseHeight);
            }

            // A segment that lies entirely below the band, or entirely above it, returns false.
            // Tolerances come from Calc.IsNearValue.
            if(!Calc.IsNearValue(baseHeight,zoneHeight)) {
                if(input1.Z < zoneHeight && !Calc.IsNearValue(input1.Z,zoneHeight)) {
                    if(input2.Z < zoneHeight && !Calc.IsNearValue(input2.Z,zoneHeight)) {
                        return false;
                    }
                }
                if(input1.Z > baseHeight && !(Calc.IsNearValue(input1.Z,baseHeight))) {
                    if(input2.Z > baseHeight && !(Calc.IsNearValue(input2.Z,baseHeight))) {
                        return false;
                    }
                }

                // An end outside the band slides along the segment to the band's edge. For
                // example, with band 0–3000, ends (0,0,-1000) and (0,1000,2000) give a first
                // output of (0,333.3,0). An end moves only when the other end is not on the same
                // side, so v.Z is never zero here.
                var v = input2 - input1;
                if(input1.Z < zoneHeight && !Calc.IsNearValue(input1.Z,zoneHeight)) {
                    double vZ = (v.Z);
                    double diffHeight = zoneHeight - input1.Z;
                    ValleLia.Math.Point outputPoint1 = new ValleLia.Math.Point(v.X / vZ * diffHeight + input1.X,v.Y / vZ * diffHeight + input1.Y,zoneHeight);
                    output1 = outputPoint1;
                }
                else if(input1.Z > baseHeight && !(Calc.IsNearValue(input1.Z,baseHeight))) {
                    double vZ = (v.Z);
                    double diffHeight = baseHeight - input1.Z;
                    ValleLia.Math.Point outputPoint1 = new ValleLia.Math.Point(v.X / vZ * diffHeight + input1.X,v.Y / vZ * diffHeight + input1.Y,baseHeight);
                    output1 = outputPoint1;
                }
                else {
                    output1 = input1;
                }
                if(input2.Z < zoneHeight && !Calc.IsNearValue(input2.Z,zoneHeight)) {
                    double vZ = (v.Z);
                    double diffHeight = zoneHeight - input2.Z;
                    ValleLia.Math.Point outputPoint2 = new ValleLia.Math.Point(v.X / vZ * diffHeight + input2.X,v.Y / vZ * diffHeight + input2.Y,zoneHeight);
                    output2 = outputPoint2;
                }
                else if(input2.Z > baseHeight && !(Calc.IsNearValue(input2.Z,baseHeight))) {
                    double vZ = (v.Z);
                    double diffHeight = baseHeight - input2.Z;
                    ValleLia.Math.Point outputPoint2 = new ValleLia.Math.Point(v.X / vZ * diffHeight + input2.X,v.Y / vZ * diffHeight + input2.Y,baseHeight);
                    output2 = outputPoint2;
                }
                else {
                    output2 = input2;
                }
            }
            else {  //*上記高さが0の場合。
                // For a band of zero thickness, a normal zone passes the segment through
                // unchanged, while ceiling space reports no crossing.
                if(!ceilingSpace) {
                    output1 = input1;
                    output2 = input2;
                }
                else {
                    return false;
                }
            }
            return true;
        }
        //* 各頂点の線上にあるか判定する。(辺上も入りとして判定する)
        private bool IsOnLineZone(ValleLia.Math.Point point) {
            // Tests each outline edge in plan, including the closing edge from the last point back
            // to the first, and returns true on the first edge the point lies on.
            Point2DArray points2d = new Point2DArray(primitive.GetPoints(null));
            for(int i = 0;i < points2d.Count;i += 1) {
                int j = this.CorrectIndex(i + 1,points2d.Count);
                var spt = points2d[j].Implicit();
                var ept = points2d[i];
                if(ValleLia.Math.Line.IsOnLineXY(ept.Implicit(),spt,point)) {
                    return true;
                }
            }
            return false;
        }
        //* 範囲の情報を取得して、データベースの情報を更新します。
        private void UpdateSimpleRange() {
            // The record is updated only if it exists and no record is created, but the smoke
            // exhaust area size is refreshed in either case.
            ValleLia.Drawing.Zone zd = this.Database.Zones.FindZone(this.ID);
            if(zd != null) {
                ValleLia.Drawing.Zone.Range rng = this.primitive.GetRange();
                zd.SimpleRange = rng;
                if(this.IsExternal) {
                    ValleLia.Math.Point pnt = this.ExternalBasePoint;
                    zd.SimpleRange.Move(pnt);
                }
                zd.AreaSize = this.SpaceArea;
            }
            this.UpdateSmokeExhaustAreaSize();
        }

        //* データベースの排煙エリアの室名を更新します。
        private void UpdateSmokeExhaustAreaName() {
            // Linked areas are matched by this zone's EntityKey. The whole collection is then made
            // unique by space name after the new name is set.
            foreach(var item in this.Database.SmokeExhaustAreas) {
                if(item is ValleLia.Tools.SmokeExhaustArea sea) {
                    var eky = this.EntityKey;
                    if(sea.ReferenceSpaceEntityKey == eky) {
                        sea.SetCacheSpaceName(this.zoneName);
                    }
                }
            }
            this.Database.SmokeExhaustAreas.UpdateSpaceNamesForUnique();
        }
        private void UpdateSmokeExhaustAreaBaseFloorName() {
            foreach(var item in this.Database.SmokeExhaustAreas) {
                if(item is ValleLia.Tools.SmokeExhaustArea sea) {
                    var eky = this.EntityKey;
                    if(sea.ReferenceSpaceEntityKey == eky) {
                        sea.SetCacheSpaceBaseFloorName(this.BaseFloorName);
                    }
                }
            }
        }
        private void UpdateSmokeExhaustAreaSize() {
            foreach(var item in this.Database.SmokeExhaustAreas) {
                if(item is ValleLia.Tools.SmokeExhaustArea sea) {
                    var eky = this.EntityKey;
                    if(sea.ReferenceSpaceEntityKey == eky) {
                        // The cached size is SpaceArea divided by 1,000,000, so 12,000,000 is
                        // stored as 12.
                        sea.SetCacheSpaceAreaSize(this.SpaceArea / 1000000);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the buffered outline while buffering is active, and otherwise builds a fresh
        /// one.
        /// </summary>
        private Point2DArray GetRevisedPoints2D() {
            var pa = this.revisedPoints2D;
            if(pa != null) {
                return pa;
            }
            else {
                return this.GetRevisedPoints2DNoCache();
            }
        }
        /// <summary>
        /// The outline is always returned counterclockwise.
        /// </summary>
        private Point2DArray GetRevisedPoints2DNoCache() {
            Point2DArray array = new Point2DArray(this.GetZoneLinePoint());
            if(array.IsClockwise()) {
                array.Reverse();
            }
            return array;
        }

        /// <summary>
        /// The property name is split into a category and an item title. The lookup fails when
        /// either has no setting, or when no document is available.
        /// </summary>
        private bool TryGetRoomSpecificationProperty(string name,ref string value) {
            string category = RoomSpecificationProperties.ToCategory(name);
            var settings = this.Database.RoomSpecificationSettings;
            var setting = settings.GetSetting(category);
            if(setting == null)
                return false;
            string title = RoomSpecificationProperties.ToName(name);
            var item = setting.GetItem(title);
            if(item == null) {
                return false;
            }
            ValleLia.Databases.Document doc;
            // External zones read values from the parent database's document when one exists.
            if(this.IsExternal && (this.Database.ParentDatabase != null)) {
                doc = this.Database.ParentDatabase.Document;
            }
            else {
                doc = Database.Document;
            }
            if(doc == null)
                return false;
            bool isRoom = item is ValleLia.Tools.RoomSpecificationRoomItem;
            // Room items always use row 0. Other items take their row from the property name, and
            // the key also carries this zone's floor, name and external ID.
            var key = new RoomSpecificationValueKey() {
                Classification = category,
                Title = title,
                RowIndex = isRoom ? 0 : RoomSpecificationProperties.ToIndex(name),
                Floor = this.BaseFloorName,
                Room = this.ZoneName,
                ExternalId = this.ExternalID,
            };
            // value is assigned even when the lookup finds nothing, so on a false result it may be
            // null.
            string text = doc.GetRoomSpecificationValue(key);
            value = text;
            return text != null;
        }
        #endregion

    }
}
