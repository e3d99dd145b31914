/*
 * Implements the ventilation duct entity's drawing entry points, tooltip text, aggregation
 * dispatch, cloning and dictionary-based persistence. The three public GetPrimitives overloads add
 * default arguments and funnel into a single five-argument overload. The tooltip is built from
 * application property values plus extra and optional debug text. Copy, Read and Write handle the
 * same duct-only state: size, per-key hide-area lists, section-mark flag and view IDs, per-key
 * purpose-mark points, and the hide-mark scale and flag. Read and Write must use matching keys:
 * each optional block is preceded by a boolean presence flag, and collections carry an explicit
 * count with indexed entry keys.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 通風配管
    /// </summary>
    public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
        #region 関数

        #region GetPrimitives関数

        /// <summary>
        /// 部材図形データ取得
        /// </summary>
        /// <param name="drawingSurface">描画環境</param>
        /// <param name="thisNode">対象コンテナーノード</param>
        /// <param name="clipCheck">クリップ領域判定（true：クリップする、false：クリップしない）</param>
        /// <param name="clipped">クリップされた（true：する、false：しない）</param>
        /// <returns>図形データ</returns>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode, [MarshalAs(UnmanagedType.U1)] bool clipCheck, ref bool clipped)
        {
            // Delegates to the five-argument overload and always passes false as the last
            // argument, so every public GetPrimitives path ends in that one implementation.
            return GetPrimitives(drawingSurface, ref thisNode, clipCheck, ref clipped, false);
        }

        /// <summary>
        /// 部材図形データ取得
        /// </summary>
        /// <param name="drawingSurface">描画環境</param>
        /// <param name="thisNode">対象コンテナーノード</param>
        /// <returns>ダクトの図形配列</returns>
        /// <remarks>公開関数</remarks>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode)
        {
            // Clipping is turned off for this overload, so the clipped flag starts false and
            // whatever the callee writes to it is discarded.
            bool clipped = false;
            return GetPrimitives(drawingSurface, ref thisNode, false, ref clipped);
        }

        /// <summary>
        /// 部材図形データ取得
        /// </summary>
        /// <param name="drawingSurface">描画環境</param>
        /// <returns>配管部材の図形配列</returns>
        /// <remarks>公開関数</remarks>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // No container node is available here, so a null node is passed by reference down the
            // overload chain.
            ContainerNode node = null;
            return GetPrimitives(drawingSurface, ref node);
        }

        #endregion

        #region ツールチップ関数

        /// <summary>
        /// ツールチップテキスト
        /// </summary>
        /// <param name="value">読み出し専用</param>
        public override string ToolTipMessage
        {
            get
            {
                // The message is built by concatenation; in plan mode only the extra text and the
                // optional debug text are added.
                string msg = "";

                if (!Application.PlanMode)
                {
                    // 計画モードでないとき
                    string floorName;
                    string height;
                    PropertyInfo propInfo;
                    string s;
                    string old;
                    string newValue;

                    // 配管名称
                    {
                        // The pipe name ends with a newline, so the level, height and length
                        // information appears on the second line.
                        string propName = "PartsSubSet.PipeName";

                        propInfo = Application.PropertyInfos[propName];

                        msg += GetPropertyText(propInfo);
                        msg += "\n";
                    }

                    {
                        // A flat route shows one base level and height; any other route shows the
                        // start and end values, plus the slope unless the route is vertical.
                        if (IsFlatRoute())
                        {
                            // ベースレベル名称
                            {
                                string propName = "Route.BaseFloorName";

                                propInfo = Application.PropertyInfos[propName];

                                msg += GetPropertyText(propInfo);
                            }

                            {
                                string propName = "Route.Height";

                                propInfo = Application.PropertyInfos[propName];

                                // The unit suffix is stripped so the text can be parsed as a
                                // number to decide the sign prefix; for example "300mm" becomes
                                // "300" and is shown as "+300", while a negative value keeps its
                                // own minus sign.
                                old = "mm";
                                newValue = "";

                                height = GetPropertyText(propInfo).Replace(old, newValue);

                                if (StringConvert.ToDouble(height) >= 0)
                                {
                                    msg += string.Concat("+", height);
                                }
                                else
                                {
                                    msg += string.Concat(height);
                                }
                            }
                        }
                        else
                        {
                            string floorName2;

                            // ベースレベル名称1
                            {
                                string propName = "Route.BaseFloorName1";

                                propInfo = Application.PropertyInfos[propName];

                                floorName = GetPropertyText(propInfo);

                                msg += floorName;
                            }

                            {
                                string propName = "Route.Height1";

                                propInfo = Application.PropertyInfos[propName];

                                // Here the suffix removed is " mm" with a leading space, unlike
                                // the flat-route branch above.
                                old = " mm";
                                newValue = "";

                                height = GetPropertyText(propInfo).Replace(old, newValue);

                                // The start height ends with "～" to separate it from the end
                                // value; for example "1200 mm" is shown as "+1200～".
                                if (StringConvert.ToDouble(height) >= 0)
                                {
                                    msg += string.Concat("+", height, "～");
                                }
                                else
                                {
                                    msg += string.Concat(height, "～");
                                }
                            }

                            // ベースレベル名称2
                            {
                                string propName = "Route.BaseFloorName2";

                                propInfo = Application.PropertyInfos[propName];

                                floorName2 = GetPropertyText(propInfo);

                                // The end level name is shown only when it differs from the start
                                // level, so a route on one level reads like "1FL+300～+500".
                                if (floorName2 != floorName)
                                {
                                    msg += floorName2;
                                }
                            }

                            {
                                string propName = "Route.Height2";

                                propInfo = Application.PropertyInfos[propName];

                                old = " mm";
                                newValue = "";

                                // The floorName variable is reused here to hold the end height
                                // text with its unit removed.
                                floorName = GetPropertyText(propInfo).Replace(old, newValue);

                                if (StringConvert.ToDouble(floorName) >= 0)
                                {
                                    msg += string.Concat("+", floorName);
                                }
                                else
                                {
                                    msg += string.Concat(floorName);
                                }
                            }

                            // Slope text is wrapped in parentheses and followed by a space, and it
                            // is added only for routes that are not vertical.
                            if (!IsVerticalRoute())
                            {
                                string propName = "Route.Slope";

                                propInfo = Application.PropertyInfos[propName];

                                s = ") ";
                                string s2 = "(";

                                msg += string.Concat(s2, GetPropertyText(propInfo), s);
                            }
                        }

                        // 配管長
                        {
                            string propName = "Route.Length";

                            propInfo = Application.PropertyInfos[propName];

                            // The route length uses the "b0" format argument and is preceded by a
                            // space to separate it from the height or slope text.
                            floorName = " " + GetPropertyText(propInfo, "b0");

                            msg += floorName;
                        }

                        msg += GetFabricateToolTipText();
                    }
                }

                // The extra text is appended whether or not plan mode is on.
                msg += GetAddToolTipMessage();

                // 情報ツールチップ有効
                if (Application.PartsOptionSettings.ExtendedInfoToolTip == true)
                {
                    msg += GetDebugToolTipMessage();
                }

                // GC.KeepAlive keeps this object reachable until the whole message has been built.
                GC.KeepAlive(this);

                return msg;
            }
        }

        #endregion

        #region 集計関数

        /// <summary>
        /// 集計を可に
        /// </summary>
        /// <param name="value">読み取り専用</param>
        public override bool EnableAggregate
        {
            // MarshalAs U1 marshals the boolean as a single byte when it crosses an interop
            // boundary.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 始終点状寸法値記入を可に
        /// </summary>
        /// <param name="value">読み取り専用</param>
        public virtual bool IsEnableWHNotation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 集計値の収集処理
        /// </summary>
        /// <param name="arg">集計用引数</param>
        /// <param name="aggregateFile">集計結果ファイル</param>
        /// <param name="zones">集計ゾーン情報</param>
        /// <remarks>集計対象グループのとき集計値の収集</remarks>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile, AggregateZones zones)
        {
            // Null is returned early only when a result file is given and does not contain this
            // entity's group key; with a null file no group filtering takes place.
            if (aggregateFile != null && aggregateFile.ContainsGroupKey(AggregateGroupKey) == false)
            {
                GC.KeepAlive(this);
                return null;
            }

            // The checks run in a fixed order: neck first, then rectangular cardboard duct, then
            // rectangular duct, so a duct matching more than one test is handled by the first
            // match; any duct matching none of them returns null.
            if (IsNeck())
            {
                return GetAggregateDatasOfNeck(arg);
            }

            if (IsRectCardboardDuct())
            {
                return GetAggregateDatasOfRectCardboardDuct(arg, zones);
            }

            if (IsRectDuct())
            {
                return GetAggregateDatasOfRectDuct(arg, zones);
            }

            return null;
        }

        #endregion

        #region クローン関数

        /// <summary>
        /// 配管（ダクト）のクローン
        /// </summary>
        /// <returns></returns>
        /// <remarks>公開関数</remarks>
        public override DbEntity Clone()
        {
            // Clone only creates a fresh Duct, and Copy transfers all state, so any new duct field
            // must be handled in Copy to survive cloning.
            Duct clone = new Duct();

            clone.Copy(this);

            return clone;
        }

        #endregion

        #region 複写関数

        /// <summary>
        /// 配管（ダクト）の複写
        /// </summary>
        /// <param name="sourceEntity"></param>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base class copies the shared entity state first; the duct-specific fields are
            // copied only when the source is also a Duct and are left unchanged otherwise.
            base.Copy(sourceEntity);

            // ダウンキャストする
            Duct src = sourceEntity as Duct;

            if (src != null)
            {
                // Size is created on demand because Size.Copy fills an existing instance instead
                // of returning a new one.
                if (this.size == null)
                {
                    this.size = new Size();
                }

                this.size.Copy(src.size);

                // A null source collection makes the target null as well; otherwise the target is
                // cleared or created and then refilled, so no stale entries remain and each list
                // is cloned rather than shared.
                if (src.hideAreas != null)
                {
                    if (this.hideAreas != null)
                    {
                        this.hideAreas.Clear();
                    }
                    else
                    {
                        this.hideAreas = new Dictionary<uint, HideAreaList>();
                    }

                    foreach (uint key in src.hideAreas.Keys)
                    {
                        this.hideAreas.Add(key, src.hideAreas[key].Clone());
                    }
                }
                else
                {
                    this.hideAreas = null;
                }

                this.showSectionMark = src.showSectionMark;

                if (src.ductSectionMarkViews != null)
                {
                    if (this.ductSectionMarkViews != null)
                    {
                        this.ductSectionMarkViews.Clear();
                    }
                    else
                    {
                        this.ductSectionMarkViews = new List<uint>();
                    }

                    // View IDs are plain uint values, so they are copied directly.
                    foreach (uint id in src.ductSectionMarkViews)
                    {
                        this.ductSectionMarkViews.Add(id);
                    }
                }
                else
                {
                    this.ductSectionMarkViews = null;
                }

                if (src.purposeMarkPoints != null)
                {
                    if (this.purposeMarkPoints != null)
                    {
                        this.purposeMarkPoints.Clear();
                    }
                    else
                    {
                        this.purposeMarkPoints = new Dictionary<uint, PointArray>();
                    }

                    foreach (uint id in src.purposeMarkPoints.Keys)
                    {
                        // Keys whose point array is null are skipped, so the copy can hold fewer
                        // keys than the source.
                        if (src.purposeMarkPoints[id] != null)
                        {
                            this.purposeMarkPoints.Add(id, src.purposeMarkPoints[id].Clone());
                        }
                    }
                }
                else
                {
                    this.purposeMarkPoints = null;
                }

                this.hideMarkScale = src.hideMarkScale;
                this.hideMarkHide = src.hideMarkHide;
            }
        }

        #endregion

        #region 入出力関数

        /// <summary>
        /// 配管（ダクト）の入力
        /// </summary>
        /// <param name="reader">Dictionaryリーダ</param>
        public override void Read(DictionaryReader reader)
        {
            // The base state is read first, and every key below must match what Write produces.
            base.Read(reader);

            bool read = false;

            // サイズ
            reader.ReadBoolean("Size", ref read);

            // The "Size" presence flag decides whether a Size object exists; when the flag is
            // false, size stays null.
            if (read)
            {
                this.size = new Size();

                this.size.Read(reader, "Size.");
            }
            else
            {
                this.size = null;
            }

            read = false;

            // 配管隠し領域のリスト群
            reader.ReadBoolean("HideAreas", ref read);

            if (read)
            {
                this.hideAreas = new Dictionary<uint, HideAreaList>();

                int count = 0;

                // The count is read first; for each index i, the key comes from "HideAreasKey.i"
                // and the list from the prefix "HideAreas.i.". A count of 0 gives an empty
                // dictionary, not null.
                reader.ReadInt32("HideAreasCount", ref count);

                for (int i = 0; i < count; ++i)
                {
                    uint key = 0;
                    reader.ReadID("HideAreasKey." + i, ref key);

                    HideAreaList hideList = new HideAreaList();
                    hideList.Read(reader, "HideAreas." + i + ".");

                    this.hideAreas.Add(key, hideList);
                }
            }
            else
            {
                this.hideAreas = null;
            }

            // Preset to true, so true is the value used when the reader does not overwrite it.
            this.showSectionMark = true;

            // 断面マーカー表示
            reader.ReadBoolean("ShowSectionMark", ref this.showSectionMark);

            // 断面マーカー表示ビューのIDのリスト
            read = false;

            reader.ReadBoolean("SectionMarkViews", ref read);

            if (read)
            {
                this.ductSectionMarkViews = new List<uint>();

                int count = 0;

                reader.ReadInt32("SectionMarkViewsCount", ref count);

                for (int i = 0; i < count; ++i)
                {
                    uint id = 0;

                    reader.ReadID("SectionMarkViews." + i, ref id);

                    this.ductSectionMarkViews.Add(id);
                }
            }
            else
            {
                this.ductSectionMarkViews = null;
            }

            read = false;

            // 用途マーカー表示用の座標リストの辞書
            reader.ReadBoolean("PurposeMarkPoints", ref read);

            if (read)
            {
                this.purposeMarkPoints = new Dictionary<uint, PointArray>();

                int count = 0;

                reader.ReadInt32("PurposeMarkPointsCount", ref count);

                for (int i = 0; i < count; ++i)
                {
                    uint id = 0;
                    reader.ReadID("PurposeMarkPointsKey." + i, ref id);

                    PointArray points = new PointArray();

                    int count2 = 0;
                    reader.ReadInt32("PurposeMarkPoints." + i + ".Count", ref count2);

                    // A single point variable is reused for every read within an entry, and each
                    // value read is added to the current PointArray.
                    Point point = new Point();
                    for (int j = 0; j < count2; ++j)
                    {
                        reader.ReadPoint("PurposeMarkPoints." + i + "." + j, ref point);
                        points.Add(point);
                    }

                    this.purposeMarkPoints.Add(id, points);
                }
            }
            else
            {
                this.purposeMarkPoints = null;
            }

            // ハイドマーク拡大率
            if (!reader.ReadDouble("HideMarkScale", ref hideMarkScale))
            {
                // When ReadDouble reports that it did not read a value, the scale falls back to
                // 1.0.
                hideMarkScale = 1.0;
            }

            // ハイドマーク表示
            if (!reader.ReadBoolean("HideMarkHide", ref hideMarkHide))
            {
                // When no value is read, the hide mark falls back to not hidden.
                hideMarkHide = false;
            }
        }

        /// <summary>
        /// 配管（ダクト）の出力
        /// </summary>
        /// <param name="writer">Dictionaryライター</param>
        public override void Write(DictionaryWriter writer)
        {
            // The base state is written first, in the same order that Read consumes it.
            base.Write(writer);

            // サイズ
            if (this.size != null)
            {
                writer.WriteBoolean("Size", true);

                this.size.Write(writer, "Size.");
            }
            else
            {
                writer.WriteBoolean("Size.", false);
            }

            // 配管隠し領域のリスト群
            if (this.hideAreas != null)
            {
                writer.WriteBoolean("HideAreas", true);

                // A dictionary has no index, so a running counter numbers the entries 0 to n-1 in
                // enumeration order, and the total is written after the loop once it is known.
                int count = 0;

                foreach (uint key in this.hideAreas.Keys)
                {
                    writer.WriteID("HideAreasKey." + count, key);

                    this.hideAreas[key].Write(writer, "HideAreas." + count + ".");

                    ++count;
                }

                writer.WriteInt32("HideAreasCount", count);
            }
            else
            {
                writer.WriteBoolean("HideAreas", false);
            }

            // 断面マーカー表示
            writer.WriteBoolean("ShowSectionMark", this.showSectionMark);

            // 断面マーカー表示ビューのIDのリスト
            if (this.ductSectionMarkViews != null)
            {
                writer.WriteBoolean("SectionMarkViews", true);

                // A list can be indexed directly, so the loop index serves as the entry number in
                // each key.
                for (int i = 0; i < this.ductSectionMarkViews.Count; ++i)
                {
                    writer.WriteID("SectionMarkViews." + i, this.ductSectionMarkViews[i]);
                }

                writer.WriteInt32("SectionMarkViewsCount", this.ductSectionMarkViews.Count);
            }
            else
            {
                writer.WriteBoolean("SectionMarkViews", false);
            }

            // 用途マーカー表示用の座標リストの辞書
            if (this.purposeMarkPoints != null)
            {
                writer.WriteBoolean("PurposeMarkPoints", true);

                int count = 0;

                foreach (uint key in this.purposeMarkPoints.Keys)
                {
                    writer.WriteID("PurposeMarkPointsKey." + count, key);

                    PointArray points = this.purposeMarkPoints[key];
                    // Each entry's point count is written before its points. For example, key 7
                    // with three points written as entry 0 produces "PurposeMarkPointsKey.0"=7,
                    // "PurposeMarkPoints.0.Count"=3, and the points "PurposeMarkPoints.0.0"
                    // through "PurposeMarkPoints.0.2".
                    writer.WriteInt32("PurposeMarkPoints." + count + ".Count", points.Count);

                    for (int k = 0; k < points.Count; ++k)
                    {
                        Point point = points[k];
                        writer.WritePoint("PurposeMarkPoints." + count + "." + k, point);
                    }

                    ++count;
                }

                writer.WriteInt32("PurposeMarkPointsCount", count);
            }
            else
            {
                writer.WriteBoolean("PurposeMarkPoints", false);
            }

            // ハイドマーク拡大率
            writer.WriteDouble("HideMarkScale", hideMarkScale);

            // ハイドマーク表示
            writer.WriteBoolean("HideMarkHide", hideMarkHide);

            // GC.KeepAlive keeps this object reachable until all of its fields have been written.
            GC.KeepAlive(this);
        }

        #endregion

        #endregion
    }
}
