/*
 * Adjusts packings where facility nodes meet and changes the sizes and parts subsets of facility
 * elements inside this container. PackingUpdateSingle gathers main nodes around one entity's node
 * and hands them to PackingUpdate. For each node, PackingUpdate removes a chip entity, assigns a
 * packing part path, or shifts the node by a packing width. It then marks the node and rebuilds
 * parts with CreateParts. SetSize writes up to three named sizes, optionally widening the
 * selection with SetSize_Extend, which walks routes, splits them at wedge nodes and carries sizes
 * through reducing joints. CheckRefrigerantSubSet and CheckDuctSubSet swap parts subsets and then
 * call ReplacePointContainer.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity,IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Builds the node set for one entity and runs PackingUpdate on it. If fent is null or has
		/// no container node, the collection stays empty and PackingUpdate returns true without
		/// touching anything.
		/// </summary>
		public bool PackingUpdateSingle(FacilityEntity fent,bool reverse)
		{
			var collect=  new ContainerNodeCollection();
			if (fent != null)
			{
				var node = fent.GetContainerNode();
				if (node != null)
				{
					var nodes = new List<ContainerNode>();
					
					// A route node has packings at both of its ends, so the main nodes on the
					// parent side and the branch side are both taken. A non-route node is taken
					// only when its parts can be changed.
					if ( node.Movement.IsRoute())
					{
						nodes.Add(node.GetMainNodeOfParentSide());
						nodes.Add(node.GetMainNodeOfBranchSide());
					}
					else
					{
						if (node.Movement.CanChangeParts())
						{
							nodes.Add(node);
						}
					}
					foreach(var n in nodes)
					{
						var mainNode = n.GetMainNode();
						// When the main node's own parts cannot be changed, only the route that
						// contains the original node is relevant, so the loop below stops after
						// the first match.
						var isContainsOrgNode = mainNode != null && !mainNode.Movement.CanChangeParts();
						if (mainNode != null)
						{
							collect.Add(mainNode);
							// Connection indexes run over the parent connections and then the
							// branch connections, so each route leaving the main node is visited
							// once.
							for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; ++i)
							{
								var routeNodes = mainNode.GetNodesToRouteNode(i);
								// A list with a single node is skipped. Otherwise the last element
								// of the list is collected along with the main node.
								if (routeNodes != null &&
									routeNodes.Count > 1)
								{
									if (isContainsOrgNode)
									{
										if (routeNodes.Contains(node))
										{
											collect.Add(routeNodes[routeNodes.Count - 1]);
											break;
										}
									}
									else
									{
										collect.Add(routeNodes[routeNodes.Count - 1]);
									}
								}
							}
						}
					}
					
				}
			}
			GC.KeepAlive(this);
			return PackingUpdate(collect, reverse);
		}
		/// <summary>
		/// Returns true whether or not the collection held nodes. Backup is taken only when there
		/// is work to do, and every node that gets through the loop ends up flagged for packing
		/// remake before CreateParts runs once at the end.
		/// </summary>
		private bool PackingUpdate(ContainerNodeCollection nodeCollection, bool reverse)
		{
			if (nodeCollection != null && nodeCollection.Count > 0)
			{
				Backup();

				// The default width of 3 is used until IsUsePacking overwrites it for a purpose.
				var blockWidth = 3d;
				var isUsePacking = false;
				// The packing settings are looked up again only when the purpose ID changes from
				// the previous node. Because this starts at 0, a first node whose PurposeID is 0
				// keeps isUsePacking false and width 3 without a lookup.
				uint lastPurposeID = 0;
				// When the PackingBaseCenter setting is true, which is the default, every node
				// move below is skipped and only entities and part paths are changed.
				bool isUseConstructNormalOutside = ValleLia.Application.Settings.GetBoolean("PackingBaseCenter", true);
				
				foreach (ContainerNode node in nodeCollection)
				{
					if (lastPurposeID != node.PurposeID)
					{
						isUsePacking = IsUsePacking(node.PurposeID, ref blockWidth);
						lastPurposeID = node.PurposeID;
					}
					var mainNode = node;

					// Only proxy nodes, and main nodes that are chips, take part in packing
					// placement. Other nodes go straight to the chained-item refresh and flagging
					// below.
					if (mainNode.Movement.IsProxy() == true || (mainNode.IsMainNode() == true && mainNode.Movement.IsChip() == true))
					{
						if (IsModuleNodeAndRouteNode(mainNode))
						{
							// A module node that is also a route node is handled only at a module
							// boundary, and module pair flanges are skipped. The continue also
							// skips the RemakePacking flag for these nodes.
							if (IsBoundaryModuleNode(mainNode, false) == false) continue;
						}
						if (IsModulePairFlange(mainNode))
						{
							continue;
						}

						// Packing is not used for this purpose, so an existing chip entity is
						// deleted and the node ID cleared. When not center-based, the node is
						// first moved to the chained item's point on the parent side, or on branch
						// 0 when reverse is set.
						if (isUsePacking == false)
						{
							if (mainNode.ID != 0)
							{
								var ent = FindEntity(mainNode.ID) as FacilityEntity;
								if (ent != null)
								{
									if (ent.IsChip())
									{
										if (isUseConstructNormalOutside == false)
										{
											ChainedItem ditem = null;
											if (reverse == false)
											{
												ditem = GetChainedItem(mainNode.Parent, mainNode);
											}
											else
											{
												ditem = GetChainedItem(mainNode.get_Branch(0), mainNode);
											}
											if (ditem != null)
											{
												mainNode.Movement.Set(ditem.Point);
												mainNode.FlagOr = ContainerNode.WorkFlag.RemakeMove;
												TrimNode(mainNode);
											}
										}

										ent.Delete();
										mainNode.ID = 0;
									}
								}
							}
						}
						else
						{
							// ID 0 means no packing entity exists yet. The chained items on the
							// parent side (d1) and branch 0 (d2) are read, and for route
							// neighbours their type names are overwritten from the route's connect
							// info.
							if (mainNode.ID == 0)
							{
								var d1 = GetChainedItem(mainNode.Parent, mainNode);
								if (mainNode.Parent != null && mainNode.Parent.IsRoute() == true)
								{
									var cInfo = GetConnectInfo(mainNode.Parent, (PartsSubSet)null);
									if (cInfo != null)
									{
										d1.ConnectTypeName = cInfo.ConnectTypeName;
										d1.InsertTypeName = cInfo.InsertTypeName;
										d1.PipeTypeName = cInfo.PipeTypeName;
									}
								}
								var d2 = GetChainedItem(mainNode.get_Branch(0), mainNode);
								if (mainNode.get_Branch(0) != null && mainNode.get_Branch(0).IsRoute())
								{
									var cInfo = GetConnectInfo(mainNode.get_Branch(0), (PartsSubSet)null);
									if (cInfo != null)
									{
										d2.ConnectTypeName = cInfo.ConnectTypeName;
										d2.InsertTypeName = cInfo.InsertTypeName;
										d2.PipeTypeName = cInfo.PipeTypeName;
									}
								}
								// If the parent side yields no item, the branch-0 item becomes d1
								// and branch 1 supplies d2, which covers nodes that have two
								// branches instead of a parent.
								if (d1 == null)
								{
									d1 = d2;
									d2 = GetChainedItem(mainNode.get_Branch(1), mainNode);
									if (mainNode.get_Branch(1) != null && mainNode.get_Branch(1).IsRoute())
									{
										var cInfo = GetConnectInfo(mainNode.get_Branch(1), (PartsSubSet)null);
										if (cInfo != null)
										{
											d2.ConnectTypeName = cInfo.ConnectTypeName;
											d2.InsertTypeName = cInfo.InsertTypeName;
											d2.PipeTypeName = cInfo.PipeTypeName;
										}
									}
								}

								if (d1 != null && d2 != null)
								{
									// A packing part is assigned only when both sides are packing
									// connection types. The parts language comes from the parent's
									// entity, falls back to the branch-0 entity, and otherwise
									// keeps the default.
									if (d1.IsPackingConnectType() == true && d2.IsPackingConnectType() == true)
									{
										ChainedItem cd1 = null;
										if (mainNode.Parent != null)
										{
											cd1 = GetChainedItem(mainNode.Parent.ID, 1);
										}
										ChainedItem cd2 = GetChainedItem(mainNode.get_Branch(0).ID, 1);
										if (mainNode.get_Branch(0) != null)
										{
											cd2 = GetChainedItem(mainNode.get_Branch(0).ID, 1);
										}
										var definLang = ValleLia.Tools.PartsID.GetDefinLanguage();
										var zfent = FindFacilityEntity(mainNode.Parent);
										if (zfent == null)
										{
											zfent = FindFacilityEntity(mainNode.get_Branch(0));
											if (zfent != null)
											{
												//L型の場合
												definLang = zfent.PartsID.GetPartsLanguage();
											}
										}
										else
										{
											//フレア
											definLang = zfent.PartsID.GetPartsLanguage();
										}
										// The inner-packing part is chosen when both neighbouring
										// routes' items are flare connections, or when d1 itself
										// asks for an inner packing. Otherwise the regular packing
										// part is used.
										if ((cd1 != null && cd1.IsFlareConnectType() && (cd2 != null && cd2.IsFlareConnectType())) || d1.IsInnerPackingConnectType())
										{
											//フレアなら
											mainNode.SetWorkPath(d1.GetInnerPackingPartsID(definLang).FolderFullID);
										}
										else
										{
											mainNode.SetWorkPath(d1.GetPackingPartsID(definLang).FolderFullID);
										}
									}
									// Makes room for the new packing by moving the node half the
									// block width. For example, with a width of 3 the node moves
									// 1.5 along d1's vector, or along d2's vector when reverse is
									// set.
									if (isUseConstructNormalOutside == false)
									{
										ValleLia.Math.Point moveVector;
										if (reverse == false)
										{
											moveVector = d1.Vector * (blockWidth * 0.5);
											mainNode.Movement.Move(moveVector);
										}
										else
										{
											moveVector = d2.Vector * (blockWidth * 0.5);
											mainNode.Movement.Move(moveVector);
										}
										mainNode.FlagOr = ContainerNode.WorkFlag.RemakeMove;
										TrimNode(mainNode);
									}
								}
							}
							else
							{
								// An existing packing whose width differs from the current block
								// width is re-centred by half the difference. With a block width
								// of 3 and a packing width of 2, the node moves 0.5 along the
								// vector; with a packing width of 4 it moves by -0.5.
								if (isUseConstructNormalOutside == false)
								{
									var packing = FindEntity(mainNode.ID) as Packing;
									if (packing != null)
									{
										if (packing.Width.IsNearValue(blockWidth) == false)
										{
											ChainedItem d2 = null;
											if (reverse == false)
											{
												d2 = GetChainedItem(mainNode.Parent, mainNode);
											}
											else
											{
												d2 = GetChainedItem(mainNode.get_Branch(0), mainNode);
											}
											if (d2 != null)
											{
												var val = (blockWidth - packing.Width) * 0.5;
												var moveVector = d2.Vector * (val);
												mainNode.Movement.Move(moveVector);
												mainNode.FlagOr = ContainerNode.WorkFlag.RemakeMove;
												TrimNode(mainNode);
											}
										}
									}
								}
							}
						}
					}
					// For non-route nodes whose parts can change, the entity's chained items are
					// rebuilt so that they reflect the packing change. Joints are included only
					// when they are default length mutation joints.
					if (mainNode.Movement.IsRoute() == false)//経路，留め部は無視
					{
						if (mainNode.Movement.CanChangeParts() && !IsModuleNodeAndRouteNode(mainNode))
						{
							var changedFacilityEntity = FindFacilityEntity(mainNode);
							if (changedFacilityEntity != null)
							{
								if ((changedFacilityEntity as ValleLia.Entities.Facility.Joint) == null ||
									((ValleLia.Entities.Facility.Joint)changedFacilityEntity).IsDefaultLengthMutationJoint())
								{
									changedFacilityEntity.CreateChainedItem(false, false);
								}
							}
						}
					}
					mainNode.FlagOr = ContainerNode.WorkFlag.RemakePacking;
				}
				// Parts are rebuilt once for the whole collection, after every node has been
				// flagged.
				CreateParts(0, null);

				return true;
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Same as the full overload with extend set to true, so the size spreads along connected
		/// routes.
		/// </summary>
		public bool SetSize(ValleLia.Databases.DbEntities entities, string propertyName1, string propertyName2, string propertyName3, double size1, double size2, double size3)
		{
			return SetSize(entities, propertyName1, propertyName2, propertyName3, size1, size2, size3, true);
		}

		/// <summary>
		/// 要素のサイズ（冷媒配管なら液管・ガス管・高圧ガス管など、名前で指定）をまとめて変える。
		/// extend のときは、分岐・くさび・ジャンクションまで続く同じ系統のルートにも広げる（SetSize_Extend）。
		/// 名前が空か、サイズが0以下のものは変えない。継手はノードに作り直しの印を付け、部品の作成で追従させる。
		/// </summary>
		/// <returns>どれかの要素のサイズを変えたとき true</returns>
		public bool SetSize(ValleLia.Databases.DbEntities entities, string propertyName1, string propertyName2, string propertyName3, double size1, double size2, double size3, bool extend)
		{
			// Only facility entities that have a node in this container count. Keying by ID
			// collapses duplicate entries.
			if (entities == null || entities.Count == 0)
			{
				return false;
			}
			Dictionary<uint, FacilityEntity> fents = new Dictionary<uint, FacilityEntity>();
			foreach (ValleLia.Databases.DbEntity entity in entities.Values)
			{
				FacilityEntity fent = entity as FacilityEntity;
				if (fent != null && GetNode(fent.ID) != null)
				{
					fents[fent.ID] = fent;
				}
			}
			if (fents.Count == 0)
			{
				return false;
			}
			// Backup runs only after at least one usable entity is found, so a call that returns
			// false leaves no backup behind.
			this.Backup();
			Dictionary<uint, FacilityEntity> fentsWithJoint = new Dictionary<uint, FacilityEntity>();
			if (extend)
			{
				// With extend, fents is replaced by the routes reached in the walk, and
				// fentsWithJoint also receives the joints passed on the way.
				SetSize_Extend(ref fents, ref fentsWithJoint);
			}
			else
			{
				foreach (KeyValuePair<uint, FacilityEntity> pair in fents)
				{
					fentsWithJoint[pair.Key] = pair.Value;
				}
			}

			string[] names = new string[] { propertyName1, propertyName2, propertyName3 };
			double[] sizes = new double[] { size1, size2, size3 };
			bool changed = false;
			foreach (FacilityEntity fent in fents.Values)
			{
				for (int i = 0; i < names.Length; i++)
				{
					// A slot with an empty name or a size of 0 or less is left alone. For example,
					// passing size2 = 0 changes only the first and third properties.
					if (string.IsNullOrEmpty(names[i]) || sizes[i] <= 0.0)
					{
						continue;
					}
					if (fent.SetParameter(names[i], sizes[i].ToString()))
					{
						changed = true;
					}
				}
			}
			// Every collected node is flagged for a size remake, including joints whose own
			// parameters were not set. CreateParts runs only if at least one parameter actually
			// changed.
			foreach (FacilityEntity fent in fentsWithJoint.Values)
			{
				ContainerNode node = GetNode(fent.ID);
				if (node != null)
				{
					node.FlagOr = ContainerNode.WorkFlag.RemakeSize;
				}
			}
			if (changed)
			{
				CreateParts(0, null);
			}
			GC.KeepAlive(this);
			return changed;
		}
		/// <summary>
		/// Walks outward from each selected node along each of its connections. Plain nodes with at
		/// most two connections and no wedge are added as the walk passes them, and the walk moves
		/// on until it meets a stop condition. At a branching node it may split the route at a
		/// wedge, handle cleanouts, or carry sizes through a joint, and then it stops. On return,
		/// fents holds only the routes reached.
		/// </summary>
		void SetSize_Extend(ref Dictionary<uint, FacilityEntity> fents, ref Dictionary<uint, FacilityEntity> fentsWithJoint)
		{
			Dictionary<uint, FacilityEntity> outputs = new Dictionary<uint, FacilityEntity>();
			
			foreach (var key in fents.Keys)
			{
				// A key reached by an earlier walk is already in outputs and is not walked again.
				if (outputs.ContainsKey(key)) continue;
				var node = GetNode(key);
				if (node == null) continue;
				outputs[key] = fents[key];
				fentsWithJoint[key] = fents[key];
				for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; ++i)
				{
					ContainerNode prevNode = node;
					//最後のノードの特定
					var nextNode = node.get_Node(i);
					if (nextNode == null) continue;
					while(nextNode != null)//nextPair
					{
						// The walk stops at wedge nodes, at junctions, and at nodes that are
						// already collected or that were selected by the caller.
						if (nextNode.IsWedgeNode() || nextNode.Movement.IsJunction() ||
						outputs.ContainsKey(nextNode.ID) || fents.ContainsKey(nextNode.ID)) break;
						
						//along
						if (nextNode.ParentNodeCount + nextNode.BranchNodeCount > 2 || nextNode.HaveWedgeNode() == true)
						{
							//分岐
							//楔矢点で系統分割
							if (nextNode.Movement.IsRoute())
							{
								// Where a route carries wedge nodes, it is split at the nearest
								// wedge, and only the piece on the walking side joins the outputs.
								var changedFacilityEntity = SetSize_DivideByWedge(nextNode,prevNode);
								if (changedFacilityEntity != null)
								{
									outputs[changedFacilityEntity.ID] = changedFacilityEntity;

									fentsWithJoint[changedFacilityEntity.ID] = changedFacilityEntity;
								}
							}

							//サイズを伝播できるか確認
							var hanasiteYoriNodeInNextNode = nextNode.GetRouteNodeOfParentSide();
							// Sizes pass through a T shape directly. They pass through an X shape
							// only when the route on its parent side is already in outputs.
							if (nextNode.IsShapeT() ||( nextNode.IsShapeX() == true && hanasiteYoriNodeInNextNode !=null && outputs.ContainsKey(hanasiteYoriNodeInNextNode.ID) == true))
							{
								// When cleanouts hang off the joint, the joint and its cleanouts
								// are collected, with route cleanouts also put in outputs. A T
								// then continues the walk: through port 3 if the walk did not
								// arrive from there, otherwise through port 1 unless that is a
								// cleanout, in which case through port 2. Any other shape stops
								// the walk.
								var cleanouts = GetJointwithCleanoutNodes(nextNode, this.Database,false);
								//掃除口が付いている場合、サイズの設定はそちらで行なう
								if (cleanouts != null && cleanouts.Count > 0)
								{
									var containerFent = FindFacilityEntity(nextNode);
									if (containerFent != null)
									{
										fentsWithJoint[containerFent.ID] = containerFent;
									}
									for (int j = 0; j < cleanouts.Count; ++j)
									{
										var fnt = FindFacilityEntity(cleanouts[j]);
										if (fnt != null)
										{
											fentsWithJoint[fnt.ID] = fnt;
											if (cleanouts[j].Movement.IsRoute())
											{
												outputs[fnt.ID] = fnt;
											}
										}
									}
									//１，２が支線側なら
									if (nextNode.IsShapeT())
									{
										var freeNode = nextNode.GetNodeOfPortNoSide(3);
										if (object.ReferenceEquals(freeNode, prevNode) == false)
										{
											prevNode = nextNode;
											nextNode = freeNode;
											continue;
										}
										else
										{
											freeNode = nextNode.GetNodeOfPortNoSide(1);
											if (cleanouts.Contains(freeNode) == false)
											{
												prevNode = nextNode;
												nextNode = freeNode;
												continue;
											}
											else
											{
												prevNode = nextNode;
												nextNode = nextNode.GetNodeOfPortNoSide(2);
												continue;
											}
										}
									}
									break;
								}

								// A separator at the branch is flagged for a remake along with the
								// joints.
								var ent = FindFacilityEntity(nextNode);
								if (ent != null && ent.GetType() == typeof(Separator))
								{
									fentsWithJoint[ent.ID] = ent;
								}
							}
						}
						else
						{
							if (nextNode.ID != 0)
							{
								var alongEntity = FindFacilityEntity(nextNode);
								if (alongEntity != null)
								{
									if (nextNode.Movement.IsRoute())
									{
										outputs[alongEntity.ID] = alongEntity;
									}
									fentsWithJoint[alongEntity.ID] = alongEntity;
								}
							}
							// Steps one node further and keeps prevNode so that the next step goes
							// away from where the walk came from.
							var followingNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(prevNode);
							prevNode = nextNode;
							nextNode = followingNode;
							continue;
						}
						//経路の先へ移動する
						SetSize_ExpandAroundJoint(nextNode,prevNode, outputs, fentsWithJoint);
						break;
					}
				}
			}
			fents = outputs;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Picks the wedge node closest to the end of the route facing beforeNode. It uses the
		/// absolute component of each wedge origin's offset from that end along the route vector.
		/// For example, components of 3 and 7 select the wedge at 3. Returns null when the nearest
		/// wedge lies at the end itself.
		/// </summary>
		FacilityEntity SetSize_DivideByWedge(ContainerNode nextNode, ContainerNode beforeNode)
		{
			ValleLia.Math.Point int1 =new ValleLia.Math.Point();
			ValleLia.Math.Line line = nextNode.Movement.GetLine();
			// The end nearest to beforeNode is line.S when beforeNode is on the parent side, and
			// line.E otherwise.
			if (nextNode.IsParentSide(beforeNode)) int1 = line.S;
			else int1 = line.E;

			ContainerNode wedgeNode = null;
			ValleLia.Math.Point wedgeNodeInt1 = new ValleLia.Math.Point();
			double wedgeNodeInt1Length = 0.0;
			for (int i = 0; i < nextNode.ParentNodeCount + nextNode.BranchNodeCount; ++i)
			{
				if (!nextNode.get_Node(i).IsWedgeNode()) continue;
				if (wedgeNode == null)
				{
					var vect1 = nextNode.Movement.Vector;
					var orginPoint1 = nextNode.get_Node(i).Movement.OrignPoint;
					var zvect1 = int1 - orginPoint1;

					wedgeNodeInt1Length = zvect1.ComponentsOfVector(vect1);
					wedgeNodeInt1Length = System.Math.Abs(wedgeNodeInt1Length);
					wedgeNodeInt1 = nextNode.get_Node(i).Movement.OrignPoint;
					wedgeNode = nextNode.get_Node(i);
					if (wedgeNodeInt1Length.IsNearZero())
					{
						GC.KeepAlive(this);
						return null;
					}
				}
				else
				{
					var vect1 = nextNode.Movement.Vector;
					var orginPoint1 = nextNode.get_Node(i).Movement.OrignPoint;
					var zvect1 = int1 - orginPoint1;
					var wedgeNodeInt2 = zvect1.ComponentsOfVector(vect1);
					wedgeNodeInt2 = System.Math.Abs(wedgeNodeInt2);

					if (wedgeNodeInt2 < wedgeNodeInt1Length)
					{
						wedgeNodeInt1Length = wedgeNodeInt2;
						wedgeNodeInt1 = nextNode.get_Node(i).Movement.OrignPoint;
						if (wedgeNodeInt2.IsNearZero())
						{
							GC.KeepAlive(this);
							return null;
						}
						wedgeNode = nextNode.get_Node(i);
					}
				}
			}
			if (wedgeNode != null)
			{
				//端数の合っている箇所は系統分割しない
				if (wedgeNodeInt1Length.IsNearValue(line.Length()))
				{
					var rent0 = FindFacilityEntity(nextNode.ID);
					GC.KeepAlive(this);
					return rent0;
				}
				// The wedge origin is projected onto the route so that the split point lies on the
				// line.
				wedgeNodeInt1 = nextNode.Movement.GetOnLinePoint(wedgeNodeInt1);

				Backup();
				//wedgeNode をベースに分割
				var nodeProxy = DivideNode(nextNode, wedgeNodeInt1);
				//分割したポイントに近いproxyをrouteノードに
				ReplaceMovement(nodeProxy, "Proxy");
				var comp = "S";
				nodeProxy.Movement.Set(comp);

				// After the split, the other half gets its work size cleared. The half on
				// beforeNode's side is treated as the previous route, and its entity is what the
				// method returns.
				var nextRouteNode = GetRouteNode_OtherRouteNode(nodeProxy, nextNode);
				nextRouteNode.ClearWorkSize();
				ContainerNode prevRouteNode, thenRouteNode;
				if (nextNode.IsBranchOrParentSide(beforeNode) == true)
				{
					prevRouteNode = nextNode;
					thenRouteNode = nextRouteNode;
				}
				else
				{
					prevRouteNode = nextRouteNode;
					thenRouteNode = nextNode;
				}
				var target1 = prevRouteNode.ID;
				var rent1 = FindFacilityEntity(target1);
				// A wedge hanging on the parent side of the previous half is moved across to the
				// following half as a branch, which keeps the wedge on the part that is not
				// resized.
				if (wedgeNode.IsParentSide(prevRouteNode))
				{
					wedgeNode.RemoveOfNodeSide(prevRouteNode);
					prevRouteNode.RemoveOfNodeSide(wedgeNode);
					thenRouteNode.AddBranch(wedgeNode);
				}
				GC.KeepAlive(this);
				return rent1;
			}
			return null;
		}
		/// <returns>材料選択がない場合にはfalse</returns>
		bool CheckRefrigerantSubSet(bool triple, bool pair, Dictionary<uint, FacilityEntity> fents)
		{
			PartsSubSet subset = null;

			bool isReplace = false;
			foreach (FacilityEntity fent in fents.Values)
			{
				var fentSubset = fent.GetPartsSubSet();
				if (fentSubset != null)
				{
					//不要な材料でないとき
					if ((pair == true && fentSubset.IsRefrigerantPipe2() == true) ||
					(triple == true && fentSubset.IsRefrigerantPipe3() == true))
					{
						continue;
					}
					if (subset == null)
					{
						subset = GetRefrigerantSubSet(fentSubset, triple, pair);
					}
				}
				if (subset == null || subset.IsEmptyPipeParts() == true)
				{
					ValleLia.Application.Message.Stock.Error("指定された冷媒の材料が見つからなかったため、処理を中断しました。[材料の設定]で追加してください。");
					GC.KeepAlive(this);
					return false;
				}
				SetPartsSubSetID(subset.ID, fent);
				isReplace = true;
			}
			if (isReplace == true)
			{
				//サブセットに共通の処理のため

				DbEntities ents = new DbEntities();
				foreach (FacilityEntity fent in fents.Values)
				{
					ents.Add(fent);
				}
				// All passed entities, including skipped ones, are re-placed with a move remake.
				ReplacePointContainer(ents, ContainerNode.WorkFlag.RemakeMove, true, false, true, true);
			}
			return true;
		}
		/// <summary>
		/// Besides the selected entities, this also takes each neighbouring main node that shares
		/// the route's subset. A neighbour is left out when another of its routes already uses that
		/// subset, because the run continues past it. The size passed in is tagged with the
		/// rectangular or spiral duct category.
		/// </summary>
		bool CheckDuctSubSet(bool rect, Dictionary<uint, FacilityEntity> rfents, double size1,double size2)
		{
			ContainerNode routeNode;
			
			var subset = (PartsSubSet)null;
			bool isReplace = false;

			//通しのコネクトが終了する箇所は常にサイズを変更する
			//寸法による部材が入っていればＯＫ（なければ指定材料）
			Dictionary<uint, FacilityEntity> fents = new Dictionary<uint, FacilityEntity>();

			ValleLia.Entities.FacilityItems.Size size = new ValleLia.Entities.FacilityItems.Size();
			if (rect == true)
			{
				size.Category = "矩形ダクト系";
			}
			else
			{
				size.Category = "スパイラルダクト系";
			}
			size.Value1 = size1;
			size.Value2 = size2;

			foreach (var rfent in rfents.Values)
			{
				if(rfent.IsRoute())
				{
					routeNode = GetNode(rfent.ID);

					if (routeNode != null)
					{
						for (int j = 0; j < routeNode.ParentNodeCount + routeNode.BranchNodeCount; ++j)
						{
							var mainNode = routeNode.get_Node(j).GetMainNode();
							if (!rfents.ContainsKey(mainNode.ID))
							{
								if (routeNode.PartsSubSetID == mainNode.PartsSubSetID)
								{
									var isShortened = false;
									for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; ++i)
									{
										var zNode = mainNode.GetRouteNode(i);
										if (zNode != null && zNode.ID != routeNode.ID && zNode.PartsSubSetID == routeNode.PartsSubSetID)
										{
											isShortened = true;
											break;
										}
									}
									if (isShortened) continue;
									var rfent1 = FindFacilityEntity(mainNode);
									if (rfent1 != null)
									{
										fents[mainNode.ID] = rfent1;
									}
								}
							}
						}
					}
				}
			}
			foreach (var rfent in rfents.Values)
			{
				fents[rfent.ID] = rfent;
			}

			//通しを配る
			foreach (var fent in fents.Values)
			{
				var fentSubset = fent.GetPartsSubSet();
				if (fentSubset != null)
				{
					//long相当管以外、かつ矩形以外のダクトでないとき
					if (rect == false)
					{//矩形ダクト以外で取得
						// For spiral ducts, ducts that are not rectangular metal are already the
						// right kind and are skipped. For rectangular ducts, rectangular metal
						// ducts are skipped.
						if (fentSubset.IsDuct() == true && fentSubset.IsRectMetalDuct() == false) continue;
					}
					else
					{//矩形ダクトで取得
						if (fentSubset.IsRectMetalDuct() == true) continue;
					}

					if (subset == null)
					{
						subset = GetDuctSubSet(fentSubset.GetPipeLanguage(), rect);
					}
				}
				if (subset == null || subset.IsEmptyPipeParts() == true)
				{
					ValleLia.Application.Message.Stock.Error("指定されたダクトの材料が見つからなかったため、処理を中断しました。[材料の設定]で追加してください。");
					GC.KeepAlive(this);
					return false;
				}
				// A size1 of 0 means no size was given, so the purpose's default plan size is used
				// and the size is marked unfixed. If the purpose is null, no subset is set for
				// that entity, but isReplace still becomes true.
				if (size1 == 0)
				{
					var purpose = fent.GetPurpose();
					if(purpose!=null)
					{
						SetPartsSubSetID(subset.ID, fent, purpose.GetDefaultPlanSize(subset));
						fent.UnfixedSize = true;
					}
				}
				else
				{
					SetPartsSubSetID(subset.ID, fent, size);
					fent.UnfixedSize = false;
				}
				isReplace = true;
			}
			if (isReplace == true)
			{
				var ents = new DbEntities();
				foreach (var fent in fents.Values)
				{
					ents.Add(fent);
				}
				// Both a move remake and a size remake are requested, because the subset and the
				// dimensions both change.
				ReplacePointContainer(ents, 
					ContainerNode.WorkFlag.RemakeMove| ContainerNode.WorkFlag.RemakeSize, true, true, true,true);
			}
			return true;
		}
		/// <summary>
		/// Candidate subsets are limited to the original subset's pipe language and ranked by the
		/// document's stored subset order. The matching folder ID is tried first, then the pair or
		/// triple size category. If neither flag is set, the ID stays 0.
		/// </summary>
		PartsSubSet GetRefrigerantSubSet(PartsSubSet subset, bool triple, bool pair)
		{
			var language = subset.GetPipeLanguage();
			var stockPartsSubSetOrder = new ValleLia.Tools.PartsSubSetOrder();
			stockPartsSubSetOrder.Load(DocumentSettings);
			var ents = FindPartsSubSetEntities(language, FindEntities(typeof(ValleLia.Entities.Facility.PartsSubSet)));
			uint subSetId = 0;
			if (triple == true)
			{
				subSetId = GetSubsetFromFolderID(ents, stockPartsSubSetOrder, subset.GetRefrigerantPipe3FolderFullID());
				if (subSetId == 0)
				{
					subSetId = GetSubsetToSizeCategory(ents, stockPartsSubSetOrder, "冷媒トリプル管系", 0);
				}
			}
			else if (pair == true)
			{
				subSetId = GetSubsetFromFolderID(ents, stockPartsSubSetOrder, subset.GetRefrigerantPipe2FolderFullID());
				if (subSetId == 0)
				{
					subSetId = GetSubsetToSizeCategory(ents, stockPartsSubSetOrder, "冷媒ペア管系", 0);
				}
			}
			GC.KeepAlive(this);
			return FindEntity(subSetId) as ValleLia.Entities.Facility.PartsSubSet;
		}
		/// <summary>
		/// Same lookup as for refrigerant, but by duct category only, in the language the caller
		/// passes.
		/// </summary>
		PartsSubSet GetDuctSubSet(ValleLia.Tools.SpotPartsTreeLanguage language, bool rect)
		{
			var stockPartsSubSetOrder = new ValleLia.Tools.PartsSubSetOrder();
			stockPartsSubSetOrder.Load(DocumentSettings);
			var ents = FindPartsSubSetEntities(language, FindEntities(typeof(ValleLia.Entities.Facility.PartsSubSet)));
			uint subSetId;
			if(rect==true)
			{
				subSetId = GetSubsetToSizeCategory(ents, stockPartsSubSetOrder, "矩形ダクト系", 0);
			}
			else
			{
				subSetId = GetSubsetToSizeCategory(ents, stockPartsSubSetOrder, "スパイラルダクト系", 0);
			}
			GC.KeepAlive(this);
			return FindEntity(subSetId) as ValleLia.Entities.Facility.PartsSubSet;
		}
		/// <summary>
		/// 幅優先探索で対象物を抽出する（アウトプットのサイズを自動設定のキーにする）
		/// </summary>
		void SetSize_ExpandAroundJoint(ContainerNode nextNode, ContainerNode beforeNode,
										Dictionary<uint, FacilityEntity> outputs,
										Dictionary<uint, FacilityEntity> fentsWithJoint)
		{
			//check
			if (nextNode == null || beforeNode == null || outputs == null || nextNode.Movement.CanTurn() == false)
			{
				// Nothing is expanded when an argument is null or when the joint cannot turn.
				GC.KeepAlive(this);
				return;
			}
			//現在の流量が確定している場合も動かさない
			for (int j = 0; j < nextNode.ParentNodeCount + nextNode.BranchNodeCount; ++j)
			{
				// Each neighbour other than the one the walk came from is followed until it
				// reaches a node already in outputs or null. At each route it looks past it to the
				// next main node. That node must be able to turn, be an S shape with exactly two
				// connections, and have port items 1 and 2 whose sizes differ in the size table.
				// Otherwise that branch stops.
				var line2Node = nextNode.get_Node(j);
				if (object.ReferenceEquals(line2Node, beforeNode)) continue;
				if (outputs.ContainsKey(line2Node.ID)) continue;

				ContainerNode prevNode = nextNode;
				var array = new System.Collections.Generic.List<ContainerNode>();
				var node = line2Node;
				if (node != null)
				{
					while (outputs.ContainsKey(node.ID) == false)//nに予めサイズを与えていた場合のチェック
					{
						if (node.Movement.IsRoute() == true)
						{
							var prev = node.GetNodeToBranchingNodeOfOtherNodeSide(prevNode);
							if (prev == null) break;
							//最初のJointかどうか
							prev = prev.GetMainNode();
							if (prev.Movement.CanTurn() == false) break;
							//大きいサイズになる部材かどうか
							if (prev.Movement.ShapeType != "S" || prev.ParentNodeCount + prev.BranchNodeCount != 2) break;
							var prevFacilityEntity = FindFacilityEntity(prev);
							if (prevFacilityEntity == null || prevFacilityEntity.get_ChainedItem(1) == null || prevFacilityEntity.get_ChainedItem(2) == null ||
								//配管サイズが同じならば処理しない
								prevFacilityEntity.get_ChainedItem(1).IsEqualsSize(prevFacilityEntity.get_ChainedItem(2), ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings)) == true)
							{ break; }
							// The route's size comes from the opposite port of the reducer. A
							// route on port 1 takes item 2's size, and a route on port 2 takes
							// item 1's.
							var nextNode_Port1 = prev.GetRouteNodeOfPortNoSide(1);
							var nextNode_Port2 = prev.GetRouteNodeOfPortNoSide(2);
							ValleLia.Entities.FacilityItems.Size chainedItem;
							if (nextNode_Port1 != null && object.ReferenceEquals(nextNode_Port1, node) == true)
							{
								//サイズ（配管材料情報からトレースして取得する）
								chainedItem = prevFacilityEntity.get_ChainedItem(2).Size;
							}
							else if (nextNode_Port2 != null && object.ReferenceEquals(nextNode_Port2, node) == true)
							{
								//サイズ（配管材料情報からトレースして取得する）
								chainedItem = prevFacilityEntity.get_ChainedItem(1).Size;
							}
							else break;
							array.Add(node);
							//有効長さが変更する場合があるため変更する前に（モデルの変更前に）サイズ設定の影響範囲を抽出する
							fentsWithJoint[prevFacilityEntity.ID] = prevFacilityEntity;


							// Every route gathered so far on this branch is given the newest size,
							// so earlier ones are overwritten by the last size found.
							for (int i = 0; i < array.Count; ++i)
							{
								array[i].SetWorkSize(chainedItem);
							}

							var fent = FindFacilityEntity(node);
							if (fent != null)
							{
								outputs[node.ID] = fent;
								fentsWithJoint[node.ID] = fent;
							}
						}

						// The walk advances even after the node was added to outputs. The while
						// condition then tests the following node.
						var prevNode1 = node; 
						node = node.GetNodeToBranchingNodeOfOtherNodeSide(prevNode);
						prevNode = prevNode1;
						if (node == null) break;
					}
				}
			}
			GC.KeepAlive(this);
		}
	}
}
