/*
 * Builds and queries a tree of nodes over connected facility entities such as pipes, joints and
 * parts. CreateChildNode links each child to its parent and gives it the same XPath navigator and
 * namespace manager, and AddRouteEntity records the route entities leading to a node. Two
 * recursive passes must run before the queries. UpdatePartsType classifies nodes through a
 * DradaVanPartsDictionary and pushes indoor/outdoor area up from children. UpdateRouteInfo fills
 * each node's length, bend count and route keys from the unbranched run between it and its parent.
 * GetJointInfos, GetPipeInfos and GetDisconnectToParts then walk parent and child links to collect
 * parts records and GUIDs.
 */
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;
using Nullable = System.Nullable;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 変換ツリーのノード
    /// </summary>
    public class DradaVanTreeNode
    {
        #region enum定義

        /// <summary>
        /// 室内外タイプ
        /// </summary>
        public enum AirConditionAreaType
        {
            Indoor,
            Outdoor,
            /// <summary>
            /// Set only by UpdatePartsType, on a node with no area of its own whose children report
            /// both Indoor and Outdoor.
            /// </summary>
            Mixed,
        }

        /// <summary>
        /// 部品タイプ
        /// </summary>
        public enum PartsType
        {
            AirConditionIndoor,
            AirConditionOutdoor,
            /// <summary>
            /// Ventilation parts receive this PType but no AcAreaType, so they take no part in the
            /// indoor/outdoor propagation.
            /// </summary>
            Ventilation,
        }

        #endregion enum定義

        #region フィールド
        /// <summary>
        /// Every node of one tree holds the same navigator and namespace manager, because
        /// CreateChildNode passes these on unchanged.
        /// </summary>
        XPathNavigator xpathRoot;
        XmlNamespaceManager xmlnsMngr;
        /// <summary>
        /// Kept in insertion order. GetNearestRouteEntity reads the last entry, and IsEquals
        /// compares entries position by position by EntityKey.
        /// </summary>
        DradaVanFacilityEntityList fRouteEntities; //ここへの経路(先祖もすべて含む)
        #endregion フィールド

        /// <summary>
        /// 親
        /// </summary>
        public DradaVanTreeNode Parent = null;

        /// <summary>
        /// センターから先(ここへの経路は判定しない)の実管長
        /// </summary>
        public double CenterLineLength = 0;

        /// <summary>
        /// センターから先(ここへの経路判定しない)の曲がり数
        /// </summary>
        public int BendCounts = 0;

        /// <summary>
        /// ここへの経路
        /// </summary>
        public EntityKeys RouteToThisIDs;

        /// <summary>
        /// 部品タイプ
        /// 変換では部品で最初に設定した」ものを維持する
        /// </summary>
        public PartsType? PType = null;

        /// <summary>
        /// エリアタイプ
        /// </summary>
        public AirConditionAreaType? AcAreaType = null;

        /// <summary>
        /// 設定したEntity(ルートノードの場合はnull)
        /// </summary>
        public FacilityEntity fEntity = null;

        /// <summary>
        /// 子ノードリスト
        /// </summary>
        public List<DradaVanTreeNode> Nodes = null;

        /// <summary>
        /// 回号性を考慮しないで(枝分かれを除く)接続しているEntityのEntityKey
        /// </summary>
        public EntityKey ID;



        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="xpathRoot"></param>
        /// <param name="xmlnsMngr"></param>
        public DradaVanTreeNode(XPathNavigator xpathRoot, XmlNamespaceManager xmlnsMngr)
        {
            // Parent, fEntity, PType and AcAreaType are left null here; callers set them after
            // construction.
            this.xpathRoot = xpathRoot;
            this.xmlnsMngr = xmlnsMngr;

            // The collections are created up front so that every method can iterate Nodes,
            // fRouteEntities and RouteToThisIDs without null checks.
            this.fRouteEntities = new DradaVanFacilityEntityList();
            this.RouteToThisIDs = new EntityKeys();
            this.Nodes = new List<DradaVanTreeNode>();

        }

        /// <summary>
        /// 子ノードを作成する
        /// </summary>
        /// <returns></returns>
        public DradaVanTreeNode CreateChildNode()
        {
            // The child is appended at the end of Nodes, so child order is creation order.
            // IsEquals relies on that order because it compares children by index.
            DradaVanTreeNode node = new DradaVanTreeNode(this.xpathRoot, this.xmlnsMngr);
            this.Nodes.Add(node);
            // The Parent link is what UpdateRouteInfo, IsParentPath, GetOtherNodes and the
            // same-unit checks in the Set*Info methods navigate by.
            node.Parent = this;

            return node;
        }

        /// <summary>
        /// ルートから経路に使用したアイテム(FacilityEntity)を登録する
        /// </summary>
        /// <param name="fent"></param>
        public void AddRouteEntity(FacilityEntity fent)
        {
            // Entities must be added in order from the start of the route, because the last one
            // added is treated as the nearest to this node.
            this.fRouteEntities.Add(fent);

            // GC.KeepAlive only keeps this instance reachable up to this point; it has no effect
            // on any result.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ルートしてないときはnull
        /// </summary>
        /// <returns></returns>
        public FacilityEntity GetNearestRouteEntity()
        {
            FacilityEntity fent = null;

            // With no route entities recorded, the method returns null.
            if (this.fRouteEntities.Count > 0)
            {
                // For example, with three entities added, index 2 returns the one added last.
                int idx = this.fRouteEntities.Count - 1;
                fent = this.fRouteEntities[idx];
            }

            GC.KeepAlive(this);

            return fent;
        }

        /// <summary>
        /// 室内外区分、部品タイプを更新する
        /// </summary>
        /// <param name="dict"></param>
        public void UpdatePartsType(DradaVanPartsDictionary dict)
        {
            // A node without an entity skips the dictionary lookup, but its children are still
            // processed below.
            if (this.fEntity != null)
            {
                // When the dictionary has no item for the entity, PType and AcAreaType keep
                // whatever values they already had.
                DradaVanPartsDictionary.Item item = dict.GetItem(fEntity);
                if (item!=null)
                {
                    // Ventilation sets only PType, so the area may still be derived from the
                    // children below.
                    if (item.PType == DradaVanPartsDictionary.PartsType.Ventilation)
                    {
                        this.PType = DradaVanTreeNode.PartsType.Ventilation;
                    }
                    else
                    {
                        // For air-conditioning parts, IsIndoor decides PType and AcAreaType
                        // together, so an outdoor unit always also has area Outdoor.
                        if (item.IsIndoor)
                        {
                            this.PType = DradaVanTreeNode.PartsType.AirConditionIndoor;
                            this.AcAreaType = DradaVanTreeNode.AirConditionAreaType.Indoor;
                        }
                        else
                        {
                            this.PType = DradaVanTreeNode.PartsType.AirConditionOutdoor;
                            this.AcAreaType = DradaVanTreeNode.AirConditionAreaType.Outdoor;
                        }
                    }
                }
            }

            //子要素を処理し、それらが異なる場合はMixで設定する
            DradaVanTreeNode.AirConditionAreaType? hasValueAcAreaType = null;
            // Each child is updated before its AcAreaType is read, so the value seen here already
            // includes that child's own descendants. Together this gives a bottom-up pass.
            foreach (DradaVanTreeNode node in Nodes)
            {
                node.UpdatePartsType(dict);

                // A node that got its area from the dictionary keeps it; its children are still
                // updated but do not change it.
                if (this.AcAreaType == null)
                {
                    // Only Indoor or Outdoor children are recorded; a Mixed or unset child is
                    // passed over.
                    if (hasValueAcAreaType == null)
                    {
                        //室内室外が確定したとき
                        if (node.AcAreaType != null && (node.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Indoor
                            || node.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor))
                        {
                            // Example: children Indoor, Indoor, Outdoor give Indoor after the
                            // first child, still Indoor after the second, and Mixed after the
                            // third.
                            hasValueAcAreaType = node.AcAreaType;
                        }
                    }
                    else
                    {
                        //前回とAcAreaTypeが異なるとき
                        if (node.AcAreaType != null && hasValueAcAreaType.Value != node.AcAreaType.Value)
                        {
                            // Once Mixed is recorded, any further Indoor or Outdoor child differs
                            // from it and keeps the value Mixed.
                            if (node.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Indoor
                                || node.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor)
                            {
                                hasValueAcAreaType = DradaVanTreeNode.AirConditionAreaType.Mixed;
                            }
                        }
                    }
                }
            }

            //子要素に値があれば、その値を元に親を設定する
            if(hasValueAcAreaType != null)
            {
                // When no child gave an area, AcAreaType stays as it was, which may be null.
                this.AcAreaType = hasValueAcAreaType;
            }
        }

        /// <summary>
        /// 経路情報を更新する
        /// </summary>
        public void UpdateRouteInfo()
        {
            // A node without a parent keeps zero length, zero bends and no route keys, but its
            // children are still processed.
            if (this.Parent != null)
            {
                // The parent searches its own connectors for a run that ends at this node's entity
                // and contains this node's nearest route entity. An empty list means no such run
                // was found.
                List<FacilityEntity> unbranchedEnts = this.Parent.GetUnbranchedEntities(this, this.GetNearestRouteEntity());
                // With no matching run, CenterLineLength, BendCounts and RouteToThisIDs are left
                // untouched.
                if (unbranchedEnts.Count > 0)
                {
                    //実管長(曲がり部も全て中心線の長さで)
                    this.CenterLineLength = 0;
                    // Holds the IDs of the bend zone last counted, so the next route entity in the
                    // same zone does not add its length a second time.
                    UInt32Collection bendRouteIDs = null; //不整合チェック用

                    //曲管の集計[一つの曲管に二つの接続口を持っている可能性があるのでUniqueで集計する]
                    int bendCounts = 0;
                    foreach (FacilityEntity ent in unbranchedEnts)
                    {
                        if (ent.IsRoute())
                        {
                            bool counted = false;

                            //実管長ゾーンの取得
                            if (bendRouteIDs == null)
                            {
                                // On the first route entity the set is still empty, so that entity
                                // is always counted.
                                bendRouteIDs = new UInt32Collection();
                            }
                            else
                            {
                                if (bendRouteIDs.Contains(ent.ID) == true)
                                {
                                    counted = true;
                                }
                            }

                            if (counted == false)
                            {
                                // The set is replaced, not extended, so only the zone counted most
                                // recently is remembered. Example: a run A, B, both in zone {A,
                                // B}, adds A's length once and skips B.
                                bendRouteIDs.Clear();
                                bendRouteIDs.AddRange(ent.GetBendRouteIDs());
                                //実管長
                                double routeLen = 0;
                                string lenStr = null;
                                // A missing or empty parameter adds nothing to the length.
                                ent.GetParameter("BendLengthCenterLines", ref lenStr); //参照利用常にしない
                                if (string.IsNullOrEmpty(lenStr) == false)
                                {
                                    // If parsing fails, routeLen becomes 0 and the step adds
                                    // nothing. The parse uses the current culture's number format.
                                    double.TryParse(lenStr, out routeLen);
                                }
                                this.CenterLineLength += routeLen;
                            }
                        }

                        //曲がり数の追加
                        if (ent.IsPipeBend())
                        {
                            // Every pipe-bend entity in the run adds one, whether or not it is a
                            // route entity.
                            bendCounts++;
                        }

                        //経路に登録
                        EntityKey key = ent.EntityKey;
                        // Keys are appended in the order the run returns them.
                        // SetRefrigerantPipePartsInfo and SetJointInfo read the first and last of
                        // them.
                        this.RouteToThisIDs.Add(key);
                    }
                    // BendCounts is overwritten, not accumulated.
                    this.BendCounts = bendCounts;
                }
            }

            //子ノードにも経路情報を更新する
            foreach (DradaVanTreeNode node in this.Nodes)
            {
                // Runs parent before children, down the whole subtree.
                node.UpdateRouteInfo();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ツリーを検索する
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public DradaVanTreeNode Find(EntityKey key)
        {
            // The search is depth-first with the node before its children, and the first match
            // wins. A node without an entity never matches itself.
            if (this.fEntity != null && this.fEntity.EntityKey == key)
            {
                GC.KeepAlive(this);
                return this;
            }

            foreach (DradaVanTreeNode node in this.Nodes)
            {
                DradaVanTreeNode n = node.Find(key);
                if (n != null)
                {

                    GC.KeepAlive(this);

                    return n;
                }
            }

            // The result is null when no node in this subtree has an entity with the key.
            return null;
        }

        /// <summary>
        /// 2つのツリーノードが等しいかどうか
        /// </summary>
        /// <param name="others"></param>
        /// <returns></returns>
        public bool IsEquals(DradaVanTreeNode others)
        {
            // Both nodes must have a parent, or both must lack one. The parents themselves are not
            // compared.
            if(this.Parent != null && others.Parent == null ||
                this.Parent == null && others.Parent != null )
            {
                //親が存在しなくてはいけない
                return false;
            }

            //経路情報が違ったら無条件で異なるObject
            if (this.fRouteEntities.Count != others.fRouteEntities.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Route entities must match in the same order. For example, [A, B] and [B, A] are
            // unequal.
            for (int i = 0; i < this.fRouteEntities.Count; i++)
            {
                EntityKey key = others.fRouteEntities[i].EntityKey;
                if (this.fRouteEntities[i].EntityKey != key)
                {
                    return false;
                }
            }

            //実管長情報
            if (Calc.IsNearValue(this.CenterLineLength, others.CenterLineLength) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            //曲がり数
            if (this.BendCounts != others.BendCounts)
            {
                return false;
            }

            //RouteToThiswが同じかどうか
            if (this.RouteToThisIDs.Count != others.RouteToThisIDs.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Route keys must also match position by position.
            for(int i=0; i<this.RouteToThisIDs.Count; i++)
            {
                EntityKey key = others.RouteToThisIDs[i];
                if(this.RouteToThisIDs[i] != key)
                {
                    return false;
                }
            }

            //室内外区分、部品タイプが異なったら異なるObject
            if (Nullable.Equals(this.PType, others.PType) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (Nullable.Equals(this.AcAreaType, others.AcAreaType) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            //Entityが同じかどうか
            if (this.fEntity != null && others.fEntity != null)
            {
                EntityKey key = others.fEntity.EntityKey;
                if (this.fEntity.EntityKey == key)
                {
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if (this.fEntity == null && others.fEntity == null) // ここは両方nullのときのみtrue
            {
            }
            else
            {
                return false;
            }

            //子ノードの数
            if (this.Nodes.Count != others.Nodes.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            //子ノードが同じかどうか
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                List<DradaVanTreeNode> otherNodes = others.Nodes;
                if(this.Nodes[i].IsEquals(otherNodes[i]) == false)
                {
                    return false;
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 親となるノードの室外ノード経路パスか
        /// </summary>
        /// <returns></returns>
        public bool IsParentOutdoorAreaPath()
        {
            // True when an Outdoor area exists anywhere outside this node's own subtree; see
            // IsParentPath.
            return IsParentPath(DradaVanTreeNode.AirConditionAreaType.Outdoor);
        }

        /// <summary>
        /// 自身及び子および子孫ノードの室外ノード経路パスか
        /// </summary>
        /// <returns></returns>
        public bool IsChildOutdoorAreaPath()
        {
            // True when this node or any descendant has area Outdoor.
            return IsChildPath(DradaVanTreeNode.AirConditionAreaType.Outdoor);
        }

        /// <summary>
        /// 親となるノードの室外ノード経路パスに室外機部品があるか
        /// </summary>
        /// <returns></returns>
        public bool IsParentOutdoorPartPath()
        {
            // A node without a parent has no path upward and returns false.
            if (this.Parent != null)
            {
                // The walk continues upward only while each parent's area is Outdoor. At each such
                // level the parent itself is tested as an outdoor unit before climbing further.
                if (this.Parent.AcAreaType != null && this.Parent.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor)
                {
                    if (this.Parent.PType != null && this.Parent.PType.Value == DradaVanTreeNode.PartsType.AirConditionOutdoor)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }

                    bool result = this.Parent.IsParentOutdoorPartPath();
                    if (result == true)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }

                // A parent that is not Outdoor ends the upward walk; in either case the parent's
                // other children's subtrees are searched too.
                foreach (DradaVanTreeNode node in this.Parent.Nodes)
                {
                    // This node is excluded so that its own subtree is not searched as a sibling.
                    if (node != this && node.IsChildOutdoorPartPath())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 自身及び子および子孫ノードの室外ノード経路に室外機部品があるか
        /// </summary>
        /// <returns></returns>
        public bool IsChildOutdoorPartPath()
        {
            // Because UpdatePartsType sets AirConditionOutdoor together with area Outdoor, this
            // matches nodes classified as outdoor units.
            if (this.AcAreaType != null && this.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor &&
                this.PType != null && this.PType.Value == DradaVanTreeNode.PartsType.AirConditionOutdoor)
            {
                GC.KeepAlive(this);
                return true;
            }

            foreach (DradaVanTreeNode node in this.Nodes)
            {
                if (node.IsChildOutdoorPartPath())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 室外機部品か
        /// </summary>
        /// <returns></returns>
        public bool IsOutdoorPart()
        {
            // Checks only this node; unlike the path methods, it ignores area and relatives.
            return (this.PType != null && this.PType.Value == DradaVanTreeNode.PartsType.AirConditionOutdoor);
        }

        /// <summary>
        /// 分岐しているかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsSeparator()
        {
            // Only nodes without a PType count as joints. A node classified as a part returns
            // false even if its entity is a separator.
            if (this.PType == null)
            {
                if (this.fEntity != null && this.fEntity.IsPipe_Separator())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 冷媒分岐金物かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsSplitController()
        {
            if (this.PType == null)
            {
                // The split controller is recognised either by its entity type string or by the
                // entity's own stem-code check.
                if (this.fEntity != null && (this.fEntity.EntityType == "Facility.Chamber.SplitController" ||
                    this.fEntity.IsDradaVanSplitCotrollerStemCode() == true))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 冷媒ヘッダーかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsRefrigerantHeader()
        {
            if (this.PType == null)
            {
                // Matched by entity type string only.
                if (this.fEntity != null && this.fEntity.EntityType == "Facility.Chamber.RefrigerantHeader")
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 部材情報を取得する
        /// </summary>
        /// <returns></returns>
        public Dictionary<DradaVanJointType, DradaVanPartsInfos> GetJointInfos()
        {
            // The dictionary is keyed by joint kind. Each value holds records without duplicates,
            // merged from this node and its whole subtree.
            Dictionary<DradaVanJointType, DradaVanPartsInfos> dictJoints = new Dictionary<DradaVanJointType, DradaVanPartsInfos>();
            DradaVanJointType? jointType = null;
            // The checks are made in order, so a node that passes several of them is filed only
            // under the first: Separator, then Controller, then Header.
            if (this.IsSeparator() == true)
            {
                jointType = DradaVanJointType.Separator;
            }
            else if (this.IsSplitController() == true)
            {
                jointType = DradaVanJointType.Controller;
            }
            else if (this.IsRefrigerantHeader() == true)
            {
                jointType = DradaVanJointType.Header;
            }

            if (jointType != null)
            {
                DradaVanPartsInfos jtInfos = new DradaVanPartsInfos();

                // A joint with no area contributes an empty record set, but its joint kind still
                // gets an entry below.
                if (this.AcAreaType != null)
                {
                    if (this.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor)
                    {
                        // For an Outdoor joint, the parent is included when the upward outdoor
                        // path reaches an outdoor unit, and a child when its subtree has one.
                        List<DradaVanTreeNode> otherNodes = this.GetOtherNodes();
                        foreach (DradaVanTreeNode node in otherNodes)
                        {
                            if (node == this.Parent)
                            {
                                if (this.IsParentOutdoorPartPath() == true)
                                {
                                    // The neighbour builds the record with this joint as
                                    // separatorNode; isSeparatorOutside is false.
                                    node.SetJointInfo(this, false, jtInfos);
                                }
                            }
                            else
                            {
                                if (node.IsChildOutdoorPartPath() == true)
                                {
                                    node.SetJointInfo(this, false, jtInfos);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For an Indoor or Mixed joint, neighbours leading toward any Outdoor area
                        // are included, whether or not an outdoor unit is there.
                        List<DradaVanTreeNode> outdoorparts = new List<DradaVanTreeNode>();
                        // IsParentPath succeeds only when a parent exists, so adding Parent here
                        // never adds null.
                        if (IsParentPath(DradaVanTreeNode.AirConditionAreaType.Outdoor) == true)
                        {
                            outdoorparts.Add(this.Parent);
                        }
                        foreach (DradaVanTreeNode otherNode in this.Nodes)
                        {
                            if (otherNode.IsChildPath(DradaVanTreeNode.AirConditionAreaType.Outdoor) == true)
                            {
                                outdoorparts.Add(otherNode);
                            }
                        }
                        foreach (DradaVanTreeNode node in outdoorparts)
                        {
                            node.SetJointInfo(this, false, jtInfos);
                        }
                    }
                }

                // The entry is created even when jtInfos is empty, so every joint kind found in
                // the tree appears as a key.
                if (dictJoints.ContainsKey(jointType.Value) == false)
                {
                    dictJoints[jointType.Value] = new DradaVanPartsInfos();
                }
                dictJoints[jointType.Value].AddUniqueRange(jtInfos);

            }

            //子についても実行する
            foreach (DradaVanTreeNode node in this.Nodes)
            {
                // Child results are merged recursively. A kind new to this dictionary takes over
                // the child's own instance, and later merges add to it.
                Dictionary<DradaVanJointType, DradaVanPartsInfos> childHashJoints = node.GetJointInfos();
                foreach (DradaVanJointType key in childHashJoints.Keys)
                {
                    if (dictJoints.ContainsKey(key) == true)
                    {
                        dictJoints[key].AddUniqueRange(childHashJoints[key]);
                    }
                    else
                    {
                        dictJoints[key] = childHashJoints[key];
                    }
                }
            }

            GC.KeepAlive(this);
            return dictJoints;
        }

        /// <summary>
        /// 配管情報を取得する
        /// </summary>
        /// <returns></returns>
        public DradaVanPartsInfos GetPipeInfos()
        {
            // Returns one set of run records, without duplicates, for this node and the subtree
            // below it.
            DradaVanPartsInfos partsInfos = new DradaVanPartsInfos();

            // A node with no area returns an empty set and does not visit its children, so
            // subtrees under such a node are not collected from here.
            if (this.AcAreaType != null)
            {
                if (this.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor)
                {
                    List<DradaVanTreeNode> otherNodes = this.GetOtherNodes();
                    foreach (DradaVanTreeNode node in otherNodes)
                    {
                        // An outdoor unit records a run to every neighbour, from its own side.
                        if (this.IsOutdoorPart() == true)
                        {
                            this.SetRefrigerantPipePartsInfo(node, partsInfos);
                        }
                        else if (node == this.Parent)
                        {
                            // A parent is included only when the upward outdoor path reaches an
                            // outdoor unit; it then records the run from its side toward this
                            // node.
                            if (this.IsParentOutdoorPartPath() == true)
                            {
                                node.SetRefrigerantPipePartsInfo(this, partsInfos);
                            }
                        }
                        else
                        {
                            // A child is included only when its subtree holds an outdoor unit.
                            if (node.IsChildOutdoorPartPath() == true)
                            {
                                node.SetRefrigerantPipePartsInfo(this, partsInfos);
                            }
                        }
                    }
                }
                else
                {
                    // For Indoor or Mixed nodes, neighbours are split into those leading toward an
                    // Outdoor area and all others.
                    List<DradaVanTreeNode> outdoorparts = new List<DradaVanTreeNode>();
                    List<DradaVanTreeNode> indoorparts = new List<DradaVanTreeNode>();
                    if (IsParentPath(DradaVanTreeNode.AirConditionAreaType.Outdoor) == true)
                    {
                        outdoorparts.Add(this.Parent);
                    }
                    else if(this.Parent != null)
                    {
                        // When no Outdoor area lies outside this subtree, the parent counts as an
                        // indoor-side neighbour.
                        indoorparts.Add(this.Parent);
                    }

                    foreach (DradaVanTreeNode node in this.Nodes)
                    {
                        if (node.IsChildPath(DradaVanTreeNode.AirConditionAreaType.Outdoor) == true)
                        {
                            outdoorparts.Add(node);
                        }
                        else
                        {
                            indoorparts.Add(node);
                        }
                    }

                    //外部、内部両系統(大型ビル用マルチの室内機と室内機を結ぶ配管等)
                    foreach (DradaVanTreeNode node in outdoorparts)
                    {
                        node.SetRefrigerantPipePartsInfo(this, partsInfos);
                    }
                    foreach (DradaVanTreeNode node in indoorparts)
                    {
                        // Indoor-side runs are recorded only when this node also connects toward
                        // an Outdoor area. Otherwise nothing is recorded for them.
                        if (outdoorparts.Count > 0)
                        {
                            this.SetRefrigerantPipePartsInfo(node, partsInfos);
                        }
                    }
                }

                //室内外含め下方も処理する
                foreach (DradaVanTreeNode node in this.Nodes)
                {
                    // Children add their own records recursively; AddUniqueRange skips records
                    // already present.
                    partsInfos.AddUniqueRange(node.GetPipeInfos());
                }
            }
            GC.KeepAlive(this);
            return partsInfos;
        }

        /// <summary>
        /// 引数ノードから分岐金物やパーツまでの間で切り離すべきパートのリストを取得する
        /// </summary>
        /// <param name="calledNode"></param>
        /// <returns></returns>
        public List<string> GetDisconnectToParts(DradaVanTreeNode calledNode)
        {
            List<string> disconnectGUIDs = null;
            // A node that is not a joint starts with no GUIDs of its own and only passes on what
            // its neighbours return.
            if (this.IsSeparator() == false && this.IsSplitController() == false && this.IsRefrigerantHeader() == false)
            {
                disconnectGUIDs = new List<string>();
            }
            else //分岐金物(配管＝>(Section、Separatorの場合)部品+Section=>Controller)
            {
                // A joint starts with the GUIDs that GetDisconnectGUIDsToParts finds from its own
                // entity's connectors.
                disconnectGUIDs = this.GetDisconnectGUIDsToParts(this.fEntity);
            }

            // All neighbours except the caller are visited. This lets the walk spread across the
            // whole tree from any start node without turning back.
            List<DradaVanTreeNode> nodes = this.GetOtherNodes();
            foreach (DradaVanTreeNode node in nodes)
            {
                if (node == calledNode)
                {
                    // Skipping the caller stops each pair of neighbours from calling each other
                    // without end.
                    continue;
                }

                if(node.fEntity != null)
                {
                    // The neighbour is called with this node as its caller, so it does not walk
                    // back here. Its GUIDs are merged without duplicates.
                    List<string> childGUIDs = node.GetDisconnectToParts(this);
                    foreach (string childGUID in childGUIDs)
                    {
                        if (disconnectGUIDs.Contains(childGUID) == false)
                        {
                            disconnectGUIDs.Add(childGUID);
                        }
                    }
                }
                else
                {
                    // For a neighbour without an entity, no recursion happens; the GUIDs from this
                    // node's own entity are appended instead.
                    disconnectGUIDs.AddRange(GetDisconnectGUIDsToParts(this.fEntity));
                }
            }

            GC.KeepAlive(this);
            return disconnectGUIDs;
        }

        /// <summary>
        /// node系統で枝分かれしてない中で接続しているEntityを取得する
        /// </summary>
        /// <param name="destNode"></param>
        /// <param name="route"></param>
        /// <returns></returns>
        public List<FacilityEntity> GetUnbranchedEntities(DradaVanTreeNode destNode, FacilityEntity route)
        {
            // Receives the entity at the far end of each run from the container call below.
            FacilityEntity unbranchTerminal = null;
            Container cont = null;
            FacilityEntity ent = this.fEntity;
            // A node without an entity, or whose entity has no container, yields an empty list.
            if (ent != null)
            {
                cont = ent.GetContainer();
            }

            if (cont != null)
            {
                foreach (ChainedItem item in this.fEntity.ChainedItems.Values)
                {
                    //自系統を切り離すので、終端や不整合箇所を切り離さないようにFrontの場合のみ
                    if(item.ConnectEnd == true)
                    {
                        continue;
                    }

                    unbranchTerminal = null;
                    List<FacilityEntity> unbranchedEnts = cont.GetUnbranchedEntities(this.fEntity, item.No, ref unbranchTerminal);


                    // A run is accepted only if it reaches a terminal entity, is not empty and
                    // holds no copper refrigerant pipe.
                    if (unbranchTerminal != null && unbranchedEnts.Count > 0 && this.ContainsCopperRefrigerantPipe(unbranchedEnts) == false)
                    {
                        //接続しているFacilityEntityが、引数のnodeか確認する
                        if (destNode.fEntity != null && unbranchTerminal.EntityKey == destNode.fEntity.EntityKey)
                        {
                            //同じ系統かどうか
                            foreach (FacilityEntity pipeSegmentEnt in unbranchedEnts)
                            {
                                //routeが含まれていたらOK
                                if (pipeSegmentEnt.EntityKey == route.EntityKey)
                                {
                                    GC.KeepAlive(this);
                                    return unbranchedEnts;
                                }
                            }
                        }
                    }

                }
            }


            // A new empty list is returned whenever no connector gives a matching run.
            return new List<FacilityEntity>();
        }

        /// <summary>
        /// 親の経路上にareaTypeが存在するか
        /// </summary>
        /// <returns></returns>
        private bool IsParentPath(DradaVanTreeNode.AirConditionAreaType areaType)
        {
            // True when areaType is held by any node outside this subtree. The check covers the
            // parent, then the parent's own upward search, then the sibling subtrees.
            if (this.Parent != null)
            {
                if (this.Parent.AcAreaType != null && this.Parent.AcAreaType.Value == areaType)
                {
                    return true;
                }

                // The recursive call covers all further ancestors and the sibling subtrees at each
                // higher level.
                if (this.Parent.IsParentPath(areaType) == true)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                foreach (DradaVanTreeNode node in this.Parent.Nodes)
                {
                    if (node != this && node.IsChildPath(areaType))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 自身及び子および子孫経路上にareaTypeが存在するか
        /// </summary>
        /// <returns></returns>
        private bool IsChildPath(DradaVanTreeNode.AirConditionAreaType areaType)
        {
            // True when this node or any descendant holds areaType. A Mixed node matches only a
            // search for Mixed.
            if (this.AcAreaType != null && this.AcAreaType.Value == areaType)
            {
                GC.KeepAlive(this);
                return true;
            }

            foreach (DradaVanTreeNode node in this.Nodes)
            {
                if (node.IsChildPath(areaType) == true)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 親、子のノードリストを取得する
        /// </summary>
        /// <returns></returns>
        List<DradaVanTreeNode> GetOtherNodes()
        {
            // The parent comes first, when there is one, followed by the children in order.
            // GetJointInfos and GetPipeInfos tell the parent apart by comparing with Parent.
            List<DradaVanTreeNode> others = new List<DradaVanTreeNode>();
            if (this.Parent != null)
            {
                others.Add(this.Parent);
            }
            others.AddRange(this.Nodes);

            GC.KeepAlive(this);
            return others;
        }

        /// <summary>
        /// 銅管冷媒配管を含んでいるか
        /// </summary>
        /// <param name="ents"></param>
        /// <returns></returns>
        bool ContainsCopperRefrigerantPipe(List<FacilityEntity> ents)
        {
            // True as soon as any entity is a copper refrigerant pipe; false for an empty list.
            foreach (FacilityEntity ent in ents)
            {
                if (ent.IsCopperRefrigerantPipe())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// FacilityEntityからGUIDを設定する
        /// </summary>
        /// <param name="fentity"></param>
        /// <returns></returns>
        List<string> GetDisconnectGUIDsToParts(FacilityEntity fentity)
        {
            // A null entity, or one without a container, gives an empty list.
            List<string> disconnectGUIDs = new List<string>();
            if (fentity == null)
            {
                return disconnectGUIDs;
            }

            Container cont = fentity.GetContainer();
            if (cont != null)
            {
                foreach (ChainedItem item in fentity.ChainedItems.Values)
                {
                    // On a ConnectEnd connector a separator node adds its own entity's GUID once.
                    // No run is followed from that connector.
                    if (item.ConnectEnd == true)
                    {
                        if (this.IsSeparator() == true && disconnectGUIDs.Contains(fentity.GUID) == false)
                        {
                            //配管竈門は自身を切り離す(配管をSplitしたり、銅管を削除することで実現する)
                            disconnectGUIDs.Add(fentity.GUID);
                        }
                        continue;
                    }

                    FacilityEntity unbranchTerminal = null;
                    // Every other connector is followed to the end of its unbranched run.
                    List<FacilityEntity> unbranchedEnts = cont.GetUnbranchedEntities(fentity, item.No, ref unbranchTerminal);
                    if (unbranchedEnts.Count > 0)
                    {
                        // A run is marked for cutting when it has no terminal entity or contains
                        // copper refrigerant pipe. In that case the GUID of its last entity is
                        // added once.
                        if (unbranchTerminal == null || this.ContainsCopperRefrigerantPipe(unbranchedEnts) == true)
                        {
                            string guid = unbranchedEnts[unbranchedEnts.Count - 1].GUID;
                            if (disconnectGUIDs.Contains(guid) == false)
                            {
                                disconnectGUIDs.Add(guid);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return disconnectGUIDs;
        }

        /// <summary>
        /// 接続系統から部材情報を取得する
        /// </summary>
        /// <param name="destNode"></param>
        /// <param name="partsInfos"></param>
        void SetRefrigerantPipePartsInfo(DradaVanTreeNode destNode, DradaVanPartsInfos partsInfos)
        {
            // Called as X.SetRefrigerantPipePartsInfo(Y). It records at most one entry for the run
            // between X and its neighbour Y.
            DradaVanPartsInfo partsInfo = null;

            // When Y is X's parent, the run is X's own run. Otherwise, as when Y is X's child, Y's
            // run is used instead.
            if (this.Parent != null && this.Parent.fEntity != null && destNode.fEntity != null &&
                this.Parent.fEntity.EntityKey == destNode.fEntity.EntityKey)
            {
                //同組ユニット
                {
                    FacilityEntity fent = null;
                    if (this.RouteToThisIDs.Count > 0)
                    {
                        // Takes the last key of X's run, with X's bend count and length.
                        int i = this.RouteToThisIDs.Count - 1;
                        EntityKey key = this.RouteToThisIDs[i];
                        if (this.fEntity != null)
                        {
                            // FindEntity is cast with as, so a key that does not resolve to a
                            // FacilityEntity adds no record.
                            fent = this.fEntity.Database.FindEntity(key.ExternalID, key.EntityID) as FacilityEntity;
                        }
                    }
                    if (fent != null)
                    {
                        partsInfo = new DradaVanPartsInfo();
                        partsInfo.fEntity = fent;
                        // PrevGUID is always X's entity GUID, marking which side of the run the
                        // record starts from.
                        partsInfo.PrevGUID = this.fEntity.GUID;
                        partsInfo.BendCount = this.BendCounts;
                        partsInfo.Length = this.CenterLineLength;
                    }
                }
            }
            else
            {
                //異なるユニット
                {
                    FacilityEntity fent = null;
                    if (destNode.RouteToThisIDs.Count > 0)
                    {
                        // Takes the first key of Y's run, with Y's bend count and length.
                        EntityKey key = destNode.RouteToThisIDs[0];
                        if (this.fEntity != null)
                        {
                            fent = this.fEntity.Database.FindEntity(key.ExternalID, key.EntityID) as FacilityEntity;
                        }
                    }
                    if (fent != null)
                    {
                        partsInfo = new DradaVanPartsInfo();
                        partsInfo.fEntity = fent;
                        partsInfo.PrevGUID = this.fEntity.GUID;
                        partsInfo.BendCount = destNode.BendCounts;
                        partsInfo.Length = destNode.CenterLineLength;
                    }
                }
            }

            if (partsInfo != null)
            {
                partsInfos.Add(partsInfo);
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 接続系統から冷媒分岐管/冷媒ヘッダーの部材情報を取得する
        /// </summary>
        /// <param name="separatorNode"></param>
        /// <param name="isSeparatorOutside"></param>
        /// <param name="partsInfos"></param>
        void SetJointInfo(DradaVanTreeNode separatorNode, bool isSeparatorOutside, DradaVanPartsInfos partsInfos)
        {
            // Called as N.SetJointInfo(J, outside, infos) for a joint J and a neighbour N. Any
            // record it makes has J's entity as fEntity and, as PrevGUID, the GUID of a route
            // entity next to J.
            DradaVanPartsInfo partsInfo = null;

            //冷媒分岐金物/冷媒ヘッダーの外側にあるパーツを比較する
            if (this.Parent != null && this.Parent.fEntity != null && separatorNode.fEntity != null &&
                this.Parent.fEntity.EntityKey == separatorNode.fEntity.EntityKey)
            {
                //同組ユニット
                {
                    FacilityEntity fent = null;
                    if (this.RouteToThisIDs.Count > 0)
                    {
                        int i = 0;
                        if (isSeparatorOutside == true)
                        {
                            i = 0;
                        }
                        else
                        {
                            i = this.RouteToThisIDs.Count - 1;
                        }

                        EntityKey key = this.RouteToThisIDs[i];
                        if (this.fEntity != null)
                        {
                            fent = this.fEntity.Database.FindEntity(key.ExternalID, key.EntityID) as FacilityEntity;
                        }
                    }
                    if (fent != null)
                    {
                        partsInfo = new DradaVanPartsInfo();
                        partsInfo.fEntity = separatorNode.fEntity;
                        partsInfo.PrevGUID = fent.GUID;
                    }
                }
            }
            else
            {
                //異なるユニット
                {
                    FacilityEntity fent = null;
                    // Otherwise J's run is used: its last key if outside is true, otherwise its
                    // first.
                    if (separatorNode.RouteToThisIDs.Count > 0)
                    {
                        int i = 0;
                        if (isSeparatorOutside == true)
                        {
                            i = separatorNode.RouteToThisIDs.Count - 1;
                        }
                        else
                        {
                            i = 0;
                        }

                        EntityKey key = separatorNode.RouteToThisIDs[i];
                        if (this.fEntity != null)
                        {
                            fent = this.fEntity.Database.FindEntity(key.ExternalID, key.EntityID) as FacilityEntity;
                        }
                    }
                    if (fent != null)
                    {
                        partsInfo = new DradaVanPartsInfo();
                        partsInfo.fEntity = separatorNode.fEntity;
                        partsInfo.PrevGUID = fent.GUID;
                    }
                }
            }

            // No record is added when the run is empty or the key does not resolve to a
            // FacilityEntity.
            if (partsInfo != null)
            {
                partsInfos.Add(partsInfo);
            }

            GC.KeepAlive(this);
            return;
        }
    }
}
