/*
 * Converts a facility symbol's single-line offset between its stored symbol-local form and model
 * space. Resizes and moves symbol primitives around vertical pipes, decides which entities and
 * aggregate groups get hidden-line handling or connect-port display, computes scales for subscript
 * text and offsets, and matches stem-link properties by code. GetSingleOffsetToModel and
 * SetSingleOffsetFromModel mirror each other. One scales by the symbol ratios and then rotates out
 * of the symbol plane; the other rotates into the plane first and then divides by the same
 * factors. They share SinglePaperMode, the SingleScale family and the per-viewport offsets and
 * scales.
 */
using ValleLia.Primitives;
using ValleLia.Tools;
using System.Collections.Generic;
using System;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Shading;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// Reads the stored offset for the viewport. In paper mode it multiplies by view ratio ×
        /// property scale × viewport scale, then by SingleBaseScale / partsScale, and finally
        /// rotates the result into the model by the plane built from Normal and Vector. Example:
        /// partsScale 0.01 gives viewScale 100; with ratio 0.5, SingleScale 2 and viewport scale 1
        /// the ratio factor is 1, and SingleBaseScale 1 then multiplies the offset by 100.
        /// </summary>
        public Point GetSingleOffsetToModel(uint viewportID, double partsScale)
        {
            Point result = get_SingleOffset(viewportID);
            if (SinglePaperMode)
            {
                bool isDefault = get_IsDefaultSingleOffset(viewportID);
                // Ratio scaling is skipped only when the stored offset is the default one and
                // IsDefaultSingleOffsetSimplePaperScale is set; in every other paper-mode case it
                // runs.
                if (!isDefault || !IsDefaultSingleOffsetSimplePaperScale)
                {
                    double singleScale = get_SingleScale(viewportID);
                    // viewScale is the reciprocal of partsScale, so a partsScale of 0.01 means a
                    // view scale of 100.
                    double viewScale = 1d / partsScale;
                    // With per-axis sizing, each coordinate gets its own ratio and axis scale
                    // instead of one uniform factor.
                    if (EnablePropertySingleSizeAxis)
                    {
                        double scaleX = SingleScaleX * singleScale;
                        double ratioX = GetSymbolRatioByViewScaleX(viewScale) * scaleX;
                        result.X = result.X * ratioX;
                        double scaleY = SingleScaleY * singleScale;
                        double ratioY = GetSymbolRatioByViewScaleY(viewScale) * scaleY;
                        result.Y = result.Y * ratioY;
                        double scaleZ = SingleScaleZ * singleScale;
                        double ratioZ = GetSymbolRatioByViewScaleZ(viewScale) * scaleZ;
                        result.Z = result.Z * ratioZ;
                    }
                    else
                    {
                        double scale = SingleScale * singleScale;
                        result.op_MultiplicationAssignment(GetSymbolRatioByViewScale(viewScale) * scale);
                    }
                }
                // Applied in paper mode whether or not the ratio step above ran.
                result.op_MultiplicationAssignment(SingleBaseScale / partsScale);
            }
            Point vector = base.Vector;
            // FromPlane turns the symbol-local offset into model directions;
            // SetSingleOffsetFromModel uses ToPlane with the same Normal and Vector to undo this.
            Matrix matrix = Matrix.FromPlane(base.Normal, vector);
            result.op_MultiplicationAssignment(matrix);
            // GC.KeepAlive keeps this object reachable until the computation has finished.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Takes viewport ID and scale from the surface; a null surface leaves the entity
        /// untouched, without even a backup.
        /// </summary>
        public void SetSingleOffsetFromModel(Point offset, IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool isDefault)
        {
            if (drawingSurface != null)
            {
                SetSingleOffsetFromModel(offset, drawingSurface.ViewportID, drawingSurface.TransformScale, isDefault);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Inverse of GetSingleOffsetToModel, with the steps in reverse order: rotate into the
        /// symbol plane, divide by the ratio factors, then divide by SingleBaseScale / partsScale.
        /// Example: a model offset (100,0,0) with an identity plane, ratio factor 1,
        /// SingleBaseScale 1 and partsScale 0.01 is stored as (1,0,0), which the getter turns back
        /// into (100,0,0).
        /// </summary>
        public void SetSingleOffsetFromModel(Point offset, uint viewportID, double partsScale, [MarshalAs(UnmanagedType.U1)] bool isDefault)
        {
            // The backup is taken before any state changes, so the previous offset can be
            // restored.
            this.Backup();
            Point point = offset;
            Point vector = base.Vector;
            Matrix matrix = Matrix.ToPlane(base.Normal, vector);
            point.op_MultiplicationAssignment(matrix);
            if (SinglePaperMode)
            {
                // Unlike the getter, the default test here uses the caller's isDefault flag rather
                // than the per-viewport default state.
                if (!isDefault || !IsDefaultSingleOffsetSimplePaperScale)
                {
                    double singleScale = this.get_SingleScale(viewportID);
                    double viewScale = 1d / partsScale;
                    if (EnablePropertySingleSizeAxis)
                    {
                        double scaleX = SingleScaleX * singleScale;
                        double ratioX = GetSymbolRatioByViewScaleX(viewScale) * scaleX;
                        point.X = point.X / ratioX;
                        double scaleY = SingleScaleY * singleScale;
                        double ratioY = GetSymbolRatioByViewScaleY(viewScale) * scaleY;
                        point.Y = point.Y / ratioY;
                        double scaleZ = SingleScaleZ * singleScale;
                        double ratioZ = GetSymbolRatioByViewScaleZ(viewScale) * scaleZ;
                        point.Z = point.Z / ratioZ;
                    }
                    else
                    {
                        double scale = SingleScale * singleScale;
                        double ratio = GetSymbolRatioByViewScale(viewScale) * scale;
                        point.op_DivisionAssignment(ratio);
                    }
                }
                point.op_DivisionAssignment(SingleBaseScale / partsScale);
            }
            // A default offset goes to DefaultSingleOffset, which is not tied to a viewport;
            // otherwise the value is stored only for this viewport.
            if (isDefault)
            {
                DefaultSingleOffset = point;
            }
            else
            {
                this.set_SingleOffset(viewportID, point);
            }
        }

        /// <summary>
        /// Thin virtual wrapper that calls GetPrimitivesElectricDesignSymbol with its boolean
        /// argument fixed to false; derived classes may override it.
        /// </summary>
        public virtual ValleLia.Primitives.Primitives GetPrimitivesElectricDesignSymbolOfCG(IDrawingSurface drawingSurface, double dispScale)
        {
            return GetPrimitivesElectricDesignSymbol(drawingSurface, false, dispScale);
        }

        /// <summary>
        /// True for the listed general drawing entity types whatever the surface. For a
        /// FacilityEntity it is true only when the entity is not a route and can be drawn as a
        /// single depiction on this surface. Null and all other types give false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsEnableElectricDesignSymbolHiddenLine(ValleLia.Databases.DbEntity entity, IDrawingSurface drawingSurface)
        {
            if (entity == null)
            {
                return false;
            }
            string entityType = entity.EntityType;
            // Exact, case-sensitive string comparisons; a type string that differs in any
            // character falls through to the facility check.
            if ((entityType == "General.Line.Line") || (entityType == "General.Circle.Circle") || (entityType == "General.Arc.Arc") || (entityType == "General.Ellipse.Ellipse") || (entityType == "General.EllipseArc.EllipseArc") || (entityType == "General.Rectangle.Rectangle") || (entityType == "General.RegularPolygon.RegularPolygon") || (entityType == "General.PaintArea.PaintArea") || (entityType == "General.Polyline.Polyline") || (entityType == "General.Spline.Spline") || (entityType == "General.Bezier.Bezier") || (entityType == "General.Lines.Lines") || (entityType == "General.CloudMark.CloudMark") || (entityType == "General.Line.LineArrowed"))
            {
                return true;
            }
            FacilityEntity facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null)
            {
                return false;
            }
            if (!facilityEntity.IsRoute() && facilityEntity.canSingleDepiction(drawingSurface))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True as soon as any chained item's vector is parallel to the viewing direction. Null or
        /// empty ChainedItems gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool HaveVerticalPipe(IDrawingSurface drawingSurface)
        {
            // The view's Z axis is mapped back into model space, so this point is the viewing
            // direction in model coordinates.
            Point point = Point.ZVector * drawingSurface.TransformReverseMatrix;
            if ((ChainedItems != null) && (ChainedItems.Count > 0))
            {
                using (Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator = ChainedItems.Values.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.Vector.IsParallel(point))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Enlarges the symbol so it fits around a vertical pipe seen end-on. Nothing happens when
        /// prims is null, for design symbols, when neither paper mode nor the vertical-pipe size
        /// property is on, when no chained pipe points at the viewer, or for IsInpreMachine
        /// entities. Example: singleLength 4 and pipeLength 6 give ratio 1.5 and extension 2;
        /// circles around the base point grow 1.5×, and other parts move 2 units outward.
        /// </summary>
        public void CorrectSymbolByVerticalPipe(ValleLia.Primitives.Primitives prims, IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool vPipeOnly)
        {
            if ((prims != null) && (!IsDesignSymbol()))
            {
                double markInterpolater;
                // Stays 1 when singleLength is near zero, so the near-1 check below then returns
                // without changing anything.
                double ratio = 1d;
                if (SinglePaperMode || EnablePropertySingleSizeVerticalPipe)
                {
                    if (!this.HaveVerticalPipe(drawingSurface))
                    {
                        return;
                    }
                    if (IsInpreMachine())
                    {
                        return;
                    }
                    markInterpolater = GetMarkInterpolater(drawingSurface);
                    double singleLength = GetSingleLength(0.8, drawingSurface) * markInterpolater;
                    // Half the pipe size is divided by TransformScale; both it and the single
                    // length are multiplied by the same markInterpolater.
                    double halfPipeSize = GetVerticalPipeSingleSize(drawingSurface) * 0.5;
                    double pipeLength = (halfPipeSize / drawingSurface.TransformScale) * markInterpolater;
                    double extension = pipeLength - singleLength;
                    if (!Calc.IsNearZero(singleLength))
                    {
                        ratio = pipeLength / singleLength;
                    }
                    // A ratio near 1 means the symbol already matches the pipe size.
                    if (Calc.IsNearValue(ratio, 1d))
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    foreach (Primitive prim in prims.Values)
                    {
                        // Exact GetType comparisons, so subclasses of these primitive types are
                        // not matched.
                        if (prim.GetType() == typeof(ValleLia.Primitives.Circle))
                        {
                            ValleLia.Primitives.Circle circle = (ValleLia.Primitives.Circle)prim;
                            // Only circles and arcs centred on the base point are scaled by ratio;
                            // an arc with another centre falls through to the later Arc branch.
                            if (circle.Shape.Center.IsNear(base.BasePoint))
                            {
                                circle.Shape.Radius = circle.Shape.Radius * ratio;
                                continue;
                            }
                        }
                        else if (prim.GetType() == typeof(ValleLia.Primitives.Arc))
                        {
                            ValleLia.Primitives.Arc arc = (ValleLia.Primitives.Arc)prim;
                            if (arc.Shape.Center.IsNear(base.BasePoint))
                            {
                                arc.Shape.Radius = arc.Shape.Radius * ratio;
                                continue;
                            }
                        }
                        // With vPipeOnly, only the concentric circles and arcs above are changed.
                        if (vPipeOnly)
                        {
                            continue;
                        }
                        if (prim.GetType() == typeof(ValleLia.Primitives.Line))
                        {
                            ValleLia.Primitives.Line item = (ValleLia.Primitives.Line)prim;
                            // The midpoint offset is flattened onto the view plane: transformed to
                            // view space, Z zeroed, then transformed back to model space.
                            Point offset = item.Shape.Middle - base.BasePoint;
                            Point projected = offset * drawingSurface.TransformMatrix;
                            projected.Z = 0d;
                            projected.op_MultiplicationAssignment(drawingSurface.TransformReverseMatrix);
                            // When the midpoint sits on the base point, the start point gives the
                            // direction instead.
                            if (offset.IsNear())
                            {
                                offset = item.Shape.S - base.BasePoint;
                            }
                            // A radial line (pointing away from the base point) is stretched: each
                            // endpoint moves along its own flattened offset so its distance grows
                            // by extension. Example: an endpoint 4 units out with extension 2 is
                            // scaled by 6/4 and ends 6 units out. The endpoint is rebuilt as
                            // BasePoint plus the flattened offset, so its depth along the view
                            // direction is dropped.
                            if (offset.IsParallel(item.Shape.Vector))
                            {
                                offset = item.Shape.S - base.BasePoint;
                                projected = offset * drawingSurface.TransformMatrix;
                                projected.Z = 0d;
                                projected.op_MultiplicationAssignment(drawingSurface.TransformReverseMatrix);
                                double length = projected.Length();
                                // An endpoint lying on the base point after flattening has no
                                // direction and is left where it is.
                                if (!Calc.IsNearZero(length))
                                {
                                    projected.op_MultiplicationAssignment((length + extension) / length);
                                    item.Shape.S = base.BasePoint + projected;
                                }
                                offset = item.Shape.E - base.BasePoint;
                                projected = offset * drawingSurface.TransformMatrix;
                                projected.Z = 0d;
                                projected.op_MultiplicationAssignment(drawingSurface.TransformReverseMatrix);
                                length = projected.Length();
                                if (!Calc.IsNearZero(length))
                                {
                                    projected.op_MultiplicationAssignment((length + extension) / length);
                                    item.Shape.E = base.BasePoint + projected;
                                }
                            }
                            else
                            {
                                // A non-radial line is moved without stretching. The factor
                                // (length + extension) / length − 1 equals extension / length, so
                                // both ends shift by exactly extension along the flattened
                                // midpoint direction.
                                double length = projected.Length();
                                projected.op_MultiplicationAssignment((length + extension) / length - 1d);
                                item.Shape.S = item.Shape.S + projected;
                                item.Shape.E = item.Shape.E + projected;
                            }
                        }
                        else if (prim.GetType() == typeof(ValleLia.Primitives.TriangleFace))
                        {
                            ValleLia.Primitives.TriangleFace face = (ValleLia.Primitives.TriangleFace)prim;
                            // A triangle face's base point is pushed outward by extension along
                            // its direct offset, without flattening to the view plane.
                            Point shape = face.Shape.BasePoint - base.BasePoint;
                            double length = shape.Length();
                            shape.op_MultiplicationAssignment((length + extension) / length);
                            face.Shape.BasePoint = base.BasePoint + shape;
                        }
                        else if (prim.GetType() == typeof(ValleLia.Primitives.Arc))
                        {
                            // A non-concentric arc keeps its radius; its centre moves outward by
                            // extension along the flattened offset, as for lines.
                            ValleLia.Primitives.Arc arc2 = (ValleLia.Primitives.Arc)prim;
                            Point centerOffset = arc2.Shape.Center - base.BasePoint;
                            Point projectedCenter = centerOffset * drawingSurface.TransformMatrix;
                            projectedCenter.Z = 0d;
                            projectedCenter.op_MultiplicationAssignment(drawingSurface.TransformReverseMatrix);
                            double radius = projectedCenter.Length();
                            projectedCenter.op_MultiplicationAssignment((radius + extension) / radius);
                            Point center = base.BasePoint + projectedCenter;
                            arc2.Shape.Center = center;
                        }
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Sets hatch style 1 and takes pitch and width from DrawingSettings, each defaulting to 1
        /// when the key is absent. The width key is looked up exactly as written.
        /// </summary>
        public void SetT16Hatch(Primitive prim)
        {
            prim.SetHatchStyle(1);
            string key = "StaticSettings.Facility.t16HatchPitch";
            prim.SetHatchPitch(base.DrawingSettings.GetSingle(key, 1f));
            key = "StaticSettings.Facility.t16HatchhWidth";
            prim.SetHatchWidth(base.DrawingSettings.GetInt16(key, 1));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Picks the face of the emergency-lighting bounding box that faces the viewer: Normal,
        /// Vector and YVector are tested in that order against the view Z axis, giving planes 1, 3
        /// and 2. If none is parallel, the box's XY range is used.
        /// </summary>
        public ValleLia.Math.Rectangle GetSymbolHiddenLineRectangle(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool includeHiddenLuminaireDistance)
        {
            ValleLia.Math.Rectangle rectangle = new ValleLia.Math.Rectangle();
            Box boundingBoxByEnableEmergencyLightingCircle = GetBoundingBoxByEnableEmergencyLightingCircle(drawingSurface, false);
            // Each box axis is transformed into view space first, so "parallel to Z" means
            // pointing at the viewer.
            if (ValleLia.Math.Point.IsParallel(boundingBoxByEnableEmergencyLightingCircle.Normal * drawingSurface.TransformMatrix, ValleLia.Math.Point.ZVector))
            {
                rectangle = boundingBoxByEnableEmergencyLightingCircle.get_Plane(1);
            }
            else if (ValleLia.Math.Point.IsParallel(boundingBoxByEnableEmergencyLightingCircle.Vector * drawingSurface.TransformMatrix, ValleLia.Math.Point.ZVector))
            {
                rectangle = boundingBoxByEnableEmergencyLightingCircle.get_Plane(3);
            }
            else if (ValleLia.Math.Point.IsParallel(boundingBoxByEnableEmergencyLightingCircle.YVector * drawingSurface.TransformMatrix, ValleLia.Math.Point.ZVector))
            {
                rectangle = boundingBoxByEnableEmergencyLightingCircle.get_Plane(2);
            }
            else
            {
                RectangleF rangeOnXY = boundingBoxByEnableEmergencyLightingCircle.GetRangeOnXY();
                ValleLia.Math.Rectangle item = new ValleLia.Math.Rectangle(rangeOnXY);
                rectangle = item;
            }
            // The hidden-luminaire distance is divided by TransformScale and added once per side.
            // Example: distance 5 at TransformScale 0.5 gives 10, so width and height each grow by
            // 20.
            if (includeHiddenLuminaireDistance)
            {
                double luminaireDistance = base.WiringMarkSetting.GetHiddenLuminaireDistance();
                luminaireDistance = (1d / drawingSurface.TransformScale) * luminaireDistance;
                double margin = luminaireDistance * 2d;
                rectangle.Width += margin;
                rectangle.Height += margin;
            }
            GC.KeepAlive(this);
            return rectangle;
        }

        /// <summary>
        /// True only for the nine electrical aggregate groups tested here; any other key, including
        /// null, gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsShowSingleConnectPort()
        {
            string aggregateGroupKey = AggregateGroupKey;
            if ((!(aggregateGroupKey == "Luminaire") && !(aggregateGroupKey == "Outlet") && (!(aggregateGroupKey == "Switch") && !(aggregateGroupKey == "ElectricalAppliances") && !(aggregateGroupKey == "Switchboard"))) && ((!(aggregateGroupKey == "Transformer") && !(aggregateGroupKey == "ElectricGenerator")) && !(aggregateGroupKey == "FireAlarmSystem") && !(aggregateGroupKey == "Speaker")))
            {
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Narrower than IsShowSingleConnectPort: only Outlet and Switch qualify.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsShowSingleConnectPortOfBasePointOnly()
        {
            string aggregateGroupKey = AggregateGroupKey;
            if ((!(aggregateGroupKey == "Outlet") && !(aggregateGroupKey == "Switch")))
            {
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Works as an exclusion list. A machine is shown unless its group is one of the nineteen
        /// listed structural, piping, diffuser or marker groups. Non-machines are never shown, and
        /// a machine with a null key is shown.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsShowSingleConnectPortForElectricMode()
        {
            if (!this.IsMachine())
            {
                return false;
            }
            string aggregateGroupKey = AggregateGroupKey;
            if ((((((!(aggregateGroupKey == "Mount") && !(aggregateGroupKey == "Tank")) && (!(aggregateGroupKey == "CollectingPipe") && !(aggregateGroupKey == "Header") && (!(aggregateGroupKey == "MachineFoundation") && !(aggregateGroupKey == "Support")) && !(aggregateGroupKey == "HangerBolt"))) && ((!(aggregateGroupKey == "MeterUnit") && !(aggregateGroupKey == "RefrigerantPipeRack")) && (!(aggregateGroupKey == "PipeCover") && !(aggregateGroupKey == "PipeTrap")))) && (((!(aggregateGroupKey == "DiffuserCircle") && !(aggregateGroupKey == "DiffuserSquare") && !(aggregateGroupKey == "MaintenanceSpace")) && !(aggregateGroupKey == "Etc")) && (!(aggregateGroupKey == "PartsConnectingPort") && !(aggregateGroupKey == "PartsSearchPoint")))) && (!(aggregateGroupKey == "DesignSymbolConnectingPort") && !(aggregateGroupKey == "DesignSymbolSearchPoint"))))
            {
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Returns 1 for a null surface. In paper mode, per-axis sizing uses W and H ratios times
        /// SingleScaleW and SingleScaleH, replacing SingleScale rather than multiplying it;
        /// otherwise the view ratio multiplies SingleScale. Outside paper mode the alignment scale
        /// multiplies SingleScale. The viewport's single scale is applied last.
        /// </summary>
        public double GetSingleScaleForSubScriptText(IDrawingSurface drawingSurface)
        {
            if (drawingSurface == null)
            {
                return 1d;
            }
            double singleScale = SingleScale;
            if (SinglePaperMode)
            {
                if (EnablePropertySingleSizeAxis)
                {
                    double symbolRatioByViewScaleW = GetSymbolRatioByViewScaleW(drawingSurface);
                    double widthScale = symbolRatioByViewScaleW * SingleScaleW;
                    double symbolRatioByViewScaleH = GetSymbolRatioByViewScaleH(drawingSurface);
                    double heightScale = symbolRatioByViewScaleH * SingleScaleH;
                    // The smaller axis factor is used. Example: W gives 0.5×2 = 1 and H gives
                    // 0.5×3 = 1.5, so 1 is used, and a viewport scale of 2 then yields 2.
                    singleScale = (widthScale < heightScale) ? widthScale : heightScale;
                }
                else
                {
                    double ratio = GetSymbolRatioByViewScale(drawingSurface);
                    singleScale = ratio * singleScale;
                }
            }
            else
            {
                PartsAlignmentInfo partsAlignmentInfo = base.PartsAlignmentInfo;
                singleScale = partsAlignmentInfo.Scale * singleScale;
            }
            double result = get_SingleScale(drawingSurface.ViewportID) * singleScale;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Normalizes stemCode, either derived from name when empty or parsed and re-stringified,
        /// and compares it with each property's stem info code reduced to its base code. Matching
        /// stem-link properties are collected and set isStemLink to true. A matching non-link
        /// property with the requested name sets it to false. With no match, isStemLink keeps the
        /// caller's value.
        /// </summary>
        public List<string> GetStemLinkPropertyInfo(string name, ref bool isStemLink, ref string stemCode)
        {
            List<string> result = new List<string>();
            if (string.IsNullOrEmpty(stemCode))
            {
                ValleLia.Tools.StemLinkProperties.PropertyLinkStemCode linkStemCode = ValleLia.Tools.StemLinkProperties.GetLinkStemCode(name);
                stemCode = (string)linkStemCode.ToString();
            }
            else
            {
                ValleLia.Tools.StemLinkProperties.PropertyLinkStemCode linkStemCode2 = ValleLia.Tools.StemLinkProperties.Parse(stemCode);
                stemCode = (string)linkStemCode2.ToString();
            }
            string resultStemCode = stemCode;
            foreach (string current in base.GetPropertyKeys())
            {
                string stemInfoCode = base.GetPropertyStemInfoCode(current, true);
                string code = stemInfoCode;
                if (stemInfoCode != null)
                {
                    char[] separator = new char[]
					{
						'@'
					};
                    // The base code is the text before the first '@', then before the first '&'.
                    string codePart = stemInfoCode.Split(separator)[0];
                    char[] separator2 = new char[]
					{
						'&'
					};
                    string[] parts = codePart.Split(separator2);
                    string firstPart = parts[0];
                    code = firstPart;
                    if (firstPart == "OPE_A")
                    {
                        // parts[0] is "OPE_A" here, so only later segments can equal "MAX".
                        // Example: "OPE_A&MAX@x" gives the code "OPE_A_MAX".
                        int index = 0;
                        while (index < parts.Length)
                        {
                            if (parts[index] == "MAX")
                            {
                                string maxPart = parts[index];
                                code = (string)(parts[0] + "_" + maxPart);
                                break;
                            }
                            index++;
                        }
                    }
                }
                if (stemCode == code)
                {
                    bool flag = false;
                    base.TryGetPropertyIsStemLinkProperties(current, ref flag);
                    // The full unreduced stem info code is kept; with several matches, the last
                    // property enumerated wins.
                    resultStemCode = stemInfoCode;
                    if (flag)
                    {
                        isStemLink = flag;
                        result.Add(current);
                    }
                    else if (name == current)
                    {
                        isStemLink = flag;
                    }
                }
            }
            // stemCode comes back as the raw code of the last match, or as the normalized code
            // when nothing matched.
            stemCode = resultStemCode;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// vectorType 1, 2 or 3 picks the X, Y or Z scale and view ratio, but only when that axis's
        /// symbol size is enabled; any other value uses the uniform ones. Returns 1 for a null
        /// surface. The result is viewport scale × ratio × the chosen scale.
        /// </summary>
        private double GetSingleScaleForSubScriptOffset(IDrawingSurface drawingSurface, int vectorType)
        {
            if (drawingSurface == null)
            {
                return 1d;
            }
            double singleScale = SingleScale;
            if (vectorType == 1)
            {
                if (IsEnabledSymbolSizeX())
                {
                    singleScale = SingleScaleX;
                }
            }
            else if ((vectorType == 2) && IsEnabledSymbolSizeY())
            {
                singleScale = SingleScaleY;
            }
            else if ((vectorType == 3) && IsEnabledSymbolSizeZ())
            {
                singleScale = SingleScaleZ;
            }
            double ratio = 1d;
            if (SinglePaperMode)
            {
                ratio = GetSymbolRatioByViewScale(drawingSurface);
                if (vectorType == 1)
                {
                    if (IsEnabledSymbolSizeX())
                    {
                        ratio = GetSymbolRatioByViewScaleX(drawingSurface);
                    }
                }
                else if ((vectorType == 2) && IsEnabledSymbolSizeY())
                {
                    ratio = GetSymbolRatioByViewScaleY(drawingSurface);
                }
                else if ((vectorType == 3) && IsEnabledSymbolSizeZ())
                {
                    ratio = GetSymbolRatioByViewScaleZ(drawingSurface);
                }
            }
            // The symbol's parts item is preferred, with the entity's own parts item as fallback.
            PartsItem partsItem = GetSymbolPartsItem();
            if (partsItem == null)
            {
                partsItem = base.GetPartsItem();
            }
            // For single depiction in paper mode, the ratio is divided by TransformScale, and user
            // parts also apply their SingleBaseScale. In paper mode without single depiction, or
            // without a parts item, the plain view ratio is kept; outside paper mode the alignment
            // scale applies.
            if ((partsItem != null) && (SinglePaperMode && canSingleDepiction(drawingSurface)))
            {
                ratio = ratio / drawingSurface.TransformScale;
                if (partsItem.IsUserParts())
                {
                    ratio = partsItem.SingleBaseScale * ratio;
                }
            }
            else if (!SinglePaperMode)
            {
                PartsAlignmentInfo partsAlignmentInfo = base.PartsAlignmentInfo;
                ratio = partsAlignmentInfo.Scale * ratio;
            }
            double result = get_SingleScale(drawingSurface.ViewportID) * (ratio * singleScale);
            GC.KeepAlive(this);
            return result;
        }

        public void SetQuestionToPointDisp()
        {
            // Only entities whose PartsID is a question parts ID get the flag; other entities are
            // left unchanged.
            if (PartsID != null && PartsID.IsQuestionPartsID())
            {
                base.SetPropertyValue("QuestionToPointDisp", "True", "", PartsDataTypes.Flag);
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsQuestionToPointDisp()
        {
            // Checks only that the property exists, not its value.
            return ContainsProperty("QuestionToPointDisp");
        }
    }
}
