/*
 * Resets the flow or air volume inputs on the facility entities created by the current piping
 * creation, and builds substitute entities for external reference connection points. Both volume
 * methods first gather the created IDs through GetCreatedEntityIDsForSetVolume and set the input
 * on each entity to 0. They then pass the first branch found among the created routes to a branch
 * setter, along with the value from the HVAC measure panel. When that setter succeeds and
 * connectID is 0, they also zero the input on the parent-side route node above each parent entity.
 * The flow variant leaves refrigerant pipes untouched, while the air variant makes no such
 * exclusion.
 */
namespace ValleLia.Commands.Facility {
  using System.Collections.Generic;
  using ValleLia.Databases;
  using ValleLia.Entities.Drawing;
  using ValleLia.Entities.Facility;
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using ValleLia.Tools;

  /// <summary>
  /// 設備(配管)配線作成を表します。
  /// </summary>
  public partial class PipingCreate : FacilityCommand {

    /// <summary>
    /// Refrigerant pipes are skipped entirely, so their input is not cleared and they are not added
    /// to the route list passed to the branch and parent searches.
    /// </summary>
    private void SetFlowVolumeInput() {
      var createdIDs = this.GetCreatedEntityIDsForSetVolume();
      List<uint> routeIDList = new List<uint>();
      foreach (var createdID in createdIDs) {
        var entity = this.FindEntity(createdID) as FacilityEntity;
        if (entity == null) {
          continue;
        }
        //冷媒管の場合は流量を設定しない
        if (entity.IsRefrigerantPipe()) {
          continue;
        }
        // Every created entity starts from 0; the panel value is applied afterwards only through
        // the branch setter below.
        entity.FlowVolumeInput = 0;
        if (entity.IsRoute()) {
          routeIDList.Add(createdID);
        }
      }
      var isSetBranchVolume = false;
      // Only the first branch ID is used. The loop breaks after one pass even when that entity is
      // not found, which leaves isSetBranchVolume false.
      foreach (uint branchEntitieID in this.FindBranchEntityIDs(routeIDList.ToArray(), createdIDs)) {
        var entity = this.FindEntity(branchEntitieID) as FacilityEntity;
        if (entity != null) {
          isSetBranchVolume = this.SetFlowVolumeInputForBranch(entity, this.HvacMeasurePanel.FlowVolume);
        }
        break;
      }
      if (isSetBranchVolume) {
        // Parent-side clearing runs only when the branch setter reported success and connectID is
        // 0.
        if (this.connectID == 0) {
          foreach (uint parentEntitieID in this.FindParentEntityIDs(routeIDList.ToArray(), createdIDs)) {
            var entity = this.FindEntity(parentEntitieID) as FacilityEntity;
            if (entity != null) {
              var containerNode = entity.GetContainerNode();
              // Walks from the entity's container node up to its parent's route node on the parent
              // side. Each link is null-checked, and a missing link skips that parent.
              if (containerNode != null && containerNode.Parent != null && containerNode.Parent.GetRouteNodeOfParentSide() != null) {
                var parentEntity = this.FindEntity(containerNode.Parent.GetRouteNodeOfParentSide().ID) as FacilityEntity;
                if (parentEntity != null) {
                  parentEntity.FlowVolumeInput = 0;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Works the same way as SetFlowVolumeInput, but writes AirVolumeInput using the panel's
    /// AirVolume and does not exclude refrigerant pipes.
    /// </summary>
    private void SetAirVolumeInput() {
      var createdIDs = this.GetCreatedEntityIDsForSetVolume();
      List<uint> routeIDList = new List<uint>();
      foreach (var createdID in createdIDs) {
        var entity = this.FindEntity(createdID) as FacilityEntity;
        if (entity == null) {
          continue;
        }
        entity.AirVolumeInput = 0;
        if (entity.IsRoute()) {
          routeIDList.Add(createdID);
        }
      }
      var isSetBranchVolume = false;
      foreach (uint branchEntitieID in this.FindBranchEntityIDs(routeIDList.ToArray(), createdIDs)) {
        var entity = this.FindEntity(branchEntitieID) as FacilityEntity;
        if (entity != null) {
          isSetBranchVolume = this.SetAirVolumeInputForBranch(entity, this.HvacMeasurePanel.AirVolume);
        }
        break;
      }
      if (isSetBranchVolume) {
        if (this.connectID == 0) {
          foreach (uint parentEntitieID in this.FindParentEntityIDs(routeIDList.ToArray(), createdIDs)) {
            var entity = this.FindEntity(parentEntitieID) as FacilityEntity;
            if (entity != null) {
              var containerNode = entity.GetContainerNode();
              if (containerNode != null && containerNode.Parent != null && containerNode.Parent.GetRouteNodeOfParentSide() != null) {
                var parentEntity = this.FindEntity(containerNode.Parent.GetRouteNodeOfParentSide().ID) as FacilityEntity;
                if (parentEntity != null) {
                  parentEntity.AirVolumeInput = 0;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// 巻き戻した後に作成したエンティティのID一覧を取得する。
    /// </summary>
    /// <returns>巻き戻した後に作成したエンティティのID一覧。</returns>
    private UInt32Collection GetCreatedEntityIDsForSetVolume() {
      UInt32Collection createdIDs = new UInt32Collection();
      // Walks the back list from newest to oldest and stops at the first UndoSkip entry, which is
      // itself excluded. Example: for entries [A, UndoSkip, B, C], only C and then B are
      // collected.
      for (int i = this.backInfoList.Count - 1; i >= 0; i--) {
        if (this.backInfoList[i].BackMode == PipingCreateBackMode.UndoSkip) {
          break;
        }
        foreach (var createdID in this.backInfoList[i].CreatedEntityIDs) {
          // An ID recorded in several entries is kept once, in order of first appearance from the
          // newest side.
          if (!createdIDs.Contains(createdID)) {
            createdIDs.Add(createdID);
          }
        }
      }
      // The IDs of the in-progress backInfo are appended after those from the list entries.
      if (this.backInfo != null) {
        foreach (var createdID in this.backInfo.CreatedEntityIDs) {
          if (!createdIDs.Contains(createdID)) {
            createdIDs.Add(createdID);
          }
        }
      }
      return createdIDs;
    }

    /// <summary>
    /// 外部参照用の代替エンティティを作成します。
    /// </summary>
    /// <param name="targetEntity">対象のエンティティ</param>
    /// <param name="externalNo">エンティティの外部番号</param>
    /// <returns>外部参照用の代替エンティティ。</returns>
    private FacilityEntity CreateExternalReferenceSubstituteEntity(FacilityEntity targetEntity, short externalNo) {
      ChainedItem item = targetEntity.GetChainedItem(externalNo);
      if (item == null) {
        return null;
      }
      // An unconnected end is accepted only when IsExternalSkipConnectEnd allows it, and the item
      // is then marked as connected.
      if (!item.ConnectEnd) {
        if (!this.IsExternalSkipConnectEnd(targetEntity, externalNo)) {
          return null;
        }
        item.ConnectEnd = true;
      }
      // The substitute is created at the item's unshifted point. The ExternalBasePoint offset
      // applies only to the item that is written back below.
      FacilityEntity alterEntity = this.CreateExternalReferenceSubstituteEntity(targetEntity, item.Point, item.Vector, item.Normal);
      if (alterEntity == null) {
        return null;
      }
      Point adjustToBasePoint = targetEntity.ExternalBasePoint;
      Point outToBasePoint = item.Point + adjustToBasePoint;
      item.Point = outToBasePoint;
      if (targetEntity.IsPacking()) {
        item.ConnectTypeName += "(パッキン不要)";
      }
      // A single space makes the name non-empty, so electrical items skip the duct defaults in the
      // else branch, and Replace leaves the space unchanged.
      if (item.Size.IsElCategory() && string.IsNullOrEmpty(item.ConnectTypeName)) {
        item.ConnectTypeName = " ";
      }
      if (!string.IsNullOrEmpty(item.ConnectTypeName)) {
        item.ConnectTypeName = item.ConnectTypeName.Replace("ネック", "アングルフランジ");
      } else {
        // These checks are not chained with else, so when several categories match, the last match
        // wins; for example, circle overrides spiral.
        if (item.Size.IsRectMetalDuctCategory()) {
          item.ConnectTypeName = "アングルフランジ(矩形)";
        }
        if (item.Size.IsRectCardboardDuctCategory()) {
          item.ConnectTypeName = "ダンボールダクト(矩形)";
        }
        if (item.Size.IsPolygonCardboardDuctCategory()) {
          item.ConnectTypeName = "ダンボールダクト(多角形)";
        }
        if (item.Size.IsSpiralDuctCategory()) {
          item.ConnectTypeName = "差込み(円形)";
        }
        if (item.Size.IsCircleDuctCategory()) {
          item.ConnectTypeName = "アングルフランジ(円形)";
        }
      }
      // The item is stored on the substitute as connection number 1 with zero length.
      item.No = 1;
      item.Length = 0;
      alterEntity.UpdateChainedItem(item);
      return alterEntity;
    }

  }
}
