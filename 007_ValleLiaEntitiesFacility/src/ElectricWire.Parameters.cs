/*
 * Reads and writes an electric wire's settings as named text values, and builds the name lists
 * that drive property display and parameter linking. GetParameter first offers the name to the
 * base class, then switches on a normalized form of the name. Several of its cases compute
 * geometry from OwnerDrawingSurface (search points, link points, Bézier segments), and some read
 * an index and a ratio out of the raw name. SetParameter also defers to the base first, but then
 * matches the raw name exactly, so the names it accepts differ from the names GetParameter
 * answers. The two list builders start from the base lists and add the BoardNameS and BoardNameE
 * entries only when the matching omit-mark type is not None.
 */
#nullable disable
using System;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 電線
    /// </summary>
    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        /// <summary>
        /// 属性値を返す。該当する属性がない場合はfalseを返す。
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="value">属性値</param>
        /// <returns>該当する属性がない場合はfalse</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // A name the base class already answers never reaches the switch below, so a case here
            // cannot override a base parameter of the same name.
            if (base.GetParameter(name, ref value))
                return true;

            // The switch matches on this normalized name. The raw name is kept for reading the
            // index and ratio arguments, and for the "when name == parameterName" guards.
            string parameterName = StringConvert.GetParameterName(name);

            switch (parameterName)
            {
                case "PenColor":
                    value = PenColor.ToString();
                    break;
                case "PenWidth":
                    value = PenWidth.ToString();
                    break;
                case "PenPattern":
                    value = PenPattern.ToString();
                    break;
                case "CGColor":
                    value = CGColor.ToString();
                    break;
                case "BendRadius":
                    value = BendRadius.ToString();
                    break;
                case "IsCurve":
                    value = IsCurve.ToString();
                    break;
                case "DisableAutoOffsetS":
                    value = DisableAutoOffsetS.ToString();
                    break;
                case "DisableAutoOffsetE":
                    value = DisableAutoOffsetE.ToString();
                    break;
                case "StartGap":
                    // The start and end gaps come from the drawing surface that owns the wire, not
                    // from a stored field, so the result can change as the surroundings change.
                    value = GetStartGap(OwnerDrawingSurface).ToString();
                    break;
                case "EndGap":
                    value = GetEndGap(OwnerDrawingSurface).ToString();
                    break;
                case "OmitMarkTypeEdgeS":
                    value = OmitMarkTypeS.ToString();
                    break;
                case "OmitMarkTypeEdgeE":
                    value = OmitMarkTypeE.ToString();
                    break;
                case "BoardName":
                case "EntityTreeBoardName":
                    value = BoardName;
                    break;
                case "BoardNameS":
                    value = BoardNameS;
                    break;
                case "BoardNameE":
                    value = BoardNameE;
                    break;
                case "CircuitType":
                    value = CircuitType.ToString();
                    break;
                case "CircuitNumberName":
                    value = CircuitNumberName;
                    break;
                case "CircuitNumberSubScript":
                    value = CircuitNumberSubScript;
                    break;
                case "CircuitNumberSubScript2":
                    value = CircuitNumberSubScript2;
                    break;
                case "CircuitNumberSubScript3":
                    value = CircuitNumberSubScript3;
                    break;
                case "BaseFloorName":
                    value = BaseFloorName;
                    break;
                case "FloorHeight":
                    // FloorHeight rounds Interval with Calc.RoundEntity. The metre form scales by
                    // 0.001 before rounding, whereas the length cases below round to whole units
                    // first and then scale.
                    value = (Calc.RoundEntity(this.Interval)).ToString();
                    break;
                case "FloorHeight_Meter":
                    value = (Calc.RoundEntity(this.Interval * 0.001)).ToString();
                    break;
                case "BasePoint":
                    value = BasePoint.ToString();
                    break;
                case "CenterPoint":
                    value = CenterPoint.ToString();
                    break;
                case "StartPoint":
                    value = GetStartPoint(OwnerDrawingSurface).ToString();
                    break;
                case "EndPoint":
                    value = GetEndPoint(OwnerDrawingSurface).ToString();
                    break;
                case "ArticleMarkInfoID":
                    value = ArticleMarkInfoIDByProperty.ToString();
                    break;
                // Cases with this guard match only when normalizing left the name unchanged. Any
                // other spelling of these names falls through to default and returns false.
                case "ArticleMarkBackground" when name == parameterName:
                    value = ArticleMarkBackground.ToString();
                    break;
                case "ArticleMarkSubscriptBackground" when name == parameterName:
                    value = ArticleMarkSubscriptBackground.ToString();
                    break;
                case "ArticleMarkScale" when name == parameterName:
                    value = GetArticleMarkScaleByProperty();
                    break;
                case "ArticleMarkSubscriptScale" when name == parameterName:
                    value = GetArticleMarkSubscriptScaleByProperty();
                    break;
                case "ArticleMarkSubscriptAngle" when name == parameterName:
                    value = SubscriptAngleModeType.ToString();
                    break;
                case "ArticleMarkEmptyPlumbing" when name == parameterName:
                    value = ArticleMarkEmptyPlumbing.ToString();
                    break;
                case "ArticleMarkPowerLines" when name == parameterName:
                    {
                        var ary = ArticleMarkPowerLines;
                        // An empty or missing power-line array would format as an empty string, so
                        // "0" is shown instead.
                        var elem = StringConvert.ToString<short>(ary);
                        if (string.IsNullOrEmpty(elem))
                            elem = "0";

                        value = elem;
                    }
                    break;
                case "ArticleMarkEarthLines" when name == parameterName:
                    {
                        var ary = ArticleMarkEarthLines;
                        // Earth lines get the same empty-to-"0" substitution as power lines.
                        var elem = StringConvert.ToString(ary);
                        if (string.IsNullOrEmpty(elem))
                            elem = "0";

                        value = elem;
                    }
                    break;
                case "ArticleMarkSubscript" when name == parameterName:
                    value = ArticleMarkSubScript;
                    break;
                case "ConstructDivisionID":
                    value = ConstructDivisionIDByProperty.ToString();
                    break;
                case "ArticleMarkTypeName" when name == parameterName:
                    value = ArticleMarkTypeName;
                    break;
                case "ConstructDivisionTypeName" when name == parameterName:
                    value = ConstructDivisionTypeName;
                    break;
                case "ArticleMarkSubscriptAlignment":
                    {
                        // With no article marks the value is the text of false, and the parameter
                        // still counts as found.
                        if (GetArticleMarkCount() == 0)
                        {
                            value = false.ToString();
                            break;
                        }

                        // The first mark's alignment becomes the reference, and every later mark
                        // is compared with it. For alignments A, A, B the result is an empty
                        // string, meaning mixed. A single mark yields its own alignment.
                        bool isFirst = false;
                        Alignment alignment = default(Alignment);

                        foreach (var id in GetArticleMarkIDs())
                        {
                            if (isFirst == false)
                            {
                                alignment = get_ArticleMarkSubscriptAlignment(id);
                                isFirst = true;
                                continue;
                            }

                            if (get_ArticleMarkSubscriptAlignment(id) != alignment)
                            {
                                value = "";
                                // Returning here, rather than breaking, skips the final assignment
                                // below so the empty "mixed" value survives, while still reporting
                                // that the parameter exists.
                                return true;
                            }
                        }

                        value = alignment.ToString();
                    }
                    break;
                case "ArticleMarkReverse":
                    {
                        if (GetArticleMarkCount() == 0)
                        {
                            value = false.ToString();
                            break;
                        }

                        // Same first-value-then-compare scheme as the alignment case: marks that
                        // disagree produce an empty string, and marks that all agree produce that
                        // shared flag.
                        bool isFirst = false;
                        bool frag = false;

                        foreach (var id in GetArticleMarkIDs())
                        {
                            if (isFirst == false)
                            {
                                frag = get_ArticleMarkReverse(id);
                                isFirst = true;
                                continue;
                            }

                            if (get_ArticleMarkReverse(id) != frag)
                            {
                                value = "";
                                return true;
                            }
                        }

                        value = frag.ToString();
                    }
                    break;
                case "StraightLineLength":
                    // The total length is rounded to zero decimals. The metre form below rounds
                    // first and then scales, so 1234.6 becomes 1235 and then 1.235.
                    value = Calc.Round(GetWireTotalLength(null, false, false, true), 0).ToString();
                    break;
                case "StraightLineLength_Meter":
                    value = (Calc.Round(GetWireTotalLength(null, false, false, true), 0) * 0.001).ToString();
                    break;
                case "RightAngleLength":
                    value = Calc.Round(GetWireRightAngleLength(null, false, false, true), 0).ToString();
                    break;
                case "RightAngleLength_Meter":
                    value = (Calc.Round(GetWireRightAngleLength(null, false, false, true), 0) * 0.001).ToString();
                    break;
                case "ShortestLength":
                    value = Calc.Round(GetWireShortestLength(null, false, false, true), 0).ToString();
                    break;
                case "ShortestLength_Meter":
                    value = (Calc.Round(GetWireShortestLength(null, false, false, true), 0) * 0.001).ToString();
                    break;
                case "StartSectionDistance":
                    {
                        // The section distance can come back negative, so only its magnitude is
                        // reported. For example, -1500.4 becomes 1500, or 1.5 in the metre form.
                        var abs = System.Math.Abs((double)GetWireStartSectionDistanceLength());
                        value = Calc.Round(abs, 0).ToString();
                    }
                    break;
                case "StartSectionDistance_Meter":
                    {
                        var abs = System.Math.Abs((double)GetWireStartSectionDistanceLength());
                        value = (Calc.Round(abs, 0) * 0.001).ToString();
                    }
                    break;
                case "EndSectionDistance":
                    {
                        var abs = System.Math.Abs((double)GetWireEndSectionDistanceLength());
                        value = Calc.Round(abs, 0).ToString();
                    }
                    break;
                case "EndSectionDistance_Meter":
                    {
                        var abs = System.Math.Abs((double)GetWireEndSectionDistanceLength());
                        value = (Calc.Round(abs, 0) * 0.001).ToString();
                    }
                    break;
                // The extra length from the linked facility at the start is rounded to whole
                // units. The metre variant scales that rounded figure by 0.001.
                case "StartExtraLength":
                    value = Calc.Round(
                            GetLinkedFacilityStartExtraLength(), 0)
                        .ToString();
                    break;
                case "StartExtraLength_Meter":
                    value = (Calc.Round(
                                GetLinkedFacilityStartExtraLength(), 0) * 0.001)
                        .ToString();
                    break;
                case "EndExtraLength":
                    value = Calc.Round(
                            GetLinkedFacilityEndExtraLength(), 0)
                        .ToString();
                    break;
                case "EndExtraLength_Meter":
                    value = (Calc.Round(
                                GetLinkedFacilityEndExtraLength(), 0) * 0.001)
                        .ToString();
                    break;
                case "StartLinkedPoint":
                    {
                        // The start linked point is the first search point. An empty search-point
                        // list reports that the parameter is not available.
                        PointArray linkedPoint = GetSearchPoints(OwnerDrawingSurface);
                        if (0 < linkedPoint.Count)
                        {
                            value = linkedPoint[0].ToString();
                            break;
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                case "EndLinkedPoint":
                    {
                        PointArray linkedPoint = GetSearchPoints(OwnerDrawingSurface);
                        // The last search point is used here. The bounds check can fail only when
                        // the list is empty, which makes the index -1.
                        int index = linkedPoint.Count - 1;
                        if (index > -1 && index < linkedPoint.Count)
                        {
                            value = linkedPoint[index].ToString();
                            break;
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                case "PassLinkedPoint":
                    {
                        PointArray linkedPoint = GetSearchPoints(OwnerDrawingSurface);
                        // The index comes from the raw name, so each element of the search-point
                        // list can be queried by position.
                        int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                        if (index > -1 && index < linkedPoint.Count)
                        {
                            value = linkedPoint[index].ToString();
                            break;
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                case "PassLinkedCenterPoint":
                    {
                        PointArray linkedPoint = GetSearchPoints(OwnerDrawingSurface);
                        int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                        // A segment centre needs a following point, so the upper bound is one
                        // below the point count. With 4 search points, indexes 0, 1 and 2 are
                        // accepted.
                        if (index > -1 && index < linkedPoint.Count - 1)
                        {
                            Point centerPoint = GetLine(linkedPoint, index).Middle;
                            value = centerPoint.ToString();
                            break;
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                case "OnLinkedLine":
                    {
                        PointArray linkedPoint = GetSearchPoints(OwnerDrawingSurface);
                        int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                        // The line is built from the search points, so the bound comes from them
                        // and the last point cannot start a segment.
                        if (index > -1 && index < linkedPoint.Count - 1)
                        {
                            // The interpolation ratio also comes from the raw name and is passed
                            // straight to Line.Lerp.
                            double lerpRatio = StringConvert.GetParameterBracketToDouble(name, 0);
                            Point p = GetLine(linkedPoint, index).Lerp(lerpRatio);
                            value = p.ToString();
                            break;
                        }
                        return false;
                    }
                case "OnLinkedBezier":
                    {
                        // Bézier segments are built from the same search points. A null or empty
                        // result means there is nothing to interpolate, so the parameter is
                        // reported as unavailable.
                        var beziers = GetBeziers(GetSearchPoints(OwnerDrawingSurface));
                        if (beziers == null || beziers.Count == 0)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        var index = StringConvert.GetParameterParenthesisToInt(name, 0);
                        // Here the index is bounded by the number of Bézier segments, not by the
                        // number of points.
                        if (index > -1 && index < beziers.Count)
                        {
                            var lerpRatio = StringConvert.GetParameterBracketToDouble(name, 0);
                            Point p = beziers[index].Lerp(lerpRatio);
                            value = p.ToString();
                            break;
                        }

                        GC.KeepAlive(this);
                        return false;
                    }
                case "PassPoint":
                    {
                        int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                        // Unlike the Linked cases, this one indexes the wire's own Points, not the
                        // search points computed from the drawing surface.
                        if (index > -1 && index < Points.Count)
                        {
                            value = Points[index].ToString();
                            break;
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                case "PassCenterPoint":
                    {
                        int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                        // Segment indexes for the wire's own lines are bounded by GetLineCount, so
                        // an out-of-range index reports the parameter as unavailable.
                        if (index > -1 && index < GetLineCount())
                        {
                            Point centerPoint = GetLine(index).Middle;
                            value = centerPoint.ToString();
                            break;
                        }
                        return false;
                    }
                case "OnLine":
                    {
                        int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                        if (index > -1 && index < GetLineCount())
                        {
                            double lerpRatio = StringConvert.GetParameterBracketToDouble(name, 0);
                            Point p = GetLine(index).Lerp(lerpRatio);
                            value = p.ToString();
                            break;
                        }
                        return false;
                    }
                case "ElWireStartLinkedPoint":
                case "ElWireEndLinkedPoint":
                case "ElWireStartOnLinkedLine":
                case "ElWireEndOnLinkedLine":
                case "ElWireStartOnLinkedLineCenter":
                case "ElWireEndOnLinkedLineCenter":
                    {
                        // GetLinkPoints fills these references. The start and end facility
                        // entities stay null when no facility is linked at that end.
                        Primitives.Primitives electric = null;
                        Primitives.Primitives commonConstruction = null;
                        FacilityEntity startEntity = null;
                        FacilityEntity endEntity = null;
                        Point endLinkedPoint = Point.Empty;
                        Point startLinkedPoint = Point.Empty;
                        // Empty start and end points are passed in, so the link points come only
                        // from the wire and the surface lookup, not from caller-supplied
                        // endpoints.
                        PointArray points =
                            GetLinkPoints(OwnerDrawingSurface, startLinkedPoint, endLinkedPoint, true, ref electric,
                                ref commonConstruction, ref startEntity, ref endEntity);
                        // The link points are computed once, and then the original normalized name
                        // picks which end and which measure to report.
                        switch (parameterName)
                        {
                            case "ElWireStartLinkedPoint":
                                {
                                    // Without a linked facility at the start, this end has no
                                    // point to report, so false is returned.
                                    if (startEntity == null)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    value = startEntity.BasePoint.ToString();
                                    break;
                                }
                            case "ElWireEndLinkedPoint":
                                {
                                    if (endEntity == null)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    value = endEntity.BasePoint.ToString();
                                    break;
                                }
                            case "ElWireStartOnLinkedLine":
                                {
                                    if (startEntity == null)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    // The line runs from the start facility's base point to the
                                    // wire's first link point, and the ratio taken from the name
                                    // is interpolated along it.
                                    double lerpRatio = StringConvert.GetParameterBracketToDouble(name, 0);
                                    Point p0 = points[0];
                                    Point p1 = startEntity.BasePoint;
                                    Point p = new Line(p1, p0).Lerp(lerpRatio);
                                    value = p.ToString();
                                    break;
                                }
                            case "ElWireEndOnLinkedLine":
                                {
                                    if (endEntity == null)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    double lerpRatio = StringConvert.GetParameterBracketToDouble(name, 0);
                                    // The end variant uses the last link point together with the
                                    // end facility's base point.
                                    Point p0 = points[points.Count - 1];
                                    Point p1 = endEntity.BasePoint;
                                    Point p = new Line(p1, p0).Lerp(lerpRatio);
                                    value = p.ToString();
                                    break;
                                }
                            case "ElWireStartOnLinkedLineCenter":
                                {
                                    if (startEntity == null)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    // The centre variant takes the midpoint of the same
                                    // facility-to-first-link-point line instead of interpolating
                                    // along it.
                                    Point p0 = points[0];
                                    Point p1 = startEntity.BasePoint;
                                    Point p = new Line(p1, p0).Middle;
                                    value = p.ToString();
                                    break;
                                }
                            case "ElWireEndOnLinkedLineCenter":
                                {
                                    if (endEntity == null)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    // This is the midpoint of the line from the end facility's
                                    // base point to the last link point.
                                    Point p0 = points[points.Count - 1];
                                    Point p1 = endEntity.BasePoint;
                                    Point p = new Line(p1, p0).Middle;
                                    value = p.ToString();
                                    break;
                                }
                        }
                    }
                    // Every one of the six grouped names is handled by the inner switch, so
                    // reaching this break means the value was set.
                    break;
                // Unknown names land here, and so do guarded names whose raw form differed from
                // the normalized form.
                default:
                    GC.KeepAlive(this);
                    return false;
            }

            // Reaching this point means a case assigned the value.
            return true;
        }

        /// <summary>
        /// <para>属性を設定する。</para>
        /// <para>戻り値はエラーの有無であり、falseがエラー。</para>
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="value">属性値</param>
        /// <returns>戻り値はエラーの有無であり、falseがエラー</returns>
        public override bool SetParameter(string name, string value)
        {
            // The base class gets the first chance. Only names it does not accept are matched
            // below, and they are compared by exact raw string with no normalization.
            if (base.SetParameter(name, value))
                return true;

            if (name == "PenColor")
            {
                PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "CGColor")
            {
                CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "BendRadius")
            {
                BendRadius = StringConvert.ToDouble(value);
            }
            else if (name == "IsCurve")
            {
                IsCurve = StringConvert.ToBoolean(value);
            }
            else if (name == "DisableAutoOffsetS")
            {
                DisableAutoOffsetS = StringConvert.ToBoolean(value);
            }
            else if (name == "DisableAutoOffsetE")
            {
                DisableAutoOffsetE = StringConvert.ToBoolean(value);
            }
            else if (name == "StartGap")
            {
                // Gaps go through SetStartGap and SetEndGap, not through a field, and the first
                // argument is passed as 0.
                SetStartGap(0, StringConvert.ToDouble(value));
            }
            else if (name == "EndGap")
            {
                SetEndGap(0, StringConvert.ToDouble(value));
            }
            else if (name == "OmitMarkTypeEdgeS")
            {
                ValleLia.Drawing.ElectricWireMark.Type type = StringConvert.ToEnum<ValleLia.Drawing.ElectricWireMark.Type>(value);
                // The old start type is read before it is overwritten. Only a change from None to
                // a real mark type resets BoardNameS to AutoBoardNameKey. Switching between two
                // real types, or back to None, keeps the existing board name.
                if (OmitMarkTypeS.Equals(ValleLia.Drawing.ElectricWireMark.Type.None) == true
                    && type.Equals(ValleLia.Drawing.ElectricWireMark.Type.None) == false)
                {
                    BoardNameS = AutoBoardNameKey;
                }

                // This assignment must come after the check above, or the None test would see the
                // new value and the board name reset would never happen.
                OmitMarkTypeS = type;
            }
            else if (name == "OmitMarkTypeEdgeE")
            {
                ValleLia.Drawing.ElectricWireMark.Type type = StringConvert.ToEnum<ValleLia.Drawing.ElectricWireMark.Type>(value);
                if (OmitMarkTypeE.Equals(ValleLia.Drawing.ElectricWireMark.Type.None) == true
                    && type.Equals(ValleLia.Drawing.ElectricWireMark.Type.None) == false)
                {
                    // The end side mirrors the start side: BoardNameE is reset only when the end
                    // type leaves None.
                    BoardNameE = AutoBoardNameKey;
                }

                OmitMarkTypeE = type;
            }
            else if (name == "BoardName")
            {
                BoardName = value;
            }
            else if (name == "BoardNameS")
            {
                BoardNameS = value;
            }
            else if (name == "BoardNameE")
            {
                BoardNameE = value;
            }
            else if (name == "CircuitType")
            {
                CircuitType = StringConvert.ToEnum<ElectricCircuitType>(value);
            }
            else if (name == "CircuitNumberName")
            {
                CircuitNumberName = value;
            }
            else if (name == "CircuitNumberSubScript")
            {
                CircuitNumberSubScript = value;
            }
            else if (name == "CircuitNumberSubScript2")
            {
                CircuitNumberSubScript2 = value;
            }
            else if (name == "CircuitNumberSubScript3")
            {
                CircuitNumberSubScript3 = value;
            }
            else if (name == "BaseFloorName")
            {
                BaseFloorName = value;
            }
            else if (name == "FloorHeight")
            {
                // FloorHeight writes Interval unrounded, although GetParameter reports it rounded.
                // The metre and length names have no branch here, so setting them returns false.
                Interval = StringConvert.ToDouble(value);
            }
            else if (name == "BasePoint")
            {
                // The base point is parsed from its text form and assigned whole.
                Point p = Point.Parse(value);
                BasePoint = p;
            }
            else if (name == "ArticleMarkInfoID")
            {
                // These names go through the ByProperty setters. The ...ForRead names further down
                // write ArticleMarkInfoID and ConstructDivisionID directly instead.
                ArticleMarkInfoIDByProperty = StringConvert.ToUInt32(value);
            }
            else if (name == "ArticleMarkBackground")
            {
                ArticleMarkBackground = StringConvert.ToBoolean(value);
            }
            else if (name == "ArticleMarkSubscriptBackground")
            {
                ArticleMarkSubscriptBackground = StringConvert.ToBoolean(value);
            }
            else if (name == "ArticleMarkScale")
            {
                SetArticleMarkScaleByProperty(value);
            }
            else if (name == "ArticleMarkSubscriptScale")
            {
                SetArticleMarkSubscriptScaleByProperty(value);
            }
            else if (name == "ArticleMarkSubscriptAngle")
            {
                SubscriptAngleModeType = StringConvert.ToEnum<SubscriptAngleMode>(value);
            }
            else if (name == "ArticleMarkEmptyPlumbing")
            {
                // These four article-mark values are kept only while ArticleMarkInfoID is above
                // zero. Otherwise they are cleared to false, an empty array or an empty string.
                // When values are applied in bulk, the mark ID must therefore already be set, or
                // these values are lost.
                ArticleMarkEmptyPlumbing = ArticleMarkInfoID > 0 ? StringConvert.ToBoolean(value) : false;
            }
            else if (name == "ArticleMarkPowerLines")
            {
                ArticleMarkPowerLines = StringConvert.ToInt16Array(ArticleMarkInfoID > 0 ? value : string.Empty);
            }
            else if (name == "ArticleMarkEarthLines")
            {
                ArticleMarkEarthLines = StringConvert.ToInt16Array(ArticleMarkInfoID > 0 ? value : string.Empty);
            }
            else if (name == "ArticleMarkSubscript")
            {
                ArticleMarkSubScript = ArticleMarkInfoID > 0 ? value : string.Empty;
            }
            else if (name == "ConstructDivisionID")
            {
                ConstructDivisionIDByProperty = StringConvert.ToUInt32(value);
            }
            else if (name == "ArticleMarkInfoIDForRead")
            {
                // The ...ForRead names are not offered in either name list below, so they are
                // reached only by callers that pass them explicitly.
                ArticleMarkInfoID = StringConvert.ToUInt32(value);
            }
            else if (name == "ConstructDivisionIDForRead")
            {
                ConstructDivisionID = StringConvert.ToUInt32(value);
            }
            else if (name == "ArticleMarkReverse")
            {
                // The same parsed value is applied to every article mark. With no marks nothing
                // changes, but the call still reports success.
                var ids = GetArticleMarkIDs();
                foreach (var id in ids)
                    set_ArticleMarkReverse(id, StringConvert.ToBoolean(value));
            }
            else if (name == "ArticleMarkSubscriptAlignment")
            {
                var ids = GetArticleMarkIDs();
                // Every mark receives the same subscript alignment, so a "mixed" state reported by
                // GetParameter becomes uniform after a set.
                foreach (var id in ids)
                    set_ArticleMarkSubscriptAlignment(id, StringConvert.ToEnum<Alignment>(value));
            }
            else
            {
                // Unknown names return false, which this method's contract treats as an error.
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 属性を一括で設定した時に、属性値をチェックするための処理
        /// </summary>
        /// <param name="errs">エラー発生時に出力された文字列</param>
        /// <returns>戻り値はエラーの有無であり、falseがエラー</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            // No cross-parameter validation is done: errs is left untouched and the result is
            // always true.
            return true;
        }

        /// <summary>
        /// エンティティの属性でリンク先となりうる属性の名称を返す
        /// </summary>
        /// <returns>エンティティの属性でリンク先となりうる属性の名称を返す</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // The base link list is extended in place. Common.ViewportName is dropped because it
            // is not offered as a link target for wires.
            StringCollection parameterNames = base.GetParameterNamesOfParameterLink();

            parameterNames.Remove("Common.ViewportName");
            parameterNames.Add("Design.PenColor");
            parameterNames.Add("Design.PenWidth");
            parameterNames.Add("Design.CGColor");
            parameterNames.Add("ElParentBoard.BoardName");
            parameterNames.Add("ElParentBoard.CircuitType");
            parameterNames.Add("ElParentBoard.CircuitNumberName");
            parameterNames.Add("ElParentBoard.CircuitNumberSubScript");
            parameterNames.Add("ElParentBoard.CircuitNumberSubScript2");
            parameterNames.Add("ElParentBoard.CircuitNumberSubScript3");
            parameterNames.Add("ElWire.OmitMarkTypeEdgeS");
            parameterNames.Add("ElWire.OmitMarkTypeEdgeE");
            parameterNames.Add("ElWire.BendRadius");
            parameterNames.Add("ElWire.IsCurve");
            parameterNames.Add("ElWire.DisableAutoOffsetS");
            parameterNames.Add("ElWire.DisableAutoOffsetE");
            parameterNames.Add("ElWire.StartGap");
            parameterNames.Add("ElWire.EndGap");
            // Per-end board names are link targets only while that end shows an omit mark,
            // matching the board-name reset that SetParameter performs when a mark type is first
            // chosen.
            if (OmitMarkTypeS.Equals(ElectricWireMark.Type.None) == false)
            {
                parameterNames.Add("ElWire.BoardNameS");
            }

            if (OmitMarkTypeE.Equals(ElectricWireMark.Type.None) == false)
            {
                parameterNames.Add("ElWire.BoardNameE");
            }

            parameterNames.Add("FloorAndHeight.BaseFloorName");
            parameterNames.Add("FloorAndHeight.FloorHeight");
            parameterNames.Add("Geometry.BasePoint");
            // This list leaves out the article-mark background, scale and subscript-angle entries
            // and all aggregate lengths, which GetPropertyIDs does include.
            parameterNames.Add("ElWire.ArticleMarkInfoID");
            parameterNames.Add("ElWire.ArticleMarkEmptyPlumbing");
            parameterNames.Add("ElWire.ArticleMarkPowerLines");
            parameterNames.Add("ElWire.ArticleMarkEarthLines");
            parameterNames.Add("ElWire.ArticleMarkSubscript");
            parameterNames.Add("ElWire.ConstructDivisionID");

            GC.KeepAlive(this);
            return parameterNames;
        }

        /// <summary>
        /// 属性表示に使用する属性を取得
        /// </summary>
        /// <param name="arg">引数</param>
        /// <returns>属性表示に使用する属性リスト</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Display IDs start from the base list and follow the same viewport removal and
            // conditional board-name rules as the link list.
            StringCollection propertyIDs = base.GetPropertyIDs(arg);

            propertyIDs.Remove("Common.ViewportName");
            propertyIDs.Add("Design.PenColor");
            propertyIDs.Add("Design.PenWidth");
            propertyIDs.Add("Design.CGColor");
            propertyIDs.Add("ElParentBoard.BoardName");
            propertyIDs.Add("ElParentBoard.CircuitType");
            propertyIDs.Add("ElParentBoard.CircuitNumberName");
            propertyIDs.Add("ElParentBoard.CircuitNumberSubScript");
            propertyIDs.Add("ElParentBoard.CircuitNumberSubScript2");
            propertyIDs.Add("ElParentBoard.CircuitNumberSubScript3");
            propertyIDs.Add("ElWire.OmitMarkTypeEdgeS");
            propertyIDs.Add("ElWire.OmitMarkTypeEdgeE");
            propertyIDs.Add("ElWire.BendRadius");
            propertyIDs.Add("ElWire.IsCurve");
            propertyIDs.Add("ElWire.DisableAutoOffsetS");
            propertyIDs.Add("ElWire.DisableAutoOffsetE");
            propertyIDs.Add("ElWire.StartGap");
            propertyIDs.Add("ElWire.EndGap");
            if (OmitMarkTypeS.Equals(ElectricWireMark.Type.None) == false)
            {
                propertyIDs.Add("ElWire.BoardNameS");
            }

            if (OmitMarkTypeE.Equals(ElectricWireMark.Type.None) == false)
            {
                propertyIDs.Add("ElWire.BoardNameE");
            }

            propertyIDs.Add("FloorAndHeight.BaseFloorName");
            propertyIDs.Add("FloorAndHeight.FloorHeight");
            propertyIDs.Add("Geometry.BasePoint");
            propertyIDs.Add("ElWire.ArticleMarkInfoID");
            propertyIDs.Add("ElWire.ArticleMarkBackground");
            propertyIDs.Add("ElWire.ArticleMarkSubscriptBackground");
            propertyIDs.Add("ElWire.ArticleMarkScale");
            propertyIDs.Add("ElWire.ArticleMarkSubscriptScale");
            propertyIDs.Add("ElWire.ArticleMarkSubscriptAngle");
            propertyIDs.Add("ElWire.ArticleMarkEmptyPlumbing");
            propertyIDs.Add("ElWire.ArticleMarkPowerLines");
            propertyIDs.Add("ElWire.ArticleMarkEarthLines");
            propertyIDs.Add("ElWire.ArticleMarkSubscript");
            propertyIDs.Add("ElWire.ConstructDivisionID");
            // Aggregate lengths are listed unless the wire is marked NonAggregate and the caller
            // has not asked to ignore that flag. AggregateUnit is removed only in the branch where
            // these lengths are added.
            if (this.NonAggregate == false || arg.IgnoreNonAggregate == true)
            {
                propertyIDs.Add("Aggregate.StraightLineLength");
                propertyIDs.Add("Aggregate.RightAngleLength");
                propertyIDs.Add("Aggregate.ShortestLength");
                propertyIDs.Add("Aggregate.StartSectionDistance");
                propertyIDs.Add("Aggregate.EndSectionDistance");
                propertyIDs.Add("Aggregate.StartExtraLength");
                propertyIDs.Add("Aggregate.EndExtraLength");
                propertyIDs.Remove("Aggregate.AggregateUnit");
            }
            GC.KeepAlive(this);
            return propertyIDs;
        }
    }
}
