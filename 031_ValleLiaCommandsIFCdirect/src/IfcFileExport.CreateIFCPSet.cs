/*
 * Turns an entity's 37-field exchange record (format) into standard-style property sets.
 * PsetBEBridge_Common splits the header field into data type, sequence, company code, date and
 * time. It writes the common set with placement and axis fields taken from type-dependent
 * positions, then calls the type-specific builder for pipe, duct, electric, HVAC appliance,
 * equipment or architecture. Each builder reads fixed positions of format, turns "key=value"
 * fields into shape properties and returns its own sets. AddPsetCEQ then relates these to the
 * element one by one.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using Application = ValleLia.Application;

namespace ValleLia.Commands.IFCdirect
{
    public partial class IfcFileExport
    {
        private void AddPsetCEQ(Entity entity, IfcEntity ifcEntity, string[] format)
        {
            // Nothing is written unless the record has exactly 37 fields; every index used below
            // assumes that length.
            if (format != null)
            {
                if (format.Length == 37)
                {
                    //種別により生成するプロパティセットを処理を分岐する
                    var props = PsetBEBridge_Common(entity, format);
                    if (props != null)
                    {
                        // Each returned set gets its own relation to the element.
                        foreach (var set in props)
                        {
                            IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                            AddRelDefinesByProperties(set, ifcRelated);
                        }
                    }
                }
            }
        }

        private IfcEntities PsetBEBridge_Common(Entity entity, string[] format)
        {
            IfcEntities psets = new IfcEntities();

            string name;
            string description;
            string value;
            string SetName;

            IfcEntities ifcHasPropertiesCommon = new IfcEntities();

            {
                // The file version, the standard version and the application version text lead the
                // common set for every record.
                value = CEQFile.FileVersion.ToString();
                description = "BE-Bridgeのバージョン";
                name = "version";
                IfcEntity ifcPropertyVersion = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifcPropertyVersion);
            }
            {
                value = ExportSettings.PsetVersion.ToString();
                description = "設備IFCデータ利用標準のバージョン";
                name = "pset_version";
                IfcEntity ifcPropertyPsetVersion = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifcPropertyPsetVersion);
            }
            {
                value = Application.Info.VersionText;
                description = "ベンダーバージョン";
                name = "vender_version";
                IfcEntity ifcPropertyVenderVersion = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifcPropertyVenderVersion);
            }

            value = format[0];
            // The header field must be exactly 20 characters; otherwise the method returns null
            // and no set is written. It splits as 1 + 5 + 2 + 8 + 4: data type at 0, sequence at
            // 1–5, company code at 6–7, date at 8–15 and time at 16–19.
            if (!string.IsNullOrEmpty(value) && value.Length == 20)
            {
                string dataType = value.Substring(0, 1);
                string sequence = value.Substring(1, 5);
                string companyCode = value.Substring(6, 2);
                string createDate = value.Substring(8, 8);
                string createTime = value.Substring(16);

                description = "データ種別";
                name = "data_class";
                IfcEntity ifcData_class = CreateIFCPropertySingleValue(name, description, dataType, true);
                ifcHasPropertiesCommon.Add(ifcData_class);

                description = "シーケンスNo.";
                name = "sequence_number";
                IfcEntity ifcSequence_number = CreateIFCPropertySingleValue(name, description, sequence, true);
                ifcHasPropertiesCommon.Add(ifcSequence_number);

                description = "会社コード";
                name = "vender_code";
                IfcEntity ifcVender_code = CreateIFCPropertySingleValue(name, description, companyCode, true);
                ifcHasPropertiesCommon.Add(ifcVender_code);

                description = "データ作成日（西暦4桁+月2桁+日2桁）";
                name = "output_date";
                IfcEntity ifcOutput_date = CreateIFCPropertySingleValue(name, description, createDate, true);
                ifcHasPropertiesCommon.Add(ifcOutput_date);

                description = "データ作成開始時間（時2桁+分2桁）";
                name = "output_time";
                IfcEntity ifcOutput_time = CreateIFCPropertySingleValue(name, description, createTime, true);
                ifcHasPropertiesCommon.Add(ifcOutput_time);

                // Positions 1–3 give the layer number, the system name and the route sign for
                // every data type.
                value = format[1];
                description = "出力時レイヤーＮｏ．";
                name = "output_layer";
                IfcEntity ifcOutput_layer = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifcOutput_layer);

                value = format[2];
                description = "機器名";
                name = "system_name";
                IfcEntity ifcSystem_name = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifcSystem_name);

                value = format[3];
                description = "機器番号";
                name = "route_sign";
                IfcEntity ifcRoute_sign = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifcRoute_sign);

                // Some records are treated as etc elements: a "0" at position 5, or "00" at
                // position 6 for pipes. These skip the positional base point, connection points
                // and axes, and PsetBEBridge_EtcElement adds values computed from the bounding box
                // instead.
                bool isEtcElement = false;
                if (dataType == "D" || dataType == "E")      //"ダクト" "電気"
                {
                    // Duct and electric records: base point at 26, four connection points at
                    // 27–30, and main and sub axes at 31 and 32.
                    isEtcElement = format[5] == "0";
                    if (!isEtcElement)
                    {
                        value = format[26];
                        description = "配置基準点";
                        name = "setting_basis_point";
                        IfcEntity ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[27];
                        description = "接続点と接続情報";
                        name = "connecting_point_1";
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[28];
                        description = "接続点と接続情報";
                        name = "connecting_point_2";
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[29];
                        description = "接続点と接続情報";
                        name = "connecting_point_3";
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[30];
                        description = "接続点と接続情報";
                        name = "connecting_point_4";
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[31];
                        description = "主軸";
                        name = PsetBEBridge_MainVectorKey;
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[32];
                        description = "副軸";
                        name = PsetBEBridge_SubVectorKey;
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);
                    }
                }
                else if (dataType == "H")      //"空調"
                {
                    // HVAC records carry only one connection point: base point at 26, connection
                    // at 27, axes at 30 and 31. Positions 28 and 29 are not read here.
                    isEtcElement = format[5] == "0";
                    if (!isEtcElement)
                    {
                        value = format[26];
                        description = "配置基準点";
                        name = "setting_basis_point";
                        IfcEntity ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[27];
                        description = "接続点と接続情報";
                        name = "connecting_point_1";
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[30];
                        description = "主軸";
                        name = PsetBEBridge_MainVectorKey;
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[31];
                        description = "副軸";
                        name = PsetBEBridge_SubVectorKey;
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);
                    }
                }
                else if (dataType == "P")      //"配管"
                {
                    // Pipe records test position 6 for "00". Their axes sit at 25–26, ahead of the
                    // base point at 27.
                    isEtcElement = format[6] == "00";
                    if (!isEtcElement)
                    {
                        IfcEntity ifcPipeMultiConnect = null;
                        // From standard version 2.1, a branch pipe that passes
                        // PsetBEBridge_IsPipeMultiConnect gets its own connection set. That set is
                        // added to psets first, and common connection points 2–4 then become "0".
                        if (ExportSettings.PsetVersion >= 2.1)
                        {
                            ifcPipeMultiConnect = PsetBEBridge_PipeMultiConnect(format);
                            if (ifcPipeMultiConnect != null)
                            {
                                psets.Add(ifcPipeMultiConnect);
                            }
                        }

                        value = format[27];
                        description = "配置基準点";
                        name = "setting_basis_point";
                        IfcEntity ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[28];
                        description = "接続点と接続情報";
                        name = "connecting_point_1";
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        if (ifcPipeMultiConnect != null)
                        {
                            value = "0";
                            description = "接続点と接続情報";
                            name = "connecting_point_2";
                            ifc = CreateIFCPropertySingleValue(name, description, value, true);
                            ifcHasPropertiesCommon.Add(ifc);

                            value = "0";
                            description = "接続点と接続情報";
                            name = "connecting_point_3";
                            ifc = CreateIFCPropertySingleValue(name, description, value, true);
                            ifcHasPropertiesCommon.Add(ifc);

                            value = "0";
                            description = "接続点と接続情報";
                            name = "connecting_point_4";
                            ifc = CreateIFCPropertySingleValue(name, description, value, true);
                            ifcHasPropertiesCommon.Add(ifc);
                        }
                        else
                        {
                            value = format[29];
                            description = "接続点と接続情報";
                            name = "connecting_point_2";
                            ifc = CreateIFCPropertySingleValue(name, description, value, true);
                            ifcHasPropertiesCommon.Add(ifc);

                            value = format[30];
                            description = "接続点と接続情報";
                            name = "connecting_point_3";
                            ifc = CreateIFCPropertySingleValue(name, description, value, true);
                            ifcHasPropertiesCommon.Add(ifc);

                            value = format[31];
                            description = "接続点と接続情報";
                            name = "connecting_point_4";
                            ifc = CreateIFCPropertySingleValue(name, description, value, true);
                            ifcHasPropertiesCommon.Add(ifc);
                        }

                        // Pipe axes are written after the connection points but read from the
                        // positions before the base point.
                        value = format[25];
                        description = "主軸";
                        name = PsetBEBridge_MainVectorKey;
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);

                        value = format[26];
                        description = "副軸";
                        name = PsetBEBridge_SubVectorKey;
                        ifc = CreateIFCPropertySingleValue(name, description, value, true);
                        ifcHasPropertiesCommon.Add(ifc);
                    }
                }
                else if (dataType == "K")      //"機器"
                {
                    // Equipment records are never treated as etc elements. Their fields sit at
                    // 6–12, with the four connection points split into duct, pipe, electric and
                    // other.
                    value = format[6];
                    description = "配置基準点";
                    name = "setting_basis_point";
                    IfcEntity ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[7];
                    description = "ダクト接続点と接続情報";
                    name = "connecting_point_1";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[8];
                    description = "配管接続点と接続情報";
                    name = "connecting_point_2";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[9];
                    description = "電気接続点と接続情報";
                    name = "connecting_point_3";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[10];
                    description = "その他接続点と接続情報";
                    name = "connecting_point_4";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[11];
                    description = "主軸";
                    name = PsetBEBridge_MainVectorKey;
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[12];
                    description = "副軸";
                    name = PsetBEBridge_SubVectorKey;
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);
                }
                else if (dataType == "A")      //"建築"
                {
                    // Architecture records: base point at 24, connections at 25–28, axes at 29–30.
                    value = format[24];
                    description = "配置基準点";
                    name = "setting_basis_point";
                    IfcEntity ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[25];
                    description = "接続点と接続情報";
                    name = "connecting_point_1";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[26];
                    description = "接続点と接続情報";
                    name = "connecting_point_2";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[27];
                    description = "接続点と接続情報";
                    name = "connecting_point_3";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[28];
                    description = "接続点と接続情報";
                    name = "connecting_point_4";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[29];
                    description = "主軸";
                    name = PsetBEBridge_MainVectorKey;
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[30];
                    description = "副軸";
                    name = PsetBEBridge_SubVectorKey;
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);
                }
                if (isEtcElement)
                {
                    // Runs before the common set is built, because it appends to
                    // ifcHasPropertiesCommon. It relies on the entity being a FacilityEntity.
                    IfcEntities ifcHedders = PsetBEBridge_EtcElement(entity as FacilityEntity, ifcHasPropertiesCommon);
                    if (ifcHedders != null)
                    {
                        psets.AddRange(ifcHedders);
                    }
                }

                IfcEntity ifcHasPropertiesHedder = null;
                SetName = "Common";
                // The common set is built only after every branch has added its items.
                ifcHasPropertiesHedder = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                ifcHasPropertiesHedder.AddHasProperties(ifcHasPropertiesCommon);
                psets.Add(ifcHasPropertiesHedder);

                // Type-specific sets for P, D, E, H and K records need a FacilityEntity;
                // architecture records accept any entity.
                var fEntity = entity as FacilityEntity;
                if (dataType == "P")
                {
                    if (fEntity != null)
                    {
                        IfcEntities ifcHedders = PsetBEBridge_PipeCommon(fEntity, format);
                        if (ifcHedders != null)
                        {
                            psets.AddRange(ifcHedders);
                        }
                    }
                }
                else if (dataType == "D")
                {
                    if (fEntity != null)
                    {
                        IfcEntities ifcHedders = PsetBEBridge_DuctCommon(fEntity, format);
                        if (ifcHedders != null)
                        {
                            psets.AddRange(ifcHedders);
                        }
                    }
                }
                else if (dataType == "E")
                {
                    if (fEntity != null)
                    {
                        IfcEntities ifcHedders = PsetBEBridge_ElectricCommon(fEntity, format);
                        if (ifcHedders != null)
                        {
                            psets.AddRange(ifcHedders);
                        }
                    }
                }
                else if (dataType == "H")
                {
                    if (fEntity != null)
                    {
                        IfcEntities ifcHedders = PsetBEBridge_HvacApplianceCommon(fEntity, format);
                        if (ifcHedders != null)
                        {
                            psets.AddRange(ifcHedders);
                        }
                    }
                }
                else if (dataType == "K")
                {
                    if (fEntity != null)
                    {
                        // Equipment records always get EquipmentData, and EquipmentCommon only
                        // from file version 7.0.
                        if (CEQFile.FileVersion >= 7.0)
                        {
                            IfcEntities ifcHedders = PsetBEBridge_EquipmentCommon(fEntity, format);
                            if (ifcHedders != null)
                            {
                                psets.AddRange(ifcHedders);
                            }
                        }
                        {
                            IfcEntities ifcHedders = PsetBEBridge_EquipmentData(fEntity, format);
                            if (ifcHedders != null)
                            {
                                psets.AddRange(ifcHedders);
                            }
                        }
                    }
                }
                else if (dataType == "A")
                {
                    IfcEntities ifcHedders = PsetBEBridge_ArchitectureCommon(entity, format);
                    if (ifcHedders != null)
                    {
                        psets.AddRange(ifcHedders);
                    }
                }

                // Estimate data is written from file version 7.0. The instance's code tables are
                // passed in, so new codes persist for later elements.
                if (CEQFile.FileVersion >= 7.0)
                {
                    //積算データ
                    IfcEntities estimateData = Pset_BEBridge_EstimateData(entity, format, ref constructionPlaceCodes, ref constructionItemCodes);
                    if (estimateData != null)
                    {
                        psets.AddRange(estimateData);
                    }
                }

                GC.KeepAlive(this);
                return psets;
            }

            GC.KeepAlive(this);
            return null;
        }

        private IfcEntities Pset_BEBridge_EstimateData(Entity entity, string[] format, ref Dictionary<string, int> constructionPlaceCodes, ref Dictionary<string, int> constructionItemCodes)
        {
            var zoneSetting = entity.Database.ZoneSetting;
            string constructionPlaceValue = null;  //工事場所名称
            string constructionPlaceCode = null;
            // Place codes come from the 施工区分 zone category when the database defines it. The zone
            // lookup follows the export's external-zone setting and uses "," as the third
            // argument.
            if (zoneSetting.Contains("施工区分"))
            {
                constructionPlaceValue = entity.GetDependOnZoneWithOutsideZone("施工区分", this.ExportSettings.EnableExternal, ",");
                if (constructionPlaceValue != null)
                {
                    // A known place name reuses its code, formatted to at least two digits; 5
                    // becomes "05".
                    if (constructionPlaceCodes.ContainsKey(constructionPlaceValue))
                    {
                        constructionPlaceCode = constructionPlaceCodes[constructionPlaceValue].ToString("00");
                    }
                    else
                    {
                        // A new name gets one more than the larger of 99 and the highest code in
                        // the table, so new codes start at 100. With codes {1, 5} the next is 100,
                        // then 101. Up to 200 the name and code are added to the shared table.
                        // Past 200 the place is written as その他 with code "00", and the table is
                        // left unchanged.
                        int maxCount = 99;
                        foreach (var item in constructionPlaceCodes.Values)
                        {
                            maxCount = item <= maxCount ? maxCount : item;
                        }
                        maxCount = maxCount + 1;
                        if (maxCount <= 200)
                        {
                            constructionPlaceCode = maxCount.ToString("00");
                            constructionPlaceCodes.Add(constructionPlaceValue, maxCount);
                        }
                        else
                        {
                            constructionPlaceValue = "その他";
                            constructionPlaceCode = "00";
                        }
                    }
                }
            }
            string constructionItemValue = null;  //工事項目名称
            string constructionItemCode = null;

            // Item codes come from the 工事項目 zone category. Known names reuse their code, and a new
            // name takes the highest code plus one; after 1, 2 and 3 the next is "04". There is no
            // upper limit here.
            if (zoneSetting.Contains("工事項目"))
            {
                constructionItemValue = entity.GetDependOnZoneWithOutsideZone("工事項目", this.ExportSettings.EnableExternal, ",");
                if (constructionItemValue != null)
                {
                    if (constructionItemCodes.ContainsKey(constructionItemValue))
                    {
                        int code = constructionItemCodes[constructionItemValue];
                        constructionItemCode = code.ToString("00");
                    }
                    else
                    {
                        int maxCount = 0;
                        foreach (var item in constructionItemCodes.Values)
                        {
                            maxCount = item <= maxCount ? maxCount : item;
                        }
                        maxCount = maxCount + 1;
                        int maxCountX = maxCount;
                        constructionItemCode = maxCountX.ToString("00");
                        constructionItemCodes.Add(constructionItemValue, maxCount);
                    }
                }
            }
            
            string heatReservationDivisionValue = null;  //保温区分
            // Insulation and painting flags are read only when the header does not start with A.
            // The custom property value 有 becomes "1", any other non-empty value becomes "0", and
            // an empty value leaves the item out.
            if (!format[0].StartsWith("A"))
            {
                heatReservationDivisionValue = entity.get_CustomProperty("UnCategorizedKey", "保温区分");
                if (!string.IsNullOrEmpty(heatReservationDivisionValue))
                {
                    if (heatReservationDivisionValue == "有")
                        heatReservationDivisionValue = "1";
                    else
                        heatReservationDivisionValue = "0";
                }
            }

            string paintingDivisionValue = null;  //塗装区分
            if (!format[0].StartsWith("A"))
            {
                paintingDivisionValue = entity.get_CustomProperty("UnCategorizedKey", "塗装区分");
                if (!string.IsNullOrEmpty(paintingDivisionValue))
                {
                    if (paintingDivisionValue == "有")
                        paintingDivisionValue = "1";
                    else
                        paintingDivisionValue = "0";
                }
            }

            IfcEntities psets = new IfcEntities();
            IfcEntities ifcHasPropertiesCommon = new IfcEntities();
            string descriptionX;
            string nameX;
            string valueX;
            IfcEntity ifcX;

            // Place and item entries are written as code-and-name pairs, only when a zone value
            // was found.
            if (constructionPlaceValue != null)
            {
                descriptionX = "施工場所コード";
                nameX = "construction_place_code";
                valueX = constructionPlaceCode;
                ifcX = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                ifcHasPropertiesCommon.Add(ifcX);

                descriptionX = "施工場所名称";
                nameX = "construction_place_name";
                valueX = constructionPlaceValue;
                ifcX = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                ifcHasPropertiesCommon.Add(ifcX);
            }

            if (constructionItemValue != null)
            {
                descriptionX = "工事項目コード";
                nameX = "construction_item_code";
                valueX = constructionItemCode;
                ifcX = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                ifcHasPropertiesCommon.Add(ifcX);

                descriptionX = "工事項目名称";
                nameX = "construction_item_name";
                valueX = constructionItemValue;
                ifcX = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                ifcHasPropertiesCommon.Add(ifcX);
            }

            if (!string.IsNullOrEmpty(heatReservationDivisionValue))
            {
                descriptionX = "保温区分(無/有)";
                nameX = "thermal_insulation_division";
                valueX = heatReservationDivisionValue;
                ifcX = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                ifcHasPropertiesCommon.Add(ifcX);
            }

            if (!string.IsNullOrEmpty(paintingDivisionValue))
            {
                descriptionX = "塗装区分(無/有)";
                nameX = "painting_division";
                valueX = paintingDivisionValue;
                ifcX = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                ifcHasPropertiesCommon.Add(ifcX);
            }

            IfcEntity ifcHasPropertiesHedder = null;
            string SetName = "EstimateData";
            // The EstimateData set is created even when it ends up with no items.
            ifcHasPropertiesHedder = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
            ifcHasPropertiesHedder.AddHasProperties(ifcHasPropertiesCommon);
            psets.Add(ifcHasPropertiesHedder);

            GC.KeepAlive(this);
            return psets;
        }

        #region Pset_BEBridge_DuctCommon

        private IfcEntities PsetBEBridge_DuctCommon(FacilityEntity fEntity, string[] format)
        {
            string name;
            string description;
            IfcEntity ifcProperty;
            IfcEntity ifcPropertySet;
            string value = null;
            string SetName;
            IfcEntities psets = new IfcEntities();
            IfcEntities ifcHasPropertiesCommon = new IfcEntities();
            IfcEntities ifcHasPropertiesKey;
            // The large pattern number at position 4 selects the shape set below; the small one at
            // 5 is used to detect flexible ducts.
            int dataType2 = StringConvert.ToInt32(format[4]);

            value = format[4];
            description = "パターンＮｏ．（大分類）";
            name = "large_pattern_number";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            int dataType3 = StringConvert.ToInt32(format[5]);
            value = format[5];
            description = "パターンＮｏ．（小分類）";
            name = "small_pattern_number";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            //------------ B7～
            if (CEQFile.FileVersion >= 7.0)
            {
                // From file version 7.0, material, wind velocity and duct kind come from position
                // 23 through PsetBEBridge_DuctCommon_materials.
                PsetBEBridge_DuctCommon_materials(ifcHasPropertiesCommon, format);
            }
            // Parts number 24, use 33, air volume 34, connecting method 35 and plate thickness 36
            // fill the rest of the duct common set.
            value = format[24];
            description = "ダクト部材番号";
            name = "parts_number";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            value = format[33];
            description = "用途";
            name = "use";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            //用途名称はBE-Bridge固有項目のため、BE-建築の設備IFCデータ利用標準よりバージョンがDefault2.0から対応としている。
            if (ExportSettings.PsetVersion >= 2.0)
            {
                string purposeName = fEntity.GetPurposeName();
                description = "用途名称";
                name = "use_name";
                ifcProperty = CreateIFCPropertySingleValue(name, description, purposeName, true);
                ifcHasPropertiesCommon.Add(ifcProperty);
            }

            value = format[34];
            description = "風量";
            name = "air_volume";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            value = format[35];
            description = "接続工法";
            name = "connecting_method";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            value = format[36];
            description = "板厚";
            name = "plate_thickness";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            // The duct common set is always returned, whatever the pattern.
            SetName = "DuctCommon";
            ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
            ifcPropertySet.AddHasProperties(ifcHasPropertiesCommon);
            psets.Add(ifcPropertySet);

            SetName = "";
            // Large pattern numbers 1–8 name rectangular duct sets and 11–18 circular ones. Any
            // other number leaves SetName empty.
            switch (dataType2)
            {
                case 1:
                    SetName = "RectangularDuctElbow";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 2:
                    SetName = "RectangularDuctSCurve";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 3:
                    SetName = "RectangularDuctStraight";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 4:
                    SetName = "RectangularDuctThreeWayJunction";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 5:
                    SetName = "RectangularDuctTwoWayJunction";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 6:
                    SetName = "RectangularDuctDamper";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 7:
                    SetName = "RectangularDuctOther";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 8:
                    SetName = "RectangularToCircularDuct";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 11:
                    SetName = "CircularDuctElbow";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 12:
                    SetName = "CircularDuctSCurve";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 13:
                    SetName = "CircularDuctStraight";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 14:
                    SetName = "CircularDuctCross";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 15:
                    SetName = "CircularDuctTee";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 16:
                    SetName = "CircularDuctDamper";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 17:
                    SetName = "CircularDuctFlexible";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 18:
                    SetName = "CircularDuctOther";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
            }
            // An unknown large pattern returns only the already-built duct common set.
            if (string.IsNullOrEmpty(SetName))
            {
                GC.KeepAlive(this);
                return psets;
            }

            Dictionary<string, string> keys = new Dictionary<string, string>();
            // Positions 6–23 hold "key=value" shape fields. Keys are lowercased, and later
            // duplicates overwrite earlier ones. Empty fields, and fields that do not split into
            // exactly two parts on '=', are ignored. For example, "W=300" gives key w with value
            // 300.
            for (int index = 6; index <= 23; index++)
            {
                value = format[index];
                if (!string.IsNullOrEmpty(value))
                {
                    char[] splitChar = new char[] { '=' };
                    string[] values = value.Split(splitChar);
                    if (values.Length == 2)
                    {
                        value = values[1];
                        keys[values[0].ToLower()] = value;
                    }
                }
            }

            // Flexible round ducts (large 17, small 1) with a cpn count read fields cp1 to cpN and
            // split them on commas into x,y,z triplets. For example, cp1 = "1,2,3,4,5,6" gives
            // "1,2,3" and "4,5,6", and one or two leftover values are dropped.
            if (dataType2 == 17 && dataType3 == 1 && keys.ContainsKey("cpn"))
            {
                List<string> items = new List<string>();
                int count = StringConvert.ToInt32(keys["cpn"]);
                // cpn and each consumed cp field are removed from keys, so they are not repeated
                // in the shape set.
                keys.Remove("cpn");

                IfcEntity ifc;
                for (int i = 1; i <= count; i++)
                {
                    value = null;
                    if (keys.TryGetValue("cp" + i, out value))
                    {
                        char[] splitChar = new char[] { ',' };
                        string[] values = value.Split(splitChar);
                        for (int j = 2; j < values.Length; j += 3)
                        {
                            items.Add(values[j - 2] + "," + values[j - 1] + "," + values[j]);
                        }
                        keys.Remove("cp" + i);
                    }
                }

                List<string> rs = new List<string>();
                // Bend radii come from the export item recorded for this entity and are written
                // only from standard version 2.0.
                CEQExportItem ceqEntityInfo = CEQFile.EntityInfoDict[fEntity.ExternalID].Items[fEntity.ID];
                if (ceqEntityInfo != null)
                {
                    for (int i = 0; i < ceqEntityInfo.BendRadiusList.Count; i++)
                    {
                        double r = ceqEntityInfo.BendRadiusList[i];
                        value = r.ToString();
                        rs.Add(value);
                    }
                }

                // The flexible set is added only when at least one point was found.
                if (items.Count > 0)
                {
                    IfcEntities ifcHasPropertiesY = new IfcEntities();
                    if (items.Count > 0)
                    {
                        description = "曲がり点の座標";
                        name = "cp";
                        ifcHasPropertiesY.Add(CreateIFCPropertyListValue(name, description, items.ToArray()));
                    }
                    if (ExportSettings.PsetVersion >= 2.0 && rs.Count > 0)
                    {
                        description = "曲り半径";
                        name = "r";
                        ifcHasPropertiesY.Add(CreateIFCPropertyListValue(name, description, rs.ToArray()));
                    }
                    string flexibleSetName = "FlexibleSegment";
                    ifc = CreateIFCPropertySet(PsetBEBridge_Hedder + flexibleSetName, null);
                    ifc.AddHasProperties(ifcHasPropertiesY);
                    psets.Add(ifc);
                }
            }

            // Every remaining key becomes a single-value property of the shape set.
            ifcHasPropertiesKey = new IfcEntities();
            foreach (string key in keys.Keys)
            {
                value = keys[key];
                description = "ダクト形状寸法データ";
                IfcEntity ifcKey = CreateIFCPropertySingleValue(key, description, value, true);
                ifcHasPropertiesKey.Add(ifcKey);
            }
            ifcPropertySet = CreateIFCPropertySet(SetName, null);
            ifcPropertySet.AddHasProperties(ifcHasPropertiesKey);
            psets.Add(ifcPropertySet);

            GC.KeepAlive(this);
            return psets;
        }

        /// <summary>
        /// ダクト
        /// </summary>
        /// <param name="ifcHasProperties"></param>
        /// <param name="format"></param>
        private void PsetBEBridge_DuctCommon_materials(IfcEntities ifcHasProperties, string[] format)
        {
            // Defaults are MATERIAL 1, WINDVELOCITY 1 and FGK 0. Position 23 is a comma list of
            // "KEY=VALUE" pairs. Trimmed keys that match a default (case-sensitive) replace its
            // value, and other keys are ignored. For example, "MATERIAL=2, FGK=1" gives material
            // 2, wind velocity 1 and fgk 1.
            Dictionary<string, string> keys = new Dictionary<string, string>();
            keys.Add("MATERIAL", "1");      //材質           
            keys.Add("WINDVELOCITY", "1");  //風速
            keys.Add("FGK", "0");      //ダクト種類

            string[] subValues = null;
            string value;
            char[] splitChar;
            string[] values;

            subValues = format[23].Split(',');
            for (int i = 0; i < subValues.Length; i++)
            {
                value = subValues[i];
                splitChar = new char[] { '=' };
                values = value.Split(splitChar);
                // One piece without exactly one '=' ends the method before anything is written, so
                // even the defaults are left out. An empty field splits into one empty piece and
                // does the same.
                if (values.Length != 2)
                {
                    GC.KeepAlive(this);
                    return;
                }

                string key = values[0].Trim();
                if (keys.ContainsKey(key))
                {
                    keys[key] = values[1].Trim();
                }
            }

            foreach (string key in keys.Keys)
            {
                if (key == "MATERIAL")
                {
                    string valueX = keys[key];
                    string descriptionX = "材質";
                    string nameX = "material";
                    IfcEntity ifcX = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                    ifcHasProperties.Add(ifcX);
                }
                else if (key == "WINDVELOCITY")
                {
                    string valueX = keys[key];
                    string descriptionX = "風速";
                    string nameX = "wind_velocity";
                    IfcEntity ifcX = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                    ifcHasProperties.Add(ifcX);
                }
                else if (key == "FGK")
                {
                    string valueX = keys[key];
                    string descriptionX = "ダクト種類";
                    string nameX = "fgk";
                    IfcEntity ifcX = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                    ifcHasProperties.Add(ifcX);
                }
            }
            GC.KeepAlive(this);
        }

        #endregion Pset_BEBridge_DuctCommon

        #region Pset_BEBridge_PipeCommon

        private IfcEntities PsetBEBridge_PipeCommon(FacilityEntity fEntity, string[] format)
        {
            IfcEntities psets = new IfcEntities();

            string value;
            string description;
            string name;
            IfcEntity ifc;
            IfcEntities ifcHasPropertiesCommon = new IfcEntities();

            // Material codes at 4–6 (large, middle, small) and the maker at 8 open the pipe common
            // set.
            value = format[4];
            description = "部材コード（大分類）";
            name = "large_material_code";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[5];
            description = "部材コード（中分類）";
            name = "middle_material_code";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[6];
            description = "部材コード（小分類）";
            name = "small_material_code";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[8];
            description = "メーカー";
            name = "maker";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            //------------ B7～
            if (CEQFile.FileVersion >= 7.0)
            {
                // From file version 7.0, the parts number at 24 is added.
                value = format[24];
                description = "配管部材番号";
                name = "parts_number";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
            }

            // Nominal sizes 1–4 have several sources. Catch basins (Cell, file version 7.0 or
            // later) write "0". D21 with small 11 or 12, and any D61, write empty strings.
            // Otherwise sizes 1–2 come from 9–10.
            if ((CEQFile.FileVersion >= 7.0) && (fEntity.GetType() == typeof(Cell)))
            {
                value = "0";
                description = "配管寸法データ";
                name = "nominal_outer_size_1";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
                value = "0";
                description = "配管寸法データ";
                name = "nominal_outer_size_2";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
                value = "0";
                description = "配管寸法データ";
                name = "nominal_outer_size_3";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
                value = "0";
                description = "配管寸法データ";
                name = "nominal_outer_size_4";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
            }
            else if ((format[4] == "D21" && (format[5] == "11" || format[5] == "12")) || format[4] == "D61")
            {
                value = "";
                description = "配管寸法データ";
                name = "nominal_outer_size_1";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
                value = "";
                description = "配管寸法データ";
                name = "nominal_outer_size_2";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
                value = "";
                description = "配管寸法データ";
                name = "nominal_outer_size_3";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
                value = "";
                description = "配管寸法データ";
                name = "nominal_outer_size_4";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
            }
            else
            {
                value = format[9];
                description = "配管寸法データ";
                name = "nominal_outer_size_1";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);

                value = format[10];
                description = "配管寸法データ";
                name = "nominal_outer_size_2";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);

                // Sizes 3–4 are "0" for C04 valves, for sprinkler heads from 7.0, and for D21+09
                // drain hoppers when the file's own standard version is 2.1 or later. Every other
                // pipe reads them from 11–12.
                if ((fEntity.GetType() == typeof(Valve)) && (format[4] == "C04"))
                {
                    value = "0";
                    description = "配管寸法データ";
                    name = "nominal_outer_size_3";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = "0";
                    description = "配管寸法データ";
                    name = "nominal_outer_size_4";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);
                }
                else if (CEQFile.FileVersion >= 7.0 && fEntity.EntityType == "Facility.Valve.Sprinkler")
                {
                    value = "0";
                    description = "配管寸法データ";
                    name = "nominal_outer_size_3";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = "0";
                    description = "配管寸法データ";
                    name = "nominal_outer_size_4";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);
                }
                else if (CEQFile.IFCPsetVersion >= 2.1 && format[4] + format[5] == "D2109")
                {
                    value = "0";
                    description = "配管寸法データ";
                    name = "nominal_outer_size_3";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = "0";
                    description = "配管寸法データ";
                    name = "nominal_outer_size_4";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);
                }
                else
                {
                    value = format[11];
                    description = "配管寸法データ";
                    name = "nominal_outer_size_3";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);

                    value = format[12];
                    description = "配管寸法データ";
                    name = "nominal_outer_size_4";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCommon.Add(ifc);
                }
            }

            // Connecting method 32, mass 33, use 34 and flow 35 follow. The use name is added from
            // standard version 2.0.
            value = format[32];
            description = "接続工法";
            name = "connecting_method";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[33];
            description = "質量";
            name = "mass";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[34];
            description = "用途";
            name = "use";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            //用途名称はBE-Bridge固有項目のため、BE-建築の設備IFCデータ利用標準よりバージョンがDefault2.0から対応としている。
            if (ExportSettings.PsetVersion >= 2.0)
            {
                string purposeName = fEntity.GetPurposeName();
                description = "用途";
                name = "use_name";
                ifc = CreateIFCPropertySingleValue(name, description, purposeName, true);
                ifcHasPropertiesCommon.Add(ifc);
            }

            value = format[35];
            description = "流量";
            name = "water_volume";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            IfcEntity ifcHasPropertiesHedder = null;
            string SetName = "PipeCommon";
            ifcHasPropertiesHedder = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
            ifcHasPropertiesHedder.AddHasProperties(ifcHasPropertiesCommon);
            psets.Add(ifcHasPropertiesHedder);

            // The flexible-segment and opening sets are added only when their builders return one.
            var ifcFlexibleSegment = PsetBEBridge_FlexibleSegment(fEntity, format);
            if (ifcFlexibleSegment != null)
            {
                psets.Add(ifcFlexibleSegment);
            }

            var ifcPipeOpening = PsetBEBridge_PipeOpening(fEntity, format);
            if (ifcPipeOpening != null)
            {
                psets.Add(ifcPipeOpening);
            }

            if (fEntity.GetType() == typeof(Chamber) || fEntity.GetType() == typeof(Joint))
            {
                // Chamber and Joint entities whose codes at 4, 5 and 6, joined, match one of three
                // listed keys get a refrigerant-junction set. x and y come from 9–10, and the
                // height from the chamber depth or the joint's bounding-box depth.
                string key = format[6];
                key = format[4] + format[5] + key;

                if (key == "B061513" || key == "B061613" || key == "B050122")
                {
                    IfcEntities ifcHasPropertiesChamber = new IfcEntities();

                    value = format[9];
                    description = "横サイズ";
                    name = "x";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesChamber.Add(ifc);

                    value = format[10];
                    description = "縦サイズ";
                    name = "y";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesChamber.Add(ifc);

                    if (fEntity.GetType() == typeof(Chamber))
                    {
                        Chamber chm = fEntity as Chamber;
                        description = "高さ";
                        name = "h";
                        ifcHasPropertiesChamber.Add(CreateIFCPropertySingleValue(name, description, chm.DepthSize));
                    }
                    else
                    {
                        Joint joi = fEntity as Joint;
                        Box box = joi.GetBoundingBox();
                        description = "高さ";
                        name = "h";
                        ifcHasPropertiesChamber.Add(CreateIFCPropertySingleValue(name, description, box.Depth));
                    }

                    List<string> items = new List<string>();
                    // Each of fields 11–20 is split on commas. At least 7 values are needed, and
                    // only the first 8 are kept: nine values a to i give "a,b,c,d,e,f,g,h", while
                    // six values are dropped.
                    for (int i = 0; i < 10; i++)
                    {
                        char[] splitChar = new char[] { ',' };
                        string[] values = format[11 + i].Split(splitChar);
                        int num = System.Math.Min(8, values.Length);
                        if (num >= 7)
                        {
                            string itemX = "";
                            for (int j = 0; j < num; j++)
                            {
                                if (j != 0)
                                {
                                    itemX += ",";
                                }
                                itemX += values[j];
                            }
                            items.Add(itemX);
                        }
                    }
                    if (items.Count > 0)
                    {
                        description = "接続点情報";
                        name = "cp";
                        ifcHasPropertiesChamber.Add(CreateIFCPropertyListValue(name, description, items.ToArray()));
                    }

                    SetName = "PipeRefrigerantJunction";
                    IfcEntity ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                    ifcPropertySet.AddHasProperties(ifcHasPropertiesChamber);
                    psets.Add(ifcPropertySet);
                }
            }
            else if (CEQFile.FileVersion >= 7.0 && fEntity.GetType() == typeof(Cell))
            {
                IfcEntities ifcHasPropertiesCell = new IfcEntities();
                // Small pattern "01" is a rectangular basin with x, y and h at 9–11. Any other
                // value is circular, with d1, h1, d2 and h2 at 9–12. Cover fields follow at 13–16.
                if (format[5] == "01")
                {
                    SetName = "PipeRectangularCatchBasin";
                    SetName = PsetBEBridge_Hedder + SetName;

                    value = format[9];
                    description = "桝の横サイズ";
                    name = "x";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCell.Add(ifc);

                    value = format[10];
                    description = "桝の縦サイズ";
                    name = "y";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCell.Add(ifc);

                    value = format[11];
                    description = "桝の高さ";
                    name = "h";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCell.Add(ifc);
                }
                else
                {
                    SetName = "PipeCircularCatchBasin";
                    SetName = PsetBEBridge_Hedder + SetName;

                    value = format[9];
                    description = "桝の直径1";
                    name = "d1";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCell.Add(ifc);

                    value = format[10];
                    description = "桝の高さ1";
                    name = "h1";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCell.Add(ifc);

                    value = format[11];
                    description = "桝の直径2";
                    name = "d2";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCell.Add(ifc);

                    value = format[12];
                    description = "桝の高さ2";
                    name = "h2";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesCell.Add(ifc);
                }

                value = format[13];
                description = "蓋名";
                name = "cover_name";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCell.Add(ifc);

                value = format[14];
                description = "蓋の種類";
                name = "cover_type";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCell.Add(ifc);

                value = format[15];
                description = "蓋の横サイズ";
                name = "cover_x";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCell.Add(ifc);

                value = format[16];
                description = "蓋の縦サイズ";
                name = "cover_y";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCell.Add(ifc);

                value = format[15];
                description = "蓋の直径";
                name = "cover_r";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCell.Add(ifc);

                List<string> points = new List<string>();
                // Connection points are read from 17 up to 24 and stop at the first field equal to
                // "0". If 17 and 18 are set and 19 is "0", two points are written.
                for (int i = 17; i < 25 && format[i] != "0"; i++)
                {
                    points.Add(format[i]);
                }
                if (points.Count > 0)
                {
                    description = "接続点情報";
                    name = "connecting_point";
                    ifcHasPropertiesCell.Add(CreateIFCPropertyListValue(name, description, points.ToArray()));
                }

                IfcEntity ifcPropertySet = CreateIFCPropertySet(SetName, null);
                ifcPropertySet.AddHasProperties(ifcHasPropertiesCell);
                psets.Add(ifcPropertySet);
            }
            else if (CEQFile.FileVersion >= 7.0 && fEntity.EntityType == "Facility.Valve.Sprinkler")
            {
                // Sprinkler heads: pattern, sensitivity type and effective radius at 11–13.
                SetName = "PipeSprinklerHead";
                SetName = PsetBEBridge_Hedder + SetName;
                IfcEntities ifcHasPropertiesSprinkler = new IfcEntities();

                value = format[11];
                description = "形状分類";
                name = "pattern";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesSprinkler.Add(ifc);

                value = format[12];
                description = "感度種別";
                name = "sensitivity_type";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesSprinkler.Add(ifc);

                value = format[13];
                description = "有効散水半径";
                name = "r";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesSprinkler.Add(ifc);

                IfcEntity ifcPropertySet = CreateIFCPropertySet(SetName, null);
                ifcPropertySet.AddHasProperties(ifcHasPropertiesSprinkler);
                psets.Add(ifcPropertySet);
            }
            else if ((format[4] == "D21" && (format[5] == "11" || format[5] == "12")) || (format[4] == "D61" && format[5] == "01"))
            {
                // Valve boxes (D21 with small 11 or 12, or D61 with small 01) get x, y and h from
                // 9–11.
                IfcEntities ifcHasPropertiesValveBox = new IfcEntities();

                value = format[9];
                description = "横サイズ";
                name = "x";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesValveBox.Add(ifc);

                value = format[10];
                description = "縦サイズ";
                name = "y";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesValveBox.Add(ifc);

                value = format[11];
                description = "高さ";
                name = "h";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesValveBox.Add(ifc);

                SetName = "PipeValveBox";
                IfcEntity ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                ifcPropertySet.AddHasProperties(ifcHasPropertiesValveBox);
                psets.Add(ifcPropertySet);
            }

            // Independently of the branches above, C04 valves add a handle-position flag from 11.
            if (fEntity.GetType() == typeof(Valve) && format[4] == "C04")
            {
                IfcEntities ifcHasPropertiesValve = new IfcEntities();
                value = format[11];
                description = "バタフライ弁のハンドル位置のフラグ";
                name = "fgh";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesValve.Add(ifc);

                SetName = "PipeValve";
                IfcEntity ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                ifcPropertySet.AddHasProperties(ifcHasPropertiesValve);
                psets.Add(ifcPropertySet);
            }

            // Drain hoppers need the file's standard version 2.1 or later and code D21+09: type
            // from 11, diameter from 23.
            if (CEQFile.IFCPsetVersion >= 2.1)
            {
                if (format[4] + format[5] == "D2109")
                {
                    IfcEntities ifcHasPropertiesHopper = new IfcEntities();
                    value = format[11];
                    description = "";
                    name = "type";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesHopper.Add(ifc);

                    value = format[23];
                    description = "";
                    name = "d";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesHopper.Add(ifc);

                    SetName = "PipeDrainHopper";
                    IfcEntity ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                    ifcPropertySet.AddHasProperties(ifcHasPropertiesHopper);
                    psets.Add(ifcPropertySet);
                }
            }
            GC.KeepAlive(this);
            return psets;
        }

        private IfcEntity PsetBEBridge_FlexibleSegment(FacilityEntity fEntity, string[] format)
        {
            string value;
            char[] splitChar;
            string[] values;
            string description;
            IfcEntities ifcHasPropertiesFlexible;
            IfcEntity ifcPropertySet = null;
            List<string> items;
            List<string> rs;

            string SetName;

            // Only plain Pipe entities flagged as flexible are handled. format[11] holds the
            // point-field count, and fields 12–21 are read for at most 10 of them. Each field is
            // split into x,y,z triplets, as in the duct version.
            if (fEntity.GetType() == typeof(Pipe) && (fEntity as Pipe).IsCEQFlexiblePipe())
            {
                items = new List<string>();
                int count = StringConvert.ToInt32(format[11]);
                for (int i = 1; i <= 10 && i <= count; i++)
                {
                    splitChar = new char[] { ',' };
                    values = format[i + 11].Split(splitChar);
                    for (int j = 2; j < values.Length; j += 3)
                    {
                        items.Add(values[j - 2] + "," + values[j - 1] + "," + values[j]);
                    }
                }

                rs = new List<string>();
                // Bend radii come from the export item recorded for this entity and are written
                // only from standard version 2.0.
                CEQExportItem ceqEntityInfo = CEQFile.EntityInfoDict[fEntity.ExternalID].Items[fEntity.ID];
                if (ceqEntityInfo != null)
                {
                    for (int i = 0; i < ceqEntityInfo.BendRadiusList.Count; i++)
                    {
                        double r = ceqEntityInfo.BendRadiusList[i];
                        value = r.ToString();
                        rs.Add(value);
                    }
                }

                // Returns null when no points were found.
                if (items.Count > 0)
                {
                    ifcHasPropertiesFlexible = new IfcEntities();
                    if (items.Count > 0)
                    {
                        description = "曲がり点の座標";
                        string name = "cp";
                        ifcHasPropertiesFlexible.Add(CreateIFCPropertyListValue(name, description, items.ToArray()));
                    }
                    if (ExportSettings.PsetVersion >= 2.0 && rs.Count > 0)
                    {
                        description = "曲り半径";
                        string name = "r";
                        ifcHasPropertiesFlexible.Add(CreateIFCPropertyListValue(name, description, rs.ToArray()));
                    }
                    SetName = "FlexibleSegment";
                    ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                    ifcPropertySet.AddHasProperties(ifcHasPropertiesFlexible);
                }
            }

            GC.KeepAlive(this);
            return ifcPropertySet;
        }

        private IfcEntity PsetBEBridge_PipeOpening(FacilityEntity fEntity, string[] format)
        {
            IfcEntity ifcPropertySet = null;
            IfcEntities ifcHasPropertiesOpening;

            if (fEntity.GetType() == typeof(Pipe))
            {
                string name;
                string description;
                string SetName;

                // Openings need standard version 2.1 or later and a value other than "0" at
                // position 17. Fields 17–23 are each split on '|' into a list, one list per
                // opening attribute, so matching indexes across the lists describe one opening.
                if (ExportSettings.PsetVersion >= 2.1 && format[17] != "0")
                {
                    ifcHasPropertiesOpening = new IfcEntities();

                    description = "";
                    name = "opening_length";
                    ifcHasPropertiesOpening.Add(CreateIFCPropertyListValue(name, description, StringConvert.SplitCsvString(format[17], '|').ToArray()));

                    description = "";
                    name = "opening_height";
                    ifcHasPropertiesOpening.Add(CreateIFCPropertyListValue(name, description, StringConvert.SplitCsvString(format[18], '|').ToArray()));

                    description = "";
                    name = "opening_degree";
                    ifcHasPropertiesOpening.Add(CreateIFCPropertyListValue(name, description, StringConvert.SplitCsvString(format[19], '|').ToArray()));

                    description = "";
                    name = "opening_point";
                    ifcHasPropertiesOpening.Add(CreateIFCPropertyListValue(name, description, StringConvert.SplitCsvString(format[20], '|').ToArray()));

                    description = "";
                    name = "opening_vector";
                    ifcHasPropertiesOpening.Add(CreateIFCPropertyListValue(name, description, StringConvert.SplitCsvString(format[21], '|').ToArray()));

                    description = "";
                    name = "connecting_method";
                    ifcHasPropertiesOpening.Add(CreateIFCPropertyListValue(name, description, StringConvert.SplitCsvString(format[22], '|').ToArray()));

                    description = "";
                    name = "connecting_size";
                    ifcHasPropertiesOpening.Add(CreateIFCPropertyListValue(name, description, StringConvert.SplitCsvString(format[23], '|').ToArray()));

                    SetName = "PipeOpening";
                    ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                    ifcPropertySet.AddHasProperties(ifcHasPropertiesOpening);
                }
            }

            GC.KeepAlive(this);
            return ifcPropertySet;
        }

        #endregion Pset_BEBridge_PipeCommon

        #region Pset_BEBridge_PipeMultiConnect

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool PsetBEBridge_IsPipeMultiConnect(string[] format)
        {
            //配管分岐：B01，01（通常）or 02(傾斜)，25(13㎜-125㎜)のみ対応とする。
            if (format[4] != "B01")
            {
                GC.KeepAlive(this);
                return false;
            }
            if (format[5] != "01" &&
                format[5] != "02")
            {
                GC.KeepAlive(this);
                return false;
            }
            if (format[6] != "25")
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        private IfcEntity PsetBEBridge_PipeMultiConnect(string[] format)
        {
            if (PsetBEBridge_IsPipeMultiConnect(format) == false) return null;

            // Position 31 split on '|' gives one connection-point entry per piece.
            List<string> pointColmun = StringConvert.SplitCsvString(format[31], '|');

            List<string> points = new List<string>();
            for (int i = 0; i < pointColmun.Count; i++)
            {
                points.Add(pointColmun[i]);
            }

            IfcEntity ifcPropertySet = null;
            IfcEntities ifcHasProperties;
            string name;
            string description;
            string SetName;

            ifcHasProperties = new IfcEntities();

            description = "";
            name = "connecting_point";
            ifcHasProperties.Add(CreateIFCPropertyListValue(name, description, points.ToArray()));

            SetName = "PipeMultiConnect";
            ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
            ifcPropertySet.AddHasProperties(ifcHasProperties);

            GC.KeepAlive(this);
            return ifcPropertySet;
        }

        #endregion Pset_BEBridge_PipeMultiConnect

        #region Pset_BEBridge_ElectricCommon

        private IfcEntities PsetBEBridge_ElectricCommon(FacilityEntity fEntity, string[] format)
        {
            string name;
            string description;

            IfcEntity ifcPropertySetCommon;
            IfcEntities ifcHasPropertiesCommon;
            IfcEntity ifcProperty;

            string SetName;
            string value = null;
            string[] subValues;
            char[] splitChar;
            string[] values;
            int mType;

            IfcEntities psets = new IfcEntities();

            ifcHasPropertiesCommon = new IfcEntities();

            // Pattern numbers 4–5, parts number 24, construction item 33 and material 34 form the
            // electric common set, which is always returned.
            description = "パターンＮｏ．（大分類）";
            name = "large_pattern_number";
            value = format[4];
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            value = format[5];
            description = "パターンＮｏ．（小分類）";
            name = "small_pattern_number";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            value = format[24];
            description = "電設部材番号";
            name = "parts_number";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            value = format[33];
            description = "工事項目（科目）";
            name = "construction_item";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            value = format[34];
            description = "材質、外装";
            name = "material_type";
            ifcProperty = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifcProperty);

            SetName = "ElectricCommon";
            ifcPropertySetCommon = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
            ifcPropertySetCommon.AddHasProperties(ifcHasPropertiesCommon);
            psets.Add(ifcPropertySetCommon);

            Dictionary<string, string> keys = new Dictionary<string, string>();
            // Shape fields 6–23 are parsed as in the duct version: keys are lowercased, and later
            // duplicates win.
            for (int index = 6; index <= 23; index++)
            {
                value = format[index];
                if (!string.IsNullOrEmpty(value))
                {
                    splitChar = new char[] { '=' };
                    values = value.Split(splitChar);

                    if (values.Length == 2)
                    {
                        value = values[1];
                        keys[values[0].ToLower()] = value;
                    }
                }
            }

            value = format[4];

            // A small pattern of 0 ends here, with only the common set.
            mType = StringConvert.ToInt32(format[5]);
            if (mType == 0)
            {
                GC.KeepAlive(this);
                return psets;
            }

            // Conduits (A1, A2) require a "da" key; the dictionary indexer throws when it is
            // missing.
            if ((value == "A1") || (value == "A2"))
            {
                IfcEntities ifcHasPropertiesDimension = new IfcEntities();

                value = keys["da"];
                description = "呼び径および外径";
                name = "da";
                IfcEntity ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesDimension.Add(ifc);

                SetName = "ElectricPipeCommon";
                ifcPropertySetCommon = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                ifcPropertySetCommon.AddHasProperties(ifcHasPropertiesDimension);
                psets.Add(ifcPropertySetCommon);

                // Small pattern 1 is a flexible conduit, and cpn and cp1 to cpN must exist. Each
                // cp field is split into groups of four (x, y, z, radius):
                // "10,20,30,500,40,50,60,600" gives two groups.
                if (mType == 1)
                {
                    List<string> items = new List<string>();
                    int count = StringConvert.ToInt32(keys["cpn"]);
                    int startPoint = 1;
                    if (count >= startPoint)
                    {
                        for (int i = startPoint; i <= count; i++)
                        {
                            value = null;
                            if (keys.TryGetValue("cp" + i, out value))
                            {
                                splitChar = new char[] { ',' };
                                subValues = value.Split(splitChar);
                                if (subValues.Length > 3)
                                {
                                    for (int j = 3; j < subValues.Length; j += 4)
                                    {
                                        items.Add(subValues[j - 3] + "," + subValues[j - 2] + "," + subValues[j - 1] + "," + subValues[j]);
                                    }
                                }
                            }
                        }
                    }
                    if (items.Count > 0)
                    {
                        IfcEntities ifcHasPropertiesFlexible = new IfcEntities();
                        // Below standard 2.0 the four-value groups are written whole as cp_r. From
                        // 2.0 they are split into a cp list ("10,20,30") and an r list ("500").
                        if (ExportSettings.PsetVersion < 2.0)
                        {
                            SetName = "FlexibleSegmentR";
                            SetName = PsetBEBridge_Hedder + SetName;
                            description = "曲り点の座標と曲り半径";
                            name = "cp_r";
                            ifcHasPropertiesFlexible.Add(CreateIFCPropertyListValue(name, description, items.ToArray()));
                        }
                        else
                        {
                            SetName = "FlexibleSegment";
                            SetName = PsetBEBridge_Hedder + SetName;

                            List<string> point = new List<string>();
                            List<string> radius = new List<string>();
                            for (int i = 0; i < items.Count; i++)
                            {
                                splitChar = new char[] { ',' };
                                values = items[i].Split(splitChar);

                                point.Add(values[0] + "," + values[1] + "," + values[2]);
                                radius.Add(values[3]);
                            }

                            description = "曲がり点の座標";
                            name = "cp";
                            ifcHasPropertiesFlexible.Add(CreateIFCPropertyListValue(name, description, point.ToArray()));
                            description = "曲り半径";
                            name = "r";
                            ifcHasPropertiesFlexible.Add(CreateIFCPropertyListValue(name, description, radius.ToArray()));
                        }
                        ifcPropertySetCommon = CreateIFCPropertySet(SetName, null);
                        ifcPropertySetCommon.AddHasProperties(ifcHasPropertiesFlexible);
                        psets.Add(ifcPropertySetCommon);
                    }
                }
                else if (mType == 2)
                {
                    // Small pattern 2 is an elbow and requires r, n and a keys.
                    IfcEntities ifcHasPropertiesElbow = new IfcEntities();

                    value = keys["r"];
                    description = "電線管曲り部の中心線半径";
                    name = "r";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesElbow.Add(ifc);

                    value = keys["n"];
                    description = "直部分（首部分）の長さ";
                    name = "n";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesElbow.Add(ifc);

                    value = keys["a"];
                    description = "曲り部の角度";
                    name = "a";
                    ifc = CreateIFCPropertySingleValue(name, description, value, true);
                    ifcHasPropertiesElbow.Add(ifc);

                    SetName = "ElectricPipe";
                    ifcPropertySetCommon = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                    ifcPropertySetCommon.AddHasProperties(ifcHasPropertiesElbow);
                    psets.Add(ifcPropertySetCommon);
                }
            }
            else
            {
                // Other large patterns pick a set by code: B1 raceway, B2 straight when small is 1
                // and fitting otherwise, C1 bus duct and D1 cable rack. Every shape key is then
                // written as a property.
                SetName = "";
                if (value == "B1")
                {
                    SetName = "ElectricRaceway";
                    SetName = PsetBEBridge_Hedder + SetName;
                }
                else if (value == "B2")
                {
                    if (mType == 1)
                    {
                        SetName = "ElectricDuctStraight";
                        SetName = PsetBEBridge_Hedder + SetName;
                    }
                    else
                    {
                        SetName = "ElectricDuctFitting";
                        SetName = PsetBEBridge_Hedder + SetName;
                    }
                }
                else if (value == "C1")
                {
                    SetName = "ElectricBusDuct";
                    SetName = PsetBEBridge_Hedder + SetName;
                }
                else if (value == "D1")
                {
                    SetName = "ElectricCableRack";
                    SetName = PsetBEBridge_Hedder + SetName;
                }

                IfcEntities ifcHasPropertiesList = new IfcEntities();
                foreach (string key in keys.Keys)
                {
                    value = keys[key];
                    description = "形状寸法データ";
                    IfcEntity ifc = CreateIFCPropertySingleValue(key, description, value, true);
                    ifcHasPropertiesList.Add(ifc);
                }
                ifcPropertySetCommon = CreateIFCPropertySet(SetName, null);
                ifcPropertySetCommon.AddHasProperties(ifcHasPropertiesList);
                psets.Add(ifcPropertySetCommon);
            }

            GC.KeepAlive(this);
            return psets;
        }

        #endregion Pset_BEBridge_ElectricCommon

        #region Pset_BEBridge_HvacApplianceCommon

        private IfcEntities PsetBEBridge_HvacApplianceCommon(FacilityEntity fEntity, string[] format)
        {
            string name;
            string description;

            IfcEntity ifcPropertySet;
            IfcEntities ifcHasPropertiesCommon;

            string SetName;
            string value;
            char[] splitChar;
            string[] values;

            IfcEntities psets = new IfcEntities();

            ifcHasPropertiesCommon = new IfcEntities();

            // HVAC common items come from scattered positions: patterns 4–5, use 32, air volume
            // 33, material 21, method 34, parts number 35 from 7.0, product code 22, name 23,
            // symbol 24, the material code at 28, maker 29 and attribute type 20.
            value = format[4];
            description = "パターンＮｏ．（大分類）";
            name = "large_pattern_number";
            IfcEntity ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[5];
            description = "パターンＮｏ．（小分類）";
            name = "small_pattern_number";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[32];
            description = "用途";
            name = "use";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[33];
            description = "風量";
            name = "air_volume";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[21];
            description = "材質";
            name = "material_type";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[34];
            description = "接続工法";
            name = "connecting_method";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            //------------ B7～
            if (CEQFile.FileVersion >= 7.0)
            {
                value = format[35];
                description = "器具部材番号";
                name = "parts_number";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesCommon.Add(ifc);
            }

            value = format[22];
            description = "メーカー型番";
            name = "product_code";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[23];
            description = "空調器具名称";
            name = "name";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[24];
            description = "空調器具記号";
            name = "symbol";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[28];
            description = "CI-NET 建設資機材コード";
            name = "cinet_code";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[29];
            description = "メーカー";
            name = "maker_code";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            value = format[20];
            description = "属性種別";
            name = "attr_type";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            SetName = "HvacApplianceCommon";
            ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
            ifcPropertySet.AddHasProperties(ifcHasPropertiesCommon);
            psets.Add(ifcPropertySet);

            Dictionary<string, string> keys = new Dictionary<string, string>();
            // Positions 6–23 are also scanned for "key=value" shape fields, so a field among 20–23
            // counts as a shape key only if it splits into exactly two parts on '='.
            for (int index = 6; index <= 23; index++)
            {
                value = format[index];
                if (!string.IsNullOrEmpty(value))
                {
                    splitChar = new char[] { '=' };
                    values = value.Split(splitChar);
                    if (values.Length == 2)
                    {
                        value = values[1];
                        keys[values[0].ToLower()] = value;
                    }
                }
            }

            int dataType2 = StringConvert.ToInt32(format[4]);
            int dataType3 = StringConvert.ToInt32(format[5]);

            SetName = "";
            // Large patterns 101–111 name diffuser sets. 105 is split by small pattern: 1 is
            // nozzle, 2 is punkah louver, and any other value is grille. Any other large pattern
            // returns only the common set.
            switch (dataType2)
            {
                case 101:
                case 102:
                    SetName = "DiffuserAnemo";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 103:
                case 104:
                    SetName = "DiffuserLine";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 105:
                    if (dataType3 == 1)
                    {
                        SetName = "DiffuserNozzle";
                        SetName = PsetBEBridge_Hedder + SetName;
                    }
                    else if (dataType3 == 2)
                    {
                        SetName = "DiffuserPunkahLouver";
                        SetName = PsetBEBridge_Hedder + SetName;
                    }
                    else
                    {
                        SetName = "DiffuserGrille";
                        SetName = PsetBEBridge_Hedder + SetName;
                    }
                    break;
                case 106:
                    SetName = "DiffuserGrille";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 107:
                    SetName = "DiffuserLouver";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 108:
                    SetName = "DiffuserVentCap";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 109:
                    SetName = "DiffuserWeatherCover";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 110:
                    SetName = "DiffuserHood";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
                case 111:
                    SetName = "DiffuserSmokeVent";
                    SetName = PsetBEBridge_Hedder + SetName;
                    break;
            }

            if (!string.IsNullOrEmpty(SetName))
            {
                IfcEntities ifcHasPropertiesList = new IfcEntities();

                foreach (string key in keys.Keys)
                {
                    string iName = key;

                    // For 101 and 102, wb and db are both written as wb_db, and wo and do as
                    // wo_do.
                    if (dataType2 == 101 || dataType2 == 102)
                    {
                        if (iName == "wb" || iName == "db") iName = "wb_db";
                        if (iName == "wo" || iName == "do") iName = "wo_do";
                    }

                    value = keys[key];
                    description = "形状寸法データ";
                    IfcEntity iIfc = CreateIFCPropertySingleValue(iName, description, value, true);
                    ifcHasPropertiesList.Add(iIfc);
                }

                ifcPropertySet = CreateIFCPropertySet(SetName, null);
                ifcPropertySet.AddHasProperties(ifcHasPropertiesList);
                psets.Add(ifcPropertySet);
            }

            GC.KeepAlive(this);
            return psets;
        }

        #endregion Pset_BEBridge_HvacApplianceCommon

        #region Pset_BEBridge_EquipmentCommon

        private IfcEntities PsetBEBridge_EquipmentCommon(FacilityEntity fEntity, string[] format)
        {
            string name;
            string description;

            IfcEntity ifcPropertySetCommon;
            IfcEntities ifcHasPropertiesCommon;

            string value;
            string SetName;
            IfcEntities psets = new IfcEntities();
            ifcHasPropertiesCommon = new IfcEntities();

            // Only the branch number from position 4 is written, under the name parts_number.
            value = format[4];
            description = "枝番号";
            name = "parts_number";
            IfcEntity ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesCommon.Add(ifc);

            SetName = "EquipmentCommon";
            ifcPropertySetCommon = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
            ifcPropertySetCommon.AddHasProperties(ifcHasPropertiesCommon);
            psets.Add(ifcPropertySetCommon);
            GC.KeepAlive(this);
            return psets;
        }

        #endregion Pset_BEBridge_EquipmentCommon

        #region Pset_BEBridge_EquipmentData

        private IfcEntities PsetBEBridge_EquipmentData(FacilityEntity fEntity, string[] format)
        {
            string name;
            string description;
            IfcEntity ifcPropertySet;
            IfcEntities ifcHasProperties;

            string SetName;
            IfcEntities psets = new IfcEntities();
            ifcHasProperties = new IfcEntities();

            double psetVersion = this.ExportSettings.PsetVersion;
            // Below standard 2.0, fields 13 and 14 become flat lists of five-value strings. From
            // 2.0, each becomes a complex property holding one list per five-value row, named
            // after the matching entity property.
            if (psetVersion < 2.0)
            {
                description = "機器属性";
                name = "property_data";
                ifcHasProperties.Add(CreateIFCPropertyListValue(name, description, GetEquipmentDatas(format[13])));

                description = "機器表属性";
                name = "table_data";
                ifcHasProperties.Add(CreateIFCPropertyListValue(name, description, GetEquipmentDatas(format[14])));
            }
            else
            {
                description = "機器属性";
                name = "property_data";
                ifcHasProperties.Add(CreateIFCComplexProperty(name, description, GetEquipmentDatas2(fEntity, format[13])));

                description = "機器表属性";
                name = "table_data";
                ifcHasProperties.Add(CreateIFCComplexProperty(name, description, GetEquipmentDatas2(fEntity, format[14])));
            }
            SetName = "EquipmentData";
            ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
            name = "HasProperties";
            // The properties are attached directly as the HasProperties array.
            ifcPropertySet.AddEntityArr(name, ifcHasProperties.ToArray());
            psets.Add(ifcPropertySet);
            GC.KeepAlive(this);
            return psets;
        }

        #endregion Pset_BEBridge_EquipmentData

        #region Pset_BEBridge_EtcElement

        private IfcEntities PsetBEBridge_EtcElement(FacilityEntity fEntity, IfcEntities ifcHasProperties)
        {
            string name;
            string description;
            IfcEntity ifcPropertySet;
            IfcEntity ifc;

            string SetName;
            string value;

            IfcEntities psets = new IfcEntities();

            // The base point is the center of the bounding box's face along its normal; a box 400
            // deep gives center + 200 × normal. Its Z is then made relative to the entity's base
            // floor before formatting.
            Box box = fEntity.GetBoundingBox();
            Point basisPoint = box.Center + box.Normal * (box.Depth * 0.5);
            basisPoint.Z = FloorHeightSetting.GetReviceHeightFromFloor(basisPoint.Z, fEntity.BaseFloorName);
            value = basisPoint.ToCEQString();
            description = "配置基準点";
            name = "setting_basis_point";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasProperties.Add(ifc);

            // Etc elements carry no connection information, so all four points are "0". The axes
            // are the box's Vector and YVector.
            value = "0";
            description = "接続点と接続情報";
            name = "connecting_point_1";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasProperties.Add(ifc);

            value = "0";
            description = "接続点と接続情報";
            name = "connecting_point_2";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasProperties.Add(ifc);

            value = "0";
            description = "接続点と接続情報";
            name = "connecting_point_3";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasProperties.Add(ifc);

            value = "0";
            description = "接続点と接続情報";
            name = "connecting_point_4";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasProperties.Add(ifc);

            value = box.Vector.ToCEQString();
            description = "主軸";
            name = PsetBEBridge_MainVectorKey;
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasProperties.Add(ifc);

            value = box.YVector.ToCEQString();
            description = "副軸";
            name = PsetBEBridge_SubVectorKey;
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasProperties.Add(ifc);

            IfcEntities ifcHasPropertiesKey = new IfcEntities();

            //「非建図」機器のバウンディングボックスの値
            value = fEntity.Appellation;
            description = "部材名称";
            name = "ebn";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesKey.Add(ifc);

            // Box dimensions map as Height to ebw, Depth to ebh and Width to ebl.
            value = box.Height.ToString();
            description = "幅";
            name = "ebw";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesKey.Add(ifc);

            value = box.Depth.ToString();
            description = "厚さ";
            name = "ebh";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesKey.Add(ifc);

            value = box.Width.ToString();
            description = "長さ";
            name = "ebl";
            ifc = CreateIFCPropertySingleValue(name, description, value, true);
            ifcHasPropertiesKey.Add(ifc);

            SetName = "EtcElement";
            // The dimension items go into this separate EtcElement set; the base point,
            // connections and axes were appended to the caller's common items.
            ifcPropertySet = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);

            name = "HasProperties";
            ifcPropertySet.AddEntityArr(name, ifcHasPropertiesKey.ToArray());

            psets.Add(ifcPropertySet);
            GC.KeepAlive(this);
            return psets;
        }

        #endregion Pset_BEBridge_EtcElement

        #region Pset_BEBridge_ArchitectureCommon

        private IfcEntities PsetBEBridge_ArchitectureCommon(Entity entity, string[] format)
        {
            string name;
            string description;

            string SetName;
            string value;
            string[] subValues;
            char[] splitChar;

            IfcEntities psets = new IfcEntities();
            IfcEntities ifcHasPropertiesKey = new IfcEntities();
            {
                IfcEntity ifc;

                // Parts number 35 and pattern numbers 2–3 go into the architecture common set,
                // which is always returned.
                value = format[35];
                description = "建築部材番号";
                name = "parts_number";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesKey.Add(ifc);

                value = format[2];
                description = "パターンNo.（大分類）";
                name = "large_pattern_number";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesKey.Add(ifc);

                value = format[3];
                description = "パターンNo.（小分類）";
                name = "small_pattern_number";
                ifc = CreateIFCPropertySingleValue(name, description, value, true);
                ifcHasPropertiesKey.Add(ifc);
            }
            SetName = "ArchitectureCommon";
            IfcEntity ifcPropertySetCommon = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
            name = "HasProperties";
            ifcPropertySetCommon.AddEntityArr(name, ifcHasPropertiesKey.ToArray());
            psets.Add(ifcPropertySetCommon);

            // Sleeves scan fields 4–23 for "key=value" pairs and keep only w, h, d, fg and dt, in
            // field order. SleeveCube entities get the rectangular set, and any other sleeve the
            // circular one.
            if (typeof(ISleeve).IsInstanceOfType(entity))
            {
                IfcEntities ifcHasPropertiesSleeve = new IfcEntities();

                for (int index = 4; index <= 23; index++)
                {
                    value = format[index];
                    if (!string.IsNullOrEmpty(value))
                    {
                        splitChar = new char[] { '=' };
                        subValues = value.Split(splitChar);
                        if (subValues.Length == 2)
                        {
                            string key = subValues[0].ToLower();
                            string temp4 = subValues[1];

                            switch (key)
                            {
                                case "w":
                                    {
                                        description = "スリーブの幅";
                                        IfcEntity ifc = CreateIFCPropertySingleValue(key, description, temp4, true);
                                        ifcHasPropertiesSleeve.Add(ifc);
                                    }
                                    break;
                                case "h":
                                    {
                                        description = "スリーブの高さ";
                                        IfcEntity ifc = CreateIFCPropertySingleValue(key, description, temp4, true);
                                        ifcHasPropertiesSleeve.Add(ifc);
                                    }
                                    break;
                                case "d":
                                    {
                                        description = "スリーブの直径";
                                        IfcEntity ifc = CreateIFCPropertySingleValue(key, description, temp4, true);
                                        ifcHasPropertiesSleeve.Add(ifc);
                                    }
                                    break;
                                case "fg":
                                    {
                                        description = "スリーブ種類のフラグ";
                                        IfcEntity ifc = CreateIFCPropertySingleValue(key, description, temp4, true);
                                        ifcHasPropertiesSleeve.Add(ifc);
                                    }
                                    break;
                                case "dt":
                                    {
                                        description = "スリーブのデータ種別";
                                        IfcEntity ifc = CreateIFCPropertySingleValue(key, description, temp4, true);
                                        ifcHasPropertiesSleeve.Add(ifc);
                                    }
                                    break;
                            }
                        }
                    }
                }

                IfcEntity ifcPropertySetSleeve;
                if (typeof(SleeveCube).IsInstanceOfType(entity))
                {
                    SetName = "SleeveRectangular";
                    ifcPropertySetSleeve = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                }
                else
                {
                    SetName = "SleeveCircular";
                    ifcPropertySetSleeve = CreateIFCPropertySet(PsetBEBridge_Hedder + SetName, null);
                }
                name = "HasProperties";
                ifcPropertySetSleeve.AddEntityArr(name, ifcHasPropertiesSleeve.ToArray());
                psets.Add(ifcPropertySetSleeve);
            }

            GC.KeepAlive(this);
            return psets;
        }

        #endregion Pset_BEBridge_ArchitectureCommon

        private string[] GetEquipmentDatas(string line)
        {
            string value;
            char[] splitChar;

            List<string> items = new List<string>();
            if (!string.IsNullOrEmpty(line))
            {
                splitChar = new char[] { ',' };
                string[] values = line.Split(splitChar);
                // Joins each full group of five comma-separated values back into one string.
                // "a,b,c,d,e,f,g" gives "a,b,c,d,e", and the two leftovers are dropped. A null or
                // empty line gives an empty array.
                for (int i = 4; i < values.Length; i += 5)
                {
                    value = values[i - 4] + ",";
                    value += values[i - 3] + ",";
                    value += values[i - 2] + ",";
                    value += values[i - 1] + ",";
                    value += values[i - 0];
                    items.Add(value);
                }
            }
            var result = items.ToArray();
            GC.KeepAlive(this);
            return result;
        }

        private IfcEntities GetEquipmentDatas2(FacilityEntity fEntity, string line)
        {
            IfcEntities propertySet = new IfcEntities();
            if (!string.IsNullOrEmpty(line))
            {
                char[] splitChar = new char[] { ',' };
                string[] values = line.Split(splitChar);
                // Uses the same five-value grouping, but each group becomes a list property named
                // after the entity property whose stem code equals the group's first value.
                for (int i = 4; i < values.Length; i += 5)
                {
                    List<string> items = new List<string>();

                    items.Add(values[i - 4]);
                    items.Add(values[i - 3]);
                    items.Add(values[i - 2]);
                    items.Add(values[i - 1]);
                    items.Add(values[i - 0]);

                    string propertyName = "";
                    string code = values[i - 4];
                    foreach (var propertyId in fEntity.GetPropertyKeys())
                    {
                        // The loop does not stop at a match, so the last matching key wins.
                        if (fEntity.GetPropertyStemInfoCode(propertyId) == code)
                        {
                            propertyName = propertyId;
                        }
                    }
                    // String.Emptyならば以下で仕様書SPVER,機器分類コードCGRYCODE,型式名称NAME2,メーカー型番NAME1を取得
                    if (String.IsNullOrEmpty(propertyName))
                    {
                        if (code == "SPVER")
                        {
                            propertyName = "仕様書バージョンコード";
                        }
                        else if (code == "CGRYCODE")
                        {
                            propertyName = "機器分類コード";
                        }
                        else if (code == "NAME2")
                        {
                            propertyName = "型式名称";
                        }
                        else if (code == "NAME1")
                        {
                            propertyName = "メーカー型番";
                        }
                    }

                    // A code that matches no property and is not one of the four fixed codes
                    // produces a property with an empty name.
                    string description = "";
                    propertySet.Add(CreateIFCPropertyListValue(propertyName, description, items.ToArray()));
                }
            }
            GC.KeepAlive(this);
            return propertySet;
        }
    }
}
