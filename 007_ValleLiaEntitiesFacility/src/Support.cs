/*
 * Classifies a support part by its kind and steel shape, and builds the text pieces used to name
 * it. Most predicates pass a question to a recogniser on PartsID inside try/finally with
 * GC.KeepAlive(this), which keeps the object reachable until the check has returned. Composite
 * predicates are built from the simple ones. Seismic checks read the comma-separated "耐震種別"
 * property of the parts item. Route checks use either the route primitive from
 * GetSupportRoutePrimitiveOriginal or the linkage items whose names start with the route-link
 * prefix. The private name properties combine steel-table sizes, parameters and the "名称" property
 * into strings.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility;

public partial class Support : SteelParts, IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport
{
    /// <summary>
    /// Marked [NonSerialized], so formatters that honour the attribute skip this collection, and it
    /// is not carried through a serialize/deserialize round trip.
    /// </summary>
    [NonSerialized]
    private ValleLia.Tools.UInt32Collection idsOfSupportRouteEntityLinkage;

    /// <summary>
    /// The linkage scans below test names with StartsWith against this same literal, so a name such
    /// as "SupportRouteEntityLink2" also counts as a route link.
    /// </summary>
    public const string SupportRouteEntityLinkageName = "SupportRouteEntityLink";

    /// <summary>
    /// Stored per instance; the seismic-class checks in this file read the parts item's "耐震種別"
    /// property rather than this field.
    /// </summary>
    private ValleLia.Tools.SupportSelectionAntiseismicClass antiseismicClass;

    private bool useOwnWeight;

    private bool haveBrokenLine;

    /// <summary>
    /// Leaves every field at its default: a null collection and false flags.
    /// </summary>
    public Support()
    {
    }

    /// <summary>
    /// Returns the alignment scale but turns exactly 0.0 into 1.0, so multiplying by it cannot
    /// collapse a size to zero; 2.5 stays 2.5 and 0.0 becomes 1.0, while negative or tiny non-zero
    /// values pass through unchanged.
    /// </summary>
    public double PartsScale
    {
        get
        {
            var result = PartsAlignmentInfo.Scale;

            if (result == 0.0)
            {
                result = 1.0;
            }

            return result;
        }
    }

    /// <summary>
    /// True when any of the five band recognisers matches; the steady-rest and two-point variants
    /// are tested by their own properties.
    /// </summary>
    public bool IsHangingBand
    {
        get
        {
            try
            {
                if (!(PartsID.IsHangingBand() || PartsID.IsHangingBandForFireResitDoublePipe() ||
                      PartsID.IsHangingBandForSpiralDuct() || PartsID.IsHangingBandForSpiralDuctIronStripBand() ||
                      PartsID.IsHangingBandForSpiralDuctIronStripBandWithHangingBolt()))
                {
                    return false;
                }

                return true;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// Covers six steady-rest recognisers, including the two roller kinds, so a roller band with
    /// steady rest is reported here and not by IsRollerHangingBand.
    /// </summary>
    public bool IsHangingBandWithSteadyRest
    {
        get
        {
            try
            {
                if (!(PartsID.IsHangingBandWithSteadyRest() || PartsID.IsHangingBandWithSteadyRestSide() ||
                      PartsID.IsHangingBandForFireResitDoublePipeWithSteadyRest() ||
                      PartsID.IsRollerHangingBandRectWithSteadyRest() || PartsID.IsRollerHangingBandSetTypeWithSteadyRest() ||
                      PartsID.IsHangingBandForSpiralDuctWithSteadyRest()))
                {
                    return false;
                }

                return true;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// Only the spiral-duct two-point hanger counts; IsHangingSupport treats it as a hanging kind.
    /// </summary>
    public bool IsHangingBandTwoPointHanger
    {
        get
        {
            try
            {
                if (PartsID.IsHangingBandForSpiralDuctTwoPointHanger())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Standing and floor bands are not among the kinds that IsHangingSupport accepts.
    /// </summary>
    public bool IsStandingBand
    {
        get
        {
            try
            {
                if (PartsID.IsStandingBand())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsFloorBand
    {
        get
        {
            try
            {
                if (PartsID.IsFloorBand())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// For these parts PartsSizeName appends the X parameter as a height to the item name.
    /// </summary>
    public bool IsAllScrewBolt
    {
        get
        {
            try
            {
                if (PartsID.IsAllScrewBolt())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Accepts only the rectangular and set-type roller bands; their steady-rest recognisers are
    /// checked in IsHangingBandWithSteadyRest.
    /// </summary>
    public bool IsRollerHangingBand
    {
        get
        {
            try
            {
                if (PartsID.IsRollerHangingBandRect() || PartsID.IsRollerHangingBandSetType())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// The steel-shape predicates test this first and let it decide which family of shape
    /// recognisers is consulted.
    /// </summary>
    public bool IsHanger
    {
        get
        {
            try
            {
                return PartsID.IsHanger();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    public bool IsHangerWithSteadyRest
    {
        get
        {
            try
            {
                return PartsID.IsHangerWithSteadyRest();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    public bool IsSteadyRestForAirConditioningEquipment
    {
        get
        {
            try
            {
                if (PartsID.IsSteadyRestForAirConditioningEquipment())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsSupportSteelBracket
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelBracket())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsSupportSteelCounter
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelCounter())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// One of the ten kinds that make IsNeedMoveBasePointWhenSteelSizeChanged true, and one of the
    /// four that drop the height from PartsSizeName.
    /// </summary>
    public bool IsSupportSteelSteel
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelSteel())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsSupportSteelHangingBracket
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelHangingBracket())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Together with IsSupportSteelHangingBracket this is in the first group that IsHangingSupport
    /// accepts outright.
    /// </summary>
    public bool IsSupportSteelHangingBracketToBeam
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelHangingBracketToBeam();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    public bool IsSupportSteelVerticalBracket
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelVerticalBracket();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// VerticalSteelToSlab1, VerticalSteelToSlab2 and VerticalSteelForDuctToSlab all suppress the
    /// "×…H" height part of PartsSizeName.
    /// </summary>
    public bool IsSupportSteelVerticalSteelToSlab1
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelVerticalSteelToSlab1();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// The only support-steel kind that IsLinkWithUbolt excludes.
    /// </summary>
    public bool IsSupportSteelVerticalSteelToSlab2
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelVerticalSteelToSlab2();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    public bool IsSupportSteelVerticalSteelForDuctToSlab
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelVerticalSteelForDuctToSlab();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    public bool IsSupportSteelVerticalBracketForDuct
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelVerticalBracketForDuct();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// The numbered bracket kinds from here to IsSupportSteelHangingBracketToBeam2 are listed both
    /// in IsNeedMoveBasePointWhenSteelSizeChanged and in the second group of IsHangingSupport.
    /// </summary>
    public bool IsSupportSteelHangingBracket_Duct1
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelHangingBracket_Duct1();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    public bool IsSupportSteelHangingBracket1
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelHangingBracket1())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsSupportSteelHangingBracketToBeam_Duct1
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelHangingBracketToBeam_Duct1();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    public bool IsSupportSteelHangingBracketToBeam1
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelHangingBracketToBeam1())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsSupportSteelHangingBracket_Duct2
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelHangingBracket_Duct2();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    public bool IsSupportSteelHangingBracket2
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelHangingBracket2())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsSupportSteelHangingBracketToBeam_Duct2
    {
        get
        {
            try
            {
                return PartsID.IsSupportSteelHangingBracketToBeam_Duct2();
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    public bool IsSupportSteelHangingBracketToBeam2
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelHangingBracketToBeam2())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsSupportSteelOneVerticalMember
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelOneVerticalMember())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsSupportSteelOneVerticalMemberToBeam
    {
        get
        {
            try
            {
                if (PartsID.IsSupportSteelOneVerticalMemberToBeam())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    public bool IsSupportSteel
    {
        get
        {
            try
            {
                // Uses the third valvavan-separated segment of EntityTypeName. For example,
                // "A.B.SupportSteel.X" is true. A name with fewer than three segments is false and
                // does not throw.
                string[] array = EntityTypeName.Split('.');
                
                if (array.Length < 3)
                {
                    return false;
                }

                // The comparison is exact and case-sensitive, so a third segment of "supportSteel"
                // gives false.
                return array[2] == "SupportSteel";
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// Holds for hangers, for hangers with steady rest, and for any part whose type name has
    /// SupportSteel as its third segment, whatever its PartsID says.
    /// </summary>
    public bool IsEnabledSteelAggregate
    {
        get
        {
            return (IsHanger || IsHangerWithSteadyRest || IsSupportSteel) ? true : false;
        }
    }

    /// <summary>
    /// Branch order decides the answer. A hanger is decided only by its two L recognisers and falls
    /// through to false otherwise. A hanger with steady rest is decided by its own L recogniser.
    /// Support steel is decided by FolderID "100". A base for isolation fitting counts as L type.
    /// Example: a support-steel part with FolderID "101" is false here and true in IsSteelOfCType.
    /// </summary>
    public bool IsSteelOfLType
    {
        get
        {
            try
            {
                if (PartsID.IsHanger())
                {
                    if (PartsID.IsHangerLType() || PartsID.IsHangerLTypeW())
                    {
                        return true;
                    }
                }
                else
                {
                    string a;
                    if (PartsID.IsHangerWithSteadyRest())
                    {
                        return PartsID.IsHangerWithSteadyRestLType();
                    }

                    // Only reached when the part is neither hanger kind, so a hanger never reaches
                    // the FolderID test.
                    if (IsSupportSteel)
                    {
                        a = "100";
                        return PartsID.FolderID == a;
                    }

                    // Not reached for support steel, because that branch has already returned.
                    if (PartsID.IsBaseForIsolationFitting())
                    {
                        return true;
                    }
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Same branch order as IsSteelOfLType, but support steel matches FolderID "101" and there is
    /// no isolation-fitting case.
    /// </summary>
    public bool IsSteelOfCType
    {
        get
        {
            try
            {
                if (PartsID.IsHanger())
                {
                    if (PartsID.IsHangerCType() || PartsID.IsHangerCTypeW())
                    {
                        return true;
                    }
                }
                else
                {
                    string a;
                    if (PartsID.IsHangerWithSteadyRest())
                    {
                        return PartsID.IsHangerWithSteadyRestCType();
                    }

                    if (IsSupportSteel)
                    {
                        a = "101";
                        return PartsID.FolderID == a;
                    }
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Hanger, then hanger with steady rest, then support steel with FolderID "102"; anything else
    /// is false.
    /// </summary>
    public bool IsSteelOfLipType
    {
        get
        {

            try
            {
                string a;
                if (PartsID.IsHanger())
                {
                    return PartsID.IsHangerLipType();
                }

                if (PartsID.IsHangerWithSteadyRest())
                {
                    return PartsID.IsHangerWithSteadyRestLipType();
                }

                if (IsSupportSteel)
                {
                    a = "102";
                    return PartsID.FolderID == a;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Only support steel can be H type, with FolderID "103"; hanger families are always false
    /// here.
    /// </summary>
    public bool IsSteelOfHType
    {
        get
        {
            try
            {
                if (IsSupportSteel)
                {
                    string a = "103";
                    bool result = PartsID.FolderID == a;
                    GC.KeepAlive(this);
                    return result;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Only the two hanger families are consulted, so support steel is never flat type, and
    /// PartsSteelName never gives it the "FB" prefix.
    /// </summary>
    public bool IsSteelOfFlatType
    {
        get
        {
            try
            {
                if (PartsID.IsHanger())
                {
                    return PartsID.IsHangerFlatType();
                }

                if (PartsID.IsHangerWithSteadyRest())
                {
                    return PartsID.IsHangerWithSteadyRestFlatType();
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// As with the flat type, only hanger families can give true; PartsSteelName uses this for the
    /// "PH" prefix.
    /// </summary>
    public bool IsSteelOfDactorType
    {
        get
        {
            try
            {
                if (PartsID.IsHanger())
                {
                    return PartsID.IsHangerDactorType();
                }

                if (PartsID.IsHangerWithSteadyRest())
                {
                    return PartsID.IsHangerWithSteadyRestDactorType();
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// True only for hangers whose W variant of L or C type matches; PartsSteelName then appends "
    /// (×2)".
    /// </summary>
    public bool IsSteelDouble
    {
        get
        {
            try
            {
                if (PartsID.IsHanger())
                {
                    return PartsID.IsHangerLTypeW() || PartsID.IsHangerCTypeW();
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Combines the plain bracket with the two vertical-bracket kinds.
    /// </summary>
    public bool IsSteelBracket
    {
        get
        {
            return IsSupportSteelBracket || IsSupportSteelVerticalBracket || IsSupportSteelVerticalBracketForDuct ? true : false;
        }
    }

    /// <summary>
    /// Tests only that the "耐震種別" key exists on the parts item;
    /// get_IsEnabledSupportSelectionAntiseismicClass also needs a matching value in it.
    /// </summary>
    public bool IsEnabledSupport
    {
        get
        {
            try
            {
                return GetPartsItem().ContainsProperty("耐震種別");
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// True only when the ToString text of SupportSelectionAntiseismicClass.None appears as a token
    /// in the "耐震種別" list.
    /// </summary>
    public bool IsEnabledAntiseismicSupport
    {
        get
        {
            return get_IsEnabledSupportSelectionAntiseismicClass(SupportSelectionAntiseismicClass.None);
        }
    }

    /// <summary>
    /// True when the list returned for the argument true is non-empty; an empty list gives false.
    /// </summary>
    public bool IsEnabledStandardSupport
    {
        get
        {
            try
            {
                return GetCompatibleSupportSelectionAntiseismicClasses(true).Count != 0;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// Reads "耐震種別", splits it on commas and compares each token exactly with value.ToString(). A
    /// null or empty property gives false. No trimming is done, so for a property "X, Y" the token
    /// " Y" does not match a value whose text is "Y", while "X,Y" does.
    /// </summary>
    public bool get_IsEnabledSupportSelectionAntiseismicClass(SupportSelectionAntiseismicClass value)
    {
        try
        {
            string text = GetPartsItem().GetPropertyValue("耐震種別");

            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            foreach (string b in text.Split(','))
            {
                // Returns on the first match, so a duplicated token does not change the result.
                if (b == value.ToString())
                {
                    return true;
                }
            }

            return false;
        }
        finally
        {
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Needs four conditions in order: the route is vertical, a route primitive exists, multi-route
    /// support is enabled, and the alignment left in curAlignmentType is Center.
    /// </summary>
    public bool IsSurroundSupport
    {
        get
        {
            try
            {
                if (!IsSupportForVerticalRoute)
                {
                    return false;
                }
                // Center is the starting value passed by ref, so it is the result if the called
                // method leaves the variable unchanged.
                var curAlignmentType = SupportAlignmentType.Center;
                
                XYZAxisAndSize curRoute = GetSupportRoutePrimitiveOriginal(ref curAlignmentType);

                if (curRoute == null)
                {
                    return false;
                }

                // Without multi-route support the result is false, even for a vertical route with
                // centre alignment.
                if (IsEnabledSupportMultiRoute())
                {
                    return (curAlignmentType == SupportAlignmentType.Center);
                }

                return false;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// True when any of ten support-steel kinds matches: the plain steel and the numbered hanging
    /// brackets, with and without "ToBeam" and "_Duct".
    /// </summary>
    public bool IsNeedMoveBasePointWhenSteelSizeChanged
    {
        get
        {
            try
            {
                if (!(IsSupportSteelSteel || IsSupportSteelHangingBracketToBeam ||
                      IsSupportSteelHangingBracket_Duct1 || IsSupportSteelHangingBracket1 ||
                      IsSupportSteelHangingBracket_Duct2 || IsSupportSteelHangingBracket2 ||
                      IsSupportSteelHangingBracketToBeam_Duct1 || IsSupportSteelHangingBracketToBeam1 ||
                      IsSupportSteelHangingBracketToBeam_Duct2 || IsSupportSteelHangingBracketToBeam2))
                {
                    return false;
                }

                return true;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// Vertical means that the X vector of the route primitive is parallel to the global Z vector;
    /// when there is no route primitive the result is false.
    /// </summary>
    public bool IsSupportForVerticalRoute
    {
        get
        {
            try
            {
                var curAlignmentType = SupportAlignmentType.Center;
                var curRoute = GetSupportRoutePrimitiveOriginal(ref curAlignmentType);

                if (curRoute == null)
                {
                    return false;
                }

                // Whether a route pointing downward also counts depends on how Point.IsParallel
                // treats opposite directions.
                var vector = Point.ZVector;

                return Point.IsParallel(((XYZAxis)curRoute).XVector, vector);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// True for any of eighteen kinds: eight direct hanging kinds, the eight numbered hanging
    /// brackets, or the two one-vertical-member kinds. Standing bands, floor bands and all-screw
    /// bolts are not among them.
    /// </summary>
    public bool IsHangingSupport
    {
        get
        {
            try
            {
                if (IsHangingBand || IsHangingBandWithSteadyRest || IsHangingBandTwoPointHanger || IsRollerHangingBand ||
                    IsHanger || IsHangerWithSteadyRest || IsSupportSteelHangingBracket ||
                    IsSupportSteelHangingBracketToBeam)
                {
                    return true;
                }

                // When none of the numbered brackets matches, the one-vertical-member kinds are
                // the last chance for true.
                if (!IsSupportSteelHangingBracket_Duct1 && !IsSupportSteelHangingBracket1 &&
                    !IsSupportSteelHangingBracketToBeam_Duct1 && !IsSupportSteelHangingBracketToBeam1 &&
                    !IsSupportSteelHangingBracket_Duct2 && !IsSupportSteelHangingBracket2 &&
                    !IsSupportSteelHangingBracketToBeam_Duct2 && !IsSupportSteelHangingBracketToBeam2)
                {
                    if (!IsSupportSteelOneVerticalMember && !IsSupportSteelOneVerticalMemberToBeam)
                    {
                        return false;
                    }

                    return true;
                }

                return true;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// True for band or hanger kinds with steady rest.
    /// </summary>
    public bool IsSupportWithSteadyRest
    {
        get
        {
            return (IsHangingBandWithSteadyRest || IsHangerWithSteadyRest) ? true : false;
        }
    }

    /// <summary>
    /// Every hanging support except the plain spiral-duct iron-strip band; the iron-strip band with
    /// hanging bolt uses a separate recogniser, so it still counts here.
    /// </summary>
    public bool IsHangingSupportUseSteelOfBolt
    {
        get
        {
            try
            {
                if (IsHangingSupport && !PartsID.IsHangingBandForSpiralDuctIronStripBand())
                {
                    return true;
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }
    
    /// <summary>
    /// True for either hanger kind and for support steel other than VerticalSteelToSlab2.
    /// </summary>
    public bool IsLinkWithUbolt
    {
        get
        {
            return IsHanger || IsHangerWithSteadyRest || (IsSupportSteel && !IsSupportSteelVerticalSteelToSlab2) ? true : false;
        }
    }

    /// <summary>
    /// Scans the linkage items and returns true at the first route-link item whose entity is a
    /// FacilityEntity and a route. A null or non-facility lookup result fails the type pattern and
    /// is skipped. The using statement disposes the enumerator even on an early return.
    /// </summary>
    private bool IsSupportingRoute
    {
        get
        {
            try
            {
                using List<LinkageItem>.Enumerator enumerator = GetLinkageItems().GetEnumerator();

                while (enumerator.MoveNext())
                {
                    LinkageItem current = enumerator.Current;
                    
                    if (!current.Name.StartsWith("SupportRouteEntityLink"))
                    {
                        continue;
                    }

                    // FindEntity is called once for each matching link, so the cost grows with the
                    // number of route links.
                    if (FindEntity(current.ID) is FacilityEntity entity && entity.IsRoute())
                    {
                        return true;
                    }
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Same scan as IsSupportingRoute, with the extra rule that the linked route must also be
    /// electric.
    /// </summary>
    private bool IsSupportingElectricRoute
    {
        get
        {
            try
            {
                using List<LinkageItem>.Enumerator enumerator = GetLinkageItems().GetEnumerator();
                
                while (enumerator.MoveNext())
                {
                    LinkageItem current = enumerator.Current;
                    
                    if (!current.Name.StartsWith("SupportRouteEntityLink"))
                    {
                        continue;
                    }

                    if (FindEntity(current.ID) is FacilityEntity entity && entity.IsRoute() && entity.IsElectric())
                    {
                        return true;
                    }
                }
            }
            finally
            {
                GC.KeepAlive(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Builds a shape code, a dash and the sizes from the steel table, and returns "" when there is
    /// no table item. For example, L with H=50, B=50, T1=T2=6 gives "L-50×50×6"; a C-type hanger
    /// with H=100, B=50, T1=5, T2=7.5 gives "[-100×50×5×7.5". A double hanger also gets " (×2)".
    /// </summary>
    private string PartsSteelName
    {
        get
        {
            try
            {
                var result = "";

                var steelSizeTableItem = GetSteelSize(true);

                if (steelSizeTableItem != null)
                {
                    bool isSteelOfLType = IsSteelOfLType;
                    bool isSteelOfCType = IsSteelOfCType;
                    bool isSteelOfHType = IsSteelOfHType;
                    bool isSteelOfLipType = IsSteelOfLipType;
                    bool isSteelOfFlatType = IsSteelOfFlatType;
                    bool isSteelOfDactorType = IsSteelOfDactorType;
                    // Stays "?" when none of the shape predicates holds; when more than one holds,
                    // the first in the chain below wins.
                    var str = "?";

                    if (isSteelOfLType)
                    {
                        str = "L";
                    }
                    else if (isSteelOfCType)
                    {
                        str = "[";
                    }
                    else if (isSteelOfHType)
                    {
                        str = "H";
                    }
                    else if (isSteelOfLipType)
                    {
                        str = "C";
                    }
                    else if (isSteelOfFlatType)
                    {
                        str = "FB";
                    }
                    else if (isSteelOfDactorType)
                    {
                        str = "PH";
                    }

                    // ToString() without a format uses the current culture, so the decimal
                    // separator follows that culture.
                    result = result + str + "-" + steelSizeTableItem.H.ToString() + "×" + steelSizeTableItem.B.ToString();

                    // Flat bars show only H×B, with no thickness.
                    if (!isSteelOfFlatType)
                    {
                        result += "×" + steelSizeTableItem.T1.ToString();

                        // An L section writes one thickness when T1 equals T2; any other shape, or
                        // an L with unequal thicknesses, gets both.
                        if (!isSteelOfLType || steelSizeTableItem.T1 != steelSizeTableItem.T2)
                        {
                            result += "×" + steelSizeTableItem.T2.ToString();
                        }
                    }

                    if (IsSteelDouble)
                    {
                        result += " (×2)";
                    }
                }

                return result;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// Chooses a size text by kind. A one-vertical-member kind gives "Length_h" plus "H", e.g. 300
    /// → "300H". Hangers give Y+2Z plus "W". Support steel gives Y plus "W", with "×h H" added for
    /// most kinds. Any other part uses the item name, with extra suffixes for bolts and spiral-duct
    /// bands.
    /// </summary>
    private string PartsSizeName
    {
        get
        {
            try
            {
                string text;

                if (IsSupportSteelOneVerticalMember || IsSupportSteelOneVerticalMemberToBeam)
                {
                    double parameterDouble2 = GetSupportSelectionParameterDouble("Length_h");
                    text = parameterDouble2.ToString() + "H";
                }
                else if (IsHanger || IsHangerWithSteadyRest)
                {
                    var twiceZ = GetParameterDouble("パラメータＺ") * 2.0;
                    // Evaluated left to right, so Y and 2Z are added as numbers before "W" is
                    // joined: Y=200, Z=25 gives 200+50=250 and then "250W".
                    var parameterDouble3 = GetParameterDouble("パラメータＹ") + twiceZ + "W";
                    text = parameterDouble3.ToString();
                }
                else if (IsSupportSteel)
                {
                    var parameterDouble4 = GetParameterDouble("パラメータＹ");
                    var value = "W";
                    
                    text = parameterDouble4.ToString() + value;

                    // For support steel other than the three slab kinds and the plain steel,
                    // height is appended, e.g. Y=400 and Length_h=600 give "400W×600H".
                    if (!PartsID.IsSupportSteelVerticalSteelToSlab1() && !PartsID.IsSupportSteelVerticalSteelToSlab2() && !PartsID.IsSupportSteelVerticalSteelForDuctToSlab() && !PartsID.IsSupportSteelSteel())
                    {
                        var parameterDouble5 = GetSupportSelectionParameterDouble("Length_h");
                        
                        text = text + "×" + parameterDouble5.ToString() + "H";
                    }
                }
                else
                {
                    // The parts item is cast to PartsItemBase to read ItemName.
                    text = ((ValleLia.Databases.PartsItemBase)GetPartsItem()).ItemName;
                    
                    // All-screw bolts add the X parameter as a height, e.g. X=500 gives
                    // "<name>×500H".
                    if (PartsID.IsAllScrewBolt())
                    {
                        var parameterDouble6 = GetParameterDouble("パラメータＸ");
                        
                        text = text + "×" + parameterDouble6.ToString() + "H";
                    }

                    // Any spiral-duct band kind gets "φ" appended after the item name.
                    if (PartsID.IsHangingBandForSpiralDuct() || PartsID.IsHangingBandForSpiralDuctTwoPointHanger() ||
                        PartsID.IsHangingBandForSpiralDuctIronStripBand() ||
                        PartsID.IsHangingBandForSpiralDuctIronStripBandWithHangingBolt() ||
                        PartsID.IsHangingBandForSpiralDuctWithSteadyRest() || PartsID.IsHangingBandForSpiralDuct())
                    {
                        text += "φ";
                    }
                }

                return text;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// Returns the part of "名称" before the first '|'; a null or empty property gives "". Split on a
    /// non-null string always returns at least one element, so "Main|Ext" gives "Main" and "Main"
    /// gives "Main".
    /// </summary>
    private string PartsMainName
    {
        get
        {
            try
            {
                var text = GetPartsItem().GetPropertyValue("名称");

                if (string.IsNullOrEmpty(text))
                {
                    text = "";
                }

                string[] array = text.Split('|');
                
                return array.Length < 1 ? "" : array[0];
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// Returns the second '|' segment, or "" when there is none: "Main|Ext" gives "Ext", "Main"
    /// gives "", and "A|B|C" gives "B", with the remaining segments ignored.
    /// </summary>
    private string PartsExtendName
    {
        get
        {
            try
            {
                var text = GetPartsItem().GetPropertyValue("名称");

                if (string.IsNullOrEmpty(text))
                {
                    text = "";
                }

                string[] array = text.Split('|');
                
                return array.Length < 2 ? "" : array[1];
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
    }
}
