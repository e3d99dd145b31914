/*
 * Keeps a graph of ContainerNode objects linked by a parent reference and a branch list, along
 * with the port number each node stores for each link in portNo. The traversals walk these links
 * with a stack or by recursion. They track reached nodes in a dictionary or collection, so each
 * node is entered once. Clone and SetNodes build on them to copy the graph and to remap links
 * through old-to-new dictionaries. Read and Write store a node under keys prefixed with "N." and
 * its index, so every linked node needs an index in the caller's dictionary. Port lookups pair
 * branch index i with portNo.Branches[i], which RecoverBranchPortNoForBranchNodeCount keeps at
 * BranchNodeCount entries.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
  /// <summary>
  /// 配管系統ノードクラスです。
  /// </summary>
  public partial class ContainerNode
  {
    /// <summary>
    /// データをノードに設定し，設定した直管データをコレクションとして返します。
    /// </summary>
    /// <param name="item0">始点側直管</param>
    /// <param name="item1">終点側直管</param>
    /// <param name="handleVector">下流側接点タブから上流側接点タブに向かうベクトル</param>
    /// <param name="rev">始点終点接点インデックスを反転する場合は true </param>
    /// <returns>直管データコレクション</returns>
    public ChainedItems SetMovementAndPortNo(ChainedItem item0
                                               , ChainedItem item1
                                               , Point handleVector
                                               , bool rev)
    {
      // Starts from a fixed layout: the parent port is 1, and port 2 is appended to whatever
      // Branches already holds. item0 takes the parent port value set here, before any reversal.
      this.portNo.Parent = 1;
      this.portNo.Branches.Add(2);
      // movement must already exist, because Set is called on it directly with both items' point
      // and vector plus handleVector.
      this.movement.Set(item0.Point, item0.Vector, item1.Point, item1.Vector, handleVector);
      item0.No = this.portNo.Parent;

      // The index-0 port is saved before rev can overwrite it, so item1 always gets the value from
      // before the reversal. With rev the parent and index-0 ports swap: Parent takes that saved
      // value and index 0 takes 1, while both items keep the numbers already given.
      short backup = this.portNo[0];
      item1.No = backup;
      if (rev == true)
      {
        this.portNo.Parent = backup;
        this.portNo[0] = item0.No;
      }

      // With exactly two branch nodes the parent slot is emptied. The index-0 port is appended to
      // Branches, index 0 takes the parent's port, and Parent becomes 0. Example without rev:
      // Parent 1 and index 0 = p0 become Parent 0 and index 0 = 1, with p0 appended at the end.
      if (this.BranchNodeCount == 2)
      {
        this.portNo.Branches.Add(this.portNo[0]);
        this.portNo[0] = this.portNo.Parent;
        this.portNo.Parent = 0;
      }

      // The returned collection holds the same item objects whose No was just set, start-side item
      // first.
      ChainedItems items = new ChainedItems();
      items.Add(item0);
      items.Add(item1);

      // GC.KeepAlive keeps this instance reachable up to this call; the same call closes most
      // methods here and does not change any returned data.
      GC.KeepAlive(this);

      return items;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードから末端ノードを辿り，到達したノードを辞書に追加する。
    /// </summary>
    /// <param name="nodes">ノード格納辞書</param>
    private void GetAllNodes(Dictionary<ContainerNode, ContainerNode> nodes)
    {
      // Iterative depth-first walk. A node is marked in the dictionary when it is pushed, not when
      // it is popped, so no node is pushed twice even where parent and branch links form cycles.
      Stack<ContainerNode> stack = new Stack<ContainerNode>();
      stack.Push(this);

      // Dictionary.Add throws ArgumentException if this is already in nodes, so callers must not
      // put the start node in beforehand.
      nodes.Add(this, this);

      if (stack.Count > 0)
      {
        do
        {
          ContainerNode node = stack.Pop();

          // The index range covers every branch plus one more slot when a parent exists, so
          // Node(i) is asked for each neighbour of the popped node; null results are skipped.
          for (int i = 0; i < node.BranchNodeCount + ((node.parent != null) ? 1 : 0); i++)
          {
            ContainerNode child = node.Node(i);
            if (child != null)
            {
              // Nodes already in the dictionary, including any the caller put there, are neither
              // pushed nor walked through, so they act as barriers to the walk.
              if (!nodes.ContainsKey(child))
              {
                stack.Push(child);
                nodes.Add(child, child);
              }
            }
          }
        } while (stack.Count > 0);
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードから末端ノードを辿り，到達したノードを引数のリストに上書きする。
    /// </summary>
    /// <param name="nodes">ノードリスト</param>
    private void GetAllNodes(List<ContainerNode> nodes)
    {
      // The dictionary is seeded with the list's nodes, so the walk treats them as already reached
      // and does not go past them. A duplicate in nodes, or this already being in nodes, makes Add
      // throw.
      Dictionary<ContainerNode, ContainerNode> dic = new Dictionary<ContainerNode, ContainerNode>(nodes.Count);

      foreach (ContainerNode node in nodes)
      {
        dic.Add(node, node);
      }

      this.GetAllNodes(dic);

      // The list is overwritten with the seeded nodes plus every newly reached node, so the
      // caller's original entries stay in the result.
      nodes.Clear();

      foreach (KeyValuePair<ContainerNode, ContainerNode> p in dic)
      {
        nodes.Add(p.Key);
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードから末端ノードを辿り，到達したノードをリストとして返す。
    /// </summary>
    /// <returns>ノードリスト</returns>
    public List<ContainerNode> GetAllNodes()
    {
      // The result holds this node and every node the walk reaches through Node(i), each once.
      Dictionary<ContainerNode, ContainerNode> dic = new Dictionary<ContainerNode, ContainerNode>();

      this.GetAllNodes(dic);

      List<ContainerNode> li = new List<ContainerNode>(dic.Count);
      foreach (KeyValuePair<ContainerNode, ContainerNode> p in dic)
      {
        li.Add(p.Key);
      }

      GC.KeepAlive(this);

      return li;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードから末端ノードを辿り，到達したノードを返す。
    /// </summary>
    /// <returns>ノードコレクション</returns>
    public ContainerNodeCollection GetAllNodeCollections()
    {
      // Same stack walk as the dictionary overload, but reached nodes are tracked through Contains
      // on the returned collection itself.
      ContainerNodeCollection nodes = new ContainerNodeCollection();

      Stack<ContainerNode> stack = new Stack<ContainerNode>();
      stack.Push(this);

      nodes.Add(this);

      if (stack.Count > 0)
      {
        do
        {
          ContainerNode node = stack.Pop();

          for (int i = 0; i < node.BranchNodeCount + ((node.parent != null) ? 1 : 0); i++)
          {
            ContainerNode child = node.Node(i);
            if (child != null)
            {
              if (!nodes.Contains(child))
              {
                stack.Push(child);
                nodes.Add(child);
              }
            }
          }
        } while (stack.Count > 0);
      }

      GC.KeepAlive(this);

      return nodes;
    }

    /// <summary>
    /// クローンを作成します。
    /// </summary>
    /// <returns>自ノードのクローン</returns>
    public ContainerNode Clone()
    {
      // Two passes are needed. First every reached node is copied, then the copies are rewired,
      // because a copy's neighbours must exist before its links can point at them.
      ContainerNodeCollection nodes = this.GetAllNodeCollections();

      Dictionary<ContainerNode, ContainerNode> dictionary = new Dictionary<ContainerNode, ContainerNode>();

      foreach (ContainerNode node in nodes)
      {
        // Below, the copy's parent and branch references are treated as still pointing at original
        // nodes. Those originals serve as keys to find their copies.
        ContainerNode clone = new ContainerNode(node);
        dictionary.Add(node, clone);
      }

      foreach (KeyValuePair<ContainerNode, ContainerNode> pair in dictionary)
      {
        ContainerNode clone = pair.Value;
        // Each lookup needs the linked original to be in the dictionary; a linked node the walk
        // did not reach would throw KeyNotFoundException.
        ContainerNode p = clone.Parent;
        if (p != null)
        {
          clone.parent = dictionary[p];
        }

        List<ContainerNode> li = clone.Branches;
        if(li != null)
        {
          for (int i = 0; i < li.Count; i++)
          {
            clone.branches[i] = dictionary[clone.branches[i]];
          }
        }
      }

      GC.KeepAlive(this);

      // Returns the copy of the starting node.
      return dictionary[this];
    }

    /// <summary>
    /// インスタンスメソッド
    /// ノードから分離ノードに到達するまで辿り，到達したノードを辞書に追加する。
    /// </summary>
    /// <param name="nodes">ノード格納辞書</param>
    private void GetAllNodes_ToSeparateNode(Dictionary<ContainerNode, ContainerNode> nodes)
    {
      // This node is recorded before the separation test, so a separate node is included in the
      // result but its own links are not followed. Starting on a separate node yields just that
      // node. Add throws if this is already present.
      nodes.Add(this, this);

      if (!this.IsSeparate())
      {
        if(this.branches != null)
        {
          //ノードの探索
          foreach (ContainerNode n in this.branches)
          {
            if (n != null && !nodes.ContainsKey(n))
            {
              n.GetAllNodes_ToSeparateNode(nodes);
            }
          }
        }

        if(this.parent != null && !nodes.ContainsKey(this.parent))
        {
          this.parent.GetAllNodes_ToSeparateNode(nodes);
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// インスタンスメソッド
    /// ノードから分離ノードに到達するまで辿り，到達したノードを返す。
    /// </summary>
    /// <returns>ノードリスト</returns>
    public List<ContainerNode> GetAllNodes_ToSeparateNode()
    {
      // The result is the region around this node bounded by separate nodes, with the boundary
      // nodes included.
      Dictionary<ContainerNode, ContainerNode> dictionary = new Dictionary<ContainerNode, ContainerNode>();

      this.GetAllNodes_ToSeparateNode(dictionary);

      List<ContainerNode> nodes = new List<ContainerNode>(dictionary.Count);
      foreach (KeyValuePair<ContainerNode, ContainerNode> p in dictionary)
      {
        nodes.Add(p.Key);
      }

      GC.KeepAlive(this);

      return nodes;
    }

    /// <summary>
    /// Recursively collects this node and everything reached through branch links only. Parent
    /// links are never followed, so upstream nodes are left out unless some branch path leads back
    /// to them. Add throws if this is already in nodes.
    /// </summary>
    private void GetNodes_OfBranchSide(Dictionary<ContainerNode, ContainerNode> nodes)
    {
      nodes.Add(this, this);

      if (this.branches != null)
      {
        foreach (ContainerNode n in this.branches)
        {
          if (n != null && !nodes.ContainsKey(n))
          {
            n.GetNodes_OfBranchSide(nodes);
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// インスタンスメソッド
    /// ブランチの方向から終端ノードを辿り，到達したノードを返す。
    /// </summary>
    /// <returns>ノードリスト</returns>
    public List<ContainerNode> GetNodes_OfBranchSide()
    {
      Dictionary<ContainerNode, ContainerNode> dictionary = new Dictionary<ContainerNode, ContainerNode>();

      this.GetNodes_OfBranchSide(dictionary);

      List<ContainerNode> nodes = new List<ContainerNode>(dictionary.Count);
      foreach (KeyValuePair<ContainerNode, ContainerNode> p in dictionary)
      {
        nodes.Add(p.Key);
      }

      GC.KeepAlive(this);

      return nodes;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードまたは親方向から終端ノードを辿り，到達したノードを返す。
    /// </summary>
    public List<ContainerNode> GetNodes_OfParentSide()
    {
      // Seeding the list with this makes the walk from the parent treat this as already reached.
      // The result is this node plus whatever the parent reaches without passing through this
      // node; with no parent it is just this node.
      List<ContainerNode> nodes = new List<ContainerNode>();
      nodes.Add(this);

      if(this.parent != null && !nodes.Contains(this.parent))
      {
        parent.GetAllNodes(nodes);
      }

      GC.KeepAlive(this);

      return nodes;
    }

    /// <summary>
    /// ノードリンクを設定します。
    /// </summary>
    /// <param name="dictionary">元新ノード辞書</param>
    public void SetNodes(Dictionary<ContainerNode, ContainerNode> dictionary)
    {
      // Remaps links through an old-to-new dictionary. A parent missing from the dictionary is set
      // to null rather than left pointing at an old node.
      if (this.parent != null)
      {
        if (dictionary.ContainsKey(this.parent))
        {
          this.parent = dictionary[this.parent];
        }
        else
        {
          this.parent = null;
        }
      }

      if (this.branches != null)
      {
        for (int i = 0; i < this.branches.Count; i++)
        {
          // ContainsKey on a Dictionary throws ArgumentNullException for a null key, so branch
          // entries are expected to be non-null here.
          if (dictionary.ContainsKey(this.branches[i]))
          {
            this.branches[i] = dictionary[this.branches[i]];
          }
          else
          {
            // An unmapped branch goes through RemoveBranchOfNodeSide, and i is stepped back so
            // index i is examined again on the next pass. The loop bound rereads branches.Count on
            // each pass.
            this.RemoveBranchOfNodeSide(this.branches[i]);
            i--;
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// IDの置き換えが必要な情報を参照してIDを置き換えます。
    /// </summary>
    /// <param name="info">IDの置き換えが必要な情報</param>
    public void ReplacedEntityID(ReplacedInformation info)
    {
      // Each ID is looked up in info.Dictionary: a mapped ID is replaced and an unmapped ID
      // becomes 0. Example: with the mapping 5 to 12, an id of 5 becomes 12 and an id of 7 becomes
      // 0.
      uint oldID = this.id;
      if (info.Dictionary.ContainsKey(oldID) == true)
      {
        this.id = info.Dictionary[oldID];
      }
      else
      {
        this.id = 0;
      }

      uint oldPurposeID = this.purposeID;
      if (info.Dictionary.ContainsKey(oldPurposeID) == true)
      {
        this.purposeID = info.Dictionary[oldPurposeID];
      }
      else
      {
        this.purposeID = 0;
      }

      uint oldPartsSubSetID = this.partsSubSetID;
      if (info.Dictionary.ContainsKey(oldPartsSubSetID) == true)
      {
        this.partsSubSetID = info.Dictionary[oldPartsSubSetID];
      }
      else
      {
        this.partsSubSetID = 0;
      }

      // List entries are rewritten in place, so the length never changes and unmapped entries stay
      // at their positions as 0.
      if (this.singleID != null)
      {
        for (int i = 0; i < this.singleID.Count; i++)
        {
          if (info.Dictionary.ContainsKey(this.singleID[i]))
          {
            this.singleID[i] = info.Dictionary[this.singleID[i]];
          }
          else
          {
            this.singleID[i] = 0;
          }
        }
      }

      if (this.centerID != null)
      {
        for (int i = 0; i < this.centerID.Count; i++)
        {
          if (info.Dictionary.ContainsKey(this.centerID[i]))
          {
            this.centerID[i] = info.Dictionary[this.centerID[i]];
          }
          else
          {
            this.centerID[i] = 0;
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// コンテナノード情報をリーダから読み込みます。
    /// </summary>
    /// <param name="reader">リーダ</param>
    /// <param name="myID">ノードの索引</param>
    /// <param name="exDic">コンテナノードを索引で指定するための辞書</param>
    public void Read(DictionaryReader reader, int myID, Dictionary<int, ContainerNode> exDic)
    {
      // Every key starts with "N." plus myID, e.g. "N.3.Parent" for myID 3, matching the prefix
      // Write builds from the node's index.
      string baseP = "N.";
      baseP += myID;

      int count = 0;
      int indexMax;

      int buf = 0;
      // exDic must already hold a node for every index referenced, so all nodes are constructed
      // before any Read call. An unknown index throws KeyNotFoundException.
      if (reader.ReadInt32(baseP + ".Parent", ref buf) == true)
      {
        parent = exDic[buf];
      }

      // When BranchCount is absent, branches is left as it was. When it is present, a fresh list
      // replaces it and any missing Branch.i entry is skipped, so the list can end up shorter than
      // count.
      if (reader.ReadInt32(baseP + ".BranchCount", ref count) == true)
      {
        branches = new List<ContainerNode>();

        indexMax = count;

        for (int i = 0; i < indexMax; i++)
        {
          if (reader.ReadInt32(baseP + ".Branch." + i, ref buf) == true)
          {
            branches.Add(exDic[buf]);
          }
        }
      }

      reader.ReadID(baseP + ".ID", ref id);

      // Same rule as for branches: a fresh list is made only when SingleCount is present, and
      // missing entries are skipped rather than stored.
      if (reader.ReadInt32(baseP + ".SingleCount", ref count) == true)
      {
        this.singleID = new List<uint>();

        indexMax = count;

        uint singleID = 0;
        for (int i = 0; i < indexMax; i++)
        {
          if (reader.ReadID(baseP + ".SingleID." + i, ref singleID) == true)
          {
            this.singleID.Add(singleID);
          }
        }
      }

      // The count variable is reused from the earlier reads; it is only used when ReadInt32
      // reports success.
      if (reader.ReadInt32(baseP + ".CenterCount", ref count) == true)
      {
        this.centerID = new List<uint>();

        indexMax = count;

        uint centerID = 0;
        for (int i = 0; i < indexMax; i++)
        {
          if (reader.ReadID(baseP + ".CenterID." + i, ref centerID) == true)
          {
            this.centerID.Add(centerID);
          }
        }
      }

      reader.ReadID(baseP + ".PurposeID", ref this.purposeID);

      reader.ReadID(baseP + ".PartsSubSetID", ref this.partsSubSetID);

      string name = null;
      // The stored name is the short type name that Write saved. The instance is created by name
      // from the ValleLia.Entities.Facility assembly under the FacilityItems namespace, so a
      // movement type must live there to be read back.
      if (reader.ReadString(baseP + ".MovementName", ref name) == true)
      {
        try
        {
          string assemblyName = "ValleLia.Entities.Facility";
          string typeName = string.Concat("ValleLia.Entities.FacilityItems.", name);

          object movement = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, typeName);
          this.movement = (Movement)movement;

          this.movement.Read(reader, baseP + ".Movement");
        }
        catch (Exception)
        {
          this.movement = null;
        }
      }

      // A new ConnectingPortNo is always created and read, even when Write saved no PortNo keys
      // because portNo was null.
      this.portNo = new ConnectingPortNo();
      this.portNo.Read(reader, baseP + ".PortNo");

      reader.ReadString(baseP + ".CEQCodeNo", ref this.CEQCodeNo);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 配管系統ノードをログファイルに書き込みます。
    /// </summary>
    /// <param name="writer">ログファイルを管理する DictionaryWriter オブジェクト</param>
    /// <param name="exDic">予約IDを管理しているディクショナリーオブジェクト</param>
    public void Write(DictionaryWriter writer, Dictionary<ContainerNode, int> exDic)
    {
      // exDic maps each node to its index and must contain this node, its parent and all its
      // branches, or the lookups throw KeyNotFoundException. Read resolves the same indices the
      // other way round.
      int index = exDic[this];
      string baseP = "N.";
      baseP += index;

      if (this.parent != null)
      {
        ContainerNode p = parent;
        writer.WriteInt32(baseP + ".Parent", exDic[p]);
      }

      if (this.branches != null)
      {
        // Counts are written before the indexed entries so that Read knows how many Branch.i keys
        // to try. A null list writes no count, and Read then leaves its own list as it was.
        writer.WriteInt32(baseP + ".BranchCount", this.branches.Count);

        int indexMax = this.branches.Count;
        for (int i = 0; i < indexMax; i++)
        {
          writer.WriteInt32(baseP + ".Branch." + i, exDic[this.branches[i]]);
        }
      }

      uint myID = this.id;
      writer.WriteID(baseP + ".ID", myID);

      if (this.singleID != null)
      {
        writer.WriteInt32(baseP + ".SingleCount", this.singleID.Count);

        int indexMax = singleID.Count;
        for (int i = 0; i < indexMax; i++)
        {
          writer.WriteID(baseP + ".SingleID." + i, this.singleID[i]);
        }
      }

      if (this.centerID != null)
      {
        writer.WriteInt32(baseP + ".CenterCount", this.centerID.Count);

        int indexMax = centerID.Count;
        for (int i = 0; i < indexMax; i++)
        {
          writer.WriteID(baseP + ".CenterID." + i, this.centerID[i]);
        }
      }

      uint pID = this.purposeID;
      writer.WriteID(baseP + ".PurposeID", pID);

      uint sID = this.partsSubSetID;
      writer.WriteID(baseP + ".PartsSubSetID", sID);

      if(this.movement != null)
      {
        // Only the short type name is saved; Read adds the FacilityItems namespace to recreate the
        // movement.
        writer.WriteString(baseP + ".MovementName", this.movement.GetType().Name);

        this.movement.Write(writer, baseP + ".Movement");
      }

      if(this.portNo != null)
      {
        this.portNo.Write(writer, baseP + ".PortNo");
      }

      string fName = this.CEQCodeNo;
      writer.WriteString(baseP + ".CEQCodeNo", fName);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 引数のノードからみた現在のインスタンスのポート番号を返します。
    /// </summary>
    /// <param name="node">相互に上流下流の関係にあるノードとしています。</param>
    /// <returns>ポート番号</returns>
    public int GetPortNo(ContainerNode node)
    {
      // The parent link is checked first. A route movement reports 1 whatever portNo holds;
      // otherwise the stored parent port is returned. movement must be non-null once a link
      // matches, since IsRoute is called on it.
      if (ReferenceEquals(this.parent, node))
      {
        if (this.movement.IsRoute())
        {
          GC.KeepAlive(this);
          return 1;
        }
        else
        {
          return this.portNo.Parent;
        }
      }

      if (this.branches != null)
      {
        for (int i = 0; i < this.BranchNodeCount; i++)
        {
          if (ReferenceEquals(this.branches[i], node))
          {
            // On a route movement, branch index 0 is port 2. Other branches read portNo.Branches
            // at the same index, and an index past its end gives 0. Example: a non-route node with
            // portNo.Branches [3, 4], matched at branch 1, returns 4.
            if ((i == 0) && (this.movement.IsRoute()))
            {
              return 2;
            }
            else if (i < this.portNo.Branches.Count)
            {
              short result = this.portNo.Branches[i];
              GC.KeepAlive(this);
              return result;
            }
            else
            {
              return 0;
            }
          }
        }
      }

      GC.KeepAlive(this);

      // Returns 0 when node is neither the parent nor one of the first BranchNodeCount branches.
      return 0;
    }

    /// <summary>
    /// 引数のノードからみた現在のインスタンスの口番号を設定します。
    /// </summary>
    /// <param name="node">相互に上流下流の関係にあるノードとしています。</param>
    /// <param name="no">ポート番号</param>
    public void SetPortNo(ContainerNode node, short no)
    {
      // A parent match wins. Otherwise every branch index that holds node and lies inside
      // portNo.Branches is written; an index beyond it, or an unconnected node, changes nothing.
      // For a route movement GetPortNo still returns its fixed 1 or 2 on these links.
      if (ReferenceEquals(this.parent, node))
      {
        this.portNo.Parent = no;
      }
      else if (this.branches != null)
      {
        for (int i = 0; i < this.BranchNodeCount; i++)
        {
          if (ReferenceEquals(this.branches[i], node) && (i < this.portNo.Branches.Count))
          {
            this.portNo.Branches[i] = no;
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// ポート番号を削除します。
    /// </summary>
    /// <param name="no">ポート番号</param>
    public void RemovePortNo(short no)
    {
      this.portNo.Remove(no);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 引数のノードのルートノードからみた接点番号を返します。
    /// </summary>
    /// <param name="node">相互に上流下流の関係にあるノードとしています。</param>
    /// <returns>ルートノードからみた接点番号</returns>
    public int GetRouteNodePortNoOfNodeSide(ContainerNode node)
    {
      // The branch-side path is tried first, then the parent-side path. Whichever contains node
      // gives the result: the port the path's first node uses for its link to the second node. The
      // result is 0 if node is on neither path or the path has fewer than two nodes.
      List<ContainerNode> li = this.GetNodesToMainNodeOfBranchSide();
      if (!li.Contains(node))
      {
        li = this.GetNodesToMainNodeOfParentSide();
        if (!li.Contains(node))
        {
          li = null;
        }
      }

      if (li != null && li.Count > 1)
      {
        int result = li[0].GetPortNo(li[1]);
        GC.KeepAlive(this);
        return result;
      }

      GC.KeepAlive(this);

      return 0;
    }

    /// <summary>
    /// 先端のメインノードからみた接点番号を返します。
    /// </summary>
    /// <returns>先端のメインノードからみた接点番号</returns>
    public int GetMainNodePortNoOfBranchSide()
    {
      List<ContainerNode> li = this.GetNodesToMainNodeOfBranchSide();
      if (li != null && li.Count > 1)
      {
        // Port that the last node on the path uses for its link to the node before it.
        int result = li[li.Count - 1].GetPortNo(li[li.Count - 2]);
        GC.KeepAlive(this);
        return result;
      }

      GC.KeepAlive(this);

      return 0;
    }

    /// <summary>
    /// 先端のメインノードからみた接点番号を返します。
    /// </summary>
    /// <returns>先端のメインノードからみた接点番号</returns>
    public int GetMainNodePortNoOfParentSide()
    {
      List<ContainerNode> li = this.GetNodesToMainNodeOfParentSide();
      if (li != null && li.Count > 1)
      {
        // Same computation as the branch-side form, taken along the parent-side path.
        int result = li[li.Count - 1].GetPortNo(li[li.Count - 2]);
        GC.KeepAlive(this);
        return result;
      }

      GC.KeepAlive(this);

      return 0;
    }

    /// <summary>
    /// 引数のルートノードからみた接点番号を返します。
    /// </summary>
    /// <param name="routenode">ルートノード</param>
    /// <returns>ルートノードからみた接点番号</returns>
    public int GetMainNodePortNoOfNodeSide(ContainerNode routenode)
    {
      // Checks each neighbour index: the branches, plus the parent slot when a parent exists. The
      // first path whose last node is routenode gives this node's port toward li[1]. The result is
      // 0 when no path ends at routenode.
      for (int i = 0; i < this.BranchNodeCount + ((this.parent != null) ? 1 : 0); i++)
      {
        List<ContainerNode> li = this.GetNodesToRouteNode(i);
        if (li != null && li.Count > 1 && ReferenceEquals(routenode, li[li.Count - 1]))
        {
          int result = this.GetPortNo(li[1]);
          GC.KeepAlive(this);
          return result;
        }
      }

      GC.KeepAlive(this);

      return 0;
    }

    /// <summary>
    /// メインノードの切欠き側からみた接点番号を返します。
    /// </summary>
    public int GetNotchNodePortNoOfMainNodeSide()
    {
      // -1 means no answer. That covers three cases: this node is itself a route, it is its own
      // main node, or it lies on no path of more than two nodes from the main node.
      if (this.IsRoute())
      {
        return -1;
      }

      ContainerNode c = GetMainNode();
      if (ReferenceEquals(c, this))
      {
        return -1;
      }

      for (int i = 0; i < c.BranchNodeCount + (c.parent != null ? 1 : 0); i++)
      {
        List<ContainerNode> li = c.GetNodesToRouteNode(i);
        if (li != null && li.Count > 2 && li.Contains(this))
        {
          // j starts at 1 because the result needs a preceding entry li[j - 1]; it is this node's
          // port toward that predecessor on the path.
          for (int j = 1; j < li.Count; j++)
          {
            if (ReferenceEquals(li[j], this))
            {
              int result = this.GetPortNo(li[j - 1]);
              GC.KeepAlive(this);
              return result;
            }
          }
        }
      }

      GC.KeepAlive(this);

      return -1;
    }

    /// <summary>
    /// インスタンスメソッド
    /// ノードの枝と直管の不一致を修正します。
    /// </summary>
    public void RecoverBranchPortNoForBranchNodeCount()
    {
      // Trims from the end, then pads with 0, until portNo.Branches has exactly BranchNodeCount
      // entries, keeping index i aligned with branch i for GetPortNo and SetPortNo. Example: a
      // count of 3 with [2, 5] becomes [2, 5, 0]; a count of 1 with [2, 5] becomes [2].
      while (this.BranchNodeCount < this.portNo.Branches.Count)
      {
        ConnectingPortNo portNo = this.portNo;
        int index = portNo.Branches.Count - 1;
        this.portNo.Branches.RemoveAt(index);
      }

      while (this.BranchNodeCount > this.portNo.Branches.Count)
      {
        this.portNo.Branches.Add(0);
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 対向するポート番号の配列を返します。
    /// </summary>
    /// <returns>対向するポート番号の配列</returns>
    public List<int> GetAgainstPortNos()
    {
      List<int> li = new List<int>();

      // Only neighbours linked as branches in both directions count, as tested by IsBranch on each
      // side. The result lists this node's port for each of them, in neighbour index order.
      for (int i = 0; i < this.BranchNodeCount + ((this.parent != null) ? 1 : 0); i++)
      {
        ContainerNode n = this.Node(i);
        if (n != null && this.IsBranch(n) && n.IsBranch(this))
        {
          li.Add(this.GetPortNo(this.Node(i)));
        }
      }

      GC.KeepAlive(this);

      return li;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの単品部品IDのリストに指定のIDが含まれない場合に，前のIDを削除して新しいIDをリストに追加します。
    /// </summary>
    /// <param name="id">追加するID</param>
    /// <param name="old_id">削除するID</param>
    /// <returns>配置位置のインデックス</returns>
    public int AddSingleID(uint id, uint old_id)
    {
      // An existing old_id is overwritten in place and keeps its index; on this path id is not
      // checked against the rest of the list. If old_id is absent, including when the list is
      // null, this falls back to the add-if-missing overload.
      int index = this.FindSingleID(old_id);
      if (index > -1)
      {
        this.singleID[index] = id;
      }
      else
      {
        index = this.AddSingleID(id);
      }

      return index;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの単品部品IDのリストに指定のIDが含まれない場合に，指定のIDをリストに追加します。
    /// </summary>
    /// <param name="id">追加するID</param>
    /// <returns>配置位置のインデックス</returns>
    public int AddSingleID(uint id)
    {
      // The list is created on first use. An id that is already present is not added again, and
      // its existing index is returned.
      if (this.singleID == null)
      {
        this.singleID = new List<uint>();
      }

      int index = this.FindSingleID(id);
      if (index < 0)
      {
        this.singleID.Add(id);
        index = this.singleID.Count - 1;
      }

      GC.KeepAlive(this);

      return index;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの単品部品IDのリストから指定のIDを検索し，先頭からのインデックスを返します。
    /// </summary>
    /// <param name="id">検索するID</param>
    /// <returns>配置位置のインデックス</returns>
    public int FindSingleID(uint id)
    {
      // Linear scan that returns the first match, or -1 when the list is null or lacks id.
      if (this.singleID != null)
      {
        for (int i = 0; i < this.singleID.Count; i++)
        {
          if (id == this.singleID[i])
          {
            return i;
          }
        }
      }

      GC.KeepAlive(this);

      return -1;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの単品部品IDのリストかた指定のIDを削除します。
    /// </summary>
    /// <param name="id">削除するID</param>
    public void RemoveSingleID(uint id)
    {
      if (this.singleID != null)
      {
        // List.Remove drops only the first occurrence of id; a null list stays null.
        this.singleID.Remove(id);

        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの単品部品IDのリストをクリアします。
    /// </summary>
    public void ClearSingleID()
    {
      // Entries are cleared but the list object is kept; a null list stays null.
      if (this.singleID != null)
      {
        this.singleID.Clear();
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの支持基準線IDのリストに指定のIDが含まれない場合に，前のIDを削除して新しいIDをリストに追加します。
    /// </summary>
    /// <param name="id">追加するID</param>
    /// <param name="old_id">削除するID</param>
    /// <returns>配置位置のインデックス</returns>
    public int AddCenterID(uint id, uint old_id)
    {
      // Same replace-or-add rule as AddSingleID(uint, uint), applied to centerID.
      int index = this.FindCenterID(old_id);
      if (index > -1)
      {
        this.centerID[index] = id;
      }
      else
      {
        index = this.AddCenterID(id);
      }

      return index;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの支持基準線IDのリストに指定のIDが含まれない場合に，指定のIDをリストに追加します。
    /// </summary>
    /// <param name="id">追加するID</param>
    /// <returns>配置位置のインデックス</returns>
    public int AddCenterID(uint id)
    {
      // Created on first use and added only if missing, as for singleID.
      if (this.centerID == null)
      {
        this.centerID = new List<uint>();
      }

      int index = this.FindCenterID(id);
      if (index < 0)
      {
        this.centerID.Add(id);
        index = this.centerID.Count - 1;
      }

      GC.KeepAlive(this);

      return index;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの支持基準線IDのリストから指定のIDを検索し，先頭からのインデックスを返します。
    /// </summary>
    /// <param name="id">検索するID</param>
    /// <returns>配置位置のインデックス</returns>
    public int FindCenterID(uint id)
    {
      if (this.centerID != null)
      {
        for (int i = 0; i < this.centerID.Count; i++)
        {
          if (id == this.centerID[i])
          {
            return i;
          }
        }
      }

      GC.KeepAlive(this);

      return -1;
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの支持基準線IDのリストかた指定のIDを削除します。
    /// </summary>
    /// <param name="id">削除するID</param>
    public void RemoveCenterID(uint id)
    {
      if (this.centerID != null)
      {
        // Only the first occurrence of id is removed.
        this.centerID.Remove(id);

        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// インスタンスメソッド
    /// 自ノードの支持基準線IDのリストをクリアします。
    /// </summary>
    public void ClearCenterID()
    {
      if (this.centerID != null)
      {
        this.centerID.Clear();
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// ContainerNode.WorkFlag が Noneかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が Noneならtrue</returns>
    public bool IsNone()
    {
      // The Is* tests mask Wflag with Offing and compare for equality, so each matches one exact
      // value within that mask and ignores bits outside it. The IsOn* tests further down instead
      // ask whether any bit of a single flag is set.
      return ((this.Wflag & WorkFlag.Offing) == WorkFlag.None) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が Remakeかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が Remakeならtrue</returns>
    public bool IsRemake()
    {
      return ((this.Wflag & WorkFlag.Offing) == WorkFlag.Remake) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakeMoveかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakeMove ならtrue</returns>
    public bool IsRemakeMove()
    {
      return ((this.Wflag & WorkFlag.Offing) == WorkFlag.RemakeMove) ? true : false;
    }

    /// <summary>
    /// 指定のフラグが RemakeSingleかどうかを調べます。
    /// </summary>
    /// <param name="flag">調べられるフラグ</param>
    /// <returns>指定のフラグが RemakeSingle ならtrue</returns>
    public static bool IsRemakeSingle(WorkFlag flag)
    {
      // Compares the whole flag for equality, with no Offing mask, unlike IsRemake and the other
      // instance Is* tests.
      return (flag == WorkFlag.RemakeSingle) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakeSingleかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakeSingle ならtrue</returns>
    public bool IsRemakeSingle()
    {
      // Reads the Flag property, not the Wflag field that the masked tests use.
      bool re = IsRemakeSingle(this.Flag);

      GC.KeepAlive(this);

      return re;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakeReallocateかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakeReallocate ならtrue</returns>
    public bool IsRemakeReallocate()
    {
      return ((this.Wflag & WorkFlag.Offing) == WorkFlag.RemakeReallocate) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が CopyWorkDataかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が CopyWorkData ならtrue</returns>
    public bool IsCopyWorkData()
    {
      return ((this.Wflag & WorkFlag.Offing) == WorkFlag.CopyWorkData) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が Remakeのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が Remake のビットならtrue</returns>
    public bool IsOnRemake()
    {
      // True when any bit of Remake is set in Wflag, whatever other bits are set, unlike the exact
      // match in IsRemake.
      return ((this.Wflag & WorkFlag.Remake) != 0) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakeMoveのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakeMove のビットならtrue</returns>
    public bool IsOnRemakeMove()
    {
      return ((this.Wflag & WorkFlag.RemakeMove) != 0) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakeUnconditionalのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakeUnconditional のビットならtrue</returns>
    public bool IsOnRemakeUnconditional()
    {
      return ((this.Wflag & WorkFlag.RemakeUnconditional) != 0) ? true : false;
    }

    /// <summary>
    /// 指定のフラグが RemakeSizeのビットかどうかを調べます。
    /// </summary>
    /// <returns>指定のフラグが RemakeSize のビットならtrue</returns>
    public static bool IsOnRemakeSize(WorkFlag flag)
    {
      // The static form tests any flag value passed in; the instance form passes this node's Flag.
      return ((flag & WorkFlag.RemakeSize) != 0) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakeSizeのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakeSize のビットならtrue</returns>
    public bool IsOnRemakeSize()
    {
      bool re = IsOnRemakeSize(this.Flag);

      GC.KeepAlive(this);

      return re;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakeShapeのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakeShape のビットならtrue</returns>
    public bool IsOnRemakeShape()
    {
      return ((this.Wflag & WorkFlag.RemakeShape) != 0) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakePointのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakePoint のビットならtrue</returns>
    public bool IsOnRemakePoint()
    {
      return ((this.Wflag & WorkFlag.RemakePoint) != 0) ? true : false;
    }

    /// <summary>
    /// 指定のフラグが RemakeAttributeのビットかどうかを調べます。
    /// </summary>
    /// <returns>指定のフラグが RemakeAttribute のビットならtrue</returns>
    public static bool IsOnRemakeAttribute(WorkFlag flag)
    {
      return ((flag & WorkFlag.RemakeAttribute) != 0) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakeAttributeのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakeAttribute のビットならtrue</returns>
    public bool IsOnRemakeAttribute()
    {
      // Reads Flag, like IsOnRemakeSize, rather than Wflag.
      bool re = IsOnRemakeAttribute(this.Flag);

      GC.KeepAlive(this);

      return re;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakeDeleteのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakeDelete のビットならtrue</returns>
    public bool IsOnRemakeDelete()
    {
      return ((this.Wflag & WorkFlag.RemakeDelete) != 0) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が CopyWorkDataのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が CopyWorkData のビットならtrue</returns>
    public bool IsOnCopyWorkData()
    {
      return ((this.Wflag & WorkFlag.CopyWorkData) != 0) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が RemakePackingのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が RemakePacking のビットならtrue</returns>
    public bool IsOnRemakePacking()
    {
      return ((this.Wflag & WorkFlag.RemakePacking) != 0) ? true : false;
    }

    /// <summary>
    /// ContainerNode.WorkFlag が ClearFakedLengthのビットかどうかを調べます。
    /// </summary>
    /// <returns>ContainerNode.WorkFlag が ClearFakedLength のビットならtrue</returns>
    public bool IsOnClearFakedLength()
    {
      // As with the other IsOn* tests, bits outside ClearFakedLength do not affect the result.
      return ((this.Wflag & WorkFlag.ClearFakedLength) != 0) ? true : false;
    }
  }
}
