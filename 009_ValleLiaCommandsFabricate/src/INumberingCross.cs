/*
 * Declares a four-way crossing part with one parent connection and three numbered branch numbering
 * connections. Each connection is read through a getter and assigned through the setter with the
 * same name and number.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;

namespace ValleLia.Commands.Fabricate
{
    #region class declaration

    public interface INumberingCross
    {
        NumberingConnectInfo ParentConnectInfo { get; }
        NumberingConnectInfo BranchConnectInfo1 { get; }
        NumberingConnectInfo BranchConnectInfo2 { get; }
        NumberingConnectInfo BranchConnectInfo3 { get; }

        void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo);
        /// <summary>
        /// Branch numbering on this interface starts at 1, and there is no branch 0.
        /// </summary>
        void SetBranchConnectInfo1(NumberingConnectInfo numberingConnectInfo);
        void SetBranchConnectInfo2(NumberingConnectInfo numberingConnectInfo);
        void SetBranchConnectInfo3(NumberingConnectInfo numberingConnectInfo);
    }

    #endregion
}
