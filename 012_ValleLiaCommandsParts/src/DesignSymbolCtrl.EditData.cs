/*
 * Moves values between this symbol tab's controls and a placed facility entity's parts properties,
 * in both directions. GetProperties reads the controls and builds a PartsDatas. For machine or
 * user parts it first carries over the item's editable old entries, then writes the name, type
 * number, electric fields and default matrix, and for machine or user entity types it also writes
 * aggregation and lighting panel data. It then sorts the set and brings back any NotUpdate or
 * LinkUpdate entries it did not write. SetEditData works the other way: with Arg.DataChangeing
 * raised, it loads the first selected entity into the controls through SetEditDataBaseEntity,
 * which fills the electric fields through SetEditDataBaseEntity_Electric, and hands every later
 * entity to SetEditDataSubEntity.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using StringConvert = ValleLia.Math.StringConvert;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 器具を選択または配置コマンドのパーツコントロールの器具タブの基底クラス
	/// </summary>
	public partial class DesignSymbolCtrl : SpotPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// 設定データを作成する
		/// </summary>
		public override PartsDatas GetProperties()
		{
			// Returns null when either the current parts item or the selected symbol item is
			// missing, so callers get no data at all rather than a partial set.
			PartsItem partsItem = GetPartsItem();
			if (null == partsItem)
				return null;

			// 器具・設備記号項目を取得
			PartsItem symbolPartsItem = GetSelectedSymbolPartsItem();

			if (null == symbolPartsItem)
				return null;

			// 器具設備マシン機器・ユーザー部品時
			bool isMachineOrUserPartEntityType = partsItem.IsMachineOrUserPartEntityType();
			// Items whose parent folder has class "Chamber" and entity name "ElBox" are also
			// treated as machine or user parts. The aggregation block further down tests only the
			// entity-type flag, so such items get the electric fields but no aggregate or lighting
			// keys.
			bool isMachineOrUserParts = isMachineOrUserPartEntityType
				|| (partsItem.ParentFolder.ClassName == "Chamber" && partsItem.ParentFolder.EntityName == "ElBox");

			var partsDatas = new PartsDatas();
			if (isMachineOrUserParts)
			{
				//マシン機器・ユーザー部品時は元の属性データを引き継ぐが、更新不可・連動更新のデータは除く
				var oldParts = partsItem.GetPropertyDatas();
				// Carries over every old entry except those typed NotUpdate or LinkUpdate and the
				// "ViewType" key. The excluded types are re-added from the old data at the end of
				// the method, but only for keys this method did not write itself.
				foreach (var name in oldParts.Keys)
				{
					var type = oldParts.GetType(name);
					switch (type)
					{
					case PartsDataTypes.NotUpdate:
					case PartsDataTypes.LinkUpdate:
						break;
					default:
						if (name != "ViewType")
							partsDatas.SetData(oldParts.GetData(name));
						break;
					}
				}
			}

			//器具名
			partsDatas.SetData("名称", PartsName, null, PartsDataTypes.LinkUpdate);

			// Parts other than machine or user parts get only the name entry. This return comes
			// before the sort and before the final restoration of NotUpdate and LinkUpdate
			// entries, so those steps do not run for them.
			if (!isMachineOrUserParts)
				return partsDatas;

			//器具参照元ID
			string propValue;
			// The parametric reference ID is written only when the symbol defines a non-empty
			// value; otherwise the key is left out.
			propValue = symbolPartsItem.GetPropertyValue("RefParametricID");
			if (!string.IsNullOrEmpty(propValue))
				partsDatas.SetData("PartsIDParametric", propValue, null, PartsDataTypes.FromSymbol);
			//型番
			propValue = TypeNumber;
			// When the type number is unchecked or empty, a single space is stored instead of an
			// empty string. SetEditDataBaseEntity treats " " as unset when reading it back, so the
			// checkbox comes back unchecked.
			if (IsSetTypeNumber && !string.IsNullOrEmpty(propValue))
				partsDatas.SetData("型番", propValue, null, PartsDataTypes.LinkUpdate);
			else
				partsDatas.SetData("型番", " ", null, PartsDataTypes.LinkUpdate);

			//一部属性更新不可の対応
			string category = "";
			string propKey = "PartsStemCode";
			// The stem code is stored with an empty category and typed NotUpdate.
			partsDatas.SetData(
				propKey, partsItem.GetPartsStemCode(), category, PartsDataTypes.NotUpdate);	//全更新のみ使用
			propKey = "電気_配線余長";
			double numElExtraLength = ElExtraLength;
			propValue = numElExtraLength.ToString();
			// Each numeric electric field follows the same pattern. The double property is
			// formatted with ToString, but when the key is listed in Arg.EditCheckDataKeys and its
			// value box is empty, an empty string is stored instead. For example, ElExtraLength 0
			// with an empty box and a listed key stores "", while an unlisted key stores "0".
			StringCollection checkES = Arg.EditCheckDataKeys;
			if (checkES != null)
			{
				if (checkES.Contains(propKey) && string.IsNullOrEmpty(valueBoxElExtraLength.Value))
					propValue = "";
			}
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "電気_負荷容量[kW]";
			double loadCapacityKW = ElLoadCapacityKW;
			propValue = loadCapacityKW.ToString();
			checkES = Arg.EditCheckDataKeys;
			if (checkES != null)
			{
				if (checkES.Contains(propKey) && string.IsNullOrEmpty(valueBoxElLoadCapacityKW.Value))
					propValue = "";
			}
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "電気_負荷容量[VA]";
			double loadCapacityVA = ElLoadCapacityVA;
			propValue = loadCapacityVA.ToString();
			checkES = Arg.EditCheckDataKeys;
			if (checkES != null)
			{
				if (checkES.Contains(propKey) && string.IsNullOrEmpty(valueBoxElLoadCapacityVA.Value))
					propValue = "";
			}
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "UseElLoadCapacityW";
			// A combo Selected of -1 means nothing is chosen, so an empty string is stored instead
			// of the boolean text.
			if (flatComboBoxUseElLoadCapacityW.Selected != -1)
				propValue = UseElLoadCapacityW.ToString();
			else
				propValue = "";
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "UseElLoadCapacityKVA";
			if (flatComboBoxUseElLoadCapacityKVA.Selected != -1)
				propValue = UseElLoadCapacityKVA.ToString();
			else
				propValue = "";
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "電気_相";
			// Phase, construction section and start method are already strings, so they are stored
			// as given unless the edit-check rule blanks them.
			propValue = ElPhase;
			checkES = Arg.EditCheckDataKeys;
			if (checkES != null)
			{
				if (checkES.Contains(propKey) && string.IsNullOrEmpty(valueBoxElPhase.Value))
					propValue = "";
			}
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "電気_電圧[V]";
			double elVoltage = ElVoltage;
			propValue = elVoltage.ToString();
			checkES = Arg.EditCheckDataKeys;
			if (checkES != null)
			{
				if (checkES.Contains(propKey) && string.IsNullOrEmpty(valueBoxElVoltage.Value))
					propValue = "";
			}
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "電気_運転時の定格電流[A]";
			double elOpeRatedCurrent = ElOpeRatedCurrent;
			propValue = elOpeRatedCurrent.ToString();
			checkES = Arg.EditCheckDataKeys;
			if (checkES != null)
			{
				if (checkES.Contains(propKey) && string.IsNullOrEmpty(valueBoxElOpeRatedCurrent.Value))
					propValue = "";
			}
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "電気_運転時の最大電流[A]";
			double elOpeMaxCurrent = ElOpeMaxCurrent;
			propValue = elOpeMaxCurrent.ToString();
			checkES = Arg.EditCheckDataKeys;
			if (checkES != null)
			{
				if (checkES.Contains(propKey) && string.IsNullOrEmpty(valueBoxElOpeMaxCurrent.Value))
					propValue = "";
			}
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "電気_始動方式_工事区分";
			propValue =  ElConstructionSection;
			checkES = Arg.EditCheckDataKeys;
			if (checkES != null)
			{
				if (checkES.Contains(propKey) && string.IsNullOrEmpty(valueBoxElConstructionSection.Value))
					propValue = "";
			}
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			propKey = "電気_始動方式";
			propValue =  ElStartMethod;
			checkES = Arg.EditCheckDataKeys;
			if (checkES != null)
			{
				if (checkES.Contains(propKey) && string.IsNullOrEmpty(valueBoxElStartMethod.Value))
					propValue = "";
			}
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			//電気移動方法
			propKey = "電気_移動方法";
			// An Indeterminate checkbox stores an empty string; checked or unchecked stores the
			// bool's ToString, "True" or "False".
			if (checkBoxMoveWithWire.CheckState != System.Windows.Forms.CheckState.Indeterminate)
				propValue = IsMoveWithElWire.ToString();
			else
				propValue = "";
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			//電気自動オフセット
			propKey = "電気_自動オフセット";
			// Same three-state rule as the wire-move checkbox above.
			if (checkBoxIsAutoOffsetForElectricWire.CheckState != System.Windows.Forms.CheckState.Indeterminate)
				propValue = IsElWireAutoOffset.ToString();
			else
				propValue = "";
			partsDatas.SetData(propKey, propValue, category, PartsDataTypes.FromSymbol);
			//初期姿勢
			propKey = "DefaultMatrix";
			// The matrix text goes in as the value, with an empty string as the category argument.
			var matrix = GetDefaultMatrix();
			propValue = "";
			partsDatas.SetData(propKey, matrix.ToString(), propValue, PartsDataTypes.FromSymbol);

			//集約は、マシン機器・ユーザー部品時のみあるので、最後に入れる。
			if (isMachineOrUserPartEntityType)
			{
				//集約・キー
				propKey = "AggregateGroupKey";
				// The aggregation key starts as the symbol's own AggregateGroupKey. It is replaced
				// only when the combo has a selection whose item is an AggregateInfosGroup; a
				// selected item of any other type keeps the symbol's key.
				string aggregateGroupKey = symbolPartsItem.GetPropertyValue("AggregateGroupKey");
				int index = valueBoxAggregateGroupKey.SelectedIndex;
				if (index >= 0)
				{
					var group = valueBoxAggregateGroupKey.Items[index] as AggregateInfosGroup;
					if (group != null)
						aggregateGroupKey = group.Key;
				}
				partsDatas.SetData(propKey, aggregateGroupKey, "", PartsDataTypes.FromSymbol);

				//集約・項目
				propValue = "";
				propKey = "AggregateGroup1";
				// The three aggregation item boxes are stored as their raw text with an empty
				// category.
				partsDatas.SetData(propKey, valueBoxAggregateGroup1.Value, propValue, PartsDataTypes.FromSymbol);
				propKey = "AggregateGroup2";
				propValue = "";
				partsDatas.SetData(propKey, valueBoxAggregateGroup2.Value, propValue, PartsDataTypes.FromSymbol);
				propKey = "AggregateGroup3";
				propValue = "";
				partsDatas.SetData(propKey, valueBoxAggregateGroup3.Value, propValue, PartsDataTypes.FromSymbol);

				// 照明器具パネル情報
				if (aggregateGroupKey == "Luminaire")
				{
					// The lighting panel fields are written only when the resolved aggregation key
					// is exactly "Luminaire", whether it came from the symbol or from the combo.
					propValue = "";
					propKey = "Lp_Key";
					partsDatas.SetData(propKey, lightPanel.UniqueKey, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_H_Name";
					partsDatas.SetData(propKey, lightPanel.H_Name, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_Name1";
					partsDatas.SetData(propKey, lightPanel.Name1, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_Flux1";
					partsDatas.SetData(propKey, lightPanel.Flux1String, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_N1";
					partsDatas.SetData(propKey, lightPanel.N1String, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_Maint";
					partsDatas.SetData(propKey, lightPanel.MaintString, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_Lamp_Color";
					partsDatas.SetData(propKey, lightPanel.LampColorString, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_Wat";
					partsDatas.SetData(propKey, lightPanel.WatString, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_Sunpo_D";
					partsDatas.SetData(propKey, lightPanel.SunpoDString, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_Sunpo_W";
					partsDatas.SetData(propKey, lightPanel.SunpoWString, propValue, PartsDataTypes.FromSymbol);
					propValue = "";
					propKey = "Lp_Sunpo_H";
					partsDatas.SetData(propKey, lightPanel.SunpoHString, propValue, PartsDataTypes.FromSymbol);
					// The maker is written to "Lp_Maker" in every case. When ProtectData is true
					// it is also written as the LinkUpdate "メーカー名" entry.
					propValue = lightPanel.Maker;
					partsDatas.SetData("Lp_Maker", propValue, "", PartsDataTypes.FromSymbol);
					bool lightProtect = lightPanel.ProtectData;
					partsDatas.SetData("Lp_ProtectData", lightProtect.ToString(), "", PartsDataTypes.FromSymbol);
					if(lightProtect) {
						partsDatas.SetData("メーカー名", propValue, "", PartsDataTypes.LinkUpdate);
					}
					// The utilization factor is left out entirely when it is null.
					if (lightPanel.UtilFactor != null)
					{
						propValue = "";
						partsDatas.SetData("Lp_UtilFactor", lightPanel.UtilFactor.ToString(), propValue,
							PartsDataTypes.FromSymbol);
					}
					// The attachment angle is always written for luminaires, as the double's
					// ToString.
					double dblValue = lightPanel.AttachmentAngle;
					propValue = "";
					partsDatas.SetData("AttachmentAngle", dblValue.ToString(), propValue,
						PartsDataTypes.FromSymbol);

					// With emergency lighting available, the method stores the count and then one
					// entry per item with a zero-based suffix. For example, two items produce
					// "Lp_EmergencyLighting0" and "Lp_EmergencyLighting1" with a count of "2".
					if (lightPanel.AvailableEmergencyLighting)
					{
						var emergencyLightingList = lightPanel.EmergencyLightingData;
						int emergencyCount = emergencyLightingList.Count;
						string emptyValue = "";
						partsDatas.SetData("Lp_EmergencyLighting.Count", emergencyCount.ToString(), emptyValue, PartsDataTypes.FromSymbol);
						int emergencyIndex = 0;
						foreach (EmergencyLightingItem emergencyLighting in emergencyLightingList)
						{
							partsDatas.SetData("Lp_EmergencyLighting" + emergencyIndex, emergencyLighting.ToString(), emptyValue, PartsDataTypes.FromSymbol);
							++emergencyIndex;
						}

						string emergencyIlluminance = "Lp_EmergencyLighting.Illuminance";
						// Illuminance is stored only when it is greater than 0; otherwise any
						// existing illuminance key is removed from the set.
						if (emergencyLightingList.Illuminance > 0)
							partsDatas.SetData(emergencyIlluminance, emergencyLightingList.Illuminance.ToString(), emptyValue, PartsDataTypes.FromSymbol);
						else
							partsDatas.Remove(emergencyIlluminance);
					}
					else
					{
						// A count of "-1" marks emergency lighting as unavailable, which is
						// distinct from "0", meaning available with no items.
						partsDatas.SetData("Lp_EmergencyLighting.Count", "-1", "", PartsDataTypes.FromSymbol);
					}
				}
			}
			//ソート
			partsDatas.Sort(Application.PropertyPartsOrder);
			//一部属性更新不可の対応
			PartsDatas oldDatas;
			// Reads the item's property data again after the sort. NotUpdate and LinkUpdate
			// entries missing from the new set are added back, so keys this tab does not edit are
			// kept.
			oldDatas = partsItem.GetPropertyDatas();
			foreach (var name in oldDatas.Keys)
			{
				var dataType = oldDatas.GetType(name);
				switch (dataType)
				{
				case PartsDataTypes.NotUpdate:
				case PartsDataTypes.LinkUpdate:
					if (!partsDatas.Contains(name))
						partsDatas.SetData(oldDatas.GetData(name));
					break;
				}
			}
			return partsDatas;
		}

		/// <summary>
		/// 編集モードの設定データを作成する
		/// </summary>
		public override void SetEditData()
		{
			// The flag stays true while the controls are being filled and is cleared at the end.
			Arg.DataChangeing = true;
			//複数選択の時は、最初の一つを基本として編集する
			if (0 < Arg.EditSelectEntities.Count)
			{
				// The first entity sets the base values in the controls; each later entity goes to
				// SetEditDataSubEntity.
				for (var indexEntity = 0; indexEntity < Arg.EditSelectEntities.Count; ++indexEntity)
				{
					FacilityEntity facilityEntity = Arg.EditSelectEntities[indexEntity];
					if (indexEntity == 0)
						SetEditDataBaseEntity(facilityEntity);
					else
						SetEditDataSubEntity(facilityEntity);
					SpotPartsCommandArg arg = Arg;
					// When EditNotSelect is set and EditMixiedSelect is not, the preview and
					// symbol info are refreshed from each entity's parts item in turn, so the last
					// entity's item is the one left shown.
					if (arg.EditNotSelect && !arg.EditMixiedSelect)
					{
						var symbolPartsItem = facilityEntity.GetPartsItem();
						DisplayDesignSymbolDoubleTypePreview(symbolPartsItem);
						DisplayDesignSymbolInfo(symbolPartsItem);
					}
				}
			}
			// These flags are reset after the loop, even when the selection is empty.
			Arg.EditNotSelect = false;
			Arg.EditMixiedSelect = false;
			Arg.DataChangeing = false;
		}

		/// <summary>
		/// 複数の器具設備記号を編集するダイアログのときピックで選択する器具設備記号の基本となる配置器具を編集する
		/// </summary>
		/// <param name="fEntity">配置器具</param>
		private void SetEditDataBaseEntity(FacilityEntity fEntity)
		{
			// 器具・設備記号オブジェクト以外ならコントロールデータは作成しない
			if (!fEntity.IsDesignSymbol())
				return;

			// 器具・設備記号項目を取得
			PartsItem symbolPartsItem = fEntity.GetDesignSymbolPartsItem();
			// Returns without touching any control when the entity has no design symbol item or no
			// parts item.
			if (null == symbolPartsItem)
				return;

			// 配置器具項目を取得
			PartsItem partsItem = fEntity.GetPartsItem();
			if (null == partsItem)
				return;

			// Rebuilds the first list item's Tag, keeping its first two components and replacing
			// the third with this entity's parts item.
			if (Arg.EditNotSelect && !Arg.EditMixiedSelect  && listView.Items.Count >= 1) {
				var tag = listView.Items[0].Tag as Tuple<SpotPartsTreeItem, PartsItem, PartsItem>;
				if (tag != null) {
					var newtag = new Tuple<SpotPartsTreeItem, PartsItem, PartsItem>(
						tag.Item1, tag.Item2, partsItem
					);
					listView.Items[0].Tag = newtag;
				}
			}

			// 器具設備名
			PartsName = fEntity.GetPropertyValue("名称", symbolPartsItem.ItemName);
			//集約
			Aggregate = !fEntity.NonAggregate;

			//型番
			string key = "型番";
			// Reads the entity's "型番", falling back to the symbol's TypeNumber. An empty value or
			// the single-space placeholder written by GetProperties both count as unset.
			string value = fEntity.GetPropertyValue(key, symbolPartsItem.GetPropertyValue("TypeNumber"));
			if (!string.IsNullOrEmpty(value) && value != " ")
				IsSetTypeNumber = true;
			else
				IsSetTypeNumber = false;
			if (IsSetTypeNumber)
				TypeNumber = value;
			else
				TypeNumber = "";

			//マシン機器・ユーザー部品時の編集データ
			bool isMachineOrUserParts = partsItem.IsMachineOrUserPartEntityType();
			// Filled by ref by SetEditDataBaseEntity_MachineOrUserPart.
			bool hasMachine = false;
			if (isMachineOrUserParts)
			{
				//マシン機器・ユーザー部品以外は、集約を利用できない
				SetEditDataBaseEntity_MachineOrUserPart(fEntity, symbolPartsItem, ref hasMachine);
			}

			//倍率対応 (器具配置コマンドの最終倍率を考慮する)
			var useSymbolRatioByViewScaleEntity = fEntity as IUseSymbolRatioByViewScale;
			// The base scale is the viewport's symbol scale times the entity's SingleScale; with
			// no current viewport the viewport factor stays 1.0. For example, an entity scale of
			// 2.0 and a viewport scale of 0.5 give 1.0. With per-axis sizing, the W and H ratios
			// are cloned and scaled by the base scale times SingleScaleW and SingleScaleH
			// respectively.
			if (useSymbolRatioByViewScaleEntity != null)
			{
				double entitySymbolScale = fEntity.SingleScale;
				double viewSymbolScale = 1.0;
				Viewport currentViewport = Arg.Command.CurrentViewport;
				if (currentViewport != null)
					viewSymbolScale = fEntity.get_SingleScale(currentViewport.ViewportID);
				double baseScale = viewSymbolScale * entitySymbolScale;
				if (fEntity.EnablePropertySingleSizeAxis)
				{
					var calcScaleW = useSymbolRatioByViewScaleEntity.SymbolRatioByViewScaleW.Clone();
					var wScale = fEntity.SingleScaleW;
					var wBaseScale = baseScale * wScale;
					calcScaleW.Scale(wBaseScale);
					symbolRatioByViewScale = calcScaleW;

					var calcScaleH = useSymbolRatioByViewScaleEntity.SymbolRatioByViewScaleH.Clone();
					var hScale = fEntity.SingleScaleH;
					var hBaseScale = baseScale * hScale;
					calcScaleH.Scale(hBaseScale);
					symbolRatioByViewScaleH = calcScaleH;
				}
				else
				{
					// In the single-axis case only one ratio is kept, and the H ratio is cleared
					// to null.
					var calcScale = useSymbolRatioByViewScaleEntity.SymbolRatioByViewScale.Clone();
					calcScale.Scale(baseScale);
					symbolRatioByViewScale = calcScale;
					symbolRatioByViewScaleH = null;
				}
			}

			//電気データ編集
			if (partsItem.IsElectricPropertiesEntityType())
			{
				// For non-electric types the electric tab is removed from tabControlDetail rather
				// than hidden.
				SetEditDataBaseEntity_Electric(fEntity, symbolPartsItem);
			}
			else
			{
				//電気タブを削除する
				System.Windows.Forms.TabPage tabPage = tabPageElectricProperty;
				tabControlDetail.TabPages.Remove(tabPage);
			}
			//配置文字
			checkBoxAddMark.Visible = false;
			buttonMarkDetailed.Visible = false;
			//ディフューザー室内機の項目のコントロールの表示非表示の更新
			bool isDiffuserWithBox = partsItem.IsDiffuserWithBoxEntityType();
			// IsDiffuserWithBox is read only for diffuser types. For other types the property
			// keeps its current value, but its checkbox is disabled.
			if (isDiffuserWithBox)
			{
				key = "IsDiffuserWithBox";
				IsDiffuserWithBox =
					ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue(key,
						symbolPartsItem.GetPropertyValue(key)));
			}
			checkBoxIsDiffuserWithBox.Enabled = isDiffuserWithBox;
			//吹き出しマークは消しておく。
			checkBoxIsDiffuserMark.Visible = false;
			helpIconIsDiffuserMark.Visible = false;
			panelDiffuserMarkInfo.Visible = false;
			//倍率対応 (器具配置コマンドに設定された倍率のみ使用可能)
			buttonSymbolRatio.Visible = partsItem.IsUseSymbolRatioByViewScaleEntityType() && symbolPartsItem.SinglePaperMode;
			// The aggregation key combo is editable only for dummy parts items.
			valueBoxAggregateGroupKey.ReadOnly = !partsItem.IsDummy();
			//マシン機器・ユーザー部品以外は集約を利用できない
			valueBoxAggregateGroupKey.Visible = isMachineOrUserParts;
			valueBoxAggregateGroup1.Visible = isMachineOrUserParts;
			valueBoxAggregateGroup2.Visible = isMachineOrUserParts;
			valueBoxAggregateGroup3.Visible = isMachineOrUserParts;
			// The change handlers are called directly with null event args so that dependent
			// controls match the values set above. They run in this order: aggregate, type number,
			// mark, diffuser mark, then light tab visibility.
			RadioButtonAggregate_CheckedChanged(this, null);
			//型番を可能にした段階で最初に利用可能か判定するようにしていた処理を、ここから呼び出し。
			CheckBoxTypeNumber_CheckedChanged(this, null);
			//マークの表示
			CheckBoxAddMark_CheckedChanged(this, null);
			//吹き出しマークの表示
			CheckBoxIsDiffuserMark_CheckedChanged(this, null);
			//照明カタログ情報
			UpdateTabPageLightDataVisible();
		}

		/// <summary>
		/// 電気データを編集する
		/// </summary>
		/// <param name="fEntity">配置器具</param>
		/// <param name="symbolPartsItem">器具・設備記号項目を取得</param>
		private void SetEditDataBaseEntity_Electric(FacilityEntity fEntity, PartsItem symbolPartsItem)
		{
			// The stem passed to every lookup is empty; isUseInerit and key are passed by ref to
			// GetStemLinkPropertyInfo.
			string key, stem = "";
			bool isUseInerit = false;
			//配線余長
			key = "電気_配線余長";
			// Each non-linked field reads the entity property, falling back to the symbol's
			// property of the matching English name.
			ElExtraLength = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue(key, symbolPartsItem.GetPropertyValue("ElExtraLength")));
			//電気負荷容量[W]使用区分
			key = "UseElLoadCapacityW";
			UseElLoadCapacityW = ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue(key, symbolPartsItem.GetPropertyValue(key)));
			//電気負荷容量[kW]
			key = "ELECONSUM";
			// For linked keys, when stem link IDs exist, the value comes from the first ID. The
			// category is the last '@' segment of that ID's stem info code, and it chooses the SI
			// prefix used for normalization. For example, the code "a@b@c" gives the category "c".
			var stemIds = fEntity.GetStemLinkPropertyInfo(stem, ref isUseInerit, ref key);
			if (stemIds.Count > 0)
			{
				//カテゴリーでSIPrefix値を取得するように変更
				var categories = fEntity.GetPropertyStemInfoCode(stemIds[0]).Split('@');
				string keyCategory = categories[categories.Length - 1];
				string loadCapacityKW = StemLinkProperties.GetNormalizeValue(fEntity.GetPropertyValue(stemIds[0], true), StemLinkProperties.GetSIPrefix(keyCategory));
				if (!string.IsNullOrEmpty(loadCapacityKW))
				{
					// The normalized value is divided by 1000 to fill the kW field; for example,
					// "1500" gives 1.5. Because double.Parse is used, the normalized text must
					// parse as a number in the current culture. An empty result gives 0.
					var loadCapacityW = double.Parse(loadCapacityKW);
					ElLoadCapacityKW = (loadCapacityW / 1000);
				}
				else
					ElLoadCapacityKW = 0;
			}
			else
			{
				// Without a stem link, the kW value comes from the named entity property or the
				// symbol's ElLoadCapacityKW.
				key = "電気_負荷容量[kW]";
				ElLoadCapacityKW =
					ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue(key,
						symbolPartsItem.GetPropertyValue("ElLoadCapacityKW")));
			}
			//電気負荷容量[VA]使用区分
			key = "UseElLoadCapacityKVA";
			UseElLoadCapacityKVA = ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue(key, symbolPartsItem.GetPropertyValue(key)));
			//電気負荷容量[VA]
			key = "MVA_IN";
			stemIds = fEntity.GetStemLinkPropertyInfo(stem, ref isUseInerit, ref key);
			if (stemIds.Count > 0)
			{
				//カテゴリーでSIPrefix値を取得するように変更
				var categories = fEntity.GetPropertyStemInfoCode(stemIds[0]).Split('@');
				string keyCategory = categories[categories.Length - 1];
				string loadCapacityVA = StemLinkProperties.GetNormalizeValue(fEntity.GetPropertyValue(stemIds[0], true), StemLinkProperties.GetSIPrefix(keyCategory));
				// VA, voltage and both currents are parsed from the normalized text with no unit
				// scaling.
				if (!string.IsNullOrEmpty(loadCapacityVA))
					ElLoadCapacityVA = double.Parse(loadCapacityVA);
				else
					ElLoadCapacityVA = 0;
			}
			else
			{
				key = "電気_負荷容量[VA]";
				ElLoadCapacityVA =
					ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue(key,
						symbolPartsItem.GetPropertyValue("ElLoadCapacityVA")));
			}
			//相
			key = "PHASE";
			stemIds = fEntity.GetStemLinkPropertyInfo(stem, ref isUseInerit, ref key);
			// Phase and start method take the linked value as plain text, with no normalization or
			// parsing.
			if (stemIds.Count > 0)
				ElPhase = fEntity.GetPropertyValue(stemIds[0], true);
			else
			{
				key = "電気_相";
				ElPhase = fEntity.GetPropertyValue(key, symbolPartsItem.GetPropertyValue("ElPhase"));
			}
			//電圧
			key = "VOLTAGE";
			stemIds = fEntity.GetStemLinkPropertyInfo(stem, ref isUseInerit, ref key);
			if (stemIds.Count > 0)
			{
				//カテゴリーでSIPrefix値を取得するように変更
				var categories = fEntity.GetPropertyStemInfoCode(stemIds[0]).Split('@');
				string keyCategory = categories[categories.Length - 1];
				string elVoltage = StemLinkProperties.GetNormalizeValue(fEntity.GetPropertyValue(stemIds[0], true), StemLinkProperties.GetSIPrefix(keyCategory));
				if (!string.IsNullOrEmpty(elVoltage))
					ElVoltage = double.Parse(elVoltage);
				else
					ElVoltage = 0;
			}
			else
			{
				key = "電気_電圧[V]";
				ElVoltage = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue(key, symbolPartsItem.GetPropertyValue("ElVoltage")));
			}
			//運転時の定格電流
			key = "OPE_A";
			stemIds = fEntity.GetStemLinkPropertyInfo(stem, ref isUseInerit, ref key);
			if (stemIds.Count > 0)
			{
				//カテゴリーでSIPrefix値を取得するように変更
				var categories = fEntity.GetPropertyStemInfoCode(stemIds[0]).Split('@');
				string keyCategory = categories[categories.Length - 1];
				string elOpeRatedCurrent = StemLinkProperties.GetNormalizeValue(fEntity.GetPropertyValue(stemIds[0], true), StemLinkProperties.GetSIPrefix(keyCategory));
				if (!string.IsNullOrEmpty(elOpeRatedCurrent))
					ElOpeRatedCurrent = double.Parse(elOpeRatedCurrent);
				else
					ElOpeRatedCurrent = 0;
			}
			else
			{
				key = "電気_運転時の定格電流[A]";
				ElOpeRatedCurrent =
					ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue(key,
						symbolPartsItem.GetPropertyValue("ElOpeRatedCurrent")));
			}
			//運転時の最大電流
			key = "OPE_A&MAX";
			stemIds = fEntity.GetStemLinkPropertyInfo(stem, ref isUseInerit, ref key);
			if (stemIds.Count > 0)
			{
				//カテゴリーでSIPrefix値を取得するように変更
				var categories = fEntity.GetPropertyStemInfoCode(stemIds[0]).Split('@');
				string keyCategory = categories[categories.Length - 1];
				string elOpeMaxCurrent = StemLinkProperties.GetNormalizeValue(fEntity.GetPropertyValue(stemIds[0], true), StemLinkProperties.GetSIPrefix(keyCategory));
				if (!string.IsNullOrEmpty(elOpeMaxCurrent))
					ElOpeMaxCurrent = double.Parse(elOpeMaxCurrent);
				else
					ElOpeMaxCurrent = 0;
			}
			else
			{
				key = "電気_運転時の最大電流[A]";
				ElOpeMaxCurrent =
					ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue(key,
						symbolPartsItem.GetPropertyValue("ElOpeMaxCurrent")));
			}
			//始動方式・工事区分
			key = "電気_始動方式_工事区分";
			// The construction section has no stem-link lookup; it is read only from the entity
			// property with the symbol fallback.
			ElConstructionSection = fEntity.GetPropertyValue(key, symbolPartsItem.GetPropertyValue("ElConstructionSection"));
			//始動方式
			key = "STR_TYPE";
			stemIds = fEntity.GetStemLinkPropertyInfo(stem, ref isUseInerit, ref key);
			if(stemIds.Count > 0)
				ElStartMethod = fEntity.GetPropertyValue(stemIds[0], true);
			else
			{
				key = "電気_始動方式";
				ElStartMethod = fEntity.GetPropertyValue(key, symbolPartsItem.GetPropertyValue("ElStartMethod"));
			}

			//電気移動方法
			key = "電気_移動方法";
			IsMoveWithElWire = ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue(key, symbolPartsItem.GetPropertyValue("MoveWithWire")));
			//電気自動オフセットは、設備記号にないときはtrueにしておく
			string defaultIsAutoOffsetForElectricWire = true.ToString();
			string symbolKey = "IsAutoOffsetForElectricWire";
			key = "電気_自動オフセット";
			IsElWireAutoOffset = ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue(key,
				symbolPartsItem.GetPropertyValue(symbolKey, defaultIsAutoOffsetForElectricWire)));
		}
	}
}
