/*
 * Manages the openings (holes) cut into a zone's face and the data derived from them. Openings are
 * kept in openingList as 2D points in the zone plane defined by BasePoint, Normal and Vector, and
 * are mapped to and from 3D through Polyface objects built on that plane. The area without
 * openings and the cut polyfaces are cached in cacheExceptOpeningArea and cacheOpeningPolyface,
 * and each cache is dropped when its validity check fails. Editing methods call Backup() before
 * they change openingList and UpdateSimpleRange() after. Validation checks each opening against
 * the outline and against the other openings. Search points and ridgelines are built for the lower
 * face and for an upper face offset by Normal * Depth.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using static ValleLia.Math.Calc;
using Document = ValleLia.Drawing.Document;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// ゾーン
    /// </summary>
    public partial class Zone : CommonEntity
        , IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis
        , IDeleteRange, IBaseFloorName, IRouteInfomation
        , IZone
        , IOpeningEdit
    {
        /// <summary>
        /// 部屋仕様書のプロパティを設定します。
        /// </summary>
        /// <param name="roomName">部屋仕様書の識別名</param>
        /// <param name="value">新しい値</param>
        /// <returns>成功した場合にはtrue、さもなければfalse</returns>
        bool SetRoomSpecificationProperty(string roomName, string value)
        {
            // roomName carries both a category part and a name part. The category selects a
            // setting, and a missing setting ends the call with false before the name part is
            // used.
            string categoryName = RoomSpecificationProperties.ToCategory(roomName);
            RoomSpecificationSetting setting = Database.RoomSpecificationSettings.GetSetting(categoryName);
            if (setting == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The name part picks the item inside the category's setting, and an unknown item also
            // gives false.
            string nameName = RoomSpecificationProperties.ToName(roomName);
            RoomSpecificationItem item = setting.GetItem(nameName);
            if (item == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // An item whose Value is empty has no parameter behind it, so the value is stored in
            // the document instead. Otherwise item.Value is the name of a parameter on this zone,
            // and that parameter is set through SetParameter.
            if (string.IsNullOrEmpty(item.Value))
            {
                // The key joins category, floor, zone and item name with the U+001F unit
                // separator, so category "A", floor "B", zone "C" and name "D" give
                // "RoomSpecification_A␟B␟C␟D" (␟ being that character). Two zones on different
                // floors or with different names get different keys.
                string key = "RoomSpecification_" + string.Join("\u001F",
                    new string[] { categoryName, BaseFloorName, ZoneName, nameName });
                // Database.Document is cast to the Drawing.Document alias, which is the type whose
                // SetRoomSpecificationProperty holds these document-level values.
                bool savedToDocument = ((Document)Database.Document).SetRoomSpecificationProperty(key, value);
                GC.KeepAlive(this);
                return savedToDocument;
            }
            else
            {
                bool savedToParameter = SetParameter(item.Value, value);
                GC.KeepAlive(this);
                return savedToParameter;
            }
        }

        /// <summary>
        /// 回転マトリックスを0～360°の回転角に変更します。
        /// </summary>
        /// <param name="mat">回転角を求める回転マトリックス</param>
        /// <returns>0～360°に直した回転角</returns>
        double ToAngle(Matrix mat)
        {
            // The X unit vector is transformed by mat to get the matrix's rotated X direction.
            // That direction is then projected onto the zone plane, so only the in-plane rotation
            // is measured.
            Math.Point n = Math.Point.XVector * mat;
            Math.Point n2 = Normal;
            Math.Point zero = Math.Point.Empty;
            // The plane passes through the origin because n and Vector are directions, not
            // positions. Projecting through it removes any component along Normal.
            Plane p = new Plane(zero, n2);
            Math.Point m = p.Project(n);
            Math.Point n3 = Vector;
            // GetAngle measures, within the plane, the angle from the zone's Vector to the
            // projected X direction. Revise360 then brings the result into the 0–360° range stated
            // in the summary.
            double l = p.GetAngle(n3, m);
            double a = Angle.Revise360(l);
            // GC.KeepAlive keeps this zone reachable until the result has been produced. The same
            // call ends most methods in this class.
            GC.KeepAlive(this);
            return a;
        }

        /// <summary>
        /// 開口を除く面積を取得します。
        /// </summary>
        /// <returns>開口を除く面積</returns>
        double GetAreaExceptOpening(DivideSetting divideSetting)
        {
            // キャッシュが無効な場合にはキャッシュを破棄します。
            if (cacheExceptOpeningArea != null)
            {
                // IsAreaValid only receives this zone, not divideSetting. A cached area that it
                // accepts is therefore returned even when a later call passes a different divide
                // setting.
                if (!cacheExceptOpeningArea.IsAreaValid(this))
                {
                    cacheExceptOpeningArea = null;
                }
            }

            // キャッシュが存在しない場合
            if (cacheExceptOpeningArea == null)
            {
                // 三角形分割による面積計算
                CalcArea calcArea = new CalcTriangulationArea();
                // The area calculator is built as a chain of wrappers. Triangulation is the base,
                // opening removal wraps it, and arc correction wraps the result, so each stage
                // receives the previous calculator.
                if (this.openingList != null)
                {
                    // 開口内部を除く
                    CalcAreaReviseExceptOpening ra1 = new CalcAreaReviseExceptOpening(calcArea);
                    // The zone's openings are copied into the reviser's own OpeningList rather
                    // than handed over as a reference.
                    ra1.OpeningList.Copy(this.openingList);
                    calcArea = ra1;
                }

                // Arc correction is added only when the outline primitive has arcs. The arcs come
                // from GetEdgeArcList, which pairs each rounded vertex with its neighbours.
                if (primitive.HasArc)
                {
                    // 辺の曲線分を加味して面積を補正する
                    List<Math.Arc> arcList = GetEdgeArcList();
                    CalcAreaReviseEdgeArc calcAreaReviseEdgeArc = new CalcAreaReviseEdgeArc(calcArea);
                    calcAreaReviseEdgeArc.ArcList.AddRange(arcList);
                    calcArea = calcAreaReviseEdgeArc;
                }

                // 面積を求める
                double area = calcArea.GetArea(GetOpeningPolyface(divideSetting));

                // キャッシュを保存する
                cacheExceptOpeningArea = new CacheExceptOpeningArea(area, this);
            }

            // 面積をキャッシュより取得
            double a = cacheExceptOpeningArea.Area;
            GC.KeepAlive(this);
            return a;
        }

        /// <summary>
        /// 開口を除く面積を取得します。
        /// </summary>
        /// <param name="drawingSurface">描画ビューポート</param>
        /// <returns>開口を除く面積</returns>
        double GetAreaExceptOpening(IDrawingSurface drawingSurface)
        {
            // The default divide setting is cloned so that the shading level and scale change
            // below do not alter the shared default. Level 0 of the shading settings is then
            // applied to the clone.
            DivideSetting divideSetting = Calc.DefaultDivideSetting.Clone();
            ValleLia.Tools.ShadingSettings.SetDivideSetting(0, divideSetting);
            // With a drawing surface, the tolerance shrinks as the view scale grows: an Epsilon of
            // 0.5 at TransformScale 2 becomes 0.25. With no surface, the prepared clone is
            // discarded and the application's shading DivideSetting is used as it stands.
            if (drawingSurface != null)
            {
                divideSetting.Epsilon /= drawingSurface.TransformScale;
            }
            else
            {
                divideSetting = Application.ShadingSettings.DivideSetting;
            }
            GC.KeepAlive(this);
            return GetAreaExceptOpening(divideSetting);
        }

        /// <summary>
        /// 開口を含むポリフェイスを取得します。
        /// </summary>
        /// <returns>ポリフェイス</returns>
        List<Polyface> GetOpeningPolyface(int divideCount, DivideSetting divideSetting)
        {
            // キャッシュが無効な場合にはキャッシュを破棄します。
            if (cacheOpeningPolyface != null)
            {
                // The cached polyfaces are reused only when IsAvailable accepts this zone together
                // with the same divideCount and divideSetting.
                if (!cacheOpeningPolyface.IsAvailable(this, divideCount, divideSetting))
                {
                    cacheOpeningPolyface = null;
                }
            }

            // キャッシュが存在しない場合
            if (cacheOpeningPolyface == null)
            {
                PointArray parray;
                // A positive divideCount takes precedence, and divideSetting is then not
                // consulted. This is how the divideCount-only overload can pass null for it. With
                // a count of 0 or less, the setting decides how curves are divided.
                if (divideCount > 0)
                {
                    // 分割数があるのか
                    parray = primitive.GetPoints((IDrawingSurface)null, divideCount);
                }
                else
                {
                    // 分割設定によって分割数を決定するのか
                    parray = primitive.GetPoints(divideSetting, (IDrawingSurface)null);
                }

                // The outline polyface is placed on the zone plane so that its 2D vertices share
                // the coordinate frame of the stored opening points.
                Polyface polyface = new Polyface();
                polyface.Point = BasePoint;
                polyface.Normal = Normal;
                polyface.Vector = Vector;
                polyface.SetPoints(parray);

                Point2DArrayArray openingArray = new Point2DArrayArray();
                if (this.openingList != null)
                {
                    // Each opening is divided the same way as the outline, by count or by setting,
                    // and is taken in clockwise order before being collected.
                    for (int i = 0; i < this.openingList.Count(); i++)
                    {
                        Point2DArray epa;
                        if (divideCount > 0)
                        {
                            epa = this.openingList[i].GetClockwisePoints(divideCount);
                        }
                        else
                        {
                            epa = this.openingList[i].GetClockwisePoints(divideSetting);
                        }
                        openingArray.Add(epa);
                    }
                }

                List<Polyface> plist = new List<Polyface>();
                // With at least one opening, Polyface.Opening cuts the openings out of the outline
                // and may return several polyfaces. With none, the result is the single uncut
                // outline.
                if (openingArray.Count > 0)
                {
                    plist = polyface.Opening(openingArray, (List<int>)null);
                }
                else
                {
                    plist.Add(polyface);
                }

                // The new cache records the parameters it was built with, and the IsAvailable
                // check above compares against them.
                cacheOpeningPolyface = new CacheOpeningPolyface(plist, this, divideCount, divideSetting);
            }

            // キャッシュからポリフェースを取得
            List<Polyface> result = cacheOpeningPolyface.GetCache();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 開口を含むポリフェイスを取得します。
        /// </summary>
        /// <returns>ポリフェイス</returns>
        List<Polyface> GetOpeningPolyface(int divideCount)
            => GetOpeningPolyface(divideCount, null);

        /// <summary>
        /// 開口を含むポリフェイスを取得します。
        /// </summary>
        /// <returns>ポリフェイス</returns>
        List<Polyface> GetOpeningPolyface(DivideSetting divideSetting)
            => GetOpeningPolyface(0, divideSetting);

        /// <summary>
        /// 辺の曲線分を加味して面積を補正する為の EdgeArc リストを取得します。
        /// </summary>
        /// <returns>EdgeArcリスト</returns>
        List<Math.Arc> GetEdgeArcList()
        {
            #region 面積算出用のポリフェースを生成する
            // The outline's edge points are mapped into the zone plane so that each vertex has 2D
            // coordinates to build arcs from.
            PointArray parray = primitive.GetEdgePoints();
            Polyface polyface = new Polyface();
            polyface.Point = BasePoint;
            polyface.Normal = Normal;
            polyface.Vector = Vector;
            polyface.SetPoints(parray);
            #endregion

            #region 曲線の半径リストの取得と、必要なら順序を反転
            List<double> displayRadiusList = primitive.GetDisplayRadiusList();
            // Radii are listed per vertex in the primitive's point order. If the XY winding of the
            // 3D points differs from the winding of the 2D vertices, the list is reversed so that
            // entry i matches vertex i. The list needs at least as many entries as there are
            // vertices.
            if (parray.IsClockwiseXY() != polyface.Vertexs.IsClockwise())
            {
                displayRadiusList.Reverse();
            }
            #endregion

            List<Math.Arc> result = new List<Math.Arc>();
            for (int i = 0; i < polyface.Vertexs.Count; i++)
            {
                // A radius of zero marks a sharp corner, and only non-zero radii produce an arc.
                if (displayRadiusList[i] != 0)
                {
                    // 曲線ノードが存在
                    int si, ei;
                    // Neighbour indices wrap around the closed outline. With 4 vertices, i = 0
                    // uses vertices 3 and 1 as neighbours, and i = 3 uses vertices 2 and 0.
                    if (i != 0) si = i - 1; else si = polyface.Vertexs.Count - 1;
                    if (i != polyface.Vertexs.Count - 1) ei = i + 1; else ei = 0;

                    // ３点と半径から、曲線の中心角を求める
                    Math.Arc arc = new Math.Arc();
                    // The Point2D vertices are converted to Math.Point through their implicit
                    // conversion before being passed to SetArc.
                    Math.Point ep = polyface.Vertexs[ei].op_Implicit();
                    Math.Point ap = polyface.Vertexs[i].op_Implicit();
                    Math.Point sp = polyface.Vertexs[si].op_Implicit();
                    // The arc is fitted to the previous, current and next vertex and the radius.
                    // When SetArc reports failure, that vertex is skipped without an error.
                    if (arc.SetArc(sp, ap, ep, displayRadiusList[i]))
                    {
                        result.Add(arc);
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 開口の個数を取得します
        /// </summary>
        /// <returns>開口の個数</returns>
        int GetOpeningCount()
        {
            // A zone that has never had an opening keeps openingList null, which counts as zero
            // openings.
            if (openingList != null)
            {
                int a = openingList.Count();
                GC.KeepAlive(this);
                return a;
            }
            else
            {
                GC.KeepAlive(this);
                return 0;
            }
        }

        /// <summary>
        /// 開口のインデックスが有効かを示します
        /// </summary>
        /// <param name="index">開口のインデックス</param>
        /// <returns>開口のインデックスが有効ならtrue、さもなければfalse</returns>
        bool IsOpeningIndexInRange(int index)
        {
            // An index is valid only if a list exists and 0 ≤ index < Count. With 3 openings, 0 to
            // 2 pass, while -1 and 3 fail.
            if (openingList != null && index >= 0 && index < openingList.Count())
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 開口の辺を構成する点列を取得します
        /// </summary>
        /// <param name="index">開口のインデックス</param>
        /// <param name="basePoint">ゾーンベースの基点</param>
        /// <returns>開口の辺を構成する点列</returns>
        PointArray GetOpeningEdgePoints(int index, Math.Point basePoint)
        {
            if (IsOpeningIndexInRange(index))
            {
                // The stored 2D points are mapped to 3D against the basePoint argument rather than
                // this.BasePoint. RestoreOpeningsStatus relies on this to recover positions
                // relative to an earlier base point.
                Polyface polyface = new Polyface();
                polyface.Point = basePoint;
                polyface.Normal = Normal;
                polyface.Vector = Vector;
                polyface.Vertexs.Copy(openingList.GetOpeningPoints2D(index));
                PointArray a = polyface.GetPoints();
                GC.KeepAlive(this);
                return a;
            }
            else
            {
                // An index out of range yields an empty PointArray instead of throwing.
                GC.KeepAlive(this);
                return new PointArray();
            }
        }

        /// <summary>
        /// 開口が円ならば円データを取得します
        /// </summary>
        /// <param name="index">開口のインデックス</param>
        /// <param name="basePoint">ゾーンベースの基点</param>
        /// <param name="circle">戻り値： 開口の円データ</param>
        /// <returns>戻り値； 開口は円ならば true、さもなければ false</returns>
        bool TryGetOpeningCircle(int index, Math.Point basePoint, ref Math.Circle circle)
        {
            // The radius and orientation come from the opening list. The centre is then replaced
            // by the first point mapped against basePoint, so it follows the base point the caller
            // supplies. When the opening is not a circle, circle is left as passed in.
            if (openingList != null && openingList.IsCircle(index))
            {
                circle = openingList.GetOpeningCircle(index, this.Vector, this.Normal);
                Math.Point center = GetOpeningEdgePoints(index, basePoint)[0];
                circle.Center = center;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 開口を追加します
        /// </summary>
        /// <param name="center">開口の円の中心</param>
        /// <param name="radius">開口の円の半径</param>
        void AddOpening(Math.Point center, double radius)
        {
            // Backup runs before the list may be created. A null placeholder is then appended so
            // that index Count-1 exists and UpdateOpeningPoints accepts it; that call fills the
            // entry and runs Backup again.
            Backup();
            if (openingList == null)
            {
                openingList = new OpeningList();
            }
            openingList.Add((Point2DArray)null);
            UpdateOpeningPoints(openingList.Count() - 1, center, radius);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開口を追加します
        /// </summary>
        /// <param name="points">開口の辺を構成する点列</param>
        void AddOpening(PointArray points)
        {
            // This works the same way as the circle overload: a placeholder entry is appended,
            // then filled from the 3D points.
            Backup();
            if (openingList == null)
            {
                openingList = new OpeningList();
            }
            openingList.Add((Point2DArray)null);
            UpdateOpeningPoints(openingList.Count() - 1, points);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開口を構成する点列を更新します
        /// </summary>
        /// <param name="index">開口のインデックス</param>
        /// <param name="center">円の中心ベクトル</param>
        /// <param name="radius">円の半径</param>
        void UpdateOpeningPoints(int index, Math.Point center, double radius)
        {
            // An index out of range makes the call do nothing, with no backup and no range update.
            if (IsOpeningIndexInRange(index))
            {
                Backup();
                PointArray parray = new PointArray();
                parray.Add(center);
                // The single 3D centre is converted to zone-plane coordinates by passing it as a
                // one-point array and taking element 0.
                Point2D center2 = Polyface.CreateOpeningPoints(parray, BasePoint, Normal, Vector)[0];
                openingList.SetOpeningPoints(index, center2, radius);
                // The zone's range is refreshed after an opening changes, since openings take part
                // in it.
                UpdateSimpleRange();
            }
        }

        /// <summary>
        /// 開口を構成する点列を更新します
        /// </summary>
        /// <param name="index">開口のインデックス</param>
        /// <param name="points">開口の辺を構成する点列</param>
        void UpdateOpeningPoints(int index, PointArray points)
        {
            if (IsOpeningIndexInRange(index))
            {
                Backup();
                // The 3D outline points are converted to 2D zone-plane coordinates before being
                // stored.
                Point2DArray parray = Polyface.CreateOpeningPoints(points, BasePoint, Normal, Vector);
                openingList.SetOpeningPoints(index, parray);
                UpdateSimpleRange();
            }
        }

        /// <summary>
        /// 開口の状態をバックアップします
        /// </summary>
        /// <returns>バックアップした状態</returns>
        OpeningStatus BackupOpeningsStatus()
        {
            // The snapshot holds a copy of the opening list, or null when there are no openings,
            // together with the current BasePoint. Restoring can then re-anchor the openings if
            // the base moves later.
            OpeningStatus status = new OpeningStatus();
            if (openingList != null)
            {
                OpeningList oa = new OpeningList();
                status.OpeningList = oa;
                oa.Copy(openingList);
            }
            else
            {
                status.OpeningList = null;
            }
            status.BasePoint = this.BasePoint;
            return status;
        }

        /// <summary>
        /// 開口の状態をバックアップした状態に復帰します
        /// </summary>
        /// <param name="status">復帰させる状態</param>
        void RestoreOpeningsStatus(OpeningStatus status)
        {
            // A snapshot without openings leaves the current openings untouched rather than
            // clearing them.
            if (status.OpeningList != null)
            {
                Backup();
                if (openingList == null)
                {
                    openingList = new OpeningList();
                }
                // The copied points are relative to the old base point. Each opening is therefore
                // rebuilt in 3D from status.BasePoint and stored again against the current
                // BasePoint, which keeps its world position. For example, with Vector along X, an
                // opening at world x = 5 stored as local 5 under a base at 0 becomes local −5
                // after the base moves to x = 10.
                openingList.Copy(status.OpeningList);
                // バックアップ時の基点から座標を取得して開口の点を作り直す
                for (int i = 0; i < openingList.Count(); i++)
                {
                    if (openingList.IsCircle(i))
                    {
                        Math.Circle circle = new Math.Circle();
                        // The circle's centre is read relative to the snapshot's base point and
                        // then re-stored through UpdateOpeningPoints against the current base.
                        TryGetOpeningCircle(i, status.BasePoint, ref circle);
                        UpdateOpeningPoints(i, circle.Center, circle.Radius);
                    }
                    else
                    {
                        PointArray parray = GetOpeningEdgePoints(i, status.BasePoint);
                        UpdateOpeningPoints(i, parray);
                    }
                }
            }
        }

        /// <summary>
        /// 指定インデックスの開口を削除します
        /// </summary>
        /// <param name="index">開口のインデックス</param>
        void RemoveOpeningAt(int index)
        {
            if (IsOpeningIndexInRange(index))
            {
                Backup();
                // Linked items are deleted while the index still refers to this opening. After
                // RemoveAt, later openings shift down by one.
                DeleteOpeningLinkedItems(index);
                openingList.RemoveAt(index);
                UpdateSimpleRange();
            }
        }

        /// <summary>
        /// 開口の円データをポリゴンに変換します
        /// </summary>
        void ConvertOpeningCircleToPolygon()
        {
            // With no openings the call returns without calling Backup.
            int ocount = GetOpeningCount();
            if (ocount > 0)
            {
                Backup();

                // The outline's first polyface supplies the plane used to turn the divided
                // circle's 3D points into 2D opening points. Circles are divided with the default
                // divide setting, and polygon openings are left as they are.
                Polyface polyface = primitive.GetPolyface(0);
                for (int i = 0; i < ocount; i++)
                {
                    if (openingList.IsCircle(i))
                    {
                        Math.Circle circle = GetOpeningEditCircle(i);
                        Point2DArray a = polyface.CreateOpeningPoints(circle.Divide(Calc.DefaultDivideSetting));
                        openingList.SetOpeningPoints(i, a);
                    }
                }
                UpdateSimpleRange();
            }
        }

        /// <summary>
        /// 開口の有無又は開口が有効な領域内にあるかを検査し、有効ならtrue、さもなければfalse
        /// </summary>
        /// <returns></returns>
        bool ValidateOpenings()
        {
            if (ExistsOpening)
            {
                // Validation uses its own divide setting at shading level 5, independent of the
                // view and of the caches.
                DivideSetting divideSetting = new DivideSetting();
                ValleLia.Tools.ShadingSettings.SetDivideSetting(5, divideSetting);

                // 開口の個々の検査
                Polyface polyface = primitive.GetPolyface(0);
                for (int i = 0; i < GetOpeningCount(); i++)
                {
                    Point2DArray point2DArray;
                    if (openingList.IsCircle(i))
                    {
                        Math.Circle circle = GetOpeningEditCircle(i);
                        point2DArray = polyface.CreateOpeningPoints(circle.Divide(divideSetting));
                    }
                    else
                    {
                        point2DArray = openingList.GetOpeningPoints2D(i);
                    }
                    // Openings with fewer than 3 points skip the inside test. For the others, the
                    // Inside flag must be present in the spatial result against the outline, or
                    // validation fails at once.
                    if (point2DArray.Count >= 3)
                    {
                        if ((polyface.Vertexs.Spatial(point2DArray) & SpatialResult.Inside) == 0)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }

                // 開口の包含検査
                if (openingList.ExistsContainsOpenings())
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 合成開口の検査
                Dictionary<int, Point2DArrayArray> dictionary = new Dictionary<int, Point2DArrayArray>();
                Point2DArrayArray openingArray = openingList.GetCombinedOpeningData(
                    divideSetting, dictionary, null);

                // GetCombinedOpeningData records problem cases in the dictionary it is given. Any
                // entry in it means the combined openings are rejected.
                if (dictionary.Count > 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Opening returns the indices of the combined openings that could not be cut
                // from the outline; any such index makes validation fail.
                if (polyface.Opening(openingArray).Count > 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // A zone without openings always validates as true.
            return true;
        }

        /// <summary>
        /// 探査点コレクションを開口用に作成します
        /// </summary>
        /// <param name="drawingSurface">図面表示サーフェイス</param>
        /// <returns></returns>
        SearchPoints CreateOpeningSearchPoints(IDrawingSurface drawingSurface)
        {
            // Both parts read drawingSurface.TransformReverseMatrix directly, so a non-null
            // surface is required. The result combines each opening's own points with the
            // ridgelines where openings cross.
            SearchPoints result = new SearchPoints();
            result.Add(CreateIndividualOpeningSearchPoints(drawingSurface));
            result.Add(CreateOpeningCrossedSearchRidgelines(drawingSurface));
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 探査点コレクションを開口用に作成します(個々の項目)
        /// </summary>
        /// <param name="drawingSurface">図面表示サーフェイス</param>
        /// <returns></returns>
        SearchPoints CreateIndividualOpeningSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints result = new SearchPoints();

            // The view's Z axis is expressed in model space. When it is parallel to model Z, pjY
            // is true and the vertical ridgelines below are not registered.
            Matrix mat = drawingSurface.TransformReverseMatrix;
            Math.Point n = Math.Point.ZVector * mat;
            bool pjY;
            if (Math.Point.ZVector.IsParallel(n)) pjY = true; else pjY = false;

            for (int i = 0; i < GetOpeningCount(); i++)
            {
                if (openingList.IsCircle(i))
                {
                    #region 開口円の処理

                    #region "OnLinesOpening?[Low,Up]"
                    // For a circle opening, the lower circle, its four edge points and its centre
                    // are registered. The same items are then registered for a copy moved by
                    // Normal * Depth as the upper face, and each key carries the opening index.
                    Math.Circle circle = GetOpeningEditCircle(i);
                    result.AddOnLine(
                        PrmName.get_OnLinesOpeningOfLower(i), circle, drawingSurface);
                    for (int e = 0; e < 4; e++)
                    {
                        Math.Point p = circle.get_Edge(e);
                        result.AddPoint(PrmName.get_OpeningCenterPointsOfLower(i, e), p, drawingSurface);
                    }
                    result.AddPoint(PrmName.get_OpeningCentersOfLower(i), circle.Center, drawingSurface);
                    Math.Circle circle1 = circle;
                    circle1.Move(Normal * Depth);
                    result.AddOnLine(PrmName.get_OnLinesOpeningOfUpper(i), circle1, drawingSurface);
                    for (int e = 0; e < 4; e++)
                    {
                        Math.Point p = circle1.Edges[e];
                        result.AddPoint(
                            PrmName.get_OpeningCenterPointsOfUpper(i, e), p, drawingSurface);
                    }
                    result.AddPoint(PrmName.get_OpeningCentersOfUpper(i), circle1.Center, drawingSurface);
                    #endregion

                    #region 円中心、上下面を垂直方向に切った断片を、OnLineO* に登録する
                    if (pjY == false)
                    {
                        // The centre line across the circle, relative to the view direction n,
                        // gives two lower endpoints, S and E, and matching upper endpoints. Each
                        // pair that CanOutputSearchRidgeline accepts becomes a vertical ridgeline.
                        Math.Line onMaxLower = circle.GetOnCenterMaximalLine(n);
                        Math.Line onMaxUpper = circle1.GetOnCenterMaximalLine(n);
                        if (CanOutputSearchRidgeline(i, onMaxLower.S))
                        {
                            double angle = Plane.GetAngle(circle.Center, circle.Normal, circle.Vector, onMaxLower.S);
                            Math.Line ridgeline1 = new Math.Line(onMaxLower.S, onMaxUpper.S);
                            // The key is the opening's base name followed by the endpoint's angle
                            // around the centre in brackets. With base name N and an angle of 90,
                            // for example, the key is "N[90]".
                            string key1 = string.Format("{0}[{1}]", PrmName.get_OnLinesOpening(i), angle);
                            result.AddOnLine(key1, ridgeline1, drawingSurface);
                        }
                        if (CanOutputSearchRidgeline(i, onMaxLower.E))
                        {
                            double angle = Plane.GetAngle(circle.Center, circle.Normal, circle.Vector, onMaxLower.E);
                            Math.Line ridgeline2 = new Math.Line(onMaxLower.E, onMaxUpper.E);
                            string key2 = string.Format("{0}[{1}]", PrmName.get_OnLinesOpening(i), angle);
                            result.AddOnLine(key2, ridgeline2, drawingSurface);
                        }
                    }
                    #endregion

                    #endregion
                }
                else
                {
                    #region 開口円以外の処理

                    #region "OnLinesOpening?[Low,Up]"
                    // For a polygon opening, each edge line and each vertex of the lower outline
                    // is registered with the opening index and the edge or vertex index.
                    PointArray lowerPoints = GetOpeningEditPoints(i);
                    Math.Line[] lowerLines = lowerPoints.ToLines(true);
                    for (int j = 0; j < lowerLines.Length; j++)
                    {
                        result.AddOnLine(PrmName.get_OnLinesOpeningOfLower(i, j), lowerLines[j], drawingSurface);
                    }
                    for (int j = 0; j < lowerPoints.Count; j++)
                    {
                        Math.Point pickupPoint = lowerPoints[j];
                        result.AddPoint(PrmName.get_OpeningPassPointsOfLower(i, j), pickupPoint, drawingSurface);
                    }
                    // The upper outline is a clone moved by Normal * Depth, so the lower points
                    // stay in place for the ridgelines built below.
                    PointArray upperPoints = lowerPoints.Clone();
                    upperPoints.Move(this.Normal * this.Depth);
                    Math.Line[] upperLines = upperPoints.ToLines(true);
                    for (int j = 0; j < upperLines.Length; j++)
                    {
                        result.AddOnLine(PrmName.get_OnLinesOpeningOfUpper(i, j), upperLines[j], drawingSurface);
                    }
                    for (int j = 0; j < upperPoints.Count; j++)
                    {
                        Math.Point pickupPoint = upperPoints[j];
                        result.AddPoint(PrmName.get_OpeningPassPointsOfUpper(i, j), pickupPoint, drawingSurface);
                    }
                    #endregion

                    #region 下面の頂点を上下に切った断片を、OnLineOpen* に登録する
                    if (pjY == false)
                    {
                        for (int j = 0; j < lowerPoints.Count; j++)
                        {
                            Math.Point lowerPoint = lowerPoints[j];
                            // Each lower vertex that passes the filter is joined to the upper
                            // vertex with the same index, and the pair is registered under that
                            // vertex's index.
                            if (CanOutputSearchRidgeline(i, lowerPoint))
                            {
                                Math.Point upperPoint = upperPoints[j];
                                Math.Point lowerPoint1 = lowerPoints[j];
                                Math.Line ridgeline = new Math.Line(lowerPoint1, upperPoint);
                                result.AddOnLine(PrmName.get_OnLinesOpening(i, j), ridgeline, drawingSurface);
                            }
                        }
                    }
                    #endregion

                    #endregion
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 探査点コレクションを開口用に作成します(別の開口と交差する頂点を登録する)
        /// </summary>
        /// <param name="drawingSurface">図面表示サーフェイス</param>
        /// <returns></returns>
        SearchPoints CreateOpeningCrossedSearchRidgelines(IDrawingSurface drawingSurface)
        {
            SearchPoints result = new SearchPoints();

            // ビューポートからの反転行列
            Matrix mat = drawingSurface.TransformReverseMatrix;
            // ビューポートからのZ軸の単位ベクトル
            Math.Point viewNormal = Math.Point.ZVector * mat;
            // 垂直視認しているかを検査
            if (Math.Point.ZVector.IsParallel(viewNormal))
            {
                // 垂直視認の場合；離隔稜線は探査不要
                GC.KeepAlive(this);
                return result;
            }

            if (ExistsOpening)
            {
                DivideSetting divideSetting;
                if (drawingSurface != null)
                {
                    // The division follows the view scale through GetModelDivideSetting, so the
                    // crossing points match the polyfaces the view uses.
                    divideSetting = Calc.GetModelDivideSetting(drawingSurface.TransformScale);
                }
                else
                {
                    divideSetting = Application.ShadingSettings.DivideSetting;
                }

                Point2DArrayArray openingArray = new Point2DArrayArray();
                // The vertices of the cut polyfaces are collected. PickoutCrossPoints then maps
                // each opening index to the 2D points where that opening meets the others.
                foreach (Polyface item in GetOpeningPolyface(divideSetting))
                {
                    openingArray.Add(item.Vertexs);
                }
                Dictionary<int, Point2DArray> dictionary = openingList.PickoutCrossPoints(openingArray, divideSetting);

                #region 交差点コレクションを元に、探査点を整理
                // A single polyface on the zone plane is reused to map each opening's 2D crossing
                // points back to 3D.
                Polyface polyface1 = new Polyface();
                polyface1.Point = this.BasePoint;
                polyface1.Normal = this.Normal;
                polyface1.Vector = this.Vector;
                foreach (int key in dictionary.Keys)
                {
                    polyface1.Vertexs.Copy(dictionary[key]);
                    PointArray pointArray;
                    pointArray = polyface1.GetPoints();
                    if (openingList.IsCircle(key))
                    {
                        Math.Circle circle = GetOpeningEditCircle(key);
                        foreach (Math.Point center in pointArray)
                        {
                            // For a circle, each crossing point is keyed by its angle around the
                            // centre. A ridgeline runs from the point up to the upper face at
                            // Normal * Depth.
                            double ude = Plane.GetAngle(circle.Center, circle.Normal, circle.Vector, center);

                            Math.Point pickpoint2 = center + Normal * Depth;
                            Math.Line onLinesOpening = new Math.Line(center, pickpoint2);
                            string key1 = string.Format("{0}[{1}]", PrmName.get_OnLinesOpening(key), ude);
                            result.AddOnLine(key1, onLinesOpening, drawingSurface);
                        }
                    }
                    else
                    {
                        Math.Line[] lines0 = GetOpeningEditPoints(key).ToLines(true);
                        foreach (Math.Point pickupPoint0 in pointArray)
                        {
                            for (int i = 0; i < lines0.Length; i++)
                            {
                                // For a polygon, a point is keyed by the first edge it lies on and
                                // by its projected position along that edge. The break prevents a
                                // point on a shared corner from being registered twice.
                                if (lines0[i].IsOnLine(pickupPoint0))
                                {
                                    double p0 = lines0[i].GetProjectInterpolater(pickupPoint0);
                                    Math.Point pickpoint2 = pickupPoint0 + Normal * Depth;
                                    Math.Line onLinesOpening = new Math.Line(pickupPoint0, pickpoint2);
                                    string key0 = string.Format("{0}[{1}]", PrmName.get_OnLinesOpening(key, i), p0);
                                    result.AddOnLine(key0, onLinesOpening, drawingSurface);
                                    break;
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 開口との交差が発生する離隔稜線が出力できるか
        /// </summary>
        /// <param name="openingIndex">開口の<see cref="OpeningItem"/>インデックス</param>
        /// <param name="p">基点上の座標</param>
        /// <returns>交差が発生する離隔稜線が出力できる場合は<c>true</c>、さもなければ<c>false</c></returns>
        bool CanOutputSearchRidgeline(int openingIndex, Math.Point p)
        {
            if (ExistsOpening)
            {
                // The point is mapped into zone-plane 2D. Every opening that contains it, except
                // the opening being processed, blocks the ridgeline.
                Polyface polyface = new Polyface();
                polyface.Point = this.BasePoint;
                polyface.Normal = this.Normal;
                polyface.Vector = this.Vector;
                polyface.AddPoint(p);
                Point2D p2 = polyface.Vertexs[0];
                Int32Collection collection = openingList.GetContainsIndex(p2);
                collection.Remove(openingIndex); // 自分以外の包含項目を取得
                if (collection.Count > 0)
                {
                    GC.KeepAlive(this);
                    return false; // 自分以外の包含項目がある
                }
                PointArray parray = primitive.GetPoints((IDrawingSurface)null);
                polyface.SetPoints(parray);
                // Only a point strictly inside the outline allows output, since the result must
                // equal Inside exactly. Points on the boundary or outside give false, and so does
                // a zone with no openings.
                if (polyface.Vertexs.Spatial(p2) == SpatialResult.Inside)
                {
                    GC.KeepAlive(this);
                    return true; // ゾーン内部に存在する場合は出力を許可
                }
            }
            return false;
        }

        /// <summary>
        /// 開口のタイプ別パラメータ名か
        /// </summary>
        /// <param name="prmName"></param>
        /// <returns></returns>
        bool IsOpeningTypeParameterName(string prmName)
        {
            // The check is a prefix match on the three opening parameter families, and null or
            // empty names give false.
            if (!string.IsNullOrEmpty(prmName))
            {
                if (prmName.StartsWith("OnLineOpening")
                    || prmName.StartsWith("OpeningCenter")
                    || prmName.StartsWith("OpeningPassPoint")
                )
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 開口のタイプ別パラメータの値を取得します
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="prmName">パラメータ名の名前部分</param>
        /// <param name="value">パラメータ値</param>
        bool TryGetOpeningTypeParameterValue(string name, string prmName, ref string value)
        {
            // 円開口の場合のパラメータ値の取得を試みます
            if (TryGetOpeningCircleParameterValue(name, prmName, ref value)) return true;

            // 多角開口の場合のパラメータ値の取得を試みます
            if (TryGetOpeningRectParameterValue(name, prmName, ref value)) return true;

            // Circle parameters are tried first, then polygon parameters. When neither recognises
            // the name, the result is false.
            return false;
        }
    }

}
