/*
 * Declares a tee part with one parent connection and two branch numbering connections numbered 1
 * and 2. Each is read through a getter and written through its matching setter.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;

namespace ValleLia.Commands.Fabricate
{
    #region class declaration

    public interface INumberingTee
    {
        NumberingConnectInfo ParentConnectInfo { get; }
        NumberingConnectInfo BranchConnectInfo1 { get; }
        NumberingConnectInfo BranchConnectInfo2 { get; }

        void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo);
        void SetBranchConnectInfo1(NumberingConnectInfo numberingConnectInfo);
        void SetBranchConnectInfo2(NumberingConnectInfo numberingConnectInfo);
    }

    #endregion
}
