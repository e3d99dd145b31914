/*
 * Command that removes the access-door or maintenance-space linkage item from the selected
 * entities. OnCommandStatus enables it only when some selected entity has that linkage.
 * OnInitialize records the linkage type from the second argument, along with the selection.
 * OnStart goes straight to OnEnter, which deletes the items, flushes the updated entities and ends
 * the command. An argument other than "AccessDoor" is treated as maintenance space.
 */
using System;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// 機器と一対で登録された情報の登録を解除する機能のコマンドクラスです。
  /// 
  /// コマンド引数
  ///   pair:AccessDoor
  ///   pair:MaintenanceSpace
  /// 
  /// </summary>
  public class UnlinkWithEquipment : Command
  {
    #region 変数
    /// <summary>
    /// 連携対象
    /// </summary>
    LinkWithEquipment.LinkSourceType linkSourceType;
    /// <summary>
    /// 一対の情報の登録を解除する機器リスト
    /// </summary>
    DbEntities linkSourceEntities;
    #endregion 変数

    /// <summary>
    /// UnlinkWithEquipmentクラスのデフォルトのコンストラクタです。
    /// </summary>
    public UnlinkWithEquipment()
    {
    }

    /// <summary>
    /// コマンドの状態変更処理を行います。
    /// </summary>
    public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
    {
      // Disabled unless a linkage is found below, including when the argument is missing.
      status.Enabled = false;

      if (2 <= args.Length)
      {
        string pairKey;
        // Any second argument other than "AccessDoor", including a misspelling, checks the
        // maintenance-space key.
        if (args[1] == "AccessDoor")
        {
          pairKey = "AccessDoor";
        }
        else
        {
          pairKey = "MaintenanceSpace";
        }

        // One selected entity carrying the linkage is enough to enable the command.
        foreach (DbEntity entity in selectEntity.GetEntities())
        {
          if (entity.GetLinkageItem(pairKey) != null)
          {
            status.Enabled = true;
            break;
          }
        }
      }
    }

    /// <summary>
    /// 初期化時の処理を行います。
    /// </summary>
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      // Initialization fails with no selection or with no linkage argument.
      if (selectEntity.Count < 1)
      {
        return false;
      }

      if (args.Length < 2)
      {
        return false;
      }

      this.ObjectStart = true;

      // Uses the same "AccessDoor" test as OnCommandStatus, so the enabled state and the action
      // agree.
      var autoLinkType = args[1] == "AccessDoor" ? LinkWithEquipment.LinkSourceType.AccessDoor : LinkWithEquipment.LinkSourceType.MaintenanceSpace;

      this.linkSourceType = autoLinkType;
      this.linkSourceEntities = selectEntity.GetEntities();

      return true;
    }

    /// <summary>
    /// 開始時の処理を行います。
    /// </summary>
    public override void OnStart()
    {
      OnEnter();
    }

    /// <summary>
    /// 終了時の処理を行います。
    /// </summary>
    public override void OnEnd()
    {
      // Drops the stored entity list once the command finishes.
      this.linkSourceEntities.Clear();
    }

    /// <summary>
    /// Ｅｎｔｅｒ入力時の処理を行います。
    /// </summary>
    public override void OnEnter()
    {
      // The key string must match the one OnCommandStatus checked, or the deletion would target a
      // different linkage.
      var pairKey = this.linkSourceType == LinkWithEquipment.LinkSourceType.AccessDoor ? "AccessDoor" : "MaintenanceSpace";

      foreach (DbEntity entity in this.linkSourceEntities)
      {
        entity.DeleteLinkageItem(pairKey);
      }

      // Updates are flushed once, after all deletions, and then the command ends.
      FlushUpdateEntities();
      CommandEnd();
    }

    /// <summary>
    /// Ｅｎｔｅｒ入力状態の変更状態を行います。
    /// </summary>
    public override void OnEnterStatus(CommandStatus status)
    {
      status.Enabled = true;
    }

    /// <summary>
    /// 戻る入力時の処理を行います。
    /// </summary>
    public override void OnBack()
    {
      // Ends the command without deleting any linkage.
      CommandEnd();
    }

    /// <summary>
    /// 戻る入力状態の変更状態を行います。
    /// </summary>
    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;
    }
  }
}
