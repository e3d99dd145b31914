/*
 * Computes which wires hide which other wires, and which lighting fixtures, in the drawing after
 * an edit. It works from bounding boxes collected from the database entities: a wire always
 * contributes one, and a fixture whose aggregate key is "Luminaire" contributes one only when the
 * luminaire setting is on. UpdateAutoWiringHiddenLine sorts the boxes into created, edited and
 * unchanged groups and tests pairs of groups in a fixed sequence of phases. Pairs that involve a
 * created entity only ever gain hidden-line targets, while pairs that involve an edited entity
 * also lose targets that no longer apply. A progress bar can be shown, and a cancel from it skips
 * every phase that has not finished yet. The SetupAutoWiringHiddenLine overloads build the same
 * relations from scratch across one list of boxes, adding targets only.
 */
using ValleLia.Entities.Facility;
using System.Collections.Generic;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region 自動隠線
        /// <summary>
        /// Called after entities have changed status; it rewrites the hidden-line target lists kept
        /// on each ElectricWire. showProgressBer forces the progress bar on even for small jobs.
        /// isProgressBarCancel comes back true only when the user cancelled from the bar; work
        /// finished before the cancel is kept and is not rolled back.
        /// </summary>
        protected void UpdateAutoWiringHiddenLine(bool showProgressBer, ref bool isProgressBarCancel)
        {
            // Cleared first so that every return path, including the early one when nothing
            // changed, reports no cancel unless a later step sets it.
            isProgressBarCancel = false;

            // The debug switch is looked up by this method's name; when it is on, the run is timed
            // and the pair counts are printed.
            bool isDebug = ValleLia.Application.get_Debug("UpdateAutoWiringHiddenLine");
            if (isDebug)
            {
                ValleLia.Application.Timekeeper.Start();
            }

            // 自動隠線
            List<AutoWiringHiddenLineRangeInfo> createInfos = null;   // 追加配線
            // Each list stays null until its first box is added, so null means "no entity of this
            // kind", and later steps test for null rather than for a count of zero.
            List<AutoWiringHiddenLineRangeInfo> editInfos = null;   // 編集配線
            List<AutoWiringHiddenLineRangeInfo> otherInfos = null;  // 追加と編集以外

            // First pass over all entities: it collects only created and edited ones, because
            // unchanged entities are needed only when there is something to compare them with.
            foreach (ValleLia.Databases.DbEntity entity in this.database.Entities)
            {
                // Because of the else-if, an entity flagged as created is never placed in the
                // edited list, even if its edit flag is also set.
                if (entity.IsStatusCreate)
                {// 追加
                    if (entity is ElectricWire wire)
                    {// 配線
                        // A null range info means the wire has no usable extent, so it takes part
                        // in no comparison.
                        var info = wire.CreateAutoWiringHiddenLineRangeInfo();
                        if (info != null)
                        {
                            if (createInfos == null)
                            {
                                createInfos = new List<AutoWiringHiddenLineRangeInfo>();
                            }

                            createInfos.Add(info);
                        }
                    }

                    // 照明を非線として使用するか
                    if (this.database.WiringHiddenLineSetting.UseLuminaire)
                    {
                        // Fixtures take part only as things a wire can be hidden behind; no
                        // wire-to-fixture pair ever gives the fixture a target.
                        if (entity is FacilityEntity facilityEntity)
                        {
                            string key = "Luminaire";
                            // String == is an ordinal, case-sensitive comparison, so the aggregate
                            // key must be exactly "Luminaire" for the fixture to be included.
                            if (facilityEntity.AggregateGroupKey == key)
                            {// 集約キーは Luminaire
                                var info = facilityEntity.CreateAutoWiringHiddenLineRangeInfo();
                                if (info != null)
                                {
                                    if (createInfos == null)
                                    {
                                        createInfos = new List<AutoWiringHiddenLineRangeInfo>();
                                    }

                                    createInfos.Add(info);
                                }
                            }
                        }
                    }
                }
                else if (entity.IsStatusEdit)
                {// 編集
                    // Edited entities are handled like created ones here. The difference shows up
                    // in the pairing phases, where their old relations can also be removed.
                    if (entity is ElectricWire wire)
                    {// 配線
                        var info = wire.CreateAutoWiringHiddenLineRangeInfo();
                        if (info != null)
                        {
                            if (editInfos == null)
                            {
                                editInfos = new List<AutoWiringHiddenLineRangeInfo>();
                            }
                            editInfos.Add(info);
                        }
                    }

                    // 照明を非線として使用するか
                    if (this.database.WiringHiddenLineSetting.UseLuminaire)
                    {
                        if (entity is FacilityEntity facilityEntity)
                        {
                            string key = "Luminaire";
                            if (facilityEntity.AggregateGroupKey == key)
                            {// 集約キーは Luminaire
                                var info = facilityEntity.CreateAutoWiringHiddenLineRangeInfo();
                                if (info != null)
                                {
                                    if (editInfos == null)
                                    {
                                        editInfos = new List<AutoWiringHiddenLineRangeInfo>();
                                    }

                                    editInfos.Add(info);
                                }
                            }
                        }
                    }
                }
            }

            // When nothing was created or edited there is nothing to recompute. The method returns
            // before touching the progress bar, and the cancel flag stays false.
            if (createInfos == null && editInfos == null)
            {
                if (isDebug)
                {
                    ValleLia.Application.Timekeeper.End("自動隠線なし");
                }
                return;
            }

            // At this point at least one of the two lists exists. This second pass collects the
            // unchanged entities, which are compared against them.
            if (createInfos != null || editInfos != null)
            {
                foreach (ValleLia.Databases.DbEntity entity in this.database.Entities)
                {
                    // Only entities with the normal status are gathered. An entity that is neither
                    // created, edited nor normal is left out of every phase.
                    if (entity.IsStatusNormal)
                    {// 追加以外
                        if (entity is ElectricWire wire)
                        {// 配線
                            var info = wire.CreateAutoWiringHiddenLineRangeInfo();
                            if (info != null)
                            {
                                if (otherInfos == null)
                                {
                                    otherInfos = new List<AutoWiringHiddenLineRangeInfo>();
                                }
                                otherInfos.Add(info);
                            }
                        }

                        // 照明を非線として使用するか
                        if (this.database.WiringHiddenLineSetting.UseLuminaire)
                        {
                            if (entity is FacilityEntity facilityEntity)
                            {
                                string key = "Luminaire";
                                if (facilityEntity.AggregateGroupKey == key)
                                {// 集約キーは Luminaire
                                    var info = facilityEntity.CreateAutoWiringHiddenLineRangeInfo();
                                    if (info != null)
                                    {
                                        if (otherInfos == null)
                                        {
                                            otherInfos = new List<AutoWiringHiddenLineRangeInfo>();
                                        }

                                        otherInfos.Add(info);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // These counts are used only for the debug message below.
            int createInfoCount = (createInfos != null) ? createInfos.Count : 0;
            int editInfoCount = (editInfos != null) ? editInfos.Count : 0;
            int otherInfoCount = (otherInfos != null) ? otherInfos.Count : 0;
            int proCount = 0;
            // This estimate drives the threshold and the bar's range. For example, 3 created, 2
            // edited and 100 unchanged entities give 3×100 + 2×100 = 500, plus 1 when pairs of
            // edited entities are also tested.
            if (createInfos != null && otherInfos != null)
            {// 追加とそれ以外
                proCount = otherInfos.Count * createInfos.Count;
            }
            if (editInfos != null)
            {// 編集
                if (otherInfos != null)
                {// 編集とそれ以外
                    proCount = proCount + otherInfos.Count * editInfos.Count;
                }
                if (this.EnabledUpdateAutoWiringHiddenLineInEdit)
                {// 編集配線同士も
                    // The edited entities are tested against each other as unordered pairs, which
                    // gives n(n−1)/2 pairs; n = 4 gives 4×3/2 = 6. The multiplication happens
                    // before the division, and the product of two consecutive integers is always
                    // even, so the result is exact. It is 0 for a single edited entity.
                    int editCount = editInfos.Count - 1;
                    proCount = proCount + editInfos.Count * editCount / 2;
                }
            }

            if (isDebug)
            {
                // Prints the created, edited and unchanged counts followed by the estimated pair
                // count.
                ValleLia.Application.Message.Normal(string.Format("自動隠線({0} , {1} , {2}) = {3}", createInfoCount, editInfoCount, otherInfoCount, proCount));
            }

            bool progress;
            {
                // The bar appears automatically when the estimate exceeds one million pairs, or
                // whenever the caller asks for it.
                if (proCount > 1000000 || showProgressBer)
                {
                    progress = true;
                }
                else
                {
                    progress = false;
                }
            }

            // cancel can only become true through PerformStep, which is called only when progress
            // is true. A cancel therefore always means the bar was shown.
            bool cancel = false;
            if (progress)
            {
                // The bar is started with cancelling enabled and a range from 0 to the estimate
                // proCount.
                ValleLia.Application.ProgressBar.Start(true, "配線の自動隠線", 0, proCount, 1, 100000);
            }

            // 自動隠線
            if (createInfos != null && otherInfos != null)
            {
                // Phase 1 pairs each created entity with each unchanged one. It only adds targets:
                // a created entity had no earlier relations that could have gone out of date.
                foreach (var createInfo in createInfos)
                {// 追加
                    foreach (var otherInfo in otherInfos)
                    {// それ以外
                        // Axis-aligned box overlap, with bounds inclusive. For example, boxes X
                        // 0–10 and X 10–20 count as overlapping because they touch at 10; any
                        // single axis with a gap rejects the pair.
                        if (createInfo.Minimum.X <= otherInfo.Maximum.X && createInfo.Minimum.Y <= otherInfo.Maximum.Y && createInfo.Minimum.Z <= otherInfo.Maximum.Z &&
                            createInfo.Maximum.X >= otherInfo.Minimum.X && createInfo.Maximum.Y >= otherInfo.Minimum.Y && createInfo.Maximum.Z >= otherInfo.Minimum.Z)
                        {// 範囲内にある
                            var wire1 = createInfo.Entity as ElectricWire;
                            var wire2 = otherInfo.Entity as ElectricWire;
                            // Each direction is decided separately by the wire that would hold the
                            // target, so a pair can end up with a relation in one direction only.
                            if (wire1 != null && wire2 != null)
                            {// 配線
                                if (wire1.EnableAutoWiringHiddenLineTarget(wire2))
                                {
                                    wire1.AddAutoWiringHiddenLineTarget(wire2.ID);
                                }
                                if (wire2.EnableAutoWiringHiddenLineTarget(wire1))
                                {
                                    wire2.AddAutoWiringHiddenLineTarget(wire1.ID);
                                }
                            }

                            // When a wire meets a luminaire box, only the wire receives a symbol
                            // hidden-line target. The two checks cover the wire being on either
                            // side of the pair.
                            var lumin1 = createInfo.Entity as FacilityEntity;
                            var lumin2 = otherInfo.Entity as FacilityEntity;
                            if (wire1 != null && lumin2 != null)
                            {// 配線と設備
                                if (wire1.EnableSymbolHiddenLineTarget(lumin2))
                                {
                                    wire1.AddSymbolHiddenLineTarget(lumin2.ID);
                                }
                            }
                            if (wire2 != null && lumin1 != null)
                            {// 配線と設備
                                if (wire2.EnableSymbolHiddenLineTarget(lumin1))
                                {
                                    wire2.AddSymbolHiddenLineTarget(lumin1.ID);
                                }
                            }
                        }

                        // プログレスバー
                        if (progress)
                        {
                            // One step is taken per tested pair, whether or not the boxes overlap,
                            // so the bar moves at the rate the pairs are tested.
                            cancel = ValleLia.Application.ProgressBar.PerformStep();
                            if (cancel)
                            {
                                // The goto leaves both loops at once. The later phases check
                                // cancel and are skipped as well.
                                goto EscapeLoops;
                            }
                        }
                    }
                }
            }
            // Phase 2 pairs edited entities with unchanged ones. An edited entity may have moved,
            // so relations are both added and removed here.
            if (editInfos != null && otherInfos != null && !cancel)
            {
                foreach (var editInfo in editInfos)
                {// 編集
                    foreach (var otherInfo in otherInfos)
                    {// それ以外
                        if (editInfo.Minimum.X <= otherInfo.Maximum.X && editInfo.Minimum.Y <= otherInfo.Maximum.Y && editInfo.Minimum.Z <= otherInfo.Maximum.Z &&
                            editInfo.Maximum.X >= otherInfo.Minimum.X && editInfo.Maximum.Y >= otherInfo.Minimum.Y && editInfo.Maximum.Z >= otherInfo.Minimum.Z)
                        {// 範囲内にある
                            var wire1 = editInfo.Entity as ElectricWire;
                            var wire2 = otherInfo.Entity as ElectricWire;
                            if (wire1 != null && wire2 != null)
                            {// 配線
                                if (wire1.EnableAutoWiringHiddenLineTarget(wire2))
                                {
                                    wire1.AddAutoWiringHiddenLineTarget(wire2.ID);
                                }
                                else
                                {
                                    // When the target is no longer allowed, it is removed, so that
                                    // a relation that held before the edit does not remain.
                                    wire1.RemoveAutoWiringHiddenLineTarget(wire2.ID);
                                }
                                if (wire2.EnableAutoWiringHiddenLineTarget(wire1))
                                {
                                    wire2.AddAutoWiringHiddenLineTarget(wire1.ID);
                                }
                                else
                                {
                                    wire2.RemoveAutoWiringHiddenLineTarget(wire1.ID);
                                }
                            }

                            var lumin1 = editInfo.Entity as FacilityEntity;
                            var lumin2 = otherInfo.Entity as FacilityEntity;
                            if (wire1 != null && lumin2 != null)
                            {// 配線と設備
                                if (wire1.EnableSymbolHiddenLineTarget(lumin2))
                                {
                                    wire1.AddSymbolHiddenLineTarget(lumin2.ID);
                                }
                                else
                                {
                                    wire1.RemoveSymbolHiddenLineTarget(lumin2.ID);
                                }
                            }
                            if (wire2 != null && lumin1 != null)
                            {// 配線と設備
                                if (wire2.EnableSymbolHiddenLineTarget(lumin1))
                                {
                                    wire2.AddSymbolHiddenLineTarget(lumin1.ID);
                                }
                                else
                                {
                                    wire2.RemoveSymbolHiddenLineTarget(lumin1.ID);
                                }
                            }
                        }
                        else
                        {
                            // Boxes that no longer overlap lose every relation between them, in
                            // both directions, for wires and fixtures alike.
                            var wire1 = editInfo.Entity as ElectricWire;
                            var wire2 = otherInfo.Entity as ElectricWire;
                            if (wire1 != null && wire2 != null)
                            {// 配線
                                wire1.RemoveAutoWiringHiddenLineTarget(wire2.ID);
                                wire2.RemoveAutoWiringHiddenLineTarget(wire1.ID);
                            }

                            var lumin1 = editInfo.Entity as FacilityEntity;
                            var lumin2 = otherInfo.Entity as FacilityEntity;
                            if (wire1 != null && lumin2 != null)
                            {// 配線と設備
                                wire1.RemoveSymbolHiddenLineTarget(lumin2.ID);
                            }
                            if (wire2 != null && lumin1 != null)
                            {// 配線と設備
                                wire2.RemoveSymbolHiddenLineTarget(lumin1.ID);
                            }
                        }

                        // プログレスバー
                        if (progress)
                        {
                            // A cancel here also skips phases 3 to 5, because each of them checks
                            // cancel.
                            cancel = ValleLia.Application.ProgressBar.PerformStep();
                            if (cancel)
                            {
                                goto EscapeLoops;
                            }
                        }
                    }
                }
            }
        // Phase 3 pairs created entities with edited ones and only adds targets, as phase 1 does.
        // A cancel in phase 1 or 2 lands on this label and skips it.
        EscapeLoops:
            if (createInfos != null)
            {
                if (editInfos != null && !cancel)
                {
                    foreach (var createInfo in createInfos)
                    {// 追加
                        foreach (var editInfo in editInfos)
                        {// 編集
                            // The same inclusive box overlap test as in phase 1, with the edited
                            // box in place of the unchanged one.
                            if (createInfo.Minimum.X <= editInfo.Maximum.X && createInfo.Minimum.Y <= editInfo.Maximum.Y && createInfo.Minimum.Z <= editInfo.Maximum.Z &&
                                createInfo.Maximum.X >= editInfo.Minimum.X && createInfo.Maximum.Y >= editInfo.Minimum.Y && createInfo.Maximum.Z >= editInfo.Minimum.Z)
                            {// 範囲内にある
                                var wire1 = createInfo.Entity as ElectricWire;
                                var wire2 = editInfo.Entity as ElectricWire;
                                if (wire1 != null && wire2 != null)
                                {// 配線
                                    if (wire1.EnableAutoWiringHiddenLineTarget(wire2))
                                    {
                                        wire1.AddAutoWiringHiddenLineTarget(wire2.ID);
                                    }
                                    if (wire2.EnableAutoWiringHiddenLineTarget(wire1))
                                    {
                                        wire2.AddAutoWiringHiddenLineTarget(wire1.ID);
                                    }
                                }

                                var lumin1 = createInfo.Entity as FacilityEntity;
                                var lumin2 = editInfo.Entity as FacilityEntity;
                                if (wire1 != null && lumin2 != null)
                                {// 配線と設備
                                    if (wire1.EnableSymbolHiddenLineTarget(lumin2))
                                    {
                                        wire1.AddSymbolHiddenLineTarget(lumin2.ID);
                                    }
                                }
                                if (wire2 != null && lumin1 != null)
                                {// 配線と設備
                                    if (wire2.EnableSymbolHiddenLineTarget(lumin1))
                                    {
                                        wire2.AddSymbolHiddenLineTarget(lumin1.ID);
                                    }
                                }
                            }

                            // プログレスバー
                            if (progress)
                            {
                                cancel = ValleLia.Application.ProgressBar.PerformStep();
                                if (cancel)
                                {
                                    // Jumps to the created-to-created phase, which checks cancel
                                    // and is skipped as well.
                                    goto EscapeLoops2;
                                }
                            }
                        }
                    }
                }
            // Phase 4, which tests created entities against each other, runs only when
            // EnabledUpdateAutoWiringHiddenLineInCreate is set. These pairs are not counted in
            // proCount.
            EscapeLoops2:
                if (EnabledUpdateAutoWiringHiddenLineInCreate && !cancel)
                {// 追加配線同士も
                    // With j starting at i + 1, each unordered pair is tested exactly once and no
                    // entity is paired with itself. Both directions are handled inside the loop.
                    for (int i = 0; i < createInfos.Count; ++i)
                    {// 追加
                        var createInfo1 = createInfos[i];
                        for (int j = i + 1; j < createInfos.Count; ++j)
                        {// 追加
                            var createInfo2 = createInfos[j];
                            if (createInfo1.Minimum.X <= createInfo2.Maximum.X && createInfo1.Minimum.Y <= createInfo2.Maximum.Y && createInfo1.Minimum.Z <= createInfo2.Maximum.Z &&
                                createInfo1.Maximum.X >= createInfo2.Minimum.X && createInfo1.Maximum.Y >= createInfo2.Minimum.Y && createInfo1.Maximum.Z >= createInfo2.Minimum.Z)
                            {// 範囲内にある
                                var wire1 = createInfo1.Entity as ElectricWire;
                                var wire2 = createInfo2.Entity as ElectricWire;
                                if (wire1 != null && wire2 != null)
                                {// 配線
                                    if (wire1.EnableAutoWiringHiddenLineTarget(wire2))
                                    {
                                        wire1.AddAutoWiringHiddenLineTarget(wire2.ID);
                                    }
                                    if (wire2.EnableAutoWiringHiddenLineTarget(wire1))
                                    {
                                        wire2.AddAutoWiringHiddenLineTarget(wire1.ID);
                                    }
                                }

                                var lumin1 = createInfo1.Entity as FacilityEntity;
                                var lumin2 = createInfo2.Entity as FacilityEntity;
                                if (wire1 != null && lumin2 != null)
                                {// 配線と設備
                                    if (wire1.EnableSymbolHiddenLineTarget(lumin2))
                                    {
                                        wire1.AddSymbolHiddenLineTarget(lumin2.ID);
                                    }
                                }
                                if (wire2 != null && lumin1 != null)
                                {// 配線と設備
                                    if (wire2.EnableSymbolHiddenLineTarget(lumin1))
                                    {
                                        wire2.AddSymbolHiddenLineTarget(lumin1.ID);
                                    }
                                }
                            }

                            // プログレスバー
                            if (progress)
                            {
                                cancel = ValleLia.Application.ProgressBar.PerformStep();
                                if (cancel)
                                {
                                    // Leaves the created block entirely and continues at the
                                    // edited-to-edited phase, which then skips itself because
                                    // cancel is set.
                                    goto EscapeLoops3;
                                }
                            }
                        }
                    }
                }
            }
        // Phase 5 tests edited entities against each other using add and remove, as phase 2 does,
        // because both sides may have moved.
        EscapeLoops3:
            if (editInfos != null && EnabledUpdateAutoWiringHiddenLineInEdit && !cancel)
            {// 編集配線同士も
                // Uses the same i < j pairing as phase 4. This is the set of pairs that the
                // n(n−1)/2 term in proCount counts.
                for (int i = 0; i < editInfos.Count; ++i)
                {// 編集
                    var editInfo1 = editInfos[i];
                    for (int j = i + 1; j < editInfos.Count; ++j)
                    {// 編集
                        var editInfo2 = editInfos[j];
                        if (editInfo1.Minimum.X <= editInfo2.Maximum.X && editInfo1.Minimum.Y <= editInfo2.Maximum.Y && editInfo1.Minimum.Z <= editInfo2.Maximum.Z &&
                            editInfo1.Maximum.X >= editInfo2.Minimum.X && editInfo1.Maximum.Y >= editInfo2.Minimum.Y && editInfo1.Maximum.Z >= editInfo2.Minimum.Z)
                        {// 範囲内にある
                            var wire1 = editInfo1.Entity as ElectricWire;
                            var wire2 = editInfo2.Entity as ElectricWire;
                            if (wire1 != null && wire2 != null)
                            {// 配線
                                if (wire1.EnableAutoWiringHiddenLineTarget(wire2))
                                {
                                    wire1.AddAutoWiringHiddenLineTarget(wire2.ID);
                                }
                                else
                                {
                                    wire1.RemoveAutoWiringHiddenLineTarget(wire2.ID);
                                }
                                if (wire2.EnableAutoWiringHiddenLineTarget(wire1))
                                {
                                    wire2.AddAutoWiringHiddenLineTarget(wire1.ID);
                                }
                                else
                                {
                                    wire2.RemoveAutoWiringHiddenLineTarget(wire1.ID);
                                }
                            }

                            var lumin1 = editInfo1.Entity as FacilityEntity;
                            var lumin2 = editInfo2.Entity as FacilityEntity;
                            if (wire1 != null && lumin2 != null)
                            {// 配線と設備
                                if (wire1.EnableSymbolHiddenLineTarget(lumin2))
                                {
                                    wire1.AddSymbolHiddenLineTarget(lumin2.ID);
                                }
                                else
                                {
                                    wire1.RemoveSymbolHiddenLineTarget(lumin2.ID);
                                }
                            }
                            if (wire2 != null && lumin1 != null)
                            {// 配線と設備
                                if (wire2.EnableSymbolHiddenLineTarget(lumin1))
                                {
                                    wire2.AddSymbolHiddenLineTarget(lumin1.ID);
                                }
                                else
                                {
                                    wire2.RemoveSymbolHiddenLineTarget(lumin1.ID);
                                }
                            }
                        }
                        else
                        {
                            // Pairs of edited entities that have moved apart lose their relations
                            // in both directions.
                            var wire1 = editInfo1.Entity as ElectricWire;
                            var wire2 = editInfo2.Entity as ElectricWire;
                            if (wire1 != null && wire2 != null)
                            {// 配線
                                wire1.RemoveAutoWiringHiddenLineTarget(wire2.ID);
                                wire2.RemoveAutoWiringHiddenLineTarget(wire1.ID);
                            }

                            var lumin1 = editInfo1.Entity as FacilityEntity;
                            var lumin2 = editInfo2.Entity as FacilityEntity;
                            if (wire1 != null && lumin2 != null)
                            {// 配線と設備
                                wire1.RemoveSymbolHiddenLineTarget(lumin2.ID);
                            }
                            if (wire2 != null && lumin1 != null)
                            {// 配線と設備
                                wire2.RemoveSymbolHiddenLineTarget(lumin1.ID);
                            }
                        }

                        // プログレスバー
                        if (progress)
                        {
                            cancel = ValleLia.Application.ProgressBar.PerformStep();
                            if (cancel)
                            {
                                goto EscapeLoops4;
                            }
                        }
                    }
                }
            }
        // Shared cleanup: every path after the early return reaches this point, whether or not a
        // cancel happened.
        EscapeLoops4:
            if (isDebug)
            {
                // Ends the timer that was started at the top of the method.
                ValleLia.Application.Timekeeper.End("");
            }

            if (progress)
            {
                // The bar is closed only if it was opened, which keeps Start and End calls
                // matched.
                ValleLia.Application.ProgressBar.End();
            }

            // Relations set before the cancel stay in place, so the result is partial and not
            // rolled back.
            if (cancel)
            {
                // 処理中に中断された場合は、
                if (!showProgressBer)
                {
                    // The warning is shown only when the bar was not requested by the caller. A
                    // caller that did request it learns of the cancel through isProgressBarCancel
                    // instead.
                    ValleLia.Application.Message.Warning("配線の自動隠線が中断されました。中断までに行われた部分は隠線されます。");
                }

                isProgressBarCancel = true;
            }
        }

        /// <summary>
        /// Convenience form: the bar appears only above the automatic threshold, and the cancel
        /// result is discarded.
        /// </summary>
        protected void UpdateAutoWiringHiddenLine()
        {
            bool isProgressBarCancel = false;
            this.UpdateAutoWiringHiddenLine(false, ref isProgressBarCancel);
        }

        // 安定な配線の自動隠線設定
        protected bool SetupAutoWiringHiddenLine(bool showProgress, bool enabledCancel, List<AutoWiringHiddenLineRangeInfo> infos)
        {
            // The bar is needed only when the caller asks for it. Without it, the loops run to the
            // end because PerformStep is never called.
            if (showProgress)
            {
                int max = infos.Count - 1;
                // Number of unordered pairs; 5 boxes give 5×4/2 = 10 steps. An empty list gives
                // 0×(−1)/2 = 0, and a single box also gives 0.
                int progressCount = (infos.Count * max) / 2;
                ValleLia.Application.ProgressBar.Start(enabledCancel, "配線の自動隠線の設定", 0, progressCount, 1, 100000);
            }

            bool cancel = false;
            // Every unordered pair is tested once, in i < j order. Relations are only added and
            // never removed, so this builds the relations for a set of boxes rather than
            // correcting existing ones.
            for (int i = 0; i < infos.Count; ++ i)
            {
                var info1 = infos[i];
                for (int j = (i + 1); j < infos.Count; ++ j)
                {
                    var info2 = infos[j];
                    // The same inclusive box overlap test used in UpdateAutoWiringHiddenLine.
                    if (info1.Minimum.X <= info2.Maximum.X && info1.Minimum.Y <= info2.Maximum.Y && info1.Minimum.Z <= info2.Maximum.Z &&
                        info1.Maximum.X >= info2.Minimum.X && info1.Maximum.Y >= info2.Minimum.Y && info1.Maximum.Z >= info2.Minimum.Z)
                    {// 範囲内にある
                        var wire1 = info1.Entity as ElectricWire;
                        var wire2 = info2.Entity as ElectricWire;
                        if (wire1 != null && wire2 != null)
                        {// 配線
                            // As in the update method, each wire decides on its own whether to
                            // take the other wire as a target.
                            if (wire1.EnableAutoWiringHiddenLineTarget(wire2))
                            {
                                wire1.AddAutoWiringHiddenLineTarget(wire2.ID);
                            }
                            if (wire2.EnableAutoWiringHiddenLineTarget(wire1))
                            {
                                wire2.AddAutoWiringHiddenLineTarget(wire1.ID);
                            }
                        }

                        var lumin1 = info1.Entity as FacilityEntity;
                        var lumin2 = info2.Entity as FacilityEntity;
                        // A wire receives a symbol target from any fixture box whose range
                        // overlaps its own; the fixture itself is never changed.
                        if (wire1 != null && lumin2 != null)
                        {// 配線と設備
                            if (wire1.EnableSymbolHiddenLineTarget(lumin2))
                            {
                                wire1.AddSymbolHiddenLineTarget(lumin2.ID);
                            }
                        }
                        if (wire2 != null && lumin1 != null)
                        {// 配線と設備
                            if (wire2.EnableSymbolHiddenLineTarget(lumin1))
                            {
                                wire2.AddSymbolHiddenLineTarget(lumin1.ID);
                            }
                        }
                    }

                    if (showProgress)
                    {
                        // One step per tested pair, matching the progressCount range set above.
                        cancel = ValleLia.Application.ProgressBar.PerformStep();
                        if (cancel)
                        {
                            goto EscapeLoops;
                        }
                    }
                }
            }

        // Reached both on normal completion and on cancel, so the bar is always closed when it was
        // opened.
        EscapeLoops:
            if (showProgress)
            {
                ValleLia.Application.ProgressBar.End();
            }

            // true means every pair was tested. false means the run stopped early and only the
            // pairs tested before the cancel received targets.
            return !cancel;
        }

        // データベースのエンティティから安定な配線の自動隠線設定
        protected bool SetupAutoWiringHiddenLine(bool showProgress, bool enabledCancel, Databases.DbEntities entities)
        {
            // Builds the list from a given entity collection rather than the whole database, then
            // passes it to the list overload.
            List<AutoWiringHiddenLineRangeInfo> infos = new List<AutoWiringHiddenLineRangeInfo>();
            foreach (ValleLia.Databases.DbEntity dbEntity in entities.Values)
            {
                // Only wires are collected here; fixtures are never added, whatever the luminaire
                // setting.
                if (dbEntity is ElectricWire wire)
                {// 配線
                    var info = wire.CreateAutoWiringHiddenLineRangeInfo();
                    if (info != null)
                    {
                        infos.Add(info);
                    }
                }
            }

            return this.SetupAutoWiringHiddenLine(showProgress, enabledCancel, infos);
        }

        // 安定な配線の自動隠線設定
        protected bool SetupAutoWiringHiddenLine(bool showProgress, bool enabledCancel)
        {
            // Builds the list from every entity in the database regardless of its status, so all
            // pairs are tested from scratch.
            List<AutoWiringHiddenLineRangeInfo> infos = new List<AutoWiringHiddenLineRangeInfo>();
            foreach (ValleLia.Databases.DbEntity entity in this.database.Entities)
            {
                if (entity is ElectricWire wire)
                {// 配線
                    var info = wire.CreateAutoWiringHiddenLineRangeInfo();
                    if (info != null)
                    {
                        infos.Add(info);
                    }
                }

                // 照明を非線として使用するか
                if (this.database.WiringHiddenLineSetting.UseLuminaire)
                {
                    // Fixtures are included under the same setting and the same exact "Luminaire"
                    // key as in UpdateAutoWiringHiddenLine.
                    if (entity is FacilityEntity facilityEntity)
                    {
                        string key = "Luminaire";
                        if (facilityEntity.AggregateGroupKey == key)
                        {// 集約キーは Luminaire
                            var info = facilityEntity.CreateAutoWiringHiddenLineRangeInfo();
                            if (info != null)
                            {
                                infos.Add(info);
                            }
                        }
                    }
                }
            }

            // Returns the list overload's result: true when no cancel occurred.
            return this.SetupAutoWiringHiddenLine(showProgress, enabledCancel, infos);
        }
        #endregion 自動隠線
    }
}
