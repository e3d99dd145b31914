using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
	public partial class APillar
	{
		/// <summary>
		/// Builds the box-steel section of a pillar leaning along its width, as the H-steel one
		/// does (APillar.ShapePrimitives.cs): the section is Height by Width projected by cos theta, the lower
		/// end cut by theta and the upper end by theta plus the pillar's cut angle unless
		/// noCutFlag suppresses it. The width lean cuts across the Top/Bottom sides of the box,
		/// where the H-steel takes its LeftBottom/RightBottom cuts.
		/// </summary>
		protected void GetPrimitives_OType_OffsetOfWidth(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, Point clipBasePoint, Line clipDispLine, Point primNormal, Point primVector, double length, double clipDepth, double clipOffsetOfWidth, double theta, bool noCutFlag)
		{
			SteelOfOType steel = this.CreateOTypeSteel(primNormal, primVector);
			Point point = this.Normal * clipDepth / 2.0;
			Point point2 = this.YVector * this.Height / 2.0;
			Point second = this.Vector * clipOffsetOfWidth / 2.0;
			steel.BasePoint = clipBasePoint + second + point2 + point;
			steel.SizeA = this.Height;
			steel.SizeB = System.Math.Cos(theta) * this.Width;
			steel.Depth = System.Math.Abs(System.Math.Sin(theta)) * this.Width + length;
			this.SetOTypeCuts(steel, clipLineResult, theta, noCutFlag, SteelOfOType.CutTypeFlag.Bottom, SteelOfOType.CutTypeFlag.Top);
			prims.Add(steel);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds the box-steel section of a pillar leaning along its height, as the H-steel one
		/// does: the section is Height projected by cos theta by Width, and the lean cuts across
		/// the Upper/Lower sides of the box, where the H-steel takes its LeftTop/RightTop cuts.
		/// </summary>
		protected void GetPrimitives_OType_OffsetOfHeight(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, Point clipBasePoint, Line clipDispLine, Point primNormal, Point primVector, double length, double clipDepth, double clipOffsetOfHeight, double theta, bool noCutFlag)
		{
			SteelOfOType steel = this.CreateOTypeSteel(primNormal, this.Vector);
			double height = System.Math.Cos(theta) * this.Height;
			Point point = this.Normal * (clipDepth - System.Math.Sin(theta) * height) / 2.0;
			Point point2 = this.YVector * (System.Math.Cos(theta) * height + clipOffsetOfHeight) / 2.0;
			steel.BasePoint = clipBasePoint + point2 + point;
			steel.SizeA = height;
			steel.SizeB = this.Width;
			steel.Depth = System.Math.Abs(System.Math.Sin(theta)) * this.Height + length;
			this.SetOTypeCuts(steel, clipLineResult, theta, noCutFlag, SteelOfOType.CutTypeFlag.Upper, SteelOfOType.CutTypeFlag.Lower);
			prims.Add(steel);
			GC.KeepAlive(this);
		}

		private SteelOfOType CreateOTypeSteel(Point primNormal, Point primVector)
		{
			SteelOfOType steel = new SteelOfOType();
			steel.Vector = primVector;
			steel.Normal = primNormal;
			steel.Thickness = this.Thickness;
			steel.PenColor = this.PenColor;
			steel.PenPattern = this.PenPattern;
			steel.PenWidth = this.PenWidth;
			steel.HatchStyle = this.HatchStyle;
			steel.HatchPitch = this.HatchPitch;
			steel.HatchWidth = this.HatchWidth;
			((Primitive)steel).Paint = this.Paint;
			steel.CGColor = this.CGColor;
			steel.HaveBrokenLine = this.HaveBrokenLine;
			return steel;
		}

		/// <summary>
		/// The lower end is cut by theta, to the side named negative for a negative angle and
		/// positive otherwise; the upper end by theta plus the pillar's cut angle to the opposite
		/// side, so both ends slant the same way. When the clip moved the upper end, the pillar's
		/// own cut is not visible and the upper end takes the lower end's angle.
		/// </summary>
		private void SetOTypeCuts(SteelOfOType steel, ViewportClipBox.ClipLineResult clipLineResult, double theta, bool noCutFlag, SteelOfOType.CutTypeFlag negative, SteelOfOType.CutTypeFlag positive)
		{
			double lower = Angle.ToDegree(theta);
			double upper = noCutFlag ? lower : this.CutAngle + lower;
			if (lower == 0.0)
			{
				steel.CutTypeOfLower = SteelOfOType.CutTypeFlag.None;
			}
			else
			{
				steel.CutAngleOfLower = System.Math.Abs(lower);
				steel.CutTypeOfLower = lower < 0.0 ? negative : positive;
			}
			if (upper != 0.0 && this.CutAngle != 0.0 && clipLineResult.IsChangeE())
			{
				upper = lower;
			}
			if (upper == 0.0)
			{
				steel.CutTypeOfUpper = SteelOfOType.CutTypeFlag.None;
			}
			else
			{
				steel.CutAngleOfUpper = System.Math.Abs(upper);
				steel.CutTypeOfUpper = upper < 0.0 ? positive : negative;
			}
		}
	}
}
