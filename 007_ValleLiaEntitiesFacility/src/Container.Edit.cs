/*
 * Splits and separates pipe-route containers at chosen points or members. The DivideContainer
 * overloads look for a divisible node at each point and call DivideNode to add a branch node,
 * whose movement is replaced with "Proxy" and set to "S". They record the far end of each new leg
 * and then rebuild the parts with CreateParts(0, null). The SeparateContainer overloads gather the
 * remaining nodes into connected groups. The first group stays in this container, each other
 * linked group becomes its own container, and members of unlinked groups are detached or deleted.
 * The point-based SeparateContainer also cuts the source line with DeleteSingleLine before handing
 * every node to that grouping step.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Databases;
  using ValleLia.Drawing;
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Forms.Controls;
  using ValleLia.Math;
  using ValleLia.Tools;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel.Design;
  using System.Linq;

  /// <summary>
  /// 配管経路（コンテナ）クラス：編集部品
  /// </summary>
  public partial class Container
  {
    #region パブリック メソッド
    /// <summary>
    /// 分岐する
    /// </summary>
    /// <param name="entities">コンテナ構成部材</param>
    /// <param name="point1">分岐点1</param>
    /// <param name="point2">分岐点2</param>
    /// <param name="ent1">分岐後(point1)の部材</param>
    /// <param name="ent2">分岐後(point2)の部材</param>
    /// <param name="node1">ent1のノード(point1)</param>
    /// <param name="node2">ent2のノード(point2)</param>
    /// <returns>true=成功/false=失敗</returns>
    public bool DivideContainer(DbEntities entities, Point point1, Point point2, ref DbEntity ent1, ref DbEntity ent2, ref ContainerNode node1, ref ContainerNode node2)
    {
      // chk becomes true only when a node is cut partway along its line. It decides whether later
      // mid-line cuts call Backup, and whether CreateParts runs at the end.
      bool chk = false;
      ContainerNode childNode = null;
      ContainerNode endNode = null;
      ContainerNode oppositeChildNode = null;
      ContainerNode oppositeEndNode = null;
      // Index 0 holds the given member's node and index 1 holds every node of entities; the search
      // below scans only these two lists.
      var nodeCollections = new List<List<ContainerNode>>();

      // Pass 0 places point1, starting from ent1; pass 1 places point2, starting from ent2.
      for (int i = 0; i < 2; i++)
      {
        ContainerNode newNode = null; // 分岐ノード
        ContainerNode oppNode = null; // 対面側の終端ノード
        Point dividePoint = (i == 0) ? point1 : point2;

        // Two lists are appended on each pass, so the ones added on the second pass sit at indexes
        // 2 and 3, which the do-while never reaches.
        nodeCollections.Add(new List<ContainerNode>());
        nodeCollections.Add(ToNodeList(entities));

        // 指定部材のノードを先に探索する
        if (i == 0)
        {
          // The given member's node is put at index 0 so it is checked before the full list at
          // index 1.
          var itemNode = GetNode(ent1.ID);
          nodeCollections[0].Clear();
          nodeCollections[0].Add(itemNode);
        }
        else if (ent1.ID != ent2.ID)
        {
          // When ent1 and ent2 are the same member, index 0 keeps ent1's node plus any nodes the
          // first pass appended to it.
          var itemNode = GetNode(ent2.ID);
          nodeCollections[0].Clear();
          nodeCollections[0].Add(itemNode);
        }

        // Trace: index 0 scans the given member's node, and a hit sets the index to 2, which the
        // increment makes 3, ending the loop. A miss steps to index 1 (all nodes) and then to 2,
        // so the search ends with newNode still null.
        int nodeCollectionsIndex = 0;
        do
        {
          foreach (var divNode in nodeCollections[nodeCollectionsIndex])
          {
            // 分岐しようとしているノードを見つける
            if (divNode.Movement.CanDivide() == false ||
            IsModuleRouteNode(divNode) == true)
            {
              // Nodes that cannot divide, and module route nodes, are never used as a division
              // place.
              continue;
            }

            var line = divNode.Movement.GetLine();
            // A point at the start of the line creates no node; the parent side's main node is
            // reused as the branch node.
            if (line.S.IsNear(dividePoint))
            {
              // 配管部材の開始座標を指定した場合は親側のメインノードを分岐ノードとする
              Backup();
              newNode = divNode.Parent.GetMainNode();
              // An "S(S)" shape on the reused node is reset to "S", the same shape given to
              // freshly cut nodes.
              if (newNode.Movement.ShapeType == "S(S)")
              {
                newNode.Movement.Set("S");
              }

              // The end node is sought on the side away from divNode; when there is none, divNode
              // itself is reported back.
              oppNode = newNode.GetStraightNodeWithBranchingNodeOfOtherNodeSide(divNode);
              if (oppNode == null)
              {
                oppNode = divNode;
              }

              nodeCollectionsIndex = 2;
              break;
            }
            else if (line.E.IsNear(dividePoint))
            {
              // 配管部材の終了座標を指定した場合は分岐側のメインノードを分岐ノードとする
              Backup();
              // A point at the end of the line reuses the main node of the first branch instead.
              newNode = divNode.Branch(0).GetMainNode();
              if (newNode.Movement.ShapeType == "S(S)")
              {
                newNode.Movement.Set("S");
              }

              oppNode = newNode.GetStraightNodeWithBranchingNodeOfOtherNodeSide(divNode);
              if (oppNode == null)
              {
                oppNode = divNode;
              }

              nodeCollectionsIndex = 2;
              break;
            }
            else if (divNode.Movement.IsOnLine(dividePoint) == true)
            {
              // 部材の途中を指定した場合はノードを分岐する
              if (chk == false)
              {
                // Once chk is set, Backup is skipped for further mid-line cuts. The endpoint cases
                // call Backup without this check.
                Backup();
              }

              // DivideNode splits divNode at the point, and the node it returns becomes the branch
              // node.
              newNode = DivideNode(divNode, dividePoint);
              ReplaceMovement(newNode, "Proxy");
              newNode.Movement.Set("S");

              // 分岐側の終端ノードを取得する
              oppNode = newNode.GetRouteNodeOfBranchSide(0);
              // Both nodes are appended to the list being scanned so the second pass can find
              // them; the break right after stops the foreach from going on over the changed list.
              nodeCollections[nodeCollectionsIndex].Add(newNode);
              nodeCollections[nodeCollectionsIndex].Add(oppNode);
              chk = true;
              nodeCollectionsIndex = 2;
              break;
            }
          }

          nodeCollectionsIndex++;
        }
        while (nodeCollectionsIndex < 2);

        // Results of pass 0 fill the point1 outputs and results of pass 1 fill the point2 outputs.
        if (i == 0)
        {
          childNode = newNode;
          endNode = oppNode;
        }
        else
        {
          oppositeChildNode = newNode;
          oppositeEndNode = oppNode;
        }
      }

      // コンテナ生成
      if (chk == true)
      {
        // Only a mid-line cut triggers the rebuild; reusing endpoint nodes alone does not.
        CreateParts(0, null);
      }

      // The ref members are replaced with the entities of the found end nodes, or with null when a
      // point matched nothing.
      ent1 = null;
      if (endNode != null)
      {
        ent1 = this.FindEntity(endNode.ID);
      }

      ent2 = null;
      if (oppositeEndNode != null)
      {
        ent2 = this.FindEntity(oppositeEndNode.ID);
      }

      node1 = childNode;
      node2 = oppositeChildNode;

      GC.KeepAlive(this);
      // The result is true in every case, even when neither point matched, so a miss shows only as
      // null outputs.
      return true;
    }

    /// <summary>
    /// 分岐Point、CollisionPointをもとに分岐する
    /// </summary>
    /// <param name="entities">選択されてるDbEntityを渡す</param>
    /// <param name="points">分岐点座標配列</param>
    /// <param name="divideNewEntityID">分岐で生成された配管部材のID</param>
    /// <returns>true=成功/false=失敗</returns>
    public bool DivideContainer(DbEntities entities, PointArray points, UInt32Collection divideNewEntityID)
    {
      // A null or empty point array returns false without touching the container.
      if (points != null && points.Count != 0)
      {
        bool modified = false;

        // Candidates come from the parallel group of each selected divisible node; a node already
        // listed is not expanded again.
        var selectContainerNodeCollection = new List<ContainerNode>();

        // 選択された配管部材から接続している配管部材Collectionを取得する
        foreach (var item in entities.Values)
        {
          var node = this.GetNode(item.ID);
          if (node != null && node.Movement.CanDivide() == true && selectContainerNodeCollection.Contains(node) == false)
          {
            var parallel = node.GetParallel();
            if (parallel != null && parallel.Count > 0)
            {
              selectContainerNodeCollection.AddRange(parallel);
            }
          }
        }

        // 配管貫通スリーブ上の分岐は不可
        for (int i = 0; i < selectContainerNodeCollection.Count; ++i)
        {
          // Module route nodes are dropped, and decrementing i after RemoveAt stops the following
          // node from being skipped.
          if (IsModuleRouteNode(selectContainerNodeCollection[i]) == true)
          {
            selectContainerNodeCollection.RemoveAt(i);
            --i;
          }
          else
          {
            // 冷媒管高さの法線方向補正
            if (AlignRefrigerantPipeNormalForDivide(selectContainerNodeCollection[i]) == true)
            {
              // An alignment change counts as a modification. On its own it makes the call rebuild
              // parts and return true, and it also keeps Backup below from being called.
              modified = true;
            }
          }
        }

        for (int j = 0; j < points.Count; ++j)
        {
          var p = points[j];

          // 新たに分岐してできた配管部材のノード
          var workContainerNodeCollection = new List<ContainerNode>();

          // Nodes added for earlier points are already in the list, so a later point can divide a
          // segment made by an earlier one.
          for (int i = 0; i < selectContainerNodeCollection.Count; ++i)
          {
            var node = selectContainerNodeCollection[i];

            // 分岐しようとしているノードを見つける
            if ((node.Movement.CanDivide() == true && node.Movement.IsOnLine(p, true) == true))
            {
              // バックアップでの１回だけでOK
              if (modified == false)
              {
                // Backup runs only while modified is false, so it runs at most once per call.
                Backup();
              }

              // Containerを分岐して、新たに枝分かれ（ノード）を追加する
              var childNode = DivideNode(node, p); // 分岐した経路ノードを作る(ダミーノードみたいなもの)

              ReplaceMovement(childNode, "Proxy");
              childNode.Movement.Set("S");
              // The end node on the far side of the new branch from node is kept, both for the ID
              // report and as a candidate for later points.
              var oppositeEndNode = GetRouteNode_OtherRouteNode(childNode, node);
              if (oppositeEndNode != null)
              {
                workContainerNodeCollection.Add(oppositeEndNode);
              }

              modified = true;
            }
          }

          // New end nodes join the candidates only after every node has been checked for this
          // point.
          selectContainerNodeCollection.AddRange(workContainerNodeCollection);
          if (workContainerNodeCollection.Count > 0)
          {
            for (int i = 0; i < workContainerNodeCollection.Count; ++i)
            {
              var oppositeEndNode = workContainerNodeCollection[i];
              var ent = this.FindEntity(oppositeEndNode.ID) as FacilityEntity;
              if (ent != null && divideNewEntityID.Contains(ent.ID) == false)
              {
                // Each entity ID is recorded once, even when several points lead to the same
                // entity.
                divideNewEntityID.Add(ent.ID);
              }
            }
          }
        }

        if (modified == true)
        {
          CreateParts(0, null); // 分岐した経路ノードからコンテナを生成する
          return true;
        }

        // Reached when no point lay on any candidate line and no alignment took place.
        return false;
      }

      // KeepAlive is reached only on the empty-points path.
      GC.KeepAlive(this);
      return false;
    }

    /// <summary>
    /// 分岐Point、CollisionPointをもとに分岐する
    /// </summary>
    /// <param name="entities">選択されてるDbEntityを渡す</param>
    /// <param name="drawingSurface">画面情報</param>
    /// <param name="points">分岐点座標配列</param>
    /// <param name="divideNewEntityID">分岐で生成された配管部材のID</param>
    /// <returns>true=成功/false=失敗</returns>
    public bool DivideContainer(DbEntities entities, IDrawingSurface drawingSurface, PointArray points, UInt32Collection divideNewEntityID)
    {
      // A null or empty point array returns false without touching the container.
      if (points != null && points.Count != 0)
      {
        bool modified = false;

        var selectContainerNodeCollection = new List<ContainerNode>();

        // 選択された配管部材から接続している配管部材Collectionを取得する
        foreach (var item in entities.Values)
        {
          var node = this.GetNode(item.ID);
          if (node != null && node.Movement.CanDivide() == true && selectContainerNodeCollection.Contains(node) == false)
          {
            var parallel = node.GetParallel();
            if (parallel != null && parallel.Count > 0)
            {
              selectContainerNodeCollection.AddRange(parallel);
            }
          }
        }

        // 配管貫通スリーブ上の分岐は不可
        for (int i = 0; i < selectContainerNodeCollection.Count; ++i)
        {
          // Same filtering and refrigerant alignment as the overload without a drawing surface.
          if (IsModuleRouteNode(selectContainerNodeCollection[i]) == true)
          {
            selectContainerNodeCollection.RemoveAt(i);
            --i;
          }
          else
          {
            // 冷媒管高さの法線方向補正
            if (AlignRefrigerantPipeNormalForDivide(selectContainerNodeCollection[i]) == true)
            {
              modified = true;
            }
          }
        }

        for (int j = 0; j < points.Count; ++j)
        {
          var p = points[j];

          // 新たに分岐してできた配管部材のノード
          var workContainerNodeCollection = new List<ContainerNode>();

          for (int i = 0; i < selectContainerNodeCollection.Count; ++i)
          {
            var node = selectContainerNodeCollection[i];
            // Unlike the overload without a drawing surface, both the hit test and the cut point
            // use the surface's TransformMatrix.
            if (node.Movement.CanDivide() == true && node.Movement.IsOnLine(p, drawingSurface.TransformMatrix, true) == true)
            {
              // The cut is made at the point GetOnLinePoint returns for p, not at p itself.
              var point = node.Movement.GetOnLinePoint(p, drawingSurface.TransformMatrix);

              // バックアップでの１回だけでOK
              if (modified == false)
              {
                Backup();
              }

              // Containerを分岐して、新たに枝分かれを追加する
              var childNode = DivideNode(node, point);

              ReplaceMovement(childNode, "Proxy");
              childNode.Movement.Set("S");
              var oppositeEndNode = GetRouteNode_OtherRouteNode(childNode, node);
              if (oppositeEndNode != null)
              {
                workContainerNodeCollection.Add(oppositeEndNode);
              }

              modified = true;
            }
          }

          selectContainerNodeCollection.AddRange(workContainerNodeCollection);
          if (workContainerNodeCollection.Count > 0)
          {
            for (int i = 0; i < workContainerNodeCollection.Count; ++i)
            {
              var oppositeEndNode = workContainerNodeCollection[i];
              var ent = this.FindEntity(oppositeEndNode.ID) as FacilityEntity;
              if (ent != null && divideNewEntityID.Contains(ent.ID) == false)
              {
                divideNewEntityID.Add(ent.ID);
              }
            }
          }
        }

        if (modified == true)
        {
          CreateParts(0, null); // 分岐した経路ノードからコンテナを生成する
          return true;
        }

        return false;
      }

      GC.KeepAlive(this);
      return false;
    }

    /// <summary>
    /// 分岐Point、CollisionPointをもとに分岐する
    /// </summary>
    /// <param name="entities">選択されてるDbEntityを渡す</param>
    /// <param name="drawingSurface">画面情報</param>
    /// <param name="points">分岐点座標配列</param>
    /// <returns>true=成功/false=失敗</returns>
    public bool DivideContainer(DbEntities entities, IDrawingSurface drawingSurface, PointArray points)
    {
      // The IDs of new members are collected into a local collection that the caller never sees.
      UInt32Collection divideNewEntityID = new UInt32Collection();
      return this.DivideContainer(entities, drawingSurface, points, divideNewEntityID);
    }

    /// <summary>
    /// コンテナ構成部材をリストアップ
    /// </summary>
    /// <param name="entities">構成部材リストを作る対象部材</param>
    /// <returns>コンテナ構成部材</returns>
    public DbEntities GetDivideContainerEntities(DbEntities entities)
    {
      // Gathered the same way as the division candidates, but module route nodes are not removed.
      var selectContainerNodeCollection = new List<ContainerNode>();
      DbEntities areaEntities = null;

      // Containerの全Node(FacilityItemに紐づいている)
      foreach (var item in entities.Values)
      {
        var node = this.GetNode(item.ID);
        if (node != null && node.Movement.CanDivide() == true && selectContainerNodeCollection.Contains(node) == false)
        {
          var parallel = node.GetParallel();
          if (parallel != null && parallel.Count > 0)
          {
            selectContainerNodeCollection.AddRange(parallel);
          }
        }
      }

      // areaEntities is returned as GetNodesEntities leaves it. This method changes nothing and
      // takes no Backup.
      areaEntities = null;

      // コンテナ構成部材をリストアップ
      this.GetNodesEntities(selectContainerNodeCollection, ref areaEntities);

      return areaEntities;
    }

    /// <summary>
    /// 指定した部材で１つのコンテナを構成し、接続部材を全て分離する
    /// </summary>
    /// <param name="allNodes">指定したノードから接続されているノードをすべてリストアップしたCollectionを渡す（Node.GetAllNodeCollectionsを参照）</param>
    /// <param name="myNode">指定したノード（分岐したノード）</param>
    /// <param name="isCreatePartsMyContainer">myNodeからできるコンテナ生成有無</param>
    /// <returns>指定したコンテナ以外で構成されていたコンテナのCollection</returns>
    private DbEntities SeparateContainer(ContainerNodeCollection allNodes, ContainerNode myNode, bool isCreatePartsMyContainer)
    {
      // Holds the containers made from every group except the first; it stays empty when allNodes
      // is null or empty.
      var result = new DbEntities();

      // 子（分岐）・親を区別せずにlistに保存
      if (allNodes != null && allNodes.Count != 0)
      {
        // One representative node per connected group. When myNode is in allNodes it is listed
        // first, so its group stays in this container.
        var nodeCollectionOfChildSide = new List<ContainerNode>();

        // Collects every node already reached, so a node of allNodes starts a new group only if no
        // earlier group reached it.
        ContainerNodeCollection templeCollection = null;

        if (myNode != null && allNodes.Contains(myNode) == true)
        {
          templeCollection = myNode.GetAllNodeCollections(); // 指定ノードに接続するノードを全て取得
          nodeCollectionOfChildSide.Add(myNode);
        }

        if (templeCollection == null)
        {
          templeCollection = new ContainerNodeCollection();
        }

        foreach (ContainerNode node in allNodes)
        {
          if (templeCollection.Contains(node) == false)
          {
            var work = node.GetAllNodeCollections();
            templeCollection.Add(work);
            nodeCollectionOfChildSide.Add(node);
          }
        }

        if (nodeCollectionOfChildSide.Count > 0)
        {
          // The parent-side end of the first group becomes this container's head through the Nodes
          // property.
          this.Nodes = nodeCollectionOfChildSide[0].FindEndNodeOfParentSide();
          for (int i = 1; i < nodeCollectionOfChildSide.Count; ++i)
          {
            // Each further group is checked from its own parent-side end node.
            ContainerNode endNode = nodeCollectionOfChildSide[i].FindEndNodeOfParentSide();

            // IsStandAlone may replace endNode through ref, and the link counts are read from that
            // result. A group that is not standalone and still has a parent or branch link becomes
            // a new container.
            if (this.IsStandAlone(ref endNode) == false && endNode.ParentNodeCount + endNode.BranchNodeCount != 0)
            {
              var cont = this.CreateContainer(endNode);

              if (cont != null)
              {
                result.Add(cont);
              }
            }
            else
            {
              // Any other group forms no container: pipe bends are deleted and the other members
              // are detached from it.
              var workList = endNode.GetAllNodeCollections();
              if (workList.Count > 0)
              {
                foreach (ContainerNode node in workList)
                {
                  var myEntity = this.FindEntity(node.ID) as FacilityEntity;
                  if (myEntity != null)
                  {
                    if (myEntity.IsPipeBend() == true)
                    {
                      // 配管曲がり部はコンテナから外すと接続情報が消失するため削除する
                      myEntity.Delete();
                    }
                    else
                    {
                      myEntity.ContainerID = 0; // 配管曲がり部ではないので、コンテナIDを消す
                      SetProjectBasePointChainedItem(myEntity);
                    }
                  }
                }
              }
            }
          }

          // 先頭ノードが単独ではなく、接続ノードがあるとき
          if (this.IsStandAlone(ref this.nodes) == false &&
          this.nodes.ParentNodeCount + this.nodes.BranchNodeCount != 0)
          {
            // コンテナ配管スリーブから分岐する場合は、新コンテナは作成しない
            if (isCreatePartsMyContainer == true || myNode == null)
            {
              // コンテナ生成
              this.CreateParts(0, null);
            }
          }
          else
          {
            // When the head group has no links, its members are freed in the same way and then
            // this container itself is deleted.
            var workList = this.GetAllNodes();
            if (workList.Count > 0)
            {
              foreach (ContainerNode node in workList)
              {
                var myEntity = this.FindEntity(node.ID) as FacilityEntity;
                if (myEntity != null)
                {
                  if (myEntity.IsPipeBend() == true)
                  {
                    // 配管曲がり部はコンテナから外すと接続情報が消失するため削除する
                    myEntity.Delete();
                  }
                  else
                  {
                    myEntity.ContainerID = 0; // 配管曲がり部ではないので、コンテナIDを消す
                    SetProjectBasePointChainedItem(myEntity);
                  }
                }
              }
            }

            // Root部分を削除する
            this.Delete();
          }
        }
        else
        {
          // 全部のNodeが接続されていないとき
          // Root部分を削除する
          this.Delete();
        }

        // The result holds only the containers created for the other groups.
        return result;
      }

      // With no nodes at all, this container is deleted and an empty collection is returned.
      this.Delete(); // Root部分を削除する
      return result;
    }

    /// <summary>
    /// 指定した部材で１つのコンテナを構成し、接続部材を全て分離する
    /// </summary>
    /// <param name="allNodes">指定したノードから接続されているノードをすべてリストアップしたCollectionを渡す（Node.GetAllNodeCollectionsを参照）</param>
    /// <param name="myNode">指定したノード（分岐したノード）</param>
    /// <returns>指定したコンテナ以外で構成されていたコンテナのCollection</returns>
    private DbEntities SeparateContainer(ContainerNodeCollection allNodes, ContainerNode myNode)
    {
      // This form always lets the kept group be rebuilt with CreateParts when it has links.
      return this.SeparateContainer(allNodes, myNode, true);
    }

    /// <summary>
    /// 指定部材で構成されたノードをすべて分離し、残しておきたいノードで１つのコンテナを構成し直す
    /// </summary>
    /// <param name="entity">指定部材</param>
    /// <param name="item">分岐したChainedItem</param>
    /// <returns>指定したコンテナ以外で構成されていたコンテナのCollection</returns>
    public DbEntities SeparateContainer(DbEntity entity, ChainedItem item)
    {
      // Backup is taken before SeparateNodes changes anything.
      this.Backup();

      // myNode is looked up before SeparateNodes runs. Its group is kept in this container when it
      // is among the nodes SeparateNodes returns.
      var myNode = this.GetNode(entity.ID);
      GC.KeepAlive(this);

      return this.SeparateContainer(this.SeparateNodes(myNode, item), myNode);
    }

    /// <summary>
    /// 指定部材で構成されたノードをすべて分離し、残しておきたいノードで１つのコンテナを構成し直す
    /// </summary>
    /// <param name="entities">分岐したDbEntity</param>
    /// <param name="deleteEntities">コンテナ構成部材以外を削除してもよいとき、削除対象のEntityをrefで返却</param>
    /// <returns>指定したコンテナ以外で構成されていたコンテナのCollection</returns>
    public DbEntities SeparateContainer(DbEntities entities, ref DbEntities deleteEntities)
    {
      this.Backup();

      // With no node to keep, the group of the first returned node stays here and is rebuilt
      // whenever it has links.
      return this.SeparateContainer(this.SeparateNodes(entities, ref deleteEntities), null);
    }

    /// <summary>
    /// 指定部材で構成されたノードをすべて分離し、分ける作業前のノード経路で１つのコンテナを構成し直す
    /// </summary>
    /// <param name="entities">分岐したDbEntity</param>
    /// <returns>指定したコンテナ以外で構成されていたコンテナのCollection</returns>
    public DbEntities SeparateContainer(DbEntities entities)
    {
      DbEntities deleteEntities = null;
      this.Backup();

      deleteEntities = new DbEntities();        // 使わないが必要
      return this.SeparateContainer(this.SeparateNodes(entities, ref deleteEntities), null);
    }

    /// <summary>
    /// 選択された配管部材から接続コンテナを分岐させる
    /// </summary>
    /// <param name="entities">選択された配管部材</param>
    /// <param name="drawingSurface">画面情報</param>
    /// <param name="points">分岐点</param>
    /// <param name="divideNewEntityID">分岐後のコンテナの先頭ノードが所有する部材のID</param>
    /// <returns>true:成功</returns>
    public bool SeparateContainer(DbEntities entities, IDrawingSurface drawingSurface, PointArray points, UInt32Collection divideNewEntityID)
    {
      // A null or empty point array returns false without touching the container.
      if (points != null && points.Count != 0)
      {
        // コンテナのすべてのノード取得
        var areaContainerNodeCollection = this.GetAllNodes();

        // 分岐される親ノード
        var parentContainerNodeCollection = new List<ContainerNode>();

        // 選択された配管部材から接続している配管部材Collectionを取得する
        foreach (var item in entities.Values)
        {
          // Candidates are the parallel groups of the selected divisible nodes. Unlike
          // DivideContainer, module route nodes are not removed and no alignment is done.
          var node = this.GetNode(item.ID);
          if (node != null && node.Movement.CanDivide() == true && parentContainerNodeCollection.Contains(node) == false)
          {
            var parallel = node.GetParallel();
            if (parallel != null && parallel.Count > 0)
            {
              parentContainerNodeCollection.AddRange(parallel);
            }
          }
        }

        // Stays false until a point hits a line, so the first hit takes the only Backup.
        bool modified = false;

        // 分岐点ごとにノードを切り出す
        for (int j = 0; j < points.Count; ++j)
        {
          var p = points[j];

          // 今回分岐した子ノード
          var workContainerNodeCollection = new List<ContainerNode>();

          // ノードすなわち配管部材を探す
          for (int i = 0; i < parentContainerNodeCollection.Count; i++)
          {
            var node = parentContainerNodeCollection[i];

            if (node.Movement.CanDivide() == true &&
            node.Movement.IsOnLine(p, drawingSurface.TransformMatrix, true) == true)
            {
              // 分岐座標を取得
              var point = node.Movement.GetOnLinePoint(p, drawingSurface.TransformMatrix);

              if (modified == false)
              {
                Backup(); // バックアップでの１回だけでOK
              }

              // 分岐ノードが作れた場合のみ、分岐元ノードを切り落とす
              var createNode = DivideNode(node, point); // 分岐ノード（ダミー）
              // The source node is removed only after a cut node has been made. When DivideNode
              // returns null, the source is left whole, yet modified still becomes true.
              if (createNode != null)
              {
                // 分岐元ノードを外す
                this.DeleteSingleLine(node);

                // 分岐でできた新規コンテナのNodeを格納
                areaContainerNodeCollection.Add(createNode);

                // 分岐先の終端ノードを取得する
                var oppositeEndNode = this.GetRouteNode_OtherRouteNode(createNode, node);
                // The far end goes into the area list for regrouping and into the child list for
                // later points and the ID report.
                if (oppositeEndNode != null)
                {
                  // 子ノードを追加
                  workContainerNodeCollection.Add(oppositeEndNode);
                  // 新規コンテナのNodeを格納
                  areaContainerNodeCollection.Add(oppositeEndNode);
                }

                // ReviseRouteNodeEdge returns the nodes it changed around the cut, and every one
                // of them is added to the area list for regrouping.
                var editedNodeCollection = this.ReviseRouteNodeEdge(node, createNode);
                if (editedNodeCollection != null && editedNodeCollection.Count > 0)
                {
                  // 分岐元Containerの編集ノード
                  for (int n = 0; n < editedNodeCollection.Count; n++)
                  {
                    // A changed node left with exactly one parent or branch link gets the cut
                    // node's OrignPoint as its origin and is then passed to TrimNode.
                    if (editedNodeCollection[n].ParentNodeCount + editedNodeCollection[n].BranchNodeCount == 1)
                    {
                      // 元コンテナをリルートするためにOriginPointを再設定する
                      var work = createNode.Movement.OrignPoint;
                      editedNodeCollection[n].Movement.Set(work);
                      this.TrimNode(editedNodeCollection[n]);
                    }

                    areaContainerNodeCollection.Add(editedNodeCollection[n]);
                  }
                }
              }

              modified = true;
            }
          }

          // Child ends become candidates for the remaining points.
          parentContainerNodeCollection.AddRange(workContainerNodeCollection);
          if (workContainerNodeCollection.Count > 0)
          {
            for (int i = 0; i < workContainerNodeCollection.Count; ++i)
            {
              var oppositeEndNode = workContainerNodeCollection[i];
              var ent = this.FindEntity(oppositeEndNode.ID) as FacilityEntity;
              if (ent != null && divideNewEntityID.Contains(ent.ID) == false)
              {
                // 分岐で生成された部材のIDを格納
                divideNewEntityID.Add(ent.ID);
              }
            }
          }
        }

        // 分岐したノードからコンテナを新規生成する
        if (modified == true)
        {
          // Every node, including the pre-cut ones from GetAllNodes, is regrouped with no node to
          // keep, so the group of the first listed node stays in this container. The containers
          // created for other groups are not returned to the caller.
          SeparateContainer(areaContainerNodeCollection, null);
          return true;
        }

        return false;
      }

      GC.KeepAlive(this);
      return false;
    }

    /// <summary>
    /// 選択された配管部材の接続コンテナを分岐させる
    /// </summary>
    /// <param name="entities">選択された配管部材</param>
    /// <param name="drawingSurface">画面情報</param>
    /// <param name="points">分岐点</param>
    /// <returns>true:成功</returns>
    public bool SeparateContainer(DbEntities entities, IDrawingSurface drawingSurface, PointArray points)
    {
      // The collected IDs are dropped; only the success flag reaches the caller.
      UInt32Collection divideNewEntityID = new UInt32Collection();
      return this.SeparateContainer(entities, drawingSurface, points, divideNewEntityID);
    }
    #endregion
  }
}
