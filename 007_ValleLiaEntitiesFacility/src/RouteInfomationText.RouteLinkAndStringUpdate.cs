/*
 * Links a route information text to a route or another entity through named linkage items, places
 * the text relative to that entity, keeps the ordered lead-line ID lists, and rebuilds the
 * formatted strings from linked values. SetRouteLink and SetOffset write a "RouteInfomationLink"
 * item whose parameter ("OnLine[t]", a passed-center-points name, or "BasePoint") says where on
 * the entity the text is anchored. BasePoint then holds that anchor and Offset holds the
 * displacement from it to the placed point. AddLeadLineEntity adds to the paired
 * externalLeadLineEntIDs and leadLineEntIDs lists, whose first pair decides the anchor, and adds
 * an indexed "RouteInfomationLink(n)" item. UpdateString and UpdateSubString split each format
 * string into segments, let IsChangeLinkageValue refresh the matching ones, and join them again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 経路情報文字を表わすクラスです。
	/// </summary>
	public partial class RouteInfomationText : CommonEntity,
		IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
		IModifyOnAxis, IModifyPoint, IModifyAngle,
		IDeleteRange, ICopyToClipboard, IBaseFloorName,
		ILinkExternalEntity, IAddPoint, IDeletePoint
	{
		/// <summary>
		/// 経路情報文字にリンク情報を設定する。
		/// </summary>
		/// <param name="externalID">リンクエンティティの外部ID。</param>
		/// <param name="linkID">リンクエンティティのID。</param>
		/// <param name="point">文字の位置。</param>
		public void SetRouteLink(uint externalID, uint linkID, Point point)
		{
			// Backup is called before the link IDs are overwritten, and it runs on both the
			// success and the failure path.
			Backup();
			ExternalLinkID = externalID;
			LinkID = linkID;
			// If the pair resolves to no entity, or to one without a route, only the stored IDs
			// change and UpdateRouteData runs; no linkage items are touched.
			DbEntity entity = FindEntity(externalID, linkID);
			IRoute iRoute = GetIRoute(entity);
			string suffix;
			if (entity != null && iRoute != null)
			{
				//引き出し線リンク情報、取り回し装飾リンク情報、引用リンク情報以外のリンク情報を削除
				DeleteStartsWithExternalLinkageItem("RouteInfomationLink", null);

				//残っている経路情報リンクを削除
				int index = CountLinkageItem() - 1;
				// The loop runs from the last item to the first, so deleting an item by name
				// cannot shift the indices that are still to be visited.
				if (index >= 0)
				{
					do
					{
						LinkageItem link = base.GetLinkageItem(index);
						// Any remaining item whose name begins with the prefix, including indexed
						// forms such as "RouteInfomationLink(0)", is removed here, so only the
						// item added below is left.
						if (link != null && link.Name.StartsWith("RouteInfomationLink"))
						{
							DeleteLinkageItem(link.Name);
						}
						index--;
					} while (index >= 0);
				}

				//オフセット値のクリア
				Offset = Point.Empty;

				// The exact type is compared, so a subclass of ElectricWire takes the OnLine
				// branch instead.
				if (entity.GetType() == typeof(ElectricWire))
				{
					ElectricWire electricWire = (ElectricWire)entity;
					// For a wire the parameter names the passed center points of the line number
					// chosen by GetElectricWireLinkNo, not a fraction along the route.
					suffix = PrmName.get_PassLinkedCenterPoints(GetElectricWireLinkNo(electricWire));
				}
				else
				{
					var interpolater = GetRouteProjectInterpolater(OwnerDrawingSurface, entity, point);

					// The projected parameter is embedded in the name, e.g. 0.25 gives
					// "OnLine[0.25]".
					suffix = "OnLine[" + interpolater + "]";
				}
				AddLinkageItemWithExternal("RouteInfomationLink", entity, suffix, null);

				// positionLink is set before UpdateRouteData so that the refresh sees the new
				// link.
				positionLink = true;
				UpdateRouteData();

				// RemoveOtherRouteInfomation receives the same entity and suffix that were just
				// written.
				RemoveOtherRouteInfomation(entity, suffix);
			}
			else
			{
				// On failure Offset is kept as it was, whereas the two-argument overload clears
				// Offset in both branches.
				UpdateRouteData();
			}
		}

		/// <summary>
		/// 経路情報文字にリンク情報を設定する。
		/// </summary>
		/// <param name="externalID">リンクエンティティの外部ID。</param>
		/// <param name="linkID">リンクエンティティのID。</param>
		public void SetRouteLink(uint externalID, uint linkID)
		{
			// Same linking steps as the overload above, but the anchor is always the middle of the
			// route and no point is needed.
			Backup();
			ExternalLinkID = externalID;
			LinkID = linkID;

			DbEntity entity = FindEntity(externalID, linkID);
			IRoute iRoute = GetIRoute(entity);
			if (entity != null && iRoute != null)
			{
				//引き出し線リンク情報、取り回し装飾リンク情報、引用リンク情報以外のリンク情報を削除
				DeleteStartsWithExternalLinkageItem("RouteInfomationLink", null);

				//残っている経路情報リンクを削除
				int index = CountLinkageItem() - 1;
				if (index >= 0)
				{
					do
					{
						LinkageItem link = GetLinkageItem(index);
						if (link != null && link.Name.StartsWith("RouteInfomationLink"))
						{
							DeleteLinkageItem(link.Name);
						}
						index--;
					} while (index >= 0);
				}

				//オフセット値のクリア
				Point pt = Point.Empty;
				Offset = pt;

				//挿入位置は中心に。
				String suffix = "OnLine" + "[0.5]";
				// "OnLine[0.5]" anchors the text halfway along the route. For example, a route
				// from (0,0) to (10,0) would place it at (5,0).
				AddLinkageItemWithExternal("RouteInfomationLink", entity, suffix, null);

				positionLink = true;
				UpdateRouteData();

				RemoveOtherRouteInfomation(entity, suffix);
			}
			else
			{
				// Offset is cleared even when the link cannot be made.
				Point pt = Point.Empty;
				Offset = pt;

				UpdateRouteData();
			}
		}

		/// <summary>
		/// 経路への挿入位置と経路情報文字の配置を調整する。
		/// </summary>
		/// <param name="selectPoint">入力された位置。</param>
		/// <param name="angle">字の角度</param>
		/// <param name="drawingSurface">Drawing surface</param>
		/// <param name="xVector">経路のXVector</param>
		public virtual void SetOffset(Math.Point selectPoint, double angle, IDrawingSurface drawingSurface, Math.Point xVector)
		{
			// If the base link does not resolve to an Entity, the method returns without changing
			// anything.
			var dbEntity = GetBaseLinkEntity();
			if (dbEntity is Entity entity)
			{
				// bPoint is the picked point in drawing-surface coordinates, while BasePoint keeps
				// the model-space value.
				Point bPoint = selectPoint * drawingSurface.TransformMatrix;
				BasePoint = selectPoint;

				//三次元経路の場合は文字列の回転だけで変位ベクトル算出
				bool analog = false;
				if (GetIRoute(entity) is object)
				{
					var sp = new Point();
					var ep = new Point();
					GetRouteEdgePoint(entity, ref sp, ref ep);
					sp *= drawingSurface.TransformMatrix;
					ep *= drawingSurface.TransformMatrix;
					Point crossPoint = new Point();
					// Both ends share one XY position, as in a vertical riser, so the crossing is
					// that XY point at the picked Z. analog then makes the offset follow only the
					// text direction.
					if (sp.IsNearXY(ep))
					{
						crossPoint = new Point(sp.X, sp.Y, bPoint.Z);
						analog = true;
					}
					else
					{
						// Z is dropped so that the crossing is found in plan.
						sp.Z = 0;
						ep.Z = 0;
						// rup is the text direction: xVector rotated about Z by angle. Adding 90
						// below gives the perpendicular direction.
						var rup = xVector * Matrix.RotationZ(angle);
						Point endPoint = bPoint + rup;
						// 引出線が経路と並行な場合は垂直方向で再計算
						if (!Line.GetCrossPointXY(sp, ep, bPoint, endPoint, true, ref crossPoint))
						{
							rup = xVector * Matrix.RotationZ(angle + 90);
							var vertPoint = bPoint + rup;
							if (!Line.GetCrossPointXY(sp, ep, bPoint, vertPoint, true, ref crossPoint))
							{
								// それでもだめならリンクしない
								GC.KeepAlive(this);
								// If there is no crossing in either direction, the method returns
								// before any linkage item or Offset is written. BasePoint is
								// already selectPoint at this point.
								return;
							}
						}
					}
					// The parameter stays 0 for a route collapsed to a point, which gives
					// "OnLine[0]".
					double interpolater = 0D;
					if (!sp.IsNearXY(ep))
					{
						// The same value is later passed to Line.Lerp(start, end, …), so it acts
						// as the fraction along the route. For example, 0.4 on (0,0)–(10,0) yields
						// (4,0).
						interpolater = Line.GetProjectInterpolaterXY(sp, ep, crossPoint);
					}
					var suffix = "OnLine" + "[" + interpolater + "]";
					AddLinkageItemWithExternal("RouteInfomationLink", entity, suffix, null);

					// For a frame route the anchor comes from the route geometry itself, and an
					// arc route also supplies the direction in Vector.
					if (IsLinkedFrameRoute() == true)
					{
						//配管部材。配点・方向を取って外部の配点・方向を適用する。
						if (IsLinkedFrameArcRoute() == true)
						{
							var pt = new Point();
							var dt = new Point();
							GetFrameRouteBasePoint(entity, interpolater, ref pt, ref dt);
							BasePoint = pt;
							Vector = dt;
						}
						else
						{
							Point start = new Point();
							Point end = new Point();
							GetRouteEdgePoint(entity, ref start, ref end);
							Point p = Line.Lerp(start, end, interpolater);
							BasePoint = p;
						}
					}
					else
					{
						string outValue = null;
						string suffix2 = "]";
						// For other routes the entity is asked for a parameter with the same
						// "OnLine[t]" name. It is parsed as a point and shifted by the external
						// base point. If it is empty, BasePoint stays selectPoint.
						entity.GetParameter("OnLine" + "[" + interpolater + suffix2, ref outValue);
						if (string.IsNullOrEmpty(outValue) == false)
						{
							Point plus = GetExternalBasePoint(entity);
							Point bp = Point.Parse(outValue) + plus;
							BasePoint = bp;
						}
					}
				}
				else
				{
					bool basePointFound = false;
					// A sleeve gets a midpoint link but leaves basePointFound false, so its anchor
					// comes from the fallback below.
					if (entity is ISleeve)
					{
						//スリーブであれば中央を返す
						AddLinkageItemWithExternal("RouteInfomationLink", entity, "OnLine" + "[0.5]", null);
					}
					else if (entity.GetType() == typeof(ElectricWire))
					{
						ElectricWire electricWire = (ElectricWire)entity;
						// Here the wire line number is picked from selectPoint.
						String suffix = PrmName.get_PassLinkedCenterPoints(electricWire.GetRouteInfomationLinkLineNo(selectPoint));
						AddLinkageItemWithExternal("RouteInfomationLink", entity, suffix, null);

						string outValue = null;
						// If the wire has no parameter with this name, basePointFound stays false
						// and the fallback below sets the anchor.
						if (electricWire.GetParameter(suffix, ref outValue) == true)
						{
							Point plus = GetExternalBasePoint(electricWire);
							Point bp = Point.Parse(outValue) + plus;
							BasePoint = bp;
							basePointFound = true;
						}
					}
					else
					{
						//引出線先端のリンクではなく、ベースポイントのリンクに
						AddLinkageItemWithExternal("RouteInfomationLink", entity, "BasePoint", null);
					}

					if (basePointFound == false)
					{
						// An IRouteInfomation entity provides its own anchor, which depends on
						// UseConnectCenter.
						if (entity is IRouteInfomation)
						{
							Point tmp2 = ((IRouteInfomation)entity).GetRouteInfomationBasePoint(UseConnectCenter);
							BasePoint = tmp2;
						}
						else
						{
							Point tmp2 = entity.BasePoint;
							BasePoint = tmp2;
						}
					}
				}

				// In the analog case the picked point is projected onto the line through the
				// anchor along the text direction, then transformed back. The text therefore
				// shifts only along its own direction, and the picked Z is kept.
				if (analog == true)
				{
					// 文字列方向のベクトル
					Point ofp = xVector * Matrix.RotationZ(angle);
					var ofPoint = BasePoint * drawingSurface.TransformMatrix + ofp;
					// 交点を求める
					Point afPoint = Line.ProjectXY(BasePoint * drawingSurface.TransformMatrix, ofPoint, bPoint);
					afPoint.Z = bPoint.Z;
					// 文字列の変位ベクトルを求める
					Offset = (afPoint * drawingSurface.TransformReverseMatrix) - BasePoint;
				}
				else
				{
					Point tmpw = BasePoint;
					// Otherwise Offset is the plain difference: for BasePoint (10,0) and
					// selectPoint (13,4), Offset is (3,4).
					Point tmp = selectPoint - tmpw;

					Offset = tmp;
				}

				Point tt = Offset;
				// The unit direction of the offset, (0.6,0.8) in that example, tells
				// ChangeBaseEntityFarSide which side the text lies on.
				Point tmpw2 = tt.UnitVector();

				ChangeBaseEntityFarSide(drawingSurface, tmpw2, true);
				UpdateAlignment();
				AutoAdjustment = true;

				// Lead-line sorting runs last, after alignment has been updated and AutoAdjustment
				// set.
				SortLeadLineEntity();
			}
		}

		/// <summary>
		/// 経路への挿入位置と経路情報文字の配置を調整する。
		/// </summary>
		/// <param name="selectPoint">入力された位置。</param>
		public virtual void SetOffset(Math.Point selectPoint)
		{
			// Unlike the overload above, this one uses no surface transform and has no analog
			// case. Offset is always selectPoint minus the final BasePoint.
			Entity entity = GetBaseLinkEntity() as Entity;
			IRouteInfomation iRouteInfomation = entity as IRouteInfomation;
			String suffix = null;
			String outValue = null;
			if (entity != null)
			{
				BasePoint = selectPoint;

				IRoute iRoute = GetIRoute(entity);
				if (iRoute != null)
				{
					if (entity.GetType() == typeof(ElectricWire))
					{
						ElectricWire electricWire = (ElectricWire)entity;
						// A wire that is a route takes its line number from GetElectricWireLinkNo;
						// a wire without a route uses selectPoint instead.
						String suffix2 = PrmName.get_PassLinkedCenterPoints(GetElectricWireLinkNo(electricWire));
						AddLinkageItemWithExternal("RouteInfomationLink", entity, suffix2, null);

						outValue = null;
						if (electricWire.GetParameter(suffix2, ref outValue) == true)
						{
							Point plus = GetExternalBasePoint(electricWire);
							Point bp = Point.Parse(outValue) + plus;
							BasePoint = bp;
						}
					}
					else
					{
						// The projection uses OwnerDrawingSurface, not a surface passed in by the
						// caller.
						double interpolater = GetRouteProjectInterpolater(OwnerDrawingSurface, entity, selectPoint);
						suffix = "OnLine" + "[" + interpolater + "]";
						AddLinkageItemWithExternal("RouteInfomationLink", entity, suffix, null);

						if (IsLinkedFrameArcRoute() == true)
						{
							Point pt = new Point();
							Point dt = new Point();
							GetFrameRouteBasePoint(entity, interpolater, ref pt, ref dt);
							BasePoint = pt;
							Vector = dt;
						}
						else
						{
							Point start = new Point();
							Point end = new Point();
							if (GetRouteEdgePoint(entity, ref start, ref end) == true)
							{
								Point p = Line.Lerp(start, end, interpolater);
								BasePoint = p;
							}
							else
							{
								// If the route end points cannot be obtained, the anchor is the
								// picked point itself, so Offset becomes zero.
								BasePoint = selectPoint;
							}
						}
					}
				}
				else if (entity.GetType() == typeof(ElectricWire))
				{
					ElectricWire electricWire = (ElectricWire)entity;
					suffix = PrmName.get_PassLinkedCenterPoints(electricWire.GetRouteInfomationLinkLineNo(selectPoint));
					AddLinkageItemWithExternal("RouteInfomationLink", entity, suffix, null);

					outValue = null;
					if (electricWire.GetParameter(suffix, ref outValue) == true)
					{
						Point plus = GetExternalBasePoint(electricWire);
						Point bp = Point.Parse(outValue) + plus;
						BasePoint = bp;
					}
				}
				else
				{
					AddLinkageItemWithExternal("RouteInfomationLink", entity, "BasePoint", null);

					if (iRouteInfomation is object)
					{
						Point tmp2 = iRouteInfomation.GetRouteInfomationBasePoint(UseConnectCenter);
						BasePoint = tmp2;
					}
					else
					{
						Point tmp2 = entity.BasePoint;
						BasePoint = tmp2;
					}

					Point exBP = GetExternalBasePoint(entity);
					// The entity-relative anchor is moved into the same space as the other
					// branches by adding the external base point.
					Point tmpw = BasePoint + exBP;
					BasePoint = tmpw;
				}

				Point tmpw2 = BasePoint;
				Point tmp = selectPoint - tmpw2;

				// Example: an anchor at (2,2) and a pick at (2,7) give Offset (0,5).
				Offset = tmp;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 引出線のリンク情報をリストの先頭に独自設定する。
		/// </summary>
		/// <param name="externalID">外部ID。</param>
		/// <param name="id">ID。</param>
		/// <param name="base">基点。</param>
		public virtual void AddLeadLineEntity(uint externalID, uint id, Point @base)
		{
			// Both lists are created on demand so that the code below can index them.
			Backup();
			if (externalLeadLineEntIDs == null)
			{
				externalLeadLineEntIDs = new List<uint>();
			}
			if (leadLineEntIDs == null)
			{
				leadLineEntIDs = new List<uint>();
			}
			// An id of 0, or a pair that is already in the lists, leaves everything as it was
			// apart from Backup and list creation.
			if (id != 0 && ContainsLeadLineEntIDs(externalID, id) == false)
			{
				DbEntity entity = FindEntity(externalID, id);
				IRoute iRoute = GetIRoute(entity);
				if (entity != null)
				{
					if (iRoute != null)
					{
						if (ForStandPipe == false)
						{
							// For a route that is not a stand pipe, the new pair is not appended
							// here. SetLeadLineIDByFarDistanceOrder receives the base point and
							// entity, and SetLeadLineIDByHigherOrder may reorder the lists
							// afterwards.
							SetLeadLineIDByFarDistanceOrder(@base, entity);
							if (IsLeadLineIDByHigherOrder(OwnerDrawingSurface) == true)
							{
								SetLeadLineIDByHigherOrder(OwnerDrawingSurface);
							}
						}
						else
						{
							externalLeadLineEntIDs.Add(externalID);
							leadLineEntIDs.Add(id);
						}
					}
					else
					{
						externalLeadLineEntIDs.Add(externalID);
						leadLineEntIDs.Add(id);
					}

					//リスト先頭の引出し線ベースポイントを配置ベースポイントにする
					List<uint> exIDs = externalLeadLineEntIDs;
					List<uint> ids = leadLineEntIDs;

					// The first pair in the lists decides the anchor, and it need not be the
					// entity just added.
					Entity ent = FindEntity(exIDs[0], ids[0]) as Entity;
					IRoute route = GetIRoute(ent);
					if (ent is object)
					{
						Point exBasePoint;
						if (route is object)
						{
							var exBasePoint2 = GetExternalBasePoint(ent);
							Point endPoint2 = route.EndPoint + exBasePoint2;
							exBasePoint2 = GetExternalBasePoint(ent);
							// The base point is projected onto the route segment after both ends
							// are shifted by the external base point.
							var p = Line.Project(route.StartPoint + exBasePoint2, endPoint2, @base);

							var tmp2 = @base - BasePoint;
							// This Offset is computed against the previous BasePoint and is
							// interim. SetOffset(@base) then recomputes both BasePoint and Offset
							// from the current link.
							Offset = tmp2;

							BasePoint = p;
							SetOffset(@base);
						}
						else
						{
							//スタンド
							if (ent is FacilityEntity fent)
							{
								// subStringFormat is captured before BasePoint is assigned. For
								// circuit number text it is put back afterwards, so any change
								// made to it during the assignment is undone.
								var oldF = subStringFormat;
								// A stand with both chained items 1 and 2 present is anchored
								// through GetRouteInfomationBasePoint; otherwise its own base
								// point is used.
								if ((fent.get_ChainedItem(1) is object) && (fent.get_ChainedItem(2) is object))
								{
									exBasePoint = GetExternalBasePoint(fent);
									var p = fent.GetRouteInfomationBasePoint(UseConnectCenter) + exBasePoint;
									BasePoint = p;
									if (IsCircuitNumberText())
									{
										subStringFormat = oldF;
									}
								}
								else
								{
									exBasePoint = GetExternalBasePoint(ent);
									var p = ent.BasePoint + exBasePoint;
									BasePoint = p;
									if (IsCircuitNumberText())
									{
										subStringFormat = oldF;
									}
								}
							}
							else if (entity.GetType() == typeof(ElectricWire))
							{
								// This branch tests and uses the newly added entity rather than
								// ent.
								ElectricWire electricWire = (ElectricWire)entity;
								var old = subStringFormat;

								exBasePoint = GetExternalBasePoint(electricWire);
								// The base is converted into the wire's frame by subtracting the
								// external base point, mapped to a link point, and then shifted
								// back.
								var p = @base - exBasePoint;

								p = electricWire.GetRouteInfomationLinkPoint(OwnerDrawingSurface, p) + exBasePoint;
								BasePoint = p;
								subStringFormat = old;
							}
							else
							{
								exBasePoint = GetExternalBasePoint(ent);
								var p = ent.BasePoint + exBasePoint;
								BasePoint = p;
							}
						}
					}

					CreateStringFormat();

					//引出線先端リンク情報の追加
					var suffix = "(" + (leadLineEntIDs.Count - 1) + ")";
					AddLinkageItemWithExternal("RouteInfomationLink" + suffix, entity, null, null);

					//経路情報リンクがなければ付与
					uint tmpExID = 0;
					// The main link is added only when none exists. A wire gets a
					// passed-center-points parameter, and other entities get a null one.
					if (GetLinkageItemWithExternal("RouteInfomationLink", ref tmpExID) == null)
					{
						if (entity.GetType() == typeof(ElectricWire))
						{
							ElectricWire electricWire = (ElectricWire)entity;
							AddLinkageItemWithExternal("RouteInfomationLink", entity, PrmName.get_PassLinkedCenterPoints(GetElectricWireLinkNo(electricWire)), null);
						}
						else
						{
							AddLinkageItemWithExternal("RouteInfomationLink", entity, null, null);
						}
					}
				}
				else
				{
					// Not found: the method returns, although the lists may already have been
					// created above.
					GC.KeepAlive(this);
					return;
				}
			}
		}

		/// <summary>
		/// 引出線のリンク情報をリストの末尾に設定する。
		/// </summary>
		/// <param name="externalID">外部ID。</param>
		/// <param name="id">ID。</param>
		public virtual void AddLeadLineEntity(uint externalID, uint id)
		{
			Backup();
			if (externalLeadLineEntIDs == null)
			{
				externalLeadLineEntIDs = new List<uint>();
			}
			if (leadLineEntIDs == null)
			{
				leadLineEntIDs = new List<uint>();
			}
			if (id != 0)
			{
				// Re-adding the pair that is the current main link clears LinkID and appends the
				// pair directly, without reordering and without moving the anchor.
				if (ExternalLinkID == externalID && LinkID == id)
				{
					LinkID = 0;
					externalLeadLineEntIDs.Add(externalID);
					leadLineEntIDs.Add(id);
				}
				else if (ContainsLeadLineEntIDs(externalID, id) == false)
				{
					Entity entity = FindEntity(externalID, id) as Entity;
					IRoute iRoute = GetIRoute(entity);
					// The reference is the text's current position, BasePoint plus Offset, rather
					// than a point from the caller.
					Point base1 = BasePoint + Offset;
					if (entity != null)
					{
						if (iRoute != null)
						{
							if (ForStandPipe == false)
							{
								SetLeadLineIDByFarDistanceOrder(base1, entity);
								if (IsLeadLineIDByHigherOrder(OwnerDrawingSurface) == true)
								{
									SetLeadLineIDByHigherOrder(OwnerDrawingSurface);
								}
							}
							else
							{
								externalLeadLineEntIDs.Add(externalID);
								leadLineEntIDs.Add(id);
							}
						}
						else
						{
							externalLeadLineEntIDs.Add(externalID);
							leadLineEntIDs.Add(id);
						}

						//引き出し線の並び順の先頭にあるものを優先する
						List<uint> exIDs = externalLeadLineEntIDs;
						List<uint> ids = leadLineEntIDs;
						Entity ent = FindEntity(exIDs[0], ids[0]) as Entity;
						IRoute route = GetIRoute(ent);
						if (ent is object)
						{
							if (route is object)
							{
								var exBasePoint2 = GetExternalBasePoint(ent);
								Point endPoint2 = route.EndPoint + exBasePoint2;
								exBasePoint2 = GetExternalBasePoint(ent);
								var p = Line.Project(route.StartPoint + exBasePoint2, endPoint2, base1);

								// Offset is set so that BasePoint plus Offset still equals base1,
								// which keeps the text in place. For example, base1 (5,3)
								// projected to p (5,0) gives Offset (0,3).
								var tmp2 = base1 - p;
								Offset = tmp2;

								BasePoint = p;
							}
							else
							{
								//スタンドの場合の処理追加
								if (ent is FacilityEntity fentity)
								{
									if ((fentity.get_ChainedItem(1) is object) && (fentity.get_ChainedItem(2) is object))
									{
										// The stand anchor is the midpoint of chained items 1 and
										// 2. For example, (0,0) and (0,4) give (0,2).
										var centerPoint = (fentity.get_ChainedItem(1).Point + fentity.get_ChainedItem(2).Point) * 0.5;
										BasePoint = centerPoint;
									}
									else
									{
										BasePoint = ent.BasePoint;
									}

								}
								else
								{

									BasePoint = ent.BasePoint;
								}
								// The external base point is added after the anchor is chosen.
								// Offset is left unchanged here, so the text moves along with the
								// new anchor.
								var exBasePoint = GetExternalBasePoint(ent);
								var p = BasePoint + exBasePoint;
								BasePoint = p;
							}
						}

						CreateStringFormat();

						//引出線先端リンク情報の追加
						var suffix = "(" + (leadLineEntIDs.Count - 1) + ")";
						AddLinkageItemWithExternal("RouteInfomationLink" + suffix, entity, null, null);
					}
					else
					{
						GC.KeepAlive(this);
						return;
					}

				}
				// Also reached when the pair was already in the lists.
				GC.KeepAlive(this);
			}

		}

		/// <summary>
		/// <see cref="LeadLineOffset"/>をEmptyにする。
		/// </summary>
		public void ResetLeadLineOffset()
		{
			Point pt = Point.Empty;
			// Both the lead-line offset and the moved lead-line vector are cleared together.
			LeadLineOffset = pt;
			Point empty = Point.Empty;
			MovedLeadLineVector = empty;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 書式付き文字列を書き換える。
		/// </summary>
		/// <param name="title">書き換える文字列部分のマークアップ要素。</param>
		/// <param name="replacetext">置き換えする文字列表示。</param>
		public virtual void ReplaceFormat(string title, string replacetext)
		{
			Backup();

			string stringFormat = OriginFormat;
			// Each occurrence of title replaces its whole enclosing {#Link#}…{#/Link#} block, tags
			// included.
			int findIndex = stringFormat.IndexOf(title);
			if (findIndex >= 0)
			{
				do
				{
					// Searching backward from the title finds the nearest opening tag before it,
					// and the forward search finds the next closing tag.
					int startIndex = stringFormat.LastIndexOf("{#Link#}", findIndex);
					int endIndex = stringFormat.IndexOf("{#/Link#}", findIndex);
					if (startIndex < 0 || endIndex < 0)
					{
						// An unmatched tag stops the loop, and whatever was replaced up to then is
						// still saved.
						break;
					}

					// The 9 is the length of "{#/Link#}". For example, "a{#Link#}X{#/Link#}b" with
					// title "X" and replacement "Y" becomes "aYb".
					stringFormat = stringFormat.Remove(startIndex, endIndex - startIndex + 9);
					stringFormat = stringFormat.Insert(startIndex, replacetext);
					// The search restarts from the beginning after each replacement.
					findIndex = stringFormat.IndexOf(title);
				} while (findIndex >= 0);
			}

			// The result is assigned back even when nothing was replaced.
			OriginFormat = stringFormat;
		}

		/// <summary>
		/// 文字列を更新する。
		/// </summary>
		/// <param name="linkageName">更新する文字列部分の情報転送に保存されている名称。</param>
		public virtual void UpdateString(String linkageName)
		{
			// For pure route text or a stand pipe, the format is rebuilt first, with
			// stopLinkUpdate set only for the duration of that call.
			if (IsPureRouteInfomationText() == true || ForStandPipe == true)
			{
				stopLinkUpdate = true;
				CreateStringFormat();
				stopLinkUpdate = false;
			}
			StringCollection strings = new StringCollection();
			StringCollection titles = new StringCollection();
			StringCollection texts = new StringCollection();
			StringCollection prompts = new StringCollection();
			StringCollection suffixes = new StringCollection();

			// The format is split into five parallel collections, with one entry per segment at
			// the same index in each.
			StringConvert.DivStringFormat(StringFormat, strings, titles, texts, prompts, suffixes);
			for (int i = 0; i < suffixes.Count; i++)
			{
				String str = strings[i];
				if (str != null)
				{
					// A null or empty linkageName matches every segment.
					if (str == linkageName
						|| string.IsNullOrEmpty(linkageName) == true)
					{
						String text = titles[i];
						String prompt = texts[i];
						String suffix = prompts[i];
						String output = suffixes[i];
						// The local names are offset from the collections they come from, but
						// values return to the collection they were read from.
						if (IsChangeLinkageValue(ref str, ref text, ref prompt, ref suffix, ref output) == true)
						{
							strings[i] = str;
							titles[i] = text;
							texts[i] = prompt;
							prompts[i] = suffix;
							suffixes[i] = output;

							Backup();
							// Backup runs once for each changed segment. The markup is joined from
							// all five parts, while the displayed text is joined from the output
							// parts alone and passed through ReviceString.
							stringFormat = StringConvert.JoinStringFormat(strings, titles, texts, prompts, suffixes);
							ValleLia.Drawing.Text.Setting setting = primitive.Setting;
							setting.String = ReviceString(StringConvert.JoinStringFormat(suffixes));
							primitive.Setting = setting;
						}
					}
				}
			}

			// The three sub-formats are refreshed afterwards with the same linkage name.
			UpdateSubString(linkageName);
		}

		/// <summary>
		/// SubStringFormatを使って内容を更新する。
		/// </summary>
		/// <param name="linkageName"></param>
		public void UpdateSubString(string linkageName)
		{
			StringCollection strings1 = new StringCollection();
			StringCollection titles1 = new StringCollection();
			StringCollection texts1 = new StringCollection();
			StringCollection prompts1 = new StringCollection();
			StringCollection suffixes1 = new StringCollection();
			String str1 = null;
			String entityID1 = null;
			String prompt1 = null;
			String suffix1 = null;
			String output1 = null;

			// The same split, refresh and join procedure is applied to each of the three
			// sub-formats in turn. Only their fields change; the primitive's text is not updated
			// here.
			StringConvert.DivStringFormat(SubStringFormat, strings1, titles1, texts1, prompts1, suffixes1);
			for (int i = 0; i < suffixes1.Count; i++)
			{
				str1 = strings1[i];
				if (str1 != null)
				{
					if (str1 == linkageName
						|| string.IsNullOrEmpty(linkageName) == true)
					{
						entityID1 = titles1[i];
						prompt1 = texts1[i];
						suffix1 = prompts1[i];
						output1 = suffixes1[i];
						if (IsChangeLinkageValue(ref str1, ref entityID1, ref prompt1, ref suffix1, ref output1) == true)
						{
							strings1[i] = str1;
							titles1[i] = entityID1;
							texts1[i] = prompt1;
							prompts1[i] = suffix1;
							suffixes1[i] = output1;

							Backup();
							subStringFormat = StringConvert.JoinStringFormat(strings1, titles1, texts1, prompts1, suffixes1);
						}
					}
				}
			}

			StringCollection strings2 = new StringCollection();
			StringCollection titles2 = new StringCollection();
			StringCollection texts2 = new StringCollection();
			StringCollection prompts2 = new StringCollection();
			StringCollection suffixes2 = new StringCollection();
			String str2 = null;
			String entityID2 = null;
			String prompt2 = null;
			String suffix2 = null;
			String output2 = null;

			StringConvert.DivStringFormat(SubString2Format, strings2, titles2, texts2, prompts2, suffixes2);
			for (int i = 0; i < suffixes2.Count; i++)
			{
				str2 = strings2[i];
				if (str2 != null)
				{
					if (str2 == linkageName
						|| string.IsNullOrEmpty(linkageName) == true)
					{
						entityID2 = titles2[i];
						prompt2 = texts2[i];
						suffix2 = prompts2[i];
						output2 = suffixes2[i];
						if (IsChangeLinkageValue(ref str2, ref entityID2, ref prompt2, ref suffix2, ref output2) == true)
						{
							strings2[i] = str2;
							titles2[i] = entityID2;
							texts2[i] = prompt2;
							prompts2[i] = suffix2;
							suffixes2[i] = output2;

							Backup();
							subString2Format = StringConvert.JoinStringFormat(strings2, titles2, texts2, prompts2, suffixes2);
						}
					}
				}
			}

			StringCollection strings3 = new StringCollection();
			StringCollection titles3 = new StringCollection();
			StringCollection texts3 = new StringCollection();
			StringCollection prompts3 = new StringCollection();
			StringCollection suffixes3 = new StringCollection();
			String str3 = null;
			String entityID3 = null;
			String prompt3 = null;
			String suffix3 = null;
			String output3 = null;

			StringConvert.DivStringFormat(SubString3Format, strings3, titles3, texts3, prompts3, suffixes3);
			for (int i = 0; i < suffixes3.Count; i++)
			{
				str3 = strings3[i];
				if (str3 != null)
				{
					if (str3 == linkageName
						|| string.IsNullOrEmpty(linkageName) == true)
					{
						entityID3 = titles3[i];
						prompt3 = texts3[i];
						suffix3 = prompts3[i];
						output3 = suffixes3[i];
						if (IsChangeLinkageValue(ref str3, ref entityID3, ref prompt3, ref suffix3, ref output3) == true)
						{
							strings3[i] = str3;
							titles3[i] = entityID3;
							texts3[i] = prompt3;
							prompts3[i] = suffix3;
							suffixes3[i] = output3;

							Backup();
							subString3Format = StringConvert.JoinStringFormat(strings3, titles3, texts3, prompts3, suffixes3);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 冷媒サイズ名を含む場合に文字列を更新する。
		/// </summary>
		public void UpdateStringForRefrigerantSizeName()
		{
			StringCollection strings = new StringCollection();
			StringCollection titles = new StringCollection();
			StringCollection texts = new StringCollection();
			StringCollection prompts = new StringCollection();
			StringCollection suffixes = new StringCollection();
			StringConvert.DivStringFormat(StringFormat, strings, titles, texts, prompts, suffixes);
			// The third collection is scanned for any of the four size-related names.
			for (int i = 0; i < texts.Count; i++)
			{
				string str = texts[i];
				if (str == "FormatedString.RefrigerantSizeName"
				 || str == "FormatedString.RefrigerantSizeNameInCircle"
				 || str == "FormatedString.FormatedSize"
				 || str == "FormatedString.FormatedSizeNoUnit")
				{
					// One match is enough to trigger a full refresh of every segment, so the scan
					// stops there.
					UpdateString(null);
					break;
				}
			}
		}

		/// <summary>
		/// 取り回し装飾矢印間隔を更新する。
		/// </summary>
		public virtual void UpdateExtendedDecorationSpace()
		{
			// Spacing is clamped so that six spaces fit inside the decoration. Only circuit number
			// text with dual-line decoration, and blink partition text, are affected.
			if (IsCircuitNumberText())
			{
				if (IsDualLineExtendedDecorationType() == true)
				{
					if ((IsCircleExtendedDecorationType() == false) && (IsTriangleExtendedDecorationType() == false))
					{
						// For rectangular shapes the smaller of width and height is the limit. For
						// example, W 12, H 9 and space 2 give 12 > 9, so the space becomes 1.5,
						// rounded by Calc.RoundEntity.
						var minSize = System.Math.Min(ExtendedDecorationSizeW, ExtendedDecorationSizeH);
						if (ExtendedDecorationSpace * 6.0 > minSize)
						{
							ExtendedDecorationSpace = Calc.RoundEntity(minSize / 6.0);
						}
					}
					else
					{
						// Circle and triangle shapes are limited by the single
						// ExtendedDecorationSize. For example, size 6 and space 2 give 12 > 6, so
						// the space becomes 1.
						var size = ExtendedDecorationSpace * 6.0;
						if (size > ExtendedDecorationSize)
						{
							ExtendedDecorationSpace = Calc.RoundEntity(ExtendedDecorationSize / 6.0);
						}
					}
				}
			}
			else if (IsBlinkPartitionText())
			{
				if (IsCircleExtendedDecorationTypeForBlinkPartition())
				{
					// Here the circle shape also uses the single size, and the other shapes use
					// the smaller side below.
					var size = ExtendedDecorationSpace * 6.0;
					if (size > ExtendedDecorationSize)
					{
						ExtendedDecorationSpace = Calc.RoundEntity(ExtendedDecorationSize / 6.0);
					}
				}
				else
				{
					var minSize = System.Math.Min(ExtendedDecorationSizeW, ExtendedDecorationSizeH);
					if (ExtendedDecorationSpace * 6.0 > minSize)
					{
						ExtendedDecorationSpace = Calc.RoundEntity(minSize / 6.0);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 書式付き文字列を作成する。
		/// </summary>
		public virtual void CreateStringFormat()
		{
			// Backup precedes the rebuild of the format from GetStringFormat.
			Backup();
			StringFormat = GetStringFormat();
		}

		/// <summary>
		/// 表示文字列を最新の状態に更新する。
		/// </summary>
		public virtual void UpdateDisplayText()
		{
			// Refreshes every segment, because a null name matches all of them.
			UpdateString(null);
		}

		/// <summary>
		/// 回路番号文字の古いリンク情報を新しい形式に変換する。
		/// </summary>
		public void ConvertCircuitNumberTextLink03010002()
		{
			// Backup(true) is called before the conversion.
			Backup(true);

			if (GetLinkageItems() is object)
			{
				uint exID = 0;
				// exID receives the external ID that belongs to the main link item.
				LinkageItem linkageItem = GetLinkageItemWithExternal("RouteInfomationLink", ref exID);
				if (linkageItem is object)
				{
					DbEntity entity = FindEntity(exID, linkageItem.ID);
					if (entity is object)
					{
						//先に回路番号用を消さないと冗長なリンク情報に合わせて引き出し線が書かれてしまう
						DeleteLinkageItemWithExternal("RouteInfomationLink");
						// The lead-line item at index 0 points at the same entity, and the main
						// link is then re-added with its original name and parameters.
						AddLinkageItemWithExternal("RouteInfomationLink(0)", entity, null, null);
						AddLinkageItemWithExternal(linkageItem.Name, entity, linkageItem.Parameter1, linkageItem.Parameter2);

						// The lists are reset to a single entry with external ID 0 and the old
						// link's ID.
						externalLeadLineEntIDs = new List<uint>();
						externalLeadLineEntIDs.Add(0);

						leadLineEntIDs = new List<uint>();
						leadLineEntIDs.Add(linkageItem.ID);

						// The stored link ID field is cleared, since the entity is now reached
						// through the lead-line list.
						linkID = 0;
					}
				}
			}
		}

		/// <summary>
		/// 古い経路情報文字を古い版で保存する。
		/// </summary>
		public void DownConvertCircuitNumberTextLink2016()
		{
			// Only circuit number text is converted; other texts are left unchanged.
			if (IsCircuitNumberText())
			{
				Backup(true);
				if (GetLinkageItems() is object)
				{
					//回路番号文字のリンク情報はベースポイントを配置に使っていたので、リンク情報なし扱いにする
					DeleteLinkageItemWithExternal("RouteInfomationLink(0)");

					//2016だとリンク情報の付け方が違うので、置き直し
					if ((leadLineEntIDs != null) && (leadLineEntIDs.Count > 0))
					{
						// If the first lead line has a nonzero external ID, the method returns
						// after deleting item (0) only, and the lists are left as they are.
						if (externalLeadLineEntIDs[0] != 0)
						{
							GC.KeepAlive(this);
							return;
						}

						// The first lead-line ID becomes the main link ID again.
						linkID = leadLineEntIDs[0];
					}

					// The lead-line lists and points are discarded and positionLink is set, so
					// placement goes through the main link alone.
					externalLeadLineEntIDs = null;
					leadLineEntIDs = null;
					positionLink = true;
					leadLinePoints = null;
				}
			}
		}
	}
}
