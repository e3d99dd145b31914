/*
 * Rewrites the entity's stored IDs after entities are copied or replaced, and decides whether the
 * route information text is drawn, shaded and in range. It also reacts to link and link-deletion
 * notifications, and builds its draw range, draw entity and snap points. Text formats are split by
 * StringConvert.DivStringFormat into five parallel collections, edited by index and joined back
 * into stringFormat or subStringFormat. When the first-line format changes, the displayed
 * primitive string is rebuilt from it. Link state is shared across methods: linkID with
 * externalLinkID, and the paired leadLineEntIDs and externalLeadLineEntIDs lists, whose entries
 * must stay aligned index for index.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Document = ValleLia.Drawing.Document;

namespace ValleLia.Entities.Facility
{
    public partial class RouteInfomationText : CommonEntity,
        IMove, IRotate, IScale, IReverse,
        ICreatePrimitiveList,
        IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard,
        IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint
    {
        #region メソッド

        /// <summary>
        /// Remaps every entity and viewport ID held by this text through info.Dictionary, which
        /// maps an old ID to a new one. The base class remaps its own data first. Then the link IDs
        /// embedded in the first-line and sub-line formats are remapped, followed by linkID, the
        /// lead line IDs, the originFormats keys and the subStringOffsets keys. IDs with no entry
        /// in the map are cleared to 0 or removed rather than kept.
        /// </summary>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);

            StringCollection linkNames = new StringCollection();
            StringCollection texts = new StringCollection();
            StringCollection propertyIDs = new StringCollection();
            StringCollection parameterTypes = new StringCollection();

            // Receives the displayed text of each segment, while the other four collections
            // receive its link data at the same index.
            StringCollection values = new StringCollection();

            #region 1行目の書式の処理

            // The format is split into five parallel collections indexed alike. An entry in
            // linkNames that is null marks plain text with no link, so only non-null entries are
            // treated as links.
            StringConvert.DivStringFormat(StringFormat, linkNames, texts, propertyIDs, parameterTypes, values);

            for (int i = 0; i < values.Count; i++)
            {
                if (linkNames[i] != null)
                {
                    // 係数文字列を変更
                    uint toEntityID = 0;
                    uint fromEntityID = 0;
                    // TryParseEntityIDString fills both IDs from the segment text. Only segments
                    // that parse with toEntityID left at 0 are remapped; a segment with a nonzero
                    // toEntityID keeps its text. For example, fromEntityID 12 with 12→40 in the
                    // map turns the text into "40".
                    if (TryParseEntityIDString(texts[i], ref toEntityID, ref fromEntityID))
                    {
                        if (toEntityID == 0)
                        {
                            if (info.Dictionary.ContainsKey(fromEntityID))
                            {
                                uint newID = info.Dictionary[fromEntityID];
                                texts[i] = newID.ToString();
                            }
                            else
                            {
                                // A source ID missing from the map is reset to "0", so the segment
                                // no longer names the old entity.
                                texts[i] = "0";
                            }
                        }

                    }
                }
            }

            //変更処理をアンドゥ用に登録する。
            Backup();

            //表示文字列の書式を再登録する
            stringFormat = StringConvert.JoinStringFormat(linkNames, texts, propertyIDs, parameterTypes, values);

            //表示文字列を更新する
            ValleLia.Drawing.Text.Setting setting = primitive.Setting;
            // The displayed string is rebuilt from values alone, while the stored format keeps
            // all five collections.
            setting.String = ReviceString(StringConvert.JoinStringFormat(values));
            // Writing the setting back through the property applies the rebuilt string to the
            // primitive.
            primitive.Setting = setting;

            #endregion

            #region 2行目以降の書式の処理

            // The collections are reused for the sub-line format, so they are emptied first to
            // keep entries from the first-line format from mixing with the new indexes.
            linkNames.Clear();
            texts.Clear();
            propertyIDs.Clear();
            parameterTypes.Clear();
            values.Clear();
            StringConvert.DivStringFormat(SubStringFormat, linkNames, texts, propertyIDs, parameterTypes, values);

            // Applies the same ID remapping to the sub-line format. Only subStringFormat is
            // rejoined here; neither Backup nor the primitive string is touched.
            for (int i = 0; i < values.Count; i++)
            {
                if (linkNames[i] != null)
                {
                    // 係数文字列を変更
                    uint toEntityID = 0;
                    uint fromEntityID = 0;
                    if (TryParseEntityIDString(texts[i], ref toEntityID, ref fromEntityID))
                    {
                        if (toEntityID == 0)
                        {
                            if (info.Dictionary.ContainsKey(fromEntityID))
                            {
                                uint newID = info.Dictionary[fromEntityID];
                                texts[i] = newID.ToString();
                            }
                            else
                            {
                                texts[i] = "0";
                            }
                        }

                    }
                }
            }
            subStringFormat = StringConvert.JoinStringFormat(linkNames, texts, propertyIDs, parameterTypes, values);

            #endregion

            // linkID is remapped only when externalLinkID is 0. If the linked entity has no new
            // ID, both the link and pipeRadius are reset to 0.
            if (externalLinkID == 0)
            {
                if (info.Dictionary.ContainsKey(linkID))
                {
                    linkID = info.Dictionary[linkID];
                }
                else
                {
                    linkID = 0;
                    pipeRadius = 0;
                }
            }

            // leadLineEntIDs and externalLeadLineEntIDs are parallel, and only entries whose
            // external ID is 0 are remapped. An unmapped entry is removed from both lists and i
            // steps back, so the entry that shifts into slot i is still checked. For example, with
            // IDs [5, 7, 9] and 7 unmapped, both lists lose index 1 and 9 is examined next.
            if (leadLineEntIDs != null)
            {
                for (int i = 0; i < leadLineEntIDs.Count; i++)
                {
                    if (externalLeadLineEntIDs[i] == 0)
                    {
                        if (info.Dictionary.ContainsKey(leadLineEntIDs[i]))
                        {
                            leadLineEntIDs[i] = info.Dictionary[leadLineEntIDs[i]];
                        }
                        else
                        {
                            externalLeadLineEntIDs.RemoveAt(i);
                            leadLineEntIDs.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            // Keys are rebuilt into a separate dictionary because the key collection cannot change
            // while it is enumerated, and a new key could equal another old key. Entries whose key
            // has no mapping are dropped. Clearing and refilling keeps the same originFormats
            // instance.
            if (originFormats != null)
            {
                Dictionary<uint, string> cloneOriginFormats = new Dictionary<uint, string>();
                foreach (uint key in originFormats.Keys)
                {
                    if (info.Dictionary.ContainsKey(key))
                    {
                        cloneOriginFormats[info.Dictionary[key]] = originFormats[key];
                    }
                }

                originFormats.Clear();

                foreach (uint key in cloneOriginFormats.Keys)
                {
                    originFormats[key] = cloneOriginFormats[key];
                }
            }

            #region 2行以上テキストの描画位置を調節するためのオフセットの修正

            // subStringOffsets is keyed by viewport ID. Offsets of mapped viewports move to their
            // new IDs, and offsets of unmapped viewports are dropped.
            if (subStringOffsets != null)
            {
                bool hasValue = false; //コピー元ビューポートのオフセットがあるかどうか
                // cpy holds the offset of the copy-source viewport and is used only when hasValue
                // is set.
                Point cpy = new Point();
                Dictionary<uint, Point> newOffsets = new Dictionary<uint, Point>();
                foreach (uint viewportID in subStringOffsets.Keys)
                {
                    if (viewportID == info.CopyViewportID)
                    {
                        cpy = subStringOffsets[viewportID];
                        hasValue = true;
                    }

                    if (info.Dictionary.ContainsKey(viewportID))
                    {
                        Point p = subStringOffsets[viewportID];
                        newOffsets[info.Dictionary[viewportID]] = p;
                    }
                }

                // コピー元ビューポートのオフセットがあれば、同名の全ビューポートにその値を保存する。
                // なければ、同名のビューポートのオフセットを全て削除する
                if (info.CopyViewportID != 0)
                {
                    // If the source viewport had an offset, every nonzero same-name viewport gets
                    // that offset, overwriting any remapped value. Otherwise their offsets are
                    // removed. For example, with CopyViewportID 3 holding (10,5) and same-name IDs
                    // [8, 9], both 8 and 9 receive (10,5).
                    if (hasValue)
                    {
                        foreach (uint viewportID in info.ViewportSameNameIDs)
                        {
                            if (viewportID != 0)
                            {
                                newOffsets[viewportID] = cpy;
                            }
                        }
                    }
                    else
                    {
                        foreach (uint viewportID in info.ViewportSameNameIDs)
                        {
                            if (viewportID != 0)
                            {
                                if (newOffsets.ContainsKey(viewportID))
                                {
                                    newOffsets.Remove(viewportID);
                                }
                            }
                        }
                    }
                }

                // The remapped dictionary replaces the old one, so any offsets not carried over
                // above are discarded.
                subStringOffsets = newOffsets;
            }

            #endregion
        }

        /// <summary>
        /// テキストをエクスプロールで取得できるか判断する。
        /// </summary>
        public override bool IsExpSelText()
        {
            // Always reports that the text can be picked up by explore selection.
            return true;
        }
        /// <summary>
        /// エクスプロールで取得する倍率を取得する。
        /// </summary>
        public override double GetExpSelTextScale()
        {
            return StandardScale;
        }
        /// <summary>
        /// エクスプロールで取得するテキストの高さを取得する。
        /// </summary>
        public override double GetExpSelTextSize()
        {
            return Size;
        }

        /// <summary>
        /// 描画の可否を取得する
        /// </summary>
        /// <param name="drawingSurface">描画先の IDrawingSurface の実装。</param>
        /// <returns>描画の可否（falseなら描画しない)。</returns>
        public override bool IsDraw(IDrawingSurface drawingSurface)
        {
            // The text is hidden only when it can link to an external entity and isHide is set. In
            // every other case the base class decides.
            if (CanLinkExternalEntity() && this.isHide)
            {
                return false;
            }

            return base.IsDraw(drawingSurface);
        }

        /// <summary>
        /// 割り付け面による描画の可否を取得する。
        /// </summary>
        /// <param name="viewport">ビューポート。</param>
        /// <returns>描画の可否（falseなら描画しない）。</returns>
        public override bool IsDrawFloor(Viewport viewport)
        {
            // When this text is internal but its linked entity comes from an external reference,
            // the linked entity is tested against a viewport cloned into the external database's
            // reference viewport. If the linked entity is not drawn there, this text is not drawn
            // either.
            Entity entity = GetBaseLinkEntity() as Entity;

            // ルート情報テキストがリンクしているエンティティが別図の場合は別図の表示を考慮する
            if (entity != null && !IsExternal && entity.IsExternal)
            {
                ExternalReferenceDatabases.Item masterItem = Database.ExternalReferenceDatabases.Find(entity.ExternalID);

                if (masterItem != null)
                {
                    Tools.ExternalReferenceSetting.Item currentSetting = masterItem.SettingItem;

                    uint viewportID = currentSetting.ReferenceViewportID;

                    if (!entity.IsDrawFloor(viewport.CloneForExternal(masterItem.Database.Viewports[viewportID], currentSetting)))
                    {
                        // GC.KeepAlive keeps this object reachable until this point in the method.
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            // Reached when there is no link, no external reference item, or the linked entity
            // passes the floor test, and the base floor test then decides.
            return base.IsDrawFloor(viewport);
        }

        /// <summary>
        /// ルート情報テキストが表示範囲内に入るか調べる
        /// </summary>
        /// <param name="viewport">ビューポート。</param>
        /// <returns>描画の可否（falseなら描画しない）。</returns>
        public override bool IsDrawFloorRange(Viewport viewport)
        {
            // Visibility follows the linked entity. The viewport is converted for external
            // references, then the linked entity's range test must pass. A view whose normal is
            // parallel to Z always draws the text. Otherwise a facility entity decides by whether
            // BasePoint meets its shaft clip, and any other entity lets the text draw.
            Entity entity = GetBaseLinkEntity() as Entity;

            // リンク先がない場合は描画する
            if (entity == null)
            {
                // With no linked entity there is nothing to test against, so the text is always
                // drawn.
                return true;
            }

            // ルート情報テキストがリンクしているエンティティが別図の場合は別図の表示を考慮する
            if (!IsExternal && entity.IsExternal)
            {
                ExternalReferenceDatabases.Item masterItem = Database.ExternalReferenceDatabases.Find(entity.ExternalID);

                if (masterItem != null)
                {
                    Tools.ExternalReferenceSetting.Item currentSetting = masterItem.SettingItem;

                    uint viewportID = currentSetting.ReferenceViewportID;

                    // Replacing the local viewport means the range test and the normal check below
                    // both use the external reference viewport.
                    viewport = viewport.CloneForExternal(masterItem.Database.Viewports[viewportID], currentSetting);
                }
            }

            if (!entity.IsDrawFloorRange(viewport))
            {
                GC.KeepAlive(this);
                return false;
            }

            // XY平面には描かれるので描画
            Point vecZ = Point.ZVector;
            Point nml = viewport.Normal;
            // In a view looking along Z the text lies in the drawn XY plane, so no shaft clip test
            // is needed.
            if (nml.IsParallel(vecZ))
            {
                GC.KeepAlive(this);
                return true;
            }

            // リンク先の設備エンティティを取得
            FacilityEntity fe = entity as FacilityEntity;

            if (fe != null)
            {
                Point basePoint = this.BasePoint;
                bool ret = fe.IsIntersectsShaftClip(viewport, basePoint);

                GC.KeepAlive(this);
                return ret;
            }

            GC.KeepAlive(this);
            return true;

        }

        /// <summary>
        /// シェーディングの判断をする
        /// </summary>
        /// <param name="viewport">シェーディング先ビューポート</param>
        /// <returns>シェーディングさせるかどうか</returns>
        public override bool IsShading(Viewport viewport)
        {
            // Uses the same hiding rule as IsDraw, so hidden external-link text is neither drawn
            // nor shaded.
            if (CanLinkExternalEntity() && this.isHide)
            {
                return false;
            }

            return base.IsShading(viewport);
        }

        /// <summary>
        /// リンク元のエンティティが動かした等でリンク先のエンティティが受けとる通知。
        /// </summary>
        /// <param name="linkageName">リンク名称。</param>
        /// <param name="senderEntity">送信エンティティ。</param>
        /// <param name="parameter1">引数１。</param>
        /// <param name="parameter2">引数２。</param>
        /// <returns>エンティティに影響を与えたときtrue、そうでないときfalse。</returns>
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            // The base class gets the notification first, and if it handles it, nothing else runs.
            bool result = base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2);

            if (result)
            {
                return true;
            }

            // Link names are matched by prefix. A "TextLink…" name refreshes the displayed string,
            // and a "RouteInfomationLink…" name refreshes the route data and reorders the lead
            // line entities before Backup records the change.
            if (linkageName.StartsWith("TextLink"))
            {

                //表示文字列を更新する
                UpdateString(linkageName);
                return true;
            }
            if (linkageName.StartsWith("RouteInfomationLink"))
            {

                //引出線のリンク先が変化したので、ルートの情報を更新する。
                UpdateRouteData();
                SortLeadLineEntity(); //引出線のエンティティを並べ直す

                Backup();

                return true;
            }

            return false;
        }

        /// <summary>
        /// リンク元のエンティティが削除された時に、リンク先のエンティティが受け取る通知
        /// </summary>
        /// <param name="linkageName">リンク名称</param>
        /// <param name="senderEntity">リンクしていたソースのエンティティ</param>
        /// <param name="parameter1">引数1</param>
        /// <param name="parameter2">引数2</param>
        /// <returns>リンク通知によるエンティティの取扱いを行ったか</returns>
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            // The base class is offered the deletion first. The link name then selects what is
            // removed: a text link segment, the whole entity, or one lead line entry.
            bool result = base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2);

            if (result)
            {
                return true;
            }

            // リンクを取得
            if (linkageName.StartsWith("TextLink"))
            {
                StringCollection linkNames = new StringCollection();
                StringCollection texts = new StringCollection();
                StringCollection propertyIDs = new StringCollection();
                StringCollection parameterTypes = new StringCollection();

                StringCollection values = new StringCollection();

                StringConvert.DivStringFormat(StringFormat, linkNames, texts, propertyIDs, parameterTypes, values);

                // Only the first segment whose link name matches exactly is blanked. Its four link
                // fields are set to null, which turns it into plain text while the displayed text
                // in values is kept.
                for (int i = 0; i < linkNames.Count; i++)
                {
                    string linkage = linkNames[i];
                    if (linkage != null && linkage == linkageName)
                    {
                        // リンクがあった個所を空白にする
                        linkNames[i] = null;
                        texts[i] = null;
                        propertyIDs[i] = null;
                        parameterTypes[i] = null;
                        break;
                    }
                }

                //変更処理をアンドゥ用に登録する。
                Backup();

                //表示文字列の書式を再登録する
                stringFormat = StringConvert.JoinStringFormat(linkNames, texts, propertyIDs, parameterTypes, values);

                //表示文字列を更新する
                ValleLia.Drawing.Text.Setting setting = primitive.Setting;
                setting.String = ReviceString(StringConvert.JoinStringFormat(values));
                primitive.Setting = setting;
                GC.KeepAlive(this);
                return true;
            }
            // The exact name is tested before the prefix test below. Otherwise losing the main
            // link would be handled like losing a single lead line.
            if (linkageName.Equals("RouteInfomationLink"))
            {

                // リンク先が消えてしまったので自身を消す
                Delete();
                // Losing the main linked entity deletes this text.
                return true;
            }
            if (linkageName.StartsWith("RouteInfomationLink"))
            {
                Backup(); // アンドゥ用

                // Removes only the first internal lead line entry, with external ID 0, whose ID
                // equals the sender's ID. Both parallel lists drop the same index.
                if (leadLineEntIDs != null)
                {
                    if (leadLineEntIDs.Count > 0)
                    {
                        for (int i = 0; i < leadLineEntIDs.Count; i++)
                        {
                            if (externalLeadLineEntIDs[i] == 0 && leadLineEntIDs[i] == senderEntity.ID)
                            {
                                externalLeadLineEntIDs.RemoveAt(i);
                                leadLineEntIDs.RemoveAt(i);
                                break;
                            }
                        }
                    }

                }

                //引出線のリンク先が削除されたので、ルートの情報を更新する。
                UpdateRouteData();
                // Route data is recomputed after the removal, so it no longer reflects the deleted
                // lead line target.
                SortLeadLineEntity(); //引出線のエンティティを並べ直す

                return true;
            }
            return false;
        }

        /// <summary>
        /// 図形上の範囲を取得する.
        /// </summary>
        /// <param name="drawingSurface">描画先の IDrawingSurface の実装。</param>
        /// <returns>描画範囲。</returns>
        public override System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            // A width and height of -1 mark an empty range. This rectangle is returned unchanged
            // if the primitive list is empty.
            System.Drawing.RectangleF rectF = new System.Drawing.RectangleF(0.0f, 0.0f, -1.0f, -1.0f);

            PrimitiveList primList = GetPrimitiveList(drawingSurface);

            bool isFirst = true;

            // The first primitive's range seeds the result, and each later range is unioned in.
            // For example, (0,0,10,5) and (8,2,4,6) union to (0,0,12,8).
            foreach (Primitive prim in primList)
            {
                if (isFirst)
                {
                    rectF = prim.GetDrawRange(drawingSurface);
                    isFirst = false;
                }
                else
                {
                    System.Drawing.RectangleF tmp = prim.GetDrawRange(drawingSurface);
                    rectF = System.Drawing.RectangleF.Union(rectF, tmp);
                }
            }

            GC.KeepAlive(this);
            return rectF;
        }

        /// <summary>
        /// 描画用のラッパーを生成する。
        /// </summary>
        /// <remarks>
        /// 描画に必要なプリミティブオブジェクトをDrawEntityに追加する。
        /// </remarks>
        /// <param name="drawingSurface">描画先の IDrawingSurface の実装。</param>
        /// <returns>描画用のエンティティ。</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // Pen color passed to every primitive of a tentative entity when check mode is off.
            const short tentativePenColor = 1000;

            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);

            if (drawEntity == null)
            {
                return null;
            }

            // Tentative entities contribute nothing when draw entities are created in
            // MeasurePoints mode.
            if (Tentative && drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.MeasurePoints)
            {
                GC.KeepAlive(this);
                return null;
            }

            System.Drawing.Color penColor = new System.Drawing.Color();

            // 不整合箇所チェック時の色を決める
            if (CheckMode)
            {
                // Check mode starts from the check color. When that color is the unset color, the
                // text is circuit number text and entity tree check mode is on, the folder color
                // of the linked entity from the entity tree panel may replace it.
                penColor = GetDisplayCheckColor(); // 不整合箇所チェックの色を取得
                if (penColor == Application.SystemColors.CheckModeUnsetEntity && IsCircuitNumberText() && CheckModeSetting.IsEntityTreeCheckMode())
                {
                    EntityTreePanel entityTreePanel;

                    // 外部参照の場合は参照元のドキュメントから取得する
                    if (IsExternal)
                    {
                        // An external reference takes the tree panel from its parent database's
                        // document, and an internal entity takes it from its own document.
                        entityTreePanel = ((Document)Database.ParentDatabase.Document).EntityTreePanel;
                    }
                    else
                    {
                        entityTreePanel = ((Document)Database.Document).EntityTreePanel;
                    }

                    // リンク先のエンティティのフォルダの色を使用する
                    if (entityTreePanel.IsClassificationEntityTreeCheckModeLinkedEntity("CircuitNumberName"))
                    {

                        // The IDs default to the main link. When linkID is 0 and lead lines exist,
                        // the first lead line's external and internal IDs are used instead.
                        uint entityID = this.externalLinkID;
                        uint internalID = this.linkID; // 外部参照か参照元でリンクしていたエンティティのエンティティIDを格納する。

                        if (internalID == 0)
                        {
                            // リンク先がない場合は引出線の先頭のエンティティを使用する
                            if (leadLineEntIDs != null && leadLineEntIDs.Count > 0)
                            {
                                entityID = this.externalLeadLineEntIDs[0];
                                internalID = this.leadLineEntIDs[0];
                            }
                        }

                        // 外部参照の場合は外部参照のエンティティIDを調べる
                        if (this.IsExternal && entityID == 0)
                        {
                            // An external entity with no external link ID falls back to its own
                            // ExternalID.
                            entityID = this.ExternalID;
                        }

                        uint retMrgb = 0;

                        if (entityTreePanel.GetFolderColor(entityID, internalID, ref retMrgb))
                        {
                            // The returned value is reinterpreted as a signed ARGB value for
                            // Color.FromArgb.
                            penColor = System.Drawing.Color.FromArgb((int)retMrgb);
                        }
                    }
                }
            }

            // プリミティブを生成する
            PrimitiveList primList = GetPrimitiveList(drawingSurface);

            foreach (Primitive prim in primList)
            {
                // Check mode takes precedence: a tentative entity in check mode gets the check
                // color, not the tentative color.
                if (CheckMode)
                {
                    prim.SetPenColor(penColor); // 生成したプリミティブのペン色を引数の色に変更する
                }
                else if (Tentative)
                {
                    prim.SetPenColor(tentativePenColor);
                }

                // For circled refrigerant size text or circuit number text, the presence of a
                // filled area marks the whole draw entity for symbol drawing.
                if (ContainsRefrigerantSizeNameInCircle() || this.IsCircuitNumberText())
                {
                    // 塗りつぶし領域は記号として描画する
                    if (prim.GetType() == typeof(PaintArea))
                    {
                        drawEntity.SymbolDraw = true;
                    }
                }

                prim.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

            }
            // Called once, after all primitives have added their draw items.
            drawEntity.GdiItemIntoTextItem();

            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// 確定点のリストを作成する
        /// </summary>
        /// <param name="drawingSurface">描画先の IDrawingSurface の実装。</param>
        /// <returns>確定点のリスト</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // The base point is always a snap point. Circuit number text adds the corners, edge
            // midpoints and center of its decorated rectangle, plus those of up to three
            // sub-string boxes. Other text adds the same points from its displayed edge, plus
            // every lead line point when Polyline is set.
            SearchPoints rv = new SearchPoints();

            //ベースポイント
            Point basePoint = BasePoint;
            rv.AddPoint(OSnapType.End, "BasePoint", basePoint, drawingSurface);

            if (IsCircuitNumberText())
            {
                ValleLia.Math.Rectangle rectangle = GetDisplayExtendedDecorationRectangle(drawingSurface, null);

                // get_Edge indexes 0 to 3 give the left-bottom, right-bottom, right-top and
                // left-top corners, the same order used for the sub-string boxes and for GetEdge
                // below.
                Point lbPoint = rectangle.get_Edge(0);
                rv.AddPoint(OSnapType.End, "LeftBottomPoint", lbPoint, drawingSurface);

                Point rbPoint = rectangle.get_Edge(1);
                rv.AddPoint(OSnapType.End, "RightBottomPoint", rbPoint, drawingSurface);

                Point rtPoint = rectangle.get_Edge(2);
                rv.AddPoint(OSnapType.End, "RightTopPoint", rtPoint, drawingSurface);

                Point ltPoint = rectangle.get_Edge(3);
                rv.AddPoint(OSnapType.End, "LeftTopPoint", ltPoint, drawingSurface);

                Point tPoint = rectangle.Top;
                rv.AddPoint(OSnapType.End, "TopPoint", tPoint, drawingSurface);

                Point bPoint = rectangle.Bottom;
                rv.AddPoint(OSnapType.End, "BottomPoint", bPoint, drawingSurface);

                Point lPoint = rectangle.Left;
                rv.AddPoint(OSnapType.End, "LeftPoint", lPoint, drawingSurface);

                Point rPoint = rectangle.Right;
                rv.AddPoint(OSnapType.End, "RightPoint", rPoint, drawingSurface);

                Point cPoint = rectangle.Center;
                rv.AddPoint(OSnapType.End, "CenterPoint", cPoint, drawingSurface);

                Point[][] offsetPointAry = new Point[3][];
                // Up to three sub-string boxes are returned. A null slot is skipped, and each
                // present slot holds four corners in the order LB, RB, RT, LT.
                if (TryGetCircuitNumberSubStringEdge(drawingSurface, ref offsetPointAry))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (offsetPointAry[i] != null)
                        {
                            rv.AddPoint(OSnapType.End, "CircuitNumberSubScriptLeftBottomPoint", offsetPointAry[i][0], drawingSurface);
                            rv.AddPoint(OSnapType.End, "CircuitNumberSubScriptRightBottomPoint", offsetPointAry[i][1], drawingSurface);
                            rv.AddPoint(OSnapType.End, "CircuitNumberSubScriptRightTopPoint", offsetPointAry[i][2], drawingSurface);
                            rv.AddPoint(OSnapType.End, "CircuitNumberSubScriptLeftTopPoint", offsetPointAry[i][3], drawingSurface);
                            // Each side midpoint is the average of its two corners. For example,
                            // corners (0,0), (4,0), (4,2), (0,2) give a top midpoint of (2,2) and
                            // a right midpoint of (4,1).
                            Point ctPoint = (offsetPointAry[i][2] + offsetPointAry[i][3]) * 0.5;
                            rv.AddPoint(OSnapType.End, "CircuitNumberSubScriptTopPoint", ctPoint, drawingSurface);
                            Point cbPoint = (offsetPointAry[i][0] + offsetPointAry[i][1]) * 0.5;
                            rv.AddPoint(OSnapType.End, "CircuitNumberSubScriptBottomPoint", cbPoint, drawingSurface);
                            Point clPoint = (offsetPointAry[i][0] + offsetPointAry[i][3]) * 0.5;
                            rv.AddPoint(OSnapType.End, "CircuitNumberSubScriptLeftPoint", clPoint, drawingSurface);
                            Point crPoint = (offsetPointAry[i][1] + offsetPointAry[i][2]) * 0.5;
                            rv.AddPoint(OSnapType.End, "CircuitNumberSubScriptRightPoint", crPoint, drawingSurface);
                            // The center is the midpoint of the diagonal from corner 0 to corner
                            // 2. Dividing by 2.0 gives the same result as multiplying by 0.5
                            // above.
                            Point ccPoint = (offsetPointAry[i][0] + offsetPointAry[i][2]) / 2.0;
                            rv.AddPoint(OSnapType.End, "CircuitNumberSubScriptCenterPoint", ccPoint, drawingSurface);
                        }
                    }
                }
            }
            else
            {
                //情報テキストの表示上の矩形を取得
                Point[] edge = GetEdge(drawingSurface);
                // With no displayed edge, only the base point and any lead line points are added.
                if (edge != null)
                {
                    rv.AddPoint(OSnapType.End, "LeftBottomPoint", edge[0], drawingSurface);
                    rv.AddPoint(OSnapType.End, "RightBottomPoint", edge[1], drawingSurface);
                    rv.AddPoint(OSnapType.End, "RightTopPoint", edge[2], drawingSurface);
                    rv.AddPoint(OSnapType.End, "LeftTopPoint", edge[3], drawingSurface);

                    //矩形の各辺の中点と中心
                    Point topPoint = (edge[2] + edge[3]) * 0.5;
                    rv.AddPoint(OSnapType.End, "TopPoint", topPoint, drawingSurface);

                    Point bottomPoint = (edge[0] + edge[1]) * 0.5;
                    rv.AddPoint(OSnapType.End, "BottomPoint", bottomPoint, drawingSurface);

                    Point leftPoint = (edge[0] + edge[3]) * 0.5;
                    rv.AddPoint(OSnapType.End, "LeftPoint", leftPoint, drawingSurface);

                    Point rightPoint = (edge[1] + edge[2]) * 0.5;
                    rv.AddPoint(OSnapType.End, "RightPoint", rightPoint, drawingSurface);

                    // Taken across the diagonal from left-bottom to right-top. For example, (0,0)
                    // and (4,2) give a center of (2,1).
                    Point centerPoint = (edge[0] + edge[2]) * 0.5;
                    rv.AddPoint(OSnapType.End, "CenterPoint", centerPoint, drawingSurface);
                }

                // Only polyline lead lines add their points.
                if (Polyline)
                {
                    // 引出線の各点の確定点の作成
                    for (int i = 0; i < leadLinePoints.Count; ++i)
                    {
                        Point iPoint = leadLinePoints[i];

                        // Pass point names are 1-based, so three lead line points are named with
                        // indexes 1, 2 and 3.
                        int passIndex = i + 1;
                        rv.AddPoint(OSnapType.End, PrmName.get_PassPoints(passIndex), iPoint, drawingSurface);
                    }
                }
            }

            GC.KeepAlive(this);
            return rv;
        }

        #endregion
    }
}
