/*
 * Places one route segment (pipe or duct) from the current base point toward a picked or hovered
 * point. It settles both ends' connections, heights and flow direction, then passes the two points
 * to SetRoute. The partial class's fields carry state between calls: keepPoint, keepSearchEntityID
 * and keepExternalID hold the last hovered point, while connectID, connectNo and container
 * describe the start connection. The order of steps is validation, then end-point resolution, then
 * start-connection checks, then plan-mode vertical nodes, then an optional vertical segment, then
 * end fitting for flexible shapes, then the final SetRoute. setEntityFlag blocks re-entry and is
 * cleared on every return except the re-entrant one.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Commands.Facility;

public partial class PipingCreate : FacilityCommand
{
	/// <summary>
	/// Returns false when placement is refused: no base point, missing stock, missing size, a
	/// failed vertical segment on a stand-alone container, or a failed final SetRoute. A null
	/// tempPoint means the route is drawn from keepPoint or the picked points instead of a hovered
	/// point.
	/// </summary>
	private bool SetEntity(SelectedPoint tempPoint)
	{
		// Resets backInfo so that a value left by an earlier call is never given this call's
		// created nodes at the end.
		backInfo = null;
		// A nested call made while one is running returns true at once and leaves the flag for the
		// outer call to clear.
		if (setEntityFlag)
		{
			return true;
		}
		lastCanvasflag = false;
		setEntityFlag = true;
		if (!basePointFlag)
		{
			setEntityFlag = false;
			return false;
		}
		// Material modes 0 and 1 need a parts subset that has stock; the check reports its own
		// message when it fails.
		if (materialMode < 2 && EmptyPartsSubSetStockErrorMsgOut(panel.PartsSubSetID))
		{
			setEntityFlag = false;
			return false;
		}
		if (panel.IsSelectedConnectSize() && !panel.IsSelectedPurposeSize())
		{
			Application.Message.Stock.Error("サイズが入力されていません");
			setEntityFlag = false;
			return false;
		}
		bool temporaryRoute;
		// A hovered point is copied into keepPoint, and keepPoint is never cleared here. Later
		// calls with a null tempPoint therefore still use the last hovered point ahead of the
		// picked points.
		if (tempPoint != null)
		{
			temporaryRoute = tempMode;
			if (keepPoint == null)
			{
				keepPoint = new SelectedPoint();
			}
			keepPoint.Copy(tempPoint);
			keepExternalID = 0u;
			DbEntity searchEntity = tempPoint.SearchEntity;
			// The search ID comes from SearchEntity first, then from SearchExternalEntity, which
			// also supplies an external ID. With neither, the ID is 0 and keepExternalID keeps its
			// value of 0.
			if (searchEntity != null)
			{
				keepSearchEntityID = searchEntity.ID;
			}
			else
			{
				DbEntity searchExternalEntity = tempPoint.SearchExternalEntity;
				if (searchExternalEntity != null)
				{
					keepExternalID = searchExternalEntity.ExternalID;
					keepSearchEntityID = tempPoint.SearchExternalEntity.ID;
				}
				else
				{
					keepSearchEntityID = 0u;
				}
			}
		}
		else
		{
			temporaryRoute = false;
		}
		SelectedPoint selectedPoint = null;
		// planeView is true only when the chosen point's viewport looks straight down the Z axis.
		if (keepPoint != null)
		{
			selectedPoint = keepPoint;
			planeView = keepPoint.Viewport.Normal.IsParallel(Point.ZVector);
		}
		else if (selectPoint.Count > 0)
		{
			selectedPoint = selectPoint[selectPoint.Count - 1];
			planeView = selectPoint[selectPoint.Count - 1].Viewport.Normal.IsParallel(Point.ZVector);
		}
		Point startPoint = default(Point);
		Point endPoint = default(Point);
		keepLastConnectID = 0u;
		uint endConnectID = 0u;
		short endConnectNo = 0;
		double height = settingPanel.Height;
		// A destination height overrides the panel height and forces plan-view handling.
		if (destinationInfo.Enabled)
		{
			height = destinationInfo.Height;
			planeView = true;
		}
		int routeDuplicationStatus = 0;
		bool cellRouteFound = false;
		verticalSlope = angleSettingPanel.Bend;
		direction = true;
		// direction starts true. With a non-zero slope, outside plan mode and in material mode 0,
		// SlopeReverse flips it once and a layer purpose with FlowDirection 0 flips it again. For
		// example, SlopeReverse on together with FlowDirection 0 makes two flips, so direction
		// stays true.
		if (!Application.PlanMode && materialMode == 0 && angleSettingPanel.Slope != 0.0)
		{
			bool reverseSlope = false;
			if (angleSettingPanel.SlopeReverse && angleSettingPanel.Slope != 0.0)
			{
				reverseSlope = true;
			}
			Purpose purposeEntityOfLayer = GetPurposeEntityOfLayer();
			if (purposeEntityOfLayer != null && purposeEntityOfLayer.FlowDirection == 0)
			{
				reverseSlope = !reverseSlope;
			}
			if (reverseSlope)
			{
				direction = false;
			}
		}
		verticalRouteSetButton = false;
		lastverticalRouteSetButton = false;
		if (string.IsNullOrEmpty(verticalRouteShapeType))
		{
			verticalRouteShapeType = ioverticalRouteShapeType;
		}
		if (string.IsNullOrEmpty(lastverticalRouteShapeType))
		{
			lastverticalRouteShapeType = ioverticalRouteShapeType;
		}
		// An existing container means the route continues from basePoint, so only the end
		// connection is resolved here.
		if (container != null)
		{
			startPoint = basePoint;
			if (keepPoint != null && !destinationInfo.Enabled)
			{
				endPoint = keepPoint.Point;
				GetConnect(keepPoint, keepExternalID, keepSearchEntityID, startPoint, ref endConnectID, ref endConnectNo);
				CheckConnect(ref endConnectID, ref endConnectNo);
				// For flexible shapes outside material mode 0, a negative end connection number
				// keeps the Z of the searched point instead of the picked Z.
				if (materialMode != 0 && shapeFlexibleRoute && endConnectNo < 0)
				{
					endPoint.Z = keepPoint.SearchPoint.Z;
				}
			}
			else if (selectPoint.Count > 0 && !destinationInfo.Enabled)
			{
				endPoint = selectPoint[0].Point;
				uint searchID = 0u;
				uint externalID = 0u;
				if (selectPoint[0].SearchEntity != null)
				{
					searchID = selectPoint[0].SearchEntity.ID;
				}
				else if (selectPoint[0].SearchExternalEntity != null)
				{
					searchID = selectPoint[0].SearchExternalEntity.ID;
					externalID = selectPoint[0].SearchExternalEntity.ExternalID;
				}
				GetConnect(selectPoint[0], externalID, searchID, startPoint, ref endConnectID, ref endConnectNo);
				CheckConnect(ref endConnectID, ref endConnectNo);
				if (materialMode != 0 && shapeFlexibleRoute && endConnectNo < 0)
				{
					endPoint.Z = selectPoint[0].SearchPoint.Z;
				}
			}
			else
			{
				// With no end point, a non-plan view returns true with nothing drawn. Otherwise a
				// vertical segment is made from basePoint up to height, and clearing planeView
				// skips the plan-height block below.
				if (!planeView && !destinationInfo.Enabled)
				{
					setEntityFlag = false;
					return true;
				}
				if (!tempMode)
				{
					settingPanel.AddHeightHistory(height);
				}
				planeView = false;
				temporaryRoute = true;
				endPoint = basePoint;
				endPoint.Z = height;
			}
			if (planeView)
			{
				if (!tempMode)
				{
					settingPanel.AddHeightHistory(height);
				}
				// The start height is kept when a free bend is used with a flexible shape, and
				// also in plan mode when a flexible shape has an end connection.
				if ((!angleSettingPanel.IsFreeBend() || !shapeFlexibleRoute) && (!Application.PlanMode || !shapeFlexibleRoute || endConnectID == 0))
				{
					startPoint.Z = height;
				}
				if (materialMode == 0 || !shapeFlexibleRoute || endConnectNo >= 0)
				{
					endPoint.Z = height;
				}
				// Any height change enables the bend angle. For example, a base Z of 2.5 and a
				// height of 3.0 make start Z 3.0, which differs from the base.
				if (!Calc.IsNearZero(basePoint.Z - startPoint.Z) || !Calc.IsNearZero(endPoint.Z - startPoint.Z))
				{
					angleSettingPanel.EnabledBend = true;
				}
			}
		}
		else
		{
			// Starts a new route. A first pick that hit only an external entity, outside tracker
			// or branch mode, sets the start connection from that pick.
			if (selectPoint.Count > 0 && !panel.IsTrackerOrBranch && selectPoint[0].Entity == null && selectPoint[0].SearchExternalEntity != null)
			{
				GetConnect(selectPoint[0], ref connectID, ref connectNo);
			}
			textEntity = null;
			textFlag = false;
			bool connectFixed = false;
			startPoint = basePoint;
			SelectedPoint targetPoint = null;
			uint targetSearchID = 0u;
			uint targetExternalID = 0u;
			// The end target comes from keepPoint first, then the second pick, and only then the
			// first pick, which is used only when there are no base entities.
			if (keepPoint != null)
			{
				targetPoint = keepPoint;
			}
			else if (selectPoint.Count > 1)
			{
				targetPoint = selectPoint[1];
			}
			else if (selectPoint.Count > 0 && baseEntities == null)
			{
				targetPoint = selectPoint[0];
			}
			if (keepPoint != null)
			{
				targetSearchID = keepSearchEntityID;
				targetExternalID = keepExternalID;
			}
			else if (targetPoint != null)
			{
				DbEntity targetSearchEntity = targetPoint.SearchEntity;
				if (targetSearchEntity != null)
				{
					targetSearchID = targetSearchEntity.ID;
					targetExternalID = targetPoint.SearchEntity.ExternalID;
				}
				else
				{
					DbEntity targetSearchExternalEntity = targetPoint.SearchExternalEntity;
					if (targetSearchExternalEntity != null)
					{
						targetSearchID = targetSearchExternalEntity.ID;
						targetExternalID = targetPoint.SearchExternalEntity.ExternalID;
					}
				}
			}
			if (targetPoint != null && !destinationInfo.Enabled)
			{
				endPoint = targetPoint.Point;
				GetConnect(targetPoint, targetExternalID, targetSearchID, startPoint, ref endConnectID, ref endConnectNo);
				CheckConnect(ref endConnectID, ref endConnectNo);
				if (materialMode != 0 && shapeFlexibleRoute && endConnectNo < 0)
				{
					endPoint.Z = targetPoint.SearchPoint.Z;
				}
				else if (materialMode == 0 && connectID != 0 && connectNo < 0 && endConnectID != 0 && endConnectNo < 0 && Calc.IsNearZero(angleSettingPanel.Slope) && !editHeight && settingPanel != null && settingPanel.ConnectHeightMode && !Application.PlanMode && GetCellRoute(ref connectID, ref startPoint, ref endConnectID, ref endPoint))
				{
					cellRouteFound = true;
					connectFixed = true;
				}
			}
			else
			{
				// With no target, the end equals the start, which gives a zero-length route.
				endPoint = startPoint;
			}
			FacilityEntity connectEntity = FindEntity(connectID) as FacilityEntity;
			if (planeView && !cellRouteFound)
			{
				if (!tempMode)
				{
					settingPanel.AddHeightHistory(height);
				}
				if (!angleSettingPanel.IsFreeBend() || !shapeFlexibleRoute || connectID != 0)
				{
					// A route entity joined at number 0 always takes the panel height at its
					// start, even in the flexible plan-mode case that is excluded below.
					if (connectEntity != null && connectEntity.IsRoute() && connectNo == 0)
					{
						startPoint.Z = height;
					}
					else if (!Application.PlanMode || !shapeFlexibleRoute || endConnectID == 0)
					{
						startPoint.Z = height;
					}
				}
				if (materialMode == 0 || !shapeFlexibleRoute || endConnectNo >= 0)
				{
					endPoint.Z = height;
				}
				else if (Application.PlanMode && shapeFlexibleRoute)
				{
					endPoint.Z = height;
				}
			}
			if (connectID != 0 && connectEntity != null)
			{
				// The start entity's container is dropped if its node list does not hold that
				// entity.
				container = (Container)FindEntity(connectEntity.ContainerID);
				if (container != null && container.Nodes.Find(((DbEntity)connectEntity).ID) == null)
				{
					container = null;
				}
				if (container != null && connectEntity.IsRoute())
				{
					// Looks for a tentative route information text linked to the start route. This
					// runs only for a final (non-temporary) route with size text shown, joined at
					// a positive number with an original connection. When several match, the last
					// one found is kept.
					if (connectNo > 0 && connectEntity.ChainedItems != null && connectEntity.ChainedItems.IsOriginalConnect() && !temporaryRoute && displayPanel.SizeText)
					{
						List<uint> linkedList = ((DbEntity)connectEntity).GetLinkedList();
						if (linkedList != null && linkedList.Count > 0)
						{
							foreach (uint linkedID in linkedList)
							{
								DbEntity dbEntity = FindEntity(linkedID);
								if (dbEntity != null)
								{
									if (dbEntity is RouteInfomationText routeInfomationText && routeInfomationText.IsRouteCreateTentative())
									{
										textEntity = routeInfomationText;
									}
								}
							}
						}
					}
					ChainedItem chainedItem = connectEntity.get_ChainedItem(connectNo);
					// Joining at an item that is not a connect end splits the container. The
					// container is then reloaded if the entity has moved into a different one.
					if (chainedItem != null && !chainedItem.ConnectEnd)
					{
						container.SeparateContainer(connectEntity, chainedItem);
						uint containerID = container.ID;
						if (connectEntity.ContainerID != containerID)
						{
							container = (Container)FindEntity(connectEntity.ContainerID);
						}
					}
				}
				if (!cellRouteFound)
				{
					// In plan mode, for pipe kind 1, the node height is base Z plus half of Size2;
					// for example, Size2 100 at Z 2000 gives 2050. Elsewhere the node height is
					// the panel height. An existing vertical node is reused first, and in plan
					// view a new one may be created at pitch spacing.
					if (container != null && basePointNormal.IsParallel(Point.ZVector) && (connectEntity.IsRoute() || connectNo == 0) && (!commandEndFlag || addMode || IsConnectMaterialModeForCanExtendEntity(materialMode)))
					{
						Point pH = startPoint;
						if (Application.PlanMode && materialMode < 2)
						{
							if (pipeKind == 1)
							{
								pH.Z = panel.Size2 * 0.5 + pH.Z;
							}
						}
						else
						{
							pH.Z = height;
						}
						uint pCID = connectID;
						ContainerNode inNode = null;
						if (container.GetVerticalRouteNode(ref pCID, pH, false, ref inNode))
						{
							connectID = pCID;
							connectNo = 0;
							connectFixed = true;
						}
						if (Application.PlanMode && materialMode < 2 && planeView)
						{
							uint pN = pCID;
							if (inNode != null)
							{
								pN = inNode.ID;
							}
							double pitch = updnPanel.Pitch;
							if (container.CreateVerticalRouteNode(pN, pH, ref verticalRouteShapeType, pitch, ref pCID))
							{
								verticalRouteSetButton = true;
								connectID = pCID;
								connectNo = 0;
								connectFixed = true;
							}
						}
						uint newConnectID = connectID;
						// A lost connection also drops the entity and the container, so a new
						// container is created further on.
						if (newConnectID == 0)
						{
							connectEntity = null;
							container = null;
						}
						else
						{
							connectEntity = FindEntity(newConnectID) as FacilityEntity;
						}
					}
					if (connectNo < 0)
					{
						// A start on the body of a duct box or diffuser always reverses the flow
						// direction.
						if (connectEntity.IsDuctBox() || connectEntity.IsDiffuser())
						{
							direction = false;
						}
						if (targetPoint == null || !IsConnectMaterialModeForCanExtendEntity(materialMode))
						{
							if (!shapeFlexibleRoute)
							{
								bool checkDirection = true;
								// In connect-height mode, a body item must face the drawing
								// direction within the TiltMax tilt (default 2.0). When it does,
								// both ends and the panel take that item's aligned height.
								// Levelled chambers and hoods measure from their rectangle item
								// instead.
								if (!editHeight && settingPanel != null && settingPanel.ConnectHeightMode)
								{
									checkDirection = false;
									Point slopeVector = GetSlopeVector(startPoint, endPoint);
									Point searchPoint = slopeVector;
									if (connectEntity.IsPipe_Cell())
									{
										searchPoint = slopeVector.UnitVectorXY();
									}
									ChainedItem baseItem = connectEntity.GetChainedItem(basePoint, searchPoint, true);
									bool junction = false;
									if (baseItem != null)
									{
										bool solidOnly = materialMode == 0 || materialMode == 1;
										bool parallel = baseItem.IsParallel_JunctionItem(searchPoint, Application.Settings.GetDouble("StaticSettings.Facility.TiltMax", 2.0), solidOnly, false);
										junction = (baseItem.Point.IsNear(basePoint) || connectEntity.IsPipe_Cell() || connectEntity.IsDuctBox()) && parallel;
									}
									if (junction)
									{
										if (!slopeVector.IsParallel(Point.ZVector))
										{
											var size = GetSize();
											if (size != null)
											{
												if (baseItem.YVector.IsParallel(Point.ZVector))
												{
													baseItem.Normal = baseItem.YVector;
												}
												baseItem.Size.Copy(size);
												baseItem.Point = basePoint;
												double itemHeight = baseItem.Point.Z;
												if (!baseItem.IsCellConnectType())
												{
													itemHeight = baseItem.GetHeight(settingPanel.VerticalAlignment);
													if (materialMode == 1 && settingPanel.EnabledLevelUpControl)
													{
														if (connectEntity is Chamber levelChamber)
														{
															ChainedItem rectangleItem = levelChamber.GetRectangleToChainedItem(basePoint, slopeVector);
															itemHeight = GetHeight(rectangleItem, settingPanel.VerticalAlignment, settingPanel.LevelUpAlignment, GetSize(), basePoint);
														}
														else if (connectEntity.IsHood())
														{
															if (connectEntity is Diffuser hood)
															{
																ChainedItem hoodItem = hood.GetRectangleToChainedItem(basePoint, slopeVector);
																itemHeight = GetHeight(hoodItem, settingPanel.VerticalAlignment, settingPanel.LevelUpAlignment, GetSize(), basePoint);
															}
														}
													}
												}
												SetPanelHeight(itemHeight);
												startPoint.Z = itemHeight;
												endPoint.Z = itemHeight;
											}
											connectFixed = true;
										}
									}
									else if (connectEntity.IsHood() && baseItem != null && baseItem.Vector.IsParallel(Point.ZVector) && baseItem.Vector.IsNear(((PartsEntity)connectEntity).Normal) && !startPoint.IsNear(basePoint))
									{
										checkDirection = true;
									}
									else
									{
										Application.Message.Stock.Error("接続できない方向に作図された為、接続できませんでした");
										connectID = 0u;
										connectNo = 0;
									}
								}
								if (checkDirection)
								{
									// When the start has left basePoint on a non-cell entity, an
									// item at basePoint facing base-to-start is tried first. If it
									// does not match, an item facing start-to-end at the aligned
									// height must exist, or the connection is dropped.
									if (!startPoint.IsNear(basePoint) && !connectEntity.IsPipe_Cell())
									{
										Point routeVector = GetSlopeVector(basePoint, startPoint);
										ChainedItem startItem = connectEntity.GetChainedItem(basePoint, routeVector, true);
										if (startItem == null || !startItem.Point.IsNear(basePoint) || !startItem[routeVector].IsNear(routeVector))
										{
											routeVector = GetSlopeVector(startPoint, endPoint);
											Point heightPoint = startPoint;
											if (connectEntity.IsDuctBox())
											{
												Chamber ductBox = (Chamber)connectEntity;
												if (trackerViewport != null)
												{
													// Duct boxes that hide their plane and have a
													// connected diffuser are searched again along the
													// start-to-end direction, in a single view only when
													// that view faces the box normal.
													if (ductBox.HidePlaneSingle && ((FacilityEntity)ductBox).canSingleDepiction(trackerViewport) && ductBox.GetConnectedDiffuser() != null)
													{
														Point viewNormal = Point.ZVector * trackerViewport.TransformReverseMatrix;
														if (((PartsEntity)ductBox).Normal.IsNear(viewNormal))
														{
															startItem = connectEntity.GetChainedItem(basePoint, routeVector, true);
														}
													}
												}
												else if (ductBox.HidePlaneSingle && ductBox.GetConnectedDiffuser() != null)
												{
													startItem = connectEntity.GetChainedItem(basePoint, routeVector, true);
												}
											}
											if (!routeVector.IsParallel(Point.ZVector) && startItem != null)
											{
												var size = GetSize();
												if (size != null)
												{
													if (startItem.YVector.IsParallel(Point.ZVector))
													{
														startItem.Normal = startItem.YVector;
													}
													startItem.Size.Copy(size);
													double itemHeight = startItem.GetHeight(settingPanel.VerticalAlignment);
													// Moves the probe height by the item's aligned
													// height minus base Z. For example, base Z 1000,
													// item height 1200 and start Z 1000 give a probe Z
													// of 1200.
													heightPoint.Z = itemHeight - basePoint.Z + heightPoint.Z;
												}
												ChainedItem heightItem = connectEntity.GetChainedItem(heightPoint, routeVector, true);
												if (heightItem == null || !heightItem[routeVector].IsNear(routeVector))
												{
													Application.Message.Stock.Error("接続できない高さに作図された為、接続できませんでした");
													connectID = 0u;
													connectNo = 0;
												}
											}
											else
											{
												Application.Message.Stock.Error("接続できない方向に作図された為、接続できませんでした");
												connectID = 0u;
												connectNo = 0;
											}
											connectFixed = true;
										}
									}
									else
									{
										// A start at basePoint (or any cell) needs an item at the
										// start facing start-to-end. For non-vertical routes that
										// item must also exist at the aligned height.
										if (!startPoint.IsNear(basePoint) && connectEntity.IsPipe_Cell())
										{
											connectFixed = true;
										}
										Point routeVector = GetSlopeVector(startPoint, endPoint);
										ChainedItem startItem = connectEntity.GetChainedItem(startPoint, routeVector, true);
										if (startItem != null && (startItem.Point.IsNear(startPoint) || connectEntity.IsPipe_Cell()) && startItem[routeVector].IsNear(routeVector))
										{
											if (!routeVector.IsParallel(Point.ZVector))
											{
												Point heightPoint = startPoint;
												var size = GetSize();
												if (size != null)
												{
													if (startItem.YVector.IsParallel(Point.ZVector))
													{
														startItem.Normal = startItem.YVector;
													}
													startItem.Size.Copy(size);
													heightPoint.Z = startItem.GetHeight(settingPanel.VerticalAlignment);
												}
												ChainedItem heightItem = connectEntity.GetChainedItem(heightPoint, routeVector, true);
												if (heightItem == null || (!heightItem.Point.IsNear(heightPoint) && !connectEntity.IsPipe_Cell()) || !heightItem.Vector.IsNear(routeVector))
												{
													Application.Message.Stock.Error("接続できない高さに作図された為、接続できませんでした");
													connectID = 0u;
													connectNo = 0;
												}
											}
										}
										else
										{
											Application.Message.Stock.Error("接続できない方向に作図された為、接続できませんでした");
											connectID = 0u;
											connectNo = 0;
										}
									}
								}
							}
							else
							{
								// A flexible shape only needs some item facing the route at the
								// start, and it is always marked as fixed.
								Point flexibleVector = GetSlopeVector(startPoint, endPoint);
								if (connectEntity.GetChainedItem(startPoint, flexibleVector, true) == null)
								{
									Application.Message.Stock.Error("接続できない高さに作図された為、接続できませんでした");
									connectID = 0u;
									connectNo = 0;
								}
								connectFixed = true;
							}
						}
					}
					else if (planeView && !connectFixed && !startPoint.IsNear(basePoint))
					{
						// An end-number start that has moved in plan view is checked along
						// base-to-start first. If that fails, basePoint moves to the start and the
						// check runs again along start-to-end.
						bool connectable = true;
						Point pV = GetSlopeVector(basePoint, startPoint);
						CheckConnect(ref connectID, ref connectNo, basePoint, pV, ref connectable);
						if (!connectable)
						{
							basePoint = startPoint;
							Point pV2 = GetSlopeVector(startPoint, endPoint);
							CheckConnect(ref connectID, ref connectNo, startPoint, pV2, ref connectable);
						}
						if (shapeFlexibleRoute)
						{
							if (FindEntity(connectID) is Pipe pipe && pipe.IsShapeFlexible())
							{
								if (connectNo == 0)
								{
									connectFixed = true;
									// A flexible pipe joined at number 0 stays fixed unless
									// basePoint sits on connect-end item 1 or 2. For example, a
									// match at item 1 clears the flag and the loop stops before
									// item 2.
									for (int index = 1; index < 3; index++)
									{
										if (!connectFixed)
										{
											break;
										}
										ChainedItem pipeItem = ((FacilityEntity)pipe).get_ChainedItem((short)index);
										if (pipeItem != null && pipeItem.ConnectEnd && basePoint.IsNear(pipeItem.Point))
										{
											connectFixed = false;
										}
									}
								}
							}
							else
							{
								connectFixed = true;
							}
						}
					}
					else
					{
						bool connectable = false;
						Point pV3 = GetSlopeVector(startPoint, endPoint);
						CheckConnect(ref connectID, ref connectNo, startPoint, pV3, ref connectable);
					}
					// With no start connection the old container is discarded, so a new one is
					// always created.
					if (connectID == 0)
					{
						container = null;
					}
					if (container == null)
					{
						container = (Container)CreateEntity(typeof(Container));
					}
					// For a forward-flow purpose, an IN item makes direction false and an OUT item
					// makes it true; the reverse purpose swaps these. For diffusers, the
					// ChainedItems entry, when present, overrides the value from the
					// flow-direction getter. Other flow values leave direction unchanged.
					if (container != null && connectID != 0 && connectNo > 0)
					{
						Purpose purposeEntityOfLayer2 = GetPurposeEntityOfLayer();
						if (purposeEntityOfLayer2 != null)
						{
							if (connectEntity.IsDiffuser())
							{
								ChainedItem.FlowDirection chainedItemFlowDirection = connectEntity.get_ChainedItemFlowDirection(connectNo);
								if (purposeEntityOfLayer2.IsFlowForward())
								{
									if (chainedItemFlowDirection == ChainedItem.FlowDirection.IN)
									{
										direction = false;
									}
									else if (chainedItemFlowDirection == ChainedItem.FlowDirection.OUT)
									{
										direction = true;
									}
								}
								else if (chainedItemFlowDirection == ChainedItem.FlowDirection.OUT)
								{
									direction = false;
								}
								else if (chainedItemFlowDirection == ChainedItem.FlowDirection.IN)
								{
									direction = true;
								}
							}
							ChainedItem connectItem = connectEntity.ChainedItems[connectNo];
							if (connectItem != null)
							{
								if (purposeEntityOfLayer2.IsFlowForward())
								{
									if (connectItem.Flow == ChainedItem.FlowDirection.IN)
									{
										direction = false;
									}
									if (connectItem.Flow == ChainedItem.FlowDirection.OUT)
									{
										direction = true;
									}
								}
								else
								{
									if (connectItem.Flow == ChainedItem.FlowDirection.OUT)
									{
										direction = false;
									}
									if (connectItem.Flow == ChainedItem.FlowDirection.IN)
									{
										direction = true;
									}
								}
							}
						}
					}
				}
			}
			// Does the same vertical-node handling for the end connection. The start counts as
			// fixed only when it is still at base Z.
			if (Application.PlanMode && materialMode < 2)
			{
				Point zVector = Point.ZVector;
				if (basePointNormal.IsParallel(zVector) && planeView)
				{
					if (FindEntity(endConnectID) is FacilityEntity endFacilityEntity)
					{
						Container endContainer = (Container)FindEntity(endFacilityEntity.ContainerID);
						if (endContainer != null)
						{
							Point nodePoint = endPoint;
							if (pipeKind == 1)
							{
								nodePoint.Z = panel.Size2 * 0.5 + nodePoint.Z;
							}
							uint pCID2 = endConnectID;
							ContainerNode inNode2 = null;
							if (endContainer.GetVerticalRouteNode(ref pCID2, nodePoint, false, ref inNode2))
							{
								endConnectID = pCID2;
								endConnectNo = 0;
							}
							uint routeNodeID = pCID2;
							if (inNode2 != null)
							{
								routeNodeID = inNode2.ID;
							}
							double pitch2 = updnPanel.Pitch;
							if (endContainer.CreateVerticalRouteNode(routeNodeID, nodePoint, ref lastverticalRouteShapeType, pitch2, ref pCID2))
							{
								lastverticalRouteSetButton = true;
								if (Calc.IsNearZero(basePoint.Z - startPoint.Z))
								{
									connectFixed = true;
								}
								endConnectID = pCID2;
								endConnectNo = 0;
							}
						}
					}
				}
			}
			if (!lastCanvasflag && IsUseContextCanvas(connectID, connectNo))
			{
				lastCanvasflag = true;
			}
			// A body connection to a chamber or duct box outside plan mode, with no item at the
			// start and none at the projected centre, moves the base and start XY to the chamber
			// centre projected onto the route.
			if (planeView)
			{
				Point routeBasePoint = basePoint;
				bool centered = false;
				if (connectID != 0 && connectNo < 0 && FindEntity(connectID) is Chamber chamber && (chamber.IsChamber() || chamber.IsDuctBox()) && !Application.PlanMode)
				{
					Point routeVector = endPoint - startPoint;
					Point inVector = routeVector.UnitVector();
					ChainedItem startItem = chamber.GetChainedItem(startPoint, inVector);
					Point centerPoint = chamber.GetCenterPoint();
					Line line = new Line(startPoint, endPoint);
					double projectInterpolaterXY = line.GetProjectInterpolaterXY(centerPoint);
					Line line2 = new Line(startPoint, endPoint);
					centerPoint = line2.Lerp(projectInterpolaterXY);
					if (startItem == null)
					{
						Point centerVector = endPoint - startPoint;
						Point inVector2 = centerVector.UnitVector();
						if (chamber.GetChainedItem(centerPoint, inVector2) == null)
						{
							routeBasePoint.X = centerPoint.X;
							routeBasePoint.Y = centerPoint.Y;
							startPoint.X = centerPoint.X;
							startPoint.Y = centerPoint.Y;
							centered = true;
						}
					}
				}
				// Inserts a vertical segment from routeBasePoint to startPoint when one is needed.
				// During this, start type changes are turned off, and the shape is forced to "C"
				// when there is no connection.
				if (centered || !connectFixed)
				{
					FacilityEntity startEntity = FindEntity(connectID) as FacilityEntity;
					double z = routeBasePoint.Z;
					if (!Calc.IsNearZero(z - startPoint.Z) || !Calc.IsNearZero(endPoint.Z - startPoint.Z))
					{
						angleSettingPanel.EnabledBend = true;
					}
					if (IsNecessity_VerticalRectDuct(startEntity, routeBasePoint, startPoint, endPoint))
					{
						Point verticalDirection = startPoint - endPoint;
						Point routeDirection = verticalDirection.UnitVector();
						if (verticalVectorOn && routeDirection.IsNear())
						{
							routeDirection = verticalVector;
						}
						Point slopePoint = default(Point);
						// When the slope point lies off the start-end line and base-to-slope meets
						// the vertical line through the end, the start moves to that meeting
						// point. The end then collapses onto the start.
						if (GetSlopePoint(routeBasePoint, startPoint, endPoint, verticalSlope, ref slopePoint) && !Line.IsOnLine(startPoint, endPoint, slopePoint))
						{
							Line crossLine = default(Line);
							Point upperPoint = endPoint + Point.ZVector;
							if (Line.GetCrossPoint(routeBasePoint, slopePoint, endPoint, upperPoint, ref crossLine) && Calc.IsNearZero(crossLine.Length()))
							{
								startPoint = crossLine.S;
							}
							endPoint = startPoint;
						}
						if (startPoint.IsNear(endPoint) || connectID == 0 || (startEntity != null && !startEntity.IsRoute() && !startEntity.IsPolyHeader()))
						{
							string shapeType = changeShapeType;
							uint subsetID = changeSubsetID;
							string shapePath = changeShapePath;
							PipingCreateTypeChangeInfo typeChangeInfo = startTypeChangeInfo;
							bool enabled = typeChangeInfo.Enabled;
							typeChangeInfo.Enabled = false;
							if (connectID == 0 && !string.IsNullOrEmpty(changeShapeType))
							{
								changeShapeType = "C";
							}
							// In plan mode, a downward run that is unconnected or on a body, with
							// a sewage joint mark purpose, has its direction reversed.
							if (Application.PlanMode && (connectID == 0 || connectNo < 0) && direction && z > startPoint.Z)
							{
								Purpose purposeEntityOfLayer3 = GetPurposeEntityOfLayer();
								if (purposeEntityOfLayer3 != null && purposeEntityOfLayer3.IsJointMarkSewage())
								{
									direction = false;
								}
							}
							bool routeSet = SetRoute(routeBasePoint, startPoint, 0u, 0, true, routeDirection, selectedPoint, ref routeDuplicationStatus, null);
							// A failure on a stand-alone container restores the saved shape state
							// and returns false. A success that left no horizontal part returns
							// the result. Otherwise the vertical direction is kept for later calls
							// whose own direction is zero.
							if (!routeSet && (!string.IsNullOrEmpty(shapeType) || string.IsNullOrEmpty(changeShapeType)))
							{
								if (container != null && container.Nodes != null && container.Nodes.IsStandAlone())
								{
									changeShapeType = shapeType;
									changeSubsetID = subsetID;
									changeShapePath = shapePath;
									startTypeChangeInfo.Enabled = enabled;
									setEntityFlag = false;
									return false;
								}
							}
							else
							{
								if (startPoint.IsNear(endPoint))
								{
									changeShapeType = shapeType;
									changeSubsetID = subsetID;
									changeShapePath = shapePath;
									startTypeChangeInfo.Enabled = enabled;
									setEntityFlag = false;
									return routeSet;
								}
								verticalVector = routeDirection;
								verticalVectorOn = true;
							}
							changeShapeType = shapeType;
							changeSubsetID = subsetID;
							changeShapePath = shapePath;
							startTypeChangeInfo.Enabled = enabled;
						}
					}
				}
			}
		}
		// A flexible route ending on an entity body prefers a chamber item at the panel height.
		// Items perpendicular to the inflow or pointing away from it are rejected. With no item at
		// either height the end is disconnected and dropped to the panel height.
		if (shapeFlexibleRoute && endConnectID != 0 && FindEntity(endConnectID) is FacilityEntity endEntity && endConnectNo < 0 && (!Application.PlanMode || CurrentViewport == null || !endEntity.CanExtendChainedItem(CurrentViewport) || !endEntity.SinglePaperMode))
		{
			if (endEntity is Chamber endChamber)
			{
				Point heightPoint = endPoint;
				heightPoint.Z = height;
				Point heightVector = heightPoint - startPoint;
				Point inVector3 = -heightVector.UnitVector();
				ChainedItem heightItem = endEntity.GetChainedItem(heightPoint, inVector3);
				if (heightItem != null)
				{
					if (heightItem.Vector.IsVertical(inVector3))
					{
						heightItem = null;
					}
					else if (heightItem.Vector.ComponentsOfVector(inVector3) < 0.0)
					{
						heightItem = null;
					}
				}
				if (heightItem != null)
				{
					endPoint = heightPoint;
				}
				else
				{
					Point endVector = endPoint - startPoint;
					inVector3 = -endVector.UnitVector();
					ChainedItem endItem = endChamber.GetChainedItem(endPoint, inVector3);
					if (endItem != null)
					{
						if (endItem.Vector.IsVertical(inVector3))
						{
							endItem = null;
						}
						else if (endItem.Vector.ComponentsOfVector(inVector3) < 0.0)
						{
							endItem = null;
						}
					}
					if (endItem == null)
					{
						endConnectID = 0u;
						endConnectNo = 0;
						endPoint.Z = height;
					}
				}
			}
			else if (endEntity is Diffuser diffuser)
			{
				Point diffuserPoint = endPoint;
				diffuserPoint.Z = height;
				Point diffuserVector = diffuserPoint - startPoint;
				Point inVector4 = diffuserVector.UnitVector();
				if (diffuser.GetChainedItem(diffuserPoint, inVector4) != null)
				{
					endPoint = diffuserPoint;
				}
				else if (diffuser.GetChainedItem(endPoint, inVector4) == null)
				{
					endConnectID = 0u;
					endConnectNo = 0;
				}
			}
		}
		// If the elbow check removes the start connection, a new container replaces the old one.
		if (connectID != 0 && container != null && container.Nodes != null)
		{
			CheckElConnect(ref connectID);
			if (connectID == 0)
			{
				container = (Container)CreateEntity(typeof(Container));
			}
		}
		CheckElConnect(ref endConnectID);
		if (!lastCanvasflag && IsUseContextCanvas(endConnectID, endConnectNo))
		{
			lastCanvasflag = true;
		}
		// Duct projection correction runs only when the start is connected; the connect-point
		// correction runs unless the condition panel forbids connecting.
		if (connectID != 0)
		{
			endPoint = CorrectRouteProjectForDuct(startPoint, endPoint, selectedPoint, connectID, endConnectID, endConnectNo);
		}
		if (conditionPanel != null && !conditionPanel.NoConnect)
		{
			endPoint = CorrectConnectRoutePointForDuct(startPoint, endPoint, selectedPoint, connectID, endConnectNo, ref endConnectID);
		}
		// Collects the nodes created by the final SetRoute. A failure clears keepLastConnectID and
		// returns false.
		List<ContainerNode> list = new List<ContainerNode>();
		bool result = SetRoute(startPoint, endPoint, endConnectID, endConnectNo, temporaryRoute, (startPoint - endPoint).UnitVector(), selectedPoint, ref routeDuplicationStatus, list);
		if (!result)
		{
			setEntityFlag = false;
			keepLastConnectID = 0u;
			return false;
		}
		if (list != null && backInfo != null)
		{
			backInfo.SetCreatedNodes(list);
		}
		// In the debug mode, every created entity is highlighted as a dummy selection.
		if (Application.get_Debug("PipingCreateNodes"))
		{
			ClearDummySelectEntity();
			foreach (uint createdEntityID in GetCreatedEntityIDsForSetVolume())
			{
				AddDummySelectEntity(createdEntityID);
			}
		}
		// Flow volume input takes priority over air volume input when both flags are set.
		if (isSetFlowVolume)
		{
			SetFlowVolumeInput();
		}
		else if (isSetAirVolume)
		{
			SetAirVolumeInput();
		}
		// An unconnected start marks the selection so that pressing Enter can end it.
		if (connectID == 0)
		{
			((SelectPointBase)selectPoint).SelectByEnter = true;
		}
		setEntityFlag = false;
		return true;
	}
}
