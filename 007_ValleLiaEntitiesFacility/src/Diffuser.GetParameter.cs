/*
 * Answers named parameter requests for a diffuser item as strings, covering every diffuser kind
 * the class handles. Names are checked in a fixed order. Shared names and diffuser-list columns
 * return at once, then base.GetParameter gets its turn, then blocks gated by the item's kind
 * (smoke, anemo, pan, register, hood, linear, gallery) and the box-related names fill value and
 * set found. A name handled early never reaches a later check, so the position of a branch decides
 * which answer wins. Several names are answered by calling GetParameter again with another name.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;


namespace ValleLia.Entities.Facility
{
    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale,IDordeNoExport, ISmokeExhaustDiffuser
    {
        /// <summary>
        /// The bool result is marshalled as a one-byte value when this override is reached through
        /// interop. The GC.KeepAlive(this) calls before the returns keep the instance reachable up
        /// to that point and do not affect the result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            // Accumulates across the kind-specific blocks after the base call. A name that none of
            // them recognises leaves it false, and false is what the method returns at the end.
            bool found = false;
            // This first group returns immediately. These names therefore win over
            // base.GetParameter and over every kind-specific block further down.
            if (name == "OldFormatedSize")
            {
                value = this.OldFormatedSize;
                return true;
            }
            if (name == "FormatedSize")
            {
                value = this.FormatedSize;
                return true;
            }
            // The four CenterLineEdgePoint names are answered for every kind, using the point's
            // own ToString format.
            if (name == "CenterLineEdgePointRight")
            {
                var point_0 = this.CenterLineEdgePointRight;
                value = point_0.ToString();
                GC.KeepAlive(this);
                return true;
            }
            if (name == "CenterLineEdgePointLeft")
            {
                var point_0 = this.CenterLineEdgePointLeft;
                value = point_0.ToString();
                GC.KeepAlive(this);
                return true;
            }
            if (name == "CenterLineEdgePointTop")
            {
                var point_0 = this.CenterLineEdgePointTop;
                value = point_0.ToString();
                GC.KeepAlive(this);
                return true;
            }
            if (name == "CenterLineEdgePointBottom")
            {
                var point_0 = this.CenterLineEdgePointBottom;
                value = point_0.ToString();
                GC.KeepAlive(this);
                return true;
            }
            // This alias exists only for smoke kinds. The recursive call restarts the whole lookup
            // under the name "給排の区別", which no branch here matches by name, so it is answered by
            // base.GetParameter or a later block. For other kinds the alias falls through and is
            // looked up literally.
            if (this.IsSmoke() || this.IsSmoke2())
            {
                if (name == "給排の区別(排煙口)")
                {
                    GC.KeepAlive(this);
                    return GetParameter("給排の区別", ref value);
                }
            }
            // Always answers an empty string and true, so a PurposeType value from
            // base.GetParameter is never reached.
            if (name == "PurposeType")
            {
                value = "";
                GC.KeepAlive(this);
                return true;
            }
            // The three sizes come from the box's own parameters, using names chosen per box by
            // the GetBoxParameterName helpers. For example, width 500, height 300 and depth 250
            // give "500×300×250H".
            if (name == "ChamberAggregateSizeForDiffuserList")
            {
                // With no box, this and the other chamber list names still return true, but with
                // an empty string.
                var box = this.DiffuserListGetBox();
                if (box != null)
                {
                    var w = ValleLia.Math.StringConvert.ToDouble(box.GetParameter(GetBoxParameterNameWidthSizeL(box)));
                    var h = ValleLia.Math.StringConvert.ToDouble(box.GetParameter(GetBoxParameterNameHeightSizeW(box)));
                    var d = ValleLia.Math.StringConvert.ToDouble(box.GetParameter(GetBoxParameterNameDepthSizeH(box)));
                    // Interpolating doubles uses the current culture's number formatting.
                    value = $"{w}×{h}×{d}H";
                }
                else
                {
                    value = "";
                }
                GC.KeepAlive(this);
                return true;
            }
            // Both the box and its purpose may be missing. Either gap gives an empty string rather
            // than falling through to later lookups.
            if (name == "ChamberPurposeCodeForDiffuserList")
            {
                var box = this.DiffuserListGetBox();
                if (box != null)
                {
                    var purpose = box.GetPurpose();
                    if (purpose != null)
                    {
                        value = purpose.GetNoteTextCode();
                    }
                    else
                    {
                        value = "";
                    }
                }
                else
                {
                    value = "";
                }
                GC.KeepAlive(this);
                return true;
            }
            // The ChamberID, InsulationThickness and BoxInsulationType names below all read from
            // the box found by DiffuserListGetBox.
            if (name == "ChamberID")
            {
                var box = this.DiffuserListGetBox();
                if (box != null)
                {
                    // Formatting with "{0}" gives the same text as calling ToString on the ID.
                    var sValue = "{0}";
                    value = string.Format(sValue, box.ID);
                }
                else
                {
                    value = "";
                }
                GC.KeepAlive(this);
                return true;
            }
            // Unlike the other chamber names, a missing box does not give an empty string here.
            // The diffuser's own InsulationThickness is used instead.
            if (name == "InsulationThickness")
            {
                var box = this.DiffuserListGetBox();
                if (box != null)
                {
                    var sValue = "{0}";
                    value = string.Format(sValue, box.InsulationThickness);
                }
                else
                {
                    value = this.InsulationThickness.ToString();
                }
                GC.KeepAlive(this);
                return true;
            }
            if (name == "BoxInsulationTypeForDiffuserList")
            {
                var box = this.DiffuserListGetBox();
                if (box != null)
                {
                    var sValue = "{0}";
                    value = string.Format(sValue, box.InsulationType);
                }
                else
                {
                    value = "";
                }
                GC.KeepAlive(this);
                return true;
            }
            
            // Reads the purpose of the diffuser itself, not of its box. A missing purpose gives an
            // empty string.
            if (name == "DiffuserPurposeTypeForDiffuserList")
            {
                var purpose = this.GetPurpose();
                if (purpose != null)
                {
                    value = purpose.PurposeType;
                }
                else
                {
                    value = "";
                }
                GC.KeepAlive(this);
                return true;
            }
            // PurposeCode, EntityTypeName and PartsFolderID pass a single member straight through
            // and return true.
            if (name == "PurposeCode")
            {
                value = GetPurposeCode();
                return true;
            }
            if (name == "EntityTypeName")
            {
                value = this.EntityTypeName;
                return true;


            }
            if (name == "PartsFolderID")
            {
                value = this.PartsFolderID;
                return true;
            }
            // For Gallery2 items, all nine purpose names give the same purpose ID. The stored
            // purposeID wins when it is non-zero. Otherwise the ID of GetGallery2Purpose is used,
            // and an empty string when that is null.
            if (this.IsGallery2())
            {
                if (name == "Purpose" || name == "PurposePipe" || name == "PurposeDuct" || name == "PurposeElRack" ||
                    name == "PurposeElDuct" || name == "PurposeElLaceway" || name == "PurposeElBusduct" ||
                    name == "PurposeElCablePipe" || name == "PurposeElPipe")
                {
                    var id = purposeID;
                    if (id != 0)
                    {
                        value = id.ToString();
                    }
                    else
                    {
                        var purpose = this.GetGallery2Purpose();
                        if (purpose != null)
                        {
                            value = purpose.ID.ToString();
                        }
                        else
                        {
                            value = "";
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // Only weather covers map "型番" to FormatedSize. For every other kind the name
            // continues to the base lookup.
            if (this.IsWeatherCover() && name =="型番")
            {
                value = this.FormatedSize;
                return true;
            }
            // Returns only for a positive area. A zero or negative result from
            // GetPropertySurfaceArea falls through, so the base class answers both names instead.
            if (name == "有効面積" || name == "ParameterWithUnit_有効面積[㎡]")
            {
                var condition = GetPropertySurfaceArea();
                if (condition > 0)
                {
                    value = condition.ToString();
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // Everything the base class handles stops here. The blocks below only ever see names
            // the base class left unanswered.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            // These two branches set found but do not return. Execution continues through the
            // kind-specific blocks, which only overwrite value when their own names match.
            if (name == "PartsSubSetCode")
            {
                found = true;
                value = PartsSubSetCode;
            }
            else if (name == "PartsReverse")
            {
                found = true;
                // Reports the X-reverse flag of the parts alignment as a bool string.
                var alignmentInfo = this.PartsAlignmentInfo;
                value = alignmentInfo.ReverseX.ToString();
            }
            else if (name == "HideCenterLine")
            {
                // The answer depends on CurrentViewportID, so the same item can report different
                // values in different viewports.
                var hide = IsHideCenterLine(CurrentViewportID);
                value = hide.ToString();
                GC.KeepAlive(this);
                return true;

            }
            // For these four kinds, the connectable box's planes are read by index: Upper 0, Lower
            // 1, Back 2, Left 3, Front 4, Right 5.
            if (this.IsAnemo() || this.IsPan() || this.IsRegister() || this.IsSmoke())
            {
                if (name == "CenterPointOfBoxUpper")
                {
                    found = true;
                    var box = GetConnectableBox();
                    var plane = box.get_Plane(0);
                    value = plane.Center.ToString();
                }
                else if (name == "CenterPointOfBoxLower")
                {
                    found = true;
                    var box = GetConnectableBox();
                    var plane = box.get_Plane(1);
                    value = plane.Center.ToString();

                }
                else if (name == "CenterPointOfBoxBack")
                {
                    found = true;
                    var box = GetConnectableBox();
                    var plane = box.get_Plane(2);
                    value = plane.Center.ToString();

                }
                else if (name == "CenterPointOfBoxLeft")
                {
                    found = true;
                    var box = GetConnectableBox();
                    var plane = box.get_Plane(3);
                    value = plane.Center.ToString();

                }
                else if (name == "CenterPointOfBoxFront")
                {
                    found = true;
                    var box = GetConnectableBox();
                    var plane = box.get_Plane(4);
                    value = plane.Center.ToString();

                }
                else if (name == "CenterPointOfBoxRight")
                {
                    found = true;
                    var box = GetConnectableBox();
                    var plane = box.get_Plane(5);
                    value = plane.Center.ToString();
                }
                // This also returns for PartsSubSetCode and PartsReverse when the item is one of
                // these four kinds, since found was already set above.
                if (found)
                {
                    GC.KeepAlive(this);
                    return found;
                }
            }

            // GetAnemoSearchPoint is on the left of the ||, so it is always called even if found
            // is already true. An earlier true is kept either way. Swapping the operands would
            // skip the call through short-circuiting.
            if (this.IsAnemo() || this.IsPan() || this.IsAnemo2() || this.IsPan2())
            {
                found = GetAnemoSearchPoint(name, ref value) || found;
            }
            // Same accumulation pattern as above, for register and smoke kinds, including their
            // "2" variants.
            if (this.IsRegister() || this.IsSmoke() || this.IsRegister2() || this.IsSmoke2())
            {
                found = GetRegisterSearchPoint(name, ref value) || found;
            }
            // The hood's lower rectangle is built before any name is checked. It uses the
            // alignment normal and vector and the "横" and "縦" properties as width and height.
            if (this.IsHood())
            {
                Rectangle rectangle = default;

                // The rectangle centre sits below the alignment point along Normal by the "高さ"
                // value. For example, point (0,0,3000), normal (0,0,1) and 高さ 200 give a centre of
                // (0,0,2800).
                double d = ValleLia.Math.StringConvert.ToDouble(base.GetPropertyValue("高さ"));
                var alignmentInfo = PartsAlignmentInfo;
                Point offset = alignmentInfo.Normal * d;
                alignmentInfo = PartsAlignmentInfo;
                Point lowerCenter = alignmentInfo.Point - offset;
                rectangle.Center = lowerCenter;
                alignmentInfo = PartsAlignmentInfo;
                Point normal = alignmentInfo.Normal;
                rectangle.Normal = normal;
                alignmentInfo = PartsAlignmentInfo;
                Point vector = alignmentInfo.Vector;
                rectangle.Vector = vector;
                rectangle.Width = ValleLia.Math.StringConvert.ToDouble(base.GetPropertyValue("横"));
                rectangle.Height = ValleLia.Math.StringConvert.ToDouble(base.GetPropertyValue("縦"));
                // The W(横), H(縦) and D(厚み) names are aliases answered by recursing with "横", "縦"
                // and "高さ".
                if (name == "W(横)")
                {
                    GC.KeepAlive(this);
                    return GetParameter("横", ref value);
                }
                if (name == "H(縦)")
                {
                    GC.KeepAlive(this);
                    return GetParameter("縦", ref value);
                }
                if (name == "D(厚み)")
                {
                    GC.KeepAlive(this);
                    return GetParameter("高さ", ref value);
                }
                // Sets found without returning. Later checks in this block compare other names, so
                // value keeps the taper flag.
                if (name == "Taper")
                {
                    found = true;
                    var tapper = HoodTaper;
                    value = tapper.ToString();
                }



                // Indices 0 to 3 of this array are read as the RightTop, LeftTop, LeftBottom and
                // RightBottom points of the lower rectangle.
                var array = rectangle.GetEdgePointArray();
                // box1 supplies the upper edge points (edges 4 to 7) and the upper centre lines.
                // box2 supplies the side planes.
                var box1 = GetConnectableBox();
                var box2 = GetConnectableBox();
                // A tapered hood takes box2's width and height from "W2(横)" and "H2(縦)", so the
                // side-plane points below follow the tapered size.
                if (HoodTaper)
                {
                    double d2 = ValleLia.Math.StringConvert.ToDouble(base.GetPropertyValue("W2(横)"));
                    double d3 = ValleLia.Math.StringConvert.ToDouble(base.GetPropertyValue("H2(縦)"));
                    box2.Width = d2;
                    box2.Height = d3;
                }
                if (name == "RightTopPointOfHoodLower")
                {
                    found = true;
                    Point delatpoint = array[0];
                    value = delatpoint.ToString();
                }
                else if (name == "LeftTopPointOfHoodLower")
                {
                    found = true;
                    Point delatpoint = array[1];
                    value = delatpoint.ToString();
                }
                else if (name == "LeftBottomPointOfHoodLower")
                {
                    found = true;
                    Point delatpoint = array[2];
                    value = delatpoint.ToString();
                }
                else if (name == "RightBottomPointOfHoodLower")
                {
                    found = true;
                    Point delatpoint = array[3];
                    value = delatpoint.ToString();
                }
                else if (name == "RightTopPointOfHoodUpper")
                {
                    found = true;
                    Point delatpoint = box1.get_Edge(4);
                    value = delatpoint.ToString();
                }
                else if (name == "LeftTopPointOfHoodUpper")
                {
                    found = true;
                    Point delatpoint = box1.get_Edge(5);
                    value = delatpoint.ToString();
                }
                else if (name == "LeftBottomPointOfHoodUpper")
                {
                    found = true;
                    Point delatpoint = box1.get_Edge(6);
                    value = delatpoint.ToString();
                }
                else if (name == "RightBottomPointOfHoodUpper")
                {
                    found = true;
                    Point delatpoint = box1.get_Edge(7);
                    value = delatpoint.ToString();
                }
                else if (name.StartsWith("CenterLineOf"))
                {
                    // The value handed to Lerp is taken from the name by
                    // GetParameterBracketToDouble. All CenterLineOf branches in this block use the
                    // same value.
                    var parameterBracketToDouble = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 0);
                    var point = default(Point);
                    if (name.StartsWith("CenterLineOfUpper"))
                    {
                        var lineTop = box1.get_EdgeLine(7);
                        var point2 = lineTop.Middle;
                        var lineBottom = box1.get_EdgeLine(5);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                        found = true;
                    }
                    else if (name.StartsWith("CenterLineOfVerticalUpper"))
                    {
                        var lineTop = box1.get_EdgeLine(6);
                        var point2 = lineTop.Middle;
                        var lineBottom = box1.get_EdgeLine(4);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                        found = true;
                    }
                    else
                    {
                        // Entry i of listH and listV both map to the box2 plane with index i + 2.
                        var listH = new string[]
                        {
            "CenterLineOfFront",
            "CenterLineOfLeft",
            "CenterLineOfBack",
            "CenterLineOfRight"
                        };
                        var listV = new string[]
                        {
            "CenterLineOfVerticalFront",
            "CenterLineOfVerticalLeft",
            "CenterLineOfVerticalBack",
            "CenterLineOfVerticalRight"
                        };
                        // The plane index starts at 2 and rises with i. Front uses plane 2, Left
                        // 3, Back 4 and Right 5. For example, "CenterLineOfBack..." matches at i =
                        // 2 and reads plane 4.
                        var i2 = 2;
                        for (var i = 0; i < 4; i++)
                        {
                            if (name.StartsWith(listH[i]))
                            {
                                var planeH = box2.get_Plane(i2);
                                var lineRight = planeH.get_EdgeLine(3);
                                var pointRight = lineRight.Middle;
                                var planeL = box2.get_Plane(i2);
                                var lineLeft = planeL.get_EdgeLine(1);
                                var pointLeft = lineLeft.Middle;
                                Line line = new Line(pointLeft, pointRight);
                                point = line.Lerp(parameterBracketToDouble);
                                found = true;
                                break;


                            }
                            else if (name.StartsWith(listV[i]))
                            {
                                var planeH = box2.get_Plane(i2);
                                var line1 = planeH.get_EdgeLine(2);
                                var pointTop = line1.Middle;
                                var planeL = box2.get_Plane(i2);
                                var line2 = planeL.get_EdgeLine(0);
                                var pointBottom = line2.Middle;
                                Line line = new Line(pointBottom, pointTop);
                                point = line.Lerp(parameterBracketToDouble);
                                found = true;
                                break;

                            }
                            i2++;
                        }

                    }
                    // value is written only when a prefix matched. An unmatched "CenterLineOf..."
                    // name leaves value untouched and found as it was.
                    if (found)
                    {
                        value = point.ToString();
                    }
                }
                else
                {
                    // CenterPointOf names use the same plane indices as the side centre lines
                    // above: Front 2, Left 3, Back 4, Right 5, all on box2.
                    var listP = new string[]
                    {
 "CenterPointOfFront",
 "CenterPointOfLeft",
 "CenterPointOfBack",
 "CenterPointOfRight"
                    };
                    if (name == listP[0])
                    {
                        found = true;
                        var plane = box2.get_Plane(2);
                        value = plane.Center.ToString();
                    }
                    else if (name == listP[1])
                    {
                        found = true;
                        var plane = box2.get_Plane(3);
                        value = plane.Center.ToString();

                    }
                    else if (name == listP[2])
                    {
                        found = true;
                        var plane = box2.get_Plane(4);
                        value = plane.Center.ToString();

                    }
                    else if (name == listP[3])
                    {
                        found = true;
                        var plane = box2.get_Plane(5);
                        value = plane.Center.ToString();
                    }
                }

            }
            // Linear kinds add their own search points, with the same call-then-or order that
            // keeps the call from being skipped.
            if (this.IsLinear() || this.IsLinear2())
            {
                found = GetLinerSearchPoint(name, ref value) || found;
            }
            // Gallery kinds, including Gallery2, answer through GetGallarySearchPoint.
            if (this.IsGallery() || this.IsGallery2())
            {
                found = GetGallarySearchPoint(name, ref value) || found;
            }

            // For these kinds, found is set before any prefix is tested. Any name starting with
            // "CenterLineOf" is therefore reported as handled, and an unmatched suffix yields the
            // string of a default point.
            if (this.IsAnemo() || this.IsPan() || this.IsRegister() || this.IsGallery() || this.IsSmoke())
            {
                // This applies to the listed kinds only, not to their "2" variants. Gallery is
                // included here but has no box-plane block above.
                if (name.StartsWith("CenterLineOf"))
                {
                    found = true;
                    // Each branch below builds a line between the middles of two edge lines of the
                    // connectable box, then applies Lerp with this value.
                    var parameterBracketToDouble = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 0);
                    var box = GetConnectableBox();
                    var point = default(Point);
                    // A "CenterLineOfVerticalX" name never starts with "CenterLineOfX", so each
                    // name reaches at most one branch, whatever the order of the tests.
                    if (name.StartsWith("CenterLineOfVerticalUpper"))
                    {
                        var lineTop = box.get_EdgeLine(6);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(4);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    else if (name.StartsWith("CenterLineOfUpper"))
                    {
                        var lineTop = box.get_EdgeLine(7);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(5);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    else if (name.StartsWith("CenterLineOfVerticalFront"))
                    {
                        var lineTop = box.get_EdgeLine(6);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(2);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    else if (name.StartsWith("CenterLineOfFront"))
                    {
                        var lineTop = box.get_EdgeLine(11);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(10);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    else if (name.StartsWith("CenterLineOfVerticalBack"))
                    {
                        var lineTop = box.get_EdgeLine(4);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(0);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    else if (name.StartsWith("CenterLineOfBack"))
                    {
                        var lineTop = box.get_EdgeLine(9);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(8);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    else if (name.StartsWith("CenterLineOfVerticalLeft"))
                    {
                        var lineTop = box.get_EdgeLine(5);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(1);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    else if (name.StartsWith("CenterLineOfLeft"))
                    {
                        var lineTop = box.get_EdgeLine(9);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(10);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    else if (name.StartsWith("CenterLineOfVerticalRight"))
                    {
                        var lineTop = box.get_EdgeLine(7);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(3);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    else if (name.StartsWith("CenterLineOfRight"))
                    {
                        var lineTop = box.get_EdgeLine(8);
                        var point2 = lineTop.Middle;
                        var lineBottom = box.get_EdgeLine(11);
                        var point3 = lineBottom.Middle;
                        Line line = new Line(point3, point2);
                        point = line.Lerp(parameterBracketToDouble);
                    }
                    // Written whether or not a suffix matched.
                    value = point.ToString();
                }

            }
            // BoxBottomHeight is answered only for anemo and pan. BoxTopHeight is answered for all
            // four kinds listed.
            if (this.IsAnemo() || this.IsPan() || this.IsRegister() || this.IsSmoke())
            {
                if ((this.IsAnemo() || this.IsPan()) && name == "BoxBottomHeight")
                {
                    found = true;
                    var box = GetConnectableBox();
                    // The box centre's Z is made relative to BaseFloorName by FloorHeightSetting,
                    // then rounded by Calc.RoundEntity before formatting.
                    var roundDouble = Calc.RoundEntity(FloorHeightSetting.GetReviceHeightFromFloor(box.Center.Z, this.BaseFloorName));
                    value = roundDouble.ToString();
                }
                else if (name == "BoxTopHeight")
                {
                    found = true;
                    var box = GetConnectableBox();
                    // The top is the box centre moved along Normal by Depth. Its Z then goes
                    // through the same floor-relative conversion and rounding as the bottom.
                    var point = box.Normal * box.Depth;
                    var center = box.Center + point;
                    var roundDouble = Calc.RoundEntity(FloorHeightSetting.GetReviceHeightFromFloor(center.Z, this.BaseFloorName));
                    value = roundDouble.ToString();
                }
            }
            {
                // This plain block has no kind condition, so every diffuser kind reaches these
                // names when nothing earlier returned.
                if (name == "IsManualDiffuserWithBox")
                {
                    var bInsulation = this.IsManualDiffuserWithBox;
                    value = bInsulation.ToString();
                    found = true;
                }
                else if (name == "WithBoxInsulation")
                {
                    // The box settings are only answered when the item has a box. Otherwise found
                    // stays false and value is left unchanged, so callers see the name as
                    // unhandled.
                    if (IsHaveBox())
                    {
                        var bInsulation = this.WithBoxInsulation;
                        value = bInsulation.ToString();
                        found = true;
                    }
                }
                else if (name == "WithBoxInsulationThickness")
                {
                    if (IsHaveBox())
                    {
                        var db = this.WithBoxInsulationThickness;
                        value = db.ToString();
                        found = true;
                    }
                }
                else if (name == "WithBoxInsulationType")
                {
                    if (IsHaveBox())
                    {
                        var bType = this.WithBoxInsulationType;
                        value = bType.ToString();
                        found = true;
                    }
                }
                else if (name == "WithBoxHeightSize_W")
                {
                    if (IsHaveBox())
                    {
                        var db = this.WithBoxHeightSizeW;
                        value = db.ToString();
                        found = true;
                    }
                }
                else if (name == "WithBoxWidthSize_L")
                {
                    if (IsHaveBox())
                    {
                        var db = this.WithBoxWidthSizeL;
                        value = db.ToString();
                        found = true;
                    }
                }
                else if (name == "WithBoxDepthSize_H")
                {
                    if (IsHaveBox())
                    {
                        var db = this.WithBoxDepthSizeH;
                        value = db.ToString();
                        found = true;
                    }
                }
                else if (name == "WithBoxNeckSize")
                {
                    if (IsHaveBox())
                    {
                        var db = this.WithBoxNeckSize;
                        value = db.ToString();
                        found = true;
                    }
                }
                else if (name == "WithBoxNeckSizeW")
                {
                    if (IsHaveBox())
                    {
                        var db = this.WithBoxNeckSizeW;
                        value = db.ToString();
                        found = true;
                    }
                }
                else if (name == "WithBoxNeckSizeH")
                {
                    if (IsHaveBox())
                    {
                        var db = this.WithBoxNeckSizeH;
                        value = db.ToString();
                        found = true;
                    }
                }
                else if (name == "WithBoxChamberSize")
                {
                    if (IsHaveBox())
                    {
                        // The text is W × L × H followed by "H". For example, W 300, L 400 and H
                        // 250 give "300×400×250H".
                        double d = this.WithBoxDepthSizeH;
                        double d2 = this.WithBoxWidthSizeL;
                        double d3 = this.WithBoxHeightSizeW;
                        value = d3 + "×" + d2 + "×" + d + "H";
                        found = true;
                    }
                }
                else if (name == "ParentDiffuserID")
                {
                    // An ID of 0 means no connected representative. The name then stays unhandled
                    // and value is not written.
                    var id = GetConnectedDiffuserRepresentativeID();
                    if (id != 0)
                    {
                        value = id.ToString();
                        found = true;
                    }
                }
                else if (name == "給排の区別_PartsLanguage")
                {
                    // The local purpose string receives the result of the recursive lookup, so
                    // value is written only after a successful translation.
                    var purpose = "";
                    if (GetParameter("給排の区別", ref purpose))
                    {
                        var language = this.GetPartsIDLanguage();
                        var tdiffuserKind = "DiffuserKind";
                        // The "DiffuserKind" list for the part's language is searched in reverse.
                        // The purpose value must be present, and its name becomes the answer.
                        var listTdiffuserKind = ValleLia.Application.get_ValueLists(language)[tdiffuserKind];
                        if (listTdiffuserKind != null && listTdiffuserKind.ContainsValue(purpose))
                        {
                            value = listTdiffuserKind.get_NameOfValue(purpose);
                            found = true;
                        }
                    }
                }
                else if (name == "制気口種別")
                {
                    // Looks up EntityType by name in the "PartsTranslate" list for the part's
                    // language. The name stays unhandled if the list or entry is missing.
                    var language = this.GetPartsIDLanguage();
                    var tdiffuserKind = "PartsTranslate";
                    var listTdiffuserKind = ValleLia.Application.get_ValueLists(language)[tdiffuserKind];
                    if (listTdiffuserKind != null && listTdiffuserKind.ContainsName(EntityType))
                    {
                        value = listTdiffuserKind.get_ValueOfName(EntityType);
                        found = true;
                    }
                }
                else if (name == "SmokeExhaustAreaID")
                {
                    var id = SmokeExhaustAreaID;
                    value = id.ToString();
                    found = true;
                }
                else if (name == "SmokeExhaustAreaIDForProperty")
                {
                    var id = SmokeExhaustAreaID;
                    // Prefixes the area ID with the base floor and a "|". For example, floor "2F"
                    // and ID 5 give "2F|5".
                    value = BaseFloor + "|" + id.ToString();
                    found = true;
                }
                else if (name == "AdjacentSmokeExhaustAreaNames")
                {
                    // An unknown area or an area with no adjacent areas still counts as handled,
                    // with an empty string as the answer.
                    var names = "";
                    var area = SmokeExhaustAreaSetting.get_Area(SmokeExhaustAreaID);
                    if (area != null)
                    {
                        // IDs that no longer resolve in the database's SmokeExhaustAreas are
                        // skipped without leaving a gap in the list.
                        foreach (var id in area.AdjacentAreaIDs)
                        {
                            var adjArea = this.Database.SmokeExhaustAreas[id];
                            if (adjArea != null)
                            {
                                if (!string.IsNullOrEmpty(names))
                                {
                                    // Names are joined with "、" and no trailing separator. For
                                    // example, areas A and B give "A、B".
                                    names += "、";
                                }
                                names += adjArea.Name;
                            }
                        }
                    }
                    value = names;
                    found = true;
                }
            }
            // false here means neither this method nor the base class recognised the name for this
            // item's kind.
            GC.KeepAlive(this);
            return found;
        }
    }
}
