/*
 * Computes view-scale-dependent symbol size ratios for a facility entity, works out which parts
 * item supplies its symbol, and sets pen widths and related values when its single-line symbols
 * are drawn. Methods that take a drawing surface turn its TransformScale into a view scale (the
 * reciprocal) and pass it to overloads that take a scale. For per-axis sizing, those overloads ask
 * GetSymbolBaseSizeW and GetSymbolBaseSizeH which axis the symbol was registered along. Symbol
 * lookup runs from GetSymbolPartsItem through GetSymbolPartsPathForFacilityEntity and prefers the
 * design-symbol parts ID. DownConvertDesignSymbolTo2021 copies a system design symbol into a new
 * user design symbol and, in single paper mode, rescales each viewport's offsets and scales.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Primitives;
using Arc = ValleLia.Primitives.Arc;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
  public abstract partial class FacilityEntity : PartsEntity, 
    IMove,IRotate,IScale,IReverse,IDeleteRange,IModifyPieceMove,IModifyPieceRotate,IModifyPieceDelete,
    IContainerMove,IRouteInfomation,IBaseFloorName,IPrivateViewport,IElBoard,ISymbolSubscript,ISharedViewport {
    /// <summary>
    /// 記号のサイズ計算<br />
    /// Size calculation of sign
    /// </summary>
    protected double GetSymbolRatioByViewScaleH(IDrawingSurface drawingSurface) {
      //PrevBuild=43、EmptyView用
      if (drawingSurface == null) {
        // With no surface the ratio defaults to 1.0, so callers without a view (such as an empty
        // view) draw symbols at their unscaled size.
        return 1.0;
      }
      // A zero TransformScale would make the reciprocal below infinite, so it also falls back to
      // 1.0; negative values are not caught here.
      if (drawingSurface.TransformScale == 0.0) {
        GC.KeepAlive(this);
        return 1.0;
      }
      // The view scale is the reciprocal of TransformScale: a TransformScale of 0.01 gives a
      // viewScale of 100.
      double viewScale = 1.0 / drawingSurface.TransformScale;
      GC.KeepAlive(this);
      return GetSymbolRatioByViewScaleH(viewScale);
    }
    /// <summary>
    /// The height ratio defers to the common GetSymbolRatioByViewScale. It is virtual, and the X, Y
    /// and Z overloads call it when the symbol's height is registered along their axis, so an
    /// override changes those too.
    /// </summary>
    public virtual double GetSymbolRatioByViewScaleH(double viewScale) {
      return GetSymbolRatioByViewScale(viewScale);
    }
    /// <summary>
    /// 記号のサイズ計算<br />
    /// Size calculation of sign
    /// </summary>
    protected double GetSymbolRatioByViewScaleX(IDrawingSurface drawingSurface) {
      //PrevBuild=43、EmptyView用
      if (drawingSurface == null) {
        return 1.0;
      }
      if (drawingSurface.TransformScale == 0.0) {
        GC.KeepAlive(this);
        return 1.0;
      }
      double viewScale =
        1.0 / drawingSurface.TransformScale;
      GC.KeepAlive(this);
      return GetSymbolRatioByViewScaleX(viewScale);
    }
    /// <summary>
    /// Picks the X-axis ratio from the axis that the symbol's width, then its height, was
    /// registered on. Example: if GetSymbolBaseSizeW reports X, the width ratio is used. If it
    /// reports another axis but GetSymbolBaseSizeH reports X, the height ratio is used. Otherwise X
    /// is not scaled and 1.0 is returned.
    /// </summary>
    protected double GetSymbolRatioByViewScaleX(double viewScale) {
      PartsItem.SymbolRegisterAxis axis =
        PartsItem.SymbolRegisterAxis.Unknown;
      // Only the axis written back through the ref argument is used here; the returned size is
      // discarded.
      GetSymbolBaseSizeW(ref axis);
      if (axis == PartsItem.SymbolRegisterAxis.X) {
        return GetSymbolRatioByViewScaleW(viewScale);
      } else {
        // The same axis variable is reused, so the height lookup starts from whatever value the
        // width lookup left in it.
        GetSymbolBaseSizeH(ref axis);
        if (axis == PartsItem.SymbolRegisterAxis.X) {
          return GetSymbolRatioByViewScaleH(viewScale);
        } else {
          return 1.0;
        }
      }
    }
    /// <summary>
    /// 記号のサイズ計算<br />
    /// Size calculation of sign
    /// </summary>
    protected double GetSymbolRatioByViewScaleY(IDrawingSurface drawingSurface) {
      //PrevBuild=43、EmptyView用
      if (drawingSurface == null) {
        return 1.0;
      }
      if (drawingSurface.TransformScale == 0.0) {
        GC.KeepAlive(this);
        return 1.0;
      }
      double viewScale = 1.0 / drawingSurface.TransformScale;
      GC.KeepAlive(this);
      return GetSymbolRatioByViewScaleY(viewScale);
    }
    /// <summary>
    /// Same axis selection as the X overload, but matched against the Y axis.
    /// </summary>
    protected double GetSymbolRatioByViewScaleY(double viewScale) {
      PartsItem.SymbolRegisterAxis axis =
        PartsItem.SymbolRegisterAxis.Unknown;
      GetSymbolBaseSizeW(ref axis);
      if (axis == PartsItem.SymbolRegisterAxis.Y) {
        return GetSymbolRatioByViewScaleW(viewScale);
      } else {
        GetSymbolBaseSizeH(ref axis);
        if (axis == PartsItem.SymbolRegisterAxis.Y) {
          return GetSymbolRatioByViewScaleH(viewScale);
        } else {
          return 1.0;
        }
      }
    }
    /// <summary>
    /// 記号のサイズ計算<br />
    /// Size calculation of sign
    /// </summary>
    protected double GetSymbolRatioByViewScaleZ(IDrawingSurface drawingSurface) {
      //PrevBuild=43、EmptyView用
      if (drawingSurface == null) {
        return 1.0;
      }
      if (drawingSurface.TransformScale == 0.0) {
        GC.KeepAlive(this);
        return 1.0;
      }
      double viewScale = 1.0 / drawingSurface.TransformScale;
      GC.KeepAlive(this);
      return GetSymbolRatioByViewScaleZ(viewScale);
    }
    /// <summary>
    /// Same axis selection as the X overload, matched against Z; GetSymbolRatioByViewScaleV applies
    /// this ratio along the entity's Normal.
    /// </summary>
    protected double GetSymbolRatioByViewScaleZ(double viewScale) {
      PartsItem.SymbolRegisterAxis axis =
        PartsItem.SymbolRegisterAxis.Unknown;
      GetSymbolBaseSizeW(ref axis);
      if (axis == PartsItem.SymbolRegisterAxis.Z) {
        return GetSymbolRatioByViewScaleW(viewScale);
      } else {
        GetSymbolBaseSizeH(ref axis);
        if (axis == PartsItem.SymbolRegisterAxis.Z) {
          return GetSymbolRatioByViewScaleH(viewScale);
        } else {
          return 1.0;
        }
      }
    }
    /// <summary>
    /// 記号のサイズ計算<br />
    /// Size calculation of sign
    /// </summary>
    protected double GetSymbolRatioByViewScaleV(IDrawingSurface drawingSurface,
      Point vector) {
      //PrevBuild=43、EmptyView用
      if (drawingSurface == null) {
        return 1.0;
      }
      if (drawingSurface.TransformScale == 0.0) {
        GC.KeepAlive(this);
        return 1.0;
      }
      double viewScale = 1.0 / drawingSurface.TransformScale;
      GC.KeepAlive(this);
      return GetSymbolRatioByViewScaleV(viewScale, vector);
    }
    /// <summary>
    /// Returns the symbol ratio measured along a given direction. With per-axis sizing on, each
    /// local axis (Vector, YVector, Normal) is scaled by its own ratio and combined with the vector
    /// through Point.Valvavan. The absolute results form a point whose length is returned. With
    /// per-axis sizing off, the single uniform ratio is returned.
    /// </summary>
    protected double GetSymbolRatioByViewScaleV(double viewScale, Point vector) {
      if (EnablePropertySingleSizeAxis) {
        double scaleX = System.Math.Abs(Point.Valvavan(Vector * GetSymbolRatioByViewScaleX(viewScale), vector));
        double scaleY = System.Math.Abs(Point.Valvavan(YVector * GetSymbolRatioByViewScaleY(viewScale), vector));
        double scaleZ = System.Math.Abs(Point.Valvavan(Normal * GetSymbolRatioByViewScaleZ(viewScale), vector));
        Point pScale = new Point(scaleX,scaleY,scaleZ);
        // Example: per-axis values of 3, 4 and 0 give a ratio of 5, the Euclidean length of the
        // three.
        double scaleRetu = pScale.Length();
        GC.KeepAlive(this);
        return scaleRetu;
      } else{
        GC.KeepAlive(this);
        return GetSymbolRatioByViewScale(viewScale);
      }
    }
    /// <summary>
    /// 記号に利用するType毎の記号サイズ値取得
    /// Size value acquisition of each Type to use for symbol
    /// </summary>
    /// <returns>記号に利用するType毎の記号サイズ値</returns>
    /// <remarks>GetScaleDefault,GetScaleIndividualをまとめて</remarks>
    protected double GetSymbolSizeBaseBySymbolPartsItem() {
      //BasicScaleOfSymbolScaleKeyは、非比尺記号／記号タイプシステム規定表サイズ使用記号／
      //グラフィック記号属性で動的型変換できない記号に適用した属性であること。
      //つまり、記号パーツアイテム発見優先であること。
      PartsItem symbolPartsItem;
      // Stays 1.0 when neither a symbol parts item nor the entity's own parts item can be found.
      double scale = 1.0;
      symbolPartsItem = GetSymbolPartsItem();
      if (symbolPartsItem == null) {
        // Falls back to the entity's own parts item when no symbol parts item resolves.
        symbolPartsItem = GetPartsItem();
      }
      if (symbolPartsItem != null) {
        // The 記号サイズ property is read as a string, defaulting to "1.0", and converted to a number;
        // a result of exactly 0.0 triggers the fallback below.
        scale = StringConvert.ToDouble(
                                    symbolPartsItem.GetPropertyValue(
                                      "記号サイズ", "1.0"));
        if (scale == 0.0) {
          // Entities that do not implement IUseSymbolRatioByViewScale replace a zero size with
          // GetBasicScaleOfSymbolScaleKey; entities that do implement it keep 0.0.
          if (!(this is IUseSymbolRatioByViewScale)) {
            scale = GetBasicScaleOfSymbolScaleKey();
          }
        }
      }
      return scale;
    }

    /// <summary>
    /// Per-axis size for X. It reads SymbolSizeX from a parts item chosen the same way as in
    /// GetSymbolSizeBaseBySymbolPartsItem, and falls back to the shared 記号サイズ value if that
    /// converts to 0.0. Unlike the uniform version, nothing falls back further to
    /// GetBasicScaleOfSymbolScaleKey, so a zero in both properties returns 0.0.
    /// </summary>
    protected double GetSymbolSizeBaseBySymbolPartsItemX() {

      PartsItem symbolPartsItem;
      double scale = 1.0;
      symbolPartsItem = GetSymbolPartsItem();

      if (symbolPartsItem == null) {
        symbolPartsItem = GetPartsItem();
      }
      if (symbolPartsItem != null) {

        scale =
          StringConvert.ToDouble(symbolPartsItem.GetPropertyValue("SymbolSizeX", "1.0"));

        if (scale == 0.0) {
          scale =
            StringConvert.ToDouble(
                symbolPartsItem.GetPropertyValue("記号サイズ", "1.0"));
        }

      }
      GC.KeepAlive(this);
      return scale;
    }
    /// <summary>
    /// Same lookup as the X version, reading SymbolSizeY and falling back to 記号サイズ when it is 0.0.
    /// </summary>
    protected double GetSymbolSizeBaseBySymbolPartsItemY() {

      PartsItem symbolPartsItem;
      double scale = 1.0;

      symbolPartsItem = GetSymbolPartsItem();      

      if (symbolPartsItem == null) {
        symbolPartsItem = GetPartsItem();
      }
      if (symbolPartsItem != null) {

        scale =
          StringConvert.ToDouble(symbolPartsItem.GetPropertyValue("SymbolSizeY", "1.0"));

        if (scale == 0.0) {
          scale =
            StringConvert.ToDouble(
                symbolPartsItem.GetPropertyValue("記号サイズ", "1.0"));
        }

      }
      GC.KeepAlive(this);
      return scale;
    }
    /// <summary>
    /// Same lookup as the X version, reading SymbolSizeZ and falling back to 記号サイズ when it is 0.0.
    /// </summary>
    protected double GetSymbolSizeBaseBySymbolPartsItemZ() {

      PartsItem symbolPartsItem;
      double scale = 1.0;
      symbolPartsItem = GetSymbolPartsItem();

      if (symbolPartsItem == null) {
        symbolPartsItem = GetPartsItem();
      }
      if (symbolPartsItem != null) {

        scale =
          StringConvert.ToDouble(symbolPartsItem.GetPropertyValue("SymbolSizeZ", "1.0"));

        if (scale == 0.0) {
          scale =
            StringConvert.ToDouble(
                symbolPartsItem.GetPropertyValue("記号サイズ", "1.0"));
        }

      }
      GC.KeepAlive(this);
      return scale;
    }
    /// <summary>
    /// Backup is called only when there are single scales to discard, and always before
    /// singleScales is set to null; when it is already null nothing happens.
    /// </summary>
    public void ClearSingleScalesEachViewport() {
      if (singleScales!= null) {
        Backup();
        singleScales= null;
      }
    }
    /// <summary>
    /// 2009記号をビューポート毎最適の2021記号へのダウンコンバート
    /// </summary>
    public void DownConvertDesignSymbolTo2021() {
      // Entities without a design symbol are left untouched.
      if (IsDesignSymbol()) {
        // Only a system design symbol is copied; a user design symbol keeps its current parts ID
        // and revision.
        if (new PartsID(this.DesignSymbolPartsID).IsSystemDesignSymbol()) {
          PartsSheets partsSheets = new PartsSheets();
          string name = "ConvertTo2021";
          // A new user design symbol is created with a fresh ID in a new PartsSheets and is given
          // the entity's design symbol name.
          PartsItem userDesignSymbolPartsItem=partsSheets.CreateUserDesignSymbol(ValleLia.Math.GUID.NewID,name);
          userDesignSymbolPartsItem.ItemName = this.DesignSymbolName;
          // The source item is resolved in design-symbol-only mode, so its path comes from
          // DesignSymbolPartsID.
          PartsItem designSymbolPartsItemFrom2009 = GetSymbolPartsItem(true);
          Dictionary<string, Part> copyParts = new Dictionary<string, Part>();
          // Each part is stored in the new dictionary under its original key as the result of
          // Clone(); the property data are then copied with SetDatas.
          foreach (string partKey in designSymbolPartsItemFrom2009.Parts.Keys) {
            copyParts[partKey]=designSymbolPartsItemFrom2009.Parts[partKey].Clone();
          }
          userDesignSymbolPartsItem.Parts = copyParts;
          userDesignSymbolPartsItem.PropertyDatasReferrer.SetDatas(designSymbolPartsItemFrom2009.PropertyDatasReferrer);

            // The entity now points at the new item's full ID and sheet revision, and the new
            // sheets are added to the database parts-sheets cache.
            this.DesignSymbolPartsID=userDesignSymbolPartsItem.FullID;
            this.DesignSymbolPartsRevID = userDesignSymbolPartsItem.SheetRevisionID;
            Database.AddCachePartsSheets(partsSheets, true);

        }
        string value = "";
        string key1 = "記号";
        // The current design symbol ID and name are written as system property values under 記号 and
        // DesignSymbolName, for both system and user design symbols.
        SetPropertyValue(key1, this.DesignSymbolPartsID, value, PartsDataTypes.System);
        string value1 = "";
        string key = "DesignSymbolName";
        SetPropertyValue(key, this.DesignSymbolName, value1, PartsDataTypes.System);
        // Per-viewport rescaling happens only in single paper mode. Entities implementing
        // IUseSymbolRatioByViewScale get ratio conversion; all others take the abnormal path,
        // which may reset or clear the symbol.
        if (this.SinglePaperMode) {
          IUseSymbolRatioByViewScale iUseSymbolRatioByViewScale = this as IUseSymbolRatioByViewScale;
          if (iUseSymbolRatioByViewScale != null) {
            DownConvertDesignSymbolTo2021_NormalDesignSymbols(iUseSymbolRatioByViewScale);
          } else {
            DownConvertDesignSymbolTo2021_AbnormalDesignSymbols();
          }
        }
      }
    }
    /// <summary>
    /// Applies only to parametric parts items that have chained items. The first chained item with
    /// an empty vector triggers one Backup(false) and a ParametricMoveChainedItems pass, and the
    /// method stops there. If no vector is empty, nothing changes.
    /// </summary>
    public void ConvertZeroVectorChainedItem08010000() {
      PartsItem partsItem = GetPartsItem();

      if (partsItem != null && partsItem.IsParametric&&ChainedItems!=null) {

        foreach (ChainedItem chainedItem in ChainedItems.Values) {
          if (chainedItem.Vector.IsEmpty()) {
            Backup(false);
            ParametricMoveChainedItems();
            return;
          }
        }
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// Rewrites each viewport's single offset and single scale using the ratio tables from the
    /// entity's IUseSymbolRatioByViewScale implementation. With per-axis sizing on, the width table
    /// is used and offsets are scaled axis by axis; otherwise the uniform table and ratio are used.
    /// </summary>
    private void DownConvertDesignSymbolTo2021_NormalDesignSymbols(IUseSymbolRatioByViewScale iUseSymbolRatioByViewScale) {
      Viewport viewport;
      double instanceScale;
      double currentRatio;
      double symbolRatio;
      bool enablePropertySingleSizeAxis = EnablePropertySingleSizeAxis;//ForSH
      SymbolRatioByViewScale symbolRatioByViewScaleW=null;
      SymbolRatioByViewScale symbolRatioByViewScaleH = null;
      SymbolRatioByViewScale symbolRatioByViewScale=null;
      // Per-axis mode fetches the width and height tables and uniform mode the single table. The
      // loop branches on the same local flag, so it only reads a table that was fetched.
      if (enablePropertySingleSizeAxis) {
        symbolRatioByViewScaleW = iUseSymbolRatioByViewScale.SymbolRatioByViewScaleW;//ForSH
        symbolRatioByViewScaleH = iUseSymbolRatioByViewScale.SymbolRatioByViewScaleH;//ForSH
      } else {
        symbolRatioByViewScale = iUseSymbolRatioByViewScale.SymbolRatioByViewScale;
      }
      foreach (uint viewportId in Database.Viewports.Keys) {
        viewport = Database.Viewports[viewportId];
        // Viewports with an ID at or above 2147483648 are skipped.
        if (viewport.ID >= 2147483648) continue;
        // The viewport's view scale is the reciprocal of its TransformScale, as in the
        // surface-based ratio methods.
        instanceScale = 1.0 / viewport.TransformScale;
        Point c=get_SingleOffset(viewport.ID);
        double dSingleScale =get_SingleScale(viewport.ID);
        // The offset is first multiplied by the entity's overall SingleScale times this viewport's
        // single scale.
        c.op_MultiplicationAssignment(this.SingleScale * dSingleScale);

        if(enablePropertySingleSizeAxis) {//ForSH
          // In per-axis mode, X, Y and Z of the offset are scaled separately by the axis ratio
          // times SingleScaleX, SingleScaleY or SingleScaleZ. Example: an offset X of 2, an axis
          // ratio of 1.5 and a SingleScaleX of 2 give 2 × 3 = 6.
          double scaleW = GetSymbolRatioByViewScaleX(instanceScale) * this.SingleScaleX;
          c.X *= scaleW;
          double scaleH = GetSymbolRatioByViewScaleY(instanceScale) * this.SingleScaleY;
          c.Y *= scaleH;
          double scale = GetSymbolRatioByViewScaleZ(instanceScale) * this.SingleScaleZ;
          c.Z *= scale;
        } else {
            double scale = GetSymbolRatioByViewScale(instanceScale);
            c.op_MultiplicationAssignment(scale);
        }
        set_SingleOffset(viewport.ID, c);
        // def is the default ratio for this view scale; dividing by it turns the table ratio into
        // a ratio relative to the default.
        double def = SymbolRatioByViewScale.GetDefaultSymbolRatio(instanceScale);

        double currentInstanceScale = get_SingleScale(viewport.ID);
        if (enablePropertySingleSizeAxis) {
          symbolRatio = symbolRatioByViewScaleW.GetSymbolRatio(instanceScale);
        } else {
          symbolRatio = symbolRatioByViewScale.GetSymbolRatio(instanceScale);
        }
        // Example: a table ratio of 2, a current single scale of 1 and a default ratio of 4 store
        // 0.5 as the viewport's new single scale.
        currentRatio = symbolRatio * currentInstanceScale / def;
        set_SingleScale(viewport.ID, currentRatio);

      }
      // Runs once after all viewports are converted, setting DefaultSingleOffset to Point.Empty.
      if (!IsDefaultSingleOffsetSimplePaperScale) {//Memo1:個体デフォルトオフセット単純縮尺
        Point mType_SinglePaperOffset = Point.Empty;
        this.DefaultSingleOffset = mType_SinglePaperOffset;
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Handles single-paper entities that have no view-scale ratio tables. Woven-wire edges lose
    /// their design symbol. Every other part has its 記号 property reset, except joints that are
    /// flanges or sit in one specific folder, canvas connectors, and duct edge flanges, which keep
    /// it.
    /// </summary>
    private void DownConvertDesignSymbolTo2021_AbnormalDesignSymbols() {
      if (this.IsEdgeWovenWire()) {
        this.ClearDesignSymbol();
      } else {
        PartsItem partsItem = GetPartsItem();
        // Each decision keys on the class name of the parts item's parent folder, plus its entity
        // name for duct joints.
        if ("Joint".Equals(partsItem.ParentFolder.ClassName)) {
          if (!this.IsFlange()) {
              if ("GUID\\2-01-01-02-002\\139".Equals(partsItem.FolderFullID)) {

              //フランジはコンバートしない。

            } else {
              //フランジ以外で継手部品の場合
              base.ResetPropertyValue("記号");
            }
          }
        } else if ("Canvas".Equals(partsItem.ParentFolder.ClassName)) {
          //キャンバス・コネクターはコンバートしない。
        } else if ("DuctJoint".Equals(partsItem.ParentFolder.ClassName)&&
          "EdgeFlange".Equals(partsItem.ParentFolder.EntityName)) {
          //ダクトエッジフランジ部品はコンバートしない。
        } else {
          base.ResetPropertyValue("記号");
        }
      }
    }
    /// <summary>
    /// The symbol scale key is the purpose's JointMarkSubSet, or null when the entity has no
    /// purpose; SetValveLayerPenWidth compares it against a fixed set of names.
    /// </summary>
    public virtual string GetSymbolScaleKey() {
      Purpose purpose = GetPurpose();
      if (purpose != null) {
        return purpose.JointMarkSubSet;
      } else {
        return null;
      }
    }
    /// <summary>
    /// Shorthand for the non-sewage case.
    /// </summary>
    public void SetJointBarbPenWidth(Primitive primitive,IDrawingSurface drawingSurface)
    {
        SetJointBarbPenWidth(primitive, drawingSurface, false);
    }
    /// <summary>
    /// 継手の矢印・配管方向グラフィック要
    /// シングルライン図のモードに応じて、
    /// 継手の矢印の太さを変更する。
    /// </summary>
    public void SetJointBarbPenWidth(Primitive primitive,
      IDrawingSurface drawingSurface, 
      bool sewage) {
      // A zero or negative TransformScale leaves the pen width unchanged.
      if (drawingSurface.TransformScale <= 0.0) {
        GC.KeepAlive(this);
        return;
      } else {
        double scale;
        short penWidth;
        scale = 1.0 / drawingSurface.TransformScale;
        // Lines always get the general pen width and other primitives get the R width. The
        // exception is sewage mode, where an arc sweeping about 180 degrees keeps the general
        // width. Example: a 90-degree sewage arc gets PurposeSymbolPenWidthGeneralR, and a
        // 180-degree one gets PurposeSymbolPenWidthGeneral.
        penWidth = this.SingleLineSetting.PurposeSymbolPenWidthGeneral.GetPenWidth(scale);
        if (primitive.GetType() != typeof(Line)) {
          if(sewage&&primitive.GetType()==typeof(Arc)){
            if (Calc.IsNearValue(((Arc)primitive).Shape.SweepAngle,180)) {
              penWidth =this.SingleLineSetting.PurposeSymbolPenWidthGeneral.GetPenWidth(scale);
            }else{
            penWidth = this.SingleLineSetting.PurposeSymbolPenWidthGeneralR.GetPenWidth(scale);
            }
          }else{
          penWidth = this.SingleLineSetting.PurposeSymbolPenWidthGeneralR.GetPenWidth(scale);
          }
        }
        // A negative width from the settings leaves the primitive's existing pen width as it is.
        if (penWidth >= 0) {
          primitive.SetPenWidth(penWidth);
        }

        GC.KeepAlive(this);
        return;
      }
    }
    /// <summary>
    /// Valve系記号形状が、未来で保存管理されず、振舞をする時があるので、
    /// 回避処理する。
    /// </summary>
    public void SetValveLayerPenWidth(Primitive primitive,
      IDrawingSurface drawingSurface) {
      // Only entities whose symbol scale key is one of the five listed keys are affected; a null
      // key returns at once.
      string symbolScaleKey = GetSymbolScaleKey();
      if (symbolScaleKey != "弁類" && symbolScaleKey != "ダンパー類" && symbolScaleKey != "キャンバス" && symbolScaleKey != "VAV・CAV" && symbolScaleKey != "消音エルボ") {
        GC.KeepAlive(this);
        return;
      } else {
        // UseValveWidth being false turns the adjustment off.
        if (SingleLineSetting.UseValveWidth == false) {

          return;
        }
        if (drawingSurface != null && drawingSurface.TransformScale > 0.0) {
          // Only primitives whose pen width is 0 receive the valve width, so widths already set on
          // the primitive are kept.
          if (primitive.GetPenWidth() == 0) {
            short penWidth;
            double scale;
            scale = 1.0 / drawingSurface.TransformScale;
            penWidth =
              this.SingleLineSetting.PurposeSymbolPenWidthGeneralV.GetPenWidth(scale);
            primitive.SetPenWidth(penWidth);
          }
          GC.KeepAlive(this);
          return;
        } else {
          GC.KeepAlive(this);
          return;
        }
      }
    }
    public short GetSectionMarkPenPattern() {
      short result;
      string subject = "StaticSettings.Facility.DuctSectionMarkPenPattern";
      // Reads the duct section mark pen pattern from DrawingSettings, defaulting to 2 when it is
      // not set.
      result = DrawingSettings.GetInt16(subject, (short)2);
      GC.KeepAlive(this);
      return result;
    }
    public short GetSectionMarkPenWidth() {
      short result;
      string subject = "StaticSettings.Facility.DuctSectionMarkPenWidth";
      // Same lookup for the section mark pen width, defaulting to 1.
      result = DrawingSettings.GetInt16(subject, (short) 1);
      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// 小縮尺でのバーブを非表示かどうか
    /// </summary>
 public bool IsHideBarb(double scale) {
      // A zero or negative scale never hides barbs.
      if (scale <= 0.0) {
        return false;
      }
      // The scale is inverted before IsDisplayBarb is asked, so 0.01 is checked as 100; barbs are
      // hidden when the setting reports that they are not displayed.
      bool result = !this.SingleLineSetting.IsDisplayBarb(1.0 / scale);
      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// 個体の記号が組図では設図記号として使われているかどうか
    /// Whether the signs of individuals are used as the design symbol in the assembly drawing
    /// </summary>
    public PartsItem GetDesignSymbolPartsItem() {
      // Returns null when the entity has no design symbol; otherwise the path comes from
      // design-symbol-only lookup.
      if (!IsDesignSymbol()) {
        return null;
      }
      return GetSymbolPartsItem(true);
    }
    /// <summary>
    /// Resolves a symbol path to a parts item. User design symbols that have a revision ID are
    /// looked up in the entity's PartsSheets by sheet ID and that exact revision. Everything else,
    /// including system design symbols, goes through GetPartsItem. An empty path, missing
    /// PartsSheets or missing sheet gives null.
    /// </summary>
    private PartsItem GetSymbolPartsItem(bool isDesignSymbolOnly) {
      string partsPath;
      if (isDesignSymbolOnly) {
        partsPath=this.GetSymbolPartsPathForFacilityEntity(isDesignSymbolOnly);
      } else {
        partsPath = this.GetSymbolPartsPath();
      }

      PartsItem symbolPartsItem = null;
      if (!string.IsNullOrEmpty(partsPath)) {
        if ((this.IsDesignSymbol() &&
          new PartsID(partsPath).IsSystemDesignSymbol() == false) &&
          !string.IsNullOrEmpty(this.DesignSymbolPartsRevID)
          ) {
          string sheetRevisionID = this.DesignSymbolPartsRevID;
          PartsSheets localPartsSheets = this.GetPartsSheets();
          if (localPartsSheets == null) {
            return null;
          }
          PartsID partId = new PartsID(partsPath);
          PartsSheet sheet = localPartsSheets.GetPartsSheet(partId.SheetID, sheetRevisionID);
          // A missing sheet gives null, whether or not the frame is external.
          if (sheet == null) {
            if (Database.IsFrameExternal) {
              GC.KeepAlive(this);
              return null;
            }
            return null;
          }
          symbolPartsItem =
            sheet.GetPartsItem(partId.FolderID, partId.ItemID);

        } else {
          symbolPartsItem = GetPartsItem(partsPath);
        }
      }

      return symbolPartsItem;
    }
    /// <summary>
    /// 個体の記号部品アイテムを取得する
    /// Get individual symbol parts items
    /// </summary>
    public PartsItem GetSymbolPartsItem() {
      return GetSymbolPartsItem(false);
    }

    /// <summary>
    /// 変更されていない継手記号部品アイテムを取得する
    /// Obtaining non-modified joint symbol part items
    /// </summary>
    public PartsItem GetOriginalSymbolPartsItem() {
      bool existsSymbolPath, existsSymbolData;
      string symbolPath = null;
      string symbolDataPropertyName = "記号";
      PartsData symbolData = null;
      string designSymbolPartsID=null;
      string designSymbolPartsRevID=null;
      existsSymbolData = false;
      // Any 記号 parts data and system value on the entity are saved and removed without backup, so
      // GetSymbolPartsItem resolves the symbol without them.
      if (TryGetPropertyPartsData(symbolDataPropertyName, ref symbolData)) {
        existsSymbolData = true;
        RemovePropertyPartsDataNoBackup(symbolDataPropertyName);
      }
      existsSymbolPath = false;
      symbolPath = "";
      if (TryGetPropertySystemValue(symbolDataPropertyName, ref symbolPath)) {
        existsSymbolPath = true;
        RemovePropertySystemValueNoBackup(symbolDataPropertyName);
      }
      // The design symbol parts ID and revision ID are also saved and blanked through the helper
      // pair below, which restores them afterwards.
      GetOriginalSymbolPartsItem_RemoveDesignSymbolPartsIDAndRevIDNoBackupForTicket159517(ref designSymbolPartsID, ref designSymbolPartsRevID);
      //
      PartsItem originalSymbolPartsItem = GetSymbolPartsItem();
      // Everything removed is put back after the lookup, again without backup, so the entity ends
      // in the state it started in.
      if (existsSymbolData) {
        SetPropertyPartsDataNoBackup(symbolDataPropertyName, symbolData);
      }
      if (existsSymbolPath) {
        SetPropertySystemValueNoBackup(symbolDataPropertyName, symbolPath);
      }


      GetOriginalSymbolPartsItem_SetDesignSymbolPartsIDAndRevIDNoBackupForTicket159517(designSymbolPartsID, designSymbolPartsRevID);

      return originalSymbolPartsItem;
    }
    /// <summary>
    /// 設図記号のパーツIDとリビジョンIDを退避して、バックアップなしでクリアする。
    /// TicketRef=159517
    /// </summary>
    public void GetOriginalSymbolPartsItem_RemoveDesignSymbolPartsIDAndRevIDNoBackupForTicket159517(ref string backupDesignSymbolPartsID, ref string backupDesignSymbolPartsRevID) {
      // Copies the current design symbol parts ID and revision ID into the caller's variables,
      // then blanks both fields directly.
      backupDesignSymbolPartsID = designSymbolPartsID;
      backupDesignSymbolPartsRevID=designSymbolPartsRevID;
      designSymbolPartsID  = "";
      designSymbolPartsRevID = "";
    }
    public void GetOriginalSymbolPartsItem_SetDesignSymbolPartsIDAndRevIDNoBackupForTicket159517(string designSymbolPartsID, string designSymbolPartsRevID) {
      // The parameters share the fields' names, so the this. qualifier is what makes these
      // assignments write to the fields.
      this.designSymbolPartsID  =designSymbolPartsID;
      this.designSymbolPartsRevID= designSymbolPartsRevID;
    }
      /// <summary>
      /// 記号として定義されているパーツパスを返す。
      /// </summary>
      public virtual string GetSymbolPartsPath() {
        // Default symbol path lookup, not limited to design symbols; it is virtual, so subclasses
        // can supply another path.
        return GetSymbolPartsPathForFacilityEntity(false);
      }
    /// <summary>
    /// 記号として定義されているパーツパスを返す。
    /// </summary>
    public string GetSymbolPartsPathForFacilityEntity(bool isDesignSymbolOnly)
    {
        // A design symbol's parts ID takes precedence over the 記号 property.
        if (IsDesignSymbol()) {
        return DesignSymbolPartsID;
      }
      string path = GetPropertyValue("記号");
        // In design-symbol-only mode the raw 記号 value is returned without validation or language
        // mapping.
        if (isDesignSymbolOnly) {
            return path;
        }
          // An empty value, the "―" value, or a value that parses to an empty PartsID gives an
          // empty path; anything else is mapped to the current parts language.
          if (!string.IsNullOrEmpty(path) && path != "―") {
        PartsID partsID = new PartsID(path);
        if (partsID.IsEmpty()) {
          GC.KeepAlive(this);
          return "";
        }
        string id = GetPartsLanguageSymbolPartsPath(partsID.FullID);
        GC.KeepAlive(this);
        return id;
      } else {
        GC.KeepAlive(this);
        return "";
      }
    }
    /// <summary>
    /// Strips a leading "GUID\" prefix, so "GUID\abc" becomes "abc"; other paths are returned
    /// unchanged. A null path from an override is not handled here.
    /// </summary>
    public string GetSymbolPartsPathWithoutGUID() {
      string symbolPartsPath = GetSymbolPartsPath();
      string guidHeader = "GUID\\";
      if (symbolPartsPath.StartsWith(guidHeader)) {
        string id
          = symbolPartsPath.Substring(guidHeader.Length);
        GC.KeepAlive(this);
        return id;
      } else {
        GC.KeepAlive(this);
        return symbolPartsPath;
      }
    }
    public string GetPartsLanguageSymbolPartsPath(string path) {
      // Language mapping is skipped for empty paths and for design symbols, which return the path
      // as given.
      if (!string.IsNullOrEmpty(path) && this.IsDesignSymbol() == false) {
        PartsID partsID = new PartsID(path);
        partsID = partsID.GetPartsIDByLanguage(PartsID.GetPartsLanguage());
        string id = partsID.FullID;
        GC.KeepAlive(this);
        return id;
      } else {
        return path;
      }
    }
 /// <summary>
 /// The base implementation reports no key as using the joint barb pen width; subclasses can
 /// override it.
 /// </summary>
 public virtual bool IsJointBarbPenWidth(string key) {
      return false;
    }
    /// <summary>
    /// 切断長の保存をスッキリ〔2.13〕
    /// </summary>
    public string GetOptionCutLengthKey() {
      // The cut-length key is normally the parts full ID. For two-pipe refrigerant items,
      // everything from the first '×' in the item ID is dropped, so "6.35×9.52" keys as "6.35".
      // For three-pipe items, the gas inside size replaces the item ID.
      string key = PartsID.FullID;
      if (PartsID.IsRefrigerant2Pipe() || PartsID.IsRefrigerant2AluminumPipe()) {
        PartsID partsID = new PartsID(PartsID);
        string[] id = partsID.ItemID.Split(new char[] { '×' });
        partsID.ItemID = id[0];
        key = partsID.FullID;
      } else if (PartsID.IsRefrigerant3Pipe() || PartsID.IsRefrigerant3AluminumPipe()) {
        PartsID partsID = new PartsID(PartsID);
        partsID.ItemID = Size.GasInside.ToString();
        key = partsID.FullID;
      }
      GC.KeepAlive(this);
      return key;
    }
  /// <summary>
  /// Fills the name, popular name and item name. Each is taken from the exchange-name setting when
  /// that gives a non-empty value, and otherwise from the parts item's 名称 property, 通称 property or
  /// ItemName. Returns false only for a null item, leaving the refs untouched.
  /// </summary>
  public static bool GetExchangedName(PartsItem item,
  ExchangeNameSettings exNameSettings,
  ref string name, ref string popularName, ref string itemName) {
    if (item == null) {
      return false;
    }
    ExchangeNameSetting setting;

    bool hitFixAndDuctByFamilyIDCollection = false;
    setting = exNameSettings.GetExchangeName(item.FullID, ref hitFixAndDuctByFamilyIDCollection);

    // Each name falls back on its own, so a setting can override just one or two of the three.
    if (setting != null && !string.IsNullOrEmpty(setting.Name)) {
      name = setting.Name;
    } else {
      name = item.GetPropertyValue("名称");
    }
    if (setting != null && !string.IsNullOrEmpty(setting.PopularName)) {
      popularName = setting.PopularName;
    } else {
      popularName = item.GetPropertyValue("通称");
    }
    if (setting != null && !string.IsNullOrEmpty(setting.PartsName)) {
      itemName = setting.PartsName;
    } else {
      itemName = item.ItemName;
    }
    return true;
  }
  public bool GetExchangedName(PartsID partsID,
  ExchangeNameSettings exNameSettings,
  ref string name, ref string popularName, ref string itemName) {
      // A null ID or null settings returns false without touching the refs; an ID that resolves to
      // no item also returns false through the static overload.
      if (partsID != null && exNameSettings != null) {
        bool result = GetExchangedName(GetPartsItem(partsID), exNameSettings,
          ref name, ref popularName, ref itemName);
        GC.KeepAlive(this);
        return result;
      } else {
        GC.KeepAlive(this);
        return false;
      }
  }
  /// <summary>
  /// 用途の継手記号が排水用かどうか
  /// </summary>
 public bool IsPurposeJointMarkSewage() {

          Purpose purpose = GetPurpose();
     // An entity with no purpose is treated as not sewage.
     if (purpose == null) {
       return false;
     }
     bool result = purpose.IsJointMarkSewage();
     GC.KeepAlive(this);
     return result;
   }
  /// <summary>
  /// 経路を展開できるかどうか
  /// </summary>
  public bool CanExpandRoute(IDrawingSurface drawingSurface) {
    // An entity with no chained items can never expand its route.
    if (ChainedItems != null && ChainedItems.Count > 0) {
      // Only junctions (shape type "J" or operation type "Junction") on a surface allowing single
      // depiction get the stricter check below; every other case with chained items falls through
      // to true.
      if (drawingSurface != null && canSingleDepiction(drawingSurface) == true) {
        string shapeType;
        shapeType = GetPropertyValue("形状タイプ");
        string operationType;
        operationType = GetPropertyValue("動作タイプ");
        if ("J" == shapeType || "Junction".Equals(operationType)) {

          // A junction can expand only if at least one chained item is not ConnectEnd. When
          // CanSingleChainedItemPoint is false, that test applies only if the single mark is shown
          // in this viewport; otherwise it falls through to true.
          if (CanSingleChainedItemPoint()) {
            foreach (ChainedItem chainedItem in ChainedItems.Values) {
              if (chainedItem.ConnectEnd) {
                continue;
              }
              GC.KeepAlive(this);
              return true;
            }
            return false;
          } else {

            if (IsShowSingleMark(drawingSurface.ViewportID)) {
              foreach (ChainedItem chainedItem in ChainedItems.Values) {
                if (chainedItem.ConnectEnd) {
                  continue;
                }
                GC.KeepAlive(this);
                return true;
              }
              return false;
            }
          }
        }
      }
      return true;
    } else {
      GC.KeepAlive(this);
      return false;
    }
  }
}
}
