/*
 * Duplicates an ellipse-arc offset figure: Clone builds a new instance from this figure's entity
 * type, arc and closed flag, then calls Copy to bring over the base state and the arc.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using System;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    public partial class Offset : Command
    {
        // clone ellipse-arc
        public partial class TieEllipseArc : TieFigure
        {
            public override void Copy(TieFigure source)
            {
                base.Copy(source);
                var spiral = source as TieEllipseArc;
                // Only a TieEllipseArc source supplies an arc; any other figure type leaves this
                // arc unchanged after the base copy.
                if (spiral != null) this.ellipseArc = spiral.ellipseArc;
            }
            public override TieFigure Clone()
            {
                var result = new TieEllipseArc(entityType, ellipseArc, closed);
                // Runs after construction so that whatever base.Copy copies also reaches the
                // clone.
                result.Copy(this);
                return result;
            }
        }
    }
}
