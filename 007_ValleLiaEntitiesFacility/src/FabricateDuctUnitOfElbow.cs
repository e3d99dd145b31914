/*
 * Captures an elbow duct joint as a fabrication unit held in a fixed local pose. SetParameter
 * moves the start face to the origin and rotates both faces into a frame built from their normals.
 * It then reads the straights, elbow type, angle, curve radii and guide vane count. The
 * constructor next runs NormarizationStartEnd and NormarizationOffset in that order, which may
 * swap the two ends and flip the pose. IsEquals compares type and vane count exactly and the
 * geometry within tolerance, skipping any radius the elbow type marks with 'L'.
 */
using System;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Databases;

/// <summary>
/// ValleLia.Entities.Facility namespace
/// </summary>
namespace ValleLia.Entities.Facility
{
  /// <summary>
  /// Class for 'elbow'.
  /// </summary>
  public partial class FabricateDuctUnitOfElbow : FabricateDuctUnit
  {
    /// <summary>
    /// An empty unit for Clone, which fills it by Copy.
    /// </summary>
    FabricateDuctUnitOfElbow()
    {
    }

    /// <summary>
    /// Start and end face rectangles in the unit's local frame, each with its straight length; the
    /// normalization steps may swap the two ends.
    /// </summary>
    Rectangle startRect;
    double startStraight;
    Rectangle endRect;
    double endStraight;
    string elbowType;
    double angle;
    double insideCurveRadius;
    double outsideCurveRadius;
    int guideVaneCount;

    /// <summary>
    /// Initializes a new instance of the <see cref="FabricateDuctUnitOfElbow" /> class.
    /// </summary>
    /// <param name="ductJoint"></param>
    public FabricateDuctUnitOfElbow(DuctJoint ductJoint) : base(ductJoint, true)
    {
      // Order matters: both normalization steps work on rectangles that SetParameter has already
      // placed in the local frame.
      SetParameter(ductJoint);
      NormarizationStartEnd();
      NormarizationOffset();
    }

    /// <summary>
    /// Determines whether [is equals] [the specified unit].
    /// </summary>
    /// <param name="unit">The unit.</param>
    /// <returns>
    ///   <c>true</c> if [is equals] [the specified unit]; otherwise, <c>false</c>.
    /// </returns>
    public override bool IsEquals(FabricateDuctUnit unit)
    {
      // The base data comparison runs first, and then the unit must also be an elbow.
      bool result = this.IsEqualsData(unit);

      if (!result)
      {
        return false;
      }

      FabricateDuctUnitOfElbow other = unit as FabricateDuctUnitOfElbow;

      if (other == null)
      {
        return false;
      }

      // Type string and vane count must match exactly, without tolerance.
      if (elbowType != other.elbowType)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (guideVaneCount != other.guideVaneCount)
      {
        return false;
      }

      // Face centers and sizes are compared in the normalized local pose, not in model
      // coordinates.
      if (this.startRect.Center.IsNear(other.startRect.Center) && this.endRect.Center.IsNear(other.endRect.Center) && this.startRect.IsEqualSize(other.startRect) && this.endRect.IsEqualSize(other.endRect))
      {
        if (!Calc.IsNearValue(this.angle, other.angle))
        {
          GC.KeepAlive(this);
          return false;
        }

        // The first and second characters of elbowType gate the inside and outside radius checks;
        // an 'L' in that position skips that radius.
        if (this.elbowType[0] != 'L' && !Calc.IsNearValue(this.insideCurveRadius, other.insideCurveRadius))
        {
          GC.KeepAlive(this);
          return false;
        }

        if (this.elbowType[1] != 'L' && !Calc.IsNearValue(this.outsideCurveRadius, other.outsideCurveRadius))
        {
          GC.KeepAlive(this);
          return false;
        }

        return true;
      }

      GC.KeepAlive(this);
      return false;
    }

