/*
 * Applies property edits to a duct and reports which property and measure IDs it exposes and how
 * they may be edited. SetParameter turns a property name and text value into new duct sizes,
 * section-mark settings and flags. Size changes go through the parts subset and may shift the
 * route node inside its container so that one side of the duct keeps its place. GetPropertyIDs
 * builds the property list, and GetPropertyState then narrows each entry to editable, read-only or
 * hidden. ReplacedEntityID remaps the per-viewport section-mark list when entities are copied, and
 * GetDrawRange falls back to the duct's end-to-end line when the base range comes back negative.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis,IShowSectionMark, IDordeNoExport,IIFCExportInsulationThickness
    {
        /// <summary>
        /// Returns true when the name was handled here or by the base class. Callers can use false
        /// to try other handlers. Each size branch parses the value as a facility size, and zero
        /// means "no size". Recognised names with an unrecognised value can still return true
        /// without changing anything.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            ContainerNode beforeContainerNode;
            ContainerNode srcNode;
            ContainerNode node;
            Size newSize;
            bool use;

            Container beforeContainer = null;
            Container container = null;
            FacilityEntity entity;
            ChainedItem chainedItem;
            Point startPoint;
            double circleDiameter;
            double beforeOutside;
            double component;
            int i;
            int portNo;
            double outsideSize;
            Point d3;
            Point moveVector;
            Point d2;
            PartsSubSet subset;
            Point d1;
            bool b;
            ChainedItem target;
            EqualSideFlag equalSideFlag;

            // "Height" is refused before the base class sees it, so this duct never takes a plain
            // height edit through this path.
            if (name == "Height")
            {
                GC.KeepAlive(this);
                return false;
            }

            // The base class gets the first chance at every other name. Only names it does not
            // handle reach the duct-specific branches below.
            if (base.SetParameter(name, value))
            {
                return true;
            }

            use = false;

            // A plain width edit is redirected to the side-specific form when the duct keeps one
            // side fixed. The Right flag is tested first, so when both flags are set the right
            // side wins.
            if (name == "Duct_W")
            {
                equalSideFlag = GetEqualSide();
                if ((equalSideFlag & EqualSideFlag.Right) != 0)
                {
                    name = "Duct_W_Right";
                }
                else if ((equalSideFlag & EqualSideFlag.Left) != 0)
                {
                    name = "Duct_W_Left";
                }
            }

            // After the rename above, this branch only gets "Duct_W" when neither equal-side flag
            // is set. It also takes the real-width and size-change names.
            if ((name == "Duct_W") || (name == "Duct_RealW") || (name == "Duct_W_SizeChange"))
            {
                chainedItem = get_ChainedItem(1);
                if (chainedItem != null)
                {
                    // Zero means the size was cleared. In plan mode the duct is then marked as
                    // having an unfixed size, and the current Size is left untouched.
                    outsideSize = StringConvert.ToDoubleFacilitySize(value);
                    if (outsideSize == 0)
                    {
                        if (global::ValleLia.Application.PlanMode)
                        {
                            UnfixedSize = true;
                        }
                    }
                    else
                    {
                        subset = GetPartsSubSet();
                        if (subset != null)
                        {
                            newSize = new Size();
                            newSize.Copy(Size);
                            // When the chained item reports swapped sizes, the entered width is
                            // stored in H. "Duct_RealW" never swaps and always writes W, so it
                            // addresses the stored dimension directly.
                            b = chainedItem.IsSizeSwap(chainedItem) && ((name == "Duct_W") || (name == "Duct_W_SizeChange"));
                            if (b)
                            {
                                newSize.H = outsideSize;
                                // The outside value is taken before UpdateRectDuctOutsize, so the
                                // later difference measures how much that call and the new size
                                // changed it.
                                beforeOutside = newSize.WOutside;
                            }
                            else
                            {
                                newSize.W = outsideSize;
                                beforeOutside = newSize.HOutside;
                            }
                            // The subset recomputes the outside dimensions from the new inner size
                            // before Set stores the result. This happens before the cardboard
                            // offset below reads newSize.WOutside or HOutside.
                            subset.UpdateRectDuctOutsize(newSize);
                            Set(newSize);
                            // Only rectangular cardboard ducts get their route node moved after a
                            // width change. Other ducts keep their centre and grow both ways.
                            if (IsRectCardboardDuct())
                            {
                                container = GetContainer();
                                srcNode = GetContainerNode(ref container);
                                if ((container != null) && (srcNode != null))
                                {
                                    // No shift is applied when the node's movement vector passes
                                    // IsNearXY. For other directions the shift is half the change
                                    // in outside size. For example, an outside size going from 400
                                    // to 500 moves the node 50 along YVector or Normal.
                                    if (!srcNode.Movement.Vector.IsNearXY())
                                    {
                                        d1 = Point.ZVector;
                                        if (b)
                                        {
                                            moveVector = srcNode.Movement.YVector * (newSize.WOutside - beforeOutside) * 0.5;
                                            d2 = srcNode.Movement.YVector;
                                        }
                                        else
                                        {
                                            moveVector = srcNode.Movement.Normal * (newSize.HOutside - beforeOutside) * 0.5;
                                            d2 = srcNode.Movement.Normal;
                                        }
                                        // The shift is reversed when the chosen axis points
                                        // against +Z. This makes the direction of movement
                                        // independent of which way the node's own axes happen to
                                        // face.
                                        if (d2.ComponentsOfVector(d1) < 0)
                                        {
                                            moveVector = -moveVector;
                                        }
                                        // A near-zero shift is skipped, so an unchanged outside
                                        // size does not ask the container to move anything.
                                        if (!moveVector.IsNear())
                                        {
                                            container.RouteNodeMoveOnlyContainer(this, moveVector);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                use = true;
            }
            else if (name.StartsWith("Duct_W_"))
            {
                target = get_ChainedItem(1);
                if (target != null)
                {
                    outsideSize = StringConvert.ToDoubleFacilitySize(value);
                    if (outsideSize == 0)
                    {
                        if (global::ValleLia.Application.PlanMode)
                        {
                            UnfixedSize = true;
                        }
                    }
                    else if (Size != null)
                    {
                        b = target.IsSizeSwap(target);
                        // Nothing happens when the target dimension already equals the entered
                        // value. In that case no resize and no node move take place.
                        if (b ? Size.H != outsideSize : Size.W != outsideSize)
                        {
                            subset = GetPartsSubSet();
                            if (subset != null)
                            {
                                newSize = new Size();
                                newSize.Copy(Size);

                                // The container is fetched before Set, because the shift below
                                // compares newSize with the still-unchanged Size. Calling Set
                                // first would make every difference zero.
                                container = GetContainer();
                                srcNode = GetContainerNode(ref container);
                                if (b)
                                {
                                    newSize.H = outsideSize;
                                    subset.UpdateRectDuctOutsize(newSize);
                                    if (srcNode != null)
                                    {
                                        if (!srcNode.Movement.Vector.IsNearXY())
                                        {
                                            // In the swapped case the shift runs along Normal by
                                            // half the change in outside height. Its sign follows
                                            // the normal's X component, or its Y component when X
                                            // is near zero, so that a normal lying across either
                                            // horizontal axis gets a definite direction.
                                            moveVector = srcNode.Movement.Normal * (newSize.HOutside - Size.HOutside) * 0.5;
                                            d1 = Point.XVector;
                                            d2 = srcNode.Movement.Normal;
                                            component = d2.ComponentsOfVector(d1);
                                            if (Calc.IsNearZero(component))
                                            {
                                                d3 = Point.YVector;
                                                d2 = srcNode.Movement.Normal;
                                                component = d2.ComponentsOfVector(d3);
                                            }
                                            if (component < 0)
                                            {
                                                moveVector = -moveVector;
                                            }
                                            // The left-side form mirrors the shift, so growth is
                                            // taken on the opposite side from "Duct_W_Right".
                                            if (name == "Duct_W_Left")
                                            {
                                                moveVector = -moveVector;
                                            }
                                            container.RouteNodeMoveOnlyContainer(this, moveVector);
                                        }
                                    }
                                }
                                else
                                {
                                    newSize.W = outsideSize;
                                    subset.UpdateRectDuctOutsize(newSize);
                                    if (srcNode != null)
                                    {
                                        if (!srcNode.Movement.Vector.IsNearXY())
                                        {
                                            // Despite its name, startPoint holds a displacement
                                            // vector here. It is half the change in outside width
                                            // along the node's YVector, negated for the left side,
                                            // and is applied without the axis-sign check used in
                                            // the swapped case.
                                            startPoint = srcNode.Movement.YVector * (newSize.WOutside - Size.WOutside) * 0.5;
                                            if (name == "Duct_W_Left")
                                            {
                                                startPoint = -startPoint;
                                            }
                                            container.RouteNodeMoveOnlyContainer(this, startPoint);
                                        }
                                    }
                                }
                                // Size is replaced only after the node move, for the reason given
                                // where the container is fetched.
                                Set(newSize);
                            }
                        }
                    }
                }
                use = true;
            }
            else if ((name == "Duct_H") || (name == "Duct_RealH") || (name == "Duct_H_SizeChange"))
            {
                chainedItem = get_ChainedItem(1);
                if (chainedItem != null)
                {
                    circleDiameter = StringConvert.ToDoubleFacilitySize(value);
                    if (circleDiameter == 0)
                    {
                        if (global::ValleLia.Application.PlanMode)
                        {
                            UnfixedSize = true;
                        }
                    }
                    else if (Size != null)
                    {
                        // i flags whether the entered height must go into W. That happens only for
                        // a swapped chained item and the names "Duct_H" or "Duct_H_SizeChange".
                        // "Duct_RealH" always writes H.
                        if (chainedItem.IsSizeSwap(chainedItem))
                        {
                            if ((name == "Duct_H") || (name == "Duct_H_SizeChange"))
                            {
                                i = 1;
                            }
                            else
                            {
                                i = 0;
                            }
                        }
                        else
                        {
                            i = 0;
                        }
                        b = (i != 0);
                        // The entered value is compared with the dimension it would replace. When
                        // they are equal, the parts subset, the node and connected junctions are
                        // all left alone.
                        if (b ? Size.W != circleDiameter : Size.H != circleDiameter)
                        {
                            subset = GetPartsSubSet();
                            if (subset != null)
                            {
                                newSize = new Size();
                                newSize.Copy(Size);

                                beforeContainer = GetContainer();
                                beforeContainerNode = GetContainerNode(ref beforeContainer);
                                if (b)
                                {
                                    newSize.W = circleDiameter;
                                    subset.UpdateRectDuctOutsize(newSize);
                                    if (beforeContainerNode != null)
                                    {
                                        // The shift follows the same rule as the width branch:
                                        // half the change in outside size along YVector or Normal,
                                        // flipped when that axis points against +Z.
                                        if (!beforeContainerNode.Movement.Vector.IsNearXY())
                                        {
                                            d1 = Point.ZVector;
                                            d2 = beforeContainerNode.Movement.YVector;
                                            moveVector = beforeContainerNode.Movement.YVector * (newSize.WOutside - Size.WOutside) * 0.5;

                                            if (d2.ComponentsOfVector(d1) < 0)
                                            {
                                                moveVector = -moveVector;
                                            }
                                            beforeContainer.RouteNodeMoveOnlyContainer(this, moveVector);
                                        }
                                    }
                                }
                                else
                                {
                                    newSize.H = circleDiameter;
                                    subset.UpdateRectDuctOutsize(newSize);
                                    if (beforeContainerNode != null)
                                    {
                                        if (!beforeContainerNode.Movement.Vector.IsNearXY())
                                        {
                                            d1 = Point.ZVector;
                                            d2 = beforeContainerNode.Movement.Normal;
                                            moveVector = beforeContainerNode.Movement.Normal * (newSize.HOutside - Size.HOutside) * 0.5;
                                            if (d2.ComponentsOfVector(d1) < 0)
                                            {
                                                moveVector = -moveVector;
                                            }
                                            beforeContainer.RouteNodeMoveOnlyContainer(this, moveVector);
                                        }
                                    }
                                }

                                // After a height change, every parent and branch node next to this
                                // duct's node is visited. This lets connected junction fittings
                                // take on the new size. The loop also stops at once when no
                                // container node was found.
                                for (i = 0; (beforeContainerNode != null) && (i < (beforeContainerNode.ParentNodeCount + beforeContainerNode.BranchNodeCount)); i++)
                                {
                                    node = beforeContainerNode.get_Node(i);
                                    if (node != null)
                                    {
                                        // Only junction nodes with a positive ID are touched.
                                        // GetPortNo gives the port on that junction facing this
                                        // duct, and a result of zero or less means the node is
                                        // skipped.
                                        if ((node.Movement.IsJunction()) && (node.ID > 0))
                                        {
                                            portNo = node.GetPortNo(beforeContainerNode);
                                            if (portNo > 0)
                                            {
                                                entity = FindEntity(node.ID) as FacilityEntity;
                                                if (entity != null)
                                                {
                                                    target = entity.get_ChainedItem((short)portNo);
                                                    if (target != null)
                                                    {
                                                        // A missing size on the junction's chained item is
                                                        // created before copying. The full newSize, width
                                                        // included, is then copied onto that port and pushed
                                                        // back through UpdateChainedItem.
                                                        if (target.Size == null)
                                                        {
                                                            target.Size = new Size();
                                                        }
                                                        target.Size.Copy(newSize);
                                                        entity.UpdateChainedItem(target);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Set comes last so the shift and the junction updates above still
                                // see the old Size.
                                Set(newSize);
                            }
                        }
                    }
                    use = true;
                }
            }
            else if (name == "PipeName")
            {
                set_PartsData("名称", value);
            }
            else if (name == "ShowSectionMark")
            {
                use = true;
                // "Display" and "Hide" change only the current viewport. The "All" forms take a
                // Backup, drop the per-viewport list and set the global flag.
                if (value == "Display")
                {
                    set_ShowSectionMark(CurrentViewportID, true);
                }
                else if (value == "Hide")
                {
                    set_ShowSectionMark(CurrentViewportID, false);
                }
                else if (value == "DisplayAll")
                {
                    Backup();
                    ductSectionMarkViews = null;
                    ShowSectionMark = true;
                }
                else if (value == "HideAll")
                {
                    Backup();
                    ductSectionMarkViews = null;
                    ShowSectionMark = false;
                }

            }
            else if (name == "HideMarkScale")
            {
                // The value is read as a percentage, so "50" gives a scale of 0.5.
                use = true;
                circleDiameter = StringConvert.ToDouble(value);
                HideMarkScale = circleDiameter / 100;
            }
            else if (name == "HideMarkHide")
            {
                use = true;
                HideMarkHide = StringConvert.ToBoolean(value);
            }
            else if ((name == "T16") && IsUseT16())
            {
                use = true;
                T16 = StringConvert.ToBoolean(value);
            }

            // GC.KeepAlive keeps this instance reachable until this point in the method.
            GC.KeepAlive(this);
            return use;
        }


        /// <summary>
        /// Starts from the base list and adds duct properties that depend on the route shape, the
        /// insulation, settings and debug switches. The result is merged with the external parts
        /// properties before it is returned.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection stringCollection = base.GetPropertyIDs(arg);
            if (!IsFlatRoute())
            {
                // A sloped or vertical duct loses the single "Route.Height" entry. Below, it gets
                // per-end heights by flow direction instead.
                stringCollection.Remove("Route.Height");
            }
            stringCollection.Add("Route.Duct_W");
            stringCollection.Add("Route.Duct_H");
            stringCollection.Add("FormatedString.FormatedSize");
            stringCollection.Add("Route.LengthRealLines");
            stringCollection.Add("Route.LengthCenterLines");
            stringCollection.Add("Route.Slope_Duct");
            // Surface-area properties are listed only for ducts that are not rectangular
            // cardboard.
            if (!IsRectCardboardDuct())
            {
                stringCollection.Add("Route.SurfaceAreaReal");
                stringCollection.Add("Route.SurfaceAreaCenter");
            }
            stringCollection.Add("PartsSubSet.PipeName");
            if (IsFlatRoute())
            {
                stringCollection.Add("Route.TopHeight");
                stringCollection.Add("Route.BottomHeight");
                // The insulated top and bottom heights are listed only when the insulation
                // thickness is not near zero.
                if (!Calc.IsNearZero(InsulationThickness))
                {
                    stringCollection.Add("Route.TopHeightWithInsulation");
                    stringCollection.Add("Route.BottomHeightWithInsulation");
                }
            }
            else
            {
                stringCollection.Add("Route.Height1_Flow");
                stringCollection.Add("Route.Height2_Flow");
                // A vertical route gets only the two flow-end heights. Its top and bottom heights
                // are not listed.
                if (!IsVerticalRoute())
                {
                    stringCollection.Add("Route.TopHeight1_Flow");
                    stringCollection.Add("Route.TopHeight2_Flow");
                    stringCollection.Add("Route.BottomHeight1_Flow");
                    stringCollection.Add("Route.BottomHeight2_Flow");
                    if (!Calc.IsNearZero(InsulationThickness))
                    {

                        stringCollection.Add("Route.TopHeight1WithInsulation_Flow");
                        stringCollection.Add("Route.TopHeight2WithInsulation_Flow");
                        stringCollection.Add("Route.BottomHeight1WithInsulation_Flow");
                        stringCollection.Add("Route.BottomHeight2WithInsulation_Flow");
                    }
                }
            }
            stringCollection.Add("Route.ShowSectionMark");
            stringCollection.Add("Calculation.AirVolume");
            string useCircleSize = "StaticSettings.Facility.Calculation.UseCircleSize";
            // Only one velocity property is listed, chosen by a setting that defaults to true (the
            // circle-size velocity).
            if (global::ValleLia.Application.Settings.GetBoolean(useCircleSize, true))
            {
                stringCollection.Add("Calculation.AirCircleVelocity");
            }
            else
            {
                stringCollection.Add("Calculation.AirVelocity");
            }
            stringCollection.Add("Calculation.FlowVolumeDistribution");
            if (EnablePropertyAutoDistributeVolume)
            {
                stringCollection.Add("Calculation.AutoDistributeAirVolume");
            }
            // The friction and Reynolds entries are added only while the named debug switch is on.
            if (global::ValleLia.Application.get_Debug("計算"))
            {
                stringCollection.Add("Calculation.ReynoldsNumber");
                stringCollection.Add("Calculation.FrictionCoefficient");
                stringCollection.Add("Calculation.RoughnessDegreeRevice");
            }
            stringCollection.Add("Calculation.PressureLossUnit");
            // Necks also expose the ID of their parent diffuser.
            if (IsNeck())
            {
                stringCollection.Add("Identification.ParentDiffuserID");
            }
            GC.KeepAlive(this);
            return UnionExternalPartsPropertyIDs(stringCollection);
        }

        /// <summary>
        /// Two IDs are forced to Normal before the base is asked. Every other override applies only
        /// when the base says Normal, and then sets each property to read-only or None (hidden). A
        /// read-only "Parts." property may instead take its state from the external parts.
        /// </summary>
        public override PropertyState GetPropertyState(string propertyID)
        {
            if (!IsFlatRoute() && (propertyID == "Route.Height"))
            {
                GC.KeepAlive(this);
                return PropertyState.Normal;
            }
            if (propertyID == "Parts.ParameterWithUnit_単位重量[kg/m]")
            {
                GC.KeepAlive(this);
                return PropertyState.Normal;
            }
            PropertyState propertyState = base.GetPropertyState(propertyID);
            // Overrides apply only to properties the base left as Normal, so a base decision of
            // read-only or None is never loosened here except for "Parts." IDs.
            if (propertyState == PropertyState.Normal)
            {
                if (propertyID == "Route.Duct_W")
                {
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.Duct_H")
                {
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "PartsSubSet.PipeName")
                {
                    propertyState = PropertyState.None;
                }
                else if (propertyID == "FormatedString.FormatedSize")
                {
                    propertyState = PropertyState.None;
                }
                else if (propertyID == "Route.LengthRealLines")
                {
                    propertyState = PropertyState.None;
                }
                else if (propertyID == "Route.SurfaceAreaReal")
                {
                    propertyState = PropertyState.None;
                }
                else if (propertyID == "Route.SurfaceAreaCenter")
                {
                    propertyState = PropertyState.None;
                }
                else if (propertyID == "Route.LengthCenterLines")
                {
                    propertyState = PropertyState.None;
                }
                else if (propertyID == "Route.Slope_Duct")
                {
                    propertyState = PropertyState.ReadOnly;
                }
                else if (IsFlatRoute())
                {
                    // On a flat route the top and bottom heights are read-only. Their insulated
                    // forms are read-only too when insulation is present.
                    propertyState = ((propertyID == "Route.TopHeight") ? PropertyState.ReadOnly : ((!(propertyID == "Route.BottomHeight")) ? propertyState : PropertyState.ReadOnly));
                    if (!Calc.IsNearZero(InsulationThickness))
                    {
                        if (propertyID == "Route.TopHeightWithInsulation")
                        {
                            propertyState = PropertyState.ReadOnly;
                        }
                        else if (propertyID == "Route.BottomHeightWithInsulation")
                        {
                            propertyState = PropertyState.ReadOnly;
                        }
                    }
                }
                else
                {
                    // The end checked for Height1 is item 2 in normal flow and item 1 when the
                    // flow is reversed. The height at a connected end is read-only, and an
                    // unconnected end is hidden.
                    if (propertyID == "Route.Height1_Flow")
                    {
                        ChainedItem chainedItem = get_ChainedItem(1);
                        if (!IsReverseFlowDirection())
                        {
                            chainedItem = get_ChainedItem(2);
                        }
                        if ((chainedItem != null) && chainedItem.ConnectEnd)
                        {
                            propertyState = PropertyState.ReadOnly;
                        }
                        else
                        {
                            propertyState = PropertyState.None;
                        }
                    }
                    else if (propertyID == "Route.Height2_Flow")
                    {
                        ChainedItem chainedItem2 = get_ChainedItem(2);
                        if (!IsReverseFlowDirection())
                        {
                            chainedItem2 = get_ChainedItem(1);
                        }
                        if ((chainedItem2 != null) && chainedItem2.ConnectEnd)
                        {
                            propertyState = PropertyState.ReadOnly;
                        }
                        else
                        {
                            propertyState = PropertyState.None;
                        }
                    }
                    // For a route that is not vertical, both flow heights are set to None here.
                    // This overwrites the connection check above, so that check only decides the
                    // state on vertical routes.
                    if (!IsVerticalRoute())
                    {
                        if (propertyID == "Route.TopHeight1_Flow")
                        {
                            propertyState = PropertyState.None;
                        }
                        else if (propertyID == "Route.TopHeight2_Flow")
                        {
                            propertyState = PropertyState.None;
                        }
                        else if (propertyID == "Route.BottomHeight1_Flow")
                        {
                            propertyState = PropertyState.None;
                        }
                        else if (propertyID == "Route.BottomHeight2_Flow")
                        {
                            propertyState = PropertyState.None;
                        }
                        else if (propertyID == "Route.Height1_Flow")
                        {
                            propertyState = PropertyState.None;
                        }
                        else
                        {
                            propertyState = ((!(propertyID == "Route.Height2_Flow")) ? propertyState : PropertyState.None);
                        }
                        if (!Calc.IsNearZero(InsulationThickness))
                        {
                            if (propertyID == "Route.TopHeight1WithInsulation_Flow")
                            {
                                propertyState = PropertyState.None;
                            }
                            else if (propertyID == "Route.TopHeight2WithInsulation_Flow")
                            {
                                propertyState = PropertyState.None;
                            }
                            else if (propertyID == "Route.BottomHeight1WithInsulation_Flow")
                            {
                                propertyState = PropertyState.None;
                            }
                            else
                            {
                                propertyState = ((!(propertyID == "Route.BottomHeight2WithInsulation_Flow")) ? propertyState : PropertyState.None);
                            }
                        }
                    }
                }
                // Each of these lines changes the state only when the ID matches. An ID matches at
                // most one of them, so their order does not matter.
                propertyState = ((!(propertyID == "Calculation.AirVolume")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Calculation.AirVelocity")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Calculation.AirCircleVelocity")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Calculation.ReynoldsNumber")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Calculation.FrictionCoefficient")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Calculation.RoughnessDegreeRevice")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Calculation.PressureLossUnit")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Calculation.FlowVolumeDistribution")) ? propertyState : PropertyState.ReadOnly);
                propertyState = ((!(propertyID == "Route.ShowSectionMark")) ? propertyState : PropertyState.ReadOnly);
                propertyState = ((!(propertyID == "Identification.ParentDiffuserID")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Fabricate.NumberingIndividualName")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Fabricate.NumberingIndividualNumber")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Fabricate.NumberingFabricateName")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Fabricate.NumberingFabricateNumber")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Fabricate.NumberingPrefabName")) ? propertyState : PropertyState.None);
                propertyState = ((!(propertyID == "Fabricate.NumberingPrefabNumber")) ? propertyState : PropertyState.None);
                if (propertyID == "Fabricate.NumberingPrefabSubNumber")
                {
                    propertyState = PropertyState.None;
                }
            }
            else if ((propertyState == PropertyState.ReadOnly) && propertyID.StartsWith("Parts."))
            {
                propertyState = GetExternalPartsPropertyState(propertyID, PropertyState.ReadOnly);
            }
            return propertyState;
        }

        /// <summary>
        /// Chooses which snap or measure references the duct offers. A surface that allows a single
        /// depiction gets just the centre line, or no surface is given. Otherwise the choice
        /// depends on the duct's direction as seen through the surface transform.
        /// </summary>
        public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            StringCollection stringCollection = new StringCollection();
            if (arg.DrawingSurface != null && !canSingleDepiction(arg.DrawingSurface))
            {
                Point v = Vector;
                Point yVector = YVector;
                Point normal = Normal;
                // Chained item 1's axes replace the duct's own when it exists. The item's
                // orientation then decides which references are offered.
                ChainedItem chainedItem = this.items[1];
                if (chainedItem != null)
                {
                    v = chainedItem.Vector;
                    yVector = chainedItem.YVector;
                    normal = chainedItem.Normal;
                }
                if (arg.DrawingSurface != null)
                {
                    v *= arg.DrawingSurface.TransformMatrix;
                    yVector *= arg.DrawingSurface.TransformMatrix;
                    normal *= arg.DrawingSurface.TransformMatrix;
                }
                // A direction passing IsNearXY offers four upper corner points. A normal with
                // near-zero Z offers the top and bottom centre lines, and any other normal offers
                // the left and right centre lines.
                if (v.IsNearXY())
                {
                    stringCollection.Add("Point.UpperPoint1");
                    stringCollection.Add("Point.UpperPoint2");
                    stringCollection.Add("Point.UpperPoint3");
                    stringCollection.Add("Point.UpperPoint4");
                }
                else if (Calc.IsNearZero(normal.Z))
                {
                    stringCollection.Add("Line." + "OnLineTopCenter");
                    stringCollection.Add("Line." + "OnLineBottomCenter");
                }
                else
                {
                    stringCollection.Add("Line." + "OnLineLeftCenter");
                    stringCollection.Add("Line." + "OnLineRightCenter");
                }
            }
            else
            {
                stringCollection.Add("Line." + "OnLine");
            }
            GC.KeepAlive(this);
            return stringCollection;
        }

        /// <summary>
        /// Rebuilds the list of viewports where the section mark is shown after entity IDs are
        /// replaced. A Backup is taken even when there is no list to rebuild. A null or empty list
        /// is left as it was.
        /// </summary>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            bool existViewport = false;
            List<uint> ids;
            int i;

            base.ReplacedEntityID(info);
            Backup();
            ids = new List<uint>();
            if ((ductSectionMarkViews != null) &&
                (ductSectionMarkViews.Count > 0))
            {
                // Each stored viewport is mapped through the replacement dictionary, and IDs
                // without an entry are dropped. The loop also records whether the viewport being
                // copied was one of them.
                foreach (uint viewportID in ductSectionMarkViews)
                {
                    if (viewportID == info.CopyViewportID)
                    {
                        existViewport = true;
                    }
                    if (info.Dictionary.ContainsKey(viewportID))
                    {
                        ids.Add(info.Dictionary[viewportID]);
                    }
                }
                // When a viewport copy is involved, the same-name viewports follow the copied one.
                // They are added once if the mark showed there, and every occurrence is removed if
                // it did not. For example, with views {5, 7}, the map 5→15, copy viewport 5 and
                // same-name IDs {20}, the result is {15, 20}.
                if (info.CopyViewportID != 0)
                {
                    if (existViewport)
                    {
                        foreach (uint viewportID in info.ViewportSameNameIDs)
                        {
                            if (viewportID != 0)
                            {
                                if (!ids.Contains(viewportID))
                                {
                                    ids.Add(viewportID);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (uint viewportID in info.ViewportSameNameIDs)
                        {
                            if (viewportID != 0)
                            {
                                for (i = (ids.Count - 1); i >= 0; i--)
                                {
                                    if (ids[i] == viewportID)
                                    {
                                        ids.RemoveAt(i);
                                    }
                                }
                            }
                        }

                    }
                }
                ductSectionMarkViews = ids;

            }
        }

        /// <summary>
        /// Uses the base range unless both its width and height are negative. In that case, with no
        /// hide areas on the surface, the range is taken from a line joining the points of chained
        /// items 1 and 2.
        /// </summary>
        public override System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {

            System.Drawing.RectangleF result = base.GetDrawRange(drawingSurface);
            if (result.Width < 0 && result.Height < 0)
            {
                if (!ContainsHideAreas(drawingSurface))
                {
                    ChainedItem start = get_ChainedItem(1);
                    ChainedItem end = get_ChainedItem(2);
                    // Both ends are needed to build the line. If either is missing, the negative
                    // base range is returned as it was.
                    if (start != null && end != null)
                    {
                        Line line = new Line();
                        line.Shape.S = start.Point;
                        line.Shape.E = end.Point;
                        result = line.GetDrawRange(drawingSurface);
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }
    }
}
