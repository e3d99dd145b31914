/*
 * Declares a joint with one parent and a variable number of branch numbering connections, read by
 * index and written by branch index.
 */
using System.Runtime.CompilerServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;

namespace ValleLia.Commands.Fabricate
{
    #region class declaration

    public interface INumberingMultiJoint
    {
        NumberingConnectInfo ParentConnectInfo { get; }
        /// <summary>
        /// IndexerName makes languages that see the indexer as a named property call it
        /// BranchConnectInfos.
        /// </summary>
        [IndexerName("BranchConnectInfos")]
        NumberingConnectInfo this[int index] { get; }
        int BranchConnectCount { get; }

        void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo);
        void SetBranchConnectInfo(int branchIndex, NumberingConnectInfo numberingConnectInfo);
    }

    #endregion
}
