/*
 * Rebuilds a pipe or duct container's node graph and then regenerates its parts with CreateParts.
 * BoxToEdgeRectDuct turns a box-duct chamber into a plain junction: it moves and re-links the
 * chamber's main node, removes diffuser necks, may insert a wedge node, and splits the container.
 * ResetContainer closes cut-length gaps, resets packing, gasket and bend data, and sets remake
 * flags before rebuilding route entities. ResetContainerOfCutlength does a smaller version of that
 * work for a given node set. BoxToEdgeRectDuct, ResetContainer and ResetContainerOfCutlength call
 * Backup before changing nodes and GC.KeepAlive(this) before every return.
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
	/// 配管・ダクトクラスです。
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// ボックスダクトを縁取りダクトにします。
		/// </summary>
		/// <param name="entity">
		/// 対象エンティティ
		/// </param>
		/// <param name="newContainers">
		/// 分割された配管・ダクト
		/// </param>
		/// <returns>
		/// 変換されていたら真
		/// </returns>
		public bool BoxToEdgeRectDuct(DbEntity entity, ref DbEntities newContainers)
		{
			Chamber chamber;
			ContainerNode containerNode;
			List<ContainerNode> aroundNodes;
			Duct duct;
			double width;
			ContainerNode node, replaceNode, wedgeNode, diffuserNode;
			DbEntity fent;
			double initAirVolumeInput;
			int i;

			//結果が無い時に使用するため初期化
			newContainers = new DbEntities();

			//コンテナのすべてのノードを取得
			ContainerNodeCollection nodeCollection = GetAllNodes();

			//変換ダクトがボックスダクトの場合
			chamber = entity as Chamber;
			// Only chambers that are duct boxes or connecting ducts are converted; any other
			// entity returns false and leaves newContainers as the empty collection created above.
			if (chamber is not null)
			{
				if (chamber.IsDuctBox() || chamber.IsConnectingDuct())
				{
					//指定ボックスダクトに接続する主コンテナノードを取得する。
					node = GetNode(chamber.ID);

					// The chamber has no main node in this container, so there is nothing to
					// re-link and the database is left untouched.
					if (node is null)
					{
						//処理終了
						GC.KeepAlive(this);
						return false;
					}

					//ボックスダクトの給気風量を取得する
					initAirVolumeInput = chamber.AirVolumeInput;

					// The loop below sorts the surrounding route nodes. The first neck for which
					// ZVector.IsVertical returns false becomes the wedge candidate. The first Duct
					// becomes the replacement if port 1 gave none, and the first other node is
					// kept as a fallback.
					aroundNodes = node.GetAroundRouteNodes();

					//指定ボックスダクトから出るダクトを取得する
					replaceNode = node.GetRouteNodeOfPortNoSide(1);

					ContainerNode outerDuct = null;
					wedgeNode = null;
					if (aroundNodes.Count > 0)
					{
						foreach (var routeNode in aroundNodes)
						{
							if (IsNeck(routeNode))
							{
								//ネック
								if (Point.ZVector.IsVertical(routeNode.Movement.Vector) is false)
								{
									if (wedgeNode is null) wedgeNode = routeNode;
								}
							}

							else if (FindFacilityEntity(routeNode) is Duct)
							{
								//ダクト
								if (replaceNode is null) replaceNode = routeNode;
							}
							else
							{
								//メイン（その他ダクト）
								if (outerDuct is null) outerDuct = routeNode;
							}
						}
					}
					// With no port-1 node and no duct, the first other surrounding node is used.
					// If that is also missing, the method returns before Backup, so nothing has
					// been changed yet.
					if (replaceNode is null)
					{
						replaceNode = outerDuct;
						if (outerDuct is null)
						{
							//処理終了
							GC.KeepAlive(this);

							return false;
						}
					}

					//作業用にデータベース情報をコピー
					Backup();

					//ダクトエンティティの取得
					duct = FindFacilityEntity(replaceNode) as Duct;
					// The wedge is kept only when the replacement is a Duct. The neck's chained
					// item is turned to point opposite the node-side vector and shifted by the
					// offset from its projection on the replacement line to the duct base point.
					// It must then lie inside the duct surface.
					if ((duct is not null) && (wedgeNode is not null))
					{
						ChainedItem ci = GetChainedItem(wedgeNode);
						Point normal = -node.GetVectorOfNodeSide(wedgeNode);
						ci.Vector = normal;
						var replaceLine = replaceNode.Movement.GetLine();
						var projectPnt = replaceLine.Project(ci.Point);
						var mergin = duct.BasePoint - projectPnt;
						ci.Point = ci.Point + mergin;
						Point p = new Point();
						if (duct.IsInSideDuctSurfaceToChainedItem(ci, ref p) == false)
						{
							wedgeNode = null;
						}

					}
					else
					{
						wedgeNode = null;
					}

					//置き換えダクトとねじれのノードは対象から外す
					aroundNodes.Remove(replaceNode);
					// Removing the kept wedge keeps it out of the neck-deletion loop. Zeroing the
					// volume means the duct gets 0 instead of the box's supply air volume.
					if (wedgeNode is not null)
					{
						aroundNodes.Remove(wedgeNode);
						initAirVolumeInput = 0.0;
					}

					if (duct is not null)
						duct.AirVolumeInput = initAirVolumeInput;

					// The width is the chamber dimension along the replacement direction. Along
					// Vector it uses WidthSize, along YVector HeightSize, and along Normal
					// DepthSize. If no axis is parallel, 100 is used. All three checks test the
					// same replacement vector.
					width = 100.0;
					var repVector = replaceNode.Movement.Vector;
					var boxVector = chamber.Vector;
					if (boxVector.IsParallel(repVector))
					{
						width = chamber.WidthSize;
					}
					else
					{
						var repYVector = replaceNode.Movement.Vector;
						var boxYVector = chamber.YVector;
						if (boxYVector.IsParallel(repYVector))
						{
							width = chamber.HeightSize;
						}
						else
						{
							var repZVector = replaceNode.Movement.Vector;
							var boxZVector = chamber.Normal;
							if (boxZVector.IsParallel(repZVector))
							{
								width = chamber.DepthSize;
							}
						}
					}
					// The main node is placed half that width from the chamber centre, against the
					// side vector toward replaceNode. For example, a WidthSize of 400 gives an
					// offset of 200.
					Point move = -node.GetVectorOfNodeSide(replaceNode) * (width * 0.5);
					Point p1 = chamber.GetCenterPoint() + move;
					node.Movement.Set(p1);

					// The chamber's notch and entity are removed before the remaining neighbours
					// are re-attached to the bare node.
					RemoveNotch(node);
					DeleteEntity(node, true);

					//ネックを消す
					for (i = 0; i < aroundNodes.Count; i++)
					{
						// A neck whose far main node is a diffuser is detached and deleted
						// together with its single-ID entities, and both nodes have their linkage
						// cleared. Every other neighbour is re-edged to the moved node, and its
						// air volumes are rebuilt later.
						if (IsNeck(aroundNodes[i]))
						{
							diffuserNode = null;
							containerNode = aroundNodes[i].GetMainNodeOfOtherMainNodeSide(node);
							if (containerNode is not null)
							{
								//ダクト
								FacilityEntity fe = FindFacilityEntity(containerNode);
								if (fe is not null && fe.IsDiffuser())
								{
									//吹出し口
									diffuserNode = containerNode;
								}
							}
							if (diffuserNode is not null)
							{
								node.ReplaceOfNodeSide(aroundNodes[i], null);
								DeleteEntity(aroundNodes[i], true);
								for (int j = 0; j < aroundNodes[i].SingleIDCount; j++)
								{
									fent = FindEntity(aroundNodes[i].get_SingleID(j));
									if (fent is not null)
									{
										fent.Delete();
									}
								}
								aroundNodes[i].LinkageClear();
								diffuserNode.LinkageClear();

								// Nodes is the container's root. If it pointed at a node removed
								// here, it is moved to the surviving main node so the root stays
								// inside the graph.
								if (Nodes == aroundNodes[i])
								{
									Nodes = node;
								}
								if (Nodes == diffuserNode)
								{
									Nodes = node;
								}
							}
							else
							{
								//風量などは全て作り直しになる
								ReviseRouteNodeEdge(aroundNodes[i], node);
							}
						}
						else
						{
							//風量などは全て作り直しになる
							ReviseRouteNodeEdge(aroundNodes[i], node);
						}
					}

					//接続ダクトを作り直す
					var dummyName1 = "C";
					// The node's movement is reset and set to the "Node" kind, then trimmed, so
					// the connecting ducts are rebuilt around its new position.
					node.Movement.Set(dummyName1);
					SetMovement(node, "Node");
					TrimNode(node);

					//ねじれを作る
					if (wedgeNode is not null)
					{
						var wedgeLine = wedgeNode.Movement.GetLine();
						// The new wedge node starts at the old wedge line's start, and WorkID
						// records the old wedge's ID. The chain becomes replaceNode, then the new
						// wedge, then the old neck, after the direct links between node and neck
						// are removed in both directions.
						var newWedgeNode = CreateNode(wedgeNode.PurposeID, wedgeNode.PartsSubSetID, wedgeLine.S);
						SetMovement(newWedgeNode, "Wedge");
						newWedgeNode.WorkID = wedgeNode.ID;
						node.RemoveOfNodeSide(wedgeNode);
						wedgeNode.RemoveOfNodeSide(node, false);
						replaceNode.AddBranch(newWedgeNode);
						newWedgeNode.AddBranch(wedgeNode);

						//ネックの向きを確定する
						SetOrignPoint(newWedgeNode);

						//配管・ダクトを成形する
						TrimNode(newWedgeNode);
					}

					//コンテナを分離する
					newContainers = SeparateContainer(nodeCollection, replaceNode);

					//部材を展開する
					CreateParts(0, null);

					//処理終了
					GC.KeepAlive(this);

					// At this point SeparateContainer has split the node collection taken at
					// entry, starting from replaceNode, and CreateParts has regenerated the parts.
					return true;
				}
			}

			//処理終了
			GC.KeepAlive(this);

			return false;
		}

		/// <summary>
		/// 配管・ダクトを再設定します。
		/// </summary>
		/// <returns>
		/// 他の配管・ダクトに被ったら真
		/// </returns>
		public bool ResetContainer(bool enabledBendRadius, bool enabledPacking, bool enabledCutLength)
		{
			int i, j;
			int size;
			DbEntities newEntities;
			ContainerNode node;
			ContainerNode parentNode;
			ContainerNode branchNode;
			Purpose purpose;
			DbEntities metalDucts;
			PipeBend bend;
			Joint joint;
			bool utl, barray, rinkaiout;

			//ノードの最初の配管・ダクトを取得する
			var nodes = Nodes.GetAllNodes();
			// An empty container counts as success and skips Backup.
			if (nodes.Count <= 0)
			{
				//処理終了
				GC.KeepAlive(this);
				return true;
			}

			//作業用にデータベース情報をコピー
			Backup();

			// The three automatic-division settings are saved here so they can be restored at the
			// end when cut-length handling is disabled.
			var name1 = "StaticSettings.Facility.AutomaticDivisionDuct";
			utl = DrawingSettings.GetBoolean(name1, false);
			var name2 = "StaticSettings.Facility.AutomaticDivisionElBusDuct";
			barray = DrawingSettings.GetBoolean(name2, true);
			var name3 = "StaticSettings.Facility.AutomaticDivisionElRack";
			rinkaiout = DrawingSettings.GetBoolean(name3, true);

			if (enabledCutLength)
			{
				//ノードの白抜き部を詰める
				size = nodes.Count;
				// Only the first node's purpose decides the scan start. A duct, bus duct or rack
				// whose division setting is off gets size 0, so every node is scanned. Otherwise
				// size stays at Count and no node is visited.
				purpose = FindPurpose(nodes[0].PurposeID);
				if (purpose is not null)
				{
					if (purpose.IsDuct())
					{
						size = utl ? size : 0;
					}
					if (purpose.IsElBusduct())
					{
						size = barray ? size : 0;
					}
					if (purpose.IsElRack())
					{
						size = rinkaiout ? size : 0;
					}
				}

				if (size < nodes.Count)
				{
					for (i = size; i < nodes.Count; i++)
					{
						parentNode = nodes[i];
						// Each cut-length node is merged away between its two neighbours: the
						// parent and branch 0, or branches 0 and 1 when there is no parent.
						// Without a second neighbour the node is kept.
						if (IsCutLengthNode(Database, parentNode))
						{
							node = parentNode.Parent;
							branchNode = parentNode.get_Branch(0);
							if (node is null)
							{
								if (branchNode is not null)
								{
									node = branchNode;
									branchNode = parentNode.get_Branch(1);
								}

								if (node is null)
								{
									continue;
								}
							}

							if (branchNode is not null)
							{
								var index = nodes.IndexOf(branchNode);
								nodes.Remove(parentNode);
								nodes.Remove(branchNode);
								// Both nodes leave the list, so i steps back once for the current
								// node and once more when the branch came earlier. For example,
								// with i=5 and the branch at 3, i becomes 3, and the next pass
								// reads index 4, the element that was at 6.
								if (index < i)
								{
									i = i - 1;
								}
								i = i - 1;
								ConnectNode(parentNode, branchNode, node);
							}
						}
					}
				}
			}
			else
			{
				//強制でオフ
				var dummyKey1 = "StaticSettings.Facility.AutomaticDivisionDuct";
				// With cut length disabled, automatic division is forced off while parts are
				// rebuilt, and the saved values are written back after CreateParts.
				DrawingSettings.set_Boolean(dummyKey1, false);
				var dummyKey2 = "StaticSettings.Facility.AutomaticDivisionElBusDuct";
				DrawingSettings.set_Boolean(dummyKey2, false);
				var dummyKey3 = "StaticSettings.Facility.AutomaticDivisionElRack";
				DrawingSettings.set_Boolean(dummyKey3, false);
			}

			if (enabledPacking)
			{
				//パッキン設定のリセット
				ResetContainer_Packing(nodes);

				//ガスケット設定のリセット
				ResetContainer_Gasket(nodes);
			}

			if (enabledBendRadius)
			{
				//曲げ半径（押し代）のリセット
				for (i = 0; i < nodes.Count; i++)
				{
					// Bend radii are reset only for non-route nodes that have an entity and are
					// not module node-and-route nodes, and only when that entity is a non-duct
					// PipeBend.
					if (!nodes[i].Movement.IsRoute() && nodes[i].ID != 0)
					{
						if (IsModuleNodeAndRouteNode(nodes[i]) is false)
						{
							bend = FindEntity(nodes[i].ID) as PipeBend;
							if (bend is not null)
							{
								if (bend.IsDuct() is false)
								{
									bend.ResetBendRadius();
								}
							}
						}
					}
				}
			}

			//作り直すフラグを立てる
			for (i = 0; i < nodes.Count; i++)
			{
				// Proxy (symbol) nodes that are not empty are always rebuilt. Module route nodes,
				// and module node-and-route nodes that are not boundaries, have their flag cleared
				// so they are not rebuilt.
				if (nodes[i].Movement.IsProxy())
				{
					//シンボル
					if (nodes[i].IsNone() is false)
					{
						nodes[i].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
					}
				}
				else if (IsModuleRouteNode(nodes[i])
					|| (IsModuleNodeAndRouteNode(nodes[i]) && IsBoundaryModuleNode(nodes[i], false) is false))
				{
					//モジュール関連（マルチ連系ルートノード or マルチ連系モジュールノード＆ルートノード方向境界以外）
					nodes[i].Flag = ContainerNode.WorkFlag.None;
				}
				else
				{
					//ルート
					if ((nodes[i].Movement.IsRoute() == false) && (nodes[i].Movement.CanChangeParts()))
					{
						//切上げ（継手以外はすべて切り上げる）
						var fe = FindFacilityEntity(nodes[i]);
						// Non-route nodes with changeable parts get their chained items
						// regenerated, unless the entity is a joint that is not a
						// default-length-mutation joint. The node is then flagged for an
						// unconditional remake.
						if (fe is not null)
						{
							joint = fe as Joint;
							if (joint is null || joint.IsDefaultLengthMutationJoint() is true)
							{
								fe.CreateChainedItem(false, false);
							}
						}
					}
					nodes[i].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
				}
			}

			// All Purpose entities are collected, together with each distinct single-ID entity of
			// the route nodes, and passed to ReplacePurposeMake. IDs already present are skipped.
			metalDucts = FindEntities(typeof(Purpose));
			newEntities = new DbEntities();

			//アドオンされた配管PSを作り直す
			for (i = 0; i < nodes.Count; i++)
			{
				if (nodes[i].Movement.IsRoute() && nodes[i].ID != 0)
				{
					for (j = 0; j < nodes[i].SingleIDCount; j++)
					{
						if (newEntities.Contains(nodes[i].get_SingleID(j)) is false)
						{
							newEntities.Add(FindEntity(nodes[i].get_SingleID(j)));
						}
					}
				}
			}
			ReplacePurposeMake(metalDucts, newEntities, null);

			//部材を展開する
			CreateParts(0, null);

			// The settings forced off earlier are restored to the values read at entry.
			if (enabledCutLength is false)
			{
				var name4 = "StaticSettings.Facility.AutomaticDivisionDuct";
				DrawingSettings.set_Boolean(name4, utl);
				var name5 = "StaticSettings.Facility.AutomaticDivisionElBusDuct";
				DrawingSettings.set_Boolean(name5, barray);
				var name6 = "StaticSettings.Facility.AutomaticDivisionElRack";
				DrawingSettings.set_Boolean(name6, rinkaiout);
			}

			//処理終了
			GC.KeepAlive(this);

			// Once the container has nodes this path always reports true.
			return true;
		}

		/// <summary>
		/// 配管・ダクトのパッキン設定を再設定します。
		/// </summary>
		/// <param name="list">
		/// ノードのリスト
		/// </param>
		public void ResetContainer_Packing(List<ContainerNode> list)
		{
			int i;
			ChainedItem parentChi, branchChi, parentToRootChi;
			ChainedItem chi;
			bool executePacking;
			double packingLength;
			uint purposeID;
			// When PackingBaseCenter is false, nodes are shifted by packing geometry below; when
			// it is true (the default), positions are left alone.
			var useInnerBaseCenter = ValleLia.Application.Settings.GetBoolean("PackingBaseCenter", true);

			executePacking = false;
			purposeID = 0;
			packingLength = 3.0;

			//ノード
			for (i = 0; i < list.Count; i++)
			{
				// The purpose is looked up only when the PurposeID changes. Nodes of non-pipe
				// purposes skip the rest of the loop, including the RemakePacking flag. Because
				// purposeID is not updated in that case, the lookup repeats for each such node.
				// IsUsePacking may overwrite the 3.0 default length.
				if (purposeID != list[i].PurposeID)
				{
					var purpose = FindPurpose(list[i].PurposeID);
					if (purpose is null || purpose.IsPipe() is false)
					{
						continue;
					}
					executePacking = IsUsePacking(list[i].PurposeID, ref packingLength);
					purposeID = list[i].PurposeID;
				}

				// Only proxy nodes are edited here. Module nodes, and non-boundary module
				// node-and-route nodes, are skipped before they are flagged.
				if (list[i].Movement.IsProxy())
				{
					//シンボル
					if (IsModuleNode(list[i])
						|| (IsModuleNodeAndRouteNode(list[i]) && IsBoundaryModuleNode(list[i], false) is false))
					{
						//モジュールノード（マルチ連系モジュールノード＆ルートノード方向境界以外）はパッキン生成対象外
						continue;
					}
					else if (executePacking is false)
					{
						//接続可能なコネクター
						if (list[i].ID != 0)
						{
							// Without packing, a chip entity on a connector is deleted and the
							// node's ID cleared. When PackingBaseCenter is false, the node is
							// first moved to the chained-item point it shares with its parent.
							var pipeEntity = FindEntity(list[i].ID) as FacilityEntity;
							if (pipeEntity is not null && pipeEntity.IsChip())
							{
								if (useInnerBaseCenter is false)
								{
									chi = GetChainedItem(list[i].Parent, list[i]);
									if (chi is not null)
									{
										//インナーのチップは接続点の座標に再配置
										list[i].Movement.Set(chi.Point);
										list[i].FlagOr = ContainerNode.WorkFlag.RemakeMove;
										TrimNode(list[i]);
									}
								}

								//インナーのチップは非表示
								pipeEntity.Delete();
								list[i].ID = 0;
							}
						}
					}
					else
					{
						//接続可能なコネクター
						parentChi = GetChainedItem(list[i].Parent, list[i]);
						branchChi = GetChainedItem(list[i].get_Branch(0), list[i]);
						if (parentChi is null)
						{
							parentChi = branchChi;
							branchChi = GetChainedItem(list[i].get_Branch(1), list[i]);
						}

						if (parentChi is not null && branchChi is not null && parentChi.IsPackingConnectType() && branchChi.IsPackingConnectType())
						{
							//パッキンの部品パスを再設定する
							bool useInner = false;

							parentToRootChi = null;
							chi = null;
							if (list[i].Parent is not null && list[i].BranchNodeCount > 0)
							{
								parentToRootChi = GetChainedItem(list[i].Parent.ID, 1);
								chi = GetChainedItem(list[i].get_Branch(0).ID, 1);
							}
							else if (list[i].BranchNodeCount > 1)
							{
								parentToRootChi = GetChainedItem(list[i].get_Branch(0).ID, 1);
								chi = GetChainedItem(list[i].get_Branch(1).ID, 1);
							}

							// Inner packing is used when the parent side is an inner packing type,
							// or when either neighbour's chained item at index 1 is a flare type.
							if (parentChi.IsInnerPackingConnectType() is false)
							{
								if ((parentToRootChi is not null && parentToRootChi.IsFlareConnectType()
									|| (chi is not null && chi.IsFlareConnectType())))
								{
									useInner = true;
								}
							}
							else
							{
								useInner = true;
							}

							// The parts language comes from the parent's facility, then branch
							// 0's, and otherwise stays the default. The work path is set only for
							// a non-empty panel ID.
							var language = PartsID.GetDefinLanguage();
							var facility = FindFacilityEntity(list[i].Parent);
							if (facility is null)
							{
								facility = FindFacilityEntity(list[i].get_Branch(0));
							}
							if (facility is not null)
							{
								language = facility.PartsID.GetPartsLanguage();
							}
							PartsID panel;
							if (useInner)
							{
								panel = parentChi.GetInnerPackingFolderPartsID(language);
							}
							else
							{
								panel = parentChi.GetPackingFolderPartsID(language);
							}
							if (panel is not null && panel.IsEmpty() is false)
							{
								list[i].SetWorkPath(panel.FolderFullID);
							}
						}

						// With no packing entity yet, the node is moved half the packing length
						// along the parent vector; a length of 3.0 gives 1.5.
						if (list[i].ID == 0)
						{
							if (useInnerBaseCenter is false && parentChi is not null)
							{
								//パッキンのグリップがインナー側にあるため移動する
								Point wp = parentChi.Vector * (packingLength * 0.5);
								list[i].Movement.Move(wp);
								list[i].FlagOr = ContainerNode.WorkFlag.RemakeMove;
								TrimNode(list[i]);
							}
						}
						else if (useInnerBaseCenter is false)
						{
							var packing = FindEntity(list[i].ID) as Packing;
							if (packing is not null)
							{
								// An existing packing whose width differs is moved by half the
								// difference. For example, a width of 2 and a length of 3 give a
								// move of 0.5, and a width of 4 gives -0.5.
								if (Calc.IsNearValue(packing.Width, packingLength) is false)
								{
									var pchi = GetChainedItem(list[i].Parent, list[i]);
									if (pchi is not null)
									{
										//パッキンの長さが変わっていたので移動する
										double diffLength = (packingLength - packing.Width) * 0.5;
										Point wp = pchi.Vector * diffLength;
										list[i].Movement.Move(wp);
										list[i].FlagOr = ContainerNode.WorkFlag.RemakeMove;
										TrimNode(list[i]);
									}
								}
							}
						}
					}

				}
				list[i].FlagOr = ContainerNode.WorkFlag.RemakePacking;
			}
		}

		/// <summary>
		/// 配管・ダクトのガスケット設定を再設定します。
		/// </summary>
		/// <param name="list">
		/// ノードのリスト
		/// </param>
		public void ResetContainer_Gasket(List<ContainerNode> list)
		{
			int i, j;
			List<ContainerNode> cutLengthNodes;
			PartsSubSet subset;
			ContainerNode.WorkFlag newFlag;
			double gasketLength;
			string gasketPartsID;
			uint purposeID;
			SettingsProvider param;

			// The gasket length setting defaults to 5.0. purposeID below holds the last accepted
			// PartsSubSetID, not a purpose.
			bool executeGasket = IsUseGasket();
			purposeID = 0;
			gasketPartsID = "";

			var dummyKey = "StaticSettings.Facility.GasketLength";
			gasketLength = DrawingSettings.GetDouble(dummyKey, 5.0);

			//ノード
			for (i = 0; i < list.Count; i++)
			{
				// Only non-route nodes of rectangular metal or circular duct subsets are handled.
				// The gasket parts ID is resolved once, from the first accepted subset's joint
				// language.
				if (list[i].IsRoute() is false)
				{
					if (purposeID == 0 || purposeID != list[i].PartsSubSetID)
					{
						subset = FindPartsSubSet(list[i].PartsSubSetID);
						if (subset is null || (subset.IsRectMetalDuct() is false && subset.IsCircleDuct() is false))
						{
							continue;
						}
						purposeID = list[i].PartsSubSetID;
						if (string.IsNullOrEmpty(gasketPartsID))
						{
							gasketPartsID = PartsID.GetDuctGasketPartsID(subset.GetJointLanguage()).FullID;
						}
					}

					// With gaskets on, a cut-length node's existing gasket gets the new Length, or
					// the node is given a work path and Length parameter so one is created. With
					// gaskets off, its entity is deleted.
					if (IsCutLengthNode(Database, list[i]))
					{
						//切上げ長さノード
						if (executeGasket)
						{
							//切上げ長さが変わっていたのでガスケットの長さを変更する
							var gasket1 = FindEntity(list[i].ID) as Gasket;
							if (gasket1 is not null)
							{
								gasket1.SetParameter("Length", gasketLength.ToString());
							}
							else
							{
								list[i].SetWorkFullPath(gasketPartsID);
								param = new SettingsProvider();
								param.set_String("Length", gasketLength.ToString());
								list[i].WorkDuctParameter = param;
							}
						}
						else
						{
							//削除
							DeleteEntity(list[i]);
						}
						list[i].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
					}
					else if (list[i].IsMainNode())
					{
						//主ノード
						if (executeGasket)
						{
							//切上げ長さが変わっていたのでガスケットの長さを変更する
							newFlag = ContainerNode.WorkFlag.RemakeUnconditional;
							// Each parent and branch direction is checked for a gasket between the
							// main node and the route node. The flag stays RemakeUnconditional
							// only if every direction has more than two nodes and a gasket right
							// after the main node. Otherwise it becomes NewEntity, and once set it
							// is never reset.
							for (j = 0; j < list[i].ParentNodeCount + list[i].BranchNodeCount; j++)
							{
								cutLengthNodes = list[i].GetNodesToRouteNode(j);
								if (cutLengthNodes is not null && cutLengthNodes.Count > 2)
								{
									for (var k = 1; k < cutLengthNodes.Count - 1; k++)
									{
										var gasket1 = FindFacilityEntity(cutLengthNodes[k]) as Gasket;
										if (gasket1 is not null)
										{
											gasket1.SetParameter("Length", gasketLength.ToString());
											break;
										}
										newFlag = ContainerNode.WorkFlag.NewEntity;
									}
								}
								else
								{
									newFlag = ContainerNode.WorkFlag.NewEntity;
								}
							}
							list[i].FlagOr = newFlag;
						}
						else
						{
							//融合しているガスケットを分離する
							for (j = 0; j < list[i].ParentNodeCount + list[i].BranchNodeCount; j++)
							{
								cutLengthNodes = list[i].GetNodesToRouteNode(j);
								for (var k = 1; k < cutLengthNodes.Count - 1; k++)
								{
									if (FindFacilityEntity(cutLengthNodes[k]) is Gasket)
									{
										RemoveNode(cutLengthNodes[k - 1], cutLengthNodes[k]);
										break;
									}
								}
							}
							list[i].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
						}
					}
				}
			}
		}

		/// <summary>
		/// 白抜き切上げ長さを再設定します。
		/// </summary>
		/// <param name="nodeCollection">
		/// 対象としたいノードのリスト
		/// </param>
		/// <param name="panelPartsID">
		/// 切上げ長さの板材の部品パス
		/// </param>
		/// <returns>
		/// 同じコンテナに作られたら真
		/// </returns>
		public bool ResetContainerOfCutlength(ContainerNodeCollection nodeCollection, PartsID panelPartsID)
		{
			ContainerNode parent, branch, node;
			ChainedItem parentChi, branchChi;
			ContainerNodeCollection changeNodes = new ContainerNodeCollection();
			bool executePacking;
			uint purposeID;
			FacilityEntity facility;

			// An empty collection counts as success and skips Backup.
			if (nodeCollection is not null && nodeCollection.Count <= 0)
			{
				//処理終了
				GC.KeepAlive(this);

				return true;
			}


			//作業用にデータベース情報をコピー
			Backup();

			// The first pass merges movable-joint cut-length nodes between their neighbours and
			// records handled nodes in changeNodes. Module node-and-route nodes and following
			// non-main nodes are skipped so each gap is closed once.
			foreach (ContainerNode cutLengthNode in nodeCollection)
			{
				if (changeNodes.Contains(cutLengthNode))
				{
					continue;
				}
				if (cutLengthNode.IsRoute())
				{
					continue;
				}

				if (IsMoveJointCutLength(cutLengthNode, panelPartsID, true))
				{
					if (IsModuleNodeAndRouteNode(cutLengthNode))
					{
						//マルチ連系モジュールノード＆ルートノード方向境界はノードの白抜き切り上げを重複して行わない
						continue;
					}
					if (cutLengthNode.Movement.CanFollow() && cutLengthNode.IsMainNode() is false)
					{
						//継手系の白抜きは主ノードとの白抜きのみ行えばよい
						continue;
					}
					parent = cutLengthNode.GetRouteNodeOfParentSide();
					branch = cutLengthNode.GetRouteNodeOfBranchSide(0);
					if (parent is null)
					{
						if (branch is not null)
						{
							parent = branch;
							branch = cutLengthNode.get_Branch(1);
						}

						if (parent is null)
						{
							continue;
						}
					}

					if (branch is not null)
					{
						// Neighbours of different parts subsets are never merged; both merged
						// nodes are recorded so they are not handled twice.
						if (parent.PartsSubSetID != branch.PartsSubSetID)
						{
							continue;
						}

						//詰める白抜き切上げ長さの付け根の解除
						changeNodes.Add(cutLengthNode);
						changeNodes.Add(branch);
						ConnectNode(cutLengthNode, branch, parent);
					}
				}
				else if (cutLengthNode.IsMainNode())
				{
					//主ノードの白抜き切り上げ（前後に属性をもたせてあげる）
					changeNodes.Add(cutLengthNode.GetAroundNotchNodes());
					changeNodes.Add(cutLengthNode);
				}
			}

			// Only nodes that were not recorded as changed remain for the packing and remake pass.
			nodeCollection.Remove(changeNodes);

			executePacking = false;
			purposeID = 0;

			//ノード
			foreach (ContainerNode nd in nodeCollection)
			{
				node = nd;
				if (purposeID != node.PurposeID)
				{
					executePacking = IsUsePacking(node.PurposeID);
					purposeID = node.PurposeID;
				}

				if (node.Movement.IsProxy())
				{
					// Without packing, connector chips are deleted and the ID cleared. With
					// packing and no entity yet, the work path is set to the inner or normal
					// packing parts, chosen by the parent's connect type.
					if (executePacking is false)
					{
						//接続可能なコネクター
						if (node.ID != 0)
						{
							var pipeEntity = FindEntity(node.ID) as FacilityEntity;
							if (pipeEntity is not null && pipeEntity.IsChip())
							{
								//インナーのチップは非表示
								pipeEntity.Delete();
								node.ID = 0;
							}
						}
					}
					else if (node.ID == 0)
					{
						//接続可能なコネクター
						parentChi = GetChainedItem(node.Parent, node);
						branchChi = GetChainedItem(node.get_Branch(0), node);
						if (parentChi is null)
						{
							parentChi = branchChi;
							branchChi = GetChainedItem(node.get_Branch(1), node);
						}

						if (parentChi is not null && branchChi is not null && parentChi.IsPackingConnectType() && branchChi.IsPackingConnectType())
						{
							//パッキンの部品パスを再設定する
							var language = PartsID.GetDefinLanguage();
							facility = FindFacilityEntity(node.Parent);
							if (facility is null)
							{
								facility = FindFacilityEntity(node.get_Branch(0));
							}
							if (facility is not null)
							{
								language = facility.PartsID.GetPartsLanguage();
							}
							if (parentChi.IsInnerPackingConnectType())
							{
								node.SetWorkPath(parentChi.GetInnerPackingPartsID(language).FolderFullID);
							}
							else
							{
								node.SetWorkPath(parentChi.GetPackingPartsID(language).FolderFullID);
							}
						}
					}
				}
				//作り直すフラグを立てる
				node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
			}
			//部材を展開する
			CreateParts(0, null);

			//処理終了
			GC.KeepAlive(this);

			// After a non-empty collection this method always returns true.
			return true;
		}

		public int RootListup(FacilityEntity fent, ref List<List<DbEntity>[]> rootList, ref Dictionary<uint, EdaAttribute> EdaAttrDic)
		{
			// nodeDic records visited nodes so the upward walk stops if it reaches a node a second
			// time.
			Dictionary<ContainerNode, ContainerNode> nodeDic = new Dictionary<ContainerNode, ContainerNode>();

			ContainerNode node = fent.ContainerNode;
			nodeDic[node] = node;

			//節点（起点）リストの作成
			if (node.Parent is not null)
			{
				// The walk climbs parents until one is a junction. It stops without climbing at a
				// route parent that is not a poly pipe, and stops at a node with no parent.
				// GetRootNodes then starts from the node reached.
				while (node.Parent.Movement.IsJunction() is false)
				{
					//付根がルート管または修正管はその付根を起点とする
					if (node.Parent.Movement.IsRoute())
					{
						var pb = FindEntity(node.Parent.ID) as Pipe;
						if ((pb is null) || !pb.IsPolyPipe()) break;
					}

					if (nodeDic.ContainsKey(node.Parent)) break;
					node = node.Parent;
					nodeDic[node] = node;
					if (node.Parent is null)
					{
						break;
					}
				}
			}
			nodeDic.Clear();

			//根回り算定
			return GetRootNodes(node, ref rootList, ref EdaAttrDic);
		}
	}
}
