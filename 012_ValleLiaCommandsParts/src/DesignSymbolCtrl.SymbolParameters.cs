/*
 * Fills the detail panel of the symbol-selection control from the selected parts item and handles
 * its list view events. AcquireDesignSymbolParameters takes the selected item, resolves its
 * reference component and fills each group of properties (name, aggregate, lighting, ratio,
 * height, electric, visible options). Each group is read through Arg.GetPreviousValue, keyed by
 * the item's previous-value ID, with the symbol's own property as the fallback. Arg.DataChangeing
 * is held true while the groups are written, and then the dependent checkbox handlers and the
 * lighting tab visibility are run again. The optional lighting and electric tab pages are added
 * and removed at run time, with the lighting page kept at the end.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public partial class DesignSymbolCtrl : SpotPartsControl, IMoveFocusByEnterKey
    {
            /// <summary>
            /// Takes the first selected row, or -1 when nothing is selected, and hands it to the
            /// index overload, which sets the enabled state of the up and down buttons.
            /// </summary>
            private void ChangedEnabledDesignSymbolCtrlUpDownButton()
            {
                System.Windows.Forms.ListView.SelectedIndexCollection selectIndexCol = listView.SelectedIndices;
                int tlIndex = -1;

                if(selectIndexCol != null && selectIndexCol.Count > 0)
                {
                    tlIndex = selectIndexCol[0];    // tlIndex: 左リストのインデックス
                }

                ChangedEnabledDesignSymbolCtrlUpDownButton(tlIndex);
            }
            /// <summary>電灯タブの表示調整</summary>
            private void UpdateTabPageLightDataVisible()
            {
                string aggrKey = "Luminaire";

                if(AggregateGroupKey == aggrKey)
                {
                    if(!tabControlDetail.TabPages.Contains(tabPageLightData))
                    {
                        tabControlDetail.TabPages.Add(tabPageLightData);
                    }
                }
                else
                {
                    if(tabControlDetail.TabPages.Contains(tabPageLightData))
                    {
                        tabControlDetail.TabPages.Remove(tabPageLightData);
                    }
                }

                GC.KeepAlive(this);
            }
            /// <summary>
            /// Puts the detail panel into its inert state, used when there is no selection or no
            /// reference component can be found.
            /// </summary>
            private void DisableDesignSymbolParameters()
            {
                // The selection is moved to the first page before the optional lighting and
                // electric pages are removed.
                tabControlDetail.SelectedIndex = 0;

                if (tabControlDetail.TabPages.Contains(tabPageLightData))
                {
                    tabControlDetail.TabPages.Remove(tabPageLightData);
                }

                if (tabControlDetail.TabPages.Contains(tabPageElectricProperty))
                {
                    tabControlDetail.TabPages.Remove(tabPageElectricProperty);
                }

                // The code box shows a fixed label instead of a component code, and the preview
                // image and name are cleared.
                richTextBoxPartsCodeAssignedComponent.Text = "「複線部材」";
                pictureBoxImg2.Image = null;
                valueBoxName.Value = "";

                // The symbol ratio button is hidden rather than disabled.
                // AcquireDesignSymbolParameters shows it again only when its own conditions hold.
                tabControlDetail.Enabled = false;
                buttonSymbolRatio.Visible = false;
                valueBoxName.Enabled = false;
                buttonItemDataReset.Enabled = false;

                GC.KeepAlive(this);
            }
            /// <summary>
            /// Each flag reloads one group of properties. A false flag leaves that group's current
            /// control values as they are. The AcquireDesignSymbolParameters overloads pass true
            /// for every flag.
            /// </summary>
            private void AcquireDesignSymbolParameters(PartsItem symbolPartsItem, bool isResetName, bool isResetAggregate, bool isResetHeight, bool isResetVisibleOption, bool isResetElectricAttribute, bool isResetSymbolRatio, bool isResetIllumination)
            {
                // With no reference component the panel is disabled and the method returns before
                // Arg.DataChangeing is set, so that flag is not raised on this path.
                PartsItem refPartsItem = Arg.FindDesignSymbolRefPartsItem(symbolPartsItem);

                if(refPartsItem == null)
                {
                    DisableDesignSymbolParameters();

                    return;
                }

                tabControlDetail.Enabled = true;
                valueBoxName.Enabled = true;
                buttonItemDataReset.Enabled = true;

                // Stays true from here to the last line, covering every property assignment and
                // the handler calls made below.
                Arg.DataChangeing = true;

                // This id is the first argument of every GetPreviousValue call made by this method
                // and the helpers it calls.
                string id = GetPreviousItemID(symbolPartsItem);

                if(isResetName)
                {
                    PartsName = Arg.GetPreviousValue(id, "PartsName", symbolPartsItem.ItemName);
                }

                // Must run before the machine step. That step compares AggregateGroupKey with
                // "Luminaire", and this call is where the key is set. When isResetAggregate is
                // false, the key already in the control is used instead.
                if(isResetAggregate)
                {
                    AcquireDesignSymbolParameters_Aggregate(id, symbolPartsItem, refPartsItem);
                }

                bool isMachineType = refPartsItem.IsMachineOrUserPartEntityType();

                // The three aggregate groups and the lighting data are loaded only for machine or
                // user-part reference types. For other types the lighting panel is not cleared
                // here.
                if(isMachineType)
                {
                    bool isLuminaire = false;

                    AcquireDesignSymbolParameters_MachineAggregateAndIllumination(id, symbolPartsItem, refPartsItem, isResetAggregate, isResetIllumination, ref isLuminaire);
                }

                if(isResetSymbolRatio)
                {
                    AcquireDesignSymbolParameters_RatioByViewScale(id, symbolPartsItem);
                }

                if(isResetHeight)
                {
                    HeightType = Arg.GetPreviousValue(id, "HeightType", symbolPartsItem.GetPropertyValue("HeightType"));
                }

                if(isResetElectricAttribute)
                {
                    AcquireDesignSymbolParameters_ElectricAttribute(id, symbolPartsItem, refPartsItem);
                }

                if(isResetVisibleOption)
                {
                    AcquireDesignSymbolParameters_VisibleOption(id, symbolPartsItem, refPartsItem);
                }

                // Compatible design symbols turn the item-data reset button off again, overriding
                // the enabling done earlier in this method.
                if(symbolPartsItem.IsCompatibleDesignSymbol())
                {
                    buttonItemDataReset.Enabled = false;
                }
                else
                {
                    buttonItemDataReset.Enabled = true;
                }

                // The ratio button appears only when the reference type uses a view-scale symbol
                // ratio and the symbol is in single paper mode.
                if(refPartsItem.IsUseSymbolRatioByViewScaleEntityType() && symbolPartsItem.SinglePaperMode == true)
                {
                    buttonSymbolRatio.Visible = true;
                }
                else
                {
                    buttonSymbolRatio.Visible = false;
                }


                // The aggregate key can be typed in only for a dummy reference. For a real
                // component, the aggregate step derives the key from the component instead.
                if(refPartsItem.IsDummy())
                {
                    valueBoxAggregateGroupKey.ReadOnly = false;
                }
                else
                {
                    valueBoxAggregateGroupKey.ReadOnly = true;
                }

                // The aggregate group boxes and the type number controls follow the same
                // machine-type test that decides whether the machine step ran.
                valueBoxAggregateGroupKey.Visible = isMachineType;
                valueBoxAggregateGroup1.Visible = isMachineType;
                valueBoxAggregateGroup2.Visible = isMachineType;
                valueBoxAggregateGroup3.Visible = isMachineType;

                checkBoxTypeNumber.Visible = isMachineType;
                valueBoxTypeNumber.Visible = isMachineType;

                // The handlers are called directly with null event args so that the controls
                // depending on these checkboxes match the values just loaded. They have to run
                // after all the assignments above, and the tab update needs the final
                // AggregateGroupKey.
                RadioButtonAggregate_CheckedChanged(this, null);
                CheckBoxTypeNumber_CheckedChanged(this, null);
                CheckBoxAddMark_CheckedChanged(this, null);
                CheckBoxIsDiffuserMark_CheckedChanged(this, null);
                UpdateTabPageLightDataVisible();

                Arg.DataChangeing = false;
            }
            /// <summary>
            /// Reloads every group by passing true for all seven flags.
            /// </summary>
            private void AcquireDesignSymbolParameters(PartsItem symbolPartsItem)
            {
                //全パラメータ取得
                AcquireDesignSymbolParameters(symbolPartsItem, true, true, true, true, true, true, true);
            }
            /// <summary>
            /// Loads from the current list selection. When nothing is selected the panel is
            /// disabled instead.
            /// </summary>
            private void AcquireDesignSymbolParameters()
            {
                PartsItem symbolPartsItem = GetSelectedSymbolPartsItem();

                if(symbolPartsItem == null)
                {
                    DisableDesignSymbolParameters();

                    return;
                }

                //全パラメータ取得
                AcquireDesignSymbolParameters(symbolPartsItem);
            }
            private void AcquireDesignSymbolParameters_Aggregate(string previousItemID, PartsItem symbolPartsItem, PartsItem refPartsItem)
            {
                string key;
                string aggrsKey;
                string v;
                string s;

                //集計取得
                s = true.ToString();

                if(symbolPartsItem.ContainsProperty("Aggregate"))
                {
                    s = symbolPartsItem.GetPropertyValue("Aggregate");
                }

                Aggregate = Arg.GetPreviousValue(previousItemID, "Aggregate", s).ToBoolean();

                //形式番号
                v = Arg.GetPreviousValue(previousItemID, "TypeNumber", symbolPartsItem.GetPropertyValue("TypeNumber"));
                // Null, empty and a single space all count as no type number. For example, a
                // stored TypeNumber of " " gives a default of false for IsSetTypeNumber, but
                // TypeNumber itself is still set to " ".
                bool isSetData = !string.IsNullOrEmpty(v) && v != " ";
                IsSetTypeNumber = Arg.GetPreviousValue(previousItemID, "IsSetTypeNumber", isSetData.ToString()).ToBoolean();
                TypeNumber = v;

                //機器表キーを取得 
                key = symbolPartsItem.GetPropertyValue("AggregateGroupKey");

                // An empty or missing key falls back to "Etc".
                if(string.IsNullOrEmpty(key))
                {
                    key = "Etc"; //空文字の場合は「その他」
                }

                //コンポーネント情報から機器表キー取得
                if(refPartsItem != null && refPartsItem.IsDummy() == false)
                {
                    if(refPartsItem.IsMachineCategory)
                    {
                        v = key;

                        // A user part, or a part without a parent folder, is looked up by the
                        // symbol's own key. Otherwise the lookup uses the folder's EntityName.
                        if(refPartsItem.IsUserParts() == false)
                        {
                            //ユーザ定義部材でない場合はコンポーネント格納のフォルダから取得
                            PartsFolder pFolder = refPartsItem.ParentFolder;
                            
                            if(pFolder != null)
                            {
                                v = pFolder.EntityName;
                            }
                        }

                        // Looks up the "Machine" aggregate info group. If no group matches, the
                        // key becomes "Etc", and so does any component that is not in the machine
                        // category.
                        AggregateInfosGroup aAInfosGroup = Application.AggregateInfos["Machine", v];

                        if(aAInfosGroup != null)
                        {
                            aggrsKey = aAInfosGroup.Key;
                        }
                        else
                        {
                            aggrsKey = "Etc"; //見つからない場合は「その他」
                        }
                    }
                    else
                    {
                        aggrsKey = "Etc";
                    }

                    AggregateGroupKey = aggrsKey;
                }
                else
                {
                    // A dummy reference keeps the previous value, falling back to the key read
                    // from the symbol.
                    AggregateGroupKey = Arg.GetPreviousValue(previousItemID, "AggregateGroupKey", key);
                }
            }
            private void AcquireDesignSymbolParameters_MachineAggregateAndIllumination(string previousItemID, PartsItem symbolPartsItem, PartsItem refPartsItem, bool isResetAggregate, bool isResetIllumination, ref bool isLuminaire)
            {
                if(isResetAggregate)
                {
                    //集計３
                    AggregateGroup1 = Arg.GetPreviousValue(previousItemID, "AggregateGroup1", symbolPartsItem.GetPropertyValue("AggregateGroup1"));
                    AggregateGroup2 = Arg.GetPreviousValue(previousItemID, "AggregateGroup2", symbolPartsItem.GetPropertyValue("AggregateGroup2"));
                    AggregateGroup3 = Arg.GetPreviousValue(previousItemID, "AggregateGroup3", symbolPartsItem.GetPropertyValue("AggregateGroup3"));
                }

                if(isResetIllumination)
                {
                    //照明属性取得
                    lightPanel.Clear();

                    // Reads AggregateGroupKey as already set by the aggregate step. This is why
                    // that step is called first in AcquireDesignSymbolParameters.
                    isLuminaire = (AggregateGroupKey == "Luminaire");

                    if(isLuminaire)
                    {
                        lightPanel.UniqueKey = Arg.GetPreviousValue(previousItemID, "Lp_Key", symbolPartsItem.GetPropertyValue("Lp_Key"));

                        string s = Arg.GetPreviousValue(previousItemID, "Lp_H_Name", symbolPartsItem.GetPropertyValue("Lp_H_Name"));

                        // The header name and first name are overwritten only when non-empty, so
                        // an empty value keeps whatever Clear left in the panel.
                        if(!string.IsNullOrEmpty(s))
                        {
                            lightPanel.H_Name = s;
                        }

                        s = Arg.GetPreviousValue(previousItemID, "Lp_Name1", symbolPartsItem.GetPropertyValue("Lp_Name1"));

                        if(!string.IsNullOrEmpty(s))
                        {
                            lightPanel.Name1 = s;
                        }

                        lightPanel.Flux1 = Arg.GetPreviousValue(previousItemID, "Lp_Flux1", symbolPartsItem.GetPropertyValue("Lp_Flux1")).ToDouble();
                        lightPanel.N1 = Arg.GetPreviousValue(previousItemID, "Lp_N1", symbolPartsItem.GetPropertyValue("Lp_N1")).ToInt32();
                        lightPanel.Maint = Arg.GetPreviousValue(previousItemID, "Lp_Maint", symbolPartsItem.GetPropertyValue("Lp_Maint")).ToDouble();
                        lightPanel.LampColor = Arg.GetPreviousValue(previousItemID, "Lp_Lamp_Color", symbolPartsItem.GetPropertyValue("Lp_Lamp_Color")).ToDouble();
                        lightPanel.Wat = Arg.GetPreviousValue(previousItemID, "Lp_Wat", symbolPartsItem.GetPropertyValue("Lp_Wat")).ToDouble();
                        lightPanel.SunpoD = Arg.GetPreviousValue(previousItemID, "Lp_Sunpo_D", symbolPartsItem.GetPropertyValue("Lp_Sunpo_D")).ToDouble();
                        lightPanel.SunpoW = Arg.GetPreviousValue(previousItemID, "Lp_Sunpo_W", symbolPartsItem.GetPropertyValue("Lp_Sunpo_W")).ToDouble();
                        lightPanel.SunpoH = Arg.GetPreviousValue(previousItemID, "Lp_Sunpo_H", symbolPartsItem.GetPropertyValue("Lp_Sunpo_H")).ToDouble();
                        lightPanel.Maker = Arg.GetPreviousValue(previousItemID, "Lp_Maker", symbolPartsItem.GetPropertyValue("Lp_Maker"));

                         SpotPartsCommandArg arg = Arg;
                        // The utilization factor text is parsed with UtilizationFactor.Parse
                        // rather than the simple conversion extensions used for the fields above.
                        string defValue = symbolPartsItem.GetPropertyValue("Lp_UtilFactor");
                        string val = arg.GetPreviousValue(previousItemID,"Lp_UtilFactor",defValue);
                        lightPanel.UtilFactor = UtilizationFactor.Parse(val);

                        // As with Aggregate, ProtectData defaults to true only when the symbol
                        // lacks the property entirely. A property that is present is used as it
                        // is.
                        string defVal = true.ToString();
                        if (symbolPartsItem.ContainsProperty("Lp_ProtectData")) { defVal = symbolPartsItem.GetPropertyValue("Lp_ProtectData"); }
                        lightPanel.ProtectData = Arg.GetPreviousValue(previousItemID, "Lp_ProtectData", defVal).ToBoolean();

                        lightPanel.AttachmentAngle = Arg.GetPreviousValue(previousItemID, "AttachmentAngle" , symbolPartsItem.GetPropertyValue("AttachmentAngle")).ToDouble();

                        //機器メニュー 照明タブの、非常時照明部材一覧用
                        //部材数(初期値は-1 値が反映されていない場合は、-1のまま)
                        string key = "Lp_EmergencyLighting.Count";
                        // The symbol fallback is "-1" when the property is absent, so a count of
                        // -1 means the data was never stored. A count of 0 still builds an empty
                        // list with an illuminance value.
                        int count = Arg.GetPreviousValue(previousItemID, key, symbolPartsItem.GetPropertyValue(key, "-1")).ToInt32();
                        if(0 <= count)
                        {
                            //シンボルから非常時照明部材データを取得
                            EmergencyLightingItemList symbolData = symbolPartsItem.GetDesignSymbolEmergencyLightingData();
                            string str="";

                            EmergencyLightingItemList list = new EmergencyLightingItemList();

                            // Each entry reads the key "Lp_EmergencyLighting" followed by i, for
                            // example "Lp_EmergencyLighting0". The fallback is the symbol's entry
                            // at the same index while one exists, or an empty string past the end
                            // of symbolData. Entries that EmergencyLightingItem.Parse returns as
                            // null are skipped, so the list can end up shorter than count.
                            for(int i=0; i<count; i++)
                            {
                                //部材データをリストに登録(以前の反映前の値)
                                if(null != symbolData && i<symbolData.Count)
                                {
                                    str = symbolData[i].ToString();
                                }
                                else
                                {
                                    str = "";
                                }
                                EmergencyLightingItem item = EmergencyLightingItem.Parse(Arg.GetPreviousValue(previousItemID, "Lp_EmergencyLighting" + i, str));
                                if(null!= item)
                                {
                                    list.Add(item);
                                }
                            }

                            // The illuminance fallback is the symbol's stored illuminance, or "0"
                            // when the symbol has no emergency lighting data.
                            if(null != symbolData)
                                str = symbolData.Illuminance.ToString();
                            else 
                                str = "0"; 
                            list.Illuminance = Arg.GetPreviousValue(previousItemID, "Lp_EmergencyLighting.Illuminance", str).ToSingle();

                            //リストを格納
                            lightPanel.EmergencyLightingData = list;
                        }
                        else
                        {
                            //件数が未設定の場合は、nullに設定
                            lightPanel.EmergencyLightingData = null;
                        }
                    }
                }

                GC.KeepAlive(this);
            }
            /// <summary>
            /// Width-and-height symbols load two ratios, W into symbolRatioByViewScale and H into
            /// symbolRatioByViewScaleH. Other symbols load a single ratio into
            /// symbolRatioByViewScale and leave the H field unchanged. Any text that fails to parse
            /// is replaced with a newly constructed SymbolRatioByViewScale.
            /// </summary>
            private void AcquireDesignSymbolParameters_RatioByViewScale(string previousItemID, PartsItem symbolPartsItem)
            {
                string v;

                if(IsSymbolSizeWH(symbolPartsItem))
                {
                    v = Arg.GetPreviousValue(previousItemID, "SymbolRatioByViewScaleW", symbolPartsItem.GetDesignSymbolRatioByViewScaleW().ToString());

                    if(SymbolRatioByViewScale.TryParse(v, ref symbolRatioByViewScale) == false)
                    {
                        symbolRatioByViewScale = new SymbolRatioByViewScale();
                    }

                    v = Arg.GetPreviousValue(previousItemID, "SymbolRatioByViewScaleH", symbolPartsItem.GetDesignSymbolRatioByViewScaleH().ToString());

                    if(SymbolRatioByViewScale.TryParse(v, ref symbolRatioByViewScaleH) == false)
                    {
                        symbolRatioByViewScaleH = new SymbolRatioByViewScale();
                    }
                }
                else
                {
                    v = Arg.GetPreviousValue(previousItemID, "SymbolRatioByViewScale", symbolPartsItem.GetDesignSymbolRatioByViewScale().ToString());

                    if(SymbolRatioByViewScale.TryParse(v, ref symbolRatioByViewScale) == false)
                    {
                        symbolRatioByViewScale = new SymbolRatioByViewScale();
                    }
                }
            }
            private void AcquireDesignSymbolParameters_ElectricAttribute(string previousItemID, PartsItem symbolPartsItem, PartsItem refPartsItem)
            {
                if(refPartsItem.IsElectricPropertiesEntityType())
                {
                    //電気属性取得
                    ElExtraLength = Arg.GetPreviousValue(previousItemID, "ElExtraLength", symbolPartsItem.GetPropertyValue("ElExtraLength")).ToDouble();
                    UseElLoadCapacityW = Arg.GetPreviousValue(previousItemID, "UseElLoadCapacityW", symbolPartsItem.GetPropertyValue("UseElLoadCapacityW")).ToBoolean();
                    ElLoadCapacityKW = Arg.GetPreviousValue(previousItemID, "ElLoadCapacityKW", symbolPartsItem.GetPropertyValue("ElLoadCapacityKW")).ToDouble();
                    UseElLoadCapacityKVA = Arg.GetPreviousValue(previousItemID, "UseElLoadCapacityKVA", symbolPartsItem.GetPropertyValue("UseElLoadCapacityKVA")).ToBoolean();
                    ElLoadCapacityVA = Arg.GetPreviousValue(previousItemID, "ElLoadCapacityVA", symbolPartsItem.GetPropertyValue("ElLoadCapacityVA")).ToDouble();
                    ElPhase = Arg.GetPreviousValue(previousItemID, "ElPhase", symbolPartsItem.GetPropertyValue("ElPhase"));
                    ElVoltage = Arg.GetPreviousValue(previousItemID, "ElVoltage", symbolPartsItem.GetPropertyValue("ElVoltage")).ToDouble();
                    ElOpeRatedCurrent = Arg.GetPreviousValue(previousItemID, "ElOpeRatedCurrent", symbolPartsItem.GetPropertyValue("ElOpeRatedCurrent")).ToDouble();
                    ElOpeMaxCurrent = Arg.GetPreviousValue(previousItemID, "ElOpeMaxCurrent", symbolPartsItem.GetPropertyValue("ElOpeMaxCurrent")).ToDouble();
                    ElConstructionSection = Arg.GetPreviousValue(previousItemID, "ElConstructionSection", symbolPartsItem.GetPropertyValue("ElConstructionSection"));
                    ElStartMethod = Arg.GetPreviousValue(previousItemID, "ElStartMethod", symbolPartsItem.GetPropertyValue("ElStartMethod"));
                    IsMoveWithElWire = Arg.GetPreviousValue(previousItemID, "MoveWithWire", symbolPartsItem.GetPropertyValue("MoveWithWire")).ToBoolean();
                    // This is the only electric value with an explicit fallback of true when the
                    // property is missing.
                    IsElWireAutoOffset = Arg.GetPreviousValue(previousItemID, "IsAutoOffsetForElectricWire", symbolPartsItem.GetPropertyValue("IsAutoOffsetForElectricWire", true.ToString())).ToBoolean();

                    // The electric tab is inserted just before the lighting tab when that tab is
                    // present. For example, with three pages and the lighting page last, idx is 2.
                    // Otherwise the electric tab is appended. This keeps the lighting page last,
                    // and UpdateTabPageLightDataVisible, which runs later, appends the lighting
                    // page after it.
                    if(tabControlDetail.TabPages.Contains(tabPageElectricProperty) == false)
                    {
                        int idx;

                        if(tabControlDetail.TabPages.Contains(tabPageLightData))
                        {
                            idx = tabControlDetail.TabPages.Count - 1;
                        }
                        else
                        {
                            idx = tabControlDetail.TabPages.Count;
                        }

                        tabControlDetail.TabPages.Insert(idx, tabPageElectricProperty);
                    }
                }
                else
                {
                    tabControlDetail.TabPages.Remove(tabPageElectricProperty);
                }

                GC.KeepAlive(this);
            }
            private void AcquireDesignSymbolParameters_VisibleOption(string previousItemID, PartsItem symbolPartsItem, PartsItem refPartsItem)
            {
                //付記項目
                bool isAvailableAddMark = refPartsItem.IsAddMarkAvailableEntityType();

                // When the reference type does not support add marks, the four values are forced
                // to false and 0 instead of being read, and the add-mark controls are disabled.
                if(isAvailableAddMark)
                {
                    IsAddMark = Arg.GetPreviousValue(previousItemID, "IsAddNote", symbolPartsItem.GetPropertyValue("IsAddNote")).ToBoolean();
                    AddMarkWidthLocation = Arg.GetPreviousValue(previousItemID, "NotePositionX", symbolPartsItem.GetPropertyValue("NotePositionX")).ToDouble();
                    AddMarkHeightLocation = Arg.GetPreviousValue(previousItemID, "NotePositionY", symbolPartsItem.GetPropertyValue("NotePositionY")).ToDouble();
                    AddMarkIsNoPrint = Arg.GetPreviousValue(previousItemID, "IsNoteNoPrint", symbolPartsItem.GetPropertyValue("IsNoteNoPrint")).ToBoolean();
                }
                else
                {
                    IsAddMark = false;
                    AddMarkWidthLocation = 0;
                    AddMarkHeightLocation = 0;
                    AddMarkIsNoPrint = false;
                }

                checkBoxAddMark.Enabled = isAvailableAddMark;
                buttonMarkDetailed.Enabled = isAvailableAddMark;

                bool isAvailBalanceTypeMark = refPartsItem.IsDiffuserWithBoxEntityType();
                // The diffuser-with-box flag is read only for types that support it, and is
                // otherwise forced to false.
                if(isAvailBalanceTypeMark)
                {
                    //ディフューザ用データ
                    IsDiffuserWithBox = Arg.GetPreviousValue(previousItemID, "IsDiffuserWithBox", symbolPartsItem.GetPropertyValue("IsDiffuserWithBox")).ToBoolean();
                }
                else
                {
                    IsDiffuserWithBox = false;
                }

                checkBoxIsDiffuserWithBox.Enabled = isAvailBalanceTypeMark;

                //ディフューザ用マーク
                IsDiffuserMark = Arg.GetPreviousValue(previousItemID, "IsDiffuserMark", symbolPartsItem.GetPropertyValue("IsDiffuserMark")).ToBoolean();
                DiffuserMarkSize = Arg.GetPreviousValue(previousItemID, "DiffuserMarkSize", symbolPartsItem.GetPropertyValue("DiffuserMarkSize")).ToDouble();

                // The stored type packs two flags. Values above 1 turn the balloon off, and an
                // even value sets the draw-mark flag. For example, 0 gives balloon on and draw on,
                // 1 gives balloon on and draw off, 2 gives balloon off and draw on, and 3 gives
                // both off.
                int type = Arg.GetPreviousValue(previousItemID, "DiffuserMarkType", symbolPartsItem.GetPropertyValue("DiffuserMarkType")).ToInt32();
                DiffuserMarkIsBalloon = (type > 1) ? false : true;
                DiffuserMarkDrawMarkFlag = ((~type & 1) != 0) ? true : false;
                DiffuserMarkSeparation = Arg.GetPreviousValue(previousItemID, "DiffuserMarkSeparation", symbolPartsItem.GetPropertyValue("DiffuserMarkSeparation")).ToDouble();
                DiffuserMarkLineThickness = Arg.GetPreviousValue(previousItemID, "DiffuserMarkLineThickness", symbolPartsItem.GetPropertyValue("DiffuserMarkLineThickness")).ToInt16();
                DiffuserMarkAirDirection = Arg.GetPreviousValue(previousItemID, "DiffuserMarkAirDirection", symbolPartsItem.GetPropertyValue("DiffuserMarkAirDirection")).ToEnum<DesignSymbolAirDirection>();

                GC.KeepAlive(this);
            }
            /// <summary>直前の値のクリア</summary>
            /// <param name="arg">コマンド引数</param>
            private void ResetEmergencyLightingPreviousValue(SpotPartsCommandArg arg)
            {
                int i;
                // Uses the ID of the current item, so the keys cleared here match the ones the
                // lighting load reads.
                string id = GetPreviousItemID();

                //一度電灯を類を選択して選択肢を有功にした後に、電灯以外の器具をし展界しパーツ部材を登録すると前回値が残るのでここでクリアする。
                //電灯かどうかで「前回値をクリア」と「前回値を取得」を切り替える処理がコードが複雑になりするのでここでクリア
                arg.ResetPreviousValue(id, "Lp_EmergencyLighting.Illuminance");

                int number;
                string val;
                string key;

                key = "Lp_EmergencyLighting.Count";
                // The count is read before its key is reset because it says how many indexed
                // entries exist. Reversing these two lines would leave the indexed entries behind.
                val = arg.GetPreviousValue(id, key, "");
                arg.ResetPreviousValue(id, key);

                number = 0;
                // For example, a stored count of "3" resets the keys Lp_EmergencyLighting0,
                // Lp_EmergencyLighting1 and Lp_EmergencyLighting2. An empty or non-numeric count
                // clears only the illuminance and count keys.
                if(!string.IsNullOrEmpty(val) && int.TryParse(val, out number))
                {
                    for(i = 0; i < number; i++)
                    {
                        arg.ResetPreviousValue(id, "Lp_EmergencyLighting" + i.ToString());
                    }

                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
            /// <summary>リストの選択が変わったとき</summary>
            private void ListView_SelectedIndexChanged(object sender, EventArgs e)
            {
                // All four menu items are disabled first and enabled again only when a row is
                // selected.
                toolStripMenuItemCopy.Enabled = false;
                toolStripMenuItemMove.Enabled = false;
                toolStripMenuItemDelete.Enabled = false;
                toolStripMenuItemEdit.Enabled = false;

                if(listView.SelectedItems.Count == 0)
                {
                    // NoChangedListViewSelectedIndex suppresses the follow-up
                    // ChangedListViewSelectedIndex call in both branches.
                    if(!NoChangedListViewSelectedIndex)
                    {
                        ChangedListViewSelectedIndex();
                    }
                }
                else
                {
                    if(listView.SelectedIndices.Count > 0)
                    {
                        listView.EnsureVisible(listView.SelectedIndices[0]);
                    }

                    string itemName = listView.SelectedItems[0].Text;

                    toolStripMenuItemCopy.Enabled = true;
                    toolStripMenuItemMove.Enabled = true;
                    toolStripMenuItemDelete.Enabled = true;
                    toolStripMenuItemEdit.Enabled = true;

                    // A change is detected by comparing row text with itemNameBefore, not by
                    // index. Selecting another row with the same text therefore does not store the
                    // index or reset the matrix.
                    if(itemName != itemNameBefore)
                    {
                        // Outside edit mode, the selected row index is saved in Parameters under
                        // the list's key followed by ".SymbolIndex".
                        if(!Arg.IsEdit)
                        {
                            Parameters.set_Int32(Arg.ParametersKeyList + ".SymbolIndex", listView.SelectedIndices[0]);
                        }

                        itemNameBefore = itemName;

                        ResetMatrix();
                    }

                    if(!NoChangedListViewSelectedIndex)
                    {
                        ChangedListViewSelectedIndex();
                    }
                }
            }
            /// <summary>
            /// A left double-click on a row that resolves to a parts item sets the parent form's
            /// DialogResult to OK.
            /// </summary>
            private void ListView_MouseDoubleClick(object sender, MouseEventArgs e)
            {
                if(GetPartsItem() != null)
                {
                    if(e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        ParentForm.DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                }

                GC.KeepAlive(this);
            }
            private void ListView_RowsMoveInserted(object sender, ListViewRowsMoveInsertEventArgs e)
            {
                // Only single-row drags are handled. Multi-row moves are ignored.
                if(e.RowIndexes.Length != 1)
                {
                    GC.KeepAlive(this);

                    return;
                }

                int moveRowIndex = e.RowIndexes[0];
                int targetRowIndex = e.TargetRowIndex;
                SpotPartsTree tlTree = Arg.SelectTreeList; //移動対象のTreeList
                int treeItemCount = tlTree.TreeItemCount;

                // Moving a row downward shifts the later rows up once the source row is removed,
                // so the target index and the item count are both reduced by one. For example,
                // with 5 items, moving row 1 to target 4 gives target 3 and count 4. The row is
                // removed and then inserted at 3, which places it just before the original row 4.
                if(moveRowIndex < targetRowIndex)
                {
                    targetRowIndex--;
                    treeItemCount--;
                }

                // Rows at or past the tree item count are not tree items, so a source in that
                // range is rejected. A target past the count is rejected as well.
                if(moveRowIndex >= treeItemCount)
                {
                    GC.KeepAlive(this);

                    return;
                }

                if(targetRowIndex > treeItemCount)
                {
                    GC.KeepAlive(this);

                    return;
                }

                //ツリーアイテム ／ 移動対象となったアイテム
                SpotPartsTreeItem moveTreeItem = tlTree.get_TreeItem(moveRowIndex);

                // The item is removed before it is inserted, which is what the index adjustment
                // above assumes.
                tlTree.RemoveTreeItem(moveTreeItem);
                tlTree.InsertTreeItem(targetRowIndex, moveTreeItem);

                // The row's position has changed, so the up and down buttons are recomputed from
                // the current selection.
                ChangedEnabledDesignSymbolCtrlUpDownButton();
            }
            /// <summary>
            /// The view choice, the hidden checkbox and a resize of the preview box all redraw the
            /// double-type preview, unless skipEvent is set.
            /// </summary>
            private void ValueBoxView_SelectedIndexChanged(object sender, EventArgs e)
            {
                if(!skipEvent)
                {
                    DisplayDesignSymbolDoubleTypePreview();
                }
            }
            private void CheckBoxHidden_CheckedChanged(object sender, EventArgs e)
            {
                if(!skipEvent)
                {
                    DisplayDesignSymbolDoubleTypePreview();
                }
            }
            private void PictureBoxImg2_SizeChanged(object sender, EventArgs e)
            {
                if(!skipEvent)
                {
                    DisplayDesignSymbolDoubleTypePreview();
                }
            }
            private void ContextMenuStripDesignSymbol_Opening(object sender, System.ComponentModel.CancelEventArgs e)
            {
                //「移動」「削除」メニューはフォルダカスタムモードのときのみ表示する
                toolStripMenuItemMove.Visible = Arg.IsFolderCustomMode;
                toolStripMenuItemDelete.Visible = Arg.IsFolderCustomMode;
                GC.KeepAlive(this);
            }
    }
}
