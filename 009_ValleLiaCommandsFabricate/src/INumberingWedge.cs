namespace ValleLia.Commands.Fabricate
{
    #region class declaration

    /// <summary>
    /// Numbering contract for a wedge: a straight that the numbering walks through when it follows a run; it links its parent and branch connections as any straight does.
    /// </summary>
    public interface INumberingWedge : INumberingStraight
    {
    }

    #endregion
}
