/*
 * Builds route-information texts with leader lines for the selected entities. Filter callbacks
 * pick which facility entities count as numbered targets for the three fabrication-numbering
 * variants, and small helpers read the active panel settings. The point-input handlers collect
 * clicks in selectTextPoint, pass a start point, optional vertices and a text point to
 * CreateTextsWithLeadline or CreateTextsWithAngle, and then flush the pending entities or cancel
 * them depending on CheckParameters. Static OnCommandStatus and CanSelectEntity gate the command
 * by the fourth command token, and OnInitialize must run before the point handlers because it
 * creates selectTextPoint, the rubber item and the selection state they use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using static ValleLia.Application;
using ValleLia.Commands.Facility;
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using ValleLia.Commands.Fabricate;
using BeamPenetrationArea = ValleLia.Tools.BeamPenetrationArea;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 経路情報テキストの作成コマンド
    /// </summary>
    public partial class RouteInfomationTextCreate : Command
    {
        /// <summary>
        /// 採番エンティティの検索コールバック
        /// </summary>
        private bool YFindEntitiesCallbackNumberinged(DbEntity entity)
        {
            //採番ターゲットの中にダクトユニットはない
            FacilityEntity facility = entity as FacilityEntity;
            // A non-facility entity skips this block, and the valve-joint cast below is made from
            // the null facility, so such an entity ends at false.
            if (facility != null)
            {
                // Rectangular duct units and spiral duct units are left out here; each has its own
                // callback below.
                if (facility.YFablicateDuctUnit == false)
                {
                    if (facility.YFablicateSpiralDuctUnit == false)
                    {
                        // Without a numbering panel no name check runs, and the entity can only
                        // pass through the valve-joint branch, which also needs the panel.
                        if (panelNumber != null)
                        {
                            // RadioNo 1 tests the Eda name and 2 tests the EdaParent name; any
                            // other value, 0 included, falls to the Systematic name.
                            if (panelNumber.RadioNo == 1)
                            {
                                string eda = facility.GetSystematicName(YFabricateData.NumberingTypeFlag.Eda);
                                if (!string.IsNullOrEmpty(eda))
                                {
                                    return true;
                                }
                            }
                            else if (panelNumber.RadioNo == 2)
                            {
                                string edaParent = facility.GetSystematicName(YFabricateData.NumberingTypeFlag.EdaParent);
                                if (!string.IsNullOrEmpty(edaParent))
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                string systematic = facility.GetSystematicName(YFabricateData.NumberingTypeFlag.Systematic);
                                if (!string.IsNullOrEmpty(systematic))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // Reached when the name checks did not return. For example, with RadioNo 0, a facility
            // that has no Systematic name but implements this interface with a systematic value
            // still passes.
            IYFabricateListUpForValveJoint valveJoint = facility as IYFabricateListUpForValveJoint;
            if (valveJoint != null)
            {
                if (valveJoint.IsExistSystematicValue() == true)
                {
                    // Valve joints are accepted only in radio mode 0, never for the Eda or
                    // EdaParent modes.
                    if (panelNumber != null && panelNumber.RadioNo == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// スパイラルダクトの検索コールバック
        /// </summary>
        private bool YFindEntitiesCallbackSpiralDuctNumberinged(DbEntity entity)
        {
            // Unlike the general callback, this one ignores the panel radio and always tests the
            // Systematic name.
            FacilityEntity facility = entity as FacilityEntity;
            if (facility != null)
            {
                if (facility.YFablicateDuctUnit == false)
                {
                    // Must be a spiral duct unit that is not also a rectangular duct unit.
                    if (facility.YFablicateSpiralDuctUnit == true)
                    {
                        string systematic = facility.GetSystematicName(YFabricateData.NumberingTypeFlag.Systematic);
                        if (!string.IsNullOrEmpty(systematic))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// ダクトの検索コールバック
        /// </summary>
        private bool YFindEntitiesCallbackDuctNumberinged(DbEntity entity)
        {
            FacilityEntity facility = entity as FacilityEntity;
            if (facility != null)
            {
                // Any duct unit passes if it has a Systematic name, whatever its spiral flag is.
                if (facility.YFablicateDuctUnit == true)
                {
                    string systematic = facility.GetSystematicName(YFabricateData.NumberingTypeFlag.Systematic);
                    if (!string.IsNullOrEmpty(systematic))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 設備中心を使用するか
        /// </summary>
        private bool IsUseConnectCenter()
        {
            // True only for the three fabrication-numbering commands; the result is passed to
            // GetRouteInfomationBasePoint when the leader start is projected.
            return commandType == CommandTypes.FabricateNumber 
                || commandType == CommandTypes.FabricateNumberDuct 
                || commandType == CommandTypes.FabricateNumberSpiralDuct;
        }
        /// <summary>
        /// テキスト位置を固定するか
        /// </summary>
        private bool IsFixPos()
        {
            switch (commandType)
            {
            // Circuit-number and blink-partition commands keep their own fix-position setting;
            // every other command reads it from the style panel, or gets false when there is none.
            case CommandTypes.CircuitNumber:
                return panelCircuitNumber.FixPos;
            case CommandTypes.BlinkPartition:
                return panelBlinkPartition.FixPos;
            default:
                if (panelStyle != null)
                {
                    return panelStyle.FixPos;
                }
                break;
            }
            return false;
        }
        /// <summary>
        /// ポリラインか
        /// </summary>
        private bool IsPolyline()
        {
            // False when no style panel exists, so commands without one always use a straight
            // leader.
            if (panelStyle != null)
            {
                return panelStyle.Polyline;
            }
            return false;
        }
        /// <summary>
        /// 選択した回路番号エンティテイのタイプリストを取得
        /// </summary>
        private List<ElectricCircuitType> GetSelectedCircuitTypeList()
        {
            List<ElectricCircuitType> list = new List<ElectricCircuitType>();
            // Walks the combined selection by index up to TotalCount, re-reading the combined list
            // on each pass.
            for (int i = 0; i < selectEntity.TotalCount; i++)
            {
                List<SelectedEntity> selList = selectEntity.GetTotalSelectedEntityList();
                // Pull is only the initial value for the ref argument; it is added only when
                // TryGetElectricCircuitType succeeds and overwrites it.
                ElectricCircuitType type = ElectricCircuitType.Pull;
                if (ValleLia.Entities.Facility.RouteInfomationText.TryGetElectricCircuitType(selList[i].Entity, ref type))
                {
                    // Each type is kept once, in the order it is first seen.
                    if (!list.Contains(type))
                    {
                        list.Add(type);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// ポリラインの点だけをリストで取得
        /// </summary>
        private PointArray GetPolylinePoints(bool removeHead, bool removeTail)
        {
            // Returns the clicked points with the first and/or last dropped. With four points and
            // both flags set, indexes 1 and 2 are returned; with two or fewer points the result is
            // empty.
            PointArray list = new PointArray();
            int tailMinus = 0;
            if (removeTail == true)
            {
                tailMinus = 1;
            }
            for (int i = (removeHead == false) ? 0 : 1; i < selectTextPoint.Count - tailMinus; i++)
            {
                var pt = selectTextPoint[i].Point;
                list.Add(pt);
            }
            return list;
        }
        /// <summary>
        /// ポイントの指示が切り替わったときの処理
        /// 引出線の始点、頂点の数だけ指示した場合
        /// </summary>
        private bool SelectChangedPointLeadline1(Entity firstEnt)
        {
            // The first click only fixes the leader start and the rubber-band base point; nothing
            // is created yet.
            if (selectTextPoint.Count == 1)
            {
                if (GetIRoute(firstEnt) != null)
                {
                    // Earlier preview entities are discarded and the pending entity references
                    // cleared before the new start is set.
                    CancelUpdateEntities();
                    entity = null;
                    entityDict = null;
                    Point p = new Point();
                    // When GetBasePoint fails, SetBasePoint is called with no point.
                    if (GetBasePoint(selectTextPoint[0], ref p) == true)
                    {
                        selectTextPoint.SetBasePoint(p);
                    }
                    else
                    {
                        selectTextPoint.SetBasePoint();
                    }
                }
                else if (firstEnt != null)
                {
                    CancelUpdateEntities();
                    entity = null;
                    entityDict = null;
                    Point pt = selectTextPoint[0].Point;
                    // Without a viewport the raw click point becomes the base point.
                    if (selectTextPoint[0].Viewport != null)
                    {
                        Point basePoint;
                        IRouteInfomation irouteInfomation = firstEnt as IRouteInfomation;
                        if (irouteInfomation != null)
                        {
                            basePoint = irouteInfomation.GetRouteInfomationBasePoint(IsUseConnectCenter());
                        }
                        else
                        {
                            basePoint = firstEnt.BasePoint;
                        }
                        // The entity's base point is shifted by ExternalBasePoint before
                        // projection.
                        basePoint += firstEnt.ExternalBasePoint;
                        var vector = selectTextPoint[0].Viewport.Normal;
                        // Moves the click onto the plane through the entity's base point that has
                        // the viewport normal, so the leader start lies in the entity's plane.
                        pt = Plane.Project(basePoint, vector, pt);
                    }
                    selectTextPoint.SetBasePoint(pt);
                }
                OperationMessage = "引出し線の位置を指定します";
                // True is returned on the branches that wait for another point.
                return true;
            }
            else
            {
                // In polyline mode every later click is a vertex and the newest click is the text
                // position. For clicks [start, v1, v2] the vertices passed are [v1] and the text
                // sits at v2.
                if (IsPolyline() == true)
                {
                    int index = selectTextPoint.Count - 1;
                    var textPt = selectTextPoint[index];
                    selectTextPoint.SetBasePoint(textPt.Point);
                    var list = GetPolylinePoints(true, true);
                    // Only the preview is refreshed here; the result is ignored and nothing is
                    // flushed until Enter.
                    CreateTextsWithLeadline(selectTextPoint[0], list, textPt);
                    OperationMessage = "引出し線の位置か頂点を指定します";
                    return true;
                }
                else
                {
                    // Straight leader: the second-to-last click is the start and the last is the
                    // text position, so the text is completed on this click.
                    int i1 = (selectTextPoint.Count - 1);
                    var tpt = selectTextPoint[i1];
                    int i2 = (selectTextPoint.Count - 2);
                    if (CreateTextsWithLeadline(selectTextPoint[i2], null, tpt) == true)
                    {
                        var messages = new StringCollection();
                        // Pending entities are committed only when CheckParameters reports no
                        // messages; otherwise the messages are shown and the entities dropped.
                        if (CheckParameters(messages))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(messages);
                            CancelUpdateEntities();
                            entity = null;
                            entityDict = null;
                        }
                    }
                    else
                    {
                        CancelUpdateEntities();
                        entity = null;
                        entityDict = null;
                    }
                }
            }
            // False follows a commit or a discard, whereas the waiting branches above return true.
            return false;
        }
        /// <summary>
        /// ポイントの指示が切り替わったときの処理
        /// 角度と引出線の始点、頂点の数だけ指示した場合
        /// </summary>
        private bool SelectChangedPointLeadline2()
        {
            if (IsPolyline() == true)
            {
                // Leaving angle-forced mode resets the base angle to 0, disables it and sets the
                // pitch to "15"; both branches of the check below end with "15".
                if (angleForceMode == true)
                {
                    angleForceMode = false;
                    selectTextPoint.Panel.BaseAngle = 0;
                    selectTextPoint.Panel.EnabledBaseAngle = false ;
                    var pt = selectTextPoint.Panel.AnglePitch;
                    if (pt == "180")
                    {
                        pt = "15";
                        selectTextPoint.Panel.AnglePitch = pt;
                    }
                    else
                    {
                        pt = "15";
                        selectTextPoint.Panel.AnglePitch = pt;
                    }
                }
                int index = selectTextPoint.Count - 1;
                var textPt = selectTextPoint[index];
                LeadlineWithAngleArg arg = new LeadlineWithAngleArg();
                arg.Points = GetPolylinePoints(true, true);
                arg.TextPoint = textPt;
                // UseTailPoint is set only when a single point has been clicked.
                arg.UseTailPoint = selectTextPoint.Count == 1 ? true : false;
                // The leader is previewed from the first click at the style panel angle, using the
                // inner points as vertices.
                CreateTextsWithAngle(selectTextPoint[0], panelStyle.Angle, arg);
                // With two or more clicks the rubber band continues from the last click; with one
                // it continues from the LeadlineTailPoint held in arg after the call.
                if (selectTextPoint.Count >= 2)
                {
                    selectTextPoint.SetBasePoint(textPt.Point);
                }
                else
                {
                    selectTextPoint.SetBasePoint(arg.LeadlineTailPoint);
                }
                OperationMessage = "引出し線の位置か頂点を指定します";
                return true;
            }
            else
            {
                // Without a polyline the last click alone is the start, and the null argument
                // means no vertices or text point are passed.
                int i1 = (selectTextPoint.Count - 1);
                var tpt = selectTextPoint[i1];
                // The result goes through the same CheckParameters gate used for straight leaders.
                if (CreateTextsWithAngle(tpt, panelStyle.Angle, null) == true)
                {
                    var messages = new StringCollection();
                    if (CheckParameters(messages))
                    {
                        FlushUpdateEntities();
                    }
                    else
                    {
                        Message.Error(messages);
                        CancelUpdateEntities();
                        entity = null;
                        entityDict = null;
                    }
                }
                else
                {
                    CancelUpdateEntities();
                    entity = null;
                    entityDict = null;
                }
            }
            return false;
        }
        /// <summary>
        /// ポリライン引出線の場合にEnterが押された場合の処理
        /// </summary>
        private bool OnEnterForPolyline()
        {
            bool created = false;
            // A polyline leader needs at least a start and a text point; with fewer clicks Enter
            // does nothing and returns false.
            if (IsPolyline())
            {
                if (selectTextPoint.Count < 2)
                {
                    return false;
                }
                else
                {
                    PointArray list = GetPolylinePoints(true, true);
                    int index = (selectTextPoint.Count - 1);
                    created = CreateTextsWithLeadline(selectTextPoint[0], list, selectTextPoint[index]);
                }
            }
            else
            {
                // An angled leader needs only one click; a single click sets UseTailPoint.
                if (selectTextPoint.Count < 1)
                {
                    return false;
                }
                else
                {
                    LeadlineWithAngleArg arg = new LeadlineWithAngleArg();
                    arg.Points = GetPolylinePoints(true, true);
                    int index = (selectTextPoint.Count - 1);
                    arg.TextPoint = selectTextPoint[index];
                    arg.UseTailPoint = selectTextPoint.Count == 1 ? true : false;
                    created = CreateTextsWithAngle(selectTextPoint[0], panelStyle.Angle, arg);
                }
            }
            // Commits only a created text whose parameters check out; any other outcome discards
            // the pending entities.
            if (created == true)
            {
                var messages = new StringCollection();
                if (!CheckParameters(messages))
                {
                    Message.Error(messages);
                    CancelUpdateEntities();
                }
                else
                {
                    FlushUpdateEntities();
                }
            }
            else
            {
                CancelUpdateEntities();
            }
            // After the commit or discard, all per-text state is reset so the next target can be
            // chosen from scratch.
            Invalidate();
            entity = null;
            entityDict = null;
            selectTextPoint.SetBasePoint();
            selectTextPoint.Clear();
            selectEntity.Clear();
            leadlineEntityID = null;
            linkEntities = null;
            //配管サポートタイプ1の場合コマンド終了
            if (execOnce == true)
            {
                CommandEnd();
            }
            else
            {
                // Multi-select mode asks the user to confirm the selection with Enter;
                // single-select asks for one target.
                if (IsMultiSelect() == true)
                {
                    OperationMessage = string.Format("{0}を記入する{1}を選択して、右クリックの「確定(Enter)」を選択します。", routeInfoName, targetName);
                }
                else
                {
                    OperationMessage = string.Format("{0}を記入する{1}を選択します", routeInfoName, targetName);
                }
                // Switches input back to entity selection for the next text.
                SelectItem = selectEntity;
            }
            return true;
        }
        /// <summary>
        /// 選択中のエンティティからコマンドの有効/無効を設定する
        /// </summary>
        public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, ValleLia.Tools.CommandStatus status)
        {
            // Starts disabled; enabling is left to the CommandStatus callback whenever something
            // is selected.
            status.Enabled = false;
            if (selectEntity.TotalCount > 0)
            {
                // An empty token is used when the command has fewer than four parts.
                string cmd3 = (cmd.Length > 3) ? cmd[3] : "";
                // One CommandStatus instance is shared by all parallel iterations over local and
                // external items.
                var action = new Action<SelectedEntity, ParallelLoopState>(new CommandStatus(cmd3, status).SetStatus);
                if (selectEntity.Count > 0)
                {
                    // When the loop over local items ends early (IsCompleted is false), external
                    // items are not checked.
                    var result = Parallel.ForEach(selectEntity.Items, action);
                    if (!result.IsCompleted)
                    {
                        return;
                    }
                }
                if (selectEntity.ExternalCount > 0)
                {
                    Parallel.ForEach(selectEntity.ExternalItems, action);
                }
            }
            else
            {
                // With nothing selected the command is enabled so the user can pick targets after
                // starting it.
                status.Enabled = true;
            }
        }
        /// <summary>
        /// 経路情報をいれらるエンティティか
        /// </summary>
        private static bool CanSelectEntity(DbEntity entity, string cmd3)
        {
            // An empty token accepts any entity, even one that does not implement
            // IRouteInfomation.
            if (string.IsNullOrEmpty(cmd3) == true)
            {
                return true;
            }
            // For any other token the entity must implement IRouteInfomation.
            if (entity is IRouteInfomation == false)
            {
                return false;
            }
            var type = entity.EntityCategoryType;
            // Pipe and Duct tokens match by prefix, so any token starting with these words uses
            // the category test.
            if ((cmd3.StartsWith("Pipe") == true && type == EntityInfo.CategoryTypes.Pipe)
                || (cmd3.StartsWith("Duct") == true && type == EntityInfo.CategoryTypes.Duct))
            {
                return true;
            }
            // Wiring length takes only local entities that IsTargetEntityOfWiringLength accepts.
            if (cmd3.StartsWith("WiringLength"))
            {
                if (entity.IsExternal == true)
                {
                    return false;
                }
                if (IsTargetEntityOfWiringLength(entity) == true)
                {
                    return true;
                }
            }
            // Electric entities qualify except wires and wire height symbols, which the
            // CircuitNumber branch accepts.
            if (cmd3.StartsWith("Electric") == true
                && type == EntityInfo.CategoryTypes.Electric
                && (entity is ElectricWire == true || entity is ElectricWireHeightSymbol == true) == false)
            {
                return true;
            }
            // Architecture entities qualify, as do entities whose beam number is enabled.
            if (cmd3.StartsWith("Architecture") == true)
            {
                if (type == EntityInfo.CategoryTypes.Architecture)
                {
                    return true;
                }
                var irouteInfomation = entity as IBeamNumber;
                if (irouteInfomation != null)
                {
                    if (irouteInfomation.EnableBeamNumber == true)
                    {
                        return true;
                    }
                }
            }
            // The exact-type comparison rejects only BeamPenetrationArea itself, not types derived
            // from it.
            if (cmd3.StartsWith("Sleeve") == true
                && type == EntityInfo.CategoryTypes.SleevePenetration
                && (entity.GetType() != typeof(BeamPenetrationArea)) == true)
            {
                return true;
            }
            // Machine and equipment categories qualify, as do facility entities for which
            // IsLikeMachine returns true.
            if (cmd3.StartsWith("Machine") == true)
            {
                if (type == EntityInfo.CategoryTypes.Machine || type == EntityInfo.CategoryTypes.Equipment)
                {
                    return true;
                }
                FacilityEntity str = entity as FacilityEntity;
                if (str != null)
                {
                    if (str.IsLikeMachine() == true)
                    {
                        return true;
                    }
                }
            }
            // These tokens must match exactly. FabricateNumber takes local facility entities with
            // fabrication data that are neither kind of duct unit, the same exclusions as the
            // numbered callback above.
            if (cmd3 == "FabricateNumber")
            {
                if (entity.IsExternal == true)
                {
                    return false;
                }
                var facility = entity as FacilityEntity;
                if (facility == null)
                {
                    return false;
                }
                if (facility.HaveFabricateData() == true
                    && facility.YFablicateDuctUnit == false
                    && facility.YFablicateSpiralDuctUnit == false)
                {
                    return true;
                }
            }
            if (cmd3 == "FabricateNumberDuct")
            {
                if (entity.IsExternal == true)
                {
                    return false;
                }
                var facility = entity as FacilityEntity;
                if (facility == null)
                {
                    return false;
                }
                // The duct variants choose by NumberingUtility's numbering kind instead of the
                // duct-unit flags.
                if (facility.HaveFabricateData() == true && NumberingUtility.GetNumberingKind(facility) == NumberingKind.RectDuct)
                {
                    return true;
                }
            }
            if (cmd3 == "FabricateNumberSpiralDuct")
            {
                if (entity.IsExternal == true)
                {
                    return false;
                }
                var facility = entity as FacilityEntity;
                if (facility == null)
                {
                    return false;
                }
                if (facility.HaveFabricateData() == true && NumberingUtility.GetNumberingKind(facility) == NumberingKind.SpiralDuct)
                {
                    return true;
                }
            }
            // A cell qualifies only if it is local and has a non-empty cell number.
            if (cmd3 == "CellNumber")
            {
                if (entity.IsExternal == true)
                {
                    return false;
                }
                var cell = entity as Cell;
                if (cell == null)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(cell.CellNo) == false)
                {
                    return true;
                }
            }
            // Circuit numbers accept external entities as well, since no IsExternal check is made.
            if (cmd3 == "CircuitNumber")
            {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity != null)
                {
                    if (facilityEntity.IsCircuitNumberEntity() == true)
                    {
                        return true;
                    }
                }
                if (entity is ElectricWireHeightSymbol == true)
                {
                    return true;
                }
                if (entity is ElectricWire == true)
                {
                    return true;
                }
            }
            if (cmd3 == "SpaceAttribute")
            {
                if (entity is Zone == true)
                {
                    return true;
                }
            }
            if (cmd3 == "BlinkPartition")
            {
                if (entity.IsExternal == true)
                {
                    return false;
                }
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity != null)
                {
                    if (facilityEntity.IsBlinkPartitionEntity() == true)
                    {
                        return true;
                    }
                }
            }
            // Tokens with no matching rule, or entities that fail their rule, are rejected.
            return false;
        }
        /// <summary>
        /// 選択後
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The fourth command token selects the command variant; it is empty when there is no
            // such token.
            string cmd3 = "";
            if (cmd.Length > 3)
            {
                cmd3 = cmd[3];
            }
            // Stops initialization when the command-specific setup rejects the token or the
            // selection.
            if (OnInitializeByCommand(cmd3, selectEntity) == false)
            {
                return false;
            }
            // ObjectStart is true when entities were already selected; external items count only
            // when external selection is enabled.
            if (selectEntity.EnabledSelectExternal == true)
            {
                ObjectStart = (selectEntity.TotalCount > 0) ? true : false;
            }
            else
            {
                ObjectStart = (selectEntity.Count > 0) ? true : false;
            }
            string flagValue = "";
            if (args.Length >= 3)
            {
                // With a TrackerInfo argument the third argument becomes the panel flag, and when
                // a tracker entity is set every other selected entity is removed, leaving only
                // that one.
                if (args[1] == "TrackerInfo")
                {
                    flagValue = args[2];
                    if (selectEntity.TrackerParam.Entity != null)
                    {
                        foreach (var item in selectEntity.GetTotalSelectedEntityList())
                        {
                            if (selectEntity.TrackerParam.Entity != item.Entity)
                            {
                                var entity = item.Entity;
                                selectEntity.Remove(entity.ExternalID, item.Entity.ID);
                            }
                        }
                    }
                }
            }
            // Panels are set up after the selection has been trimmed, using the tracker flag if
            // one was given.
            OnInitializePanelByCommand(cmd3, flagValue);
            // The point selector accepts points other than the base point, and the point handlers
            // read their clicks from it.
            this.selectTextPoint = new SelectPoint() { SelectMode = SelectPoint.SelectModeFlags.SelectableNotBasePoint };
            this.selectEntity = selectEntity;
            selectEntity.EnabledSelectModule = false;
            // Cleared on every start; when set, OnEnterForPolyline ends the command after one
            // text.
            execOnce = false;
            // The rubber item is created hidden and uses the system rubber color.
            this.rubberItem = new RubberOfPrimitive();
            var ruberColor = ValleLia.Application.SystemColors.Rubber;
            this.rubberItem.SetFixColor(ruberColor);
            this.rubberItem.Visible = false;
            // A new empty dictionary is made on each initialization, so no entries carry over from
            // an earlier run.
            singleCenterPoint = new Dictionary<uint, Point>();
            return true;
        }
    }
}
