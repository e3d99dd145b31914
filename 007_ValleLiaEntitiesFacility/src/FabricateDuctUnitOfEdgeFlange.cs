/*
 * Describes an edge flange by the section of its first chained item, either a rectangle with width
 * and height or a circle with a radius, so that flanges of the same size compare equal. The
 * constructor reads the section and then orders width and height. IsEquals checks the base data,
 * type, section kind and sizes. Clone copies through the empty constructor and Copy.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;

namespace ValleLia.Entities.Facility
{
public partial class FabricateDuctUnitOfEdgeFlange : FabricateDuctUnit
{
    /// <summary>
    /// An empty unit for Clone, which fills it by Copy.
    /// </summary>
    FabricateDuctUnitOfEdgeFlange()
    {
    }

    public FabricateDuctUnitOfEdgeFlange(DuctJoint ductJoint) : base(ductJoint, true)
    {
        SetParameter(ductJoint);
        NormarizationHeightWidth();
    }
    /// <summary>
    /// SetParameter sets the sizes a kind does not use to zero, so only the sizes of the stored
    /// kind can tell two units apart.
    /// </summary>
    public override bool IsEquals(FabricateDuctUnit unit)
    {
        if (IsEqualsData(unit) == false) { return false; }
        if ((unit is FabricateDuctUnitOfEdgeFlange unitOfEdgeFlange) == false) { return false; }
        if (isCircleDuct == unitOfEdgeFlange.isCircleDuct &&
            Calc.IsNearValue(height, unitOfEdgeFlange.height) &&
            Calc.IsNearValue(width, unitOfEdgeFlange.width) &&
            Calc.IsNearValue(radius, unitOfEdgeFlange.radius))
        {
            return true;
        }
        GC.KeepAlive(this);
        return false;
    }
    public override void Copy(FabricateDuctUnit ditem)
    {
        base.Copy(ditem);
        // For another unit type, only the base part is copied.
        if ((ditem is FabricateDuctUnitOfEdgeFlange edgeFlangeUnit) == false) { return; }
        isCircleDuct = edgeFlangeUnit.isCircleDuct;
        width = edgeFlangeUnit.width; height = edgeFlangeUnit.height; radius = edgeFlangeUnit.radius;
    }
    public override FabricateDuctUnit Clone()
    {
        FabricateDuctUnitOfEdgeFlange temp = new FabricateDuctUnitOfEdgeFlange();
        temp.Copy(this); return temp;
    }

    /// <summary>
    /// Only a non-null item 1 whose size is of a rectangular duct type takes the rectangle branch;
    /// every other case reads item 1 as a circle.
    /// </summary>
    private void SetParameter(DuctJoint ductJoint)
    {
        if (ductJoint.get_ChainedItem(1) != null && ductJoint.get_ChainedItem(1).Size.IsRectDuctType())
        {
            isCircleDuct = false;
            Rectangle rect1 = ductJoint.get_ChainedItem(1).GetRectangle();
            width = rect1.Width; height = rect1.Height; radius = 0.0;
        }
        else
        {
            isCircleDuct = true;
            Circle circle1 = ductJoint.get_ChainedItem(1).GetCircle();
            width = 0.0; height = 0.0; radius = circle1.Radius;
        }
    }

    private void Normarization()
    {
        NormarizationHeightWidth();
    }
    /// <summary>
    /// Circles are left as they are. A 200 by 400 rectangle becomes 400 by 200, so both
    /// orientations compare equal.
    /// </summary>
    private void NormarizationHeightWidth()
    {
        if (!isCircleDuct && width < height) { Calc.Swap(ref width, ref height); }
        GC.KeepAlive(this);
    }

    bool isCircleDuct;
    double width, height;
    double radius;
}
}
