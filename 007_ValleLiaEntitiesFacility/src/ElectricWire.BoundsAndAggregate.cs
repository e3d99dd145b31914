/*
 * Builds the wire entity's outputs for rendering, geometry queries, viewport copying and quantity
 * aggregation, working from the shared polyline `pointArray`, `BasePoint` and `Normal`. The
 * shading and export paths both draw through `GetPrimitives` and recolour its primitives in check
 * mode. The bounding, measure and clip-box queries each use a different point set: raw polyline
 * points, display points in paper space, or link points plus start, end and linked facilities.
 * `GetAggregateData` turns one wire into several rows, split by zone, by length category and by
 * wiring material. `GetBelongZonePropertyData` and `GetDependOnZoneList` report which zones the
 * route crosses and the lengths inside each.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Entities.Facility
{
    public partial class ElectricWire : CommonEntity,
        IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        #region virtual

        /// <summary>
        /// エンティティを含む構造３Ｄモデルを作成する
        /// </summary>
        /// <param name="shadingDocument">出力設定</param>
        /// <returns>構造３Ｄモデル</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            //基本生成する
            ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            // If the base class yields no model, nothing is added and null is passed on to the
            // caller.
            if (shadingEntity == null)
                return null;

            // A fresh surface carries the output scale, so the primitives are generated for the 3D
            // model's scale rather than for an on-screen viewport.
            ShadingDrawingSurface shadingDrawingSurface = new ShadingDrawingSurface();
            shadingDrawingSurface.BaseScaleOfCG = shadingDocument.Settings.Scale;
            // The `true` flag and the settings scale are the same arguments `GetExportPrimitives`
            // passes, except that export takes its scale from the base viewport.
            foreach (Primitive primitive in this.GetPrimitives(shadingDrawingSurface, true, shadingDocument.Settings.Scale))
            {
                // チェックモードの場合、表示色で着色する
                if (this.CheckMode && !CheckModeSetting.IsZoneCheckMode())
                {
                    // Zone check mode is excluded here, so in that mode primitives keep their own
                    // colours in the 3D model.
                    System.Drawing.Color color = this.GetDisplayCheckColor();
                    primitive.SetCGColor(color);
                }
                //図形を構造３Ｄモデル上で再生するためのデータを生成する
                primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }

            // Every primitive has been added into the same shading entity, so the returned model
            // holds the whole wire.
            return shadingEntity;
        }

        /// <summary>
        /// エンティティの境界座標を取得する（配線部の座標）.
        /// 配線部のプロリニアの座標群から算出する
        /// </summary>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // The drawing surface is ignored, so the box is the same on every surface.
            return this.GetBoundingBox();
        }

        /// <summary>
        /// エンティティの境界座標を取得する（配線部の座標）
        /// 配線部のプロリニアの座標群から算出する
        /// </summary>
        public override Box GetBoundingBox()
        {
            // The box is flat, with depth 0, lying in the plane whose normal is the entity's
            // `Normal`, centred first on `BasePoint` and then shifted to the middle of the point
            // spread.
            Box cube = new Box();

            //法線ベクトルの位置
            cube.Normal = this.Normal;
            //X軸－Z軸より立方体の向きを算出する
            Point yvectorBase = Point.YVector;
            // Crossing with the Y axis would give a zero vector when `Normal` is parallel to it,
            // so the X axis is used instead in that case.
            if (!this.Normal.IsParallel(yvectorBase))
            {
                Point vector = Point.Cross(Point.YVector, this.Normal);
                cube.Vector = vector.UnitVector();
            }
            else
            {
                Point vector = Point.Cross(Point.XVector, this.Normal);
                cube.Vector = vector.UnitVector();
            }
            //立方体の深さを求める
            cube.Depth = 0;

            //立方体の中心位置を求める
            Point center = this.BasePoint;
            cube.Center = center;

            // 最小から最大の値を決定する
            double xmin = 0.0;
            double xmax = 0.0;
            double ymin = 0.0;
            double ymax = 0.0;
            // Each point is measured relative to the starting centre along the box's X direction
            // (`Vector`) and then its Y direction (`YVector`). With an empty `pointArray` all
            // bounds stay 0, so the box has zero size at `BasePoint`.
            foreach (Point point in this.pointArray)
            {
                Point vec = point - cube.Center;
                double dirt = Point.Valvavan(cube.Vector, vec);

                // Because `xmin` starts at or below 0 and `xmax` at or above 0, a value below
                // `xmin` can never also be above `xmax`, so the else-if misses nothing.
                if (dirt < xmin)
                {
                    xmin = dirt;
                }
                else if (xmax < dirt)
                {
                    xmax = dirt;
                }

                vec = point - cube.Center;
                dirt = Point.Valvavan(cube.YVector, vec);

                if (dirt < ymin)
                {
                    ymin = dirt;
                }
                else if (ymax < dirt)
                {
                    ymax = dirt;
                }
            }

            // Since `xmax` is never negative and `xmin` never positive, this equals `xmax - xmin`;
            // for bounds -3 and 5 the width is 8.
            cube.Width = System.Math.Abs(xmax) + System.Math.Abs(xmin);
            cube.Height = System.Math.Abs(ymax) + System.Math.Abs(ymin);

            // 座標算出
            Point vectorizeY = cube.YVector * (ymax + ymin) * 0.5;
            Point vectorizeX = cube.Vector * (xmax + xmin) * 0.5;
            Point cubeCenter = cube.Center + vectorizeX + vectorizeY;
            cube.Center = cubeCenter;

            return cube;
        }

        /// <summary>
        /// エンティティの境界座標を取得する（マスク図形の座標）.
        /// マスク図形の座標群から算出する
        /// </summary>
        public override Box GetBoundingBoxForMeasureTracker(Viewport viewport, Point point)
        {
            // Distances are compared in paper space so the nearest segment is the one nearest on
            // the sheet, not in model space.
            Point paperPoint = point * viewport.ToPaperMatrix;

            // `minLine` holds the paper-space segment used for distance tests. `minPaperLIne`
            // holds the matching untransformed segment used for projection and the result.
            Line minLine = Line.Empty;
            Line minPaperLIne = Line.Empty;
            PointArray pointsArray = GetDisplayPoints(viewport);
            // Each consecutive pair of display points forms one segment. With fewer than two
            // points the loop does not run and the lines stay `Line.Empty`.
            for (int index = 0; index < pointsArray.Count - 1; ++index)
            {
                Point s = pointsArray[index];
                Point e = pointsArray[index + 1];
                Line line = new Line(s, e);
                Line paperLine = line * viewport.ToPaperMatrix;
                // The `Line.Empty` test makes the first segment win even though its distance is
                // compared against an empty line.
                if (paperLine.DistanceXY(paperPoint) < minLine.DistanceXY(paperPoint) ||
                    minLine == Line.Empty)
                {
                    minLine = paperLine;
                    minPaperLIne = line;
                }
            }
            // The picked point is projected onto the nearest segment through the viewport's paper
            // matrix.
            Point basePoint = Line.Project(viewport.ToPaperMatrix,
                                           minPaperLIne.S, minPaperLIne.E, point);
            // pointが線上かどうかを判定する
            //   線上の場合、位置情報は、線の角度算出のための座標として使われる
            //   線上じゃない場合、端点の位置が選択されているので扱わない
            double interpolater = minPaperLIne.GetProjectInterpolater(basePoint);
            // An interpolator outside 0..1 means the projection fell beyond the segment, so the
            // point snaps to the nearer end, E for values above 1 and S for values below 0.
            if (1.0 < interpolater) { basePoint = minPaperLIne.E; }
            else if (0.0 > interpolater) { basePoint = minPaperLIne.S; }
            // The tracker box is a fixed 50 by 50 square at the snapped point. Its normal follows
            // the segment direction and its X direction is the entity's normal.
            Box cube = new Box();
            cube.Center = basePoint;
            Point normal = minPaperLIne.Vector;
            cube.Normal = normal;
            Point vector = this.Normal;
            cube.Vector = vector;
            cube.Width = 50.0;
            cube.Height = 50.0;

            return cube;
        }

        /// <summary>
        /// エンティティがクリップボックスに含まれるか確認する。
        /// 配線部の全座標をチェックに入れているので、線の途中図形も含める
        /// </summary>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // The wire counts as inside the clip box if any collected point is. The points are the
            // linked high-detail facility, the start point, every polyline point, the end point
            // and the spare opening.
            PointArray pointsManager = new PointArray();
            FacilityEntity spare = null;
            FacilityEntity highDetail = null;
            ValleLia.Primitives.Primitives electricOpening = null;
            ValleLia.Primitives.Primitives electricOpeningOld = null;
            pointsManager.Clear();
            highDetail = null;
            spare = null;
            electricOpening = null;
            electricOpeningOld = null;
            //取付位置と仕様高さを含めた、PointArrayの配線点座標情報を取得する。
            Point sizePoint = Point.Empty;
            Point basePoint = Point.Empty;
            // Empty base and size points are passed, and only the facilities returned through the
            // ref arguments are used afterwards.
            this.GetLinkPoints(this.OwnerDrawingSurface, basePoint, sizePoint, true,
                               ref electricOpeningOld, ref electricOpening, ref highDetail, ref spare);
            // 特殊詳細図をチェックに入れる
            if (highDetail != null)
            {
                Point hpoint = highDetail.BasePoint;
                pointsManager.Add(hpoint);
            }

            // PointArrayの配線点座標（配管部で実際引いた線、情報線、引き出し線を除く）をチェックに入れる 
            for (int index = 0; index < this.pointArray.Count; ++index)
            {
                // The start point from the drawing surface is inserted just before the first
                // polyline point. If `pointArray` is empty, neither start nor end is added.
                if (index == 0)
                {
                    Point startPoint = this.GetStartPoint(this.OwnerDrawingSurface);
                    pointsManager.Add(startPoint);
                }
                Point pt = this.pointArray[index];
                pointsManager.Add(pt);
                // The end point is appended only after the last polyline point, so it follows the
                // whole path.
                if (index == this.pointArray.Count - 1)
                {
                    Point endPoint = this.GetEndPoint(this.OwnerDrawingSurface);
                    pointsManager.Add(endPoint);
                }
            }

            // 予備開口をチェックに入れる
            if (spare != null)
            {
                Point hpoint = spare.BasePoint;
                pointsManager.Add(hpoint);
            }

            // The `false` flag is passed unchanged to the clip box; its meaning is defined by
            // `ViewportClipBox`.
            return clipBox.Intersects(pointsManager, false);
        }

        /// <summary>
        /// エンティティが集計キー集合を取得する
        /// </summary>
        public override StringCollection GetAggregateKeys()
        {
            // The base key set is edited in place before being returned: item category and
            // electric size are removed and wiring material is added, matching the fields
            // `GetAggregateData` leaves null or fills.
            StringCollection result = base.GetAggregateKeys();
            result.Remove("ItemCategory");    //不要項目を除外する（=配線種類）
            result.Remove("SizeElectric");    //不要項目を除外する（=配線仕様）
            result.Add("WiringMaterial");   //必要な項目を追加する（=配線部材）

            return result;
        }

        /// <summary>
        /// エンティティから集計キー集合を取得する
        /// </summary>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile, AggregateZones zones)
        {
            // A null `aggregateFile` means normal mode and goes on. A file that does not list the
            // `ElWire` group yields null, so this wire contributes no rows.
            if (aggregateFile != null && !aggregateFile.ContainsGroupKey("ElWire"))
            {
                return null;
            }

            // This record is the template that every zone, category and material row is copied
            // from, so fields set on it before copying appear in all rows.
            AggregateDataElectric dataElectric = new AggregateDataElectric();

            // 集計するグループキーを設定する
            dataElectric.GroupKey = "ElWire";

            // 集計するグループ名を設定する
            dataElectric.AssortGroup = this.GetAggregateGroupName("Electric", "ElWire");

            // レイヤ名
            string layerName = string.Empty;
            // When the layer cannot be found, the layer name stays empty rather than null.
            Layer layer = this.FindLayer(this.LayerID);
            if (layer != null)
            {
                layerName = layer.Name;
            }
            dataElectric.Layer = layerName;

            // 種類
            //  →この項目は使われていないので、空白を入れる
            dataElectric.ItemCategory = null;

            // 材料
            EntityInfo @base = Application.EntityInfos[this.EntityType];
            // The entity category must have at least two valvavan-separated parts, or structure[1]
            // throws. For a category "A.B", "B" is looked up.
            string[] structure = @base.Category.Split('.');
            // Both the second category part and the entity name are looked up in the
            // `AggregateMaterial` value list and fall back to the raw text when no name is found.
            // For category `A.B` with entity name `N`, and no list entries, the material is `B/N`.
            ValueList valueList = Application.ValueLists["AggregateMaterial"];
            string itemCategoryFromValueList = valueList.get_NameOfValue(structure[1]);
            if (string.IsNullOrEmpty(itemCategoryFromValueList))
            {
                itemCategoryFromValueList = structure[1];
            }

            string itemNameFromValueList = valueList.get_NameOfValue(@base.Name);

            if (string.IsNullOrEmpty(itemNameFromValueList))
            {
                itemNameFromValueList = @base.Name;
            }
            dataElectric.ElectricMaterial = itemCategoryFromValueList + "/" + itemNameFromValueList;

            // サイズ
            //  →この項目は使われていないので、空白を入れる
            dataElectric.SizeElectric = null;

            // 盤名称
            dataElectric.BoardName = this.BoardName;
            // The placeholder text is used only when aggregating to a file. In normal mode a blank
            // board name stays as it is.
            if (aggregateFile != null && string.IsNullOrWhiteSpace(this.BoardName))
            {
                dataElectric.BoardName = "[盤名称未設定]";
            }

            // 回路番号
            dataElectric.CircuitNumber = this.CircuitNumberName;
            // As with the board name, the placeholder is applied only when a file is given.
            if (aggregateFile != null && string.IsNullOrWhiteSpace(this.CircuitNumberName))
            {
                dataElectric.CircuitNumber = "[回路番号未設定]";
            }

            // 記号
            if (this.ArticleMarkSetting.Infos.Contains(this.ArticleMarkInfoID))
            {
                // 記号情報IDが記号設定に存在している場合
                // 記号情報IDが持つ名前を、記号に設定する
                dataElectric.ArticleMark = ArticleMarkSetting.Infos[this.ArticleMarkInfoID].Name;
            }
            else
            {
                // 記号情報IDが記号設定に存在しない場合
                dataElectric.ArticleMark = "未設定";
            }

            // 工事区分
            if (base.ConstructDivisionSetting.Infos.Contains(this.ConstructDivisionID))
            {
                // 工事区分IDが工事区分設定に存在している場合
                // 工事区分IDが持つ名前を、工事区分に設定する
                dataElectric.ConstructDivision =
                    this.ConstructDivisionSetting.Infos[this.ConstructDivisionID].Name;
            }
            else
            {
                // 工事区分IDが工事区分設定に存在しない場合
                dataElectric.ConstructDivision = "未設定";
            }

            // 配置階
            dataElectric.Floor = this.BaseFloorName;

            // Every row produced below goes into this list, and the list is then multiplied out by
            // wiring material at the end.
            List<AggregateDataElectric> aggregateDataList = new List<AggregateDataElectric>();
            // In normal mode no length is computed: the value is 0 and only the zone custom
            // properties are filled.
            if (aggregateFile == null)
            {
                //通常モードの場合はゾーン、配線の情報を収集しない
                dataElectric.Value = 0;
                SetAggregateCustomPropertyZoneData(arg, dataElectric);
                aggregateDataList.Add(dataElectric);
            }
            else
            {
                // The file's default length type is replaced by the setting of the first key that
                // appears as a substring of this wire's layer name, in the dictionary's
                // enumeration order.
                AggregateFile.LengthType wireLengthType = aggregateFile.ElWireLengthType;
                string inputLayerName = this.LayerName;
                foreach (string keyLayerName in aggregateFile.ElectricWireSepSetting.Keys)
                {
                    if (inputLayerName.IndexOf(keyLayerName) != -1)//keyLayerNameがinputLayerNameの部分文字列かを検査
                    {
                        wireLengthType = aggregateFile.ElectricWireSepSetting[keyLayerName];
                        break;
                    }
                }
                // When the `LengthCategorize` item is present, lengths are split into separate
                // section, extra and plane rows instead of being summed into one value.
                bool isClassification = aggregateFile.ContainsItemKey("LengthCategorize");
                // The selected method receives `zones`, and per-zone amounts are later read from
                // each zone's `Sum`. So the returned total becomes the row value only when there
                // are no zones.
                if (wireLengthType == AggregateFile.LengthType.RightAngle)
                {
                    double length = this.GetWireRightAngleLength(zones, aggregateFile.IsElHeight, aggregateFile.IsElExtraLength, arg.IsContainExternal);

                    if (zones == null || zones.Count == 0)
                    {
                        dataElectric.Value = length;
                    }
                }
                else if (wireLengthType == AggregateFile.LengthType.Shortest)
                {
                    double length = this.GetWireShortestLength(zones, aggregateFile.IsElHeight, aggregateFile.IsElExtraLength, arg.IsContainExternal);

                    if (zones == null || zones.Count == 0)
                    {
                        dataElectric.Value = length;
                    }
                }
                else //直線長
                {
                    double length = this.GetWireTotalLength(zones, aggregateFile.IsElHeight, aggregateFile.IsElExtraLength, arg.IsContainExternal);

                    if (zones == null || zones.Count == 0)
                    {
                        dataElectric.Value = length;
                    }
                }

                // Custom properties are copied only from settings that apply to this entity type,
                // keyed by each setting's unique key. Zone rows copy them too because they are
                // copied from this record.
                foreach (CustomPropertySetting customPropertySetting in this.CustomPropertySettings)
                {
                    if (customPropertySetting.ContainsEntityType(EntityType))
                    {
                        dataElectric.set_CustomProperty(customPropertySetting.UniqueKey,
                                                            this.get_CustomProperty(customPropertySetting.CategoryKey, customPropertySetting.PropertyName));
                    }
                }

                if (zones != null)
                {
                    if (zones.Count > 0)
                    {
                        //ゾーン要素ごとに集計配線を追加
                        foreach (AggregateZone zone in zones)
                        {
                            // Zones whose sum is near zero produce no row at all.
                            if (Calc.IsNearZero(zone.Sum))
                            {
                                continue;
                            }
                            AggregateDataElectric dataElectricZone = new AggregateDataElectric();
                            // ゾーン名称と長さを設定する
                            dataElectricZone.Copy(dataElectric);
                            // Each zone's key/value pairs become zone properties on the copied
                            // row, so rows differ by zone name.
                            for (int i = 0; i < zone.Count; ++i)
                            {
                                string key = zone[i];
                                dataElectricZone.set_ZoneProperty(key, zone[key]);
                            }

                            // When categorised and the zone has wire info, one zone yields up to
                            // three rows: section (if height is counted), extra (if extra length
                            // is counted) and plane. Otherwise the zone yields a single row
                            // carrying the zone sum.
                            if (isClassification && zone.ElectricWireInfo != null)
                            {
                                if (aggregateFile.IsElHeight)
                                {
                                    AggregateDataElectric dataElectricClassification = new AggregateDataElectric();
                                    dataElectricClassification.Copy(dataElectricZone);
                                    dataElectricClassification.Value = zone.ElectricWireInfo.LengthOfHeight;
                                    dataElectricClassification.LengthCategorize = "断面";
                                    aggregateDataList.Add(dataElectricClassification);
                                }
                                if (aggregateFile.IsElExtraLength)
                                {
                                    AggregateDataElectric dataElectricClassification = new AggregateDataElectric();
                                    dataElectricClassification.Copy(dataElectricZone);
                                    dataElectricClassification.Value = zone.ElectricWireInfo.LengthOfExtra;
                                    dataElectricClassification.LengthCategorize = "余長";
                                    aggregateDataList.Add(dataElectricClassification);
                                }
                                AggregateDataElectric dataElectricClassificationPlane = new AggregateDataElectric();
                                dataElectricClassificationPlane.Copy(dataElectricZone);
                                dataElectricClassificationPlane.Value = zone.ElectricWireInfo.LengthOfPlane;
                                dataElectricClassificationPlane.LengthCategorize = "平面";
                                aggregateDataList.Add(dataElectricClassificationPlane);
                            }
                            else
                            {
                                dataElectricZone.Value = zone.Sum;
                                aggregateDataList.Add(dataElectricZone);
                            }
                        }
                    }
                    else if (isClassification)
                    {
                        if (aggregateFile.IsElHeight)
                        {
                            AggregateDataElectric dataElectricClassification = new AggregateDataElectric();
                            dataElectricClassification.Copy(dataElectric);
                            dataElectricClassification.Value = GetWireSectionDistanceLength();
                            dataElectricClassification.LengthCategorize = "断面";
                            aggregateDataList.Add(dataElectricClassification);
                        }
                        if (aggregateFile.IsElExtraLength)
                        {
                            AggregateDataElectric dataElectricClassification = new AggregateDataElectric();
                            dataElectricClassification.Copy(dataElectric);
                            dataElectricClassification.Value = GetLinkedFacilityExtraLength();
                            dataElectricClassification.LengthCategorize = "余長";
                            aggregateDataList.Add(dataElectricClassification);
                        }

                        AggregateDataElectric dataElectricClassificationPlane = new AggregateDataElectric();
                        dataElectricClassificationPlane.Copy(dataElectric);
                        dataElectricClassificationPlane.LengthCategorize = "平面";
                        aggregateDataList.Add(dataElectricClassificationPlane);
                    }
                    else
                    {
                        // Uncategorised: the section length and the linked-facility extra length
                        // are added onto the computed length, each only when its flag is on.
                        if (aggregateFile.IsElHeight)
                        {
                            dataElectric.Value += this.GetWireSectionDistanceLength();
                        }
                        if (aggregateFile.IsElExtraLength)
                        {
                            dataElectric.Value += this.GetLinkedFacilityExtraLength();
                        }
                        aggregateDataList.Add(dataElectric);
                    }
                }
                else if (isClassification)
                {
                    if (aggregateFile.IsElHeight)
                    {
                        AggregateDataElectric dataElectricClassification = new AggregateDataElectric();
                        dataElectricClassification.Copy(dataElectric);
                        dataElectricClassification.Value = GetWireSectionDistanceLength();
                        dataElectricClassification.LengthCategorize = "断面";
                        aggregateDataList.Add(dataElectricClassification);
                    }
                    if (aggregateFile.IsElExtraLength)
                    {
                        AggregateDataElectric dataElectricClassification = new AggregateDataElectric();
                        dataElectricClassification.Copy(dataElectric);
                        dataElectricClassification.Value = GetLinkedFacilityExtraLength();
                        dataElectricClassification.LengthCategorize = "余長";
                        aggregateDataList.Add(dataElectricClassification);
                    }

                    AggregateDataElectric dataElectricClassificationPlane = new AggregateDataElectric();
                    dataElectricClassificationPlane.Copy(dataElectric);
                    dataElectricClassificationPlane.LengthCategorize = "平面";
                    aggregateDataList.Add(dataElectricClassificationPlane);
                }
                else
                {
                    if (aggregateFile.IsElHeight)
                    {
                        dataElectric.Value += this.GetWireSectionDistanceLength();
                    }
                    if (aggregateFile.IsElExtraLength)
                    {
                        dataElectric.Value += this.GetLinkedFacilityExtraLength();
                    }

                    aggregateDataList.Add(dataElectric);
                }
            }

            // Materials are read once and applied to every collected row.
            string[] wiringMaterials = this.GetWiringMaterials();

            // 材料一覧から集計キーを作る
            List<AggregateData> dataList = new List<AggregateData>();
            // Normal mode keeps one row per entry, with all materials joined into one text.
            // Example: materials X and Y give `X､ Y`.
            if (aggregateFile == null)
            {
                foreach (AggregateDataElectric data in aggregateDataList)
                {
                    data.WiringMaterial = string.Join("､ ", wiringMaterials);
                    dataList.Add(data);
                }
            }
            else
            {
                // File mode produces one copy of each row per material, so 2 materials and 3 rows
                // give 6 results. With no materials the result is an empty array.
                for (int index = 0; index < wiringMaterials.Length; ++index)
                {
                    string wiringMaterial = wiringMaterials[index];

                    foreach (AggregateDataElectric data in aggregateDataList)
                    {
                        AggregateDataElectric electric = new AggregateDataElectric();
                        electric.Copy(data);
                        electric.WiringMaterial = wiringMaterial;

                        dataList.Add(electric);
                    }
                }
            }

            return dataList.ToArray();
        }

        /// <summary>
        /// 出力図形情報を取得する
        /// </summary>
        /// <param name="drawingSurface">出力デバイス</param>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            // If the base class creates no export set, null is returned and nothing is added.
            ExportPrimitives export = base.CreateBasicExportPrimitives(drawingSurface);
            if (export == null)
                return null;

            // Without a base viewport, a scale of 0 is passed to `GetPrimitives`.
            double viewportScale = 0;
            if (drawingSurface.BaseViewport != null)
            {
                viewportScale = drawingSurface.BaseViewport.Scale;
            }
            export.AddRange(this.GetPrimitives(drawingSurface, true, viewportScale));

            // チェックモードの場合、表示色で着色する
            if (this.CheckMode == true)
            {
                System.Drawing.Color color = this.GetDisplayCheckColor();

                foreach (Primitive primitive in export)
                {
                    // 色設定
                    primitive.SetPenColor(color);
                    primitive.SetCGColor(color);
                }
            }

            // マスク使用する
            if (this.ArticleMarkBackground == true)
            {
                // When a mark background is used, the export set is flagged for symbol drawing.
                export.SetSymbolDraw();
            }
            return export;
        }

        /// <summary>
        /// このエンティティで使っているビューポート情報についてIDを変えて、
        /// ビューポートをコピーした時にこのエンティティだけ追随してコピーする
        /// </summary>
        /// <param name="sourceViewportID">コピー元のビューポートID</param>
        /// <param name="copyViewportID">コピーしてできたビューポートのID</param>
        public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
        {
            // The base copy runs first, then the entity's own per-viewport data is duplicated
            // under `copyViewportID`.
            base.CopyViewportInfo(sourceViewportID, copyViewportID);

            // 隠面処理用にデータを退避しておく。
            Backup(BackupHiddenLinesMode.CopyViewport);

            // For each article mark, the scale, subscript scale and subscript offset stored for
            // the source viewport are copied to the new ID. Missing or null dictionaries are
            // skipped.
            foreach (ArticleMarkItem item in this.articleMarkItems)
            {
                // 記号尺度
                Dictionary<uint, double> scales = item.Scales;
                double scale;
                if (scales != null && scales.TryGetValue(sourceViewportID, out scale))
                {
                    item.Scales[copyViewportID] = scale;
                }

                // 下付文字の拡大率
                Dictionary<uint, double> subscriptScales = item.SubscriptScales;
                double subscriptScale;
                if (subscriptScales != null && subscriptScales.TryGetValue(sourceViewportID, out subscriptScale))
                {
                    item.SubscriptScales[copyViewportID] = subscriptScale;
                }

                // 下付文字の表示位置
                Point basePoint = new Point();
                Dictionary<uint, Point> subscriptOffsets = item.SubscriptOffsets;
                if (subscriptOffsets != null && subscriptOffsets.TryGetValue(sourceViewportID, out basePoint))
                {
                    item.SubscriptOffsets[copyViewportID] = basePoint;
                }
            }

            // 自動(距離比)隠線は、あるViewportIDに登録されているのものがコピー先に登録されているかもしれない
            // と考えて、該当のものを削除しておく（追加隠線項目IDを付け直すのは、Backupで非rootにコピーした際にも
            // 付け直しているのでそっちでやってくれる、でもコピー先が１つならいいけど、複数コピーする場合は
            // 最初にコピーして、次のコピー先がコピー元になったときに重複するのでしっかり連番処理入れます）
            List<AutoHiddenLineDiffItem> copyAutoHiddenLineDiffItems = new List<AutoHiddenLineDiffItem>();
            // The keys are copied into a list first because entries are removed from
            // `autoHiddenLineDiffItems` inside the loop.
            List<short> ids = new List<short>();
            foreach (short id in this.autoHiddenLineDiffItems.Keys)
            {
                ids.Add(id);
            }
            foreach (short id in ids)
            {
                if (this.autoHiddenLineDiffItems[id].ViewportID == copyViewportID)
                {
                    // このエンティティをマスタとして重複して追加することはないはずだけど
                    this.autoHiddenLineDiffItems.Remove(id);
                }
                else if (this.autoHiddenLineDiffItems[id].ViewportID == sourceViewportID)
                {
                    // 退避前でここで退避
                    copyAutoHiddenLineDiffItems.Add(this.autoHiddenLineDiffItems[id].Clone());
                }
            }
            // 登録内容をコピー先ビューポート用の登録に付け替える
            short nextID = 1; // IDでダブると困るので、ここの一箇所で番号割り振る
            // Each clone gets the lowest free ID counting up from 1. Example: with IDs 1, 2 and 3
            // in use, two clones become 4 and 5.
            for (int index = 0; index < copyAutoHiddenLineDiffItems.Count; ++index)
            {
                while (ContainsAutoHiddenLineDiffID(nextID))
                {
                    // 重複しない番号探す
                    ++nextID;
                }

                copyAutoHiddenLineDiffItems[index].ID = nextID;
                copyAutoHiddenLineDiffItems[index].ViewportID = copyViewportID;
                // Because the clone is stored under the ID just assigned, the next
                // `ContainsAutoHiddenLineDiffID` check sees it and the following clone cannot
                // reuse it.
                this.autoHiddenLineDiffItems[nextID] = copyAutoHiddenLineDiffItems[index];
                ++nextID;
            }

            // 余白のコピー
            // 今ビューポートIDが登録されているものをコピー元としてやるべきだけど、次のビューポートをコピーする
            // ときに困るので、ビューポートに登録されているかどうかは関係なしとする
            // 多分、コピーした図形は１つなのでその図形に登録されているのをコピーすれいいかと
            Dictionary<uint, double> copygapSs = new Dictionary<uint, double>();
            // Entries already under the copy ID are dropped and the source entry is added again
            // under the copy ID. Because of that exclusion, `Add` never meets a duplicate key.
            foreach (uint id in this.gapSs.Keys)
            {
                if (id != copyViewportID)
                    copygapSs.Add(id, this.gapSs[id]);
                if (id == sourceViewportID)
                    copygapSs.Add(copyViewportID, this.gapSs[id]);
            }
            this.gapSs = copygapSs;

            // End gaps are rebuilt by the same rule as start gaps.
            Dictionary<uint, double> copygapEs = new Dictionary<uint, double>();
            foreach (uint id in this.gapEs.Keys)
            {
                if (id != copyViewportID)
                    copygapEs.Add(id, this.gapEs[id]);
                if (id == sourceViewportID)
                    copygapEs.Add(copyViewportID, this.gapEs[id]);
            }
            this.gapEs = copygapEs;

            // 手動隠線もコピー
            foreach (ManualHiddenLineItem manualLineInfo in this.manualHiddenLineRanges.Values)
            {
                // Manual hidden lines are shared rather than cloned: the copy viewport's ID is
                // added to each range that already applies to the source.
                if (manualLineInfo.ViewportIDs.Contains(sourceViewportID))
                    manualLineInfo.ViewportIDs.Add(copyViewportID);
            }
        }

        /// <summary>
        /// 指定ビューポートの尺度が変更したとき
        /// </summary>
        /// <param name="viewportID">尺度が変更されたビューポートのID</param>
        public override void ChangeViewportScale(uint viewportID)
        {
            // The viewport ID is not used: hidden-line marks are refreshed for the whole entity
            // whenever any viewport's scale changes.
            this.UpdateHiddenLineMarks();
        }

        /// <summary>
        /// 所属図形内ゾーン一覧を取得する
        /// ※中でGetZoneInnerLinesWithOutsideLineを使っているので、ゾーンエンティティに対するチェックモードが
        /// 有効になっている必要がある
        /// </summary>
        /// <param name="categoryName">ゾーンの種類の名前</param>
        /// <param name="isContainExternal">外部参照のゾーンを含める場合はtrue</param>
        /// <param name="existUnsetZone">未設定ゾーンの存在確認</param>
        /// <returns>ゾーンの名前一覧</returns>
        public override List<string> GetDependOnZoneList(string categoryName, bool isContainExternal, ref bool existUnsetZone)
        {
            // The flag is reset on entry, so it reports only this wire.
            existUnsetZone = false;

            // Lengths are summed per zone name as `DistanceE - DistanceS` over all lines. Lines
            // with no zone name set `existUnsetZone` instead of adding length.
            List<string> zoneNameList = new List<string>();
            List<string> noneCalcZone = new List<string>();
            Dictionary<string, double> zoneLengthDic = new Dictionary<string, double>();
            // ゾーン名称と長さを工面するために必要な相当ラインを拡張子を含めて取得する
            ZoneLines lines = this.GetZoneInnerLinesWithOutsideLine(categoryName, this.StartPoint, this.EndPoint, isContainExternal);
            // ゾーンリストを作る
            if (lines != null && lines.Count > 0)
            {
                foreach (ZoneLine zone in lines)
                {
                    if (!string.IsNullOrEmpty(zone.ZoneName))
                    {
                        if (!zoneNameList.Contains(zone.ZoneName))
                        {
                            zoneNameList.Add(zone.ZoneName);
                            // The first line of a zone starts its total. Later lines of the same
                            // zone add to it, so lines A 0–5 and A 5–8 give A a total of 8.
                            zoneLengthDic[zone.ZoneName] = zone.DistanceE - zone.DistanceS;
                        }
                        else
                        {
                            double length = zone.DistanceE - zone.DistanceS;
                            double lalelength = zoneLengthDic[zone.ZoneName] + length;
                            zoneLengthDic[zone.ZoneName] = lalelength;
                        }
                    }
                    else
                    {
                        existUnsetZone = true;
                    }
                }
            }

            // 該当のゾーンが存在しない場合
            if (zoneNameList.Count == 0)
            {
                // With no named zone, an empty list is returned.
                return noneCalcZone;
            }

            // 使用順でソートしたゾーンのリストを作る
            if (zoneNameList.Count > 1)
            {
                // ゾーンの種類を使用した順で並べ替え
                ZoneSetting zoneSetting = this.Database.ZoneSetting;
                // External-reference zones use the settings that include externals, so their
                // category order is available.
                if (isContainExternal)
                {
                    zoneSetting = this.Database.ZoneSettingWithExternal;
                }
                ZoneCategory category = zoneSetting[categoryName];
                //該当ゾーンが存在しない場合は、並び替えを行わない
                if (category != null)
                {
                    // Names are reordered by the category's usage order. If the category is
                    // missing, the order in which the names were met is kept.
                    zoneNameList.Sort(new StringListComparer(category.GetUsingNames()));
                }
            }

            foreach (string name in zoneNameList)
            {
                // Only zones with a non-zero total are returned. Example: A = 8 and B = 0 give
                // [A].
                if (!Calc.IsNearZero(zoneLengthDic[name]))
                {
                    noneCalcZone.Add(name);
                }
            }
            //未設定ゾーンの存在確認
            if (!existUnsetZone && noneCalcZone.Count == 0 && zoneNameList.Count != 0)
            {
                // 一番上のゾーンひとつだけ計算対象
                noneCalcZone.Add(zoneNameList[0]);
            }
            return noneCalcZone;
        }

        /// <summary>
        /// 通線計算で所属しているゾーンの情報を取得する
        /// </summary>
        /// <param name="zoneCategoryNameList">通線計算に必要なゾーンの種類一覧</param>
        /// <param name="aggregateZones">ゾーンごとの経路と長さを確認するために必要な情報を抜いて、再計算を行うクラス</param>
        /// <returns>ゾーンの情報</returns>
        public override PropertiesOnZones GetBelongZonePropertyData(List<string> zoneCategoryNameList, AggregateZones aggregateZones, bool isContainExternal, bool ignoreBendRoute)
        {
            // 使用しない場合は中の情報も空にしておく
            aggregateZones.ClearData();

            // Route geometry is built relative to the external base point for externally
            // referenced entities and relative to the origin otherwise.
            PropertiesOnZones propertiesOnZones = new PropertiesOnZones();
            Point basePoint = new Point(0, 0, 0);
            if (this.IsExternal)
            {
                basePoint = this.ExternalBasePoint;
            }
            // ゾーンごとの経路情報を集計する
            this.GetWireShortestLength(aggregateZones, false, false, isContainExternal);

            foreach (AggregateZone zone in aggregateZones)
            {
                // Each zone must be a `PropertySaveZone`; any other type makes the cast throw
                // `InvalidCastException`. Zones with no entries are skipped.
                PropertySaveZone zoneDatas = (PropertySaveZone)zone;
                if (zoneDatas.Count == 0)
                { continue; }
                // Zone data is merged before iterating, so `Count` and the indices below refer to
                // the merged entries.
                zoneDatas.UnionZoneData(false);

                PropertiesOnZone propertiesOnZone = new PropertiesOnZone();
                propertiesOnZone.SetZoneName(zone);
                for (int currentIndex = 0; currentIndex < zoneDatas.Count; currentIndex++)
                {
                    // One property container is made per route entry, using the wire's bend
                    // radius.
                    PropertyDataOnZone container = zoneDatas[currentIndex].CreateGeometryDataForRoute(basePoint,
                                       this.BendRadius, true);

                    //長さ
                    double length = zoneDatas[currentIndex].StraightLength;
                    container.AddData("Aggregate.StraightLineLength", length);
                    //平面長
                    double planLength = zoneDatas[currentIndex].RightAngleLength;
                    container.AddData("Aggregate.RightAngleLength", planLength);
                    //最短長
                    double shortestLength = zoneDatas[currentIndex].ShortestLength;
                    container.AddData("Aggregate.ShortestLength", shortestLength);

                    double sectionWireLengthSigned = 0.0d;
                    // Section distances are recorded both signed and as absolute values. When
                    // unavailable, both keys are added as empty data so every container has the
                    // same keys.
                    if (zoneDatas[currentIndex].TryGetStartSectionDistanceLength(ref sectionWireLengthSigned))
                    {
                        //断面部方向値付き相対架空実長さ
                        container.AddData("Aggregate.StartSectionDistanceSigned", sectionWireLengthSigned);

                        string key = "Aggregate.StartSectionDistance";
                        //断面部相対架空実長さ
                        container.AddData(key, System.Math.Abs(sectionWireLengthSigned));
                    }
                    else
                    {
                        //断面部方向値付き相対架空実長さ
                        container.AddEmptyData("Aggregate.StartSectionDistanceSigned");

                        string key = "Aggregate.StartSectionDistance";
                        //断面部相対架空実長さ
                        container.AddEmptyData(key);
                    }
                    if (zoneDatas[currentIndex].TryGetEndSectionDistanceLength(ref sectionWireLengthSigned))
                    {
                        //断面部方向値付き相対架空実長さ
                        container.AddData("Aggregate.EndSectionDistanceSigned", sectionWireLengthSigned);

                        string key = "Aggregate.EndSectionDistance";
                        //断面部相対架空実長さ
                        container.AddData(key, System.Math.Abs(sectionWireLengthSigned));
                    }
                    else
                    {
                        //断面部方向値付き相対架空実長さ
                        container.AddEmptyData("Aggregate.EndSectionDistanceSigned");

                        string key = "Aggregate.EndSectionDistance";
                        //断面部相対架空実長さ
                        container.AddEmptyData(key);
                    }

                    //余長
                    if (zoneDatas[currentIndex].TryGetStartExtraLength(ref sectionWireLengthSigned))
                    {
                        container.AddData("Aggregate.StartExtraLength", sectionWireLengthSigned);
                    }
                    else
                    {
                        container.AddEmptyData("Aggregate.StartExtraLength");
                    }
                    if (zoneDatas[currentIndex].TryGetEndExtraLength(ref sectionWireLengthSigned))
                    {
                        container.AddData("Aggregate.EndExtraLength", sectionWireLengthSigned);
                    }
                    else
                    {
                        container.AddEmptyData("Aggregate.EndExtraLength");
                    }

                    propertiesOnZone.Add(container);
                }

                // A zone is added only after all its entries have been processed, so each
                // `PropertiesOnZone` is complete when it is added.
                propertiesOnZones.Add(propertiesOnZone);
            }

            return propertiesOnZones;
        }

        #endregion
    }
}
