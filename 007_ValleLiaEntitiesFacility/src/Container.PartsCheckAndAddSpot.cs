/*
 * These partial Container methods check the parts placed on the node graph and place new parts on
 * it. CheckFindSubsetJoint compares the part on a node (or on each neighbour of a proxy main node)
 * with what its PartsSubSet.Find lookup returns. PartsCheck walks every node, sorting route nodes
 * from part nodes, and either ORs ErrorCode flags or, when the caller passes lists or a
 * dictionary, records the offending nodes there. CorrectionToExternalEdgeNode moves or reconnects
 * the parts at a route end that has one link. The AddSpot methods create an entity at a node,
 * build its ports, and decide replacement and which node to use.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using View = ValleLia.Math.View;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// パーツサブセットから検索した部品と配置されている部品が一致するか調べる。
		/// </summary>
		/// <param name="panelPartsID">スライド選択したパーツID、配置終了時は、未定義</param>
		/// <param name="both">一致しない場合に指定パーツIDのフォルダも確認するかどうか</param>
		/// <returns></returns>
		private bool CheckFindSubsetJoint(ContainerNode node, PartsID panelPartsID, bool both, ref bool isDeleteEnt)
		{
			// Reset first so that every early return leaves it false; it only becomes true in
			// both-mode when a part matches and a panel part ID is given.
			isDeleteEnt = false;

			// A null node counts as a mismatch, while the shape and cut-length cases below always
			// pass.
			if (node == null)
				return false;

			//配置局所補強は、必ず配置
			if (node.Movement.IsNotch())
				return true;

			// Nodes that cannot move on a route fail before the shape type is even read.
			if (!node.Movement.CanMoveOnRouteM())
				return false;

			//形状タイプがS以外の部品は、常に配置、検索しない
			if (node.Movement.ShapeType != "S")
				return true;

			// Cut-length nodes pass without any subset lookup.
			if(IsCutLengthNode(this.Database,node))
				return true;

			//スプール部品の場合、
			if (node.GetMainNode().Movement.IsProxy())
			{
				// Collects the main node's links by walking get_Node over the combined parent and
				// branch count, so both kinds of link are gathered in one range.
				IList<ContainerNode> nodes = new List<ContainerNode>();
				for (int i = 0; i < node.GetMainNode().ParentNodeCount + node.GetMainNode().BranchNodeCount;i++ )
					nodes.Add(node.GetMainNode().get_Node(i));

				if (nodes != null && nodes.Count > 0)
				{
					foreach (ContainerNode chipNode in nodes)
					{
						// Chip neighbours are not compared.
						if (chipNode.Movement.IsChip())
							continue;

						//使用部品を取得
						FacilityEntity fe = this.FindEntity(chipNode.ID) as FacilityEntity;

						//基底１の部品を取得
						PartsSubSet parts = this.FindEntity(chipNode.PartsSubSetID) as PartsSubSet;
						// A neighbour with no entity or subset ends the whole check as a pass, and
						// the later neighbours are not examined.
						if (parts == null || fe == null)
							return true;

						bool isRouteNormalType = false;

						// Asks the subset which part fits this shape type and these ports; the
						// result is compared with the placed part below.
						PartsID baseFE = parts.Find(chipNode.Movement.ShapeType, fe.ChainedItems, 0, this.IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref isRouteNormalType);
						// Both-mode: a mismatch passes only when the placed part lies in the panel
						// ID's folder, and a match goes on to the next neighbour, so isDeleteEnt
						// reflects the last matching neighbour.
						if (both)
						{
							if (!fe.PartsID.IsEqual(baseFE))
							{
								if (panelPartsID != null && !panelPartsID.IsEmpty() && fe.PartsID.IsEqualFolder(panelPartsID))
									return true;

								return false;
							}

							isDeleteEnt = (panelPartsID != null && !panelPartsID.IsEmpty());
						}
						else
						{
							//部品の変更を明示的に指定していた場合
							if (panelPartsID != null && !panelPartsID.IsEmpty())
							{
								// With an explicit panel ID, both outcomes return, so only the
								// first non-chip neighbour decides the result.
								if (fe.PartsID.IsEqualFolder(panelPartsID))
									return true;

								return false;
							}
							//未指定の場合
							else
							{
								if (!fe.PartsID.IsEqual(baseFE))
									return false;
							}
						}
					}
				}

				// Reached when every non-chip neighbour matched or when there were none to
				// compare.
				return true;
			}

			//使用部品を取得
			FacilityEntity useFE = this.FindEntity(node.ID) as FacilityEntity;

			//基底１の部品を取得
			PartsSubSet partsSubSet = this.FindEntity(node.PartsSubSetID) as PartsSubSet;
			// Without an entity or subset there is nothing to compare against, so the node passes.
			if (partsSubSet == null || useFE == null)
				return true;

			bool isNormalType = false;

			PartsID basePartsID = partsSubSet.Find(node.Movement.ShapeType, useFE.ChainedItems, 0, this.IsUsePacking(node.PurposeID), IsDoubleChangeCommand(), ref isNormalType);
			// A failed lookup is accepted when the placed part already shows the question-display
			// ID.
			if (basePartsID == null && useFE.PartsID.IsQuestionDispPartsID())
				return true;

			// Same rules as the proxy branch, applied to the node itself. For example, with
			// both=true, a placed part that differs from the lookup and a panel ID in the same
			// folder returns true with isDeleteEnt still false.
			if (both)
			{
				if (!useFE.PartsID.IsEqual(basePartsID))
				{
					if (panelPartsID != null && !panelPartsID.IsEmpty() && useFE.PartsID.IsEqualFolder(panelPartsID))
						return true;

					return false;
				}

				isDeleteEnt = (panelPartsID != null && !panelPartsID.IsEmpty());
			}
			else
			{
				//部品の変更を明示的に指定していた場合
				if (panelPartsID != null && !panelPartsID.IsEmpty())
				{
					if (useFE.PartsID.IsEqualFolder(panelPartsID))
						return true;

					return false;
				}
				else
				{
					if (!useFE.PartsID.IsEqual(basePartsID))
						return false;
				}
			}

			return true;
		}


		/// <summary>
		/// 施設パーツの配置チェック（未配置、"?"表示付き、計算書未定義）
		/// </summary>
		/// <param name="routeConnect">ルート接続状態を含むか否か</param>
		/// <returns>エラーコード （none:エラー無し）</returns>
		private ErrorCode PartsCheck(bool routeConnect, Dictionary<uint,string> revErrorPartsIDs, bool isBeforCreateParts,
			List<ContainerNode> revPartsNodes, bool saveRouteNodes, List<ContainerNode> revRouteNodes, List<ContainerNode> errRouteNodes, List<ContainerNode> errInversionRouteNodes)
		{
			// Set when any checked entity is a cardboard rect hopper or S-curve; having both
			// forces an error at the end.
			bool isCardboardRectHopper = false;
			bool isCardboardRectSCurve = false;
			// Cache of the last subset, reloaded only when a node's PartsSubSetID differs from it.
			PartsSubSet parts = null;

			ErrorCode errorCode = ErrorCode.None;

			if (this.Nodes == null)
				return ErrorCode.None;

			var nodes = this.nodes.GetAllNodes();

			foreach (ContainerNode node in nodes)
			{
				if (node.IsNone())
					continue;

				// Route nodes are checked for inversion and overlap; every other node goes to the
				// parts checks in the else branch.
				if (node.Movement.IsRoute())
				{
					// When saveRouteNodes is true every route node is recorded; when it is false,
					// the list acts as a filter and only route nodes already in it are checked.
					if (revRouteNodes != null)
					{
						if (saveRouteNodes)
						{
							revRouteNodes.Add(node);
						}
						else
						{
							if(!revRouteNodes.Contains(node))
								continue;
						}
					}

					// An inversion route is an error unless an adjacent box node belongs to a
					// polygon cardboard duct subset.
					if( node.Movement.IsInversion() )
					{
						ContainerNode parentNode = node.Parent;
						if (parentNode != null)
						{
							parentNode = parentNode.GetMainNode();
						}

						ContainerNode branchNode = node.get_Branch(0);
						if (branchNode != null)
						{
							branchNode = branchNode.GetMainNode();
						}

						//反転ルートの継手はエラーにしない
						PartsSubSet checkSubSet = null;

						// parentNode or branchNode may be null here; a missing side is skipped by
						// the box checks below and by the null checks further down.
						if (parentNode != null && parentNode.IsBoxNode())
						{
							checkSubSet = this.FindEntity(parentNode.PartsSubSetID) as PartsSubSet;
							if (checkSubSet != null)
							{
								if (!checkSubSet.IsPolygonCardboardDuct())
									checkSubSet = null;
							}
						}

						if (branchNode != null && branchNode.IsBoxNode())
						{
							// The parent side already qualified, so the node is skipped without
							// loading the branch subset.
							if (checkSubSet != null)
								continue;

							checkSubSet = this.FindEntity(branchNode.PartsSubSetID) as PartsSubSet;
							if (checkSubSet != null)
							{
								if (!checkSubSet.IsPolygonCardboardDuct())
									checkSubSet = null;
							}
						}

						if (checkSubSet != null)
							continue;

						//移動制御がﾙｰﾄ以外の場合はパーツが存在しないかもしれない
						//そういうケースは除外する
						if (parentNode != null)
						{
							// A side only counts as holding a real part when it has more than one
							// link or a nonzero ID; both sides must count before anything is
							// reported.
							if (parentNode.ParentNodeCount + parentNode.BranchNodeCount > 1 || parentNode.ID > 0)
							{
								if (branchNode != null)
								{
									if (branchNode.ParentNodeCount + branchNode.BranchNodeCount > 1 || branchNode.ID > 0)
									{
										// This pattern repeats below: a supplied collection
										// receives the node instead of the flag being set in
										// errorCode.
										if (errInversionRouteNodes != null)
											errInversionRouteNodes.Add(node);
										else
											errorCode = errorCode | ErrorCode.InversionRoute;
									}
								}
							}
						}
					}
					else
					{
						//移動制御がルート配置のパーツは未配置以外のエラーは表示しない。
						FacilityEntity fe = this.FindFacilityEntity(node);
						if (fe != null)
						{
							//道順ノードが追加するエンティティの場合
							if ((fe.IsStatusEnable && !fe.IsStatusNormal) || revRouteNodes != null)
							{
								//ダクトの場合
								Duct d = fe as Duct;
								if (d != null)
								{
									if (d.IsInversionRoute(true))
									{
										if (errRouteNodes != null)
											errRouteNodes.Add(node);
										else
											errorCode = errorCode | ErrorCode.OverLapRoute;
									}
								}

								//配管で重複部で溶接接続の状態以外はガスケットが必要
								Pipe p = fe as Pipe;
								if (p != null)
								{
									if (p.IsInversionRoute(true) && !p.IsWeldConnect())
									{
										if (errRouteNodes != null)
											errRouteNodes.Add(node);
										else
											errorCode = errorCode | ErrorCode.OverLapRoute;
									}
								}

								//電線管の場合
								ElRack er = fe as ElRack;
								if (er != null)
								{
									if (er.IsInversionRoute(true))
									{
										if (errRouteNodes != null)
											errRouteNodes.Add(node);
										else
											errorCode = errorCode | ErrorCode.OverLapRoute;
									}
								}
							}
						}
					}
				}
				else
				{
					// Every non-route node is recorded here, whatever the checks below find.
					if (revPartsNodes != null)
					{
						revPartsNodes.Add(node);
					}
					FacilityEntity entity = this.FindFacilityEntity(node);
					if (entity != null && entity.PartsID != null && entity.IsStatusEnable)
					{
						// Only abnormal entities are checked, unless isBeforCreateParts asks for
						// all of them.
						if (!entity.IsStatusNormal || isBeforCreateParts)
						{
							if (entity.IsCardboardRectHopper())
								isCardboardRectHopper = true;

							if (entity.IsCardboardRectSCurve())
								isCardboardRectSCurve = true;

							//継手のサイズ不一致の場合(true:不正有り）
							if (entity is DuctJoint || entity is ElRackParts)
							{
								if (!entity.IsShapeOK(routeConnect))
								{
									// Dictionary.Add throws when the node ID is already a key, so
									// each node ID may be reported only once per dictionary.
									if (revErrorPartsIDs != null)
										revErrorPartsIDs.Add(node.ID, entity.PartsID.FullID);
									else
										errorCode = errorCode | ErrorCode.ErrorParts;
								}
								//配置パーツが？パーツかどうか
								else if (entity.IsQuestionParts())
								{
									if (revErrorPartsIDs != null)
										revErrorPartsIDs.Add(node.ID, entity.PartsID.FullID);
									else
										errorCode = errorCode | ErrorCode.ErrorParts;
								}
							}
							else
							{
								// Main nodes of shape S(H) fail on a question part or on ports
								// that do not match their chained items.
								if (node.ShapeType == "S(H)"
									&& node.IsMainNode())
								{
									//部品コードが?である
									//配置パーツが？パーツかどうか
									if (entity.IsQuestionParts())
									{
										if (revErrorPartsIDs != null)
											revErrorPartsIDs.Add(node.ID, entity.PartsID.FullID);
										else
											errorCode = errorCode | ErrorCode.ErrorParts;
									}
									//部品コードが一致しない
									else if (!this.IsMatchChainedItem(node, entity))
									{
										if (revErrorPartsIDs != null)
											revErrorPartsIDs.Add(node.ID, entity.PartsID.FullID);
										else
											errorCode = errorCode | ErrorCode.ErrorParts;
									}
								}
								else
								{
									//配置パーツが？パーツかどうか
									if (entity.IsQuestionParts())
									{
										//段ボールダクトならエラー
										if (parts == null || parts.ID != node.PartsSubSetID)
											parts = this.FindEntity(node.PartsSubSetID) as PartsSubSet;
										if (parts != null)
										{
											// A question part in a cardboard duct subset is a hard
											// ErrorParts and skips the QuestionParts flag. Other
											// question parts always set QuestionParts in
											// errorCode, even when the caller supplied a
											// dictionary.
											if (parts.IsRectCardboardDuct() || parts.IsPolygonCardboardDuct())
											{
												if (revErrorPartsIDs != null)
													revErrorPartsIDs.Add(node.ID, entity.PartsID.FullID);
												else
													errorCode = errorCode | ErrorCode.ErrorParts;

												continue;
											}

											errorCode = errorCode | ErrorCode.QuestionParts;
										}
										else
										{
											errorCode = errorCode | ErrorCode.QuestionParts;
										}
									}
								}
							}
						}
					}
				}
			}

			if (isCardboardRectHopper && isCardboardRectSCurve)
			{
				// Keeps any existing flags; only a clean result is turned into ErrorParts.
				errorCode = errorCode != ErrorCode.None ? errorCode : ErrorCode.ErrorParts;
			}

			return errorCode;
		}

		/// <summary>
		/// 施設パーツの配置チェック（未配置、"?"表示付き、計算書未定義）
		/// </summary>
		/// <param name="routeConnect">ルート接続状態を含むか否か</param>
		/// <returns>エラーコード （none:エラー無し）</returns>
		private ErrorCode PartsCheck(bool routeConnect)
		{
			// All collections are null, so every finding is reported as a flag and no route-node
			// filtering takes place.
			List<ContainerNode> errInversionRouteNodes = null;
			List<ContainerNode> errRouteNodes = null;
			List<ContainerNode> revRouteNodes = null;
			List<ContainerNode> prmNodes = null;
			Dictionary<uint, string> revErrorPartsIDs = null;

			return PartsCheck(routeConnect, revErrorPartsIDs, false, prmNodes, false, revRouteNodes, errRouteNodes, errInversionRouteNodes);
		}

		/// <summary>
		/// 外端ノードの部品調整（結線、スプールの場合はバルブを接続し追加パーツを配置）
		/// </summary>
		/// <param name="externalEdgeNode"></param>
		/// <param name="prm1RevPrm2"></param>
		/// <param name="isOverLapRoute"></param>
		/// <returns></returns>
		private bool CorrectionToExternalEdgeNode(ContainerNode externalEdgeNode, bool prm1RevPrm2, ref bool isOverLapRoute)
		{
			// Cleared first so that every false return leaves it unset unless the overlap case
			// sets it.
			isOverLapRoute = false;

			if (externalEdgeNode == null)
				return false;

			// Only end nodes with exactly one link are handled; any other node returns false.
			if (externalEdgeNode.ParentNodeCount + externalEdgeNode.BranchNodeCount == 1)
			{
				ContainerNode rn = externalEdgeNode.GetRouteNode(0);
				if (rn == null)
					return false;

				// Re-fetches the route node from the container by its ID before using it.
				rn = this.GetNode(rn.ID);

				if (rn == null || !rn.IsRoute())
					return false;

				ContainerNode side = null;

				// side becomes the main node at the other end of the route; if the edge node is at
				// neither end it stays null and the method returns false.
				if (object.ReferenceEquals(externalEdgeNode, rn.GetMainNodeOfBranchSide()))
				{
					side = rn.GetMainNodeOfParentSide();
				}
				else if (object.ReferenceEquals(externalEdgeNode, rn.GetMainNodeOfParentSide()))
				{
					side = rn.GetMainNodeOfBranchSide();
				}
				
				if(side ==null || side.IsRoute())
					return false;

				List<ContainerNode> addAndMoveNodes = new List<ContainerNode>();

				// An ID of 0 means no entity is placed on the edge node yet, so it is aligned to a
				// port; a nonzero ID takes the reconnect path.
				if (externalEdgeNode.ID == 0)
				{
					ChainedItem chainedItem = null;

					//スプール部品
					if (side.IsShapeS())
					{
						//短管をつなぐ
						int portNo = rn.GetRouteNodePortNoOfNodeSide(side);
						chainedItem = this.GetChainedItem(rn.ID, (short)portNo);

						addAndMoveNodes.Add(side);
					}
					else
					{
						//重複のチェック
						ChainedItem chainedItem1 = this.GetChainedItem(rn.ID, 1);
						ChainedItem chainedItem2 = this.GetChainedItem(rn.ID, 2);

						// Route ports 1 and 2 inverted means the route overlaps itself. With
						// prm1RevPrm2 set, a crank through the side's nodes is tried; if none is
						// found, the move list is cleared and isOverLapRoute reports the overlap.
						if (chainedItem1 != null && chainedItem2 != null && chainedItem1.IsInversionRoute(chainedItem2))
						{
							if (prm1RevPrm2)
							{
								IList<ContainerNode> convexNodes = side.GetNodesToRouteNodeOfOtherRouteNodeSide(rn);
								// At least two nodes are needed so that the last node, which must
								// be a route for the crank test, differs from the first.
								if (convexNodes != null && convexNodes.Count > 1)
								{
									ContainerNode lastNode = convexNodes[convexNodes.Count - 1];

									if (lastNode.IsRoute() && IsCrankRoute(side, lastNode, ref addAndMoveNodes))
									{
										int portNo = side.GetMainNodePortNoOfNodeSide(rn);
										chainedItem = this.GetChainedItem(side.ID, (short)portNo);
									}
								}
							}

							if (chainedItem == null)
							{
								addAndMoveNodes.Clear();

								//チェック
								isOverLapRoute = true;
							}
						}

						if (chainedItem == null)
						{
							// Fallback: the edge node gets a socket joint, and its work path,
							// shape type S and remake flag are set before CreateJoint builds it.
							PartsID partsID = GetSokketPartsID(rn);
							if (partsID != null && !partsID.IsEmpty())
							{
								externalEdgeNode.SetWorkPath(partsID.FolderFullID);
								externalEdgeNode.SetWorkShapeType("S");
								externalEdgeNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

								FacilityEntity fe = CreateJoint(externalEdgeNode);

								if (fe != null)
								{
									// Uses the port away from the route: placement on port 1
									// targets port 2 and the reverse. Any other port number leaves
									// chainedItem null.
									short subsetPortNo = (short)externalEdgeNode.GetMainNodePortNoOfNodeSide(rn);

									//パーツの1に配置してる場合は2が対象
									if (subsetPortNo == 1)
									{
										if (fe.get_ChainedItem(2) != null)
											chainedItem = fe.get_ChainedItem(2);
									}
									//パーツの2に配置してる場合は1が対象
									else if (subsetPortNo == 2)
									{
										if (fe.get_ChainedItem(1) != null)
											chainedItem = fe.get_ChainedItem(1);
									}


									if (chainedItem != null)
									{

										addAndMoveNodes.Add(externalEdgeNode);
									}
								}
							}
						}
					}

					if (chainedItem != null)
					{
						// Example: edge origin (100,0,0) and port point (90,0,0) give (10,0,0),
						// which shifts every collected node. A zero vector returns false without
						// moving anything.
						Math.Point moveVector = externalEdgeNode.Movement.OrignPoint - chainedItem.Point;
						//位置調整が不要なら実行しない
						if (moveVector.IsEmpty())
							return false;

						foreach (ContainerNode node in addAndMoveNodes)
						{
							node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
							this.MoveNode(node, moveVector);
						}
						// Trimming runs only after every node has moved, so each trim sees the
						// final positions; route nodes and non-main nodes are not trimmed.
						foreach (ContainerNode node in addAndMoveNodes)
						{
							if (node.IsRoute() || !node.IsMainNode())
								continue;

							this.TrimNode(node);
						}

						return true;
					}
					else
					{
						return false;
					}

				}
				else
				{
					//'｜'の形態の場合はそのままつなぐ。
					if (side.IsShapeS() && side.ParentNodeCount + side.BranchNodeCount == 2 && IsConnectRouteNode(side.GetRouteNode(0), side.GetRouteNode(1)))
					{
						Backup();

						if (rn == side.GetRouteNode(0))
						{
							ConnectNode(side, side.GetRouteNode(0), side.GetRouteNode(1));
						}
						else
						{
							ConnectNode(side, side.GetRouteNode(1), side.GetRouteNode(0));
						}

						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// エラーが起こらない値（配置されない系）が入ったらtrue
		/// </summary>
		/// <returns></returns>
		private bool ErrorChackContainer()
		{
			List<ContainerNode> nodes = this.nodes.GetAllNodes();

			// Fewer than three nodes means an empty container, which reports false.
			if (nodes != null && nodes.Count < 3) //空もしくは、何もない状態。
				return false;

			//３つしか道順がない場合で、ルートのｻｲｽﾞが0 かつルート以外のものが黙って置いてある場合
			if (nodes.Count == 3)
			{
				foreach (ContainerNode node in nodes)
				{
					if (node.Movement.IsRoute())
					{
						Line line = node.Movement.GetLine();

						if (!Calc.IsNearZero(line.Length())) //ﾙｰﾄサイズ0ではないから、バグでない
							return true;
					}
					else
					{
						//エンティティ
						var fe = this.FindEntity(node.ID);
						if (fe != null)       //道順が入っている場合は有効
							return true;
					}
				}
				return false;
			}

			return true;
		}

		private FacilityEntity AddSpot_CellOrChamberOrDesignSymbol(ContainerNode node, uint layerID, FacilityEntity addEntity, IDrawingSurface drawingSurface, bool planMode)
		{
			// The entity is created up front, but it is placed only after the checks below pass.
			FacilityEntity newEntity = this.CreateFacilityEntity(addEntity);

			Cell cell = newEntity as Cell;
			bool cellOrChamber = (cell != null || newEntity is Chamber);
			bool designSymbol = addEntity.IsDesignSymbol();

			// conv3v is true unless the surface is a Viewport with a set base axis; while it is
			// true, the Z part of the move is removed so the height is kept.
			bool conv3v = true;

			Viewport vp = drawingSurface as Viewport;
			if (vp != null)
			{
				conv3v = vp.BaseAxis == View.Axis.NotSet;
			}

			// Cells and chambers use these Junction/J defaults. Design symbols must supply their
			// own values, and Junction or J is rejected for them.
			string movementType = "Junction";
			string shapeType = "J";

			if (!cellOrChamber)
			{
				if (!designSymbol)
					return null;

				//垂直ルートの端点に配置する場合は高さ方向も合わせる
				if (node.ParentNodeCount + node.BranchNodeCount == 1 && node.GetRouteNode(0) != null && node.GetRouteNode(0).Movement.IsVertical())
					conv3v = false;

				if (!addEntity.GetPartsSystemData("動作タイプ", ref movementType) || !addEntity.GetPartsSystemData("形状タイプ", ref shapeType))
					return null;

				if (string.IsNullOrEmpty(movementType) || movementType == "Junction")
					return null;

				if (string.IsNullOrEmpty(shapeType) || shapeType == "J")
					return null;
			}

			// Both removals run before the ports are built, so a null return from the port step
			// still leaves them in effect.
			RemoveNotch(node);

			DeleteEntity(node, true);

			//配置位置と実際の造作品の算出基準点を合わせる
			Math.Point basePoint = newEntity.BasePoint;
			if (cell != null && cell.IsPipe_PartsCell())
				basePoint = cell.GetPartsCellBasePoint(drawingSurface);

			// Example: origin (10,20,5) and base (4,20,0) give (6,0,5); with conv3v the Z
			// component is removed, leaving (6,0,0).
			Math.Point moveVector = node.Movement.OrignPoint - basePoint;
			if (conv3v)
				moveVector -= Math.Point.ZVector * moveVector.ComponentsOfVector(Math.Point.ZVector);

			if (!moveVector.IsNear())
				newEntity.BasePoint = newEntity.BasePoint + moveVector;

			if (!AddSpot_CreateChainedItemAndSetPortNo(drawingSurface, newEntity, node, cellOrChamber, planMode))
			{
				return null;
			}

			// The node is rebound to the new entity only after the ports succeed, then its
			// movement type, shape and alignment are set.
			node.ID = newEntity.ID;

			ReplaceMovement(node, movementType);

			node.Movement.Set(shapeType);
			node.Movement.Set(newEntity.PartsAlignmentInfo);

			// The layer is set only for non-cell entities.
			if (cell == null)
				newEntity.LayerID = layerID;

			//配管ﾊﾟｰﾂのポーズ指定
			newEntity.PurposeID = node.PurposeID;

			node.ClearWorkPaths();
			this.TrimNode(node);

			return newEntity;
		}

		/// <summary>
		/// 施設エンティティ作成、接続口の生成処理
		/// </summary>
		/// <param name="newEntity"></param>
		/// <param name="node"></param>
		/// <param name="cellOrChamber"></param>
		/// <param name="planMode"></param>
		/// <returns></returns>
		private bool AddSpot_CreateChainedItemAndSetPortNo(IDrawingSurface drawingSurface, FacilityEntity newEntity, ContainerNode node, bool cellOrChamber, bool planMode)
		{
			short setPortNoCount = 0;
			short returnPortNoCount = 0;

			#region 親節点の接続口の生成

			// A return of 0 means no port was made, and a null parent also gives 0 and counts as
			// missing.
			short portNo = this.AddSpot_GetPortNoAndCreateChainedItem(drawingSurface, newEntity, node, node.Parent, cellOrChamber, planMode);
			if (portNo != 0)
			{
				node.PortNo.Parent = portNo;
				setPortNoCount++;
			}
			else
			{
				returnPortNoCount++;
			}

			#endregion

			#region 子接続口の生成

			// Branch ports are appended in branch order, and a 0 placeholder keeps their indexes
			// aligned with the branches.
			for (int i = 0; i < node.BranchNodeCount; i++)
			{
				short bPortNo = this.AddSpot_GetPortNoAndCreateChainedItem(drawingSurface, newEntity, node, node.get_Branch(i), cellOrChamber, planMode);
				if (bPortNo != 0)
				{
					node.PortNo.Branches.Add(bPortNo);
					setPortNoCount++;
				}
				else
				{
					node.PortNo.Branches.Add(0);
					returnPortNoCount++;
				}
			}

			#endregion

			//部品が配置できない
			if (setPortNoCount == 0)
				return false;

			//セル、チャンバーで平面視モード以外の場合は未設定があっても可
			if (!cellOrChamber || planMode)
			{
				//未設定がある場合はNG
				if (returnPortNoCount > 0)
					return false;
			}

			return true;
		}

		/// <summary>
		/// 施設エンティティの指定の位置に接続口の生成処理
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <param name="newEntity"></param>
		/// <param name="node"></param>
		/// <param name="nextNode"></param>
		/// <param name="cellOrChamber"></param>
		/// <param name="planMode"></param>
		/// <returns></returns>
		private short AddSpot_GetPortNoAndCreateChainedItem(IDrawingSurface drawingSurface, FacilityEntity newEntity, ContainerNode node, ContainerNode nextNode, bool cellOrChamber, bool planMode)
		{
			// A missing neighbour yields port 0, which the caller counts as unset.
			if (nextNode != null)
			{
				// Direction from this node toward the neighbour; it is used both to find the
				// crossing point and to create the port.
				Point v = node.GetVectorOfNodeSide(nextNode);
				Point crossPoint = new Point();

				//配置パーツがセルかどうか
				if (cellOrChamber)
				{
					// In plan mode the direction is flattened and the symbol add point is measured
					// from the node origin; an entity that is neither cell nor chamber keeps the
					// default point.
					if (planMode)
					{
						//平面視モードの場合は傾いているかもしれないので方向ベクトルを平坦化
						v = this.GetTiltToFlatVector(v);

						Cell cell = newEntity as Cell;
						Chamber chamber = newEntity as Chamber;

						if (cell != null)
						{
							Math.Point orignPoint = node.Movement.OrignPoint;
							crossPoint = cell.GetSymbolAddPoint(orignPoint, v, drawingSurface);
						}
						else if (chamber != null)
						{
							Math.Point orignPoint = node.Movement.OrignPoint;
							crossPoint = chamber.GetSymbolAddPoint(orignPoint, v, drawingSurface);
						}
					}
					else
					{
						// Outside plan mode the port sits where the neighbour's route meets this
						// node.
						crossPoint = nextNode.GetRoutePointOfNodeSide(node);
					}
				}
				else
				{
					//方向ベクトルを傾き以外の平坦にする
					v = this.GetTiltToFlatVector(v);

					Math.Point orignPoint = node.Movement.OrignPoint;
					crossPoint = newEntity.GetCrossPointByXYBoundingBox(drawingSurface, orignPoint, v);
				}

				short portNo = newEntity.FindAndCreateChainedItem(crossPoint, v);
				return portNo;
			}

			return 0;
		}

		/// <summary>
		/// 置換を行うか調べる
		/// </summary>
		/// <param name="node"></param>
		/// <param name="addEntity"></param>
		/// <returns></returns>
		private bool AddSpotIsFollowChange(ContainerNode node, FacilityEntity addEntity)
		{
			string workMovementType = null;

			// A part with no movement type is never replaced.
			if (addEntity.GetPartsSystemData("動作タイプ", ref workMovementType))
			{
				if (workMovementType == "Spot")
					return false;

				//形状タイプが'S'パーツのみ対象
				if (!addEntity.GetPartsSystemData("形状タイプ", ref workMovementType))
					return false;

				if (workMovementType != "S")
					return false;

				// Replacement is considered only when the ports differ in size or connection type.
				if (addEntity.ChainedItems.IsAllSameSizeAndConnectType(Size.GetSizeTable(this.DocumentSettings)))
				{
					return false;
				}

				FacilityEntity exsitsEntity = this.FindEntity(node.ID) as FacilityEntity;

				//既存がガスケットかパッキンの場合
				//継手の書き換えは行わない
				if (exsitsEntity.GetType() == typeof(Gasket) || exsitsEntity.GetType() == typeof(Packing))
				{
					return false;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// 配管Ｓでルート交差があり入口出口の口がそれぞれ1同士2同士になっていない場合に出口から順に配置していく仕様から
		/// 口を交差に交換して出口から順に配置していく仕様に切り替える
		/// 紐づけ部品はエンティティ交換の段階で交差に交換しているため
		/// その後入り口出口順で口を交差状態に再結線し入り口からきれいに道順が配置されるように置き換える
		/// </summary>
		/// <param name="node"></param>
		/// <param name="point"></param>
		/// <param name="addEntity"></param>
		/// <returns></returns>
		private ContainerNode AddSpotExchangeRouteNode(ContainerNode node, Point point, FacilityEntity addEntity)
		{
			// Returns the given node in every case except the non-crossing one below, which may
			// return an adjacent route node.
			if (node != null)
			{
				if (!node.Movement.IsRoute())
				{
					if (addEntity != null)
					{
						FacilityEntity entity = this.FindFacilityEntity(node.ID);
						if (entity == null)
							return node;

						DuctParts oldDuct = entity as DuctParts;
						if (oldDuct == null)
							return node;

						DuctParts newDuct = addEntity as DuctParts;
						if (newDuct == null)
							return node;

						//リバース前とリバース後の口が十字に交差していないか確認
						if (oldDuct.IsReverseRouteEntity() && newDuct.IsReverseRouteEntity()
							&& oldDuct.get_ChainedItem(1) != null
							&& oldDuct.get_ChainedItem(2) != null
							&& newDuct.get_ChainedItem(1) != null
							&& newDuct.get_ChainedItem(2) != null)
						{
							//1 → 2 
							Math.Point oldP1 = oldDuct.get_ChainedItem(1).Point;
							Math.Point oldP2 = oldDuct.get_ChainedItem(2).Point;
							Line oldLine = new Line(oldP1, oldP2);

							//1 → 2
							Math.Point newP1 = newDuct.get_ChainedItem(1).Point;
							Math.Point newP2 = newDuct.get_ChainedItem(2).Point;
							Line newLine = new Line(newP1, newP2);

							//新しい線を古い線上に投影する
							//投影しないと交差判定ができない
							Point newSRelationOld = oldLine.Project(newLine.S);
							newLine.S = newSRelationOld;

							Point newERelationOld = oldLine.Project(newLine.E);
							newLine.E = newERelationOld;

							//交差判定
							if (oldLine.IsCrossOverLine(newLine))
							{
								//古い線の口1を新しい1に合わせて整列するように移動する
								Math.Point oldPoint = oldDuct.get_ChainedItem(1).Point;
								Math.Point relationPoint = newDuct.get_ChainedItem(1).Project(oldPoint);

								Math.Point relationVector = newDuct.get_ChainedItem(1).Point - relationPoint;

								this.MoveNode(node, relationVector);
								this.TrimNode(node);

								return node;
							}
							else
							{
								ContainerNode target = null;

								// Otherwise the given point is projected onto old port 1; landing
								// near the old line's start selects the route node on port 1's
								// side, otherwise port 2's side, and the node is the fallback.
								Math.Point point1 = oldDuct.get_ChainedItem(1).Project(point);

								if (point1.IsNear(oldLine.S))
								{
									target = node.GetRouteNodeOfPortNoSide(1);
								}
								else
								{
									target = node.GetRouteNodeOfPortNoSide(2);
								}

								if (target != null)
									return target;

								return node;
							}
						}
						else
						{
							return node;
						}
					}
					else
					{
						return node;
					}
				}
			}

			return node;
		}
	}
}
