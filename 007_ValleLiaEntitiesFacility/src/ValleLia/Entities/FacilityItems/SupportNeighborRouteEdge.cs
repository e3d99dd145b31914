/*
 * Lists the kinds of route end met when a support's neighbor search follows a route.
 */
namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// 支持の近傍探索で経路をたどったときの端の種類
    /// </summary>
    public enum SupportNeighborRouteEdge
    {
        /// <summary>
        /// None is 0, the value an unset field of this enum holds.
        /// </summary>
        None,
        Unknown,
        Straight,
        Edge,
        End,
        StartOrEnd,
        Joint,
        Flange,
        Branch,
        Cross,
        Connect,
        ConnectionNode,
        Support,
        Sleeve,
        Terminal,
        Limit,
        BoundaryEdgePoint,
        TerminalEdgePoint,
    }
}
