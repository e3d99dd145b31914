/*
 * Builds the interactive trackers for a one-line route information label, turns its drawing
 * primitives into shading and export output, computes its bounding boxes, decides whether two
 * labels overlap closely enough to count as the same, and applies move and rotate edits.
 * CreateTrackers fills one Trackers collection in a fixed order: line centre, lead-line offset,
 * base point, rotation, sub-string offset, alignment angle, lead-line polyline, and move. The
 * shading, export, alignment-box and CreatePrimitiveList paths all start from GetPrimitiveList.
 * Move and Rotate make the same first decision: if the label's link entity is external, or is not
 * in the set being edited, the label changes its Offset; otherwise it changes its primitive
 * directly. Both then refresh alignment and call SortLeadLineEntity.
 */
using ValleLia.Entities;
using System;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Primitives;
using Text = ValleLia.Primitives.Text;
using Point = ValleLia.Math.Point;
using Color = System.Drawing.Color;
using Alignment = ValleLia.Drawing.Text.Alignment;
using Viewport = ValleLia.Drawing.Viewport;
using Type = ValleLia.Drawing.EdgeMark.Type;
using ValleLia.Shading;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 経路情報１行テキストをあらわすクラスです。
    /// </summary>
    public partial class RouteInfomationText :
        CommonEntity,
        IMove, IRotate,
        IScale, IReverse,
        ICreatePrimitiveList, IModifyOnAxis, IModifyPoint,
        IModifyAngle, IDeleteRange, ICopyToClipboard,IBaseFloorName,
        ILinkExternalEntity,
        IAddPoint, IDeletePoint
    {

        /// <summary>
        /// このオブジェクトに付加されているトラッカーを生成して返します。
        /// </summary>
        /// <param name="drawingSurface">描画対象です。</param>
        /// <returns>このオブジェクトに付加されているトラッカーです。</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Assigned only in the lead-line branch of the alignment-angle section further down;
            // no other code reads it.
            Alignment alignment;

            // Trackers from the helper methods arrive as whole sub-collections and are added as
            // they are, so the order of the sections below is the order of the trackers.
            Trackers trackers = new Trackers();

            // ベース点(位置変更)
            if (IsPureRouteInfomationText())
            {
                Trackers lineCenterTrackers;

                // Only a pure route information text gets line-centre trackers, and they go into
                // the collection first.
                lineCenterTrackers = CreateTextLineCenterTrackers(drawingSurface);
                trackers.Add(lineCenterTrackers);

            }


            // 引出線(引き出し線始点)
            if (HaveLine)
            {
                // The lead-line offset tracker needs a non-empty Offset and a lead-line ID list.
                // An empty offset means the text sits on its base point, so there is nothing to
                // drag.
                Point offset = this.Offset;
                if (!offset.IsEmpty() && this.LeadLineEntIDs != null)
                {
                    bool skipLeadLineTracker = false;

                    // The tracker is kept when there is exactly one lead line and dropped when
                    // there are none. With two or more, it is dropped as soon as any linked entity
                    // resolves to an IRoute. Example: with IDs [a, b], where b resolves to a
                    // route, the tracker is skipped.
                    if(this.LeadLineEntIDs.Count == 1)
                    {
                        // OK
                    }
                    else if(!(this.LeadLineEntIDs.Count > 1))
                    {
                        skipLeadLineTracker = true;
                    }
                    else
                    {
                        // ExternalLeadLineEntIDs is read with the same index as LeadLineEntIDs, so
                        // it must be at least as long as LeadLineEntIDs.
                        for (int i = 0; i < this.LeadLineEntIDs.Count; i++)
                        {
                            uint linkExternalEntID = this.ExternalLeadLineEntIDs[i];
                            uint linkEntID = this.LeadLineEntIDs[i];

                            if (GetIRoute(base.FindEntity(linkExternalEntID, linkEntID)) != null)
                            {
                                skipLeadLineTracker = true;
                                break;
                            }

                        }

                    }

                    if (!skipLeadLineTracker)
                    {
                        // Only the first lead line is used. The tracker runs from that line's
                        // first point to the text position at BasePoint + Offset.
                        PointArray src = this.GetLeadLinePoint(this.ExternalLeadLineEntIDs[0], this.LeadLineEntIDs[0], drawingSurface);

                        if (src.Count > 0)
                        {
                            Tracker tracker;
                            var temp = this.Offset;
                            // Example: BasePoint (100,50) and Offset (20,10) give a target of
                            // (120,60).
                            Point newLocaltion = this.BasePoint + temp;
                            Point location = src[0];

                            tracker = CreateLeadLineOffsetTracker(drawingSurface, location, newLocaltion);
                            if(tracker!=null)
                            {
                                trackers.Add(tracker);

                            }
                        }
                    }
                }
            }

            // Every tracker from here to the end of this block depends on the text edge points, so
            // a null edge skips the base-point, rotate, sub-string and alignment trackers
            // together. The distance from edge[0] to edge[1] is used as the text width.
            Point[] edge = this.GetEdge(drawingSurface);
            if (edge != null)
            {

                Point newLocation;
                Tracker tracker;
                // This is the surface-dependent base point. The tracker origins below use the
                // stored BasePoint or a linked entity's position instead.
                Point basePoint = this.GetBasePoint(drawingSurface);


                // ベースポイント補正(変則的な場合あり)
                var addHeightOfOffsetVector = LeadLineOffset;

                // The BasePointA tracker has three cases: two or more lead lines, an empty Offset,
                // or an Offset with fewer than two lead lines. Only the empty-Offset case draws
                // the tracker at edge[0] instead of at the base point.
                if (HaveLine  && this.LeadLineEntIDs!= null  && this.LeadLineEntIDs.Count >= 2)
                {
                    //---------------------------------------
                    // ベースポイント変更トラッカー
                    // 引出線が２本以上のケース
                    //---------------------------------------
                    Point fromBasePoint= new Point();


                    if (HaveLine && Polyline)
                    {
                        // For a polyline lead line, the origin is the polyline's previous pass
                        // point, filled in through the ref argument. The point count tells the
                        // helper which point to look at.
                        TryGetPolylinePreviousPassPoint(LinePoints.Count, ref fromBasePoint);
                    }
                    else
                    {
                        // Without a polyline, the origin is the first linked entity's base point
                        // shifted by LeadLineOffset.
                        fromBasePoint = GetLinkedBasePoint(this.ExternalLeadLineEntIDs[0],
                                                                   this.LeadLineEntIDs[0])
                                      + LeadLineOffset;
                    }

                    tracker = CreateModifyRouteInfomationTracker(drawingSurface, 
                                                                 "BasePointA", 
                                                                 fromBasePoint, 
                                                                 basePoint, 
                                                                 basePoint);
                }
                else if (this.Offset.IsEmpty())
                {
                    // Example: BasePoint (0,0) and LeadLineOffset (0,5) put the origin at (0,5).
                    Point fromBasePoint = BasePoint + addHeightOfOffsetVector;


                    tracker = CreateModifyRouteInfomationTracker(drawingSurface, 
                                                                 "BasePointA",
                                                                 fromBasePoint,
                                                                 basePoint,
                                                                 edge [0]);
                }
                else
                {
                    Point fromBasePoint = new Point();

                    if (HaveLine && Polyline)
                    {
                        TryGetPolylinePreviousPassPoint(LinePoints.Count, ref fromBasePoint);
                    }
                    else
                    {
                        // Same origin rule as the empty-Offset case. Offset itself does not move
                        // the origin here, only the lead-line offset does.
                        fromBasePoint = BasePoint + addHeightOfOffsetVector;
                    }

                    tracker = CreateModifyRouteInfomationTracker(drawingSurface, 
                                                                 "BasePointA", 
                                                                 fromBasePoint, 
                                                                 basePoint, 
                                                                 basePoint);
                }

                if (tracker != null)
                {
                    // Circuit-number and blink-partition labels both get a fixed tracker colour.
                    if (IsCircuitNumberText() || IsBlinkPartitionText())
                    {
                        // 系統番号用のベースポイントトラッカーがモデルスペースの表示オブジェクトと重なって判別し難いので色を固定
                        tracker.ClientColorNo = SystemColorNo.ValleLiaTrackerForCircuitNumberText;
                    }
                    trackers.Add(tracker);
                }

                // Ordinary labels get a free rotate tracker only when there is no lead line and
                // the base angle mode is Manual. Circuit-number and blink-partition texts always
                // get a rotate tracker at the base point, fixed at 90.
                if (!IsCircuitNumberText() && !IsBlinkPartitionText())
                {
                    if (HaveLine == false && (this.baseAngleMode == BaseAngleModeType.Manual))
                    {
                        //回転
                        Point ang1 = new Point();
                        Point ang2 = new Point();
                        // The vectors come back in the argument order that Move names horizontal
                        // then vertical, so ang2 receives the horizontal direction and ang1 the
                        // vertical one.
                        GetDispVector(drawingSurface, ref ang2, ref ang1);

                        Point location3 = this.BasePoint;
                        // The rotate tracker sits at the stored BasePoint, not at the
                        // surface-dependent basePoint, and its angle comes from the display
                        // vectors.
                        Tracker rotateTracker = base.CreateRotateTracker(drawingSurface, 
                                                                         location3, 
                                                                         base.GetRotateTrackerAngle(ang1, ang2, drawingSurface));
                        if (rotateTracker != null)
                        {
                             trackers.Add(rotateTracker);
                        }
                    }
                }
                else
                {
                    // Circuit-number and blink-partition labels always get their rotate tracker at
                    // the surface base point, at the fixed angle of 90.
                    var t = base.CreateRotateTracker(drawingSurface, 
                                                     basePoint,
                                                     90);
                    if (t != null)
                    {
                        trackers.Add(t);
                    }
                }


                //系統番号文字列位置変更トラッカー作成
                if (IsCircuitNumberText())
                {
                    // Three points, one for each sub-string. The trackers are numbered 1 to 3 from
                    // the loop index. If the points cannot be found, no sub-string tracker is
                    // added.
                    Point[] pts = new Point[3];
                    if (this.TryGetCircuitNumberSubStringPoint(drawingSurface, ref pts))
                    {
                        for (int i = 0; i < 3; ++i)
                        {
                            Tracker t = CreateSubStringOffsetMoveTracker(drawingSurface, pts, i + 1);
                            if (t != null)
                            {
                                trackers.Add(t);
                            }
                        }
                    }
                }

                //水平垂直位置変更トラッカー
                //トラッカー作成
                if (HaveLine)
                {

                    Point ang1 = new Point();
                    Point ang2 = new Point();

                    GetDispVector(drawingSurface, ref ang2, ref ang1);


                    Point location = new Point();
                    // A manually set BaseAlignment is used as it is; otherwise the alignment is
                    // computed for this drawing surface.
                    alignment = this.BaseAlignment;

                    if (!this.BaseAlignmentManualed)
                    {
                        alignment = this.GetAlignment(drawingSurface);
                    }

                    // The alignment-angle tracker is placed at the far end of the text from the
                    // base point: width × ang2 is added for left alignments, subtracted with a
                    // negated direction for right alignments, and half of it is added for centred
                    // ones. Example: width 40, ang2 (1,0) and basePoint (10,0) give (50,0) for
                    // Left, (-30,0) for Right and (30,0) for Center.
                    if (alignment == Alignment.Left)
                    {
                        Point shift = ang2 * (edge[1].Distance(edge[0]));
                        location = basePoint + shift;
                        tracker = base.CreateModifyAngleTracker(drawingSurface,
                                                                "RightBottomPoint",
                                                                location,
                                                                basePoint,
                                                                ang1,
                                                                ang2,
                                                                0.0);
                    }
                    else if (alignment == Alignment.Right)
                    {
                        Point shift = ang2 * (edge[1].Distance(edge[0]));
                        location = basePoint - shift;
                        Point secondAngle = -ang2;
                        tracker = base.CreateModifyAngleTracker(drawingSurface, "LeftBottomPoint", location, basePoint, ang1, secondAngle, 0.0);
                    }
                    else if (alignment == Alignment.Center)
                    {
                        Point shift = ang2 * (edge[1].Distance(edge[0]) * 0.5);
                        location = basePoint + shift;
                        tracker = base.CreateModifyAngleTracker(drawingSurface, "RightBottomPoint", location, basePoint, ang1, ang2, 0.0);
                    }
                    else if (alignment == Alignment.Left)
                    {
                        Point shift = ang2 * (edge[1].Distance(edge[0]));
                        location = basePoint + shift;
                        tracker = base.CreateModifyAngleTracker(drawingSurface, "RightPoint", location, basePoint, ang1, ang2, 0.0);
                    }
                    else if (alignment == Alignment.Right)
                    {
                        Point shift = ang2 * (edge[1].Distance(edge[0]));
                        location = basePoint - shift;
                        Point ang22 = -ang2;
                        tracker = base.CreateModifyAngleTracker(drawingSurface, "LeftPoint", location, basePoint, ang1, ang22, 0.0);
                    }
                    else if (alignment == Alignment.Center)
                    {
                        Point shift = ang2 * (edge[1].Distance(edge[0]) * 0.5);
                        location = basePoint + shift;
                        tracker = base.CreateModifyAngleTracker(drawingSurface, "RightPoint", location, basePoint, ang1, ang2, 0.0);
                    }
                    else if (alignment == Alignment.LeftTop)
                    {
                        // Top alignments use the same offsets as the bottom ones but give their
                        // trackers the *Top names.
                        Point shift = ang2 * (edge[1].Distance(edge[0]));
                        location = basePoint + shift;
                        tracker = base.CreateModifyAngleTracker(drawingSurface, "RightTopPoint", location, basePoint, ang1, ang2, 0.0);
                    }
                    else if (alignment == Alignment.RightTop)
                    {
                        Point shift = ang2 * (edge[1].Distance(edge[0]));
                        location = basePoint - shift;
                        Point ang22 = -ang2;
                        tracker = base.CreateModifyAngleTracker(drawingSurface, "LeftTopPoint", location, basePoint, ang1, ang22, 0.0);
                    }
                    else if (alignment == Alignment.Top)
                    {
                        Point shift = ang2 * (edge[1].Distance(edge[0]) * 0.5);
                        location = basePoint + shift;
                        tracker = base.CreateModifyAngleTracker(drawingSurface, "RightTopPoint", location, basePoint, ang1, ang2, 0.0);
                    }
                    else
                    {
                        // Any other alignment value adds no angle tracker.
                        tracker = null;
                    }

                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                }
            }


            //引き出し線
            if (HaveLine)
            {
                Trackers leadLineTrackers;

                // Lead-line polyline trackers are added for any label with a line, even when the
                // edge points are missing.
                leadLineTrackers = CreateLeadLinePolylineTrackers(drawingSurface);

                trackers.Add(leadLineTrackers);

            }


            //移動
            if (this.IsCircuitNumberText() || this.IsBlinkPartitionText())
            {
                // 系統番号に対しては移動トラッカーは作成しない
            }
            else
            {
                // A move tracker is created only when the base link entity is a route.
                // Circuit-number and blink-partition labels never get one.
                if (GetIRoute(this.GetBaseLinkEntity()) != null)
                {
                    Point location2 = this.BasePoint;
                    Tracker moveTracker = CreateMoveRouteInfomationTracker(drawingSurface, location2);
                    if (moveTracker != null)
                    {
                        trackers.Add(moveTracker);
                    }
                }
            }

            return trackers;

        }

        /// <summary>
        /// 形状確認用のオブジェクトを生成して返します。
        /// </summary>
        /// <param name="drawingSurface">描画対象です。</param>
        /// <param name="gap">形状確認用のオブジェクトに加えるスペースです。</param>
        /// <returns>形状確認用のオブジェクトです。</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            return null;
        }


        /// <summary>
        /// 陰線消去用のオブジェクトを生成して返します。
        /// </summary>
        /// <param name="shadingDocument">配置図配管図のドキュメントです。</param>
        /// <returns>陰線消去用のオブジェクトです。</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingDrawingSurface shadingSurface;
            

            // Without a base shading entity there is nothing to add to, so null is returned.
            ShadingEntity entity = base.CreateBasicShadingEntity(shadingDocument);

            if (entity == null) { return null;}

            // Primitives are generated against a new shading surface with the shading document's
            // settings, not against the label's own viewport.
            shadingSurface = new ValleLia.Drawing.ShadingDrawingSurface();
           
            PrimitiveList result = GetPrimitiveList(shadingSurface, shadingDocument.Settings);

            if (result != null)
            {
                string str;
                string str1;
                string str2;
                var filterPrimitiveList = new PrimitiveList();

                Color color = new Color();

                if (CheckMode)
                {
                    // The check colour is computed once and then applied to every primitive in the
                    // loop.
                    color = GetDisplayCheckColor();
                }


                foreach (var primitivePrimitive in result)
                {
                    if (CheckMode)
                    {
                        primitivePrimitive.SetCGColor(color);
                    }


                    // 文字列から制御用の文字を取り除く
                    Text textPrimitive = primitivePrimitive as Text;

                    if (textPrimitive != null)
                    {
                        // Two control characters are stripped from the text primitives before
                        // shading. Text that contains neither passes through unchanged.
                        str1 = '\uF8FF'.ToString();
                        str2 = '\uF8FE'.ToString();

                        var s = textPrimitive.Setting;
                        str = s.String;

                        if (str.Contains(str1) || str.Contains(str2))
                        {
                            var converted = str.Replace(str1, "").Replace(str2, "");
                            s.String = converted;

                            // If stripping leaves an empty string, the list gathered so far is
                            // cleared and the loop stops, so no primitive at all is shaded for
                            // this label. The entity is still returned, holding only what
                            // CreateBasicShadingEntity put in it.
                            if (String.IsNullOrEmpty(converted))
                            {
                                filterPrimitiveList.Clear();

                                break;
                            }
                            else
                            {
                                textPrimitive.Setting = s;
                            }
                        }
                    }


                    filterPrimitiveList.Add(primitivePrimitive);
                }


                foreach (Primitive primitive in filterPrimitiveList)
                {
                    // Only primitives that passed the filter add shading items, and they use the
                    // same settings that generated them.
                    primitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
                }
            }
            return entity;

        }     


        /// <summary>
        /// 景観ビルダー用のオブジェクトを生成して返します。
        /// </summary>
        /// <param name="drawingSurface">描画対象です。</param>
        /// <returns>景観ビルダー用のオブジェクトです。</returns>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            

            // A null base export object short-circuits before any primitives are generated.
            var parent = base.CreateBasicExportPrimitives(drawingSurface);
            if (parent == null)
            {
                return null;
            }

            parent.AddRange(GetPrimitiveList(drawingSurface));
            if (CheckMode)
            {
                Color penColor = GetDisplayCheckColor();
                // In check mode, every primitive in the export list gets the check pen colour,
                // including any that came from the base object.
                foreach (var primitivePrimitive in parent)
                {
                    primitivePrimitive.SetPenColor(penColor);
                }
            }

            if (this.ContainsRefrigerantSizeNameInCircle() && this.Background)
            {
                // Symbol drawing applies to the whole export list, and only when a refrigerant
                // size name in a circle is present and Background is set.
                parent.SetSymbolDraw();
            }

            return parent;

        }


        /// <summary>
        /// アプリケーション座標系での外接矩形を返します。
        /// </summary>
        /// <returns>アプリケーション座標系での外接矩形です。</returns>
        public override Box GetBoundingBox()
        {
            // Uses only the stored primitive, so lead lines and sub-strings are not part of this
            // box, unlike GetAlignmentBoundingBox on a viewport.
            return this.primitive.GetBoundingBox();
        }

        /// <summary>
        /// 配置先の表示装置に対する面座標系での外接矩形を返します。
        /// </summary>
        /// <param name="drawingSurface">配置先の表示装置です。</param>
        /// <returns>配置先の表示装置に対する面座標系での外接矩形です。</returns>
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            if (!(drawingSurface is Viewport))
            {
                // Surfaces other than a Viewport use the inherited box.
                return base.GetAlignmentBoundingBox(drawingSurface);
            }
            else
            {
                // The flag is set only for the duration of this GetPrimitiveList call, so
                // lead-line primitives are left out of the alignment box. It is cleared right
                // after so that other callers get full lists.
                skipLeadLinePrimitive = true;
                var primitiveList = GetPrimitiveList(drawingSurface);
                skipLeadLinePrimitive = false;

                bool isFirst;
                Box box = new Box();

                // The first primitive's box seeds the result and later boxes expand it. An empty
                // list returns a default Box.
                isFirst = true;

                foreach (var primitivePrimitive in primitiveList)
                {
                    Box item;
                    if (isFirst)
                    {
                        box=primitivePrimitive.GetBoundingBox();
                    }
                    else
                    {
                        item = primitivePrimitive.GetBoundingBox();
                        box.ExpandArea(item);
                    }
                    isFirst = false;
                }

                return box;
            }
            
        }

 
        /// <summary>
        /// 配置先の表示装置に対する基点を返します。
        /// </summary>
        /// <returns>配置先の表示装置に対する基点です。</returns>
        public override Point GetAlignmentBasePoint()
        {
            // A null surface is passed, so the base point does not depend on any viewport.
            return GetBasePoint(null);
        }

        /// <summary>
        /// クリップボードにコピーする
        /// </summary>
        /// <param name="arg">クリップボードにコピーする内容を受け取る引数です。</param>
        /// <returns>文字列をクリップボードにコピーする場合はTrue</returns>
        public virtual bool GetCopyToClipboard(CopyToClipboardArg arg)
        {
            // The clipboard always gets the label's String, and true is always returned.
            arg.Text = String;
            return true;
        }

        /// <summary>
        /// 相手のオブジェクトへ接続できるかどうかを返します。
        /// </summary>
        /// <param name="dbEntity">接続先の移動してきているオブジェクトです。</param>
        /// <returns>接続できる場合はTrue</returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            
            // Returns false at the first property that differs. Strings, enums and flags are
            // compared exactly, floating values with Calc.IsNearValue, and points with IsNear.
            // Some checks apply only in certain cases: StandardScale when not in paper scale,
            // DecorationSize for WhiteBackground, arrow sizes when there is an arrow, and extended
            // decoration for circuit-number or blink-partition text.
            RouteInfomationText target = dbEntity as RouteInfomationText;
            if (target == null)
            {
                return false;
            }

            if (this.EntityType != target.EntityType)
            {
                return false;
            }
            if (this.ViewportName != target.ViewportName)
            {
                return false;
            }

            if (this.String != target.String)
            {
                return false;
            }
            if (this.BaseAlignment != target.BaseAlignment)
            {
                return false;
            }
            if (this.BaseAlignmentManualed != target.BaseAlignmentManualed)
            {
                return false;
            }
            if (this.AutoAdjustment != target.AutoAdjustment)
            {
                return false;
            }
            if (this.AutoResizeOfOffset != target.AutoResizeOfOffset)
            {
                return false;
            }
            if (this.TextType != target.TextType)
            {
                return false;
            }
            if (this.ScaleModePaper != target.ScaleModePaper)
            {
                return false;
            }
            // In paper scale mode the standard scale is not compared, because ScaleModePaper has
            // already been found equal on both sides.
            if (!this.ScaleModePaper && !Calc.IsNearValue(this.StandardScale, target.StandardScale))
            {
                return false;
            }
            if (this.Lateral != target.Lateral)
            {
                return false;
            }
            if (this.Placement != target.Placement)
            {
                return false;
            }

            if (this.FontName != target.FontName)
            {
                return false;
            }
            if (this.Italic != target.Italic)
            {
                return false;
            }
            if (this.Bold != target.Bold)
            {
                return false;
            }
            if (!Calc.IsNearValue(this.Size, target.Size))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.FontRatio, target.FontRatio))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.CharVacancy, target.CharVacancy))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.LineVacancy, target.LineVacancy))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.HorizontalMargin, target.HorizontalMargin))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.VerticalMargin, target.VerticalMargin))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.OffsetAngle, target.OffsetAngle))
            {
                return false;
            }

            if (this.Decoration != target.Decoration)
            {
                    return false;
            }

            if (this.Decoration == Text.DecorationType.WhiteBackground)
            {
                // Only this label's decoration type is checked here. Since both decorations were
                // found equal just above, both labels use WhiteBackground in this branch.
                if (!Calc.IsNearValue(this.DecorationSize, target.DecorationSize))
                {
                    return false;
                }
            }

            if (this.Background != target.Background)
            {
                return false;
            }

            if (this.BaseAngleMode != target.BaseAngleMode)
            {
                return false;
            }
            if (this.Tentative != target.Tentative)
            {
                return false;
            }
            if (this.HaveLine != target.HaveLine)
            {
                return false;
            }

            // Base points are compared in absolute terms by adding ExternalBasePoint to any
            // external label. Example: an external label at (0,0) with ExternalBasePoint (100,0)
            // matches a non-external label at (100,0).
            var a = target.BasePoint;
            var thisBp = this.BasePoint;


            if (this.IsExternal == true)
            {
                var t = base.ExternalBasePoint;
                thisBp += t;
            }

            if (target.IsExternal == true)
            {
                a += target.ExternalBasePoint;
            }

            if (!thisBp.IsNear(a))
            {
                return false;
            }

            // 引出線情報
            if (this.HaveLine==true)
            {
                // HaveLine was already found equal, so in this branch both labels have lead lines,
                // and their link, duct flag and lead-line offset must match.
                if (this.LinkID != target.LinkID)
                {
                    return false;
                }
                if (this.DuctLead != target.DuctLead)
                {
                    return false;
                }
                var targetOffset = target.LeadLineOffset;
                var a0 = LeadLineOffset;
                if (!a0.IsNear(targetOffset))
                {
                    return false;
                }
            }
           
            var b = target.Offset;
            var thisOffset = Offset;
            if (!thisOffset.IsNear(b))
            {
                return false;
            }
            if (this.ReversePosition != target.ReversePosition)
            {
                return false;
            }
            if (this.TextPositionLocked != target.TextPositionLocked)
            {
                return false;
            }

            if (this.ArrowType != target.ArrowType)
            {
                return false;
            }
            if (this.ArrowType != Type.None)
            {
                if (!Calc.IsNearValue(this.ArrowL, target.ArrowL))
                {
                    return false;
                }
                if (!Calc.IsNearValue(this.ArrowW, target.ArrowW))
                {
                    return false;
                }
                if (!Calc.IsNearValue(this.ArrowD, target.ArrowD))
                {
                    return false;
                }
            }

            if (IsCircuitNumberText())
            {

                // The extended decoration size fields matter only when the decoration is not
                // Normal.
                if (this.ExtendedDecoration != target.ExtendedDecoration)
                {
                    return false;
                }


                if (this.ExtendedDecoration != ExtendedDecorationType.Normal)
                {
                    if (!Calc.IsNearValue(this.ExtendedDecorationSize, target.ExtendedDecorationSize))
                    {
                        return false;
                    }

                    if (!Calc.IsNearValue(this.ExtendedDecorationSizeW, target.ExtendedDecorationSizeW))
                    {
                        return false;
                    }

                    if (!Calc.IsNearValue(this.ExtendedDecorationSizeH, target.ExtendedDecorationSizeH))
                    {
                        return false;
                    }

                    if (!Calc.IsNearValue(this.ExtendedDecorationSpace, target.ExtendedDecorationSpace))
                    {
                        return false;
                    }

                }
            }

            //系統種類
            if (!Calc.IsNearValue(this.SubStringSize, target.SubStringSize))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.SubStringOffsetX, target.SubStringOffsetX))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.SubStringOffsetY, target.SubStringOffsetY))
            {
                return false;
            }

            if (this.SubStringText != target.SubStringText)
            {
                return false;
            }

            //系統種類付属情報
            if (this.SubString2Text != target.SubString2Text)
            {
                return false;
            }

            if (!Calc.IsNearValue(this.SubString2Size, target.SubString2Size))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.SubString2OffsetX, target.SubString2OffsetX))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.SubString2OffsetY, target.SubString2OffsetY))
            {
                return false;
            }

            //系統番号系統種類
            if (this.SubString3Text != target.SubString3Text)
            {
                return false;
            }

            if (!Calc.IsNearValue(this.SubString3Size, target.SubString3Size))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.SubString3OffsetX, target.SubString3OffsetX))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.SubStringOffsetY, target.SubStringOffsetY))
            {
                return false;
            }

            // The customised floor name and the stand-pipe flag apply to every text type.
            if (this.CustomizedBaseFloorName != target.CustomizedBaseFloorName)
            {
                return false;
            }

            if(ForStandPipe != target.ForStandPipe)
            {
                return false;
            }

            // 系統番号の点線
            if (IsBlinkPartitionText())
            {
                // The blink-partition decoration is compared only for blink-partition text.
                if (this.ExtendedDecorationForBlinkPartition != target.ExtendedDecorationForBlinkPartition)
                {
                    return false;
                }
            }


            // True means every compared property is equal or near-equal.
            return true;


        }

        /// <summary>
        /// Returns clones. With an owner drawing surface, each primitive from GetPrimitiveList is
        /// cloned. Without one, only the stored primitive is cloned, and it is cast to Text, which
        /// throws if it is not a Text.
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            var primitiveList = new PrimitiveList();
            var drawingSurface = OwnerDrawingSurface;

            if (drawingSurface != null)
            {

                var primitiveListOnViewport = GetPrimitiveList(drawingSurface);
                if (primitiveListOnViewport != null)
                {
                    foreach (var primitive in primitiveListOnViewport)
                    {
                        primitiveList.Add(primitive.Clone());
                    }
                }
            }
            else
            {
                var zeroNormalText = (Text)(primitive.Clone());

                // 方向ベクトルが法線と直交していなければ法線に直交するベクトルに変更する
                if (!zeroNormalText.Vector.IsVertical(zeroNormalText.Normal))
                {
                    // Example: if the direction lies along the normal, it is replaced with a
                    // vector perpendicular to that normal, so the text stays drawable.
                    var fixdVector = zeroNormalText.Normal.Vertical();
                    zeroNormalText.Vector = fixdVector;
                }

                primitiveList.Add(zeroNormalText);
            }

            return primitiveList;
        }

        /// <summary>
        /// 座標を移動させます。
        /// </summary>
        /// <param name="arg">引数です。</param>
        public virtual void Move(MoveArg arg)
        {
            // State is saved before any change.
            base.Backup();

            // The label counts as an external reference when ExternalLinkID is non-zero.
            int nothingEntity;
            if(this.ExternalLinkID == 0)
            {
                nothingEntity = 0;
            }
            else
            {
                nothingEntity = 1;
            }
            var isExternalReference = nothingEntity == 0 ? false : true;

            uint linkID = this.LinkID;

            // When there is no LinkID, the first lead line's entity stands in as the link, and its
            // external ID decides whether the label is an external reference.
            // ExternalLeadLineEntIDs[0] is read on the assumption that it parallels
            // LeadLineEntIDs.
            if (linkID == 0)
            {
                if(this.LeadLineEntIDs != null)
                {
                    if(this.LeadLineEntIDs.Count > 0)
                    {

                        // 自分が引出し線を持っていたら
                        // 引出し線が外部参照かどうかで判断する
                        if(this.ExternalLeadLineEntIDs[0] == 0)
                        {
                            isExternalReference = false;
                        }
                        else
                        {
                            isExternalReference = true;
                        }

                        linkID = this.LeadLineEntIDs[0];
                    }
                }
                
            }
            ValleLia.Databases.DbEntities entities = arg.Entities;

            bool moveByOffset;
            if (entities != null)
            {
                // The label moves by offset when its link is external or is not among the entities
                // being moved. Example: if the label and its linked pipe are both selected, the
                // set contains linkID and the primitive moves directly. Without an entity set,
                // arg.AllowMoveByOffset decides.
                moveByOffset = isExternalReference || !entities.Contains(linkID);
            }
            else
            {
                moveByOffset = arg.AllowMoveByOffset;
            }

            if (!moveByOffset)
            {
                // リンク先と一緒に移動するのでベースポイントオブジェクトを直接移動
                this.primitive.Move(arg.MoveVector);

                if (Polyline == true)
                {
                    // 引出し線の点も移動する
                    var tempLPt = this.LinePoints;
                    PointArray result = tempLPt;
                    result.Move(arg.MoveVector);
                    LinePoints = result;

                }

                // The early return skips the offset changes, UpdateAlignmentNoTextMove and
                // SortLeadLineEntity, because the label moves rigidly with its link.
                return;
            }

            Point ofsTementive = Offset;

            // Before a near-zero offset is shifted, it is seeded from the edges so that the text
            // keeps its top or bottom line. The vector from BasePoint to edge[2] (top alignment)
            // or edge[0] (bottom alignment) is reduced to its component along the cross-product
            // direction. Example: a component of 3 adds 3 × ofsVec. Other alignments get no seed.
            if (Calc.IsNearZero(ofsTementive.Length()) && (base.CurrentViewport != null))
            {
                Point[] edge = this.GetEdge(base.CurrentViewport);

                if (edge != null)
                {
                    // オフセットが無い場合は文字の上端または下端に合わせたオフセットを作る
                    Point horizontal = new Point();
                    Point vertical = new Point();
                    GetDispVector(base.CurrentViewport, ref horizontal, ref vertical);
                    Point ofsVec = Point.Cross(vertical, horizontal); //オフセットベクトル

                    if (IsTopSideBaseAlignment())
                    {
                        Point basePoint = this.BasePoint;
                        Point vec = (edge[2] - basePoint);
                        Point result = ofsVec * vec.ComponentsOfVector(ofsVec);

                        Offset = (Offset + result);

                    }
                    else if (IsBottomSideBaseAlignment())
                    { 
                        Point basePoint = this.BasePoint;
                        Point vec = (edge[0] - basePoint);
                        Point result = ofsVec * vec.ComponentsOfVector(ofsVec);

                        Offset = (Offset + result);

                    }
                }
            }


            //オフセット位置移動
            if (HaveLine && LeadLineEntIDs.Count < 2)
            {

                // LeadLineOffset and MovedLeadLineVector follow the move only when there are fewer
                // than two lead lines.
                LeadLineOffset = (LeadLineOffset + arg.MoveVector);
                MovedLeadLineVector = (MovedLeadLineVector + arg.MoveVector);
            }



            // In this path the text always shifts relative to its unmoved base point, so the label
            // moves while its anchor stays where it is.
            Offset = (Offset + arg.MoveVector);



            //引出し線
            if (Polyline == true)
            {
                var tempLPt = this.LinePoints;

                PointArray result = tempLPt;
                result.Move(arg.MoveVector);

                LinePoints = result;
            }


            // Alignment is refreshed without moving the text again, and the lead-line entities are
            // sorted last.
            UpdateAlignmentNoTextMove(true);

            SortLeadLineEntity(); 

        }
        


        /// <summary>
        /// 座標を回転させます。
        /// </summary>
        /// <param name="arg">引数です。</param>
        public virtual void Rotate(RotateArg arg)
        {         
            base.Backup();

            // External-reference detection and the fallback to the first lead line are the same as
            // in Move.
            int nothingEntity;
            if (this.ExternalLinkID == 0)
            {
                nothingEntity = 0;
            }
            else
            {
                nothingEntity = 1;
            }
            var isExternalReference = nothingEntity == 0 ? false : true;

            uint linkID = this.LinkID;

            if (linkID == 0)
            {
                if (this.LeadLineEntIDs != null)
                {
                    if (this.LeadLineEntIDs.Count > 0)
                    {
                        // 引出し線が外部参照かどうかで判断する
                        if (this.ExternalLeadLineEntIDs[0] == 0)
                        {
                            isExternalReference = false;
                        }
                        else
                        {
                            isExternalReference = true;
                        }

                        // 自分が引出し線を持っていたら
                        linkID = this.LeadLineEntIDs[0];
                    }
                }
            }



            // The field is read, not the property, to choose between offset rotation and primitive
            // rotation.
            var baseAngleMode = this.baseAngleMode;
            var arg1 = arg.BasePoint; //回転の基準位置
            var rotatedByOffset = false;

            // Offset-based rotation happens only in Manual angle mode when the link does not
            // rotate with the label. The text position BasePoint + Offset is rotated about
            // arg.BasePoint and stored again as an offset, and the rotation angle is added to
            // OffsetAngle. Example: base (0,0), offset (10,0), rotated 90° about the origin gives
            // offset (0,10).
            if (baseAngleMode == BaseAngleModeType.Manual)
            {
                ValleLia.Databases.DbEntities entities = arg.Entities;

                if (entities != null)
                {
                    if (isExternalReference || !entities.Contains(linkID))
                    {
                        //文字列をベースポイント基準で回転させる
                        var arg2 = new Point();  //文字位置
                        double arg3; //回転角
                        Point arg4; //ベースポイントからの変位

                        arg3 = arg.RotateAngle;

                        arg2 = BasePoint;
                        arg4 = Offset;
                        arg2 += arg4;

                        //回転の基準位置へ移動
                        arg2 -= arg1;
                        //回転
                        arg2 = arg2 * arg.RotateMatrix;
                        //移動した分を戻す
                        arg2 += arg1;

                        //オフセットを作る(ベースポイントから)
                        arg4 = arg2 - BasePoint;

                        Offset = arg4;

                        // Accumulates, so repeated rotations add up. Example: two rotations of 0.5
                        // rad add 1.0 to OffsetAngle.
                        OffsetAngle += arg3;

                        rotatedByOffset = true;
                    }
                }
            }

            // Otherwise the primitive is rotated about arg.BasePoint by translating, rotating and
            // translating back. LeadLineOffset is a relative vector, so it is rotated without
            // translation.
            if (!rotatedByOffset)
            {
                // 移動
                primitive.Move(-arg1);
                //Rotate
                primitive.Rotate(arg.RotateMatrix);
                //戻す
                primitive.Move(arg1);

                //LeadLineOffset回転
                Point result2 = LeadLineOffset * arg.RotateMatrix;
                LeadLineOffset = result2;
            }

            // Polyline points are rotated about the same centre in both paths.
            if (Polyline == true)
            {
                var linePoints = this.LinePoints;

                PointArray result = linePoints;
                result.Move(-arg1);
                result.Rotate(arg.RotateMatrix);
                result.Move(arg1);

                LinePoints = result;
            }

            // 立管用の場合は回転角をオフセット角度に反映する
            if (this.ForStandPipe == true)
            {
                // The rotation angle is recovered by rotating the X unit vector and measuring its
                // angle to the X axis. A negative Y component flips the sign, so a clockwise
                // rotation reduces OffsetAngle. Example: a 90° counterclockwise matrix maps X to
                // (0,1), which has a positive Y component, so the angle is added as measured.
                var xvec = Point.XVector;

                //Ｘ軸ベクトルを回転させて回転角を求める
                Point col5_3 = (xvec *  arg.RotateMatrix);
                double radYaxis = Point.AngleXY(col5_3, xvec);
                var yvector = Point.YVector;
                //Y軸方向の成分がマイナスならば角度を反対方向にする
                if (col5_3.ComponentsOfVector(yvector)< 0)
                {
                    radYaxis *= -1;
                }

                OffsetAngle = OffsetAngle + radYaxis;
            }

            //回転後水平垂直位置の調整
            UpdateAlignment();
            // Unlike Move, every rotation sets AutoAdjustment, after alignment has been
            // recalculated.
            AutoAdjustment = true;

            // The lead-line entities are sorted last, as in Move.
            SortLeadLineEntity();
        }




    }
}
