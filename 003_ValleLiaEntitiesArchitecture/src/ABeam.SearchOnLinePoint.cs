/*
 * Looks up a named on-line point parameter of a beam and returns it as a string, through one
 * private lookup that branches on the parameter name. The caller passes an entity name, a
 * parameter name and a string reference to fill. If the parameter name exactly equals one of the
 * listed on-line point names, the text comes from the two-argument overload of the same method,
 * called with the same two arguments, and the lookup reports success. Any other parameter name,
 * including null, is passed unchanged to the mesh-point lookup, and that lookup's result and its
 * handling of value are passed back as they are. The method reads no fields itself; any beam state
 * it depends on is reached only through those two calls.
 */
using ValleLia.Forms;
using ValleLia.Primitives;
using System;
using System.Security.Permissions;
using System.Windows.Forms;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// 「梁」単体のクラス
	/// </summary>
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
	{
		/// <summary>
		/// パラメータの検索を行います
		/// </summary>
		private bool GetParameterOfSerchOnLinePoint(string name, string prmName, ref string value)
		{
			// Each test uses C# string equality, which is ordinal and case-sensitive. So
			// "onlinetop1", or "OnLineTop1" with a trailing space, matches nothing here and goes
			// to the mesh-point lookup at the end. A null prmName fails every test without
			// throwing and reaches the same fallback.
			if (prmName == "OnLineRightOfLower")
			{
				// Whatever the overload returns replaces value outright; the caller's earlier
				// content is neither read nor kept. Example: prmName "OnLineRightOfLower" enters
				// here, value becomes the overload's result for (name, "OnLineRightOfLower"), and
				// control skips to the final return true.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfBend")
			{
				// Names ending in OfBend are handled like the OfLower and OfUpper names above:
				// same overload, same arguments, and no change to name or prmName before the call.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopOfBend")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfBend")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomOfBend")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTop1")
			{
				// Numbered names such as OnLineTop1 and OnLineTop2 are separate literals. A number
				// not listed, for example OnLineTop3, has no branch and is passed to the
				// mesh-point lookup.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTop2")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottom1")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottom2")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTop1OfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTop2OfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottom1OfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottom2OfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottom")
			{
				// Each literal appears once and every branch runs the same statement. The order of
				// these tests therefore only decides how many comparisons run before a match, not
				// which result is produced. Example: OnLineLeftBottom is compared against every
				// earlier literal before it matches here.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTop")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTop")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottom")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineCenterOfLower")
			{
				// The Center names exist only in OfLower and OfUpper forms. There is no OfBend
				// form, so OnLineCenterOfBend reaches the mesh-point lookup.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineCenterOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfUpperIn")
			{
				// Names with the In suffix are distinct from their base names. Equality compares
				// the whole string, not a prefix, so OnLineRightOfUpperIn matches here and never
				// the OnLineRightOfUpper test above.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopWebOfUpper")
			{
				// These Web names end in OfUpper; their OfLower partners appear a few branches
				// later. Both pairs go to the same overload, so their place in the chain makes no
				// difference to the result.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomWebOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopWeb")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomWeb")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopWeb")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomWeb")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineTopWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineBottomWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopStraightOfUpper")
			{
				// From here the Right names split into Straight and Level families. Each family
				// combines Top and Bottom with Upper, Lower, In, Web, Thickness and Breadth
				// variants, and only the exact combinations written in these tests are accepted.
				// For instance, OnLineRightTopStraightWebOfLower has a branch, but
				// OnLineRightTopStraightWebOfUpper does not and falls through to the mesh-point
				// lookup.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopStraightOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopStraightWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopStraightOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopStraightOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomStraightOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomStraightOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomStraightWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomStraightOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomStraightOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopStraightThicknessOfUpper")
			{
				// Thickness names here occur with both OfUpper and OfLower, but Breadth names
				// occur only with OfLower. A Breadth name ending in OfUpper has no branch anywhere
				// in this chain.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopStraightBreadthOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopStraightThicknessOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightStraightOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomStraightThicknessOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomStraightBreadthOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomStraightThicknessOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopLevelOfUpper")
			{
				// The Level names mirror the seventeen Right Straight names one for one, with
				// Level in place of Straight. Each Level spelling still needs its own test; a
				// spelling with no branch here goes to the mesh-point lookup instead of the
				// overload.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopLevelOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopLevelWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopLevelOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopLevelOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomLevelOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomLevelOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomLevelWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomLevelOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomLevelOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopLevelThicknessOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopLevelBreadthOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightTopLevelThicknessOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightLevelOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomLevelThicknessOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomLevelBreadthOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineRightBottomLevelThicknessOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopStraightThicknessOfUpper")
			{
				// The Left names repeat the Right set spelling for spelling in both the Straight
				// and Level families. Here the Thickness, Breadth and side entries come before the
				// Top and Bottom position entries; because matching is exact, that order does not
				// change any result.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopStraightBreadthOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopStraightThicknessOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftStraightOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomStraightThicknessOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomStraightBreadthOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomStraightThicknessOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopStraightOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopStraightOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopStraightWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopStraightOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopStraightOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomStraightOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomStraightOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomStraightWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomStraightOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomStraightOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopLevelThicknessOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopLevelBreadthOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopLevelThicknessOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftLevelOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomLevelThicknessOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomLevelBreadthOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomLevelThicknessOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopLevelOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopLevelOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopLevelWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopLevelOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftTopLevelOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomLevelOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomLevelOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomLevelWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomLevelOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineLeftBottomLevelOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleTopOfUpper")
			{
				// The Middle names cover Top and Bottom in Upper, Lower, In and Web forms, ten in
				// all. Unlike the Right and Left names, they have no Thickness, Breadth, Straight
				// or Level forms.
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleTopOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleTopWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleTopOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleTopOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleBottomOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleBottomOfLowerIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleBottomWebOfLower")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleBottomOfUpperIn")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else if (prmName == "OnLineMiddleBottomOfUpper")
			{
				value = this.GetParameterOfSerchOnLinePoint(name, prmName);
			}
			else
			{
				// Any name not listed above is passed, with the same name and the caller's value
				// reference, to the mesh-point lookup. This method then returns exactly that
				// lookup's boolean instead of true, and leaves it to that lookup to set or keep
				// value. Example: "OnLineTop3" matches no branch, so the result here is whatever
				// the mesh-point lookup returns for it.
				return this.GetParameterOfSerchOnLineMeshPoint(name, prmName, ref value);
			}
			// Reached only after one of the listed branches has assigned value. True here means
			// only that the name was recognised in this chain, not that the text written to value
			// is non-empty or usable.
			return true;
		}
	}
}
