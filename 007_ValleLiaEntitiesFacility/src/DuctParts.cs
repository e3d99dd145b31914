/*
 * Serves as the abstract base for duct and pipe fittings whose geometry is a set of numbered
 * chained items (connection ends, numbered from 1). It keeps a positional data list of fitting
 * settings, and a per-view section-mark visibility rule made of a default flag plus a list of
 * views that invert it. Height accessors turn a chained item's point Z into a floor-relative
 * height, offset to its center, top or bottom face. Height setters shift that point vertically by
 * the difference. Size setters change item sizes and then rebuild items through ReSetChainedItem,
 * which calls the virtual SetChainedItem hook and clears fabricate data. Every mutating path calls
 * Backup() before changing state.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using static ValleLia.Math.View;
using ValleLia.Primitives;
using static ValleLia.Primitives.DuctPartsCreator;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Base class for fittings built from chained items. Subclasses supply default data through
    /// GetDefaultData, rebuild items through SetChainedItem, react to data edits through
    /// UpdateData, and switch item revision on or off through the IsRevice* hooks.
    /// </summary>
    [Serializable]
    public abstract class DuctParts : FacilityEntity, IShowSectionMark
    {
        /// <summary>
        /// Positional settings of the fitting, indexed by number. Entries may be double, bool,
        /// short, int or other objects, and what each index means depends on the subtype
        /// (GetSplitWidth reads a mode from index 2, 3, 6 or 7). The list stays null until Data,
        /// Copy or FillDataGap assigns it.
        /// </summary>
        protected List<object> data = null;
        /// <summary>
        /// Default section-mark visibility for every view. The constructor sets it to true, and so
        /// does Read when the stored key is absent.
        /// </summary>
        protected bool showSectionMark;

        /// <summary>
        /// View IDs whose section-mark visibility is the opposite of showSectionMark. Null means no
        /// view is an exception. The list is serialized as a flag, a count and one ID per entry.
        /// </summary>
        protected List<uint> ductSectionMarkViews = null;

        /// <summary>
        /// The number of the chained item that points the same way as direction (seen from the
        /// view, the end that faces the viewer), or 0 when none does. anotherSlope gets the number
        /// of an item that points the opposite way, or 0.
        /// </summary>
        protected short GetSameDirectionChainItem(Point direction, ref short anotherSlope)
        {
            // Only the first parallel item found on each side is kept, so with several matches the
            // result depends on the dictionary's enumeration order.
            short same = 0;
            anotherSlope = 0;
            if (items == null)
            {
                return same;
            }

            foreach (ChainedItem item in items.Dictionary.Values)
            {
                // Items that are not parallel to the direction count for neither side.
                if (!item.Vector.IsParallel(direction))
                {
                    continue;
                }

                // A positive component means the item points along direction. Any other parallel
                // item, including one with a zero component, is a candidate for anotherSlope.
                if (item.Vector.ComponentsOfVector(direction) > 0.0)
                {
                    if (same == 0)
                    {
                        same = item.No;
                    }
                }
                else if (anotherSlope == 0)
                {
                    anotherSlope = item.No;
                }
            }

            // GC.KeepAlive(this) only keeps this object reachable up to this point and does not
            // affect the result. The same call appears before most returns in this class.
            GC.KeepAlive(this);
            return same;
        }

        /// <summary>
        /// A new fitting shows its section mark in every view until the flag or the per-view list
        /// says otherwise.
        /// </summary>
        public DuctParts() : base()
        {
            showSectionMark = true;
        }

        /// <summary>
        /// Returns null both for an empty slot and for a null list or out-of-range index, so a
        /// caller cannot tell a stored null from a bad index.
        /// </summary>
        public virtual object get_Data(int no)
        {
            if (data != null && no >= 0 && no < data.Count)
            {
                object ret = data[no];
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// The setter stores the given list itself, not a copy. It then rebuilds chained items and
        /// calls UpdateData(-1), where -1 tells the subtype that every entry may have changed.
        /// </summary>
        public List<object> Data
        {
            get { return data; }
            set
            {
                // Backup comes first so that undo captures the old list before it is replaced.
                Backup();
                data = value;
                ReSetChainedItem();
                UpdateData(-1);
            }
        }

        /// <summary>
        /// Writes one entry and rebuilds geometry, but only when the value really changes. An
        /// out-of-range index or a null list is silently ignored. Equality is judged by runtime
        /// type name, so a boxed int never equals a stored double even when both are 1. A null on
        /// either side always counts as a change.
        /// </summary>
        public virtual void set_Data(int no, object value)
        {
            if (data != null && no >= 0 && no < data.Count)
            {
                if (data[no] != null && value != null && data[no].GetType().ToString() == value.GetType().ToString())
                {
                    // Doubles compare with Calc.IsNearValue, so a tiny rounding difference does
                    // not trigger Backup, a fabricate clear or a rebuild.
                    if (data[no].GetType().ToString() == "System.Double")
                    {
                        double dvalue = (double)value;
                        if (Calc.IsNearValue((double)data[no], dvalue))
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (data[no].GetType().ToString() == "System.Boolean")
                    {
                        if ((bool)data[no] == (bool)value)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (data[no].GetType().ToString() == "System.Int16")
                    {
                        if ((short)data[no] == (short)value)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (data[no].GetType().ToString() == "System.Int32")
                    {
                        if ((int)data[no] == (int)value)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (data[no].ToString() == value.ToString())
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                // The order is backup, optional fabricate clear, store, rebuild items, then
                // notify. UpdateData(no) therefore runs after the chained items already reflect
                // the new value.
                Backup();
                // IsClearFabricateForData lists, per fitting kind, the indexes whose change keeps
                // existing fabricate data. Every other index wipes it.
                if (IsClearFabricateForData(no))
                {
                    this.ClearFabricate();
                }
                data[no] = value;
                ReSetChainedItem();
                UpdateData(no);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Identical to get_Data in this class. It is a separate virtual so that subtypes can treat
        /// raw reads differently.
        /// </summary>
        public virtual object get_DataOnly(int no)
        {
            if (data != null && no >= 0 && no < data.Count)
            {
                object ret = data[no];
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Same change test, backup and fabricate rule as set_Data, but it skips ReSetChainedItem,
        /// so chained-item geometry is left untouched and only UpdateData(no) runs.
        /// </summary>
        public virtual void set_DataOnly(int no, object value)
        {
            if (data != null && no >= 0 && no < data.Count)
            {
                if (data[no].GetType().ToString() == value.GetType().ToString())
                {
                    if (data[no].GetType().ToString() == "System.Double")
                    {
                        double dvalue = (double)value;
                        if (Calc.IsNearValue((double)data[no], dvalue))
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (data[no].GetType().ToString() == "System.Boolean")
                    {
                        if ((bool)data[no] == (bool)value)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (data[no].GetType().ToString() == "System.Int16")
                    {
                        if ((short)data[no] == (short)value)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (data[no].GetType().ToString() == "System.Int32")
                    {
                        if ((int)data[no] == (int)value)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (data[no].ToString() == value.ToString())
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                Backup();
                if (IsClearFabricateForData(no))
                {
                    this.ClearFabricate();
                }
                data[no] = value;
                UpdateData(no);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// InitializeData runs only when the name read back after the base setter differs from the
        /// one before. Assigning the same name, or one the base setter leaves unchanged, keeps the
        /// existing data.
        /// </summary>
        public override string EntityTypeName
        {
            set
            {
                string tmp = this.EntityTypeName;
                base.EntityTypeName = value;
                if (tmp != EntityTypeName) InitializeData();
            }
        }

        /// <summary>
        /// An explicit BaseFloorName always wins. Otherwise the floor is derived by GetReviceHeight
        /// from the Z of chained item no, or from BasePoint.Z when that item does not exist. The
        /// height that GetReviceHeight fills in is discarded.
        /// </summary>
        public string get_BaseFloorName(short no)
        {
            string floorName = null;
            double height = 0.0;
            if (string.IsNullOrEmpty(BaseFloorName))
            {
                if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
                {
                    GetReviceHeight(this.get_ChainedItem(no).Point.Z, ref floorName, ref height);
                }
                else
                {
                    Point bp = BasePoint;
                    GetReviceHeight(bp.Z, ref floorName, ref height);
                }
            }
            else
            {
                floorName = BaseFloorName;
            }
            return floorName;
        }

        /// <summary>
        /// For Rect and CircleDuct sizes, "height" means center height. For every other size type,
        /// including a missing item, it means bottom height. set_Height applies the same rule, so a
        /// get followed by a set addresses the same reference.
        /// </summary>
        public virtual double get_Height(short no)
        {
            if (this.get_ChainedItem(no) != null && (this.get_ChainedItem(no).Size.Type == SizeType.Rect || this.get_ChainedItem(no).Size.Type == SizeType.CircleDuct))
            {
                GC.KeepAlive(this);
                return this.get_CenterHeight(no);
            }
            return this.get_BottomHeight(no);
        }

        public virtual void set_Height(short no, double value)
        {
            if (this.get_ChainedItem(no) != null && (this.get_ChainedItem(no).Size.Type == SizeType.Rect || this.get_ChainedItem(no).Size.Type == SizeType.CircleDuct))
            {
                this.set_CenterHeight(no, value);
            }
            else
            {
                this.set_BottomHeight(no, value);
            }
        }

        /// <summary>
        /// Returns the item's point Z made relative to its base floor. A missing item returns 0,
        /// which cannot be told apart from a real height of 0.
        /// </summary>
        public double get_CenterHeight(short no)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                GC.KeepAlive(this);
                double pz = this.get_ChainedItem(no).Point.Z;
                return this.GetReviceHeightFromFloor(pz, this.get_BaseFloorName(no));
            }
            return 0.0;
        }

        /// <summary>
        /// Moves only the chained item's point, by the vertical difference. For example, a current
        /// height of 2500 with a value of 2700 shifts the point by +200 in Z. The equality test is
        /// exact, and no rebuild of chained items follows the move.
        /// </summary>
        public void set_CenterHeight(short no, double value)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double tmp = get_CenterHeight(no);
                if (tmp == value) return;
                Backup();
                Point vector = new Point(0.0, 0.0, value - tmp);
                get_ChainedItem(no).Point += vector;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Chooses the cross-section axis that is closer to vertical, the item's Normal or its
        /// YVector, and offsets the point by half the section size along it toward positive Z. Rect
        /// duct types use outside sizes, circle elbows, branches and hoppers use Value1, and other
        /// types use Height or Width. For example, Normal (0,0,-1) with HOutside 400 gives signed
        /// -1 and an offset of (0,0,200), so the top is 200 above the point.
        /// </summary>
        public virtual double get_TopHeight(short no)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double signed = 1;
                double returnValue;
                Point yv = this.get_ChainedItem(no).YVector;
                double normalZ = System.Math.Abs(this.get_ChainedItem(no).Normal.Z);
                // Strict comparison, so when both axes have equal |Z| the YVector branch is used.
                if (normalZ > System.Math.Abs(yv.Z))
                {
                    // signed flips the offset so that it always points upward whichever way the
                    // axis is stored.
                    if (this.get_ChainedItem(no).Normal.Z < 0) signed = -1;
                    // Circle-type fittings use Value1 (a single diameter) for either axis.
                    if (!this.IsCircleElbow() && !this.IsCircleBranch() && !this.IsCircleHopper())
                    {
                        if (this.get_ChainedItem(no).Size.IsRectDuctType())
                        {
                            Size size = this.get_ChainedItem(no).Size;
                            Point addVector = this.get_ChainedItem(no).Normal * size.HOutside * 0.5 * signed;
                            Point tvector = this.get_ChainedItem(no).Point + addVector;
                            returnValue = this.GetReviceHeightFromFloor(tvector.Z, this.get_BaseFloorName(no));
                        }
                        else
                        {
                            Size size = this.get_ChainedItem(no).Size;
                            Point addVector = this.get_ChainedItem(no).Normal * size.Height * 0.5 * signed;
                            Point tvector = this.get_ChainedItem(no).Point + addVector;
                            returnValue = this.GetReviceHeightFromFloor(tvector.Z, this.get_BaseFloorName(no));
                        }
                    }
                    else
                    {
                        Size psize = this.get_ChainedItem(no).Size;
                        Point addVector = this.get_ChainedItem(no).Normal * psize.Value1 * 0.5 * signed;
                        Point tb = this.get_ChainedItem(no).Point + addVector;
                        returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                    }
                }
                else
                {
                    if (this.get_ChainedItem(no).YVector.Z < 0) signed = -1;
                    // それ以外は上面高さにする
                    if (!this.IsCircleElbow() && !this.IsCircleBranch() && !this.IsCircleHopper())
                    {
                        if (this.get_ChainedItem(no).Size.IsRectDuctType())
                        {
                            Point addVector = this.get_ChainedItem(no).YVector * this.get_ChainedItem(no).Size.WOutside * 0.5 * signed;
                            Point tb = this.get_ChainedItem(no).Point + addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                        else
                        {
                            Point addVector = this.get_ChainedItem(no).YVector * this.get_ChainedItem(no).Size.Width * 0.5 * signed;
                            Point tb = this.get_ChainedItem(no).Point + addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                    }
                    else
                    {
                        Point addVector = this.get_ChainedItem(no).YVector * this.get_ChainedItem(no).Size.Value1 * 0.5 * signed;
                        Point tb = this.get_ChainedItem(no).Point + addVector;
                        returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                    }
                }
                // The floor conversion happens after the offset, so the result is the face height
                // relative to the item's base floor.
                return returnValue;
            }
            return 0.0;
        }

        /// <summary>
        /// Moves the chained point by value minus the current top height. Orientation and size are
        /// unchanged by the move, so the face keeps the same offset from the point.
        /// </summary>
        public virtual void set_TopHeight(short no, double value)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double th = this.get_TopHeight(no);
                if (th == value) return;
                Backup();
                Point vector = new Point(0.0, 0.0, value - th);
                get_ChainedItem(no).Point += vector;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirrors get_TopHeight but subtracts the same upward half-size offset, which gives the
        /// lowest face of the section.
        /// </summary>
        public virtual double get_BottomHeight(short no)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double signed = 1;
                double returnValue;
                Point yv = this.get_ChainedItem(no).YVector;
                double normalZ = System.Math.Abs(this.get_ChainedItem(no).Normal.Z);
                if (normalZ > System.Math.Abs(yv.Z))
                {
                    if (this.get_ChainedItem(no).Normal.Z < 0) signed = -1;
                    // 垂直ダクトは、底面高さにする
                    if (!this.IsCircleElbow() && !this.IsCircleBranch() && !this.IsCircleHopper())
                    {
                        if (this.get_ChainedItem(no).Size.IsRectDuctType())
                        {
                            Size size = this.get_ChainedItem(no).Size;
                            Point addVector = this.get_ChainedItem(no).Normal * size.HOutside * 0.5 * signed;
                            Point tb = this.get_ChainedItem(no).Point - addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                        else
                        {
                            Size size = this.get_ChainedItem(no).Size;
                            Point addVector = this.get_ChainedItem(no).Normal * size.Height * 0.5 * signed;
                            Point tb = this.get_ChainedItem(no).Point - addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                    }
                    else
                    {
                        Size psize = this.get_ChainedItem(no).Size;
                        Point addVector = this.get_ChainedItem(no).Normal * psize.Value1 * 0.5 * signed;
                        Point tb = this.get_ChainedItem(no).Point - addVector;
                        returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                    }
                }
                else
                {
                    if (this.get_ChainedItem(no).YVector.Z < 0) signed = -1;
                    if (!this.IsCircleElbow() && !this.IsCircleBranch() && !this.IsCircleHopper())
                    {
                        if (this.get_ChainedItem(no).Size.IsRectDuctType())
                        {
                            Point addVector = this.get_ChainedItem(no).YVector * this.get_ChainedItem(no).Size.WOutside * 0.5 * signed;
                            Point tb = this.get_ChainedItem(no).Point - addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                        else
                        {
                            Point addVector = this.get_ChainedItem(no).YVector * this.get_ChainedItem(no).Size.Width * 0.5 * signed;
                            Point tb = this.get_ChainedItem(no).Point - addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                    }
                    else
                    {
                        Point addVector = this.get_ChainedItem(no).YVector * this.get_ChainedItem(no).Size.Value1 * 0.5 * signed;
                        Point tb = this.get_ChainedItem(no).Point - addVector;
                        returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                    }
                }
                return returnValue;
            }
            return 0.0;
        }

        /// <summary>
        /// Same shift pattern as set_TopHeight, based on the bottom-face height.
        /// </summary>
        public virtual void set_BottomHeight(short no, double value)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double bh = this.get_BottomHeight(no);
                if (bh == value) return;
                Backup();
                Point vector = new Point(0.0, 0.0, value - bh);
                get_ChainedItem(no).Point += vector;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Like get_TopHeight, but the offset adds InsulationThickness to half of the nominal size
        /// (Value2 or Value1 for rect types) instead of the outside size. For example, Value2 300
        /// with insulation 25 puts the insulated top 175 above the point on a Normal-dominant item.
        /// </summary>
        public virtual double get_TopHeightWithInsulation(short no)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double signed = 1;
                double returnValue;
                Point yv = this.get_ChainedItem(no).YVector;
                double normalZ = System.Math.Abs(this.get_ChainedItem(no).Normal.Z);
                if (normalZ > System.Math.Abs(yv.Z))
                {
                    if (this.get_ChainedItem(no).Normal.Z < 0) signed = -1;
                    if (!this.IsCircleElbow() && !this.IsCircleBranch() && !this.IsCircleHopper())
                    {
                        if (this.get_ChainedItem(no).Size.IsRectDuctType())
                        {
                            // On the Normal axis, rect ducts use Value2, the same value get_DuctH
                            // reports.
                            double dimension = this.get_ChainedItem(no).Size.Value2 * 0.5;
                            double addDimension = this.InsulationThickness + dimension;
                            Point addVector = this.get_ChainedItem(no).Normal * addDimension * signed;
                            Point tvector = this.get_ChainedItem(no).Point + addVector;
                            returnValue = this.GetReviceHeightFromFloor(tvector.Z, this.get_BaseFloorName(no));
                        }
                        else
                        {
                            double dimension = this.get_ChainedItem(no).Size.Height * 0.5;
                            double addDimension = this.InsulationThickness + dimension;
                            Point addVector = this.get_ChainedItem(no).Normal * addDimension * signed;
                            Point tvector = this.get_ChainedItem(no).Point + addVector;
                            returnValue = this.GetReviceHeightFromFloor(tvector.Z, this.get_BaseFloorName(no));
                        }
                    }
                    else
                    {
                        double dimension = this.get_ChainedItem(no).Size.Value1 * 0.5;
                        double addDimension = this.InsulationThickness + dimension;
                        Point addVector = this.get_ChainedItem(no).Normal * addDimension * signed;
                        Point tb = this.get_ChainedItem(no).Point + addVector;
                        returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                    }
                }
                else
                {
                    if (this.get_ChainedItem(no).YVector.Z < 0) signed = -1;
                    if (!this.IsCircleElbow() && !this.IsCircleBranch() && !this.IsCircleHopper())
                    {
                        if (this.get_ChainedItem(no).Size.IsRectDuctType())
                        {
                            // On the YVector axis, rect ducts use Value1, the same value get_DuctW
                            // reports.
                            double dimension = this.get_ChainedItem(no).Size.Value1 * 0.5;
                            double addDimension = this.InsulationThickness + dimension;
                            Point addVector = this.get_ChainedItem(no).YVector * addDimension * signed;
                            Point tb = this.get_ChainedItem(no).Point + addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                        else
                        {
                            double dimension = this.get_ChainedItem(no).Size.Width * 0.5;
                            double addDimension = this.InsulationThickness + dimension;
                            Point addVector = this.get_ChainedItem(no).YVector * addDimension * signed;
                            Point tb = this.get_ChainedItem(no).Point + addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                    }
                    else
                    {
                        double dimension = this.get_ChainedItem(no).Size.Value1 * 0.5;
                        double addDimension = this.InsulationThickness + dimension;
                        Point addVector = this.get_ChainedItem(no).YVector * addDimension * signed;
                        Point tb = this.get_ChainedItem(no).Point + addVector;
                        returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                    }
                }
                return returnValue;
            }
            return 0.0;
        }

        /// <summary>
        /// Shifts the chained point vertically so that the insulated top lands on value. Backup is
        /// skipped when nothing changes.
        /// </summary>
        public virtual void set_TopHeightWithInsulation(short no, double value)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double tmp = this.get_TopHeightWithInsulation(no);
                if (tmp == value) return;
                Backup();
                Point vector = new Point(0.0, 0.0, value - tmp);
                get_ChainedItem(no).Point += vector;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirror of get_TopHeightWithInsulation that subtracts the insulated half-size offset to
        /// give the lowest insulated face.
        /// </summary>
        public virtual double get_BottomHeightWithInsulation(short no)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double signed = 1;
                double returnValue;
                Point yv = this.get_ChainedItem(no).YVector;
                double normalZ = System.Math.Abs(this.get_ChainedItem(no).Normal.Z);
                if (normalZ > System.Math.Abs(yv.Z))
                {
                    if (this.get_ChainedItem(no).Normal.Z < 0) signed = -1;
                    // 垂直ダクトは、底面高さにする
                    if (!this.IsCircleElbow() && !this.IsCircleBranch() && !this.IsCircleHopper())
                    {
                        if (this.get_ChainedItem(no).Size.IsRectDuctType())
                        {
                            double dimension = this.get_ChainedItem(no).Size.Value2 * 0.5;
                            double addDimension = this.InsulationThickness + dimension;
                            Point addVector = this.get_ChainedItem(no).Normal * addDimension * signed;
                            Point tvector = this.get_ChainedItem(no).Point - addVector;
                            returnValue = this.GetReviceHeightFromFloor(tvector.Z, this.get_BaseFloorName(no));
                        }
                        else
                        {
                            double dimension = this.get_ChainedItem(no).Size.Height * 0.5;
                            double addDimension = this.InsulationThickness + dimension;
                            Point addVector = this.get_ChainedItem(no).Normal * addDimension * signed;
                            Point tvector = this.get_ChainedItem(no).Point - addVector;
                            returnValue = this.GetReviceHeightFromFloor(tvector.Z, this.get_BaseFloorName(no));
                        }
                    }
                    else
                    {
                        double dimension = this.get_ChainedItem(no).Size.Value1 * 0.5;
                        double addDimension = this.InsulationThickness + dimension;
                        Point addVector = this.get_ChainedItem(no).Normal * addDimension * signed;
                        Point tb = this.get_ChainedItem(no).Point - addVector;
                        returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                    }
                }
                else
                {
                    if (this.get_ChainedItem(no).YVector.Z < 0) signed = -1;
                    if (!this.IsCircleElbow() && !this.IsCircleBranch() && !this.IsCircleHopper())
                    {
                        if (this.get_ChainedItem(no).Size.IsRectDuctType())
                        {
                            double dimension = this.get_ChainedItem(no).Size.Value1 * 0.5;
                            double addDimension = this.InsulationThickness + dimension;
                            Point addVector = this.get_ChainedItem(no).YVector * addDimension * signed;
                            Point tb = this.get_ChainedItem(no).Point - addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                        else
                        {
                            double dimension = this.get_ChainedItem(no).Size.Height * 0.5;
                            double addDimension = this.InsulationThickness + dimension;
                            Point addVector = this.get_ChainedItem(no).YVector * addDimension * signed;
                            Point tb = this.get_ChainedItem(no).Point - addVector;
                            returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                        }
                    }
                    else
                    {
                        double dimension = this.get_ChainedItem(no).Size.Value1 * 0.5;
                        double addDimension = this.InsulationThickness + dimension;
                        Point addVector = this.get_ChainedItem(no).YVector * addDimension * signed;
                        Point tb = this.get_ChainedItem(no).Point - addVector;
                        returnValue = this.GetReviceHeightFromFloor(tb.Z, this.get_BaseFloorName(no));
                    }
                }
                return returnValue;
            }
            return 0.0;
        }

        /// <summary>
        /// Shifts the chained point vertically so that the insulated bottom lands on value.
        /// </summary>
        public virtual void set_BottomHeightWithInsulation(short no, double value)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double bh = this.get_BottomHeightWithInsulation(no);
                if (bh == value) return;
                Backup();
                Point vector = new Point(0.0, 0.0, value - bh);
                get_ChainedItem(no).Point += vector;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Width is the item's Value1. A missing item returns 0.
        /// </summary>
        public virtual double get_DuctW(short no)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double ret = this.get_ChainedItem(no).Size.Value1;
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return 0.0;
        }

        /// <summary>
        /// Changes one end's width. For rect ducts whose width axis is the more vertical one, it
        /// first shifts the item so that the lower face stays put. It then writes the nominal and
        /// outside widths into a clone of the items and rebuilds from that clone. An exact match
        /// with the current Value1 returns without Backup.
        /// </summary>
        public virtual void set_DuctW(short no, double value)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                if (get_ChainedItem(no).Size.Value1 == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();

                Point addVector;
                double cardboardThikness;
                double add;
                if (this.get_ChainedItem(no).Size.IsRectDuctType())
                {
                    // Runs when the part's YVector is more vertical than its Normal, that is, when
                    // a width change also changes how tall the section stands.
                    if ((System.Math.Abs(this.Normal.ComponentsOfVector(Point.ZVector)) < System.Math.Abs(this.YVector.ComponentsOfVector(Point.ZVector))))
                    {
                        // A part inside a container realigns itself after the move. A standalone
                        // part only moves a point.
                        if (this.ContainerID != 0)
                        {
                            // When the item's own YVector is horizontal, the width change has no
                            // vertical effect and no shift is made.
                            if (!this.get_ChainedItem(no).YVector.IsVertical(Point.ZVector))
                            {
                                // Half the width difference along YVector raises the center by
                                // half the growth. For example, width 400 to 600 with YVector
                                // (0,0,1) lifts the point by 100, so the lower face stays at the
                                // same Z.
                                addVector = this.get_ChainedItem(no).YVector * ((value - this.get_ChainedItem(no).Size.Value1) * 0.5);
                                // Negating for a downward YVector keeps the shift upward, so it is
                                // always the lower face that stays fixed.
                                if (this.get_ChainedItem(no).YVector.Z < 0) addVector = -addVector;
                                this.get_ChainedItem(no).Point += addVector;
                                var vector = this.Vector;
                                var normal = this.Normal;
                                var bp = this.BasePoint;
                                // The alignment origin is recomputed from the items' cross point
                                // near BasePoint, keeping the part's own Normal and Vector, so the
                                // alignment follows the moved item.
                                var p = this.ChainedItems.GetDuctPartsItemsCrossPoint(bp);
                                this.SetPartsAlignmentInfo(p, normal, vector);
                            }
                        }
                        else
                        {
                            // With a horizontal part Normal, only a change on end 1 moves the
                            // whole part through BasePoint. Changes on other ends make no shift
                            // here.
                            if (Point.ZVector.IsVertical(this.Normal))
                            {
                                if (no == 1)
                                {
                                    Point vector = new Point(0.0, 0.0, (value - this.get_ChainedItem(1).Size.Value1) * 0.5);
                                    var npos = this.BasePoint + vector;
                                    BasePoint = npos;
                                }
                            }
                            else
                            {
                                Point vector = new Point(0.0, 0.0, (value - this.get_ChainedItem(no).Size.Value1) * 0.5);
                                get_ChainedItem(no).Point += vector;
                            }
                        }
                    }
                }
                // The clone is taken after any point shift above, so it carries the moved point
                // along with the new sizes into SetChainedItem.
                ChainedItems ci = ChainedItems.Clone();
                ci[no].Size.Value1 = value;
                if (ci[no].Size.IsRectDuctType())
                {
                    // Cardboard rect ducts add twice the duct thickness to get outside sizes. For
                    // example, thickness 20 and width 500 give WOutside 540. A zero HOutside is
                    // filled in the same way from H.
                    if (ci[no].Size.IsRectCardboardDuctCategory())
                    {
                        cardboardThikness = GetDuctThickness();
                        add = cardboardThikness * 2.0;
                        ci[no].Size.WOutside = add + value;
                        if (ci[no].Size.HOutside == 0.0)
                        {
                            var hadd = ci[no].Size.H + add;
                            ci[no].Size.HOutside = hadd;
                        }
                    }
                    else
                    {
                        // Non-cardboard rect ducts have outside sizes equal to nominal ones.
                        ci[no].Size.WOutside = value;
                        if (ci[no].Size.HOutside == 0.0)
                        {
                            var size = ci[no].Size;
                            ci[no].Size.HOutside = size.H;
                        }
                    }
                }
                ReSetChainedItem(ci);
            }
        }

        /// <summary>
        /// Height is the item's Value2. A missing item returns 0.
        /// </summary>
        public virtual double get_DuctH(short no)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double ret = this.get_ChainedItem(no).Size.Value2;
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return 0.0;
        }

        /// <summary>
        /// Height counterpart of set_DuctW, using the Normal axis and Value2 and keeping the lower
        /// face in place. The branch test is &gt;=, so ties go to height. Unlike set_DuctW, sizes
        /// are written into the live items and ReSetChainedItem() rebuilds from them.
        /// </summary>
        public virtual void set_DuctH(short no, double value)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                if (get_ChainedItem(no).Size.Value2 == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();

                Point addVector;
                if (this.get_ChainedItem(no).Size.IsRectDuctType())
                {
                    if ((System.Math.Abs(this.Normal.ComponentsOfVector(Point.ZVector)) >= System.Math.Abs(this.YVector.ComponentsOfVector(Point.ZVector))))
                    {
                        if (this.ContainerID != 0)
                        {
                            if (!this.get_ChainedItem(no).Normal.IsVertical(Point.ZVector))
                            {
                                // Half the height difference along Normal, flipped upward below,
                                // raises the center so that the bottom face stays fixed.
                                double sub = (value - this.get_ChainedItem(no).Size.Value2) * 0.5;
                                addVector = this.get_ChainedItem(no).Normal * sub;
                                if (this.get_ChainedItem(no).Normal.Z < 0) addVector = -addVector;
                                this.get_ChainedItem(no).Point += addVector;
                                var vector = this.Vector;
                                var normal = this.Normal;
                                var bp = this.BasePoint;
                                var p = this.ChainedItems.GetDuctPartsItemsCrossPoint(bp);
                                this.SetPartsAlignmentInfo(p, normal, vector);
                            }
                        }
                        else
                        {
                            if (Point.ZVector.IsVertical(this.Normal))
                            {
                                if (no == 1)
                                {
                                    Point vector = new Point(0.0, 0.0, (value - this.get_ChainedItem(1).Size.Value2) * 0.5);
                                    var npos = this.BasePoint + vector;
                                    BasePoint = npos;
                                }
                            }
                            else
                            {
                                Point vector = new Point(0.0, 0.0, (value - this.get_ChainedItem(no).Size.Value2) * 0.5);
                                get_ChainedItem(no).Point += vector;
                            }
                        }
                    }
                }
                // The size is written after any point shift, so the shift above uses the old
                // Value2.
                get_ChainedItem(no).Size.Value2 = value;
                if (this.get_ChainedItem(no).Size.IsRectDuctType())
                {
                    if (this.get_ChainedItem(no).Size.IsRectCardboardDuctCategory())
                    {
                        // Cardboard outside height equals nominal height plus twice the duct
                        // thickness. A zero WOutside is filled in from W in the same way.
                        double cardboardThikness = GetDuctThickness();
                        double add = cardboardThikness * 2.0;
                        this.get_ChainedItem(no).Size.HOutside = add + value;
                        if (this.get_ChainedItem(no).Size.WOutside == 0.0)
                        {
                            var wadd = this.get_ChainedItem(no).Size.W + add;
                            this.get_ChainedItem(no).Size.WOutside = wadd;
                        }
                    }
                    else
                    {
                        this.get_ChainedItem(no).Size.HOutside = value;
                        if (this.get_ChainedItem(no).Size.WOutside == 0.0)
                        {
                            var size = this.get_ChainedItem(no).Size;
                            this.get_ChainedItem(no).Size.WOutside = size.W;
                        }
                    }
                }
                ReSetChainedItem();
            }
        }

        /// <summary>
        /// Diameter is stored in Value1, the same field get_DuctW reads.
        /// </summary>
        public double get_DuctPhi(short no)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                double chain = this.get_ChainedItem(no).Size.Value1;
                GC.KeepAlive(this);
                return chain;
            }
            GC.KeepAlive(this);
            return 0.0;
        }

        /// <summary>
        /// Writes the diameter into both Value1 and Value2 so that both size fields agree. Unlike
        /// the W and H setters, no point is shifted.
        /// </summary>
        public void set_DuctPhi(short no, double value)
        {
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                if (get_ChainedItem(no).Size.Value1 == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.get_ChainedItem(no).Size.Value1 = value;
                this.get_ChainedItem(no).Size.Value2 = value;
                ReSetChainedItem();
            }
        }

        /// <summary>
        /// Point on the line joining the top-face centers of ends 1 and 2. A ratio of 0 gives end
        /// 1's top and 1 gives end 2's top. Point.Empty is returned when either end is missing.
        /// </summary>
        public virtual Point get_OnLineTopCenter(double ratio)
        {
            if (this.items[1] != null && this.items[2] != null)
            {
                double measures2 = this.items[2].Size.Value1;
                double measures3 = this.items[2].Size.Value2;
                // When end 2's Normal is not parallel to end 1's, its Value1 and Value2 are
                // swapped so that measures3 is the size lying along end 1's Normal. For example,
                // 600x300 with perpendicular normals gives measures3 = 600.
                if (!this.items[1].Normal.IsParallel(this.items[2].Normal))
                {
                    Calc.Swap(ref measures2, ref measures3);
                }
                // Both offsets use end 1's Normal, so the two face points are measured in end 1's
                // section frame.
                Point addVector = this.items[1].Normal * measures3 * 0.5;
                Point lerp1 = this.items[2].Point + addVector;
                Size size = this.items[1].Size;
                Point addVector2 = this.items[1].Normal * size.Value2 * 0.5;
                Point lerp2 = this.items[1].Point + addVector2;
                Point line = ValleLia.Math.Line.Lerp(lerp2, lerp1, ratio);
                GC.KeepAlive(this);
                return line;
            }
            Point pointEmpty = Point.Empty;
            GC.KeepAlive(this);
            return pointEmpty;
        }

        /// <summary>
        /// Same as get_OnLineTopCenter, but both points are offset downward along end 1's Normal.
        /// </summary>
        public virtual Point get_OnLineBottomCenter(double ratio)
        {
            if (this.items[1] != null && this.items[2] != null)
            {
                double measures2 = this.items[2].Size.Value1;
                double measures3 = this.items[2].Size.Value2;
                if (!this.items[1].Normal.IsParallel(this.items[2].Normal))
                {
                    Calc.Swap(ref measures2, ref measures3);
                }
                Point addVector = this.items[1].Normal * measures3 * 0.5;
                Point lerp1 = this.items[2].Point - addVector;
                Size size = this.items[1].Size;
                Point addVector2 = this.items[1].Normal * size.Value2 * 0.5;
                Point lerp2 = this.items[1].Point - addVector2;
                Point line = ValleLia.Math.Line.Lerp(lerp2, lerp1, ratio);
                GC.KeepAlive(this);
                return line;
            }
            Point pointEmpty = Point.Empty;
            GC.KeepAlive(this);
            return pointEmpty;
        }

        /// <summary>
        /// Point on the line joining the side centers on the +YVector side of ends 1 and 2. End 2's
        /// half size is taken from measures2, the size along end 1's YVector after any swap.
        /// </summary>
        public virtual Point get_OnLineRightCenter(double ratio)
        {
            if (this.items[1] != null && this.items[2] != null)
            {
                double measures2 = this.items[2].Size.Value1;
                double measures3 = this.items[2].Size.Value2;
                if (!this.items[1].Normal.IsParallel(this.items[2].Normal))
                {
                    Calc.Swap(ref measures2, ref measures3);
                }
                Point addVector = this.items[1].YVector * measures2 * 0.5;
                Point lerp1 = this.items[2].Point + addVector;
                Point addVector2 = this.items[1].YVector * this.items[1].Size.Value1 * 0.5;
                Point lerp2 = this.items[1].Point + addVector2;
                Point line = ValleLia.Math.Line.Lerp(lerp2, lerp1, ratio);
                GC.KeepAlive(this);
                return line;
            }
            Point pointEmpty = Point.Empty;
            GC.KeepAlive(this);
            return pointEmpty;
        }

        /// <summary>
        /// Same as get_OnLineRightCenter, with both points offset toward -YVector.
        /// </summary>
        public virtual Point get_OnLineLeftCenter(double ratio)
        {
            if (this.items[1] != null && this.items[2] != null)
            {
                double measures2 = this.items[2].Size.Value1;
                double measures3 = this.items[2].Size.Value2;
                if (!this.items[1].Normal.IsParallel(this.items[2].Normal))
                {
                    Calc.Swap(ref measures2, ref measures3);
                }
                Point addVector = this.items[1].YVector * measures2 * 0.5;
                Point lerp1 = this.items[2].Point - addVector;
                Point addVector2 = this.items[1].YVector * this.items[1].Size.Value1 * 0.5;
                Point lerp2 = this.items[1].Point - addVector2;
                Point line = ValleLia.Math.Line.Lerp(lerp2, lerp1, ratio);
                GC.KeepAlive(this);
                return line;
            }
            Point pointEmpty = Point.Empty;
            GC.KeepAlive(this);
            return pointEmpty;
        }

        /// <summary>
        /// Point on the straight segment from end 1's point to end 2's point, or Point.Empty when
        /// either end is missing.
        /// </summary>
        public Point get_OnLine(double ratio)
        {
            if (this.items[1] != null && this.items[2] != null)
            {
                var endPoint = this.items[2].Point;
                var point2 = ValleLia.Math.Line.Lerp(this.items[1].Point, endPoint, ratio);
                GC.KeepAlive(this);
                return point2;
            }
            Point pointEmpty = Point.Empty;
            GC.KeepAlive(this);
            return pointEmpty;
        }

        /// <summary>
        /// Point on the circle around end 1's point in its section plane. The radius is half of
        /// Value2, or half of Value1 when Value2 is near zero, as for a round size. End 1's YVector
        /// is rotated about its Vector by angle.
        /// </summary>
        public Point get_OnLineCircumOfLower(double angle)
        {
            if (this.items[1] != null && this.items[2] != null)
            {
                double measures2 = 0.0;
                if (!Calc.IsNearZero(this.items[1].Size.Value2))
                {
                    measures2 = this.items[1].Size.Value2;
                }
                else
                {
                    measures2 = this.items[1].Size.Value1;
                }
                Point point = this.items[1].YVector * Matrix.RotationV(this.items[1].Vector, angle) * measures2 * 0.5;
                Point point2 = this.items[1].Point + point;
                GC.KeepAlive(this);
                return point2;
            }
            Point pointEmpty = Point.Empty;
            GC.KeepAlive(this);
            return pointEmpty;
        }

        /// <summary>
        /// Circle point around end 2's point, using end 2's size for the radius but end 1's YVector
        /// and rotation axis. Equal angles therefore give matching points on both end circles.
        /// </summary>
        public Point get_OnLineCircumOfUpper(double angle)
        {
            if (this.items[1] != null && this.items[2] != null)
            {
                double measures2 = 0.0;
                if (!Calc.IsNearZero(this.items[2].Size.Value2))
                {
                    measures2 = this.items[2].Size.Value2;
                }
                else
                {
                    measures2 = this.items[2].Size.Value1;
                }
                Point point = this.items[1].YVector * Matrix.RotationV(this.items[1].Vector, angle) * measures2 * 0.5;
                Point point2 = this.items[2].Point + point;
                GC.KeepAlive(this);
                return point2;
            }
            Point pointEmpty = Point.Empty;
            GC.KeepAlive(this);
            return pointEmpty;
        }

        /// <summary>
        /// Interpolates between the matching lower and upper circle points at one angle. lineWeigth
        /// is the blend ratio along that line.
        /// </summary>
        public Point get_OnLineRidge(double viweAngle, double lineWeigth)
        {
            Point point = this.get_OnLineCircumOfLower(viweAngle);
            Point point2 = this.get_OnLineCircumOfUpper(viweAngle);
            Point point3 = ValleLia.Math.Line.Lerp(point, point2, lineWeigth);
            GC.KeepAlive(this);
            return point3;
        }

        /// <summary>
        /// Convenience wrapper for the viewID indexer.
        /// </summary>
        public bool get_ShowSectionMark(uint viewID) { return this[viewID]; }

        /// <summary>
        /// Visible in a view when showSectionMark differs from the view's membership in
        /// ductSectionMarkViews. For example, a default of true with view 5 listed gives false for
        /// view 5 and true for every other view.
        /// </summary>
        public virtual bool this[uint viewID]
        {
            get
            {
                if (this.ductSectionMarkViews != null && this.ductSectionMarkViews.Contains(viewID))
                {
                    GC.KeepAlive(this);
                    return !this.showSectionMark;
                }
                return this.showSectionMark;
            }
            // Keeps the view listed exactly when the wanted value differs from the default. Backup
            // is called only before an actual list change, or once when the list is first created.
            set
            {
                if (this.ductSectionMarkViews == null)
                {
                    Backup();
                    this.ductSectionMarkViews = new List<uint>();
                }
                if (this.showSectionMark)
                {
                    if (value)
                    {
                        if (this.ductSectionMarkViews.Contains(viewID))
                        {
                            Backup();
                            this.ductSectionMarkViews.Remove(viewID);
                        }
                    }
                    else
                    {
                        if (!this.ductSectionMarkViews.Contains(viewID))
                        {
                            Backup();
                            this.ductSectionMarkViews.Add(viewID);
                        }
                    }
                }
                else
                {
                    if (!value)
                    {
                        if (this.ductSectionMarkViews.Contains(viewID))
                        {
                            Backup();
                            this.ductSectionMarkViews.Remove(viewID);
                        }
                    }
                    else
                    {
                        if (!this.ductSectionMarkViews.Contains(viewID))
                        {
                            Backup();
                            this.ductSectionMarkViews.Add(viewID);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Changing the default leaves the list alone, so the views already listed flip along with
        /// it. For example, with list {5}, setting false makes view 5 show its mark while all other
        /// views hide it.
        /// </summary>
        public bool ShowSectionMark
        {
            get { return this.showSectionMark; }
            set
            {
                if (this.showSectionMark != value)
                {
                    Backup();
                    this.showSectionMark = value;
                }
            }
        }

        /// <summary>
        /// Always true here. Subtypes override it to drop the ShowSectionMark property, which
        /// GetPropertyIDs and GetPropertyState both consult.
        /// </summary>
        public virtual bool EnablePropertyShowSectionMark
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a fresh item numbered no from a template: it copies size, vectors, point and the
        /// three type names, then applies the revisions the subtype enables. A null template
        /// returns null. no must be at least 1, because per-end keys use ChainNumbers[no - 1].
        /// </summary>
        protected ChainedItem MakeChainedItem(int no, ChainedItem chain)
        {
            ChainedItem rchain;
            string val = null;

            if (chain == null)
            {
                return null;
            }

            rchain = new ChainedItem();
            rchain.Size.Copy(chain.Size);
            rchain.Vector = chain.Vector;
            rchain.Normal = chain.Normal;
            rchain.Point = chain.Point;
            rchain.ConnectTypeName = chain.ConnectTypeName;
            rchain.InsertTypeName = chain.InsertTypeName;
            rchain.PipeTypeName = chain.PipeTypeName;
            rchain.No = (short)no;

            string str;
            string str2;

            // The copied point and vector define the item for Project. The item's point is then
            // replaced by the projection of the part's alignment point.
            rchain.Point = rchain.Project(PartsAlignmentInfo.Point);
            // When the subtype enables it and the template's Normal is not parallel to the
            // alignment normal, rect sizes have W and H swapped and the template's YVector becomes
            // the Normal, so height follows the part's normal.
            if (IsReviceChainedItemNormal())
            {
                if (!Point.IsParallel(PartsAlignmentInfo.Normal, chain.Normal))
                {
                    if (rchain.Size.IsRectDuctType())
                    {
                        rchain.Size.SwapWHSize();
                    }
                    rchain.Normal = chain.YVector;
                }
            }

            val = null;
            if (IsReviceConnctType())
            {
                // Each of the three type names is looked up under a per-end key first, built from
                // the base name plus ChainNumbers[no - 1], and then under the plain base name. A
                // null or empty result keeps the name copied from the template.
                str = ConnectName1;
                if (!this.GetPartsSystemData(str + ChainNumbers[no - 1], ref val))
                {
                    val = this.get_PartsSystemData(ConnectName1);
                }
                if (!string.IsNullOrEmpty(val))
                {
                    rchain.ConnectTypeName = val;
                }
                str2 = ConnectName2;
                if (!this.GetPartsSystemData(str2 + ChainNumbers[no - 1], ref val))
                {
                    val = this.get_PartsSystemData(ConnectName2);
                }
                if (!string.IsNullOrEmpty(val))
                {
                    rchain.InsertTypeName = val;
                }
                str = ConnectName3;
                if (!this.GetPartsSystemData(str + ChainNumbers[no - 1], ref val))
                {
                    val = this.get_PartsSystemData(ConnectName3);
                }
                if (!string.IsNullOrEmpty(val))
                {
                    rchain.PipeTypeName = val;
                }
            }
            // SingleLength uses only the per-end key, with no fallback. When the lookup fails, the
            // item keeps its own SingleLength.
            str = SingleLength;
            if (this.GetPartsSystemData(str + ChainNumbers[no - 1], ref val))
            {
                rchain.SingleLength = Math.StringConvert.ToDouble(val);
            }

            // Outside unit-chart mode every built item is marked as a connection end.
            // ReSetChainedItem later restores ends that were unmarked before the rebuild.
            if (!IsUnitChart())
            {
                rchain.ConnectEnd = true;
            }

            return rchain;
        }

        /// <summary>
        /// Takes the item number from the template itself.
        /// </summary>
        protected ChainedItem MakeChainedItem(ChainedItem chain)
        {
            return MakeChainedItem(chain.No, chain);
        }

        /// <summary>
        /// Makes every circle-duct or pipe end match the first rect end found, in argument order,
        /// by copying its size and three type names. When no rect end exists, nothing changes. Rect
        /// ends and null arguments are left alone.
        /// </summary>
        protected void CircleToRectChainedItem(ChainedItem chain0, ChainedItem chain1, ChainedItem chain2, ChainedItem chain3)
        {
            ChainedItem rectItem = null;

            if (chain0 != null && chain0.Size.IsRectDuctType()) rectItem = chain0;
            else if (chain1 != null && chain1.Size.IsRectDuctType()) rectItem = chain1;
            else if (chain2 != null && chain2.Size.IsRectDuctType()) rectItem = chain2;
            else if (chain3 != null && chain3.Size.IsRectDuctType()) rectItem = chain3;

            if (rectItem == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (chain0 != null)
            {
                if (chain0.Size.IsCircleDuctType() || chain0.Size.IsPipeType())
                {
                    chain0.Size.Copy(rectItem.Size);
                    chain0.ConnectTypeName = rectItem.ConnectTypeName;
                    chain0.InsertTypeName = rectItem.InsertTypeName;
                    chain0.PipeTypeName = rectItem.PipeTypeName;
                }
            }
            if (chain1 != null)
            {
                if (chain1.Size.IsCircleDuctType() || chain1.Size.IsPipeType())
                {
                    chain1.Size.Copy(rectItem.Size);
                    chain1.ConnectTypeName = rectItem.ConnectTypeName;
                    chain1.InsertTypeName = rectItem.InsertTypeName;
                    chain1.PipeTypeName = rectItem.PipeTypeName;
                }
            }
            if (chain2 != null)
            {
                if (chain2.Size.IsCircleDuctType() || chain2.Size.IsPipeType())
                {
                    chain2.Size.Copy(rectItem.Size);
                    chain2.ConnectTypeName = rectItem.ConnectTypeName;
                    chain2.InsertTypeName = rectItem.InsertTypeName;
                    chain2.PipeTypeName = rectItem.PipeTypeName;
                }
            }
            if (chain3 != null)
            {
                if (chain3.Size.IsCircleDuctType() || chain3.Size.IsPipeType())
                {
                    chain3.Size.Copy(rectItem.Size);
                    chain3.ConnectTypeName = rectItem.ConnectTypeName;
                    chain3.InsertTypeName = rectItem.InsertTypeName;
                    chain3.PipeTypeName = rectItem.PipeTypeName;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies one common outside margin to all rect-category ends: the largest positive
        /// WOutside - W among them. For example, ends with W 500 / WOutside 540 and W 400 /
        /// WOutside 400 give a margin of 40, so the second becomes WOutside 440 and both get
        /// HOutside = H + 40. The margin starts at 0, so it is never negative.
        /// </summary>
        protected void RectToCardboardRectChainedItemSize(ChainedItem chain0, ChainedItem chain1, ChainedItem chain2, ChainedItem chain3)
        {
            double add = 0.0f;
            if (chain0 != null && chain0.Size.IsRectDuctCategory())
            {
                if (chain0.Size.WOutside - chain0.Size.W > 0.0) add = chain0.Size.WOutside - chain0.Size.W;
            }
            if (chain1 != null && chain1.Size.IsRectDuctCategory())
            {
                if (chain1.Size.WOutside - chain1.Size.W > add) add = chain1.Size.WOutside - chain1.Size.W;
            }
            if (chain2 != null && chain2.Size.IsRectDuctCategory())
            {
                if (chain2.Size.WOutside - chain2.Size.W > add) add = chain2.Size.WOutside - chain2.Size.W;
            }
            if (chain3 != null && chain3.Size.IsRectDuctCategory())
            {
                if (chain3.Size.WOutside - chain3.Size.W > add) add = chain3.Size.WOutside - chain3.Size.W;
            }

            if (chain0 != null && chain0.Size.IsRectDuctCategory())
            {
                chain0.Size.WOutside = chain0.Size.W + add;
                chain0.Size.HOutside = chain0.Size.H + add;
            }
            if (chain1 != null && chain1.Size.IsRectDuctCategory())
            {
                chain1.Size.WOutside = chain1.Size.W + add;
                chain1.Size.HOutside = chain1.Size.H + add;
            }
            if (chain2 != null && chain2.Size.IsRectDuctCategory())
            {
                chain2.Size.WOutside = chain2.Size.W + add;
                chain2.Size.HOutside = chain2.Size.H + add;
            }
            if (chain3 != null && chain3.Size.IsRectDuctCategory())
            {
                chain3.Size.WOutside = chain3.Size.W + add;
                chain3.Size.HOutside = chain3.Size.H + add;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds chained items through SetChainedItem while preserving which ends were not
        /// connection ends, then clears fabricate data. When the current collection is null or
        /// empty, nothing happens, even if items has content.
        /// </summary>
        protected void ReSetChainedItem(ChainedItems items)
        {
            if (ChainedItems == null || ChainedItems.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // Numbers are recorded before the rebuild because MakeChainedItem may set ConnectEnd
            // to true on rebuilt items.
            List<short> list = new List<short>();
            foreach (ChainedItem chain in ChainedItems.Dictionary.Values)
            {
                if (!chain.ConnectEnd)
                {
                    list.Add(chain.No);
                }
            }

            // By default each current item's point is replaced by its projection of BasePoint.
            // This acts on the current ChainedItems, which is the argument only when the
            // no-argument overload is used.
            if (this.IsReviceChainedItemPoint())
            {
                foreach (ChainedItem chain2 in ChainedItems.Dictionary.Values)
                {
                    var point2 = BasePoint;
                    var npoint2 = chain2.Project(point2);
                    chain2.Point = npoint2;
                }
            }

            SetChainedItem(items);
            // Restores ConnectEnd to false on the ends recorded before the rebuild.
            foreach (short chainNo in list)
            {
                SetConnectEnd(chainNo, false);
            }
            ClearFabricate();
        }

        protected void ReSetChainedItem()
        {
            this.ReSetChainedItem(this.ChainedItems);
        }

        /// <summary>
        /// Chooses where a single-line symbol ends for an item. In design mode with a visible mark
        /// scale, the length grows with the mark scale and shrinks with the transform scale. With
        /// the paper-size setting on, GetSingleLength is used. Otherwise the item's own point is
        /// returned.
        /// </summary>
        protected Point GetSingleChainItemPoint(ValleLia.Entities.FacilityItems.ChainedItem item, IDrawingSurface drawingSurface)
        {
            Point point = new Point();
            if (item.Size.IsDesignMode() && drawingSurface != null && drawingSurface.TransformScale > 0
                && !IsHideMarkScale(drawingSurface, 1.0))
            {
                Point pointDist = item.Vector * item.SingleLength * this.GetMarkScale(drawingSurface) / drawingSurface.TransformScale;
                point = item.CenterPoint + pointDist;
            }
            else if (SingleLineSetting.VertialDuctPaperSize)
            {
                Point pointDist = item.Vector * this.GetSingleLength(item.No, drawingSurface);
                point = item.CenterPoint + pointDist;
            }
            else
            {
                point = item.Point;
            }
            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// Reports a kink when two rect ends have sections turned against each other, meaning
        /// neither the YVector nor the Normal of one is parallel to either axis of the other. Fewer
        /// than two entries give false.
        /// </summary>
        protected virtual bool IsKinkChainedItem(params ChainedItem[] arrayItem)
        {
            if (arrayItem != null)
            {
                bool hasLength = false;

                int count = arrayItem.Length;
                if (count > 1)
                {
                    hasLength = false;
                    for (int k = 0; k < arrayItem.Length; k++)
                    {
                        // When any entry has a positive length, the parallel tests below are
                        // looser, passing 2.0 as the tolerance argument.
                        if ((!Calc.IsNearZero(arrayItem[k].Length)) && (arrayItem[k].Length > 0.0))
                        {
                            hasLength = true;
                        }
                    }

                    // i runs to n-2 and j from 1 to n-1, so pairs are checked in both orders and i
                    // == j can occur. A rect end compared with itself is always parallel and never
                    // counts as a kink.
                    for (int i = 0; i < (arrayItem.Length - 1); i++)
                    {
                        if (arrayItem[i].Size.IsRectDuctType())
                        {
                            for (int j = 1; j < arrayItem.Length; j++)
                            {
                                if (arrayItem[j].Size.IsRectDuctType())
                                {
                                    if (!hasLength)
                                    {
                                        if ((!Point.IsParallel(arrayItem[i].YVector, arrayItem[j].YVector)) && !Point.IsParallel(arrayItem[i].YVector, arrayItem[j].Normal))
                                        {
                                            if ((!Point.IsParallel(arrayItem[i].Normal, arrayItem[j].YVector)) && !Point.IsParallel(arrayItem[i].Normal, arrayItem[j].Normal))
                                            {
                                                GC.KeepAlive(this);
                                                return true;
                                            }
                                        }
                                    }
                                    else if (!Point.IsParallel(arrayItem[i].YVector, arrayItem[j].YVector, 2.0) && !Point.IsParallel(arrayItem[i].YVector, arrayItem[j].Normal, 2.0))
                                    {
                                        if ((!Point.IsParallel(arrayItem[i].Normal, arrayItem[j].YVector, 2.0) && !Point.IsParallel(arrayItem[i].Normal, arrayItem[j].Normal, 2.0)))
                                        {
                                            GC.KeepAlive(this);
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Places each item at slot |key| - 1. For example, keys 1, 2 and -3 with a count of 3 fill
        /// all three slots. Keys outside 1..Count are dropped and leave their slot null.
        /// </summary>
        protected bool IsKinkChainedItem(ChainedItems chains)
        {
            if (chains != null && chains.Count > 1)
            {
                short index;
                ChainedItem[] arrayItem = new ChainedItem[chains.Count];
                foreach (short key in chains.Dictionary.Keys)
                {
                    index = System.Math.Abs(key);
                    if ((index > 0) && (index <= chains.Count))
                    {
                        arrayItem[index - 1] = chains[key];
                    }
                }
                GC.KeepAlive(this);
                return this.IsKinkChainedItem(arrayItem);
            }
            return false;
        }

        /// <summary>
        /// GetDataList() with no arguments yields an empty list, so the base has no defaults and
        /// subtypes override this to supply them.
        /// </summary>
        public virtual List<object> GetDefaultData()
        {
            var list = GetDataList();
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Makes data at least as long as the defaults. A null list becomes the defaults. A shorter
        /// list gets the missing tail appended, so 5 entries against 8 defaults gain
        /// defaults[5..7]. Existing values and a longer list are left as they are, and Backup runs
        /// only when something changes.
        /// </summary>
        protected void FillDataGap()
        {
            if (data == null)
            {
                Backup();
                data = GetDefaultData();
            }
            else
            {
                List<object> dObjs = GetDefaultData();
                if (dObjs != null && data.Count < dObjs.Count)
                {
                    Backup();
                    var no = data.Count;
                    while (no < dObjs.Count)
                    {
                        data.Add(dObjs[no]);
                        no = no + 1;
                    }
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Hook that set_Data, set_DataOnly and the Data setter call after a change. no is the
        /// changed index, or -1 after a whole-list replacement.
        /// </summary>
        protected virtual void UpdateData(int no)
        {
        }

        /// <summary>
        /// Converts sizes in millimetres to an area in square metres (x0.001 per side) and asks the
        /// calculation tables for the velocity of AirVolume through it. For example, a 500x300 rect
        /// without the circle option gives 0.15 m2, and an aperture ratio of 80 reduces that to
        /// 0.12. Unfixed size, a null size, zero area or a failing lookup all give 0.
        /// </summary>
        protected double GetAirVelocity(Size size, double apertureRatio, bool useCircleSize)
        {
            double ret;
            if (this.UnfixedSize)
            {
                return 0.0;
            }
            if (size == null)
            {
                return 0.0;
            }
            double areaM = 0.0;
            if (size.IsRectDuctType())
            {
                // With useCircleSize, a rect duct is treated as a round duct of the diameter the
                // tables give for its W and H.
                if (useCircleSize)
                {
                    ValleLia.Tools.CalculationTables calculationTables = Application.CalculationTables;
                    double circleSize = Tools.CalculationTables.GetCircleDuctSize(size.Value1, size.Value2) * 0.001;
                    areaM = (circleSize * circleSize) * 0.25 * System.Math.PI;
                }
                else
                {
                    double msizeW = size.Value1 * 0.001;
                    double msizeH = size.Value2 * 0.001;
                    areaM = msizeH * msizeW;
                }
            }
            else
            {
                // Non-rect sizes are treated as round, with Value1 as the diameter.
                double msizeR = size.Value1 * 0.001;
                areaM = msizeR * msizeR * 0.25 * System.Math.PI;
            }

            if (areaM == 0.0)
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            // apertureRatio is a percentage. Zero or negative values leave the full area.
            if (apertureRatio > 0) areaM = ((apertureRatio / 100.0) * areaM);

            try
            {
                double velocity = Tools.CalculationTables.GetDuctVelocityFromArea(this.AirVolume, areaM);
                GC.KeepAlive(this);
                ret = velocity;
            }
            catch (Exception)
            {
                ret = 0.0;
            }
            return ret;
        }

        /// <summary>
        /// Looks up end no and forwards its size. A missing end or size gives 0.
        /// </summary>
        protected double GetAirVelocity(short no, double apertureRatio, bool useCircleSize)
        {
            Size size;
            ChainedItem chain = this.get_ChainedItem(no);
            if (chain != null && (size = chain.Size) != null)
            {
                return GetAirVelocity(size, apertureRatio, useCircleSize);
            }
            return 0.0;
        }

        /// <summary>
        /// Hook for MakeChainedItem: whether to turn item sections to follow the part's normal. Off
        /// by default.
        /// </summary>
        protected virtual bool IsReviceChainedItemNormal()
        {
            return false;
        }

        /// <summary>
        /// Hook for MakeChainedItem: whether to read connection type names from parts system data.
        /// Off by default.
        /// </summary>
        protected virtual bool IsReviceConnctType()
        {
            return false;
        }

        /// <summary>
        /// Hook for ReSetChainedItem: whether to re-project item points from BasePoint before
        /// rebuilding. On by default.
        /// </summary>
        protected virtual bool IsReviceChainedItemPoint()
        {
            return true;
        }

        /// <summary>
        /// Decides whether switching to partsID must reset the data list. Data is kept when the new
        /// ID shares this part's folder, or when both are rect metal duct parts, or both circle
        /// duct parts. An empty or null ID on either side always resets.
        /// </summary>
        protected override bool IsInitializeData(PartsID partsID)
        {
            if (PartsID != null && !PartsID.IsEmpty())
            {
                if (partsID != null && !partsID.IsEmpty())
                {
                    if (partsID.FolderFullID == this.PartsID.FolderFullID)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (this.IsRectMetalDuctParts() && FacilityEntity.IsRectMetalDuctParts(partsID))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (this.IsCircleDuctParts() && FacilityEntity.IsCircleDuctParts(partsID))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    return true;
                }
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Forwards to the tracker overload with port number 0.
        /// </summary>
        protected void OffsetPipeCreateTracker(Trackers trackers, IDrawingSurface drawingSurface)
        {
            this.OffsetPipeCreateTracker(trackers, 0, drawingSurface);
        }

        /// <summary>
        /// Creates a move tracker anchored on end 2's point, or on end 1's when end 2 sits at
        /// BasePoint. For container nodes of S shape or movement shape "C", it appends a correction
        /// value to the tracker command. Returns null when either end is missing.
        /// </summary>
        protected Tracker CreateSubMoveTracker(IDrawingSurface drawingSurface)
        {
            double topValue = 0.0, bottomValue = 0.0;

            if (this.items[1] != null && items[2] != null)
            {
                Point o = this.items[2].Point;
                if (o.IsNear(BasePoint))
                {
                    o = this.items[1].Point;
                }
                Tracker tracker = this.CreateMoveTracker(drawingSurface, o);
                if (tracker != null)
                {
                    ContainerNode c = this.GetContainerNode();
                    if (c != null)
                    {
                        if (c.IsShapeS() || c.Movement.ShapeType == "C")
                        {
                            Matrix matrix2 = drawingSurface.TransformMatrix;
                            Viewport viewport = this.Database.Viewports[drawingSurface.ViewportID];
                            // With a viewport whose base axis is Y, the identity matrix is used
                            // instead of the drawing transform.
                            if ((viewport != null) && (viewport.BaseAxis == Axis.Y))
                            {
                                matrix2 = Matrix.Identity;
                            }

                            ChainedItems cItemMatrix = null;
                            if (this.ChainedItems != null)
                            {
                                // GetMoveCorrectionData receives a clone, not the part's own item
                                // collection. Only the top value it returns is used.
                                cItemMatrix = this.ChainedItems.Clone();
                            }

                            if (c.GetMoveCorrectionData(matrix2, cItemMatrix, ref topValue, ref bottomValue))
                            {
                                double top = topValue;
                                string str;
                                string str2;
                                string str3;

                                str = "|180|";
                                str2 = "||";
                                str3 = tracker.Command;
                                tracker.Command = str3 + str2 + top.ToString() + str;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return tracker;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Builds two edge trackers named EdgePointS and EdgePointE, one at each end, each moving
        /// along its own axis toward the other end's projection. Returns null when either end is
        /// missing, or when end 1's axis, transformed to the view and normalized, passes IsNearXY.
        /// </summary>
        protected Trackers CreateModifyOnAxisTrackers(IDrawingSurface drawingSurface)
        {
            ChainedItem chain1 = items[1];
            ChainedItem chain2 = items[2];
            if (chain1 != null && chain2 != null)
            {
                Matrix matrix = drawingSurface.TransformMatrix;
                Point vector = chain1.Vector * matrix;
                Point unitVector = vector.UnitVector();
                if (unitVector.IsNearXY())
                {
                    GC.KeepAlive(this);
                    return null;
                }
                Trackers trackers = new Trackers();
                Point ep = chain1.Project(chain2.Point);
                Tracker Tracker = CreateModifyOnAxisTracker(drawingSurface, "EdgePointS", chain1.Point, ep, chain1.Vector);
                if (Tracker != null)
                {
                    // AddSubEdit mode plus the appended command text let ModifyOnAxisPoint receive
                    // the dragged length under the tracker's name.
                    Tracker.Command = Tracker.Command + "|0.0|Non";
                    Tracker.Mode = TrackerMode.AddSubEdit;
                    trackers.Add(Tracker);
                }
                Point ep1 = chain2.Project(chain1.Point);
                Tracker Tracker1 = CreateModifyOnAxisTracker(drawingSurface, "EdgePointE", chain2.Point, ep1, chain2.Vector);
                if (Tracker1 != null)
                {
                    Tracker1.Command = Tracker1.Command + "|0.0|Non";
                    Tracker1.Mode = TrackerMode.AddSubEdit;
                    trackers.Add(Tracker1);
                }
                GC.KeepAlive(this);
                return trackers;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Applies an edge-tracker drag as a new straight length. The change is the drag length
        /// minus the current "Length" parameter, clamped below by GetMinimumLength and, in a
        /// container with the overlap setting on, above by the container's maximum straight length.
        /// It is stored as AddEdgeLength1 or AddEdgeLength2. For example, length 1000 dragged to
        /// 1200 adds 200.
        /// </summary>
        protected void ModifyOnAxisPoint(ModifyOnAxisArg arg)
        {
            Container container = null;

            ChainedItem chainItem = this.items[1];
            if (chainItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            string prmValue = null;
            container = null;

            if (this.GetParameter("Length", ref prmValue))
            {
                double addLength;
                string prm;

                double length = Math.StringConvert.ToDouble(prmValue);
                double edge = Calc.Round(arg.Value, 5);
                bool result = false;

                // Drags of 0.001 or less, after rounding to 5 decimals, are ignored.
                if (edge <= 0.001)
                {
                    GC.KeepAlive(this);
                    return;
                }
                double minimumLength = this.GetMinimumLength();
                if (minimumLength > edge) edge = minimumLength;

                addLength = edge - length;
                container = null;

                ContainerNode node = this.GetContainerNode(ref container);

                bool IsNotchForDuctType = false;
                // In a notch node, the end facing the main node stays fixed: a drag of that end
                // returns without change.
                if (node != null && !node.IsMainNode())
                {
                    int portNo = node.GetNotchNodePortNoOfMainNodeSide();
                    if (portNo == 1)
                    {
                        if (arg.Name == "EdgePointS")
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    else if (portNo == 2)
                    {
                        if (arg.Name == "EdgePointE")
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    IsNotchForDuctType = true;
                }

                prm = "StaticSettings.Facility.NgOverLap";

                int endPointNo = 2;

                if (this.DrawingSettings.GetBoolean(prm, true) && container != null)
                {
                    endPointNo = arg.Name == "EdgePointS" ? 1 : 2;

                    double maxLength = container.GetMaxStraightLength(this, endPointNo);

                    // A maximum of 0.001 or less is treated as no limit.
                    if (maxLength > 0.001 && addLength > maxLength)
                    {
                        addLength = maxLength;
                    }
                }

                Point vector1 = new Point(0.0, 0.0, 0.0);
                string prmName = "AddEdgeLength2";

                // Only a start-edge drag moves the part, by the end-1 axis times the added length,
                // because the start face travels. An end-edge drag grows in place.
                if (arg.Name == "EdgePointS")
                {
                    vector1 = chainItem.Vector * addLength;
                    prmName = "AddEdgeLength1";
                }

                result = this.SetParameter(prmName, addLength.ToString());

                if (container != null)
                {
                    // A container moves the node itself and then replaces it with the FabricateEnd
                    // flag. Notch nodes pass false as the last argument.
                    container.NodeMoveOnlyContainer(this, vector1, !IsNotchForDuctType);
                    container.ReplaceContainer(this.ID, ContainerNode.WorkFlag.FabricateEnd);
                }
                else if (!IsCardboardRectSCurve() || result)
                {
                    MoveArg moveArg = new MoveArg();
                    moveArg.MoveVector = vector1;
                    this.Move(moveArg);
                }
            }
        }

        /// <summary>
        /// Moves the part by moveVector, through its container when one is found and by shifting
        /// BasePoint otherwise. An empty vector does nothing. The result is always true.
        /// </summary>
        protected bool NodeMoveOnlyContainer(Point moveVector)
        {
            if(!moveVector.IsEmpty())
            {
                Container container = this.FindEntity(this.ContainerID) as Container;
                if(container != null)
                {
                    container.NodeMoveOnlyContainer(this, moveVector);
                }

                else
                {
                    var newPos = this.BasePoint + moveVector;
                    this.BasePoint = newPos;
                }
            }
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// True when every item's axis has near-zero Z, meaning the part lies flat. No items also
        /// gives true.
        /// </summary>
        protected bool IsFlatParts()
        {
            if (this.ChainedItems != null)
            {
                foreach (ChainedItem chain in this.ChainedItems.Dictionary.Values)
                {
                    if (!Calc.IsNearZero(chain.Vector.Z))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when every considered item's axis has near-zero XY length, meaning it runs straight
        /// up or down. With checkConnectEnd, connection ends are skipped. A null collection gives
        /// false, but an empty one gives true.
        /// </summary>
        protected bool IsVerticalParts(bool checkConnectEnd)
        {
            if (this.ChainedItems != null)
            {
                foreach (ChainedItem chain in this.ChainedItems.Dictionary.Values)
                {
                    if ((!checkConnectEnd || !chain.ConnectEnd) && !Calc.IsNearZero(chain.Vector.LengthXY()))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        protected bool IsVerticalParts()
        {
            return this.IsVerticalParts(false);
        }

        /// <summary>
        /// Tests whether ends 1 and 2 line up by center, bottom, top, right or left faces,
        /// returning true at the first match. item1 and item2 are only checked for null, while
        /// every comparison reads ChainedItems[1] and [2]. An empty vector tests whether the paired
        /// points lie along end 1's axis; a vector parallel to Normal or YVector tests whether they
        /// project to one point along that axis.
        /// </summary>
        protected bool IsEqualsSideOrCenter(Point vector, ChainedItem item1, ChainedItem item2)
        {
            if (item1 != null && item2 != null)
            {
                ValleLia.Math.Line line;
                Point point;
                Point point2 = new Point();
                Point point3 = new Point();
                if (vector.IsNear())
                {
                    if ((this.ChainedItems[2].Point - this.ChainedItems[1].Point).IsParallel(this.ChainedItems[1].Vector))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else if (this.ChainedItems[1].Normal.IsParallel(vector))
                {
                    line = new ValleLia.Math.Line(this.ChainedItems[1].Point, this.ChainedItems[1].Point + this.ChainedItems[1].Normal);
                    point2 = line.Project(this.ChainedItems[1].Point);
                    point3 = line.Project(this.ChainedItems[2].Point);
                    if (point2.IsNear(point3))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else if (this.ChainedItems[1].YVector.IsParallel(vector))
                {
                    point = this.ChainedItems[1].YVector;
                    line = new ValleLia.Math.Line(this.ChainedItems[1].Point, this.ChainedItems[1].Point + point);
                    point2 = line.Project(this.ChainedItems[1].Point);
                    point3 = line.Project(this.ChainedItems[2].Point);
                    if (point2.IsNear(point3))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }

                // Offsets both ends by minus half their Height along end 1's Normal, so both face
                // points are measured in end 1's frame. Only the empty-vector and Normal modes
                // test this pair.
                Size sizeItem11 = this.ChainedItems[1].Size;
                Point addVector = this.ChainedItems[1].Normal * sizeItem11.Height * 0.5;
                Point top1 = this.ChainedItems[1].Point - addVector;

                Size sizeItem12 = this.ChainedItems[2].Size;
                Point addVector1 = this.ChainedItems[1].Normal * sizeItem12.Height * 0.5;
                Point top2 = this.ChainedItems[2].Point - addVector1;

                if (vector.IsNear())
                {
                    if ((top2 - top1).IsParallel(this.ChainedItems[1].Vector))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else if (this.ChainedItems[1].Normal.IsParallel(vector))
                {
                    line = new ValleLia.Math.Line(this.ChainedItems[1].Point, this.ChainedItems[1].Point + this.ChainedItems[1].Normal);
                    top1 = line.Project(top1);
                    top2 = line.Project(top2);
                    if (top1.IsNear(top2))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }

                // Same face test on the opposite side, plus half Height along end 1's Normal.
                Size sizeItem21 = this.ChainedItems[1].Size;
                Point addVector2 = this.ChainedItems[1].Normal * sizeItem21.Height * 0.5;
                Point bottom1 = this.ChainedItems[1].Point + addVector2;

                Size sizeItem22 = this.ChainedItems[2].Size;
                Point addVector3 = this.ChainedItems[1].Normal * sizeItem22.Height * 0.5;
                Point bottom2 = this.ChainedItems[2].Point + addVector3;

                if (vector.IsNear())
                {
                    if ((bottom2 - bottom1).IsParallel(this.ChainedItems[1].Vector))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else if (this.ChainedItems[1].Normal.IsParallel(vector))
                {
                    line = new ValleLia.Math.Line(this.ChainedItems[1].Point, this.ChainedItems[1].Point + this.ChainedItems[1].Normal);
                    bottom1 = line.Project(bottom1);
                    bottom2 = line.Project(bottom2);
                    if (bottom1.IsNear(bottom2))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }

                // Side faces use half Width along end 1's YVector. Only the empty-vector and
                // YVector modes test these pairs.
                Point addVector4 = this.ChainedItems[1].YVector * this.ChainedItems[1].Size.Width * 0.5;
                Point right1 = this.ChainedItems[1].Point + addVector4;

                Point addVector5 = this.ChainedItems[1].YVector * this.ChainedItems[2].Size.Width * 0.5;
                Point right2 = this.ChainedItems[2].Point + addVector5;

                if (vector.IsNear())
                {
                    if ((right2 - right1).IsParallel(this.ChainedItems[1].Vector))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else if (this.ChainedItems[1].YVector.IsParallel(vector))
                {
                    point = this.ChainedItems[1].YVector;
                    line = new ValleLia.Math.Line(this.ChainedItems[1].Point, this.ChainedItems[1].Point + point);
                    right1 = line.Project(right1);
                    right2 = line.Project(right2);
                    if (right1.IsNear(right2))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }

                Point addVector6 = this.ChainedItems[1].YVector * this.ChainedItems[1].Size.Width * 0.5;
                Point left1 = this.ChainedItems[1].Point - addVector6;

                Point addVector7 = this.ChainedItems[1].YVector * this.ChainedItems[2].Size.Width * 0.5;
                Point left2 = this.ChainedItems[2].Point - addVector7;

                if (vector.IsNear())
                {
                    if ((left2 - left1).IsParallel(this.ChainedItems[1].Vector))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else if (this.ChainedItems[1].YVector.IsParallel(vector))
                {
                    point = this.ChainedItems[1].YVector;
                    line = new ValleLia.Math.Line(this.ChainedItems[1].Point, this.ChainedItems[1].Point + point);
                    left1 = line.Project(left1);
                    left2 = line.Project(left2);
                    if (left1.IsNear(left2))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Builds a comma-separated code for up to four connections, with "-1" for a null chain.
        /// Each present chain starts with its Construction text, which the route entity beyond it
        /// overrides: "0" for a pipe, "1" for a flange duct, "3" for a Tdc duct. For example, a
        /// flange duct on the first chain and a pipe on the third give "1,-1,0,-1" when the others
        /// are null.
        /// </summary>
        protected string GetCEQConnectedMethodFormat(CEQExportChain waChain, CEQExportChain wbChain, CEQExportChain wcChain, CEQExportChain wdChain)
        {
            string[] strArray;
            int index;
            CEQExportChain cEQExportChain;

            CEQExportChain[] chains = new CEQExportChain[4];
            chains[0] = waChain;
            chains[1] = wbChain;
            chains[2] = wcChain;
            chains[3] = wdChain;

            strArray = new string[4];
            strArray[0] = "-1";
            strArray[1] = "-1";
            strArray[2] = "-1";
            strArray[3] = "-1";

            ContainerNode node = this.GetContainerNode();
            ContainerNode tnode, onode;
            ContainerNode nnode;

            for (index = 0; index < strArray.Length; index++)
            {
                cEQExportChain = chains[index];
                if (cEQExportChain != null)
                {
                    strArray[index] = cEQExportChain.Construction;
                    tnode = cEQExportChain.Node;
                    if (tnode != null)
                    {
                        nnode = null;
                        // When the chain's node is not itself a route, the walk steps away from
                        // this part's node, each step asking the current node for the branching
                        // node on the far side, until it reaches a route node or runs out of
                        // nodes.
                        if (tnode.IsRoute())
                        {
                            nnode = cEQExportChain.Node;
                        }
                        else
                        {
                            onode = cEQExportChain.Node;
                            for (var tarnode = node; tarnode != null;)
                            {
                                nnode = onode.GetNodeToBranchingNodeOfOtherNodeSide(tarnode);
                                if (nnode == null) break;
                                if (nnode.IsRoute())
                                {
                                    break;
                                }
                                tarnode = onode;
                                onode = nnode;
                            }
                        }

                        // When the walk ends on null, or the entity is neither a pipe nor a
                        // recognized duct, the Construction text stays.
                        if (nnode != null)
                        {
                            ValleLia.Databases.DbEntity entity = this.FindEntity(nnode.ID);
                            if (entity != null)
                            {
                                if (entity is Pipe)
                                {
                                    strArray[index] = "0";
                                }
                                else
                                {
                                    var duct = entity as Duct;
                                    if (duct != null)
                                    {
                                        if (duct.IsFlangeDuct())
                                        {
                                            strArray[index] = "1";
                                        }
                                        else if (duct.IsTdcDuct())
                                        {
                                            strArray[index] = "3";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            var ret = String.Join(",", strArray);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Without T16, flange primitives are created directly into primes. With T16, each created
        /// primitive gets hatch style 1 with pitch and width from the drawing settings (default 1
        /// each), and is stored under name followed by its own key.
        /// </summary>
        protected void CreateFlangePrimitiveWithT16(Primitives.Primitives primes, string name, ChainedItem chain
            , IDrawingSurface drawingSurface)
        {
            if (!this.T16)
            {
                Flange.Create(primes, name, this, chain, drawingSurface);
            }
            else
            {
                float pitch;
                string prm;
                short width;
                string prm2;

                prm = "StaticSettings.Facility.t16HatchPitch";
                pitch = this.DrawingSettings.GetSingle(prm, 1f);
                prm2 = "StaticSettings.Facility.t16HatchhWidth";
                width = this.DrawingSettings.GetInt16(prm2, (short)1);

                //プリミティブの作成
                var prims = Flange.Create(this, chain, drawingSurface);
                foreach (var primName in prims.Keys)
                {
                    var prim = prims[primName];
                    prim.SetHatchStyle(1);
                    prim.SetHatchPitch(pitch);
                    prim.SetHatchWidth((short)width);
                    primes.Add(name + primName, prim);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cardboard flanges go straight to the dedicated creator, with no T16 hatching.
        /// </summary>
        protected void CreateFlangePrimitiveForCardboard(Primitives.Primitives primes, string name, ChainedItem chain
            , IDrawingSurface drawingSurface)
        {
            Flange.CreateForCardboard(primes, name, this, chain, drawingSurface);
        }
        /// <summary>
        /// Hook that rebuilds the part from a chain collection. ReSetChainedItem and the SetDuct*
        /// methods call it. The base does nothing.
        /// </summary>
        public virtual void SetChainedItem(ChainedItems chains)
        {
        }

        /// <summary>
        /// Copies the given values into a new list in order. With no arguments the list is empty.
        /// </summary>
        public static List<object> GetDataList(params object[] arr)
        {
            int i;
            List<object> list = new List<object>();
            for (i = 0; i < arr.Length; i++)
            {
                list.Add(arr[i]);
            }
            return list;
        }

        /// <summary>
        /// Display text for the width of the listed ends. Non-empty unfixedSize text wins. A common
        /// width prints as a number, for example "500" for two ends of 500. Widths that differ
        /// beyond tolerance give "", and no ends give "-".
        /// </summary>
        public string GetDuctW(string unfixedSize, params short[] nums)
        {
            if (!string.IsNullOrEmpty(unfixedSize))
            {
                GC.KeepAlive(this);
                return unfixedSize;
            }
            if (((nums != null) && (nums.Length != 0)))
            {
                int j;
                double first = this.get_DuctW(nums[0]);
                for (j = 1; j < nums.Length; j++)
                {
                    if (!Calc.IsNearValue(first, this.get_DuctW(nums[j])))
                    {
                        return "";
                    }
                }
                double size = first;
                string str = size.ToString();
                GC.KeepAlive(this);
                return str;
            }
            return "-";
        }

        /// <summary>
        /// Same rule as GetDuctW, applied to Value2 heights.
        /// </summary>
        public string GetDuctH(string unfixedSize, params short[] nums)
        {
            if (!string.IsNullOrEmpty(unfixedSize))
            {
                GC.KeepAlive(this);
                return unfixedSize;
            }
            if (((nums != null) && (nums.Length != 0)))
            {
                int j;
                double first = this.get_DuctH(nums[0]);
                for (j = 1; j < nums.Length; j++)
                {
                    if (!Calc.IsNearValue(first, this.get_DuctH(nums[j])))
                    {
                        return "";
                    }
                }
                double size = first;
                string str = size.ToString();
                GC.KeepAlive(this);
                return str;
            }
            return "-";
        }

        /// <summary>
        /// Same rule as GetDuctW, applied to diameters.
        /// </summary>
        public string GetDuctPhi(string unfixedSize, params short[] nums)
        {
            if (!string.IsNullOrEmpty(unfixedSize))
            {
                GC.KeepAlive(this);
                return unfixedSize;
            }
            if (((nums != null) && (nums.Length != 0)))
            {
                int j;
                double first = this.get_DuctPhi(nums[0]);
                for (j = 1; j < nums.Length; j++)
                {
                    if (!Calc.IsNearValue(first, this.get_DuctPhi(nums[j])))
                    {
                        return "";
                    }
                }
                double size = first;
                string str = size.ToString();
                GC.KeepAlive(this);
                return str;
            }
            return "-";
        }

        /// <summary>
        /// Parses a size string and applies it as the width of each listed end. A result of 0 marks
        /// the size unfixed, and only in plan mode. Otherwise a standalone part becomes fixed, each
        /// end is resized, a container propagates the change, and a parts ID matching the new sizes
        /// is looked up and adopted if it has an item ID.
        /// </summary>
        public void SetDuctW(string value, params short[] nums)
        {
            if (nums != null && nums.Length != 0)
            {
                double size = Math.StringConvert.ToDoubleFacilitySize(value);
                if (size != 0)
                {
                    if (this.ContainerID == 0)
                    {
                        this.UnfixedSize = false;
                    }

                    for (int i = 0; i < nums.Length; i++)
                    {
                        this.set_DuctW(nums[i], size);
                    }

                    Container container = this.FindEntity(this.ContainerID) as Container;

                    if (container != null)
                    {
                        container.ChangeRouteSizeContainer(this, "Duct_RealW", value, nums);
                    }

                    // The lookup runs on a copy made after resizing, so it sees the new sizes.
                    // That same copy is handed to SetChainedItem when a match is adopted.
                    var chains = new ChainedItems();
                    chains.Copy(this.ChainedItems);
                    ValleLia.Tools.PartsID partsid = PartsSubSet.FindByPath(Size.GetSizeTable(DocumentSettings), this.PartsID, chains, this.GetPartsSheets());
                    if (partsid != null && !partsid.IsEmpty() && !string.IsNullOrEmpty(partsid.ItemID))
                    {
                        this.PartsID = partsid;
                        this.SetChainedItem(chains);
                    }
                }
                else
                {
                    if (Application.PlanMode) this.UnfixedSize = true;
                }
            }
        }

        /// <summary>
        /// Height version of SetDuctW, propagating to the container under "Duct_RealH".
        /// </summary>
        public void SetDuctH(string value, params short[] nums)
        {
            if (nums != null && nums.Length != 0)
            {
                double size = Math.StringConvert.ToDoubleFacilitySize(value);
                if (size != 0)
                {
                    if (this.ContainerID == 0)
                    {
                        this.UnfixedSize = false;
                    }

                    for (int i = 0; i < nums.Length; i++)
                    {
                        this.set_DuctH(nums[i], size);
                    }

                    Container container = this.FindEntity(this.ContainerID) as Container;

                    container?.ChangeRouteSizeContainer(this, "Duct_RealH", value, nums);

                    var chains = new ChainedItems();
                    chains.Copy(this.ChainedItems);
                    ValleLia.Tools.PartsID partsid = PartsSubSet.FindByPath(Size.GetSizeTable(DocumentSettings), this.PartsID, chains, this.GetPartsSheets());
                    if (partsid != null && !partsid.IsEmpty() && !string.IsNullOrEmpty(partsid.ItemID))
                    {
                        this.PartsID = partsid;
                        this.SetChainedItem(chains);
                    }
                }
                else
                {
                    if (Application.PlanMode) this.UnfixedSize = true;
                }
            }
        }

        /// <summary>
        /// Diameter version of SetDuctW, propagating to the container under "Duct_Phi".
        /// </summary>
        public void SetDuctPhi(string value, params short[] nums)
        {
            if (nums != null && nums.Length != 0)
            {
                double size = Math.StringConvert.ToDoubleFacilitySize(value);
                if (size != 0)
                {
                    if (this.ContainerID == 0)
                    {
                        this.UnfixedSize = false;
                    }

                    for (int i = 0; i < nums.Length; i++)
                    {
                        this.set_DuctPhi(nums[i], size);
                    }

                    Container container = this.FindEntity(this.ContainerID) as Container;

                    container?.ChangeRouteSizeContainer(this, "Duct_Phi", value, nums);

                    var chains = new ChainedItems();
                    chains.Copy(this.ChainedItems);
                    ValleLia.Tools.PartsID partsid = PartsSubSet.FindByPath(Size.GetSizeTable(DocumentSettings), this.PartsID, chains, this.GetPartsSheets());
                    if (partsid != null && !partsid.IsEmpty() && !string.IsNullOrEmpty(partsid.ItemID))
                    {
                        this.PartsID = partsid;
                        this.SetChainedItem(chains);
                    }
                }
                else
                {
                    if (Application.PlanMode) this.UnfixedSize = true;
                }
            }
        }

        /// <summary>
        /// True when YVector is more vertical than Normal, or when both are horizontal (a vertical
        /// run). For example, Normal (1,0,0) with YVector (0,0,1) gives true.
        /// </summary>
        public virtual bool IsSizeSwap()
        {
            double normalZ = System.Math.Abs(this.Normal.Z);
            double yVectorZ = System.Math.Abs(this.YVector.Z);
            if (Calc.IsNearZero(normalZ) && Calc.IsNearZero(yVectorZ))
            {
                return true;
            }
            GC.KeepAlive(this);
            return (normalZ < yVectorZ);
        }

        /// <summary>
        /// Default hook: not a reversed route entity.
        /// </summary>
        public virtual bool IsReverseRouteEntity()
        {
            return false;
        }

        /// <summary>
        /// Default hook: vertical single-line display is on.
        /// </summary>
        public virtual bool IsVerticalSingleDisp()
        {
            return true;
        }

        /// <summary>
        /// Default hook: edge length is not reversed.
        /// </summary>
        public virtual bool IsReverseEdgeLength()
        {
            return false;
        }

        /// <summary>
        /// Default hook: no edge-length reversal is performed, so it reports false.
        /// </summary>
        public virtual bool ReverseEdgeLength()
        {
            return false;
        }

        /// <summary>
        /// No minimum straight length by default. ModifyOnAxisPoint clamps drags to this value.
        /// </summary>
        public virtual double GetMinimumLength()
        {
            return 0.0;
        }

        /// <summary>
        /// T16 applies only to ducts, and not to diffusers, canvases, cube-cylinder canvases, pipe
        /// bends or the gasket entity type.
        /// </summary>
        public override bool IsUseT16()
        {
            if (!this.IsDuct())
            {
                return false;
            }

            if ((!this.IsDiffuser() && !this.IsCanvas() && !this.IsCubeCylinderCanvas() && !this.IsPipeBend() && !(EntityType == "Facility.Gasket.Gasket")))
            {
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// SideOrCenter when item overlaps baseItem according to IsOverChainedItem, otherwise
        /// NoneThickness.
        /// </summary>
        public StraightTypeFlag GetStraightType(ChainedItem baseItem, ChainedItem item)
        {
            if (item.IsOverChainedItem(baseItem))
            {
                GC.KeepAlive(this);
                return StraightTypeFlag.SideOrCenter;
            }
            return StraightTypeFlag.NoneThickness;
        }

        /// <summary>
        /// Returns the width share for end no of a dividing fitting. The mode is read from the data
        /// index used by that kind; unrecognized kinds give 0. Mode 0 splits by area ratio, mode 2
        /// uses widths stored in data and falls back to area ratio when any derived width is
        /// negative, and any other mode returns 0.
        /// </summary>
        public double GetSplitWidth(int no)
        {
            double length = 0.0;
            double width1 = 0.0;
            double width2 = 0.0;
            double width3 = 0.0;
            int index = 0;
            int mode;

            string prm = null;

            if (IsBranch() || this.IsBranch3() || this.IsSeparater4())
            {
                mode = (int)data[2];
            }
            else if (this.IsSeparater2())
            {
                mode = (int)data[6];
            }
            else if (this.IsSeparater())
            {
                mode = (int)data[7];
            }
            else if (this.IsSplitter())
            {
                mode = (int)data[3];
            }
            else
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            bool useAreaRatio = (mode == 0);
            if (mode == 2)
            {
                // First data index of the stored widths for each kind. Splitters read two
                // consecutive widths from there.
                int schain = -1;
                if (IsBranch() || this.IsBranch3() || this.IsSeparater4())
                {
                    schain = 3;
                }
                else if (this.IsSeparater2())
                {
                    schain = 7;
                }
                else if (this.IsSeparater())
                {
                    schain = 8;
                }
                else if (this.IsSplitter())
                {
                    schain = 4;
                }

                // 合流・合流下流・合流入口
                if (IsBranch() || this.IsBranch3() || this.IsSeparater2() || this.IsSeparater4())
                {
                    length = this.get_ChainedItem(1).Size.Value1;
                    // For Separater2 and Separater4, a true WidthDistribution parameter divides
                    // end 1's Value2 instead of Value1.
                    if (this.IsSeparater2() || this.IsSeparater4())
                    {
                        prm = null;
                        if (this.GetParameter("WidthDistribution", ref prm))
                        {
                            if (Math.StringConvert.ToBoolean(prm)) length = this.get_ChainedItem(1).Size.Value2;
                        }
                    }

                    // Separater2 stores the first width, and the others store the second, with the
                    // remainder going to the other share.
                    if (this.IsSeparater2())
                    {
                        width1 = (double)this.data[schain];
                        width2 = length - width1;
                    }
                    else
                    {
                        width2 = (double)this.data[schain];
                        width1 = length - width2;
                    }
                    index = no - 1;
                }
                // 分岐上流・分岐・分岐下流
                else if (this.IsSeparater())
                {
                    length = this.get_ChainedItem(3).Size.Value1;
                    width2 = (double)this.data[schain];
                    width1 = length - width2;
                    index = no;
                }
                // 分流・分流上流・分流下流
                else if (this.IsSplitter())
                {
                    length = this.get_ChainedItem(1).Size.Value1;
                    width2 = (double)this.data[schain];
                    width3 = (double)this.data[schain + 1];
                    // For example, a splitter of length 900 with stored widths 300 and 200 leaves
                    // width1 = 400.
                    width1 = length - width2 - width3;
                    index = no - 1;
                }
                else
                {
                    return length;
                }

                // width3 stays 0 except on splitters, so only splitters can fail on it.
                if (width1 < 0.0 || width2 < 0.0 || width3 < 0.0)
                {
                    useAreaRatio = true;
                }
            }
            else if (mode != 0)
            {
                return length;
            }

            if (useAreaRatio)
            {
                // 合流・合流下流・合流入口
                if (IsBranch() || this.IsBranch3() || this.IsSeparater2() || this.IsSeparater4())
                {
                    length = this.get_ChainedItem(1).Size.Value1;
                    if (this.IsSeparater2() || this.IsSeparater4())
                    {
                        prm = null;
                        if (this.GetParameter("WidthDistribution", ref prm))
                        {
                            if (Math.StringConvert.ToBoolean(prm)) length = this.get_ChainedItem(1).Size.Value2;
                        }
                    }

                    double area2 = this.get_ChainedItem(2).Size.Area;
                    double area3 = this.get_ChainedItem(3).Size.Area;
                    if (area2 + area3 != 0.0)
                    {
                        // Widths are proportional to the outlet areas and rounded to whole units,
                        // and the last share takes the remainder. For example, length 1000 with
                        // areas 0.2 and 0.3 gives 400 and 600. A zero total area leaves both
                        // widths 0.
                        width1 = (area2 / (area2 + area3)) * length;
                        width1 = Calc.Round(width1, 0);
                        width2 = length - width1;
                    }
                    index = no - 1;
                }
                // 分岐上流・分岐・分岐下流
                else if (this.IsSeparater())
                {
                    length = this.get_ChainedItem(3).Size.Value1;
                    double area1 = this.get_ChainedItem(1).Size.Area;
                    double area2 = this.get_ChainedItem(2).Size.Area;
                    if (area1 + area2 != 0.0)
                    {
                        width1 = (area1 / (area1 + area2)) * length;
                        width1 = Calc.Round(width1, 0);
                        width2 = length - width1;
                    }
                    index = no;
                }
                // 分流・分流上流・分流下流
                else if (this.IsSplitter())
                {
                    length = this.get_ChainedItem(1).Size.Value1;
                    double area2 = this.get_ChainedItem(2).Size.Area;
                    double area3 = this.get_ChainedItem(3).Size.Area;
                    double area4 = this.get_ChainedItem(4).Size.Area;
                    if (area2 + area3 + area4 != 0.0)
                    {
                        width1 = (area2 * length) / (area2 + area3 + area4);
                        width1 = Calc.Round(width1, 0);
                        width2 = (area3 * length) / (area2 + area3 + area4);
                        width2 = Calc.Round(width2, 0);
                        width3 = length - width1 - width2;
                    }
                    index = no - 1;
                }
            }

            // The index is no - 1 for most kinds, but no for Separater. For example, a branch
            // asked for end 2 returns width1. Any other index returns the whole length.
            if (index == 1)
            {
                GC.KeepAlive(this);
                return width1;
            }
            if (index == 2)
                return width2;
            if (index == 3)
                return width3;

            return length;
        }

        /// <summary>
        /// Tests whether ends 1 and 2 form a straight, face-aligned run as seen along the view Z
        /// mapped through mat4. Missing ends give false.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsStraight(Matrix mat4)
        {
            ChainedItem item = this.GetChainedItem(1);
            ChainedItem item2 = this.GetChainedItem(2);
            if (item != null && item2 != null)
            {
                Point vector = Point.ZVector * mat4;
                // Looking along end 1's axis skips straight to the center-line test below.
                if (!vector.IsParallel(item.Vector))
                {
                    if (!item.Size.IsRectDuctType() && item2.Size.IsRectDuctType())
                    {
                        item.Swap(item2);
                    }

                    // A view perpendicular to Normal compares faces along Normal, otherwise a view
                    // perpendicular to YVector compares along YVector.
                    if (vector.IsVertical(item.Normal))
                    {
                        GC.KeepAlive(this);
                        return this.IsEqualsSideOrCenter(item.Normal, item, item2);
                    }
                    if ((vector.IsVertical(item.YVector)))
                    {
                        bool ret = this.IsEqualsSideOrCenter(item.YVector, item, item2);
                        GC.KeepAlive(this);
                        return ret;
                    }
                }
                Point point = Point.Empty;
                bool ret1 = this.IsEqualsSideOrCenter(point, item, item2);
                GC.KeepAlive(this);
                return ret1;
            }
            return false;
        }

        /// <summary>
        /// Returns false for the data indexes whose change should keep fabricate data, per fitting
        /// kind, and true for every other index. The kind tests run in order and the first match
        /// decides. Kinds with empty branches clear on every index. Damper and Chamber match only
        /// their exact runtime type, so their subtypes fall through to true.
        /// </summary>
        public bool IsClearFabricateForData(int no)
        {
            if (this.IsElbow())
            {
                if ((no == 4) || (no == 5) || (no == 6) || (no == 9))
                {
                    return false;
                }
            }
            else if (this.IsBranch())
            {
                if (no == 2)
                {
                    return false;
                }
            }
            else if (this.IsBranch2())
            {
            }
            else if (this.IsBranch3())
            {
                if (no == 2)
                {
                    return false;
                }
            }
            else if (this.IsSeparater())
            {
                if (no == 7)
                {
                    return false;
                }
            }
            else if (this.IsSeparater2())
            {
                if (no == 6)
                {
                    return false;
                }
            }
            else if (this.IsSeparater3())
            {
            }
            else if (this.IsSeparater4())
            {
                if (no == 2)
                {
                    return false;
                }
            }
            else if (this.IsSplitter())
            {
                if (no == 3)
                {
                    return false;
                }
            }
            else if (this.IsBumpHopper() || this.IsCubeCylinderBumpHopper())
            {
            }
            else if (this.IsHopper())
            {
                if ((no == 2) || (no == 4) || (no == 7))
                {
                    return false;
                }
            }
            else if (this.IsScurve())
            {
                if ((no == 5) || (no == 7) || (no == 8) || (no == 9))
                {
                    return false;
                }
            }
            else if (this.IsScurve2())
            {
                if ((no == 3) || (no == 4) || (no == 5))
                {
                    return false;
                }
            }
            else if (this.IsDodgeBeam())
            {
                if ((no == 7) || (no == 8) || (no == 14))
                {
                    return false;
                }
            }
            else if (this.IsEdgeFlange() || this.IsEdgeWovenWire())
            {
                // 呼寸変更時はすべてクリアする
            }
            else if (this.IsSplitter2())
            {
                if (no == 3)
                {
                    return false;
                }
            }
            else if (this.IsCubeCylinderHopper() || this.IsCircleElbow() || this.IsCircleBranch() || this.IsCircleHopper()
                || this.IsCardboardRectBranch() || this.IsCardboardRectEdgeFlange() || this.IsCardboardRectElbow())
            {
                // 呼寸変更時はすべてクリアする
            }
            else if (this.IsCardboardRectSCurve())
            {
                if ((no == 3) || (no == 4) || (no == 5))
                {
                    return false;
                }
            }
            else if (this.IsCardboardRectHopper())
            {
                if ((no == 2) || (no == 3) || (no == 5))
                {
                    return false;
                }
            }
            else if (this.GetType() == typeof(Damper))
            {
                if ((no == 6) || (no == 7) || (no == 8) || (no == 9))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if (this.GetType() == typeof(Chamber))
            {
                if ((no == 6) || (no == 7) || (no == 8) || (no == 11))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds single-line primitives for a bend at the alignment point: an arc of radius equal
        /// to the shorter leg, plus a straight extension for the longer one. For example, legs 300
        /// and 500 give an arc of radius 300 and "Line2" from 300 to 500 along vector2. "Line1" is
        /// added only when elbow is true and leg 1 is the longer.
        /// </summary>
        protected Primitives.Primitives GetPrimitivesSingleCurve(Point vector1, Point vector2, double length1, double length2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool elbow)
        {
            Primitives.Primitives list = new Primitives.Primitives();
            var minLength = System.Math.Min(length1, length2);
            if (elbow && !Calc.IsNearValue(length1, minLength))
            {
                Primitives.Line line2 = new Primitives.Line();
                Point vector5 = vector1 * minLength;
                Point point2 = this.PartsAlignmentInfo.Point + vector5;
                line2.Shape.S = point2;
                Point vector6 = vector1 * length1;
                Point point3 = this.PartsAlignmentInfo.Point + vector6;
                line2.Shape.E = point3;
                list.Add("Line1", line2);
            }
            if (!Calc.IsNearValue(length2, minLength))
            {
                Primitives.Line line = new Primitives.Line();
                Point vector3 = vector2 * minLength;
                Point point = this.PartsAlignmentInfo.Point + vector3;
                line.Shape.S = point;
                Point vector4 = vector2 * length2;
                Point point7 = this.PartsAlignmentInfo.Point + vector4;
                line.Shape.E = point7;
                list.Add("Line2", line);
            }
            Primitives.Arc arc = new Primitives.Arc();
            ValleLia.Math.Arc arc2 = ValleLia.Math.Arc.GetArc(this.PartsAlignmentInfo.Point, vector1, vector2, minLength);
            arc.Shape = arc2;
            list.Add("arc", arc);
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Insulation is not offered for cardboard ducts.
        /// </summary>
        public override bool EnablePropertyInsulation
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { return !this.IsCardboardDuct(); }
        }

        /// <summary>
        /// Converts height, given against the reference face chosen by heightBase, into a BasePoint
        /// Z. Horizontal ends take priority, then sloped, then vertical, and the result is
        /// BasePoint.Z + height - the reference Z. For example, BasePoint Z 3000, a horizontal end
        /// at 3000 with LUOutsideSize 400 and signed +1 gives a reference of 3200, so height 2800
        /// returns 2600. Without items, height is returned unchanged.
        /// </summary>
        public override double GetBaseHeight(int heightBase, double height)
        {
            double signed = 0.0;
            double outsideDimensionAdd = 0.0;

            // signed +1 selects the highest face and -1 the lowest. Modes not listed leave 0,
            // which puts the reference at the item point. The ZI modes also add
            // InsulationThickness.
            switch (heightBase)
            {
                case (int)BaseHeight.CenterU:
                    signed = -1;
                    break;

                case (int)BaseHeight.InnerU:
                    signed = 1;
                    break;

                case (int)BaseHeight.OuterU:
                    signed = -1;
                    break;

                case (int)BaseHeight.InnerZI:
                    signed = 1;
                    outsideDimensionAdd = this.InsulationThickness;
                    break;

                case (int)BaseHeight.OuterZI:
                    signed = -1;
                    outsideDimensionAdd = this.InsulationThickness;
                    break;
            }

            if (this.ChainedItems != null && this.ChainedItems.Count != 0)
            {
                bool hasVertical = false;
                bool hasHorizontal = false;
                bool hasSloped = false;
                double maxZ = 0;
                double minZ = 0;
                double horizontalZ = this.BasePoint.Z;
                double slopedZ = this.BasePoint.Z;
                foreach (ChainedItem chain in this.ChainedItems.Dictionary.Values)
                {
                    double pointZ;
                    ValleLia.Math.Point luVector;
                    // A vertical end only tracks its point Z range; face offsets are not applied.
                    if (Calc.IsNearZero(chain.Vector.LengthXY()))
                    {
                        if (hasVertical)
                        {
                            pointZ = chain.Point.Z;
                            if (maxZ < pointZ)
                            {
                                maxZ = pointZ;
                            }
                        }
                        else
                        {
                            pointZ = chain.Point.Z;
                            maxZ = pointZ;
                        }
                        if (!hasVertical || (minZ > pointZ))
                        {
                            minZ = pointZ;
                        }
                        hasVertical = true;
                    }
                    else if (Calc.IsNearZero(chain.Vector.Z))
                    {
                        double offset = ((chain.LUOutsideSize * 0.5) + outsideDimensionAdd) * signed;
                        luVector = chain.LUVector;
                        // Negating for a downward LUVector keeps the offset's sign meaning up for
                        // +1 and down for -1.
                        if (luVector.Z < 0)
                        {
                            offset = -offset;
                        }
                        ValleLia.Math.Point point = chain.LUVector * offset;
                        ValleLia.Math.Point point2 = chain.Point + point;
                        if (signed > 0)
                        {
                            // With signed +1 the highest face among horizontal ends is kept, with
                            // -1 the lowest. With signed 0 neither updates, so horizontalZ stays
                            // at BasePoint.Z and height comes back unchanged.
                            if (!hasHorizontal || (horizontalZ < point2.Z))
                            {
                                horizontalZ = point2.Z;
                            }
                        }
                        if (signed < 0)
                        {
                            if (!hasHorizontal || (horizontalZ > point2.Z))
                            {
                                horizontalZ = point2.Z;
                            }
                        }
                        hasHorizontal = true;
                    }
                    else
                    {
                        double offset = ((chain.LUOutsideSize * 0.5) + outsideDimensionAdd) * signed;
                        luVector = chain.LUVector;
                        if (luVector.Z < 0)
                        {
                            offset = -offset;
                        }
                        ValleLia.Math.Point point3 = chain.LUVector * offset;
                        ValleLia.Math.Point point4 = chain.Point + point3;
                        if ((0.0 < signed) && (!hasSloped || (slopedZ < point4.Z)))
                        {
                            slopedZ = point4.Z;
                        }
                        if ((signed < 0.0) && (!hasSloped || (slopedZ > point4.Z)))
                        {
                            slopedZ = point4.Z;
                        }
                        hasSloped = true;
                    }
                }
                if (hasHorizontal)
                {
                    GC.KeepAlive(this);
                    ValleLia.Math.Point point = this.BasePoint;
                    return (point.Z + (height - horizontalZ));
                }
                if (hasSloped)
                {
                    ValleLia.Math.Point point = this.BasePoint;
                    return (point.Z + (height - slopedZ));
                }
                if (hasVertical)
                {
                    // Vertical-only parts use the highest point for +1, the lowest for -1, and the
                    // midpoint for 0.
                    if ((0.0 < signed))
                    {
                        ValleLia.Math.Point point = this.BasePoint;
                        return (point.Z + (height - maxZ));
                    }
                    if ((signed < 0.0))
                    {
                        ValleLia.Math.Point point = this.BasePoint;
                        return (point.Z + (height - minZ));
                    }
                    ValleLia.Math.Point basePoint = this.BasePoint;
                    return (basePoint.Z + (height - ((minZ + maxZ) * 0.5)));
                }
                return height;
            }
            GC.KeepAlive(this);
            return height;
        }

        /// <summary>
        /// The entity type reported is the current type name, so renaming through EntityTypeName
        /// changes it too.
        /// </summary>
        public override string EntityType
        {
            get { return this.EntityTypeName; }
        }

        public override ValleLia.Tools.SelectBarType SelectBarType
        {
            get { return ValleLia.Tools.SelectBarType.DynamicValue; }
        }

        /// <summary>
        /// Matches another duct part of the same shape. After the base check and equal T16 flags, a
        /// FreeJoint matches at once, and so does a DuctJoint when it is an elbow. Otherwise
        /// alignment info, item count and each item's point, normal, vector and size must match by
        /// key.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity)
        {
            DuctParts parts = entity as DuctParts;
            if (parts == null)
            {
                return false;
            }
            if (!base.IsNearShape(entity))
            {
                return false;
            }
            if (this.T16 != parts.T16)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (entity is FreeJoint)
            {
                return true;
            }
            if ((entity is DuctJoint) && parts.IsElbow())
            {
                GC.KeepAlive(this);
                return true;
            }
            PartsAlignmentInfo info = this.PartsAlignmentInfo;
            // External parts are compared with ExternalBasePoint added, so both sides are in the
            // same coordinates.
            if (this.IsExternal)
            {
                Point externalBasePoint = this.ExternalBasePoint;
                info.Point += externalBasePoint;
            }
            PartsAlignmentInfo info2 = parts.PartsAlignmentInfo;
            if (parts.IsExternal)
            {
                Point otherExternalBasePoint = parts.ExternalBasePoint;
                info2.Point += otherExternalBasePoint;
            }
            if (!info.IsNearEqual(info2))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.ChainedItems.Count != parts.ChainedItems.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.ChainedItems.Count > 0)
            {
                foreach (short key in this.ChainedItems.Keys)
                {
                    ChainedItem item = this.ChainedItems[key];
                    // External items are compared through moved copies, so the stored items are
                    // not shifted.
                    if (this.IsExternal)
                    {
                        ChainedItem copyItem = new ChainedItem();
                        copyItem.Copy(item);
                        item = copyItem;
                        var vector = this.ExternalBasePoint;
                        copyItem.Move(vector);
                    }
                    ChainedItem otherItem = parts.ChainedItems[key];
                    if (parts.IsExternal)
                    {
                        ChainedItem otherCopy = new ChainedItem();
                        otherCopy.Copy(otherItem);
                        otherItem = otherCopy;
                        var vector = parts.ExternalBasePoint;
                        otherCopy.Move(vector);
                    }
                    if (otherItem == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (!item.Point.IsNear(otherItem.Point))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (!item.Normal.IsNear(otherItem.Normal))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (!item.Vector.IsNear(otherItem.Vector))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    // Only this part's UnfixedSize is consulted. When it is set, sizes are not
                    // compared at all.
                    if (!this.UnfixedSize)
                    {
                        var s = otherItem.Size;
                        if (!item.Size.IsEquals(s, Application.SizeTable))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Overlap check for drawing. Duct boxes, chambers and El boxes use the full IsNearShape.
        /// Damper, ShortPipe and Canvas types match after the base and T16 checks. All others
        /// compare alignment and items the same way as IsNearShape.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            DuctParts parts = dbEntity as DuctParts;
            if (parts == null)
            {
                return false;
            }
            if (!base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface))
            {
                return false;
            }
            if (this.T16 != parts.T16)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (dbEntity is FreeJoint)
            {
                return true;
            }
            if ((dbEntity is DuctJoint) && parts.IsElbow())
            {
                GC.KeepAlive(this);
                return true;
            }
            if (!this.IsDuctBox() && !this.IsChamber() && !this.IsElBox())
            {
                if (!(this.EntityType == "Facility.Damper.Damper") && !(this.EntityType == "Facility.ShortPipe.ShortPipe") && !(this.EntityType == "Facility.Canvas.Canvas"))
                {
                    PartsAlignmentInfo info = this.PartsAlignmentInfo;
                    if (this.IsExternal)
                    {
                        Point externalBasePoint = this.ExternalBasePoint;
                        info.Point += externalBasePoint;
                    }
                    PartsAlignmentInfo info2 = parts.PartsAlignmentInfo;
                    if (parts.IsExternal)
                    {
                        Point otherExternalBasePoint = parts.ExternalBasePoint;
                        info2.Point += otherExternalBasePoint;
                    }
                    if (!info.IsNearEqual(info2))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (this.ChainedItems.Count != parts.ChainedItems.Count)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (this.ChainedItems.Count > 0)
                    {
                        foreach (short key in this.ChainedItems.Keys)
                        {
                            ChainedItem item = this.ChainedItems[key];
                            if (this.IsExternal)
                            {
                                ChainedItem copyItem = new ChainedItem();
                                copyItem.Copy(item);
                                item = copyItem;
                                var vector = this.ExternalBasePoint;
                                copyItem.Move(vector);
                            }
                            ChainedItem otherItem = parts.ChainedItems[key];
                            if (parts.IsExternal)
                            {
                                ChainedItem otherCopy = new ChainedItem();
                                otherCopy.Copy(otherItem);
                                otherItem = otherCopy;
                                var vector = parts.ExternalBasePoint;
                                otherCopy.Move(vector);
                            }
                            if (otherItem == null)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            if (!item.Point.IsNear(otherItem.Point))
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            if (!item.Normal.IsNear(otherItem.Normal))
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            if (!item.Vector.IsNear(otherItem.Vector))
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            if (!this.UnfixedSize)
                            {
                                var s = otherItem.Size;
                                if (!item.Size.IsEquals(s, Application.SizeTable))
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            return this.IsNearShape(parts);
        }

        /// <summary>
        /// Copies the data list into a new list holding the same element references, and copies the
        /// section-mark default and per-view list. A null source data list leaves this part's list
        /// unchanged, while a null source view list sets this one to null.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            DuctParts parts = sourceEntity as DuctParts;
            if (parts != null)
            {
                if (parts.data != null)
                {
                    var myList = new List<object>();
                    foreach (var obj in parts.data)
                    {
                        myList.Add(obj);
                    }
                    data = myList;
                }
                this.showSectionMark = parts.showSectionMark;
                if (parts.ductSectionMarkViews != null)
                {
                    if (this.ductSectionMarkViews != null)
                    {
                        this.ductSectionMarkViews.Clear();
                    }
                    else
                    {
                        this.ductSectionMarkViews = new List<uint>();
                    }
                    foreach (uint viewID in parts.ductSectionMarkViews)
                    {
                        this.ductSectionMarkViews.Add(viewID);
                    }
                }
                else
                {
                    this.ductSectionMarkViews = null;
                }
            }
        }

        /// <summary>
        /// A missing ShowSectionMark key falls back to true. The view list is read only when its
        /// flag is true: the count first, then each ID under "SectionMarkViews." plus its index.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            if (!reader.ReadBoolean("ShowSectionMark", ref this.showSectionMark))
            {
                this.showSectionMark = true;
            }
            bool hasViews = false;
            reader.ReadBoolean("SectionMarkViews", ref hasViews);
            if (hasViews)
            {
                this.ductSectionMarkViews = new List<uint>();
                int count = 0;
                reader.ReadInt32("SectionMarkViewsCount", ref count);
                for (int i = 0; i < count; i++)
                {
                    uint viewID = 0;
                    reader.ReadID("SectionMarkViews." + i, ref viewID);
                    this.ductSectionMarkViews.Add(viewID);
                }
            }
            else
            {
                this.ductSectionMarkViews = null;
            }
        }

        /// <summary>
        /// Writes the same keys Read expects. A null list writes only a false flag, so Read
        /// restores null rather than an empty list.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            writer.WriteBoolean("ShowSectionMark", this.showSectionMark);
            if (this.ductSectionMarkViews != null)
            {
                writer.WriteBoolean("SectionMarkViews", true);
                for (int i = 0; i < this.ductSectionMarkViews.Count; i++)
                {
                    writer.WriteID("SectionMarkViews." + i, this.ductSectionMarkViews[i]);
                }
                writer.WriteInt32("SectionMarkViewsCount", this.ductSectionMarkViews.Count);
            }
            else
            {
                writer.WriteBoolean("SectionMarkViews", false);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// After the base, it answers FormatedSize from Appellation, ShowSectionMark as "Display"
        /// or "Hide" for the current viewport, and T16 only for parts where IsUseT16 is true.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            if (name == "FormatedSize")
            {
                value = this.Appellation;
                return true;
            }
            if (name == "ShowSectionMark")
            {
                if (this[this.CurrentViewportID])
                {
                    value = "Display";
                    return true;
                }
                value = "Hide";
                return true;
            }
            if ((name == "T16") && this.IsUseT16())
            {
                bool t16 = this.T16;
                value = t16.ToString();
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// "Display" and "Hide" set the current viewport only. "DisplayAll" and "HideAll" drop
        /// every per-view exception and set the default. Any ShowSectionMark value, including
        /// unrecognized ones, is then passed to each route neighbor of the container node, and the
        /// call returns true.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name == "ShowSectionMark")
            {
                if (value == "Display")
                {
                    this[this.CurrentViewportID] = true;
                }
                else if (value == "Hide")
                {
                    this[this.CurrentViewportID] = false;
                }
                else if (value == "DisplayAll")
                {
                    Backup();
                    this.ductSectionMarkViews = null;
                    this.ShowSectionMark = true;
                }
                else if (value == "HideAll")
                {
                    Backup();
                    this.ductSectionMarkViews = null;
                    this.ShowSectionMark = false;
                }
                ContainerNode containerNode = this.GetContainerNode();
                if (containerNode != null)
                {
                    // Parent and branch nodes are visited through one index range, from 0 to their
                    // combined count.
                    for (int i = 0; i < (containerNode.ParentNodeCount + containerNode.BranchNodeCount); i++)
                    {
                        ContainerNode node2 = containerNode.GetRouteNode(i);
                        if ((node2 != null) && (node2.ID != 0))
                        {
                            this.FindEntity(node2.ID).SetParameter("ShowSectionMark", value);
                        }
                    }
                }
                GC.KeepAlive(this);
                return true;
            }
            if ((name == "T16") && this.IsUseT16())
            {
                this.T16 = Math.StringConvert.ToBoolean(value);
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds no checks of its own beyond the base.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            return base.CheckParameters(errs);
        }

        /// <summary>
        /// Adds the formatted size and, when enabled, the section mark property. Non-electric ducts
        /// get air-volume properties and pipes get flow-volume ones, with auto-distribution offered
        /// only for more than two ends or a wedge.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection strings = base.GetPropertyIDs(arg);
            strings.Add("FormatedString.FormatedSize");
            if (this.EnablePropertyShowSectionMark)
            {
                strings.Add("Route.ShowSectionMark");
            }
            if (!this.IsElectric())
            {
                if (this.IsDuct())
                {
                    strings.Add("Calculation.AirVolume");
                    strings.Add("Calculation.FlowVolumeDistribution");
                    if ((this.ChainedItems.Count > 2) || this.IsWedge())
                    {
                        strings.Add("Calculation.AutoDistributeAirVolume");
                    }
                }
                else if (this.IsPipe())
                {
                    strings.Add("Calculation.FlowVolume");
                    strings.Add("Calculation.FlowVolumeDistribution");
                    if ((this.ChainedItems.Count > 2) || this.IsWedge())
                    {
                        strings.Add("Calculation.AutoDistributeFlowVolume");
                    }
                }
            }
            GC.KeepAlive(this);
            return base.UnionExternalPartsPropertyIDs(strings);
        }

        /// <summary>
        /// One fixed Parts property ID is always hidden. The overrides below apply only when the
        /// base reports None, and a Normal Parts.* state is then refined by the external parts.
        /// </summary>
        public override PropertyState GetPropertyState(string propertyID)
        {
            if (propertyID == "Parts.ParameterWithUnit_単位重量[kg/m]")
            {
                GC.KeepAlive(this);
                return PropertyState.None;
            }
            PropertyState hide = base.GetPropertyState(propertyID);
            if (hide == PropertyState.None)
            {
                if (propertyID == "FormatedString.FormatedSize")
                {
                    hide = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.ShowSectionMark")
                {
                    PropertyState state;
                    if (!this.EnablePropertyShowSectionMark)
                    {
                        state = PropertyState.None;
                    }
                    else
                    {
                        state = PropertyState.Normal;
                    }
                    hide = state;
                }
                hide = (propertyID == "Calculation.AirVolume") ? PropertyState.ReadOnly : hide;
                hide = (propertyID == "Calculation.FlowVolume") ? PropertyState.ReadOnly : hide;
                hide = (propertyID == "Calculation.FlowVolumeDistribution") ? PropertyState.Normal : hide;
            }
            if ((hide == PropertyState.Normal) && propertyID.StartsWith("Parts."))
            {
                hide = this.GetExternalPartsPropertyState(propertyID, PropertyState.Normal);
            }
            return hide;
        }

        /// <summary>
        /// Remaps listed view IDs through info.Dictionary and drops any view without a mapping.
        /// When a copy viewport is involved, its same-name viewports are all added if it was listed
        /// and removed if it was not. The result is always a new list, so a null list becomes an
        /// empty one.
        /// </summary>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);
            Backup();
            List<uint> list = new List<uint>();
            bool hasCopyViewport = false;
            if ((this.ductSectionMarkViews != null) && (this.ductSectionMarkViews.Count > 0))
            {
                foreach (uint viewID in this.ductSectionMarkViews)
                {
                    if (viewID == info.CopyViewportID)
                    {
                        hasCopyViewport = true;
                    }
                    if (info.Dictionary.ContainsKey(viewID))
                    {
                        list.Add(info.Dictionary[viewID]);
                    }
                }
                if (info.CopyViewportID != 0)
                {
                    if (hasCopyViewport)
                    {
                        foreach (uint sameNameID in (Collection<uint>)info.ViewportSameNameIDs)
                        {
                            if ((sameNameID != 0) && !list.Contains(sameNameID))
                            {
                                list.Add(sameNameID);
                            }
                        }
                    }
                    else
                    {
                        foreach (uint sameNameID in (Collection<uint>)info.ViewportSameNameIDs)
                        {
                            if (sameNameID != 0)
                            {
                                for (int i = list.Count - 1; i >= 0; i--)
                                {
                                    if (list[i] == sameNameID)
                                    {
                                        list.RemoveAt(i);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            this.ductSectionMarkViews = list;
        }

        /// <summary>
        /// The copy viewport takes the source's exception status: listed if the source is listed,
        /// unlisted otherwise.
        /// </summary>
        public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
        {
            base.CopyViewportInfo(sourceViewportID, copyViewportID);
            Backup(BackupHiddenLinesMode.Off);
            if (this.ductSectionMarkViews != null)
            {
                if (this.ductSectionMarkViews.Contains(sourceViewportID))
                {
                    if (!this.ductSectionMarkViews.Contains(copyViewportID))
                    {
                        this.ductSectionMarkViews.Add(copyViewportID);
                    }
                }
                else if (this.ductSectionMarkViews.Contains(copyViewportID))
                {
                    this.ductSectionMarkViews.Remove(copyViewportID);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds nothing beyond the base search points.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            return base.CreateSearchPoints(drawingSurface);
        }

        /// <summary>
        /// Adds nothing beyond the base trackers.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            return base.CreateTrackers(drawingSurface);
        }

        /// <summary>
        /// Parts in a container reverse through the base. A standalone part mirrors around
        /// arg.BasePoint: BasePoint is shifted to that origin, a reversed clone of the items and
        /// the reversed alignment info are assigned, and BasePoint is shifted back.
        /// </summary>
        public override void Reverse(ReverseArg arg)
        {
            if (this.ContainerID != 0)
            {
                base.Reverse(arg);
            }
            else
            {
                Backup();
                this.BasePoint -= arg.BasePoint;
                ChainedItems cis = null;
                if (ChainedItems != null)
                {
                    cis = ChainedItems.Clone();
                    cis.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                var info = this.PartsAlignmentInfo;
                info.ReverseByXY(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                this.PartsAlignmentInfo = info;
                items = cis;
                this.BasePoint += arg.BasePoint;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// T16 parts with T16 set use the dedicated thickness. Everything else uses the base value.
        /// </summary>
        public override double GetDuctThickness()
        {
            if (this.IsUseT16() && this.T16) return this.GetDuctThicknessT16();
            return base.GetDuctThickness();
        }

        /// <summary>
        /// Raises any cube or cylinder depth below 1 to 1, so the exported solids keep a nonzero
        /// thickness.
        /// </summary>
        public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, ValleLia.Math.DivideSetting divide)
        {
            ValleLia.Primitives.PrimitiveList outList = base.GetIfcPrimitiveList(drawingSurface, divide);
            if (outList != null)
            {
                foreach (var prim in outList)
                {
                    ValleLia.Primitives.Cube cube = prim as ValleLia.Primitives.Cube;
                    if (cube != null)
                    {
                        if (cube.Depth < 1) cube.Depth = 1;
                    }
                    ValleLia.Primitives.Cylinder cylinder = prim as ValleLia.Primitives.Cylinder;
                    if (cylinder != null)
                    {
                        if (cylinder.Depth < 1) cylinder.Depth = 1;
                    }
                }
            }
            GC.KeepAlive(this);
            return outList;
        }
        /// <summary>
        /// For an item running along Z (parallel, or with a Z component within 0.001 of 1), a swap
        /// is reported when Normal has the larger X component. Other items defer to
        /// ChainedItem.IsSizeSwap.
        /// </summary>
        public bool IsFabricateDuctSizeSwap(ChainedItem chainedItem)
        {
            bool sizeSwapFlag;
            if (chainedItem.Vector.IsParallel(Point.ZVector) ||
                Calc.IsNearValue(chainedItem.Vector.Z, Point.ZVector.Z, 0.001))
            {
                var normalX = System.Math.Abs(chainedItem.Normal.X);
                sizeSwapFlag = normalX > System.Math.Abs(chainedItem.YVector.X);
            }
            else
            {
                sizeSwapFlag = chainedItem.IsSizeSwap(chainedItem);
            }
            GC.KeepAlive(this);
            return sizeSwapFlag;
        }

        /// <summary>
        /// Evaluates the swap for ChainedItem1.
        /// </summary>
        public bool IsFabricateDuctSizeSwap()
        {
            return this.IsFabricateDuctSizeSwap(this.ChainedItem1);
        }

        /// <summary>
        /// For non-vertical items, the result is the negated Vertical() of the axis when the
        /// alignment Normal is more vertical than the alignment YVector. Otherwise it is the
        /// alignment Normal, negated when the YVector's Z component is negative. For vertical items
        /// it is Normal when isSizeSwap is set and YVector otherwise.
        /// </summary>
        public Point GetFabricateDuctYVector(ChainedItem chainedItem, bool isSizeSwap)
        {
            Point yVector = new Point();
            if (!chainedItem.Vector.IsParallel(Point.ZVector) &&
                !Calc.IsNearValue(chainedItem.Vector.Z, Point.ZVector.Z, 0.001))
            {
                var z = this.PartsAlignmentInfo.YVector.ComponentsOfVector(Point.ZVector);
                var x = this.PartsAlignmentInfo.Normal.ComponentsOfVector(Point.ZVector);
                if (System.Math.Abs(x) > System.Math.Abs(z))
                {
                    yVector = -chainedItem.Vector.Vertical();
                    return yVector;
                }
                if (z < 0)
                {
                    yVector = -this.PartsAlignmentInfo.Normal;
                }
                else
                {
                    yVector = this.PartsAlignmentInfo.Normal;
                }
                return yVector;
            }
            else
            {
                if (isSizeSwap)
                {
                    yVector = chainedItem.Normal;
                }
                else
                {
                    yVector = chainedItem.YVector;
                }
            }
            // Only the vertical branch reaches this point. Normalizing and rounding to 2 decimals
            // apply when the axis is near Z but not exactly parallel to it.
            if (!chainedItem.Vector.IsParallel(Point.ZVector))
            {
                yVector.Normalize();
                yVector.Round(2);
            }
            return yVector;
        }

        /// <summary>
        /// Uses ChainedItem1.
        /// </summary>
        public Point GetFabricateDuctYVector(bool isSizeSwap)
        {
            return this.GetFabricateDuctYVector(this.ChainedItem1, isSizeSwap);
        }
    }
}
