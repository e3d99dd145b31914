/*
 * Wraps one chained item together with an optional nested FabricateDuctUnit, so that duct units
 * can be ordered and matched by geometry. CompareTo gives the point order (X, then Y, then Z) that
 * DuctUnitChainedItems.Sort relies on. IsEquals accepts a match only when all of these hold: the
 * points agree, nested units are present on both sides or on neither, the sizes are compatible,
 * the nested units match, and the vectors are parallel. Move and Rotate change the wrapped item in
 * place.
 */
using System;
using DCP = ValleLia.Primitives;
using DCT = ValleLia.Tools;
using DCD = ValleLia.Drawing;
using DCM = ValleLia.Math;
using DCI = ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    public class DuctUnitChainedItem : IComparable
    {
        private DCI.ChainedItem item;
        /// <summary>
        /// Nested unit for this item. IsEquals requires that both items have one or that neither
        /// does, and compares them through IsWedgeEquals.
        /// </summary>
        private FabricateDuctUnit wedge;
        private bool isWedge;

        /// <summary>
        /// Keeps the given reference rather than a copy, so Move and Rotate on this object change
        /// the caller's ChainedItem too. FabricateDuctUnit passes a fresh copy of each entity item.
        /// </summary>
        public DuctUnitChainedItem(DCI.ChainedItem item)
        {
            this.item = item;
        }

        public DCM.Point Point
        {
            get 
            {
                return item.Point;
            }
        }
        public DCM.Point Vector
        {
            get 
            {
                return item.Vector;
            }
        }
        public DCM.Point YVector
        {
            get 
            {
                DCM.Point result = item.YVector;
                GC.KeepAlive(this);
                return result;
            }
        }
        public DCM.Point Normal
        {
            get 
            {
                return item.Normal;
            }
        }
        
        /// <summary>
        /// Negates the item's vector before passing it, with the normal, to ToPlane, so the matrix
        /// is built from the direction opposite to Vector.
        /// </summary>
        public DCM.Matrix TransformMatrix
        {
            get 
            {
                DCM.Point vector = -item.Vector;
                DCM.Matrix mat = DCM.Matrix.ToPlane(item.Normal, vector);
                GC.KeepAlive(this);
                return mat;
            }
        }

        public DCI.Size Size
        {
            get 
            {
                return item.Size;
            }
        }
        public FabricateDuctUnit Wedge
        {
            get 
            {
                return wedge; 
            }
            set 
            {
                this.wedge = value;
            }
        }
        public bool IsWedge
        {
            get 
            { 
                return isWedge; 
            }
            set 
            { 
                this.isWedge = value;
            }
        }
        public DCI.ChainedItem Item
        {
            get 
            { 
                return item; 
            }
        }
        
        /// <summary>
        /// X and Y count as tied when IsNearValue holds, but Z is compared exactly. For points
        /// (1,2,3) and (1,2,5), X and Y tie and 3 against 5 gives -1. Any object whose runtime type
        /// is not exactly DuctUnitChainedItem, subclasses included, gives -1, and a null argument
        /// throws on GetType.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj.GetType() == typeof(DuctUnitChainedItem))
            {
                DuctUnitChainedItem ditem1 = (DuctUnitChainedItem)obj;

                if (DCM.Calc.IsNearValue(item.Point.X, ditem1.item.Point.X)) // x一致
                {
                    if (DCM.Calc.IsNearValue(item.Point.Y, ditem1.item.Point.Y)) // xyが一致
                    {
                        int result3 = item.Point.Z.CompareTo(ditem1.item.Point.Z);
                        GC.KeepAlive(this);
                        return result3;
                    }
                    else
                    {
                        int result2 = item.Point.Y.CompareTo(ditem1.item.Point.Y);
                        GC.KeepAlive(this);
                        return result2;
                    }
                }
                else
                {
                    int result1 = item.Point.X.CompareTo(ditem1.item.Point.X);
                    GC.KeepAlive(this);
                    return result1;
                }
            }
            GC.KeepAlive(this);
            return -1;
        }
        
        /// <summary>
        /// Looks only at the points via IsNear; size, vectors and the nested unit are ignored here,
        /// unlike in IsEquals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj.GetType() == typeof(DuctUnitChainedItem))
            {
                DuctUnitChainedItem ditem = (DuctUnitChainedItem)obj;
                bool ret = ditem.item.Point.IsNear(item.Point);

                GC.KeepAlive(this);
                return ret;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Checks stop at the first failure: point, then presence of nested units, size, nested
        /// units, and direction last. IsEqualsSize fills parallel and Inversion, which are then
        /// passed on to IsWedgeEquals.
        /// </summary>
        public virtual bool IsEquals(DuctUnitChainedItem ditem)
        {
            bool result1;
            bool result2 = false;
            bool Inversion = false;
            bool parallel = false;

            if (item.Point.IsNear(ditem.item.Point) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            int one = (wedge != null) ? (1) : (0);
            int two = (ditem.wedge != null) ? (1) : (0);
            if (one != two)
            {
                return false;
            }

            if(IsEqualsSize(ditem, ref parallel, ref Inversion) == false)
            {
                return false;
            }
            FabricateDuctUnit fu = wedge;
            if (fu != null)
            {
                if (fu.IsWedgeEquals(ditem.wedge, parallel, Inversion) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // IsParallel also reports through result2, and the item is accepted only when the
            // vectors are parallel and result2 stays false.
            result1 = item.Vector.IsParallel(ditem.item.Vector, ref result2);
            if (result1 == true && result2 == false)
            {
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// The ref outputs are set before any size test, so the caller receives them even when
        /// false is returned. isParallel holds when the Y vectors or the normals are parallel
        /// within 0.1; isInversion holds when, in addition, either Valvavan result is negative.
        /// </summary>
        public bool IsEqualsSize(DuctUnitChainedItem ditem, ref bool isParallel, ref bool isInversion)
        {
            isParallel = (DCM.Point.IsParallel(item.YVector, ditem.item.YVector, 0.1) == true) || (DCM.Point.IsParallel(item.Normal, ditem.item.Normal, 0.1) == true);
            bool yInversion = DCM.Point.Valvavan(item.YVector, ditem.item.YVector) < 0;
            bool normalInversion = DCM.Point.Valvavan(item.Normal, ditem.item.Normal) < 0;
            isInversion = (isParallel == true && (yInversion == true || normalInversion == true));

            if (ditem.item.Size.Type != item.Size.Type)
            {
                GC.KeepAlive(this);
                return false;
            }

            // A rectangle matches in two ways: same width and height while parallel, or turned a
            // quarter. In the turned case the other normal is parallel to this Y vector and width
            // and height are compared crosswise, so 300 by 200 matches 200 by 300.
            if (item.Size.IsRectDuctType())
            {
                if (isParallel == true)
                {
                    if (DCM.Calc.IsNearValue(ditem.item.Size.Width, item.Size.Width) && DCM.Calc.IsNearValue(ditem.item.Size.Height, item.Size.Height))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                if (DCM.Point.IsParallel(ditem.item.Normal, item.YVector, 0.1) == true
                    && DCM.Calc.IsNearValue(ditem.item.Size.Width, item.Size.Height)
                    && DCM.Calc.IsNearValue(ditem.item.Size.Height, item.Size.Width))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }

            if (item.Size.IsCircleDuctType() == true)
            {
                if (DCM.Calc.IsNearValue(ditem.item.Size.Diameter, item.Size.Diameter))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }

            // Pipes compare only Inside; any size type outside the three handled here yields
            // false.
            if (item.Size.IsPipeType() == true)
            {
                if (DCM.Calc.IsNearValue(ditem.item.Size.Inside, item.Size.Inside))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Copies the item into a new ChainedItem instead of sharing the reference, and clones the
        /// nested unit.
        /// </summary>
        public DuctUnitChainedItem Clone()
        {
            DCI.ChainedItem copyItem = new DCI.ChainedItem();
            copyItem.Copy(item);
            DuctUnitChainedItem result = new DuctUnitChainedItem(copyItem);
            FabricateDuctUnit fu = wedge;
            if (fu != null)
            {
                result.wedge = fu.Clone();
            }
            else
            {
                result.wedge = null;
            }
            result.isWedge = this.isWedge;
            return result;
        }

        public void Move(DCM.Point offset)
        {
            item.Move(offset);
            GC.KeepAlive(this);
        }

        public void Rotate(DCM.Matrix mat)
        {
            item.Rotate(mat);
            GC.KeepAlive(this);
        }
    }
}
