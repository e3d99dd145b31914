/*
 * Builds a fabrication duct unit from a damper by reading its end shape and its data values, and
 * lets such units be compared and duplicated. The public constructor runs the base setup and then
 * SetParameter, which fills every field. Clone makes an empty unit through the private constructor
 * and fills it with Copy. IsEquals applies the base data check first and then compares the shape
 * and the damper fields.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Entities.Facility
{
    public partial class FabricateDuctUnitOfDamper : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfDamper()
        {
        }

        /// <summary>
        /// Picks which size fields matter: a rectangle keeps radius at 0, and a circle keeps width
        /// and height at 0.
        /// </summary>
        private Type type;

        private string code;
        private string usercode;
        private string name;
        private string displayType;
        private double length;
        private string lines;
        private bool note;
        private double notesize;
        private short notecolor;
        private double width;
        private double height;
        private double radius;

        private enum Type
        {
            Rectangle = 0,  // 定型矩形
            Circle          // 定型円形
        }

        public FabricateDuctUnitOfDamper(Damper damper) : base(damper, true)
        {
            this.SetParameter(damper);
        }

        public override bool IsEquals(FabricateDuctUnit unit)
        {
            // The base comparison runs first, so a unit whose shared data differs is unequal
            // before any damper field is looked at.
            if (!this.IsEqualsData(unit))
            {
                return false;
            }

            var item = unit as FabricateDuctUnitOfDamper;

            // A unit of any other subclass is never equal to a damper unit.
            if (item == null)
            {
                return false;
            }

            // Sizes and length use Calc.IsNearValue, while strings must match exactly; code, lines
            // and the note fields take no part in equality.
            if (this.type == item.type && 
                Calc.IsNearValue(this.width, item.width) && Calc.IsNearValue(this.height, item.height) && Calc.IsNearValue(this.radius, item.radius) &&
                this.usercode == item.usercode && this.name == item.name && this.displayType == item.displayType && Calc.IsNearValue(this.length, item.length))
            {
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        public override void Copy(FabricateDuctUnit ditem)
        {
            // Base fields are copied first; if ditem is not a damper unit, only they change and
            // the damper fields keep their old values.
            base.Copy(ditem);

            var item = ditem as FabricateDuctUnitOfDamper;

            if (item != null)
            {
                this.type = item.type;
                this.width = item.width;
                this.height = item.height;
                this.radius = item.radius;
                this.code = item.code;
                this.usercode = item.usercode;
                this.name = item.name;
                this.displayType = item.displayType;
                this.length = item.length;
                this.lines = item.lines;
                this.note = item.note;
                this.notesize = item.notesize;
                this.notecolor = item.notecolor;
            }
        }

        public override FabricateDuctUnit Clone()
        {
            // Copy fills every damper field, so the empty constructor needs no setup of its own.
            var unit = new FabricateDuctUnitOfDamper();
            unit.Copy(this);

            return unit;
        }

        private void SetParameter(Damper damper)
        {
            // A rectangle needs both chained items 1 and 2 to be rectangular; any other mix is
            // treated as a circle.
            if (damper.get_ChainedItem(1).Size.IsRectDuctType() && damper.get_ChainedItem(2).Size.IsRectDuctType())
            {
                this.type = Type.Rectangle;
                var rect = damper.get_ChainedItem(1).GetRectangle();

                this.width = rect.Width;
                this.height = rect.Height;
                this.radius = 0.0;
                var v1 = rect.YVector;
                var v2 = damper.YVector;
                // When the damper's Y vector is vertical to the rectangle's, width and height are
                // swapped, so a 400 by 200 rectangle is stored as width 200 and height 400.
                if (v2.IsVertical(v1))
                {
                    Calc.Swap(ref this.width, ref this.height);
                }
            }
            else
            {
                this.type = Type.Circle;
                // The circle's radius is read from chained item 1 alone.
                var cir = damper.get_ChainedItem(1).GetCircle();

                this.width = 0.0;
                this.height = 0.0;
                this.radius = cir.Radius;
            }

            this.code = Convert.ToString(damper.get_Data(DamperDataType.Code));
            this.usercode = Convert.ToString(damper.get_Data(DamperDataType.UserCode));
            this.name = Convert.ToString(damper.get_Data(DamperDataType.Name));
            this.displayType = Convert.ToString(damper.get_Data(DamperDataType.DisplayType));
            this.length = (double)damper.get_Data(DamperDataType.Length);
            this.lines = Convert.ToString(damper.get_Data(DamperDataType.Lines));
            this.note = (bool)damper.get_Data(DamperDataType.Note);
            this.notesize = (double)damper.get_Data(DamperDataType.NoteSize);
            this.notecolor = (short)damper.get_Data(DamperDataType.NoteColor);

            GC.KeepAlive(this);
        }

        private void Normarization()
        {
        }
    }
}
