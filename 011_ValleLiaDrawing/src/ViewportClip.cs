/*
 * Describes a viewport clipping volume as one main Box plus optional sub-boxes, each tied to two
 * floor names, along with flags that choose what gets cut. GetBoxItems and SetBoxItems convert
 * between this layout and a flat list of BoxItem whose first entry is always the main box. BoxItem
 * turns a box's top and bottom faces into heights through FloorHeightSetting and can resize the
 * box so a face reaches a requested height. Read and Write store every field under names prefixed
 * by a caller key, with sub-boxes under "SubBox.<i>." names. Clone and Equals cover the sub-box
 * lists as well as the main fields.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Drawing;

[Serializable]
public class ViewportClip
{
    /// <summary>
    /// Both equals BOTH and ByLine equals CutByLine, so each pair is one value and cannot appear as
    /// two separate switch cases.
    /// </summary>
    public enum CutTypes
    {
        None,
        Route,
        Steel,
        Frame,
        AlwaysCut = 4,
        Blade = 5,
        BorderZoom = 6,
        BOTH = 7,
        BoundingBox = 8,
        CutByLine = 9,
        DirectZoom = 10,
        FireCompartments = 11,
        FullHidden = 12,
        GridCut = 13,
        Line = 14,
        LineCut = 15,
        PlanView = 16,
        Top = 17,
        CutTop = 18,
        CutLeft = 19,
        IgnoreCut = 20,
        Both = BOTH,
        ByLine = CutByLine,
        OnLine = 21,
        Range = 22,
        ALL = 23,
        CUT_ALWAYS = 24,
        Cross = 25,
        Facility = 26,
        FloorHeight = 27,
    }

    /// <summary>
    /// One box of the clip with its own floor names: BaseFloorName is the reference for the bottom
    /// height and BaseFloorName2 for the top height.
    /// </summary>
    public class BoxItem
    {
        public string BaseFloorName;

        public string BaseFloorName2;

        public Box Box;

        public BoxItem? Clone()
        {
            BoxItem item = new BoxItem();
            item.BaseFloorName = BaseFloorName;
            item.BaseFloorName2 = BaseFloorName2;
            item.Box = Box;
            return item;
        }

        /// <summary>
        /// Picks the box axis whose XY length is strictly smallest, the one closest to vertical,
        /// and steps from the center to the face that axis points up to, using half of Width or
        /// Height. When neither Vector nor YVector is strictly smallest the Normal branch runs; it
        /// adds the full Depth only when Normal.Z is positive, otherwise the center is the top.
        /// Example: Vector (1,0,0), YVector (0,0,1), Normal (0,1,0) give XY lengths 1, 0, 1, so
        /// YVector wins; center Z 5 and Height 4 give top Z 7 before conversion.
        /// </summary>
        public double GetFloorTop(FloorHeightSetting floorHeightSetting)
        {
            Point top = Box.Center;
            Point vector = Box.Vector;
            Point yVector = Box.YVector;
            Point normal = Box.Normal;
            double vectorLength = vector.LengthXY();
            double yVectorLength = yVector.LengthXY();
            double normalLength = normal.LengthXY();
            if (vectorLength < yVectorLength && vectorLength < normalLength)
            {
                if (vector.Z > 0d)
                {
                    top += vector * (Box.Width * 0.5);
                }
                else
                {
                    top -= vector * (Box.Width * 0.5);
                }
            }
            else if (yVectorLength < vectorLength && yVectorLength < normalLength)
            {
                if (yVector.Z > 0d)
                {
                    top += yVector * (Box.Height * 0.5);
                }
                else
                {
                    top -= yVector * (Box.Height * 0.5);
                }
            }
            else if (normal.Z > 0d)
            {
                top += normal * Box.Depth;
            }
            // The world Z is converted to a height relative to BaseFloorName2 through
            // GetReviceHeightFromFloor.
            return floorHeightSetting.GetReviceHeightFromFloor(top.Z, BaseFloorName2);
        }

        /// <summary>
        /// value is in the same floor-relative units GetFloorTop returns; an exact match returns at
        /// once and leaves Box alone.
        /// </summary>
        public void SetFloorTop(FloorHeightSetting floorHeightSetting, double value)
        {
            double current = GetFloorTop(floorHeightSetting);
            if (current == value)
            {
                return;
            }
            Box box = Box;
            double delta = value - current;
            Point vector = Box.Vector;
            Point yVector = Box.YVector;
            Point normal = Box.Normal;
            double vectorLength = vector.LengthXY();
            double yVectorLength = yVector.LengthXY();
            double normalLength = normal.LengthXY();
            // The same strict smallest-XY-length test as GetFloorTop selects the axis, so the face
            // moved here is the one GetFloorTop measured.
            if (vectorLength < yVectorLength && vectorLength < normalLength)
            {
                // Reversing does not change shift, because the axis and its Z flip sign together;
                // it only changes the first argument passed to Point.Valvavan below.
                if (vector.Z < 0d)
                {
                    vector.Reverse();
                }
                // shift.Z always equals delta. Moving the center by half of shift matches the
                // half-Width offset GetFloorTop uses for this axis.
                Point shift = vector * (delta / vector.Z);
                box.Center += shift / 2d;
                box.Width = Point.Valvavan(vector, shift) + box.Width;
                // A width of zero or less returns before Box = box runs, so the collapsed box is
                // not assigned.
                if (box.Width <= 0d)
                {
                    return;
                }
            }
            else if (yVectorLength < vectorLength && yVectorLength < normalLength)
            {
                if (yVector.Z < 0d)
                {
                    yVector.Reverse();
                }
                Point shift = yVector * (delta / yVector.Z);
                box.Center += shift / 2d;
                box.Height = Point.Valvavan(yVector, shift) + box.Height;
                if (box.Height <= 0d)
                {
                    return;
                }
            }
            else
            {
                // reversed records whether Normal pointed down. Only then does the center move,
                // because GetFloorTop measures a box with a downward normal at its center, so the
                // center has to follow the top.
                bool reversed = false;
                if (normal.Z < 0d)
                {
                    normal.Reverse();
                    reversed = true;
                }
                Point shift = normal * (delta / normal.Z);
                if (reversed)
                {
                    box.Center += shift;
                }
                box.Depth = Point.Valvavan(normal, shift) + box.Depth;
                // Unlike the Width and Height branches, a Depth of exactly zero is still stored.
                if (box.Depth < 0d)
                {
                    return;
                }
            }
            // Reached only when the size check in the chosen branch passed.
            Box = box;
        }

        /// <summary>
        /// Uses the same axis choice as GetFloorTop but steps to the opposite face. In the Normal
        /// branch the full Depth is added only when Normal.Z is negative, otherwise the center is
        /// the bottom. With the example numbers from GetFloorTop, the bottom Z is 3.
        /// </summary>
        public double GetFloorBottom(FloorHeightSetting floorHeightSetting)
        {
            Point bottom = Box.Center;
            Point vector = Box.Vector;
            Point yVector = Box.YVector;
            Point normal = Box.Normal;
            double vectorLength = vector.LengthXY();
            double yVectorLength = yVector.LengthXY();
            double normalLength = normal.LengthXY();
            if (vectorLength < yVectorLength && vectorLength < normalLength)
            {
                if (vector.Z > 0d)
                {
                    bottom -= vector * (Box.Width * 0.5);
                }
                else
                {
                    bottom += vector * (Box.Width * 0.5);
                }
            }
            else if (yVectorLength < vectorLength && yVectorLength < normalLength)
            {
                if (yVector.Z > 0d)
                {
                    bottom -= yVector * (Box.Height * 0.5);
                }
                else
                {
                    bottom += yVector * (Box.Height * 0.5);
                }
            }
            else if (normal.Z < 0d)
            {
                bottom += normal * Box.Depth;
            }
            // The bottom is converted relative to BaseFloorName, not BaseFloorName2.
            return floorHeightSetting.GetReviceHeightFromFloor(bottom.Z, BaseFloorName);
        }

        /// <summary>
        /// Mirrors SetFloorTop for the bottom face: the size is reduced by Point.Valvavan instead
        /// of increased. In the Normal branch the center follows the shift only when Normal already
        /// pointed up, because GetFloorBottom then measures the bottom at the center.
        /// </summary>
        public void SetFloorBottom(FloorHeightSetting floorHeightSetting, double value)
        {
            double current = GetFloorBottom(floorHeightSetting);
            if (current == value)
            {
                return;
            }
            Box box = Box;
            double delta = value - current;
            Point vector = Box.Vector;
            Point yVector = Box.YVector;
            Point normal = Box.Normal;
            double vectorLength = vector.LengthXY();
            double yVectorLength = yVector.LengthXY();
            double normalLength = normal.LengthXY();
            if (vectorLength < yVectorLength && vectorLength < normalLength)
            {
                if (vector.Z < 0d)
                {
                    vector.Reverse();
                }
                Point shift = vector * (delta / vector.Z);
                box.Center += shift / 2d;
                // A width that drops to zero or less ends the method before the box is assigned.
                box.Width = box.Width - Point.Valvavan(vector, shift);
                if (box.Width <= 0d)
                {
                    return;
                }
            }
            else if (yVectorLength < vectorLength && yVectorLength < normalLength)
            {
                if (yVector.Z < 0d)
                {
                    yVector.Reverse();
                }
                Point shift = yVector * (delta / yVector.Z);
                box.Center += shift / 2d;
                box.Height = box.Height - Point.Valvavan(yVector, shift);
                if (box.Height <= 0d)
                {
                    return;
                }
            }
            else
            {
                bool reversed = false;
                if (normal.Z < 0d)
                {
                    normal.Reverse();
                    reversed = true;
                }
                Point shift = normal * (delta / normal.Z);
                if (!reversed)
                {
                    box.Center += shift;
                }
                box.Depth = box.Depth - Point.Valvavan(normal, shift);
                // As in SetFloorTop, a zero Depth is kept, while Width and Height must stay
                // positive.
                if (box.Depth < 0d)
                {
                    return;
                }
            }
            Box = box;
        }
    }

    /// <summary>
    /// subBox, subBaseFloorName and subBaseFloorName2 are parallel lists indexed by sub-box; null
    /// means the clip has only the main box. Where a name list is shorter than subBox, Write and
    /// GetBoxItems fall back to the main floor names.
    /// </summary>
    private List<string>? subBaseFloorName;

    private List<string>? subBaseFloorName2;

    private List<Box>? subBox;

    /// <summary>
    /// BaseFloorName, BaseFloorName2 and Box describe the main box, which is item 0 in GetBoxItems.
    /// </summary>
    public string BaseFloorName;

    public string BaseFloorName2;

    public Box Box;

    public bool TargetAll;

    public bool TargetExternal;

    public bool ShowHideAreaMark;

    public bool RouteCut;

    public bool SteelCut;

    public bool FrameCut;

    public bool ExcludeTop;

    public bool ExcludeBottom;

    public bool IsCheckClipByBasePoint;

    /// <summary>
    /// The sub lists are copied into new List instances, so adding or removing entries on the clone
    /// leaves this instance's lists unchanged.
    /// </summary>
    public ViewportClip? Clone()
    {
        ViewportClip clip = new ViewportClip();
        clip.BaseFloorName = BaseFloorName;
        clip.BaseFloorName2 = BaseFloorName2;
        clip.Box = Box;
        clip.TargetAll = TargetAll;
        clip.TargetExternal = TargetExternal;
        clip.ShowHideAreaMark = ShowHideAreaMark;
        clip.RouteCut = RouteCut;
        clip.SteelCut = SteelCut;
        clip.FrameCut = FrameCut;
        clip.ExcludeTop = ExcludeTop;
        clip.ExcludeBottom = ExcludeBottom;
        clip.IsCheckClipByBasePoint = IsCheckClipByBasePoint;
        if (subBox != null)
        {
            clip.subBox = new List<Box>(subBox);
        }
        if (subBaseFloorName != null)
        {
            clip.subBaseFloorName = new List<string>(subBaseFloorName);
        }
        if (subBaseFloorName2 != null)
        {
            clip.subBaseFloorName2 = new List<string>(subBaseFloorName2);
        }
        return clip;
    }

    /// <summary>
    /// Each value is passed by ref under key plus its field name, using the same names Write
    /// produces.
    /// </summary>
    public void Read(DictionaryReader reader, string key)
    {
        reader.ReadString(key + "BaseFloorName", ref BaseFloorName);
        reader.ReadString(key + "BaseFloorName2", ref BaseFloorName2);
        reader.ReadBoolean(key + "TargetAll", ref TargetAll);
        reader.ReadBoolean(key + "TargetExternal", ref TargetExternal);
        reader.ReadBoolean(key + "ShowHideAreaMark", ref ShowHideAreaMark);
        reader.ReadBoolean(key + "RouteCut", ref RouteCut);
        reader.ReadBoolean(key + "SteelCut", ref SteelCut);
        reader.ReadBoolean(key + "FrameCut", ref FrameCut);
        reader.ReadBoolean(key + "ExcludeTop", ref ExcludeTop);
        reader.ReadBoolean(key + "ExcludeBottom", ref ExcludeBottom);
        // Set to true first, so true is the value left in place if the reader does not assign it.
        IsCheckClipByBasePoint = true;
        reader.ReadBoolean(key + "IsCheckClipByBasePoint", ref IsCheckClipByBasePoint);
        reader.ReadPoint(key + "Center", ref Box.Center);
        reader.ReadPoint(key + "Normal", ref Box.Normal);
        reader.ReadPoint(key + "Vector", ref Box.Vector);
        reader.ReadDouble(key + "Width", ref Box.Width);
        reader.ReadDouble(key + "Height", ref Box.Height);
        reader.ReadDouble(key + "Depth", ref Box.Depth);
        // A count of zero or less, including when count is left at 0, sets all three sub lists to
        // null.
        int count = 0;
        reader.ReadInt32(key + "SubBox.Count", ref count);
        if (count > 0)
        {
            subBox = new List<Box>();
            subBaseFloorName = new List<string>();
            subBaseFloorName2 = new List<string>();
            for (int i = 0; i < count; i++)
            {
                // Each sub-box starts from the main box and the main floor names, so any sub-box
                // value the reader does not assign inherits the main one. Example: key "Clip."
                // gives names such as "Clip.SubBox.0.Center".
                string floorName = BaseFloorName;
                string floorName2 = BaseFloorName2;
                Box box = Box;
                string prefix = key + "SubBox." + i.ToString() + ".";
                reader.ReadString(prefix + "BaseFloorName", ref floorName);
                reader.ReadString(prefix + "BaseFloorName2", ref floorName2);
                reader.ReadPoint(prefix + "Center", ref box.Center);
                reader.ReadPoint(prefix + "Normal", ref box.Normal);
                reader.ReadPoint(prefix + "Vector", ref box.Vector);
                reader.ReadDouble(prefix + "Width", ref box.Width);
                reader.ReadDouble(prefix + "Height", ref box.Height);
                reader.ReadDouble(prefix + "Depth", ref box.Depth);
                subBox.Add(box);
                subBaseFloorName.Add(floorName);
                subBaseFloorName2.Add(floorName2);
            }
        }
        else
        {
            subBox = null;
            subBaseFloorName = null;
            subBaseFloorName2 = null;
        }
    }

    /// <summary>
    /// Writes the same names Read reads. Only Center, Normal, Vector and the three sizes of each
    /// box are stored.
    /// </summary>
    public void Write(DictionaryWriter writer, string key)
    {
        writer.WriteString(key + "BaseFloorName", BaseFloorName);
        writer.WriteString(key + "BaseFloorName2", BaseFloorName2);
        writer.WriteBoolean(key + "TargetAll", TargetAll);
        writer.WriteBoolean(key + "TargetExternal", TargetExternal);
        writer.WriteBoolean(key + "ShowHideAreaMark", ShowHideAreaMark);
        writer.WriteBoolean(key + "RouteCut", RouteCut);
        writer.WriteBoolean(key + "SteelCut", SteelCut);
        writer.WriteBoolean(key + "FrameCut", FrameCut);
        writer.WriteBoolean(key + "ExcludeTop", ExcludeTop);
        writer.WriteBoolean(key + "ExcludeBottom", ExcludeBottom);
        writer.WriteBoolean(key + "IsCheckClipByBasePoint", IsCheckClipByBasePoint);
        writer.WritePoint(key + "Center", Box.Center);
        writer.WritePoint(key + "Normal", Box.Normal);
        writer.WritePoint(key + "Vector", Box.Vector);
        writer.WriteDouble(key + "Width", Box.Width);
        writer.WriteDouble(key + "Height", Box.Height);
        writer.WriteDouble(key + "Depth", Box.Depth);
        // With no sub-boxes, no SubBox.Count entry is written at all.
        if (subBox != null)
        {
            writer.WriteInt32(key + "SubBox.Count", subBox.Count);
            for (int i = 0; i < subBox.Count; i++)
            {
                // Main floor names are the fallback when a sub name list has fewer entries than
                // subBox.
                string floorName = BaseFloorName;
                string floorName2 = BaseFloorName2;
                Box box = subBox[i];
                if (i < subBaseFloorName.Count)
                {
                    floorName = subBaseFloorName[i];
                }
                if (i < subBaseFloorName2.Count)
                {
                    floorName2 = subBaseFloorName2[i];
                }
                string prefix = key + "SubBox." + i.ToString() + ".";
                writer.WriteString(prefix + "BaseFloorName", floorName);
                writer.WriteString(prefix + "BaseFloorName2", floorName2);
                writer.WritePoint(prefix + "Center", box.Center);
                writer.WritePoint(prefix + "Normal", box.Normal);
                writer.WritePoint(prefix + "Vector", box.Vector);
                writer.WriteDouble(prefix + "Width", box.Width);
                writer.WriteDouble(prefix + "Height", box.Height);
                writer.WriteDouble(prefix + "Depth", box.Depth);
            }
        }
    }

    /// <summary>
    /// Index 0 is always the main box with the main floor names. Sub-boxes follow in list order,
    /// each using the main floor names where its name list is too short.
    /// </summary>
    public List<BoxItem> GetBoxItems()
    {
        List<BoxItem> items = new List<BoxItem>();
        BoxItem mainItem = new BoxItem();
        mainItem.Box = Box;
        mainItem.BaseFloorName = BaseFloorName;
        mainItem.BaseFloorName2 = BaseFloorName2;
        items.Add(mainItem);
        if (subBox != null)
        {
            for (int i = 0; i < subBox.Count; i++)
            {
                BoxItem item = new BoxItem();
                item.Box = subBox[i];
                item.BaseFloorName = BaseFloorName;
                item.BaseFloorName2 = BaseFloorName2;
                if (i < subBaseFloorName.Count)
                {
                    item.BaseFloorName = subBaseFloorName[i];
                }
                if (i < subBaseFloorName2.Count)
                {
                    item.BaseFloorName2 = subBaseFloorName2[i];
                }
                items.Add(item);
            }
        }
        return items;
    }

    /// <summary>
    /// Inverse of GetBoxItems: item 0 becomes the main box and the rest become the parallel sub
    /// lists. Null or empty input changes nothing; a single item clears all sub-boxes.
    /// </summary>
    public void SetBoxItems(List<BoxItem>? items)
    {
        if (items == null || items.Count == 0)
        {
            return;
        }
        Box = items[0].Box;
        BaseFloorName = items[0].BaseFloorName;
        BaseFloorName2 = items[0].BaseFloorName2;
        if (items.Count > 1)
        {
            subBox = new List<Box>();
            subBaseFloorName = new List<string>();
            subBaseFloorName2 = new List<string>();
            for (int i = 1; i < items.Count; i++)
            {
                subBox.Add(items[i].Box);
                subBaseFloorName.Add(items[i].BaseFloorName);
                subBaseFloorName2.Add(items[i].BaseFloorName2);
            }
        }
        else
        {
            subBox = null;
            subBaseFloorName = null;
            subBaseFloorName2 = null;
        }
    }

    /// <summary>
    /// Returns the main box first, then the sub-boxes in order, without floor names.
    /// </summary>
    public List<Box>? GetBoxes()
    {
        List<Box> boxes = new List<Box>();
        boxes.Add(Box);
        if (subBox != null)
        {
            for (int i = 0; i < subBox.Count; i++)
            {
                boxes.Add(subBox[i]);
            }
        }
        return boxes;
    }

    /// <summary>
    /// Each sub-box is read into a local, moved and stored back at the same index, so the list
    /// holds the moved value.
    /// </summary>
    public void MoveBoxes(Point vector)
    {
        Box.Move(vector);
        if (subBox != null)
        {
            for (int i = 0; i < subBox.Count; i++)
            {
                Box box = subBox[i];
                box.Move(vector);
                subBox[i] = box;
            }
        }
    }

    public void RotateBoxes(double angle)
    {
        // One Z-axis rotation matrix is built and applied to the main box and every sub-box.
        Matrix rotation = Matrix.RotationZ(angle);
        Box.Rotate(rotation);
        if (subBox != null)
        {
            for (int i = 0; i < subBox.Count; i++)
            {
                Box box = subBox[i];
                box.Rotate(rotation);
                subBox[i] = box;
            }
        }
    }

    /// <summary>
    /// Only Route, Steel and Frame map to a flag; every other cut type returns false.
    /// </summary>
    public bool IsCut(CutTypes cutType)
    {
        switch (cutType)
        {
            case CutTypes.Route:
                return RouteCut;
            case CutTypes.Steel:
                return SteelCut;
            case CutTypes.Frame:
                return FrameCut;
            default:
                return false;
        }
    }

    /// <summary>
    /// Compares every field and all three sub lists element by element; null equals only null. A
    /// sub list that is null on one side and empty on the other counts as different, because the
    /// null check comes before the count check.
    /// </summary>
    public static bool Equals(ViewportClip? clip1, ViewportClip? clip2)
    {
        if (clip1 == null)
        {
            return clip2 == null;
        }
        if (clip2 == null)
        {
            return false;
        }
        if (clip1.BaseFloorName != clip2.BaseFloorName)
        {
            return false;
        }
        if (clip1.BaseFloorName2 != clip2.BaseFloorName2)
        {
            return false;
        }
        if (clip1.TargetAll != clip2.TargetAll)
        {
            return false;
        }
        if (clip1.TargetExternal != clip2.TargetExternal)
        {
            return false;
        }
        if (clip1.ShowHideAreaMark != clip2.ShowHideAreaMark)
        {
            return false;
        }
        if (clip1.RouteCut != clip2.RouteCut)
        {
            return false;
        }
        if (clip1.SteelCut != clip2.SteelCut)
        {
            return false;
        }
        if (clip1.FrameCut != clip2.FrameCut)
        {
            return false;
        }
        if (clip1.ExcludeTop != clip2.ExcludeTop)
        {
            return false;
        }
        if (clip1.ExcludeBottom != clip2.ExcludeBottom)
        {
            return false;
        }
        if (clip1.IsCheckClipByBasePoint != clip2.IsCheckClipByBasePoint)
        {
            return false;
        }
        // The boxes are compared with Box's != operator.
        if (clip1.Box != clip2.Box)
        {
            return false;
        }
        if (clip1.subBox != null || clip2.subBox != null)
        {
            if (clip1.subBox == null || clip2.subBox == null)
            {
                return false;
            }
            if (clip1.subBox.Count != clip2.subBox.Count)
            {
                return false;
            }
            for (int i = 0; i < clip1.subBox.Count; i++)
            {
                if (clip1.subBox[i] != clip2.subBox[i])
                {
                    return false;
                }
            }
        }
        if (clip1.subBaseFloorName != null || clip2.subBaseFloorName != null)
        {
            if (clip1.subBaseFloorName == null || clip2.subBaseFloorName == null)
            {
                return false;
            }
            if (clip1.subBaseFloorName.Count != clip2.subBaseFloorName.Count)
            {
                return false;
            }
            for (int i = 0; i < clip1.subBaseFloorName.Count; i++)
            {
                if (clip1.subBaseFloorName[i] != clip2.subBaseFloorName[i])
                {
                    return false;
                }
            }
        }
        if (clip1.subBaseFloorName2 != null || clip2.subBaseFloorName2 != null)
        {
            if (clip1.subBaseFloorName2 == null || clip2.subBaseFloorName2 == null)
            {
                return false;
            }
            if (clip1.subBaseFloorName2.Count != clip2.subBaseFloorName2.Count)
            {
                return false;
            }
            for (int i = 0; i < clip1.subBaseFloorName2.Count; i++)
            {
                if (clip1.subBaseFloorName2[i] != clip2.subBaseFloorName2[i])
                {
                    return false;
                }
            }
        }
        return true;
    }
}
