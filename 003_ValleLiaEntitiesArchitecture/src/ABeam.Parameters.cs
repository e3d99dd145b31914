/*
 * Maps string parameter names onto beam properties so that they can be read and written as text.
 * GetParameter lets the base class answer first, then converts the name with
 * StringConvert.GetParameterName and formats the matching property. Names it does not list go to
 * the on-line point search helper. SetParameter also lets the base class go first, but it matches
 * the raw name and parses the text back with StringConvert or Point.Parse. Many names can only be
 * read (computed heights, corner points, formatted size), and some writes apply only for a given
 * beam shape.
 */
using System;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Drawing;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// ABeam (梁) の図面図形の定義を行うクラスです。
	/// </summary>
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
		IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute,
		IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
	{
		#region パラメータによる図形の変更
		/// <summary>
		/// Returns true when a branch here or in the base class handles the name. A name matched by
		/// no branch is handed to GetParameterOfSerchOnLinePoint, and that method's result becomes
		/// the return value.
		/// </summary>
		public override bool GetParameter(string name, ref string value)
		{
			// The base class is asked first, so a name it handles never reaches the branches
			// below, even if a branch here has the same name.
			if(base.GetParameter(name, ref value))
			{
				return true;
			}

			// Every comparison below uses this converted name. The final fallback receives both
			// the raw name and this converted one.
			var pName = StringConvert.GetParameterName(name);
			if (pName == "Normal")
			{
				value = (Normal).ToString();
			}
			else if (pName == "Vector")
			{
				value = (Vector).ToString();
			}
			else if (pName == "YVector")
			{
				value= (YVector).ToString();
			}
			else if (pName == "PenColor")
			{
				value = (PenColor).ToString();
			}
			else if (pName == "PenWidth")
			{
				value = (PenWidth).ToString();
			}
			else if (pName == "PenPattern")
			{
				value = (PenPattern).ToString();
			}
			else if (pName == "HatchStyleType")
			{
				value = (HatchStyleType).ToString();
			}
			else if (pName == "HatchPitch")
			{
				value = (HatchPitch).ToString();
			}
			else if (pName == "HatchWidth")
			{
				value = (HatchWidth).ToString();
			}
			else if (pName == "Paint")
			{
				value = (Paint).ToString();
			}
			else if (pName == "CGColor")
			{
				value = (CGColor).ToString();
			}
			else if (pName == "BeamNumberCode")
			{
				value = BeamNumberCode;
			}
			else if (pName == "BeamNumberSubCode")
			{
				value = BeamNumberSubCode;
			}
			else if (pName == "BeamType")
			{
				value = (Type).ToString();
			}
			else if (pName == "BeamHTypeSize")
			{
				// When the beam is not HType, value keeps whatever the caller passed in by ref,
				// and the method still returns true.
				if (type == ABeam.BeamType.HType)
				{
					value = (BeamHTypeSize);
				}
			}
			else if (pName == "BreadthOfBeam")
			{
				value = (BreadthOfBeam).ToString();
			}
			else if(pName == "BackOfBeam")
			{
				value = (BackOfBeam).ToString();
			}
			else if (pName == "Length")
			{
				value = (Length).ToString();
			}
			else if (pName == "OffsetOfBack")
			{
				value = (OffsetOfBack).ToString();
			}
			else if (pName == "OffsetOfArc")
			{
				value = (OffsetOfArc).ToString();
			}
			else if (pName == "HaunchStyle1")
			{
				// HaunchStyle1 and HaunchStyle1HType read the same property. The two names differ
				// only in SetParameter, where the beam shape decides which one is applied.
				value = (HaunchStyle1).ToString();
			}
			else if (pName == "HaunchStyle1HType")
			{
				value = (HaunchStyle1).ToString();
			}
			else if (pName == "HaunchLength1")
			{
				value = (HaunchLength1).ToString();
			}
			else if (pName == "HaunchStraightLength1")
			{
				value = (HaunchStraightLength1).ToString();
			}
			else if (pName == "Breadth1")
			{
				value = (Breadth1).ToString();
			}
			else if (pName == "OffsetOfBreadth1")
			{
				value = (OffsetOfBreadth1).ToString();
			}
			else if (pName == "LevelHaunchLength1")
			{
				value = (LevelHaunchLength1).ToString();
			}
			else if (pName == "Back1")
			{
				value = (Back1).ToString();
			}
			else if (pName == "HaunchStyle2")
			{
				value = (HaunchStyle2).ToString();
			}
			else if (pName == "HaunchStyle2HType")
			{
				value = (HaunchStyle2).ToString();
			}
			else if (pName == "HaunchLength2")
			{
				value = (HaunchLength2).ToString();
			}
			else if (pName == "HaunchStraightLength2")
			{
				value = (HaunchStraightLength2).ToString();
			}
			else if (pName == "Breadth2")
			{
				value = (Breadth2).ToString();
			}
			else if (pName == "OffsetOfBreadth2")
			{
				value = (OffsetOfBreadth2).ToString();
			}
			else if (pName == "LevelHaunchLength2")
			{
				value = (LevelHaunchLength2).ToString();
			}
			else if (pName == "Back2")
			{
				value = (Back2).ToString();

			}
			else if (pName == "CutAngle1")
			{
				value = (CutAngle1).ToString();

			}
			else if (pName == "CutAngle2")
			{
				value = (CutAngle2).ToString();
			}
			else if (pName == "WebThickness")
			{
				value = (WebThickness).ToString();

			}
			else if (pName == "FlangeThickness")
			{
				value = (FlangeThickness).ToString();
			}
			else if (pName == "Height")
			{
				// Height and TopHeight both report IntervalFromTop after Calc.RoundEntity. Only
				// TopHeight can be written back.
				value = (Calc.RoundEntity(IntervalFromTop)).ToString();
			}
			else if (pName == "TopHeight")
			{
				value = (Calc.RoundEntity(IntervalFromTop)).ToString();
			}
			else if (pName == "TopHeightUpper")
			{
				value = (Calc.RoundEntity(IntervalFromUpperTop)).ToString();
			}
			else if (pName == "TopHeightLower")
			{
				value = (Calc.RoundEntity(IntervalFromLowerTop)).ToString();
			}
			else if (pName == "BottomHeight")
			{
				value = (Calc.RoundEntity(IntervalFromBottom)).ToString();
			}
			else if (pName == "Height_Meter")
			{
                // The rounded value is scaled by 0.001 after rounding. For example, a rounded
                // IntervalFromTop of 2750 yields "2.75".
                value = (Calc.RoundEntity(IntervalFromTop) * 0.001).ToString();
            }
			else if (pName == "TopHeight_Meter")
			{
				value = (Calc.RoundEntity(IntervalFromTop) * 0.001).ToString();
			}
			else if (pName == "BottomHeight_Meter")
			{
				value = (Calc.RoundEntity(IntervalFromBottom) * 0.001).ToString();
			}
			else if (pName == "BottomHeightOfBeam")
			{
				value = (Calc.RoundEntity(IntervalFromBottom)).ToString();
			}
			else if (pName == "BottomHeightOfBeamUpper")
			{
				value = (Calc.RoundEntity(IntervalFromUpperBottom)).ToString();
			}
			else if (pName == "BottomHeightOfBeamLower")
			{
				value = (Calc.RoundEntity(IntervalFromLowerBottom)).ToString();
			}
			else if (pName == "BottommostHeightOfBeam")
			{
				value = (Calc.RoundEntity(IntervalFromBottommost)).ToString();
			}
			else if (pName == "BottommostHeightOfBeamUpper")
			{
				value = (Calc.RoundEntity(IntervalFromUpperBottommost)).ToString();
			}
			else if (pName == "BottommostHeightOfBeamLower")
			{
				value = (Calc.RoundEntity(IntervalFromLowerBottommost)).ToString();
			}
			else if (pName == "BaseFloorName")
			{
				value = BaseFloorName;
			}
			else if (pName == "BottomHeightResistCover")
			{
				// With a resist cover, the cover thickness is taken off the bottom height. For
				// example, IntervalFromBottom 2500 with thickness 50 gives 2450; without a cover
				// it gives 2500.
				if (IsResistCover == true)
				{
					// ResistCoverThickness is held as an int (see the CoverThickness setter), so
					// it is widened to double before the subtraction.
					double ResistThickness = (double)this.ResistCoverThickness;
					value = (Calc.RoundEntity(IntervalFromBottom - ResistThickness)).ToString();
				}
				else
				{
					value = (Calc.RoundEntity(IntervalFromBottom)).ToString();
				}
			}
			else if (pName == "BottomHeightResistCover_Meter")
			{
				if (IsResistCover == true)
				{
					double ResistThickness = (double) this.ResistCoverThickness;
					// Here the subtraction and the 0.001 scaling happen before Calc.RoundEntity,
					// whereas Height_Meter rounds first and scales afterwards.
					value = (Calc.RoundEntity((IntervalFromBottom - ResistThickness) * 0.001)).ToString();
				}
				else
				{
					value = (Calc.RoundEntity(IntervalFromBottom * 0.001)).ToString();
				}
			}
			else if (pName == "BottomHeightOfBeamUpperResistCover")
			{
				// The thickness falls back to 0.0 when there is no cover, so the result then
				// equals the plain BottomHeightOfBeamUpper value.
				double Thickness;

				if (IsResistCover == true)
				{
					Thickness = (double)this.ResistCoverThickness;
				}
				else
				{
					Thickness = 0.0;
				}
				value = (Calc.RoundEntity(IntervalFromUpperBottom - Thickness)).ToString();
			}
			else if (pName == "BottomHeightOfBeamLowerResistCover")
			{
				// Same rule as the upper variant, applied to IntervalFromLowerBottom.
				double Thickness;

				if (IsResistCover == true)
				{
					Thickness = (double)this.ResistCoverThickness;
				}
				else
				{
					Thickness = 0.0;
				}
				value = (Calc.RoundEntity(IntervalFromLowerBottom - Thickness)).ToString();
			}
			else if (pName == "IsUserInput")
			{
				value = (IsUserInput).ToString();
			}
			else if (pName == "DistanceUnderBeam")
			{
				value = (Calc.RoundEntity(UserInputDistance)).ToString();
			}
			else if (pName == "DistanceUnderBeamAuto")
			{
				// Returns a fixed text label rather than a computed distance.
				value = ("(図面に依存)");
			}
			else if (pName == "SearchFloorName")
			{
				value = SearchFloorName;
			}
			else if (pName == "HaveBrokenLine")
			{
				value = (HaveBrokenLine).ToString();
			}

			else if (pName == "ResistCover")
			{
				value = (IsResistCover).ToString();
			}
			else if (pName == "CoverShape")
			{
				value = (ResistCoverShape).ToString();
			}
			else if (pName == "CoverThickness")
			{
				value = (ResistCoverThickness).ToString();
			}
			else if (pName == "NonShowCover")
			{
				// The indexer is keyed by CurrentViewportID, so the reported flag belongs to the
				// current viewport only.
				value = (this[CurrentViewportID]).ToString();
			}
			else if (pName == "CoverColor")
			{
				value = (ResistCoverColor).ToString();
			}
			else if (pName == "CoverWidth")
			{
				value = (ResistCoverWidth).ToString();
			}
			else if (pName == "CoverPattern")
			{
				value = (ResistCoverPattern).ToString();
			}
			else if (pName == "CoverHatchStyleType")
			{
				value = (ResistCoverHatchStyleType).ToString();
			}
			else if (pName == "CoverHatchPitch")
			{
				value = (ResistCoverHatchPitch).ToString();
			}
			else if (pName == "CoverHatchWidth")
			{
				value = (ResistCoverHatchWidth).ToString();
			}
			else if (pName == "CoverPaint")
			{
				value = (ResistCoverPaint).ToString();
			}
			else if (pName == "BasePoint")
			{
				value = (BasePoint).ToString();
			}
			else if (pName == "StartPoint")
			{
				value = (StartPoint).ToString();
			}
			else if (pName == "EndPoint")
			{
				value = (EndPoint).ToString();
			}
			else if (pName == "OldFormatedSize")
			{
				// OldFormatedSize, FormatedSize and PartsItemName all return the same FormatedSize
				// string.
				value = FormatedSize;
			}
			else if (pName == "FormatedSize")
			{
				value = FormatedSize;
			}
			else if (pName == "PartsItemName")
			{
				value = (FormatedSize);
			}
			else if (pName == "CenterPointOfLower")
			{
				// The corner and bend points below are read-only through this interface:
				// SetParameter has no branch for them, so writing one returns false.
				value = (CenterPointOfLower).ToString();
			}
			else if (pName == "LeftPointOfLower")
			{
				value = (LeftPointOfLower).ToString();
			}
			else if (pName == "RightPointOfLower")
			{
				value = (RightPointOfLower).ToString();
			}
			else if (pName == "TopPointOfLower")
			{
				value = (TopPointOfLower).ToString();
			}
			else if (pName == "BottomPointOfLower")
			{
				value = (BottomPointOfLower).ToString();
			}
			else if (pName == "LeftTopPointOfLower")
			{
				value = (LeftTopPointOfLower).ToString();
			}
			else if (pName == "LeftBottomPointOfLower")
			{
				value = (LeftBottomPointOfLower).ToString();
			}
			else if (pName == "RightTopPointOfLower")
			{
				value = (RightTopPointOfLower).ToString();
			}
			else if (pName == "RightBottomPointOfLower")
			{
				value = (RightBottomPointOfLower).ToString();
			}
			else if (pName == "CenterPointOfUpper")
			{
				value = (CenterPointOfUpper).ToString();
			}
			else if (pName == "LeftPointOfUpper")
			{
				value = (LeftPointOfUpper).ToString();
			}
			else if (pName == "RightPointOfUpper")
			{
				value = (RightPointOfUpper).ToString();
			}
			else if (pName == "TopPointOfUpper")
			{
				value = (TopPointOfUpper).ToString();
			}
			else if (pName == "BottomPointOfUpper")
			{
				value = (BottomPointOfUpper).ToString();
			}
			else if (pName == "LeftTopPointOfUpper")
			{
				value = (LeftTopPointOfUpper).ToString();
			}
			else if (pName == "LeftBottomPointOfUpper")
			{
				value = (LeftBottomPointOfUpper).ToString();
			}
			else if (pName == "RightTopPointOfUpper")
			{
				value = (RightTopPointOfUpper).ToString();
			}
			else if (pName == "RightBottomPointOfUpper")
			{
				value = (RightBottomPointOfUpper).ToString();
			}
			else if (pName == "LeftTopPointOfBend")
			{
				value = (LeftTopPointOfBend).ToString();
			}
			else if (pName == "LeftBottomPointOfBend")
			{
				value = (LeftBottomPointOfBend).ToString();
			}
			else if (pName == "RightTopPointOfBend")
			{
				value = (RightTopPointOfBend).ToString();
			}
			else if (pName == "RightBottomPointOfBend")
			{
				value = (RightBottomPointOfBend).ToString();
			}
			else if (pName == "CoverRightTopPointOfUpper")
			{
				// The eight Cover corner names are resolved by GetParameterOfSerchMeshPoint, which
				// receives the converted name.
				value = GetParameterOfSerchMeshPoint(pName);
			}
			else if (pName == "CoverRightTopPointOfLower")
			{
				value = GetParameterOfSerchMeshPoint(pName);
			}
			else if (pName == "CoverRightBottomPointOfLower")
			{
				value = GetParameterOfSerchMeshPoint(pName);
			}
			else if (pName == "CoverRightBottomPointOfUpper")
			{
				value = GetParameterOfSerchMeshPoint(pName);
			}
			else if (pName == "CoverLeftTopPointOfUpper")
			{
				value = GetParameterOfSerchMeshPoint(pName);
			}
			else if (pName == "CoverLeftTopPointOfLower")
			{
				value = GetParameterOfSerchMeshPoint(pName);
			}
			else if (pName == "CoverLeftBottomPointOfLower")
			{
				value = GetParameterOfSerchMeshPoint(pName);
			}
			else if (pName == "CoverLeftBottomPointOfUpper")
			{
				value = GetParameterOfSerchMeshPoint(pName);
			}
			else
			{
				// Any other name falls through to the on-line point search. Its bool result, not a
				// fixed true, decides whether the name was recognised.
				return GetParameterOfSerchOnLinePoint(name, pName, ref value);
			}
			// Every matched branch above ends here, including the non-HType BeamHTypeSize case,
			// where value was left untouched.
			return true;
		}

		/// <summary>
		/// Returns true when the name was applied here or by the base class, and false for any name
		/// not listed. Read-only names such as Height, YVector, the *_Meter heights and the corner
		/// points land in the false branch.
		/// </summary>
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
			{
				return true;
			}
			// The raw name is compared, not the StringConvert.GetParameterName result used in
			// GetParameter. A name that GetParameter accepts only after that conversion is
			// therefore not matched here.
			if (name == "Normal")
			{
				// Normal and Vector are parsed with Point.Parse. YVector can be read but has no
				// setter branch.
				Normal = Point.Parse(value);
			}
			else if (name == "Vector")
			{
				Vector = Point.Parse(value);
			}
			else if (name == "PenColor")
			{
				// Pen, pattern, hatch style and hatch width values are parsed as Int16, while
				// HatchPitch is parsed as Single.
				PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				HatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				HatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				HatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				// CGColor is parsed as UInt32, unlike the Int16 pen colour.
				CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "BeamNumberCode")
			{
				BeamNumberCode = value;
			}
			else if (name == "BeamNumberSubCode")
			{
				BeamNumberSubCode = value;
			}
			else if (name == "BeamType")
			{
				// Type is assigned before IsShapeHType is checked, so the check sees the new
				// shape. When that shape is not H-type, the cover linkage is removed.
				Type = StringConvert.ToEnum<BeamType>(value);
				if(IsShapeHType() == false)
				{
					ResistCoverDeleteLinkageItem();
				}
			}
			else if (name == "BeamHTypeSize")
			{
				// BeamHTypeSize is ignored unless the current type is HType. When both values are
				// applied in sequence, BeamType must be set to HType first, or the size is dropped
				// while true is still returned.
				if(type == ABeam.BeamType.HType)
				{
					BeamHTypeSize = value;
				}
			}
			else if (name == "BreadthOfBeam")
			{
				BreadthOfBeam = StringConvert.ToDouble(value);
			}
			else if (name == "BackOfBeam")
			{
				BackOfBeam = StringConvert.ToDouble(value);
			}
			else if (name == "Length")
			{
				Length = StringConvert.ToDouble(value);
			}
			else if (name == "OffsetOfBack")
			{
				OffsetOfBack = StringConvert.ToDouble(value);
			}
			else if (name == "OffsetOfArc")
			{
				OffsetOfArc = StringConvert.ToDouble(value);
			}
			else if (name == "HaunchStyle1")
			{
				// H形鋼以外の場合のみ設定
				if(IsShapeHType() == false)
				{
					// HaunchStyle1 is written only for non-H shapes and HaunchStyle1HType only for
					// H shapes. Both target the same property, so for any given shape one of the
					// two names is ignored yet still returns true.
					HaunchStyle1 = StringConvert.ToEnum<HaunchStyle>(value);
				}
			}
			else if (name == "HaunchStyle1HType")
			{
                // 変更された値を入れる
                if (IsShapeHType() == true)
				{
					HaunchStyle1 = StringConvert.ToEnum<HaunchStyle>(value);
				}
			}
			else if (name == "HaunchLength1")
			{
				HaunchLength1 = StringConvert.ToDouble(value);
			}
			else if (name == "HaunchStraightLength1")
			{
				HaunchStraightLength1 = StringConvert.ToDouble(value);
			}
			else if (name == "Breadth1")
			{
				Breadth1 = StringConvert.ToDouble(value);
			}
			else if (name == "OffsetOfBreadth1")
			{
				OffsetOfBreadth1 = StringConvert.ToDouble(value);
			}
			else if (name == "LevelHaunchLength1")
			{
				LevelHaunchLength1 = StringConvert.ToDouble(value);
			}
			else if (name == "Back1")
			{
				Back1 = StringConvert.ToDouble(value);
			}
			else if (name == "HaunchStyle2")
			{
                // H形鋼以外の場合のみ設定
                if (IsShapeHType() == false)
				{
					// Same shape split as HaunchStyle1, for the second end: this name applies only
					// when the shape is not H-type.
					HaunchStyle2 = StringConvert.ToEnum<HaunchStyle>(value);
				}
			}
			else if (name == "HaunchStyle2HType")
			{
                // 変更された値を入れる
                if (IsShapeHType() == true)
				{
					// For H shapes only, this name writes the same HaunchStyle2 property that the
					// name above writes for other shapes.
					HaunchStyle2 = StringConvert.ToEnum<HaunchStyle>(value);
				}
			}
			else if (name == "HaunchLength2")
			{
				HaunchLength2 = StringConvert.ToDouble(value);
			}
			else if (name == "HaunchStraightLength2")
			{
				HaunchStraightLength2 = StringConvert.ToDouble(value);
			}
			else if (name == "Breadth2")
			{
				Breadth2 = StringConvert.ToDouble(value);
			}
			else if (name == "OffsetOfBreadth2")
			{
				OffsetOfBreadth2 = StringConvert.ToDouble(value);
			}
			else if (name == "LevelHaunchLength2")
			{
				LevelHaunchLength2 = StringConvert.ToDouble(value);
			}
			else if (name == "Back2")
			{
				Back2 = StringConvert.ToDouble(value);
			}
			else if (name == "CutAngle1")
			{
				CutAngle1 = StringConvert.ToDouble(value);
			}
			else if (name == "CutAngle2")
			{
				CutAngle2 = StringConvert.ToDouble(value);
			}
			else if (name == "WebThickness")
			{
				WebThickness = StringConvert.ToDouble(value);
			}
			else if (name == "FlangeThickness")
			{
				FlangeThickness = StringConvert.ToDouble(value);
			}
			else if (name == "TopHeight")
			{
				// Only TopHeight writes IntervalFromTop. Height and the Upper/Lower top heights
				// have no setter branch and return false.
				IntervalFromTop = StringConvert.ToDouble(value);
			}
			else if (name == "BottomHeightOfBeam")
			{
				// BottomHeightOfBeam writes IntervalFromBottom. BottomHeight, which reads the same
				// value in GetParameter, is not matched here.
				IntervalFromBottom = StringConvert.ToDouble(value);
			}
			else if (name == "BottommostHeightOfBeam")
			{
				IntervalFromBottommost = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName")
			{
				BaseFloorName = value;
			}
			else if (name == "SearchFloorName")
			{
				SearchFloorName = value;
			}
			else if (name == "IsUserInput")
			{
				IsUserInput = StringConvert.ToBoolean(value);
			}
			else if (name == "DistanceUnderBeam")
			{
				UserInputDistance = StringConvert.ToDouble(value);
				if (string.IsNullOrEmpty(value))
				{
					IsUserInput = false;
				}
			}
			else if (name == "HaveBrokenLine")
			{
				HaveBrokenLine = StringConvert.ToBoolean(value);
			}

			else if (name == "ResistCover")
			{
				// Only the cover flag is set here. Cover thickness, shape and pen settings are
				// written through their own names.
				IsResistCover = StringConvert.ToBoolean(value);
			}
			else if (name == "CoverShape")
			{
				ResistCoverShape = StringConvert.ToEnum<ResistCoverSetting.Shape>(value);
			}
			else if (name == "CoverThickness")
			{
				double val;
				val = StringConvert.ToDouble(value);
				// The thickness is parsed as a double, rounded to zero decimals, then cast to int.
				// For example, "25.6" is stored as 26.
				ResistCoverThickness = (int)Calc.Round(val, 0);
			}
			else if (name == "NonShowCover")
			{
				// Writes the flag for the current viewport only. Other viewport entries of the
				// indexer are left unchanged.
				this[CurrentViewportID] = StringConvert.ToBoolean(value);
			}
			else if (name == "CoverColor")
			{
				ResistCoverColor = StringConvert.ToInt16(value);
			}
			else if (name == "CoverWidth")
			{
				ResistCoverWidth = StringConvert.ToInt16(value);
			}
			else if (name == "CoverPattern")
			{
				ResistCoverPattern = StringConvert.ToInt16(value);
			}
			else if (name == "CoverHatchStyleType")
			{
				ResistCoverHatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "CoverHatchPitch")
			{
				// As with HatchPitch, the cover hatch pitch is parsed as Single, while the other
				// cover pen values are Int16.
				ResistCoverHatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "CoverHatchWidth")
			{
				ResistCoverHatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "CoverPaint")
			{
				// The cover paint value is parsed into PaintFlags, the same enum used for the
				// beam's own Paint.
				ResistCoverPaint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "BasePoint")
			{
				// BasePoint can be written. StartPoint and EndPoint, which GetParameter reports,
				// have no setter branch here.
				BasePoint = Point.Parse(value);
			}
			else
			{
				// GC.KeepAlive keeps this instance reachable up to this point and has no other
				// effect on the result. The method then reports the name as unhandled.
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		#endregion
	}
}
