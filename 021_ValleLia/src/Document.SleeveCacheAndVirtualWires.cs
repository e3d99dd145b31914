/*
 * Builds and clears caches that sleeve and fire-compartment entities use, gathered from the host
 * database and then from every external reference database. Each cache argument is built lazily,
 * shared by all entities until the matching Clear method sets it back to null, so Clear must run
 * before the next Create or Update if the drawing has changed. The file also forwards entity tree
 * queries to the entity tree panel. It derives virtual electric wire lengths, pass points, route
 * lines and end points from the raw point list that GetVirtualElectricWirePoints returns. Most
 * methods call GC.KeepAlive(this) so the document stays reachable until that point of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia
{
    public partial class Document : ValleLia.Databases.Document
    {
        /// <summary>
        /// スリーブ作成用業務キャッシュを作成する
        /// </summary>
        public override void CreateCacheSleevePurposeDatas()
        {
            // スリーブ作成用目的を作成する
            if (sleeveCreatePurposeDataArg == null)
                sleeveCreatePurposeDataArg = this.CreateSleeveCreatePurposeDataArg();

            // Because the arg is only built while null, a second call reuses the one built by the
            // first until ClearCacheSleevePurposeDatas resets it. Sleeves in the host database and
            // then sleeves in each external reference database all receive this same instance.
            foreach (ISleeve sleeve in this.database.get_Entities(typeof(ISleeve)))
                sleeve.CreateCachePurposeData(sleeveCreatePurposeDataArg);
            foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                foreach (ISleeve sleeve in item.Database.get_Entities(typeof(ISleeve)))
                    sleeve.CreateCachePurposeData(sleeveCreatePurposeDataArg);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// スリーブ作成用業務キャッシュをクリアする
        /// </summary>
        public override void ClearCacheSleevePurposeDatas()
        {
            // Nulling the arg makes the next CreateCacheSleevePurposeDatas rebuild it from the
            // current containers instead of reusing the route items gathered earlier.
            this.sleeveCreatePurposeDataArg = null;

            foreach (ISleeve sleeve in this.database.get_Entities(typeof(ISleeve)))
                sleeve.ClearCachePurposeData();
            foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                foreach (ISleeve sleeve in item.Database.get_Entities(typeof(ISleeve)))
                    sleeve.ClearCachePurposeData();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// スリーブ作成用目的引数を作成する
        /// </summary>
        /// <returns>スリーブ作成用目的引数</returns>
        public SleeveCreatePurposeDataArg CreateSleeveCreatePurposeDataArg()
        {
            // The arg holds one route item per container node that produces one. Nodes that return
            // null add nothing, so an empty drawing yields an arg with no route items rather than
            // null.
            SleeveCreatePurposeDataArg arg = new SleeveCreatePurposeDataArg();
            foreach (var container in this.database.get_Entities(typeof(ValleLia.Entities.Facility.Container)))
            {
                foreach (ContainerNode node in (container as ValleLia.Entities.Facility.Container).GetAllNodes())
                {
                    // Host-database nodes are given this.database, so each node builds its route
                    // item against the database that contains it.
                    SleeveCreatePurposeDataArg.RouteItem routeItem = node.CreateSleeveCreatePurposeData(this.database);
                    if (routeItem != null)
                        arg.AddRouteItem(routeItem);
                }
            }

            foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                foreach (var container in item.Database.get_Entities(typeof(ValleLia.Entities.Facility.Container)))
                {
                    foreach (ContainerNode node in (container as ValleLia.Entities.Facility.Container).GetAllNodes())
                    {
                        // External nodes are given their own item.Database, not the host database,
                        // keeping their route items tied to the external reference they came from.
                        SleeveCreatePurposeDataArg.RouteItem routeItem = node.CreateSleeveCreatePurposeData(item.Database);
                        if (routeItem != null)
                            arg.AddRouteItem(routeItem);
                    }
                }
            }

            GC.KeepAlive(this);

            return arg;
        }

        /// <summary>
        /// 防火区画貫通情報を更新する
        /// </summary>
        /// <param name="entity">防火区画貫通情報を挿入するエンティティー</param>
        public override void UpdateFireCompartmentPenetrationInfo(DbEntity entity)
        {
            // Only FireCompartmentParts entities are updated; any other entity type is ignored
            // without building the args.
            if (entity is ValleLia.Entities.Architecture.FireCompartmentParts fireCompartment)
            {
                // This lazy build is shared with the parameterless overload, so both update paths
                // use one args object until ClearFireCompartmentPenetrationInfo sets it to null.
                if (this.fireCompartmentPenetrationArgs == null)
                {
                    this.fireCompartmentPenetrationArgs = this.CreateFireCompartmentPenetrationArgs();
                }

                fireCompartment.UpdateFireCompartmentPenetrationInfo(this.fireCompartmentPenetrationArgs);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 防火区画貫通情報を更新する
        /// </summary>
        public override void UpdateFireCompartmentPenetrationInfo()
        {
            if (this.fireCompartmentPenetrationArgs == null)
            {
                this.fireCompartmentPenetrationArgs = this.CreateFireCompartmentPenetrationArgs();
            }

            // Every FireCompartmentParts in the host database is updated first, then those in each
            // external reference database, all against the same args.
            foreach (ValleLia.Entities.Architecture.FireCompartmentParts fireCompartment in this.database.get_Entities(typeof(ValleLia.Entities.Architecture.FireCompartmentParts)))
            {
                fireCompartment.UpdateFireCompartmentPenetrationInfo(this.fireCompartmentPenetrationArgs);
            }

            foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                foreach (var container in item.Database.get_Entities(typeof(ValleLia.Entities.Architecture.FireCompartmentParts)))
                {
                    (container as ValleLia.Entities.Architecture.FireCompartmentParts).UpdateFireCompartmentPenetrationInfo(this.fireCompartmentPenetrationArgs);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 防火区画貫通情報をクリアする
        /// </summary>
        public override void ClearFireCompartmentPenetrationInfo()
        {
            // The args are dropped before the entities are cleared, so the next update rebuilds
            // them from the current compartments and routes.
            this.fireCompartmentPenetrationArgs = null;

            foreach (ValleLia.Entities.Architecture.FireCompartmentParts fireCompartment in this.database.get_Entities(typeof(ValleLia.Entities.Architecture.FireCompartmentParts)))
            {
                fireCompartment.ClearFireCompartmentPenetrationInfo();
            }

            foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                foreach (var container in item.Database.get_Entities(typeof(ValleLia.Entities.Architecture.FireCompartmentParts)))
                {
                    (container as ValleLia.Entities.Architecture.FireCompartmentParts).ClearFireCompartmentPenetrationInfo();
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 防火区画貫通情報引数を作成する
        /// </summary>
        /// <returns>防火区画貫通情報引数を</returns>
        public FireCompartmentPenetrationArgs CreateFireCompartmentPenetrationArgs()
        {
            // The args collect three kinds of entities in this order: IFireCompartment,
            // IFireCompartmentArchitecture and IFireCompartmentRoute. The host database is scanned
            // first, then each external reference database in the same order.
            FireCompartmentPenetrationArgs arg = new FireCompartmentPenetrationArgs();
            foreach (IFireCompartment fireCompartment in this.database.get_Entities(typeof(IFireCompartment)))
            {
                arg.Add(fireCompartment);
            }

            foreach (IFireCompartmentArchitecture fireCompartmentArchitecture in this.database.get_Entities(typeof(IFireCompartmentArchitecture)))
            {
                arg.Add(fireCompartmentArchitecture);
            }

            foreach (IFireCompartmentRoute fireCompartmentRoute in this.database.get_Entities(typeof(IFireCompartmentRoute)))
            {
                arg.Add(fireCompartmentRoute);
            }

            foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                foreach (IFireCompartment fireCompartment in item.Database.get_Entities(typeof(IFireCompartment)))
                {
                    arg.Add(fireCompartment);
                }

                foreach (IFireCompartmentArchitecture fireCompartmentArchitecture in item.Database.get_Entities(typeof(IFireCompartmentArchitecture)))
                {
                    arg.Add(fireCompartmentArchitecture);
                }

                foreach (IFireCompartmentRoute fireCompartmentRoute in item.Database.get_Entities(typeof(IFireCompartmentRoute)))
                {
                    arg.Add(fireCompartmentRoute);
                }
            }

            GC.KeepAlive(this);

            return arg;
        }
        /// <summary>
        /// エンティティーツリーパネルで選択中の項目の種類名を取得する
        /// </summary>
        /// <returns>エンティティーツリーパネルで選択中の項目の種類名</returns>
        public override string GetEntityTreeSelectedKindName()
        {
            // Pure pass-through to the entity tree panel; the document adds nothing to the result.
            string kindName = this.EntityTreePanel.GetEntityTreeSelectedKindName();

            GC.KeepAlive(this);

            return kindName;
        }

        /// <summary>
        /// エンティティーのエンティティーツリーのフォルダパスを取得する
        /// </summary>
        /// <param name="externalID">外部参照ID</param>
        /// <param name="entityID">エンティティーID</param>
        /// <returns>エンティティーツリーのフォルダパス</returns>
        public override List<string> GetEntityTreeFolderPathByEntityID(int externalID, int entityID)
        {
            // Several checks run before the panel is asked for a path, and each failing one
            // returns null. They cover a missing tree setting, an entity not found, an entity
            // whose exact type is SingleLine (subclasses do not match the type comparison), a
            // CommonEntity outside model space, and a private-viewport entity while the setting
            // excludes those.
            EntityTreeSetting setting = this.EntityTreePanel.Settings.GetSelectSettingList();
            if (setting == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            // エンティティー取得
            DbEntity dbEntity = this.database.FindEntity((uint)externalID, (uint)entityID);
            if (dbEntity == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            // メモ図形の場合はファイパスは取得不可
            if (typeof(SingleLine) == dbEntity.GetType())
            {
                GC.KeepAlive(this);
                return null;
            }

            // CommonEntity gets both the model-space check and the private-viewport check. Any
            // other entity is only checked for a private viewport, and only when it is a Symbol.
            CommonEntity commonEntity = dbEntity as CommonEntity;
            if (commonEntity != null)
            {
                // ビューポイント(模型空間以外)はファイバスは取得不可
                if (commonEntity.IsModel == false)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // 個別ビューポートの場合は非表示にする。
                if (!setting.IncludePrivateViewportEntity && commonEntity.IsPrivateViewport)
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            else
            {
                // Non-CommonEntity, non-Symbol entities pass straight through to the panel
                // whatever this setting is.
                if (!setting.IncludePrivateViewportEntity)
                {
                    // 個別ビューポートの場合は非表示にする。
                    if (dbEntity is Symbol symbol && symbol.IsPrivateViewport)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
            }

            // エンティティーツリーのフォルダパスを取得
            List<string> path = this.EntityTreePanel.GetEntityTreeFolderPathByEntityID(externalID, entityID);

            GC.KeepAlive(this);

            return path;
        }

        /// <summary>
        /// エンティティーツリーパネルエンティティーのインデックスを取得する
        /// </summary>
        /// <returns>エンティティーツリーパネルのインデックス</returns>
        public override Dictionary<string, int> GetEntityTreeIndex()
        {
            Dictionary<string, int> index = this.EntityTreePanel.GetEntityTreeIndex();

            GC.KeepAlive(this);

            return index;
        }

        /// <summary>
        /// ケーブルの物理長を取得する
        /// </summary>
        /// <param name="externalID">外部参照ID</param>
        /// <param name="virtualWire">仮想配線</param>
        /// <param name="rightAngle">直角配線(true:直角配線、false:斜め配線)</param>
        /// <returns>ケーブルの物理長</returns>
        public override VirtualElectricWireLength GetVirtualElectricWireLength(uint externalID, IVirtualElectricWire virtualWire, bool rightAngle )
        {
            // externalID 0 means the host database. A non-zero ID is looked up among the external
            // references, and an unknown ID returns an empty length object without reading any
            // points.
            VirtualElectricWireLength electricWireLength = new VirtualElectricWireLength();
            Database database = this.Database;
            if (externalID != 0u)
            {
                ExternalReferenceDatabases.Item item = this.Database.ExternalReferenceDatabases.Find(externalID);
                if (item == null)
                {
                    GC.KeepAlive(this);

                    return electricWireLength;
                }

                database = item.Database;
            }

            // Each consecutive pair of these points becomes one length segment below, and the
            // wire's start and end entities are looked up in the same database the ID selected.
            PointArray routePoints = this.GetVirtualElectricWirePoints(externalID, virtualWire, true);

            //開始機器のシンボルを取得し、延長配線長の取得
            var startEntity = database.FindEntity(virtualWire.StartEntityKey) as FacilityEntity;

            //終了機器のシンボルを取得し、延長配線長の取得
            var endEntity = database.FindEntity(virtualWire.EndEntityKey) as FacilityEntity;

            //出力ポイント数
            int size = routePoints.Count - 2;

            // size is Count - 2, so the loop runs once per consecutive pair. With 4 points, size =
            // 2 and the segments are (0,1), (1,2) and (2,3). With fewer than 2 points, size is
            // negative and no segment is added.
            for (int i = 0; i <= size; i++)
            {
                // Extra length goes only to the first segment (start entity's ElExtraLength) and
                // the last segment (end entity's ElExtraLength plus virtualWire.ExtraLength). With
                // 2 points, size is 0, so both branches hit segment 0 and all three extras are
                // added together.
                double extralength = 0.0;

                //最初の部分
                if (i == 0)
                {
                    //延長配線長
                    string strighconnectextralength = null;
                    // The parameter is read only when the entity exists and GetParameter reports
                    // success; otherwise the start extra stays 0.0.
                    if (startEntity != null && startEntity.GetParameter("ElExtraLength", ref strighconnectextralength))
                    {
                        extralength = StringConvert.ToDouble(strighconnectextralength) + 0.0;
                    }
                }

                //最後の部分
                if (i == size)
                {
                    //延長配線長
                    string strighconnectextralength = null;
                    // The end extra is added onto whatever the first-segment branch already
                    // stored, which matters only when the first and last segment are the same.
                    if (endEntity != null && endEntity.GetParameter("ElExtraLength", ref strighconnectextralength))
                    {
                        extralength = StringConvert.ToDouble(strighconnectextralength) + extralength;
                    }

                    //延長配線長
                    extralength = virtualWire.ExtraLength + extralength;
                }
                // Segments with an even index are flagged right-angle only when rightAngle is
                // requested. With 4 points, segments 0 and 2 are flagged and segment 1 is not.
                byte isRightAngle = 0;
                if (rightAngle && (i & 1) == 0)
                {
                    isRightAngle = 1;
                }

                //ルートの始点
                var endpoint = routePoints[i + 1];
                var staratpoint = routePoints[i];

                //仮想配線長と端末延長配線長
                electricWireLength.Add(staratpoint, endpoint, extralength, (isRightAngle != 0));
            }

            GC.KeepAlive(this);

            return electricWireLength;
        }
        /// <summary>
        /// The raw points are expanded into pass points: even-indexed points are copied as is, and
        /// before each odd-indexed point corner points are inserted so the route moves along axes.
        /// </summary>
        public override PointArray GetVirtualElectricWirePassPoints(uint externalID, IVirtualElectricWire virtualWire, bool rightAngle, bool removeNearPoint)
        {
            var tmpPoints = this.GetVirtualElectricWirePoints(externalID, virtualWire, true);

            // With zero or one point there is nothing to expand, so the raw list itself is
            // returned.
            if (tmpPoints.Count <= 1)
            {
                GC.KeepAlive(this);
                return tmpPoints;
            }

            PointArray retPoints = new PointArray();

            Point firstPoint = tmpPoints[0];
            retPoints.Add(firstPoint);

            for (int i = 1; i < tmpPoints.Count; i++)
            {
                Point prevPoint = tmpPoints[i - 1];
                Point currentPoint = tmpPoints[i];

                // Even-indexed points are kept without inserting corners before them, so the
                // segment arriving at them runs directly from the previous point.
                if ((i % 2) == 0) // 偶数なら
                {
                    retPoints.Add(currentPoint);
                }
                else if (i == 1) // 1番目なら
                {
                    // For the first leg, Z changes first at the previous point's X and Y. Example:
                    // P0(0,0,0) to P1(10,5,3) with rightAngle gives (0,0,3), (10,0,3) and
                    // (10,5,3). Without rightAngle it gives (0,0,3) and then (10,5,3).
                    double z = currentPoint.Z;
                    double y = prevPoint.Y;

                    retPoints.Add(new Point(prevPoint.X, y, z));
                    if (rightAngle == true)
                    {
                        retPoints.Add(new Point(currentPoint.X, y, z));
                    }

                    retPoints.Add(currentPoint);
                }
                else
                {
                    // Later odd legs move X first, then Y, both at the previous Z, and only then
                    // reach the current point. From (10,5,3) to (20,8,3) this adds (20,5,3),
                    // (20,8,3) and (20,8,3).
                    if (rightAngle == true)
                    {
                        retPoints.Add(new Point(currentPoint.X, prevPoint.Y, prevPoint.Z));
                    }

                    retPoints.Add(new Point(currentPoint.X, currentPoint.Y, prevPoint.Z));
                    retPoints.Add(currentPoint);
                }
            }

            // The corners above coincide with their neighbours whenever a coordinate does not
            // change, as in the example with equal Z. removeNearPoint lets the caller request
            // RemoveNearPoint on the result.
            if (removeNearPoint)
            {
                retPoints.RemoveNearPoint(false);
            }

            GC.KeepAlive(this);

            return retPoints;
        }

        /// <summary>
        /// Route lines are taken from odd-to-even pairs of the raw points, so point 0 is never a
        /// line start.
        /// </summary>
        public override Line[] GetVirtualElectricWireRouteLines(uint externalID, IVirtualElectricWire virtualWire, bool revise)
        {
            PointArray tmpPoints = this.GetVirtualElectricWirePoints(externalID, virtualWire, true);
            // At least 4 points are needed to form one line; anything shorter returns an empty
            // array, not null.
            if (tmpPoints.Count <= 3)
            {
                GC.KeepAlive(this);
                return new Line[0];
            }

            // Count / 2 - 1 lines are built. With 6 points that is 2, and it must equal RouteCount
            // / 2, so RouteCount 4 or 5 passes; any mismatch returns an empty array.
            int numberOfLines = tmpPoints.Count / 2 - 1;

            if (numberOfLines != (virtualWire.RouteCount / 2))
            {
                GC.KeepAlive(this);
                return new Line[0];
            }

            Line[] lines = new Line[numberOfLines];
            int lineIndex = 0;
            // Starting at index 1 and stepping by 2 pairs points (1,2), (3,4) and so on. With 6
            // points, point 5 is never used.
            int index = 1;

            while (lineIndex < lines.Length)
            {
                Point endPoint = tmpPoints[index + 1];
                Point startPoint = tmpPoints[index];
                lines[lineIndex] = new Line(startPoint, endPoint);
                lineIndex++;
                index += 2;
            }

            GC.KeepAlive(this);

            return lines;
        }

        /// <summary>
        /// 仮想配線の仮想配線始点（ルートの始点）を取得する
        /// </summary>
        /// <param name="externalID">外部参照ID</param>
        /// <param name="virtualWire">仮想配線</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool TryGetVirtualElectricWireStartPoint(uint externalID, IVirtualElectricWire virtualWire, ref Point p)
        {
            // Start and end share one helper; true selects the start edge and false selects the
            // end edge.
            return this.TryGetVirtualElectricWireEdgePoint(externalID, virtualWire, true, ref p);
        }

        /// <summary>
        /// 配線の仮想配線始点（ルートの始点）を取得する
        /// </summary>
        /// <param name="externalID">外部参照ID</param>
        /// <param name="virtualWire">仮想配線</param>
        /// <returns>配線始点</returns>
        public override Point GetVirtualElectricWireStartPoint(uint externalID, IVirtualElectricWire virtualWire)
        {
            Point p = default(Point);
            // On success the point is returned at once. On failure Point.Empty is returned, so
            // callers that cannot tell the two apart should use the Try variant.
            if (this.TryGetVirtualElectricWireStartPoint(externalID, virtualWire, ref p))
            {
                return p;
            }

            Point point1 = Point.Empty;

            GC.KeepAlive(this);

            return point1;
        }

        /// <summary>
        /// 仮想配線の仮想配線終点（ルートの終点）を取得する
        /// </summary>
        /// <param name="externalID">外部参照ID</param>
        /// <param name="virtualWire">仮想配線</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool TryGetVirtualElectricWireEndPoint(uint externalID, IVirtualElectricWire virtualWire, ref Point p)
        {
            return this.TryGetVirtualElectricWireEdgePoint(externalID, virtualWire, false, ref p);
        }

        /// <summary>
        /// 配線の仮想配線終点（ルートの終点）を取得する
        /// </summary>
        /// <param name="externalID">外部参照ID</param>
        /// <param name="virtualWire">仮想配線</param>
        /// <returns>配線終点</returns>
        public override Point GetVirtualElectricWireEndPoint(uint externalID, IVirtualElectricWire virtualWire)
        {
            Point p = default(Point);
            // Same fallback as the start point: Point.Empty is returned when the end edge cannot
            // be resolved.
            if (this.TryGetVirtualElectricWireEndPoint(externalID, virtualWire, ref p))
            {
                return p;
            }

            Point point1 = Point.Empty;

            GC.KeepAlive(this);

            return point1;
        }

        /// <summary>
        /// 図形に応じて書式文字列を変換する。
        /// </summary>
        /// <param name="dbEntity">図形</param>
        /// <param name="format">書式文字列</param>
        /// <returns>変換後の書式文字列</returns>
        public override string ModifyStringFormatToEntityavailable(DbEntity dbEntity, string format)
        {
            // Delegates to RouteInfomationText; the document contributes nothing but the call.
            string result = RouteInfomationText.ModifyStringFormatToEntityavailable(dbEntity, format);

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// 相対基準階情報を取得する。
        /// </summary>
        /// <param name="dbEntity">図形</param>
        /// <param name="info">プロパティー情報</param>
        /// <param name="parameterType">パラメーター種別(同時に基準階からのオフセットもそえられたもの)</param>
        /// <param name="value">情報格納用文字列(相対基準階情報に置き換えられる)</param>
        /// <returns>相対基準階情報を取得できたら真</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool TryGetValueByRelativeBaseFloor(DbEntity dbEntity, PropertyInfo info, ref string parameterType, ref string value)
        {
            // parameterType is passed by ref, so this call can change it before it is used below.
            // That value is then passed both to the floor-name lookup and to GetPropertyText as
            // the parameter.
            int baseOffset = RouteInfomationText.GetHeightBaseOffset(ref parameterType);

            // Only properties with base floor enabled are handled. For them, floor-name properties
            // get the floor name directly, and other properties get a height corrected by relative
            // floor.
            if (info.EnabaleBaseFloor == true)
            {
                if (RouteInfomationText.IsEnableBaseFloorPropertyName(info.ParameterName) == true)
                {
                    value = RouteInfomationText.GetBaseFloorNameByRelativeBase(dbEntity, info, parameterType, baseOffset);
                    GC.KeepAlive(this);
                    return true;
                }
                else
                {
                    string parameter;
                    string parameterName = info.ParameterName;
                    double height = 0.0;
                    double heightOffset = 0.0;
                    string relativeBelong = "";
                    // The corrected height is formatted through GetPropertyText using
                    // height.ToString(). When the correction fails, control falls through to the
                    // false return.
                    if (RouteInfomationText.TryGetCorrectedHeightByRelativeFloor(this.Database, dbEntity, parameterName, baseOffset, relativeBelong, ref height, ref heightOffset))
                    {
                        parameter = parameterType;
                        value = this.Database.GetPropertyText(info, parameter, height.ToString());
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            // Every false path leaves value as the caller passed it, because value is assigned
            // only on the two true paths.
            return false;
        }
    }
}
