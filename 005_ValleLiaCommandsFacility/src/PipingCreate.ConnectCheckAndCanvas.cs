/*
 * Decides which entity and connection port a piping-creation pick attaches to, and whether that
 * attachment is allowed. GetConnect turns a selected point into an entity ID and port number: a
 * positive number for a numbered port, 0 for a route or base point, and -1 for joining the body as
 * a whole or extending a chained item. The two CheckConnect overloads and CheckElConnect then test
 * that pair against the current materialMode, the port direction and the port state. On the paths
 * that do not accept, they report an error and reset the ID to 0. The canvas helpers,
 * GetContextPlanCapPath and GetTypeChangeJoints support the same command, sharing fields such as
 * materialMode, settingPanel, pipeKind and the static Canvas.DefaultCanvasMode.
 */
using System;
using System.Collections.Generic;
using DC = ValleLia.Commands;
using DCD = ValleLia.Drawing;
using D = ValleLia.Databases;
using P = ValleLia.Primitives;
using Entities = ValleLia.Entities;
using ValleLia.Math;
using D_FacilityMain = ValleLia.Entities.Facility;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 配管作成 
	/// </summary>
	public partial class PipingCreate : FacilityCommand
	{
		#region Member function


		/// <summary>
		/// 接続位置を取得
		/// </summary>
		/// <param name="selectPoint">保存用のポイント</param>
		/// <param name="id">ID</param>
		/// <param name="no">接続口番号</param>
		private void GetConnect(SelectedPoint selectPoint, ref uint id, ref short no)
		{
			ValleLia.Entities.Facility.FacilityEntity entity;
			SelectedPoint searchSelectPoint = null;
			// Both outputs start at "no connection", so every early return below leaves id 0
			// unless a branch has set it.
			id = 0;
			no = 0;

			// Reset on each call; it is set again only for picks in plan view (viewport normal
			// parallel to Z) on a sideways duct property, a duct box, a chamber or a hood, and
			// only while the panel's ConnectHeightMode is off.
			this.auteConnectHeightMode = false;

			// Lookup runs when IsNoConnect() is false, or when commandEndFlag is set even though
			// IsNoConnect() is true.
			if (!IsNoConnect() || this.commandEndFlag == true)
			{
				if (Application.Script.Start)
				{
					// Under a running script, a copy with both Z values forced to
					// settingPanel.Height is made; it is used only by the fallback branch that
					// handles picks without a facility property hit.
					searchSelectPoint = selectPoint.Clone();
					searchSelectPoint.Point.Z = this.settingPanel.Height;
					searchSelectPoint.SearchPoint.Z = this.settingPanel.Height;
				}

				if (null == selectPoint.Entity)
				{
					// With no directly picked entity but an external reference hit, resolution
					// ends here: a substitute facility entity yields its ID with port 1, otherwise
					// id stays 0.
					if (null != selectPoint.SearchExternalEntity)
					{
						ValleLia.Databases.DbEntity searchEntity = selectPoint.SearchExternalEntity;
						ValleLia.Databases.DbEntity searchedEntity = selectPoint.SearchExternalEntity;

						FacilityEntity substituteEntity = GetConnectForExternalReferenceSubstituteEntity(selectPoint, searchedEntity.ExternalID, searchEntity.ID);
						if (null != substituteEntity)
						{
							id = substituteEntity.ID;
							no = 1;
						}

						return;
					}
				}

				entity = selectPoint.Entity as ValleLia.Entities.Facility.FacilityEntity;
				if (null != entity && false == string.IsNullOrEmpty(selectPoint.SearchPropertyName))
				{
					// Default command name; it becomes the "|side" or "|top" variant only for a
					// Duct whose vector is not vertical, picked in plan view.
					sCommandName = "Cmd.Facility.PipingCreate";

					Point ZVec = Point.ZVector;
					if (selectPoint.Viewport.Normal.IsParallel(ZVec))
					{
						if (entity.GetType() == typeof(Entities.Facility.Duct))
						{
							Point dVec = entity.Vector;
							if (!Point.ZVector.IsParallel(dVec))
							{
								if (!string.IsNullOrEmpty(selectPoint.SearchPropertyName))
								{
									sCommandName = "Cmd.Facility.PipingCreate|side";

									// Properties starting with "OnLine[", "FlowInPoint" or
									// "FlowOutPoint" select the top variant; any other property on
									// a sideways duct keeps the side variant and may turn on
									// automatic height mode.
									if (selectPoint.SearchPropertyName.StartsWith
											("OnLine" + "[") ||
											selectPoint.SearchPropertyName.StartsWith
											("FlowInPoint") ||
											selectPoint.SearchPropertyName.StartsWith
											("FlowOutPoint"))
									{
										sCommandName = "Cmd.Facility.PipingCreate|top";
									}
									else
									{
										if (!settingPanel.ConnectHeightMode)
										{
											this.auteConnectHeightMode = true;
										}
									}
								}
							}
						}

						if (entity.IsDuct())
						{
							if (entity.IsDuctBox() || 
								entity.IsChamber() || entity.IsHood())
							{
								if (!settingPanel.ConnectHeightMode)
								{
									this.auteConnectHeightMode = true;
								}
							}
						}
					}

					Entities.Facility.Container container = entity.GetContainer();
					ContainerNode node =
						entity.GetContainerNode(ref container);
					// An entity that belongs to a container (ContainerID not 0) but has no
					// resolvable node cannot be connected, so this returns with id and no both 0.
					if (0 != entity.ContainerID && null == node) { return; }

					// Port number comes from the picked property name; 0 means the property is not
					// a numbered port.
					short connectPointNo = entity.GetConnectPointNo(
						selectPoint.SearchPropertyName);
					no = connectPointNo;

					//ディフューザーを選択した時、ひとつだけ表示設定のハウンドボックスと接続する
					if (0 == connectPointNo && 
						entity.GetType() == typeof(Entities.Facility.Diffuser))
					{
						// A diffuser picked without a port is redirected to its connected chamber
						// as a whole body (-1) when that chamber has HidePlaneSingle set and
						// IsSingle reports true for the current plan viewport; id is assigned
						// later from the replaced entity.
						Entities.Facility.Diffuser diffuser =
							(Entities.Facility.Diffuser)entity;
						Chamber chamber = diffuser.GetConnectedBox();
						if (null != chamber && chamber.HidePlaneSingle &&
							null != this.CurrentViewport)
						{
							Point ZVec1 = ValleLia.Math.Point.ZVector;
							if (this.CurrentViewport.Normal.IsParallel(ZVec1))
							{
								uint viewportID = this.CurrentViewportID;
								if (chamber.IsSingle(viewportID))
								{
									entity = chamber;
									no = -1; 
								}
							}
						}
					}

					//チェーンアイテムを延長する作図の場合
					if (true == IsConnectMaterialModeForCanExtendEntity(this.materialMode) &&
						true ==
						entity.CanExtendChainedItem((ValleLia.Drawing.IDrawingSurface)selectPoint.Viewport))
					{
						// Extending a chained item connects to the picked entity itself with port
						// -1, skipping all later tests.
						id = entity.ID;
						no = -1;
						return;
					}
					// Continue for a numbered port, for a search point on the base point of a
					// non-machine, or for any route.
					if (0 != no || 
						(true == selectPoint.SearchPoint.IsNear (entity.BasePoint) && false == entity.IsMachine())
						|| true == entity.IsRoute())
					{
						// In plan mode with pipe or duct material (materialMode 0 or 1), a
						// container entity may resolve to a vertical route: GetVerticalRouteNode
						// can update value and return a next node whose ID then wins. Only a route
						// whose vector is vertical is accepted, with port 0.
						if (null != container && null != selectPoint.Viewport && true ==
							selectPoint.Viewport.Normal.IsParallel(Point.ZVector)
							&& true == ValleLia.Application.PlanMode && materialMode < 2)
						{
							//ルートを伸ばしている場合はIDはエンドルートが取れる
							uint value = entity.ID;
							ContainerNode nextRouteNode = null;
							container.GetVerticalRouteNode(ref value, selectPoint.Point, false, ref nextRouteNode);

							if (null != nextRouteNode)
							{
								value = nextRouteNode.ID;
							}

							ValleLia.Entities.Facility.FacilityEntity nextEntity =
								FindEntity(value) as ValleLia.Entities.Facility.FacilityEntity;

							if (null != nextEntity && nextEntity.IsRoute())
							{
								if (nextEntity.Vector.IsParallel(Point.ZVector))
								{
									id = value;
									no = 0;
									return;
								}
							}
						}

						// Routes are joined without a port number.
						if (true == entity.IsRoute())
						{
							no = 0;
						}
						// id is set only when the picked point coincides with the search point;
						// otherwise no may be set while id stays 0, which callers treat as no
						// connection.
						if (true == selectPoint.Point.IsNear (selectPoint.SearchPoint))
						{
							id = entity.ID;
						}
					}
				}
				else
				{
					//以下のパターンで商オブジェクトがSubSetになっていた。
					//① ダクトの一部分の線と多重線をクリックした場合（部品線の親がsubSet）->物２つあるときは１つ目の物がSubSetになる。
					//② 紐付け元のチャンバー等で管を繋げた場合（エンティティするオブジェクトのサブセットで配管を作成した場合）
					if (null != searchSelectPoint)
					{
						// Fallback for picks whose object is a subset or lacks a search property;
						// the height-adjusted copy is preferred while a script runs.
						entity = FindFacilityEntityForPipingCreate(searchSelectPoint);
					}
					else
					{
						entity = FindFacilityEntityForPipingCreate(selectPoint);
					}

					if (null != entity)
					{//グローブボックスbは外部接続が無いのでnullチェックする
						// Connect only entities outside any container, or container entities whose
						// node can be found.
						if (0 == entity.ContainerID ||
							null != entity.GetContainerNode())
						{
							id = entity.ID;
							// Chambers, cells and hoods are joined as whole bodies, so the port
							// becomes -1.
							if (entity is Entities.Facility.Chamber)
							{
								no = -1;
							}
							if (entity is Entities.Facility.Cell)
							{
								no = -1;
							}
							if (entity.IsHood())
							{
								no = -1;
							}

							//チェーンアイテムを延長する作図の場合
							if (true == IsConnectMaterialModeForCanExtendEntity(this.materialMode) &&
								true ==
								entity.CanExtendChainedItem((ValleLia.Drawing.IDrawingSurface)selectPoint.Viewport))
							{
								no = -1;
							}
							// A non-route with port 0 is kept only if picked at its base point.
							// Otherwise id is cleared, except for a main joint node in plan view
							// whose base point matches in X and Y, where the early return keeps
							// id.
							if ((false == entity.IsRoute()) && 0 == no)
							{
								if (null != searchSelectPoint)
								{ //ルートがないので中線でも自由作図になる。
									if (false ==
										searchSelectPoint.SearchPoint.IsNear(entity.BasePoint))
									{
										ContainerNode mainNode = entity.GetContainerNode();
										if (null != mainNode &&
											true == mainNode.IsJoint() && true == mainNode.IsMainNode() &&
											null != searchSelectPoint.Viewport &&
											true ==
											searchSelectPoint.Viewport.Normal.IsParallel(Point.ZVector))
										{
											if (true ==
												searchSelectPoint.SearchPoint.IsNearXY(entity.BasePoint))
											{
												return;
											}
										}
										// Off the base point, the entity is not connected and
										// drawing continues freely.
										id = 0;
									}
								}
								else
								{
									if (false ==
										selectPoint.SearchPoint.IsNear(entity.BasePoint))
									{
										ContainerNode mainNode = entity.GetContainerNode();
										if (null != mainNode &&
											true == mainNode.IsJoint() && true == mainNode.IsMainNode() &&
											null != selectPoint.Viewport &&
											true ==
											selectPoint.Viewport.Normal.IsParallel(Point.ZVector))
										{
											if (true ==
												selectPoint.SearchPoint.IsNearXY(entity.BasePoint))
											{
												return;
											}
										}
										id = 0;
									}
								}
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// 接続情報チェック
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="no">接続口番号</param>
		/// <param name="point">指定位置</param>
		/// <param name="vector">接続口につながる配管の向き</param>
		/// <param name="nextCheck">次の接続口を探す判定</param>
		private void CheckConnect(ref uint id, ref short no, Point point, Point vector, ref bool nextCheck)
		{
			// id 0 means nothing was resolved, so no check and no message.
			if (0 != id)
			{
				string error = "";
				ValleLia.Entities.Facility.FacilityEntity entity =
					FindEntity(id) as ValleLia.Entities.Facility.FacilityEntity;
				if (null != entity)
				{
					ContainerNode node = entity.GetContainerNode();
					// For a main node that can change parts and turn, a numbered port is replaced
					// by 0 (whole-node check below) unless the route shape is flexible and the
					// chained items are not all connected.
					if (null != node && node.Movement.CanChangeParts () && 
						node.Movement.CanTurn() &&
						true == ReferenceEquals (node.GetMainNode (), node))
					{
						if (false == this.shapeFlexibleRoute ||
							(null != entity.ChainedItems && 
							true == entity.ChainedItems.IsAllConnect()))
						{
							no = 0;
						}
					}

					// Numbered-port path: the port must exist in ChainedItems, and it passes only
					// if ConnectEnd is true or the entity has no node.
					if (0 < no && true == entity.ChainedItems.ContainsKey(no))
					{
						ChainedItem item = entity.get_ChainedItem(no);
						// This also runs when the entity has no node, as long as the port item
						// exists.
						if (null != item && (true == item.ConnectEnd || null == node))
						{
							//ローカル列を使わないようにしています。
							//ダクトに場合はフレキも接続できる。
							bool bCheckDuctFlexible = false;
							// bCheckDuctFlexible is true for a machine or pipe cell with a
							// pipe-category port, or a machine or diffuser with a duct-category
							// port; it changes how IsParallel_JunctionItem judges direction.
							if (entity.IsMachine() || entity.IsPipe_Cell())
							{
								if (true == item.Size.IsPipeCategory())
								{
									bCheckDuctFlexible = true;
								}
							}
							if (entity.IsMachine() || entity.IsDiffuser())
							{
								if (true == item.Size.IsDuctCategory())
								{
									bCheckDuctFlexible = true;
								}
							}

							string TiltMaxSettingKey =
								"StaticSettings.Facility.TiltMax";
							// Angle tolerance read from settings, defaulting to 2.0 when the key
							// is absent.
							double tiltMax =
								ValleLia.Application.Settings.GetDouble(
								TiltMaxSettingKey, 2.0);

							// Direction is not enforced for routes or while shapeFlexibleRoute is
							// set.
							if (false == item.IsParallel_JunctionItem(vector, tiltMax, bCheckDuctFlexible, false) &&
								false == entity.IsRoute() && false == this.shapeFlexibleRoute)
							{
								if (true == entity.IsPolyHeader())
								{
									if (null != entity.ChainedItems)
									{
										short portNo = no;
										// A poly header that can rotate the port to the drawing
										// vector is accepted with id kept.
										if (true == entity.ChainedItems.canRotatePolyHeader(portNo, vector))
										{
											return;
										}
									}
								}

								// When nextCheck is set, the first direction mismatch returns
								// silently with id kept and nextCheck cleared, so no error is
								// raised on this pass.
								if (true == nextCheck)
								{
									nextCheck = false;
									return;
								}

								// For vertical ports, the message states whether the port faces up
								// or down, from the sign of its Z component.
								if (true ==
									item.Vector.IsParallel(Point.ZVector))
								{
									if (0 < item.Vector.Z)
									{
										error = "接続できない方向に作図された為、接続できませんでした"
										+ "。接続口は、上向きです";
									}
									else
									{
										error = "接続できない方向に作図された為、接続できませんでした"
											+ "。接続口は、下向きです";
									}
								}
								else
								{
									error = "接続できない方向に作図された為、接続できませんでした";
								}
							}
							else
							{
								//ダクトモードでダクト用途の場合
								if (1 == materialMode && true == entity.IsDuctPurpose())
								{
									return;
								}
								//配管モードで配管用途の場合
								if (0 == materialMode && true == entity.IsPipePurpose ())
								{
									return;
								}
								//材料の符号化が用途と一致する場合
								if (true == entity.get_ChainedItem(no).Size.IsDuctCategory() && 1 == materialMode ||
									true == entity.get_ChainedItem(no).Size.IsElRackCategory() && 2 == materialMode ||
									true == entity.get_ChainedItem(no).Size.IsElDuctCategory() && 3 == materialMode ||
									true == entity.get_ChainedItem(no).Size.IsElLacewayCategory() && 4 == materialMode ||
									true == entity.get_ChainedItem(no).Size.IsElBusductCategory() && 5 == materialMode ||
									true == entity.get_ChainedItem(no).Size.IsElPipeCategory() && 6 == materialMode ||
									true == entity.get_ChainedItem(no).Size.IsElCablePipeCategory() && 8 == materialMode ||
									true == entity.get_ChainedItem(no).Size.IsElCategory() && 7 == materialMode ||
									true == entity.get_ChainedItem(no).Size.IsPipeCategory() && 0 == materialMode)
								{
									return;
								}
								// Reached when neither the entity's purpose nor the port size
								// category matches materialMode. The codes in use: 0 pipe, 1 duct,
								// 2 to 6 and 8 specific electric categories, 7 any electric.
								error = "接続できない用途が指定された為、接続できませんでした";
							}
						}
						else
						{
							// The port exists but is already occupied while the entity has a node.
							error = "既に接続されている接続口が指定された為、接続できませんでした";
						}
					}
					else if (0 > no)
					{
						// Whole-body path (-1): a chained item found from the point and vector
						// must have a vector near the drawing vector, so drawing away from the
						// found port's direction gives the direction error.
						ChainedItem chainedItem = entity.GetChainedItem(point, vector, true);
						if (null != chainedItem && true == chainedItem.Vector.IsNear(vector))
						{
							//チェーンアイテムを延長する作図の場合
							if (true == IsConnectMaterialModeForCanExtendEntity(this.materialMode) &&
								true == entity.CanExtendChainedItem())
							{
								return;
							}

							// materialMode 0 needs pipe purpose, 1 needs duct purpose, and any
							// other value needs electric purpose.
							switch (materialMode)
							{
								case 1: //ダクト
									if (true == entity.IsDuctPurpose())
									{
										return;
									}
									break;

								case 0: //配管
									if (true == entity.IsPipePurpose ())
									{
										return;
									}
									break;

								default:
									if (true == entity.IsElPurpose())
									{
										return;
									}
									break;
							}
							error = "接続できない用途が指定された為、接続できませんでした";
						}
						else
						{
							error = "接続できない方向に作図された為、接続できませんでした";
						}
					}
					else
					{
						//縦ルートの×を書くとものが消えていた現象を修正するシーケンス。
						node = entity.GetContainerNode();
						// Port 0 path: only nodes that can turn or are routes are accepted. A node
						// that is neither leaves error empty, so id is cleared below without a
						// message.
						if (null != node)
						{
							if (true == node.Movement.CanTurn() || true == node.Movement.IsRoute ())
							{
								//ダクトモードでダクト用途の場合
								if (1 == materialMode && true == entity.IsDuctPurpose())
								{
									return;
								}
								//配管モードで配管用途の場合
								if (0 == materialMode && true == entity.IsPipePurpose())
								{
									return;
								}
								//電気の場合
								if (materialMode > 1 && false == entity.IsPipePurpose() && false == entity.IsDuctPurpose())
								{
									if(entity.IsElRack () && 2 == materialMode ||
										entity.IsElDuct () && 3 == materialMode ||
										entity.IsElLaceway () && 4 == materialMode ||
										entity.IsElBusduct () && 5 == materialMode ||
										entity.IsElPipe () && 6 == materialMode ||
										entity.IsElCablePipe () && 8 == materialMode ||
										entity.IsElectric () && 7 == materialMode)
									{
										return;
									}

									error = "接続できない材料が指定された為、接続できませんでした";
								}
							}
						}
						else
						{
							// No container node means the picked point is not a usable significant
							// point.
							error = "接続できない有意点が指定された為、接続できませんでした";
						}
					}
				}
				// Every path that does not return early ends here, including an unfound entity.
				// External reference substitutes for id suppress the message when any exist; they
				// are deleted and id becomes 0.
				ValleLia.Databases.DbEntities externalEntities =
					GetExternalReferenceSubstituteEntity(id);
				if(0 == externalEntities.Count && false == string.IsNullOrEmpty (error))
				{
					ValleLia.Application.Message.Stock.Error(error);
				}
				DeleteEntities(externalEntities);
				id = 0;
			}
		}


		/// <summary>
		/// 接続情報チェック
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="no">接続口番号</param>
		private void CheckConnect (ref uint id, ref short no)
		{
			if (0 != id)
			{
				string error = "";
				ValleLia.Entities.Facility.FacilityEntity entity =
					FindEntity(id) as ValleLia.Entities.Facility.FacilityEntity;
				if (null != entity)
				{
					ContainerNode node = entity.GetContainerNode();
					// Port 0 on a non-route node that is not its own main node: the main node's
					// route paths are searched, and the first path containing this node whose last
					// node is a route replaces id, entity and node.
					if (0 == no && null != node && false == node.IsRoute())
					{
						ContainerNode mainRouteNode = node.GetMainNode(); 
						if (false == ReferenceEquals (mainRouteNode, node))
						{
							for (int i = 0; i < mainRouteNode.NodeCount; i++)
							{
								System.Collections.Generic.List<ContainerNode> nodes = 
									mainRouteNode.GetNodesToRouteNode(i);
								if (null != nodes && true == nodes.Contains(node))
								{
									int endNodeIndex = nodes.Count - 1;
									ValleLia.Entities.Facility.FacilityEntity nextEntity =
										FindEntity(nodes[endNodeIndex].ID) 
											as ValleLia.Entities.Facility.FacilityEntity;
									if (null != nextEntity && true == nextEntity.IsRoute())
									{
										id = nextEntity.ID;
										entity = nextEntity;
										node = nodes[endNodeIndex];
										break;
									}
								}
							}
						}
					}

					//0<nにするとチャンバー等の箇所にも接続でき、チャンバーの折り曲げ箇所などは配管作成できなくなる
					if (0 < no && true == entity.ChainedItems.ContainsKey(no))
					{
						// For an occupied port on a node entity, GetReplaceRouteEntity may supply
						// another entity and port to use instead; if not, the pick is rejected.
						if (false == entity.get_ChainedItem(no).ConnectEnd && null != node)
						{
							uint newEntityID = 0;
							short newConnectNo = 0;
							Point connectPoint = default(Point);
							if (entity.GetReplaceRouteEntity(
								no, ref newEntityID, ref newConnectNo, ref connectPoint))
							{
								id = newEntityID;
								no = newConnectNo;
								return;
							}

							error = "既に接続されている接続口が指定された為、接続できませんでした";
						}
						else
						{
							//ダクトモードでダクト用途の場合
							if (1 == materialMode && true == entity.IsDuctPurpose())
							{
								return;
							}
							//配管モードで配管用途の場合
							if (0 == materialMode && true == entity.IsPipePurpose())
							{
								return;
							}
							//材料の符号化が用途と一致する場合
							if (true == entity.get_ChainedItem(no).Size.IsDuctCategory() && 1 == materialMode ||
								true == entity.get_ChainedItem(no).Size.IsElRackCategory() && 2 == materialMode ||
								true == entity.get_ChainedItem(no).Size.IsElDuctCategory() && 3 == materialMode ||
								true == entity.get_ChainedItem(no).Size.IsElLacewayCategory() && 4 == materialMode ||
								true == entity.get_ChainedItem(no).Size.IsElBusductCategory() && 5 == materialMode ||
								true == entity.get_ChainedItem(no).Size.IsElPipeCategory() && 6 == materialMode ||
								true == entity.get_ChainedItem(no).Size.IsElCablePipeCategory() && 8 == materialMode ||
								true == entity.get_ChainedItem(no).Size.IsElCategory() && 7 == materialMode ||
								true == entity.get_ChainedItem(no).Size.IsPipeCategory() && 0 == materialMode)
							{
								return;
							}
							error = "接続できない用途が指定された為、接続できませんでした";
						}
					}
					else if (0 > no )
					{
						//チェーンアイテムを延長する作図の場合
						if ((true == IsConnectMaterialModeForCanExtendEntity(this.materialMode) &&
							true == entity.CanExtendChainedItem()) &&
							false == entity.IsPipe() && false == entity.IsDuct() &&
							false == entity.IsElectric ())
						{
							// Extension is accepted here only for entities that are none of pipe,
							// duct or electric; those are instead judged by the purpose and kind
							// checks below.
							return;
						}

						if (1 == materialMode && true == entity.IsDuctPurpose())
						{
							return;
						}
						if (0 == materialMode && true == entity.IsPipePurpose ())
						{
							return;
						}
						//配管作図中に配管、ダクト作図中にダクト、電気作図中に電気を選択した場合
						if (0 == materialMode && true == entity.IsPipe())
						{
							return;
						}
						if (1 == materialMode && true == entity.IsDuct())
						{
							return;
						}
						if (1 < materialMode && true == entity.IsElectric())
						{
							return;
						}
						error = "接続できない用途が指定された為、接続できませんでした";
					}
					else
					{
						// Port 0 is accepted only when the entity has chained items and its node
						// is absent, a route or a main node, and its kind matches materialMode.
						if (null != entity.ChainedItems && 0 != entity.ChainedItems.Count &&
							(null == node || true == node.IsRoute () || true == node.IsMainNode()))
						{
							if(true == entity.IsPipe ())
							{
								if (0 == materialMode)
								{
									return;
								}

								error = "配管材料が指定された為、接続できませんでした";

							}
							else if (true == entity.IsDuct ())
							{
								if (1 == materialMode)
								{
									return;
								}

								error = "ダクト材料が指定された為、接続できませんでした";
							}
							else if (true == entity.IsElectric())
							{
								// Codes 2 to 6 and 8 need the matching electric kind; 7 accepts
								// any electric entity.
								if (entity.IsElRack() && 2 == materialMode ||
									entity.IsElDuct() && 3 == materialMode ||
									entity.IsElLaceway() && 4 == materialMode ||
									entity.IsElBusduct() && 5 == materialMode ||
									entity.IsElPipe() && 6 == materialMode ||
									entity.IsElCablePipe() && 8 == materialMode ||
									entity.IsElectric() && 7 == materialMode)
								{
									return;
								}

								error = "接続できない電気材料が指定された為、接続できませんでした";
							}
							else
							{
								error = "接続できない有意点が指定された為、接続できませんでした";
							}
						}
						else
						{
							// No chained items, or a node that is neither route nor main, means no
							// usable point.
							error = "接続できない有意点が指定された為、接続できませんでした";
						}
					}
				}
				// Same ending as the other overload: substitutes suppress the message and are
				// deleted, and id is reset to 0.
				ValleLia.Databases.DbEntities externalEntities =
					GetExternalReferenceSubstituteEntity(id);
				if (0 == externalEntities.Count && false == string.IsNullOrEmpty(error))
				{
					ValleLia.Application.Message.Stock.Error(error);
				}
				DeleteEntities(externalEntities);
				id = 0;
			}
		}


		/// <summary>
		/// 材料（電気）の接続情報チェック
		/// </summary>
		/// <param name="id">ID</param>
		private void CheckElConnect (ref uint id)
		{
			if (0 != id)
			{
				// The material being drawn is the parts subset selected in the panel.
				PartsSubSet subset = FindEntity(
					this.panel.PartsSubSetID) as PartsSubSet;

				ValleLia.Entities.Facility.FacilityEntity entity =
								FindEntity(id) as ValleLia.Entities.Facility.FacilityEntity;

				//接続する相手の材料の判定
				if(null != entity && true == entity.IsElectric () && null != subset)
				{
					// Accept only when subset and target share one of six electric kinds (rack,
					// duct, laceway, busduct, cable pipe, pipe); any other pairing is rejected.
					if(true == subset.IsElRack () && true == entity.IsElRack ())
					{
						return;
					}
					else if (true == subset.IsElDuct() && true == entity.IsElDuct())
					{
						return;
					}
					else if (true == subset.IsElLaceway () && true == entity.IsElLaceway ())
					{
						return;
					}
					else if (true == subset.IsElBusduct () && true == entity.IsElBusduct ())
					{
						return;
					}
					else if (true == subset.IsElCablePipe() && 
						true == entity.IsElCablePipe())
					{
						return;
					}
					else if (true == subset.IsElPipe() && true == entity.IsElPipe())
					{
						return;
					}
					// Rejection: the message is suppressed when external reference substitutes
					// exist; those are deleted and id is reset to 0.
					ValleLia.Databases.DbEntities externalEntities =
						GetExternalReferenceSubstituteEntity(id);
					if (0 == externalEntities.Count)
					{
						ValleLia.Application.Message.Stock.Error(
							"接続できない電気材料が指定された為、接続できませんでした");
					}
					DeleteEntities(externalEntities);
					id = 0;
				}

			}
		}

		#endregion Member function



		#region プロパティー


		/// <summary>
		/// 選択した接続口がキャンバスを使用する接続口か
		/// </summary>
		private bool IsUseContextCanvas(uint id, short no)
		{
			if(null == GetUseContextCanvasItem (id , no))
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the port item only when pipeKind is 1 or 2 and id resolves to a machine; any
		/// other case gives null.
		/// </summary>
		private ChainedItem GetUseContextCanvasItem(uint id, short no)
		{
			if (1 == pipeKind || 2 == pipeKind) //ダクト
			{
				FacilityEntity entity =
					FindEntity(id) as FacilityEntity;
				if (null != entity)
				{
					if(true == entity.IsMachine ())
					{
						ChainedItem returnValue = entity.get_ChainedItem(no);
						return returnValue;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Writes the static Canvas.DefaultCanvasMode, which is shared state; a port that is
		/// neither the canvas-necessary nor the canvas-unnecessary type leaves the value unchanged.
		/// </summary>
		private void SetDefaultCanvasMode(uint id, short no)
		{
			ChainedItem item = GetUseContextCanvasItem(id, no);

			if (null != item)
			{
				if (true == item.IsDuctCanvasNecessaryConnectType())
				{
					ValleLia.Entities.Facility.Canvas.DefaultCanvasMode = true;
				}
				else if (true == item.IsDuctCanvasUnnecessaryConnectType())
				{
					ValleLia.Entities.Facility.Canvas.DefaultCanvasMode = false;
				}
			}
		}

		/// <summary>
		/// 下方向配管の種類を取得する
		/// </summary>
		private void GetContextPlanCapPath(string shapeType, 
			ref string path, ValleLia.Tools.SettingsProvider data)
		{


			List<PartsSubSetJoint> changeJoints = null;

			// Acts only in plan mode, with materialMode 0, a shape type starting with "L" and a
			// non-empty path; otherwise path and data are left untouched.
			if (false == ValleLia.Application.PlanMode ||
				materialMode != 0 || false == shapeType.StartsWith ("L") ||
				string.IsNullOrEmpty(path))
			{
				return;
			}

			changeJoints = null;

			// Each entry is split on '|' and needs at least two parts; the first part may carry
			// '+'-separated cap folder candidates.
			List<string> tmpFolderIDList = GetChangeJoints(
						shapeType, ref changeJoints);

			//配管材料のサイズをjointsのサイズを比較
			CheckJointsSize(tmpFolderIDList);

			string DefCapValue = "";
			bool bCap = false;
			string wFolderid;
			string ShowName;
			string caphelp;
			string capParts;
			int retCapNo;
			int retTypeNo;

			// bCap comes from the layer's purpose unless its JointMarkSubSet equals the excluded
			// literal; without a purpose it stays false.
			Purpose purpose = GetPurposeEntityOfLayer();
			if (null != purpose &&
				"冷媒" != purpose.JointMarkSubSet)
			{
				bCap =
					purpose.IsChangeCapParts();
			}

			if (null != tmpFolderIDList &&
				0 < tmpFolderIDList.Count)
			{
				retCapNo = -1;
				
				for (int i = 0; i < tmpFolderIDList.Count; i++)
				{
					caphelp = tmpFolderIDList[i];
					char[] charSeparators = new char[] { '|' };
					string[] stVal = caphelp.Split(charSeparators);
					if (null != stVal &&
						1 < stVal.Length)
					{
						wFolderid = stVal[0];

						List<string> CapFolderList = new List<string>();

						// Example: "A+B+C|Name" gives wFolderid "A", caphelp "A|Name" and
						// candidates from "B" and "C". A '+' at index 0, or no '+', leaves the
						// entry whole with no candidates.
						int nPoint = wFolderid.IndexOf("+");
						if (0 < nPoint)
						{
							wFolderid = stVal[0].Substring(0, nPoint);
							ShowName = stVal[1];
							caphelp = wFolderid + "|" +	ShowName;
							char[] splitChar = new char[] { '+' };
							string[] Folders =
								 stVal[0].Substring(nPoint + 1).
								Split(splitChar);
							if (null != Folders)
							{
								int nfCount = Folders.Length;
								if (nfCount > 0)
								{
									for (int n = 0; n < nfCount; n++)
									{
										ValleLia.Tools.PartsID wpid =
											new ValleLia.Tools.PartsID(Folders[n]);
										// A candidate that parses to an empty PartsID is treated
										// as a folder ID under the base folder's PartsID.
										if (true == wpid.IsEmpty())
										{
											wpid =
												new ValleLia.Tools.PartsID(wFolderid);
											wpid.FolderID = Folders[n];
										}
										CapFolderList.Add(wpid.FolderFullID);
									}
								}
							}
						}

						//材料（フォルダ）取得
						D.PartsFolder folder =
							this.CachePartsSheets.GetPartsFolder (wFolderid);

						if (null != folder)
						{
							// ShowName is replaced by the folder's name property, while caphelp
							// keeps the listed name.
							ShowName =
								folder.GetPropertyValue("名称");

							if (null != CapFolderList &&
								0 < CapFolderList.Count)
							{
								for (int capFolderIndex = 0;
									capFolderIndex < CapFolderList.Count;
									capFolderIndex++)
								{
									if (CheckCapJointsSize(CapFolderList[capFolderIndex]))
									{
										//材料（フォルダ）取得
										D.PartsFolder partsFolder =
											this.CachePartsSheets.GetPartsFolder (
												CapFolderList[capFolderIndex]);
										if (null != partsFolder)
										{
											capParts =
												partsFolder.GetPropertyValue(
												"名称");
											bool bMatch = false;
											// Prefix match: for a cap name "ABCD", the prefixes
											// "ABC", "AB" and "A" are tried in that order. The
											// full name is never tried, and a one-character name
											// tries nothing, so it never matches.
											for (int capIndex = capParts.Length - 1;
												0 < capIndex; capIndex--)
											{    
												if (ShowName.Contains(capParts.Substring(0, capIndex)))
												{
													bMatch = true;
													break;
												}
											}
											if (false == bMatch)
											{
												continue;
											}

											//キャップの設定をしている場合のみ判定する
											if (bCap)
											{
												if (DefCapValue == "")
												{
													// The first matching cap becomes the default even if
													// its type index later turns out negative.
													DefCapValue = caphelp + "|" +
														"CapPath" + "|" +
														CapFolderList[capFolderIndex];
												}

												// The lowest non-negative type index wins. Indexes
												// 3, then 1, then -1 give retCapNo 3 and then 1; the
												// -1 candidate is ignored.
												retTypeNo =
													GetDefTypeIndex(changeJoints,
													wFolderid, shapeType);

												//より安いキャップにする判定
												if (retCapNo < 0 ||
													retCapNo > retTypeNo)
												{
													if (-1 < retTypeNo)
													{
														retCapNo = retTypeNo;
														DefCapValue = caphelp + "|" +
														"CapPath" + "|" +
														CapFolderList[capFolderIndex];
													}
												}
											}
										}
									}
								}
							}
							else if (true == D_FacilityMain.FacilityEntity.IsPipeBend(folder.EntityTypeName) &&
								false == bCap && "" == DefCapValue)
							{
								DefCapValue = caphelp;
							}
						}
					}
				}
			}

			// DefCapValue has the form "folder|name|CapPath|capFolder": part 0 becomes path and
			// part 3 is stored under "CapPath". An incomplete value clears path and removes the
			// key.
			if (true == bCap)
			{
				char[] charSeparators = new char[] { '|' };
				string[] stVal = DefCapValue.Split(charSeparators);
				if (null != stVal &&
					3 < stVal.Length &&
					false == string.IsNullOrEmpty(stVal[0]) &&
					false == string.IsNullOrEmpty(stVal[3]))
				{
					path = stVal[0];
					data["CapPath"] = stVal[3];
				}
				else
				{
					path = "";
					data.Remove("CapPath");
				}
			}
			else
			{
				// Without cap handling, path is cleared only when no bend was found; otherwise it
				// is left as passed in.
				if (true == string.IsNullOrEmpty(DefCapValue))
				{
					path = "";
				}
			}
		}

		/// <summary>
		/// Returns the subset's type-change joints, and fills subSetIDList with the owning subset
		/// ID for each joint, index by index. subSetIDList is always replaced, so it is empty when
		/// the subset has no joints. A neighbour is added only then: nextID1 if it differs from
		/// subset.ID, else nextID2. Example: subset 10, nextID1 10, nextID2 20 puts subset 20's
		/// joints and IDs before those of 10; with nextID1 20 they are appended instead.
		/// </summary>
		private List<PartsSubSetJoint> GetTypeChangeJoints(PartsSubSet subset, 
			uint nextID1, uint nextID2, ChainedItems items, double panelSize,
			ref List<uint> subSetIDList)
		{
			subSetIDList = new List<uint>();

			List<PartsSubSetJoint> returnJoints = subset.GetTypeChangeJoints(
				items, panelSize);

			if (null != returnJoints && 0 < returnJoints.Count)
			{
				for (int i = 0; i < returnJoints.Count; i++)
				{
					subSetIDList.Add (subset.ID);
				}

				PartsSubSet nextSubset = null;
				if (nextID1 != subset.ID)
				{
					nextSubset = FindEntity(nextID1) as PartsSubSet;
				}
				else if (nextID2 != subset.ID)
				{
					nextSubset = FindEntity(nextID2) as PartsSubSet;
				}

				if (null != nextSubset)
				{
					List<PartsSubSetJoint> nextJoints =
						nextSubset.GetTypeChangeJoints(
						items, panelSize);

					if (null != nextJoints && 0 < nextJoints.Count)
					{
						List<uint> nextSubsetIDList = new List<uint>();
						for (int i = 0; i < nextJoints.Count; i++)
						{
							nextSubsetIDList.Add (nextSubset.ID);
						}

						if (nextID1 == subset.ID)
						{
							returnJoints.InsertRange (0, nextJoints);
							subSetIDList.InsertRange(0, nextSubsetIDList);
						}
						else
						{
							returnJoints.AddRange (nextJoints);
							subSetIDList.AddRange(nextSubsetIDList);
						}
					}
				}
			}
			
			return returnJoints;
		}
		#endregion プロパティー

	}
}
