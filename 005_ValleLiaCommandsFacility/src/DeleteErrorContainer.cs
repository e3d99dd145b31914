/*
 * Scans every Container entity and trims each one's node list down to the nodes that are still
 * valid. A node stays only if its ID is nonzero, the ID resolves to a FacilityEntity, and that
 * entity's ContainerID points back to this container. A container left with no valid nodes, or
 * with no Nodes at all, has its Nodes cleared, is deleted, and has its ID recorded. After the
 * scan, the count and each recorded ID are written as error messages, then pending updates are
 * flushed and the command ends.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Commands.DWGdirect;

///施設のエンティティ　DeleteErrorContainer を定義しているクラス

namespace ValleLia.Commands.Facility
{
  //====================＜DeleteErrorContainer＞====================

  /// <summary>
  /// [ValleLia.Entities.Facility.Container]エンティティを削除するコマンドクラスです。
  ///  ノードを持たないものがあれば、削除します。
  /// </summary>
  public class DeleteErrorContainer : ValleLia.Commands.Command
  {
    /// <summary>DeleteErrorContainerクラスのコンストラクタ</summary>
    public DeleteErrorContainer() { }

    /// <summary>コマンドの前処理を指定します。</summary>
    /// <param name="cmd">コマンド文字列配列のリファレンス</param>
    /// <param name="args">引数文字列配列のリファレンス</param>
    /// <param name="selectEntity">選択Entityのリストのリファレンス</param>
    /// <returns>コマンドの正常終了はtrue、異常終了はfalse</returns>
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      return true;
    }

    /// <summary>コマンド開始時の処理を記述します。</summary>
    public override void OnStart()
    {
      ValleLia.Tools.UInt32Collection idList = new ValleLia.Tools.UInt32Collection();
      DbEntities entities = FindEntities(typeof(Container));
      foreach (DbEntity dbEntity in entities.Values)
      {
        Container container = dbEntity as Container;
        if (container != null)
        {
          // allNodes stays null when container.Nodes is null, so such a container counts as empty
          // and is deleted.
          List<ContainerNode> allNodes = null;
          if (container.Nodes != null)
          {
            // 存在しないノードを削除
            allNodes = container.Nodes.GetAllNodes();
            // Walking backwards lets RemoveAt drop an entry without shifting the indices still to
            // be visited.
            for (int i = allNodes.Count - 1; i >= 0; i--)
            {
              ContainerNode node = allNodes[i];
              if (node.ID == 0)
              {
                allNodes.RemoveAt(i); continue;
              }
              FacilityEntity tgt = FindEntity(node.ID) as FacilityEntity;
              if (tgt == null)
              {
                allNodes.RemoveAt(i); continue;
              }
              // A node whose target belongs to another container counts as invalid, e.g. a target
              // with ContainerID 12 inside container 7.
              if (tgt.ContainerID != container.ID)
              {
                allNodes.RemoveAt(i); continue;
              }
            }
          }
          if (allNodes == null || allNodes.Count == 0)
          {
            idList.Add(container.ID);
            container.Nodes = null;
            container.Delete();
          }
        }
      }
      string op1 = " [ ";
      string op2 = " ]";
      string err = "不正なコンテナ";
      ValleLia.Application.Message.Error("\n\n" + err + op1 + idList.Count + op2);
      foreach (UInt32 id in idList)
      {
        ValleLia.Application.Message.Error("\t" + id);
      }
      // Runs once after the loop, so all deletions made above are flushed before CommandEnd.
      FlushUpdateEntities();
      CommandEnd();
    }

    /// <summary>コマンド終了時の処理を記述します。</summary>
    public override void OnEnd()
    {
    }
  }
}
