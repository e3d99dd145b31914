/*
 * HiddenEntity collects HiddenEntityItem objects through Add, and Setup turns them into merged
 * per-entity mesh sets and a bounding Range. It works in one of two ways. If FinishedHiddenLine is
 * set, it only merges the meshes. Otherwise it also builds and trims hidden lines inside the
 * entity. After Setup, HiddenLineProcess and CrossLineProcess run against other entities. They cut
 * this entity's lines with the other entity's meshes and record that entity whenever something
 * changed. ResetUpdate then stamps this entity's ExternalID and ID pair into each recorded
 * entity's TargetIDs. HiddenEntities and HiddenEntitiesDictionary are plain uint-keyed
 * dictionaries that group entities.
 */
namespace ValleLia.Drawing
{
    using System;
    using System.Collections.Generic;

    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// Holds one entity's lines plus five mesh sets: plain, insulation, gap, gap-insulation and
    /// cross-line. Items are consumed by Setup, so Add must come before Setup.
    /// </summary>
    public class HiddenEntity
    {
        /// <summary>
        /// HiddenEntity ステータスの定数

        /// </summary>
        public enum Status
        {
            Created,    // 作成時（HiddenSourceの状態）
            Backuped,   // Forgetされた時点
            Restored    // Restoreされた時点
        }

        /// <summary>
        /// Pending items. Setup clears this list, so it only holds data between Add calls and the
        /// next Setup.
        /// </summary>
        private List<HiddenEntityItem> items;
        private HiddenLines hiddenLines;
        private HideMeshes hideMeshes;
        /// <summary>
        /// Receives the HideMeshes of items whose Insulation flag is true. Non-insulation items go
        /// to hideMeshes instead.
        /// </summary>
        private HideMeshes hideInsulationMeshes;
        private HideMeshes gapHideMeshes; // 抜けや切れを補完するGap（Gapが０よりも大きい時）
        /// <summary>
        /// Gets an insulation item's GapHideMeshes, or its HideMeshes when the item has no gap
        /// meshes. A non-empty HideMeshes therefore always contributes to a gap set too.
        /// </summary>
        private HideMeshes gapHideInsulationMeshes;
        /// <summary>
        /// Cross-line meshes from every item, regardless of insulation. CrossLineProcess intersects
        /// them with another entity's set.
        /// </summary>
        private HideMeshes crossLineMeshes;
        /// <summary>
        /// Filled by other entities' ResetUpdate with their (ExternalID, ID) pair, marking that
        /// they were changed by this entity.
        /// </summary>
        private UInt32PairList targetIDs;

        /// <summary>
        /// Entities whose meshes or cross lines changed this entity's lines since the last
        /// ResetUpdate. One entity can be added more than once, for example once for its plain
        /// meshes and once for its insulation meshes in a single HiddenLineProcess call.
        /// </summary>
        private List<HiddenEntity> updateHiddenEntity;

        public uint ExternalID;
        public uint ID;

        public HiddenEntity()
        {
            this.items = new List<HiddenEntityItem>();
            this.hiddenLines = new HiddenLines();
            this.hideMeshes = new HideMeshes();
            this.hideInsulationMeshes = new HideMeshes();
            this.gapHideMeshes = new HideMeshes();
            this.gapHideInsulationMeshes = new HideMeshes();
            this.crossLineMeshes = new HideMeshes();
            this.targetIDs = new UInt32PairList();
            this.updateHiddenEntity = new List<HiddenEntity>();
        }
        /// <summary>
        /// When true, Setup only merges item meshes. Item HiddenLines are then not copied into this
        /// entity and no in-entity cross lines are built.
        /// </summary>
        public bool FinishedHiddenLine;
        public float Gap;
        public bool EnabledSimpleMode;
        /// <summary>
        /// When true, ProcessInEntity skips building cross lines between this entity's items.
        /// </summary>
        public bool NotCrossLineInEntity;
        /// <summary>
        /// Set by Setup to true only when the lines or at least one of the five mesh sets are
        /// non-empty. Range is meaningful only then.
        /// </summary>
        public bool SetupSuccess;
        public RangeF2D Range;
        public HiddenEntity.Status AutoHiddenLineStatus;

