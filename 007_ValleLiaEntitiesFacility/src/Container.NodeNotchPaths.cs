/*
 * Works out which joint part paths to record for the link between a node and its target node along
 * a chain of container nodes, and appends them to a list the caller supplies. It first sets two
 * flags: whether gasket or conversion-joint paths are used, and whether the item's packing joint
 * is written. When neither gasket paths nor a packing remake on the node apply, it only pads the
 * list with empty entries and returns. Otherwise it adds packing, gasket, weld or stored work-path
 * entries, or the part IDs of the interior nodes, and in some branches clears keepNotch.
 */
using System;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
  public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
  {
    #region 파트명 배열 제작-AddNotch_GetNodeNotchPaths()
    /// <summary>
    /// list is the ordered node chain, and every backward loop here walks its interior indices from
    /// Count-2 down to 1. jointpaths is only appended to, so entries already in it before the call
    /// count in the keepNotch and fallback checks.
    /// </summary>
    private void AddNotch_GetNodeNotchPaths(ContainerNode targetNode, ContainerNode node, System.Collections.Generic.List<ContainerNode> list, System.Collections.Generic.List<string> jointpaths,
      Size pipesize, FacilityEntity targetEntity, PartsSubSet subset, string materialPath, ChainedItem routeConnectTypeItem, SpotPartsTreeLanguage languages,
      bool[] arrayBool, ChainedItem item, ref bool keepNotch)
    {
      // arrayBool is read by position and needs at least eight entries, in this order. checkFlange
      // is a local copy, so changing it below does not touch the array.
      bool isInsertIT = arrayBool[0], checkFlange = arrayBool[1], isConnectionWelding = arrayBool[2], 
        hasExceptionalConnectType = arrayBool[3], jointToTail = arrayBool[4], chip = arrayBool[5], 
        isIntersectionPanel = arrayBool[6], isChangePacking = arrayBool[7];
      // writeExtendedJoint starts true. It is turned off by the third-connection and size-remake
      // cases and by the module comparison loop.
      bool useGasketDuctPartsID = false, writeExtendedJoint = true;
      FacilityEntity entity_pipetype = null, entity_weld = null, entity_extended = null;
      string packingPartsID = null;
      PartsSubSetPipeJoiningMethod joint, conversionJoint;

      #region SortNotch
      /// 덕트는 [Hopper <-> Hopper], [Size <-> Hopper]의 경우 Gasket를 표시
      if (item.IsGasketConnectType())
      {
        // A new entity, or a target with ID 0, counts as fresh input and goes straight to the
        // gasket path. Only edits go through the checks below.
        if (node.IsOnNewEntityFlag() || targetNode.ID == 0)           // 새로운 입력
          useGasketDuctPartsID = true;
        else                                                          // 수정
        {
          /// 노드 연결점이 추가된 경우
          /// 1. 함체의 3번째 연결점이 아닌 경우
          /// 2. 해당 경로가 한 노드에서만 이루어진 경로인 경우는 경로 조정에 의해 슈퍼크로스가 일반 이형관 연결된 브리지가
          ///    기존의 2 연결점에서 3 연결점 이상으로 확장이 된 것이므로 계속 해당 개스킷을 나타내도록 처리한다.
          if (list.Count < 3 || (list.Count == 3 && list[1].Movement.IsChip()))
          {
            // For an edit with fewer than three nodes, or three when the middle one is a chip, the
            // gasket path is taken if a conversion joint entry starts with "GUID" and no
            // exceptional connect type is set.
            conversionJoint = subset.GetConversionJoint(item, pipesize, materialPath);
            if (conversionJoint != null && !hasExceptionalConnectType)
            {
              for (int jointIndex = 0; jointIndex < conversionJoint.Joints.Length; jointIndex++)
              {
                if (!string.IsNullOrEmpty(conversionJoint.Joints[jointIndex]))
                {
                  if (conversionJoint.Joints[jointIndex].StartsWith("GUID"))
                  {
                    useGasketDuctPartsID = true;
                    break;
                  }
                }
              }
            }

            if (useGasketDuctPartsID == false)
            {
              if (pipesize.IsSpiralDuctCategory() && IsCardboardRectPolygonHopper(node))
                useGasketDuctPartsID = true;
              else if (pipesize.IsRectMetalDuctCategory() && item.Size.IsRectCardboardDuctCategory())
                useGasketDuctPartsID = true;
            }

            // checkFlange becomes list.Count == 3. For a two-node chain it turns false, so the
            // gasket branch below writes no duct gasket.
            if (useGasketDuctPartsID == true)
              checkFlange = list.Count == 3;
          }

        }
      }
      else
      {
        /// [New Size <-> E-Ext] : 이형관콘, 콘, 사각래이저의 경우
        if (routeConnectTypeItem != null && routeConnectTypeItem.IsFlangeConnectType() &&
          list.Count < 3 && (node.IsOnNewEntityFlag() || targetNode.ID == 0) &&
          !(targetNode.IsOnRemakePacking() && !node.IsOnRemakePacking()))
          useGasketDuctPartsID = true;
        else if (!(routeConnectTypeItem != null && routeConnectTypeItem.IsFlangeConnectType()) && list.Count < 3)
          useGasketDuctPartsID = true;
        else
        {
          // These cases are tested in order and the first match selects the gasket path.
          if (hasExceptionalConnectType)
            useGasketDuctPartsID = true;
          else if (node.IsOnRemakeAttribute())
            useGasketDuctPartsID = true;
          else if (node.IsOnRemakeShape())
            useGasketDuctPartsID = true;

          /// 3번째 연결에 단면라인 추가 (EndSection)의 경우
          else if (!jointToTail && list.Count < 4 && list[1].Movement.IsChip())
          {
            // Here and in the two size-remake cases the gasket path is used, but the item's
            // packing joint is not written.
            useGasketDuctPartsID = true;
            writeExtendedJoint = false;
          }

          /// [Size <-> Hopper [횡장방원배관판넬 -> 상부지지대(울폼Gasket)] :
          /// 3번 연결에서 D에서 H로 바뀐 경우 나타나는 Notch와 PackinCradle 변경 문제
          else if (node.IsOnRemakeSize() && IsUpdateNotch(list, subset))
          {
            useGasketDuctPartsID = true;
            writeExtendedJoint = false;
          }
          /// 동관배관파트 관경변경시 PackingCradle과 Route 연결 정보 갱신 - 배관파트
          else if (!node.Movement.CanChangeParts() && list.Count > 2 && list[list.Count - 2].IsOnRemakeSize() && IsUpdateNotch(list, subset))
          {
            useGasketDuctPartsID = true;
            writeExtendedJoint = false;
          }
        }
      }
      #endregion

      // No gasket path and no packing remake on the node, so the method only decides whether to
      // pad jointpaths before returning.
      if (!useGasketDuctPartsID && !node.IsOnRemakePacking())
      {
        bool hasConversionJoint = false;
        // An empty connect type name on a rectangular duct is filled in before the lookup. This
        // changes the caller's item.
        if (string.IsNullOrEmpty(item.ConnectTypeName) && item.Size.IsRectDuctCategory())
          item.SetRectMetalDuctConnectTypeName();

        conversionJoint = subset.GetConversionJoint(item, pipesize, materialPath);
        if (conversionJoint != null)
        {
          for (int jointIndex = 0; jointIndex < conversionJoint.Joints.Length; jointIndex++)
          {
            if (!string.IsNullOrEmpty(conversionJoint.Joints[jointIndex]))
            {
              if (conversionJoint.Joints[jointIndex].StartsWith("GUID"))
              {
                hasConversionJoint = true;
                break;
              }
            }
          }
        }
        else
        {
          // If the item has no conversion joint, a chain of at least three nodes tries the start
          // segment's joint instead, but only when the end segment can connect to the item.
          if (list.Count > 2)
          {
            ChainedItem startItem, endItem;
            startItem = GetChainedItem(list[1], list[0]);
            int last = list.Count - 1;
            int prev = list.Count - 2;
            endItem = GetChainedItem(list[prev], list[last]);

            if (startItem != null && endItem != null)
            {
              endItem.PipeTypeName = string.Empty;                      /// 1-3, 3-3 연결 구분을 위해 TypeName 필드는 지운다.
              if (endItem.canConnect(item) == true)
              {
                conversionJoint = subset.GetConversionJoint(startItem, pipesize, materialPath);
                if (conversionJoint != null)
                {
                  // As for the item itself, the start item's conversion joint counts only when
                  // one of its entries starts with "GUID".
                  for (int jointIndex = 0; jointIndex < conversionJoint.Joints.Length; jointIndex++)
                  {
                    if (!string.IsNullOrEmpty(conversionJoint.Joints[jointIndex]))
                    {
                      if (conversionJoint.Joints[jointIndex].StartsWith("GUID"))
                      {
                        hasConversionJoint = true;
                        break;
                      }
                    }
                  }
                }
              }
            }
          }
        }

        if (hasConversionJoint || (pipesize.IsSpiralDuctCategory() && IsCardboardRectPolygonHopper(node)) || (pipesize.IsRectMetalDuctCategory() && item.Size.IsRectCardboardDuctCategory()) ||
          (targetNode.IsOnRemakePacking() && !node.IsOnRemakePacking()) || item.IsGasketConnectType())
        {
          // Adds one empty entry per interior node. For example, a list.Count of 4 runs nodeIndex
          // 2 and 1, which appends two empty strings.
          for (int nodeIndex = list.Count - 2; nodeIndex > 0; nodeIndex--)
            jointpaths.Add(string.Empty);
        }

        // Only a non-empty first entry clears keepNotch, and that entry may have been there before
        // the call. The empty padding alone never clears it.
        if (keepNotch == true && jointpaths.Count > 0 && !string.IsNullOrEmpty(jointpaths[0]))
          keepNotch = false;
        return;
      }

      // A packing remake on the node turns the packing joint back on, even if a case above turned
      // it off.
      if (node.IsOnRemakePacking())
        writeExtendedJoint = true;

      if (isChangePacking == true || hasExceptionalConnectType == false)
      {
        if (item.IsPackingConnectType() && isIntersectionPanel == false)
        {
          // Walking back through the interior nodes, a chip node that is a module stops the
          // packing joint, and other chip nodes are skipped. A non-chip module node with the same
          // module ID as the last node also stops it.
          if (writeExtendedJoint)
          {
            /// 모듈이 있으면 맨끝에 입력된 패킹을 Jiont의 패킹으로 간주하고 이전의 모듈이 있는 노드의 모듈이 같으면 추가하지 않음.
            for (int nodeIndex = list.Count - 2; nodeIndex > 0; nodeIndex--)
            {
              if (writeExtendedJoint == false)
                break;

              if (list[nodeIndex].Movement.IsChip())
              {
                if (IsModuleNode(list[nodeIndex]))
                  writeExtendedJoint = false;
                continue;
              }

              entity_pipetype = null;
              if (IsModuleNode(list[nodeIndex], ref entity_pipetype))
              {
                entity_extended = null;
                if (IsModuleNode(list[list.Count - 1], ref entity_extended))
                {
                  if (entity_extended.ModuleID == entity_pipetype.ModuleID)
                    writeExtendedJoint = false;
                }
              }
            }
          }

          if (writeExtendedJoint == true)
          {
            // Nothing is written unless isInsertIT is set. The outer packing ID is used unless
            // chip is set or the item has an inner packing connect type.
            if (isInsertIT == true)
            {
              if (chip == false && item.IsInnerPackingConnectType() == false)
                jointpaths.Add(item.GetPackingPartsID(languages).FolderFullID);
              else
                jointpaths.Add(item.GetInnerPackingPartsID(languages).FolderFullID);
            }
          }
          else
          {
            // When the packing joint is suppressed, the packing part IDs of the interior packing
            // entities are collected instead, starting from the end of the chain.
            for (int nodeIndex = list.Count - 2; nodeIndex > 0; nodeIndex--)
            {
              packingPartsID = null;
              if (IsPackingEntity(list[nodeIndex], true, ref packingPartsID))
                jointpaths.Add(packingPartsID);
            }
          }
        }
        else if (item.IsGasketConnectType())
        {
          if (checkFlange)
            jointpaths.Add(PartsID.GetDuctGasketPartsID(languages).FolderFullID);
        }
        else if (item.IsWeldConnectType())
        {
          bool write_weldpointfolder = true;
          // A module target with no attribute or size remake, whose last node is not new, skips
          // the weld point folder. In that case the weld entity on the node before the last is
          // used, if there is one.
          if (targetEntity != null && targetEntity.IsModule)
          {
            if (!targetNode.IsOnRemakeAttribute() && !targetNode.IsOnRemakeSize() && !list[list.Count - 1].IsOnNewEntityFlag())
              write_weldpointfolder = false;
          }

          if (isConnectionWelding && write_weldpointfolder)
            jointpaths.Add(PartsID.GetPipeWeldPointFolderPartsID(languages).FolderFullID);
          else
          {
            entity_weld = null;
            if (IsModuleNode(list[list.Count - 2], ref entity_weld) && entity_weld != null && entity_weld.IsWeld())
              jointpaths.Add(entity_weld.PartsID.FolderFullID);
          }
        }
        else if (isIntersectionPanel == true && writeExtendedJoint == false)
        {
          for (int nodeIndex = list.Count - 2; nodeIndex > 0; nodeIndex--)
          {
            packingPartsID = null;
            if (IsPackingEntity(list[nodeIndex], true, ref packingPartsID))
              jointpaths.Add(packingPartsID);
          }
        }
      }

      if (useGasketDuctPartsID == true)
      {
        string workPath = node.GetWorkPath(targetNode);

        /// NotchJointPath는 $로 연결되어 입력됨
        if (!string.IsNullOrEmpty(workPath))
        {
          // Each '$'-separated piece is appended in order, including empty pieces left by
          // consecutive separators.
          string[] paths = workPath.Split(new char[] { '$' });
          for (int pathIndex = 0; pathIndex < paths.Length; pathIndex++)
            jointpaths.Add(paths[pathIndex]);
        }
        else
        {
          if (string.IsNullOrEmpty(item.ConnectTypeName) && item.Size.IsRectDuctCategory())
            item.SetRectMetalDuctConnectTypeName();

          // Unlike the earlier checks, which stop at the first match, this adds every entry that
          // starts with "GUID".
          joint = subset.GetConversionJoint(item, pipesize, materialPath);
          if (joint != null && !hasExceptionalConnectType)
          {
            for (int jointIndex = 0; jointIndex < joint.Joints.Length; jointIndex++)
            {
              if (!string.IsNullOrEmpty(joint.Joints[jointIndex]))
              {
                if (joint.Joints[jointIndex].StartsWith("GUID"))
                  jointpaths.Add(joint.Joints[jointIndex]);
              }
            }
          }

          // The fallbacks run only when jointpaths is completely empty, so entries from before the
          // call also suppress them.
          if (jointpaths.Count == 0)
          {
            /// 나선형-각형 폴리곤호퍼일 경우
            if (pipesize.IsSpiralDuctCategory() && IsCardboardRectPolygonHopper(node))
            {
              jointpaths.Add(PartsID.GetDuctCardboardCollarPartsID().FolderFullID);
            }
            /// 각형배관-지관의 경우
            else if (pipesize.IsRectMetalDuctCategory() && item.Size.IsRectCardboardDuctCategory())
              jointpaths.Add(PartsID.GetDuctCardboardRectFlangePartsID().FolderFullID);
          }
        }

        if (keepNotch == true && jointpaths.Count > 0 && !string.IsNullOrEmpty(jointpaths[0]))
          keepNotch = false;
      }
      else
      {
        // This is reached only when the gasket path is off and the node has a packing remake. Part
        // IDs of interior non-chip nodes that have a facility entity are appended, and keepNotch
        // is left as it is.
        for (int nodeIndex = list.Count - 2; nodeIndex > 0; nodeIndex--)
        {
          if (list[nodeIndex].Movement.IsChip())
            continue;

          FacilityEntity entityNode = FindFacilityEntity(list[nodeIndex].ID);
          if (entityNode != null)
            jointpaths.Add(entityNode.PartsID.FolderFullID);
        }
      }
    }
    #endregion
  }
}
