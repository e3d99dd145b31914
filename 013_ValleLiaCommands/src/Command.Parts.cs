/*
 * Builds rows for the connection sizes of chained items and carries out the steps of swapping an
 * entity for a different part. A part-change operation first gathers defaults from the reference
 * part: attribute data, parametric parameters, and chained-item settings keyed by the names that
 * GetChainedItemStrings produces. ChangeParts_ReplaceEntityType then handles two cases. For
 * joint/bend swaps inside a container, it rewrites the container node and lets the container
 * rebuild itself. Otherwise ChangeParts_ReplaceEntityType_CreatePart builds a new entity that
 * inherits the old one's drawing state, the container and machine-number links are moved to it,
 * and the original is deleted. A damper/air-volume swap is then re-inserted as a spot part on a
 * route it was attached to.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia;

namespace ValleLia.Commands{

	public abstract partial class Command{

		/// <summary>
		/// The connection sizes of the chained items as parameter rows: { the parameter name
		/// "ChainedSize_&lt;no&gt;_&lt;field&gt;" that FacilityEntity.SetParameter takes, a label
		/// "&lt;no&gt;:&lt;field&gt;", the value }. The fields follow the size's kind: W and H of a
		/// rectangular duct, gas and liquid of a refrigerant pair, suction gas, discharge gas and
		/// liquid of a triple, else the one size. Rows run in chained item order.
		/// </summary>
		public static List<string[]> GetChainedItemStrings(ValleLia.Entities.FacilityItems.ChainedItems chainedItems)
		{
			// A null collection gives an empty list. Items that are null, or whose Size is null,
			// are skipped further down, so the row count can be lower than the item count.
			var result = new List<string[]>();
			if (chainedItems == null)
			{
				return result;
			}
			// The keys are copied and sorted so that rows come out in ascending item number,
			// whatever order the dictionary enumerates in.
			var numbers = new List<short>(chainedItems.Keys);
			numbers.Sort();
			foreach (short no in numbers)
			{
				ValleLia.Entities.FacilityItems.ChainedItem item = chainedItems[no];
				if (item == null || item.Size == null)
				{
					continue;
				}
				// The three sizes start at zero. AddChainedItemStrings reads only as many of them
				// as the size kind has fields, so a plain size uses size1 alone and a rectangular
				// duct uses size1 and size2.
				double size1 = 0, size2 = 0, size3 = 0;
				item.Size.Get(ref size1, ref size2, ref size3);
				AddChainedItemStrings(result, no, ToChainedSizeKind(item.Size.Type), new double[] { size1, size2, size3 });
			}
			return result;
		}

		/// <summary>The connection sizes of a part's chained items, as the overload above gives them for an entity.</summary>
		public static List<string[]> GetChainedItemStrings(PartsItem partsItem)
		{
			var result = new List<string[]>();
			// A null part, or a part with no chained items, gives an empty list, just as the
			// entity overload does for a null collection.
			PartsChainedItems chainedItems = partsItem != null ? partsItem.ChainedItems : null;
			if (chainedItems == null)
			{
				return result;
			}
			// There is no sort here. Rows follow the collection's own enumeration order, using
			// each item's No as the number.
			foreach (PartsChainedItem item in chainedItems)
			{
				// A null SizeList becomes an empty array, so every field of the item's kind is
				// written with a size of 0 instead of throwing.
				double[] sizes = item.SizeList != null ? item.SizeList.ToArray() : new double[0];
				string kind;
				// These kind strings must match the ones ToChainedSizeKind returns and the cases
				// in AddChainedItemStrings, because both overloads share that field table. Any
				// other size type falls through to the single "Size" field.
				switch (item.SizeType)
				{
					case PartsChainedItem.SizeTypes.RectDuct:
						kind = "RectDuct";
						break;
					case PartsChainedItem.SizeTypes.RefrigerantPipe:
						kind = "RefrigerantPipe";
						break;
					case PartsChainedItem.SizeTypes.RefrigerantPipe3:
						kind = "RefrigerantPipe3";
						break;
					default:
						kind = "";
						break;
				}
				AddChainedItemStrings(result, item.No, kind, sizes);
			}
			return result;
		}

		/// <summary>
		/// Converts the entity-side size type to the shared kind string. Any type not listed
		/// becomes "", which AddChainedItemStrings treats as a single size.
		/// </summary>
		private static string ToChainedSizeKind(ValleLia.Entities.FacilityItems.SizeType type)
		{
			switch (type)
			{
				case ValleLia.Entities.FacilityItems.SizeType.RectDuct:
					return "RectDuct";
				case ValleLia.Entities.FacilityItems.SizeType.RefrigerantPipe:
					return "RefrigerantPipe";
				case ValleLia.Entities.FacilityItems.SizeType.RefrigerantPipe3:
					return "RefrigerantPipe3";
				default:
					return "";
			}
		}

		/// <summary>
		/// Appends one row per field of the kind: parameter name, label, and value text. For
		/// example, no 3 with kind "RectDuct" and sizes {400, 200, 0} gives "ChainedSize_3_DuctW"
		/// with label "3:W" and "ChainedSize_3_DuctH" with label "3:H". The unused third size is
		/// ignored.
		/// </summary>
		private static void AddChainedItemStrings(List<string[]> result, int no, string kind, double[] sizes)
		{
			string[] fields;
			string[] labels;
			switch (kind)
			{
				case "RectDuct":
					fields = new string[] { "DuctW", "DuctH" };
					labels = new string[] { "W", "H" };
					break;
				case "RefrigerantPipe":
					fields = new string[] { "Ref2Gas", "Ref2Liq" };
					labels = new string[] { "ガス", "液" };
					break;
				case "RefrigerantPipe3":
					fields = new string[] { "Ref3GasIn", "Ref3GasOut", "Ref3Liq" };
					labels = new string[] { "吸入ガス", "吹出ガス", "液" };
					break;
				default:
					fields = new string[] { "Size" };
					labels = new string[] { "サイズ" };
					break;
			}
			// The field count of the kind, not the length of sizes, sets how many rows are added.
			// Missing sizes become 0 and extra sizes are dropped.
			for (int i = 0; i < fields.Length; i++)
			{
				double size = i < sizes.Length ? sizes[i] : 0;
				result.Add(new string[] { "ChainedSize_" + no + "_" + fields[i], no + ":" + labels[i], ValleLia.Math.StringConvert.ToString(size) });
			}
		}
		/// <summary>
		/// Builds the attribute set that the changed part receives. Outside design-symbol mode it
		/// layers these in order: stem code, the reference part's ReadWrite properties, name and
		/// model number, aggregate groups, electric defaults, luminaire data, and then
		/// design-symbol properties. The electric and symbol steps skip keys already present, so
		/// earlier steps win over them. In design-symbol mode the symbol's property set is returned
		/// as is, or an empty set when symbolPartsItem is null.
		/// </summary>
		private PartsDatas ChangeParts_SetDefaultPartsAttribute_PartsProperties(bool isDesignSymbolMode, ChangePartsArg changePartsArg, PartsItem refPartsItem, PartsItem symbolPartsItem, FacilityEntity fEntity, FacilityEntity dummyEntity){
            PartsDatas pd = new PartsDatas();

            if(isDesignSymbolMode == false){

                // パーツにもシンボルにも設定する属性を pdに格納する。

                // 資材情報
                string iKey = Application.StemTable.GetLastCategoryNameWithCode(dummyEntity.GetStemCodeNoDivide());
                pd.SetData("PartsStemCode", iKey, "", PartsDataTypes.ReadWrite);

                // 数値型プロパティを単位付きで登録する
                foreach(string key in refPartsItem.GetPropertyKeys()){

                    // プロパティ名称がセットされている物を対象とする
                    if(string.IsNullOrEmpty(key))
                        continue;

                    // Only properties typed ReadWrite are copied. Properties of any other type on
                    // the reference part are not carried over.
                    if(refPartsItem.GetPropertyType(key) != PartsDataTypes.ReadWrite){
                        continue;
                    }

                    string val = refPartsItem.GetPropertyValue(key);
                    string unt = refPartsItem.GetPropertyUnit(key);
                    pd.SetData(key, val, unt, PartsDataTypes.ReadWrite);
                }

                //マークの名称
                string initialValue = "";
                string key2 = "名称";
                // The third SetData argument is the unit slot, as in the property loop above, so
                // these entries are stored with an empty unit.
                pd.SetData(key2, dummyEntity.GetAggregateMachineName(true), initialValue, PartsDataTypes.ReadWrite);
                string initialValue2 = "";
                string key3 = "型番";
                pd.SetData(key3, dummyEntity.GetAggregateModelNumber(true), initialValue2, PartsDataTypes.ReadWrite);

                //集計区分キー
                string initialValue3 = "";
                string key4 = "AggregateGroupKey";
                pd.SetData(key4, dummyEntity.AggregateGroupKey, initialValue3, PartsDataTypes.ReadWrite);
                string initialValue4 = "";
                string key5 = "AggregateGroup1";
                pd.SetData(key5, dummyEntity.AggregateGroup1, initialValue4, PartsDataTypes.ReadWrite);
                string initialValue5 = "";
                string key6 = "AggregateGroup2";
                pd.SetData(key6, dummyEntity.AggregateGroup2, initialValue5, PartsDataTypes.ReadWrite);
                string initialValue6 = "";
                string key7 = "AggregateGroup3";
                pd.SetData(key7, dummyEntity.AggregateGroup3, initialValue6, PartsDataTypes.ReadWrite);

                // Electric defaults fill only keys that are still missing, so a reference-part
                // property with the same name keeps its value.
                Tuple<string, string>[] electricPropertyKeyValues = ChangeParts_GetElectricPropertyKeyAndDefaultValues(refPartsItem);
                foreach(Tuple<string,string> keyvalue in electricPropertyKeyValues){
                    if(pd.Contains(keyvalue.Item1) == false){
                        string initialValue7 = "";
                        pd.SetData(keyvalue.Item1, keyvalue.Item2, initialValue7, PartsDataTypes.ReadWrite);
                    }
                }

                // Luminaire attributes are collected in a separate set and merged in one step.
                // AttachmentAngle is added even when there is no light distribution data.
                if(dummyEntity.AggregateGroupKey == "Luminaire"){
					PartsDatas pdall = new PartsDatas();
					LightDistributionData data = dummyEntity.GetLightDistributionData();
					// Without light distribution data, no Lp_ keys are set and only
					// AttachmentAngle is merged.
					if(data != null){

						string key8 = "Lp_Key";
						string initialValue8 = "";
						pdall.SetData(key8, data.UniqueKey, initialValue8, PartsDataTypes.ReadWrite);
						string key9 = "Lp_H_Name";
						string initialValue9 = "";
						pdall.SetData(key9, data.H_Name, initialValue9, PartsDataTypes.ReadWrite);
						string key10 = "Lp_Name1";
						string initialValue10 = "";
						pdall.SetData(key10, data.Name1, initialValue10, PartsDataTypes.ReadWrite);
						string key11 = "Lp_Flux1";
						string initialValue11 = "";
						pdall.SetData(key11, data.All_Lmp_Flux1.ToString(), initialValue11, PartsDataTypes.ReadWrite);
						string key12 = "Lp_N1";
						string initialValue12 = "";
						pdall.SetData(key12, data.All_Lmp_N1.ToString(), initialValue12, PartsDataTypes.ReadWrite);
						string key13 = "Lp_Maint";
						string initialValue13 = "";
						pdall.SetData(key13, data.All_Maint.ToString(), initialValue13, PartsDataTypes.ReadWrite);
						string key14 = "Lp_Lamp_Color";
						string initialValue14 = "";
						pdall.SetData(key14, data.Lamp_Color.ToString(), initialValue14, PartsDataTypes.ReadWrite);
						string key15 = "Lp_Wat";
						string initialValue15 = "";
						pdall.SetData(key15, data.All_Wat.ToString(), initialValue15, PartsDataTypes.ReadWrite);
						string key16 = "Lp_Sunpo_D";
						string initialValue16 = "";
						pdall.SetData(key16, data.SizeX.ToString(), initialValue16, PartsDataTypes.ReadWrite);
						string key17 = "Lp_Sunpo_W";
						string initialValue17 = "";
						pdall.SetData(key17, data.SizeY.ToString(), initialValue17, PartsDataTypes.ReadWrite);
						string key18 = "Lp_Sunpo_H";
						string initialValue18 = "";
						pdall.SetData(key18, data.SizeZ.ToString(), initialValue18, PartsDataTypes.ReadWrite);
						string initialValue19 = "";
                        string key19 = "Lp_Maker";
						// Lp_Maker and Lp_ProtectData come from the entity's current property
						// values, defaulting to "", not from the light distribution data.
						pdall.SetData(key19, dummyEntity.GetPropertyValue("Lp_Maker", initialValue19), initialValue19, PartsDataTypes.ReadWrite);
                        string initialValue20 = "";
                        string key20 = "Lp_ProtectData";
                        pdall.SetData(key20, dummyEntity.GetPropertyValue("Lp_ProtectData", initialValue20), initialValue20, PartsDataTypes.ReadWrite);
						// Lp_UtilFactor is written only when the distribution data supplies a
						// utilization factor. Otherwise the key stays absent.
						UtilizationFactor uf = data.GetUtilizationFactor();
						if(uf != null){
							string initialValue21 = "";
							string key21 = "Lp_UtilFactor";
							pdall.SetData(key21, uf.ToString(), initialValue21, PartsDataTypes.ReadWrite);
						}

                    }
                    string initialValue22 = "";
                    string key22 = "AttachmentAngle";
                    pdall.SetData(key22, dummyEntity.GetPropertyValue("AttachmentAngle", initialValue22), initialValue22, PartsDataTypes.ReadWrite);
                    pd.SetDatas(pdall);
                }

                // ReplaceDesignSymbolToSymbol の場合は、パーツマスターにデザインシンボルが設定されている場合は変更処理が実施されないため、
                // symbolPartsItem == null の可能性はある
                if((changePartsArg.IsClearDesignSymbol == false) && (symbolPartsItem != null)){
                    PartsDatas pdsym = symbolPartsItem.GetDesignSymbolPartsProperties(refPartsItem);
                    // これらで取得した属性値を pdに格納する

                    foreach(string key in pdsym.Keys){

                        // 上記の処理で設定済みの属性は対象外とする
                        if (pd.Contains(key))
                            continue;

                        // 元エンティティに属性があればその値を、無ければデザインシンボルの値を pdに格納する
                        if (fEntity.ContainsProperty(key)){
                            // For symbol keys that the original entity already has, the original's
                            // value, unit and type are kept, so values the user set survive the
                            // change. Note that this reads fEntity, not dummyEntity.
                            pd.SetData(key, fEntity.GetPropertyValue(key), fEntity.GetPropertyUnit(key), fEntity.GetPropertyType(key));
                        }
                        else{
                            pd.SetData(key, pdsym.GetValue(key), pdsym.GetUnit(key), pdsym.GetType(key));
                        }
                    }
                }
            }
            else if(symbolPartsItem != null){
                // デザインシンボルモードではデザインシンボルの属性をそのまま使用する
                pd = symbolPartsItem.GetDesignSymbolPartsProperties(refPartsItem);
            }

            // GC.KeepAlive keeps this command object reachable until this point. The same call
            // appears before each return in the methods below.
            GC.KeepAlive(this);

            return pd;
        }

        /// <summary>
        /// Collects the parametric values to apply to the new part. For each ReadWrite entry in the
        /// folder's ParametricDatas, the entry's value is the parameter name, and that name is
        /// looked up in the part's ParametricValues. For example, an entry with value "W" sets
        /// parameter "W" to the part's value for "W". No ParametricValues or no parent folder gives
        /// an empty provider.
        /// </summary>
        private SettingsProvider ChangeParts_SetDefaultPartsAttribute_ParametricParameters(PartsItem refPartsItem){
            SettingsProvider spParameters = new SettingsProvider();
            if(refPartsItem.ParametricValues == null){
                GC.KeepAlive(this);

                // 空の設定情報を返す
                return spParameters;
            }

            PartsFolder refPartsFolder = (PartsFolder)refPartsItem.ParentFolder;
            if(refPartsFolder != null && refPartsFolder.ParametricDatas != null){

                // 数値型のパラメトリックデータについて、パーツのパラメトリック値を設定する
                foreach(string key in refPartsFolder.ParametricDatas.Keys){
                    PartsDataTypes dType = refPartsFolder.ParametricDatas.GetType(key);
                    string val1 = refPartsFolder.ParametricDatas.GetValue(key);

                    if(dType == PartsDataTypes.ReadWrite){

                        // val1 is used as a name here, not as a value: it is both the lookup key
                        // and the key written to spParameters.
                        string val2 = refPartsItem.ParametricValues.GetValue(val1);
                        spParameters.SetValue(val1, val2);
                    }
                }

                GC.KeepAlive(this);

                return spParameters;
            }

            GC.KeepAlive(this);
            return spParameters;
        }

        /// <summary>
        /// Keeps only the parameter name and value of each chained-item row and drops the label.
        /// The resulting keys are the "ChainedSize_&lt;no&gt;_&lt;field&gt;" names that
        /// ChangeParts_ReplaceEntityType_CreatePart passes to SetParameter.
        /// </summary>
        private SettingsProvider ChangeParts_SetDefaultPartsAttribute_ChainedItems(PartsItem refPartsItem){
            SettingsProvider spChainedItemsData = new SettingsProvider();
            foreach(string[] itemStrings in GetChainedItemStrings(refPartsItem)){
                spChainedItemsData.set_String(itemStrings[0], itemStrings[2]);
            }
            return spChainedItemsData;
        }

        private void ChangeParts_ResetEmergencyLightingPropertyValue(FacilityEntity fEntity){
            // 非常照明の属性値を消去する
            fEntity.ResetPropertyValue("Lp_EmergencyLighting.Illuminance");

            // The count is read before it is reset, because it is needed afterward to know how
            // many indexed keys to clear.
            string countStr = fEntity.GetPropertyValue("Lp_EmergencyLighting.Count", "");
            fEntity.ResetPropertyValue("Lp_EmergencyLighting.Count");
            int cnt = 0;
            // An empty, non-numeric or negative count leaves only the fixed keys cleared. The
            // indexed keys have no valvavan, so a count of 2 clears "Lp_EmergencyLighting0" and
            // "Lp_EmergencyLighting1".
            if(!(string.IsNullOrEmpty(countStr)) && int.TryParse(countStr, out cnt)){
                for(int i = 0; i < cnt; i++){
                    fEntity.ResetPropertyValue("Lp_EmergencyLighting" + i.ToString());
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces fEntityOrg according to the chosen part and returns the entity that now stands
        /// in its place. The joint/bend container path may return the original, the entity now
        /// under the node ID, or null. The general path returns the new entity, or the original
        /// when creation fails. A damper/air-volume swap may go on to replace the result again with
        /// a spot part added on a route.
        /// </summary>
        private FacilityEntity ChangeParts_ReplaceEntityType(bool isDesignSymbolMode, FacilityEntity fEntityOrg, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg, ChangePartsBackupInfo backupInfo, PartsDatas propertiesEdit, SettingsProvider chainedItemsEdit, SettingsProvider parametersEdit, bool needChangeEntityType, bool addExtendChainedItem, Dictionary<uint, List<uint>> mnlLinkList){

            FacilityEntity fEntity = fEntityOrg;

            // ------------------------------------------------------------------------------------------
            // （１）コンテナに属する継手と曲管を相互に変更する場合
            // ------------------------------------------------------------------------------------------
            fEntityOrg.RemoveLink();
            // A ContainerID of 0 leaves this empty branch taken, so the entity skips the container
            // path and goes to the general replacement.
            if(fEntityOrg.ContainerID == 0){
            }else if(generatePartsArg.PartsItem.ParentFolder.ClassName == "Joint" && fEntityOrg.IsPipeBend() || FacilityEntity.IsPipeBend(generatePartsArg.PartsItem.ParentFolder.EntityTypeName) && ((DbEntity)fEntityOrg).ClassName == "Joint"){
                Container iContainerOld = (Container)FindEntity(fEntityOrg.ContainerID);
                if(iContainerOld == null){
                    GC.KeepAlive(this);
                    return fEntity;
                }
                ContainerNode iRouteNode = iContainerOld.Nodes.Find(fEntityOrg.ID);
                if(iRouteNode == null){
                    GC.KeepAlive(this);
                    return fEntity;
                }
                // The node's work shape type, full part path, chained items, and duct parameters
                // are all set before ReplaceContainer runs with the ReplaceParts flag.
                iRouteNode.SetWorkShapeType(generatePartsArg.PartsItem.GetPropertyValue("形状タイプ"));
                iRouteNode.SetWorkFullPath(generatePartsArg.PartsItem.PartsID.FullID);
                Point basePoint = fEntityOrg.BasePoint;
                iRouteNode.SetWorkChainedItems(basePoint, fEntityOrg.ChainedItems);
                iRouteNode.WorkDuctParameter = parametersEdit;

                DbEntities sourceEntities = new DbEntities();
                sourceEntities.Add(fEntityOrg);
                iContainerOld.ReplaceContainer(sourceEntities, ContainerNode.WorkFlag.ReplaceParts, false);
                // If the container rebuild marked the original as deleted, the entity now found
                // under the node's ID is returned, or null when none is found. If the original was
                // not deleted, null is returned.
                if(fEntityOrg.IsStatusDelete) {
                    FacilityEntity fEntityOrgD = FindEntity(iRouteNode.ID) as FacilityEntity;
                    if (fEntityOrgD != null){
                        GC.KeepAlive(this);
                        return fEntityOrgD;
                    }
                    GC.KeepAlive(this);
                    return null;
                } else
                    return null;
            }

            // ------------------------------------------------------------------------------------------
            // （２）他のクラスの場合
            // ------------------------------------------------------------------------------------------

            // ダンパーとエアーボリュームを相互に変更する場合は、接続している経路の ID を控えておく
            List<uint> damperAirVolumeRouteIDs = null;
            // As above, && binds first: damper to air-volume folder, or air volume to damper
            // folder. Route IDs are gathered now, while the original's container node still
            // exists.
            if(typeof(Damper).IsInstanceOfType(fEntityOrg) && generatePartsArg.PartsItem.ParentFolder.IsAirVolume ||
                typeof(AirVolume).IsInstanceOfType(fEntityOrg) && generatePartsArg.PartsItem.ParentFolder.IsDamper) {

                damperAirVolumeRouteIDs = new List<uint>();
                ContainerNode iNode = fEntityOrg.GetContainerNode();
                if (iNode != null)
                    for (int i = 0; i < iNode.NodeCount; i++)
                        if (iNode.GetRouteNode(i) != null)
                            damperAirVolumeRouteIDs.Add(iNode.GetRouteNode(i).ID);
            }

            // ------------------------------------------------------------------------------------------
            // （３）新たに変換された機材情報をエンティティに登録する
            // ------------------------------------------------------------------------------------------
            FacilityEntity newEntity = ChangeParts_ReplaceEntityType_CreatePart(isDesignSymbolMode, fEntityOrg, generatePartsArg.PartsItem, backupInfo, parametersEdit, chainedItemsEdit, propertiesEdit, generatePartsArg.PartsCode, generatePartsArg.PartsSubCode, changePartsArg.EditCheckDataKeys);

            // エンティティの生成に成功した場合は置き換える
            if(newEntity != null) {

                // Reconnection and machine-number relinking run while the original still exists,
                // since both take the old and new entity together. Delete comes only after
                // ChangeParts_CopyToNewEntity.
                ChangeParts_ContainerReconnection(newEntity, fEntityOrg, backupInfo, addExtendChainedItem, changePartsArg);
                // Entries in mnlLinkList that refer to the original ID are redirected to the new
                // entity's ID.
                ChangeParts_ReplaceIDFromMachineNumberLinked(mnlLinkList, fEntityOrg.ID, newEntity.ID);

                ChangeParts_CopyToNewEntity(newEntity, fEntityOrg, backupInfo, needChangeEntityType, addExtendChainedItem, changePartsArg, generatePartsArg);

                // 置き換え元のエンティティを削除する
                fEntityOrg.Delete();      

                // 付け替え後のエンティティを返却する
                fEntity = newEntity;
            }

            // For a damper/air-volume swap, the first route that accepts the entity as a spot part
            // wins. The added part receives the copied state, the entity placed just before is
            // deleted, and the loop stops. If creation failed earlier, fEntity is still the
            // original here.
            if(damperAirVolumeRouteIDs != null) {
                // エアーボリュームからダンパーに切り替えた場合は、ダクトの経路を作成した場合と同様の操作を行う必要がある
                foreach(uint rID in damperAirVolumeRouteIDs) {
                    FacilityEntity routeEntity = FindEntity(rID) as FacilityEntity;
                    // Route IDs whose entity no longer exists, is not a route, or has no container
                    // are passed over.
                    if(routeEntity == null || routeEntity.IsRoute() == false)
                        continue;

                    Container iContainer = routeEntity.GetContainer();
                    if(iContainer == null)
                        continue;

                    bool fBreak = true;
                    Point iSpotPnt = new Point();
                    ContainerNode itemNodeRef = null;
                    Point refBasePoint = fEntity.BasePoint;
                    // The spot part is added against the database's current viewport and at the
                    // base point of the entity currently held in fEntity.
                    Viewport iViewport = this.database.CurrentViewport;
                    FacilityEntity addSpotParts = iContainer.AddSpotParts(routeEntity.ID, fEntity, iViewport, refBasePoint, false, false, ref itemNodeRef, ref iSpotPnt, ref fBreak);
                    if(addSpotParts != null) {
                        ChangeParts_CopyToNewEntity(addSpotParts, fEntity, backupInfo, needChangeEntityType, addExtendChainedItem, changePartsArg, generatePartsArg);

                        // 置き換え元のエンティティを削除する
                        fEntity.Delete();

                        // 付け替え後のエンティティを返却する
                        fEntity = addSpotParts;
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
            return fEntity;
        }
        /// <summary>
        /// Creates the entity for the target part's folder class and DLL, reusing the original's
        /// GUID, and returns null if that fails. It copies across the drawing, layer and viewport
        /// state, symbol subscripts, and rotate angle. UserPart and Machine entities also receive
        /// the property cache, part codes and chained-item parameters. Other types receive the name
        /// in design-symbol mode and electric attributes when an electrical box is involved.
        /// </summary>
        private FacilityEntity ChangeParts_ReplaceEntityType_CreatePart(bool isDesignSymbolMode, FacilityEntity fEntity, PartsItem partsItem, ChangePartsBackupInfo backupInfo, SettingsProvider parameters, SettingsProvider chainedItems, PartsDatas properties, string code, string subCode, StringCollection argEditCheckDataKeys){
            PartsFolder partsFolder = partsItem.ParentFolder;
            string refFolderClassName = partsFolder.ClassName;
            string refFolderDllName = partsFolder.DllName;

            // 生成されるエンティティのクラス名を使ってエンティティを生成する
            FacilityEntity newEntity = CreateEntity(refFolderDllName, refFolderClassName, fEntity.GUID) as FacilityEntity;
     
            // エンティティの生成に失敗した場合は null を返却する
            if(newEntity == null){
                // A failed creation returns null before any state is copied.
                // ChangeParts_ReplaceEntityType then keeps the original entity.
                GC.KeepAlive(this);
                return newEntity;
            }

            newEntity.EntityTypeName = partsItem.ParentFolder.EntityTypeName;

            // UserPart targets take the sheet revision ID along with the part ID. All other
            // classes get only the part ID.
            if(partsItem.ParentFolder.ClassName == "UserPart")
                newEntity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
            else
                newEntity.PartsID = partsItem.PartsID;

            // 変更前のインスタンスの基準フロア名を変更後のインスタンスに受け継ぐ
            newEntity.BaseFloorName = fEntity.BaseFloorName;

            // 変更前のインスタンスの配置位置指示内容を変更後のインスタンスに受け継ぐ
            PartsAlignmentInfo partsAlignmentInfo = fEntity.PartsAlignmentInfo;
            newEntity.PartsAlignmentInfo = partsAlignmentInfo;

            // 変更前のインスタンスの共通属性プロパティを変更後のインスタンスに受け継ぐ
            newEntity.LayerID = fEntity.LayerID;        // 変更前に設定されていたレイヤー番号を受け継ぐ

            newEntity.Paint = fEntity.Paint;
            newEntity.PenColor = fEntity.PenColor;      // 変更前に設定されていたペンカラーを受け継ぐ
            newEntity.PenWidth = fEntity.PenWidth;      // 変更前に設定されていたペン幅を受け継ぐ
            newEntity.PenPattern = fEntity.PenPattern;  // 変更前に設定されていたペンパターンを受け継ぐ

            newEntity.HatchStyle = fEntity.HatchStyle;  // 変更前に設定されていたハッチングスタイルを受け継ぐ
            newEntity.HatchPitch = fEntity.HatchPitch;  // 変更前に設定されていたハッチングピッチを受け継ぐ
            newEntity.HatchWidth = fEntity.HatchWidth;  // 変更前に設定されていたハッチング幅を受け継ぐ

            newEntity.SinglePenWidth = fEntity.SinglePenWidth;      // 変更前に設定されていた単独ペン幅を受け継ぐ
            newEntity.SinglePenPattern = fEntity.SinglePenPattern;      // 変更前に設定されていた単独ペンパターンを受け継ぐ

            newEntity.Single = fEntity.Single;          // 変更前に設定されていた Single 属性を受け継ぐ
            newEntity.NonAggregate = fEntity.NonAggregate;      // 変更前に設定されていた NonAggregate 属性を受け継ぐ

            // 表示ビューポートと非表示ビューポートを受け継ぐ
            foreach(uint viewportID in fEntity.ViewportIDs)
                newEntity.SetSingle(viewportID);
            // Every viewport the original was shown or hidden in is added to the new entity, as
            // the loop above does for shown viewports.
            foreach(uint hideViewportID in fEntity.HideViewportIDs)
                newEntity.HideViewportIDAdd(hideViewportID);

            // Spot-part parameters are applied only when a parameter provider is given. An empty
            // provider is still passed through.
            if(parameters != null){
                newEntity.SetSpotPartsParameters(parameters, true);
            }

            // This is an exact type comparison, so subclasses of UserPart or Machine take the else
            // branch.
            if((newEntity.GetType() == typeof(ValleLia.Entities.Facility.UserPart)) || (newEntity.GetType() == typeof(ValleLia.Entities.Facility.Machine))){

                // 変更前のエンティティの属性を保存しパーツ変換先から参照するようにする
                newEntity.SetPropertiesCache(properties);

                // PartsCode 属性を指定のパーツで変更してしまう
                if((argEditCheckDataKeys.Contains("PartsCode")) && (code == null)){
                    // The backup code is restored only when PartsCode is in the edit-check keys
                    // and no code was given. Otherwise code is assigned as is, which can be null.
                    // For example, the key listed with code null gives the backup, while code "A"
                    // gives "A". PartsSubCode below follows the same rule.
                    newEntity.PartsCode = backupInfo.PartsCode;
                }else{
                    newEntity.PartsCode = code;
                }

                // PartsSubCode 属性を指定のパーツで変更してしまう
                if((argEditCheckDataKeys.Contains("PartsSubCode")) && (subCode == null)){
                    newEntity.PartsSubCode = backupInfo.PartsSubCode;
                }else{
                    newEntity.PartsSubCode = subCode;
                }

                // チェインドアイテムを設定する
                if(chainedItems != null){
                    foreach(string key in chainedItems.Keys){
                        // Each chained-item key, in the "ChainedSize_<no>_<field>" form, is passed
                        // to SetParameter with its value text.
                        newEntity.SetParameter(key, chainedItems[key]);
                    }
                }
            }
            else{
                // デザインシンボルモードでは名称を引き継ぐ
                if(properties != null && isDesignSymbolMode){
                    // In design-symbol mode the properties come from the symbol's own set, so the
                    // name carried over is whatever that set holds under this key.
                    string name = properties.GetValue("名称");
                    newEntity.SetPropertyValue("名称", name);
                }

                // Electric attributes are adjusted when either the new entity or the target folder
                // is an electrical box.
                if(newEntity.IsElBox() || partsItem.ParentFolder.IsElBox)
                    ChangeParts_ChangeElectricAttributeForElBox(newEntity, partsItem, properties);
            }

            // Subscripts are cleared and then re-added in the original's order, so index i refers
            // to the same subscript on both entities when the per-viewport values are copied
            // below.
            newEntity.ClearSymbolSubScript();
            newEntity.SymbolSubscriptStandardScale = fEntity.SymbolSubscriptStandardScale;    // スケールの移し替え
            for(int i = 0; i < fEntity.SymbolSubScriptCount; i++)
                newEntity.AddSymbolSubScript(fEntity.get_SymbolSubScriptPrimitive(i));

            Viewports viewports = this.database.Viewports;
            foreach(Viewport viewport in viewports.Values){
                // For every viewport in the database and every subscript index, the offset,
                // normal, vector, size, and magnification are copied from the original to the new
                // entity.
                for(int i = 0; i < fEntity.SymbolSubScriptCount; i++){
                    Point offset = fEntity.get_SymbolSubScriptOffset(i, viewport.ID);
                    newEntity.set_SymbolSubScriptOffset(i, viewport.ID, offset);
                    Point normal = fEntity.get_SymbolSubScriptNormal(i, viewport.ID);
                    newEntity.set_SymbolSubScriptNormal(i, viewport.ID, normal);
                    Point vector = fEntity.get_SymbolSubScriptVector(i, viewport.ID);
                    newEntity.set_SymbolSubScriptVector(i, viewport.ID, vector);
                    // 添え字記号のサイズを引き継ぐ
                    newEntity.set_SymbolSubScriptSize(i, viewport.ID, fEntity.get_SymbolSubScriptSize(i, viewport.ID));
                    // 添え字記号の拡大率を引き継ぐ
                    newEntity.set_SymbolSubScriptMagnification(i, viewport.ID, fEntity.get_SymbolSubScriptMagnification(i, viewport.ID));
                }
            }
            // The design-symbol rotate angle is copied only when both the old and the new entity
            // implement the interface. Otherwise the new entity keeps its own.
            if(newEntity is IDesignSymbolRotateAngle && fEntity is IDesignSymbolRotateAngle)
                ((IDesignSymbolRotateAngle)newEntity).DesignSymbolRotateAngle = ((IDesignSymbolRotateAngle)fEntity).DesignSymbolRotateAngle;

            // 生成したエンティティを返却する
            GC.KeepAlive(this);
            return newEntity;
        }
    }
}