        public HiddenLines HiddenLines
        {
            get
            {
                return this.hiddenLines;
            }
        }
        public HideMeshes HideMeshes
        {
            get
            {
                return this.hideMeshes;
            }
        }
        public HideMeshes HideInsulationMeshes
        {
            get
            {
                return this.hideInsulationMeshes;
            }
        }
        public HideMeshes GapHideMeshes
        {
            get
            {
                return this.gapHideMeshes;
            }
        }
        public HideMeshes GapHideInsulationMeshes
        {
            get
            {
                return this.gapHideInsulationMeshes;
            }
        }
        public HideMeshes CrossLineMeshes
        {
            get
            {
                return this.crossLineMeshes;
            }
        }
        public UInt32PairList TargetIDs
        {
            get
            {
                return this.targetIDs;
            }
        }

        /// <summary>
        /// True while changes recorded by HiddenLineProcess or CrossLineProcess have not yet been
        /// passed on by ResetUpdate.
        /// </summary>
        public bool Update
        {
            get
            {
                bool result = (this.updateHiddenEntity.Count > 0) ? true : false;

                // GC.KeepAlive keeps this instance reachable until this point. The same call ends
                // most methods here.
                GC.KeepAlive(this);
                return result;
            }
        }

        // MEMO:ADD
        public void Add(HiddenEntityItem item)
        {
            this.items.Add(item);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Itemをメッシュ化及び、非表示設定してリストから削除する
        /// </summary>
        public void Setup()
        {
            // ============================================
            // Item毎の処理
            // ============================================
            RangeF2D range;

            // A finished entity only needs its item meshes merged. Otherwise ProcessInEntity also
            // merges the meshes, so both branches leave the mesh sets filled.
            if (this.FinishedHiddenLine == true)
            {
                foreach (HiddenEntityItem item in this.items)
                {
                    if (item.Insulation == true)
                    {
                        if (item.HideMeshes.Empty == false)
                        {
                            this.hideInsulationMeshes.Add(item.HideMeshes);
                        }
                        if (item.GapHideMeshes.Empty == false)
                        {
                            // Prefer the item's dedicated gap meshes. If it has none, its normal
                            // hide meshes serve as the gap meshes.
                            this.gapHideInsulationMeshes.Add(item.GapHideMeshes);
                        }
                        else if (item.HideMeshes.Empty == false)
                        {
                            this.gapHideInsulationMeshes.Add(item.HideMeshes);
                        }
                    }
                    else
                    {
                        if (item.HideMeshes.Empty == false)
                        {
                            this.hideMeshes.Add(item.HideMeshes);
                        }
                        if (item.GapHideMeshes.Empty == false)
                        {
                            this.gapHideMeshes.Add(item.GapHideMeshes);
                        }
                        else if (item.HideMeshes.Empty == false)
                        {
                            this.gapHideMeshes.Add(item.HideMeshes);
                        }
                    }
                    if (item.CrossLineMeshes.Empty == false)
                    {
                        this.crossLineMeshes.Add(item.CrossLineMeshes);
                    }
                }
            }
            else
            {
                this.ProcessInEntity();
            }
            // Items are consumed here. A later Setup without new Add calls merges nothing new but
            // still recomputes Range from the accumulated sets.
            this.items.Clear();


            // From here SetupSuccess doubles as "Range already initialised". The first non-empty
            // source assigns Range and later ones widen it with Include. Example: lines empty,
            // hideMeshes and crossLineMeshes non-empty gives Range = hideMeshes range, then grown
            // to include the cross-line range.
            this.SetupSuccess = false;

            // ============================================
            // 総範囲を求める
            // ============================================
            if (this.hiddenLines.Empty == false)
            {
                range = this.hiddenLines.TotalRange.GetRange2D();
                this.Range = range;
                this.SetupSuccess = true;
            }
            if (this.hideMeshes.Empty == false)
            {
                if (!SetupSuccess)
                {
                    range = this.hideMeshes.Range.GetRange2D();
                    this.Range = range;
                }
                else
                {
                    range = this.hideMeshes.Range.GetRange2D();
                    this.Range.Include(range);
                }
                this.SetupSuccess = true;
            }
            if (this.hideInsulationMeshes.Empty == false)
            {
                if (!SetupSuccess)
                {
                    range = this.hideInsulationMeshes.Range.GetRange2D();
                    this.Range = range;
                }
                else
                {
                    range = this.hideInsulationMeshes.Range.GetRange2D();
                    this.Range.Include(range);
                }
                this.SetupSuccess = true;
            }
            if (this.gapHideMeshes.Empty == false)
            {
                if (!SetupSuccess)
                {
                    range = this.gapHideMeshes.Range.GetRange2D();
                    this.Range = range;
                }
                else
                {
                    range = this.gapHideMeshes.Range.GetRange2D();
                    this.Range.Include(range);
                }
                this.SetupSuccess = true;
            }
            if (this.gapHideInsulationMeshes.Empty == false)
            {
                if (!SetupSuccess)
                {
                    range = this.gapHideInsulationMeshes.Range.GetRange2D();
                    this.Range = range;
                }
                else
                {
                    range = this.gapHideInsulationMeshes.Range.GetRange2D();
                    this.Range.Include(range);
                }
                this.SetupSuccess = true;
            }
            if (this.crossLineMeshes.Empty == false)
            {
                if (!SetupSuccess)
                {
                    range = this.crossLineMeshes.Range.GetRange2D();
                    this.Range = range;
                }
                else
                {
                    range = this.crossLineMeshes.Range.GetRange2D();
                    this.Range.Include(range);
                }
                this.SetupSuccess = true;
            }
        }

        // MEMO:ADD
        public void ResetUpdate()
        {
            // Tells each entity that changed this one's lines about the change by adding this
            // entity's ExternalID and ID pair to its TargetIDs. A duplicate entry in the list adds
            // the pair once per occurrence.
            foreach (var hiddenEntity in this.updateHiddenEntity)
            {
                hiddenEntity.targetIDs.Add(this.ExternalID, this.ID);
            }

            this.updateHiddenEntity.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shifts the cached Range by hand rather than recomputing it, then moves every mesh set
        /// and the lines by the same vector. Range stays consistent only if all of them move
        /// together.
        /// </summary>
        public void Move(PointF vector)
        {
            float vectorX = vector.X;
            this.Range.Max.X += vectorX;
            float vectorY = vector.Y;
            this.Range.Max.Y += vectorY;

            this.Range.Min.X += vectorX;
            this.Range.Min.Y += vectorY;

            // MEMO:UPDATE

            // ============================================
            // Meshを全て移動済みフラグリセット
            // ============================================
            this.hideMeshes.ResetMeshMoved();
            // All five sets are reset before any of them moves. An item's HideMeshes can sit in
            // both the plain and the gap set, so clearing flags between moves could undo the state
            // left by an earlier Move.
            this.hideInsulationMeshes.ResetMeshMoved();
            this.gapHideMeshes.ResetMeshMoved();
            this.gapHideInsulationMeshes.ResetMeshMoved();
            this.crossLineMeshes.ResetMeshMoved();

            this.hideMeshes.Move(vector);
            this.hideInsulationMeshes.Move(vector);
            this.gapHideMeshes.Move(vector);
            this.gapHideInsulationMeshes.Move(vector);
            this.crossLineMeshes.Move(vector);

            this.hiddenLines.Move(vector);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cuts this entity's lines with another entity's meshes. With gap true it uses the other's
        /// gap sets; otherwise it uses the plain sets. The insulation sets are tried as well only
        /// when insulation is true. It does nothing if this entity has no lines. The other entity
        /// is recorded each time HideLine reports a change.
        /// </summary>
        public void HiddenLineProcess(HiddenEntity hiddenEntity, bool gap, bool insulation, bool includeRouteCenterLine, short hidePenPattern, bool onlyIn2D)
        {
            if (this.hiddenLines.Empty == true)
            {
                GC.KeepAlive(this);
                return;
            }

            HideMeshes hideMeshes;
            HideMeshes hideInsulationMeshes;
            HideMeshes gapHideMeshes;
            HideMeshes gapHideInsulationMeshes;

            if (gap == true)
            {
                if (hiddenEntity.gapHideMeshes.Empty == false)
                {
                    gapHideMeshes = hiddenEntity.gapHideMeshes;
                    // MEMO:UPDATE
                    if (this.hiddenLines.HideLine(gapHideMeshes, includeRouteCenterLine, hidePenPattern, onlyIn2D))
                    {
                        this.updateHiddenEntity.Add(hiddenEntity);
                    }
                }
                if (insulation == true)
                {
                    if (hiddenEntity.gapHideInsulationMeshes.Empty == false)
                    {
                        gapHideInsulationMeshes = hiddenEntity.gapHideInsulationMeshes;
                        // MEMO:UPDATE
                        if (this.hiddenLines.HideLine(gapHideInsulationMeshes, includeRouteCenterLine, hidePenPattern, onlyIn2D))
                        {
                            this.updateHiddenEntity.Add(hiddenEntity);
                        }
                    }
                }
            }
            else
            {
                if (hiddenEntity.hideMeshes.Empty == false)
                {
                    hideMeshes = hiddenEntity.hideMeshes;
                    // MEMO:UPDATE
                    if (this.hiddenLines.HideLine(hideMeshes, includeRouteCenterLine, hidePenPattern, onlyIn2D))
                    {
                        this.updateHiddenEntity.Add(hiddenEntity);
                    }
                }
                if (insulation == true)
                {
                    if (hiddenEntity.hideInsulationMeshes.Empty == false)
                    {
                        hideInsulationMeshes = hiddenEntity.hideInsulationMeshes;
                        // MEMO:UPDATE
                        if (this.hiddenLines.HideLine(hideInsulationMeshes, includeRouteCenterLine, hidePenPattern, onlyIn2D))
                        {
                            this.updateHiddenEntity.Add(hiddenEntity);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Builds lines where this entity's cross-line meshes meet another entity's, but only when
        /// this entity has lines and both cross-line sets are non-empty. An empty or null result
        /// adds nothing and records no update.
        /// </summary>
        public void CrossLineProcess(HiddenEntity hiddenEntity)
        {
            if (this.hiddenLines.Empty == false)
            {
                if (this.crossLineMeshes.Empty == false)
                {
                    if (hiddenEntity.crossLineMeshes.Empty == false)
                    {
                        HiddenLine hiddenLine;
                        HideMeshes target = hiddenEntity.crossLineMeshes;
                        JointLine jointLine = this.crossLineMeshes.CreateCrossLines(target);
                        if (jointLine != null)
                        {
                            if (jointLine.Items.Count > 0)
                            {
                                hiddenLine = new HiddenLine();
                                hiddenLine.CrossLineProcess = true;
                                // The new line copies pen colour, width and pattern from this
                                // entity's first existing hidden line, so it is drawn like the
                                // entity's own lines.
                                hiddenLine.PenColor = this.hiddenLines.Items[0].PenColor;
                                hiddenLine.PenWidth = this.hiddenLines.Items[0].PenWidth;
                                hiddenLine.PenPattern = this.hiddenLines.Items[0].PenPattern;
                                hiddenLine.AddPolyline(jointLine.Items);
                                // The range is recomputed after the polyline is added and before
                                // hiding, so HideLine works on the full extent of the new line.
                                hiddenLine.UpdateRange();

                                // The crossing line is then cut by both entities' cross-line
                                // meshes before it is stored.
                                hiddenLine.HideLine(this.crossLineMeshes, -1, false);
                                hiddenLine.HideLine(hiddenEntity.crossLineMeshes, -1, false);

                                this.hiddenLines.Add(hiddenLine);

                                this.updateHiddenEntity.Add(hiddenEntity);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs when lines are not finished. It builds cross lines between pairs of items and cuts
        /// each item's lines by the other items' in-entity meshes. It then merges the item meshes
        /// the same way as the finished branch of Setup. Finally it adds the trimmed cross lines.
        /// </summary>
        private void ProcessInEntity()
        {
            HiddenEntityItem item;
            HiddenLine hiddenLine;
            List<HideMeshes> items = new List<HideMeshes>();

            // Hideを集める処理
            {
                // Collects the non-empty in-entity hide meshes of all items first, so each item
                // can later be cut by every other item's meshes.
                foreach (HiddenEntityItem item2 in this.items)
                {
                    if (item2.HideMeshesInEntity.Empty == false)
                    {
                        items.Add(item2.HideMeshesInEntity);
                    }
                }
            }

            HiddenLines hiddenLines = new HiddenLines();

            for (int i = 0; i < this.items.Count; i++)
            {
                hiddenLine = null;

                item = this.items[i];

                // CrossLineMeshesInItem（CrossLineMeshesInItemはEntity内のItemに合わせて作成する）
                if (this.NotCrossLineInEntity == false && item.CrossLineMeshesInEntity.Empty == false)
                {
                    // Starting j at i + 1 handles each item pair once. Example: three items give
                    // the pairs (0,1), (0,2) and (1,2).
                    for (int j = i + 1; j < this.items.Count; j++)
                    {
                        if (this.items[j].CrossLineMeshesInEntity.Empty == false)
                        {
                            var newEntities = this.items;
                            JointLine jointLine = item.CrossLineMeshesInEntity.CreateCrossLines(newEntities[j].CrossLineMeshesInEntity);
                            if (jointLine != null)
                            {
                                if (jointLine.Items.Count > 0)
                                {
                                    // One HiddenLine per item i holds all its crossings with later
                                    // items. It takes item i's cross-line pen settings.
                                    if (hiddenLine == null)
                                    {
                                        hiddenLine = new HiddenLine();
                                        hiddenLine.PenColor = item.CrossLinePenColor;
                                        hiddenLine.PenWidth = item.CrossLinePenWidth;
                                        hiddenLine.PenPattern = item.CrossLinePenPattern;
                                    }
                                    hiddenLine.AddPolyline(jointLine.Items);
                                }
                            }
                        }
                    }
                }

                // HiddenLine編集
                if (item.HiddenLineInEntity == true && item.HiddenLines.Empty == false)
                {
                    // Item単位
                    if (item.HiddenLineInItem == true)
                    {
                        // HiddenLineInItem also lets an item's own in-entity meshes hide its own
                        // lines.
                        item.HiddenLines.HideLine(item.HideMeshesInEntity, true, -1, false);
                    }

                    // Entity単位
                    foreach (HideMeshes hideMeshes in items)
                    {
                        // The check compares references, so only the item's own mesh instance is
                        // skipped. Every other item's meshes hide its lines.
                        if ((object)hideMeshes != (object)item.HideMeshesInEntity)
                        {
                            item.HiddenLines.HideLine(hideMeshes, true, -1, false);
                        }
                    }
                    item.HiddenLines.RemoveHiddenVertex();
                }

                //  addPolyline後でないと切断位置が正しくない
                this.hiddenLines.Add(item.HiddenLines);

                // HideMeshes集計
                if (item.Insulation == true)
                {
                    if (item.HideMeshes.Empty == false)
                    {
                        this.hideInsulationMeshes.Add(item.HideMeshes);
                    }
                    if (item.GapHideMeshes.Empty == false)
                    {
                        this.gapHideInsulationMeshes.Add(item.GapHideMeshes);
                    }
                    else if (item.HideMeshes.Empty == false)
                    {
                        this.gapHideInsulationMeshes.Add(item.HideMeshes);
                    }
                }
                else
                {
                    if (item.HideMeshes.Empty == false)
                    {
                        this.hideMeshes.Add(item.HideMeshes);
                    }
                    if (item.GapHideMeshes.Empty == false)
                    {
                        this.gapHideMeshes.Add(item.GapHideMeshes);
                    }
                    else if (item.HideMeshes.Empty == false)
                    {
                        this.gapHideMeshes.Add(item.HideMeshes);
                    }
                }
                if (item.CrossLineMeshes.Empty == false)
                {
                    this.crossLineMeshes.Add(item.CrossLineMeshes);
                }

                if (hiddenLine != null)
                {
                    hiddenLines.Add(hiddenLine);
                }
            }

            // The collected cross lines are cut by every item's in-entity meshes, including those
            // of the two items that produced them. Hidden vertices are then removed before the
            // lines are added to this entity.
            if (hiddenLines.Empty == false)
            {
                foreach (HiddenEntityItem item3 in this.items)
                {
                    hiddenLines.HideLine(item3.HideMeshesInEntity, true, -1, false);
                }
                hiddenLines.RemoveHiddenVertex();

                this.hiddenLines.Add(hiddenLines);
            }

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Entities keyed by uint. DefaultMember marks the dictionary indexer Item as the default
    /// member.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class HiddenEntities : Dictionary<uint, HiddenEntity>
    {
    }

    /// <summary>
    /// A second level of grouping: each uint key maps to its own HiddenEntities dictionary.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class HiddenEntitiesDictionary : Dictionary<uint, HiddenEntities>
    {
    }
}
