using System.Runtime.CompilerServices;
using CDI0501;
using CDI0601;
using CDI0801;
using CDI2901;
using ValleLia.Common;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Helper;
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
        /// IndexerName makes the indexer visible to other languages as BranchConnectInfos instead
        /// of the default Item.
        /// </summary>
        [IndexerName("BranchConnectInfos")]
        NumberingConnectInfo this[int index] { get; }
        int BranchConnectCount { get; }

        void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo);
        /// <summary>
        /// Branches are addressed by index, so the valid range is expected to follow
        /// BranchConnectCount.
        /// </summary>
        void SetBranchConnectInfo(int branchIndex, NumberingConnectInfo numberingConnectInfo);
    }

    #endregion
}
