/*
 * Holds the chained items of one duct unit and compares them as a set under eight orientations.
 * These are four quarter turns about X, then a half turn about Z followed by four more. Two units
 * whose items differ only by one of these turns can still match. Matching is done position by
 * position after Sort, so both lists must be sorted the same way, as the FabricateDuctUnit
 * constructor does.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DCM = ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    [DefaultMember("Item")]
    public class DuctUnitChainedItems : List<DuctUnitChainedItem>
    {

        public bool IsEquals(DuctUnitChainedItems items)
        {
            int k;
            int i;
            DCM.Matrix matrix;

            if (this.Count != items.Count)
            {
                return false;
            }

            if (this.Count == 0)
            {
                return true;
            }
            // Works on a clone so that the turns applied during the search leave the argument
            // unchanged.
            DuctUnitChainedItems compe = items.Clone();

            matrix = DCM.Matrix.RotationX(90.0);
            for (i = 0; i < 2; i++)
            {
                for (k = 0; k < 4; k++)
                {
                    int j = 0;
                    if (0 < this.Count)
                    {
                        // Compares entries at equal index. One mismatch abandons this orientation,
                        // while a full pass returns true at once.
                        while (compe[j].IsEquals(this[j]))
                        {
                            j++;
                            if (j >= this.Count)
                            {
                                return true;
                            }
                        }
                        // The turn changes the point order, so Sort is needed before the next
                        // index-by-index pass.
                        compe.Rotate(matrix);
                        compe.Sort();
                    }
                }

                // After four quarter turns the clone is back where it started; a half turn about Z
                // then opens the second group of four orientations.
                DCM.Matrix mat = DCM.Matrix.RotationZ(180.0);
                compe.Rotate(mat);
                compe.Sort();
            }
            return false;
        }

        public short[] GetSameChainedItemNos(DuctUnitChainedItem item)
        {
            int j;

            List<short> ret = new List<short>();

            if (this.Count == 0)
            {
                short[] sary = ret.ToArray();
                GC.KeepAlive(this);
                return sary;
            }
            // Turns a clone of the item rather than the list, so the linear search needs no
            // sorting. Each orientation adds the No of the first equal entry not yet collected,
            // giving at most eight distinct numbers in the order found.
            DuctUnitChainedItem foo = item.Clone();

            DCM.Matrix matrix;

            matrix = DCM.Matrix.RotationX(90.0);
            for (uint i = 2; i > 0; i--)
            {
                for (uint k = 4; k > 0; k--)
                {
                    j = 0;
                    if (0 < this.Count)
                    {
                        while ((foo.IsEquals(this[j]) == false) || ret.Contains(this[j].Item.No))
                        {
                            j++;
                            if (j >= this.Count)
                            {
                                break;
                            }
                        }
                        if (j < this.Count)
                        {
                            ret.Add(this[j].Item.No);
                        }
                    }

                    foo.Rotate(matrix);
                }
                DCM.Matrix mat = DCM.Matrix.RotationZ(180.0);
                foo.Rotate(mat);
            }

            short[] sary2 = ret.ToArray();
            GC.KeepAlive(this);
            return sary2;
        }

        public DuctUnitChainedItems Clone()
        {
            DuctUnitChainedItems result = new DuctUnitChainedItems();
            foreach (DuctUnitChainedItem foo in this)
            {
                result.Add(foo.Clone());
            }
            return result;
        }

        public void Move(DCM.Point offset)
        {
            foreach (DuctUnitChainedItem foo in this)
            {
                foo.Move(offset);
            }
        }

        public void Rotate(DCM.Matrix mat)
        {
            foreach (DuctUnitChainedItem foo in this)
            {
                foo.Rotate(mat);
            }
        }

        /// <summary>
        /// Plain mean of the points: for example, (0,0,0) and (2,0,0) give (1,0,0).
        /// </summary>
        public DCM.Point GetCenter()
        {
            DCM.Point total = new DCM.Point();
            foreach (DuctUnitChainedItem foo in this)
            {
                total += foo.Point;
            }
            double cnt = this.Count;

            DCM.Point ret = total / cnt;
            GC.KeepAlive(this);
            return ret;
        }
    }
}
