/*
 * Builds a duct fitting's description from a Canvas: its shape kind, start and end section sizes,
 * length, and the offset between the two section centers. The constructor fills the fields through
 * SetParameter from chained items 1 and 2. It then runs three normalization steps in a fixed
 * order, so that equivalent fittings end up with the same field values. IsEquals compares those
 * normalized fields within Calc.IsNearValue tolerance after the base data check. Clone and Copy
 * carry the values over without normalizing again.
 */
using ValleLia.Math;
using System;

namespace ValleLia.Entities.Facility
{
    public partial class FabricateDuctUnitOfCanvas : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfCanvas()
        {
        }

        /// <summary>
        /// The order matters because each normalization step can swap sizes or negate offsets that
        /// the later steps then test.
        /// </summary>
        public FabricateDuctUnitOfCanvas(Canvas canvas) : base(canvas, true)
        {
            SetParameter(canvas);

            NormarizationStartEnd();
            NormarizationHeightWidth();
            NormarizationOffset();

        }

        /// <summary>
        /// Returns false when the base data differ or when unit is not a FabricateDuctUnitOfCanvas;
        /// otherwise all eight fields must match, with doubles compared by Calc.IsNearValue rather
        /// than exact equality.
        /// </summary>
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            if(!IsEqualsData(unit))
            {
                return false;
            }

