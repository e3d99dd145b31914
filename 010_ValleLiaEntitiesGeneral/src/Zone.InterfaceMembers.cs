/*
 * Implements a zone's shared entity contracts: tolerant shape comparison, hooks for database add,
 * remove and restore, geometric edits, queries for interior lines and points, opening editing, and
 * two private caches of derived geometry. Every geometric edit calls Backup first. It then
 * transforms the primitive about the argument's base point by moving it to the origin, applying
 * the transform and moving it back, and finally calls UpdateSimpleRange. For external zones,
 * queries that take world positions subtract ExternalBasePoint before working on the primitive and
 * add it back to the results. Comparisons also shift external zones by their offset. The cache
 * classes snapshot shape, radii and openings, and say whether a stored result still matches the
 * zone within tolerance.
 */
namespace ValleLia.Entities.General
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using ValleLia.Math;
    using ValleLia.Drawing;
    using ValleLia.Tools;
    using ValleLia.Databases;
    using ValleLia.Primitives;
    using Point = ValleLia.Math.Point;
    using Line = ValleLia.Math.Line;
    using Circle = ValleLia.Math.Circle;
    using Plane = ValleLia.Math.Plane;
    using Polyface = ValleLia.Math.Polyface;

    public partial class Zone : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IDeleteRange, IBaseFloorName, IRouteInfomation, IZone, IOpeningEdit
    {
        /// <summary>
        /// 指定近似かどうか
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity)
        {
            // A non-Zone entity returns false at once, before the base comparison runs.
            Zone zone = entity as Zone;
            if (zone == null)
            {
                return false;
            }
            if (base.IsNearShape(entity) == false)
            {
                return false;
            }

            // An external zone's base point is shifted by its ExternalBasePoint so both zones are
            // compared in one frame. For example, a local (0,0,0) with an offset of (100,0,0) is
            // compared as (100,0,0).
            ValleLia.Math.Point srcBasePoint = this.BasePoint;    // 立体図形情報．座標
			ValleLia.Math.Point destBasePoint = zone.BasePoint;   // 立体図形情報．座標
            if (this.IsExternal == true)
            {
                ValleLia.Math.Point externalBasePoint = base.ExternalBasePoint;
                srcBasePoint += externalBasePoint;
            }
            if (zone.IsExternal == true)
            {
                ValleLia.Math.Point externalBasePoint = zone.ExternalBasePoint;
                destBasePoint += externalBasePoint;
            }
            if (srcBasePoint.IsNear(destBasePoint) == false)
            {
                return false;
            }

            // Vector and Normal are directions, so they are compared as stored and take no
            // external offset.
            ValleLia.Math.Point destVector = zone.Vector;
            ValleLia.Math.Point srcVector = this.Vector;
            if (srcVector.IsNear(destVector) == false)
            {
                return false;
            }

            ValleLia.Math.Point destNormal = zone.Normal;
            ValleLia.Math.Point srcNormal = this.Normal;
            if (srcNormal.IsNear(destNormal) == false)
            {
                return false;
            }

            // Category and name use C# string equality, which is exact and ordinal. Two zones with
            // near-identical geometry but different names do not match.
            if (this.ZoneCategory != zone.ZoneCategory)
            {
                return false;
            }

            if (this.ZoneName != zone.ZoneName)
            {
                return false;
            }

            // An external primitive is cloned before Move, so the comparison never shifts the
            // stored primitive. The final shape test uses a tolerance of 0.001.
            ValleLia.Primitives.Primitive srcPrimitive = this.primitive;
            ValleLia.Primitives.Primitive destPrimitive = zone.primitive;
            if (this.IsExternal == true)
            {
                srcPrimitive = (ValleLia.Primitives.Primitive)srcPrimitive.Clone();
                ValleLia.Math.Point externalBasePoint = base.ExternalBasePoint;
                srcPrimitive.Move(externalBasePoint);
            }
            if (zone.IsExternal == true)
            {
                destPrimitive = (ValleLia.Primitives.Primitive)destPrimitive.Clone();
                ValleLia.Math.Point externalBasePoint = zone.ExternalBasePoint;
                destPrimitive.Move(externalBasePoint);
            }
            if (srcPrimitive.IsNear(destPrimitive, 0.001) == false)
            {
                return false;
            }

            return true;
        }

        #region ゾーン区画／ゾーン図形／スモークゾーン区画／スモーク図形／スペース領域 キャッシュ

        /// <summary>
        /// Pairs an opening list with the base point it belongs to.
        /// </summary>
        private class OpeningStatus
        {
            public OpeningList OpeningList;
            public ValleLia.Math.Point BasePoint;

            public OpeningStatus()
            { }
        }

        #endregion ゾーン区画／ゾーン図形／スモークゾーン区画／スモーク図形／スペース領域 キャッシュ

        /// <summary>
        /// 属性表を作成する。
        /// </summary>
        public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Adding to the database rebuilds the zone's database-side data;
            // RestoreToDatabaseEvent does the same.
            this.ReNewZoneData();
        }

        /// <summary>
        /// 属性表を解除する。
        /// </summary>
        public override void RemoveToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Removal drops the zone record by ID and resets the zone cache before unlinking smoke
            // exhaust areas, so the loop below runs against the updated zone set.
            Database database = base.Database;
            database.Zones.RemoveZone(this.ID);
            database.ResetCacheZones();

            {
                //---------------------------------------
                // ゾーン区画に参照情報があったら解除する。

                foreach (SmokeExhaustArea item in database.SmokeExhaustAreas)
                {
                    // Only areas whose reference key equals this zone's EntityKey are changed;
                    // every other area keeps its cached names.
                    if (item.ReferenceSpaceEntityKey != this.EntityKey)    // 参照キー
                    {
                        continue;
                    }
                    // The linked area loses its cached room name and floor name, and its cached
                    // area size becomes 0.0. The unique-name pass below then runs over all areas.
                    item.SetCacheSpaceNameUnlink();                        // [解除] キャッシュ室名
                    item.SetCacheSpaceBaseFloorNameUnlink();               // [解除] キャッシュ階名
                    item.SetCacheSpaceAreaSize(0.0);
                }

                //---------------------------------------
                // ゾーン区画に室名／階をユニークにする。

                database.SmokeExhaustAreas.UpdateSpaceNamesForUnique();
            }

            // KeepAlive only keeps this object reachable up to this point; it has no other effect,
            // here or in the methods below.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 属性表を復活する。
        /// </summary>
        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            this.ReNewZoneData();
        }
        //
        // IZone
        //
        #region IZone メンバ

        /// <summary>
        /// 指定したゾーン区分かどうかを返す。
        /// </summary>
        /// <returns>指定したゾーン区分ならtrue</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsZone(string categoryName)
        {
            bool matches;
            // The match is exact: a null categoryName matches only when ZoneCategory is also null.
            matches = (categoryName == this.ZoneCategory);
            GC.KeepAlive(this);
            return matches;
        }

        /// <summary>
        /// パラメータの測定リンクパラメータ名を取得する。
        /// </summary>
        /// <param name="item">位置情報</param>
        /// <returns>パラメータ名</returns>
        public override string GetNewParameterOfMeasureLink(MeasureLinkItem item)
        {
            int index;
            // The parameter name taken from Parameter1 decides which family of vertex parameters
            // is searched for item.Point.
            string name = StringConvert.GetParameterName(item.Parameter1);
        
            string value = null;
            string parameter = null;

            #region OnLineOfLowerとOnLineOfUpper

            // OnLine names carry a ratio in brackets. For each vertex, the parameter name is
            // rebuilt with that ratio and read through GetParameter. The first parsed point within
            // 0.0001 of item.Point is returned as the new parameter name.
            if (name.StartsWith("OnLine"))
            {
                double dValue = StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);
                // The second pass retries with 1 minus the ratio, so a point measured from the
                // other end of the edge is still found. For example, 0.25 is retried as 0.75.
                for (int k = 0; k < 2; k++)
                {
                    if (k != 0)
                    {
                        dValue = (1.0 - dValue);
                    }
                    value = null;

                    for (index = 0; index < this.VertexCount; index++)
                    {
                        if (name == "OnLineOfLower")
                        {
                            // The ratio is appended with default double-to-string formatting, so
                            // GetParameter must accept names in that form.
                            parameter = PrmName.get_OnLinesOfLower(index) + "[" + dValue + "]"; 
                        }
                        else if (name == "OnLineOfUpper")
                        {
                            parameter = PrmName.get_OnLinesOfUpper(index) + "[" + dValue + "]"; 
                        }
                        else
                        {
                            // Names that start with OnLine but are neither OnLineOfLower nor
                            // OnLineOfUpper use the plain OnLines names.
                            parameter = PrmName.get_OnLines(index) + "[" + dValue + "]"; 
                        }
                        value = null;
                        if (this.GetParameter(parameter, ref value))
                        {
                            ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
                            if (item.Point.IsNear(point, 0.0001))
                            {
                                GC.KeepAlive(this);
                                return parameter;
                            }
                        }

                    }
                }
            }

            #endregion OnLineOfLowerとOnLineOfUpper

            #region PassPointOfLowerとPassPointOfUpper

            else if (name.StartsWith("PassPoint"))
            {
                // PassPoint names carry no ratio, so each vertex's pass-point parameter is tried
                // exactly once.
                for (index = 0; index < this.VertexCount; index++)
                {
                    parameter = null;
                    if (name == "PassPointOfLower")
                    {
                        parameter = PrmName.get_PassPointsOfLower(index);
                    }
                    else if (name == "PassPointOfUpper")
                    {
                        parameter = PrmName.get_PassPointsOfUpper(index);
                    }
                    value = null;
                    if (this.GetParameter(parameter, ref value))
                    {
                        ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
                        if (item.Point.IsNear(point, 0.0001))
                        {
                            GC.KeepAlive(this);
                            return parameter;
                        }
                    }
                }
            }

            #endregion PassPointOfLowerとPassPointOfUpper

            // Returns null when no vertex parameter lies within 0.0001 of the point, or when the
            // name has neither prefix.
            return null;
        }

        #endregion IZone メンバ

        /// <summary>
        /// エンティティ出力用座標を返す。
        /// </summary>
        /// <param name="drawingSurface">ドローイング属性</param>
        /// <param name="divide">分割設定</param>
        /// <returns>立体図形リスト</returns>
        public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            // IFC output reuses the normal primitive builder, with true as its third argument.
            return this.GetPrimitives(drawingSurface, divide, true);
        }

        #region IMove メンバ

        /// <summary>
        /// 移動処理
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            // Backup runs before the primitive changes, so the state before the edit is the one
            // saved.
            base.Backup();
            // Only the primitive is moved here; the opening list is not passed the vector, unlike
            // in Rotate, Scale and Reverse.
            this.primitive.Move(arg.MoveVector);
            // The simple range is recomputed after each transform so it follows the new primitive.
            this.UpdateSimpleRange();
        }

        #endregion IMove メンバ

        #region IRotate メンバ

        /// <summary>
        /// 回転処理
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            base.Backup();
            // The rotation is about arg.BasePoint: move by its negation, rotate, then move back.
            // For example, base (10,0,0) and point (11,0,0) rotated 90° about Z becomes (1,0,0),
            // then (0,1,0), then (10,1,0).
            var source = -arg.BasePoint;
            this.primitive.Move(source);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);

            // Openings turn only when the primitive accepts the matrix, an opening list exists,
            // and the angle from ToAngle is not near zero.
            if (this.primitive.CanRotate(arg.RotateMatrix))
            {
                if (this.openingList != null)
                {
                    double value = this.ToAngle(arg.RotateMatrix);
                    if (Calc.IsNearZero(value) == false)
                    {
                        openingList.Rotate(value);
                    }
                }
            }
            this.UpdateSimpleRange();
        }

        #endregion IRotate メンバ

        #region IScale メンバ

        /// <summary>
        /// 拡大処理
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            // Scaling uses the same move–transform–move order about arg.BasePoint, so the base
            // point stays fixed. The opening list receives the same scale argument.
            base.Backup();
            var source = -arg.BasePoint;
            this.primitive.Move(source);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);

            OpeningList list = this.openingList;
            if (list != null)
            {
                list.Scale(arg.Scale);
            }
            this.UpdateSimpleRange();
        }

        #endregion IScale メンバ

        #region IReverse メンバ

        /// <summary>
        /// 反転処理
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            // Mirroring uses the same order with per-axis flags, and the openings get the same
            // flags.
            base.Backup();
            var source = -arg.BasePoint;
            this.primitive.Move(source);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);

            OpeningList list = this.openingList;
            if (list != null)
            {
                list.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            }
            this.UpdateSimpleRange();
        }

        #endregion IReverse メンバ

        #region ICreatePrimitiveList メンバ

        /// <summary>
        /// エンティティ分割情報作成処理
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // The result is a one-item list holding a clone, so callers can change it without
            // touching the zone.
            PrimitiveList list = new PrimitiveList();
            list.Add(this.primitive.Clone());
            GC.KeepAlive(this);
            return list;
        }

        #endregion ICreatePrimitiveList メンバ

        #region IModifyOnAxis メンバ

        /// <summary>
        /// 調整処理
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            base.Backup();
            // In center mode, Depth grows by twice the value and Height drops by the value. The
            // value is clamped at -Depth/2 so Depth cannot go negative. For example, Depth 10,
            // Height 5 and value 2 give Depth 14 and Height 3. A value of -8 clamps to -5 and
            // gives Depth 0 and Height 10.
            if (arg.basePointIsCenter)
            {
                double minValue = -(this.Depth * 0.5);
                double height;
                
                double value = arg.Value;
                if (value < minValue)
                {
                    height = -(this.Depth * 0.5);
                }
                else
                {
                    height = value;
                }
                this.Depth = this.Depth + (height * 2.0);
                this.Height = this.Height - height;  // ＋ここでは下げる
            }
            else
            {
                // The upper handle only sets Depth, to the value as adjusted by
                // GetAboveMinimumValue.
                if (arg.Name == "CenterPointOfUpper")
                {
                    double value = arg.Value;
                    double height = Calc.GetAboveMinimumValue(true, this.Depth, value);
                    this.Depth = height;
                }
                else if (arg.Name == "CenterPointOfLower")
                {
                    // For the lower handle, an adjusted depth near zero raises Height by the old
                    // Depth. Otherwise Height drops by the raw arg.Value. Depth then takes the
                    // adjusted value.
                    double value = arg.Value;
                    double height = Calc.GetAboveMinimumValue(true, this.Depth, value);
                    if (Calc.IsNearZero(height))
                    {
                        this.Height = this.Height + this.Depth;
                    }
                    else
                    {
                        double depth = arg.Value;
                        this.Height = this.Height - depth;  // ＋ここでは下げる
                    }
                    this.Depth = height;
                }
            }
        }

        #endregion IModifyOnAxis メンバ

        #region IZone メンバ

        /// <summary>
        /// ゾーン区分名を返す。
        /// </summary>
        public virtual string GetZoneCategoryName()
        {
            return this.ZoneCategory;
        }

        /// <summary>
        /// 室名を返す。
        /// </summary>
        public virtual string GetZoneName()
        {
            return this.ZoneName;
        }

        #endregion IZone メンバ

        /// <summary>
        /// ゾーン内の線を求める。
        /// </summary>
        /// <param name="arg">引数</param>
        /// <returns>ゾーン線リスト</returns>
        public virtual ZoneLines GetInnerLines(ZoneInnerLinesArg arg)
        {
            ZoneLines zoneLines = new ZoneLines();

            #region 開始と終端 座標

            // An external zone uses its ExternalBasePoint as the offset; any other zone uses
            // Point.Empty.
            ValleLia.Math.Point basePoint = ValleLia.Math.Point.Empty;
            if (this.IsExternal == true)
            {
                basePoint = base.ExternalBasePoint;
            }
           
            #endregion 開始と終端 座標

            #region 内部図形

            // Start and end are shifted into the zone's frame for the search. Each found line is
            // moved back by the same offset after its distance is set.
            ValleLia.Math.Point endPoint = arg.EndPoint - basePoint;
            ValleLia.Math.Point startPoint = arg.StartPoint - basePoint;
            foreach (ValleLia.Math.Line line in this.GetInsideEntity(startPoint, endPoint, false))
            {
                ZoneLine zoneLine = new ZoneLine();
                zoneLine.CategoryName = this.ZoneCategory;
                zoneLine.ZoneName = this.ZoneName;
                zoneLine.Color = this.ZoneColor;
                zoneLine.Line = line;

                // The distance is measured from the shifted start point while the line is still in
                // the zone's frame, so both values share one frame.
                ValleLia.Math.Point basePoint2 = arg.StartPoint - basePoint;
                zoneLine.SetDistance(basePoint2);
                zoneLine.Line.Move(basePoint);

                // SortID is copied from the drawing zone record with this entity's ID. It keeps
                // its default value when no record is found.
                var setting = base.Database.Zones;
                ValleLia.Drawing.Zone zone = setting.FindZone(base.ID);
                if (zone != null)
                {
                    zoneLine.SortID = zone.SortID;
                }
                zoneLines.Add(zoneLine);
            }

            #endregion 内部図形

            #region 室の場合の天井裏

            // Rooms get a second search, with true as the third argument, for lines in the space
            // above the ceiling. The setting key is read with true passed as the fallback.
            if (this.IsRoom == true)
            {
                string key = "RoomSetting.SeachCeilingSpaceOfRoom";
                if (this.Database.Settings.GetBoolean(key, true))
                {
                    ValleLia.Math.Point basePoint2 = arg.EndPoint - basePoint; 
                    ValleLia.Math.Point point = arg.StartPoint - basePoint;
                    foreach (ValleLia.Math.Line line in this.GetInsideEntity(point, basePoint2, true))
                    {
                        ZoneLine zoneLine = new ZoneLine();
                        zoneLine.CategoryName = this.ZoneCategory;
                        zoneLine.ZoneName = this.ZoneName;
                        zoneLine.Color = this.ZoneColor;
                        zoneLine.Line = line;

                        ValleLia.Math.Point point2 = arg.StartPoint - basePoint;
                        zoneLine.SetDistance(point2);
                        zoneLine.Line.Move(basePoint);

                        var setting = base.Database.Zones;
                        ValleLia.Drawing.Zone zone = setting.FindZone(base.ID);
                        if (zone != null)
                        {
                            zoneLine.SortID = zone.SortID;
                        }

                        // When this setting is on, lines above the ceiling get a suffixed name,
                        // the CeilingSpace flag, and a SortID offset by 100000. This keeps them
                        // apart from the room's own lines, which use the unshifted SortID.
                        string key2 = "RoomSetting.AddCeilingSpaceToRoomName";
                        if (this.Database.Settings.GetBoolean(key2, true))
                        {
                            zoneLine.ZoneName += "(天井裏)";
                            zoneLine.SortID += 100000;
                            zoneLine.CeilingSpace = true;
                        }

                        zoneLines.Add(zoneLine);
                    } 
                }
            }

            #endregion 室の場合の天井裏

            GC.KeepAlive(this);
            return zoneLines;
        }

        /// <summary>
        /// ゾーンの内部座標かどうかを返す。
        /// </summary>
        /// <param name="arg">引数</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetInnerPoint(ZoneInnerPointArg arg)
        {
            ValleLia.Math.Point basePoint = ValleLia.Math.Point.Empty;
            if (this.IsExternal == true)
            {
                basePoint = base.ExternalBasePoint;
            }
            // The zone category is written into arg.CategoryName.
            arg.CategoryName = this.ZoneCategory;
            bool inside;
            // The queried point is shifted into the zone's frame before the inside test, matching
            // the offset used for lines.
            ValleLia.Math.Point point = arg.Point - basePoint;
            inside = this.IsInSidePoint(point);
            GC.KeepAlive(this);
            return inside;
        }

        #region IOpeningEdit メンバ

        /// <summary>
        /// 開口編集ベクトルを返す。
        /// </summary>
        public virtual ValleLia.Math.Point GetOpeningEditVector(IDrawingSurface drawingSurface)
        {
            return this.Vector;
        }

        /// <summary>
        /// 開口編集法線を返す。
        /// </summary>
        public virtual ValleLia.Math.Point GetOpeningEditNormal(IDrawingSurface drawingSurface)
        {
            return this.Normal;
        }

        /// <summary>
        /// 編集可能かどうかを返す。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CanOpeningSurface(IDrawingSurface drawingSurface)
        {
            // Only a Viewport can allow editing, and only when the zone normal is not
            // perpendicular to the view normal. Any other surface returns false.
            Viewport vp = drawingSurface as Viewport;
            if (vp != null)
            {
                ValleLia.Math.Point normal = vp.Normal;
                if (ValleLia.Math.Point.IsVertical(this.Normal, normal) == false)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 開口選択時の編集面を返す。
        /// </summary>
        public virtual Plane[] GetOpeningEditSurface()
        {
            Plane[] planes;

            // When the upper and lower base points coincide, one plane through BasePoint is
            // returned. Otherwise two planes are returned, lower first and then upper, sharing the
            // zone normal.
            ValleLia.Math.Point point1 = this.BasePointOfUpper;
            ValleLia.Math.Point point2 = this.BasePointOfLower;
            if (point2.IsNear(point1))
            {
                planes = new Plane[1];


                ValleLia.Math.Point normal = this.Normal;
                ValleLia.Math.Point basePoint = this.BasePoint;
                ValleLia.Math.Plane plane = new ValleLia.Math.Plane(basePoint, normal);

                planes[0] = plane;
            }
            else
            {
                planes = new Plane[2];

                ValleLia.Math.Point normal = this.Normal;
                ValleLia.Math.Point basePoint = this.BasePointOfLower;
                ValleLia.Math.Plane plane1 = new ValleLia.Math.Plane(basePoint, normal);

                normal = this.Normal;
                basePoint = this.BasePointOfUpper;
                ValleLia.Math.Plane plane2 = new ValleLia.Math.Plane(basePoint, normal);

                planes[0] = plane1;
                planes[1] = plane2;
            }

            GC.KeepAlive(this);
            return planes;

        }

        /// <summary>
        /// 開口の座標配列を返す。
        /// </summary>
        public virtual PointArray GetOpeningEditPoints(int index)
        {
            // Opening edge points are taken relative to the zone's BasePoint.
            ValleLia.Math.Point basePoint = this.BasePoint;
            return this.GetOpeningEdgePoints(index, basePoint);
        }

        /// <summary>
        /// 開口の円情報を返す。
        /// </summary>
        public virtual ValleLia.Math.Circle GetOpeningEditCircle(int index)
        {
            ValleLia.Math.Point basePoint = this.BasePoint;
            ValleLia.Math.Circle circle = default(ValleLia.Math.Circle);
            // Returns default(Circle) unless TryGetOpeningCircle fills the value.
            this.TryGetOpeningCircle(index, basePoint, ref circle);
            return circle;
        }

        /// <summary>
        /// 開口点を設定する
        /// </summary>
        public virtual void SetOpeningEditPoints(IDrawingSurface drawingSurface, int index, PointArray points, IOpeningEdit.PointsDetail detail)
        {
            // An index out of range leaves the openings and linked items unchanged.
            if (this.IsOpeningIndexInRange(index))
            {
                // The circle flag and the old points are read before the update, because linked
                // items are adjusted against the shape as it was before the edit.
                bool circle = this.openingList.IsCircle(index);
                PointArray opening = this.GetOpeningEditPoints(index);

                // 開口更新
                this.UpdateOpeningPoints(index, points);

                // 開口に関係する更新も実施
                if (circle == true)
                {
                    // For a circular opening, linked items are deleted. For a polygon, a vertex
                    // move updates them and a border move reindexes them, using detail.IndexList
                    // and the old points.
                    DeleteOpeningLinkedItems(index);
                }
                else
                {
                    if (detail.Type == IOpeningEdit.EditType.VertexMove)
                    {
                        this.UpdateOpeningRectLinkedItems(index, detail.IndexList, opening);
                    }
                    else if (detail.Type == IOpeningEdit.EditType.BorderMove)
                    {
                        this.ReindexOpeningRectLinkedItems(index, detail.IndexList, opening);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開口円を設定する
        /// </summary>
        public virtual void SetOpeningEditCircle(IDrawingSurface drawingSurface, int index, ValleLia.Math.Point center, double radius)
        {
            this.UpdateOpeningPoints(index, center, radius);
        }

        /// <summary>
        /// 開口（円）を設定する
        /// </summary>
        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, ValleLia.Math.Point center, double radius)
        {
            this.AddOpening(center, radius);
        }

        /// <summary>
        /// 開口を設定する
        /// </summary>
        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, PointArray points)
        {
            this.AddOpening(points);
        }

        /// <summary>
        /// 開口更新時にエラーが有ったかどうかを返す
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOpeningEditError()
        {
            // True means validation of the current openings failed.
            return (this.ValidateOpenings() == false);
        }

        /// <summary>
        /// 開口を削除する。
        /// </summary>
        public virtual void RemoveOpeningEditAt(int index)
        {
            this.RemoveOpeningAt(index);
        }

        /// <summary>
        /// 開口数を取得する。
        /// </summary>
        public virtual int GetOpeningEditCount()
        {
            return this.GetOpeningCount();
        }

        /// <summary>
        /// 開口が円であるかどうかを返す。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOpeningEditCircle(int index)
        {
            // Returns false for an index out of range instead of querying the list.
            if (this.IsOpeningIndexInRange(index))
            {
                return this.openingList.IsCircle(index);
            }
            return false;
        }

        /// <summary>
        /// 円の開口をポリゴンに変換する。
        /// </summary>
        public virtual void OpeningCircleToRect()
        {
            this.ConvertOpeningCircleToPolygon();
        }
        #endregion IOpeningEdit メンバ

        #region IRouteInfomation メンバ

        /// <summary>
        /// 風道情報クリック時の基点を返す
        /// </summary>
        /// <param name="connectCenter">芯を返す</param>
        public virtual ValleLia.Math.Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)] bool connectCenter)
        {
            // Returns BasePoint whatever the value of connectCenter.
            return this.BasePoint;
        }

        #endregion IRouteInfomation メンバ
        #region ゾーン区画／ゾーン図形／スモークゾーン区画／スモーク図形／スペース領域 キャッシュ

        /// <summary>
        /// ゾーン図形データ比較
        /// </summary>
        private class DoubleComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            /// <summary>
            /// Equality is tolerant through Calc.IsNearValue, while the hash uses the exact value,
            /// so two near values can hash differently. SequenceEqual calls only Equals, which is
            /// how this class is used here.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool Equals(double x, double y)
            {
                bool near;
                near = Calc.IsNearValue(x, y);
                GC.KeepAlive(this);
                return near;
            }

            public virtual int GetHashCode(double value)
            {
                double valueCopy;
                int initHash;
                valueCopy = value;
                initHash = valueCopy.GetHashCode();
                GC.KeepAlive(this);
                return initHash;
            }
        }


        /// <summary>
        /// ゾーン図形（開口を含まない領域）をキャッシュから作成する。
        /// </summary>
        private class CacheExceptOpeningArea
        {
            /// <summary>
            /// Holds the cached area together with the zone state it was computed from, so
            /// IsAreaValid can check that the zone still matches.
            /// </summary>
            private double area;
            private Point2DArray shape;
            private List<double> maxRadius;
            private OpeningList openingList;

            /// <summary>
            /// The area is stored with the plane-relative outline, a copy of the radius list, and a
            /// separate OpeningList filled by Copy. Later edits to the zone therefore do not change
            /// the snapshot. With no openings, the field stays null.
            /// </summary>
            public CacheExceptOpeningArea(double area, Zone zone)
            {
                this.area = area;
                this.shape = GetRelativeShape(zone);
                this.maxRadius = new List<double>(zone.primitive.MaxRadius);
                if (zone.openingList != null)
                {
                    OpeningList list = new OpeningList();
                    this.openingList = list;
                    list.Copy(zone.openingList);
                }
                GC.KeepAlive(this);
            }

            public double Area
            {
                get
                {
                    return area;
                }
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool IsAreaValid(Zone zone)
            {
                // The cached area stays valid only when the relative outline, the radii (within
                // tolerance) and the opening shapes all still match. Position and orientation
                // count only through the relative outline.
                if (this.shape.IsNear(GetRelativeShape(zone)) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                ValleLia.Primitives.Zone z = zone.primitive;
                if (this.maxRadius.SequenceEqual(z.MaxRadius, new DoubleComparer()) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (OpeningList.IsNearShape(this.openingList, zone.openingList) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Builds a Polyface from the zone's base point, normal, vector and edge points, and
            /// returns its Vertexs as the outline in the zone's own frame.
            /// </summary>
            private Point2DArray GetRelativeShape(Zone zone)
            {
                var temp = new Polyface();
                temp.Point = zone.BasePoint;
                temp.Normal = zone.Normal;
                temp.Vector = zone.Vector;
                temp.SetPoints(zone.primitive.GetEdgePoints());
                var result = temp.Vertexs;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// ゾーン図形の開口ポリフェイスをキャッシュから作成する。
        /// </summary>
        private class CacheOpeningPolyface
        {
            private List<Polyface> list;
            private Point2DArray shape;
            private List<double> maxRadius;
            private ValleLia.Math.Point basePoint;
            private ValleLia.Math.Point normal;
            private ValleLia.Math.Point vector;
            private OpeningList openingList;
            private int divideCount;
            private DivideSetting divideSetting;

            /// <summary>
            /// The polyface list is kept by reference, while GetCache hands out clones. Unlike the
            /// area cache, this cache stores the raw vertexes along with base point, normal and
            /// vector, and checks each of them.
            /// </summary>
            public CacheOpeningPolyface(List<Polyface> list, Zone zone, int divideCount, DivideSetting divideSetting)
            {
                this.list = list;
                this.shape = zone.primitive.Vertexs.Clone();
                this.maxRadius = new List<double>(zone.primitive.MaxRadius);
                this.basePoint = zone.BasePoint;
                this.normal = zone.Normal;
                this.vector = zone.Vector;
                if (zone.openingList != null)
                {
                    OpeningList openingsCopy = new OpeningList();
                    this.openingList = openingsCopy;
                    openingsCopy.Copy(zone.openingList);
                }
                this.divideCount = divideCount;
                // A null divide setting stays null; DivideSetting.IsEquals compares it with the
                // caller's setting.
                if (divideSetting != null)
                {
                    this.divideSetting = divideSetting.Clone();
                }
                GC.KeepAlive(this);
            }

            public List<Polyface> GetCache()
            {
                // Each polyface is cloned, so callers cannot change the cached list.
                List<Polyface> list = new List<Polyface>();
                foreach (Polyface item in this.list)
                {
                    list.Add(item.Clone());
                }

                GC.KeepAlive(this);
                return list;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool IsAvailable(Zone zone, int divideCount, DivideSetting divideSetting)
            {
                // Any mismatch in shape, radii, base point, normal, vector, openings, divide count
                // or divide setting makes the cache unusable.
                if (this.shape.IsNear(zone.primitive.Vertexs) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                ValleLia.Primitives.Zone z = zone.primitive;
                if (this.maxRadius.SequenceEqual(z.MaxRadius, new DoubleComparer()) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                ValleLia.Math.Point point = zone.BasePoint;
                if (this.basePoint.IsNear(point) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                ValleLia.Math.Point point2 = zone.Normal;
                if (this.normal.IsNear(point2) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                ValleLia.Math.Point point3 = zone.Vector;
                if (this.vector.IsNear(point3) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (OpeningList.IsNearShape(this.openingList, zone.openingList) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // The divide count must match exactly, with no tolerance.
                if (this.divideCount != divideCount)
                {
                    return false;
                }

                if (DivideSetting.IsEquals(this.divideSetting, divideSetting) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                return true;
            }
        }

        #endregion ゾーン区画／ゾーン図形／スモークゾーン区画／スモーク図形／スペース領域 キャッシュ
    }
}
