/*
 * Builds the single-line drawing of a route and answers queries about the entities listed in its
 * OnLineIDs. GetPrimitivesSingleLineFlexible collects the bend nodes and adjoining routes, and
 * turns each one into LineAreas. Routes get theirs from GetAllLineAreas, which calls GetLineArea
 * for each entity, and bends become lists of arc points. It then transforms the areas to drawing
 * coordinates and joins touching pieces into BezierAreas for the Primitives overload. The query
 * methods resolve each ID with FindEntity and skip nulls, and the mark-hide pair stores settings
 * as a flat uint list.
 */
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using Arc = ValleLia.Math.Arc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class SingleLine : FacilityEntity, IRoute
	{
		/// <summary>
		/// ValvavanCAD独自食い込みロジック対応 Primitives生成
		/// </summary>
		/// <param name="id">呼び元Entity情報</param>
		/// <param name="areaList">呼び元LineArea</param>
		/// <param name="drawingSurface">表示</param>
		/// <param name="clipCheck">クリップ有効チェック</param>
		/// <param name="noDisp">呼び元からの有効なEntity情報</param>
		/// <returns></returns>
		public Primitives.Primitives GetPrimitivesSingleLineFlexible(uint id, List<LineArea> areaList, IDrawingSurface drawingSurface, bool clipCheck, ref bool noDisp)
		{
			// 続く複数のベジエ領域
			BezierArea bezierArea;
			// 曲げ配管
			PipeBend pipeBend;
			// このルートのAttachされた線のリスト
			List<LineArea> lineAreaList;
			// このルートにつながっているエンティティ
			List<FacilityEntity> fentList;
			int index;
			int n;
			// 曲管の始終点
			PointArray arcPoints;
			int index2;
			bool atFirstLine;
			// ベジエ領域
			List<BezierArea> bezierAreaList;
			// 配管
			Pipe pipe;
			// 曲管の始終点
			PointArray arcPoints2;
			// 色
			Color checkModeColor;
			// 通常配管モードで曲管を表示する時
			Point dispPoint;
			// 指定地点の単位㎜当たりのDrawingの長さ
			double lenF = default;
			// 配管実寸寸法
			double sizeF = default;
			// ルートに接続されている隣接Enttity
			FacilityEntity adjacentFacilityEntity;
			// 重複チェック
			List<uint> ckIdList;
			// 曲管idリスト
			List<ContainerNode> bendRouteNodes;
			// 線分
			Matrix matrix;
			// 線分
			Matrix matrix2;
			// 線分
			Matrix matrix5;
			// 色取得用
			string tmpStr = null;
			Color tmpColor;
			ViewportClipBox.ClipLineResultList clipLineResults = null;

			// With no bend-node list the method returns empty Primitives before any work, so
			// noDisp keeps the value the caller passed in.
			bendRouteNodes = GetBendRouteNodes();

			if (bendRouteNodes == null)
			{
				return new Primitives.Primitives();
			}

			// ckIdList stops the same adjoining route from being added twice when several nodes
			// carry the same first single ID; bend nodes are not deduplicated.
			ckIdList = new List<uint>();
			fentList = new List<FacilityEntity>();

			// fentList keeps the order of bendRouteNodes, and that order sets the order of the
			// line areas that are later chained into Bezier areas.
			foreach (ContainerNode item in bendRouteNodes)
			{
				if (item != null && item.ID != 0)
				{
					if (item.IsBendNode())
					{
						if (FindEntity(item.ID) is FacilityEntity fx)
						{
							fentList.Add(fx);
						}
					}
					else if (item.Movement.IsRoute() && item.SingleIDCount > 0 && !ckIdList.Contains(item.get_SingleID(0)))
					{
						// Only the first single ID of a route node is looked up.
						adjacentFacilityEntity = FindEntity(item.get_SingleID(0)) as FacilityEntity;
						if (adjacentFacilityEntity != null)
						{
							fentList.Add(adjacentFacilityEntity);
							ckIdList.Add(item.get_SingleID(0));
						}
					}
				}
			}

			// lenF and sizeF are filled from the current scale; lenF sets the arc division
			// argument below, and both are handed to the final overload.
			GetFlexibleSingleSize(drawingSurface.TransformScale, ref lenF, ref sizeF);

			matrix = drawingSurface.TransformReverseMatrix;
			// The view's Z axis taken back into model coordinates gives the viewing direction,
			// which is used to test bends and vertical neighbours.
			var transformZVector = Point.ZVector * matrix;

			// ルートに接続されている物件、ルート自身の表示線分の整理
			lineAreaList = new List<LineArea>();
			index = 0;
			while (index < fentList.Count)
			{
				// The type checks are exact, so subclasses of SingleLine or PipeBend match neither
				// branch and add nothing.
				if (fentList[index].GetType() == typeof(SingleLine))
				{
					// ルートとしての表示
					if (id == fentList[index].ID)
					{
						// This route itself reuses the areas the caller already built instead of
						// computing them again.
						lineAreaList.AddRange(areaList);
					}
					else
					{
						// ライン形状の変更
						var sl = (SingleLine)fentList[index];
						// A neighbour's clip results and clipped flag go into throwaway locals;
						// only its line areas are used.
						clipLineResults = null;
						var tmp = false;
						lineAreaList.AddRange(sl.GetAllLineAreas(drawingSurface, clipCheck, ref tmp, ref clipLineResults));
					}
				}
				else if (fentList[index].GetType() == typeof(PipeBend))
				{
					pipeBend = (PipeBend)fentList[index];

					var bendArc = pipeBend.BendArc;
					bendArc.Radius = pipeBend.SingleBendRadius;
					// The arc is rebuilt from the half-angle tangent length, taken with the
					// single-line bend radius set.
					var arc = Arc.GetArc(pipeBend.BendArc, bendArc.GetHalfAngleTanLength());

					// When the view direction is perpendicular to the arc normal, the arc is kept
					// as just its two end points, one straight segment, and is not divided.
					if (transformZVector.IsVertical(arc.Normal))
					{
						arcPoints = new PointArray();
						arcPoints.Add(arc.S);
						arcPoints.Add(arc.E);

						// If the item on port 1 runs along the view direction, the start point
						// moves along the chord by half the vertical pipe size. That half size is
						// divided by TransformScale and applied along the chord's screen XY unit
						// vector, then mapped back to model space. For example, size 10 at scale 2
						// gives an offset of 2.5. Port 2 is only checked when port 1 does not
						// match.
						if (pipeBend.get_ChainedItem(1) != null && pipeBend.get_ChainedItem(1).Vector.IsParallel(transformZVector))
						{
							var afterReverseAdd = pipeBend.GetVerticalPipeSingleSize(drawingSurface) * 0.5;
							var beforeReverseAdd = afterReverseAdd / drawingSurface.TransformScale;
							var rev = drawingSurface.TransformReverseMatrix;
							var mat = drawingSurface.TransformMatrix;

							var dir = (arc.E - arc.S) * mat;
							var resultPt = dir.UnitVectorXY() * beforeReverseAdd * rev;
							var startPt = arc.S + resultPt;
							arcPoints[0] = startPt;
						}
						else if (pipeBend.get_ChainedItem(2) != null && pipeBend.get_ChainedItem(2).Vector.IsParallel(transformZVector))
						{
							var afterReverseAdd = pipeBend.GetVerticalPipeSingleSize(drawingSurface) * 0.5;
							var beforeReverseAdd = afterReverseAdd / drawingSurface.TransformScale;
							var rev = drawingSurface.TransformReverseMatrix;
							var mat = drawingSurface.TransformMatrix;

							var dir = (arc.S - arc.E) * mat;
							var resultPt = dir.UnitVectorXY() * beforeReverseAdd * rev;
							var endPt = arc.E + resultPt;
							arcPoints[1] = endPt;
						}
					}
					else
					{
						// The arc is divided with an argument of twice lenF, and the exact end
						// point is appended if the last division point misses it, so the next
						// piece can join at arc.E.
						arcPoints = arc.Divide(1.0 * lenF * 2.0);

						if (!arcPoints[arcPoints.Count - 1].IsNear(arc.E))
						{
							arcPoints.Add(arc.E);
						}
					}

					LineArea LineAreaItem = new LineArea();

					// HideArc versus Arc only matters later through IsHide, which decides whether
					// pieces may be merged.
					if (pipeBend.ContainsHideAreas(drawingSurface))
					{
						LineAreaItem.Type = LineArea.LineType.HideArc;
					}
					else
					{
						LineAreaItem.Type = LineArea.LineType.Arc;
					}
					LineAreaItem.ArcPoints = arcPoints;
					LineAreaItem.ID = fentList[index].ID;

					// The colour depends on this line's first route, not on the bend. A Pipe that
					// is neither sprinkler flex nor flexible duct uses the bend's check colour.
					// Those two flexible kinds use the flexible zone colour, or
					// CheckModeUnsetEntity when no zone is found. A first route that is not a Pipe
					// also falls back to the bend's check colour.
					pipe = GetFirstRoute() as Pipe;

					if (pipe != null)
					{
						if (!((pipe.PartsID.IsSprinklerFlex() || pipe.IsFlexibleDuct())))
						{
							checkModeColor = pipeBend.GetDisplayCheckColor(pipeBend.BasePoint);
							LineAreaItem.Color = checkModeColor;
						}
						else
						{
							tmpStr = null;
							tmpColor = new Color();
							if (!pipe.GetFlexibleZone(ref tmpStr, ref tmpColor))
							{
								tmpColor = SystemColors.CheckModeUnsetEntity;
							}
							LineAreaItem.Color = tmpColor;
						}
					}
					else
					{
						dispPoint = pipeBend.BasePoint;
                        checkModeColor = pipeBend.GetDisplayCheckColor(dispPoint);
						LineAreaItem.Color = checkModeColor;
					}

					lineAreaList.Add(LineAreaItem);
				}
				index++;
			}

			n = 0;
			// Hidden pieces with no length are removed; n-- makes the element that shifts into
			// slot n get checked too.
			while (n < lineAreaList.Count)
			{
				// 施行管分は省く
				if (lineAreaList[n].IsHide() && lineAreaList[n].IsNoLength())
				{
					lineAreaList.RemoveAt(n);
					n--;
				}
				n++;
			}

			// その物件が施行管しかなかった時
			if (lineAreaList.Count == 0)
			{
				// When nothing is left, empty Primitives are returned and noDisp is not changed.
				return new Primitives.Primitives();
			}

			// ベジエ線分にする
			bezierAreaList = new List<BezierArea>();
			// The first Bezier area takes its hide state and colour from the first remaining
			// piece.
			bezierArea = new BezierArea();
			bezierAreaList.Add(bezierArea);
			bezierArea.Hide = lineAreaList[0].IsHide();
			bezierArea.Color = lineAreaList[0].Color;

			// 施行管始終同一位置はHideしない
			//点
			Point pt = lineAreaList[0].S;
			matrix2 = drawingSurface.TransformMatrix;
			pt.MultiplicationAssignment(matrix2);
			//点
			Point pt2 = lineAreaList[0].E;
			matrix = drawingSurface.TransformMatrix;
			pt2.MultiplicationAssignment(matrix);
			// A first piece whose ends meet in screen XY, which happens when it is seen end-on,
			// does not start the chain as hidden.
			if (pt.IsNearXY(pt2))
			{
				bezierArea.Hide = false;
			}

			// 直前に(非表示)ラインだったかどうかのフラグ
			bool hiding = bezierArea.Hide;
			foreach (LineArea m in lineAreaList)
			{
				switch (m.Type)
				{
					case LineArea.LineType.None:
						// None pieces are skipped before the bottom of the loop, so they change
						// neither hiding nor MyPointE.
						continue;
					case LineArea.LineType.SingleLine:
					case LineArea.LineType.Hide:
					{
						matrix5 = drawingSurface.TransformMatrix;
						m.S.MultiplicationAssignment(matrix5);
						matrix = drawingSurface.TransformMatrix;
						m.E.MultiplicationAssignment(matrix);
						// A segment that falls to a single point in screen XY is dropped without
						// splitting the current area, and it resets hiding to false.
						if (m.S.IsNearXY(m.E))
						{
							hiding = false;
							continue;
						}

						// noDisp is cleared only when a piece is actually drawn.
						noDisp = false;
						// MyPointS and MyPointE mark the index range of this route's points inside
						// a Bezier area, and -1 counts as unset. When appending to existing
						// points, the start is the shared last point; with 3 points, MyPointS
						// becomes 2.
						if (m.ID == id && bezierArea.MyPointS == -1)
						{
							if (bezierArea.Points.Count > 0)
							{
								bezierArea.MyPointS = bezierArea.Points.Count - 1;
							}
							else
							{
								bezierArea.MyPointS = 0;
							}
						}

						if (bezierArea.Points.Count == 0)
						{
							bezierArea.Points.Add(m.S);
							bezierArea.Points.Add(m.E);
						}
						else
						{
							//点
							Point pt3 = bezierArea.LastPoint;
							// Merging needs the last point to meet m.S in XY, the same hide state
							// as the previous piece, and the same colour. Only m.E is then added
							// because m.S duplicates the last point. Otherwise the current area's
							// own range is closed and a new area starts.
							if (pt3.IsNearXY(m.S) && m.IsHide() == hiding && m.Color == bezierArea.Color)
							{
								bezierArea.Points.Add(m.E);
							}
							else
							{
								if (m.ID == id)
								{
									bezierArea.MyPointE = bezierArea.Points.Count - 1;
								}

								bezierArea = new BezierArea();
								bezierAreaList.Add(bezierArea);
								bezierArea.Hide = (m.Type == LineArea.LineType.Hide);
								if (m.ID == id)
								{
									bezierArea.MyPointS = 0;
								}
								else
								{
									bezierArea.MyPointS = -1;
								}

								bezierArea.Points.Add(m.S);
								bezierArea.Points.Add(m.E);

								bezierArea.Color = m.Color;
							}
						}
						break;
					}

					case LineArea.LineType.Arc:
					case LineArea.LineType.HideArc:
						// Arc pieces without points are skipped and leave hiding unchanged.
						arcPoints2 = m.ArcPoints;

						if ((arcPoints2 == null || arcPoints2.Count == 0))
						{
							continue;
						}
						
						noDisp = false;

						if (m.ID == id && bezierArea.MyPointS == -1)
						{
							if (bezierArea.Points.Count > 0)
							{
								bezierArea.MyPointS = bezierArea.Points.Count - 1;
							}
							else
							{
								bezierArea.MyPointS = 0;
							}
						}
						
						// Arc points are turned into screen coordinates in place before they are
						// compared with the last point.
						m.ArcPoints.MultiplicationAssignment(drawingSurface.TransformMatrix);

						if (bezierArea.Points.Count == 0)
						{
							bezierArea.Points.Add(m.ArcPoints);
						}
						else
						{
						    PointArray lastPointArray;

                            lastPointArray = m.ArcPoints;

							var lastPoint = bezierArea.LastPoint;
							// For arcs, colour is not part of the merge test, and the area takes
							// the arc's colour afterwards. The first arc point is skipped when
							// merging because it coincides with the last point.
							if (lastPoint.IsNearXY(lastPointArray[0]) && m.IsHide() == hiding)
							{
								for (index2 = 1; index2 < m.ArcPoints.Count; index2++)
								{
									bezierArea.Points.Add(m.ArcPoints[index2]);
								}
							}
							else
							{
								if (m.ID == id)
								{
									bezierArea.MyPointE = bezierArea.Points.Count - 1;
								}
								bezierArea = new BezierArea();
								bezierAreaList.Add(bezierArea);
								atFirstLine = (m.ID == id);

								if (atFirstLine)
								{
									bezierArea.MyPointS = 0;
								}
								else
								{
									bezierArea.MyPointS = -1;
								}
								bezierArea.Points.Add(lastPointArray);
							}
						}

						bezierArea.Color = m.Color;
						break;
				}

				// After every drawn piece of this route, MyPointE is moved to the newest last
				// point, so the route's range ends where its last piece ends.
				if (m.ID == id)
				{
					bezierArea.MyPointE = bezierArea.Points.Count - 1;
				}
				hiding = m.IsHide();
			}

			// The overload turns the Bezier areas into Primitives, using the scale-derived
			// lengths.
			return GetPrimitivesSingleLineFlexible(bezierAreaList, drawingSurface, lenF, sizeF);
		}

		/// <summary>
		/// ルートに含まれるエンティティを取得.
		/// </summary>
		/// <returns></returns>
		public DbEntity[] GetOnLineEntities()
		{
			// The result keeps OnLineIDs order; IDs that no longer resolve are left out.
			var idList = OnLineIDs;
			DbEntity dbEntity;
			var retList = new List<DbEntity>();
            
            foreach (var id in idList)
            {
				dbEntity = base.FindEntity(id);
                if(dbEntity != null)
                {
					retList.Add(dbEntity);
                }
            }
            
            var retArray = retList.ToArray();
			return retArray;
		}

		/// <summary>
		/// ルートに含まれるルートを取得.
		/// </summary>
		/// <returns></returns>
		public DbEntities GetOnLineRouteEntities()
		{
            FacilityEntity fent;
			DbEntities retEntities = new DbEntities();

            foreach (var id in OnLineIDs)
            {
				// Only entities that resolve and report IsRoute are returned.
				fent = FindEntity(id) as FacilityEntity;
				// 始点節点(存在する時)、終点節点以外のダミートラップのエンティティがnullの可能性が有る.
                if (fent != null && fent.IsRoute())
                {
					retEntities.Add(fent);
                }
            }

			return retEntities;
		}

        /// <summary>
        /// 構成されているルートをリストにする
        /// </summary>
		/// <returns></returns>
		public List<FacilityEntity> GetOnLineRouteToRouteList()
		{
			var retList = new List<FacilityEntity>();
			var idList = OnLineIDs;
            FacilityEntity fent;
            // isFirst turns true at the first route found, and from then on every resolved entity
            // is kept; trailing non-routes are trimmed below. For [A, R1, B, R2, C], where R1 and
            // R2 are routes, the result is [R1, B, R2].
            var isFirst = false;

            foreach (var id in idList)
            {
				fent = FindEntity(id) as FacilityEntity;
                if(fent != null)
                {
                    if(isFirst || fent.IsRoute())
                    {
						isFirst = (isFirst || fent.IsRoute()) ? true : false;
                        retList.Add(fent as FacilityEntity);
                    }
                }
            }

            if (retList.Count > 0)
            {
                while (!(retList[retList.Count - 1] as FacilityEntity).IsRoute())
                {
                    retList.RemoveAt(retList.Count - 1);

                    if (retList.Count <= 0)
                    {
                        break;
                    }
                }
            }

            return retList;
        }

        public List<FacilityEntity> GetT16TargetFacilityEntityList()
        {
            var retList = new List<FacilityEntity>();

            for (int i = 0; i < OnLineIDs.Count; i++)
            {
                var fent = FindEntity(OnLineIDs[i]) as FacilityEntity;

                if (fent != null)
                {
                    // && binds tighter than ||, so routes count at any index, while non-routes
                    // count only away from the first and last index. Both groups are then filtered
                    // by IsUseT16.
                    if (fent.IsRoute() || i != 0 && i != (OnLineIDs.Count - 1))
                    {
                        if (fent.IsUseT16())
                        {
                            retList.Add(fent as FacilityEntity);
                        }
                    }
                }
            }

            return retList;
        }

		/// <summary>
		/// Geted route Entity is edge route.
		/// </summary>
		/// <returns></returns>
		public FacilityEntity GetEdgeRouteEntity()
		{
			var firstRoute = GetFirstRoute();
			var lastRoute = GetLastRoute();

			if (firstRoute != null && lastRoute != null)
			{
				// A line whose first and last route are the same entity returns it. Otherwise the
				// edge is the one end whose chained items are not all connected. When both ends or
				// neither end qualify, null is returned.
				if (firstRoute.ID == lastRoute.ID)
				{
					// alone route.
					return firstRoute;
				}
				else if (firstRoute.ChainedItems.IsAllConnect() && !lastRoute.ChainedItems.IsAllConnect())
			    {
			        // Last route edge route.
					return lastRoute;
				}
				else if (!firstRoute.ChainedItems.IsAllConnect() && lastRoute.ChainedItems.IsAllConnect())
			    {
			        // First route edge route.
			        return firstRoute;
			    }
			}
			return null;
		}

		/// <summary>
		/// ルート点に近イ物件を取得.
		/// 品番のみの挿入物件系統情報取得の資料作成を含むオリジナル対応の為に作成.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public FacilityEntity GetNearBasePointRouteEntity(Point point)
		{
			FacilityEntity fent;
			FacilityEntity retFent = null;
			double dist;
			double tempDist = double.MaxValue;

            foreach (var id in OnLineIDs)
            {
				fent = FindEntity(id) as FacilityEntity;
                if (fent != null && fent.IsRoute())
                {
					var pt = fent.BasePoint;
					dist = pt.Distance(point);
                    // The strict < keeps the earlier entity on equal distances, and null comes
                    // back when no route entity resolves.
                    if (retFent == null || dist < tempDist)
                    {
						retFent = fent;
						tempDist = dist;
                    }
                }
            }

			return retFent;
		}

        public FacilityEntity GetOnLinePointRouteEntity(Point point)
        {
            FacilityEntity fent;
            ContainerNode node;

            foreach (var id in OnLineIDs)
            {
                fent = FindEntity(id) as FacilityEntity;
                if (fent != null && fent.IsRoute())
                {
                    // Routes without a container node are skipped. The first route whose movement
                    // line contains the point wins.
                    node = fent.GetContainerNode();
                    if (node == null)
                    {
                        continue;
                    }

                    var line = node.Movement.GetLine();

                    if (line.IsOnLine(point))
                        return fent;
                }
            }

            return null;
        }

		/// <summary>
		/// 配管の手前の配管を返す
		/// </summary>
		/// <param name="isFirst"></param>
		/// <returns></returns>
		public FacilityEntity GetDoubleRoute(bool isFirst)
        {
            // true selects the first route and false the last; the parameterless overload uses the
            // first.
            if (isFirst)
            {
                return GetFirstRoute();
            }
            return GetLastRoute();
        }

        public FacilityEntity GetDoubleRoute()
        {
            return GetDoubleRoute(true);
        }
        
		/// <summary>
		/// 流れ方向が逆向かを取得.
		/// </summary>
		/// <returns></returns>
		public override bool IsReverseFlowDirection()
		{
			// The answer comes from the first route that has both port 1 and port 2 chained. With
			// none, true is returned.
			var index = 0;

			while (index < OnLineIDs.Count)
			{
				var fent = FindEntity(OnLineIDs[index]) as FacilityEntity;

				if (fent != null && fent.IsRoute() && fent.get_ChainedItem(2) != null && fent.get_ChainedItem(1) != null)
				{
					return fent.IsReverseFlowDirection();
				}

				index++;
			}

			return true;
		}

		/// <summary>
		/// マーク非表示設定を取得.
		/// </summary>
		/// <returns></returns>
		public List<uint> GetMarkHideData()
		{
			// The layout is the flag at index 0 (1 or 0) followed by the view IDs. For example,
			// MarkHide set with views 5 and 9 gives [1, 5, 9]. SetMarkHideData reads this same
			// layout.
			var saveList = new List<uint>();

			// マーク非表示の有無
			saveList.Add((uint)(MarkHide ? 1 : 0));

			if (markHideViewIDs != null && markHideViewIDs.Count > 0)
			{
                foreach (uint id in markHideViewIDs)
                {
                    saveList.Add(id);
                }
            }

			return saveList;
		}

		/// <summary>
		/// マーク非表示設定を読み込む
		/// </summary>
		/// <param name="markHideList"></param>
        public void SetMarkHideData(List<uint> markHideList)
        {
            // A null or empty list leaves the current settings untouched; any nonzero first value
            // sets MarkHide.
            if(markHideList == null || markHideList.Count == 0)
            {
				return;
            }

			MarkHide = (markHideList[0] == 0 ? false : true);

			// Views are cleared first, so loading replaces the stored views rather than adding to
			// them.
			ClearHideMarkView();
           
            if(markHideList.Count == 1)
            {
                return;
            }
            
			// 0は前述でインクリメント済。index=1から.
			for (var index = 1; index < markHideList.Count; index++)
			{
				AddHideMarkView(markHideList[index]);
			}
        }
        
        /// <summary>
        /// 曲がり配管を取得する
        /// </summary>
        /// <returns></returns>
        public override List<uint> GetBendRouteIDsSingleFriendly()
        {
            List<ContainerNode> bendRouteNodes;

            // Returns null when there is no node list. Null nodes are skipped, but ID 0 is kept,
            // unlike in the primitives method, which ignores it.
            bendRouteNodes = GetBendRouteNodes();

			if (bendRouteNodes != null)
			{
				var bendIDList = new List<uint>();

                foreach (ContainerNode node in bendRouteNodes)
                {
                    if(node != null)
                    {
						bendIDList.Add(node.ID);
                    }
                }

				return bendIDList;
			}

			return null;
        }

        /// <summary>
        /// あるサイズのDir．もしくはL配管はT22オーダーで配置するため
        /// 食い込ませる必要がないフラグを立てる。
        /// </summary>
        /// <returns></returns>
        protected bool IsWedgeAllongement(FacilityEntity fent, IDrawingSurface drawingSurface)
        {
			var matrix = drawingSurface.TransformReverseMatrix;
			var transformZVector = Point.ZVector * matrix;

			// Returns true whenever the entity's vector is not parallel to the view direction.
			if (!(fent.Vector.IsParallel(transformZVector)))
			{
				return true;
			}

            return false;
        }
        /// <summary>
        /// ValvavanCAD独自食い込みロジック対応 LineArea list生成
        /// </summary>
        /// <param name="drawingSurface">表示Surface</param>
        /// <param name="clipCheck">面取りチェック</param>
        /// <param name="clipped">表示チェック用リスト</param>
        /// <param name="clipLineResults"></param>
        /// <returns></returns>
        protected List<LineArea> GetAllLineAreas(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped, ref ViewportClipBox.ClipLineResultList clipLineResults)
		{
			// thisContainer is passed by ref to GetContainerNode for each entity on the line.
			Container thisContainer = null;
			thisContainer = GetContainer();

			List<LineArea> allLines = new List<LineArea>();
			for (int index = 0; index < OnLineIDs.Count; ++index)
			{
				// このパイプに含まれるエンティティ
				FacilityEntity largeSizePipe = FindEntity(OnLineIDs[index]) as FacilityEntity;
				if (largeSizePipe == null) continue;

				// エンティティの節点情報
				ContainerNode node = largeSizePipe.GetContainerNode(ref thisContainer);
				//---------------------------------------------
				// C5.5にしか接続していないかをチェックする
				bool startFlag = false;
				if (null != node)
				{
					// A C joint that IsCToL45OfZeroLength accepts empties the list and stops the
					// walk, so the whole line yields no areas; the later steps then run on an
					// empty list.
					if (node.IsJointC() && Container.IsCToL45OfZeroLength(node, Database, ref startFlag))
					{
						allLines.Clear();
						break;
					}
				}
				//---------------------------------------------


				bool tailFlag = ((index == OnLineIDs.Count - 1) ? true : false);
				bool headFlag = ((index == 0) ? true : false);
				// Each entity is told whether it is the first or the last on the line.
				List<LineArea> tempLines = GetLineArea(thisContainer, largeSizePipe, node, drawingSurface, headFlag, tailFlag);
				if (null != tempLines && 0 < tempLines.Count)
				{
					allLines.AddRange(tempLines);
				}
			}

			PointArray headArcPoints = null;
			Line routeSELine;
			routeSELine = new Line();
			PointArray tailArcPoints = null;

			if (0 < allLines.Count)
			{
				// The route's outer start and end are saved before revising and clipping, to
				// detect later whether clipping moved them.
				routeSELine.S = allLines[0].S;
				routeSELine.E = allLines[allLines.Count - 1].E;

				// End arc data is kept only when it has four points and the point used at that end
				// (index 0 for the head, index 2 for the tail) is not empty.
				if ((null != allLines[0].ArcPoints) && (4 == allLines[0].ArcPoints.Count) && !allLines[0].ArcPoints[0].IsEmpty())
				{
					headArcPoints = allLines[0].ArcPoints;
				}
				if ((null != allLines[allLines.Count - 1].ArcPoints) && (4 == allLines[allLines.Count - 1].ArcPoints.Count) && !allLines[allLines.Count - 1].ArcPoints[2].IsEmpty())
				{
					tailArcPoints = allLines[allLines.Count - 1].ArcPoints;
				}

				// クリップング・食い込み・ラウンドによる変形を行ったが
				// 曲管に接続している飾り区分線の実際の曲管の始終端の
				// 点座標を示すデータを使用する仕組みの為、曲管の始終端を含めた
				// 描画を行った時に曲管とそれに接している区分線の描画位置が
				// ずれて見えるので始終端の点座標を示すデータを削除する

				for (int index = 0; index < allLines.Count; ++index) allLines[index].ArcPoints = null;
			}

			// Arc data was cleared from every area first, so revising works on plain segments.
			ReviceLineAreas(allLines, false);

			if (!IsFlexibleDuct())
			{
                // 配管目的マーク位置取得
				var purposeMarkPts = GetPurposeMarkPoints(drawingSurface.BaseViewportID);
                // The mark size comes from the first route; marks are added only when this line is
                // not a flexible duct.
                var fFent = GetFirstRoute();
                var markSize = GetMarkSize(drawingSurface, fFent);

				// 目的表示
				AddMarkAreas(allLines, markSize, drawingSurface, purposeMarkPts, fFent);
			}

            // ビュー上にラインをクリッピング
            clipLineResults = ClipLineAreas(allLines, drawingSurface, clipCheck, ref clipped);

            if (allLines.Count > 0)
			{
				// If clipping moved an outer end, that end's saved arc points are dropped and
				// AddCurveAreas receives null for it.
				if (!routeSELine.S.IsNear(allLines[0].S))
                {
					headArcPoints = null;
				}
				if (!routeSELine.E.IsNear(allLines[allLines.Count - 1].E))
                {
					tailArcPoints = null;
				}
			}

			AddCurveAreas(allLines, headArcPoints, tailArcPoints);

            // Zoneチェックならゾーン色に変える
			if (CheckModeSetting.IsZoneCheckMode())
			{
				SetZoneColor(allLines);
			}

			// When the first area carries arc points, following areas that also carry them are
			// removed, and each passes its colour to the first area, until at most 2 areas remain.
			// For [arc, arc, arc, line] this gives [arc, line]. The tail is handled the same way
			// below.
			if (2 < allLines.Count && null != allLines[0].ArcPoints)
			{
				while (null != allLines[1].ArcPoints)
				{
					allLines[0].Color = allLines[1].Color;
					allLines.RemoveAt(1);
					if (2 >= allLines.Count)
                    {
                        break;
                    }
				}
			}

			if (2 < allLines.Count && null != allLines[allLines.Count - 1].ArcPoints)
			{
				while (null != allLines[allLines.Count - 2].ArcPoints)
				{
					allLines[allLines.Count - 1].Color = allLines[allLines.Count - 2].Color;
					allLines.RemoveAt(allLines.Count - 2);
					if (2 >= allLines.Count)
                    {
                        break;
                    }
				}
			}

			return allLines;
		}

		/// <summary>
		/// 食い込むと不具合が発生するエンティティかを返す
		/// </summary>
		/// <returns></returns>
		protected bool SkipLineAreaEntity(FacilityEntity fent, ContainerNode node)
		{
			// Returns true only for a node that is not a route, cannot turn and is a main node. It
			// also needs a parent or branch node that holds this line's own ID, on whose port fent
			// has a chained item that IsExtend.
			if (node != null && fent != null)
			{
				// routeタイプは行わない
				if (node.Movement.IsRoute())
				{
					return false;
				}

				// 曲げがつく配管は行わない.
				if (node.Movement.CanTurn())
				{
					return false;
				}

				// バイパス系のメイン配管ではない配管は行わない.
				if (!node.IsMainNode())
				{
					return false;
				}

				// 隣接しているエンティティは物件等のDir．配管では無い場合は行わない
				for (int index = 0; index < node.ParentNodeCount + node.BranchNodeCount; index++)
				{
					if (node.get_Node(index).FindSingleID(ID) >= 0)
					{
                        var portNo = node.GetPortNo(node.get_Node(index));
                        var citem = fent.GetChainedItem((short)portNo);
						if (citem != null && citem.IsExtend())
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 単線にするエンティティ一つ分の線分を返す。曲管は単線の曲げ半径の円弧(HideArc / Arc)、
		/// それ以外は接続口1から接続口2への線分で、表示面の非表示範囲は Hide の線分に分ける。
		/// 色はエンティティの確認色。headFlag / tailFlag は単線の先頭・末尾のエンティティであることを示す。
		/// 端点は接続口の位置なので、先頭・末尾でも同じ線分になる。
		/// </summary>
		protected List<LineArea> GetLineArea(Container container, FacilityEntity fent, ContainerNode node, IDrawingSurface drawingSurface, bool headFlag, bool tailFlag)
		{
			List<LineArea> areas = new List<LineArea>();
			if (fent == null)
			{
				return areas;
			}
			ChainedItem item1 = fent.get_ChainedItem(1);
			ChainedItem item2 = fent.get_ChainedItem(2);
			// An entity missing port 1 or port 2 gives no areas.
			if (item1 == null || item2 == null)
			{
				return areas;
			}
			Color color = fent.GetDisplayCheckColor(fent.BasePoint);

			PipeBend pipeBend = fent as PipeBend;
			if (pipeBend != null)
			{
				// A bend gives exactly one arc area from its divided single-radius arc, whatever
				// its hide ranges.
				var bendArc = pipeBend.BendArc;
				bendArc.Radius = pipeBend.SingleBendRadius;
				Arc arc = Arc.GetArc(pipeBend.BendArc, bendArc.GetHalfAngleTanLength());
				LineArea arcArea = new LineArea();
				arcArea.Type = pipeBend.ContainsHideAreas(drawingSurface) ? LineArea.LineType.HideArc : LineArea.LineType.Arc;
				arcArea.S = arc.S;
				arcArea.E = arc.E;
				arcArea.ArcPoints = arc.Divide();
				arcArea.ID = fent.ID;
				arcArea.Color = color;
				areas.Add(arcArea);
				return areas;
			}

			Point s = item1.Point;
			Point e = item2.Point;
			Point vector = e - s;
			double length = vector.Length();
			// 非表示範囲を管軸上の位置(始点からの距離)で並べ、その間を単線、範囲の中を Hide にする。
			List<double[]> hides = new List<double[]>();
			uint baseViewportId = drawingSurface.BaseViewportID;
			if (length > 0.0 && fent.HideAreas != null && fent.HideAreas.ContainsKey(baseViewportId))
			{
				Point unit = vector.UnitVector();
				foreach (HideArea area in fent.HideAreas[baseViewportId].Areas)
				{
					double a = (area.S - s).ComponentsOfVector(unit);
					double b = (area.E - s).ComponentsOfVector(unit);
					double from = System.Math.Max(0.0, System.Math.Min(a, b));
					double to = System.Math.Min(length, System.Math.Max(a, b));
					if (from < to)
					{
						hides.Add(new double[] { from, to });
					}
				}
				hides.Sort((x, y) => x[0].CompareTo(y[0]));
			}
			double position = 0.0;
			foreach (double[] hide in hides)
			{
				// Ranges that end before the current position are skipped. Overlaps start at the
				// current position, so [10,50] and [40,70] give hides 10–50 and 50–70.
				if (hide[1] <= position)
				{
					continue;
				}
				double from = System.Math.Max(position, hide[0]);
				if (position < from)
				{
					areas.Add(CreateLineArea(s, vector, length, position, from, LineArea.LineType.SingleLine, fent.ID, color));
				}
				areas.Add(CreateLineArea(s, vector, length, from, hide[1], LineArea.LineType.Hide, fent.ID, color));
				position = hide[1];
			}
			// areas.Count == 0 makes a zero-length entity still give one SingleLine piece at s.
			if (position < length || areas.Count == 0)
			{
				areas.Add(CreateLineArea(s, vector, length, position, length, LineArea.LineType.SingleLine, fent.ID, color));
			}
			return areas;
		}

		private static LineArea CreateLineArea(Point s, Point vector, double length, double from, double to, LineArea.LineType type, uint id, Color color)
		{
			LineArea area = new LineArea();
			area.Type = type;
			// Ends are found by linear interpolation at from/length and to/length along the
			// vector; at zero length both ends come from s and the vector.
			area.S = length > 0.0 ? s + vector * (from / length) : s;
			area.E = length > 0.0 ? s + vector * (to / length) : s + vector;
			area.ID = id;
			area.Color = color;
			return area;
		}
	}
}
