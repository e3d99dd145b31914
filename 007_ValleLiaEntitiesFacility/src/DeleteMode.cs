/*
 * Off and On decide whether joints survive a deletion; members take implicit values from zero in
 * declaration order, so inserting or reordering them shifts every later number.
 */
namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 経路部材を削除するときの継手の扱いと削除の種類
    /// </summary>
    public enum DeleteMode
    {
        /// <summary>継手を残す</summary>
        Off,
        /// <summary>継手も削除する</summary>
        On,
        Auto,
        FlushOnly,
        RouteOnly,
        AllSelection,
        ConnectCancel,
        ContainerStraightSplit,
        TwoConnectJoint,
        PolygonContainer,
        DeleteElectricWireRoute,
        DeleteInObjectAndInternetwork,
        Error,
    }
}
