using System;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Drawing.Layout;
using ArchiBaseLine = ValleLia.Entities.Architecture.ArchiBaseLine;

namespace ValleLia.Commands
{
    /// <summary>
    /// Model Space内で起動する工具を表します。
    /// </summary>
    public abstract partial class Command
    {
        #region [SelectedPoint生成メソッド]

        /// <summary>
        /// XLINEからSnapPointを生成します。
        /// シンボルの配置場所の家具XLINE用
        /// </summary>
        protected SelectedPoint CreateSelectedPointOnXline(DrawingPanel drawingPanel, IDrawingSurface drawingSurface, DbEntity entity, string parameterName, Point selectPoint)
        {
            // Both strings start empty and are filled by GetParameter. The indexed parameters
            // "[0]" and "[1]" hold the line's base point and a second point on it, as text that
            // Point.Parse reads.
            string str0 = "";
            string str1 = "";

            // Both parameters must exist; if either is missing the method skips to the end and
            // returns null, so callers must handle a null result.
            if (entity.GetParameter(parameterName + "[0]", ref str0)
                && entity.GetParameter(parameterName + "[1]", ref str1))
            {
                // At most one of these casts succeeds for a given surface. If the surface is
                // neither a Viewport nor a Layout, both are null and the result gets no layout and
                // no viewport.
                Viewport viewport = drawingSurface as Viewport;

                Layout layout = drawingSurface as Layout;

                {
                    //長さ1000のライン
                    SearchOnXLinePoint xLine = new SearchOnXLinePoint();

                    xLine.BasePoint = Point.Parse(str0);
                    // Only the direction towards the second point is kept. For example, "[0]" =
                    // (0,0,0) and "[1]" = (5,0,0) give v = (5,0,0), a unit vector (1,0,0) and a
                    // Vector of (1000,0,0), whatever the distance between the two points.
                    Point v = Point.Parse(str1) - xLine.BasePoint;
                    xLine.Vector = v.UnitVector() * 1000;

                    // Only the base point is shifted by ExternalBasePoint for an external entity;
                    // the vector is a difference of two points and needs no shift.
                    if (entity.IsExternal)
                    {
                        //外部参照
                        xLine.BasePoint += entity.ExternalBasePoint;
                    }

                    // The ...ForSearch copies are the values mapped into viewport space, while
                    // BasePoint and Vector stay in model coordinates.
                    xLine.BasePointForSearch = xLine.BasePoint;
                    xLine.VectorForSearch = xLine.Vector;

                    // The pick point gets the same matrix and then the same scale as the line, so
                    // line and pick point share one coordinate space before UpdatePoint; without a
                    // viewport all of them stay in model space.
                    if (viewport != null)
                    {
                        //ビューポート内
                        xLine.BasePointForSearch *= viewport.TransformMatrix;
                        xLine.BasePointForSearch *= viewport.TransformScale;

                        xLine.VectorForSearch *= viewport.TransformMatrix;
                        xLine.VectorForSearch *= viewport.TransformScale;

                        selectPoint *= viewport.TransformMatrix;
                        selectPoint *= viewport.TransformScale;
                    }

                    // The prefix is the parameter name without an index. xLine.PropertyName, read
                    // after UpdatePoint, is copied into both SearchPropertyName and PropertyName
                    // of the result.
                    xLine.PropertyNamePrefix = parameterName;

                    xLine.IsBoth = true;

                    // Called only after every search field and the transformed pick point are set;
                    // xLine.Point and xLine.PropertyName are read from the search item right after
                    // this call.
                    xLine.UpdatePoint(selectPoint);

                    SelectedPoint result = new SelectedPoint();

                    result.DrawingPanel = drawingPanel;

                    // A viewport's own layout is used when there is a viewport; otherwise the
                    // surface cast as a Layout, possibly null, is stored.
                    if (viewport != null)
                    {
                        result.Layout = viewport.Layout;
                    }
                    else
                    {
                        result.Layout = layout;
                    }

                    result.Viewport = viewport;

                    // Exactly one of SearchEntity and SearchExternalEntity is set, depending on
                    // IsExternal, so code reading the result can tell an external reference from a
                    // local entity.
                    result.SearchEntity = entity.IsExternal ? null : entity;
                    result.SearchExternalEntity = entity.IsExternal ? entity : null;

                    result.SearchPropertyName = xLine.PropertyName;

                    result.SearchPointType =  SearchPointType.Construction;
                    result.SearchOSnapType =  OSnapType.Nearest;

                    // Entity mirrors SearchEntity, so it is null for an external entity even
                    // though a point was produced.
                    result.Entity = result.SearchEntity;
                    result.PropertyName = xLine.PropertyName;
                    result.Point = xLine.Point;
                    result.SearchPointItem = xLine;

                    //配置平面（法線と方向ベクトル）
                    if (result.Viewport != null)
                    {
                        // The search copies are reset to the model values and get the viewport
                        // transform and scale once again here.
                        xLine.BasePointForSearch = xLine.BasePoint;
                        xLine.VectorForSearch = xLine.Vector;
                        xLine.BasePointForSearch *= result.Viewport.TransformMatrix;
                        xLine.BasePointForSearch *= result.Viewport.TransformScale;

                        xLine.VectorForSearch *= result.Viewport.TransformMatrix;
                        xLine.VectorForSearch *= result.Viewport.TransformScale;

                        // With a viewport the placement plane comes from the viewport's drawing
                        // plane. Without one it defaults to the XY plane, with normal Z and
                        // direction X.
                        result.Normal = result.Viewport.DrawingPlaneNormal;
                        result.Vector = result.Viewport.DrawingPlaneVector;
                    }
                    else
                    {
                        result.Normal = Point.ZVector;
                        result.Vector = Point.XVector;
                    }

                    return result;
                }
            }

            // Reached only when one of the two indexed parameters is missing.
            return null;
        }

