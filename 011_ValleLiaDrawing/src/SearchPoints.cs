/*
 * Defines snap search points. Each one has a position used for picking (PointForSearch), a
 * position actually used (Point), names and optional extra lines. The base class returns fixed
 * defaults from its virtual members, and subclasses override them. Drawing points and lines report
 * the Draw type. Cross points report their target IDs and pass parallel queries to the point they
 * were built from. On-line points hold a search line and a real line, and map a ratio along one to
 * the same ratio along the other.
 */
using System;
using System.Linq;
using RectangleF = System.Drawing.RectangleF;
using ValleLia.Math;

using ValleLia.Tools;

namespace ValleLia.Drawing
{
    public class SearchPointInfo
    {
        public RectangleF SearchRange;
    }

    /// <summary>
    /// サーチポイント。
    /// </summary>
    public class SearchPoint
    {
        /// <summary>
        /// 交差対象の外部ＩＤ。
        /// </summary>
        internal uint CrossExternalID;
        /// <summary>
        /// 交差対象のエンティティＩＤ。
        /// </summary>
        internal uint CrossEntityID;

        /// <summary>
        /// 選択用の位置。
        /// </summary>
        public Point PointForSearch;

        /// <summary>
        /// 実際に使用する位置。
        /// </summary>
        public Point Point;

        /// <summary>
        /// 名称。
        /// </summary>
        public string Name;

        /// <summary>
        /// 付加情報タイトル。
        /// </summary>
        public string PropertyName;

        /// <summary>
        /// 交線名称。
        /// </summary>
        public string CrossName;

        /// <summary>
        /// 付加的なライン。
        /// </summary>
        public Line AdditionalLine1;
        public Line AdditionalLine2;

        /// <summary>
        /// オスナップの種類。
        /// </summary>
        public OSnapType OSnapType;

        /// <summary>    
        /// 種類。    
        /// </summary>    
        public virtual SearchPointType PointType
        {
            // The base reports Fix; SearchDrawPoint and SearchDrawLine report Draw,
            // SearchCrossPoint reports Cross and SearchOnLinePoint reports OnLine.
            get { return SearchPointType.Fix; }
        }

        /// <summary>
        /// ライン情報をもっている点が、ライン状の点であるかどうか。
        /// </summary>
        public virtual bool IsLine
        {
            get { return false; }
        }

        /// <summary>
        /// 交差対象の外部ＩＤ。
        /// </summary>
        public virtual uint CrossTargetExternalID
        {
            // The base returns 0 for both target IDs; only SearchCrossPoint overrides them, with
            // its TargetExternalID and TargetEntityID fields.
            get { return 0; }
        }

        /// <summary>
        /// 交差対象のエンティティＩＤ。
        /// </summary>
        public virtual uint CrossTargetEntityID
        {
            get { return 0; }
        }

        /// <summary>
        /// 平行かどうかをサポートするかどうか。
        /// </summary>
        public virtual bool EnableIsParallel
        {
            get { return false; }
        }

        /// <summary>
        /// 矩形に含まれているかどうか。
        /// </summary>
        public bool Contains(RectangleF range)
        {
            // Only PointForSearch is compared with the rectangle, not Point; the cast gives the
            // System.Drawing.PointF that RectangleF.Contains takes.
            System.Drawing.PointF v = (System.Drawing.PointF)PointForSearch;
            bool b = range.Contains(v);
            GC.KeepAlive(this);
            return b;
        }

        /// <summary>
        /// ポイントを更新する。
        /// </summary>
        public virtual void UpdatePoint(Point point)
        {
        }

