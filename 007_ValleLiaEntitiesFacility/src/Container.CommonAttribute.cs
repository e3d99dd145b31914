/*
 * Part of the Container class: it fills in facility entities that are built from container nodes
 * and decides what is kept around those nodes. The node-based SetCommonAttribute chooses where
 * attributes come from: a copy-source entity, an entity found near the node, or the command's
 * FacilityCommonAttribute. It then lays the node's work data over the result. The attribute-based
 * overload passes the work on to a referenced entity when AttributeCopyID resolves. The other
 * methods build single-line pieces, match duct sizes across material changes, clear spiral-duct
 * fabrication data, decide whether gasket, packing and separate/proxy joints stay, and re-convert
 * edited modules.
 */
using ValleLia;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		#region プライベートメソッド
		/// <summary>
		/// FacilityEntityの共通属性を設定
		/// </summary>
		/// <param name="entity">FacilityEntity</param>
		/// <param name="commonAttribute">コンテナ固有の共通属性コマンド</param>
		/// <param name="sourceEntity">コピー元となるエンティティ</param>
		/// <param name="node">ノードの情報</param>
		private void SetCommonAttribute(FacilityEntity entity, FacilityCommonAttribute commonAttribute, FacilityEntity sourceEntity, ContainerNode node)
		{
			// A null entity or node leaves everything unchanged, including the work-data overlay
			// at the end.
			if (entity == null || node == null)
			{
				return;
			}

			uint workOriginEntityID = 0u;
			FacilityEntity nearEntity;
			ContainerNode route;
			// The source entity is used only when it is neither a "J" shape nor a "Junction"
			// action type. For a pipe bend whose node has no WorkID, the source must also be
			// exactly a FlexiblePipe. In every other case it must be neither IsInpreMachine nor
			// IsPipe_Sprinkler.
			if (sourceEntity != null && sourceEntity.GetPropertyValue("形状タイプ") != "J" && sourceEntity.GetPropertyValue("動作タイプ") != "Junction" &&
				(entity.IsPipeBend() && node.WorkID == 0u ? sourceEntity.GetType() == typeof(FlexiblePipe) : !sourceEntity.IsInpreMachine() && !sourceEntity.IsPipe_Sprinkler()))
			{
				SetCommonAttribute(entity, sourceEntity);
				if (sourceEntity is FlexiblePipe flexiblePipe)
				{
					double insulationThickness = flexiblePipe.InsulationThickness;
					// Bend hide areas are looked up at the node's origin point, and only for
					// non-route nodes. The IDs are added to whatever the entity already hides.
					if (!node.Movement.IsRoute())
					{
						List<uint> bendHideAreaIDs = flexiblePipe.GetBendHideAreaIDs(node.Movement.OrignPoint);
						if (bendHideAreaIDs != null && bendHideAreaIDs.Count > 0)
						{
							foreach (uint item in bendHideAreaIDs)
							{
								entity.HideViewportIDAdd(item);
							}
						}
					}

					// A zero thickness on the flexible pipe leaves the thickness set by the entity
					// copy above. Display viewport IDs are added only when a thickness is actually
					// copied.
					if (insulationThickness > 0.0)
					{
						entity.InsulationThickness = insulationThickness;
						if (flexiblePipe.InsulationDispViewportIDs != null && flexiblePipe.InsulationDispViewportIDCount() > 0)
						{
							foreach (uint insulationDispViewportID in flexiblePipe.InsulationDispViewportIDs)
							{
								entity.InsulationDispViewportIDAdd(insulationDispViewportID);
							}
						}
					}
				}
			}
			else
			{
				// A LayerID of 0 is treated as having no usable command attribute, so the else
				// branch falls back to the nearest entity, then to the source entity.
				if (commonAttribute != null && commonAttribute.LayerID != 0L)
				{
					nearEntity = null;
					route = null;
					if (entity.IsPipeBend())
					{
						// Only pipe bends search for a nearby entity here. This overload also
						// returns the matching route node through route, and that node is needed
						// for the PartsSubSetID check below.
						nearEntity = GetNearFacilityEntity(node, ref route);
					}
					// The nearby entity wins only when layer, purpose and parts subset all match
					// the command attribute. Any mismatch falls through to the attribute or the
					// second nearest-entity search.
					if (nearEntity != null && route != null && commonAttribute.LayerID == nearEntity.LayerID && commonAttribute.PurposeID == nearEntity.PurposeID && commonAttribute.PartsSubSetID == route.PartsSubSetID)
					{
						SetCommonAttribute(entity, nearEntity);
						// Parent and branch nodes are walked together. A route node with neither
						// an ID nor a WorkID gets the neighbour's ID as its WorkID, which links it
						// to the entity the attributes came from.
						for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
						{
							ContainerNode node2 = node.get_Node(i);
							if (node2.Movement.IsRoute() && node2.ID == 0L && node2.WorkID == 0L)
							{
								node2.WorkID = nearEntity.ID;
							}
						}
					}
					else if (commonAttribute.PartsSubSetID == node.PartsSubSetID && !entity.IsPipeBend())
					{
						SetCommonAttribute(entity, commonAttribute);
						uint purposeID = commonAttribute.PurposeID;
						// The node's PurposeID is changed only for a non-zero purpose that differs
						// from it, so a 0 in the attribute never clears the node's purpose.
						if (node.PurposeID != purposeID && purposeID != 0L)
						{
							node.PurposeID = purposeID;
						}
					}
					else
					{
						// This overload reports the found entity's origin ID through
						// workOriginEntityID. The neighbour is used only when that ID equals the
						// node's PartsSubSetID and the node has no CEQCodeNo.
						nearEntity = GetNearFacilityEntity(node, ref workOriginEntityID);
						if (nearEntity != null && workOriginEntityID == node.PartsSubSetID && string.IsNullOrEmpty(node.CEQCodeNo))
						{
							SetCommonAttribute(entity, nearEntity);
							// Insulation is handled separately after copying from the neighbour,
							// because the command attribute also takes part in it.
							SetCommonAttributeforInsulation(entity, nearEntity, commonAttribute);
						}
						else
						{
							SetCommonAttribute(entity, commonAttribute);
							uint purposeID2 = commonAttribute.PurposeID;
							if (node.PurposeID != purposeID2 && purposeID2 != 0L)
							{
								node.PurposeID = purposeID2;
							}
						}
					}
				}
				else
				{
					// With no command attribute, a nearby entity is preferred. The source entity
					// is used only when no neighbour is found, even if it failed the test at the
					// top.
					FacilityEntity nearFacilityEntity = GetNearFacilityEntity(node);
					if (nearFacilityEntity != null)
					{
						SetCommonAttribute(entity, nearFacilityEntity);
					}
					else if (sourceEntity != null)
					{
						SetCommonAttribute(entity, sourceEntity);
					}
				}
			}

			// Work data is applied last, so it overrides every attribute source chosen above. Zero
			// or negative volumes and thickness, empty floor names and a 0 layer leave the earlier
			// values in place.
			if (!node.IsWorkNull())
			{
				if (0.0 < node.Work.FlowVolume)
				{
					entity.FlowVolume = node.Work.FlowVolume;
					entity.FlowVolumeInput = node.Work.FlowVolume;
				}

				if (0.0 < node.Work.AirVolume)
				{
					entity.AirVolume = node.Work.AirVolume;
					entity.AirVolumeInput = node.Work.AirVolume;
				}

				if (node.Work.InsulationThickness > 0.0)
				{
					entity.InsulationThickness = node.Work.InsulationThickness;
				}
				if (!string.IsNullOrEmpty(node.Work.BaseFloorName))
				{
					entity.BaseFloorName = node.Work.BaseFloorName;
				}

				// Runs after the explicit BaseFloorName copy, so it can replace that value.
				SetBaseFloorName(entity, node);

				if (node.Work.LayerID != 0L)
				{
					entity.LayerID = node.Work.LayerID;
				}

				// IsSingle can only switch Single on. A false work flag keeps whatever the
				// attribute source set.
				if (node.Work.IsSingle)
				{
					entity.Single = true;
				}
			}
		}

		/// <summary>
		/// FacilityEntityの共通属性を設定
		/// </summary>
		/// <param name="entity">FacilityEntity</param>
		/// <param name="commonAttribute">FacilityCommonAttribute</param>
		private void SetCommonAttribute(FacilityEntity entity, FacilityCommonAttribute commonAttribute)
		{
			// Either argument being null makes this a no-op.
			if (entity == null || commonAttribute == null)
			{
				return;
			}

			// If AttributeCopyID resolves to an entity, every attribute comes from that entity,
			// and none of the values stored in commonAttribute are used.
			FacilityEntity facilityEntity = FindFacilityEntity(commonAttribute.AttributeCopyID);
			if (facilityEntity != null)
			{
				SetCommonAttribute(entity, facilityEntity);
				return;
			}

			entity.LayerID = commonAttribute.LayerID;
			entity.PenColor = commonAttribute.PenColor;
			// CGColor is reset to 0 rather than copied, unlike the entity-to-entity copy in
			// CreateSingleEntity.
			entity.CGColor = 0u;
			entity.PenPattern = commonAttribute.PenPattern;
			entity.PenWidth = commonAttribute.PenWidth;
			entity.Paint = commonAttribute.Paint;
			entity.ModuleID = commonAttribute.ModuleID;
			entity.EditingModule = commonAttribute.EditingModule;
			entity.Single = commonAttribute.Single;
			entity.InsulationThickness = commonAttribute.InsulationThickness;
			entity.BaseFloorName = commonAttribute.BaseFloorName;
			entity.FlowDisp = commonAttribute.FlowDisp;
			entity.AirVolume = commonAttribute.AirVolume;
			entity.FlowVolume = commonAttribute.FlowVolume;
			entity.UnfixedSize = commonAttribute.UnfixedSize;
			entity.T16 = commonAttribute.IsT16;
			// Only index 0 of flange type and display level is set from the base values.
			entity.set_FlangeType(0u, commonAttribute.BaseFlangeType);
			entity.set_DisplayLevel(0u, commonAttribute.BaseDisplayLevel);
			// Insulation flags are copied only to entities that define insulation. Viewport IDs
			// are added, so existing display viewports remain.
			if (entity.IsDefInsulationEnt())
			{
				entity.IsAutoInsulation = commonAttribute.IsAutoInsulation;
				entity.InsulationBasicNotDisp = commonAttribute.InsulationBasicNotDisp;
				uint[] insulationDisplayViewIDs = commonAttribute.InsulationDisplayViewIDs;
				if (insulationDisplayViewIDs != null)
				{
					uint[] array = insulationDisplayViewIDs;
					foreach (uint viewportID in array)
					{
						entity.InsulationDispViewportIDAdd(viewportID);
					}
				}
			}

			ContainerNode containerNode = entity.GetContainerNode();
			// IsShaft is set for non-route nodes and for vertical nodes. Horizontal route nodes
			// keep their current value.
			if (containerNode != null && (!containerNode.IsRoute() || containerNode.IsVerticalVector()))
			{
				entity.IsShaft = commonAttribute.IsShaft;
			}

			// Both-sides is applied only to a rack on a vertical route node, and the entity type
			// string and the ElRack cast must both match.
			if (containerNode != null && containerNode.IsRoute() && containerNode.IsVerticalVector() && entity.EntityType == "Facility.ElRack.Rack" && entity is ElRack elRack)
			{
				elRack.IsBothSides = commonAttribute.BothSidesFlag;
			}

			if (entity.EntityType == "Facility.ElRack.Busduct" && entity is ElRack elRack2)
			{
				elRack2.BusductSideCoverVector = commonAttribute.BusductSideCoverVector;
			}

			// The sign of PipeSectionMarkType picks the action: positive shows section marks,
			// negative hides them, and 0 leaves the pipe unchanged. Both non-zero cases first
			// clear the per-view mark settings.
			int pipeSectionMarkType = commonAttribute.PipeSectionMarkType;
			if (pipeSectionMarkType != 0 && entity is Pipe pipe)
			{
				if (pipeSectionMarkType > 0)
				{
					pipe.ClearPipeSectionMarkViews();
					pipe.ShowSectionMark = true;
				}
				else
				{
					pipe.ClearPipeSectionMarkViews();
					pipe.ShowSectionMark = false;
				}
			}

			if (entity.EnableCustomProperty)
			{
				CustomProperties customProperties = commonAttribute.CustomProperties;
				if (customProperties != null)
				{
					// Only properties that CustomPropertySettings registers for this entity type
					// are copied. Other keys in the attribute are ignored silently.
					foreach (CustomPropertiesKey key in customProperties.Keys)
					{
						string propertyName = key.PropertyName;
						string categoryName = key.CategoryName;
						if (base.CustomPropertySettings.ContainsEntityType(categoryName, propertyName, entity.EntityType))
						{
							string propertyName2 = key.PropertyName;
							string categoryName2 = key.CategoryName;
							entity.set_CustomProperty(categoryName2, propertyName2, commonAttribute.CustomProperties[key.CategoryName, key.PropertyName]);
						}
					}
				}
			}

			if (entity.EnableZoneProperty)
			{
				ZoneProperties zoneProperties = commonAttribute.ZoneProperties;
				if (zoneProperties != null)
				{
					entity.SetZoneProperties(zoneProperties);
				}
			}

			// TargetRooms is assigned as a whole, not merged, for entities that allow target
			// rooms.
			if (entity.IsEnableTargetRooms())
			{
				entity.TargetRooms = commonAttribute.TargetRooms;
			}
			if (entity.IsElRack() && entity is ElRackParts elRackParts)
			{
				elRackParts.RackCoverType = commonAttribute.RackCoverType;
			}

		}

		/// <summary>
		/// 単線表記（配管、ダクト）を作成する
		/// </summary>
		/// <param name="sourceEntity">設備エンティティ</param>
		/// <param name="node">ノードの情報</param>
		/// <returns>単線表記の線</returns>
		private SingleLine CreateSingleEntity(FacilityEntity sourceEntity, ContainerNode node, bool centerLineMode)
		{
			// A null node yields no line, so callers must handle a null result.
			if (node == null)
			{
				return null;
			}

			// The parts subset is looked up only when there is no source entity. It is later used
			// to refine the line type from the attribute path.
			PartsSubSet partsSubSet = null;
			if (sourceEntity != null)
			{
				// Electric entities get no single line, except electric pipes and electric cable
				// pipes.
				if (sourceEntity.IsElectric() && !sourceEntity.IsElPipe() && !sourceEntity.IsElCablePipe())
				{
					return null;
				}
			}
			else if (CommonAttribute != null)
			{
				partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
				if (partsSubSet != null && partsSubSet.IsElectric() && !partsSubSet.IsElPipe() && !partsSubSet.IsElCablePipe())
				{
					return null;
				}
			}

			// The line is created before its attributes are known. A null CommonAttribute on the
			// attribute path below still returns null.
			SingleLine singleLine = (SingleLine)CreateEntity(typeof(SingleLine));
			if (singleLine != null)
			{
				// In plan mode, mark hiding follows a stored panel parameter that defaults to
				// false. Otherwise marks are always shown.
				if (Application.PlanMode)
				{
					string key = "CmdPanel.Facility.PipingCreatePanel.PurposeMarkHide";
					singleLine.MarkHide = Application.Parameters.GetBoolean(key, false);
				}
				else
				{
					singleLine.MarkHide = false;
				}

				if (sourceEntity != null)
				{
					singleLine.LayerID = sourceEntity.LayerID;
					singleLine.PenColor = sourceEntity.PenColor;
					singleLine.CGColor = sourceEntity.CGColor;
					singleLine.PenPattern = sourceEntity.PenPattern;
					singleLine.PenWidth = sourceEntity.PenWidth;
					singleLine.BaseFloorName = sourceEntity.BaseFloorName;
					singleLine.FlowDisp = sourceEntity.FlowDisp;
					// The pipe name is the default. Ducts switch to the duct variant, while
					// electric pipe and cable pipe use fixed names whatever centerLineMode is.
					if (centerLineMode)
					{
						singleLine.EntityTypeName = "Facility.SingleLine.CenterLinePipe";
					}
					else
					{
						singleLine.EntityTypeName = "Facility.SingleLine.SinglePipe";
					}

					if (sourceEntity.IsDuct())
					{
						if (centerLineMode)
						{
							singleLine.EntityTypeName = "Facility.SingleLine.CenterLineDuct";
						}
						else
						{
							singleLine.EntityTypeName = "Facility.SingleLine.SingleDuct";
						}
					}
					else if (sourceEntity.IsElPipe())
					{
						singleLine.EntityTypeName = "Facility.SingleLine.SingleElPipe";
					}
					else if (sourceEntity.IsElCablePipe())
					{
						singleLine.EntityTypeName = "Facility.SingleLine.SingleElCablePipe";
					}

					singleLine.ModuleID = sourceEntity.ModuleID;
					singleLine.EditingModule = sourceEntity.EditingModule;
				}
				else
				{
					// Without a source entity, the line takes its attributes from the container's
					// CommonAttribute, and CGColor is reset to 0.
					FacilityCommonAttribute commonAttribute = CommonAttribute;
					if (commonAttribute == null)
					{
						return null;
					}

					singleLine.LayerID = commonAttribute.LayerID;
					singleLine.PenColor = CommonAttribute.PenColor;
					singleLine.CGColor = 0u;
					singleLine.PenPattern = CommonAttribute.PenPattern;
					singleLine.PenWidth = CommonAttribute.PenWidth;
					singleLine.BaseFloorName = CommonAttribute.BaseFloorName;
					singleLine.FlowDisp = CommonAttribute.FlowDisp;
					if (centerLineMode)
					{
						singleLine.EntityTypeName = "Facility.SingleLine.CenterLinePipe";
					}
					else
					{
						singleLine.EntityTypeName = "Facility.SingleLine.SinglePipe";
					}

					// The type is refined only when the subset was found and has at least one
					// pipe. Otherwise the line stays a pipe line even for a duct subset.
					if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
					{
						// 管種に応じて追加
						if (partsSubSet.IsDuct())
						{
							if (centerLineMode)
							{
								singleLine.EntityTypeName = "Facility.SingleLine.CenterLineDuct";
							}
							else
							{
								singleLine.EntityTypeName = "Facility.SingleLine.SingleDuct";
							}
						}
						else if (partsSubSet.IsElPipe())
						{
							singleLine.EntityTypeName = "Facility.SingleLine.SingleElPipe";
						}
						else if (partsSubSet.IsElCablePipe())
						{
							singleLine.EntityTypeName = "Facility.SingleLine.SingleElCablePipe";
						}
					}

					singleLine.ModuleID = CommonAttribute.ModuleID;
					singleLine.EditingModule = CommonAttribute.EditingModule;
				}

				// Direction, container ID and purpose always come from the node, whichever
				// attribute source was used.
				ValleLia.Math.Point vector = node.Movement.Vector;
				singleLine.Vector = vector;
				singleLine.CenterLineMode = centerLineMode;
				singleLine.ContainerID = base.ID;
				singleLine.PurposeID = node.PurposeID;
			}
			return singleLine;
		}

		/// <summary>
		/// 材質が異なるダクトのサイズを補正する
		/// </summary>
		/// <param name="node">ノードの情報</param>
		/// <param name="items">PartsItemのコレクション</param>
		/// <param name="isCanvas">キャンバスから呼び出されたかどうか</param>
		private void CorrectDuctSizeForDifferentMaterials(ContainerNode node, ChainedItems items, bool isCanvas)
		{
			// Each slot holds the PartsSubSetID of the last node on one side's route path. A slot
			// stays 0 when that side has no path or only one node.
			uint[] array = new uint[2] { 0u, 0u };
			List<ContainerNode>[] sideNodes = new List<ContainerNode>[2];
			for (int i = 0; i < 2; i++)
			{
				sideNodes[i] = node.GetNodesToRouteNode(i);
				if (sideNodes[i] != null && sideNodes[i].Count() > 1)
				{
					array[i] = sideNodes[i].Last().PartsSubSetID;
				}
			}

			// Sizes are adjusted only when the two sides end on different parts subsets.
			if (array[0] != array[1])
			{
				PartsSubSet partsSubSet = null;
				DbEntity facilityEntity = FindEntity(array[0]);
				if (facilityEntity != null)
				{
					partsSubSet = facilityEntity as PartsSubSet;
				}

				PartsSubSet partsSubSet2 = null;
				facilityEntity = FindEntity(array[1]);
				if (facilityEntity != null)
				{
					partsSubSet2 = facilityEntity as PartsSubSet;
				}

				if (partsSubSet != null && partsSubSet2 != null)
				{
					// Spiral duct on side 0 meets a duct on side 1 that is neither spiral nor
					// rectangular. The port of side 0's second node picks the direction: port 1
					// makes items[2] take items[1]'s size, otherwise items[1] takes items[2]'s.
					// Example: items[1] (200,150), items[2] (200,100), port 1 gives items[2]
					// (200,150).
					if (partsSubSet.IsSpiraDuct() && !partsSubSet2.IsSpiraDuct() && !partsSubSet2.IsRectDuct())
					{
						List<ContainerNode> list = sideNodes[0];
						if (list != null && list.Count() > 1)
						{
							if (node.GetPortNo(list[1]) == 1)
							{
								if (items[2].Size.Value1 == items[1].Size.Value1)
								{
									items[2].Size.Value2 = items[1].Size.Value2;
								}
								else if (!isCanvas)
								{
									items[2].Size.Value1 = items[1].Size.Value1;
									items[2].Size.Value2 = items[1].Size.Value2;
								}
							}
							else if (items[1].Size.Value1 == items[2].Size.Value1)
							{
								items[1].Size.Value2 = items[2].Size.Value2;
							}
							else if (!isCanvas)
							{
								items[1].Size.Value1 = items[2].Size.Value1;
								items[1].Size.Value2 = items[2].Size.Value2;
							}
						}
					}
					else if (!partsSubSet.IsSpiraDuct() && !partsSubSet.IsRectDuct() && partsSubSet2.IsSpiraDuct())
					{
						List<ContainerNode> side1Nodes = sideNodes[1];
						if (side1Nodes != null && side1Nodes.Count() > 1)
						{
							if (node.GetPortNo(side1Nodes[1]) == 1)
							{
								if (items[2].Size.Value1 == items[1].Size.Value1)
								{
									items[2].Size.Value2 = items[1].Size.Value2;
								}
								else if (!isCanvas)
								{
									items[2].Size.Value1 = items[1].Size.Value1;
									items[2].Size.Value2 = items[1].Size.Value2;
								}
							}
							else if (items[1].Size.Value1 == items[2].Size.Value1)
							{
								items[1].Size.Value2 = items[2].Size.Value2;
							}
							else if (!isCanvas)
							{
								items[1].Size.Value1 = items[2].Size.Value1;
								items[1].Size.Value2 = items[2].Size.Value2;
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// FabricateDataをつくらないようにする
		/// </summary>
		/// <param name="allNodes">コンテナノード</param>
		private void CreatePartsClearSpiralDuctFabricate(ContainerNodeCollection allNodes)
		{
			if (allNodes == null || allNodes.Count <= 0)
			{
				return;
			}

			// Main nodes whose fabrication data may need clearing are gathered here first, and
			// then checked in the second loop.
			ContainerNodeCollection containerNodeCollection = new ContainerNodeCollection();
			foreach (ContainerNode allNode in allNodes)
			{
				// Nodes that will not be remade, or that copy their work data, are skipped.
				if (!allNode.CreateRemakeFlag() ||
					((ContainerNode.WorkFlag)allNode.Flag).HasFlag(ContainerNode.WorkFlag.CopyWorkData))
				{
					continue;
				}

				// A route node contributes the main nodes on its branch side and its parent side.
				// A rejected branch-side node ends this route node's iteration, so its parent side
				// is then not examined.
				if (allNode.IsRoute())
				{
					if (allNode.GetMainNodeOfBranchSide() != null)
					{
						if (!allNode.GetMainNodeOfBranchSide().Movement.CanChangeParts())
						{
							continue;
						}

						if (!allNode.GetMainNodeOfBranchSide().IsMainNode())
						{
							continue;
						}

						if (((ContainerNode.WorkFlag)allNode.GetMainNodeOfBranchSide().Flag).HasFlag(ContainerNode.WorkFlag.CopyWorkData))
						{
							continue;
						}

						containerNodeCollection.Add(allNode.GetMainNodeOfBranchSide());
					}

					if (allNode.GetMainNodeOfParentSide() != null)
					{
						if (!allNode.GetMainNodeOfParentSide().Movement.CanChangeParts())
						{
							continue;
						}

						if (!allNode.GetMainNodeOfParentSide().IsMainNode())
						{
							continue;
						}

						if (((ContainerNode.WorkFlag)allNode.GetMainNodeOfParentSide().Flag).HasFlag(ContainerNode.WorkFlag.CopyWorkData))
						{
							continue;
						}

						containerNodeCollection.Add(allNode.GetMainNodeOfParentSide());
					}
				}
				else
				{
					if (!allNode.Movement.CanChangeParts())
					{
						continue;
					}

					if (!allNode.IsMainNode())
					{
						continue;
					}

					containerNodeCollection.Add(allNode);
				}
			}

			foreach (ContainerNode item in containerNodeCollection)
			{
				FacilityEntity facilityEntity = FindFacilityEntity(item);
				if (facilityEntity == null)
				{
					continue;
				}

				// Only spiral duct fabrication units are considered, and bends are excluded.
				if (!facilityEntity.YFablicateSpiralDuctUnit)
				{
					continue;
				}

				if (facilityEntity.IsPipeBend())
				{
					continue;
				}

				// Data is cleared only when no neighbouring non-flexible duct shares this entity's
				// systematic name, sub code and number. Example: if a neighbour straight duct
				// carries the same numbering, the loop breaks and nothing is cleared.
				bool allDiffer = true;
				List<FacilityEntity> list = new List<FacilityEntity>();
				for (int i = 0; i < item.NodeCount; i++)
				{
					FacilityEntity facilityEntity2 = FindFacilityEntity(item.GetRouteNode(i));
					// A route neighbour that has no entity yet is skipped.
					if (facilityEntity2 == null)
					{
						continue;
					}

					if (facilityEntity2.IsFlexibleDuct())
					{
						if (facilityEntity2.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.NoSet) == facilityEntity.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.NoSet) &&
							facilityEntity2.get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet) == facilityEntity.get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet))
						{
							// Flexible ducts with the same numbering are collected, so their
							// fabrication data is cleared together with this entity.
							list.Add(facilityEntity2);
						}
					}
					else
					{
						if (facilityEntity2.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.NoSet) != facilityEntity.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.NoSet) ||
							facilityEntity2.get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet) != facilityEntity.get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet))
						{
							continue;
						}

						allDiffer = false;
						break;
					}
				}
				if (allDiffer)
				{
					facilityEntity.ClearFabricate();
					for (int j = 0; j < list.Count; j++)
					{
						list[j].ClearFabricate();
					}
				}
			}
		}

		/// <summary>
		/// ジョイントの種類にパッキンを指定
		/// </summary>
		/// <param name="jointNode"></param>
		/// <param name="entity"></param>
		/// <param name="items"></param>
		/// <returns></returns>
		private bool CreateJoint_IsKeepGasket(ContainerNode jointNode, FacilityEntity entity, ChainedItems items)
		{
			// A joint node that cannot move on the route is never kept as a gasket.
			if (!jointNode.Movement.CanMoveOnRouteM())
			{
				return false;
			}

			ChainedItem chainedItem = items[1];
			ChainedItem chainedItem2 = items[2];
			if (chainedItem != null && chainedItem2 != null)
			{
				if (chainedItem.Size != null && chainedItem2.Size != null)
				{
					// Both items must be gasket-connected and share a size category, and they must
					// overlap both fully, by the document's size table, and partly.
					if (chainedItem.IsGasketConnectType() && chainedItem2.IsGasketConnectType() && chainedItem.Size.Category == chainedItem2.Size.Category &&
						chainedItem.IsLapOver_Full(chainedItem2, Size.GetSizeTable(base.DocumentSettings)) &&
						chainedItem.IsLapOver_Part(chainedItem2, 0.0))
					{
						if (entity != null)
						{
							// An existing entity is kept only if its exact runtime type is Gasket,
							// so subclasses do not qualify. With no entity, the joint qualifies.
							return typeof(Gasket) == entity.GetType();
						}

						return true;
					}
					return false;
				}
				return false;
			}
			return false;
		}
		/// <summary>
		/// ジョイントの種類にパッキンを指定
		/// </summary>
		/// <param name="jointNode"></param>
		/// <param name="entity"></param>
		/// <param name="items"></param>
		/// <returns></returns>
		private bool CreateJoint_IsKeepPacking(ContainerNode jointNode, FacilityEntity entity, ChainedItems items)
		{
			if (!jointNode.Movement.CanMoveOnRouteM())
			{
				return false;
			}

			ChainedItem chainedItem = items[1];
			ChainedItem chainedItem2 = items[2];
			if (chainedItem != null && chainedItem2 != null)
			{
				// A node marked for packing remake is never kept, even when the sizes qualify.
				if (jointNode.IsOnRemakePacking())
				{
					return false;
				}

				if (chainedItem.Size != null && chainedItem2.Size != null)
				{
					// These are the same overlap rules as for gaskets, but the items must be
					// flange-connected and the entity type checked is Packing.
					if (chainedItem.IsFlangeConnectType() && chainedItem2.IsFlangeConnectType() && chainedItem.Size.Category == chainedItem2.Size.Category &&
						chainedItem.IsLapOver_Full(chainedItem2, Size.GetSizeTable(base.DocumentSettings)))
					{
						if (chainedItem.IsLapOver_Part(chainedItem2, 0.0))
						{
							if (entity != null)
							{
								return typeof(Packing) == entity.GetType();
							}

							return true;
						}

						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}
		/// <summary>
		/// CreateJointの別置き/ﾌﾟﾛｷｼを残すかどうか
		/// </summary>
		/// <param name="jointNode"></param>
		/// <param name="items"></param>
		/// <returns></returns>
		private bool CreateJoint_IsKeepSeparateAndProxy(ContainerNode jointNode, PartsSubSet subset, ChainedItems items)
		{
			// result means the joint must not be kept, and the method returns its negation. A
			// joint that is neither separate nor proxy, or whose shape is not "S", is therefore
			// not kept.
			bool result = false;
			if (!jointNode.IsSeparate() && !jointNode.Movement.IsProxy())
			{
				result = true;
			}
			else if ("S" != jointNode.ShapeType)
			{
				result = true;
			}
			else if (items.Count == 2 && jointNode.get_Node(0) != null && jointNode.get_Node(0).IsRoute() &&
				jointNode.get_Node(1) != null && jointNode.get_Node(1).IsRoute())
			{
				ChainedItem chainedItem = items[1];
				ChainedItem chainedItem2 = items[2];
				if (chainedItem != null && chainedItem2 != null && chainedItem.Size != null && chainedItem2.Size != null)
				{
					if (!chainedItem.IsEqualsSize(chainedItem2, Size.GetSizeTable(base.DocumentSettings)))
					{
						// Differing sizes mean the joint is not kept. The exception is when both
						// sizes are refrigerant pipe categories and the current command is
						// SetParameterForRefrigerantSize.
						if (!chainedItem.Size.IsRefrigerantPipeCategory() ||
							!chainedItem2.Size.IsRefrigerantPipeCategory() ||
							!this.IsEqualCommandName("SetParameterForRefrigerantSize"))
						{
							result = true;
						}
					}
					else if (chainedItem.Size.IsPipeCategory() || (chainedItem.Size.IsPipeType() && chainedItem2.Size.IsPipeType()))
					{
						if (chainedItem.Size.Category != chainedItem2.Size.Category)
						{
							result = true;
						}
						else
						{
							ContainerNode containerNode = jointNode.GetRouteNode(0);
							ContainerNode containerNode2 = jointNode.GetRouteNode(1);
							if (containerNode != null && containerNode2 != null)
							{
								string str = this.GetRouteFolderFullID(containerNode, null, subset);
								string routeFolderFullID = this.GetRouteFolderFullID(containerNode2, null, subset);
								if (str != routeFolderFullID && !string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(routeFolderFullID))
								{
									result = true;
								}
							}
						}
					}
				}
			}
			return !result;
		}
		/// <summary>
		/// コンテナノードが持つ全ノードから、ベースにすべきエンティティを探し、
		/// </summary>
		/// <param name="allNodes">コンテナノードが持つ全ノード</param>
		private void ReplaceEditModuleBaseEntity(ContainerNodeCollection allNodes)
		{
			DbEntities dbEntities;
			Entity entity;
			// This collects every entity already handled, so that each module group is converted
			// once, however many nodes point into it.
			DbEntities dbEntities2 = new DbEntities();
			foreach (ContainerNode allNode in allNodes)
			{
				// Nodes with no entity, or whose entity is already in a handled group, are
				// skipped.
				if (allNode.IsNone() || allNode.ID == 0L || dbEntities2.Contains(allNode.ID))
				{
					continue;
				}

				FacilityEntity facilityEntity = FindFacilityEntity(allNode);
				if (facilityEntity == null || !facilityEntity.EditingModule)
				{
					continue;
				}

				// Entities whose module owner cannot be found, or whose owner's ModuleID equals
				// its own ID, are left unchanged.
				FacilityEntity facilityEntity2 = FindFacilityEntity(facilityEntity.ModuleID);
				if (facilityEntity2 == null || facilityEntity2.ModuleID == facilityEntity2.ID)
				{
					continue;
				}

				entity = null;
				ModuleData moduleData = facilityEntity2.GetModuleData();
				// The group is the entity's module members plus the entity itself.
				dbEntities = facilityEntity.GetModuleEntities();
				dbEntities.Add(facilityEntity);
				if (moduleData != null)
				{
					// The base is the first group member that is an Entity but not a SingleLine,
					// and it is searched only when the owner has module data.
					foreach (DbEntity item in dbEntities)
					{
						if (item.GetType() == typeof(SingleLine))
						{
							continue;
						}

						if (!(item is Entity entity2))
						{
							continue;
						}
						entity = entity2;
						break;
					}
				}

				if (entity != null)
				{
					entity.ConvertModule(moduleData, dbEntities, entity.EditingModule);
				}
				else
				{
					// When no base entity is found, every member's ModuleID is reset to 0, which
					// detaches the group from the module.
					foreach (DbEntity item2 in dbEntities)
					{
						item2.ModuleID = 0u;
					}
				}
				dbEntities2.Add(dbEntities);
			}
		}
	}
	#endregion
}
