/*
 * Brings a flexible pipe's container node in line with edited vertices: it finds the node by pipe
 * ID, replaces its pass points, and turns the given connector's vector into the matching end
 * direction.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        /// <summary>
        /// 可とう管の頂点を変えた後、容器のノード（経路の通過点と端の向き）を可とう管に合わせる。
        /// chainedItem は向きを変えた端の接続口（可とう管自身の接続口 1 か 2、無ければ null）。
        /// 経路の端の向きは接続口の向きの逆（Container の経路の作図と同じ）。
        /// </summary>
        public void FlexibleRouteNodeContainer(FlexiblePipe flexiblePipe, PointArray points, ChainedItem chainedItem)
        {
            if (flexiblePipe == null)
            {
                return;
            }
            ContainerNode node = this.Nodes.Find(flexiblePipe.ID);
            // With no node for this ID, or a movement other than MvFlexibleRoute, it returns
            // before Backup and changes nothing.
            MvFlexibleRoute movement = node != null ? node.Movement as MvFlexibleRoute : null;
            if (movement == null)
            {
                return;
            }
            Backup();
            movement.PassPoints = points;
            // A missing or near-zero vector keeps both ends; No 2 with vector (1,0,0) sets
            // UpperVector to (-1,0,0), and a No other than 1 or 2 changes neither.
            if (chainedItem != null && !chainedItem.Vector.IsNear())
            {
                if (chainedItem.No == 1)
                {
                    movement.LowerVector = -chainedItem.Vector;
                }
                else if (chainedItem.No == 2)
                {
                    movement.UpperVector = -chainedItem.Vector;
                }
            }
            System.GC.KeepAlive(this);
        }
    }
}
