namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 分岐点の種類 (BranchPoint.BranchType)。新しい分岐点は Joint で始まる
    /// </summary>
    public enum BranchPointTypes
    {
        Joint,
        Elbow,
        Reducer,
        Socket,
    }
}
