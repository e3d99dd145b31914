namespace ValleLia.Entities
{
    /// <summary>
    /// Selects whether an entity belongs to the common model, its top plane, or a private model.
    /// </summary>
    public enum ModelMode
    {
        Common,
        CommonTopPlane,
        Private,
        /// <summary>
        /// ビューポートを指定しない
        /// </summary>
        None,
        AllShow,
        ShowCommonTopPlane,
    }
}
