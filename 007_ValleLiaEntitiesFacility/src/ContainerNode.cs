/*
 * Holds one node of a tree of duct parts and the ways to walk that tree. Each node links to at
 * most one parent and to an optional list of branch nodes, and carries IDs, a Movement with its
 * shape and direction, a connecting port number and status flags. The walks follow both parent and
 * branch links, so callers can start from any node. The shape and direction tests read the
 * Movement. Per-run work data sits in a WorkParameter that is created on first use and left out of
 * serialization, as are the flags, so a deserialized node starts with cleared flags and no work
 * data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ダクトノードのデータ構造クラス 
    /// ツリーの基本単位
    /// </summary>
    [Serializable]
    public partial class ContainerNode
    {
        // -----------------------------------------------------
        public                   string          CEQCodeNo;     // 機器符号
        //                   
        [NonSerialized] public WorkFlag          Wflag;         // ワーク状態 => Flag (17.01.12_Ver.4.7)
        //
        private                  ContainerNode   parent;        // 親ノード
        /// <summary>
        /// Null on nodes built by the parameter or default constructor; every count and lookup
        /// below treats a null list as having no branches.
        /// </summary>
        private List<ContainerNode>              branches;      // 枝への参照

        // --- NodeID ---
        private                  UInt32          id;            // 自分
        /// <summary>
        /// May be null or empty. The copy constructor keeps that difference, and the accessors
        /// return 0 for a null list.
        /// </summary>
        private                  List<UInt32>    singleID;      // 単独ノードID
        private                  uint            purposeID;     // ノード手配品番用設定ID

        /// <summary>
        /// IDs of the partner nodes the part is based on, read and written through the CenterID
        /// indexer; null is allowed and reads as no entries.
        /// </summary>
        private List<UInt32> centerID;                                         // 基点の相手ノードリスト
        //
        private                  UInt32          partsSubSetID; // 部材設定ID (id => subsetid) (17.01.12_Ver.4.7)
        /// <summary>
        /// Most shape and direction tests below call members of this object directly, so they need
        /// a node whose Movement is set.
        /// </summary>
        private                  Movement        movement;      // (17.09.02_Ver.4.7)
        /// <summary>
        /// Created only when the parameter constructor gets a non-null Movement; otherwise it stays
        /// null until PortNo is assigned.
        /// </summary>
        private                  ConnectingPortNo portNo;       // 接続ポートNo (17.09.02_Ver.4.7)
        /// <summary>
        /// Built lazily by the Work property, so reading any Work-backed property creates an empty
        /// instance if none exists.
        /// </summary>
        [NonSerialized]      private WorkParameter    workParameter; // ワーク用データ(NULLを状態を参照して新規実行)

        // --- 配置 ---
        [NonSerialized] private      UInt32  workID;               // 作業用 -> 配管実行モードの時出力のポート番号保持

        // -----------------------------------------------------
        /// <summary>
        /// 複写用コンストラクタ
        /// </summary>
        /// <param name="node">もとになるノード</param>
        public ContainerNode(ContainerNode node)
        {
            // -----------------------------------------------------
            this.CEQCodeNo = node.CEQCodeNo;
            // Wflag is still zero here, so the Flag setter stores None without adding NewEntity;
            // the flag bits are copied further down only when the work data is copied.
            this.Flag        = WorkFlag.None; // (17.01.12_Ver.4.7)
            // The copy carries the same ID as the source, so a Find by ID over a tree holding both
            // can return either node.
            this.id                     = node.id;
            this.purposeID              = node.purposeID;
            this.partsSubSetID          = node.partsSubSetID;
            // Movement is cloned and the port number rebuilt from the source, so changing the
            // copy's shape data leaves the source unchanged.
            this.movement               = node.movement.Clone();   // (17.09.02_Ver.4.7)
            this.portNo                 = new ConnectingPortNo(node.portNo); // (17.09.02_Ver.4.7)
            //
            this.parent = node.parent;
            //
            this.branches = new List<ContainerNode>();
            // Copies the branch references one by one into a fresh list; the branch nodes
            // themselves are shared, and their parent links still point at the source node.
            for (int i = 0; i < node.BranchNodeCount; i++)
            {
                this.branches.Add(node.get_Branch(i));
            }
            // A null list stays null rather than becoming empty, so SingleIDCount and get_SingleID
            // behave the same on the copy as on the source.
            if (node.singleID == null)
            {
                this.singleID = null;
            }
            else
            {
                // The new list gets its capacity from the source count and is filled through
                // get_SingleID, so every ID in range is copied in order.
                this.singleID = new List<UInt32>(node.SingleIDCount);
                for (int i = 0; i < node.SingleIDCount; i++)
                {
                    this.singleID.Add(node.get_SingleID(i));
                }
            }
            if (node.centerID == null)
            {
                this.centerID = null;
            }
            else
            {
                // Same pattern for the partner IDs; node[i] is the CenterID indexer, which returns
                // the ID at position i.
                this.centerID = new List<UInt32>(node.CenterIDCount);
                for (int i = 0; i < node.CenterIDCount; i++)
                {
                    this.centerID.Add(node[i]);
                }
            }
            // ------ 作業用-> オブジェクトのコピーが必要-----------------------------
            if (node.IsOnCopyWorkData()) // データコピーする場合のみ
            {
                // Copies the source flags with the top bit masked off; for example a raw value of
                // 0x8003 becomes 0x0003. Because Wflag is still clear, the Flag setter stores it
                // without adding NewEntity.
                this.Flag = (WorkFlag)((ushort)node.Wflag & (ushort)0b_0111_1111_1111_1111); // NOTE:(17.01.12_Ver.4.7)

                this.workID = node.workID;
                // Reading node.Work here would create an empty WorkParameter on the source, so the
                // backing field is tested instead and a missing one leaves the copy without work
                // data.
                if (node.workParameter == null) // コピー前にインスタンスは消されているかも
                {
                    this.workParameter = null;
                }
                else
                {
                    // The first use of Work on the new node creates its WorkParameter. Path,
                    // FullPath, ShapeType and Angle are taken from the source Work and assigned
                    // straight across, with no per-item loop like the one used for Size below.
                    Stack<string>        pathItem     = node.Work.Path        ; Work.Path        = pathItem;     
                    Stack<string>        fullpathItem = node.Work.FullPath    ; Work.FullPath    = fullpathItem; 
                    Stack<string>        shapeType    = node.Work.ShapeType   ; Work.ShapeType   = shapeType;   
                    Stack<double>        angleargument= node.Work.Angle       ; Work.Angle       = angleargument;
                    // Each Size is copied into a new instance. Enumerating a Stack goes from top
                    // to bottom, so the source is walked in reverse and the copied stack keeps
                    // the same order as the source.
                    foreach (Size size1 in System.Linq.Enumerable.Reverse(node.Work.Size))
                    {
                        // Each Size is built new and filled with Copy, so later edits to a size on
                        // one node do not reach the other.
                        Size size2 = new Size();
                        size2.Copy(size1);
                        Work.Size.Push(size2);
                    }
                    // The duct definition is cloned. The bend-route definition is cloned only when
                    // the source has one; otherwise the new Work keeps whatever it was created
                    // with.
                    SettingsProvider     duct         = node.Work.DuctParameter.Clone();      Work.DuctParameter      = duct;        
                    if (node.Work.BendRouteParameter != null)
                    {
                                SettingsProvider br    = node.Work.BendRouteParameter.Clone();Work.BendRouteParameter = br;        
                    }
                    // The chained-item data is copied into the new Work's own ChainedItems through
                    // Copy, not by replacing that object.
                    ChainedItems chains       = node.Work.ChainedItems;                 Work.ChainedItems.Copy(chains);

                    // The remaining scalar work values (layer, single flag, base floor name, flow
                    // and air volume) are copied one by one.
                    uint         buf1         = node.Work.LayerID   ; Work.LayerID     = buf1;      // 17.01.26_Ver.4.7
                    bool         isSingle         = node.Work.IsSingle  ; Work.IsSingle    = isSingle;      // 17.01.26_Ver.4.7
                    string       buf2         = node.Work.BaseFloorName; Work.BaseFloorName= buf2;   // 17.06.01_Ver.4.7
                    double       flowvolume   = node.Work.FlowVolume; Work.FlowVolume  = flowvolume; // 17.06.15_Ver.4.7
                    double       airvolume    = node.Work.AirVolume ; Work.AirVolume   = airvolume;  // 17.06.15_Ver.4.7
                }
            }
        }

        // -----------------------------------------------------
        /// <summary>
        /// ノードのコンストラクタ
        /// </summary>
        /// <param name="purposeID">ノードの用途ID</param>
        /// <param name="partsSubSetID">ノードの品番設定ID</param>
        /// <param name="movement">ノードの移動方向・ダクトの変移処理クラス(接続点まで</param>
        public ContainerNode(uint purposeID, uint partsSubSetID, Movement movement)
        {
            // Wflag is zero on a new object, so this leaves only RemakeUnconditional set and marks
            // the node for rebuilding.
            this.Wflag |= WorkFlag.RemakeUnconditional;
            this.purposeID     = purposeID;
            this.partsSubSetID = partsSubSetID; // (17.01.12_Ver.4.7)
            this.movement      = movement;      // (17.09.02_Ver.4.7)
            // With no Movement there is also no port number; branches, singleID and centerID stay
            // null in this constructor.
            if (movement != null)
            {
                this.portNo = new ConnectingPortNo();   // (17.09.02_Ver.4.7)
            }
        }

        // -----------------------------------------------------
        /// <summary>
        /// ノードのコンストラクタ (デフォルトのコンストラクタ)
        /// </summary>
        public ContainerNode()
        {
        }

        // -----------------------------------------------------
        /// <summary>
        /// 先端のノードを得る
        /// </summary>
        public ContainerNode Parent
        {
            get
            {
                // Null on the top node of a tree.
                return this.parent; // ReferenceEquals(null, this.parent)で判定
            }
        }
        /// <summary>
        /// 先端以外のノードを得る
        /// </summary>
        public List<ContainerNode> Branches
        {
            get
            {
                return this.branches;
            }
        }

        /// <summary>
        /// Each of these forwards to get_Branch or get_Node and adds no checks of its own, so they
        /// share those methods' out-of-range results.
        /// </summary>
        public ContainerNode GetBranch(int no) { return get_Branch(no); }
        public ContainerNode Branch(int no) { return get_Branch(no); }
        public ContainerNode GetNode(int no) { return get_Node(no); }
        public ContainerNode Node(int no) { return get_Node(no); }
        public ContainerNode GetBranchNode(int no) { return get_Branch(no); }

        /// <summary>形状タイプ "E"（Movement.ShapeType の値）</summary>
        public const string SHAPE_E = "E";
        /// <summary>
        /// Both forward to get_SingleID, which returns 0 when the list is missing or the index is
        /// too large.
        /// </summary>
        public UInt32 GetSingleID(int no) { return get_SingleID(no); }
        public UInt32 SingleID(int no) { return get_SingleID(no); }

        /// <summary>
        /// 親と先端以外のノードの数（get_Node の添字の範囲）
        /// </summary>
        public int CountParentBranch
        {
            // With two branches and a parent this gives 3, so get_Node indices 0 and 1 reach the
            // branches and index 2 reaches the parent.
            get { return this.ParentNodeCount + this.BranchNodeCount; }
        }

        /// <summary>
        /// 同じノードかどうか
        /// </summary>
        public bool IsSame(ContainerNode node)
        {
            // Compares identity only; a copy made by the copy constructor has the same ID but is
            // not the same node.
            return object.ReferenceEquals(this, node);
        }

        /// <summary>
        /// デバッグ出力用のノードの情報
        /// </summary>
        public string InternalInfo
        {
            get
            {
                // A top node has no parent and shows "-" in place of a parent ID.
                var parentID = this.parent != null ? this.parent.ID.ToString() : "-";
                return "[ID:" + this.ID + " Parent:" + parentID + " Branch:" + this.BranchNodeCount + " Flag:" + this.Wflag + "]";
            }
        }

        /// <summary>
        /// このノードのフラグ（NewEntity を除く）を周りのノードにも立て、立てたノードを返す
        /// </summary>
        /// <param name="exceptThis">true ならこのノード自身は返すコレクションに入れない</param>
        public ContainerNodeCollection FlagsOrSelection(bool exceptThis)
        {
            var nodes = new List<ContainerNode>();
            // SetRemakeFlag_AroundNode receives this node's flags with NewEntity cleared and fills
            // nodes with the nodes it marked.
            this.SetRemakeFlag_AroundNode(this.Wflag & ~WorkFlag.NewEntity, ref nodes);
            if (exceptThis)
            {
                // List.Remove drops only the first entry equal to this node, which is enough as
                // long as the list holds the node once.
                nodes.Remove(this);
            }
            return new ContainerNodeCollection(nodes);
        }

        /// <summary>
        /// 反転の判定結果（Container.IsReversDirection の値）
        /// </summary>
        public enum ReverseType
        {
            /// <summary>反転しない</summary>
            None = 0,
            /// <summary>手継ぎの向きで反転</summary>
            Reverse = 1,
            /// <summary>端のサイズの違いで反転</summary>
            SizeReverse = 2,
            /// <summary>形状データの向きで決まる（強制）</summary>
            ShapeDataType = 3,
        }

        /// <summary>
        /// 手動で挿入するノードの指定（CreateContainer の前の接続口番号に渡す。None は 0：接続口なし）
        /// </summary>
        public enum ManualInsertFlag : short
        {
            None = 0,
        }

        /// <summary>
        /// 先端以外の指定位置のノードを得る
        /// </summary>
        /// <param name="no">先端以外の何番目のノードのインデックス</param>
        /// <returns>指定したノード。範囲外はnull</returns>
        public ContainerNode get_Branch(int no)
        {
            // A node without a branch list answers null for every index, the same as an
            // out-of-range index.
            if (this.branches == null)
            {
                return null;
            }
            else if (no >= 0 && no < this.branches.Count)
            {
                // GC.KeepAlive keeps this node reachable until after the list read; it does not
                // change the result.
                var result = this.branches[no];
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 先端ならば親 
        /// それ以外の指定位置のノードを得る
        /// </summary>
        /// <param name="no">何番目のノードのインデックス</param>
        /// <returns>指定したノード。範囲外は親</returns>
        public ContainerNode get_Node(int no)
        {
            // 先端以外の場合は配列を検索
            if (this.branches == null)
            {
                // With no branch list every index falls through to the parent, so on a node that
                // has only a parent, get_Node(0) returns that parent.
                return this.parent;
            }
            else if (no >= 0 && no < this.branches.Count)
            {
                // Indices 0 to Count-1 give branches. Any other value, negative or too large,
                // gives the parent, which is null on a top node.
                var result = this.branches[no];
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                GC.KeepAlive(this);
                // With two branches, get_Node(2) and get_Node(-1) both return the parent.
                return this.parent;
            }
        }
        /// <summary>
        /// 先端以外 のノード数
        /// </summary>
        public int BranchNodeCount
        {
            get
            {
                // A null list counts as zero branches, so loops bounded by this count simply skip
                // nodes without branches.
                if (this.branches == null)
                {
                    return 0;
                }
                var result = this.branches.Count;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 先端 のノード数
        /// </summary>
        public int ParentNodeCount
        {
            get
            {
                // The parent side counts as 1 or 0 depending on whether a parent link is set.
                return (this.parent != null) ? 1 : 0 ;
            }
        }
        /// <summary>
        /// 自身を含めて全てのノード数
        /// </summary>
        public int NodeCount
        {
            get
            {
                // Counts the neighbours only, branches plus one for a parent; the node itself is
                // not added. Two branches and a parent give 3.
                var parentCount = (this.parent != null)  ? 1 : 0;
                return this.BranchNodeCount + parentCount;
            }
        }
        /// <summary>
        /// The branch count under the name the command parts use (BranchNodeCount).
        /// </summary>
        public int BranchCount
        {
            get
            {
                return this.BranchNodeCount;
            }
        }
        /// <summary>
        /// The route node reached through the parent side (GetRouteNodeOfParentSide), or null.
        /// </summary>
        public ContainerNode ParentRouteNode
        {
            get
            {
                return this.GetRouteNodeOfParentSide();
            }
        }
        /// <summary>
        /// The route node reached through branch no (GetRouteNodeOfBranchSide), or null.
        /// </summary>
        public ContainerNode get_BranchRouteNode(int no)
        {
            return this.GetRouteNodeOfBranchSide(no);
        }
        /// <summary>
        /// The route node reached through neighbour no as get_Node numbers them (GetRouteNode), or null.
        /// </summary>
        public ContainerNode get_NodeRouteNode(int no)
        {
            return this.GetRouteNode(no);
        }
        /// <summary>
        /// The parent node under the name the fabrication commands use (Parent).
        /// </summary>
        public ContainerNode ParentNode
        {
            get
            {
                return this.parent;
            }
        }
        /// <summary>
        /// The route node before this one along the run: the one on the parent side, or null.
        /// </summary>
        public ContainerNode RouteUpperNode
        {
            get
            {
                return this.GetRouteNodeOfParentSide();
            }
        }
        /// <summary>
        /// The route node after this one along the run: the one on branch 0's side, or null.
        /// </summary>
        public ContainerNode RouteLowerNode
        {
            get
            {
                return this.GetRouteNodeOfBranchSide(0);
            }
        }
        /// <summary>
        /// The node after this one for a walk that came from the given node
        /// (GetNodeToBranchingNodeOfOtherNodeSide); null at a branching part.
        /// </summary>
        public ContainerNode GetNextNode(ContainerNode from)
        {
            return this.GetNodeToBranchingNodeOfOtherNodeSide(from);
        }
        /// <summary>
        /// The next node along the main run for a walk that came from parentNode: through branch 0
        /// when it came from the parent, back to the parent when it came from a branch, and from one
        /// end branch to the other on a node without a parent. This node is recorded in
        /// checkedNodes; a next node already there gives null, so a loop ends the walk.
        /// </summary>
        public ContainerNode GetNextMainBranchNode(ContainerNode parentNode, List<ContainerNode> checkedNodes)
        {
            // This node is recorded before the next step is chosen, so a later step that comes
            // back here is detected by the Contains check below.
            if (checkedNodes != null && !checkedNodes.Contains(this))
            {
                checkedNodes.Add(this);
            }
            ContainerNode next;
            // On a node with a parent, arriving from the parent leads on through branch 0, and
            // arriving from anywhere else leads back to the parent.
            if (this.parent != null)
            {
                // Example: for a node with parent P and branches B0 and B1, a walk from P goes to
                // B0, and a walk from B0 or B1 goes to P.
                next = object.ReferenceEquals(parentNode, this.parent) ? this.get_Branch(0) : this.parent;
            }
            else
            {
                // On a top node the two ends are branch 0 and branch 1: arriving from B0 leads to
                // B1, and any other origin leads to B0. A missing B1 gives null from get_Branch.
                next = object.ReferenceEquals(parentNode, this.get_Branch(0)) ? this.get_Branch(1) : this.get_Branch(0);
            }
            // A next node already visited ends the walk with null instead of circling. Without a
            // checkedNodes list no loop check is made.
            if (next != null && checkedNodes != null && checkedNodes.Contains(next))
            {
                next = null;
            }
            GC.KeepAlive(this);
            return next;
        }
        /// <summary>
        /// The route nodes around this node, one on each side (GetAroundRouteNodes).
        /// </summary>
        public List<ContainerNode> GetRouteNodes()
        {
            return this.GetAroundRouteNodes();
        }
        /// <summary>
        /// Whether the node is this node's parent or one of its branches (IsBranchOrParent).
        /// </summary>
        public bool IsBranchOrParentNode(ContainerNode node)
        {
            return this.IsBranchOrParent(node);
        }
        /// <summary>
        /// Whether this route node carries the wedge on one of its side branches (IsWedgeParentRouteNode).
        /// </summary>
        public bool IsWedgeRouteNode(ContainerNode wedgeNode)
        {
            return this.IsWedgeParentRouteNode(wedgeNode);
        }
        /// <summary>
        /// The nodes from this one out of the port to the first route node, this node first and
        /// the route node last (as GetRouteNodeOfPortNoSide walks); null when no node is on the port.
        /// </summary>
        public List<ContainerNode> GetPortNoNodes(short portNo)
        {
            // GetNodeOfPortNoSide picks the neighbour on the given port; a port with no node makes
            // the whole result null, not an empty list.
            ContainerNode node = this.GetNodeOfPortNoSide(portNo);
            if (node == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            List<ContainerNode> nodes = new List<ContainerNode>();
            nodes.Add(this);
            // The list starts with this node, and the rest of the chain is added by the
            // neighbour's walk. This node is passed as the side the walk came from, so it does not
            // turn back.
            node.GetNodesToRouteNodeOfOtherNodeSide(this, ref nodes);
            GC.KeepAlive(this);
            return nodes;
        }
        /// <summary>
        ///  自身のノードID
        /// </summary>
        public UInt32 ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }
        /// <summary>
        /// 単一部材IDの数
        /// </summary>
        public int SingleIDCount
        {
            get
            {
                // Null is reported as zero entries, which is also what the copy constructor relies
                // on when it sizes the new list.
                if (this.singleID == null)
                {
                    return 0;
                }
                var result = this.singleID.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 単一部材IDを取得
        /// </summary>
        /// <param name="no">部材番号</param>
        /// <returns>単一部材ID</returns>
        public UInt32 get_SingleID(int no)
        {
            if (this.singleID == null)
            {
                return 0;
            }
            // Only the upper bound is tested; an index at or past Count returns 0, the same value
            // as a missing list.
            if (no < this.singleID.Count)
            {
                var result = this.singleID[no];
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// 単一部材IDを設定
        /// </summary>
        /// <param name="no">部材番号</param>
        /// <param name="value">部材ID</param>
        public void set_SingleID(int no, UInt32 value)
        {
            if (this.singleID != null)
            {
                // Writes past the end are dropped without error, and with a null list nothing is
                // stored, so this never grows the list.
                if (no < this.singleID.Count)
                {
                    this.singleID[no] = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 部材の基点となる相手ノードのリスト数
        /// </summary>
        public int CenterIDCount
        {
            get
            {
                if (this.centerID == null)
                {
                    return 0;
                }
                var result = this.centerID.Count;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 部材の基点となる相手のノードのIDの取得と設定
        /// </summary>
        /// <param name="no">数</param>
        /// <returns>ノードのID</returns>
        [IndexerName("CenterID")]
        public UInt32 this[int no]
        {
            // Reads follow the same rule as get_SingleID: a missing list or an index at or past
            // Count returns 0.
            get
            {
                if (this.centerID == null)
                {
                    return 0;
                }
                if (no < this.centerID.Count)
                {
                    var result = this.centerID[no];
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return 0;
            }
            set
            {
                // Writes are dropped when the list is null or the index is at or past Count; the
                // list is never extended here.
                if (this.centerID != null)
                {
                    if (no < this.centerID.Count)
                    {
                        this.centerID[no] = value;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ノードの用途ID
        /// </summary>
        public uint PurposeID
        {
            get
            {
                return this.purposeID;
            }
            set
            {
                this.purposeID = value;
            }
        }

        /// <summary>
        /// ノードの品番設定ID   (17.01.12_Ver.4.7 (PartsSubSetID => PartsSubSetID))
        /// </summary>
        public uint PartsSubSetID
        {
            get
            {
                return this.partsSubSetID;
            }
            set
            {
                this.partsSubSetID = value;
            }
        }
        /// <summary>
        /// ノードの移動方向・ダクトの変移処理クラス(接続点まで   (17.09.02_Ver.4.7)
        /// </summary>
        public Movement Movement
        {
            get
            {
                return this.movement;
            }
            set
            {
                this.movement = value;
            }
        }
        /// <summary>
        /// ノードの mv.CodeName      (17.09.02_Ver.4.7)
        /// </summary>
        public string  ShapeType
        {
            get
            {
                // A node without Movement has no shape name and returns null rather than throwing.
                if (this.movement == null)
                {
                    return null;
                }
                var result = this.movement.ShapeType;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 接続ポートのノード接続ポートNoのプロパティ
        /// </summary>
        public ConnectingPortNo PortNo
        {
            get { return this.portNo; }
            set { this.portNo = value; }
        }

        /// <summary>
        /// ( (WorkFlag)((ushort)Wflag & (ushort)0b_0111_1111_1111_1111));   // NOTE:(17.01.12_Ver.4.7)
        ///     ノードのステータスフラグのプロパティ
        /// </summary>
        public WorkFlag Flag
        {
            get
            {
                // Returns Wflag with the top bit cleared; for a raw value of 0x8005 this gives
                // 0x0005.
                return (WorkFlag)((ushort)Wflag & (ushort)0b_0111_1111_1111_1111);
            }
            set
            {
                // The test is true only when the top bit of Wflag is clear, meaning masking does
                // not change the value.
                if ((uint)((ushort)Wflag & (ushort)0b_0111_1111_1111_1111)     == //比較
                        (ushort)Wflag) 
                {
                    Wflag = value;
                }
                else
                {
                    // When the top bit was set, the new value gets NewEntity ORed in. Example:
                    // with Wflag 0x8001, assigning 0x0004 stores 0x0004 | NewEntity, while with
                    // Wflag 0x0001 the same assignment stores 0x0004.
                    Wflag = value | WorkFlag.NewEntity;
                }
            }
        }

        /// <summary>
        ///     ノードのステータスフラグに指定フラグを追加するプロパティ
        /// </summary>
        public WorkFlag FlagOr
        {
            // Unlike Flag, this getter returns the raw Wflag with the top bit kept; its setter
            // only adds bits and never clears any.
            get { return Wflag; }
            set
            {
                Wflag |= value;
            }
        }

        /// <summary>
        ///     ノードのステータスフラグに指定フラグの状態を反転するプロパティ
        /// </summary>
        public WorkFlag FlagXor
        {
            set
            {
                // Toggles every bit in value; applying the same value twice puts Wflag back where
                // it started.
                Wflag ^= value;
            }
        }

        /// <summary>
        ///     ワーク(作業用)データのプロパティ
        /// </summary>
        public WorkParameter Work
        {
            get
            {
                // Created on first read, so no WorkParameter exists until something uses Work or
                // one of the Work-backed properties below.
                if (this.workParameter == null)
                {
                    this.workParameter = new WorkParameter();
                }
                return this.workParameter;
            }
        }

        /// <summary>
        ///     ワーク(部材名称の階層)データのプロパティ
        /// </summary>
        public Stack<String> WorkPath
        {
            get
            {
                return this.Work.Path;
            }
            set
            {
                Work.Path = value;
            }
        }

        /// <summary>
        ///     ワーク(部材名称の階層 詳細)データのプロパティ
        /// </summary>
        public Stack<String> WorkFullPath
        {
            get
            {
                return this.Work.FullPath;
            }
            set
            {
                this.Work.FullPath = value;
            }
        }

        /// <summary>
        ///     ワーク(部材形状名)データのプロパティ
        /// </summary>
        public Stack<String> WorkShapeType
        {
            get
            {
                return this.Work.ShapeType;
            }
            set
            {
                this.Work.ShapeType = value;
            }
        }
        /// <summary>
        ///     ワーク(部材の角度引数)データのプロパティ
        /// </summary>
        public Stack<double> WorkAngle
        {
            get
            {
                return this.Work.Angle;
            }
            set
            {
                this.Work.Angle = value;
            }
        }
        /// <summary>
        ///     ワーク(部材の寸法)データのプロパティ
        /// </summary>
        public Stack<Size> WorkSize
        {
            get
            {
                return this.Work.Size;
            }
            set
            {
                this.Work.Size = value;
            }
        }
        /// <summary>
        ///     ワーク(ダクトの定義)データのプロパティ
        /// </summary>
        public SettingsProvider WorkDuctParameter
        {
            get
            {
                return this.Work.DuctParameter;
            }
            set
            {
                this.Work.DuctParameter = value;
            }
        }
        /// <summary>
        ///     ワーク(曲り経路の定義)データのプロパティ
        /// </summary>
        public SettingsProvider WorkBendRouteParameter
        {
            get
            {
                return this.Work.BendRouteParameter;
            }
            set
            {
                this.Work.BendRouteParameter = value;
            }
        }
        /// <summary>
        ///     ワーク(関連部材の情報)データのプロパティ
        /// </summary>
        public ChainedItems WorkChainedItems
        {
            get
            {
                return this.Work.ChainedItems;
            }
            set
            {
                this.Work.ChainedItems = value;
            }
        }
        /// <summary>
        ///  ワーク(作業用)用のIDのプロパティの取得と設定
        /// </summary>
        public uint WorkID
        {
            get
            {
                return this.workID;
            }
            set
            {
                this.workID = value;
            }
        }

        //---ここから独自プロパティ

        /// <summary>
        ///  ノードの内部情報を表すデバック用文字列のプロパティ
        /// </summary>
        public System.String DebugString
        {
            get
            {
                // The shape name is followed by the masked flags, and " | NewEntity" is added only
                // when IsOnNewEntityFlag reports that flag.
                if (this.IsOnNewEntityFlag())
                {
                    var result = this.ShapeType + " : "+
                           // NOTE;(17.01.12_Ver.4.7)
                           ((WorkFlag)((ushort)Flag & (ushort)0b_0111_1111_1111_1111)) + 
                           "| NewEntity";
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    var result = this.ShapeType +" : "+ 
                           // NOTE;(17.01.12_Ver.4.7)
                           ((WorkFlag)((ushort)Flag & (ushort)0b_0111_1111_1111_1111)); 
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        /// <summary>
        ///  指定したノードの子番号を 取得する
        /// </summary>
        /// <param name="node">ノード</param>
        /// <returns>節番号。見つからないときは -1</returns>
        public int GetBranchIndex(ContainerNode node)
        {
            // Matches by reference, so an equal but separate node, such as a copy, gives -1.
            for (int index = 0; index < this.BranchNodeCount; index++)
            {
                // The index returned here is the one get_Branch and get_Node accept for that
                // branch.
                if (ContainerNode.ReferenceEquals(node, this.branches[index]))
                {
                    return index;
                }
            }
            GC.KeepAlive(this);
            return -1;
        }


        /// <summary>
        /// 指定したIDに該当する部材を再帰的に検索
        /// </summary>
        /// <param name="findid">検索するID.</param>
        /// <returns>見つけたノード。見つからないときはnull</returns>
        public ContainerNode Find(uint findid)
        {
            // The starting node is tested first, so a match on itself returns before any search
            // structures are made.
            if (this.id == findid)
                return this;
            ContainerNode aNode;
            // Records each node already pushed, so following both parent and branch links cannot
            // revisit a node or loop on a cycle.
            Dictionary<ContainerNode, ContainerNode> sed = new Dictionary<ContainerNode, ContainerNode>();
            Stack<ContainerNode> stack = new Stack<ContainerNode>();

            // 起点から先にプッシュ
            stack.Push(this);
            sed.Add(this, this);

            while (stack.Count > 0)
            {
                ContainerNode parent = stack.Pop();
                // The bound includes one extra index when there is a parent, and get_Node maps
                // that last index to the parent, so each neighbour in both directions is visited.
                for (int i = 0; i < parent.BranchNodeCount + (parent.parent == null ? 0 : 1); i++)
                {
                    // Each neighbour is tested when it is first found, not when it is popped, so
                    // the first matching node found by this depth-first order is returned.
                    aNode = parent.get_Node(i);
                    if (aNode != null && sed.ContainsKey(aNode) == false)
                    {
                        if (aNode.id == findid)
                            return aNode;
                        stack.Push(aNode);
                        sed.Add(aNode, aNode);
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        ///  親方向(始点方向)依存のネットワークで終端(端点ノード)を可能な限り探す.
        /// </summary>
        /// <returns></returns>
        public ContainerNode FindEndNodeOfParentSide()
        {
            ContainerNode curNode, parent;
            // Holds the IDs already passed on the way up. A repeated ID ends the walk, so a parent
            // chain that loops back does not run forever.
            UInt32Collection check = new UInt32Collection();

            curNode = this;
            if (this.parent != null)
            {
                do
                {
                    UInt32 sedid = curNode.id;
                    // A node whose ID is 0 is not recorded, so it never triggers the repeat check.
                    if (sedid != 0)
                    {
                        UInt32 uint32 = sedid;
                        if (check.Contains(uint32))
                            break;
                        check.Add(curNode.id);
                    }
                    // When the parent's parent is the current node, the two nodes point at each
                    // other; the walk stops and returns the current node.
                    parent = curNode.parent.parent;
                    if (parent != null && ContainerNode.ReferenceEquals(parent, curNode))
                        break;
                    // Example: for A under B under C, starting at A the walk moves to B, then to
                    // C; C has no parent, so C is returned. A node without a parent returns
                    // itself.
                    curNode = curNode.parent;
                } while (curNode.parent != null);
            }
            GC.KeepAlive(this);
            // After a break the node returned is the one at which the repeat or two-node loop was
            // seen, not the node before it.
            return curNode;
        }

        /// <summary>
        ///  枝方向(末端方向)依存のネットワークで終端(端点ノード)を可能な限り探す.
        /// </summary>
        /// <returns></returns>
        public ContainerNode FindEndNodeOfBranchSide()
        {
            // ジョイントは外す
            if(this.movement.IsJunction())
            {
                // A junction node gives null here, so callers must handle a missing end.
                GC.KeepAlive(this);
                return null;
            }
            ContainerNode node1 = this;
            // 起点は変らない
            ContainerNode ret = this;
            List<ContainerNode> sedNodes = new List<ContainerNode>();
            if (this != null)
            {
                while (true)
                {
                    //ちゃんと枝が有るか
                    if (node1.BranchNodeCount == 0)
                    {
                        // A node without branches is an end; setting node1 to null exits below
                        // with ret still pointing at it.
                        node1 = null;
                    }
                    else
                    {
                        // The main-road step is asked from this node's parent side with false as
                        // the second argument. The step is accepted only when the node returned is
                        // a child of this node, so the walk moves strictly toward the branches.
                        ContainerNode node2 = node1.parent;
                        ContainerNode node3 = node1.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(node2, false);
                        // No next node, or one that is not a child of node1, stops the walk with
                        // ret at the last accepted node.
                        if (node3 == null || !ContainerNode.ReferenceEquals(node3.parent, node1))
                        {
                            break;
                        }
                        node1 = node3;
                    }
                    if (node1 == null)
                        break;
                    else
                        ret = node1;
                    // The walk stops after stepping onto a wedge node, which is still returned, or
                    // onto a node seen before, which keeps a loop from running forever.
                    if (node1.IsWedgeNode() || sedNodes.Contains(node1))
                        break;
                    else //無限ループの検査時
                        sedNodes.Add(node1);
                }
            }
            GC.KeepAlive(this);
            return ret;
        }


        /// <summary>
        /// 直線グループ(部材)のノードか?
        /// </summary>
        /// <returns>ダクトのルートノードであれば true　それ以外は false </returns>
        public Boolean IsRoute()
        {
            var result = (this.movement.IsRoute()); // (17.09.02_Ver.4.7)

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ジョイントグループ(部材)のノードか?
        /// </summary>
        /// <returns></returns>
        public Boolean IsJunction()
        {
            var result = (this.movement.IsJunction()); // (17.09.02_Ver.4.7)

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// EJ部材( or ST)か?
        /// </summary>
        /// <returns></returns>
        public Boolean IsJoint()
        {
            // True only when the Movement reports both that its parts can be changed and that it
            // can turn.
            var result = (this.movement.CanChangeParts() && this.movement.CanTurn()); // (17.09.02_Ver.4.7)

            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Ｔ型部材(部材名称)か?
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeT()
        {
            // Prefix test on the shape name, so "T" also matches "T-90", "T-112" and any other
            // name starting with T.
            var result = (this.movement.ShapeType.StartsWith("T")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// T-90 部材(部材名称)
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeT90()
        {
            // A prefix test also accepts suffixed names, so "T-90(U)" and "T-90(D)" count as T-90.
            var result = (this.movement.ShapeType.StartsWith("T-90")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// T-112 部材(部材名称)
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeT112()
        {
            var result = (this.movement.ShapeType.StartsWith("T-112")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// T-135 部材(部材名称)
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeT135()
        {
            var result = (this.movement.ShapeType.StartsWith("T-135")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// T-180 部材(部材名称)
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeT180()
        {
            var result = (this.movement.ShapeType.StartsWith("T-180")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// X型部材(部材名称)か?
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeX()
        {
            var result = (this.movement.ShapeType.StartsWith("X")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// X-90 部材(部材名称)
        /// </summary>
        public Boolean IsShapeX90()
        {
            var result = (this.movement.ShapeType.StartsWith("X-90")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// X-112 部材(部材名称)
        /// </summary>
        public Boolean IsShapeX112()
        {
            var result = (this.movement.ShapeType.StartsWith("X-112")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// X-135 部材(部材名称)
        /// </summary>
        public Boolean IsShapeX135()
        {
            var result = (this.movement.ShapeType.StartsWith("X-135")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// X-180 部材(部材名称)
        /// </summary>
        public Boolean IsShapeX180()
        {
            var result = (this.movement.ShapeType.StartsWith("X-180")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// C型部材(部材名称)か?
        /// </summary>
        /// <returns></returns>
        public  Boolean IsShapeC()
        {
            var result = (this.movement.ShapeType.StartsWith("C")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// L型部材(部材名称)か?
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeL()
        {
            var result = (this.movement.ShapeType.StartsWith("L")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// L-90 部材(部材名称)
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeL90()
        {
            var result = (this.movement.ShapeType.StartsWith("L-90")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// L-45 部材(部材名称)
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeL45()
        {
            var result = (this.movement.ShapeType.StartsWith("L-45")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// L-135 部材(部材名称)
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeL135()
        {
            var result = (this.movement.ShapeType.StartsWith("L-135")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// S部材(部材名称)か?
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeS()
        {
            var result = (this.movement.ShapeType.StartsWith("S")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 部材名称は先頭が"B"か
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeB()
        {
            var result = (this.movement.ShapeType.StartsWith("B")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Y部材(部材名称)か?
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeY()
        {
            var result = (this.movement.ShapeType.StartsWith("Y")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 部材名称は先頭が"U"か
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeU()
        {
            var result = (this.movement.ShapeType.StartsWith("U")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 部材名称は先頭が"Z"か
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeZ()
        {
            var result = (this.movement.ShapeType.StartsWith("Z")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 部材名称は先頭が"W"か
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeW()
        {
            var result = (this.movement.ShapeType.StartsWith("W")); // (17.09.02_Ver.4.7)
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// グループ化合流(四ダクトの継手)のノードか?
        /// </summary>
        /// <returns></returns>
        public Boolean IsJointT()
        {
            // These combine the joint test with a shape prefix: IsJointT needs both IsJoint and a
            // shape name starting with "T".
            var result = (this.IsJoint() && this.IsShapeT()); // (17.09.02_Ver.4.7)
            return result;
        }
        /// <summary>
        /// グループ化合流(四ダクトの継手)のノードか?
        /// </summary>
        /// <returns></returns>
        public Boolean IsJointX()
        {
            var result = (this.IsJoint() && this.IsShapeX()); // (17.09.02_Ver.4.7)
            return result;
        }
        /// <summary>
        /// グループ化合流(四ダクトの継手)のノードか?
        /// </summary>
        /// <returns></returns>
        public Boolean IsJointC()
        {
            var result = (this.IsJoint() && this.IsShapeC()); // (17.09.02_Ver.4.7)
            return result;
        }
        /// <summary>
        /// グループ化合流(四ダクトの継手)のノードか?
        /// </summary>
        /// <returns></returns>
        public Boolean IsJointL45()
        {
            var result = (this.IsJoint() && this.IsShapeL45()); // (17.09.02_Ver.4.7)
            return result;
        }

        /// <summary>
        /// 形状の名称文字列は有効な文字列か?
        /// </summary>
        /// <returns></returns>
        public static Boolean IsShapeMatchStep(string shapeType)
        {
            // Whole-string equality, not a prefix test: only these four names match, so "T-90"
            // without a suffix returns false.
            if (shapeType == "T-45(U)") return true;
            if (shapeType == "T-45(D)") return true;
            if (shapeType == "T-90(U)") return true;
            if (shapeType == "T-90(D)") return true;
            return false;
        }

        /// <summary>
        ///    ノードの形状の(mv.CodeName)の文字から
        ///     T形系の形状の分岐ノードか?
        /// </summary>
        /// <returns></returns>
        public Boolean IsShapeMatchStep()
        {
            // Flexible movements are excluded before the name is checked.
            if (this.movement.IsFlexible())
            {
                var result = false;
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                var result = ContainerNode.IsShapeMatchStep(this.movement.ShapeType);
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 単品品番か?
        /// </summary>
        /// <returns>単品品番であれば true それ以外はfalse</returns>
        public Boolean IsStandAlone()
        {
            // GetAllNodes supplies the nodes that the checks below count and inspect.
            var node_list = this.GetAllNodes( );
            // A list holding just one route node is not stand-alone.
            if( (node_list.Count == 1) && (node_list[0].movement.IsRoute()) )
            {
                var result = false;
                GC.KeepAlive(this);
                return result;
            }
            // ポート接続のみなら単品
            if (node_list.Count < 2)
            {
                // With fewer than two nodes left (none, or one node that is not a route) the
                // result is true.
                var result = true;
                GC.KeepAlive(this);
                return result;
            }
            // Counts nodes that cannot follow. One such node is allowed; a second makes the result
            // false.
            var nonFollowingCount = 0;
            foreach (ContainerNode node in node_list)
            {
                // Any route node among several makes the result false at once. Example: three
                // nodes, none a route and one unable to follow, give true.
                if (node.movement.IsRoute())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!node.movement.CanFollow())
                {
                    ++nonFollowingCount;
                    if (nonFollowingCount > 1)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 二次元方向(方向ベクトルが水平のダクトか)か?
        /// </summary>
        /// <returns></returns>
        public Boolean IsFlatVector()
        {
            // Perpendicular to the Z vector means a horizontal direction; a vertical run returns
            // false.
            var result = this.movement.Vector.IsVertical(Point.ZVector); // (17.09.02_Ver.4.7)

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 高さ方向(方向ベクトルが垂直のダクトか?)
        /// </summary>
        /// <returns></returns>
        public Boolean IsVerticalVector()
        {
            // Parallel to the Z vector means a vertical run.
            var result = this.movement.Vector.IsParallel(Point.ZVector); // (17.09.02_Ver.4.7)

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        ///  直線のルートノードか
        /// </summary>
        /// <param name="routenode"></param>
        /// <returns></returns>
        public Boolean IsStraightRouteNode(ContainerNode routenode)
        {
            // Parallel directions are required first; a null or non-parallel node returns false
            // before any line is built.
            if( !this.IsParallelRouteNode( routenode ) )
            {
                return false;
            }
            Point point;
            var sp1 = routenode.movement.GetLine().S;            // (17.09.02_Ver.4.7)
            var line = routenode.movement.GetLine( );            // (17.09.02_Ver.4.7)  
            // The other node's line start is passed to this node's GetOnLinePoint. The result is
            // true only when the point returned IsNear that start point.
            point = this.movement.GetOnLinePoint( line.S );// (17.09.02_Ver.4.7)
            if (point.IsNear(sp1))
            {
                var result = true;
                GC.KeepAlive(this);
                return result;
            }
            return false;
        }

        /// <summary>
        /// 平行のルートノードか
        /// </summary>
        /// <param name="routenode"></param>
        /// <returns></returns>
        public Boolean IsParallelRouteNode(ContainerNode routenode)
        {
            if( routenode == null )
            {
                return false;
            }
            Point vector1 = movement.Vector;       // (17.09.02_Ver.4.7)
            Point vector2 = routenode.movement.Vector; // (17.09.02_Ver.4.7)
            // When either vector reports IsNear(), no parallel test is made and the answer is
            // false.
            if (vector1.IsNear()==false && vector2.IsNear()==false)
            {
                var result = vector1.IsParallel(vector2); // (17.09.02_Ver.4.7)
                GC.KeepAlive( this );
                return result;
            }
            var result2 = false;
            GC.KeepAlive( this );
            return result2;
        }

        /// <summary>
        /// ノードの形状は傾きの変更が可能か
        /// </summary>
        /// <returns></returns>
        public Boolean CanTilt()
        {
            MvRoute mvRoute;
            // Only route movements that are MvRoute instances are checked; their grade decides
            // through Movement.CanTilt, and any other node returns false.
            if (this.movement.IsRoute() && (mvRoute = this.movement as MvRoute) != null) //直線形状
            {
                var result = Movement.CanTilt(mvRoute.Grade);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        ///  ノードの形状は傾きが変更ができて
        ///    方向ベクトルが水平では ないか
        /// </summary>
        /// <returns></returns>
        public Boolean IsTiltRoute()
        {
            // Short-circuits, so IsFlatVector is evaluated only for a node that can tilt.
            return (this.CanTilt() && !this.IsFlatVector());
        }

        /// <summary>
        ///  ノードは　ルートノードが先端にある
        /// </summary>
        /// <returns></returns>
        public Boolean HaveWedgeNode()
        {
            // Only a movement that can be trimmed looks for wedge neighbours; any other returns
            // false.
            if( this.movement.CanTrim() )
            {
                // The loop covers the branches and then the parent through get_Node's last index,
                // so a wedge on either side gives true.
                for (var j = 0; j < this.BranchNodeCount + (parent == null ? 0 : 1); j++)
                {
                    if (get_Node(j).IsWedgeNode())
                    {
                        var result = true;
                        GC.KeepAlive(this);
                        return result;
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///  ノードはルートノードの先端部が主形状にあるか
        /// </summary>
        /// <param name="edgeNo"></param>
        /// <returns></returns>
        public Boolean IsEdgeRouteNode(ref Int16 edgeNo)
        {
            // edgeNo is reset on every call, so a false result always leaves it at 0.
            edgeNo = 0;
            ContainerNode node1  = this.parent;
            if (node1 != null)
            {
                // Each side is reduced to its main node first; if either side has no node, the
                // method returns false.
                node1 = node1.GetMainNode( );
            }
            ContainerNode node2 = get_Branch(0);
            if (node2 != null)
            {
                node2 = node2.GetMainNode( );
            }
            if ((node1 != null) && (node2 != null))
            {
                // 終端ノード これより先にも部材あるか
                if (node1.IsEdgeNode( ) && !node1.movement.IsJunction())
                {
                    // When the parent side is an edge that is not a junction, edgeNo becomes 1
                    // only if the branch side is not such an edge. If both sides are, edgeNo stays
                    // 0 and the result is still true.
                    if( !node2.IsEdgeNode() || node2.movement.IsJunction())
                    {
                        edgeNo = 1;
                    }
                    var result = true;
                    GC.KeepAlive(this);
                    return result;
                }
                else if (node2.IsEdgeNode() && !node2.movement.IsJunction())
                {
                    // Reached only when the parent side is not a usable edge. Example: parent-side
                    // main node not an edge and branch-side main node an edge that is not a
                    // junction gives edgeNo 2.
                    edgeNo = 2;
                    var result = true;
                    GC.KeepAlive(this);
                    return result;
                }                
            }
            return false;
        }
    }
}
