/*
 * Defines enumerations for the kind of run being numbered, the numbering classification, and the
 * plane and shape of an opening in a rectangular duct.
 */
using ValleLia.Databases;
using ValleLia.Shading;

namespace ValleLia.Commands.Fabricate
{
    #region definition of enum

    public enum NumberingKind
    {
        Unknown = 0,
        Pipe = 1,
        RectDuct = 2,
        SpiralDuct = 3,
        // what StringConvert.ToEnum gives for a command argument that names no kind
        Invalid = Unknown,
    }

    public enum NumberingClassification
    {
        Unknown = 0,
        Individual = 1,
        Fabricate = 2,
        Unit = 3,
        FlexibleRoute = 4,
    }

    public enum RectDuctOpeningPlanes
    {
        /// <summary>
        /// Zero is the default value of any uninitialised field of this type.
        /// </summary>
        None = 0,
        Top = 1,
        Front = 2,
        Back = 3,
        Bottom = 4,
        Left = 5,
        Right = 6,
    }

    public enum RectDuctOpeningTypes
    {
        None = 0,
        Rectangle = 1,
        Circle = 2,
    }

    #endregion
}
