namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// The reducer symbols of the single-line drawing, in the order of the single-line option
    /// panel's list (SingleLineSetting.ReducerSingleType and DuctReducerSingleType keep the
    /// index): large with whiskers is the second, the one the settings start with.
    /// </summary>
    public enum ReducerSingleType
    {
        Type1 = 0,
        Type2 = 1,
        Type3 = 2,
        Type4 = 3,
        Type5 = 4,
    }
}
