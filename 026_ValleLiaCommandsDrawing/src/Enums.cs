/*
 * Enumerates opening shapes and the faces they lie on, each with None as the zero default.
 */
namespace ValleLia.Commands.Drawing
{
    public enum FabricateDuctOpeningTypes
    {
        None = 0,
        /// <summary>
        /// Values count up from None, so Rectangle is 1 and Circle is 2.
        /// </summary>
        Rectangle,
        Circle
    }
    public enum FabricateDuctOpeningPlanes
    {
        None = 0,
        Top,
        Front,
        Back,
        Bottom,
        Left,
        Right
    }
}
