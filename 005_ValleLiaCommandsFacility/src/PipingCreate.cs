/*
 * Runs the piping, duct and electric route command through its start-up and shutdown. OnInitialize
 * reads the command words and arguments, and from them picks a material mode and a pipe kind. The
 * source is a connection point passed as tracker info, an existing route picked for "Add", or just
 * the word in cmd[3]. It then builds the panels, picks the layer and parts subset, and attaches
 * the event handlers. OnStart uses the state that OnInitialize left behind (basePointFlag,
 * connectID, connectNo, spuitEntity and the panels) to seed or restart point picking, so it must
 * run after OnInitialize. OnEnd cancels pending updates, runs a mode-specific recalculation, and
 * saves the vertical route shape type that OnStart read.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Databases;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Facility
{
    public partial class PipingCreate : FacilityCommand
    {
        /// <summary>
        /// Returns false, and so aborts the command, when the tracker entity is missing or not
        /// connectable, or when an Add selection has no usable facility entity. Otherwise it fills
        /// materialMode, pipeKind, defPipeKind, the layer and the subset, and creates every panel
        /// OnStart relies on. materialMode values used here: 0 pipe, 1 duct, 2 ElRack, 3 ElDuct, 4
        /// ElLaceway, 5 ElBusduct, 6 ElPipe, 7 general electric, 8 ElCablePipe.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // hwd and key are only filled later, for the panel parameter key.
            string hwd = "", key = "";
            // Many of the fields reset below are read later by OnStart, OnEnd and the panel event
            // handlers, so each starts from a known value before the branches that follow
            // overwrite some of them.
            heightCoercionUpdateFlag = false;
            this.onInitializeFlag = true;
            this.trackerPurposeFlag = false;
            string layerName = "";
            bool connectSizeFlag = false;
            bool connectHeightFlag = false;
            bool exitFlag = false;
            ValleLia.Entities.Facility.PartsSubSet part = null;
            System.Collections.Generic.List<System.Tuple<WiringMaterialInfo, string>> typeInfos = null;
            this.argSubsetName = "";
            // startPipeKind keeps the kind before folding; num2 and num3 are scratch values passed
            // to constructors and flags further down.
            int startPipeKind = -1, num2, num3 = 0;
            double height = 0;
            this.materialMode = 0;
            // Only set to Electric when the tracker word or the connected box is electric; it is
            // passed on to AddFacilityLayerPanel.
            Command.SubMaterialMode mode = Command.SubMaterialMode.None;
            this.pipeKind = 0;
            this.useSaddle = false;
            this.connectID = 0;
            this.connectNo = 0;
            trackerViewport = null;
            string baseFloorName = "";
            basePointNormal = Point.ZVector;
            verticalVectorOn = false;
            basePointFlag = true;
            tempMode = false;
            shapeFlexibleRoute = false;
            textEntity = null;
            textFlag = false;
            commandEndFlag = false;
            planeView = false;
            reverse = false;
            verticalRouteSetButton = false;
            lastverticalRouteSetButton = false;
            verticalRouteShapeType = "";
            lastverticalRouteShapeType = "";
            sameHeight = false;
            keepLastConnectID = 0;
            // Both names start out equal; Add mode later gives sCommandName a "|top" suffix.
            sCommandName = "Cmd.Facility.PipingCreate";
            eCommandName = "Cmd.Facility.PipingCreate";
            auteConnectHeightMode = false;
            changeShapeType = "";
            this.addMode = false;
            this.noEntityData = true;
            this.spuitEntity = null;
            // Point picking snaps to connection points and starts with no base point; OnStart
            // either sets a base point or calls SetBasePoint again.
            this.selectPoint = new SelectPoint();
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.ConnectPoint;
            this.selectPoint.SetBasePoint();
            this.selectPoint.ReviseAngleOnSearchPoint = true;
            // materialMode was just reset to 0, so at this point only PlanMode decides whether the
            // height tooltip is hidden.
            if (ValleLia.Application.PlanMode && this.materialMode < 2)
                this.selectPoint.HideHeightOfToolTip = true;
            this.noChangeSubset = false;
            // Tracker layout: args[3] is a viewport ID, args[4] the entity to connect to, args[5]
            // its connection number (negative for none), args[6] the start point, optional args[7]
            // a layer name and optional args[8] a direction vector.
            if (args.Length >= 7 && args[1] == "TrackerInfo") {
                this.connectID = StringConvert.ToUInt32(args[4]);
                this.connectNo = StringConvert.ToInt16(args[5]);
                // The entity looked up by ID is the one the new route will start from; a missing
                // entity aborts the command.
                FacilityEntity fa = (FacilityEntity)this.FindEntity(this.connectID);
                if (fa != null) {
                    // Only entities outside any container, or those that can return their
                    // container node, are accepted; any other case returns false.
                    if (fa.ContainerID == 0 || fa.GetContainerNode() != null) {
                        // Tracker defaults: duct, following both the connection size and the
                        // connection height. The code below narrows these defaults.
                        this.materialMode = 1;
                        this.pipeKind = 1;
                        connectSizeFlag = true;
                        connectHeightFlag = true;
                        commandEndFlag = true;
                        // Setting basePointFlag to false is the signal OnStart uses to build the
                        // base point from this connection instead of asking for a new point.
                        Point x = Point.Parse(args[6]);
                        basePoint = x;
                        basePointFlag = false;
                        string currentRoot = args[3];
                        // The viewport named in args[3] supplies the normal used for the base
                        // point; if no such viewport exists, the current one is used.
                        trackerViewport = this.Viewports[StringConvert.ToUInt32(currentRoot)];
                        if (trackerViewport == null)
                            trackerViewport = this.CurrentViewport;
                        Viewport vp = trackerViewport;
                        if (vp != null) {
                            Point normal = vp.Normal;
                            basePointNormal = normal;
                        }
                        // In plan mode, a non-electric source with no connection number, or a
                        // single, non-route, uncontained entity in that viewport, gives no size to
                        // follow.
                        if (ValleLia.Application.PlanMode && !fa.IsElectric()) {
                            if (this.connectNo < 0) //接続口番号==-1
                                connectSizeFlag = false;
                            else if (!fa.IsRoute()) {
                                vp = trackerViewport;
                                if (vp != null && fa.IsSingle(vp.ID)) {
                                    if (fa.ContainerID == 0)
                                        connectSizeFlag = false;
                                }
                            }
                        }
                        // With no connection number, the kind comes only from cmd[3]. Duct2,
                        // Duct3, Box and CardboardBox also set exitFlag, which later becomes
                        // noChangeSubset.
                        if (this.connectNo < 0) {
                            if (cmd.Length > 3) {
                                if (cmd[3] == "Duct2") {
                                    this.pipeKind = 2;
                                    exitFlag = true;
                                } else if (cmd[3] == "Duct3") {
                                    this.pipeKind = 3;
                                    exitFlag = true;
                                } else if (cmd[3] == "Box") {
                                    // Kinds 23 and 24 are folded later into base kinds: 23 becomes
                                    // 3 and 24 becomes 2, while defPipeKind keeps the raw value.
                                    this.pipeKind = 23;
                                    exitFlag = true;
                                } else if (cmd[3] == "CardboardBox") {
                                    this.pipeKind = 24;
                                    exitFlag = true;
                                } else if (cmd[3] == "Pipe") {
                                    this.pipeKind = 0;
                                    this.materialMode = 0;
                                } else if (cmd[3] == "Duct") {
                                    this.pipeKind = 1;
                                    this.materialMode = 1;
                                } else if (cmd[3] == "Electric") {
                                    this.materialMode = 7;
                                    mode = Command.SubMaterialMode.Electric;
                                    this.pipeKind = 9;
                                }
                            }
                            // A layer name in args[7] also sets trackerPurposeFlag, which OnStart
                            // copies into editLayerFlag.
                            if (args.Length > 7 && !string.IsNullOrEmpty(args[7])) {
                                layerName = args[7];
                                this.trackerPurposeFlag = true;
                                // When the viewport looks along Z and the chamber's own vector at
                                // the base point is also along Z, the connection height is not
                                // followed.
                                if (basePointNormal.IsParallel(Point.ZVector)) {
                                    Chamber ch = fa as Chamber;
                                    if (ch != null) {
                                        Point v1 = default(Point);
                                        if (ch.GetVectorByPoint(basePoint, ref v1)) {
                                            if (v1.IsParallel(Point.ZVector))
                                                connectHeightFlag = false;
                                        }
                                    }
                                }
                            }
                            // A cardboard chamber overrides any earlier kind with 25, which the
                            // fold maps to 1.
                            if (fa.IsCardboardChamber()) {
                                this.pipeKind = 25;
                                exitFlag = true;
                            }
                        } else {
                            // With a connection number, that connection's direction and size
                            // decide the mode.
                            ChainedItem ci = fa.get_ChainedItem(this.connectNo);
                            if (ci != null) {
                                // A connection lying near the XY plane on a non-route entity does
                                // not carry a height to follow.
                                if (ci.Vector.IsNearXY()) {
                                    if (!fa.IsRoute())
                                        connectHeightFlag = false;
                                }
                                Size size = ci.Size;
                                if (size != null) {
                                    // Electric size categories map onto material modes. Example: a
                                    // thick-pipe size on a machine gives mode 6 and kind 8+30=38;
                                    // the fold later maps 38 to 8, and defPipeKind stays 38.
                                    if (size.IsElCategory()) {
                                        this.pipeKind = 0;
                                        if (ci.Size.IsElRackCategory())
                                            this.materialMode = 2;
                                        else if (ci.Size.IsElDuctCategory())
                                            this.materialMode = 3;
                                        else if (ci.Size.IsElLacewayCategory())
                                            this.materialMode = 4;
                                        else if (ci.Size.IsElBusductCategory())
                                            this.materialMode = 5;
                                        else if (ci.Size.IsElCablePipeCategory()) {
                                            this.materialMode = 8;
                                            this.pipeKind = 11;
                                        } else if (ci.Size.IsElPipeCategory()) {
                                            this.materialMode = 6;
                                            if (ci.Size.IsElPipeThinCategory()) {
                                                this.pipeKind = 9;
                                                layerName = "薄鋼電線管";
                                                if (fa.IsMachine())
                                                    this.pipeKind += 30;
                                            } else if (ci.Size.IsElPipeThickCategory()) {
                                                this.pipeKind = 8;
                                                layerName = "厚鋼電線管";
                                                if (fa.IsMachine())
                                                    this.pipeKind += 30;
                                            } else {
                                                this.pipeKind = 10;
                                                layerName = "電気可とう管";
                                            }
                                        } else
                                            this.materialMode = 7;
                                        // Kinds still 0 get a default. Mode 7 gives 4; any other
                                        // mode gives materialMode+2, so rack (2) gives 4 and
                                        // busduct (5) gives 7. Kinds already set for cable pipe
                                        // and electric pipe are kept.
                                        switch (this.materialMode)
                                        {
                                            case 7:
                                                if (this.pipeKind == 0)
                                                    this.pipeKind = 4;
                                                break;

                                            default: {
                                                if (this.pipeKind == 0)
                                                    this.pipeKind = this.materialMode + 2;
                                                break;
                                            }
                                        }
                                    } else if (size.IsPipeCategory()) {
                                        this.materialMode = 0;
                                        this.pipeKind = 0;
                                    } else {
                                        // Any other size keeps duct mode. Duct2 from a machine or
                                        // diffuser gives kind 22, which folds back to 2. A spiral
                                        // duct on a machine or diffuser gives 22 when there is no
                                        // cmd[3].
                                        if (cmd.Length > 3) {
                                            if (cmd[3] == "Duct2") {
                                                this.pipeKind = 2;
                                                exitFlag = true;
                                                if (fa.IsMachine() || fa.IsDiffuser())
                                                    this.pipeKind = 22;
                                            } else if (cmd[3] == "Duct3") {
                                                this.pipeKind = 3;
                                                exitFlag = true;
                                            }
                                        } else if ((fa.IsMachine() || fa.IsDiffuser()) && ci.Size.IsSpiralDuctCategory()) {
                                            this.pipeKind = 22;
                                        }
                                    }
                                }
                                // A layer name set by an electric pipe category takes precedence;
                                // otherwise the name comes from the connection's purpose type.
                                if (string.IsNullOrEmpty(layerName))
                                    layerName = GetPurposeType(ci, fa);
                            } else connectSizeFlag = false;
                            // The optional direction in args[8] is held in baseVector until
                            // OnStart uses it for SetBasePoint.
                            if (args.Length > 8) {
                                Point x1 = Point.Parse(args[8]);
                                baseVector = x1;
                            }
                        }
                        // When the source entity is itself a pipe or an electric item, its own
                        // type overrides the mode picked from the connection; a duct source keeps
                        // the mode set above.
                        if (fa.IsDuct() || fa.IsPipe() || fa.IsElectric()) {
                            if (fa.IsPipe()) {
                                this.materialMode = 0;
                                this.pipeKind = 0;
                            } else if (fa.IsElectric()) {
                                if (fa.IsElBox()) {
                                    this.materialMode = 7;
                                    mode = Command.SubMaterialMode.Electric;
                                } else if (fa.IsElRack())
                                    this.materialMode = 2;
                                else if (fa.IsElDuct())
                                    this.materialMode = 3;
                                else if (fa.IsElLaceway())
                                    this.materialMode = 4;
                                else if (fa.IsElBusduct())
                                    this.materialMode = 5;
                                else if (fa.IsElCablePipe())
                                    this.materialMode = 8;
                                else if (fa.IsElPipe())
                                    this.materialMode = 6;
                                else
                                    this.materialMode = 7;
                                // Unlike the size-based mapping, this one overwrites pipeKind
                                // without checking for 0. Example: an ElLaceway source gives mode
                                // 4 and kind 6.
                                switch (this.materialMode)
                                {
                                    case 6: {
                                        if (fa.IsElPipeThin()) {
                                            this.pipeKind = 9;
                                            layerName = "薄鋼電線管";
                                        } else if (fa.IsElPipeThick()) {
                                            this.pipeKind = 8;
                                            layerName = "厚鋼電線管";
                                        } else {
                                            this.pipeKind = 10;
                                            layerName = "電気可とう管";
                                        }
                                        break;
                                    }

                                    case 8: {
                                        this.pipeKind = 11;
                                        break;
                                    }

                                    case 7: {
                                        this.pipeKind = 4;
                                        break;
                                    }

                                    default: {
                                        this.pipeKind = this.materialMode + 2;
                                        break;
                                    }
                                }
                            }
                            // Only rack and electric pipe load wiring material infos; the panel
                            // receives them only when this list was filled.
                            switch (this.materialMode)
                            {
                                case 2:
                                case 6:
                                    typeInfos = fa.GetMyWiringMaterialInfos();
                                    break;
                            }
                            // A rectangular joint with no container node takes its busduct subset
                            // from its parts ID.
                            ContainerNode con = fa.GetContainerNode();
                            if (con == null) {
                                if (fa.IsRectJoint()) {
                                    part = GetElBusDuctSubset(fa.PartsID) as ValleLia.Entities.Facility.PartsSubSet;
                                    if (part != null)
                                        argSubsetName = part.Name;
                                }
                            }
                            // Otherwise the container's parts subset is used, but only if no
                            // subset name was set yet and the container can change parts, is a
                            // route, or the entity is a poly header.
                            if (string.IsNullOrEmpty(argSubsetName) && con != null && (con.Movement.CanChangeParts() || con.Movement.IsRoute() || fa.IsPolyHeader())) {
                                part = FindEntity(con.PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
                                if (part != null) {
                                    // In duct mode the subset's shape decides the kind:
                                    // rectangular 1, flexible 3, anything else 2.
                                    if (this.materialMode == 1) {
                                        if (part.IsRectDuct())
                                            this.pipeKind = 1;
                                        else if (part.IsShapeFlexible())
                                            this.pipeKind = 3;
                                        else this.pipeKind = 2;
                                    }
                                    Purpose purpose = fa.GetPurpose();
                                    // && binds tighter than ||, so the name is taken when the
                                    // purpose is set and is not "no setting", or in any case when
                                    // the container moves as a route.
                                    if (purpose != null && !purpose.IsNoSetting() || con.Movement.IsRoute())
                                        argSubsetName = part.Name;
                                }
                            }
                        }
                    } else
                        return false;
                } else
                    return false;
            } else {
                // Without tracker info, an "Add" anywhere in args means extending from the
                // selected entity.
                this.addMode = false;
                for (int i = 0; i < args.Length; i++) {
                    if (args[i] == "Add") {
                        this.addMode = true;
                        break;
                    }
                }
                // Add mode follows the connection height and reuses the selection as baseEntities
                // for the layer lookup further down.
                if (this.addMode) {
                    connectHeightFlag = true;
                    this.commandEndFlag = true;
                    sCommandName = "Cmd.Facility.PipingCreate|top";
                    if (selectEntity != null && selectEntity.Count > 0) {
                        baseEntities = GetEntities(selectEntity);
                        FacilityEntity fa = selectEntity[0].Entity as FacilityEntity;
                        if (fa != null) {
                            baseFloorName = fa.BaseFloorName;
                            // Chambers and hoods are accepted with no subset, so materialMode
                            // stays 0 unless cmd[3] changes it below.
                            if (fa as Chamber != null || fa.IsHood()) { }
                            else if (fa.GetContainerNode() == null && !(fa is SingleLine)) {
                                return false;
                            } else {
                                // A route whose connection item 1 points along Z gives no height
                                // to follow.
                                if (fa.IsRoute()) {
                                    var item = fa.get_ChainedItem(1);
                                    if (item != null) {
                                        if (item.Vector.IsParallel(Point.ZVector))
                                            connectHeightFlag = false;
                                    }
                                }
                                // The selected entity's subset decides the material mode; a subset
                                // that matches none of the categories gives pipe (0).
                                part = fa.GetPartsSubSet();
                                if (part != null) {
                                    if (part.IsDuct())
                                        this.materialMode = 1;
                                    else if (part.IsElRack())
                                        this.materialMode = 2;
                                    else if (part.IsElDuct())
                                        this.materialMode = 3;
                                    else if (part.IsElLaceway())
                                        this.materialMode = 4;
                                    else if (part.IsElBusduct())
                                        this.materialMode = 5;
                                    else if (part.IsElPipe())
                                        this.materialMode = 6;
                                    else if (part.IsElCablePipe())
                                        this.materialMode = 8;
                                    else
                                        this.materialMode = 0;
                                    // Duct3 keeps the subset name only for a flexible duct. Duct2
                                    // keeps it only for a duct that is neither flexible nor
                                    // rectangular. Any other word, or no word, always keeps it.
                                    if (cmd.Length > 3) {
                                        if (cmd[3] == "Duct3") {
                                            if (part.IsDuct() && part.IsShapeFlexible())
                                                this.argSubsetName = part.Name;
                                        } else if (cmd[3] == "Duct2") {
                                            if (part.IsDuct() && !part.IsShapeFlexible() && !part.IsRectDuct())
                                                this.argSubsetName = part.Name;
                                        } else
                                            this.argSubsetName = part.Name;
                                    } else
                                        this.argSubsetName = part.Name;
                                }
                            }
                        } else
                            return false;
                    } else this.addMode = false;//★画面上に図形が無いところでのENTER
                } else {
                    //先行入力スポイト
                    if (selectEntity != null && selectEntity.Count == 1)
                        this.spuitEntity = selectEntity[0].Entity;
                }
                // This runs after the Add handling, so a cmd[3] word overrides the mode taken from
                // the selected subset. Duct is assumed first; for example, an unrecognised word
                // leaves mode 1 and then gets kind 1+2=3.
                if (cmd.Length > 3) {
                    this.materialMode = 1;//ダクトのみを選択
                    if (cmd[3] == "Duct1")
                        this.pipeKind = 1;
                    else if (cmd[3] == "Duct2") {
                        this.pipeKind = 2;
                        exitFlag = true;
                    } else if (cmd[3] == "Duct3") {
                        this.pipeKind = 3;
                        exitFlag = true;
                    } else if (cmd[3] == "Pipe") { //新規配管 ◎ダクトの時、配管入力になる
                        this.pipeKind = 0;
                        this.materialMode = 0; //配管
                    } else {
                        if (cmd[3] == "ElRack")
                            this.materialMode = 2;
                        else if (cmd[3] == "ElDuct")
                            this.materialMode = 3;
                        else if (cmd[3] == "ElLaceway")
                            this.materialMode = 4;
                        else if (cmd[3] == "ElBusduct")
                            this.materialMode = 5;
                        else if (cmd[3] == "ElPipe")
                            this.materialMode = 6;
                        else if (cmd[3] == "Electric")
                            this.materialMode = 7;
                        else if (cmd[3] == "ElCablePipe")
                            this.materialMode = 8;
                        // ElCablePipe gives kind 11; every other mode gives materialMode+2, so
                        // ElPipe gives 8 and Electric gives 9.
                        switch (this.materialMode)
                        {
                            case 8: {
                                this.pipeKind = 11;
                                break;
                            }

                            default: {
                                this.pipeKind = this.materialMode + 2;
                                break;
                            }
                        }
                    }
                }
            }
            // The selection has already been read into baseEntities or spuitEntity above, and is
            // emptied before the panels are built.
            selectEntity.Clear();

            // The flow measure tab is shown for pipe and hidden for duct; electric modes leave it
            // as it was.
            switch (this.materialMode)
            {
                case 0:
                    this.HvacMeasurePanel.IsShowFlowMeasureTab = true;
                    break;
                case 1:
                    this.HvacMeasurePanel.IsShowFlowMeasureTab = false;
                    break;
            }

            //CmdPanel Parameter Key
            string hwdKey = "Cmd.Facility.PipingCreate.Pipe";
            // The parameter key groups every mode above 1 under Electric.
            if (this.materialMode == 1)
                hwdKey = "Cmd.Facility.PipingCreate.Duct";
            else if (this.materialMode > 1)
                hwdKey = "Cmd.Facility.PipingCreate.Electric";
            hwd = hwdKey;
            key = "45";
            this.selectPoint.Panel.SetParameterKey(hwd, true, true, 10, 10, key);

            // defPipeKind keeps the raw kind, and pipeKind is folded to its base: 24 gives 2, 25
            // gives 1, 22 gives 2, other 21–29 subtract 20 (23 gives 3), and kinds above 30
            // subtract 30 (39 gives 9).
            startPipeKind = this.pipeKind;
            this.defPipeKind = startPipeKind;
            switch (startPipeKind)
            {
                case 24:
                    this.pipeKind = 2;
                    break;
                case 25:
                    this.pipeKind = 1;
                    break;
                case 22:
                    this.pipeKind = 2;
                    break;
                default: {
                    if (startPipeKind > 20 && startPipeKind < 30)
                        this.pipeKind = startPipeKind - 20;
                    else if (startPipeKind > 30)
                        this.pipeKind = startPipeKind - 30;
                    break;
                }
            }
            this.flexHeights = new System.Collections.Generic.List<double>();
            num2 = this.materialMode;

            // The main panel is built for the material mode; the setting and angle panels below
            // are built for the folded pipe kind.
            this.panel = new PipingCreatePanel(num2, 0, ValleLia.Application.PlanMode, this.ArticleMarkSetting);
            ValleLia.Tools.PartsSubSetOrder partsOrder = new ValleLia.Tools.PartsSubSetOrder();
            partsOrder.Load(this.DocumentSettings);
            this.panel.SetPartsSubSetOrder(partsOrder);

            this.panel.SetRefrigerantPipeSizeList(this.RefrigerantSizeSetting);

            //WiringMaterialInfoの読み込みは線分接続or直接線分を選択した時のみ。
            if (typeInfos != null)
                this.panel.SetCables(typeInfos);

            //Changeでの「接続する」を押した場合
            if (args.Length < 7 || args[1] != "TrackerInfo") {
                // num3 is 1 for tracker or Add starts and 0 otherwise; it becomes
                // IsTrackerOrBranch.
                if (!addMode) num3 = 0;
                else num3 = 1;
            } else num3 = 1;
            this.panel.IsTrackerOrBranch = num3 != 0;

            num2 = this.pipeKind;
            this.settingPanel = new PipingCreateSettingPanel(num2, this.FloorHeightSetting, this.Settings, ValleLia.Application.PlanMode, false);

            this.panel.PartsSubSetSelectedChanged += PartsSubSetSelectedChanged;
            this.panel.PartsSubSetConfigureButtonClick += PartsSubSetConfigureButtonClick;
            this.panel.RefrigerantPipeSizeConfigureButtonClick += RefrigerantPipeSizeConfigureButtonClick;
            this.panel.WiringMaterialConfigureButtonClick += WiringMaterialConfigureButtonClick;

            //使用・非使用を表示するため、Visible前に実施。
            this.panel.AddPartsSubSetComboBox(FindEntities(typeof(ValleLia.Entities.Facility.PartsSubSet)));
            // Both combo boxes are filled here, before the panel is added.
            this.panel.AddWiringMaterialValueBox();

            //平面プランモード時
            if (ValleLia.Application.PlanMode) {
                // The up/down panel exists only in plan mode for pipe or duct; later code checks
                // it for null.
                switch (this.materialMode)
                {
                    case 0:
                    case 1:
                        this.updnPanel = new PipingCreateUpDnPanel(this, this.settingPanel, materialMode);
                        break;
                }
            }
            num2 = this.pipeKind;
            this.angleSettingPanel = new PipingCreateAngleSettingPanel(num2, ValleLia.Application.PlanMode);

            //断熱材と流量計算をここに追加ーー平面プランモード以外
            if (materialMode <= 1 && ValleLia.Application.PlanMode == false) {
                // The insulation and flow panel is created only outside plan mode, for pipe or
                // duct.
                insulationAndFlowPanel = new PipingCreateInsulationAndFlowPanel(materialMode);
            }

            this.AddPanel(panel);

            // The size mode is saved before PartsSubSetSelectedChanged runs, and put back later
            // when the connection size is not being followed.
            bool tempSizeMode = this.panel.ConnectSizeMode;

            // The subset handler is called directly with null sender and arguments, to apply the
            // initial subset to the panels.
            PartsSubSetSelectedChanged(null, null);

            switch (this.materialMode)
            {
                case 1:
                    // In duct mode editSubset starts false; OnStart later sets it from
                    // noChangeSubset.
                    editSubset = false;
                    break;
            }

            // The layer panel is built with the mode, the sub mode and any layer name found above.
            AddFacilityLayerPanel(this.materialMode, mode, layerName);

            if (!string.IsNullOrEmpty(layerName))
                SetLayerFromPurposeType(layerName);

            // In Add mode, the first selected route whose layer has a purpose decides the layer;
            // the loop stops at that entity.
            if (addMode) {
                if (baseEntities != null) {
                    foreach (Databases.DbEntity item in baseEntities.Values) {
                        FacilityEntity entity = item as FacilityEntity;
                        if (entity != null && entity.IsRoute()) {
                            var loopLayer = Layers.FindLayer(entity.LayerID);

                            if (loopLayer != null && loopLayer.PurposeID != 0) {
                                SetLayerFromLayerID(entity.LayerID);
                                break;
                            }
                        }
                    }
                }
            }
            // With a layer chosen and no explicit subset name, OnLayerChanged applies that layer's
            // defaults instead.
            if (this.LayerPanel.SelectedLayer != null && string.IsNullOrEmpty(this.argSubsetName)) {
                this.editSubset = false;
                OnLayerChanged();
            }

            // Duct mode turns on saddles before the subset check.
            if (materialMode == 1)
                useSaddle = true;
            // Outside tracker starts, the requested subset name is cleared when the subset already
            // selected in the panel fits the requested duct kind. For example, a rectangular
            // subset with defPipeKind 1 clears it, so SetPartsSubSet below is skipped.
            if (!string.IsNullOrEmpty(this.argSubsetName) && materialMode == 1) {
                if (!(args.Length > 6 && args[1] == "TrackerInfo")) {
                    ValleLia.Entities.Facility.PartsSubSet parts = FindEntity(this.panel.PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
                    if (parts != null) {
                        if (parts.IsRectDuct()) {
                            if (this.defPipeKind == 1) {
                                this.argSubsetName = "";
                            }
                        } else if (parts.IsShapeFlexible()) {
                            if (this.defPipeKind == 3 || this.defPipeKind > 20 && this.defPipeKind < 30)
                                argSubsetName = "";
                        } else {
                            if (this.defPipeKind == 2 || this.defPipeKind > 20 && this.defPipeKind < 30)
                                argSubsetName = "";
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(this.argSubsetName)) {
                // connectID and connectNo are put back after SetPartsSubSet, so they keep the
                // tracker values whatever that call leaves in them.
                uint _connectID = connectID;
                short _connectNo = connectNo;
                this.panel.SetPartsSubSet(this.argSubsetName);
                connectID = _connectID;
                connectNo = _connectNo;
            }

            // Duct kinds 2, 3 and 21–29 save the current subset ID.
            if (materialMode == 1) {
                if (this.defPipeKind == 2 || this.defPipeKind == 3 || this.defPipeKind > 20 && this.defPipeKind < 30)
                    SavePartsSubSetID();
            }

            if (updnPanel != null) {
                AddPanel(updnPanel);
                updnPanel.BaseFloorName = baseFloorName;
            }

            // In plan mode, for pipe or duct, the setting and angle panels are added as invisible
            // panels; their events are still attached below.
            if (ValleLia.Application.PlanMode && materialMode <= 1) {
                AddInvisiblePanel(settingPanel);
                AddInvisiblePanel(angleSettingPanel);
            } else {
                AddPanel(settingPanel);
                AddPanel(angleSettingPanel);
            }
            // baseFloorName is empty unless an Add selection supplied one.
            settingPanel.BaseFloorName = baseFloorName;
            if (insulationAndFlowPanel != null) {
                AddPanel(insulationAndFlowPanel);
            }

            //Use Panel
            displayPanel = new PipingCreateDisplayPanel(materialMode);
            this.AddPanel(displayPanel, true);

            conditionPanel = new PipingCreateConditionPanel(materialMode);
            this.AddPanel(conditionPanel);

            conditionPanel.RouteBaseChanged += RouteBaseChanged;

            // Pipe has no alignment choice, so its alignment control is hidden and the handler is
            // not attached.
            if (materialMode != 0) {
                conditionPanel.AlignmentChanged += AlignmentChanged;
                UpdateAlignmentPanelEnable();
            } else
                conditionPanel.VisibleAlignment = false;


            // Following the connection size turns on NotSaveConnectSizeMode before switching the
            // mode on; otherwise the size mode saved earlier is restored and the selected connect
            // size is refreshed.
            if (connectSizeFlag) {
                this.panel.NotSaveConnectSizeMode = true;
                this.panel.ConnectSizeMode = true;
            } else {
                this.panel.ConnectSizeMode = tempSizeMode;
                this.panel.UpdateSelectedConnectSize();
            }
            // The selected connect height is refreshed in both branches; only the forced case sets
            // the mode and the NotSave flag first.
            if (connectHeightFlag) {
                this.settingPanel.NotSaveConnectHeightMode = true;
                this.settingPanel.ConnectHeightMode = true;
                this.settingPanel.UpdateSelectedConnectHeight();
            } else
                this.settingPanel.UpdateSelectedConnectHeight();
            // Size and height count as edited only when they are not taken from the connection.
            // OnStart then resets both to false.
            num3 = this.panel.ConnectSizeMode ? 0 : 1;
            this.editSize = num3 != 0;
            num3 = this.settingPanel.ConnectHeightMode ? 0 : 1;
            this.editHeight = num3 != 0;

            //■ Events
            this.panel.ConnectSizeSelected += ConnectSizeSelected;
            this.panel.SizeTextChanged += SizeTextChanged;
            this.panel.SizeCheckBoxChanged += SizeCheckBoxChanged;
            this.panel.SingleModeChanged += SingleModeChanged;
            this.panel.FlangeButtonClick += this.FlangeButtonClick;
            this.panel.DisplayLevelButtonClick += this.DisplayLevelButtonClick;
            this.panel.DuctulatorButtonClick += DuctulatorButtonClick;
            this.panel.SpoitButtonClick += SpoitButtonClick;
            this.panel.NoPartsSubSetRefrigerantPipeSelected += NoPartsSubSetRefrigerantPipeSelected;

            this.settingPanel.ConnectHeightSelected += ConnectHeightSelected;
            this.settingPanel.HeightTextChanged += HeightTextChanged;
            this.settingPanel.VerticalAlignmentChanged += VerticalAlignmentChanged;

            this.angleSettingPanel.SlopeChanged += SlopeChanged;
            this.angleSettingPanel.BendTextChanged += BendTextChanged;

            if (insulationAndFlowPanel != null) {
                insulationAndFlowPanel.PanelChanged += InsulationAndFlowPanelChanged;
            }
            if (updnPanel != null) {
                updnPanel.PanelChanged += UpDownPanelChanged;
                updnPanel.BaseFloorChanged += BaseFloorChanged;
            }

            // The Add-mode rubber item is created hidden here and registered in OnStart.
            if (addMode) {
                this.rubberItem = new RubberOfPrimitive();
                System.Drawing.Color rubberColor = ValleLia.Application.SystemColors.Rubber;
                this.rubberItem.SetFixColor(rubberColor);
                this.rubberItem.Visible = false;
            }

            // Outside plan mode a text rubber item is registered. In plan mode, for pipe or duct,
            // the start height comes from the layer's purpose and is converted per floor when the
            // up/down panel exists.
            if (ValleLia.Application.PlanMode == false) {
                RubberOfText rt;
                this.textRubberItem = rt = new RubberOfText();
                this.AddRubberItem(rt);
            } else if (materialMode < 2) {
                //平面プランモードのでの選択高さ表示機能追加
                Purpose purpose = this.GetPurposeEntityOfLayer();
                if (purpose != null) {
                    height = purpose.Height;
                    if (updnPanel != null) {
                        updnPanel.FlatHeightPlan();
                        height = this.FloorHeightSetting.GetHeight(updnPanel.BaseFloorName, height);
                    }
                    SetPanelHeight(height);
                    this.planBaseHeight = height;
                }
            }

            // exitFlag is true only for the Duct2, Duct3, Box and CardboardBox starts and the
            // cardboard chamber override; OnStart copies it into editSubset.
            this.noChangeSubset = exitFlag;
            if (LayerPanel != null)
                LayerPanel.SingleMode = IsSingle();
            this.angleSettingPanel.SetDefaultBend();


            // In plan mode for pipe, with the size check box off, the subset comes from the
            // current layer.
            if (ValleLia.Application.PlanMode && materialMode == 0 && panel.SizeCheckBoxChecked == false) {
                uint subsetID = GetLayerPartsSubSetID();
                if (panel.PartsSubSetID != subsetID) {
                    panel.PartsSubSetID = subsetID;
                }
            }

            // The layer's purpose type gets priority when connection points are searched.
            Purpose p = GetPurposeEntityOfLayer();
            if (p != null) {
                this.selectPoint.PriorityPurpose = p.PurposeType;
            }
            return true;
        }
        /// <summary>
        /// Starts point input. It applies any pre-picked entity, resets the edit flags, and then
        /// either places a base point from the tracker connection (basePointFlag false) or restarts
        /// point picking without one. It expects OnInitialize to have built selectPoint, panel and
        /// the other panels.
        /// </summary>
        public override void OnStart()
        {
            if (ValleLia.Application.get_Debug("ラバー色表示")) {
                this.RubberColorInRubberEntities = true;
            }

            //先行入力スポイト
            if (IsSpuitingEntity(this.spuitEntity)) {
                SpuitedEntityToPanel(this.spuitEntity, false);
                this.noChangeSubset = editSubset;//最初にトラッカーで レイヤ・サブセットは表示されるが入力するには別途「更新」指示が必要。
            }

            // "T" is the default when no value is stored; OnEnd writes the value back under the
            // same key.
            this.ioverticalRouteShapeType = ValleLia.Application.Parameters.GetString("CmdPanel.Facility.PipingCreate.VerticalRouteShapeType", "T");
            this.onInitializeFlag = false;
            this.onStartFlag = true;

            // The edit flags start cleared, except editSubset, which takes noChangeSubset as set
            // in OnInitialize or by the pre-pick above.
            editLayerFlag = false;
            editPurposeFlag = false;
            editSubset = noChangeSubset;
            editSingleDouble = false;
            editFlangType = false;
            editDisplayLevel = false;
            editSlope = false;
            editHeight = false; //編集しようとすると、チラチラ表示がおかしくなる。
            editSize = false;

            this.SelectItem = selectPoint;

            this.strReviseMode = "";

            this.noEntityData = false;
            // basePointFlag is false only after a tracker start, so this branch builds the route
            // start from the stored connection.
            if (!this.basePointFlag) {
                //ラジオボタンの「今配置した配管を使用」
                editLayerFlag = this.trackerPurposeFlag;
                // baseVector is cleared for SetEntityData, with noEntityData true around the call.
                // SetBasePoint then uses the original vector from args[8] unless IsNear holds for
                // it, in which case it uses whatever SetEntityData left in baseVector.
                Point tempVector = this.baseVector;
                this.baseVector = Point.Empty;
                this.noEntityData = true;
                SetEntityData(ref basePoint, ref baseVector, connectID, connectNo, trackerViewport, basePointNormal);
                this.noEntityData = false;

                this.basePointFlag = true;
                if (updnPanel != null)
                    updnPanel.EnabledFlatButton(true);
                if (!tempVector.IsNear())
                    SetBasePoint(basePoint, tempVector);
                else
                    SetBasePoint(basePoint, baseVector);
                SetUseSaddle(connectID);
                SetDefaultCanvasMode(connectID, connectNo);
            }
            else {
                // With no connection, the flat button stays disabled until a base point exists,
                // and point picking starts over.
                this.basePointFlag = false;
                if (updnPanel != null)
                    updnPanel.EnabledFlatButton(false);

                this.heightCoercionUpdateFlag = false;
                this.selectPoint.SetBasePoint();
            }

            // The rubber item is added only in Add mode, the only mode that creates it.
            if (this.addMode) {
                this.AddRubberItem(this.rubberItem);
            }
            bool res;
            // When the measure panel's selected volume matches the current size, a flag is set:
            // flow volume compares Size1 for pipe, and air volume compares Size1, or Size1 and
            // Size2 when both are filled, for duct.
            if (this.materialMode == 0 && this.IsShowSelectedHvacMeasurePanelForFlowMeasure && !string.IsNullOrEmpty(this.panel.Size1Text)) {
                if (this.HvacMeasurePanel.IsSameSelectedFlowVolumeSize(StringConvert.ToDouble(this.panel.Size1Text)))
                    this.isSetFlowVolume = true;
            } else if (this.materialMode == 1 && this.IsShowSelectedHvacMeasurePanelForDuctulator) {
                if (!string.IsNullOrEmpty(this.panel.Size1Text) && !string.IsNullOrEmpty(this.panel.Size2Text))
                    res = this.HvacMeasurePanel.IsSameSelectedAirVolumeSize(StringConvert.ToDouble(this.panel.Size1Text), StringConvert.ToDouble(this.panel.Size2Text));
                else
                    res = this.HvacMeasurePanel.IsSameSelectedAirVolumeSize(StringConvert.ToDouble(this.panel.Size1Text));
                if (res)
                    this.isSetAirVolume = true;
            }
            this.SetOperationMessage(0);
            this.onStartFlag = false;
        }
        /// <summary>
        /// Ends the command: cancels pending entity updates, recalculates lifting height for pipe
        /// or static pressure for duct (other modes do neither), clears point selection and saves
        /// the vertical route shape type.
        /// </summary>
        public override void OnEnd()
        {
            this.CancelUpdateEntities();
            this.selectPoint.SelectByEnter = false;
            switch (this.materialMode)
            {
                case 0:
                    this.Calc_UpdateLiftingHeight();
                    break;
                case 1:
                    this.Calc_UpdateStaticPressure();
                    break;
            }
            this.selectPoint.Clear();

            if (ValleLia.Application.get_Debug("PipingCreateNodes")) {
                ClearDummySelectEntity();
            }

            // Same key that OnStart reads, so the next run starts with this shape type.
            string keyPath = "CmdPanel.Facility.PipingCreate.VerticalRouteShapeType";
            ValleLia.Application.Parameters.set_String(keyPath, ioverticalRouteShapeType);
        }
    }
}
