/*
 * Turns a sequence of parent-to-entity links into a tree of parts joined by pipe bends, then
 * answers queries about that tree. AddRange walks the links and groups them into chains, where a
 * run of bends collapses to the latest bend. Each finished chain is built into a DradaVanTreeNode
 * subtree by CreateDradaVanTreeNode, and AddToDradaVanTreeNode either makes it the root or grafts
 * it onto a matching node. When the links include an outdoor air-conditioning part, the tree's
 * route info and part types are updated and AddPartsDict indexes the typed parts into partsDict.
 * The query methods then read partsDict or partsTree, and SetTreeView mirrors the tree into a
 * WinForms TreeView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using static ValleLia.Entities.Facility.Container;
using ValleLia.Entities.General;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public class DradaVanEntityChainInfoList
    {
        /// <summary>
        /// Entry of partsDict: the part's entity and its air-conditioning side, left null when the
        /// tree node's part type is neither indoor nor outdoor.
        /// </summary>
        private class PartsItem
        {
            public FacilityEntity fEntity;

            public AirConditionType? AirConditionType;
        }

        private enum AirConditionType
        {
            Indoor,
            Outdoor
        }


        /// <summary>
        /// Owning route info; its Parent supplies the parts and room dictionaries and the XPath
        /// context used to build nodes.
        /// </summary>
        private DradaVanRouteInfo parent;

        /// <summary>
        /// Root of the parts tree; null until a chain has been added, and reset to null at the
        /// start of each AddRange.
        /// </summary>
        private DradaVanTreeNode partsTree;

        /// <summary>
        /// Parts of partsTree keyed by entity key, filled only when AddRange sees an outdoor part;
        /// most queries read this rather than the tree.
        /// </summary>
        private EntityKeyDictionary<PartsItem> partsDict;

        private DradaVanPartsDictionary DradavanDict => parent.Parent.DradavanDict;

        private DradaVanRoomDictionary RoomDict => parent.Parent.RoomDict;

        private XPathNavigator XPathRoot => parent.Parent.XPathRoot;

        private XmlNamespaceManager XmlnsMngr => parent.Parent.XmlnsMngr;

        public DradaVanEntityChainInfoList(DradaVanRouteInfo parent)
        {
            this.parent = parent;
            partsDict = new EntityKeyDictionary<PartsItem>();
        }

        /// <summary>
        /// Returns true only when at least one link touches an outdoor air-conditioning part;
        /// otherwise a tree may still be built but partsDict is not filled. A chain starts as
        /// [Parent, Entity]. While its length is even and its last element is a bend or bend route,
        /// a following link whose Parent is that element extends it: another bend replaces the last
        /// element, anything else is appended and makes the length odd. Example: links
        /// (A,B1),(B1,B2),(B2,C) give [A,B2,C].
        /// </summary>
        public bool AddRange(List<EntityChainInfo> collection)
        {
            List<FacilityEntity> chain = new List<FacilityEntity>();
            List<List<FacilityEntity>> pendingChains = new List<List<FacilityEntity>>();
            partsTree = null;
            bool hasOutdoorParts = false;
            bool hasIndoorParts = false;
            bool afterQuestionParts = false;

            // Each link is classified once: an outdoor match takes precedence, so the indoor check
            // runs only for links that are not outdoor.
            foreach (EntityChainInfo item in collection)
            {
                if (parent.Parent.DradavanDict.IsAirConditionOutdoorParts(item.Parent) || parent.Parent.DradavanDict.IsAirConditionOutdoorParts(item.Entity))
                {
                    hasOutdoorParts = true;
                }
                else if (parent.Parent.DradavanDict.IsAirConditionIndoorParts(item.Parent) || parent.Parent.DradavanDict.IsAirConditionIndoorParts(item.Entity))
                {
                    hasIndoorParts = true;
                }

                if (chain.Count > 0)
                {
                    // Even length means the chain ends at its opening pair or at a bend, so it can
                    // grow only through that last element.
                    if (chain.Count % 2 == 0)
                    {
                        FacilityEntity facilityEntity = chain[chain.Count - 1];
                        EntityKey entityKey = facilityEntity.EntityKey;
                        if (item.Parent.EntityKey == entityKey && (facilityEntity.IsPipeBendRoute() || facilityEntity.IsPipeBend()))
                        {
                            if (item.Entity.IsPipeBendRoute() || item.Entity.IsPipeBend())
                            {
                                FacilityEntity entity = item.Entity;
                                // Consecutive bends collapse: only the most recent bend is kept,
                                // so the length stays even.
                                chain[chain.Count - 1] = entity;
                                continue;
                            }

                            chain.Add(item.Entity);
                            // A question part at the end lets one more link be appended from it
                            // while the length is odd.
                            afterQuestionParts = item.Entity.IsQuestionParts();
                            continue;
                        }

                        // An even chain that cannot grow is not turned into tree nodes.
                        pendingChains.Add(chain);
                    }
                    else
                    {
                        // Odd length means a part closes the chain. After a question part, the
                        // next link is appended only if its Parent is that part, and either way
                        // that link does not start a new chain.
                        if (afterQuestionParts)
                        {
                            EntityKey entityKey2 = chain[chain.Count - 1].EntityKey;
                            if (item.Parent.EntityKey == entityKey2)
                            {
                                chain.Add(item.Entity);
                            }

                            afterQuestionParts = false;
                            continue;
                        }

                        // Any other link ends the odd chain, which is added to the tree before the
                        // chain restarts from this link.
                        AddToDradaVanTreeNode(chain);
                    }
                }

                // The same list object is reused, so any in-place reversal done by
                // AddToDradaVanTreeNode is discarded here.
                chain.Clear();
                chain.Add(item.Parent);
                chain.Add(item.Entity);
            }

            // The last chain is flushed only when an outdoor part was seen; with indoor parts too
            // it needs an odd length as in the loop, without them it is added whatever its length.
            if (hasOutdoorParts)
            {
                if (hasIndoorParts)
                {
                    if (chain.Count > 0)
                    {
                        if (chain.Count % 2 == 0)
                        {
                            pendingChains.Add(chain);
                        }
                        else
                        {
                            AddToDradaVanTreeNode(chain);
                        }
                    }
                }
                else if (chain.Count > 0)
                {
                    AddToDradaVanTreeNode(chain);
                }

                DradaVanTreeNode dradaVanTreeNode = partsTree;
                if (dradaVanTreeNode != null)
                {
                    // Part types are set before AddPartsDict because it reads each node's PType.
                    dradaVanTreeNode.UpdateRouteInfo();
                    partsTree.UpdatePartsType(parent.Parent.DradavanDict);
                    AddPartsDict(partsTree);
                }

                return true;
            }

            return false;
        }

        public bool ContainsParts(EntityKey key)
        {
            return partsDict.ContainsKey(key);
        }

        public bool ContainsParts(FacilityEntity fent)
        {
            EntityKey key = fent.EntityKey;
            return partsDict.ContainsKey(key);
        }

        /// <summary>
        /// Linear scan: true when any indexed part, typed or not, lies in the room with this key
        /// according to the room dictionary.
        /// </summary>
        public bool ContainsRoom(EntityKey key)
        {
            foreach (PartsItem value in partsDict.Values)
            {
                Zone belongRoomEntity = parent.Parent.RoomDict.GetBelongRoomEntity(value.fEntity);
                if (belongRoomEntity != null && belongRoomEntity.EntityKey == key)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Equal when both trees are null or compare equal node by node, and both partsDicts hold
        /// the same keys with the same indoor or outdoor side for each key.
        /// </summary>
        public bool IsEquals(DradaVanEntityChainInfoList others)
        {
            if (partsTree is DradaVanTreeNode dradaVanTreeNode && others.partsTree is DradaVanTreeNode dradaVanTreeNode2)
            {
                if (!dradaVanTreeNode.IsEquals(dradaVanTreeNode2))
                {
                    return false;
                }
            }
            else if (partsTree != null || others.partsTree != null)
            {
                return false;
            }

            int count = others.partsDict.Count;
            if (partsDict.Count != count)
            {
                return false;
            }

            foreach (EntityKey key in partsDict.Keys)
            {
                if (!others.partsDict.ContainsKey(key))
                {
                    return false;
                }

                PartsItem partsItem = partsDict[key];
                PartsItem partsItem2 = others.partsDict[key];
                if (partsItem.AirConditionType != partsItem2.AirConditionType)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Order follows partsDict enumeration; entries with a null side are returned by neither
        /// this method nor GetIndoorParts.
        /// </summary>
        public DradaVanFacilityEntityList GetOutdoorParts()
        {
            DradaVanFacilityEntityList dradaVanFacilityEntityList = new DradaVanFacilityEntityList();
            foreach (PartsItem value in partsDict.Values)
            {
                if (value.AirConditionType.HasValue && value.AirConditionType == AirConditionType.Outdoor)
                {
                    dradaVanFacilityEntityList.Add(value.fEntity);
                }
            }

            return dradaVanFacilityEntityList;
        }

        /// <summary>
        /// Keeps indoor parts whose room, looked up in the room dictionary, has this key; parts
        /// without a room are dropped.
        /// </summary>
        public DradaVanFacilityEntityList GetIndoorParts(EntityKey roomID)
        {
            DradaVanFacilityEntityList dradaVanFacilityEntityList = new DradaVanFacilityEntityList();
            foreach (FacilityEntity indoorPart in GetIndoorParts())
            {
                Zone belongRoomEntity = parent.Parent.RoomDict.GetBelongRoomEntity(indoorPart);
                if (belongRoomEntity != null && belongRoomEntity.EntityKey == roomID)
                {
                    dradaVanFacilityEntityList.Add(indoorPart);
                }
            }

            return dradaVanFacilityEntityList;
        }

        public DradaVanFacilityEntityList GetIndoorParts()
        {
            DradaVanFacilityEntityList dradaVanFacilityEntityList = new DradaVanFacilityEntityList();
            foreach (PartsItem value in partsDict.Values)
            {
                if (value.AirConditionType.HasValue && value.AirConditionType == AirConditionType.Indoor)
                {
                    dradaVanFacilityEntityList.Add(value.fEntity);
                }
            }

            return dradaVanFacilityEntityList;
        }

        /// <summary>
        /// Empty when no tree was built; otherwise delegates to the root with a null argument.
        /// </summary>
        public List<string> GetDisconnectToParts()
        {
            if (partsTree is DradaVanTreeNode dradaVanTreeNode)
            {
                return dradaVanTreeNode.GetDisconnectToParts(null);
            }

            return new List<string>();
        }

        /// <summary>
        /// Collects GUIDs at the outdoor boundary of the node with this key, and only when that
        /// node has an area type other than Outdoor. From the node itself it takes the first route
        /// ID when its parent side is an outdoor path; from each child on an outdoor path it takes
        /// that child's last route ID. IDs are resolved in the entity's database, those without
        /// GUID enabled are skipped and each GUID is kept once. Empty when the key is not in the
        /// tree.
        /// </summary>
        public StringCollection GetOutdoorSideGUID(EntityKey key)
        {
            StringCollection stringCollection = new StringCollection();
            DradaVanTreeNode dradaVanTreeNode = null;
            if (partsTree != null)
            {
                dradaVanTreeNode = partsTree.Find(key);
            }

            if (dradaVanTreeNode != null && dradaVanTreeNode.AcAreaType.HasValue && dradaVanTreeNode.AcAreaType.Value != DradaVanTreeNode.AirConditionAreaType.Outdoor)
            {
                if (dradaVanTreeNode.IsParentOutdoorAreaPath() && dradaVanTreeNode.RouteToThisIDs.Count > 0 && dradaVanTreeNode.fEntity != null)
                {
                    EntityKey key2 = dradaVanTreeNode.RouteToThisIDs[0];
                    DbEntity dbEntity = dradaVanTreeNode.fEntity.Database.FindEntity(key2);
                    if (dbEntity != null && dbEntity.EnableGUID)
                    {
                        string guid = dbEntity.GUID;
                        if (!stringCollection.Contains(guid))
                        {
                            stringCollection.Add(guid);
                        }
                    }
                }

                foreach (DradaVanTreeNode node in dradaVanTreeNode.Nodes)
                {
                    if (!node.IsChildOutdoorAreaPath() || !dradaVanTreeNode.AcAreaType.HasValue || dradaVanTreeNode.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor || node.RouteToThisIDs.Count <= 0 || node.fEntity == null)
                    {
                        continue;
                    }

                    EntityKey key3 = node.RouteToThisIDs.Last();
                    DbEntity dbEntity2 = node.fEntity.Database.FindEntity(key3);
                    if (dbEntity2 == null || !dbEntity2.EnableGUID)
                    {
                        continue;
                    }

                    string guid2 = dbEntity2.GUID;
                    if (!stringCollection.Contains(guid2))
                    {
                        stringCollection.Add(guid2);
                    }
                }
            }

            return stringCollection;
        }

        /// <summary>
        /// An empty result when no tree exists spares callers a null check.
        /// </summary>
        public Dictionary<DradaVanJointType, DradaVanPartsInfos> GetJointInfos()
        {
            if (partsTree is DradaVanTreeNode dradaVanTreeNode)
            {
                return dradaVanTreeNode.GetJointInfos();
            }

            return new Dictionary<DradaVanJointType, DradaVanPartsInfos>();
        }

        public DradaVanPartsInfos GetPipeInfos()
        {
            if (partsTree is DradaVanTreeNode dradaVanTreeNode)
            {
                return dradaVanTreeNode.GetPipeInfos();
            }

            return new DradaVanPartsInfos();
        }

        /// <summary>
        /// Adds a WinForms node for dradaVanNode and then, recursively, for its children. The label
        /// is "(ExternalID)-[EntityID as 8 digits]", so EntityID 42 shows as [00000042], and the
        /// key is the full ID; Tag holds the tree node.
        /// </summary>
        public void SetTreeView(TreeNodeCollection nodes, DradaVanTreeNode dradaVanNode)
        {
            TreeNode treeNode;
            if (dradaVanNode.fEntity is FacilityEntity facilityEntity)
            {
                EntityKey entityKey = facilityEntity.EntityKey;
                string name = string.Format("({0})-[{1:D8}]", entityKey.ExternalID, entityKey.EntityID);
                string key = entityKey.FullID.ToString();
                treeNode = nodes.Add(key, name);
                treeNode.Tag = dradaVanNode;
            }
            else
            {
                // Without an entity the current time string serves as key, so sibling keys may
                // repeat.
                string key2 = DateTime.Now.ToString();
                treeNode = nodes.Add(key2, "(fEntity: nullptr)");
                treeNode.Tag = dradaVanNode;
            }

            // Nodes with no area type keep the default colour.
            if (dradaVanNode.AcAreaType.HasValue)
            {
                if (dradaVanNode.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Indoor)
                {
                    treeNode.ForeColor = System.Drawing.Color.Blue;
                }
                else if (dradaVanNode.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor)
                {
                    treeNode.ForeColor = System.Drawing.Color.Red;
                }
                else
                {
                    treeNode.ForeColor = System.Drawing.Color.Purple;
                }
            }

            foreach (DradaVanTreeNode node in dradaVanNode.Nodes)
            {
                SetTreeView(treeNode.Nodes, node);
            }
        }

        /// <summary>
        /// Clears the collection first, so calling it again redraws rather than appends; it stays
        /// empty when no tree exists.
        /// </summary>
        public void SetTreeView(TreeNodeCollection nodes)
        {
            nodes.Clear();
            if (partsTree is DradaVanTreeNode dradaVanNode)
            {
                SetTreeView(nodes, dradaVanNode);
            }
        }

        /// <summary>
        /// When the chain starts at an entity known to the parts dictionary and does not end at a
        /// bend, the list is reversed in place so the other end becomes the root. Example: [A,B,C]
        /// with A in the dictionary builds a root for C with a child for A. The first chain added
        /// becomes partsTree itself.
        /// </summary>
        private void AddToDradaVanTreeNode(List<FacilityEntity> fentList)
        {
            DradaVanPartsDictionary dradaVanPartsDictionary = parent.Parent.DradavanDict;
            FacilityEntity key = fentList[0];
            if (dradaVanPartsDictionary.GetItem(key) != null)
            {
                FacilityEntity facilityEntity = fentList[fentList.Count - 1];
                if (!facilityEntity.IsPipeBendRoute() && !facilityEntity.IsPipeBend())
                {
                    fentList.Reverse();
                }
            }

            DradaVanTreeNode dradaVanTreeNode = CreateDradaVanTreeNode(fentList);
            // Later chains are grafted onto the existing node with the same key as the new root.
            // If no such node exists, the new chain is not grafted.
            if (partsTree != null)
            {
                FacilityEntity fEntity = dradaVanTreeNode.fEntity;
                if (fEntity != null)
                {
                    EntityKey entityKey = fEntity.EntityKey;
                    DradaVanTreeNode dradaVanTreeNode2 = partsTree.Find(entityKey);
                    if (dradaVanTreeNode2 != null)
                    {
                        foreach (DradaVanTreeNode node in dradaVanTreeNode.Nodes)
                        {
                            dradaVanTreeNode2.Nodes.Add(node);
                            node.Parent = dradaVanTreeNode2;
                        }
                    }
                }
            }
            else
            {
                partsTree = dradaVanTreeNode;
            }
        }

        /// <summary>
        /// Walks the chain and builds nodes: each non-bend part sets the current node's entity and
        /// ID, and the first bend after a part opens a child node whose route collects that bend
        /// and the bends that follow. Example: [A,B,C] gives a root for A with one child for C
        /// whose route holds B.
        /// </summary>
        private DradaVanTreeNode CreateDradaVanTreeNode(List<FacilityEntity> fentList)
        {
            DradaVanRouteInfoList parent = this.parent.Parent;
            XmlNamespaceManager xmlnsMngr = parent.XmlnsMngr;
            DradaVanTreeNode dradaVanTreeNode = new DradaVanTreeNode(parent.XPathRoot, xmlnsMngr);
            DradaVanTreeNode dradaVanTreeNode2 = null;
            bool hasPartsEntity = false;
            foreach (FacilityEntity fent in fentList)
            {
                if (!fent.IsPipeBendRoute() && !fent.IsPipeBend())
                {
                    if (dradaVanTreeNode2 == null)
                    {
                        dradaVanTreeNode2 = dradaVanTreeNode;
                    }

                    // A question part is not set as an entity and clears the flag, so a following
                    // bend stays on the current node's route instead of opening a child.
                    if (fent.IsQuestionParts())
                    {
                        hasPartsEntity = false;
                        continue;
                    }

                    // Two parts with no bend between them share one node, the later one
                    // overwriting the earlier.
                    dradaVanTreeNode2.fEntity = fent;
                    dradaVanTreeNode2.ID = fent.EntityKey;
                    hasPartsEntity = true;
                    continue;
                }

                if (hasPartsEntity)
                {
                    dradaVanTreeNode2 = dradaVanTreeNode2.CreateChildNode();
                    hasPartsEntity = false;
                }

                dradaVanTreeNode2.AddRouteEntity(fent);
            }

            return dradaVanTreeNode;
        }

        /// <summary>
        /// Indexes nodes depth-first from treeNode. Nodes that carry a part type are stored; nodes
        /// without one are skipped but their children are still visited. A node with no entity, or
        /// whose key is already stored, ends the walk along that branch.
        /// </summary>
        private void AddPartsDict(DradaVanTreeNode treeNode)
        {
            if (treeNode.fEntity is FacilityEntity facilityEntity)
            {
                EntityKey key = facilityEntity.EntityKey;
                if (!partsDict.ContainsKey(key))
                {
                    if (treeNode.PType.HasValue)
                    {
                        PartsItem partsItem = new PartsItem();
                        partsItem.fEntity = treeNode.fEntity;
                        // Other part types leave AirConditionType null, so the part counts for
                        // ContainsRoom and IsEquals but not for the indoor and outdoor lists.
                        if (treeNode.PType == DradaVanTreeNode.PartsType.AirConditionIndoor)
                        {
                            partsItem.AirConditionType = AirConditionType.Indoor;
                        }
                        else if (treeNode.PType == DradaVanTreeNode.PartsType.AirConditionOutdoor)
                        {
                            partsItem.AirConditionType = AirConditionType.Outdoor;
                        }

                        EntityKey key2 = treeNode.fEntity.EntityKey;
                        partsDict[key2] = partsItem;
                    }

                    foreach (DradaVanTreeNode node in treeNode.Nodes)
                    {
                        AddPartsDict(node);
                    }
                }
            }
        }
    }
}
