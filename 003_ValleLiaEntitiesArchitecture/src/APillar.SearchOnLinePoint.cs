/*
 * Turns a named "on line" request for a pillar into a point written as text. The bool method
 * checks the request name against a fixed list of names and reports whether it is one. It sends
 * each "OnLineCover…" name to GetParameterOfSerchOnLineMeshPoint and every other listed name to
 * the string method, storing the result through the ref argument. The string method reads a number
 * from the bracketed part of name and picks a line from that name and the pillar's Type. It then
 * passes the number to a get_ method or to Line.Lerp over two edge points, and returns the point's
 * ToString().
 */
using System;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System.Runtime.InteropServices;

using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
	public partial class APillar : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle,
		IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
	{
		/// <summary>
		/// Returns the point for prmName as text, or an empty string when no branch matches. Most
		/// names read one number, bracket index 0 of name. Only OnLineRidge reads a second number,
		/// index 1. Every branch returns at once, so the first matching name wins.
		/// </summary>
		private string GetParameterOfSerchOnLinePoint(string name, string prmName)
		{
			// Shared by all branches and reassigned in each one, so it only holds the number
			// parsed for the branch that runs.
			double value;
			// The first thirteen names, up to OnLineCenter, are tested before Type is checked.
			// They therefore resolve for every pillar type, each through its own get_ method on
			// this class.
			if (prmName == "OnLineRightBottom")
			{
				Point p;
				// For each of these names, the parsed number is the only input to the matching
				// get_ method, and the returned Point is sent back as its ToString() text.
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineRightBottomPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineRightTop")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineRightTopPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineLeftTop")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineLeftTopPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineLeftBottom")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineLeftBottomPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineRightOfLower")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineRightOfLowerPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineLeftOfLower")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineLeftOfLowerPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineTopOfLower")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineTopOfLowerPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineBottomOfLower")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineBottomOfLowerPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineRightOfUpper")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineRightOfUpperPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineLeftOfUpper")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineLeftOfUpperPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineTopOfUpper")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineTopOfUpperPoint(value);
				return p.ToString();
			}

			if (prmName == "OnLineBottomOfUpper")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineBottomOfUpperPoint(value);
				return p.ToString();
			}
			// OnLineCenter is the last name that resolves for every type. It uses
			// get_OnLineCenter, whose name has no Point suffix, unlike its neighbours.
			if (prmName == "OnLineCenter")
			{
				Point p;
				value = StringConvert.GetParameterBracketToDouble(name, 0);
				p = get_OnLineCenter(value);
				return p.ToString();
			}

			// The names below resolve only for the matching Type. A name from another type's group
			// falls through every branch here and reaches the empty-string return.
			if (Type == PillarType.Cylinder)
			{
				// OnLineOfLower and OnLineOfUpper exist only for cylinders and take one number,
				// like the shared names above.
				if (prmName == "OnLineOfLower")
				{
					Point p;
					value = StringConvert.GetParameterBracketToDouble(name, 0);
					p = get_OnLineOfLowerPoint(value);
					return p.ToString();
				}
				if (prmName == "OnLineOfUpper")
				{
					Point p;
					value = StringConvert.GetParameterBracketToDouble(name, 0);
					p = get_OnLineOfUpperPoint(value);
					return p.ToString();
				}
				if (prmName == "OnLineRidge")
				{
					Point p;
					double dValue;
					// OnLineRidge is the one name that reads two numbers. Bracket index 0 goes
					// into value and index 1 into dValue, and both go to get_OnLineRidgePoint in
					// that order.
					value = StringConvert.GetParameterBracketToDouble(name, 0);
					dValue = StringConvert.GetParameterBracketToDouble(name, 1);
					p = get_OnLineRidgePoint(value, dValue);
					return p.ToString();
				}
			}
			else if (Type == PillarType.HType)
			{

				// GetPrimitives(null) is called on each request, and only its first primitive is
				// used. If the list is empty, none of the H-type names match and the method
				// returns an empty string.
				var primitives = GetPrimitives(null);
				if (primitives.Count > 0)
				{

					// The lower and upper flange points used below differ by 12: 2→14, 5→17, 8→20
					// and 11→23. The lower web points 24–27 pair with the upper web points 28–31
					// by adding 4. The pairs below follow those offsets.
					var edge = (primitives[0] as SteelOfHType).Edges;

					if (prmName == "OnLineRightOfWebLower")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						// Example: for prmName "OnLineRightOfWebLower" with 0.5 parsed from name,
						// the call is Line.Lerp(edge[26], edge[27], 0.5), and that point's text is
						// returned.
						var p = Line.Lerp(edge[26], edge[27], value);
						return p.ToString();
					}

					if (prmName == "OnLineTopOfLowerIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						// The lower "In" names join flange points within the lower end: 11 with 2
						// and 5 with 8. The upper names further down use the same pairs plus 12:
						// 23 with 14 and 17 with 20.
						var p = Line.Lerp(edge[11], edge[2], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftOfWebLower")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[24], edge[25], value);
						return p.ToString();
					}

					if (prmName == "OnLineBottomOfLowerIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[5], edge[8], value);
						return p.ToString();
					}

					if (prmName == "OnLineRightOfWebUpper")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						// The upper web names use the lower web pairs shifted by 4: 30–31 and
						// 28–29 match 26–27 and 24–25.
						var p = Line.Lerp(edge[30], edge[31], value);
						return p.ToString();
					}

					if (prmName == "OnLineTopOfUpperIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[23], edge[14], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftOfWebUpper")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[28], edge[29], value);
						return p.ToString();
					}

					if (prmName == "OnLineBottomOfUpperIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[17], edge[20], value);
						return p.ToString();
					}

					if (prmName == "OnLineRightBottomIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						// The corner "In" names join a lower flange point to its upper partner:
						// 8→20, 11→23, 2→14 and 5→17. Each line runs from the lower end to the
						// upper end.
						var p = Line.Lerp(edge[8], edge[20], value);
						return p.ToString();
					}

					if (prmName == "OnLineRightTopIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[11], edge[23], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftTopIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[2], edge[14], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftBottomIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[5], edge[17], value);
						return p.ToString();
					}

					if (prmName == "OnLineRightBottomOfWeb")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						// The "OfWeb" names join each lower web point to its upper partner: 26→30,
						// 27→31, 24→28 and 25→29.
						var p = Line.Lerp(edge[26], edge[30], value);
						return p.ToString();
					}

					if (prmName == "OnLineRightTopOfWeb")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[27], edge[31], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftTopOfWeb")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[24], edge[28], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftBottomOfWeb")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[25], edge[29], value);
						return p.ToString();
					}
				}
			}
			else if (Type == PillarType.OType)
			{

				// Same lookup as the H type, but through SteelOfOType. It also resolves only when
				// GetPrimitives(null) returns at least one primitive.
				var primitives = GetPrimitives(null);
				if (primitives.Count > 0)
				{
					var edge = (primitives[0] as SteelOfOType).Edges;
					if (prmName == "OnLineBackOfThicknessUnder")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						// The "Under" edges use points 4–7 in a loop: 4→5, 5→6, 6→7, then 7 back
						// to 4. Together the four names cover each side of that ring once.
						var p = Line.Lerp(edge[4], edge[5], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftOfThicknessUnder")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[5], edge[6], value);
						return p.ToString();
					}

					if (prmName == "OnLineFrontOfThicknessUnder")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[6], edge[7], value);
						return p.ToString();
					}

					if (prmName == "OnLineRightOfThicknessUnder")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[7], edge[4], value);
						return p.ToString();
					}

					if (prmName == "OnLineBackOfThicknessUpper")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						// The "Upper" edges repeat the loop one ring up on points 12–15: 12→13,
						// 13→14, 14→15, 15→12. Each index is the matching "Under" index plus 8.
						var p = Line.Lerp(edge[12], edge[13], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftOfThicknessUpper")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[13], edge[14], value);
						return p.ToString();
					}

					if (prmName == "OnLineFrontOfThicknessUpper")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[14], edge[15], value);
						return p.ToString();
					}

					if (prmName == "OnLineRightOfThicknessUpper")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[15], edge[12], value);
						return p.ToString();
					}

					if (prmName == "OnLineRightBackIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						// The "In" names join each under point to the upper point 8 higher: 4→12,
						// 5→13, 6→14 and 7→15.
						var p = Line.Lerp(edge[4], edge[12], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftBackIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[5], edge[13], value);
						return p.ToString();
					}

					if (prmName == "OnLineLeftFrontIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[6], edge[14], value);
						return p.ToString();
					}

					if (prmName == "OnLineRightFrontIn")
					{
						value = StringConvert.GetParameterBracketToDouble(name, 0);
						var p = Line.Lerp(edge[7], edge[15], value);
						return p.ToString();
					}
				}
			}
			// Reached when prmName is unknown, when it belongs to another Type's group, or when
			// the primitive list is empty.
			return "";
		}

		/// <summary>
		/// Returns true and sets value when prmName is one of the listed names, and returns false
		/// otherwise. A name added to the string method has to be added to this chain too, or this
		/// method reports it as unknown.
		/// </summary>
		private bool GetParameterOfSerchOnLinePoint(string name, string prmName, ref string value)
		{
			StringConvert.GetParameterBracketToDouble(name, 0);


			// This first block lists the names that the string method handles, and each branch
			// passes name and prmName through unchanged. Whether a point comes back depends on
			// Type, but the names themselves are checked here without Type.
			if (prmName == "OnLineRightBottom")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTop")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTop")
			{

				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottom")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfLower")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfLower")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopOfLower")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomOfLower")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfUpper")
			{

				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfUpper")
			{

				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopOfUpper")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomOfUpper")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineOfLower")
			{
				// Cylinder-only names still make this method return true on other pillar types. In
				// that case value is set to the empty string that the string method returns.
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineOfUpper")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRidge")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfWebLower")
			{
				// H-type names, sent on unchanged. For a pillar of another Type, value ends up as
				// an empty string while the result is still true.
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopOfLowerIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfWebLower")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomOfLowerIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfWebUpper")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopOfUpperIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfWebUpper")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomOfUpperIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomOfWeb")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopOfWeb")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopOfWeb")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomOfWeb")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}

			else if (prmName == "OnLineBackOfThicknessUnder")
			{
				// O-type names. As with the H-type group, value ends up empty when the pillar's
				// Type is not OType.
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfThicknessUnder")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineFrontOfThicknessUnder")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfThicknessUnder")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBackOfThicknessUpper")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfThicknessUpper")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineFrontOfThicknessUpper")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfThicknessUpper")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBackIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBackIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftFrontIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightFrontIn")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineCenter")
			{
				value = GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineCoverTopOfLower")
			{
				// Every "OnLineCover…" name is sent to GetParameterOfSerchOnLineMeshPoint with the
				// same name and prmName, not to the string method above.
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftTopFlangeOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftTopWebOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}

			else if (prmName == "OnLineCoverLeftOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftBottomWebOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftBottomFlangeOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverBottomOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightTopFlangeOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightTopWebOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightBottomWebOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightBottomFlangeOfLower")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverTopOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftTopFlangeOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftTopWebOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftBottomWebOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftBottomFlangeOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverBottomOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightBottomFlangeOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightBottomWebOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightTopWebOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightTopFlangeOfUpper")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightTop")
			{
				// Cover names without an "OfLower" or "OfUpper" suffix form their own group. They
				// also go to GetParameterOfSerchOnLineMeshPoint.
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftTop")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftTopFlange")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftTopWeb")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftBottomWeb")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftBottomFlange")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverLeftBottom")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
			}
			else if (prmName == "OnLineCoverRightBottom")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}


			else if (prmName == "OnLineCoverRightBottomFlange")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightBottomWeb")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}

			else if (prmName == "OnLineCoverRightTopWeb")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRightTopFlange")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverTop")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);


			}
			else if (prmName == "OnLineCoverLeft")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverRight")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);

			}
			else if (prmName == "OnLineCoverBottom")
			{
				value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
			}
			else
			{
				// Only an unlisted name returns false, and in that case value keeps whatever the
				// caller passed in.
				return false;
			}
			// Any listed name gets true, even when the callee returned an empty string, so callers
			// have to check value separately to see whether a point was found.
			return true;
		}
	}

}