        /// <summary>
        /// 点を移動する。
        /// </summary>
        public virtual void Move(Point vector, Point vectorForSearch)
        {
            // Point and PointForSearch are shifted by separate vectors, so each position keeps its
            // own offset.
            Point += vector;
            PointForSearch += vectorForSearch;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ラインとの交線。
        /// </summary>
        public virtual bool GetCross(Line line, ref Point pointForSearch, ref Point point)
        {
            // A base point holds no line, so no crossing is reported and both ref points are left
            // as they were.
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// ライン情報を取得する。
        /// </summary>
        public virtual Line GetLine()
        {
            // The base returns Line.Empty; SearchCrossPoint and SearchOnLinePoint return their own
            // Line instead.
            var v = Line.Empty;
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// ライン上の点を取得する。
        /// </summary>
        public virtual Point GetOnLinePoint(Point point)
        {
            var v = Point.Empty;
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// 指定されたラインと平行関係かどうか。
        /// </summary>
        public virtual bool IsParallel(Line line)
        {
            GC.KeepAlive(this);
            return false;
        }

        public override string ToString()
        {
            // Name "A" and PropertyName "B" on a SearchCrossPoint give "A(B) : SearchCrossPoint";
            // a null string is joined as empty text.
            string s = this.Name + "(" + this.PropertyName + ") : " + this.GetType().Name;
            GC.KeepAlive(this);
            return s;
        }
    }

    /// <summary>
    /// サーチポイント描画定義点。
    /// </summary>
    public class SearchDrawPoint : SearchPoint
    {
        /// <summary>
        /// 種類。
        /// </summary>
        public override SearchPointType PointType
        {
            get { return SearchPointType.Draw; }
        }
    }

    /// <summary>
    /// サーチポイント描画定義ライン。
    /// </summary>
    public class SearchDrawLine : SearchPoint
    {
        /// <summary>
        /// 点群。
        /// </summary>
        PointArray points = new PointArray();

        /// <summary>
        /// ベジェかどうか。
        /// </summary>
        public bool Bezier;

        /// <summary>
        /// 種類。
        /// </summary>
        public override SearchPointType PointType
        {
            get { return SearchPointType.Draw; }
        }

        /// <summary>
        /// 点群。
        /// </summary>
        public PointArray Points
        {
            get
            {
                // The array is created with the object and only exposed here, so callers fill this
                // same instance.
                return this.points;
            }
        }
    }

    /// <summary>
    /// サーチポイント交線定義点。
    /// </summary>
    public class SearchCrossPoint : SearchPoint
    {
        /// <summary>
        /// ライン情報。
        /// </summary>
        public Line Line;

        /// <summary>
        /// 交差対象の外部ＩＤ。
        /// </summary>
        public uint TargetExternalID;

        /// <summary>
        /// 交差対象のエンティティＩＤ。
        /// </summary>
        public uint TargetEntityID;

        /// <summary>
        /// 交線を定義するために使われた点。
        /// </summary>
        public SearchPoint BaseSearchPoint;

        /// <summary>
        /// 種類。
        /// </summary>
        public override SearchPointType PointType
        {
            get { return SearchPointType.Cross; }
        }

        /// <summary>
        /// 交差対象の外部ＩＤ。
        /// </summary>
        public override uint CrossTargetExternalID
        {
            get { return this.TargetExternalID; }
        }

        /// <summary>
        /// 交差対象のエンティティＩＤ。
        /// </summary>
        public override uint CrossTargetEntityID
        {
            get { return this.TargetEntityID; }
        }

        /// <summary>
        /// 平行かどうかをサポートするかどうか。
        /// </summary>
        public override bool EnableIsParallel
        {
            get
            {
                bool v;
                // Without a BaseSearchPoint no parallel support is reported. With one, the answer
                // comes from that point; for example, a SearchOnLinePoint base gives true.
                if (this.BaseSearchPoint != null)
                    v = this.BaseSearchPoint.EnableIsParallel;
                else
                    v = false;
                GC.KeepAlive(this);
                return v;
            }
        }

        /// <summary>
        /// ライン情報を取得する。
        /// </summary>
        public override Line GetLine()
        {
            return this.Line;
        }

        /// <summary>
        /// 指定されたラインと平行関係かどうか。
        /// </summary>
        public override bool IsParallel(Line line)
        {
            bool v;
            // Parallel tests are passed on to BaseSearchPoint; a null base gives false.
            if (this.BaseSearchPoint != null)
                v = this.BaseSearchPoint.IsParallel(line);
            else
                v = false;
            GC.KeepAlive(this);
            return v;
        }
    }

    /// <summary>
    /// サーチポイントライン上定義点。
    /// </summary>
    public class SearchOnLinePoint : SearchPoint
    {
        /// <summary>
        /// プロパティ名のプレフィックス。
        /// </summary>
        public string PropertyNamePrefix;

        /// <summary>
        /// 基準となるライン情報。
        /// </summary>
        public Line LineForSearch;

        /// <summary>
        /// ライン情報。
        /// </summary>
        public Line Line;

        /// <summary>    
        /// 種類。    
        /// </summary>    
        public override SearchPointType PointType
        {
            get { return SearchPointType.OnLine; }
        }

        /// <summary>
        /// ライン情報をもっている点が、ライン状の点であるかどうか。
        /// </summary>
        public override bool IsLine
        {
            get { return true; }
        }

        /// <summary>
        /// 平行なラインが定義できるかどうかのフラグ。
        /// </summary>
        public override bool EnableIsParallel
        {
            get { return true; }
        }

        /// <summary>
        /// ポイントを更新する。
        /// </summary>
        public override void UpdatePoint(Point point)
        {
            // r comes from projecting point onto LineForSearch. When the search line's ends
            // coincide in XY, the plain projection is used instead of the XY one.
            double r;
            if (this.LineForSearch.S.IsNearXY(this.LineForSearch.E))
                r = LineForSearch.GetProjectInterpolater(point);
            else
                r = this.LineForSearch.GetProjectInterpolaterXY(point);
            // Clamped to 0..1 so both points stay on their lines: r = 1.4 becomes 1, which puts
            // each point at the end of its line.
            if (r < 0.0)
                r = 0.0;
            else if (r > 1.0)
                r = 1.0;
            // The property name records the clamped r; for example, prefix "P" with r = 1 gives
            // "P[1]".
            this.PropertyName = this.GetPropertyName(r);
            Point v1 = this.LineForSearch.Lerp(r);
            this.PointForSearch = v1;
            // The same r is applied to Line, so the real point sits at the same fraction of Line
            // as the search point does of LineForSearch.
            Point v = this.Line.Lerp(r);
            this.Point = v;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 点を移動する。
        /// </summary>
        public override void Move(Point vector, Point vectorForSearch)
        {
            base.Move(vector, vectorForSearch);
            // Both stored lines shift with their own vectors, so later UpdatePoint and GetCross
            // calls still match the moved points.
            this.Line += vector;
            this.LineForSearch += vectorForSearch;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ラインとの交線。
        /// </summary>
        public override bool GetCross(Line line, ref Point pointForSearch, ref Point point)
        {
            // Finds where the given line crosses LineForSearch in XY and writes that point to
            // pointForSearch. If there is no crossing, false is returned and point is left
            // unchanged.
            if (!this.LineForSearch.GetCrossPointXY(line.S, line.E, ref pointForSearch))
            {
                GC.KeepAlive(this);
                return false;
            }
            // The crossing's ratio on LineForSearch is carried over to Line; unlike UpdatePoint,
            // it is not clamped to 0..1.
            double r = this.LineForSearch.GetProjectInterpolaterXY(pointForSearch);
            Point v = this.Line.Lerp(r);
            point = v;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ライン情報を取得する。
        /// </summary>
        public override Line GetLine()
        {
            return this.Line;
        }

        /// <summary>
        /// ライン上の点を取得する。
        /// </summary>
        public override Point GetOnLinePoint(Point point)
        {
            // Projects onto Line, the real line, not LineForSearch.
            Point v = this.Line.ProjectOnSegment(point);
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// 指定されたラインと平行関係かどうか。
        /// </summary>
        public override bool IsParallel(Line line)
        {
            bool v;
            // A line whose ends coincide in XY, whether the given line or the search line, has no
            // direction and is never treated as parallel.
            if (line.S.IsNearXY(line.E))
            {
                v = false;
            }
            else if (this.LineForSearch.S.IsNearXY(this.LineForSearch.E))
            {
                v = false;
            }
            else
            {
                Point v1 = line.E - line.S;
                Point v2 = this.LineForSearch.E - this.LineForSearch.S;
                // Z is cleared before normalizing so only the XY directions are compared.
                v1.Z = 0;
                v2.Z = 0;
                v1.Normalize();
                v2.Normalize();
                v = v1.IsParallel(v2);
                
            }
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// プロパティ名を取得する。
        /// </summary>
        public string GetPropertyName(double interpolater)
        {
            string s = this.PropertyNamePrefix + $"[{interpolater}]";
            GC.KeepAlive(this);
            return s;
        }
    }
}
