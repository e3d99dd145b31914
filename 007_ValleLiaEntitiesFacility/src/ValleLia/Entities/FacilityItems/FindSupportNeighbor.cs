/*
 * Holds the data for searching neighbouring supports along routes: an option bag for the search, a
 * route segment with start and end points and a computed weight, and a terminal that gathers the
 * segments passed on the way to it. A SupportNeighborRouteItem is built either from a route
 * entity, with its points projected onto the route line, or from an existing item with revised
 * points, keeping that item's start/end orientation. ResetNodeSE re-anchors an item's start to one
 * end of its line, chosen by the search vector. GetSupportNeighborRouteEdge classifies a fitting
 * node into an edge kind. SupportNeighborTerminal collects items without duplicates and sums their
 * plan lengths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using ValleLia.Drawing;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.FacilityItems {

	#region SearchNeighbor
	/// <summary>
	/// Option set passed to the neighbour search; it only carries flags, a collect mode, IDs of
	/// supports to pass over and sleeve entities grouped by route.
	/// </summary>
	public class FindSupportNeighborArg {

		public bool IsWeightMode;
		/// <summary>
		/// 探索対象が切れない場合、ルート最端までみる
		/// </summary>
		public bool ExceedToEdge = false;

		public FindSupportNeighborCollectMode CollectMode;
		/// <summary>
		/// ここで取得した支持点はスルーする
		/// </summary>
		public UInt32Collection FinishEntityIDs;
		public SupportNeighborSleeveEntitiesByRoute SleeveEntitiesByRoute;
		public bool UseLinkedRouteEntitiesReplaced = false;
	}

	public class SupportNeighborRouteItem {

		private uint routeID;
		private Line routeLine;
		private Point searchVector;
		private Point centerS;
		private Point centerE;
		private Point s;
		private Point e;
		private SupportNeighborRouteEdge edgeS;
		private SupportNeighborRouteEdge edgeE;
		private uint entityIDS;
		private uint entityIDE;
		private ContainerNode nodeS;
		private ContainerNode nodeE;
		double unitWeight;
		double weight;

		/// <summary>
		/// 新規REを作成する
		/// </summary>
		/// <param name="src"></param>
		/// <param name="revisedCenterS"></param>
		/// <param name="revisedCenterE"></param>
		/// <param name="revisedS"></param>
		/// <param name="revisedE"></param>
		public SupportNeighborRouteItem(SupportNeighborRouteItem src, Point revisedCenterS, Point revisedCenterE, Point revisedS, Point revisedE) {
			// Keeps the source item's orientation: if revisedCenterS lies nearer the source's
			// centerE than its centerS, the revised pair is swapped. For example, with source
			// centers at 0 and 10 and revisedCenterS at 9, 9 is nearer 10, so centerS becomes
			// revisedCenterE and centerE becomes 9.
			if (src.centerE.Distance(revisedCenterS) < src.centerS.Distance(revisedCenterS)) {
				centerS = revisedCenterE;
				centerE = revisedCenterS;

			} else {
				centerS = revisedCenterS;
				centerE = revisedCenterE;
			}

			// Same orientation rule for the s/e pair, judged by where revisedS lies against the
			// source's s and e.
			if (src.e.Distance(revisedS) < src.s.Distance(revisedS)) {
				s = revisedE;
				e = revisedS;

			} else {
				s = revisedS;
				e = revisedE;

			}

			routeID = src.routeID;
			routeLine = src.routeLine;
			searchVector = src.searchVector;

			edgeS = src.edgeS;
			edgeE = src.edgeE;
			entityIDS = src.entityIDS;
			entityIDE = src.entityIDE;
			nodeS = src.nodeS;
			nodeE = src.nodeE;
			unitWeight = src.unitWeight;
			double ds;
			// The span is the absolute difference of the two GetProjectInterpolater values, so
			// swapping s and e does not change it.
			double de = System.Math.Abs(routeLine.GetProjectInterpolater(e) - routeLine.GetProjectInterpolater(s));
			ds = unitWeight;
			// Weight is line length × unit weight × span × 0.001. For example, length 2000, unit
			// weight 5 and span 0.5 give 2000 × 5 × 0.5 × 0.001 = 5.
			weight = routeLine.Length() * ds * de * 0.001;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds an item from a route entity: all four points are projected onto routeLine. A Pipe
		/// contributes its UnitWeightFullWater, and any other entity its UnitWeight.
		/// </summary>
		public SupportNeighborRouteItem(FacilityEntity routeEntity, Line routeLine, Point searchVector, Point centerS, Point centerE, Point s, Point e, SupportNeighborRouteEdge edgeS, SupportNeighborRouteEdge edgeE, uint entityIDS, uint entityIDE, ContainerNode nodeS, ContainerNode nodeE) {
			this.routeID = routeEntity.ID;
			this.routeLine = routeLine;
			this.searchVector = searchVector;
			double de, ds;
			this.centerS = routeLine.Project(centerS);
			this.centerE = routeLine.Project(centerE);
			this.s = routeLine.Project(s);
			this.e = routeLine.Project(e);
			this.edgeS = edgeS;
			this.edgeE = edgeE;
			this.entityIDS = entityIDS;
			this.entityIDE = entityIDE;
			this.nodeS = nodeS;
			this.nodeE = nodeE;
			if (routeEntity is Pipe) {
				this.unitWeight = ((Pipe)routeEntity).UnitWeightFullWater;

			} else {
				this.unitWeight = routeEntity.UnitWeight;
			}
			// Uses the s and e arguments as passed, not the projected fields, to get the span for
			// the weight.
			de = System.Math.Abs(routeLine.GetProjectInterpolater(e) - routeLine.GetProjectInterpolater(s));
			ds = unitWeight;
			weight = routeLine.Length() * ds * de * 0.001;
			GC.KeepAlive(this);
		}

		public uint RouteID {
			get {
				return this.routeID;
			}
		}

		public Point SearchVector {
			get {
				return this.searchVector;
			}
		}

		public Point CenterS {
			get {
				return this.centerS;
			}
		}
		public Point CenterE {
			get {
				return this.centerE;
			}
		}

		public Point S {
			get {
				return this.s;
			}
		}

		public Point E {
			get {
				return this.e;
			}
		}

		public Point Middle {
			get {
				var middle = (this.s + this.e) * 0.5;
				GC.KeepAlive(this);
				return middle;
			}

		}

		public double Distance {
			get {
				var distance = this.s.Distance(this.e);
				GC.KeepAlive(this);
				return distance;
			}
		}

		public double DistanceXY {
			get {

				
				var distanceXY = this.s.DistanceXY(this.e);
				GC.KeepAlive(this);
				return distanceXY;
			}
		}

		/// <summary>
		/// Same as Distance but between the center points instead of s and e.
		/// </summary>
		public double CenterDistance {
			get {
				var distance = this.centerS.Distance(this.centerE);
				GC.KeepAlive(this);
				return distance;
			}
		}

		public double CenterDistanceXY {
			get {
				var distanceXY = this.centerS.DistanceXY(this.centerE);
				GC.KeepAlive(this);
				return distanceXY;
			}
		}

		public SupportNeighborRouteEdge EdgeS {
			get {
				return this.edgeS;
			}
		}

		public SupportNeighborRouteEdge EdgeE {
			get {
				return this.edgeE;
			}
		}

		public uint EntityIDS {
			get {
				return this.entityIDS;
			}
		}
		public uint EntityIDE {
			get {
				return this.entityIDE;
			}
		}

		public ContainerNode NodeS {
			get {
				return this.nodeS;
			}
		}

		public ContainerNode NodeE {
			get {
				return this.nodeE;
			}
		}

		public double Weight {
			get {
				return this.weight;
			}
		}

		/// <summary>
		/// Only the end edge can be changed after construction.
		/// </summary>
		internal void SetEdgeE(SupportNeighborRouteEdge edge) {
			edgeE = edge;
		}

		/// <summary>
		/// 支持点に応じて、RouteItemの始点、終点を設定する。（ベクトル方向に応じて直線投影ルートを作るため）
		/// </summary>
		internal void ResetNodeSE() {
			// A negative valvavan product means the search runs against the line direction, so the
			// start is taken from the line's E end rather than its S end.
			if (Point.Valvavan(routeLine.Vector, searchVector) < 0) {
				// Only s and centerS move here. e, centerE and the stored weight are left as they
				// were.
				this.s = routeLine.E;
				this.centerS = routeLine.E;
			} else {
				this.s = routeLine.S;
				this.centerS = routeLine.S;
			}
		}

		public override bool Equals(object source) {
			SupportNeighborRouteItem target = source as SupportNeighborRouteItem;
			if (target == null) {
				return false;
			}
			// Equality checks the route ID, line, search vector, s, e and both edges. Centers,
			// entity IDs, nodes and weight are not compared.
			if (this.routeID == target.routeID
				&& this.routeLine == target.routeLine
				&& this.searchVector == target.searchVector
				&& this.s == target.s
				&& this.e == target.e
				&& this.edgeS == target.edgeS
				&& this.edgeE == target.edgeE) {
				return true;
			}
			return false;
		}

		public override int GetHashCode() {
			// Hashing on routeID alone agrees with Equals, since equal items always share a
			// routeID.
			return (int)this.routeID;
		}

		public static SupportNeighborRouteEdge GetSupportNeighborRouteEdge(Database database, ContainerNode fittingNode) {
			// A node with exactly one parent or branch connection is an end: Branch if it is a
			// junction, Terminal otherwise.
			if (fittingNode.ParentNodeCount + fittingNode.BranchNodeCount == 1) {
				// 枝管 or 終点
				return fittingNode.IsJunction() ? SupportNeighborRouteEdge.Branch : SupportNeighborRouteEdge.Terminal;
			}
			if (fittingNode.IsJoint()) {
				// 中間点

				if (fittingNode.IsShapeS()) {
					// S
					return SupportNeighborRouteEdge.Straight;
				} else if (fittingNode.IsShapeL()) {
					// DL
					var fitting = database.FindEntity(fittingNode.ID);
					// An L-shaped joint counts as Straight only when its entity is a PipeBend or
					// ElPipeBend. This is the only case that reads the database.
					if (fitting is PipeBend || fitting is ElPipeBend) {
						return SupportNeighborRouteEdge.Straight;
					}
					return SupportNeighborRouteEdge.Joint;
				}
				// 分岐
				return SupportNeighborRouteEdge.Joint;
			}
			return SupportNeighborRouteEdge.Joint;
		}
	}

	/// <summary>
	/// End point reached by the search, identified by two IDs, with the ordered list of route items
	/// passed to get there.
	/// </summary>
	public class SupportNeighborTerminal {
		private uint edgeExternalID;
		private uint edgeEntityID;
		private List<SupportNeighborRouteItem> passedRouteItems;
		public SupportNeighborTerminal(uint edgeExternalID, uint edgeEntityID) {
			this.passedRouteItems = new List<SupportNeighborRouteItem>();
			this.edgeExternalID = edgeExternalID;
			this.edgeEntityID = edgeEntityID;
		}

		public List<SupportNeighborRouteItem> PassedRouteItems {
			get {
				return this.passedRouteItems;
			}
		}

		public uint EdgeExternalID {
			get {
				return this.edgeExternalID;
			}
		}

		public uint EdgeEntityID {
			get {
				return this.edgeEntityID;
			}
		}

		public double DistanceXY {
			get {
				var distance = 0.0;
				// Sums the plan (XY) lengths of all passed items; an empty list gives 0.
				foreach (var routeItem in this.passedRouteItems) {
					distance += routeItem.DistanceXY;
				}
				GC.KeepAlive(this);
				return distance;
			}
		}

		public void AddRouteItem(SupportNeighborRouteItem routeItem) {
			// Contains relies on SupportNeighborRouteItem.Equals, so an item equal to one already
			// held is skipped even if it is a different object.
			if (!this.passedRouteItems.Contains(routeItem)) {
				this.passedRouteItems.Add(routeItem);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ルートアイテムを加える
		/// </summary>
		/// <param name="routeItems"></param>
		public void AddRouteItems(List<SupportNeighborRouteItem> routeItems) {
			// Each item goes through AddRouteItem, so duplicates within the given list are also
			// dropped and first-seen order is kept.
			foreach (var routeItem in routeItems) {
				this.AddRouteItem(routeItem);
			}
		}
	}
	#endregion
}
