/*
 * Declares a route with one parent and one branch numbering connection, and an extension that also
 * keeps an indexed set of wedge connections.
 */
using System.Runtime.CompilerServices;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;

namespace ValleLia.Commands.Fabricate
{
    #region class declaration

    public interface INumberingRoute
    {
        NumberingConnectInfo ParentConnectInfo { get; }
        NumberingConnectInfo BranchConnectInfo { get; }

        void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo);
        void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo);
    }

    public interface INumberingRouteWithWedge : INumberingRoute
    {
        /// <summary>
        /// Languages that see the indexer as a named property call it BranchWedgeConnectInfo.
        /// Entries are appended one at a time and counted by BranchWedgeConnectCount.
        /// </summary>
        [IndexerName("BranchWedgeConnectInfo")]
        NumberingConnectInfo this[int index] { get; }
        int BranchWedgeConnectCount { get; }

        void AddBranchWedgeConnectInfo(NumberingConnectInfo numberingConnectInfo);
    }

    #endregion
}
