/*
 * Records a short duct pipe's size (rectangle width and height, or circle radius), its length, and
 * its inner-flange and T-16 flags, so that two units can be compared. The public constructor reads
 * the pipe's first two chained items and its data slots. It then reorders a rectangle so that
 * width is never smaller than height. Clone makes an empty unit and fills it through Copy.
 * IsEquals checks the base data first, then the type, then each field.
 */
using ValleLia.Math;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
    public partial class FabricateDuctUnitOfShortPipe :
        FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfShortPipe()
        {
        }

        #region Private Fields

        //-- parameter
        private bool isCircleDuct; //--円ダクトか？

        //--寸法
        private double width = 0;
        private double height = 0;
        private double radius = 0;
        private double length;
        private bool isInnerFlange;//--インナーフランジ?
                                   /// <summary>
                                   /// T-16定義を利用する場合はTrue
                                   /// </summary>
        private bool isT16;
        #endregion

        public FabricateDuctUnitOfShortPipe(ShortPipe shortPipe)
        : base(shortPipe,true)
        {
            SetParameter(shortPipe);
            // Must run after SetParameter, because it reads isCircleDuct; for example, 300 wide by
            // 500 high becomes width 500, height 300, so both orientations compare equal.
            NormarizationHeightWidth();
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            if (!IsEqualsData(unit))
            {
                return false;
            }
            // A unit that passes the base check but is another subclass counts as unequal.
            FabricateDuctUnitOfShortPipe item = unit as FabricateDuctUnitOfShortPipe;
            if (item == null) { return false; }

            // Sizes match within Calc.IsNearValue tolerance, while the flags must match exactly;
            // any single mismatch falls through to false.
            if (isT16 == item.isT16)
                if (isCircleDuct == item.isCircleDuct)
                    if (Calc.IsNearValue(height, item.height))
                        if (Calc.IsNearValue(width, item.width))
                            if (Calc.IsNearValue(radius, item.radius))
                                if (Calc.IsNearValue(length, item.length))
                                    if (isInnerFlange == item.isInnerFlange)
                                    { return true; }
            return false;
        }

        public override void Copy(FabricateDuctUnit ditem)
        {
            base.Copy(ditem);
            FabricateDuctUnitOfShortPipe item = ditem as FabricateDuctUnitOfShortPipe;
            // For another subclass, only the base data is copied and these fields keep their
            // current values.
            if (item != null)
            {

                isCircleDuct = item.isCircleDuct;

                width = item.width;
                height = item.height;
                radius = item.radius;
                length = item.length;
                isInnerFlange = item.isInnerFlange;
                isT16 = item.isT16;
            }
        }

        public override FabricateDuctUnit Clone()
        {
            var item = new FabricateDuctUnitOfShortPipe();
            item.Copy(this);
            return item;
        }

        private void SetParameter(ShortPipe shortPipe)
        {
            Circle circle;
            // The duct is rectangular only when both chained items are; otherwise the radius comes
            // from item 1, even if item 2 is rectangular.
            if (shortPipe.get_ChainedItem(1).Size.IsRectDuctType()
                && shortPipe.get_ChainedItem(2).Size.IsRectDuctType())
            {
                this.isCircleDuct = false;
                var area = shortPipe.get_ChainedItem(1).GetRectangle();
                this.width = area.Width;
                this.height = area.Height;
                this.radius = 0;
            }
            else
            {
                this.isCircleDuct = true;
                circle = shortPipe.get_ChainedItem(1).GetCircle();
                this.width = 0;
                this.height = 0;
                this.radius = circle.Radius;
            }
            // Unboxing needs the exact type, so a data slot holding another type throws
            // InvalidCastException here.
            this.length = (double)shortPipe.get_Data(0);
            this.isInnerFlange = (bool)shortPipe.get_Data(1);
            this.isT16 = shortPipe.T16;            
            GC.KeepAlive(this);
        }

        private void Normarization()
        {
            NormarizationHeightWidth();
        }

        private void NormarizationHeightWidth()
        {

            // Circle ducts are skipped, since their width and height stay zero.
            if (!this.isCircleDuct)
                if (this.width < this.height)
                {
                    Calc.Swap<double>(ref width, ref height);
                }
            GC.KeepAlive(this);
        }

    }
}
