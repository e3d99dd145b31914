/*
 * Turns a diffuser into rows for the aggregate tables, and copies, loads and saves its
 * diffuser-specific state. Each GetAggregateData method returns null unless the diffuser kind and
 * its display properties match. Otherwise it fills one AggregateDataPipeDuct with layer, floor,
 * purpose, item, size, zone, ID and insulation data, and a quantity of one. Clone builds an empty
 * Diffuser and fills it through Copy, which runs the base copy before the fields defined here.
 * Read and Write use the same key names, and each calls the base class first.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility {
  public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser {

    #region 集計表データ作成

    /// <summary>ボックスの情報</summary>
    public AggregateData GetAggregateDataBox(AggregateArg arg) {
      // Stays null, and null is returned, when the diffuser is not one of the five box-bearing
      // kinds or when "ボックスの表示" does not convert to true.
      AggregateDataPipeDuct aggregateData = null;
      if (IsAnemo() || IsPan() || IsRegister() || IsLinear() || IsSmoke()) {
        if (StringConvert.ToBoolean(GetPropertyValue("ボックスの表示"))) {
          aggregateData = new AggregateDataPipeDuct() {
            GroupKey = AggregateGroupKey,
            AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey),
          };
          #region 当該エンティティにレイヤ情報のみ付与
          // The layer name is left empty when LayerID matches no layer.
          Layer layer = this.FindLayer(LayerID);
          string layerName = "";
          if (layer != null) {
            layerName = layer.Name;
          }
          aggregateData.Layer = layerName;
          #endregion

          #region 集計用フロア番号
          aggregateData.Floor = BaseFloorAggregate;
          #endregion

          #region 用途区分
          // The purpose is fetched once and reused by the four purpose sections below. When it is
          // null, both display fields read "未設定", the grouping key is empty and the order is 0.
          Purpose purpose = GetPurpose();
          string systemPurpose;
          if (purpose is null) {
            systemPurpose = "未設定";
          } else {
            systemPurpose = purpose.DisplayPurposeType;
          }
          aggregateData.SystemPurpose = systemPurpose;
          #endregion

          #region 用途
          string purpose_ = "";
          if (purpose is null) {
            purpose_ = "未設定";
          } else {
            purpose_ = purpose.Name;
          }
          aggregateData.Purpose = purpose_;
          #endregion
          #region 用途キー　グルーピング用
          // The grouping key joins category and purpose type with a pipe, so category "A" and type
          // "B" give "A|B", and rows with the same pair share a key.
          string purposeKey = "";
          if (purpose is null) {
            purposeKey = "";
          } else {
            purposeKey = purpose.Category + "|" + purpose.PurposeType;
          }
          aggregateData.PurposeKey = purposeKey;
          #endregion

          #region 用途並び順 グルーピング用
          // The sort position comes from the application-wide purpose list, looked up by category
          // and type.
          int purposeKeyOrder = 0;
          if (purpose is null) {
            purposeKeyOrder = 0;
          } else {
            purposeKeyOrder = Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
          }
          aggregateData.PurposeOrder = purposeKeyOrder;
          #endregion
          #region アイテム区分、サイズ
          string ductData = "";
          ductData = GetPurposeCode();
          if (0 < ductData.Length) { // 名称の先頭に記号が設定されているときは半角スペースを区切りとする
            ductData += " ";
          }
          // The thickness appears in the label only when it is above zero. A purpose code "SA" and
          // 25 give "SA ボックス(内貼り 25mm)", while 0 or a negative value gives "SA ボックス(保温なし)".
          if (0d < InsulationThickness) {
            aggregateData.Item = ductData + "ボックス(内貼り " + InsulationThickness + "mm)";
          } else {
            aggregateData.Item = ductData + "ボックス(保温なし)";
          }
          // Register and smoke kinds use their face sizes with the box height, linear kinds use
          // box width and length, and the remaining anemo and pan kinds use the box's own three
          // sizes. Every form ends in H, so 300, 300 and 250 give "300×300×250H".
          if (IsRegister() || IsSmoke()) {
            aggregateData.Size = GetPropertyValue("縦サイズ") + "×" + GetPropertyValue("横サイズ") + "×" + GetPropertyValue("ボックス高さ") + "H";
          } else {
            if (IsLinear()) {
              aggregateData.Size = GetPropertyValue("ボックスの幅") + "×" + GetPropertyValue("長さ") + "×" + GetPropertyValue("ボックス高さ") + "H";
            } else {
              aggregateData.Size = GetPropertyValue("ボックス縦サイズ") + "×" + GetPropertyValue("ボックス横サイズ") + "×" + GetPropertyValue("ボックス高さサイズ") + "H";
            }
          }
          #region 水量データ
          SetAggregateCustomPropertyZoneData(arg, aggregateData);
          #endregion

          #region アイテムID
          aggregateData.FullID = PartsID.FullID;
          #endregion

          #region 配管保温材
          aggregateData.Insulation = GetAggregateInsulation();
          #endregion
          #endregion
          #region 数量
          // Each call yields a row for exactly one piece.
          aggregateData.Value = 1;
          #endregion
        }
      }
      // Keeps this instance reachable until every property read above has finished.
      GC.KeepAlive(this);
      return aggregateData;
    }
    /// <summary>ネックの情報</summary>
    public AggregateData GetAggregateDataNeck(AggregateArg arg) {
      AggregateDataPipeDuct aggregateData = null;
      // Neck rows exist only for anemo and pan kinds, and only when both the box and the diffuser
      // display properties convert to true. Otherwise null is returned.
      if (IsAnemo() || IsPan()) {
        if (StringConvert.ToBoolean(GetPropertyValue("ボックスの表示"))
            && StringConvert.ToBoolean(GetPropertyValue("制気口の表示"))) {
          aggregateData = new AggregateDataPipeDuct() {
            GroupKey = AggregateGroupKey,
            AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey),
          };
          #region 当該エンティティにレイヤ情報のみ付与
          Layer layer = this.FindLayer(LayerID);
          string layerName = "";
          if (layer != null) {
            layerName = layer.Name;
          }
          aggregateData.Layer = layerName;
          #endregion

          #region 集計用フロア番号
          aggregateData.Floor = BaseFloorAggregate;
          #endregion

          #region 用途区分
          Purpose purpose = GetPurpose();
          string systemPurpose;
          if (purpose is null) {
            systemPurpose = "未設定";
          } else {
            systemPurpose = purpose.DisplayPurposeType;
          }
          aggregateData.SystemPurpose = systemPurpose;
          #endregion

          #region 用途
          string purpose_ = "";
          if (purpose is null) {
            purpose_ = "未設定";
          } else {
            purpose_ = purpose.Name;
          }
          aggregateData.Purpose = purpose_;
          #endregion
          #region 用途キー　グルーピング用
          string purposeKey = "";
          if (purpose is null) {
            purposeKey = "";
          } else {
            purposeKey = purpose.Category + "|" + purpose.PurposeType;
          }
          aggregateData.PurposeKey = purposeKey;
          #endregion

          #region 用途並び順 グルーピング用
          int purposeKeyOrder = 0;
          if (purpose is null) {
            purposeKeyOrder = 0;
          } else {
            purposeKeyOrder = Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
          }
          aggregateData.PurposeOrder = purposeKeyOrder;
          #endregion
          #region アイテム区分、サイズ
          aggregateData.Item = "短管";
          // The neck size is diameter then length, so 150 and 100 give "150φ×100L".
          aggregateData.Size = GetPropertyValue("ネックの直径") + "φ×" + GetPropertyValue("ネックの長さ") + "L";
          #region 水量データ
          SetAggregateCustomPropertyZoneData(arg, aggregateData);
          #endregion

          #region アイテムID
          aggregateData.FullID = PartsID.FullID;
          #endregion

          #region 配管保温材
          aggregateData.Insulation = GetAggregateInsulation();
          #endregion
          #endregion
          #region 数量
          aggregateData.Value = 1;
          #endregion
        }
      }
      GC.KeepAlive(this);
      return aggregateData;
    }
    /// <summary>チャンバーの情報。ガラリ用のチャンバー情報がある。</summary>
    public AggregateData GetAggregateDataChamber(AggregateArg arg) {
      AggregateDataPipeDuct aggregateData = null;
      // Chamber rows come only from gallery kinds whose "チャンバーの表示" converts to true; every other
      // diffuser returns null.
      if (IsGallery() && StringConvert.ToBoolean(GetPropertyValue("チャンバーの表示"))) {
        aggregateData = new AggregateDataPipeDuct() {
          GroupKey = AggregateGroupKey,
          AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey),
        };
        #region 当該エンティティにレイヤ情報のみ付与
        Layer layer = this.FindLayer(LayerID);
        string layerName = "";
        if (layer != null) {
          layerName = layer.Name;
        }
        aggregateData.Layer = layerName;
        #endregion

        #region 集計用フロア番号
        aggregateData.Floor = BaseFloorAggregate;
        #endregion

        #region 用途区分
        Purpose purpose = GetPurpose();
        string systemPurpose;
        if (purpose is null) {
          systemPurpose = "未設定";
        } else {
          systemPurpose = purpose.DisplayPurposeType;
        }
        aggregateData.SystemPurpose = systemPurpose;
        #endregion

        #region 用途
        string purpose_ = "";
        if (purpose is null) {
          purpose_ = "未設定";
        } else {
          purpose_ = purpose.Name;
        }
        aggregateData.Purpose = purpose_;
        #endregion
        #region 用途キー　グルーピング用
        string purposeKey = "";
        if (purpose is null) {
          purposeKey = "";
        } else {
          purposeKey = purpose.Category + "|" + purpose.PurposeType;
        }
        aggregateData.PurposeKey = purposeKey;
        #endregion

        #region 用途並び順 グルーピング用
        int purposeKeyOrder = 0;
        if (purpose is null) {
          purposeKeyOrder = 0;
        } else {
          purposeKeyOrder = Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
        }
        aggregateData.PurposeOrder = purposeKeyOrder;
        #endregion
        #region アイテム区分、サイズ
        aggregateData.Item = "ガラリチャンバー";
        // The order is length, width, height, so 500, 300 and 200 give "500×300×200H".
        aggregateData.Size = GetPropertyValue("チャンバー長さ") + "×" + GetPropertyValue("チャンバー幅") + "×" + GetPropertyValue("チャンバー高さ") + "H";
        #region 水量データ
        SetAggregateCustomPropertyZoneData(arg, aggregateData);
        #endregion

        #region アイテムID
        aggregateData.FullID = PartsID.FullID;
        #endregion

        #region 配管保温材
        aggregateData.Insulation = GetAggregateInsulation();
        #endregion
        #endregion
        #region 数量
        aggregateData.Value = 1;
        #endregion
      }
      GC.KeepAlive(this);
      return aggregateData;
    }
    #endregion 集計表データ作成
    
    /// <summary>
    /// Creates a default Diffuser and fills it through Copy, so any field handled in Copy is cloned
    /// as well.
    /// </summary>
    public override DbEntity Clone() {
      Diffuser clone = new Diffuser();
      clone.Copy(this);
      return clone;
    }

    /// <summary>プロパティをコピーする</summary>
    public override void Copy(DbEntity sourceEntity) {
      // The base copy runs first. The diffuser fields below are set only when the source is a
      // Diffuser, so any other DbEntity source leaves them as they were.
      base.Copy(sourceEntity);
      if (sourceEntity is Diffuser originalEntity) {
        // A new dictionary is made for the copy so later edits to either entity's hidden-view map
        // do not reach the other. A null map stays null, and an empty one becomes an empty
        // non-null map.
        if (originalEntity.hideCenterLineViews != null) {
          hideCenterLineViews = new Dictionary<uint, bool>();
          if (0 < originalEntity.hideCenterLineViews.Count) {
            foreach (uint key in originalEntity.hideCenterLineViews.Keys) {
              hideCenterLineViews[key] = originalEntity.hideCenterLineViews[key];
            }
          }
        } else {
          hideCenterLineViews = null;
        }
        
        // The box parameters and the H symbol ratio are cloned when present and set to null when
        // absent, matching the source.
        if (originalEntity.withBoxParameters != null) {
          withBoxParameters = originalEntity.withBoxParameters.Clone();
        } else {
          withBoxParameters = null;
        }
        
        // This is copied into the existing object rather than replaced, so this entity's own
        // symbolRatioByViewScale must already exist.
        symbolRatioByViewScale.Copy(originalEntity.symbolRatioByViewScale);
        if (originalEntity.symbolRatioByViewScaleH != null) {
          symbolRatioByViewScaleH = originalEntity.symbolRatioByViewScaleH.Clone();
        } else {
          symbolRatioByViewScaleH = null;
        }
        
        smokeExhaustAreaId = originalEntity.smokeExhaustAreaId;
      }
      return;
    }

    /// <summary>プロパティを読み込む</summary>
    public override void Read(DictionaryReader reader) {
      // The base class reads its own keys first; the keys below match those saved by Write.
      base.Read(reader);
      bool hasHideCenterLineViews = false;
      // The flag decides whether the hidden-view map exists at all. When it is false the map
      // becomes null, not empty.
      reader.ReadBoolean("HideCenterLineViews", ref hasHideCenterLineViews);
      if (hasHideCenterLineViews) {
        hideCenterLineViews = new Dictionary<uint, bool>();
        int count = 0;
        reader.ReadInt32("HideCenterLineViewsCount", ref count);
        // IDs come from indexed keys "HideCenterLineViews.ID.0" up to count-1. A count of 0 gives
        // an empty non-null map.
        for (int i = 0; i < count; ++i) {
          uint viewContentsBlockTableRecordId = 0u;
          reader.ReadID("HideCenterLineViews.ID." + i, ref viewContentsBlockTableRecordId);
          // Zero IDs are skipped, and every other ID is stored as true, since Write saves only the
          // views whose value is true.
          if (viewContentsBlockTableRecordId != 0u) {
            hideCenterLineViews[viewContentsBlockTableRecordId] = true;
          }
        }
      } else {
        hideCenterLineViews = null;
      }
      
      bool hasWithBox = false;
      reader.ReadBoolean("IsDiffuserWithBox", ref hasWithBox);
      // The five box values are read only when this flag is true; otherwise withBoxParameters is
      // cleared.
      if (hasWithBox) {
        withBoxParameters = new WithBoxParameters();
        reader.ReadDouble("WithBoxInsulationThickness",ref withBoxParameters.InsulationThickness);
        reader.ReadBoolean("WithBoxInsulationType", ref withBoxParameters.IsInsulationOuter);
        reader.ReadDouble("WithBoxWidthSizeL",ref withBoxParameters.WidthSizeL);
        reader.ReadDouble("WithBoxHeightSizeW", ref withBoxParameters.HeightSizeW);
        reader.ReadDouble("WithBoxDepthSizeH", ref withBoxParameters.DepthSizeH);
      } else {
        withBoxParameters = null;
      }
      
      symbolRatioByViewScale.Read(reader, "SymbolRatioByViewScale.");
      SymbolRatioByViewScale symbolRatioByViewScaleH_ = new SymbolRatioByViewScale();
      // The H ratio is replaced only when its Read returns true. Otherwise the field keeps the
      // value it had before this call.
      if (symbolRatioByViewScaleH_.Read(reader, "SymbolRatioByViewScaleH.")) {
        symbolRatioByViewScaleH = symbolRatioByViewScaleH_;
      }
      reader.ReadUInt32("SmokeExhaustAreaID", ref smokeExhaustAreaId);
      GC.KeepAlive(this);
    }

    /// <summary>プロパティを設定する</summary>
    public override void Write(DictionaryWriter writer) {
      base.Write(writer);
      // Only keys mapped to true are written, under a counter that advances once per written
      // entry, so the indices stay contiguous. For example, {5:true, 7:false, 9:true} writes
      // ID.0=5 and ID.1=9 with a count of 2.
      if (hideCenterLineViews != null) {
        writer.WriteBoolean("HideCenterLineViews", true);
        int count = 0;
        foreach (uint key in hideCenterLineViews.Keys) {
          if (hideCenterLineViews[key]) {
            writer.WriteID("HideCenterLineViews.ID." + count, key);
            ++count;
          }
        }
        // The count is written after the loop because it equals the number of true entries, not
        // the map size.
        writer.WriteInt32("HideCenterLineViewsCount", count);
      } else {
        writer.WriteBoolean("HideCenterLineViews", false);
      }
      // Read loads the five box values below only when this flag is true.
      writer.WriteBoolean("IsDiffuserWithBox", IsManualDiffuserWithBox);
      if(withBoxParameters != null) {
        writer.WriteDouble("WithBoxInsulationThickness",withBoxParameters.InsulationThickness);
        writer.WriteBoolean("WithBoxInsulationType", withBoxParameters.IsInsulationOuter);
        writer.WriteDouble("WithBoxWidthSizeL", withBoxParameters.WidthSizeL);
        writer.WriteDouble("WithBoxHeightSizeW", withBoxParameters.HeightSizeW);
        writer.WriteDouble("WithBoxDepthSizeH",  withBoxParameters.DepthSizeH);
      }
      symbolRatioByViewScale.Write(writer, "SymbolRatioByViewScale.");
      // The H ratio is saved only when EnablePropertySingleSizeAxis is true and the field is
      // non-null. When nothing is saved, Read leaves the field unchanged.
      if (EnablePropertySingleSizeAxis) {
        symbolRatioByViewScaleH?.Write(writer, "SymbolRatioByViewScaleH.");
      }
      // The smoke exhaust area ID is saved on every write, matching Read, which reads it each
      // time.
      writer.WriteUInt32("SmokeExhaustAreaID", smokeExhaustAreaId);
      GC.KeepAlive(this);
    }
  }
}
