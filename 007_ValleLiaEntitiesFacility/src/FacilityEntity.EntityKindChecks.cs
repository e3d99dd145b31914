/*
 * Classifies facility entities by kind. Most checks follow one of three patterns: look up the
 * EntityInfo in Application.EntityInfos by EntityType and test a flag or ID; compare EntityType or
 * EntityTypeName with a fixed string; or test AggregateBunruiKey and AggregateGroupKey. Many
 * instance checks forward to a static overload that takes a type name or PartsID, so a type can be
 * classified without an instance. Composite checks chain others: IsMachine asks IsLikeMachine
 * first, IsCircuitNumberEntity and IsBlinkPartitionEntity combine several aggregate keys, and
 * GetBlinkPartitions runs only after IsBlinkPartitionEntity passes. The methods keep no state of
 * their own and read current properties on every call.
 */
using System;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Entities;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility {
	// 設備のエンティティ
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange,IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName
		, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{

		#region エンティティ判別

		/// <summary>ダクトor配管判別</summary>
		public bool IsDuctOrPipe()
		{
			// A null EntityInfo entry makes the entity count as neither duct nor pipe.
			EntityInfo entityInfo = Application.EntityInfos[EntityType];
			if(entityInfo != null && (entityInfo.IsDuct || entityInfo.IsPipe))
				return true;
			return false;
		}

		/// <summary>機器判別</summary>
		public bool IsMachine()
		{
			// This runs before the EntityInfo lookup, so collecting pipes, refrigerant pipe racks,
			// pipe covers and pipe traps count as machines whatever their info says. For example,
			// "Facility.UserPart.PipeCover" returns true even when its info lacks IsMachine.
			if(IsLikeMachine())
				return true;
			
			EntityInfo entityInfo = Application.EntityInfos[EntityType];
			if(entityInfo != null && entityInfo.IsMachine)
				return true;

			return false;
		}

		/// <summary>ElBoard機器集約判別</summary>
		public bool IsMachineAggregate()
		{
			// This is an exact, case-sensitive match. IsCollectingPipeAggregate, IsElBoard,
			// IsElSwitch and IsCircuitNumberEntity all gate on it.
			return AggregateBunruiKey == "Machine";
		}

		/// <summary>集合排管集約(部材含む)判別</summary>
		public bool IsCollectingPipeAggregate()
		{
			// The group key is tested only under the "Machine" classification, so any other
			// classification returns false before AggregateData is consulted.
			if(!IsMachineAggregate()) return false;

			return AggregateData.IsCollectingPipeKey(AggregateGroupKey);
		}

		/// <summary>ElBoardの判定</summary>
		public virtual bool IsElBoard()
		{
			// Same gate as IsCollectingPipeAggregate. Because the method is virtual, derived types
			// may replace the whole rule.
			if(!IsMachineAggregate()) return false;
			return AggregateData.IsElBoardKey(AggregateGroupKey);
		}

		/// <summary>ElBoardの子幹線の単線結線判定を取得</summary>
		/// <param name="connected">取得した値</param>
		/// <returns>取得できたかどうか</returns>
		public virtual bool TryGetElBoardConnect(ref bool connected)
		{
			// connected stays untouched while the property state is None or the parameter is
			// empty. Once bool.TryParse runs, it always overwrites connected: "True" or "false"
			// parse case-insensitively and return true, while "1" sets connected to false and the
			// method returns false.
			string connectString = null;
			// The state check uses the qualified name "ElParentBoard.ConnectMainLine", but the
			// parameter read uses "ConnectMainLine".
			if(GetPropertyState("ElParentBoard.ConnectMainLine") != PropertyState.None) {
				// The local is set to empty before the read. Success is then judged from the
				// string, not from GetParameter's return value.
				connectString = "";
				GetParameter("ConnectMainLine", ref connectString);
				if(!string.IsNullOrEmpty(connectString)) {
					if(bool.TryParse(connectString, out connected)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>電気スイッチ判別</summary>
		public bool IsElSwitch() {
			// "Switch" counts only under the "Machine" classification. The same key also appears
			// in IsCircuitNumberEntity and IsBlinkPartitionEntity.
			if(IsMachineAggregate()) {
				if(AggregateGroupKey == "Switch") {
					return true;
				}
			}
			return false;
		}

		/// <summary>インプレ機器判別</summary>
		public bool IsInpreMachine()
		{
			// Metal fittings are matched on EntityType directly, while sprinklers are matched
			// through the EntityInfo ID.
			if(IsPipe_MetalFitting() || IsPipe_Sprinkler()) {
				return true;
			}
			return false;
		}

		/// <summary>ダクト機器判別</summary>
		public bool IsEquipment()
		{
			// Unlike IsMachine, this skips IsLikeMachine. A pipe trap whose info lacks IsMachine
			// is therefore a machine but not equipment.
			EntityInfo entityInfo = Application.EntityInfos[EntityType];
			if(entityInfo != null && entityInfo.IsMachine)
				return true;
			return false;
		}

		public bool IsArchitecture() {
			EntityInfo entityInfo = Application.EntityInfos[EntityType];
			if(entityInfo != null && entityInfo.IsArchitecture)
				return true;
			return false;
		}

		/// <summary>スチールダクト判別</summary>
		public bool IsSteel() {
			EntityInfo eInfo = Application.EntityInfos[this.EntityType];
			if(eInfo != null && eInfo.IsSteel)
				return true;
			return false;
		}

	   /// <summary>部材属性判別</summary>
		public bool IsEqualsPartsData(string key, string value)
		{
			// With no parts item attached, the result is false for any key and value. The match is
			// plain string equality, so a difference in case or spacing fails.
			PartsItem item = GetPartsItem();
			if(item == null) return false;

			return item.GetPropertyValue(key) == value;
		}

		/// <summary>ElBoard回路番号を付ける機器やスリーブの判定</summary>
		public bool IsCircuitNumberEntity() {
			// Electric wire symbols and El boxes qualify regardless of their aggregate keys. Every
			// other entity needs the "Machine" classification plus one of the group keys listed
			// below.
			if(IsElectricWireSymbol()) {
				return true;
			}

			if(this.IsElBox()) {
				return true;
			}
			string groupKey = this.AggregateGroupKey;
			// For example, group key "Pump" under "Machine" returns true. "Pump" under any other
			// classification, or an unlisted key such as "Valve", falls through to false.
			if(IsMachineAggregate()) {
				if(groupKey == "Generator") {
					return true;
				}
				if(groupKey == "CoolingTower") {
					return true;
				}
				if(groupKey == "Fan") {
					return true;
				}
				if(groupKey == "Pump") {
					return true;
				}
				if(groupKey == "AHU") {
					return true;
				}
				if(groupKey == "FCU") {
					return true;
				}
				if(groupKey == "PAC") {
					return true;
				}
				if(groupKey == "Tank") {
					return true;
				}
				if(groupKey == "Sanitary") {
					return true;
				}
				if(groupKey == "HotWaterHeater") {
					return true;
				}
				if(groupKey == "Luminaire") {
					return true;
				}
				if(groupKey == "Outlet") {
					return true;
				}
				if(groupKey == "Switch") {
					return true;
				}
				if(groupKey == "ElectricalAppliances") {
					return true;
				}
				if(groupKey == "Transformer") {
					return true;
				}
				if(groupKey == "ElectricGenerator") {
					return true;
				}
				if(groupKey == "FireAlarmSystem") {
					return true;
				}
				if(groupKey == "Speaker") {
					return true;
				}
				if(groupKey == "Etc") {
					return true;
				}
			}
			return false;
		}

		public bool IsUnsetCircuitNumber() {
			// The circuit number counts as unset only when the circuit type is None and all four
			// name and subscript strings are null or empty. Any single value makes it false.
			if(ElCircuitType != ElectricCircuitType.None) {
				return false;
			}
			if(!string.IsNullOrEmpty(this.ElCircuitNumberName)) {
				return false;
			}
			if(!string.IsNullOrEmpty(this.ElCircuitNumberSubScript)) {
				return false;
			}
			if(!string.IsNullOrEmpty(this.ElCircuitNumberSubScript2)) {
				return false;
			}
			if(!string.IsNullOrEmpty(this.ElCircuitNumberSubScript3)) {
				return false;
			}
			return true;
		}

		/// <summary>与点灯区画設定をできるかの判定</summary>
		public bool IsBlinkPartitionEntity() {
			//気泡とか設置機器と部材ばかり
			if(this.GetType() != typeof(Stem) && this.GetType() != typeof(Machine) && this.GetType() != typeof(UserPart)) {
				// The exact runtime type is compared, so classes derived from Stem, Machine or
				// UserPart are rejected here.
				return false;
			}
			//図面管理で使いそうなものはNG
			if(this.IsEndOfUse() == true) {
				return false;
			}

			// A Stem is decided by its electric stem code alone and never reaches the group-key
			// checks below.
			Stem stem = this as Stem;
			if(stem != null) {
				if(stem.IsElectricStemCode() == true) {
					return true;
				}
				return false;
			}

			// For Machine and UserPart, four group keys qualify. Unlike the other aggregate
			// checks, this one does not require the "Machine" classification.
			if(this.AggregateGroupKey == "Luminaire") {
				return true;
			}
			if(this.AggregateGroupKey == "Outlet") {
				return true;
			}
			if(this.AggregateGroupKey == "Switch") {
				return true;
			}
			if(this.AggregateGroupKey == "ElectricalAppliances") {
				return true;
			}
			return false;
		}

		public string[] GetBlinkPartitions() {
			// Every failure path returns this empty array rather than null, so callers can iterate
			// the result directly.
			string[] result = new string[] { };
			string partitionValue = null;
			if(!IsBlinkPartitionEntity()) {
				return result;
			}

			// Set to empty before the read. If the read fails or yields nothing, the empty result
			// is returned.
			partitionValue = "";
			if(!GetParameter("BlinkPartition", ref partitionValue)) {
				return result;
			}
			if(string.IsNullOrEmpty(partitionValue)) {
				return result;
			}
			// Split keeps items exactly as written. "A,B" gives two items, "A,,B" gives three with
			// an empty middle one, and spaces after commas stay inside the items.
			return partitionValue.Split(',');
		}

		public bool IsNoChangeInsertAngleEntity() {
			// Only the exact upper-case "TRUE" counts; "True" and "true" return false.
			return GetPropertyValue("NoChangeInsertAngle") == "TRUE";
		}

		/// <summary>ゲージ判別</summary>
		public bool IsPipe_Gauge()
		{
			// Gauges and metal fittings compare EntityType directly, so they need no EntityInfo
			// entry.
			return EntityType == "Facility.Valve.Gauge";
		}

		/// <summary>金属継手判別</summary>
		public bool IsPipe_MetalFitting()
		{
			return EntityType == "Facility.Valve.MetalFitting";
		}

		/// <summary>スプリンクラー判別</summary>
		public bool IsPipe_Sprinkler()
		{
			EntityInfo entityInfo = Application.EntityInfos[EntityType];
			// The match goes through the EntityInfo ID, so an entity with no registered info is
			// never a sprinkler.
			if(entityInfo != null && entityInfo.ID == "Facility.Valve.Sprinkler")
				return true;
			return false;
		}

		/// <summary>配管サイズ判別</summary>
		public virtual bool IsPipe_Cell()
		{
			// These three base implementations always return false; derived types may override
			// them.
			return false;
		}
		public virtual bool IsPipe_PartsCell()
		{
			return false;
		}
		public virtual bool IsPipe_FreeSizeCell()
		{
			return false;
		}

		///<summary>チップ判別</summary>
		public bool IsChip()
		{
			// Gaskets, packings and weld beads count as chips. IsGasket and IsWeld test the same
			// IDs one at a time, while IsPacking compares EntityTypeName without any EntityInfo
			// lookup.
			EntityInfo entityInfo = Application.EntityInfos[EntityType];
			if(entityInfo != null) {
				if(entityInfo.ID == "Facility.Gasket.Gasket")
					return true;
				if(entityInfo.ID == "Facility.Packing.Packing")
					return true;
				if(entityInfo.ID == "Facility.Packing.Weld")
					return true;
			}
			return false;
		}

		/// <summary>ガスケット判別</summary>
		public bool IsGasket()
		{
			EntityInfo entityInfo = Application.EntityInfos[EntityType];
			if(entityInfo != null && entityInfo.ID == "Facility.Gasket.Gasket")
				return true;

			return false;
		}

		/// <summary>溶接ビード判別</summary>
		public bool IsWeld()
		{
			EntityInfo entityInfo = Application.EntityInfos[EntityType];
			if(entityInfo != null && entityInfo.ID == "Facility.Packing.Weld")
				return true;
			return false;
		}

		/// <summary>パッキン判別</summary>
		public static bool IsPacking(string entityTypeName)
		{
			// The static overload classifies a bare type name. The instance form passes
			// EntityTypeName, whereas checks such as IsPipeBend pass EntityType.
			return entityTypeName == "Facility.Packing.Packing";
		}

		/// <summary>パッキン判別</summary>
		public bool IsPacking()
		{
			return IsPacking(EntityTypeName);
		}

		/// <summary>弁判別</summary>
		public bool IsPipe_Valve()
		{
			EntityInfo entityInfo = Application.EntityInfos[EntityType];
			if(entityInfo != null && entityInfo.ID == "Facility.Valve.Valve")
				return true;
			return false;
		}

		/// <summary>セパレーター判別</summary>
		public static bool IsPipe_Separator(string entityType)
		{
			return entityType == "Facility.Separator.Separator2";
		}

		/// <summary>セパレーター判別</summary>
		public bool IsPipe_Separator()
		{
			return IsPipe_Separator(EntityTypeName);
		}

		/// <summary>冷媒パイプベント判別</summary>
		public static bool IsPipeBend_RefrigerantPipe(string entityType)
		{
			return entityType == "Facility.PipeBend.RefrigerantPipeBend";
		}

		/// <summary>冷媒パイプベント判別</summary>
		public bool IsPipeBend_RefrigerantPipe()
		{
			return IsPipeBend_RefrigerantPipe(EntityTypeName);
		}

		/// <summary>集合排管判別</summary>
		public bool IsCollectingPipe()
		{
			return EntityType == "Facility.Machine.CollectingPipe";
		}

		/// <summary>冷媒配管ラック判別</summary>
		public bool IsRefrigerantPipeRack()
		{
			// Either the Machine form or the UserPart form of the type matches.
			return
				EntityType == "Facility.Machine.RefrigerantPipeRack" ||
				EntityType == "Facility.UserPart.RefrigerantPipeRack";
		}

		/// <summary>雨樋判別</summary>
		public bool IsPipeCover()
		{
			// As with the rack, both the Machine and UserPart type names are accepted.
			return
				EntityType == "Facility.Machine.PipeCover" ||
				EntityType == "Facility.UserPart.PipeCover";
		}

		/// <summary>トラップ判別</summary>
		public bool IsPipeTrap()
		{
			return EntityType == "Facility.Machine.PipeTrap";
		}

		/// <summary>機器に似た挙動を持つ判別</summary>
		public bool IsLikeMachine()
		{
			// IsMachine treats these four kinds as machines before it consults EntityInfo.
			if(IsCollectingPipe() ||
				IsRefrigerantPipeRack() ||
				IsPipeCover() ||
				IsPipeTrap())
				return true;
			return false;
		}

		///<summary>Junction判別</summary>
		public bool IsJunction() 
		{
			// Either condition suffices: shape type "J" or operation type "Junction".
			string shapeType = GetPropertyValue("形状タイプ");
			string operationType = GetPropertyValue("動作タイプ");
			if(shapeType == "J" || operationType == "Junction")
				return true;
			return false;
		}

		public bool IsInterferenceBase()
		{
			EntityInfo entityInfo = Application.EntityInfos[this.EntityType];
			// Reads the InterferenceBase flag. A null info entry gives false.
			if(entityInfo != null && entityInfo.InterferenceBase) return true;
			return false;
		}

		public bool IsReferencePaintFlag() {
			//機器
			if(IsMachine()) {
				return false;
			}
			if(IsDuctBox()) {
				return false;
			}
			if(IsChamber()) {
				return false;
			}
			if(IsElBox()) {
				return false;
			}
			return true;
		}

		///<summary>ニップル判別</summary>
		public bool IsNipple() 
		{
			// Nipple, union and flange are separate-type codes matched exactly: "NI", "UN" and
			// "F".
			return SeparateType == "NI";
		}

		///<summary>プラグ判別</summary>
		public bool IsPlug()
		{
			string symbol = null;
			// If the system data "記号" cannot be read, the result is false before any comparison is
			// made.
			if(!GetPartsSystemData("記号", ref symbol))
				return false;

			if(symbol == "プラグ")
				return true;
			return false;
		}

		///<summary>ZMS判別</summary>
		public bool IsZMS()
		{
			string abbreviation = null;
			// An unreadable abbreviation gives false. Otherwise the abbreviation must equal
			// "PQWK-ZMS" exactly.
			if(!TryGetPropertyValue("略号", ref abbreviation)) {
				return false;
			}
			if(abbreviation == "PQWK-ZMS") {
				return true;
			}
			return false;
		}

		///<summary>ユニオン判別</summary>
		public bool IsUnion() 
		{
			return SeparateType == "UN";
		}

		/// <summary>ベント判別</summary>
		public static bool IsPipeBend(string entityType)
		{
			// Six bend types match. Five sit under "Facility.PipeBend" and one under
			// "Facility.ElPipeBend".
			return
				entityType == "Facility.PipeBend.FlexiblePipeBend" ||
				entityType == "Facility.PipeBend.RefrigerantPipeBend" ||
				entityType == "Facility.PipeBend.FlexibleDuctBend" ||
				entityType == "Facility.PipeBend.ElFlexiblePipeBend" ||
				entityType == "Facility.PipeBend.ElCablePipeBend" ||
				entityType == "Facility.ElPipeBend.Elbow";
		}

		/// <summary>ベント判別</summary>
		public bool IsPipeBend()
		{
			return IsPipeBend(EntityType);
		}

		/// <summary>ベント作成判別</summary>
		public static bool IsPipeBendRoute(string entityType)
		{
			// Six pipe and duct route types match, all under "Facility.Pipe".
			return
				entityType == "Facility.Pipe.FlexiblePipe" ||
				entityType == "Facility.Pipe.RefrigerantPipe" ||
				entityType == "Facility.Pipe.FlexibleDuct" ||
				entityType == "Facility.Pipe.ElFlexiblePipe" ||
				entityType == "Facility.Pipe.ElCablePipe" ||
				entityType == "Facility.Pipe.ElPipe";
		}

		/// <summary>ベント作成判別</summary>
		public bool IsPipeBendRoute()
		{
			return IsPipeBendRoute(EntityType);
		}

		/// <summary>継手仕様判別</summary>
		public static bool IsNewhope(PartsID partsID)
		{
			// The decision is left entirely to PartsID. The virtual instance form passes this
			// entity's PartsID and may be overridden.
			return partsID.IsNewhope();
		}

		/// <summary>継手仕様判別</summary>
		public virtual bool IsNewhope()
		{
			return IsNewhope(PartsID);
		}

		///<summary>フランジ判別</summary>
		public bool IsFlange() 
		{
			return SeparateType == "F";
		}
		///<summary>フランジ判別</summary>
		public bool IsBlindFlange()
		{
			// Three conditions must hold: shape type "C", a chained item at index 1, and that item
			// reporting a flange connect type. get_ChainedItem(1) is called twice, once for the
			// null test and once for the check.
			if(PartsShapeType != "C") {
				return false;
			}
			if(this.get_ChainedItem(1) == null) {
				return false;
			}
			return this.get_ChainedItem(1).IsFlangeConnectType();
		}

		///<summary>衛生器具ボックスかの判定</summary>
		public bool IsSanitaryBox()
		{
			PartsFolder partsFolder = this.GetPartsFolder();
			// The key must have at least three levels so indexes 1 and 2 can be read. Level 0 is
			// never examined.
			if(partsFolder != null && partsFolder.DefaultFolderKey.Count >= 3) {
				// Both level 1 "衛生器具" and level 2 "ボックス類" must match; a partial match returns
				// false.
				if(partsFolder.DefaultFolderKey[1] == "衛生器具") {
					if(partsFolder.DefaultFolderKey[2] == "ボックス類") {
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>段ボールダクト判別</summary>
		public bool IsCardboardDuct() {
			// Twelve cardboard checks are tried in order, and the first true one ends the search.
			if(this.IsRectCardboardDuct()) {
				return true;
			}
			if(this.IsPolygonCardboardDuct()) {
				return true;
			}
			if(this.IsCardboardDuctBox()) {
				return true;
			}
			if(this.IsCardboardChamber()) {
				return true;
			}
			if(this.IsCardboardRectPolygonHopper()) {
				return true;
			}
			if(this.IsCardboardRectFlange()) {
				return true;
			}
			if(this.IsCardboardCollar()) {
				return true;
			}
			if(this.IsCardboardRectElbow()) {
				return true;
			}
			if(this.IsCardboardRectSCurve()) {
				return true;
			}
			if(this.IsCardboardRectBranch()) {
				return true;
			}
			if(this.IsCardboardRectHopper()) {
				return true;
			}
			if(this.IsCardboardRectEdgeFlange()) {
				return true;
			}
			return false;
		}

		/// <summary>矩形ダクト部材判別</summary>
		public static bool IsRectDuctParts(PartsID partsID)
		{
			// The sheet tests live on PartsID; these overloads only pass the entity's PartsID
			// through.
			return PartsID.IsRectDuctPartsSheet(partsID);
		}

		/// <summary>矩形ダクト部材判別</summary>
		public bool IsRectDuctParts()
		{
			return IsRectDuctParts(PartsID);
		}

		/// <summary>矩形メタルダクト部材判別</summary>
		public static bool IsRectMetalDuctParts(PartsID partsID)
		{
			return PartsID.IsRectMetalDuctPartsSheet(partsID);
		}

		/// <summary>矩形メタルダクト部材判別</summary>
		public bool IsRectMetalDuctParts()
		{
			return IsRectMetalDuctParts(PartsID);
		}

		/// <summary>スパイラルダクト部材判別</summary>
		public static bool IsCircleDuctParts(PartsID partsID)
		{
			return PartsID.IsCircleDuctPartsSheet(partsID);
		}

		/// <summary>スパイラルダクト部材判別</summary>
		public bool IsCircleDuctParts()
		{
			return IsCircleDuctParts(PartsID);
		}

		/// <summary>エルボ判別</summary>
		public static bool IsElbow(string entityTypeName)
		{
			// The duct-joint checks below each match one exact "Facility.DuctJoint" name.
			// "S-Curve" and "S-Curve2" are distinct, as are "Branch", "Branch2" and "Branch3".
			return entityTypeName == "Facility.DuctJoint.Elbow";
		}

		/// <summary>エルボ判別</summary>
		public bool IsElbow()
		{
			return IsElbow(EntityTypeName);
		}

		/// <summary>山岳継手判別</summary>
		public static bool IsBranch(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.Branch";
		}

		/// <summary>山岳継手判別</summary>
		public bool IsBranch()
		{
			return IsBranch(EntityTypeName);
		}

		/// <summary>山岳継手2判別</summary>
		public static bool IsBranch2(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.Branch2";
		}

		/// <summary>山岳継手2判別</summary>
		public bool IsBranch2()
		{
			return IsBranch2(EntityTypeName);
		}

		/// <summary>直線分岐継手判別</summary>
		public static bool IsBranch3(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.Branch3";
		}

		/// <summary>直線分岐継手判別</summary>
		public bool IsBranch3()
		{
			return IsBranch3(EntityTypeName);
		}

		/// <summary>セパレータ継手判別</summary>
		public static bool IsSeparater(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.Separater";
		}

		/// <summary>セパレータ継手判別</summary>
		public bool IsSeparater()
		{
			return IsSeparater(EntityTypeName);
		}

		/// <summary>スプリッター継手判別</summary>
		public static bool IsSplitter(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.Splitter";
		}

		/// <summary>スプリッター継手判別</summary>
		public bool IsSplitter()
		{
			return IsSplitter(EntityTypeName);
		}

		/// <summary>バンプホッパー継手判別</summary>
		public static bool IsBumpHopper(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.BumpHopper";
		}

		/// <summary>バンプホッパー継手判別</summary>
		public bool IsBumpHopper()
		{
			return IsBumpHopper(EntityTypeName);
		}

		/// <summary>ホッパー継手判別</summary>
		public static bool IsHopper(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.Hopper";
		}

		/// <summary>ホッパー継手判別</summary>
		public bool IsHopper()
		{
			return IsHopper(EntityTypeName);
		}

		/// <summary>S曲線継手判別</summary>
		public static bool IsScurve(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.S-Curve";
		}

		/// <summary>S曲線継手判別</summary>
		public bool IsScurve()
		{
			return IsScurve(EntityTypeName);
		}

		/// <summary>S曲線継手2判別</summary>
		public static bool IsScurve2(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.S-Curve2";
		}

		/// <summary>S曲線継手2判別</summary>
		public bool IsScurve2()
		{
			return IsScurve2(EntityTypeName);
		}

		/// <summary>角丸円ホッパー継手判別</summary>
		public static bool IsCubeCylinderHopper(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.CubeCylinderHopper";
		}

		/// <summary>角丸円ホッパー継手判別</summary>
		public bool IsCubeCylinderHopper()
		{
			return IsCubeCylinderHopper(EntityTypeName);
		}

		/// <summary>角丸円バンプホッパー継手判別</summary>
		public static bool IsCubeCylinderBumpHopper(string entityTypeName)
		{
			return entityTypeName == "Facility.DuctJoint.CubeCylinderBumpHopper";
		}

		/// <summary>角丸円バンプホッパー継手判別</summary>
		public bool IsCubeCylinderBumpHopper()
		{
			return IsCubeCylinderBumpHopper(EntityTypeName);
		}
		#endregion

	}
}
