/*
 * Builds the plan-view interaction data for a facility entity and reads its lighting parameters as
 * text. The tracker and search-point methods fetch named primitives from the symbol parts item, or
 * else the plain parts item. They pick the Point primitives whose names contain marker substrings,
 * and either turn them into creation trackers or register them as snap points keyed by their
 * offset from BasePoint. GetSinglePartsAlignmentInfo feeds these lookups with a placement whose
 * scale and offset depend on single-paper mode and the drawing surface. The remaining members
 * convert subscript text sizes between base and view units, flatten the placement into the view
 * plane, and map parameter names to lighting values.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity,
                                           IMove,
                                           IRotate,
                                           IScale,
                                           IReverse,
                                           IDeleteRange,
                                           IModifyPieceMove,
                                           IModifyPieceRotate,
                                           IModifyPieceDelete,
                                           IContainerMove,
                                           IRouteInfomation,
                                           IBaseFloorName,
                                           IPrivateViewport,
                                           IElBoard,
                                           ISymbolSubscript,
                                           ISharedViewport
    {
        #region - 平面図配置用 -

        /// <summary>
        /// Adds a creation tracker for each matching connecting port in the symbol geometry. With
        /// makePipeDcut, pipe, duct and 3D electric ports get piping trackers. With makeElectric3D
        /// alone, only 3D electric ports get them. With makeElectricWiring,
        /// "DesignSymbolConnectingPortElectric" ports get wiring trackers. That substring does not
        /// occur inside "DesignSymbolConnectingPort3DElectric", so the two electric kinds never
        /// overlap. Ends without changes when neither parts item exists.
        /// </summary>
        public virtual void AddDesignSymbolPortTrackers(Trackers trackers,
            IDrawingSurface drawingSurface,
            bool makePipeDcut,
            bool makeElectric3D,
            bool makeElectricWiring)
        {
            string name1;
            string utilityType;

            // simple remains true only when a symbol parts item exists, and its inverse is passed
            // to GetViewMask.
            bool simple = true;

            var partsItem = GetSymbolPartsItem();
            if (partsItem == null)
            {
                simple = false;

                // Falls back to the full parts item when there is no symbol item; if that is null
                // too, nothing is added.
                partsItem = GetPartsItem();
                if (partsItem == null)
                    goto LExit;
            }

            PartsAlignmentInfo alignmentInfo = GetSinglePartsAlignmentInfo(drawingSurface, -1);
            if (drawingSurface != null)
                _ = drawingSurface.ViewportID;

            var flags = partsItem.GetViewMask(alignmentInfo, drawingSurface, !simple);
            // The mirror hit flag is always added to whatever mask the parts item reports before
            // primitives are fetched.
            flags |= Part.ViewMaskFlags.HitByMirrorReal;

            var primitives = partsItem.GetPrimitives(alignmentInfo, flags, ValueParameter, drawingSurface);

            foreach (string pri1 in primitives.Keys)
            {
                name1 = pri1;

                // Cleared for every primitive, so a name matching no marker leaves it empty and
                // skips the piping branch.
                utilityType = "";
                // makePipeDcut takes precedence: when it is true, the makeElectric3D branch is not
                // evaluated, though 3D electric ports are still matched here. Example: a key
                // containing "DesignSymbolConnectingPortDuct" gives utilityType "Duct" and the
                // command name "Cmd.Facility.PipingCreate.Duct".
                if (makePipeDcut)
                {
                    if (name1.IndexOf("DesignSymbolConnectingPortPipe") >= 0)
                        utilityType = "Pipe";
                    else if (name1.IndexOf("DesignSymbolConnectingPortDuct") >= 0)
                        utilityType = "Duct";
                    else if (name1.IndexOf("DesignSymbolConnectingPort3DElectric") >= 0)
                        utilityType = "Electric";
                }
                else if (makeElectric3D)
                {
                    if (name1.IndexOf("DesignSymbolConnectingPort3DElectric") >= 0)
                        utilityType = "Electric";
                }

                if (!string.IsNullOrEmpty(utilityType))
                {
                    Primitives.Point point = primitives[name1] as Primitives.Point;
                    if (point != null)
                    {
                        Math.Point orgPnt = point.Location;
                        // The port is moved into surface coordinates only for the overlap test;
                        // the tracker itself is still created from the untransformed orgPnt.
                        Math.Point pnt = orgPnt * drawingSurface.TransformMatrix;

                        // A port is skipped when it lies, in XY after transformation, on a chained
                        // item whose ConnectEnd is false. That chained item is resolved for this
                        // surface through GetSingleChainedItem.
                        if (ChainedItems.Count > 0)
                        {
                            foreach (short key in ChainedItems.Keys)
                            {
                                if (!ChainedItems[key].ConnectEnd)
                                {
                                    ChainedItem chainedItem = GetSingleChainedItem(key, drawingSurface);

                                    Math.Point chainedPnt = chainedItem.Point * drawingSurface.TransformMatrix;
                                    if (pnt.IsNearXY(chainedPnt))
                                        goto LNext;
                                }
                            }
                        }

                        string cmdPrefix = "Cmd.Facility.PipingCreate.";

                        // The start and end points are both orgPnt, and -1 is passed in the fourth
                        // argument. A null result skips this port without adding anything.
                        var tracker = CreatePipeCreateTracker(drawingSurface,
                            cmdPrefix + utilityType,
                            (int)ID, -1, orgPnt, orgPnt);
                        if (tracker == null)
                            goto LNext;

                        tracker.Mode = TrackerMode.None;
                        // Trackers are coloured blue only when the application is in debug mode
                        // and the "TrackerBlue" debug switch is on.
                        if (Application.Debug && Application.get_Debug("TrackerBlue"))
                            tracker.ClientColorNo = SystemColorNo.Blue;

                        trackers.Add(tracker);

                        // Jumping to LNext after a piping tracker keeps the same primitive from
                        // also receiving a wiring tracker.
                        goto LNext;
                    }
                }

                if (makeElectricWiring)
                {
                    if (name1.IndexOf("DesignSymbolConnectingPortElectric") >= 0)
                    {
                        Primitives.Point point = primitives[name1] as Primitives.Point;
                        if (point != null)
                        {
                            Math.Point pnt = point.Location;
                            Math.Point baseP = BasePoint;
                            // A wiring port at the entity's base point is renamed, so its tracker
                            // is labelled as the base-point port instead of by its primitive key.
                            if (pnt.IsNear(baseP))
                                name1 = "BasePoint(DesignSymbolConnectingPortElectric)";

                            Tracker tracker = CreateElectricWiringCreateTracker(drawingSurface, pnt, name1);
                            if (tracker != null)
                            {
                                trackers.Add(tracker);
                            }
                        }
                    }
                }
            LNext:
                ;
            }

        // GC.KeepAlive keeps this instance reachable until every early exit and the normal path
        // have finished.
        LExit:
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds a wiring tracker for each Point primitive whose key contains
        /// "ConnectingPortElectricWire". The primitives come from the reversed shape when
        /// isReverseShape is set, and from the normal shape otherwise. Nothing is added when there
        /// is no parts item or no primitives. A null tracker is simply not added.
        /// </summary>
        protected void AddConnectingPortElectricWireTrackers(Trackers trackers,
            IDrawingSurface drawingSurface,
            bool isReverseShape)
        {
            if (GetPartsItem() != null)
            {
                if (drawingSurface != null)
                    _ = drawingSurface.ViewportID;

                Primitives.Primitives primitives;

                if (!isReverseShape)
                    primitives = GetPrimitives(drawingSurface);
                else
                    primitives = GetReverseShapePrimitives(drawingSurface);

                if (primitives != null)
                {
                    foreach (string name1 in primitives.Keys)
                    {
                        if (name1.IndexOf("ConnectingPortElectricWire") >= 0)
                        {
                            if (primitives[name1] is Primitives.Point point)
                            {
                                Math.Point pnt1 = point.Location;

                                Tracker tracker = CreateElectricWiringCreateTracker(drawingSurface,
                                    pnt1, name1);
                                if (tracker != null)
                                {
                                    trackers.Add(tracker);
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Registers snap points for the symbol's ports and pass points. Electric wiring ports are
        /// always added with the 電気(配線) description. Other ports are added when electricPointOnly
        /// is false. When it is true, 3D electric ports are added only if electric3D is set. Pass
        /// points are collected first and appended after all connect points.
        /// </summary>
        protected void AddDesignSymbolPortSearchPoints(
            SearchPoints points,
            IDrawingSurface drawingSurface,
            bool electricPointOnly,
            bool electric3D)
        {
            string name1;

            bool simple = true;

            var partsItem = GetSymbolPartsItem();
            if (partsItem == null)
            {
                simple = false;

                partsItem = GetPartsItem();
                if (partsItem == null)
                                        goto LExit;
            }

            PartsAlignmentInfo alignmentInfo = GetSinglePartsAlignmentInfo(drawingSurface, -1);
            if (drawingSurface != null)
                _ = drawingSurface.ViewportID;

            // This overload takes the inverted simple flag as its last argument, where the tracker
            // method passes it to GetViewMask instead.
            Primitives.Primitives primitives = partsItem.GetPrimitives(alignmentInfo,
                ValueParameter, drawingSurface, !simple);

            Math.PointArray passPoints = new Math.PointArray();

            // Reused for every port. Each key embeds the port's offset in entity-local axes
            // (Vector, YVector, Normal) relative to BasePoint, so keys stay the same while the
            // entity moves.
            Math.Point offset = new Math.Point();

            foreach (string pri1 in primitives.Keys)
            {
                name1 = pri1;

                // This substring matches every connecting-port kind, so the branches inside decide
                // which of them become snap points.
                if (name1.IndexOf("DesignSymbolConnectingPort") >= 0)
                {
                    if (primitives[name1] is Primitives.Point point)
                    {
                        Math.Point pnt = point.Location;

                        // Example: with BasePoint (10,0,0), Vector along X, YVector along Y and
                        // Normal along Z, a port at (12,3,0) gets offset (2,3,0).
                        offset.X = (pnt - BasePoint).ComponentsOfVector(Vector);
                        offset.Y = (pnt - BasePoint).ComponentsOfVector(YVector);
                        offset.Z = (pnt - BasePoint).ComponentsOfVector(Normal);

                        if (name1.IndexOf("DesignSymbolConnectingPortElectric") >= 0)
                        {
                            if (point.Location.IsNear(BasePoint))
                                name1 = "BasePoint(DesignSymbolConnectingPortElectric)";

                            string description = "電気(配線)";
                            // The wiring variant puts the primitive name (or the base-point label)
                            // inside the key and passes an extra true flag, so two wiring ports at
                            // the same offset still get different keys.
                            points.AddConnectPoint("SymbolConnectPoint(" + name1 + ")["
                                + offset.ToString() + "]", description, 
                                true, point.Location, drawingSurface, true);
                        }
                        else if (!electricPointOnly)
                        {
                            // Non-wiring ports share the plain "SymbolConnectPoint[offset]" key
                            // and carry no description.
                            points.AddConnectPoint("SymbolConnectPoint["
                                + offset.ToString() + "]", null, true, point.Location, drawingSurface);
                        }
                        else if (electric3D && (name1.IndexOf("DesignSymbolConnectingPort3DElectric") >= 0))
                        {
                            points.AddConnectPoint("SymbolConnectPoint["
                                + offset.ToString() + "]", null, true, point.Location, drawingSurface);
                        }
                    }
                }
                else if (name1.IndexOf("DesignSymbolSearchPoint") >= 0)
                {
                    // Pass points are only gathered here so they can be added after all connect
                    // points, using the same offset scheme.
                    if (primitives[name1] is Primitives.Point point)
                    {
                        passPoints.Add(point.Location);
                    }
                }
            }

            foreach (Math.Point pnt in passPoints)
            {
                offset.X = (pnt - BasePoint).ComponentsOfVector(Vector);
                offset.Y = (pnt - BasePoint).ComponentsOfVector(YVector);
                offset.Z = (pnt - BasePoint).ComponentsOfVector(Normal);

                // Pass points go through AddPoint rather than AddConnectPoint, under a
                // "SymbolPassPoint[offset]" key.
                points.AddPoint("SymbolPassPoint[" + (offset.ToString()) + "]",
                   pnt, drawingSurface);
            }

        LExit:
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Search-point counterpart of the wire tracker method: it adds a described connect point
        /// for each wire port. This method matches the parenthesised "(ConnectingPortElectricWire)"
        /// marker, so a name holding the marker without parentheses gets a tracker but no search
        /// point.
        /// </summary>
        protected void AddConnectingPortElectricWire(SearchPoints points,
            IDrawingSurface drawingSurface,
            bool isReverseShape)
        {
            Primitives.Primitives primitives;

            if (!isReverseShape)
                primitives = GetPrimitives(drawingSurface);
            else
                primitives = GetReverseShapePrimitives(drawingSurface);

            if (primitives != null)
            {
                foreach (string name1 in primitives.Keys)
                {
                    if (name1.Contains("(ConnectingPortElectricWire)"))
                    {
                        if (primitives[name1] is Primitives.Point point)
                        {
                            Math.Point pnt = point.Location;

                            // Same local-axis offset as in the design symbol method; it goes into
                            // the key so the point is identified relative to BasePoint.
                            Math.Point offset = new Math.Point
                            {
                                X = (pnt - BasePoint).ComponentsOfVector(Vector),
                                Y = (pnt - BasePoint).ComponentsOfVector(YVector),
                                Z = (pnt - BasePoint).ComponentsOfVector(Normal)
                            };

                            string description = "電気(配線)";
                            points.AddConnectPoint("SymbolConnectPoint(" + name1 + ")["
                                + offset.ToString() + "]", description, true,
                                point.Location, drawingSurface, true);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds an on-line snap along the speaker circle. Nothing is added when there is no speaker
        /// setting or when TryGetShape reports no shape for the current BasePoint.
        /// </summary>
        protected void AddSpeakerSearchPoints(SearchPoints points, IDrawingSurface drawingSurface)
        {
            Math.Circle speakerCircle = new Math.Circle();

            if (speakerSetting != null)
            {
                if (speakerSetting.TryGetShape(BasePoint, ref speakerCircle))
                {
                    points.AddOnLine("OnLineSpeakerCircle", speakerCircle, drawingSurface);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the placement used to fetch single-symbol primitives. ScaleX, ScaleY and ScaleZ
        /// are always replaced by the single scales, and the single offset for the surface is added
        /// to Point. In single-paper mode, Scale becomes the mark scale, multiplied by
        /// SingleBaseScale divided by the surface's TransformScale when a surface is given.
        /// </summary>
        public virtual PartsAlignmentInfo GetSinglePartsAlignmentInfo(
            IDrawingSurface drawingSurface, double dispScale)
        {
            PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;

            if (SinglePaperMode)
            {
                alignmentInfo.Scale = GetMarkScale(drawingSurface);
            }

            alignmentInfo.ScaleX = SingleScaleX;
            alignmentInfo.ScaleY = SingleScaleY;
            alignmentInfo.ScaleZ = SingleScaleZ;

            if (SinglePaperMode && (drawingSurface != null))
            {
                // Example: SingleBaseScale 100 on a surface with TransformScale 50 gives a factor
                // of 2, so a mark scale of 1.5 becomes 3. Without a surface, the mark scale is
                // left as is.
                double baseScale = SingleBaseScale / drawingSurface.TransformScale;
                alignmentInfo.Scale *= baseScale;
            }

            Math.Point ofs = GetSingleOffsetToModel(drawingSurface);

            // The offset is added after scaling, so it moves the placement point but does not
            // affect the scale.
            alignmentInfo.Point += ofs;

            GC.KeepAlive(this);

            return alignmentInfo;
        }

        /// <summary>
        /// Convenience wrapper that builds the full placement and returns only its Scale.
        /// </summary>
        public double GetSinglePartsAlignmentInfoScale(IDrawingSurface drawingSurface,
            double dispScale)
        {
            var info = GetSinglePartsAlignmentInfo(drawingSurface, dispScale);
            return info.Scale;
        }

        #endregion

        /// <summary>
        /// Converts a base subscript text size into a view size. It multiplies by SingleBaseScale
        /// for single-paper user parts that are not design symbols, then by the single subscript
        /// scale for the surface. When subscripts are not in paper mode, it divides by
        /// SymbolSubscriptStandardScale. Example: base 2.5, SingleBaseScale 2, surface scale 1,
        /// standard scale 50 gives 0.1.
        /// </summary>
        public double GetSymbolSubscriptToViewSize(double basTextSize,
            IDrawingSurface drawingSurface)
        {
            double txtSize = basTextSize;
            var partsItem = GetPartsItem();

            // All four conditions must hold; otherwise the base size goes on unscaled to the
            // surface scaling.
            if ((partsItem != null) && partsItem.IsUserParts()
                && partsItem.SinglePaperMode && !IsDesignSymbol()
            )
            {
                txtSize = partsItem.SingleBaseScale * basTextSize;
            }

            txtSize = GetSingleScaleForSubScriptText(drawingSurface) * txtSize;

            if (!SymbolSubscriptPaperMode)
            {
                txtSize /= SymbolSubscriptStandardScale;
            }

            return txtSize;
        }

        /// <summary>
        /// Inverse of GetSymbolSubscriptToViewSize: it applies the same three factors in reverse.
        /// Example: view 0.1 with surface scale 1, SingleBaseScale 2 and standard scale 50 gives
        /// 0.1 / 1 / 2 × 50 = 2.5. A zero surface scale or base scale would divide by zero.
        /// </summary>
        public double GetSymbolSubscriptToBaseSize(double viewTextSize,
            IDrawingSurface drawingSurface)
        {
            double txtSize = viewTextSize / GetSingleScaleForSubScriptText(drawingSurface);
            var part = GetPartsItem();

            if ((part != null) && part.IsUserParts()
                && part.SinglePaperMode && !IsDesignSymbol()
            )
            {
                txtSize /= part.SingleBaseScale;
            }

            if (!SymbolSubscriptPaperMode)
            {
                txtSize = SymbolSubscriptStandardScale * txtSize;
            }

            return txtSize;
        }

        /// <summary>
        /// Flattens the placement for plan display. Vector and Normal are moved into surface space.
        /// Vector is rebuilt as the X axis turned by its XY angle, and Normal is snapped to +Z or
        /// −Z. Both are then moved back with the reverse matrix, so the result is expressed in the
        /// entity's own coordinates.
        /// </summary>
        protected PartsAlignmentInfo GetSinglePlaneDispPartsAlignmentInfo(
            IDrawingSurface drawingSurface)
        {
            PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;

            alignmentInfo.Vector *= drawingSurface.TransformMatrix;
            alignmentInfo.Normal *= drawingSurface.TransformMatrix;

            double angle;
            // When IsNearXY holds for the transformed Vector, the angle is taken from YVector's XY
            // angle minus a quarter turn, and Normal is forced to +Z.
            if (alignmentInfo.Vector.IsNearXY())
            {
                angle = alignmentInfo.YVector.AngleXY() - 90.0;
                alignmentInfo.Normal = Math.Point.ZVector;
            }
            else
            {
                angle = alignmentInfo.Vector.AngleXY();
                // Only a Z component below −0.001 flips the normal, so a small negative Z from
                // rounding still counts as +Z.
                if (alignmentInfo.Normal.Z < -0.001)
                    alignmentInfo.Normal = -Math.Point.ZVector;
                else
                    alignmentInfo.Normal = Math.Point.ZVector;
            }

            // Example: an XY angle of 30 turns the X axis into (cos 30, sin 30, 0), so any Z tilt
            // of the original vector is dropped.
            Math.Point vector = Math.Point.XVector;
            vector.RotateZ(angle);
            alignmentInfo.Vector = vector;

            alignmentInfo.Vector *= drawingSurface.TransformReverseMatrix;
            alignmentInfo.Normal *= drawingSurface.TransformReverseMatrix;

            GC.KeepAlive(this);

            return alignmentInfo;
        }

        /// <summary>
        /// Marshals the boolean result as a single byte for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool GetParameter_LightDistributionData(string name, ref string value)
        {
            LightDistributionData distributionData;

            if (name == "IlluminanceAreaColor")
            {
                value = EmergencyLightingRangeColor.ToString();
                goto LExit;
            }
            else if (name == "IlluminanceAreaPenWidth")
            {
                value = EmergencyLightingRangeWidth.ToString();
                goto LExit;
            }
            else if (name == "IlluminanceAreaManualed")
            {
                value = EmergencyLightingManualed.ToString();
                goto LExit;
            }
            else if (name == "IlluminanceAreaHeight")
            {
                value = EmergencyLightingHeightText;
                goto LExit;
            }

            // 非常用照明:

            else if (name == "IlluminanceArea200")
            {
                // The 200 names always read the brightest tier.
                value = get_EmergencyLightingBrightestText(0);
                goto LExit;
            }
            else if (name == "IlluminanceArea200A1")
            {
                value = get_EmergencyLightingBrightestText(1);
                goto LExit;
            }
            else if (name == "IlluminanceArea200Ad1")
            {
                value = get_EmergencyLightingBrightestText(2);
                goto LExit;
            }
            else if (name == "IlluminanceArea200B1")
            {
                value = get_EmergencyLightingBrightestText(3);
                goto LExit;
            }
            else if (name == "IlluminanceArea200Bd1")
            {
                value = get_EmergencyLightingBrightestText(4);
                goto LExit;
            }
            else if (name == "IlluminanceAreaVisible200")
            {
                // Visibility is read for CurrentViewportID, so the same entity can report
                // different values in different viewports.
                bool visible = get_EmergencyLightingBrightestVisible(CurrentViewportID);
                value = visible.ToString();
                goto LExit;
            }
            else if (name == "IlluminanceAreaPattern200")
            {
                value = EmergencyLightingBrightestPattern.ToString();
                goto LExit;
            }
            else if (name == "IlluminanceArea100")
            {
                // In 1-lux mode the 100 names read the brightest tier and the 050 names read the
                // middle tier; otherwise they read the middle and darkest tiers.
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingBrightestText(0);
                else
                    value = get_EmergencyLightingMiddleText(0);

                goto LExit;
            }
            else if (name == "IlluminanceArea100A1")
            {
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingBrightestText(1);
                else
                    value = get_EmergencyLightingMiddleText(1);
                goto LExit;
            }
            else if (name == "IlluminanceArea100Ad1")
            {
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingBrightestText(2);
                else
                    value = get_EmergencyLightingMiddleText(2);

                goto LExit;
            }
            else if (name == "IlluminanceArea100B1")
            {
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingBrightestText(3);
                else
                    value = get_EmergencyLightingMiddleText(3);

                goto LExit;
            }
            else if (name == "IlluminanceArea100Bd1")
            {
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingBrightestText(4);
                else
                    value = get_EmergencyLightingMiddleText(4);

                goto LExit;
            }
            else if (name == "IlluminanceAreaVisible100")
            {
                if (EmergencyLighting1LuxMode)
                {
                    bool visible = get_EmergencyLightingBrightestVisible(CurrentViewportID);
                    value = visible.ToString();
                }
                else
                {
                    bool visible = get_EmergencyLightingMiddleVisible(CurrentViewportID);
                    value = visible.ToString();
                }

                goto LExit;
            }
            else if (name == "IlluminanceAreaPattern100")
            {
                if (EmergencyLighting1LuxMode)
                    value = EmergencyLightingBrightestPattern.ToString();
                else
                    value = EmergencyLightingMiddlePattern.ToString();
                goto LExit;
            }

            else if (name == "IlluminanceArea050")
            {
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingMiddleText(0);
                else
                    value = get_EmergencyLightingDarkestText(0);

                goto LExit;
            }
            else if (name == "IlluminanceArea050A1")
            {
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingMiddleText(1);
                else
                    value = get_EmergencyLightingDarkestText(1);

                goto LExit;
            }
            else if (name == "IlluminanceArea050Ad1")
            {
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingMiddleText(2);
                else
                    value = get_EmergencyLightingDarkestText(2);

                goto LExit;
            }
            else if (name == "IlluminanceArea050B1")
            {
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingMiddleText(3);
                else
                    value = get_EmergencyLightingDarkestText(3);

                goto LExit;
            }
            else if (name == "IlluminanceArea050Bd1")
            {
                if (EmergencyLighting1LuxMode)
                    value = get_EmergencyLightingMiddleText(4);
                else
                    value = get_EmergencyLightingDarkestText(4);

                goto LExit;
            }
            else if (name == "IlluminanceAreaVisible050")
            {
                if (EmergencyLighting1LuxMode)
                {
                    bool visible = get_EmergencyLightingMiddleVisible(CurrentViewportID);
                    value = visible.ToString();
                }
                else
                {
                    bool visible = get_EmergencyLightingDarkestVisible(CurrentViewportID);
                    value = visible.ToString();
                }

                goto LExit;
            }
            else if (name == "IlluminanceAreaPattern050")
            {
                if (EmergencyLighting1LuxMode)
                    value = EmergencyLightingMiddlePattern.ToString();
                else
                    value = EmergencyLightingDarkestPattern.ToString();

                goto LExit;
            }

            else if (name == "IlluminanceArea025")
            {
                // The 025 names always read the darkest tier.
                value = get_EmergencyLightingDarkestText(0);
                goto LExit;
            }
            else if (name == "IlluminanceArea025A1")
            {
                value = get_EmergencyLightingDarkestText(1);
                goto LExit;
            }
            else if (name == "IlluminanceArea025Ad1")
            {
                value = get_EmergencyLightingDarkestText(2);
                goto LExit;
            }
            else if (name == "IlluminanceArea025B1")
            {
                value = get_EmergencyLightingDarkestText(3);
                goto LExit;
            }
            else if (name == "IlluminanceArea025Bd1")
            {
                value = get_EmergencyLightingDarkestText(4);
                goto LExit;
            }
            else if (name == "IlluminanceAreaVisible025")
            {
                bool visible = get_EmergencyLightingDarkestVisible(CurrentViewportID);
                value = visible.ToString();
                goto LExit;
            }
            else if (name == "IlluminanceAreaPattern025")
            {
                value = EmergencyLightingDarkestPattern.ToString();
                goto LExit;
            }
            else if (name == "IlluminanceAreaPaint")
            {
                // The stored paint value is cast through int to PaintFlags, so the text is that
                // enum's ToString output rather than a raw number.
                int paint = (int)EmergencyLightingRangePaint;
                value = ((PaintFlags)paint).ToString();
                goto LExit;
            }
            else if (name == "Lp_H_Name")
            {
                value = Lp_H_Name;
                goto LExit;
            }
            else if (name == "Lp_Name1")
            {
                value = Lp_Name1;
                goto LExit;
            }
            else if (name == "Lp_All_Lmp_Flux1")
            {
                double double_Value = Lp_All_Lmp_Flux1;
                value = double_Value.ToString();
                goto LExit;
            }
            else if (name == "Lp_All_Lmp_N1")
            {
                int intvalue = Lp_All_Lmp_N1;
                value = intvalue.ToString();
                goto LExit;
            }
            else if (name == "Lp_All_Maint")
            {
                double doublevalue = Lp_All_Maint;
                value = doublevalue.ToString();
                goto LExit;
            }
            else if (name == "Lp_Lamp_Color")
            {
                double doublevalue = Lp_Lamp_Color;
                value = doublevalue.ToString();
                goto LExit;
            }
            else if (name == "Lp_Wat")
            {
                double doublevalue = Lp_Wat;
                value = doublevalue.ToString();
                goto LExit;
            }
            else if (name == "Lp_Sunpo_D")
            {
                double doublevalue = Lp_Sunpo_D;
                value = doublevalue.ToString();
                goto LExit;
            }
            else if (name == "Lp_Sunpo_W")
            {
                double doublevalue = Lp_Sunpo_W;
                value = doublevalue.ToString();
                goto LExit;
            }
            else if (name == "Lp_Sunpo_H")
            {
                double doublevalue = Lp_Sunpo_H;
                value = doublevalue.ToString();
                goto LExit;
            }
            else if (name == "Lp_Maker_Name")
            {
                value = Lp_Maker_Name;
                goto LExit;
            }
            else if ((name == "FigureLuminousPlanner") || (name == "FigureLuminousPlannerDrawing"))
            {
                // value is replaced only when distribution data exists and its DxfFilename is
                // non-empty; otherwise the caller's value is kept, though the method still returns
                // true.
                distributionData = GetLightDistributionData();

                if (distributionData != null)
                {
                    if (!string.IsNullOrEmpty(distributionData.DxfFilename))
                        value = distributionData.DxfFilename;
                }
            }
            else if (name == "FigureLuminousPlannerPicture")
            {
                // Same guard as the drawing names, but the value assigned here is JpgFilename.
                distributionData = GetLightDistributionData();

                if (distributionData != null)
                {
                    if (!string.IsNullOrEmpty(distributionData.DxfFilename))
                        value = distributionData.JpgFilename;
                }
            }
            else
            {
                // Unmatched names return false and leave value unchanged.
                GC.KeepAlive(this);
                return false;
            }

            // Every matched name, including the figure names that fall through without a jump,
            // reaches this exit and returns true.
            LExit:
            return true;
        }
    }
}
