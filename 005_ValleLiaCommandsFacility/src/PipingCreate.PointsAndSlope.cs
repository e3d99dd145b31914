/*
 * Helpers for the piping-creation command that reshape the vertex list of a new pipe before it is
 * built. They shift heights where the pipe meets parts cells or rack SP branches, apply the slope
 * and bend values from the angle setting panel, and pull start and end points onto route center
 * lines or into cells. They also pick a same-size neighbouring route to carry a size text, and
 * decide whether duct parts must be re-created. Point lists are changed in place by reading an
 * element, editing it and writing it back by index. Shared command fields such as settingPanel,
 * angleSettingPanel, pipeKind, basePoint and connectID are read, not changed.
 */
using System;
using System.Collections.Generic;

using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Commands.Parts;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;

using ValleLia.Entities.Architecture;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility
{
    /**************************************************************
	 * 配管を作成
	 *************************************************************/
	public partial class PipingCreate : FacilityCommand
	{

        /// <summary>
        /// Corrects the heights of the pipe ends where they meet parts cells: entity and no belong
        /// to points[0], and lastEntity and lastNo to points[1] and the final point. With
        /// gradientPriority every point is shifted by one gap, so the slope is kept. Without it,
        /// the tilt is recomputed between the chained item centers and only the end points are
        /// moved. An auto-mode last cell that is not yet in a container then gets its depth set.
        /// </summary>
        private void AdjusPointsforPartsCell(ValleLia.Math.PointArray points,
			ValleLia.Entities.Facility.FacilityEntity entity, short no,
			ValleLia.Entities.Facility.FacilityEntity lastEntity, short lastNo,
			bool gradientPriority,
			ValleLia.Entities.Facility.CreateContainerArg arg)
		{
			#region Doc
			#endregion Doc

			if (points.Count > 1)
			{
				Point newPoint, adjustPoint;
				// Rise over horizontal run of the first segment; for example, (0,0,0) to
				// (1000,0,10) gives 0.01.
				double tilt = (points[1].Z - points[0].Z) / points[1].DistanceXY(points[0]);

				var cell = entity as ValleLia.Entities.Facility.Cell;
				var lastCell = lastEntity as ValleLia.Entities.Facility.Cell;

				// A level first segment needs no gap correction, so only the depth update below
				// can run.
				if (Calc.IsNearZero(tilt) == false)
				{
					if (cell != null && cell.IsPartsCell())
					{
						if (lastCell != null && lastCell.IsPartsCell())
						{
							if (gradientPriority == true)
							{
								// The same gap is added to every Z, so the gradient between points
								// stays unchanged and only the height of the whole run moves.
								double gap = cell.GetChainedItemTiltGap(no, tilt);
								if (Calc.IsNearZero(gap) == false)
								{
									for (int i = 0; i < points.Count; i++)
									{
										newPoint = points[i];
										newPoint.Z += gap;
										points[i] = newPoint;
									}
								}
							}
							else
							{
								// The tilt is taken between the two chained item centers, then the
								// start is raised by its cell's gap and the end is lowered by the
								// last cell's gap for that tilt.
								Point currentPoint = new Point();
								Point lastPoint = new Point();
								Point cPoint = points[0];
								currentPoint = cell.GetChainedItemCenterPoint(no, cPoint);
								Point lPoint = points[1];
								lastPoint = lastCell.GetChainedItemCenterPoint(lastNo, lPoint);
								double height = lastPoint.Z - currentPoint.Z;
								tilt = height / lastPoint.DistanceXY(currentPoint);
								adjustPoint = points[0];
								adjustPoint.Z = cell.GetChainedItemTiltGap(no, tilt) + adjustPoint.Z;
								points[0] = adjustPoint;
								adjustPoint = points[1];
								adjustPoint.Z -= lastCell.GetChainedItemTiltGap(lastNo, tilt);
								points[1] = adjustPoint;
							}
						}
						else
						{
							// Only the start entity is a parts cell here, so the far end stays as
							// drawn.
							if (gradientPriority == true)
							{
								double gap = cell.GetChainedItemTiltGap(no, tilt);
								if (Calc.IsNearZero(gap) == false)
								{
									for (int i = 0; i < points.Count; i++)
									{
										newPoint = points[i];
										newPoint.Z += gap;
										points[i] = newPoint;
									}
								}
							}
							else
							{
								Point currentPoint = new Point();
								Point lastPoint = new Point();
								Point cPoint = points[0];
								currentPoint = cell.GetChainedItemCenterPoint(no, cPoint);
								Point lPoint = points[1];
								// With no cell at the far end, the raw points[1] serves as the
								// other end of the tilt.
								double height = lPoint.Z - currentPoint.Z;
								tilt = height / lPoint.DistanceXY(currentPoint);
								adjustPoint = points[0];
								adjustPoint.Z = cell.GetChainedItemTiltGap(no, tilt) + adjustPoint.Z;
								points[0] = adjustPoint;
							}
						}
					}
					else if ((lastCell != null && lastCell.IsPartsCell()) && gradientPriority == false)
					{
						Point currentPoint = new Point();
						Point lastPoint = new Point();
						currentPoint = points[0];
						Point lPoint = points[1];
						lastPoint = lastCell.GetChainedItemCenterPoint(lastNo, lPoint);
						double height = lastPoint.Z - currentPoint.Z;
						tilt = height / lastPoint.DistanceXY(currentPoint);
						adjustPoint = points[1];
						adjustPoint.Z -= lastCell.GetChainedItemTiltGap(lastNo, tilt);
						points[1] = adjustPoint;
					}
				}

				// The depth comes from the last point plus the vertical offset for the pipe size
				// and alignment, plus the tilt gap. That tilt may be the value recomputed in the
				// branches above.
				if (lastCell != null && lastCell.IsPartsCell() &&
					lastCell.CellAutoMode == true &&
					lastCell.ContainerID == 0)
				{
					Point sPoint = points[points.Count - 2];
					Point offsetV = ValleLia.Entities.Facility.Container.GetOffsetVectorV(
						points[points.Count - 1], sPoint, arg.Size, arg.AlignmentV);

					// A near-zero offset is reset to empty, so tiny numeric residue does not shift
					// the cell depth.
					if (offsetV.IsNear() == true)
					{
						offsetV = Point.Empty;
					}
					double zOffset = offsetV.Z;
					offsetV.Z = lastCell.GetChainedItemTiltGap(lastNo, tilt) + zOffset;

					Point ePoint = points[points.Count - 1];
					lastCell.CellDepthByChainedItem(lastNo, ePoint.Z + offsetV.Z);
				}
			}
		}


		/// <summary>
		/// For a rack SP branch shape that starts at chain 0 of an el-rack route, lifts every point
		/// by the first chained item's side-to-side width when the offset start lies on that item's
		/// plane. Every other case returns with the points unchanged.
		/// </summary>
		private void SetGirderHeightUpSpBranchPoint(
			ValleLia.Entities.Facility.CreateContainerArg arg,
			ValleLia.Math.PointArray points,
			ValleLia.Entities.Facility.FacilityEntity entity, short no,
			ValleLia.Entities.Facility.FacilityEntity lastEntity, short lastNo)
		{
			#region Doc
			#endregion Doc

			// The top shape path is checked first; an empty one falls back to ShapePath.
			string shapePath = arg.TopShapePath;
			if (string.IsNullOrEmpty(shapePath) == true)
			{
				shapePath = arg.ShapePath;
			}


			bool isSp = false;
			if (IsRackSpBranch(shapePath, ref isSp) == true)
			{
				if (isSp == true)
				{
					if (entity != null)
					{
						if (entity.IsElRack() == true && entity.IsRoute() == true)
						{
							if (no == 0)
							{
								ChainedItem chItem1st = entity.get_ChainedItem(1);
								ChainedItem chItem2nd = entity.get_ChainedItem(2);
								if (chItem1st != null && chItem2nd != null)
								{
									// ﾗｯｶﾙｰﾄ
									if (Point.ZVector.IsVertical(chItem1st.Vector) == false)
									{
										return;
									}

									// 前杆有（前杆とキャットウォーク）
									if (lastEntity != null)
									{
										if (lastEntity.IsElRack() == true && lastEntity.IsRoute() == true)
										{
											if (lastNo == 0)
											{
												Point point0 = points[0];
												Point project1st = chItem1st.Project(point0);
												if (project1st.IsNear(chItem1st.Point) == true)
												{
													return;
												}

												Point point1 = points[0];
												Point project2nd = chItem2nd.Project(point1);
												if (project2nd.IsNear(chItem2nd.Point) == true)
												{
													return;
												}
											}
										}
									}

									// The start is offset by the size- and alignment-based
									// vertical vector, then projected onto the plane through the
									// item's point with LUVector as normal. A projection equal to
									// the offset point means the start lies on that plane.
									Point vector = points[1];
									Point vector1st = ValleLia.Entities.Facility.Container.GetOffsetVectorV(points[0],
										vector, arg.Size, arg.AlignmentV);

									Point offsetPoint = points[0] + vector1st;
									Point newPoint = points[0] + vector1st;
									Point unitVertical = chItem1st.LUVector;
									Point projectToPoint1st = ValleLia.Math.Plane.Project(chItem1st.Point, unitVertical, newPoint);
									if (projectToPoint1st.IsNear(offsetPoint) == true)
									{
										Point sidePoint1st = chItem1st.GetSidePoint(chItem1st.LUVector);
										Point sidePoint2nd = chItem1st.GetSidePoint(-chItem1st.LUVector);
										Point moveV = sidePoint1st - sidePoint2nd;
										// The move is flipped when needed so that it always points
										// up or is level, never down.
										if (moveV.Z < 0)
										{
											moveV = -moveV;
										}
										for (int i = 0; i < points.Count; i++)
										{
											Point newPoint1 = points[i] + moveV;
											points[i] = newPoint1;
										}
									}
								}
							}
						}
					}
				}
			}
		}



		/// <summary>
		/// Returns true only when the size type of the connected chained item and the chosen parts
		/// subset disagree. That is a rectangular duct size with a non-rectangular subset, or a
		/// pipe or round duct size with a rectangular subset. Other size types and any failed
		/// lookup give false.
		/// </summary>
		private bool IsDuctPartsToRecreated(uint connectID, short connectNo, Point vector, uint partsSubSetID)
		{
			#region Doc
			/// <summary>ダクト配管再作成要否確認</summary>
			/// <param name="connectID">接続経路ID</param>
			/// <param name="connectNo">チェーン番号</param>
			/// <param name="vector">終点</param>
			/// <param name="partsSubSetID">パーツ詳細分類マスタ</param>
			/// <returns>ダクト配管再作成要否</returns>
			#endregion Doc

			bool isRecreated = false;


			// 接続経路エンティティ取得
			ValleLia.Entities.Facility.FacilityEntity connectEntity = FindEntity(connectID) as ValleLia.Entities.Facility.FacilityEntity;
			if (connectEntity == null)
				return false;

			// ﾙｰﾄﾏﾃﾘｱﾙ変更要否
			if (ValleLia.Entities.Facility.Container.IsChainedItemChangeDuctPartsByRouteMaterial(connectEntity) == false)
				return false;


			// チェーンアイテム取得
			ChainedItem chainedItem = connectEntity.get_ChainedItem(connectNo);
			if (chainedItem == null)
				return false;


			// サイズ指定なしは要否を確認しない
			if (chainedItem.Size == null)
				return false;


			// パーツ詳細分類マスタ取得
			ValleLia.Entities.Facility.PartsSubSet partsSubSet = FindEntity(partsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
			if (partsSubSet == null)
				return false;


			// 角ダクトの場合
			if (chainedItem.Size.IsRectDuctType() == true)
			{
				// 角ダクトを選択しなければダメ
				if (partsSubSet.IsRectDuct() == false)
					isRecreated = true;
			}
			else if (chainedItem.Size.IsPipeType() == true ||
				chainedItem.Size.IsCircleDuctType() == true)
			{
				// 角ダクトを選択してはダメ
				if (partsSubSet.IsRectDuct() == true)
					isRecreated = true;
			}

			return isRecreated;
		}


		/// <summary>指定勾配で中心線位置の勾配変更開始点・変更終了点を算出する。</summary>
		/// <param name="points">配管対象エンティティの頂点座標</param>
		/// <param name="entity">ﾙｰﾄ頂点</param>
		private void SetSlopeToPoint(ValleLia.Math.PointArray points, ValleLia.Entities.Facility.FacilityEntity entity)
		{
			#region Doc
			#endregion Doc

			// tilt and slope stay zero when no setting panel is present, so both slope passes
			// below are skipped.
			int Index, i;
			double slope = 0, dbl, tilt = 0;
			ValleLia.Math.Point pointTemp = new ValleLia.Math.Point(), newPoint, basePointEx;
			ValleLia.Math.Point setPoint0 = new Point();

			if (settingPanel != null)
			{
				tilt = angleSettingPanel.Bend;
				slope = angleSettingPanel.Slope;
			}


			// 配管配置ライン補正設定ボタンで設定された勾配をセットする。（傾斜配管用）
			if (pipeKind == 0)
			{
				if (points.Count > 1)
				{
					if (entity != null)
					{
						if (entity.IsRoute() == true)
						{
							// ﾌﾘｰ配管設定値の勾配
							Point setV1 = points[points.Count - 2];
							Point setV2 = points[points.Count - 1] - setV1;
							if (((ValleLia.Entities.PartsEntity)entity).Vector.IsParallelXY(setV2) == true &&
								Calc.IsNearZero(((ValleLia.Entities.PartsEntity)entity).Vector.Z) == false)
							{
								dbl = ((ValleLia.Entities.PartsEntity)entity).Vector.LengthXY() / ((ValleLia.Entities.PartsEntity)entity).Vector.Z;
								if (Calc.IsNearZero(dbl) == false)
								{
									var wkDbl = System.Math.Abs(Calc.Round(dbl, 2));
									if (("1/" + (wkDbl).ToString()) == angleSettingPanel.SlopeText)
									{
										var dbl1 = System.Math.Abs(dbl);
										slope = StringConvert.Calculate("1/" + (dbl1).ToString());
										if (angleSettingPanel.SlopeReverse == false)
										{
											// The slope is made negative unless SlopeReverse is
											// set.
											slope = slope * -1;
										}
									}

								}
							}
						}
					}
				}
			}


			// 念のためnullチェック
			if (points == null)
				return;

			basePointEx = this.basePoint;

			// 勾配が入力されていたら、途中に配管角度だけ変更された制御点を作成する。
			if (Calc.IsNearZero(slope) == false && angleSettingPanel.IsFreeBend() == false)
			{
				if (points.Count > 1)
				{
					setPoint0 = points[0];
					// GetOnCenterLinePoint moves points[0] and basePointEx by the same vector, so
					// the base keeps its offset from the start.
					GetOnCenterLinePoint(ref basePointEx, ref setPoint0, points[1], this.connectID);
					points[0] = setPoint0;
				}



				// For each segment whose ends are level, the end Z changes by segment length times
				// slope; for example, (0,0,0) to (1000,0,0) with slope -0.01 puts the end at Z
				// -10. The following run reuses the segment length measured after the end has
				// moved.
				if (points.Count - 1 > 0)
				{
					Index = 1;
					do
					{
						if (Calc.IsNearZero(points[Index - 1].Z - points[Index].Z))
						{
							pointTemp = points[Index];
							pointTemp.Z = (points[Index - 1] - points[Index]).Length() * slope + pointTemp.Z;
							points[Index] = pointTemp;

							i = (Index + 1);
							if (Index + 1 < points.Count)
							{
								do
								{
									pointTemp = points[i];
									// Following points that were level with the segment start are
									// raised by length times slope on top of their existing Z.
									// The run stops at the first point that is not level.
									pointTemp.Z = (points[Index - 1] - points[Index]).Length() * slope + pointTemp.Z;
									if (Calc.IsNearZero(points[Index - 1].Z - points[i].Z))
									{
										points[i] = pointTemp;
										i += 1;
									}
									else
									{
										i = points.Count;
									}
								} while (i < points.Count);
							}
						}
						Index += 1;
					} while (Index - 1 < points.Count - 1);
				}
			}

			// For a two-point pipe with a bend angle, the pipe is rebuilt from the base point to
			// where the line from the base through the slope point meets a vertical line through
			// points[1]. This happens only if that slope point lies off the current line.
			if (points.Count == 2)
			{
				if (Calc.IsNearZero(tilt) == false)
				{
					Point gPoint = new Point();
					if (GetSlopePoint(basePointEx, points[0], points[1], tilt, ref gPoint) == true)
					{
						if (Line.IsOnLine(points[0], points[1], gPoint) == false)
						{
							Line line = new Line();
							Point bPoint = points[1] + Point.ZVector;
							if (Line.GetCrossPoint(basePointEx, gPoint, points[1], bPoint, ref line) == true)
							{

								// Only a zero-length result line counts as a real crossing; its S
								// point becomes the new end.
								if (Calc.IsNearZero(line.Length()) == true)
								{
									points[0] = basePointEx;
									points[1] = line.S;
								}
							}
						}
					}
				}
			}

		}


		/// <summary>指定した勾配で中心線から外れた位置で勾配変更する交点を算出する。</summary>
		/// <param name="basePoint">基準点</param>
		/// <param name="sPoint">始点</param>
		/// <param name="ePoint">終点</param>
		/// <param name="slope">傾斜</param>
		/// <param name="outPoint">基準点から指定勾配の距離にある始終線上の座標</param>
		/// <returns>算出可否</returns>
		private bool GetSlopePoint(ValleLia.Math.Point basePoint, ValleLia.Math.Point sPoint, ValleLia.Math.Point ePoint, double slope, ref ValleLia.Math.Point outPoint)
		{
			#region Doc
			#endregion Doc

			// Accepts any non-zero slope up to 80, negatives included. It steps from sPoint along
			// the horizontal direction of sPoint to ePoint by |basePoint - sPoint| times slope,
			// then intersects the line from basePoint through that step with the line from sPoint
			// to ePoint. For example, a length of 100 and a slope of 0.5 give a step of 50.
			if (Calc.IsNearZero(slope) == false)
			{
				if (slope <= 80)
				{
					double length = (basePoint - sPoint).Length();
					if (Calc.IsNearZero(length) == true)
						return false;


					Point vector = ePoint - sPoint;
					Point vector1 = vector.UnitVector();
					// Dropping Z and normalizing again gives a pure horizontal unit; a vertical
					// pipe yields a near-zero vector and the method returns false.
					vector1.Z = 0;
					// The horizontal direction is brought back to unit length.
					vector1 = vector1.UnitVector();
					if (vector1.IsNear() == true)
						return false;


					vector1 *= length * slope;
					Line line = new Line();
					Point point = sPoint + vector1;
					if (Line.GetCrossPoint(basePoint, point, sPoint, ePoint, ref line) == true)
					{
						if (Calc.IsNearZero(line.Length()) == true)
						{
							outPoint = line.S;
							return true;
						}
					}
					return false;
				}
				return false;
			}
			return false;
		}



		/// <summary>指定した配管を引き出し線に使用した場合、長さ文字列に付与したいベクトルを取得する（傾斜値を考慮する）</summary>
		/// <param name="s">配管始点座標</param>
		/// <param name="e">配管終点座標</param>
		/// <returns>長さ文字列付与ベクトル</returns>
		private Point GetSlopeVector(Point s, Point e)
		{
			#region Doc
			#endregion Doc

			// Returns the unit direction from s to e after the panel slope is applied. For
			// example, s (0,0,0), e (100,0,0) and slope 0.01 lift e to Z 1 and give the direction
			// of (100,0,1).
			double slope = 0;
			if (settingPanel != null)
			{
				slope = angleSettingPanel.Slope;
			}

			if (Calc.IsNearZero(slope) == false)
			{
				Point checkV = Point.ZVector;
				Point v = e - s;
				// For a non-vertical pipe s is first brought to e's height, so the rise is based
				// on the horizontal length only.
				if (v.IsParallel(checkV) == false)
				{
					s.Z = e.Z;
				}
				Point v1 = s - e;
				e.Z = v1.Length() * slope + e.Z;
			}

			Point v2 = e - s;
			Point v3 = v2.UnitVector();
			return v3;
		}


		/// <summary>設定された勾配を配管センターラインに適用する。</summary>
		/// <param name="strSlope">勾配システム名</param>
		/// <param name="routeID">設定する経路ID</param>
		/// <param name="nodes">経路上の経路ノード</param>
		private void SetSlopeToText(string strSlope, uint routeID, List<ContainerNode> nodes)
		{
			#region Doc
			#endregion Doc

			// Uses the pipe with routeID, or else the first route node in nodes that resolves to a
			// Pipe. Without one, nothing is set.
			ValleLia.Entities.Facility.Pipe pipe = FindEntity(routeID) as ValleLia.Entities.Facility.Pipe;
			for (int i = 0; i < nodes.Count; i++)
			{
				if (pipe != null)
					break;

				if (nodes[i].IsRoute() == true)
				{
					pipe = FindEntity(nodes[i].ID) as ValleLia.Entities.Facility.Pipe;
				}
			}
			if (pipe == null)
				return;


			pipe.SetInputSlope(strSlope);
			// The input slope text is kept only when the pipe's actual slope equals it; otherwise
			// it is cleared.
			if (pipe.IsEqualSlopeForInputSlope() == false)
			{
				pipe.ClearInputSlope();
			}
		}



		/// <summary>基準点から指定線分に射影した点を求める。</summary>
		/// <param name="bPoint">基準点</param>
		/// <param name="point0">線分始点</param>
		/// <param name="point1">線分終点</param>
		/// <param name="connectID">接続経路</param>
		private void GetOnCenterLinePoint(ref ValleLia.Math.Point bPoint, ref Point point0, ValleLia.Math.Point point1, uint connectID)
		{
			#region Doc
			#endregion Doc

			// Moves point0 along the line from point0 to point1 until it meets the center line of
			// the connect route's first chained item, and moves bPoint by the same vector. A
			// missing entity, a non-route entity or a missing chained item leaves both points
			// unchanged.
			ValleLia.Entities.Facility.FacilityEntity entity = FindEntity(connectID) as ValleLia.Entities.Facility.FacilityEntity;

			if (entity != null)
			{
				if (entity.IsRoute() == false)
					return;

				ChainedItem chItem1 = entity.get_ChainedItem(1);
				if (chItem1 == null)
					return;


				Point vector = chItem1.Vector;

				// A tiltable vector is reduced to its XY unit, so the crossing is found on the
				// horizontal projection of the route line.
				if (ValleLia.Entities.FacilityItems.Movement.CanTilt(vector) == true)
				{
					vector = vector.UnitVectorXY();
				}

				Line line = new Line();
				Point point2 = chItem1.Point + vector;

				// 選択方向位置へ補正
				if (Line.GetCrossPoint(point0, point1, chItem1.Point, point2, ref line))
				{
					Point movev = line.S - point0;

					point0 += movev;
					bPoint += movev;
				}
			}
		}


		/// <summary>指定したサイズテキストを表示するための調整経路を取得する。</summary>
		/// <param name="routeID">指定経路</param>
		/// <param name="container"></param>
		/// <param name="viewport"></param>
		/// <returns>指定経路と同じサイズの経路を取得（中間角度を考慮しない）</returns>
		private uint GetSizeTextRouteID(uint routeID, ValleLia.Entities.Facility.Container container,
			ValleLia.Drawing.Viewport viewport)
		{
			#region Doc
			#endregion Doc

			// Returns routeID unless its route projects to a point on paper. In that case it walks
			// the straight chain on each side and returns the first route of equal size that shows
			// as a line. Any other case returns routeID.
			if (container != null && routeID != 0 && viewport != null)
			{
				ContainerNode baseNode = container.Nodes.Find(routeID);

				if (baseNode != null && baseNode.Movement.IsRoute() == true)
				{
					UInt32Collection uint32Arr = new UInt32Collection();

					Point basVector = baseNode.Movement.Vector;					
					// A route running along the view direction has an empty XY paper vector and
					// cannot carry a size text.
					Point basePaperVec = viewport.VectorToPaper(basVector);

					if (basePaperVec.IsEmptyXY() == false)
					{
						return routeID;
					}

					Size size = GetRouteSize(baseNode.ID);
					if (size == null)
						return routeID;

					// 10Aのように変化があるルートは取得しない。

					// 前
					if (baseNode.Parent != null)
					{
						ContainerNode parentNode = baseNode.Parent;

						ContainerNode node = baseNode.GetNodeToBranchingNodeOfOtherNodeSide(parentNode);
						ContainerNode prevNode = baseNode;

						if (node != null)
						{
							do
							{
								// uint32Arr stops the walk on a node already seen, so a closed
								// loop cannot repeat forever. Nodes with ID 0 are never recorded.
								if (node.ID != 0 && uint32Arr.Contains(node.ID) == true)
								{
									break;
								}

								if (node.ID != 0)
								{
									uint32Arr.Add(node.ID);
								}

								// A node without exactly two connections is a branch or an end,
								// and the walk stops there.
								if (node.NodeCount != 2)
								{
									break;
								}

								if (node.Movement.IsRoute() == true && node.ID != 0)
								{
									Size tempSize = GetRouteSize(node.ID);
									// A route of a different size, or with no size, ends the
									// search on this side.
									if (tempSize == null || tempSize.IsEquals(size, Size.GetSizeTable(DocumentSettings)) == false)
									{
										break;	// サイズが違うとNG
									}

									Point subVec = node.Movement.Vector;
									Point subPaperVec = viewport.VectorToPaper(subVec);
									if (subPaperVec.IsEmptyXY() == false)
									{
										// ここだけ採用
										uint ret = node.ID;
										return ret;
									}
								}

								// Each step moves to the node on the far side from prevNode, so
								// the walk keeps one direction.
								ContainerNode bbNode = node;
								node = node.GetNodeToBranchingNodeOfOtherNodeSide(prevNode);
								prevNode = bbNode;

							} while (node != null);
						}
					}

					// 先へ
					if (baseNode.BranchNodeCount > 0 && baseNode.get_Branch(0) != null)
					{
						// On the forward side only the first branch is followed.
						ContainerNode branchNode = baseNode.get_Branch(0);

						ContainerNode node = baseNode.GetNodeToBranchingNodeOfOtherNodeSide(branchNode);
						ContainerNode prevNode = baseNode;

						if (node != null)
						{
							do
							{
								if (node.ID != 0 && uint32Arr.Contains(node.ID) == true)
								{
									break;
								}

								if (node.ID != 0)
								{
									uint32Arr.Add(node.ID);
								}

								if (node.NodeCount != 2)
								{
									break;
								}

								if (node.Movement.IsRoute() == true && node.ID != 0)
								{
									Size tempSize = GetRouteSize(node.ID);
									if (tempSize == null || tempSize.IsEquals(size, Size.GetSizeTable(DocumentSettings)) == false)
									{
										break;	// サイズが違うとNG
									}

									Point subVec = node.Movement.Vector;
									Point subPaperVec = viewport.VectorToPaper(subVec);
									if (subPaperVec.IsEmptyXY() == false)
									{
										// ここだけ採用
										uint ret = node.ID;
										return ret;
									}
								}

								ContainerNode bbNode = node;
								node = node.GetNodeToBranchingNodeOfOtherNodeSide(prevNode);
								prevNode = bbNode;

							} while (node != null);
						}
					}

					return routeID;
				}

				return routeID;

			}
			else
			{
				return routeID;
			}
		}

		/// <summary>指定した経路のサイズを取得する。</summary>
		/// <param name="routeID">指定経路ID</param>
		/// <returns>Sizeクラス (取得不可の場合はnull)</returns>
		private Size GetRouteSize(uint routeID)
		{
			#region Doc
			#endregion Doc

			// Returns null when the ID does not resolve to a facility entity; otherwise it returns
			// that entity's Size.
			ValleLia.Entities.Facility.FacilityEntity entity = FindEntity(routeID) as ValleLia.Entities.Facility.FacilityEntity;
			if (entity == null)
			{
				return null;
			}

			return entity.Size;
		}



		/// <summary>始点と終点の配管の間にセルがあったら配管データを修正</summary>
		/// <param name="s_CellID">始点</param>
		/// <param name="sPoint">始点の座標</param>
		/// <param name="e_CellID">終点</param>
		/// <param name="ePoint">終点の座標</param>
		private bool GetCellRoute(ref uint s_CellID, ref ValleLia.Math.Point sPoint, ref uint e_CellID, ref ValleLia.Math.Point ePoint)
		{
			#region Doc
			#endregion Doc

			// Fits a pipe between two cells. The higher-bottom cell's point goes to its bottom
			// height; the lower cell's point goes to its bottom plus CellStep if that is still
			// below the other bottom, else to its own bottom. Each point is then pulled inside its
			// cell towards the other end.
			uint sCellID = s_CellID;
			Cell sCell, eCell;
			Point sPoint1 = sPoint;
			Point ePoint2 = ePoint;
			Point spointAnchor;
			Point epointAnchor;



			if (sCellID  != 0)
			{
				sCell = FindEntity(sCellID) as Cell;
				if (sCell == null)
				{
					return false;
				}

				eCell = FindEntity(e_CellID) as Cell;
				if (eCell == null)
				{
					return false;
				}


				// どうもs_CellとeCellを分けて考えて修正しないといけないようだ。
				if (sCell.CellBottomRealPipeHeight < eCell.CellBottomRealPipeHeight)
				{
					ePoint2.Z = eCell.CellBottomRealPipeHeight;
					

					// For example, start bottom 100, step 50 and end bottom 200 give a start Z of
					// 150; with step 120, 220 is not below 200, so Z stays 100.
					if ((sCell.CellBottomRealPipeHeight + sCell.CellStep) < eCell.CellBottomRealPipeHeight)
					{
						sPoint1.Z = sCell.CellBottomRealPipeHeight + sCell.CellStep;
					}
					else
					{
						sPoint1.Z = sCell.CellBottomRealPipeHeight;
					}



					// The inward directions come from the original sPoint and ePoint, not from the
					// height-adjusted copies.
					spointAnchor = ePoint - sPoint;
					spointAnchor = spointAnchor.UnitVectorXY();

					if (sCell.GetInsidePointXY(sPoint1, spointAnchor, ref sPoint1) == false)
					{
						// A point that cannot be placed inside its cell clears that cell's ID
						// through the ref argument.
						s_CellID = 0;
					}

					epointAnchor = sPoint - ePoint;
					epointAnchor = epointAnchor.UnitVectorXY();

					if (eCell.GetInsidePointXY(ePoint2, epointAnchor, ref ePoint2) == false)
					{
						e_CellID = 0;
					}
					
				}
				else if (eCell.CellBottomRealPipeHeight < sCell.CellBottomRealPipeHeight)
				{
					sPoint1.Z = sCell.CellBottomRealPipeHeight;
					
					if ((eCell.CellBottomRealPipeHeight + eCell.CellStep) < sCell.CellBottomRealPipeHeight)
					{
						ePoint2.Z = eCell.CellBottomRealPipeHeight + eCell.CellStep;
					}
					else
					{
						ePoint2.Z = eCell.CellBottomRealPipeHeight;
					}



					spointAnchor = ePoint - sPoint;
					spointAnchor = spointAnchor.UnitVectorXY();

					if (sCell.GetInsidePointXY(sPoint1, spointAnchor, ref sPoint1) == false)
					{
						s_CellID = 0;
					}

					epointAnchor = sPoint - ePoint;
					epointAnchor = epointAnchor.UnitVectorXY();

					if (eCell.GetInsidePointXY(ePoint2, epointAnchor, ref ePoint2) == false)
					{
						e_CellID = 0;
					}

				}
				else
				{
					spointAnchor = ePoint - sPoint;
					spointAnchor = spointAnchor.UnitVectorXY();

					if (sCell.GetInsidePointXY(sPoint1, spointAnchor, ref sPoint1) == false)
					{
						s_CellID = 0;
					}

					epointAnchor = sPoint - ePoint;
					epointAnchor = epointAnchor.UnitVectorXY();

					if (eCell.GetInsidePointXY(ePoint2, epointAnchor, ref ePoint2) == false)
					{
						e_CellID = 0;
					}

					// Equal bottoms only run the inside check, which may clear IDs. The method
					// returns false and sPoint and ePoint keep their values.
					return false;
				}



				// The points are written back only when both cells still hold their IDs.
				if (s_CellID != 0 && e_CellID != 0)
				{
					sPoint = sPoint1;
					ePoint = ePoint2;

					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}

		}

	}
}
