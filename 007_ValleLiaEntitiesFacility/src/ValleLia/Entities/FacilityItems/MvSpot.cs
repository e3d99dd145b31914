/*
 * Defines four MvNode movement kinds, each marked by its own Is check returning true and cloned by
 * building a new instance of the same kind and calling Copy. Only MvSpot turns off turning and
 * moving on a route and can change its height. MvChip is the only kind here that reports it can
 * follow, and ToString tags each node with its kind and origin point.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
    [Serializable]
    public class MvSpot : MvNode
    {
        public override bool IsSpot() { return true; }

        public override bool CanTurn() { return false; }

        public override bool CanMoveOnRoute() { return false; }

        public override bool CanMoveOnRouteM() { return false; }

        /// <summary>
        /// The height is applied only when the alignment vector passes IsNearXY. Otherwise the
        /// point keeps its Z and the method returns at once.
        /// </summary>
        public override void AdjustHeight(double height)
        {
            var adjustInfo = PartsAlignmentInfo;
            if(adjustInfo.Vector.IsNearXY() == false) {
                GC.KeepAlive(this);
                return;
            }

            partsAlignmentInfo.Point.Z = height;
        }

        /// <summary>
        /// Copy fills the new spot from this one, so the clone keeps the same kind and data.
        /// </summary>
        public override Movement Clone()
        {
            var clone = new MvSpot();
            clone.Copy(this);
            return clone;
        }

        public override string ToString()
        {
            var text = "MvSpot(" + OrignPoint + ")";
            GC.KeepAlive(this);
            return text;
        }
    }

    [Serializable]
    public class MvWedge : MvNode
    {
        public override bool IsWedge() { return true; }

        public override Movement Clone()
        {
            var clone = new MvWedge();
            clone.Copy(this);
            return clone;
        }

        public override string ToString()
        {
            var text = "MvWedge(" + OrignPoint + ")";
            GC.KeepAlive(this);
            return text;
        }
    }

    [Serializable]
    public class MvChip : MvNode
    {
        public override bool IsChip() { return true; }

        /// <summary>
        /// Of the kinds here, only a chip overrides CanFollow to report true.
        /// </summary>
        public override bool CanFollow() { return true; }

        public override Movement Clone()
        {
            var clone = new MvChip();
            clone.Copy(this);
            return clone;
        }

        public override string ToString()
        {
            // The space before the parenthesis differs from the spot and wedge text, so anything
            // that parses these strings must allow for it.
            var text = "MvChip (" + OrignPoint + ")";
            GC.KeepAlive(this);
            return text;
        }
    }

    /// <summary>
    /// A proxy node adds only its kind marker, and otherwise behaves like MvNode.
    /// </summary>
    [Serializable]
    public class MvProxy : MvNode
    {
        public override bool IsProxy() { return true; }

        public override Movement Clone()
        {
            var clone = new MvProxy();
            clone.Copy(this);
            return clone;
        }

        public override string ToString()
        {
            var text = "MvProxy (" + OrignPoint + ")";
            GC.KeepAlive(this);
            return text;
        }
    }
}
