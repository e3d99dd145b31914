/*
 * Keeps a tree of ContainerNode objects, reached through the Nodes root, in step with facility
 * entities, which are found by entity ID through GetNode. Each public setter calls Backup(), looks
 * up the node for an entity ID and changes its parts subset, purpose code, work path, shape type
 * or work flags. It then spreads the change to nearby nodes up to the next main node and marks
 * them with WorkFlag values. ChangeSize and the ReplaceContainer overloads follow the flagging
 * with CreateParts, which rebuilds the marked parts. GetSizeSwapRouteEntity and
 * GetWidthVectorForSizeSwapRouteEntity work as a pair to choose which Duct entities may swap size
 * across their width.
 */
using ValleLia.Math;
using System.Collections.Generic;
using System;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using ValleLia.Tools;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		//---------------------------------------------------------------
		// メンバ変数
		//---------------------------------------------------------------
		private ContainerNode nodes;

		[NonSerialized]
		private ContainerNodeDictionary nodeDictionaryForBuffering;
		[NonSerialized]
		private ContainerNodeDictionary nodeDictionary;
		[NonSerialized]
		public FacilityCommonAttribute CommonAttribute;  // 共通部項目
		[NonSerialized]
		public string CommandName;                       // 防火区画貫通処理で使用
		[NonSerialized]
		public Dictionary<UInt32, List<UInt32>> keepMarkHideDic;  // 消火栓情報（配管接続系)保持用

		public Container() 
			: base()
		{
			// Starts as an empty string, not null, on a newly constructed container.
			this.CommandName = "";
		}

		//---------------------------------------------------------------
		// プロパティ
		//---------------------------------------------------------------

		#region Accessor

		public ContainerNode Nodes
		{
			get
			{
				return this.nodes;
			}
			set
			{
				// Backup() runs before the root is replaced, so it sees the tree as it was before
				// the assignment; the getter never calls it.
				this.Backup();
				this.nodes = value;
			}
		}

		#endregion

		#region SetProperty

		#region PurposeID

		/// <summary>
		/// 用途コード設定
		/// </summary>
		/// <param name="purposeID"></param>
		/// <param name="entityID"></param>
		public void SetPurposeID(UInt32 purposeID, UInt32 entityID)
		{
			// Backup() runs even when the entity ID matches no node, and in that case nothing else
			// changes.
			this.Backup();

			ContainerNode node = this.GetNode(entityID);
			if (node != null)
			{
				node.PurposeID = purposeID;
				// The purpose code is passed on toward the parent side first and then to each
				// branch side in index order.
				this.SetPurposeIDNext(node, node.Parent, purposeID);
				for (int i = 0; i < node.BranchNodeCount; i++)
				{
					this.SetPurposeIDNext(node, node.GetBranch(i), purposeID);
				}
			}

			// Keeps this container reachable until the method has finished; most methods here end
			// the same way.
			GC.KeepAlive(this);
		}

		#endregion

		#region PartsSubSetID

		/// <summary>
		/// 部品サブセットｉｄ代入-shared
		/// </summary>
		/// <param name="partsSubSetID"></param>
		/// <param name="facilityEntity"></param>
		/// <param name="size"></param>
		public void SetPartsSubSetID(UInt32 partsSubSetID, FacilityEntity facilityEntity, Size size)
		{
			string path = null;
			// A null entity leaves the container untouched and skips Backup().
			if (facilityEntity != null)
			{
				this.Backup();
				ContainerNode node = this.GetNode(facilityEntity.ID);
				if (node != null)
				{
					// The node and its neighbours up to the next main node on every side take the
					// new subset ID first, even if a later step returns early.
					node.PartsSubSetID = partsSubSetID;
					this.SetPartsSubSetIDNext(node, node.Parent, partsSubSetID);
					for (int i = 0; i < node.BranchNodeCount; i++)
					{
						this.SetPartsSubSetIDNext(node, node.GetBranch(i), partsSubSetID);
					}
					// If the ID is not a PartsSubSet or it has no pipes, control skips to the
					// final SetPartsSubSetIDWorkPath call, which returns at once for a null
					// subset.
					PartsSubSet partsSubSet = this.FindEntity(partsSubSetID) as PartsSubSet;
					if ((partsSubSet != null) && (partsSubSet.Pipes != null) && (partsSubSet.Pipes.Count > 0))
					{
						// Route nodes get the full resize and reshape below; other nodes
						// (fittings) only get the shape-type swap in the else branch.
						if (node.Movement.IsRoute())
						{
							//CADPointerは非アクティブとなったSingleLine.SetSize()等を利用するために
							//SetSize()前にサイズをコピーしておきね
							Size beforeSize = new Size();
							// beforeSize keeps the entity's original size for the size-type
							// comparison and the vertical offset further down, while chosenSize is
							// changed.
							beforeSize.Copy(facilityEntity.Size);

							Size chosenSize = new Size();
							chosenSize.Copy(facilityEntity.Size);

							if (chosenSize != null)
							{
								path = null;
								// The first pipe of the subset supplies the shape type that the
								// node's movement takes from now on.
								partsSubSet.Pipes[0].GetShapeTypeFromAssembly(ref path);
								node.Movement.Set(path);

								//平置き配管の場合、配管サイズは配管の幅寸法+外装材寸法となる。
								//管路設定時のサイズは配管の幅寸法にて行っているため、ここで調整する
								var containerFacilityEntity = facilityEntity as ElRack;
								if (containerFacilityEntity != null)
								{
									//外装材寸法を取得
									var sideCoverSize = containerFacilityEntity.GetBusductSideCoverSize();
									//外装材寸法の固定部品を取得
									var fixBusductSizes = partsSubSet.Pipes[0].GetSizeAllFixBusduct();
									// Only one dimension is replaced. If W equals the side cover
									// size, W becomes the first fixed busduct key and H is not
									// checked. H is checked only when W does not match.
									if (sideCoverSize > 0 && fixBusductSizes.Count > 0)
									{
										if (chosenSize.W == sideCoverSize)       //幅
										{
											var fixBusduct = fixBusductSizes[0];
											chosenSize.W = fixBusduct.Key;
										}
										else if (chosenSize.H == sideCoverSize)  //高さ
										{
											var fixBusduct = fixBusductSizes[0];
											chosenSize.H = fixBusduct.Key;
										}
									}
								}

								// shape 中にサイズが見つからなければ、サイズのカテゴリを変えながら
								// shape 中のカテゴリの中から探す
								string category = null;
								if (partsSubSet.Pipes[0].GetSizeCategory(ref category))
								{
									// Sizes of the same type use FindPipe; a change of size type
									// uses FindPipeWithoutUnuse.
									string currentSizeType = UnusedSizeTable.GetSizeTypeName(beforeSize.Category);
									string category_type = UnusedSizeTable.GetSizeTypeName(category);
									chosenSize = chosenSize.ExchangeSizeCategory(Size.GetSizeTableByPartsSubSetChange(this.DocumentSettings), category);
									chosenSize.Category = category;

									PartsID pipeID;
									if (currentSizeType == category_type)
									{
										pipeID = partsSubSet.FindPipe(chosenSize);
									}
									else
									{
										pipeID = partsSubSet.FindPipeWithoutUnuse(chosenSize);
									}
									// If no pipe is found, or its parts item is missing, the
									// method returns with no work size set and no work path
									// updated. The subset IDs set above stay in place.
									if (pipeID != null && !pipeID.IsEmpty())
									{
										PartsItem pipePartsItem = this.GetPartsItem(pipeID);
										if(pipePartsItem == null)
										{
											return;
										}
										// With no explicit size, chosenSize is filled from the
										// matched parts item and its outside dimensions are
										// adjusted by duct kind; an explicit size is handled after
										// this block.
										if (size == null)
										{

											PartsSubSet.GetPipeSize(pipePartsItem, chosenSize);
											//長方形ダクトの配管幅は内法寸法と外形寸法の2つがあって
											//頂点算出等には外形寸法利用のため、外形寸法を調整する
											partsSubSet.UpdateRectDuctOutsize(chosenSize);
											//冷媒配管は外径寸法0
											partsSubSet.UpdateRefrigerantPipeOutSize(chosenSize);
											if (partsSubSet.IsCircleDuct())
											{
												// エンドの外形寸法をゼロに更新する
												chosenSize.ZeroOutSide();
											}
										}

										if (partsSubSet.Pipes[0].IsRectDuct())
										{
											// Looks at the nodes up to the main node on the parent
											// side and on the first branch side. Any of them whose
											// subset's first pipe is not a rectangular duct is
											// moved onto this subset.
											List<ContainerNode> parals = new List<ContainerNode>();
											if (node.Parent != null)
											{
												parals.AddRange(node.Parent.GetNodesToMainNodeOfOtherNodeSide(node));
											}
											if (node.GetBranch(0) != null)
											{
												parals.AddRange(node.GetBranch(0).GetNodesToMainNodeOfOtherNodeSide(node));
											}
											foreach (ContainerNode parallelNode in parals)
											{
												PartsSubSet parallelPartsSubSet = this.FindEntity(parallelNode.PartsSubSetID) as PartsSubSet;
												if (parallelPartsSubSet != null && parallelPartsSubSet.Pipes[0] != null && !parallelPartsSubSet.Pipes[0].IsRectDuct())
												{
													parallelNode.PartsSubSetID = partsSubSetID;

													parallelNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
													this.SetPartsSubSetIDWorkPath(parallelNode, facilityEntity, partsSubSet);
												}
											}
										}
									}
									else
									{
										GC.KeepAlive(this);
										return;
									}
								}

								// An explicit size wins over chosenSize. It is first filled from
								// the pipe FindPipe matches for it, and this happens even when no
								// size category was found.
								if (size != null)
								{
									PartsID pipeID = partsSubSet.FindPipe(size);
									PartsItem pipePartsItem = this.GetPartsItem(pipeID);
									if (pipePartsItem != null)
									{
										PartsSubSet.GetPipeSize(pipePartsItem, size);
									}
									chosenSize = size;
								}
								node.SetWorkSize(chosenSize);

								Point moveVector = node.Movement.Vector;
								// The vertical correction below applies only when the movement
								// vector is not near the XY plane.
								if (!moveVector.IsNearXY())
								{
									//42ダクトを44ダクトに変更した際に、実際にはM.lの寸法が44になっているにも関わらず
									//配管同士の中心を結ぶ線としては、42を、高さ分で半分足して44の配管を配置していて
									//それが実際の位置と差が出ている 1/2配管(42)+1/2配管(44) の距離だけ調整
									double vD = 0;
									// vD is half the change in outside width for rectangular ducts
									// when either size is cardboard; for busducts it is half the
									// change in H and replaces any width result. Example: a
									// busduct going from H 42 to H 44 gives vD = (42 - 44) * 0.5 =
									// -1, so v = +1 along Z.
									if (chosenSize.IsRectDuctCategory() && beforeSize.IsRectDuctCategory())
									{
										//長方形ダクトの場合
										if (chosenSize.IsRectCardboardDuctCategory() || beforeSize.IsRectCardboardDuctCategory())
											vD = (beforeSize.WOutside - chosenSize.WOutside) * 0.5;
									}
									if (chosenSize.IsElBusductCategory())
									{
										vD = (beforeSize.H - chosenSize.H) * 0.5;
									}
									if (!Calc.IsNearZero(vD)) // 不要な時は移動しなくていいように
									{
										Point v = -(Point.ZVector * vD);
										node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
										this.MoveNode(node, v);
									}
								}

								// intersectingNodes always holds the edited node and gains at most
								// one neighbour for each branch handled below.
								List<ContainerNode> intersectingNodes = new List<ContainerNode>();
								intersectingNodes.Add(node);

								// This runs when a rectangular duct becomes a non-rectangular
								// duct, or when the subset prefers the "T" shape. Branch 0 is
								// skipped and each later branch is rebuilt as a T through
								// WedgeToNode.
								if ((facilityEntity.Size.IsRectDuctCategory() && !chosenSize.IsRectDuctCategory() && chosenSize.IsDuctCategory())
									|| partsSubSet.GetPriorityType(chosenSize) == "T")
								{
									List<ContainerNode> otherNodes = new List<ContainerNode>();
									for (int i = 1; i < node.BranchNodeCount; i++)
									{
										otherNodes.Add(node.GetBranch(i));
									}

									for (int i = 0; i < otherNodes.Count; i++)
									{
										ContainerNode n = otherNodes[i];
										ContainerNode otherSideNode = n.GetWedgeBranchRouteNode();

										bool isBranchSide = true;
										if (otherSideNode != null)
										{
											isBranchSide = otherSideNode.IsBranchSide(n);
										}

										n.SetWorkShapeType("T");
										// If the branch had a wedge route node beyond it, the node
										// that takes the new subset is the main node on its far
										// side: the parent when n was not on its branch side,
										// otherwise its first branch.
										n = this.WedgeToNode(n, true, false);

										if (otherSideNode != null)
										{
											ContainerNode sideNode;
											if (!isBranchSide)
											{
												sideNode = otherSideNode.Parent;
											}
											else
											{
												sideNode = otherSideNode.GetBranch(0);
											}
											if (sideNode != null)
											{
												n = sideNode.GetMainNode();
											}
										}

										if (n != null)
										{
											n.PartsSubSetID = partsSubSetID;

											n.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
											this.SetPartsSubSetIDWorkPath(n, facilityEntity, partsSubSet);

											// Only the first neighbour that is not yet listed and
											// has a non-empty WorkSize is given the subset and
											// added; the loop then stops.
											for (int j = 0; j < n.ParentNodeCount + n.BranchNodeCount; j++)
											{
												if (intersectingNodes.Contains(n.GetNode(j)) || n.GetNode(j).WorkSize == null || n.GetNode(j).WorkSize.Count <= 0)
												{
													continue;
												}
												n.GetNode(j).PartsSubSetID = partsSubSetID;
												n.GetNode(j).FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
												intersectingNodes.Add(n.GetNode(j));
												break;
											}
										}
									}
								}
								foreach (ContainerNode n in intersectingNodes)
								{
									//分岐数5以上になると、直線ダクトが含まれた配管にする（Duct＋Duct＋5Ｔ等）
									if (chosenSize.IsDuctCategory() && chosenSize.IsPipeType())
									{
										//同じ経路の同一の結合形状のノードの一端が長方形になっていれば、ノードのオリジンを要素の一番端に移動する
										for (int i = 0; i < n.ParentNodeCount + n.BranchNodeCount; i += n.ParentNodeCount - 1 + n.BranchNodeCount)
										{
											// Checks each main node at the end of this node. It is
											// moved only if every neighbour of that main node
											// reaches a route node through more than one node, and
											// the last node on that path has a non-empty WorkSize.
											ContainerNode mainNode = n.GetNode(i).GetMainNode();
											if (mainNode != null)
											{
												bool isCheck = true;
												for (int j = 0; j < mainNode.ParentNodeCount + mainNode.BranchNodeCount; j++)
												{
													if (!isCheck)
													{
														break;
													}
													List<ContainerNode> routesToMainNode = mainNode.GetNode(j).GetNodesToRouteNodeOfOtherNodeSide(mainNode);
													if ((routesToMainNode != null) && (routesToMainNode.Count > 1))
													{
														if ((routesToMainNode[routesToMainNode.Count - 1].WorkSize == null) || (routesToMainNode[routesToMainNode.Count - 1].WorkSize.Count == 0))
														{
															isCheck = false;
														}
													}
													else
													{
														isCheck = false;
													}
												}
												if (!isCheck)
												{
													continue;
												}
												// After ReplaceOrignPoint the main node and any node
												// it returns are flagged for attribute rebuild.
												ContainerNode rtnovrNode = this.ReplaceOrignPoint(mainNode);

												mainNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
												if (rtnovrNode != null)
												{
													rtnovrNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
												}
											}
										}
									}
									//形状が流動的な場合で、経路の端部に直線方向に置き換え可能なベンド部品がある場合
									if (partsSubSet.Pipes[0].IsShapeFlexible())
									{
										// The step ParentNodeCount - 1 + BranchNodeCount visits
										// only the first and last neighbours. Example: 1 parent
										// and 2 branches gives a count of 3 and a step of 2, so i
										// takes 0 and then 2.
										for (int i = 0; i < n.ParentNodeCount + n.BranchNodeCount; i += n.ParentNodeCount - 1 + n.BranchNodeCount)
										{
											List<ContainerNode> nodesToRoute = new List<ContainerNode>();
											ContainerNode beforeNode = n;
											ContainerNode afterNode = n.GetNode(i);

											if (afterNode != null)
											{
												bool isEnded = false;
												// The walk goes out from n through changeable,
												// turnable bends and ends at the first route node or
												// a dead end. If it stops at any other kind of node,
												// the collected list is cleared.
												while (afterNode.Movement.IsRoute() || (afterNode.Movement.CanChangeParts() && afterNode.Movement.CanTurn()))
												{
													nodesToRoute.Add(afterNode);

													if (nodesToRoute[nodesToRoute.Count - 1].Movement.IsRoute())
													{
														isEnded = true;
														break;
													}

													afterNode = nodesToRoute[nodesToRoute.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(beforeNode);
													beforeNode = nodesToRoute[nodesToRoute.Count - 1];

													if (afterNode == null)
													{
														isEnded = true;
														break;
													}
												}
												if (!isEnded)
												{
													nodesToRoute.Clear();
												}
											}

											// ベンド等の後に最後の経路が見つかる　それがサイズと一致するならベンド削除
											// 最後の経路ベクトルと一致しているなら

											if (nodesToRoute != null && nodesToRoute.Count > 1 && nodesToRoute[nodesToRoute.Count - 1].WorkSize != null && nodesToRoute[nodesToRoute.Count - 1].WorkSize.Count > 0)
											{
												// The bends are removed only when the route reached
												// at the end has the chosen size and its last
												// segment runs parallel to the first segment out of
												// n, so a straight run can take their place.
												Size routesize = new Size();
												routesize.Copy(nodesToRoute[nodesToRoute.Count - 1].WorkSize.Peek());
												if (routesize.IsEquals(chosenSize, Size.GetSizeTable(this.DocumentSettings)))
												{
													Point vecs = n.GetVector(nodesToRoute[0]);
													int i1 = nodesToRoute.Count - 2;
													int i2 = nodesToRoute.Count - 1;
													Point vecr = nodesToRoute[i2].GetVector(nodesToRoute[i1]);

													if (vecs.IsParallel(vecr))
													{
														while (nodesToRoute.Count > 0)
														{
															// Every collected node is removed in order from the
															// one nearest n, the final route node included. Any
															// non-route node left at that side is then trimmed
															// at its origin point.
															this.RemoveNode(n, nodesToRoute[0]);
															nodesToRoute.RemoveAt(0);
														}

														ContainerNode node1 = n.GetNode(i);
														if (node1 != null && !node1.Movement.IsRoute())
														{
															Point position = node1.Movement.OrignPoint;
															this.TrimNode(n, node1, position);
														}
													}
												}
											}
										}
									}
								}
							}
						}
						else
						{
							// 途中で経路属性が変更された場合はどうするか
							// 今のところ、直線ダクトでTを選択した場合のみ対応
							// この場合、単体取り寄せなので変更要素の周囲も変更する。
							string shape_result = node.Movement.ShapeType.Substring(0, 1);
							Size beforeSize = null;
							if (shape_result == "B")
							{
								// shape "B"は、すでに経路から分岐しているので形状を取得できない
								// これを取得するのに経路要素へ遡り、shapeType取得する
								ContainerNode branchRoute = node.GetWedgeParentRouteNode();
								if (branchRoute != null)
									beforeSize = GetSize(branchRoute, null);
							}
							string settypeRes;
							// A size from the parent route of a "B" node takes precedence.
							// Otherwise the priority type comes from the entity's chained items.
							if (beforeSize != null)
							{
								settypeRes = partsSubSet.GetPriorityType(beforeSize);
							}
							else
							{
								settypeRes = partsSubSet.GetPriorityType(facilityEntity.ChainedItems);
							}
							if (!string.IsNullOrEmpty(settypeRes))
							{
								if (shape_result == "B" && settypeRes == "T")
								{
									node.SetWorkShapeType("T");
									ContainerNode val1 = WedgeToNode(node, true, false);
									if (val1 != null)
									{
										val1.PartsSubSetID = partsSubSetID;
										val1.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
									}
								}
								else if (shape_result == "T" || shape_result == "Y" || shape_result == "X" || shape_result == "Z")
								{
									if (settypeRes == "B")
									{
										node.SetWorkShapeType("B");
										ContainerNode val1 = WedgeToNode(node, true, false);
										if (val1 != null)
										{
											val1.PartsSubSetID = partsSubSetID;
											val1.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
										}
									}
								}
							}

							// 裁断母線としてE型を追加する際にここに来る。
							// その際、運動学ノードが子要素のせいで裁断母線の終点より後ろに配置計算される
							// 当該条件のときはここで移動計算しておく
							if (shape_result == "X" && partsSubSet.IsElFixSizeBusduct()) 
							{
								// X-shaped nodes in a fixed-size busduct subset are also flagged
								// for a shape rebuild.
								node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
							}
						}
					}
					// Runs on every path that does not return early, for route and non-route nodes
					// alike.
					this.SetPartsSubSetIDWorkPath(node, facilityEntity, partsSubSet);
				}
			}
		}

		/// <summary>
		/// Same as passing a null size, so the pipe size comes from the chosen parts item.
		/// </summary>
		public void SetPartsSubSetID(UInt32 partsSubSetID, FacilityEntity facilityEntity)
		{
			this.SetPartsSubSetID(partsSubSetID, facilityEntity, null);
		}

		/// <summary>
		/// node から next の側へ、次の主ノードまでのノードに部品セットを付け替える。
		/// 部品を変えられない主ノード（機器など）は自分の部品セットのまま。
		/// </summary>
		private void SetPartsSubSetIDNext(ContainerNode node, ContainerNode next, UInt32 partsSubSetID)
		{
			// A null end, or no path to a main node, leaves everything unchanged.
			if (node == null || next == null)
			{
				return;
			}
			List<ContainerNode> nodes = next.GetNodesToMainNodeOfOtherNodeSide(node);
			if (nodes == null)
			{
				return;
			}
			foreach (ContainerNode n in nodes)
			{
				if (object.ReferenceEquals(n, node))
				{
					continue;
				}
				// Non-route nodes whose parts cannot change, such as equipment, keep their own
				// subset.
				if (!n.Movement.IsRoute() && !n.Movement.CanChangeParts())
				{
					continue;
				}
				// Only nodes whose ID really changes are flagged, so applying the same subset
				// again triggers no rebuild.
				if (n.PartsSubSetID != partsSubSetID)
				{
					n.PartsSubSetID = partsSubSetID;
					n.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 部品セットを付け替えたノードの作業パス: ルートは新しい部品セットの直管フォルダ（ノードのサイズで）にし、
		/// 属性の作り直しを立てる。
		/// </summary>
		private void SetPartsSubSetIDWorkPath(ContainerNode node, FacilityEntity facilityEntity, PartsSubSet partsSubSet)
		{
			if (node == null || partsSubSet == null)
			{
				return;
			}
			if (node.Movement.IsRoute())
			{
				// The folder is chosen by the node's size. An empty result leaves the old work
				// path as it was, but the rebuild flag is still set.
				string folderFullID = partsSubSet.GetPipeFolderFullID(GetSize(node, facilityEntity));
				if (!string.IsNullOrEmpty(folderFullID))
				{
					node.SetWorkFullPath(folderFullID);
				}
			}
			node.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
			GC.KeepAlive(this);
		}

		#endregion

		#region WorkPath

		/// <summary>
		/// The path and shape type are set before WedgeToNode rebuilds the node with them; an
		/// unknown ID changes nothing after Backup().
		/// </summary>
		public void SetWorkPath(string path, string shapeType, UInt32 entityID)
		{
			this.Backup();

			ContainerNode node = this.GetNode(entityID);
			if (node != null)
			{
				node.SetWorkPath(path);
				node.SetWorkShapeType(shapeType);
				this.WedgeToNode(node);
			}
		}

		#endregion

		#region WorkFlag

		public void SetWorkFlag(ContainerNode.WorkFlag flag, UInt32 entityID)
		{
			this.Backup();

			ContainerNode node = this.GetNode(entityID);
			if (node != null)
			{
				node.FlagOr = flag;
			}

			GC.KeepAlive(this);
		}

		#region Remake

		/// <summary>
		/// Works in three passes over the same entities, and their order matters. Pass 1 clears the
		/// old flags when the request is RemakeAttribute. Pass 2 marks the nodes around each
		/// entity's node. Pass 3, only for parameter changes, clears the flag on each non-route
		/// entity node again.
		/// </summary>
		public void SetRemakeFlagContainer(DbEntities entities, ContainerNode.WorkFlag workFlag, Boolean isParameterChange)
		{
			this.Backup();

			if (entities != null && 0 != entities.Count)
			{
				if (ContainerNode.WorkFlag.RemakeAttribute == workFlag)
				{
					// 再配置フラグにしたノードに対してしか再配置フラグを設定しないので、他のフラグが不要
					foreach (DbEntity entity in entities.Values)
					{
						ContainerNode node = this.GetNode(entity.ID);
						if (node != null)
						{
							node.Flag = ContainerNode.WorkFlag.None;
						}
					}
				}

				// 更新する前処理だから、最終形状ではスパゲッティの可能性あるので
				// 再配置対象フラグだけを設定（operator |=)する
				foreach (DbEntity entity in entities.Values)
				{
					ContainerNode node = this.GetNode(entity.ID);
					if (node != null)
					{
						// For a parameter change the requested workFlag is ignored: only
						// module-and-route nodes mark their surroundings, and always with
						// RemakeAttribute.
						if (isParameterChange)
						{
							if (IsModuleNodeAndRouteNode(node))
							{
								//root以外のbranchの始点と終点の再配置
								node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeAttribute);
							}
						}
						else
						{
							node.SetRemakeFlag_AroundNode(workFlag);
						}
					}
				}

				// 表面君変更で、管路属性の第２分岐以降の経路要素を選択できた場合
				// 再配置確定フラグのお掃除。
				if (isParameterChange)
				{
					foreach (DbEntity entity in entities.Values)
					{
						ContainerNode node = this.GetNode(entity.ID);
						if (null != node && !node.IsRoute())
						{
							node.Flag = ContainerNode.WorkFlag.None;
						}
					}
				}
				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}

		public void SetRemakeFlagContainer(DbEntities entities, ContainerNode.WorkFlag workFlag)
		{
			this.SetRemakeFlagContainer(entities, workFlag, false);
		}

		public void SetRemakeFlagContainer(UInt32 entityID, ContainerNode.WorkFlag workFlag)
		{
			this.Backup();

			ContainerNode node = this.GetNode(entityID);
			if (node != null)
			{
				node.SetRemakeFlag_AroundNode(workFlag);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns true, meaning nothing to do, for a null entity, an unknown node, a flexible node
		/// or a shape that is not a matching step. Backup() runs only when routes will actually
		/// move.
		/// </summary>
		public Boolean MoveRoutesForMatchStepContainer(FacilityEntity entity, String newShapeType)
		{
			if (entity == null)
			{
				return true;
			}

			ContainerNode node = this.GetNode(entity.ID);
			if (node == null)
			{
				GC.KeepAlive(this);
				return true;
			}

			if (node.Movement.IsFlexible())
			{
				GC.KeepAlive(this);
				return true;
			}

			if (!node.IsMatchStepCombine(newShapeType))
			{
				GC.KeepAlive(this);
				return true;
			}
			this.Backup();

			return this.MoveRoutesForMatchStep(node, entity);
		}

		#endregion

		#endregion

		#endregion

		#region Other Methods
		/// <summary>
		/// 平行移動
		/// ベースノードと移動前ビフォアノードから、次のノード、再次のノードを更に移動
		/// </summary>
		/// <param name="baseNode">ベースノード1</param>
		/// <param name="beforeNode">移動前ビフォアノード</param>
		/// <param name="moveVector">移動ベクトル</param>
		public void MoveStraightNodes(ContainerNode baseNode, ContainerNode beforeNode, Point moveVector)
		{
			// baseNode itself is not moved. Each parallel node beyond it, on the side away from
			// beforeNode, is moved by moveVector in turn until no parallel node remains.
			this.Backup();

			ContainerNode move = baseNode.GetParallelNodeWithBranchingNodeOfOtherNodeSide(beforeNode);
			ContainerNode before = baseNode;
			if (move != null)
			{
				do
				{
					this.MoveNode(move, moveVector);
					ContainerNode temp = move;

					move = move.GetParallelNodeWithBranchingNodeOfOtherNodeSide(before);
					before = temp;

				} while (move != null);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns false only for a null entity. CreateParts still runs with the size when the node
		/// is missing or its size is locked.
		/// </summary>
		public Boolean ChangeSize(FacilityEntity entity, Size size)
		{
			if (entity == null)
			{
				return false;
			}
			this.Backup();

			ContainerNode node = this.GetNode(entity.ID);
			if (node != null)
			{
				//トラ溶接のサイズ変更は許可しない
				if (node.Movement.CanChangeSize())
				{
					node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.FlagOr);
					node.SetWorkSize(size);
					entity.Set(size);
				}
			}

			// 部品再選択
			this.CreateParts(0, size);

			return true;
		}

		public Boolean ReplaceContainer(DbEntities entities, ContainerNode.WorkFlag workFlag, Boolean separateParts)
		{
			// Flags are set before CreateParts, and separated parts are rebuilt only after the
			// main rebuild.
			this.Backup();

			this.SetRemakeFlagContainer(entities, workFlag);
			this.CreateParts(0, null);

			if (separateParts)
			{
				this.SeparateCreateParts();
			}

			return true;
		}

		public Boolean ReplaceContainer(DbEntities entities, ContainerNode.WorkFlag workFlag)
		{
			return this.ReplaceContainer(entities, workFlag, false);
		}

		public Boolean ReplaceContainer(UInt32 entityID, ContainerNode.WorkFlag workFlag)
		{
			// An unknown ID returns false before Backup(), so nothing is recorded or changed.
			ContainerNode node = this.GetNode(entityID);
			if (node == null)
			{
				return false;
			}
			this.Backup();

			node.SetRemakeFlag_AroundNode(workFlag);

			// 部品再選択
			this.CreateParts(0, null);

			return true;
		}
		#endregion

		public FacilityEntity GetRouteEntity()
		{
			ContainerNode node = this.Nodes;
			if (node == null)
			{
				return null;
			}
			// A root that is itself a route resolves straight to its entity; otherwise the search
			// goes through the root's main node.
			if (node.Movement.IsRoute())
			{
				GC.KeepAlive(this);
				return this.FindFacilityEntity(node);
			}
			// メインノードを取得して管路要素を探す
			node = node.GetMainNode();
			if (node == null)
			{
				GC.KeepAlive(this);
				return null;
			}

			// The route node at index 0 is used only when it exists.
			ContainerNode routeNode = node.GetRouteNode(0);
			if (routeNode != null && routeNode.Movement.IsRoute())
			{
				GC.KeepAlive(this);
				return this.FindFacilityEntity(routeNode);
			}
			return null;
		}

		/// <summary>
		/// 異なるサイズへ取り寄せしたいrouteを返却
		/// </summary>
		/// <returns></returns>
		public DbEntities GetSizeSwapRouteEntity(DbEntities entities)
		{
			// Null or empty input gives a new empty collection, never null.
			if (entities == null || 0 == entities.Count)
			{
				GC.KeepAlive(this);
				return new DbEntities();
			}

			// Route entities lying on each selected SingleLine are gathered first, so ducts drawn
			// as single lines also count as selected during the width search.
			DbEntities singleToDoubleRouteEnts = new DbEntities();
			foreach (DbEntity ent in entities.Values)
			{
				var singleLine = ent as SingleLine;
				if (singleLine != null)
				{
					singleToDoubleRouteEnts.Add(singleLine.GetOnLineRouteEntities());
				}
			}

			List<ContainerNode> nodes = null;
			DbEntities returnEnts = new DbEntities();
			UInt32Collection checkIDs = new UInt32Collection();
			Point w_Vector = new Point();

			foreach (DbEntity ent in entities.Values)
			{
				if (checkIDs.Contains(ent.ID))
				{
					continue;
				}
				nodes = null;

				//詳細図Ｕ字はすべてを横取り寄せを実施したいので、duct/IRだけを収集して対応
				var duct = ent as Duct;
				// Entities that are not Ducts pass a null duct, which yields false and no nodes.
				bool okStatus = this.GetWidthVectorForSizeSwapRouteEntity(duct, entities, singleToDoubleRouteEnts, ref w_Vector, ref nodes);

				if (nodes != null)
				{
					foreach (ContainerNode node in nodes)
					{
						// Every parallel node found is recorded, so later entities in the same
						// parallel set are skipped.
						if (node.ID != 0 && !checkIDs.Contains(node.ID))
						{
							checkIDs.Add(node.ID);
						}
						if (okStatus && node.Movement.IsRoute())
						{
							if (entities.Contains(node.ID))
							{
								// The exact type test excludes subclasses of Duct. A duct is
								// returned only when the width vector lies more along its normal
								// than along its Y vector. For example, components of 0 and 1
								// select it, and 1 and 0 do not.
								if (entities[node.ID].GetType() == typeof(Duct))
								{
									//横方向取り寄せはしない                                                            
									Point v_Vector = node.Movement.YVector;
									double valvavanZ = System.Math.Abs(w_Vector.ComponentsOfVector(v_Vector));
									Point n_Vector = node.Movement.Normal;
									if (valvavanZ < System.Math.Abs(w_Vector.ComponentsOfVector(n_Vector)))
									{
										returnEnts.Add(entities[node.ID]);
									}
								}
							}
						}
					}
				}
			}

			checkIDs.Clear();

			//Ph2.データが2重になって選択されている。
			foreach (DbEntity ent in entities.Values)
			{
				if (checkIDs.Contains(ent.ID))
				{
					continue;
				}

				// A single line stands in for its double-line duct. A null duct makes the width
				// search return false, so PartsAlignmentInfo is never read for it.
				if (ent is SingleLine singleLine)
				{
					var duct = singleLine.GetDoubleRoute() as Duct;
					bool okStatus = this.GetWidthVectorForSizeSwapRouteEntity(duct, entities, singleToDoubleRouteEnts, ref w_Vector, ref nodes);
					if (okStatus)
					{
						//横方向取り寄せはしない                                                            
						Point v_Vector = duct.PartsAlignmentInfo.YVector;
						double valvavanZ = System.Math.Abs(w_Vector.ComponentsOfVector(v_Vector));
						if (valvavanZ < System.Math.Abs(w_Vector.ComponentsOfVector(duct.PartsAlignmentInfo.Normal)))
						{
							returnEnts.Add(ent);
						}
					}
				}
			}

			GC.KeepAlive(this);

			return returnEnts;
		}

		//返却はBooleanのみ、引数に最適方向ベクトルとスリムNodeリストを参照設定で取得（訂正、先頭Nodeからの方向ベクトルの取得が意味不明だったので先頭Nodeから全棒処理）
		public Boolean GetWidthVectorForSizeSwapRouteEntity(Duct duct, DbEntities entities, DbEntities singleToDoubleRouteEnts, ref Point w_Vector, ref List<ContainerNode> nodes)
		{
			bool status = false;
			// Both outputs are reset first. nodes stays null unless the duct is vertical and has a
			// node, and it may be filled even when the result is false.
			w_Vector = new Point(0, 0, 0);
			nodes = null;

			if (duct != null)
			{
				//括弧の絡まる配管の方向は管路平面方向のベクトルにしないと括弧突き出しになる。
				//Offsetは括弧はないけれども丁度配管が水平方向に走るので平面方向にしないと木の字になる。
				//サイズが一致しなかったり、エンドプレートが差し込みたたみでも水平方向が基本となる
				if (duct.IsVerticalRoute())
				{				
					var node = this.GetNode(duct.ID);
					if (node != null)
					{
						nodes = node.GetParallel();
						List<ContainerNode> validVerNodes = new List<ContainerNode>();
						// A parallel set needs more than one node; otherwise the result is false.
						if (nodes != null && nodes.Count > 1)
						{
							foreach (ContainerNode n in nodes)
							{
								if (!n.Movement.IsRoute() && n.IsMainNode())
								{
									for (int i = 0; i < n.ParentNodeCount + n.BranchNodeCount; i++)
									{
										var routeNode = n.GetRouteNode(i);
										if (routeNode != null && !routeNode.Movement.IsVertical())
										{
											//取り寄せではWダクトのH方向からW方向に調整可能。（ただし経路要素が横であること）
											if (entities.Contains(routeNode.ID) && entities[routeNode.ID].GetType() == typeof(Duct)
												|| singleToDoubleRouteEnts.Contains(routeNode.ID) && singleToDoubleRouteEnts[routeNode.ID].GetType() == typeof(Duct))
											{
												validVerNodes.Add(routeNode);
											}
										}
									}
								}
							}
							if (validVerNodes.Count > 0)
							{
								Point v_Vector = validVerNodes[0].Movement.YVector;
								w_Vector = v_Vector;
								Point normal = validVerNodes[0].Movement.Normal;
								// The first valid neighbour's Y vector is used, replaced by its
								// normal when the normal has almost no Z component.
								if (Calc.IsNearZero(normal.Z))
								{
									Point n_Vector = validVerNodes[0].Movement.Normal;
									w_Vector = n_Vector;
								}
								status = true;  //横方向からでも括弧を無理矢理突き出している場合がるのでどっちみち取り寄せは良しとする。
							}
							else //括弧の絡まらない配管でそれに平行する配管で括弧に絡むのがあると、そちらに取り寄せ替えすると括弧が配管ではない方向に突き出てしまう。
							{
								// Without such neighbours, the Y vector of the first parallel
								// route node in either set is used.
								foreach (ContainerNode n in nodes)
								{
									if (n.Movement.IsRoute()
										&& (entities.Contains(n.ID)
										|| singleToDoubleRouteEnts.Contains(n.ID)))
									{
										Point v_Vector = n.Movement.YVector;
										w_Vector = v_Vector;
										status = true;
										break;
									}
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return status;
		}
	}
}
