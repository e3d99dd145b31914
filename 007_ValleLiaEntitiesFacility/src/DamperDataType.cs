namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// The data slots of a damper, as its properties read them.
    /// </summary>
    public static class DamperDataType
    {
        /// <summary>The mark (VD, FD, FVD, MD, CD, PD).</summary>
        public const int Code = 0;
        /// <summary>The user's name for the mark.</summary>
        public const int UserCode = 1;
        public const int Name = 2;
        /// <summary>The display type (VD, FD, MD, SFD, CD).</summary>
        public const int DisplayType = 3;
        public const int Length = 4;
        /// <summary>The line kind: solid, broken or none.</summary>
        public const int Lines = 5;
        /// <summary>Whether the note is shown.</summary>
        public const int Note = 6;
        public const int NoteSize = 7;
        public const int NoteColor = 8;
        public const int StaticPressureWingsType = 9;
    }
}
