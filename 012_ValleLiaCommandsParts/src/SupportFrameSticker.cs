/*
 * Finds where a support frame meets the building. It gathers faces from the database and from
 * every external reference database: walls, pillars, floors and beams, plus meshes accepted by
 * IsIfcWall, IsIfcColumn, IsIfcSlab or IsIfcBeam. It then groups those faces by direction.
 * Initialize must run before GetInsertPoint, because GetInsertPoint reads the four grouped
 * dictionaries that Initialize fills. GetInsertPoint picks groups by the item's frame class and
 * direction, then passes each matching group to a wall, floor or beam search that collects
 * crossing points along the item's ZVector or XVector. GetNearestPoint reduces those candidates to
 * the one closest to the given point, which is returned through ref together with the kind of
 * architecture hit.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using Point = ValleLia.Math.Point;
using PolygonMesh = ValleLia.Entities.General.PolygonMesh;
using Rectangle = ValleLia.Math.Rectangle;


namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Holds the database and the four face groupings. Only Initialize builds the groupings; the
    /// search methods read them and never rebuild them.
    /// </summary>
    public class SupportFrameSticker
    {
        /// <summary>
        /// Reports which grouping produced the insert point. GetInsertPoint sets None whenever it
        /// returns false.
        /// </summary>
        public enum Architectures
        {
            None,
            Wall,
            Pillar,
            Floor,
            Beam
        }

        private Database database;

        /// <summary>
        /// Each dictionary maps a representative direction to the faces grouped under it. A key is
        /// the first direction seen that had no near existing key, so later faces join it through
        /// IsNear rather than exact equality. All four stay null until Initialize runs.
        /// </summary>
        Dictionary<Point, List<Polyface>> wallPolyfaces;
        Dictionary<Point, List<Polyface>> pillarPolyfaces;
        Dictionary<Point, List<Polyface>> floorPolyfaces;
        Dictionary<Point, List<Polyface>> beamPolyfaces;

        public SupportFrameSticker(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// Gathers wall faces from AWall entities and from meshes for which IsIfcWall holds. The
        /// main database's list comes first, then one list per external reference. Each face is
        /// grouped by its own Normal.
        /// </summary>
        private Dictionary<Point, List<Polyface>> GetPolyfacesOfWall()
        {
            Dictionary<Point, List<Polyface>> polyfaces = new Dictionary<Point, List<Polyface>>();

            List<DbEntities> entitiesList = new List<DbEntities>();

            DbEntities entities;
            entities = database.FindEntities(typeof(AWall));
            // FindEntities returns meshes of every kind here; the IsIfcWall filter is applied per
            // entity in the loop below.
            entities.Add(database.FindEntities(typeof(PolygonMesh)));
            entitiesList.Add(entities);

            foreach (ExternalReferenceDatabases.Item extRef in database.ExternalReferenceDatabases)
            {
                DbEntities extRefEntities;

                extRefEntities = extRef.Database.FindEntities(typeof(AWall));
                extRefEntities.Add(extRef.Database.FindEntities(typeof(PolygonMesh)));
                entitiesList.Add(extRefEntities);
            }

            foreach (DbEntities entities2 in entitiesList)
            {
                foreach (DbEntity entity in entities2)
                {

                    List<Polyface> polyfaceList;

                    // Starts empty, so an entity that is neither a wall nor a wall mesh
                    // contributes no faces.
                    polyfaceList = new List<Polyface>();

                    AWall wall = entity as AWall;
                    PolygonMesh polygonMesh = entity as PolygonMesh;
                    if (wall != null) {
                        polyfaceList = wall.GetPolyfaceListForSupportFrameSticker();
                    }
                    else if (polygonMesh != null && polygonMesh.IsIfcWall()) {
                        polyfaceList = polygonMesh.GetPolyfaceListForSupportFrameSticker();
                    }

                    foreach (Polyface polyface in polyfaceList)
                    {
                        bool isMatch;

                        isMatch = false;

                        // A face is added to every existing group whose key IsNear its normal, not
                        // only the first such group, so with close keys it can sit in more than
                        // one group.
                        foreach (Point point in polyfaces.Keys)
                        {
                            if (point.IsNear(polyface.Normal)) {
                                polyfaces[point].Add(polyface);
                                isMatch = true;
                            }
                
                        }

                        // When no key is near, the face's own normal becomes a new key. For
                        // example, a first face with normal (1,0,0) creates that key, and a later
                        // face with (0.9999,0,0.001) joins it if IsNear accepts the difference.
                        if (!isMatch) {
                            List<Polyface> polyfacesSet = new List<Polyface>();

                            polyfaces.Add(polyface.Normal, polyfacesSet);
                            polyfaces[polyface.Normal].Add(polyface);

                        }

                    }
                }
            }

            GC.KeepAlive(this);

            return polyfaces;
        }


        /// <summary>
        /// Uses the same gathering and grouping as for walls, but for APillar entities and meshes
        /// accepted by IsIfcColumn. GetInsertPoint searches these groups with the wall search.
        /// </summary>
        private Dictionary<Point, List<Polyface>> GetPolyfacesOfPillar()
        {
            Dictionary<Point, List<Polyface>> polyfaces = new Dictionary<Point, List<Polyface>>();

            List<DbEntities> entitiesList = new List<DbEntities>();

            DbEntities entities;
            entities = database.FindEntities(typeof(APillar));
            entities.Add(database.FindEntities(typeof(PolygonMesh)));
            entitiesList.Add(entities);

            foreach (ExternalReferenceDatabases.Item extRef in database.ExternalReferenceDatabases)
            {
                DbEntities extRefEntities;

                extRefEntities = extRef.Database.FindEntities(typeof(APillar));
                extRefEntities.Add(extRef.Database.FindEntities(typeof(PolygonMesh)));

                entitiesList.Add(extRefEntities);
            }

            
            foreach (DbEntities entities2 in entitiesList)
            {
                foreach (DbEntity entity in entities2)
                {

                    List<Polyface> polyfaceList;

                    polyfaceList = new List<Polyface>();

                    APillar pillar = entity as APillar;
                    PolygonMesh polygonMesh = entity as PolygonMesh;
                    if (pillar != null) {
                        polyfaceList = pillar.GetPolyfaceListForSupportFrameSticker();
                    }
                    else if (polygonMesh != null && polygonMesh.IsIfcColumn()) { //  E.g. column of Revit.
                        polyfaceList = polygonMesh.GetPolyfaceListForSupportFrameSticker();
                    }

                    foreach (Polyface polyface in polyfaceList)
                    {
                        bool isMatch = false;

                        foreach (Point point in polyfaces.Keys)
                        {
                            if (point.IsNear(polyface.Normal))
                            {
                                polyfaces[point].Add(polyface);
                                isMatch = true;
                            }

                        }

                        if (!isMatch)
                        {
                            List<Polyface> polyfacesSet = new List<Polyface>();

                            polyfaces.Add(polyface.Normal, polyfacesSet);
                            polyfaces[polyface.Normal].Add(polyface);

                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return polyfaces;
        }


        /// <summary>
        /// Gathers floor faces, but unlike walls and pillars, groups them by the floor's direction
        /// rather than by each face's Normal. AFloor uses its own Normal and slab meshes use
        /// ZVector, so every face of one floor lands in the same group or groups.
        /// </summary>
        private Dictionary<Point, List<Polyface>> GetPolyfacesOfFloor()
        {
            Dictionary<Point, List<Polyface>> polyfaces = new Dictionary<Point, List<Polyface>>();

            List<DbEntities> entitiesList = new List<DbEntities>();

            DbEntities entities;
            entities = database.FindEntities(typeof(AFloor));
            entities.Add(database.FindEntities(typeof(PolygonMesh)));
            entitiesList.Add(entities);

            foreach (ExternalReferenceDatabases.Item extRef in database.ExternalReferenceDatabases)
            {
                DbEntities extRefEntities;

                extRefEntities = extRef.Database.FindEntities(typeof(AFloor));
                extRefEntities.Add(extRef.Database.FindEntities(typeof(PolygonMesh)));

                entitiesList.Add(extRefEntities);
            }

            
            foreach (DbEntities entities2 in entitiesList)
            {
                foreach (DbEntity entity in entities2)
                {

                    List<Polyface> polyfaceList;
                    // Keeps its default value only when the entity is neither a floor nor a slab
                    // mesh. In that case the face list is empty, so the default is never used as a
                    // key.
                    Point floorNormal = new Point();

                    polyfaceList = new List<Polyface>();

                    AFloor floor = entity as AFloor;
                    PolygonMesh polygonMesh = entity as PolygonMesh;
                    if (floor != null) {
                        polyfaceList = floor.GetPolyfaceListForSupportFrameSticker();
                        floorNormal = floor.Normal;
                    }
                    else if (polygonMesh != null && polygonMesh.IsIfcSlab()) {
                        polyfaceList = polygonMesh.GetPolyfaceListForSupportFrameSticker();
                        floorNormal = Point.ZVector;    //  ZVector.
                    }

                    foreach (Polyface polyface in polyfaceList)
                    {
                        bool isMatch;

                        isMatch = false;

                        foreach (Point point in polyfaces.Keys)
                        {
                            // Compares floorNormal, not the face's Normal, so the faces of one
                            // floor cannot be split across groups by their individual orientation.
                            if (point.IsNear(floorNormal))
                            {
                                polyfaces[point].Add(polyface);
                                isMatch = true;
                            }

                        }

                        if (!isMatch)
                        {
                            List<Polyface> polyfacesSet = new List<Polyface>();

                            polyfaces.Add(floorNormal, polyfacesSet);
                            polyfaces[floorNormal].Add(polyface);

                        }

                    }
                }
            }

            GC.KeepAlive(this);

            return polyfaces;
        }


        /// <summary>
        /// Works like the floor version, but for ABeam entities and beam meshes. Faces are keyed by
        /// beam.Normal, or by ZVector for meshes.
        /// </summary>
        private Dictionary<Point, List<Polyface>> GetPolyfacesOfBeam()
        {
            Dictionary<Point, List<Polyface>> polyfaces = new Dictionary<Point, List<Polyface>>();

            List<DbEntities> entitiesList = new List<DbEntities>();

            DbEntities entities;
            entities = database.FindEntities(typeof(ABeam));
            entities.Add(database.FindEntities(typeof(PolygonMesh)));
            entitiesList.Add(entities);

            foreach (ExternalReferenceDatabases.Item extRef in database.ExternalReferenceDatabases)
            {
                DbEntities extRefEntities;

                extRefEntities = extRef.Database.FindEntities(typeof(ABeam));
                extRefEntities.Add(extRef.Database.FindEntities(typeof(PolygonMesh)));

                entitiesList.Add(extRefEntities);
            }

            
            foreach (DbEntities entities2 in entitiesList)
            {
                foreach (DbEntity entity in entities2)
                {

                    List<Polyface> polyfaceList;
                    Point beamNormal = new Point();

                    polyfaceList = new List<Polyface>();

                    ABeam beam = entity as ABeam;
                    PolygonMesh polygonMesh = entity as PolygonMesh;
                    if (beam != null) {
                        polyfaceList = beam.GetPolyfaceListForSupportFrameSticker();
                        beamNormal = beam.Normal;
                    }
                    else if (polygonMesh != null && polygonMesh.IsIfcBeam()) {
                        polyfaceList = polygonMesh.GetPolyfaceListForSupportFrameSticker();
                        beamNormal = Point.ZVector; //  ZVector.
                    }

                    foreach (Polyface polyface in polyfaceList)
                    {
                        bool isMatch;

                        isMatch = false;

                        foreach (Point point in polyfaces.Keys)
                        {
                            if (point.IsNear(beamNormal))
                            {
                                polyfaces[point].Add(polyface);
                                isMatch = true;
                            }

                        }

                        if (!isMatch)
                        {
                            List<Polyface> polyfacesSet = new List<Polyface>();

                            polyfaces.Add(beamNormal, polyfacesSet);
                            polyfaces[beamNormal].Add(polyface);

                        }

                    }
                }
            }

            GC.KeepAlive(this);

            return polyfaces;
        }




        /// <summary>
        /// Builds all four groupings. GetInsertPoint reads these fields without a null check, so
        /// this call has to come first. Each call rescans the main database and every external
        /// reference database.
        /// </summary>
        public void Initialize()
        {
            wallPolyfaces = GetPolyfacesOfWall();
            pillarPolyfaces = GetPolyfacesOfPillar();
            floorPolyfaces = GetPolyfacesOfFloor();
            beamPolyfaces = GetPolyfacesOfBeam();
        }

        /// <summary>
        /// Returns true and sets nearestPoint and architecture from the first group that yields a
        /// point; on false, nearestPoint is left as passed in. Each frame class tries groups of
        /// fixed architectures, and the search stops at the first group that succeeds. The result
        /// is therefore the nearest point within that group, not across all groups.
        /// </summary>
        public bool GetInsertPoint(Point point, SupportInsertItem supportInsertItem, ref Point nearestPoint, ref Architectures architecture )
        {
            PointArray candidatePoints = new PointArray();

            // Hangers go to walls and then pillars, matched by keys near ZVector. Pillar groups
            // are tried only when no wall group produced a point.
            if (supportInsertItem.FrameClass == SupportInsertFrameClass.Hanger)
            {
                foreach (Point planeNormal in wallPolyfaces.Keys)
                {
                    if (planeNormal.IsNear(supportInsertItem.ZVector))
                    {
                        if (GetInsertPointOfWall(wallPolyfaces[planeNormal], point, supportInsertItem, ref nearestPoint))
                        {
                            architecture = Architectures.Wall;

                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }


                foreach (Point planeNormal in pillarPolyfaces.Keys)
                {
                    if (planeNormal.IsNear(supportInsertItem.ZVector))
                    {
                        if (GetInsertPointOfWall(pillarPolyfaces[planeNormal], point, supportInsertItem, ref nearestPoint))
                        {
                            architecture = Architectures.Pillar;

                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            else if (supportInsertItem.FrameClass == SupportInsertFrameClass.Suspension)
            {
                // Floor keys only need to be parallel to ZVector, by IsParallel, rather than near
                // it as for walls.
                foreach (Point planeNormal in floorPolyfaces.Keys)
                {
                    if (planeNormal.IsParallel(supportInsertItem.ZVector))
                    {
                        if (GetInsertPointOfFloor(floorPolyfaces[planeNormal], point, supportInsertItem, ref nearestPoint))
                        {
                            architecture = Architectures.Floor;

                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }

            }
            else if (supportInsertItem.FrameClass == SupportInsertFrameClass.Support)  
            {
                // Supports use beam groups whose key is parallel to XVector, and the beam search
                // casts along XVector too.
                foreach (Point planeNormal in beamPolyfaces.Keys)
                {
                    if (planeNormal.IsParallel(supportInsertItem.XVector))
                    {
                        if (GetInsertPointOfBeam(beamPolyfaces[planeNormal], point, supportInsertItem, ref nearestPoint))
                        {
                            architecture = Architectures.Beam;

                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }

            // Also reached for any frame class other than Hanger, Suspension and Support.
            architecture = Architectures.None;

            return false;
        }

        /// <summary>
        /// Casts from point along ZVector against each face's bounding Rectangle from GetRange, not
        /// the face outline. A crossing inside the range but outside the face itself still counts.
        /// Serves both wall and pillar groups.
        /// </summary>
        public bool GetInsertPointOfWall(List<Polyface> polyfaces, Point point, SupportInsertItem supportInsertItem, ref Point nearestPoint)
        {
            PointArray candidatePoints = new PointArray();


            foreach (Polyface polyface in polyfaces)
            {
                Point candidatePoint = new Point();

                Rectangle range = polyface.GetRange();

                if (range.GetCrossPoint(point, supportInsertItem.ZVector, ref candidatePoint))
                {
                    bool isParallel = false;

                    Point span = candidatePoint - point;
                    // Keeps a crossing only when IsParallel returns true and sets isParallel to
                    // false; crossings where the call returns false are dropped.
                    if (span.IsParallel(supportInsertItem.ZVector, ref isParallel))
                    {
                        if (!isParallel)
                        {
                            candidatePoints.Add(candidatePoint);
                        }
                    }

                }
            
            }

            // With no candidates, nearestPoint keeps its incoming value and false is returned.
            if (candidatePoints.Count > 0)
            {
                Point nearest;
                nearest = GetNearestPoint(candidatePoints, point);

                nearestPoint = nearest;

                return true;
            }

            return false;
        }


        /// <summary>
        /// Projects point along ZVector onto each face's plane and keeps projections that fall in
        /// or on the face outline. The outline test uses SpatialXY, so it is made in XY.
        /// </summary>
        public bool GetInsertPointOfFloor(List<Polyface> polyfaces, Point point, SupportInsertItem supportInsertItem, ref Point nearestPoint)
        {
            PointArray candidatePoints = new PointArray();

            foreach (Polyface polyface in polyfaces)
            {
                PointArray projectionPoints = new PointArray();
                PointArray edgePoints = polyface.GetPoints();

                foreach (Point edgePoint in edgePoints)
                {
                    // A ZVector perpendicular to the face normal runs parallel to the plane, so
                    // there is no crossing to project and the face adds nothing.
                    if (!supportInsertItem.ZVector.IsVertical(polyface.Normal))
                    {
                        Point projectionPoint;
                        projectionPoint =Plane.Project(polyface.Point, polyface.Normal, point, supportInsertItem.ZVector);
                        projectionPoints.Add(projectionPoint);
                    }
                }

                foreach(Point projectionPoint in projectionPoints)
                {
                    // SpatialXY returns a flag set, so a projection passes when the result shares
                    // any flag with InOrOnPlane.
                    if((edgePoints.SpatialXY(projectionPoint) & SpatialResult.InOrOnPlane) != 0) {
                        Point span = projectionPoint - point;
                        bool isParallel = false;
                        // Uses the same acceptance rule as the wall search: IsParallel must
                        // succeed and report isParallel as false.
                        if (span.IsParallel(supportInsertItem.ZVector, ref isParallel)) {
                            if (!isParallel) {
                                candidatePoints.Add(projectionPoint);
                            }
                        }
                    }
                }
            }

            if (candidatePoints.Count > 0)
            {
                Point nearest;
                nearest = GetNearestPoint(candidatePoints, point);

                nearestPoint = nearest;

                return true;
            }


            return false;
        }



        /// <summary>
        /// Works like the floor search but casts along XVector. A projection must pass two tests:
        /// SpatialXY must report it on the outline by InOnLine, and the same point moved back by
        /// one ZVector must fall outside the outline.
        /// </summary>
        public bool GetInsertPointOfBeam(List<Polyface> polyfaces, Point point, SupportInsertItem supportInsertItem, ref Point nearestPoint)
        {
            PointArray candidatePoints = new PointArray();

            foreach (Polyface polyface in polyfaces)
            {
                PointArray projectionPoints = new PointArray();
                PointArray edgePoints = polyface.GetPoints();

                foreach (Point edgePoint in edgePoints)
                {
                    //  XVectorに垂直かは支えが斜めの際に判定する。
                    if (!supportInsertItem.XVector.IsVertical(polyface.Normal))
                    {
                        Point projectionPoint;
                        projectionPoint = Plane.Project(polyface.Point, polyface.Normal, point, supportInsertItem.XVector);
                        projectionPoints.Add(projectionPoint);
                    }
                }

                foreach (Point projectionPoint in projectionPoints)
                {
                    if ((edgePoints.SpatialXY(projectionPoint) & SpatialResult.InOnLine) != 0)
                    {
                        Point projectionPoint1;

                        // For example, with a ZVector of (0,0,1), a projection at (2,0,5) is
                        // tested again at (2,0,4).
                        projectionPoint1 = projectionPoint - supportInsertItem.ZVector;

                        // A projection is dropped when its shifted point is not reported
                        // OutsideOfPolygon, even if the projection itself lay on the outline.
                        if ((edgePoints.SpatialXY(projectionPoint1) & SpatialResult.OutsideOfPolygon) != 0) {

                            Point span = projectionPoint - point;
                            bool isParallel = false;
                            if (span.IsParallel(supportInsertItem.XVector, ref isParallel)) {
                                if (!isParallel) {
                                    candidatePoints.Add(projectionPoint);
                                }
                            }
                        }
                    }
                }
            }


            if (candidatePoints.Count > 0)
            {
                Point nearest;
                nearest = GetNearestPoint(candidatePoints, point);

                nearestPoint = nearest;

                return true;
            }


            return false;
        }

        /// <summary>
        /// Scans linearly for the candidate with the least Distance to point. The strict comparison
        /// keeps the earliest candidate on ties, so distances 5, 3, 3 pick index 1. An empty array
        /// returns a default Point, although every caller here checks Count first.
        /// </summary>
        public Point GetNearestPoint(PointArray candidatePoints, Point point)
        {
            Point nearestPoint = new Point();

            if (candidatePoints.Count > 0)
            {
                nearestPoint = candidatePoints[0];

                // Despite its name, maxLength holds the smallest distance found so far.
                double maxLength = candidatePoints[0].Distance(point);

                for (int i = 1; i < candidatePoints.Count; i++)
                {
                    double length = candidatePoints[i].Distance(point);

                    if (length < maxLength)
                    {
                        nearestPoint = candidatePoints[i];
                        maxLength = length;
                    }

                }

            }

            GC.KeepAlive(this);
            return nearestPoint;
        }

    }
}
