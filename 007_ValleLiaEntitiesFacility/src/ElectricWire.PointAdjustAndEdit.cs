/*
 * Keeps an electric wire's point list in step with the entities linked to its ends, and updates
 * the hidden-line data that depends on those points. AdjustmentPointByLinkedEntity finds the
 * entity linked to one end and gets its port position from that entity's primitives through
 * GetLinkPoint. It snaps the end there with AdjustmentPoint, and on a one-segment wire it may then
 * move or rotate the symbol at the far end and adjust that end once more.
 * AdjustPointBySymbolReplaced rebuilds the points in a clone after a symbol swap and assigns them
 * back in one step. AddPoint and DeletePoint edit pointArray, but first rewrite the wires linked
 * at the ends the edit touches, and afterwards update hidden-line marks and link revision using
 * the same index. The rest copies heights to linked height symbols, compares wire attributes,
 * computes hidden-line bounds and removes stale linkage items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Xml.Serialization;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 電線構成要素のクラスです。
	/// </summary>
	public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
	{
		#region ▲IEntityの実装

		#region → 振る舞い

		/// <summary>
		/// 指定した端点に結線してる親回路エンティティのリンク座標位置を取得し移動する
		/// </summary>
		/// <param name="start">始点なら true</param>
		/// <param name="addLine">全切となり新しい線を作成関数から行われる調整かどうか</param>
		/// <param name="isParallelMove">Moveによる調整かどうか</param>
		public void AdjustmentPointByLinkedEntity(bool start, bool addLine, bool isParallelMove)
		{
			// Linkage item for the chosen end; when there is none, the whole method does nothing.
			LinkageItem item = this.GetLinkageItem(this.GetLinkageName(start));

			if (item != null)
			{
				// The same entity is tested as a FacilityEntity first, so the height-symbol branch
				// runs only for entities that are not FacilityEntity.
				DbEntity entity = this.FindEntity(item.ID);
				FacilityEntity gear = entity as FacilityEntity;
				ElectricWireHeightSymbol height = entity as ElectricWireHeightSymbol;

				if (gear != null)
				{
					// orgPoint is the end before any adjustment, so movedPoint - orgPoint later
					// gives how far the end actually moved.
					Point orgPoint;
					if (start)
					{
						orgPoint = this.StartPoint;
					}
					else
					{
						orgPoint = this.EndPoint;
					}
					// vector starts at the end point and is shifted by the port's offset from the
					// symbol base point, giving where the base would sit relative to this end;
					// e.g. base (100,0), port (110,0), end (110,5) gives vector (100,5).
					Point vector = orgPoint;
					Point point = Point.Empty;

					// Port lookup needs a drawing surface; without one, point stays Point.Empty
					// and only the linked-wire rewrite and the later steps run.
					if (this.OwnerDrawingSurface != null)
					{
						#region 接続点を近くの接続点（回線記号の下）に置く

						// Ports of the design-symbol kind are looked up in
						// GetPrimitivesElectricDesignSymbol, not in the ordinary shape primitives.
						if (item.Parameter1.Contains("(DesignSymbolConnectingPortElectric)") == true)
						{
							// 渡り線を結線した回路記号のローカル座標
							string linkName1 = item.Parameter1;

							// First lookup (flag false, with the surface) sets the base offset in
							// vector.
							var portExist = GetLinkPoint(gear.GetPrimitivesElectricDesignSymbol(OwnerDrawingSurface, false), linkName1, gear, this.OwnerDrawingSurface, ref point);

							if (portExist) 
							{
								Point gearPosition = gear.BasePoint;
								Point pointDiff = point - gearPosition;
								vector = orgPoint - pointDiff;
							}

							// 最終配線図なら、配線図表示用での
							if (gear.SinglePaperMode == true)
							{
								// 渡り線を結線した回路記号のローカル座標
								string linkName2 = item.Parameter1;

								// In single-paper mode the port is looked up again with flag true
								// and no surface; that second point and its result decide whether
								// the end is snapped, while vector keeps the first lookup's
								// offset.
								portExist = GetLinkPoint(gear.GetPrimitivesElectricDesignSymbol(OwnerDrawingSurface, true), linkName2, gear, null, ref point);
							}

							if (portExist)
							{
								// AdjustmentPoint reports an index by ref; when it reports 0,
								// hidden-line marks get the same kind of update AddPoint makes for
								// an inserted point, here for segment 0 with ratio 0.0.
								int index = -1;
								this.AdjustmentPoint(point, start, addLine, isParallelMove, ref index);

								if (index == 0)
								{
									this.UpdateHiddenLineMarksByAddPoint(0, 0.0);
								}
							}
						}
						else
						{
							// 渡り線を結線した回路記号のローカル座標
							string linkName = item.Parameter1;

							// Ordinary symbols are tried in their normal shape first and in their
							// reversed shape as a fallback; whichever yields the port sets the
							// base offset.
							if (GetLinkPoint(gear.GetPrimitives(this.OwnerDrawingSurface), linkName, gear, this.OwnerDrawingSurface, ref point) == true)
							{

								Point gearPosition = gear.BasePoint;
								Point pointDiff = point - gearPosition;
								vector = orgPoint - pointDiff;
							}
							else if (GetLinkPoint(gear.GetReverseShapePrimitives(this.OwnerDrawingSurface), linkName, gear, this.OwnerDrawingSurface, ref point) == true)
							{
								Point gearPosition = gear.BasePoint;
								Point pointDiff = point - gearPosition;
								vector = orgPoint - pointDiff;
							}


							// 渡り線を結線した回路記号のローカル座標
							linkName = item.Parameter1;

							// Second pass repeats the same normal-then-reversed order to get the
							// point the end is snapped to.
							if (this.GetLinkPoint(gear.GetPrimitives(this.OwnerDrawingSurface), linkName, gear, this.OwnerDrawingSurface, ref point) == true)
							{
								int index = -1;
								this.AdjustmentPoint(point, start, addLine, isParallelMove, ref index);

								if (index == 0)
								{
									this.UpdateHiddenLineMarksByAddPoint(0, 0.0);
								}
							}
							else if (this.GetLinkPoint(gear.GetReverseShapePrimitives(this.OwnerDrawingSurface), linkName, gear, this.OwnerDrawingSurface, ref point) == true)
							{
								int index = -1;
								this.AdjustmentPoint(point, start, addLine, isParallelMove, ref index);

								if (index == 0)
								{
									this.UpdateHiddenLineMarksByAddPoint(0, 0.0);
								}
							}
						}
						#endregion 接続点を近くの接続点（回線記号の下）に置く

					}

					//渡り線の座標を回路記号の移動に合わせて移動する
					RewriteLinkedElectricWireEntity(gear, item.Parameter1);

					// Read after snapping and rewriting, so it holds the end's final position.
					Point movedPoint;
					if (start)
					{
						movedPoint = this.StartPoint;
					}
					else
					{
						movedPoint = this.EndPoint;
					}

					//①基本設計のシンボルに接続している渡り線で移動先に電線があるならば接続しているシンボルのオペレートを行う
					//                                ⌒渡り線が斜めかどうか
					Point moveVector = movedPoint - orgPoint;
					// Z is dropped so that only plan movement decides whether the far symbol
					// follows.
					moveVector.Z = 0.0;
					// Only a wire with a single segment that actually moved in XY drives the
					// symbol at its other end.
					if (this.GetLineCount() == 1 && !moveVector.IsNearXY())
					{
						// _start is 1 when start is false, so this asks for the entity linked at
						// the opposite end of the wire.
						byte _start = (byte)(start ? 0 : 1);
						FacilityEntity feTemp = this.GetLinkageEntity(_start == 1);
						//電気記号線の接続先のシンボルを動かす
						if (feTemp != null && feTemp.IsElectricSymbolMoveWithWire() && !isParallelMove)
						{
							var linkageBasePosition = feTemp.BasePoint;

							// Distance from the computed base position to the far symbol's base;
							// it is kept as the radius when the symbol is placed along the new
							// wire direction.
							double distance = vector.DistanceXY(linkageBasePosition);

							DbEntities linkedEntities = this.GetLinkedElectricWireEntities(feTemp);

							Point opponentSymbolLinkPoint = new Point();
							bool isBasedDesignSymbol = false;

							// Only when exactly two wires meet at the far symbol is the other wire
							// examined for a straight run through it.
							if (linkedEntities.Count == 2)
							{

								foreach (DbEntity entityWire in linkedEntities)
								{
									//自分自身は対象外
									if (entityWire.ID == this.ID)
									{
										continue;
									}

									ElectricWire el = entityWire as ElectricWire;

									//電線が自動配線でない
									if (el != null && 
										el.GetLineCount() == 1 )
									{
										Point point1 = el.GetStartPoint(this.OwnerDrawingSurface);
										Point point2 = el.GetEndPoint(this.OwnerDrawingSurface);

										Point linkageBasePoint = feTemp.BasePoint;
										// lineVector is the port point before this move (point
										// minus moveVector) taken from the far symbol's base; the
										// other wire counts only if it runs parallel to it.
										Point lineVector = point - moveVector - linkageBasePoint;

										var normalVector = point1 - point2;

										if (normalVector.IsParallelXY(lineVector))
										{
											DbEntity electricFe1 = el.GetLinkageEntity(true);
											DbEntity electricFe2 = el.GetLinkageEntity(false);

											if (electricFe1 != null && electricFe2 != null)
											{
												// Takes the other wire's end that is not on feTemp
												// and records that end's point as the opponent link
												// point.
												DbEntity entityrTemp = null;
												if (electricFe1.ID == feTemp.ID)
												{	 
													entityrTemp = electricFe2;
													opponentSymbolLinkPoint = point2;
												}
												else
												{
													entityrTemp = electricFe1;
													opponentSymbolLinkPoint = point1;
												}

												FacilityEntity electricFe = entityrTemp as FacilityEntity;

												//相手が基本記号でなければ
												if (electricFe != null && electricFe.IsElectricSymbolMoveWithWire() == false)
												{
													isBasedDesignSymbol = true;
												}
												else
												{
													isBasedDesignSymbol = false;
												}
											}					
										}							
									}
								}
							}

							//線と線がクロスしている部分が３つ以上あれば、線を引き直すので自動での回路記号の移動を行わないようにする
							if (linkedEntities.Count < 3)
							{
								MoveArg arg = new MoveArg();

								if (isBasedDesignSymbol)
								{
									// The far symbol's base is placed on the ray from point toward
									// the opponent link point at the kept distance; e.g. point
									// (0,0), opponent (10,0), distance 5 gives target (5,0) and a
									// move of (5,0) minus the current base.
									var rotateBasePoint = point;
									var linkageDesignLinkPointVector = opponentSymbolLinkPoint - point;
									Point unitVectorXY = linkageDesignLinkPointVector.UnitVectorXY();
									Point targetVector = unitVectorXY * distance;
									Point linkVectorMoved = rotateBasePoint + targetVector - linkageBasePosition;

									//渡り線移動距離
									arg.MoveVector = linkVectorMoved;

									//反対に接続している記号の回転角度算出
									RotateArg arguRotate = new RotateArg();
									// Old wire direction (before the move) and new direction are
									// both taken from the opponent link point; their angle
									// difference, normalised by Angle.Revise, is the rotation
									// about the far symbol's base.
									Point targetWireMoveVertor = rotateBasePoint - moveVector - opponentSymbolLinkPoint;
									double angle = targetWireMoveVertor.AngleXY();

									Point calcLinkWireVertor = rotateBasePoint - opponentSymbolLinkPoint;
									double angleLinkWire = calcLinkWireVertor.AngleXY();

									Point basePoint = feTemp.BasePoint;

									arguRotate.BasePoint = basePoint;
									double revAngle = Angle.Revise(angleLinkWire - angle);
									arguRotate.RotateAngle = revAngle;
									Matrix matrix = Matrix.RotationZ(revAngle);

									arguRotate.RotateMatrix = matrix;

									// Without a noticeable rotation, the computed placement is
									// replaced by a plain move by moveVector.
									if (!Calc.IsNearZero(arguRotate.RotateAngle)) 
									{
										feTemp.Rotate(arguRotate);
									}
									else
									{
										arg.MoveVector = moveVector;
									}
										
								}
								else
								{
									arg.MoveVector = moveVector;
								}

								// The symbol moves only when the move is not negligible in XY;
								// after moving, the opposite end of this wire is re-snapped with
								// isParallelMove true so the recursion stops there.
								if (!arg.MoveVector.IsNearXY())
								{
									feTemp.Move(arg);

									if (isParallelMove == false)
									{
										// _startO is 1 when start is false, so the recursive call
										// adjusts the opposite end.
										byte _startO = (byte)(start ? 0 : 1);
										AdjustmentPointByLinkedEntity(_startO == 1, false, true);
									}
								}
							}
						}
					}
				}
				else if (height != null)
				{
					// Height symbols have fixed start and end ports chosen by the parameter
					// string; the end is snapped straight to that point and nothing else is moved.
					if (item.Parameter1 == "StartPoint(DesignSymbolConnectingPortElectric)")
					{
						int index = -1;

						Point point = height.StartPoint;
						this.AdjustmentPoint(point, start, addLine, isParallelMove, ref index);

						if (index == 0)
						{
							this.UpdateHiddenLineMarksByAddPoint(0, 0.0);
						}
					}
					else if (item.Parameter1 == "EndPoint(DesignSymbolConnectingPortElectric)")
					{
						int index = -1;

						Point point = height.EndPoint;
						this.AdjustmentPoint(point, start, addLine, isParallelMove, ref index);

						if (index == 0)
						{
							this.UpdateHiddenLineMarksByAddPoint(0, 0.0);
						}
					}
				}
			}
		}

		/// <summary>
		/// 指定した端点に結線してる親回路エンティティの結線座標位置を取得し移動する
		/// </summary>
		/// <param name="start">始点なら true</param>
		/// <param name="addLine">全切となり新しい線を作成関数から行われる調整かどうか</param>
		public void AdjustmentPointByLinkedEntity(bool start, bool addLine)
		{
			// This overload always passes isParallelMove true, so it never moves or rotates the
			// symbol at the far end.
			AdjustmentPointByLinkedEntity(start, addLine, true);
		}

		/// <summary>
		/// 指定した端点に結線してる親回路エンティティの結線座標位置を取得し移動する
		/// </summary>
		/// <param name="addLine">全切となり新しい線を作成関数から行われる調整かどうか</param>
		public void AdjustmentPointByLinkedEntity(bool addLine)
		{
			// Start end first, then end; each end is handled on its own.
			this.AdjustmentPointByLinkedEntity(true, addLine);
			this.AdjustmentPointByLinkedEntity(false, addLine);
		}

		/// <summary>
		/// シンボルの置き換えの際の渡り線の付け根の調整　
		/// (例 ブレーカ→圧着端子にシンボルの置き換えの際の渡り線の付け根の調整)
		/// </summary>
		public void AdjustPointBySymbolReplaced(bool start, Point oldLinkPoint)
		{
			// A wire with fewer than two points has no segment to adjust.
			if ( this.Points.Count < 2)
			{
				GC.KeepAlive(this);
				return;
			}

			// 連結情報
			LinkageItem linkageItem = this.GetLinkageItem(this.GetLinkageName(start));
			if (linkageItem == null)
			{
				return;
			}

			// 連結情報からエンティティを取得
			FacilityEntity linkageEntity = base.FindEntity(linkageItem.ID) as FacilityEntity;
			if (linkageEntity != null)
			{
				// 記号付加情報位置背景表示のための点を取得
				ArticleMarkPoints backupArticleMarkPoints;
				backupArticleMarkPoints = this.BackupArticleMarkPoints();

				// newPoint receives the port position on the replacement symbol; when no port is
				// found, the points are left unchanged.
				Point newPoint = new Point();

				//渡り線結線「回路記号の移動に合わせる」場合は記号じゃないと取得出来ない
				if(linkageItem.Parameter1.Contains("(DesignSymbolConnectingPortElectric)") == true)
				{
					// ①渡り線の目標点を求める
					string linkName = linkageItem.Parameter1;

					// Design-symbol ports are looked up in the symbol's outline primitives with no
					// drawing surface.
					if (!this.GetLinkPoint(
							linkageEntity.GetPrimitivesElectricDesignSymbol(OwnerDrawingSurface,true), // シンボルの外枠を使用する
							linkName, linkageEntity, null, ref newPoint) )
					{
						GC.KeepAlive(this);
						return;
					}
				}
				else
				{
					// ①渡り線の目標点を求める
					string linkName = linkageItem.Parameter1;

					if (!this.GetLinkPoint(
							linkageEntity.GetPrimitives(this.OwnerDrawingSurface), 
							linkName, 
							linkageEntity, 
							this.OwnerDrawingSurface, 
							ref newPoint))
					{
						return;
					}
				}
				// Works on a clone so Points is replaced in one assignment; for the end side the
				// clone is reversed so index 0 is always the end being moved.
				PointArray array = this.Points.Clone();
				if (!start)
				{
					array.Reverse();
				}

				// 配線移動を考慮した目標点の計算
				if (array.Count >= 3)
				{
					Point p3 = array[1];
					Point p2 = array[0] - p3;
					Point lineMovePoint = new Point();

					array[0] = newPoint;

					Point p0 = array[2];
					Point p1 = array[1];

					Point projectedPoint = newPoint + p2;

					if (Line.GetCrossPointXY(newPoint, projectedPoint, p1, p0, ref lineMovePoint))
						array[1] = lineMovePoint;
				}
				else
				{
					// Two-point wire: what happens depends on the entity linked at the other end.
					byte _start = (byte)(start ? 0 : 1);

					FacilityEntity linkageFacilyEnity = this.GetLinkageEntity(_start == 1);
					// 相手側に渡り線が繋がってない場合
					if (linkageFacilyEnity == null)
					{
						Point lineVector = array[1];
						Point normalVecotr = array[0] - lineVector;	 // 元の渡り線のベクトル
						Point orgVector = array[0];
						Point targetVector = newPoint - orgVector;

						//渡り線が接続しているシンボルの移動方向と平行ではないならば
						array[0] = newPoint; // 移動渡り線

						if (!normalVecotr.IsParallelXY(targetVector))
						{
							Point projectedPoint = newPoint + normalVecotr;
							//先頭1点目の基準になるので線にする
							Line baseLine = new Line(newPoint, projectedPoint);

							//渡り線の二つ目の座標を変更したシンボルの位置に合わせて（線上）移動させる
							Point testPoint1 = array[1];
							array[1] = baseLine.Project(testPoint1); // 移動渡り線 
						}
					}
					else
					{
						// Far symbol moves with wires: the current link points are read (reversed
						// for the end side, so [0] is this end and [1] is the far end).
						if (linkageFacilyEnity.IsElectricSymbolMoveWithWire())
						{
							//配線記号の移動
							array[0] = newPoint;	// 移動渡り線

							//①基本設計のシンボルに接続している渡り線で移動先に電線があるならば接続しているシンボルのオペレートを行う
							PointArray linkageFacilyEnityLinkPoints = this.GetLinkPoints(this.OwnerDrawingSurface);

							if (!start)
							{
								linkageFacilyEnityLinkPoints.Reverse();
							}
								
							// Vector from the old link point to the far link point, compared with
							// the current link-point segment; the rest runs only when they are not
							// parallel.
							Point linkageEntityLinkPointMoveVector = linkageFacilyEnityLinkPoints[1] - oldLinkPoint;
							Point linkageEntitiesLinkPointVector = linkageFacilyEnityLinkPoints[1] - linkageFacilyEnityLinkPoints[0];

							//記号の制約を受けた点同士の移動方向が平行ではないなら
							if (!linkageEntityLinkPointMoveVector.IsParallelXY(linkageEntitiesLinkPointVector))
							{
								// 記号に接続している渡り線を取得				
								DbEntities linkedEntities = this.GetLinkedElectricWireEntities(linkageFacilyEnity);
								// With exactly two wires at the far symbol, the other one is
								// checked; the symbol is moved only if that wire's link-side
								// vector is parallel to the move vector.
								if (linkedEntities.Count == 2)
								{
									ElectricWire otherWire = null;
									foreach (DbEntity entity in linkedEntities)
									{
										if (entity.ID != this.ID)
										{
											otherWire = entity as ElectricWire;
											break;
										}
									}

									PointArray opponentWireLinkSidePointArray = new PointArray();
									Point opponentWireLinkSidePointVector = new Point();
									bool opponentStart = false;


									if (otherWire.GetLinkSide(linkageFacilyEnity, OwnerDrawingSurface, ref opponentStart, ref opponentWireLinkSidePointArray, ref opponentWireLinkSidePointVector)==true)
									{			

										if(opponentWireLinkSidePointVector.IsParallelXY(linkageEntityLinkPointMoveVector))
										{

											//相手先の点情報を取得
											// 線記号の基準線
											Point lineEndPoint = linkageFacilyEnityLinkPoints[0] + linkageEntityLinkPointMoveVector;

											// The far link point is projected onto the line
											// through this end's link point along the move vector;
											// the symbol is shifted by the projection offset and
											// the far point is set to the projection.
											Point point = linkageFacilyEnityLinkPoints[0];
											Line baseElectricSymbolLine = new Line(point, lineEndPoint);

											Point electricSymbolLinkEndPoint = linkageFacilyEnityLinkPoints[1];
											Point projectPoint = baseElectricSymbolLine.Project(electricSymbolLinkEndPoint); // 投影点を取得

											Point projectionRelativeVector = projectPoint - linkageFacilyEnityLinkPoints[1];

											// シンボル移動情報
											MoveArg moveArgLinkedEntity = new MoveArg();
											moveArgLinkedEntity.MoveVector = projectionRelativeVector;

											//渡り線の目標点は投影点
											array[1] = projectPoint;
											linkageFacilyEnity.Move(moveArgLinkedEntity);

											//相手の渡り線の付け根を移動させる
											Point movedOpponentEntityPos = opponentWireLinkSidePointArray[0];
											// The other wire is then adjusted in turn, with its
											// own link-side first point as its old link point.
											otherWire.AdjustPointBySymbolReplaced(opponentStart, movedOpponentEntityPos);
										}
									}
								}
							}
						}
						else
						{
							array[0] = newPoint;	// 移動渡り線
						}
					}
				}

				// 記号付加情報位置背景表示のための点の配置
				if (!start)
					array.Reverse();

				// Every point gets the old link point's Z, so the rebuilt wire lies at the height
				// of the original link.
				double z = oldLinkPoint.Z;
				for (int i = 0; i < array.Count; i++)
				{
					Point place = array[i];
					array[i] = new Point(place.X, place.Y, z);
				}

				// Points is assigned first; ArrangePoints and ReNewArticleMarkPoints then use the
				// article-mark backup taken before any change.
				this.Points = array;

				this.ArrangePoints(backupArticleMarkPoints);

				this.ReNewArticleMarkPoints(backupArticleMarkPoints);
			}
		}

		/// <summary>
		/// 自動配線による隠線情報を更新します
		/// </summary>
		public void UpdateHiddenLineMarks()
		{
			// Backup is taken once before the loop; each diff item that still exists is removed
			// when the check for its own viewport says so.
			List<short> diffIDs = this.GetAutoHiddenLineDiffIDs();

			this.Backup();

			foreach (short diffID in diffIDs)
			{
				AutoHiddenLineDiffItem item = this.GetAutoHiddenLineDiffItem(diffID);
				if (item != null)
				{
					var targetDrawingSurface = FindViewport(item.ViewportID);

					if (this.CheckRemoveAutoHiddenLineDiffItem(targetDrawingSurface, diffID) == true)
					{
						this.RemoveAutoHiddenLineDiffItem(diffID);
					}
				}
			}
		}

		/// <summary>
		/// Drops the start and end linkage items whose target ID is not in entities; with null
		/// entities both linked ends are dropped.
		/// </summary>
		public void UpdateDeleteLinkageItem(DbEntities entities)
		{
			LinkageItem spoint = this.GetLinkageItem(this.GetLinkageName(true));
			if (spoint != null)
			{
				if (entities == null || entities.Contains(spoint.ID) == false)
				{
					this.DeleteLinkageItem(this.GetLinkageName(true));
				}
			}
			LinkageItem epoint = this.GetLinkageItem(this.GetLinkageName(false));
			if (epoint != null)
			{
				if (entities == null || entities.Contains(epoint.ID) == false)
				{
					this.DeleteLinkageItem(this.GetLinkageName(false));
				}
			}
		}

		/// <summary>
		/// Same test as UpdateDeleteLinkageItem without deleting anything: true when either linked
		/// end would be dropped.
		/// </summary>
		public bool IsUpdateDisplayPoints(DbEntities entities)
		{
			bool update = false;

			LinkageItem spoint = this.GetLinkageItem(this.GetLinkageName(true));
			if (spoint != null)
			{
				if (entities == null || entities.Contains(spoint.ID) == false)
				{
					update = true;
				}
			}
			LinkageItem epoint = this.GetLinkageItem(this.GetLinkageName(false));
			if (epoint != null)
			{
				if (entities == null || entities.Contains(epoint.ID) == false)
				{
					update = true;
				}
			}

			GC.KeepAlive(this);
			return update;
		}

		/// <summary>
		/// 引数の電気記号線と引かれてる座標位置を含め属性を比較判定する
		/// </summary>
		/// <param name="electricWire"></param>
		/// <returns></returns>
		public bool IsConnectedAttributeByCompositeDrawing(ElectricWire electricWire)
		{
			// Attributes are compared in a fixed order and the first mismatch returns false; true
			// only when every one, including custom properties, matches.
			if (this.LayerID != electricWire.LayerID) { GC.KeepAlive(this); return false; }
			if (this.ArticleMarkInfoID != electricWire.ArticleMarkInfoID) { GC.KeepAlive(this); return false; }
			if (!this.ArticleMarkDetail.Equals(electricWire.ArticleMarkDetail)) { GC.KeepAlive(this); return false; }
			if (this.BaseFloorName != electricWire.BaseFloorName) { GC.KeepAlive(this); return false; }
			if (this.IsCurve != electricWire.IsCurve) { GC.KeepAlive(this); return false; }
			if (this.bendRadius != electricWire.bendRadius) { return false; }
			if (this.ArticleMarkBackground != electricWire.ArticleMarkBackground) { GC.KeepAlive(this); return false; }
			if (this.ArticleMarkSubscriptBackground != electricWire.ArticleMarkSubscriptBackground) { GC.KeepAlive(this); return false; }
			if (this.subscriptAngleMode != electricWire.subscriptAngleMode) { return false; }
			if (this.ConstructDivisionID != electricWire.ConstructDivisionID) { GC.KeepAlive(this); return false; }
			if (this.CircuitType != electricWire.CircuitType) { GC.KeepAlive(this); return false; }
			if (this.CircuitNumberName != electricWire.CircuitNumberName) { GC.KeepAlive(this); return false; }
			if (this.CircuitNumberSubScript != electricWire.CircuitNumberSubScript) { GC.KeepAlive(this); return false; }
			if (this.CircuitNumberSubScript2 != electricWire.CircuitNumberSubScript2) { GC.KeepAlive(this); return false; }
			if (this.CircuitNumberSubScript3 != electricWire.CircuitNumberSubScript3) { GC.KeepAlive(this); return false; }
			if (this.BoardName != electricWire.BoardName) { GC.KeepAlive(this); return false; }

			if (this.PenColor != electricWire.PenColor) { GC.KeepAlive(this); return false; }
			if (this.PenWidth != electricWire.PenWidth) { GC.KeepAlive(this); return false; }
			if (this.CGColor != electricWire.CGColor) { GC.KeepAlive(this); return false; }

			// Only custom property settings that apply to this entity type are compared; a null
			// settings list skips this step.
			if (this.CustomPropertySettings != null)
			{
				foreach (CustomPropertySetting setting in this.CustomPropertySettings)
				{
					if (!setting.ContainsEntityType(this.EntityType))
					{
						continue;
					}

					if (this.get_CustomProperty(setting.CategoryKey, setting.PropertyName) != electricWire.get_CustomProperty(setting.CategoryKey, setting.PropertyName))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		#endregion → 振る舞い

		#endregion IEntityの実装

		#region インターフェイスの実装

		#region ▲IModifyPoint の実装

		#region ▲DeletePoint

		/// <summary>
		/// 指定した表示点を削除します。
		/// </summary>
		/// <param name="arg">表示点削除をするのに必要なデータ</param>
		/// <returns>削除ができた時は削除した番号を返し、
		/// 削除しなかった時は -1 を返します。</returns>
		public int DeletePoint(DeletePointArg arg)
		{
			// Index comes from the name: PassPoint(n) gives n, StartPoint 0, EndPoint the last
			// index; any other name leaves index 0 and keeps the linkage.
			int index = 0;

			string parameterName = StringConvert.GetParameterName(arg.Name);
			if (parameterName == "PassPoint")
			{
				index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
			}
			else if (parameterName == "StartPoint")
			{
				index = 0;
				// The linkage item is deleted before the checks below, so it is gone even when -1
				// is returned.
				this.DeleteLinkageItem(this.GetLinkageName(true));
			}
			else if (parameterName == "EndPoint")
			{
				index = this.pointArray.Count - 1;
				this.DeleteLinkageItem(this.GetLinkageName(false));
			}

			// 指定したインデックスが現在の点数の数を超えている場合
			if (index >= this.pointArray.Count)
			{
				GC.KeepAlive(this);
				return -1;
			}

			// 照合する点の数が 2 つ以下の場合
			if (this.pointArray.Count <= 2)
			{
				GC.KeepAlive(this);
				return -1;
			}

			// 表示点を削除する
			this.DeletePoint(index);

			return index;
		}

		/// <summary>
		/// 指定したインデックスの表示点を削除します。
		/// </summary>
		/// <remarks>
		/// X101 で X103 の部分を削除しようとしたら、
		/// X103 と X105 がつながれていることを保持したまま、
		/// X101 で切られているのを修正します。
		/// </remarks>
		/// <param name="prmIndex">指定したインデックス</param>
		public void DeletePoint(int prmIndex)
		{
			LinkageItem startLinkageItem = null;
			LinkageItem endLinkageItem = null;
			startLinkageItem = null;
			endLinkageItem = null;

			// Out-of-range indexes change nothing.
			if (prmIndex >= 0 && prmIndex < this.Points.Count)
			{
				base.Backup();

				int lastIndex = pointArray.Count - 1;

				// 削除する点のインデックスが 
				// 2 番目、または末尾から２番目 の場合
				if (pointArray.Count >= 2)
				{
					// Rewrites happen before the removal while the old points still exist. In a
					// three-point wire, removing index 0 rewrites the end link, index 2 the start
					// link, and index 1 both.
					if (prmIndex == 1
						|| (prmIndex == lastIndex && pointArray.Count == 3))
					{
						startLinkageItem = null;

						DbEntity startLinkageEntity = this.GetLinkageEntity(true, ref startLinkageItem);
						if (startLinkageEntity != null && startLinkageItem != null)
						{
							//渡り線の座標を回路記号の移動に合わせて移動する
							this.RewriteLinkedElectricWireEntity(startLinkageEntity, startLinkageItem.Parameter1);
						}
					}

					if (prmIndex == lastIndex - 1
						|| (prmIndex == 0 && pointArray.Count == 3))
					{
						endLinkageItem = null;

						DbEntity endLinkageEntity = this.GetLinkageEntity(false, ref endLinkageItem);
						if (endLinkageEntity != null && endLinkageItem != null)
						{
							RewriteLinkedElectricWireEntity(endLinkageEntity, endLinkageItem.Parameter1);
						}
					}
				}

				// Hidden-line marks and link revision both use the removed index, so they must
				// follow RemoveAt.
				this.pointArray.RemoveAt(prmIndex);

				// 自動配線による隠線情報を更新します
				this.UpdateHiddenLineMarksByDeletePoint(prmIndex);

				// 点が削除された時の電線の調整
				this.ReviseLinkFromDeletePoint(prmIndex);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		#endregion ▲DeletePoint

		#region ▲GetBendRadius

		/// <summary>
		/// 曲率半径を取得します。
		/// </summary>
		/// <returns>表示点に適用する曲線の曲率(CAD上での曲率半径)
		/// </returns>
		public double GetBendRadius(IDrawingSurface drawingSurface, int index)
		{

			if (drawingSurface != null)
			{
				// The stored radius is divided by the surface scale; e.g. bendRadius 10 at
				// TransformScale 2 gives 5, and with no surface the raw value is returned.
				double radius = this.bendRadius / drawingSurface.TransformScale;
				GC.KeepAlive(this);
				return radius;
			}
			GC.KeepAlive(this);
			return this.bendRadius;
		}

		#endregion ▲GetBendRadius

		#region ▲AddPoint

		/// <summary>
		/// 図面データを修正する
		/// </summary>
		/// <param name="arg">修正するためのデータ</param>
		/// <returns>点を追加できたときは追加した点のインデックスを返し、
		/// 追加できなかったときは -1 を返します。</returns>
		/// <remarks>
		/// 配線図表示点以外は 2 点以上の編集、および移動が出来る。
		/// </remarks>
		public int AddPoint(AddPointArg arg)
		{
			// Index and ratio come from the name: PassPoint(n) or PassCenterPoint(n) inserts at
			// n+1 at mid-segment (0.5), StartPoint at 0 with ratio 0, EndPoint at Count with ratio
			// 1; other names keep index 0 and ratio NaN.
			int index = 0;

			LinkageItem newLinkageItem = null;
			var parameterName = StringConvert.GetParameterName(arg.Name);
			double ratio = Double.NaN;

			if (parameterName == "PassPoint" ||
				parameterName == "PassCenterPoint")
			{
				// PointXの値を取得してまた代入
				index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0) + 1;
				ratio = 0.5;
			}
			else if (parameterName == "StartPoint")
			{
				index = 0;
				ratio = 0.0;
			}
			else if (parameterName == "EndPoint")
			{
				index = pointArray.Count;
				ratio = 1.0;
			}

			// 配線図表示の場合、すでに連結点なら配線図表示の表示点は新たに追加はできない
			if (index > this.pointArray.Count)
			{
				GC.KeepAlive(this);
				return -1;
			}

			Point point = this.GetPlanePoint(arg.Point);

			// 指定した場所に点を付け加えるだけで
			// 何も図面が変わらない状態になる場合、追加しない
			if (index < this.pointArray.Count)
			{
				Point existPoint = this.Points[index];
				if (existPoint.IsNear(point) == true)
				{
					GC.KeepAlive(this);
					return -1;
				}
			}

			if (index > 0)
			{
				Point existPoint = this.Points[index - 1];
				if (existPoint.IsNear(point) == true)
				{
					GC.KeepAlive(this);
					return -1;
				}
			}

			base.Backup();

			newLinkageItem = null;

			// 追加する表示点のインデックスが 0 番目、
			// または最後の場合
			if (index == 0)
			{
				this.DeleteLinkageItem(this.GetLinkageName(true));

				if (pointArray.Count == 2)
				{
					DbEntity epointEntity = this.GetLinkageEntity(false, ref newLinkageItem);
					if (epointEntity != null && newLinkageItem != null)
					{
						// 渡り線の座標を回路記号の移動に合わせて移動
						this.RewriteLinkedElectricWireEntity(epointEntity, newLinkageItem.Parameter1);
					}
				}
			}
			else if (index == pointArray.Count)
			{
				this.DeleteLinkageItem(this.GetLinkageName(false));

				if (pointArray.Count == 2)
				{
					DbEntity spointEntity = this.GetLinkageEntity(true, ref newLinkageItem);
					if (spointEntity != null && newLinkageItem != null)
					{
						// 渡り線の座標を回路記号の移動に合わせて移動
						RewriteLinkedElectricWireEntity(spointEntity, newLinkageItem.Parameter1);
					}
				}
			}

			// Inserting at index 1 or at Count-1 splits the first or last segment, so the wire
			// linked at that end is rewritten before the insert.
			if (index == 1 && pointArray.Count > 1)
			{
				DbEntity spointEntity = this.GetLinkageEntity(true, ref newLinkageItem);
				if (spointEntity != null && newLinkageItem != null)
				{
					// 渡り線の座標を回路記号の移動に合わせて移動
					this.RewriteLinkedElectricWireEntity(spointEntity, newLinkageItem.Parameter1);
				}
			}

			// 追加する表示点のインデックスが 最後から 2 番目の場合
			if (index == pointArray.Count - 1 && pointArray.Count > 1)
			{
				DbEntity epointEntity = this.GetLinkageEntity(false, ref newLinkageItem);
				if (epointEntity != null && newLinkageItem != null)
				{
					// 渡り線の座標を回路記号の移動に合わせて移動
					this.RewriteLinkedElectricWireEntity(epointEntity, newLinkageItem.Parameter1);
				}
			}

			this.pointArray.Insert(index, point);

			// 自動配線による隠線情報を更新します
			this.UpdateHiddenLineMarksByAddPoint(index - 1, ratio);

			//点を増やした時の電線の調整
			this.ReviseLinkFromAddPoint(index);

			return index;
		}

		#endregion ▲AddPoint

		#endregion ▲IModifyPoint の実装

		#region ▲IBaseFloorName の実装

		/// <summary>
		/// 回路記号の下階参照における滑落高さを再計算する
		/// </summary>
		public void UpdateHeightOfElectricWireHeightSymbol()
		{
			ElectricWireHeightSymbol symbol;

			// Every linked height symbol gets this wire's start Z on the port it is linked by;
			// both ports use StartPoint.Z.
			for (int i = 0; i < this.CountLinkageItem(); ++i)
			{
				LinkageItem item = this.GetLinkageItem(i);
				symbol = this.FindEntity(item.ID) as ElectricWireHeightSymbol;

				if (symbol != null)
				{
					if (item.Parameter1 == "StartPoint(DesignSymbolConnectingPortElectric)")
					{
						Point point = symbol.StartPoint;
						point.Z = this.StartPoint.Z;
						symbol.StartPoint = point;
					}
					else if (item.Parameter1 == "EndPoint(DesignSymbolConnectingPortElectric)")
					{
						Point point = symbol.EndPoint;
						point.Z = this.StartPoint.Z;
						symbol.EndPoint = point;
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回路記号の下階参照のオブジェクトに再計算指示を伝える
		/// </summary>
		public void NotifyLinkageElectricWireHeightSymbol()
		{
			LinkageItem linkageItem;

			// Passes each linked height symbol its linkage name and both parameters through
			// NotifyLinkage.
			for (int i = 0; i < this.CountLinkageItem(); ++i)
			{
				linkageItem = this.GetLinkageItem(i);

				ElectricWireHeightSymbol symbol = this.FindEntity(linkageItem.ID) as ElectricWireHeightSymbol;
				if (symbol != null)
				{
					this.NotifyLinkage(linkageItem.Name, symbol, linkageItem.Parameter1, linkageItem.Parameter2);
				}
			}
		}

		/// <summary>
		/// 下階参照の指定高に変更を加えられた回路記号に
		/// マーキング(文字列)を変えたデータで上書きさせる
		/// </summary>
		public void DummyEditOfElectricWireHeightSymbol()
		{
			ElectricWireHeightSymbol symbol;

			// Every linked height symbol gets DummyEdit; other linked entities are skipped.
			for (int i = 0; i < this.CountLinkageItem(); ++i)
			{
				LinkageItem item = this.GetLinkageItem(i);
				symbol = this.FindEntity(item.ID) as ElectricWireHeightSymbol;

				if (symbol != null)
				{
					symbol.DummyEdit();
				}
			}

			GC.KeepAlive(this);
		}

		#endregion ▲IBaseFloorName の実装

		#region ▲IRouteInfomation の実装

		/// <summary>
		/// 自動配線による隠線を示すための、隠線算出に必要な情報を生成する
		/// </summary>
		/// <returns>隠線算出に必要な情報</returns>
		public AutoWiringHiddenLineRangeInfo CreateAutoWiringHiddenLineRangeInfo()
		{
			AutoWiringHiddenLineRangeInfo info = new AutoWiringHiddenLineRangeInfo();
			info.Entity = this;

			PointArray pointArray = this.Points;

			// 表示メモリ枠図か
			Viewport viewport = this.CurrentViewport;

			// With a current viewport, the bounds use the link points including the start and end
			// gaps instead of the raw points.
			if (viewport != null)
			{
				// 終点の空き点(線が引かれている隙間部分)を取得
				Point endGap = GetEndGapVector(viewport);

				// 始点の空き点(線が引かれている隙間部分)を取得
				Point startGap = GetStartGapVector(viewport);

				// 空き点を含めた表示点配列を取得
				pointArray = GetLinkPoints(viewport, startGap, endGap);
			}

			// pointArray[0] seeds min and max, so at least one point is needed; after seeding no
			// value can be both above max and below min, so else-if is enough.
			Point point = pointArray[0];
			double minX = point.X;
			double maxX = minX;
			double minY = point.Y;
			double maxY = minY;

			// 形状配列中の形状の数だけ繰り返します。
			for (int index = 1; index < pointArray.Count; ++index)
			{
				point = pointArray[index];
				double x = point.X;
				double y = point.Y;

				if (x > maxX)
				{
					maxX = x;
				}
				else if (x < minX)
				{
					minX = x;
				}

				if (y > maxY)
				{
					maxY = y;
				}
				else if (y < minY)
				{
					minY = y;
				}
			}

			Point center = new Point();
			center.X = (minX + maxX) * 0.5;
			double centerY = (minY + maxY) * 0.5;
			center.Y = centerY;

			// Centre and half extents reproduce the min/max box, widened by EpsilonHiddenLineAuto
			// on each side; e.g. points (0,0),(10,4) with epsilon 1 give min (-1,-1) and max
			// (11,5).
			double width = (maxX - minX) * 0.5;
			double height = (maxY - minY) * 0.5;

			// 算出した隠線のデータを設定
			info.Entity = this;
			double centerX = center.X;
			info.Minimum.X = centerX - width - EpsilonHiddenLineAuto;
			info.Minimum.Y = centerY - height - EpsilonHiddenLineAuto;
			info.Maximum.X = centerX + width + EpsilonHiddenLineAuto;
			info.Maximum.Y = centerY + height + EpsilonHiddenLineAuto;

			// 隠線のデータを返します
			return info;
		}

		/// <summary>
		/// 「記号渡り線の隠線」を有効にします。
		/// </summary>
		/// <remarks>
		/// 真ん中の渡り線記号(引き込み線,逆様)のはみ出し部分のために隠線引く。
		/// </remarks>
		public bool EnableSymbolHiddenLineTarget(FacilityEntity entity)
		{
			// Without a current viewport no marks are created and false is returned.
			Viewport viewport = this.CurrentViewport;
			if (viewport == null)
			{
				return false;
			}

			//渡り線に記号が接続されていると判定し点での記号参照□を取得
			//回路記号に引かれてる渡り線の点でのシンボルの外枠＝記号参照□を取得
			Rectangle symbolHiddenLineRectangle;
			short penWidth;

			{
				// penWidth is fixed to -16384 and passed by ref to Create; the rectangle is the
				// symbol's hidden-line rectangle in this viewport.
				penWidth = -16384;

				//点での記号参照□を取得
				symbolHiddenLineRectangle = entity.GetSymbolHiddenLineRectangle(viewport, false);
			}

			//隠れ線記号を作成
			bool bResult = HiddenLineMarkViewItem.Create(viewport, ref penWidth, this, symbolHiddenLineRectangle, ElectricWireMark.Type.Solid).Count > 0;
			GC.KeepAlive(this);
			return bResult;
		}

		#endregion ▲IRouteInfomation の実装

		#endregion インターフェイスの実装
	}
}