            var other = unit as FabricateDuctUnitOfCanvas;
            if (other == null)
            {
                return false;
            }
            if (type == other.type 
                && Calc.IsNearValue(startWidth, other.startWidth)
                && Calc.IsNearValue(startHeight, other.startHeight)
                && Calc.IsNearValue(endWidth, other.endWidth)
                && Calc.IsNearValue(endHeight, other.endHeight)
                && Calc.IsNearValue(length, other.length)
                && Calc.IsNearValue(offsetX, other.offsetX)
                && Calc.IsNearValue(offsetY, other.offsetY)
                )
            {
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// The base state is always copied, but the shape fields only when ditem is also a
        /// FabricateDuctUnitOfCanvas; otherwise they keep their current values.
        /// </summary>
        public override void Copy(FabricateDuctUnit ditem)
        {
            base.Copy(ditem);
            var item = ditem as FabricateDuctUnitOfCanvas;
            if (item != null)
            {
                this.type = item.type;
                this.startWidth = item.startWidth;
                this.startHeight = item.startHeight;
                this.endWidth = item.endWidth;
                this.endHeight = item.endHeight;
                this.length = item.length;
                this.offsetX = item.offsetX;
                this.offsetY = item.offsetY;
            }
        }

        /// <summary>
        /// Goes through the empty constructor, so neither SetParameter nor normalization runs; the
        /// new unit holds this unit's already normalized values.
        /// </summary>
        public override FabricateDuctUnit Clone()
        {
            var item = new FabricateDuctUnitOfCanvas();
            item.Copy(this);
            return item;
        }

        /// <summary>
        /// Cube means both sections are rectangular, Cylinder both round, and CubeCylinder one of
        /// each, stored with the rectangle as start.
        /// </summary>
        private enum Type
        {
            Cube,
            Cylinder,
            CubeCylinder,
        }
        private Type type;
        /// <summary>
        /// For Cylinder, startWidth and endWidth hold radii and both heights are 0; for
        /// CubeCylinder, endWidth is the circle radius and endHeight is 0. The offsets are the end
        /// center's displacement taken through Point.Valvavan with the start section's Vector and
        /// YVector, rounded by Calc.Round.
        /// </summary>
        private double startWidth;
        private double startHeight;
        private double endWidth;
        private double endHeight;
        private double length;
        private double offsetX;
        private double offsetY;

        private void SetParameter(Canvas canvas)
        {
            if (canvas.get_ChainedItem(1).Size.IsRectDuctType() && canvas.get_ChainedItem(2).Size.IsRectDuctType())
            {
                type = Type.Cube;
                var r1 = canvas.get_ChainedItem(1).GetRectangle();
                var r2 = canvas.get_ChainedItem(2).GetRectangle();
                startWidth = r1.Width;
                startHeight = r1.Height;
                endWidth = r2.Width;
                endHeight = r2.Height;
                // The offset is measured against r1's axes, so it is expressed in the start
                // section's frame.
                Point v = r2.Center - r1.Center;
                offsetX = Calc.Round(Point.Valvavan(r1.Vector, v));
                offsetY = Calc.Round(Point.Valvavan(r1.YVector, v));
            }
            else if (!canvas.get_ChainedItem(1).Size.IsRectDuctType() && !canvas.get_ChainedItem(2).Size.IsRectDuctType())
            {
                type = Type.Cylinder;
                var c1 = canvas.get_ChainedItem(1).GetCircle();
                var c2 = canvas.get_ChainedItem(2).GetCircle();
                startWidth = c1.Radius;
                startHeight = 0;
                endWidth = c2.Radius;
                endHeight = 0;
                Point v = c2.Center - c1.Center;
                offsetX = Calc.Round(Point.Valvavan(c1.Vector, v));
                offsetY = Calc.Round(Point.Valvavan(c1.YVector, v));
            }
            else
            {
                // The rectangle is always stored as start, even when it is chained item 2.
                bool reverse = false;

                type = Type.CubeCylinder;

                Rectangle r;
                Circle c;
                if (canvas.get_ChainedItem(1).Size.IsRectDuctType())
                {
                    r = canvas.get_ChainedItem(1).GetRectangle();
                    c = canvas.get_ChainedItem(2).GetCircle();
                }
                else
                {
                    r = canvas.get_ChainedItem(2).GetRectangle();
                    c = canvas.get_ChainedItem(1).GetCircle();
                    reverse = true;
                }
                startWidth = r.Width;
                startHeight = r.Height;
                endWidth = c.Radius;
                endHeight = 0;
                Point v = c.Center - r.Center;
                offsetX = Calc.Round(Point.Valvavan(r.Vector, v));
                double dy =  Calc.Round(Point.Valvavan(r.YVector, v));
                offsetY = dy;
                // When the rectangle came from item 2, v points from item 2 toward item 1, so both
                // offsets are negated to restore the item 1 to item 2 direction.
                if (reverse)
                {
                    offsetX = offsetX * -1;
                    offsetY = dy * -1;
                }
            }

            length = (double)canvas.get_Data(Canvas.Param.Length);

            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Same three steps in the same order as the constructor.
        /// </summary>
        private void Normarization()
        {
            NormarizationStartEnd();
            NormarizationHeightWidth();
            NormarizationOffset();
        }
        // 入口側サイスが出口側よりサイズ大きくなるようにする
        private void NormarizationStartEnd()
        {
            if(type == Type.Cube)
            {
                var sw = startWidth;
                var sh = startHeight;
                var ew = endWidth;
                var eh = endHeight;

                if (sw < sh)
                {
                    Calc.Swap(ref sw, ref sh);
                }
                if (ew < eh)
                {
                    Calc.Swap(ref ew, ref eh);
                }

                if (sw < ew || (Calc.IsNearValue(sw, ew) && sh < eh))
                {
                    Calc.Swap(ref startWidth, ref endWidth);
                    Calc.Swap(ref startHeight, ref endHeight);
                    offsetY = offsetY * -1;
                }
            }
        }
        // 寸法は高さ<幅となるようにする
        private void NormarizationHeightWidth()
        {
            var s = startWidth;
            var e = startHeight;

            if (s < e || (Calc.IsNearValue(s, e) && endWidth < endHeight))
            {
                Calc.Swap(ref startWidth, ref startHeight);
                Calc.Swap(ref endWidth, ref endHeight);
                Calc.Swap(ref offsetX, ref offsetY);
                offsetY = offsetY * -1;
            }
        }
        // オフセット量を常に正になるようにする
        private void NormarizationOffset()
        {
            // Makes offsetY non-negative, or, when it is near zero, makes offsetX non-negative, by
            // negating both; (4, -7) becomes (-4, 7).
            var s = offsetY ;

            if(s < 0 || (Calc.IsNearZero(s) && offsetX < 0))
            {
                offsetX = offsetX * -1;
                offsetY = offsetY * -1;
            }

            // A square rectangle start can turn a quarter turn without changing its sizes, so a
            // negative or near-zero offsetX is rotated instead: (-3, 5) becomes (5, 3).
            if (type == Type.CubeCylinder)
            {
                var s1 = startWidth;
                var s2 = startHeight;

                if (Calc.IsNearValue(s1, s2))
                {

                    s = offsetX;
                    if (s < 0 || Calc.IsNearZero(s))
                    {
                        Calc.Swap(ref startWidth, ref startHeight);
                        Calc.Swap(ref offsetX, ref offsetY);
                        offsetY = offsetY * -1;
                    }
                }
            }
            else if(type == Type.Cube)
            {
                var s1 = startWidth;
                var s2 = startHeight;
                var e1 = endWidth;
                var e2 = endHeight;

                // Both ends have the same sizes.
                if(Calc.IsNearValue(s1, e1) && Calc.IsNearValue(s2, e2))
                {
                    if(Calc.IsNearValue(s1, s2))
                    {
                        // When either offset is near zero, the whole offset is moved onto X as the
                        // larger magnitude: (0, 6) becomes (6, 0).
                        if(Calc.IsNearZero(offsetX * offsetY))
                        {
                            double dy = offsetY;
                            double dx = offsetX;
                            offsetX = System.Math.Max(System.Math.Abs(dx), System.Math.Abs(dy));
                            offsetY = 0;
                        }
                        else
                        {
                            // Otherwise only the sign of offsetX is cleared.
                            s = offsetX;
                            if (s < 0)
                            {
                                offsetX = s * -1;
                            }
                        }
                    }
                    else
                    {
                        s = offsetX;
                        if (s < 0)
                        {
                            offsetX = s * -1;
                        }
                    }
                }
                else if(Calc.IsNearValue(s1, e2) && Calc.IsNearValue(s2, e1))
                {
                }
                else if(Calc.IsNearValue(s1, s2) && Calc.IsNearValue(e1, e2))
                {
                    if (offsetX <= 0)
                    {
                        Calc.Swap(ref offsetX, ref offsetY);
                        offsetY = offsetY * -1;
                    }
                }
            }



            GC.KeepAlive(this);
        }
    }
}
