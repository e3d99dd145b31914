/*
 * Handles the route-information text command's steps: choosing the entity that one shared text
 * belongs to, moving on by placement style once entities are picked, checking layers, testing
 * format strings for numbering tokens, and building rubber-band previews (RubberOfRouteText) of
 * fabrication and cell numbers. CreateRouteInfomation takes the picked entities into linkEntities,
 * then either moves the command on to picking a text point or, in Center style, creates the texts
 * at once and resets selection. The preview items live in the shared rubberItems list. Each Show
 * method first takes the old items off the display and empties that list, then adds one item per
 * drawn, qualifying entity. The Get helpers return null when an entity should get no preview.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
    public partial class RouteInfomationTextCreate : Command
    {
        // 一つに纏まるルート情報文字をトップエンティティの移動させます
        private bool MovedOnlyOneRouteToTop(List<DbEntity> ents)
        {
            // With zero or one entity there is nothing to choose between, so the method reports
            // false and leaves the list as it is.
            if (ents.Count <= 1) return false;

            // A new manager is built on each call, so pairs from an earlier selection do not
            // affect this one.
            this.fabricateOnlyOne = new FabricateOnlyOneManager();
            foreach (DbEntity ent in ents)
            {
                // Entities that are not FacilityEntity are skipped and take no part in the choice.
                FacilityEntity fent = ent as FacilityEntity;
                if (fent != null)
                {
                    string typeName = "RouteInfomationText";
                    string pluginName = "Facility";
                    RouteInfomationText routeInfomation =
                        base.Database.CreateDummyEntity(pluginName, typeName) as RouteInfomationText;
                    if (routeInfomation != null)
                    {
                        routeInfomation.ExternalLinkID = ent.ExternalID;
                        routeInfomation.LinkID = ent.ID;
                        routeInfomation.OriginFormat = GetFormatString(fent);
                        this.fabricateOnlyOne.Add(routeInfomation, fent);
                    }
                }
            }

            bool isResult = false;

            // テキストに指定文字列が含まれる
            if (this.fabricateOnlyOne.ExistsSameContentsRText())
            {
                // When a leadline entity is known, the manager is told to prefer it before it is
                // asked for the single linking id.
                if (this.leadlineEntityID.HasValue)
                {
                    EntityKey leadLineID = this.leadlineEntityID.Value;
                    this.fabricateOnlyOne.PrioritizeEntity(leadLineID);
                }

                // If the manager gives no single id, ents is not reordered and the result stays
                // false.
                EntityKey? id = this.fabricateOnlyOne.GetOnlyOneLinkingEntityID();
                if (id.HasValue)
                {
                    EntityKey key = id.Value;
                    // MovedEntityIDToTop reorders the caller's own list, so the caller sees the
                    // new first entity through the list it passed in.
                    this.MovedEntityIDToTop(key, ents);
                    isResult = true;
                }
            }
            return isResult;
        }

        // [ファブリケート]ナンバリングエンティティが存在しないメッセージ
        private string GetNoRouteWithNumberingExistsMessage()
        {
            // The numbering name from the panel goes into the message only when the panel exists
            // and its radio text is non-empty; otherwise the generic message is returned.
            if (this.panelNumber != null && !string.IsNullOrEmpty(this.panelNumber.RadioText))
                return string.Format("「{0}」でナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。", this.panelNumber.RadioText);

            return "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
        }

        // 指定のコマンドからで以下の処理を行う
        // 　・ルート情報記入
        // 　・ケーブル情報記入
        // 　・ファブリケートで使用しているエンティティのラバーバンドをワークファイルのエンティティの
        //     ラバーを表示
        // 　・ファブリケート記入
        private void CreateRouteInfomation()
        {
            // Runs only when entity selection is the current step or no step is active; in any
            // other state the method does nothing.
            if (this.selectEntity == this.SelectItem || this.SelectItem == null)
            {
                List<DbEntity> ents = this.GetEntities(this.selectEntity);
                // linkEntities is kept for later steps; ValidateVisibleLayer reads it.
                this.linkEntities = ents;
                if (ents != null && ents.Count != 0)
                {
                    // Only the first entity in the list is used for the base-point check below;
                    // the loop exits after one pass.
                    DbEntity dbEntity = null;
                    foreach (DbEntity linkEntity in this.linkEntities)
                    {
                        dbEntity = linkEntity;
                        break;
                    }

                    // 配線経路情報の場合
                    IRouteInfomation routeInfomation = dbEntity as IRouteInfomation;
                    // In Leadline2 style, for a route-information entity that GetIRoute finds no
                    // route for, the text point's base is preset to the entity's route-info base
                    // point shifted by its external base point.
                    if (routeInfomation != null && this.GetIRoute(dbEntity) == null &&  this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2)
                    {
                        Point externalPoint = dbEntity.ExternalBasePoint;
                        Point point = routeInfomation.GetRouteInfomationBasePoint(this.IsUseConnectCenter()) + externalPoint;
                        this.selectTextPoint.SetBasePoint(point);
                    }

                    // Leadline1 and Leadline2 both move to text-point picking and refresh the
                    // point panel. Route and Free move to text-point picking without that refresh.
                    // Center creates the texts at once with no point.
                    switch (this.GetRadioType())
                    {
                        case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline1:
                            {
                                this.OperationMessage = "引出し線の位置を指定します";
                                this.SelectItem = this.selectTextPoint;
                                this.selectTextPoint.Clear();
                                this.ReviceSelectTextPointPanel();
                            }
                            break;
                        case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2:
                            {
                                this.OperationMessage = "引出し線の位置を指定します";
                                this.SelectItem = this.selectTextPoint;
                                this.selectTextPoint.Clear();
                                this.ReviceSelectTextPointPanel();
                            }
                            break;
                        case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route:
                            {
                                this.OperationMessage = string.Format("{0}を記入する位置を指定します", this.routeInfoName);
                                this.SelectItem = this.selectTextPoint;
                                this.selectTextPoint.Clear();
                            }
                            break;
                        case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center:
                            {

                                #region ファブリケート部分のラバーの表示を消す

                                // Previews are removed only for the three fabrication command
                                // types and the cell-number command. Other command types keep any
                                // previews they show.
                                switch (this.commandType)
                                {
                                    case CommandTypes.FabricateNumber:
                                        // ファブリケート
                                        this.DeleteRubberOfRouteTexts();
                                        break;
                                    case CommandTypes.FabricateNumberDuct:
                                        // ダクトファブリケート
                                        this.DeleteRubberOfRouteTexts();
                                        break;
                                    case CommandTypes.FabricateNumberSpiralDuct:
                                        // スパイラルダクトファブリケート
                                        this.DeleteRubberOfRouteTexts();
                                        break;
                                    case CommandTypes.FabricateNumberCell:
                                        // ケーブル籠番記入
                                        this.DeleteRubberOfRouteTexts();
                                        break;
                                }

                                #endregion

                                // A null argument is passed because Center style places texts
                                // without a picked point.
                                this.CreateTexts(null);
                                // Updates are flushed and the view redrawn before selection state
                                // is cleared, so the new texts appear first.
                                this.FlushUpdateEntities();
                                this.Invalidate();
                                // Clearing both selectors and linkEntities lets the next cycle
                                // start with no leftover picks.
                                this.selectEntity.Clear();
                                this.selectTextPoint.Clear();
                                this.linkEntities = null;
                                // In run-once mode the command ends here. Otherwise it goes back
                                // to entity selection and shows the prompt again.
                                if (this.execOnce)
                                {
                                    this.CommandEnd();
                                    GC.KeepAlive(this);
                                    return;
                                }
                                else
                                {
                                    this.SelectItem = this.selectEntity;
                                    this.OperationMessage =
                                        string.Format("{0}を記入する{1}を選択して、右クリックの「確定(Enter)」を選択します。", this.routeInfoName, this.targetName);
                                }
                            }
                            break;
                        case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free:
                            {
                                this.OperationMessage = string.Format("{0}を記入する位置を指定します", this.routeInfoName);
                                this.SelectItem = this.selectTextPoint;
                                this.selectTextPoint.Clear();
                            }
                            break;
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }

        // １線１情報ですか？[true:１線１情報]
        private bool IsOneOnOneInfomation()
        {
            // Center style is checked first and counts as not one-line-one-info, whatever the
            // command type.
            if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center)
            {
                return false;
            }

            // CircuitNumber and BlinkPartition count as one-on-one in every other style. For the
            // remaining commands the answer is true only when multi-select is off.
            switch (this.commandType)
            {
                case CommandTypes.CircuitNumber:
                case CommandTypes.BlinkPartition:
                    return true;
            }
            return !this.IsMultiSelect();
        }

        // 表示レイヤーを検査する
        private bool ValidateVisibleLayer()
        {
            // In manual layer mode only the panel's layer and floor are checked, and any non-zero
            // result from CheckLayerIDAndFloor means failure.
            if (this.LayerPanel.ManualChecked == true)
            {
                if (this.CheckLayerIDAndFloor("") != 0)
                {
                    return false;
                }
            }
            else
            {
                // Otherwise each linked entity with a non-zero ExternalID that OnSelectingEntity
                // accepts has its layer taken from the external entity and checked. The first
                // failure returns false. A null or empty list passes.
                List<DbEntity> ents = this.linkEntities;
                if (ents != null)
                {
                    foreach (DbEntity dbEnt in ents)
                    {
                        if (dbEnt.ExternalID != 0U)
                        {
                            Entity ent = dbEnt as Entity;
                            if (ent != null)
                            {
                                if (this.OnSelectingEntity(dbEnt) == true)
                                {
                                    uint externalLayerID = this.GetLayerIDBasedExternalEntityLayer(ent.ExternalID, ent.ID);
                                    if (this.CheckLayerIDAndFloor(externalLayerID, "") != 0)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        // 書式に個体降番が含まれている
        private bool IsContainIndividualProperty(string stringFormat)
        {
            // These four format checks use a plain substring search for the Name or Number token
            // of one numbering kind. A null or empty format returns false. For example, any format
            // containing "Fabricate.NumberingIndividualNumber" makes this method return true.
            if (string.IsNullOrEmpty(stringFormat))
            {
                GC.KeepAlive(this);
                return false;
            }
            bool state = stringFormat.Contains("Fabricate.NumberingIndividualName")
                || stringFormat.Contains("Fabricate.NumberingIndividualNumber");
            GC.KeepAlive(this);
            return state;
        }

        // 書式にファブ降番が含まれている
        private bool IsContainFabricateProperty(string stringFormat)
        {
            if (string.IsNullOrEmpty(stringFormat))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Matches either the fabrication name token or the fabrication number token; one is
            // enough.
            bool state = stringFormat.Contains("Fabricate.NumberingFabricateName")
                || stringFormat.Contains("Fabricate.NumberingFabricateNumber");
            GC.KeepAlive(this);
            return state;
        }

        // 書式に装置番号が含まれている
        private bool IsContainUnitProperty(string stringFormat)
        {
            if (string.IsNullOrEmpty(stringFormat))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Matches either the unit name token or the unit number token.
            bool state = stringFormat.Contains("Fabricate.NumberingUnitName")
                || stringFormat.Contains("Fabricate.NumberingUnitNumber");
            GC.KeepAlive(this);
            return state;
        }

        // 書式に工区降番が含まれている
        private bool IsContainPrefabProperty(string stringFormat)
        {
            if (string.IsNullOrEmpty(stringFormat))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Matches either the prefab name token or the prefab number token.
            bool state = stringFormat.Contains("Fabricate.NumberingPrefabName")
                || stringFormat.Contains("Fabricate.NumberingPrefabNumber");
            GC.KeepAlive(this);
            return state;
        }

        // [ファブリケート]ナンバリングエンティティのみを表示対象とするラバー表示
        private void ShowFabricateNumberRubber()
        {
            DbEntities filterEntities = null;
            // Nothing happens when rubberItems is null. When it exists, old previews are always
            // removed, even if no viewport is available to rebuild them.
            if (this.rubberItems != null)
            {
                foreach (RubberOfRouteText item in this.rubberItems)
                {
                    this.RemoveRubberItem(item);
                }
                this.rubberItems.Clear();
                if (this.CurrentViewport != null)
                {
                    // Each fabrication command type uses its own search callback. Any other
                    // command type leaves filterEntities null, so no previews are added.
                    switch (this.commandType)
                    {
                        case CommandTypes.FabricateNumber:
                            // ファブリケート
                            filterEntities = this.FindEntities(this.YFindEntitiesCallbackNumberinged);
                            break;
                        case CommandTypes.FabricateNumberDuct:
                            // ダクトファブリケート
                            filterEntities = this.FindEntities(this.YFindEntitiesCallbackDuctNumberinged);
                            break;
                        case CommandTypes.FabricateNumberSpiralDuct:
                            // スパイラルダクトファブリケート
                            filterEntities = this.FindEntities(this.YFindEntitiesCallbackSpiralDuctNumberinged);
                            break;
                    }
                    if (filterEntities != null)
                    {
                        // Bend routes are thinned first, so each bend route shows only one
                        // preview, on its longest pipe.
                        this.RemoveBendRouteWithoutLongestPipe(ref filterEntities, this.CurrentViewport);

                        foreach (DbEntity ent in filterEntities.Values)
                        {
                            // Only entities drawn in the current viewport get a preview.
                            if (ent.IsDraw(this.CurrentViewport))
                            {
                                this.AddFabricateNumberRubber(ent);
                            }
                        }
                    }
                }
            }
        }

        // [ケーブル籠番記入]
        private void ShowCellNumberRubber()
        {
            // Works like the fabrication preview, but searches every Cell entity and takes its
            // preview from GetCellRubberItem.
            if (this.rubberItems != null)
            {
                foreach (RubberOfRouteText item in this.rubberItems)
                {
                    this.RemoveRubberItem(item);
                }
                this.rubberItems.Clear();
                if (this.CurrentViewport != null)
                {
                    DbEntities filterEntities = null;
                    filterEntities = this.FindEntities(typeof(Cell));

                    foreach (DbEntity ent in filterEntities.Values)
                    {
                        if (ent.IsDraw(this.CurrentViewport))
                        {
                            RubberOfRouteText rubber = this.GetCellRubberItem(ent);
                            if (rubber != null)
                            {
                                // Each item is both shown and recorded in rubberItems, so a later
                                // removal can find it.
                                this.AddRubberItem(rubber);
                                this.rubberItems.Add(rubber);
                            }
                        }
                    }
                }
            }
        }

        // ファブリケート記入のラバーを消す
        private void DeleteRubberOfRouteTexts()
        {
            // Only empties the shared list and takes its items off the display; the list object
            // itself is kept for reuse.
            if (this.rubberItems != null)
            {
                foreach (RubberOfRouteText item in this.rubberItems)
                {
                    this.RemoveRubberItem(item);
                }
                this.rubberItems.Clear();
            }
        }

        #region Split

        // 引数の図形エンティティのラバーを表示
        private void AddFabricateNumberRubber(DbEntity ent)
        {
            if (ent == null)
            {
                return;
            }
            RubberOfRouteText routeText = null;
            // Spiral-duct commands send plain pipes and other facility entities to separate
            // builders; every other command type uses GetFabricateRubberItem.
            if (this.commandType == CommandTypes.FabricateNumberSpiralDuct)
            {
                // Flexible duct bends get no preview in spiral-duct mode.
                if (ent.EntityType == "Facility.PipeBend.FlexibleDuctBend")
                {
                    return;
                }
                // This is an exact type match, so classes derived from Pipe go to the facility
                // builder instead.
                if (ent.GetType() == typeof(Pipe))
                {
                    Pipe pipe = ent as Pipe;
                    // A pipe gets a preview unless its ends are near each other, or it is not a
                    // display primitive and is connected at both ends.
                    if (pipe == null || !(pipe.StartPoint.IsNear(pipe.EndPoint) ||
                            (!pipe.IsDisplayPrimitive() && pipe.IsBothConnect())))
                    {
                        routeText = this.GetPipeRubberItemForSpiralDuct(ent);
                    }
                }
                else
                {
                    routeText = this.GetFacilityRubberItemForSpiralDuct(ent);
                }
            }
            else
            {
                routeText = this.GetFabricateRubberItem(ent);
            }
            // A null item from the builders means no preview, so nothing is added to the display
            // or the list.
            if (routeText != null)
            {
                this.AddRubberItem(routeText);
                this.rubberItems.Add(routeText);
            }
        }

        // ベンドルートの配管のうち最も長い配管以外を除外
        private void RemoveBendRouteWithoutLongestPipe(ref DbEntities entities, IDrawingSurface drawingSurface)
        {
            // A null or empty collection is left unchanged.
            if (entities == null || entities.Count == 0)
            {
                return;
            }
            // Ids are collected first and removed after the loop, so the collection is not changed
            // while it is being enumerated.
            List<uint> removeIds = new List<uint>();
            foreach (DbEntity entity in entities.Values)
            {
                // Pipes already marked for removal as part of an earlier bend route are skipped.
                if (removeIds.Contains(entity.ID))
                {
                    continue;
                }
                Pipe pipe = entity as Pipe;
                if (pipe != null)
                {
                    List<uint> bRIDs = (pipe as FacilityEntity).GetBendRouteIDs();
                    uint targetId = 0u;
                    double targetLength = 0.0;
                    if (bRIDs != null)
                    {
                        // Only bend routes with two or more ids are thinned, and only ids found in
                        // the collection as pipes are compared.
                        if (bRIDs.Count > 1)
                        {
                            for (int i = 0; i < bRIDs.Count; i++)
                            {
                                Pipe bP = entities.Find(bRIDs[i]) as Pipe;
                                if (bP != null)
                                {
                                    double currentLength;
                                    if (drawingSurface != null)
                                    {
                                        // With a drawing surface, length is the XY distance
                                        // between the transformed end points, i.e. the length as
                                        // seen in that view. Without one, the pipe's own Length is
                                        // used.
                                        currentLength = (bP.StartPoint * drawingSurface.TransformMatrix).DistanceXY(bP.EndPoint * drawingSurface.TransformMatrix);
                                    }
                                    else
                                    {
                                        currentLength = bP.Length;
                                    }
                                    // A target id of 0 means none chosen yet. Each longer pipe
                                    // pushes the previous target into removeIds. A pipe of equal
                                    // or shorter length is removed itself, so on a tie the first
                                    // one found is kept. For ids 10, 11 and 12 with lengths 300,
                                    // 500 and 400, ids 10 and 12 are removed and 11 stays.
                                    if (targetId == 0u)
                                    {
                                        targetId = bRIDs[i];
                                        targetLength = currentLength;
                                    }
                                    else if (currentLength > targetLength)
                                    {
                                        removeIds.Add(targetId);
                                        targetId = bRIDs[i];
                                        targetLength = currentLength;
                                    }
                                    else
                                    {
                                        removeIds.Add(bRIDs[i]);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For every command type except spiral duct, the first non-pipe entity stops
                    // the scan, and later entities are not examined.
                    if (this.commandType != CommandTypes.FabricateNumberSpiralDuct)
                    {
                        break;
                    }
                }
            }
            if (removeIds.Count > 0)
            {
                foreach (uint id in removeIds)
                {
                    entities.Remove(id);
                }
            }
        }

        // [図形]引数の図形エンティティのケーブル籠番記入ラバー描画アイテムを取得する
        private RubberOfRouteText GetCellRubberItem(DbEntity ent)
        {
            Cell cell = ent as Cell;
            if (cell != null)
            {
                // A cell gets a preview only if it has a cell number and does not lie in the
                // viewport's hide areas.
                if (!string.IsNullOrEmpty(cell.CellNo) && !cell.ContainsHideAreas(this.CurrentViewport))
                {
                    Box boundingBox = cell.GetBoundingBox();
                    Point externalPoint = cell.ExternalBasePoint;
                    // The bounding box is moved by the external base point, so the preview sits
                    // where the cell is drawn.
                    boundingBox.Center += externalPoint;
                    Point p6 = boundingBox.get_Edge(2);
                    // The preview line joins the midpoint of edges 1 and 2 to the midpoint of
                    // edges 0 and 3 of the shifted box.
                    Point point = (boundingBox.get_Edge(1) + p6) * 0.5;
                    Point p7 = boundingBox.get_Edge(3);
                    Point point2 = (boundingBox.get_Edge(0) + p7) * 0.5;
                    RubberOfRouteText routeText = new RubberOfRouteText(point, point2, cell.CellNo);
                    routeText.DecorationFit = true;
                    // A cube mark gives a square decoration and a circle mark gives a circle. With
                    // neither, DecorationFit is turned off.
                    if (cell.IsCellNoMarkCube())
                    {
                        routeText.Decoration = RubberOfRouteText.DecorationType.Square;
                    }
                    else if (cell.IsCellNoMarkCircle())
                    {
                        routeText.Decoration = RubberOfRouteText.DecorationType.Circle;
                    }
                    else
                    {
                        routeText.DecorationFit = false;
                    }

                    routeText.DuctMode = true;
                    routeText.NoWidthCheck = true;
                    routeText.TargetID = ent.ID;
                    routeText.DispTriangle = true;
                    GC.KeepAlive(this);
                    return routeText;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        // [ファブリケート]引数の図形エンティティのファブラバー描画アイテムを取得する
        private RubberOfRouteText GetFabricateRubberItem(DbEntity ent)
        {
            // This is a direct cast, so any entity passed in must be a FacilityEntity. The callers
            // pass entities found by the fabrication search callbacks.
            FacilityEntity fent = (FacilityEntity)ent;
            // Builds a preview only when the entity is not in a hide area, is either a display
            // primitive or not connected at both ends, and has a chained item 1.
            if (!fent.ContainsHideAreas(this.CurrentViewport) && (fent.IsDisplayPrimitive()
                    || !fent.IsBothConnect()) && fent.get_ChainedItem(1) != null)
            {
                YFabricateData.NumberingTypeFlag typeFlag = YFabricateData.NumberingTypeFlag.FabricateNumbering;
                Point p0 = default(Point);
                Point p1 = default(Point);
                // For route entities, the preview line runs between the points of chained items 1
                // and 2.
                if (fent.IsRoute())
                {
                    p0 = fent.ChainedItems[1].Point;
                    p1 = fent.ChainedItems[2].Point;
                }
                else
                {
                    Point externalPoint2 = fent.GetRouteInfomationBasePoint(true);
                    // Otherwise the line is centred on the route-info base point. Each half
                    // defaults to 500. When chained item 2 exists, each half is the mean distance
                    // from the centre to chained points 2 and 1.
                    double overhangLength = 500.0;
                    if (fent.get_ChainedItem(2) != null)
                    {
                        Point p2 = fent.get_ChainedItem(2).Point;
                        Point p3 = fent.get_ChainedItem(1).Point;
                        overhangLength = (externalPoint2.Distance(p2) + externalPoint2.Distance(p3)) * 0.5;
                    }
                    Point externalPoint3 = ent.ExternalBasePoint;
                    // The external base point is added only after the distances are measured, so
                    // the distances use unshifted coordinates.
                    externalPoint2 += externalPoint3;
                    Point vector = -fent.get_ChainedItem(1).Vector;
                    // The direction is opposite to chained item 1's vector. If chained item 2's
                    // vector is not parallel to it, the X axis passed through the viewport's
                    // reverse transform is used instead.
                    if ((fent.get_ChainedItem(2) != null) && !fent.get_ChainedItem(2).Vector.IsParallel(vector))
                    {
                        vector = Point.XVector;
                        if (this.CurrentViewport != null)
                        {
                            Matrix transformReverseMatrix = this.CurrentViewport.TransformReverseMatrix;
                            vector *= transformReverseMatrix;
                        }
                    }
                    // With the centre at (0,0), direction (1,0) and half-length 500, p0 becomes
                    // (-500,0) and p1 becomes (500,0).
                    Point point5 = vector * overhangLength;
                    p0 = externalPoint2 - point5;
                    Point point6 = vector * overhangLength;
                    p1 = externalPoint2 + point6;
                }
                // Panel radio 1 selects FabricateNo3 numbering and radio 2 selects FabricateNo4.
                // Any other value, or no panel, keeps FabricateNumbering.
                if ((this.panelNumber != null) && (this.panelNumber.RadioNo == 1))
                {
                    typeFlag = YFabricateData.NumberingTypeFlag.FabricateNo3;
                }
                else if ((this.panelNumber != null) && (this.panelNumber.RadioNo == 2))
                {
                    typeFlag = YFabricateData.NumberingTypeFlag.FabricateNo4;
                }
                string text = string.Empty;
                IYFabricateListUpForValveJoint valveJoint = fent as IYFabricateListUpForValveJoint;
                // Valve joints with a systematic value use their own name and number, but only
                // with panel radio 0.
                if ((valveJoint != null) && valveJoint.IsExistSystematicValue()
                    && (this.panelNumber != null) && (this.panelNumber.RadioNo == 0))
                {
                    text = new StringBuilder().Append(valveJoint.YSystematicNameForValveJoint).Append("-").Append(valveJoint.YSystematicNumberForValveJoint).ToString();
                }
                else if (!string.IsNullOrEmpty(fent.get_SystematicName(typeFlag)))
                {
                    // A number greater than zero gives "name-number"; otherwise the name is shown
                    // alone. With no name the text stays empty.
                    if (fent.get_SystematicNumber(typeFlag) > 0)
                    {
                        text = new StringBuilder().Append(fent.get_SystematicName(typeFlag)).Append("-").Append(fent.get_SystematicNumber(typeFlag)).ToString();
                    }
                    else
                    {
                        text = fent.get_SystematicName(typeFlag);
                    }
                }
                // Each end is pushed outward by half the segment length, which doubles the line.
                // For example, (-500,0) and (500,0) become (-1000,0) and (1000,0).
                Point point7 = p0 - p1;
                Point unitVector = point7.UnitVector();
                double scale = p0.Distance(p1) * 0.5;
                Point point9 = unitVector * scale;
                p0 += point9;
                Point point10 = -unitVector * scale;
                p1 += point10;
                RubberOfRouteText routeText = new RubberOfRouteText(p0, p1, text);
                routeText.DuctMode = true;
                routeText.TargetID = ent.ID;
                routeText.ViewportName = fent.ViewportName;
                routeText.DispTriangle = true;
                routeText.DrawingTargetIDOnly = true;
                GC.KeepAlive(this);
                return routeText;
            }
            GC.KeepAlive(this);
            return null;
        }

        // スパイラルダクト配管を取得
        private RubberOfRouteText GetPipeRubberItemForSpiralDuct(DbEntity ent)
        {
            Pipe pipe = ent as Pipe;
            // Requires a fabrication name, a current viewport and a pipe outside the viewport's
            // hide areas.
            if (pipe != null && !string.IsNullOrEmpty(pipe.get_SystematicName(YFabricateData.NumberingTypeFlag.FabricateNumbering)) && this.CurrentViewport != null && !pipe.ContainsHideAreas(this.CurrentViewport))
            {
                Point startPoint = pipe.StartPoint;
                Point endPoint = pipe.EndPoint;
                // Pipes whose ends are near each other give no preview.
                if (startPoint.IsNear(endPoint))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                // The line uses the pipe's own start and end points, with no external base point
                // offset. The text is "name-and-subcode-number".
                RubberOfRouteText routeText = new RubberOfRouteText(startPoint, endPoint, pipe.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.FabricateNumbering) + "-" + pipe.get_SystematicNumber(YFabricateData.NumberingTypeFlag.FabricateNumbering));
                routeText.DuctMode = true;
                routeText.TargetID = ent.ID;
                routeText.DrawingTargetIDOnly = true;
                routeText.DispTriangle = true;
                GC.KeepAlive(this);
                return routeText;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        // スパイラルダクトの配管以外の物を取得
        private RubberOfRouteText GetFacilityRubberItemForSpiralDuct(DbEntity ent)
        {
            FacilityEntity fent = ent as FacilityEntity;
            // Facility entities flagged YFablicateDuctUnit get no spiral-duct preview.
            if (fent != null && !fent.YFablicateDuctUnit)
            {
                if (string.IsNullOrEmpty(fent.get_SystematicName(YFabricateData.NumberingTypeFlag.FabricateNumbering)))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                // A preview is built only when the number is not -1 and the joint number is not 0.
                if (fent.get_SystematicNumber(YFabricateData.NumberingTypeFlag.FabricateNumbering) != -1)
                {
                    if (fent.get_SystematicJointNumber(YFabricateData.NumberingTypeFlag.FabricateNumbering) != 0)
                    {
                        // Without a viewport the hide-area check is skipped and the preview is
                        // still built.
                        if (this.CurrentViewport != null && fent.ContainsHideAreas(this.CurrentViewport))
                        {
                            GC.KeepAlive(this);
                            return null;
                        }
                        else
                        {
                            Point basePoint = fent.BasePoint;
                            Point endPoint = basePoint;
                            // The direction starts as the entity's own vector. It becomes opposite
                            // to chained item 1's vector when that exists, and becomes the
                            // reverse-transformed X axis when chained item 2 is not parallel to
                            // it.
                            Point vector = fent.Vector;
                            if (fent.get_ChainedItem(1) != null)
                            {
                                vector = -fent.get_ChainedItem(1).Vector;
                                if (fent.get_ChainedItem(2) != null)
                                {
                                    if (!fent.get_ChainedItem(2).Vector.IsParallel(vector))
                                    {
                                        vector = Point.XVector;
                                        if (this.CurrentViewport != null)
                                        {
                                            Matrix transformReverseMatrix = this.CurrentViewport.TransformReverseMatrix;
                                            vector *= transformReverseMatrix;
                                        }
                                    }
                                }
                            }
                            // endPoint starts equal to basePoint, so this branch replaces both
                            // with a line centred on the route-info base point. The half-length is
                            // 500, or the mean distance to chained points 2 and 1 when both exist.
                            if (basePoint.IsNear(endPoint))
                            {
                                Point externalPoint = fent.GetRouteInfomationBasePoint(true);
                                double overhangLength = 500.0;
                                if (fent.get_ChainedItem(1) != null)
                                {
                                    if (fent.get_ChainedItem(2) != null)
                                    {
                                        Point p0 = fent.get_ChainedItem(2).Point;
                                        Point p1 = fent.get_ChainedItem(1).Point;
                                        overhangLength = (externalPoint.Distance(p0) + externalPoint.Distance(p1)) * 0.5;
                                    }
                                }
                                Point point6 = vector * overhangLength;
                                // Unlike the fabrication preview, no external base point offset is
                                // added here.
                                basePoint = externalPoint - point6;
                                Point point7 = vector * overhangLength;
                                endPoint = externalPoint + point7;
                            }
                            string text = fent.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.FabricateNumbering) + "-" + fent.get_SystematicNumber(YFabricateData.NumberingTypeFlag.FabricateNumbering);
                            // When the sub code is empty, the joint number is appended. A
                            // name-and-subcode of "A", number 3 and joint 2 give "A-3-2".
                            if (string.IsNullOrEmpty(fent.get_SystematicSubCode(YFabricateData.NumberingTypeFlag.FabricateNumbering)))
                            {
                                text += "-" + fent.get_SystematicJointNumber(YFabricateData.NumberingTypeFlag.FabricateNumbering);
                            }
                            RubberOfRouteText routeText = new RubberOfRouteText(basePoint, endPoint, text);
                            routeText.DuctMode = true;
                            routeText.TargetID = ent.ID;
                            routeText.DrawingTargetIDOnly = true;
                            routeText.DispTriangle = true;
                            GC.KeepAlive(this);
                            return routeText;
                        }
                    }
                }
                GC.KeepAlive(this);
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }
        #endregion
    }
}
