/*
 * Breaks a pipe, duct or electric conduit, together with the entities on its bend route, into
 * AggregateData records for quantity tallies, and lets a Pipe be cloned and copied.
 * GetAggregateData first gathers and filters the route entities, then builds one base record. It
 * splits that record per zone or gives it a total length, then appends option, cover, destination,
 * saya-pipe and bend-count records using the first record as template. Clone relies on Copy, which
 * runs the base-class copy first and then replaces each Pipe-specific collection so the copy
 * stores its own containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Application;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using Line = ValleLia.Math.Line;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配管情報を保存するためのクラスです。
    /// </summary>
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse,
                        IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
        #region 集計

        /// <summary>
        /// 集計情報を配管ダクト情報へ分解する
        /// </summary>
        public override AggregateData[] GetAggregateData(AggregateArg arg,
                                                         AggregateFile aggregateFile,
                                                         AggregateZones zones)
        {
            // The route entities are the unit of aggregation; when the pipe has no bend route, a
            // one-entry collection holding only this pipe stands in, so later length sums cover
            // just this entity.
            DbEntities bendEntities = GetBendRouteEntities();
            if (bendEntities == null || bendEntities.Count == 0)
            {
                bendEntities = new DbEntities();
                bendEntities.Add(this);
            }

            // A per-part name override is looked up by the part's full ID and is used only for the
            // option records built near the end; it stays null when the part has no ID or no entry
            // exists.
            ExchangeNameSetting nameSetting = null;
            if (this.PartsID != null && arg.ExchangeNameSettings != null)
                {
                    if (arg.ExchangeNameSettings.ContainsPipe(this.PartsID.FullID))
                    {
                        nameSetting = arg.ExchangeNameSettings.Pipes[this.PartsID.FullID];
                    }
                }
            //出力ファイル
            if (aggregateFile != null)
            {
                // When an output file restricts group keys, the pipe is skipped only if none of
                // its own key, the "PipeBend" key (when the route actually contains an
                // aggregatable bend) or the "Joint" key is wanted.
                if (!aggregateFile.ContainsGroupKey(GetAggregateGroupKey()))
                {
                    bool isPipeBend = IsContainAggregatePipeBend(bendEntities);
                    if (!isPipeBend || !aggregateFile.ContainsGroupKey("PipeBend"))
                    {
                        if (!aggregateFile.ContainsGroupKey("Joint"))
                        {
                            // GC.KeepAlive keeps this instance reachable until this point on every
                            // early return that uses it.
                            GC.KeepAlive(this);
                            return null;
                        }
                    }
                }
            }
            #region ひも付く配管フィッティングを管単位に調整

            // IDs are collected first and removed after the loop because the collection cannot be
            // modified while its Values are being enumerated.
            List<uint> removeIDs = new List<uint>();
            foreach (DbEntity entity in bendEntities.Values)
            {
                // Every route entity is recorded as output, even one that is removed from
                // aggregation just below.
                if (!arg.OutputIDs.Contains(entity.ID))
                {
                    arg.OutputIDs.Add(entity.ID);
                }
                Entity bendEntity = entity as Entity;
                // Entities that are not Entity instances, or that are flagged as not aggregatable,
                // are dropped.
                if (bendEntity == null ||
                    !bendEntity.EnableAggregate ||
                    bendEntity.NonAggregate)
                {
                    removeIDs.Add(entity.ID);
                }
                // Outside property mode, only entities in the current selection are tallied; in
                // property mode selection does not matter. An ID can be added twice when both
                // conditions hold.
                if (!arg.SelectIDs.Contains(entity.ID) && !arg.IsProperty)
                {
                    removeIDs.Add(entity.ID);
                }
            }

            foreach (uint removeID in removeIDs)
            {
                bendEntities.Remove(removeID);
            }
            // In property mode an empty result is not allowed, so this pipe is put back to
            // guarantee at least one entity to measure.
            if (arg.IsProperty && bendEntities.Count <= 0)
            {
                bendEntities.Add(this);
            }
            #endregion

            if (bendEntities == null || bendEntities.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            #region 切断数一部変更
            // Applies only when real length, not center length, is being measured for this kind:
            // pipe, electric, or non-circular duct. Circular ducts never enter this check.
            if ((IsPipe() && !arg.IsLengthCenterPipe) ||
                (IsElectric() && !arg.IsLengthCenterElectric) ||
                (IsDuct() && !arg.IsLengthCenterSpiral && !IsCircleDuct()))
            {
                // A lone entity is skipped if it is hidden while connected at both ends, or if it
                // is weld-connected; the && binds tighter than ||, so weld connection alone is
                // enough.
                if(bendEntities.Count == 1)
                {
                    if(!IsDisplayPrimitive() && IsBothConnect()
                        || IsWeldConnect())
                    {
                        return null;
                    }
                }
            }

            #endregion

            // Every branch below appends to this list; its first element later serves as the
            // template for the extra records.
            List<AggregateData> aggregateDatas = new List<AggregateData>();

            #region 電線管、ケーブル集計処理            
            // Electric conduits and cables take this branch and produce AggregateDataElectric
            // records; everything else goes to the pipe/duct branch.
            if (IsElectric())
            {
                AggregateDataElectric data = new AggregateDataElectric();
                string groupKey = GetAggregateGroupKey();
                data.AssortGroup = GetAggregateGroupName("Electric", groupKey);
                // A missing layer leaves the layer name as an empty string instead of null.
                Layer layer = FindLayer(this.LayerID);
                string layerName = "";
                if (layer != null)
                {
                    layerName = layer.Name;
                }

                data.Layer = layerName;
                data.GroupKey = groupKey;
                data.ItemCategory = GetPartsIDLanguageTranslateText("Facility.Pipe.ElPipe");
                string strMaterial;
                // The checks run in order and the first match sets the material label; the
                // thin-steel test excludes parts that also satisfy IsElPipeThick2, so those get
                // their own galvanized label further down.
                if(IsElPipeThick())
                {
                    strMaterial = "厚鋼電線管";
                }
                else if(IsElPipeThin() && !PartsID.IsElPipeThick2())
                {
                    strMaterial = "薄鋼電線管";
                }
                else if(PartsID.IsElPipeThick2())
                {
                    strMaterial = "厚鋼電線管(溶融亜鉛めっき)";
                }
                else if(PartsID.IsElPipe1())
                {
                    strMaterial = "ねじなし電線管(E管)";
                }
                else if(PartsID.IsElPipe2())
                {
                    strMaterial = "硬質塩化ビニル電線管(VE管)";
                }
                else if(PartsID.IsElPipe3())
                {
                    strMaterial = "耐衝撃性硬質塩化ビニル電線管(HIVE管)";
                }
                else if(PartsID.IsElPipe4())
                {
                    strMaterial = "ケーブル保護用合成樹脂被覆鋼管(PE管 G形)";
                }
                else if(PartsID.IsElPipe5())
                {
                    strMaterial = "ケーブル保護用合成樹脂被覆鋼管(PE管 C形)";
                }
                else if(PartsID.IsElPipe6())
                {
                    strMaterial = "ケーブル保護用合成樹脂被覆鋼管(PE管 E形)";
                }
                else if(PartsID.IsElPipe7())
                {
                    strMaterial = "波付硬質合成樹脂管(FEP管)";
                }
                else if(PartsID.IsElPipe8())
                {
                    strMaterial = "合成樹脂可とう電線管(CD管)";
                }
                else if(PartsID.IsElPipe9())
                {
                    strMaterial = "合成樹脂可とう電線管(PF管)";
                }
                else if(PartsID.IsElPipe10())
                {
                    strMaterial = "金属製可とう電線管";
                }
                else if(PartsID.IsElPipe11())
                {
                    strMaterial = "ビニル被覆金属製可とう電線管";
                }
                else if(PartsID.IsElPipe12())
                {
                    strMaterial = "配管用炭素鋼鋼管(白)";
                }
                else if(PartsID.IsElPipe13())
                {
                    strMaterial = "配管用炭素鋼鋼管(黒)";
                }
                else if(PartsID.IsElPipe14())
                {
                    strMaterial = "防爆形フレキシブルフィッチング";
                }
                else
                {
                    // Any conduit matching none of the predicates gets this fallback label.
                    strMaterial = "電気可とう管";
                }
                string strElpipeMaterial = "電線管";
                // The material is written as "label/電線管", for example "薄鋼電線管/電線管" for a thin steel
                // conduit.
                data.ElectricMaterial = strMaterial + "/" + strElpipeMaterial;

                string sizeName = null;
                // The size name starts as null and stays null if the PipeSize parameter cannot
                // supply a value.
                GetParameter("PipeSize", ref sizeName);
                data.SizeElectric = sizeName;

                // Cables override size, category and material set above, so this must stay after
                // the conduit defaults.
                if (IsElCablePipe())
                {
					data.SizeElectric = GetCableWiringMaterialName();
                    data.ItemCategory = GetExpSelElCableWiringMaterialGroupName();
                    data.ElectricMaterial = "ケーブル/ケーブル";
                }

                data.Floor = BaseFloorAggregate;

                // Only custom property settings that apply to this entity type are copied, keyed
                // by their unique key.
                foreach (ValleLia.Tools.CustomPropertySetting propertySetting in CustomPropertySettings)
                {
                    if (propertySetting.ContainsEntityType(EntityType))
                    {
                        data.set_CustomProperty(propertySetting.UniqueKey, get_CustomProperty(propertySetting.CategoryKey, propertySetting.PropertyName));
                    }
                }

                //ゾーン配列の生成
                if (zones != null && zones.Count > 0)
                {
                    // The loop below reads each zone's Sum after this call, so the split must run
                    // first; the center-line flag for electric items decides which length is used.
                    GetAggregatePipeDivideData(bendEntities, arg.IsLengthCenterElectric, zones, arg.IsContainExternal);

                    foreach (AggregateZone aggregateZone in zones)
                    {
                        // Zones whose sum is near zero produce no record.
                        if (!Calc.IsNearZero(aggregateZone.Sum))
                        {
                            //ゾーン占有区画毎にデータ作成
                            AggregateDataElectric aggregateZoneData = new AggregateDataElectric();
                            // Each zone record starts as a copy of the shared base record and then
                            // receives that zone's key/value pairs; an integer index returns a key
                            // and the key returns its value.
                            aggregateZoneData.Copy(data);
                            for (int i = 0; i < aggregateZone.Count; i++)
                            {
                                //areaのキーを取り出す
                                string areaKey = aggregateZone[i];
                                aggregateZoneData.set_ZoneProperty(areaKey, aggregateZone[areaKey]);
                            }
                            // The record's quantity is the length that fell into this zone.
                            aggregateZoneData.Value = aggregateZone.Sum;
                            aggregateDatas.Add(aggregateZoneData);
                        }
                    }

                    if (aggregateDatas.Count == 0 && arg.IsProperty)
                    {
                        // 集計の結果、集計データが存在しない場合、支障物件処理では集計データに対して支障線を作成する必要がある。
                        // そのため、必要な場合は集計データ数量0のデータを用意する必要がある（ゾーンは放射19区のみ）
                        AggregateDataElectric aggregateZoneData = new AggregateDataElectric();
                        aggregateZoneData.Copy(data);
                        aggregateZoneData.Value = 0.0;
                        aggregateDatas.Add(aggregateZoneData);
                    }
                }
                else
                {
                    // Without zones, a single record holds the whole route length, measured on
                    // center lines or real lines as the argument asks.
                    if (arg.IsLengthCenterElectric)
                    {
                        data.Value = GetBendLengthCenterLines(bendEntities);
                    }
                    else
                    {
                        data.Value = GetBendLengthRealLines(bendEntities);
                    }
                    aggregateDatas.Add(data);
                }
            }
            #endregion
            #region 配管・ダクト集計処理
            else
            {
                // The base pipe/duct record is built once here; the branches below either fill it
                // in or copy it per zone.
                AggregateDataPipeDuct pipeData = GetAggregateDataPipeDuct(arg, bendEntities);
                ZoneSetting zoneSetting = Database.ZoneSetting;
                // The zone categories used for zone properties switch to the set that includes
                // external zones when the argument asks for them.
                if(arg.IsContainExternal)
                {
                    zoneSetting = Database.ZoneSettingWithExternal;
                }
                // A neck is counted as one piece, placed in the zones it depends on, not measured
                // by length.
                if (IsNeck())
                {
                    #region ネック部集計処理
                    foreach (ZoneCategory zoneCategory in zoneSetting)
                    {
                        bool isContainsExternal = arg.IsContainExternal;
                        pipeData.set_ZoneProperty(zoneCategory.Name, GetDependOnZone(zoneCategory.Name, isContainsExternal));
                    }

                    //数量は1
                    pipeData.Thickness = GetDuctThickness();
                    // The count of 1 always holds for necks, whatever the route length.
                    pipeData.Value = 1.0;

                    aggregateDatas.Add(pipeData);
                    //配管リストに追加
                    #endregion
                }
                else
                {
                    string entityTypeFlexibleDuct = "Facility.Pipe.FlexibleDuct";
                    // A flexible duct is also counted as one piece; its length goes into the Size
                    // text instead of the quantity.
                    if (this.EntityType == entityTypeFlexibleDuct)
                    {
                        // The adjusted (faked) length takes priority, then center-line length when
                        // spiral center length is requested, otherwise real length.
                        if (HaveFakedLength())
                        {
                            string length = "L";
                            // The length is passed through ReviceFlexibleLength and suffixed with
                            // "L" to form the size text.
                            pipeData.Size = ReviceFlexibleLength(GetFakedLengthByRatio(bendEntities)) + length;
                        }
                        else if (arg.IsLengthCenterSpiral)
                        {
                            string length = "L";
                            pipeData.Size = ReviceFlexibleLength(GetBendLengthCenterLines(bendEntities)) + length;
                        }
                        else
                        {
                            string length = "L";
                            pipeData.Size = ReviceFlexibleLength(GetBendLengthRealLines(bendEntities)) + length;
                        }
                        foreach (ZoneCategory zoneCategory in zoneSetting)
                        {
                            bool isContainsExternal = arg.IsContainExternal;
                            pipeData.set_ZoneProperty(zoneCategory.Name, GetDependOnZone(zoneCategory.Name, isContainsExternal));
                        }

                        pipeData.Value = 1.0;
                        aggregateDatas.Add(pipeData);
                    }
                    else if(PartsID.IsSprinklerFlex())
                    {
                        // Sprinkler flexes get their zone properties from the entity itself rather
                        // than from zone splitting.
                        foreach (ZoneCategory zoneCategory in zoneSetting)
                        {
                            bool isContainsExternal = arg.IsContainExternal;
                            pipeData.set_ZoneProperty(zoneCategory.Name, GetDependOnZone(zoneCategory.Name, isContainsExternal));
                        }
                        // Same length priority as flexible ducts, but the center-line choice
                        // follows the pipe flag, and the length becomes the quantity.
                        if (HaveFakedLength())
                        {
                            pipeData.Value = GetFakedLengthByRatio(bendEntities);
                        }
                        else if (arg.IsLengthCenterPipe)
                        {
                            pipeData.Value = GetBendLengthCenterLines(bendEntities);
                        }
                        else
                        {
                            pipeData.Value = GetBendLengthRealLines(bendEntities);
                        }
                        // The chosen length is adjusted by ReviceFlexibleLength before the zero
                        // check below.
                        pipeData.Value = ReviceFlexibleLength(pipeData.Value);
                        // A near-zero length is dropped except in property mode, where the record
                        // is always kept.
                        if (!Calc.IsNearZero(pipeData.Value) || arg.IsProperty)
                        {
                            aggregateDatas.Add(pipeData);
                        }
                    }
                    #region 長さ集計処理
                    else
                    {
                        // All remaining pipes and ducts are measured by length; this flag says
                        // whether center lines are used.
                        bool isLengthCenterDuct = GetLengthCenterDuctFlag(arg);
                        AggregateZones zonesT16 = null;
                        // zonesT16 stays null without zones; with an empty zones collection it
                        // becomes empty, and both cases fall through to the unzoned path.
                        if (zones != null)
                        {
                            zonesT16 = new AggregateZones();

                            foreach (AggregateZone aggregateZone in zones)
                            {
                                zonesT16.Add(aggregateZone);

                                // With center-line duct measurement and T16 in use, each zone gets
                                // a T16-flagged clone, so 3 zones become 6 entries and the split
                                // can hold two lengths per zone.
                                if(isLengthCenterDuct && IsUseT16())
                                {
                                    AggregateZone aggregateZoneT16 = aggregateZone.Clone();
                                    aggregateZoneT16.AggregateZoneT16 = true;
                                    zonesT16.Add(aggregateZoneT16);
                                }
                            }
                        }

                        // The divide call fills the expanded zone list, including the T16 clones,
                        // before the loop reads their sums.
                        if (zonesT16 != null && zonesT16.Count > 0)
                        {
                            GetAggregatePipeDivideData(bendEntities, isLengthCenterDuct, zonesT16, arg.IsContainExternal);

                            foreach (AggregateZone aggregateZone in zonesT16)
                            {
                                if (!Calc.IsNearZero(aggregateZone.Sum))
                                {
                                    //ゾーン占有区画毎にデータ作成
                                    AggregateDataPipeDuct aggregateZoneData = new AggregateDataPipeDuct();
                                    aggregateZoneData.Copy(pipeData);
                                    for (int i = 0; i < aggregateZone.Count; i++)
                                    {
                                        //areaのキーを取り出す
                                        string areaKey = aggregateZone[i];
                                        aggregateZoneData.set_ZoneProperty(areaKey, aggregateZone[areaKey]);
                                    }
                                    aggregateZoneData.Value = aggregateZone.Sum;

                                    // Thickness is set only in the T16 case: T16 clones get the
                                    // T16 thickness and ordinary zones the normal one.
                                    if(isLengthCenterDuct && IsUseT16())
                                    {
                                        if(aggregateZone.AggregateZoneT16)
                                        {
                                            aggregateZoneData.Thickness = GetDuctThicknessT16();
                                        }
                                        else
                                        {
                                            aggregateZoneData.Thickness = GetDuctThickness();
                                        }
                                    }
                                    
                                    aggregateDatas.Add(aggregateZoneData);
                                }
                            }

                            if (aggregateDatas.Count == 0 && arg.IsProperty)
                            {
                                // 集計の結果、集計データが存在しない場合、支障物件処理では集計データに対して支障線を作成する必要がある。
                                // そのため、必要な場合は集計データ数量0のデータを用意する必要がある（ゾーンは放射19区のみ）
                                AggregateDataPipeDuct aggregateZoneData = new AggregateDataPipeDuct();
                                aggregateZoneData.Copy(pipeData);
                                aggregateZoneData.Value = 0.0;
                                aggregateDatas.Add(aggregateZoneData);
                            }
                        }
                        else
                        {
                            //実長補正
                            if (HaveFakedLength())
                            {
                                // An adjusted (faked) length replaces any measured length when the
                                // pipe has one.
                                pipeData.Value = GetFakedLengthByRatio(bendEntities);
                            }
                            else
                            {
                                if (isLengthCenterDuct)
                                {
                                    // Center-line ducts with T16 produce separate records per
                                    // route child instead of one total on pipeData.
                                    if(IsDuct() && IsUseT16())
                                    {
                                        // pipeData itself is reset to zero here, so the check
                                        // below drops it outside property mode and only the
                                        // per-child records remain.
                                        pipeData.Value = 0.0;

                                        foreach(DbEntity childEntity in bendEntities)
                                        {
                                            FacilityEntity facilityEntity
                                                = childEntity as FacilityEntity;
                                            if(facilityEntity != null)
                                            {
                                                if(facilityEntity.IsRoute())
                                                {
                                                    List<Line> centerLineList = null;
                                                    List<Line> centerLineListT16 = null;

                                                    // Each route child yields two line lists, ordinary
                                                    // center lines and T16 center lines, whose lengths
                                                    // are summed separately.
                                                    facilityEntity.GetRouteCenterLineWithT16(
                                                        ref centerLineList, ref centerLineListT16);

                                                    double centerLength = 0.0;
                                                    double centerLengthT16 = 0.0;

                                                    foreach (Line line in centerLineList)
                                                    {
                                                        centerLength += line.Length();
                                                    }
                                                    foreach (Line line in centerLineListT16)
                                                    {
                                                        centerLengthT16 += line.Length();
                                                    }

                                                    // A child with ordinary length gets a record with
                                                    // the normal duct thickness.
                                                    if (!Calc.IsNearZero(centerLength))
                                                    {
                                                        AggregateDataPipeDuct aggregateChildData
                                                            = new AggregateDataPipeDuct();
                                                        aggregateChildData.Copy(pipeData);
                                                        aggregateChildData.Value = centerLength;
                                                        aggregateChildData.Thickness = GetDuctThickness();
                                                        aggregateDatas.Add(aggregateChildData);
                                                    }

                                                    // A child with T16 length gets a second record with
                                                    // the T16 thickness; a child can produce both, one
                                                    // or neither.
                                                    if (!Calc.IsNearZero(centerLengthT16))
                                                    {
                                                        AggregateDataPipeDuct aggregateChildData
                                                            = new AggregateDataPipeDuct();
                                                        aggregateChildData.Copy(pipeData);
                                                        aggregateChildData.Value = centerLengthT16;
                                                        aggregateChildData.Thickness = GetDuctThicknessT16();
                                                        aggregateDatas.Add(aggregateChildData);
                                                    }
                                                }
                                                else
                                                {
                                                    //それ以外の単管は出力しない
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without T16, the total center-line length of the route
                                        // goes on the single base record.
                                        pipeData.Value = GetBendLengthCenterLines(bendEntities);
                                        if (IsDuct() && IsUseT16())
                                        {
                                            pipeData.Thickness = GetDuctThickness();
                                        }
                                    }
                                }
                                else
                                {
                                    // Real-line measurement also yields one total; for T16 ducts
                                    // the normal thickness is still recorded.
                                    pipeData.Value = GetBendLengthRealLines(bendEntities);
                                    if (IsDuct() && IsUseT16())
                                    {
                                        pipeData.Thickness = GetDuctThickness();
                                    }
                                }
                            }

                            // Outside property mode a near-zero length is not output.
                            if (!Calc.IsNearZero(pipeData.Value) || arg.IsProperty)
                            {
                                aggregateDatas.Add(pipeData);
                            }
                            
                        }
                    }
                    #endregion
                }

                // The extra records below all take the first record as their template, so they are
                // built only when at least one record exists.
                if (aggregateDatas != null && aggregateDatas.Count > 0)
                {
                    // Option records use the per-part name override found at the start.
                    List<AggregateData> optionDatas = GetOptionAggregateDatas(aggregateDatas[0], nameSetting);
                    if (optionDatas != null && optionDatas.Count > 0)
                    {
                        aggregateDatas.AddRange(optionDatas);
                    }

                    // Covers belong to individual pipes, so each Pipe on the route adds its own
                    // cover records; non-Pipe route entities add none.
                    foreach (DbEntity childEntity in bendEntities.Values)
                    {
                        Pipe pipe = childEntity as Pipe;
                        if (pipe != null)
                        {
                            ExchangeNameSettings nameSettings = arg.ExchangeNameSettings;
                            List<AggregateData> coverDatas = pipe.GetCoverAggregateDatas(aggregateDatas[0], nameSettings);
                            if (coverDatas != null && coverDatas.Count > 0)
                            {
                                aggregateDatas.AddRange(coverDatas);
                            }
                        }
                    }

                    bool isContainsExternal = arg.IsContainExternal;
                    // Destination option records are added when at least one is returned.
                    List<AggregateData> destinationDatas = GetDestinationOptionsAggregateData(isContainsExternal, aggregateDatas[0]);
                    if (destinationDatas != null && destinationDatas.Count >= 1)
                    {
                        aggregateDatas.AddRange(destinationDatas);
                    }

                    if (IsPolyPipe())
                    {
                        //塩ビライニングが含まれるか確認する
                        Purpose purpose = GetPurpose();
                        // Saya-pipe records are considered only for poly pipes with one of these
                        // three purposes, and only when the document's saya settings enable
                        // output.
                        if (purpose != null)
                        {
                            //材質の確認
                            if (purpose.PurposeType == "給水" ||
                                purpose.PurposeType == "給湯(往)" ||
                                purpose.PurposeType == "給湯(還)")
                            {
                                SayaPipeSettings sayaTubes = new SayaPipeSettings();
                                sayaTubes.Load(DocumentSettings);
                                if (sayaTubes.Output)
                                {
                                    SayaPipeSetting sayaTube;
                                    // The water-supply purpose looks up the setting through the
                                    // indexer; the two hot-water purposes use get_Hots.
                                    if (purpose.PurposeType == "給水")
                                    {
                                        sayaTube = sayaTubes[this.PartsID];
                                    }
                                    else
                                    {
                                        sayaTube = sayaTubes.get_Hots(this.PartsID);
                                    }

                                    // A part with no matching saya setting adds nothing.
                                    if (sayaTube != null)
                                    {
                                        ExchangeNameSettings nameSettings = arg.ExchangeNameSettings;
                                        List<AggregateData> sayaDatas = GetSayaPipeAggregateDatas(aggregateDatas[0], nameSettings, sayaTube);
                                        if (sayaDatas != null && sayaDatas.Count > 0)
                                        {
                                            aggregateDatas.AddRange(sayaDatas);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #region 曲げ集計
                //モデル化適用時
                //・直管
                //・フレキシブルパイプ

                string modelNumber = this.Size.GetAggregateName(); ;
                string entityType1 = "Facility.Pipe.Pipe";
                // Bend counting applies only to these two entity types, needs a non-empty model
                // number, and runs even when no length record was produced.
                if (EntityType == entityType1 ||
                    EntityType == "Facility.Pipe.FlexiblePipe")
                {
                    //モデル番号
                    if (!string.IsNullOrEmpty(modelNumber))
                    {
                        // With zones, bends are grouped by the zone they fall in, one record per
                        // matching zone index.
                        if (zones != null && zones.Count > 0)
                        {
                            // Keyed by the zone's position in the zones collection, so each zone
                            // yields at most one bend record.
                            Dictionary<int, AggregateDataPipeDuct> bendDataz
                                = new Dictionary<int, AggregateDataPipeDuct>();

                            foreach (DbEntity dbEntity in bendEntities.Values)
                            {

                                PipeBend pipeBend = dbEntity as PipeBend;
                                if (pipeBend != null)
                                {
                                    // i ends as the index of the first matching zone; when nothing
                                    // matches it reaches the zone count, but that case is skipped
                                    // below.
                                    int i = 0;
                                    AggregateZone matchZone = null;
                                    foreach (AggregateZone aggregateZone in zones)
                                    {
                                        bool isEquals = true;
                                        for (int j = 0; j < aggregateZone.Count; j++)
                                        {
                                            //areaのキーを取り出す
                                            string key = aggregateZone[j];
                                            string value1 = aggregateZone[key];
                                            string value2 = pipeBend.GetDependOnZone(
                                                key, arg.IsContainExternal);
                                            // A key that is empty on both the zone and the bend
                                            // does not break the match.
                                            if (string.IsNullOrEmpty(value1) &&
                                                string.IsNullOrEmpty(value2))
                                            {
                                                continue;
                                            }
                                            // Any other difference in a zone value rejects that
                                            // zone.
                                            if (value1 != value2)
                                            {
                                                isEquals = false;
                                                break;
                                            }
                                        }
                                        if (isEquals)
                                        {
                                            matchZone = aggregateZone;
                                            break;
                                        }
                                        i++;
                                    }
                                    // A bend that matches no zone is not counted.
                                    if (matchZone == null)
                                    {
                                        continue;
                                    }
                                    // For example, two bends in zone 0 and one in zone 2 give
                                    // records {0: 2.0, 2: 1.0}.
                                    if (bendDataz.ContainsKey(i))
                                    {
                                        AggregateDataPipeDuct bendContainItem
                                            = bendDataz[i];
                                        // Each further bend in the same zone overwrites Item, so
                                        // the record ends with the name of the last bend seen.
                                        bendContainItem.Item
                                            = pipeBend.GetPropertyValue("通称");
                                        bendContainItem.Value
                                            += 1.0;
                                    }
                                    else
                                    {
                                        // A new bend record starts from the same base as the
                                        // length record, then switches to the "PipeBend" group and
                                        // takes the zone's values.
                                        AggregateDataPipeDuct aggregateData = GetAggregateDataPipeDuct(arg, bendEntities);
                                        aggregateData.GroupKey = "PipeBend";
                                        for (int j = 0; j < matchZone.Count; j++)
                                        {
                                            //areaのキーを取り出す
                                            string key = matchZone[j];
                                            aggregateData.set_ZoneProperty(key, matchZone[key]);
                                        }
                                        aggregateData.Item
                                            = pipeBend.GetPropertyValue("通称");
                                        aggregateData.ModelNumber
                                            = modelNumber;
                                        aggregateData.Size
                                            = Size.Value1.ToString();
                                        aggregateData.Value
                                            = 1.0;
                                        bendDataz.Add(i, aggregateData);
                                    }
                                }
                            }
                            foreach (AggregateDataPipeDuct aggregateData
                                in bendDataz.Values)
                            {
                                aggregateDatas.Add(aggregateData);
                            }
                        }
                        else
                        {
                            // Without zones, all bends on the route are totalled into one record.
                            int bendCount = 0;
                            PipeBend lastPipeBend = null;
                            foreach (DbEntity dbEntity in bendEntities.Values)
                            {
                                PipeBend pipeBend = dbEntity as PipeBend;
                                if (pipeBend != null)
                                {
                                    bendCount++;
                                    lastPipeBend = pipeBend;
                                }
                            }

                            // No record is added when the route has no bends.
                            if (bendCount > 0)
                            {
                                AggregateDataPipeDuct aggregateData = GetAggregateDataPipeDuct(arg, bendEntities);
                                aggregateDatas.Add(aggregateData);
                                aggregateData.GroupKey = "PipeBend";
                                aggregateData.Item = lastPipeBend.GetPropertyValue("通称");
                                aggregateData.ModelNumber = modelNumber;
                                aggregateData.Size = Size.Value1.ToString();
                                // The quantity is the bend count, for example 4 bends give 4.0,
                                // and Item comes from the last bend found.
                                aggregateData.Value = (double)bendCount;
                            }
                        }
                    }
                }

                #endregion
            }
            #endregion

            // The array holds the records in the order they were appended: length or zone records
            // first, then the extras and bend records.
            AggregateData[] ret = aggregateDatas.ToArray();
            GC.KeepAlive(this);
            return ret;
        }

        #endregion

        /// <summary>
        /// Clone returns a new Pipe filled by Copy, so any state Copy does not handle is not
        /// carried over.
        /// </summary>
        public override DbEntity Clone()
        {
            Pipe pipe = new Pipe();
            pipe.Copy(this);
            return pipe;
        }

        /// <summary>
        /// Copies this pipe's state from another entity; the Pipe-specific part runs only when the
        /// source is a Pipe.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base class copy runs first, so the fields below are layered on top of the
            // inherited state.
            base.Copy(sourceEntity);

            Pipe sourcePipe = sourceEntity as Pipe;
            if (sourcePipe != null)
            {
                // An existing Size object is reused and overwritten; one is created only if this
                // pipe has none.
                if (this.size == null)
                {
                    this.size = new Size();
                }
                this.size.Copy(sourcePipe.size);

                #region ポリパイプ用使用目的関連

                //配管記号種類(ポリパイプ用)
                this.pipeSectionMarkType = sourcePipe.pipeSectionMarkType;
                //配管記号表示(ポリパイプ用)
                this.showSectionMark = sourcePipe.showSectionMark;
                // The non-aggregate option is copied along with the section mark settings.
                this.nonAggregateOption = sourcePipe.nonAggregateOption;

                //開口部サイズ  
                if (sourcePipe.hideAreas != null)
                {
                    // The target's dictionary is cleared or created, then refilled per view with
                    // each value's Clone() result instead of the source's objects; a null source
                    // leaves the target null.
                    if (this.hideAreas != null)
                    {
                        this.hideAreas.Clear();
                    }
                    else
                    {
                        this.hideAreas = new Dictionary<uint, HideAreaList>();
                    }
                    foreach(uint viewID in sourcePipe.hideAreas.Keys)
                    {
                        this.hideAreas.Add(viewID, sourcePipe.hideAreas[viewID].Clone());
                    }
                }
                else
                {
                    this.hideAreas = null;
                }
                //配管記号表示ビューのリスト(ポリパイプ用)
                if (sourcePipe.pipeSectionMarkViews != null)
                {
                    if (this.pipeSectionMarkViews != null)
                    {
                        this.pipeSectionMarkViews.Clear();
                    }
                    else
                    {
                        this.pipeSectionMarkViews = new List<uint>();
                    }
                    // The view IDs are copied element by element into this pipe's own list.
                    foreach (uint viewID in sourcePipe.pipeSectionMarkViews)
                    {
                        this.pipeSectionMarkViews.Add(viewID);
                    }
                }
                else
                {
                    this.pipeSectionMarkViews = null;
                }
                //使用目的状表示座標(ポリパイプ用)
                if (sourcePipe.purposeMarkPoints != null)
                {
                    if (this.purposeMarkPoints != null)
                    {
                        this.purposeMarkPoints.Clear();
                    }
                    else
                    {
                        this.purposeMarkPoints = new Dictionary<uint, PointArray>();
                    }
                    foreach (uint viewID in sourcePipe.purposeMarkPoints.Keys)
                    {
                        // Mark points are stored per view as Clone() results, in the same
                        // clear-or-create pattern as the hidden areas.
                        this.purposeMarkPoints.Add(viewID, sourcePipe.purposeMarkPoints[viewID].Clone());
                    }
                }
                else
                {
                    this.purposeMarkPoints = null;
                }
                #endregion

                #region 被覆リスト

                CoverAreaList srcCoverList = sourcePipe.coverList;
                // An empty source cover list is treated like a missing one, so the target ends up
                // null rather than empty.
                if (srcCoverList != null && srcCoverList.Count > 0)
                {
                    if (this.coverList != null)
                    {
                        this.coverList.Clear();
                    }
                    else
                    {
                        this.coverList = new CoverAreaList();
                    }
                    // The list is cleared or created, then filled by the cover list's own Copy.
                    this.coverList.Copy(sourcePipe.coverList);
                }
                else
                {
                    this.coverList = null;
                }

                #endregion

                // The hide-mark scale and visibility are plain values and are assigned directly.
                this.hideMarkScale = sourcePipe.hideMarkScale;
                this.hideMarkHide = sourcePipe.hideMarkHide;
            }
        }

    }
}
