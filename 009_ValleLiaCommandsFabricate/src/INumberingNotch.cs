namespace ValleLia.Commands.Fabricate
{
    #region class declaration

    /// <summary>
    /// Numbering contract for a notch: a straight the numbering passes over as an intermediate joint; it links its parent and branch connections as any straight does.
    /// </summary>
    public interface INumberingNotch : INumberingStraight
    {
    }

    #endregion
}
