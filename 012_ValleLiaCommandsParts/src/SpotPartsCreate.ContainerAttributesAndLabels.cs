/*
 * Supports the spot-parts placement command while points are being picked. It checks whether a
 * candidate point may be accepted when parts are to be placed relative to a room. It also works
 * out the shared attributes of a connecting container from the two parts it joins, finds the
 * placement direction and the nearest chained item when connecting to a selected part, and builds
 * a route information label and centre-line rubber lines for the current symbol. All of these read
 * and change state shared across the partial class: the point sub-commands cmdSelectPoint and
 * cmdSelectBasePoint, rubberItem, the dialog, createArg and fEntity. IsSelectingPoint resets the
 * sub-commands' cursor and tooltip on every call, so each call judges its candidate point afresh.
 */
using System;
using ValleLia.Drawing;
using Forms = System.Windows.Forms;
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Primitives.Text;
using Text = System.Text.RegularExpressions;
using Environment = System.Environment;
using BimInformation;
using SpreadsheetGear;
using System.Xml.Serialization;
using ValleLia.Entities.Architecture;
using ConstructionTools;
using Layer = ValleLia.Entities.Drawing.Layer;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Parts
{
  //パーツの配置
  public partial class SpotPartsCreate : Command
  {
    #region"コマンド"
    #region"private"

    #region"IsSelectingPoint 配置点選択中"
    /// <summary>
    /// 配置点選択中
    /// </summary>
    /// <param name="tempItem">配置点</param>
    /// <returns>点を選択する場合：true、その他：false</returns>
    private bool IsSelectingPoint(SelectedPoint tempItem)
    {
      // With no candidate point there is nothing to check against a room, so picking simply
      // continues.
      if(tempItem == null)
      {
        return true;
      }
      else if ((base.SelectItem != cmdSelectBasePoint) && (base.SelectItem != cmdSelectPoint))
      {
        // The room check applies only while one of the two point sub-commands is active; any other
        // selection step is accepted as is.
        return true;
      }
      //*********************************************************
      cmdSelectPoint.CursorName = "";
      // Clear the "No" cursor, tooltip message and hidden-height flag that a rejection at the end
      // of this method may have left, on both sub-commands, before judging the new point.
      cmdSelectPoint.ToolTipText = "";
      cmdSelectPoint.HideHeightOfToolTip = false;
      cmdSelectBasePoint.CursorName = "";
      cmdSelectBasePoint.ToolTipText = "";
      cmdSelectBasePoint.HideHeightOfToolTip = false;
      //*********************************************************
      if(createArg.IsConnectMode && (selectedChainedItems.Length > 0) && (selectedChainedItems[0] != null))
      {
        // In connect mode, once a chained item has been selected, the room check is skipped and
        // the point is accepted.
        return true;
      }
      //*********************************************************
      // 部屋を高さの基準とする場合
      //*********************************************************
      if((heightPanel != null) && heightPanel.IsRoomHeight)
      {
        //基準となる座標の検出
        int baseposFlag = 0;
        // baseposFlag records how basePos was found: 0 means no base applies (accepted with the
        // height hidden), -1 means a shape-based base was tried but gave no point, 1 means it was
        // derived from the shape or current point, and 2 means it is the first point already
        // picked.
        Point basePos = tempItem.Point;
        if (base.SelectItem == cmdSelectBasePoint && cmdSelectBasePoint.Count == 0)
        {
          // Only for SimpleFaone and MusenFaone, and only while the first base point is being
          // picked with a rubber polygon shown, is the base taken from that polygon.
          if((spotType == SpotPartsAlignmentPanel.SpotTypes.SimpleFaone || spotType == SpotPartsAlignmentPanel.SpotTypes.MusenFaone) && rubberPolygon != null)
          {
            baseposFlag = -1;
            // The flag is set to -1 before the lookup and rises to 1 only if at least one point
            // comes back; -1 later skips the room search, so the point is rejected.
            PointArray points = GetPoints_CreateEntityBaseSelectBasePoint(tempItem, rubberPolygon.Points);
            if (points.Count > 0)
            {
              basePos = points[0];
              baseposFlag = 1;
            }
          }
        }
        else if (base.SelectItem == cmdSelectPoint)
        {
          //非常照明_S EL-S-7,EL-S-8
          if (spotType == SpotPartsAlignmentPanel.SpotTypes.EmergencyLightingSmall)
          {
            // For EmergencyLightingSmall the base is derived only after two points are picked,
            // using the edges of the rubber rectangle they form.
            if (cmdSelectPoint.Count == 2 && rubberRectangle!=null)
            {//1本目と2本目で長方形を作る
              baseposFlag = -1;
              PointArray points01 = new PointArray();
              {
                points01.Add(rubberRectangle.Shape.Edges);
                PointArray points = GetPoints_CreateEntityBaseSelectBasePoint(tempItem, points01);
                if (points.Count > 0)
                {
                  basePos = points[0];
                  baseposFlag = 1;
                }
              }
            }
          }//非常照明_L EL-S-9,EL-S-10
          else if(spotType == SpotPartsAlignmentPanel.SpotTypes.EmergencyLighting || spotType == SpotPartsAlignmentPanel.SpotTypes.EmergencyLightingLarge)
          {
            // With one point picked, a rectangle is built from that point and the current one, and
            // its first corner becomes the base; the flag is 1 even if no corner is returned, and
            // then basePos stays at the current point.
            if (cmdSelectPoint.Count == 1)
            {
              baseposFlag = 1;
              Point baseP01 = cmdSelectPoint[0].Point;
              Point baseP02 = tempItem.Point;
              // Heights are dropped so that the rectangle is computed in plan.
              baseP01.Z = 0;
              baseP02.Z = 0;
              PointArray rpoints = GetPoints_CreateEntityBaseEmergencyLightingRectangle(baseP01, baseP02,0,tempItem.Normal,tempItem.Vector);
              if (rpoints.Count>0)
              {
                basePos = rpoints[0];
              }
            }
          }
          else if(spotType == SpotPartsAlignmentPanel.SpotTypes.Line || spotType == SpotPartsAlignmentPanel.SpotTypes.Rectangle)
          {
            //平行線出し
            if (alignmentPanel.Equalizing == true)
            {
              // In equalizing mode the base is the first point of the line or rectangle spanned by
              // the picked point and the current point; with no point picked yet the flag stays 0
              // and the point is accepted.
              if (cmdSelectPoint.Count == 1)
              {
                baseposFlag = 1;
                PointArray cpoints;
                if (spotType == SpotPartsAlignmentPanel.SpotTypes.Line)
                {
                  cpoints = GetPoints_CreateEntityBaseLine(false, cmdSelectPoint[0].Point, tempItem.Point);
                }
                else
                {
                  cpoints = GetPoints_CreateEntityBaseRectangle(false, cmdSelectPoint[0].Point, tempItem.Point, tempItem.Normal, tempItem.Vector);
                }
                if (cpoints.Count > 0)
                {
                  basePos = cpoints[0];
                }
              }
            }
            else
            {
              // Without equalizing, the current point serves as the base (flag 1) until a first
              // point exists, and then that first point is used (flag 2).
              baseposFlag = 1;
              if (cmdSelectPoint.Count > 0)
              {
                basePos = cmdSelectPoint[0].Point;
                baseposFlag = 2;
              }
            }
          }
          else if(spotType != SpotPartsAlignmentPanel.SpotTypes.SimpleFaone && spotType != SpotPartsAlignmentPanel.SpotTypes.MusenFaone)
          {
            // Every other type except SimpleFaone and MusenFaone follows the same rule, so for
            // those two, in point selection the flag stays 0.
            baseposFlag = 1;
            if(cmdSelectPoint.Count > 0)
            {
              basePos = cmdSelectPoint[0].Point;
              baseposFlag = 2;
            }
          }
        }
        //***********************************************
        string layer = "";
        string errMsg = null;
        //***********************************************
        if((tempItem.Viewport != null) && tempItem.Viewport.Normal.IsParallel(Point.ZVector) && baseposFlag >= 0)
        {
          if(baseposFlag == 0)
          {
            // No base applies here, so the point is accepted and only the height is left out of
            // the tooltip.
            cmdSelectPoint.HideHeightOfToolTip = true;
            cmdSelectBasePoint.HideHeightOfToolTip = true;
            return true;
          }
          else
          {
            errMsg = null;
            // FindRooms receives layer, errMsg and basePos by reference, together with the ceiling
            // choice and the room offset height; it is expected to set layer when a room is found.
            Viewport vp = tempItem.Viewport;
            // 部屋検索
            FindRooms(vp, heightPanel.IsCeiling, heightPanel.RoomOffsetHeight, ref layer, ref errMsg, ref basePos);
          }
        }
        // An empty layer means no room was found, or the search was skipped because of the view or
        // a -1 flag. The point is refused, and the active sub-command shows why.
        if(string.IsNullOrEmpty(layer))
        {
          if(base.SelectItem == cmdSelectPoint)
          {
            if(tempItem.SearchPointType == SearchPointType.None)
            {
              // The "No" cursor is shown only when the point is not snapped to anything
              // (SearchPointType.None).
              cmdSelectPoint.CursorName = "No";
            }
            cmdSelectPoint.HideHeightOfToolTip = true;
            // The message says that placing in a room is selected but there is no room.
            cmdSelectPoint.ToolTipText = "「部屋に配置する」が選択されていますが、部屋がありません。";
          }
          else
          {
            if(tempItem.SearchPointType == SearchPointType.None)
            {
              cmdSelectBasePoint.CursorName = "No";
            }
            cmdSelectBasePoint.HideHeightOfToolTip = true;
            cmdSelectBasePoint.ToolTipText = "「部屋に配置する」が選択されていますが、部屋がありません。";
          }
          if (spotType == SpotPartsAlignmentPanel.SpotTypes.SimpleFaone ||
            spotType == SpotPartsAlignmentPanel.SpotTypes.MusenFaone||
            spotType == SpotPartsAlignmentPanel.SpotTypes.EmergencyLightingSmall)
          {
            //菱形出しの場合は菱形出し情報のみ参照できるようにする
            int index = 0;
            // Removes every rubber item that is neither a Rectangle nor a Polyline. After a
            // removal the index steps back, so the item shifted into that slot is checked next.
            // For example, [Line, Rect, Line] becomes [Rect, Line] with the index back at 0; Rect
            // is kept; then the last Line is removed and the loop ends.
            if (index < rubberItem.Count)
            {
              while (true)
              {
                if (!(((rubberItem[index] is ValleLia.Primitives.Rectangle) || (rubberItem[index] is ValleLia.Primitives.Polyline))))
                {
                  rubberItem.Remove(rubberItem[index]);
                  index--;
                }
                index++;
                if(index >= rubberItem.Count)
                {
                  break;
                }
              }
            }
          }
          else
          {
            // For all other spot types, every rubber item is discarded.
            rubberItem.Clear();
          }
          if((base.SelectItem == cmdSelectPoint) && (baseposFlag == 2))
          {
            // When the refused point came after a first point was already picked (flag 2), the
            // sub-command sets its base point and clears its picks, so selection starts over.
            cmdSelectPoint.SetBasePoint();
            cmdSelectPoint.Clear();
          }
          GC.KeepAlive(this); // Keep Alive Command Instance.
          // false tells the caller to refuse this candidate point.
          return false;
        }
      }
      return true;
    }
    #endregion
    #region"SetContainerAttribute 台属性設定"
    /// <summary>
    /// 台属性設定
    /// </summary>
    /// <param name="container">接続台</param>
    /// <param name="fentity0">部品0</param>
    /// <param name="fentity1">部品1</param>
    /// <param name="no0">部品0チェーン番号</param>
    /// <param name="no1">部品1チェーン番号</param>
    /// <returns>成功状態</returns>
    protected bool SetContainerAttribute(Container container, ref FacilityEntity fentity0, ref FacilityEntity fentity1, ref short no0, ref short no1)
    {
      // A null container fails at once, before any attribute is created.
      if (container == null)
      {
        return false;
      }
      // 管属性生成
      container.CommonAttribute = new FacilityCommonAttribute();
      //-----------------------------------
      Layer       layer0, layer1;
      Purpose     purpose0, purpose1;
      PartsSubSet subset0, subset1;
      //-----------------------------------
      layer0   = null;
      layer1   = null;
      purpose0 = null;
      purpose1 = null;
      subset0  = null;
      subset1  = null;
      //-----------------------------------
      if (GetLayerPurposeSubset(fentity0, no0, ref layer0, ref purpose0, ref subset0) &&
        GetLayerPurposeSubset(fentity1, no1, ref layer1, ref purpose1, ref subset1) == true)
      {
        // The subset starts at 0 and layer and purpose default to part 0. An electric purpose0
        // gives way to part 1 only when layer1 has a subset and layer0 has none; otherwise part 1
        // wins only when purpose0 is unset and purpose1 is set.
        container.CommonAttribute.PartsSubSetID = 0;
        if ((purpose0 != null) && (layer0 != null))
        {
          container.CommonAttribute.LayerID   = layer0.ID;
          container.CommonAttribute.PurposeID = purpose0.ID;
          if (purpose0.IsElectric())
          {
            if ((layer1 != null) && (layer1.PartsSubSetID != 0) && (layer0.PartsSubSetID == 0))
            {
              container.CommonAttribute.LayerID   = layer1.ID;
              container.CommonAttribute.PurposeID = purpose1.ID;
            }
          }
          else if ((purpose1 != null) && (layer1 != null) && !purpose1.IsNoSetting() && purpose0.IsNoSetting())
          {
            container.CommonAttribute.LayerID   = layer1.ID;
            container.CommonAttribute.PurposeID = purpose1.ID;
          }
        }
        if (container.CommonAttribute.PartsSubSetID == 0)
        {
          // The subset is chosen in this order: chamber with route, box with route, diffuser with
          // box, and finally a comparison of the two subsets' size categories.
          if ((fentity0.IsChamber() == true) && (fentity1.IsRoute() == true))
          {
            uint subsetID1 = fentity1.GetPartsSubSetID();
            if (subsetID1 == 0)
            {
              // When the route reports no subset of its own, the subset found for its chain number
              // is used instead.
              subsetID1 = subset1.ID;
            }
            container.CommonAttribute.PartsSubSetID = subsetID1;
          }
          else if ((fentity1.IsChamber() == true) && (fentity0.IsRoute() == true))
          {
            uint subsetID0 = fentity0.GetPartsSubSetID();
            if (subsetID0 == 0)
            {
              subsetID0 = subset0.ID;
            }
            container.CommonAttribute.PartsSubSetID = subsetID0;
          }
          else
          {
            uint mask01;
            if (IsBox(fentity0) == true && fentity1.IsRoute() == true)
            {
              // 梁部形状:四角より経路が優先
              container.CommonAttribute.PartsSubSetID = GetFlexiblePartsSubsetID();
              // A flexible duct's own nonzero subset overrides the generic flexible subset.
              if (fentity1.IsFlexibleDuct() == true)
              {
                if ((mask01 = fentity1.GetPartsSubSetID()) != 0)
                {
                  container.CommonAttribute.PartsSubSetID = mask01;
                }
              }
            }
            else if (IsBox(fentity1) == true && fentity0.IsRoute() == true)
            {
              // 梁部形状:四角より経路が優先
              container.CommonAttribute.PartsSubSetID = GetFlexiblePartsSubsetID();
              if (fentity0.IsFlexibleDuct() == true)
              {
                if ((mask01 = fentity0.GetPartsSubSetID()) != 0)
                {
                  container.CommonAttribute.PartsSubSetID = mask01;
                }
              }
            }
            else
            {
              // A diffuser joined to a box gets the rectangle subset when its chained item 1 has a
              // rectangular duct size, and the spiral subset otherwise, including when item 1 is
              // missing.
              if ((IsBox(fentity1) == true) && (fentity0 is Diffuser))
              {
                // ディフューザは経路と同じ属性とします
                if ((fentity0.get_ChainedItem(1) != null) && fentity0.get_ChainedItem(1).Size.IsRectDuctCategory())
                  container.CommonAttribute.PartsSubSetID = GetRectanglePartsSubsetID();
                else
                  container.CommonAttribute.PartsSubSetID = GetSpiralPartsSubsetID();
              }
              else
              {
                // With equal size categories part 0's subset is used, unless only part 1 passes
                // IsPriorityAttribute. In that case part 1's subset is used, and also its layer
                // and purpose when its purpose is set.
                if (subset0.GetSizeCategory() == subset1.GetSizeCategory())
                {
                  container.CommonAttribute.PartsSubSetID = subset0.ID;
                  if (IsPriorityAttribute(fentity1) == true && IsPriorityAttribute(fentity0) == false)
                  {
                    container.CommonAttribute.PartsSubSetID = subset1.ID;
                    if (!purpose1.IsNoSetting())
                    {
                      container.CommonAttribute.LayerID   = layer1.ID;
                      container.CommonAttribute.PurposeID = purpose1.ID;
                    }
                  }
                }
                else if (subset0.IsElectric() == false && subset1.IsElectric() == false)
                {
                  // A refrigerant pipe meeting a non-refrigerant one yields subset 0, which fails
                  // the whole call below.
                  if (subset0.IsRefrigerantPipe() != subset1.IsRefrigerantPipe())
                  {
                    container.CommonAttribute.PartsSubSetID = 0;
                  }
                  else
                  {
                    // Between two pipes, the same priority rule as for equal size categories
                    // applies.
                    if ((subset0.IsPipe() == true) && (subset1.IsPipe() == true))
                    {
                      container.CommonAttribute.PartsSubSetID = subset0.ID; // 管
                      if (IsPriorityAttribute(fentity1) == true && IsPriorityAttribute(fentity0) == false)
                      {
                        container.CommonAttribute.PartsSubSetID = subset1.ID;
                        if (!purpose1.IsNoSetting())
                        {
                          container.CommonAttribute.LayerID   = layer1.ID;
                          container.CommonAttribute.PurposeID = purpose1.ID;
                        }
                      }
                    }
                    else
                    {
                      container.CommonAttribute.PartsSubSetID = subset0.ID; // 矩形
                      // For non-pipe subsets, part 1 wins only if both agree on being a
                      // rectangular duct and only part 1 has the priority attribute.
                      if ((subset1.IsRectDuct() == subset0.IsRectDuct()) && (IsPriorityAttribute(fentity1) == true) && (IsPriorityAttribute(fentity0) == false))
                      {
                        container.CommonAttribute.PartsSubSetID = subset1.ID;
                        if (!purpose1.IsNoSetting())
                        {
                          container.CommonAttribute.LayerID   = layer1.ID;
                          container.CommonAttribute.PurposeID = purpose1.ID;
                        }
                      }
                    }
                  }
                }
                else
                {
                  // Different size categories where either side is electric cannot be joined, so
                  // the subset is 0.
                  container.CommonAttribute.PartsSubSetID = 0; // 不整合
                }
              }
            }
          }
          // Subset 0 means no consistent subset was found. Enter confirmation on the point
          // sub-command is turned off and the call fails.
          if (container.CommonAttribute.PartsSubSetID == 0)
          {
            if (cmdSelectPoint != null)
            {
              cmdSelectPoint.SelectByEnter = false;
            }
            return false;
          }
        }
        // 経路部材の方のペン属性を優先させる
        FacilityEntity fentity = fentity0;
        // Chooses the entity that supplies the pen attributes: a route wins over a non-route, and
        // when both are routes part 0 is kept.
        if (fentity1.IsRoute() == true && fentity0.IsRoute() == false)
        {
          fentity = fentity1;
        }
        // When neither part is a route, the non-box part wins. When both are boxes or both are
        // not, the shape type "J" and then the paint flags decide.
        if (fentity1.IsRoute() == false && fentity0.IsRoute() == false)
        {
          // 四角でない方を優先
          if (IsBox(fentity0) == true && IsBox(fentity1) == false)
          {
            fentity = fentity1;
          }
          else if (IsBox(fentity0) == IsBox(fentity1))
          {
            bool earth0 = (fentity0.PartsShapeType == "J");
            bool earth1 = (fentity1.PartsShapeType == "J");
            if (earth0 == earth1)
            {
              // Part 0 is kept only if part 1 is not Paint or NonPaint, part 0 is NonPaint, and
              // part 0 is not None. For example, part 0 NonPaint with part 1 None keeps part 0;
              // every other paint pairing picks part 1.
              if (fentity1.Paint == PaintFlags.Paint || fentity0.Paint == PaintFlags.None)
              {
                fentity = fentity1;
              }
              else if (fentity1.Paint == PaintFlags.NonPaint || fentity0.Paint != PaintFlags.NonPaint)
              {
                fentity = fentity1;
              }
            }
            else if (earth0 == true)
            {
              // If only part 0 has shape type "J", part 1 is used; if only part 1 has it, part 0
              // stays.
              fentity = fentity1;
            }
          }
        }
        // 結果セット
        container.CommonAttribute.PenColor   = fentity.PenColor;
        container.CommonAttribute.PenPattern = fentity.PenPattern;
        container.CommonAttribute.PenWidth   = fentity.PenWidth;
        container.CommonAttribute.Paint      = fentity.Paint;
        // The single-line state is taken for the current viewport, so it depends on which view is
        // active.
        container.CommonAttribute.Single     = fentity.IsSingle(base.CurrentViewportID);
        //-----------------------------------
        // 18.簡易保温対応
        // 管に保温がある場合はそちらを接続台の属性として設定する
        //-----------------------------------
        if (fentity.InsulationFlag == false)
        {
          // Thickness is copied only when the chosen entity's InsulationFlag is false; otherwise
          // the new attribute keeps its default.
          container.CommonAttribute.InsulationThickness = fentity.InsulationThickness;
        }
        //-----------------------------------
        // 24.明細表から取り出すことが出来るように 
        // 階名称を接続台の属性にコピー
        //-----------------------------------
        container.CommonAttribute.BaseFloorName = fentity.BaseFloorName;
        // The floor name is copied so that the container carries it like its source entity.
        GC.KeepAlive(this); // Keep Alive Command Instance.
        return true;
      }
      // Reached when the layer, purpose and subset lookup fails for either part.
      return false;
    }
    #endregion
    #region"IsPriorityAttribute 優先する属性を持っているか"
    /// <summary>
    /// 優先する属性を持っているか
    /// </summary>
    /// <param name="fentity">設備要素</param>
    /// <returns>優先する属性を持っている場合：true、その他：false</returns>
    private bool IsPriorityAttribute(FacilityEntity fentity)
    {
      if (fentity != null)
      {
        // True only for an entity whose shape type is not "J" and that has a nonzero ContainerID.
        // Null, "J" and container-less entities give false.
        if (fentity.PartsShapeType != "J")
        {
          if (fentity.ContainerID == 0)
          {
            GC.KeepAlive(this); // Keep Alive Command Instance.
            return false;
          }
          return true;
        }
      }
      GC.KeepAlive(this); // Keep Alive Command Instance.
      return false;
    }
    #endregion
    #region"GetConnectBaseVector 配置基準方向取得"
    /// <summary>
    /// 配置基準方向取得
    /// </summary>
    /// <param name="tempPoint">配置基準座標</param>
    /// <param name="item">チェーンアイテム</param>
    /// <param name="vector">配置基準方向</param>
    /// <param name="normal">鉛直線</param>
    /// <returns>配置基準方向が水平ならtrue、非水平ならfalse</returns>
    private bool GetConnectBaseVector(SelectedPoint tempPoint, ChainedItem item, ref Point vector, ref Point normal)
    {
      // The normal is taken from the first picked point, else from the current point, else it is
      // the Z axis.
      if(cmdSelectPoint.Count > 0)
      {
        normal = cmdSelectPoint[0].Normal;
      }
      else if(tempPoint != null)
      {
        normal = tempPoint.Normal;
      }
      else
      {
        normal = Point.ZVector;
      }
      // 設定方向
      ChainedItem connectItem = selectedChainedItems[0];
      // This reads selectedChainedItems[0] without checking its length, so the array must hold at
      // least one slot. The direction comes from the selected chained item, then first-to-second
      // picked point, then first-to-current point, then the dialog's default.
      if(connectItem != null)
      {
        vector = connectItem.Vector;
      }
      else if(cmdSelectPoint.Count > 1)
      {
        vector = (cmdSelectPoint[1].Point - cmdSelectPoint[0].Point).UnitVector();
      }
      else if((cmdSelectPoint.Count > 0) && (tempPoint != null))
      {
        vector = (tempPoint.Point - cmdSelectPoint[0].Point).UnitVector();
      }
      else
      {
        vector = dialog.GetConnectDefaultVector();
      }
      // 方向チェック
      if(!vector.IsVertical(normal))
      {
        GC.KeepAlive(this); // Keep Alive Command Instance.
        return false;
      }
      return true;
    }
    #endregion
    #region"GetConnectBaseVector 配置基準方向取得"
    /// <summary>
    /// 配置基準方向取得
    /// </summary>
    /// <param name="tempPoint">配置基準座標</param>
    /// <param name="vector">配置基準方向</param>
    /// <param name="normal">鉛直線</param>
    /// <returns>配置基準方向が水平ならtrue、非水平ならfalse</returns>
    private bool GetConnectBaseVector(SelectedPoint tempPoint, ref Point vector, ref Point normal)
    {
      // Passes no chained item, so only the picked points, the selected chained item and the
      // dialog default decide the direction.
      return GetConnectBaseVector(tempPoint, null, ref vector, ref normal);
    }
    #endregion
    #region"GetConnectChainedItemNo 配置対象チェーンアイテムの番号を取得"
    /// <summary>
    /// 配置対象チェーンアイテムの番号を取得
    /// </summary>
    /// <param name="fent">設備要素</param>
    /// <param name="item">チェーンアイテム</param>
    /// <returns>配置対象チェーンアイテムの番号</returns>
    private int GetConnectChainedItemNo(FacilityEntity fent, ChainedItem item)
    {
      if((fent != null) && (item != null) && (fent.ChainedItems != null) && (fent.ChainedItems.Count > 0))
      {
        // Returns the No of the chained item nearest to item.Point. Ties keep the earlier item,
        // and a near-zero distance stops the search. For example, distances 5, 2, 2 give the
        // second item's No. Null or empty input gives 0.
        double minDistance = 0.0;
        int resultNo = 0;
        foreach (ChainedItem it in fent.ChainedItems.Values)
        {
          double distance = it.Point.Distance(item.Point);
          // resultNo of 0 marks that no candidate has been taken yet, so the first item seeds the
          // minimum.
          if(resultNo == 0)
          {
            resultNo = it.No;
            minDistance = distance;
          }
          else if(distance < minDistance)
          {
            resultNo = it.No;
            minDistance = distance;
          }
          if(Calc.IsNearZero(minDistance) == true)
          {
            break;
          }
        }
        GC.KeepAlive(this); // Keep Alive Command Instance.
        return resultNo;
      }
      GC.KeepAlive(this); // Keep Alive Command Instance.
      return 0;
    }
    #endregion
    #region"ConnectSelectedEntity 選択オブジェクトへの接続"
    /// <summary>
    /// 選択オブジェクトへの接続
    /// </summary>
    /// <param name="item">選択チェーンアイテム</param>
    /// <param name="no">配置対象チェーンアイテムの番号</param>
    /// <param name="tempPoint">配置基準点</param>
    /// <param name="normal">鉛直線</param>
    /// <param name="ductParams">ダクト線ゲージパラメータ</param>
    /// <returns>成功状態</returns>
    private bool ConnectSelectedEntity(ChainedItem item, int no, SelectedPoint tempPoint, Point normal, SettingsProvider ductParams)
    {
      Point vector = default(Point), vnormal = default(Point);
      // If the derived direction is not horizontal, the caller's normal replaces the derived one;
      // the derived direction is still passed on.
      if (GetConnectBaseVector(tempPoint, item, ref vector, ref vnormal) == false)
      {
        vnormal = normal;
      }
      // The dialog does the actual connection, and its result becomes this method's result.
      if(dialog.SelectedEntity(item, no, vector, vnormal, ductParams))
      {
        GC.KeepAlive(this); // Keep Alive Command Instance.
        return true;
      }
      GC.KeepAlive(this); // Keep Alive Command Instance.
      return false;
    }
    #endregion
    #region"CreateRouteInfomationText 情報ラベル配置"
    /// <summary>
    /// 情報ラベル配置
    /// </summary>
    private void CreateRouteInfomationText()
    {
      // A label needs the current entity, a selected point and its viewport. The dialog fills arg
      // and can decline by returning false, in which case nothing is set up.
      if(fEntity != null)
      {
        SelectedPoint tempPoint = cmdSelectedPoint;
        if(tempPoint != null)
        {
          Viewport vport = tempPoint.Viewport;
          if(vport != null)
          {
            RouteInfomationTextCreateArg arg = new RouteInfomationTextCreateArg();
            if(dialog.GetRouteInfomationTextCreateData(vport, fEntity, arg) == true)
            {
              // 文字エンティティのインスタンス生成
              RouteInfomationText text = (RouteInfomationText)this.CreateEntity(typeof(RouteInfomationText));
              ModelMode mode;
              // Non-electric design symbols take their model mode from a parameter keyed by the
              // format type, defaulting to Design, and become tentative when the command is in
              // no-print mode. All other entities use Design and keep the tentative flag the
              // dialog set.
              if(fEntity.IsDesignSymbol() == true && fEntity.IsElectricDesignSymbol() == false)
              {
                mode = Application.Parameters.GetEnum<ModelMode>("DesignPanel.RouteInfomation" + arg.FormatType + ".ModelMode", ModelMode.Design);
                arg.Tentative = createArg.IsNoPrint;
              }
              else
              {
                mode = ModelMode.Design;
              }
              text.SetCommonMode(cmdSelectedPoint.Layout, vport, mode);
              //書式設定
              const string DELIMITER = ".";
              // Settings keys for the label share this prefix per format type. If loading under it
              // fails, the default format at the index stored in application settings is loaded
              // instead.
              string formatName = "Cmd.TextCreatePanelFormat.RouteInfomation" + arg.FormatType + DELIMITER;
              TextFormatSetting formatSetting = new TextFormatSetting();
              if(formatSetting.Load(formatName, base.Settings) == false)
              {
                const string KEY_INDEX = "Default.TextFormatSettings.Index.RouteInfomation";
                formatSetting.Load("Default.TextFormatSettings." + Application.Settings.GetInt32(KEY_INDEX, 0) + DELIMITER, Application.Settings);
              }
              const string NAME_STANDARD_SCALE = "StandardScale";
              double standardScale = base.Settings.GetDouble(formatName + NAME_STANDARD_SCALE, -1);
              // -1 marks an unset standard scale. The scale then falls back to the inverse of the
              // viewport's transform scale, then of the drawing surface's, then to 1. For example,
              // a transform scale of 0.01 gives 100.
              if(standardScale == -1)
              {
                if(vport.TransformScale != 0)
                {
                  text.StandardScale = 1.0 / vport.TransformScale;
                }
                else if((text.OwnerDrawingSurface != null) && (text.OwnerDrawingSurface.TransformScale != 0))
                {
                  text.StandardScale = 1.0 / text.OwnerDrawingSurface.TransformScale;
                }
                else
                {
                  text.StandardScale = 1;
                }
              }
              else
              {
                text.StandardScale = standardScale;
              }
              text.FontName = formatSetting.FamilyName;
              text.Bold = formatSetting.Bold;
              text.Italic = formatSetting.Italic;
              text.Size = formatSetting.TextSize;
              text.FontRatio = formatSetting.Magnification;
              text.CharVacancy = formatSetting.Space;
              text.LineVacancy = formatSetting.LineSpace;
              text.HorizontalMargin = formatSetting.LeftRightMargin;
              text.VerticalMargin = formatSetting.TopBottomMargin;
              text.AutoResizeOfOffset = false;
              const string NAME_BACKGROUND = "Background";
              text.Background = base.Settings.GetBoolean(formatName + NAME_BACKGROUND, false);
              text.Lateral = false;
              text.TextType = ValleLia.Primitives.Text.DrawingType.Normal;
              text.Decoration = ValleLia.Primitives.Text.DecorationType.None;
              text.OriginFormat = arg.StringFormat;
              text.HaveLine = false;

              text.LayerID = fEntity.LayerID;
              text.PenColor = fEntity.PenColor;
              text.PenWidth = fEntity.PenWidth;
              text.PenPattern = fEntity.PenPattern;
              text.Tentative = arg.Tentative;
              // Arrow type, length, width and diameter come from parameters per format type,
              // defaulting to 10, 3, 2 and 1.5.
              text.ArrowType   = (EdgeMark.Type)(short)Application.Parameters.GetInt32   ("CmdPanel.Facility.RouteInfomationTextCreatePanel."+arg.FormatType+".StartEdgeMark"  , 10);
              text.ArrowL      = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel."+arg.FormatType+".EdgeMarkLength"   ,  3);
              text.ArrowW      = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel."+arg.FormatType+".EdgeMarkWidth"    ,  2);
              text.ArrowD      = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel."+arg.FormatType+".EdgeMarkDiameter" ,1.5);
              text.Normal = arg.Normal;
              text.Vector = arg.Vector;
              text.BaseAngleMode = arg.BaseAngleMode;
              Point basePoint = fEntity.BasePoint;
              // The lead line ties the label to the entity through its external ID and ID,
              // anchored at the entity's base point.
              text.AddLeadLineEntity(fEntity.ExternalID, fEntity.ID, basePoint);
              text.Offset = arg.Offset;
              text.Placement = ValleLia.Drawing.Text.Alignment.Center;
              text.BaseAlignment = arg.BaseAlignment;
            }
          }
        }
      }
      GC.KeepAlive(this); // Keep Alive Command Instance.
    }
    #endregion
    #region"CreateDesignSymbolCenterLineRubber 記号中心線ラバー"
    /// <summary>
    /// 記号の中心から接続方向へのラバー線を作成
    /// </summary>
    private void CreateDesignSymbolCenterLineRubber(SelectedPoint selPoint)
    {
      // Rubber lines are drawn only for an entity not yet in a container, in spot mode, with a
      // viewport, and whose shape type starts with S, T or L. An empty shape type leaves at once.
      if (fEntity != null && fEntity.ContainerID == 0)
      {
        if (createArg.SpotInfo.IsSpot && selPoint != null && selPoint.Viewport != null)
        {
          string partsShapeType = fEntity.PartsShapeType;
          if (string.IsNullOrEmpty(partsShapeType)) return;
          if (partsShapeType.StartsWith("S") ||
              partsShapeType.StartsWith("T") ||
              partsShapeType.StartsWith("L"))
          {
            SpotPartsCreateArg createArg = this.createArg;
            // The centre is the first alignment item's point when there is one, else the entity's
            // base point.
            SpotCreateAlignmentItem[] alignmentItems = fEntity.GetAlignmentItems(cmdSelectedPoint.Viewport, createArg.SpotInfo.AlignmentKey, createArg.AlignmentHeight);
            Point centerPoint = fEntity.BasePoint;
            if (alignmentItems != null && alignmentItems.Length > 0)
            {
              centerPoint = alignmentItems[0].Point;
            }
            double singleSize = fEntity.SingleSize;
            // In square-size mode the larger of width and height is used as the single size.
            if (designSymbolPanel.Enabled == true && designSymbolPanel.IsSquareSizeMode == true)
            {
              singleSize = System.Math.Max(fEntity.SingleSizeW,fEntity.SingleSizeH);
            }
            // The size is divided by the viewport's transform scale; for example, 5 at a scale of
            // 0.01 becomes 500.
            singleSize = singleSize / selPoint.Viewport.TransformScale;
            foreach (ChainedItem chainedItem in fEntity.ChainedItems.Values)
            {
              // Each connection direction is taken into view space with its depth dropped. A
              // direction along the viewing axis becomes near zero and is skipped, so no
              // zero-length line is drawn.
              Point no = chainedItem.Vector * selPoint.Viewport.TransformMatrix;
              no.Z = 0.0;
              if (!no.IsNear())
              {
                // The view-space unit direction, scaled to the size, is mapped back through the
                // reverse matrix, and a solid rubber line runs from the centre to that offset.
                Point location = no.UnitVector() * singleSize * selPoint.Viewport.TransformReverseMatrix;
                Point endPoint = centerPoint + location;
                AddRubberLineSolid(centerPoint, endPoint);
              }
            }
          }
        }
      }
      GC.KeepAlive(this); // Keep Alive Command Instance.
    }
    #endregion
    #endregion
    #endregion
  }
}
