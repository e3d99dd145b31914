/*
 * Builds the outputs that a chamber-like duct part contributes to several consumers. These are a
 * static-pressure row, symbol scale ratios, duct thickness, fabrication export rows, single-part
 * alignment scaling and CEQ export field arrays. Three shape predicates (chamber, duct box,
 * connecting duct) decide the labels, codes and which dimensions each output uses. Most methods
 * combine the size properties WidthSize, WidthSize2, HeightSize and DepthSize with the axis
 * vectors Vector, YVector and Normal and with the chained items attached at each port. The CEQ
 * helpers fill a caller-supplied string array in place by fixed index and return that same array.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility {
  /// <summary>
  /// チャンバーを指定するためのオブジェクト
  /// </summary>
  public partial class Chamber : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IModifyOnAxis {

    /// <summary>
    /// 静圧計算の結果を取得する
    /// </summary>
    /// <param name="node">対象となるコンテナーノード</param>
    /// <param name="beforeNode">1つ前となるコンテナーノード</param>
    /// <param name="nextNode">1つ後となるコンテナーノード</param>  
    /// <param name="reverseFlow">上流側と下流側が逆転しているか</param>  
    /// <param name="results">追加した静圧計算情報の格納場所</param>  
    /// <returns>true:次の機器の処理を行う false:処理を行わない</returns>    
    public override bool GetStaticPressureResults(ContainerNode node, ContainerNode beforeNode, ContainerNode nextNode, bool reverseFlow, StaticPressureResults results) {
      // The base call runs first, so anything it sets on results is in place before the object
      // type is forced to Duct here.
      base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results);
      results.ObjectType = StaticPressureResults.ObjectTypes.Duct;

      string shapeKey = GetStaticPressureShapeKey();
      // With no shape key no coefficient can be looked up; true is still returned so the traversal
      // moves on, but no row is added for this part.
      if (string.IsNullOrEmpty(shapeKey)) {
        GC.KeepAlive(this);
        return true;
      }

      double pressureLossCoefficient = 0;
      // A null table also ends the method without a row; otherwise the fixed-coefficient row below
      // takes its coefficient from table.Value.
      PressureLossCoefficientTable table = Application.CalculationTables.PressureLossCoefficients.GetTableByShapeKey(shapeKey, ref pressureLossCoefficient);
      if (table == null) {
        GC.KeepAlive(this);
        return true;
      }

      // This one point is written as both the rubber start and end of whichever row is produced.
      Point pos = node.Movement.OrignPoint;
      // Any table other than the two named lined variants gives a row with the table's fixed
      // coefficient.
      if (table.Name != "SilentBox" && table.Name != "SilentBoxNoSudden") {
        results.ObjectType = StaticPressureResults.ObjectTypes.Duct;
        StaticPressureResult res = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
        res.ResultType = StaticPressureResult.ResultTypes.Normal;
        if (IsChamber()) {
          res.ObjectName = "チャンバー ";
        }
        else if (IsConnectingDuct()) {
          res.ObjectName = "羽子板 ";
        }
        else {
          res.ObjectName = "ボックス ";
        }
        res.Coefficient = table.Value;
        res.UnfixedSize = false;
        // W receives HeightSize and H receives WidthSize, so the size text prints WidthSize as L,
        // HeightSize as W and DepthSize as H. For example, width 1000, height 600 and depth 400
        // give "1000L×600W×400H".
        res.W = this.HeightSize;
        res.H = this.WidthSize;
        res.D = this.DepthSize;
        res.SizeFormattedText = string.Format("{0}L×{1}W×{2}H", res.H, res.W, res.D);
        res.WithBracketsSizeTextOnExcel = true;
        res.RubberS = pos;
        res.RubberE = pos;
        results.Add(res);
        GC.KeepAlive(this);
        return true;
      }

      // The lined variants start from the created result and derive the coefficient from the
      // outlet and inlet geometry further down.
      results.ObjectType = StaticPressureResults.ObjectTypes.Duct;
      StaticPressureResult item = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
      item.ResultType = StaticPressureResult.ResultTypes.Normal;
      if (IsChamber()) {
        item.ObjectName = "チャンバー(内貼り)";
      }
      else if (IsConnectingDuct()) {
        item.ObjectName = "羽子板(内貼り)";
      }
      else {
        item.ObjectName = "ボックス(内貼り)";
      }

      // L2 is the part's length along the outlet direction and D1 is the smaller of the two sides
      // across it. Both stay 0 if there is no outlet item or its vector matches none of the three
      // local axes.
      double D1 = 0;
      double L2 = 0;
      // The port facing the next node selects the outlet chained item.
      int portNo = node.GetPortNo(nextNode);
      ChainedItem afterChainedItem = get_ChainedItem((short)portNo);
      if (afterChainedItem != null) {
        Point xVector = Vector;
        // An outlet along local X gives a length equal to the width (WidthSize2 for connecting
        // ducts), and D1 becomes min(HeightSize, DepthSize).
        if (afterChainedItem.Vector.IsParallel(xVector)) {
          if (IsConnectingDuct()) {
            L2 = WidthSize2;
          }
          else {
            L2 = WidthSize;
          }
          D1 = HeightSize;
          if (D1 > DepthSize) {
            D1 = DepthSize;
          }
        }
        else {
          Point yVector = YVector;
          // An outlet along local Y gives L2 = HeightSize, and D1 becomes the smaller of the width
          // and DepthSize.
          if (afterChainedItem.Vector.IsParallel(yVector)) {
            L2 = HeightSize;
            if (IsConnectingDuct()) {
              D1 = WidthSize2;
            }
            else {
              D1 = WidthSize;
            }
            if (D1 > DepthSize) {
              D1 = DepthSize;
            }
          }
          else {
            Point zVector = Normal;
            // An outlet along Normal gives L2 = DepthSize, and D1 becomes the smaller of the width
            // and HeightSize.
            if (afterChainedItem.Vector.IsParallel(zVector)) {
              L2 = DepthSize;
              if (IsConnectingDuct()) {
                D1 = WidthSize2;
              }
              else {
                D1 = WidthSize;
              }
              if (D1 > HeightSize) {
                D1 = HeightSize;
              }
            }
          }
        }

        // The port facing the previous node selects the inlet item, from which the equivalent
        // inlet size D2 is taken.
        int beforePortNo = node.GetPortNo(beforeNode);
        ChainedItem beforeChainedItem = get_ChainedItem((short)beforePortNo);
        if (beforeChainedItem != null) {
          double D2 = 0;
          // For a rectangular inlet, D2 is the geometric mean of its sides; for example, 400×100
          // gives 200.
          if (beforeChainedItem.Size.IsRectDuctCategory()) {
            D2 = System.Math.Sqrt(beforeChainedItem.Size.W * beforeChainedItem.Size.H);
          }
          else {
            double W = 0;
            double L3 = 0;
            // Otherwise Value1 is scaled by 0.001 and passed to the rectangular size converter
            // with 1.0. D2 takes the W result only when the call reports success and stays 0
            // otherwise.
            if (CalculationTables.GetRectDuctSize(0.001 * beforeChainedItem.Size.Value1, 1.0, true, ref W, ref L3)) {
              D2 = W;
            }
          }
          // This guards the divisions by L2; when L2 is zero the coefficient keeps whatever value
          // the created result had.
          if (L2 != 0.0) {
            double sizeFactor = System.Math.Pow(D2 / L2, 0.83) * 1.4;
            // K = 1.4 × (D2/L2)^0.83 × (D1/L2)^-0.53. For example, D2 = 200, L2 = 1000 and D1 =
            // 400 give 1.4 × 0.263 × 1.625 ≈ 0.60.
            item.Coefficient = System.Math.Pow(D1 / L2, -0.53) * sizeFactor;
          }
        }
      }

      item.UnfixedSize = false;
      item.W = this.HeightSize;
      item.H = this.WidthSize;
      item.D = this.DepthSize;
      item.SizeFormattedText = string.Format("{0}L×{1}W×{2}H", item.H, item.W, item.D);
      item.WithBracketsSizeTextOnExcel = true;

      //内貼り標準仕様の場合だけ圧損があるため、それ以外は0として管路数から除外する。
      if ((!IsDuctBox()) && (!IsChamber()) && (!IsConnectingDuct())) {
        // Only the object type of results changes here; the row is still added below with its
        // computed coefficient.
        results.ObjectType = StaticPressureResults.ObjectTypes.Louver;
      }
      item.RubberS = pos;
      item.RubberE = pos;
      results.Add(item);
      GC.KeepAlive(this);
      return true;
    }


    #region " IUseSymbolRatioByViewScale メンバ "
    /// <summary>
    /// Each axis's base size is read from the symbol parts item.
    /// </summary>
    public override double GetSymbolBaseSize() {
      return GetSymbolSizeBaseBySymbolPartsItem();
    }

    public override double GetSymbolBaseSizeX() {
      return GetSymbolSizeBaseBySymbolPartsItemX();
    }

    public override double GetSymbolBaseSizeY() {
      return GetSymbolSizeBaseBySymbolPartsItemY();
    }
    public override double GetSymbolBaseSizeZ() {
      return GetSymbolSizeBaseBySymbolPartsItemZ();
    }

    /// <summary>
    /// 指定した縮尺において、シンボルの大きさを変更する比率を取得する(幅方向)
    /// </summary>
    /// <param name="viewScale">縮尺</param>
    /// <returns>シンボル基本サイズに対する変更後の大きさの倍率</returns>
    public override double GetSymbolRatioByViewScale(double viewScale) {
      // The width ratio comes from symbolRatioByViewScale; the W variant below delegates here, so
      // both share one setting.
      double result = this.symbolRatioByViewScale.GetSymbolRatio(viewScale);
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// 指定した縮尺において、シンボルの大きさを変更する比率を取得する(幅方向)
    /// </summary>
    /// <param name="viewScale">縮尺</param>
    /// <returns>シンボル基本サイズに対する変更後の大きさの倍率</returns>   
    public override double GetSymbolRatioByViewScaleW(double viewScale) {
      return GetSymbolRatioByViewScale(viewScale);
    }

    /// <summary>
    /// 指定した縮尺において、シンボルの大きさを変更する比率を取得する(高さ方向)
    /// </summary>
    /// <param name="viewScale">縮尺</param>
    /// <returns>シンボル基本サイズに対する変更後の大きさの倍率</returns>    
    public override double GetSymbolRatioByViewScaleH(double viewScale) {
      double result;
      SymbolRatioByViewScale symbolScale = this.symbolRatioByViewScaleH;
      // When no height-specific setting is present, the default ratio for the given scale is used
      // instead.
      if (symbolScale != null) {
        result = symbolScale.GetSymbolRatio(viewScale);
      }
      else {
        result = SymbolRatioByViewScale.GetDefaultSymbolRatio(viewScale);
      }
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// 縮尺に対して、シンボルに指定する比率を変更する設定値のキー
    /// </summary>
    public override string GetSymbolScaleKey() {
      // This key selects which ratio-by-scale setting applies to this part's symbols.
      return "機器";
    }

    #endregion IUseSymbolRatioByViewScale メンバ 

    /// <summary>
    /// このアイテムの後ろにアイテムを追加できるかどうかを判断する
    /// </summary>
    /// <returns>true:追加できる false:できない</returns>
    public override bool CanExtendChainedItem() {
      return true;
    }

    /// <summary>
    /// このアイテムの後ろにアイテムを追加できるかどうかを判断する
    /// </summary>
    /// <param name="drawingSurface">描画時の情報</param>
    /// <returns>true:追加できる false:できない</returns>
    public override bool CanExtendChainedItem(IDrawingSurface drawingSurface) {
      // With a surface, extension is allowed only when the part is single in that viewport and
      // shows the single mark; without a surface it is always allowed.
      if (drawingSurface != null) {
        return (IsSingle(drawingSurface.ViewportID) && IsShowSingleMark()) ? true : false;
      }
      else {
        return true;
      }
    }

    public override bool IsHiddenPurposeMachine() {
      return true;
    }

    /// <summary>
    /// ダクトの板厚を取得する
    /// </summary>
    /// <returns>板厚</returns>
    public override double GetDuctThickness() {
      // Non-duct parts fall through and return 0.
      double temp = 0;
      if (IsDuct()) {
        // T16 thickness, when enabled and set, takes precedence over every other source.
        if (IsUseT16() && T16) {
          return GetDuctThicknessT16();
        }
        else {
          FabricateDuctMethodItem fabricateDuctMethodItem = GetFabricateDuctMethodItem();
          // A fabrication method in manual thickness mode overrides the parts data entirely.
          if (fabricateDuctMethodItem != null && !fabricateDuctMethodItem.Output.OutputThicknessAutoMode) {
            double resultDuctThickness = fabricateDuctMethodItem.Output.OutputThickness;
            GC.KeepAlive(this);
            return resultDuctThickness;
          }

          PartsItem partsItem = GetPartsItem();
          if (partsItem != null) {
            // The parts item's thickness property gives the starting value, which the subset
            // lookup below may replace.
            temp = StringConvert.ToDouble(partsItem.GetPropertyValue("板厚"));
          }

          PartsSubSet subSet = GetPartsSubSet();
          if (subSet != null) {
            // The subset lookup applies only to duct subsets that have pipes and are neither pipe
            // ducts nor flexible.
            if ((subSet.Pipes.Count > 0) && (subSet.IsDuct()) && (!subSet.IsPipeDuct()) && (!subSet.IsShapeFlexible())) {
              // The cardboard status of this part must equal the subset's (both cardboard or both
              // not). Thickness is then chosen for the largest of the three sizes, with temp as
              // fallback; for example, 1200×600×400 passes 1200.
              if ((IsCardboardDuctBox() || IsCardboardChamber()) == (subSet.IsRectCardboardDuct() || subSet.IsPolygonCardboardDuct())) {
                temp = subSet.GetDuctThickness(System.Math.Max(System.Math.Max(WidthSize, HeightSize), DepthSize), temp);
              }
            }
          }
        }
      }
      GC.KeepAlive(this);
      return temp;
    }

    public override FabricateDuctUnit GetFabricateDuctUnit() {
      // Boxes and chambers share one fabrication unit type, connecting ducts use another, and
      // anything else uses the base unit.
      if (IsDuctBox() || IsChamber()) {
        return new FabricateDuctUnitOfChamberBox(this);
      }
      else if (IsConnectingDuct()) {
        return new FabricateDuctUnitOfChamberConnectingDuct(this);
      }
      else {
        return base.GetFabricateDuctUnit();
      }
    }

    /// <summary>
    /// ダクト延長で対象となるワイドガイドベーン接続の図形を取得する
    /// </summary>
    /// <param name="items">対象のチェーンアイテム情報</param>
    /// <param name="entities">対象となった設備図面図形</param>
    /// <returns>対象数</returns>
    public int GetWedgeRouteEntities(List<ChainedItem> items, List<FacilityEntity> entities) {

      // Each counted neighbour adds one chained item and one entity, so the two lists grow in step
      // and result equals the number of pairs added.
      int result = 0;
      ContainerNode node = GetContainerNode();
      foreach (short portNo in ChainedItems.Keys) {
        // Port 1 of a connecting duct is skipped, so its neighbour on that side is never
        // collected.
        if ((portNo == 1) && IsConnectingDuct()) {
          continue;
        }
        ChainedItem ownChainedItem = get_ChainedItem(portNo);
        if (node != null) {
          ContainerNode nextNode = node.GetNodeOfPortNoSide(portNo);
          // Only neighbour nodes with a positive ID are looked up as entities.
          if (nextNode != null && nextNode.ID > 0) {
            FacilityEntity nextNodeOwner = FindEntity(nextNode.ID) as FacilityEntity;
            // The neighbour's own port facing back to this node selects its chained item; the pair
            // is added only when that item exists.
            short nextPortNo = (short)nextNode.GetPortNo(node);
            if (nextNodeOwner != null && nextNodeOwner.get_ChainedItem(nextPortNo) != null) {
              items.Add(nextNodeOwner.get_ChainedItem(nextPortNo));
              entities.Add(nextNodeOwner);
              result++;
            }
          }
        }
      }
      GC.KeepAlive(this);
      return result;
    }

    public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_PartsInfos() {

      // The part code depends on the shape predicate checked first; "***" is the fallback for
      // parts matching none of them.
      string condition;
      if (IsMetalChamber()) {
        condition = "204";
      }
      else if (IsMetalDuctBox()) {
        condition = "205";
      }
      else if (IsConnectingDuct()) {
        condition = "206";
      }
      else {
        condition = "***";
      }

      var result = new List<Tuple<string, string, string>>();

      string insul = "";
      // The insulation suffix appears only for insulated parts with positive thickness; its text
      // is the "BooleanType" list name for InsulationType.
      if (IsInsulation && (InsulationThickness > 0)) {
        var insulationValueList = Application.ValueLists["BooleanType"];
        insul = " " + insulationValueList.get_NameOfValue(InsulationType.ToString());
      }

      string notch = "";
      if (IsNotch) {
        ValueList notchList = Application.ValueLists["ChamberNotchType"];
        // A notched part appends " 切り欠き(name)", where the name comes from the "ChamberNotchType"
        // list for NotchType.
        notch = " " + "切り欠き" + "(" + notchList.get_NameOfValue(NotchType.ToString()) + ")";
      }

      // Three rows are produced; shape and orientation are always exported as "0"/"なし".
      result.Add(new Tuple<string, string, string>("部材ID", condition, EntityName + notch + insul));
      result.Add(new Tuple<string, string, string>("形状", "0", "なし"));
      result.Add(new Tuple<string, string, string>("向き", "0", "なし"));
      GC.KeepAlive(this);
      return result;
    }

    public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters() {

      var result = new List<Tuple<string, string, string>>();

      // For boxes and chambers, the footprint is the connectable box's rectangle seen along world
      // Z.
      if (IsDuctBox() || IsChamber()) {
        var fabricateDuctBox = GetConnectableBox();
        Point zVector = Point.ZVector;
        Rectangle rect = fabricateDuctBox.GetRectangle(zVector);

        Point xVector = Point.XVector;
        // This is true when the rectangle's Y direction has a larger world-X component than its X
        // direction. W then takes rect.Width and L takes rect.Height; otherwise the two are
        // swapped.
        bool rectVectorIsParallelToX = System.Math.Abs(rect.Vector.ComponentsOfVector(xVector)) < System.Math.Abs(rect.YVector.ComponentsOfVector(xVector));

        List<double> othAxis = new List<double>();
        othAxis.Add(WidthSize);
        othAxis.Add(HeightSize);
        othAxis.Add(DepthSize);
        // List.Remove drops only the first equal value, so removing the two footprint sides leaves
        // the third size for H. For example, sizes 1000, 600 and 400 with a 1000×600 footprint
        // leave 400, and one element always remains.
        othAxis.Remove(rect.Width);
        othAxis.Remove(rect.Height);

        result.Add(new Tuple<string, string, string>("W", (rectVectorIsParallelToX ? rect.Width : rect.Height).ToString(), ""));
        result.Add(new Tuple<string, string, string>("H", othAxis[0].ToString(), ""));
        result.Add(new Tuple<string, string, string>("L", (rectVectorIsParallelToX ? rect.Height : rect.Width).ToString(), ""));

        // S1 and S2 are exported only for notched parts.
        if (IsNotch) {
          result.Add(new Tuple<string, string, string>("S1", S1Size.ToString(), ""));
          result.Add(new Tuple<string, string, string>("S2", S2Size.ToString(), ""));
        }
      }
      else if (IsConnectingDuct()) {
        // The swap flag fixes the orientation; the inlet sizes P1/P2 and the outlet sizes e1/e2
        // are swapped together so the pairs stay matched.
        bool D5 = IsFabricateDuctSizeSwap();
        Point YVector = GetFabricateDuctYVector(D5);

        // The inlet at port 1 is read without a null check, so a connecting duct must have a
        // chained item on that port here.
        double P1 = get_ChainedItem(1).Size.Value1;
        double P2 = get_ChainedItem(1).Size.Value2;
        double e1 = HeightSize;
        double e2 = DepthSize;
        if (D5) {
          Calc.Swap(ref P1, ref P2);
          Calc.Swap(ref e1, ref e2);
        }
        result.Add(new Tuple<string, string, string>("W1", P1.ToString(), ""));
        result.Add(new Tuple<string, string, string>("H1", P2.ToString(), ""));
        result.Add(new Tuple<string, string, string>("W2", e1.ToString(), ""));
        result.Add(new Tuple<string, string, string>("H2", e2.ToString(), ""));
        result.Add(new Tuple<string, string, string>("L", WidthSize.ToString(), ""));
        result.Add(new Tuple<string, string, string>("L2", WidthSize2.ToString(), ""));

        Point item = GetCenterPoint();
        // O1 is the offset along YVector between the +Y edge of the outlet (centre + e1/2) and
        // that of the inlet (port point + P1/2). For example, P1 = 300 and e1 = 500 with aligned
        // centres gives 250 − 150 = 100.
        Point ZVector2 = YVector * P1 * 0.5;
        Point p = get_ChainedItem(1).Point + ZVector2;
        Point YVector3 = YVector * (e1) * 0.5;
        Point q = item + YVector3;
        double D3 = Point.ComponentsOfVector(q - p, YVector);
        result.Add(new Tuple<string, string, string>("O1", Calc.Round(D3).ToString(), ""));
        Point YVector2 = YVector * P1 * 0.5;
        // O2 does the same for the −Y edges, measured along −YVector, so the same example also
        // gives 100.
        p = get_ChainedItem(1).Point - (YVector2);
        Point YVector4 = YVector * e1 * 0.5;
        q = (item) - (YVector4);
        double D4 = Point.ComponentsOfVector(q - p, (-YVector));
        result.Add(new Tuple<string, string, string>("O2", Calc.Round(D4).ToString(), ""));

        // The third axis is the cross product of the inlet direction and YVector. Z is the offset
        // between the outlet and inlet lower edges along it, using P2 and e2.
        Point XVector3 = Point.Cross(get_ChainedItem(1).Vector, YVector);
        Point YVector5 = XVector3 * (P2) * 0.5;
        p = get_ChainedItem(1).Point - (YVector5);
        Point YVector6 = XVector3 * e2 * 0.5;
        double D6 = Point.ComponentsOfVector((item) - (YVector6) - p, XVector3);
        result.Add(new Tuple<string, string, string>("Z", Calc.Round(D6).ToString(), ""));
      }
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// 単体での部材作図時の配検用情報を取得する
    /// </summary>
    /// <param name="drawingSurface">配管用の描画情報</param>
    /// <param name="dispScale">２表示する時の縮尺</param>
    /// <returns>配管用に作図される配置情報</returns>
    public override PartsAlignmentInfo GetSinglePartsAlignmentInfo(IDrawingSurface drawingSurface, double dispScale) {

      double single2ViewportScale;
      // For Single2 and Paper2 surfaces, an explicit dispScale is turned into its reciprocal (50
      // gives 0.02). A value of -1 falls back to the surface's transform scale, as all other
      // surface types do.
      if (drawingSurface.Type == DrawingSurfaceType.Single2 || drawingSurface.Type == DrawingSurfaceType.Paper2) {
        if (dispScale != -1) {
          single2ViewportScale = 1 / dispScale;
        }
        else {
          single2ViewportScale = drawingSurface.TransformScale;
        }
      }
      else {
        single2ViewportScale = drawingSurface.TransformScale;
      }
      double single1ViewportScale;

      double xScale = 1;
      double yScale = 1;
      double zScale = 1;

      double singleScale = get_SingleScale(drawingSurface.ViewportID);
      // The per-viewport single scale multiplies the part's own SingleScale.
      double totalSingleScale = SingleScale * singleScale;


      PartsAlignmentInfo info = new PartsAlignmentInfo();
      // Plane display builds alignment info from the surface; otherwise the stored
      // PartsAlignmentInfo is used, and its Scale and axis scales are overwritten below.
      if (SinglePlaneDisp) {
        info = GetSinglePlaneDispPartsAlignmentInfo(drawingSurface);
      }
      else {
        info = PartsAlignmentInfo;
      }
      
      double singleSclae = info.Scale;
      // Paper mode converts the viewport scale back to a ratio denominator (0.02 gives 50) and
      // looks up symbol ratios for it.
      if (SinglePaperMode) {
        single1ViewportScale = 1 / single2ViewportScale;

        if (EnablePropertySingleSizeAxis) {
          xScale = GetSymbolRatioByViewScaleX(single1ViewportScale);
          yScale = GetSymbolRatioByViewScaleY(single1ViewportScale);
          zScale = GetSymbolRatioByViewScaleZ(single1ViewportScale);
          // In per-axis mode the uniform factor is reset to 1, so the ratios act only through
          // ScaleX, ScaleY and ScaleZ.
          singleSclae = 1;
        }
        else {
          singleSclae = GetSymbolRatioByViewScale(single1ViewportScale);
        }
      }

      info.Scale = singleSclae * totalSingleScale;
      info.ScaleX = SingleScaleX * xScale;
      info.ScaleY = SingleScaleY * yScale;
      info.ScaleZ = SingleScaleZ * zScale;

      if (SinglePaperMode) {
        // Paper mode additionally multiplies by SingleBaseScale / single2ViewportScale; for
        // example, base 1 and scale 0.02 multiply Scale by 50.
        info.Scale = (SingleBaseScale / single2ViewportScale) * info.Scale;
      }

      return info;
    }

    #region " CEQ出力 "
    /// <summary>
    /// 大ダクトに対して、部材配管情報を出力される値を取得する
    /// </summary>
    private string[] GetCEQFormatPipe(string[] format, CEQExportFile ceqFile) {
      // File versions below 5 get null instead of a filled array.
      if (ceqFile.FileVersion < 5) {
        GC.KeepAlive(this);
        return null;
      }

      CEQExportChain result;
      List<CEQExportChain> list = new List<CEQExportChain>();

      // One export chain is built for each non-null chained item, in dictionary key order.
      var items = this.items;
      if (items != null && items.Count > 0) {
        foreach (short portNo in items.Dictionary.Keys) {
          ChainedItem item = items[portNo];
          if (item != null) {
            list.Add(GetCEQExportChain(ceqFile, item));
          }
        }
      }

      string[] beCode = GetCEQBeCode(ceqFile);
      // The three elements of the BE code fill fields 4 to 6.
      format[4] = beCode[0];
      format[5] = beCode[1];
      format[6] = beCode[2];

      uint viewportID = ceqFile.ViewportID;
      string singleCode = GetCEQSingleCode(ceqFile.FileVersion, viewportID);
      format[7] = singleCode;
      // Fields 11 to 20 default to "0" and are then overwritten by the refrigerant chain entries
      // below.
      format[8] = "0";
      format[9] = WidthSize.ToString();
      format[10] = HeightSize.ToString();
      format[11] = "0";
      format[12] = "0";
      format[13] = "0";
      format[14] = "0";
      format[15] = "0";
      format[16] = "0";
      format[17] = "0";
      format[18] = "0";
      format[19] = "0";
      format[20] = "0";

      int exportCount = 0;
      int listIndex = 0; 
      if (0 < list.Count) {
        // At most ten chain entries are written, from field 11 onward. A chain whose size is none
        // of the three refrigerant categories uses no slot, and the loop stops once the list is
        // exhausted.
        while (exportCount < 10) {

          string result2 = null;
          result = list[listIndex];
          if (result != null) {
            if (result.Item.Size.IsCopperRefrigerantPipeCategory()) {
              // Each entry carries three comma-separated diameters: copper gives "inside,,",
              // two-pipe gives "liquid,gas," and three-pipe gives all three.
              result2 = result.Item.Size.Inside + ",,";
            }
            else if (result.Item.Size.IsRefrigerantPipe2Category()) {
              result2 = result.Item.Size.LiquidInside + "," + result.Item.Size.GasInside + ",";
            }
            else if (result.Item.Size.IsRefrigerantPipe3Category()) {
              result2 = result.Item.Size.LiquidInside + "," + result.Item.Size.GasInside + "," + result.Item.Size.Gas2Inside;
            }

            if (result2 != null) {
              string pcCodeText = result.Construction;
              string divideText = ",";
              // Each entry joins the chain text, the diameters and the construction code with
              // commas.
              string exportText = GetCEQFormatChains(ceqFile, result) + divideText + result2 + divideText + pcCodeText;
              format[exportCount + 11] = exportText;
              exportCount++;
            }
          }
          listIndex++;
          if (listIndex >= list.Count) {
            break;
          }
        }
      }


      format[21] = "0";
      format[22] = "0";
      format[23] = "0";

      // Version 7 and later write an empty field where earlier versions write "0"; field 36
      // follows the same rule.
      if (ceqFile.FileVersion < 7) {
        format[24] = "0";
      }
      else {
        format[24] = "";
      }
      format[25] = Vector.ToCEQString();
      format[26] = YVector.ToCEQString();
      // The exported position is BasePoint moved half the depth along Normal.
      Point point = Normal * (DepthSize * 0.5);
      Point p = BasePoint + (point);
      format[27] = GetCEQPoint(ceqFile, p);
      format[28] = "0";
      format[29] = "0";
      format[30] = "0";
      format[31] = "0";
      format[32] = "-1,-1,-1,-1";
      format[33] = "0";
      format[34] = GetCEQPurposeCode(ceqFile);
      format[35] = GetCEQFlowVolume();

      if (ceqFile.FileVersion < 7) {
        format[36] = "0";
      }
      else {
        format[36] = "";
      }

      GC.KeepAlive(this);
      return format;
    }

    /// <summary>
    /// ダクトに対して、形状情報を出力される値を取得する
    /// </summary>
    private string[] GetCEQFormatDuct(string[] format, CEQExportFile ceqFile) {
      // Connecting ducts use their own field layout; every other shape uses the box/chamber
      // layout.
      if (IsConnectingDuct()) {
        return GetCEQFormatConnectingDuct(format, ceqFile);
      }
      else {
        return GetCEQFormatBoxChamber(format, ceqFile);
      }
    }

    private string[] GetCEQFormatBoxChamber(string[] format, CEQExportFile ceqFile) {

      // Field 5 differs between duct boxes and every other part reaching this method.
      if (IsDuctBox()) {
        format[4] = "7";
        format[5] = "2";
      }
      else {
        format[4] = "7";
        format[5] = "3";
      }
      string perforationValue;
     
      // LA, WA and HA carry width, height and depth, the same order as the static-pressure size
      // text.
      format[6] = "LA=" + WidthSize;
      format[7] = "WA=" + HeightSize;
      format[8] = "HA=" + DepthSize;

      // FG is 1 only for insulated parts whose InsulationType is false, and 0 otherwise.
      if (IsInsulation && !InsulationType) {
        perforationValue = "1";
      }
      else {
        perforationValue = "0";
      }
      format[9] = "FG=" + perforationValue;

      format[10] = "0";
      format[11] = "0";
      format[11] = "0";
      format[12] = "0";
      format[13] = "0";
      format[14] = "0";
      format[15] = "0";
      format[16] = "0";
      format[17] = "0";
      format[18] = "0";
      format[19] = "0";
      format[20] = "0";
      format[21] = "0";
      format[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);
      format[23] = GetCEQFormatDuctMaterial(ceqFile);
      format[24] = "";
      uint viewportID = ceqFile.ViewportID;
      string singleCode = GetCEQSingleCode(ceqFile.FileVersion, viewportID);
      format[25] = singleCode;

      double halfDepth = DepthSize * 0.5;
      Point point = Normal * (halfDepth);
      Point p = BasePoint + (point);
      format[26] = GetCEQPoint(ceqFile, p);
      format[27] = "0";
      format[28] = "0";
      format[29] = "0";
      format[30] = "0";
      Point vector = Vector;
      format[31] = vector.ToCEQString();
      Point yVector = YVector;
      format[32] = yVector.ToCEQString();
      format[33] = GetCEQPurposeCode(ceqFile);
      format[34] = GetCEQAirVolume();
      format[35] = "-1,-1,-1,-1";
      // With T16 set, field 36 is the T16 thickness followed by ",0,0".
      if (T16) {
        double ductThicknessT = GetDuctThicknessT16();
        string insideText2 = ",0,0";
        string insideText = ductThicknessT.ToString() + insideText2;
        format[36] = insideText;
      }
      else {
        format[36] = "0,0,0";
      }
      GC.KeepAlive(this);
      return format;
    }

    private string[] GetCEQFormatConnectingDuct(string[] format, CEQExportFile ceqFile) {
      // Index 1 of the chains array is read as the inlet, so the array must hold at least two
      // entries.
      CEQExportChain[] ceqExportChains = GetCEQExportChains(ceqFile);
      format[4] = "7";
      format[5] = "1";

      format[6] = "WA=" + ceqExportChains[1].Item.Size.W;
      format[7] = "WB=" + HeightSize;
      format[8] = "HA=" + ceqExportChains[1].Item.Size.H;
      format[9] = "HB=" + DepthSize;
      // NA is the length beyond WidthSize2; for example, WidthSize 800 and WidthSize2 300 give
      // NA=500 and LB=300.
      double remainingWidth = WidthSize - WidthSize2;
      format[10] = "NA=" + remainingWidth;
      format[11] = "LB=" + WidthSize2;
      format[12] = "0";
      format[13] = "0";
      format[14] = "0";
      format[15] = "0";
      format[16] = "0";
      format[17] = "0";
      format[18] = "0";
      format[19] = "0";
      format[20] = "0";
      format[21] = "0";
      format[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);
      format[23] = GetCEQFormatDuctMaterial(ceqFile);
      format[24] = "";
      uint viewportID = ceqFile.ViewportID;
      string singleCode = GetCEQSingleCode(ceqFile.FileVersion, viewportID);
      format[25] = singleCode;
      format[26] = GetCEQPoint(ceqFile, ceqExportChains[1].Item.Point);
      format[27] = GetCEQFormatChains(ceqFile, ceqExportChains[1]);
      // The end point is BasePoint moved WidthSize along Vector and half the depth along Normal,
      // written with a trailing ",0".
      Point point = Normal * DepthSize / 2.0;
      Point vector = Vector * WidthSize;
      Point p = BasePoint + (vector) + (point);
      string zeroSuffix = ",0";
      string insideText = GetCEQPoint(ceqFile, p) + zeroSuffix;
      format[28] = insideText;
      format[29] = "0";
      format[30] = "0";
      Point vector2 = Vector;
      format[31] = vector2.ToCEQString();
      // The Y direction is written negated here, unlike the box/chamber layout.
      Point yVector = -YVector;
      format[32] = yVector.ToCEQString();
      format[33] = GetCEQPurposeCode(ceqFile);
      format[34] = GetCEQAirVolume();
      format[35] = "-1,-1,-1,-1";
      if (T16) {
        double ductThicknessT = GetDuctThicknessT16();
        string insideText2 = ",0,0";
        string thicknessText = ductThicknessT.ToString() + insideText2;
        format[36] = thicknessText;
      }
      else {
        format[36] = "0,0,0";
      }
      GC.KeepAlive(this);
      return format;
    }

    /// <summary>
    /// 部材配管に対して、梱包情報を出力される値を取得する
    /// </summary>
    private string[] GetCEQFormatElBox(string[] format, CEQExportFile ceqFile) {
     
      // The packing row uses fixed type codes, and EBL, EBW and EBH carry width, height and depth.
      format[4] = "A1";
      format[5] = "0";
      format[6] = "EBL=" + WidthSize;
      format[7] = "EBW=" + HeightSize;
      format[8] = "EBH=" + DepthSize;
      format[9] = "0";
      format[10] = "0";
      format[11] = "0";
      format[11] = "0";
      format[12] = "0";
      format[13] = "0";
      format[14] = "0";
      format[15] = "0";
      format[16] = "0";
      format[17] = "0";
      format[18] = "0";
      format[19] = "0";
      format[20] = "0";
      format[21] = "0";
      format[22] = "0";
      format[23] = "0";
      format[24] = "";
      format[25] = "0";
      double depth = DepthSize * 0.5;

      Point z = Normal * (depth);
      Point p = BasePoint + (z);
      format[26] = GetCEQPoint(ceqFile, p);
      format[27] = "0";
      format[28] = "0";
      format[29] = "0";
      format[30] = "0";
      Point vector = Vector;
      format[31] = vector.ToCEQString();
      Point yVector = YVector;
      format[32] = yVector.ToCEQString();
      // Field 33 carries the EL work code instead of the purpose code used by the duct layouts.
      format[33] = GetCEQELWorkCode();
      format[34] = "0";
      format[35] = "0";
      if (ceqFile.FileVersion < 7) {
        format[36] = "0";
      }
      else {
        format[36] = "";
      }
      GC.KeepAlive(this);
      return format;
    }
    #endregion "CEQ出力"
    
  }
}