        /// <summary>
        /// XLINEからSnapPointを生成します。
        /// シンボルの配置場所の家具XLINE用
        /// </summary>
        protected SelectedPoint CreateSelectedPointOnXline(DrawingPanel drawingPanel, IDrawingSurface drawingSurface, DbEntity entity, string parameterName)
        {
            // Only the "[0]" point is read here; the check for "[1]" is left to the overload
            // called at the end.
            string str = "";

            if (!entity.GetParameter(parameterName + "[0]", ref str))
            {
                return null;
            }

            // The pick point is the line's own stored base point. It is shifted for external
            // entities in the same way the overload shifts the line, so both agree in model space
            // before any viewport mapping.
            Point selectPoint = Point.Parse(str);

            if (entity.IsExternal)
            {
                //外部参照
                selectPoint += entity.ExternalBasePoint;
            }

            // A null from the overload passes straight through to the caller, just like the early
            // return above.
            return CreateSelectedPointOnXline(drawingPanel, drawingSurface, entity, parameterName, selectPoint);
        }

        /// <summary>
        /// FloorHeightLineからSnapPointを作成して返します。
        /// </summary>
        /// <returns>SelectedPoint</returns>
        protected SelectedPoint CreateSelectedPointOnFloorLine(DrawingPanel drawingPanel, Viewport viewport, int index)
        {
            // The viewport must be non-null and the index must lie in 0..FloorCount-1. Any other
            // index, such as a negative one, gives null, which CreateFloorLineSelectedPoints
            // checks before adding a point.
            if (viewport != null && index >= 0 && index < database.FloorHeightSetting.FloorCount)
            {
                SearchOnXLinePoint xLine = new SearchOnXLinePoint();

                // The line lies at the floor's height. For a floor height of 3000 the base point
                // is (0, 0, 3000), and it runs 1000 units along the viewport's base-plane
                // direction.
                xLine.BasePoint = new Point(0, 0, this.database.FloorHeightSetting[index]);

                xLine.Vector = viewport.BasePlaneVector * 1000;

                // Matrix first, then scale, as in the XLINE builder, applied to copies so
                // BasePoint and Vector stay in model coordinates.
                xLine.BasePointForSearch = xLine.BasePoint * viewport.TransformMatrix * viewport.TransformScale;
                xLine.VectorForSearch = xLine.Vector * viewport.TransformMatrix * viewport.TransformScale;

                string floorName = this.database.FloorHeightSetting.get_FloorName(index);

                // The floor name takes the place that a parameter name has in the XLINE builder,
                // and "[0]" is appended to form the property name.
                xLine.PropertyNamePrefix = floorName;
                xLine.PropertyName = floorName + "[0]";
                // The point is set directly to the base point instead of calling UpdatePoint, so
                // the result always sits at (0, 0, height) in model space; there is no pick point
                // to match.
                xLine.Point = xLine.BasePoint;

                xLine.IsBoth = true;

                // No SearchEntity or Entity is set, because a floor line comes from the floor
                // height settings and not from a database entity; the FloorLevel snap type marks
                // this case.
                SelectedPoint result = new SelectedPoint();

                result.DrawingPanel = drawingPanel;
                result.Layout = viewport.Layout;
                result.Viewport = viewport;

                result.SearchPropertyName = xLine.PropertyName;

                result.SearchPointType =  SearchPointType.Construction;
                result.SearchOSnapType = OSnapType.FloorLevel;

                result.Point = xLine.Point;
                result.SearchPointItem = xLine;

                result.Normal = viewport.DrawingPlaneNormal;
                result.Vector = viewport.DrawingPlaneVector;

                return result;
            }

            return null;
        }

