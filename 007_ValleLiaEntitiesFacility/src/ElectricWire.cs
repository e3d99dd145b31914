/*
 * ElectricWire is a serializable drawing entity for an electric wire, stored as a polyline whose
 * vertices all lie on one plane through the start point with the stored normal. Every setter that
 * changes geometry re-projects the other vertices onto that plane. Most setters compare first and
 * call Backup only before a real change, so no-op assignments leave no undo state. The construct
 * division setting decides whether the wire is double-line, and double-line mode masks curve, bend
 * radius, omit marks and board names. Start and end gaps are kept per viewport ID, and reads fall
 * back to the entry under key 0.
 */
#region using

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;

#endregion

namespace ValleLia.Entities.Facility
{
	[Serializable]
	public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
	{
		public const string WireStartPointLinkageName = "WireStartPoint";	// 「要探査対象」要素の開始点
		public const string WireEndPointLinkageName = "WireEndPoint";		// 「要探査対象」要素の終点
		public const string AutoBoardNameKey = "AutoBoardNameKey";
		public const string AutoHiddenLineMarkName = "AutoHiddenLineMark";
		public const string HiddenLineDiffName = "HiddenLineDiff";
		public const string SymbolHiddenLineName = "SymbolHiddenLine";
		public const double EpsilonHiddenLineAuto = 0.1;

		private short penColor;
		private short penWidth;
		private UInt32 cgColor;
		private string baseFloorName;
		private PointArray pointArray;
		private Point normal;
		private bool disableAutoOffsetS, disableAutoOffsetE;
		/// <summary>
		/// Gap tables keyed by viewport ID; the entry under key 0, if present, is the value used
		/// for any viewport without its own entry.
		/// </summary>
		private Dictionary<UInt32, double> gapSs, gapEs;
		private ElectricWireMark.Type omitMarkTypeS, omitMarkTypeE;
		private bool isCurve;
		private double bendRadius = 0;
		private uint articleMarkInfoID;
		private List<ArticleMarkItem> articleMarkItems;
		private bool articleMarkBackground = false;
		private bool articleMarkSubscriptBackground = false;
		private SubscriptAngleMode subscriptAngleMode;
		private UInt32Collection autoHiddenLineTargets;
		private Dictionary<short, AutoHiddenLineDiffItem> autoHiddenLineDiffItems;
		private Dictionary<short, ManualHiddenLineItem> manualHiddenLineRanges;
		private ArticleMarkDetail articleMarkDetail;
		private UInt32 constructDivisionID;

		private string boardName = "";
		private string boardNameS = "";
		private string boardNameE = "";
		private ElectricCircuitType circuitType;

		private string circuitNumberName = "";
		private string circuitNumberSubScript = "";
		private string circuitNumberSubScript2 = "";
		private string circuitNumberSubScript3 = "";

		/// <summary>
		/// All collections are created here so later members can use them without null checks; the
		/// scalar fields keep their defaults, so a new wire has no points, a zero normal and
		/// construct division 0.
		/// </summary>
		public ElectricWire()
		{
			pointArray = new PointArray();
			articleMarkItems = new List<ArticleMarkItem>();
			articleMarkDetail = new ArticleMarkDetail();
			autoHiddenLineTargets = new UInt32Collection();
			autoHiddenLineDiffItems = new Dictionary<short, AutoHiddenLineDiffItem>();
			manualHiddenLineRanges = new Dictionary<short, ManualHiddenLineItem>();
			gapSs = new Dictionary<uint, double>();
			gapEs = new Dictionary<uint, double>();
		}

		/// <summary>
		/// Data takes one path through this setter: the old points are cleared, the first incoming
		/// point is kept as given, and every later point is projected onto the plane through it
		/// with the current Normal. An empty input leaves the wire with no points.
		/// </summary>
		public PointArray Points
		{
			set
			{
				Backup();
				pointArray.Clear();
				if (value.Count > 0) {
					Point sp = value[0];		// 電気配線要素の開始点
					pointArray.Add(sp);
					for (int i = 1; i < value.Count; i++) {
						// 電気配線要素の開始点以外の頂点は
						// 電気配線要素の開始点の位置、法線ベクトルから射影する
						Point p = value[i];		// 電気配線要素の開始点以外の頂点
						Point normal = this.Normal;
						// StartPoint here reads pointArray[0], which was added just above, so the
						// plane is anchored at the new start rather than the old one.
						Point p2 = Plane.Project(StartPoint, normal, p);
						pointArray.Add(p2);
					}
				}
			}
			get
			{
				return pointArray;
			}
		}
		public Point StartPoint
		{
			set
			{
				// The check runs before Backup, so assigning the same start point records nothing
				// and re-projects nothing.
				if (pointArray[0] != value) {
					Backup();
					pointArray[0] = value;
					//法線変わるので、終点も射影させる
					for (int i = 1; i < pointArray.Count; i++) {
						Point p = pointArray[i];
						Point normal = this.Normal;
						Point p2 = Plane.Project(StartPoint, normal, p);
						pointArray[i] = p2;
					}
					// Runs after the re-projection, once every vertex is on the new plane.
					UpdateHeightOfElectricWireHeightSymbol();
				}
			}
			get { return pointArray[0]; }
		}

		public Point EndPoint
		{
			set
			{
				Point normal = this.Normal;
				// The incoming value is projected first, so it is compared against the stored last
				// vertex as a point already on the plane; only the projected point is ever stored.
				Point nvalue = Plane.Project(StartPoint, normal, value);
				int index = pointArray.Count - 1;
				if (pointArray[index] != nvalue) {
					Backup();
					Point p = this.Normal;
					Point p2 = Plane.Project(StartPoint, p, value);
					int idx = pointArray.Count - 1;
					pointArray[idx] = p2;
				}
			}
			get
			{
				int index = pointArray.Count - 1;
				return pointArray[index];
			}
		}
		public Point CenterPoint
		{
			get
			{
				Box bb = GetBoundingBox();
				return bb.Center;
			}
		}

		/// <summary>
		/// The getter gives the start point's height relative to the floor named by baseFloorName,
		/// as computed by FloorHeightSetting.
		/// </summary>
		public double Interval
		{
			get
			{
				Point start = StartPoint;
				double h = FloorHeightSetting.GetReviceHeightFromFloor(start.Z, baseFloorName);
				return h;
			}
			set
			{
				Backup();
				Point start = StartPoint;
				// Shifts Z by the difference between the requested and current interval; for
				// example start.Z 3500, current Interval 500 and value 800 give start.Z = 800 -
				// 500 + 3500 = 3800. Assigning through StartPoint then re-projects the other
				// vertices.
				start.Z = value - Interval + start.Z;
				StartPoint = start;
			}
		}
		public double BendRadius
		{
			// Double-line wires always report a radius of 0; otherwise the stored value is rounded
			// by Calc.RoundEntity on every read.
			get => IsDoubleLine ? 0 : Calc.RoundEntity(bendRadius);
			set
			{
				// The stored radius is compared with the rounded input, but the unrounded input is
				// what gets stored.
				if (bendRadius != Calc.RoundEntity(value)) {
					Backup();
					bendRadius = value;
				}
			}
		}

		public bool IsCurve
		{
			get => IsDoubleLine ? false : isCurve;
			set
			{
				if (isCurve != value) {
					Backup();
					isCurve = value;
					// Auto hidden-line diff items depend on the wire's shape, so they are cleared
					// whenever the curve flag flips.
					ClearAutoHiddenLineDiffItems();
				}
			}
		}

		public bool DisableAutoOffsetS
		{
			set
			{
				if (disableAutoOffsetS != value) {
					Backup();
					disableAutoOffsetS = value;
					LinkageItem item = null;
					// true selects the start-side linkage; the matching end setter passes false.
					// The linked entity is rewritten with the linkage item's Parameter1 only when
					// both the entity and the item are found.
					DbEntity dbEntity = GetLinkageEntity(true, ref item);
					if (dbEntity != null && item != null) {
						RewriteLinkedElectricWireEntity(dbEntity, item.Parameter1);
					}
				}
			}
			get { return disableAutoOffsetS; }
		}

		public bool DisableAutoOffsetE
		{
			set
			{
				if (disableAutoOffsetE != value) {
					Backup();
					disableAutoOffsetE = value;
					LinkageItem item = null;
					DbEntity dbEntity = GetLinkageEntity(false, ref item);
					if (dbEntity != null && item != null) {
						RewriteLinkedElectricWireEntity(dbEntity, item.Parameter1);
					}
				}
			}
			get { return disableAutoOffsetE; }
		}

		public Dictionary<UInt32, double> StartGaps
		{
			set
			{
				// A null or empty input clears all start gaps, but Backup is taken only if there
				// was something to clear. Otherwise the table is replaced entry by entry from the
				// input.
				if (value != null && value.Count > 0) {
					Backup();
					gapSs.Clear();
					foreach (UInt32 viewportID in value.Keys) {
						gapSs.Add(viewportID, value[viewportID]);
					}
				} else {
					if (gapSs.Count > 0) {
						Backup();
						gapSs.Clear();
					}
				}
			}
			get
			{
				// Returns a new dictionary, so changes made by the caller do not reach the stored
				// gaps; write back through the setter.
				Dictionary<UInt32, double> gaps = new Dictionary<UInt32, double>();
				foreach (UInt32 viewportID in gapSs.Keys) {
					gaps.Add(viewportID, gapSs[viewportID]);
				}
				return gaps;
			}
		}
		public Dictionary<UInt32, double> EndGaps
		{
			set
			{
				if (value != null && value.Count > 0) {
					Backup();
					gapEs.Clear();
					foreach (UInt32 viewportID in value.Keys) {
						gapEs.Add(viewportID, value[viewportID]);
					}
				} else {
					if (gapEs.Count > 0) {
						Backup();
						gapEs.Clear();
					}
				}
			}
			get
			{
				Dictionary<UInt32, double> gaps = new Dictionary<UInt32, double>();
				foreach (UInt32 viewportID in gapEs.Keys) {
					gaps.Add(viewportID, gapEs[viewportID]);
				}
				return gaps;
			}
		}
		public ElectricWireMark.Type OmitMarkTypeS
		{
			set
			{
				if (omitMarkTypeS != value) {
					Backup();
					omitMarkTypeS = value;
					// Setting NONE also clears the start board name, so a removed omit mark leaves
					// no orphan board text.
					if (value == ElectricWireMark.Type.NONE) {
						BoardNameS = "";
					}
				}
			}
			get
			{
				// The stored type is masked as NONE while the wire is double-line or while its
				// start is linked to a symbol; the stored value is kept and reappears when neither
				// holds.
				if (IsDoubleLine) {
					return ElectricWireMark.Type.NONE;
				}
				if (ContainsLinkageItem(GetLinkageName(true))) {
					return ElectricWireMark.Type.NONE;
				}
				return omitMarkTypeS;
			}
		}

		public ElectricWireMark.Type OmitMarkTypeE
		{
			set
			{
				if (omitMarkTypeE != value) {
					Backup();
					omitMarkTypeE = value;
					// Same rule as the start side: setting NONE clears the end board name.
					if (value == ElectricWireMark.Type.NONE) {
						BoardNameE = "";
					}
				}
			}
			get
			{
				if (IsDoubleLine) {
					return ElectricWireMark.Type.NONE;
				}
				if (ContainsLinkageItem(GetLinkageName(false))) {
					return ElectricWireMark.Type.NONE;
				}
				return omitMarkTypeE;
			}
		}

		public string BoardName
		{
			get { return boardName; }
			set
			{
				if (boardName != value) {
					Backup();
					boardName = value;
				}
			}
		}

		public ElectricCircuitType CircuitType
		{
			get { return circuitType; }
			set
			{
				if (circuitType != value) {
					Backup();
					circuitType = value;
				}
			}
		}

		public string CircuitNumberName
		{
			get { return circuitNumberName; }
			set
			{
				if (circuitNumberName != value) {
					Backup();
					circuitNumberName = value;
				}
			}
		}

		public string CircuitNumberSubScript
		{
			get { return circuitNumberSubScript; }
			set
			{
				if (circuitNumberSubScript != value) {
					Backup();
					circuitNumberSubScript = value;
				}
			}
		}

		public string CircuitNumberSubScript2
		{
			get { return circuitNumberSubScript2; }
			set
			{
				if (circuitNumberSubScript2 != value) {
					Backup();
					circuitNumberSubScript2 = value;
				}
			}
		}

		public string CircuitNumberSubScript3
		{
			get { return circuitNumberSubScript3; }
			set
			{
				if (circuitNumberSubScript3 != value) {
					Backup();
					circuitNumberSubScript3 = value;
				}
			}
		}

		// ******************************************************************
		public UInt32 ArticleMarkInfoID
		{
			// Setting 0 resets the detail to the empty detail and removes every article mark. A
			// nonzero ID only stores the ID and leaves the detail unchanged;
			// ArticleMarkInfoIDByProperty is the variant that loads the detail.
			set
			{
				if (articleMarkInfoID != value) {
					Backup();
					articleMarkInfoID = value;
					if (value == (UInt32)0) {
						articleMarkDetail = ArticleMarkDetail.CreateEmptyMarkDetail();
						RemoveAllArticleMark();
					}
				}
			}
			get
			{
				return articleMarkInfoID;
			}
		}

		public UInt32 ArticleMarkInfoIDByProperty
		{
			set
			{
				if (articleMarkInfoID != value) {
					Backup();
					articleMarkInfoID = value;
					// With a registered nonzero ID, the info's construction ID is applied through
					// ConstructDivisionIDByProperty, which can also move the wire's height. The
					// detail is cloned, so later edits on this wire do not change the shared
					// setting.
					if (ArticleMarkInfoID != 0 && ArticleMarkSetting.Infos[ArticleMarkInfoID] != null) {
						ConstructDivisionIDByProperty = ArticleMarkSetting.Infos[ArticleMarkInfoID].ConstructionID;
						articleMarkDetail = ArticleMarkSetting.Infos[ArticleMarkInfoID].Detail.Clone();
						RemoveAllArticleMarkIfNoArticleMark();
					} else if (ArticleMarkInfoID == 0) {
						articleMarkDetail = ArticleMarkDetail.CreateEmptyMarkDetail();
						RemoveAllArticleMark();
					}
				}
			}
			get
			{
				return articleMarkInfoID;
			}
		}

		/// <summary>
		/// Marks are found by id through GetArticleMarkItem. An unknown id reads as the default (0
		/// here, Left or false in the getters below), and the setters ignore it without taking a
		/// Backup.
		/// </summary>
		public double get_ArticleMarkPosition(short id)
		{
			ArticleMarkItem item = GetArticleMarkItem(id);
			if (item == null) {
				return 0;
			}
			return item.Position;
		}

		public void set_ArticleMarkPosition(short id, double value)
		{
			ArticleMarkItem item = GetArticleMarkItem(id);
			if (item != null && item.Position != value) {
				Backup();
				item.Position = value;
			}
		}

		public Alignment get_ArticleMarkSubscriptAlignment(short id)
		{
			ArticleMarkItem item = GetArticleMarkItem(id);
			if (item == null) { return Alignment.Left; }
			return item.SubscriptAlignment;
		}

		public void set_ArticleMarkSubscriptAlignment(short id, Alignment value)
		{
			ArticleMarkItem item = GetArticleMarkItem(id);
			if (item != null && item.SubscriptAlignment != value) {
				Backup();
				item.SubscriptAlignment = value;
			}
		}

		public bool get_ArticleMarkReverse(short id)
		{
			ArticleMarkItem item = GetArticleMarkItem(id);
			if (item == null) { return false; }
			return item.Reverse;
		}

		public void set_ArticleMarkReverse(short id, bool value)
		{
			ArticleMarkItem item = GetArticleMarkItem(id);
			if (item != null && item.Reverse != value) {
				Backup();
				item.Reverse = value;
			}
		}

		public bool get_ArticleMarkSubscriptReverse(short id)
		{
			ArticleMarkItem item = GetArticleMarkItem(id);
			if (item == null) { return false; }
			return item.SubscriptReverse;
		}

		public void set_ArticleMarkSubscriptReverse(short id, bool value)
		{
			ArticleMarkItem item = GetArticleMarkItem(id);
			if (item != null && item.SubscriptReverse != value) {
				Backup();
				item.SubscriptReverse = value;
			}
		}

		public bool ArticleMarkBackground
		{
			set
			{
				if (articleMarkBackground != value) {
					Backup();
					articleMarkBackground = value;
				}
			}
			get
			{
				return articleMarkBackground;
			}
		}

		public bool ArticleMarkSubscriptBackground
		{
			set
			{
				if (articleMarkSubscriptBackground != value) {
					Backup();
					articleMarkSubscriptBackground = value;
				}
			}
			get
			{
				return articleMarkSubscriptBackground;
			}
		}

		public bool ArticleMarkEmptyPlumbing
		{
			set
			{
				if (articleMarkDetail.EmptyPlumbing != value) {
					Backup();
					articleMarkDetail.EmptyPlumbing = value;
					// Changing the detail can leave nothing to mark, so existing marks are removed
					// when RemoveAllArticleMarkIfNoArticleMark finds no article mark left; the
					// same step follows each detail setter below.
					RemoveAllArticleMarkIfNoArticleMark();
				}
			}
			get
			{
				return articleMarkDetail.EmptyPlumbing;
			}
		}

		public short[] ArticleMarkPowerLines
		{
			set
			{
				// This comparison uses the array references, so assigning a new array with equal
				// contents still counts as a change.
				if (articleMarkDetail.PowerLines != value) {
					Backup();
					articleMarkDetail.PowerLines = value;
					RemoveAllArticleMarkIfNoArticleMark();
				}
			}
			get
			{
				return articleMarkDetail.PowerLines;
			}
		}

		public short[] ArticleMarkEarthLines
		{
			set
			{
				if (articleMarkDetail.EarthLines != value) {
					Backup();
					articleMarkDetail.EarthLines = value;
					RemoveAllArticleMarkIfNoArticleMark();
				}
			}
			get
			{
				return articleMarkDetail.EarthLines;
			}
		}

		public string ArticleMarkSubScript
		{
			set
			{
				if (articleMarkDetail.Subscript != value) {
					Backup();
					articleMarkDetail.Subscript = value;
					RemoveAllArticleMarkIfNoArticleMark();
				}
			}
			get
			{
				return articleMarkDetail.Subscript;
			}
		}
		public SubscriptAngleMode SubscriptAngleModeType
		{
			get => subscriptAngleMode;
			set
			{
				if (subscriptAngleMode != value) {
					Backup();
					subscriptAngleMode = value;
				}
			}
		}

		// ******************************************************************
		public ArticleMarkDetail ArticleMarkDetail
		{
			set
			{
				// The test uses ArticleMarkDetail.Equals. When the new value equals a freshly
				// created empty detail, all marks are removed before the new detail is stored.
				if (!articleMarkDetail.Equals(value)) {
					Backup();
					if (value.Equals(ArticleMarkDetail.CreateEmptyMarkDetail())) {
						RemoveAllArticleMark();
					}
					articleMarkDetail = value;
				}
			}
			get
			{
				return articleMarkDetail;
			}
		}
		public UInt32 ConstructDivisionID
		{
			set
			{
				// IsDoubleLine depends on constructDivisionID, so the old state must be read
				// before the ID is replaced.
				bool oldIsDoubleLine = this.IsDoubleLine;
				if (constructDivisionID != value) {
					Backup();
					constructDivisionID = value;
					// Both directions reset: entering double-line clears curve, omit marks, board
					// names and bend radius, and leaving it starts from those same cleared values.
					// Each of those setters takes its own Backup only if its value actually
					// changes.
					if (IsDoubleLine || oldIsDoubleLine) {
						IsCurve = false;
						OmitMarkTypeS = ElectricWireMark.Type.NONE;
						OmitMarkTypeE = ElectricWireMark.Type.NONE;
						BoardNameS = "";
						BoardNameE = "";
						BendRadius = 0;
					}
				}
			}
			get
			{
				return constructDivisionID;
			}
		}

		public UInt32 ConstructDivisionIDByProperty
		{
			set
			{
				bool oldIsDoubleLine = this.IsDoubleLine;
				if (constructDivisionID != value) {
					Backup();
					constructDivisionID = value;
					if (IsDoubleLine || oldIsDoubleLine) {
						IsCurve = false;
						OmitMarkTypeS = ElectricWireMark.Type.NONE;
						OmitMarkTypeE = ElectricWireMark.Type.NONE;
						BoardNameS = "";
						BoardNameE = "";
						BendRadius = 0;
					}

					// The height adjustment needs a registered division and at least two points;
					// otherwise only the ID and the double-line resets above apply.
					if (ConstructDivisionSetting.Infos.Contains(ConstructDivisionID) && Points != null && Points.Count > 1) {
						double dH = 0;
						if (ConstructDivisionSetting.Infos[ConstructDivisionID].Type == ConstructDivisionInfo.HeightType.FLOOR) {
							int floorIndex = FloorHeightSetting.GetOrderIndex(BaseFloorName);
							// For a FLOOR-type division the target height comes from the base
							// floor's entry, or from the floor before it when the base floor is
							// the last one, minus the division's FloorHeight. Other types use the
							// division's Height directly.
							if (floorIndex + 1 < FloorHeightSetting.FloorCount) {
								FloorHeightSetting.GetFloorHeight(FloorHeightSetting.get_FloorName(floorIndex), ref dH);
							} else {
								FloorHeightSetting.GetFloorHeight(FloorHeightSetting.get_FloorName(floorIndex - 1), ref dH);
							}
							UInt32 conDivID;
							conDivID = constructDivisionID;
							dH -= ConstructDivisionSetting.Infos[conDivID].FloorHeight;
						} else {
							dH = ConstructDivisionSetting.Infos[ConstructDivisionID].Height;
						}
						Point start = StartPoint;
						// Same shift as the Interval setter, with dH as the target. For example
						// Height 2500, Interval 300 and start.Z 1300 give start.Z = 2500 - 300 +
						// 1300 = 3500.
						start.Z = dH - Interval + start.Z;
						StartPoint = start;
					}
				}
			}
			get
			{
				return constructDivisionID;
			}
		}
		public Point Normal
		{
			set
			{
				if (normal != value) {
					Backup();
					normal = value;
					// The start point stays fixed and every later vertex is re-projected onto the
					// new plane, so the shape can change, which is why the auto hidden-line diff
					// items are cleared afterwards.
					for (int i = 1; i < pointArray.Count; i++) {
						Point p = this.Normal;
						pointArray[i] = Plane.Project(StartPoint, p, pointArray[i]);
					}
					ClearAutoHiddenLineDiffItems();
				}
			}
			get
			{
				return normal;
			}
		}

		public string ArticleMarkTypeName
		{
			get
			{
				string result = "";
				// An ID with no registered info yields an empty name; ConstructDivisionTypeName
				// below follows the same rule.
				if (ArticleMarkSetting.Infos[ArticleMarkInfoID] != null) {
					result = ArticleMarkSetting.Infos[ArticleMarkInfoID].Name;
				}
				return result;
			}
		}

		public string ConstructDivisionTypeName
		{
			get
			{
				string result = "";
				if (ConstructDivisionSetting.Infos[ConstructDivisionID] != null) {
					result = ConstructDivisionSetting.Infos[ConstructDivisionID].Name;
				}
				return result;
			}
		}

		/// <summary>
		/// Private, so it is changed only from inside the class, for example by the omit-mark and
		/// construct-division setters. It reads as empty while the wire is double-line, even if a
		/// name is stored.
		/// </summary>
		string BoardNameS
		{
			set
			{
				if (boardNameS != value) {
					Backup();
					boardNameS = value;
				}
			}
			get
			{
				if (IsDoubleLine) {
					return "";
				}
				return boardNameS;
			}
		}

		string BoardNameE
		{
			set
			{
				if (boardNameE != value) {
					Backup();
					boardNameE = value;
				}
			}
			get
			{
				if (IsDoubleLine) {
					return "";
				}
				return boardNameE;
			}
		}

		/// <summary>
		/// Lookup order is the exact viewport, then key 0, then 0. With gaps {0: 5, 12: 8},
		/// viewport 12 gives 8, viewport 7 gives 5, and an empty table gives 0.
		/// </summary>
		public double get_StartGap(uint ViewportID)
		{
			if (gapSs.ContainsKey(ViewportID)) {
				return gapSs[ViewportID];
			} else if (gapSs.ContainsKey(0)) {
				return gapSs[0];
			}
			return 0;
		}

		public void set_StartGap(uint ViewportID, double value)
		{
			// Returns early only when this exact key already holds the value. A value equal to the
			// key-0 fallback still adds an explicit entry, and every real change ends with
			// UpdateHiddenLineMarks.
			if (gapSs.ContainsKey(ViewportID) && gapSs[ViewportID] == value) {
				return;
			}
			Backup();
			if (gapSs.ContainsKey(ViewportID)) {
				gapSs[ViewportID] = value;
			} else {
				gapSs.Add(ViewportID, value);
			}
			UpdateHiddenLineMarks();
		}

		/// <summary>
		/// IndexerName gives this end-gap indexer the compiled property name EndGap; the get and
		/// set rules mirror get_StartGap and set_StartGap.
		/// </summary>
		[IndexerName("EndGap")]
		public double this[uint ViewportID]
		{
			set
			{
				if (gapEs.ContainsKey(ViewportID) && gapEs[ViewportID] == value) {
					return;
				}
				Backup();
				if (gapEs.ContainsKey(ViewportID)) {
					gapEs[ViewportID] = value;
				} else {
					gapEs.Add(ViewportID, value);
				}
				UpdateHiddenLineMarks();
			}
			get
			{
				if (gapEs.ContainsKey(ViewportID)) {
					return gapEs[ViewportID];
				} else if (gapEs.ContainsKey(0)) {
					return gapEs[0];
				}
				return 0;
			}
		}

		// ******************************************************************
		// リンクが設定されているか？
		// ******************************************************************
		public bool IsLinkedSymbolS
		{
			// True when a linkage item with the start-side linkage name exists; the same test
			// makes OmitMarkTypeS read as NONE.
			get { return ContainsLinkageItem(GetLinkageName(true)); }
		}

		// ******************************************************************
		// リンクが設定されているか？
		// ******************************************************************
		public bool IsLinkedSymbolE
		{
			get { return ContainsLinkageItem(GetLinkageName(false)); }
		}

		// ******************************************************************
		public bool IsBezier
		{
			// A Bezier needs the curve flag and at least three points; two points stay a straight
			// segment even with IsCurve set.
			get => IsCurve && Points.Count > 2 && !IsDoubleLine;
		}
		public bool IsDoubleLine
		{
			get
			{
				// An ID that is not registered, including the default 0 unless it is registered,
				// counts as single-line.
				if (ConstructDivisionSetting.Infos.Contains(ConstructDivisionID)) {
					return ConstructDivisionSetting.Infos[ConstructDivisionID].LinesFlag;
				}
				return false;
			}
		}

		public double DoubleLineDistance
		{
			get
			{
				if (ConstructDivisionSetting.Infos.Contains(ConstructDivisionID)) {
					return ConstructDivisionSetting.Infos[ConstructDivisionID].Width;
				}
				// Falls back to a width of 2 when the construct division ID is not registered.
				return 2;
			}
		}
		public PointArray GetDisplayPoints(IDrawingSurface drawingSurface)
		{
			// The per-viewport start and end gap vectors come from the drawing surface and go to
			// GetLinkPoints, which builds the points actually drawn.
			Point startGapPoint = GetStartGapVector(drawingSurface);
			Point endGapPoint = GetEndGapVector(drawingSurface);
			PointArray pa = GetLinkPoints(drawingSurface, startGapPoint, endGapPoint);
			return pa;
		}
		public PointArray GetDisplayPointsNoGap(IDrawingSurface drawingSurface)
		{
			// Point.Empty for both ends gives the linked display points without either gap
			// applied.
			Point endGapPoint = Point.Empty;
			Point startGapPoint = Point.Empty;
			PointArray pa = GetLinkPoints(drawingSurface, startGapPoint, endGapPoint);
			return pa;
		}
		public override ViewportClip.CutTypes ClipCutType
		{
			// Always reports CutTypes.ALL for viewport clipping, whatever the wire's state.
			get { return ViewportClip.CutTypes.ALL; }
		}
	}
}
