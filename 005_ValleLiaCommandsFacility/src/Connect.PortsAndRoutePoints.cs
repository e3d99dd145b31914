/*
 * Decides how two facility entities are joined and builds the point lists a connection follows.
 * The item-pairing step gathers candidate chained-item pairs between the two entities, keeps only
 * pairs that face each other, and picks the closest. When no pair survives, it instead points one
 * side at a route entity found by projecting a port onto the route line. The path builders work
 * from these results: they produce a bend path between two directed points, a riser path from a
 * sprinkler outlet, or a straight segment between the nearest free connect items of two cells. The
 * sprinkler-flex step repoints a common attribute's parts subset for a pipe language.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Commands.Facility {
	/// <summary>配管要素（Facility）の「Connect」オブジェクトに対する処理を表すオブジェクトタイプ</summary>
	public partial class Connect : ValleLia.Commands.FacilityCommand {
		/// <summary>接続するChainedItemの番号を求める</summary>
		/// <param name="fentity0"></param>
		/// <param name="fentity1"></param>
		/// <param name="no0"></param>
		/// <param name="no1"></param>
		/// <returns></returns>
		private bool GetChainNo(ref ValleLia.Entities.Facility.FacilityEntity fentity0, ref ValleLia.Entities.Facility.FacilityEntity fentity1, ref short no0, ref short no1) {
			// Chooses the item numbers to connect and writes them into no0/no1, and may replace
			// fentity0 or fentity1 with a route entity obtained through GetReplaceRouteEntity.
			// Returns false when both are boxes, when neither has chained items, or when no pair
			// survives and the route fallback gives nothing.
			FacilityEntity fromEntity = fentity0;		//出発モノ
			FacilityEntity toEntity = fentity1;		//到着モノ

			// Two boxes can't be joined here.
			if (IsBox(fromEntity) && IsBox(toEntity)) {
				return false;
			} else {
				FacilityEntity routeEntity = null;

				bool sp;
				sp = false;

				// The side with chained items must be the from side. When both have items but the
				// from side is a box, the roles also swap so the box becomes the target. sp
				// remembers the swap so results go back to the caller's original order.
				if (fromEntity.ChainedItems != null && fromEntity.ChainedItems.Count != 0) {
					if (toEntity.ChainedItems != null && toEntity.ChainedItems.Count != 0 && IsBox(fromEntity)) {
						fromEntity = fentity1;
						toEntity = fentity0;

						//入れ替え
						sp = true;
					}
				} else {
					if (toEntity.ChainedItems == null || toEntity.ChainedItems.Count == 0)
						return false;

					fromEntity = fentity1;
					toEntity = fentity0;

					//入れ替え
					sp = true;
				}

				ValleLia.Entities.Facility.ContainerNode fromNode;
				ValleLia.Entities.Facility.ContainerNode toNode;
				fromNode = fromEntity.GetContainerNode();
				toNode = toEntity.GetContainerNode();
				uint replaceID0 = 0;
				short replaceNo0 = 0;
				uint replaceID1 = 0;
				short replaceNo1 = 0;

				// toIsBox allows a free-part pair, where the target supplies a new item instead of
				// an existing one.
				bool toIsBox = IsBox(toEntity);
				List<KeyValuePair<short, short>> pairs = new List<KeyValuePair<short, short>>();
				// Item numbers are 1-based; when PartsShapeType starts with "B", item 1 is skipped
				// on that side.
				for (short fromIndex = 1; fromIndex <= fromEntity.ChainedItems.Count; fromIndex++) {
					string partsShapeType = fromEntity.PartsShapeType;
					if (string.IsNullOrEmpty(partsShapeType) || !partsShapeType.StartsWith("B") || fromIndex != 1) {
						short fromNo = fromIndex;
						ChainedItem fromItem = fromEntity.get_ChainedItem(fromNo);
						if (fromItem != null) {
							// An item that isn't a connect end, or is one on a non-route node with
							// a port-side node, must resolve through GetReplaceRouteEntity;
							// otherwise this continue skips the whole from item. The replacement
							// values are discarded here and looked up again once the best pair is
							// chosen.
							if (fromNode != null && (!fromItem.ConnectEnd || (!fromNode.Movement.IsRoute() && fromNode.GetNodeOfPortNoSide(fromItem.No) != null))) {
								uint fromReplaceID = 0;
								short fromReplaceNo = 0;
								ValleLia.Math.Point fromReplacePoint = default(ValleLia.Math.Point);
								if (!fromEntity.GetReplaceRouteEntity(fromItem.No, ref fromReplaceID, ref fromReplaceNo, ref fromReplacePoint)) {
									continue;
								}
							}
							if (toEntity.ChainedItems != null && toEntity.ChainedItems.Count > 0) {
								for (short toIndex = 1; toIndex <= toEntity.ChainedItems.Count; toIndex++) {
									string toPartsShapeType = toEntity.PartsShapeType;
									if (string.IsNullOrEmpty(toPartsShapeType) || !toPartsShapeType.StartsWith("B") || toIndex != 1) {
										short toNo = toIndex;
										ChainedItem toItem = toEntity.get_ChainedItem(toNo);
										if (toItem != null) {
											if (toNode != null && (!toItem.ConnectEnd || (!toNode.Movement.IsRoute() && toNode.GetNodeOfPortNoSide(toItem.No) != null))) {
												uint toReplaceID = 0;
												short toReplaceNo = 0;
												ValleLia.Math.Point toReplacePoint = default(ValleLia.Math.Point);
												// This continue skips only the current to item.
												if (!toEntity.GetReplaceRouteEntity(toItem.No, ref toReplaceID, ref toReplaceNo, ref toReplacePoint)) {
													continue;
												}
											}
											// Items match unless both purpose names are set and
											// differ; e.g. "A" with "" matches, "A" with "B" does
											// not.
											if (string.IsNullOrEmpty(fromItem.PurposeName) || string.IsNullOrEmpty(toItem.PurposeName) || !(fromItem.PurposeName != toItem.PurposeName)) {
												KeyValuePair<short, short> pair = new KeyValuePair<short, short>(fromNo, toNo);
												pairs.Add(pair);
											}
										}
									}
								}
							}
							// For a box target, a free part from Container may also be paired. Its
							// number is stored as -1, and the item is regenerated by the same call
							// whenever the pair is read.
							if (toIsBox) {
								ValleLia.Math.Point reverseVector = -fromItem.Vector;
								// A connecting duct whose item 1 already points along the reversed
								// from vector gets no free part for this from item.
								if (toEntity.IsConnectingDuct() && toEntity.get_ChainedItem((short)1) != null && toEntity.get_ChainedItem((short)1).Vector.IsSameDirection(reverseVector)) {
									continue;
								}
								if (ValleLia.Entities.Facility.Container.GetChainedItem_FreeChainedItemParts(fromEntity, fromItem, toEntity) != null) {
									KeyValuePair<short, short> freePair = new KeyValuePair<short, short>(fromNo, -1);
									pairs.Add(freePair);
									continue;
								}
							}
						}
					}
				}

				// Filter pass: RemoveAt then index-- keeps the index on the element that slid into
				// the removed slot. The loop ends when index reaches the shrinking count,
				// including when the list empties.
				int index = 0;
				if (0 < pairs.Count) {
					do {
						KeyValuePair<short, short> keyPair = pairs[index];
						ChainedItem item0 = fromEntity.get_ChainedItem(keyPair.Key);
						KeyValuePair<short, short> checkPair = pairs[index];
						ChainedItem item1;
						if (checkPair.Value < 0 && item0 != null) {
							item1 = ValleLia.Entities.Facility.Container.GetChainedItem_FreeChainedItemParts(fromEntity, item0, toEntity);
						} else {
							KeyValuePair<short, short> valuePair = pairs[index];
							item1 = toEntity.get_ChainedItem(valuePair.Value);
						}

						if (item0 != null && item1 != null) {
							// offset runs from item0 to item1. A pair faces correctly when offset
							// has a positive component along item0.Vector and along -item1.Vector;
							// e.g. item0 at the origin facing +X and item1 at (500,0,0) facing -X
							// give 500 and 500, so it stays. Coincident points are exempt, and so
							// are XY-coincident pairs where either IsParallelAndTiltVertical check
							// holds.
							ValleLia.Math.Point offset = item1.Point - item0.Point;

							//向きが合わないものは除く
							if (!offset.IsNear() && (offset.ComponentsOfVector(item0.Vector) <= 0.0 || -offset.ComponentsOfVector(item1.Vector) <= 0.0) && (!offset.IsNearXY() || (!IsParallelAndTiltVertical(fromEntity, item0, toEntity, item1) && !IsParallelAndTiltVertical(toEntity, item1, fromEntity, item0)))) {
								//一直線に並ぶ角ダクトは残す
								bool keep = false;
								// A misfacing pair is still kept when item1 faces opposite item0,
								// offset passes IsVertical against item1.Vector, and either size
								// is a rectangular duct type.
								ValleLia.Math.Point reverseFrom = -item0.Vector;
								if (item1.Vector.IsSameDirection(reverseFrom) && offset.IsVertical(item1.Vector)) {
									ValleLia.Entities.FacilityItems.Size fromSize = item0.Size;
									if (fromSize != null && fromSize.IsRectDuctType()) {
										keep = true;
									} else {
										ValleLia.Entities.FacilityItems.Size toSize = item1.Size;
										if (toSize != null && toSize.IsRectDuctType()) {
											keep = true;
										}
									}
								}

								if (!keep) {
									pairs.RemoveAt(index);
									index--;
								}
							}
						} else {
							// A pair whose items can't be fetched is removed.
							pairs.RemoveAt(index);
							index--;
						}
						index++;
					}
					while (index < pairs.Count);
				}

				// With no pair left, this tries joining the port side to the route side directly,
				// which works only when exactly one of the two nodes is a route.
				if (pairs.Count == 0) {
					//最短分が見つからない場合の対策
					ChainedItem nearestItem = null;
					uint nearestID = 0;
					FacilityEntity portEntity = null;
					ValleLia.Entities.Facility.ContainerNode routeNode = null;
					ValleLia.Entities.Facility.ContainerNode portNode = null;
					if (fromNode != null && toNode != null) {
						if (fromNode.IsRoute() && !toNode.IsRoute()) {
							portEntity = toEntity;
							portNode = toNode;
							routeNode = fromNode;
						}

						if (!fromNode.IsRoute() && toNode.IsRoute()) {
							portEntity = fromEntity;
							portNode = fromNode;
							routeNode = toNode;
						}

						if (portEntity != null) {
							// nearestDistance 0.0 doubles as "none yet", so the first qualifying
							// candidate is always taken.
							double nearestDistance = 0.0;
							for (int itemNo = 1; itemNo <= portEntity.ChainedItems.Count; itemNo++) {
								ChainedItem portItem = portEntity.get_ChainedItem((short)itemNo);
								// Candidates are connect ends or items with a port-side node. A
								// non-end item must also resolve through GetReplaceRouteEntity,
								// whose refNo becomes the route entity ID.
								if (portItem != null && portNode != null && (portItem.ConnectEnd || portNode.GetNodeOfPortNoSide(portItem.No) != null)) {
									uint refNo = 0;
									short refPortNo = 0;
									ValleLia.Math.Point routePoint0 = default(ValleLia.Math.Point);
									if (portEntity.GetReplaceRouteEntity(portItem.No, ref refNo, ref refPortNo, ref routePoint0) || portItem.ConnectEnd) {
										ValleLia.Math.Point routeVector = routeNode.Movement.Vector;
										// A port parallel to the route line is skipped. Otherwise
										// the port point is projected onto the route line, and the
										// foot must differ from the port point and not lie behind
										// the port direction. Example: a port at (0,0,0) facing +Z
										// with a route along X at z=1000 gives a foot at
										// (0,0,1000) and distance 1000.
										if (!routeVector.IsParallel(portItem.Vector)) {
											routePoint0 = routeNode.Movement.GetOnLinePoint(portItem.Point);
											if (!routePoint0.IsNear(portItem.Point)) {
												ValleLia.Math.Point toRoute = routePoint0 - portItem.Point;
												ValleLia.Math.Point toRouteUnit = toRoute.UnitVector();
												if (!(portItem.Vector.ComponentsOfVector(toRouteUnit) < 0.0) && (nearestDistance > routePoint0.Distance(portItem.Point) || nearestDistance == 0.0)) {
													nearestDistance = routePoint0.Distance(portItem.Point);
													nearestItem = portItem;
													nearestID = refNo;
												}
											}
										}
									}
								}
							}
						}

						if (nearestItem != null) {
							// If the ID gives no entity (e.g. refNo stayed 0 for a connect end),
							// GetContainer is asked for the container of the nearest item,
							// starting from the port entity.
							routeEntity = (FindEntity(nearestID) as ValleLia.Entities.Facility.FacilityEntity);
							if (routeEntity == null) {
								routeEntity = portEntity;
								if (this.GetContainer(ref routeEntity, nearestItem.No, portEntity) == null) {
									routeEntity = null;
								}

								//Route端を獲得できないので、探索対象から外す
								if (routeEntity == null) {
									return false;
								}
							}

							// The route entity replaces fentity1 when toNode is not a route, and
							// fentity0 otherwise. no0 and no1 are left unchanged on this path, and
							// a non-route result returns false.
							if (routeEntity.IsRoute()) {
								if (!toNode.IsRoute()) {
									fentity1 = routeEntity;
								} else {
									fentity0 = routeEntity;
								}

								return true;
							}
						}

						return false;
					}

					return false;
				}

				// Picks the pair with the smallest distance between item points; strict < keeps
				// the first pair on ties. Example: (1,2) at 500 and (2,1) at 120 choose (2,1), and
				// with sp set no1=2 and no0=1. If no pair yields items, no0/no1 keep the caller's
				// values.
				double minDistance = double.MaxValue;
				foreach (KeyValuePair<short, short> pair in pairs) {
					ChainedItem nearFromItem = fromEntity.get_ChainedItem(pair.Key);
					ChainedItem nearToItem;
					if (pair.Value < 0 && nearFromItem != null) {
						nearToItem = ValleLia.Entities.Facility.Container.GetChainedItem_FreeChainedItemParts(fromEntity, nearFromItem, toEntity);
					} else {
						nearToItem = toEntity.get_ChainedItem(pair.Value);
					}

					if (nearFromItem != null && nearToItem != null) {
						double distance = nearFromItem.Point.Distance(nearToItem.Point);
						if (distance < minDistance) {
							if (sp) {
								no1 = pair.Key;
								no0 = pair.Value;
							} else {
								no0 = pair.Key;
								no1 = pair.Value;
							}

							minDistance = distance;
						}
					}
				}

				// sp ? no1 : no0 recovers the from-side number after a swap. If the chosen from
				// item needs route replacement, the caller's matching entity and number become the
				// replacement; FindEntity is cast with as, so that entity can be null.
				ChainedItem lastFromItem = fromEntity.get_ChainedItem(sp ? no1 : no0);
				if (lastFromItem != null && fromNode != null && (!lastFromItem.ConnectEnd || (!fromNode.Movement.IsRoute() && fromNode.GetNodeOfPortNoSide(lastFromItem.No) != null))) {
					ValleLia.Math.Point replacePoint0 = default(ValleLia.Math.Point);
					if (fromEntity.GetReplaceRouteEntity(lastFromItem.No, ref replaceID0, ref replaceNo0, ref replacePoint0)) {
						if (sp) {
							fentity1 = (FindEntity(replaceID0) as ValleLia.Entities.Facility.FacilityEntity);
							no1 = replaceNo0;
						} else {
							fentity0 = (FindEntity(replaceID0) as ValleLia.Entities.Facility.FacilityEntity);
							no0 = replaceNo0;
						}
					}
				}

				// Same replacement for the to side; for a free pair this number is -1.
				ChainedItem lastToItem = toEntity.get_ChainedItem(sp ? no0 : no1);
				if (lastToItem != null && toNode != null && (!lastToItem.ConnectEnd || (!toNode.Movement.IsRoute() && toNode.GetNodeOfPortNoSide(lastToItem.No) != null))) {
					ValleLia.Math.Point replacePoint1 = default(ValleLia.Math.Point);
					if (toEntity.GetReplaceRouteEntity(lastToItem.No, ref replaceID1, ref replaceNo1, ref replacePoint1)) {
						if (sp) {
							fentity0 = (FindEntity(replaceID1) as ValleLia.Entities.Facility.FacilityEntity);
							no0 = replaceNo1;
						} else {
							fentity1 = (FindEntity(replaceID1) as ValleLia.Entities.Facility.FacilityEntity);
							no1 = replaceNo1;
						}
					}
				}

				return true;
			}
		}

		/// <summary>スプリンクラーフレックスの場合は品番を変化</summary>
		/// <param name="language"></param>
		/// <param name="commonAttribute"></param>
		/// <param name="arg"></param>
		/// <param name="isRoute"></param>
		/// <returns></returns>
		private bool SetSprinklerFlexPartsSubsetAndSize(ValleLia.Tools.SpotPartsTreeLanguage language, ValleLia.Entities.Facility.FacilityCommonAttribute commonAttribute, ValleLia.Entities.Facility.CreateContainerArg arg, bool isRoute) {
			// Returns false only when a swap is needed and GetSprinklerFlexPartsSubsetID gives 0.
			// A subset that can't be found still returns true with nothing changed.
			ValleLia.Entities.Facility.PartsSubSet partsSubSet = FindEntity(commonAttribute.PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;

			//品番の差し替えをやる
			if (partsSubSet != null && (!partsSubSet.IsSprinklerFlex() || !isRoute || partsSubSet.GetPipeLanguage() != language)) {
				// A swap is needed unless the current subset is already sprinkler flex, isRoute is
				// set and its pipe language matches, so outside route mode the flex ID is always
				// looked up.
				uint sprinklerFlexPartsSubsetID = GetSprinklerFlexPartsSubsetID(language);
				if ( sprinklerFlexPartsSubsetID == 0)
					return false;

				// The ID is written only when it differs, and the subset is reloaded so the size
				// step below uses the new one.
				if (partsSubSet.ID != sprinklerFlexPartsSubsetID) {
					commonAttribute.PartsSubSetID = sprinklerFlexPartsSubsetID;
					partsSubSet = FindEntity(sprinklerFlexPartsSubsetID) as ValleLia.Entities.Facility.PartsSubSet;
				}
			}

			//サイズを差し替える
			if (partsSubSet != null) {
				partsSubSet.FindPipeSize(arg.Size);
				// Whenever a subset exists, UnfixedSize follows the application's PlanMode.
				commonAttribute.UnfixedSize = ValleLia.Application.PlanMode;
			}

			return true;
		}

		/// <summary>スプリンクラーのルートポイントを求める.</summary>
		///<param name= "sprinkler_Item">スプリンクラー側のChainedItem.</param>
		///<param name= "item">接続相手側のChainedItem.</param>
		///<param name= "isRoute">Routeモードか.</param>
		///<param name= "isErrMsg">（出力）エラーメッセージを出すか.</param>
		///<returns>スプリンクラールートポイント（接続できない場合はnull）.</returns>
		private ValleLia.Math.PointArray GetSprinklerRoutePoints(ChainedItem sprinkler_Item, ChainedItem item, bool isRoute, ref bool isErrMsg) {
			// Builds the path from the connecting item (point1) to the sprinkler (point0): it
			// rises out of the item along its vector, crosses over to the sprinkler's plane, then
			// ends at the sprinkler. isErrMsg is cleared first, so a null return with it still
			// false means no path and no message.
			isErrMsg = false;

			if (sprinkler_Item != null && item != null) {
				ValleLia.Math.Point vector0;
				ValleLia.Math.Point vector1;
				ValleLia.Math.Point point0, point1;
				double dAngle;
				{
					vector0 = sprinkler_Item.Vector;
					point0 = sprinkler_Item.Point;
					vector1 = item.Vector;
					point1 = item.Point;
				}

				PointArray pointArray = new PointArray();
				{
					ValleLia.Math.Point vectorZ = ValleLia.Math.Point.ZVector;

					//XY平面からの角度を求める
					dAngle = 90.0;//鉛直方向
					// dAngle is vector1's elevation from the XY plane in degrees: 90 when it lies
					// along Z, otherwise the angle between vector1 and its XY projection. Example:
					// (1,0,1) gives 45.
					if (!vector1.IsParallel(vectorZ)) {
						//XY平面ベクトルと比較する
						ValleLia.Math.Point vector1_xy = vector1;
						vector1_xy.Z = 0;

						dAngle = ValleLia.Math.Point.Angle(vector1_xy, vector1);
					}

					//立ち上がり長さ
					double dLength;
					// Steeper than 45 degrees uses the vertical rise-length setting (default 100);
					// 45 itself and flatter use the flat length (default 300).
					if (dAngle >= 45.0 && !ValleLia.Math.Angle.IsNear(dAngle, 45.0)) {
						string name1 = "StaticSettings.Facility.ConnectSprinklerVerticalLength";
						dLength = ValleLia.Application.Settings.GetDouble(name1, 100.0);
					} else {
						string name1 = "StaticSettings.Facility.ConnectSprinklerFlatLength";
						dLength = ValleLia.Application.Settings.GetDouble(name1, 300.0);
					}

					// point_ped is point1 moved by vector1 scaled by dLength, i.e. dLength along
					// the item's direction when vector1 is a unit vector.
					ValleLia.Math.Point vector1_up_down = vector1 * dLength;
					ValleLia.Math.Point point_ped = point1 + vector1_up_down;

					//スプリンクラー側の平面へ投影
					ValleLia.Math.Point cross = ValleLia.Math.Plane.Project(point_ped, vector0, point0);

					// The polyline starts as point1, point_ped, cross, point0, where cross is
					// point_ped projected with Plane.Project using vector0 and point0.
					pointArray.Add(point1);
					pointArray.Add(point_ped);
					pointArray.Add(cross);
					pointArray.Add(point0);

					//重なり除く
					while (pointArray.Count > 2) {
						// While more than two points remain, point 1 is dropped when the segment
						// from it to point 2 is parallel to vector1 or has zero length. A riser
						// that runs straight into the cross point thus merges into one segment.
						ValleLia.Math.Point midPoint = pointArray[1];
						ValleLia.Math.Point nextPoint = pointArray[2];
						ValleLia.Math.Point vector = midPoint - nextPoint;
						if (!vector1.IsParallel(vector) && !midPoint.IsNear(nextPoint)) {
							break;
						}

						pointArray.RemoveAt(1);
					}

					//同一点を除く
					int index = 1;
					// Consecutive coincident points are then removed, stopping at two points, so a
					// two-point array with equal points reaches the next check.
					if (1 < pointArray.Count) {
						while (pointArray.Count > 2) {
							ValleLia.Math.Point current = pointArray[index];
							ValleLia.Math.Point previous = pointArray[index - 1];
							if (previous.IsNear(current)) {
								pointArray.RemoveAt(index);
								index--;
							}

							index++;
							if (index >= pointArray.Count) {
								break;
							}
						}
					}

					//最初の線のチェック
					bool bParallel = false;
					// A degenerate first segment is accepted only when the two item vectors are
					// parallel with the bParallel flag set; anything else is an error.
					ValleLia.Math.Point firstPoint = pointArray[0];
					ValleLia.Math.Point secondPoint = pointArray[1];
					if (secondPoint.IsNear(firstPoint)) {
						if (sprinkler_Item.Vector.IsParallel(item.Vector, ref bParallel) && bParallel)
							return pointArray;

						isErrMsg = true;
						return null;
					}

					ValleLia.Math.Point checkPoint = pointArray[0];
					ValleLia.Math.Point checkVector = pointArray[1] - checkPoint;
					// The first segment must leave along item.Vector, with IsParallel true and the
					// flag clear; outside route mode anything else is an error.
					if (!item.Vector.IsParallel(checkVector, ref bParallel) || bParallel) {
						if (!isRoute) {
							isErrMsg = true;
							return null;
						}
					}

					ValleLia.Math.Point routeStart = pointArray[0];
					ValleLia.Math.Point routeVector = pointArray[1] - routeStart;
					// In route mode, a first segment that is parallel with the flag set returns
					// null without a message.
					if (item.Vector.IsParallel(routeVector, ref bParallel) && bParallel && isRoute) {
						return null;
					}

					//最後の線のチェック
					ValleLia.Math.Point lastPoint = pointArray[pointArray.Count - 1];
					// The last segment, taken from the end point back to its predecessor, must be
					// parallel to the sprinkler vector with the flag clear; otherwise it is an
					// error.
					ValleLia.Math.Point lastVector = pointArray[pointArray.Count - 2] - lastPoint;
					if (sprinkler_Item.Vector.IsParallel(lastVector, ref bParallel) && !bParallel) {
						return pointArray;
					}

					isErrMsg = true;
					return null;
				}
			}

			return null;
		}

		/// <summary>2点間を接続するルートの座標リストを求める.</summary>
		///<param name= "point0">始点</param>
		///<param name= "vector0">始点の方向</param>
		///<param name= "h0">始点側の厚み</param>
		///<param name= "point1">終点</param>
		///<param name= "vector1">終点の方向</param>
		///<param name= "h1">終点側の厚み</param>
		///<param name= "flexMode">フレックスモードか</param>
		///<param name= "onLinePointDelete">直線上の点を削除するか</param>
		///<param name= "addDummyPoint">（出力）ダミー点を追加したか</param>
		///<returns>配管ルートのPointArray</returns>
		private ValleLia.Math.PointArray GetRoutePoints(ValleLia.Math.Point point0, ValleLia.Math.Point vector0, double h0, ValleLia.Math.Point point1, ValleLia.Math.Point vector1, double h1, bool flexMode, [MarshalAs(UnmanagedType.U1)] bool onLinePointDelete, ref bool addDummyPoint) {
			// The result starts at point0 and ends at point1 with bends between. The one exception
			// is the dummy case, which returns point0 and point0+vector0.
			PointArray pointArray = new PointArray();
			string entryName = "StaticSettings.Facility.SpacingLength";
			ValleLia.Application.Settings.GetDouble(entryName, 50.0);
			pointArray.Add(point0);
			ValleLia.Math.Line line = default(ValleLia.Math.Line);
			ValleLia.Math.Point endPoint1 = point1 + vector1;
			ValleLia.Math.Point endPoint0 = point0 + vector0;
			// When the two direction lines give a cross result, its S point (and E, when that
			// segment has length) becomes the bend.
			if (ValleLia.Math.Line.GetCrossPoint(point0, endPoint0, point1, endPoint1, ref line)) {
				pointArray.Add(line.S);
				if (!ValleLia.Math.Calc.IsNearZero(line.Length())) {
					pointArray.Add(line.E);
				}
			} else if (!flexMode) {
				// Coincident ends with equal thickness return early with a dummy point along
				// vector0; point1 isn't appended and no on-line removal runs.
				if (point0.IsNear(point1) && ValleLia.Math.Calc.IsNearValue(h0, h1)) {
					ValleLia.Math.Point dummyPoint = point0 + vector0;
					pointArray.Add(dummyPoint);
					addDummyPoint = true;
					return pointArray;
				}
				ValleLia.Math.Point vectorZ = ValleLia.Math.Point.ZVector;
				// For a vertical start, the bends sit halfway along the vertical separation.
				// Example: point0 at z=0, point1 at z=1000, vector0 (0,0,1) give half length 500,
				// so midPoint0 is at z=500 and midPoint1 is point1 + vector1*500. Ends at the same
				// XY add nothing.
				if (vectorZ.IsParallel(vector0)) {
					if (!point0.IsNearXY(point1)) {
						ValleLia.Math.Point unit = vector0.UnitVector();
						ValleLia.Math.Point diff = point0 - point1;
						double halfLength = System.Math.Abs(diff.ComponentsOfVector(unit)) * 0.5;
						ValleLia.Math.Point offset0 = vector0 * halfLength;
						ValleLia.Math.Point midPoint0 = point0 + offset0;
						pointArray.Add(midPoint0);
						ValleLia.Math.Point offset1 = vector1 * halfLength;
						ValleLia.Math.Point midPoint1 = point1 + offset1;
						pointArray.Add(midPoint1);
					}
				} else {
					// Otherwise length is the horizontal separation along vector0's XY heading,
					// divided by vector0's horizontal share and halved, so the step along vector0
					// covers half that separation. Example: vector0 (0.8,0,0.6) with ends 1000
					// apart along X gives 1000/0.8*0.5 = 625, so bendPoint0 = point0 +
					// (500,0,375).
					ValleLia.Math.Point unitXY = vector0.UnitVectorXY();
					ValleLia.Math.Point diff = point0 - point1;
					double length = System.Math.Abs(diff.ComponentsOfVector(unitXY));
					ValleLia.Math.Point unitXY2 = vector0.UnitVectorXY();
					length = length / vector0.ComponentsOfVector(unitXY2) * 0.5;
					ValleLia.Math.Point offset0 = vector0 * length;
					ValleLia.Math.Point bendPoint0 = point0 + offset0;
					pointArray.Add(bendPoint0);
					ValleLia.Math.Point offset1 = vector1 * length;
					ValleLia.Math.Point bendPoint1 = point1 + offset1;
					// With both thicknesses set, a height gap larger than h0+h1 between bends that
					// differ in XY gets a vertical riser at the XY midpoint: one point at
					// bendPoint0's height and one at bendPoint1's.
					if (!ValleLia.Math.Calc.IsNearZero(h0) && !ValleLia.Math.Calc.IsNearZero(h1)) {
						double z1 = bendPoint1.Z;
						if (System.Math.Abs(bendPoint0.Z - z1) > h0 + h1 && !bendPoint0.IsNearXY(bendPoint1)) {
							ValleLia.Math.Point midPoint = (bendPoint0 + bendPoint1) * 0.5;
							midPoint.Z = bendPoint0.Z;
							pointArray.Add(midPoint);
							midPoint.Z = z1;
							pointArray.Add(midPoint);
						}
					} else {
						double z1 = bendPoint1.Z;
						// With a zero thickness, bends that differ in height and XY get two
						// midpoints when the bend vector tilts vertical. Their Z follows the
						// slopes of vector0 and vector1 (Z over XY length, times the XY distance
						// from bendPoint0); otherwise the center is added twice.
						if (!ValleLia.Math.Calc.IsNearValue(bendPoint0.Z, z1) && !bendPoint0.IsNearXY(bendPoint1)) {
							ValleLia.Math.Point bendVector = bendPoint1 - bendPoint0;
							if (ValleLia.Entities.FacilityItems.Movement.IsTiltVertical(bendVector.UnitVector())) {
								ValleLia.Math.Point midPoint = (bendPoint0 + bendPoint1) * 0.5;
								midPoint.Z = bendPoint0.Z;
								if (!ValleLia.Entities.FacilityItems.Movement.IsTiltVertical(vector0)) {
									double slope0 = vector0.Z / vector0.LengthXY();
									double rise0 = midPoint.DistanceXY(bendPoint0) * slope0;
									midPoint.Z = midPoint.Z + rise0;
								}
								pointArray.Add(midPoint);
								midPoint.Z = z1;
								if (!ValleLia.Entities.FacilityItems.Movement.IsTiltVertical(vector1)) {
									double slope1 = vector1.Z / vector1.LengthXY();
									double rise1 = midPoint.DistanceXY(bendPoint0) * slope1;
									midPoint.Z = midPoint.Z + rise1;
								}
								pointArray.Add(midPoint);
							} else {
								ValleLia.Math.Point center = (bendPoint0 + bendPoint1) * 0.5;
								pointArray.Add(center);
								pointArray.Add(center);
							}
						}
					}
					pointArray.Add(bendPoint1);
				}
			}
			pointArray.Add(point1);
			// The test always uses pointArray[1] against the line from the first to the last
			// point. Points are therefore removed from the front only while each new second point
			// lies on that line; once one doesn't, the loop just advances index to the end.
			if (onLinePointDelete && pointArray.Count > 2) {
				int index = 1;
				if (1 < pointArray.Count - 1) {
					do {
						ValleLia.Math.Point secondPoint = pointArray[1];
						ValleLia.Math.Point lastPoint = pointArray[pointArray.Count - 1];
						if (ValleLia.Math.Line.IsOnLine(pointArray[0], lastPoint, secondPoint)) {
							pointArray.RemoveAt(index);
							index--;
						}
						index++;
					}
					while (index < pointArray.Count - 1);
				}
			}

			return pointArray;
		}

		/// <summary>Cell間を接続する座標リストを求める.</summary>
		///<param name= "fentity0">始点.</param>
		///<param name= "fentity1">終点.</param>
		///<returns>配管ルートのPointArray.</returns>
		private ValleLia.Math.PointArray GetCellPoints(FacilityEntity fentity0, FacilityEntity fentity1) {
			// Joins two cells with a two-point segment between the nearest free connect items.
			// Returns null when either entity isn't a Cell, when no pair or item is found, or when
			// the items coincide in XY.
			ValleLia.Entities.Facility.Cell cell = fentity0 as ValleLia.Entities.Facility.Cell;
			ValleLia.Entities.Facility.Cell cell2 = fentity1 as ValleLia.Entities.Facility.Cell;

			if (cell != null && cell2 != null) {
				PointArray pointArray = cell.GetConnectPoints();
				PointArray pointArray2 = cell2.GetConnectPoints();

				// A non-cube cell contributes only its base point, set to its
				// CellBottomRealPipeHeight.
				if (!cell.IsCubeCell()) {
					pointArray.Clear();
					ValleLia.Math.Point basePoint = cell.BasePoint;
					basePoint.Z = cell.CellBottomRealPipeHeight;
					pointArray.Add(basePoint);
				}

				if (!cell2.IsCubeCell()) {
					pointArray2.Clear();
					ValleLia.Math.Point basePoint2 = cell2.BasePoint;
					basePoint2.Z = cell2.CellBottomRealPipeHeight;
					pointArray2.Add(basePoint2);
				}

				// Finds the closest pair by XY distance; nearestIndex < 0 seeds the first pair,
				// and strict > keeps the earliest pair on ties. Example: A at (0,0) and (1000,0)
				// with B at (3000,0) picks (1000,0) and (3000,0).
				int nearestIndex = -1;
				int nearestIndex2 = -1;
				double minDistance = 0.0;
				int index = 0;
				if (0 < pointArray.Count) {
					do {
						int index2 = 0;
						if (0 < pointArray2.Count) {
							do {
								ValleLia.Math.Point pointB = pointArray2[index2];
								ValleLia.Math.Point pointA = pointArray[index];
								double distance = pointA.DistanceXY(pointB);
								if (minDistance > distance || nearestIndex < 0) {
									minDistance = distance;
									nearestIndex = index;
									nearestIndex2 = index2;
								}
								index2++;
							}
							while (index2 < pointArray2.Count);
						}
						index++;
					}
					while (index < pointArray.Count);
					if (nearestIndex >= 0) {
						ValleLia.Math.Point nearPoint = pointArray[nearestIndex];
						ValleLia.Math.Point nearPoint2 = pointArray2[nearestIndex2];

						//相手側を向くChainedItemを求める（使用済みの場合は除く）
						ValleLia.Math.Point vector = nearPoint2 - nearPoint;
						ValleLia.Math.Point vectorXY = vector.UnitVectorXY();
						ChainedItem item = cell.GetChainedItem(nearPoint, vectorXY);
						if (item != null && cell.ChainedItems.FindPoint(item.Point) > 0)
							item = null;

						ChainedItem item2;
						{
							ValleLia.Math.Point vector1 = nearPoint - nearPoint2;
							ValleLia.Math.Point vectorXY1 = vector1.UnitVectorXY();
							item2 = cell2.GetChainedItem(nearPoint2, vectorXY1);
							if (item2 != null && cell2.ChainedItems.FindPoint(item2.Point) > 0)
								item2 = null;
						}

						if (item != null && item2 != null) {
							//点と点が同じ位置にある場合は接続しない
							if (item.Point.IsNearXY(item2.Point))
								return null;

							PointArray pointArray3 = new PointArray();
							pointArray3.Add(item.Point);
							pointArray3.Add(item2.Point);

							return pointArray3;
						}
					}
				}

				return null;
			}

			return null;
		}
	}
}
