/*
 * Records confirmation state for a search panel: one beam flag, plus a flag for each crossing
 * entity key within each fire compartment key. Both are stored as ConditionTypes values and
 * exposed as bools through BeamComfirmed and a two-key indexer. Copy and Clone duplicate both
 * levels of the nested map. Read and Write move the state through a DictionaryReader and
 * DictionaryWriter, using a key layout the two methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// 検索パネルの条件情報。
    /// </summary>
    [Serializable]
    public class SearchPanelConditionInfo
    {
        /// <summary>
        /// Only these two values are mapped to and from bool, and Comfirmed means true.
        /// </summary>
        public enum ConditionTypes
        {
            Unconfirmed = 0,
            Comfirmed = 1,
        }

        /// <summary>
        /// 梁の条件を保持する。
        /// </summary>
        private ConditionTypes beamCondition = ConditionTypes.Unconfirmed;

        /// <summary>
        /// 火災区域貫通部の条件を保持する。
        /// </summary>
        Dictionary<EntityKey, Dictionary<EntityKey, ConditionTypes>> firePenetrationComfirmed;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SearchPanelConditionInfo()
        {
        }

        /// <summary>
        /// 梁の確認を取得設定する。
        /// </summary>
        public bool BeamComfirmed
        {
            // Any value other than Comfirmed reads as false.
            get { return this.beamCondition == ConditionTypes.Comfirmed; }
            set { this.beamCondition = value ? ConditionTypes.Comfirmed : ConditionTypes.Unconfirmed; }
        }

        /// <summary>
        /// 火災区域貫通部の確認を取得設定する。
        /// </summary>
        /// <param name="fireCompartmentID">防火区画のIDを指定する。</param>
        /// <param name="crossEntityID">貫通物のエンティティIDを指定する。</param>
        /// <returns>取得の場合は、設定されたフラグを返す。設定の場合は、フラグを指定する。</returns>
        [IndexerName("FirePenetrationComfirmed")]
        public bool this[EntityKey fireCompartmentID, EntityKey crossEntityID]
        {
            // Because of the IndexerName attribute, languages other than C# see this indexer as a
            // property named FirePenetrationComfirmed; C# callers still write info[compartment,
            // cross].
            get
            {
                // The map starts out null and is created on first access, even by the getter, so a
                // plain read leaves an empty map where there was none.
                if (this.firePenetrationComfirmed == null)
                {
                    this.firePenetrationComfirmed = new Dictionary<EntityKey, Dictionary<EntityKey, ConditionTypes>>();
                }
                // A missing compartment or crossing entity reads as false, the same as
                // Unconfirmed.
                if (this.firePenetrationComfirmed.ContainsKey(fireCompartmentID))
                {
                    var dic = this.firePenetrationComfirmed[fireCompartmentID];
                    if (dic.ContainsKey(crossEntityID))
                    {
                        var result = dic[crossEntityID] == ConditionTypes.Comfirmed;
                        GC.KeepAlive(this);
                        return result;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            set
            {
                if (this.firePenetrationComfirmed == null)
                {
                    this.firePenetrationComfirmed = new Dictionary<EntityKey, Dictionary<EntityKey, ConditionTypes>>();
                }
                // Both inner branches store the flag, so setting creates a missing entry. Setting
                // false stores Unconfirmed rather than removing the entry.
                if (this.firePenetrationComfirmed.ContainsKey(fireCompartmentID))
                {
                    var dic = this.firePenetrationComfirmed[fireCompartmentID];
                    if (dic.ContainsKey(crossEntityID))
                    {
                        dic[crossEntityID] = value ? ConditionTypes.Comfirmed : ConditionTypes.Unconfirmed;
                    }
                    else
                    {
                        dic[crossEntityID] = value ? ConditionTypes.Comfirmed : ConditionTypes.Unconfirmed;
                    }
                }
                else
                {
                    // A new compartment gets its own inner map holding just this one entry.
                    var dic = new Dictionary<EntityKey, ConditionTypes>();
                    dic[crossEntityID] = value ? ConditionTypes.Comfirmed : ConditionTypes.Unconfirmed;
                    this.firePenetrationComfirmed[fireCompartmentID] = dic;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// コピー。
        /// </summary>
        /// <param name="source"></param>
        public void Copy(SearchPanelConditionInfo source)
        {
            // A null source leaves this object unchanged.
            if (source != null)
            {
                this.beamCondition = source.beamCondition;
                // When the source has no fire penetration map, this object's map is also set to
                // none.
                if (source.firePenetrationComfirmed != null)
                {
                    // Existing entries are cleared and each inner map is rebuilt as a new
                    // dictionary, so later changes to either object's inner maps do not reach the
                    // other.
                    if (this.firePenetrationComfirmed != null)
                    {
                        this.firePenetrationComfirmed.Clear();
                    }
                    else
                    {
                        this.firePenetrationComfirmed = new Dictionary<EntityKey, Dictionary<EntityKey, ConditionTypes>>();
                    }
                    foreach (var fireCompartmentID in source.firePenetrationComfirmed.Keys)
                    {
                        var srcDic = source.firePenetrationComfirmed[fireCompartmentID];
                        var dic = new Dictionary<EntityKey, ConditionTypes>();
                        foreach (var crossID in srcDic.Keys)
                        {
                            dic.Add(crossID, srcDic[crossID]);
                        }
                        this.firePenetrationComfirmed.Add(fireCompartmentID, dic);
                    }
                }
                else
                {
                    this.firePenetrationComfirmed = null;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// クローン。
        /// </summary>
        /// <returns></returns>
        public SearchPanelConditionInfo Clone()
        {
            // Clone relies on Copy for the two-level copy of the nested map.
            var info = new SearchPanelConditionInfo();
            info.Copy(this);
            return info;
        }

        /// <summary>
        /// key is a prefix put in front of every entry name, so several instances can share one
        /// reader under different prefixes.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadEnum(key + "BeamCondition", ref this.beamCondition);
            int fireCompartmentCount = 0;
            reader.ReadInt32(key + "FirePenetrationComfirmed.Count1", ref fireCompartmentCount);
            // The beam condition and the count are read first. A negative count leaves the current
            // map as it is, while zero or more clears or creates the map before reading.
            if (fireCompartmentCount >= 0)
            {
                if (this.firePenetrationComfirmed != null)
                {
                    this.firePenetrationComfirmed.Clear();
                }
                else
                {
                    this.firePenetrationComfirmed = new Dictionary<EntityKey, Dictionary<EntityKey, ConditionTypes>>();

                }
                for (int cpt1 = 0; cpt1 < fireCompartmentCount; ++cpt1)
                {
                    // Compartments are found by position, while their crossing entities and
                    // conditions are found through the compartment's ExternalID and EntityID. With
                    // key "P.", compartment 0 having ExternalID 3 and EntityID 7, and its first
                    // crossing entity having ExternalID 3 and EntityID 12, the keys read are
                    // "P.FirePenetrationComfirmed.0.EntityKey",
                    // "P.FirePenetrationComfirmed.Count1.0.Count2",
                    // "P.FirePenetrationComfirmed.3_7.EntityKey.0" and
                    // "P.FirePenetrationComfirmed.3_7_3_12".
                    EntityKey fireCompartmentID = EntityKey.Empty;
                    reader.ReadEntityKey(key + "FirePenetrationComfirmed." + cpt1 + ".EntityKey", ref fireCompartmentID);
                    var dic = new Dictionary<EntityKey, ConditionTypes>();
                    int crossEntityCount = 0;
                    reader.ReadInt32(key + "FirePenetrationComfirmed.Count1." + cpt1 + ".Count2", ref crossEntityCount);
                    for (int cpt2 = 0; cpt2 < crossEntityCount; ++cpt2)
                    {
                        EntityKey crossEntityID = EntityKey.Empty;
                        reader.ReadEntityKey(key + "FirePenetrationComfirmed." + fireCompartmentID.ExternalID + "_" + fireCompartmentID.EntityID + ".EntityKey." + cpt2, ref crossEntityID);
                        ConditionTypes comfirmed = ConditionTypes.Unconfirmed;
                        reader.ReadEnum(key + "FirePenetrationComfirmed." + fireCompartmentID.ExternalID + "_" + fireCompartmentID.EntityID + "_" + crossEntityID.ExternalID + "_" + crossEntityID.EntityID, ref comfirmed);
                        // Indexer assignment rather than Add, so a repeated crossing key keeps the
                        // later value instead of throwing.
                        dic[crossEntityID] = comfirmed;
                    }
                    // A compartment key read twice likewise replaces its earlier inner map.
                    this.firePenetrationComfirmed[fireCompartmentID] = dic;
                }
            }
            GC.KeepAlive(this);
        }

        public void Write(DictionaryWriter writer, string key)
        {
            ConditionTypes beamComfirmed = this.beamCondition;
            writer.WriteEnum(key + "BeamCondition", beamComfirmed);
            // A null map writes no Count1 or entry keys at all, so only BeamCondition is written.
            if (this.firePenetrationComfirmed != null)
            {
                writer.WriteInt32(key + "FirePenetrationComfirmed.Count1", this.firePenetrationComfirmed.Count);
                int cpt1 = 0;
                // cpt1 and cpt2 follow the dictionaries' enumeration order and produce exactly the
                // keys Read looks up, so Write followed by Read with the same key restores the
                // map.
                foreach (var fireCompartmentID in this.firePenetrationComfirmed.Keys)
                {
                    writer.WriteEntityKey(key + "FirePenetrationComfirmed." + cpt1 + ".EntityKey", fireCompartmentID);
                    var dic = this.firePenetrationComfirmed[fireCompartmentID];
                    writer.WriteInt32(key + "FirePenetrationComfirmed.Count1." + cpt1 + ".Count2", dic.Count);
                    int cpt2 = 0;
                    foreach (var crossEntityID in dic.Keys)
                    {
                        writer.WriteEntityKey(key + "FirePenetrationComfirmed." + fireCompartmentID.ExternalID + "_" + fireCompartmentID.EntityID + ".EntityKey." + cpt2, crossEntityID);
                        var comfirmed = dic[crossEntityID];
                        writer.WriteEnum(key + "FirePenetrationComfirmed." + fireCompartmentID.ExternalID + "_" + fireCompartmentID.EntityID + "_" + crossEntityID.ExternalID + "_" + crossEntityID.EntityID, comfirmed);
                        ++cpt2;
                    }
                    ++cpt1;
                }
            }
            GC.KeepAlive(this);
        }
    }
}
