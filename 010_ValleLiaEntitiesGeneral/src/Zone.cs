/*
 * Wraps a Primitives.Zone outline (2D vertices, one MaxRadius entry per vertex, Depth, Height and
 * pen/hatch settings) as a drawable, undoable zone entity with a category, a name, a floor
 * assignment and a CG viewpoint. Every mutating setter first compares against the current value
 * and calls Backup() only on a real change. Category, name and floor changes are then copied to
 * the matching Database.Zones record, and zone caches are reset. Geometry edits end with
 * UpdateSimpleRange. Vertex edits wrap the primitive change in
 * BackupOpeningsStatus/RestoreOpeningsStatus, call RemoveOutsideOpenings, and remap opening links
 * with an old-to-new index map.
 */
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Zone의 요약 설명입니다.
    /// </summary>
    [Serializable]
    public partial class Zone : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IDeleteRange, IBaseFloorName, IRouteInfomation, IZone, IOpeningEdit
    {
        /// <summary>
        /// The wrapped primitive: every geometry, pen and hatch property reads and writes it, and
        /// this class adds the backup, database sync and range refresh around those writes.
        /// </summary>
        Primitives.Zone primitive;
        /// <summary>
        /// Null is a meaningful state here: while it is null, BaseFloorName reports the current
        /// floor of FloorHeightSetting instead of a fixed floor.
        /// </summary>
        string baseFloorName=null;
        string zoneCategory;
        string zoneName;

        /// <summary>
        /// Stored as an offset from BasePoint. CGPointOfView adds BasePoint on read and subtracts
        /// it on write, so moving the zone carries the viewpoint with it.
        /// </summary>
        Math.Point cgPointOfView;
        /// <summary>
        /// Kept normalized through Angle.Revise by the CGDirection setter.
        /// </summary>
        float cgDirection=0;

        /// <summary>
        /// Kept non-negative by the CGElevation setter, which negates a negative normalized angle.
        /// </summary>
        float cgElevation = 0;

        OpeningList openingList;
        /// <summary>
        /// Fields marked NonSerialized hold their type defaults after deserialization;
        /// default(Color) is the same value as Color.Empty.
        /// </summary>
        [NonSerialized]
        Point2DArray revisedPoints2D;

        /// <summary>
        /// Display-only rubber-band color. Its setter stores it directly, with no Backup and no
        /// change check.
        /// </summary>
        [NonSerialized]
        Color zoneRubberColor=Color.Empty;

        [NonSerialized]
        CacheExceptOpeningArea cacheExceptOpeningArea;

        [NonSerialized]
        CacheOpeningPolyface cacheOpeningPolyface;
        /// <summary>
        /// 일반 생성자입니다.ZoneRoom
        /// </summary>
        public Zone()
        {
            // A new Zone always starts with an empty primitive, so members that dereference
            // primitive do not meet null on a freshly constructed instance.
            primitive = new Primitives.Zone();
        }
        #region メソッド
        /// <summary>
        /// Normal, Vector and YVector return fixed world axes, so the zone is treated as an outline
        /// in XY extruded along Z. The upper-face helpers lift the lower outline by Normal * Depth.
        /// </summary>
        public Math.Point Normal
        {
            get
            {
                var R = Math.Point.ZVector;
                // GC.KeepAlive(this) only keeps the instance reachable until this call; it does
                // not change the returned value.
                GC.KeepAlive(this);
                return R;
            }
        }
        public Math.Point Vector
        {
            get
            {
                var R = Math.Point.XVector;
                GC.KeepAlive(this);
                return R;
            }
        }
        public Math.Point YVector
        {
            get
            {
                var R = Math.Point.YVector;
                GC.KeepAlive(this);
                return R;
            }
        }
        #endregion

        #region プロパティ
        #region 必須
        public string ZoneCategory
        {
            get
            {
                return zoneCategory;
            }
            set
            {
                // Assigning the current category does nothing, so there is no backup and no
                // database write.
                if (zoneCategory != value)
                {
                    ValleLia.Tools.ZoneCategory R;
                    R = ZoneSetting[value];
                    // A category that ZoneSetting does not return, or that has no names, is
                    // ignored silently, and the field keeps its old value.
                    if (!(R is null) && R.Count != 0)
                    {
                        // Backup runs before any field changes, so the saved state holds both the
                        // old category and the old name.
                        Backup();
                        zoneCategory = value;
                        // The database record gets the new category before ZoneName is assigned,
                        // so the name set next belongs to the new category.
                        Database.Zones.SetZoneCategory(ID, value);
                        // The first name listed for the category becomes the default zone name.
                        // The ZoneName setter then does its own backup, record update and re-sort.
                        if (R.Count > 0)
                            ZoneName = R[0].Name;
                        else
                            ZoneName = "";
                        // Caches are reset only after both the category and the name have changed.
                        Database.ResetCacheZones();
                    }

                }

                GC.KeepAlive(this);
            }
        }
        public string ZoneName
        {
            get
            {
                return zoneName;
            }
            set
            {
                // An unchanged name skips the backup, the record update and the smoke-exhaust
                // update.
                if (zoneName != value)
                {
                    Backup();
                    zoneName = value;
                    // The field is updated even when no database record exists; only the record
                    // sync and re-sort depend on FindZone finding one.
                    var R = Database.Zones.FindZone(ID);
                    if (!(R is null))
                    {
                        R.ZoneName = value;
                        // The sort ID is recomputed right after the record's name changes, and
                        // then the zone cache is dropped.
                        Database.UpdateDrawingZonesSortID(ID);
                        // ジョブ別ゾーン順段取サポート
                        // ゾーンの名前を更新しなければならない。
                        Database.ResetCacheZones();
                    }
                    // Runs whenever the name actually changed, whether or not a database record
                    // was found.
                    UpdateSmokeExhaustAreaName();
                }
            }
        }
        public Color ZoneColor
        {
            get
            {
                // Not stored: the color is looked up on every read from the category and name
                // pair, so changing either one changes the color.
                var R = ZoneSetting.GetColor(ZoneCategory, ZoneName);
                GC.KeepAlive(this);
                return R;
            }
        }

        public Color ZoneRubberColor
        {
            get
            {
                return zoneRubberColor;
            }
            set
            {
                zoneRubberColor = value;
            }
        }
        public bool IsRoom
        {
            get
            {
                // Derived only from the category name; the zone's geometry plays no part.
                var result = ValleLia.Tools.ZoneCategory.IsRoomCategoryName(ZoneCategory);
                GC.KeepAlive(this);
                return result;
            }
        }
        public bool IsBoardTerritory
        {
            get
            {
                var result = ValleLia.Tools.ZoneCategory.IsBoardTerritoryCategoryName(ZoneCategory);
                GC.KeepAlive(this);
                return result;
            }
        }
        #endregion



        /// <summary>
        /// ペンの太さを取得・設定します。(0-7)<br/>
        /// Gets and sets the line weight for the primitive.
        /// </summary>
        /// <remarks>
        /// 0:薄い, 1:通常, 2:標準, 3:太い, 4:極太, 5:極極太, 6:極極極太, 7:最太
        /// </remarks>
        /// <value>
        /// 図形プリミティブの線幅。
        /// </value>
        public override short PenWidth
        {
            get
            {
                return primitive.PenWidth;
            }
            set
            {
                // Backup only on a real change, so repeated assignments of the same width add no
                // undo state.
                if (primitive.PenWidth != value)
                {
                    Backup();
                    primitive.PenWidth = value;
                }
            }
        }

        /// <summary>
        /// ペンの種類を取得・設定します。(0-12)<br/>
        /// Gets and sets the line type for the primitive.
        /// </summary>
        /// <remarks>
        /// 0:実線, 1:破線, 2:破線2, 3:一点鎖線, 4:一点鎖線2, 5:二点鎖線, 6:点線, 7:右用段差小, 8:左用段差小, 9:右用段差大, 10:左用段差大, 11:最小, 12:最大.
        /// </remarks>
        /// <value>
        /// 列挙型の線種。
        /// </value>
        public override short PenPattern
        {
            get
            {
                return primitive.PenPattern;
            }
            set
            {
                if (primitive.PenPattern != value)
                {
                    Backup();
                    primitive.PenPattern = value;
                }
            }
        }

        /// <summary>
        /// ハッチ スタイルを取得・設定します。0,1,2,3,4,5,6,7,F-1,F-2,F-3,F-4,F-5,F-6,F-7,F-8の16種類と無効(NULL)されています。<br/>
        /// Gets and sets the hatching style for the primitive.
        /// </summary>
        /// <remarks>
        /// 負の値はハッチングなし。<br/>
        ///    0:密, 1:粗, 2:極密, 3:袖 +, 4:袖 X, 5:角 +, 6:角 X, 7:密縦, <br/>
        ///    8:長菱, 9:平, 10:中, 11:擬態, 12:短菱, 13:粗長菱, 14:波, 15:長波
        /// </remarks>
        /// <value>
        /// 列挙型のハッチングの種類を短整数で表現し、それらを取得および設定います。
        /// </value>
        public override short HatchStyle
        {
            get
            {
                return primitive.HatchStyle;
            }
            set
            {
                if (primitive.HatchStyle != value)
                {
                    Backup();
                    primitive.HatchStyle = value;
                    // Changing the style through this setter always resets the pitch to that
                    // style's default pitch, discarding any custom pitch.
                    var p = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                    primitive.HatchPitch = p;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチ スタイルを取得・設定します。0,1,2,3,4,5,6,7,F-1,F-2,F-3,F-4,F-5,F-6,F-7,F-8の16種類と無効(NULL)されています。<br/>
        /// Retrieves the hatch style type of the current database.
        /// </summary>
        /// <remarks>
        /// 負の値はハッチングなし<br/>
        ///    0:密, 1:粗, 2:極密, 3:袖 +, 4:袖 X, 5:角 +, 6:角 X, 7:密縦, <br/>
        ///    8:長菱, 9:平, 10:中, 11:擬態, 12:短菱, 13:粗長菱, 14:波, 15:長波
        /// </remarks>
        /// <value>
        /// 列挙型のハッチングの種類を短整数で表現し、それらを取得および設定します。
        /// </value>
        public override short HatchStyleType
        {
            get
            {
                short result;
                // The stored value is a style ID. The type is derived from it, which is why the
                // type setter must pick an ID from type plus pitch.
                result = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Maps the requested type together with the current effective pitch to the nearest
                // style ID. Changing the type therefore keeps the pitch as close as the available
                // IDs allow.
                var R = Application.HatchStyles.GetNearID(value, HatchPitch);
                if (primitive.HatchStyle != R)
                {
                    Backup();
                    primitive.HatchStyle = R;
                    var z = primitive.HatchStyle;
                    // The pitch is refreshed only when the new ID is positive and the stored pitch
                    // is below 0.1, which counts as unset. Zero or negative IDs leave the pitch
                    // alone.
                    if (z > 0 && primitive.HatchPitch < 0.1f)
                    {
                        var p = Application.HatchStyles.GetHatchPitch(z);
                        primitive.HatchPitch = p;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチ ピッチを取得・設定します。最低値1mm<br/>
        /// Gets and sets the hatching pitch for the primitive. Minimum 1mm
        /// </summary>
        /// <value>
        /// ハッチパターンのピッチ。
        /// </value>
        public override float HatchPitch
        {
            get
            {
                float result;
                // A stored pitch below 0.1 counts as unset, and the getter falls back to the
                // default pitch of the current style ID.
                if ((result = this.primitive.HatchPitch) < 0.1f)
                {
                    result = Application.HatchStyles.GetHatchPitch(
                        this.primitive.HatchStyle);
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Values below 0.1 are refused, so a pitch can never be put into the "unset" range
                // through this setter.
                if (this.primitive.HatchPitch != value
                    && !(value < 0.1f))
                {
                    Backup();
                    this.primitive.HatchPitch = value;
                    // After the pitch is stored, the style ID is re-resolved. HatchStyleType reads
                    // the type of the old ID, and HatchPitch now returns the new pitch (at least
                    // 0.1), so the ID follows the new pitch within the same type.
                    this.primitive.HatchStyle =
                        Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチパターンの描画線幅を取得・設定します。
        /// </summary>
        /// <value>
        /// ハッチパターンの描画線幅。
        /// </value>
        public override short HatchWidth
        {
            get
            {
                var R = primitive.HatchWidth;
                // A stored width of 0 is reported as 1. Because the setter refuses 0, zero only
                // remains as an untouched default.
                int z = R == 0 ? 1 : R;
                return (short)z;
            }
            set
            {
                var R = primitive.HatchWidth;
                if (R != value && value != 0)
                {
                    Backup();
                    primitive.HatchWidth = value;
                }
            }

        }

        /// <summary>
        /// ペイントフラグを取得・設定します。
        /// </summary>
        /// <value>
        /// ペイントフラグのビット演算結果。
        /// </value>
        public override PaintFlags Paint
        {
            get
            {
                var result = primitive.Paint;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (primitive.Paint != value)
                {
                    Backup();
                    primitive.Paint = value;
                }
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 頂点を取得します。
        /// </summary>
        /// <value>
        /// 頂点の2次元座標値。
        /// </value>
        public Point2DArray Vertex
        {
            get
            {
                // Builds a new array, so adding or removing entries on the returned array does not
                // change the primitive's vertex list.
                var points = new Point2DArray();
                int index;
                for (index = 0; index < this.primitive.Vertexs.Count; ++index)
                {
                    Point2D element = this.primitive.Vertexs[index];
                    points.Add(element);
                }
                var result = points;
                GC.KeepAlive(this);
                return result;
            }
        }


        public double SpaceArea
        {
            get
            {
                // With openings, the area excluding openings is computed for CurrentViewport;
                // without openings, it is the primitive's plain polygon area.
                if (ExistsOpening)
                {
                    var R = GetAreaExceptOpening(CurrentViewport);
                    return R;
                }
                else
                {
                    var R = primitive.GetArea();
                    GC.KeepAlive(this);
                    return R;
                }

            }
        }
        public double SpaceVolume
        {
            get
            {
                var h = primitive.Depth;
                // Volume is area times depth, with openings already removed from the area. For
                // example, an area of 20 and a Depth of 2.5 give 50.
                return this.SpaceArea * h;
            }
        }

        public double FloorHeight
        {
            get
            {
                var basePoint = this.BasePoint;
                double result;
                // Returns the base point's Z expressed relative to the level of BaseFloorName.
                result = this.FloorHeightSetting.GetReviceHeightFromFloor(
                    basePoint.Z, this.BaseFloorName);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Compares against the current floor-relative height, not the absolute Z.
                if (this.FloorHeight != value)
                {
                    this.Backup();
                    var vv = 0.0;
                    // When the floor level is found (a result of 0 or more), the relative value
                    // becomes an absolute Z by adding the level. For example, level 3000 and value
                    // 100 give Z 3100. Otherwise the value is used as Z as given.
                    if (this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref vv) >= 0)
                    {
                        value = vv + value;
                    }
                    // Going through the BasePoint setter moves the whole primitive by the Z
                    // difference and refreshes the range.
                    this.BasePoint = new Math.Point(
                        this.BasePoint.X,
                        this.BasePoint.Y,
                        value);
                    GC.KeepAlive(this);
                }
            }
        }
        public virtual string BaseFloorName
        {
            get
            {
                // No explicit floor is stored, so the zone follows whichever floor is current at
                // read time.
                if (this.baseFloorName is null)
                {
                    var currentFloorName = this.FloorHeightSetting.CurrentFloorName;
                    GC.KeepAlive(this);
                    return currentFloorName;
                }
                else
                {
                    GC.KeepAlive(this);
                    return this.baseFloorName;
                }
            }
            set
            {
                if (this.baseFloorName != value)
                {
                    this.Backup();
                    this.baseFloorName = value;
                    // The matching database record, if one exists, gets the same floor name,
                    // keeping the two in step.
                    var zone = this.Database.Zones.FindZone(this.ID);
                    if (!(zone is null))
                    {
                        zone.BaseFloorName = value;
                    }

                    this.UpdateSmokeExhaustAreaBaseFloorName();
                }
            }
        }
        public double SpaceHeight
        {
            get
            {
                // Alias for Depth, so writes are rounded by Calc.RoundEntity and go through the
                // same backup and range refresh.
                return Depth;
            }
            set
            {
                Depth = value;
            }
        }
        /// <summary>
        /// 視点位置 row['CGPointOfView']
        /// </summary>
        public Math.Point CGPointOfView
        {
            get
            {
                Math.Point offset = this.BasePoint;
                Math.Point result = cgPointOfView + offset;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                Math.Point offset = BasePoint;
                Math.Point newValue = value - offset;
                // The comparison uses relative offsets; an unchanged offset causes no backup.
                if (cgPointOfView != newValue)
                {
                    Backup();
                    this.cgPointOfView = newValue;
                }
            }
        }
        /// <summary>
        /// 向き row['CGDirection']
        /// </summary>
        public float CGDirection
        {
            get
            {
                return this.cgDirection;
            }
            set
            {
                // The angle is normalized before the comparison, so an angle that normalizes to
                // the stored value is not treated as a change.
                var newValue = (float)Angle.Revise(value);
                if (cgDirection != newValue)
                {
                    Backup();
                    this.cgDirection = newValue;
                }
            }
        }
        /// <summary>
        /// 俯角 row['CGElevation']
        /// </summary>
        public float CGElevation
        {
            get
            {
                return this.cgElevation;
            }
            set
            {
                float newValue = (float)Angle.Revise(value);
                // After normalizing, a negative elevation is stored as its magnitude, so
                // elevations below the horizontal fold up to the same positive angle.
                if (newValue < 0)
                {
                    newValue = -newValue;
                }

                if (cgElevation != newValue)
                {
                    Backup();
                    this.cgElevation = newValue;
                }
            }
        }
        /// <summary>
        /// 基準点
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                var R = primitive.GetBasePoint();
                GC.KeepAlive(this);
                return R;
            }
            set
            {
                // The primitive moves by the difference vector, which shifts every vertex. For
                // example, moving the base from (0,0,0) to (10,5,0) translates the outline by
                // (10,5,0).
                if (this.BasePoint != value)
                {
                    Backup();
                    var v = value - BasePoint;
                    primitive.Move(v);
                    UpdateSimpleRange();
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// 基準点(下面)
        /// </summary>
        public Math.Point BasePointOfLower
        {
            get
            {
                // The lower base point is the same point as BasePoint; the two setters differ only
                // in the value they compare against.
                var R = primitive.GetBasePoint();
                GC.KeepAlive(this);
                return R;
            }
            set
            {
                if (this.BasePointOfLower != value)
                {
                    Backup();
                    var v = value - this.BasePointOfLower;
                    primitive.Move(v);
                    UpdateSimpleRange();
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// 基準点(上面)
        /// </summary>
        public Math.Point BasePointOfUpper
        {
            get
            {
                // The upper base point is the lower base point lifted by Depth along Z. For
                // example, base Z 0 and Depth 2400 give Z 2400.
                var result = primitive.GetBasePoint()
                    + Math.Point.ZVector * primitive.Depth;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (this.BasePointOfUpper != value)
                {
                    Backup();
                    // Moving the upper point translates the whole prism; Depth is unchanged.
                    Math.Point v = value - BasePointOfUpper;
                    primitive.Move(v);
                    UpdateSimpleRange();
                }
            }
        }
        public double Depth
        {
            get
            {
                return primitive.Depth;
            }
            set
            {
                // Rounding happens before the comparison, so a value that only differs below the
                // rounding step is not a change.
                value = Calc.RoundEntity(value);
                if (primitive.Depth != value)
                {
                    Backup();
                    primitive.Depth = value;
                    UpdateSimpleRange();
                }

            }
        }
        public Math.Point CenterPoint
        {
            get
            {
                Math.Point point = this.BasePointOfUpper;

                // The midpoint of the lower and upper base points, so only Z differs from the base
                // point. For example, base Z 0 and Depth 3000 give center Z 1500.
                var result = (this.BasePointOfLower + point) / 2;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 基準点(下面)
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            get
            {
                return BasePointOfLower;
            }
        }
        /// <summary>
        /// 基準点(上面)
        /// </summary>
        public Math.Point CenterPointOfUpper
        {
            get
            {
                return BasePointOfUpper;
            }
        }

        /// <summary>
        /// 通過点(下面)を取得します。
        /// </summary>
        public Math.Point get_PassPointOfLower(int index)
        {
            // Indexes the edge points from GetEdgePoints(null), not the vertex list from
            // GetPoints(null).
            var result = this.primitive.GetEdgePoints(null)[index];
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 通過点(上面)を取得します。
        /// </summary>
        public Math.Point get_PassPointOfUpper(int index)
        {
            var v = Normal * Depth;
            // The edge points are cloned and lifted by Depth along Normal, giving the matching
            // point on the upper face for the same index.
            var ss = primitive.GetEdgePoints(null).Clone();
            ss.Move(v);
            var result = ss[index];
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 差込点(下面)を取得します。
        /// </summary>
        public Math.Point get_OnLinePointOfLower(int index, double interpolater)
        {
            var p = primitive.GetPoints(null);
            var L = new Math.Line();
            // Index i selects the edge from vertex i to vertex i+1. Any index from the last vertex
            // onward selects the closing edge from the last point to the first; for example, with
            // 4 points, index 3 gives p3 to p0. Lerp then picks a point on that edge.
            if (index < p.Count - 1)
            {
                var l0 = new Math.Line(p[index], p[index + 1]);
                L = l0;
            }
            else
            {
                var p0 = p[0];
                var p1 = p[p.Count - 1];
                var l0 = new Math.Line(p1, p0);
                L = l0;
            }
            var result = L.Lerp(interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 差込点(上面)を取得します。
        /// </summary>
        public Math.Point get_OnLinePointOfUpper(int index, double interpolater)
        {
            // Same edge selection as the lower version, applied to a clone of the outline raised
            // by Depth.
            var p = primitive.GetPoints(null).Clone();
            p.Move(Normal * Depth);
            Math.Line lll;
            if (index < p.Count - 1)
            {
                var l = new Math.Line(p[index], p[index + 1]);
                lll = l;
            }
            else
            {
                var p0 = p[0];
                var p1 = p[p.Count - 1];
                var l = new Math.Line(p1, p0);
                lll = l;
            }
            var result = lll.Lerp(interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 差込点を取得します。
        /// </summary>
        public Math.Point get_OnLinePoint(int index, double interpolater)
        {
            var p0 = primitive.GetPoints(null);
            var p = p0.Clone();
            p.Move(Normal * Depth);
            // The line runs vertically from vertex index on the lower face to the same vertex on
            // the upper face, and interpolater picks a point along it through Lerp.
            var L = new Math.Line(p0[index], p[index]);
            var result = L.Lerp(interpolater);
            GC.KeepAlive(this);
            return result;
        }

        public double get_MaxRadius(int index)
        {
            // When index is greater than the radius count, the first radius is returned instead of
            // indexing past the list.
            if (primitive.MaxRadius.Count < index)
            {
                var R = primitive.MaxRadius[0];
                GC.KeepAlive(this);
                return R;
            }
            var result = primitive.MaxRadius[index];
            GC.KeepAlive(this);
            return result;
        }
        public void set_MaxRadius(int index, double value)
        {
            // The comparison goes through get_MaxRadius, so backup and range refresh happen only
            // on a real change.
            if (this.get_MaxRadius(index) != value)
            {
                this.Backup();
                this.primitive.MaxRadius[index] = value;
                this.UpdateSimpleRange();
            }
        }

        public double Height
        {
            get
            {
                return this.primitive.Height;
            }
            set
            {
                // Backup and range refresh happen only when the primitive's Height actually
                // changes.
                if (this.Height != value)
                {
                    this.Backup();
                    this.primitive.Height = value;
                    this.UpdateSimpleRange();
                }
            }
        }
        public int VertexCount
        {
            get
            {
                var result = this.primitive.Vertexs.Count;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// The get_/set_ form of the Angle indexer, as the commands call it.
        /// </summary>
        public double get_Angle(int index) { return this[index]; }

        public double this[int index]
        {
            get
            {
                // Angles are read from the primitive's own indexer; this class adds nothing to the
                // value.
                var result = primitive[index];
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 床レベルを含まない天井高さ文字を取得します。1100とか1000;
        /// </summary>
        public string FloorTopHeightString
        {
            get
            {
                var R = BaseFloorName;
                // The floor-relative top equals FloorHeight plus Depth, rounded to whole units,
                // with a full-width sign added. For example, FloorHeight 100 and Depth 2400 give
                // the floor name followed by "＋2500".
                var v = Calc.Round(FloorHeight + Depth, 0);
                if (v == 0)
                    R += "±0";
                else if (v > 0)
                    R += "＋" + v.ToString();
                else
                    R += "－" + System.Math.Abs(v).ToString();
                GC.KeepAlive(this);
                return R;
            }
        }
        /// <summary>
        /// 床レベルを含まない床高さ文字を取得します。1100とか1000;
        /// </summary>
        public string FloorBottomHeightString
        {
            get
            {
                var R = BaseFloorName;
                // Uses FloorHeight alone. For example, -50 gives the floor name followed by "－50",
                // and 0 gives "±0".
                var v = Calc.Round(FloorHeight, 0);
                if (v == 0)
                    R += "±0";
                else if (v > 0)
                    R += "＋" + v.ToString();
                else
                    R += "－" + System.Math.Abs(v).ToString();
                GC.KeepAlive(this);
                return R;
            }
        }
        #endregion

        public bool ExistsOpening
        {
            get
            {
                // True as soon as GetOpeningCount reports at least one opening; SpaceArea uses
                // this to choose how it computes the area.
                return GetOpeningCount() > 0;
            }
        }
        #region Methods
        /// <summary>
        /// ポイント列配置します。
        /// </summary>
        public void SetPoints(PointArray points)
        {
            // The entity backup is taken before the opening snapshot, so undo restores the old
            // vertices together with the openings.
            Backup();

            // Openings are snapshotted before the vertex list is replaced and restored afterwards.
            // Openings that no longer fit inside the new outline are then removed.
            var bb = BackupOpeningsStatus();
            this.ClearPoints();
            // MaxRadius is rebuilt with one 0 per new vertex, so the two lists keep the same
            // length.
            this.primitive.MaxRadius.Clear();
            for (int i = 0; i < points.Count; i++)
            {
                var p = new Point2D();
                // Only X and Y are copied; the Z of each input point is ignored.
                p.X = points[i].X;
                p.Y = points[i].Y;
                primitive.Vertexs.Add(p);
                primitive.MaxRadius.Add(0d);
            }

            RestoreOpeningsStatus(bb);

            RemoveOutsideOpenings();

            // The range is refreshed last, after the openings have been pruned.
            this.UpdateSimpleRange();
        }


        public void SetPoint(int index, Point2D point2D)
        {
            Backup();

            var bb = BackupOpeningsStatus();

            // Same order as SetPoints: opening snapshot, vertex change, restore, prune, range
            // refresh.
            this.primitive.SetPoint(index, point2D);

            RestoreOpeningsStatus(bb);

            RemoveOutsideOpenings();

            this.UpdateSimpleRange();
        }


        public void SetPoint(int index, Math.Point point)
        {
            Backup();

            var bb = BackupOpeningsStatus();

            this.primitive.SetPoint(index, point);

            RestoreOpeningsStatus(bb);

            RemoveOutsideOpenings();

            this.UpdateSimpleRange();
        }


        /// <summary>
        /// すべてのポイントを削除します。
        /// </summary>
        public void ClearPoints()
        {
            Backup();
            // Only the vertices are cleared; MaxRadius keeps its entries, which SetPoints clears
            // separately.
            primitive.Vertexs.Clear();
            UpdateSimpleRange();
        }

        /// <summary>
        /// 自分自分を交差している領域ならtrue、正常領域ならfalseを返す
        /// </summary>
        public bool IsCrossArea()
        {
            PointArray p = primitive.GetPoints(null);
            // Three points or fewer always give false.
            if (p.Count <= 3)
                return false;
            for (int i = 0; i < p.Count; ++i)
            {
                // Edge i runs from point i to i+1, and the last edge wraps back to point 0.
                int i1 = i + 1;
                if (i1 >= p.Count)
                    i1 = 0;
                for (int j = 0; j < p.Count; ++j)
                {
                    if (j != i)
                    {
                        int j1 = j + 1;
                        if (j1 >= p.Count)
                            j1 = 0;
                        Math.Point cp = new Math.Point();
                        // A crossing counts only if the cross point is not near either end of edge
                        // i and lies on both segments. Edges that only touch at an end of edge i
                        // are therefore not counted.
                        if (Math.Line.GetCrossPointXY(p[i], p[i1], p[j], p[j1], ref cp))
                        {
                            if (!cp.IsNearXY(p[i])
                                && !cp.IsNearXY(p[i1])
                                && Math.Line.IsOnLineXY(p[i], p[i1], cp)
                                && Math.Line.IsOnLineXY(p[j], p[j1], cp))
                                return true;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        public bool IsZoneReverse()
        {
            bool reverse = false;

            PointArray points = this.primitive.GetPoints(null);

            // Points lying on a straight run are removed first, so a run of collinear points is
            // treated as one edge.
            points.RemoveOnLinePoint(true);

            if (points.Count < 3)
                return false;

            for (int i = 0; i < points.Count; ++i)
            {
                int i1 = this.CorrectIndex(i + 1, points.Count);

                Math.Point p0 = points[i];
                Math.Point p1 = points[i1];

                Math.Point v1 = p1 - p0;

                // 選択した点(i)から出発した直線と交差する線分と出発した線分が平行かを調べる
                for (int j = 0; j < points.Count; ++j)
                {
                    if (i != j)
                    {
                        // 選択した線分を取得
                        int j12 = this.CorrectIndex(j - 1 + 2, points.Count);

                        Math.Point p12 = points[j];
                        Math.Point p13 = points[j12];

                        Math.Point v2 = p13 - p12;

                        // 平行なら
                        bool isParallel = v1.IsParallel(v2);

                        // Only edges parallel to edge i are examined further.
                        if (isParallel)
                        {
                            Math.Line l1 = new Math.Line(points[j], points[j12]);
                            Math.Line l0 = new Math.Line(points[i], points[i1]);

                            // 出発線分と選択した線分は平行でなお且つ交差するんで
                            bool b = l0.IsCrossOverLine(l1);

                            // The parallel edges also overlap, according to IsCrossOverLine.
                            if (b)
                            {
                                // 線が囲んでいる空間が重なるかも
                                if (i != j - 1 && i != j12 + 1)
                                {
                                    // Overlapping parallel edges that share no near endpoint are
                                    // enough to report a reversal.
                                    if (!(points[i].IsNear(points[j])) && !(points[i].IsNear(points[j12]))
                                        && !(points[i1].IsNear(points[j])) && !(points[i1].IsNear(points[j12])))
                                    {
                                        reverse = true;

                                        // forの飛出し
                                        i = points.Count;
                                        j = points.Count;

                                        continue;
                                    }

                                    // 空間が囲んでいない

                                    // 0----->1
                                    // ↑       ↓
                                    // 3<------2

                                    // 選択した点が
                                    // 外角になっているかも

                                    int index0 = CorrectIndex(j - 1, points.Count);
                                    // Otherwise the edges share an endpoint, and the directions of
                                    // the edges next to edge j on each side are compared.
                                    int index1 = CorrectIndex(j12 + 1, points.Count);

                                    Math.Point backVectorI = points[j] - points[index0];
                                    Math.Point unitVector0 = backVectorI.UnitVector();

                                    Math.Point backVectorJ = points[j12] - points[index1];
                                    Math.Point unitVector1 = backVectorJ.UnitVector();

                                    // 単位ベクトル同士で内積を計算する
                                    // ０より大きければ、
                                    // 基準点が角の内側に位置することになる
                                    // 小さければ
                                    // 角の外側にある

                                    if (unitVector0.ComponentsOfVector(unitVector1) < 0)
                                    {
                                        reverse = true;

                                        // forの飛出し
                                        i = points.Count;
                                        j = points.Count;

                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return reverse;
        }
        #endregion

        /// <summary>
        /// 分類データを読み込みます。
        /// </summary>
        public void SetZoneCategory(string categoryName)
        {
            // Unlike the ZoneCategory setter, this does not check ZoneSetting and does not reset
            // ZoneName; it only stores the category, updates the record and resets the caches.
            if (zoneCategory != categoryName)
            {
                Backup();
                zoneCategory = categoryName;
                Database.Zones.SetZoneCategory(ID, categoryName);
                Database.ResetCacheZones();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 指定したポイントを削除します。
        /// </summary>
        /// <returns>単一ポイントのみを描画データから削除された場合はtrueを返します。最小点数以下。</returns>
        public bool DeletePoint(int index)
        {
            // An out-of-range index returns false with no backup.
            if (index >= 0 && index < VertexCount)
            {
                // Three vertices or fewer are never reduced, so the outline stays at least a
                // triangle; for example, 4 vertices can go down to 3.
                if (VertexCount <= 3)
                    return false;
                //	そのポイントを削除した後、

                int p;
                // relation maps each old vertex index to its index after the deletion, for
                // remapping opening links. For example, deleting index 2 of 5 gives 0→0, 1→1, 3→2,
                // 4→3, and index 2 maps to a neighbour or to -1.
                var relation = new Dictionary<int, int>();

                //	index より前は relation[p] = p
                for (p = 0; p < VertexCount; ++p)
                {
                    if (p < index)
                        relation[p] = p;
                    //	index では、他のポイントと同じ座標にある場合、
                    else if (p == index)
                    {
                        int a, b;
                        // Finds the neighbours of the deleted vertex with wraparound: index 0
                        // pairs with the last vertex, and the last vertex pairs with 0.
                        if (p == 0)
                            a = VertexCount - 1;
                        else
                            a = p - 1;
                        if (p == VertexCount - 1)
                            b = 0;
                        else
                            b = p + 1;


                        if (Vertex[p].IsNear(a))
                            relation[p] = a;
                        else if (Vertex[p].IsNear(b))
                            relation[p] = b;
                        else
                            relation[p] = -1;
                    }
                    //	index より後ろは relation[p] = p - 1
                    else if (p > index)
                        relation[p] = p - 1;
                }
                // The backup is taken only after the mapping is built, and only once the index has
                // passed the range and count checks.
                Backup();

                var bb = BackupOpeningsStatus();


                // If the primitive refuses the removal, the opening snapshot is not restored, the
                // links are not remapped, and false is returned.
                if (primitive.RemoveVertex(index))
                {
                    RestoreOpeningsStatus(bb);

                    // Outside openings are pruned first; then links are remapped with relation,
                    // and the range is refreshed.
                    RemoveOutsideOpenings();

                    //	開口リンクを更新
                    UpdateLinkageIndex(relation);

                    UpdateSimpleRange();
                    return true;
                }
                return false;
            }
            return false;
        }

        public void RemoveContinueNearPoint()
        {
            // Each vertex is compared with its predecessor. After a deletion, index is set back so
            // the loop's ++ revisits the same position, which now holds the following vertex.
            for (int index = 1; index < this.VertexCount; ++index)
            {
                Point2D point2d_1 = this.Vertex[index];
                int index1 = index - 1;
                Point2D point2d_2 = this.Vertex[index1];
                if (point2d_2.IsNear(point2d_1))
                {
                    // DeletePoint refuses when only three vertices remain, so a duplicate can
                    // survive, and the loop moves on.
                    if (this.DeletePoint(index))
                        index = index1;
                }
            }
            if (this.VertexCount <= 1)
                return;
            int index2 = this.VertexCount - 1;
            Point2D point2d_3 = this.Vertex[index2];
            Point2D point2d_4 = this.Vertex[0];
            // If the last vertex is near the first, the closing duplicate is removed.
            int closesOnFirst = point2d_4.IsNear(point2d_3) ? 1 : 0;
            if (closesOnFirst == 0)
                return;
            this.DeletePoint(this.VertexCount - 1);
        }

        /// <summary>
        /// 指定した位置にポイントを挿入します。
        /// </summary>
        public bool InsertPoint(int index, Math.Point point, double radius)
        {
            // index may equal VertexCount, which appends after the last vertex.
            if (index >= 0 && index <= VertexCount)
            {
                int p;
                var relation = new Dictionary<int, int>();

                //	index より前は relation[p] = p
                for (p = 0; p < VertexCount; ++p)
                    if (p < index)
                        relation[p] = p;
                    else
                        relation[p] = p + 1;

                Backup();
                var bb = BackupOpeningsStatus();

                // If the primitive refuses the insertion, false is returned without restoring the
                // opening snapshot.
                if (primitive.InsertVertex(index, point, radius))
                {

                    RestoreOpeningsStatus(bb);

                    RemoveOutsideOpenings();
                    //	開口リンクを更新
                    UpdateLinkageIndex(relation);

                    UpdateSimpleRange();
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
