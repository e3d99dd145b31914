/*
 * Groups facility entities of a drawing into named systematics, keyed by systematic name, and
 * keeps them in one dictionary whose enumeration order is the display order set by Sort and read
 * back by GetOrder. The bulk Add first trims extra bend-route pipes with RemoveBendRoute. It then
 * sorts the remaining entities into numberable routes, unit entities and, in spiral-duct mode,
 * flexible ducts. Routes are registered before units so that unit-chart mode can match units to
 * joints the routes already use, and every systematic is sorted once at the end. The spiral flag
 * fixed at construction decides whether new entries are SystematicForSpiralDuct or Systematic.
 * Static helpers decide which entities can be numbered and stamp or clear fabrication data on a
 * whole bend route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
    public class Systematics
    {
        /// <summary>
        /// Keyed by systematic name, and each value's Name is set to its key when Add,
        /// AddSpiralDuctJoint or Rename creates or moves it. Sort replaces this field with a
        /// rebuilt dictionary.
        /// </summary>
        private Dictionary<string,Systematic> systematics;
        /// <summary>
        /// Set only in the constructor and copied by Clone. Most paths that create a systematic
        /// check it to choose the spiral-duct subtype.
        /// </summary>
        private bool isSpiralDuct;
        public Systematics(bool isSpiral)
        {
            this.systematics = new Dictionary<string, Systematic>();
            this.isSpiralDuct = isSpiral;
        }
        /// <summary>
        /// Returns the live dictionary, not a copy, so edits made through it skip the
        /// empty-systematic cleanup done by Remove. A reference taken before Sort keeps pointing at
        /// the old dictionary.
        /// </summary>
        public Dictionary<string, Systematic> SystematicsDic
        {
            get
            {
                return this.systematics;
            }
        }
        /// <summary>
        /// Returns null when no systematic has the name. Otherwise num is narrowed to short; in the
        /// default unchecked context, 70000 arrives as 4464. The lookup by number is done by the
        /// Systematic indexer.
        /// </summary>
        [IndexerName("Pipe")]
        public SystematicPipe this[string name, int num]
        {
            get
            {
                if (!this.systematics.ContainsKey(name)) { return null; }
                return this.systematics[name][(short)num];
            }
        }
        /// <summary>
        /// Copies the keys in dictionary order, which after Sort is the display order. Returns an
        /// empty list, never null, when there are no systematics.
        /// </summary>
        public List<string> SystematicNames
        {
            get
            {
                List<string> names = new List<string>();
                if (this.systematics != null && this.systematics.Count > 0)
                {
                    foreach (string name in this.systematics.Keys)
                    {
                        names.Add(name);
                    }
                }
                return names;
            }
        }
        public bool IsSpiralDuct
        {
            get { return this.isSpiralDuct; }
        }
        /// <summary>
        /// Returns true whenever the entity passes the type filter, even if it has no systematic
        /// name and so is not stored. Returns false only for null, unit-chart or duct-unit
        /// entities. The systematic is created on first use and re-sorted after every single add,
        /// whereas the bulk Add sorts once at the end.
        /// </summary>
        public bool Add(FacilityEntity fent, bool overlap)
        {
            if (fent != null && !fent.IsUnitChart() && !fent.FablicateDuctUnit)
            {
                if (!string.IsNullOrEmpty(fent.SystematicName))
                {
                    Systematic systematic;
                    if (this.systematics.ContainsKey(fent.SystematicName))
                    {
                        systematic = this.systematics[fent.SystematicName];
                    }
                    else
                    {
                        if (this.isSpiralDuct)
                        {
                            systematic = new SystematicForSpiralDuct();
                        }
                        else
                        {
                            systematic = new Systematic();
                        }
                        systematic.Name = fent.SystematicName;
                        this.systematics[fent.SystematicName] = systematic;
                    }
                    systematic.Add(fent, overlap);
                    systematic.Sort();
                }
                return true;
            }
            return false;
        }

        public void Add(DbEntities ents, bool unitChartMode)
        {
            if (ents == null || ents.Count == 0) return;
            // Holds entities that cannot be numbered and are not routes. They are registered as
            // joints in a second pass, after all routes.
            DbEntities unitEnts = new DbEntities();
            // Maps an entity ID to the near-zero-length routes found hanging off it. The unit pass
            // looks up each unit entity's own ID here so those routes are passed along with the
            // joint.
            Dictionary<uint, List<FacilityEntity>> branchDic = new Dictionary<uint, List<FacilityEntity>>();
            // Holds spiral-duct flexible ducts, which are registered in a third pass together with
            // their whole bend route.
            DbEntities flexEnts = new DbEntities();
            // Keeps the full input before RemoveBendRoute trims ents, because SetFlexibleDuctData
            // in spiral-duct mode receives this untrimmed set.
            DbEntities allEnts = new DbEntities();
            allEnts.Add(ents);
            // Leaves each multi-pipe bend route with at most one pipe to number. It removes
            // entries from the same DbEntities object the caller passed in, so the caller's
            // collection shrinks too.
            RemoveBendRoute(ref ents);
            foreach (DbEntity entity in ents.Values)
            {
                FacilityEntity fent = entity as FacilityEntity;
                // Unit-chart and duct-unit entities are never collected. In spiral-duct mode only
                // entities flagged FablicateSpiralDuctUnit go on, and electric entities, plain
                // pipes and the exact Facility.Duct.Duct type are dropped. Otherwise electric
                // entities and any duct are dropped.
                if (fent != null && !fent.IsUnitChart() && !fent.FablicateDuctUnit)
                {
                    // 螺旋ダクトの場合
                    if(this.isSpiralDuct)
                    {
                        // 電気配管とダクトを除外
                        if(fent.IsElectric() || fent.IsPipe() || fent.EntityType == "Facility.Duct.Duct" || !fent.FablicateSpiralDuctUnit)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // 電気配管と空調ダクトを除外
                        if (fent.IsElectric() || fent.IsDuct())
                        {
                            continue;
                        }
                    }

                    // Computed once and reused: it picks the bucket below and, for routes, decides
                    // whether the entity is added to a systematic at all.
                    bool canNumbering = CanNumberingRoute(fent);

                    // A non-numberable route falls through to the last branch. There only the
                    // branch bookkeeping runs, and nothing is added to a systematic.
                    if (!canNumbering && !fent.IsRoute())
                    {
                        unitEnts.Add((DbEntity)fent);
                    }
                    else if (this.isSpiralDuct && fent.IsFlexibleDuct())
                    {
                        flexEnts.Add((DbEntity)fent);
                    }
                    else
                    {
                        // 分岐があった場合
                        if (fent.IsRoute() && fent.ChainedItems[1] != null && fent.ChainedItems[2] != null && fent.ChainedItems[1].Point.IsNear(fent.ChainedItems[2].Point) && (!fent.ChainedItems[1].ConnectEnd && !fent.ChainedItems[2].ConnectEnd))
                        {
                            // 距離がほぼ0 かつ チップ同士で接続していない。
                            // 1D2Dモードだとそもそも距離がほぼ0のエンティティが作成されないので、
                            // この処理が入るのはレガシーモードのみ

                            ContainerNode cn = fent.GetContainerNode();
                            // Only routes with a container node whose parent has a nonzero ID are
                            // recorded as branches.
                            if (cn != null)
                            {
                                if (cn.Parent != null && cn.Parent.ID != 0)
                                {
                                    // When the parent moves as a chip and has a first branch with
                                    // a nonzero ID, the route is filed under that branch's ID;
                                    // otherwise it goes under the parent's ID. One key can collect
                                    // several routes, and each of them is paired with the same
                                    // unit entity later.
                                    if (cn.Parent.Movement.IsChip() && cn.BranchCount > 0 && cn.get_Branch(0) != null && cn.get_Branch(0).ID != 0)
                                    {
                                        if (branchDic.ContainsKey(cn.get_Branch(0).ID))
                                        {
                                            branchDic[cn.get_Branch(0).ID].Add(fent);
                                        }
                                        else
                                        {
                                            List<FacilityEntity> ents2 = new List<FacilityEntity>();
                                            ents2.Add(fent);
                                            branchDic[cn.get_Branch(0).ID] = ents2;
                                        }
                                    }
                                    else
                                    {
                                        if (branchDic.ContainsKey(cn.Parent.ID))
                                        {
                                            branchDic[cn.Parent.ID].Add(fent);
                                        }
                                        else
                                        {
                                            List<FacilityEntity> ents2 = new List<FacilityEntity>();
                                            ents2.Add(fent);
                                            branchDic[cn.Parent.ID] = ents2;
                                        }
                                    }
                                }
                            }

                            // The bend tolerance is 0.001 on BendLengthRealLines. A numberable
                            // entity that is not a Pipe is never skipped here. A skipped pipe
                            // keeps the branch entry already recorded above.
                            if (canNumbering)
                            {
                                Pipe pipe = fent as Pipe;
                                if (pipe != null &&
                                    (pipe.ChainedItems[1].InsertTypeName != "オス" ||
                                    pipe.ChainedItems[2].InsertTypeName != "オス") &&
                                    pipe.BendLengthRealLines <= 0.001)
                                {
                                        // 曲がりのない、オス同士でない短管を除外
                                        continue;
                                }
                            }

                        }

                        // Routes are added with overlap false and are not sorted here; sorting
                        // happens once after all passes.
                        if (canNumbering)
                        {
                            // 系統名で系統データを取得
                            if (!string.IsNullOrEmpty(fent.SystematicName))
                            {
                                Systematic systematic = null;
                                if (this.systematics.ContainsKey(fent.SystematicName))
                                {
                                    systematic = this.systematics[fent.SystematicName];
                                }
                                if (systematic == null)
                                {
                                    if (this.isSpiralDuct)
                                    {
                                        systematic = new SystematicForSpiralDuct();
                                    }
                                    else
                                    {
                                        systematic = new Systematic();
                                    }
                                    systematic.Name = fent.SystematicName;
                                    this.systematics[fent.SystematicName] = systematic;
                                }
                                systematic.Add(fent, false);
                            }
                        }
                    }
                }
            }

            // ユニットチャートモードの場合、系統ごとに使用されている継手のIDを取得する。
            Dictionary<string, Dictionary<uint, bool>> systematicsDictionaryForTunitChart = new Dictionary<string, Dictionary<uint, bool>>();
            // The snapshot is taken after routes are registered but before units. It therefore
            // lists only joints already used by route content, and units added below do not feed
            // back into it.
            if (unitChartMode)
            {
                foreach (Systematic systematic in this.systematics.Values)
                {
                    systematicsDictionaryForTunitChart[systematic.Name] = systematic.GetAllUsedJointsID();


                }
            }

            // *************************
            // *** 単管を登録します ***
            // *************************
            foreach (DbEntity entity in unitEnts.Values)
            {
                FacilityEntity fent = (FacilityEntity)entity;

                // A unit that has its own systematic name is registered there once for each branch
                // route recorded under its ID, or once with no partner route.
                if (!string.IsNullOrEmpty(fent.SystematicName))
                {
                    Systematic systematic = null;
                    if (this.systematics.ContainsKey(fent.SystematicName))
                    {
                        systematic = this.systematics[fent.SystematicName];
                    }
                    if (systematic == null)
                    {
                        if (this.isSpiralDuct)
                        {
                            systematic = new SystematicForSpiralDuct();
                        }
                        else
                        {
                            systematic = new Systematic();
                        }
                        systematic.Name = fent.SystematicName;
                        this.systematics[fent.SystematicName] = systematic;
                    }

                    if (branchDic.ContainsKey(entity.ID))
                    {
                        foreach (FacilityEntity ent in branchDic[entity.ID])
                        {
                            systematic.AddJoint(fent,ent);
                        }
                    }
                    else
                    {
                        systematic.AddJoint(fent,(FacilityEntity)null);
                    }
                }
                else if (unitChartMode)
                {
                    // In unit-chart mode, a unit with no systematic name is attached to every
                    // systematic whose snapshot lists its ID, so one shared joint can appear in
                    // several systematics. Outside unit-chart mode such a unit is dropped.
                    foreach(string sname in systematicsDictionaryForTunitChart.Keys)
                    {
                        Dictionary<uint, bool> ids = systematicsDictionaryForTunitChart[sname];
                        if(ids != null)
                        {
                            if (ids.ContainsKey(entity.ID))
                            {
                                if (branchDic.ContainsKey(entity.ID))
                                {
                                    foreach (FacilityEntity ent in branchDic[entity.ID])
                                    {
                                        systematics[sname].AddJoint(fent, ent);
                                    }
                                }
                                else
                                {
                                    systematics[sname].AddJoint(fent);
                                }
                            }
                        }
                    }
                }
            }

            // *****************************
            // *** フレキ螺旋管系統を登録します
            // *****************************
            foreach (DbEntity entity in flexEnts.Values)
            {
                SystematicForSpiralDuct systematic;
                FacilityEntity fent = (FacilityEntity)entity;
                // A flexible duct is added as its whole bend route, once for each branch route
                // recorded under its ID; unnamed ones are skipped.
                if (!string.IsNullOrEmpty(fent.SystematicName))
                {
                    if (this.systematics.ContainsKey(fent.SystematicName))
                    {
                        systematic = this.systematics[fent.SystematicName] as SystematicForSpiralDuct;
                    }
                    else
                    {
                        systematic = new SystematicForSpiralDuct();
                        systematic.Name = fent.SystematicName;
                        this.systematics[fent.SystematicName] = systematic;
                    }
                    if (branchDic.ContainsKey(entity.ID))
                    {
                        foreach (FacilityEntity ent in branchDic[entity.ID])
                        {
                            systematic.AddFlexibleDuct(fent.GetBendRouteEntities(), ent);
                        }
                    }
                    else
                    {
                        systematic.AddFlexibleDuct(fent.GetBendRouteEntities());
                    }
                }
            }

            // Runs after all three passes so each spiral systematic sees the full input, the unit
            // set and the flexible set.
            if (this.isSpiralDuct)
            {
                foreach (Systematic systematic in this.systematics.Values)
                {
                    ((SystematicForSpiralDuct)systematic).SetFlexibleDuctData(allEnts, unitEnts, flexEnts);
                }
            }

            // 系統をソートする。
            foreach (Systematic systematic in this.systematics.Values)
            {
                // Done once here rather than after each add, so the bulk path sorts each
                // systematic a single time.
                systematic.Sort();
            }
        }

        /// <summary>
        /// Same as the bulk Add with unit-chart matching off, so unit entities that have no
        /// systematic name are dropped.
        /// </summary>
        public void Add(DbEntities ents)
        {
            this.Add(ents, false);
        }
        /// <summary>
        /// Always stores a SystematicForSpiralDuct. If the name maps to a plain Systematic, the
        /// as-cast gives null and that entry is replaced by a new empty spiral systematic. The
        /// return value follows the same rule as Add(FacilityEntity, bool).
        /// </summary>
        public bool AddSpiralDuctJoint(FacilityEntity fent, FacilityEntity fentPipe, bool overlap)
        {
            if (fent != null && !fent.IsUnitChart() && !fent.FablicateDuctUnit)
            {
                if (!string.IsNullOrEmpty(fent.SystematicName))
                {
                    SystematicForSpiralDuct systematic = null;
                    if (this.systematics.ContainsKey(fent.SystematicName))
                    {
                        systematic = this.systematics[fent.SystematicName] as SystematicForSpiralDuct;
                    }
                    if (systematic == null)
                    {
                        systematic = new SystematicForSpiralDuct();
                        systematic.Name = fent.SystematicName;
                        this.systematics[fent.SystematicName] = systematic;
                    }
                    systematic.AddJoint(fent, fentPipe, overlap);
                    systematic.Sort();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the systematic reports the pipe as removed. A systematic left
        /// with no pipes is dropped from the dictionary, so later indexer lookups by its name
        /// return null.
        /// </summary>
        public bool Remove(string name, short number, uint id)
        {
            //渡ってきた系統名、管番号、配管IDでリストから削除する。
            Systematic systematic = null;
            if (this.systematics.TryGetValue(name, out systematic))
            {
                if (systematic.Remove(number, id))
                {
                    //Dictionaryオブジェクトの削除。
                    if (systematic.Pipes.Count == 0)
                    {
                        this.systematics.Remove(name);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same empty-systematic cleanup as the three-argument Remove, but without matching an ID
        /// or reporting success; an unknown name is ignored.
        /// </summary>
        public void Remove(string name, short number)
        {
            //渡ってきた系統名と管番号でリストから系統管をDeleteするのみ。
            Systematic systematic = null;
            if (this.systematics.TryGetValue(name, out systematic))
            {
                systematic.Remove(number);
                //Dictionaryオブジェクトの削除。
                if (systematic.Pipes.Count == 0)
                {
                    this.systematics.Remove(name);
                }
            }
        }

        /// <summary>
        /// Unlike the Remove overloads, this never drops the systematic even if it ends up empty.
        /// Clean later removes pipes whose Delete flag is set and any systematic left without
        /// pipes.
        /// </summary>
        public void Delete(string name, short number)
        {
            //渡ってきた系統名と管番号でリストから系統管をDeleteする。
            Systematic systematic = null;
            if (this.systematics.TryGetValue(name, out systematic))
            {
                systematic.Delete(number);
            }
        }

        /// <summary>
        /// The dictionary itself is new, so adding or removing names on one instance does not
        /// affect the other. Each entry holds the result of that systematic's own Clone.
        /// </summary>
        public Systematics Clone()
        {
            Systematics clone = new Systematics(this.isSpiralDuct);
            foreach (string name in this.systematics.Keys)
            {
                clone.systematics[name] = this.systematics[name].Clone();
            }
            return clone;
        }

        /// <summary>
        /// Flattens the pipes in dictionary order, then in each systematic's Pipes order. The list
        /// is new but holds the same SystematicPipe references.
        /// </summary>
        public List<SystematicPipe> GetAllPipes()
        {
            List<SystematicPipe> pipes = new List<SystematicPipe>();
            foreach (Systematic systematic in this.systematics.Values)
            {
                foreach (SystematicPipe pipe in systematic.Pipes)
                {
                    pipes.Add(pipe);
                }
            }
            return pipes;
        }

        public void Clean()
        {
            int j;
            List<string> deletes = new List<string>();
            foreach (string name in this.systematics.Keys)
            {
                j = 0;
                // The index steps back after RemoveAt so the item that slid into slot j is checked
                // next. For pipes [A deleted, B], A is removed at j=0, j goes to -1 and then 0,
                // and B is tested. A systematic with DeleteFlag set loses every pipe.
                while (j < this.systematics[name].Pipes.Count)
                {
                    if (this.systematics[name].DeleteFlag || this.systematics[name].Pipes[j].Delete)
                    {
                        this.systematics[name].Pipes.RemoveAt(j);
                        j--;
                    }
                    j = j + 1;
                }
                if (this.systematics[name].Pipes.Count == 0)
                {
                    deletes.Add(name);
                }
            }
            // Empty systematics are collected first and removed only after the key loop, so the
            // dictionary is not changed while its keys are enumerated.
            j = 0;
            while (j < deletes.Count)
            {
                this.systematics.Remove(deletes[j]);
                j = j + 1;
            }
        }
        public void Clear()
        {
            this.systematics.Clear();
        }

        /// <summary>
        /// For each pipe's bend route, the first pipe that CanNumberingRoute accepts is kept out of
        /// the list. The remaining IDs are removed only if at least two are left. For a
        /// three-entity route with one numberable pipe, two IDs remain and both are removed. For a
        /// two-entity route, one remains and nothing is removed. If no pipe is numberable, every ID
        /// stays, so a route of two or more is removed entirely.
        /// </summary>
        public static void RemoveBendRoute(ref DbEntities entities)
        {
            if (entities == null || entities.Count == 0) return;

            // 削除ルートIDのリスト
            List<uint> deleteIDs = new List<uint>();
            // Entities already marked by an earlier route are skipped, so each route is evaluated
            // from the first of its pipes that is seen.
            foreach (DbEntity entity in entities.Values)
            {
                // 削除ルートに入っている場合は除外
                if (deleteIDs.Contains(entity.ID)) continue;

                Pipe pipe = entity as Pipe;
                if (pipe != null)
                {
                    DbEntities ents = pipe.GetBendRouteEntities();

                    // 曲りルートのIDリストを作成
                    List<uint> iDs = new List<uint>();
                    foreach (DbEntity e in ents)
                    {
                        iDs.Add(e.ID);
                    }

                    // 短管を探す。
                    foreach (DbEntity e in ents)
                    {
                        Pipe p = e as Pipe;
                        if (p != null)
                        {
                            if (!CanNumberingRoute(p)) continue;

                            iDs.Remove(e.ID);
                            break;
                        }
                    }
                    if (iDs != null)
                    {
                        // 図面上の直管が2本以上あったら削除リストに追加
                        if (iDs.Count > 1) deleteIDs.AddRange(iDs);
                    }
                }
            }

            // 削除ルートのリストから削除。
            if (deleteIDs.Count > 0)
            {
                // Removals wait until the scan ends, so entities.Values is not changed mid-loop.
                // They act on the same collection object the caller passed.
                foreach (uint id in deleteIDs)
                {
                    entities.Remove(id);
                }
            }
        }
        /// <summary>
        /// For each bend route, keeps only the pipe with the greatest length and marks every other
        /// route pipe found in entities for removal. Length is the XY distance between the start
        /// and end points after the drawing surface's transform, or Pipe.Length when there is no
        /// surface. With lengths 100, 300 and 200: 100 is kept first, 300 beats it so 100 is
        /// marked, and 200 loses and is marked. On a tie the earlier pipe is kept.
        /// </summary>
        public static void RemoveBendRouteWithoutLongestPipe(ref DbEntities entities,IDrawingSurface drawingSurface)
        {
            if (entities == null || entities.Count == 0) return;

            // 削除ルートIDのリスト
            List<uint> deleteIDs = new List<uint>();
            foreach (DbEntity entity in entities.Values)
            {
                // 削除ルートに入っている場合は除外
                if (deleteIDs.Contains(entity.ID)) continue;

                Pipe pipe = entity as Pipe;
                if (pipe != null)
                {
                    List<uint> ids = pipe.GetBendRouteIDs();

                    // IDリストの順番に図面上に表示されていない。
                    uint maxLengthPipeID = 0;
                    // An ID of 0 in maxLengthPipeID means that no pipe has been kept yet for this
                    // route.
                    double maxLengthPipeLength = 0.0;
                    // Routes with a null list or a single ID are left untouched, and IDs not
                    // present in entities are skipped.
                    if (ids != null && ids.Count > 1)
                    {
                        for (int i = 0; i < ids.Count; i++)
                        {
                            Pipe p = entities.Find(ids[i]) as Pipe;
                            if (p != null)
                            {
                                double length;
                                if(drawingSurface != null)
                                {
                                    Matrix matrix = drawingSurface.TransformMatrix;
                                    Point ep = p.EndPoint * matrix;

                                    Matrix matrix1 = drawingSurface.TransformMatrix;
                                    Point sp = p.StartPoint * matrix1;

                                    length = sp.DistanceXY(ep);
                                }
                                else
                                {
                                    length = p.Length;
                                }

                                if (maxLengthPipeID == 0)
                                {
                                    maxLengthPipeID = ids[i];
                                    maxLengthPipeLength = length;
                                }
                                else
                                {
                                    // 図面上の最大長より直管が長いなら
                                    if (length > maxLengthPipeLength)
                                    {
                                        deleteIDs.Add(maxLengthPipeID);
                                        maxLengthPipeID = ids[i];
                                        maxLengthPipeLength = length;
                                    }
                                    else
                                    {
                                        deleteIDs.Add(ids[i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // 削除ルートのリストから削除。
            if (deleteIDs.Count > 0)
            {
                foreach (uint id in deleteIDs)
                {
                    entities.Remove(id);
                }
            }
        }

        /// <summary>
        /// Stamps systematic data onto an entity's fabrication set. The set is a non-flexible duct
        /// on its own, or otherwise its whole bend route. The set is then trimmed to its longest
        /// drawn pipe, and flexible pipes or ducts are flagged as the longest bend route. Returns
        /// null if the bend route lookup gives null, and an empty set for a null entity.
        /// </summary>
        public static DbEntities FabricateUpdateEntities(FacilityEntity fent, string SystematicName, short SystematicNumber, bool beforeJoint, bool nextJoint, IDrawingSurface drawingSurface, bool isSpiralDuct)
        {
            DbEntities ents = null;
            ents = new DbEntities();
            if (fent != null)
            {
                if (fent.IsDuct() && !fent.IsFlexibleDuct())
                {
                    ents.Add((DbEntity)fent);
                }
                else
                {
                    ents = fent.GetBendRouteEntities();
                }
            }
            if (ents == null) return null;

            foreach (DbEntity entity in ents.Values)
            {
                FacilityEntity fen = entity as FacilityEntity;
                if (fen != null)
                {
                    // Ordinary pipe bends are left unchanged, while flexible pipe and flexible
                    // duct bends are stamped like pipes. The joint number is reset to -1 before
                    // the branch below may set it.
                    if (!fen.IsPipeBend() || entity.EntityType == "Facility.PipeBend.FlexiblePipeBend" || entity.EntityType == "Facility.PipeBend.FlexibleDuctBend")
                    {
                        fen.SystematicName = SystematicName;
                        fen.SystematicJointNumber = -1;
                        // The test uses the passed entity fent, not the loop entity, so every
                        // member of the set takes the same branch.
                        if (CanNumberingRoute(fent))
                        {
                            Pipe pipe = fen as Pipe;
                            // A lone pipe with no bend whose two chained ends coincide gets number
                            // -1 unless both ends are "オス". Any other numberable case gets the
                            // requested number. For example, a single such pipe with ends "オス" and
                            // "メス" gets -1.
                            if (ents.Count == 1 && pipe != null && Calc.IsNearZero(pipe.BendLengthRealLines) && pipe.ChainedItems[1] != null && pipe.ChainedItems[2] != null && pipe.ChainedItems[1].Point.IsNear(pipe.ChainedItems[2].Point))
                            {
                                if (pipe.ChainedItems[1].InsertTypeName != "オス" || pipe.ChainedItems[2].InsertTypeName != "オス")
                                {
                                    fen.SystematicNumber = -1;
                                }
                                else
                                {
                                    fen.SystematicNumber = SystematicNumber;
                                }
                            }
                            else
                            {
                                fen.SystematicNumber = SystematicNumber;
                            }
                            fen.SetUnitChartUse(beforeJoint, nextJoint);
                            if (isSpiralDuct)
                            {
                                fen.FablicateSpiralDuctUnit = true;
                            }
                        }
                        else
                        {
                            // Non-numberable entities get no number. Spiral mode gives them joint
                            // number 1, and unit-chart use is set to (true, false) whatever flags
                            // were passed.
                            fen.SystematicNumber = -1;
                            if (isSpiralDuct)
                            {
                                fen.SystematicJointNumber = 1;
                                fen.FablicateSpiralDuctUnit = true;
                            }
                            fen.SetUnitChartUse(true, false);
                        }
                    }
                }
            }

            // 図面上で配管の長さが一番長いルートのみエンティティを残して、ほかは削除する。
            RemoveBendRouteWithoutLongestPipe(ref ents, drawingSurface);

            //変更を図に渡す。
            foreach (DbEntity entity in ents.Values)
            {
                // Runs after the trim, so only pipes that survived get the LongestBendRoute
                // setting. Pipes whose FablicateSettings is null are skipped.
                Pipe pipe = entity as Pipe;
                if(pipe != null)
                {
                    if(pipe.IsFlexiblePipe() || pipe.IsFlexibleDuct())
                    {
                        if(pipe.FablicateSettings != null)
                        {
                            pipe.FablicateSettings.set_Boolean("LongestBendRoute", true);
                        }
                    }
                }
            }
            return ents;
        }
        /// <summary>
        /// Chooses the same set as FabricateUpdateEntities and clears fabrication data on each
        /// member that is not a pipe bend. Flexible bends are skipped too, although the update path
        /// stamps them. Nothing is trimmed. Returns an empty set for null input and null if the
        /// bend route lookup gives null.
        /// </summary>
        public static DbEntities FabricateDeleteEntities(FacilityEntity fent)
        {
            DbEntities ents = new DbEntities();
            if (fent != null)
            {
                if (fent.IsDuct() && !fent.IsFlexibleDuct())
                {
                    ents.Add((DbEntity)fent);
                }
                else
                {
                    ents = fent.GetBendRouteEntities();
                }
            }
            if (ents != null)
            {
                foreach (DbEntity entity in ents.Values)
                {
                    FacilityEntity fen = entity as FacilityEntity;
                    if (fen != null)
                    {
                        if (!fen.IsPipeBend())
                        {
                            fen.ClearFabricate();
                        }
                    }
                }
            }
            return ents;
        }
        /// <summary>
        /// Each systematic is compared only with those not yet visited in enumeration order. One
        /// that Equals an earlier systematic is added to the earlier one's OverlapSystematicNames
        /// and then removed. With A, B and C where only B equals C, A records nothing, B records C,
        /// and C is removed.
        /// </summary>
        public void UpdateSystematicOverlap()
        {
            Dictionary<string, string> systematicDeleteNamesDic = new Dictionary<string,string>();
            Dictionary<string, string> systematicLeaveNamesDic = new Dictionary<string,string>();
            foreach (string leaveName in this.systematics.Keys)
            {
                systematicLeaveNamesDic[leaveName] = leaveName;
                Systematic leaveSystematic = this.systematics[leaveName];
                leaveSystematic.OverlapSystematicNames.Clear();
                foreach (string name in this.systematics.Keys)
                {
                    if (!systematicLeaveNamesDic.ContainsKey(name))
                    {
                        if (leaveSystematic.Equals(this.systematics[name]))
                        {
                            leaveSystematic.OverlapSystematicNames.Add(name);
                            systematicDeleteNamesDic[name] = name;
                        }
                    }
                }
            }
            // Removal waits until both loops finish, so the key loops never run over a dictionary
            // being changed.
            foreach(string systematicDeleteName in systematicDeleteNamesDic.Keys)
            {
                this.systematics.Remove(systematicDeleteName);
            }
        }
        /// <summary>
        /// 系統の並び順に、系統をソートする。
        /// </summary>
        /// <param name="order"></param>
        public void Sort(string[] order)
        {
            if(this.systematics != null)
            {
                // Names in order are moved first, in that sequence. Unknown names are ignored, and
                // a repeated name matches only once because it has already left the old
                // dictionary. For example, order [B, X] over A, B and C gives B first, then A and
                // C in comparer order.
                Dictionary<string, Systematic> sortedSystematics = new Dictionary<string, Systematic>();
                if (order != null)
                {
                    int orderCount = order.Length;
                    if (orderCount > 0)
                    {
                        for (int i = 0; i < order.Length; i++)
                        {
                            string name = order[i];
                            if (this.systematics.ContainsKey(name))
                            {
                                sortedSystematics[name] = this.systematics[name];
                                this.systematics.Remove(name);
                            }
                        }
                    }
                }

                List<Systematic> sortList = new List<Systematic>();
                // The spiral branch casts each entry to SystematicForSpiralDuct while collecting;
                // both branches then sort with the default comparer for Systematic.
                if (this.isSpiralDuct)
                {
                    foreach(SystematicForSpiralDuct systematic in this.systematics.Values)
                    {
                        sortList.Add(systematic);
                    }
                    sortList.Sort();
                }
                else
                {
                    foreach (Systematic systematic in this.systematics.Values)
                    {
                        sortList.Add(systematic);
                    }
                    sortList.Sort();
                }

                foreach (Systematic systematic in sortList)
                {
                    sortedSystematics[systematic.Name] = systematic;
                }
                // The rebuilt dictionary replaces the field. GetOrder and SystematicNames then
                // read the new arrangement in its enumeration order.
                this.systematics = sortedSystematics;
            }
        }

        /// <summary>
        /// Returns the keys in enumeration order, in a form that can be passed back to Sort to
        /// restore the same arrangement.
        /// </summary>
        public string[] GetOrder()
        {
            int i = 0;
            string[] order = new string[this.systematics.Count];
            foreach (string key in this.systematics.Keys)
            {
                order[i] = key;
                i++;
            }
            return order;
        }

        public void UpdateUnitChartHide()
        {
            foreach (Systematic systematic in this.systematics.Values)
            {
                systematic.UpdateUnitChartHide();
            }
        }

        /// <summary>
        /// Moves the systematic to the new key and updates its Name. If newName already exists, the
        /// systematic stored there is overwritten and lost from this collection. Returns false and
        /// changes nothing when oldName is absent.
        /// </summary>
        public bool Rename(string oldName, string newName)
        {
            if (this.systematics.ContainsKey(oldName))
            {
                Systematic oldSystematic = this.systematics[oldName];
                this.systematics.Remove(oldName);
                oldSystematic.Name = newName;
                this.systematics[newName] = oldSystematic;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Type tests use exact GetType equality, so subclasses of Pipe or FlexiblePipe skip those
        /// branches and reach the nipple check or the final false. Electric entities and every duct
        /// except the Facility.Pipe.SpiralDuct type are rejected first.
        /// </summary>
        public static bool CanNumberingRoute(DbEntity entity)
        {
            FacilityEntity fe = entity as FacilityEntity;
            if(fe != null)
            {
                // 電気配管と空調ダクトを除外
                if (fe.IsElectric() || (fe.IsDuct() && fe.EntityType != "Facility.Pipe.SpiralDuct"))
                {
                    return false;
                }
                else if(fe.GetType() == typeof(Pipe))
                {
                    // チップチップならルート番号が採番可能
                    Pipe p = (Pipe)fe;
                    // A Pipe needs both chained items 1 and 2, and inversion routes are rejected.
                    // When the pipe is not a display primitive, ConnectEnd set on either end also
                    // rejects it.
                    if(p.ChainedItems[1] != null && p.ChainedItems[2] != null)
                    {
                        if(p.IsInversionRoute()){
                            return false;
                        }
                        if (!p.IsDisplayPrimitive())
                        {
                            if (p.ChainedItems[1].ConnectEnd || p.ChainedItems[2].ConnectEnd)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    return false;
                }
                else if (fe.GetType() == typeof(FlexiblePipe))
                {
                    // A flexible pipe qualifies only with a non-zero real-line length; a zero
                    // length falls through to the final false.
                    if (!Calc.IsNearZero(((FlexiblePipe)fe).LengthRealLines))
                    {
                        return true;
                    }
                }
                else if (fe.IsNipple())
                {
                    // A nipple needs a container node and at least one connected pipe. Its
                    // parent-route pipe and its first branch-route pipe are each checked unless
                    // that side moves by notch. Such a pipe rejects the nipple if its ends are
                    // apart or if both ends are "メス". Route pipes not among the nipple's own pipes
                    // are not checked.
                    ContainerNode cn = fe.GetContainerNode();
                    if (cn == null) return false;

                    List<FacilityEntity> entities = fe.GetPipes();
                    if (entities != null && entities.Count > 0)
                    {
                        DbEntities ents = new DbEntities();
                        foreach (FacilityEntity e in entities)
                        {
                            ents.Add((DbEntity)e);
                        }

                        // 曲がりルート
                        if (cn.ParentRouteNode != null && (cn.Parent.ID == 0 || (cn.Parent.ID != 0 && !cn.Parent.Movement.IsNotch())))
                        {
                            Pipe parentPipe = (Pipe)ents.Find(cn.ParentRouteNode.ID);
                            if (parentPipe != null)
                            {
                                if (!parentPipe.ChainedItems[1].Point.IsNear(parentPipe.ChainedItems[2].Point) || (parentPipe.ChainedItems[1].InsertTypeName == "メス" && parentPipe.ChainedItems[2].InsertTypeName == "メス"))
                                {
                                    return false;
                                }
                            }
                        }

                        // 分岐ルート
                        if (cn.get_BranchRouteNode(0) != null && (cn.get_Branch(0).ID == 0 || (cn.get_Branch(0).ID != 0 && !cn.get_Branch(0).Movement.IsNotch())))
                        {
                            Pipe branchPipe = (Pipe)ents.Find(cn.get_BranchRouteNode(0).ID);
                            if (branchPipe != null)
                            {
                                if (!branchPipe.ChainedItems[1].Point.IsNear(branchPipe.ChainedItems[2].Point) || (branchPipe.ChainedItems[1].InsertTypeName == "メス" && branchPipe.ChainedItems[2].InsertTypeName == "メス"))
                                {
                                    return false;
                                }
                            }
                        }
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches named entities flagged as neither a duct unit nor a spiral-duct unit. The spiral
        /// variant below differs only in requiring the spiral-duct flag.
        /// </summary>
        public bool FindEntitiesCallbackNumberinged(DbEntity entity)
        {
            FacilityEntity fent = entity as FacilityEntity;
            if (fent != null && !fent.FablicateDuctUnit && !fent.FablicateSpiralDuctUnit && !string.IsNullOrEmpty(fent.SystematicName))
            {
                return true;
            }
            return false;
        }

        public bool FindEntitiesCallbackNumberingedForSpiralDuct(DbEntity entity)
        {
            FacilityEntity fent = entity as FacilityEntity;
            if (fent != null && !fent.FablicateDuctUnit && fent.FablicateSpiralDuctUnit && !string.IsNullOrEmpty(fent.SystematicName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes the union over all systematics, so a joint used by several systematics appears
        /// once.
        /// </summary>
        public HashSet<uint> GetAllUsedJointsID()
        {
            HashSet<uint> ids = new HashSet<uint>();
            foreach (Systematic systematic in this.systematics.Values)
            {
                HashSet<uint> systematicIDs = systematic.GetAllUsedJointsIDHashSet();
                ids.UnionWith(systematicIDs);
            }
            return ids;
        }

        /// <summary>
        /// Accepts only the exact types Joint, Valve, Packing and Separator; subclasses and null
        /// give false.
        /// </summary>
        public static bool CanNumberingJointValveForUnit(FacilityEntity fent)
        {
            if (fent == null) return false;

            if (!(fent.GetType() == typeof(Joint) ||
                    fent.GetType() == typeof(Valve) ||
                    fent.GetType() == typeof(Packing) ||
                    fent.GetType() == typeof(Separator)))
            {
                return false;
            }
            return true;
        }
    }
}
