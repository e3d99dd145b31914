namespace ValleLia.Shading
{
    /// <summary>
    /// Small checks on object references that the entities use before they read or copy a value.
    /// </summary>
    public static class ObjectHelper
    {
        /// <summary>
        /// True when the reference holds an object (is not null).
        /// </summary>
        public static bool IsSome(object value)
        {
            return value != null;
        }
    }
}
