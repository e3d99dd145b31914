/*
 * Represents a free-form wire as an ordered list of vertices. The Points, StartPoint, EndPoint and
 * Normal setters keep those vertices on the plane given by the first vertex and Normal, and the
 * rest of the code turns the list into geometry, drawing primitives, search points, trackers and
 * string parameters. Most geometry goes through GetLine, which shifts the segments nearest each
 * end by the start and end gap vectors; Lerp and GetProjectInterpolater convert between a 0..1
 * position along that gap-adjusted length and a segment plus point. GetPrimitives cuts the vertex
 * run at the current viewport's hidden-line marks and emits one Connector per piece. Divide splits
 * the wire at a 0..1 position and moves marks and other entities' linkages to the new piece. Gap,
 * mark and bend sizes are multiplied by StandardScale, or in paper mode (StandardScale 0) divided
 * by the drawing surface's transform scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Box = ValleLia.Math.Box;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 自由配線図
    /// </summary>
    [Serializable()]
    public class ElWireOfFreeType: ElWire, IMove, IRotate, IScale, IReverse, IModifyPoint, IAddPoint, IDeletePoint, IPolygonWithBend,IBaseFloorName
    {
        /// <summary>
        /// Style fields behind the PenColor, PenWidth and CGColor overrides. Their setters call
        /// Backup and write only when the value really changes, so assigning the current value
        /// leaves the entity untouched.
        /// </summary>
        private short penColor;
        private short penWidth;
        private uint cgColor;
        /// <summary>
        /// Zero means paper mode, which is what ScaleModePaper reports. A nonzero value multiplies
        /// gaps, hidden-line mark sizes and the bend radius when they are turned into model
        /// lengths.
        /// </summary>
        private double standardScale;

        /// <summary>
        /// Floor name that Interval passes to FloorHeightSetting to turn the start point's Z into a
        /// height above that floor. IsNearShape also uses it to compare absolute heights.
        /// </summary>
        private string baseFloorName;
        /// <summary>
        /// Vertex list in wire order: index 0 is the start, the last index is the end, and segment
        /// n joins vertex n to vertex n+1, so GetLineCount is Count - 1. The setters re-project
        /// later vertices against StartPoint and Normal, but Move, Rotate, Scale, Reverse,
        /// ModifyPoint and AddPoint write vertices directly without projecting.
        /// </summary>
        private PointArray pointArray;
        /// <summary>
        /// Plane normal of the wire, used for projection and for edge-on checks. It is read
        /// directly by the Normal getter, so Rotate can change it without triggering the setter's
        /// re-projection.
        /// </summary>
        private Point normal;

        /// <summary>
        /// Raw start and end gap lengths. They become model lengths only in GetStartGapVector,
        /// GetEndGapVector and GetPrimitives, where each is scaled by the current scale mode.
        /// </summary>
        private double gapS,gapE;

        /// <summary>
        /// Omit-mark types for the wire's outer ends. GetPrimitives applies them only to the first
        /// and last connector it emits, and Divide resets the inner ends created by a split to
        /// None.
        /// </summary>
        private ConnectorMark.Type omitMarkTypeS;
        private ConnectorMark.Type omitMarkTypeE;
        /// <summary>
        /// Stored unrounded. The BendRadius getter rounds it, the StandardScale setter rescales it
        /// when the scale changes, and GetBendRadius converts it to model units for the current
        /// mode.
        /// </summary>
        private double bendRadius;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ElWireOfFreeType()
            : base()
        {
            // Starts with no vertices. StartPoint, EndPoint and GetLine index pointArray directly,
            // so they assume vertices have been assigned through Points, Read or Copy first.
            pointArray = new PointArray();
        }
        /// <summary>
        /// 配線線分の端点を取得します。
        /// </summary>
        public PointArray Points
        {
            // Returns the stored array itself. Edits made through the returned object therefore
            // skip both Backup and projection; IsNearShape clones it before adding an offset.
            get
            {
                return pointArray;
            }
            // Rebuilds the list from value. The first vertex is kept as given and every later one
            // is projected with Plane.Project. StartPoint is read inside the loop after the first
            // Add, so the projection plane passes through the new start, not the old one. An empty
            // value leaves the wire with no vertices.
            set
            {
                Backup();
                    pointArray.Clear();

                    if(value.Count > 0)
                    {
                        Point point = value[0];
                        Point point1;
                        Point normal;

                        pointArray.Add(point);
                        for (int i = 1; i < value.Count; ++i)
                        {
                            point = value[i];
                            // Normal is unchanged within the loop. It is re-read on each pass, so
                            // every vertex is projected against the same plane.
                            normal = Normal;
                            point1 = Plane.Project(StartPoint, normal, point);
                            pointArray.Add(point1);
                        }
                    }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 始点を取得または設定します。
        /// </summary>
        public Point StartPoint
        {
            get
            {
                Point retval = pointArray[0];
                GC.KeepAlive(this);
                return retval;
            }
            // Does nothing when the start is unchanged. Otherwise it replaces vertex 0 and
            // re-projects every other vertex against the new start and Normal, so moving the start
            // off the old plane pulls the whole wire onto the new plane. NotifyLinkage and
            // Interval both rely on this.
            set
            {
                if(pointArray[0] == value)
                    GC.KeepAlive(this);
                else
                {
                    Backup();
                    {
                        pointArray[0] = value;
                        for (int i = 1; i < pointArray.Count; ++i)
                        {
                            Point point = pointArray[i];
                            Point normal;
                            Point point1;

                            normal = Normal;
                            point1 = Plane.Project(StartPoint, normal, point);
                            pointArray[i] = point1;
                        }
                    }

                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// 終点を取得または設定します。
        /// </summary>
        public Point EndPoint
        {
            get
            {
                int index = pointArray.Count - 1;
                Point retval = pointArray[index];

                GC.KeepAlive(this);
                return retval;
            }
            // The incoming value is projected before the comparison, so a point that differs only
            // off-plane counts as equal and returns early. After Backup the same projection is
            // repeated with the same inputs and only the last vertex is replaced; earlier vertices
            // are not touched.
            set
            {
                Point normal;
                Point point, point1;

                Point normal2 = Normal;
                point1 = Plane.Project(StartPoint, normal2, value);

                int index = pointArray.Count - 1;
                if(pointArray[index] == point1)
                    GC.KeepAlive(this);
                else
                {
                    Backup();
                    {
                        normal = Normal;
                        point = Plane.Project(StartPoint, normal, value);
                        
                        index = pointArray.Count - 1;
                        pointArray[index] = point;
                    }

                    GC.KeepAlive(this);
                }
            }
        }

        #region 拡大・尺度

        /// <summary>
        /// 尺度（尺度A版が1:100で相対的モードのとき100）を取得または設定します。
        /// </summary>
        /// <remarks>マークのサイズは原寸に対応する大きさになります。</remarks>
        public double StandardScale
        {
            get
            {
                return standardScale;
            }
            // The value is rounded with Calc.RoundEntity before it is compared, so a change
            // smaller than that rounding is ignored. The new value is stored only after the bend
            // radius and hidden-line marks have been rescaled from the old one.
            set
            {
                value = Calc.RoundEntity(value);
                if(standardScale != value)
                {
                    Backup();
                    {
                        Viewport viewport = CurrentViewport;
                        // Rescaling happens only when the old scale is nonzero and a viewport
                        // exists. Leaving paper mode (old value 0) or having no viewport just
                        // stores the new value, so the sizes are not converted.
                        if(StandardScale != 0 && viewport != null)
                        {
                            double ratio;
                            // When switching to paper mode the ratio is the viewport
                            // TransformScale times the old scale; otherwise it is old over new.
                            // For example, going from 100 to 50 gives a ratio of 2, so a bend
                            // radius of 10 becomes 20. Going from 100 to paper mode at a
                            // TransformScale of 0.01 gives a ratio of 1.
                            if(value == 0)
                                ratio = viewport.TransformScale * StandardScale;
                            else
                                ratio = StandardScale / value;
                            {
                                bendRadius = bendRadius * ratio;

                                short[] lineMarks;

                                lineMarks = GetHiddenLineMarkIDs();
                                // Each hidden-line mark's size and distance is multiplied by the
                                // same ratio, so the marks keep their proportion to the wire after
                                // the scale change.
                                for (int i = 0; i < lineMarks.Length; ++i)
                                {
                                    short id = lineMarks[i];
                                    set_HiddenLineMarkSize(id, get_HiddenLineMarkSize(id) * ratio);
                                    set_HiddenLineMarkDistance(id, get_HiddenLineMarkDistance(id) * ratio);
                                }
                            }
                        }
                        // Assigned last because the ratio above reads StandardScale, which must
                        // still return the old value at that point.
                        standardScale = value;
                    }
                }
            }
        }
        /// <summary>
        /// 図面スケールを使用します(StandardScale==0)
        /// </summary>
        public bool ScaleModePaper
        {
            get
            {
                return StandardScale == 0 ? true : false;
            }
            // Going to paper mode stores 0. Leaving it stores 1 / viewport TransformScale, for
            // example 100 at a TransformScale of 0.01, or 1 when there is no viewport. The value
            // goes through the StandardScale setter, so its rounding and rescaling rules apply.
            set
            {
                if(ScaleModePaper != value)
                {
                    Backup();
                    {
                        Viewport vp = CurrentViewport;
                        if(value == true) // 尺度Aモード
                            StandardScale = 0;
                        else if(vp != null)
                            StandardScale = (1.0 / vp.TransformScale);
                        else
                            StandardScale = 1;
                    }
                }
            }
        }
        /// <summary>
        /// 床上高さを取得または設定します。
        /// </summary>
        public double Interval
        {
            // Height of the start point above the base floor. It is derived from the start point's
            // Z through FloorHeightSetting.GetReviceHeightFromFloor with baseFloorName, so it
            // changes whenever the start Z changes.
            get
            {
                Point point;
                string floorName;

                point = StartPoint;
                floorName = baseFloorName;
                double retval = FloorHeightSetting.GetReviceHeightFromFloor(point.Z, floorName);
                GC.KeepAlive(this);
                return retval;
            }
            // Shifts the start Z by the difference between the new and current Interval. The
            // StartPoint setter then re-projects the other vertices onto the start's plane.
            set
            {
                Backup();
                {
                    Point point;

                    point = StartPoint;
                    // Example: Interval 2.5 with start Z 12.5, set to 3.0, gives Z = 3.0 - 2.5 +
                    // 12.5 = 13.0.
                    point.Z = value - Interval + point.Z;
                    StartPoint = point;
                }
            }
        }
        /// <summary>
        /// 曲げ半径を取得または設定します。
        /// </summary>
        public double BendRadius
        {
            // The rounded value is what GetParameter and Divide see; GetPrimitives and
            // GetBendRadius read the raw field.
            get
            {
                double retval = Calc.RoundEntity(bendRadius);
                GC.KeepAlive(this);
                return retval;
            }
            // Compares the stored raw radius with the rounded new value, so a stored 2.0 and an
            // incoming 2.0000001 that rounds to 2.0 count as equal. On a real change the value is
            // stored unrounded.
            set
            {
                double propValue = bendRadius;
                if(propValue == Calc.RoundEntity(value))
                    GC.KeepAlive(this);
                else
                {
                    Backup();
                    {
                        bendRadius = value;
                    }
                }
            }
        }

        /// <summary>
        /// 省略始端マーク種類
        /// </summary>
        public ConnectorMark.Type OmitMarkTypeS
        {
            get
            {
                return omitMarkTypeS;
            }
            // Changes only on a real difference, with Backup first. Divide assigns None here on
            // the new wire, and the end-side setter sets None on this wire, so the split ends
            // carry no omit mark.
            set
            {
                if(omitMarkTypeS != value)
                {
                    Backup();
                        omitMarkTypeS = value;
                }
            }
        }
        /// <summary>
        /// 省略終端マーク種類
        /// </summary>
        public ConnectorMark.Type OmitMarkTypeE
        {
            get
            {
                return omitMarkTypeE;
            }
            set
            {
                if (omitMarkTypeE != value)
                {
                    Backup();
                    omitMarkTypeE = value;
                }
            }
        }
        public double StartGap
        {
            get
            {
                return gapS;
            }
            // After the gap changes, UpdateHiddenLineMarks runs because GetLine shifts the end
            // segments by this gap, and the marks are positioned on those segments.
            set
            {
                if(gapS != value)
                {
                    Backup();
                        gapS = value;
                        UpdateHiddenLineMarks();
                }
            }
        }
        public double EndGap
        {
            get
            {
                return gapE;
            }
            // Same pattern as StartGap. The end gap moves the last segments returned by GetLine,
            // so the hidden-line marks are updated after assignment.
            set
            {
                if(gapE != value)
                {
                    Backup();
                        gapE = value;
                        UpdateHiddenLineMarks();
                }
            }
        }
        #endregion

        #region 配線ラインの問い合わせ
        /// <summary>
        /// 最も近い線分を求めます
        /// </summary>
        /// <param name="drawingSurface">表示面</param>
        /// <param name="point">位置</param>
        private int GetNearLineIndex(IDrawingSurface drawingSurface, Point point,ref double interpolater)
        {
            // Without a surface there is no view transform, so it reports no segment (-1) and sets
            // interpolater to the neutral 0.5. Callers check for -1 before using the index.
            if(drawingSurface == null)
            {
                interpolater = 0.5;
                return -1; // この場合は不正値
            }
            else
            {
                // The cursor and each gap-adjusted segment are transformed by the surface matrix,
                // and distances and projections are measured in XY, so the nearest segment is the
                // nearest one on screen rather than in 3D.
                Matrix mat = drawingSurface.TransformMatrix;
                Point point1 = point * mat;
                Line line;
                Point point2;
                Point point3;
                Line line1;
                Point point4;
                Point point5;
                Line line2;
                double bestInterpolater;
                double bestDistance;
                double lineDistance;
                double lineInterpolater;
                int bestLineNo;
                int index;

                // Segment 0 seeds the best candidate unconditionally, even when the cursor
                // projects outside it. The loop below may then replace it.
                Line line3 = GetLine(drawingSurface, 0);
                point3 = line3.E * mat;
                Line line4 = GetLine(drawingSurface, 0);
                point2 = line4.S * mat;
                line1 = new Line(point2, point3);
                bestDistance = line1.DistanceXY(point1);
                bestInterpolater = line1.GetProjectInterpolaterXY(point1);
                bestLineNo = 0;
                for (index=1; index < GetLineCount(); ++index)
                {
                    Line line5 = GetLine(drawingSurface, index);
                    point5 = line5.E * mat;
                    Line line6 = GetLine(drawingSurface, index);
                    point4 = line6.S * mat;
                    line = new Line(point4, point5);
                    line2 = line;
                    lineDistance = line2.DistanceXY(point1);
                    lineInterpolater = line2.GetProjectInterpolaterXY(point1);
                    // A segment replaces the current best if the best projects outside 0..1, or if
                    // this one projects inside and is closer. Example: segment 0 at t 1.4 and
                    // distance 2 is replaced by segment 1 at t 0.3 and distance 9. Segment 2 at t
                    // 0.6 and distance 4 then replaces segment 1.
                    if (bestInterpolater < 0 || bestInterpolater > 1 || (lineInterpolater >= 0 && lineInterpolater <= 1 && lineDistance < bestDistance))
                    {
                        bestDistance = lineDistance;
                        bestInterpolater = lineInterpolater;
                        bestLineNo = index;
                    }
                }

                // Success only if the winner's projection lies on the segment; a cursor beyond
                // both ends of every segment yields -1 and 0.5.
                if(bestInterpolater >= 0 && bestInterpolater <= 1)
                {
                    interpolater = bestInterpolater;
                    GC.KeepAlive(this);
                    return bestLineNo;
                }

                interpolater = 0.5;
                return -1; // この場合は不正値
            }
        }
        /// <summary>
        /// Finds the segment that contains the point at fraction interpolater of the gap-adjusted
        /// total length. It uses the same cumulative walk as Lerp but returns only the index.
        /// </summary>
        private int GetLineNo(IDrawingSurface drawingSurface, double interpolater)
        {
            int index;
            double length, endLength;

            // Example: segment lengths 3 and 5 (total 8) and interpolater 0.5 give a target of 4.
            // Segment 0 ends at 3, which is not above 4; segment 1 ends at 8, so index 1 is
            // returned.
            var targetLength = GetLength(drawingSurface) * interpolater;
            length = 0;
            for(index=0; index < GetLineCount(); ++index)
            {
                Line line = GetLine(drawingSurface, index);
                var lineLength = line.Length();
                endLength = lineLength + length;
                if(endLength > targetLength)
                    break;
                length = endLength;
            }

            // Targets at or past the total length, such as interpolater 1, run off the end of the
            // loop and are clamped to the last segment.
            if(index >= GetLineCount())
                index = GetLineCount() - 1;

            return index;
        }
        #endregion

        #region Tracker
        /// <summary>
        /// 線分移動トラッカーを作成します。
        /// </summary>
        /// <param name="drawingSurface">作成対象の表示面 </param>
        private Tracker CreateModifyLineOfPolygonWithBendTracker(IDrawingSurface drawingSurface, int index, Point point, Point vector)
        {
            Tracker tracker;
            // The tracker info packs the segment index, the grip point and the direction vector as
            // "TrackerInfo|index|point|vector" for the command that handles the tracker.
            string info = string.Format("TrackerInfo|{0}|{1}|{2}", index, point, vector);

            tracker = CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyLineOfPolygon.Wiring", info);
            // Returns null when CreateBasicTracker gives none. CreateTrackers still passes that
            // null to Trackers.Add.
            if(tracker == null)
                return null; // "すべて選択されている。" を防ぎます
            else
            {
                // The line-move tracker is drawn in light green with the ModifyOnAxis cursor. Its
                // mode is set to Normal here, and CreateTrackers overrides it to Exclusive.
                tracker.ClientColorNo = SystemColorNo.LIGHTGREEN;
                tracker.CursorName = "ModifyOnAxis";
                tracker.Mode = TrackerMode.Normal;
            }

            return tracker;
        }
        /// <summary>
        /// 通り点方向ベクトル変更トラッカーを作成します。
        /// </summary>
        /// <param name="drawingSurface">作成対象の表示面</param>
        private Tracker CreateModifyAngleOfPolygonWithBendTracker(IDrawingSurface drawingSurface, int index, bool isAfter, Point point, Point normal)
        {
            Tracker tracker;
            // Same info layout as the line tracker, but the second and third fields are the
            // isAfter flag and the normal instead of a point and vector.
            string info = string.Format("TrackerInfo|{0}|{1}|{2}", index, isAfter, normal);

            tracker = CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyAngleOfPolygon.Wiring", info);
            if(tracker == null)
                return null; // "すべて選択されている。" を防ぎます
            else
            {
                // This tracker is of the Mapping type and uses the ModifyAngle cursor, which
                // distinguishes it from the line-move tracker above.
                tracker.Type = TrackerType.Mapping;
                tracker.ClientColorNo = SystemColorNo.TRACKER;
                tracker.CursorName = "ModifyAngle";
                tracker.Mode = TrackerMode.Normal;
            }

            return tracker;
        }
        #endregion

        #region その他
        /// <summary>
        /// Maps an omit-mark type name to the key used to look up mark sizes in WiringMarkSetting.
        /// Mirrored or filled variants share one key, for example Triangle and FillTriangle.
        /// </summary>
        private string GetMarkSizeKeyByType(string type)
        {
            if(type == "Arrow")
            {
                GC.KeepAlive(this);
                return "OmitMarkArrow";
            }
            else if(type == "Triangle" || type == "FillTriangle")
            {
                GC.KeepAlive(this);
                return "OmitMarkTriangle";
            }
            else if(type == "HalfArrow" || type == "ReverseHalfArrow")
            {
                GC.KeepAlive(this);
                return "OmitMarkHalfArrow";
            }
            else if(type == "HalfTriangle" || type == "ReverseHalfTriangle")
            {
                GC.KeepAlive(this);
                return "OmitMarkHalfTriangle";
            }
            else if(type == "Wave")
            {
                GC.KeepAlive(this);
                return "OmitMarkWave";
            }
            else if(type == "Cap" || type == "SquareCap")
            {
                GC.KeepAlive(this);
                return "EndThlowMark";
            }
            else if(type == "FillCircle")
            {
                GC.KeepAlive(this);
                return "ConnectMark";
            }

            // Any unlisted name, including the text of ConnectorMark.Type.None, falls back to
            // "Other".
            return "Other";
        }
        /// <summary>
        /// Start of segment 0 from GetLine, so it includes the start gap offset rather than the raw
        /// vertex 0.
        /// </summary>
        private Point GetStartPoint(IDrawingSurface drawingSurface)
        {
            Line line;

            line = GetLine(drawingSurface, 0);
            return line.S;
        }
        /// <summary>
        /// End of the last segment from GetLine, including the end gap offset. GetParameter,
        /// CreateSearchPoints and GetPrimitives use it for the visible end.
        /// </summary>
        private Point GetEndPoint(IDrawingSurface drawingSurface)
        {
            Line line;

            line = GetLine(drawingSurface, GetLineCount() - 1);
            return line.E;
        }
        /// <summary>
        /// Turns StartGap into a model-space offset vector. Paper mode divides the gap by the
        /// transform scale of the surface, or of its base viewport for a visual block. A fixed
        /// scale multiplies it instead, so a gap of 0.5 at scale 100 becomes 50. In paper mode
        /// without a surface the raw gap is used.
        /// </summary>
        private Point GetStartGapVector(IDrawingSurface drawingSurface)
        {
            double gj = StartGap;
            if(StandardScale == 0 && drawingSurface != null)
            {
                if(drawingSurface.Type == DrawingSurfaceType.VisualBlock && drawingSurface.BaseViewport != null)
                    gj = gj / drawingSurface.BaseViewport.TransformScale;
                else
                    gj = gj / drawingSurface.TransformScale;
            }
            else if(StandardScale != 0)
                gj = StandardScale * gj;

            Point retval;

            retval = default(Point);
            // The direction runs from vertex 1 to vertex 2, so it needs at least two segments
            // (three vertices). With a single segment the result is Point.Empty scaled by the gap.
            if(this.GetLineCount() >= 2)
            {
                Point point, pt;

                point = pointArray[1];
                pt = pointArray[2] - point;
				retval = pt.UnitVector();
            }
            else
            {
                retval = Point.Empty;
            }
            // Scales the unit direction by the converted gap. This vector is added to the ends of
            // the first segments in GetLine, and subtracted or added in Divide.
            Point point1 = retval * gj;
            GC.KeepAlive(this);
            return point1;
        }
        /// <summary>
        /// Same scaling rules as GetStartGapVector, applied to EndGap.
        /// </summary>
        private Point GetEndGapVector(IDrawingSurface drawingSurface)
        {
            double gE = EndGap;
            if(StandardScale == 0 && drawingSurface != null)
            {
                if(drawingSurface.Type == DrawingSurfaceType.VisualBlock && drawingSurface.BaseViewport != null)
                    gE = gE / drawingSurface.BaseViewport.TransformScale;
                else
                    gE = gE / drawingSurface.TransformScale;
            }
            else if(StandardScale != 0)
                gE = StandardScale * gE;

            Point retval;

            retval = default(Point);
            if(this.GetLineCount() >= 2)
            {
                int i;
                Point pnt;
                
                // The direction runs from vertex Count-2 back toward vertex Count-3. With four
                // vertices that is p1 - p2, pointing toward the start.
                i = GetLineCount() - 1;
                pnt = pointArray[i];
                i = GetLineCount() - 2;
                pnt = pointArray[i] - pnt;
				retval = pnt.UnitVector();
            }
            else
            {
                retval = Point.Empty;
            }
            Point point1 = retval * gE;
            GC.KeepAlive(this);
            return point1;
        }
        /// <summary>
        /// Total of the gap-adjusted segment lengths. It depends on the surface through the gap
        /// scaling, so the same wire can report different lengths on different surfaces.
        /// </summary>
        private double GetLength(IDrawingSurface drawingSurface)
        {
            int index;
            double length = 0;
            for(index=0; index < GetLineCount(); ++index)
            {
                Line line = GetLine(drawingSurface, index);
                length = line.Length() + length;
            }

            GC.KeepAlive(this);
            return length;
        }
        /// <summary>
        /// Vertex positions as GetLine sees them. Index n below the segment count gives segment n's
        /// start; the last index gives the last segment's end. Both include gap offsets, unlike
        /// pointArray.
        /// </summary>
        private Point GetPoint(IDrawingSurface drawingSurface, int pointNo)
        {
            Line line;

            if(pointNo < GetLineCount())
            {
                Line line1 = GetLine(drawingSurface, pointNo);
                return line1.S;
            }

            line = GetLine(drawingSurface, pointNo - 1);
            return line.E;
        }

        #endregion

        #region 部品分割
        /// <summary>
        /// Moves article marks beyond the split onto newWire. Divide calls it after newWire has its
        /// points but before this wire is truncated, so GetLength here is still the full pre-split
        /// length.
        /// </summary>
        private void Divide_ReplaceArticleMarks(double interpolater, ElWireOfFreeType newWire)
        {
            IDrawingSurface drawingSurface = OwnerDrawingSurface;
            short[] ids = GetArticleMarkIDs();
            for (int i = 0; i < ids.Length; ++i)
            {
                short id = ids[i];
                ArticleMarkItem item = GetArticleMarkItem(id);
                // Marks at positions up to and including the split stay on this wire; Divide
                // rescales them later.
                if(item.Position > interpolater)
                {
                    RemoveArticleMark(id);
                    short index = newWire.AddArticleMark();
                    if(index != 0)
                    {
                        // Remaps the position onto the new wire's own 0..1 range. Example: full
                        // length 10, split at 0.6, new wire length 4 and a mark at 0.8 give (0.8 -
                        // 0.6) × 10 / 4 = 0.5. Nothing is copied when AddArticleMark returns 0.
                        double ratio = GetLength(drawingSurface) / newWire.GetLength(drawingSurface);
                        newWire.set_ArticleMarkPosition(index, (item.Position - interpolater) * ratio);
                        newWire.set_ArticleMarkReverse(index, item.Reverse);
                        newWire.set_ArticleMarkSubscriptAlignment(index, item.SubscriptAlignment);
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Moves or rescales hidden-line marks around the split, then re-targets links from other
        /// entities to this wire. Split point and segment come from Lerp on the owner surface, so
        /// they match Divide's own split.
        /// </summary>
        private void Divide_ReplaceHiddenLineMarks(double interpolater, ElWireOfFreeType newWire)
        {
            Point vector = default(Point);
            int lineNo = 0;
            Point point = this.Lerp(this.OwnerDrawingSurface, interpolater, ref vector, ref lineNo);

            var hiddenLineMarkIDs = this.GetHiddenLineMarkIDs();
            int i;
            for(i=0; i < hiddenLineMarkIDs.Length; i ++) 
            {
                var hiddenLineMarkID = hiddenLineMarkIDs[i];
                var item = this.GetHiddenLineMarkItem(hiddenLineMarkID);
                int markLineNo = item.MyLineNo;
                // A mark on a segment after the split segment moves to the new wire, with its
                // segment number reduced by lineNo because those segments are renumbered from
                // there. It is re-added only when its viewport is found.
                if(markLineNo > lineNo)
                {
                    this.RemoveHiddenLineMark(hiddenLineMarkID);
                    var viewport = this.FindViewport(item.ViewportID);
                    if(viewport != null)
                    {
                        newWire.AddHiddenLineMark(viewport, item.MyLineNo - lineNo, item.PositionOfLine, item.Distance, item.Vector, item.Size, item.EntityID, item.OtherLineNo, item.PositionOfOtherLine);
                    }
                }
                else if(markLineNo == lineNo)
                {
                    var line = this.GetLine(this.OwnerDrawingSurface, lineNo);
                    var projectInterpolater = line.GetProjectInterpolater(point);
                    // For a mark on the split segment, PositionOfLine is compared with the split
                    // point's projection on that segment to decide which side it falls on.
                    if(item.PositionOfLine > projectInterpolater)
                    {
                        this.RemoveHiddenLineMark(hiddenLineMarkID);
                        var viewport2 = this.FindViewport(item.ViewportID);
                        if(viewport2 != null)
                        {
                            var line2 = newWire.GetLine(this.OwnerDrawingSurface, 0);
                            var ratio = line.Length() / line2.Length();
                            // The moved mark lands on segment 0 of the new wire. Its offset past
                            // the split is scaled by old segment length over new first segment
                            // length. Example: length 10, split 0.6, mark 0.8 and new first
                            // segment 4 give 0.5.
                            newWire.AddHiddenLineMark(viewport2, 0, (item.PositionOfLine - projectInterpolater) * ratio, item.Distance, item.Vector, item.Size, item.EntityID, item.OtherLineNo, item.PositionOfOtherLine);
                        }
                    }
                    else
                    {
                        // A mark that stays is rescaled to the shortened segment by full length
                        // over the distance from its start to the split. Example: length 10 and
                        // split distance 6 turn 0.3 into 0.5.
                        var ratio2 = line.Length() / point.Distance(line.S);
                        this.set_HiddenLineMarkPositionOfLine(hiddenLineMarkID, this.get_HiddenLineMarkPositionOfLine(hiddenLineMarkID) * ratio2);
                    }
                }
            }

            var list = new List<uint>();
            var stringCollection = new StringCollection();
            // Collects the entities linked to this wire and fixes links that point at parts past
            // the split. Replacement items are gathered in newLinkageItems and added only after
            // that entity's scan finishes.
            this.GetLinkedItemParameters(list, stringCollection);
            for(i=0; i < list.Count; i++)
            {
                var newLinkageItems = new List<LinkageItem>();
                var entity = this.FindEntity(list[i]);
                // After each DeleteLinkageItem, j is decremented so the item that shifted into
                // slot j is not skipped.
                for (int j=0; j < entity.CountLinkageItem(); j++)
                {
                    var linkageItem = entity.GetLinkageItem(j);
                    // A hidden-line mark owned by another wire whose EntityID is this wire. If it
                    // refers to a segment past the split, it is re-pointed at newWire with its
                    // OtherLineNo shifted down by lineNo.
                    if (linkageItem.ID == this.ID && entity is ElWire && linkageItem.Name.StartsWith("HiddenLineMark"))
                    {
                        var parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(linkageItem.Name, 0);
                        var elWire = entity as ElWire;
                        if(elWire != null)
                        {
                            var hiddenLineMarkItem = elWire.GetHiddenLineMarkItem((short)parameterParenthesisToInt);
                            if(hiddenLineMarkItem != null && hiddenLineMarkItem.EntityID == this.ID)
                            {
                                var otherLineNo = hiddenLineMarkItem.OtherLineNo;
                                if(otherLineNo > lineNo)
                                {
                                    entity.Backup();
                                    hiddenLineMarkItem.OtherLineNo -= lineNo;
                                    hiddenLineMarkItem.EntityID = newWire.ID;
                                    var item2 = new LinkageItem(linkageItem);
                                    item2.ID = newWire.ID;
                                    newLinkageItems.Add(item2);
                                    entity.DeleteLinkageItem(linkageItem.Name);
                                    j--;
                                }
                                else if(otherLineNo == lineNo)
                                {
                                    // When the other wire's mark sits on the split segment, its
                                    // point is projected onto that segment and compared with the
                                    // split point. Marks past the split are re-pointed to segment
                                    // 0 of newWire.
                                    var line2 = elWire.GetLine(this.OwnerDrawingSurface, hiddenLineMarkItem.MyLineNo);
                                    var line3 = this.GetLine(this.OwnerDrawingSurface, hiddenLineMarkItem.OtherLineNo);
                                    var point2 = line2.Lerp(hiddenLineMarkItem.PositionOfLine);
                                    var projectInterpolater2 = line3.GetProjectInterpolater(point2);
                                    if(projectInterpolater2 > line3.GetProjectInterpolater(point))
                                    {
                                        entity.Backup();
                                        hiddenLineMarkItem.OtherLineNo = 0;
                                        hiddenLineMarkItem.EntityID = newWire.ID;
                                        var item3 = new LinkageItem(linkageItem);
                                        item3.ID = newWire.ID;
                                        newLinkageItems.Add(item3);
                                        entity.DeleteLinkageItem(linkageItem.Name);
                                        j--;
                                    }
                                }
                            }
                        }
                    }
                    else if(linkageItem.ID == this.ID && !string.IsNullOrEmpty(linkageItem.Parameter1))
                    {
                        // End-point links always follow the wire's end, which now belongs to
                        // newWire, so they are re-targeted to it without any index change.
                        if(linkageItem.Parameter1.StartsWith("EndPoint"))
                        {
                            var item4 = new LinkageItem(linkageItem);
                            item4.ID = newWire.ID;
                            newLinkageItems.Add(item4);
                            entity.DeleteLinkageItem(linkageItem.Name);
                            j--;
                        }
                        else if(linkageItem.Parameter1.StartsWith("PassPoint"))
                        {
                            // A pass-point link past the split segment is renumbered by
                            // subtracting lineNo and re-targeted to newWire. Links up to the split
                            // keep this wire.
                            var parameterParenthesisToInt2 = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);
                            if(parameterParenthesisToInt2 > lineNo)
                            {
                                var item5 = new LinkageItem(linkageItem);
                                item5.ID = newWire.ID;
                                item5.Parameter1 = PrmName.get_PassPoints(parameterParenthesisToInt2 - lineNo);
								newLinkageItems.Add(item5);
                                entity.DeleteLinkageItem(linkageItem.Name);
                                j--;
                            }
                        }
                        else if(linkageItem.Parameter1.StartsWith("OnLine"))
                        {
                            // Parses the segment number and the bracketed 0..1 position from the
                            // OnLine parameter. Links on later segments are renumbered and
                            // re-targeted like pass points.
                            var lineNo2 = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);
                            var parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(linkageItem.Parameter1, 0);
                            var line4 = this.GetLine(this.OwnerDrawingSurface, lineNo2);
                            var projectInterpolater3 = line4.GetProjectInterpolater(point);
                            if(lineNo2 > lineNo)
                            {
                                var item6 = new LinkageItem(linkageItem);
                                item6.ID = newWire.ID;
                                item6.Parameter1 = PrmName.get_OnLines(lineNo2 - lineNo) + "[" + parameterBracketToDouble + "]";
                                newLinkageItems.Add(item6);
                                entity.DeleteLinkageItem(linkageItem.Name);
                                j--;
                            }
                            else if(lineNo2 == lineNo)
                            {
                                // A position beyond the split on the same segment is rescaled onto
                                // newWire segment 0. Example: length 10, split 0.6, position 0.8
                                // and new segment 4 give 10 / 4 × 0.2 = 0.5.
                                if(parameterBracketToDouble > projectInterpolater3)
                                {
                                    var line5 = newWire.GetLine(this.OwnerDrawingSurface, 0);
                                    var newPosition = line4.Length() / line5.Length() * (parameterBracketToDouble - projectInterpolater3);
                                    var item7 = new LinkageItem(linkageItem);
                                    item7.ID = newWire.ID;
                                    item7.Parameter1 = PrmName.get_OnLines(0) + "[" + newPosition + "]";
                                    newLinkageItems.Add(item7);
                                }
                                else
                                {
                                    // A position before the split stays on this wire. The linked
                                    // point is projected onto the shortened segment from vertex
                                    // lineNo to the split point, so its fraction refers to the new
                                    // segment length.
                                    var point3 = line4.Lerp(parameterBracketToDouble);
                                    var point4 = this.pointArray[lineNo];
                                    var line6 = new Line(point4, point);
                                    var keptPosition = line6.GetProjectInterpolater(point3);
                                    var item8 = new LinkageItem(linkageItem);
                                    item8.Parameter1 = PrmName.get_OnLines(lineNo2) + "[" + keptPosition + "]";
                                    newLinkageItems.Add(item8);
                                }
                                entity.DeleteLinkageItem(linkageItem.Name);
                                j--;
                            }
                        }
                    }
                }
                // Re-adds the rebuilt items on the same entity, looking up the target by ID. The
                // ID is newWire's for re-targeted items and this wire's for kept OnLine items.
                var enumerator = newLinkageItems.GetEnumerator();
                if(enumerator.MoveNext())
                {
                    do
                    {
                        var current = enumerator.Current;
                        var parameter = current.Parameter2;
                        var parameter2 = current.Parameter1;
                        var name = current.Name;
                        entity.AddLinkageItem(name, this.FindEntity(current.ID), parameter2, parameter);
                    }
                    while(enumerator.MoveNext());
                }
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region 物体情報
        /// <summary>
        /// 鉛直方向ベクトルを取得または設定します。
        /// </summary>
        public override Point Normal
        {
            get
            {
                return normal;
            }
            // On a real change, stores the normal, re-projects every vertex after the first onto
            // the new plane through the start, and clears all hidden-line marks, because their
            // segment positions no longer apply.
            set
            {
                if(normal == value)
                    GC.KeepAlive(this);
                else
                {
                    Backup();
                        normal = value;
                        for (int i = 1; i < pointArray.Count; ++i)
                        {
                            Point point;
                            Point normal;
                            normal = Normal;
                            point = Plane.Project(StartPoint, normal, pointArray[i]);
                            pointArray[i] = point;
                        }
                        ClearHiddenLineMark();
                }
            }
        }
        /// <summary>
        /// Finds the point at fraction interpolater of the gap-adjusted length and reports the
        /// segment index through lineNo and its direction through vector. Divide and
        /// Divide_ReplaceHiddenLineMarks use it to place the split.
        /// </summary>
        public override Point Lerp(IDrawingSurface drawingSurface, double interpolater, ref Point vector, ref int lineNo)
        {
            int index;
            double length, endLength, num2;
            double targetLength = GetLength(drawingSurface) * interpolater;
            length = 0;
            for(index=0; index < GetLineCount(); ++index)
            {
                Line line = GetLine(drawingSurface, index);
                num2 = line.Length();
                endLength = num2 + length;
                if(endLength > targetLength)
                    break;
                length = endLength;
            }

            // If the target is not reached inside any segment (interpolater 1 or more), the result
            // is the end of the last segment.
            if(index >= GetLineCount())
            {
                index = GetLineCount() - 1;
                num2 = 1;
            }
            else
            {
                var line1 = GetLine(drawingSurface, index);
                // The local fraction is clamped to 0..1. Example: lengths 3 and 5 with
                // interpolater 0.5 give a target of 4, segment 1, and (4 - 3) / 5 = 0.2.
                num2 = (targetLength - length) / line1.Length();
                if(num2 < 0)
                    num2 = 0;
                else if(num2 > 1)
                    num2 = 1;
            }
            lineNo = index;

            Line line2 = GetLine(drawingSurface, index);
            Point point = line2.Lerp(num2);
            Line line3 = GetLine(drawingSurface, index);
            Point vector1 = line3.Vector;
            // vector is the whole segment vector from GetLine, not a unit vector.
            vector = vector1;
            GC.KeepAlive(this);
            return point;
        }
        /// <summary>
        /// Inverse of Lerp for a cursor point. It finds the on-screen nearest segment, adds the
        /// lengths of the segments before it plus lerp × its length, and divides by the total.
        /// </summary>
        public override bool GetProjectInterpolater(IDrawingSurface drawingSurface, Point point, ref double interpolater)
        {
            int index;
            double length, interpolater2;
            int lineNo2;
            double lerp = 0;

            Line line;
            lineNo2 = GetNearLineIndex(drawingSurface, point, ref lerp);
            if(lineNo2 != -1)
            {
                length = 0;
                for (index=0; index < lineNo2; index ++) 
                {
                    line = GetLine(drawingSurface, index);
                    length = line.Length() + length;
                }

                line = GetLine(drawingSurface, lineNo2);
                length = line.Length() * lerp + length;
                // Example: lengths 3 and 5, nearest segment 1 at lerp 0.2 give (3 + 1) / 8 = 0.5.
                // The result is clamped to 0..1.
                interpolater2 = length / GetLength(drawingSurface);
                if (interpolater2 < 0)
                    interpolater2 = 0;
                else if (interpolater2 > 1)
                    interpolater2 = 1;
                interpolater = interpolater2;

                return true;
            }
            else
            {
                // No segment was hit (null surface or cursor outside every segment), so it returns
                // false and the neutral 0.5.
                interpolater = 0.5;
                return false;
            }
        }
        /// <summary>
        /// 線分を取得します。
        /// </summary>
        /// <param name="drawingSurface">対象の表示面(nullの場合は変換なし)</param>
        /// <param name="lineNo">線分の位置(方向は始点が終点側)</param>
        public override Line GetLine(IDrawingSurface drawingSurface, int lineNo)
        {
            // Builds segment lineNo from the raw vertices and shifts its ends by the gap vectors.
            // lineNo must be between 0 and Count - 2, because both lineNo and lineNo + 1 are read.
            Point point, point1, point2, point5;
            Line line;
            Point point3;
            Point point4;

            point5 = pointArray[lineNo+1];
            point3 = pointArray[lineNo];
            line = new Line(point3, point5);
            // Segment 0 gets the start gap on both ends, and segment 1 only on its start, so they
            // stay joined. With four vertices, segment 0's end and segment 1's start are both p1 +
            // start gap.
            if (lineNo <= 1)
            {
                point4 = GetStartGapVector(drawingSurface);
                line.S += point4;
                if(lineNo == 0)
                {
                    point2 = GetStartGapVector(drawingSurface);
                    line.E += point2;
                }
            }
            // Mirror of the start rule. The last segment gets the end gap on both ends and the one
            // before it on its end only. With three vertices, the joint p1 receives both gaps on
            // both sides and stays connected.
            if(lineNo >= GetLineCount() - 2)
            {
                point1 = GetEndGapVector(drawingSurface);
                line.E += point1;
                if(lineNo == GetLineCount() - 1)
                {
                    point = GetEndGapVector(drawingSurface);
                    line.S += point;
                }
            }
            GC.KeepAlive(this);
            return line;
        }
        /// <summary>
        /// 線分数を取得します。
        /// </summary>
        public override int GetLineCount()
        {
            // Vertex count minus one; with no vertices this gives -1, so loops over segments do
            // not run.
            int retval = pointArray.Count - 1;
            GC.KeepAlive(this);
            return retval;
        }
        /// <summary>
        /// 立体物を取得します
        /// </summary>
        /// <param name="drawingSurface">対象の表示面(nullの場合1:1スケール)</param>
        /// <param name="scale">縮尺</param>
        /// <returns>立体物表現</returns>
        public override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, double scale)
        {
            // Builds the drawable content: the base primitives, then one Connector per run between
            // hidden-line marks, and short tick lines at each cut. Both CreateDrawEntity and
            // CreateShadingEntity draw from this list.
            Connector conn;
            PointArray pointArray5 = null;
            double viewScale, num5, num2;

            Point viewNormal = Normal;
            if (drawingSurface != null)
            {
                Matrix transformMatrix = drawingSurface.TransformMatrix;
                viewNormal *= (transformMatrix);
            }
            // If the transformed normal has nearly zero Z, the wire's plane is seen edge-on and an
            // empty list is returned. CreateDrawEntity and CreateSearchPoints use the same test.
            if(Calc.IsNearZero(viewNormal.Z))
            {
                GC.KeepAlive(this);
                return new PrimitiveList();
            }
            // The base class primitives come first, so the connectors and ticks added below are
            // drawn after them.
            PrimitiveList primitiveList = base.GetPrimitives(drawingSurface, scale);
            double markScale;
            // markScale converts mark sizes to model units: the fixed StandardScale, or the inverse of
            // the view or given scale in paper mode.
            if(StandardScale != 0)
                markScale = StandardScale;
            else if (drawingSurface != null)
            {
                if (drawingSurface.Type == DrawingSurfaceType.VisualBlock && drawingSurface.BaseViewport != null)
                    markScale = 1.0 / drawingSurface.BaseViewport.TransformScale;
                else
                    markScale = 1.0 / drawingSurface.TransformScale;
            }
            else
                markScale = 1.0 / scale;

            // viewScale is always the view-based factor. It is used for omit-mark sizes, which are then
            // rescaled by viewScale / markScale when the two differ.
            if(drawingSurface != null)
            {
                if(drawingSurface.Type == DrawingSurfaceType.VisualBlock && drawingSurface.BaseViewport != null)
                    viewScale = 1.0 / drawingSurface.BaseViewport.TransformScale;
                else
                    viewScale = 1.0 / drawingSurface.TransformScale;
            }
            else
                viewScale = 1.0 / scale;

            // Mark-size keys for the start and end omit marks, resolved once. They are used on the
            // first and last connector only.
            string markSizeKeyByType = GetMarkSizeKeyByType(OmitMarkTypeS.ToString());
            string markSizeKeyByType2 = GetMarkSizeKeyByType(OmitMarkTypeE.ToString());
            List<PointArray> list = new List<PointArray>();
            List<TagHiddenLineMarkCreateView> markViews = new List<TagHiddenLineMarkCreateView>();
            short[] markIDs;
            // Only marks for the surface's viewport cut the wire. With no surface there are none,
            // and the whole wire becomes a single run.
            if(drawingSurface != null)
                markIDs = GetHiddenLineMarkIDs(drawingSurface.ViewportID);
            else
                markIDs = new short[0];

            // item4 has two roles: while a run is open it is the next mark that will close the
            // run, and when a new run opens it is still the mark just passed, used to place that
            // run's first point. tagHiddenLineMarkCreateView2 collects that mark's start and end
            // vector and size.
            HiddenLineMarkItem item4 = null;
            TagHiddenLineMarkCreateView tagHiddenLineMarkCreateView2 = null;
            int markIndex = 0;
            int i = 0;
            // i advances only when a vertex is added to the current run. When a run is closed at a
            // mark, the loop continues without advancing, so vertex i becomes part of the next
            // run.
            while(i < pointArray.Count)
            {
                Point wb = default(Point);
                // The outer ends use the gap-adjusted start and end points from GetLine.
                if(i == 0)
                    wb = GetStartPoint(drawingSurface);
                else if(i == pointArray.Count - 1)
                    wb = GetEndPoint(drawingSurface);
                else
                {
                    wb = pointArray[i];
                    var startGapLength = StartGap * markScale;
                    num2 = EndGap * markScale;
                    // Interior vertices next to the ends are shifted by the scaled gaps along the
                    // same directions used in GetStartGapVector and GetEndGapVector, so the run
                    // follows the gap-adjusted segments. Here the gap is scaled by markScale.
                    if(i == 1)
                    {
						var pv = pointArray[1];
						var pb = pointArray[2] - pv;
                        var point = pb.UnitVector() * startGapLength;
                        wb = wb + point;
                    }
                    if(i == pointArray.Count - 2)
                    {
                        var num4_1 = GetLineCount() - 2;
                        Point point3 = pointArray[num4_1];
                        var num4_2 = GetLineCount() - 1;
                        var pt = pointArray[num4_2] - point3;
                        var point2 = pt.UnitVector() * num2;
                        wb = wb - point2;
                    }
                }
                // Opening a new run: if a mark was just passed, the run starts half the mark's
                // Distance past it along the segment.
                if(pointArray5 == null)
                {
                    pointArray5 = new PointArray();
                    if(item4 != null)
                    {
                        var line = GetLine(drawingSurface, item4.MyLineNo);
                        var point4 = line.Lerp(item4.PositionOfLine);
                        var normal2 = Normal;
                        var pv1 = Point.Cross(line.Vector, normal2);
                        // num5 is the inverse of |Point.Valvavan| of the segment's unit
                        // perpendicular and the mark vector, unless that value is near zero. A
                        // value of 0.5 doubles the half-gap, which widens the opening for oblique
                        // marks.
                        num5 = System.Math.Abs(Point.Valvavan(pv1.UnitVector(), item4.Vector));
                        if(!Calc.IsNearZero(num5))
                            num5 = 1.0 / num5;

                        var markGap = item4.Distance * markScale;
                        pv1 = line.Vector * markGap * 0.5 * num5;
                        var point6 = point4 + pv1;
                        pointArray5.Add(point6);
                    }
                    // Takes the next mark in the order GetHiddenLineMarkIDs returns them, one mark
                    // per run, and records its start vector and size for the tick drawn at the
                    // cut.
                    if(markIndex < markIDs.Length)
                    {
                        item4 = GetHiddenLineMarkItem(markIDs[markIndex]);
                        tagHiddenLineMarkCreateView2 = new TagHiddenLineMarkCreateView();
                        tagHiddenLineMarkCreateView2.VectorStart = item4.Vector;
                        tagHiddenLineMarkCreateView2.SizeStart = item4.Size;
                        markIndex++;
                    }
                    else
                        item4 = null;
                }
                if(item4 != null)
                {
                    int num7_1 = item4.MyLineNo;
                    // Once the walk passes the mark's segment, the run is closed at a point half
                    // the mark distance before the mark.
                    if(i > num7_1)
                    {
                        var line2 = GetLine(drawingSurface, num7_1);
                        var point7 = line2.Lerp(item4.PositionOfLine);
                        var normal2_1 = Normal;
                        var point8 = Point.Cross(line2.Vector, normal2_1);
						var pu = point8.UnitVector();
                        num5 = System.Math.Abs(Point.Valvavan(pu, item4.Vector));
                        if(!Calc.IsNearZero(num5))
                            num5 = 1.0 / num5;

                        num2 = item4.Distance * markScale;
						var pv3 = line2.Vector;
                        var pv3_1 = pv3 * num2 * 0.5 * num5;
                        var point9 = point7 - pv3_1;
                        pointArray5.Add(point9);
                        bool isReversed = false;
                        // A two-point run is kept only if its points differ and do not run
                        // backwards against the segment. A collapsed or reversed run is dropped
                        // and the same mark starts the next run, which can happen when two
                        // openings overlap.
                        if(pointArray5.Count == 2)
                        {
                            bool isSeparated = false;
							var pr = pointArray5[1];
                            var pt = pointArray5[0];
							if (!pt.IsNear(pr))
                            {
                                var vector = line2.Vector;
                                var pw = pointArray5[0];
                                var wa = pointArray5[1] - pw;
                                if(!wa.IsParallel(vector, ref isReversed) || !isReversed)
                                    isSeparated = true;
                            }
                            if(!isSeparated)
                            {
                                pointArray5 = null;
                                continue;
                            }
                        }
                        // The finished run and its mark view are stored side by side. markViews[k]
                        // describes the cut after run k, and the tick code below depends on that
                        // pairing.
                        list.Add(pointArray5);
                        pointArray5 = null;
                        tagHiddenLineMarkCreateView2.VectorEnd = item4.Vector;
                        tagHiddenLineMarkCreateView2.SizeEnd = item4.Size;
                        markViews.Add(tagHiddenLineMarkCreateView2);
                        tagHiddenLineMarkCreateView2 = null;
                        continue;
                    }
                }
                pointArray5.Add(wb);
                i++;
            }
            // The run still open after the last vertex becomes the final connector; with no marks
            // it is the whole wire.
            if(pointArray5 != null)
                list.Add(pointArray5);

            int index;
            // Each run becomes a straight-route Connector that carries the wire's pen, pattern,
            // colour, normal, raw bend radius and StandardScale.
            for(index=0; index < list.Count; index ++) 
            {
                PointArray pointArray3 = list[index];
                conn = new Connector();
                conn.PenColor = PenColor;
                conn.PenWidth = PenWidth;
                conn.PenPattern = PenPattern;
                conn.CGColor = CGColor;
                var normal = Normal;
                conn.Normal = normal;
                conn.TypeOfRoute = Connector.RouteType.Line;
                conn.BendRadius = bendRadius;
                conn.StandardScale = standardScale;
                IEnumerator enumerator = pointArray3.GetEnumerator();
                try
                {
                    while(enumerator.MoveNext())
                    {
                        Point point10 = (Point)enumerator.Current;
                        conn.Add(point10);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if(disposable != null)
                        disposable.Dispose();
                }
                // Only the first run gets the start omit mark. Its length, width and diameter come
                // from WiringMarkSetting at viewScale.
                if(index == 0)
                {
                    conn.MarkTypeS = OmitMarkTypeS;
                    conn.MarkSizeS.Length = (float)base.WiringMarkSetting.GetMarkLength(markSizeKeyByType, viewScale);
                    conn.MarkSizeS.Width = (float)base.WiringMarkSetting.GetMarkWidth(markSizeKeyByType, viewScale);
                    conn.MarkSizeS.Diameter = (float)base.WiringMarkSetting.GetMarkDiameter(markSizeKeyByType, viewScale);
                    // When the fixed scale differs from the view scale, the sizes are passed to
                    // Scale with viewScale / markScale. Example: StandardScale 50 at
                    // TransformScale 0.01 gives viewScale 100, markScale 50 and a factor of 2.
                    if(markScale != viewScale)
                        conn.MarkSizeS.Scale((float)(viewScale / markScale));
                }
                if(index == list.Count - 1)
                {
                    // Only the last run gets the end omit mark. A wire without marks has a single
                    // run, which gets both marks.
                    conn.MarkTypeE = OmitMarkTypeE;
                    conn.MarkSizeE.Length = (float)base.WiringMarkSetting.GetMarkLength(markSizeKeyByType2, viewScale);
                    conn.MarkSizeE.Width = (float)base.WiringMarkSetting.GetMarkWidth(markSizeKeyByType2, viewScale);
                    conn.MarkSizeE.Diameter = (float)base.WiringMarkSetting.GetMarkDiameter(markSizeKeyByType2, viewScale);
                    if(markScale != viewScale)
                        conn.MarkSizeE.Scale((float)(viewScale / markScale));
                }
                // Every run after the first begins at a cut, so a tick centred on its first point
                // is drawn along the previous mark's VectorStart. Its length is SizeStart ×
                // markScale, and a near-zero size skips it.
                if(index > 0 && index <= markViews.Count)
                {
                    TagHiddenLineMarkCreateView tagHiddenLineMarkCreateView3 = markViews[index - 1];
                    if (!Calc.IsNearZero(tagHiddenLineMarkCreateView3.SizeStart))
                    {
                        ValleLia.Primitives.Line line3 = new ValleLia.Primitives.Line();
                        line3.PenColor = PenColor;
                        line3.PenWidth = PenWidth;
                        line3.PenPattern = 1;
                        line3.CGColor = CGColor;
                        var num5_11 = tagHiddenLineMarkCreateView3.SizeStart * markScale;
                        var vector2 = tagHiddenLineMarkCreateView3.VectorStart * num5_11 * 0.5;
                        var point11 = pointArray3[0] + vector2;
                        line3.Shape.S = point11;
                        var vector3 = tagHiddenLineMarkCreateView3.VectorStart * num5_11 * 0.5;
                        var point12 = pointArray3[0] - vector3;
                        line3.Shape.E = point12;
                        primitiveList.Add(line3);
                    }
                }
                // Each run that ends at a cut gets a tick centred on its last point, sized by that
                // cut's SizeEnd. Both ticks use pen pattern 1.
                if(index < markViews.Count)
                {
                    TagHiddenLineMarkCreateView tagHiddenLineMarkCreateView4 = markViews[index];
                    if (!Calc.IsNearZero(tagHiddenLineMarkCreateView4.SizeEnd))
                    {
                        ValleLia.Primitives.Line line4 = new ValleLia.Primitives.Line();
                        line4.PenColor = PenColor;
                        line4.PenWidth = PenWidth;
                        line4.PenPattern = 1;
                        line4.CGColor = CGColor;
                        num5 = tagHiddenLineMarkCreateView4.SizeEnd * markScale;
                        var vector4 = tagHiddenLineMarkCreateView4.VectorEnd * num5 * 0.5;
                        var point13 = pointArray3[pointArray3.Count - 1] + vector4;
                        line4.Shape.S = point13;
                        var vector5 = tagHiddenLineMarkCreateView4.VectorEnd * num5 * 0.5;
                        var point14 = pointArray3[pointArray3.Count - 1] - vector5;
                        line4.Shape.E = point14;
                        primitiveList.Add(line4);
                    }
                }
                primitiveList.Add(conn);
            }
            GC.KeepAlive(this);
            return primitiveList;
        }
        /// <summary>
        /// 指定したコネクタ位置で切断した複製を作成し、切断された先の複製を返します
        /// </summary>
        public override ElWire Divide(double interpolater)
        {
            // Splits the wire at fraction interpolater. This wire keeps the part up to the split,
            // and a new wire holding the rest is returned. Positions at or outside 0 and 1 return
            // null without changes.
            ElWireOfFreeType elWire;
            int index;
            PointArray pointArray2;
            int lineNo = 0;
            if(interpolater <= 0 || interpolater >= 1)
                return null;

            Backup();
            // The new wire is created through CreateEntity and takes the common members and the
            // style, scale, floor and normal settings. Its start omit mark is None because its
            // start is the new split end.
            elWire = (ElWireOfFreeType)base.CreateEntity(typeof(ElWireOfFreeType));
            elWire.CopyCommonMember(this);
            elWire.ConstructDivisionID = ConstructDivisionID;
            elWire.ArticleMarkInfoID = ArticleMarkInfoID;
            elWire.StandardScale = StandardScale;
            elWire.BaseFloorName = BaseFloorName;

            elWire.Normal = Normal;
            elWire.OmitMarkTypeS = ConnectorMark.Type.None;
            elWire.OmitMarkTypeE = OmitMarkTypeE;

            elWire.BendRadius = BendRadius;

            var drawingSurface = OwnerDrawingSurface;
            Point vector = default(Point);
            // p is the gap-adjusted split point and lineNo is the segment it lies on. The new
            // wire's vertices are p followed by every vertex after that segment's start.
            Point p = Lerp(drawingSurface, interpolater, ref vector, ref lineNo);
            pointArray2 = new PointArray();
            pointArray2.Add(p);
            for (index = lineNo + 1; index < pointArray.Count; ++index)
            {
                Point point1 = pointArray[index];
                pointArray2.Add(point1);
            }
            // The gap is undone on whichever end of the new wire came from a gap-shifted segment.
            // With a single segment, lineNo 0 is also the last index, so this first branch is
            // skipped and the end-gap branch runs instead.
            if(lineNo == 0 && lineNo < GetLineCount() - 1)
            {
                Point rr = GetStartGapVector(drawingSurface);
                Point point1 = pointArray2[0] - rr;
                pointArray2[0] = point1;
                elWire.StartGap = StartGap;
                elWire.EndGap = EndGap;
            }
            else if(lineNo == GetLineCount() - 1)
            {
                var lastIndex = pointArray2.Count - 1;
                Point point2 = GetEndGapVector(drawingSurface);
                Point point1 = pointArray2[lastIndex] + point2;
                pointArray2[lastIndex] = point1;
            }
            else
                elWire.EndGap = EndGap;

            // Assigned through the Points setter, so the new wire's vertices are projected onto
            // its plane through p.
            elWire.Points = pointArray2;
            // Marks move before this wire is truncated, because both helpers measure against the
            // full original geometry.
            Divide_ReplaceArticleMarks(interpolater, elWire);
            Divide_ReplaceHiddenLineMarks(interpolater, elWire);
            // Length, segment count and gap vectors are captured now, because truncating the
            // vertices below changes all of them.
            int oldLineCount = GetLineCount();
            var oldLength = GetLength(drawingSurface);
            var gapStartVector = GetStartGapVector(drawingSurface);
            var gapEndVector = GetEndGapVector(drawingSurface);


            // Removes trailing vertices until only 0..lineNo remain, then appends p. Example: five
            // vertices split on segment 2 keep p0, p1, p2 and add p, while the new wire holds p,
            // p3, p4.
            for(index = lineNo + 1; pointArray.Count > index;)
            {
                int lastPointIndex = pointArray.Count - 1;
                pointArray.RemoveAt(lastPointIndex);
            }

            pointArray.Add(p);
            // Since p carries the gap offsets, this wire drops the gap on the side that p came
            // from. For lineNo 0 it clears both gaps and moves vertex 0 by the old start gap
            // vector, so the visible start stays in place.
            if(lineNo == 0)
            {
                StartGap = 0;
                EndGap = 0;
                Point point1 = pointArray[0] + gapStartVector;
                pointArray[0] = point1;
            }
            else if(lineNo == oldLineCount - 1)
            {
                int lastIndex = pointArray.Count - 1;
                Point point2 = pointArray[lastIndex] - gapEndVector;
                pointArray[lastIndex] = point2;
            }
            else
                EndGap = 0;

            // The split end carries no omit mark; the original end mark went to the new wire.
            OmitMarkTypeE = ConnectorMark.Type.None;
            int pointIndex;
            // Removes vertices that coincide with the next one on both wires, which happens when
            // the split falls on a vertex. Hidden-line marks are updated for each removal, and the
            // index steps back so the new neighbour is checked.
            for(index=0; index < pointArray.Count - 1; index ++) 
            {
                Point point1 = pointArray[index + 1];
                Point point2 = pointArray[index];
                if(point2.IsNear(point1))
                {
                    pointArray.RemoveAt(index);
                    UpdateHiddenLineMarksByDeletePoint(index);
                    index--;
                }
            }
            for(pointIndex=0; pointIndex < elWire.pointArray.Count - 1; pointIndex ++) 
            {
                Point point1 = elWire.pointArray[pointIndex + 1];
                Point point2 = elWire.pointArray[pointIndex];
                if(point2.IsNear(point1))
                {
                    elWire.pointArray.RemoveAt(pointIndex);
                    elWire.UpdateHiddenLineMarksByDeletePoint(pointIndex);
                    --pointIndex;
                }
            }
            // The article marks left on this wire are rescaled from the old length to the new one.
            // Example: old length 10, new length 6, and a mark at 0.3 gives 0.5.
            var ids = GetArticleMarkIDs();
            for(index=0; index < ids.Length; index ++) 
            {
                var id = ids[index];
                var lengthRatio = oldLength / GetLength(drawingSurface);
                set_ArticleMarkPosition(id, get_ArticleMarkPosition(id) * lengthRatio);
            }

            return elWire;
        }
        #endregion

        /// <summary>
        /// 実体種別名称を取得します。
        /// </summary>
        public override string EntityType
        {
            get
            {
                // Type key for this entity kind.
                return "Facility.ElWire.ElWireOfFreeType";
            }
        }

        #region プロパティ
        /// <summary>
        /// 線色を取得または設定します。
        /// </summary>
        public override short PenColor
        {
            get
            {
                return penColor;
            }
            set
            {
                if(penColor != value)
                {
                    Backup();
                    penColor = value;
                }
            }
        }
        /// <summary>
        /// 線地を取得または設定します。
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return penWidth;
            }
            set
            {
                if(penWidth != value)
                {
                    Backup();
                    penWidth = value;
                }
            }
        }
        /// <summary>
        /// 線種を取得します。
        /// </summary>
        public override short PenPattern
        {
            get
            {
                // The pen pattern is not stored. It is looked up from the construct division
                // settings by ConstructDivisionID and is 0 when that ID is not registered.
                if(ConstructDivisionSetting.Infos.Contains(ConstructDivisionID))
                {
                    short retval = ConstructDivisionSetting.Infos[ConstructDivisionID].PatternID;
                    GC.KeepAlive(this);
                    return retval;
                }
                else
                {
                    GC.KeepAlive(this);
                    return 0;
                }
            }
        }
        /// <summary>
        /// 概略色を取得または設定します。
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return cgColor;
            }
            set
            {
                if(cgColor != value)
                {
                    Backup();
                    cgColor = value;
                }
            }
        }
        /// <summary>
        /// 配置位置を取得または設定します。
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                Point point;

                // Reported as the array's CenterPoint, so it moves whenever any vertex moves.
                // GetBoundingBox, the rotate and move trackers and the edge-on placeholder all use
                // it.
                point = pointArray.CenterPoint;
                Point retval = point;
                GC.KeepAlive(this);
                return retval;
            }
            set
            {
                if(BasePoint == value)
                    GC.KeepAlive(this);
                else
                {
                    Backup();
                    {
                        // The offset is computed once from the original base point and applied
                        // to every point.
                        Point basePoint = BasePoint;
                        // The offset is applied to every vertex without projection. All vertices
                        // move together, so the plane is only shifted.
                        Point point2 = value - basePoint;
                        for(int i = 0; i < pointArray.Count; ++i)
                        {
                            Point point;
                            point = pointArray[i] + point2;
                            pointArray[i] = point;
                        }
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 基準階名称を取得または設定します。
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                return baseFloorName;
            }
            set
            {
                // Changing the floor name does not move any vertex, so Interval, which is measured
                // from this floor, can report a different value afterwards.
                if(baseFloorName == value)
                    GC.KeepAlive(this);
                else
                {
                    Backup();
                        baseFloorName = value;
                }
            }
        }
        #endregion

        #region 複製

        /// <summary>
        /// 複製を作成します
        /// </summary>
        public override DbEntity Clone()
        {
            // Builds a fresh instance and fills it through Copy, so the two stay aligned when
            // fields are added.
            ElWireOfFreeType elWire = new ElWireOfFreeType();
            elWire.Copy(this);
            return elWire;
        }
        /// <summary>
        /// すべてのパラメータを原稿から複写します
        /// </summary>
        /// <param name="sourceEntity">原稿</param>
        public override void Copy(DbEntity sourceEntity)
        {
            ElWireOfFreeType elWireType;
            // The base fields are copied first. Own fields are copied only when the source is the
            // same type, and the vertex list is refilled from the source's list. No Backup is
            // called.
            base.Copy(sourceEntity);
            elWireType = sourceEntity as ElWireOfFreeType;
            if(elWireType != null)
            {
                penColor = elWireType.penColor;
                penWidth = elWireType.penWidth;
                cgColor = elWireType.cgColor;
                standardScale = elWireType.standardScale;
                baseFloorName = elWireType.baseFloorName;
                normal = elWireType.normal;
                gapS = elWireType.gapS;
                gapE = elWireType.gapE;
                omitMarkTypeS = elWireType.omitMarkTypeS;
                omitMarkTypeE = elWireType.omitMarkTypeE;
                bendRadius = elWireType.bendRadius;
                pointArray.Clear();
                pointArray.Add(elWireType.pointArray);
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region XML入出力
        /// <summary>
        /// xml 型式のファイルからパラメータを読み込みます
        /// </summary>
        /// <param name="reader">xml 型式ファイル=リーダ</param>
        public override void Read(DictionaryReader reader)
        {
            // Reads the fields under the same key names that Write uses. The vertices are appended
            // as Point.0 to Point.(count-1), so the list is expected to be empty before the call.
            int count = 0;
            int i;
            base.Read(reader);
            reader.ReadInt16("PenColor", ref penColor);
            reader.ReadInt16("PenWidth", ref penWidth);
            reader.ReadUInt32("CGColor", ref cgColor);
            reader.ReadDouble("StandardScale", ref standardScale);
            reader.ReadVector("Normal", ref normal);
            reader.ReadDouble("GapS", ref gapS);
            reader.ReadDouble("GapE", ref gapE);
            reader.ReadEnum<ConnectorMark.Type>("OmitMarkTypeS", ref omitMarkTypeS);
            reader.ReadEnum<ConnectorMark.Type>("OmitMarkTypeE", ref omitMarkTypeE);
            reader.ReadString("BaseFloorName", ref baseFloorName);
            reader.ReadDouble("BendRadius", ref bendRadius);
            // A missing Point.Count leaves count at 0, so no vertices are read.
            reader.ReadInt32("Point.Count", ref count);
            for (i = 0; i < count; ++i)
            {
                Point value = default(Point);
                reader.ReadPoint("Point." + i, ref value);
                pointArray.Add(value);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// パラメータを xml 型式のファイルに書き込みます
        /// </summary>
        /// <param name="writer">xml 型式ファイル=ライタ</param>
        public override void Write(DictionaryWriter writer)
        {
            int i;
            // The vertex count is written before the indexed points so Read knows how many Point.i
            // keys to request.
            base.Write(writer);
            writer.WriteInt16("PenColor", penColor);
            writer.WriteInt16("PenWidth", penWidth);
            writer.WriteUInt32("CGColor", cgColor);
            writer.WriteDouble("StandardScale", standardScale);
            writer.WriteVector("Normal", normal);
            writer.WriteDouble("GapS", gapS);
            writer.WriteDouble("GapE", gapE);
            writer.WriteEnum<ConnectorMark.Type>("OmitMarkTypeS", omitMarkTypeS);
            writer.WriteEnum<ConnectorMark.Type>("OmitMarkTypeE", omitMarkTypeE);
            writer.WriteString("BaseFloorName", baseFloorName);
            writer.WriteDouble("BendRadius", bendRadius);
            writer.WriteInt32("Point.Count", pointArray.Count);
            for (i = 0; i < pointArray.Count; ++i)
            {
                Point point = pointArray[i];
                writer.WritePoint("Point." + i, point);
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region 入出力関係 vs.1.1.0.0

        /// <summary>
        /// 名前で指定したデジタルデータ項目の文字値を取得します
        /// </summary>
        /// <param name="name">部品名</param>
        /// <param name="value">部品値</param>
        /// <returns>true:一致, false:不一致</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class gets the first chance to answer. Otherwise the name is reduced by
            // GetParameterName so that indexed names such as PassPoint(2) match their base word.
            if(base.GetParameter(name, ref value))
                return true;

            string str = StringConvert.GetParameterName(name);
            int lineNo;
            if(str == "PenColor")
                value = PenColor.ToString();
            else if(str == "PenWidth")
                value = PenWidth.ToString();
            else if(str == "PenPattern")
                value = PenPattern.ToString();
            else if(str == "CGColor")
                value = CGColor.ToString();
            else if(str == "BendRadius")
                value = BendRadius.ToString();
            else if(str == "StartGap")
                value = StartGap.ToString();
            else if(str == "EndGap")
                value = EndGap.ToString();
            else if(str == "OmitMarkTypeS")
                value = OmitMarkTypeS.ToString();
            else if(str == "OmitMarkTypeE")
                value = OmitMarkTypeE.ToString();
            else if(str == "ScaleModePaper")
                value = ScaleModePaper.ToString();
            else if(str == "StandardScale")
                value = StandardScale.ToString();
            else if(str == "BaseFloorName")
                value = BaseFloorName;
            else if(str == "FloorHeight")
                value = Calc.RoundEntity(Interval).ToString();
            else if(str == "BasePoint")
                value = BasePoint.ToString();
            else if(str == "StartPoint")
                value = GetStartPoint(OwnerDrawingSurface).ToString();
            else if(str == "EndPoint")
                value = GetEndPoint(OwnerDrawingSurface).ToString();
            else if(str == "PassPoint")
            {
                // PassPoint accepts indexes 0 through Count - 1, the ends included, and returns
                // the gap-adjusted position from GetPoint.
                lineNo = StringConvert.GetParameterParenthesisToInt(name, 0);
                if(lineNo > -1 && lineNo < pointArray.Count)
                {
                    Point point = GetPoint(OwnerDrawingSurface, lineNo);
                    value = point.ToString();
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if(str == "PassCenterPoint")
            {
                // PassCenterPoint(n) is the midpoint of gap-adjusted segment n, valid for 0
                // through segment count - 1.
                lineNo = StringConvert.GetParameterParenthesisToInt(name, 0);
                if(lineNo > -1 && lineNo < GetLineCount())
                {
                    Line line = GetLine(OwnerDrawingSurface, lineNo);
                    Point point = line.Middle;
                    value = point.ToString();
                }
                else
                    return false;
            }
            else if(str == "OnLine")
            {
                // OnLine(n)[t] returns the point at fraction t on segment n. t is passed to
                // Line.Lerp as read, without clamping.
                lineNo = StringConvert.GetParameterParenthesisToInt(name, 0);
                if(lineNo <= -1 || lineNo >= GetLineCount())
                    return false;
                double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
                Line line = GetLine(OwnerDrawingSurface, lineNo);
                Point point = line.Lerp(parameterBracketToDouble);
                value = point.ToString();
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 名前で指定したデジタルデータ項目への文字値を設定します
        /// </summary>
        /// <param name="name">部品名</param>
        /// <param name="value">部品値</param>
        /// <returns>true:一致, false:不一致</returns>
        public override bool SetParameter(string name, string value)
        {
            Point point;
            // Unlike GetParameter, the full name is compared here, so indexed names and the point
            // names used in GetParameter are not matched by this method.
            if(base.SetParameter(name, value))
                return true;
            // Each branch goes through the property setter, so Backup, rounding, rescaling and
            // projection all apply as they would for a direct assignment.
            if(name == "PenColor")
                PenColor = StringConvert.ToInt16(value);
            else if(name == "PenWidth")
                PenWidth = StringConvert.ToInt16(value);
            else if(name == "CGColor")
                CGColor = StringConvert.ToUInt32(value);
            else if(name == "BendRadius")
                BendRadius = StringConvert.ToDouble(value);
            else if(name == "StartGap")
                StartGap = StringConvert.ToDouble(value);
            else if(name == "EndGap")
                EndGap = StringConvert.ToDouble(value);
            else if(name == "OmitMarkTypeS")
                OmitMarkTypeS = StringConvert.ToEnum<ConnectorMark.Type>(value);
            else if(name == "OmitMarkTypeE")
                OmitMarkTypeE = StringConvert.ToEnum<ConnectorMark.Type>(value);
            else if(name == "ScaleModePaper")
                ScaleModePaper = StringConvert.ToBoolean(value);
            else if(name == "StandardScale")
                StandardScale = StringConvert.ToDouble(value);
            else if(name == "BaseFloorName")
                BaseFloorName = value;
            else if(name == "FloorHeight")
                Interval = StringConvert.ToDouble(value);
            else if(name == "BasePoint")
            {
                point = Point.Parse(value);
                BasePoint = point;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 項目値を関係情報と突き合わせて妥当性を確認します
        /// </summary>
        /// <param name="errs">異常情報</param>
        /// <returns>true:正常, false:異常あり</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            // Always reports success without adding any entry to errs.
            return true;
        }
        #endregion

        #region リンケージ

        /// <summary>
        /// 名前のリストをリンケージしておくパラメータ名を取得します
        /// </summary>
        /// <returns>文字値</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // StandardScale is offered for linking only outside paper mode; in paper mode it is 0
            // and has no fixed value to link. GetPropertyIDs uses the same list.
            StringCollection parameterNamesOfLink = base.GetParameterNamesOfParameterLink();
            parameterNamesOfLink.Add("Design.PenColor");
            parameterNamesOfLink.Add("Design.PenWidth");
            parameterNamesOfLink.Add("Design.CGColor");
            parameterNamesOfLink.Add("ElWire.OmitMarkTypeS");
            parameterNamesOfLink.Add("ElWire.OmitMarkTypeE");
            parameterNamesOfLink.Add("ElWire.BendRadius");
            parameterNamesOfLink.Add("ElWire.ScaleModePaper");
            if(!ScaleModePaper)
                parameterNamesOfLink.Add("ElWire.StandardScale");
            parameterNamesOfLink.Add("ElWire.StartGap");
            parameterNamesOfLink.Add("ElWire.EndGap");
            parameterNamesOfLink.Add("FloorAndHeight.BaseFloorName");
            parameterNamesOfLink.Add("FloorAndHeight.FloorHeight");
            parameterNamesOfLink.Add("Geometry.BasePoint");
            GC.KeepAlive(this);
            return parameterNamesOfLink;
        }
        /// <summary>
        /// プロパティ一覧に関する参照情報を取得します
        /// </summary>
        /// <param name="arg">取得設定情報</param>
        /// <returns>プロパティ参照情報</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Same property list and paper-mode rule as GetParameterNamesOfParameterLink, built on
            // the base class IDs.
            StringCollection propertyIDs = base.GetPropertyIDs(arg);
            propertyIDs.Add("Design.PenColor");
            propertyIDs.Add("Design.PenWidth");
            propertyIDs.Add("Design.CGColor");
            propertyIDs.Add("ElWire.OmitMarkTypeS");
            propertyIDs.Add("ElWire.OmitMarkTypeE");
            propertyIDs.Add("ElWire.BendRadius");
            propertyIDs.Add("ElWire.ScaleModePaper");
            if(!ScaleModePaper)
                propertyIDs.Add("ElWire.StandardScale");
            propertyIDs.Add("ElWire.StartGap");
            propertyIDs.Add("ElWire.EndGap");
            propertyIDs.Add("FloorAndHeight.BaseFloorName");
            propertyIDs.Add("FloorAndHeight.FloorHeight");
            propertyIDs.Add("Geometry.BasePoint");
            GC.KeepAlive(this);
            return propertyIDs;
        }
        /// <summary>
        /// 接続先への変更を通報を受け取り、この部品への設定を行います
        /// </summary>
        /// <param name="linkageName">リンケージ名称</param>
        /// <param name="senderEntity">発信者の部品情報</param>
        /// <param name="parameter1">引数1</param>
        /// <param name="parameter2">引数2</param>
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            string endValue;
            bool isHandled;
            string str = null;
            endValue = null;
            // The base class runs first. The two connect-entity names then move an end of this
            // wire to a point read from the sender with its own GetParameter.
            isHandled = base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2);
            Point point1;
            // Start connection: the sender's point becomes StartPoint, and through that setter the
            // rest of the wire is re-projected. The linkage counts as handled even when the sender
            // is null or does not know the parameter.
            if(linkageName == "StartConnectEntity")
            {
                str = null;
                if(senderEntity != null && senderEntity.GetParameter(parameter1, ref str))
                {
                    point1 = Point.Parse(str);
                    StartPoint = point1;
                }
                isHandled = true;
            }
            else if(linkageName == "EndConnectEntity")
            {
                // End connection: the sender's point is projected onto the wire's plane by the
                // EndPoint setter, so only the last vertex moves.
                endValue = null;
                if(senderEntity != null && senderEntity.GetParameter(parameter1, ref endValue))
                {
                    point1 = Point.Parse(endValue);
                    EndPoint = point1;
                }
                isHandled = true;
            }
            GC.KeepAlive(this);
            return isHandled;
        }
        #endregion

        #region 作図
        /// <summary>
        /// 作図を取得します
        /// </summary>
        /// <param name="drawingSurface">作成対象の表示面(nullの場合、変換なし)</param>
        /// <returns>作図</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // Builds the display entity. A plane seen edge-on is drawn as a single dummy point at
            // BasePoint; otherwise the primitives from GetPrimitives at the surface's transform
            // scale are added.
            DrawEntity drawEntity;
            ValleLia.Primitives.Point dummy;
            Color displayCheckColor;
            Point basePoint;
            Matrix transformMatrix;

            drawEntity = CreateBasicDrawEntity(drawingSurface);
            if(drawEntity == null)
                return null;
            if(drawingSurface != null)
            {
                Point normal = Normal;
                transformMatrix = drawingSurface.TransformMatrix;
                normal *= transformMatrix;
                if(Calc.IsNearZero(normal.Z))
                {
                    dummy = new ValleLia.Primitives.Point();
                    basePoint = BasePoint;
                    dummy.Location = basePoint;
                    dummy.AddDrawItemsToDummyPoint(drawEntity, drawingSurface);
                    GC.KeepAlive(this);
                    return drawEntity;
                }
            }
            // CreateBasicDrawEntity above already reads the surface, so it is not null here.
            PrimitiveList primitiveList = GetPrimitives(drawingSurface, drawingSurface.TransformScale);
            IEnumerator enumerator = primitiveList.GetEnumerator();
            if(enumerator.MoveNext())
            {
                do
                {
                    Primitive primitive = (Primitive)enumerator.Current;
                    // In check mode every primitive is recoloured with the display-check colour
                    // before it is added.
                    if(CheckMode)
                    {
                        displayCheckColor = GetDisplayCheckColor();
                        primitive.SetPenColor(displayCheckColor);
                    }
                    primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
                while(enumerator.MoveNext());
            }
            GC.KeepAlive(this);
            return drawEntity;
        }
        /// <summary>
        /// 検査位置を取得します
        /// </summary>
        /// <param name="drawingSurface">作成対象の表示面(nullの場合、変換なし)</param>
        /// <returns>検査位置</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            int index;
            int pointIndex;
            SearchPoints searchPoints;
            Point point, point1, point2;
            Line line;

            // Returns null when the plane is seen edge-on, matching CreateDrawEntity. The snap
            // points it produces all use gap-adjusted geometry.
            if(drawingSurface != null)
            {
                Point normal = Normal;
                normal *= drawingSurface.TransformMatrix;
                if(Calc.IsNearZero(normal.Z))
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            searchPoints = new SearchPoints();
            pointIndex = 0;
            // Vertex 0 is published as StartPoint, the last vertex as EndPoint and interior ones
            // as numbered pass points; GetParameter can answer these names later.
            if(0 < pointArray.Count)
            {
                do
                {
                    if(pointIndex == 0)
                    {
                        point2 = GetStartPoint(drawingSurface);
                        searchPoints.AddPoint("StartPoint", point2, drawingSurface);
                    }
                    else if(pointIndex == pointArray.Count - 1)
                    {
                        point1 = GetEndPoint(drawingSurface);
                        searchPoints.AddPoint("EndPoint", point1, drawingSurface);
                    }
                    else
                    {
                        point = GetPoint(drawingSurface, pointIndex);
                        searchPoints.AddPoint(PrmName.get_PassPoints(pointIndex), point, drawingSurface);
                    }
                    pointIndex++;
                }
                while(pointIndex < pointArray.Count);
            }
            index = 0;
            // Each segment adds a centre point and an on-line snap under its index, the forms
            // GetParameter reads back as PassCenterPoint and OnLine.
            if(0 < GetLineCount())
            {
                do
                {
                    line = GetLine(drawingSurface, index);
                    point = line.Middle;
                    searchPoints.AddPoint(PrmName.get_PassCenterPoints(index), point, drawingSurface);
                    searchPoints.AddOnLine(PrmName.get_OnLines(index), line, drawingSurface);
                    index++;
                }
                while(index < GetLineCount());
            }
            GC.KeepAlive(this);
            return searchPoints;
        }
        /// <summary>
        /// トラッカを取得します
        /// </summary>
        /// <param name="drawingSurface">作成対象の表示面(nullの場合、変換なし)</param>
        /// <param name="point">操作位置</param>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
        {
            Tracker tracker;
            int index;
            Trackers trackers;
            int lineNo;
            Point vector, vector1, point4, point5, point6, point7, mid;
            Line line, line1;

            // Collects every tracker for the wire. It returns null when the plane is seen edge-on;
            // otherwise line, vertex, delete, add-point, article-mark, rotate and move trackers
            // are added.
            if(drawingSurface != null)
            {
                Point normal = Normal;
                normal *= drawingSurface.TransformMatrix;
                if(Calc.IsNearZero(normal.Z))
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            trackers = new Trackers();
            double lerp = 0;
            // The segment under the cursor gets an exclusive line-move tracker at the cursor's
            // projection on that segment, with the in-plane perpendicular as its direction.
            lineNo = GetNearLineIndex(drawingSurface, point, ref lerp);
            if(lineNo != -1)
            {
                line1 = GetLine(drawingSurface, lineNo);
                vector = Point.Cross(Normal, line1.Vector);
                vector1 = vector.UnitVector();
                mid = line1.Lerp(lerp);
                tracker = CreateModifyLineOfPolygonWithBendTracker(drawingSurface, lineNo, mid, vector1);
                if(tracker != null)
                    tracker.Mode = TrackerMode.Exclusive;
                trackers.Add(tracker);
            }
            for(index = 0; index < pointArray.Count; index++)
            {
                point4 = pointArray[index];
                string str;
                if(index == 0)
                    str = "StartPoint";
                else if(index == pointArray.Count - 1)
                    str = "EndPoint";
                else
                    str = PrmName.get_PassPoints(index);
                // Vertex trackers are placed at the raw vertex positions, not the gap-adjusted
                // ones used for drawing and snapping.
                tracker = CreateModifyPointTracker(drawingSurface, str, point4, point4);
                trackers.Add(tracker);
                // Other segments get their line-move tracker at their midpoint. The segment
                // already handled at the cursor is skipped.
                if(index < pointArray.Count - 1 && index != lineNo)
                {
                    line = GetLine(drawingSurface, index);
                    vector = Point.Cross(Normal, line.Vector);
                    vector1 = vector.UnitVector();
                    mid = line.Middle;
                    tracker = CreateModifyLineOfPolygonWithBendTracker(drawingSurface, index, mid, vector1);
                    if(tracker != null)
                        tracker.Mode = TrackerMode.Exclusive;
                    trackers.Add(tracker);
                }
                // Delete trackers appear only while at least three vertices exist, matching
                // DeletePoint's refusal to go below two.
                if(pointArray.Count >= 3)
                {
                    if(index == 0)
                    {
                        // End delete grips sit a quarter of the way along the end segment: p0
                        // (0,0) and p1 (8,0) give (2,0).
                        point5 = (pointArray[0] + pointArray[1]) * 0.5;
                        point6 = (pointArray[0] + point5) * 0.5;
                        tracker = CreateDeletePointTracker(drawingSurface, "StartPoint", point6, StartPoint);
                    }
                    else if(index == pointArray.Count - 1)
                    {
                        point5 = (pointArray[index] + pointArray[index - 1]) * 0.5;
                        point6 = (pointArray[index] + point5) * 0.5;
                        tracker = CreateDeletePointTracker(drawingSurface, "EndPoint", point6, EndPoint);
                    }
                    else
                    {
                        tracker = CreateDeletePointTracker(drawingSurface, PrmName.get_PassPoints(index), point4, point4);
                    }
                    if(tracker != null)
                        tracker.Mode = TrackerMode.HasLock;
                    trackers.Add(tracker);
                }
                // An add-point grip at each segment midpoint, named PassCenterPoint(n). AddPoint
                // turns that name into an insertion after vertex n.
                if(index < pointArray.Count - 1)
                {
                    line = GetLine(drawingSurface, index);
                    mid = line.Middle;
                    point7 = line.Middle;
                    tracker = CreateAddPointTracker(drawingSurface, PrmName.get_PassCenterPoints(index), point7, mid);
                    if(tracker != null)
                        tracker.Mode = TrackerMode.HasLock;
                    trackers.Add(tracker);
                }
            }
            // The extra true argument goes only to these end add-point trackers, which use the
            // StartPoint and EndPoint names.
            tracker = CreateAddPointTracker(drawingSurface, "StartPoint", StartPoint, StartPoint, true);
            if(tracker != null)
                tracker.Mode = TrackerMode.HasLock;
            trackers.Add(tracker);
            tracker = CreateAddPointTracker(drawingSurface, "EndPoint", EndPoint, EndPoint, true);
            if(tracker != null)
                tracker.Mode = TrackerMode.HasLock;
            trackers.Add(tracker);
            short[] ids = GetArticleMarkIDs();
            for(index=0; index < ids.Length; index ++) 
            {
                var id = ids[index];
                point7 = GetArticleMarkPoint(drawingSurface, id);
                tracker = CreateArticleMarkModifyPointTracker(drawingSurface, id, point7);
                if(tracker != null)
                    tracker.Mode = TrackerMode.HasLock;
                trackers.Add(tracker);
            }
            // The rotate tracker is created with 90 and, like move, centred on BasePoint; both are
            // exclusive.
            tracker = CreateRotateTracker(drawingSurface, BasePoint, 90);
            if(tracker != null)
                tracker.Mode = TrackerMode.Exclusive;
            trackers.Add(tracker);
            tracker = CreateMoveTracker(drawingSurface, BasePoint);
            if(tracker != null)
                tracker.Mode = TrackerMode.Exclusive;
            trackers.Add(tracker);
            GC.KeepAlive(this);
            return trackers;
        }
        /// <summary>
        /// 非表示部品線表示を作成します
        /// </summary>
        /// <param name="drawingSurface">対象表示面</param>
        /// <param name="hiddenLineSettings">非表示対象表示設定</param>
        /// <returns>非表示部品線表示</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            // The hidden-line view uses only the base implementation, with 0 as its second
            // argument.
            return CreateBasicHiddenEntity(drawingSurface, 0);
        }
        #endregion

        #region 作図
        /// <summary>
        /// 立体物摸線情報で作成された立体物を取得します
        /// </summary>
        /// <param name="shadingDocument">立体物摸線情報</param>
        /// <returns>立体物</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity;
            Color CG;
            // Nothing is shaded unless the settings ask for lines. Primitives are built without a
            // surface at the settings scale, so in paper mode the marks are scaled by 1 / that
            // scale.
            if(((ShadingCreateSettings)shadingDocument.Settings).CreateLine == false)
                return null;
            shadingEntity = CreateBasicShadingEntity(shadingDocument);
            if(shadingEntity == null)
                return null;
            IEnumerator enumerator = GetPrimitives(null, ((ShadingCreateSettings)shadingDocument.Settings).Scale).GetEnumerator();
            if(enumerator.MoveNext())
            {
                do
                {
                    Primitive primitive = (Primitive)enumerator.Current;
                    if(CheckMode)
                    {
                        CG = GetDisplayCheckColor();
                        primitive.SetCGColor(CG);
                    }
                    primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
                }
                while(enumerator.MoveNext());
            }
            GC.KeepAlive(this);
            return shadingEntity;
        }
        #endregion

        #region ジオメトリ計算
        /// <summary>
        /// 包囲体を取得します
        /// </summary>
        /// <returns>包囲体</returns>
        public override Box GetBoundingBox()
        {
            IEnumerator enumerator;
            double maxY;
            double minY;
            double maxX;
            double minX;
            double offsetY;
            double offsetX;
            IDisposable disposable;
            Point point;
            Point point1;
            Point point2;
            Point point4;
            Point point5;
            Point point6;
            // Builds an in-plane box around the raw vertices. Its normal is the wire normal and
            // its axis is the unit of Y × Normal, or X × Normal when the normal is parallel to Y.
            Box boundingBox = new Box();
            Point normal = Normal;
            boundingBox.Normal = normal;
            Point yVector = Point.YVector;
            if(!Normal.IsParallel(yVector))
            {
                Point point7 = Point.Cross(Point.YVector, Normal);
                Point point8 = point7.UnitVector();
                boundingBox.Vector = point8;
            }
            else
            {
                Point point10 = Point.Cross(Point.XVector, Normal);
                Point point11 = point10.UnitVector();
                boundingBox.Vector = point11;
            }
            boundingBox.Depth = 0;
            Point basePoint = BasePoint;
            boundingBox.Center = basePoint;
            // The ranges start at 0 around BasePoint, so they always include the centre. That is
            // why the else-if cannot miss a new maximum after a new minimum.
            minX = 0;
            maxX = 0;
            minY = 0;
            maxY = 0;
            enumerator = pointArray.GetEnumerator();
            try
            {
                while(enumerator.MoveNext())
                {
                    point4 = (Point)enumerator.Current;
                    point1 = point4 - boundingBox.Center;
                    offsetX = Point.Valvavan(boundingBox.Vector, point1);
                    if(offsetX < minX)
                        minX = offsetX;
                    else if(offsetX > maxX)
                        maxX = offsetX;
                    point = point4 - boundingBox.Center;
                    offsetY = Point.Valvavan(boundingBox.YVector, point);
                    if(offsetY < minY)
                        minY = offsetY;
                    else if(offsetY > maxY)
                        maxY = offsetY;
                }
            }
            finally
            {
                disposable = enumerator as IDisposable;
                if(disposable != null)
                    disposable.Dispose();
            }
            // Since min is at most 0 and max at least 0, |max| + |min| equals max - min. Example:
            // offsets -2 and 6 give a width of 8.
            boundingBox.Width = System.Math.Abs(maxX) + System.Math.Abs(minX);
            boundingBox.Height = System.Math.Abs(maxY) + System.Math.Abs(minY);
            // The centre is shifted to the middle of each range; with offsets -2 and 6 it moves +2
            // along that axis.
            point5 = boundingBox.YVector * (maxY + minY) * 0.5;
            point2 = boundingBox.Vector * (maxX + minX) * 0.5;
            point6 = boundingBox.Center + point2 + point5;
            boundingBox.Center = point6;
            GC.KeepAlive(this);
            return boundingBox;
        }
        /// <summary>
        /// ビューの表示領域と交差するかどうかを検査します
        /// </summary>
        /// <param name="clipBox">クリップ枠</param>
        /// <returns>true:交差する,false:交差しない</returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            int i;
            // Tests the raw vertices plus the gap-adjusted ends, so both the drawn ends and the
            // stored vertices count for clipping.
            PointArray points = new PointArray();
            for (i = 0; i < pointArray.Count; i++)
            {
                Point point2, point3;

                if (i == 0)
                {
                    Point v = GetStartPoint(OwnerDrawingSurface);
                    points.Add(v);
                }
                point3 = pointArray[i];
                points.Add(point3);
                if (i == pointArray.Count - 1)
                {
                    point2 = GetEndPoint(OwnerDrawingSurface);
                    points.Add(point2);
                }
            }
            bool retval = clipBox.Intersects(points, false);
            GC.KeepAlive(this);
            return retval;
        }
        /// <summary>
        /// 内容検討を行います。
        /// </summary>
        /// <param name="entity">検討部品</param>
        /// <returns>true:同じ,false:異なる</returns>
        public override bool IsNearShape(Entity entity)
        {
            double absoluteHeight;
            double otherAbsoluteHeight;
            double level;
            // Equal only for the same type with a near base shape, equal absolute height (Interval
            // plus floor level when that level is found), identical omit marks and near vertex
            // lists.
            ElWireOfFreeType elWire = entity as ElWireOfFreeType;
            if(elWire == null)
                return false;
            if(!base.IsNearShape(entity))
                return false;
            absoluteHeight = Interval;
            level = 0;
            if(FloorHeightSetting.GetFloorLevel(BaseFloorName, ref level) >= 0)
                absoluteHeight = level + absoluteHeight;
            otherAbsoluteHeight = elWire.Interval;
            level = 0;
            if(FloorHeightSetting.GetFloorLevel(elWire.BaseFloorName, ref level) >= 0)
                otherAbsoluteHeight = otherAbsoluteHeight + level;
            if(!Calc.IsNearValue(absoluteHeight, otherAbsoluteHeight))
            {
                GC.KeepAlive(this);
                return false;
            }
            if(OmitMarkTypeS != elWire.OmitMarkTypeS)
            {
                GC.KeepAlive(this);
                return false;
            }
            if(OmitMarkTypeE != elWire.OmitMarkTypeE)
            {
                GC.KeepAlive(this);
                return false;
            }
            // For external entities the vertices are offset by ExternalBasePoint on a clone,
            // leaving this wire's own array unchanged.
            PointArray points = Points;
            if(IsExternal)
            {
                points = points.Clone();
                Point externalBasePoint = ExternalBasePoint;
                points.op_AdditionAssignment(externalBasePoint);
            }

            PointArray points1 = elWire.Points;
            if(elWire.IsExternal)
            {
                points1 = points1.Clone();
                Point point = elWire.ExternalBasePoint;
                points1.op_AdditionAssignment(point);
            }
            if(!points.IsNear(points1))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        #endregion

        #region 操作

        #region IMoveインターフェース
        public virtual void Move(MoveArg arg)
        {
            Backup();
            // Adds the move vector to every vertex. The plane is only shifted, so no projection is
            // needed.
            for (var i = 0; i < pointArray.Count; ++i)
            {
                var point = pointArray[i] + arg.MoveVector;
                pointArray[i] = point;
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region IRotateインタフェース
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            // Each vertex is rotated about BasePoint by subtracting it, multiplying by the matrix
            // and adding it back.
            for (int i = 0; i < pointArray.Count; ++i)
            {
                Point point;
                Point point1;
                point1 = pointArray[i] - arg.BasePoint;
                pointArray[i] = point1;
                point = pointArray[i] * arg.RotateMatrix;
                pointArray[i] = point;
                point1 = pointArray[i] + arg.BasePoint;
                pointArray[i] = point1;
            }
            // The stored normal is rotated by the same matrix, bypassing the Normal setter, so
            // hidden-line marks are not cleared and the vertices are not re-projected.
            normal *= (arg.RotateMatrix);
            GC.KeepAlive(this);
        }
        #endregion

        #region IScaleインターフェース
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            // Scales each vertex about the base point; the normal is left unchanged.
            for (int i = 0; i < pointArray.Count; ++i)
            {
                Point point;
                Point point1;
                point1 = pointArray[i] - arg.BasePoint;
                pointArray[i] = point1;
                point = pointArray[i] * arg.Scale;
                pointArray[i] = point;
                point1 = pointArray[i] + arg.BasePoint;
                pointArray[i] = point1;
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region IReverseインタフェース
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            // Mirrors each vertex about the base point on the selected axes; the normal is not
            // changed here.
            for (int i = 0; i < pointArray.Count; ++i)
            {
                Point point;
                Point point1;
                point1 = pointArray[i] - arg.BasePoint;
                pointArray[i] = point1;
                point = pointArray[i];
                point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                pointArray[i] = point;
                point1 = pointArray[i] + arg.BasePoint;
                pointArray[i] = point1;
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region IModifyPointインターフェース
        /// <summary>
        /// 部品の頂点位置を変更します
        /// </summary>
        /// <param name="arg">変更引数</param>
        public virtual void ModifyPoint(ModifyPointArg arg)
        {
            // Moves one vertex by arg.Vector, picked by name: PassPoint(n) gives n, StartPoint
            // gives 0, EndPoint the last index. An index past the end does nothing.
            IDrawingSurface drawingSurface = OwnerDrawingSurface;
            var pointIndex = 0;


            switch (StringConvert.GetParameterName(arg.Name))
            {
                case "PassPoint":
                    pointIndex = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
                    break;
                case "StartPoint":
                    pointIndex = 0;
                    break;
                case "EndPoint":
                    pointIndex = pointArray.Count - 1;
                    break;
            }
            // An unknown name leaves pointIndex at 0 and moves the start point.
            if(pointIndex >= pointArray.Count)
            {
                GC.KeepAlive(this);
                return;
            }
            // The vertex is moved directly, without projection, so a vector with an off-plane
            // component takes it off the wire's plane.
            Backup();
            Point point = pointArray[pointIndex] + arg.Vector;
            pointArray[pointIndex] = point;

            GC.KeepAlive(this);
        }
        #endregion

        #region IAddPointインターフェース
        /// <summary>
        /// 部品の頂点位置を追加します
        /// </summary>
        /// <param name="arg">追加引数</param>
        public virtual void AddPoint(AddPointArg arg)
        {
            // PassPoint(n) and PassCenterPoint(n) insert after vertex n, in the middle of segment
            // n; StartPoint inserts at 0 and EndPoint appends. The linePosition value tells the
            // hidden-line mark update where on the split segment the new vertex sits.
            var insertIndex = 0;
            double linePosition = 0.0;
            switch (StringConvert.GetParameterName(arg.Name))
            {
                case "PassPoint":
                case "PassCenterPoint":
                    insertIndex = StringConvert.GetParameterParenthesisToInt(arg.Name, 0) + 1;
                    linePosition = 0.5;
                    break;
                case "StartPoint":
                    insertIndex = 0;
                    linePosition = 0.0;
                    break;
                case "EndPoint":
                    insertIndex = pointArray.Count;
                    linePosition = 1.0;
                    break;
            }
            // Indexes beyond the end are ignored without Backup.
            if(insertIndex > pointArray.Count)
            {
                GC.KeepAlive(this);
            }
            else
            {
                Backup();
                IDrawingSurface ods = OwnerDrawingSurface;
                // The point is inserted as given, with no projection onto the wire's plane.
                pointArray.Insert(insertIndex, arg.Point);
                double interpolater = 0;
                GetProjectInterpolater(ods, arg.Point, ref interpolater);
                // Hidden-line marks are shifted relative to segment insertIndex - 1, which is -1
                // when inserting before the start.
                UpdateHiddenLineMarksByAddPoint(insertIndex - 1, linePosition);
            }
        }
        #endregion

        #region IDeletePointインターフェース
        /// <summary>
        /// 部品の頂点位置を削除します
        /// </summary>
        /// <param name="arg">削除引数</param>
        public virtual void DeletePoint(DeletePointArg arg)
        {
            // Names are resolved like ModifyPoint. The removal is refused when the index is out of
            // range or only two vertices remain, so a wire never drops below one segment here.
            int pointIndex = 0;
            switch (StringConvert.GetParameterName(arg.Name))
            {
                case "PassPoint":
                    pointIndex = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
                    break;
                case "StartPoint":
                    pointIndex = 0;
                    break;
                case "EndPoint":
                    pointIndex = pointArray.Count - 1;
                    break;
            }
            if (pointIndex >= pointArray.Count)
            {
                GC.KeepAlive(this);
            }
            else if(pointArray.Count <= 2)
            {
                GC.KeepAlive(this);
            }
            else
            {
                Backup();
                IDrawingSurface ods = OwnerDrawingSurface;
                pointArray.RemoveAt(pointIndex);
                // Marks are updated after the removal so their segment numbers follow the merged
                // segment.
                UpdateHiddenLineMarksByDeletePoint(pointIndex);
            }
        }
        #endregion

        /// <summary>
        /// 通り点名称の基本の名称を取得します。
        /// </summary>
        public virtual string GetPointBaseName()
        {
            // Base word for numbered vertex names; it matches the PassPoint names read by
            // GetParameter, ModifyPoint and DeletePoint.
            return "PassPoint";
        }
        /// <summary>
        /// 閉じた図形であるかどうかを取得します
        /// </summary>
        /// <returns>true:閉じた図形,false:閉じた図形でない</returns>
        public virtual bool IsClosed()
        {
            // A free wire is always open; its first and last vertices are never joined.
            return false;
        }
        public virtual int GetPointCount()
        {
            int retval = pointArray.Count;
            GC.KeepAlive(this);
            return retval;
        }
        public virtual double GetBendRadius(IDrawingSurface drawingSurface, int index)
        {
            // Converts the stored radius to model units with the same rules as the gaps. With a
            // fixed scale it is multiplied, so 2 at scale 100 gives 200. In paper mode it is
            // divided by TransformScale, so 2 at 0.01 gives 200. Without a surface the raw value
            // is returned.
            if(StandardScale != 0)
            {
                var rawRadius = bendRadius;
                return StandardScale * rawRadius;
            }

            if(drawingSurface != null)
            {
                var rawRadius = bendRadius;
                double scaledRadius = rawRadius / drawingSurface.TransformScale;
                GC.KeepAlive(this);
                return scaledRadius;
            }

            GC.KeepAlive(this);
            return bendRadius;
        }

        #endregion

        /// <summary>
        /// Per-cut record filled in GetPrimitives. The Start fields come from the mark that closes
        /// a run, and the End fields are set from the same mark when the run is stored. The tick
        /// drawing reads VectorStart, VectorEnd, SizeStart and SizeEnd.
        /// </summary>
        private class TagHiddenLineMarkCreateView
        {
            public bool IsDoubleLineStart;
            public bool IsDoubleLineEnd;
            public Point VectorStart;
            public Point VectorEnd;
            public double SizeStart;
            public double SizeEnd;
        }
    }
}
