/*
 * Rebinds the items and texts linked to a route entity when that entity is replaced by a new one,
 * and pushes container IDs, layer and purpose settings, and hide areas across the nodes of a
 * container. Most methods follow the same path: start from a node or entity, collect the related
 * node IDs or linked entity IDs, look each one up with FindFacilityEntity or FindEntity, and
 * change the entities found. The replacement methods read each linked entity's linkage items.
 * Where an item still points at the old entity, they decide from attach positions, parameter names
 * or text format whether to add a matching linkage to the new entity. AggregateHideAreas merges
 * the hide areas of several route entities into the first one and copies the merged result back to
 * the others. It then adjusts the start and end segments against the neighbouring main nodes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;


namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナクラス
    /// </summary>
    public partial class Container : SystemEntity, ValleLia.Entities.IMove, ValleLia.Entities.IFireCompartmentRoute
    {
        /// <summary>
        /// 指定ノードの接続ノードに所属エンティティを設定する
        /// </summary>
        private void SetCellChainedItemNode(ContainerNode node, FacilityEntity fEntity)
        {

            // Nothing happens unless both the node and the entity are given; a recursive call that
            // receives a null node stops here.
            if (node != null && fEntity != null)
            {
                // Parent and branch neighbours are addressed through one index range, parents
                // first. For example, 1 parent and 2 branches give i = 0, 1, 2.
                for (int i = 0; i <= node.ParentNodeCount + node.BranchNodeCount - 1; i++)
                {
                    // Recurses into the route node reached by walking from each neighbour away
                    // from the current node, passing the same entity down unchanged.
                    SetCellChainedItemNode(node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node), fEntity);
                }

				// GC.KeepAlive keeps this container reachable until the traversal above has
				// finished.
				System.GC.KeepAlive(this);
            }
        }

        // 変更履歴
        // Ver.1.2.45 2017/03/29 部屋扱いの防火区画ルートの機器交差解消が早い ---------->>>>
        /// <summary>
        /// ルート編集のルート自動生成ON/OFFをデータベースに対する操作で行う（1つのGripOperationまたはDragOperationで一度だけ行う）
        /// </summary>
        /// <param name="entities">FacilityEntityクラスのDbEntities</param>
        /// <param name="autoMode">ＯＮにする場合：TRUE　ＯＦＦにする場合：FALSE</param>
        private DbEntities SetCellAutoMode(DbEntities entities, bool autoMode)
        {

            // Returns null whatever the arguments are, so a caller gets no DbEntities back from
            // this call.
            return null;

        }
        // <<<<---------- Ver.1.2.45 2017/03/29 部屋扱いの防火区画ルートの機器交差解消が早い


        /// <summary>
		/// 設備シンボルサイズをルートに合わせる
		/// </summary>
		private void SetRouteSizeToChainedItem(ValleLia.Entities.FacilityItems.ChainedItem item, ContainerNode routeNode)
		{

			// Both the symbol and the route node are required; with either missing, the symbol is
			// left as it is.
			if (item != null && routeNode != null)
			{
				// ルート取得
				FacilityEntity entity = FindFacilityEntity(routeNode);

				// The route's facility entity supplies the size; a route without a size leaves the
				// symbol unchanged.
				if (entity != null && entity.Size != null)
				{
					// サイズ
					if (item.Size == null)
					{
						// An empty Size is created so that Copy below always has a target object.
						item.Size = new ValleLia.Entities.FacilityItems.Size();
					}

					//** Ver.1.3.86 配置物の配置、移動、回転速度向上 **//
					item.Size.Copy(entity.Size);

					// The normal is taken from the route only when the symbol's normal is parallel
					// to the route's Y vector; otherwise the symbol keeps its own normal.
					if (item.Normal.IsParallel(entity.YVector))
					{
						item.Normal = entity.Normal;
					}

				}

				System.GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// （一時的）指定ノードとその接続ノードにコンテナのIDを設定する
		/// </summary>
		private void SetEntityContainerID(ContainerNodeCollection allNodes, UInt32 containerID)
		{
			// A null or empty collection assigns nothing.
			if (allNodes != null && allNodes.Count > 0)
			{
				// Collects distinct IDs first. Each Add is preceded by Contains, so an ID shared
				// by several nodes, or repeated as a node ID and a single ID, is handled once. For
				// example, node 5 with single IDs 5 and 7 gives {5, 7}.
				UInt32Collection c = new UInt32Collection();
				foreach (ContainerNode node in allNodes)
				{
					if (!c.Contains(node.ID))
					{
						c.Add(node.ID);
					}

					// Single IDs of the node are gathered alongside its own ID.
					for (int i = 0; i < node.SingleIDCount; i++)
					{
						if (!c.Contains(node.get_SingleID(i)))
						{
							c.Add(node.get_SingleID(i));
						}
					}

					// Center IDs are read through the node's indexer, node[j], for j below
					// CenterIDCount.
					for (int j = 0; j < node.CenterIDCount; j++)
					{
						if (!c.Contains(node[j]))
						{
							c.Add(node[j]);
						}
					}

				}

				// IDs are resolved only after collection; IDs with no facility entity are skipped
				// without error.
				foreach (UInt32 id in c)
				{
					FacilityEntity entity = FindFacilityEntity(id);

					if (entity != null)
					{
						entity.ContainerID = containerID;
					}
				}

				System.GC.KeepAlive(this);
			}
			else
			{
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// （一時的）このコンテナのIDを子に設定する
		/// </summary>
		private void SetEntityContainerID(UInt32 containerID)
		{
			// Applies the ID to every node this container returns from GetAllNodes.
			SetEntityContainerID(this.GetAllNodes(), containerID);
		}


		/// <summary>
		/// ノードの黒板種別とネットワークを設定
		/// </summary>
		/// <param name="changeNode">変更したノード</param>
		/// <param name="layerID">レイヤＩＤ</param>
		/// <param name="purposeID">黒板種別ID</param>
		private void SetEntityLayer(ContainerNode changeNode, UInt32 layerID, UInt32 purposeID)
		{
			// A zero layer ID, a zero purpose ID or a null node leaves everything unchanged.
			if (layerID != 0 && purposeID != 0 && changeNode != null)
			{
				// Only nodes whose PurposeID equals the changed node's PurposeID before the update
				// are selected, so nodes of other purposes in the same network keep their
				// settings.
				ContainerNodeCollection all = changeNode.GetAllNodeCollections();
				ContainerNodeCollection target = new ContainerNodeCollection();
				foreach (ContainerNode node in all)
				{
					if (node.PurposeID == changeNode.PurposeID)
					{
						target.Add(node);
					}
				}


				// Hands the filtered set to the collection overload, which performs the actual
				// update.
				this.SetEntityLayer(target, layerID, purposeID);
			}
		}


		/// <summary>
		/// 指定ノードとその接続ノードに黒板種別とネットワークを設定する
		/// </summary>
		private void SetEntityLayer(ContainerNodeCollection allNodes, UInt32 layerID, UInt32 purposeID)
		{
			if (allNodes != null && allNodes.Count > 0)
			{
				// A zero layer ID changes nothing, even when the collection has nodes.
				if (layerID != 0)
				{
					// The purpose ID must resolve to a Purpose entity; any other entity type, or
					// no entity, leaves the nodes unchanged.
					Purpose target = FindEntity(purposeID) as Purpose;

					if (target != null)
					{
						// Layer and purpose are set on every node first.
						foreach (ContainerNode node in allNodes)
						{
							SetLayerAndPurpose(node, layerID, target);
						}

						// RecoverPurposeIDByEdgeNode runs in a second pass, so each call sees the
						// whole set already updated by the first pass.
						foreach (ContainerNode node in allNodes)
						{
							RecoverPurposeIDByEdgeNode(node);
						}

						System.GC.KeepAlive(this);
					}
				}
			}
			else
			{
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// （一時的）指定のエンティティに設備シンボルが貼り付いている場合は新しいエンティティに置き換える
		/// </summary>
		private void ReplaceLinkageItem(DbEntity baseEntity, ContainerNode newRouteNode, DbEntity newEntity, bool addRouteInfomationText)
		{

			// 変更履歴
			// Ver.1.2.0.8  2014/10/30 配線ルートの場合はルートを跨いでも移動可能とする ------------->>>>
			if (baseEntity != null && newRouteNode != null && newEntity != null)
			{
				// baseNode is found only when the replaced entity is a FacilityEntity; it stays
				// null otherwise.
				FacilityEntity faci = baseEntity as FacilityEntity;
				ContainerNode baseNode = null;
				if (faci != null)
				{
					baseNode = faci.GetContainerNode();
				}

				// The linked list holds the IDs of entities attached to the replaced entity; each
				// is examined for linkage items that must follow the new entity.
				List<UInt32> linked = baseEntity.GetLinkedList();

				if (linked != null && linked.Count > 0)
				{
					foreach (UInt32 id in linked)
					{
						DbEntity entity = FindEntity(id);

						if (entity != null)
						{
							// リンク情報一覧
							List<LinkageItem> listItem = entity.GetLinkageItems();

							RouteInfomationText infomationText = entity as RouteInfomationText;
							// A tentative route information text is handled separately. It is
							// duplicated with CreateEntity only when addRouteInfomationText is
							// true; otherwise it is left untouched.
							if (infomationText != null && infomationText.IsRouteCreateTentative())
							{
								if (addRouteInfomationText)
								{
									// 一時的
									RouteInfomationText textEntity = (RouteInfomationText)CreateEntity(entity);
									for (int i = 0; i <= listItem.Count - 1; i++)
									{
										// リンク情報
										LinkageItem titem = listItem[i];
										// Every linkage item of the original text is added to the
										// copy against the new entity, keeping its name and both
										// parameters.
										textEntity.AddLinkageItem(titem.Name, newEntity, titem.Parameter1, titem.Parameter2);
									}

									// The copy's references to the old ID are swapped for the new
									// ID; the extra true argument is passed only on this path.
									textEntity.ReplaceLinkID(baseEntity.ID, newEntity.ID, true);
								}
							}
							else
							{
								// addID records whether at least one linkage was judged to stay on
								// the new route; it triggers the TextLink pass after the loop.
								bool addID = false;

								for (int i = 0; i <= listItem.Count - 1; i++)
								{
									// リンク情報
                                    LinkageItem item = listItem[i];

                                    if (item != null)
                                    {
                                        // Items pointing at the replaced entity are tested by
                                        // attach position; other items are considered only when
                                        // the linked entity is a route information text.
                                        if (item.ID == baseEntity.ID)
                                        {
                                            if (!string.IsNullOrEmpty(item.Parameter1))
                                            {
                                                // 自分のパラメータに貼り付いているか
                                                string parameter1Value = null;
                                                // Parameter1 names a parameter of the replaced
                                                // entity whose value parses as the attach point.
                                                if (baseEntity.GetParameter(item.Parameter1, ref parameter1Value))
                                                {
                                                    Point searchPoint = Point.Parse(parameter1Value);

                                                    // 新しいルートの長さがとれるか
                                                    // array（余長なし）でとった場合、ルート終端にあるエンティティ（ノズルなど）は移動できなくなる
                                                    // よってルート本体（余長分も考慮した長さ）でとるようにする
                                                    Line routeLine = newRouteNode.Movement.GetLine();

                                                    // 起点のそれぞれのルートの情報
                                                    Line baseRouteLine = new Line();
                                                    // Defaults are used when the replaced entity has
                                                    // neither a container node nor is a FacilityEntity.
                                                    Point baseOrigin = new Point();

                                                    // With a node, the base line is the node's full
                                                    // movement line and its origin is that line's
                                                    // middle. Without a node, the line collapses to the
                                                    // facility's base point at both ends.
                                                    if (baseNode != null)
                                                    {
                                                        // 余長なしの配管線ではなく、純粋にルート（余長込み）の線を取ること
                                                        baseRouteLine = baseNode.Movement.GetLine();
                                                        baseOrigin = baseRouteLine.Middle;


                                                    }
                                                    else if (faci != null)
                                                    {
                                                        baseRouteLine.S = faci.BasePoint;
                                                        baseRouteLine.E = faci.BasePoint;

                                                        baseOrigin = faci.BasePoint;
                                                    }


                                                    // An attach point that lies directly on the new
                                                    // route keeps its linkage, now pointing at the new
                                                    // entity.
                                                    if (routeLine.IsOnLine(searchPoint))
                                                    {
                                                        entity.AddLinkageItem(item.Name, newEntity, item.Parameter1, item.Parameter2);
                                                        addID = true;
                                                    }
                                                    else
                                                    {
                                                        // Otherwise the attach point is projected onto the
                                                        // new route line, and the projection decides the
                                                        // case.
                                                        Point dummyPoint = routeLine.Project(searchPoint);

                                                        // Only projections that fall outside the old route
                                                        // line are considered further.
                                                        if (!baseRouteLine.IsOnLine(dummyPoint))
                                                        {
                                                            // ちょん切れちゃう
                                                            if (routeLine.IsOnLine(dummyPoint))
                                                            {
                                                                entity.AddLinkageItem(item.Name, newEntity, item.Parameter1, item.Parameter2);
                                                                addID = true;
                                                            }
                                                            else if (faci != null)
                                                            {
                                                                // Last case: the linkage follows when the attach
                                                                // point is nearer the new route's middle than the
                                                                // old origin. For example, with distances of 10 to
                                                                // the old origin and 4 to the new middle, 10 > 4 and
                                                                // the link is added.
                                                                Point routeCenter = routeLine.Middle;

                                                                if (baseOrigin.Distance(searchPoint) > routeCenter.Distance(searchPoint))
                                                                {
                                                                    // ちょん切れちゃう
                                                                    entity.AddLinkageItem(item.Name, newEntity, item.Parameter1, item.Parameter2);
                                                                    addID = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (infomationText != null)
                                        {
                                            // For text entities the check uses the base point the
                                            // text reports for the replaced entity, taken from its
                                            // ExternalID and ID.
                                            if (!string.IsNullOrEmpty(item.Parameter1))
                                            {
                                                // テキスト側はルートから取得した位置が合っていればいい
                                                Point basePoint = infomationText.GetLinkedBasePoint(baseEntity.ExternalID, baseEntity.ID);


                                                // The text counts as attached when its base point
                                                // lies on any line of the new route. It also counts
                                                // when the point is nearer a line's middle than the
                                                // facility's base point; the loop stops at the first
                                                // match.
                                                foreach (Line l in newRouteNode.Movement.GetLines())
                                                {
                                                    if (l.IsOnLine(basePoint))
                                                    {
                                                        // ついている
                                                        addID = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (faci != null)
                                                        {
                                                            Point o = faci.BasePoint;
                                                            Point c = l.Middle;

                                                            if (o.Distance(basePoint) > c.Distance(basePoint))
                                                            {
                                                                // 始点側
                                                                addID = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
								}

								// 一時的リンク
								if (addID)
								{
									// Only route information texts get this second pass; other
									// entities already received their new linkage inside the loop.
									RouteInfomationText routetext = entity as RouteInfomationText;
									if (routetext != null)
									{
										for (int i = 0; i <= listItem.Count - 1; i++)
										{
											// リンク情報
											LinkageItem item = listItem[i];
											if (item != null)
											{
												if (item.ID == baseEntity.ID)
												{
													// Only items named TextLink that point at the
													// replaced entity are re-added against the new
													// entity.
													if (item.Name == "TextLink")
													{
														// 一時的
														entity.AddLinkageItem(item.Name, newEntity, item.Parameter1, item.Parameter2);
													}
												}
											}
										}

										// After the links are added, the text's stored references
										// to the old ID are replaced with the new ID.
										routetext.ReplaceLinkID(baseEntity.ID, newEntity.ID);
									}
								}

							}
						}
					}
				}


				// Keeps this container reachable until the whole replacement has run.
				System.GC.KeepAlive(this);
			}
			// Ver.1.2.0.8 -------------<<<<
			
		}


		/// <summary>
		/// （一時的）指定のエンティティに設備シンボルが貼り付いている場合は新しいエンティティに置き換える
		/// </summary>
		private void ReplaceLinkageItem(DbEntity baseEntity, DbEntity newEntity)
		{
            // 変更履歴
            // Ver.1.2.39 2016/07/27 壁置きへ移動がルート内に収める必要がないようにする
            this.ReplaceLinkageItemInPipeRange(baseEntity, newEntity, false);
		}


        /// <summary>
        /// Moves linkages from baseEntity to newEntity. For a Pipe target, each attach parameter is
        /// renamed to the new pipe's parameter that matches the attach point; limitPipeRange is
        /// forwarded to that search. Identical or null entities do nothing.
        /// </summary>
        private void ReplaceLinkageItemInPipeRange(DbEntity baseEntity, DbEntity newEntity, bool limitPipeRange)
        {
            // 変更履歴
			// Ver.1.2.39 2016/06/21 ルートのコピー＞配置点機器取り残し不具合 -->
			if (baseEntity != null && newEntity != null && baseEntity.ID != newEntity.ID)
			{
				// textEntity is the first route information text already linked to the new entity;
				// the search stops at the first one found.
				RouteInfomationText textEntity = null;
				List<UInt32> newLinked = newEntity.GetLinkedList();
				if (newLinked != null && newLinked.Count > 0)
				{
					foreach (UInt32 id in newLinked)
					{
						DbEntity entity = FindEntity(id);
						if (entity != null)
						{
							textEntity = entity as RouteInfomationText;
							if (textEntity != null)
							{
								// 配置文字あり
								break;
							}
						}
					}
				}
				

				// Each entity attached to the replaced entity is examined in turn.
				List<UInt32> linked = baseEntity.GetLinkedList();
				if (linked != null && linked.Count > 0)
				{
					foreach (UInt32 id in linked)
					{
						DbEntity entity = FindEntity(id);
						if (entity != null)
						{
							// リンク情報一覧
							List<LinkageItem> listItem = entity.GetLinkageItems();

							RouteInfomationText infomationText = entity as RouteInfomationText;
							if (infomationText != null)
							{
                                // A tentative text moves all its linkage items to the new entity
                                // and replaces its ID references, but only when the new entity has
                                // no text yet. Either way, continue skips the position checks
                                // below.
                                if (infomationText.IsRouteCreateTentative())
                                {
                                    if (textEntity == null)
                                    {
                                        // 一時的
                                        for (int i = 0; i <= listItem.Count - 1; i++)
										{
											// リンク情報
											LinkageItem titem = listItem[i];
											entity.AddLinkageItem(titem.Name, newEntity, titem.Parameter1, titem.Parameter2);
										}

										infomationText.ReplaceLinkID(baseEntity.ID, newEntity.ID, true);
									}

									continue;
								}
								else
								{
									// A non-tentative text on the old entity causes a tentative
									// text already on the new entity to be deleted.
									if (!infomationText.IsRouteCreateTentative() && textEntity != null && textEntity.IsRouteCreateTentative())
									{
										textEntity.Delete();
									}
								}
							}
							
							// 移動先に配置点を保持しているかチェックする
							for (int i = 0; i <= listItem.Count - 1; i++)
							{
								// リンク情報
								LinkageItem item = listItem[i];
								
                                if (item != null)
                                {
									// Only linkage items that point at the replaced entity are
									// transferred.
									if (item.ID == baseEntity.ID)
                                    {
                                        if (!string.IsNullOrEmpty(item.Parameter1))
                                        {
											// 自分のパラメータに貼り付いているか
											string parameter1Value = null;
                                            if (baseEntity.GetParameter(item.Parameter1, ref parameter1Value))
                                            {
											  // ポイントで探し、一致するパラメータ１を探す
												Point searchPoint = Point.Parse(parameter1Value);

												// For a Pipe, the item's Parameter1 is overwritten
												// in place with the pipe's parameter name found for
												// the search point. For other entity types the old
												// name is kept.
												Pipe newPipe = newEntity as Pipe;
												if (newPipe != null)
												{
													// パラメータ名を発見する
													item.Parameter1 = newPipe.GetSearchPointParameterName(searchPoint, limitPipeRange);
												}

												// 見つけたパラメータ名があり、チェック
												string newPipeCheckValue = null;
												// The linkage is added only when a parameter name
												// exists and the new entity actually has that
												// parameter.
												if (!string.IsNullOrEmpty(item.Parameter1) &&
													newEntity.GetParameter(item.Parameter1, ref newPipeCheckValue))
												{
													entity.AddLinkageItem(item.Name, newEntity, item.Parameter1, item.Parameter2);
												}
											
											}
											
                                        }
										else
										{
											// Items without an attach parameter apply only to
											// non-text entities that have a String parameter.
											// Their StringFormat is rebuilt by GetTextStringFormat
											// for the new entity.
											RouteInfomationText linkedText = entity as RouteInfomationText;
											if (linkedText == null)
											{
												string canQty = null;
												if (entity.GetParameter("String", ref canQty))
												{
													entity.AddLinkageItem(item.Name, newEntity, item.Parameter1, item.Parameter2);

													string format = null;
													if (entity.GetParameter("StringFormat", ref format))
													{
														// フォーマット変更
														entity.GetParameter("StringFormat", ref format);
														format = GetTextStringFormat(format, baseEntity.ID, newEntity);
														if (!string.IsNullOrEmpty(format))
														{
															entity.SetParameter("StringFormat", format);
														}
														else
														{
															// An empty rebuilt format clears all linkage items
															// of the entity and resets StringFormat to the
															// String value read earlier.
															entity.ClearLinkageItem();
															entity.SetParameter("StringFormat", canQty);

														}
													}
												}
											}
										}
									}
								}
							}

                            // Any route information text gets its stored old ID replaced by the
                            // new ID after its items are processed.
                            if (infomationText != null)
                            {
                                infomationText.ReplaceLinkID(baseEntity.ID, newEntity.ID);
                            }

						}
					}
				}


				// Both branches end with GC.KeepAlive so this container stays reachable through
				// the method.
				System.GC.KeepAlive(this);
			}
			else
			{
				System.GC.KeepAlive(this);
			}
			// Ver.1.2.39 2016/06/21 <--------

		}

		/// <summary>
		/// 計測線に設備シンボルが貼り付いている場合は解除する
		/// </summary>
		private void DeleteLinkageItemforMeasure(DbEntity baseEntity, Int16 no)
		{
			if (baseEntity != null)
			{
				// Only a FacilityEntity supplies the Vector used for the parallel test; other
				// entity types are ignored.
				FacilityEntity faci = baseEntity as FacilityEntity;
				if (faci != null)
				{
					List<UInt32> linked = baseEntity.GetLinkedList();

					if (linked != null && linked.Count > 0)
					{
                        string linkedVector = null;

						foreach (UInt32 id in linked)
						{
							DbEntity entity = FindEntity(id);

							if (entity != null)
							{
                                linkedVector = null;
                                // Linked entities without a Vector parameter are skipped.
                                if (entity.GetParameter("Vector", ref linkedVector))
                                {
                                    Point linkVec = Point.Parse(linkedVector);
                                    Point v = faci.Vector;

                                    // ベクトル整合
                                    if (v.IsParallel(linkVec))
                                    {

                                        // リンク情報一覧
                                        List<LinkageItem> listItem = entity.GetLinkageItems();
                                        for (int i = 0; i <= listItem.Count - 1; i++)
                                        {
                                            // リンク情報
                                            LinkageItem item = listItem[i];

                                            if (item != null)
                                            {
                                                // DragPoint0 and DragPoint1 links are deleted,
                                                // except that no = 1 keeps a link to FlowInPoint and
                                                // no = 2 keeps a link to FlowOutPoint. For example,
                                                // with no = 1 a DragPoint0 on FlowInPoint stays
                                                // while a DragPoint1 on FlowOutPoint is deleted.
                                                if (item.Name == "DragPoint0" || item.Name == "DragPoint1")
                                                {
                                                    if (no == 1 && item.Parameter1 == "FlowInPoint")
                                                    {
                                                        continue;
                                                    }
                                                    else if (no == 2 && item.Parameter1 == "FlowOutPoint")
                                                    {
                                                        continue;
                                                    }

                                                    entity.DeleteLinkageItem(item.Name);
                                                }
                                            }
                                        }
                                    }

                                }
							}
						}
					}


					System.GC.KeepAlive(this);
				}
			}
		}


		/// <summary>
		/// 配線ルートの場合、配線管理表に「新ルートIdタグ」としてIdを登録する
		/// </summary>
		private void InsertRouteIDForElectricWireManagementInfo(DbEntity baseEntity, DbEntity newEnt)
		{
			// Only a FacilityEntity can be checked for being electric; other entities do nothing.
			FacilityEntity node = baseEntity as FacilityEntity;
			if (node != null)
			{
				// Non-electric routes leave the wire management information untouched.
				if (!node.IsElectric())
				{
					System.GC.KeepAlive(this);
				}
				else
				{
					// The management information is found by type, so the first match of that type
					// receives the ID; without one, nothing is recorded.
					ElectricWireManagementInfos entity = this.FindEntity(typeof(ElectricWireManagementInfos)) as ElectricWireManagementInfos;
					if (entity == null)
					{
						System.GC.KeepAlive(this);
					}
					else
					{
						// Records the new route ID against the old route ID.
						entity.InsertNewRouteID(baseEntity.ID, newEnt.ID);

						System.GC.KeepAlive(this);
					}
				}

			}
		}


		/// <summary>
		/// 指定のコンテナを削除する
		/// </summary>
		private void DeleteContainer(Container container)
		{
			if (container != null)
			{
				// The other container is backed up first. Its entities are then reassigned to this
				// container's ID before its node collection is cleared and the container itself
				// deleted.
				container.Backup();
				container.SetEntityContainerID(this.ID);
				container.Nodes = null;
				container.Delete();

				System.GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// 複数のルートだったときに防火区画を集約する
		/// </summary>
		private void AggregateHideAreas(List<ContainerNode> routelist, List<ContainerNode> nodelist)
		{
            // 変更履歴
			// 2016/10/23 配線を移動したときに配線リンクＩＤに重複があることがある
			
			if (routelist != null && routelist.Count > 0 && nodelist != null && nodelist.Count > 0)
			{
				// A single route has nothing to merge.
				if (routelist.Count < 2)
				{
					System.GC.KeepAlive(this);
				}
				else
				{
					
						// The route entities are collected from the route list by
						// GetNodesEntities.
						DbEntities entities = new DbEntities();
					// 最初か最後のルートの情報を更新する
					// 金物を考慮しているのでここ使ってる
					GetNodesEntities(routelist, ref entities);

					if (routelist.Count > 0)
					{
						// フィーチャー
						FacilityEntity first = null;
						// The first facility entity becomes the aggregate. It adds its own
						// computed areas, and every later entity contributes both its stored
						// HideAreas and its computed areas to it.
						foreach (DbEntity e in entities.Values)
						{
							FacilityEntity entity = e as FacilityEntity;
							if (entity != null)
							{
								if (first == null)
								{
									first = entity;
									entity.AddHideArea(entity.GetHideAreas());

								}
								else
								{
									first.AddHideArea(entity.HideAreas);
									first.AddHideArea(entity.GetHideAreas());
								}
							}
						}
						if (first != null)
						{
							// ルートの情報
							if (routelist.Count > 1)
							{
								// masterFound becomes true at the first route node and false at
								// the last. Non-route nodes seen in between add joint hide areas
								// computed against the first entity's vector.
								bool masterFound = false;
                                Point firstVec = first.Vector;
                                for (int i = 0; i < nodelist.Count - 1; i++)
								{
									if (!nodelist[i].IsRoute())
									{
										if (masterFound)
										{
											
												FacilityEntity faci = FindFacilityEntity(nodelist[i]);
												if (faci != null)
												{
													first.AddHideArea(faci.GetJointHideAreas(firstVec));
												}
										}
									}
									else if (object.ReferenceEquals(routelist[0], nodelist[i]))
									{
										// 企画発見
										masterFound = true;
									}
									else if (routelist.Count - 1 >= 0 && object.ReferenceEquals(routelist[routelist.Count - 1], nodelist[i]))
									{
										masterFound = false;
									}
								}
							}

							// Viewport IDs are cleared so they can be set again from the merged
							// areas.
							first.HideViewportIDClear();

							// 始点終点で方向が異なる

							// 方向が一定ではない
							Int16 tohidenum = 1;
							// Chained item numbers for the start and end sides; by default item 1
							// is used at the start and item 2 at the end.
							Int16 frhidenum = 2;

							// 始点終点はフィーチャーと合わせる
							// 終点側で再度合流があるため
							// 番号調整
							Point baseVec = first.Vector;
							Point v = routelist[0].Movement.Vector;

							// A negative component of the first route's direction along the
							// aggregate's vector reverses the areas and swaps the numbers. For
							// example, vector (1,0,0) and route (-1,0,0) give -1, so the start
							// uses item 2.
							if (v.ComponentsOfVector(baseVec) < 0)
							{
								first.ReverseHideAreas();
								tohidenum = 2;
								frhidenum = 1;
							}

							// ビューポートＩＤ確定
							// 防火区画更新反映
							foreach (DbEntity e in entities.Values)
							{
								// Every other entity drops its viewport IDs and areas and takes a
								// copy of the merged HideAreas.
								FacilityEntity entity = e as FacilityEntity;
								if (entity != null && first.ID != entity.ID)
								{
									// フィーチャーを合わせる
									entity.HideViewportIDClear();
									entity.ClearHideArea();
									entity.AddHideArea(first.HideAreas);
								}
							}

							// 始点側
							ContainerNode firrstRoute = routelist[0];
							// The start segment is updated between its chained item point and the
							// origin of the main node on the parent side, and the same update is
							// then applied to every other entity.
							ContainerNode firstmastrer = firrstRoute.GetMainNodeOfParentSide();
							// entities is keyed by node ID, so the first route node's ID selects
							// its facility entity.
							FacilityEntity first2 = entities[firrstRoute.ID] as FacilityEntity;
							if (first2 != null)
							{
								Int16 itemNo = tohidenum;

								if (first2.get_ChainedItem(itemNo) != null)
								{
									Point ht = firstmastrer.Movement.OrignPoint;
									Point to = first2.get_ChainedItem(itemNo).Point;

									first2.UpdateHideArea(to, ht);

									// 反映
									foreach (DbEntity e in entities.Values)
									{
										FacilityEntity entity = e as FacilityEntity;
										if (entity != null && first2.ID != entity.ID)
										{
											// フィーチャーを合わせる
											Point ht2 = firstmastrer.Movement.OrignPoint;
											Point to2 = first2.get_ChainedItem(itemNo).Point;
											entity.UpdateHideArea(to2, ht2);
										}
									}
								}
							}


							// 終端側
							ContainerNode lasttRoute = routelist[routelist.Count - 1];
							// The end side mirrors the start, using the main node on the branch
							// side and the end chained item number.
							ContainerNode lastmastrer = lasttRoute.GetMainNodeOfBranchSide();
							FacilityEntity last = entities[lasttRoute.ID] as FacilityEntity;
							if (last != null)
							{
								Int16 itemNo = frhidenum;
								if (last.get_ChainedItem(itemNo) != null)
								{
									Point ht = lastmastrer.Movement.OrignPoint;
									Point to = last.get_ChainedItem(itemNo).Point;

									last.UpdateHideArea(to, ht);

									// 反映
									foreach (DbEntity e in entities.Values)
									{
										FacilityEntity entity = e as FacilityEntity;
										if (entity != null && last.ID != entity.ID)
										{

											// フィーチャーを合わせる
											Point ht2 = lastmastrer.Movement.OrignPoint;
											Point to2 = last.get_ChainedItem(itemNo).Point;

											entity.UpdateHideArea(to2, ht2);

										}
									}
								}
							}
						}
					}

					System.GC.KeepAlive(this);
				}


			}
			else
			{
				System.GC.KeepAlive(this);
			}
		}

	}
}
