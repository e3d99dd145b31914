/*
 * Builds the drawable primitives and the duct connection points for a diffuser, choosing one
 * drawing or connection routine per diffuser kind through a chain of Is… tests. GetPrimitives
 * first chooses between the normal depiction and the single (symbol) depiction through
 * canSingleDepiction. The single path scales a symbol parts item by the same view-scale rules that
 * GetSinglePartsAlignmentInfo applies. In design-symbol mode it may append a "SubText" label
 * chosen by which way the item's vector points along the screen Z axis. FindAndCreateChainedItem,
 * GetChainedItem and IsConnectable route a point and a vector to kind-specific chained-item
 * routines, and IsConnectable also tests the point against the crossings of the connectable box.
 */
namespace ValleLia.Entities.Facility;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using Calc = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;

public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
{
    /// <summary>
    /// Returns null when no branch yields primitives, for example for an unmatched kind or a parts
    /// item with no parts, so callers must handle null.
    /// </summary>
    public override Primitives GetPrimitives(IDrawingSurface drawingSurface)
    {
        Primitives primitives = null;

        // zvector is the screen Z axis carried into model space by the reverse transform. In the
        // single path, a kind whose Normal is parallel to it gets its flat single routine, and any
        // other kind gets the full routine.
        Matrix transformMatrix = drawingSurface.TransformReverseMatrix;
        Point zvector = Point.ZVector * transformMatrix;
        string classKey;
        double textSize;
        Text subText;
        Point primnormal;
        Point screennormal;
        Matrix matrix;
        // Kinds are tested in a fixed order: Anemo/Pan, then Register/Smoke, Linear, Linear2,
        // Gallery, Hood and finally the nozzle group. An item that matches several tests takes the
        // first one that matches.
        if (!this.canSingleDepiction(drawingSurface)) {
            if (!(this.IsAnemo() || this.IsPan() || this.IsAnemo2() || this.IsPan2())) {
                if (!(this.IsRegister() || this.IsSmoke() || this.IsRegister2() || this.IsSmoke2())) {
                    if (this.IsLinear()) {
                        primitives = this.GetPrimitivesLiner(drawingSurface);
                    } else if (this.IsLinear2()) {
                        primitives = this.GetPrimitivesLiner2(drawingSurface);
                    } else if (!(this.IsGallery() || this.IsGallery2())) {
                        if (this.IsHood()) {
                            primitives = this.GetPrimitivesHood(drawingSurface);
                        } else if (this.IsNozzle() || this.IsPanker() || this.IsBendcap() || this.IsWeatherCover()) {
                            PartsAlignmentInfo partsAlignmentInfo0 = this.PartsAlignmentInfo;
                            if (this.ChainedItems != null && this.ChainedItems.Count > 0) {
                                ChainedItem chainedItem = this.get_ChainedItem(1);
                                if (chainedItem != null) {
                                    bool reverseX = partsAlignmentInfo0.ReverseX;
                                    // The chained vector is compared with the alignment vector, or
                                    // with its negation when ReverseX is set. On a near match the
                                    // alignment vector is negated before drawing.
                                    if ((!reverseX && chainedItem.Vector.IsNear(partsAlignmentInfo0.Vector))
                                        || (reverseX && chainedItem.Vector.IsNear(-partsAlignmentInfo0.Vector))) {
                                        Point reversed = -partsAlignmentInfo0.Vector;
                                        partsAlignmentInfo0.Vector = reversed;
                                    }
                                }
                            }
                            // Drawing happens only when a parts item exists and holds at least one
                            // part; otherwise primitives stays null.
                            PartsItem partsItem0 = this.GetPartsItem();
                            if (partsItem0 != null) {
                                if (partsItem0.Parts.Count > 0) {
                                    primitives = partsItem0.GetPrimitives(partsAlignmentInfo0, this.ValueParameter, drawingSurface);
                                }
                            }
                        }
                    } else {
                        primitives = this.GetPrimitivesGallery(drawingSurface);
                    }
                } else {
                    primitives = this.GetPrimitivesRegister(drawingSurface);
                }
            } else {
                primitives = this.GetPrimitivesAnemo(drawingSurface);
            }
        } else {
            // The single depiction draws the symbol parts item when one exists. The per-kind
            // single routines in the else branch run only when GetSymbolPartsItem returns null.
            PartsItem partsItem1 = this.GetSymbolPartsItem();
            if (partsItem1 != null) {
                PartsAlignmentInfo partsAlignmentInfo0 = this.PartsAlignmentInfo;
                if (this.IsNozzle() || this.IsPanker() || this.IsBendcap() || this.IsWeatherCover()) {
                    if (this.ChainedItems != null && this.ChainedItems.Count > 0) {
                        ChainedItem chainedItem = this.get_ChainedItem(1);
                        if (chainedItem != null) {
                            bool reverseX = partsAlignmentInfo0.ReverseX;
                            if ((!reverseX && chainedItem.Vector.IsNear(partsAlignmentInfo0.Vector))
                                || (reverseX && chainedItem.Vector.IsNear(-partsAlignmentInfo0.Vector))) {
                                Point reversed = -partsAlignmentInfo0.Vector;
                                partsAlignmentInfo0.Vector = reversed;
                            }
                        }
                    }
                }
                // singleBaseScale multiplies the per-viewport single scale by the item's own
                // SingleScale, e.g. 2 × 1.5 = 3.
                double scale = this.get_SingleScale(drawingSurface.ViewportID);
                var singleBaseScale = scale * this.SingleScale;
                double symbolRatio;
                double result = 1;
                double result2 = 1;
                double result3 = 1;
                // In paper mode the symbol ratio is the inverse of the surface scale, so
                // TransformScale 0.01 gives 100. With per-axis sizing, the three axis ratios feed
                // ScaleX/Y/Z and Scale is reset to 1. Otherwise a single ratio goes into Scale and
                // the axis factors stay 1.
                if (this.SinglePaperMode) {
                    symbolRatio = 1 / drawingSurface.TransformScale;
                    if (this.EnablePropertySingleSizeAxis) {
                        result = this.GetSymbolRatioByViewScaleX(symbolRatio);
                        result2 = this.GetSymbolRatioByViewScaleY(symbolRatio);
                        result3 = this.GetSymbolRatioByViewScaleZ(symbolRatio);
                        partsAlignmentInfo0.Scale = 1;
                    } else {
                        partsAlignmentInfo0.Scale = this.GetSymbolRatioByViewScale(symbolRatio);
                    }
                }
                // Outside paper mode, Scale keeps its stored value times singleBaseScale, e.g. 1 ×
                // 3 = 3.
                partsAlignmentInfo0.Scale *= singleBaseScale;
                partsAlignmentInfo0.ScaleX = this.SingleScaleX * result;
                partsAlignmentInfo0.ScaleY = this.SingleScaleY * result2;
                partsAlignmentInfo0.ScaleZ = this.SingleScaleZ * result3;
                // Paper mode adds a second factor, SingleBaseScale / TransformScale. With
                // SingleBaseScale 1 at TransformScale 0.01, Scale is multiplied by a further 100.
                if (this.SinglePaperMode) {
                    partsAlignmentInfo0.Scale = (this.SingleBaseScale / drawingSurface.TransformScale) * partsAlignmentInfo0.Scale;
                }
                if (partsItem1.Parts.Count > 0) {
                    primitives = partsItem1.GetPrimitives(partsAlignmentInfo0, this.ValueParameter, drawingSurface);
                }
            } else {
                // Reached only when the single depiction applies but no symbol parts item exists.
                // Nozzle-group kinds produce no primitives on this path.
                if (!(this.IsAnemo() || this.IsPan() || this.IsAnemo2() || this.IsPan2())) {
                    if (!(this.IsRegister() || this.IsSmoke() || this.IsRegister2() || this.IsSmoke2())) {
                        if (this.IsLinear()) {
                            primnormal = this.Normal;
                            // IsParallel accepts either direction, so a normal pointing toward or
                            // away from the viewer both select the flat single routine.
                            if (primnormal.IsParallel(zvector)) {
                                primitives = this.GetPrimitivesSingleLiner(drawingSurface);
                            } else {
                                primitives = this.GetPrimitivesLiner(drawingSurface);
                            }
                        } else if (this.IsLinear2()) {
                            screennormal = this.Normal;
                            if (screennormal.IsParallel(zvector)) {
                                primitives = this.GetPrimitivesSingleLiner2(drawingSurface);
                            } else {
                                primitives = this.GetPrimitivesLiner2(drawingSurface);
                            }
                        } else if (!(this.IsGallery() || this.IsGallery2())) {
                            if (this.IsHood()) {
                                primnormal = this.Normal;
                                if (primnormal.IsParallel(zvector)) {
                                    primitives = this.GetPrimitivesSingleHood(drawingSurface);
                                } else {
                                    primitives = this.GetPrimitivesHood(drawingSurface);
                                }
                            }
                        } else {
                            primitives = this.GetPrimitivesSingleGallery(drawingSurface);
                        }
                    } else {
                        primnormal = this.Normal;
                        if (primnormal.IsParallel(zvector)) {
                            primitives = this.GetPrimitivesSingleRegister(drawingSurface);
                        } else {
                            primitives = this.GetPrimitivesRegister(drawingSurface);
                        }
                    }
                } else {
                    primnormal = this.Normal;
                    if (primnormal.IsParallel(zvector)) {
                        primitives = this.GetPrimitivesSingleAnemo(drawingSurface);
                    } else {
                        primitives = this.GetPrimitivesAnemo(drawingSurface);
                    }
                }
            }
        }
        if (primitives != null) {
            // The direction label is added only in design-symbol mode, only for the normal
            // depiction, and only for Panker, Gallery, Gallery2 and the nozzle group.
            if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.DesignSymbol) {
                if (!this.canSingleDepiction(drawingSurface)) {
                    if (this.IsPanker() || this.IsGallery() || this.IsGallery2() || this.IsNozzle() || this.IsBendcap() || this.IsWeatherCover()) {
                        matrix = drawingSurface.TransformMatrix;
                        // screennormal is the item's Vector in screen space. Gallery negates it
                        // and Gallery2 does not. A near-zero Z means the vector lies in the screen
                        // plane, and then no label is added.
                        screennormal = this.Vector * matrix;
                        if (this.IsGallery()) {
                            screennormal *= -1;
                        }
                        if (!Calc.IsNearZero(screennormal.Z)) {
                            bool first = true;
                            // The union box takes the item's Normal and Vector for its
                            // orientation. It is centred on the first primitive's bounding box and
                            // grown with all eight corners of every primitive's bounding box.
                            Box box = new Box();
                            box.Normal = this.Normal;
                            box.Vector = this.Vector;
                            foreach (Primitive primitive in primitives.Values) {
                                Box bbox = primitive.GetBoundingBox();
                                if (first == true) {
                                    box.Center = bbox.Center;
                                    first = false;
                                }
                                for (int index = 0; index < 8; index++) {
                                    var point = bbox.get_Edge(index);
                                    box.ExpandArea(point);
                                }
                            }
                            // Picks the box corner with the largest screen X + Y, e.g. screen (3,
                            // 5) with sum 8 beats (6, 1) with sum 7. max_point keeps the
                            // model-space corner; with no primitives it stays a default Point.
                            double max = double.MinValue;
                            Point max_point = new Point();
                            for (int index = 0; index < 8; index++) {
                                matrix = drawingSurface.TransformMatrix;
                                Point edgePoint = box.get_Edge(index) * matrix;
                                double xPlusY = edgePoint.Y + edgePoint.X;
                                if (max < xPlusY) {
                                    max = xPlusY;
                                    max_point = box.get_Edge(index);
                                }
                            }
                            classKey = "StaticSettings.Facility.DuctPartsTextSize";
                            // The text size comes from the drawing settings, with 100 as the
                            // default. A zero or negative size disables the label.
                            textSize = this.DrawingSettings.GetDouble(classKey, 100.0);
                            if (textSize > 0) {
                                subText = new Text();
                                // Normal and Vector are the screen Z and X axes mapped back into
                                // model space, so the label lies flat in the current view.
                                matrix = drawingSurface.TransformReverseMatrix;
                                subText.Normal = Point.ZVector * matrix;
                                matrix = drawingSurface.TransformReverseMatrix;
                                subText.Vector = Point.XVector * matrix;
                                subText.Point = max_point;
                                subText.TypeOfText = Text.DrawingType.InDrawing;
                                subText.Decoration = Text.DecorationType.None;
                                Setting setting = new Setting();
                                setting.FamilyName = "ＭＳ ゴシック";
                                setting.Fitting = Alignment.Right;
                                setting.Position = Alignment.Center;
                                setting.Scaling = false;
                                setting.Size = textSize;
                                // When the view normal is near the Z axis and points up, the label
                                // comes from one pair of words; otherwise it comes from another
                                // pair. Within each pair the sign of screennormal.Z picks the
                                // word.
                                if (subText.Normal.IsNearXY() && subText.Normal.Z > 0) {
                                    if (screennormal.Z > 0) {
                                        setting.String = "上向き";
                                    } else {
                                        setting.String = "下向き";
                                    }
                                } else {
                                    if (screennormal.Z > 0) {
                                        setting.String = "手前";
                                    } else {
                                        setting.String = "奥";
                                    }
                                }
                                setting.Magnification = 1;
                                subText.Setting = setting;
                                subText.HideShowPart = true;

                                // The label is stored under the key "SubText", next to the
                                // primitives the routine produced.
                                primitives.Add("SubText", subText);
                            }
                        }
                    }
                }
            }
        }
        // Keeps this object reachable until the method returns.
        GC.KeepAlive(this);
        return primitives;
    }

    /// <summary>
    /// Returns the number of the chained item found or created for the point and vector, or 0 when
    /// the kind has no matching routine or the rectangle search finds nothing.
    /// </summary>
    public override short FindAndCreateChainedItem(Point point, Point vector)
    {
        // A design symbol in plan mode that is shown as single in the current viewport skips the
        // kind dispatch and extends its chained item instead.
        if (this.IsDesignSymbol() && Application.PlanMode && this.CurrentViewport != null) {
            if (this.IsSingle(this.CurrentViewport.ViewportID)) {
                GC.KeepAlive(this);
                return this.UpdateExtendChainedItem(point, vector);
            }
        }
        // Only the first-generation kinds have dedicated routines here; the "2" kinds share the
        // rectangle search further down.
        if (!(this.IsAnemo() || this.IsPan())) {
            if (!(this.IsRegister() || this.IsSmoke())) {
                if (this.IsLinear()) {
                    return this.FindChainedItemLiner(point, vector);
                }
                if (this.IsNozzle()) {
                    return this.FindChainedItemNozzle(point, vector);
                }
                if (this.IsPanker()) {
                    return this.FindChainedItemPanker(point, vector);
                }
                if (this.IsBendcap()) {
                    return this.FindChainedItemBendcap(point, vector);
                }
                if (this.IsGallery()) {
                    return this.FindChainedItemGallery(point, vector);
                }
                if (this.IsHood()) {
                    return this.FindChainedItemHood(point, vector);
                }
                if (this.IsRegister2() || this.IsSmoke2() || this.IsAnemo2() || this.IsPan2() || this.IsLinear2()) {
                    // The rectangle search returns an item that has not been numbered yet. It gets
                    // a fresh number and is stored through UpdateChainedItem before that number is
                    // returned. If the search returns null, the method falls through to 0.
                    ChainedItem chainedItem = this.GetChainedItemRectangle(point, vector);
                    if (chainedItem != null) {
                        chainedItem.No = this.GetNewChainedItemNo();
                        this.UpdateChainedItem(chainedItem);
                        return chainedItem.No;
                    }
                }
                return 0;
            }
            return this.FindChainedItemRegister(point, vector);
        }
        return this.FindChainedItemAnemo(point, vector);
    }

    /// <summary>
    /// Uses the same dispatch order as FindAndCreateChainedItem, but without the single-view
    /// shortcut. The create flag is passed on only to the Hood routine, and unmatched kinds return
    /// null. MarshalAs U1 passes the bool as one byte.
    /// </summary>
    public override ChainedItem GetChainedItem(Point point, Point vector, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool create)
    {
        if (!(this.IsAnemo() || this.IsPan())) {
            if (!(this.IsRegister() || this.IsSmoke())) {
                if (this.IsLinear()) {
                    return this.GetChainedItemLiner(point, vector);
                }
                if (this.IsNozzle()) {
                    return this.GetChainedItemNozzle(point, vector);
                }
                if (this.IsPanker()) {
                    return this.GetChainedItemPanker(point, vector);
                }
                if (this.IsBendcap()) {
                    return this.GetChainedItemBendcap(point, vector);
                }
                if (this.IsGallery()) {
                    return this.GetChainedItemGallery(point, vector);
                }
                if (this.IsHood()) {
                    return this.GetChainedItemHood(point, vector, create);
                }
                return !(this.IsRegister2() || this.IsSmoke2() || this.IsAnemo2() || this.IsPan2() || this.IsLinear2()) ? null : this.GetChainedItemRectangle(point, vector);
            }
            return this.GetChainedItemRegister(point, vector);
        }
        return this.GetChainedItemAnemo(point, vector);
    }
    /// <summary>
    /// Looks up a chained item without creating one.
    /// </summary>
    public override ChainedItem GetChainedItem(Point point, Point vector)
    {
        return this.GetChainedItem(point, vector, false);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public override bool IsConnectable(Point point, Point vector)
    {
        ChainedItem chainedItem = null;
        this.GetChainedItemAnemo(point, vector);
        if (this.IsAnemo() || this.IsPan()) {
            chainedItem = this.GetChainedItemAnemo(point, vector);
        } else if (this.IsRegister() || this.IsSmoke()) {
            chainedItem = this.GetChainedItemRegister(point, vector);
        } else if (this.IsLinear()) {
            chainedItem = this.GetChainedItemLiner(point, vector);
        } else if (this.IsNozzle()) {
            chainedItem = this.GetChainedItemNozzle(point, vector);
        } else if (this.IsPanker()) {
            chainedItem = this.GetChainedItemPanker(point, vector);
        } else if (this.IsBendcap()) {
            chainedItem = this.GetChainedItemBendcap(point, vector);
        } else if (this.IsGallery()) {
            chainedItem = this.GetChainedItemGallery(point, vector);
        } else if (this.IsHood()) {
            chainedItem = this.GetChainedItemHood(point, vector, false);
        } else if (this.IsRegister2() || this.IsSmoke2() || this.IsAnemo2() || this.IsPan2() || this.IsLinear2()) {
            if (this.GetChainedItemRectangle(point, vector) != null) {
                return true;
            }
        }
        if (chainedItem == null) {
            return false;
        }
        // The crossings of the connectable box along the vector decide the result. A null or empty
        // crossing list, or one with no crossing near the point, gives false.
        Box box = this.GetConnectableBox();
        PointArray pointArray = box.GetCrossPoints(point, vector);
        if (null != pointArray && 0 != pointArray.Count) {
            foreach (Point point2 in pointArray) {
                if (point2.IsNear(point)) {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// Builds the alignment for the single symbol the same way as the single path of GetPrimitives,
    /// but lets the caller supply a display scale.
    /// </summary>
    public override PartsAlignmentInfo GetSinglePartsAlignmentInfo(IDrawingSurface drawingSurface, double dispScale)
    {
        double symbolRatio;
        // singleBaseScaleX starts as the surface scale. For model and screen surfaces, a dispScale
        // other than -1 replaces it with 1 / dispScale, so 50 gives 0.02, and paper mode then
        // inverts that back to 50 as the symbol ratio.
        double singleBaseScaleX = drawingSurface.TransformScale;
        if (drawingSurface.Type == DrawingSurfaceType.Model || drawingSurface.Type == DrawingSurfaceType.Screen) {
            if (dispScale != -1) {
                singleBaseScaleX = 1 / dispScale;
            }
        }
        double scale = this.get_SingleScale(drawingSurface.ViewportID);
        var singleBaseScale = scale * this.SingleScale;
        PartsAlignmentInfo singlePartsAlignmentInfo;
        singlePartsAlignmentInfo = this.PartsAlignmentInfo;
        // Outside paper mode the stored Scale is kept and multiplied by singleBaseScale below.
        var result = singlePartsAlignmentInfo.Scale;
        double result2 = 1;
        double result3 = 1;
        double result4 = 1;
        if (this.SinglePaperMode) {
            symbolRatio = 1 / singleBaseScaleX;
            singleBaseScaleX = symbolRatio;
            if (this.EnablePropertySingleSizeAxis) {
                result2 = this.GetSymbolRatioByViewScaleX(singleBaseScaleX);
                result3 = this.GetSymbolRatioByViewScaleY(singleBaseScaleX);
                result4 = this.GetSymbolRatioByViewScaleZ(singleBaseScaleX);
                result = 1;
            } else {
                result = this.GetSymbolRatioByViewScale(symbolRatio);
            }
        }
        singlePartsAlignmentInfo.Scale = result * singleBaseScale;
        singlePartsAlignmentInfo.ScaleX = this.SingleScaleX * result2;
        singlePartsAlignmentInfo.ScaleY = this.SingleScaleY * result3;
        singlePartsAlignmentInfo.ScaleZ = this.SingleScaleZ * result4;
        // The final paper-mode factor divides by drawingSurface.TransformScale, not by the
        // dispScale-based value. At TransformScale 0.01 and SingleBaseScale 1, the scale is
        // multiplied by 100 whatever dispScale is.
        if (this.SinglePaperMode) {
            singlePartsAlignmentInfo.Scale = (this.SingleBaseScale / drawingSurface.TransformScale) * singlePartsAlignmentInfo.Scale;
        }
        GC.KeepAlive(this);
        return singlePartsAlignmentInfo;
    }
}