        /// <summary>
        /// 指定した座標に隣接するArchiBaseLineのSelectPointを取得する。
        /// </summary>
        protected List<SelectedPoint> CreateArchiBaseLineSelectedPoints(DrawingPanel drawingPanel, Viewport viewport, Point point)
        {
            List<SelectedPoint> result = new List<SelectedPoint>();

            // データベースからArchiBaseLineたちのリストを取得する

            ArchiBaseLineList current;

            // ID 0 builds the list on the spot from every ArchiBaseLine entity through
            // GetArchiBaseLine; any other ID uses the list the database keeps for that viewport
            // ID. The viewport must be non-null, as its ID is read without a check.
            if (viewport.ID == 0)
            {
                current = new ArchiBaseLineList();

                foreach (DbEntity entity in database.get_Entities(typeof(ArchiBaseLine)))
                {
                    entity.GetArchiBaseLine(viewport, current);
                }
            }
            else
            {
                current = database.get_ArchiBaseLineList(viewport.ID);
            }

            // Up to four neighbours are looked up around the point: the next and previous base
            // line along X and along Y. Any of them may be null, and null entries are skipped
            // below.
            ArchiBaseLineList.Item[] items = new ArchiBaseLineList.Item[4];
            items[0] = current.GetNextItemX(point);
            items[1] = current.GetPrevItemX(point);
            items[2] = current.GetNextItemY(point);
            items[3] = current.GetPrevItemY(point);

            for (int i = 0; i < 4; i++)
            {
                ArchiBaseLineList.Item item = items[i];

                if (item != null)
                {
                    // Each item carries only an ID, so the entity is fetched again; an ID that
                    // FindEntity cannot resolve is skipped.
                    DbEntity entity = database.FindEntity(item.ID);

                    if (entity != null)
                    {
                        // Every candidate CreateSelectedPoints returns for that entity at the
                        // given point is appended, so one base line can add several points.
                        List<SelectedPoint> points = CreateSelectedPoints(drawingPanel, viewport, entity, point);

                        result.AddRange(points);
                    }
                }
            }

            // Every collected point is relabelled as FloorLevel after collection, replacing
            // whatever snap type CreateSelectedPoints gave it.
            foreach (SelectedPoint sp in result)
            {
                sp.SearchOSnapType =  OSnapType.FloorLevel;
            }

            return result;
        }

        /// <summary>
        /// 指定した高さに隣接するFloorHeightLineのSelectPointを取得する。
        /// </summary>
        protected List<SelectedPoint> CreateFloorLineSelectedPoints(DrawingPanel drawingPanel, Viewport viewport, Point point)
        {
            List<SelectedPoint> result = new List<SelectedPoint>();

            // Both flags must be true; otherwise the list comes back empty, never null.
            if (viewport.EnabledFloorHeightLine && viewport.CanDrawFloorHeightLine)
            {
                // Only the height of the point is used; X and Y play no part in choosing floors.
                double z = point.Z;

                // GetNextIndex and GetPrevIndex pick the neighbouring floors for z. An index
                // outside the floor range makes CreateSelectedPointOnFloorLine return null, so the
                // list ends up with zero, one or two points.
                int index = database.FloorHeightSetting.GetNextIndex(z);

                SelectedPoint selectedPoint = CreateSelectedPointOnFloorLine(drawingPanel, viewport, index);

                if (selectedPoint != null)
                {
                    result.Add(selectedPoint);
                }

                index = database.FloorHeightSetting.GetPrevIndex(z);

                selectedPoint = CreateSelectedPointOnFloorLine(drawingPanel, viewport, index);

                if (selectedPoint != null)
                {
                    result.Add(selectedPoint);
                }
            }

            return result;
        }

        /// <summary>
        /// 指定したSearchPointsが垂直かどうかを返す。
        /// </summary>
        protected bool IsSearchPointVertial(Point vector, SearchPoint searchPoint)
        {
            double value1;
            double value2;

            // SearchOnLinePoint and SearchOnXLinePoint are handled the same way through their Line
            // property; any other SearchPoint, or null, gives false.
            SearchOnLinePoint lp = searchPoint as SearchOnLinePoint;

            if (lp != null)
            {
                // The values ComponentsOfVector gives for the line's start and end are compared
                // with Calc.IsNearValue; nearly equal values mean the line counts as vertical
                // relative to vector.
                value1 = lp.Line.S.ComponentsOfVector(vector);
                value2 = lp.Line.E.ComponentsOfVector(vector);

                return Calc.IsNearValue(value1, value2);
            }
            else
            {
                SearchOnXLinePoint xLine = searchPoint as SearchOnXLinePoint;

                if (xLine != null)
                {
                    value1 = xLine.Line.S.ComponentsOfVector(vector);
                    value2 = xLine.Line.E.ComponentsOfVector(vector);

                    return Calc.IsNearValue(value1, value2);
                }
            }

            return false;
        }

        #endregion

        #region [ファイルの重複回避]

