/*
 * Chooses the part ID for the joint at a container node, then creates or replaces the joint's
 * facility entity and restores the node's placement and movement to match that part. The ID
 * lookups differ by case: a new joint, a remade joint with a turn, a remake with the same shape
 * type, or reuse of an existing connected entity. Most of them end in one of two searches on the
 * parts subset: FindByPath, keyed by the node's work path or by a part ID, or Find, keyed by the
 * node's shape type. Each search also reports an orientation flag, and that flag is passed
 * straight to ReversePartsAlignmentInfo so the node's alignment is flipped when needed. Later
 * helpers adjust the chosen ID (question parts, EL rack sheet, pipe bends), resolve the PartsItem
 * and its DLL, class and entity names, and create the entity. The node is shared state: its
 * Movement, WorkPath, flags and IDs are changed along the way, so a later step sees what an
 * earlier step set.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// ノードの形状タイプから部品IDを取得する
		/// </summary>
		/// <param name="node">登録対象のノード</param>
		/// <param name="subset">使用する部品部品群パーツ</param>
		/// <param name="items">接続項目</param>
		/// <returns>部品IDを返す</returns>
		private PartsID CreateJoint_GetPartsIDFromSubsetToShapeType(ContainerNode node, PartsSubSet subset, ChainedItems items)
		{
			// Returns null when any input is null. Otherwise a non-empty work path on the node
			// takes priority, and the shape-type search runs only when that path is empty.
			PartsID result = null;
			if ((node == null) || (subset == null) || (items == null)) return result;

			// ＥＬラックの場合は経路を設定する
			if (subset.IsElRack())
			{
				// This runs before GetWorkPath is read, so the EL type-change path it sets is the
				// one used as the search key below.
				SetElTypeChangePath(node);
			}

			result = new PartsID(node.GetWorkPath());
			if ((result != null) && (!result.IsEmpty()))
			{
				bool flagPotision = false;
				// The search sets flagPotision, and the same value goes to
				// ReversePartsAlignmentInfo so the alignment matches the orientation in which the
				// part was found.
				result = subset.FindByPath(result, items, GetFindPortNo(node), IsDoubleChangeCommand(), ref flagPotision);
				ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision);		// ジョイントの配置情報を反転させる
			}
			else
			{
				bool flagPotision = false;
				result = subset.Find(node.ShapeType, items, GetFindPortNo(node), IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref flagPotision);
				ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision);		// ジョイントの配置情報を反転させる
			}
			return result;
		}


		/// <summary>
		/// 部品IDの取得
		/// </summary>
		/// <param name="node">登録対象のノード</param>
		/// <param name="entity">接続先のエンティティ</param>
		/// <param name="subset">使用する部品部品群パーツ</param>
		/// <param name="items">接続項目</param>
		/// <returns>部品IDを返す</returns>
		private PartsID CreateJoint_GetPartsIDToRemakeTurnEntity(ContainerNode node, FacilityEntity entity, PartsSubSet subset, ChainedItems items)
		{
			// Gets the part for a joint whose connected entity already exists and may be turned.
			// Chip entities go straight to the plain shape-type lookup. Other entities are handled
			// as an attribute remake (search again, then align hopper and S-pipe names) or as a
			// shape remake (path, joint-setting or entity-ID search). Straight duct joints can
			// afterwards be switched to "S(S)".
			PartsID result = null;
			if ((node == null) || (entity == null) || (subset == null) || (items == null)) return result;

			if (entity.IsChip())
			{
				result = CreateJoint_GetPartsIDFromSubsetToShapeType(node, subset, items);
				return result;
			}

			// V形状の場合はTに変更する
			if (node.ShapeType == "V")
			{
				// V is rewritten to T on the movement before any search, so every later lookup in
				// this method uses the shape type "T".
				node.Movement.Set("T");
			}

			// 属性変更の場合は、ジョイントの部品を取り直す
			if (node.IsOnRemakeAttribute())
			{
                // After the shape-type search, the "ホッパー" and "Ｓ管" names in the result are swapped
                // to follow the existing entity. For example, if the entity's FullID contains "Ｓ管"
                // and the found FullID contains "ホッパー", the result becomes the same ID with "Ｓ管".
                result = CreateJoint_GetPartsIDFromSubsetToShapeType(node, subset, items);
                if ((result != null) && (!result.IsEmpty()))
				{
					if ((entity.PartsID.FullID.Contains("Ｓ管")))
					{
						if ((result.FullID.Contains("ホッパー")))
						{
							// string.Replace returns a new string, so a new part ID is built from
							// the replaced FullID and stored in result.
							result = new PartsID(result.FullID.Replace("ホッパー", "Ｓ管"));
						}
					}
					if ((entity.PartsID.FullID.Contains("ホッパー")))
					{
						if ((result.FullID.Contains("Ｓ管")))
						{
							// As above, the replaced string is stored through a new part ID.
							result = new PartsID(result.FullID.Replace("Ｓ管", "ホッパー"));
						}
					}
				}
			}
			else
			{
				// Marks the node with RemakeShape through FlagOr before the lookup, so later steps
				// can tell this joint was rebuilt for a shape change.
				node.FlagOr = ContainerNode.WorkFlag.RemakeShape;

				// ＥＬラックの場合は経路を設定する
				if (subset.IsElRack())
				{
					SetElTypeChangePath(node);
				}

				result = new PartsID(node.GetWorkPath());
				if ((result != null) && (!result.IsEmpty()))
				{
					bool flagPotision = false;
					result = subset.FindByPath(result, items, GetFindPortNo(node), IsDoubleChangeCommand(), ref flagPotision);
					ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision);		// ジョイントの配置情報を反転させる
				}
				else
				{
					bool flagPotision = false;
					// 自由継手の場合、またはジョイント設定に含まれる場合は形状タイプで検索する
					if ((!(node.Movement.IsFlexible())) || (entity.IsFreeJoint()))
					{
						// The shape-type search runs at most once. flagPotision becomes true on
						// the first joint setting that matches the entity, or on the first pass
						// for a free joint, and the next pass then breaks. Here flagPotision only
						// means "found"; the orientation flag is flagPotisionTemp.
						for (int index = 0; index < subset.Joints.Count; index++)
						{
							if (flagPotision) break;
							if (entity.IsFreeJoint() || subset.Joints[index].IsJointSetting(entity.PartsShapeType, entity.PartsID.FolderFullID))
							{
								flagPotision = true;
								bool flagPotisionTemp = false;
								result = subset.Find(node.ShapeType, items, this.GetFindPortNo(node), IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref flagPotisionTemp);
								this.ReversePartsAlignmentInfo(node, items, this.GetFindPortNo(node), flagPotisionTemp);		// ジョイントの配置情報を反転させる
							}
						}
					}

					// 見つからない場合は接続先エンティティの部品IDを基に検索する
					if (!flagPotision)
					{
						// Reached when no joint setting matched, or when the movement is flexible
						// and the entity is not a free joint. The search is then seeded with the
						// connected entity's own part ID.
						bool flagPotision1 = false;
						result = subset.Find(entity.PartsID, node.ShapeType, items, GetFindPortNo(node), IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref flagPotision1);
						ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision1);		// ジョイントの配置情報を反転させる
					}
				}
			}

			// ダクトの場合は自動分割の設定に従う
			if (entity.IsDuct())
			{
				// 接続口は直線で有ること
				if ((node.ShapeType == "S") && (items.IsAllSameSize(Size.GetSizeTable(DocumentSettings))) && items.IsAllSameVector())
				{
					// Route nodes 0 and 1 are the nodes on the two sides of this joint. The
					// straight joint is replaced only when both sides use the same parts subset
					// and the AutomaticDivisionDuct setting is on; that setting defaults to false
					// when absent.
					ContainerNode node2 = node.GetRouteNode(0);
					ContainerNode node1 = node.GetRouteNode(1);

					// 両側のノードが同じ部品群であれば、置換を受け付ける
					if ((node2 != null) && (node1 != null) && (node2.PartsSubSetID == node1.PartsSubSetID) &&
						(this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", false)))
					{
						node.Movement.Set("S(S)");
						RemoveNotch(node);

						// After the switch to "S(S)", the earlier result is kept unless it is a
						// question display part or the subset has no joint setting for that folder
						// under the new shape type. In either of those cases the part is looked up
						// again by shape type.
						if(result.IsQuestionDispPartsID() || !subset.IsJointsSetting(node.ShapeType, result.FolderFullID))
						{
							bool flagPotision = false;
							result = subset.Find(node.ShapeType, items, GetFindPortNo(node), IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref flagPotision);
							ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision);		// ジョイントの配置情報を反転させる
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// 部品IDの取得.同一形状で端数対応の寸法変更等ジョイント再構成
		/// </summary>
		/// <param name="node">登録対象のノード</param>
		/// <param name="entity">接続先のエンティティ</param>
		/// <param name="subset">使用する部品部品群パーツ</param>
		/// <param name="items">接続項目</param>
		/// <returns>部品IDを返す</returns>
		private PartsID CreateJoint_GetPartsIDToRemakeTurnEntity_SameShapeType(ContainerNode node, FacilityEntity entity, PartsSubSet subset, ChainedItems items)
		{
			// partsID starts as the connected entity's part ID. It is the key for the final
			// FindByPath when no earlier branch returns. The EL rack branch may change its
			// FolderID before that search.
			PartsID result = null;
			if ((node == null) || (entity == null) || (subset == null) || (items == null)) return result;
			PartsID partsID = entity.PartsID;
			if ((node.IsOnRemakeSize()) ||
				(node.IsOnRemakeUnconditional()) ||
				(node.IsOnRemakeAttribute()))
			{
				// 端数対応の寸法変更等ジョイント再構成
				if ((node == node.GetMainNode()) &&
					(!(entity.IsFlange())) &&
					(!(entity.IsAirVolumeMeasurementPort())) &&
					(!(entity.IsGrowJoint())) &&
					(!(entity.IsBlindFlange())) &&
					(!CreateJoint_IsKeepGasket(node, entity, items)) &&
					(!(CreateJoint_IsKeepPacking(node, entity, items))))
				{
					if (entity.IsChip())
					{
						if (!(node.Movement.IsProxy()))
						{
							result = CreateJoint_GetPartsIDFromSubsetToShapeType(node, subset, items);
							return result;
						}
					}
					else if (!(node.Movement.IsProxy()))
					{
						// 属性変更時
						if (node.IsOnRemakeAttribute())
						{
							//ポリヘッダー部品の場合は経路から検索する
							if(!(entity.IsPolyHeaderParts()))
							{
								// 属性変更の場合には寸法が同じでもジョイントの部品を取り直す
								result = CreateJoint_GetPartsIDFromSubsetToShapeType(node, subset, items);
								if ((result != null) && (!(result.IsEmpty())))
								{
									// When an attribute remake turns an S-curve entity into a
									// hopper folder, or a hopper entity into an S-curve folder,
									// the entity's own folder of its current kind is used instead
									// of the found ID.
									PartsFolder folder = GetPartsFolder(result.SheetID, result.FolderID);
									PartsID chipID = null;
									if (entity.IsScurve() && FacilityEntity.IsHopper(folder.EntityTypeName))
									{
										chipID = FacilityEntity.GetDuctScurveFolderPartsID(entity.GetPartsFolders(true));
									}
									if (entity.IsHopper() && FacilityEntity.IsScurve(folder.EntityTypeName))
									{
										chipID = FacilityEntity.GetDuctHopperFolderPartsID(entity.GetPartsFolders(true));
									}
									if (chipID != null)
									{
										result = chipID;
									}
								}
								return result;
							}
						}
						// サイズの入力作図の場合
						else if (node.IsOnRemakeSize())
						{
							// 動的ブロックでない場合
							if (!(node.Movement.IsFlexible()))
							{
								// バーリングの場合は接続先の部品IDから取得する
								if (!(entity is Burring))
								{
									// sameParts stays true for free joints and question parts, so
									// they take the shape-type lookup without the trial check.
									bool sameParts = true;
									// 水栓、予備の場合は流用しない
									if (!(entity.IsFreeJoint()) && !(entity.IsQuestionParts()))
									{
										// The trial search runs on a clone of the entity's own
										// chained items. The shape-type lookup is then used only
										// if that trial lands in the same folder as the entity's
										// current part, that is, if the size change leaves the
										// part type unchanged.
										ChainedItems tmpItems = entity.ChainedItems.Clone();

										bool flagPotision = false;
										PartsID tmpID = subset.Find(node.ShapeType, tmpItems, GetFindPortNo(node), IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref flagPotision);
										// 同じ部品の場合のみ形状タイプから取得する
										sameParts = (tmpID != null) && (!(tmpID.IsEmpty())) && (entity.PartsID.FolderFullID == tmpID.FolderFullID);
									}
									if (sameParts)
									{
										result = CreateJoint_GetPartsIDFromSubsetToShapeType(node, subset, items);
										return result;
									}
								}
							}
							else
							{
								// ＥＬラック部品の場合には部品フォルダを置き換える
								if (partsID.IsElRackJointClampSType() || partsID.IsElRackJointNoDrawSType())
								{
									// items is indexed from 1 here. With exactly two collinear
									// items of equal size, a clamp S-type folder becomes the
									// no-draw fitting folder. Otherwise a no-draw S-type folder
									// becomes the clamp folder. Only the folder ID of partsID is
									// replaced.
									if (items.Count == 2 && items[1] != null && items[2] != null)
									{
										Point leftPoint = items[2].Point;
										if (items[1].IsOnLine(leftPoint) && items[1].IsEqualsSize(items[2], Size.GetSizeTable(DocumentSettings)))
										{
											if (partsID.IsElRackJointClampSType())
											{
												PartsID elClamp = PartsID.GetElRackFittingNoDrawFolderPartsID();
												partsID.FolderID = elClamp.FolderID;
											}
										}
										else
										{
											if (partsID.IsElRackJointNoDrawSType())
											{
												PartsID elNoDraw = PartsID.GetElRackFittingClampFolderPartsID();
												partsID.FolderID = elNoDraw.FolderID;
											}
										}
									}
								}
							}

							// A non-empty result from the entity-based search returns at once. An
							// empty one falls through to the path search below.
							result = CreateJoint_GetPartsIDFromSubsetToEntityPartsID(entity, node, subset, items);
							if ((result != null) && (!(result.IsEmpty())))
							{
								return result;
							}
						}
					}
				}
			}

			bool flagPositionByTrack = false;
			// Fallback for every case that did not return: search by the entity's part ID as a
			// path.
			result = subset.FindByPath(partsID, items, this.GetFindPortNo(node), IsDoubleChangeCommand(), ref flagPositionByTrack);
			// FindByPathで見つけられない場合は属性で検索を行う
			if ((node.IsMainNode()) && (result.IsEmptyItemID()))
			{
				bool flagPotision = false;
				PartsID findId = subset.Find(node.ShapeType, items, GetFindPortNo(node), IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref flagPotision);
				if ((findId != null) && (!(findId.IsQuestionDispPartsID())))
				{
					flagPositionByTrack = flagPotision;
					result = findId;
				}
			}
			ReversePartsAlignmentInfo(node, items, this.GetFindPortNo(node), flagPositionByTrack);		// ジョイントの配置情報を反転させる

			return result;
		}

		/// <summary>
		/// 部品IDの取得
		/// </summary>
		/// <param name="node">登録対象のノード</param>
		/// <param name="entity">接続先のエンティティ</param>
		/// <param name="subset">使用する部品部品群パーツ</param>
		/// <param name="items">接続項目</param>
		/// <returns>部品IDを返す</returns>
		private PartsID CreateJoint_GetPartsIDToRemakeEntity(ContainerNode node, FacilityEntity entity, PartsSubSet subset, ChainedItems items)
		{
			// The entity's own part ID is cloned and reused only when the entity has no "接続口①"
			// value, has an item ID, is neither DuctParts nor RectJoint, and the node's movement
			// cannot turn. If the node's shape type does not start with the entity's shape type,
			// the part is searched by shape type instead. Otherwise the entity's ID is used as a
			// path.
			PartsID result = null;
			if ((node == null) || (entity == null) || (subset == null) || (items == null)) return result;

			// entityの部品IDを優先的に採用する
			if ((string.IsNullOrEmpty(entity.GetPropertyValue("接続口①"))) &&
				(!(string.IsNullOrEmpty(entity.PartsItemID))) &&
				(!(entity is DuctParts)) &&
				(!(entity is RectJoint)) &&
				(!(node.Movement.CanTurn())))
			{
				result = entity.PartsID.Clone();
			}
			//呼び配管と継手配管で方向が異なる形状タイプだった場合、subsetから探す
			else if (!(node.ShapeType.StartsWith(entity.PartsShapeType)))
			{
				bool flagPotision1 = false;
				result = subset.Find(node.ShapeType, items, GetFindPortNo(node), IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref flagPotision1);
				ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision1);		// ジョイントの配置情報を反転させる
			}
			else
			{
				// 流用作図
				bool flagPotision = false;
				result = subset.FindByPath(entity.PartsID, items, GetFindPortNo(node), IsDoubleChangeCommand(), ref flagPotision);
				//方向が逆さまのもの対応
				if (entity.PartsShapeType == "S" &&
					node.ShapeType == "S(H)"&&
					result != null &&
					result.FolderFullID == entity.PartsFolderFullID &&
					entity.Vector.IsParallel(node.Movement.Vector))
				{
					PartsAlignmentInfo pA = node.Movement.PartsAlignmentInfo;
					if (pA.Vector.IsNear(entity.Vector))
					{
						pA.Normal = entity.Normal;
					}
					else
					{
						pA.Normal = -entity.Normal;
					}
					node.Movement.Set(pA);
				}

				ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision);		// ジョイントの配置情報を反転させる

				// A missing or question-display result is replaced only for turnable movements,
				// and only when the entity-based search gives a non-empty ID.
				if ((result == null) || (result.IsQuestionDispPartsID()))
				{
					if(node.Movement.CanTurn())
					{
						PartsID tempID = CreateJoint_GetPartsIDFromSubsetToEntityPartsID(entity, node, subset, items);
						if((tempID != null) && (!(tempID.IsEmpty())))
						{
							result = tempID;
						}
					}
				}
			}
			
			// GC.KeepAlive(this) only keeps this container reachable up to this point; it does not
			// change the returned value.
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 部品IDの取得
		/// </summary>
		/// <param name="node">登録対象のノード</param>
		/// <param name="subset">使用する部品部品群パーツ</param>
		/// <param name="items">接続項目</param>
		/// <returns>部品IDを返す</returns>
		private PartsID CreateJoint_GetPartsIDToNewEntity(ContainerNode node, PartsSubSet subset, ChainedItems items)
		{
			// Returns null, meaning no new joint part, when a gasket, a separate proxy joint or a
			// packing is to be kept as it is.
			PartsID result = null;
			if ((node == null) || (subset == null) || (items == null)) return result;

			if (CreateJoint_IsKeepGasket(node, null, items)) return result;

			if (CreateJoint_IsKeepSeparateAndProxy(node, subset, items)) return result;

			// パッキングの場合は検索しない。
			if (CreateJoint_IsKeepPacking(node, null, items)) return result;

			string path = null;
			// 異素材でない場合は変換継手の部品パスを取得する
			if (!DifferentMaterial.IsDifferentMaterial(items))
			{
				short index = 0;
				short portIndex = 0;
				//パッキングの項目を求める
				if (DifferentMaterial.GetPackingItem(node.ShapeType, items, ref index, ref portIndex))
				{
					ContainerNode newNode = node.GetNodeOfPortNoSide(portIndex);
					if (newNode != null)
					{
						string flangeShapeType = "";
						List<ContainerNode> nodeList = newNode.GetNodesToRouteNodeOfOtherNodeSide(node);
						// The flange-side shape type comes from the last node on the route toward
						// the other side, and only when that route holds more than one node.
						// Otherwise it stays an empty string.
						if (nodeList != null && nodeList.Count > 1)
						{
							ContainerNode flangeNode = nodeList[nodeList.Count - 1];
							flangeShapeType = GetRouteFolderFullID(flangeNode);
						}

						Size size = items[index].Size;
						//変換継手を探す
						PartsSubSetPipeJoiningMethod joint = subset.GetConversionJoint(items[index], size, flangeShapeType);

						path = DifferentMaterial.GetConversionJointPath(index, joint);
					}
				}
				else
				{
					path = DifferentMaterial.Find(node.ShapeType, items, DocumentSettings);
				}
				
			}
			if (!string.IsNullOrEmpty(path))
			{
				// A found path is stored on the node, and a non-empty work path switches the
				// movement to "Proxy" before the lookup.
				node.SetWorkPath(path);
				result = new PartsID(node.GetWorkPath());
				if (node.WorkPath.Count > 0)
				{
					ReplaceMovement(node, "Proxy");
				}

				if ((result != null) && (!(result.IsEmpty())))
				{
					bool flagPotision = false;
					result = subset.FindByPath(result, items, GetFindPortNo(node), IsDoubleChangeCommand(), ref flagPotision);
					ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision);		// ジョイントの配置情報を反転させる
				}
				else if (node.WorkPath.Count > 0)
				{
					// 部品が見つからない場合は、経路から代替えの部品を探す
					List<string> pathList = node.GetWorkPathList();
					// When the path itself gives an empty ID, each entry of the work path list is
					// tried through GetNotchShapePath. The first entry that yields a non-empty
					// part ID wins.
					for (int index = 0; index < pathList.Count; index++)
					{
						PartsID tempNotchID = null;
						PartsID tempPartsID = null;
						double diameter = 0.0;
						GetNotchShapePath(new PartsID(pathList[index]), node.PurposeID, ref tempNotchID, ref tempPartsID, ref diameter);
						if ((tempPartsID != null) && (!(tempPartsID.IsEmpty())))
						{
							result = tempPartsID;
							break;
						}
					}
				}
			}
			else
			{
				// V形状の場合はTに変更する
				if (node.ShapeType == "V")
				{
					node.Movement.Set("T");
				}

				if (subset.IsElRack())
				{
					SetElTypeChangePath(node);
				}

				result = new PartsID(node.GetWorkPath());
				if ((result != null) && (!(result.IsEmpty())))
				{
					bool flagPotision = false;
					result = subset.FindByPath(result, items, GetFindPortNo(node), IsDoubleChangeCommand(), ref flagPotision);
					ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision);		// ジョイントの配置情報を反転させる
				}
				else
				{
					bool flagPotision = false;
					result = subset.Find(node.ShapeType, items, GetFindPortNo(node), IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref flagPotision);
					ReversePartsAlignmentInfo(node, items, GetFindPortNo(node), flagPotision);		// ジョイントの配置情報を反転させる
				}
			}

			return result;
		}

		/// <summary>
		/// 部品IDの再調整
		/// </summary>
		/// <param name="partsID">部品ID</param>
		/// <param name="node">ノード</param>
		/// <param name="items">項目</param>
		private void CreateJoint_RevisePartsIDForQuestionParts(ref PartsID partsID, ContainerNode node, ChainedItems items)
		{
			// Only question part IDs are changed, and null here means "no joint". Two cases clear
			// the ID: a separate straight refrigerant joint whose items all have the same size,
			// and an end node (one connection in total) that is being remade for an attribute
			// change.
			if ((partsID != null) && (partsID.IsQuestionPartsID()) && (node != null))
			{
				// Ｓ形状で、冷媒配管で、同じ呼であれば寸法のジョイントは出来ない。
				if (node.IsSeparate())
				{
					if ((node.ShapeType == "S") && (items != null) && (items.IsAllSameSize(Size.GetSizeTable(DocumentSettings))) && (items.IsRefrigerantPipeType()))
					{
						partsID = null;
					}
				}

				if ((node.ParentNodeCount + node.BranchNodeCount == 1) && (node.IsOnRemakeAttribute()))
				{
					// 予備の場合は、該当のジョイントが無いことを表す
					partsID = null;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 配管ジョイントエンティティをジャンクションエンティティに変更する
		/// </summary>
		/// <param name="node">ノード</param>
		private void CreateJoint_ReviseEntityToJunction(ContainerNode node)
		{
			// A node with no found entity is left as it is. Cells rework their chained item list.
			// Poly headers get a size change only for a size-only remake, while their rotation is
			// passed to the node in every case.
			FacilityEntity entity = FindFacilityEntity(node);
			//セルの場合リストを加工する
			if (entity != null)
			{
				if (entity.IsPipe_Cell())
				{
					SetCellChainedItemNode(node, entity);
				}

				if (entity.IsPolyHeader())
				{
					if (node.IsOnRemakeSize() && !(node.IsOnRemakeAttribute()))
					{
						SizeChangPolyHeader(node, entity);
					}

					//ポリヘッダー回転情報をContainerNodeに渡す
					RotatePolyHeader(node, entity);
				}
			}
		}

		/// <summary>
		///  PartsItemと名前を取得する
		/// </summary>
		/// <param name="partsID">部品ID</param>
		/// <param name="parts">部品データ</param>
		/// <param name="projectName">プロジェクト名</param>
		/// <param name="className">クラス名</param>
		/// <param name="entityName">エンティティ名</param>
		private void CreateJoint_GetPartsItemAndNames(PartsID partsID, ref PartsItem parts, ref string projectName, ref string className, ref string entityName)
		{
			// parts is cleared first, but the name outputs are written only when a folder and a
			// part are found. If ItemID is not in the folder, the folder's first item ID is used.
			// A part without a parent folder is dropped back to null and the names are left
			// unchanged.
			parts = null;

			if (partsID == null) return;

			PartsFolder partsFolder = GetPartsFolder(partsID.SheetID, partsID.FolderID);
			if (partsFolder != null)
			{
				parts = partsFolder.GetPartsItem(partsID.ItemID);
				if (parts == null)
				{
					parts = partsFolder.GetPartsItem(partsFolder.ItemIDs[0]);
				}
			}

			if (parts != null)
			{
				PartsFolder folder = parts.ParentFolder;
				if (folder != null)
				{
					projectName = folder.DllName;
					className = parts.ParentFolder.ClassName;
					entityName = parts.ParentFolder.EntityName;
				}
				else parts = null;
			}
		}

		/// <summary>
		/// ELラックの部品IDを調整
		/// </summary>
		/// <param name="subset">部品群</param>
		/// <param name="partsID">部品ID</param>
		/// <returns>部品IDを調整したかどうか</returns>
		private Boolean CreateJoint_RevisePartsIDForELRack(PartsSubSet subset, ref PartsID partsID)
		{
			// Applies only to EL rack subsets and EL rack joint sheets. The sheet ID of the
			// subset's first joint folder is copied into partsID. The method returns true only if
			// that changed the sheet, and false when the sheets already match or the folder ID is
			// empty.
			if ((subset != null) && (subset.IsElRack()) && (partsID != null) && (partsID.IsElRackJointPartsSheet()))
			{
				// 調整実施
				PartsID elPartsID = new PartsID(subset.GetJointFolderFullID(0));
				if (elPartsID == null || elPartsID.IsEmpty()) return false;

				if (partsID.SheetID == elPartsID.SheetID) return false;
				partsID.SheetID = elPartsID.SheetID;

				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 配管個別情報を含む部品のジョイント作成時の部品IDを調整
		/// </summary>
		/// <param name="projectName">プロジェクト名</param>
		/// <param name="className">クラス名</param>
		/// <param name="entityName">エンティティ名</param>
		/// <param name="node">ノード</param>
		/// <param name="subset">部品群</param>
		/// <param name="partsID">調整時の部品ID</param>
		/// <returns>部品IDを調整したかどうか</returns>
		private Boolean CreateJoint_RevisePartsIDForPipeBend(string projectName, string className, string entityName, ContainerNode node, PartsSubSet subset, ref PartsID partsID)
		{
			Boolean revised = false;
			// 配管個別情報を含む部品か？
			if (FacilityEntity.IsPipeBend(projectName + "." + className + "." + entityName) && node != null)
			{
				if (node.ParentNodeCount + node.BranchNodeCount != 2)
				{
					partsID = null;//該当無
					revised = true;
				}
				else if (subset != null && !subset.IsDuct() && !(IsSamePipeMaterial(node, subset, true)))//該当無
				{
					partsID = PartsID.GetQuestionPartsID(subset.GetJointLanguage());
					revised = true;
				}
			}

			GC.KeepAlive(this);
			return revised;
		}

		/// <summary>
		/// エンティティを削除
		/// </summary>
		/// <param name="node">ノード</param>
		/// <param name="targetEntity">エンティティ</param>
		private void CreateJoint_DeleteEntity(ContainerNode node, ref FacilityEntity targetEntity)
		{
			// Deleting clears the caller's reference and resets the node's entity ID and movement
			// to "Node". For an end node (one connection), SetOrignPoint is also called.
			FacilityEntity tempEntity = targetEntity;
			if (tempEntity != null)
			{
				tempEntity.Delete();
				targetEntity = null;
				if (null != node)
				{
					node.ID = 0;		// エンティティIDをリセットする。
					ReplaceMovement(node, "Node");		// ジョイントが削除されたので、動作をリセットする。
					if (node.ParentNodeCount + node.BranchNodeCount == 1)
					{
						SetOrignPoint(node);
					}
				}
			}
		}

		/// <summary>
		/// ソケットの許容角度の担保
		/// </summary>
		/// <param name="parts">部品</param>
		/// <param name="node">ノード</param>
		/// <param name="items">項目</param>
		/// <param name="handleVector">ハンドルベクトル</param>
		private void CreateJoint_RecoverPartsAlignmentTolimitAngleSocket(PartsItem parts, ContainerNode node, ChainedItems items, Point handleVector)
		{
			// Applies to L or S nodes whose part has "ソケットの許容角度". The normal is the negated unit
			// of the average of -v1 and v2. For example, v1=(1,0,0) and v2=(0,1,0) give the
			// average (-0.5,0.5,0) and the normal (0.707,-0.707,0). The placement is anchored at
			// item 1's point.
			if ((parts != null) && (node != null) && (items != null) && (items[1] != null) && (items[2] != null) && (!(handleVector.IsEmpty())))
			{
				// ソケット許容角度を持つ継手用
				if (node.IsShapeL() || node.IsShapeS())
				{
					if (parts.ContainsProperty("ソケットの許容角度"))
					{
						Point vector1 = -items[1].Vector;
						Point vector2 = items[2].Vector;
						Point vector = (vector1 + vector2) * 0.5;
						Point normal = -vector.UnitVector();
						PartsAlignmentInfo stPartsAlignmentInfo = Movement.GetPartsAlignmentInfo(items[1].Point/*動作点*/, normal, handleVector);
						node.Movement.Set(stPartsAlignmentInfo);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ELに合わせた配置情報をセット
		/// </summary>
		/// <param name="parts">部品</param>
		/// <param name="node">ノード</param>
		/// <param name="items">リスト</param>
		/// <param name="entity">ファシリティエンティティ</param>
		private void CreateJoint_RecoverPartsAlignmentToEl(PartsItem parts, ContainerNode node, ChainedItems items, FacilityEntity entity)
		{

			if ((parts != null) && (node != null) && (items != null))
			{
				// Only parts with an "上方向" value are adjusted.
				string upDirection = parts.GetPropertyValue("上方向");
				if (!string.IsNullOrEmpty(upDirection))
				{
					ChainedItem temp_ChainedItem = items[items.FindVector(node.Movement.PartsAlignmentInfo.YVector)];

					// For a branch node whose ports include the item lying along the placement's Y
					// vector, the alignment is reversed whenever the ReverseFlag and the sign of
					// the normal's Z component disagree. A non-reversed node with a downward
					// normal is flipped, and so is a reversed node with an upward normal.
					if ((node.ParentNodeCount + node.BranchNodeCount > 1) && (temp_ChainedItem != null) && (node.PortNo.Contains(temp_ChainedItem.No)))
					{
						//分岐の場合、法線の向きに合わせて配置情報を反転する
						if (!node.Movement.ReverseFlag && ((new Point(0.0, 0.0, 1)).ComponentsOfVector(node.Movement.PartsAlignmentInfo.Normal) < 0))
						{
							ReversePartsAlignmentInfo(node, items, 1, true);
						}
						if (node.Movement.ReverseFlag && ((new Point(0.0, 0.0, 1)).ComponentsOfVector(node.Movement.PartsAlignmentInfo.Normal) > 0))
						{
							ReversePartsAlignmentInfo(node, items, 1, true);
						}
					}
					else
					{
						if (entity != null)
						{
							// When the node has no work items and the entity's shape type starts
							// with the same letter as the node's and has its own "上方向" value,
							// upDirection is cleared so the current placement is kept.
							if ((node.WorkChainedItems == null) || (node.WorkChainedItems.Count == 0))
							{
								string direction = entity.PartsShapeType;
								if ((!(string.IsNullOrEmpty(direction)))
									&& (!(string.IsNullOrEmpty(node.ShapeType))) && (direction.StartsWith(node.ShapeType.Substring(0, 1)))
									&& (entity.TryGetPropertyValue("上方向", ref direction)))
								{
									upDirection = "";
								}
							}
						}

						if (!string.IsNullOrEmpty(upDirection))
						{
							PartsAlignmentInfo info = node.Movement.PartsAlignmentInfo;
							// For a non-vertical placement whose Y vector is horizontal (its Z
							// near zero), a normal with a negative Z component is negated, so the
							// normal never points downward.
							if (!info.Vector.IsParallel(new Point(0, 0, 1)))
							{
								if (Calc.IsNearZero(info.YVector.Z) && -(new Point(0, 0, 1)).ComponentsOfVector(info.Normal) > 0)
								{
									info.Normal = -info.Normal;
								}
							}
							node.Movement.Set(info);
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ダクト作成時の配置情報をセット
		/// </summary>
		/// <param name="node">ノード</param>
		/// <param name="partsID">部品ID</param>
		/// <param name="entity">接続先エンティティ</param>
		private void CreateJoint_RecoverPartsAlignmentToDuctJoint(ContainerNode node, PartsID partsID, FacilityEntity entity)
		{
			if(partsID != null && node != null && entity != null)
			{
				//ダクト継手の場合は配置情報を渡して調整する
				if(entity is DuctJoint)
				{
					// Only DuctJoint entities get the part ID and the node's current alignment,
					// through AdjustmentParameterToContainer.
					DuctJoint ductJoint = entity as DuctJoint;
					PartsAlignmentInfo info = node.Movement.PartsAlignmentInfo;
                    ductJoint.AdjustmentParameterToContainer(partsID, info);
                }
				GC.KeepAlive(this);
			}
			else GC.KeepAlive(this);
		}

		/// <summary>
		/// 部品の動作タイプをノードにセット
		/// </summary>
		/// <param name="parts">部品</param>
		/// <param name="node">ノード</param>
		private void CreateJoint_RecoverMovementType(PartsItem parts, ContainerNode node)
		{
			if ((parts != null) && (node != null))
			{
				// A part with no "動作タイプ" value falls back to the "Node" movement.
				string movementType = parts.GetPropertyValue("動作タイプ");
				if (string.IsNullOrEmpty(movementType))
				{
					movementType = "Node";
				}
				bool wasProxy = node.Movement.IsProxy();
				ReplaceMovement(node, movementType);
				// This is true only when the node was a proxy and no longer is. The notch is then
				// removed, and the work path is cleared for every shape except "S".
				if ((node.Movement.IsProxy() != wasProxy) && wasProxy)
				{
					//代理ブロックでなくなった場合は、S形状以外は経路情報をクリアする
					RemoveNotch(node);
					if (node.WorkPath != null)
					{
						if (node.ShapeType != "S")
						{
							node.WorkPath.Clear();
						}
					}
				}
				//形状タイプがJの場合のみノードに設定する
				string shapeType = parts.GetPropertyValue("形状タイプ");
				// Only the shape type "J" is copied from the part to the node; other values leave
				// the node's shape type unchanged.
				if (shapeType == "J")
				{
					node.Movement.Set(shapeType);
				}
				GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// ジョイントの作成（生成結果にエンティティが含まれる場合はエンティティとノードを更新する）
		/// </summary>
		/// <param name="node">ノード</param>
		/// <param name="projectName">プロジェクト名</param>
		/// <param name="className">クラス名</param>
		/// <param name="entityName">エンティティ名</param>
		/// <param name="commonAttribute">共通属性</param>
		/// <param name="targetEntity">ジョイントのエンティティ</param>
		/// <param name="newEntityFlag">新規エンティティフラグ</param>
		/// <param name="targetWorkEntity">新規ジョイントに移行される元のエンティティ</param>
		/// <param name="targetWorkEntityDeleteFlag">新規ジョイントに移行され削除されるエンティティ用</param>
		private void CreateJoint_CreateEntity(ContainerNode node, string projectName, string className, string entityName, FacilityCommonAttribute commonAttribute,
			ref FacilityEntity targetEntity, ref Boolean newEntityFlag, ref FacilityEntity targetWorkEntity, ref bool targetWorkEntityDeleteFlag)
		{
			// There are three cases. A null targetEntity gets a new entity. An entity whose type
			// FullName ends with projectName.className is kept and retyped; for example "X.P.C"
			// ends with "P.C". Any other entity becomes targetWorkEntity and is flagged for
			// deletion, and its GUID is kept for the replacement.
			newEntityFlag = false;
			targetWorkEntityDeleteFlag = false;
			string guid = null;
			if (targetEntity == null)//置換or新規作成
			{
				node.FlagOr = ContainerNode.WorkFlag.NewEntity;
			}
			else if (targetEntity.GetType().FullName.EndsWith(projectName + "." + className))
			{
				targetEntity.EntityTypeName = projectName + "." + className + "." + entityName;
				//設計記号の場合、形状タイプが変わったら設計記号をクリアする
				if (targetEntity.IsDesignSymbol())
				{
					// A design symbol whose shape type no longer matches the node's movement is
					// cleared.
					if (node.Movement.ShapeType != targetEntity.PartsShapeType)
					{
						targetEntity.ClearDesignSymbol();
					}
				}
			}
			else
			{
				//形状が変更となったらジョイントレベルの置き換えとなる為，移行する
				//残りは削除フラグを立てて削除
				targetWorkEntity = targetEntity;
				guid = targetWorkEntity.GUID;
				targetWorkEntityDeleteFlag = true;

				targetEntity = null;
			}

			// 新規に生成する場合
			if ((targetEntity == null) && (node != null))
			{
				newEntityFlag = true;
				// Both IDs are reset before creation, so a failed CreateFacilityEntity leaves the
				// node's ID at 0.
				node.WorkID = 0;
				node.ID = 0;

				// ジョイントの設備を作成する。
				FacilityEntity tempEntity = CreateFacilityEntity(projectName, className, entityName);

				// ジョイントにノードとして情報を登録する。
				targetEntity = tempEntity;
				if (tempEntity != null)
				{
					node.ID = tempEntity.ID;		// エンティティIDをジョイントのエンティティにセットする。

					// 置き換え前のGUIDを引き継ぐ
					if (!string.IsNullOrEmpty(guid))
					{
						// The replacement entity takes over the GUID of the entity it replaces.
						targetEntity.GUID = guid;
					}

					// 属性の更新を行う
					SetCommonAttribute(targetEntity, commonAttribute, targetWorkEntity, node);

					// 移行処理
					if (targetWorkEntityDeleteFlag)
					{
						// モジュールデータ、モジュールエンティティの移行を行う
						targetEntity.ModuleID = targetWorkEntity.ModuleID;
						// Module data moves to the new entity. If the old entity was a module
						// base, the container's own CommonAttribute (not the parameter) is
						// repointed from the old module ID to the new entity's ID before the
						// module is converted.
						targetEntity.EditingModule = targetWorkEntity.EditingModule;
						if ( targetWorkEntity.IsModuleBase)
						{
							if (CommonAttribute != null && CommonAttribute.ModuleID != 0 && CommonAttribute.ModuleID == targetWorkEntity.ModuleID)
							{
								CommonAttribute.ModuleID = targetEntity.ID;
							}
							targetEntity.ConvertModule(targetWorkEntity.GetModuleData(), targetEntity.GetModuleEntities(), targetWorkEntity.EditingModule);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
	}
}
