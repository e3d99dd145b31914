/*
 * Finds snap candidates near the mouse for a point-picking command, lets the user cycle through
 * them, and draws the current one. SetActiveMousePoint must run first. It records the panel, mouse
 * position, layout and viewport under the cursor. SetSearchPoint, SetSearchLine and SetSearchCross
 * then call SearchItems and take the first entry of searchItems as the current candidate.
 * Candidates are kept per SearchPointType in ItemsArray buckets and widened by
 * SearchItemsInAdditionalPoint and SearchCrossItems, which stop at a cap of 100 counted items.
 * NextSearchPoint and PrevSearchPoint step through searchItems, while DrawSearchEntity,
 * DrawSearchLine and GetNextSearchMessage render from the shared search* fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using Line = ValleLia.Math.Line;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Commands {

	/// <summary>
	/// 図形選択アイテム.
	/// 頂点、線上点、面上点などの点を検索する。
	/// crossSelectedPoint:整列ポイントを探す際に参照した点。
	/// </summary>
	public abstract partial class SelectSearchPointItem : SelectItem {

		/// <summary>
		/// 検索点の内容クラス.
		/// </summary>
		private partial class Item {
			/// <summary>
			/// External reference ID the candidate came from. Candidates built from additional
			/// points and guide lines use 0, and a non-zero value makes SearchDrawEntity report no
			/// entity.
			/// </summary>
			public uint ExternalID;
			/// <summary>
			/// Entity owning the point, null for candidates built from additional points or guide
			/// lines. SearchCrossItems compares owners by reference, so two null owners count as
			/// the same entity.
			/// </summary>
			public DrawEntity DrawEntity;
			/// <summary>
			/// Viewport the point was found through, or null when it was found directly in the
			/// layout. Crossing only pairs items that hold the same viewport reference.
			/// </summary>
			public Viewport SearchViewport;
			/// <summary>
			/// Search rectangle in force when the candidate was found. GetList puts items whose
			/// point lies inside it ahead of the others.
			/// </summary>
			public RectangleF SearchRange;
			public SearchPoint SearchPoint;
			/// <summary>
			/// Captures everything needed to make this candidate the current search point when it
			/// is chosen first or reached by cycling.
			/// </summary>
			public Item(uint externalID, DrawEntity drawEntity, Viewport searchViewport, RectangleF searchRange, SearchPoint searchPoint) {
				this.ExternalID = externalID;
				this.DrawEntity = drawEntity;
				this.SearchViewport = searchViewport;
				this.SearchRange = searchRange;
				this.SearchPoint = searchPoint;
			}
			/// <summary>
			/// Builds a coordinate key with at most two decimals per axis and trailing zeros
			/// dropped, so points equal after that rounding share a key. For example, (1.234, 5,
			/// -2.5) gives "1.23,5,-2.5". GetList uses it to drop repeated points in the
			/// additional-line buckets.
			/// </summary>
			public string GetPointKey() {
				SearchPoint searchPoint = this.SearchPoint;
				string str = string.Format("{0:0.##},{1:0.##},{2:0.##}", searchPoint.Point.X, searchPoint.Point.Y, searchPoint.Point.Z);
				GC.KeepAlive(this);
				return str;
			}
		}

		/// <summary>
		/// 検索点の配列管理クラス.
		/// </summary>
		private partial class ItemsArray {
			// 配列は種類ごとに分けて保持する.
			private List<Item>[] itemsArray;
			// 優先のポイントの設定値
			private PriorityPointTypes priorityPointType;
			// OsnapTypeの種類による出力の設定
			private OSnapType oSnapType;
			// 外部線上
			private List<Item> backupOnLineList;

			// コンストラクタ
			public ItemsArray(PriorityPointTypes type, OSnapType osType) {
				priorityPointType = type;
				oSnapType = osType;
				// Buckets are indexed by the integer value of SearchPointType and are created
				// lazily, so any slot stays null until something of that type is added.
				itemsArray = new List<Item>[21]; // SearchPointType分
			}

			/// <summary>
			/// Sums every non-null bucket except the Cross bucket. Outside the Quadrant OSnap type,
			/// the search routines compare this figure against their cap of 100.
			/// </summary>
			public int Count {
				get {
					int sum = 0;
					var arr = itemsArray;
					for(int i = 0; i < arr.Length; ++i) {
						var item = arr[i];
						if(item != null && i != (int)SearchPointType.Cross) {
							sum += item.Count;
						}
					}
					GC.KeepAlive(this);
					return sum;
				}
			}
			public int CrossCount {
				get {
					// Only the on-viewport, on-line, on-surface and on-additional-line buckets are
					// summed. SearchCrossItems uses this as its 100-item cap when the OSnap type
					// is Quadrant.
					int[] array = new int[]{
						(int)SearchPointType.OnViewport,
						(int)SearchPointType.OnLine,
						(int)SearchPointType.OnSurface,
						(int)SearchPointType.OnLine2,
						(int)SearchPointType.OnSurface2,
						(int)SearchPointType.OnAdditionalLine,
					};
					int sum = 0;
					for(int i = 0; i < array.Length; ++i) {
						var item = itemsArray[array[i]];
						if(item != null) {
							sum += item.Count;
						}
					}
					GC.KeepAlive(this);
					return sum;
				}
			}
			/// <summary>
			/// Scans all buckets, the Cross bucket included, and returns at the first stored point
			/// that IsNear reports close to the given one. Returns false when nothing is stored.
			/// </summary>
			public bool ContainsPoint(Math.Point point) {
				foreach(var items in itemsArray) {
					if(items != null) {
						foreach(var val in items) {
							if(point.IsNear(val.SearchPoint.Point)) return true;
						}
					}
				}
				GC.KeepAlive(this);
				return false;
			}
			/// <summary>
			/// Forwards to the six-argument Add with true as the last argument.
			/// </summary>
			public void Add(uint externalID, DrawEntity drawEntity, Viewport searchViewport, RectangleF searchRange, SearchPoint searchPoint) {
				Add(externalID, drawEntity, searchViewport, searchRange, searchPoint, true);
			}
			/// <summary>
			/// Merges another array bucket by bucket, creating any bucket missing here. The same
			/// Item objects end up referenced from both arrays, so a later change to an item is
			/// seen through either.
			/// </summary>
			public void Add(ItemsArray items) {
				for(int i = 0; i < items.itemsArray.Length; ++i) {
					if(items.itemsArray[i] != null) {
						if(itemsArray[i] == null) {
							itemsArray[i] = new List<Item>();
						}
						foreach(var item in items.itemsArray[i]) {
							itemsArray[i].Add(item);
						}
					}
				}
				GC.KeepAlive(this);
			}
			// 正式な配列を取得する. OSnapSettingsによって選別する.
			public List<Item> GetList(OSnapSettings osnapSettings) {
				// Flattens the buckets in SearchPointType order into one new list. A null settings
				// object accepts every OSnap type; otherwise the item's OSnap type must be
				// enabled. Additional-line buckets skip items whose coordinate key was already
				// seen, and all other buckets skip items whose search-point key was already seen.
				// Items whose point lies inside their own SearchRange come first, and the rest
				// follow, each group keeping bucket order.
				List<Item> list = new List<Item>();
				List<Item> outOfRangeItems = new List<Item>();
				StringCollection pointKeys = new StringCollection();
				StringCollection searchPointKeys = new StringCollection();
				for(int i = 0; i < itemsArray.Length; ++i) {
					var items = itemsArray[i];
					if(items != null) {
						foreach(var item1 in items) {
							if(osnapSettings == null || osnapSettings[item1.SearchPoint.OSnapType]) {
								string pointKey = item1.GetPointKey();
								string searchPointKey = item1.GetSearchPointKey();
								switch((SearchPointType)i) {
								case SearchPointType.OnAdditionalLine:
								case SearchPointType.OnAdditionalLine2:
									// Because pointKeys collects keys from every bucket, an
									// additional-line hit at the same rounded coordinates as any
									// earlier accepted item is dropped. For example, an OnLine
									// item at "1,2,0" hides a later additional-line item at
									// "1,2,0".
									if(pointKey != null && pointKeys.Contains(pointKey)) {
										continue;
									}
									break;
								default:
									if(searchPointKey != null && searchPointKeys.Contains(searchPointKey)) {
										continue;
									}
									break;
								}
								if(item1.SearchPoint.Contains(item1.SearchRange)) {
									list.Add(item1);
								} else {
									outOfRangeItems.Add(item1);
								}
								// Keys are recorded for every accepted item, in range or not, so a
								// later duplicate is dropped even when the first copy was sorted
								// to the back.
								if(pointKey != null && !pointKeys.Contains(pointKey)) {
									pointKeys.Add(pointKey);
								}
								if(searchPointKey != null && !searchPointKeys.Contains(searchPointKey)) {
									searchPointKeys.Add(searchPointKey);
								}
							}
						}
					}
				}
				// Out-of-range candidates follow all in-range ones, so the first entry of the
				// result is an in-range candidate whenever one exists.
				list.AddRange(outOfRangeItems);
				GC.KeepAlive(this);
				return list;
			}
			// 正式な配列を取得する.
			public List<Item> GetList(OSnapType osnapType) {
				// Enables the given type on a new settings object and copies the Center,
				// Perpendicular and Nearest flags onto their OnLine counterparts. Asking for
				// Center therefore also accepts OnLineCenter candidates, while other types pass
				// only themselves.
				OSnapSettings osnapSettings = new OSnapSettings();
				osnapSettings[osnapType] = true;
				osnapSettings[OSnapType.OnLineCenter] = osnapSettings[OSnapType.Center];
				osnapSettings[OSnapType.OnLinePerpendicular] = osnapSettings[OSnapType.Perpendicular];
				osnapSettings[OSnapType.OnLineNearest] = osnapSettings[OSnapType.Nearest];
				GC.KeepAlive(this);
				return this.GetList(osnapSettings);
			}
			// すべて取得する.
			public List<Item> GetList() {
				// Null settings turn off type filtering in GetList, while duplicate removal and
				// in-range ordering still apply.
				return GetList(null);
			}
			// 線上の点の配列を取得する.
			public List<Item> GetOnLineList() {
				// Collects buckets 14 through 18 in order, followed by backupOnLineList when it is
				// set. The result is a new list, so callers may change it without touching the
				// buckets.
				List<Item> list = new List<Item>();
				for(int i = 14; i <= 18; ++i) {
					List<Item> items = itemsArray[i];
					if(items != null) {
						foreach(Item item in items) {
							list.Add(item);
						}
					}
				}
				List<Item> backupOnLineList = this.backupOnLineList;
				if(backupOnLineList != null) {
					foreach(Item item in backupOnLineList) {
						list.Add(item);
					}
				}
				GC.KeepAlive(this);
				return list;
			}
			// 外部線上を取得する.
			public List<Item> GetOnAdditionalLineList() {
				List<Item> list = new List<Item>();
				// Only the OnAdditionalLine2 bucket is returned, as a new list. OnAdditionalLine
				// items are not included.
				List<Item> items = itemsArray[(int)SearchPointType.OnAdditionalLine2];
				if(items != null) {
					foreach(Item item in items) {
						list.Add(item);
					}
				}
				GC.KeepAlive(this);
				return list;
			}
		}

		/// <summary>
		/// Normal is the only mode in which additional points are searched and the entity highlight
		/// is drawn. Line and Cross make DrawSearchLine draw the candidate's line, and Cross also
		/// draws the reference line taken from crossSelectedPoint.
		/// </summary>
		private enum SearchMode {
			Normal,
			Line,
			Cross,
		}
		/// <summary>
		/// Integer-backed. Link is an alias with the same value as Connect, so the two compare
		/// equal and a switch cannot list both as separate cases.
		/// </summary>
		public enum PriorityPointTypes: int {
			/// <summary>
			/// 優先点が指定されていない状態.
			/// </summary>
			None,
			/// <summary>
			/// Baseファイル用の優先点.
			/// </summary>
			Base,
			/// <summary>
			/// Connectファイル用の優先点.
			/// </summary>
			Connect,
			// The link (connection) points of entities, as the measure commands name them.
			Link = Connect,
		}

		/// <summary>
		/// 検索点の描画範囲.
		/// </summary>
		public int SearchRangeSize { get {
			// Returns 16 converted by the DPI helper into device units, so the size follows
			// display scaling.
			int sizeDevice = Application.DpiHelper.ToDevice(16);
			GC.KeepAlive(this);
			return sizeDevice;
		} }

		/// <summary>
		/// 検索しないOSnapの種類.
		/// </summary>
		public List<OSnapType> NotSearchOSnapTypes { get {
			// Created on first access and kept, so callers never receive null and can add to the
			// returned list directly.
			if(notSearchOSnapTypes == null) {
				notSearchOSnapTypes = new List<OSnapType>();
			}
			return notSearchOSnapTypes;
		} }
		private List<OSnapType> notSearchOSnapTypes;

		/// <summary>
		/// モデルを検索するか.
		/// </summary>
		public bool SearchModel;

		/// <summary>
		/// ビューポート内レイアウト図形限定.
		/// ビューポートのペーパー座標で指定する.
		/// </summary>
		public bool ViewportReviseOnPaper;

		/// <summary>
		/// 共通の最上位平面のみのビューポート限定.
		/// </summary>
		public bool CommonTopPlaneOnly;

		/// <summary>
		/// 指定のレイアウトのみを有効.
		/// </summary>
		public uint OnlyLayoutID;

		/// <summary>
		/// マウスがある場所の作業パネル.
		/// </summary>
		private DrawingPanel activeDrawingPanel;

		/// <summary>
		/// 検索時のマウスポインタ.
		/// </summary>
		private Point activeMousePoint;

		/// <summary>
		/// マウスがあるレイアウト図形.
		/// </summary>
		private Layout activeLayout;

		/// <summary>
		/// マウスがあるビューポート図形.
		/// </summary>
		private Viewport activeViewport;

		/// <summary>
		/// マウスがある用紙の点.
		/// </summary>
		private Math.Point activePaperPoint;

		// 以下、検索点の情報

		/// <summary>
		/// 検索点のあるドローイングモード.
		/// </summary>
		private DrawingMode searchDrawingMode;

		/// <summary>
		/// 検索の種類.
		/// </summary>
		private SearchMode searchMode;

		/// <summary>
		/// 優先点の種類.
		/// </summary>
		public PriorityPointTypes PriorityPointType;

		/// <summary>
		/// 検索するOSnap先.
		/// </summary>
		private OSnapType osnapType;
		/// <summary>
		/// 検索するOSnapの補助パラメータ.
		/// </summary>
		private string osnapParameter;
		/// <summary>
		/// 検索するエンティティの種類を表す文字列.
		/// </summary>
		private string searchEntityType;

		/// <summary>
		/// 整列の検索点を検索する図形情報.
		/// </summary>
		private SelectedPoint crossSelectedPoint;

		/// <summary>
		/// 検索した点を表示する範囲.
		/// </summary>
		private RectangleF searchRange;

		/// <summary>
		/// 検索点の属するレイアウト.
		/// </summary>
		private Layout searchLayout;

		/// <summary>
		/// 検索点の属するビューポート.
		/// </summary>
		private Viewport searchViewport;

		/// <summary>
		/// 検索点の属する外部参照.
		/// </summary>
		private uint searchExternalID;

		/// <summary>
		/// 検索点の属する図形.
		/// </summary>
		private DrawEntity searchDrawEntity;

		/// <summary>
		/// 検索点が属する検索点クラス.
		/// </summary>
		private SearchPoints searchSearchPoints;

		/// <summary>
		/// 検索点が属する検索点の情報.
		/// </summary>
		private SearchPoint searchSearchPoint;

		/// <summary>
		/// 検索点候補を切り替える時にリストを使う.
		/// </summary>
		private List<Item> searchItems;
		/// <summary>
		/// Index into searchItems of the current candidate. It is set to 0 when a new list is
		/// taken, and NextSearchPoint and PrevSearchPoint wrap it at both ends.
		/// </summary>
		private int searchItemsPosition;

		/// <summary>
		/// 次候補検索を行う時はTrueにする.
		/// </summary>
		private bool nextSearch;

		/// <summary>
		/// スナップモードであるかを取得する.
		/// </summary>
		protected virtual bool SnapMode { get { return true; } }

		/// <summary>
		/// 検索専用のビューポート.
		/// </summary>
		protected virtual Viewport ViewportToSearch { get { return null; } }

		/// <summary>
		/// ラバーとの交点を検索するか.
		/// </summary>
		protected virtual bool EnabledRubberCross { get { return false; } }

		/// <summary>
		/// グリッドを有効にするか.
		/// </summary>
		protected virtual bool EnabledGrid { get { return false; } }

		/// <summary>
		/// マウスがある場所の作業パネル.
		/// </summary>
		protected DrawingPanel ActiveDrawingPanel { get { return activeDrawingPanel; } }

		/// <summary>
		/// 検索時のマウスポインタ.
		/// </summary>
		protected Point ActiveMousePoint { get { return activeMousePoint; } }

		/// <summary>
		/// マウスがあるレイアウト図形.
		/// </summary>
		protected Layout ActiveLayout { get { return activeLayout; } }

		/// <summary>
		/// マウスがあるビューポート図形.
		/// </summary>
		protected Viewport ActiveViewport { get { return activeViewport; } }

		/// <summary>
		/// マウスがある用紙の点.
		/// </summary>
		protected Math.Point ActivePaperPoint { get { return activePaperPoint; } }

		/// <summary>
		/// 検索点のあるドローイングモード.
		/// </summary>
		protected DrawingMode SearchDrawingMode { get { return searchDrawingMode; } }

		/// <summary>
		/// 検索点の属するレイアウト.
		/// </summary>
		protected Layout SearchLayout { get { return searchLayout; } }

		/// <summary>
		/// 検索点の属するビューポート.
		/// </summary>
		protected Viewport SearchViewport { get { return searchViewport; } }

		/// <summary>
		/// 検索点の属する図形.
		/// 外部参照の図形やビューポート越しのモデル図形の場合はnullを返す.
		/// </summary>
		protected DrawEntity SearchDrawEntity { get {
			// Returns null in three cases: no entity, a non-zero external ID, or a model-space
			// entity reached through a viewport. Only an entity found directly in its own space is
			// returned.
			DrawEntity drawEntity = this.searchDrawEntity;
			if(drawEntity == null) {
				return null;
			}
			if(this.searchExternalID != 0) {
				return null;
			}
			if(this.searchDrawingMode == DrawingMode.Model && this.searchViewport != null) {
				return null;
			}
			return drawEntity;
		} }

		/// <summary>
		/// 検索点の情報.
		/// </summary>
		protected SearchPoint SearchSearchPoint { get { return searchSearchPoint; } }

		/// <summary>
		/// ラバーの交点線を取得する.
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <returns>交点線</returns>
		protected virtual Line GetRubberCrossLine(Viewport viewport) {
			// By default there is no rubber line. SearchCrossItems calls this only when
			// EnabledRubberCross is true, passing the search viewport in paper space and null
			// otherwise.
			Line line = Line.Empty;
			GC.KeepAlive(this);
			return line;
		}

		/// <summary>
		/// 検索点が有効かを取得する.
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <param name="searchPoint">検索点</param>
		/// <returns>有効な場合はtrue</returns>
		protected virtual bool IsEnableSearchPoint(Viewport viewport, SearchPoint searchPoint) {
			// By default every point is accepted for any viewport.
			return true;
		}

		/// <summary>
		/// 追加検索開始点.
		/// </summary>
		protected virtual Math.PointArray GetAdditionalPoint() {
			// The default null makes SearchItemsInAdditionalPoint add nothing. A non-empty array
			// supplies start points for extra snap points and for guide lines through them.
			return null;
		}
		/// <summary>
		/// 追加検索線ベクトル.
		/// </summary>
		/// <param name="xv">ベースXベクトル</param>
		/// <param name="yv">ベースYベクトル</param>
		/// <returns></returns>
		protected virtual bool GetAdditionalLineBaseVector(ref Math.Point xv, ref Math.Point yv) {
			// Writes the X and Y directions for guide lines and returns whether they can be
			// searched. Outside paper space it leaves the unit X and Y vectors and returns true.
			// In paper space it needs a search viewport. It takes the viewport's own vectors when
			// either the viewport or this item asks for paper-side revision, and the base-plane
			// vectors otherwise. It then rotates both about the chosen normal by the viewport's
			// base angle when that angle is enabled.
			Math.Point normal;
			Viewport viewport;
			xv = Math.Point.XVector;
			yv = Math.Point.YVector;
			if(this.searchDrawingMode == DrawingMode.PaperSpace) {
				viewport = this.searchViewport;
				if(viewport == null) {
					return false; // ビューポートよりも上にレイアウトがあるのでビューポート検索できない.
				}
				normal = Math.Point.Empty;
				if(viewport.PointReviseOnPaper || this.ViewportReviseOnPaper) {
					// ビューポートで角度変更.
					xv = this.searchViewport.Vector;
					yv = this.searchViewport.YVector;
					normal = this.searchViewport.Normal;
				} else {
					// ビューポートで角度変更しない.
					xv = this.searchViewport.BasePlaneVector;
					yv = this.searchViewport.BasePlaneYVector;
					normal = this.searchViewport.BasePlaneNormal;
				}
				// ビューポートの角度考慮.
				if(viewport.EnabledPointReviseBaseAngle) {
					var baseAngle = viewport.PointReviseBaseAngle;
					// A zero angle skips building the rotation, leaving both vectors as chosen
					// above.
					if(baseAngle != 0) {
						xv *= Math.Matrix.RotationV(normal, baseAngle);
						yv *= Math.Matrix.RotationV(normal, baseAngle);
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		#region 検索関数

			// 追加する検索線の検索.
			private void SearchItemsInAdditionalPoint(ItemsArray items) {
				// 追加検索点の検索.
				if(this.searchMode == SearchMode.Normal) {
					// Runs only in Normal mode and only while fewer than 100 items are held. The
					// cap is checked just once here, so the adds below can go past it. Every
					// candidate gets external ID 0, no entity, searchRange as its range, and the
					// search viewport only in paper space.
					if(items.Count >= 100) {
						return;
					}
					var points = this.GetAdditionalPoint();
					if(points != null && points.Count != 0) {
						var allPoints = new SearchPoints();
						foreach(Math.Point point in points) {
							// Additional points belong to the search viewport in paper space and
							// to the search layout otherwise, the same split used for the guide
							// lines below.
							if(searchDrawingMode == DrawingMode.PaperSpace) {
								allPoints.AddAdditionalPoint(point, this.searchViewport);
							} else {
								allPoints.AddAdditionalPoint(point, this.searchLayout);
							}
						}
						foreach(var additionalPoint in allPoints.FindAll(searchRange)) {
							if(this.searchDrawingMode == DrawingMode.PaperSpace) {
								items.Add(0, null, this.searchViewport, searchRange, additionalPoint);
							} else {
								items.Add(0, null, null, searchRange, additionalPoint);
							}
						}
						// 線上の検索点を探索。
						// baseVectorからpointを通る線上を探索する。
						Math.Point xv = Math.Point.XVector;
						Math.Point yv = Math.Point.YVector;
						// Guide lines run along xv and along yv through the points that
						// GetThinnedOutSameOnLine returns for that direction. The whole line probe
						// is skipped when GetAdditionalLineBaseVector returns false.
						if(this.GetAdditionalLineBaseVector(ref xv, ref yv)) {
							var searchLinePoints = new SearchPoints(); // additional lines probe.
							if(searchDrawingMode == DrawingMode.PaperSpace) {
								foreach(Math.Point point in points.GetThinnedOutSameOnLine(xv)) {
									searchLinePoints.AddAdditionalLine(point, xv, this.searchViewport);
								}
								foreach(Math.Point point in points.GetThinnedOutSameOnLine(yv)) {
									searchLinePoints.AddAdditionalLine(point, yv, this.searchViewport);
								}
							} else {
								foreach(Math.Point point in points.GetThinnedOutSameOnLine(xv)) {
									searchLinePoints.AddAdditionalLine(point, xv, this.searchLayout);
								}
								foreach(Math.Point point in points.GetThinnedOutSameOnLine(yv)) {
									searchLinePoints.AddAdditionalLine(point, yv, this.searchLayout);
								}
							}
							// 線上モデルの検索.
							foreach(var onLinePoint in searchLinePoints.FindLine(searchRange)) {
								if(this.searchDrawingMode == DrawingMode.PaperSpace) {
									items.Add(0, null, this.searchViewport, searchRange, onLinePoint);
								} else {
									items.Add(0, null, null, searchRange, onLinePoint);
								}
							}
						}
					}
				}
			}

			// 検索対象の配列を取得する。
			// 線上の点同士、ラバーの交点線、外部線上の点との交点を取得する。
			private void SearchCrossItems(ItemsArray items) {
				// Adds intersection candidates built from the items already found, in five groups:
				// OnLine against OnLine, OnLine against the rubber line, OnLine against
				// additional-line items, rubber line against additional-line items, and
				// additional-line items against each other. Each group is gathered in a
				// SearchPoints, filtered by FindAll(searchRange), added under the owner of the
				// outer item, then cleared. The method returns as soon as the 100-item cap is
				// reached, and does nothing when both source lists are empty.
				var onLines = items.GetOnLineList();
				var onAdditionaLines = items.GetOnAdditionalLineList();
				if(onLines.Count == 0 && onAdditionaLines.Count == 0) {
					return;
				}
				SearchPoints allPoints = new SearchPoints();
				SearchPoints searchCross = new SearchPoints();
				SearchPoints additional = new SearchPoints();
				Line crossLine = Line.Empty;
				bool enabledRubberCross = this.EnabledRubberCross;
				// In paper space the rubber line is requested for the search viewport. Otherwise
				// it is requested with null. When a search viewport exists, its endpoints are
				// passed through PointToModel, rotated by the viewport's ToPaperMatrix and scaled
				// by the viewport's Scale.
				if(enabledRubberCross) {
					if(this.searchDrawingMode == DrawingMode.PaperSpace) {
						crossLine = this.GetRubberCrossLine(this.searchViewport);
					} else {
						crossLine = this.GetRubberCrossLine(null);
						var viewport = this.searchViewport;
						if(viewport != null) {
							crossLine.S = viewport.PointToModel(crossLine.S);
							crossLine.E = viewport.PointToModel(crossLine.E);
							var matrix = viewport.ToPaperMatrix;
							crossLine.Rotate(matrix);
							crossLine.Scale(viewport.Scale);
						}
					}
				}
				for(int i = 0; i < onLines.Count; ++i) {
					var onLine = onLines[i];
					// Only OnLine-typed items take part in the pairwise checks, on either side of
					// a pair.
					if(onLine.SearchPoint.PointType == SearchPointType.OnLine) {
						for(int j = 0; j < onLines.Count; ++j) {
							var secLine = onLines[j];
							if(secLine.SearchPoint.PointType == SearchPointType.OnLine) {
								var drawEntity = secLine.DrawEntity;
								// A pair needs different owner entities and the same viewport
								// reference. Because null owners compare equal, two entity-less
								// items never cross. Every pair is visited twice, once from each
								// side.
								if(drawEntity != onLine.DrawEntity && secLine.SearchViewport == onLine.SearchViewport) {
									uint secID = 0;
									uint id = 0;
									// Both IDs stay 0 when the partner has no entity. Otherwise
									// the partner's external ID and entity ID are handed to
									// AddCross.
									if(drawEntity != null) {
										secID = secLine.ExternalID;
										id = drawEntity.ID;
									}
									allPoints.AddCross(onLine.SearchPoint, secLine.SearchPoint, secID, id);
								}
							}
						}
						if(enabledRubberCross) {
							searchCross.AddCross(onLine.SearchPoint, crossLine, 0, 0);
						}
						for(int j = 0; j < onAdditionaLines.Count; ++j) {
							var onAdditionaLine = onAdditionaLines[j];
							if(onAdditionaLine.SearchPoint.PointType == SearchPointType.OnLine) {
								if(onAdditionaLine.DrawEntity != onLine.DrawEntity && onAdditionaLine.SearchViewport == onLine.SearchViewport) {
									additional.AddCross(onLine.SearchPoint, onAdditionaLine.SearchPoint, 0, 0);
								}
							}
						}
						// Hits are attributed to the outer item, taking its external ID, entity,
						// viewport and range rather than the partner's.
						var crosses = allPoints.FindAll(searchRange);
						foreach(var cross in crosses) {
							items.Add(onLine.ExternalID, onLine.DrawEntity, onLine.SearchViewport, onLine.SearchRange, cross);
						}
						var searches = searchCross.FindAll(searchRange);
						foreach(var search in searches) {
							items.Add(onLine.ExternalID, onLine.DrawEntity, onLine.SearchViewport, onLine.SearchRange, search);
						}
						var adds = additional.FindAll(searchRange);
						foreach(var add in adds) {
							items.Add(onLine.ExternalID, onLine.DrawEntity, onLine.SearchViewport, onLine.SearchRange, add);
						}
						// With Quadrant the cap counts only the on-type buckets; otherwise it
						// counts every bucket except Cross. Either way, reaching 100 ends the
						// whole method and skips all later groups.
						if(this.osnapType == OSnapType.Quadrant) {
							if(items.CrossCount >= 100) {
								return;
							}
						} else {
							if(items.Count >= 100) {
								return;
							}
						}
						// Clearing after each outer item keeps its hits from being added again
						// under the next item.
						allPoints.Clear();
						searchCross.Clear();
						additional.Clear();
					}
				}
				// ラバークロスとデルタの交点を取得.
				if(enabledRubberCross) {
					for(int i = 0; i < onAdditionaLines.Count; ++i) {
						Item onAdditionaLine = onAdditionaLines[i];
						searchCross.AddCross(onAdditionaLine.SearchPoint, crossLine, 0, 0);
						foreach(var searchPoint in searchCross.FindAll(searchRange)) {
							// The hit at the rubber line's start point is skipped, so the rubber's
							// own origin is not offered as a crossing.
							if(!searchPoint.PointForSearch.IsNear(crossLine.S)) {
								items.Add(
									onAdditionaLine.ExternalID, onAdditionaLine.DrawEntity,
									onAdditionaLine.SearchViewport, onAdditionaLine.SearchRange,
									searchPoint);
							}
						}
						if(this.osnapType == OSnapType.Quadrant) {
							if(items.CrossCount >= 100) {
								return;
							}
						} else {
							if(items.Count >= 100) {
								return;
							}
						}
						searchCross.Clear();
					}
				}
				// デルタ同士の点の交差.
				for(int i = 0; i < onAdditionaLines.Count; ++i) {
					var search = onAdditionaLines[i];
					for(int j = 0; j < onAdditionaLines.Count; ++j) {
						// Every ordered pair of distinct additional-line items is intersected, so
						// each pair is computed from both sides. No owner or viewport check
						// applies in this group.
						if(i != j) {
							var crossPoint = onAdditionaLines[j];
							additional.AddCross(search.SearchPoint, crossPoint.SearchPoint, 0, 0);
						}
					}
					foreach(var addPoint in additional.FindAll(searchRange)) {
						items.Add(
							search.ExternalID, search.DrawEntity,
							search.SearchViewport, search.SearchRange,
							addPoint);
					}
					if(this.osnapType == OSnapType.Quadrant) {
						if(items.CrossCount >= 100) {
							return;
						}
					} else {
						if(items.Count >= 100) {
							return;
						}
					}
					additional.Clear();
				}
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Altキーで検索してもレイアウトで無視するかをbool値で返す.
			/// </summary>
			/// <returns>無視するするかどうか</returns>
			private bool IsNotUseLayerBySearch() {
				// Returns the current Alt key state, true while Alt is held.
				bool isUse =  Application.ModifierKeys.Alt;
				GC.KeepAlive(this);
				return isUse;
			}

			/// <summary>
			/// エンティティの種類で絞込みをするのかをbool値で返す。
			/// </summary>
			/// <param name="drawEntity"></param>
			/// <returns></returns>
			private bool IsMatchSearchEntityType(DrawEntity drawEntity) {
				// Decides whether an entity passes the searchEntityType filter. A null or empty
				// filter, a null entity, an architecture base line or a non-DbEntity all pass, and
				// a type without registered info fails. Otherwise the name is CategoryKey, a dot
				// and Key. A filter ending in a dot matches by prefix, so "A." accepts "A.B" and
				// "A.C", while any other filter must equal the name exactly.
				if(String.IsNullOrEmpty(this.searchEntityType)) {
					// 絞込みをしない.
					GC.KeepAlive(this);
					return true;
				}
				if(drawEntity != null && drawEntity.Entity != null) {
					// アーキテクチャ内部のエンティティは対象外で検索非表示.
					if(drawEntity.ArchiBaseLine) {
						GC.KeepAlive(this);
						return true;
					}
					string entityName;
					var entity = drawEntity.Entity as ValleLia.Databases.DbEntity;
					if(entity == null) {
						// VPなど.
						return true;
					}
					var entityInfo = Application.EntityInfos[entity.TargetEntityType];
					if(entityInfo == null) {
						GC.KeepAlive(this);
						return false;
					}
					{
						string key = entityInfo.Key;
						entityName = entityInfo.CategoryKey + "." + key;
					}
					if(this.searchEntityType.EndsWith(".")) {
						bool isMatch = entityName.StartsWith(this.searchEntityType);
						GC.KeepAlive(this);
						return isMatch;
					} else {
						bool isMatch = entityName == this.searchEntityType;
						GC.KeepAlive(this);
						return isMatch;
					}
				}
				return true;
			}
		#endregion

		#region 外部メソッド
			/// <summary>
			/// マウスがあるパネルと、マウス位置の状態を更新する.
			/// </summary>
			/// <param name="drawingPanel">マウスがあるパネル</param>
			/// <param name="mousePoint">マウスの位置</param>
			protected void SetActiveMousePoint(DrawingPanel drawingPanel, Point mousePoint) {
				// Rebuilds the cursor context from scratch. All active fields are cleared first,
				// so any early return leaves the layout, viewport and paper point empty. When
				// OnlyLayoutID is non-zero, a panel showing another layout is ignored. A
				// command-supplied ViewportToSearch is kept only if the layout contains it and its
				// range holds the paper point. Otherwise the viewport under the point is looked
				// up, and it is dropped when CommonTopPlaneOnly is set and the viewport is not a
				// common top plane.
				this.activeDrawingPanel = drawingPanel;
				this.activeMousePoint = mousePoint;
				this.activeLayout = null;
				this.activeViewport = null;
				this.activePaperPoint = Math.Point.Empty;
				if(this.activeDrawingPanel == null) return;
				if(OnlyLayoutID != 0 && this.activeDrawingPanel.LayoutID != OnlyLayoutID) {
					return;
				}
				this.activePaperPoint = (Math.Point)this.activeDrawingPanel.PointToPaper(this.activeMousePoint);
				this.activeLayout = Database.Layouts[this.activeDrawingPanel.LayoutID];
				if(this.activeLayout == null) return;
				var viewport = this.ViewportToSearch;
				this.activeViewport = viewport;
				if(viewport != null) {
					if(!this.activeLayout.ContainsViewport(viewport) || !this.activeViewport.Range.Contains((PointF)this.activePaperPoint)) {
						this.activeViewport = null;
					}
				} else {
					this.activeViewport = this.activeLayout.FindViewport((PointF)this.activePaperPoint);
					if(this.activeViewport != null && this.CommonTopPlaneOnly && !this.activeViewport.CommonTopPlane) {
						this.activeViewport = null;
					}
				}
			}

			/// <summary>
			/// 検索点の状態を無しにする.
			/// </summary>
			protected void ResetSearchPoint() {
				// Clears the current candidate, its owners and the candidate list, and leaves
				// next-candidate mode. searchMode, searchRange and searchItemsPosition keep their
				// values.
				this.searchLayout = null;
				this.searchViewport = null;
				this.searchExternalID = 0;
				this.searchDrawEntity = null;
				this.searchSearchPoints = null;
				this.searchSearchPoint = null;
				this.searchItems = null;
				this.nextSearch = false;
			}

			/// <summary>
			/// 検索点を設定する.
			/// </summary>
			/// <param name="entityType">探索するエンティティの種類(文字列)</param>
			protected void SetSearchPoint(string entityType) {
				// Searches with no OSnap type. When SnapMode is false the result is cleared at
				// once, so nothing is snapped, though the mode, type and filter stay stored.
				SetSearchPoint(SearchMode.Normal, OSnapType.None, null, entityType);
				if(!this.SnapMode) {
					// 置いてある点のスナップしない.
					ResetSearchPoint();
				}
			}
			/// <summary>
			/// 検索点を設定する.
			/// </summary>
			/// <param name="osnapType">OSnapType</param>
			/// <param name="osnapParameter">OSnapのパラメータ</param>
			/// <param name="entityType">探索するエンティティの種類(文字列)</param>
			protected void SetSearchPoint(OSnapType osnapType, string osnapParameter, string entityType) {
				// Runs the normal-mode search for one OSnap type and parameter and keeps the
				// result whatever SnapMode says.
				SetSearchPoint(SearchMode.Normal, osnapType, osnapParameter, entityType);
			}
			/// <summary>
			/// 検索点を設定する.
			/// </summary>
			protected void SetSearchPoint() {
				// Same as the entity-type overload but with no type filter: search, then discard
				// the result when SnapMode is false.
				SetSearchPoint(SearchMode.Normal, OSnapType.None, null, null);
				if(!this.SnapMode) {
					// 置いてある点のスナップしない.
					ResetSearchPoint();
				}
			}
			/// <summary>
			/// 検索点を設定する.
			/// SearchModeと設定する図形の状態から図形が内包する検索点を探索する。
			/// </summary>
			/// <param name="searchMode">検索の種類</param>
			/// <param name="osnapType">図形の点検索のOSNAPの種類</param>
			/// <param name="osnapParameter">図形の点検索のOSNAPのパラメータ</param>
			/// <param name="entityType">探索するエンティティの種類(文字列)</param>
			private void SetSearchPoint(SearchMode searchMode, OSnapType osnapType, string osnapParameter, string entityType) {
				// Stores the mode, type, parameter and filter first, so they are current for
				// SearchItems and the draw methods. Without an active panel the candidate is
				// cleared. While cycling (nextSearch set), if the current point still passes
				// IsEnableSearchPoint(), the chosen candidate is kept. Otherwise the search is
				// redone and the first entry of searchItems becomes current, or everything is
				// cleared when the list is null or empty.
				this.searchMode = searchMode;
				this.osnapType = osnapType;
				this.osnapParameter = osnapParameter;
				this.searchEntityType = entityType;
				if(this.activeDrawingPanel != null) {
					if(this.searchSearchPoint != null && this.nextSearch && IsEnableSearchPoint()) {
						// 次候補検索中は現在の検索点を維持する.
					} else {
						ResetSearchPoint();
						SearchItems();
						// 点情報初期化。
						if(this.searchItems != null && this.searchItems.Count > 0) {
							this.searchItemsPosition = 0;
							searchExternalID = this.searchItems[0].ExternalID;
							searchDrawEntity = this.searchItems[searchItemsPosition].DrawEntity;
							this.searchViewport = this.searchItems[searchItemsPosition].SearchViewport;
							this.searchRange = this.searchItems[searchItemsPosition].SearchRange;
							this.searchSearchPoint = this.searchItems[searchItemsPosition].SearchPoint;
							GC.KeepAlive(this);
						} else {
							ResetSearchPoint();
						}
					}
				} else {
					ResetSearchPoint();
				}
			}
			/// <summary>
			/// 線検索.
			/// </summary>
			protected void SetSearchLine() {
				// Line-mode search with no OSnap type or filter. DrawSearchLine then draws the
				// candidate's line.
				SetSearchPoint(SearchMode.Line, OSnapType.None, null, null);
			}
			/// <summary>
			/// 点検索.
			/// </summary>
			/// <param name="selectedPoint"></param>
			protected void SetSearchCross(SelectedPoint selectedPoint) {
				// The reference point is copied into crossSelectedPoint before searching, because
				// Cross-mode drawing reads its line and viewport.
				this.crossSelectedPoint.Copy(selectedPoint);
				SetSearchPoint(SearchMode.Cross, OSnapType.None, null, null);
			}

			/// <summary>
			/// 検索が正常終了した場合は次の候補点を取得する。
			/// </summary>
			protected void NextSearchPoint() {
				// Moves to the next candidate with wraparound, and only when a candidate exists.
				// If the list was dropped, it is rebuilt and the position reset to 0, so this step
				// lands on the second entry. Example: with 3 candidates, position 2 moves to 0.
				// nextSearch is set so the next SetSearchPoint keeps this choice.
				if(this.searchSearchPoint != null) {
					if(this.searchItems == null) {
						SearchItems();
						if(this.searchItems == null) {
							ResetSearchPoint();
							return;
						} else if(this.searchItems.Count <= 0) {
							ResetSearchPoint();
							return;
						} else {
							this.searchSearchPoints = null;
							this.searchItemsPosition = 0;
						}
					}
					this.searchItemsPosition += 1;
					if(this.searchItemsPosition >= this.searchItems.Count) {
						this.searchItemsPosition = 0;
					}
					this.searchExternalID = this.searchItems[this.searchItemsPosition].ExternalID;
					this.searchDrawEntity = this.searchItems[this.searchItemsPosition].DrawEntity;
					this.searchViewport = this.searchItems[this.searchItemsPosition].SearchViewport;
					this.searchRange = this.searchItems[this.searchItemsPosition].SearchRange;
					this.searchSearchPoint = this.searchItems[this.searchItemsPosition].SearchPoint;
					this.nextSearch = true;
				}
			}
			/// <summary>
			/// 検索が正常終了した場合は前の候補点を取得する。
			/// </summary>
			protected void PrevSearchPoint() {
				// Steps backwards the same way. Position 0 wraps to Count - 1, so with 3
				// candidates 0 becomes 2, and after a rebuild the step lands on the last entry.
				if(this.searchSearchPoint != null) {
					if(this.searchItems == null) {
						SearchItems();
						if(this.searchItems == null) {
							ResetSearchPoint();
							return;
						} else if(this.searchItems.Count <= 0) {
							ResetSearchPoint();
							return;
						} else {
							this.searchSearchPoints = null;
							this.searchItemsPosition = 0;
						}
					}
					this.searchItemsPosition -= 1;
					if(this.searchItemsPosition < 0) {
						this.searchItemsPosition = this.searchItems.Count - 1;
					}
					this.searchExternalID = this.searchItems[this.searchItemsPosition].ExternalID;
					this.searchDrawEntity = this.searchItems[this.searchItemsPosition].DrawEntity;
					this.searchViewport = this.searchItems[this.searchItemsPosition].SearchViewport;
					this.searchRange = this.searchItems[this.searchItemsPosition].SearchRange;
					this.searchSearchPoint = this.searchItems[this.searchItemsPosition].SearchPoint;
					this.nextSearch = true;
				}
			}
		#endregion

		#region 描画とメッセージ
			/// <summary>
			/// 線分を整列する場合に中点を取得する。
			/// レイアウトが無い場合は、selectedPoint2の内容をそのまま返す。
			/// </summary>
			/// <param name="selectedPoint">合成用のSelectedPoint</param>
			/// <param name="selectedPoint1">1つ目の線分を整列する場合に一つ前の取得したSelectedPointを渡す</param>
			/// <param name="selectedPoint2">2つ目の線分を整列する場合に取得したSelectedPointを渡す</param>
			protected void GetSelectedDividePoint(SelectedPoint selectedPoint, SelectedPoint selectedPoint1, SelectedPoint selectedPoint2) {
				// Starts from a copy of selectedPoint2 and returns it unchanged when it has no
				// layout. Otherwise the point at the division rate between selectedPoint1 and that
				// copy replaces every point field. The type becomes OnLineCenter, and the entity,
				// property names and OSnap type are cleared, so the result refers to no entity.
				// With the default rate 0.5, points (0,0,0) and (10,4,0) give (5,2,0).
				selectedPoint.Copy(selectedPoint2);
				if(selectedPoint.Layout == null) {
					return;
				}
				double rate = 0.5;
				// A zero denominator keeps the 0.5 midpoint and avoids dividing by zero.
				if(Application.SelectPointSettings.DivideDenominator != 0) {
					rate = Application.SelectPointSettings.DivideNumerator / Application.SelectPointSettings.DivideDenominator;
				}
				Math.Point point = Math.Line.Lerp(selectedPoint1.Point, selectedPoint.Point, rate);
				// 点取得
				selectedPoint.SearchPropertyName = string.Empty;
				selectedPoint.SearchPointType = SearchPointType.OnLineCenter;
				selectedPoint.SearchOSnapType = OSnapType.None;
				selectedPoint.Entity = null;
				selectedPoint.PropertyName = string.Empty;
				selectedPoint.SearchPoint = point;
				selectedPoint.ProjectPoint = point;
				selectedPoint.RevisePoint = point;
				selectedPoint.Point = point;
				GC.KeepAlive(this);
				return;
			}

			/// <summary>
			/// 検索したエンティティを描画する
			/// </summary>
			/// <param name="drawingPanel">描画パネル</param>
			/// <param name="drawingResource">描画手段</param>
			protected void DrawSearchEntity(DrawingPanel drawingPanel, DrawingResource drawingResource) {
				// Highlights the entity behind the current candidate. It draws only on the active
				// panel while that panel shows the search layout, and only when an owner entity is
				// set.
				if(this.searchSearchPoint == null) {
					GC.KeepAlive(this);
					return;
				}
				if(this.activeDrawingPanel == drawingPanel) {
					if(this.searchLayout.ID != drawingPanel.LayoutID) {
						GC.KeepAlive(this);
						return;
					}
					if(this.searchDrawEntity != null) {
						if(searchMode == SearchMode.Normal) {
							// For an OnLine candidate not snapped as Vertex, only the curve the
							// point lies on is drawn, as a rubber band. It uses the entity's
							// display pen width in the layout or viewport, and a separate color
							// for external entities. The method then returns without drawing the
							// whole entity.
							if(this.searchSearchPoint.PointType == SearchPointType.OnLine) {
								if(this.searchSearchPoint.OSnapType != OSnapType.Vertex) {
									var extented = this.searchDrawEntity.Entity as Entities.Entity;
									if(extented != null) {
										Primitives.Primitive onlineOrigin = this.GetOnLinePrimitive();
										if(onlineOrigin != null) {
											// 描画の太さ取得.
											if(this.searchViewport == null) {
												onlineOrigin.SetPenWidth(extented.GetDisplayPenWidth(this.searchLayout));
											} else {
												onlineOrigin.SetPenWidth(extented.GetDisplayPenWidth(this.searchViewport));
											}
											onlineOrigin.SetPenPattern(1);
											// ラバーバンドの生成.
											RubberOfPrimitive rubber = new RubberOfPrimitive();
											// ラバーバンドの描画のオプション.
											rubber.Visible = true;
											// ラバーバンドの色を指定
											if(((ValleLia.Databases.DbEntity)extented).IsExternal) {
												rubber.SetFixColor(Application.SystemColors.SearchExternalEntity);
											} else {
												rubber.SetFixColor(Application.SystemColors.SearchEntity);
											}
											// The layout ID is assigned only when there is no
											// viewport.
											if(this.searchViewport == null) {
												rubber.LayoutID = this.searchLayout.ID;
											}
											// ラバーバンドに付け加える.
											rubber.Add(onlineOrigin);
											// ラバーバンド描画.
											rubber.DrawRubber(drawingResource);
											GC.KeepAlive(this);
											return;
										}
									}
								}
							}
							// ☆外部参照編集で重たくなる.
							InterruptPaint interruptPaint = drawingResource.InterruptPaint;
							drawingResource.InterruptPaint = null;
							// 図形の描画.
							if(this.searchViewport != null) {
								// モデル空間.
								searchLayout.DrawSearchModel(drawingResource, this.searchExternalID, this.searchDrawEntity.ID);
								// 親ID編集のID.
								var editingSingleId = this.searchDrawEntity.Entity.GetSingleIdOfSearchPointsBeforeEditing();
								// A non-zero pre-editing single ID is drawn as well, under the
								// same external ID.
								if(editingSingleId != 0) {
									searchLayout.DrawSearchModel(drawingResource, this.searchExternalID, editingSingleId);
								}
								// モジュール構成図形の描画.
								ValleLia.Databases.DbEntity boxEntity = this.searchDrawEntity.Entity as ValleLia.Databases.DbEntity;
								// For a module, each member entity is drawn under the same
								// external ID.
								if(boxEntity != null && boxEntity.IsModule) {
									foreach(ValleLia.Databases.DbEntity moduleEntity in boxEntity.GetModuleEntities()) {
										uint externalId = searchExternalID;
										searchLayout.DrawSearchModel(drawingResource, externalId, moduleEntity.ID);
									}
								}
								// 交点図形.
								if(this.searchSearchPoint.CrossTargetEntityID != 0) {
									uint tragetEntityEditingID = 0;
									var targetEntity = Database.FindEntity(this.searchSearchPoint.CrossTargetExternalID, this.searchSearchPoint.CrossTargetEntityID);
									if(targetEntity != null) {
										// 親ID編集のID.
										tragetEntityEditingID = targetEntity.GetSingleIdOfSearchPointsBeforeEditing();
									}
									{ // 交点線.
										// The cross target is drawn twice: solid in the paper
										// color without alpha, then dotted on top of that.
										// DrawHideItemsInRubber is switched off for both passes
										// and restored afterwards, and the target's pre-editing ID
										// gets the same two passes.
										var drawHideItems = drawingResource.DrawHideItemsInRubber;
										drawingResource.DrawHideItemsInRubber = false;
										drawingResource.FixSolidPattern = true;
										drawingResource.BeginFixColor(Application.SystemColors.Paper, DrawingResource.FixColorFlags.WithoutAlpha);
										searchLayout.DrawSearchModel(drawingResource, this.searchSearchPoint.CrossTargetExternalID, this.searchSearchPoint.CrossTargetEntityID);
										if(tragetEntityEditingID != 0) {
											searchLayout.DrawSearchModel(drawingResource, this.searchSearchPoint.CrossTargetExternalID, tragetEntityEditingID);
										}
										drawingResource.EndFixColor();
										drawingResource.FixSolidPattern = false;
										drawingResource.FixDotPattern = true;
										searchLayout.DrawSearchModel(drawingResource, this.searchSearchPoint.CrossTargetExternalID, this.searchSearchPoint.CrossTargetEntityID);
										if(tragetEntityEditingID != 0) {
											searchLayout.DrawSearchModel(drawingResource, this.searchSearchPoint.CrossTargetExternalID, tragetEntityEditingID);
										}
										drawingResource.FixDotPattern = false;
										drawingResource.DrawHideItemsInRubber = drawHideItems;
									}
								}
							} else {
								// ペーパー空間.
								searchLayout.DrawSearchPaper(drawingResource, this.searchExternalID != 0, this.searchDrawEntity.ID);
								// 交点図形.
								if(this.searchSearchPoint.CrossTargetEntityID != 0) {
									{ // 交点線.
										// Paper-space version of the same two-pass
										// solid-then-dotted drawing, passing whether the target is
										// external instead of its external ID.
										var drawHideItems = drawingResource.DrawHideItemsInRubber;
										drawingResource.DrawHideItemsInRubber = false;
										drawingResource.FixSolidPattern = true;
										drawingResource.BeginFixColor(Application.SystemColors.Paper, DrawingResource.FixColorFlags.WithoutAlpha);
										searchLayout.DrawSearchPaper(drawingResource, this.searchSearchPoint.CrossTargetExternalID != 0, this.searchSearchPoint.CrossTargetEntityID);
										drawingResource.EndFixColor();
										drawingResource.FixSolidPattern = false;
										drawingResource.FixDotPattern = true;
										searchLayout.DrawSearchPaper(drawingResource, this.searchSearchPoint.CrossTargetExternalID != 0, this.searchSearchPoint.CrossTargetEntityID);
										drawingResource.FixDotPattern = false;
										drawingResource.DrawHideItemsInRubber = drawHideItems;
									}
								}
							}
							// ☆外部参照編集で重たくなる.
							drawingResource.InterruptPaint = interruptPaint;
						}
						GC.KeepAlive(this);
						return;
					}
				}
			}

			/// <summary>
			/// 検索点の関係線を描画する。
			/// </summary>
			/// <param name="drawingPanel">描画パネル</param>
			/// <param name="graphics">描画手段</param>
			protected void DrawSearchLine(DrawingPanel drawingPanel, Graphics graphics) {
				// Draws helper lines for the current search on the active panel only, clipped to
				// the panel's drawing range, with the content chosen by searchMode.
				if(this.activeDrawingPanel != drawingPanel) {
					GC.KeepAlive(this);
					return;
				}
				// 作業領域の範囲.
				RectangleF clientRange = drawingPanel.GetDrawRange();
				switch(searchMode) {
				case SearchMode.Normal:
					if(this.searchSearchPoint == null) {
						GC.KeepAlive(this);
						return;
					}
					if(this.searchLayout.ID != drawingPanel.LayoutID) {
						GC.KeepAlive(this);
						return;
					}
					// 補助線の描画.
					Pen solid = null;
					// Up to two additional lines are drawn dotted, and empty ones are skipped.
					// Through a viewport they are converted to paper coordinates and clipped to
					// the panel range intersected with the viewport range. The pen is created on
					// first use and disposed after the loop, and drawing exceptions are swallowed.
					for(int i = 0; i < 2; ++i) {
						Line additional;
						if(i == 0) {
							additional = this.searchSearchPoint.AdditionalLine1;
						} else {
							additional = this.searchSearchPoint.AdditionalLine2;
						}
						if(additional.IsEmpty) {
							continue;
						}
						RectangleF clientRange1 = clientRange;
						if(this.searchViewport != null) {
							additional.S = this.searchViewport.PointToPaper(additional.S);
							additional.E = this.searchViewport.PointToPaper(additional.E);
							clientRange1.Intersect(this.searchViewport.Range);
						}
						System.Drawing.PointF clipS = new System.Drawing.PointF();
						System.Drawing.PointF clipE = new System.Drawing.PointF();
						if(Calc.GetClipLine(clientRange1, (PointF)additional.S, (PointF)additional.E, ref clipS, ref clipE)) {
							try {
								if(solid == null) {
									solid = new Pen(Application.SystemColors.SearchEntity, 1.0f);
									solid.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
								}
								graphics.DrawLine(solid, drawingPanel.PointToWindowF(clipS), drawingPanel.PointToWindowF(clipE));
							} catch(Exception) {
							}
						}
					}
					if(solid != null) {
						solid.Dispose();
					}
					break;
				case SearchMode.Line:
					if(this.searchSearchPoint == null) {
						GC.KeepAlive(this);
						return;
					}
					if(this.searchLayout.ID != drawingPanel.LayoutID) {
						GC.KeepAlive(this);
						return;
					}
					{
						// The candidate's line is converted to paper through the viewport and
						// clipped to the panel range. It is drawn only when the viewport's window
						// rectangle meets the current clip bounds, with the clip narrowed to that
						// rectangle and the graphics state restored afterwards.
						var line = searchSearchPoint.GetLine();
						if(searchViewport != null) {
							line.S = searchViewport.PointToPaper(line.S);
							line.E = searchViewport.PointToPaper(line.E);
							Line cletLine = new Line();
							if(line.GetClipLineXY(clientRange, ref cletLine)) {
								var viewportWindowRange = (RectangleF)drawingPanel.RectangleToWindow(searchViewport.Range);
								var surfaceRange = graphics.ClipBounds;
								if(viewportWindowRange.IntersectsWith(surfaceRange)) {
									var state = graphics.Save();
									var viewportWindowRegion = new Region(viewportWindowRange);
									graphics.IntersectClip(viewportWindowRegion);
									viewportWindowRegion.Dispose();
									Pen pen = new Pen(Application.SystemColors.SearchEntity);
									PointF e = cletLine.E;
									var windowEnd = drawingPanel.PointToWindow(e);
									PointF s = cletLine.S;
									var windowStart = drawingPanel.PointToWindow(s);
									graphics.DrawLine(pen, windowStart, windowEnd);
									pen.Dispose();
									graphics.Restore(state);
								}
							}
						} else {
							// Without a viewport the clipped line is drawn directly, with no extra
							// clipping.
							var cletLine = new Line();
							if(line.GetClipLineXY(clientRange, ref cletLine)) {
								Pen pen = new Pen(Application.SystemColors.SearchEntity);
								PointF e = cletLine.E;
								var windowEnd = drawingPanel.PointToWindow(e);
								PointF s = cletLine.S;
								var windowStart = drawingPanel.PointToWindow(s);
								graphics.DrawLine(pen, windowStart, windowEnd);
								pen.Dispose();
							}
						}
					}
					break;
				case SearchMode.Cross:
					{
						// baseLine.
						Line line = this.crossSelectedPoint.SearchPointItem.GetLine();
						if(crossSelectedPoint.Viewport != null) {
							line.S = crossSelectedPoint.Viewport.PointToPaper(line.S);
							line.E = crossSelectedPoint.Viewport.PointToPaper(line.E);
							Line cletLine = new Line();
							if(line.GetClipLineXY(clientRange, ref cletLine)) {
								var viewportWindowRange = (RectangleF)drawingPanel.RectangleToWindow(crossSelectedPoint.Viewport.Range);
								var surfaceRange = graphics.ClipBounds;
								if(viewportWindowRange.IntersectsWith(surfaceRange)) {
									var state = graphics.Save();
									var viewportWindowRegion = new Region(viewportWindowRange);
									graphics.IntersectClip(viewportWindowRegion);
									viewportWindowRegion.Dispose();
									Pen pen = new Pen(Application.SystemColors.SelectedEntity);
									PointF e = cletLine.E;
									var windowEnd = drawingPanel.PointToWindow(e);
									PointF s = cletLine.S;
									var windowStart = drawingPanel.PointToWindow(s);
									graphics.DrawLine(pen, windowStart, windowEnd);
									pen.Dispose();
									graphics.Restore(state);
								}
							}
						} else {
							var cletLine = new Line();
							if(line.GetClipLineXY(clientRange, ref cletLine)) {
								var pen = new Pen(Application.SystemColors.SelectedEntity);
								PointF e = cletLine.E;
								var windowEnd = drawingPanel.PointToWindow(e);
								PointF s = cletLine.S;
								var windowStart = drawingPanel.PointToWindow(s);
								graphics.DrawLine(pen, windowStart, windowEnd);
								pen.Dispose();
							}
						}
						// cross searchLine.
						if(this.searchSearchPoint == null) {
							GC.KeepAlive(this);
							return;
						}
						if(this.searchLayout.ID != drawingPanel.LayoutID) {
							GC.KeepAlive(this);
							return;
						}
						// The candidate's line is drawn in the search color, with the same
						// viewport clipping as in Line mode.
						Line searchLine = this.searchSearchPoint.GetLine();
						if(searchViewport != null) {
							searchLine.S = this.searchViewport.PointToPaper(searchLine.S);
							searchLine.E = this.searchViewport.PointToPaper(searchLine.E);
							Line cletLine = new Line();
							if(searchLine.GetClipLineXY(clientRange, ref cletLine)) {
								var viewportWindowRange = (RectangleF)drawingPanel.RectangleToWindow(searchViewport.Range);
								var surfaceRange = graphics.ClipBounds;
								if(viewportWindowRange.IntersectsWith(surfaceRange)) {
									var state = graphics.Save();
									var viewportWindowRegion = new Region(viewportWindowRange);
									graphics.IntersectClip(viewportWindowRegion);
									viewportWindowRegion.Dispose();
									Pen pen = new Pen(Application.SystemColors.SearchEntity);
									PointF e = cletLine.E;
									var windowEnd = drawingPanel.PointToWindow(e);
									PointF s = cletLine.S;
									var windowStart = drawingPanel.PointToWindow(s);
									graphics.DrawLine(pen, windowStart, windowEnd);
									pen.Dispose();
									graphics.Restore(state);
								}
							}
						} else {
							var cletLine = new Line();
							if(searchLine.GetClipLineXY(clientRange, ref cletLine)) {
								Pen pen = new Pen(Application.SystemColors.SearchEntity);
								PointF e = cletLine.E;
								Point windowEnd = drawingPanel.PointToWindow(e);
								PointF s = cletLine.S;
								Point windowStart = drawingPanel.PointToWindow(s);
								graphics.DrawLine(pen, windowStart, windowEnd);
								pen.Dispose();
							}
						}
						Pen dotLine = new Pen(Application.SystemColors.SearchEntity);
						dotLine.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
						var sp = this.searchSearchPoint.Point;
						var viewport = this.searchViewport;
						if(viewport != null) {
							sp = viewport.PointToPaper(sp);
						}
						// Both midpoints must be taken before the clipping below, which writes its
						// result into line and overwrites the reference line. Example: a line from
						// (0,0) to (10,0) gives midpoint (5,0).
						var basePointMiddle = (line.S + line.E) * 0.5;
						var searchPointMiddle = (searchLine.S + searchLine.E) * 0.5;
						// Dotted connectors run from the candidate point, in paper coordinates, to
						// each line's midpoint.
						Line ln = new Line(sp, basePointMiddle);
						if(ln.GetClipLineXY(clientRange, ref line)) {
							try {
								PointF end = line.E;
								Point windowEnd = drawingPanel.PointToWindow(end);
								PointF start = line.S;
								Point windowStart = drawingPanel.PointToWindow(start);
								graphics.DrawLine(dotLine, windowStart, windowEnd);
							} catch(Exception) {
							}
						}
						ln = new Line(sp, searchPointMiddle);
						if(ln.GetClipLineXY(clientRange, ref line)) {
							try {
								PointF end = line.E;
								Point windowEnd = drawingPanel.PointToWindow(end);
								PointF start = line.S;
								Point windowStart = drawingPanel.PointToWindow(start);
								graphics.DrawLine(dotLine, windowStart, windowEnd);
							} catch(Exception) {
							}
						}
						dotLine.Dispose();
					}
					break;
				default:
					break;
				}
				GC.KeepAlive(this);
			}

			/// <summary>
			/// 直線、曲線上の点を特定する線を返す。
			/// </summary>
			/// <returns>点の交点となる図形線</returns>
			protected Primitives.Primitive GetOnLinePrimitive() {
				// Builds a drawable primitive matching the curve under the current on-line
				// candidate. It makes a line, an Xline from base point, vector and IsBoth, a
				// circle, an arc, an ellipse, an elliptic arc, or a Bezier from its four points.
				// Types are compared exactly, so subclasses fall through, and any other type
				// yields null. searchSearchPoint must be non-null.
				Primitives.Primitive onlineOrigin = null;
				if(searchSearchPoint.GetType() == typeof(SearchOnLinePoint)) {
					SearchOnLinePoint search = (SearchOnLinePoint)this.searchSearchPoint;
					var line = new Primitives.Line();
					line.Shape = search.Line;
					onlineOrigin = line;
				} else if(searchSearchPoint.GetType() == typeof(SearchOnXLinePoint)) {
					SearchOnXLinePoint search = (SearchOnXLinePoint)this.searchSearchPoint;
					Primitives.Xline line = new Primitives.Xline();
					line.StartPoint = search.BasePoint;
					line.Vector = search.Vector;
					line.IsBoth = search.IsBoth;
					onlineOrigin = line;
				} else if(searchSearchPoint.GetType() == typeof(SearchOnCirclePoint)) {
					SearchOnCirclePoint search = (SearchOnCirclePoint)this.searchSearchPoint;
					var line = new Primitives.Circle();
					line.Shape = search.Circle;
					onlineOrigin = line;
				} else if(searchSearchPoint.GetType() == typeof(SearchOnArcPoint)) {
					SearchOnArcPoint search = (SearchOnArcPoint)this.searchSearchPoint;
					var line = new Primitives.Arc();
					line.Shape = search.Arc;
					onlineOrigin = line;
				} else if(searchSearchPoint.GetType() == typeof(SearchOnEllipsePoint)) {
					SearchOnEllipsePoint search = (SearchOnEllipsePoint)this.searchSearchPoint;
					var line = new Primitives.Ellipse();
					line.Shape = search.Ellipse;
					onlineOrigin = line;
				} else if(searchSearchPoint.GetType() == typeof(SearchOnEllipseArcPoint)) {
					SearchOnEllipseArcPoint search = (SearchOnEllipseArcPoint)this.searchSearchPoint;
					var line = new Primitives.EllipseArc();
					line.Shape = search.EllipseArc;
					onlineOrigin = line;
				} else if(searchSearchPoint.GetType() == typeof(SearchOnBezierPoint)) {
					SearchOnBezierPoint search = (SearchOnBezierPoint)this.searchSearchPoint;
					var bezier = new Primitives.Bezier();
					bezier.Points.Add(search.Bezier.S);
					bezier.Points.Add(search.Bezier.C1);
					bezier.Points.Add(search.Bezier.C2);
					bezier.Points.Add(search.Bezier.E);
					onlineOrigin = bezier;
				}
				GC.KeepAlive(this);
				return onlineOrigin;
			}
			/// <summary>
			/// 次の候補点のメッセージを返す。
			/// </summary>
			/// <returns>文字列</returns>
			protected string GetNextSearchMessage() {
				// Returns empty when no candidate is current. With a candidate list, the 1-based
				// position and the count lead the key hint, so position 1 of 5 gives "2/5".
				// Without a list, only the hint is returned.
				if(this.searchSearchPoint == null) {
					return string.Empty;
				}
				List<Item> itemsList = searchItems;
				string message;
				if(itemsList != null) {
					int count = this.searchItemsPosition + 1;
					message = string.Format("{0}/{1} (Space=次候補, Ctrl+Space=前候補)", count, itemsList.Count);
				} else {
					message = "(Space=次候補, Ctrl+Space=前候補)";
				}
				GC.KeepAlive(this);
				return message;
			}
		#endregion

		/// <summary>
		/// 描画モードついて、見えない紙を特別扱いするかどうか.
		/// </summary>
		/// <returns>描画モードについて、特別な場合にfalseを返す</returns>
		internal override bool IsDrawDisableColorByDrawingMode() {
			// Returns false only when the selection drawing mode is Model and SearchModel is set,
			// and true in every other case.
			return !(this.GetSelectDrawingMode() == DrawingMode.Model && this.SearchModel);
		}
	}
}
