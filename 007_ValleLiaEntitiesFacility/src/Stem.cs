/*
 * Represents a stem as a facility entity. It keeps nine on/off flags that filter the primitive
 * groups it draws, plus an electrical condition that filters its listed property IDs. The flags
 * are read and written by name through GetParameter/SetParameter and persisted by Read/Write.
 * Copy, Clone and the save/load pair keep the flags and the owned Parts object together.
 * Aggregation, CEQ, IFC and DordeNo exports derive their rows from one aggregate group key, which
 * is resolved through the StemTable and language value lists, and from the base point mapped to
 * paper coordinates.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility {
	/// <summary>
	/// 躯体
	/// </summary>
	[Serializable()]
	public class Stem : FacilityEntity, IMeasure, IDordeNoExport {
		#region フィールド

		/// <summary>
		/// アウトレイン表示フラグ
		///            アウトラインを表示するか否か
		///         
		/// </summary>
		private bool dispOutline;

		/// <summary>
		/// 詳細図形表示フラグ
		///            詳細図形を表示するか否か
		///         
		/// </summary>
		private bool dispDetail;

		/// <summary>
		/// 基礎表現表示フラグ
		///            基礎の表現を表示するか否か
		///         
		/// </summary>
		private bool dispBasis;

		/// <summary>
		/// 寸法表示フラグ
		///            寸法の表示するか否か
		///         
		/// </summary>
		private bool dispSize;

		/// <summary>
		/// 注記表示フラグ
		///            注記を表示するか否か
		///         
		/// </summary>
		private bool dispNote;

		/// <summary>
		/// 配置図用表示フラグ
		///            配置図用の表現（ハッチング等）を表示するか否か
		///         
		/// </summary>
		private bool dispArrange;

		/// <summary>
		/// 設置工法表示フラグ
		///            設置固定（床付けフック等）の表現を表示するか否か
		///         
		/// </summary>
		private bool dispFix;

		/// <summary>
		/// メンテナンス確保表示フラグ
		///            メンテナンススペース等の確保を表示するか否か
		///         
		/// </summary>
		private bool dispServicespace;

		/// <summary>
		/// 廃止・その他表示フラグ
		///            廃止・その他のグループを表示するか否か
		///         
		/// </summary>
		private bool dispEtc;

		/// <summary>
		/// Parts object held by the entity itself. GetPrimitives prefers it over the library part
		/// item, and it is persisted under the "Parts." key prefix.
		/// </summary>
		private Parts parts;

		/// <summary>
		/// Electrical condition string. Read turns an empty value into "条件なし", and GetPropertyIDs
		/// uses it to drop the property IDs of the opposite supply frequency.
		/// </summary>
		private string conditionElec;
		#endregion

		#region 生成と分解

		/// <summary>
		/// オブジェクトを生成する。
		/// </summary>
		public Stem() {
			// Only the detail flag starts on, so a new stem draws its group-2 primitives and hides
			// the other eight filtered groups until they are switched on.
			dispDetail = true;
		}
		#endregion

		#region プロパティー
		/// <summary>
		/// アウトレイン表示フラグを照会または設定する。
		/// </summary>
		public bool DispOutline {
			get {
				return dispOutline;
			}
			set {
				// Backup is called before the field changes and only when the value actually
				// differs, so assigning the current value records nothing; every flag setter below
				// follows the same pattern.
				if (dispOutline != value) {
					Backup();
					dispOutline = value;
				}
			}
		}

		/// <summary>
		/// 詳細図形表示フラグを照会または設定する。
		/// </summary>
		public bool DispDetail {
			get {
				return dispDetail;
			}
			set {
				if (dispDetail != value) {
					Backup();
					dispDetail = value;
				}
			}
		}

		/// <summary>
		/// 基礎表現表示フラグを照会または設定する。
		/// </summary>
		public bool DispBasis {
			get {
				return dispBasis;
			}
			set {
				if (dispBasis != value) {
					Backup();
					dispBasis = value;
				}
			}
		}

		/// <summary>
		/// 寸法表示フラグを照会または設定する。
		/// </summary>
		public bool DispSize {
			get {
				return dispSize;
			}
			set {
				if (dispSize != value) {
					Backup();
					dispSize = value;
				}
			}
		}

		/// <summary>
		/// 注記表示フラグを照会または設定する。
		/// </summary>
		public bool DispNote {
			get {
				return dispNote;
			}
			set {
				if (dispNote != value) {
					Backup();
					dispNote = value;
				}
			}
		}

		/// <summary>
		/// 配置図用表示フラグを照会または設定する。
		/// </summary>
		public bool DispArrange {
			get {
				return dispArrange;
			}
			set {
				if (dispArrange != value) {
					Backup();
					dispArrange = value;
				}
			}
		}

		/// <summary>
		/// 設置工法表示フラグを照会または設定する。
		/// </summary>
		public bool DispFix {
			get {
				return dispFix;
			}
			set {
				if (dispFix != value) {
					Backup();
					dispFix = value;
				}
			}
		}

		/// <summary>
		/// メンテナンス確保を照会または設定する。
		/// </summary>
		public bool DispServicespace {
			get {
				return dispServicespace;
			}
			set {
				if (dispServicespace != value) {
					Backup();
					dispServicespace = value;
				}
			}
		}

		/// <summary>
		/// 廃止・その他グループの表示フラグを照会または設定する。
		/// </summary>
		public bool DispEtc {
			get {
				return dispEtc;
			}
			set {
				if (dispEtc != value) {
					Backup();
					dispEtc = value;
				}
			}
		}


		/// <summary>
		/// 電気条件を照会または設定する。
		/// </summary>
		public string ConditionElec {
			get { return conditionElec; }
			set {
				// Equality is checked first so that reassigning the same string skips Backup.
				if (conditionElec == value) {
					return;
				}
				Backup();
				conditionElec = value;
			}
		}

		/// <summary>
		/// 集計キー１を照会する。
		/// </summary>
		public override string AggregateBunruiKey {
			get {
				return "Machine";
			}
		}

		/// <summary>
		/// 集計キー2を照会する。
		/// </summary>
		public override string AggregateGroupKey {
			get {
				// An explicit AggregateGroupKey property wins. The table lookups below run only
				// when it is exactly the empty string, so a null value is returned unchanged.
				string aggregateKey = GetPropertyValue("AggregateGroupKey");

				if (aggregateKey == "") {

					// The value lists are tried in the fixed order JP, CN, EN, and the first
					// language that maps the group to a non-empty name decides the key.
					List<SpotPartsTreeLanguage> spptkbList = new List<SpotPartsTreeLanguage>();

					spptkbList.Add(SpotPartsTreeLanguage.JP);
					spptkbList.Add(SpotPartsTreeLanguage.CN);
					spptkbList.Add(SpotPartsTreeLanguage.EN);

					//電気は別のロジック

					string aggregateGroup1;
					// Electric stems take their first group from the StemTable category name for
					// the undivided stem code. Other stems use AggregateGroup1.
					if (IsElectricStemCode()) {
						string categoryName, partitionName, subPartitionName, subSubPartitionName;
						categoryName = null;
						partitionName = null;
						subPartitionName = null;
						subSubPartitionName = null;
						// All four names start as null because they are passed by ref. Only the
						// category name is used afterwards.
						Application.StemTable.GetCategoryName(GetStemCodeNoDivide(), ref categoryName, ref partitionName, ref subPartitionName, ref subSubPartitionName);
						aggregateGroup1 = categoryName;
					}
					else {
						aggregateGroup1 = AggregateGroup1;
					}

					for (int i = 0; i < spptkbList.Count; i++) {
						string keyName = "StemAggregateGroupKeyName";

						// A language whose value-list set has no StemAggregateGroupKeyName list is
						// skipped, not treated as an error.
						ValueList valueLists = Application.get_ValueLists(spptkbList[i])[keyName];
						if (valueLists != null) {
							string aggregateGroupKeyName = valueLists.get_NameOfValue(aggregateGroup1);

							// The break happens once a name is found, even if the key lookup for
							// that name returns "". In that case the fallback below still runs
							// with the raw group.
							if (!string.IsNullOrEmpty(aggregateGroupKeyName)) {
								aggregateKey = Application.StemTable.GetAggregateGroupKey(aggregateGroupKeyName);
								break;
							}
						}
					}

					// Fallback for when no language mapped the group, or the mapped name gave an
					// empty key: the group string itself is looked up as a key name.
					if (aggregateKey == "") {
						aggregateKey = Application.StemTable.GetAggregateGroupKey(aggregateGroup1);
					}
				}

				return aggregateKey;
			}

		}

		/// <summary>
		/// 集計分類１を照会する。
		/// </summary>
		public override string AggregateGroup1 {
			get {
				// The first group is read through GetAggregateValue with a property name and an
				// alternate key. GetStemCode and AggregateGroupKey both depend on it.
				return GetAggregateValue("中分類", "Group1");
			}
		}

		/// <summary>
		/// 集計分類２を照会する。
		/// </summary>
		public override string AggregateGroup2 {
			get {
				return GetAggregateValue("小分類", "Group2");
			}
		}

		/// <summary>
		/// 集計分類３を照会する。
		/// </summary>
		public override string AggregateGroup3 {
			get {
				return GetAggregateValue("細分類", "Group3");
			}
		}
		#endregion

		#region プロテクテッドメソッド
		/// <summary>
		/// Returns the entity's own Parts object, or null when none has been loaded. Callers then
		/// fall back to the library part item.
		/// </summary>
		protected Parts GetParts() {
			Parts tkb = parts;
			if (tkb != null) {
				return tkb;
			}
			return null;
		}
		#endregion

		#region パブリックメソッド
		/// <summary>
		/// 電気躯体かどうかを判定する。
		/// </summary>
		/// <returns>電気躯体の場合true</returns>
		public bool IsElectricStemCode() {
			bool retVal = false;
			// The test uses the undivided stem code, not GetStemCode, so it classifies by the
			// table category rather than by the part item's category code.
			retVal = Application.StemTable.IsElectricCategory(GetStemCodeNoDivide());
			return retVal;
		}

		/// <summary>
		/// Builds one aggregation row for this stem. When an aggregate file is given, the stem is
		/// skipped (null) unless the file contains its group key. Empty text fields then get
		/// bracketed placeholder strings, so unset values still form a visible group.
		/// </summary>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile) {
			if (aggregateFile != null) {
				if (!aggregateFile.ContainsGroupKey(AggregateGroupKey)) {
					return null;
				}
			}

			// One element is always returned here, and Value is set to 1 at the end, so each stem
			// counts as a single unit in the totals.
			AggregateData[] retVal = new AggregateData[1];
			AggregateDataMachine aggregateData = new AggregateDataMachine();
			retVal[0] = aggregateData;

			aggregateData.GroupKey = AggregateGroupKey;

			aggregateData.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);

			Layer layer = FindLayer(LayerID);
			// A missing layer gives an empty layer name rather than a failure.
			string layerName = "";
			if (layer != null) {
				layerName = layer.Name;
			}

			aggregateData.Layer = layerName;
			aggregateData.Floor = BaseFloorAggregate;
			aggregateData.Group1 = AggregateGroup1;
			aggregateData.Group2 = AggregateGroup2;
			aggregateData.Group3 = AggregateGroup3;

			aggregateData.MachineName = GetPropertyValue("型式名称");
			aggregateData.ModelNumber = GetPropertyValue("メーカー型番");

			aggregateData.PartsCode = PartsCode;
			if (aggregateFile != null) {
				if (string.IsNullOrWhiteSpace(PartsCode)) {
					aggregateData.PartsCode = "[機器番号未設定]";
				}
			}

			aggregateData.CircuitNumber = ElCircuitNumberName;
			if (aggregateFile != null) {
				if (string.IsNullOrWhiteSpace(ElCircuitNumberName)) {
					aggregateData.CircuitNumber = "[回路番号未設定]";
				}
			}

			// The blink partition is read only for entities that support it. Without an aggregate
			// file it is never copied into the row at all.
			string blinkPartition = "";
			if (IsBlinkPartitionEntity()) {
				blinkPartition = GetPropertyValue("ElAppliances.BlinkPartition", "");
			}
			if (aggregateFile != null) {
				if (!string.IsNullOrWhiteSpace(blinkPartition)) {
					aggregateData.BlinkPartition = blinkPartition;
				}
				else {
					aggregateData.BlinkPartition = "[点滅区分未設定]";
				}
			}
			SetAggregateCustomPropertyZoneData(arg, aggregateData);

			// Part-information columns are added only for entities that IsMachineAggregate
			// accepts. Custom-property zone data is set for every row.
			if (IsMachineAggregate()) {
				SetAggregatePartsInformationData(arg, aggregateData);
			}

			aggregateData.Value = 1;
			return retVal;
		}

		/// <summary>
		/// The shape ID adds the mirror flag and scale to the part's full ID, so two stems using
		/// the same part but differently mirrored or scaled get different IFC shapes, e.g.
		/// "&lt;FullID&gt;|[ReverseX]True|[Scale]2".
		/// </summary>
		public override string GetIfcShapeID() {
			string retVal = PartsID.FullID;

			retVal += "|" + "[ReverseX]" + PartsAlignmentInfo.ReverseX;
			retVal += "|" + "[Scale]" + PartsAlignmentInfo.Scale;
			return retVal;
		}

		/// <summary>
		/// スパイダープラスの基点を獲得する
		/// </summary>
		/// <returns></returns>
		public virtual Point DordeNoBasePoint {
			get {
				Point retPoint;

				// For externally referenced entities the external base point is added, so the
				// exported point matches where the entity appears in the host drawing.
				if (IsExternal) {
					Point ext = ExternalBasePoint;

					retPoint = BasePoint + ext;
				}
				else {
					retPoint = BasePoint;
				}
				return retPoint;
			}
		}

		/// <summary>
		/// スパイダープラスのデータを取得する。
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport) {
			// Each export type produces a fixed-width string row, and null means this stem is not
			// part of that export. The Lighting and Outlet branches filter by code or group key,
			// while Exterior always produces a row and Emergency does so whenever the emergency
			// lighting list is non-null.
			string[] retVal;
			//図6.2.2/図6.2.3
			if (type == IDordeNoExport.DordeNoExportType.Lighting) {
				// Only stem codes with the 5005300 prefix qualify. Unless the code also has the
				// longer 50053001100 prefix, the four digits after the prefix must lie in
				// 3000–5306.
				string stemCode = GetStemCode();
				if (!stemCode.StartsWith("5005300")) {
					return null;
				}

				if (!stemCode.StartsWith("50053001100")) {
					//3000～5306
					string codeData = "5005300";
					// Example: a code starting "50053004000" has "4000" after the seven-character
					// prefix, which is within range, so the row is built and typed as "パッケージエアコン".
					double codeNumber = StringConvert.ToDouble(stemCode.Substring(codeData.Length, 4));
					if (codeNumber < 3000 || codeNumber > 5306) {
						return null;
					}
				}

				// Thirteen columns are allocated, but indices 11 and 12 are never assigned and
				// stay null.
				retVal = new string[13];
				//図形識別ID
				retVal[0] = GUID;
				//名称
				retVal[1] = Appellation;
				//機器番号
				retVal[2] = PartsCode;
				//予定名
				retVal[3] = "";
				//参照階
				retVal[4] = BaseFloorName;
				//ゾーン名
				retVal[5] = GetParameter("DependZoneProperty____ROOM___");

				//_X座標（位置）
				//Ｙ座標は図面サイズから移動している
				double lstH = Calc.Round(exportCurrentLayout.Size.Height, 2);
				//2023/05/16 ベースポイントに外部参照基点が含まれていない不具合の修正
				Point p = BasePoint;
				if (IsExternal) {
					Point ext = ExternalBasePoint;

					p = BasePoint + ext;
				}

				// Paper Y is flipped against the layout height rounded to two places. For example,
				// height 297 and paper Y 50 give an exported Y of 247.
				Point pos = exportCurrentViewport.PointToPaper(p);
				double wtmp = lstH - pos.Y;
				pos.Y = wtmp;
				retVal[6] = Calc.Round(pos.X, 2).ToString();
				//_Y座標（位置）
				retVal[7] = Calc.Round(wtmp, 2).ToString();
				//設置形態
				retVal[8] = "";
				//レイヤー名
				retVal[9] = LayerName;

				//種別 5005300
				if (stemCode.StartsWith("5005300")) {
					// The type column repeats the prefix tests from the start of this branch, so
					// every code that got this far gets one of the two labels.
					if (stemCode.StartsWith("50053001100")) {
						retVal[10] = "空調機";
					}
					else {
						//3000～5306
						string codeData = "5005300";
						double typeCodeNumber = StringConvert.ToDouble(stemCode.Substring(codeData.Length, 4));
						if (typeCodeNumber >= 3000 && typeCodeNumber <= 5306) {
							retVal[10] = "パッケージエアコン";
						}
					}
				}

				return retVal;
			}

			//図6.6.2
			if (type == IDordeNoExport.DordeNoExportType.Outlet) {
				// Only stems whose group key is "Outlet" produce an outlet row. Any other key
				// falls out of the switch, and the remaining type checks fail, so null is
				// returned.
				switch (AggregateGroupKey) {
					case ("Outlet"):
						retVal = new string[10];
						//図形識別ID
						retVal[0] = GUID;
						//回路番号
						retVal[1] = ElCircuitNumberName;
						//名称
						retVal[2] = Appellation;
						//機器番号
						retVal[3] = PartsCode;
						
						// The voltage column stays empty if the ElVoltage parameter yields
						// nothing.
						string supplyStr = "";
						this.GetParameter("ElVoltage", out supplyStr);
						//供給電圧
						retVal[4] = supplyStr;
						//参照階
						retVal[5] = BaseFloorName;
						//ゾーン
						retVal[6] = GetParameter("DependZoneProperty____ROOM___");

						//_X座標（位置）
						//Ｙ座標は図面サイズから移動している
						double lstH = Calc.Round(exportCurrentLayout.Size.Height, 2);
						//2023/05/16 ベースポイントに外部参照基点が含まれていない不具合の修正
						Point p = BasePoint;
						if (IsExternal) {
							Point ext = ExternalBasePoint;

							p = BasePoint + ext;

						}
						Point pos = exportCurrentViewport.PointToPaper(p);
						double wtmp = lstH - pos.Y;
						pos.Y = wtmp;
						retVal[7] = Calc.Round(pos.X, 2).ToString();
						//_Y座標（位置）
						retVal[8] = Calc.Round(wtmp, 2).ToString();
						//レイヤー名
						retVal[9] = LayerName;
						return retVal;
				}
			}

			//図5.5.2
			if (type == IDordeNoExport.DordeNoExportType.Exterior) {
				// This row is sparse: only the ID, name, floor, zone, coordinates and layer
				// columns are filled, and the other indices stay null.
				retVal = new string[13];
				//図形識別ID
				retVal[0] = GUID;
				//名称
				retVal[4] = Appellation;
				//参照階
				retVal[7] = BaseFloorName;
				//ゾーン
				retVal[8] = GetParameter("DependZoneProperty____ROOM___");

				//Ｙ座標は図面サイズから移動している
				//2023/05/16 ベースポイントに外部参照基点が含まれていない不具合の修正
				Point p = BasePoint;
				if (IsExternal) {
					Point ext = ExternalBasePoint;

					p = BasePoint + ext;
				}

				Point pos = exportCurrentViewport.PointToPaper(p);
				// Same Y flip as the other branches, written inline: the rounded layout height
				// minus the paper Y.
				double wtmp = Calc.Round(exportCurrentLayout.Size.Height, 2) - pos.Y;
				pos.Y = wtmp;
				//X座標
				retVal[9] = Calc.Round(pos.X, 2).ToString();
				//Y座標
				retVal[10] = Calc.Round(wtmp, 2).ToString();
				//レイヤー名
				retVal[11] = LayerName;
				return retVal;
			}

			//図5.3.2
			if (type == IDordeNoExport.DordeNoExportType.Emergency && GetFullEmergencyLightingItemList() != null) {
				// The emergency list is fetched again with the argument true to fill the lamp
				// column. A null result there leaves that column empty.
				retVal = new string[10];
				//図形識別ID
				retVal[0] = GUID;
				//参照階
				retVal[1] = BaseFloorName;
				//ゾーン
				retVal[2] = GetParameter("DependZoneProperty____ROOM___");
				//予定名
				retVal[3] = "";
				EmergencyLightingItemList item = GetFullEmergencyLightingItemList(true);
				if (item == null) {
					retVal[4] = "";
				}
				else {
					// Only an illuminance of exactly 2 gives the "蛍光灯/LED" label, and any other
					// value gives "白熱電球".
					if (item.Illuminance == 2f) {
						retVal[4] = "蛍光灯/LED";
					}
					else {
						retVal[4] = "白熱電球";
					}
				}

				//取り付け高さ
				Point p = BasePoint;
				if (IsExternal) {
					Point ext = ExternalBasePoint;

					p = BasePoint + ext;
				}
				// The mounting height is the point's Z turned into a height relative to the named
				// base floor, then rounded to two places.
				double reviceH = FloorHeightSetting.GetReviceHeightFromFloor(p.Z, BaseFloorName);
				retVal[5] = Calc.Round(reviceH, 2).ToString();

				//_X座標（位置）
				//Ｙ座標は図面サイズから移動している
				double lstH = Calc.Round(exportCurrentLayout.Size.Height, 2);
				Point pos = exportCurrentViewport.PointToPaper(p);
				double wtmp = lstH - pos.Y;
				pos.Y = wtmp;
				retVal[6] = Calc.Round(pos.X, 2).ToString();
				//_Y座標（位置）
				retVal[7] = Calc.Round(wtmp, 2).ToString();

				//_参照軸(X)
				retVal[8] = Database.get_ArchiBaseLineList(exportCurrentViewport.ID).GetXPositionText(p, 2);

				//_参照軸(Y)
				retVal[9] = Database.get_ArchiBaseLineList(exportCurrentViewport.ID).GetYPositionText(p, 2);

				// The last two columns give the point's position as text against the architectural
				// grid lines of the viewport being exported.
				return retVal;
			}
			// Reached by every other export type, and by the Outlet type when the group key does
			// not match.
			return null;
		}
		#endregion

		#region looks
		public override bool EnablePropertyPurpose {
			get {
				return false;
			}
		}

		public override bool EnablePropertyPartsSubSet {
			get {
				return false;
			}
		}

		public override bool IsShowSingleMark() {
			return true;
		}
		#endregion

		#region 継承メソッド
		/// <summary>
		/// チェーンアイテムを設定し、図形変更を行う。
		/// </summary>
		/// <param name="point">設備の基準点</param>
		/// <param name="vector">設備のX方向単位ベクトル</param>
		/// <returns>ステータス</returns>
		public override short FindAndCreateChainedItem(Point point, Point vector) {
			// Chain creation here simply rebuilds the extended chained items from the given base
			// point and X direction.
			return UpdateExtendChainedItem(point, vector);
		}

		/// <summary>
		/// キーにしたがって、プリミティブデータを常時描画するか判定する。
		/// </summary>
		/// <param name="key">プリミティブキー</param>
		/// <returns>trueの場合、常時描画する。</returns>
		public override bool IsAlwaysPaintPrimitiveSolid(string key) {
			// Only the speaker range circle is not forced to always paint solid, and every other
			// key is.
			if (key == "SpeakerRangeCircle") {
				return false;
			}
			return true;
		}
		#endregion

		#region プロパティ


		public override string EntityType {
			get {
				// The entity type includes the aggregate group key, so stems in different groups
				// report different types. IsNearShape relies on this to refuse matches across
				// groups.
				string retVal = "Facility.Stem." + AggregateGroupKey;
				return retVal;
			}
		}


		public override bool IsLibraryCache {
			get {
				return true;
			}
		}

		public override bool EnableAggregate {
			get {
				return true;
			}
		}

		public override bool Is3DPartsOnly {
			get {
				return false;
			}
		}
		#endregion

		#region 型
		/// <summary>
		/// Gets primitives from the entity's own Parts first, then the library part item, and
		/// finally a placeholder question part. It then strips the groups whose display flag is
		/// off, and applies the single-depiction cross, hide-area mode and speaker range circle.
		/// </summary>
		public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface) {
			Primitives.Primitives retVal;
			PartsAlignmentInfo iar = PartsAlignmentInfo;
			bool singleSpotLighting = canSingleDepiction(drawingSurface);
			if (singleSpotLighting) {
				// In single depiction the scale is the product of three factors. For example,
				// viewport single scale 2, SingleScale 0.5 and part scale 1 give 1.
				iar.Scale = get_SingleScale(drawingSurface.ViewportID) * SingleScale * iar.Scale;
			}

			// The owned Parts object receives ValueParameter.Parameter, while library items
			// receive ValueParameter itself.
			Parts tkb = GetParts();
			if (tkb != null) {
				retVal = tkb.GetPrimitives(iar, ValueParameter.Parameter, drawingSurface);
			}
			else {
				PartsItem b = GetPartsItem();
				if (b == null) {
					// With no part item, a question-mark part in the current parts language is
					// drawn instead. That result returns early, so the display-flag filtering
					// below does not apply to it.
					PartsID idqps = PartsID.GetQuestionPartsID(PartsID.GetPartsLanguage());
					PartsItem pi = GetPartsItem(idqps);
					if (pi != null) {
						retVal = pi.GetPrimitives(iar, ValueParameter, drawingSurface);

						if (IsElectricWireHideArea(drawingSurface)) {
							SetHideAreaMode(retVal);
						}

						return retVal;

					}
					return null;
				}
				retVal = b.GetPrimitives(iar, ValueParameter, drawingSurface);
			}

			//見せなくするものを処理
			if (retVal != null && retVal.Count != 0) {
				// Removals are collected first and applied after the loop, so the key set is not
				// changed while it is being enumerated.
				List<string> removeKeyList = new List<string>();
				//プリミティブキーをサーチ
				foreach (string key in retVal.Keys) {
					if (!string.IsNullOrEmpty(key)) {
						// The first character of a key picks its display group. Keys starting with
						// "_" are always kept.
						string keyNo = key.Substring(0, 1);
						if (keyNo == "_") {
							//名称以外は表示制御のオンオフフラグを見る
							continue;
						}

						// Digits 1–9 map to the nine flags in declaration order; e.g. key "3…"
						// gives 3−1=2, which is DispBasis. A leading "0" gives −1 and falls to
						// default, so it is kept.
						switch (StringConvert.ToInt32(keyNo) - 1) {
							case 0:
								if (DispOutline) { continue; }
								removeKeyList.Add(key);
								continue;
							case 1:
								if (DispDetail) { continue; }
								removeKeyList.Add(key);
								continue;
							case 2:
								if (DispBasis) { continue; }
								removeKeyList.Add(key);
								continue;
							case 3:
								if (DispSize) { continue; }
								removeKeyList.Add(key);
								continue;
							case 4:
								if (DispNote) { continue; }
								removeKeyList.Add(key);
								continue;
							case 5:
								if (DispArrange) { continue; }
								removeKeyList.Add(key);
								continue;
							case 6:
								if (DispFix) { continue; }
								removeKeyList.Add(key);
								continue;
							case 7:
								if (DispServicespace) { continue; }
								removeKeyList.Add(key);
								continue;
							case 8:
								if (DispEtc) { continue; }
								removeKeyList.Add(key);
								continue;
							default:
								continue;
						}
					}
				}

				//比較できないので外す
				foreach (string removeKey in removeKeyList) {
					retVal.Remove(removeKey);
				}
				// The cube cross replaces the filtered set only when single depiction was chosen
				// at the start.
				if (singleSpotLighting) {
					retVal = GetCubeCross(retVal, drawingSurface);
				}

				if (IsElectricWireHideArea(drawingSurface)) {
					SetHideAreaMode(retVal);
				}

				if (IsSpeaker()) {
					SetSpeakerRangeCirclePrimitives(retVal, drawingSurface);
				}

				return retVal;
			}
			// An empty or null primitive set is reported as null, not as an empty collection.
			return null;
		}
		#endregion
		#region パブリックメソッド
		public override DbEntity Clone() {
			Stem obj = new Stem();
			obj.Copy(this);
			return obj;
		}

		/// <summary>
		/// The base state is copied first, then the stem fields, but only when the source is also a
		/// Stem. The parts reference is shared, so the copy and the source point at the same Parts
		/// object.
		/// </summary>
		public override void Copy(DbEntity sourceEntity) {
			base.Copy(sourceEntity);
			if (sourceEntity is Stem source) {
				dispOutline = source.dispOutline;
				dispDetail = source.dispDetail;
				dispBasis = source.dispBasis;
				dispSize = source.dispSize;
				dispNote = source.dispNote;
				dispArrange = source.dispArrange;
				dispFix = source.dispFix;
				dispServicespace = source.dispServicespace;
				dispEtc = source.dispEtc;
				conditionElec = source.conditionElec;
				parts = source.parts;
			}
		}

		public override void Read(DictionaryReader reader) {
			base.Read(reader);
			reader.ReadBoolean("DispOutline", ref dispOutline);
			reader.ReadBoolean("DispDetail", ref dispDetail);
			reader.ReadBoolean("DispBasis", ref dispBasis);
			reader.ReadBoolean("DispSize", ref dispSize);
			reader.ReadBoolean("DispNote", ref dispNote);
			reader.ReadBoolean("DispArrange", ref dispArrange);
			reader.ReadBoolean("DispFix", ref dispFix);
			reader.ReadBoolean("DispServicespace", ref dispServicespace);
			reader.ReadBoolean("DispEtc", ref dispEtc);
			reader.ReadString("ConditionElec", ref conditionElec);

			// Normalising an empty condition to "条件なし" makes GetPropertyIDs treat it as no filter.
			if (string.IsNullOrEmpty(conditionElec)) {
				conditionElec = "条件なし";
			}

			// The "Parts" flag tells whether a Parts object was saved. It is read under the
			// "Parts." key prefix, as Write stores it.
			bool partsFlags = false;
			reader.ReadBoolean("Parts", ref partsFlags);
			if (partsFlags) {
				Parts tkb = new Parts();
				parts = tkb;
				tkb.Read(reader, "Parts.");
			}
		}

		public override void Write(DictionaryWriter writer) {
			base.Write(writer);
			writer.WriteBoolean("DispOutline", dispOutline);
			writer.WriteBoolean("DispDetail", dispDetail);
			writer.WriteBoolean("DispBasis", dispBasis);
			writer.WriteBoolean("DispSize", dispSize);
			writer.WriteBoolean("DispNote", dispNote);
			writer.WriteBoolean("DispArrange", dispArrange);
			writer.WriteBoolean("DispFix", dispFix);
			writer.WriteBoolean("DispServicespace", dispServicespace);
			writer.WriteBoolean("DispEtc", dispEtc);
			writer.WriteString("ConditionElec", conditionElec);
			// The presence flag is written even when there is no Parts object, so Read can tell
			// whether to create one.
			writer.WriteBoolean("Parts", parts != null);
			Parts tkb = parts;
			if (tkb != null) {
				tkb.Write(writer, "Parts.");
			}
		}
		#endregion

		/// <summary>
		/// "型番" is first answered from the maker model number property. If that property is
		/// missing, the name goes on to the base class and then the names below. "名称" is answered
		/// from the model name only after the base class declines it.
		/// </summary>
		public override bool GetParameter(string name, ref string value) {
			if (name == "型番") {
				if (TryGetPropertyValue("メーカー型番", ref value)) { return true; }
			}

			// The base class gets the first chance at every name except the "型番" alias, so any
			// name it handles never reaches the stem-specific branches.
			if (base.GetParameter(name, ref value)) {
				return true;
			}
			bool retVal = false;
			if (name == "StemOutline") {
				retVal = true;
				value = DispOutline.ToString();
			}
			else if (name == "StemDetail") {
				retVal = true;
				value = DispDetail.ToString();
			}
			else if (name == "StemBasis") {
				retVal = true;
				value = DispBasis.ToString();
			}
			else if (name == "StemSize") {
				retVal = true;
				value = DispSize.ToString();
			}
			else if (name == "StemNote") {
				retVal = true;
				value = DispNote.ToString();
			}
			else if (name == "StemArrange") {
				retVal = true;
				value = DispArrange.ToString();
			}
			else if (name == "StemFix") {
				retVal = true;
				value = DispFix.ToString();
			}
			else if (name == "StemServicespace") {
				retVal = true;
				value = DispServicespace.ToString();
			}
			else if (name == "StemEtc") {
				retVal = true;
				value = DispEtc.ToString();
			}
			else if (name == "StemElec") {
				retVal = true;
				value = ConditionElec;
			}
			else if (name == "FormatedSize") {
				retVal = true;
				value = Appellation;
			}
			else if (name == "BasePoint") {
				retVal = true;
				value = BasePoint.ToString();
			}
			else if (name == "PartsReverse") {
				retVal = true;
				value = PartsAlignmentInfo.ReverseX.ToString();
			}
			else if (name == "PartsScale") {
				retVal = true;
				value = PartsAlignmentInfo.Scale.ToString();
			}
			else if (name == "名称") {
				retVal = TryGetPropertyValue("型式名称", ref value);
			}
			return retVal;
		}

		/// <summary>
		/// The base class handles a name first. The stem names below assign through the properties,
		/// so each change triggers Backup when the value differs.
		/// </summary>
		public override bool SetParameter(string name, string value) {
			if (base.SetParameter(name, value)) {
				return true;
			}
			bool result = false;
			if (name == "StemOutline") {
				result = true;
				DispOutline = StringConvert.ToBoolean(value);

				// Turning the outline off forces detail on, and the branch below does the reverse,
				// so at least one of the two drawn groups stays visible.
				if (!DispOutline) {
					DispDetail = true;
				}
			}
			else if (name == "StemDetail") {
				result = true;
				DispDetail = StringConvert.ToBoolean(value);

				if (!DispDetail) {
					DispOutline = true;
				}
			}
			else if (name == "StemBasis") {
				result = true;
				DispBasis = StringConvert.ToBoolean(value);
			}
			else if (name == "StemSize") {
				result = true;
				DispSize = StringConvert.ToBoolean(value);
			}
			else if (name == "StemNote") {
				result = true;
				DispNote = StringConvert.ToBoolean(value);
			}
			else if (name == "StemArrange") {
				result = true;
				DispArrange = StringConvert.ToBoolean(value);
			}
			else if (name == "StemFix") {
				result = true;
				DispFix = StringConvert.ToBoolean(value);
			}
			else if (name == "StemServicespace") {
				result = true;
				DispServicespace = StringConvert.ToBoolean(value);
			}
			else if (name == "StemEtc") {
				result = true;
				DispEtc = StringConvert.ToBoolean(value);
			}
			else if (name == "StemElec") {
				result = true;
				ConditionElec = value;
			}
			else if (name == "PartsReverse") {
				result = true;
				PartsAlignmentInfo partsAlignmentInformation = PartsAlignmentInfo;
				partsAlignmentInformation.ReverseX = StringConvert.ToBoolean(value);
				PartsAlignmentInfo = partsAlignmentInformation;
			}
			else if (name == "PartsScale") {
				result = true;
				PartsAlignmentInfo partsAlignmentInformation = PartsAlignmentInfo;
				partsAlignmentInformation.Scale = StringConvert.ToDouble(value);
				PartsAlignmentInfo = partsAlignmentInformation;
			}
			return result;
		}

		public override bool CheckParameters(StringCollection errs) {
			return base.CheckParameters(errs);
		}

		public override void CheckParts() {
			if (GetParts() == null && GetPartsItem() == null) {
				string errorMsg = "（{0}）の情報が正しく取得できません。";
				Application.Message.Error(EntityName + string.Format(errorMsg, PartsItemID));
			}
		}

		/// <summary>
		/// Adds the stem's geometry, formatted-size and display-flag property IDs to the base list,
		/// then filters by electrical condition before merging external part property IDs.
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
			StringCollection retVal = base.GetPropertyIDs(arg);
			retVal.Add("Geometry.PartsReverse");
			retVal.Add("Geometry.PartsScale");
			retVal.Add("FormatedString.FormatedSize");
			retVal.Add("Route.StemOutline");
			retVal.Add("Route.StemDetail");
			retVal.Add("Route.StemBasis");
			retVal.Add("Route.StemSize");
			retVal.Add("Route.StemNote");
			retVal.Add("Route.StemArrange");
			retVal.Add("Route.StemFix");
			retVal.Add("Route.StemServicespace");
			retVal.Add("Route.StemEtc");
			retVal.Add("Route.StemElec");

			//条件を何もしていない場合は
			if (ConditionElec != "条件なし") {

				// Example: with the condition "50ヘルツ電源", every ID containing "60ヘルツ電源" is removed.
				// Any other condition except "条件なし" removes the IDs containing "50ヘルツ電源".
				string electricTypeName;
				//違う方のハーツ関係を消す
				if (ConditionElec == "50ヘルツ電源") {
					electricTypeName = "60ヘルツ電源";
				}
				else {
					electricTypeName = "50ヘルツ電源";
				}

				for (int i = 0; i < retVal.Count; i++) {
					string id = retVal[i];
					if (id.Contains(electricTypeName)) {
						retVal.RemoveAt(i);
						// The index is stepped back after RemoveAt so the entry shifted into this
						// slot is still checked.
						i--;
					}
				}
			}

			return UnionExternalPartsPropertyIDs(retVal);
		}

		/// <summary>
		/// The stem's own IDs get a state only when the base reports None. The formatted size is
		/// read-only, and every other listed ID is editable.
		/// </summary>
		public override DbEntity.PropertyState GetPropertyState(string propertyID) {
			DbEntity.PropertyState propertyState = base.GetPropertyState(propertyID);
			if (propertyState == DbEntity.PropertyState.None) {
				if (propertyID == "Route.StemOutline") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.StemDetail") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.StemBasis") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.StemSize") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.StemNote") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.StemArrange") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.StemFix") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.StemServicespace") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.StemEtc") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.StemElec") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.BasePoint") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.PartsReverse") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.PartsScale") {
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "FormatedString.FormatedSize") {
					propertyState = DbEntity.PropertyState.ReadOnly;
				}
			}
			// An editable ID with the "Parts." prefix is then deferred to the external part's
			// state, which can narrow it.
			if (propertyState == DbEntity.PropertyState.Normal) {
				if (propertyID.StartsWith("Parts.")) {
					propertyState = GetExternalPartsPropertyState(propertyID, DbEntity.PropertyState.Normal);
				}
			}
			return propertyState;
		}

		/// <summary>
		/// Backup runs before the base scale, so the base geometry change and the part scale change
		/// are recorded together. With PartsScale, the factor multiplies the existing part scale,
		/// e.g. 1.5 × 2 = 3.
		/// </summary>
		public override void Scale(ScaleArg arg) {
			Backup();
			base.Scale(arg);
			if (arg.PartsScale) {
				PartsAlignmentInfo partsAlignmentInformation = PartsAlignmentInfo;
				partsAlignmentInformation.Scale = arg.Scale * partsAlignmentInformation.Scale;
				PartsAlignmentInfo = partsAlignmentInformation;
			}
		}

		public override void Reverse(ReverseArg arg) {
			Backup();
			// The base point is shifted to be relative to the mirror origin before the alignment
			// point is reversed. It is then shifted back by the same amount.
			BasePoint -= arg.BasePoint;
			PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
			partsAlignmentInfo.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			PartsAlignmentInfo = partsAlignmentInfo;
			BasePoint += arg.BasePoint;
			// Each axis flag that is set toggles ReverseX once, so an odd number of set flags
			// leaves it flipped and an even number leaves it unchanged. The matrix from the last
			// set flag is applied to Vector and Normal.
			if (arg.PartsReverse) {
				Matrix matrix = Matrix.Identity;
				partsAlignmentInfo = PartsAlignmentInfo;
				if (arg.ReverseX) {
					partsAlignmentInfo.ReverseX = (!partsAlignmentInfo.ReverseX);
					matrix = partsAlignmentInfo.GetReverseMatrix(partsAlignmentInfo.YVector, partsAlignmentInfo.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if (arg.ReverseY) {
					partsAlignmentInfo.ReverseX = (!partsAlignmentInfo.ReverseX);
					matrix = partsAlignmentInfo.GetReverseMatrix(partsAlignmentInfo.YVector, partsAlignmentInfo.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if (arg.ReverseZ) {
					partsAlignmentInfo.ReverseX = (!partsAlignmentInfo.ReverseX);
					matrix = partsAlignmentInfo.GetReverseMatrix(partsAlignmentInfo.YVector, partsAlignmentInfo.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				partsAlignmentInfo.Vector *= matrix;
				partsAlignmentInfo.Normal *= matrix;
				PartsAlignmentInfo = partsAlignmentInfo;
			}
		}
		public virtual bool MeasureMove(MeasureArg arg) {
			return SpeakerMeasureMove(arg);
		}

		/// <summary>
		/// Two stems are near in shape only if the base check passes, their entity types match, and
		/// each of part code, sub code, model name and maker model number either is empty on both
		/// or is equal.
		/// </summary>
		public override bool IsNearShape(Entity entity) {
			string value = null;
			string value2 = null;
			Stem machine = entity as Stem;
			if (machine == null) {
				return false;
			}
			if (base.IsNearShape(entity) == false) {
				return false;
			}
			if (EntityType != machine.EntityType) {
				return false;
			}
			// Both strings are reset before each comparison so a value left over from the previous
			// parameter cannot leak into the next one.
			value = (value2 = "");
			this.GetParameter("PartsCode", out value2);
			machine.GetParameter("PartsCode", out value);
			if (string.IsNullOrEmpty(value2) && string.IsNullOrEmpty(value)) {
			}
			else if (value2 != value) {
				return false;
			}
			value = (value2 = "");
			this.GetParameter("PartsSubCode", out value2);
			machine.GetParameter("PartsSubCode", out value);
			if (string.IsNullOrEmpty(value2) && string.IsNullOrEmpty(value)) {
			}
			else if (value2 != value) {
				return false;
			}
			value = (value2 = "");
			this.GetParameter("型式名称", out value2);
			machine.GetParameter("型式名称", out value);
			if (string.IsNullOrEmpty(value2) && string.IsNullOrEmpty(value)) {
			}
			else if (value2 != value) {
				return false;
			}
			value = (value2 = "");
			this.GetParameter("メーカー型番", out value2);
			machine.GetParameter("メーカー型番", out value);
			if (string.IsNullOrEmpty(value2) && string.IsNullOrEmpty(value)) {
			}
			else if (value2 != value) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Converts a stem that has no PartsID but has an old parts path into a library part item.
		/// Stems already holding a PartsID, or with no old path, are left alone.
		/// </summary>
		public void ConvertParts() {
			if (PartsID != null && !PartsID.IsEmpty()) {
				return;
			}
			if (string.IsNullOrEmpty(OldPartsPath)) {
				return;
			}

			PartsItem partsItem = GetPartsSheets().CreateStemParts(OldPartsPath);
			// A newly created item with no parts is filled from the owned Parts object, and its
			// item name is set to its item ID.
			if (partsItem.Parts.Count == 0) {
				partsItem.SetFromOldParts(parts, null);
				partsItem.ItemName = partsItem.ItemID;
			}
			// The chained items are copied aside before PartsID is assigned and copied back
			// afterwards, so the entity keeps the same chained items across the assignment.
			ChainedItems chainedItems = new ChainedItems();
			chainedItems.Copy(ChainedItems);
			PartsID = partsItem.PartsID;
			ChainedItems.Copy(chainedItems);
		}

		public override string[] GetCEQFormat(CEQExportFile ceqFile) {
			return GetCEQFormatMachine(ceqFile);
		}

		/// <summary>
		/// The part item's stem category code takes priority. Without a part item or code, the code
		/// is looked up in the StemTable from the three aggregate groups.
		/// </summary>
		public override string GetStemCode() {
			PartsItem obj = GetPartsItem();
			if (obj != null && !string.IsNullOrEmpty(obj.StemCategoryCode)) {
				string retVal = obj.StemCategoryCode;
				return retVal;
			}
			string retVal2 = Application.StemTable.GetCategoryCode(AggregateGroup1, AggregateGroup2, AggregateGroup3);
			return retVal2;
		}
	}
}
