/*
 * Groups pipe accessories and system ducts into named systems, stored in a dictionary whose keys
 * come from each entity's name-and-sub-code for one numbering type. The bulk Add runs in two
 * passes. First it filters entities by spiral or normal mode, registers numberable routes
 * directly, and records zero-length routes by their surrounding container node. Then it attaches
 * the deferred non-route entities as joints, paired with those recorded routes, and sorts every
 * system once. Static helpers decide what can be numbered, prune extra bend-route members, stamp
 * or clear system data on drawing entities, and reorder systems against an order array. The spiral
 * flag and numbering type are set once in the constructor and decide which system class is created
 * and how keys and sorting behave.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 系統ダクト・配管付属品のデーターを保持するクラス
    /// </summary>
    public class YSystematics
    {
        //プロパティーでアクセスしてください。
        private Dictionary<string, YSystematic> systematics = null;

        //プロパティーでアクセスしてください。一度 trueが入ったら変更することはできません。
        private bool isSpiralDuct = false;

        //プロパティーでアクセスしてください。一度入ったら変更することはできません。
        private ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType;

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isSpiral">スパイラルダクトかどうか</param>
        /// <param name="type">採番対象の種類</param>
        public YSystematics(bool isSpiral, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag type)
        {
            // Each constructor allocates an empty dictionary, so later members index systematics
            // without a null check.
            systematics = new Dictionary<string, YSystematic>();
            // The spiral flag decides whether Add creates YSystematicForSpiralDuct or plain
            // YSystematic. It also switches Rename and Sort(YSystematics, string[]) to
            // name-and-sub-code keys.
            isSpiralDuct = isSpiral;
            // numberingType is passed to every get_ and set_ call on entities. An instance
            // therefore only reads and writes the system data stored under this one type.
            numberingType = type;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">採番対象の種類</param>
        public YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag type)
        {
            systematics = new Dictionary<string, YSystematic>();
            // Without an explicit flag the instance works in non-spiral mode, so plain YSystematic
            // objects are created and Rename uses bare names.
            isSpiralDuct = false;
            numberingType = type;
        }

        /// <summary>
        /// コンストラクタ 採番対象は配管
        /// </summary>
        /// <param name="isSpiral">スパイラルダクトかどうか</param>
        public YSystematics(bool isSpiral)
        {
            systematics = new Dictionary<string, YSystematic>();
            isSpiralDuct = isSpiral;
            // This overload fixes the numbering type to Pipe, the type that accessory numbering
            // uses by default.
            numberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Pipe;
        }
        #endregion

        /// <summary>
        /// 系統ダクトと配管付属品のデーター集合
        /// </summary>
        /// <value>
        /// ディジョナリーで保持しています キーは名称
        /// </value>
        public Dictionary<string, YSystematic> SystematicsDic
        {
            get
            {
                // The getter returns the dictionary field itself, so callers that add or remove
                // entries change this instance directly.
                return systematics;
            }
        }

        /// <summary>
        /// インデクサ
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="num">連番</param>
        /// <value>
        /// 名称と連番に紐づく配管付属品
        /// </value>
        [System.Runtime.CompilerServices.IndexerName("Pipe")]
        public YSystematicPipe this[string name, int num]
        {
            get
            {
                // An unknown key yields null rather than throwing. The key is compared as given,
                // so for entries added through Add it must be the name-and-sub-code string.
                if (!systematics.ContainsKey(name))
                {
                    // GC.KeepAlive(this) only keeps this instance reachable up to this call and
                    // has no effect on the returned value; the same holds wherever it appears
                    // below.
                    GC.KeepAlive(this);
                    return null;
                }

                // num is narrowed to short to match the per-system indexer. In an unchecked
                // context a value outside the short range wraps, for example 40000 becomes -25536.
                YSystematicPipe pipe = systematics[name][(short)num];

                GC.KeepAlive(this);
                return pipe;
            }
        }

        /// <summary>
        /// 系統名称一覧
        /// </summary>
        /// <value>
        /// リストで返します
        /// </value>
        public List<string> SystematicNames
        {
            get
            {
                // A new list is built on each call, so callers can change it without touching the
                // dictionary. It is empty when no systems are held.
                List<string> names = new List<string>();
                if (systematics != null && systematics.Count > 0)
                {
                    foreach (string name in systematics.Keys)
                    {
                        names.Add(name);
                    }
                }

                GC.KeepAlive(this);
                return names;
            }
        }

        /// <summary>
        /// 系統名称一覧
        /// </summary>
        /// <value>
        /// SystematicNames プロパティーと同じです
        /// </value>
        public List<string> SystematicKeys
        {
            get
            {
                // Delegates to SystematicNames, so each read also builds a fresh list.
                return SystematicNames;
            }
        }

        /// <summary>
        /// スパイラルダクトかどうか
        /// </summary>
        /// <returns>
        /// スパイラルダクト:true
        /// </returns>
        public bool IsSpiralDuct
        {
            get
            {
                return isSpiralDuct;
            }
        }

        /// <summary>
        /// 採番対象の種類
        /// </summary>
        /// <returns>
        /// 採番対象
        /// </returns>
        public ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag NumberingType
        {
            get
            {
                return numberingType;
            }
        }

        #region 配管付属品の管理
        /// <summary>
        /// 配管付属品を追加する
        /// </summary>
        /// <param name="fent">配管付属品</param>
        /// <param name="overlap">一点登録の場合はfalseを指定 マルチ登録の場合はtrueを指定</param>
        /// <returns>
        /// 成功:true
        /// </returns>
        public bool Add(FacilityEntity fent, bool overlap)
        {
            // Null input, unit-chart entities and entities flagged YFablicateDuctUnit return
            // false. Any other entity returns true, including one with no system name that
            // registers nothing.
            if (fent != null && !fent.IsUnitChart() && !fent.YFablicateDuctUnit)
            {
                // The bare name only gates registration. The dictionary key is the separate
                // name-and-sub-code string fetched below.
                string name = fent.get_SystematicName(numberingType);
                if (!string.IsNullOrEmpty(name))
                {
                    YSystematic systematic;
                    // An existing system under the name-and-sub-code key is reused, so every
                    // entity of one system lands in the same YSystematic.
                    if (systematics.ContainsKey(fent.get_SystematicNameAndSubCode(numberingType)))
                    {
                        systematic = systematics[fent.get_SystematicNameAndSubCode(numberingType)];
                    }
                    else
                    {
                        if (isSpiralDuct)
                        {
                            // In spiral mode the new system is built from the sub-code. Otherwise
                            // it takes the entity's own numbering type stored under this
                            // instance's flag.
                            systematic = new YSystematicForSpiralDuct(fent.get_SystematicSubCode(numberingType));
                        }
                        else
                        {
                            systematic = new YSystematic(fent.get_YSystematicNumberingType(numberingType));
                        }

                        // Name holds the bare system name while the dictionary key also carries
                        // the sub-code. Later code that re-keys by Name relies on this split.
                        systematic.Name = fent.get_SystematicName(numberingType);
                        systematics[fent.get_SystematicNameAndSubCode(numberingType)] = systematic;
                    }

                    // overlap selects single or multi registration. The system is re-sorted after
                    // every call, whereas the DbEntities overload sorts each system only once at
                    // the end.
                    systematic.Add(fent, numberingType, overlap);
                    systematic.Sort();
                }

                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 配管付属品を追加する
        /// </summary>
        /// <param name="ents">配管付属品群</param>
        /// <param name="unitChartMode">ユニットチャートモードで追加するか</param>
        /// <param name="userPartsDisplay"></param>
        public void Add(ValleLia.Databases.DbEntities ents, bool unitChartMode, bool userPartsDisplay)
        {
            // Null or empty input only reaches GC.KeepAlive and returns without changing any
            // system.
            if (ents != null && ents.Count > 0)
            {
                // expandEntities collects non-route entities that cannot be numbered themselves;
                // the second pass attaches them as joints. aroundNodeTable maps a container-node
                // ID to the zero-length routes around that node, so each joint can be paired with
                // them.
                DbEntities expandEntities = new DbEntities();
                Dictionary<uint, List<FacilityEntity>> aroundNodeTable = new Dictionary<uint, List<FacilityEntity>>();
                DbEntities entities = new DbEntities();
                entities.Add(ents);
                // RemoveBendRoute removes entries from the DbEntities object that was passed in,
                // so the caller's collection also loses the pruned bend-route members.
                RemoveBendRoute(ref ents);
                foreach (DbEntity entity in ents.Values)
                {
                    // Entities that are not FacilityEntity, are unit charts, or are already duct
                    // units are skipped in both passes.
                    FacilityEntity fent = entity as FacilityEntity;
                    if (fent != null && !fent.IsUnitChart() && !fent.YFablicateDuctUnit)
                    {
                        // In spiral mode an entity passes only if it is not electric, not a pipe
                        // and not a plain Facility.Duct.Duct, and already has
                        // YFablicateSpiralDuctUnit set. Everything else is skipped.
                        if (isSpiralDuct)
                        {
                            if (!(fent.IsElectric() || fent.IsPipe()) && fent.EntityType != "Facility.Duct.Duct")
                            {
                                if (!fent.YFablicateSpiralDuctUnit)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // In normal mode electric entities and ducts are skipped, and every
                            // other entity is treated as a pipe accessory.
                            if (!(fent.IsElectric() || fent.IsDuct()))
                            {
                                //通常は配管付属品を管理
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // Only the PipeSingle type lets CanNumberingRoute accept Joint, Valve and
                        // Separator objects as numberable.
                        bool isPipeSingleNumberingType = numberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeSingle ? true : false;
                        // can decides whether the entity is registered directly as a route or kept
                        // for the later joint pass.
                        bool can = CanNumberingRoute(fent, isPipeSingleNumberingType);

                        // A non-route that cannot be numbered is deferred. A route that cannot be
                        // numbered still continues, so its zero-length case can be recorded in
                        // aroundNodeTable before it is dropped.
                        if ((!can && !fent.IsRoute()))
                        {
                            //展開して登録するのでエンティティ配列にして配管、継手と弁の計算を行ってから登録する
                            expandEntities.Add(fent);
                            continue;
                        }

                        // This block handles a route whose two chain items are both present and
                        // whose start and end points are near each other, that is, a route of
                        // practically zero length.
                        if (fent.IsRoute() && fent.get_ChainedItem(2) != null && fent.get_ChainedItem(1) != null)
                        {
                            Point endPoint = fent.get_ChainedItem(2).Point;
                            Point startPoint = fent.get_ChainedItem(1).Point;
                            if (startPoint.IsNear(endPoint))
                            {
                                // The route is grouped only when neither end has ConnectEnd set.
                                // Per the inline note, ConnectEnd marks a connection to an empty
                                // chain.
                                if (!fent.get_ChainedItem(1).ConnectEnd && !fent.get_ChainedItem(2).ConnectEnd)//空のチェーンにつながっているかどうか
                                {
                                    ContainerNode containerNode = fent.GetContainerNode();
                                    // A parent ID of 0 counts as no parent, so such a route is
                                    // never recorded in aroundNodeTable. It may still be
                                    // registered below.
                                    if (containerNode != null && containerNode.Parent != null && containerNode.Parent.ID != 0u)
                                    {
                                        // When the parent's movement is a chip and the first
                                        // branch exists with a non-zero ID, the route is filed
                                        // under that branch node's ID. The joint beyond the chip
                                        // then finds it in the second pass.
                                        if (containerNode.Parent.Movement.IsChip() && containerNode.BranchNodeCount > 0 && containerNode.get_Branch(0) != null && containerNode.get_Branch(0).ID != 0u)//チップの場合の先にも処理する
                                        {
                                            // Several routes can share one node ID, so each ID
                                            // maps to a list that grows as routes are found.
                                            if (aroundNodeTable.ContainsKey(containerNode.get_Branch(0).ID))
                                            {
                                                aroundNodeTable[containerNode.get_Branch(0).ID].Add(fent);
                                            }
                                            else
                                            {
                                                List<FacilityEntity> value = new List<FacilityEntity>();
                                                value.Add(fent);
                                                aroundNodeTable[containerNode.get_Branch(0).ID] = value;
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the route is filed under the parent node
                                            // ID. The second pass looks this ID up as the entity
                                            // ID of a deferred joint.
                                            if (aroundNodeTable.ContainsKey(containerNode.Parent.ID))
                                            {
                                                aroundNodeTable[containerNode.Parent.ID].Add(fent);
                                            }
                                            else
                                            {
                                                List<FacilityEntity> value = new List<FacilityEntity>();
                                                value.Add(fent);
                                                aroundNodeTable[containerNode.Parent.ID] = value;
                                            }
                                        }
                                    }

                                    // A zero-length route that cannot be numbered stops here, once
                                    // it has been recorded for joint pairing.
                                    if (!can)
                                    {
                                        continue;
                                    }

                                    Pipe pipe = fent as Pipe;
                                    if (pipe != null)
                                    {
                                        // A numberable zero-length pipe is skipped when its
                                        // BendLengthRealLines is at most 0.001, unless both its
                                        // ends are "オス". A pipe that is "オス" on both ends
                                        // continues to registration whatever its bend length.
                                        if (!(pipe.get_ChainedItem(1).InsertTypeName == "オス" && pipe.get_ChainedItem(2).InsertTypeName == "オス"))
                                        {
                                            if (pipe.BendLengthRealLines <= 0.001)
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Routes that reach this point are registered with their system. The
                        // system is found or created the same way as in the single-entity Add.
                        if (can)
                        {
                            if (!string.IsNullOrEmpty(fent.get_SystematicName(numberingType)))
                            {
                                YSystematic systematicOrigin = null;
                                if (systematics.ContainsKey(fent.get_SystematicNameAndSubCode(numberingType)))
                                {
                                    systematicOrigin = systematics[fent.get_SystematicNameAndSubCode(numberingType)];
                                }

                                if (systematicOrigin == null)
                                {
                                    if (isSpiralDuct)
                                    {
                                        systematicOrigin = new YSystematicForSpiralDuct(fent.get_SystematicSubCode(numberingType));
                                    }
                                    else
                                    {
                                        systematicOrigin = new YSystematic(fent.get_YSystematicNumberingType(numberingType));
                                    }

                                    systematicOrigin.Name = fent.get_SystematicName(numberingType);
                                    systematics[fent.get_SystematicNameAndSubCode(numberingType)] = systematicOrigin;
                                }

                                // The system's own NumberingType is passed, not this instance's
                                // flag, and overlap is false, so each route is registered as a
                                // single entry. userPartsDisplay is passed through unchanged.
                                systematicOrigin.Add(fent, systematicOrigin.NumberingType, false, userPartsDisplay);
                            }
                        }
                    }
                }

                // unitChartIds maps each system key to the joint IDs that system already uses. It
                // stays empty unless unit-chart mode is on.
                Dictionary<string, Dictionary<uint, bool>> unitChartIds = new Dictionary<string, Dictionary<uint, bool>>();

                if (unitChartMode)
                {
                    foreach (KeyValuePair<string, YSystematic> systematicOrigin in systematics)
                    {
                        // The IDs are collected after all routes are registered but before the
                        // joint pass starts, so they reflect the joints referenced by the first
                        // pass.
                        unitChartIds[systematicOrigin.Key] = systematicOrigin.Value.GetAllUsedJointsID();
                    }
                }

                // In the second pass each deferred entity is attached as a joint, either to its
                // own system or, in unit-chart mode, to the systems that already use it.
                foreach (DbEntity dbEntity in expandEntities.Values)
                {
                    // The direct cast cannot fail, because only FacilityEntity objects were added
                    // to expandEntities.
                    FacilityEntity fent = (FacilityEntity)dbEntity;
                    // A joint with its own system name joins that system, which is created if the
                    // first pass did not create it.
                    if (!string.IsNullOrEmpty(fent.get_SystematicName(numberingType)))
                    {
                        YSystematic systematic = null;
                        if (systematics.ContainsKey(fent.get_SystematicNameAndSubCode(numberingType)))
                        {
                            systematic = systematics[fent.get_SystematicNameAndSubCode(numberingType)];
                        }

                        if (systematic == null)
                        {
                            if (isSpiralDuct)
                            {
                                systematic = new YSystematicForSpiralDuct(fent.get_SystematicSubCode(numberingType));
                            }
                            else
                            {
                                systematic = new YSystematic(fent.get_YSystematicNumberingType(numberingType));
                            }

                            systematic.Name = fent.get_SystematicName(numberingType);
                            systematics[fent.get_SystematicNameAndSubCode(numberingType)] = systematic;
                        }

                        // If several zero-length routes were filed under this joint's ID, AddJoint
                        // runs once per route. With none, the joint is added with a null partner.
                        if (aroundNodeTable.ContainsKey(dbEntity.ID))
                        {
                            foreach (FacilityEntity fentAround in aroundNodeTable[dbEntity.ID])
                            {
                                systematic.AddJoint(fent, fentAround, systematic.NumberingType, userPartsDisplay);
                            }
                        }
                        else
                        {
                            systematic.AddJoint(fent, null, systematic.NumberingType, userPartsDisplay);
                        }
                    }
                    else if(unitChartMode)//ユニットチャートの場合の処理
                    {
                        // A joint without a system name is handled only in unit-chart mode. It is
                        // attached to every system whose collected joint IDs include it, so one
                        // joint can appear in more than one system.
                        foreach (string systematicName in unitChartIds.Keys)
                        {
                            Dictionary<uint, bool> ids = unitChartIds[systematicName];
                            if (ids != null && ids.ContainsKey(dbEntity.ID))
                            {
                                if (aroundNodeTable.ContainsKey(dbEntity.ID))
                                {
                                    foreach (FacilityEntity fentAround in aroundNodeTable[dbEntity.ID])
                                    {
                                        // Here the joint's own numbering type for this flag is
                                        // used, not the target system's NumberingType.
                                        systematics[systematicName].AddJoint(fent, fentAround, fent.get_YSystematicNumberingType(numberingType), userPartsDisplay);
                                    }
                                }
                                else
                                {
                                    // With no grouped routes the shorter AddJoint overload is
                                    // used, passing only the joint and userPartsDisplay.
                                    systematics[systematicName].AddJoint(fent, userPartsDisplay);
                                }
                            }
                        }
                    }
                }

                // Every system is sorted once here, after both passes, instead of after each
                // entity.
                foreach (YSystematic systematicOrigin in systematics.Values)
                {
                    systematicOrigin.Sort();
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// 配管付属品を追加する
        /// </summary>
        /// <param name="ents">配管付属品群</param>
        /// <param name="unitChartMode">ユニットチャートモードで追加するか</param>
        public void Add(ValleLia.Databases.DbEntities ents, bool unitChartMode)
        {
            // Convenience overload with userPartsDisplay turned off.
            Add(ents, unitChartMode, false);
        }

        /// <summary>
        /// 配管付属品を追加する
        /// </summary>
        /// <param name="ents">配管付属品群</param>
        public void Add(ValleLia.Databases.DbEntities ents)
        {
            // Convenience overload with unit-chart mode and userPartsDisplay both turned off.
            Add(ents, false, false);
        }

        /// <summary>
        /// スパイラルダクトの追加
        /// </summary>
        /// <param name="fent">ダクトユニット</param>
        /// <param name="fentPipe">配管</param>
        /// <param name="overlap">一点登録の場合はfalseを指定 マルチ登録の場合はtrueを指定</param>
        /// <returns>
        /// 成功:true
        /// </returns>
        public bool AddSpiralDuctJoint(FacilityEntity fent, FacilityEntity fentPipe, bool overlap)
        {
            // Uses the same gate and return rule as Add(FacilityEntity, bool): any accepted entity
            // returns true, even when its system name is empty and nothing is added.
            if (fent != null && !fent.IsUnitChart() && !fent.YFablicateDuctUnit)
            {
                string name = fent.get_SystematicName(numberingType);
                if (!string.IsNullOrEmpty(name))
                {
                    YSystematicForSpiralDuct systematic = null;
                    // An existing entry under this key that is not a YSystematicForSpiralDuct
                    // becomes null through the as cast. A new spiral system is then stored under
                    // the same key in its place.
                    if (systematics.ContainsKey(fent.get_SystematicNameAndSubCode(numberingType)))
                    {
                        systematic = systematics[fent.get_SystematicNameAndSubCode(numberingType)] as YSystematicForSpiralDuct;
                    }

                    if (systematic == null)
                    {
                        systematic = new YSystematicForSpiralDuct(fent.get_SystematicSubCode(numberingType));

                        systematic.Name = fent.get_SystematicName(numberingType);
                        systematics[fent.get_SystematicNameAndSubCode(numberingType)] = systematic;
                    }

                    // fentPipe is the pipe paired with the duct unit and overlap is passed
                    // through. The system is re-sorted after each call.
                    systematic.AddJoint(fent, fentPipe, numberingType, overlap, false);
                    systematic.Sort();
                }

                return true;
            }

            GC.KeepAlive(this);
            return false;
        }
        #endregion

        #region 配管付属品を管理集から削除する
        /// <summary>
        /// 配管付属品を管理集から削除する
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="number">連番</param>
        /// <param name="id">対象配管付属品のID</param>
        /// <returns>
        /// 成功:true
        /// </returns>
        public bool Remove(string name, short number, uint id)
        {
            // name is used directly as the dictionary key, so it must match the stored key,
            // including any sub-code part.
            YSystematic systematic = null;
            if (systematics.TryGetValue(name, out systematic))
            {
                // Removal by number and ID is delegated to the system. When it succeeds and no
                // pipes are left, the system entry is dropped as well.
                if (systematic.Remove(number, id))
                {
                    if (systematic.Pipes.Count == 0)
                    {
                        systematics.Remove(name);
                    }

                    GC.KeepAlive(this);
                    return true;
                }
            }

            // An unknown key or a removal the system rejects returns false and leaves the
            // dictionary unchanged.
            return false;
        }

        /// <summary>
        /// 配管付属品を管理集から削除する
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="number">連番</param>
        public void Remove(string name, short number)
        {
            YSystematic systematic = null;
            if (systematics.TryGetValue(name, out systematic))
            {
                // Removes by number only, whatever the entity ID, then drops the system if it has
                // no pipes left.
                systematic.Remove(number);
                if (systematic.Pipes.Count == 0)
                {
                    systematics.Remove(name);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管付属品を管理集から削除する
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="number">連番</param>
        public void Delete(string name, short number)
        {
            YSystematic systematic = null;
            if (systematics.TryGetValue(name, out systematic))
            {
                // Unlike Remove, this leaves the system entry in place even if it ends up empty.
                // Clean is the member that removes systems and pipes flagged for deletion.
                systematic.Delete(number);
            }

            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// 管理データーの複製
        /// </summary>
        /// <returns>
        /// 複製先のデーター
        /// </returns>
        public YSystematics Clone()
        {
            // The copy keeps the spiral flag and numbering type. How deep each system is copied
            // depends on YSystematic.Clone.
            YSystematics systematics = new YSystematics(isSpiralDuct, numberingType);
            foreach (string name in this.systematics.Keys)
            {
                // Keys are copied unchanged, so the copy keeps the same name-and-sub-code keys as
                // this instance.
                systematics.systematics[name] = this.systematics[name].Clone();
            }

            GC.KeepAlive(this);
            return systematics;
        }

        /// <summary>
        /// すべての配管付属品のリストを取得する
        /// </summary>
        /// <returns>
        /// 取得した配管付属品のリスト
        /// </returns>
        public List<YSystematicPipe> GetAllPipes()
        {
            // Pipes are gathered system by system in dictionary enumeration order into a new list.
            // An instance with no systems gives an empty list.
            List<YSystematicPipe> result = new List<YSystematicPipe>();
            foreach (YSystematic value in systematics.Values)
            {
                foreach (YSystematicPipe pipe in value.Pipes)
                {
                    result.Add(pipe);
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 削除された配管付属品または管理するものがなくなった系統を削除する
        /// </summary>
        public void Clean()
        {
            // The first pass removes, in every system, each pipe flagged Delete, or all pipes when
            // the system's DeleteFlag is set.
            int i;
            foreach (string name in systematics.Keys)
            {
                i = 0;
                // The guard plus do-while acts as a while loop. After RemoveAt, i steps back so
                // the element that moved into slot i is tested next. Example: for pipes [A,
                // B(deleted), C], B is removed at i=1, i goes to 0 and then 1, and C, now at index
                // 1, is tested.
                if (i < systematics[name].Pipes.Count)
                {
                    do
                    {
                        if (systematics[name].DeleteFlag || systematics[name].Pipes[i].Delete)
                        {
                            systematics[name].Pipes.RemoveAt(i);
                            i--;
                        }

                        i++;
                    }
                    while (i < systematics[name].Pipes.Count);
                }
            }

            // Empty systems are collected first and removed afterwards, because removing entries
            // from a Dictionary while enumerating its keys throws InvalidOperationException.
            List<string> systems = new List<string>();
            foreach (string name in systematics.Keys)
            {
                if (systematics[name].Pipes.Count == 0)
                {
                    systems.Add(name);
                }
            }

            i = 0;
            if (i < systems.Count)
            {
                do
                {
                    systematics.Remove(systems[i]);
                    i++;
                }
                while (i < systems.Count);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 管理データーを初期状態に戻す
        /// </summary>
        public void Clear()
        {
            // Only the systems are cleared; the spiral flag and numbering type stay as set in the
            // constructor.
            systematics.Clear();
            GC.KeepAlive(this);
        }

        #region ベンドルートの削除
        /// <summary>
        /// ベンドルートを削除する
        /// </summary>
        /// <param name="entities">図面エンティティ群</param>
        public static void RemoveBendRoute(ref ValleLia.Databases.DbEntities entities)
        {
            // For each pipe, the entities of its bend route are fetched and all of them are marked
            // for removal except the first Pipe that CanNumberingRoute accepts. Nothing is marked
            // when at most one ID would remain.
            ValleLia.Databases.DbEntities ents = entities;
            if (ents != null && ents.Count > 0)
            {
                List<uint> deleteIDs = new List<uint>();//削除対象のID
                foreach (DbEntity entity in entities.Values)
                {
                    // Pipes already marked for removal are not examined again as a starting point.
                    if (!deleteIDs.Contains(entity.ID))
                    {
                        Pipe pipe = entity as Pipe;
                        if (pipe != null)
                        {
                            ValleLia.Databases.DbEntities bendRoutes = pipe.GetBendRouteEntities();
                            // ids starts as every member of the route; the kept member is taken
                            // out of it below.
                            List<uint> ids = new List<uint>();
                            foreach (DbEntity route in bendRoutes)
                            {
                                ids.Add(route.ID);
                            }

                            foreach (DbEntity route in bendRoutes)
                            {
                                Pipe routePipe = route as Pipe;
                                if (routePipe != null)
                                {
                                    // Each route member is tested with its own
                                    // YFablicatePipeSingle flag, because this static method has no
                                    // instance numbering type to use.
                                    if (CanNumberingRoute(routePipe, routePipe.YFablicatePipeSingle))
                                    {
                                        ids.Remove(route.ID);
                                        break;
                                    }
                                }
                            }

                            if (ids != null)
                            {
                                // Example: route [P1, P2, P3] where only P2 qualifies leaves ids
                                // [P1, P3], a count of 2, so both are removed. Route [P1, P2] with
                                // P2 qualifying leaves [P1], so nothing is removed.
                                if (ids.Count > 1)//存在する配管の採番対象のものを除く
                                {
                                    deleteIDs.AddRange(ids);
                                }
                            }
                        }
                    }
                }

                // Removal happens only after the loop over entities.Values ends, so the collection
                // is not changed while its values are being enumerated.
                if (deleteIDs.Count > 0)
                {
                    foreach (uint deleteID in deleteIDs)
                    {
                        entities.Remove(deleteID);
                    }
                }
            }
        }

        /// <summary>
        /// ベンドルートを削除します 一番長い配管以外はベンドルートを削除する
        /// </summary>
        /// <param name="entities">図面エンティティ群</param>
        /// <param name="drawingSurface">図面エンティティ群を保持している図面管理クラス</param>
        public static void RemoveBendRouteWithoutLongestPipe(ref ValleLia.Databases.DbEntities entities, IDrawingSurface drawingSurface)
        {
            // Within every bend route of two or more IDs, the longest member found in entities is
            // kept and the rest are marked for removal. Length is the XY distance between
            // transformed end points when a surface is given, otherwise the pipe's Length.
            ValleLia.Databases.DbEntities ents = entities;
            if (ents != null && ents.Count > 0)
            {
                List<uint> deleteIDs = new List<uint>();//削除対象のID
                foreach (DbEntity entity in entities.Values)
                {
                    if (!deleteIDs.Contains(entity.ID))
                    {
                        Pipe pipe = entity as Pipe;
                        if (pipe != null)
                        {
                            List<uint> ids = pipe.GetBendRouteIDs();//ルートを取得
                            uint maxID = 0;//一番長いものを判別するためのID
                            double maxLength = 0;//一番長いものを判別するための最も長い長さ
                            if (ids != null && ids.Count > 1)
                            {
                                // The first member found becomes the candidate. A strictly longer
                                // one replaces it and the old candidate is marked, while equal or
                                // shorter ones are marked directly. Example: lengths 3, 5, 5 mark
                                // the 3 when the first 5 appears, then mark the second 5, keeping
                                // the first 5.
                                for (int i = 0; i < ids.Count; i++)
                                {
                                    //長さを求める (両端のxy平面の2D距離を取ればよい)
                                    Pipe targetRoute = entities.Find(ids[i]) as Pipe;
                                    // Route IDs not present in entities, or not pipes, are
                                    // ignored, so only members of the supplied collection compete.
                                    if (targetRoute != null)
                                    {
                                        double length;
                                        if (drawingSurface != null)
                                        {
                                            // Both end points are multiplied by the surface's
                                            // TransformMatrix before measuring, so lengths are
                                            // compared as seen in that view. DistanceXY ignores
                                            // any Z difference.
                                            Matrix rotInverseMatrix = drawingSurface.TransformMatrix;
                                            Point end = targetRoute.EndPoint * rotInverseMatrix;
                                            Matrix sdInverseMatrix = drawingSurface.TransformMatrix;
                                            Point start = targetRoute.StartPoint * sdInverseMatrix;
                                            length = start.DistanceXY(end);
                                        }
                                        else
                                        {
                                            // Without a surface the pipe's own Length property is
                                            // used, so the result may differ from the projected
                                            // measure.
                                            length = targetRoute.Length;
                                        }

                                        if (maxID == 0)
                                        {
                                            maxID = ids[i];
                                            maxLength = length;
                                        }
                                        else if (length > maxLength)
                                        {
                                            deleteIDs.Add(maxID);
                                            maxID = ids[i];
                                            maxLength = length;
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

                if (deleteIDs.Count > 0)
                {
                    foreach (uint deleteID in deleteIDs)
                    {
                        entities.Remove(deleteID);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 採番データーを使用しない配管系統ユニットに出力する
        /// </summary>
        /// <param name="fent">配管系統ユニット</param>
        /// <param name="SystematicName">系統名称</param>
        /// <param name="SystematicSubCode">系統名称のサブコード</param>
        /// <param name="SystematicNumber">連番 ただし継手は常に 1が設定される 弁と機器の連番は付属品の番号形式による</param>
        /// <param name="beforeJoint">前に継手があるかどうか</param>
        /// <param name="nextJoint">後に継手があるかどうか</param>
        /// <param name="drawingSurface">該当矢視の図面</param>
        /// <param name="isSpiralDuct">スパイラルダクトかどうか</param>
        /// <param name="numberingType">採番種別</param>
        /// <returns>
        /// 採番されたエンティティ郡 エラーの場合はnull
        /// </returns>
        public static DbEntities FabricateUpdateEntities(FacilityEntity fent, string SystematicName, string SystematicSubCode, short SystematicNumber, bool beforeJoint, bool nextJoint, IDrawingSurface drawingSurface, bool isSpiralDuct, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType)
        {
            // A rigid duct is stamped on its own, while any other unit is expanded to its
            // bend-route entities. A null fent leaves an empty set, and null is returned only when
            // that expansion yields null.
            ValleLia.Databases.DbEntities ents = null;

            ents = new DbEntities();
            if (fent != null)
            {
                if (fent.IsDuct() && !fent.IsFlexibleDuct())
                {
                    ents.Add(fent);
                }
                else
                {
                    ents = fent.GetBendRouteEntities();
                }
            }

            if (ents == null)
            {
                return null;
            }

            foreach (DbEntity dbEntity in ents.Values)
            {
                FacilityEntity fentOuput = dbEntity as FacilityEntity;
                if (fentOuput != null)
                {
                    // Pipe bends are left unstamped unless they are flexible pipe or flexible duct
                    // bends.
                    if (fentOuput.IsPipeBend())
                    {
                        if (dbEntity.EntityType != "Facility.PipeBend.FlexiblePipeBend" && dbEntity.EntityType != "Facility.PipeBend.FlexibleDuctBend")
                        {
                            continue;
                        }
                    }

                    // Every stamped entity gets the name, the sub-code, joint number -1 and this
                    // numbering type before its own number is decided.
                    fentOuput.set_SystematicName(numberingType, SystematicName);
                    fentOuput.set_SystematicSubCode(numberingType, SystematicSubCode);
                    fentOuput.set_SystematicJointNumber(numberingType, -1);
                    fentOuput.set_YSystematicNumberingType(numberingType, numberingType);

                    bool isPipeSingleNumberingType = numberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeSingle ? true : false;
                    // Numberability is decided from fent, the unit passed in, so every output
                    // entity takes the same branch.
                    if (CanNumberingRoute(fent, isPipeSingleNumberingType))
                    {
                        short number = SystematicNumber;
                        Pipe pipe = fentOuput as Pipe;
                        // A lone pipe with near-zero BendLengthRealLines and both chain items
                        // present is checked for coinciding end points. Unless both ends are "オス",
                        // it gets number -1 instead of SystematicNumber.
                        if (ents.Count == 1 && pipe != null && Calc.IsNearZero(pipe.BendLengthRealLines) && pipe.ChainedItems[1] != null && pipe.ChainedItems[2] != null)
                        {
                            Point endPoint = pipe.ChainedItems[2].Point;
                            Point startPoint = pipe.ChainedItems[1].Point;
                            if (startPoint.IsNear(endPoint))
                            {
                                //両端が同じ位置の直管は、両端がオス同士でなければ連番を-1で設定する
                                if (pipe.ChainedItems[1].InsertTypeName == "オス" && pipe.ChainedItems[2].InsertTypeName == "オス")
                                {
                                    //ベンドルートを構成している
                                }
                                else
                                {
                                    number = -1;
                                }
                            }
                        }

                        // The chosen number is written with beforeJoint and nextJoint for
                        // unit-chart use. In spiral mode the entity is also flagged as a spiral
                        // duct unit.
                        fentOuput.set_SystematicNumber(numberingType, number);
                        fentOuput.SetUnitChartUse(numberingType, beforeJoint, nextJoint);

                        if (isSpiralDuct)
                        {
                            fentOuput.YFablicateSpiralDuctUnit = true;
                        }
                    }
                    else
                    {
                        // A non-numberable unit gets number -1, and any valve-joint name and
                        // number are cleared. In spiral mode its joint number becomes 1 instead of
                        // -1. Unit-chart use is fixed at before true, next false.
                        fentOuput.set_SystematicNumber(numberingType, -1);
                        IYFabricateListUpForValveJoint valveJointUnitPipe = fentOuput as IYFabricateListUpForValveJoint;
                        if (valveJointUnitPipe != null)
                        {
                            valveJointUnitPipe.YSystematicNameForValveJoint = string.Empty;
                            valveJointUnitPipe.YSystematicNumberForValveJoint = -1;
                        }

                        if (isSpiralDuct)
                        {
                            fentOuput.set_SystematicJointNumber(numberingType, 1);
                            fentOuput.YFablicateSpiralDuctUnit = true;
                        }

                        fentOuput.SetUnitChartUse(numberingType, true, false);
                    }
                }
            }

            // After stamping, only the longest member of each bend route stays in the returned
            // set. The pruned members were still stamped above.
            RemoveBendRouteWithoutLongestPipe(ref ents, drawingSurface);
            foreach (DbEntity dbEntity in ents.Values)
            {
                Pipe pipe = dbEntity as Pipe;
                if (pipe != null)
                {
                    // Flexible pipes and ducts left in the set get the LongestBendRoute setting
                    // turned on when they have FablicateSettings.
                    if (pipe.IsFlexiblePipe() || pipe.IsFlexibleDuct())
                    {
                        if (pipe.FablicateSettings != null)
                        {
                            string key = "LongestBendRoute";
                            pipe.FablicateSettings.set_Boolean(key, true);
                        }
                    }
                }
            }

            return ents;
        }

        /// <summary>
        /// 採番データーを使用しない配管系統ユニットに出力する
        /// </summary>
        /// <param name="fent">配管系統ユニット</param>
        /// <param name="SystematicName">系統名称</param>
        /// <param name="SystematicNumber">連番 ただし継手は常に 1が設定される 弁と機器の連番は付属品の番号形式による</param>
        /// <param name="beforeJoint">前に継手があるかどうか</param>
        /// <param name="nextJoint">後に継手があるかどうか</param>
        /// <param name="drawingSurface">該当矢視の図面</param>
        /// <param name="isSpiralDuct">スパイラルダクトかどうか</param>
        /// <param name="numberingType">採番種別</param>
        /// <returns>
        /// 採番されたエンティティ郡 エラーの場合はnull
        /// </returns>
        public static DbEntities FabricateUpdateEntities(FacilityEntity fent, string SystematicName, short SystematicNumber, bool beforeJoint, bool nextJoint, IDrawingSurface drawingSurface, bool isSpiralDuct, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType)
        {
            // Forwards with an empty sub-code and leaves every other argument unchanged.
            return FabricateUpdateEntities(fent, SystematicName, "", SystematicNumber, beforeJoint, nextJoint, drawingSurface, isSpiralDuct, numberingType);
        }

        /// <summary>
        /// 配管系統ユニットのユニット化を解除する
        /// </summary>
        /// <param name="fent">配管系統ユニット</param>
        /// <param name="numberingType">採番種別</param>
        /// <returns>
        /// ユニット化を解除した部品群
        /// </returns>
        public static DbEntities FabricateDeleteEntities(FacilityEntity fent, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType)
        {
            // Expands the unit the same way as FabricateUpdateEntities, then clears this numbering
            // type's fabricate data on every member that is not a pipe bend. Flexible bends are
            // skipped here too.
            ValleLia.Databases.DbEntities ents = new DbEntities();
            if (fent != null)
            {
                if (fent.IsDuct() && !fent.IsFlexibleDuct())
                {
                    ents.Add(fent);
                }
                else
                {
                    ents = fent.GetBendRouteEntities();
                }
            }

            if (ents != null)
            {
                foreach (DbEntity dbEntity in ents.Values)
                {
                    FacilityEntity fentOuput = dbEntity as FacilityEntity;
                    if (fentOuput != null && !fentOuput.IsPipeBend())
                    {
                        fentOuput.ClearFabricate(numberingType, true);
                    }
                }
            }

            // Returns the expanded set, which is null only when the bend-route expansion returned
            // null.
            return ents;
        }

        #region リストアップ後の後処理
        /// <summary>
        /// 重なっている名称を整理する
        /// </summary>
        /// <param name="outputNames">設定された系統名称一覧のディジョナリー キー名称</param>
        public void UpdateSystematicOverlap(Dictionary<string, string> outputNames)
        {
            // First, every system whose key is absent from outputNames is dropped. A null
            // outputNames skips this filter.
            if (outputNames != null)
            {
                // The keys to drop are collected first because the dictionary cannot change while
                // its keys are enumerated.
                Dictionary<string, string> removeNames = new Dictionary<string, string>();
                foreach (string name in systematics.Keys)
                {
                    if (!outputNames.ContainsKey(name))
                    {
                        removeNames[name] = name;
                        continue;
                    }
                }

                foreach (string name in removeNames.Keys)
                {
                    systematics.Remove(name);
                }
            }

            // Second, duplicates are merged. For each system not already absorbed, every later
            // system in enumeration order that Equals it is listed in its OverlapSystematicNames
            // and marked for deletion.
            Dictionary<string, string> deleteNames = new Dictionary<string, string>();
            Dictionary<string, string> overwriteNames = new Dictionary<string, string>();
            foreach (string name in systematics.Keys)
            {
                // overwriteNames holds every key visited so far, so the inner loop compares only
                // against later keys and each pair is tested once. Example: with keys A, B, C
                // where only A equals C, A records C, C is removed, and B records nothing.
                overwriteNames[name] = name;

                // A system already absorbed by an earlier one is not used as a base and keeps its
                // OverlapSystematicNames as they were, but it is removed below.
                if (!deleteNames.ContainsKey(name))
                {
                    YSystematic systematic = systematics[name];
                    systematic.OverlapSystematicNames.Clear();
                    foreach (string systematicName in systematics.Keys)
                    {
                        if (!overwriteNames.ContainsKey(systematicName))
                        {
                            if (systematic.Equals(systematics[systematicName]))
                            {
                                systematic.OverlapSystematicNames.Add(systematicName);
                                deleteNames[systematicName] = systematicName;
                                continue;
                            }
                        }
                    }
                }
            }

            // Deletions happen after both loops finish, so the enumerated dictionary is never
            // changed mid-loop.
            foreach (string name in deleteNames.Keys)
            {
                systematics.Remove(name);
            }

            GC.KeepAlive(this);
        }
        #endregion

        #region ソート関連
        /// <summary>
        /// 系統をソートする
        /// </summary>
        /// <param name="ySystematics">出力する系統名称を管理するクラス</param>
        /// <remarks>
        /// 系統のディジョナリーをソートします
        /// </remarks>
        public static void Sort(YSystematics ySystematics)
        {
            // Null input, or a null dictionary, does nothing. Otherwise the systems are copied
            // out, sorted with CompareSystematics, and re-added after Clear, relying on the
            // dictionary enumerating in that re-added order.
            if (ySystematics != null)
            {
                if (ySystematics.systematics != null)
                {
                    List<YSystematic> list = new List<YSystematic>();
                    foreach (YSystematic systematic in ySystematics.systematics.Values)
                    {
                        list.Add(systematic);
                    }

                    list.Sort(CompareSystematics);
                    ySystematics.systematics.Clear();
                    foreach (YSystematic systematic in list)
                    {
                        // Entries are re-keyed by Name here, not by name-and-sub-code.
                        ySystematics.systematics[systematic.Name] = systematic;
                    }
                }
            }
        }

        /// <summary>
        /// 系統をソートする
        /// </summary>
        /// <param name="ySystematicList">出力する系統名称のリスト</param>
        /// <param name="sortOtherOrder">指定された並び順以外も自然な順に並び変える場合はtrue</param>
        /// <param name="order">配列で並び変える順番</param>
        public static void Sort(List<YSystematic> ySystematicList, bool sortOtherOrder, string[] order)
        {
            // The systems named in order are pulled to the front in order's sequence, and the rest
            // are optionally sorted. Order entries are matched against Name plus the numbering
            // type's dictionary key, the form GetOrder(List) produces.
            if (ySystematicList != null)
            {
                List<YSystematic> systematicReordered = new List<YSystematic>();
                if (order != null && order.Length > 0)
                {
                    YSystematic targetSystematic;
                    int index;
                    for (int i = 0; i < order.Length; i++)
                    {
                        string s = order[i];
                        targetSystematic = null;
                        index = 0;
                        // Only the first matching system is taken for each entry, and entries that
                        // match nothing are ignored.
                        for (int j = 0; j < ySystematicList.Count; j++)
                        {
                            YSystematic value = ySystematicList[j];
                            if (string.Concat(value.Name, ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(value.NumberingType)) == s)
                            {
                                targetSystematic = value;
                                index = j;
                                break;
                            }
                        }

                        if (targetSystematic != null)
                        {
                            systematicReordered.Add(targetSystematic);
                            // The match is removed from the list, so a repeated order entry cannot
                            // pick the same system twice.
                            ySystematicList.RemoveAt(index);
                        }
                    }
                }

                if (sortOtherOrder)
                {
                    // List.Sort uses YSystematic's own default comparison, not CompareSystematics.
                    ySystematicList.Sort();
                }

                // Reversing and then inserting each item at index 0 leaves the front in order's
                // sequence. Example: order [B, A] gives [B, A], reversed to [A, B]; inserting A
                // and then B at 0 yields [B, A, rest].
                systematicReordered.Reverse();
                foreach (YSystematic systematic in systematicReordered)
                {
                    ySystematicList.Insert(0, systematic);
                }
            }
        }

        /// <summary>
        /// 系統をソートする
        /// </summary>
        /// <param name="systematics">出力する系統名称を管理していたディジョナリー</param>
        /// <param name="order">配列で並び変える順番</param>
        public static void Sort(Dictionary<string, YSystematic> systematics, string[] order)
        {
            // Systems whose keys appear in order are moved out first, the remaining systems are
            // always sorted, and the dictionary is rebuilt with the ordered ones first. Order
            // entries are compared with dictionary keys directly, the form GetOrder(YSystematics)
            // produces.
            if (systematics != null)
            {
                Dictionary<string, YSystematic> systematicReordered = new Dictionary<string, YSystematic>();
                if (order != null && order.Length > 0)
                {
                    for (int i = 0; i < order.Length; i++)
                    {
                        string s = order[i];
                        if (systematics.ContainsKey(s))
                        {
                            systematicReordered[s] = systematics[s];
                            systematics.Remove(s);
                        }
                    }
                }

                List<YSystematic> systematicList = new List<YSystematic>();
                foreach (YSystematic systematic in systematics.Values)
                {
                    systematicList.Add(systematic);
                }

                // The remaining systems use YSystematic's default comparison, and after Clear they
                // are re-added keyed by Name.
                systematicList.Sort();
                systematics.Clear();
                foreach (string name in systematicReordered.Keys)
                {
                    systematics[name] = systematicReordered[name];
                }

                foreach (YSystematic systematic in systematicList)
                {
                    systematics[systematic.Name] = systematic;
                }
            }
        }

        /// <summary>
        /// 系統をソートする
        /// </summary>
        /// <param name="ySystematics">出力する系統名称を管理するクラス</param>
        /// <param name="order">配列で並び変える順番</param>
        public static void Sort(YSystematics ySystematics, string[] order)
        {
            if (ySystematics != null)
            {
                Dictionary<string, YSystematic> systematics = ySystematics.systematics;
                if (systematics != null)
                {
                    // Non-spiral collections use the dictionary overload. The spiral branch
                    // repeats the same steps but re-keys the sorted rest by NameAndSubCode.
                    if (!ySystematics.isSpiralDuct)
                    {
                        Sort(systematics, order);
                    }
                    else
                    {
                        Dictionary<string, YSystematic> systematicReordered = new Dictionary<string, YSystematic>();
                        if (order != null && order.Length > 0)
                        {
                            for (int i = 0; i < order.Length; i++)
                            {
                                string s = order[i];
                                if (ySystematics.systematics.ContainsKey(s))
                                {
                                    systematicReordered[s] = ySystematics.systematics[s];
                                    ySystematics.systematics.Remove(s);
                                }
                            }
                        }

                        List<YSystematic> ySystematicList = new List<YSystematic>();
                        // The foreach casts every value to YSystematicForSpiralDuct, so every
                        // system in a spiral collection must be of that type or the loop throws
                        // InvalidCastException.
                        foreach (YSystematicForSpiralDuct systematic in ySystematics.systematics.Values)
                        {
                            ySystematicList.Add(systematic);
                        }

                        ySystematicList.Sort();
                        ySystematics.systematics.Clear();
                        foreach (string name in systematicReordered.Keys)
                        {
                            ySystematics.systematics[name] = systematicReordered[name];
                        }

                        foreach (YSystematicForSpiralDuct systematic in ySystematicList)
                        {
                            ySystematics.systematics[systematic.NameAndSubCode] = systematic;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 比較クラス
        /// </summary>
        /// <param name="systematic1">比較対象1</param>
        /// <param name="systematic2">比較対象2</param>
        /// <returns></returns>
        public static int CompareSystematics(YSystematic systematic1, YSystematic systematic2)
        {
            string rootString1 = null;
            int number1 = 0;
            string rootString2 = null;
            int number2 = 0;

            // Systems with equal names are ordered by numbering type and compare as 0 when that
            // matches too. Otherwise StringConvert.DivideStringNumber splits each name into a text
            // root and a number.
            if (systematic1.Name == systematic2.Name)
            {
                if (systematic1.NumberingType != systematic2.NumberingType)
                {
                    // Enum.CompareTo compares the underlying values of the two numbering types.
                    return ((Enum)systematic1.NumberingType).CompareTo(systematic2.NumberingType);
                }
                else
                {
                    return 0;
                }
            }
            {
                rootString1 = null;
                rootString2 = null;
                number1 = 0;
                number2 = 0;
                StringConvert.DivideStringNumber(systematic1.Name, ref rootString1, ref number1);
                StringConvert.DivideStringNumber(systematic2.Name, ref rootString2, ref number2);
            }

            // Different roots are ordered by string.CompareTo, which is culture-sensitive. Equal
            // roots are ordered by their numbers, so if the split gives root "X" with 2 and 10, X2
            // sorts before X10, unlike a plain string comparison.
            if (rootString1 != rootString2)
            {
                return rootString1.CompareTo(rootString2);
            }

            return number1.CompareTo(number2);
        }
        #endregion

        #region 順番管理用の配列作成用
        /// <summary>
        /// 系統名称リストから順序を求める
        /// </summary>
        /// <param name="ySystematicList">系統名称リスト</param>
        /// <returns>
        /// 順序を格納した配列
        /// </returns>
        public static string[] GetOrder(List<YSystematic> ySystematicList)
        {
            // A null list yields a one-element array holding an empty string rather than an empty
            // array.
            if (ySystematicList == null)
            {
                string[] empty = new string[1];
                empty[0] = "";
                return empty;
            }

            List<string> names = new List<string>();
            foreach (YSystematic systematic in ySystematicList)
            {
                string name = systematic.Name;
                YSystematicForSpiralDuct systematicSpiral = systematic as YSystematicForSpiralDuct;
                if (systematicSpiral != null)
                {
                    name = systematicSpiral.NameAndSubCode;
                }

                // Each entry is the name, or NameAndSubCode for spiral systems, followed by the
                // numbering type's dictionary key. Sort(List, bool, string[]) matches entries in
                // this suffixed form.
                name = name + ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(systematic.NumberingType);
                // A repeated entry is kept only once, at its first position.
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// 系統名称リストクラスから順序を求める
        /// </summary>
        /// <param name="ySystematics">系統名称リストクラス</param>
        /// <returns>
        /// 順序を格納した配列
        /// </returns>
        public static string[] GetOrder(YSystematics ySystematics)
        {
            // Entries follow dictionary enumeration order and carry no numbering-type suffix, so
            // they have the plain key form that Sort(Dictionary, string[]) matches.
            string[] order = new string[ySystematics.systematics.Count];
            int index = 0;
            string systematicName;
            YSystematicForSpiralDuct systematicSpiral;
            foreach (YSystematic systematic in ySystematics.systematics.Values)
            {
                systematicName = systematic.Name;
                systematicSpiral = systematic as YSystematicForSpiralDuct;
                if (systematicSpiral != null)
                {
                    systematicName = systematicSpiral.NameAndSubCode;
                }

                order[index] = systematicName;
                index++;
            }

            return order;
        }

        /// <summary>
        /// 系統名称リストクラスから順序を求める
        /// </summary>
        /// <returns>
        /// 順序を格納した配列
        /// </returns>
        public string[] GetOrder()
        {
            return GetOrder(this);
        }
        #endregion

        /// <summary>
        /// ユニットチャートで非表示表示されることを判定させ配管付属品に情報を設定する
        /// </summary>
        public void UpdateUnitChartHide()
        {
            // Each system works out and stores its own unit-chart hide state; nothing is collected
            // at this level.
            foreach (YSystematic systematic in systematics.Values)
            {
                systematic.UpdateUnitChartHide();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 系統名称を変更する
        /// </summary>
        /// <param name="oldName">名称</param>
        /// <param name="oldSubCode">サブコード</param>
        /// <param name="newName">新しい名称</param>
        /// <param name="newSubCode">新しいサブコード</param>
        /// <returns>
        /// 成功:true
        /// </returns>
        public bool Rename(string oldName, string oldSubCode, string newName, string newSubCode)
        {
            // In non-spiral mode the entry moves from oldName to newName and its Name is updated,
            // ignoring both sub-codes. An existing entry under newName is overwritten.
            if (!isSpiralDuct)
            {
                if (systematics.ContainsKey(oldName))
                {
                    YSystematic value = systematics[oldName];
                    systematics.Remove(oldName);
                    value.Name = newName;
                    systematics[newName] = value;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else
            {
                // Spiral keys join name and sub-code through CreateSystematicsKey. Example: old
                // ("S1", "A") is looked up as "S1-A", and the new pair forms the new key the same
                // way.
                string systematicKey = CreateSystematicsKey(oldName, oldSubCode);
                if (systematics.ContainsKey(systematicKey))
                {
                    YSystematicForSpiralDuct systematicForSpiralDuct = systematics[systematicKey] as YSystematicForSpiralDuct;
                    // An entry under the key that is not a spiral system returns false and leaves
                    // the dictionary unchanged.
                    if (systematicForSpiralDuct == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    systematics.Remove(systematicKey);
                    systematicForSpiralDuct.Name = newName;
                    systematicForSpiralDuct.SubCode = newSubCode;
                    string newSystematicKey = CreateSystematicsKey(newName, newSubCode);
                    systematics[newSystematicKey] = systematicForSpiralDuct;
                    GC.KeepAlive(this);
                    return true;
                }
            }

            // Reached when the old key is not found in either mode; nothing is changed.
            return false;
        }

        /// <summary>
        /// 系統名称を変更する
        /// </summary>
        /// <param name="oldName">名称</param>
        /// <param name="newName">新しい名称</param>
        /// <returns>
        /// 成功:true
        /// </returns>
        public bool Rename(string oldName, string newName)
        {
            // Both sub-codes are empty, so in spiral mode the keys reduce to the bare names.
            string s = "";
            return Rename(oldName, s, newName, s);
        }

        /// <summary>
        /// リスト型に変更する
        /// </summary>
        /// <returns>
        /// 管理していた系統名称リスト
        /// </returns>
        public List<YSystematic> ToList()
        {
            // A new list in dictionary enumeration order; changing it does not change the
            // dictionary.
            List<YSystematic> list = new List<YSystematic>();
            foreach (YSystematic systematic in systematics.Values)
            {
                list.Add(systematic);
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// リスト型の系統名称管理で一覧を更新する
        /// </summary>
        /// <param name="list">系統名称リスト</param>
        public void SetList(List<YSystematic> list)
        {
            // Adds only systems whose numbering type maps to the same dictionary key as this
            // instance's type. Each is keyed by Name, or NameAndSubCode for spiral systems, and an
            // existing key is kept rather than replaced.
            foreach (YSystematic systematic in list)
            {
                if (ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(systematic.NumberingType) == ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(numberingType))
                {
                    string key = systematic.Name;
                    YSystematicForSpiralDuct systematicSpiral = systematic as YSystematicForSpiralDuct;
                    if (systematicSpiral != null)
                    {
                        key = systematicSpiral.NameAndSubCode;
                    }

                    if (!systematics.ContainsKey(key))
                    {
                        systematics.Add(key, systematic);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 採番タイプを比較する
        /// </summary>
        /// <param name="numberingType0">比較対象1</param>
        /// <param name="numberingType1">比較対象2</param>
        /// <returns>
        /// 一致:true
        /// </returns>
        public static bool EqualsNumberingType(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType0, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType1)
        {
            // UnitGroup and PipeSingle match only themselves, while any two other types match each
            // other. Example: (Pipe, Pipe) is true, (Pipe, UnitGroup) is false and (UnitGroup,
            // PipeSingle) is false.
            switch (numberingType0)
            {
                case ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.UnitGroup:
                case ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeSingle:
                    if (numberingType0 == numberingType1)
                    {
                        return true;
                    }

                    break;
                default:
                    switch (numberingType1)
                    {
                        case ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.UnitGroup:
                        case ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeSingle:
                            break;
                        default:
                            return true;
                    }

                    break;
            }

            return false;
        }

        #region 採番対象
        /// <summary>
        /// 採番対象かどうかを判別する
        /// </summary>
        /// <param name="entity">図面対象</param>
        /// <param name="isPipeSingleNumberingType">単管採番タイプで採番する場合はtrue</param>
        /// <returns>
        /// 採番対象:true
        /// </returns>
        public static bool CanNumberingRoute(DbEntity entity, bool isPipeSingleNumberingType)
        {
            // Entities that are not FacilityEntity, and electric entities, are never numbered.
            // Ducts continue only when their entity type is spiral or flexible duct.
            FacilityEntity fent = entity as FacilityEntity;
            if (fent != null)
            {
                if (fent.IsElectric())
                {
                    return false;
                }
                else if (fent.IsDuct())
                {
                    if (fent.EntityType != "Facility.Pipe.SpiralDuct" && fent.EntityType != "Facility.Pipe.FlexibleDuct")
                    {
                        return false;
                    }
                }

                // This is an exact runtime-type check, so only objects whose type is Pipe itself
                // take this branch, not subclasses.
                if (fent.GetType() == typeof(Pipe))
                {
                    Pipe pipe = (Pipe)fent;
                    // A pipe needs both chain items. It is rejected when it is an inversion route,
                    // or when it is not a display primitive and either end has ConnectEnd set.
                    if (pipe.get_ChainedItem(1) != null && pipe.get_ChainedItem(2) != null)
                    {
                        if (pipe.IsInversionRoute())
                        {
                            return false;
                        }

                        if (!pipe.IsDisplayPrimitive())
                        {
                            if (pipe.get_ChainedItem(1).ConnectEnd || pipe.get_ChainedItem(2).ConnectEnd)//空のチェーンにつながっているかどうか
                            {
                                return false;
                            }
                        }

                        return true;
                    }

                    return false;
                }
                else if (fent.IsNipple())
                {
                    // A nipple needs a container node and at least one attached pipe. The pipes
                    // are gathered into a DbEntities only to find the pipes on the node's parent
                    // and first-branch sides.
                    ContainerNode containerNode = fent.GetContainerNode();
                    if (containerNode == null)
                    {
                        return false;
                    }

                    List<FacilityEntity> pipes = fent.GetPipes();
                    if (pipes == null || pipes.Count == 0)
                    {
                        return false;
                    }

                    DbEntities ents = new DbEntities();
                    foreach (FacilityEntity fentP in pipes)
                    {
                        ents.Add(fentP);
                    }

                    //親側の取得をしてチップノードかの判定を行い
                    //そのまわりに配管があるかどうかを再取得する
                    if (containerNode.GetRouteNodeOfParentSide() != null && (containerNode.Parent.ID == 0 || !containerNode.Parent.Movement.IsNotch()))
                    {
                        //パイプの判定
                        Pipe pipe = ents.Find(containerNode.GetRouteNodeOfParentSide().ID) as Pipe;
                        // A parent-side pipe rules the nipple out when its end points are apart,
                        // or when they coincide and both ends are "メス". Coinciding ends with any
                        // other insert pair keep it numberable.
                        if (pipe != null)
                        {
                            Point endPoint = pipe.get_ChainedItem(2).Point;
                            Point startPoint = pipe.get_ChainedItem(1).Point;
                            if (startPoint.IsNear(endPoint))
                            {
                                if (pipe.get_ChainedItem(1).InsertTypeName == "メス" && pipe.get_ChainedItem(2).InsertTypeName == "メス")
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }

                        }
                    }

                    //分岐側の取得をしてチップノードかの判定を行い
                    //そのまわりに配管があるかどうかを再取得する
                    if (containerNode.GetRouteNodeOfBranchSide(0) != null && (containerNode.get_Branch(0).ID == 0 || !containerNode.get_Branch(0).Movement.IsNotch()))
                    {
                        //パイプの判定
                        Pipe pipe = ents.Find(containerNode.GetRouteNodeOfBranchSide(0).ID) as Pipe;
                        // The first-branch side is checked by the same rule, and only when that
                        // branch node is not a notch or has ID 0.
                        if (pipe != null)
                        {
                            Point endPoint = pipe.get_ChainedItem(2).Point;
                            Point startPoint = pipe.get_ChainedItem(1).Point;
                            if (startPoint.IsNear(endPoint))
                            {
                                if (pipe.get_ChainedItem(1).InsertTypeName == "メス" && pipe.get_ChainedItem(2).InsertTypeName == "メス")
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }

                    // With no disqualifying pipe on either side the nipple counts as numberable.
                    return true;
                }
                else
                {
                    // Other entity types are numberable only under single-pipe numbering, and only
                    // when their exact type is Joint, Valve or Separator.
                    if (isPipeSingleNumberingType)
                    {
                        return CanNumberingJointValveForSingle(fent);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 指定エンティティが部品の検索中に該当するかをチェックします（マルチ型）
        /// </summary>
        /// <param name="entity">エンティティ情報</param>
        /// <returns>
        /// 該当:true
        /// </returns>
        public bool FindEntitiesCallbackNumberinged(DbEntity entity)
        {
            // Matches entities with a system name under this instance's numbering type that are
            // neither duct units nor spiral duct units. Because it reads the instance field, it
            // can serve as a per-instance search predicate.
            FacilityEntity fent = entity as FacilityEntity;
            if (fent != null)
            {
                if (!fent.YFablicateDuctUnit && !fent.YFablicateSpiralDuctUnit)
                {
                    if (!string.IsNullOrEmpty(fent.get_SystematicName(numberingType)))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 指定エンティティが部品の検索中に該当するかをチェックします（スパイラルダクトのマルチ型）
        /// </summary>
        /// <param name="entity">エンティティ情報</param>
        /// <returns>
        /// 該当:true
        /// </returns>
        public bool FindEntitiesCallbackNumberingedForSpiralDuct(DbEntity entity)
        {
            // The spiral counterpart requires YFablicateSpiralDuctUnit to be set while
            // YFablicateDuctUnit is clear, together with a system name under this numbering type.
            FacilityEntity fent = entity as FacilityEntity;
            if (fent != null)
            {
                if (!fent.YFablicateDuctUnit && fent.YFablicateSpiralDuctUnit)
                {
                    if (!string.IsNullOrEmpty(fent.get_SystematicName(numberingType)))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region ユニットチャートから除外する継手部品の洗い出し
        /// <summary>
        /// 同系統である物をユニットチャートから除外するために、使用している継手のリストを返却する
        /// </summary>
        /// <returns>全系統で使用している継手のIDを集めたもの</returns>
        public HashSet<uint> GetAllUsedJointsID()
        {
            // Joint IDs are unioned across all systems, so a joint used by several systems appears
            // once. No systems gives an empty set.
            HashSet<uint> ids = new HashSet<uint>();
            foreach (YSystematic systematic in systematics.Values)
            {
                HashSet<uint> temp = systematic.GetAllUsedJointsIDHashSet();
                ids.UnionWith(temp);
            }

            GC.KeepAlive(this);
            return ids;
        }
        #endregion

        #region 配管付属品のマルチ化とシングル化の判定
        /// <summary>
        /// 配管付属品が複線化したり、ユニット化されているかを結合可能配管付属品の範囲で判定する
        /// </summary>
        /// <param name="fent">図面対象</param>
        /// <returns>
        /// ユニット化されている:true
        /// </returns>
        public static bool CanNumberingJointValveForUnit(FacilityEntity fent)
        {
            // Accepts only an exact runtime type of Joint, Valve, Packing or Separator; subclasses
            // and null are rejected.
            if (fent == null)
            {
                return false;
            }

            if (fent.GetType() != typeof(Joint) && fent.GetType() != typeof(Valve) && fent.GetType() != typeof(Packing) && fent.GetType() != typeof(Separator))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 配管付属品が複線化したり、ユニット化されているかを結合可能配管付属品の範囲で判定する
        /// </summary>
        /// <param name="fent">図面対象</param>
        /// <returns>
        /// ユニット化されている:true
        /// </returns>
        public static bool CanNumberingJointValveForSingle(FacilityEntity fent)
        {
            // Same exact-type test as the unit version but without Packing, so under single
            // numbering packings are not numberable.
            if (fent == null)
            {
                return false;
            }

            if (fent.GetType() != typeof(Joint) && fent.GetType() != typeof(Valve) && fent.GetType() != typeof(Separator))
            {
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// 名前からキーになる文字列を返却する
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="subCode">サブコード</param>
        /// <returns>
        /// キーになる文字列
        /// </returns>
        public static string CreateSystematicsKey(string name, string subCode)
        {
            // A null or empty sub-code returns the name unchanged. Otherwise the name and sub-code
            // are joined with a hyphen, for example ("S1", "2") gives "S1-2".
            string name2 = name;
            if (!string.IsNullOrEmpty(subCode))
            {
                name2 = name + "-" + subCode;
            }

            return name2;
        }
    }
}
