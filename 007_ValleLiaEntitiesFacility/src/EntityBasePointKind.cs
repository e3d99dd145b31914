namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// The face a height is measured to (GetBaseHeight's heightBase), by the index of the height
    /// base list of the adjust-height panel: 0 automatic, 1 the automatic base the commands pass
    /// for it, 2 top, 3 centre, 4 bottom, 5 top with insulation, 6 bottom with insulation.
    /// </summary>
    public enum EntityBasePointKind
    {
        /// <summary>The lower face (the automatic base).</summary>
        BottomHeight = 1,
        /// <summary>The outer (upper) face by the port size.</summary>
        BottomEndOutSize = 2,
        /// <summary>The inner (lower) face by the port size.</summary>
        BottomEndInSize = 4,
        /// <summary>The upper face including the insulation.</summary>
        BottomEndOutSizeHeatCover = 5,
        /// <summary>The lower face including the insulation.</summary>
        BottomEndInSizeHeatCover = 6,
    }
}
