/*
 * Holds the data behind an electric wire connection dialog: a list of rows, each describing one
 * wire run between a start and an end facility entity, with an ordered list of route entries. The
 * route entries of a row are read by index: odd indices hold the route segments, taken from an
 * entity's route center line or from explicit start and end points. GetRouteLines turns those
 * segments into one ordered chain of lines, and GetEdgePoint picks the wire's two end points. A
 * wire symbol counts as a vertical segment, UpperLength above and LowerLength below its base
 * point. Clone and Copy give a row its own route list, but the entities, materials and other
 * referenced objects stay shared.
 */
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 電線結線ルートデータ
	/// </summary>
	public class ElectricWireManagementDialogRouteData
	{
		/// <summary>
		/// 工区情報
		/// </summary>
		public ConstructDivisionInfo ConstructDivision;

		/// <summary>
		/// 機器
		/// </summary>
		public FacilityEntity Entity;

		/// <summary>
		/// 開始点
		/// </summary>
		public Point StartPoint;

		/// <summary>
		/// 終了点
		/// </summary>
		public Point EndPoint;

		/// <summary>
		/// クローンを作成します。
		/// </summary>
		/// <returns>ElectricWireManagementDialogRouteData</returns>
		public ElectricWireManagementDialogRouteData Clone()
		{
			// The copy refers to the same ConstructDivision and Entity objects as this entry; only
			// the entry object itself is new.
			var rowData = new ElectricWireManagementDialogRouteData();

			rowData.ConstructDivision = ConstructDivision;			// 工区情報
			rowData.Entity = Entity;								// 機器
			rowData.StartPoint = StartPoint;						// 開始点
			rowData.EndPoint = EndPoint;							// 終了点

			return rowData;
		}

		/// <summary>
		/// 空かどうかを取得する。
		/// </summary>
		/// <returns>結果</returns>
		public bool IsEmpty()
		{
			// An entry is empty only when none of the four fields is set; the points are judged by
			// Point.IsEmpty, not by being at the origin.
			if (ConstructDivision != null) return false;	// 工区情報
			if (Entity != null) return false;				// 機器
			if (StartPoint.IsEmpty() == false) return false;	// 開始点
			if (EndPoint.IsEmpty() == false) return false;	// 終了点

			return true;
		}

		/// <summary>
		/// 等価判定を行います。
		/// </summary>
		/// <param name="routeData">ElectricWireManagementDialogRouteData</param>
		/// <returns>結果</returns>
		public bool Equals(ElectricWireManagementDialogRouteData routeData)
		{
			// This overload does not override object.Equals; it compares each field with the !=
			// operator, and routeData must not be null because its fields are read directly.
			if (ConstructDivision != routeData.ConstructDivision) return false;	// 工区情報
			if (Entity != routeData.Entity) return false;						// 機器
			if (StartPoint != routeData.StartPoint) return false;				// 開始点
			if (EndPoint != routeData.EndPoint) return false;					// 終了点

			return true;
		}
	}

	/// <summary>
	/// 電線結線ダイアログ行データ
	/// </summary>
	public class ElectricWireManagementDialogRowData
	{
		/// <summary>
		/// 階層
		/// </summary>
		public Layer Layer;

		/// <summary>
		/// 基準フロア
		/// </summary>
		public string BaseFloorName;

		/// <summary>
		/// 配管種別
		/// </summary>
		public ElectricCircuitType CircuitType;

		/// <summary>
		/// 親盤番号
		/// </summary>
		public string ParentBoardName;

		/// <summary>
		/// 回路番号
		/// </summary>
		public string CircuitNumber;

		/// <summary>
		/// 品番
		/// </summary>
		public ArticleMarkInfo ArticleMark;

		/// <summary>
		/// 配線材料情報
		/// </summary>
		public WiringMaterialInfo Material;

		/// <summary>
		/// 開始機器
		/// </summary>
		public FacilityEntity StartEntity;

		/// <summary>
		/// 終了機器
		/// </summary>
		public FacilityEntity EndEntity;

		/// <summary>
		/// 余長
		/// </summary>
		public string ExtraLength;		

		/// <summary>
		/// 備考
		/// </summary>
		public string Remark;

		/// <summary>
		/// ルートリスト
		/// </summary>
		List<ElectricWireManagementDialogRouteData> routes;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ElectricWireManagementDialogRowData()
		{
			// The list is created once and never replaced, so Routes always hands out this same
			// list and callers edit it in place.
			routes = new List<ElectricWireManagementDialogRouteData>();
		}

		/// <summary>
		/// ルートリストを取得します。
		/// </summary>
		/// <returns></returns>
		public List<ElectricWireManagementDialogRouteData> Routes
		{
			get
			{
				return routes;
			}
		}

		/// <summary>
		/// クローンを作成します。
		/// </summary>
		/// <returns>ElectricWireManagementDialogRowData</returns>
		public ElectricWireManagementDialogRowData Clone()
		{
			var rowData = new ElectricWireManagementDialogRowData();
			// Clone goes through Copy, so the new row gets fresh route entries while every other
			// field still refers to the source's objects.
			rowData.Copy(this);
			return rowData;
		}

		/// <summary>
		/// コピーを行います。
		/// </summary>
		/// <param name="source">ElectricWireManagementDialogRowData</param>
		public void Copy(ElectricWireManagementDialogRowData source)
		{
			// These assignments copy references only: a later change inside a shared Layer,
			// ArticleMark, Material or entity is seen by both rows.
			Layer = source.Layer;					// 階層
			BaseFloorName = source.BaseFloorName;	// 基準フロア
			ParentBoardName = source.ParentBoardName;	// 親盤番号
			CircuitType = source.CircuitType;				// 配管種別
			CircuitNumber = source.CircuitNumber;	// 回路番号
			ArticleMark = source.ArticleMark;				// 品番
			Material = source.Material;						// 配線材料情報
			StartEntity = source.StartEntity;				// 開始機器
			EndEntity = source.EndEntity;					// 終了機器
			ExtraLength = source.ExtraLength;				// 余長
			Remark = source.Remark;									// 備考

			CopyRoutes(source);
		}

		/// <summary>
		/// ルートリストのコピーを行います。
		/// </summary>
		/// <param name="source">ElectricWireManagementDialogRowData</param>
		public void CopyRoutes(ElectricWireManagementDialogRowData source)
		{
			// The list is cleared before the source is read, so with source being this same row
			// the routes end up empty.
			routes.Clear();
			foreach (var routeData in source.routes) routes.Add(routeData.Clone());
		}

		/// <summary>
		/// 空かどうかを取得する。
		/// </summary>
		/// <returns>結果</returns>
		public bool IsEmpty()
		{
			// CircuitType counts as set when it is anything but Undefined, and strings count as
			// set only when non-empty.
			if (Layer != null) return false;						// 階層
			if (String.IsNullOrEmpty(BaseFloorName) == false) return false;				// 基準フロア
			if (String.IsNullOrEmpty(ParentBoardName) == false) return false;			// 親盤番号
			if (CircuitType != ElectricCircuitType.Undefined) return false;					// 配管種別
			if (String.IsNullOrEmpty(CircuitNumber) == false) return false;				// 回路番号
			if (ArticleMark != null) return false;						// 品番
			if (Material != null) return false;							// 配線材料情報
			if (StartEntity != null) return false;						// 開始機器
			if (EndEntity != null) return false;						// 終了機器
			if (String.IsNullOrEmpty(ExtraLength) == false) return false;				// 余長	
			if (String.IsNullOrEmpty(Remark) == false) return false;					// 備考

			// A row whose route list is empty, or holds only empty entries, still counts as empty.
			foreach (var routeData in routes) if (routeData.IsEmpty() == false) return false;

			return true;
		}

		/// <summary>
		/// ルートリストの等価判定を行います。
		/// </summary>
		/// <param name="rowData">ElectricWireManagementDialogRowData</param>
		/// <returns>結果</returns>
		public bool EqualsRoutes(ElectricWireManagementDialogRowData rowData)
		{
			// Routes are compared pair by pair at the same index, so the same entries in another
			// order are not equal.
			if (routes.Count != rowData.routes.Count) return false;
			for (int i = 0; i < routes.Count; ++i) {
				if (routes[i].Equals(rowData.routes[i]) == false) return false;
			}

			return true;
		}

		/// <summary>
		/// 開始点を取得する。
		/// </summary>
		/// <returns></returns>
		public Point GetStartPoint()
		{
			return GetEdgePoint(true);
		}

		/// <summary>
		/// 終了点を取得する。
		/// </summary>
		/// <returns></returns>
		public Point GetEndPoint()
		{
			return GetEdgePoint(false);
		}

		/// <summary>
		/// ルートラインを設定する。
		/// </summary>
		/// <param name="revise">始点と終点の補正を行うかどうか</param>
		public Line[] GetRouteLines(bool revise)
		{
			// With fewer than two entries there is no odd index, hence no segment, and an empty
			// array is returned.
			if (routes.Count <= 1) return new Line[] { };

			// Both edge points are worked out from the raw entries before any line is reoriented
			// or trimmed.
			var startPoint = GetEdgePoint(true);
			var endPoint = GetEdgePoint(false);

			var centerLines = new List<Line>();
			var elecMaksFlags = new List<bool>();
			// elecMaksFlags marks lines that came from an entity, and routeLineIndices maps route
			// index i to output slot i/2; for example, route 5 goes to slot 2.
			var routeLineIndices = new List<int>(); // centerLine のインデックスを格納する。

			// 器具の中心線リストを作成する。
			for (int i = 1; i < routes.Count; i += 2) {
				var routeData = this.routes[i];
				var entity = routeData.Entity;
				if (entity != null) {
					var centerLine = entity.GetRouteCenterLine();
					centerLines.Add(centerLine);
					elecMaksFlags.Add(true);
					routeLineIndices.Add(i / 2);
				}
				else {
					// An entry with no entity and both points empty adds no line; its slot is
					// later filled with a zero-length line.
					if ((routeData.StartPoint.IsEmpty() == false) || (routeData.EndPoint.IsEmpty() == false)) {
						var centerLine = new Line(routeData.StartPoint, routeData.EndPoint);
						centerLines.Add(centerLine);
						elecMaksFlags.Add(false);
						routeLineIndices.Add(i / 2);
					}
				}
			}

			// CenterLine の始点終点が逆のところを修正する。
			var ep = startPoint;
			// ep is the end of the previous line, starting at startPoint. Keeping a line costs
			// ep-to-S plus E to the nearer end of the next line, and flipping it costs ep-to-E
			// plus S to that end. For the last line, the cost is measured to endPoint instead.
			// Example: ep (0,0), endPoint (10,0), last line S (10,0) E (0,0) gives keep 20, flip
			// 0, so the line is reversed.
			for (int i = 0; i < centerLines.Count; ++i) {
				double d1, d2;
				if (i + 1 != centerLines.Count) {
					double d11 = centerLines[i].S.Distance(centerLines[i + 1].S) + ep.Distance(centerLines[i].E);
					double d12 = centerLines[i].S.Distance(centerLines[i + 1].E) + ep.Distance(centerLines[i].E);
					double d13 = centerLines[i].E.Distance(centerLines[i + 1].S) + ep.Distance(centerLines[i].S);
					double d14 = centerLines[i].E.Distance(centerLines[i + 1].E) + ep.Distance(centerLines[i].S);
					d1 = System.Math.Min(d13, d14);
					d2 = System.Math.Min(d11, d12);
				}
				else {
					double d11 = ep.Distance(centerLines[i].S) + centerLines[i].E.Distance(endPoint);
					double d12 = ep.Distance(centerLines[i].E) + centerLines[i].S.Distance(endPoint);
					d1 = d11;
					d2 = d12;
				}
				if (d1 > d2) {
					var line = new Line(centerLines[i].E, centerLines[i].S);
					centerLines[i] = line;
				}
				ep = centerLines[i].E;
			}

			// 始点・終点の補正処理
			if ((revise) && (centerLines.Count >= 1)) {
				// 始点の補正
				if ((StartEntity != null) && (elecMaksFlags[0])) {
					// The first line is revised only when StartEntity is set and the line came
					// from an entity. startPoint is projected onto it, and if the projection falls
					// on the line, the line is cut to run from the projection to whichever of its
					// ends is nearer the next line's start. That is the next line's start, or
					// endPoint when there is no next line.
					var cl0 = centerLines[0];
					var projectPoint = cl0.Project(startPoint);
					if (cl0.IsOnLine(projectPoint)) {
						var newP = cl0.E;
						Point w;
						if (centerLines.Count >= 2) {
							var cl1 = centerLines[1];
							w = cl1.S;
						}
						else {
							w = endPoint;
						}
						if (cl0.S.Distance(w) < cl0.E.Distance(w)) newP = cl0.S;

						var routeLine = new Line(projectPoint, newP);
						centerLines[0] = routeLine;
					}
				}

				// 終点の補正
				if ((EndEntity != null) && (elecMaksFlags[elecMaksFlags.Count - 1])) {
					// This mirrors the start revision. endPoint is projected onto the last line,
					// which is cut from the end nearer the previous line's end (or startPoint) to
					// the projection.
					var cl0 = centerLines[centerLines.Count - 1];
					var projectPoint = cl0.Project(endPoint);
					if (cl0.IsOnLine(projectPoint)) {
						var newP = cl0.E;
						Point w;
						if (centerLines.Count >= 2) {
							var cl1 = centerLines[centerLines.Count - 2];
							w = cl1.E;
						}
						else {
							w = startPoint;
						}
						if (cl0.S.Distance(w) < cl0.E.Distance(w)) newP = cl0.S;

						var routeLine = new Line(newP, projectPoint);
						centerLines[centerLines.Count - 1] = routeLine;
					}
				}

				// 交点を求めて、始点終点を補正する。
				for (int i = 1; i < centerLines.Count; ++i) {
					// Only pairs where at least one line came from an entity are trimmed. The S of
					// the returned crossLine moves the start of line i, and its E moves the end of
					// line i-1, each only when that line came from an entity and the point lies on
					// it.
					if ((elecMaksFlags[i]) || (elecMaksFlags[i - 1])) {
						bool result;
						Line crossLine = default(Line);
						var cl0 = centerLines[i - 1];
						var cl1 = centerLines[i];
						// crossLine is filled only when GetCrossPoint returns true; otherwise both
						// lines keep their ends.
						result = cl1.GetCrossPoint(cl0, ref crossLine);
						if (result) {
							if (elecMaksFlags[i]) {
								if (cl1.IsOnLine(crossLine.S)) {
									var routeLine = new Line(crossLine.S, cl1.E);
									centerLines[i] = routeLine;
								}
							}
							if (elecMaksFlags[i - 1]) {
								if (cl0.IsOnLine(crossLine.E)) {
									var routeLine = new Line(cl0.S, crossLine.E);
									centerLines[i - 1] = routeLine;
								}
							}
						}
					}
				}
			}

			// 始点から終点の順で配列に入れる。
			var lines = new Line[routes.Count / 2];
			var tempPoint = startPoint;
			// Slot j takes the next center line once j reaches that line's slot index. Any other
			// slot gets a zero-length line at the previous line's end, or at startPoint. Example:
			// with 7 routes there are 3 slots; if only route 3 gave a line, slot 0 is a point at
			// startPoint, slot 1 is the line, and slot 2 is a point at its end.
			for (int j = 0, i = 0; j < lines.Length; ++j) {
				if ((i < centerLines.Count) && (j >= routeLineIndices[i])) {
					lines[j] = centerLines[i];
					tempPoint = centerLines[i].E;
					++i;
				}
				else {
					var line = new Line(tempPoint, tempPoint);
					lines[j] = line;
				}
			}

			return lines;
		}

		/// <summary>
		/// ルートラインを設定する。使用禁止。
		/// </summary>
		public Line[] GetRouteLines()
		{
			// Same as GetRouteLines(true), with start and end revision applied.
			return GetRouteLines(true);
		}

		/// <summary>
		/// 始点または終点を取得する。
		/// </summary>
		/// <param name="start">始点かどうか</param>
		/// <returns></returns>
		private Point GetEdgePoint(bool start)
		{
			FacilityEntity baseEntity;
			FacilityEntity facilityEntity;
			if (start) {
				baseEntity = StartEntity;
				facilityEntity = EndEntity;
			}
			else {
				baseEntity = EndEntity;
				facilityEntity = StartEntity;
			}

			// An entity that is not a wire symbol has a single fixed point, so its BasePoint is
			// the edge point and the route is not consulted.
			if ((baseEntity != null) && (baseEntity.IsElectricWireSymbol() == false)) {
				return baseEntity.BasePoint;
			}

			// このセルから隣接するセルの近いものを取得する。
			// 電線シンボルは中心線ではなく、始点終点とする。
			var centerLines = new List<Line>();
			// The scan runs from the requested side inward and keeps at most three lines. For an
			// entry count of 2k+1, the forward scan visits 1, 3, …, 2k-1, and the backward scan
			// starts at Count-2 = 2k-1.
			if (start) {
				for (int i = 1; i < routes.Count; i += 2) {
					var routeData = this.routes[i];
					var entity = routeData.Entity;
					if (entity != null) {
						var centerLine = entity.GetRouteCenterLine();
						centerLines.Add(centerLine);
					}
					else {
						if ((routeData.StartPoint.IsEmpty() == false) || (routeData.EndPoint.IsEmpty() == false)) {
							var centerLine = new Line(routeData.StartPoint, routeData.EndPoint);
							centerLines.Add(centerLine);
						}
					}
					if (centerLines.Count >= 3) break;	// 3番目の終点までがあれば十分
				}
			}
			else {
				for (int i = routes.Count - 2; i >= 0; i -= 2) {
					var routeData = this.routes[i];
					var entity = routeData.Entity;
					if (entity != null) {
						var centerLine = entity.GetRouteCenterLine();
						centerLines.Add(centerLine);
					}
					else {
						if ((routeData.StartPoint.IsEmpty() == false) || (routeData.EndPoint.IsEmpty() == false)) {
							var centerLine = new Line(routeData.StartPoint, routeData.EndPoint);
							centerLines.Add(centerLine);
						}
					}
					if (centerLines.Count >= 3) break;	// 3番目の終点までがあれば十分
				}
			}

			// up and lp are the two candidate ends on the requested side: the base symbol's upper
			// and lower points, or else the nearest line's S and E. In that case f is set and the
			// line is removed from the list. u1 and l1 are the ends of the farthest line kept, or
			// else of the other entity's symbol.
			Point up = Point.Empty;
			Point lp = Point.Empty;
			Point u1 = Point.Empty;
			Point l1 = Point.Empty;
			bool f = false;
			if (baseEntity != null) {
				up = GetElectricWireSymbolUpperPoint(baseEntity);
				lp = GetElectricWireSymbolLowerPoint(baseEntity);
			}
			else {
				if (centerLines.Count >= 1) {
					up = centerLines[0].S;
					lp = centerLines[0].E;
					f = true;
					centerLines.RemoveAt(0);
				}
			}

			if (centerLines.Count >= 1) {
				u1 = centerLines[centerLines.Count - 1].S;
				l1 = centerLines[centerLines.Count - 1].E;
				centerLines.RemoveAt(centerLines.Count - 1);
			}
			else if (facilityEntity != null) {
				u1 = GetElectricWireSymbolUpperPoint(facilityEntity);
				l1 = GetElectricWireSymbolLowerPoint(facilityEntity);
			}

			// d1 ends up as the cheapest path that leaves from lp when f is set, or from up
			// otherwise, to u1 or l1, through the middle line if one is left; d2 is the same for
			// the other candidate. For a symbol, the candidate nearer the rest of the route is
			// returned. For a line taken from the route (f), the end away from the rest is
			// returned. Ties return up.
			double d1, d2;
			if (centerLines.Count >= 1) {
				double d11, d12, d13, d14;
				if (f) {
					double d21 = lp.Distance(centerLines[0].S) + centerLines[0].E.Distance(u1);
					double d22 = lp.Distance(centerLines[0].S) + centerLines[0].E.Distance(l1);
					double d23 = lp.Distance(centerLines[0].E) + centerLines[0].S.Distance(u1);
					double d24 = lp.Distance(centerLines[0].E) + centerLines[0].S.Distance(l1);

					double d25 = up.Distance(centerLines[0].S) + centerLines[0].E.Distance(u1);
					double d26 = up.Distance(centerLines[0].S) + centerLines[0].E.Distance(l1);
					double d27 = up.Distance(centerLines[0].E) + centerLines[0].S.Distance(u1);
					double d28 = up.Distance(centerLines[0].E) + centerLines[0].S.Distance(l1);

					d1 = System.Math.Min(d21, d22);
					d2 = System.Math.Min(d23, d24);

					d11 = System.Math.Min(d25, d26);
					d12 = System.Math.Min(d27, d28);
				}
				else {
					double d21 = up.Distance(centerLines[0].S) + centerLines[0].E.Distance(u1);
					double d22 = up.Distance(centerLines[0].S) + centerLines[0].E.Distance(l1);
					double d23 = up.Distance(centerLines[0].E) + centerLines[0].S.Distance(u1);
					double d24 = up.Distance(centerLines[0].E) + centerLines[0].S.Distance(l1);

					double d25 = lp.Distance(centerLines[0].S) + centerLines[0].E.Distance(u1);
					double d26 = lp.Distance(centerLines[0].S) + centerLines[0].E.Distance(l1);
					double d27 = lp.Distance(centerLines[0].E) + centerLines[0].S.Distance(u1);
					double d28 = lp.Distance(centerLines[0].E) + centerLines[0].S.Distance(l1);

					d1 = System.Math.Min(d21, d22);
					d2 = System.Math.Min(d23, d24);

					d11 = System.Math.Min(d25, d26);
					d12 = System.Math.Min(d27, d28);
				}

				// A middle line may be walked in either direction, so each candidate keeps the
				// cheaper of the two directions.
				d1 = System.Math.Min(d1, d2);
				d2 = System.Math.Min(d11, d12);
			}
			else {
				double d11, d12; // u1 と l1 の距離

				if (f) {
					d11 = up.Distance(u1);
					d12 = up.Distance(l1);
					d1 = lp.Distance(u1);
					d2 = lp.Distance(l1);
				}
				else {
					d11 = lp.Distance(u1);
					d12 = lp.Distance(l1);
					d1 = up.Distance(u1);
					d2 = up.Distance(l1);
				}

				d1 = System.Math.Min(d1, d2);
				d2 = System.Math.Min(d11, d12);
			}

			// up側の端点のほうが近いなら
			if (d1 <= d2) return up;
			else return lp;
		}

		/// <summary>
		/// 電線シンボルの上の端点を取得する。
		/// </summary>
		/// <param name="electricWireSymbol">電線シンボル</param>
		/// <returns></returns>
		private Point GetElectricWireSymbolUpperPoint(FacilityEntity electricWireSymbol)
		{
			// A null entity gives Point.Empty; a non-symbol entity, or a symbol that is not a
			// Machine with ElectricWireSymbolData, gives its BasePoint unchanged.
			if (electricWireSymbol == null) {
				return Point.Empty;
			}

			if (electricWireSymbol.IsElectricWireSymbol() == false) {
				return electricWireSymbol.BasePoint;
			}

			var machine = electricWireSymbol as Machine;
			if ((machine != null) && (machine.ElectricWireSymbolData != null)) {
				Point p = machine.BasePoint;
				// The upper end lies UpperLength above the base Z, added, while the lower end
				// subtracts LowerLength; with Z 3000, UpperLength 200 and LowerLength 500 the ends are
				// 3200 and 2500.
				double z1 = p.Z + machine.ElectricWireSymbolData.UpperLength;
				var up = new Point(p.X, p.Y, z1);
				return up;
			}

			// 器具の高さがわからないので
			return electricWireSymbol.BasePoint;
		}

		/// <summary>
		/// 電線シンボルの下の端点を取得する。
		/// </summary>
		/// <param name="electricWireSymbol">電線シンボル</param>
		/// <returns></returns>
		private Point GetElectricWireSymbolLowerPoint(FacilityEntity electricWireSymbol)
		{
			// Follows the same fallbacks as the upper point, but subtracts LowerLength from the
			// base Z instead of adding UpperLength.
			if (electricWireSymbol == null) {
				return Point.Empty;
			}

			if (electricWireSymbol.IsElectricWireSymbol() == false) {
				return electricWireSymbol.BasePoint;
			}

			var machine = electricWireSymbol as Machine;
			if ((machine != null) && (machine.ElectricWireSymbolData != null)) {
				Point p = machine.BasePoint;
				double z1 = p.Z - machine.ElectricWireSymbolData.LowerLength;
				var lp = new Point(p.X, p.Y, z1);
				return lp;
			}

			// 器具の高さがわからないので
			return electricWireSymbol.BasePoint;
		}
	}

	/// <summary>
	/// 電線結線ダイアログデータ
	/// </summary>
	public class ElectricWireManagementDialogData
	{
		/// <summary>
		/// ElectricWireManagementDialogRowDataのリスト
		/// </summary>
		List<ElectricWireManagementDialogRowData> rows;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ElectricWireManagementDialogData()
		{
			// The row list is created once; Rows returns this same list, so rows are added and
			// removed through it directly.
			rows = new List<ElectricWireManagementDialogRowData>();
		}

		/// <summary>
		/// rowsを取得する。
		/// </summary>
		public List<ElectricWireManagementDialogRowData> Rows
		{
			get
			{
				return rows;
			}
		}
	}
}