        /// <summary>
        /// 指定した全てのファイル名から重複を回避した画像出力用のファイル名を作成して返します。
        /// </summary>
        protected string CountUpFilename(IEnumerable<string> existsFilenames, string path)
        {
            // Numbering starts at 2, so the first alternative is "name(2)"; the unnumbered name
            // counts as the first.
            int serialNumber = 2;
            string result;

            // Entries are matched against a bare file name with extension using the default,
            // case-sensitive string comparer, so they must be file names without folders to match.
            HashSet<string> current = new HashSet<string>(existsFilenames);

            string path1 = System.IO.Path.GetFileNameWithoutExtension(path);
            string path2 = System.IO.Path.GetExtension(path);

            result = path1;

            // A free name is kept unchanged. Example: for "C:\out\plan.png" with existing
            // "plan.png" and "plan(2).png", the loop tries "plan(2)" and finds it taken, then
            // tries "plan(3)" and finds it free, so the result is "C:\out\plan(3).png".
            if (current.Contains(path1 + path2))
            {
                do
                {
                    result = path1 + "(" + serialNumber + ")";

                    // The counter stops at int.MaxValue instead of overflowing, and the loop then
                    // ends with the last name it built.
                    if (serialNumber >= int.MaxValue)
                    {
                        break;
                    }

                    serialNumber++;
                }
                while (current.Contains(result + path2));
            }

            // The chosen name goes back into the input path's directory with the original
            // extension.
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), result + path2);
        }

        #endregion
        #region [変更部材の情報]

        /// <summary>
        /// 変更部材の情報を表します(Undo用情報)。
        /// </summary>
        protected internal partial class ChangePartsBackupInfo
        {
            /// <summary>
            /// 部材名称を取得または設定します。
            /// </summary>
            public string PartsName;
            /// <summary>
            /// 型番を取得または設定します。
            /// </summary>
            public string TypeNumber;
            /// <summary>
            /// 部材情報キー、極性、値、単位、種別情報コードの配列を取得または設定します。
            /// </summary>
            public PartsDatas PartsInformationProperties;
            /// <summary>
            /// 係数等の設定箇所のデータ群（プロパティ名から値）を取得または設定します。
            /// </summary>
            public SettingsProvider ParametricValues;
            /// <summary>
            /// 品名コードを取得または設定します。
            /// </summary>
            public string PartsCode;
            /// <summary>
            /// 品名サブコードを取得または設定します。
            /// </summary>
            public string PartsSubCode;
            /// <summary>
            /// 部材IDを取得または設定します。
            /// </summary>
            public PartsID PartsID;
            /// <summary>
            /// 部材リビジョンIDを取得または設定します。
            /// </summary>
            public string PartsRevisionID;
            /// <summary>
            /// 部材の移動基点を取得または設定します。
            /// </summary>
            public Point MoveBasePoint;
            /// <summary>
            /// このインスタンスの値に部材の連結情報（延長含む）を配置を格納します。
            /// </summary>
            public ChainedItems ChainedItems;
            /// <summary>
            /// このインスタンスの値に部材の連結情報（配管専用）を配置を格納します。
            /// </summary>
            public ChainedItems ExChainedItems;
            /// <summary>
            /// 集計する、しないを指定します。
            /// </summary>
            public bool NonAggregate;
            /// <summary>
            /// 集計グループ(キー)を取得または設定します。
            /// </summary>
            public string AggregateGroupKey;
            /// <summary>
            /// 集計グループ1を取得または設定します。
            /// </summary>
            public string AggregateGroup1;
            /// <summary>
            /// 集計グループ2を取得または設定します。
            /// </summary>
            public string AggregateGroup2;
            /// <summary>
            /// 集計グループ3を取得または設定します。
            /// </summary>
            public string AggregateGroup3;
            /// <summary>
            /// 記号部材IDを取得または設定します。
            /// </summary>
            public string DesignSymbolPartsID;
            /// <summary>
            /// 記号部材リビジョンIDを取得または設定します。
            /// </summary>
            public string DesignSymbolPartsRevID;
            /// <summary>
            /// 記号部材の標準行列を取得または設定します。
            /// </summary>
            public string DesignSymbolDefaultMatrix;
            /// <summary>
            /// 設備記号が幅行列をもつかどうかを取得または設定します。
            /// </summary>
            public bool IsSymbolWH;
            /// <summary>
            /// 設備記号の表示比率(W:幅)を取得または設定します。
            /// </summary>
            public SymbolRatioByViewScale SymbolRatioByViewScaleW;
            /// <summary>
            /// 設備記号の表示比率(H:高さ)を取得または設定します。
            /// </summary>
            public SymbolRatioByViewScale SymbolRatioByViewScaleH;
            /// <summary>
            /// 記号部材または設備記号の{部材|図形}スケールを取得または設定します。
            /// </summary>
            public double SingleScale;
            /// <summary>
            /// 記号部材または設備記号の{部材|図形}スケールを取得または設定します。
            /// </summary>
            public double SingleScaleW;
            /// <summary>
            /// 記号部材または設備記号の{部材|図形}スケールを取得または設定します。
            /// </summary>
            public double SingleScaleH;
            /// <summary>
            /// 記号部材の{部材|図形}スケールをペーパー座標系固定にするかどうかを取得または設定します。
            /// </summary>
            public bool SinglePaperMode;
            /// <summary>
            /// 設備記号の標準尺度1/nを取得または設定します。
            /// </summary>
            public double SingleBaseScale;
            /// <summary>
            /// 配管断熱付き標準オブジェクトの集約モードかどうかを取得または設定します。
            /// </summary>
            public bool IsDefInsulationEnt;
            /// <summary>
            /// 風量を取得または設定します。
            /// </summary>
            public double AirVolume;
            /// <summary>
            /// 幹線・分岐線のメイン幹線部材IDを格納するプロパティを取得または設定します。
            /// </summary>
            public uint ElParentMainLineID;
            /// <summary>
            /// 電気の設定値（運転電流等）を表すDictionary
            /// </summary>
            public Dictionary<string, string> ElAppPropValDic;
            /// <summary>
            /// 照明配置 配光データ等プロパティデータ
            /// </summary>
            public PartsDatas LpLightingProperties;
            /// <summary>
            /// 非常灯かどうか
            /// </summary>
            public bool LpIsEmergencyLighting;
            /// <summary>
            /// ゾーンプロパティ
            /// </summary>
            public ZoneProperties ZoneProperties;
            /// <summary>
            /// 対象室
            /// </summary>
            public string TargetRooms;
            /// <summary>
            /// 連結部材の結線位置を表します。
            /// </summary>
            public ConnectedTypes ConnectedType;

            /// <summary>
            /// 変更部材の情報（Undo用情報）クラスを作成します。
            /// </summary>
            public ChangePartsBackupInfo(FacilityEntity fEntity, IDrawingSurface drawingSurface)
            {
                // Name and type number are read for every entity; a Support, or any subclass
                // matched by IsInstanceOfType, then gets the aggregate machine name and model
                // number instead.
                PartsName = fEntity.GetPropertyValue("名称", true);
                TypeNumber = fEntity.GetPropertyValue("型番", true);

                if (typeof(Support).IsInstanceOfType(fEntity))
                {
                    //架台の部材選択UndoだけComponent配下の部材(架台の場合は架台部材)の名称と型番にする
                    PartsName = fEntity.GetAggregateMachineName(true);
                    TypeNumber = fEntity.GetAggregateModelNumber(true);
                }

                //集計グループ
                fEntity.GetParameter("AggregateGroupKey", ref AggregateGroupKey);
                // The group values are first read from parameters. The property loop below
                // overwrites each one when the entity also has a non-parametric property of the
                // same name, so the property value wins.
                fEntity.GetParameter("AggregateGroup1", ref AggregateGroup1);
                fEntity.GetParameter("AggregateGroup2", ref AggregateGroup2);
                fEntity.GetParameter("AggregateGroup3", ref AggregateGroup3);

                // Only keys whose type is ParametricSettings get past the first check in the loop.
                // Every other key is skipped, although the four aggregate keys are copied into
                // their fields before skipping.
                PartsInformationProperties = new PartsDatas();

                foreach (string propertyKey in fEntity.GetPropertyKeys(true))
                {
                    if (fEntity.GetPropertyType(propertyKey, true) != PartsDataTypes.ParametricSettings)
                    {
                        if (propertyKey.StartsWith("Aggregate"))
                        {
                            if (propertyKey == "AggregateGroupKey")
                            {
                                AggregateGroupKey = fEntity.GetPropertyValue(propertyKey);
                            }
                            else if (propertyKey == "AggregateGroup1")
                            {
                                AggregateGroup1 = fEntity.GetPropertyValue(propertyKey);
                            }
                            else if (propertyKey == "AggregateGroup2")
                            {
                                AggregateGroup2 = fEntity.GetPropertyValue(propertyKey);
                            }
                            else if (propertyKey == "AggregateGroup3")
                            {
                                AggregateGroup3 = fEntity.GetPropertyValue(propertyKey);
                            }
                        }

                        continue;
                    }

                    // Of the ParametricSettings keys, only those IsPartsInformationKey accepts are
                    // stored, each with value, unit, type, stem info code and stem-link flag.
                    if (!IsPartsInformationKey(propertyKey))
                    {
                        continue;
                    }

                    PartsInformationProperties.SetData(
                        propertyKey,
                        fEntity.GetPropertyValue(propertyKey, true),
                        fEntity.GetPropertyUnit(propertyKey),
                        fEntity.GetPropertyType(propertyKey, true),
                        fEntity.GetPropertyStemInfoCode(propertyKey, true), fEntity.GetPropertyIsStemLinkProperties(propertyKey)
                        );

                }

                // The value parameters are kept as a whole, separate from the filtered property
                // list above.
                ParametricValues = fEntity.GetValueParameters();

                PartsCode = fEntity.GetPartsCode(true);
                PartsSubCode = fEntity.GetPartsSubCode(true);
                PartsID = fEntity.PartsID;
                PartsRevisionID = fEntity.PartsRevisionID;

                // The ConnectedType loop at the end of the constructor reads this Clone result,
                // not the entity's own collection.
                ChainedItems = fEntity.ChainedItems.Clone();
                ExChainedItems = GetExtendChainedItems(fEntity);

                //シングル選択時の尺度を固定化
                SinglePaperMode = fEntity.SinglePaperMode;
                // Paper mode and base scale are copied as they are, unlike SingleScale below,
                // which is multiplied by the viewport factor.
                SingleBaseScale = fEntity.SingleBaseScale;

                //配管断熱付き標準オブジェクトの集約モード
                IsDefInsulationEnt = fEntity.IsDefInsulationEnt();

                AirVolume = fEntity.AirVolumeInput;

                string str;
                {
                    // MoveBasePoint is filled only for a pipe cell that is not a design symbol and
                    // has a CellCrossPoint parameter; in every other case it keeps its default
                    // value.
                    if (fEntity.IsPipe_PartsCell() && !fEntity.IsDesignSymbol())
                    {
                        //配管要素
                        string cellCrossPoint = null;
                        if (fEntity.GetParameter("CellCrossPoint", ref cellCrossPoint))
                        {
                            //クロス平面内の座標
                            Point crossPoint = Point.Parse(cellCrossPoint);

                            //クロス平面法線ベクトル
                            Point parentNormal = fEntity.Normal;

                            //親クロスの配置位置
                            Point parentDef = Plane.Project(fEntity.BasePoint, parentNormal, crossPoint);

                            //部材の配置位置からクロスの配置位置の距離を求める
                            Point distance = fEntity.BasePoint - parentDef;

                            // The stored value is an offset, the entity base point minus the
                            // position Plane.Project gives from the base point, the normal and the
                            // cross point, and not an absolute position.
                            MoveBasePoint = distance;
                        }
                    }
                }

                NonAggregate = fEntity.NonAggregate;

                // The design-symbol IDs and default matrix are set only for design symbols; for
                // any other entity they stay null.
                if (fEntity.IsDesignSymbol())
                {
                    DesignSymbolPartsID = fEntity.DesignSymbolPartsID;
                    DesignSymbolPartsRevID = fEntity.DesignSymbolPartsRevID;
                    DesignSymbolDefaultMatrix = fEntity.GetPropertyValue("DefaultMatrix");
                }

                // This flag decides both how the W and H scales are taken and which ratio objects
                // are cloned further down.
                IsSymbolWH = fEntity.EnablePropertySingleSizeAxis;

                SingleScale = fEntity.SingleScale;

                // Without width/height axes, W and H start at 1, so after the viewport factor
                // below they equal that factor alone.
                if (IsSymbolWH)
                {
                    SingleScaleW = fEntity.SingleScaleW;
                    SingleScaleH = fEntity.SingleScaleH;
                }
                else
                {
                    SingleScaleW = 1;
                    SingleScaleH = 1;
                }

                if (drawingSurface != null)
                {
                    // With a drawing surface, all three scales are multiplied by the entity's
                    // scale for that viewport ID. For example, SingleScale 2 with a viewport scale
                    // of 0.5 stores 1, and W and H without axes become 0.5; with no surface the
                    // entity values are kept.
                    double viewportScale = fEntity.get_SingleScale(drawingSurface.ViewportID);

                    SingleScale *= viewportScale;
                    SingleScaleW *= viewportScale;
                    SingleScaleH *= viewportScale;
                }

                {
                    // Only entities implementing IUseSymbolRatioByViewScale provide ratios;
                    // otherwise both ratio fields stay null. With width/height axes, the W and H
                    // ratios are cloned separately; otherwise the single ratio is cloned into both
                    // fields.
                    IUseSymbolRatioByViewScale useSymbolRatioByViewScale = fEntity as IUseSymbolRatioByViewScale;

                    if (useSymbolRatioByViewScale != null)
                    {
                        if (IsSymbolWH)
                        {
                            SymbolRatioByViewScaleW = useSymbolRatioByViewScale.SymbolRatioByViewScaleW.Clone();
                            SymbolRatioByViewScaleH = useSymbolRatioByViewScale.SymbolRatioByViewScaleH.Clone();
                        }
                        else
                        {
                            SymbolRatioByViewScaleW = useSymbolRatioByViewScale.SymbolRatioByViewScale.Clone();
                            SymbolRatioByViewScaleH = useSymbolRatioByViewScale.SymbolRatioByViewScale.Clone();
                        }
                    }
                }

                {
                    //幹線・分岐線のメイン幹線部材IDを格納するプロパティ
                    ElParentMainLineID = fEntity.ElParentMainLineNumberID;
                }

                {
                    //電気設定で設定する値の取得
                    ElAppPropValDic = new Dictionary<string, string>();
                    // str is reused for every lookup. A key enters the dictionary only when
                    // TryGetPropertyValue returns true, so a missing property leaves no entry
                    // instead of an empty value.
                    str = null;
                    if (fEntity.TryGetPropertyValue("電気_配線余長", ref str))
                        ElAppPropValDic["電気_配線余長"] = str;

                    if (fEntity.TryGetPropertyValue("電気_負荷容量[VA]", ref str))
                        ElAppPropValDic["電気_負荷容量[VA]"] = str;
                    if (fEntity.TryGetPropertyValue("UseElLoadCapacityKVA", ref str))
                        ElAppPropValDic["UseElLoadCapacityKVA"] = str;

                    if (fEntity.TryGetPropertyValue("電気_負荷容量[kW]", ref str))
                        ElAppPropValDic["電気_負荷容量[kW]"] = str;
                    if (fEntity.TryGetPropertyValue("UseElLoadCapacityW", ref str))
                        ElAppPropValDic["UseElLoadCapacityW"] = str;

                    if (fEntity.TryGetPropertyValue("電気_相", ref str))
                        ElAppPropValDic["電気_相"] = str;

                    if (fEntity.TryGetPropertyValue("電気_電圧[V]", ref str))
                        ElAppPropValDic["電気_電圧[V]"] = str;

                    if (fEntity.TryGetPropertyValue("電気_運転時の定格電流[A]", ref str))
                        ElAppPropValDic["電気_運転時の定格電流[A]"] = str;

                    if (fEntity.TryGetPropertyValue("電気_運転時の最大電流[A]", ref str))
                        ElAppPropValDic["電気_運転時の最大電流[A]"] = str;

                    if (fEntity.TryGetPropertyValue("電気_始動方式_工事区分", ref str))
                        ElAppPropValDic["電気_始動方式_工事区分"] = str;

                    if (fEntity.TryGetPropertyValue("電気_始動方式", ref str))
                        ElAppPropValDic["電気_始動方式"] = str;

                    if (fEntity.TryGetPropertyValue("電気_移動方法", ref str))
                        ElAppPropValDic["電気_移動方法"] = str;

                    if (fEntity.TryGetPropertyValue("電気_自動オフセット", ref str))
                        ElAppPropValDic["電気_自動オフセット"] = str;

                    if (fEntity.TryGetPropertyValue("ElAppliances.BlinkPartition", ref str))
                        ElAppPropValDic["ElAppliances.BlinkPartition"] = str;
                }

                // Created for every entity, so the field is never null even when nothing is added.
                LpLightingProperties = new PartsDatas();

                // Distribution values are written only when the entity has an "Lp_Key" property
                // and GetLightDistributionData returns data; each goes in as ReadWrite with an
                // empty unit string.
                if (fEntity.ContainsProperty("Lp_Key"))
                {
                    //照明データ部材
                    LightDistributionData ldd = fEntity.GetLightDistributionData();
                    if (ldd != null)
                    {
                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_H_Name", 
                                ldd.H_Name, 
                                str, 
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_Name1", 
                                ldd.Name1, 
                                str, 
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_Flux1",
                                ldd.All_Lmp_Flux1.ToString(), 
                                str,
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_N1", 
                                ldd.All_Lmp_N1.ToString(), 
                                str, 
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_Maint",
                                ldd.All_Maint.ToString(),
                                str,
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_Lamp_Color",
                                ldd.Lamp_Color.ToString(),
                                str,
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_Wat",
                                ldd.All_Wat.ToString(),
                                str,
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_Sunpo_D",
                                ldd.SizeX.ToString(),
                                str,
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_Sunpo_W",
                                ldd.SizeY.ToString(),
                                str,
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            str = "";
                            LpLightingProperties.SetData(
                                "Lp_Sunpo_H",
                                ldd.SizeZ.ToString(),
                                str,
                                PartsDataTypes.ReadWrite);
                        }

                        {
                            // The utilization factor entry is written only when the data provides
                            // one.
                            UtilizationFactor utilizationFactor = ldd.GetUtilizationFactor();
                            if (utilizationFactor != null)
                            {
                                str = "";
                                LpLightingProperties.SetData(
                                    "Lp_UtilFactor",
                                    utilizationFactor.ToString(),
                                    str,
                                    PartsDataTypes.ReadWrite);
                            }
                        }

                        //非常灯
                        {
                            EmergencyLightingItemList list = new EmergencyLightingItemList();

                            // Emergency entries are considered only when the distribution data
                            // reports emergency lighting; otherwise no "Lp_EmergencyLighting" keys
                            // are written here.
                            bool hasLightingData = ldd.GetEmergencyLightingData(list);
                            if (hasLightingData)
                            {
                                //配置向けの照度計算用の部材に置き換える必要があるかどうか
                                bool abandonedByUser = false;

                                EmergencyLightingItemList elil =
                                    fEntity.GetDiffEmergencyLightingItemList(ref abandonedByUser);

                                // The item list is stored when GetDiffEmergencyLightingItemList
                                // returns one and abandonedByUser stays false.
                                // "Lp_EmergencyLighting.Count" then holds the count, and item keys
                                // are numbered from 0, so three items give "Lp_EmergencyLighting0"
                                // to "Lp_EmergencyLighting2".
                                if ((elil != null) && (abandonedByUser == false))
                                {
                                    int nCount = elil.Count;
                                    str = "";
                                    LpLightingProperties.SetData(
                                        "Lp_EmergencyLighting.Count",
                                        nCount.ToString(),
                                        str,
                                        PartsDataTypes.ReadWrite);

                                    {
                                        int loopIndex = 0;
                                        foreach (EmergencyLightingItem itm in elil)
                                        {
                                            str = "";
                                            LpLightingProperties.SetData(
                                                "Lp_EmergencyLighting" + loopIndex.ToString(),
                                                itm.ToString(),
                                                str,
                                                PartsDataTypes.ReadWrite);

                                            loopIndex++;
                                        }
                                    }

                                    string key = "Lp_EmergencyLighting.Illuminance";
                                    // A positive illuminance is stored; zero or less removes the
                                    // key instead.
                                    if (elil.Illuminance > 0)
                                    {
                                        str = "";
                                        LpLightingProperties.SetData(
                                            key,
                                            elil.Illuminance.ToString(),
                                            str,
                                            PartsDataTypes.ReadWrite);
                                    }
                                    else
                                    {
                                        LpLightingProperties.Remove(key);
                                    }
                                }
                                else
                                {
                                    // With no list, or one abandoned by the user, only a count of
                                    // 0 is stored.
                                    string nCount = (0).ToString();
                                    str = "";
                                    LpLightingProperties.SetData(
                                        "Lp_EmergencyLighting.Count",
                                        nCount,
                                        str,
                                        PartsDataTypes.ReadWrite);
                                }
                            }
                        }
                    }
                }

                // Runs for every entity and copies each property starting with "Lp_", plus
                // "AttachmentAngle", with its own unit and type. These SetData calls come after
                // the distribution-data ones, so for a shared key the entity's property is written
                // last.
                foreach (string propertyKey in fEntity.GetPropertyKeys(true))
                {
                    if ((!propertyKey.StartsWith("Lp_")) && propertyKey != "AttachmentAngle")
                    {
                        continue;
                    }

                    LpLightingProperties.SetData(
                        propertyKey,
                        fEntity.GetPropertyValue(propertyKey, true),
                        fEntity.GetPropertyUnit(propertyKey),
                        fEntity.GetPropertyType(propertyKey, true),
                        fEntity.GetPropertyStemInfoCode(propertyKey, true)
                        );

                }

                LpIsEmergencyLighting = fEntity.IsEmergencyLighting;

                ZoneProperties = fEntity.GetZoneProperties();

                // TargetRooms is read only when the entity enables it; otherwise it stays null.
                if (fEntity.IsEnableTargetRooms())
                {
                    //対象室
                    TargetRooms = fEntity.TargetRooms;
                }

                // ConnectedType starts at None and each chained item raises it. An extend item
                // adds Design, a non-extend item with ConnectEnd false adds Construction, and
                // having both gives Both. For example, an extend item followed by a non-extend
                // item with ConnectEnd false gives Design, then Both, and the loop stops; items
                // that are not extend and have ConnectEnd true change nothing.
                ConnectedType = ConnectedTypes.None;

                foreach (ChainedItem chainedItem in this.ChainedItems.Values)
                {
                    //結線位置
                    if (chainedItem.IsExtend())
                    {
                        //延長
                        if (ConnectedType == ConnectedTypes.Construction)
                        {
                            ConnectedType = ConnectedTypes.Both;
                        }
                        else
                        {
                            ConnectedType = ConnectedTypes.Design;
                        }
                    }
                    else if (chainedItem.ConnectEnd == false)
                    {
                        //施工配管（延長を除く）
                        if (ConnectedType == ConnectedTypes.Design)
                        {
                            ConnectedType = ConnectedTypes.Both;
                        }
                        else
                        {
                            ConnectedType = ConnectedTypes.Construction;
                        }
                    }

                    // Both is the final state, so the loop ends as soon as it is reached.
                    if (ConnectedType == ConnectedTypes.Both)
                    {
                        break;
                    }
                }
            }
        }
        #endregion

    }
}
