/*
 * Turns a pipe's cover areas, sleeve settings and destination options into aggregate rows and
 * cover-area listings, and also builds tooltips and geometry helpers for the pipe's bend route.
 * Most methods walk the bend route with GetBendRouteIDs or GetBendRouteEntities and FindEntity, so
 * results cover every pipe joined to this one and not just this segment. Aggregate rows start as
 * copies of a caller-supplied base row and then get their Item, ModelNumber, Size, GroupKey and
 * Value set. Names come first from ExchangeNameSettings when a matching entry exists and otherwise
 * from the part's own properties. IsSkipPolyCeilingCap is shared by the aggregate and header
 * builders and decides whether one ceiling cap is counted or two.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
namespace ValleLia.Entities.Facility
{
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
        /// <summary>
        /// Builds one aggregate row per cover in CoverList that has a PartsID, and returns an empty
        /// list when CoverList is null or empty or baseAggregateData is null. Covers with a null
        /// PartsID are skipped and produce no row. When an exchange-name entry matches the cover's
        /// type and FullID, the names come from that entry and its option rows follow the cover
        /// row. Otherwise the names come from the part item, or from placeholder strings when the
        /// part cannot be found.
        /// </summary>
        public List<AggregateData> GetCoverAggregateDatas(
          AggregateData baseAggregateData,
          ExchangeNameSettings exNameSettings)
        {
            List<AggregateData> covers = new List<AggregateData>();
            if (this.CoverList != null && this.CoverList.Count != 0 && baseAggregateData != null)
            {
                for (int index = 0; index < this.CoverList.Count; ++index)
                {
                    if (!(this.CoverList[index].PartsID == (PartsID)null))
                    {
                        // The part item may be null, and every later branch checks it before
                        // reading properties.
                        PartsItem partsItem = this.GetPartsItem(this.CoverList[index].PartsID);
                        AggregateDataPipeDuct aggregateDataPipeDuct = new AggregateDataPipeDuct();
                        // The row is added before it is filled in, so it comes before any option
                        // rows that are appended for the same cover.
                        covers.Add(aggregateDataPipeDuct);
                        aggregateDataPipeDuct.Copy(baseAggregateData);
                        // Only one lookup table is searched, the one matching the cover's type. A
                        // type with no table here, or a FullID missing from its table, leaves the
                        // setting null and falls through to the part-item branch.
                        ExchangeNameSetting exchangeNameSetting = (ExchangeNameSetting)null;
                        if (this.CoverList[index].type == CoverArea.CoverAreaType.SayaKan && exNameSettings != null && exNameSettings.ContainsSayaKan(this.CoverList[index].PartsID.FullID))
                            exchangeNameSetting = exNameSettings.SayaKan[this.CoverList[index].PartsID.FullID];
                        else if (this.CoverList[index].type == CoverArea.CoverAreaType.CeilingCap && exNameSettings != null && exNameSettings.ContainsCeilingCap(this.CoverList[index].PartsID.FullID))
                            exchangeNameSetting = exNameSettings.CeilingCap[this.CoverList[index].PartsID.FullID];
                        else if (this.CoverList[index].type == CoverArea.CoverAreaType.Fireproof && exNameSettings != null && exNameSettings.ContainsFireproof(this.CoverList[index].PartsID.FullID))
                            exchangeNameSetting = exNameSettings.Fireproof[this.CoverList[index].PartsID.FullID];
                        else if (this.CoverList[index].type == CoverArea.CoverAreaType.UBpenet && exNameSettings != null && exNameSettings.ContainsUBpenet(this.CoverList[index].PartsID.FullID))
                            exchangeNameSetting = exNameSettings.UBpenet[this.CoverList[index].PartsID.FullID];
                        if (exchangeNameSetting != null)
                        {
                            // CeilingCap and UBpenet covers take Item from PopularName and
                            // ModelNumber from Name. SayaKan and Fireproof covers take Item from
                            // Name instead.
                            if (this.CoverList[index].type != CoverArea.CoverAreaType.SayaKan && this.CoverList[index].type != CoverArea.CoverAreaType.Fireproof)
                            {
                                aggregateDataPipeDuct.Item = exchangeNameSetting.PopularName;
                                // An empty exchange value falls back to the part's "通称" property,
                                // or to a fixed placeholder when the part item is missing.
                                if (string.IsNullOrEmpty(exchangeNameSetting.PopularName))
                                {
                                    aggregateDataPipeDuct.Item = partsItem != null ? partsItem.GetPropertyValue("通称") : "通称不明";
                                }

                                aggregateDataPipeDuct.ModelNumber = exchangeNameSetting.Name;
                                if (string.IsNullOrEmpty(exchangeNameSetting.Name))
                                {
                                    aggregateDataPipeDuct.ModelNumber = partsItem != null ? partsItem.GetPropertyValue("名称") : "名称不明";
                                }
                            }
                            else
                            {
                                aggregateDataPipeDuct.Item = exchangeNameSetting.Name;
                                if (string.IsNullOrEmpty(exchangeNameSetting.Name))
                                {
                                    aggregateDataPipeDuct.Item = partsItem != null ? partsItem.GetPropertyValue("名称") : "名称不明";
                                }

                                // Only Fireproof sets ModelNumber in this branch, so a SayaKan row
                                // keeps whatever ModelNumber was copied from the base row.
                                if (this.CoverList[index].type == CoverArea.CoverAreaType.Fireproof)
                                {
                                    aggregateDataPipeDuct.ModelNumber = exchangeNameSetting.PartsName;
                                    if (string.IsNullOrEmpty(exchangeNameSetting.PartsName))
                                    {
                                        aggregateDataPipeDuct.ModelNumber = partsItem != null ? partsItem.ItemName : "品番不明";
                                    }
                                }
                            }

                            // Fireproof Size is the cover length with "mm" appended, so a length
                            // of 250 gives "250mm". Every other type uses the exchange PartsName,
                            // falling back to the part's ItemName.
                            if (this.CoverList[index].type == CoverArea.CoverAreaType.Fireproof)
                            {
                                double length = this.CoverList[index].Length;
                                aggregateDataPipeDuct.Size = length.ToString() + "mm";
                            }
                            else
                            {
                                aggregateDataPipeDuct.Size = exchangeNameSetting.PartsName;
                                if (string.IsNullOrEmpty(exchangeNameSetting.PartsName))
                                {
                                    aggregateDataPipeDuct.Size = partsItem != null ? partsItem.ItemName : "品番不明";
                                }
                            }

                            // Option rows built for this exchange setting are appended straight
                            // after the cover row. This happens only when an exchange setting
                            // matched.
                            List<AggregateData> optionAggregateDatas = this.GetOptionAggregateDatas(baseAggregateData, exchangeNameSetting);
                            if (optionAggregateDatas != null && optionAggregateDatas.Count > 0)
                            {
                                covers.AddRange(optionAggregateDatas);
                            }
                        }
                        else if (partsItem != null)
                        {
                            // With no exchange entry, SayaKan sets Item and Size but not
                            // ModelNumber. The UBpenet branch and the final else assign the same
                            // fields.
                            if (this.CoverList[index].type == CoverArea.CoverAreaType.SayaKan)
                            {
                                aggregateDataPipeDuct.Item = partsItem.GetPropertyValue("名称");
                                aggregateDataPipeDuct.Size = partsItem.ItemName;
                            }
                            else if (this.CoverList[index].type == CoverArea.CoverAreaType.Fireproof)
                            {
                                aggregateDataPipeDuct.Item = partsItem.GetPropertyValue("名称");
                                aggregateDataPipeDuct.ModelNumber = partsItem.ItemName;
                                double length = this.CoverList[index].Length;
                                aggregateDataPipeDuct.Size = length.ToString() + "mm";
                            }
                            else if (this.CoverList[index].type == CoverArea.CoverAreaType.UBpenet)
                            {
                                aggregateDataPipeDuct.Item = partsItem.GetPropertyValue("通称");
                                aggregateDataPipeDuct.ModelNumber = partsItem.GetPropertyValue("名称");
                                aggregateDataPipeDuct.Size = partsItem.ItemName;
                            }
                            else
                            {
                                aggregateDataPipeDuct.Item = partsItem.GetPropertyValue("通称");
                                aggregateDataPipeDuct.ModelNumber = partsItem.GetPropertyValue("名称");
                                aggregateDataPipeDuct.Size = partsItem.ItemName;
                            }
                        }
                        else
                        {
                            // With neither an exchange entry nor a part item, only Item and Size
                            // get placeholders, and ModelNumber stays as copied from the base row.
                            aggregateDataPipeDuct.Item = "材料不明";
                            aggregateDataPipeDuct.Size = "品名不明";
                        }

                        // A SayaKan cover is counted by length and grouped as FlexiblePipe, so a
                        // 1200 length gives Value 1200. Every other cover counts as one Joint.
                        if (this.CoverList[index].type == CoverArea.CoverAreaType.SayaKan)
                        {
                            aggregateDataPipeDuct.PipeMaterial = "保護管";
                            aggregateDataPipeDuct.GroupKey = "FlexiblePipe";
                            aggregateDataPipeDuct.Value = this.CoverList[index].Length;
                        }
                        else
                        {
                            aggregateDataPipeDuct.GroupKey = "Joint";
                            aggregateDataPipeDuct.Value = 1.0;
                        }
                    }
                }
            }

            // Keeps this instance reachable until the result is returned. The same call closes
            // most methods below.
            GC.KeepAlive((object)this);
            return covers;
        }

        /// <summary>
        /// Produces at most two rows: a sleeve row measured along the bend route, and a cap row
        /// when an option part is configured. A null sayaSetting returns an empty list. If the
        /// sleeve part's exchanged name is not found, no rows are produced, not even the cap row.
        /// </summary>
        public List<AggregateData> GetSayaPipeAggregateDatas(
          AggregateData baseAggregateData,
          ExchangeNameSettings exNameSettings,
          SayaPipeSetting sayaSetting)
        {
            AggregateDataPipeDuct aggregateDataPipeDuct;
            List<AggregateData> result = new List<AggregateData>();
            if (sayaSetting == null)
            {
                return result;
            }
            string name = null;
            string popularName = null;
            string partsName = null;
            // name, popularName and partsName are filled by reference here and overwritten by the
            // second lookup, so the sleeve row reads them before that call.
            if (this.GetExchangedName(sayaSetting.SayaPipeID, exNameSettings, ref name, ref popularName, ref partsName))
            {
                // The sleeve covers the bend-route length minus the configured deduction. For
                // example, 1500 minus 200 gives a 1300 sleeve row. A result of 0.001 or less
                // yields no rows at all.
                double sleeveLength = this.BendLengthRealLines - sayaSetting.Subtractions;
                if (sleeveLength > 1.0 / 1000.0)
                {
                    aggregateDataPipeDuct = new AggregateDataPipeDuct();
                    result.Add(aggregateDataPipeDuct);
                    aggregateDataPipeDuct.Copy(baseAggregateData);
                    aggregateDataPipeDuct.PipeMaterial = "保護管";
                    aggregateDataPipeDuct.GroupKey = "FlexiblePipe";
                    aggregateDataPipeDuct.Item = name;
                    aggregateDataPipeDuct.Size = partsName;
                    aggregateDataPipeDuct.Value = sleeveLength;
                    // The cap row is built only inside the sleeve branch, so caps are never
                    // counted without a sleeve.
                    if (this.GetExchangedName(sayaSetting.SayaOptionID, exNameSettings, ref name, ref popularName, ref partsName))
                    {
                        aggregateDataPipeDuct = new AggregateDataPipeDuct();
                        result.Add(aggregateDataPipeDuct);
                        aggregateDataPipeDuct.Copy(baseAggregateData);
                        aggregateDataPipeDuct.GroupKey = "Joint";
                        aggregateDataPipeDuct.Item = popularName;
                        aggregateDataPipeDuct.ModelNumber = name;
                        aggregateDataPipeDuct.Size = partsName;
                        // One cap is counted when IsSkipPolyCeilingCap finds a poly box at a route
                        // end, and two otherwise.
                        double capCount = this.IsSkipPolyCeilingCap() ? 1.0 : 2.0;
                        aggregateDataPipeDuct.Value = capCount;
                    }
                }
            }

            GC.KeepAlive((object)this);
            return result;
        }

        /// <summary>
        /// Emits one PipeOption row per destination option, each counted as 1. Nothing is emitted
        /// when options are excluded from aggregation, destination options are disabled, or no
        /// destination data exists. Zone properties are copied from a pipe at an end of the bend
        /// route.
        /// </summary>
        public List<AggregateData> GetDestinationOptionsAggregateData(bool isContainExternal, AggregateData baseAggregateData)
        {
            List<AggregateData> result = new List<AggregateData>();
            if (this.NonAggregateOption || !this.IsDestinationOptionsEnable())
                return result;
            DestinationData destinationData = this.GetDestinationData();
            if (destinationData == null)
                return result;
            IList<string> optionNames = destinationData.OptionNames;
            IList<string> options = destinationData.Options;
            // The row count is the longer of the two lists. For example, 3 names and 2 options
            // give 3 rows, and the third row gets an empty Size.
            int rowCount = System.Math.Max(optionNames.Count, options.Count);
            if (rowCount <= 0)
            {
                GC.KeepAlive((object)this);
                return result;
            }
            // The zone setting chosen must match the isContainExternal flag passed on to
            // GetDependOnZone below.
            ZoneSetting zoneSetting = isContainExternal ? this.Database.ZoneSettingWithExternal : this.Database.ZoneSetting;
            List<uint> bendRouteIDs = this.GetBendRouteIDs();
            int index1 = 0;
            // Because && binds tighter than ||, this takes the first pipe on the route unless it
            // is missing or neither port 1 nor port 2 is connected at an end, in which case the
            // last pipe on the route is used. The second lookup may also give null, and then zone
            // properties are left unset.
            Pipe entity1 = this.FindEntity(bendRouteIDs[index1]) as Pipe;
            if (entity1 == null || !entity1.ChainedItems[1].ConnectEnd && !entity1.ChainedItems[2].ConnectEnd)
            {
                int index2 = bendRouteIDs.Count - 1;
                entity1 = this.FindEntity(bendRouteIDs[index2]) as Pipe;
            }

            // The localized default item name is used for any row whose option name is missing or
            // empty.
            string valueOfValue = Application.get_ValueLists(PartsID.GetPartsLanguage())["AggregateOptionName"].get_NameOfValue("配管付属品");
            for (int index3 = 0; index3 < rowCount; ++index3)
            {
                AggregateDataPipeDuct aggregateDataPipeDuct = new AggregateDataPipeDuct();
                aggregateDataPipeDuct.Copy(baseAggregateData);
                aggregateDataPipeDuct.GroupKey = "PipeOption";
                if (index3 < optionNames.Count && !string.IsNullOrEmpty(optionNames[index3]))
                    aggregateDataPipeDuct.Item = optionNames[index3];
                else
                    aggregateDataPipeDuct.Item = valueOfValue;
                if (index3 < options.Count)
                    aggregateDataPipeDuct.Size = options[index3];
                else
                    aggregateDataPipeDuct.Size = "";
                aggregateDataPipeDuct.Value = 1.0;
                if (entity1 != null)
                {
                    foreach (ZoneCategory zoneCategory in zoneSetting)
                        aggregateDataPipeDuct.set_ZoneProperty(zoneCategory.Name, entity1.GetDependOnZone(zoneCategory.Name, isContainExternal));
                }

                result.Add(aggregateDataPipeDuct);
            }

            GC.KeepAlive((object)this);
            return result;
        }

        /// <summary>
        /// Returns an empty string in plan mode unless the pipe is electric. Otherwise the text
        /// starts with a name line, which differs for cable pipes, thin or thick electric pipes and
        /// all others. It then adds height, the real-line length formatted "b0", and the fabricate
        /// and extra messages.
        /// </summary>
        public string GetToolTipTextToPipeBend(string height)
        {
            string toolTipTextToPipeBend = "";
            if (!Application.PlanMode || this.IsElectric())
            {
                // For a cable pipe the first line is the entity name, with the wiring material
                // name appended on a new line when one exists.
                if (this.IsElCablePipe())
                {
                    toolTipTextToPipeBend = this.EntityName;
                    string wiringMaterialName = this.GetCableWiringMaterialName();
                    if (!string.IsNullOrEmpty(wiringMaterialName))
                        toolTipTextToPipeBend = toolTipTextToPipeBend + "\n" + wiringMaterialName;
                    toolTipTextToPipeBend += "\n";
                }
                else if (!this.IsElPipeThin() && !this.IsElPipeThick())
                {
                    toolTipTextToPipeBend = toolTipTextToPipeBend + this.GetPropertyText(Application.PropertyInfos["PartsSubSet.PipeName"]) + "\n";
                }

                toolTipTextToPipeBend += height;
                string text = " " + this.GetPropertyText(Application.PropertyInfos["Route.LengthRealLines"], "b0");
                toolTipTextToPipeBend += text;
                toolTipTextToPipeBend += this.GetFabricateToolTipText();
                toolTipTextToPipeBend += this.GetAddToolTipMessage();
            }

            GC.KeepAlive((object)this);
            return toolTipTextToPipeBend;
        }

        /// <summary>
        /// Collects the CoverList of every Pipe along the bend route into one list. It returns null
        /// when the route has no IDs, and an empty list when the IDs resolve to no pipes.
        /// </summary>
        public CoverAreaList GetCoverAreaListAll()
        {
            List<uint> bendRouteIDs = this.GetBendRouteIDs();
            CoverAreaList coverAreaListAll = new CoverAreaList();
            if (bendRouteIDs != null && bendRouteIDs.Count != 0)
            {
                foreach (uint id in bendRouteIDs)
                {
                    if (this.FindEntity(id) is Pipe entity)
                        coverAreaListAll.Add(entity.CoverList);
                }

                GC.KeepAlive((object)this);
                return coverAreaListAll;
            }
            GC.KeepAlive((object)this);
            return (CoverAreaList)null;
        }

        /// <summary>
        /// Lists named and sized cover data for every cover on the bend route. A null settings
        /// object is loaded from the document settings and passed back through the ref, so the
        /// caller can reuse it. A cover is skipped when its PartsID is null or when its name, parts
        /// name or size cannot be resolved.
        /// </summary>
        public List<CoverAreaData> GetCoverAreaDatasAll(ref ExchangeNameSettings exNameSettings)
        {
            CoverAreaData coverAreaData;
            CoverArea cover;
            string toString = (string)null;
            if (exNameSettings == null)
            {
                exNameSettings = new ExchangeNameSettings();
                exNameSettings.Load(this.DocumentSettings);
            }
            ExchangeNameSetting exchangeNameSetting;
            bool found = false;
            List<CoverAreaData> result = new List<CoverAreaData>();
            CoverAreaList CoverAreaList = this.GetCoverAreaListAll();
            if (CoverAreaList != null && CoverAreaList.Count != 0)
            {
                toString = null;
                foreach (CoverArea coverInCoverAreaList in CoverAreaList.Covers)
                {
                    cover = coverInCoverAreaList;
                    if (cover.PartsID == (PartsID)null)
                        continue;
                    coverAreaData = new CoverAreaData();
                    // found is set by the lookup but never read afterwards, and the returned
                    // setting goes to GetPartsData either way.
                    exchangeNameSetting = exNameSettings.GetExchangeName(cover.PartsID.FullID, ref found);
                    coverAreaData.Type = cover.type;
                    // toString is shared by all lookups and overwritten by each one, so every
                    // value is stored before the next call.
                    if (this.GetPartsData(cover.PartsID, exchangeNameSetting, "名称", ref toString))
                    {
                        coverAreaData.Name = toString;
                        if (this.GetPartsData(cover.PartsID, exchangeNameSetting, "パーツ名", ref toString))
                        {
                            coverAreaData.PartsName = toString;
                            // SayaKan and Fireproof covers take their size from "サイズ". Every other
                            // type uses "接続口①". Either string is parsed to a double.
                            if (coverAreaData.Type == CoverArea.CoverAreaType.SayaKan || coverAreaData.Type == CoverArea.CoverAreaType.Fireproof)
                            {
                                if (!this.GetPartsData(cover.PartsID, exchangeNameSetting, "サイズ", ref toString))
                                    continue;
                                coverAreaData.Size = StringConvert.ToDouble(toString);
                            }
                            else
                            {
                                if (!this.GetPartsData(cover.PartsID, exchangeNameSetting, "接続口①", ref toString))
                                    continue;
                                coverAreaData.Size = StringConvert.ToDouble(toString);
                            }

                            coverAreaData.Length = cover.Length;
                            result.Add(coverAreaData);
                        }
                    }
                }

                GC.KeepAlive((object)this);
                return result;
            }
            GC.KeepAlive((object)this);
            return result;
        }

        /// <summary>
        /// Always loads a fresh settings object rather than reusing one, then delegates to the ref
        /// overload.
        /// </summary>
        public List<CoverAreaData> GetCoverAreaDatasAll()
        {
            ExchangeNameSettings exNameSettings = (ExchangeNameSettings)null;
            exNameSettings = new ExchangeNameSettings();
            exNameSettings.Load(this.DocumentSettings);
            GC.KeepAlive((object)this);
            return this.GetCoverAreaDatasAll(ref exNameSettings);
        }

        /// <summary>
        /// Extends the cover list with a sleeve row and ceiling-cap rows when saya output is on and
        /// the bend route has a non-zero length. The final order is the cap, the sleeve, the route
        /// covers, then a second cap unless IsSkipPolyCeilingCap returns true.
        /// </summary>
        public List<CoverAreaData> GetCoverAreaDatasAllHeader(
          ExchangeNameSettings exNameSettings,
          SayaPipeSettings sayaSettings)
        {
            List<CoverAreaData> coverAreaDatasAll = this.GetCoverAreaDatasAll(ref exNameSettings);
            if (sayaSettings != null && sayaSettings.Output)
            {
                if (Calc.IsNearZero(this.BendLengthRealLines))
                {
                    GC.KeepAlive((object)this);
                    return coverAreaDatasAll;
                }
                string Size = (string)null;
                string text = (string)null;
                string PartsName = (string)null;
                double bendLengthRealLines = this.BendLengthRealLines;
                // A purpose type of "給水" uses the setting indexed directly by this PartsID. Any
                // other purpose uses the Hots lookup.
                SayaPipeSetting sayaSetting = this.GetPurpose().PurposeType == "給水" ? sayaSettings[this.PartsID] : sayaSettings.get_Hots(this.PartsID);
                // Uses the same 0.001 threshold as GetSayaPipeAggregateDatas. Unlike that method,
                // the cap rows below are still added when the sleeve's exchanged name cannot be
                // resolved.
                if (sayaSetting != null && !(sayaSetting.SayaPipeID == (PartsID)null) && bendLengthRealLines - sayaSetting.Subtractions > 1.0 / 1000.0)
                {
                    PartsItem partsItem = this.GetPartsItem(sayaSetting.SayaPipeID);
                    // This overload takes the part item rather than an ID. Its first output, held
                    // in Size, becomes the row's Name.
                    if (partsItem != null && GetExchangedName(partsItem, exNameSettings, ref Size, ref text, ref PartsName))
                    {
                        // The sleeve is inserted at index 0, ahead of all covers.
                        coverAreaDatasAll.Insert(0, new CoverAreaData()
                        {
                            Name = Size,
                            PartsName = PartsName,
                            Type = CoverArea.CoverAreaType.SayaKan,
                            Size = StringConvert.ToDouble(partsItem.GetPropertyValue("サイズ")),
                            Length = bendLengthRealLines - sayaSetting.Subtractions
                        });
                    }

                    if (!(sayaSetting.SayaOptionID == (PartsID)null))
                    {
                        PartsItem partsItem2 = this.GetPartsItem(sayaSetting.SayaOptionID);
                        if (partsItem2 != null && GetExchangedName(partsItem2, exNameSettings, ref Size, ref text, ref PartsName))
                        {
                            bool polyCeilingCap = this.IsSkipPolyCeilingCap();
                            CoverAreaData coverAreaData = new CoverAreaData()
                            {
                                Name = Size,
                                PartsName = PartsName,
                                Type = CoverArea.CoverAreaType.CeilingCap,
                                Size = StringConvert.ToDouble(partsItem2.GetPropertyValue("サイズ"))
                            };
                            // A clone goes to the front so the second cap added at the end is a
                            // separate object. Since this insert comes after the sleeve's, the cap
                            // ends up before the sleeve.
                            coverAreaDatasAll.Insert(0, (CoverAreaData)coverAreaData.Clone());
                            if (!polyCeilingCap)
                                coverAreaDatasAll.Add(coverAreaData);
                        }
                    }
                }

                GC.KeepAlive((object)this);
                return coverAreaDatasAll;
            }
            GC.KeepAlive((object)this);
            return coverAreaDatasAll;
        }

        /// <summary>
        /// Returns true as soon as an entity on the bend route has a first branch whose main node
        /// has exactly one parent or branch link in total, and whose entity's "WithPolyBox"
        /// property parses as true. Such a branch node is taken as a route end with a poly box, and
        /// callers then count one ceiling cap instead of two.
        /// </summary>
        public bool IsSkipPolyCeilingCap()
        {
            foreach (uint id in this.GetBendRouteIDs())
            {
                if (this.FindEntity(id) is FacilityEntity entity1)
                {
                    ContainerNode containerNode = entity1.GetContainerNode();
                    if (containerNode != null && containerNode.BranchNodeCount != 0)
                    {
                        // Only the first branch of each node is examined, and other branches are
                        // ignored.
                        ContainerNode mainNode = containerNode.get_Branch(0).GetMainNode();
                        if (mainNode.ParentNodeCount + mainNode.BranchNodeCount == 1 && this.FindEntity(mainNode.ID) is FacilityEntity entity2 && StringConvert.ToBoolean(entity2.GetPropertyValue("WithPolyBox")))
                        {
                            GC.KeepAlive((object)this);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves the first single-line ID on the container node to a SingleLine. It returns null
        /// when the node is missing, has no single IDs, or the ID points to another entity type.
        /// </summary>
        public SingleLine GetSingleLine()
        {
            ContainerNode containerNode = this.ContainerNode;
            if (containerNode != null && containerNode.SingleIDCount != 0)
            {
                SingleLine entity = this.FindEntity(containerNode.get_SingleID(0)) as SingleLine;
                GC.KeepAlive((object)this);
                return entity;
            }
            GC.KeepAlive((object)this);
            return (SingleLine)null;
        }

        /// <summary>
        /// Gives the two ends of the pipe's single-line drawing. It starts from the connection
        /// points of chained items 1 and 2, then pulls each end onto the neighbouring bend's
        /// shortened arc. It returns false when either chained item is missing, or when the
        /// container node is missing, in which case s and e already hold the raw points.
        /// </summary>
        public bool GetPolypipeSingleLineEdge(ref Point s, ref Point e, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            if (this.get_ChainedItem(1) == null || this.get_ChainedItem(2) == null)
                return false;
            s = this.get_ChainedItem(1).Point;
            e = this.get_ChainedItem(2).Point;
            ContainerNode containerNode = this.ContainerNode;
            if (containerNode == null)
                return false;
            // Port side 1 adjusts the start point and port side 2 the end point. A side without a
            // PipeBend neighbour keeps its raw chained-item point.
            ContainerNode nodeOfPortNoSide1 = containerNode.GetNodeOfPortNoSide((short)1);
            ContainerNode nodeOfPortNoSide2 = containerNode.GetNodeOfPortNoSide((short)2);
            if (nodeOfPortNoSide1 != null && nodeOfPortNoSide1.ID != 0)
            {
                if (this.FindEntity(nodeOfPortNoSide1.ID) is PipeBend entity)
                {
                    // The arc is cut by the bend's single length, and the endpoint on the side
                    // facing this pipe is used. If the bend meets this pipe at its port 2 the
                    // arc's E point is taken, otherwise its S point.
                    int portNo = nodeOfPortNoSide1.GetPortNo(containerNode);
                    Arc bendArc = entity.BendArc;
                    double singleLength = entity.GetSingleLength(1, drawingSurface);
                    Arc arc = Arc.GetArc(bendArc, singleLength);
                    if (portNo == 2)
                        s = arc.E;
                    else
                        s = arc.S;
                }
            }

            if (nodeOfPortNoSide2 != null && nodeOfPortNoSide2.ID != 0 && this.FindEntity(nodeOfPortNoSide2.ID) is PipeBend entity1)
            {
                int portNo = nodeOfPortNoSide2.GetPortNo(containerNode);
                Arc bendArc = entity1.BendArc;
                double singleLength = entity1.GetSingleLength(1, drawingSurface);
                Arc arc = Arc.GetArc(bendArc, singleLength);
                if (portNo == 2)
                    e = arc.E;
                else
                    e = arc.S;
            }

            GC.KeepAlive((object)this);
            return true;
        }

        /// <summary>
        /// Gathers wedge entities hanging off the bend route. For each facility entity on the
        /// route, every branch whose main node is a wedge node and whose parent route is that
        /// entity's node adds the wedge's entity. Branch IDs that don't resolve to an entity are
        /// ignored.
        /// </summary>
        public DbEntities GetWedges()
        {
            DbEntities bendRouteEntities = this.GetBendRouteEntities();
            DbEntities wedges = new DbEntities();
            foreach (DbEntity dbEntity in bendRouteEntities.Values)
            {
                if (dbEntity is FacilityEntity)
                {
                    ContainerNode containerNode = ((FacilityEntity)dbEntity).GetContainerNode();
                    if (containerNode != null)
                    {
                        int index = 0;
                        while (index < containerNode.BranchNodeCount)
                        {
                            if (containerNode.get_Branch(index).GetMainNode().IsWedgeNode() && containerNode.IsWedgeParentRouteNode(containerNode.get_Branch(index).GetMainNode()))
                            {
                                DbEntity dbEntity1 = this.FindEntity(containerNode.get_Branch(index).GetMainNode().ID);
                                if (dbEntity1 != null)
                                    wedges.Add(dbEntity1);
                            }

                            ++index;
                        }
                    }
                }
            }

            GC.KeepAlive((object)this);
            return wedges;
        }

        /// <summary>
        /// Builds the fabrication base plane from the pipe's axis and a second direction taken from
        /// the first source that gives one. The sources are tried in order: the joint toward the
        /// parent node, the joint toward the first branch node, a non-parallel wedge, then another
        /// non-parallel pipe on the bend route. The plane from Vector and YVector is the default,
        /// and it is also returned straight away when there is no container node.
        /// </summary>
        public Matrix GetFablicateBaseMatrix()
        {
            Matrix matrix = Matrix.ToPlane(this.Vector, this.YVector);
            ContainerNode containerNode = this.GetContainerNode();
            if (containerNode == null)
                return matrix;
            // The parent's joint vector wins over any branch joint vector. Falling through happens
            // only when the parent is missing, has ID 0, or GetJointVector fails.
            if (containerNode.Parent != null && containerNode.Parent.GetMainNode().ID != 0)
            {
                Point Vector = new Point();
                ContainerNode mainNode = containerNode.Parent.GetMainNode();
                if (this.GetJointVector(mainNode, ref Vector))
                {
                    Matrix plane = Matrix.ToPlane(this.Vector, Vector);
                    GC.KeepAlive((object)this);
                    return plane;
                }
            }

            if (containerNode.get_Branch(0) != null && containerNode.get_Branch(0).GetMainNode().ID != 0)
            {
                Point Vector = new Point();
                ContainerNode mainNode = containerNode.get_Branch(0).GetMainNode();
                if (this.GetJointVector(mainNode, ref Vector))
                {
                    Matrix plane = Matrix.ToPlane(this.Vector, Vector);
                    GC.KeepAlive((object)this);
                    return plane;
                }
            }

            DbEntities wedges = this.GetWedges();
            if (wedges != null && wedges.Count > 0)
            {
                foreach (DbEntity dbEntity in wedges.Values)
                {
                    // Wedges parallel to the pipe are skipped because they give no second
                    // direction. The first non-parallel wedge decides the plane.
                    if (dbEntity is FacilityEntity facilityEntity && !facilityEntity.Vector.IsParallel(this.Vector))
                    {
                        Point vector1 = facilityEntity.Vector;
                        Point vector2 = this.Vector;
                        // A direction not already perpendicular has the component along this
                        // pipe's axis, as given by ComponentsOfVector, subtracted and is then
                        // normalized. A perpendicular direction is used as is.
                        if (!vector1.IsVertical(vector2))
                        {
                            Point vector3 = this.Vector;
                            Point vector4 = this.Vector * vector1.ComponentsOfVector(vector3);
                            vector1 -= vector4;
                            vector1.Normalize();
                        }
                        Matrix plane = Matrix.ToPlane(this.Vector, vector1);
                        GC.KeepAlive((object)this);
                        return plane;
                    }
                }
            }

            // Same projection as for wedges, applied to the first other pipe on the route that is
            // not parallel. This pipe itself is excluded by ID.
            if (this.IsPipeBendRoute())
            {
                foreach (DbEntity dbEntity in this.GetBendRouteEntities().Values)
                {
                    if (dbEntity.ID != this.ID && dbEntity is Pipe pipe && !pipe.Vector.IsParallel(this.Vector))
                    {
                        Point vector1 = pipe.Vector;
                        Point vector2 = this.Vector;
                        if (!vector1.IsVertical(vector2))
                        {
                            Point vector3 = this.Vector;
                            Point vector4 = this.Vector * vector1.ComponentsOfVector(vector3);
                            vector1 -= vector4;
                            vector1.Normalize();
                        }
                        Matrix plane = Matrix.ToPlane(this.Vector, vector1);
                        GC.KeepAlive((object)this);
                        return plane;
                    }
                }
            }

            GC.KeepAlive((object)this);
            return matrix;
        }
    }
}
