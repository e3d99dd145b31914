/*
 * Part of the single-line or center-line route entity. It keeps two ID lists and answers route
 * questions mostly by forwarding them to the entities whose IDs are in OnLineIDs. Hide-mark state
 * is a default flag, markHide, plus a list of view IDs for which that flag is inverted. Each
 * method that changes either list calls Backup() before the change. The kind checks forward to
 * GetFirstRoute() and fall back to false, while the route collection methods walk container nodes
 * and turn them into DbEntities through GetEntities. IsSingle(FacilityEntity, Viewport) decides
 * single or double display for a listed entity from viewport-bar settings, external-reference
 * status and finally the entity's own per-viewport flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using static ValleLia.Application;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 単線、中心線を表現するFacilityEntity
	/// </summary>
	public partial class SingleLine : FacilityEntity, IRoute
	{
		/// <summary>
		/// 手書きの単線か否かを判定する
		/// </summary>
		/// <returns>
		/// true: 手書き単線
		/// false: 手書き単線ではない
		/// </returns>
		public bool IsErrorEntity()
		{
			// Returns false only when some listed entity is a route with both chained items 2 and
			// 1 set and its container node finds this line's ID (FindSingleID >= 0). A null list,
			// an empty list or no such entity all give true.
			if (OnLineIDs != null)
			{
				foreach (uint id in OnLineIDs)
				{
					FacilityEntity entity = FindEntity(id) as FacilityEntity;
					if (entity != null && entity.IsRoute())
					{
						if (entity.get_ChainedItem(2) != null && entity.get_ChainedItem(1) != null)
						{
							ContainerNode node = entity.GetContainerNode();
							if (node != null && node.FindSingleID(ID) >= 0)
							{
								return false;
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 指定の平面図の同一リビジョン番号の設備の中で
		/// ハッチングしか使用しないリビジョンを有する設備か判定
		/// </summary>
		/// <param name="viewID"></param>
		/// <returns>
		/// true:ハッチングしか使用しないリビジョンを有する設備
		/// false: その他
		/// </returns>
		public bool IsMarkHide(uint viewID)
		{
			// markHide is the default for every view, and a view ID in markHideViewIDs flips it.
			// Example: markHide false with list {5} gives IsMarkHide(5) true and IsMarkHide(6)
			// false.
			bool rc = this.markHide;
			if (this.markHideViewIDs != null && this.markHideViewIDs.Contains(viewID))
			{
				rc = !this.markHide;
			}
			return rc;
		}

		/// <summary>
		/// 指定の平面図を追加
		/// </summary>
		/// <param name="viewID"></param>
		public void AddHideMarkView(uint viewID)
		{
			// Backup runs before the list is created or extended, so the created list is part of
			// the change.
			Backup();
			if (this.markHideViewIDs == null)
			{
				this.markHideViewIDs = new List<uint>();
			}
			this.markHideViewIDs.Add(viewID);
		}

		/// <summary>
		/// 指定の平面図を削除
		/// </summary>
		/// <param name="viewID"></param>
		public void RemoveHideMarkView(uint viewID)
		{
			// When the list was never created there is nothing to remove, so Backup is skipped as
			// well.
			if (this.markHideViewIDs != null)
			{
				Backup();
				this.markHideViewIDs.Remove(viewID);
			}
		}

		/// <summary>
		/// クリア
		/// </summary>
		public void ClearHideMarkView()
		{
			if (this.markHideViewIDs != null)
			{
				Backup();
				this.markHideViewIDs.Clear();
			}
		}

		/// <summary>
		/// 指定の平面図を反転
		/// </summary>
		/// <param name="viewID"></param>
		public void ReverseHideMarkView(uint viewID)
		{
			// Toggles membership: a contained ID is removed, and an absent one is added, creating
			// the list if needed. Each call therefore flips IsMarkHide for that view.
			if (this.markHideViewIDs != null && this.markHideViewIDs.Contains(viewID))
			{
				RemoveHideMarkView(viewID);
			}
			else
			{
				AddHideMarkView(viewID);
			}
		}

		/// <summary>
		/// 単線IDを追加
		/// </summary>
		/// <param name="id"></param>
		public void AddOnLineIDs(uint id)
		{
			// Backup runs even when the ID is already present and nothing changes. Duplicates
			// return early, so each ID is held at most once.
			Backup();
			if (OnLineIDs == null)
				OnLineIDs = new List<uint>();
			if (OnLineIDs.Contains(id))
				return;
			OnLineIDs.Add(id);
		}

		/// <summary>
		/// 単線IDを追加
		/// </summary>
		/// <param name="index"></param>
		/// <param name="id"></param>
		public void InsertOnLineIDs(int index, uint id)
		{
			// A duplicate returns before Insert, so the index is not used then. Otherwise
			// List.Insert throws ArgumentOutOfRangeException for a negative index or one greater
			// than Count.
			Backup();
			if (OnLineIDs == null)
				OnLineIDs = new List<uint>();
			if (OnLineIDs.Contains(id))
				return;
			OnLineIDs.Insert(index, id);
		}

		/// <summary>
		/// 単線IDを削除
		/// </summary>
		/// <param name="id"></param>
		public void RemoveOnLineIDs(uint id)
		{
			// Backup runs even when the list is null and nothing is removed.
			Backup();
			if (OnLineIDs != null)
				OnLineIDs.Remove(id);
		}



		/// <summary>
		/// クリア
		/// </summary>
		public void ClearOnLineIDs()
		{
			Backup();
			if (OnLineIDs != null)
				OnLineIDs.Clear();
		}


		/// <summary>
		/// 単線を含む、経路リストを平面図のビューポートIDで取得する。
		/// </summary>
		/// <param name="viewportID">ビューポートID</param>
		/// <returns>平面図の経路リスト</returns>
		public List<uint> GetSingleLineIDs(uint viewportID)
		{
			// An external entity resolves the viewport through the parent database.
			ValleLia.Drawing.Viewport viewport;
			if (IsExternal) viewport = Database.ParentDatabase.Viewports[viewportID];
			else viewport = Database.Viewports[viewportID];
			
			List<uint> ids = new List<uint>();

			// The result keeps OnLineIDs order, and IDs that do not resolve to a FacilityEntity
			// are skipped.
			if (OnLineIDs != null)
			foreach (uint id in OnLineIDs)
			{
				FacilityEntity entity = FindEntity(id) as FacilityEntity;
				if (entity != null)
				{
					//中心線は除く
					if (!entity.IsShowSingleMark() && IsSingle(entity, viewport))
					{
						ids.Add(id);
					}
				}
			}

			return ids;
		}

		/// <summary>
		/// 単線か判定
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="viewport"></param>
		/// <returns></returns>
		private bool IsSingle(FacilityEntity entity, ValleLia.Drawing.Viewport viewport)
		{
			// viewportがnullの場合はバランス計算時なので単線の設定で判断
			if (viewport == null)
			{
				return entity.IsSingle();
			}
			// 属性が単線さや管だった場合
			else if (viewport.IsViewportBar)
			{
				// 単線さや管ビューで全部を複線にするフラグONなら否認
				uint viewID = viewport.ID;
				// Bar views are decided in this order: the shading-document flag for the bar
				// number, then the global AllSingle or AllDouble setting, then, for external
				// entities, the lookups below. Everything else falls back to the bar's base
				// viewport flag.
				if (Database.IsEnableShadingDocumentOfViewportBar(ValleLia.Drawing.Viewport.ToViewportBarNo(viewID)))
					return false;
				// 万能ビットの全部単線
				else if (StaticSettings.DoubleSingleOfViewportBar == StaticSettings.DoubleSingleFlags.AllSingle)
				{
					return true;
				}
				// 万能ビットの全部複線
				else if (StaticSettings.DoubleSingleOfViewportBar == StaticSettings.DoubleSingleFlags.AllDouble)
				{
					return false;
				}
				// 万能ビットで個別の単線さや管が設定されられている場合
				else if (entity.IsExternal)
				{
					// 補間参照ビューポートから設定を読む
					uint baseViewportID = viewport.BaseViewportIDOfViewportBar;
					ValleLia.Drawing.Viewport viewportBase;
					// The database is picked from this line's IsExternal, although the branch is
					// entered on the listed entity's IsExternal.
					if (this.IsExternal)
						viewportBase = Database.ParentDatabase.Viewports[baseViewportID];
					else
						viewportBase = Database.Viewports[baseViewportID];
					if (viewportBase != null)
					{
						// An explicit single or double status for the entity key decides at once.
						// When neither is set, the code falls through to the external base
						// viewport.
						if (viewportBase.ExternalDoubleSingleStatus.IsSingle(entity.EntityKey))
						{
							return true;
						}
						else if (viewportBase.ExternalDoubleSingleStatus.IsDouble(entity.EntityKey))
						{
							return false;
						}
					}

					//--------------------------
					// 外部参照
					//--------------------------
					// 参照先
					ValleLia.Drawing.Viewport baseViewport = viewport.ExternalBaseViewport;
					if (baseViewport != null)
					{
						return entity.IsSingle(baseViewport.ID);
					}
					// 外部参照の設備の設定
					ExternalReferenceSetting.Item settingItem = entity.ExternalSettingItem;
					if (settingItem != null)
					{
						uint referenceViewportID = settingItem.ReferenceViewportID;
						// A reference viewport ID of zero counts as not set, so the bar base
						// viewport flag is used instead.
						if (referenceViewportID != 0)
						{
							return entity.IsSingle(referenceViewportID);
						}
					}

				}

				// 補間参照ビューポートの複線単線フラグで判断
				return entity.IsSingle(viewport.BaseViewportIDOfViewportBar);
			}
			// 外部参照設備で参照先のビューポートを指定している場合はそれで判定
			else if (entity.IsExternal)
			{
				// Non-bar views follow the same order as the bar branch, with the status read from
				// this viewport itself. If no step answers, the entity's own flag for this
				// viewport is used.
				EntityKey key = entity.EntityKey;
				if (viewport.ExternalDoubleSingleStatus.IsSingle(key))
				{
					return true;
				}
				else if (viewport.ExternalDoubleSingleStatus.IsDouble(key))
				{
					return false;
				}

				// 参照先
				ValleLia.Drawing.Viewport baseViewport = viewport.ExternalBaseViewport;
				if (baseViewport != null)
				{
					return entity.IsSingle(baseViewport.ID);
				}
				// 外部参照の設備の設定
				ExternalReferenceSetting.Item settingItem = entity.ExternalSettingItem;
				if (settingItem != null)
				{
					uint referenceViewportID = settingItem.ReferenceViewportID;
					if (referenceViewportID != 0)
					{
						return entity.IsSingle(referenceViewportID);
					}
				}
			}
			return entity.IsSingle(viewport.ID);

		}

		/// <summary>
		/// 単線か判定する
		/// </summary>
		/// <param name="viewportID"></param>
		/// <returns></returns>
		public override bool IsSingle(uint viewportID)
		{
			// The viewport ID is ignored here: this line counts as single unless centerLineMode is
			// set.
			return !centerLineMode;
		}

		/// <summary>
		/// 射影座標から線分上の近傍点かどうかを判定する
		/// </summary>
		/// <param name="line"></param>
		/// <param name="projectPoint"></param>
		/// <returns></returns>
		private bool IsSingleLineOnLine(Line line, Point projectPoint)
		{
			// The point lies on the segment when its distances to both ends sum to the length
			// within Calc.IsNearValue tolerance. Any point off the segment gives a larger sum.
			// Example with S(0,0) and E(10,0): P(4,0) gives 4+6=10, so true, and P(4,3) gives
			// 5+6.71=11.71, so false.
			return Calc.IsNearValue(line.E.Distance(projectPoint) + line.S.Distance(projectPoint),
				line.Length());
		}

		#region 大空間

		/// <summary>
		/// IRoute インターフェースのメンバ
		/// </summary>
		public override bool IsRoute()
		{
			return true;
		}

		/// <summary>
		/// 管路か判定する
		/// </summary>
		public override bool IsPipe()
		{
			// This and the kind checks that follow take their answer from the first route and
			// return false when there is none.
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsPipe();
			else
				return false;
		}

		/// <summary>
		/// 風管か判定する
		/// </summary>
		public override bool IsDuct()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsDuct();
			else
				return false;
		}

		/// <summary>
		/// 電気か判定する
		/// </summary>
		public override bool IsElectric()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsElectric();
			else
				return false;
		}

		/// <summary>
		/// 先端部か判定する
		/// </summary>
		public override bool IsNeck()
		{
			// Counts as a neck whenever GetNeckRoute finds a route, whatever that route is.
			return GetNeckRoute() != null;
		}

		/// <summary>
		/// フレキの風管か判定する
		/// </summary>
		public override bool IsFlexibleDuct()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsFlexibleDuct();
			else
				return false;
		}

		/// <summary>
		/// フレキの管路か判定する
		/// </summary>
		public override bool IsFlexiblePipe()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsFlexiblePipe();
			else
				return false;
		}

		/// <summary>
		/// 冷媒配管か判定する
		/// </summary>
		public override bool IsRefrigerantPipe()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsRefrigerantPipe();
			else
				return false;
		}
		/// <summary>
		/// 銅冷媒配管か判定する
		/// </summary>
		public override bool IsCopperRefrigerantPipe()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsCopperRefrigerantPipe();
			else
				return false;
		}
		/// <summary>
		/// 細系電線管か判定する
		/// </summary>
		public override bool IsElPipeThin()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsElPipeThin();
			else
				return false;
		}
		/// <summary>
		/// 太系電線管か判定する
		/// </summary>
		public override bool IsElPipeThick()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsElPipeThick();
			else
				return false;
		}
		
        /// <summary>
		/// フレキ電線管(フリーサイズ)か判定する
		/// </summary>
		public override bool IsElFlexibleFreeSizePipe()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsElFlexibleFreeSizePipe();
			else
				return false;
		}

		/// <summary>
		/// フレキ電線管(Lカット専用品)
		/// </summary>
		public override bool IsElFlexibleFreeSizePipeOther()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsElFlexibleFreeSizePipeOther();
			else
				return false;
		}

		/// <summary>
		/// フレキ電線管(定尺)か判定する
		/// </summary>
		public override bool IsElFlexibleFixSizePipe()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsElFlexibleFixSizePipe();
			else
				return false;
		}

		/// <summary>
		/// ニューホープだった場合
		/// </summary>
		public override bool IsNewhope()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsNewhope();
			else
				return false;
		}

		/// <summary>
		/// コンテナノードの作業フラグを取得する。
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>フラグ</returns>
		public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
		{
			// For every height property, either chained end being a cell-connect type forces an
			// unconditional remake. Otherwise only the points are remade. RefrigerantSize remakes
			// the size, and any other name goes to the base class.
			switch (name)
			{
				case "Height1":
				case "Height2":
				case "TopHeight1":
				case "TopHeight2":
				case "BottomHeight1":
				case "BottomHeight2":
				case "Height1_Flow":
				case "Height2_Flow":
				case "TopHeight1_Flow":
				case "TopHeight2_Flow":
				case "BottomHeight1_Flow":
				case "BottomHeight2_Flow":
					if ((this.GetChainedItem1() != null && this.GetChainedItem1().IsCellConnectType()) ||
						(this.GetChainedItem2() != null && this.GetChainedItem2().IsCellConnectType()))
					{
						return ContainerNode.WorkFlag.RemakeUnconditional;
					}
			
					return ContainerNode.WorkFlag.RemakePoint;
			
				case "RefrigerantSize":
					return ContainerNode.WorkFlag.RemakeSize;
			}

			return base.GetContainerNodeWorkFlag(name);		
		}

		/// <summary>
		/// 角風管か判定する
		/// </summary>
		public override bool IsRectDuct()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsRectDuct();
			else
				return false;
		}

		/// <summary>
		/// 角段ボール風管か判定する
		/// </summary>
		public override bool IsRectCardboardDuct()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsRectCardboardDuct();
			else
				return false;
		}

		/// <summary>
		/// 多角段ボール風管か判定する
		/// </summary>
		public override bool IsPolygonCardboardDuct()
		{
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.IsPolygonCardboardDuct();
			else
				return false;
		}


		/// <summary>
		/// ルート全てのDbEntityを取得する。
		/// </summary>
		/// <returns>DbEntitiesインスタンス</returns>
		public override DbEntities GetRouteAll(ValleLia.Drawing.Viewport viewport)
		{
			// Returns null, not an empty collection, when there are no IDs, or when the first
			// entity or its container is missing. Only the first listed entity's container is
			// used, and all of its nodes are gathered.
			if (OnLineIDs == null || OnLineIDs.Count == 0)
				return null;

			DbEntities entities = new DbEntities();

			Container container;

			FacilityEntity first = FindEntity(OnLineIDs[0]) as FacilityEntity;
			if (first == null)
				return null;

			container = FindEntity(first.ContainerID) as Container;
			if (container == null)
				return null;

			return GetEntities(container.Nodes.GetAllNodes(), viewport);
		}

		/// <summary>
		/// ルートの直線部分のDbEntityを取得する。
		/// </summary>
		/// <returns>DbEntitiesインスタンス</returns>
		public override DbEntities GetRouteStraight(ValleLia.Drawing.Viewport viewport)
		{
			DbEntities entities = new DbEntities();

			// Adds the straight run reached from each double container node, skipping null nodes.
			foreach (ContainerNode node in GetDoubleContainerNodes())
			{
				if (node == null)
					continue;

				List<ContainerNode> nodes = node.GetStraight();
				entities.Add(GetEntities(nodes, viewport));
			}

			return entities;
		}

		/// <summary>
		/// 2点間のルートのDbEntityを取得する。
		/// </summary>
		/// <param name="entity">2つめの経路設備</param>
		/// <returns>DbEntitiesインスタンス</returns>
		public override DbEntities GetRouteBetween(FacilityEntity entity, ValleLia.Drawing.Viewport viewport)
		{
			DbEntities entities = new DbEntities();

			// The result is empty when this line has no container (ID 0) or the other entity is in
			// a different one. Otherwise the other entity computes the route to each node's line.
			if (this.ContainerID == 0 || this.ContainerID != entity.ContainerID)
				return entities;

			foreach (ContainerNode node in GetDoubleContainerNodes())
			{
				FacilityEntity line = FindEntity(node.ID) as FacilityEntity;
				if (line == null)
					continue;

				entities.Add(entity.GetRouteBetween(line, viewport));
			}

			return entities;
		}

		/// <summary>
		/// パスボリュームで与えられた条件に従ってルートのDbEntityを取得する。
		/// </summary>
		/// <param name="arg">条件</param>
		/// <returns>DbEntitiesインスタンス</returns>
		public override DbEntities GetRouteWithParameter(ValleLia.Drawing.Viewport viewport, GetRouteArg arg)
		{
			DbEntities entities = new DbEntities();

			// The direct cast throws InvalidCastException if the found entity is not a Container.
			// Only nodes whose Movement is a route add entities.
			Container container = (Container)FindEntity(ContainerID);
			if (container == null)
				return entities;

			foreach (var node in GetDoubleContainerNodes())
			{
				if (node.Movement.IsRoute())
				{
					ContainerNodeCollection nodes = container.GetNodesWithParameter(arg, node);
					entities.Add(GetEntities(nodes, viewport));
				}
			}
			return entities;
		}

		/// <summary>
		/// 指定した画面の表現に基づいて、選択点から自身の線分に最も近い径路上の点
		/// </summary>
		/// <param name="selectPoint">選択点</param>
		/// <param name="viewport">画面</param>
		/// <returns></returns>
		public override ExpandRouteInfo GetExpandRouteInfo(Point selectPoint, ValleLia.Drawing.Viewport viewport)
		{
			// Keeps the candidate from a listed route entity that lies nearest the selected point
			// in paper XY coordinates. On equal distance the earlier candidate stays. With no
			// viewport the identity matrix is used, and with no route entity the base result is
			// returned.
			ExpandRouteInfo rc = null;
			double minimumDistance = 0d;
			Point paperPoint = selectPoint;
			if (viewport != null) paperPoint *= viewport.ToPaperMatrix;

			if (OnLineIDs != null)
			{
				for (int i = 0; i < OnLineIDs.Count; ++i)
				{
					FacilityEntity entity = FindEntity(onLineIDs[i]) as FacilityEntity;
					if (entity == null)
						continue;
					if (!entity.IsRoute())
						continue;

					ExpandRouteInfo li = entity.GetExpandRouteInfo(selectPoint, viewport);
					Matrix matrix = viewport != null ? viewport.ToPaperMatrix : Matrix.Identity;
					Point znp = li.Point * matrix;
					double d = znp.DistanceXY(paperPoint);
					if (rc == null || minimumDistance > d)
					{
						minimumDistance = d;
						rc = li;
					}
				}
			}


			return rc == null ? base.GetExpandRouteInfo(selectPoint, viewport) : rc;
		}

		/// <summary>
		/// 系統に与えられた選択点、垂直方向、水平方向に依らず、自身の距離情報から中間点を規定する。
		/// </summary>
		/// <returns></returns>
		public override ExpandRouteInfo GetExpandRouteInfo()
		{
			// entity1 is the first listed route entity, and entity2 becomes the last route entity
			// after it. With two of them, L becomes the distance between their points plus the
			// mean of their L values, and the point becomes their midpoint. Example: (0,0) with L
			// 4 and (6,8) with L 6 give L=10+5=15 and point (3,4).
			FacilityEntity entity1 = null;
			FacilityEntity entity2 = null;
			if (OnLineIDs != null)
			{
				for (int i = 0; i < OnLineIDs.Count; ++i)
				{
					FacilityEntity entity = FindEntity(onLineIDs[i]) as FacilityEntity;
					if (entity == null)
						continue;
					if (!entity.IsRoute())
						continue;

					if (entity1 == null)
					{
						entity1 = entity;
					}
					else
					{
						entity2 = entity;
					}
				}
			}

			if (entity1 == null)
			{
				return base.GetExpandRouteInfo();
			}

			ExpandRouteInfo li1 = entity1.GetExpandRouteInfo();

			if (entity2 != null)
			{
				ExpandRouteInfo li2 = entity2.GetExpandRouteInfo();

				Point p = li2.Point - li1.Point;
				double d = (li2.L + li1.L) * 0.5;
				li1.L = p.Length() + d;

				Point pp = (li1.Point + li2.Point) / 2d;
				li1.Point = pp;
			}

			return li1;
		}

		/// <summary>
		/// 表示径を取得する
		/// </summary>
		public override double GetFlowDispSize(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// Without a first route the parameterless GetFlowDispSize overload is used, and the
			// drawing surface is ignored.
			var itemp = GetFirstRoute();
			if (itemp != null)
				return itemp.GetFlowDispSize(drawingSurface);
			else
				return GetFlowDispSize();
		}

		/// <summary>
		/// 部材サブセットを取得する。
		/// </summary>
		/// <returns>部材サブセットのインスタンス</returns>
		public override PartsSubSet GetPartsSubSet()
		{
			// Returns the first non-null parts subset in list order from any listed entity, route
			// or not. Returns null if there is none.
			if (OnLineIDs != null)
			{
				for (int i = 0; i < OnLineIDs.Count; ++i)
				{
					FacilityEntity entity = FindEntity(onLineIDs[i]) as FacilityEntity;
					if (entity == null)
						continue;
					
					PartsSubSet subSet = entity.GetPartsSubSet();
					if (subSet == null)
						continue;

					return subSet;
				}
			}

			return null;
		}

		#endregion

		/// <summary>
		/// ゾーン判定設定によってチェックモード判定で表示色を使うかを判定する
		/// </summary>
		/// <returns></returns>
		public override bool EnableSetCheckModeColor
		{
			get {
				// Check-mode colouring is off while zone check mode is active.
				return !CheckModeSetting.IsZoneCheckMode();
			}
		}

		public override bool IsUseT16()
		{
			// Starts from the base value, but a double route, when present, replaces it with that
			// route's answer.
			var rc = base.IsUseT16();
			FacilityEntity line;
			line = GetDoubleRoute();
			if (line != null)
			{
				rc = line.IsUseT16();
			}
			return rc;
		}

		#region 隠しプロパティ

		public override string EntityIDForProperty
		{
			get
			{
				string property;

				// Collects IDs from the first route entity onward, trims the trailing IDs after
				// the last route entity, then sorts ascending. Example: [7, 3r, 9, 5r, 2] collects
				// [3,9,5,2], trims to [3,9,5] and joins as "3, 5, 9". If no entity is a route,
				// nothing is collected and the base value is still not used.
				if (OnLineIDs != null && OnLineIDs.Count > 0)
				{

					List<uint> ids = new List<uint>();

					object routeId = null;

					for (int i = 0; i < OnLineIDs.Count; i++)
					{
						FacilityEntity entity = FindEntity(OnLineIDs[i]) as FacilityEntity;
						if (entity != null)
						{
							if (entity.IsRoute())
							{
								routeId = entity.ID;
							}

							if (routeId != null)
							{
								ids.Add(OnLineIDs[i]);
							}
						}
					}

					if (routeId != null)
					{
						for (int i = ids.Count - 1; i >= 0; i--)
						{
							if (ids[i] == (uint)routeId)
							{
								break;
							}
							ids.RemoveAt(i);

						}
					}

					ids.Sort();

					property = string.Join(", ", ids);

					return property;
				}

				// Only a null or empty OnLineIDs list falls back to the base property.
				return base.EntityIDForProperty;
			}
		}

		/// <summary>
		/// 隠しプロパティ用EntityType  "単線"
		/// </summary>
		public override string EntityType
		{
			get
			{
				return EntityTypeName;
			}
		}

		#endregion

	}
}