    /// <summary>
    /// Copies the specified ditem.
    /// </summary>
    /// <param name="ditem">The ditem.</param>
    public override void Copy(FabricateDuctUnit ditem)
    {
      base.Copy(ditem);
      FabricateDuctUnitOfElbow src = ditem as FabricateDuctUnitOfElbow;

      if (src != null)
      {
        // Filled only when ditem is an elbow unit; base state is copied either way.
        this.startRect = src.startRect;
        this.startStraight = src.startStraight;
        this.endRect = src.endRect;
        this.endStraight = src.endStraight;
        this.elbowType = src.elbowType;
        this.angle = src.angle;
        this.insideCurveRadius = src.insideCurveRadius;
        this.outsideCurveRadius = src.outsideCurveRadius;
        this.guideVaneCount = src.guideVaneCount;
      }
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns></returns>
    public override FabricateDuctUnit Clone()
    {
      // The empty constructor skips SetParameter and normalization; Copy brings over the already
      // normalized values.
      FabricateDuctUnitOfElbow unit = new FabricateDuctUnitOfElbow();
      unit.Copy(this);
      return unit;
    }

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="ductJoint">The duct joint.</param>
    void SetParameter(DuctJoint ductJoint)
    {
      Rectangle sr = ductJoint.get_ChainedItem(1).GetRectangle();
      this.startRect = sr;
      Rectangle er = ductJoint.get_ChainedItem(2).GetRectangle();
      this.endRect = er;
      this.startStraight = (double)ductJoint.get_Data(7);
      this.endStraight = (double)ductJoint.get_Data(8);
      // Moves the start center to the origin. Both faces are then rotated by a matrix built from
      // the unit cross of the two reversed normals and the reversed start normal.
      Point offset = -this.startRect.Center;
      this.startRect += offset;
      this.endRect += offset;
      Point sNorm = -this.startRect.Normal;
      Point eNorm = -this.endRect.Normal;
      Point crossRes = Point.Cross(sNorm, eNorm);
      Matrix mat = Matrix.ToPlane(crossRes.UnitVector(), sNorm);
      this.startRect *= mat;
      this.endRect *= mat;
      this.elbowType = (string)ductJoint.get_Data(0);
      Point vectorNorm = -this.startRect.Normal;
      this.angle = this.endRect.Normal.Angle(vectorNorm);
      this.insideCurveRadius = StringConvert.ToDouble(((DbEntity)ductJoint).GetParameter("CurveRadiusOfInsideAdjust"));
      this.outsideCurveRadius = StringConvert.ToDouble(((DbEntity)ductJoint).GetParameter("CurveRadiusOfOutsideAdjust"));
      this.guideVaneCount = (int)ductJoint.get_Data(4);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Normarizations this instance.
    /// </summary>
    void Normarization()
    {
      // Runs the same two steps in the same order as the constructor.
      this.NormarizationStartEnd();

      this.NormarizationOffset();
    }

    /// <summary>
    /// Normarizations the start end.
    /// </summary>
    void NormarizationStartEnd()
    {
      bool widthCheck;

      // The first differing value among width, height and straight decides the swap, so the start
      // becomes the larger side. A start width of 300 against an end of 400 swaps; if all three
      // are equal, the unit stays as is.
      if (!Calc.IsNearValue(this.startRect.Width, this.endRect.Width))
      {
        widthCheck = this.startRect.Width < this.endRect.Width ? true : false;
      }
      else if (!Calc.IsNearValue(this.startRect.Height, this.endRect.Height))
      {
        widthCheck = this.startRect.Height < this.endRect.Height ? true : false;
      }
      else if (!Calc.IsNearValue(this.startStraight, this.endStraight))
      {
        widthCheck = this.startStraight < this.endStraight ? true : false;
      }
      else
      {
        GC.KeepAlive(this);
        return;
      }

      if (widthCheck)
      {
        Calc.Swap(ref this.startRect, ref this.endRect);

        Calc.Swap(ref this.startStraight, ref this.endStraight);

        // After a swap, the new start face is realigned with Matrix.ToPlane using ZVector and its
        // reversed normal, then moved to the origin again.
        Point sNorm = -this.startRect.Normal;
        Matrix mat = Matrix.ToPlane(Point.ZVector, sNorm);
        this.startRect *= mat;
        this.endRect *= mat;
        Point trans = -this.startRect.Center;
        this.startRect += trans;
        this.endRect += trans;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Normarizations the offset.
    /// </summary>
    void NormarizationOffset()
    {
      // If the end center lies below Y = 0, both rectangles get the same Matrix.RotationX(180),
      // which keeps their relative placement.
      if (this.endRect.Center.Y < 0.0)
      {
        Matrix mat = Matrix.RotationX(180);
        this.startRect *= mat;
        this.endRect *= mat;
      }

      GC.KeepAlive(this);
    }
  }
}
