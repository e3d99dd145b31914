/*
 * Answers shape-dependent queries for a duct joint by combining its shape predicates. Route
 * reversal and edge-length reversal share the hopper, S-curve and cardboard shapes, and
 * edge-length reversal adds elbows and circle branches.
 */
using System.Collections.Specialized;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Forms.Controls;
using System.Xml.Serialization;
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
	public partial class DuctJoint : DuctParts, ValleLia.Entities.IMeasure, IModifyOnAxis, IDordeNoExport,ISmokeExhaustDiffuser, IIFCExportInsulationThickness
	{
        public override bool IsReverseRouteEntity()
        {
            return (this.IsHopper()
                 || this.IsScurve()
                 || this.IsScurve2()
                 || this.IsCubeCylinderHopper()
                 || this.IsCircleHopper()
                 || this.IsCardboardRectSCurve()
                 || this.IsCardboardRectHopper());
        }

        public override bool IsReverseEdgeLength()
        {
            return (this.IsHopper()
                 || this.IsScurve()
                 || this.IsScurve2()
                 || this.IsCubeCylinderHopper()
                 || this.IsElbow()
                 || this.IsCircleHopper()
                 || this.IsCircleElbow()
                 || this.IsCircleBranch()
                 || this.IsCardboardRectSCurve()
                 || this.IsCardboardRectHopper());
        }

        public override bool IsVerticalSingleDisp()
        {
            // Single vertical display is turned off only when the edge is a flange or woven wire
            // and the center line is shown; any other combination returns true.
            if (IsEdgeFlange() || IsEdgeWovenWire())
            {
                if (IsShowCenterLine())
                    return false;
            }
            return true;
        }

        public override double GetMinimumLength()
        {
            // Both S-curve variants take their minimum from the S-curve calculation, and every
            // other shape reports 0.0.
            if (IsScurve() || IsScurve2())
                return GetScurveMinimumLength();

            return 0.0;
        }

        public override bool CheckParameters(StringCollection errs)
        {
            // No joint-specific checks are added, so validation is entirely the base class's.
            return base.CheckParameters(errs);
        }
    }
}
