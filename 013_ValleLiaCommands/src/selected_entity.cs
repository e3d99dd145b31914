/*
 * Holds the plain records that selection code fills in: picked entities and spaces, viewport and
 * clip-box picks, a tracker list, picked lines, search points, points, angles and vectors. Most
 * records offer Reset, Copy and IsEqual. Reset clears references and restores defaults, Copy takes
 * another instance's field values, and IsEqual compares field by field. The fields each method
 * touches differ from class to class, so a field added to one class must be added to each of these
 * methods by hand. Several members end with GC.KeepAlive(this), which keeps the instance reachable
 * until that point and does not change any result.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using DrawingViewport = ValleLia.Entities.Drawing.Viewport;

namespace ValleLia.Commands
{
    /// <summary>
    /// Records one picked entity, where it was picked and how, as SelectMethod. SelectPoint and
    /// SelectPoint2 are in viewport coordinates when Viewport is set, and the paper-point
    /// properties convert them.
    /// </summary>
    public class SelectedEntity
    {
        #region メソッド

        /// <summary>
        /// 選択点(図面内の座標)
        /// </summary>
        public Point SelectPaperPoint
        {
            get
            {
                Viewport viewport = this.Viewport;
                // Without a viewport the stored point is already a paper point and is returned as
                // is. Otherwise Viewport.PointToPaper converts it.
                if (viewport == null)
                {
                    return this.SelectPoint;
                }
                else
                {
                    return viewport.PointToPaper(this.SelectPoint);
                }
            }
        }

        /// <summary>
        /// 選択点２(図面内の座標)
        /// </summary>
        public Point SelectPaperPoint2
        {
            get
            {
                // Applies the same viewport-to-paper conversion as SelectPaperPoint to the second
                // point.
                Viewport viewport = this.Viewport;
                if (viewport == null)
                {
                    return this.SelectPoint2;
                }
                else
                {
                    return viewport.PointToPaper(this.SelectPoint2);
                }
            }
        }

        #endregion

        #region 列挙体

        /// <summary>
        /// 選択した方法
        /// </summary>
        public enum SelectMethod : short
        {
            #region フィールド

            /// <summary>
            /// 未選択
            /// </summary>
            None = 0,

            /// <summary>
            /// 走査線
            /// </summary>
            Point = 1,

            /// <summary>
            /// 選択範囲
            /// </summary>
            Range = 2,

            /// <summary>
            /// 拡大
            /// </summary>
            Expand = 3,

            // The ways of selecting that the select items of other versions record: with another
            // entity, by the same drawing, all, by ID, the selection itself, and the first pick.
            TogetherEntity = 4,
            /// <summary>
            /// Values 4 to 9 are each distinct. Only the aliases below share values.
            /// </summary>
            EqualExternalID = 5,
            All = 6,
            ID = 7,
            Selected = 8,
            Start = 9,

            // Names other commands give the range (window) pick.
            Window = Range,
            /// <summary>
            /// Window and ExtraRangeToExclude equal Range (2), so a switch cannot have separate
            /// cases for them. Enum.ToString on the value cannot tell which name was used.
            /// </summary>
            ExtraRangeToExclude = Range,

            // Names other commands give the single (point) pick.
            Direct = Point,
            /// <summary>
            /// Direct, Single and OneByOne all equal Point (1). Code comparing Method against any
            /// of them matches the same picks.
            /// </summary>
            Single = Point,
            OneByOne = Point,

            // An item taken from an external reference drawing; no pick of this version records it.
            External = 10,
            // An entity a command adds by code, not by a pick (none, as before a pick).
            Undefined = None

            #endregion
        }

        #endregion

        #region 外部フィールド

        /// <summary>
        /// 選択点
        /// </summary>
        public Point SelectPoint;

        /// <summary>
        /// 選択点２
        /// </summary>
        public Point SelectPoint2;

        /// <summary>
        /// レイアウト
        /// </summary>
        public Layout Layout;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// エンティティ
        /// </summary>
        public DbEntity Entity;

        /// <summary>
        /// 番号
        /// </summary>
        public int SelectNo;

        /// <summary>
        /// 方法
        /// </summary>
        public SelectMethod Method;

        /// <summary>
        /// ドローデバイス
        /// </summary>
        public DrawingPanel DrawingPanel;

        #endregion
    }

    //--------------------------------------------------------------

    /// <summary>
    /// 選択した空間オブジェクト
    /// </summary>
    public class SelectedSpace
    {
        #region メソッド

        /// <summary>
        /// 選択点(図面内の座標)
        /// </summary>
        public Point SelectPaperPoint
        {
            get
            {
                // Converts the stored point to paper coordinates in the same way as
                // SelectedEntity, returning it unchanged when no viewport is set.
                Viewport viewport = this.Viewport;
                if (viewport == null)
                {
                    return this.SelectPoint;
                }
                else
                {
                    return viewport.PointToPaper(this.SelectPoint);
                }
            }
        }

        #endregion

        #region 外部フィールド

        /// <summary>
        /// 選択点
        /// </summary>
        public Point SelectPoint;

        /// <summary>
        /// レイアウト
        /// </summary>
        public Layout Layout;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// エンティティ
        /// </summary>
        public DbEntity Entity;

        /// <summary>
        /// ドローデバイス
        /// </summary>
        public DrawingPanel DrawingPanel;

        #endregion

    }

    //--------------------------------------------------------------

    /// <summary>
    /// 選択したビューポートオブジェクト
    /// </summary>
    public class SelectedViewport
    {
        #region 外部フィールド

        /// <summary>
        /// エンティティ
        /// </summary>
        public DrawingViewport Entity;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Viewport Viewport;

        #endregion

    }

    /// <summary>
    /// 選択したクリップボックスオブジェクト
    /// </summary>
    public class SelectedViewportClipBox
    {
        #region 外部フィールド

        /// <summary>
        /// エンティティ
        /// </summary>
        public DrawingViewport Entity;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// 要素
        /// </summary>
        public ViewportClip.BoxItem BoxItem;

        /// <summary>
        /// インデクス
        /// </summary>
        public int Index;

        #endregion

    }

    //--------------------------------------------------------------
    // 選択ギズモ

    /// <summary>
    /// 選択部品
    /// </summary>
    public class SelectedTracker : System.Collections.IEnumerable
    {
        #region 列挙子

        /// <summary>
        /// Returns the inner List enumerator through the non-generic interface. Calling Add,
        /// Insert, Remove or Clear during a foreach makes the next MoveNext throw
        /// InvalidOperationException.
        /// </summary>
        public virtual
            System.Collections.IEnumerator
            GetEnumerator()
        {
            var result = (System.Collections.IEnumerator)
                list.GetEnumerator();
            
            GC.KeepAlive(this);
            
            return result;
        }

        #endregion

        #region フィールド

        /// <summary>
        /// Created once in the constructor and never replaced. Count, the indexer and every method
        /// can therefore rely on it being non-null.
        /// </summary>
        List<Tracker> list;

        #endregion

        #region 構築

        public SelectedTracker()
        {
            this.list = new List<Tracker>();
        }

        #endregion

        #region プロパティ

        public int Count
        {
            get
            {
                var result = this.list.Count;
                
                GC.KeepAlive(this);
                
                return result;
            }
        }

        public Tracker this[int index]
        {
            get
            {
                // Read-only indexer. An index outside 0 to Count-1 throws
                // ArgumentOutOfRangeException from the List.
                var result = list[index];
                
                GC.KeepAlive(this);
                
                return result;
            }
        }

        #endregion

        #region メソッド

        public void Add(List<Tracker> trackers)
        {
            // AddRange appends every element, including nulls, unlike the single-item Add. A null
            // trackers list throws ArgumentNullException.
            this.list.AddRange(trackers);
            
            GC.KeepAlive(this);
        }

        public void Add(Tracker tracker)
        {
            // A null tracker is skipped silently, so Count does not grow.
            if (tracker != null) this.list.Add(tracker);

            GC.KeepAlive(this);
        }

        public void Insert(int index, Tracker tracker)
        {
            // A null tracker is skipped before the index is checked. A non-null tracker with an
            // index outside 0 to Count throws ArgumentOutOfRangeException.
            if (tracker != null) this.list.Insert(index, tracker);

            GC.KeepAlive(this);
        }

        public void Remove(Tracker tracker)
        {
            // Removes only the first matching tracker and does nothing if it is not present.
            this.list.Remove(tracker);
            
            GC.KeepAlive(this);
        }

        public void Clear()
        {
            this.list.Clear();
            
            GC.KeepAlive(this);
        }

        #endregion

    }

    /// <summary>
    /// 選択線
    /// </summary>
    public class SelectedLine
    {
        #region 構築

        /// <summary>
        /// 標準コンストラクタ
        /// </summary>
        public SelectedLine()
        {
            // The point array is created once. Reset clears it rather than replacing it, so a
            // reference taken from Points stays valid and sees the clear.
            this.points = new PointArray();
        }

        #endregion

        #region メソッド

        public Line Line
        {
            get
            {
                // The line is built from the first two points, and a missing point becomes
                // Point.Empty. With one point P the result is Line(P, Empty), and with none it is
                // Line(Empty, Empty). Points after index 1 are ignored.
                Point p2;
                if (this.points.Count > 1)
                {
                    p2 = this.points[1];
                }
                else
                {
                    p2 = Point.Empty;
                }
                Point p1;
                if (this.points.Count > 0)
                {
                    p1 = this.points[0];
                }
                else
                {
                    p1 = Point.Empty;
                }

                var result = new Line(p1, p2);

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// 選択ラインポイント
        /// </summary>
        public PointArray Points
        {
            get
            {
                return points;
            }
        }

        /// <summary>
        /// 参照を切る
        /// </summary>
        public void Reset()
        {
            // Reset clears Layout, Viewport, Entity, the points and Bezier. It leaves MarginClip,
            // SelectPoint, Name and Level as they were.
            Layout = null;
            Viewport = null;
            Entity = null;
            this.points.Clear();
            Bezier = false;
        }

        public System.Boolean IsEqual(SelectedLine item)
        {
            // Point lists are compared with PointArray.IsEqual and Name by string value.
            // MarginClip and SelectPoint are not compared. A null item throws
            // NullReferenceException.
            var result = this.Layout == item.Layout &&
                this.Viewport == item.Viewport &&
                this.Entity == item.Entity &&
                this.points.IsEqual(item.points) &&
                this.Bezier == item.Bezier &&
                this.Name == item.Name &&
                this.Level == item.Level;

            GC.KeepAlive(this);

            return result;
        }

        #endregion

        #region 外部フィールド

        /// <summary>
        /// レイアウト
        /// </summary>
        public Layout Layout;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// エンティティ
        /// </summary>
        public DbEntity Entity;

        /// <summary>
        /// ベジェ曲線
        /// </summary>
        public System.Boolean Bezier;

        /// <summary>
        /// 余白クリップ
        /// </summary>
        internal System.Boolean MarginClip;

        /// <summary>
        /// 選択点
        /// </summary>
        public Point SelectPoint;

        /// <summary>
        /// 選択点
        /// </summary>
        private PointArray points;

        public System.String Name;

        public Int32 Level;

        #endregion

    }

    //--------------------------------------------------------------
    // 位置合わせ点

    /// <summary>
    /// 探査点
    /// </summary>
    public class SelectedSearchPoint
    {
        #region メソッド

        /// <summary>
        /// 参照を切る
        /// </summary>
        public void Reset()
        {
            // Clears all five fields. PropertyName becomes an empty string, not null, so IsEqual
            // against another reset instance matches on it.
            Layout = null;
            Viewport = null;
            Entity = null;
            this.PropertyName = string.Empty;
            Point = Point.Empty;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ほかのデータを複製
        /// </summary>
        public void Copy(SelectedSearchPoint sourceItem)
        {
            // Assigns the same five fields that Reset clears and IsEqual compares.
            Layout = sourceItem.Layout;
            Viewport = sourceItem.Viewport;
            Entity = sourceItem.Entity;
            PropertyName = sourceItem.PropertyName;
            Point = sourceItem.Point;
        }

        public System.Boolean IsEqual(SelectedSearchPoint item)
        {
            // Compares all five fields with ==. A null item throws NullReferenceException.
            var result = this.Layout == item.Layout &&
                this.Viewport == item.Viewport &&
                this.Entity == item.Entity &&
                this.PropertyName == item.PropertyName &&
                this.Point == item.Point;

            GC.KeepAlive(this);

            return result;
        }

        #endregion

        #region 外部フィールド

        /// <summary>
        /// レイアウト
        /// </summary>
        public Layout Layout;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// エンティティ
        /// </summary>
        public DbEntity Entity;

        /// <summary>
        /// プロパティ名
        /// </summary>
        public string PropertyName;
        
        /// <summary>
        /// 探査点
        /// </summary>
        public Point Point;

        #endregion

    }

    /// <summary>
    /// 選択点
    /// </summary>
    public class SelectedPoint
    {
        #region メソッド

        /// <summary>
        /// 選択が可能
        /// </summary>
        public bool Enabled
        {
            get
            {
                // A point counts as selectable only once a Layout is recorded, so every Reset
                // instance reports false.
                return this.Layout != null;
            }
        }

        /// <summary>
        /// ｙベクトル
        /// </summary>
        public Point YVector
        {
            get
            {
                // Recomputed on each read from the current Normal and Vector, so it follows any
                // later change to either.
                var result = Point.Cross(this.Normal, this.Vector);
                
                GC.KeepAlive(this);
                
                return result;
            }
        }

        /// <summary>
        /// 線探査点のまたは交差点の基準であるラインを返します
        /// </summary>
        public Line SearchPointLineInCross
        {
            get
            {
                // Only a Cross-type search point can yield a line, and every other type gets
                // Line.Empty.
                if (this.SearchPointType != SearchPointType.Cross)
                {
                    var temp = Line.Empty;
                    
                    GC.KeepAlive(this);
                    
                    return temp;
                }
                // Three checks must all pass to return a line. SearchPointItem must be a
                // SearchCrossPoint, its BaseSearchPoint must be non-null with IsLine true, and
                // that base must be a SearchOnLinePoint. Example: a base that reports IsLine but
                // is another type returns Line.Empty.
                var crossPoint = this.SearchPointItem as SearchCrossPoint;
                if (crossPoint != null)
                {
                    var baseSearchPoint = crossPoint.BaseSearchPoint;
                    if (baseSearchPoint != null && baseSearchPoint.IsLine)
                    {
                        var searchPoint =
                            crossPoint.BaseSearchPoint as SearchOnLinePoint;
                        if (searchPoint != null)
                        {
                            var result = searchPoint.Line;

                            GC.KeepAlive(this);

                            return result;
                        }
                        else
                        {
                            var result = Line.Empty;

                            GC.KeepAlive(this);

                            return result;
                        }
                    }
                }
                {
                    // Reached when SearchPointItem is not a SearchCrossPoint or its base is null
                    // or not a line.
                    var result = Line.Empty;

                    GC.KeepAlive(this);

                    return result;
                }
            }
        }

        /// <summary>
        /// 線探査点のラインを返します
        /// </summary>
        public Line SearchPointLine
        {
            get
            {
                // Unlike SearchPointLineInCross, SearchPointType is not checked. Only
                // SearchPointItem itself must report IsLine and be a SearchOnLinePoint.
                var searchPoint = this.SearchPointItem;
                if (searchPoint != null && searchPoint.IsLine)
                {
                    if (this.SearchPointItem is SearchOnLinePoint onLinePoint)
                    {
                        var result = onLinePoint.Line;

                        GC.KeepAlive(this);

                        return result;
                    }
                    else
                    {
                        var result = Line.Empty;

                        GC.KeepAlive(this);

                        return result;
                    }
                }
                {
                    var result = Line.Empty;

                    GC.KeepAlive(this);

                    return result;
                }
            }
        }

        /// <summary>
        /// 参照を切る
        /// </summary>
        public void Reset()
        {
            // Reset leaves SearchOSnapType and Tag untouched. Copy and IsEqual skip those two
            // fields as well.
            DrawingPanel = null;
            Layout = null;
            Viewport = null;
            SearchEntity = null;
            SearchPropertyName = string.Empty;
            SearchPointType = SearchPointType.None;
            Entity = null;
            PropertyName = string.Empty;
            SearchPoint = Point.Empty;
            ProjectPoint = Point.Empty;
            RevisePoint = Point.Empty;
            Point = Point.Empty;
            // Normal and Vector go back to ZVector and XVector rather than Empty, so YVector still
            // has a defined value after a reset.
            Normal = Point.ZVector;
            Vector = Point.XVector;
            BaseFloor = string.Empty;
            Projected = false;
            Revised = false;
            Moved = false;
            InputKey = false;
            Hold = false;
            SearchPointItem = null;
            SearchExternalEntity = null;
        }

        /// <summary>
        /// ほかのデータを複製
        /// </summary>
        public void Copy(SelectedPoint sourceItem)
        {
            // Assigns every field that Reset clears. SearchOSnapType and Tag keep the target's own
            // values.
            DrawingPanel = sourceItem.DrawingPanel;
            Layout = sourceItem.Layout;
            Viewport = sourceItem.Viewport;
            SearchEntity = sourceItem.SearchEntity;
            SearchPropertyName = sourceItem.SearchPropertyName;
            Entity = sourceItem.Entity;
            PropertyName = sourceItem.PropertyName;
            SearchPointType = sourceItem.SearchPointType;
            SearchPoint = sourceItem.SearchPoint;
            ProjectPoint = sourceItem.ProjectPoint;
            RevisePoint = sourceItem.RevisePoint;
            Point = sourceItem.Point;
            Normal = sourceItem.Normal;
            Vector = sourceItem.Vector;
            BaseFloor = sourceItem.BaseFloor;
            Projected = sourceItem.Projected;
            Revised = sourceItem.Revised;
            Moved = sourceItem.Moved;
            InputKey = sourceItem.InputKey;
            Hold = sourceItem.Hold;
            SearchPointItem = sourceItem.SearchPointItem;
            SearchExternalEntity = sourceItem.SearchExternalEntity;
        }

        /// <summary>
        /// ほかのデータと等しいかを返します
        /// </summary>
        public System.Boolean IsEqual(SelectedPoint item)
        {
            // Compares every field that Copy assigns and nothing else. SearchOSnapType and Tag may
            // therefore differ between instances that compare equal.
            var result = this.DrawingPanel == item.DrawingPanel &&
                this.Layout == item.Layout &&
                this.Viewport == item.Viewport &&
                this.SearchEntity == item.SearchEntity &&
                this.SearchPropertyName == item.SearchPropertyName &&
                this.SearchPointType == item.SearchPointType &&
                this.Entity == item.Entity &&
                this.PropertyName == item.PropertyName &&
                this.SearchPoint == item.SearchPoint &&
                this.ProjectPoint == item.ProjectPoint &&
                this.RevisePoint == item.RevisePoint &&
                this.Point == item.Point &&
                this.Normal == item.Normal &&
                this.Vector == item.Vector &&
                this.BaseFloor == item.BaseFloor &&
                this.Projected == item.Projected &&
                this.Revised == item.Revised &&
                this.Moved == item.Moved &&
                this.InputKey == item.InputKey &&
                this.Hold == item.Hold &&
                this.SearchPointItem == item.SearchPointItem &&
                this.SearchExternalEntity == item.SearchExternalEntity;

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// 複製を作成
        /// </summary>
        public SelectedPoint Clone()
        {
            // A clone built through Copy starts with SearchOSnapType at the enum's zero value and
            // Tag null, whatever the source held.
            var result = new SelectedPoint();
            result.Copy(this);

            GC.KeepAlive(this);

            return result;
        }

        #endregion

        #region 外部フィールド

        /// <summary>
        /// ドローデバイス
        /// </summary>
        public DrawingPanel DrawingPanel;

        /// <summary>
        /// レイアウト
        /// </summary>
        public Layout Layout;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// 探査エンティティ
        /// </summary>
        public DbEntity SearchEntity;

        /// <summary>
        /// 探査プロパティ名
        /// </summary>
        public string SearchPropertyName;

        /// <summary>
        /// 探査点の種類
        /// </summary>
        public SearchPointType SearchPointType;

        /// <summary>
        /// オブジェクトスナップの種類
        /// </summary>
        public OSnapType SearchOSnapType;

        /// <summary>
        /// エンティティ
        /// </summary>
        public DbEntity Entity;

        /// <summary>
        /// プロパティ名
        /// </summary>
        public string PropertyName;

        /// <summary>
        /// 探査点
        /// </summary>
        public Point SearchPoint;

        /// <summary>
        /// 投影点
        /// </summary>
        public Point ProjectPoint;

        /// <summary>
        /// 修正点
        /// </summary>
        public Point RevisePoint;

        /// <summary>
        /// 点
        /// </summary>
        public Point Point;

        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public Point Normal;

        /// <summary>
        /// 基準ベクトル
        /// </summary>
        public Point Vector;

        /// <summary>
        /// 検査用基準高さ
        /// </summary>
        public string BaseFloor;

        /// <summary>
        /// 投影したか
        /// </summary>
        public bool Projected;

        /// <summary>
        /// 修正したか
        /// </summary>
        public bool Revised;

        /// <summary>
        /// 移動したか
        /// </summary>
        public bool Moved;

        /// <summary>
        /// キーボード入力されたか
        /// </summary>
        public bool InputKey;

        /// <summary>
        /// 状態の保持
        /// </summary>
        public bool Hold;

        public object Tag;

        /// <summary>
        /// 探査点
        /// </summary>
        public SearchPoint SearchPointItem;

        /// <summary>
        /// 外部のエンティティ
        /// </summary>
        public DbEntity SearchExternalEntity;

        #endregion

    }

    /// <summary>
    /// 選択角度
    /// </summary>
    public class SelectedAngle
    {
        #region メソッド

        /// <summary>
        /// 参照を切る
        /// </summary>
        public void Reset()
        {
            // Both angles return to 0, and the axes return to the same ZVector and XVector
            // defaults that SelectedPoint uses.
            Angle = 0;
            Normal = Point.ZVector;
            Vector = Point.XVector;
            BasePoint = Point.Empty;
            StartAngle = 0;
            InputKey = false;
        }

        /// <summary>
        /// ほかのデータを複製
        /// </summary>
        public void Copy(SelectedAngle sourceItem)
        {
            Angle = sourceItem.Angle;
            Normal = sourceItem.Normal;
            Vector = sourceItem.Vector;
            BasePoint = sourceItem.BasePoint;
            StartAngle = sourceItem.StartAngle;
            InputKey = sourceItem.InputKey;
        }

        public System.Boolean IsEqual(SelectedAngle item)
        {
            // Angle and StartAngle are compared with exact double equality. Two angles that differ
            // only by rounding compare unequal.
            var result = this.Angle == item.Angle &&
                this.Normal == item.Normal &&
                this.Vector == item.Vector &&
                this.BasePoint == item.BasePoint &&
                this.StartAngle == item.StartAngle &&
                this.InputKey == item.InputKey;

            GC.KeepAlive(this);

            return result;
        }

        #endregion

        #region 外部フィールド

        /// <summary>
        /// 角度
        /// </summary>
        public double Angle;

        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public Point Normal;

        /// <summary>
        /// 基準ベクトル
        /// </summary>
        public Point Vector;

        /// <summary>
        /// 基準点
        /// </summary>
        public Point BasePoint;

        /// <summary>
        /// 開始角度指定値
        /// </summary>
        public double StartAngle;

        /// <summary>
        /// パラメータ入力
        /// </summary>
        public bool InputKey;

        #endregion

    }

    /// <summary>
    /// ３点目の角度指定値
    /// </summary>
    public class SelectedAngleOnPlane
    {
        #region メソッド

        /// <summary>
        /// 参照を切る
        /// </summary>
        public void Reset()
        {
            BasePoint = Point.Empty;
            // Normal is reset to Point.Empty here, not to ZVector as in SelectedAngle.
            Normal = Point.Empty;
            Angle = 0;
            InputKey = false;
        }

        /// <summary>
        /// ほかのデータを複製
        /// </summary>
        public void Copy(SelectedAngleOnPlane sourceItem)
        {
            BasePoint = sourceItem.BasePoint;
            Normal = sourceItem.Normal;
            Angle = sourceItem.Angle;
            InputKey = sourceItem.InputKey;
        }

        public System.Boolean IsEqual(SelectedAngleOnPlane item)
        {
            // BasePoint and Normal are compared with IsNear, but Angle is compared with exact ==,
            // so a tiny angle difference still makes the result false.
            var result = this.BasePoint.IsNear(item.BasePoint) &&
                this.Normal.IsNear(item.Normal) &&
                this.Angle == item.Angle && this.InputKey == item.InputKey;

            GC.KeepAlive(this);

            return result;
        }

        #endregion

        #region 外部フィールド

        /// <summary>
        /// 基準点
        /// </summary>
        public Point BasePoint;

        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public Point Normal;

        /// <summary>
        /// 角度
        /// </summary>
        public double Angle;

        /// <summary>
        /// パラメータ入力
        /// </summary>
        public bool InputKey;

        #endregion

    }

    /// <summary>
    /// 選択ベクトル
    /// </summary>
    public class SelectedVector
    {
        #region メソッド

        /// <summary>
        /// 参照を切る
        /// </summary>
        public void Reset()
        {
            // Reset, Copy and IsEqual all leave the SelectedPoint field alone, so it survives a
            // reset and is not carried by Copy.
            Vector = Point.Empty;
            Viewport = null;
            Point = Point.Empty;
            BasePoint = Point.Empty;
            InputKey = false;
        }

        /// <summary>
        /// ほかのデータを複製
        /// </summary>
        public void Copy(SelectedVector sourceItem)
        {
            Vector = sourceItem.Vector;
            Viewport = sourceItem.Viewport;
            Point = sourceItem.Point;
            BasePoint = sourceItem.BasePoint;
            InputKey = sourceItem.InputKey;
        }

        public System.Boolean IsEqual(SelectedVector item)
        {
            // Compares with == on every field that Copy assigns. A null item throws
            // NullReferenceException.
            var result = this.Vector == item.Vector &&
                this.Viewport == item.Viewport &&
                this.Point == item.Point &&
                this.BasePoint == item.BasePoint &&
                this.InputKey == item.InputKey;

            GC.KeepAlive(this);

            return result;
        }

        #endregion

        #region 外部フィールド

        /// <summary>
        /// 方向ベクトル
        /// </summary>
        public Point Vector;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// 点
        /// </summary>
        public Point Point;
        
        /// <summary>
        /// 基準点
        /// </summary>
        public Point BasePoint;

        /// <summary>
        /// SelectPointで指定した選択点
        /// </summary>
        public SelectedPoint SelectedPoint;

        /// <summary>
        /// パラメータ入力
        /// </summary>
        public bool InputKey;

        #endregion

    }

    /// <summary>
    /// 指定軸上のベクトル
    /// </summary>
    public class SelectedVectorOnAxis
    {
        #region メソッド

        /// <summary>
        /// 参照を切る
        /// </summary>
        public void Reset()
        {
            // Clears the three references and sets Value to 0 and InputKey to false.
            DrawingPanel = null;
            Layout = null;
            Viewport = null;
            Value = 0;
            InputKey = false;
        }

        /// <summary>
        /// ほかのデータを複製
        /// </summary>
        public void Copy(SelectedVectorOnAxis sourceItem)
        {
            DrawingPanel = sourceItem.DrawingPanel;
            Layout = sourceItem.Layout;
            Viewport = sourceItem.Viewport;
            Value = sourceItem.Value;
            InputKey = sourceItem.InputKey;
        }

        public System.Boolean IsEqual(SelectedVectorOnAxis item)
        {
            // Value is compared with exact double equality, alongside the panel, layout and
            // viewport with ==.
            var result = this.DrawingPanel == item.DrawingPanel &&
                this.Layout == item.Layout &&
                this.Viewport == item.Viewport &&
                this.Value == item.Value && this.InputKey == item.InputKey;

            GC.KeepAlive(this);

            return result;
        }

        #endregion

        #region 外部フィールド

        /// <summary>
        /// ドローデバイス
        /// </summary>
        public DrawingPanel DrawingPanel;

        /// <summary>
        /// レイアウト
        /// </summary>
        public Layout Layout;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// 値
        /// </summary>
        public double Value;
                
        /// <summary>
        /// パラメータ入力
        /// </summary>
        public bool InputKey;

        #endregion

    }
}
