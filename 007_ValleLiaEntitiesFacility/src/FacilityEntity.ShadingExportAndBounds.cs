/*
 * Turns a facility entity into shading items, export primitives, part-name lists, bounding boxes
 * and alignment points, and works out its single-line pen width and pattern. The shading and
 * export paths share one pipeline: GetPrimitives (or GetPrimitivesMachineCEQ) builds keyed
 * primitives, check mode recolors clones of them, and the set then goes through
 * ReviseInsulationPrimitives or ReviseNormalPrimitives before it reaches the target. The export
 * paths then fill in pen values left at zero from layer settings, picking normal or single-line
 * values by comparing canSingleDepiction with useSingleByLayer. The GetBoundingBox overloads
 * narrow down, step by step, to the five-argument form, which grows a box over every primitive's
 * corners. Pen width and pattern lookups walk a fixed chain from print-design override to entity,
 * print design and layer values.
 */
using System;
using System.Collections.Specialized;

using ValleLia.Databases;
using static ValleLia.Databases.Part;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備エンティティ基本クラス.
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        #region Methods

        /// <summary>シェーディングエンティティを生成する.</summary>
        /// <param name="shadingDocument">シェーディングドキュメント</param>
        /// <param name="viewport">ビューポート</param>
        /// <returns>シェーディングエンティティ</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument, Viewport viewport)
        {
            // The base class builds the empty shading entity. A null result makes this method
            // return null at once, so no surface is set up and no primitives are built.
            ShadingEntity entity = base.CreateBasicShadingEntity(shadingDocument);
            if (entity == null)
            {
                return null;
            }

            // This surface carries the caller's viewport and the shading document's scale, so
            // GetPrimitives produces geometry at the scale the shading document uses.
            var drawingSurface = new ShadingDrawingSurface();
            drawingSurface.BaseViewport = viewport;
            drawingSurface.BaseScaleOfCG = shadingDocument.Settings.Scale;

            Primitives.Primitives primitives = this.GetPrimitives(drawingSurface);

            // Insulation primitives replace the normal ones only when the thickness is positive
            // and the entity cannot be drawn as a single line on this surface. A thickness of 0,
            // or a surface that allows single depiction, takes the normal path.
            if (this.InsulationThickness > 0 && this.canSingleDepiction(drawingSurface) == false)
            {
                // 保温有りの時は保温用プリミティブに差替え
                primitives = this.ReviseInsulationPrimitives(primitives, drawingSurface);
            }
            else
            {
                // ReviseNormalPrimitives takes the container node by ref. Here it starts as null,
                // and whatever the call puts in it is not read afterwards.
                ContainerNode containerNode = null;
                primitives = this.ReviseNormalPrimitives(primitives, drawingSurface, ref containerNode);
            }

            if (primitives != null)
            {
                foreach (Primitive primitive in primitives.Values)
                {
                    // By default the primitive owned by the set is passed on as is. In check mode
                    // it is cloned before the color changes, so the color does not stay on the
                    // entity's own primitive.
                    Primitive shadingPrimitive = primitive;
                    if (this.CheckMode && this.EnableSetCheckModeColor)
                    {
                        shadingPrimitive = primitive.Clone();
                        Point point = this.CheckModePoint;
                        // The check color comes from CheckModePoint and is looked up again for
                        // every primitive in the loop. The export methods look it up once.
                        System.Drawing.Color color = this.GetDisplayCheckColor(point);
                        shadingPrimitive.SetCGColor(color);
                    }
                    // Each primitive adds its own shading items to the entity, using the document
                    // settings. A null primitive set adds nothing, which leaves the entity empty.
                    shadingPrimitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
                }
            }
            // Rectangular joints turn line brightness on even when no item was added. For
            // everything else it follows entity.HasItem after the loop.
            if (this.IsRectJoint())
            {
                entity.EnabledLineBrightness = true;
            }
            else
            {
                entity.EnabledLineBrightness = entity.HasItem;
            }

            // GC.KeepAlive keeps this object reachable up to this point, so it cannot be collected
            // while the calls above are still using its state. The other methods end with the same
            // call for the same purpose.
            GC.KeepAlive(this);

            return entity;
        }

        /// <summary>エクスポートプリミティブを生成する.</summary>
        /// <param name="drawingSurface">サーフェース</param>
        /// <param name="useSingleByLayer">1線指定をレイヤを優先するかどうか</param>
        /// <returns>エクスポートプリミティブ</returns>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface, bool useSingleByLayer)
        {
            // The base export container is created first. If it is null, no primitives are built
            // and the caller gets null.
            ExportPrimitives exportPrimitives = this.CreateBasicExportPrimitives(drawingSurface);
            if (exportPrimitives == null)
            {
                return null;
            }

            ContainerNode containerNode = null;

            Primitives.Primitives resultPrimitives = null;
            bool inverted = false;
            // The ref containerNode filled by this call is later handed to ReviseNormalPrimitives,
            // so the two calls share the same node.
            var primitives = this.GetPrimitives(drawingSurface, ref containerNode, true, ref inverted);
            // A default Color is only a placeholder. It is replaced, once and before the loop,
            // when check mode and EnableSetCheckModeColor are both on, and only then is it applied
            // to the primitives.
            System.Drawing.Color color = new System.Drawing.Color();
            if (this.CheckMode && this.EnableSetCheckModeColor)
            {
                Point point = this.CheckModePoint;
                color = this.GetDisplayCheckColor(point);
            }

            if (primitives != null)
            {
                resultPrimitives = new Primitives.Primitives();
                foreach (string key in primitives.Keys)
                {
                    Primitive primitive = primitives[key];
                    if (this.CheckMode && this.EnableSetCheckModeColor)
                    {
                        // The clone keeps the pen color change off the primitive held in the
                        // source set.
                        primitive = primitive.Clone();
                        primitive.SetPenColor(color);
                    }

                    // The comparison is on the exact runtime type, so only primitives that are
                    // exactly ValleLia.Primitives.Point are filtered and subclasses pass. A Point
                    // whose key contains any of the five markers is dropped. For example, a key
                    // ending in "(SearchPoint)" is left out of the export, while other Points and
                    // all non-Point primitives are kept under their original keys.
                    if (primitive.GetType() == typeof(ValleLia.Primitives.Point))
                    {
                        if (key.IndexOf("(SearchPoint)") < 0 &&
                            key.IndexOf("(SearchPointS)") < 0 &&
                            key.IndexOf("DesignSymbolConnectingPort") < 0 &&
                            key.IndexOf("DesignSymbolSearchPoint") < 0 &&
                            key.IndexOf("ConnectingPortElectricWire") < 0)
                        {
                            resultPrimitives[key] = primitive;
                        }
                    }
                    else
                    {
                        resultPrimitives[key] = primitive;
                    }

                }
            }

            // Export needs four conditions for insulation: insulation display is on for the
            // surface, the thickness is positive, single depiction is not possible, and
            // EnablePropertyInsulation is set. CreateShadingEntity checks only the middle two. If
            // any one fails, the normal revision runs.
            if (this.IsInsulationDisp(drawingSurface) &&
                this.InsulationThickness > 0 &&
                this.canSingleDepiction(drawingSurface) == false &&
                this.EnablePropertyInsulation)
            {
                // NOTE:保温有りの場合 + 保温指示線表示有りの場合のみ保温用プリミティブに差替え
                resultPrimitives = this.ReviseInsulationPrimitives(resultPrimitives, drawingSurface);
            }
            else
            {
                resultPrimitives = this.ReviseNormalPrimitives(resultPrimitives, drawingSurface, ref containerNode);
            }

            if (exportPrimitives != null)
            {
                // The revised primitives are appended to the container that
                // CreateBasicExportPrimitives returned, after whatever that container already
                // holds.
                exportPrimitives.AddRange(resultPrimitives);
            }

            // Pen defaults are filled in only when the entity's single-depiction state differs
            // from useSingleByLayer; if they match, nothing changes. For example, with
            // canSingleDepiction false and useSingleByLayer true, zero values are filled from the
            // layer's normal pen. With canSingleDepiction true and useSingleByLayer false, they
            // are filled from the layer's single pen.
            if (this.canSingleDepiction(drawingSurface) != useSingleByLayer)
            {
                if (useSingleByLayer)
                {
                    short lineWidth = this.GetLayerPenWidth(drawingSurface);
                    short pattern = this.GetLayerPenPattern(drawingSurface);

                    // Every primitive in the container is visited, including any that the base
                    // container already held before AddRange.
                    foreach (Primitive exportPrimitive in exportPrimitives)
                    {
                        // A value is filled only when both the entity's own PenPattern and the
                        // primitive's pattern are 0. An explicit value on either side is left as
                        // it is, and width follows the same rule.
                        if (this.PenPattern == 0 && exportPrimitive.GetPenPattern() == 0)
                        {
                            exportPrimitive.SetPenPattern(pattern);
                        }
                        if (this.PenWidth == 0 && exportPrimitive.GetPenWidth() == 0)
                        {
                            exportPrimitive.SetPenWidth(lineWidth);
                        }
                    }
                }
                else
                {
                    // A single-pen width of zero or less on the layer falls back to the layer's
                    // normal pen width. For example, single width 0 with normal width 2 gives 2.
                    // The pattern below falls back the same way.
                    short singlePenWidth = this.GetLayerSinglePenWidth(drawingSurface);
                    if (singlePenWidth <= 0)
                    {
                        singlePenWidth = this.GetLayerPenWidth(drawingSurface);
                    }
                    short singlePenPattern = this.GetLayerSinglePenPattern(drawingSurface);
                    if (singlePenPattern <= 0)
                    {
                        singlePenPattern = this.GetLayerPenPattern(drawingSurface);
                    }



                    foreach (Primitive exportPrimitive in exportPrimitives)
                    {
                        // This uses the same fill rule as the branch above but checks the entity's
                        // SinglePenPattern and SinglePenWidth instead of PenPattern and PenWidth.
                        if (this.SinglePenPattern == 0 && exportPrimitive.GetPenPattern() == 0)
                        {
                            exportPrimitive.SetPenPattern(singlePenPattern);
                        }
                        if (this.SinglePenWidth == 0 && exportPrimitive.GetPenWidth() == 0)
                        {
                            exportPrimitive.SetPenWidth(singlePenWidth);
                        }
                    }
                }
            }

            // Symbol entities mark the whole container for symbol drawing, after all pen values
            // are settled.
            if (this.IsSymbol)
            {
                exportPrimitives.SetSymbolDraw();
            }

            GC.KeepAlive(this);

            return exportPrimitives;
        }
        /// <summary>エクスポートプリミティブ(機械仕切)を生成する.</summary>
        /// <param name="drawingSurface">サーフェース</param>
        /// <param name="useSingleByLayer">1線指定をレイヤを優先するかどうか</param>
        /// <param name="mask">視区マスク</param>
        /// <returns>エクスポートプリミティブ</returns>
        public ExportPrimitives GetExportPrimitivesMachineCEQ(IDrawingSurface drawingSurface, bool useSingleByLayer, ViewMaskFlags mask)
        {
            // This follows GetExportPrimitives step by step. The differences are that primitives
            // come from GetPrimitivesMachineCEQ filtered by the view mask, and that Stem entities
            // drop keys by prefix.
            ExportPrimitives exportPrimitives = this.CreateBasicExportPrimitives(drawingSurface);
            if (exportPrimitives == null)
            {
                return null;
            }

            // The container node starts as null because GetPrimitivesMachineCEQ does not fill it.
            // Only ReviseNormalPrimitives receives it.
            ContainerNode containerNode = null;

            Primitives.Primitives resultPrimitives = null;
            var primitives = this.GetPrimitivesMachineCEQ(drawingSurface, mask);
            System.Drawing.Color color = new System.Drawing.Color();
            if (this.CheckMode && this.EnableSetCheckModeColor)
            {
                Point point = this.CheckModePoint;
                color = this.GetDisplayCheckColor(point);
            }

            if (primitives != null)
            {
                resultPrimitives = new Primitives.Primitives();
                foreach (string key in primitives.Keys)
                {
                    // For a Stem, only keys that start with "2" are kept. For example, "2Body"
                    // passes on to the usual filtering, while "1Body" is skipped before any
                    // cloning or recoloring. Other entity types keep every key.
                    if (this is Stem && !key.StartsWith("2"))
                    {
                        continue;
                    }

                    Primitive primitive = primitives[key];
                    if (this.CheckMode && this.EnableSetCheckModeColor)
                    {
                        primitive = primitive.Clone();
                        primitive.SetPenColor(color);
                    }

                    // Points are filtered here with the same five key markers as in
                    // GetExportPrimitives.
                    if (primitive.GetType() == typeof(ValleLia.Primitives.Point))
                    {
                        if (key.IndexOf("(SearchPoint)") < 0 &&
                            key.IndexOf("(SearchPointS)") < 0 &&
                            key.IndexOf("DesignSymbolConnectingPort") < 0 &&
                            key.IndexOf("DesignSymbolSearchPoint") < 0 &&
                            key.IndexOf("ConnectingPortElectricWire") < 0)
                        {
                            resultPrimitives[key] = primitive;
                        }
                    }
                    else
                    {
                        resultPrimitives[key] = primitive;
                    }

                }
            }

            // The conditions for insulation match GetExportPrimitives, so both export paths revise
            // the primitives the same way.
            if (this.IsInsulationDisp(drawingSurface) &&
                this.InsulationThickness > 0 &&
                this.canSingleDepiction(drawingSurface) == false &&
                this.EnablePropertyInsulation)
            {
                // NOTE:保温有りの場合 + 保温指示線表示有りの場合のみ保温用プリミティブに差替え
                resultPrimitives = this.ReviseInsulationPrimitives(resultPrimitives, drawingSurface);
            }
            else
            {
                resultPrimitives = this.ReviseNormalPrimitives(resultPrimitives, drawingSurface, ref containerNode);
            }

            if (exportPrimitives != null)
            {
                exportPrimitives.AddRange(resultPrimitives);
            }

            // Pen defaults are filled by the same comparison of canSingleDepiction with
            // useSingleByLayer, and with the same rule that only zero values are filled, as in
            // GetExportPrimitives.
            if (this.canSingleDepiction(drawingSurface) != useSingleByLayer)
            {
                if (useSingleByLayer)
                {
                    short lineWidth = this.GetLayerPenWidth(drawingSurface);
                    short pattern = this.GetLayerPenPattern(drawingSurface);

                    foreach (Primitive exportPrimitive in exportPrimitives)
                    {
                        if (this.PenPattern == 0 && exportPrimitive.GetPenPattern() == 0)
                        {
                            exportPrimitive.SetPenPattern(pattern);
                        }
                        if (this.PenWidth == 0 && exportPrimitive.GetPenWidth() == 0)
                        {
                            exportPrimitive.SetPenWidth(lineWidth);
                        }
                    }
                }
                else
                {
                    short singlePenWidth = this.GetLayerSinglePenWidth(drawingSurface);
                    if (singlePenWidth <= 0)
                    {
                        singlePenWidth = this.GetLayerPenWidth(drawingSurface);
                    }
                    short singlePenPattern = this.GetLayerSinglePenPattern(drawingSurface);
                    if (singlePenPattern <= 0)
                    {
                        singlePenPattern = this.GetLayerPenPattern(drawingSurface);
                    }

                    foreach (Primitive exportPrimitive in exportPrimitives)
                    {
                        if (this.SinglePenPattern == 0 && exportPrimitive.GetPenPattern() == 0)
                        {
                            exportPrimitive.SetPenPattern(singlePenPattern);
                        }
                        if (this.SinglePenWidth == 0 && exportPrimitive.GetPenWidth() == 0)
                        {
                            exportPrimitive.SetPenWidth(singlePenWidth);
                        }
                    }
                }
            }

            if (this.IsSymbol)
            {
                exportPrimitives.SetSymbolDraw();
            }

            GC.KeepAlive(this);

            return exportPrimitives;
        }

        /// <summary>エンティティが使用するパーツを記録する.</summary>
        /// <param name="partsNames">パーツ名コレクション</param>
        public override void UseParts(StringCollection partsNames)
        {
            // The base class records its parts first. Each ID below is added only when it is not
            // already in the collection, so this method adds no duplicates of its own.
            base.UseParts(partsNames);
            PartsID designSymbolPartsID;
            // The symbol part ID comes from GetSymbolPartsPath and is skipped when its item ID is
            // empty.
            PartsID symbolPartsID = new PartsID(this.GetSymbolPartsPath());
            if (!symbolPartsID.IsEmptyItemID() &&
                !partsNames.Contains(symbolPartsID.FullID))
            {
                partsNames.Add(symbolPartsID.FullID);
            }

            if (!string.IsNullOrEmpty(this.DesignSymbolPartsID))
            {
                // The design symbol ID is parsed only when the property string is non-empty. Its
                // base form is added under the same empty-item and duplicate checks.
                designSymbolPartsID = new PartsID(this.DesignSymbolPartsID);
                if (!designSymbolPartsID.IsEmptyItemID() &&
                    !partsNames.Contains(designSymbolPartsID.FullID))
                {
                    partsNames.Add(designSymbolPartsID.FullID);
                }
                // The revision variant clones the design symbol ID, so the parsed ID is not
                // changed, and appends the revision to SheetID. For example, SheetID "S1" with
                // revision "b" adds the ID built from "S1b". This entry is added whether or not
                // the empty-item check above passed.
                if (!string.IsNullOrEmpty(this.DesignSymbolPartsRevID))
                {
                    string revId = this.DesignSymbolPartsRevID;
                    var exchangePartsID = designSymbolPartsID.Clone();
                    exchangePartsID.SheetID = exchangePartsID.SheetID + revId;
                    if (!partsNames.Contains(exchangePartsID.FullID))
                    {
                        partsNames.Add(exchangePartsID.FullID);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>LP key を返す.</summary>
        /// <returns>LP key</returns>
        public override string GetLpKey()
        {
            // The value of the "Lp_Key" property is returned, with null passed as the default
            // value.
            return GetPropertyValue("Lp_Key", (string)null);
        }
        /// <summary>パラメトリック情報が指定する GUID をテキストに変換する.</summary>
        /// <param name="parametricTxt">テキスト</param>
        public override void ConvertGUID(System.Collections.Generic.Dictionary<string, string> parametricTxt)
        {
            base.ConvertGUID(parametricTxt);
        }
        /// <summary>インタフェア探索対象の直方体を取得する.</summary>
        /// <param name="drawingSurface">サーフェイス</param>
        /// <param name="normal">法線ベクトル</param>
        /// <param name="vector">主線ベクトル</param>
        /// <param name="containsSubscript">下付を含むかどうか</param>
        /// <param name="containsSubText">下付き以外の補助テキストを含むかどうか</param>
        /// <returns>直方体</returns>
        public Box GetBoundingBox(IDrawingSurface drawingSurface, Point normal, Point vector, bool containsSubscript, bool containsSubText)
        {
            // The box takes the caller's axes and starts centered on BasePoint. If primitives is
            // null, or every primitive is filtered out, that starting box is returned unchanged.
            Box box = new Box();
            box.Normal = normal;
            box.Vector = vector;
            box.Center = this.BasePoint;

            Primitives.Primitives primitives = this.GetPrimitives(drawingSurface);
            if (primitives != null)
            {
                bool first = true;
                foreach (string key in primitives.Keys)
                {
                    var primitive = primitives[key];
                    // Without subscripts, every Text primitive is skipped unless its key starts
                    // with "NotSubScriptText". Only text under that prefix counts toward the box;
                    // non-text primitives are not affected.
                    if (containsSubscript == false)
                    {
                        if (typeof(Text).IsInstanceOfType(primitive) && !key.StartsWith("NotSubScriptText"))
                        {
                            continue;
                        }
                    }
                    // Without sub-text, Text primitives whose key starts with "SubText" are
                    // skipped as well. This check runs after the subscript check, so the two
                    // filters add up.
                    if (containsSubText == false)
                    {
                        if (typeof(Text).IsInstanceOfType(primitive) && key.StartsWith("SubText"))
                        {
                            continue;
                        }
                    }
                    // Each primitive's box is built on the same normal and vector, so all corners
                    // lie in one shared frame.
                    Box primitiveBox = primitive.GetBoundingBox(normal, vector);
                    // The first primitive that passes the filters moves the center from BasePoint
                    // to its own box center. Its corners and those of later primitives then grow
                    // the box, so BasePoint does not pull the box toward it.
                    if (first)
                    {
                        box.Center = primitiveBox.Center;
                        first = false;
                    }
                    // A box has eight corners, indices 0 to 7, and each one is fed to ExpandArea.
                    for (int index = 0; index < 8; index++)
                    {
                        Point point = primitiveBox.get_Edge(index);
                        box.ExpandArea(point);
                    }
                }
            }
            GC.KeepAlive(this);
            return box;
        }
        /// <summary>インタフェア探索対象の直方体を取得する.</summary>
        /// <param name="drawingSurface">サーフェイス</param>
        /// <param name="normal">法線ベクトル</param>
        /// <param name="vector">主線ベクトル</param>
        /// <param name="containsSubscript">下付を含むかどうか</param>
        /// <returns>直方体</returns>
        public Box GetBoundingBox(IDrawingSurface drawingSurface, Point normal, Point vector, bool containsSubscript)
        {
            // Sub-text is included by default, so this overload differs from the full form only in
            // the subscript flag.
            return this.GetBoundingBox(drawingSurface, normal, vector, containsSubscript, true);
        }
        /// <summary>インタフェア探索対象の直方体を取得する.</summary>
        /// <param name="drawingSurface">サーフェイス</param>
        /// <param name="normal">法線ベクトル</param>
        /// <param name="vector">主線ベクトル</param>
        /// <returns>直方体</returns>
        public Box GetBoundingBox(IDrawingSurface drawingSurface, Point normal, Point vector)
        {
            // Subscripts and sub-text are both included.
            return this.GetBoundingBox(drawingSurface, normal, vector, true);
        }
        /// <summary>インタフェア探索対象の直方体を取得する.</summary>
        /// <param name="drawingSurface">サーフェイス</param>
        /// <returns>直方体</returns>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // The entity's own Normal and Vector set the box axes, so the box is aligned with the
            // entity rather than with the world axes.
            Point normal = this.Normal;
            Point vector = this.Vector;
            return this.GetBoundingBox(drawingSurface, normal, vector);
        }
        /// <summary>インタフェア探索対象の直方体を取得する.</summary>
        /// <returns>直方体</returns>
        public override Box GetBoundingBox()
        {
            // A new interference surface is created for each call, and primitives are built
            // against it rather than against any display surface.
            var drawingSurface = new InterferenceDrawingSurface();
            return this.GetBoundingBox(drawingSurface);
        }
        /// <summary>インジケータトラッカが使う直方体を取得する.</summary>
        /// <param name="viewport">ビューポート</param>
        /// <param name="point">ポインタ</param>
        /// <returns>直方体</returns>
        public override Box GetBoundingBoxForMeasureTracker(Viewport viewport, Point point)
        {
            // For a route whose chained item 1 exists, the box is taken from that item's rectangle
            // instead of from the primitives. Otherwise the interference bounding box is used.
            if (this.IsRoute())
            {
                var chainedItem = this.get_ChainedItem(1);
                if (chainedItem != null)
                {
                    var rectangle = chainedItem.GetRectangle();

                    Box box = new Box();
                    var projectE = rectangle.Center + rectangle.Normal;
                    // The rectangle center and the center moved one normal length make up the line
                    // passed to Line.Project, together with the viewport's paper matrix and the
                    // pointer. The box is centered on the projected point and takes the
                    // rectangle's axes and size.
                    var projected = ValleLia.Math.Line.Project(viewport.ToPaperMatrix, rectangle.Center, projectE, point);
                    box.Center = projected;
                    box.Normal = rectangle.Normal;
                    box.Vector = rectangle.Vector;
                    box.Width = rectangle.Width;
                    box.Height = rectangle.Height;

                    GC.KeepAlive(this);
                    return box;
                }
            }
            return this.GetBoundingBox();
        }
        /// <summary>アライメントアイテムを返す.</summary>
        /// <param name="viewport">ビューポート.</param>
        /// <param name="alignmentKey">アライメントキー.</param>
        /// <param name="alignmentHeight">アライメント高さ.</param>
        /// <returns>アライメントアイテム.</returns>
        public virtual SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
        {
            // Design symbols ignore the caller's key and use "BS". It becomes "BC" when the parts
            // item's parent folder has spot info marked as a spot and the shape type starts with
            // S, T or L.
            if (this.IsDesignSymbol())
            {
                alignmentKey = "BS";
                var partsItem = this.GetPartsItem();
                if (partsItem != null)
                {
                    var parent = partsItem.ParentFolder;
                    if ((parent?.SpotInfo != null) && partsItem.ParentFolder.SpotInfo.IsSpot)
                    {
                        var shapeType = this.PartsShapeType;
                        if (shapeType != null)
                        {
                            if (shapeType.StartsWith("S") || shapeType.StartsWith("T") || shapeType.StartsWith("L"))
                            {
                                alignmentKey = "BC";
                            }
                        }
                    }
                }
            }

            // 不正なパイプ記号を補正
            alignmentKey = alignmentKey.Replace("|", "");

            // ブランクなら BCS と決めつける
            if (string.IsNullOrEmpty(alignmentKey))
            {
                // A key that is empty after the pipe characters are removed becomes "BCS", which
                // asks for all three kinds of points.
                alignmentKey = "BCS";
            }

            // キーを分解
            System.Collections.Generic.List<string> keys = new System.Collections.Generic.List<string>();
            // Each character becomes one key, so "BC" gives "B" then "C". Letters with no case add
            // nothing, and a repeated letter adds its points again.
            for (int index = 0; index < alignmentKey.Length; index++)
            {
                keys.Add(alignmentKey.Substring(index, 1));
            }

            // Without a viewport, single-line handling is off and all points come from the
            // full-size model.
            bool singleDepiction = viewport != null && canSingleDepiction(viewport);

            // The variable point starts at BasePoint, but "B" can replace it with the mark point,
            // and "C" offsets from the current value. So the order of the letters matters: "BC"
            // with a single mark offsets chained points from the mark point, while "CB" offsets
            // them from BasePoint.
            Point point = this.BasePoint;
            PointArray points = new PointArray();
            foreach (var key in keys)
            {
                switch (key)
                {
                    case "B":
                        // The mark point is used only when single depiction is on, the chained
                        // items give no single points of their own, and the single mark is shown.
                        // In every other case "B" adds BasePoint.
                        if (singleDepiction && !CanSingleChainedItemPoint() && IsShowSingleMark())
                        {
                            point = this.GetMarkPoint(viewport);
                            points.Add(point);
                        }
                        else
                        {
                            points.Add(this.BasePoint);
                        }
                        break;
                    case "C":
                        // Each non-null chained item adds one point. In single depiction it is the
                        // item's single point when available, or else the current point moved by
                        // the item's single move vector and projected onto the item. Otherwise it
                        // is the item's own point.
                        if (this.items != null && this.items.Count > 0)
                        {
                            foreach (var chainedItem in this.items.Dictionary.Values)
                            {
                                if (chainedItem != null)
                                {
                                    if (singleDepiction)
                                    {
                                        if (CanSingleChainedItemPoint())
                                        {
                                            var p = GetSingleChainedItemPoint(chainedItem.No, viewport);
                                            points.Add(p);
                                        }
                                        else
                                        {
                                            var v = GetSingleMoveVector(chainedItem.No, 0, viewport);
                                            var p = point + v;
                                            var p2 = chainedItem.Project(p);
                                            points.Add(p2);
                                        }
                                    }
                                    else
                                    {
                                        points.Add(chainedItem.Point);
                                    }
                                }
                            }
                        }
                        break;
                    case "S":
                        // In full depiction, "S" adds the alignment search points plus the four
                        // corners of every rectangular-duct chained item. In single depiction it
                        // adds the single search points.
                        if (!singleDepiction)
                        {
                            var searchPoints = this.SearchPointsAlignment;
                            if (searchPoints != null)
                            {
                                points.Add(searchPoints);
                            }

                            // 矩形ダクトの頂点
                            if (this.items != null && this.items.Count > 0)
                            {
                                foreach (var chainedItem in this.items.Dictionary.Values)
                                {
                                    if ((chainedItem != null) && (chainedItem.Size.Type == SizeType.RectDuct))
                                    {
                                        // The corners sit at half of Value2 along Normal and half
                                        // of Value1 along YVector, in all four sign pairs. For
                                        // example, Value1 400 and Value2 200 give offsets of ±200
                                        // along YVector and ±100 along Normal.
                                        Point p = chainedItem.Point + (chainedItem.Normal * (chainedItem.Size.Value2 * 0.5)) - (chainedItem.YVector * (chainedItem.Size.Value1 * 0.5));
                                        points.Add(p);

                                        p = chainedItem.Point + (chainedItem.Normal * (chainedItem.Size.Value2 * 0.5)) + (chainedItem.YVector * (chainedItem.Size.Value1 * 0.5));
                                        points.Add(p);

                                        p = chainedItem.Point - (chainedItem.Normal * (chainedItem.Size.Value2 * 0.5)) - (chainedItem.YVector * (chainedItem.Size.Value1 * 0.5));
                                        points.Add(p);

                                        p = chainedItem.Point - (chainedItem.Normal * (chainedItem.Size.Value2 * 0.5)) + (chainedItem.YVector * (chainedItem.Size.Value1 * 0.5));
                                        points.Add(p);
                                    }
                                }
                            }
                        }
                        else
                        {
                            points.Add(this.GetSingleSearchPoints(viewport));
                        }
                        break;
                }
            }

            SpotCreateAlignmentItems items = new SpotCreateAlignmentItems();
            // With a viewport, each point is projected onto the plane through BasePoint that is
            // normal to whichever of Vector, YVector or Normal is parallel to the view normal,
            // checked in that order. If none of them is parallel, the point is used as is.
            foreach (Point point1 in points)
            {
                if (viewport != null)
                {
                    Point projected = point1;
                    if (viewport.Normal.IsParallel(this.Vector))
                    {
                        projected = ValleLia.Math.Plane.Project(this.BasePoint, this.Vector, point1);
                    }
                    else if (viewport.Normal.IsParallel(this.YVector))
                    {
                        projected = ValleLia.Math.Plane.Project(this.BasePoint, this.YVector, point1);
                    }
                    else if (viewport.Normal.IsParallel(this.Normal))
                    {
                        projected = ValleLia.Math.Plane.Project(this.BasePoint, this.Normal, point1);
                    }
                    // Each point is added with 0 as its first argument, and the order follows the
                    // order of the key letters.
                    items.AddItem(0, projected);
                }
                else
                {
                    items.AddItem(0, point1);
                }
            }

            GC.KeepAlive(this);

            return items.ToArray();
        }


        /// <summary>基準高さ取得</summary>
        /// <param name="heightBase">高さ基準設定値</param>
        /// <param name="height">高さ</param>
        /// <returns>高さ</returns>
        public virtual double GetBaseHeight(int heightBase, double height)
        {
            // At this level heightBase is ignored and the height is returned unchanged. Overrides
            // can use the setting.
            return height;
        }

        /// <summary>基本の垂直基準点を収めた点集合を返す.</summary>
        /// <param name="viewport">ビューポート</param>
        /// <returns>垂直基準点を収めた点集合</returns>
        public virtual PointArray GetVerticalBasePoints(Viewport viewport)
        {
            // The base version supplies no vertical base points and returns null, so callers of
            // this virtual must accept null.
            return null;
        }

        /// <summary>レイヤの使用を判断する.</summary>
        /// <param name="layerID">レイヤID</param>
        /// <returns>使用の判断結果</returns>
        public override bool IsAvailableLayerID(uint layerID)
        {
            // Entities that do not use up-purpose layers accept any layer ID.
            if (this.IsUpPurposeLayer() == false)
            {
                return true;
            }

            // A layer that is not found, or one with purpose ID 0, is rejected.
            var layer = Database.Layers.FindLayer(layerID);
            if (layer == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (layer.PurposeID == 0)
            {
                return false;
            }

            // If this entity's purpose cannot be found, the layer is rejected. If the layer's
            // purpose cannot be found, the layer is accepted.
            var purpose = FindEntity(PurposeID) as Purpose;
            if (purpose == null)
            {
                return false;
            }
            var layerPurpose = FindEntity(layer.PurposeID) as Purpose;
            if (layerPurpose == null)
            {
                return true;
            }
            // When both purposes exist, the layer is accepted only if the purpose types match and
            // both agree on whether they are ducts.
            var result = layerPurpose.GetPurposeType() == purpose.GetPurposeType() && layerPurpose.IsDuct() == purpose.IsDuct();

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>表示画線幅を返す.</summary>
        /// <param name="drawingSurface">サーフェース</param>
        /// <returns>表示画線幅</returns>
        public override short GetDisplayPenWidth(IDrawingSurface drawingSurface)
        {
            // Normal depiction uses the base width. The chain below applies only to single-line
            // drawing.
            if (this.canSingleDepiction(drawingSurface) == false)
            {
                return base.GetDisplayPenWidth(drawingSurface);
            }

            var layer = FindLayer(this.LayerID);
            if (layer == null)
            {
                // Without a layer, the entity's SinglePenWidth is returned as is, even when it is
                // 0.
                return this.SinglePenWidth;
            }

            var printDesignEx = new PrintDesignEx();
            this.Database.GetPrintDesign(this.LayerID, drawingSurface, printDesignEx);

            // The priority order is: print-design override, then the entity's single width, then
            // the print-design single width, then the layer's single width, then the layer's
            // normal width. Each source is taken only when it is greater than 0. For example,
            // override 0, entity 0 and print design 3 give 3.
            if (printDesignEx.OverrideSinglePenWidth > 0)
            {
                GC.KeepAlive(this);
                return printDesignEx.OverrideSinglePenWidth;
            }

            if (this.SinglePenWidth > 0)
            {
                return this.SinglePenWidth;
            }

            var printDesignSinglePenWidth = printDesignEx.SinglePenWidth;
            if (printDesignSinglePenWidth > 0)
            {
                return printDesignSinglePenWidth;
            }

            var layerSinglePenWidth = layer.SinglePenWidth;
            if (layerSinglePenWidth > 0)
            {
                return layerSinglePenWidth;
            }

            return layer.PenWidth;
        }

        /// <summary>表示線種を返す.</summary>
        /// <param name="drawingSurface">サーフェース</param>
        /// <returns>表示線種</returns>
        public override short GetDisplayPenPattern(IDrawingSurface drawingSurface)
        {
            if (this.canSingleDepiction(drawingSurface) == false)
            {
                return base.GetDisplayPenPattern(drawingSurface);
            }

            var layer = FindLayer(this.LayerID);
            // Unlike the width lookup, the single-pen pattern chain runs only when the layer
            // exists and has single pens enabled. Otherwise the base pattern is used even in
            // single depiction.
            if ((layer != null) && layer.EnabledSinglePen)
            {
                var printDesignEx = new PrintDesignEx();
                this.Database.GetPrintDesign(this.LayerID, drawingSurface, printDesignEx);

                // Patterns use the same priority order as widths, with each source taken only when
                // it is positive, down to the layer's normal pattern.
                if (printDesignEx.OverrideSinglePenPattern > 0)
                {
                    GC.KeepAlive(this);
                    return printDesignEx.OverrideSinglePenPattern;
                }

                if (this.SinglePenPattern > 0)
                {
                    return this.SinglePenPattern;
                }

                var printDesignSinglePenPattern = printDesignEx.SinglePenPattern;
                if (printDesignSinglePenPattern > 0)
                {
                    return printDesignSinglePenPattern;
                }

                var layerSinglePenPattern = layer.SinglePenPattern;
                if (layerSinglePenPattern > 0)
                {
                    return layerSinglePenPattern;
                }

                return layer.PenPattern;
            }

            return base.GetDisplayPenPattern(drawingSurface);
        }
        /// <summary>外部属性群の更新.</summary>
        /// <param name="buffer">更新バッファ</param>
        /// <remarks>非表示の時に外部属性を更新しない条件を追加した.</remarks>
        public override void UpdateExternalProperties(UpdateExternalPropertiesBuffer buffer)
        {
            // External properties are updated only while the primitive is displayed. For a hidden
            // entity, this method leaves the buffer untouched.
            if (this.IsDisplayPrimitive() == true)
            {
                base.UpdateExternalProperties(buffer);
            }
        }

        #region IMove Members

        /// <summary>移動を実行する.</summary>
        /// <param name="arg">引数</param>
        public virtual void Move(MoveArg arg)
        {
            // Backup runs before any coordinate changes, so the state it records is the position
            // before the move.
            this.Backup();

            // The base point, each hide-area list, each purpose mark point array and the private
            // cover list are shifted by the same vector. Null collections are skipped.
            this.BasePoint += arg.MoveVector;

            if (this.HideAreas != null)
            {
                foreach (var hideAreaList in this.HideAreas.Values)
                {
                    hideAreaList.Move(arg.MoveVector);
                }
            }

            if (this.PurposeMarkPoints != null)
            {
                foreach (var pointArray in this.PurposeMarkPoints.Values)
                {
                    pointArray.Move(arg.MoveVector);
                }
            }

            if (this.PrivateCoverList != null)
            {
                this.PrivateCoverList.Move(arg.MoveVector);
            }

            GC.KeepAlive(this);
        }

        #endregion
        #endregion Methods
    }
}
