/*
 * Fills a pipe-type CEQItem from IFC property sets whose names all start with PsetBEBridge_Hedder.
 * PsetBEBridge_PipeCommon is the entry point. It first reads the common set: material codes,
 * sizes, connection codes, mass, use and water volume. It then branches on the first letter of the
 * large material code to read type-specific sets and adjust the facility's vectors, and finally
 * appends EtcElement dimensions. The other two methods are helpers called only from the "A"
 * branch, FlexibleSegment before PipeOpening, and ceqImportFile.PsetVersion gates the fields added
 * in version 2.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using IfcPropertySetValue = ValleLia.Entities.IfcPropertySetValue;

namespace ValleLia.Commands.IFCdirect
{
    partial class Import
    {
        #region "Utility"
        /// <summary>
        /// Returns false when the PipeCommon set is missing, when any of the three material codes
        /// is empty, when the large code is not three characters long, or when an "A" item without
        /// flexible points lacks usable connect points. Values assigned before such a return stay
        /// on the item. Otherwise it returns true, whatever the optional sets held.
        /// </summary>
        private bool PsetBEBridge_PipeCommon(IfcPropertySets psets, CEQItem item)
        {
            string value;
            var valuePipeCommon = $"{PsetBEBridge_Hedder}" + "PipeCommon";
            if (!psets.TryGetValue(valuePipeCommon, out var pset))
            {
                return false;
            }
            value = pset.GetString("large_material_code", "");
            // The large code must be exactly three characters: the first becomes the type letter
            // BECodeT, which later picks the branch, and the remaining two are parsed as the
            // number BECodeL.
            if (string.IsNullOrEmpty(value) || value.Length != 3) { return false; }
            item.BECodeT = value.Substring(0, 1);
            item.BECodeL = StringConvert.ToInt32(value.Substring(1));
            value = pset.GetString("middle_material_code", "");
            if (string.IsNullOrEmpty(value)) { return false; }
            item.BECodeM = StringConvert.ToInt32(value);
            value = pset.GetString("small_material_code", "");
            if (string.IsNullOrEmpty(value)) { return false; }
            item.BECodeS = StringConvert.ToInt32(value);
            // Rebuilds the full code with zero-padded numbers; large "A06", middle "15" and small
            // "1" give T "A", L 6, M 15, S 1 and BECode "A061501".
            item.BECode = "" + item.BECodeT + item.BECodeL.ToString("00") + item.BECodeM.ToString("00") + item.BECodeS.ToString("00");
            // A small code of 0 marks the item as other, which makes PsetBEBridge_FlexibleSegment
            // return without doing anything.
            item.IsOther = (item.BECodeS == 0);
            item.Pipe.Maker = pset.GetString("maker", "");
            item.Pipe.PipeNo = pset.GetString("parts_number", "");
            // Reads up to four nominal sizes. Each non-empty, non-"0" value adds one entry to each
            // of Size1, Size2 and Size3, so the three lists stay the same length here. A value
            // "50,40" adds 50, 40 and 0, and fields past the third are ignored.
            for (var i = 1; i <= 4; i++)
            {
                var defaultValue = "";
                value = pset.GetString("nominal_outer_size_" + i, defaultValue);
                if (!string.IsNullOrEmpty(value) && value != "0")
                {
                    var values = value.Split(',');
                    item.Pipe.Size1.Add(StringConvert.ToDouble(values[0]));
                    item.Pipe.Size2.Add(values.Length < 2 ? 0 : StringConvert.ToDouble(values[1]));
                    item.Pipe.Size3.Add(values.Length < 3 ? 0 : StringConvert.ToDouble(values[2]));
                }
            }
            // For these two codes the first and second size components are swapped by exchanging
            // the whole lists, so Size1 afterwards holds the second component of every entry.
            if (item.BECode == "A061501" || item.BECode == "A061601")
            {
                // 継ぎ手、90度エルボー
                var list = item.Pipe.Size1;
                item.Pipe.Size1 = item.Pipe.Size2;
                item.Pipe.Size2 = list;
            }
            value = pset.GetString("connecting_method", "");
            if (!string.IsNullOrEmpty(value))
            {
                var values = value.Split(',');
                // With fewer than four comma-separated entries the codes cannot be matched to the
                // four connection slots, so each existing slot gets -1 instead; ConnectItems must
                // therefore have at least four slots, with null for unused ones.
                if (values.Length < 4)
                {
                    var connect = item.Facility.ConnectItems[0];
                    if (connect != null) { connect.ConnectCode = -1; }
                    connect = item.Facility.ConnectItems[1];
                    if (connect != null) { connect.ConnectCode = -1; }
                    connect = item.Facility.ConnectItems[2];
                    if (connect != null) { connect.ConnectCode = -1; }
                    connect = item.Facility.ConnectItems[3];
                    if (connect != null) { connect.ConnectCode = -1; }
                }
                else
                {
                    // Entry n goes to slot n, entries for null slots are not parsed, and entries
                    // past the fourth are ignored.
                    int connectCode;

                    if (item.Facility.ConnectItems[0] != null)
                    {
                        connectCode = StringConvert.ToInt16(values[0]);
                        item.Facility.ConnectItems[0].ConnectCode = connectCode;
                    }
                    if (item.Facility.ConnectItems[1] != null)
                    {
                        connectCode = StringConvert.ToInt16(values[1]);
                        item.Facility.ConnectItems[1].ConnectCode = connectCode;
                    }
                    if (item.Facility.ConnectItems[2] != null)
                    {
                        connectCode = StringConvert.ToInt16(values[2]);
                        item.Facility.ConnectItems[2].ConnectCode = connectCode;
                    }
                    if (item.Facility.ConnectItems[3] != null)
                    {
                        connectCode = StringConvert.ToInt16(values[3]);
                        item.Facility.ConnectItems[3].ConnectCode = connectCode;
                    }
                }
            }
            value = pset.GetString("mass", "");
            item.Pipe.Weight = StringConvert.ToDouble(value);
            value = pset.GetString("use", "");
            item.Facility.PurposeCode = value;
            // use_name is read only from property set version 2 onward, so older files keep
            // whatever PurposeName the item already had.
            if (ceqImportFile.PsetVersion >= 2)
            {
                value = pset.GetString("use_name", "");
                item.Facility.PurposeName = value;
            }
            value = pset.GetString("water_volume", "");
            item.Pipe.FlowVolume = StringConvert.ToDouble(value);
            // The type letter chooses which extra property sets are read; a letter other than A to
            // D goes straight to the EtcElement step.
            if (item.BECodeT == "A")
            {
                // Runs first because it may fill FlexiblePoints and trim the size lists to two
                // entries; the check below depends on its result.
                this.PsetBEBridge_FlexibleSegment(psets, item);
                var flexible = item.Facility;
                // Without flexible points the item is handled as straight. Both end connectors
                // must exist with a non-empty Vector, and the major vector becomes the unit
                // direction from connector 0's point to connector 1's point. Coincident points
                // give an empty vector, and the method returns false.
                if (flexible.FlexiblePoints == null)
                {
                    var cnt = flexible.ConnectItems[0];
                    if (cnt == null || cnt.Vector.IsEmpty()) { return false; }
                    cnt = item.Facility.ConnectItems[1];
                    if (cnt == null || cnt.Vector.IsEmpty()) { return false; }
                    var ps = item.Facility.ConnectItems;
                    var unitvector = (ps[1].Point - ps[0].Point).UnitVector();
                    item.Facility.MajorVector = unitvector;
                    if (item.Facility.MajorVector.IsEmpty()) { return false; }
                }
                this.PsetBEBridge_PipeOpening(psets, item);
            }
            else if (item.BECodeT == "B")
            {
                // The value list starts with the raw x and y strings, followed by each cp entry
                // converted through CEQImport_GetPoint and turned back into text.
                IfcPropertySet refrigerantJunction = null;
                var refrigerantJunction_IfcPropertySet = $"{PsetBEBridge_Hedder}" + "PipeRefrigerantJunction";
                // Without PipeRefrigerantJunction a B item keeps only the nominal sizes read
                // above.
                if (psets.TryGetValue(refrigerantJunction_IfcPropertySet, out refrigerantJunction))
                {
                    var values = new List<string>();
                    values.Add(refrigerantJunction.GetString("x", ""));
                    values.Add(refrigerantJunction.GetString("y", ""));
                    item.Pipe.RefrigerantDepth = StringConvert.ToDouble(refrigerantJunction.GetString("h", ""));
                    IfcPropertySetValue list = null;
                    if (refrigerantJunction.TryGetValue("cp", out list))
                    {
                        foreach (var valuel in list)
                        {
                            value = valuel;
                            if (!string.IsNullOrEmpty(value))
                            {
                                var point = CEQImport_GetPoint(item, value);
                                values.Add(point.ToString());
                            }
                        }
                    }
                    // Each trimmed string is stored in Parameters as is, including empty ones,
                    // before any parsing.
                    foreach (var valuex in values)
                    {
                        value = valuex;
                        value = value.Trim();
                        item.Pipe.Parameters.Add(value);
                        if (!string.IsNullOrEmpty(value) && value != "0")
                        {
                            var valueArray = value.Split(',');
                            var valueLength = valueArray.Length;
                            if (0 < valueLength)
                            {
                                // Splits the string into triples for Size1, Size2 and Size3, with
                                // missing positions as 0. For "10,20,30,40" on a route code, i=2
                                // adds 10,20,30, i=5 adds 40,0,0, and at i=8 the loop ends because
                                // 6 is not below 4. For any other code only the first triple is
                                // taken.
                                var i = 2;
                                while (i - 2 < valueLength)
                                {
                                    var value1 = 0d;
                                    var value2 = 0d;
                                    var value3 = 0d;
                                    if (i - 2 < valueLength)
                                    {
                                        value1 = StringConvert.ToDouble(valueArray[i - 2]);
                                    }
                                    if (i - 1 < valueArray.Length)
                                    {
                                        value2 = StringConvert.ToDouble(valueArray[i - 1]);
                                    }
                                    if (i < valueArray.Length)
                                    {
                                        value3 = StringConvert.ToDouble(valueArray[i]);
                                    }
                                    item.Pipe.Size1.Add(value1);
                                    item.Pipe.Size2.Add(value2);
                                    item.Pipe.Size3.Add(value3);

                                    if (!item.IsRouteCode) { break; }
                                    i += 3;
                                    valueLength = valueArray.Length;
                                }
                            }
                        }
                    }
                }
            }
            else if (item.BECodeT == "C")
            {
                IfcPropertySet valve = null;
                var valve_IfcPropertySet = $"{PsetBEBridge_Hedder}" + "PipeValve";
                if (psets.TryGetValue(valve_IfcPropertySet, out valve))
                {
                    item.Pipe.ValveFlag = valve.GetString("fgh", "");
                }
                IfcPropertySet sprinklerHead = null;
                var sprinklerHead_IfcPropertySet = $"{PsetBEBridge_Hedder}" + "PipeSprinklerHead";
                if (psets.TryGetValue(sprinklerHead_IfcPropertySet, out sprinklerHead))
                {
                    // An existing sprinkler record is reused, so only its radius is replaced.
                    if (item.Facility.Sprinkler == null)
                    {
                        item.Facility.Sprinkler = new CEQSprinklerItem();
                    }
                    var radius = StringConvert.ToDouble(sprinklerHead.GetString("r", ""));
                    // The cast truncates toward zero, so a radius of 12.9 is stored as 12.
                    item.Facility.Sprinkler.Radius = (int)radius;
                }
                // A sprinkler's first connector points opposite the major vector, using the major
                // vector as it stands at this point.
                if (item.IsSprinklerCode)
                {
                    var facility = item.Facility;
                    if (facility.ConnectItems[0] != null)
                    {
                        var offset = -facility.MajorVector;
                        item.Facility.ConnectItems[0].Vector = offset;
                    }
                }
            }
            else if (item.BECodeT == "D")
            {
                IfcPropertySet drainHopper = null;
                // This hopper check is independent of the chain below, so a BECodeL 21 item can
                // still reach the fitting branch; only BECodeL 51 builds a cell instead.
                if (item.BECodeL == 21)
                {
                    var drainHopper_IfcPropertySet = $"{PsetBEBridge_Hedder}" + "PipeDrainHopper";
                    if (psets.TryGetValue(drainHopper_IfcPropertySet, out drainHopper))
                    {
                        item.Pipe.DrainHopperSizeD = StringConvert.ToDouble(drainHopper.GetString("d", "0").Trim());
                    }
                }
                if (item.BECodeL == 51)
                {
                    var cell = new CEQCellItem();
                    // BECodeM 1 marks a cube cell and 3 a bigger cell; other middle codes set
                    // neither flag.
                    cell.IsCubeCell = (item.BECodeM == 1);
                    cell.IsBiggerCell = (item.BECodeM == 3);
                    IfcPropertySet refrigerantJunction = null;
                    var rectangular = $"{PsetBEBridge_Hedder}" + "PipeRectangularCatchBasin";
                    var circular = $"{PsetBEBridge_Hedder}" + "PipeCircularCatchBasin";
                    // The rectangular set wins when both exist, and the circular set is read only
                    // without it. The variable holds whichever set was found; when neither is
                    // present it stays null and no cell is assigned.
                    if (psets.TryGetValue(rectangular, out refrigerantJunction))
                    {
                        cell.Width = StringConvert.ToDouble(refrigerantJunction.GetString("x", "0").Trim());
                        cell.Height = StringConvert.ToDouble(refrigerantJunction.GetString("y", "0").Trim());
                        cell.Depth = StringConvert.ToDouble(refrigerantJunction.GetString("h", "0").Trim());
                    }
                    else if (psets.TryGetValue(circular, out refrigerantJunction))
                    {
                        cell.Width = StringConvert.ToDouble(refrigerantJunction.GetString("d1", "0").Trim());
                        cell.Depth = StringConvert.ToDouble(refrigerantJunction.GetString("h1", "0").Trim());
                        cell.Diameter2 = StringConvert.ToDouble(refrigerantJunction.GetString("d2", "0").Trim());
                        cell.Height2 = StringConvert.ToDouble(refrigerantJunction.GetString("h2", "0").Trim());
                    }
                    if (refrigerantJunction != null)
                    {
                        cell.ManholeName = refrigerantJunction.GetString("cover_name", "").Trim();
                        var cover_type = StringConvert.ToInt32(refrigerantJunction.GetString("cover_type", "").Trim());
                        cell.ManholeType = cover_type;
                        // cover_type 1 reads one size into ManholeWidth, and 2 reads cover_x and
                        // cover_y into width and height; any other type leaves both unset.
                        if (cover_type == 1)
                        {
                            cell.ManholeWidth = StringConvert.ToDouble(refrigerantJunction.GetString("cover_r", "0").Trim());
                        }
                        else if (cover_type == 2)
                        {
                            cell.ManholeWidth = StringConvert.ToDouble(refrigerantJunction.GetString("cover_x", "0").Trim());
                            cell.ManholeHeight = StringConvert.ToDouble(refrigerantJunction.GetString("cover_y", "0").Trim());
                        }
                        IfcPropertySetValue list = null;
                        if (refrigerantJunction.TryGetValue("connecting_point", out list))
                        {
                            // i counts only accepted entries, so connector indices stay
                            // consecutive even when empty or short entries are skipped.
                            var i = 0;
                            foreach (var source in list)
                            {
                                var point = source;
                                if (!string.IsNullOrEmpty(point))
                                {
                                    // Each entry needs at least three fields for the point. Field
                                    // 4 is the inner size, field 5 the outer size, fields 6 to 8
                                    // the vector and field 9 the next item number, each used only
                                    // when present.
                                    var values = point.Trim().Split(',');
                                    if (values.Length >= 3)
                                    {
                                        point = "" + values[0] + "," + values[1] + "," + values[2];
                                        var cJ = new CEQConnectItem(item, i);
                                        var xx = CEQImport_GetPoint(item, point);
                                        cJ.Point = xx;
                                        var size = new CEQCellItem.ChainedItemSize();
                                        if (values.Length >= 4) { size.Inner = StringConvert.ToDouble(values[3]); }
                                        if (values.Length >= 5) { size.Outer = StringConvert.ToDouble(values[4]); }

                                        if (values.Length >= 8)
                                        {
                                            var vect = new Point(StringConvert.ToDouble(values[5]), StringConvert.ToDouble(values[6]), StringConvert.ToDouble(values[7]));
                                            cJ.Vector = vect;
                                        }
                                        if (values.Length >= 9) { cJ.NextCEQNo = values[8]; }
                                        cell.ConnectItems.Add(cJ);
                                        // A size record is kept only for connectors that name a
                                        // next item, keyed by that number.
                                        if (!string.IsNullOrEmpty(cJ.NextCEQNo))
                                        {
                                            cell.ChainedItemSizes.Add(cJ.NextCEQNo, size);
                                        }
                                        ++i;
                                    }
                                }
                            }
                        }
                        // The facility's cell is set only when one of the two catch basin sets was
                        // found.
                        item.Facility.Cell = cell;
                    }
                }
                else if (item.IsGaugeCode && item.IsGauge_OneConnectType || item.IsPlumbingFittingsCode || item.IsMetalFittingCode)
                {
                    if (item.IsUTrapCode)
                    {
                        // U-traps only flip the minor vector; the major vector is left as read.
                        item.Facility.MinorVector *= -1.0;
                    }
                    else if (item.IsDrainTrapCode)
                    {
                        if (item.IsDrainTrapAngleCode)
                        {
                            item.Facility.MajorVector *= -1.0;
                        }
                        else
                        {
                            // Non-angle drain traps rotate the frame. The old minor vector becomes
                            // the major, and the new minor is the unit cross product of the old
                            // major and old minor, both captured before either is overwritten.
                            var facility = item.Facility;
                            var majorVector = facility.MajorVector;
                            var minorVector = facility.MinorVector;
                            facility.MajorVector = minorVector;
                            var cross = Point.Cross(majorVector, minorVector);
                            item.Facility.MinorVector = cross.UnitVector();
                        }
                    }
                    #region "Gauge"
                    else if (item.IsGauge_BackPipeType)
                    {
                        // Back-pipe gauges flip the major vector first, then set the minor to the
                        // negated unit cross product of the flipped major and the old minor.
                        item.Facility.MajorVector *= -1.0;
                        var facility = item.Facility;
                        var minor = facility.MinorVector;
                        var cross = Point.Cross(facility.MajorVector, minor);
                        item.Facility.MinorVector = cross.UnitVector();
                        item.Facility.MinorVector *= -1.0;
                        if (item.IsGauge_BackPipeType_LStem)
                        {
                            // For the L-stem variant the minor vector is then passed to RotateV
                            // with the major vector and 90.
                            facility = item.Facility;
                            facility.MinorVector.RotateV(facility.MajorVector, 90);
                        }
                    }
                    else
                    {
                        // Remaining items in this branch get the same flip and negated cross
                        // product as back-pipe gauges, without the L-stem rotation.
                        item.Facility.MajorVector *= -1.0;
                        var facility = item.Facility;
                        var minor = facility.MinorVector;
                        var cross = Point.Cross(facility.MajorVector, minor);
                        item.Facility.MinorVector = cross.UnitVector() * -1.0;
                    }
                    #endregion
                    // Runs after the vector adjustments above. An item with only slot 0 filled,
                    // whose connector vector satisfies IsNear, takes the opposite of the final
                    // major vector; items with any of slots 1 to 3 filled keep their vector.
                    var connect = item.Facility.ConnectItems[0];
                    if (connect != null && connect.Vector.IsNear())
                    {
                        var facility = item.Facility;
                        var cs = facility.ConnectItems;
                        if (cs[1] == null && cs[2] == null && cs[3] == null)
                        {
                            var offset = -facility.MajorVector;
                            item.Facility.ConnectItems[0].Vector = offset;
                        }

                     }
                 }
            }
            IfcPropertySet pset2 = null;
            var propertySet2 = $"{PsetBEBridge_Hedder}" + "EtcElement";
            // EtcElement values go only into Size1, as 0 followed by ebw, ebh and ebl. Size1 grows
            // by four while Size2 and Size3 do not, and because this runs after FlexibleSegment
            // trimmed the lists, these entries are kept.
            if (psets.TryGetValue(propertySet2, out pset2))
            {
                item.Pipe.Size1.Add(0);
                value = pset2.GetString("ebw", "");
                item.Pipe.Size1.Add(StringConvert.ToDouble(value));
                value = pset2.GetString("ebh", "");
                item.Pipe.Size1.Add(StringConvert.ToDouble(value));
                value = pset2.GetString("ebl", "");
                item.Pipe.Size1.Add(StringConvert.ToDouble(value));
            }
            return true;
        }
        /// <summary>
        /// Turns the FlexibleSegment set into a polyline on the facility, from connector 0 through
        /// the cp points to connector 1. It then sets the end connector vectors and trims the size
        /// lists to two entries. It changes nothing for items marked other or when no cp point
        /// parses.
        /// </summary>
        private void PsetBEBridge_FlexibleSegment(IfcPropertySets psets, CEQItem item)
        {
            IfcPropertySetValue values = null;
            if(item.IsOther)
            {
                return;
            }
            var bp = new PointArray();
            var radius = new List<double>();
            IfcPropertySet pset = null;
            var propertySet = $"{PsetBEBridge_Hedder}" + "FlexibleSegment";
            if (psets.TryGetValue(propertySet, out pset))
            {
                values = null;
                if (pset.TryGetValue("cp", out values))
                {
                    Point bpp = default(Point);
                    foreach (var value in values)
                    {
                        // Point.TryParse only validates the text; the stored point is the
                        // CEQImport_GetPoint result for the same text, and entries that fail to
                        // parse are dropped.
                        if (!string.IsNullOrEmpty(value) && Point.TryParse(value, ref bpp))
                        {
                            var point = CEQImport_GetPoint(item, value);
                            bp.Add(point);
                        }
                    }
                }
                // Bend radii are read only from version 2; earlier files leave the radius list
                // empty, and every point gets 0.
                if (ceqImportFile.PsetVersion >= 2)
                {
                    values = null;
                    if (pset.TryGetValue("r", out values))
                    {
                        var i = 0;
                        if (0 < values.Count)
                        {
                            do
                            {
                                radius.Add(StringConvert.ToDouble(values[i]));
                                i += 1;
                            } while (i < values.Count);
                        }
                    }
                }
            }

            // Points are added with radius 0 at both ends and the cp radius in between, matched by
            // index. Three cp points with two radii r0 and r1 give five entries with radii 0, r0,
            // r1, 0, 0. Connectors 0 and 1 must both be non-null here.
            if (bp.Count > 0)
            {
                item.Facility.FlexiblePoints = new PointRArray();
                var facility = item.Facility;
                facility.FlexiblePoints.Add(facility.ConnectItems[0].Point, 0);
                var i = 0;
                if (0 < bp.Count)
                {
                    do
                    {
                        var r = 0d;
                        if (i < radius.Count)
                        {
                            r = radius[i];
                        }
                        var p = bp[i];
                        item.Facility.FlexiblePoints.Add(p, r);
                        i += 1;
                    } while (i < bp.Count);
                }
                facility = item.Facility;
                facility.FlexiblePoints.Add(facility.ConnectItems[1].Point, 0);
                // An empty major or minor vector leaves the matching connector vector unchanged.
                if (!item.Facility.MajorVector.IsEmpty())
                {
                    var offset = -item.Facility.MajorVector;
                    item.Facility.ConnectItems[0].Vector = offset;
                }
                if (!item.Facility.MinorVector.IsEmpty())
                {
                    facility = item.Facility;
                    facility.ConnectItems[1].Vector = facility.MinorVector;
                }
                // Keeps only the first two entries of each size list once flexible points exist;
                // the three lists are trimmed separately.
                if (item.Pipe.Size1.Count > 2)
                {
                    do
                    {
                        item.Pipe.Size1.RemoveAt(2);
                    } while (item.Pipe.Size1.Count > 2);
                }
                if (item.Pipe.Size2.Count > 2)
                {
                    do
                    {
                        item.Pipe.Size2.RemoveAt(2);
                    } while (item.Pipe.Size2.Count > 2);
                }
                if (item.Pipe.Size3.Count > 2)
                {
                    do
                    {
                        item.Pipe.Size3.RemoveAt(2);
                    } while (item.Pipe.Size3.Count > 2);
                }
            }
        }
        /// <summary>
        /// Marks the item as having openings whenever the PipeOpening set has an opening_point
        /// value, and creates a new OpeningPoints list even if no entry parses.
        /// </summary>
        private void PsetBEBridge_PipeOpening(IfcPropertySets psets, CEQItem item)
        {
            IfcPropertySetValue values = null;

            IfcPropertySet pset = null;
            var opneingPropertySet = $"{PsetBEBridge_Hedder}" + "PipeOpening";
            if (psets.TryGetValue(opneingPropertySet, out pset))
            {
                values = null;
                if (pset.TryGetValue("opening_point", out values))
                {
                    item.IsPipeOpening = true;
                    item.Pipe.OpeningPoints = new PointArray();
                    var i = 0;
                    if (0 < values.Count)
                    {
                        do
                        {
                            var value = values[i];
                            Point bpp = default(Point);
                            // Entries that fail Point.TryParse are skipped; accepted ones are
                            // stored after conversion through CEQImport_GetPoint.
                            if (!string.IsNullOrEmpty(value) && Point.TryParse(value, ref bpp))
                            {
                                var point = CEQImport_GetPoint(item, value);
                                item.Pipe.OpeningPoints.Add(point);
                            }
                            i += 1;
                        } while (i < values.Count);
                    }
                }
            }
        }
        #endregion

    }
}
