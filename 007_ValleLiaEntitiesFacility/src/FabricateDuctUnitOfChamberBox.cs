/*
 * Reduces a box chamber to a comparison record of its connections and sizes, so that two chambers
 * can be matched as the same fabrication unit whatever their placement and orientation. The
 * constructor copies the chamber's chained items into a frame centred on the chamber's mid-depth
 * point and aligned with its Normal and Vector, then sorts the three sizes in ascending order.
 * IsEqualsData compares the sizes and the inside-insulation flag. IsEqualsConnects tries
 * quarter-turn rotations of the other unit's connections until they line up. Clone relies on the
 * private constructor and Copy.
 */
namespace ValleLia.Entities.Facility;

using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System.Collections.Generic;
using System.Runtime.InteropServices;

    public partial class FabricateDuctUnitOfChamberBox : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfChamberBox()
        {
        }

        /// <summary>
        /// After construction the sizes are held in ascending order, so widthSize is the smallest
        /// size, not the chamber's width.
        /// </summary>
        private double widthSize;
        private double heightSize;
        private double depthSize;
        /// <summary>
        /// True when the insulation thickness is not near zero and InsulationType is false.
        /// </summary>
        private bool insulationInside;

        public FabricateDuctUnitOfChamberBox(Chamber chamber) : base(chamber, true)
        {
            this.SetParameter(chamber);
            this.NormarizationHeightWidthDepth();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsEqualsData(FabricateDuctUnit ditem)
        {
            if (!base.IsEqualsData(ditem))
            {
                return false;
            }
            FabricateDuctUnitOfChamberBox box = ditem as FabricateDuctUnitOfChamberBox;
            if (box == null)
            {
                return false;
            }
            // Sizes are compared with a tolerance, while the insulation flag must match exactly.
            return (((Calc.IsNearValue(this.widthSize, box.widthSize) && Calc.IsNearValue(this.heightSize, box.heightSize)) && Calc.IsNearValue(this.depthSize, box.depthSize)) && (this.insulationInside == box.insulationInside));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsEqualsConnects(FabricateDuctUnit ditem)
        {
            DuctUnitChainedItems connectList = ditem.ConnectList;
            if ((connectList == null) && (base.connectList == null))
            {
                return true;
            }
            if ((connectList == null) || (base.connectList == null))
            {
                return false;
            }
            if (base.connectList.Count != connectList.Count)
            {
                return false;
            }
            if (base.connectList.Count == 0)
            {
                return true;
            }
            // Checks up to 16 orientations of a copy of the other list: four quarter turns about
            // Z, each with four turns about X on even Z steps and about Y on odd ones. The list is
            // re-sorted after every turn so items line up by index. Four 90 degree turns bring the
            // inner loop back to its start, so each Z turn acts on that starting orientation.
            DuctUnitChainedItems chainedItems = ditem.ConnectList.Clone();
            Matrix matrix = Matrix.RotationX(90.0);
            Matrix matrix2 = Matrix.RotationY(90.0);
            for (int zTurn = 0; zTurn < 4; zTurn++)
            {
                for (int turn = 0; turn < 4; turn++)
                {
                    int index = 0;
                    // A match needs every item to be equal at the same index; the first mismatch
                    // moves on to the next rotation.
                    while (chainedItems[index].IsEquals(base.connectList[index]))
                    {
                        index++;
                        if (index >= base.connectList.Count)
                        {
                            return true;
                        }
                    }
                    if ((zTurn % 2) == 0)
                    {
                        chainedItems.Rotate(matrix);
                    }
                    else
                    {
                        chainedItems.Rotate(matrix2);
                    }
                    chainedItems.Sort();
                }
                Matrix matrix3 = Matrix.RotationZ(90.0);
                chainedItems.Rotate(matrix3);
                chainedItems.Sort();
            }
            return false;
        }

        public override void Copy(FabricateDuctUnit ditem)
        {
            base.Copy(ditem);
            // Only another chamber-box unit passes on its sizes and flag; other units copy just
            // the base data.
            if (ditem is FabricateDuctUnitOfChamberBox box2)
            {
                this.widthSize = box2.widthSize;
                this.heightSize = box2.heightSize;
                this.depthSize = box2.depthSize;
                this.insulationInside = box2.insulationInside;
            }
        }

        public override FabricateDuctUnit Clone()
        {
            FabricateDuctUnitOfChamberBox box = new FabricateDuctUnitOfChamberBox();
            box.Copy(this);
            return box;
        }

        private void SetParameter(Chamber chamber)
        {
            this.connectList = new DuctUnitChainedItems();
            if ((chamber.ChainedItems != null) && (chamber.ChainedItems.Dictionary != null))
            {
                IEnumerator<ChainedItem> enumerator = chamber.ChainedItems.Dictionary.Values.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        ChainedItem current = enumerator.Current;
                        ChainedItem item = new ChainedItem();
                        item.Copy(current);
                        DuctUnitChainedItem item2 = new DuctUnitChainedItem(item);
                        this.connectList.Add(item2);
                    }
                    while (enumerator.MoveNext());
                }
                // Moving by minus the mid-depth centre (BasePoint plus half DepthSize along
                // Normal) makes that centre the origin before the items are rotated into the
                // Normal and Vector frame.
                Point point = chamber.Normal * chamber.DepthSize * 0.5;
                Point point2 = -(chamber.BasePoint + point);
                this.connectList.Move(point2);
                Point vector = chamber.Vector;
                Matrix matrix = Matrix.ToPlane(chamber.Normal, vector);
                this.connectList.Rotate(matrix);
                this.connectList.Sort();
            }
            this.widthSize = chamber.WidthSize;
            this.heightSize = chamber.HeightSize;
            this.depthSize = chamber.DepthSize;
            this.insulationInside = !Calc.IsNearZero(chamber.InsulationThickness) && !chamber.InsulationType;
            // ductThickness is the T16 duct thickness only when T16 is set, and 0 otherwise.
            this.ductThickness = chamber.T16 ? chamber.GetDuctThicknessT16() : 0.0;
        }

        private void Normarization()
        {
            this.NormarizationHeightWidthDepth();
        }

        /// <summary>
        /// For example, width 500, height 200 and depth 300 become 200, 300 and 500, so boxes that
        /// differ only in which side is which compare equal.
        /// </summary>
        private void NormarizationHeightWidthDepth()
        {
            List<double> list = new List<double> {
                this.widthSize,
                this.heightSize,
                this.depthSize
            };
            list.Sort();
            this.widthSize = list[0];
            this.heightSize = list[1];
            this.depthSize = list[2];
        }
    }
