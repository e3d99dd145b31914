/*
 * Applies a batch of smoke-exhaust area edits, passed in as command arguments, to the drawing's
 * area setting and to the smoke exhaust diffusers linked to those areas. OnInitialize turns each
 * argument after the first into a command type, a numeric ID and a free-text content, and queues
 * them in commandList. OnStart replays the queue in order against the one setting object obtained
 * with Get, and writes it back with Set only after the loop. Each handler returns true when it
 * really changed something, and that flag decides whether updates are flushed or cancelled.
 * SetDiffuserCount commands build arrangement infos instead: the existing diffusers of those areas
 * are deleted, new ones are placed through the inherited Arrangement, and AssortParts fills in
 * their size, aperture ratio, area link and air volume.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Tools;
using SmokeExhaustAreaSetting = ValleLia.Tools.SmokeExhaustAreaSetting;
using FacilitySmokeExhaustAreaSetting = ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
using SmokeExhaustArea = ValleLia.Tools.SmokeExhaustArea;
using SmokeExhaustAreaGroup = ValleLia.Tools.SmokeExhaustAreaGroup;
using Zone = ValleLia.Entities.General.Zone;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// A one-shot command: OnStart runs every queued edit, then ends the command itself through
  /// CommandEnd, so nothing waits for user picks in the drawing.
  /// </summary>
  public class SmokeExhaustAreaEdit : PartsArrangement
  {
    #region Protected

    /// <summary>
    /// Diffusers belonging to an area that gets a new diffuser count are removed explicitly by
    /// OnStart, per area, before Arrangement runs.
    /// </summary>
    protected override bool IsEnabledDeleteEntitiesAlreadyInRoom  // Override
    {
      get
      {
        // 選択した部屋の既に配置された器具類は削除しない
        return false;
      }
    }
    protected override bool IsSimpleArrangementOnlyMode
    {
      get
      {
        return true;
      }
    }
    #endregion

    #region Public

    /// <summary>
    /// Constructor
    /// </summary>
    public SmokeExhaustAreaEdit()
    {
      this.NotFocusToDrawingPanel = true;
    }

    /// <summary>
    /// Initialize
    /// </summary>
    /// <param name="cmd">仮想コマンド用配列以降全て</param>
    /// <param name="args">コマンドの引数配列</param>
    /// <param name="selectEntity">選択エンティティ</param>
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      // If base initialization fails, the arguments are not parsed and commandList stays unset.
      if (!base.OnInitialize(cmd, args, selectEntity))
      {
        return false;
      }

      // Filled by AddArea and AddAreasByRoom, and read at the end of OnStart to select the new
      // areas in the panel.
      addNewAreaIds = new UInt32Collection();

      this.commandList = new List<Tuple<CmdType, uint, string>>();
      // args[0] is skipped. Each later argument must hold at least two colons, in the form
      // "Type:Id:Content". For example, "SetAreaName:12:Hall A" gives SetAreaName, 12 and "Hall
      // A". Only the first two colons split the argument, so the content may contain further
      // colons.
      for (int i = 1; i < args.Length; i++)
      {
        string cmdLine = args[i];
        int index = cmdLine.IndexOf(':');
        var typeString = cmdLine.Substring(0, index);
        int nextIndex = cmdLine.IndexOf(':', index + 1);
        var idString = cmdLine.Substring(index + 1, nextIndex - index - 1);
        var content = cmdLine.Substring(nextIndex + 1);

        // The type text must match a CmdType member name; the ID text must parse as an unsigned
        // 32-bit number.
        var cmdType = StringConvert.ToEnum<CmdType>(typeString);
        var id = StringConvert.ToUInt32(idString);
        var tuple = new Tuple<CmdType, uint, string>(cmdType, id, content);
        commandList.Add(tuple);
      }

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// Startup
    /// </summary>
    public override void OnStart()
    {
      FacilitySmokeExhaustAreaSetting smokeExhaustAreaSetting;

      // 設備エリア設定が存在しない場合には作成
      smokeExhaustAreaSetting = FindEntity(typeof(FacilitySmokeExhaustAreaSetting)) as FacilitySmokeExhaustAreaSetting;
      if (smokeExhaustAreaSetting == null)
      {
        smokeExhaustAreaSetting = CreateEntity(typeof(FacilitySmokeExhaustAreaSetting)) as FacilitySmokeExhaustAreaSetting;
      }

      // 設備エリア設定を取得しておく
      var areaSetting = smokeExhaustAreaSetting.Get();

      // Collects only the diffuser placements requested by SetDiffuserCount commands.
      var infos = new PartsArrangementInfos();

      // Becomes true as soon as any handler reports a real change. Unchanged values and cancelled
      // dialogs leave it false.
      bool modConfirmed = false;

      // Commands run in the order they were given, so a later one sees what an earlier one did,
      // such as an area added earlier in the same batch.
      foreach (var command in commandList)
      {
        switch (command.Item1)
        {
          case CmdType.AddAreaGroup:
            if (AddAreaGroup(areaSetting, command.Item2))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.RemoveAreaGroup:
            if (RemoveAreaGroup(areaSetting, command.Item2))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetAreaGroupName:
            if (SetAreaGroupName(areaSetting, command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetAreaGroupFanCode:
            if (SetAreaGroupFanCode(areaSetting, command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          // Order commands use only the content list; the ID part of the argument is ignored.
          case CmdType.SetAreaGroupOrder:
            if (SetAreaGroupOrder(areaSetting, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.AddArea:
            // The content must equal this text exactly for the ID to be read as a group ID. Any
            // other content makes AddArea treat the ID as an area to copy from.
            var groupMode = "SourceGroupMode";
            if (AddArea(areaSetting, command.Item2, command.Item3 == groupMode))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.AddAreasByRoom:
            if (AddAreasByRoom(areaSetting, command.Item2))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.RemoveArea:
            if (RemoveArea(areaSetting, command.Item2))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.ClearAdjacentAreas:
            if (ClearAdjacentAreas(areaSetting, command.Item2))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.ClearSynchronousAreas:
            if (ClearSynchronousAreas(areaSetting, command.Item2))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetAreaGroup:
            if (SetAreaGroup(areaSetting, command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetAreaName:
            if (SetAreaName(areaSetting, command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetAreaSize:
            if (SetAreaSize(areaSetting, command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetAreaBaseFloorName:
            if (SetAreaBaseFloorName(areaSetting, command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetReferenceSpaceEntityKey:
            if (SetReferenceSpaceEntityKey(areaSetting, command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetAutoReferenceSpaceEntityKey:
            if (SetAutoReferenceSpaceEntityKey(areaSetting, command.Item2))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetPassingAirSpeed:
            if (SetPassingAirSpeed(areaSetting, command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetAreaOrder:
            if (SetAreaOrder(areaSetting, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          // The diffuser commands change the diffuser entities directly and never touch
          // areaSetting.
          case CmdType.SetDiffuserSize:
            if (SetDiffuserSize(command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetApertureRatio:
            if (SetApertureRatio(command.Item2, command.Item3))
            {
              modConfirmed = true;
            }
            break;
          case CmdType.SetDiffuserCount:
            // This case does not set modConfirmed. A non-null info alone is enough for the later
            // placement branch to run.
            var newInfo = CreateDiffuserArrangementInfo(areaSetting, command.Item2, command.Item3);
            if (newInfo != null)
            {
              infos.Add(newInfo);
            }
            break;
        }
      }

      // Placement requests take the first branch even when no setting edit succeeded, so the
      // setting is still written back and flushed.
      if (infos.Count > 0)
      {
        // Groups the existing enabled diffusers by the area ID they are linked to, so each area's
        // diffusers can be deleted as a whole.
        var deleteEnts = new Dictionary<uint, DbEntities>();
        foreach (var ekey in Document.GetSmokeExhaustEdgeEntityKeys())
        {
          var df = FindEntity(ekey) as Diffuser;
          if (df == null || df.IsEnabledSmokeExhaustArea == false)
          {
            continue;
          }

          DbEntities dels = null;
          if (!deleteEnts.TryGetValue(df.SmokeExhaustAreaID, out dels))
          {
            dels = new DbEntities();
            deleteEnts[df.SmokeExhaustAreaID] = dels;
          }
          dels.Add(df);
        }

        // 対象の設備エリアに紐付いたディフューザを削除する
        foreach (SmokeExhaustAreaEdit.SmokeExhaustDiffuserArrangementInfo info in infos)
        {
          DbEntities dels = null;
          if (!deleteEnts.TryGetValue(info.SmokeExhaustArea.ID, out dels))
          {
            continue;
          }
          DeleteEntities(dels);
        }

        // The base arrangement places the new diffusers and then calls AssortParts, which links
        // each of them to its area.
        Arrangement(infos);
      }
      else if (modConfirmed == false)
      {
        // Nothing changed and nothing needs placing: pending entity updates are dropped and the
        // command ends without calling Set.
        CancelUpdateEntities();
        CommandEnd();
        return;
      }

      // 設備エリア設定を更新する
      smokeExhaustAreaSetting.Set(areaSetting);

      // Volume data is recalculated for every Container that has nodes, after the setting has been
      // written back.
      foreach (Container vol in get_Entities(typeof(Container)))
      {
        if (vol.Nodes != null)
        {
          Calc_UpdateVolumeData(1, vol);
        }
      }

      // 変更を更新する
      FlushUpdateEntities();

      // Only areas created in this batch are selected. Edits to existing areas leave the panel
      // selection as it is.
      if (addNewAreaIds.Count != 0)
      {
        // 追加した場合にはその設備エリアを選択する
        var ids = addNewAreaIds;
        SmokeExhaustAreaPanel.SetSelectionSmokeExhaustAreas(ids);
      }

      // コマンド終了処理
      CommandEnd();
    }

    /// <summary>
    /// Terminate
    /// </summary>
    public override void OnEnd()
    {
    }
    #endregion

    #region Private

    /// <summary>
    /// 設備エリアグループを追加する。
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <returns>True:戻る</returns>
    private bool AddAreaGroup(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint sourceGroupId)
    {
      // The names of the existing groups, taken in sorted order, are passed to the dialog.
      StringCollection tmp = new StringCollection();
      foreach (var sortedGroup in SmokeExhaustAreaSetting.GetSortedAreaGroups(true))
      {
        tmp.Add(sortedGroup.Name);
      }

      var dialog = new SmokeExhaustAreaGroupEditDialog(tmp, false);

      // コピーもとがある場合、名前とファンコードをコピーする
      if (sourceGroupId != 0)
      {
        var sourceGroup = smokeExhaustAreaSetting.get_AreaGroup(sourceGroupId);
        if (sourceGroup != null)
        {
          // なるべく名前が重複しない一意の名前に設定する
          dialog.SmokeExhaustAreaGroupName = smokeExhaustAreaSetting.GetEnabledNewAreaGroupName(sourceGroup.Name);
          dialog.SmokeExhaustAreaFanCode = sourceGroup.FanCode;
        }
      }

      dialog.Text = "エリアグループの追加";
      // A cancelled dialog returns false, so nothing is counted as modified.
      if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
      {
        GC.KeepAlive(this);
        return false;
      }

      // If the setting refuses to create the group and returns null, the fan code is not applied
      // and the call counts as no change.
      var group = smokeExhaustAreaSetting.AddAreaGroup(dialog.SmokeExhaustAreaGroupName);
      if (group == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      group.SetFanCode(dialog.SmokeExhaustAreaFanCode);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 設備エリアグループを削除する。
    /// </summary>
    /// <param name="smokeExhaustAreaSetting"></param>
    /// <param name="smokeExhaustAreaGroupId"></param>
    private bool RemoveAreaGroup(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint smokeExhaustAreaGroupId)
    {
      // An unknown group ID is treated as no change. Areas pointing at the removed group are not
      // reassigned here.
      if (smokeExhaustAreaSetting.get_AreaGroup(smokeExhaustAreaGroupId) == null)
      {
        GC.KeepAlive(this);
        return false;
      }
      smokeExhaustAreaSetting.RemoveAreaGroup(smokeExhaustAreaGroupId);
      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 設備エリアグループ名を設定する。
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="smokeExhaustAreaGroupId">設備エリアグループID</param>
    /// <param name="content">設備エリアグループ名</param>
    private bool SetAreaGroupName(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint smokeExhaustAreaGroupId,
      string content)
    {
      var smokeExhaustAreaGroup = smokeExhaustAreaSetting.get_AreaGroup(smokeExhaustAreaGroupId);
      if (smokeExhaustAreaGroup == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      // Setting the same name again returns false, so a repeated value alone does not keep the
      // command from being cancelled.
      if (smokeExhaustAreaGroup.Name == content)
      {
        GC.KeepAlive(this);
        return false;
      }

      smokeExhaustAreaGroup.SetName(content);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 設備エリアグループの風量テキストを設定する。
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="smokeExhaustAreaGroupId">設備エリアグループID</param>
    /// <param name="content">風量テキストの設定内容</param>
    private bool SetAreaGroupFanCode(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint smokeExhaustAreaGroupId,
      string content)
    {
      var smokeExhaustAreaGroup = smokeExhaustAreaSetting.get_AreaGroup(smokeExhaustAreaGroupId);
      if (smokeExhaustAreaGroup == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      // The unchanged-value check runs before the default-group branch. A group 0 can therefore
      // only be edited when get_AreaGroup(0) returns a group object.
      if (smokeExhaustAreaGroup.FanCode == content)
      {
        GC.KeepAlive(this);
        return false;
      }

      // ID=0=nullのグループはデフォルトグループであるため、
      // デフォルトグループの風量テキストを間接的に設定する
      if (smokeExhaustAreaGroupId == 0)
      {
        smokeExhaustAreaSetting.SetFanCodeOfDefaultGroup(content);
        GC.KeepAlive(this);
        return true;
      }

      // デフォルトグループでない場合は直接風量テキストを設定する
      smokeExhaustAreaGroup.SetFanCode(content);
      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 設備エリアグループの順番を変更する
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="content">設備エリアグループIDをカンマ区切りにした文字列</param>
    private bool SetAreaGroupOrder(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      string content)
    {
      // The content is a comma-separated list of group IDs in the new order, for example "3,1,2".
      // The method returns true even when that order equals the current one.
      uint[] ids = StringConvert.ToUInt32Array(content);
      List<uint> parameter = new List<uint>();
      for (int i = 0; i < ids.Length; i++)
      {
        parameter.Add(ids[i]);
      }
      smokeExhaustAreaSetting.ReOrderAreaGroups(parameter);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 任意の範囲の設備エリアを追加する。
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <returns>True:戻る</returns>
    private bool AddArea(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint sourceId,
      bool isSourceGroupMode)
    {
      // The dialog is prefilled either from a source group (its name only) or from a source area.
      var dialog = new SmokeExhaustAreaEditAddDialog(Document);
      if (isSourceGroupMode)
      {
        var sourceGroup = smokeExhaustAreaSetting.get_AreaGroup(sourceId);
        if (sourceGroup != null)
        {
          dialog.SelectedAreaGroupName = sourceGroup.Name;
        }
      }
      else
      {
        // A source area supplies its floor, name, group name and air speed. Its size and reference
        // room are not copied.
        var area = smokeExhaustAreaSetting.get_Area(sourceId);
        if (area != null)
        {
          dialog.SelectedBaseFloorName = area.BaseFloorName;
          dialog.AreaName = area.Name;
          var areaGroup = smokeExhaustAreaSetting.get_AreaGroup(area.GroupID);
          if (areaGroup != null)
          {
            dialog.SelectedAreaGroupName = areaGroup.Name;
          }
          dialog.PassingAirSpeed = area.PassingAirSpeed;
        }
      }

      if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
      {
        GC.KeepAlive(this);
        return false;
      }

      // The area is created on the chosen floor first; every other value is applied to the new
      // object afterwards.
      var smokeExhaustArea = smokeExhaustAreaSetting.AddArea(dialog.SelectedBaseFloorName);

      smokeExhaustArea.SetName(dialog.AreaName);

      SmokeExhaustAreaGroup group = null;
      // The group is matched by its name. A name with no matching group creates a new group of
      // that name, and the area joins it.
      if (smokeExhaustAreaSetting.TryGetAreaGroup(dialog.SelectedAreaGroupName, ref group))
      {
        smokeExhaustArea.SetAreaGroup(group.ID);
      }
      else
      {
        group = smokeExhaustAreaSetting.AddAreaGroup(dialog.SelectedAreaGroupName);
        smokeExhaustArea.SetAreaGroup(group.ID);
      }

      // The reference room key is built from the room's ExternalID and ID, the same pair form used
      // for zone keys elsewhere in this class.
      if (dialog.SelectedReferenceRoom != null)
      {
        EntityKey rkey;

        uint id = dialog.SelectedReferenceRoom.ID;
        rkey = new EntityKey(dialog.SelectedReferenceRoom.ExternalID, id);

        smokeExhaustArea.SetReferenceSpaceEntityKey(rkey);
      }

      // The auto flags are set after the explicit name and size, so the dialog values are stored
      // and only then marked as automatic.
      if (dialog.IsAutoAreaName)
      {
        smokeExhaustArea.SetIsAutoName();
      }
      smokeExhaustArea.SetAreaSize(dialog.AreaSize);
      if (dialog.IsAutoAreaSize)
      {
        smokeExhaustArea.SetIsAutoAreaSize();
      }
      smokeExhaustArea.SetPassingAirSpeed(dialog.PassingAirSpeed);


      // The ID is recorded once, so OnStart can select every new area at the end.
      if (!addNewAreaIds.Contains(smokeExhaustArea.ID))
      {
        addNewAreaIds.Add(smokeExhaustArea.ID);
      }

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 任意の部屋から設備エリアを追加する。
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <returns>True:戻る</returns>
    private bool AddAreasByRoom(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint smokeExhaustAreaGroupId)
    {
      ///////// 既準拠ゾーン設定 Start //////

      // 作成された設備エリアの既準拠ゾーンのEntityKeySetを作成し、
      // 作成時にもう一度列挙しなおす作業負担を軽減する。
      var finishedAreas = new EntityKeySet();
      // Collects the reference rooms already used by existing areas, so the dialog receives them.
      // The Contains check keeps each key in the set only once.
      foreach (SmokeExhaustArea area in smokeExhaustAreaSetting)
      {
        var areaRoomKey = area.ReferenceSpaceEntityKey;
        if (finishedAreas.Contains(areaRoomKey))
        {
          continue;
        }
        var entityKey = area.ReferenceSpaceEntityKey;
        finishedAreas.Add(entityKey);
      }
      ///////// 既準拠ゾーン設定 End ////////

      var dialog = new SmokeExhaustAreaEditAutoCreateDialog(Document, finishedAreas);

      // A cancelled dialog returns before any diffuser is examined.
      if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
      {
        GC.KeepAlive(this);
        return false;
      }

      // 設備エリアを設定する部屋ごとにその部屋内の排煙口を列挙する
      Dictionary<EntityKey, DbEntities> roomEnts = new Dictionary<EntityKey, DbEntities>();
      // Builds a map from each room key to the enabled diffusers in that room that have no valid
      // area yet.
      foreach (var ekey in Document.GetSmokeExhaustEdgeEntityKeys())
      {
        var ent = FindEntity(ekey) as Entity;
        if (ent == null)
        {
          continue;
        }
        var sex = ent as ISmokeExhaustDiffuser;
        if (sex == null || sex.IsEnabledSmokeExhaustArea == false)
        {
          continue;
        }
        // 排煙口に設備エリアが紐付いている場合はスキップする
        if (sex.SmokeExhaustAreaID != 0 && smokeExhaustAreaSetting.ContainsArea(sex.SmokeExhaustAreaID))
        {
          continue;
        }

        // 排出口の部屋を取得してEntityKeyに変換する
        var zone = ent.GetBelongZone("___ROOM___", true);
        if (zone == null)
        {
          continue;
        }

        var roomEkey = new EntityKey(zone.ExternalID, zone.ID);
        DbEntities dels = null;
        if (!roomEnts.TryGetValue(roomEkey, out dels))
        {
          dels = new DbEntities();
          roomEnts[roomEkey] = dels;
        }
        dels.Add(ent);
      }

      // Each selected room becomes a new area on that room's floor. It gets the group ID passed in
      // the command, the dialog's air speed and an automatic name; no size is set here.
      foreach (var zonekey in dialog.GetSelectedZoneKeys())
      {
        // A selected key that no longer resolves to a Zone produces no area.
        var zone = Database.FindEntity(zonekey.ExternalID, zonekey.EntityID) as Zone;
        if (zone == null)
        {
          continue;
        }

        var area = smokeExhaustAreaSetting.AddArea(zone.BaseFloorName);

        area.SetAreaGroup(smokeExhaustAreaGroupId);
        area.SetReferenceSpaceEntityKey(zonekey);
        area.SetPassingAirSpeed(dialog.PassingAirSpeed);
        area.SetIsAutoName();

        if (!addNewAreaIds.Contains(area.ID))
        {
          addNewAreaIds.Add(area.ID);
        }

        // 設備エリアを作成した部屋内の排出口と紐付ける。
        DbEntities ents = null;
        // The lookup only succeeds when the dialog's key equals the (ExternalID, ID) key built
        // from each diffuser's room above.
        if (roomEnts.TryGetValue(zonekey, out ents))
        {
          foreach (var dbent in ents)
          {
            var df = dbent as ISmokeExhaustDiffuser;
            if (df == null)
            {
              continue;
            }

            df.SmokeExhaustAreaID = area.ID;
          }
        }
      }

      // Returns true even when no room was selected, because the dialog was confirmed.
      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 設備エリアの隣接設備エリアを全て解除する
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="smokeExhaustAreaId">設備エリアID</param>
    private bool ClearAdjacentAreas(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint smokeExhaustAreaId)
    {
      // An unknown area ID is treated as no change. Otherwise every adjacency is dropped, and the
      // call counts as a change even if there were none.
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      area.ClearAdjacentAreas();

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 設備エリアの同時開放設備エリアを全て解除する
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="smokeExhaustAreaId">設備エリアID</param>
    private bool ClearSynchronousAreas(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint smokeExhaustAreaId)
    {
      // Same pattern as ClearAdjacentAreas, but for the areas opened at the same time.
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      area.ClearSynchronousAreas();

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 設備エリアを削除する
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="smokeExhaustAreaId">設備エリアID</param>
    private bool RemoveArea(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint smokeExhaustAreaId)
    {
      // An unknown area ID returns false before anything is removed.
      if (!smokeExhaustAreaSetting.ContainsArea(smokeExhaustAreaId))
      {
        GC.KeepAlive(this);
        return false;
      }
      smokeExhaustAreaSetting.RemoveArea(smokeExhaustAreaId);

      // この設備エリアをIDとして持っている排煙口はIDを解除する
      foreach (var edgekey in Document.GetSmokeExhaustEdgeEntityKeys())
      {
        var sex = FindEntity(edgekey) as ISmokeExhaustDiffuser;
        if (sex != null && sex.IsEnabledSmokeExhaustArea && sex.SmokeExhaustAreaID == smokeExhaustAreaId)
        {
          sex.SmokeExhaustAreaID = 0;
        }
      }

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// グループ属性
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="content">設備エリアID＋グループIDの文字列</param>
    private bool SetAreaGroup(SmokeExhaustAreaSetting smokeExhaustAreaSetting, uint smokeExhaustAreaId, string content)
    {
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      // The content is parsed as a group ID. The code does not check that a group with that ID
      // exists.
      uint groupId = StringConvert.ToUInt32(content);
      if (area.GroupID == groupId)
      {
        GC.KeepAlive(this);
        return false;
      }

      area.SetAreaGroup(groupId);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 名称属性
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="content">設備エリアID＋名称の文字列</param>
    private bool SetAreaName(SmokeExhaustAreaSetting smokeExhaustAreaSetting, uint smokeExhaustAreaId, string content)
    {
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      // Only a real change is applied and counted.
      if (area.Name == content)
      {
        GC.KeepAlive(this);
        return false;
      }

      area.SetName(content);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 設備エリアサイズ属性
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="content">設備エリアID＋設備エリアサイズの文字列</param>
    private bool SetAreaSize(SmokeExhaustAreaSetting smokeExhaustAreaSetting, uint smokeExhaustAreaId, string content)
    {
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      // The size is compared with exact double equality. A text that parses to the current value
      // is therefore no change.
      double areaSize = StringConvert.ToDouble(content);
      if (area.AreaSize == areaSize)
      {
        GC.KeepAlive(this);
        return false;
      }

      area.SetAreaSize(areaSize);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 基準階属性
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="content">設備エリアID＋基準階名の文字列</param>
    private bool SetAreaBaseFloorName(
        SmokeExhaustAreaSetting smokeExhaustAreaSetting,
        uint smokeExhaustAreaId,
        string content)
    {
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      // The relation lists are cleared only when the floor really changes.
      if (area.BaseFloorName == content)
      {
        GC.KeepAlive(this);
        return false;
      }

      area.SetBaseFloorName(content);
      // 設備エリアへの相対的な設定は解除する。
      area.ClearAdjacentAreas();
      area.ClearSynchronousAreas();

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 既準拠ゾーン属性
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="content">設備エリアID＋既準拠ゾーンEntityKeyの文字列</param>
    private bool SetReferenceSpaceEntityKey(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint smokeExhaustAreaId,
      string content)
    {
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      // The content must hold at least two numbers, "externalId,entityId", which become the
      // reference key.
      uint[] items = StringConvert.ToUInt32Array(content);
      EntityKey rkey;

      rkey = new EntityKey(items[0], items[1]);

      if (area.ReferenceSpaceEntityKey == rkey)
      {
        GC.KeepAlive(this);
        return false;
      }

      // Clearing the reference restores the floor from Document.SmokeExhaustAreas for this ID, and
      // the name and size only where they are automatic. For example, an area with an automatic
      // name takes back the stored name, while a hand-typed size is kept.
      if (rkey == EntityKey.Empty)
      {
        var smokeExhaustArea = Document.SmokeExhaustAreas[area.ID];
        if (smokeExhaustArea != null)
        {
          if (area.IsAutoName)
          {
            area.SetName(smokeExhaustArea.Name);
          }
          if (area.IsAutoAreaSize)
          {
            area.SetAreaSize(smokeExhaustArea.AreaSize);
          }
          area.SetBaseFloorName(smokeExhaustArea.BaseFloorName);
        }
      }

      // The key is stored last, so the equality check above compares against the old key.
      area.SetReferenceSpaceEntityKey(rkey);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 既準拠ゾーンの自動設定
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="smokeExhaustAreaId">設備エリアID</param>
    private bool SetAutoReferenceSpaceEntityKey(
      SmokeExhaustAreaSetting smokeExhaustAreaSetting,
      uint smokeExhaustAreaId)
    {
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      // Uses the room of the first linked diffuser, in enumeration order, that lies in a room. If
      // none is found, the key stays as it was, yet the call still returns true.
      foreach (var ekey in Document.GetSmokeExhaustEdgeEntityKeys())
      {
        var ent = FindEntity(ekey) as ISmokeExhaustDiffuser;
        if (ent == null || ent.SmokeExhaustAreaID != smokeExhaustAreaId)
        {
          continue;
        }

        var item = ent as Entity;
        if (item == null)
        {
          continue;
        }

        var zone = item.GetBelongZone("___ROOM___", true);
        if (zone == null)
        {
          continue;
        }

        var rkey = new EntityKey(zone.ExternalID, zone.ID);
        area.SetReferenceSpaceEntityKey(rkey);
        break;
      }

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 風速属性
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="content">設備エリアID＋風速の文字列</param>
    private bool SetPassingAirSpeed(SmokeExhaustAreaSetting smokeExhaustAreaSetting, uint smokeExhaustAreaId, string content)
    {
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      double speed = StringConvert.ToDouble(content);
      if (area.PassingAirSpeed == speed)
      {
        GC.KeepAlive(this);
        return false;
      }

      area.SetPassingAirSpeed(speed);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 設備エリアの順番を変更する
    /// </summary>
    /// <param name="smokeExhaustAreaSetting">設備エリア設定</param>
    /// <param name="content">設備エリアIDをカンマ区切りにした文字列</param>
    private bool SetAreaOrder(SmokeExhaustAreaSetting smokeExhaustAreaSetting, string content)
    {
      uint[] ids = StringConvert.ToUInt32Array(content);
      List<uint> parameter = new List<uint>();
      for (int i = 0; i < ids.Length; i++)
      {
        parameter.Add(ids[i]);
      }
      smokeExhaustAreaSetting.ReOrderAreas(parameter);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// Resizes every diffuser linked to the area. The content is "width,height", for example
    /// "800,400". Returns true only if at least one diffuser matched.
    /// </summary>
    private bool SetDiffuserSize(UInt32 smokeExhaustAreaId, string content)
    {
      bool isModConfirmed = false;

      foreach (var ekey in Document.GetSmokeExhaustEdgeEntityKeys())
      {
        var df = FindEntity(ekey) as Diffuser;
        if (df == null)
        {
          continue;
        }
        if (df.SmokeExhaustAreaID != smokeExhaustAreaId)
        {
          continue;
        }

        // The size text is parsed again for each matching diffuser. The first two values are width
        // and height.
        var dfSizes = StringConvert.ToDoubleArray(content);

        // 横サイズ縦サイズパラメータから差分を求める
        string parameter = null;
        double widthDifSize = 0;
        if (df.GetParameter("横サイズ", ref parameter))
        {
          // For example, a current width of "600" and a new width of 800 give widthDifSize 200.
          widthDifSize = dfSizes[0] - StringConvert.ToDouble(parameter);
        }
        double heightDifSize = 0;
        if (df.GetParameter("縦サイズ", ref parameter))
        {
          heightDifSize = dfSizes[1] - StringConvert.ToDouble(parameter);
        }

        // 横・縦サイズ
        df.SetParameter("横サイズ", dfSizes[0].ToString());
        df.SetParameter("縦サイズ", dfSizes[1].ToString());

        // チャンバーが接続されていれば横・縦幅を変える
        var chamber = df.GetConnectedBox();
        // A connected box is resized by the same differences: the width along the diffuser's
        // Vector and the height along its YVector, so it follows the new opening.
        if (chamber != null)
        {
          var yVector = df.YVector;
          var dfVector = df.Vector;

          chamber.ChangeBoxSizeWidthReplacePointContainer(
            dfVector, widthDifSize,
            yVector, heightDifSize);
        }

        isModConfirmed = true;
      }

      GC.KeepAlive(this);
      return isModConfirmed;
    }

    private bool SetApertureRatio(UInt32 smokeExhaustAreaId, string content)
    {
      bool isModConfirmed = false;

      foreach (var ekey in Document.GetSmokeExhaustEdgeEntityKeys())
      {
        var df = FindEntity(ekey) as Diffuser;
        if (df == null)
        {
          continue;
        }
        if (df.SmokeExhaustAreaID != smokeExhaustAreaId)
        {
          continue;
        }

        // The content is a fraction and is stored multiplied by 100. For example, "0.35" is stored
        // as 35.
        var newValue = StringConvert.ToDouble(content) * 100;
        var paramName = "開口比";
        df.SetParameter(paramName, newValue.ToString());

        isModConfirmed = true;
      }

      GC.KeepAlive(this);
      return isModConfirmed;
    }

    /// <summary>
    /// Turns "count,width,height,ratio" into one placement request for the area's reference room.
    /// Returns null when the area, its room or enough values are missing, and then OnStart queues
    /// nothing.
    /// </summary>
    private SmokeExhaustDiffuserArrangementInfo CreateDiffuserArrangementInfo(SmokeExhaustAreaSetting smokeExhaustAreaSetting, UInt32 smokeExhaustAreaId, string content)
    {
      var area = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
      if (area == null)
      {
        GC.KeepAlive(this);
        return null;
      }

      var key = area.ReferenceSpaceEntityKey;
      var zone = FindEntity(key) as Zone;
      if (zone == null)
      {
        GC.KeepAlive(this);
        return null;
      }

      // The CSV titles are joined with commas, for example A, B and C give "A,B,C". This header
      // string is then turned into the title dictionary used by SetInfo.
      var titleCsv = "";
      foreach (var title in PartsArrangementInfos.GetCsvTitles())
      {
        if (!string.IsNullOrEmpty(titleCsv))
        {
          titleCsv += ",";
        }
        titleCsv += title;
      }

      var csvTitles = PartsArrangementInfos.GetCsvTitles();
      var titleDic = PartsArrangementInfos.GetDictionaryTitles(titleCsv);

      var items = content.Split(',');
      // Fewer than four comma-separated values cannot fill count, width, height and ratio, so no
      // request is built.
      if (items.Length < 4)
      {
        GC.KeepAlive(this);
        return null;
      }

      // The smoke part ID is switched to the spot parts tree language before it is used to build
      // the part path.
      PartsID partsID = PartsID.GetSmokePartsID();
      partsID = partsID.GetPartsIDByLanguage(Application.SpotPartsTreeLanguage);

      var count = StringConvert.ToInt32(items[0]);

      // These values are matched to the CSV titles by position. Their order must line up with the
      // titles from GetCsvTitles, and the empty entries fill columns that are not used here.
      var valueCsv = new List<string>();

      var name = "排煙口";                                                              // エンティティ名称
      // The part path is the language-specific ID without GUID, followed by the entity name.
      valueCsv.Add("PartsID\\" + partsID.FullIDWithoutGUID + name);                    // 部品ID
      valueCsv.Add("排煙口");                                                           // 名称
      valueCsv.Add(zone.BaseFloorName);
      valueCsv.Add("");
      valueCsv.Add("");
      valueCsv.Add("");
      valueCsv.Add(zone.ZoneName);                                                      // 設置部屋
      // The count decides how many diffusers are placed, and AssortParts later divides the air
      // volume by it.
      valueCsv.Add(count.ToString());                                                   // 設置個数
      valueCsv.Add("天井");                                                             // 設置場所
      valueCsv.Add("");
      valueCsv.Add("");
      valueCsv.Add("");                                                                 // ﾍﾟｱﾁｬｰｼﾞ方式/分岐数
      valueCsv.Add("0");                                                                // 定格冷房能力(kW)
      valueCsv.Add("0");                                                                // 定格暖房能力(kW)
      valueCsv.Add("1");
      valueCsv.Add("1");
      valueCsv.Add("0");
      valueCsv.Add("0");
      valueCsv.Add("");
      valueCsv.Add("");
      valueCsv.Add("");

      var widthSize = StringConvert.ToDouble(items[1]);
      var heightSize = StringConvert.ToDouble(items[2]);
      var apertureRatio = StringConvert.ToDouble(items[3]);

      // The size, ratio and area travel with the info to AssortParts, because the CSV row itself
      // does not carry them.
      var info = new SmokeExhaustDiffuserArrangementInfo();
      info.SetInfo(valueCsv.ToArray(), titleDic, csvTitles);
      info.WidthSize = widthSize;
      info.HeightSize = heightSize;
      info.ApertureRatio = apertureRatio;
      info.SmokeExhaustArea = area;

      GC.KeepAlive(this);
      return info;
    }

    // PartsArrangementで使用

    protected override void AssortParts(List<AssortPartsInfo> assortInfoList)
    {
      // Each info here comes from CreateDiffuserArrangementInfo, which the cast relies on. Placed
      // parts that are not enabled diffusers are left unchanged.
      foreach (var assortInfo in assortInfoList)
      {
        var info = (SmokeExhaustDiffuserArrangementInfo)assortInfo.Info;

        foreach (var ent in assortInfo.PartEnts)
        {
          var df = ent as Diffuser;
          if (df == null)
          {
            continue;
          }
          if (df.IsEnabledSmokeExhaustArea == false)
          {
            continue;
          }

          // Linking each new diffuser to the requested area is what lets a later SetDiffuserCount
          // for the same area find and delete it.
          df.SmokeExhaustAreaID = info.SmokeExhaustArea.ID;

          // 横・縦サイズ
          df.SetParameter("横サイズ", info.WidthSize.ToString());
          df.SetParameter("縦サイズ", info.HeightSize.ToString());

          // The ratio is stored as a percentage, the same scaling SetApertureRatio uses. For
          // example, 0.2 is stored as 20.
          var ratio = info.ApertureRatio * 100;
          var paramName = "開口比";
          df.SetParameter(paramName, ratio.ToString());

          // 風量は 設備エリアの面積 × 60 / 台数 で計算する
          double area = 0;
          // If the reference zone cannot be found, the area stays 0 and the diffuser gets an air
          // volume of 0.
          if (info.SmokeExhaustArea.AreaSize < 0)
          {
            // 正味面積が設定されていない場合は、既定ゾーン（参照室）の面積を取る
            var zkey = info.SmokeExhaustArea.ReferenceSpaceEntityKey;
            var zone = FindEntity(zkey) as Zone;
            if (zone != null)
            {
              // 面積はm2に変換する
              area = zone.SpaceArea / (1000 * 1000);
            }
          }
          else
          {
            area = info.SmokeExhaustArea.AreaSize;
          }
          // 単位はm3 / hなので60倍する
          var airVolume = area * 60 / info.Count;
          var newAirVolume = Calc.RoundUp(airVolume, -2);
          var volumeName = "AirVolume";
          df.SetParameter(volumeName, newAirVolume.ToString());
        }
      }

      GC.KeepAlive(this);
    }

    #endregion

    #region 内部コマンドパラメータ定義クラス

    /// <summary>
    /// Member names must match the type part of each argument. Unknown has no case in OnStart's
    /// switch, so a command of that type is skipped.
    /// </summary>
    private enum CmdType
    {
      Unknown = 0,
      AddAreaGroup,
      RemoveAreaGroup,
      SetAreaGroupName,
      SetAreaGroupFanCode,
      SetAreaGroupOrder,
      AddArea,
      AddAreasByRoom,
      RemoveArea,
      ClearAdjacentAreas,
      ClearSynchronousAreas,
      SetAreaGroup,                 // グループ属性
      SetAreaName,                  // 名称属性
      SetAreaSize,                  // 設備エリアサイズ属性
      SetAreaBaseFloorName,         // 基準階属性
      SetReferenceSpaceEntityKey,   // 既準拠ゾーン属性
      SetAutoReferenceSpaceEntityKey,   // 既準拠ゾーンの自動設定
      SetPassingAirSpeed,           // 風速属性
      SetAreaOrder,                 // 設備エリアの順番を指定する
      SetDiffuserSize,              // 任意の設備エリアに紐付いた排煙口の寸法（横サイズ・縦サイズ）を指定する
      SetApertureRatio,             // 任意の設備エリアに紐付いた排煙口の開口比を指定する
      SetDiffuserCount,             // 設備エリアに紐付いた排煙口を作図する
    }

    #endregion

    #region 排煙口配置情報クラス
    /// <summary>
    /// Carries the target area and the diffuser dimensions from CreateDiffuserArrangementInfo to
    /// AssortParts, alongside the CSV data of the base info.
    /// </summary>
    private class SmokeExhaustDiffuserArrangementInfo : PartsArrangementInfo
    {
      /// <summary>
      /// The copy constructor backs Clone. Alongside the base data it copies the area reference,
      /// sizes and ratio, so a clone places diffusers for the same area.
      /// </summary>
      public SmokeExhaustDiffuserArrangementInfo(SmokeExhaustDiffuserArrangementInfo info)
        : base(info)
      {
        if (info != null)
        {
          this.SmokeExhaustArea = info.SmokeExhaustArea;
          this.WidthSize = info.WidthSize;
          this.HeightSize = info.HeightSize;
          this.ApertureRatio = info.ApertureRatio;
        }
      }

      public SmokeExhaustDiffuserArrangementInfo()
      { }

      public override PartsArrangementInfo Clone()
      {
        return new SmokeExhaustDiffuserArrangementInfo(this);
      }

      public SmokeExhaustArea SmokeExhaustArea;
      public double WidthSize;
      public double HeightSize;
      public double ApertureRatio;
    }
    #endregion

    /// <summary>
    /// Filled once by OnInitialize and replayed in order by OnStart. Each entry holds the command
    /// type, the ID and the raw content.
    /// </summary>
    private List<Tuple<CmdType, UInt32, string>> commandList;
    /// <summary>
    /// Holds each new area ID once, in the order the areas were added.
    /// </summary>
    private UInt32Collection addNewAreaIds;
  }
}
