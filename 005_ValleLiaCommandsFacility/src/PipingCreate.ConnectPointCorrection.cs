/*
 * Corrects the end point of a pipe or duct segment being drawn so that it lines up with the
 * connection ports of the entity it starts from and the entity picked just before. The two duct
 * helpers each return one adjusted point. The first projects the end onto the current duct port's
 * axis when the end falls outside that port's rectangle. The second projects in viewport space so
 * the new run lines up with a parallel port of the previously selected duct. The third fills a
 * caller-supplied PointArray with a polyline from the start toward the previous entity's port, and
 * falls back to the plain start and end pair when no route is built. All three look entities up by
 * ID through FindEntity and read shared state such as settingPanel, angleSettingPanel, container
 * and connectNo.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 配管作成クラス
	/// </summary>
	public partial class PipingCreate : FacilityCommand
	{

		/// <summary>
		/// ダクト用に接続ポイントを補正する。
		/// </summary>
		/// <param name="sPoint">開始点</param>
		/// <param name="endPoint">終了点</param>
		/// <param name="lastSePoint">直前選択の点</param>
		private Point CorrectRouteProjectForDuct(Point sPoint, Point endPoint, SelectedPoint lastSePoint, uint connectID, uint lastconnectID, short lastconnectNo)
		{
			// The input end point is the default result and is returned unchanged whenever a check
			// below fails.
			Point resultEndPoint = endPoint;
			FacilityEntity baseEntity = this.FindEntity(connectID) as FacilityEntity;

			// Correction applies only when the connected entity is a rectangular metal duct, the
			// port number connectNo is positive and the previous selection came from a viewport.
			if (baseEntity != null && baseEntity.IsRectMetalDuct() &&
				connectNo > 0 && lastSePoint != null && lastSePoint.Viewport != null)	//ダクト
			{
				// When IsSingle reports true, the end point is returned before any geometry is
				// computed.
				if (IsSingle())
				{
					return endPoint;
				}

				// The port rectangle is rotated by the same plane matrix as the end point, so
				// ContainsPlane compares both in the port's plane coordinates.
				Rectangle rect = baseEntity.ChainedItems[connectNo].GetRectangle();

				Matrix matrix = Matrix.ToPlane(rect.Normal, rect.Vector);
				Point pt = endPoint * matrix;
				rect.Rotate(matrix);
				// An end point inside or on the port rectangle stays as is; any other result
				// projects it onto the axis through sPoint along the port vector.
				switch (rect.ContainsPlane(pt))
				{
					case Rectangle.ContainsRes.Inside:
					case Rectangle.ContainsRes.Onside:
						break;
					default:

						// sPoint plus the port vector gives a second point on the axis, e.g. start
						// (0,0,0), vector (1,0,0) and end (5,3,0) project to (5,0,0).
						Point sPoint2 = sPoint + baseEntity.ChainedItems[connectNo].Vector;
						resultEndPoint = Line.Project(sPoint, sPoint2, endPoint);

						//ダクトの向きは垂直？
						if (lastconnectID != 0 && lastconnectNo > 0)
						{
							// When the previous port's vector is perpendicular to Z and the
							// current port is not along Z, the previous port point is projected
							// instead, so the result lines up with that port.
							FacilityEntity lastBaseEntity = this.FindEntity(lastconnectID) as FacilityEntity;

							if (lastBaseEntity != null && lastBaseEntity.get_ChainedItem(lastconnectNo) != null)
							{
								if (Point.ZVector.IsVertical(lastBaseEntity.get_ChainedItem(lastconnectNo).Vector))
								{
									if (!Point.ZVector.IsParallel(baseEntity.ChainedItems[connectNo].Vector))
									{
										// UnitVectorXY drops the Z part, so the projection runs
										// along a horizontal line through sPoint even when the
										// port slopes.
										Point n = baseEntity.ChainedItems[connectNo].Vector.UnitVectorXY();
										Point sPoint3 = sPoint + n;

										resultEndPoint = Line.Project(sPoint, sPoint3, lastBaseEntity.get_ChainedItem(lastconnectNo).Point);
									}
								}
							}
						}
						break;
				}
			}

			// KeepAlive keeps this command object reachable up to this point; the same call
			// precedes the returns below.
			System.GC.KeepAlive(this);
			return resultEndPoint;
		}

		/// <summary>
		/// ダクト用に接続ポイントを補正する。
		/// </summary>
		/// <param name="sPoint">開始点</param>
		/// <param name="endPoint">終了点</param>
		/// <param name="lastSePoint">直前選択の点</param>
		private Point CorrectConnectRoutePointForDuct(Point sPoint, Point endPoint, SelectedPoint lastSePoint, uint connectID, short lastconnectNo, ref uint lastconnectID)
		{
			// The unchanged end point is returned when the previous entity is not a supported duct
			// kind, no parallel port exists or the angle test fails.
			Point resultEndPoint = endPoint;

			if (lastSePoint != null && lastSePoint.Viewport != null)
			{
				FacilityEntity lastBaseEntity = null;
				uint lastConnectID = lastconnectID;
				DbEntity dbEntity = null;

				//スマート機能での検索結果があれば取得する。
				dbEntity = lastSePoint.SearchEntity;

				// An entity found by the smart search overrides the passed lastconnectID; the
				// chosen ID is written back through the ref parameter only when a correction is
				// made.
				if (dbEntity != null)
				{
					lastConnectID = dbEntity.ID;
				}

				lastBaseEntity = this.FindEntity(lastConnectID) as FacilityEntity;

				FacilityEntity baseEntity = this.FindEntity(connectID) as FacilityEntity;

				double dist = 0;

				// Both entities must resolve; the previous one must be a rectangular metal duct or
				// duct part, or one of three EntityType strings, and both must be ducts.
				if (lastBaseEntity != null && baseEntity != null)
				{
					//部材判定（フレキ管は未対応）
					if (lastBaseEntity.IsRectMetalDuct() || lastBaseEntity.IsRectMetalDuctParts() ||
						((PartsEntity)lastBaseEntity).EntityType == "Facility.Damper.Damper" ||
						((PartsEntity)lastBaseEntity).EntityType == "Facility.ShortPipe.ShortPipe" ||
						((PartsEntity)lastBaseEntity).EntityType == "Facility.t16.t16")
					{
						//常に同じか？
						if (lastBaseEntity.IsDuct() && baseEntity.IsDuct())
						{
							//最も近い接続口
							ChainedItem lastChainedItem = null;
							// Picks the previous entity's port nearest to sPoint; the null test on
							// lastChainedItem makes the first non-null port the first candidate,
							// so the initial 0 is never compared.
							dist = 0;

							foreach (ChainedItem chainedItem in lastBaseEntity.ChainedItems.Values)
							{
								if (chainedItem != null)
								{
									//点と部材の接続までの距離
									double d = sPoint.Distance(chainedItem.Point);

									if (lastChainedItem == null || dist > d)
									{
										dist = d;
										lastChainedItem = chainedItem;
									}
								}
							}

							//最も近い接続口
							double dist2 = 0;
							ChainedItem chainedItem2 = null;

							// Only current-entity ports parallel to that nearest port count, and
							// the one closest to it wins, e.g. ports at distances 4 and 2 keep the
							// second.
							foreach (ChainedItem chainedItem in baseEntity.ChainedItems.Values)
							{
								if (chainedItem != null)
								{
									if (lastChainedItem.Vector.IsParallel(chainedItem.Vector))
									{
										//点と部材の接続までの距離
										double d2 = lastChainedItem.Point.Distance(chainedItem.Point);

										if (chainedItem2 == null || dist2 > d2)
										{
											dist2 = d2;
											chainedItem2 = chainedItem;
										}
									}
								}
							}

							//並行に出来る。
							if (chainedItem2 != null && lastChainedItem != null)
							{
								//角の場合は90度か180度がOK。

								//端でない接続口は角の部材のみ。
								if (!lastChainedItem.ConnectEnd)
								{
									// A port that is not at an end is accepted only when the
									// container node on its port-number side has ShapeType "C";
									// otherwise the input end point is returned.
									ContainerNode node = lastBaseEntity.GetContainerNode();
									ContainerNode targetNode = null;

									if (node != null)
									{
										targetNode = node.GetNodeOfPortNoSide(lastChainedItem.No);
									}

									if (targetNode == null || targetNode.ShapeType != "C")
									{
										System.GC.KeepAlive(this);
										return resultEndPoint;
									}
								}

								// Search point, port point and port vector are mapped by the
								// viewport transform so the angle between the pick direction and
								// the port is measured in view XY.
								Point matrixPoint1 = lastSePoint.SearchPoint * lastSePoint.Viewport.TransformMatrix;
								Point matrixPoint2 = lastChainedItem.Point * lastSePoint.Viewport.TransformMatrix;

								Point vec1 = (matrixPoint1 - matrixPoint2).UnitVector();
								Point vec2 = (lastChainedItem.Vector * lastSePoint.Viewport.TransformMatrix).UnitVector();

								double angle = vec2.AngleXY(vec1);

								// Only angles near 90 or near 0 degrees in magnitude are
								// corrected; an angle of 45, for example, returns the input end
								// point.
								if (ValleLia.Math.Calc.IsNearValue(System.Math.Abs(angle), 90) ||
									ValleLia.Math.Calc.IsNearZero(System.Math.Abs(angle)))
								{
									// In view space the previous port point is projected onto the
									// line through sPoint along the matching port's vector, and
									// the result is mapped back with the reverse matrix.
									Point mSPoint = sPoint * lastSePoint.Viewport.TransformMatrix;
									Point mOtherVector = chainedItem2.Vector * lastSePoint.Viewport.TransformMatrix;
									Point mOtherPoint = lastChainedItem.Point * lastSePoint.Viewport.TransformMatrix;

									Point pt = mSPoint + mOtherVector;
									Point resultPoint = Line.Project(mSPoint, pt, mOtherPoint);
									resultEndPoint.op_MultiplicationAssignment(lastSePoint.Viewport.TransformMatrix);
									resultEndPoint = resultPoint;
									resultEndPoint.op_MultiplicationAssignment(lastSePoint.Viewport.TransformReverseMatrix);
									// The ref lastconnectID changes only here, so the caller
									// learns which entity the correction used.
									lastconnectID = lastConnectID;
								}
								else
								{
									System.GC.KeepAlive(this);
									return resultEndPoint;
								}
							}
							else
							{
								System.GC.KeepAlive(this);
								return resultEndPoint;
							}
						}
						else
						{
							System.GC.KeepAlive(this);
							return resultEndPoint;
						}
					}
				}
			}

			System.GC.KeepAlive(this);
			return resultEndPoint;
		}

		/// <summary>
		/// 開始点に記されている'接続部材'の接続口の座標に補正を試みる。
		/// </summary>
		/// <param name="sPoint">配管の開始点</param>
		/// <param name="lastSePoint">直前選択ポイント</param>
		private void CorrectConnectPointToEntity(Point sPoint, Point ePoint, SelectedPoint lastSePoint, uint connectID, short lastconnectNo, uint lastconnectID, PointArray points)
		{
			// The array starts as the straight pair sPoint, ePoint; every early return below
			// happens before any Clear, so that pair stays in place.
			points.Add(sPoint);
			points.Add(ePoint);

			// A start and a previous selection on the same entity need no correction.
			if (connectID == lastconnectID)
			{
				System.GC.KeepAlive(this);
				return;
			}

			// When the settings panel exists, a nonzero bend or slope keeps the straight pair.
			if (settingPanel != null)
			{
				//直近の配管と角度切り替えの傾斜かずれが指定されている場合は処理しない
				if (!ValleLia.Math.Calc.IsNearZero(angleSettingPanel.Bend) || !ValleLia.Math.Calc.IsNearZero(angleSettingPanel.Slope))
				{
					System.GC.KeepAlive(this);
					return;
				}
			}

			//変更結果として保存される共通属性にも反映しておく。
			FacilityCommonAttribute commonAttrFirst = container.CommonAttribute.Clone();

			PartsSubSet partsSubSet = this.FindEntity(commonAttrFirst.PartsSubSetID) as PartsSubSet;

			if (partsSubSet != null)
			{
				//機器配管用が指定されているか?
				if (partsSubSet.IsShapeFlexible())
				{
					System.GC.KeepAlive(this);
					return;
				}

				FacilityEntity lastBaseEntity = this.FindEntity(lastconnectID) as FacilityEntity;
				FacilityEntity baseEntity = this.FindEntity(connectID) as FacilityEntity;

				// A previous port that is present, has a direction and is not ONEWAY uses port
				// geometry below; otherwise only a route entity is handled.
				if (lastBaseEntity != null)
				{
					//接続しているか判定
					if (lastBaseEntity.ChainedItems[lastconnectNo] != null && !lastBaseEntity.ChainedItems[lastconnectNo].Vector.IsEmpty() && lastBaseEntity.ChainedItems[lastconnectNo].Scope != ChainedItem.ConnectScope.ONEWAY)
					{
						//コネクター属性位置と直近選択接続口が一致するか
						if (!lastBaseEntity.ChainedItems[lastconnectNo].ConnectEnd)
						{
							System.GC.KeepAlive(this);
							return;
						}

						//直近選択接続口が機械・ダクト・水管・電気管の場合
						if ((lastBaseEntity.IsMachine() || lastBaseEntity.IsPipe() || lastBaseEntity.IsDuct() || lastBaseEntity.IsElectric()))
						{
							// A previous port whose vector is parallel to Z is not corrected.
							if (Point.ZVector.IsParallel(lastBaseEntity.ChainedItems[lastconnectNo].Vector))
							{
								System.GC.KeepAlive(this);
								return;
							}

							// With no entity at the start, sPoint must lie inside or on the
							// previous port's rectangle in its plane before a route is built.
							if (baseEntity == null)
							{
								Rectangle rect = lastBaseEntity.ChainedItems[lastconnectNo].GetRectangle();

								Matrix matrix = Matrix.ToPlane(rect.Normal, rect.Vector);
								Point pt = sPoint * matrix;
								rect.Rotate(matrix);

								switch (rect.ContainsPlane(pt))
								{
									case Rectangle.ContainsRes.Inside:
									case Rectangle.ContainsRes.Onside:

										Point sPoint2 = lastBaseEntity.ChainedItems[lastconnectNo].Point + lastBaseEntity.ChainedItems[lastconnectNo].Vector;
										Point projectPoint;
										// sPoint is projected onto the previous port's axis; the
										// projection must differ in XY from both sPoint and the
										// port point, or nothing changes.
										projectPoint = Line.Project(lastBaseEntity.ChainedItems[lastconnectNo].Point, sPoint2, sPoint);

										if (!sPoint.IsNearXY(projectPoint) && !lastBaseEntity.ChainedItems[lastconnectNo].Point.IsNearXY(projectPoint))
										{
											// A step from sPoint to the projection equal to the
											// port vector means the start already lies on the
											// port's run, so no route is built.
											Point vector = (projectPoint - sPoint).UnitVector();

											//連なった配管は無視する。
											if (vector.IsNear(lastBaseEntity.ChainedItems[lastconnectNo].Vector))
											{
												System.GC.KeepAlive(this);
												return;
											}

											// The route is built only when the direction from the
											// projection back to the port does not match the port
											// vector.
											Point vector2 = (lastBaseEntity.ChainedItems[lastconnectNo].Point - projectPoint).UnitVector();

											//連なった配管は無視する。
											if (!vector2.IsNear(lastBaseEntity.ChainedItems[lastconnectNo].Vector))
											{
												points.Clear();
												points.Add(sPoint);

												// The projection takes the start height so the first
												// leg is level; the remaining points depend on
												// whether the heights match.
												projectPoint.Z = sPoint.Z;
												points.Add(projectPoint);

												//水平で垂線を結べばよい
												if (ValleLia.Math.Calc.IsNearValue(sPoint.Z, lastBaseEntity.ChainedItems[lastconnectNo].Point.Z))
												{
													//直線で何もしない。
													points.Add(lastBaseEntity.ChainedItems[lastconnectNo].Point);
												}
												else if (!Application.PlanMode && partsSubSet.IsRefrigerantPipe())
												{
													// For refrigerant pipe outside plan mode the route
													// climbs at the projection and then reaches the
													// port, e.g. start Z 0 and port Z 3 give points at Z
													// 0, 0, 3, 3.
													projectPoint.Z = lastBaseEntity.ChainedItems[lastconnectNo].Point.Z;
													points.Add(projectPoint);
													points.Add(lastBaseEntity.ChainedItems[lastconnectNo].Point);
												}
												else
												{
													//ラインで作ることを想定して一度下に降ろす。
													Point down = lastBaseEntity.ChainedItems[lastconnectNo].Point;
													// Otherwise the last point is the port's XY at
													// sPoint's height, so every leg of this route stays
													// level.
													down.Z = sPoint.Z;
													points.Add(down);
												}
											}
										}
										else
										{
											System.GC.KeepAlive(this);
											return;
										}
										break;
									default:
										System.GC.KeepAlive(this);
										return;
								}
							}
							else
							{
								//配管とか補正しない。直線と斜めは補正。
								ChainedItem connectChainedItem = null;
								// With a start entity, its end port whose XY matches sPoint is
								// used; if several match, the last one in the loop wins.
								foreach (ChainedItem chainedItem in baseEntity.ChainedItems.Values)
								{
									if (chainedItem != null)
									{
										if (chainedItem.Point.IsNearXY(sPoint) && chainedItem.ConnectEnd)
										{
											connectChainedItem = chainedItem;
										}
									}
								}
								//接続口を見つけられていない。
								if (connectChainedItem == null)
								{
									System.GC.KeepAlive(this);
									return;
								}
								// A start entity whose ports 1 and 2 differ in height is treated
								// as vertical and left alone.
								if (baseEntity.ChainedItems[1] != null && baseEntity.ChainedItems[2] != null)
								{
									//垂直経路の場合はダメ
									if (!ValleLia.Math.Calc.IsNearValue(baseEntity.ChainedItems[1].Point.Z, baseEntity.ChainedItems[2].Point.Z))
									{
										System.GC.KeepAlive(this);
										return;
									}
								}

								Line resultLine = new Line();

								Point sec = lastBaseEntity.ChainedItems[lastconnectNo].Point + lastBaseEntity.ChainedItems[lastconnectNo].Vector;
								//先端要点
								Point sec1 = sPoint + connectChainedItem.Vector;

								Point sec2 = lastBaseEntity.ChainedItems[lastconnectNo].Point;

								// The start port's axis and the previous port's axis are crossed
								// in 3D, and resultLine.S is then used as the corner point.
								if (Line.GetCrossPoint(sPoint, sec1, sec2, sec, ref resultLine))
								{
									//3次元で交点が求まった。

									//床に角度を付けているなら当然こちらの方が。
									Point resultPoint = lastBaseEntity.ChainedItems[lastconnectNo].Point;
									// The port point is put at the crossing's height before
									// taking the direction from the crossing.
									resultPoint.Z = resultLine.S.Z;
									Point vector = (resultPoint - resultLine.S).UnitVector();
									// A direction from the corner to the port that matches the
									// port vector leaves the straight pair.
									if (vector.IsNear(lastBaseEntity.ChainedItems[lastconnectNo].Vector))
									{
										//連なった配管は無視する。
										System.GC.KeepAlive(this);
										return;
									}

									points.Clear();
									points.Add(sPoint);


									// The corner is lowered or raised to the start height so the
									// first leg from sPoint is level.
									resultLine.S.Z = sPoint.Z;
									points.Add(resultLine.S);

									//高低差がないですぐに30度登りはじめましたとすすめよう。
									//正しくは連なりの導出で求めることが求められるのではあるが。
									if (ValleLia.Math.Calc.IsNearValue(sPoint.Z, lastBaseEntity.ChainedItems[lastconnectNo].Point.Z))
									{
										// With equal heights the route ends at the port's XY at
										// the corner height, which equals sPoint's height after
										// the line above.
										Point middlePoint = lastBaseEntity.ChainedItems[lastconnectNo].Point;
										middlePoint.Z = resultLine.S.Z;
										points.Add(middlePoint);
									}
									else if (!Application.PlanMode && partsSubSet.IsRefrigerantPipe())
									{
										// Refrigerant pipe outside plan mode adds the corner again
										// at the port height, then the port itself.
										resultLine.S.Z = lastBaseEntity.ChainedItems[lastconnectNo].Point.Z;
										points.Add(resultLine.S);
										points.Add(lastBaseEntity.ChainedItems[lastconnectNo].Point);
									}
									else
									{
										Point middlePoint = lastBaseEntity.ChainedItems[lastconnectNo].Point;
										middlePoint.Z = sPoint.Z;
										points.Add(middlePoint);
									}

									//3次元で求まらなかった。
								}
								else
								{
									// Without a 3D crossing, the start must lie in or on the
									// previous port's rectangle, as in the branch with no start
									// entity.
									Rectangle rect = lastBaseEntity.ChainedItems[lastconnectNo].GetRectangle();

									Matrix matrix = Matrix.ToPlane(rect.Normal, rect.Vector);
									Point pt = sPoint * matrix;
									rect.Rotate(matrix);

									switch (rect.ContainsPlane(pt))
									{
										case Rectangle.ContainsRes.Inside:
										case Rectangle.ContainsRes.Onside:
											Point sPoint2 = lastBaseEntity.ChainedItems[lastconnectNo].Point + lastBaseEntity.ChainedItems[lastconnectNo].Vector;
											Point projectPoint;
											projectPoint = Line.Project(lastBaseEntity.ChainedItems[lastconnectNo].Point, sPoint2, sPoint);

											if (!sPoint.IsNearXY(projectPoint) && !lastBaseEntity.ChainedItems[lastconnectNo].Point.IsNearXY(projectPoint))
											{
												// Here the route proceeds only when the direction
												// from the port to the projection matches the port
												// vector, the opposite of the test in the earlier
												// branch.
												Point vector = (projectPoint - lastBaseEntity.ChainedItems[lastconnectNo].Point).UnitVector();

												//連なった配管は無視する。
												if (!vector.IsNear(lastBaseEntity.ChainedItems[lastconnectNo].Vector))
												{
													System.GC.KeepAlive(this);
													return;
												}

												points.Clear();
												points.Add(sPoint);

												projectPoint.Z = sPoint.Z;
												points.Add(projectPoint);

												//水平で垂線を結べばよい
												if (ValleLia.Math.Calc.IsNearValue(sPoint.Z, lastBaseEntity.ChainedItems[lastconnectNo].Point.Z))
												{
													Point down = lastBaseEntity.ChainedItems[lastconnectNo].Point;
													down.Z = sPoint.Z;
													//下に降ろして、横に行くルートを作る。
													points.Add(down);
												}
												else
												{
													// The parts subset is looked up again by the same
													// ID; if that returns null, the level end point at
													// the port's XY is used.
													PartsSubSet partsSubSet2 = this.FindEntity(commonAttrFirst.PartsSubSetID) as PartsSubSet;

													if (partsSubSet2 != null)
													{
														//配管形状の指定（フレキシブルを最優先とか。）
														if (!Application.PlanMode && partsSubSet2.IsRefrigerantPipe())
														{
															//ベース元に合流させて斜めってください。
															projectPoint.Z = lastBaseEntity.ChainedItems[lastconnectNo].Point.Z;
															points.Add(projectPoint);
															points.Add(lastBaseEntity.ChainedItems[lastconnectNo].Point);
														}
														else
														{
															Point down = lastBaseEntity.ChainedItems[lastconnectNo].Point;
															down.Z = sPoint.Z;
															//下に降ろして、横に行くルートを作る。
															points.Add(down);
														}
													}
													else
													{
														Point down = lastBaseEntity.ChainedItems[lastconnectNo].Point;
														down.Z = sPoint.Z;

														//下に降ろして、横に行くルートを作る。
														points.Add(down);
													}
												}
											}
											else
											{
												System.GC.KeepAlive(this);
												return;
											}

											break;
										default:
											System.GC.KeepAlive(this);
											return;
									}
								}
							}
						}
					}
					else
					{
						//直近で使われるのは簡易配管/ルート
						if (lastBaseEntity.IsRoute())
						{
							// A route entity's port must be an end when present; a null port
							// passes this check.
							if (lastBaseEntity.ChainedItems[lastconnectNo] != null && !lastBaseEntity.ChainedItems[lastconnectNo].ConnectEnd)
							{
								System.GC.KeepAlive(this);
								return;
							}

							//(最後通過点に)次に使われるもの
							if (baseEntity != null)
							{
								ChainedItem lastChainedItem = null;

								// The start entity's port at sPoint's XY is taken, the last match
								// winning; no match means no correction.
								foreach (ChainedItem chainedItem in baseEntity.ChainedItems.Values)
								{
									if (chainedItem != null)
									{
										if (chainedItem.Point.IsNearXY(sPoint))
										{
											lastChainedItem = chainedItem;
										}
									}
								}

								if (lastChainedItem == null)
								{
									System.GC.KeepAlive(this);
									return;
								}

								ChainedItem connectChainedItem = null;

								// Only an entity-type search point selects a previous port: first
								// the one nearest in XY to the search point, then, if that is not
								// an end, an end port whose rectangle contains the search point in
								// 3D.
								if (lastSePoint.SearchPointType == SearchPointType.Entity)
								{
									double dist = 0;

									foreach (ChainedItem chainedItem in lastBaseEntity.ChainedItems.Values)
									{
										if (chainedItem == null)
										{
											continue;
										}
										double distance = chainedItem.Point.DistanceXY(lastSePoint.SearchPoint);

										if (connectChainedItem == null || distance < dist)
										{
											connectChainedItem = chainedItem;
											dist = distance;
										}
									}

									//ベース元・先の接続口を探索
									if (!connectChainedItem.ConnectEnd)
									{
										connectChainedItem = null;
									}

									if (connectChainedItem == null)
									{
										//失敗時
										foreach (ChainedItem chainedItem in lastBaseEntity.ChainedItems.Values)
										{
											if (chainedItem == null)
											{
												continue;
											}
											Rectangle rect = chainedItem.GetRectangle();

											//包含。
											if (rect.Contains3D(lastSePoint.SearchPoint) == Rectangle.ContainsRes.Contain &&
												chainedItem.ConnectEnd)
											{
												connectChainedItem = chainedItem;
											}
										}
									}
								}

								//それでもダメなら何もしない。
								if (connectChainedItem == null)
								{
									System.GC.KeepAlive(this);
									return;
								}

								// Either entity counts as vertical when its ports 1 and 2 differ
								// in height, and that stops the correction.
								if (baseEntity.ChainedItems[1] != null && baseEntity.ChainedItems[2] != null)
								{
									if (!ValleLia.Math.Calc.IsNearValue(baseEntity.ChainedItems[1].Point.Z, baseEntity.ChainedItems[2].Point.Z))
									{
										System.GC.KeepAlive(this);
										return;
									}
								}

								if (lastBaseEntity.ChainedItems[1] != null && lastBaseEntity.ChainedItems[2] != null)
								{
									//垂直経路の場合はダメ
									if (!ValleLia.Math.Calc.IsNearValue(lastBaseEntity.ChainedItems[1].Point.Z, lastBaseEntity.ChainedItems[2].Point.Z))
									{
										System.GC.KeepAlive(this);
										return;
									}
								}

								// For parallel ports on rectangular ducts, the two vectors must
								// also point the same way before sPoint's run is extended toward
								// the previous port.
								if (lastChainedItem.Vector.IsParallel(connectChainedItem.Vector))
								{
									//平行で出来る。

									//角の場合は90度か180度がOKとしよう。
									//垂直はきっかり90.

									if (partsSubSet.IsRectDuct() || lastBaseEntity.IsRectDuct())
									{
										if (!lastChainedItem.Vector.IsNear(connectChainedItem.Vector))
										{
											System.GC.KeepAlive(this);
											return;
										}
									}

									//片方が垂直経路は禁止
									if (!lastBaseEntity.IsVerticalRoute() && !baseEntity.IsVerticalRoute())
									{
										//角度はおおらかに捉えるか。最初を限度に落としたい。
										Point sec = connectChainedItem.Point + connectChainedItem.Vector;

										Point resultPoint;
										// The start port point projected onto the previous port's
										// axis must lie away from both sPoint and the previous
										// port point in XY.
										resultPoint = Line.Project(connectChainedItem.Point, sec, lastChainedItem.Point);

										if (!sPoint.IsNearXY(resultPoint) && !connectChainedItem.Point.IsNearXY(resultPoint))
										{

											//投影点を求める。
											Point sec1 = sPoint + lastChainedItem.Vector;
											// The previous port point projected onto sPoint's run,
											// at start height, becomes the end, giving a two-point
											// straight route.
											Point projectPoint = Line.Project(sPoint, sec1, connectChainedItem.Point);

											points.Clear();
											points.Add(sPoint);

											projectPoint.Z = sPoint.Z;
											points.Add(projectPoint);
										}
										else
										{
											System.GC.KeepAlive(this);
											return;
										}
									}
								}
								//片方が垂直経路なら垂直関係ない。
								else if (!lastBaseEntity.IsVerticalRoute() && !baseEntity.IsVerticalRoute())
								{
									// Non-parallel ports on non-vertical routes meet at the XY
									// crossing of sPoint's run and the previous port's run.
									Point p = Point.Empty;
									Point s1 = connectChainedItem.Point;
									// VerticalAlignment 2 shifts the previous port line against
									// LUVector by half of LUOutsideSize, and 1 shifts it along
									// LUVector; a size of 200, for example, moves it 100.
									if (settingPanel != null && settingPanel.VerticalAlignment == 2)
									{
										s1.op_SubtractionAssignment(connectChainedItem.LUVector * (connectChainedItem.LUOutsideSize * 0.5));
									}
									else if (settingPanel != null && settingPanel.VerticalAlignment == 1)
									{
										s1.op_AdditionAssignment(connectChainedItem.LUVector * (connectChainedItem.LUOutsideSize * 0.5));
									}
									Point s2 = s1 + connectChainedItem.Vector;

									//Pointは上下面方向を無視しているので注意
									Point s3 = sPoint + lastChainedItem.Vector;

									if (Line.GetCrossPointXY(sPoint, s3, s1, s2, ref p))
									{
										Point pOut = p;
										pOut.Z = sPoint.Z;

										Point ngVec = (pOut - sPoint).UnitVector();

										// A negative valvavan product means the crossing lies behind
										// the start direction, so no connection is made. Values
										// near zero (perpendicular) are let through.
										double f = Point.Valvavan(ngVec, lastChainedItem.Vector);

										if (!ValleLia.Math.Calc.IsNearZero(f))
										{
											if (f < 0)
											{
												System.GC.KeepAlive(this);
												return;
											}
										}

										// The second test repeats the first one at the previous
										// port's height, from s1 toward the crossing, against that
										// port's vector.
										pOut.Z = s1.Z;

										Point ngVec2 = (pOut - s1).UnitVector();
										double f2 = Point.Valvavan(ngVec2, connectChainedItem.Vector);

										if (!ValleLia.Math.Calc.IsNearZero(f2))
										{
											if (f2 < 0)
											{
												System.GC.KeepAlive(this);
												return;
											}
										}

										//出来る。
										if (!sPoint.IsNearXY(p) && !s1.IsNearXY(p))
										{
											//角度が負荷が少ない場合には1回で済ませる。
											Point down = s1 - p;
											// The angle at the crossing between the legs to s1 and
											// to sPoint decides the case: at least 5 degrees trims
											// the previous container and ends the run at the
											// crossing, while less builds a direct route.
											Point angleBaseVector = down.UnitVector();

											Point branchUp = sPoint - p;
											Point branchVector = branchUp.UnitVector();
											double angle = branchVector.AngleXY(angleBaseVector);

											if (!(System.Math.Abs(angle) < 5) && !ValleLia.Math.Calc.IsNearValue(System.Math.Abs(angle), 5))
											{
												Point endPoint = ePoint;
												endPoint.X = p.X;
												endPoint.Y = p.Y;

												//ダクトの自動分割の設定
												//自動分割機能を無効にする。
												bool dF = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);

												bool dY = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", false);

												bool dZ = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", false);

												bool dH = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", false);

												bool d5 = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", false);

												Point resultPoint = p;
												resultPoint.Z = s1.Z;

												// The previous container is trimmed at port
												// connectChainedItem.No to the crossing at that
												// port's height, so the new run only has to reach
												// the crossing.
												lastBaseEntity.GetContainer().TrimContainer(lastBaseEntity, connectChainedItem.No, resultPoint);

												points.Clear();
												points.Add(sPoint);

												endPoint.Z = sPoint.Z;
												// The end takes the crossing's XY from p and
												// sPoint's height, making a level two-point route.
												points.Add(endPoint);

												//自動分割機能を復帰させる。
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", dF);
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", dY);
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", dZ);
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", dH);
												this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", d5);
											}
											else
											{
												points.Clear();
												// For a small angle with a height difference,
												// ArbitraryFixed size ports get a vertical drop at
												// the port's XY; other sizes change height at sPoint
												// first and then run to the port.
												if (!ValleLia.Math.Calc.IsNearValue(sPoint.Z, s1.Z))
												{
													points.Add(sPoint);
													//直線はあり得ない。
													if (connectChainedItem.Size.Type == SizeType.ArbitraryFixed)
													{
														//垂直ライン
														Point p3 = connectChainedItem.Point;
														p3.Z = sPoint.Z;
														points.Add(p3);
														points.Add(connectChainedItem.Point);
													}
													else
													{
														//水平ライン
														Point sPoint2 = sPoint;
														sPoint2.Z = connectChainedItem.Point.Z;

														points.Add(sPoint2);
														points.Add(connectChainedItem.Point);
													}
												}
												else
												{
													//垂直ライン
													points.Add(sPoint);
													points.Add(s1);
												}
											}
										}
										else
										{
											// A crossing at sPoint or s1 in XY builds the same
											// routes as the small-angle case.
											points.Clear();
											if (!ValleLia.Math.Calc.IsNearValue(sPoint.Z, s1.Z))
											{
												points.Add(sPoint);
												if (connectChainedItem.Size.Type == SizeType.ArbitraryFixed)
												{
													//垂直ライン
													Point s = connectChainedItem.Point;
													s.Z = sPoint.Z;
													points.Add(s);
													points.Add(connectChainedItem.Point);
												}
												else
												{
													//水平ライン
													Point s = sPoint;
													s.Z = connectChainedItem.Point.Z;

													points.Add(s);
													points.Add(connectChainedItem.Point);
												}
											}
											else
											{
												points.Add(sPoint);
												points.Add(s1);
											}
										}
									}
								}
							}
						}
					}
				}

				//3点同じので削除する。
				points.RemoveNearPoint(false);

				//もし1点になったらダメなので2点
				if (points.Count < 2)
				{
					// Removing near-duplicate points can leave fewer than two, in which case the
					// straight pair is restored.
					points.Clear();

					points.Add(sPoint);
					points.Add(ePoint);
				}

				if (container.CommonAttribute == null)
				{
					// The clone taken earlier is stored only if the container has no common
					// attribute now.
					container.CommonAttribute = commonAttrFirst;
				}
			}
		}
	}
}
