namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Switches shared by the objects that search and draw facility parts.
    /// </summary>
    public static class DrawingObject
    {
        /// <summary>
        /// True while the program runs in debug mode (Application.Debug): the searches then write
        /// why a candidate was refused.
        /// </summary>
        public static bool Debug
        {
            get { return ValleLia.Application.Debug; }
        }
    }
}
