/*
 * Loads the symbol editor's fields from facility entities and supplies this control's
 * SpotPartsControl overrides. SetEditDataBaseEntity_MachineOrUserPart fills the aggregate group
 * values and, for luminaires, the light panel, reading each property from the entity and falling
 * back to the symbol parts item's value. SetEditDataSubEntity then compares another entity with
 * what the control already holds. Where a value differs, it blanks the field, unchecks it or sets
 * it to indeterminate, and records the key in Arg.EditCheckDataKeys so later entities skip that
 * comparison. View-scale ratios are kept in symbolRatioByViewScale and symbolRatioByViewScaleH.
 * The first entity with ratios assigns them, and each later one merges through
 * SetEditDataSubEntity_MergeSymbolRatioByViewScale, which marks mismatched ratios with -1.
 */
using System;
using System.Windows.Forms;

using PartsItem     = ValleLia.Databases.PartsItem;

using StringCollection = ValleLia.Tools.StringCollection;
using SymbolRatioByViewScale = ValleLia.Tools.SymbolRatioByViewScale;

using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// 記号選択コントロールです。
  /// </summary>
  public partial class DesignSymbolCtrl : SpotPartsControl,
    ValleLia.Forms.IMoveFocusByEnterKey
  {
    /// <summary>
    /// 図記号（実体）のエディタ情報をセットします。
    /// </summary>
    /// <param name="fEntity">図記号（実体）データ</param>
    /// <param name="symbolPartsItem">元として使用する部材</param>
    /// <param name="isLuminaire">器具であるか</param>
    void SetEditDataBaseEntity_MachineOrUserPart(FacilityEntity fEntity, PartsItem symbolPartsItem, ref bool isLuminaire)
    {
      // Each aggregate value comes from the entity, with the parts item's value of the same key
      // passed as the default. An entity value therefore overrides the parts item, and the parts
      // item supplies anything the entity lacks.
      this.AggregateGroupKey = fEntity.GetPropertyValue("AggregateGroupKey", symbolPartsItem.GetPropertyValue("AggregateGroupKey"));
      this.AggregateGroup1 = fEntity.GetPropertyValue("AggregateGroup1", symbolPartsItem.GetPropertyValue("AggregateGroup1"));
      this.AggregateGroup2 = fEntity.GetPropertyValue("AggregateGroup2", symbolPartsItem.GetPropertyValue("AggregateGroup2"));
      this.AggregateGroup3 = fEntity.GetPropertyValue("AggregateGroup3", symbolPartsItem.GetPropertyValue("AggregateGroup3"));

      // The light panel is cleared before the luminaire test, so a part that is not a luminaire
      // leaves it empty. The caller learns the result through the ref isLuminaire flag.
      this.lightPanel.Clear();
      // This is an exact, case-sensitive string comparison against the aggregate group key just
      // read, so only the value "Luminaire" counts.
      isLuminaire = (this.AggregateGroupKey == "Luminaire");
      if(isLuminaire)
      {
        // 照明データ
        this.lightPanel.UniqueKey = fEntity.GetPropertyValue("Lp_Key", symbolPartsItem.GetPropertyValue("Lp_Key"));
        // The header name is assigned only when non-empty, so an empty value keeps whatever Clear
        // left in the panel.
        string name1 = fEntity.GetPropertyValue("Lp_H_Name", symbolPartsItem.GetPropertyValue("Lp_H_Name"));
        if (!string.IsNullOrEmpty(name1))
        {
          this.lightPanel.H_Name = name1;
        }
        // Same rule as the header name: an empty Lp_Name1 does not overwrite the panel's cleared
        // value.
        string name = fEntity.GetPropertyValue("Lp_Name1", symbolPartsItem.GetPropertyValue("Lp_Name1"));
        if (!string.IsNullOrEmpty(name))
        {
          this.lightPanel.Name1 = name;
        }

        // Numeric light data is read as strings with the same entity-then-parts-item fallback,
        // then converted with StringConvert into the panel's double or int properties.
        this.lightPanel.Flux1 = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("Lp_Flux1", symbolPartsItem.GetPropertyValue("Lp_Flux1")));
        this.lightPanel.N1 = ValleLia.Math.StringConvert.ToInt32(fEntity.GetPropertyValue("Lp_N1", symbolPartsItem.GetPropertyValue("Lp_N1")));
        this.lightPanel.Maint = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("Lp_Maint", symbolPartsItem.GetPropertyValue("Lp_Maint")));
        this.lightPanel.LampColor = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("Lp_Lamp_Color", symbolPartsItem.GetPropertyValue("Lp_Lamp_Color")));
        this.lightPanel.Wat = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("Lp_Wat", symbolPartsItem.GetPropertyValue("Lp_Wat")));
        this.lightPanel.SunpoD = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("Lp_Sunpo_D", symbolPartsItem.GetPropertyValue("Lp_Sunpo_D")));
        this.lightPanel.SunpoW = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("Lp_Sunpo_W", symbolPartsItem.GetPropertyValue("Lp_Sunpo_W")));
        this.lightPanel.SunpoH = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("Lp_Sunpo_H", symbolPartsItem.GetPropertyValue("Lp_Sunpo_H")));
        this.lightPanel.Maker = fEntity.GetPropertyValue("Lp_Maker", symbolPartsItem.GetPropertyValue("Lp_Maker"));

        UtilizationFactor utilFactor;
        // The utilization factor is loaded only when the entity itself carries Lp_UtilFactor; the
        // parts item alone is not enough. Otherwise the panel's factor is set to null.
        if (fEntity.ContainsProperty("Lp_UtilFactor"))
        {
          // The parts item's factor, or an empty UtilizationFactor when it has none, is turned
          // into a string so it can serve as the default that UtilizationFactor.Parse reads back.
          utilFactor = symbolPartsItem.GetDesignSymbolUtilizationFactor();
          if (utilFactor == null)
            utilFactor = new UtilizationFactor();
          string utilFormat = utilFactor.ToString();
          this.lightPanel.UtilFactor = UtilizationFactor.Parse(fEntity.GetPropertyValue("Lp_UtilFactor", utilFormat));
        }
        else
        {
          this.lightPanel.UtilFactor = null;
        }

        string protect;
        // The protect flag defaults to the parts item's value when it has the key, otherwise to
        // true.ToString(), which is "True". Without either source the data is treated as
        // protected.
        if (symbolPartsItem.ContainsProperty("Lp_ProtectData"))
        {
          protect = symbolPartsItem.GetPropertyValue("Lp_ProtectData");
        }
        else
        {
          protect = true.ToString();
        }

        // The entity's own Lp_ProtectData still wins over the default chosen above before
        // conversion to bool.
        this.lightPanel.ProtectData = ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue("Lp_ProtectData", protect));
        this.lightPanel.AttachmentAngle = ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("AttachmentAngle", symbolPartsItem.GetPropertyValue("AttachmentAngle")));

        // The emergency-lighting count is read from the entity only, with no parts item fallback.
        // A count of 0 still builds an empty list with an illuminance, and only a negative count
        // leaves the data null.
        int cnt = ValleLia.Math.StringConvert.ToInt32(fEntity.GetPropertyValue("Lp_EmergencyLighting.Count"));
        if (0 <= cnt)
        {
          EmergencyLightingItemList items = symbolPartsItem.GetDesignSymbolEmergencyLightingData();
          EmergencyLightingItemList itemslist = new EmergencyLightingItemList();

          // Each entry is read from "Lp_EmergencyLighting0", "Lp_EmergencyLighting1" and so on.
          // For example, with cnt 2 and a parts item list of one item, entry 0 defaults to
          // items[0].ToString() and entry 1 defaults to "".
          for (int i = 0; i < cnt; i++)
          {
            string itemValue;
            if (items != null && i < items.Count)
              itemValue = items[i].ToString();
            else
              itemValue = "";

            // Entries whose Parse result is null are dropped, so the resulting list can be shorter
            // than cnt.
            EmergencyLightingItem item = EmergencyLightingItem.Parse(fEntity.GetPropertyValue("Lp_EmergencyLighting" + i.ToString(), itemValue));
            if (item != null)
              itemslist.Add(item);
          }

          // The illuminance defaults to the parts item list's value, or "0" when the parts item
          // has no emergency-lighting data. An entity value still overrides it.
          string strIlluminance;
          if (items != null)
            strIlluminance = items.Illuminance.ToString();
          else
            strIlluminance = "0";

          itemslist.Illuminance = StringConvert.ToSingle(fEntity.GetPropertyValue("Lp_EmergencyLighting.Illuminance", strIlluminance));
          this.lightPanel.EmergencyLightingData = itemslist;
        }
        else
        {
          this.lightPanel.EmergencyLightingData = null;
        }
      }
    }


    /// <summary>
    /// 図記号（実体）のエディタ情報をセットします。
    /// </summary>
    /// <param name="fEntity">図記号（実体）データ</param>
    void SetEditDataSubEntity(FacilityEntity fEntity)
    {
      // Only entities implementing IUseSymbolRatioByViewScale contribute view-scale ratios; the
      // others skip straight to the field comparisons.
      IUseSymbolRatioByViewScale useSize = fEntity as IUseSymbolRatioByViewScale;
      if (useSize != null)
      {
        double scale = fEntity.SingleScale;
        // The viewport factor stays 1.0 when there is no current viewport. Otherwise it is the
        // entity's single scale for that viewport's ID.
        double viewportRatio = 1.0;
        if (Arg.Command.CurrentViewport != null)
          viewportRatio = fEntity.get_SingleScale(Arg.Command.CurrentViewport.ViewportID);

        if (fEntity.EnablePropertySingleSizeAxis)
        {
          // 幅方向。
          SymbolRatioByViewScale sbvWidth = useSize.SymbolRatioByViewScaleW.Clone();
          // Worked case: SingleScale 2, viewport ratio 0.5 and SingleScaleW 3 scale the width
          // ratios by 0.5 × 2 × 3 = 3.0. Height uses the same base, 1.0, times SingleScaleH.
          double scaleW = viewportRatio * scale;
          sbvWidth.Scale(scaleW * fEntity.SingleScaleW);
          // The first entity with ratios becomes the held value. Later entities are merged key by
          // key so that mismatches show up as -1.
          if (this.symbolRatioByViewScale == null)
            this.symbolRatioByViewScale = sbvWidth;
          else
            this.SetEditDataSubEntity_MergeSymbolRatioByViewScale("W", sbvWidth);

          // 高さ方向。
          SymbolRatioByViewScale sbvHeight = useSize.SymbolRatioByViewScaleH.Clone();
          sbvHeight.Scale(scaleW * fEntity.SingleScaleH);
          if (this.symbolRatioByViewScaleH == null)
            this.symbolRatioByViewScaleH = sbvHeight;
          else
            this.SetEditDataSubEntity_MergeSymbolRatioByViewScale("H", sbvHeight);
        }
        else
        {
          // In single-axis mode only symbolRatioByViewScale is used, merged under the empty scale
          // key; symbolRatioByViewScaleH is left as it is.
          SymbolRatioByViewScale sbv = useSize.SymbolRatioByViewScale.Clone();
          sbv.Scale(viewportRatio * scale);
          if (this.symbolRatioByViewScale == null)
            this.symbolRatioByViewScale = sbv;
          else
            this.SetEditDataSubEntity_MergeSymbolRatioByViewScale("", sbv);
        }
      }

      /* 集合表記入力コンポーネントの初期化 */
      if (!Arg.EditCheckDataKeys.Contains("NonAggregate"))
        if (this.Aggregate != !fEntity.NonAggregate)
        {
          // Aggregate is compared with the inverse of the entity's NonAggregate. On a mismatch
          // both radio buttons are unchecked to show a mixed selection, and the key is recorded so
          // no later entity compares it again.
          this.radioButtonAggregate.Checked = false;
          this.radioButtonNonAggregate.Checked = false;
          Arg.EditCheckDataKeys.Add("NonAggregate");
        }
      if (!Arg.EditCheckDataKeys.Contains("AggregateGroupKey"))
      {
        // Unlike the base-entity load, these comparisons read the entity's property with no parts
        // item fallback. A mismatch empties the field and records its key.
        if (this.AggregateGroupKey != fEntity.GetPropertyValue("AggregateGroupKey"))
        {
          this.AggregateGroupKey = "";
          Arg.EditCheckDataKeys.Add("AggregateGroupKey");
        }
      }
      if (!Arg.EditCheckDataKeys.Contains("AggregateGroup1"))
      {
        if (this.AggregateGroup1 != fEntity.GetPropertyValue("AggregateGroup1"))
        {
          this.AggregateGroup1 = "";
          Arg.EditCheckDataKeys.Add("AggregateGroup1");
        }
      }
      if (!Arg.EditCheckDataKeys.Contains("AggregateGroup2"))
      {
        if (this.AggregateGroup2 != fEntity.GetPropertyValue("AggregateGroup2"))
        {
          this.AggregateGroup2 = "";
          Arg.EditCheckDataKeys.Add("AggregateGroup2");
        }
      }
      if (!Arg.EditCheckDataKeys.Contains("AggregateGroup3"))
      {
        if (this.AggregateGroup3 != fEntity.GetPropertyValue("AggregateGroup3"))
        {
          this.AggregateGroup3 = "";
          Arg.EditCheckDataKeys.Add("AggregateGroup3");
        }
      }

      /* 名称入力コンポーネントの初期化 */
      if (!Arg.EditCheckDataKeys.Contains("名称"))
      {
        // The part name and type number follow the same rule: differing values blank the text and
        // mark the key as mixed.
        if (this.PartsName != fEntity.GetPropertyValue("名称"))
        {
          this.PartsName = "";
          Arg.EditCheckDataKeys.Add("名称");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("型番"))
      {
        if (this.TypeNumber != fEntity.GetPropertyValue("型番"))
        {
          this.TypeNumber = "";
          Arg.EditCheckDataKeys.Add("型番");
        }
      }

      /* 計画書：照明記号（表記＆物体サイズ記号）入力コンポーネントの初期化 */
      if (fEntity.AggregateGroupKey == "Luminaire")
      {
        // Luminaire panel comparison is delegated to SpotPartsCtrlTree.SetEditDataLightPanel
        // together with Arg. The test uses the entity's AggregateGroupKey property, not
        // GetPropertyValue.
        SpotPartsCtrlTree.SetEditDataLightPanel(Arg, this.lightPanel, fEntity);
      }
      if (!Arg.EditCheckDataKeys.Contains("電気_配線余長"))
      {
        // The extra wiring length is compared as a double after conversion, not as text. A
        // mismatch blanks the value box.
        if (this.ElExtraLength != ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("電気_配線余長")))
        {
          this.valueBoxElExtraLength.Value = "";
          Arg.EditCheckDataKeys.Add("電気_配線余長");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("UseElLoadCapacityW"))
      {
        // When the W flag differs, the combo box and its backing field both go to -1. The kW box
        // is also blanked and its key is recorded, so the kW comparison that follows is skipped
        // because a mixed flag makes the value mixed too.
        if (this.UseElLoadCapacityW != ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue("UseElLoadCapacityW")))
        {
          this.flatComboBoxUseElLoadCapacityW.Selected = -1;
          this.flatComboBoxUseElLoadCapacityW_Selected = -1;
          Arg.EditCheckDataKeys.Add("UseElLoadCapacityW");
          this.valueBoxElLoadCapacityKW.Value = "";
          if (!Arg.EditCheckDataKeys.Contains("電気_負荷容量[kW]"))
            Arg.EditCheckDataKeys.Add("電気_負荷容量[kW]");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("電気_負荷容量[kW]"))
      {
        // This is reached only when the flag matched, or when an earlier entity did not already
        // mark kW as mixed.
        if (this.ElLoadCapacityKW != ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("電気_負荷容量[kW]")))
        {
          this.valueBoxElLoadCapacityKW.Value = "";
          Arg.EditCheckDataKeys.Add("電気_負荷容量[kW]");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("UseElLoadCapacityKVA"))
      {
        // The VA side mirrors the W side: a mixed KVA flag resets its combo box to -1, blanks the
        // VA box and marks the VA key as well.
        if (this.UseElLoadCapacityKVA != ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue("UseElLoadCapacityKVA")))
        {
          this.flatComboBoxUseElLoadCapacityKVA.Selected = -1;
          this.flatComboBoxUseElLoadCapacityKVA_Selected = -1;
          Arg.EditCheckDataKeys.Add("UseElLoadCapacityKVA");
          this.valueBoxElLoadCapacityVA.Value = "";
          if (!Arg.EditCheckDataKeys.Contains("電気_負荷容量[VA]"))
            Arg.EditCheckDataKeys.Add("電気_負荷容量[VA]");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("電気_負荷容量[VA]"))
      {
        if (this.ElLoadCapacityVA != ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("電気_負荷容量[VA]")))
        {
          this.valueBoxElLoadCapacityVA.Value = "";
          Arg.EditCheckDataKeys.Add("電気_負荷容量[VA]");
        }
      }

      // The phase is compared as a string, unlike the numeric electrical values around it.
      if (!Arg.EditCheckDataKeys.Contains("電気_相"))
      {
        if (this.ElPhase != fEntity.GetPropertyValue("電気_相"))
        {
          this.valueBoxElPhase.Value = "";
          Arg.EditCheckDataKeys.Add("電気_相");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("電気_電圧[V]"))
      {
        if (this.ElVoltage != ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("電気_電圧[V]")))
        {
          this.valueBoxElVoltage.Value = "";
          Arg.EditCheckDataKeys.Add("電気_電圧[V]");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("電気_運転時の定格電流[A]"))
      {
        if (this.ElOpeRatedCurrent != ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("電気_運転時の定格電流[A]")))
        {
          this.valueBoxElOpeRatedCurrent.Value = "";
          Arg.EditCheckDataKeys.Add("電気_運転時の定格電流[A]");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("電気_運転時の最大電流[A]"))
      {
        if (this.ElOpeMaxCurrent != ValleLia.Math.StringConvert.ToDouble(fEntity.GetPropertyValue("電気_運転時の最大電流[A]")))
        {
          this.valueBoxElOpeMaxCurrent.Value = "";
          Arg.EditCheckDataKeys.Add("電気_運転時の最大電流[A]");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("電気_始動方式_工事区分"))
      {
        if (this.ElConstructionSection != fEntity.GetPropertyValue("電気_始動方式_工事区分"))
        {
          this.valueBoxElConstructionSection.Value = "";
          Arg.EditCheckDataKeys.Add("電気_始動方式_工事区分");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("電気_始動方式"))
      {
        if (this.ElStartMethod != fEntity.GetPropertyValue("電気_始動方式"))
        {
          this.valueBoxElStartMethod.Value = "";
          Arg.EditCheckDataKeys.Add("電気_始動方式");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("電気_移動方法"))
      {
        if (this.IsMoveWithElWire != ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue("電気_移動方法")))
        {
          // Differing boolean settings are shown with CheckState.Indeterminate instead of
          // blanking, and the key is recorded as with the other fields.
          this.checkBoxMoveWithWire.CheckState = CheckState.Indeterminate;
          Arg.EditCheckDataKeys.Add("電気_移動方法");
        }
      }

      if (!Arg.EditCheckDataKeys.Contains("電気_自動オフセット"))
      {
        if (this.IsElWireAutoOffset != ValleLia.Math.StringConvert.ToBoolean(fEntity.GetPropertyValue("電気_自動オフセット")))
        {
          this.checkBoxIsAutoOffsetForElectricWire.CheckState = CheckState.Indeterminate;
          Arg.EditCheckDataKeys.Add("電気_自動オフセット");
        }
      }
    }


    /// <summary>
    /// 図記号（実体）のエディタ情報をセットします。
    /// </summary>
    /// <param name="scaleKey">縮尺キー</param>
    /// <param name="entitySymbolRatioByViewScale">設定済みの図記号情報</param>
    void SetEditDataSubEntity_MergeSymbolRatioByViewScale(string scaleKey, SymbolRatioByViewScale entitySymbolRatioByViewScale)
    {
      // "H" selects the height ratios; any other key, including "W" and "", selects
      // symbolRatioByViewScale. The key is still part of each recorded name, so "W" and "" keep
      // separate mixed markers.
      SymbolRatioByViewScale symbolRatioByViewScale;
      if (scaleKey == "H")
        symbolRatioByViewScale = this.symbolRatioByViewScaleH;
      else
        symbolRatioByViewScale = this.symbolRatioByViewScale;
      // Callers assign the field before they ever call this method, so the null guard only
      // protects against direct misuse.
      if (symbolRatioByViewScale != null)
      {
        // Each ratio is checked on its own. For example, with a held Ratio10 of 1.0 and an entity
        // Ratio10 of 1.5, the held value becomes -1 and "SymbolRatioByViewScaleW.Ratio10" is
        // recorded so later entities leave it at -1.
        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio10"))
          if (symbolRatioByViewScale.Ratio10 != entitySymbolRatioByViewScale.Ratio10)
          {
            symbolRatioByViewScale.Ratio10 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio10");
          }

        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio20"))
          if (symbolRatioByViewScale.Ratio20 != entitySymbolRatioByViewScale.Ratio20)
          {
            symbolRatioByViewScale.Ratio20 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio20");
          }

        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio30"))
          if (symbolRatioByViewScale.Ratio30 != entitySymbolRatioByViewScale.Ratio30)
          {
            symbolRatioByViewScale.Ratio30 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio30");
          }

        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio50"))
          if (symbolRatioByViewScale.Ratio50 != entitySymbolRatioByViewScale.Ratio50)
          {
            symbolRatioByViewScale.Ratio50 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio50");
          }

        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio100"))
          if (symbolRatioByViewScale.Ratio100 != entitySymbolRatioByViewScale.Ratio100)
          {
            symbolRatioByViewScale.Ratio100 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio100");
          }

        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio200"))
          if (symbolRatioByViewScale.Ratio200 != entitySymbolRatioByViewScale.Ratio200)
          {
            symbolRatioByViewScale.Ratio200 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio200");
          }

        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio300"))
          if (symbolRatioByViewScale.Ratio300 != entitySymbolRatioByViewScale.Ratio300)
          {
            symbolRatioByViewScale.Ratio300 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio300");
          }

        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio400"))
          if (symbolRatioByViewScale.Ratio400 != entitySymbolRatioByViewScale.Ratio400)
          {
            symbolRatioByViewScale.Ratio400 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio400");
          }

        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio500"))
          if (symbolRatioByViewScale.Ratio500 != entitySymbolRatioByViewScale.Ratio500)
          {
            symbolRatioByViewScale.Ratio500 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio500");
          }

        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".Ratio600"))
          if (symbolRatioByViewScale.Ratio600 != entitySymbolRatioByViewScale.Ratio600)
          {
            symbolRatioByViewScale.Ratio600 = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".Ratio600");
          }

        // RatioOther follows the same rule as the fixed scale ratios above it.
        if (!Arg.EditCheckDataKeys.Contains("SymbolRatioByViewScale" + scaleKey + ".RatioOther"))
          if (symbolRatioByViewScale.RatioOther != entitySymbolRatioByViewScale.RatioOther)
          {
            symbolRatioByViewScale.RatioOther = -1;
            Arg.EditCheckDataKeys.Add("SymbolRatioByViewScale" + scaleKey + ".RatioOther");
          }
      }
    }

