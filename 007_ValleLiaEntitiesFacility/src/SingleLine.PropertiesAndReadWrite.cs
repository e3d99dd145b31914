/*
 * Holds the route-facing behaviour and persistence of SingleLine, which sits over the entities
 * whose IDs are listed in onLineIDs. Tooltip text, the tooltip name flag and aggregation all work
 * from the first route entity among those IDs. Most of the remaining overrides return fixed
 * values, do nothing, or defer to centerLineMode or the entities on the line. Copy, Read and Write
 * cover the same own fields: vector, onLineIDs, code, the two mode flags, singleMarkOffsets,
 * markHide and markHideViewIDs. Read and Write use matching key names, and each collection is
 * stored as a count key followed by indexed entry keys.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
    public partial class SingleLine : FacilityEntity, IRoute
    {
        /// <summary>
        /// Returns null when onLineIDs is null or empty, and only the debug text in plan mode or
        /// when no ID resolves to a route. Otherwise it builds up to three parts: a header line
        /// naming the route, then the floor and height text (a single value, or a range with an
        /// optional slope), then the length and any extra text.
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                if (onLineIDs == null)
                {
                    return null;
                }
                if (onLineIDs.Count == 0)
                {
                    return null;
                }
                // Starting from an empty string means the debug suffix appended at the end is all
                // that remains when the route block is skipped.
                string text = "";
                if (!Application.PlanMode)
                {
                    FacilityEntity facilityEntity = null;
                    // The loop visits every ID, but the null check on facilityEntity keeps only
                    // the first entity that resolves to a route.
                    for (int i = 0; i < onLineIDs.Count; i = i + 1)
                    {
                        FacilityEntity facilityEntity2 = base.FindEntity(this.onLineIDs[i]) as FacilityEntity;
                        if (facilityEntity2 != null && facilityEntity2.IsRoute() && facilityEntity == null)
                        {
                            facilityEntity = facilityEntity2;
                        }
                    }
                    if (facilityEntity != null)
                    {
                        // For a cable pipe the header is the entity name, plus the wiring material
                        // on a second line when one exists, for example "name\nmaterial\n".
                        if (facilityEntity.IsElCablePipe())
                        {
                            text = ((DbEntity)facilityEntity).EntityName;
                            string cableWiringMaterialName = facilityEntity.GetCableWiringMaterialName();
                            if (!string.IsNullOrEmpty(cableWiringMaterialName))
                            {
                                string value = text;
                                text = value + "\n" + cableWiringMaterialName;
                            }
                            text += "\n";
                        }
                        else if (!facilityEntity.IsElPipeThin() && !facilityEntity.IsElPipeThick())
                        {
                            PropertyInfo value2 = Application.PropertyInfos["PartsSubSet.PipeName"];
                            text = text + ((DbEntity)facilityEntity).GetPropertyText(value2);
                            text += "\n";
                        }
                        // These defaults come from this line's own heights and end points, and
                        // they are replaced by the route's own answers when the route is a Duct,
                        // Pipe or ElRack.
                        bool isFlat = Calc.IsNearValue(Height1, Height2);
                        bool isVertical = StartPoint.IsNearXY(EndPoint);
                        if (facilityEntity is Duct)
                        {
                            Duct duct = (Duct)facilityEntity;
                            isFlat = duct.IsFlatRoute();
                            isVertical = duct.IsVerticalRoute();
                        }
                        else if (facilityEntity is Pipe)
                        {
                            Pipe pipe = (Pipe)facilityEntity;
                            isFlat = pipe.IsFlatRoute();
                            isVertical = pipe.IsVerticalRoute();
                        }
                        else if (facilityEntity is ElRack)
                        {
                            ElRack elRack = (ElRack)facilityEntity;
                            isFlat = elRack.IsFlatRoute();
                            isVertical = elRack.IsVerticalRoute();
                        }
                        // A flat route shows one floor and one signed height, for example "1F" and
                        // "1200mm" become "1F+1200".
                        if (isFlat)
                        {
                            PropertyInfo value3 = Application.PropertyInfos["Route.BaseFloorName"];
                            text += base.GetPropertyText(value3);
                            PropertyInfo value4 = Application.PropertyInfos["Route.Height"];
                            string heightText = base.GetPropertyText(value4).Replace("mm", "");
                            // Non-negative heights get an explicit plus sign, while negative ones
                            // already carry their minus sign, so "-300" is appended unchanged.
                            if (StringConvert.ToDouble(heightText) >= 0.0)
                            {
                                text = text + "+" + heightText;
                            }
                            else
                            {
                                text += heightText;
                            }
                        }
                        else
                        {
                            // A sloped or vertical route shows a range, as "floor1+h1～floor2+h2",
                            // where the second floor name is left out when it equals the first.
                            // For example, heights 2500 and 3000 on floor "1F" give
                            // "1F+2500～+3000".
                            PropertyInfo value5 = Application.PropertyInfos["Route.BaseFloorName1"];
                            string propertyText = base.GetPropertyText(value5);
                            text += propertyText;
                            PropertyInfo value6 = Application.PropertyInfos["Route.Height1"];
                            string rangeHeightText = base.GetPropertyText(value6).Replace(" mm", "");
                            if (StringConvert.ToDouble(rangeHeightText) >= 0.0)
                            {
                                text = text + "+" + rangeHeightText + "～";
                            }
                            else
                            {
                                text = text + rangeHeightText + "～";
                            }
                            PropertyInfo value7 = Application.PropertyInfos["Route.BaseFloorName2"];
                            string propertyText2 = base.GetPropertyText(value7);
                            if (propertyText2 != propertyText)
                            {
                                text += propertyText2;
                            }
                            PropertyInfo value8 = Application.PropertyInfos["Route.Height2"];
                            rangeHeightText = base.GetPropertyText(value8).Replace(" mm", "");
                            if (StringConvert.ToDouble(rangeHeightText) >= 0.0)
                            {
                                text = text + "+" + rangeHeightText;
                            }
                            else
                            {
                                text += rangeHeightText;
                            }
                            // The slope in parentheses is added only for routes that are neither
                            // vertical nor electric and have non-empty slope text. Every path
                            // through this branch ends the text with a space, so the length that
                            // follows is always separated from it.
                            if (!isVertical && !facilityEntity.IsElectric())
                            {
                                PropertyInfo value9 = Application.PropertyInfos["Route.Slope"];
                                if (string.IsNullOrEmpty(base.GetPropertyText(value9)))
                                {
                                    text += " ";
                                }
                                else
                                {
                                    text = text + "(" + base.GetPropertyText(value9) + ") ";
                                }
                            }
                            else
                            {
                                text += " ";
                            }
                        }
                        // The length is formatted through GetPropertyText with the "b0" argument,
                        // and GetAddToolTipMessage then appends whatever extra text it returns.
                        PropertyInfo value10 = Application.PropertyInfos["Route.Length"];
                        text += base.GetPropertyText(value10, "b0");
                        text += GetAddToolTipMessage();
                    }
                }
                // The debug text is appended whenever onLineIDs is non-empty, in plan mode as
                // well.
                text += GetDebugToolTipMessage();
                // GC.KeepAlive keeps this object reachable until this point; the same call ends
                // most members below.
                GC.KeepAlive(this);
                return text;
            }
        }

        /// <summary>
        /// True only when the first route is a cable pipe, which is the case where ToolTipMessage
        /// already starts with the entity name. With no first route it is false.
        /// </summary>
        public override bool HideAppellationInToolTipText
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                FacilityEntity firstRoute = GetFirstRoute();
                if (firstRoute == null)
                {
                    return false;
                }
                bool result = firstRoute.IsElCablePipe();
                GC.KeepAlive(this);
                return result;
            }
        }

        public override bool EnableGUID
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        public override SelectBarType SelectBarType
        {
            get
            {
                SelectBarType selectBarType = SelectBarType.VerticalHorizontal;
                return selectBarType;
            }
        }

        public override bool UpdateDrawEntityInUpdateDrawLayer
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True while centerLineMode is set.
        /// </summary>
        public override bool NotSearch
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return centerLineMode;
            }
        }

        /// <summary>
        /// Zone properties are not supported on this type: the getter always yields null and the
        /// setter below ignores its input.
        /// </summary>
        public override string get_ZoneProperty(string category)
        {
            return null;
        }

        public override void set_ZoneProperty(string category, string value)
        {
        }

        /// <summary>
        /// Returns false as soon as any resolved entity reports RebroGenuine as false, and true
        /// otherwise, including for an empty list. Interior entries are always checked, but the
        /// first and last entries are checked only when they are routes. IDs that do not resolve to
        /// a FacilityEntity are skipped. For example, with [fitting, route, fitting], the two end
        /// fittings are ignored and only the middle route decides the result.
        /// </summary>
        public override bool RebroGenuine
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                for (int i = 0; i < OnLineIDs.Count; i = i + 1)
                {
                    FacilityEntity facilityEntity = base.FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (facilityEntity != null && (i != 0 && i != OnLineIDs.Count - 1 || facilityEntity.IsRoute()) && !facilityEntity.RebroGenuine)
                    {
                        return false;
                    }
                }
                GC.KeepAlive(this);
                return true;
            }
        }

        /// <summary>
        /// The category and property names are combined into one parameter key by
        /// CustomPropertySetting.ToParameter, and the value is looked up under that key. Setting a
        /// custom property has no effect.
        /// </summary>
        [SpecialName]
        public override string get_CustomProperty(string categoryName, string propertyName)
        {
            string parameter = CustomPropertySetting.ToParameter(categoryName, propertyName);
            GC.KeepAlive(this);
            return this.GetCustomPropertyValue(parameter);
        }

        [SpecialName]
        public override void set_CustomProperty(string categoryName, string propertyname, string value)
        {
        }

        /// <summary>
        /// Delegates aggregation to the first route, or returns null when there is none. The
        /// route's ID is added to arg.SelectIDs when it is not already there. The ID is removed
        /// again only when no usable data comes back; on success it stays in the selection. The
        /// zone-aware overload is tried first, and the overload without zones is used when that
        /// returns null.
        /// </summary>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile, AggregateZones zones)
        {
            FacilityEntity firstRoute = GetFirstRoute();
            if (firstRoute != null)
            {
                bool addedHere = false;
                if (!((KeyedCollection<uint, uint>)arg.SelectIDs).Contains(firstRoute.ID))
                {
                    ((Collection<uint>)arg.SelectIDs).Add(firstRoute.ID);
                    addedHere = true;
                }
                AggregateData[] array = firstRoute.GetAggregateData(arg, aggregateFile, zones);
                if (array == null)
                {
                    array = firstRoute.GetAggregateData(arg, aggregateFile);
                }
                if (array != null && 0 < array.Length)
                {
                    // Only the first element decides success, and when it is pipe or duct data its
                    // Value is set to 0.0 before the array is returned.
                    AggregateData aggregateData = array[0];
                    if (aggregateData != null)
                    {
                        AggregateDataPipeDuct aggregateDataPipeDuct = aggregateData as AggregateDataPipeDuct;
                        if (aggregateDataPipeDuct != null)
                        {
                            aggregateDataPipeDuct.Value = 0.0;
                        }
                        GC.KeepAlive(this);
                        return array;
                    }
                }
                if (addedHere)
                {
                    ((KeyedCollection<uint, uint>)arg.SelectIDs).Remove(firstRoute.ID);
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        public override void UpdateExternalProperties(UpdateExternalPropertiesBuffer buffer)
        {
        }

        /// <summary>
        /// Builds an empty SingleLine and fills it through Copy, so a clone holds exactly the
        /// fields that Copy transfers.
        /// </summary>
        public override DbEntity Clone()
        {
            SingleLine singleLine = new SingleLine();
            singleLine.Copy(this);
            return singleLine;
        }

        /// <summary>
        /// Base fields are copied first. The own fields are copied only when the source is a
        /// SingleLine; any other source changes only the base state.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            SingleLine singleLine = sourceEntity as SingleLine;
            if (singleLine != null)
            {
                if (singleLine.onLineIDs != null)
                {
                    // A new list is built instead of assigning the source list, so later changes
                    // to one entity's IDs do not show in the other. A null list in the source
                    // stays null here.
                    onLineIDs = new List<uint>();
                    foreach (uint current in singleLine.onLineIDs)
                    {
                        onLineIDs.Add(current);
                    }
                }
                else
                {
                    onLineIDs = null;
                }
                vector = singleLine.vector;
                code = singleLine.code;
                codePartsPathMode = singleLine.codePartsPathMode;
                centerLineMode = singleLine.centerLineMode;
                if (singleLine.singleMarkOffsets != null)
                {
                    // The offsets are rebuilt into a fresh dictionary key by key, for the same
                    // reason as the list above.
                    singleMarkOffsets = new Dictionary<uint, ValleLia.Math.Point>();
                    foreach (uint current2 in singleLine.singleMarkOffsets.Keys)
                    {
                        ValleLia.Math.Point value = singleLine.singleMarkOffsets[current2];
                        singleMarkOffsets[current2] = value;
                    }
                }
                else
                {
                    singleMarkOffsets = null;
                }
                markHide = singleLine.markHide;
                if (singleLine.markHideViewIDs != null)
                {
                    markHideViewIDs = new List<uint>();
                    foreach (uint current3 in singleLine.markHideViewIDs)
                    {
                        markHideViewIDs.Add(current3);
                    }
                }
                else
                {
                    markHideViewIDs = null;
                }
            }
        }

        /// <summary>
        /// Each Read call returns whether its key was present, and a collection is rebuilt only
        /// when its count key is found. Without a count key, the field keeps whatever value it held
        /// before Read was called.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            reader.ReadVector("Vector", ref vector);
            // itemCount is reused for all three collections, and each use is guarded by its own
            // ReadInt32 result.
            int itemCount = 0;
            if (reader.ReadInt32("OnLineIDsCount", ref itemCount))
            {
                onLineIDs = new List<uint>();
                for (int i = 0; i < itemCount; i = i + 1)
                {
                    uint value = 0;
                    // Entries whose ID key is missing are skipped, so the list can end up shorter
                    // than the stored count.
                    if (reader.ReadID("OnLineID." + i, ref value))
                    {
                        onLineIDs.Add(value);
                    }
                }
            }
            reader.ReadBoolean("CodePartsPathMode", ref codePartsPathMode);
            reader.ReadString("Code", ref code);
            reader.ReadBoolean("CenterLineMode", ref centerLineMode);
            if (reader.ReadInt32("SingleMarkOffsetsCount", ref itemCount))
            {
                singleMarkOffsets = new Dictionary<uint, ValleLia.Math.Point>();
                for (int j = 0; j < itemCount; j = j + 1)
                {
                    uint key = 0;
                    if (reader.ReadID("SingleMarkOffset." + j + ".Key", ref key))
                    {
                        // A missing value key leaves the point at its default, while the key is
                        // still added. A repeated key would make Dictionary.Add throw.
                        ValleLia.Math.Point value2 = default(ValleLia.Math.Point);
                        reader.ReadPoint("SingleMarkOffset." + j + ".Value", ref value2);
                        singleMarkOffsets.Add(key, value2);
                    }
                }
            }
            reader.ReadBoolean("MarkHide", ref markHide);
            if (reader.ReadInt32("MarkHideViewIDsCount", ref itemCount))
            {
                markHideViewIDs = new List<uint>();
                for (int k = 0; k < itemCount; k = k + 1)
                {
                    uint value3 = 0;
                    if (reader.ReadID("MarkHideViewID." + k, ref value3))
                    {
                        markHideViewIDs.Add(value3);
                    }
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Writes the fields in the same order and under the same key names that Read expects. A
        /// null collection writes no count key, so reading it back leaves that field unchanged.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            writer.WriteVector("Vector", vector);
            if (onLineIDs != null)
            {
                writer.WriteInt32("OnLineIDsCount", onLineIDs.Count);
                for (int i = 0; i < onLineIDs.Count; i = i + 1)
                {
                    writer.WriteID("OnLineID." + i, onLineIDs[i]);
                }
            }
            writer.WriteBoolean("CodePartsPathMode", codePartsPathMode);
            writer.WriteString("Code", code);
            writer.WriteBoolean("CenterLineMode", centerLineMode);
            if (singleMarkOffsets != null)
            {
                writer.WriteInt32("SingleMarkOffsetsCount", singleMarkOffsets.Count);
                // Dictionary keys are not contiguous, so a running entryNo provides the
                // "SingleMarkOffset.n" indices that Read walks from zero up to the count.
                int entryNo = 0;
                foreach (uint current in singleMarkOffsets.Keys)
                {
                    writer.WriteID("SingleMarkOffset." + entryNo + ".Key", current);
                    ValleLia.Math.Point value = singleMarkOffsets[current];
                    writer.WritePoint("SingleMarkOffset." + entryNo + ".Value", value);
                    entryNo++;
                }
            }
            writer.WriteBoolean("MarkHide", markHide);
            if (markHideViewIDs != null)
            {
                writer.WriteInt32("MarkHideViewIDsCount", markHideViewIDs.Count);
                for (int i = 0; i < markHideViewIDs.Count; i = i + 1)
                {
                    writer.WriteID("MarkHideViewID." + i, markHideViewIDs[i]);
                }
            }
            GC.KeepAlive(this);
        }
    }
}
