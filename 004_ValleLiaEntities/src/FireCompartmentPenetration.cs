/*
 * Gathers fire-compartment, building-element and route items into three RangeMap collections. For
 * a given point and floor name, it works out which compartment, element and route pass through
 * that point. Callers fill the collections through the three Add overloads before calling Find.
 * Find then works in a fixed order: the compartment first, because its ArchitectureType filters
 * the element search; then the element, with a beam fallback that stretches a non-beam element up
 * to the compartment's top; and finally the route. Each item shape supplies its own Contains test,
 * and the findings are copied into a FireCompartmentPenetrationInfo.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities
{
    /// <summary>
    /// 対象となる防火区画、建模情報を含む情報
    /// </summary>
    public sealed class FireCompartmentPenetrationInfo
    {
        /// <summary>
        /// The keys stay at their default value for any part (compartment, element, route) that
        /// Find could not match at the point.
        /// </summary>
        public EntityKey FireCompartmentEntityKey;
        public EntityKey ArchitectureEntityKey;
        public EntityKey RouteEntityKey;
        public EntityKey PurposeEntityKey;

        /// <summary>
        /// Every text field starts as an empty string, so a lookup that finds nothing leaves ""
        /// rather than null in the result.
        /// </summary>
        public string FireCompartmentDivisionTypeName = "";
        public string FireCompartmentDivisionName = "";
        public string ArchitectureName = "";
        public string ArchitectureMaterial = "";
        public string PurposeKindName = "";
        public string PurposeGroupName = "";
        public string PurposeCategoryName = "";
        public string PurposeName = "";
        public string PartsSubSet = "";
        public string RouteSize = "";
    }

    /// <summary>
    /// 貫通処理で利用する配管、防火区画情報
    /// </summary>
    public sealed class FireCompartmentPenetrationArgs
    {
        /// <summary>
        /// Each item is stored under its bounding range so that Find's helpers can fetch candidates
        /// near a point with GetList before running the exact Contains test on each one.
        /// </summary>
        RangeMap<FireCompartmentItem> fireCompartmentItems;
        RangeMap<ArchitectureItem> architectureItems;
        RangeMap<RouteItem> routeItems;

        /// <summary>
        /// 用途種類の値リストの名前
        /// </summary>
        private const string PurposeKind = "PurposeKind";

        /// <summary>
        /// All three collections start empty; Find on a fresh instance returns an info object with
        /// only default keys and empty strings.
        /// </summary>
        public FireCompartmentPenetrationArgs()
        {
            fireCompartmentItems = new RangeMap<FireCompartmentItem>();
            architectureItems = new RangeMap<ArchitectureItem>();
            routeItems = new RangeMap<RouteItem>();
        }

        /// <summary>
        /// Returns a new info object on every call, even when nothing matches. The compartment is
        /// resolved first because its ArchitectureType narrows the element search and decides
        /// whether the beam fallback may run. Route lookup is independent of floorName: it only
        /// tests the point against each route line.
        /// </summary>
        public FireCompartmentPenetrationInfo Find(Point p, String floorName)
        {
            // 防火区画情報を取得
            FireCompartmentPenetrationInfo info = new FireCompartmentPenetrationInfo();


            // Null when no compartment on this floor contains the point; in that case the element
            // search below runs with no type filter.
            FireCompartmentItem fireCompartmentItem = GetFireCompartmentItem(p, floorName);
            if (fireCompartmentItem != null)
            {
                info.FireCompartmentEntityKey = fireCompartmentItem.EntityKey;
                info.FireCompartmentDivisionTypeName = fireCompartmentItem.DivisionTypeName;
                info.FireCompartmentDivisionName = fireCompartmentItem.DivisionName;
                // A first name taken from the compartment's own type; it is overwritten when an
                // element is found below.
                info.ArchitectureName = GetArchitectureName(fireCompartmentItem.ArchitectureType);
            }

            // 建築情報を取得
            FireCompartmentArchitectureType filteredType = (fireCompartmentItem != null) ? fireCompartmentItem.ArchitectureType : FireCompartmentArchitectureType.None;
            // Example: for a compartment of type Wall, only Wall elements on the same floor or
            // beams on any floor can match here.
            ArchitectureItem architectureItem = GetArchitectureItem(p, floorName, filteredType);

            // If no element contains the point itself, the beam fallback gets a chance.
            if (architectureItem != null)
            {
                info.ArchitectureEntityKey = architectureItem.EntityKey;
                info.ArchitectureName = GetArchitectureName(architectureItem.ArchitectureType);
                info.ArchitectureMaterial = GetSafeString(architectureItem.ArchitectureMaterial);
            }
            else
            {
                // 梁の場合は梁高さが低い場合は梁の形状に含まれていないことがあるため
                // 防火区画壁からの距離も見て判定する
                FireCompartmentArchitectureType tpm = (fireCompartmentItem != null) ? fireCompartmentItem.ArchitectureType : FireCompartmentArchitectureType.None;
                // Returns null at once when the compartment is missing or is a floor, since tpm is
                // then None or Floor.
                ArchitectureItem beamItem = GetBeamArchitectureItem(p, floorName, tpm, fireCompartmentItem);
                if (beamItem != null)
                {
                    info.ArchitectureEntityKey = beamItem.EntityKey;
                    info.ArchitectureName = GetArchitectureName(beamItem.ArchitectureType);
                    // The material is cleared because the fallback item is an element re-labelled
                    // as a beam, not a real beam record.
                    info.ArchitectureMaterial = "";
                }
            }

            // 配管情報を取得
            RouteItem routeItem = GetRouteItem(p);
            // Takes the first route in candidate order whose line passes through the point.
            if (routeItem != null)
            {
                info.RouteEntityKey = routeItem.EntityKey;
                info.PurposeEntityKey = routeItem.PurposeEntityKey;
                // These three names come from the same PurposeCategory; each helper returns ""
                // when the category is null.
                info.PurposeKindName = GetPurposeKindName(routeItem.PurposeCategory);
                info.PurposeGroupName = GetPurposeGroupName(routeItem.PurposeCategory);
                info.PurposeCategoryName = GetPurposeCategoryName(routeItem.PurposeCategory);
                info.PurposeName = GetSafeString(routeItem.PurposeName);
                info.PartsSubSet = GetSafeString(routeItem.PartsSubSet);
                info.RouteSize = GetSafeString(routeItem.FormatedSize);
            }

            GC.KeepAlive(this);

            return info;
        }

        /// <summary>
        /// Null routes, null arrays and empty arrays are ignored without error; otherwise every
        /// returned item is inserted.
        /// </summary>
        public void Add(IFireCompartmentRoute route)
        {
            if (route != null)
            {
                RouteItem[] routeItems = route.GetFireCompartmentRouteItems();
                if (routeItems != null)
                {
                    int len = routeItems.Length;
                    if (len > 0)
                    {
                        for (int i = 0; i < len; ++i)
                        {
                            RouteItem routeItem = routeItems[i];
                            // The two ends of the route line serve as the range bounds for the
                            // item.
                            this.routeItems.Add(routeItem.RouteLine.S, routeItem.RouteLine.E, routeItem);
                        }

                        GC.KeepAlive(this);
                    }
                }
            }
        }

        public void Add(IFireCompartmentArchitecture architecture)
        {
            if (architecture != null)
            {
                ArchitectureItem[] architectureItems = architecture.GetFireCompartmentArchitectureItems();
                if (architectureItems != null)
                {
                    int len = architectureItems.Length;
                    if (len > 0)
                    {
                        for (int i = 0; i < len; ++i)
                        {
                            ArchitectureItem architectureItem = architectureItems[i];
                            // Each element is stored under its own minimum and maximum points, so
                            // GetList can later return it for any query range that touches that
                            // box.
                            this.architectureItems.Add(architectureItem.MinimumPoint, architectureItem.MaximumPoint, architectureItem);
                        }

                        GC.KeepAlive(this);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the other Add overloads: a null source, a null array or an empty array
        /// adds nothing.
        /// </summary>
        public void Add(IFireCompartment fireCompartment)
        {
            if (fireCompartment != null)
            {
                FireCompartmentItem[] fireCompartmentItems = fireCompartment.GetFireCompartmentItems();
                if (fireCompartmentItems != null)
                {
                    int len = fireCompartmentItems.Length;
                    if (len > 0)
                    {
                        for (int i = 0; i < len; ++i)
                        {
                            FireCompartmentItem fireCompartmentItem = fireCompartmentItems[i];
                            this.fireCompartmentItems.Add(fireCompartmentItem.MinimumPoint, fireCompartmentItem.MaximumPoint, fireCompartmentItem);
                        }

                        GC.KeepAlive(this);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first candidate, in the order GetList yields them, that is on the requested
        /// floor and whose shape contains the point; null if none.
        /// </summary>
        private FireCompartmentItem GetFireCompartmentItem(Point p, String floorName)
        {
            // The query range is the single point p, so only items whose stored range covers p
            // come back.
            List<FireCompartmentItem> fireCompartmentItems = this.fireCompartmentItems.GetList(p, p);

            foreach (FireCompartmentItem item in fireCompartmentItems)
            {
                // An ordinal string comparison, so floor names must match exactly, including case.
                if (item.FloorName != floorName)
                {
                    continue;
                }

                if (item.Contains(p))
                {
                    GC.KeepAlive(this);

                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Beams and other elements are filtered differently. A beam is accepted on any floor
        /// unless the compartment is a floor. Any other element must be on the same floor and, when
        /// filteredType is not None, of exactly that type.
        /// </summary>
        private ArchitectureItem GetArchitectureItem(Point p, String floorName, FireCompartmentArchitectureType filteredType)
        {
            List<ArchitectureItem> architectureItems = this.architectureItems.GetList(p, p);

            foreach (ArchitectureItem item in architectureItems)
            {
                // Beams skip the floor-name check, presumably because they may be recorded on a
                // different floor from the compartment.
                if (item.ArchitectureType == FireCompartmentArchitectureType.Beam)
                {
                    if (filteredType == FireCompartmentArchitectureType.Floor)
                    {
                        continue;
                    }
                }
                else
                {
                    if (item.FloorName != floorName)
                    {
                        continue;
                    }

                    // None means no compartment was found, so any element type on the floor is
                    // allowed.
                    if (filteredType != FireCompartmentArchitectureType.None)
                    {
                        if (item.ArchitectureType != filteredType)
                        {
                            continue;
                        }
                    }
                }

                // The first candidate that passes the filters and contains the point wins; later
                // candidates are not examined.
                if (item.Contains(p))
                {
                    GC.KeepAlive(this);

                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Equivalent to the filtered search with the filter set to None, so it applies only the
        /// floor-name check to non-beam elements.
        /// </summary>
        private ArchitectureItem GetArchitectureItem(Point p, String floorName)
        {
            return GetArchitectureItem(p, floorName, FireCompartmentArchitectureType.None);
        }

        /// <summary>
        /// Looks for a non-beam element on the same floor under the compartment and extends it
        /// upward to the compartment's top, so that a point in the gap above the element still
        /// counts. The match is returned as a copy re-labelled as Beam.
        /// </summary>
        private ArchitectureItem GetBeamArchitectureItem(Point p, String floorName, FireCompartmentArchitectureType filteredType, FireCompartmentItem fireCompartmentItem)
        {
            // This early return also guarantees that fireCompartmentItem is non-null below, since
            // Find passes None whenever the compartment is null.
            switch(filteredType)
            {
                case FireCompartmentArchitectureType.None:
                case FireCompartmentArchitectureType.Floor:
                    return null;


            }

            // Candidates come from the whole compartment box rather than the point, because the
            // point may lie above every element's stored range.
            List<ArchitectureItem> architectureItems = this.architectureItems.GetList(fireCompartmentItem.MinimumPoint, fireCompartmentItem.MaximumPoint);

            ArchitectureItem found = null;

            foreach (ArchitectureItem item in architectureItems)
            {
                if (item.FloorName != floorName)
                {
                    continue;
                }

                // Real beams are skipped here; they were already tried by GetArchitectureItem.
                if (item.ArchitectureType == FireCompartmentArchitectureType.Beam)
                {
                    continue;
                }



                // The search works on a clone so that the height changes below are made on the
                // copy and the stored item keeps its own fields.
                ArchitectureItem tmp = item.Clone();
                {
                    ArchitecturePlaneItem tmpPlane = tmp as ArchitecturePlaneItem;
                    if (tmpPlane != null)
                    {
                        // Example: element top Z 2.5 and compartment top Z 3.0 give a centre Z of
                        // 2.75 and a height of 0.5, a band covering just the gap between the two
                        // tops.
                        tmpPlane.Plane.Center.Z = (tmpPlane.MaximumPoint.Z + fireCompartmentItem.MaximumPoint.Z) * 0.5;
                        tmpPlane.Plane.Height = fireCompartmentItem.MaximumPoint.Z - tmpPlane.MaximumPoint.Z;


                        if (!tmpPlane.Contains(p))
                        {
                            continue;
                        }
                    }
                }




                {
                    ArchitectureArcPlaneItem tmpArc = tmp as ArchitectureArcPlaneItem;
                    if (tmpArc != null)
                    {
                        // The arc's base is moved to the element's top, and its depth spans up to
                        // the compartment's top.
                        tmpArc.Arc.Center.Z = tmpArc.MaximumPoint.Z;
                        tmpArc.Depth = fireCompartmentItem.MaximumPoint.Z - tmpArc.MaximumPoint.Z;

                        if (!tmpArc.Contains(p))
                        {
                            continue;
                        }
                    }
                }

                {
                    // At this point a plane or arc clone has passed its widened Contains test. The
                    // else branch below therefore accepts any non-polyface clone, including a type
                    // matching none of the three shapes.
                    ArchitecturePolyfaceItem tmpFace = tmp as ArchitecturePolyfaceItem;
                    if (tmpFace != null)
                    {
                        // A polyface that already contains the point needs no widening.
                        if (tmpFace.Polyface.AlternateContains(p))
                        {
                            found = tmp;
                            break;
                        }
                        else
                        {
                            // Builds a thin box standing on the polyface's lowest edge and
                            // reaching up to the compartment's top, then tests the point against
                            // it.
                            PointArray pts = tmpFace.Polyface.GetPoints();
                            Point min = pts.Minimum();

                            Boolean minZCount = false;
                            int minZIndex1 = 0;
                            int minZIndex2 = 0;
                            // Records the first and the last vertex at the minimum Z. With exactly
                            // one such vertex, minZIndex2 stays 0; with more than two, the middle
                            // ones are passed over.
                            for (int i = 0; i < pts.Count; ++i)
                            {
                                Point pt = pts[i];
                                if (Calc.IsNearValue(pt.Z, min.Z))
                                {
                                    if (minZCount == false)
                                    {
                                        minZIndex1 = i;
                                    }
                                    else
                                    {
                                        minZIndex2 = i;
                                    }

                                    minZCount = true;
                                }
                            }





                            // Example: lowest vertices at (0,0,1) and (4,0,1) with compartment top
                            // Z 3 give centre (2,0,1), width 4 and depth 2.
                            Box box = new Box();

                            box.Normal = Point.ZVector;
                            box.Vector = tmpFace.Polyface.Vector;
                            box.Center = (pts[minZIndex1] + pts[minZIndex2]) / 2;
                            box.Depth = fireCompartmentItem.MaximumPoint.Z - min.Z;
                            box.Width = pts[minZIndex1].Distance(pts[minZIndex2]);
                            // A height of 0.001 makes the box a thin slab, close to zero
                            // thickness.
                            box.Height = 0.001;


                            if (box.Contains(p))
                            {
                                found = tmp;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Reached for clones that are not polyfaces and survived the plane or arc
                        // checks above.
                        found = tmp;
                        break;
                    }
                }
            }

            if (found == null)
            {
                return null;
            }

            // Only the clone is re-labelled, so Find reports the beam name while the stored
            // element keeps its original type.
            found.ArchitectureType = FireCompartmentArchitectureType.Beam;

            GC.KeepAlive(this);

            return found;
        }

        /// <summary>
        /// Returns the first candidate route whose line passes through p; null if none.
        /// </summary>
        private RouteItem GetRouteItem(Point p)
        {
            List<RouteItem> routeItems = this.routeItems.GetList(p, p);

            foreach (RouteItem item in routeItems)
            {
                if (item.Contains(p))
                {
                    GC.KeepAlive(this);

                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Wall and ArcWall both map to the Wall entry of the value list; Beam returns a fixed
        /// literal; any other type yields "".
        /// </summary>
        private static String GetArchitectureName(FireCompartmentArchitectureType architectureType)
        {
            if (architectureType == FireCompartmentArchitectureType.Wall)
            {
                return Application.ValueLists[nameof(FireCompartmentEntityType)].get_NameOfValue(nameof(FireCompartmentEntityType.Wall));
            }
            if (architectureType == FireCompartmentArchitectureType.ArcWall)
            {
                return Application.ValueLists[nameof(FireCompartmentEntityType)].get_NameOfValue(nameof(FireCompartmentEntityType.Wall));
            }
            if (architectureType == FireCompartmentArchitectureType.Floor)
            {
                return Application.ValueLists[nameof(FireCompartmentEntityType)].get_NameOfValue(nameof(FireCompartmentEntityType.Floor));
            }
            if (architectureType == FireCompartmentArchitectureType.Beam)
            {
                return "梁";
            }

            return "";
        }

        /// <summary>
        /// Shows the value-list name for the kind when one exists and falls back to the raw Kind
        /// string otherwise.
        /// </summary>
        private static String GetPurposeKindName(PurposeCategory purposeCategory)
        {
            if (purposeCategory is null)
            {
                return "";
            }

            {
                // nameof(PurposeKind) yields the constant's identifier, "PurposeKind", which
                // happens to equal its value.
                String org = Application.ValueLists[nameof(PurposeKind)].get_NameOfValue(purposeCategory.Kind);
                // An empty or missing value-list name means the kind has no display entry, so the
                // raw kind is shown instead.
                if (String.IsNullOrEmpty(org))
                {
                    return purposeCategory.Kind ?? "";
                }
                else
                {
                    return org ?? "";
                }
            }


        }



        /// <summary>
        /// Prefers DisplayGroupName and falls back to GroupName when the display name is null or
        /// empty; a null category gives "".
        /// </summary>
        private static String GetPurposeGroupName(PurposeCategory purposeCategory)
        {
            if (purposeCategory is null)
            {
                return "";
            }

            if (String.IsNullOrEmpty(purposeCategory.DisplayGroupName))
            {
                return purposeCategory.GroupName ?? "";
            }
            else
            {
                return purposeCategory.DisplayGroupName ?? "";
            }
        }



        /// <summary>
        /// Prefers DisplayName and falls back to Name when the display name is null or empty; a
        /// null category gives "".
        /// </summary>
        private static String GetPurposeCategoryName(PurposeCategory purposeCategory)
        {
            if (purposeCategory is null)
            {
                return "";
            }

            if (String.IsNullOrEmpty(purposeCategory.DisplayName))
            {
                return purposeCategory.Name ?? "";
            }
            else
            {
                return purposeCategory.DisplayName ?? "";
            }
        }

        /// <summary>
        /// Turns null into "" so that the info fields hold empty strings rather than null for
        /// missing values.
        /// </summary>
        private static String GetSafeString(String s)
        {
            return s ?? "";
        }

        /// <summary>
        /// A compartment shape. Its minimum and maximum points are the range it is stored under,
        /// and FloorName is matched exactly during lookup.
        /// </summary>
        public abstract class FireCompartmentItem
        {
            public EntityKey EntityKey;
            public FireCompartmentDivisionType DivisionType;
            public String DivisionTypeName;
            public String DivisionName;
            public FireCompartmentArchitectureType ArchitectureType;
            public String FloorName;
            public Point MinimumPoint;
            public Point MaximumPoint;

            public abstract Boolean Contains(Point p);
        }

        /// <summary>
        /// A rectangular compartment surface; the point must lie on the plane, within tolerance,
        /// and inside the rectangle.
        /// </summary>
        public sealed class FireCompartmentPlaneItem : FireCompartmentItem
        {
            public Rectangle Plane;

            public sealed override Boolean Contains(Point p)
            {
                // The offset from the centre is measured against the normal; anything 0.001 or
                // more off the plane is rejected.
                Double d = System.Math.Abs(Point.Valvavan(p - Plane.Center, Plane.Normal));
                if (d >= 0.001)
                {
                    GC.KeepAlive(this);

                    return false;
                }

                // Example: with Width 2, the point is accepted only while the measured distance
                // along Vector is under 1.001.
                Double l1 = System.Math.Abs(Point.Valvavan(p - Plane.Center, Plane.Vector));
                if (l1 >= Plane.Width * 0.5 + 0.001)
                {
                    return false;
                }

                // The same half-size-plus-0.001 rule applies along YVector using Height.
                Point v2 = Plane.YVector;
                Double l2 = System.Math.Abs(Point.Valvavan(p - Plane.Center, v2));
                if (l2 >= Plane.Height * 0.5 + 0.001)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// A curved compartment surface: a circular arc swept along its normal by Depth.
        /// </summary>
        public sealed class FireCompartmentArcPlaneItem : FireCompartmentItem
        {
            public Arc Arc;
            public Double Depth;

            public sealed override Boolean Contains(Point p)
            {
                Point vec = p - Arc.Center;

                // d1 is the point's position along the normal; it must lie from 0 up to Depth,
                // with near-equal values at either end accepted.
                Double d1 = Point.Valvavan(vec, Arc.Normal);
                if (d1 < 0 && !Calc.IsNearZero(d1))
                {
                    GC.KeepAlive(this);

                    return false;
                }

                Double depth = this.Depth;
                if (d1 > depth && !Calc.IsNearValue(d1, depth))
                {
                    GC.KeepAlive(this);

                    return false;
                }

                Double d2 = Point.Valvavan(vec, Arc.Vector);

                Point yVector = Arc.YVector;
                Double d3 = Point.Valvavan(vec, yVector);

                // The in-plane distance from the arc centre must be near the radius, so only
                // points on the curved surface pass, not points inside it.
                Double div = System.Math.Sqrt(d3 * d3 + d2 * d2);
                if (!Calc.IsNearValue(div, Arc.Radius))
                {
                    GC.KeepAlive(this);

                    return false;
                }

                // Example: d2 = 0 and d3 = Radius give Atan2 = π/2, that is 90 degrees, which must
                // fall in the arc's angle range.
                Boolean b = Arc.IsInAngleRange(Angle.ToDegree(System.Math.Atan2(d3, d2)));
                GC.KeepAlive(this);

                return b;
            }
        }

        /// <summary>
        /// A polygonal compartment face. The point must first lie in the face's plane and then pass
        /// AlternateContains.
        /// </summary>
        public sealed class FireCompartmentPolyfaceItem : FireCompartmentItem
        {
            public Polyface Polyface;

            public sealed override Boolean Contains(Point p)
            {
                Polyface polyface = Polyface;
                // This is the static Plane.Contains taking a point on the plane and its normal,
                // not a field of this item.
                if (!Plane.Contains(polyface.Point, polyface.Normal, p))
                {
                    GC.KeepAlive(this);

                    return false;
                }

                Boolean b = Polyface.AlternateContains(p);
                GC.KeepAlive(this);

                return b;
            }
        }

        /// <summary>
        /// A building element that a compartment may be pierced through. Clone lets the beam
        /// fallback change height fields without touching the stored item.
        /// </summary>
        public abstract class ArchitectureItem
        {
            public EntityKey EntityKey;
            public FireCompartmentArchitectureType ArchitectureType;
            public String ArchitectureMaterial;
            public String FloorName;
            public Point MinimumPoint;
            public Point MaximumPoint;

            public abstract Boolean Contains(Point p);
            /// <summary>
            /// Each subclass copies the shared fields plus its own shape data.
            /// </summary>
            public abstract ArchitectureItem Clone();
        }

        /// <summary>
        /// The same rectangle test as FireCompartmentPlaneItem, with the same 0.001 tolerances.
        /// </summary>
        public sealed class ArchitecturePlaneItem : ArchitectureItem
        {
            public Rectangle Plane;

            public sealed override Boolean Contains(Point p)
            {
                Double d = System.Math.Abs(Point.Valvavan(p - Plane.Center, Plane.Normal));
                if (d >= 0.001)
                {
                    GC.KeepAlive(this);

                    return false;
                }

                Double l1 = System.Math.Abs(Point.Valvavan(p - Plane.Center, Plane.Vector));
                if (l1 >= Plane.Width * 0.5 + 0.001)
                {
                    return false;
                }

                Point v2 = Plane.YVector;
                Double l2 = System.Math.Abs(Point.Valvavan(p - Plane.Center, v2));
                if (l2 >= Plane.Height * 0.5 + 0.001)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// The rectangle is assigned, not cloned, unlike the polyface variant, which calls
            /// Polyface.Clone.
            /// </summary>
            public sealed override ArchitectureItem Clone()
            {
                ArchitecturePlaneItem item = new ArchitecturePlaneItem();

                item.EntityKey = EntityKey;
                item.ArchitectureType = ArchitectureType;
                item.ArchitectureMaterial = ArchitectureMaterial;
                item.FloorName = FloorName;
                item.MinimumPoint = MinimumPoint;
                item.MaximumPoint = MaximumPoint;

                item.Plane = Plane;

                return item;
            }
        }

        /// <summary>
        /// The same arc-surface test as FireCompartmentArcPlaneItem; the beam fallback sets Depth
        /// to reach the compartment's top.
        /// </summary>
        public sealed class ArchitectureArcPlaneItem : ArchitectureItem
        {
            public Arc Arc;
            public Double Depth;

            public sealed override Boolean Contains(Point p)
            {
                Point vec = p - Arc.Center;

                Double d1 = Point.Valvavan(vec, Arc.Normal);
                if (d1 < 0 && !Calc.IsNearZero(d1))
                {
                    GC.KeepAlive(this);

                    return false;
                }

                Double depth = this.Depth;
                if (d1 > depth && !Calc.IsNearValue(d1, depth))
                {
                    GC.KeepAlive(this);

                    return false;
                }

                Double d2 = Point.Valvavan(vec, Arc.Vector);

                Point yVector = Arc.YVector;
                Double d3 = Point.Valvavan(vec, yVector);

                Double div = System.Math.Sqrt(d3 * d3 + d2 * d2);
                if (!Calc.IsNearValue(div, Arc.Radius))
                {
                    GC.KeepAlive(this);

                    return false;
                }

                Boolean b = Arc.IsInAngleRange(Angle.ToDegree(System.Math.Atan2(d3, d2)));
                GC.KeepAlive(this);

                return b;
            }

            /// <summary>
            /// Arc and Depth are copied by assignment together with the shared fields.
            /// </summary>
            public sealed override ArchitectureItem Clone()
            {
                ArchitectureArcPlaneItem item = new ArchitectureArcPlaneItem();

                item.EntityKey = EntityKey;
                item.ArchitectureType = ArchitectureType;
                item.ArchitectureMaterial = ArchitectureMaterial;
                item.FloorName = FloorName;
                item.MinimumPoint = MinimumPoint;
                item.MaximumPoint = MaximumPoint;
                 
                item.Arc = Arc;
                item.Depth = Depth;

                return item;
            }
        }

        /// <summary>
        /// The same plane-then-AlternateContains test as FireCompartmentPolyfaceItem.
        /// </summary>
        public sealed class ArchitecturePolyfaceItem : ArchitectureItem
        {
            public Polyface Polyface;

            public sealed override Boolean Contains(Point p)
            {
                Polyface polyface = Polyface;
                if (!Plane.Contains(polyface.Point, polyface.Normal, p))
                {
                    GC.KeepAlive(this);

                    return false;
                }

                Boolean b = Polyface.AlternateContains(p);
                GC.KeepAlive(this);

                return b;
            }

            public sealed override ArchitectureItem Clone()
            {
                ArchitecturePolyfaceItem item = new ArchitecturePolyfaceItem();

                item.EntityKey = EntityKey;
                item.ArchitectureType = ArchitectureType;
                item.ArchitectureMaterial = ArchitectureMaterial;
                item.FloorName = FloorName;
                item.MinimumPoint = MinimumPoint;
                item.MaximumPoint = MaximumPoint;

                // The polyface is duplicated through its own Clone rather than shared with the
                // source item.
                item.Polyface = Polyface.Clone();

                GC.KeepAlive(this);

                return item;
            }
        }

        /// <summary>
        /// A route segment, stored under its line's end points and carrying the purpose data that
        /// Find copies into the result.
        /// </summary>
        public sealed class RouteItem
        {
            public EntityKey EntityKey;
            public Line RouteLine;
            public EntityKey PurposeEntityKey;
            public PurposeCategory PurposeCategory;
            public String PurposeName;
            public String FormatedSize;
            public String PartsSubSet;

            /// <summary>
            /// A point counts as inside the route only when it is on the route line, as judged by
            /// Line.IsOnLine.
            /// </summary>
            public Boolean Contains(Point p)
            {
                Boolean b = RouteLine.IsOnLine(p);
                GC.KeepAlive(this);

                return b;
            }
        }
    }
}
