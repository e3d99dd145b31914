/*
 * Keeps one cached snapshot of a part's exported geometry, so that a later entity can be tested
 * for being the same part. The static helpers turn an entity into two things: a filtered set of
 * keyed primitives (body, symbol and generic shapes) moved into a local frame, and a cleared,
 * normalized clone of its chained items. RegisterEntity stores these together with the parts full
 * ID, a classification/group key and a property map. IsSameParts rebuilds them for another entity
 * and compares them field by field, so both sides must be built with the same containsSymbol
 * value. Copy, Read and Write move the five cached fields between instances and to and from the
 * dictionary file format under indexed key prefixes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;

using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// キャッシュクラス
    /// </summary>
    [Serializable]
    public class RevitExportPartsCache : SystemEntity
    {
        #region private
        //
        //  メンバ変数
        //
        private Primitives.Primitives primitives;
        /// <summary>
        /// Normalized chained items from GetEntityChainedItems. IsSameParts matches them against
        /// the entity's items as an unordered collection using ChainedItem.IsEquals.
        /// </summary>
        private ChainedItems chainedItems;
        /// <summary>
        /// Maps property ID to value and is compared by exact string equality. It is filled by
        /// copying entries and is never reassigned, so the dictionary the constructor creates is
        /// used for the life of the object.
        /// </summary>
        private Dictionary<string, string> propertyDictionary;
        /// <summary>
        /// Full parts ID of the registered PartsEntity. When it is null or empty, a non-parts
        /// entity passes the ID check in IsSameParts; a parts entity passes only when its FullID
        /// equals this value.
        /// </summary>
        private string partsFullID;
        /// <summary>
        /// The classification key and group key from the AggregateData, joined with a backslash.
        /// For example, keys "A" and "B" give "A\B", and a null key contributes an empty string.
        /// </summary>
        private string bunruiGroupKey;

        /// <summary>
        /// Creates the three collections empty. Copy and Read add into them and RegisterEntity
        /// clears the property map, so they must exist before any of those run.
        /// </summary>
        public RevitExportPartsCache()
        {
            this.primitives = new Primitives.Primitives();
            this.chainedItems = new ChainedItems();
            this.propertyDictionary = new Dictionary<string, string>();
        }

        /// <summary>
        /// エンティティのプリミティブを取得します（図示ラベル含む）
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <param name="containsSymbol">記号線を含めるかどうか</param>
        /// <returns></returns>
        public static Primitives.Primitives GetEntityPrimitives(Entity entity, Boolean containsSymbol)
        {
            Primitives.Primitive primitive;
            Primitives.Primitives primitives1;
            Primitives.Primitives primitives;
            Primitives.Primitives primitives3;
            String text;
            ICreatePrimitiveList createPrimitiveList;
            PrimitiveList primitiveList;
            Primitive primitive2;
            Primitive primitive3;
            Damper damper;
            // The shading surface is passed to both the part's Revit primitive call and the damper
            // alignment mark call.
            ValleLia.Drawing.ShadingDrawingSurface drawingSurface = new ValleLia.Drawing.ShadingDrawingSurface();
            // primitives1 collects raw primitives under a prefix for each source: __RDB_ for the
            // part's own Revit primitives, __RSN_ for symbol lines and __RGN_(n) for generic list
            // items. The prefixes keep keys from different sources apart and let
            // NormalizeEntityPrimitives recognise symbol entries.
            primitives1 = new Primitives.Primitives();
            String key;
            String symbolKey;
            Primitive primitive5;
            Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator;
            List<Primitive>.Enumerator enumerator3;
            // A parts entity gives keyed Revit primitives, optionally plus symbol lines. Any other
            // entity contributes only if it implements ICreatePrimitiveList; otherwise the result
            // is an empty collection.
            if (entity is PartsEntity)
            {
                PartsEntity partsEntity = (PartsEntity)entity;
                primitives = partsEntity.GetRevitPrimitives(drawingSurface);
                Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator2;
                if (primitives != null)
                {
                    // A damper whose mark display is off still gets its alignment mark here,
                    // stored under "mark", which becomes "__RDB_mark" after prefixing. A null mark
                    // adds nothing.
                    if (partsEntity is Damper)
                    {
                        damper = (Damper)partsEntity;
                        if (!(damper.DisplayMark))
                        {
                            primitive3 = damper.GetPrimitiveAlignmentMark(drawingSurface);
                            if (!(primitive3 == null))
                            {
                                primitives["mark"] = primitive3;
                            }
                        }
                    }
                    enumerator = primitives.Keys.GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            text = enumerator.Current;
                            primitive2 = primitives[text];
                            primitives1.Add("__RDB_" + text, primitive2);
                        }
                        while (enumerator.MoveNext());
                    }
                }
                // Symbol lines are only added for facility entities. GetEntityPrimitives_Symbol
                // has already placed them relative to its own base point and rotated them, which
                // is why normalization later skips the __RSN_ keys.
                if (containsSymbol)
                {
                    FacilityEntity entity2 = partsEntity as FacilityEntity;
                    if (!(entity2 == null))
                    {
                        primitives3 = Facility.RevitExportPartsCache.GetEntityPrimitives_Symbol(entity2);
                        if (!(primitives3 == null))
                        {
                            enumerator2 = primitives3.Keys.GetEnumerator();
                            if (enumerator2.MoveNext())
                            {
                                do
                                {
                                    symbolKey = enumerator2.Current;
                                    primitives1.Add("__RSN_" + symbolKey, primitives3[symbolKey]);
                                }
                                while (enumerator2.MoveNext());
                            }
                        }
                    }
                }
            }
            else
            {
                createPrimitiveList = (entity as ICreatePrimitiveList);
                if (!(createPrimitiveList == null))
                {
                    primitiveList = createPrimitiveList.CreatePrimitiveList();
                    if (!(primitiveList == null))
                    {
                        // Generic primitives have no keys of their own, so they are numbered in
                        // list order: the first becomes "__RGN_(0)", the second "__RGN_(1)", and
                        // so on.
                        Int32 genericNo = 0;
                        enumerator3 = primitiveList.GetEnumerator();
                        if (enumerator3.MoveNext())
                        {
                            do
                            {
                                primitive5 = enumerator3.Current;
                                primitives1.Add("__RGN_(" + genericNo + ")", primitive5);
                                genericNo += 1;
                            }
                            while (enumerator3.MoveNext());
                        }
                    }
                }
            }
            // Filtering pass. Text marks, points, point sets, arrowed lines, arrowed-plane lines,
            // offset lines and hatches are dropped, and plain text survives only for dampers. Each
            // kept primitive is stored as its Clone under the same prefixed key.
            Primitives.Primitives primitives4 = new Primitives.Primitives();
            Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator4 = primitives1.Keys.GetEnumerator();
            if (enumerator4.MoveNext())
            {
                do
                {
                    key = enumerator4.Current;
                    primitive = primitives1[key];
                    if (!(primitive is TextMark) && !(primitive is Primitives.Point) && !(primitive is Points) && !(primitive is LineArrowed) && !(primitive is LineArrowedPlane) && !(primitive is LineOffset) && !(primitive is Hatch))
                    {
                        if (!(primitive is Primitives.Text) || (entity is Damper))
                        {
                            primitives4.Add(key, primitive.Clone());
                        }
                    }
                }
                while (enumerator4.MoveNext());
            }
            // Normalization moves and rotates the clones in place, giving primitives relative to
            // the entity's own offset and plane. This lets IsSameParts compare entities that are
            // placed and oriented differently in the model.
            Facility.RevitExportPartsCache.NormalizeEntityPrimitives(entity, primitives4);
            return primitives4;
        }

        /// <summary>
        /// エンティティの記号線のプリミティブを取得します
        /// </summary>
        /// <param name="fEntity">生産設備エンティティ</param>
        /// <returns></returns>
        private static Primitives.Primitives GetEntityPrimitives_Symbol(FacilityEntity fEntity)
        {
            // basePoint is the origin the symbol lines are expressed from. It starts at the
            // entity's base point and is replaced in the two shape cases below.
            Point basePoint = fEntity.BasePoint;
            // For shape types starting with "C", GetSameBox is first applied to the bounding box
            // with the reversed vector of the first chained item whose No is not negative. The
            // base point then becomes that box's center offset by Normal times Depth.
            if (!String.IsNullOrEmpty(fEntity.PartsShapeType) && fEntity.PartsShapeType.StartsWith("C"))
            {
                Box boundingBox = fEntity.GetBoundingBox();
                if (!(fEntity.ChainedItems == null))
                {
                    foreach (ChainedItem chainedItem in fEntity.ChainedItems.Values)
                    {
                        if (chainedItem.No < 0)
                        {
                            continue;
                        }
                        Point point = -chainedItem.Vector;
                        boundingBox = boundingBox.GetSameBox(point);
                        break;
                    }
                }
                Point point2 = boundingBox.Normal * boundingBox.Depth;
                basePoint = boundingBox.Center + point2;
            }
            else if (fEntity is Damper && !(fEntity.ChainedItems == null) && fEntity.ChainedItems.Count == 2 && !(fEntity.get_ChainedItem(1) == null) && !(fEntity.get_ChainedItem(2) == null))
            {
                // For a damper with exactly two chained items, the base point is their midpoint;
                // for example, (0,0,0) and (300,0,0) give (150,0,0). This matches the offset
                // NormalizeEntityGetOffsetAndMatrix uses for dampers.
                basePoint = (fEntity.get_ChainedItem(1).Point + fEntity.get_ChainedItem(2).Point) * 0.5;
            }
            // The symbol drawn from the parts item is preferred. Only when that gives null or an
            // empty set are bend arcs or extension lines built from the chained items.
            Primitives.Primitives primitives = Facility.RevitExportPartsCache.GetEntityPrimitives_SymbolAtParts(fEntity, basePoint);
            if (primitives == null || primitives.Count == 0)
            {
                primitives = new Primitives.Primitives();
                ContainerNode containerNode = fEntity.GetContainerNode();
                // The fallback needs a container node and chained items 1 and 2. Without them the
                // method returns an empty collection, not null.
                if (!(containerNode == null) && !(fEntity.ChainedItems == null) && fEntity.ChainedItems.Count >= 2 && !(fEntity.get_ChainedItem(1) == null) && !(fEntity.get_ChainedItem(2) == null))
                {
                    // isFlexible comes from the container node's movement. isSleeve means exactly
                    // two chained items, and isParallel compares the two connection vectors.
                    Boolean isFlexible = containerNode.Movement.IsFlexible();
                    Boolean isSleeve = fEntity.ChainedItems.Count == 2;
                    Boolean isParallel = ValleLia.Math.Point.IsParallel(fEntity.get_ChainedItem(1).Vector, fEntity.get_ChainedItem(2).Vector);
                    Point vector = fEntity.get_ChainedItem(1).Point - fEntity.get_ChainedItem(2).Point;
                    Point vector2 = fEntity.get_ChainedItem(1).Normal;
                    // bLinear holds when the Valvavan value of point 1 minus point 2 with item 1's
                    // Normal is near zero, or, failing that, the same test with item 1's YVector.
                    // Together with isParallel, it decides whether a straight line joins the two
                    // ends.
                    Boolean bLinear = ValleLia.Math.Calc.IsNearZero(Point.Valvavan(vector, vector2));
                    if (!bLinear)
                    {
                        Point vector3 = fEntity.get_ChainedItem(1).YVector;
                        Point point3 = fEntity.get_ChainedItem(2).Point;
                        bLinear = ValleLia.Math.Calc.IsNearZero(Point.Valvavan(fEntity.get_ChainedItem(1).Point - point3, vector3));
                    }
                    // Case order matters. A flexible, non-parallel two-end item becomes an arc,
                    // and a parallel, linear two-end item becomes a straight line. Everything
                    // else, including items with three or more ends, gets one extension line per
                    // chained item.
                    if (isSleeve && isFlexible && !isParallel)
                    {
                        ChainedItem chainedItem2;
                        ChainedItem chainedItem3;
                        Arc arc = default(Arc);
                        // PipeBend and ElPipeBend carry their own BendArc. Any other flexible
                        // sleeve gets an arc derived from its two connection points and
                        // directions.
                        if (fEntity is PipeBend)
                        {
                            arc = ((PipeBend)fEntity).BendArc;
                        }
                        else if (fEntity is ElPipeBend)
                        {
                            arc = ((ElPipeBend)fEntity).BendArc;
                        }
                        else
                        {
                            chainedItem2 = fEntity.get_ChainedItem(1);
                            chainedItem3 = fEntity.get_ChainedItem(2);
                            Point vector4 = -chainedItem2.Vector;
                            Point vector5 = -chainedItem3.Vector;
                            // The arc normal is the unit cross product of the two reversed
                            // connection vectors. The arc's reference vector is the unit cross
                            // product of that normal with item 1's vector, so it lies in the arc
                            // plane.
                            Point vector6 = Point.Cross(vector5, vector4);
                            Point point4 = vector6.UnitVector();
                            arc.Normal = point4;
                            Point vector7 = Point.Cross(arc.Normal, chainedItem2.Vector);
                            Point point5 = vector7.UnitVector();
                            arc.Vector = point5;
                            Matrix matrix = ValleLia.Math.Matrix.ToPlane(arc.Normal, arc.Vector);
                            // Each connection point gets a line in the arc plane, perpendicular to
                            // its connection direction. The crossing of the two lines is taken as
                            // the arc center.
                            Point point6 = Point.Cross(arc.Normal, chainedItem2.Vector);
                            Point point7 = chainedItem2.Point + point6;
                            Line line = new Line(chainedItem2.Point, point7);
                            Point point8 = Point.Cross(arc.Normal, chainedItem3.Vector);
                            Point point9 = chainedItem3.Point + point8;
                            Line line2 = new Line(chainedItem3.Point, point9);
                            // Both lines are transformed into plane coordinates so the crossing
                            // can be found with an XY intersection. The center then takes line.S's
                            // Z and is mapped back with FromPlane.
                            line.op_MultiplicationAssignment(matrix);
                            line2.op_MultiplicationAssignment(matrix);
                            Point point10 = default(Point);
                            Line.GetCrossPointXY(line.S, line.E, line2.S, line2.E, ref point10);
                            // The radius is the in-plane distance from the center to connection
                            // point 1. For example, a plane-space center at (0,0) and point 1 at
                            // (500,0) give a radius of 500.
                            arc.Radius = point10.DistanceXY(line.S);
                            point10.Z = line.S.Z;
                            Matrix matrix2 = ValleLia.Math.Matrix.FromPlane(arc.Normal, arc.Vector);
                            point10.op_MultiplicationAssignment(matrix2);
                            arc.Center = point10;
                            // The arc starts at angle 0 and sweeps by the AngleXY value of the
                            // reversed first line's vector measured to the second line's vector.
                            arc.StartAngle = 0.0;
                            Point point11 = line2.Vector;
                            Point point12 = -line.Vector;
                            arc.SweepAngle = point12.AngleXY(point11);
                        }
                        // Like every fallback symbol, the arc is moved by minus basePoint and
                        // rotated into the entity's Normal/Vector plane, then stored under
                        // "BendArc".
                        Primitives.Arc primitive6 = new Primitives.Arc();
                        primitive6.Shape = arc;
                        Point point13 = -basePoint;
                        primitive6.Move(point13);
                        Point vector8 = fEntity.Vector;
                        Matrix matrix3 = ValleLia.Math.Matrix.ToPlane(fEntity.Normal, vector8);
                        primitive6.Rotate(matrix3);
                        primitives.Add("BendArc", primitive6);
                    }
                    else if (isSleeve && isParallel && bLinear)
                    {
                        // The straight case joins connection point 1 to connection point 2 and
                        // stores the line as ExtLine(0).
                        Primitives.Line line3 = new Primitives.Line();
                        Point point15 = fEntity.get_ChainedItem(1).Point;
                        line3.Shape.S = point15;
                        Point point17 = fEntity.get_ChainedItem(2).Point;
                        line3.Shape.E = point17;
                        Point point18 = -basePoint;
                        line3.Move(point18);
                        Point vector11 = fEntity.Vector;
                        Matrix matrix4 = ValleLia.Math.Matrix.ToPlane(fEntity.Normal, vector11);
                        line3.Rotate(matrix4);
                        primitives.Add("ExtLine(0)", line3);
                        // For a wedge node, a second line runs from point 1 along its connection
                        // vector to where that ray crosses the parent route line. Its length is
                        // the Valvavan value of the crossing point minus point 1 with the ray
                        // direction. If the lines do not cross, or there is no parent route node,
                        // only ExtLine(0) remains.
                        if (containerNode.IsWedgeNode())
                        {
                            ContainerNode wedgeParentRouteNode = containerNode.GetWedgeParentRouteNode();
                            if (!(wedgeParentRouteNode == null))
                            {
                                Line line5 = wedgeParentRouteNode.Movement.GetLine();
                                Point vector12 = fEntity.get_ChainedItem(1).Vector;
                                Point point19 = fEntity.get_ChainedItem(1).Point + vector12;
                                Point point20 = fEntity.get_ChainedItem(1).Point;
                                Line line6 = new Line(point20, point19);
                                Line line7 = default(Line);
                                if (Line.GetCrossPoint(line5.S, line5.E, line6.S, line6.E, ref line7))
                                {
                                    Point vector13 = line6.Vector;
                                    Double length = Point.Valvavan(line7.S - line6.S, vector13);
                                    Primitives.Line line8 = new Primitives.Line();
                                    Point point21 = fEntity.get_ChainedItem(1).Point;
                                    line8.Shape.S = point21;
                                    Point point22 = fEntity.get_ChainedItem(1).Vector * length;
                                    Point point23 = fEntity.get_ChainedItem(1).Point + point22;
                                    line8.Shape.E = point23;
                                    Point point24 = -basePoint;
                                    line8.Move(point24);
                                    Point vector14 = fEntity.Vector;
                                    Matrix matrix5 = ValleLia.Math.Matrix.ToPlane(fEntity.Normal, vector14);
                                    line8.Rotate(matrix5);
                                    primitives.Add("ExtLine(1)", line8);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Default case: each chained item farther than 0.001 from the base point
                        // gets a line of that distance, ending at the connection point and
                        // starting back along its vector. For example, point (100,0,0), vector
                        // (1,0,0) and a base at the origin give a line from (0,0,0) to (100,0,0),
                        // keyed ExtLine(No).
                        Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator4 = fEntity.ChainedItems.Values.GetEnumerator();
                        if (enumerator4.MoveNext())
                        {
                            ChainedItem chainedItem4;
                            do
                            {
                                chainedItem4 = enumerator4.Current;
                                Double distance = chainedItem4.Point.Distance(basePoint);
                                if (distance > 0.001)
                                {
                                    Primitives.Line line9 = new Primitives.Line();
                                    Point point25 = chainedItem4.Vector * distance;
                                    Point point26 = chainedItem4.Point - point25;
                                    line9.Shape.S = point26;
                                    Point point27 = chainedItem4.Point;
                                    line9.Shape.E = point27;
                                    Point point28 = -basePoint;
                                    line9.Move(point28);
                                    Point vector15 = fEntity.Vector;
                                    Matrix matrix6 = ValleLia.Math.Matrix.ToPlane(fEntity.Normal, vector15);
                                    line9.Rotate(matrix6);
                                    primitives.Add("ExtLine(" + chainedItem4.No + ")", line9);
                                }
                            }
                            while (enumerator4.MoveNext());
                        }
                    }
                }
            }
            return primitives;
        }

        /// <summary>
        /// Builds symbol primitives from the entity's symbol parts item, scaled to fit between the
        /// base point and the chained items, plus extension lines for the part of each connection
        /// distance that the scaled symbol leaves uncovered. It returns null when there is no scale
        /// key, no parts item, no chained items, or no primitive other than points, which sends
        /// GetEntityPrimitives_Symbol to its fallback.
        /// </summary>
        private static Primitives.Primitives GetEntityPrimitives_SymbolAtParts(FacilityEntity fEntity, Point basePoint)
        {
            string scaleKey = fEntity.GetSymbolScaleKey();
            if (String.IsNullOrEmpty(scaleKey))
            {
                return null;
            }

            {
                // The fifth entry of the default size table for this scale key is the single
                // length used whenever a chained item's own property gives nothing usable.
                Double[] sizeDefault = ValleLia.Tools.SingleLineSetting.GetSymbolSizeDefault(scaleKey);
                Double double1 = sizeDefault[4];
                PartsItem symbolPartsItem = fEntity.GetSymbolPartsItem();
                if (symbolPartsItem == null)
                {
                    return null;
                }
                Dictionary<short, Double> chainedItemSingleLengthDictionary = new Dictionary<short, Double>();
                Double symbolScale = -1.0;
                if (!(fEntity.ChainedItems == null))
                {
                    Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator = fEntity.ChainedItems.Values.GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        ChainedItem chainedItem;
                        do
                        {
                            chainedItem = enumerator.Current;
                            // The property looked up is the base name followed by a circled digit
                            // for chain numbers 1 to 4. Any other number uses the base name alone.
                            String PropertyName = "単線距離";
                            switch (chainedItem.No)
                            {
                                case 1: PropertyName = PropertyName + "①"; break;
                                case 2: PropertyName = PropertyName + "②"; break;
                                case 3: PropertyName = PropertyName + "③"; break;
                                case 4: PropertyName = PropertyName + "④"; break;
                            }

                            // double1 is passed as GetPropertyValue's fallback argument, and a
                            // result near zero is also replaced by double1. This also keeps the
                            // division below off a zero length unless the default itself is zero.
                            Double double2 = StringConvert.ToDouble(symbolPartsItem.GetPropertyValue(PropertyName, double1.ToString()));
                            if (Calc.IsNearZero(double2))
                            {
                                double2 = double1;
                            }
                            // Each length is stored by chain number so the extension-line pass
                            // below can subtract the scaled symbol length for the same item.
                            chainedItemSingleLengthDictionary[chainedItem.No] = double2;

                            // symbolScale is the smallest ratio, over all chained items, of the
                            // absolute Valvavan value of base point minus connection point with
                            // the connection vector, divided by that item's single length. For
                            // example, values 150 and 100 with lengths of 50 each give ratios 3
                            // and 2, so the scale is 2.
                            Double double3 = System.Math.Abs(Point.Valvavan(basePoint - chainedItem.Point, chainedItem.Vector)) / double2;
                            if (symbolScale < 0.0 || double3 < symbolScale)
                            {
                                symbolScale = double3;
                            }
                        }
                        while (enumerator.MoveNext());

                        if (!(symbolScale < 0.0))
                        {
                            // A fixed layout, a viewport at scale 1 with a zero view in dynamic
                            // drawing mode, and an alignment with Z normal, X vector and unit
                            // scales are the conditions under which the parts item is asked for
                            // its primitives.
                            ValleLia.Drawing.Layout drawingLayout = new ValleLia.Drawing.Layout();
                            drawingLayout.ID = 2147483652U;
                            Math.View View = new Math.View(0, 0, 0);
                            ValleLia.Drawing.Viewport viewport = new ValleLia.Drawing.Viewport();
                            viewport.ID = 2147483651U;
                            viewport.Layout = drawingLayout;
                            viewport.View = View;
                            viewport.Scale = 1.0;
                            viewport.CreateDrawEntityMode = CreateDrawEntityMode.DYNAMIC;
                            PartsAlignmentInfo alignmentInfo = default(PartsAlignmentInfo);
                            alignmentInfo.Normal = Point.ZVector;
                            alignmentInfo.Vector = Point.XVector;
                            alignmentInfo.Scale = 1.0;
                            alignmentInfo.ScaleX = 1.0;
                            alignmentInfo.ScaleY = 1.0;
                            alignmentInfo.ScaleZ = 1.0;
                            PartsFolder partsFolder = fEntity.GetPartsFolder();
                            Matrix matrix = Matrix.Identity;
                            // With a parts folder, matrix becomes a rotation about the X vector by
                            // minus the folder's AngleX and is applied to every symbol primitive
                            // below. Without a parts folder it stays the identity.
                            if (!(partsFolder == null))
                            {
                                Point point2 = alignmentInfo.Normal;
                                Point point3 = alignmentInfo.Vector;
                                Double double4 = -partsFolder.SpotInfo.AngleX;
                                matrix = Matrix.RotationV(point3, double4);
                                point2.op_MultiplicationAssignment(matrix);
                                point3.op_MultiplicationAssignment(matrix);
                            }
                            Primitives.Primitives primitives = symbolPartsItem.GetPrimitives(alignmentInfo, viewport);
                            if (!(primitives == null) && primitives.Count != 0)
                            {
                                // Keys starting with "FPipe" are collected first and removed after
                                // the loop, because removing entries while enumerating a
                                // dictionary's keys would invalidate the enumerator.
                                List<String> deleteKeyList = new List<string>();
                                Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator6 = primitives.Keys.GetEnumerator();
                                if (enumerator6.MoveNext())
                                {
                                    String key;
                                    do
                                    {
                                        key = enumerator6.Current;
                                        if (key.StartsWith("FPipe"))
                                        {
                                            deleteKeyList.Add(key);
                                        }
                                    }
                                    while (enumerator6.MoveNext());
                                }
                                foreach (String deleteKey in deleteKeyList)
                                {
                                    primitives.Remove(deleteKey);
                                }
                                Primitives.Primitives primitives2 = new Primitives.Primitives();
                                // bPoint stays true only while every primitive seen is a point. A
                                // symbol made only of points returns null, so the caller builds
                                // its own lines instead.
                                Boolean bPoint = true;
                                Dictionary<String, Primitive>.KeyCollection.Enumerator enumerator8 = primitives.Keys.GetEnumerator();
                                if (enumerator8.MoveNext())
                                {
                                    String primitiveKey;
                                    Primitive primitive;
                                    do
                                    {
                                        primitiveKey = enumerator8.Current;
                                        primitive = primitives[primitiveKey].Clone();
                                        bool bPoint2;
                                        if (primitive is Primitives.Point)
                                        {
                                            bPoint2 = bPoint;
                                        }
                                        else
                                        {
                                            bPoint2 = false;
                                        }
                                        bPoint = bPoint2;
                                        // Each primitive is a clone scaled by symbolScale and
                                        // rotated by the folder matrix. Unlike the extension
                                        // lines, it is not moved by minus basePoint or rotated
                                        // into the entity plane.
                                        primitive.Scale(symbolScale);
                                        primitive.Rotate(matrix);
                                        primitives2.Add(primitiveKey, primitive);
                                    }
                                    while (enumerator8.MoveNext());
                                    if (!bPoint)
                                    {
                                        Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator9 = fEntity.ChainedItems.Values.GetEnumerator();
                                        if (enumerator9.MoveNext())
                                        {
                                            ChainedItem chainedItem2;
                                            do
                                            {
                                                chainedItem2 = enumerator9.Current;
                                                Double double5 = chainedItem2.Point.Distance(basePoint);
                                                // The extension covers what the scaled symbol leaves
                                                // of each connection distance. With distance 150,
                                                // single length 50 and scale 2, the line is 150 -
                                                // 100 = 50 long and ends at the connection point;
                                                // remainders of 0.001 or less add nothing.
                                                Double double6 = double5 - chainedItemSingleLengthDictionary[chainedItem2.No] * symbolScale;
                                                if (double6 > 0.001)
                                                {
                                                    Primitives.Line line = new Primitives.Line();
                                                    Point point5 = chainedItem2.Vector * double6;
                                                    Point point6 = chainedItem2.Point - point5;
                                                    line.Shape.S = point6;
                                                    Point point7 = chainedItem2.Point;
                                                    line.Shape.E = point7;
                                                    Point point8 = -basePoint;
                                                    line.Move(point8);
                                                    Point vector = fEntity.Vector;
                                                    Matrix matrix2 = ValleLia.Math.Matrix.ToPlane(fEntity.Normal, vector);
                                                    line.Rotate(matrix2);
                                                    primitives2.Add("ExtLine(" + chainedItem2.No + ")", line);
                                                }
                                            }
                                            while (enumerator9.MoveNext());
                                        }
                                        return primitives2;
                                    }
                                }
                                // Reached when only point primitives remain, or when removing the
                                // FPipe keys left an empty set.
                                return null;
                            }
                            // The parts item gave null or no primitives at all.
                            return null;
                        }
                        return null;
                    }
                }
            }
            
            // Also reached when the entity has no chained items.
            return null;
        }

        /// <summary>
        /// エンティティのチェインドアイテムを取得します
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns></returns>
        public static ChainedItems GetEntityChainedItems(Entity entity)
        {
            ChainedItems chainedItems;
            if (entity is FacilityEntity)
            {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity != null && facilityEntity.ChainedItems != null)
                {
                    // The entity's items are cloned and then cleared of insert length, length,
                    // single length, end connection and scope. Two parts that differ only in those
                    // fields therefore produce matching cached items.
                    chainedItems = facilityEntity.ChainedItems.Clone();
                    Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator = chainedItems.Values.GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            ChainedItem chainedItem = enumerator.Current;
                            chainedItem.InsertLength = 0.0;
                            chainedItem.Length = 0.0;
                            chainedItem.SingleLength = 0.0;
                            chainedItem.ConnectEnd = false;
                            chainedItem.Scope = ChainedItem.ConnectScope.FREE;
                        }
                        while (enumerator.MoveNext());
                    }
                    // The cleared items are then moved and rotated with the same offset and plane
                    // matrix used for the primitives.
                    Facility.RevitExportPartsCache.NormalizeEntityChainedItems(entity, chainedItems);
                    return chainedItems;
                }
            }
            // Non-facility entities, and facility entities without chained items, give an empty
            // collection, so IsSameParts compares a chained count of zero.
            return new ChainedItems();
        }

        /// <summary>
        /// Moves every non-symbol primitive by the entity's offset and rotates it by the plane
        /// matrix from NormalizeEntityGetOffsetAndMatrix. Text primitives get one more rotation
        /// into their own Normal/Vector plane. For a sleeve that is not vertical, every primitive,
        /// symbol lines included, is finally rotated by RotationX(90.0).
        /// </summary>
        private static void NormalizeEntityPrimitives(Entity entity, Primitives.Primitives entityPrimitives)
        {
            Primitives.Primitive primitive;
            String str;
            Matrix matrix;
            Point point;
            Matrix matrix2;
            matrix2 = default(Matrix);
            point = default(Point);
            Facility.RevitExportPartsCache.NormalizeEntityGetOffsetAndMatrix(entity, ref point, ref matrix2);
            Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator = entityPrimitives.Keys.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    str = enumerator.Current;
                    // __RSN_ entries were already moved by minus their symbol base point and
                    // rotated into the entity plane by GetEntityPrimitives_Symbol, so they skip
                    // this offset and rotation.
                    if (!str.StartsWith("__RSN_"))
                    {
                        primitive = entityPrimitives[str];
                        primitive.Move(point);
                        primitive.Rotate(matrix2);
                        if (primitive is Primitives.Text)
                        {
                            Primitives.Text text = (Primitives.Text)primitive;
                            matrix = ValleLia.Math.Matrix.ToPlane(text.Normal, text.Vector);
                            text.Rotate(matrix);
                        }
                    }
                }
                while (enumerator.MoveNext());
            }
            ISleeve sleeve = entity as ISleeve;
            // This rotation runs after the loop above and covers all values, so symbol entries are
            // rotated here even though they skipped the offset step.
            if (sleeve != null && !(sleeve.IsVertical))
            {
                Matrix matrix3 = Matrix.RotationX(90.0);
                Dictionary<string, Primitive>.ValueCollection.Enumerator enumerator3 = entityPrimitives.Values.GetEnumerator();
                if (enumerator3.MoveNext())
                {
                    do
                    {
                        enumerator3.Current.Rotate(matrix3);
                    }
                    while (enumerator3.MoveNext());
                }
            }
        }

        /// <summary>
        /// Applies the same offset and plane rotation as NormalizeEntityPrimitives to each chained
        /// item, but without the text and sleeve steps. Items and primitives therefore share one
        /// frame, except that non-vertical sleeve primitives also get the extra X rotation.
        /// </summary>
        private static void NormalizeEntityChainedItems(Entity entity, ChainedItems entityChainedItems)
        {
            ChainedItem chainedItem;
            Point point;
            Matrix matrix;
            matrix = default(Matrix);
            point = default(Point);
            Facility.RevitExportPartsCache.NormalizeEntityGetOffsetAndMatrix(entity, ref point, ref matrix);
            Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator = entityChainedItems.Values.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    chainedItem = enumerator.Current;
                    chainedItem.Move(point);
                    chainedItem.Rotate(matrix);
                }
                while (enumerator.MoveNext());
            }
        }

        /// <summary>
        /// Computes the frame used by both normalizers. The rotation comes from the entity's
        /// "Normal" and "Vector" parameters, parsed from strings and defaulting to the Z and X axes
        /// when GetParameter fails. The offset is minus the base point, or, for a damper, minus the
        /// midpoint of chained items 1 and 2; for example, (0,0,0) and (200,0,0) give an offset of
        /// (-100,0,0).
        /// </summary>
        private static void NormalizeEntityGetOffsetAndMatrix(Entity entity, ref Point moveOffset, ref Matrix rotateMatrix)
        {
            String value = null;
            Point normal = Point.ZVector;
            if (entity.GetParameter("Normal", ref value))
            {
                normal = Point.Parse(value);
            }
            Point vector = Point.XVector;
            if (entity.GetParameter("Vector", ref value))
            {
                vector = Point.Parse(value);
            }
            Matrix matrix = Matrix.ToPlane(normal, vector);
            rotateMatrix = matrix;
            if (entity is Damper)
            {
                Damper damper = (Damper)entity;
                Point result = damper.ChainedItem1.Point + damper.ChainedItem2.Point;
                moveOffset = -(result) * 0.5;
            }
            else
            {
                Point result = entity.BasePoint;
                moveOffset = -result;
            }
        }
        #endregion

        #region RevitExportPartsCache メンバ

        /// <summary>
        /// 指定エンティティが現在のキャシュと同じかどうか判定する
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <param name="entityAggregateData">Tools.AggregateData</param>
        /// <param name="entityPrimitives">Primitives.Primitives</param>
        /// <param name="entityChainedItems">Facility.FacilityItems.ChainedItems</param>
        /// <param name="entityPropertyDictionary">Dictionary</param>
        /// <param name="epsilon">同一と見なす誤差</param>
        /// <returns>指定エンティティが現在のキャシュと同じかどうか判定</returns>
        public Boolean IsSameParts(Entity entity, AggregateData entityAggregateData, Primitives.Primitives entityPrimitives, ChainedItems entityChainedItems, Dictionary<String, String> entityPropertyDictionary, Double epsilon)
        {
            // Checks run cheapest first and stop at the first difference: parts ID,
            // classification/group key, the three counts, property values, primitives, then
            // chained items.
            PartsEntity partsEntity = entity as PartsEntity;
            if (!(partsEntity != null))
            {
                if (!String.IsNullOrEmpty(this.partsFullID))
                {
                    // GC.KeepAlive(this) before each return only keeps this instance reachable up
                    // to that point; it does not affect the result.
                    GC.KeepAlive(this);
                    return false;
                }
            } 
            else if (partsEntity.PartsID.FullID != this.partsFullID)
            {
                GC.KeepAlive(this);
                return false;
            }

            String data = entityAggregateData.GetData("BunruiKey");
            String str = entityAggregateData.GetData("GroupKey");
            // The key is built the same way as in RegisterEntity, so a null key on either side
            // becomes an empty string in both.
            if (this.bunruiGroupKey != (data + "\\" + str))
            {
                GC.KeepAlive(this);
                return false;
            }
            Int32 count = this.primitives.Count;
            if (entityPrimitives.Count != count)
            {
                GC.KeepAlive(this);
                return false;
            }
            Int32 chainedCount = this.chainedItems.Count;
            if (entityChainedItems.Count != chainedCount)
            {
                GC.KeepAlive(this);
                return false;
            }
            Int32 propertyCount = this.propertyDictionary.Count;
            if (entityPropertyDictionary.Count != propertyCount)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Properties must match exactly as strings, with no tolerance. A cached key missing
            // from the entity's map fails the check.
            foreach (String str2 in this.propertyDictionary.Keys)
            {
                String str3 = null;
                if (!entityPropertyDictionary.TryGetValue(str2, out str3))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (this.propertyDictionary[str2] != str3)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // Because the counts are already equal, finding every entity key in the cache means
            // both sides have the same keys. Each pair must also pass IsNear within epsilon.
            foreach (String key in entityPrimitives.Keys)
            {
                if (!this.primitives.Contains(key))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                Boolean isNear = entityPrimitives[key].IsNear(this.primitives[key], epsilon);
                if (!isNear)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // Chained items are matched regardless of order. The cached items are copied into a
            // list, and each entity item removes the first cached item that IsEquals accepts, so
            // duplicates are paired one for one.
            List<ChainedItem> list = new List<ChainedItem>();
            Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator4 = this.chainedItems.Values.GetEnumerator();
            if (enumerator4.MoveNext())
            {
                ChainedItem item2;
                do
                {
                    item2 = enumerator4.Current;
                    list.Add(item2);
                }
                while (enumerator4.MoveNext());
            }
            Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator3 = entityChainedItems.Values.GetEnumerator();
            ChainedItem item;
            Int32 cachedIndex;
            if (enumerator3.MoveNext())
            {
                do
                {
                    item = enumerator3.Current;
                    cachedIndex = 0;
                    if (cachedIndex < list.Count)
                    {
                        do
                        {
                            // The size table is fetched from entity.DocumentSettings for every
                            // comparison, and IsEquals uses it.
                            if (list[cachedIndex].IsEquals(item, Size.GetSizeTable(entity.DocumentSettings)))
                            {
                                list.RemoveAt(cachedIndex);
                                break;
                            }
                            cachedIndex += 1;
                        }
                        while (cachedIndex < list.Count);
                    }
                }
                while (enumerator3.MoveNext());
            }
            // With equal counts, an empty list means every cached item found a partner. Anything
            // left means some entity item had no match.
            if (list.Count != 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定エンティティが現在のキャシュと同じかどうか判定する
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <param name="aggregateData">Tools.AggregateData</param>
        /// <param name="propertyDictionary"></param>
        /// <param name="containsSymbol"></param>
        /// <param name="epsilon"></param>
        /// <returns>指定エンティティが現在のキャシュと同じかどうか判定</returns>
        public Boolean IsSameParts(Entity entity, AggregateData aggregateData, Dictionary<String, String> propertyDictionary, Boolean containsSymbol, Double epsilon)
        {
            // Rebuilds primitives and chained items with GetEntityPrimitives and
            // GetEntityChainedItems, so containsSymbol must match the value used when the cache
            // was registered, or the __RSN_ keys will differ.
            Boolean isSame = this.IsSameParts(entity, aggregateData, GetEntityPrimitives(entity, containsSymbol), GetEntityChainedItems(entity), propertyDictionary, epsilon);
            GC.KeepAlive(this);
            return isSame;
        }

        /// <summary>
        /// 指定エンティティのキャシュを設定する（上記IsSameParts()呼び出すこと）
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <param name="aggregateData">Tools.AggregateData</param>
        /// <param name="entityPrimitives">Primitives.Primitives</param>
        /// <param name="entityChainedItems">Facility.FacilityItems.ChainedItems</param>
        /// <param name="propertyDictionary">Dictionary</param>
        public void RegisterEntity(Entity entity, AggregateData aggregateData, Primitives.Primitives entityPrimitives, ChainedItems entityChainedItems, Dictionary<String, String> propertyDictionary)
        {
            // Backup() runs before any field changes.
            Backup();
            PartsEntity entity2 = entity as PartsEntity;
            if (entity2 != null)
            {
                // partsFullID is assigned only when the entity is a parts entity.
                this.partsFullID = entity2.PartsID.FullID;
            }
            // The given primitives and chained items are stored as they are, without Clone. The
            // property map, in contrast, is copied entry by entry into the existing dictionary
            // after clearing it.
            this.primitives = entityPrimitives;
            this.chainedItems = entityChainedItems;
            String data = aggregateData.GetData("BunruiKey");
            String str = aggregateData.GetData("GroupKey");
            this.bunruiGroupKey = (data + "\\" + str);
            this.propertyDictionary.Clear();
            Dictionary<string, String>.KeyCollection.Enumerator enumerator = propertyDictionary.Keys.GetEnumerator();
            if (enumerator.MoveNext())
            {
                String key;
                do
                {
                    key = enumerator.Current;
                    this.propertyDictionary[key] = propertyDictionary[key];
                }
                while (enumerator.MoveNext());
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定エンティティのキャシュを設定する
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <param name="aggregateData">Tools.AggregateData</param>
        /// <param name="propertyDictionary"></param>
        /// <param name="containsSymbol"></param>
        public void RegisterEntity(Entity entity, AggregateData aggregateData, Dictionary<String, String> propertyDictionary, Boolean containsSymbol)
        {
            // Builds the normalized primitives and chained items exactly as the five-argument
            // IsSameParts overload does, so a later comparison with the same containsSymbol sees
            // the same keys.
            this.RegisterEntity(entity, aggregateData, GetEntityPrimitives(entity, containsSymbol), GetEntityChainedItems(entity), propertyDictionary);
            GC.KeepAlive(this);
        }

        #endregion

        #region SystemEntity メンバ

        /// <summary>
        /// エンティティの種類を取得する
        /// </summary>
        public override String EntityType
        {
            get
            {
                // Returns the same fixed type name for every instance.
                return "Facility.RevitExportPartsCache.RevitExportPartsCache";
            }
        }

        /// <summary>
        /// エンティティがGUIDを持つかどうかを示す値を取得する
        /// </summary>
        public override Boolean EnableGUID
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// エンティティを複製する
        /// </summary>
        /// <returns>コピーしたエンティティ</returns>
        public override DbEntity Clone()
        {
            // The clone starts as a new empty cache and is filled by Copy.
            RevitExportPartsCache cache = new RevitExportPartsCache();
            cache.Copy(this);
            return cache;
        }

        /// <summary>
        /// エンティティをサブルーチンのメンバーにコピーする
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base fields are copied from any source. The cache fields change only when the source
            // is a RevitExportPartsCache.
            base.Copy(sourceEntity);
            RevitExportPartsCache source = sourceEntity as RevitExportPartsCache;
            if (source != null)
            {
                this.partsFullID = source.partsFullID;
                this.bunruiGroupKey = source.bunruiGroupKey;
                // Existing entries are cleared first. Each primitive and chained item is then
                // added as its Clone, while property strings are assigned directly.
                this.primitives.Clear();
                Dictionary<String, Primitive>.KeyCollection.Enumerator enumerator3 = source.primitives.Keys.GetEnumerator();
                if (enumerator3.MoveNext())
                {
                    String str;
                    do
                    {
                        str = enumerator3.Current;
                        this.primitives.Add(str, source.primitives[str].Clone());
                    }
                    while (enumerator3.MoveNext());
                }
                this.chainedItems.Clear();
                IEnumerator enumerator2 = source.chainedItems.GetEnumerator();
                try
                {
                    // ChainedItems is walked through its non-generic enumerator, which yields
                    // ChainedItem objects. The enumerator is disposed in finally if it implements
                    // IDisposable.
                    while (enumerator2.MoveNext())
                    {
                        ChainedItem item = (ChainedItem)enumerator2.Current;
                        this.chainedItems.Add(item.Clone());
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator2 as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                this.propertyDictionary.Clear();
                Dictionary<string, String>.KeyCollection.Enumerator enumerator = source.propertyDictionary.Keys.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    String key;
                    do
                    {
                        key = enumerator.Current;
                        this.propertyDictionary[key] = source.propertyDictionary[key];
                    }
                    while (enumerator.MoveNext());
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティ情報をファイルに読み込む
        /// </summary>
        /// <param name="reader">ファイルリーダー</param>
        public override void Read(DictionaryReader reader)
        {
            Int32 primIndex;
            Int32 chainedIndex;
            Int32 propertyIndex;
            Primitive primitive;
            String str;
            String key = null;
            String str5;
            ChainedItem item;
            String str6 = null;
            String str8 = null;
            // Reads the layout Write produces: the two strings, then PrimCount entries under
            // "Prim(i).", ChainedCount entries under "Chained(i).", and PropertyCount entries
            // under "Property(i).". A count that cannot be read stays 0, and that section is
            // skipped.
            base.Read(reader);
            reader.ReadString("PartsFullID", ref this.partsFullID);
            reader.ReadString("BunruiGroupKey", ref this.bunruiGroupKey);
            Int32 primCount = 0;
            reader.ReadInt32("PrimCount", ref primCount);
            primIndex = 0;
            while (primIndex < primCount)
            {
                str = "Prim(" + primIndex + ").";
                key = null;
                if (!reader.ReadString(str + "Key", ref key))
                {
                    // An entry without a stored key is named by its index; for example, the fourth
                    // becomes "Beta(3)".
                    key = "Beta(" + primIndex + ")";
                }
                str6 = null;
                reader.ReadString(str + "ClassName", ref str6);
                primitive = null;
                try
                {
                    String str3 = "ValleLia.Primitives.";
                    String assemblyString = "ValleLia.Primitives";
                    // The primitive type is created from the ValleLia.Primitives assembly by
                    // prefixing the stored short class name. Any failure in creating or reading it
                    // is caught and the entry is skipped, so fewer primitives than PrimCount may
                    // be loaded.
                    primitive = (Primitive)AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyString, str3 + str6);
                    primitive.Read(reader, str);
                }
                catch (Exception)
                {
                }
                if (primitive != null)
                {
                    // Entries are added to the collections this instance already holds.
                    this.primitives.Add(key, primitive);
                }
                primIndex += 1;
            }
            Int32 chainedCount = 0;
            reader.ReadInt32("ChainedCount", ref chainedCount);
            chainedIndex = 0;
            while (chainedIndex < chainedCount)
            {
                str5 = "Chained(" + chainedIndex + ").";
                // Each chained item is read into a new ChainedItem under its index prefix and then
                // added.
                item = new ChainedItem();
                item.Read(reader, str5);
                this.chainedItems.Add(item);
                chainedIndex += 1;
            }
            Int32 propertyCount = 0;
            reader.ReadInt32("PropertyCount", ref propertyCount);
            propertyIndex = 0;
            while (propertyIndex < propertyCount)
            {
                str8 = "Property(" + propertyIndex + ").";
                String str7 = null;
                reader.ReadString(str8 + "ID", ref str7);
                String str2 = null;
                reader.ReadString(str8 + "Name", ref str2);
                // A property entry stores its ID under "ID" and its value under "Name". If an ID
                // appears more than once, the last value read wins.
                this.propertyDictionary[str7] = str2;
                propertyIndex += 1;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティ情報をファイルに書き出す
        /// </summary>
        /// <param name="writer">ファイルライター</param>
        public override void Write(DictionaryWriter writer)
        {
            // Counts are written before their entries so Read knows how many indexed prefixes to
            // look up. The indexes follow enumeration order, not keys or chain numbers.
            base.Write(writer);
            writer.WriteString("PartsFullID", this.partsFullID);
            writer.WriteString("BunruiGroupKey", this.bunruiGroupKey);
            String str3 = "PrimCount";
            writer.WriteInt32(str3, this.primitives.Count);
            Int32 primIndex = 0;
            Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator2 = this.primitives.Keys.GetEnumerator();
            if (enumerator2.MoveNext())
            {
                String str;
                do
                {
                    str = enumerator2.Current;
                    String str5 = ").";
                    // For example, the first primitive uses "Prim(0).Key" and "Prim(0).ClassName",
                    // and "Prim(0)." is passed to the primitive's own Write.
                    String str2 = "Prim(" + primIndex + str5;
                    writer.WriteString(str2 + "Key", str);
                    Primitive primitive = this.primitives[str];
                    String className = primitive.ClassName;
                    // Writing keeps only the text after the first two dots of the class name; Read
                    // puts the "ValleLia.Primitives." prefix back, so the two stay in step.
                    className = className.Substring(className.IndexOf('.') + 1);
                    className = className.Substring(className.IndexOf('.') + 1);
                    writer.WriteString(str2 + "ClassName", className);
                    primitive.Write(writer, str2);
                    primIndex += 1;
                }
                while (enumerator2.MoveNext());
            }
            writer.WriteInt32("ChainedCount", this.chainedItems.Count);
            Int32 chainedIndex = 0;
            Dictionary<short, ChainedItem>.KeyCollection.Enumerator enumerator3 = this.chainedItems.Keys.GetEnumerator();
            if (enumerator3.MoveNext())
            {
                Int16 textNo;
                do
                {
                    textNo = enumerator3.Current;
                    String str6 = "Chained(" + chainedIndex + ").";
                    // Chained items are written under a running index, not their chain number.
                    this.chainedItems[textNo].Write(writer, str6);
                    chainedIndex += 1;
                }
                while (enumerator3.MoveNext());
            }
            String str9 = "PropertyCount";
            writer.WriteInt32(str9, this.propertyDictionary.Count);
            Int32 propertyIndex = 0;
            Dictionary<String, String>.KeyCollection.Enumerator enumerator = this.propertyDictionary.Keys.GetEnumerator();
            if (enumerator.MoveNext())
            {
                String key;
                do
                {
                    key = enumerator.Current;
                    // Each property's ID and value are written under "ID" and "Name", matching the
                    // keys Read looks up.
                    String str = "Property(" + propertyIndex + ").";
                    writer.WriteString(str + "ID", key);
                    Dictionary<string, String> dictionary = this.propertyDictionary;
                    String str7 = "Name";
                    writer.WriteString(str + str7, dictionary[key]);
                    propertyIndex += 1;
                }
                while (enumerator.MoveNext());
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したプロパティの値を取得する
        /// </summary>
        /// <param name="name">プロパティの名前</param>
        /// <param name="value">プロパティの値</param>
        /// <returns>プロパティの値を取得できたら真</returns>
        public override bool GetParameter(String name, ref String value)
        {
            Int32 result;
            // The integer round trip just returns the base class result; the cache adds no
            // parameters of its own.
            if (!base.GetParameter(name, ref value))
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result != 0;
        }

        /// <summary>
        /// 指定したプロパティの値を設定する
        /// </summary>
        /// <param name="name">プロパティの名前</param>
        /// <param name="value">プロパティの値</param>
        /// <returns>プロパティの値を設定できたら真</returns>
        public override Boolean SetParameter(String name, String value)
        {
            Int32 result;
            // As with GetParameter, only the base class result is returned.
            if (!base.SetParameter(name, value))
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result != 0;
        }

        /// <summary>
        /// エンティティ追加時のイベント
        /// </summary>
        /// <param name="arg">DatabaseEventArg 引数</param>
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
        }

        /// <summary>
        /// エンティティ削除時のイベント
        /// </summary>
        /// <param name="arg">DatabaseEventArg 引数</param>
        public override void RemoveToDatabaseEvent(DatabaseEventArg arg)
        {
        }

        /// <summary>
        /// エンティティ削除を解除時のイベント
        /// </summary>
        /// <param name="arg">DatabaseEventArg 引数</param>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
        }

        #endregion
    }
}
