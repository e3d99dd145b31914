namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// Which supports a support-neighbor search collects along a route
    /// (FindSupportNeighborArg.CollectMode, SupportNeighborInfo.collectMode).
    /// </summary>
    public enum FindSupportNeighborCollectMode
    {
        /// <summary>Every support on the route.</summary>
        None,
        /// <summary>Standard supports: not antiseismic, or carrying their own weight.</summary>
        Standard,
        /// <summary>Antiseismic supports only.</summary>
        Antiseismic,
        /// <summary>Existing supports are ignored; the searching support chooses from its own kind.</summary>
        Coupling,
        /// <summary>Standard and antiseismic supports are laid out again together.</summary>
        EqualOfSuport,
        /// <summary>Only the standard supports of horizontal routes are laid out again.</summary>
        HorizontalStandardOnly,
        /// <summary>Only the antiseismic supports of horizontal routes are laid out again.</summary>
        HorizontalAntiseismicOnly,
        /// <summary>Supports without bracing: the standard ones.</summary>
        AtNoBracing = Standard,
        /// <summary>Supports shown as braced: the antiseismic ones.</summary>
        AtDisplay = Antiseismic,
        /// <summary>The ordinary (non-antiseismic) search.</summary>
        Normal = Standard,
    }
}
