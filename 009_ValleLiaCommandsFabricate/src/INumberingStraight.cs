/*
 * Declares a straight part with one parent and one branch numbering connection, with the same
 * members as the elbow and route interfaces.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;

namespace ValleLia.Commands.Fabricate
{
    #region class declaration

    public interface INumberingStraight
    {
        NumberingConnectInfo ParentConnectInfo { get; }
        NumberingConnectInfo BranchConnectInfo { get; }

        void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo);
        void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo);
    }

    #endregion
}
