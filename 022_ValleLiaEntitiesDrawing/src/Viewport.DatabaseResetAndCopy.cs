/*
 * Keeps a drawing's viewport entity in sync with the database-side viewport record and copies it
 * between entities. ResetDatabaseViewport writes the entity's fields into the record and raises
 * redraw flags for whatever differs from the record's old values. UpdateMember reads a subset of
 * those values back. The paper rectangles in hollowRangeList are pruned, compared and shifted by
 * the three HollowRangeList helpers. ExportPrintSetting, Clone/Copy and CopyByCopyPaste turn the
 * same fields into print settings or duplicate entities. OnDeserialized moves deserialized
 * print-name data into printViewportNameData2, which ResetDatabaseViewport and Copy later read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using PointF = System.Drawing.PointF;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// ビューポート エンティティクラス。
    /// </summary>
    public partial class Viewport
        : SystemEntity, ILinkExternalEntity
    {
        /// <summary>
	    /// 印刷設定を作る。
	    /// </summary>
        public SettingsProvider ExportPrintSetting()
        {
            // The settings object is created with the current device DPI, and every key is written
            // under the "PrintSettingViewPort." prefix. The frame color, width and pattern are
            // stored as Int16 values.
            SettingsProvider data = new SettingsProvider((int)ValleLia.Application.DpiHelper.DeviceDpi);
            data.set_Boolean("PrintSettingViewPort.EnablePrint", this.EnablePrint);
            data.set_Int16("PrintSettingViewPort.EnablePrint.Color", this.FramePenColor);
            data.set_Int16("PrintSettingViewPort.EnablePrint.PenWidth", this.FramePenWidth);
            data.set_Int16("PrintSettingViewPort.EnablePrint.PenPattern", this.FramePenPattern);
            data.set_Boolean("PrintSettingViewPort.EnableViewportNamePrint", this.EnableViewportNamePrint);
            data.SetValue("PrintSettingViewPort.EnableViewportNamePrint.PrintType", this.ViewportNamePrint);
            data.set_Int16("PrintSettingViewPort.EnableViewportNamePrint.Color", this.ViewportNameColor);
            //未設定の場合はデフォルトを設定する
            TextFormatSetting textFormat = new TextFormatSetting();
            // Load returns false when the drawing's settings hold no text format under this
            // prefix. The fallback then reads a preset index from the application settings
            // (default 0) and loads that preset. For example, index 2 loads keys starting with
            // "Default.TextFormatSettings.2.".
            if (!textFormat.Load("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.", this.Database.Settings))
            {
                int index = ValleLia.Application.Settings.GetInt32("Default.TextFormatSettings.Index.Text", 0);
                textFormat.Load("Default.TextFormatSettings." + index + ".", ValleLia.Application.Settings);
            }
            // This comparison must run before the assignments below overwrite the format.
            // ViewportNameFontRatio is a percentage, so 150 compares as a magnification of 1.5.
            // Any mismatch marks the format as custom and clears its preset name, because it no
            // longer matches the loaded format.
            if (textFormat.FamilyName != this.ViewportNameFontName ||
                textFormat.TextSize != this.ViewportNameSize ||
                textFormat.Magnification != this.ViewportNameFontRatio * 0.01 ||
                textFormat.Bold != this.ViewportNameBold ||
                textFormat.Italic != this.ViewportNameItalic)
            {
                textFormat.Custom = true;
                textFormat.FormatName = "";
            }
            // The viewport's own font values are written whatever the comparison found; the branch
            // above only decides the Custom flag and FormatName.
            textFormat.FamilyName = this.ViewportNameFontName;
            textFormat.TextSize = this.ViewportNameSize;
            textFormat.Magnification = this.ViewportNameFontRatio * 0.01;
            textFormat.Bold = this.ViewportNameBold;
            textFormat.Italic = this.ViewportNameItalic;
            // The format is saved into the returned settings object under the prefix it was looked
            // up with, not back into the drawing's settings.
            textFormat.Save("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.", data);

            data.SetValue("PrintSettingViewPort.EnableViewportNamePrint.Position", this.ViewportNamePosition);
            data.set_Double("PrintSettingViewPort.EnableViewportNamePrint.Margin", this.ViewportNameMargin);
            data.SetValue("PrintSettingViewPort.EnableViewportNamePrint.Decoration", this.ViewportNameDecoration);
            // GC.KeepAlive keeps this entity reachable until here; the same call closes most
            // methods below.
            GC.KeepAlive(this);
            return data;
        }

        /// <summary>
        /// データベースのビューポート情報をリセットする
        /// </summary>
        protected void ResetDatabaseViewport()
        {
            // This flag becomes true only when nothing but range or offset changed and the
            // record's clip did not create draw entities. It selects the cheaper scroll update
            // near the end instead of a rebuild.
            bool flgRedrawCurrent = false;
            //ビューポートを検索する
            ValleLia.Drawing.Viewport viewport = this.Database.Viewports[this.ID];
            if (viewport == null)
            {
                //見つからなければ、作る
                viewport = new ValleLia.Drawing.Viewport();
                viewport.ID = this.ID;
                this.Database.Viewports.Add(viewport);

                // A newly created record only gets the shading update here; its drawing flags are
                // left as the new object sets them.
                this.Database.SetUpdateShadingEntityByViewport(this.ID);    //シェーディング用。
            }
            else
            {
                //ビューポート名。
                string currentReferenceViewportNames = "";
                if (viewport.ViewportNames != null)
                {
                    // ViewportNames is turned into one CSV string so it can be compared with
                    // ReferenceViewportNames; a null array compares as "".
                    currentReferenceViewportNames = StringConvert.GetCsvString(viewport.ViewportNames);
                }

                //描画エンティティで異なるものは再作成する。
                if (viewport.View == this.view &&
                    viewport.Scale == this.scale &&
                    viewport.Lock == this.@lock &&
                    viewport.Name == this.name &&
                    currentReferenceViewportNames == this.ReferenceViewportNames &&
                    viewport.AutoHiddenLine == this.autoHiddenLine &&
                    viewport.AutoHiddenLineSettings.IsEqual(this.AutoHiddenLineSettings))
                {
                    // This is the second tier: the clip and the hide/show ID sets. A difference
                    // forces both a redraw and a shading update.
                    if (ViewportClip.Equals(viewport.Clip, this.clip) &&
                        UInt32Collection.Equals(viewport.HideEntityIDs, this.hideEntityIDs) &&
                        UInt32Collection.Equals(viewport.ShowEntityIDs, this.showEntityIDs) &&
                        EntityKeySet.SetEquals(viewport.HideExternalEntityIDs, this.hideExternalEntityIDs) &&
                        EntityKeySet.SetEquals(viewport.ShowExternalEntityIDs, this.showExternalEntityIDs))
                    {
                        // Only reached when both tiers match. If the range or offset still moved
                        // and the clip did not create draw entities, a scroll update is deferred
                        // to the end; otherwise a full redraw is flagged.
                        if (viewport.Range != this.range || viewport.Offset != this.offset)
                        {
                            if (viewport.ClipCreateDrawEntity == false)
                            {
                                flgRedrawCurrent = true;
                            }
                            else
                            {
                                viewport.UpdateDrawEntity = true;
                            }
                        }
                    }
                    else
                    {
                        viewport.UpdateDrawEntity = true;
                        this.Database.SetUpdateShadingEntityByViewport(this.ID);    //シェーディング用。
                    }
                }
                else
                {
                    viewport.UpdateDrawEntity = true;

                }
                // Layer visibility changes set UpdateDrawEntityByLayer, a separate flag from
                // UpdateDrawEntity, and also flag shading.
                if (Mask.Equals(viewport.LayerMask, this.layerMask) == false ||
                    ExternalMask.Equals(viewport.ExternalLayerMask, this.externalLayerMask) == false)
                {
                    //レイヤによる表示が変わったので、描画エンティティを再作成
                    viewport.UpdateDrawEntityByLayer = true;
                    this.Database.SetUpdateShadingEntityByViewport(this.ID);    //シェーディング用。
                }
                if (FloorMask.Equals(viewport.FloorMask, this.floorMask) == false ||
                    ExternalFloorMask.Equals(viewport.ExternalFloorMask, this.externalFloorMask) == false)
                {
                    //フロアによる表示が変わったので、描画エンティティを再作成
                    viewport.UpdateDrawEntity = true;
                    this.Database.SetUpdateShadingEntityByViewport(this.ID);    //シェーディング用。
                }

                // This change and the base-line change below also mark the bars based on this
                // viewport for re-creation, as the existing comment notes.
                if (ExternalDoubleSingleStatus.Equals(viewport.ExternalDoubleSingleStatus, this.externalDoubleSingleStatus) == false)
                {
                    //ビューポート背後のプランバーにも影響するので、バーの再作成を行わせる。
                    viewport.UpdateDrawEntity = true;
                    this.Database.SetUpdateDrawEntityOfViewportBarsByBaseViewportID(this.ID);
                }

                if (ExternalArchiBaseLineSettings.Equals(viewport.ExternalArchiBaseLineSettings, this.externalArchiBaseLineSettings) == false)
                {
                    //ビューポート背後のプランバーにも影響するので、バーの再作成を行わせる。
                    viewport.UpdateDrawEntity = true;
                    this.Database.SetUpdateDrawEntityOfViewportBarsByBaseViewportID(this.ID);
                }
                // Print designs are compared only when no full redraw is pending at this point. A
                // difference sets the layer-only flag.
                if (viewport.UpdateDrawEntity == false)
                {
                    if (PrintDesigns.Equals(viewport.LayerPrintDesigns, this.layerPrintDesigns) == false ||
                        ExternalPrintDesigns.Equals(viewport.ExternalLayerPrintDesigns, this.externalLayerPrintDesigns) == false)
                    {
                        //レイヤによる表示が変わったので、描画エンティティを再作成
                        viewport.UpdateDrawEntityByLayer = true;
                    }
                }
            }

            //ビューポートプロパティを作る。
            viewport.Name = this.name;
            // Every comparison above reads the record's old values, so all of them must run before
            // these assignments overwrite the record.
            viewport.Range = range;
            viewport.MarginLeft = this.marginLeft;
            viewport.MarginTop = this.marginTop;
            viewport.MarginRight = this.marginRight;
            viewport.MarginBottom = this.marginBottom;
            viewport.View = this.view;
            // The entity's offset becomes the record's OriginOffset, and ScrollOffset is reset to
            // Empty.
            viewport.OriginOffset = this.offset;
            viewport.ScrollOffset = ValleLia.Math.Point.Empty;
            viewport.Scale = this.scale;
            viewport.EnabledGrid = this.enabledGrid;
            if (this.gridPitchPaperMode)
            {
                // In paper mode the pitch is divided by the scale, with the reciprocal rounded to
                // three decimals. For example, scale 50 gives 0.02, so a pitch of 10 becomes 0.2.
                // Scale 3 gives 0.333, so a pitch of 10 becomes 3.33.
                viewport.GridPitch = System.Math.Round(1.0 / (double)this.scale, 3) * this.gridPitch;
            }
            else
            {
                viewport.GridPitch = this.gridPitch;
            }
            viewport.GridOrigin = this.gridOrigin;
            viewport.EnabledPlanBasePoint = this.enabledPlanBasePoint;
            viewport.EnabledFloorHeightLine = this.enabledFloorHeightLine;
            viewport.PointReviseOnPaper = this.pointReviseOnPaper;
            viewport.PointReviseBaseAngle = this.pointReviseBaseAngle;
            viewport.Lock = this.@lock;
            viewport.NonBackground = this.nonBackground;
            viewport.AutoHiddenLine = this.autoHiddenLine;
            // The settings are copied into the record's existing object rather than replaced.
            viewport.AutoHiddenLineSettings.Copy(this.AutoHiddenLineSettings);
            viewport.HiddenLineNo = this.hiddenLineNo;
            viewport.SortNo = this.sortNo;
            viewport.Title = this.Title;
            if (this.polygonClip != null && this.polygonClip.Length > 0)
            {
                // The array is cloned so the record and the entity do not share it; an empty array
                // is stored as null.
                viewport.PolygonClip = (PointF[])this.polygonClip.Clone();
            }
            else
            {
                viewport.PolygonClip = null;
            }

            //ビューポート名。
            List<string> viewportNameList = StringConvert.SplitCsvString(this.ReferenceViewportNames);
            if (viewportNameList.Count > 0)
            {
                viewport.ViewportNames = viewportNameList.ToArray();
            }
            else
            {
                viewport.ViewportNames = null;
            }

            // The mask-like objects on the record are used without a null check. A null on the
            // entity clears the record's object, and a non-null value is copied into it.
            if (this.layerMask == null)
            {
                viewport.LayerMask.Clear();
            }
            else
            {
                this.layerMask.CopyTo(viewport.LayerMask);
            }
            if (this.externalLayerMask == null)
            {
                viewport.ExternalLayerMask.Clear();
            }
            else
            {
                this.externalLayerMask.CopyTo(viewport.ExternalLayerMask);
            }
            if (this.externalGroupMask == null)
            {
                viewport.ExternalGroupMask.Clear();
            }
            else
            {
                this.externalGroupMask.CopyTo(viewport.ExternalGroupMask);
            }
            if (this.floorMask == null)
            {
                viewport.FloorMask.Clear();
            }
            else
            {
                this.floorMask.CopyTo(viewport.FloorMask);
            }
            if (this.externalFloorMask == null)
            {
                viewport.ExternalFloorMask.Clear();
            }
            else
            {
                this.externalFloorMask.CopyTo(viewport.ExternalFloorMask);
            }
            if (this.externalGroupFloorMask == null)
            {
                viewport.ExternalGroupFloorMask.Clear();
            }
            else
            {
                this.externalGroupFloorMask.CopyTo(viewport.ExternalGroupFloorMask);
            }
            if (this.externalDoubleSingleStatus == null)
            {
                viewport.ExternalDoubleSingleStatus.Clear();
            }
            else
            {
                this.externalDoubleSingleStatus.CopyTo(viewport.ExternalDoubleSingleStatus);
            }
            if (this.externalArchiBaseLineSettings == null)
            {
                viewport.ExternalArchiBaseLineSettings.Clear();
            }
            else
            {
                this.externalArchiBaseLineSettings.CopyTo(viewport.ExternalArchiBaseLineSettings);
            }
            if (this.layerPrintDesigns == null)
            {
                viewport.LayerPrintDesigns.Clear();
            }
            else
            {
                this.layerPrintDesigns.CopyTo(viewport.LayerPrintDesigns);
            }
            if (this.externalLayerPrintDesigns == null)
            {
                viewport.ExternalLayerPrintDesigns.Clear();
            }
            else
            {
                this.externalLayerPrintDesigns.CopyTo(viewport.ExternalLayerPrintDesigns);
            }
            // Unlike the masks, the clip and ID sets are replaced. A null on the entity stays null
            // on the record, and otherwise a separate copy is assigned.
            if (this.clip == null)
            {
                viewport.Clip = null;
            }
            else
            {
                viewport.Clip = this.clip.Clone();
            }
            if (this.hideEntityIDs == null)
            {
                viewport.HideEntityIDs = null;
            }
            else
            {
                viewport.HideEntityIDs = this.hideEntityIDs.Clone();
            }
            if (this.showEntityIDs == null)
            {
                viewport.ShowEntityIDs = null;
            }
            else
            {
                viewport.ShowEntityIDs = this.showEntityIDs.Clone();
            }
            if (this.hideExternalEntityIDs == null)
            {
                viewport.HideExternalEntityIDs = null;
            }
            else
            {
                viewport.HideExternalEntityIDs = new EntityKeySet(this.hideExternalEntityIDs);
            }
            if (this.showExternalEntityIDs == null)
            {
                viewport.ShowExternalEntityIDs = null;
            }
            else
            {
                viewport.ShowExternalEntityIDs = new EntityKeySet(this.showExternalEntityIDs);
            }

            // A layoutID of 0 means no layout. For any other ID, the layout is looked up or
            // created with that ID, and the record is attached to it.
            uint layoutID = this.layoutID;
            if (layoutID != 0)
            {
                ValleLia.Drawing.Layout layout = this.Database.Layouts[layoutID];
                if (layout == null)
                {
                    layout = new ValleLia.Drawing.Layout();
                    layout.ID = this.layoutID;
                    this.Database.Layouts.Add(layout);
                }
                viewport.Layout = layout;
                // If the layout's list does not return this record for this ID, the record is
                // added and a full redraw is forced. The list is re-sorted and the layout is
                // flagged for redraw on every call.
                if (layout.ViewportList.Find(this.ID) != viewport)
                {
                    layout.ViewportList.Add(viewport);
                    viewport.UpdateDrawEntity = true;
                }
                layout.ViewportList.Sort();
                this.Database.SetRedrawLayout(this.layoutID);
            }
            else
            {
                viewport.Layout = null;
            }

            // When hollowRangeList is null, the record's hollow edge points are left untouched.
            if (this.hollowRangeList != null)
            {
                viewport.UpdateHollowEdgePoints(this.hollowRangeList);
            }

            // The scroll update only runs if no later step forced a full redraw. For example, if
            // only the offset changed but the layout step above added the record, UpdateDrawEntity
            // is true and the scroll update is skipped.
            if (viewport.UpdateDrawEntity == false &&
                flgRedrawCurrent == true)
            {
                this.Database.UpdateDrawEntityByScroll(viewport);
            }

            // A null value leaves the record's previous viewport-name print settings in place.
            if (this.printViewportNameData2 != null)
            {
                viewport.PrintViewportName.Copy(this.printViewportNameData2);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ビューポートのデータベースからメンバをコピー
        /// </summary>
        protected void UpdateMember()
        {
            // This method works in the reverse direction of ResetDatabaseViewport and reads values
            // back from the record. If there is no database or no record for this ID, the entity
            // is left unchanged.
            if (this.Database != null)
            {
                ValleLia.Drawing.Viewport viewport = this.Database.Viewports[this.ID];
                if (viewport != null)
                {
                    this.autoHiddenLine = viewport.AutoHiddenLine;
                    this.pointReviseOnPaper = viewport.PointReviseOnPaper;
                    this.pointReviseBaseAngle = viewport.PointReviseBaseAngle;
                    this.offset = viewport.Offset;
                    // The offset just read is written back as OriginOffset, and ScrollOffset is
                    // cleared, the same state ResetDatabaseViewport leaves the record in.
                    viewport.OriginOffset = this.offset;
                    viewport.ScrollOffset = ValleLia.Math.Point.Empty;
                    // CopyTo fills an existing target, so any null field gets a fresh object
                    // first; this also means these fields are non-null after a successful read.
                    if (this.layerMask == null)
                    {
                        this.layerMask = new Mask();
                    }
                    if (this.externalLayerMask == null)
                    {
                        this.externalLayerMask = new ExternalMask();
                    }
                    if (this.externalGroupMask == null)
                    {
                        this.externalGroupMask = new Mask();
                    }
                    viewport.LayerMask.CopyTo(this.layerMask);
                    viewport.ExternalLayerMask.CopyTo(this.externalLayerMask);
                    viewport.ExternalGroupMask.CopyTo(this.externalGroupMask);
                    if (this.externalLayerPrintDesigns == null)
                    {
                        this.externalLayerPrintDesigns = new ExternalPrintDesigns();
                    }
                    viewport.ExternalLayerPrintDesigns.CopyTo(this.externalLayerPrintDesigns);
                    if (this.floorMask == null)
                    {
                        this.floorMask = new FloorMask();
                    }
                    if (this.externalFloorMask == null)
                    {
                        this.externalFloorMask = new ExternalFloorMask();
                    }
                    if (this.externalGroupFloorMask == null)
                    {
                        this.externalGroupFloorMask = new FloorMask();
                    }
                    viewport.FloorMask.CopyTo(this.floorMask);
                    viewport.ExternalFloorMask.CopyTo(this.externalFloorMask);
                    viewport.ExternalGroupFloorMask.CopyTo(this.externalGroupFloorMask);
                    if (this.externalDoubleSingleStatus == null)
                    {
                        this.externalDoubleSingleStatus = new ExternalDoubleSingleStatus();
                    }
                    viewport.ExternalDoubleSingleStatus.CopyTo(this.externalDoubleSingleStatus);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 用紙矩形をリストから削除するか、残すかを判断する。
        /// </summary>
        private void NormalizeHollowRangeList(List<RectangleF> list)
        {
            // A null list is left untouched. The first pass keeps only rectangles that intersect
            // the range and drops duplicates and nested ones. The second pass removes rectangles
            // whose visible part is covered by the others.
            if (list != null)
            {
                //今回の用紙サイズに基づき、リストから不要な矩形を削除する。
                List<RectangleF> newList = new List<RectangleF>();
                foreach (RectangleF item in list)
                {
                    // Rectangles outside the range are simply skipped, so they are dropped from
                    // the result.
                    if (this.range.IntersectsWith(item))
                    {
                        //リストに保存する矩形。
                        ValleLia.Math.Rectangle itemRect = new ValleLia.Math.Rectangle(item);

                        //既存のリストを順に取り出し、今の矩形に近い場合があるかどうかを調べる。
                        //包含されるものがあれば、削除リストに加える。
                        List<RectangleF> deleteList = new List<RectangleF>();
                        // For example, if a kept rectangle is (0,0,100,100) and item is
                        // (10,10,20,20), the existing comment's containment case ends the search
                        // and item is skipped. If item is (0,0,200,200) instead, the kept one is
                        // queued for deletion and item is added.
                        bool found = false;
                        foreach (RectangleF checkItem in newList)
                        {
                            ValleLia.Math.Rectangle checkRect = new ValleLia.Math.Rectangle(checkItem);
                            // Rectangles within 0.001 of each other count as the same rectangle.
                            if (checkRect.IsNear(itemRect, 0.001) == true ||
                                Calc.IsRectBContainedRectA(checkItem, item) == true)
                            {
                                //同一か、含まれているものがある時は終わる。
                                found = true;
                                break;
                            }
                            else if (Calc.IsRectBContainedRectA(item, checkItem) == true)
                            {
                                //保存したものを含むなら、リストから削除する。
                                deleteList.Add(checkItem);
                            }
                        }

                        // The deletions are applied after the loop because removing from newList
                        // inside the foreach over it would throw InvalidOperationException.
                        if (found == false)
                        {
                            //削除リストにある項目を削除する。
                            foreach (RectangleF deleteItem in deleteList)
                            {
                                newList.Remove(deleteItem);
                            }
                            newList.Add(item);
                        }
                    }
                }

                //新しいリストの、包含関係をさらに調べる。
                for (int outer = newList.Count - 1; outer >= 0; --outer)
                {
                    // The region starts as this rectangle clipped to the range. Each other
                    // rectangle is cut from it in turn, so each check tests coverage by the union
                    // excluded so far.
                    Region mask = new Region(newList[outer]);
                    mask.Intersect(this.range);
                    // The loop runs backwards so that RemoveAt(outer) does not shift rectangles
                    // not yet visited. innerCount is taken before any removal, and the break
                    // leaves the inner loop right after the removal.
                    int innerCount = newList.Count;
                    for (int inner = 0; inner < innerCount; ++inner)
                    {
                        //今与えられた範囲ではない場合。
                        if (inner != outer)
                        {
                            RectangleF innerRect = newList[inner];
                            
                            //今与えられた範囲と今のリストの範囲との、差分リージョンを作る。
                            mask.Exclude(innerRect);

                            //作ったリージョンと現在与えられた範囲をループで比較する
                            RectangleF outerRect = newList[outer];
                            // IsVisible is false once no part of the rectangle remains in the
                            // region. For example, with range (0,0,100,100), A spanning x 0–60 and
                            // B spanning x 40–100, C spanning x 20–80 is still partly visible
                            // after A is cut out and fully covered after B, so C is removed.
                            if (mask.IsVisible(outerRect) == false)
                            {
                                newList.RemoveAt(outer);
                                break;
                            }
                        }
                    }
                }

                //全部入れ替える。
                list.Clear();
                // The caller's list is refilled in place, so any reference to it sees the
                // normalized result.
                list.AddRange(newList);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// リストの中身が同じかどうかを返す。順序は問わない。
        /// </summary>
        private bool IsSameHollowRangeList(List<RectangleF> list)
        {
            //同じか、どうか。

            //リストをリストで比較するのが難しい。
            List<RectangleF> newList = null;
            if (list != null)
            {
                // The argument is copied because matched entries are removed during the comparison
                // and the caller's list must stay intact.
                newList = new List<RectangleF>(list);
            }
            List<RectangleF> currRangeList = this.hollowRangeList;
            if (currRangeList != null && newList != null)
            {
                // Both lists must have the same count. Then each current rectangle must find and
                // consume one entry within 0.001, so duplicates are matched one-for-one. For
                // example, [A,A] against [A,B] returns false. Two empty lists return true.
                if (currRangeList.Count == newList.Count)
                {
                    foreach (RectangleF curr in this.hollowRangeList)
                    {
                        ValleLia.Math.Rectangle currRect = new ValleLia.Math.Rectangle(curr);
                        int count = newList.Count;
                        for (int i = count - 1; i >= 0; --i)
                        {
                            RectangleF newItem = newList[i];
                            ValleLia.Math.Rectangle newRect = new ValleLia.Math.Rectangle(newItem);
                            if (newRect.IsNear(currRect, 0.001) == true)
                            {
                                newList.RemoveAt(i);
                                break;
                            }
                        }
                        // An unchanged count means no entry matched this rectangle, so the lists
                        // differ.
                        if (newList.Count != count)
                        {
                            continue;
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (currRangeList == null && newList == null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 用紙矩形リストを移動する
        /// </summary>
        private void MoveHollowRangeList(float offsetX, float offsetY)
        {
            // A null or empty list returns at once without calling Backup.
            if (this.hollowRangeList == null ||
                this.hollowRangeList.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // A zero offset in both directions changes nothing and skips Backup as well.
            if (offsetX != 0 || offsetY != 0)
            {
                //変更を報せてからレイアウトを変更するのが望ましいが、主にUndo処理で呼ばれるので、厳密さを求めても仕方ない。
                this.Backup();

                //全ての矩形を移動する
                for (int i = 0; i < this.hollowRangeList.Count; ++i)
                {
                    // RectangleF is a struct, so Offset only changes the local copy; it must be
                    // written back into the list.
                    RectangleF rect = this.hollowRangeList[i];
                    rect.Offset(offsetX, offsetY);
                    this.hollowRangeList[i] = rect;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図枠用矩形を取得する
        /// </summary>
        private ValleLia.Primitives.Rectangle GetFrameRectPrimitive()
        {
            // The frame rectangle takes the range as its shape and the frame pen color, pattern
            // and width.
            ValleLia.Primitives.Rectangle rect = new ValleLia.Primitives.Rectangle();
            ValleLia.Math.Rectangle shape = new ValleLia.Math.Rectangle(this.range);
            rect.Shape = shape;
            rect.SetPenColor(this.FramePenColor);
            rect.SetPenPattern(this.FramePenPattern);
            rect.SetPenWidth(this.FramePenWidth);
            GC.KeepAlive(this);
            return rect;
        }


        /// <summary>
        /// デシリアライズの最後にして下さい。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // After deserialization, any value in printViewportNameData is converted into
            // printViewportNameData2, and the original field is cleared, so only the converted
            // form is carried on.
            PrintViewportNameData printViewportNameData = this.printViewportNameData;
            if (printViewportNameData != null)
            {
                this.printViewportNameData2 = printViewportNameData.Convert();
                this.printViewportNameData = null;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////////
        //プロパティ

        /// <summary>
        /// エンティティ名を取得
        /// </summary>
        public override string EntityType
        {
            // This is a fixed type name string.
            get { return "Drawing.Viewport.Viewport"; }
        }

        /// <summary>
        /// 図面出力で2D化するときに、2D化が扱う表示順に対応する数値を取得。
        /// </summary>
        public override int SortNoForExport2D
        {
            get
            {
                // Returns -1 when neither the frame nor the viewport name is printed, and 3 when
                // either one is.
                if (this.EnablePrint == false && this.EnableViewportNamePrint == false)
                {
                    //描画しないなら-1。
                    return -1;
                }
                return 3;
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////////////
        //メソッド ---ここよりソースコード---

        /////////////////////////////////////////////////////////////////////////////////////////////////////////////
        //DbEntity 画面描画・印刷関連。

        /// <summary>
        /// このオブジェクトのコピーを作る。
        /// </summary>
        public override DbEntity Clone()
        {
            // The new entity is filled through Copy, so cloning copies exactly the fields Copy
            // handles.
            Viewport newEntity = new Viewport();
            newEntity.Copy(this);
            return (newEntity);
        }

        /// <summary>
        /// オブジェクトのコピー。
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base fields are always copied. The Viewport fields are copied only when the
            // source really is a Viewport; any other entity leaves them as they were.
            base.Copy(sourceEntity);

            Viewport source = sourceEntity as Viewport;
            if (source != null)
            {
                this.layoutID = source.layoutID;
                this.name = source.name;
                this.dependOnLayout = source.dependOnLayout;
                this.range = source.range;
                this.marginLeft = source.marginLeft;
                this.marginTop = source.marginTop;
                this.marginRight = source.marginRight;
                this.marginBottom = source.marginBottom;
                this.view = source.view;
                this.scale = source.scale;
                this.offset = source.offset;
                this.hasSavedOffset = source.hasSavedOffset;
                this.savedOffset = source.savedOffset;
                this.enabledGrid = source.enabledGrid;
                this.gridPitchPaperMode = source.gridPitchPaperMode;
                this.gridPitch = source.gridPitch;
                this.gridOrigin = source.gridOrigin;
                this.hiddenLineNo = source.hiddenLineNo;
                this.enabledPlanBasePoint = source.enabledPlanBasePoint;
                this.enabledArchitectureBaseLine = source.enabledArchitectureBaseLine;
                this.enabledFloorHeightLine = source.enabledFloorHeightLine;
                this.pointReviseOnPaper = source.pointReviseOnPaper;
                this.pointReviseBaseAngle = source.pointReviseBaseAngle;
                this.@lock = source.@lock;
                this.lastLockScale = source.lastLockScale;
                this.lastLockView = source.lastLockView;
                this.lastLockCenter = source.lastLockCenter;
                this.nonBackground = source.nonBackground;
                this.autoHiddenLine = source.autoHiddenLine;
                // The settings are cloned from the source's AutoHiddenLineSettings property, so
                // the two entities do not share that object.
                this.autoHiddenLineSettings = source.AutoHiddenLineSettings.Clone();
                this.sortNo = source.sortNo;
                this.baseAlignment = source.baseAlignment;
                this.viewportNames = source.viewportNames;
                this.referenceViewportNames = source.referenceViewportNames;
                if (source.polygonClip != null)
                {
                    this.polygonClip = (PointF[])source.polygonClip.Clone();
                }
                else
                {
                    this.polygonClip = null;
                }
                // The mask-like fields reuse the target's existing object through CopyTo and
                // create one only when it is null. A null source makes the target null.
                if (source.layerMask != null)
                {
                    if (this.layerMask == null)
                    {
                        this.layerMask = new Mask();
                    }
                    source.layerMask.CopyTo(this.layerMask);
                }
                else
                {
                    this.layerMask = null;
                }
                if (source.externalLayerMask != null)
                {
                    if (this.externalLayerMask == null)
                    {
                        this.externalLayerMask = new ExternalMask();
                    }
                    source.externalLayerMask.CopyTo(this.externalLayerMask);
                }
                else
                {
                    this.externalLayerMask = null;
                }
                if (source.externalGroupMask != null)
                {
                    if (this.externalGroupMask == null)
                    {
                        this.externalGroupMask = new Mask();
                    }
                    source.externalGroupMask.CopyTo(this.externalGroupMask);
                }
                else
                {
                    this.externalGroupMask = null;
                }
                if (source.layerPrintDesigns != null)
                {
                    if (this.layerPrintDesigns == null)
                    {
                        this.layerPrintDesigns = new PrintDesigns();
                    }
                    source.layerPrintDesigns.CopyTo(this.layerPrintDesigns);
                }
                else
                {
                    this.layerPrintDesigns = null;
                }
                if (source.externalLayerPrintDesigns != null)
                {
                    if (this.externalLayerPrintDesigns == null)
                    {
                        this.externalLayerPrintDesigns = new ExternalPrintDesigns();
                    }
                    source.externalLayerPrintDesigns.CopyTo(this.externalLayerPrintDesigns);
                }
                else
                {
                    this.externalLayerPrintDesigns = null;
                }
                // The clip and ID sets get separate copies, or null.
                if (source.clip == null)
                {
                    this.clip = null;
                }
                else
                {
                    this.clip = source.clip.Clone();
                }
                if (source.hideEntityIDs == null)
                {
                    this.hideEntityIDs = null;
                }
                else
                {
                    this.hideEntityIDs = source.hideEntityIDs.Clone();
                }
                if (source.showEntityIDs == null)
                {
                    this.showEntityIDs = null;
                }
                else
                {
                    this.showEntityIDs = source.showEntityIDs.Clone();
                }
                if (source.hideExternalEntityIDs == null)
                {
                    this.hideExternalEntityIDs = null;
                }
                else
                {
                    this.hideExternalEntityIDs = new EntityKeySet(source.hideExternalEntityIDs);
                }
                if (source.showExternalEntityIDs == null)
                {
                    this.showExternalEntityIDs = null;
                }
                else
                {
                    this.showExternalEntityIDs = new EntityKeySet(source.showExternalEntityIDs);
                }
                if (source.sectionViewMarkIDs == null)
                {
                    this.sectionViewMarkIDs = null;
                }
                else
                {
                    this.sectionViewMarkIDs = source.sectionViewMarkIDs.Clone();
                }
                if (source.floorMask != null)
                {
                    if (this.floorMask == null)
                    {
                        this.floorMask = new FloorMask();
                    }
                    source.floorMask.CopyTo(this.floorMask);
                }
                else
                {
                    this.floorMask = null;
                }
                if (source.externalFloorMask != null)
                {
                    if (this.externalFloorMask == null)
                    {
                        this.externalFloorMask = new ExternalFloorMask();
                    }
                    source.externalFloorMask.CopyTo(this.externalFloorMask);
                }
                else
                {
                    this.externalFloorMask = null;
                }
                if (source.externalGroupFloorMask != null)
                {
                    if (this.externalGroupFloorMask == null)
                    {
                        this.externalGroupFloorMask = new FloorMask();
                    }
                    source.externalGroupFloorMask.CopyTo(this.externalGroupFloorMask);
                }
                else
                {
                    this.externalGroupFloorMask = null;
                }
                if (source.externalDoubleSingleStatus != null)
                {
                    if (this.externalDoubleSingleStatus == null)
                    {
                        this.externalDoubleSingleStatus = new ExternalDoubleSingleStatus();
                    }
                    source.externalDoubleSingleStatus.CopyTo(this.externalDoubleSingleStatus);
                }
                else
                {
                    this.externalDoubleSingleStatus = null;
                }
                if (source.externalArchiBaseLineSettings != null)
                {
                    if (this.externalArchiBaseLineSettings == null)
                    {
                        this.externalArchiBaseLineSettings = new ExternalArchiBaseLineSettings();
                    }
                    source.externalArchiBaseLineSettings.CopyTo(this.externalArchiBaseLineSettings);
                }
                else
                {
                    this.externalArchiBaseLineSettings = null;
                }
                this.enablePrint = source.enablePrint;
                this.framePenColor = source.framePenColor;
                this.framePenWidth = source.framePenWidth;
                this.framePenPattern = source.framePenPattern;
                if (source.printViewportNameData2 != null)
                {
                    this.printViewportNameData2 = source.printViewportNameData2.Clone();
                }
                else
                {
                    this.printViewportNameData2 = null;
                }

                // A new list is built; since RectangleF is a struct, later edits such as
                // MoveHollowRangeList on one entity do not affect the other.
                List<RectangleF> hollowRect = source.hollowRangeList;
                if (hollowRect != null)
                {
                    this.hollowRangeList = new List<RectangleF>(hollowRect);
                }
                else
                {
                    this.hollowRangeList = null;
                }
            }
        }
        /// <summary>
        /// オブジェクトのコピー(コピー・ペースト用)
        /// </summary>
        public override DbEntity CloneByCopyPaste()
        {
            Viewport newEntity = new Viewport();
            newEntity.CopyByCopyPaste(this);
            return (newEntity);
        }
        /// <summary>
        /// オブジェクトのコピー。(コピー・ペースト用)
        /// </summary>
        public override void CopyByCopyPaste(DbEntity sourceEntity)
        {
            // Apart from the base fields, only the name, view and scale are carried over for copy
            // and paste.
            base.CopyByCopyPaste(sourceEntity);

            Viewport source = sourceEntity as Viewport;
            if (source != null)
            {
                this.name = source.name;
                this.view = source.view;
                this.scale = source.scale;
            }
        }
    }
}
