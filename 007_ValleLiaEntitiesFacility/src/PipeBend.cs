/*
 * Models a bend fitting that joins exactly two chained route items, and keeps its radius state in
 * five Data slots that Read, Write, InitializeData and SetDataParameter all share. SetChainedItem
 * drives the geometry: it merges both ends onto one corner point, may clear the radius through
 * ResetBendRadiusByPipeSize, rebuilds Data from the settings when the radius is 0, and pushes both
 * ends out by the tangent length. SetBendRadius and SetSingleBendRadius clamp radius edits against
 * the neighbouring routes before storing them. Parameters, property lists, export records,
 * aggregate rows and drawing primitives all read that state, and often defer to the route pipe
 * that GetRouteEntity returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Bend fitting between exactly two chained items, 1 and 2. The Data list holds five slots: 0
    /// the maximum double-line radius, 1 the current radius, 2 the single-radius mode flag, 3 the
    /// maximum single-line radius and 4 the current single-line radius. Read and Write persist them
    /// under MR, RR, MODE, MSR and SR.
    /// </summary>
    [Serializable]
    public class PipeBend : DuctParts, IModifyRadiusOfBend, IDordeNoExport, IIFCExportInsulationThickness
    {
        /// <summary>
        /// Setting a new maximum also moves the current radius (slot 1) to it. Setting the same
        /// maximum again only pulls the current radius back up or down to the maximum, and takes a
        /// Backup only when something changes. An unset slot reads as 0.
        /// </summary>
        public double MaxBendRadius { get { return get_Data(0) == null ? (double) 0 : (double) get_Data(0); } set { if (MaxBendRadius == value) { if (BendRadius != value) { Backup(); set_Data(0x01, value); } } else { Backup(); set_Data(0x01, value); set_Data(0x00, value); } } }
        /// <summary>
        /// Same rule as MaxBendRadius, applied to the single-line slots 3 (maximum) and 4
        /// (current).
        /// </summary>
        public double MaxSingleBendRadius { get { return get_Data(0x03) == null ? (double) 0 : (double) get_Data(0x03); } set { if (MaxSingleBendRadius == value) { if (SingleBendRadius != value) { Backup(); set_Data(0x04, value); } } else { Backup(); set_Data(0x03, value); set_Data(0x04, value); } } }
        /// <summary>
        /// Tangent length of the bend, tan(sweep / 2) × radius. For example, a 90° sweep with a
        /// radius of 100 gives tan 45° × 100 = 100, and a 60° sweep gives about 57.7.
        /// </summary>
        public double MaxBendLength { get { double result; double angle = SweepAngle * 0.5f; result = ( System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle)) * MaxBendRadius ); GC.KeepAlive(this); return result; }}
        /// <summary>
        /// Single-line counterpart of MaxBendLength, built on slot 3. With slot 3 unset it reads 0
        /// for any sweep, and a 90° sweep with a maximum of 40 gives 40. The GC.KeepAlive calls
        /// here and throughout the class only keep this object reachable up to that point and do
        /// not change any returned value.
        /// </summary>
        public double MaxSingleBendLength { get { double result; double angle = SweepAngle * 0.5f; result = ( System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle)) * MaxSingleBendRadius ); GC.KeepAlive(this); return result; } }
        /// <summary>
        /// Raw current radius from slot 1. A negative value makes GetPrimitives draw the question
        /// mark and makes the property texts report 0.
        /// </summary>
        public double BendRadius { get { return ( get_Data(0x01) == null ? (double) 0 : (double) get_Data(0x01) ); } set { if ((BendRadius != value)) { Backup(); set_Data(0x01, value); } } }
        /// <summary>
        /// Stores slot 4 as given and takes a Backup only when the value changes. No floor and no
        /// neighbour limit is applied on this path. SetSingleBendRadius is the clamping path, and
        /// it ends by writing through MaxSingleBendRadius rather than this setter.
        /// </summary>
        public double SingleBendRadius { get { return ( get_Data(0x04) == null ? (double) 0 : (double) get_Data(0x04) ); } set { if ((SingleBendRadius != value)) { Backup(); set_Data(0x04, value); } } }
        /// <summary>
        /// Arm length from the bend point to each tangent point, derived from BendRadius. The
        /// setter works the other way and turns a length back into a radius.
        /// </summary>
        public double BendLength
        {
            // Same tangent formula as MaxBendLength, applied to the current radius in slot 1
            // rather than the maximum. For example, a 60° sweep with a radius of 150 gives tan 30°
            // × 150 ≈ 86.6. With slot 1 unset the result is 0, and SetChainedItem stores this same
            // length on each chain item.
            get { double result; double angle = SweepAngle * 0.5f; result = ( System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle)) * BendRadius ); GC.KeepAlive(this); return result; }
            set
            {
                // The requested length is also kept as a parts-system value under this key before
                // it is turned into a radius.
                string key = "最大辺長さ";
                set_PartsSystemData(key, value.ToString());
                // GetArc is given the wanted tangent length and yields the matching radius. That
                // radius is clipped to MaxBendRadius, so the stored length can end up shorter than
                // the one asked for.
                ValleLia.Math.Arc arc = ValleLia.Math.Arc.GetArc(BendArc, value);
                // Only an overshoot is clipped, and a radius under the maximum passes through
                // unchanged. For example, with a maximum of 200, a requested length that needs a
                // radius of 250 stores 200, so the stored length comes out shorter than requested.
                // A length that needs a radius of 120 stores 120.
                if ((arc.Radius > MaxBendRadius)) { arc.Radius = MaxBendRadius; }
                // Written through the BendRadius setter, so a Backup is taken only when the radius
                // actually changes. MaxBendRadius itself is left untouched, so a later
                // MaxBendRadius assignment of the same value can pull the radius back up to the
                // maximum.
                BendRadius = arc.Radius;
            }
        }
        /// <summary>
        /// Single-line counterpart of BendLength. The radius is clipped to MaxSingleBendRadius, and
        /// no parts-system value is stored here.
        /// </summary>
        public double SingleBendLength { get { double result; double angle = SweepAngle * 0.5f; result = ( System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle)) * SingleBendRadius ); GC.KeepAlive(this); return result; } set { {ValleLia.Math.Arc arc = ValleLia.Math.Arc.GetArc(BendArc,value);if ((arc.Radius > MaxSingleBendRadius)) { arc.Radius = MaxSingleBendRadius; }SingleBendRadius = arc.Radius;}} }
        /// <summary>
        /// Flag in slot 2, read as false while the slot is unset. The setter takes a Backup only on
        /// a real change. InitializeData, Read and SetDataParameter seed it from
        /// IsSingleRadiusModeEnable, and ModifyRadiusOfBend switches it off whenever the
        /// double-line radius is dragged or set.
        /// </summary>
        public bool SingleRadiusMode { get { return ( get_Data(0x02) == null ? false : (bool) get_Data(0x02) ); } set { if ((SingleRadiusMode != value)) { Backup(); set_Data(0x02, value); } } }
        /// <summary>
        /// Reports a gas size only when both chained ends agree, and 0 otherwise. The setter writes
        /// both ends together so they stay equal, and rebuilds the chain through ReSetChainedItem.
        /// </summary>
        public double PipeGas
        {
            get
            {
                // A bend needs both chained items; with fewer than two, 0 is returned.
                if (((ChainedItems != null) && (ChainedItems.Count >= 0x02)))
                {
                    // Example: a gas size of 15.88 at both ends returns 15.88. A size of 15.88 at
                    // end 1 and 12.7 at end 2 returns 0, which is also what a bend without a full
                    // chain returns.
                    double gas = get_ChainedItem(0x01).Size.GasInside;
                    if ((gas == get_ChainedItem(0x02).Size.GasInside))
                    {
                        double result = get_ChainedItem(0x01).Size.GasInside;
                        GC.KeepAlive(this);
                        return result;
                    }
                }
                // Reached both when the chain is incomplete and when the two ends disagree, so the
                // value 0 alone cannot tell these two cases apart.
                GC.KeepAlive(this);
                return 0;
            }
            set
            {
                // With fewer than two chained items, or with an unchanged value, nothing is
                // written and no Backup is taken.
                if (((PipeGas != value) && ((ChainedItems != null) && (ChainedItems.Count >= 0x02))))
                {
                    // The Backup comes before either end is touched, so both size writes and the
                    // chain rebuild follow one Backup.
                    Backup();
                    get_ChainedItem(0x01).Size.GasInside = value;
                    get_ChainedItem(0x02).Size.GasInside = value;
                    // Runs once, after both gas sizes are written, so the chain is rebuilt from
                    // two ends that already agree.
                    ReSetChainedItem();
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Liquid-side counterpart of PipeGas, with the same rule that both ends must agree.
        /// </summary>
        public double PipeLiquid
        {
            get
            {
                // Same two-item guard as PipeGas, with LiquidInside compared instead of GasInside.
                if (((ChainedItems != null) && (ChainedItems.Count >= 0x02)))
                {
                    double liquid = get_ChainedItem(0x01).Size.LiquidInside;
                    // Example: liquid sizes of 9.52 and 9.52 return 9.52, while 9.52 and 6.35
                    // return 0.
                    if ((liquid == get_ChainedItem(0x02).Size.LiquidInside))
                    {
                        double result = get_ChainedItem(0x01).Size.LiquidInside;
                        GC.KeepAlive(this);
                        return result;
                    }
                }
                GC.KeepAlive(this);
                return 0;
            }
            set
            {
                // The comparison goes through the getter. When the ends disagree the getter
                // reports 0, so a request of 0 counts as unchanged and writes nothing, even though
                // the ends hold other values.
                if (((PipeLiquid != value) && ((ChainedItems != null) && (ChainedItems.Count >= 0x02))))
                {
                    Backup();
                    get_ChainedItem(0x01).Size.LiquidInside = value;
                    get_ChainedItem(0x02).Size.LiquidInside = value;
                    // Rebuilds the chain after both liquid sizes are written, in the same order as
                    // PipeGas.
                    ReSetChainedItem();
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// The size is read from item 1 only. The setter changes only item 1 and relies on
        /// ReSetChainedItem to carry the size on.
        /// </summary>
        public double PipeSize
        {
            get
            {
                // Only the chain count is checked here. End 2's size is not compared with end 1's,
                // unlike the gas and liquid properties.
                if (((ChainedItems != null) && (ChainedItems.Count >= 0x02)))
                {
                    double result = get_ChainedItem(0x01).Size.Value1;
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return 0;
            }
            set
            {
                // An unchanged size or an incomplete chain leaves both ends and BasePoint as they
                // are, and no Backup is taken.
                if (((PipeSize != value) && ((ChainedItems != null) && (ChainedItems.Count >= 0x02))))
                {
                    Backup();
                    // When the size is swapped, the bend is kept on its bottom line. BasePoint is
                    // shifted in Z by half the size change. For example, going from 50 to 80
                    // raises it by 15.
                    if ((IsSizeSwap()))
                    {
                        // Uses item 1's old Value1, so this must run before item 1's size is
                        // overwritten below. Shrinking the size from 80 to 50 lowers BasePoint by
                        // 15.
                        ValleLia.Math.Point n = new ValleLia.Math.Point(0.0f, 0.0f, ((value - get_ChainedItem(0x01).Size.Value1) * 0.5f));
                        ValleLia.Math.Point point = ( BasePoint + n );
                        BasePoint = point;
                    }
                    // Only end 1 is written. ReSetChainedItem is left to carry the new size on to
                    // end 2.
                    get_ChainedItem(0x01).Size.Value1 = value;
                    ReSetChainedItem();
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Length along the arc, which differs from CenterLength, the sum of the two arm lengths.
        /// </summary>
        public double Length { get { double result = BendArc.Length(); GC.KeepAlive(this); return result; } }
        /// <summary>
        /// Sums the two arm lengths that SetChainedItem stores on the chain items, each of them the
        /// tangent length. For example, a 90° bend with a radius of 100 gives 100 + 100 = 200,
        /// while Length along the arc gives about 157.1. If either item is missing the result is 0.
        /// </summary>
        public double CenterLength { get { if (((get_ChainedItem(0x01) != null) && (get_ChainedItem(0x02) != null))) { return ( get_ChainedItem(0x02).Length + get_ChainedItem(0x01).Length ); } return 0f; } }
        /// <summary>
        /// GetSize tries end 1's size before the route entity's size, and with neither it gives 0.
        /// SetBendRadius, IsCreateInsulation and the cylinder drawing all use half of this as the
        /// pipe's own radius.
        /// </summary>
        public double OutDiameter { get { ValleLia.Entities.FacilityItems.Size size = GetSize(); if((size == null)){ return 0f; } double result = size.OutDiameter; GC.KeepAlive(this); return result; }}
        /// <summary>
        /// Arc from tangent point 1. The centre lies BendRadius along YVector, and the arc starts
        /// along -YVector and sweeps SweepAngle. When item 1 is missing, a default Arc is returned.
        /// </summary>
        public ValleLia.Math.Arc BendArc
        {
            get
            {
                ValleLia.Math.Arc arc = new ValleLia.Math.Arc();
                // Reads end 1 straight from items. Without end 1, every field of the arc keeps its
                // default value.
                if ((items[0x01] != null))
                {
                    ValleLia.Math.Point normal = Normal;
                    arc.Normal = normal;
                    // The start direction points from the centre back toward end 1's point, so
                    // angle 0 of the arc lands exactly on tangent point 1.
                    ValleLia.Math.Point vector = -YVector;
                    arc.Vector = vector;
                    // Example: a radius of 100 with YVector (0, 1, 0) puts the centre 100 along Y
                    // from end 1's point, and the arc then starts at that point.
                    ValleLia.Math.Point point = YVector * BendRadius;
                    ValleLia.Math.Point center = items[0x01].Point + point;
                    arc.Center = center;
                    arc.StartAngle = 0f;
                    arc.SweepAngle = SweepAngle;
                    arc.Radius = BendRadius;
                }
                return arc;
            }
        }
        /// <summary>
        /// Turning angle, 180° minus the angle between the two outward chain vectors. For example,
        /// perpendicular arms at 90° give 90°. When either item is missing, it falls back to 90°.
        /// </summary>
        public double SweepAngle { get { double result = 90f;ValleLia.Entities.FacilityItems.ChainedItem c1 = get_ChainedItem(0x01);ValleLia.Entities.FacilityItems.ChainedItem c2 = get_ChainedItem(0x02);if(((c1 != null) && (c2 != null)))      { result = 180f - ValleLia.Math.Point.Angle(c1.Vector,c2.Vector);} GC.KeepAlive(this);return result; } }
        /// <summary>
        /// Takes the route pipe's own formatted text first. Only when that is null or empty is the
        /// size-list format expanded here.
        /// </summary>
        public string FormatedSize
        {
            get
            {
                string result = null;
                ValleLia.Entities.FacilityItems.Size size = null;
                // The route entity is asked first. Only a route that is a Pipe contributes its own
                // FormatedSize text.
                ValleLia.Databases.DbEntity entity = GetRouteEntity();
                if ((entity != null))
                {
                    Pipe pipe = entity as Pipe;
                    if ((pipe != null))
                    {
                        result = pipe.FormatedSize;
                    }
                }
                // Also reached when there is no route entity, or when it is not a Pipe, because
                // result is still null then.
                if ((string.IsNullOrEmpty(result)))
                {
                    // GetSize supplies end 1's size, or the route entity's size when end 1 has
                    // none, and its category selects the size list.
                    size = GetSize();
                    if ((size != null))
                    {
                        // When the size category has no size list, null is returned; the route
                        // pipe's empty text is not returned.
                        ValleLia.Tools.SizeList sizeList = ValleLia.Application.SizeTable.get_SizeLists(size.Category);
                        if ((sizeList == null))
                        {
                            GC.KeepAlive(this);
                            return result;
                        }
                        string key = "";
                        // The format text is read from the application settings under the size
                        // list's format name.
                        string formatText = ValleLia.Application.Settings.GetString(sizeList.SizeFormatName, key);
                        // Each {#Link#}...{#/Link#} block is replaced by the text of a property.
                        // Inside the block, colon field 2 is the property ID and field 3 is the
                        // value ID. A block without a closing tag, or with fewer than four fields,
                        // throws.
                        int idxLink = formatText.IndexOf("{#Link#}");
                        // A format with no link block skips the loop, and the append below returns
                        // it as it stands.
                        if ((0 <= idxLink))
                        {
                            do
                            {
                                // Appends the literal text that comes before the current link
                                // block.
                                result = result + formatText.Substring(0x00, idxLink);
                                // Cuts from the opening tag up to the first closing tag, without
                                // including it. For example, in "{#Link#}a:b:P:V{#/Link#}",
                                // splitting this piece on ':' gives "{#Link#}a", "b", "P" and "V",
                                // so P is the property ID and V is the value ID.
                                string split = formatText.Substring(idxLink, formatText.IndexOf("{#/Link#}") - idxLink);
                                string[] splits = split.Split(':');
                                string valueID = splits[3];
                                string propertyID = splits[2];
                                // The property ID selects the property definition, and that
                                // definition is passed to GetPropertyText together with the value
                                // ID.
                                result = result + GetPropertyText(ValleLia.Application.PropertyInfos[propertyID], valueID);
                                // 9 is the length of "{#/Link#}", so the scan resumes just after
                                // the closing tag.
                                formatText = formatText.Substring(formatText.IndexOf("{#/Link#}") + 9);
                                // The next block is searched for only in the text after the
                                // closing tag, so each block is expanded once.
                                idxLink = formatText.IndexOf("{#Link#}");
                            } while (0 <= idxLink);
                        }
                        // Whatever follows the last link is appended verbatim.
                        result = result + formatText;
                    }
                }
                GC.KeepAlive(this);
                // Null when there is neither route text nor a size. Otherwise it is the route text
                // or the expanded format.
                return result;
            }
        }
        /// <summary>
        /// The abbreviation code comes from the route pipe when there is one, and from this bend's
        /// own property otherwise.
        /// </summary>
        public string PartsSubSetCode
        {
            get
            {
                // A route that is not a Pipe, or no route at all, falls through to the bend's own
                // property under the same key.
                Pipe pipe = GetRouteEntity() as Pipe;
                if ((pipe != null))
                {
                    string result = pipe.GetPropertyValue("略号");
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return GetPropertyValue("略号");
            }
        }
        /// <summary>
        /// Sets the radius to the minimum radius from the settings for item 1's size, and so goes
        /// through SetBendRadius clamping. With no item 1, or when no radius is available, nothing
        /// changes.
        /// </summary>
        public void ResetBendRadius()
        {
            double bendRadius = 0f;
            double minBendRadius = 0f;
            double singleRadius = 0f;
            // Only the minimum radius is used, and the normal and single-line outputs are
            // discarded. For sizes other than ducts the minimum equals the normal radius, so this
            // restores the settings radius.
            if(((get_ChainedItem(0x01) != null) && (GetBendRadius(get_ChainedItem(0x01).Size,out bendRadius,out minBendRadius,out singleRadius) == true)))
            {
                // SetBendRadius does nothing when the current radius already equals this minimum.
                // Otherwise it applies the insulation floor and the neighbour limits, and stores
                // the result as both the maximum and the current radius.
                SetBendRadius(minBendRadius);
            }
        }

        /// <summary>
        /// Pipes only. It clears BendRadius to 0 so that SetChainedItem re-derives it from the
        /// settings. That happens when the old radius sat at the old minimum, or when it falls
        /// below the new size's minimum.
        /// </summary>
        public void ResetBendRadiusByPipeSize(ValleLia.Entities.FacilityItems.ChainedItems oldChainedItems, ValleLia.Entities.FacilityItems.ChainedItems newChainedItems)
        {
            // Ducts, electric bends and other bends that are not pipes return at once and keep
            // their radius.
            if(IsPipe() == false)
            {
                return;
            }
            // The old and new collections are both indexed by chain numbers 1 and 2, so all four
            // ends are read the same way.
            var oldFromCi = oldChainedItems[0x01];
            var oldToCi = oldChainedItems[0x02];
            var newFromCi = newChainedItems[0x01];
            var newToCi = newChainedItems[0x02];
            // All four old and new end items must exist; otherwise the radius is kept.
            if(((oldFromCi != null) && ((oldToCi != null) && ((newFromCi != null) && (newToCi != null)))) == false)
            {
                GC.KeepAlive(this);
                return;
            }
            // Within the same drawing-rule tab, refrigerant, copper refrigerant and other-pipe
            // tabs, and sizes that compare equal, keep their radius.
            if(oldFromCi.Size.IsSameDrawingRuleTab(newFromCi.Size) == true)
            {
                // These categories are decided from the old end 1 size only.
                if((oldFromCi.Size.IsRefrigerantPipeCategory() == true) || (oldFromCi.Size.IsCopperRefrigerantPipeCategory() == true) || (oldFromCi.Size.IsDrawingRuleOtherPipeTab() == true))
                {
                    GC.KeepAlive(this);
                    return;
                }
                // The sizes are compared through the document's size table, so sizes that the
                // table treats as equal count as unchanged.
                if(oldFromCi.Size.IsEquals(newFromCi.Size,ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings)) == true)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            double bendRadius = 0f;
            double minBendRadius = 0f;
            double singleRadius = 0f;
            // The outputs of the first call are overwritten by the second call. The test after the
            // second call uses only the new size's minimum.
            if(((GetBendRadius(oldFromCi.Size,out bendRadius,out minBendRadius,out singleRadius) == true) && (ValleLia.Math.Calc.IsNearValue(BendRadius,minBendRadius) == true)) || ((GetBendRadius(newFromCi.Size,out bendRadius,out minBendRadius,out singleRadius) == true) && (BendRadius < minBendRadius)))
            {
                // Writing 0 through the setter takes a Backup and marks the radius as not yet
                // derived. Example: with an old minimum of 100 and BendRadius 100, the radius is
                // cleared; a BendRadius of 120 against a new minimum of 150 is also cleared; a
                // BendRadius of 160 against minimums of 100 and 150 is kept.
                BendRadius = 0f;
            }
        }
        /// <summary>
        /// Rebuilds all five Data slots from the settings radius of item's size. An existing mode
        /// flag in slot 2 is kept. Without an item or size, the radii become 0.
        /// </summary>
        private void SetDataParameter(ValleLia.Entities.FacilityItems.ChainedItem item)
        {
            double br = 0f;
            double br0 = 0f;
            double sbr = 0f;
            // The default flag depends on EntityType, so electric flexible and cable bends start
            // with single mode off.
            var mode = IsSingleRadiusModeEnable();
            if(get_Data(0x02) != null)
            {
                mode = (bool)get_Data(0x02);
            }
            if(item != null)
            {
                var size = item.Size;
                if(size != null)
                {
                    // size is not null here, so GetBendRadius returns true and fills all three
                    // values. Slot 0 receives br and slot 1 receives br0, so the current radius
                    // starts at the minimum. For example, a duct with a normal radius of 300 and a
                    // minimum of 200 gets a maximum of 300 and a current radius of 200, while
                    // other categories get two equal values.
                    GetBendRadius(size,out br,out br0,out sbr);
                }
            }
            // The single-line radius is written to both its maximum slot and its current slot.
            Data = DuctParts.GetDataList(new object[] { br, br0, mode, sbr, sbr });
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Clamps and stores a new double-line radius through MaxBendRadius, which also moves the
        /// current radius.
        /// </summary>
        private void SetBendRadius(double value)
        {
            // A request equal to the current radius returns at once, without a Backup and without
            // any clamping.
            if(BendRadius != value)
            {
                Backup();
                // Half the outer diameter, taken from end 1's size or else the route size. It is
                // the pipe's own radius, before insulation is added.
                double r = ( OutDiameter / 2f );
                // Lower bound: the radius may not be smaller than half the outer diameter plus the
                // insulation. For example, a 60 outer diameter with 20 insulation gives a minimum
                // of 50.
                if((value < ( GetNearRouteInsulationThickness(null) + r )))
                {
                    double rr = ( OutDiameter / 2f );
                    value = ( GetNearRouteInsulationThickness(null) + rr );
                }
                // Without a container node the neighbour checks are skipped, and only the
                // insulation floor applies.
                var node = GetContainerNode();
                if(node != null)
                {
                    int idx = 0;
                    // Checks both neighbouring route nodes, 0 and 1, which correspond to chain
                    // items 1 and 2.
                    do
                    {
                        // A side with no neighbouring node is skipped.
                        var on = node.get_Node(idx);
                        if(on != null)
                        {
                            int oidx = ( idx + 0x01 );
                            // The check runs only when the chain end on that side exists. items is
                            // indexed with a short.
                            if(items[( short )oidx] != null)
                            {
                                // The neighbour node's ID is looked up as an entity. Anything that
                                // is not a Pipe takes the stricter branch below.
                                var pipe = FindEntity(on.ID) as Pipe;
                                if(pipe == null)
                                {
                                    // Growing the radius is refused outright when a non-pipe
                                    // neighbour is not end-connected, or when the neighbouring
                                    // pipe is an inversion route. Shrinking is still allowed.
                                    if((items[( short )oidx].ConnectEnd == false) && (BendRadius < value))
                                    {
                                        // Returns without storing anything, so the radius and the
                                        // maximum stay as they were.
                                        return;
                                    }
                                }
                                else
                                {
                                    if((pipe.IsInversionRoute() == true) && (BendRadius < value))
                                    {
                                        return;
                                    }
                                    // The neighbouring straight's free length, less the swell
                                    // collar when either of its edges is shown. This is the room
                                    // the arm may grow into.
                                    double length = pipe.LengthChainedItems;
                                    if((( pipe.IsEdgeHide(0x01) == false ) || ( pipe.IsEdgeHide(0x02) == false )))
                                    {
                                        length -= pipe.NewhopeSwelLength;
                                    }
                                    // The arm the requested radius would need at the current
                                    // sweep. The loop runs for both neighbours and carries the
                                    // possibly reduced value forward, so the tighter side wins. If
                                    // one side allows an arm of 150 and the other only 120, the
                                    // final radius is the one for 120.
                                    double armLength = ( System.Math.Tan(ValleLia.Math.Angle.ToRadian(( SweepAngle * 0.5f ))) * value );
                                    // When the new arm would overrun the current arm plus that
                                    // free length, the radius is reduced to fit exactly. For
                                    // example, a current arm of 100 plus 50 free allows an arm of
                                    // 150.
                                    if((armLength > ( BendLength + length )))
                                    {
                                        ValleLia.Math.Arc arc = ValleLia.Math.Arc.GetArc(BendArc,( BendLength + length ));
                                        value = arc.Radius;
                                    }
                                }
                            }
                        }
                        idx += 0x01;
                    } while((idx < 0x02));
                }
                // Written through MaxBendRadius so that the maximum and the current radius both
                // take the clamped value.
                MaxBendRadius = value;
            }
        }
        /// <summary>
        /// Single-line counterpart of SetBendRadius, with a floor of 0.001 instead of the
        /// insulation-based floor.
        /// </summary>
        private void SetSingleBendRadius(double value)
        {
            // An unchanged single radius returns without a Backup.
            if(SingleBendRadius != value)
            {
                Backup();
                // Example: a request of 0, or of -5, becomes 0.001, so the stored single radius
                // stays positive.
                if(value < 0.001)
                {
                    value = 0.001;
                }
                var node = GetContainerNode();
                if(node != null)
                {
                    int idx = 0;
                    do
                    {
                        var on = node.get_Node(idx);
                        if(on != null)
                        {
                            int oidx = ( idx + 0x01 );
                            // Same side pairing as SetBendRadius: node 0 goes with end 1, and node
                            // 1 with end 2.
                            if(items[( short )oidx] != null)
                            {
                                var otherNode = on.GetNodeToBranchingNodeOfOtherNodeSide(node);
                                var pipe = FindEntity(on.ID) as Pipe;
                                if(pipe == null)
                                {
                                    // A refused growth returns without writing either single slot.
                                    if((items[( short )oidx].ConnectEnd == false) && (SingleBendRadius < value))
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    if((pipe.IsInversionRoute() == true) && (SingleBendRadius < value))
                                    {
                                        return;
                                    }
                                    // The length comes from the neighbour's movement line, not
                                    // from the Pipe's chained length as in SetBendRadius.
                                    var mli = on.Movement.GetLine();
                                    // The free length here is the neighbour's movement line less
                                    // the current single arm, not the pipe's chained length.
                                    double orl = ( mli.Length() - SingleBendLength - 0f );
                                    double armLength = ( System.Math.Tan(ValleLia.Math.Angle.ToRadian(( SweepAngle * 0.5f ))) * value );
                                    if((armLength > ( SingleBendLength + orl )))
                                    {
                                        // GetArc turns that limiting length into the radius that
                                        // fits it exactly.
                                        ValleLia.Math.Arc arc = ValleLia.Math.Arc.GetArc(BendArc,( SingleBendLength + orl ));
                                        value = arc.Radius;
                                    }
                                }
                            }
                        }
                        idx += 0x01;
                    } while((idx < 0x02));
                }
                // Stored through MaxSingleBendRadius, so slots 3 and 4 both take the clamped
                // value.
                MaxSingleBendRadius = value;
            }
        }
        // 最も近接するサイズを取得します。
        private ValleLia.Entities.FacilityItems.Size GetSize()
        {
            // End 1's size wins whenever it is set, even when the route entity's size differs.
            var item = get_ChainedItem(0x01);
            if(item != null)
            {
                var size = item.Size;
                if(size != null)
                {
                    return size;
                }
            }
            // Falls back to the route entity's size when item 1 or its size is missing, and so may
            // still return null.
            return GetNearRouteSize(); }
        /// <summary>
        /// Radii from the settings for a size category: r is the normal radius, r0 the minimum and
        /// singleR the single-line radius. Only ducts give a separate minimum and a single-line
        /// radius; other categories use r0 = r and singleR = 0. Returns false only for a null size.
        /// </summary>
        private bool GetBendRadius(ValleLia.Entities.FacilityItems.Size size, out double r, out double r0, out double singleR)
        {
            string kindName = null;
            r = 0;
            r0 = 0;
            singleR = 0;
            // A null size returns false, with all three outputs already set to 0.
            if(size == null)
            {
                return false;
            }
            // Refrigerant and copper refrigerant sizes both use the same FlexibleType entry.
            if((size.IsRefrigerantPipeCategory() == true) || ((size.IsCopperRefrigerantPipeCategory() == true)))
            {
                // Each table branch builds a FlexibleRouteSettings for its type on the current
                // DrawingSettings and asks it for the radius of size.MaxSize, the largest
                // dimension. The normal radius and the minimum then get the same value.
                double result = new ValleLia.Tools.FlexibleRouteSettings(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.RefrigerantPipeSize19AndLess,DrawingSettings).GetRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.RefrigerantPipeSize19AndLess,size.MaxSize);
                r = result;
                r0 = result;
            }
            else if((size.IsPolyPipeCategory() == true))
            {
                // Poly, steel and stainless pipes differ only in the FlexibleType passed, and r
                // and r0 stay equal in each of them.
                double result = new ValleLia.Tools.FlexibleRouteSettings(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.PolyPipe,DrawingSettings).GetRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.PolyPipe,size.MaxSize);
                r = result;
                r0 = result;
            }
            else if((size.IsSgpPipeCategory() == true))
            {
                double result = new ValleLia.Tools.FlexibleRouteSettings(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.SgpPipe,DrawingSettings).GetRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.SgpPipe,size.MaxSize);
                r = result;
                r0 = result;
            }
            else if((size.IsSusPipeCategory() == true))
            {
                double result = new ValleLia.Tools.FlexibleRouteSettings(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.Sus304Pipe,DrawingSettings).GetRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.Sus304Pipe,size.MaxSize);
                r = result;
                r0 = result;
            }
            else if((size.IsSusthinPipeCategory() == true))
            {
                double result = new ValleLia.Tools.FlexibleRouteSettings(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.Sus316LPipe,DrawingSettings).GetRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.Sus316LPipe,size.MaxSize);
                r = result;
                r0 = result;
            }
            else if((size.IsElPipeCategory() == true))
            {
                // For electric pipes on a flexible route with a bend parameter, the radius is the
                // size times that integer parameter. For example, a size of 22 with a parameter of
                // 6 gives 132.
                Pipe pipe = GetRouteEntity(true) as Pipe;
                // The parameter path applies only when the route entity is a Pipe of one of the
                // two electric flexible kinds. Any other electric pipe uses the table radius
                // below.
                if(pipe != null)
                {
                    if(((pipe.IsElFlexibleFreeSizePipeOther() == true) || ((pipe.IsElFlexibleFixSizePipe() == true))))
                    {
                        kindName = null;
                        if((pipe.GetParameter("ベンドの曲がり",ref kindName) == true))
                        {
                            // ToInt32 reads the parameter text as a whole number, which is then
                            // widened to double.
                            double bendCount = ValleLia.Math.StringConvert.ToInt32(kindName);
                            // Value1 is used here, not MaxSize as in the table branches.
                            double bendResult = ( size.Value1 * bendCount );
                            r = bendResult;
                            r0 = bendResult;
                            // Returns early, so the table radius below is not applied on top.
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                // An electric pipe without the bend parameter falls back to the normal electric
                // route radius.
                double result = new ValleLia.Tools.FlexibleRouteSettings(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.ElectricRouteNormal,DrawingSettings).GetRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.ElectricRouteNormal,size.MaxSize);
                r = result;
                r0 = result;
            }
            else if((size.IsElCablePipeCategory() == true))
            {
                // Cable pipes use the same electric route table as electric pipes.
                double result = new ValleLia.Tools.FlexibleRouteSettings(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.ElectricRouteNormal,DrawingSettings).GetRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.ElectricRouteNormal,size.MaxSize);
                r = result;
                r0 = result;
            }
            else if((size.IsDuctCategory() == true))
            {
                ValleLia.Tools.FlexibleRouteSettings flexibleRouteSettings = new ValleLia.Tools.FlexibleRouteSettings(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.DuctRoute,DrawingSettings);
                // The normal radius and the minimum both depend on size.MaxSize.
                r = flexibleRouteSettings.GetRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.DuctRoute,size.MaxSize);
                // The single-line radius comes from a static lookup by type only, so every duct
                // size gets the same value.
                singleR = ValleLia.Tools.FlexibleRouteSettings.GetRadiusSingle(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.DuctRoute);
                // This is the only branch where r0 is looked up separately from r.
                // SetDataParameter stores r0 as the starting current radius.
                r0 = flexibleRouteSettings.GetMinRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.DuctRoute,size.MaxSize);
            }
            else
            {
                // For any other category, a sprinkler-flex subset uses the corner-radius setting,
                // defaulting to 50; everything else uses the flexible-duct radius.
                PartsSubSet subset = GetPartsSubSet();
                if((subset != null) && (subset.IsSprinklerFlex() == true))
                {
                    string key = "StaticSettings.Facility.SprinklerFlexCornerRadiusLast";
                    // Read from DrawingSettings with 50 as the default, and used as both the
                    // normal and the minimum radius.
                    double result = DrawingSettings.GetDouble(key,50);
                    r = result;
                    r0 = result;
                }
                else
                {
                    double result = new ValleLia.Tools.FlexibleRouteSettings(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.FlexibleDuctRoute,DrawingSettings).GetRadius(ValleLia.Tools.FlexibleRouteSettings.FlexibleType.FlexibleDuctRoute,size.MaxSize);
                    r = result;
                    r0 = result;
                }
            }
            GC.KeepAlive(this);
            // Every size that is not null reaches true, even when the settings return a radius of
            // 0.
            return true; }
        /// <summary>
        /// Single-radius mode is offered for every bend type except the two electric flexible and
        /// cable bend types.
        /// </summary>
        private bool IsSingleRadiusModeEnable()
        {
            // Compared against the two full type names. Any other EntityType enables single-radius
            // mode.
            if(((EntityType != "Facility.PipeBend.ElFlexiblePipeBend") && (EntityType != "Facility.PipeBend.ElCablePipeBend")))
            {
                return true;
            }
            GC.KeepAlive(this);
            return false; }
        /// <summary>
        /// Uses the current SweepAngle. GetMinBendLength() without an argument relies on this
        /// overload.
        /// </summary>
        public double GetBendLength(double radius)
        { return GetBendLength(radius,SweepAngle); }
        private double GetBendLength(double radius, double sweepAngle)
        {
            // Example: a radius of 200 over a 60° sweep gives tan 30° × 200 ≈ 115.5.
            double result = ( System.Math.Tan(ValleLia.Math.Angle.ToRadian(( sweepAngle * 0.5f ))) * radius );
            GC.KeepAlive(this);
            return result; }
        // CEQパイプフォーマット
        private string[]  GetCEQFormatPipe(string[] format, ValleLia.Entities.FacilityItems.CEQExportFile ceqFile)
        {
            // Export files older than version 5 leave out refrigerant pipe bends by returning
            // null.
            if(((ceqFile.FileVersion < 5.0f) && (IsRefrigerantPipe() == true)))
            {
                // GetCEQFormat passes this null straight back to its own caller.
                return null;
            }
            // The chain array is indexed 1 and 2 below, matching the bend's chain numbers.
            ValleLia.Entities.FacilityItems.CEQExportChain[] cs = GetCEQExportChains(ceqFile);
            // When this entity is exported in reverse, the two chain ends are swapped first, so
            // item 1 is always the upstream end in the record.
            if(ceqFile.EntityInfoDict[ExternalID].Items[ID].Reverse == true)
            {
                var buf = cs[1];
                cs[1] = cs[2];
                cs[2] = buf;
            }
            // The three classification codes fill fields 4 to 6.
            string[] be = GetCEQBeCode(ceqFile);
            format[4] = be[0];
            format[5] = be[1];
            format[6] = be[2];

            // Fields 7 and 8 are written as 0 for every pipe bend.
            format[7] = "0";
            format[8] = "0";

            // The end-size field layout depends on the refrigerant category: one inside size,
            // liquid and gas, liquid, gas and gas2, or inside and outside for other pipes.
            if(cs[1].Item.Size.IsCopperRefrigerantPipeCategory() == true)
            {
                // Example: an inside size of 15.88 gives "15.88,,". The two trailing commas give
                // three parts, like the liquid and gas layouts.
                format[9] = ( cs[1].Item.Size.Inside + ",," );
                format[10] = ( cs[2].Item.Size.Inside + ",," );
            }
            else if(cs[1].Item.Size.IsRefrigerantPipe2Category() == true)
            {
                // Example: liquid 9.52 and gas 15.88 give "9.52,15.88,", with an empty third part.
                format[9] = ( cs[1].Item.Size.LiquidInside + "," + cs[1].Item.Size.GasInside + "," );
                format[10] = ( cs[2].Item.Size.LiquidInside + "," + cs[2].Item.Size.GasInside +  "," );
            }
            else if(cs[1].Item.Size.IsRefrigerantPipe3Category() == true)
            {
                // All three sizes are written in the order liquid, gas, gas2.
                format[9] = ( cs[1].Item.Size.LiquidInside + "," + cs[1].Item.Size.GasInside + "," + cs[1].Item.Size.Gas2Inside );
                format[10] = ( cs[2].Item.Size.LiquidInside + "," + cs[2].Item.Size.GasInside + "," + cs[2].Item.Size.Gas2Inside );
            }
            else
            {
                // Example: a millimetre inside size of 50 with an outside size of 60.5 gives
                // "50,60.5".
                format[9] = ( cs[1].Item.Size.MillimeterInside + "," + cs[1].Item.Size.Outside );
                format[10] = ( cs[2].Item.Size.MillimeterInside + "," + cs[2].Item.Size.Outside );
            }
            // Connection-point fields exist only from file version 3 on.
            if(3 <= ceqFile.FileVersion)
            {
                // Declares one connection point, which is BasePoint, written to field 12.
                format[11] = "1";
                var point = BasePoint;
                format[12] = GetCEQPoint(ceqFile,point);
            }
            else
            {
                format[11] = "0";
                format[12] = "0";
            }
            format[13] = "0";
            format[14] = "0";
            format[15] = "0";
            format[16] = "0";
            format[17] = "0";
            format[18] = "0";

            format[19] = "0";
            format[20] = "0";
            format[21] = "0";
            format[22] = "0";
            format[23] = "0";
            // From version 7 on, unused trailing fields are written empty instead of "0".
            if(ceqFile.FileVersion < 7)
            {
                format[24] = "0";
            }
            else
            {
                format[24] = "";
            }
            
            // Unit vector from end 1's point toward BasePoint. After a reverse swap, end 1 here is
            // the bend's original end 2.
            var cv = ( BasePoint - cs[1].Item.Point );
            var unitVectorOfStaff = cv.UnitVector();
            format[25] = unitVectorOfStaff.ToCEQString();
            var point2 = BasePoint;
            var lv = ( cs[1].Item.Point - point2 );
            // The opposite of the vector in field 25, from BasePoint back to end 1's point.
            var unitVectorOfCenter = lv.UnitVector();
            format[26] = unitVectorOfCenter.ToCEQString();
            var item = cs[1].Item;
            var point3 = ( item.Point + item.Point ) * 0.5f;
            format[27] =  GetCEQPoint(ceqFile,point3);
            // Fields 28 and 29 describe the two chain ends in their exported order.
            format[28] = GetCEQFormatChains(ceqFile,cs[1]);
            format[29] = GetCEQFormatChains(ceqFile,cs[2]);

            format[30] = "0";
            format[31] = "0";
            string s1 = ",-1,-1";

            string s2 = cs[2].Construction;
            // Example: constructions "A" and "B" give "A,B,-1,-1".
            format[32] = cs[1].Construction + "," + s2 + s1;

            format[33] = "0";
            // Fields 34 and 35 carry the purpose code and the flow volume text.
            var ecode = GetCEQPurposeCode(ceqFile);
            format[34] = ecode;
            format[35] = GetCEQFlowVolume();
            if(ceqFile.FileVersion < 7)
            {
                format[36] = "0";
            }
            else
            {
                format[36] = "";
            }
            GC.KeepAlive(this);
            return format;}
        /// <summary>
        /// Duct record. It uses the same reverse swap and the same version 3 and version 7 rules as
        /// the pipe record.
        /// </summary>
        private string[] GetCEQFormatDuct(string[] format, ValleLia.Entities.FacilityItems.CEQExportFile ceqFile)
        {
            // Same chain lookup and reverse swap as the pipe record, so end 1 is the end that is
            // exported first.
            ValleLia.Entities.FacilityItems.CEQExportChain[] cs = GetCEQExportChains(ceqFile);
            if(ceqFile.EntityInfoDict[ExternalID].Items[ID].Reverse == true)
            {
                var buf = cs[1];
                cs[1] = cs[2];
                cs[2] = buf;
            }
            // Fields 4 and 5 are fixed for every duct bend.
            format[4] = "17";
            format[5] = "1";
            
            // Example: a round duct of 200 gives "DA=200". Only end 1's size is used.
            string sizeText = ( "DA=" + cs[1].Item.Size.Value1 );
            format[6] = sizeText;

            // FG=1 marks a bend for which IsNewhope is true, and FG=0 marks any other.
            if(IsNewhope() == true)
            {
                format[7] = "FG=1";
            }
            else
            {
                format[7] = "FG=0";
            }

            if(3 <= ceqFile.FileVersion)
            {
                // From version 3 on, one connection point is declared, and field 9 holds "CP1="
                // followed by the BasePoint text.
                format[8] = "CPN=1";
                var point = BasePoint;
                string pointText = "CP1=" + GetCEQPoint(ceqFile,point);
                format[9] = pointText;
            }
            else
            {
                format[8] = "0";
                format[9] = "0";
            }
            format[10] = "0";
            format[11] = "0";

            format[11] = "0";
            format[12] = "0";
            format[13] = "0";
            format[14] = "0";
            format[15] = "0";
            format[16] = "0";
            format[17] = "0";
            format[18] = "0";
            format[19] = "0";
            format[20] = "0";
            format[21] = "0";

            // Field 22 holds the integrated info, 23 the material, 24 is empty, and 25 holds
            // GetCEQSingleCode's text for the file version and viewport.
            format[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);
            format[23] = GetCEQFormatDuctMaterial(ceqFile);
            format[24] = "";
            uint portID = ceqFile.ViewportID;
            string value = GetCEQSingleCode(ceqFile.FileVersion,portID);
            format[25] = value;

            // Version 2 files take the midpoint of the two end points; later versions take end 1's
            // point.
            if(2 == ceqFile.FileVersion)
            {
                // Example: end points at X = 0 and X = 200 give a point at X = 100.
                var itemChain = ( cs[1].Item.Point + cs[2].Item.Point );
                var point = ( itemChain * 0.5f );
                format[26] = GetCEQPoint(ceqFile,point); }
            else
            {
                var itemChain = cs[1].Item.Point;
                format[26] = GetCEQPoint(ceqFile,itemChain);
            }
            format[27] = GetCEQFormatChains(ceqFile,cs[1]);
            format[28] = GetCEQFormatChains(ceqFile,cs[2]);
            format[29] = "0";
            format[30] = "0";
            // Unit vector from end 1 toward BasePoint, as in the pipe record. Field 32 holds its
            // opposite.
            var v = ( BasePoint - cs[1].Item.Point );
            var unitVectorOfStaff = v.UnitVector();
            format[31] = unitVectorOfStaff.ToCEQString();
            var point2 = BasePoint;
            var lv = ( cs[1].Item.Point - point2 );
            var unitVectorOfCenter = lv.UnitVector();
            format[32] = unitVectorOfCenter.ToCEQString();
            format[33] = GetCEQPurposeCode(ceqFile);
            format[34] = "0";
            string s3 = ",-1,-1";
            string s2 = cs[2].Construction;
            string value2 = cs[1].Construction + "," + s2 + s3;
            format[35] = value2;
            // Field 36 holds the duct thickness followed by two zero parts. For example, a
            // thickness of 0.5 gives "0.5,0,0".
            var during = GetDuctThickness();
            format[36] = ( during + ",0,0" );
            GC.KeepAlive(this);
            return format;}
        /// <summary>
        /// Electric record. The radius and the sweep angle are written as R= and A= text fields.
        /// </summary>
        private string[] GetCEQFormatElectric(string[] format, ValleLia.Entities.FacilityItems.CEQExportFile ceqFile)
        {
            // Chain order and reverse swap follow the pipe and duct records.
            ValleLia.Entities.FacilityItems.CEQExportChain[] cs = GetCEQExportChains(ceqFile);
            if(ceqFile.EntityInfoDict[ExternalID].Items[ID].Reverse == true)
            {
                var buf = cs[1];
                cs[1] = cs[2];
                cs[2] = buf;
            }
            {string[] be = GetCEQBeCode(ceqFile);format[4] = be[0];format[5] = be[1];var size = cs[1].Item.Size;string s3 = ( "," + size.Value2 );{var size1 = cs[1].Item.Size;string s2 = ( "DA=" + size1.Value1 );format[6] = ( s2 + s3 );}} System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("R=");
            builder.Append(BendRadius);
            string r = builder.ToString();
            // Example: a radius of 150 gives "R=150". The raw slot 1 value is written.
            format[7] = r;

            format[8] = "N=0";
            builder.Clear();
            builder.Append("A=");
            // Example: a 90° sweep gives "A=90".
            builder.Append(SweepAngle);
            format[9] = builder.ToString();

            format[10] = "0";
            format[11] = "0";

            format[11] = "0";
            format[12] = "0";
            format[13] = "0";
            format[14] = "0";
            format[15] = "0";
            format[16] = "0";
            format[17] = "0";
            format[18] = "0";
            format[19] = "0";
            format[20] = "0";
            format[21] = "0";
            format[22] = "0";
            format[23] = "0";
            format[24] = "";


            format[25] = "0";

            // Field 26 is end 1's point. There is no version 2 midpoint rule here, unlike the duct
            // record.
            format[26] = GetCEQPoint(ceqFile,cs[1].Item.Point);
            format[27] = GetCEQFormatChains(ceqFile,cs[1]);
            format[28] = GetCEQFormatChains(ceqFile,cs[2]);
            format[29] = "0";
            format[30] = "0";
            // Fields 31 and 32 come straight from the bend's own Vector and YVector, not from
            // points as in the pipe and duct records.
            var unitVectorOfStaff = Vector.ToCEQString();
            format[31] = unitVectorOfStaff;
            var unitVectorOfCenter = YVector.ToCEQString();
            format[32] = unitVectorOfCenter;
            // Fields 33 and 34 hold the work code and the material code.
            format[33] = GetCEQELWorkCode();
            format[34] = GetCEQMaterialCode(ceqFile);
            format[35] = "0";
            if(ceqFile.FileVersion < 7)
            {
                format[36] = "0";
            }
            else
            {
                format[36] = "";
            }

            GC.KeepAlive(this);
            return format;}
        /// <summary>
        /// Only spiral and round ducts have a minimum: size × the corner-radius factor (default
        /// 1.0) turned into a tangent length. For example, a size of 200 at 90° gives 200. Every
        /// other size gives 0.
        /// </summary>
        public double GetMinBendLength(double sweepAngle)
        {
            double result = 0;
            ValleLia.Entities.FacilityItems.Size size = GetSize();
            if(size != null)
            {
                if((size.IsSpiralDuctCategory() == true) || ((size.IsCircleDuctCategory() == true)))
                {
                    string key = "StaticSettings.Facility.FlexRCornerRadiusMin";
                    // The factor is read from DrawingSettings with 1.0 as its default. For
                    // example, a size of 150 with a factor of 1.5 over 60° gives tan 30° × 225 ≈
                    // 129.9.
                    double v = DrawingSettings.GetDouble(key,1.0f);
                    {
                        result = GetBendLength(( size.Value1 * v ),sweepAngle);}}}
            GC.KeepAlive(this);
            return result; }
        public double GetMinBendLength()
        {
            // Same as the overload above, except that the current SweepAngle is used through the
            // public GetBendLength.
            double result = 0;
            ValleLia.Entities.FacilityItems.Size size = GetSize();
            if(size != null)
            {
                if((size.IsSpiralDuctCategory() == true) || ((size.IsCircleDuctCategory() == true)))
                {
                    string key = "StaticSettings.Facility.FlexRCornerRadiusMin";
                    double v = DrawingSettings.GetDouble(key,1.0f);
                    {
                        result = GetBendLength(( size.Value1 * v ));}}}
            GC.KeepAlive(this);
            return result; }

        /// <summary>
        /// Collar length for spiral and round ducts: the size, plus 50 when insulated. Other sizes
        /// give 0.
        /// </summary>
        public double GetNewHopeCollarLength()
        {
            {var size = GetSize();if((size != null) && ((size.IsSpiralDuctCategory() == true) || ((size.IsCircleDuctCategory() == true)))){if((InsulationFlag == true)){ double r = ( size.Value1 + 50.0f ); GC.KeepAlive(this); return r;}else{ double r = size.Value1; GC.KeepAlive(this); return r;}}}
            // Reached when there is no size, or when the size is neither spiral nor round duct. An
            // insulated round duct of 200 returns 250 in the line above instead.
            GC.KeepAlive(this);
            return 0; }
        /// <summary>
        /// Only insulated spiral or round ducts give a minimum, the insulation plus 50. Otherwise
        /// it is 0.
        /// </summary>
        public double GetMinNewHopeCollarLength()
        {
            var size = GetSize();
            if((size != null) && ((size.IsSpiralDuctCategory() == true) || ((size.IsCircleDuctCategory() == true))))
            {
                if((InsulationFlag == true))
                {
                    // Example: an insulation thickness of 25 gives 75. An uninsulated spiral duct
                    // falls through to 0.
                    return ( InsulationThickness + 50.0f );
                }
            }
            return 0;
        }
        /// <summary>
        /// Tangent length of the settings radius for the current size, independent of the stored
        /// radius. Returns 0 when no size is available.
        /// </summary>
        public double GetSettingsDoubleBendLength()
        {
            double result;
            var size = GetSize();
            double br = 0f;
            double br0 = 0f;
            double sbr = 0f;
            // GetBendRadius fails only for a null size, so a missing size is the only case that
            // returns 0.
            if(GetBendRadius(size,out br,out br0,out sbr) == true)
            {
                // Uses the normal radius br, not the minimum br0. For example, a settings radius
                // of 300 at 90° gives 300, whatever radius is stored now.
                result = ( System.Math.Tan(ValleLia.Math.Angle.ToRadian(SweepAngle * 0.5f)) * br );
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// Radius = largest size dimension × curvature, converted to a tangent length. For example,
        /// a size of 100 with curvature 1.5 at 90° gives 150.
        /// </summary>
        public double GetCurvatureToBendLength(double curvature)
        {
            double result = 0f;
            var size = GetSize();
            if(size != null)
            {
                // MaxSize is the largest size dimension. Without a size, the radius and so the
                // length are 0.
                result = ( size.MaxSize * curvature );
            }
            double bendLength = System.Math.Tan(ValleLia.Math.Angle.ToRadian(( SweepAngle * 0.5f ))) * result;
            GC.KeepAlive(this);
            return bendLength;
        }

        /// <summary>
        /// Flexible-duct routes always keep the two radii separate; otherwise they match whenever
        /// single mode is off.
        /// </summary>
        public bool EqualRadiusSingleDouble()
        {
            // The route entity decides here. With no route entity the test is false, and the
            // single-mode flag decides.
            if(IsNearRouteFlexibleDuct() == true)
            {
                return false;
            }
            // Example: single mode on gives false, and single mode off gives true.
            return SingleRadiusMode == false;
        }
        #region IDordeNoExport メンバ
        public virtual ValleLia.Math.Point DordeNoBasePoint
        {
            get
            {
                ValleLia.Math.Point basePoint;
                // External entities add their external base offset.
                if(IsExternal == true)
                {
                    // Example: a base point of (100, 0, 0) on an external entity whose offset is
                    // (0, 50, 0) gives (100, 50, 0).
                    var p = ExternalBasePoint;
                    basePoint = BasePoint + p;
                }
                else
                {
                    basePoint = BasePoint;
                }
                return basePoint;
            }
        }

        /// <summary>
        /// スパイダープラスエクスポートデータを取得する
        /// </summary>
        /// <param name="type">IDordeNoExport.Type</param>
        /// <param name="exportCurrentLayout">エクスポートレイアウト</param>
        /// <param name="exportCurrentViewport">エクスポートビューポート</param>
        /// <returns>エクスポートデータ</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, ValleLia.Drawing.Layout exportCurrentLayout, ValleLia.Drawing.Viewport exportCurrentViewport)
        {
            // Only the equipment-placement export yields data. Slot 2 and slots 5 to 9 are left
            // null.
            if (type != IDordeNoExport.DordeNoExportType.EquipmentPlacement )
            {
                return null;
            }
            // Ten slots. Slots 0, 1, 3 and 4 are filled below.
            var exportData = new string[10];
            exportData[0x00] = GUID;
            exportData[0x01] = Appellation;
            var purpose = GetPurpose();
            if(purpose != null)
            {
                // A bend without a purpose writes an empty purpose name.
                exportData[0x03] = purpose.Name;
            }
            else
            {
                exportData[0x03] = "";
            }
            // Slot 4 takes the base floor name.
            exportData[0x04] = BaseFloorName;
            return exportData;
        }
        #endregion
        /// <summary>
        /// Scales the pipe's faked length by this bend's share of the route's real bend length. For
        /// example, an arc of 30 out of a real total of 120 with a faked length of 200 gives 50. A
        /// zero real length gives 0.
        /// </summary>
        private double GetFakedLength(double fakedLengthLines)
        {
            // In a unit chart, the fixed setting is returned and the argument is ignored. A
            // setting of 0 gives 0.
            if((IsUnitChart() == true) && (FablicateSettings != null))
            {
                string key = "BendPartLengthCenterLines";
                double unitLength = FablicateSettings.GetDouble( key,0.0f );
                if(unitLength != 0.0f)
                {
                    GC.KeepAlive(this);
                    return unitLength;
                }
                return 0f;
            }
            // Pipe sums the real bend length over this bend route's entities, without any faked
            // length.
            double realLength = Pipe.GetBendLengthRealLinesWithoutFakedLength(GetBendRouteEntities());
            if(ValleLia.Math.Calc.IsNearZero(realLength) == true)
            {
                GC.KeepAlive(this);
                return 0;
            }
            double length = Length;
            // Near-equal lengths mean this bend makes up the whole real bend length, so the faked
            // length is returned as it is.
            if(ValleLia.Math.Calc.IsNearValue(length,realLength) == true)
            {
                GC.KeepAlive(this);
                return fakedLengthLines;
            }
            return ( ( length / realLength ) * fakedLengthLines ); }
        /// <summary>
        /// False only when there is neither a usable unit-chart setting nor a route pipe. A
        /// unit-chart setting of 0 falls through to false as well.
        /// </summary>
        private bool GetBendPartLengthRealLines(out double bendPartLengthRealLines)
        {
            if((IsUnitChart() == true) && (FablicateSettings != null))
            {
                string key = "BendPartLengthRealLines";
                // A setting of 0 counts as unset, and then false is returned below.
                double length = FablicateSettings.GetDouble( key,0.0f );
                if(length != 0.0f)
                {
                    bendPartLengthRealLines = length;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if(GetRouteEntity() is FacilityEntity fe)
            {
                if(fe is Pipe pipe)
                {
                    // A pipe with a faked length reports this bend's share of that length.
                    // Otherwise it reports the arc Length.
                    if(pipe.HaveFakedLength() == true)
                    {
                        bendPartLengthRealLines = GetFakedLength(pipe.FakedLengthLines);
                    }
                    else
                    {
                        bendPartLengthRealLines = Length;
                    }
                    return true;
                }
            }
            // With neither a unit-chart value nor a route Pipe, the result is false with 0.
            bendPartLengthRealLines = default(double);
            return false;
        }

        /// <summary>
        /// Unlike the real-lines version, a unit chart returns true even for 0. A pipe that does
        /// not measure bends by real length reports 0.
        /// </summary>
        private bool GetBendPartLengthCenterLines(out double bendPartLengthCenterLines)
        {
            if((IsUnitChart() == true) && (FablicateSettings != null))
            {
                string key = "BendPartLengthCenterLines";
                // Read without the zero check used for real lines, so a setting of 0 is reported
                // as 0 with true.
                bendPartLengthCenterLines = FablicateSettings.GetDouble( key,0.0f );
                GC.KeepAlive(this);
                return true;
            }
            else if(GetRouteEntity() is FacilityEntity fe)
            {
                if(fe is Pipe pipe)
                {
                    if(pipe.IsCenterLengthBendByRealLength() == true)
                    {
                        if(pipe.HaveFakedLength() == true)
                        {
                            bendPartLengthCenterLines = GetFakedLength(pipe.FakedLengthLines);
                        }
                        else
                        {
                            bendPartLengthCenterLines = Length;
                        }
                        return true;
                    }
                    // A pipe that does not measure bends by real length still reports true, with
                    // 0.
                    bendPartLengthCenterLines = 0;
                    return true;
                }
            }
            bendPartLengthCenterLines = default(double);
            return false;
        }

        public override bool NonAggregateOption
        {
            get
            {
                // Without the option licence, the bend is always treated as non-aggregated.
                if(ValleLia.Application.Info.PolykanOption == false)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                var fe = GetRouteEntity() as FacilityEntity;
                if((fe != null))
                {
                    // With the option on, the route entity's own setting is reported. Without a
                    // route entity the bend counts as not aggregated.
                    var r = fe.NonAggregateOption;
                    GC.KeepAlive(this);
                    return r;
                }
                GC.KeepAlive(this);
                return true; } }

        public override string OptionNames
        {
            get
            {
                FacilityEntity fe = GetRouteEntity() as FacilityEntity;
                if((fe != null))
                {
                    // Both option texts come from the route entity. Without one, each is empty.
                    var r = fe.OptionNames;
                    GC.KeepAlive(this);
                    return r;
                }
                GC.KeepAlive(this);
                return ""; }
        }
        public override string Options
        {
            get
            {
                FacilityEntity fe = GetRouteEntity() as FacilityEntity;
                if((fe != null))
                {
                    var r = fe.Options;
                    GC.KeepAlive(this);
                    return r;
                }
                GC.KeepAlive(this);
                return ""; }
        }

        protected override bool IsReviceConnctType()
        {
            return true;
        }

        /// <summary>
        /// Draws the question mark when either chain item is missing or the radius is negative. An
        /// empty elbow result is replaced by the question mark too.
        /// </summary>
        public override ValleLia.Primitives.Primitives GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface, ref ContainerNode thisNode, bool clipCheck, ref bool clipped)
        {
            // This override never clips, so clipped is cleared for the caller.
            clipped = false;
            if((get_ChainedItem(0x01) == null || get_ChainedItem(0x02) == null || BendRadius < 0.0f))
            {
                return GetQuestionPrimitives(drawingSurface);
            }
            // GetPrimitivesElbow returns null when an end is missing or the two end vectors are
            // parallel. That case falls through to the question mark below.
            ValleLia.Primitives.Primitives result = GetPrimitivesElbow(drawingSurface, clipCheck);
            ValleLia.Primitives.Primitives questionPrimitives = null;
            if(result != null && result.Count != 0)
            {
                var pipe = GetRouteEntity() as Pipe;
                // In zone-check mode, flexible routes take the zone colour, or the unset colour
                // when no zone is found.
                if(pipe != null && CheckModeSetting.IsZoneCheckMode() == true && (pipe.PartsID.IsSprinklerFlex() == true || pipe.IsFlexibleDuct() == true))
                {
                    string zoneName = null;
                    System.Drawing.Color zoneColor = default(System.Drawing.Color);
                    if(pipe.GetFlexibleZone(ref zoneName, ref zoneColor) == false)
                    {
                        zoneColor = ValleLia.Application.SystemColors.CheckModeUnsetEntity;
                    }
                    // Both the pen colour and the CG colour are overwritten on every primitive of
                    // the bend.
                    foreach(ValleLia.Primitives.Primitive primitive in result.Values)
                    {
                        primitive.SetPenColor(zoneColor);
                        primitive.SetCGColor(zoneColor);
                    }
                }
            }
            else
            {
                questionPrimitives = GetQuestionPrimitives(drawingSurface);
            }
            if(questionPrimitives != null && questionPrimitives.Count > 0)
            {
                if(result == null)
                {
                    // A null elbow result is replaced by a new collection, so the question-mark
                    // primitives have somewhere to go.
                    result = new ValleLia.Primitives.Primitives();
                }
                foreach(string key in questionPrimitives.Keys)
                {
                    // Keys are copied unchanged. The elbow result was null or empty at this point,
                    // so no key can clash.
                    result.Add(key, questionPrimitives[key]);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        public override ValleLia.Primitives.Primitives GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface, ref ContainerNode thisNode)
        {
            bool clipped = false;
            // Delegates with clipCheck off, and the clipped flag is discarded.
            return GetPrimitives(drawingSurface,ref thisNode,false,ref clipped);
        }
        public override ValleLia.Primitives.Primitives GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            ContainerNode thisNode = null;
            // Passes a null node to the fullest overload.
            return GetPrimitives(drawingSurface,ref thisNode);
        }
        public override ValleLia.Primitives.Primitives GetRevitPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // Starts from the plain GetPrimitives output for this surface.
            var primitives = GetPrimitives(drawingSurface);
            // Only electric bends are adjusted. Their cylinder radius is reset to half of Value1,
            // so the insulation and outer diameter are not included.
            if(IsElectric() == false)
            {
                return primitives;
            }
            foreach(string key in primitives.Keys)
            {
                ValleLia.Primitives.CylinderBend cylinderBend = primitives[key] as ValleLia.Primitives.CylinderBend;
                // Only cylinder bends are changed, and any other primitive stays as it was drawn.
                if((cylinderBend != null) && ((ChainedItems != null) && (0 < ChainedItems.Count)))
                {
                    var size = get_ChainedItem(0x01).Size;
                    // Example: a Value1 of 28 gives a radius of 14.
                    cylinderBend.ShapeOfLower.Radius = ( size.Value1 / 2.0f );
                }
            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Fresh Data: radii of 0 mark the radius as not yet derived, so SetChainedItem will pull
        /// it from the settings.
        /// </summary>
        public override void InitializeData()
        {
            var trackingMode = IsSingleRadiusModeEnable();
            // The slot order matches Read and Write: MR, RR, MODE, MSR, SR.
            Data = DuctParts.GetDataList(new object[] { 0.0, 0.0, trackingMode, 0.0, 0.0 });
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True when the bend plane's normal is more horizontal than YVector, or when both are
        /// horizontal.
        /// </summary>
        public override bool IsSizeSwap()
        {
            // Example: a horizontal bend plane with normal (0, 0, 1) and YVector (1, 0, 0) gives 1
            // < 0, which is false. A vertical plane with normal (1, 0, 0) and YVector (0, 0, 1)
            // gives 0 < 1, which is true.
            double ns = System.Math.Abs(Normal.Z);
            double ys = System.Math.Abs(YVector.Z);
            if((ValleLia.Math.Calc.IsNearZero(ns) == true) && (ValleLia.Math.Calc.IsNearZero(ys) == true))
            {
                return true;
            }
            GC.KeepAlive(this);
            return ns < ys;
        }

        /// <summary>
        /// Follows the route Pipe. Without one, the insulation property is disabled.
        /// </summary>
        public override bool EnablePropertyInsulation { get { return GetNearRouteEnablePropertyInsulation(); } }
        public override bool EnablePropertySingleSize { get { return false; } }
        public override bool IsShowSingleMark()
        {
            // Uses the same test as the question mark in GetPrimitives: both ends must be present
            // and the radius must be 0 or more.
            if((IsQuestionParts() == false) && (0.0f <= BendRadius))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Refrigerant size changes, and radius changes on modules, are downgraded from an
        /// unconditional remake to a size remake.
        /// </summary>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            // Only the unconditional remake is changed, and every other flag from the base is
            // passed through.
            var result = base.GetContainerNodeWorkFlag(name);
            if(result != ContainerNode.WorkFlag.RemakeUnconditional)
            {
                return result;
            }
            if(name == "RefrigerantSize")
            {
                GC.KeepAlive(this);
                return ContainerNode.WorkFlag.RemakeSize;
            }
            // For a module, a radius change needs only a size remake.
            if(((IsModule == true) && ( name == "PropertyBendRadius" )))
            {
                GC.KeepAlive(this);
                return ContainerNode.WorkFlag.RemakeSize;
            }
            return ContainerNode.WorkFlag.RemakeUnconditional; }

        /// <summary>
        /// These parameters are not propagated along the bend route; everything else is.
        /// </summary>
        public override bool IsBendRouteParameter(string parameter)
        {
            if((parameter == "FlowDisp") || (parameter == "Height") || (parameter == "PropertyBendRadius") || (parameter == "PropertySingleBendRadius") || (parameter == "Joint") || (parameter == "SingleScale"))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        public override double GetSingleLength(double singleLength, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            return base.GetSingleLength(singleLength,drawingSurface);
        }
        /// <summary>
        /// On flexible-duct routes, the single length always comes from the single radius. In
        /// single mode the base symbol length is used. Otherwise the double-line BendLength is
        /// used.
        /// </summary>
        public override double GetSingleLength(short chainNo, ValleLia.Drawing.IDrawingSurface drawingSurface, bool noRevVertical)
        {
            if(IsNearRouteFlexibleDuct() == true)
            {
                double angle = SweepAngle * 0.5f;
                GC.KeepAlive(this);
                // Example: a single radius of 80 at 90° gives 80.
                return ( System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle)) * SingleBendRadius );
            }
            if(SingleRadiusMode == true)
            {
                // In single mode the base class supplies the symbol length.
                return base.GetSingleLength(chainNo,drawingSurface,noRevVertical);
            }
            return BendLength;
        }
        
        public override double GetSingleLength(short chainNo, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // noRevVertical defaults to false.
            return GetSingleLength(chainNo, drawingSurface, false);
        }
        public override string[] GetCEQFormat(ValleLia.Entities.FacilityItems.CEQExportFile ceqFile, ValleLia.Entities.FacilityItems.CEQExportItem expItem)
        {
            // Electric cable bends write no record.
            if(IsElCablePipe() == true)
            {
                return null;
            }
            // When another entity of the same bend route is already in the export, this bend is
            // merged into that one (BendUnion) and writes no record of its own.
            var ids = GetBendRouteIDs();
            int cpt = 0;
            foreach(uint id in ids)
            {
                // Counts the other members of the bend route that are already present under this
                // entity's external ID. The bend itself is not counted.
                if(id != ID && ceqFile.EntityInfoDict[ExternalID].Items.ContainsKey(id) == true)
                {
                    cpt++;
                }
            }
            if(0 < cpt)
            {
                expItem.BendUnion = true;
                GC.KeepAlive(this);
                return null;
            }
            {string[] format = GetCEQFormatBase(ceqFile);
            // A null base format means no record is written.
            if(format == null)
            {
                return null;
            }
            // Pipe is tested first, then duct, then electric. Anything else returns null.
            if(IsPipe() == true)
            {
                return GetCEQFormatPipe(format, ceqFile);
            }
            else if(IsDuct() == true)
            {
                return GetCEQFormatDuct(format, ceqFile);
            }
            else if(IsElectric() == true)
            {
                return GetCEQFormatElectric(format, ceqFile);
            }
            return null;}
        }
        /// <summary>
        /// Orders the two chain nodes along the traversal direction. Reverse is set when the node
        /// before matches end 1 while walking from the parent, or end 2 while walking from a child.
        /// A reverse flag that is already true is never cleared.
        /// </summary>
        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            // cs is indexed 1 and 2 for the bend's two chain nodes.
            var cs = GetCEQNodeChains();
            if(nodeBefore != null)
            {
                if(cs[1].Node != null && cs[1].Node.ID == nodeBefore.ID)
                {
                    if(isParent == true)
                    {
                        // Example: when the walk comes from the parent and arrives from end 1's
                        // node, the order becomes end 2, then end 1.
                        reverse = true;
                    }
                }
                else if(cs[2].Node != null && cs[2].Node.ID == nodeBefore.ID)
                {
                    // When the walk comes from a child and arrives from end 2's node, the order is
                    // reversed as well.
                    if(isParent == false)
                    {
                        reverse = true;
                    }
                }
            }
            var nodes = new ContainerNode[2];
            // With reverse still false, the chain order 1 then 2 is kept.
            if(reverse == false)
            {
                nodes[0] = cs[1].Node;
                nodes[1] = cs[2].Node;
            }
            else
            {
                nodes[0] = cs[2].Node;
                nodes[1] = cs[1].Node;
            }
            GC.KeepAlive(this);
            return nodes; }
        public override bool IsQuestionParts()
        {
            // A bend with both ends is never a question part, whatever its radius. GetPrimitives
            // adds the negative-radius test separately.
            if(get_ChainedItem(0x01) != null && get_ChainedItem(0x02) != null)
            {
                return false;
            }
            return true;
        }
        public override double GetBaseHeight(int heightBase, double height)
        {
            // The height is returned unchanged, and heightBase is not used.
            return height;
        }
        public override bool IsAutoInterpolateMark()
        {
            return true;
        }

        /// <summary>
        /// Barb marks are removed only for refrigerant routes that are not flexible ducts, and only
        /// while up/down marks are displayed.
        /// </summary>
        public override bool IsRemoveAreaByExchangeBarb(ValleLia.Drawing.IDrawingSurface drawingSurface)
        { return IsNearRouteFlexibleDuct() == false && SingleLineSetting.FlexUpDnMarkDisplay == true && IsNearRouteRefrigerantPipe() == true; }
        public override bool EnableSetCheckModeColor
        {
            get
            {
                // Outside zone-check mode, every bend takes the check-mode colour.
                if(CheckModeSetting.IsZoneCheckMode() == false)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                var p = GetRouteEntity() as Pipe;
                if((p != null))
                {
                    // In zone-check mode, flexible routes keep their zone colour, so the
                    // check-mode colour is disabled for them.
                    if(p.PartsID.IsSprinklerFlex() == false && p.IsFlexibleDuct() == false)
                    {
                        return true;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
                // Without a route Pipe, the check-mode colour is allowed.
                return true; }
        }
        public override string EntityType { get { return EntityTypeName; } }
        /// <summary>
        /// GetNearRouteToolTipMessage builds the tooltip from the floor name, the signed height and
        /// the route pipe's text.
        /// </summary>
        public override string ToolTipMessage { get { return GetNearRouteToolTipMessage(); } }
        /// <summary>
        /// The appellation is hidden from the tooltip for electric cable bends.
        /// </summary>
        public override bool HideAppellationInToolTipText { get { return IsElCablePipe() == true; } }
        public override bool EnableAggregate { get { return true; } }
        #region IDbAggregate メンバ
        /// <summary>
        /// When a route pipe exists, its aggregate data is used and this bend adds nothing of its
        /// own. Otherwise one row with a quantity of 1 is produced, or null without a size or an
        /// aggregate name.
        /// </summary>
        public override ValleLia.Tools.AggregateData[] GetAggregateData(ValleLia.Tools.AggregateArg arg, ValleLia.Tools.AggregateFile aggregateFile, ValleLia.Tools.AggregateZones zones)
        {
            ValleLia.Databases.DbEntity entity = GetRouteEntity();
            if((entity != null))
            {
                Pipe pipe = entity as Pipe;
                if(pipe != null)
                {
                    // The route Pipe's rows are returned in place of any row for this bend.
                    ValleLia.Tools.AggregateData[] result = pipe.GetAggregateData(arg, aggregateFile, zones);
                    GC.KeepAlive(this);
                    return result;
                }
            }
            var size = GetSize();
            if(size == null)
            {
                return null;
            }
            // The aggregate name also serves as the model number. An empty one means no row.
            string modelNumber = size.GetAggregateName();
            if(string.IsNullOrEmpty(modelNumber) == true)
            {
                GC.KeepAlive(this);
                return null;
            }
            var aggregateDatas = new ValleLia.Tools.AggregateData[1];
            ValleLia.Tools.AggregateDataPipeDuct pipeDuct = new ValleLia.Tools.AggregateDataPipeDuct();
            aggregateDatas[0] = pipeDuct;
            // Every such row uses the group key "PipeBend".
            pipeDuct.GroupKey = "PipeBend";
            pipeDuct.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
            // A layer that cannot be found leaves the layer name empty.
            var layer = FindLayer(LayerID);
            string layerName = "";
            if(layer != null)
            {
                layerName = layer.Name;
            }
            pipeDuct.Layer = layerName;
            pipeDuct.Floor = BaseFloorAggregate;
            var purpose = GetPurpose();
            string purposeType;
            // Without a purpose, the system purpose and the purpose both take a fixed placeholder
            // text, the key is empty and the order is 0.
            if(purpose == null)
            {
                purposeType = "未設定";
            }
            else
            {
                purposeType = purpose.DisplayPurposeType;
            }
            pipeDuct.SystemPurpose = purposeType;
            string pupose;
            if(purpose == null)
            {
                pupose = "未設定";
            }
            else
            {
                pupose = purpose.Name;
            }
            pipeDuct.Purpose = pupose;
            string purposeKey;
            if(purpose == null)
            {
                purposeKey = "";
            }
            else
            {
                // Example: category "A" and purpose type "B" give the key "A|B".
                purposeKey = purpose.Category + "|" + purpose.PurposeType;
            }
            pipeDuct.PurposeKey = purposeKey;
            int purposeOrder;
            if(purpose == null)
            {
                purposeOrder = 0;
            }
            else
            {
                purposeOrder = ValleLia.Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
            }
            pipeDuct.PurposeOrder = purposeOrder;
            pipeDuct.Item = GetPropertyValue("通称");
            pipeDuct.ModelNumber = modelNumber;
            // An unfixed size writes a fixed placeholder text instead of Value1.
            if(UnfixedSize == true)
            {
                pipeDuct.Size = "[サイズ未定]";
            }
            else
            {
                pipeDuct.Size = size.Value1.ToString();
            }
            SetAggregateCustomPropertyZoneData(arg,(ValleLia.Tools.AggregateData)pipeDuct);
            pipeDuct.Insulation = GetAggregateInsulation();
            // Each bend counts as a quantity of 1.
            pipeDuct.Value = 1.0f;
            pipeDuct.FullID = PartsID.FullID;
            var ud = GetWeight();
            // A unit weight is written only when GetWeight returns a value.
            if(ud != null)
            {
                {var d = (double)ud;pipeDuct.UnitWeight = d.ToString();}}
            pipeDuct.Insulation = GetAggregateInsulation();
            GC.KeepAlive(this);
            return aggregateDatas;}
        public override ValleLia.Tools.PropertiesOnZones GetBelongZonePropertyData(System.Collections.Generic.List<string> zoneCategoryNameList , ValleLia.Tools.AggregateZones aggregateZones , bool isContainExternal , bool ignoreBendRoute )
        {
            // The base data is extended in place and then returned.
            var propertiesOnZones = base.GetBelongZonePropertyData(zoneCategoryNameList, aggregateZones, isContainExternal, ignoreBendRoute);
            // The bend has no fabrication methods, so empty columns are added to keep it aligned
            // with straight runs.
            foreach(ValleLia.Tools.PropertiesOnZone propertyOnZone in propertiesOnZones)
            {
                var pDepict = propertyOnZone.Count;
                for(int pdCpt=0; pdCpt<pDepict; pdCpt++)
                {
                    ValleLia.Tools.PropertyDataOnZone pData = propertyOnZone[pdCpt];
                    {
                        // Seven method columns, plus the start and end processing-method columns,
                        // are added empty to every row.
                        pData.AddEmptyData("Fabricate.ProcessingMethodS");
                        pData.AddEmptyData("Fabricate.ProcessingMethodE");
                        pData.AddEmptyData("Fabricate.MethodWeld");
                        pData.AddEmptyData("Fabricate.MethodFlare");
                        pData.AddEmptyData("Fabricate.MethodGrooving");
                        pData.AddEmptyData("Fabricate.MethodExpansion");
                        pData.AddEmptyData("Fabricate.MethodClincher");
                        pData.AddEmptyData("Fabricate.MethodBend");
                        pData.AddEmptyData("Fabricate.MethodBurring");
                        // The two bend-length columns are added empty unless bend routes are
                        // ignored.
                        if(ignoreBendRoute == false)
                        {
                            pData.AddEmptyData("Route.BendPartLengthCenterLines");
                            pData.AddEmptyData("Route.BendPartLengthRealLines");
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return propertiesOnZones;}
        #endregion
        public override string GetPropertyTextForCSVExport(string propertyID)
            {
            // These seven method columns are blank in the CSV. The start and end processing-method
            // columns still come from the base class.
            if (propertyID == "Fabricate.MethodWeld" ||
                propertyID == "Fabricate.MethodFlare" ||
                propertyID == "Fabricate.MethodGrooving" ||
                propertyID == "Fabricate.MethodExpansion" ||
                propertyID == "Fabricate.MethodClincher" ||
                propertyID == "Fabricate.MethodBend" ||
                propertyID == "Fabricate.MethodBurring"
                )
                {
                GC.KeepAlive(this);
                return string.Empty;}
            return base.GetPropertyTextForCSVExport(propertyID);
        }
        public override ValleLia.Databases.DbEntity Clone()
        {
            PipeBend entity = new PipeBend();
            // The new bend is filled from this one by Copy.
            entity.Copy(this);
            return entity;
        }

        public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
        {
            // Forwards to the base class only, so PipeBend adds nothing of its own to the copy.
            base.Copy(sourceEntity);
        }

        /// <summary>
        /// The defaults are set first, so keys missing from older files keep their default values.
        /// </summary>
        public override void Read(ValleLia.Tools.DictionaryReader reader)
        {
            // The base fields are read first. Data is then reset to the defaults before the bend's
            // own keys are read.
            base.Read(reader);
            var trackingMode = IsSingleRadiusModeEnable();
            data = DuctParts.GetDataList(new object[] { 0.0, 0.0, trackingMode, 0.0, 0.0 });

            {double d = 0.0f;
            // The value is stored only when MODE is actually read. A missing MODE keeps the flag
            // from IsSingleRadiusModeEnable.
            bool b = true;
            // d is reused for every key. A slot is written only when its read succeeds, so a
            // missing key leaves that slot at its default.
            if(reader.ReadDouble("MR",ref d))
            {
                data[0x00] = d;
            }

            if(reader.ReadDouble("RR",ref d))
            {
                data[0x01] = d;
            }

            if(reader.ReadBoolean("MODE",ref b))
            {
                data[0x02] = b;
            }

            if(reader.ReadDouble("MSR",ref d))
            {
                data[0x03] = d;
            }

            if(reader.ReadDouble("SR",ref d))
            {
                data[0x04] = d;
            }}

            GC.KeepAlive(this);
        }

        public override void Write(ValleLia.Tools.DictionaryWriter writer)
        {
            base.Write(writer);
            // Each key is written only when its slot exists and is not null, so a short or partly
            // null list writes fewer keys.
            if((0 < data.Count) && (data[0x00] != null))
            {
                double mr = (double)data[0x00];
                writer.WriteDouble("MR",mr);
            }

            if((1 < data.Count) && (data[0x01] != null))
            {
                double rr = (double)data[0x01];
                writer.WriteDouble("RR",rr);
            }

            if((2 < data.Count) && (data[0x02] != null))
            {
                // The flag passes through a byte and back into a boolean; the written value
                // matches the stored one.
                byte mode = (byte)( (bool)data[0x02] ? 1 : 0 );
                writer.WriteBoolean("MODE",mode == 0 ? false : true);
            }

            if((3 < data.Count) && (data[0x03] != null))
            {
                double msr = (double)data[0x03];
                writer.WriteDouble("MSR",msr);
            }

            if((4 < data.Count) && (data[0x04] != null))
            {
                double sr = (double)data[0x04];
                writer.WriteDouble("SR",sr);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Base parameters take precedence. The size-related names below are checked in a second
        /// chain, so a name matched above can still be overwritten here.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            bool result = false;
            double vd = default(double);
            double vr = default(double);
            // Any name the base class handles returns at once and skips both chains below.
            if(base.GetParameter(name, ref value) == true)
            {
                return true;
            }
            else if(name == "BendRadius")
            {
                result = true;
                var p = BendRadius;
                // BendRadius is reported raw, negative values included. PropertyBendRadius below
                // shows a negative radius as 0.
                value = p.ToString();
            }
            else if(name == "BendPartLengthRealLines")
            {
                // The value is set only when a real-lines length is available. Otherwise result
                // stays false and value is left as it was passed in.
                if(GetBendPartLengthRealLines(out vr) == true)
                {
                    result = true;
                    var p = vr;
                    value = p.ToString();
                }
            }
            else if(name == "BendPartLengthCenterLines")
            {
                // Unit charts report here every time, even with a setting of 0.
                if(GetBendPartLengthCenterLines(out vd) == true)
                {
                    result = true;
                    var p = vd;
                    value = p.ToString();
                }
            }
            else if(name == "PropertyBendRadius")
            {
                result = true;
                var p = BendRadius;
                value = p.ToString();
                if(BendRadius < 0.0f)
                {
                    value = "0";
                }
            }
            else if(name == "SingleBendRadius")
            {
                result = true;
                var p = SingleBendRadius;
                value  = p.ToString();
            }
            else if(name == "PropertySingleBendRadius")
            {
                result = true;
                var p = SingleBendRadius;
                value  = p.ToString();
                // The single radius is also hidden as 0 when the double radius is negative.
                if(BendRadius < 0.0f)
                {
                    value = "0";
                }
            }
            else if(name == "BendAngle")
            {
                result = true;
                // The sweep angle in degrees. For example, perpendicular arms give 90.
                var p = SweepAngle;
                value  = p.ToString();
            }
            else if(name == "SingleBendSize")
            {
                result = true;
                // GetSingleBendSize gives the single symbol length, scaled for the current
                // viewport in single mode.
                value = GetSingleBendSize();
            }
            else if(name == "BendLength")
            {
                result = true;
                var p = BendLength;
                value  = p.ToString();
            }
            else if(name == "SingleBendLength")
            {
                result = true;
                var p = SingleBendLength;
                value  = p.ToString();
            }
            else if(name == "MaxBendRadius")
            {
                result = true;
                var p = MaxBendRadius;
                value  = p.ToString();
            }
            else if(name == "MaxSingleBendRadius")
            {
                result = true;
                var p = MaxSingleBendRadius;
                value  = p.ToString();
            }
            else if(name == "MaxBendLength")
            {
                result = true;
                var p = MaxBendLength;
                value  = p.ToString();
            }
            else if(name == "MaxSingleBendLength")
            {
                result = true;
                var p = MaxSingleBendLength;
                value  = p.ToString();
            }
            else if(name == "SingleRadiusMode")
            {
                result = true;
                var p = SingleRadiusMode;
                value  = p.ToString();
            }
            else if(name == "PartsSubSetCode")
            {
                result = true;
                value  = PartsSubSetCode;
            }

            // An unfixed size reports UnfixedSizeText. A missing end 1 reports an empty value but
            // still returns true.
            if((name == "Pipe_Gas" || name == "Pipe_InGas"))
            {
                result = true;
                if(UnfixedSize == true)
                {
                    value = UnfixedSizeText;
                }
                else if((ChainedItems != null) && (ChainedItems.ContainsKey(0x01) == true))
                {
                    double gasInside = get_ChainedItem(0x01).Size.GasInside;
                    value = gasInside.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if(name == "Pipe_Liquid" || name == "Pipe_3Liquid")
            {
                result = true;
                if(UnfixedSize == true)
                {
                    value = UnfixedSizeText;
                }
                else if((ChainedItems != null) && (ChainedItems.ContainsKey(0x01) == true))
                {
                    double liquidInside = get_ChainedItem(0x01).Size.LiquidInside;
                    value = liquidInside.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if(name == "Pipe_OutGas")
            {
                result = true;
                if(UnfixedSize == true)
                {
                    value = UnfixedSizeText;
                }
                else if((ChainedItems != null) && (ChainedItems.ContainsKey(0x01) == true))
                {
                    double gas2Inside = get_ChainedItem(0x01).Size.Gas2Inside;
                    value = gas2Inside.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if(name == "Pipe_2W")
            {
                result = true;
                if((ChainedItems != null) && (ChainedItems.ContainsKey(0x01) == true))
                {
                    double refrigerantPipe2W = get_ChainedItem(0x01).Size.RefrigerantPipe2W;
                    value = refrigerantPipe2W.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if(name == "Pipe_2H")
            {
                result = true;
                if((ChainedItems != null) && (ChainedItems.ContainsKey(0x01) == true))
                {
                    double refrigerantPipe2H = get_ChainedItem(0x01).Size.RefrigerantPipe2H;
                    value = refrigerantPipe2H.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if(name == "Pipe_3W")
            {
                result = true;
                if((ChainedItems != null) && (ChainedItems.ContainsKey(0x01) == true))
                {
                    double refrigerantPipe3W = get_ChainedItem(0x01).Size.RefrigerantPipe3W;
                    value = refrigerantPipe3W.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if(name == "Pipe_3H")
            {
                result = true;
                if((ChainedItems != null) && (ChainedItems.ContainsKey(0x01) == true))
                {
                    double refrigerantPipe3H = get_ChainedItem(0x01).Size.RefrigerantPipe3H;
                    value = refrigerantPipe3H.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if((name == "CableOutSize"))
            {
                // CableOutSize reports end 1's Diameter.
                result = true;
                if(ChainedItems != null && ChainedItems.ContainsKey(0x01) == true)
                {
                    double diameter = get_ChainedItem(0x01).Size.Diameter;
                    value = diameter.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if(name == "PipeSize" ||
                    ValleLia.Application.SizeTable.ContainsPropertyName( name ) == true)
            {
                // Any size-table property name lands here and reports end 1's Value1.
                result = true;
                if(UnfixedSize == true)
                {
                    value = UnfixedSizeText;
                }
                else if((ChainedItems != null) && (ChainedItems.ContainsKey(0x01) == true))
                {
                    double value1 = get_ChainedItem(0x01).Size.Value1;
                    value = value1.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if(name == "PipeDefaultWH")
            {
                result = true;
                // Reads item 1 without a null check, unlike the size parameters around it.
                var p = get_ChainedItem(0x01).Size.RefrigerantDefaultWH;
                value  = p.ToString();
            }
            else if(name == "Joint")
            {
                result = true;
                // Joint reads the parts-system data under that key.
                value = get_PartsSystemData("名称");
            }
            else if(name == "OldFormatedSize")
            {
                result = true;
                // OldFormatedSize and FormatedSize give the same text.
                value = FormatedSize;
            }
            else if(name == "FormatedSize")
            {
                result = true;
                value = FormatedSize;
            }
            else if(name == "Length")
            {
                // Length returns at once with the arc length.
                var p = Length;
                value = p.ToString();
                GC.KeepAlive(this);
                return true;
            }
            else if(name == "PipePartsName")
            {
                var routeEntity = GetRouteEntity() as FacilityEntity;
                // The route entity's parameter under that key wins. Otherwise the bend's own
                // property is used.
                if(routeEntity != null && routeEntity.GetParameter("名称", ref value) == true)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                value = GetPropertyValue("名称");
                result = true;
            }
            else if(name == "DrawingNote")
            {
                // Takes the first non-empty drawing note of the route pipes. When none has one,
                // value holds the last pipe's note and false is returned.
                foreach(ValleLia.Databases.DbEntity entity in GetBendRouteEntities())
                {
                    var pipe = entity as Pipe;
                    if(pipe != null)
                    {
                        var p = pipe.GetParameter("DrawingNote");
                        value = p;
                        if(string.IsNullOrEmpty(p) == false)
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            // ポリカンオプション
            else if(name == "NonAggregateOption")
            {
                var nonAggregateOption = this.NonAggregateOption;
                // Reported as the text of the boolean.
                value = nonAggregateOption.ToString();
                result = true;
            }
            else if(name == "OptionNames")
            {
                var p = OptionNames;
                value = p;
                result = true;
            }
            else if(name == "Options")
            {
                var p = Options;
                value = p;
                result = true;
            }
            else if(name == "AppellationPipe")
            {
                value = GetPartsIDLanguageTranslateText("AppellationPipe");
                result = true;
            }
            else if(name == "RefrigerantSize")
            {
                // False when end 1 is missing, or when it is neither a two-part nor a three-part
                // refrigerant size.
                result = GetParameterForRefrigerantSize(ref value);
            }
            else if(name == "RefrigerantSizeOrder")
            {
                var isGasSizeFirst = RefrigerantSizeSetting.IsGasSizeFirst();
                // Reports the gas-first order setting as the text of the boolean.
                value = isGasSizeFirst.ToString();
                result = true;
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Base parameters are tried first. The size branch at the end handles PipeSize, size-table
        /// names and PipeDefaultWH.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            // Base parameters are handled first and return true at once.
            if(base.SetParameter(name, value) == true)
            {
                return true;
            }
            bool result = false;
            if(name == "BendRadius")
            {
                result = true;
                // Goes straight to the setter, with no insulation floor, no neighbour limit and no
                // update of the maximum, unlike ModifyRadiusOfBend.
                BendRadius = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if(name == "SingleBendRadius")
            {
                result = true;
                SingleBendRadius = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if(name == "BendLength")
            {
                result = true;
                // The BendLength setter turns the length into a radius and clips it to
                // MaxBendRadius.
                BendLength = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if(name == "SingleBendLength")
            {
                result = true;
                // Turned into a single radius and clipped to MaxSingleBendRadius by its setter.
                SingleBendLength = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if(name == "MaxBendRadius" ||
                    name == "PropertyBendRadius")
            {
                result = true;
                // PropertyBendRadius goes through MaxBendRadius, so the current radius follows it.
                MaxBendRadius = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if(name == "MaxSingleBendRadius")
            {
                result = true;
                MaxSingleBendRadius = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if(name == "PropertySingleBendRadius")
            {
                result = true;
                // Ignored while the double radius is negative, which is the question-mark state.
                if(BendRadius >= 0.0f)
                {
                    // Goes through MaxSingleBendRadius, so the current single radius in slot 4
                    // follows it.
                    MaxSingleBendRadius = ValleLia.Math.StringConvert.ToDouble(value);
                }
            }
            else if(name == "PartsSubSetCode")
            {
                result = true;
                // Written to the bend's own property, which PartsSubSetCode reads when there is no
                // route pipe.
                SetPropertyValue("略号",value);
            }
            else if(name == "SingleRadiusMode")
            {
                result = true;
                // Only the part before the first '|' is read.
                string[] strs = value.Split('|');
                if((strs != null) && (0 < strs.Length) && (string.IsNullOrEmpty(strs[0]) == false))
                {
                    // Example: "True|x" turns the mode on. An empty first part leaves the mode
                    // unchanged, but true is still returned.
                    SingleRadiusMode = ValleLia.Math.StringConvert.ToBoolean(strs[0]);
                }
            }
            else if(name != "PipeSize" && 
                    ValleLia.Application.SizeTable.ContainsPropertyName( name ) == false &&
                    name != "PipeDefaultWH")
            {
                if(name == "DrawingNote")
                {
                    result = true;
                    // The note is stored as a property of the bend.
                    SetPropertyValue(name, value);
                }
                else if(name == "RefrigerantSize")
                {
                    result = SetParameterForRefrigerantSize(value);
                }
                else if(SetContainerParameter(name, value) == true)
                {
                    return true;
                }
            }
            else
            {
                double v = 0;
                if(name != "PipeDefaultWH")
                {
                    // PipeDefaultWH skips number parsing, because it is read as a boolean further
                    // down.
                    v = ValleLia.Math.StringConvert.ToDoubleFacilitySize(value);
                    // A zero or unparsable size changes nothing. In plan mode it marks the size
                    // unfixed, and true is still returned.
                    if(v == 0)
                    {
                        if(ValleLia.Application.PlanMode == true)
                        {
                            UnfixedSize = true;
                        }
                        return true;
                    }
                }
                if((ChainedItems != null) && (0 < ChainedItems.Count))
                {
                    // A separate copy of end 1's size serves as the pattern that the chained items
                    // are matched against.
                    ValleLia.Entities.FacilityItems.Size size = new ValleLia.Entities.FacilityItems.Size();
                    if(ChainedItems.ContainsKey(0x01) == true)
                    {
                        var firstItem = get_ChainedItem(0x01);
                        if(firstItem != null)
                        {
                            var tmpSize = firstItem.Size;
                            if(tmpSize != null)
                            {
                                size.Copy(tmpSize);
                            }
                        }
                    }
                    // With no size on item 1 to match against, nothing is changed.
                    if(size.IsEmpty() == true)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                    ValleLia.Entities.FacilityItems.ChainedItems newChainedItems = new ValleLia.Entities.FacilityItems.ChainedItems();
                    // The edits go to a copy of the chain, and that copy is then used to look up
                    // the parts record.
                    newChainedItems.Copy(ChainedItems);
                    var changed = new List<short>();
                    // Only chained items whose size equals item 1's size are changed, each once by
                    // number. Other ends of a reducer keep their size.
                    foreach(var chainedItem in newChainedItems.Dictionary.Values)
                    {
                        // Example: with ends of 50 and 50, both change. With 50 and 40, only the
                        // end equal to end 1's size changes.
                        if((chainedItem.Size != null) && (chainedItem.Size.IsEquals(size, ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings)) == true) && (changed.Contains(chainedItem.No) == false))
                        {
                            changed.Add(chainedItem.No);
                            if(name == "PipeDefaultWH")
                            {
                                chainedItem.Size.RefrigerantDefaultWH = ValleLia.Math.StringConvert.ToBoolean(value);
                            }
                            else if(name == "Pipe_Gas" || name == "Pipe_InGas")
                            {
                                chainedItem.Size.GasInside = v;
                            }
                            else if(name == "Pipe_Liquid" || name == "Pipe_3Liquid")
                            {
                                chainedItem.Size.LiquidInside = v;
                            }
                            else if(name == "Pipe_OutGas")
                            {
                                chainedItem.Size.Gas2Inside = v;
                            }
                            else if(name == "Pipe_2W")
                            {
                                chainedItem.Size.RefrigerantPipe2W = v;
                            }
                            else if(name == "Pipe_2H")
                            {
                                chainedItem.Size.RefrigerantPipe2H = v;
                            }
                            else if(name == "Pipe_3W")
                            {
                                chainedItem.Size.RefrigerantPipe3W = v;
                            }
                            else if(name == "Pipe_3H")
                            {
                                chainedItem.Size.RefrigerantPipe3H = v;
                            }
                            else
                            {
                                // PipeSize and the other size-table names change Value1.
                                chainedItem.Size.Value1 = v;
                            }
                        }
                    }
                    // Looks up the parts record for the new sizes. The bend is switched to it only
                    // when an item ID is found, and UnfixedSize is cleared only outside
                    // containers.
                    var partsID = PartsSubSet.FindByPath(ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings), PartsID, newChainedItems, GetPartsSheets());
                    // An empty or missing parts record leaves PartsID as it was.
                    if(partsID != null && partsID.IsEmpty() == false)
                    {
                        result = true;
                        if(string.IsNullOrEmpty(partsID.ItemID) == false)
                        {
                           PartsID = partsID;
                            if(ContainerID == 0)
                            {
                                UnfixedSize = false;
                            }
                        }
                    }
                    // The container is also told, so the change reaches the connected route.
                    var container = FindEntity(ContainerID) as Container;
                    if(container != null)
                    {
                        // The changed chain numbers are passed along, so the container knows which
                        // ends moved.
                        container.ChangeRouteSizeContainer(this, name, value, changed.ToArray());
                        result = true;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return result;
        }

        public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            return base.CheckParameters(errs);
        }
        public override StringCollection GetPropertyIDs(ValleLia.Databases.GetPropertyIDsArg arg)
        {
            var propertyIDs = base.GetPropertyIDs(arg);
            // Joint appears only when the bend sits in a container.
            if(0 < ContainerID)
            {
                propertyIDs.Add("PartsSubSet.Joint");
            }
            var fe = GetRouteEntity() as FacilityEntity;
            if(IsElCablePipe() == true)
            {
                // Cable bends show the cable size and the formatted size instead of the size-list
                // properties.
                propertyIDs.Add("Parts.CableOutSize");
                propertyIDs.Add("FormatedString.FormatedSize");
            }
            else
            {
                // The size kind comes from the route entity's property under that key.
                var nSrKd = GetNearRouteSizeKind(fe);
                ValleLia.Tools.SizeList SrLst = null;
                if(string.IsNullOrEmpty(nSrKd) == false)
                {
                    SrLst = ValleLia.Application.SizeTable.get_SizeLists(nSrKd);
                }
                // A size list without a first property name adds no size properties at all, and
                // not the formatted size either.
                if(SrLst != null && string.IsNullOrEmpty(SrLst.PropertyName1) == false)
                {
                    string sizeListName = SrLst.Name;
                    if((ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe2Category(sizeListName) == true) || 
                        (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(sizeListName) == true))
                    {
                        propertyIDs.Add("Route.RefrigerantSize");
                        propertyIDs.Add("Route.RefrigerantSizeOrder");
                    }
                    // Each size property is listed with the Route prefix, so a name P becomes
                    // "Route.P".
                    propertyIDs.Add("Route." + SrLst.PropertyName1);
                    if(string.IsNullOrEmpty(SrLst.PropertyName2) == false)
                    {
                        propertyIDs.Add("Route." + SrLst.PropertyName2);
                    }
                    if(string.IsNullOrEmpty(SrLst.PropertyName3) == false)
                    {
                        // While the size is unfixed, the width and height entries of refrigerant
                        // pipes are hidden.
                        if((UnfixedSize == false) || (SrLst.PropertyName3 != "Pipe_2W"))
                        {
                            propertyIDs.Add("Route." + SrLst.PropertyName3);
                        }
                    }
                    if(string.IsNullOrEmpty(SrLst.PropertyName4) == false)
                    {
                        if((UnfixedSize == false) || ((SrLst.PropertyName4 != "Pipe_2H") && (SrLst.PropertyName4 != "Pipe_3W")))
                        {
                            propertyIDs.Add("Route." + SrLst.PropertyName4);
                        }
                    }
                    if(string.IsNullOrEmpty(SrLst.PropertyName5) == false)
                    {
                        if((UnfixedSize == false) || (SrLst.PropertyName5 != "Pipe_3H"))
                        {
                            propertyIDs.Add( "Route." + SrLst.PropertyName5 );
                        }
                    }
                    if((ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe2Category(SrLst.Name) == true) || 
                        (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(SrLst.Name) == true))
                    {
                        if(UnfixedSize == false)
                        {
                            propertyIDs.Add("Route.PipeDefaultWH");
                        }
                    }
                    propertyIDs.Add("FormatedString.FormatedSize");
                }
            }
            if(IsUnitChart() == false)
            {
                propertyIDs.Add("Route.BendPartLengthRealLines");
                propertyIDs.Add("Route.BendPartLengthCenterLines");
            }
            // The radius and the angle are listed for every bend.
            propertyIDs.Add("Route.PropertyBendRadius");
            propertyIDs.Add("Route.BendAngle");
            // Flexible ducts show the single radius; other bends show the mode switch when single
            // mode is allowed for them.
            if(IsNearRouteFlexibleDuct(fe) == true)
            {
                propertyIDs.Add("Route.PropertySingleBendRadius");
            }
            else if(IsSingleRadiusModeEnable() == true)
            {
                propertyIDs.Add("Route.SingleRadiusMode");
            }
            // The insulation thickness appears only when the route entity is insulated.
            if((fe != null) && (fe.InsulationFlag == true))
            {
                propertyIDs.Add("Insulation.InsulationThickness");
            }
            // Ducts list the air volume and pipes list the flow volume. Both list the
            // distribution.
            if(IsDuct() == true)
            {
                propertyIDs.Add("Calculation.AirVolume");
                propertyIDs.Add("Calculation.FlowVolumeDistribution");
            }
            else if(IsPipe() == true)
            {
                propertyIDs.Add("Calculation.FlowVolume");
                propertyIDs.Add("Calculation.FlowVolumeDistribution");
            }

            // With the option licence, pipes replace the remarks property with the drawing note
            // and add the aggregate option properties.
            if((ValleLia.Application.Info.PolykanOption == true) && IsPipe() == true)
            {
                propertyIDs.Remove("Parts.備考");
                propertyIDs.Add("Parts.DrawingNote");

                if (EnableAggregate)
                {
                    // Shown unless the bend is excluded from aggregation, or shown anyway when the
                    // caller asks to ignore that exclusion.
                    if (NonAggregate == false || arg.IgnoreNonAggregate == true)
                    {
                        propertyIDs.Add("Aggregate.NonAggregateOption");
                        propertyIDs.Add("Aggregate.OptionNames");
                        propertyIDs.Add("Aggregate.Options");
                    }
                }
            }
            GC.KeepAlive(this);
            return UnionExternalPartsPropertyIDs(propertyIDs);
        }

        public override ValleLia.Databases.DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // The base state wins. Only properties the base leaves as None are decided here.
            ValleLia.Databases.DbEntity.PropertyState result = base.GetPropertyState(propertyID);
            if(result == ValleLia.Databases.DbEntity.PropertyState.None)
            {
                string pl1 = null;
                string pl2 = null;
                string pl3 = null;
                string pl4 = null;
                string pl5 = null;
                var nSrKd = GetNearRouteSizeKind();
                ValleLia.Tools.SizeList SrLst = null;
                bool dwh = false;
                if(string.IsNullOrEmpty(nSrKd) == false)
                {
                    SrLst = ValleLia.Application.SizeTable.get_SizeLists(nSrKd);
                }
                if(SrLst != null)
                {
                    // pl1 to pl5 stay null when the size list or a name is missing, so those
                    // comparisons cannot match a property ID.
                    pl1 = "Route." + SrLst.PropertyName1;
                    if(string.IsNullOrEmpty(SrLst.PropertyName2) == false)
                    {
                        pl2 = "Route." + SrLst.PropertyName2;
                    }
                    if(string.IsNullOrEmpty(SrLst.PropertyName3) == false)
                    {
                        pl3 = "Route." + SrLst.PropertyName3;
                    }
                    if(string.IsNullOrEmpty(SrLst.PropertyName4) == false)
                    {
                        pl4 = "Route." + SrLst.PropertyName4;
                    }
                    if(string.IsNullOrEmpty(SrLst.PropertyName5) == false)
                    {
                        pl5 = "Route." + SrLst.PropertyName5;
                    }
                    if((ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe2Category(SrLst.Name) == true) || (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(SrLst.Name) == true))
                    {
                        if((get_ChainedItem(0x01) != null) && (get_ChainedItem(0x01).Size != null))
                        {
                            // The default-WH flag of end 1's size decides whether the width and
                            // height entries are editable.
                            dwh = get_ChainedItem(0x01).Size.RefrigerantDefaultWH;
                        }
                    }
                    if(propertyID == "Route.RefrigerantSize")
                    {
                        var str = SrLst.Name;
                        if((ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe2Category(str) == true) ||
                            (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(str) == true)
                            )
                        {
                            // RefrigerantSize is read-only for two-part and three-part refrigerant
                            // lists.
                            result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                        }
                        else
                        {
                            result = ValleLia.Databases.DbEntity.PropertyState.None;
                        }
                    }
                }
                if(propertyID == pl1)
                {
                    // The first two size properties are read-only whenever they match.
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == pl2)
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == pl3)
                {
                    // The third size property is editable only for default-WH refrigerant sizes
                    // that have no fifth property.
                    if((dwh == true) && (string.IsNullOrEmpty(SrLst.PropertyName5) == true))
                    {
                        result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                    }
                    else
                    {
                        result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                    }
                }
                else if(propertyID == pl4)
                {
                    // pl4 and pl5 are editable only for default-WH sizes.
                    if(dwh == true)
                    {
                        result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                    }
                    else
                    {
                        result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                    }
                }
                else if(propertyID == pl5)
                {
                    if(dwh == true)
                    {
                        result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                    }
                    else
                    {
                        result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                    }
                }
                else if(propertyID == "Route.PipeDefaultWH")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == "FormatedString.FormatedSize")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Route.BendPartLengthRealLines")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Route.BendPartLengthCenterLines")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Route.PropertyBendRadius")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == "Route.PropertySingleBendRadius")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == "Route.BendAngle")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Route.SingleRadiusMode")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == "PartsSubSet.Joint")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == "Parts.CableOutSize")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if((propertyID == "Insulation.InsulationThickness") && (InsulationFlag == true) && (IsNewhope() == true))
                {
                    // Insulation thickness is read-only on insulated bends for which IsNewhope is
                    // true.
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == "Calculation.FlowVolume")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Calculation.AirVolume")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Calculation.FlowVolumeDistribution")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == "Parts.DrawingNote")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == "Aggregate.NonAggregateOption")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if(propertyID == "Aggregate.OptionNames")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Aggregate.Options")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Route.RefrigerantSizeOrder")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Fabricate.NumberingIndividualName")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Fabricate.NumberingIndividualNumber")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Fabricate.NumberingFabricateName")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Fabricate.NumberingFabricateNumber")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Fabricate.NumberingUnitName")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Fabricate.NumberingUnitNumber")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Fabricate.NumberingPrefabName")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
                else if(propertyID == "Fabricate.NumberingPrefabNumber")
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.Normal;
                }
            }
            // ReadOnly parts properties may be relaxed again by the external parts rules.
            if(result == ValleLia.Databases.DbEntity.PropertyState.ReadOnly)
            {
                if(propertyID.StartsWith("Parts.") == true)
                {
                    // Only IDs that start with "Parts." go to the external rules, with ReadOnly as
                    // the fallback.
                    result = GetExternalPartsPropertyState(propertyID, ValleLia.Databases.DbEntity.PropertyState.ReadOnly);
                }
            }
            return result;
        }

        public override string GetExpSelGroup()
        {
            // The selection group is the parts folder's full ID.
            var result = PartsID.FolderFullID;
            GC.KeepAlive(this);
            return result;
        }

        public override string GetExpSelItem()
        {
            var size = GetSize();
            var result = PartsID.FullID;
            if(size != null)
            {
                // The selection key joins the parts ID and the size text. For example, a
                // rectangular duct gives the ID followed by 300×200.
                switch(size.Type)
                {
                    case ValleLia.Entities.FacilityItems.SizeType.RefrigerantPipe:
                        {
                            string line = "×";
                            // Example: gas 15.88 and liquid 9.52 append "15.88×9.52" to the parts
                            // ID.
                            result = result + ( size.GasInside + line + size.LiquidInside );
                        }
                        break;
                        case ValleLia.Entities.FacilityItems.SizeType.RefrigerantPipe3:
                        {
                            string line = "×";
                            string line2 = "×";
                            // The order is gas, gas2, liquid.
                            result = result + ( size.GasInside.ToString() + line2 + size.Gas2Inside.ToString() + line + size.LiquidInside.ToString() );
                        }
                        break;
                        case ValleLia.Entities.FacilityItems.SizeType.RectDuct:
                        {
                            string line = "×";
                            // Example: a rectangular duct of 300 by 200 appends "300×200".
                            result = result + ( size.Value1.ToString() + line + size.Value2.ToString() );
                        }
                        break;
                      default:
                        {
                            // Every other size appends Value1 alone, for example "100".
                            result = result + size.Value1.ToString();
                        }
                        break;
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            return base.CreateSearchPoints(drawingSurface);
        }
        public override ValleLia.Drawing.Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            ValleLia.Drawing.Trackers trackers = base.CreateTrackers(drawingSurface);
            if(trackers == null)
            {
                return null;
            }
            // Without end 1, only the base trackers are returned.
            if(items[0x01] == null)
            {
                GC.KeepAlive(this);
                return trackers;
            }
            // Flexible routes in single-line view get a single-radius tracker; all others get the
            // double-radius tracker at the arc middle.
            if(canSingleDepiction(drawingSurface) == true && IsNearRouteFlexibleDuct() == true)
            {
                string id = "SingleBendRadius";
                var arc = BendArc;
                // The arc is copied and given the single radius, so that its tangent length can be
                // measured.
                arc.Radius = SingleBendRadius;
                
                // GetArc rebuilds an arc on the bend with that tangent length, so the tracker sits
                // at the middle of the single-radius arc.
                arc = ValleLia.Math.Arc.GetArc(BendArc, arc.GetHalfAngleTanLength());
                // The offset points from the arc middle toward its centre.
                var offsetP = ( arc.Center - arc.Middle ).UnitVector();
                var positionP = arc.Middle;
                var attachmentP = arc.Middle;
                var tracker = CreateModifyRadiusOfBendTracker(drawingSurface, id, attachmentP, positionP, offsetP);
                trackers.Add(tracker);
            }
            else
            {
                string id = "BendRadius";
                var src = BendArc;
                // In single mode, the tracker sits on the arc of the single symbol length instead.
                if(canSingleDepiction(drawingSurface) == true && SingleRadiusMode == true)
                {
                    // Chain 1's single length decides the arc that the tracker is placed on.
                    double l = GetSingleLength((short)1, drawingSurface);
                    src = ValleLia.Math.Arc.GetArc(BendArc, l);
                }
                var offset = ( src.Center - src.Middle ).UnitVector();
                var position = src.Middle;
                var attachment = src.Middle;
                var tracker = CreateModifyRadiusOfBendTracker(drawingSurface, id, attachment, position, offset);
                trackers.Add(tracker);
            }
            GC.KeepAlive(this);
            return trackers; }
        public override List<string> GetDependOnZoneList(string categoryName, bool isContainExternal, ref bool existUnsetZone)
        {
            existUnsetZone = false;
            var rt = GetRouteEntity() as Pipe;
            if(rt != null)
            {
                // Sprinkler flex and flexible duct routes take their zones from the route Pipe.
                if(rt.PartsID.IsSprinklerFlex() == true || rt.IsFlexibleDuct() == true)
                {
                    var l = rt.GetDependOnZoneList(categoryName, isContainExternal, ref existUnsetZone);
                    GC.KeepAlive(this);
                    return l;
                }
            }
            GC.KeepAlive(this);
            return base.GetDependOnZoneList(categoryName, isContainExternal, ref existUnsetZone);
        }

        /// <summary>
        /// Shapes are near only when their current radii (slot 1) agree within tolerance as well.
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            var bd = entity as PipeBend;
            if(bd == null)
            {
                return false;
            }
            if(base.IsNearShape(entity) == false)
            {
                return false;
            }
            // Only this bend's own Data count is checked. The other bend's slot 1 is read as a
            // double.
            if(1 < Data.Count)
            {
                double v = (double)bd.get_Data(1);
                if(ValleLia.Math.Calc.IsNearValue((double)get_Data(1), v) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        public override IfcEntityClass GetIfcEntityClass(string representationType, ValleLia.Tools.IfcSchemaVersionInfo.Versions schemaVersion)
        {
            if(IsUnitChart() == true)
            {
                // Unit charts look up the class by OriginEntityTypeName.
                return base.GetIfcEntityClass(OriginEntityTypeName, representationType, schemaVersion);
            }
            return base.GetIfcEntityClass(representationType, schemaVersion);
        }

        public virtual ValleLia.Primitives.PrimitiveList GetIfcInsulationPrimitiveList(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Math.DivideSetting divide)
        {
            return GetIfcInsulationPrimitiveListIFCExport(drawingSurface,divide);
        }

        public virtual bool IsCreateInsulation()
        {
            // Viewport 0 is used for the default check.
            return IsCreateInsulation(0u);
        }

        /// <summary>
        /// Insulation is created only when the radius clearly exceeds half the outer diameter plus
        /// the insulation. For example, a 60 outer diameter with 20 insulation needs a radius above
        /// 50.
        /// </summary>
        public virtual bool IsCreateInsulation(uint viewportID)
        {
            if(get_ChainedItem(1) == null)
            {
                return false;
            }
            var br = BendRadius;
            double r = OutDiameter * 0.5f;
            var s = (br - (InsulationThickness + r));
            // Example: an outer diameter of 60, insulation of 20 and a radius of 50 give s = 0, so
            // no insulation is made. A radius of 70 gives s = 20, and the viewport check then
            // decides.
            if(ValleLia.Math.Calc.IsNearZero(s) == false && 0 < s)
            {
                return IsDrawInsulationIFCExport(viewportID);
            }
            GC.KeepAlive(this);
            return false;
        }

        public virtual string GetIfcInsulationShapeID()
        {
            string ret = this.GetIfcShapeID();
            if(string.IsNullOrEmpty(ret) == true)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }
            // The insulation shape ID is the bend's shape ID followed by the export suffix. An
            // empty shape ID gives an empty result.
            ret = ret + GetIfcInsulationShapeIDIFCExport();
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Needs exactly two incoming items; any other count leaves the bend with no chained items.
        /// </summary>
        public override void SetChainedItem(ValleLia.Entities.FacilityItems.ChainedItems chains)
        {
            // Kept for ResetBendRadiusByPipeSize, which compares the old end sizes with the new
            // ones.
            var oldChainedItems = items;
            // The Backup is taken before items is replaced.
            Backup();
            // A new, empty collection. With a wrong count it stays empty, and the bend becomes a
            // question part.
            items = new ValleLia.Entities.FacilityItems.ChainedItems();
            if(chains.Count == 2)
            {
                // MakeChainedItem numbers the ends 1 and 2 from the incoming items.
                var c = MakeChainedItem(1, chains[1]);
                var z = MakeChainedItem(2, chains[2]);
                c.ConnectTypeName = "ベンド接続";
                z.ConnectTypeName = "ベンド接続";
                // The insert type names are cleared on both ends.
                c.InsertTypeName = "";
                z.InsertTypeName = "";
                // The absolute Z of each end vector measures how vertical that end is.
                double cnvec = System.Math.Abs(c.Vector.Z);
                double znvec = System.Math.Abs(z.Vector.Z);
                // The more vertical end takes the size and point of the more horizontal one. When
                // the two ends disagree on which axis faces the bend normal, its normal is turned
                // to its YVector.
                if(cnvec > znvec)
                {
                    c.Size.Copy(z.Size);
                    // Both ends now share one corner point, and they are pushed apart further
                    // down.
                    c.Point = z.Point;
                    // True when the end's Normal lines up with the bend Normal better than its
                    // YVector does.
                    bool cNormalSide = System.Math.Abs(c.Normal.ComponentsOfVector(Normal)) > System.Math.Abs(c.YVector.ComponentsOfVector(Normal));
                    bool zNormalSide = System.Math.Abs(z.Normal.ComponentsOfVector(Normal)) > System.Math.Abs(z.YVector.ComponentsOfVector(Normal));
                    if(cNormalSide != zNormalSide)
                    {
                        c.Normal = c.YVector;
                    }
                }
                else
                {
                    z.Size.Copy(c.Size);
                    z.Point = c.Point;
                    bool cNormalSide = System.Math.Abs(c.Normal.ComponentsOfVector(Normal)) > System.Math.Abs(c.YVector.ComponentsOfVector(Normal));
                    bool zNormalSide = System.Math.Abs(z.Normal.ComponentsOfVector(Normal)) > System.Math.Abs(z.YVector.ComponentsOfVector(Normal));
                    if(cNormalSide != zNormalSide)
                    {
                        z.Normal = z.YVector;
                    }
                }
                // This runs before the radius is read, so a size change can reset the radius to 0
                // and have it re-derived here.
                ResetBendRadiusByPipeSize(oldChainedItems, chains);
                // Computed from c and z, because items is still empty here. Perpendicular ends
                // give 90.
                double a = 180.0f - ValleLia.Math.Point.Angle(c.Vector, z.Vector);
                double r = BendRadius;
                // A radius of 0 means not yet derived, so Data is rebuilt from item 1's size.
                if(r == 0)
                {
                    // Data is rebuilt from c's size, which after the copy above equals z's size.
                    SetDataParameter(c);
                    r = BendRadius;
                }
                if(r < 0.0f)
                {
                    // A negative radius is treated as 0 for placement only, and the stored radius
                    // is not changed.
                    r = 0.0f;
                }
                // Both ends are pushed out by the tangent length, from the bend point to the
                // tangent points. For example, 90° with a radius of 100 moves each end by 100.
                double h = System.Math.Tan(ValleLia.Math.Angle.ToRadian(( a * 0.5f ))) * r;
                // The arm length is stored on both ends, and CenterLength sums them.
                c.Length = h;
                z.Length = h;
                ValleLia.Math.Point cvec = c.Vector * h;
                c.Point += cvec;
                ValleLia.Math.Point zvec = z.Vector * h;
                z.Point += zvec;
                items.Add(c);
                items.Add(z);
            }
            else
            {
                // Only logged, and the bend is left with no chained items.
                ValleLia.Application.Message.Debug("PipeBendのチェインアイテム設定がおかしい");
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Only Joint is handled here. Without a container, Joint is still reported as handled.
        /// </summary>
        private bool SetContainerParameter(string name, string value)
        {
            var container = FindEntity(ContainerID) as Container;
            if(container == null)
            {
                // Without a container, Joint is accepted but changes nothing.
                if(name == "Joint")
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            if(name == "Joint")
            {
                string[] sp = value.Split('|');
                // Needs a non-empty first part, a database and parts sheets. Otherwise Joint still
                // returns true and changes nothing.
                if((sp != null && 0 < sp.Length && string.IsNullOrEmpty(sp[0]) == false) && Database != null && GetPartsSheets() != null)
                {
                    var folderKindName = "";
                    var p = sp[0];
                    var pf = GetPartsSheets().GetPartsFolder(p);
                    if(pf != null)
                    {
                        // When the folder exists, its property under that key is passed along with
                        // the path.
                        folderKindName = pf.GetPropertyValue("形状タイプ");
                    }
                    var p1 = sp[0];
                    // The container records the path for this bend's ID.
                    container.SetWorkPath(p1, folderKindName, ID);
                }
                GC.KeepAlive(this);
                return true;
            }
            return false; }
        private string GetNearRouteSizeKind()
        {
            return GetNearRouteSizeKind(null);
        }
        private string GetNearRouteSizeKind(FacilityEntity facilityEntity)
        {
            if(facilityEntity == null)
            {
                // A null argument falls back to the route entity. Without one, the kind is null.
                facilityEntity = GetRouteEntity() as FacilityEntity;
                if(facilityEntity == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            string result = facilityEntity.GetPropertyValue("サイズ種類");
            GC.KeepAlive(this);
            return result;
        }
        private ValleLia.Entities.FacilityItems.Size GetNearRouteSize()
        {
            FacilityEntity facilityEntity = GetRouteEntity() as FacilityEntity;
            if(facilityEntity != null)
            {
                var result= facilityEntity.Size;
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }
        private bool GetNearRouteInsulationFlag()
        {
            var pipe = GetRouteEntity() as Pipe;
            if(pipe != null)
            {
                var result= pipe.InsulationFlag;
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        private string GetNearRouteToolTipMessage()
        {
            string groundHeight = "";
            if((ValleLia.Application.PlanMode == false) || ((IsElectric() == true)))
            {
                var floorInfo = ValleLia.Application.PropertyInfos[( "Route." + "BaseFloorName" )];
                // Outside plan mode, and for electric bends, the tooltip shows the floor name plus
                // a signed height offset. For example, a height of 300 gives "+300".
                groundHeight = GetPropertyText(floorInfo);
                var heightInfo = ValleLia.Application.PropertyInfos[( "Route." + "Height" )];
                // The unit suffix "mm" is removed before the text is parsed.
                string addHeight = GetPropertyText(heightInfo).Replace(("mm"),(""));
                double a = ValleLia.Math.StringConvert.ToDouble(addHeight);
                // Example: a height of 300 gives "+300", while -200 keeps its own sign as "-200".
                if(0.0f <= a)
                {
                    groundHeight = groundHeight + ("+" + addHeight);
                }
                else
                {
                    groundHeight = groundHeight + addHeight;
                }
            }
            var pipe = GetRouteEntity() as Pipe;
            if(pipe != null)
            {
                // The route Pipe may rewrite the text for bends.
                groundHeight = pipe.GetToolTipTextToPipeBend(groundHeight);
            }
            groundHeight = groundHeight + GetDebugToolTipMessage();
            GC.KeepAlive(this);
            return groundHeight;
        }
        private bool GetNearRouteEnablePropertyInsulation()
        {
            var pipe = GetRouteEntity() as Pipe;
            if(pipe != null)
            {
                var result= pipe.EnablePropertyInsulation;
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        private double GetNearRouteInsulationThickness(FacilityEntity facilityEntity)
        {
            if(facilityEntity == null)
            {
                facilityEntity = GetRouteEntity() as FacilityEntity;
            }
            // The thickness counts only when the entity's insulation flag is set. Otherwise it is
            // 0.
            if(facilityEntity != null && facilityEntity.InsulationFlag == true)
            {
                var result= facilityEntity.InsulationThickness;
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0; }
        private bool IsNearRouteRefrigerantPipe()
        {
            return IsNearRouteRefrigerantPipe(null);
        }
        private bool IsNearRouteRefrigerantPipe(FacilityEntity facilityEntity)
        {
            if(facilityEntity == null)
            {
                facilityEntity = GetRouteEntity() as FacilityEntity;
                if(facilityEntity == null)
                {
                    return false;
                }
            }
            if(facilityEntity.IsRefrigerantPipe() == true)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        private bool IsNearRouteFlexibleDuct()
        {
            return IsNearRouteFlexibleDuct(null);
        }
        private bool IsNearRouteFlexibleDuct(FacilityEntity facilityEntity)
        {
            if(facilityEntity == null)
            {
                facilityEntity = GetRouteEntity() as FacilityEntity;
                if(facilityEntity == null)
                {
                    return false;
                }
            }
            if(facilityEntity.IsFlexibleDuct() == true)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        private string GetSingleBendSize()
        {
            // Falls back to a scale of 0.001 when there is no current viewport.
            double scale = 0.001;
            // The current viewport's scale replaces the fallback when a viewport exists.
            if(CurrentViewport != null)
            {
                scale = CurrentViewport.Scale;
            }
            double singleBendSize = GetSingleLength((short)1, CurrentViewport);
            if(SingleRadiusMode == true)
            {
                // Example: a length of 500, an interpolater of 1.2 and a scale of 0.01 give 6.
                singleBendSize = GetMarkInterpolater(CurrentViewport) * singleBendSize * scale;
            }
            double result = singleBendSize;
            string SingleBendSize = result.ToString();
            GC.KeepAlive(this);
            return SingleBendSize;
        }
        /// <summary>
        /// Decides whether an end face is hidden. In unit charts, a face is hidden whenever its end
        /// is not connected. Otherwise it depends on the neighbouring route or flexible node.
        /// </summary>
        private bool IsEdgeHide(short no, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            var rc = items[no];
            if(rc != null)
            {
                if(IsUnitChart() == true)
                {
                    // In a unit chart, a connected end keeps its face.
                    return rc.ConnectEnd == false;
                }
            }
            ContainerNode cpn = null;
            if(rc != null && rc.ConnectEnd == false)
            {
                // Only an unconnected end looks for a port node.
                cpn = GetCEQPortNode(no);
            }
            bool hideFlag = false;
            bool checkVertical = false;
            Pipe fe = null;
            if(cpn != null)
            {
                if(cpn.Movement.IsRoute() == true)
                {
                    // A route neighbour is resolved as a Pipe for the checks below.
                    fe = FindEntity(cpn.ID) as Pipe;
                }
                else if(cpn.Movement.IsFlexible() == true)
                {
                    hideFlag = true;
                    // Flexible neighbours hide the face and go straight to the view check.
                    checkVertical = true;
                }
            }
            if(checkVertical == false && fe != null)
            {
                // A neighbour that is not an inversion route and is longer than 0.001 hides the
                // face. Otherwise the face is hidden only when neither of the neighbour's ends is
                // connected.
                if(fe.IsInversionRoute() == false && 0.001 < fe.LengthChainedItems)
                {
                    // Example: a straight neighbour 200 long hides the face.
                    hideFlag = true;
                }
                else
                {
                    hideFlag = fe.get_ChainedItem(0x01).ConnectEnd == false && fe.get_ChainedItem(0x02).ConnectEnd == false;
                }
                checkVertical = hideFlag;
            }
            // When the end points straight at the viewer, the face stays hidden only while the
            // neighbour is drawn.
            if(checkVertical == true && cpn.ID != 0 && rc != null)
            {
                ValleLia.Math.Matrix matrix = drawingSurface.TransformReverseMatrix;
                // The view's Z axis expressed in model space.
                var ncp = ValleLia.Math.Point.ZVector * matrix;
                bool opposite = false;
                if(rc.Vector.IsParallel(ncp, ref opposite) == true)
                {
                    if(opposite == false)
                    {
                        var v = FindEntity(cpn.ID);
                        if(v != null)
                        {
                            // A neighbour that is not drawn on this surface shows the face again.
                            hideFlag = v.IsDraw(drawingSurface) == true ? hideFlag : false;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return hideFlag;}
        private string[] GetParameterKeyForRefrigerantSize(bool isTriple)
        {
            string[] keys = new string[3];
            keys[0] = "";
            keys[1] = "";
            keys[2] = "";
            // The triple keys are liquid, inner gas and outer gas. The double keys leave the third
            // entry empty.
            if(isTriple == true)
            {
                keys[0] = "Pipe_3Liquid";
                keys[1] = "Pipe_InGas";
                keys[2] = "Pipe_OutGas";
            }
            else
            {
                keys[0] = "Pipe_Liquid";
                keys[1] = "Pipe_Gas";
            }
            return keys; }
        private bool GetParameterForRefrigerantSize(ref string value)
        {
            if(ChainedItems != null && ChainedItems.ContainsKey(0x01) == true)
            {
                if(get_ChainedItem(0x01).Size.IsRefrigerantPipe2Category() == true)
                {
                    if(UnfixedSize == true)
                    {
                        value = UnfixedSizeText;
                    }
                    else
                    {
                        double gas = get_ChainedItem(0x01).Size.GasInside;
                        double liquid = get_ChainedItem(0x01).Size.LiquidInside;
                        // Sizes listed in the refrigerant settings use the comma form that
                        // SetParameterForRefrigerantSize reads back. Other sizes use φ text
                        // ordered by the view type.
                        if(Database.RefrigerantSizeSetting.IndexOf(gas, liquid) != -1)
                        {
                            // Example: gas 15.88 and liquid 9.52 found in the table give
                            // "15.88,9.52".
                            value = gas.ToString() + "," + liquid.ToString();
                        }
                        else if(Database.RefrigerantSizeSetting.SizeViewType == ValleLia.Tools.RefrigerantSizeSetting.SizeViewTypeFlags.Gas)
                        {
                            // Example: for sizes not in the table, a gas-first view gives
                            // "15.88φ×9.52φ".
                            value = gas.ToString() + "φ×" + liquid.ToString() + "φ";
                        }
                        else
                        {
                            value = liquid.ToString() + "φ×" + gas.ToString() + "φ";
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
                if(get_ChainedItem(0x01).Size.IsRefrigerantPipe3Category() == true)
                {
                    if(UnfixedSize == true)
                    {
                        value = UnfixedSizeText;
                    }
                    else
                    {
                        double gas = get_ChainedItem(0x01).Size.GasInside;
                        double liquid = get_ChainedItem(0x01).Size.LiquidInside;
                        double gas2 = get_ChainedItem(0x01).Size.Gas2Inside;
                        if(Database.RefrigerantSizeSetting.IndexOf(gas, gas2, liquid) != -1)
                        {
                            // The order is gas, gas2, liquid, which SetParameterForRefrigerantSize
                            // reads back by position.
                            value = gas.ToString() + "," + gas2.ToString() + "," + liquid.ToString();
                        }
                        else if(Database.RefrigerantSizeSetting.SizeViewType == ValleLia.Tools.RefrigerantSizeSetting.SizeViewTypeFlags.Gas)
                        {
                            value = gas.ToString() + "φ×" + gas2.ToString() + "φ×" + liquid.ToString() + "φ";
                        }
                        else
                        {
                            value = liquid.ToString() + "φ×" + gas.ToString() + "φ×" + gas2.ToString() + "φ";
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
                // End 1 is neither a two-part nor a three-part refrigerant size.
                return false;
            }
            GC.KeepAlive(this);
            return false;}
        private bool SetParameterForRefrigerantSize(string value)
        {
            if(string.IsNullOrEmpty(value) == false)
            {
                char[] spliter = new[]{','};
                string[] sizes = value.Split(spliter);
                int count = sizes.Length;
                // Two values are read as gas then liquid; three are read in the order of the
                // triple keys. Any other count marks the size unfixed in plan mode and otherwise
                // fails.
                if(count == 2)
                {
                    // Example: "15.88,9.52" gives s = 15.88 and l = 9.52.
                    double s = ValleLia.Math.StringConvert.ToDouble(sizes[0]);
                    double l = ValleLia.Math.StringConvert.ToDouble(sizes[1]);
                    Pipe pipe = GetRouteEntity() as Pipe;
                    if(pipe != null && pipe.IsRefrigerantPipe() == true)
                    {
                        // The route Pipe's container applies the size. A route without a container
                        // falls through to false.
                        var container = FindEntity(pipe.ContainerID) as Container;
                        if(container != null)
                        {
                            ValleLia.Databases.DbEntities entities = new ValleLia.Databases.DbEntities();
                            entities.Add(pipe);
                            var keys = GetParameterKeyForRefrigerantSize(false);
                            // Liquid goes with the first key, gas with the second, and 0 with the
                            // empty third key.
                            container.SetSize(entities, keys[0], keys[1], keys[2], l, s, 0, false);
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                else if(count == 3)
                {
                    double l = ValleLia.Math.StringConvert.ToDouble(sizes[0]);
                    double g = ValleLia.Math.StringConvert.ToDouble(sizes[1]);
                    double g2 = ValleLia.Math.StringConvert.ToDouble(sizes[2]);
                    Pipe pipe = GetRouteEntity() as Pipe;
                    if(pipe != null && pipe.IsRefrigerantPipe() == true)
                    {
                        var container = FindEntity(pipe.ContainerID) as Container;
                        if(container != null)
                        {
                            ValleLia.Databases.DbEntities entities = new ValleLia.Databases.DbEntities();
                            entities.Add(pipe);
                            var keys = GetParameterKeyForRefrigerantSize(true);
                            // The values go with the keys by position: the third value with
                            // Pipe_3Liquid, the first with Pipe_InGas and the second with
                            // Pipe_OutGas. This matches the gas, gas2, liquid text.
                            container.SetSize(entities, keys[0], keys[1], keys[2], g2, l, g, false);
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                else
                {
                    if(ValleLia.Application.PlanMode == true)
                    {
                        UnfixedSize = true;
                        return true;
                    }
                }
            }
            // Also reached for an empty value, or when the route is not a refrigerant Pipe.
            return false; }
        protected ValleLia.Primitives.Primitives GetPrimitivesElbow(ValleLia.Drawing.IDrawingSurface drawingSurface, bool clipCheck)
    {
        // Filled by GetContainerNode, then reused by the mark interpolater calls.
        Container pipeContainer = null;
        ContainerNode info = null;
        var sItem = items[0x01];
        var oItem = items[0x02];
        // Parallel ends form no bend, so null is returned.
        if (sItem != null && oItem != null && sItem.Vector.IsParallel(oItem.Vector) == false)
        {
            var primitives = new ValleLia.Primitives.Primitives();
            // A local copy of the bend arc, shared by the 3D shapes and the centre line.
            ValleLia.Math.Arc bendArc = BendArc;
            info = GetContainerNode(ref pipeContainer);
            FacilityEntity faceEnt = null;
            if (info != null)
            {
                bool find = false;
                // The first pass tests end 2's point, and the second pass tests end 1's.
                ValleLia.Math.Point faceVector = oItem.Point;
                int connNodeCpt = 0;
                // Looks at up to two route nodes to find the first facility entity, which is used
                // for insulation and route type.
                while (find == false)
                {
                    var on = info.GetRouteNode(connNodeCpt);
                    if (on != null)
                    {
                        if (faceEnt == null)
                        {
                            // The first node that resolves to a facility entity sets faceEnt. find
                            // only ends the loop early.
                            faceEnt = FindEntity(on.ID) as FacilityEntity;
                        }
                        var line = on.Movement.GetLine();
                        // A node whose line runs through the end point is passed over.
                        if (line.IsOnLine(faceVector) == false)
                        {
                            var line2 = on.Movement.GetLine();
                            if (line2.S.IsNear(faceVector) == false)
                            {
                                var line3 = on.Movement.GetLine();
                                if (line3.E.IsNear(faceVector) == false)
                                {
                                    var nextCN = on.GetNodeToBranchingNodeOfOtherNodeSide(info);
                                    if (nextCN != null)
                                    {
                                        // A lone top node, or a bend node, ends the search.
                                        if ((nextCN.ParentNodeCount + nextCN.BranchNodeCount == 1 && nextCN.ID == 0) || nextCN.IsBendNode())
                                        {
                                            find = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    faceVector = sItem.Point;
                    ++connNodeCpt;
                    if (connNodeCpt >= 2)
                    {
                        break;
                    }
                }
            }
            // 3D path first; the single-line symbol path is in the else branch.
            if (!(canSingleDepiction(drawingSurface)))
            {
                var size = sItem.Size;
                if (size != null && (size.IsRefrigerantPipe2Type() || sItem.Size.IsRefrigerantPipe3Type()))
                {
                    var rect = new ValleLia.Primitives.RoundedRectangleSolid();
                    rect.SolidType = ValleLia.Primitives.RoundedRectangleSolid.SolidTypeFlag.EndToEnd;
                    // A hidden face gets a straight part of 2 on that side.
                    byte v4 = (IsEdgeHide(0x01, drawingSurface) == true ? ( byte )1 : ( byte )0);
                    rect.HideShapeOfLower = (v4 == 0) ? false : true;
                    if (v4 != 0)
                    {
                        rect.StraightOfLower = 2;
                    }
                    byte v5 = (IsEdgeHide(0x02, drawingSurface) == true ? ( byte )1 : ( byte )0);
                    rect.HideShapeOfUpper = (v5 == 0) ? false : true;
                    if (v5 != 0)
                    {
                        rect.StraightOfUpper = 2;
                    }
                    // The corner rounding is 0.45 of the smaller outside dimension. For example, a
                    // 40 outside dimension gives 18.
                    double round0 = sItem.Size.MinOutsideSize * 0.45;
                    rect.RoundOfLower = round0;
                    rect.RoundOfUpper = round0;
                    // The lower face sits at end 1 and faces back along its vector. The upper face
                    // sits at end 2 and faces along its vector.
                    rect.ShapeOfLower.Center = sItem.Point;
                    var nor = -sItem.Vector;
                    rect.ShapeOfLower.Normal = nor;
                    rect.ShapeOfUpper.Center = oItem.Point;
                    rect.ShapeOfUpper.Normal = oItem.Vector;
                    var temp = Normal;
                    // Width and height are swapped depending on which axis of item 1 lines up with
                    // the bend normal. The profile vectors are then flipped to point toward the
                    // arc centre.
                    if(System.Math.Abs(temp.ComponentsOfVector(sItem.Normal)) >= System.Math.Abs(temp.ComponentsOfVector(( sItem.YVector ))))
                    {
                        rect.ShapeOfLower.Width = sItem.Size.Width;
                        rect.ShapeOfLower.Height = sItem.Size.Height;
                        rect.ShapeOfUpper.Width = oItem.Size.Width;
                        rect.ShapeOfUpper.Height = oItem.Size.Height;
                        rect.ShapeOfLower.Vector = sItem.YVector;
                        rect.ShapeOfUpper.Vector = oItem.YVector;
                    }
                    else
                    {
                        rect.ShapeOfLower.Width = sItem.Size.Height;
                        rect.ShapeOfLower.Height = sItem.Size.Width;
                        rect.ShapeOfUpper.Width = oItem.Size.Height;
                        rect.ShapeOfUpper.Height = oItem.Size.Width;
                        rect.ShapeOfLower.Vector = sItem.Normal;
                        rect.ShapeOfUpper.Vector = oItem.Normal;
                    }
                    var point = bendArc.Middle;
                    ValleLia.Math.Point v = bendArc.Center - point;
                    var unitVector = v.UnitVector();
                    if (unitVector.ComponentsOfVector(( rect.ShapeOfLower.Vector )) < 0)
                    {
                        ValleLia.Math.Point vector = -rect.ShapeOfLower.Vector;
                        rect.ShapeOfLower.Vector = vector;
                    }
                    if (unitVector.ComponentsOfVector(( rect.ShapeOfUpper.Vector )) < 0)
                    {
                        ValleLia.Math.Point vector = -rect.ShapeOfUpper.Vector;
                        rect.ShapeOfUpper.Vector = vector;
                    }
                    rect.HL_NoneCrossLineMesh = true;
                    primitives.Add("roundedRectangleSolid", rect);
                    // Up/down marks are not drawn for block references, viewports or fragments.
                    if (drawingSurface != null && drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.BlockReference && drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.Viewport && drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.Fragment)
                    {
                        var arc = BendArc;
                        var normal = Normal;
                        var basePoint = BasePoint;
                        // The refrigerant up/down marks use the same arc, normal and base point as
                        // the body.
                        GetPrimitivesElbow_AddUpDownRefrigerantPrimitives(primitives, drawingSurface, items, basePoint, normal, arc, rect);
                    }
                }
                else
                {
                    double insulationThickness = GetNearRouteInsulationThickness(faceEnt);
                    {
                        // Example: an outer diameter of 60 with 20 insulation gives a tube radius
                        // of 50.
                        double v = OutDiameter * 0.5f;
                        var cylinderBend = new ValleLia.Primitives.CylinderBend();
                        cylinderBend.ShapeOfLower.Normal = Vector;
                        cylinderBend.ShapeOfLower.Vector = -YVector;
                        cylinderBend.Theta = bendArc.SweepAngle;
                        cylinderBend.ShapeOfLower.Center = sItem.Point;
                        cylinderBend.ShapeOfLower.Radius = v + insulationThickness;
                        // The tube follows the bend arc's radius.
                        cylinderBend.Deflection = bendArc.Radius;
                        // IsEdgeHide decides for each end face whether it is hidden.
                        cylinderBend.HideShapeOfLower = IsEdgeHide(0x01, drawingSurface);
                        cylinderBend.HideShapeOfUpper = IsEdgeHide(0x02, drawingSurface);
                        cylinderBend.HL_NoneCrossLineMesh = true;
                        primitives.Add("cylinderBend", cylinderBend);
                        if (drawingSurface != null && drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.BlockReference && drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.Viewport && drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.Fragment)
                        {
                            var arc = BendArc;
                            var normal = Normal;
                            var basePoint = BasePoint;
                            GetPrimitivesElbow_AddUpDownPipePrimitives(primitives, drawingSurface, items, basePoint, normal, arc, cylinderBend);
                        }
                    }
                }
                // The centre line arc is drawn only on layout, drawing and viewport surfaces.
                if (drawingSurface.Type == ValleLia.Drawing.DrawingSurfaceType.Layout || drawingSurface.Type == ValleLia.Drawing.DrawingSurfaceType.Drawing || drawingSurface.Type == ValleLia.Drawing.DrawingSurfaceType.Viewport)
                {
                    var primitive3 = new ValleLia.Primitives.Arc();
                    primitive3.Shape = bendArc;
                    // The pen width, pattern and colour come from the database's centre-line
                    // style.
                    primitive3.PenWidth = Database.PipeCenterLine.PenWidth;
                    primitive3.PenPattern = Database.PipeCenterLine.PenPattern;
                    primitive3.PenColor = Database.PipeCenterLine.PenColor;
                    SetRouteCenterLineHLAttribute(primitive3);
                    primitives.Add("centerarc", primitive3);
                }
            }
            else
            {
                // A bend that is hidden in this viewport's single line draws only a dummy point.
                if (get_SingleHide(drawingSurface.ViewportID) == true)
                {
                    GC.KeepAlive(this);
                    return GetPrimitivesDummyPoint();
                }
                // End vectors in view coordinates, used for the slope test.
                ValleLia.Math.Point sVector = sItem.Vector * drawingSurface.TransformMatrix;
                ValleLia.Math.Point oVector = oItem.Vector * drawingSurface.TransformMatrix;
                int sUpDown = 0;
                int oUpDown = 0;
                // The view's up axis expressed in model space.
                ValleLia.Math.Point upVector = ValleLia.Math.Point.ZVector * drawingSurface.TransformReverseMatrix;
                if (SingleLineSetting.FlexUpDnMarkDisplay == true && IsNearRouteRefrigerantPipe(faceEnt) == true)
                {
                    var normal = Normal;
                    // Up/down markers are only needed when the bend plane is vertical on screen.
                    // An end steeper than the parts-setting angle is marked as up (1) or down
                    // (-1).
                    if (normal.IsVertical(upVector) == true)
                    {
                        // Example: a view vector of (0, 1, 1) has a slope of atan(1) = 45°, so it
                        // is marked when 45 exceeds the parts-setting angle.
                        var div = ( sVector.Z / sVector.LengthXY() );
                        if (ValleLia.Math.Angle.ToDegree(System.Math.Abs(System.Math.Atan(div))) > ValleLia.Math.Calc.PartsSettingAngle)
                        {
                            if (sVector.Z < 0)
                            {
                                sUpDown = -1;
                            }
                            else
                            {
                                sUpDown = 1;
                            }
                        }
                        var div2 = ( oVector.Z / oVector.LengthXY() );
                        if (ValleLia.Math.Angle.ToDegree(System.Math.Abs(System.Math.Atan(div2))) > ValleLia.Math.Calc.PartsSettingAngle)
                        {
                            if (oVector.Z < 0)
                            {
                                oUpDown = -1;
                            }
                            else
                            {
                                oUpDown = 1;
                            }
                        }
                    }
                }
                // Both vectors are flattened to the view plane and then turned back into model
                // space.
                sVector = sVector.UnitVectorXY() * drawingSurface.TransformReverseMatrix;
                oVector = oVector.UnitVectorXY() * drawingSurface.TransformReverseMatrix;
                ValleLia.Entities.FacilityItems.ChainedItem otherListItem = null;
                bool normalMark = false;
                bool bMark = false;
                // An end parallel to the view axis is seen end-on. Pointing toward the viewer
                // gives the up circle (normalMark); pointing away gives the down mark (bMark).
                if (sItem.Vector.IsParallel(upVector) == true)
                {
                    otherListItem = oItem;
                    if (sItem.Vector.ComponentsOfVector(upVector) > 0.0f)
                    {
                        // The up circle is drawn only when IsSingleEdgeSymbol agrees.
                        if (IsSingleEdgeSymbol(sItem, drawingSurface, ref info) == true)
                        {
                            normalMark = true;
                        }
                    }
                    else
                    {
                        bMark = true;
                    }
                }
                if (oItem.Vector.IsParallel(upVector) == true)
                {
                    otherListItem = sItem;
                    if (oItem.Vector.ComponentsOfVector(upVector) > 0.0f)
                    {
                        if (IsSingleEdgeSymbol(oItem, drawingSurface, ref info) == true)
                        {
                            normalMark = true;
                        }
                    }
                    else
                    {
                        bMark = true;
                    }
                }
                // Whether the route is flexible changes how each case below is drawn.
                bool isFlexible = (IsNearRouteFlexibleDuct(faceEnt) == true);
                if (otherListItem == null)
                {
                    var singleArc = BendArc;
                    bool drawMark = true;
                    // Flexible ducts with a zero single radius draw only a dummy point. With a
                    // non-zero radius, they draw the flexible single line or a bezier instead of
                    // the arc mark.
                    if (ValleLia.Math.Calc.IsNearZero(SingleBendRadius) == true)
                    {
                        if(isFlexible == true)
                        {
                            primitives.Add("point", GetDummyPointPrimitive(PartsAlignmentInfo.Point));
                            drawMark = false;
                        }
                    }
                    else if(isFlexible == true)
                    {
                        drawMark = false;
                        // When the node has a single-line entity, that entity draws the flexible
                        // line and replaces the primitives.
                        if(info != null && 0 < info.SingleIDCount)
                        {
                            var se = FindEntity(info.get_SingleID(0)) as SingleLine;
                            if(se != null)
                            {
                                bool isCreateSinglePipeEdge = true;
                                primitives = se.GetPrimitivesSingleLineFlexible(ID, (List<LineArea>)null, drawingSurface, clipCheck, ref isCreateSinglePipeEdge);
                            }
                        }
                        else
                        {
                            var flexArc = singleArc;
                            flexArc.Radius = SingleBendRadius;
                            flexArc = ValleLia.Math.Arc.GetArc(singleArc, flexArc.GetHalfAngleTanLength());
                            // flexStart is kept in model space before the arc is moved into view
                            // space.
                            var flexStart = flexArc.S;
                            flexArc.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                            var flexLine = flexArc.E - flexArc.S;
                            var sizeVector = flexLine.UnitVectorXY() * drawingSurface.TransformReverseMatrix;
                            var crossVector = ValleLia.Math.Point.Cross(sizeVector, upVector);
                            var depthVector = crossVector.UnitVector();
                            ValleLia.Math.Point flexEnd = flexArc.E;
                            ValleLia.Math.Point flexStartOnView = flexArc.S;
                            // The wave length is the plan distance between the two arc ends in
                            // view space.
                            var flexLength = flexStartOnView.DistanceXY(flexEnd);
                            primitives.Add("bezier", GetPrimitivesFlexibleDuctSingleLine(flexStart, flexLength, sizeVector, depthVector, drawingSurface));
                        }
                    }
                    if (drawMark == true)
                    {
                        // Mark sizes are scaled by the interpolater. A scale that hides marks
                        // gives a dummy point instead.
                        double singleSizeScale = GetMarkInterpolater(drawingSurface, ref pipeContainer, ref info);
                        if (IsHideMarkScale(drawingSurface, singleSizeScale) == true)
                        {
                            return GetPrimitivesDummyPoint();
                        }
                        // The trim distance for sloped ends is 0.8 of the single length.
                        double singleLength = GetSingleLength(0.8, drawingSurface) * singleSizeScale;
                        // bendSize is the arm length of the symbol arc.
                        double bendSize = GetSingleLength((short)1, drawingSurface, true) * singleSizeScale;
                        ValleLia.Math.Arc markArc = ValleLia.Math.Arc.GetArc(singleArc, bendSize);
                        var arc = new ValleLia.Primitives.Arc();
                        arc.Shape.Center = markArc.Center;
                        arc.Shape.StartAngle = markArc.StartAngle;
                        arc.Shape.SweepAngle = markArc.SweepAngle;
                        arc.Shape.Normal = markArc.Normal;
                        arc.Shape.Vector = markArc.Vector;
                        arc.Shape.Radius = markArc.Radius;
                        ValleLia.Math.Point arcStart = arc.Shape.S;
                        ValleLia.Math.Point arcEnd = arc.Shape.E;
                        // An up-sloping end has its arc trimmed back by the mark length, projected
                        // onto the view, so that the barb fits.
                        if (sUpDown == 1)
                        {
                            var sViewVector = sItem.Vector * drawingSurface.TransformMatrix;
                            var sCross = ValleLia.Math.Point.Cross(sViewVector, ValleLia.Math.Point.ZVector);
                            var sSide = ValleLia.Math.Point.Cross(sViewVector, sCross);
                            sViewVector = sSide.UnitVector();
                            // Dividing by 1 / LengthXY is the same as multiplying by LengthXY,
                            // which shortens the trim in plan.
                            double singleLengthZ = singleLength / ( 1.0 / sViewVector.LengthXY() );
                            var cuttingPlane = new ValleLia.Math.Plane();
                            cuttingPlane.Point = arcStart - sVector * singleLengthZ;
                            cuttingPlane.Normal = sVector;
                            var crossPoints = arc.Shape.GetCrossPoint(cuttingPlane);
                            if (0 < crossPoints.Count)
                            {
                                ValleLia.Math.Point cross = crossPoints[0];
                                double angle = arc.Shape.GetAngle(cross);
                                // The arc now starts at the crossing and keeps its old end angle.
                                arc.Shape.SweepAngle = arc.Shape.StartAngle + arc.Shape.SweepAngle - angle;
                                arc.Shape.StartAngle = angle;
                            }
                        }
                        if (oUpDown == 1)
                        {
                            var oViewVector = oItem.Vector * drawingSurface.TransformMatrix;
                            var oCross = ValleLia.Math.Point.Cross(oViewVector, ValleLia.Math.Point.ZVector);
                            var oSide = ValleLia.Math.Point.Cross(oViewVector, oCross);
                            oViewVector = oSide.UnitVector();
                            double singleLengthZ = singleLength / ( 1.0 / oViewVector.LengthXY() );
                            var cuttingPlane = new ValleLia.Math.Plane();
                            cuttingPlane.Point = arcEnd - oVector * singleLengthZ;
                            cuttingPlane.Normal = oVector;
                            var crossPoints = arc.Shape.GetCrossPoint(cuttingPlane);
                            if (0 < crossPoints.Count)
                            {
                                ValleLia.Math.Point cross = crossPoints[0];
                                double angle = arc.Shape.GetAngle(cross);
                                // The arc now ends at the crossing.
                                arc.Shape.SweepAngle = angle - arc.Shape.StartAngle;
                            }
                        }
                        primitives.Add("arc", arc);
                        // Each barb reaches 0.6 of the single length to each side.
                        double barbSize = GetSingleLength(0.6, drawingSurface) * singleSizeScale;
                        int upDown = sUpDown;
                        var barbVector = sVector;
                        var barbEnd = arcStart;
                        // Two passes: the first uses end 1's slope and arc start, the second end
                        // 2's slope and arc end.
                        for (int i = 0; i < 2; i = i + 1)
                        {
                            if (upDown != 0)
                            {
                                var barbCross = ValleLia.Math.Point.Cross(upVector, barbVector);
                                var unitVector2 = barbCross.UnitVector();
                                var line = new ValleLia.Primitives.Line();
                                line.Shape.S = barbEnd + unitVector2 * barbSize;
                                line.Shape.E = barbEnd - unitVector2 * barbSize;
                                // The keys Barb2_Chained0 and Barb2_Chained1 keep the two barbs
                                // apart.
                                primitives.Add("Barb2_Chained" + i, line);
                            }
                            upDown = oUpDown;
                            barbVector = oVector;
                            barbEnd = arcEnd;
                        }
                    }
                }
                else if (bMark == true)
                {
                    double takingInLogmark_A_Interpolater4 = GetMarkInterpolater(drawingSurface, ref pipeContainer, ref info);
                    if (IsHideMarkScale(drawingSurface, takingInLogmark_A_Interpolater4) == true)
                    {
                        return GetPrimitivesDummyPoint();
                    }
                    // Half the vertical pipe's single size, divided by the scale and multiplied by
                    // the interpolater.
                    double halfPipeSize = GetVerticalPipeSingleSize(drawingSurface) * 0.5f;
                    double singleSize = halfPipeSize / drawingSurface.TransformScale * takingInLogmark_A_Interpolater4;
                    var upArc = GetPrimitiveDnArc(drawingSurface, otherListItem, takingInLogmark_A_Interpolater4);
                    if (SingleRadiusMode == false)
                    {
                        // Outside single mode, the down arc takes that half size as its radius.
                        upArc.Shape.Radius = singleSize;
                    }
                    bool drawLine = true;
                    if (ValleLia.Math.Calc.IsNearZero(SingleBendRadius) == true)
                    {
                        if(isFlexible == true)
                        {
                            primitives.Add("FPipe_1", upArc);
                            drawLine = false;
                        }
                    }
                    else if(isFlexible == true)
                    {
                        drawLine = false;
                        // Reads info without a null check, unlike the branch at 3312.
                        var se = FindEntity(info.get_SingleID(0)) as SingleLine;
                        if(se != null)
                        {
                            bool isCreateSinglePipeEdge = true;
                            primitives = se.GetPrimitivesSingleLineFlexible(ID, (List<LineArea>)null, drawingSurface, clipCheck, ref isCreateSinglePipeEdge);
                        }
                        if(primitives != null)
                        {
                            primitives.Add("FPipe_1", upArc);
                        }
                    }
                    if (drawLine == true)
                    {
                        var takingInLogmark_Line = new ValleLia.Primitives.Line();
                        double bendSize = GetSingleLength((short)1, drawingSurface, true) * takingInLogmark_A_Interpolater4;
                        double trimOffset = 0.0f;
                        // Trimming applies only when both ends are sloped.
                        if (sUpDown != 0 && oUpDown != 0)
                        {
                            var otherViewVector = otherListItem.Vector * drawingSurface.TransformMatrix;
                            var otherCross = ValleLia.Math.Point.Cross(otherViewVector, ValleLia.Math.Point.ZVector);
                            var upOtherNormal = ValleLia.Math.Point.Cross(otherViewVector, otherCross);
                            upOtherNormal = upOtherNormal.UnitVector();
                            double xyFactor = 1.0 / upOtherNormal.LengthXY();
                            double trimRadius;
                            if (SingleRadiusMode == true)
                            {
                                trimRadius = GetSingleLength(0.8, drawingSurface) * takingInLogmark_A_Interpolater4 / xyFactor;
                            }
                            else
                            {
                                trimRadius = singleSize / xyFactor;
                            }
                            // Example: an other-end view vector with a LengthXY of 0.5 doubles the
                            // trim radius.
                            trimOffset = 1.0 / otherViewVector.LengthXY() * trimRadius;
                        }
                        // The leader line is drawn only when the trim offset leaves part of the
                        // bend length.
                        if (trimOffset < bendSize)
                        {
                            takingInLogmark_Line.Shape.S = PartsAlignmentInfo.Point;
                            // The line starts at the alignment point and runs along the other end
                            // for bendSize less the trim.
                            ValleLia.Math.Point lineVector = otherListItem.Vector * ( bendSize - trimOffset );
                            takingInLogmark_Line.Shape.E = PartsAlignmentInfo.Point + lineVector;
                            primitives.Add("line", takingInLogmark_Line);
                        }
                        if (sUpDown != 0 && oUpDown != 0 && IsHideBarb(drawingSurface.TransformScale) == false)
                        {
                            var trimCenter = PartsAlignmentInfo.Point + otherListItem.Vector * bendSize;
                            TrimArcforCircle(upArc.Shape, trimCenter, otherListItem.Vector, ref upArc.Shape.StartAngle, ref upArc.Shape.SweepAngle);
                        }
                        primitives.Add("FPipe_1", upArc);
                        if (sUpDown != 0 && oUpDown != 0)
                        {
                            double barbSize = GetSingleLength(0.6, drawingSurface) * takingInLogmark_A_Interpolater4;
                            var end2 = PartsAlignmentInfo.Point + otherListItem.Vector * bendSize;
                            ValleLia.Math.Point right = ValleLia.Math.Point.Cross(upVector, otherListItem.Vector);
                            var unitVector2 = right.UnitVector();
                            var line = new ValleLia.Primitives.Line();
                            line.Shape.S = end2 + unitVector2 * barbSize;
                            line.Shape.E = end2 - unitVector2 * barbSize;
                            // One barb crosses the other end at the far end of the line.
                            primitives.Add("Barb_Chained1", line);
                        }
                    }
                }
                else
                {
                    double scaleInterpolater = GetMarkInterpolater(drawingSurface, ref pipeContainer, ref info);
                    if (IsHideMarkScale(drawingSurface, scaleInterpolater) == true)
                    {
                        return GetPrimitivesDummyPoint();
                    }
                    // The offset is applied to the whole symbol at the end of this branch.
                    ValleLia.Math.Point pointS = GetVerticalSymbolOffsetVector(drawingSurface, pipeContainer, info, scaleInterpolater);
                    bool drawUpLine = true;
                    if (ValleLia.Math.Calc.IsNearZero(SingleBendRadius) == true)
                    {
                        if(isFlexible == true)
                        {
                            drawUpLine = false;
                            if(normalMark == true)
                            {
                                primitives.Add("FPipe_1", GetPrimitiveUpCircle(drawingSurface, otherListItem, scaleInterpolater));
                            }
                            else
                            {
                                primitives.Add("point", GetDummyPointPrimitive(PartsAlignmentInfo.Point));
                            }
                        }
                    }
                    else if(isFlexible == true)
                    {
                        drawUpLine = false;
                        var so = FindEntity(info.get_SingleID(0)) as SingleLine;
                        if(so != null)
                        {
                            bool isCreateSinglePipeEdge = true;
                            primitives = so.GetPrimitivesSingleLineFlexible(ID, (List<LineArea>)null, drawingSurface, clipCheck, ref isCreateSinglePipeEdge);
                        }
                        if(normalMark == true)
                        {
                            primitives.Add("FPipe_1", GetPrimitiveUpCircle(drawingSurface, otherListItem, scaleInterpolater));
                        }
                    }
                    if (drawUpLine == true)
                    {
                        var takingInLogmark_Line = new ValleLia.Primitives.Line();
                        var eVector = otherListItem.Vector * drawingSurface.TransformMatrix;
                        double bendLength = GetSingleLength((short)1, drawingSurface, true) * scaleInterpolater;
                        var bendVSize = GetSingleLength(0.8, drawingSurface) * scaleInterpolater;
                        // The start offset grows as the other end's view vector becomes steeper.
                        double startOffset = 1.0 / eVector.LengthXY() * bendVSize;
                        if (SingleRadiusMode == false)
                        {
                            var halfSizeV = GetVerticalPipeSingleSize(drawingSurface) * 0.5f;
                            double singleSizeV = halfSizeV / drawingSurface.TransformScale * scaleInterpolater;
                            startOffset = 1.0 / eVector.LengthXY() * singleSizeV;
                        }
                        if (startOffset < bendLength)
                        {
                            var sV = otherListItem.Vector * startOffset;
                            sV = PartsAlignmentInfo.Point + sV;
                            takingInLogmark_Line.Shape.S = sV;
                            var eV = otherListItem.Vector * bendLength;
                            eV = PartsAlignmentInfo.Point + eV;
                            takingInLogmark_Line.Shape.E = eV;
                            primitives.Add("line", takingInLogmark_Line);
                        }
                        if (sUpDown != 0 && oUpDown != 0)
                        {
                            double takingInLogmark_C_Size1 = GetSingleLength(0.6, drawingSurface) * scaleInterpolater;
                            var endV = otherListItem.Vector * bendLength;
                            endV = PartsAlignmentInfo.Point + endV;
                            var sideCross = ValleLia.Math.Point.Cross(upVector, otherListItem.Vector);
                            ValleLia.Math.Point side = sideCross.UnitVector();
                            var line = new ValleLia.Primitives.Line();
                            line.Shape.S = endV + side * takingInLogmark_C_Size1;
                            line.Shape.E = endV - side * takingInLogmark_C_Size1;
                            primitives.Add("Barb_Chained1", line);
                        }
                        if (normalMark == true)
                        {
                            primitives.Add("FPipe_1", GetPrimitiveUpCircle(drawingSurface, otherListItem, scaleInterpolater));
                        }
                        else if (primitives != null && primitives.Count == 0)
                        {
                            // An empty result still gets a dummy point.
                            primitives.Add("point", GetDummyPointPrimitive(PartsAlignmentInfo.Point));
                        }
                    }
                    if (pointS.IsEmpty() == false)
                    {
                        // The finished symbol is shifted by pointS.
                        primitives.Move(pointS);
                    }
                }
            }
            // In single mode, the symbol is corrected for vertical pipes after all marks are
            // placed.
            if (SingleRadiusMode == true && canSingleDepiction(drawingSurface))
            {
                CorrectSymbolByVerticalPipe(primitives, drawingSurface, false);
            }
            ValleLia.Math.Point point4 = BasePoint;
            // Adds a dummy point at the base point to every result.
            primitives.Add("BaseDummyPoint", GetDummyPointPrimitive(point4));
            GC.KeepAlive(this);
            return primitives;
        }
        GC.KeepAlive(this);
        // Missing or parallel ends return null, and GetPrimitives then draws the question mark.
        return null; }
        /// <summary>
        /// Three bands of drawing scale select the wave pitch and depth, which are then divided by
        /// the scale. A scale of 0 returns false and leaves the outputs unchanged.
        /// </summary>
        protected bool GetFlexibleSingleSize(double scale, ref double length, ref double width)
        {
            if (scale == 0)
            {
                return false;
            }
            else if(scale < 0.006666666666666667)
            {
                // Example: a scale of 0.005 gives a pitch of 160 and a depth of 128. A scale of
                // 0.01 gives 100 and 80, and 0.02 gives 62.5 and 50.
                length = 0.8;
                width = 0.6400000000000001;
            }
            else if(0.013333333333333334 < scale)
            {
                length = 1.25;
                width = 1.0;
            }
            else
            {
                length = 1.0;
                width = 0.8;
            }

            length /= scale;
            width /= scale;
            return true;
        }
        protected ValleLia.Primitives.Primitive GetPrimitivesFlexibleDuctSingleLine(ValleLia.Math.Point s, double length, ValleLia.Math.Point normal, ValleLia.Math.Point vector, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            double pitch0 = default(double);
            double depth = default(double);
            // The pitch and depth come from the drawing scale.
            GetFlexibleSingleSize(drawingSurface.TransformScale, ref pitch0, ref depth);
            var b = new ValleLia.Primitives.Bezier();

            // The wave count is rounded up to even, with at least 2, so the curve ends on the
            // centre line. For example, a length of 7 with a pitch of 1 gives 8 waves of 0.875.
            int pitchCount = (int)(length / pitch0);
            // A line shorter than one pitch still gets one wave, which the even rounding below
            // makes two.
            if (pitchCount == 0)
            {
                pitchCount = 1;
            }
            if (pitchCount % 2 != 0)
            {
                pitchCount += 1;
            }
            // Lines shorter than two thirds of a pitch are drawn straight.
            if (length < pitch0 / 1.5f)
            {
                var l = new ValleLia.Primitives.Line();
                l.Shape.S = s;
                ValleLia.Math.Point p = ( normal * length );
                ValleLia.Math.Point p2 = s + p;
                l.Shape.E = p2;
                l.SetPenPattern(SinglePenPattern);
                GC.KeepAlive(this);
                return l;
            }

            pitch0 = length / pitchCount;
            // The sideways offset of the control points.
            var vz = vector * depth;
            // The control points sit at one third and two thirds of each pitch.
            var hzz = normal * (pitch0 / 3);
            // dz alternates the side for each wave.
            double dz = 1;

            b.Points.Add(s);
            int i = 0;
            if (0 < pitchCount)
            {
                do
                {
                    double v = i;
                    var wo = normal * ( v * pitch0 );
                    var w2 = s + wo + hzz + vz * dz;
                    b.Points.Add(w2);
                    var wo2 = normal * ( v * pitch0 );
                    var w5 = s + wo2 + hzz * 2 + vz * dz;
                    b.Points.Add(w5);
                    ValleLia.Math.Point wd = normal * ( ( i + 1 ) * pitch0 );
                    var wd0 = s + wd;
                    // Each wave ends back on the centre line at the next pitch.
                    b.Points.Add(wd0);
                    dz *= -1;
                    ++i;
                } while (i < pitchCount);
            }
            ValleLia.Math.Point last = normal * length;
            ValleLia.Math.Point last2 = s + last;
            // The end point at the full length closes the curve.
            b.Points.Add(last2);
            b.SetPenPattern(SinglePenPattern);
            GC.KeepAlive(this);
            return b;}
        private static void SetBendUpDownHLAttribute(ValleLia.Primitives.Primitive prim)
        {
            // Every up/down mark primitive gets these same hidden-line flags.
            prim.HL_NoneHiddenLine = false;
            prim.HL_NoneHideMesh = true;
            prim.HL_NoneGapHideMesh = true;
            prim.HL_NoneCrossLineMesh = true;
            prim.HL_NoneHideMeshInEntity = true;
            prim.HL_NoneCrossLineMeshInEntity = true;
            prim.HL_NotHiddenInEntity = true;
            prim.HL_RouteCenterLine = false; }
        /// <summary>
        /// Returns true only when the bend plane is vertical on screen and the two ends head apart
        /// in plan. It yields the mark centre, normal and vector. isVertical is set when either end
        /// is seen end-on.
        /// </summary>
        private static bool GetPrimitivesElbow_GetUpDownVector(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Entities.FacilityItems.ChainedItems items, ValleLia.Math.Point basePoint, ValleLia.Math.Point entityNormal, ValleLia.Math.Arc bendArc, out ValleLia.Math.Point center, out ValleLia.Math.Point normal, out ValleLia.Math.Point vector, out bool isVertical)
        {
            var matrix = ValleLia.Math.Matrix.Identity;
            var matrix2 = ValleLia.Math.Matrix.Identity;
            if (drawingSurface != null)
            {
                // Without a surface, the identity matrices are used.
                matrix = drawingSurface.TransformMatrix;
                matrix2 = drawingSurface.TransformReverseMatrix;
            }
            center = basePoint;
            normal = ValleLia.Math.Point.Empty;
            vector = ValleLia.Math.Point.Empty;
            isVertical = false;
            var listItem2 = items[0x01];
            var listItem = items[0x02];
            // Parallel ends give no mark.
            if (listItem2 != null && listItem != null && !listItem2.Vector.IsParallel(listItem.Vector))
            {
                var point5 = entityNormal * matrix;
                var zVector = ValleLia.Math.Point.ZVector;
                // The bend plane must stand vertical on screen.
                if (point5.IsVertical(zVector))
                {
                    var p = listItem2.Vector * matrix;
                    var p2 = listItem.Vector * matrix;

                    var zVector2 = ValleLia.Math.Point.ZVector;
                    if (!p.IsParallel(zVector2))
                    {
                        var zVector3 = ValleLia.Math.Point.ZVector;
                        if (!p2.IsParallel(zVector3))
                        {
                            var point3 = p2.UnitVectorXY();
                            var point2 = p.UnitVectorXY();
                            // A positive Valvavan of the two plan directions returns false.
                            if (ValleLia.Math.Point.Valvavan(point2, point3) > 0)
                            {
                                return false;
                            }
                            // The end that is steeper in the view becomes pItems.
                            bool v = ( System.Math.Abs(p.Z) < System.Math.Abs(p2.Z) );
                            var pItems = listItem2;
                            var oItems = listItem;
                            if (v == true)
                            {
                                pItems = listItem;
                                oItems = listItem2;
                            }
                            normal = pItems.Vector;
                            var crossVector = ValleLia.Math.Point.Cross(pItems.Vector, oItems.Vector);
                            vector = crossVector.UnitVector();
                            var matrix3 = pItems.Vector * matrix;
                            // normal is flipped when the steeper end points toward the viewer.
                            if (matrix3.Z > 0.0f)
                            {
                                normal.Reverse();
                            }
                            ValleLia.Math.Matrix matrix4;
                            // The arc and the base point are moved into the arc's plane to find
                            // the crossing.
                            matrix4 = ValleLia.Math.Matrix.ToPlane(bendArc.Normal, bendArc.Vector);
                            bendArc.op_MultiplicationAssignment(matrix4);
                            var basePoint2 = basePoint * matrix4;
                            var right = ValleLia.Math.Point.ZVector * matrix2;
                            var right2 = right * matrix4;
                            var end = basePoint2 + right2;
                            // The mark centre moves along the view's up axis to the arc crossing
                            // nearest the base point.
                            var arcCrossPoints = bendArc.GetCrossPointXY(basePoint2, end);

                            // With one crossing the centre moves to it. With two, it moves to the
                            // nearer one.
                            if (arcCrossPoints.Count == 1)
                            {
                                var z = ValleLia.Math.Point.Valvavan(arcCrossPoints[0] - basePoint2, right2);
                                var value2 = right * z;
                                center += value2;
                            }
                            else if(arcCrossPoints.Count == 2)
                            {
                                var z = ValleLia.Math.Point.Valvavan(arcCrossPoints[0] - basePoint2, right2);
                                var z2 = ValleLia.Math.Point.Valvavan(arcCrossPoints[1] - basePoint2, right2);
                                double useValue;
                                if (System.Math.Abs(z) < System.Math.Abs(z2))
                                {
                                    useValue = z;
                                }
                                else
                                {
                                    useValue = z2;
                                }
                                var value2 = right * useValue;
                                center += value2;

                            }
                            return true;
                        }
                    }
                    // An end seen end-on sets isVertical and gives no mark.
                    isVertical = true;
                    return false;
                }
                return false;
            }
            return false;
        }
        public static bool GetPrimitivesElbow_AddUpDownPipePrimitives(ValleLia.Primitives.Primitives primitives, ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Entities.FacilityItems.ChainedItems items, ValleLia.Math.Point basePoint, ValleLia.Math.Point entityNormal, ValleLia.Math.Arc bendArc, ValleLia.Primitives.CylinderBend cylinderBend)
        {
            var matrix = ValleLia.Math.Matrix.Identity;
            var matrix2 = ValleLia.Math.Matrix.Identity;
            if (drawingSurface != null)
            {
                matrix = drawingSurface.TransformMatrix;
                matrix2 = drawingSurface.TransformReverseMatrix;
            }

            // Works only in non-isometric viewports.
            var viewport = drawingSurface as ValleLia.Drawing.Viewport;
            // Isometric views and surfaces that are not viewports get no mark.
            if (viewport == null || viewport.IsIsomeView != false)
            {
                return false;
            }
            var arcByViewport = new ValleLia.Math.Arc();
            if (GetPrimitivesElbow_GetUpDownVector(drawingSurface, items, basePoint, entityNormal, bendArc, out ValleLia.Math.Point centerByViewport, out ValleLia.Math.Point vectorByViewport, out ValleLia.Math.Point vectorByViewportOffset, out bool isVertical) == true)
            {
                arcByViewport.Center = centerByViewport;
                arcByViewport.Normal = vectorByViewport;
                arcByViewport.Vector = vectorByViewportOffset;
                // The mark radius matches the lower face radius, insulation included.
                arcByViewport.Radius = cylinderBend.ShapeOfLower.Radius;
                arcByViewport.StartAngle = 0;
                // Half a circle, starting at angle 0.
                arcByViewport.SweepAngle = 180;
            }
            else
            {
                if (isVertical == true)
                {
                    return false;
                }
                ValleLia.Math.Point viewNormal = entityNormal;
                if (drawingSurface != null)
                {
                    viewNormal *= drawingSurface.TransformMatrix;
                }
                if (viewNormal.IsParallel(ValleLia.Math.Point.ZVector))
                {
                    return false;
                }
                // The fallback uses the circle that the cylinder bend gives at 0.5.
                ValleLia.Math.Circle bendShape = cylinderBend[0.5];
                arcByViewport.Center = bendShape.Center;
                arcByViewport.Normal = bendShape.Normal;
                arcByViewport.Vector = bendShape.Vector;
                arcByViewport.Radius = bendShape.Radius;
                arcByViewport.StartAngle = 180;
                arcByViewport.SweepAngle = 180;
                var shapeNormal = bendShape.Normal * matrix;
                ValleLia.Math.Point upVector = ValleLia.Math.Point.ZVector;
                var sideCross = ValleLia.Math.Point.Cross(upVector, shapeNormal);
                ValleLia.Math.Point sideVector = sideCross.UnitVector();
                upVector *= matrix2;
                sideVector *= matrix2;
                var sidePoint = bendShape.Center + sideVector;
                var startPoint = ValleLia.Math.Plane.Project(bendShape.Center, bendShape.Normal, sidePoint, upVector);
                var sidePoint2 = bendShape.Center - sideVector;
                var endPoint = ValleLia.Math.Plane.Project(bendShape.Center, bendShape.Normal, sidePoint2, upVector);
                // Angles are normalised into the range 0 to 360.
                arcByViewport.StartAngle = ValleLia.Math.Angle.Revise360(bendShape.GetAngle(startPoint));
                double startAngle = arcByViewport.StartAngle;
                arcByViewport.SweepAngle = ValleLia.Math.Angle.Revise360(bendShape.GetAngle(endPoint) - startAngle);
            }
            // When the mark arc faces the screen, it is drawn as a true arc. Otherwise it is drawn
            // as a half ellipse whose X radius is at least 0.4 × the radius.
            if(ValleLia.Math.Point.IsVertical(arcByViewport.Normal * matrix, ValleLia.Math.Point.ZVector) == true)
            {
                var arc = new ValleLia.Primitives.Arc();
                arc.Shape = arcByViewport;
                SetBendUpDownHLAttribute(arc);
                primitives.Add("updownarc", arc);
                return true;
            }
            var point5 = arcByViewport.Middle - arcByViewport.Center;
            var point4 = point5.UnitVector() * matrix;
            // Example: a plan length of 0.25 is raised to 0.4, so a radius of 50 gives an X radius
            // of 20.
            var dA_Y_Num_ViewportOffsetInterpolater = point4.LengthXY();
            if(dA_Y_Num_ViewportOffsetInterpolater < 0.4)
            {
                dA_Y_Num_ViewportOffsetInterpolater = 0.4;
            }
            var ellArcByViewport = new ValleLia.Math.EllipseArc();
            // The ellipse centre is lifted along the view's Z axis by the radius.
            var point = ValleLia.Math.Point.ZVector * matrix2 * arcByViewport.Radius;
            point = arcByViewport.Center + point;
            ellArcByViewport.Center = point;
            point = ValleLia.Math.Point.ZVector * matrix2;
            ellArcByViewport.Normal = point;
            point = point4.UnitVectorXY() * matrix2;
            ellArcByViewport.Vector = point;
            var radius = arcByViewport.Radius;
            ellArcByViewport.XRadius = dA_Y_Num_ViewportOffsetInterpolater * radius;
            ellArcByViewport.YRadius = radius;
            ellArcByViewport.StartAngle = -90;
            ellArcByViewport.SweepAngle = 180;
            var ellPipeArc = new ValleLia.Primitives.EllipseArc();
            ellPipeArc.Shape = ellArcByViewport;
            SetBendUpDownHLAttribute(ellPipeArc);
            primitives.Add("updownarc", ellPipeArc);
            return true;
        }

        /// <summary>
        /// Draws two rounded corners and a side line of the refrigerant profile where the bend
        /// turns up or down. Corner radius and size follow the lower face.
        /// </summary>
        public static bool GetPrimitivesElbow_AddUpDownRefrigerantPrimitives(ValleLia.Primitives.Primitives primitives, ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Entities.FacilityItems.ChainedItems items, ValleLia.Math.Point basePoint, ValleLia.Math.Point entityNormal, ValleLia.Math.Arc bendArc, ValleLia.Primitives.RoundedRectangleSolid roundedRectangleSolid)
        {
            var listItem = items[0x01];
            bool result = false;
            if (GetPrimitivesElbow_GetUpDownVector(drawingSurface, items, basePoint, entityNormal, bendArc, out ValleLia.Math.Point center, out ValleLia.Math.Point normal, out ValleLia.Math.Point vector, out bool isVertical) == true)
            {
                var rV = ValleLia.Math.Point.Cross(normal, vector);
                var rH = rV.UnitVector();
                // Example: a minimum outside size of 40 gives a corner radius of 18.
                double round0 = listItem.Size.MinOutsideSize * 0.45;
                ValleLia.Math.Arc a = default(ValleLia.Math.Arc);
                // Example: a width of 80 gives a sideways offset of 40 - 18 = 22, and a height of
                // 40 gives 20 - 18 = 2.
                var roundL = rH * (roundedRectangleSolid.ShapeOfLower.Width * 0.5 - round0);
                var roundV = vector * (roundedRectangleSolid.ShapeOfLower.Height * 0.5 - round0);
                var p = center + roundV + roundL;
                a.Center = p;
                a.Normal = normal;
                a.Vector = vector;
                a.Radius = round0;
                a.StartAngle = 0;
                // The first corner is a quarter arc from 0 to 90.
                a.SweepAngle = 90;
                var p1 = new ValleLia.Primitives.Arc();
                p1.Shape = a;
                SetBendUpDownHLAttribute(p1);
                primitives.Add("updownarc1", p1);
                var v2 = (roundedRectangleSolid.ShapeOfLower.Width * 0.5 - round0);
                var v4 = (roundedRectangleSolid.ShapeOfLower.Height * 0.5 - round0);
                var v1 = rH * v2;
                var v3 = vector * v4;
                var v5 = center - v3 + v1;
                var leftUp = new ValleLia.Math.Arc();
                leftUp.Center = v5;
                leftUp.Normal = normal;
                leftUp.Vector = vector;
                leftUp.Radius = round0;
                leftUp.StartAngle = 90;
                // The second corner is a quarter arc from 90 to 180.
                leftUp.SweepAngle = 90;
                var arc3 = new ValleLia.Primitives.Arc();
                arc3.Shape = leftUp;
                SetBendUpDownHLAttribute(arc3);
                primitives.Add("updownarc2", arc3);

                var arc4  = new ValleLia.Math.Line();
                // The side line runs at the full half width, between the two corner heights.
                var arc2 = rH * roundedRectangleSolid.ShapeOfLower.Width * 0.5;
                var arc1 = vector * (roundedRectangleSolid.ShapeOfLower.Height * 0.5 - round0);
                ValleLia.Math.Point sUp = center + arc1 + arc2;
                arc4.S = sUp;
                var v10 = rH * roundedRectangleSolid.ShapeOfLower.Width * 0.5;
                var v9 = vector * (roundedRectangleSolid.ShapeOfLower.Height * 0.5 - round0);
                var v8 = center - v9 + v10;
                arc4.E = v8;
                var line2 = new ValleLia.Primitives.Line();
                line2.Shape = arc4;
                SetBendUpDownHLAttribute(line2);
                primitives.Add("updownline", line2);
                result = true;
            }
            return result;
        }

        public virtual void ModifyRadiusOfBend(ModifyRadiusOfBendArg arg)
        {
            // The drag distance is turned into a radius proportional to the distance from the base
            // point to the arc middle. For example, a distance of 100 dragged by 20 scales the
            // radius by 1.2. It also turns single mode off.
            if (arg.Name == "BendRadius")
            {
                // The arc middle and BasePoint measure the current reach.
                var mid = BendArc.Middle;
                var bp = BasePoint;
                var oldLength = bp.Distance(mid);
                var newLength = arg.Value + oldLength;
                // Example: a reach of 100 dragged by 20 gives a new reach of 120, so a radius of
                // 200 becomes 240 before SetBendRadius clamps it.
                SetBendRadius((BendRadius * newLength) / oldLength);
                // The setter takes a Backup only if the mode was on.
                SingleRadiusMode = false;
            } else if (arg.Name == "SingleBendRadius")
            {
                ValleLia.Math.Arc singleArc = BendArc;
                singleArc.Radius = SingleBendRadius;
                // Rebuilds the single arc in the same way as CreateTrackers, to find its middle.
                singleArc = ValleLia.Math.Arc.GetArc(BendArc, singleArc.GetHalfAngleTanLength());
                var singleMid = singleArc.Middle;
                var bp = BasePoint;
                var oldLength = bp.Distance(singleMid);
                var newLength = arg.Value + oldLength;
                SetSingleBendRadius((SingleBendRadius * newLength) / oldLength);
            } else if (arg.Name == "BendRadius_Radius")
            {
                // The _Radius names pass the radius value itself.
                SetBendRadius(arg.Value);
                SingleRadiusMode = false;
            } else if (arg.Name == "SingleBendRadius_Radius")
            {
                SetSingleBendRadius(arg.Value);
            }
            // The container is rebuilt so that the neighbouring routes take up the new arm length.
            if (ContainerID != 0)
            {
                var container = FindEntity(ContainerID) as Container;
                if (container != null)
                {
                    ValleLia.Databases.DbEntities entities = new ValleLia.Databases.DbEntities();
                    entities.Add(this);
                    // RemakeSize rebuilds the container for this bend.
                    container.ReplaceContainer(entities, ContainerNode.WorkFlag.RemakeSize);
                }
            }
            GC.KeepAlive(this);}}
}
