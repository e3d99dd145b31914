namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Numbers of the chained items that the rotate and fit rules read from an entity.
    /// </summary>
    public static class RotateRuleAttribute
    {
        /// <summary>
        /// Chained items of a route.
        /// </summary>
        public static class ROUTE_NAME
        {
            /// <summary>The start end of a route, which lies on its centre axis.</summary>
            public const short CENTER_AXIS_POINT = 1;
        }
    }
}
