namespace ValleLia.Entities.Facility
{
    // The height bases that the height commands pass to GetBaseHeight, numbered as their panel
    // lists them: 0 automatic (passed on as 1), 2 top, 3 centre, 4 bottom, 5 top with insulation,
    // 6 bottom with insulation. Each kind of part names them in its own words.

    /// <summary>
    /// The height bases as duct parts name them (U the face, ZI the face with insulation).
    /// </summary>
    public enum BaseHeight
    {
        CenterU = 1,
        OuterU = 2,
        InnerU = 4,
        OuterZI = 5,
        InnerZI = 6,
    }

    /// <summary>
    /// The height bases as an air volume names them; the floor surface is the automatic base.
    /// </summary>
    public enum HeightBaseCode
    {
        FloorSurface = 1,
        Top = 2,
        Bottom = 4,
        TopWithInsulation = 5,
        BottomWithInsulation = 6,
    }

    /// <summary>
    /// The height bases as a chamber names them; standing on the floor is the automatic base,
    /// and the unit box offsets take the place of the insulation.
    /// </summary>
    public enum HeightBaseTypes
    {
        UP_FLOOR = 1,
        TOP = 2,
        CEILING = 3,
        BOTTOM = 4,
        TOP_WITH_UNIT_BOX_OFFSET = 5,
        BOTTOM_WITH_UNIT_BOX_OFFSET = 6,
    }
}