#region SpotPartsControlのオーバーライド。
    /// <summary>
    /// 非集合表記の属性値を返します。
    /// </summary>
    /// <returns>非集合属性値項目の値</returns>
    public override string GetNonAggregate()
    {
      // With no parts item the attribute is empty. Otherwise the value is the inverse of
      // Aggregate: "FALSE" when aggregate and "TRUE" when not, because it answers the
      // non-aggregate question.
      if (this.GetPartsItem() == null)
        return "";

      string mode;
      if (this.Aggregate)
        mode = "FALSE";
      else
        mode = "TRUE";
      return mode;
    }


    /// <summary>
    /// [パラメータ]ボタンを押下された場合の処理です。このコントロールでは何も行いません。
    /// </summary>
    /// <param name="prmKey">登録パラメータ値のキー</param>
    public override void AcquireParameters(string prmKey)
    {
    }


    /// <summary>
    /// [パラメータ登録]ボタンを押下された場合の処理です。このコントロールでは何も行いません。
    /// </summary>
    /// <param name="prmKey">登録パラメータ値のキー</param>
    public override void UpdateParameters(string prmKey)
    {
    }


    /// <summary>
    /// 入力された値の完全性をチェックし、確定処理に先立ち問題点の一覧を返します。
    /// </summary>
    /// <returns>問題点の説明文字列</returns>
    public override StringCollection IsValid()
    {
      /* 基本チェック */
      StringCollection e = new StringCollection();
      // The only check is that a parts item is selected. An empty collection means the input
      // passes.
      if (this.GetPartsItem() == null)
        e.Add("記号が選択されていません。");

      return e;
    }


    /// <summary>
    /// シングルタイプを取得します。
    /// </summary>
    /// <returns>シングルタイプ</returns>
    public override SpotPartsCommandArg.SingleTypes GetSingleType()
    {
      // This control always reports the Single type.
      return SpotPartsCommandArg.SingleTypes.Single;
    }


    /// <summary>
    /// デフォルト行列を返却します。
    /// </summary>
    /// <returns>デフォルト行列</returns>
    public override Matrix GetDefaultMatrix()
    {
      // This uses the selected symbol parts item rather than GetPartsItem. With nothing selected
      // it returns the identity matrix instead of null.
      PartsItem partsItem = this.GetSelectedSymbolPartsItem();
      if (partsItem == null)
        return Matrix.Identity;

      return partsItem.GetDesignSymbolDefaultMatrix();
    }
#endregion
  }
}
