/*
 * Helpers on the partial Command class for viewport work, mostly reading and writing through
 * this.database. They pick a default import viewport or a layout's base viewport, number new
 * viewport names, and merge or propagate layer masks between a layout and its viewports. For
 * renames, layout IDs are turned into the viewports that depend on their layout. The user is
 * warned about elements shown through a shared view, and elements that store the old viewport name
 * can be moved to the new one. The rest filters saved print settings and works out a paper scale
 * and centring offset between two paper sizes.
 */
using ValleLia;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;

using ValleLia.Forms;
namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region ビューポートの逆引きメソッド

        /// <summary>
        /// インポート用のデフォルトビューポートを得ます。
        /// </summary>
        /// <returns>デフォルトビューポート名</returns>
        protected string GetImportDefaultViewportName()
        {
            // Fallback result: the first usable viewport name seen, kept until a viewport with
            // elevation 0 is found; null if nothing usable exists.
            string name = null;

            // まずターゲット図面上の標準ビューを探す
            Viewport vp = this.database.CurrentViewport;
            // The current viewport is taken without the IsViewportBar check that the two later
            // searches apply.
            if (vp != null)
            {
                // Remember the current viewport's name first, so it beats any later candidate as
                // the fallback when no elevation-0 view exists anywhere.
                name = vp.Name;
                if (vp.View.Elevation == 0)
                {
                    return vp.Name;
                }
            }

            // 次に作図可能なレイアウトビューポートを探す
            Layout layout = this.database.CurrentLayout;
            if (layout != null)
            {
                // Second tier: viewports of the current layout, in list order; the first non-bar
                // one at elevation 0 wins outright.
                var list = layout.ViewportList.List;
                foreach (Viewport viewport in list)
                {
                    if (viewport != null && !viewport.IsViewportBar)
                    {
                        View view = viewport.View;
                        if (view.Elevation == 0)
                        {
                            return viewport.Name;
                        }
                        else if (name == null)
                        {
                            // Set only while nothing is remembered yet, so the earliest candidate
                            // across all three tiers is kept.
                            name = viewport.Name;
                        }
                    }
                }
            }

            // 最後に作図可能なビューポートを探す
            var values = this.database.Viewports.Values;
            // Last tier: every viewport in the database, with the same rules; enumeration order is
            // whatever Values yields.
            foreach (Viewport viewport in values)
            {
                if (viewport != null && !viewport.IsViewportBar)
                {
                    View view = viewport.View;
                    if (view.Elevation == 0)
                    {
                        return viewport.Name;
                    }
                    else if (name == null)
                    {
                        name = viewport.Name;
                    }
                }
            }

            // Null when there is no current viewport and no non-bar viewport at all.
            return name;
        }
        #endregion

        #region ビューポート名の自動採番
        /// <summary>
        /// ビューポート名の自動採番を行います。
        /// </summary>
        protected string GetNewViewportName(string name, bool addNumber)
        {
            // With addNumber false the bare name is tried first, and the first clash jumps
            // straight to "(2)". For example, "Plan" becomes "Plan(2)" and "(1)" is never used.
            var newName = name;
            if (addNumber)
            { // 連番を付けます
                // With addNumber true the first candidate is "Plan(1)", then "Plan(2)", "Plan(3)"
                // and so on while the name exists.
                newName = name + "(1)";
            }

            // ビューポートの存在チェックを行います
            int count = 2;
            while (this.database.Viewports.Find(newName) != null)
            {
                // count is used and then incremented, so each pass tries the next suffix.
                newName = string.Format("{0}({1})", name, count++);
                // The loop stops after "(999)" is formed: count becomes 1000, and that name is
                // returned whether or not it exists.
                if (count > 999) break;
            }

            return newName;
        }
        #endregion

        #region レイアウトの基準ビューポートを取得します
        /// <summary>
        /// レイアウトの基準ビューポートを取得します。
        /// 現在のビューポートを優先し、平面ビューで作図範囲の大きいものを選びます。
        /// </summary>
        /// <param name="layout">対象レイアウト</param>
        /// <returns>基準ビューポート</returns>
        protected Viewport GetBaseViewport(Layout layout)
        {
            // Null is returned for a null layout, or when no viewport in the database has this
            // layout's ID.
            Viewport baseViewport = null;
            if (layout == null)
            {
                return baseViewport;
            }

            // 現在のビューポートがレイアウトに含まれていれば優先する
            if (layout.ContainsViewport(this.database.CurrentViewport))
            {
                // The current viewport is only a starting candidate; the loop below can still
                // replace it.
                baseViewport = this.database.CurrentViewport;
            }

            // The loop also meets the starting candidate itself; comparing it with itself changes
            // nothing.
            foreach (Viewport viewport in this.database.Viewports.Values)
            {
                if (viewport.LayoutID != layout.ID)
                {
                    continue;
                }
                if (baseViewport == null)
                {
                    // With no current viewport in the layout, the first matching viewport seeds
                    // the comparison.
                    baseViewport = viewport;
                    continue;
                }

                // 平面ビューを優先する
                if (!baseViewport.Normal.IsNear(ValleLia.Math.Point.ZVector) && viewport.Normal.IsNear(ValleLia.Math.Point.ZVector))
                {
                    // A plan view (normal near the Z vector) always replaces a non-plan candidate.
                    // Two non-plan views never replace each other, so the first one found stays.
                    baseViewport = viewport;
                    continue;
                }

                // 平面ビュー同士なら作図範囲の大きい方
                if (baseViewport.Normal.IsNear(ValleLia.Math.Point.ZVector) && viewport.Normal.IsNear(ValleLia.Math.Point.ZVector))
                {
                    System.Drawing.RectangleF baseRange = baseViewport.DrawRange;
                    System.Drawing.RectangleF range = viewport.DrawRange;
                    // Areas are multiplied as double to keep float precision. For example, 100x50
                    // (5000) loses to 80x80 (6400); equal areas keep the earlier candidate.
                    if ((double)baseRange.Width * baseRange.Height < (double)range.Width * range.Height)
                    {
                        baseViewport = viewport;
                    }
                }
            }

            return baseViewport;
        }
        #endregion

        #region ビューポートの表示範囲
        /// <summary>
        /// 指定要素をビューポートに合わせる範囲を取得します。
        /// </summary>
        protected bool GetFitRange(DbEntities entities, Viewport viewport, ref System.Drawing.RectangleF range)
        {
            // Thin pass-through; the bool result and the updated range come from the database.
            return this.database.GetFitRange(entities, viewport, ref range);
        }

        /// <summary>
        /// ビューポートに合わせる範囲を取得します。
        /// </summary>
        protected bool GetFitRange(Viewport viewport, ref System.Drawing.RectangleF range)
        {
            // Same as the overload above, without an element set.
            return this.database.GetFitRange(viewport, ref range);
        }

        /// <summary>
        /// ビューポートの外接ボックスを取得します。
        /// </summary>
        protected Box GetBoundingBox(Viewport viewport)
        {
            // Delegates to the database; it is not computed here.
            return this.database.GetBoundingBox(viewport);
        }
        #endregion

        #region ビューポートの共有情報をコピーします
        /// <summary>
        /// ビューポートの共有情報をコピーします。
        /// </summary>
        /// <param name="sourceViewportID">コピー元ビューポートベースID</param>
        /// <param name="copyViewportID">コピー先ビューポートベースID</param>
        protected void CopyViewportInfoOfEntity(uint sourceViewportID, uint copyViewportID)
        {
            // Both IDs go straight to the database, which does the copy.
            this.database.CopyViewportInfoOfEntity(sourceViewportID, copyViewportID);
        }
        #endregion

        #region ビューポートの平面同士共有状態を反映します
        /// <summary>
        /// ビューポートの平面同士共有状態を反映します。
        /// </summary>
        /// <param name="viewport">コピー先ビューポート</param>
        protected void CopyViewportChangeSingleDoubleEntity(ValleLia.Entities.Drawing.Viewport viewport)
        {
            // Reference set: other non-bar viewports that share the common top plane; the target
            // viewport itself is excluded by ID.
            List<Viewport> planeViews = new List<Viewport>();
            foreach (Viewport other in this.database.Viewports.Values)
            {
                if (other.ID != viewport.ID && !other.IsViewportBar && other.CommonTopPlane)
                {
                    planeViews.Add(other);
                }
            }
            // SingleLine is passed as the excluded type to get_Entities, so those elements are not
            // processed here.
            Type[] exclude = new Type[] { typeof(SingleLine) };
            foreach (FacilityEntity fEntity in this.database.get_Entities(typeof(FacilityEntity), exclude))
            {
                bool isSingle = false;
                // A false return means the reference views agree, and isSingle carries the agreed
                // state. On true, where the views disagree, the element's state for the new
                // viewport is left as it is.
                if (!GetCopyViewportSingleDoubleFlag(fEntity, planeViews, ref isSingle))
                {
                    if (isSingle)
                    {
                        // All reference views show this element single, so the new viewport does
                        // too.
                        fEntity.SetSingle(viewport.ID);
                    }
                    else
                    {
                        // Reached when every reference view is double, and also when there are no
                        // reference views at all.
                        fEntity.SetDouble(viewport.ID);
                    }
                }
            }
        }
        #endregion

        #region 参照元の平面配置状態からコピー先の平面配置状態を取得します
        /// <summary>
        /// 参照元の平面配置状態からコピー先の平面配置状態を取得します
        /// </summary>
        protected bool GetCopyViewportSingleDoubleFlag(FacilityEntity fEntity, List<Viewport> planeViews, ref bool isSingle)
        {
            // Tallies both outcomes. For example, states {single, double} give hasTrue and
            // hasFalse, and the method returns true.
            var i = 0;
            var hasTrue = false;
            var hasFalse = false;
            // The guard is needed because do-while runs its body once before testing; an empty
            // list would index planeViews[0].
            if (0 < planeViews.Count)
            {
                do
                {
                    if (fEntity.IsSingle(planeViews[i].ID))
                    {
                        hasTrue = true;
                    }
                    else
                    {
                        hasFalse = true;
                    }
                    i++;
                } while (i < planeViews.Count);
            }

            if (hasTrue && !hasFalse)
            {
                // Single only when at least one view is single and none is double. An empty list
                // leaves both flags false, so isSingle becomes false.
                isSingle = true;
            }
            else
            {
                isSingle = false;
            }
            // True marks a mixed state: the caller then leaves the element alone and ignores
            // isSingle.
            return hasTrue && hasFalse;
        }
        #endregion

        #region ビューポートスクロールの制御
        /// <summary>
        /// Starts scroll mode for one viewport ID; the database does the work.
        /// </summary>
        protected void StartViewportScrollMode(uint viewportID)
        {
            this.database.StartViewportScrollMode(viewportID);
        }
        /// <summary>
        /// Ends the scroll mode started for the same viewport ID.
        /// </summary>
        protected void EndViewportScrollMode(uint viewportID)
        {
            this.database.EndViewportScrollMode(viewportID);
        }
        #endregion 

        #region ビューポート床ハッチングレイヤの存在しないビット情報を削除する
        /// <summary>
        /// ビューポート床ハッチングレイヤの存在しないビット情報を削除します。
        /// </summary>
        protected void RemoveViewportFloorMaskWithoutLayer()
        {
            // Layer IDs that exist now; each viewport's floor mask is trimmed to these.
            UInt32Collection ids = this.database.Layers.GetLayerIDs();
            foreach (ValleLia.Entities.Drawing.Viewport vEntity in this.database.get_Entities(typeof(ValleLia.Entities.Drawing.Viewport)))
            {
                // The mask is read, edited and then assigned back through the FloorMask property,
                // so the entity's setter receives the trimmed mask.
                FloorMask fm = vEntity.FloorMask;
                fm.RemoveNoExistenceID(ids);
                vEntity.FloorMask = fm;
            }
        }
        #endregion

        /// <summary>
        /// ビューポートにレイアウトレイヤマスクを結合します。
        /// </summary>
        protected void CombineLayoutLayerMasks(uint layoutID, ValleLia.Entities.Drawing.Viewport viewport)
        {
            // レイアウトを参照します
            Layout layout = this.database.Layouts[layoutID];
            // An unknown layout ID leaves the viewport untouched.
            if (layout != null)
            {
                // ビューポートのレイヤマスクを更新します
                Mask layoutLayerMask = viewport.LayerMask;
                ExternalMask layoutExternalLayerMask = viewport.ExternalLayerMask;

                // Bitwise OR: any flag set in the layout's mask is added to the viewport's mask,
                // and no flag is ever cleared.
                layoutLayerMask.Or(layout.LayerMask);
                layoutExternalLayerMask.Or(layout.ExternalLayerMask);

                // Both masks are assigned back so the viewport entity's setters receive the merged
                // values.
                viewport.LayerMask = layoutLayerMask;
                viewport.ExternalLayerMask = layoutExternalLayerMask;
            }
        }

        #region CADデータのあるビューポートのレイヤマスクをレイアウトに関係のあるビューポートに反映させます
        /// <summary>
        /// CADデータのあるビューポートのレイヤマスクをレイアウトに関係のあるビューポートに反映させます
        /// </summary>
        protected void UpdateRelationalLayerMaskForCloneViewport(uint viewportID)
        {
            // コピーされたビューポートを取得する
            Viewport vp = this.database.Viewports[viewportID];
            // Nothing to do for an unknown viewport or a layout that cannot be found.
            if (vp == null)
            {
                return;
            }
            // 対象となるレイアウトを取得する
            Layout layout = this.database.Layouts[vp.LayoutID];
            if (layout == null)
            {
                return;
            }
            var matchLayerMaskDic = new Dictionary<uint, Mask.Flags>();
            // マスクで差異が出るレイヤを取得する
            uint[] ids = layout.LayerMask.GetIDs();
            // Only layers listed in the layout's mask are compared.
            for (int i = 0; i < ids.Length; i++)
            {
                uint id = ids[i];
                var vpFrontLayerMaskFlags = vp.LayerMask[id];
                var layoutLayerMaskFlags = layout.LayerMask[id];
                // Database-wide flags for the same layer take part in the comparison below.
                var dtLayerMaskFrontOutFlags = this.database.LayerMask[id];
                //同一の場合は既にマスクが重なっているので、対象外とする
                var updateLayerMaskFlags = (Mask.Flags)((byte)(~(byte)dtLayerMaskFrontOutFlags 
                    & ~(byte)vpFrontLayerMaskFlags 
                    & (byte)layoutLayerMaskFlags));
                // Keeps the flags set in the layout mask but set in neither the viewport nor the
                // database mask. For example, layout 0110, viewport 0010 and database 0000 give
                // 0100. A zero result is skipped.
                if (updateLayerMaskFlags != 0)
                {
                    matchLayerMaskDic.Add(id, updateLayerMaskFlags);
                }
            }
            // もし、違いがなければ終了
            if (matchLayerMaskDic.Count < 1)
            {
                return;
            }
            // CADデータが紐づくレイアウトに違いがある場合はそのマスクを透過する
            var dt = this.database;
            // The layout entity's mask is rebuilt from a clone of the layout's mask, so the layout
            // object's own mask is not edited in place.
            var entity = dt.FindEntity(layout.ID) as ValleLia.Entities.Drawing.Layout;
            if (entity != null) {
                  var mask = ((ValleLia.Drawing.Mask)layout.LayerMask.Clone());
                  foreach (uint id in matchLayerMaskDic.Keys)
                  {
                      // The complement widened to uint clears exactly the collected flags. For
                      // example, flags 0100 keep 1011 of the layout's mask.
                      var bit = ~(uint)((byte)matchLayerMaskDic[id]);
                      mask[id] = (Mask.Flags)((byte)mask[id] & bit);
                  }
                  entity.LayerMask = mask;
            }

            // 影響があるビューポートにも反映する
            foreach (var item in this.database.Viewports.Values)
            {
                // The cloned viewport is skipped; only its sibling viewports in the same layout
                // are changed.
                if (item.ID == vp.ID)
                {
                    continue;
                }
                if (item.LayoutID == layout.ID) {
                    var viewportEntity = this.database.FindEntity(item.ID) as ValleLia.Entities.Drawing.Viewport;
                    if (viewportEntity != null)
                    {
                        var mask = item.LayerMask.Clone();
                        foreach (uint id in matchLayerMaskDic.Keys)
                        {
                            var bit = ((byte)matchLayerMaskDic[id]);
                            // The flags cleared from the layout are ORed into each sibling
                            // viewport, so the layout's loss is matched in those siblings.
                            mask[id] = (Mask.Flags)((byte)mask[id] | bit);
                        }
                        viewportEntity.LayerMask = mask;
                    }
                }
            }
        }
        #endregion

        #region レイアウトビューポートのCADデータがない場合は透過したCADデータに対して 外部ビューポートにもレイヤマスクを反映させます
        /// <summary>
        /// CADデータのある外部ビューポートのレイヤマスクをレイアウトに関係のあるビューポートに反映させます
        /// </summary>
        protected void UpdateRelationalExternalLayerMaskForCloneViewport(uint viewportID)
        {
            // コピーされたビューポートを取得する
            Viewport vp = this.database.Viewports[viewportID];
            // Same flow as the internal-layer version, but repeated for each external CAD entry of
            // the layout mask.
            if (vp == null)
            {
                return;
            }

            // 対象となるレイアウトを取得する
            Layout layout = this.database.Layouts[vp.LayoutID];
            if (layout == null)
            {
                return;
            }

            // One shared empty mask stands in wherever a viewport or this command has no mask for
            // an entry.
            Mask defaultMask = new Mask();

            // 対象となるCADデータを取得する
            foreach (ExternalMask.Entry layoutItem in layout.ExternalLayerMask.Clone())
            {

                // The viewport's mask for the same external entry ID, or the empty default when it
                // has none.
                Mask vpItemMask = vp.ExternalLayerMask.FindMask(layoutItem.ID);
                if (vpItemMask == null)
                {
                    vpItemMask = defaultMask;
                }


                // The third operand comes from this.ExternalLayerMask, not from the database mask
                // used in the internal-layer version.
                Mask textLayoutMask = this.ExternalLayerMask.FindMask(layoutItem.ID);
                if (textLayoutMask == null)
                {
                    textLayoutMask = defaultMask;
                }


                var matchLayerMaskDic = new Dictionary<uint, Mask.Flags>();
                // マスクで差異が出るレイヤを取得する
                uint[] ids = layoutItem.Mask.GetIDs();
                
                for (int i = 0; i < ids.Length; i++)
                {
                    uint id = ids[i];

                    var vpFrontLayerMaskFlags = vpItemMask[id];
                    var layoutLayerMaskFlags = layoutItem.Mask[id];
                    var dtLayerMaskFrontOutFlags = textLayoutMask[id];
                   
                    // Same selection as the internal version: flags set in the layout entry but
                    // set in neither of the other two masks.
                    var updateLayerMaskFlags = (Mask.Flags)((byte)(~(byte)dtLayerMaskFrontOutFlags 
                        & ~(byte)vpFrontLayerMaskFlags 
                        & (byte)layoutLayerMaskFlags));
                    if (updateLayerMaskFlags != 0)
                    {
                        matchLayerMaskDic.Add(id, updateLayerMaskFlags);
                    }
                }
                // もし、違いがなければ次のCADデータへ
                if (matchLayerMaskDic.Count < 1)
                {
                    // Each entry is handled on its own; an entry with no difference moves on
                    // without touching any entity.
                    continue;
                }
                // CADデータが紐づくレイアウトに違いがある場合はそのマスクを透過する
                var entity = FindEntity(layout.ID) as ValleLia.Entities.Drawing.Layout;
                if (entity != null)
                {
                    // Cloned afresh from the layout for each entry; only this entry's mask inside
                    // the clone is edited before assignment.
                    var mask = layout.ExternalLayerMask.Clone();
                    var vpModelMask = mask.GetMask(layoutItem.ID);

                    foreach (uint id in matchLayerMaskDic.Keys)
                    {
                        // Clears the collected flags in this entry's mask of the clone, the same
                        // complement trick as the internal version.
                        var bit = ~(uint)((byte)matchLayerMaskDic[id]);
                        vpModelMask[id] = (Mask.Flags)((byte)vpModelMask[id] & bit);
                    }
                    entity.ExternalLayerMask = mask;
                }

                // 影響があるビューポートにも反映する
                foreach (var item in this.Viewports.Values)
                {
                    if (item.ID == vp.ID)
                    {
                        continue;
                    }
                    if (item.LayoutID == layout.ID)
                    {
                        var entity2 = FindEntity(item.ID) as ValleLia.Entities.Drawing.Viewport;
                        if (entity2 != null)
                        {
                            var external = item.ExternalLayerMask.Clone();
                            var vpModelMask1 = external.GetMask(layoutItem.ID);
                            foreach (uint id in matchLayerMaskDic.Keys)
                            {
                                var bit = ((byte)matchLayerMaskDic[id]);
                                // Sets the collected flags in each sibling's mask for the same
                                // external entry.
                                vpModelMask1[id] = (Mask.Flags)((byte)vpModelMask1[id] | bit);
                            }
                            entity2.ExternalLayerMask = external;
                        }
                    }
                }
            }
        }
        #endregion

        #region ビューポートのリネームを行います
        /// <summary>
        /// ビューポートのリネームを行います。
        /// </summary>
        /// <param name="changeDic">リネームのキャッシュ</param>
        /// <returns>成功したかどうか</returns>
        public bool AdjustmentViewportName(Dictionary<uint, string> changeDic)
        {
            // An empty request counts as success and shows no dialog.
            if (changeDic.Count == 0)
            {
                return true;
            }

            Dictionary<uint, string> newChangeDic = new Dictionary<uint, string>();
            // Keys are first tried as layout IDs; an ID that is not a layout adds nothing here.
            foreach (uint id in changeDic.Keys)
            {
                var lt = this.database.Layouts[id];
                if (lt != null)
                {

                    for (int i = 0; i < lt.ViewportList.Count; i++)
                    {
                        var vp = lt.ViewportList[i];
                        var entity = this.database.FindEntity(vp.ID) as ValleLia.Entities.Drawing.Viewport;
                        // Only viewports flagged DependOnLayout take the layout's new name; the
                        // others in the layout are left out.
                        if (entity != null && entity.DependOnLayout == true)
                        {

                            if (newChangeDic.ContainsKey(vp.ID) == false)
                            {

                                // If a viewport is reached from two layouts, the first layout's
                                // name wins.
                                newChangeDic.Add(vp.ID, changeDic[id]);
                            }
                        }

                    }
                }
            }

            if (newChangeDic.Count > 0)
            {
                // Once any layout-based entry is found, only those entries are passed on with
                // fromLayout true. Any plain viewport IDs in changeDic are then not renamed in
                // this call.
                return AdjustmentViewportName(newChangeDic, true);
            }

            // No layout-driven entries: the keys are treated as viewport IDs themselves.
            return AdjustmentViewportName(changeDic, false);
        }

        /// <summary>
        /// Renames viewports (changeDic: viewport ID to new name) as far as the view-only elements
        /// go: elements whose ViewportName is the old name of a renamed viewport are listed in the
        /// dialog, and when the user chooses to, they move to the new name. Cancel returns false
        /// and changes nothing. fromLayout says that the names come from a layout rename.
        /// </summary>
        public bool AdjustmentViewportName(Dictionary<uint, string> changeDic, bool fromLayout)
        {
            // Old viewport name to new name.
            Dictionary<string, string> changeNames = new Dictionary<string, string>();
            // One mapping per distinct old name: unchanged names, empty names and repeated old
            // names are skipped, and the first pair wins.
            foreach (KeyValuePair<uint, string> pair in changeDic)
            {
                var viewport = this.database.FindEntity(pair.Key) as ValleLia.Entities.Drawing.Viewport;
                if (viewport != null && !string.IsNullOrEmpty(viewport.Name) && viewport.Name != pair.Value
                    && !changeNames.ContainsKey(viewport.Name))
                {
                    changeNames.Add(viewport.Name, pair.Value);
                }
            }
            if (changeNames.Count == 0)
            {
                return true;
            }

            List<CommonEntity> targets = new List<CommonEntity>();
            foreach (DbEntity dbEntity in this.database.FindEntities(typeof(CommonEntity)).Values)
            {
                CommonEntity entity = dbEntity as CommonEntity;
                // Targets are all common elements whose stored viewport name equals a viewport's
                // old name.
                if (entity != null && changeNames.ContainsKey(entity.ViewportName))
                {
                    targets.Add(entity);
                }
            }
            if (targets.Count == 0)
            {
                return true;
            }

            // The last argument tells the dialog whether more than one name is changing.
            using (AdjustmentViewportNameDialog dialog = new AdjustmentViewportNameDialog(this, changeNames, fromLayout, changeNames.Count > 1))
            {
                // Any result other than OK cancels the rename with false, before any element has
                // been changed.
                if (Application.ModalDialog.Show(dialog) != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                // OK without IsChange returns true but leaves every element on its old viewport
                // name.
                if (!dialog.IsChange)
                {
                    return true;
                }
            }
            foreach (CommonEntity entity in targets)
            {
                // Each target's old name is a key in changeNames by construction, so the lookup
                // cannot miss.
                entity.ViewportName = changeNames[entity.ViewportName];
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 個別ビューポート対応要素の要素数をビューポート名毎に取得。
        /// </summary>
        /// <param name="db">ビューポート要素の要素制御をおこなうデータベース</param>
        /// <returns>名前毎の要素数</returns>
        public static StringCounter GetPrivateViewportEntityCountEveryViewportName(Database db)
        {
            // A null database yields an empty counter rather than an exception.
            StringCounter countDic = new StringCounter();
            if (db == null)
            {
                return countDic;
            }
            foreach (ValleLia.Databases.DbEntity entity in db.Entities)
            {
                var vpEntity = entity as IPrivateViewport;
                if (vpEntity != null)
                {
                    string name = vpEntity.GetViewportName();
                    // Empty names and this one special name are not counted.
                    if (!string.IsNullOrEmpty(name) && name != "#####_CommonTopPlane_$$$$$")
                    {
                        countDic.Increment(name);
                    }
                }
            }
            return countDic;
        }

        /// <summary>
        /// 他要素に使用されている個別ビューポートの変更を禁止する
        /// </summary>
        /// <returns>変更してもよいかどうか</returns>
        public bool NotifyUsedShardViewportName(Dictionary<uint, string> layoutDic, Dictionary<uint, string> viewportDic)
        {
            // Same layout-to-viewport expansion as AdjustmentViewportName. This method only asks
            // for confirmation and renames nothing itself.
            if (layoutDic.Count == 0 && viewportDic.Count == 0)
            {
                return true;
            }
            var newViewportDic = new Dictionary<uint, string>();
            foreach (uint id in layoutDic.Keys)
            {
                var lt = this.database.Layouts[id];
                if (lt != null)
                {

                    for (int i = 0; i < lt.ViewportList.Count; i++)
                    {
                        var vp = lt.ViewportList[i];
                        var entity = this.database.FindEntity(vp.ID) as ValleLia.Entities.Drawing.Viewport;
                        if (entity != null && entity.DependOnLayout == true)
                        {

                            if (newViewportDic.ContainsKey(vp.ID) == false)
                            {

                                newViewportDic.Add(vp.ID, layoutDic[id]);
                            }
                        }

                    }
                }
            }

            if (newViewportDic.Count > 0)
            {
                // Layout-derived entries replace the caller's viewport map entirely for the rest
                // of the method.
                viewportDic = newViewportDic;
            }
            var changeDic = new Dictionary<string, string>();
            foreach (uint id in viewportDic.Keys)
            {
                var vp = this.database.Viewports[id];
                if (vp != null)
                {
                    var newName = viewportDic[id];
                    // An empty new name falls back to the name of the viewport's layout, when that
                    // layout exists.
                    if (string.IsNullOrEmpty(newName))
                    {
                        var lt = this.database.Layouts[vp.LayoutID];
                        if (lt != null)
                        {
                            newName = lt.Name;
                        }
                    }
                    // Unchanged names and repeated old names are dropped, and the first mapping
                    // wins.
                    if (vp.Name != newName)
                    {
                        if (!changeDic.ContainsKey(vp.Name))
                        {
                            changeDic.Add(vp.Name, newName);
                        }
                    }
                }
            }
            if (changeDic.Count == 0)
            {
                return true;
            }
            var names = new StringCollection();
            names.AddRange(changeDic.Keys);
            // Looks up the elements shown through a shared view under any of the old names. The
            // meaning of the true flag is left to FindEntitiesBySharedViewport.
            FindEntitiesBySharedViewport findNames = new FindEntitiesBySharedViewport(names, true);
            DbEntities ents = this.database.FindEntities(findNames);
            // No affected elements means the change is allowed without a prompt.
            if (ents.Count == 0)

            {
                return true;
            }
            // Starting from null is harmless: C# string concatenation treats null as empty, so
            // each element adds one bullet line.
            var message = (string)null;
            foreach (ValleLia.Databases.DbEntity entity in ents)
            {
                string key = "・";
                string value = "\n";
                message += key + entity.Appellation + value;
            }

            // 変更することを主側で通知する
            var dlg = new ValleLia.Forms.InfomationDialog();
            dlg.Text = this.Name;
            dlg.SetIcon(System.Windows.Forms.MessageBoxIcon.Information);
            // OK/Cancel without the ignore button, so the only results are proceed or abort.
            dlg.ToOkCancel();
            dlg.HideIgnore();
            dlg.Message = "これらの要素は共有ビューで表示されています。名前を変更すると表示されなくなります。";
            dlg.SubMessage = message;
            // Cancel returns false so the caller can stop the rename; OK allows it.
            if (ValleLia.Application.ModalDialog.Show(dlg) != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }

            return true;

        }

        #region 印刷設定に関係ある、つまりは"PrintSettingViewPort." で始まるキーのみを残す
        public SettingsProvider FilterPrintSetting(SettingsProvider setting)
        {
            // The new provider uses the current device DPI, and only keys with the print prefix
            // are copied into it.
            SettingsProvider dstProvider = new SettingsProvider((int)ValleLia.Application.DpiHelper.DeviceDpi);
            foreach (string key in setting.GetPrefixKeys("PrintSettingViewPort."))
            {
                // Values are copied by key from the source dictionary; keys without the prefix are
                // dropped.
                dstProvider.Dictionary[key] = setting.Dictionary[key];
            }
            return dstProvider;
        }
        #endregion

        #region 保存した印刷設定情報を読み込み
        public SettingsProvider LoadPrintSettingFromDrawing(string subKey)
        {
            // 新規図面の設定を得て
            var newPrintProvider = ValleLia.Application.LocalSettingsData.GetNewDocumentData(false).DatabaseSettings;

            // 印刷設定に関係ある、つまりは"PrintSettingViewPort." で始まるキーのみを残す
            var dstProvider = this.FilterPrintSetting(newPrintProvider);

            // 図面の印刷設定のうち、サブキーで終わるキーの値で上書きする
            var fullKeys = this.FilterPrintSetting(this.database.Settings).Keys;
            // Each print key in the drawing that ends with subKey has the suffix cut off and
            // overrides the base key. For example, with subKey "#2", "PrintSettingViewPort.X#2"
            // overrides "PrintSettingViewPort.X".
            foreach (string key in fullKeys)
            {
                // An empty subKey matches every key and strips nothing, so all of the drawing's
                // print settings override the defaults.
                if (key.EndsWith(subKey))
                {
                    var newKey = key.Substring(0, key.Length - subKey.Length);
                    dstProvider.Dictionary[newKey] = this.database.Settings.Dictionary[key];

                }
            }

            return dstProvider;
        }
        #endregion


        #region 保存する用紙が適切か考慮して用紙倍率を取得する
        public static PaperScale GetPaperScale(System.Drawing.SizeF newSize, System.Drawing.SizeF prvSize)
        {
            const string paperKey = "Paper";
            // Without a paper list, the size-ratio fallback below is used.
            var items = ValleLia.Application.ValueLists[paperKey];
            double scale;
            double width;
            double height;
            if (items == null)
            {
                //過去の設定では大き過ぎる
                width = (double)newSize.Width / prvSize.Width;
                height = (double)newSize.Height / prvSize.Height;
                scale = System.Math.Min(width, height);
            }
            else
            {
                // The paper list is searched for an item whose value is the size written as a
                // string; -1 means no match.
                var newIdx = items.get_IndexOfValue(StringConvert.ToString(new float[] { newSize.Width, newSize.Height }));
                var prvIdx = items.get_IndexOfValue(StringConvert.ToString(new float[] { prvSize.Width, prvSize.Height }));
                //もしかすると新旧の用紙ではA用紙かB用紙の区別がついていないかもしれない
                string newPaperName = null;
                bool newFlag = false;
                if (newIdx >= 0)
                {
                    newPaperName = items.get_NameOfIndex(newIdx);
                    // The flag is set only for names that do not contain 縦; both papers must have
                    // it set to use the list-based scale.
                    newFlag = !newPaperName.Contains("縦");
                }

                string prvPaperName = null;
                bool prvFlag = false;
                if (prvIdx >= 0)
                {
                    prvPaperName = items.get_NameOfIndex(prvIdx);
                    prvFlag = !prvPaperName.Contains("縦");
                }

                // 向きが同じか
                if (!string.IsNullOrEmpty(newPaperName) && newFlag && !string.IsNullOrEmpty(prvPaperName) && (prvFlag))
                {

                    // 用紙系列が同じか
                    var bitA = "A";
                    // Both names are checked for the letter "A"; the index formula is used only
                    // when both contain it or both lack it.
                    var newFlag1 = (byte)((newPaperName.Contains(bitA))!= false ? 1 : 0);
                    var prvFlag1 = (prvPaperName.Contains(bitA) != false ? 1 : 0);
                    if (newFlag1 == prvFlag1)
                    {
                        // Each index step scales by the square root of 2. For example, prvIdx 3
                        // and newIdx 4 give 2^-0.5 ≈ 0.707. Width and height equal the scale here,
                        // so both offsets come out zero.
                        scale = System.Math.Pow(2, (prvIdx - newIdx) * 0.5);
                        width = scale;
                        height = scale;
                    }
                    else
                    {
                        //過去の設定では大き過ぎる（B系列の用紙サイズを考慮しなかった時代）
                        width = (double)newSize.Width / prvSize.Width;
                        height = (double)newSize.Height / prvSize.Height;
                        scale = System.Math.Min(width, height);
                    }
                }
                else
                {
                    //過去の設定では大き過ぎる
                    width = (double)newSize.Width / prvSize.Width;
                    height = (double)newSize.Height / prvSize.Height;
                    scale = System.Math.Min(width, height);
                }

            }
            var temp = new PaperScale();
            temp.Scale = scale;

            double offsetX;
            // Centring offset on the axis that had room left over. With width ratio 1.0 and scale
            // 0.8, offsetX = W × 0.2 / 1.0 × 0.5 = 0.1W.
            if (scale < width)
            {
                offsetX = newSize.Width * ((width - scale) / width) * 0.5;
            }
            else
            {
                offsetX = 0;
            }
            temp.OffsetX = offsetX;
            double offsetY;
            // Same centring rule for the vertical axis; an axis whose ratio equals the scale gets
            // offset 0.
            if (scale < height)
            {
                offsetY = newSize.Height * ((height - scale) / height) * 0.5;
            }
            else
            {
                offsetY = 0;
            }

            temp.OffsetY = offsetY;
            return temp;
        }
        #endregion
    }
}
