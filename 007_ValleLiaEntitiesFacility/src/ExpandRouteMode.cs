/*
 * No values are given, so members count from All = 0 upward, and inserting a member shifts the
 * number of every member after it.
 */
namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 経路を延長して選択するときの範囲
    /// </summary>
    public enum ExpandRouteMode
    {
        All,
        Both,
        Floor,
        Upward,
        Root,
        Straight,
        StraightBranch,
        NoJunction,
        Purpose,
        PurposeAcrossJunction,
        Size,
        Height,
        Horizontal,
        Tilt,
        SameCircuitNumber,
        SelectEntity,
    }
}
