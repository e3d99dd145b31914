/*
 * Builds display strings for a facility entity's duct fabrication properties: the method per port,
 * seam, reinforcement, seal, opening offsets and thickness. It also compares these settings
 * between two entities, and defines a nested text label that can hold different values per
 * viewport. Most property getters first ask TryGetOverWriteMethod for a user override. Otherwise
 * they fall back to the entity's fabrication method item, its parts subset or the database
 * settings, and then turn the raw value into a display name through a named application value
 * list. The parts-side method getter walks container nodes so it can use the method of a
 * neighbouring rectangular duct. The nested SymbolSubScriptItem keeps optional per-viewport
 * offsets, directions, sizes and magnifications, and falls back to its text primitive when a
 * viewport has no entry.
 */
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using ValleLia.Primitives;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 設備エンティティ
	/// </summary>
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
		/// <summary>
		/// ダクト作図工法(分岐用)を取得する
		/// </summary>
		/// <returns>ダクト作図工法</returns>
		/// <param name="portNo">`portNo` ポート番号</param>
		public string GetFabricateDuctMethodValue_Duct(short portNo)
		{
			var parts = default(PartsSubSet);
			var items = default(Tools.ValueList);
			string ret = null;
			// A bump-joined port returns early, before any user override is checked, and always
			// yields the fixed bump method text.
			if (this.IsBumpMethod_Duct(portNo)) {
				return "ドン付け工法";
			}
			
			ret = null;
			string overridedKey = null;
			short portNoValue = portNo;
			// A user override for this port wins over the parts data. The override value is a key
			// into the method-change value list, and its display name gets the method suffix
			// appended, so a name "X" becomes "X工法". A missing name gives the suffix alone, and a
			// missing list gives an empty string.
			if (this.TryGetOverWriteMethod(Tools.FabricateDuctMethodChange.Items.Method, portNoValue.ToString(), ref ret)) {
				overridedKey = "FabricateDuctMethodChangeMethodItems";
				items = ValleLia.Application.ValueLists[overridedKey];
				if(null != items)
				{
					string nameOfValue = null != items.get_NameOfValue(ret) ? items.get_NameOfValue(ret) : "";
					string constStrDisp = "工法";
					string result = nameOfValue + constStrDisp;
					// GC.KeepAlive(this) keeps the entity reachable up to this point; the same
					// call comes before most returns in this file.
					System.GC.KeepAlive(this);
					return result;
				}
				System.GC.KeepAlive(this);
				return "";
			}
			
			// With no override, the parts subset decides the method, and a missing parts subset
			// gives an empty string.
			parts = GetPartsSubSet();
			if(parts != null)
			{
				string result = parts.GetDuctMethod();
				System.GC.KeepAlive(this);
				return result;
			}
			System.GC.KeepAlive(this);
			return "";
		}

		/// <summary>
		/// ダクト作図工法(単管用)を取得する
		/// </summary>
		/// <returns>ダクト作図工法</returns>
		/// <param name="portNo">`portNo` ポート番号</param>
		public string GetFabricateDuctMethodValue_ShortPipe(short portNo)
		{
			// A negative port number gives an empty string before overrides are consulted.
			if (portNo < 0) return "";
			ValleLia.Tools.ValueList dctFabricateMethodModeItems;
			
			PartsSubSet partsSubSet;
			
			ValleLia.Databases.PartsFolder pf;
			
			string constStr;
			string valueDisp;
			string value_overwrite = null;
			short portNo_c = portNo;
			// This is the same override lookup and formatting as in the branch getter, so an
			// override on a port applies even when the entity is not a ShortPipe.
			if (TryGetOverWriteMethod(Tools.FabricateDuctMethodChange.Items.Method, portNo_c.ToString(), ref value_overwrite)) {
				string tmpStrDct = "FabricateDuctMethodChangeMethodItems";
				var vals = ValleLia.Application.ValueLists[tmpStrDct];
				if (vals != null) {
					constStr =  "工法";
					string result = (null != vals.get_NameOfValue(value_overwrite) ? vals.get_NameOfValue(value_overwrite) : "") + constStr;
					System.GC.KeepAlive(this);
					return result;
				}
				System.GC.KeepAlive(this);
				return "";
			}
			
			// Past this point only ShortPipe instances can get a value; any other entity type with
			// no override gets an empty string.
			var shortPipe = this as ShortPipe;
			
			if (null == shortPipe) {
				return "";
			}
			partsSubSet = this.GetPartsSubSet();
			if (null == partsSubSet) {
				return "";
			}
			// Inner-flange short pipes ignore the parts method. They pick one of two output modes,
			// depending on whether the ID of the pipe parts folder marks a flange-duct folder. A
			// missing folder or value list gives an empty string.
			if (shortPipe.InnerFlange) {
				pf = partsSubSet.GetPipePartsFolder();
				if (pf == null) {
					System.GC.KeepAlive(this);
					return "";
				}
				constStr = "FabricateDuctMethodOutputMethodModes";
				dctFabricateMethodModeItems =
					ValleLia.Application.ValueLists[constStr];
				if (dctFabricateMethodModeItems == null) {
					System.GC.KeepAlive(this);
					return "";
				}

				// フランジダクトサブフォルダかどうか
				if (new Tools.PartsID(pf.FolderFullID).IsFlangeDuct()) {
					valueDisp = dctFabricateMethodModeItems.get_NameOfValue("Angle_RealPipeIn");
					System.GC.KeepAlive(this);
					return valueDisp;
				}
				valueDisp = dctFabricateMethodModeItems.get_NameOfValue("Transverse_In");
				System.GC.KeepAlive(this);
				return valueDisp;
			}
			// A short pipe without an inner flange uses the parts subset method, just as the
			// branch getter does.
			string methodValue = partsSubSet.GetDuctMethod();
			System.GC.KeepAlive(this);
			return methodValue;
		}

		/// <summary>
		/// ダクト作図工法(構成部材用)を取得する
		/// </summary>
		/// <remarks>
		/// [@ref]
		/// - `GetFabricateDuctMethodValue_ShortPipe`
		/// </remarks>
		/// <returns>ダクト作図工法</returns>
		/// <param name="portNo">`portNo` ポート番号</param>
		public string GetFabricateDuctMethodValue_DuctParts(short portNo)
		{
			if (portNo < 0) return "";
			var container = default(ContainerNode);
			var yakeFittings = default(List<ContainerNode>);
			var yakeFittingEntity = default(FacilityEntity);
			var subIndex = 0;
			var yakeFittings_next = default(ContainerNode);
			var nextYakeFittings = default(ContainerNode);
			var nextEntity = default(FacilityEntity);
			var portNextNodeS_PortNo = default(int);
			var parts = default(PartsSubSet);
			// For cube-cylinder hoppers, bump hoppers and canvases, a port whose chained item does
			// not have a rectangular duct size gives an empty string. A null chained item falls
			// through to the normal path.
			var cubeCylinderHopper = this.IsCubeCylinderHopper() || this.IsCubeCylinderBumpHopper() || this.IsCubeCylinderCanvas();
			// 非矩形ポートの時は、処理しない
			if (cubeCylinderHopper) {
				var chainedItem = ChainedItems[portNo];
				if (null != chainedItem && !chainedItem.Size.IsRectDuctType()) {
					System.GC.KeepAlive(this);
					return "";
				}
			}
			
			// Port 1 of a wedge that has a port node counts as bump-joined, and this is checked
			// before overrides.
			if(GetPortNode(portNo) != null && this.IsWedge() && portNo == 1) return "ドン付け工法";
			
			string value;
			string overridedKey;
			string value_overwrite = null;
			short portNo_c = portNo;
			if (TryGetOverWriteMethod(Tools.FabricateDuctMethodChange.Items.Method, portNo_c.ToString(), ref value_overwrite)) {
				overridedKey = "FabricateDuctMethodChangeMethodItems";
				var items = ValleLia.Application.ValueLists[overridedKey];
				if (items != null) {
					value =  "工法";
					string result = (null != items.get_NameOfValue(value_overwrite) ? items.get_NameOfValue(value_overwrite) : "") + value;
					System.GC.KeepAlive(this);
					return result;
				}
				System.GC.KeepAlive(this);
				return "";
			}
			// With no override, the method is taken from the nearest qualifying duct on this
			// port's side of the container, and the parts subset is the last fallback.
			container = this.GetContainerNode();
			if (container != null) {
				yakeFittings = container.GetNodesOfPortNoSide(portNo);
				// Fewer than two nodes leaves no neighbour pair to inspect, so control goes to the
				// parts subset.
				if (yakeFittings != null && yakeFittings.Count > 1) {
					subIndex = 1;
					if ( 1 < yakeFittings.Count ) {
						var found = false;
						// Each node at subIndex is paired with the node just before it, starting
						// with indices 1 and 0. The walk stops without a match at a notch node,
						// and stops with a match at the first rectangular metal duct that is not a
						// neck. For example, with nodes [A, B, C] where B is a neck and C a
						// rectangular duct, index 1 is passed over, index 2 matches, and B becomes
						// the previous node.
						while (true) {
							yakeFittings_next = yakeFittings[subIndex - 1];
							container = yakeFittings[subIndex];
							yakeFittingEntity = this.FindEntity(container.ID) as FacilityEntity;
							if (container.Movement.IsNotch()) {
								break;
							}
							// 矩形ダクト以外は対象にしない
							if (yakeFittingEntity != null && yakeFittingEntity.IsRectMetalDuct() && !yakeFittingEntity.IsNeck()) {
								found = true;
								break;
							}
							++subIndex;
							if (subIndex >= yakeFittings.Count) {
								break;
							}
						}
						if (found) {
							// The port normally used on the matched duct is the one facing the
							// previous node. If the branch beyond leads to a duct box, a chamber
							// or a wedge node, the port facing that further node is used instead.
							// A display primitive, or a missing branching node, keeps the port
							// facing the previous node.
							nextYakeFittings = container.GetNodeToBranchingNodeOfOtherNodeSide(yakeFittings_next);
							if (nextYakeFittings == null || yakeFittingEntity.IsDisplayPrimitive()) {
								portNextNodeS_PortNo = container.GetPortNo(yakeFittings_next);
							}
							else {
								nextEntity = this.FindEntity(nextYakeFittings.ID) as FacilityEntity;
								if ((nextEntity != null && (nextEntity.IsMetalDuctBox() || nextEntity.IsMetalChamber())) || nextYakeFittings.IsWedgeNode()) {
									// ダクトボックス・チャンバーへ接続する場合は、その先のノードのポート
									portNextNodeS_PortNo = container.GetPortNo(nextYakeFittings);
								}
								else {
									//対象にする
									portNextNodeS_PortNo = container.GetPortNo(yakeFittings_next);
								}
							}
							// Only a positive port number hands off to the matched duct's branch
							// getter, which applies that duct's own bump and override rules.
							// Otherwise, as when nothing matched, the parts subset decides.
							if (portNextNodeS_PortNo > 0) {
								string result = yakeFittingEntity.GetFabricateDuctMethodValue_Duct((short)portNextNodeS_PortNo);
								System.GC.KeepAlive(this);
								return result;
							}
						}
					}
				}
			}
			parts = this.GetPartsSubSet();
			if (parts != null) {
				string result = parts.GetDuctMethod();
				System.GC.KeepAlive(this);
				return result;
			}
			System.GC.KeepAlive(this);
			return "";
		}

		/// <summary>
		/// ダクト作図板厚を取得する
		/// </summary>
		/// <returns>ダクト作図板厚</returns>
		public string GetFabricateDuctThicknessValue()
		{
			// Thickness has no override lookup and no value list mapping; it is returned in its
			// plain ToString form.
			var thickness = this.GetDuctThickness();
			string result = thickness.ToString();
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ダクト作図シーム取得する
		/// </summary>
		/// <returns>ダクト作図シーム</returns>
		public string GetFabricateDuctSeamValue()
		{
			ValleLia.Tools.ValueList items;
			ValleLia.Tools.FabricateDuctMethodItem item;
			string value = null;
			string overridedKey = null;
			// A seam override, if there is one, replaces the method item's output seam. The
			// ToString text of that output is the key into the seams value list. With neither, an
			// empty key is looked up, and a missing list gives an empty string.
			if (!this.TryGetOverWriteMethod(Tools.FabricateDuctMethodChange.Items.Seam, ref value)) {
				item = this.GetFabricateDuctMethodItem();
				if (item != null) {
					value = item.Output.OutputSeam.ToString();

				} else {
					value = "";
				}
			}
			overridedKey = "FabricateDuctMethodOutputSeams";
			items = ValleLia.Application.ValueLists[overridedKey];
			string result = null != items ? items.get_NameOfValue(value) : "";
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ダクト作図補強を取得する
		/// </summary>
		/// <returns>ダクト作図補強</returns>
		public string GetFabricateDuctReinforcingRibValue()
		{
			ValleLia.Tools.ValueList items;
			ValleLia.Tools.FabricateDuctMethodItem item;
			string value = null;
			string overridedKey = null;
			// This follows the same override-then-method-item pattern as the seam getter, mapped
			// through the reinforcing-rib list.
			if (!this.TryGetOverWriteMethod(Tools.FabricateDuctMethodChange.Items.ReinforcingRib, ref value)) {
				item = this.GetFabricateDuctMethodItem();
				if (item != null) {
					value = item.Output.OutputReinforcingRib.ToString();

				} else {
					value = "";
				}
			}
			overridedKey = "FabricateDuctMethodOutputReinforcingRibs";
			items = ValleLia.Application.ValueLists[overridedKey];
			string result = null != items ? items.get_NameOfValue(value) : "";
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ダクト作図シール取得する
		/// </summary>
		/// <returns>ダクト作図シール</returns>
		public string GetFabricateDuctSealValue()
		{
			ValleLia.Tools.ValueList items;
			ValleLia.Tools.FabricateDuctMethodItem item;
			string value = null;
			string overridedKey = null;
			// This follows the same pattern for the seal, mapped through the seals list.
			if (!this.TryGetOverWriteMethod(Tools.FabricateDuctMethodChange.Items.Seal, ref value)) {
				item = this.GetFabricateDuctMethodItem();
				if (item != null) {
					value = item.Output.OutputSeal.ToString();

				} else {
					value = "";
				}
			}
			overridedKey = "FabricateDuctMethodOutputSeals";

			items = ValleLia.Application.ValueLists[overridedKey];
			string result = items != null ? items.get_NameOfValue(value) : "";

			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ダクト作図強め補強(横)を取得する
		/// </summary>
		/// <returns>ダクト作図強め補強</returns>
		public string GetFabricateDuctReinforcingHorizontalValue()
		{
			string overridedKey = null;
			// Horizontal strong reinforcement applies only when
			// EnablePropertyDuctFabricateReinforcingHV is set; otherwise the result is empty and
			// no override is read.
			if (!EnablePropertyDuctFabricateReinforcingHV) {
				return "";
			}
			overridedKey = null;
			ValleLia.Tools.ValueList items;
			ValleLia.Tools.FabricateDuctMethodItem item;
			string value = null;
			if (!this.TryGetOverWriteMethod(Tools.FabricateDuctMethodChange.Items.ReinforcingHorizontal, ref value)) {
				item = this.GetFabricateDuctMethodItem();
				if (item != null) {
					value = item.Output.OutputReinforcingHorizontal.ToString();

				} else {
					value = "";
				}
			}
			// The horizontal and vertical values both map through the BooleanFewOrNo2 list rather
			// than a list of their own.
			overridedKey = "BooleanFewOrNo2";
			items = ValleLia.Application.ValueLists[overridedKey];
			string result = null != items ? items.get_NameOfValue(value) : "";
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ダクト作図強め補強(縦)を取得する
		/// </summary>
		/// <returns>ダクト作図強め補強</returns>
		public string GetFabricateDuctReinforcingVerticalValue()
		{
			string overridedKey = null;
			// This mirrors the horizontal getter, but reads the vertical override and the vertical
			// output field.
			if (!EnablePropertyDuctFabricateReinforcingHV) {
				return "";
			}
			overridedKey = null;
			ValleLia.Tools.ValueList items;
			ValleLia.Tools.FabricateDuctMethodItem item;
			string value = null;
			if (!this.TryGetOverWriteMethod(Tools.FabricateDuctMethodChange.Items.ReinforcingVertical, ref value)) {
				item = this.GetFabricateDuctMethodItem();
				if (item != null) {
					value = item.Output.OutputReinforcingVertical.ToString();

				} else {
					value = "";
				}
			}
			overridedKey = "BooleanFewOrNo2";
			items = ValleLia.Application.ValueLists[overridedKey];
			string result = null != items ? items.get_NameOfValue(value) : "";
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ダクト作図開口距離W設定を取得する
		/// </summary>
		/// <returns>ダクト作図開口距離W設定</returns>
		public string GetFabricateDuctOpeningOffsetWValue()
		{
			// The W, H and D wrappers only pass a suffix. For circular openings the suffix is
			// ignored, so all three return the same value.
			string result = GetFabricateDuctOpeningOffsetValue("W");
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ダクト作図開口距離H設定を取得する
		/// </summary>
		/// <returns>ダクト作図開口距離H設定</returns>
		public string GetFabricateDuctOpeningOffsetHValue()
		{
			string result = GetFabricateDuctOpeningOffsetValue("H");
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ダクト作図開口距離D設定を取得する
		/// </summary>
		/// <returns>ダクト作図開口距離D設定</returns>
		public string GetFabricateDuctOpeningOffsetDValue()
		{
			string result = GetFabricateDuctOpeningOffsetValue("D");
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ダクト作図工法を比較する
		/// </summary>
		/// <returns>
		/// `true` 同じ
		/// `false` 異なる
		/// </returns>
		/// <param name="facilityEntity">比較対象エンティティ</param>
		public bool IsEqualFabricateDuctMethod(FacilityEntity facilityEntity)
		{
			var keyValue = "";
			string sKey = null;
			// Every member of the Items enum is compared except OpeningOffset, so a new enum
			// member joins the comparison automatically, as long as GetParameter accepts its name.
			var items = typeof(Tools.FabricateDuctMethodChange.Items);
			foreach (var itemEnumer in items.GetEnumValues())
			{
				if (((Tools.FabricateDuctMethodChange.Items)itemEnumer) == Tools.FabricateDuctMethodChange.Items.OpeningOffset) {
					continue;
				}
				var facilityValue = "";
				keyValue = "";

				sKey = ((Tools.FabricateDuctMethodChange.Items)itemEnumer).ToString();

				// The result of GetParameter tells whether each entity holds a value for that key;
				// if only one of them does, the entities differ whatever the values are.
				var op1 = GetParameter(sKey, ref keyValue);
				var op2 = facilityEntity.GetParameter(sKey, ref facilityValue);
				if (op1 != op2) {
					System.GC.KeepAlive(this);
					return false;
				}
				// Every item other than Method must match as exact text.
				if (((Tools.FabricateDuctMethodChange.Items)itemEnumer) != Tools.FabricateDuctMethodChange.Items.Method) {
					if (keyValue != facilityValue) {
						System.GC.KeepAlive(this);
						return false;
					}
					// `Method`の場合
				}
				else {
					// Method values whose raw text differs can still count as equal port by port.
					// Both entities must have the same number of per-port methods, and either both
					// or neither must have a connect list.
					if (keyValue != facilityValue) {
						var thisMethods = this.GetFabricateDuctMethodValues();
						var othersMethods = facilityEntity.GetFabricateDuctMethodValues();
						if(thisMethods.Count != othersMethods.Count){
							System.GC.KeepAlive(this);
							return false;
						}

						var thisUnit = this.GetFabricateDuctUnit();
						var otherPipeUnit = facilityEntity.GetFabricateDuctUnit();

						if (thisUnit.ConnectList == null && otherPipeUnit.ConnectList != null || thisUnit.ConnectList != null && otherPipeUnit.ConnectList == null){
							System.GC.KeepAlive(this);
							return false;
						}
						// When both connect lists are null, the count check above is the only
						// per-port test.
						if (thisUnit.ConnectList != null && otherPipeUnit.ConnectList != null) {
							// Wedge connections are skipped. Every other connection here must have
							// a method on this entity, and at least one port on the other entity,
							// among those GetSameChainedItemNos reports for it, must carry an
							// equal method. For example, if this port 2 has method M and the other
							// side reports ports {3, 5}, the check passes for port 2 when port 5
							// also has M.
							foreach (var chainedItem in thisUnit.ConnectList)
							{
								if (chainedItem.IsWedge) {
									continue;
								}
								short portNo = chainedItem.Item.No;
								if(!thisMethods.ContainsKey(portNo)) {
									System.GC.KeepAlive(this);
									return false;
								}
								//同じ系統か
								var hit = false;
								short[] chainedItemNos = otherPipeUnit.ConnectList.GetSameChainedItemNos(chainedItem);
								for (int i = 0; i < chainedItemNos.Length; i++) {
									short otherPortNo = chainedItemNos[i];
									if (othersMethods.ContainsKey(otherPortNo)){
										if (thisMethods[portNo] == othersMethods[otherPortNo]){
											hit = true;
											break;
										}
									}
								}
								if(!hit){
									System.GC.KeepAlive(this);
									return false;
								}
							}
						}
					}
				}
			}
			System.GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// ダクト作図開口距離設定を取得する
		/// </summary>
		/// <returns>ダクト作図開口距離設定</returns>
		/// <param name="additionalKey">追加key</param>
		private string GetFabricateDuctOpeningOffsetValue(string additionalKey)
		{
			string overridedKey = null;
			// Opening offsets are blank unless EnablePropertyDuctFabricateOpening is set. An
			// OpeningOffset override stored under the given suffix is returned as it is.
			if(!this.EnablePropertyDuctFabricateOpening)
			{
				return "";
			}
			overridedKey = null;
			string value = null;
			if (!this.TryGetOverWriteMethod(Tools.FabricateDuctMethodChange.Items.OpeningOffset, additionalKey, ref value)) {
				string key;
				// Rectangular openings read a setting per dimension, whose key is the base key
				// plus the suffix, so "H" reads "FabricateDuctOpeningSettings.RectOpeningOffsetH".
				// Circular openings read a single key. Both default to 2.5, which the string
				// concatenation turns into "2.5".
				if (this.EnablePropertyDuctFabricateOpeningWH) {
					key = "FabricateDuctOpeningSettings.RectOpeningOffset";
					double val = this.Database.Settings.GetDouble(key + additionalKey, 2.5);
					value = "" + val;
				}
				else {
					key = "FabricateDuctOpeningSettings.CircleOpeningOffset";
					double val = this.Database.Settings.GetDouble(key, 2.5);
					value = "" + val;
				}
			}
			System.GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// ダクト作図エキスポート時の部材情報値群を取得する
		/// </summary>
		/// <returns>ダクト作図エキスポート値</returns>
		public virtual List<Tuple<string, string, string>> GetFabricateDuctExportValues_PartsInfos()
		{
			// The base version always returns three rows of three strings: the ID label with "***"
			// and EntityName, then shape and direction rows, each with "0" and "なし". The
			// parameters counterpart below returns null in this class, so callers must allow for
			// null.
			var ret = new List<Tuple<string, string, string>>();
			{
				var tmpStr = "部材ID";
				var tmpStr2 = "***";
				ret.Add(new Tuple<string, string, string>(tmpStr, tmpStr2, EntityName));
			}
			{
				var tmpStr = "形状";
				var tmpStr2 = "0";
				var tmpStr3 = "なし";
				ret.Add(new Tuple<string, string, string>(tmpStr, tmpStr2, tmpStr3));
			}
			{
				var tmpStr = "向き";
				var tmpStr2 = "0";
				var tmpStr3 = "なし";
				ret.Add(new Tuple<string, string, string>(tmpStr, tmpStr2, tmpStr3));
			}
			System.GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// ダクト作図エキスポート時のプロパティ値群を取得する
		/// </summary>
		/// <returns>ダクト作図エキスポート値</returns>
		public virtual List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters()
		{
			// 各部材で、オーバーライトで実装する
			return null;
		}

		#region シンボルサブスクリプトのサブクラス

		[Serializable]
		private partial class SymbolSubScriptItem
		{
			/// <summary>
			/// parentEntity supplies the compatibility-mode flag and the single text primitives;
			/// primitive is this item's own text. The four dictionaries hold overrides keyed by
			/// viewport ID and stay null until the first set.
			/// </summary>
			private FacilityEntity parentEntity;
			private ValleLia.Primitives.Text primitive;
			public Dictionary<uint, ValleLia.Math.Point> Offsets;
			public Dictionary<uint, ValleLia.Math.Point> Normals;
			public Dictionary<uint, ValleLia.Math.Point> Vectors;
			public Dictionary<uint, double> Sizes;
			public Dictionary<uint, double> Magnifications;

			/// <summary>
			/// The one-argument constructor leaves primitive null until SetPrimitive is called, and
			/// the style properties below read primitive.Setting directly.
			/// </summary>
			public SymbolSubScriptItem(FacilityEntity parentEntity, ValleLia.Primitives.Text primitive)
			{
				this.parentEntity = parentEntity;
				this.primitive = primitive;
			}

			public SymbolSubScriptItem(FacilityEntity parentEntity)
			{
				this.parentEntity = parentEntity;
			}

			/// <summary>
			/// 文字列
			/// </summary>
			public string Text
			{ 
				get{ 
					// Outside compatibility mode, the own primitive's string is returned as it is.
					// In compatibility mode the order is: the own string if it is non-empty, then
					// the string of the parent's first single text primitive, then the own string
					// or "".
					if (!parentEntity.IsSymbolSubScriptOldCompatibleMode)
					{
						System.GC.KeepAlive(this);
						return primitive.Setting.String;
					}
					if (primitive != null && !String.IsNullOrEmpty(primitive.Setting.String))
					{
						System.GC.KeepAlive(this);
						return primitive.Setting.String;
					}

					// The loop returns on its first pass, so only the first entry the key
					// enumeration yields is used.
					var argAll = parentEntity.GetSingleTextPrimitives();
					foreach(string key in argAll.Keys)
					{
						var txt = argAll[key] as ValleLia.Primitives.Text;
						System.GC.KeepAlive(this);
						return txt.Setting.String;
					}
					System.GC.KeepAlive(this);
					return primitive != null ? primitive.Setting.String : "";
				}
				set
				{
					// Setting is read, changed and assigned back, so each change passes through
					// the Setting setter; the setters below follow the same pattern.
					var ts = primitive.Setting;
					ts.String = value;
					primitive.Setting = ts;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// プレミティブを取得する
			/// </summary>
			public ValleLia.Primitives.Text Primitive{ get{
					// Outside compatibility mode this returns the own primitive. In compatibility
					// mode it builds its result from Clone() of the parent's first single text
					// primitive, and returns null when the parent has none, so the value reflects
					// the parent's current text on each call.
					if (!parentEntity.IsSymbolSubScriptOldCompatibleMode)
					{
						System.GC.KeepAlive(this);
						return primitive;
					}
						var all = parentEntity.GetSingleTextPrimitives();
						if (all.Count > 0)
						{
							foreach (string key in all.Keys)
							{
								var ret = all[key].Clone() as ValleLia.Primitives.Text;
								var param = ret.Setting;
								if(!String.IsNullOrEmpty(ret.Setting.String)){
									// プロパティよりも値を優先する。
									param.String = ret.Setting.String;
									// When a scaled text has a nonzero StandardScale, that scale
									// is folded into size, margins, space and line space, scaling
									// is turned off and StandardScale becomes 1. For example, Size
									// 2.5 with StandardScale 100 becomes Size 250. A non-empty
									// string on this item's own primitive then replaces the text.
									if (param.Scaling && ret.StandardScale != 0)
									{
										param.Scaling = false;
										param.Size *= ret.StandardScale;
										param.LeftRightMargin *= ret.StandardScale;
										param.TopBottomMargin *= ret.StandardScale;
										param.Space *= ret.StandardScale;
										param.LineSpace *= ret.StandardScale;
										ret.StandardScale = 1;
									}
									if (primitive != null && !String.IsNullOrEmpty(primitive.Setting.String))
									{
										param.String = primitive.Setting.String;
									}
									ret.Setting = param;
								}

								System.GC.KeepAlive(this);
								return ret;
							}
						}
						return null;
					}
			}
			/// <summary>
			/// オフセット
			/// </summary>
			public ValleLia.Math.Point get_Offset(uint viewportID)
			{
				ValleLia.Primitives.Text t;
				var ret = default(ValleLia.Math.Point);
				// Lookup order is the viewport override, then the base point of Primitive, then
				// Point.Empty.
				if (null != Offsets && Offsets.TryGetValue(viewportID, out ret)) {
					System.GC.KeepAlive(this);
					return ret;
				}
				else if ((t = this.Primitive) != null) {
					var basePoint = t.BasePoint;
					System.GC.KeepAlive(this);
					return basePoint;
				}
				var defaultValue = ValleLia.Math.Point.Empty;
				System.GC.KeepAlive(this);
				return defaultValue;
			}
			public void set_Offset(uint viewportID, ValleLia.Math.Point value)
			{
				// The dictionary is created on the first write, and a later write for the same
				// viewport replaces the earlier one.
				if (null== Offsets)
				{
					Offsets = new Dictionary<uint, ValleLia.Math.Point>();
				}
				Offsets[viewportID] = value;
				System.GC.KeepAlive(this);
			}
			/// <summary>
			/// 垂直方向
			/// </summary>
			public ValleLia.Math.Point get_Normal(uint viewportID)
			{
				ValleLia.Primitives.Text t;
				var ret = default(ValleLia.Math.Point);
				// Same lookup order as the offset, with the Z vector as the last default.
				if (null != Normals && Normals.TryGetValue(viewportID, out ret)) {
					System.GC.KeepAlive(this);
					return ret;
				}
				else if ((t=this.Primitive) != null) {
					return t.Normal;
				}
				var defaultValue = ValleLia.Math.Point.ZVector;
				System.GC.KeepAlive(this);
				return defaultValue;
			}
			public void set_Normal(uint viewportID, ValleLia.Math.Point value)
			{
				if (null== Normals)
				{
					Normals = new Dictionary<uint, ValleLia.Math.Point>();
				}
				Normals[viewportID] = value;
				System.GC.KeepAlive(this);
			}
			/// <summary>
			/// 横方向
			/// </summary>
			public ValleLia.Math.Point get_Vector(uint viewportID)
			{
				ValleLia.Primitives.Text t;
				var ret = default(ValleLia.Math.Point);
				// Same lookup order, with the X vector as the last default.
				if (null != Vectors && Vectors.TryGetValue(viewportID, out ret)) {
					System.GC.KeepAlive(this);
					return ret;
				}
				else if ((t=this.Primitive) != null) {
					return t.Vector;
				}
				var defaultValue = ValleLia.Math.Point.XVector;
				System.GC.KeepAlive(this);
				return defaultValue;
			}
			public void set_Vector(uint viewportID, ValleLia.Math.Point value)
			{
				if (null== Vectors)
				{
					Vectors = new Dictionary<uint, ValleLia.Math.Point>();
				}
				Vectors[viewportID] = value;
				System.GC.KeepAlive(this);
			}
			/// <summary>
			/// フォント名
			/// </summary>
			public string FamilyName
			{
				get {
					// FamilyName and the other style properties use the private primitive field
					// rather than the Primitive property, so compatibility mode has no effect on
					// them.
					var ret = this.primitive.Setting.FamilyName;
					System.GC.KeepAlive(this);
					return ret;
				}
				set { 
					var ts  = primitive.Setting;
					ts.FamilyName = value;
					primitive.Setting = ts;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// サイズ
			/// </summary>
			public double get_Size(uint viewportID)
			{
				double ret;
				System.Collections.Generic.Dictionary<uint, double> size = this.Sizes;
				ValleLia.Primitives.Text primitive;
				// Lookup order is the viewport override, then the size in Primitive's setting,
				// then 2.
				if(size != null && size.TryGetValue(viewportID, out ret))
				{
					System.GC.KeepAlive(this);
					return ret;
				}
				else if ((primitive = this.Primitive) != null)
				{
					var settingSize = primitive.Setting.Size;
					System.GC.KeepAlive(this);
					return settingSize;
				}
				var defaultValue = 2d;
				System.GC.KeepAlive(this);
				return defaultValue;
			}
			public void set_Size(uint viewportID, double value)
			{
				if (null== this.Sizes)
				{
					this.Sizes = new System.Collections.Generic.Dictionary<uint, double>();
				}
				// The stored size is divided by Primitive's StandardScale when that scale is
				// nonzero. For example, 5 with scale 2.5 stores 2, and get_Size then returns the
				// stored 2.
				ValleLia.Primitives.Text primitive = this.Primitive;
				var val = value;
				if (primitive != null && primitive.StandardScale != 0)
				{
					val = value / primitive.StandardScale;
				}
				this.Sizes[viewportID] = val;
				System.GC.KeepAlive(this);
			}
			/// <summary>
			/// 倍率
			/// </summary>
			[System.Runtime.CompilerServices.IndexerName("Magnification")]
			public double this[uint viewportID]
			{
				get {
					System.Collections.Generic.Dictionary<uint, double> _Magnifications;
					double ret;
					ValleLia.Primitives.Text primitive;
					// Outside C#, this indexer is exposed under the name Magnification. Lookup
					// order is the viewport override, then the primitive's magnification, then 1.
					if((_Magnifications = this.Magnifications) != null && _Magnifications.TryGetValue(viewportID, out ret))
					{
						System.GC.KeepAlive(this);
						return ret;
					}
					else if ((primitive=this.Primitive) != null)
					{
						var magnification = primitive.Setting.Magnification;
						System.GC.KeepAlive(this);
						return magnification;
					}
					var defaultValue = 1d;
					System.GC.KeepAlive(this);
					return defaultValue;
				}
				set {
					if (null== this.Magnifications)
					{
						this.Magnifications = new System.Collections.Generic.Dictionary<uint, double>();
					}
					this.Magnifications[viewportID] = value;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// 太字
			/// </summary>
			public bool Bold
			{
				get {
					var ret = this.primitive.Setting.Bold;
					System.GC.KeepAlive(this);
					return ret;
				}
				set { 
					var ts=primitive.Setting;
					ts.Bold = value;
					primitive.Setting = ts;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// イタリック
			/// </summary>
			public bool Italic
			{
				get {
					var ret = this.primitive.Setting.Italic;
					System.GC.KeepAlive(this);
					return ret;
				}
				set { 
					var ts = primitive.Setting;
					ts.Italic = value;
					primitive.Setting = ts;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// 文字空間
			/// </summary>
			public double Space
			{
				get {
					var ret = this.primitive.Setting.Space;
					System.GC.KeepAlive(this);
					return ret;
				}
				set
				{
					var ts = primitive.Setting;
					ts.Space = value;
					primitive.Setting = ts;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// 行空間
			/// </summary>
			public double LineSpace
			{
				get {
					var ret = this.primitive.Setting.LineSpace;
					System.GC.KeepAlive(this);
					return ret;
				}
				set
				{
					var ts = primitive.Setting;
					ts.LineSpace = value;
					primitive.Setting = ts;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// 左右マージン
			/// </summary>
			public double LeftRightMargin
			{
				get {
					var ret = this.primitive.Setting.LeftRightMargin;
					System.GC.KeepAlive(this);
					return ret;
				}
				set
				{
					var ts = primitive.Setting;
					ts.LeftRightMargin = value;
					primitive.Setting = ts;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// 上下マージン
			/// </summary>
			public double TopBottomMargin
			{
				get {
					var ret = this.primitive.Setting.TopBottomMargin;
					System.GC.KeepAlive(this);
					return ret;
				}
				set
				{
					var ts = primitive.Setting;
					ts.TopBottomMargin = value;
					primitive.Setting = ts;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// 背景表示
			/// </summary>
			public bool Background
			{
				get {
					// Background and Billboard act on the primitive's own members, not on its
					// Setting, so they skip the read-change-write step.
					return primitive.Background;
				}
				set { 
					primitive.Background = value;
				}
			}
			// 原点位置
			public ValleLia.Drawing.Text.Alignment BaseAlignment
			{
				get {
					var ret = this.primitive.Setting.Position;
					System.GC.KeepAlive(this);
					return ret;
				}
				set {
					var ts = primitive.Setting;
					ts.Position = value;
					primitive.Setting = ts;
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// 文字方向
			/// </summary>
			public ValleLia.Primitives.Text.DrawingType Billboard{
				get{
					return primitive.TypeOfText;
				}
				set{
					primitive.TypeOfText = value;
				}
			}
			/// <summary>
			/// プリミティブ設定
			/// </summary>
			/// <param name="text">テキスト</param>
			public void SetPrimitive(ValleLia.Primitives.Text text)
			{
				// Only the text is replaced; any per-viewport dictionaries already stored are
				// kept.
				primitive = text;
			}
			/// <summary>
			/// 共通オフセット値設定する
			/// </summary>
			/// <param name="offset">オフセット</param>
			public void SetCommonOffset(ValleLia.Math.Point offset)
			{
				// All per-viewport offsets are cleared, so every viewport falls back to Primitive,
				// and that text's Point is then moved to the given offset.
				Offsets = null;
				ValleLia.Primitives.Text txt = Primitive;
				if (txt != null)
				{
					txt.Point = offset;
				}
			}
			/// <summary>
			/// 共通サイズ
			/// </summary>
			/// <param name="size">サイズ</param>
			/// <param name="reset">個別値をリセットするか</param>
			public void SetCommonSize(double size, bool reset)
			{
				// Per-viewport sizes are cleared only when reset is true. The common size is
				// divided by StandardScale, as in set_Size, before it goes into the setting.
				if(reset)
					Sizes = null;
				var txt = Primitive;
				if (txt != null)
				{
					var ts = txt.Setting;
					if (txt.StandardScale != 0)
					{
						ts.Size = size / txt.StandardScale;
					}
					else
					{
						ts.Size = size;
					}
					txt.Setting = ts;
				}
				System.GC.KeepAlive(this);
			}
			/// <summary>
			/// 共通倍率
			/// </summary>
			/// <param name="magnification">倍率</param>
			public void SetCommonMagnification(double magnification)
			{
				// Per-viewport magnifications are always cleared before the common value is
				// written to the primitive's setting.
				Magnifications = null;
				var txt = Primitive;
				if (txt != null)
				{
					var ts = txt.Setting;
					ts.Magnification = magnification;
					txt.Setting = ts;
				}
				System.GC.KeepAlive(this);
			}
		}

		#endregion //シンボルサブスクリプトのサブクラス

	}
}
