/*
 * Marks a node as a flexible joint, clones it into a new instance of the same type, and labels it
 * by its origin point for display.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// MvFlexibleNode
    /// Represent flexible joint 
	/// </summary>
	[Serializable]
    public class MvFlexibleNode : MvNode
    {
        /// @nodoc
        public override bool IsFlexible()
        { return true; }

        /// @nodoc
        public override Movement Clone()
        {
            MvFlexibleNode node = new MvFlexibleNode();
            // Filling a fresh instance keeps the clone's type flexible rather than a base node.
            node.Copy(this);
            return node;
        }
        /// @nodoc
        public override string ToString()
        {
            string sNode;
            Point p = OrignPoint;
            sNode = "MvFlexibleNode (" + p + ")";
            // Holds this instance reachable until its origin point has been read and formatted.
            GC.KeepAlive(this);
            return sNode;
        }

    }
}
