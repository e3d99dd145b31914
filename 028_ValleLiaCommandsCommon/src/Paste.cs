/*
 * Implements the paste command, which places copied entities into the drawing. They come from the
 * clipboard or, in the LoadToLibrary mode, from a library file. As the pointer moves, OnMovePoint,
 * PanelChanged and the context controls call DoPaste to rebuild a preview at the last accepted
 * point. The preview is either a rubber cube for the copied outside box, or temporary entities
 * created from copyData, moved onto basePoint, rotated by planeMatrix and lifted by the height
 * panel. A pick runs the same path in OnSelectChangedPoint, then may swap the part, join the
 * entities into existing route containers and draw connecting routes, and finally flushes the
 * result. copyData, basePoint, planeMatrix, tempItemBak, createdEntities and connectIDs are shared
 * between these calls, and pending updates are cancelled before each rebuild.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Cube = ValleLia.Primitives.Cube;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;
using ZoneCategory = ValleLia.Drawing.ZoneCategory;
using EntityCategoryType = ValleLia.Tools.EntityInfo.CategoryTypes;
using PartsConnectPanel = ValleLia.Commands.Parts.PartsConnectPanel;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Interactive paste command: a preview follows the pointer and a pick commits it, with
    /// optional joining into facility routes.
    /// </summary>
    public class Paste : CommandCommon
    {
        /// <summary>
        /// Pick state of the command: selectPoint[0] is the committed point, and its ToolTipText,
        /// CursorName and SelectByEnter are written during previews.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Entities created by the latest DoPaste. It is cleared before every rebuild and after a
        /// commit, so it only ever holds one preview's worth of entities.
        /// </summary>
        private DbEntities createdEntities;
        /// <summary>
        /// Rubber group that holds rubberCube. It is made visible only by the outside-box branch of
        /// DoPaste and hidden at the start of each rebuild.
        /// </summary>
        private RubberOfPrimitive rubberOutSideItem;
        private Cube rubberCube;
        /// <summary>
        /// When this box is not empty, DoPaste draws only the transformed box and creates no
        /// entities. OnSelectChangedPoint zeroes its size so a pick always creates real entities,
        /// then restores it from copyData.OutsideBox.
        /// </summary>
        private Box outsideBox;
        private CopyData copyData;
        /// <summary>
        /// Temporary folders filled while loading copy data; OnEnd deletes both when set.
        /// </summary>
        private string pdfTemporaryFolder;
        private string imageTemporaryFolder;
        /// <summary>
        /// Index, in copyData.Entities enumeration order, of the entity that supplies basePoint. A
        /// negative value means copyData.BasePoint is used instead.
        /// </summary>
        private int basePointIndex;
        /// <summary>
        /// Selects how the base entity gives its point: -1 uses its mark or parts-cell point, 0 or
        /// more picks that connect-end chained item counting from zero.
        /// </summary>
        private int chainedItemIndex;
        /// <summary>
        /// The point of the copied data that is placed on the picked point; every translation below
        /// is the picked point minus this value.
        /// </summary>
        private Point mbasePoint;
        /// <summary>
        /// Copy of the last pointer point accepted by OnMovePoint. PanelChanged, the context
        /// controls and OnSpuitedLine replay the preview from it.
        /// </summary>
        private SelectedPoint tempItemBak;
        private string filename;
        private bool loadToLibrary;
        private bool createLibraryBitmap;
        private PastePanel panel;
        private PasteHeightPanel heightPanel;
        private PasteLayerPanel layerPanel;
        private PartsConnectPanel connectPanel;
        private SpotPartsCreatePanel spotPartsCreatePanel;
        private PasteScalePanel scalePanel;
        /// <summary>
        /// Maps an edge key "&lt;routeID&gt;_P" or "&lt;routeID&gt;_B" to the main route it was
        /// last connected to. Consecutive previews therefore keep connecting to the same route; the
        /// map is cleared after each pick.
        /// </summary>
        private Dictionary<string, uint> connectIDs;
        private SpotPartsCreateDialog dialog;

        /// <summary>
        /// New ID, inside createdEntities, of the pasted machine in library mode; 0 when no machine
        /// was found. ChangeParts and the parts dialog act on it.
        /// </summary>
        private uint spotPartsEditID;
        private double startAngle;
        private Matrix baseMatrix;
        private double baseScale;
        /// <summary>
        /// Rotation control shown in the context form. It holds the user rotation that
        /// ContextControlClick copies into planeMatrix.
        /// </summary>
        private SpotPartsRotateControl contextControl;
        /// <summary>
        /// When true, GetRotateMatrix asks for texts to keep their paper direction while the rest
        /// of the paste is rotated.
        /// </summary>
        private bool textLock;
        /// <summary>
        /// Orientation of the pop-in entity before any rotation, taken from its normal and vector
        /// in PopIn.
        /// </summary>
        private Matrix defaultMatrix;
        /// <summary>
        /// Orientation the pop-in part ended with after it was joined to a route; used with
        /// defaultMatrix to seed planeMatrix.
        /// </summary>
        private Matrix popInMatrix;
        /// <summary>
        /// User rotation applied about the picked point; OnInitialize starts it at identity.
        /// </summary>
        private Matrix planeMatrix;
        /// <summary>
        /// Room zones found by the last FindRooms call with a viewport; reused when a later call
        /// has none.
        /// </summary>
        private ZoneCategory roomZones;
        /// <summary>
        /// Old-to-new ID mapping from the last entity creation in DoPaste. OnSpuitedLine uses it to
        /// find the new copy of a copied entity.
        /// </summary>
        private ReplacedInformation replacedInfo;
        public Paste()
        {
            // These flags ask the base command to refresh automatic envelopes and wiring hidden
            // lines for what it creates, and to skip its layer check.
            EnabledUpdateAutoEnvelope = true;
            EnabledUpdateAutoWiringHiddenLine = true;
            EnabledUpdateAutoWiringHiddenLineInCreate = true;
            DisabledCheckLayer = true;
        }
        public Point basePoint { get => mbasePoint; set => mbasePoint = value; }
        /// <summary>
        /// Ribbon status: in library mode (cmd[3] is "LoadToLibrary") the command is always
        /// enabled; otherwise it depends on whether the clipboard holds pasteable data.
        /// </summary>
        public static void OnCommandStatus(string[] cmd, CommandStatus status)
        {
            status.Enabled = false;
            if (cmd.Length > 3 && cmd[3] == "LoadToLibrary")
            {
                status.Enabled = true;
            }
            else
            {
                status.Enabled = Application.Clipboard.IsEnablePasteCommand();
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Resets selection and per-run state. Mode and options come from cmd and args; for
            // example args {x, "a.lib", "CreateTempBitmap", "RoomData…"} sets filename to "a.lib",
            // turns on bitmap creation and keeps the room parameter for the height panel.
            selectEntity.Clear();
            roomZones = null;
            loadToLibrary = cmd.Length > 3 && cmd[3] == "LoadToLibrary";
            createLibraryBitmap = false;
            var roomparameter = "";
            if (loadToLibrary && args != null && 1 < args.Length)
            {
                filename = args[1];

                for (var i = 2; i < args.Length; i++)
                {
                    if (args[i] == "CreateTempBitmap")
                    {
                        createLibraryBitmap = true;
                    }
                    else if (args[i].StartsWith("RoomData"))
                    {
                        roomparameter = args[i];
                    }
                }
            }
            var Parameterkeyword = loadToLibrary ? "ペースト" : "ライブラリ";

            copyData = null;
            dialog = null;

            // Bitmap creation for a library item runs without user interaction. Panels are created
            // but only the layer panel is added, no events are hooked, the rubber gets no cube,
            // and ManualChecked is forced off so entities keep their own layers.
            if (createLibraryBitmap && loadToLibrary)
            {
                if (args.Length < 2) return false;

                AddLayerPanel(LayerPanelValueType.None, Parameterkeyword, "", 7, 1, 1, true);
                if (base.LayerPanel != null)
                {
                    base.LayerPanel.ManualChecked = false;
                }
                panel = new PastePanel();

                heightPanel = new PasteHeightPanel(FloorHeightSetting, "Library", "");

                connectPanel = null;
                spotPartsCreatePanel = null;
                selectPoint = new SelectPoint();
                createdEntities = new DbEntities();
                tempItemBak = null;
                textLock = false;
                planeMatrix = Matrix.Identity;

                rubberOutSideItem = new RubberOfPrimitive();
                rubberCube = new Cube();
                connectIDs = new Dictionary<string, uint>();
            }
            else
            {
                // Interactive branch. The manual-layer check is restored per mode from the
                // parameters that OnEnd saved, so paste and library load each remember their own
                // setting.
                AddLayerPanel(LayerPanelValueType.None, Parameterkeyword, "", 7, 1, 1, true);
                if (base.LayerPanel != null)
                {
                    if (loadToLibrary)
                    {
                        base.LayerPanel.SetHelpIconPageName("LayerPanel.LoadToLibrary");
                        base.LayerPanel.ManualChecked = ValleLia.Application.Parameters.GetBoolean("Cmd.Common.Paste.ManualChecked.LoadToLibrary", false);
                    }
                    else
                    {
                        base.LayerPanel.SetHelpIconPageName("LayerPanel.Paste");
                        base.LayerPanel.ManualChecked = ValleLia.Application.Parameters.GetBoolean("Cmd.Common.Paste.ManualChecked", false);
                    }
                }

                if (loadToLibrary)
                {
                    panel = new PastePanel();
                    panel.PanelChanged += PanelChanged;
                    base.AddPanel(panel, 20);
                }


                // The keep-layer-filename option exists only for clipboard paste. It is usable
                // only while manual layer selection is off, and ManualCheckClick keeps that link
                // current.
                if (!loadToLibrary)
                {
                    layerPanel = new PasteLayerPanel();
                    base.AddPanel(layerPanel, 20);
                    layerPanel.KeepLayerFilenameEnabled = base.LayerPanel.ManualChecked == false;
                }

                // Only library loads pass the room parameter from args to the height panel;
                // clipboard paste always starts without one.
                if (loadToLibrary)
                {
                    heightPanel = new PasteHeightPanel(FloorHeightSetting, "Library", roomparameter);
                }
                else
                {
                    heightPanel = new PasteHeightPanel(FloorHeightSetting, "Paste", "");
                }
                AddPanel(heightPanel, 20);
                heightPanel.PanelChanged += PanelChanged;
                connectPanel = null;
                spotPartsCreatePanel = null;
                selectPoint = new SelectPoint();
                createdEntities = new DbEntities();
                tempItemBak = null;
                textLock = false;
                planeMatrix = Matrix.Identity;

                rubberOutSideItem = new RubberOfPrimitive();
                // Rubber drawn in the system rubber color; the cube inside it is resized by
                // DoPaste for each outside-box preview.
                System.Drawing.Color color = ValleLia.Application.SystemColors.Rubber;
                rubberOutSideItem.SetFixColor(color);
                rubberCube = new Cube
                {
                    PenColor = 7,
                    PenWidth = 1,
                    PenPattern = 1
                };
                rubberOutSideItem.Add(rubberCube);
                AddRubberItem(rubberOutSideItem);

                // Toggling manual layer choice rebuilds the preview through ManualCheckClick.
                base.LayerPanel.ManualCheckClick += ManualCheckClick;
                connectIDs = new Dictionary<string, uint>();


            }

            return true;
        }

        public override void OnEnd()
        {
            // Pending preview entities are dropped first so nothing uncommitted remains when the
            // command ends.
            CancelUpdateEntities();
            rubberOutSideItem.Clear();
            if (copyData != null)
            {
                if (copyData.PDFDocuments != null)
                {
                    // Embedded PDF documents loaded with the copy data are closed before their
                    // temporary folder is deleted below.
                    copyData.PDFDocuments.AllClose();
                }
            }
            if (!string.IsNullOrEmpty(pdfTemporaryFolder))
            {
                ValleLia.Application.Temporary.DeleteFolder(pdfTemporaryFolder);
            }
            if (!string.IsNullOrEmpty(imageTemporaryFolder))
            {
                ValleLia.Application.Temporary.DeleteFolder(imageTemporaryFolder);
            }
            // The manual-layer check is saved for the next run, except in bitmap mode, where
            // OnInitialize forced it off and never restored it.
            if (base.LayerPanel != null && createLibraryBitmap == false)
            {
                if (loadToLibrary)
                {
                    ValleLia.Application.Parameters.set_Boolean("Cmd.Common.Paste.ManualChecked.LoadToLibrary", base.LayerPanel.ManualChecked);
                }
                else
                {
                    ValleLia.Application.Parameters.set_Boolean("Cmd.Common.Paste.ManualChecked", base.LayerPanel.ManualChecked);
                }
            }
            if (base.MarkerPanel != null)
            {
                base.MarkerPanel.UpdateEntityFixColor();
            }
            // GC.KeepAlive keeps this command object reachable up to this call; the same call
            // closes many methods below.
            GC.KeepAlive(this);
        }


        public override void OnChangeFlag()
        {
            if (connectPanel != null)
            {
                // The flag key toggles joining into routes, and does nothing unless a connect
                // panel exists.
                connectPanel.IsConnect = connectPanel.IsConnect == false;
            }
            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // Back undoes the last committed paste while any exists; with nothing flushed it ends
            // the command.
            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // A debug switch turns the rubber preview off entirely.
            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("ラバーOFF"))
            {
                GC.KeepAlive(this);
                return;
            }
            // Every move discards the previous preview, hides the box rubber and empties
            // createdEntities before building a new one.
            CancelUpdateEntities();
            selectPoint.SelectByEnter = false;
            rubberOutSideItem.Visible = false;
            createdEntities.Clear();
            if (tempItem != null)
            {
                // With room-height placement on and no room under the pointer, the point is
                // rejected and the old preview stays cleared.
                if (false == IsSelectingPoint(tempItem))
                {
                    return;
                }
                var temp = new SelectedPoint();
                tempItemBak = temp;
                // A copy is stored, not the pointer object itself, so later replays use a stable
                // point.
                temp.Copy(tempItem);
            }
            else
            {
                tempItemBak = null;
            }
            var success = true;

            // flexible is true when the connect panel exists and does not ask for matching sizes;
            // DoPaste receives it as its sizeFix argument.
            var flexible = connectPanel is var _0 && _0 != null && !connectPanel.IsMatchSize;
            var connect = connectPanel is var _1 && _1 != null && connectPanel.IsConnect;
            // DoPaste returns true only when the part was joined into a route container, which
            // ends the work. Otherwise entities (or the box) were created; then the part swap
            // runs, and route joining runs only when no box preview is active.
            if (!DoPaste(tempItem, ref success, connect, flexible))
            {
                if (success)
                {
                    success = ChangeParts();
                    if (success && outsideBox.IsEmpty())
                    {
                        success = PopInContainerAndTrimConnectRoute(createdEntities, tempItem);
                    }
                }
            }
            SetRedrawRubber();
        }
        public override void OnLeavePoint()
        {
            selectPoint.CursorName = "";
        }
        public override void OnSelectChangedPoint()
        {
            // Commits the paste at selectPoint[0]; nothing happens until a point is picked.
            if (selectPoint.Count <= 0) return;
            CancelUpdateEntities();
            selectPoint.SelectByEnter = false;
            rubberOutSideItem.Visible = false;
            // Zeroing the outside box forces DoPaste to create real entities even when moves only
            // showed the box.
            outsideBox.Width = 0;
            outsideBox.Height = 0;
            outsideBox.Depth = 0;
            createdEntities.Clear();
            var success = true;

            var flexible = connectPanel is var _0 && _0 != null && !connectPanel.IsMatchSize;
            var connect = connectPanel is var _1 && _1 != null && connectPanel.IsConnect;
            // popIn is true when the part was joined to a route in PopIn. The ref overload below
            // can also set it when trimmed connection routes were created.
            var popIn = DoPaste(selectPoint[0], ref success, connect, flexible, true);
            if (!popIn)
            {
                if (success)
                {
                    success = ChangeParts();
                    if (success)
                    {
                        success = PopInContainerAndTrimConnectRoute(createdEntities, selectPoint[0], ref popIn);
                    }
                }
            }
            // Remembered main routes only guide previews between picks, so they are forgotten once
            // a paste is committed.
            connectIDs.Clear();
            if (!success)
            {
                // The message asks the user to choose a layer on which facility elements can be
                // placed; everything prepared for this pick is dropped.
                Application.Message.Error("設備要素が配置できるレイヤーを選んでください。");
                CancelUpdateEntities();
                selectPoint.Clear();
                createdEntities.Clear();
            }
            else
            {
                if (copyData.ZoneSetting != null)
                {
                    Paste_ZoneSetting(copyData.ZoneSetting);
                }
                // With automatic hidden lines off, pasted wires lose the automatic and symbol
                // hidden lines they carried.
                if (Database.WiringHiddenLineSetting.AutoHiddenLine == false)
                {
                    foreach (var item in createdEntities.Values)
                    {
                        if (item is ElectricWire w)
                        {
                            w.ClearAutoWiringHiddenLine();
                            w.ClearSymbolHiddenLine();
                        }
                    }
                }

                Calc_UpdateVolumeData(2, createdEntities);
                FlushUpdateEntities();
                selectPoint.SelectByEnter = false;
                // Lifting height and static pressure are recalculated only when the paste was
                // joined into routes.
                if (popIn)
                {
                    Calc_UpdateLiftingHeight();
                    Calc_UpdateStaticPressure();
                }
                var layerHidden = ContainsHiddenEntityByLayer(selectPoint[0], createdEntities);
                var floorHidden = ContainsHiddenEntityByFloor(selectPoint[0], createdEntities);
                // Warns when pasted elements landed on a hidden layer, a hidden floor, or both,
                // and explains how to make them visible.
                if (layerHidden && floorHidden)
                {
                    Application.MessageBox.ShowWarning("非表示のレイヤー・フロアに要素が配置されました。\n" +
                                                       "表示するには、レイヤーは[表示]-[レイヤー一覧]で、フロアはレイアウトを右クリックし[フロアの表示/非表示]で表示状態にしてください。",
                                                       Name);
                }
                else if (layerHidden)
                {
                    Application.MessageBox.ShowWarning("非表示のレイヤーに要素が配置されました。\n" +
                                                       "表示するには、[表示]-[レイヤー一覧]で、レイヤーを表示状態にしてください。",
                                                       Name);
                }
                else if (floorHidden)
                {
                    Application.MessageBox.ShowWarning("非表示のフロアに要素が配置されました。\n" +
                                                       "表示するには、レイアウトを右クリックし[フロアの表示/非表示]で、フロアを表示状態にしてください。",
                                                       Name);
                }
                SetRedrawRubber();
                selectPoint.Clear();
                // The outside box is restored so that the following moves show the box preview
                // again.
                outsideBox = copyData.OutsideBox;
                createdEntities.Clear();
            }
            GC.KeepAlive(this);
        }
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            return IsSelectingPoint(tempItem);
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            // Replays the preview at the last point, then builds the context panel: height,
            // rotation, base-point switch, connect and scale controls.
            var temp = tempItemBak;
            if (temp != null)
            {
                OnMovePoint(temp);
                var contextPanel = new ContextPanel();
                // The context copy of the height panel is linked to the ribbon panel, so both show
                // the same settings.
                var heightContext = new PasteHeightPanel(FloorHeightSetting, heightPanel.CommandKey, "");

                heightContext.SetRibbonPanel(heightPanel);
                contextPanel.AddControl(heightContext);

                contextControl = new SpotPartsRotateControlAxis(false, true, IsContextAxis());
                // In billboard mode the control works in a fixed frame (X as vector, Z as normal),
                // because the billboard turn already follows the view.
                if (loadToLibrary && panel != null && panel.Billboard)
                {
                    var line = Point.ZVector;
                    contextControl.SetMatrix(Point.XVector, line, planeMatrix);
                }
                else
                {
                    // SelectByEnter is set when PopIn joined the part. The product of popInMatrix
                    // and the inverse of defaultMatrix is the turn from the unrotated part to its
                    // joined orientation, so the control starts from where the join placed it.
                    if (selectPoint.SelectByEnter)
                    {
                        var inverseMatrix = defaultMatrix.Inverse();
                        var m = popInMatrix * inverseMatrix;
                        planeMatrix = m;
                    }
                    contextControl.SetMatrix(tempItemBak.Vector, tempItemBak.Normal, planeMatrix);
                }
                contextControl.ButtonClickEvent += ContextControlClick;
                contextControl.textLockCheckedChangedEvent += ContextCheckBoxChecked;
                contextControl.ButtonRotateByLineClickEvent += ContextRotateByLineClick;
                contextPanel.AddControl(contextControl);
                // The base-point button is offered only in clipboard paste. With more than one
                // copied entity it uses the plain overload; otherwise it uses the overload whose
                // two flags are false.
                if (!loadToLibrary)
                {
                    if (copyData != null && copyData.Entities.Count > 1)
                    {
                        contextPanel.AddButton("基準点の変更", ClickContextMenuItem);
                    }
                    else
                    {
                        contextPanel.AddButton("基準点の変更", "", "", false, false, ClickContextMenuItem);
                    }
                }
                if (connectPanel != null)
                {
                    var connectContext = new PartsConnectPanel(PartsConnectPanel.KindCommand.Paste);

                    connectContext.SetRibbonPanel(connectPanel);
                    contextPanel.AddControl(connectContext);
                }

                if (scalePanel != null)
                {
                    var scaleContext = new PasteScalePanel();
                    scaleContext.SetRibbonPanel(scalePanel);
                    contextPanel.AddControl(scaleContext);
                }

                contextForm.Panel = contextPanel;
            }
            GC.KeepAlive(this);
        }
        public override void OnLayerChanged()
        {
            // A layer change rebuilds the preview like any panel change.
            PanelChanged(null, null);
        }

        public override void OnSpuitedLine(string key, SelectedLine item)
        {
            // With a negative basePointIndex, GetResetBasePointEntity finds nothing and the
            // nearest-entity path below runs. In library mode that path always runs.
            DbEntity target = null;
            if (!loadToLibrary)
            {
                target = GetResetBasePointEntity(false);
            }
            double angle;
            if (target != null)
            {
                // The copied base entity is mapped through replacedInfo to its new copy in the
                // current preview, and that copy is measured against the picked line.
                angle = GetRotateAngleWithEntityToLine(createdEntities[replacedInfo.GetNewID(target.ID)], item.Line, item.Viewport);
            }
            else
            {
                var entities = new List<Entity>();
                foreach (var v in createdEntities)
                {
                    if (!(v is Entity entity))
                    {
                        continue;
                    }
                    entities.Add(entity);
                }
                if (entities.Count == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }
                var firstEntity = entities[0];
                // Picks the created entity whose base point is nearest the pointer, measured in
                // the plane of the picked view. For example, with distances 5 and 2 the second
                // entity wins.
                Point point = tempItemBak.Point;
                Matrix matrix = new Matrix();
                // When the view's base plane is horizontal on paper, the view transform gives the
                // plane; otherwise a plane is built from the base plane normal and vector.
                if (item.Viewport.BasePlaneNormalOnPaper.IsNearXY())
                {
                    matrix = item.Viewport.TransformMatrix;
                }
                else
                {
                    var v = item.Viewport.BasePlaneVector;
                    matrix = Matrix.ToPlane(item.Viewport.BasePlaneNormal, v);
                }
                Point havePoint = firstEntity.BasePoint;
                double havedistance = point.DistanceXY(havePoint, matrix);
                if (entities.Count > 1)
                {
                    for (var i = 1; i < entities.Count; i++)
                    {
                        Point targetPoint = entities[i].GetBasePoint();
                        var targetdistance = point.DistanceXY(targetPoint, matrix);
                        if (targetdistance < havedistance)
                        {
                            firstEntity = entities[i];
                            havedistance = targetdistance;
                        }
                    }
                }

                var targetLine = item.Line;
                angle = GetRotateAngleWithEntityToLine(firstEntity, targetLine, item.Viewport);
            }
            // A zero angle means the entity already lines up with the line, so there is nothing to
            // rotate.
            if (angle == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The turn about Z is folded into the context control's matrix and then applied
            // through the normal context-click path, which also re-previews.
            var rotateMatrix = Matrix.RotationZ(angle);
            contextControl.MultipleMatrix(rotateMatrix);
            ContextControlClick(this, null);
        }
        public override void OnCancelSpuitLine(string key)
        {
        }
        /// <summary>
        /// Cycles the base point. First it tries the next connect end of the current entity; when
        /// that fails, it steps basePointIndex down and wraps around.
        /// </summary>
        private void ClickContextMenuItem(object sender, EventArgs e)
        {
            // モードを変更した後に、基準点が変更できない場合は、次の候補に変更する。
            chainedItemIndex = chainedItemIndex + 1;
            // For example, with three entities, EnabledBasePoint true and basePointIndex 0, the
            // loop first tries -1 (copyData.BasePoint). If that fails it tries 2, then 1, and
            // stops on returning to 0.
            if (!ResetBasePoint())
            {
                var oldIndex = basePointIndex;
                for (basePointIndex = basePointIndex - 1; basePointIndex != oldIndex; basePointIndex--)
                {
                    chainedItemIndex = -1;
                    // When copyData has its own base point, -1 is a valid candidate, so wrapping
                    // happens only below -1; otherwise the wrap happens below 0.
                    if (copyData.EnabledBasePoint)
                    {
                        if (basePointIndex < -1)
                        {
                            basePointIndex = copyData.Entities.Count - 1;
                        }
                    }
                    else
                    {
                        if (basePointIndex < 0)
                        {
                            basePointIndex = copyData.Entities.Count - 1;
                        }
                    }
                    // The loop condition is tested before wrapping, so the index that wrapped back
                    // to the start is caught here.
                    if (basePointIndex == oldIndex)
                    {
                        break;
                    }
                    if (ResetBasePoint())
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one preview or a committed paste at point. It returns true only when PopIn joined
        /// the part into a route. success becomes false when room lookup or entity creation fails.
        /// A null point does nothing and counts as success.
        /// </summary>
        private bool DoPaste(SelectedPoint point, ref bool success, bool isConnect, bool sizeFix, bool isOnSelected = false)
        {
            success = true;
            if (point == null)
            {
                return false;
            }

            // Outside-box preview: a copy of the box is transformed in the same order as the
            // entities. Billboard turn first, then user rotation, translation and scale, each
            // rotation or scale done about its base point by moving there, transforming and moving
            // back.
            if (outsideBox.IsEmpty() == false)
            {
                var ob = outsideBox;
                if (loadToLibrary && panel != null)
                {
                    if (panel.Billboard)
                    {
                        var rotateArg = GetRotate(point);
                        var m = Matrix.Identity;
                        // Rotations are skipped when the matrix prints the same as identity.
                        if (rotateArg.RotateMatrix.ToString() != m.ToString())
                        {
                            var moveV = -rotateArg.BasePoint;
                            ob.Move(moveV);
                            ob.Rotate(rotateArg.RotateMatrix);
                            ob.Move(rotateArg.BasePoint);
                        }
                    }
                }
                var rotateArg2 = GetRotateMatrix(point);
                var m2 = Matrix.Identity;
                if (rotateArg2.RotateMatrix.ToString() != m2.ToString())
                {
                    var moveV = -rotateArg2.BasePoint;
                    ob.Move(moveV);
                    ob.Rotate(rotateArg2.RotateMatrix);
                    ob.Move(rotateArg2.BasePoint);
                }
                var tempBase = point.Point;
                if (point.Viewport != null)
                {
                    Point z = Point.ZVector;
                    if (point.Viewport.Normal.IsParallel(z))
                    {
                        // In a plan view with a height set, the copy's base point is put at the
                        // panel height. For example, basePoint.Z 300 and height 2500 give a Z
                        // offset of 2200.
                        if (heightPanel.IsHeightEnable())
                        {
                            tempBase.Z = 0;
                            tempBase -= basePoint;
                            var moveHeight = tempBase.Z;
                            tempBase.Z = heightPanel.GetHeight() + moveHeight;
                        }
                        else
                        {
                            // In a plan view without a height, the Z offset is 0, so the copied
                            // heights are kept.
                            tempBase -= basePoint;
                            tempBase.Z = 0;
                        }
                    }
                    else
                    {
                        tempBase -= basePoint;
                    }
                }
                else
                {
                    tempBase -= basePoint;
                }
                ob.Move(tempBase);
                // Library loads scale by the library panel's multiplier; clipboard pastes scale by
                // the scale panel when it is on. Both scale about the moved base location.
                if (loadToLibrary && panel != null)
                {
                    var location = copyData.BasePoint + tempBase;
                    var tempScaleArg = GetScaleArg(location, panel.Multiply);
                    if (tempScaleArg != null)
                    {
                        var moveV = -tempScaleArg.BasePoint;
                        ob.Move(moveV);
                        ob.Scale(tempScaleArg.Scale);
                        ob.Move(tempScaleArg.BasePoint);
                    }
                }
                else if (loadToLibrary == false && scalePanel != null && scalePanel.IsScale)
                {
                    var location = basePoint + tempBase;
                    var tempScaleArg = GetScaleArg(location, scalePanel.Scale);
                    if (scalePanel != null && tempScaleArg != null)
                    {
                        var moveV = -tempScaleArg.BasePoint;
                        ob.Move(moveV);
                        ob.Scale(tempScaleArg.Scale);
                        ob.Move(tempScaleArg.BasePoint);
                    }
                }
                rubberCube.ShapeOfLower.Normal = ob.Normal;
                rubberCube.ShapeOfLower.Vector = ob.Vector;
                rubberCube.ShapeOfLower.Center = ob.Center;
                rubberCube.ShapeOfLower.Width = ob.Width;
                rubberCube.ShapeOfLower.Height = ob.Height;
                rubberCube.Depth = ob.Depth;
                // For copies made on a layout, the rubber is tied to the picked layout.
                if (copyData.Mode == CopyData.ModeFlags.OnLayout)
                {
                    rubberOutSideItem.LayoutID = point.Layout.ID;
                }
                rubberOutSideItem.Visible = true;
                return false;
            }

            // By default entities go to the facility folder. Only when the keep-layer-filename
            // option is enabled and checked do they keep their layer file names.
            var toFacilityFolder = true;
            if (layerPanel != null && layerPanel.KeepLayerFilenameEnabled)
            {
                toFacilityFolder = (layerPanel.KeepLayerFilename == false);
            }

            var unknown = false;
            replacedInfo = null;
            Int16Dictionary int16Dictionary = null;
            UInt32Dictionary uInt32Dictionary = null;

            UInt32Dictionary uInt32Dictionary2 = null;

            UInt32Dictionary uInt32Dictionary3 = null;
            // Prepares the ID maps and replacement information for creating copies. The fourth
            // argument is true only when a layer panel exists and manual layer choice is off.
            GetCreateEntityReplacedDatas(copyData, isOnSelected, point,
                                 LayerPanel != null && LayerPanel.ManualChecked == false, toFacilityFolder,
                                 ref replacedInfo, ref int16Dictionary, ref uInt32Dictionary, ref uInt32Dictionary2,
                                 ref uInt32Dictionary3, ref unknown);
            // Shows an error that wiring count-symbol materials from older registered data could
            // not be pasted; the paste continues.
            if (unknown)
            {
                Application.Message.Error("Rebro2015で登録した配線要素に設定されている条数記号の材料が貼り付けできませんでした。Rebro2016以降で登録しなおしてください。");
            }
            string floorName = "";
            Point zero = new Point();
            // The translation zero and the tooltip are worked out in three cases: a plan view with
            // room height, a plan view without it, and any other view.
            if (point.Viewport != null && point.Viewport.Normal.IsParallel(Point.ZVector))
            {
                if (heightPanel.IsRoomHeight)
                {
                    Point searchPoint = point.Point;
                    string toolTipRoomName = "";
                    // FindRooms moves searchPoint to the room's floor or ceiling, plus the offset,
                    // and returns the floor name. With no room found, the paste fails.
                    FindRooms(point.Viewport, heightPanel.IsCeiling, heightPanel.OffsetHeight, ref floorName,
                              ref toolTipRoomName, ref searchPoint);
                    if (string.IsNullOrEmpty(floorName))
                    {
                        success = false;
                        GC.KeepAlive(this);
                        return false;
                    }
                    double height = searchPoint.Z;
                    double reviceheight = FloorHeightSetting.GetReviceHeightFromFloor(height, floorName);
                    string heightText;
                    // The tooltip reads floor name plus offset from that floor, for example
                    // "1F+2500". Negative offsets get no "+" since the number carries its own
                    // minus, for example "B1-300"; a room name, when found, goes on a second line.
                    if (reviceheight >= 0)
                    {
                        heightText = floorName + "+";
                    }
                    else
                    {
                        heightText = floorName + "";

                    }
                    heightText = heightText + reviceheight;
                    if (!string.IsNullOrEmpty(toolTipRoomName))
                    {
                        heightText = heightText + "\n";
                        heightText = heightText + toolTipRoomName;
                    }
                    selectPoint.ToolTipText = heightText;
                    // Room placement uses a full 3D offset, so the copy's base point lands exactly
                    // on the room point.
                    zero = searchPoint - basePoint;
                }
                else
                {
                    zero = point.Point;
                    if (heightPanel.IsHeightEnable())
                    {
                        // Same height rule as the box preview: the base point ends at the panel
                        // height, and the other entities keep their Z distance from it.
                        zero.Z = 0;
                        zero -= basePoint;
                        double height = zero.Z;
                        zero.Z = heightPanel.GetHeight() + height;
                        floorName = heightPanel.FloorName;
                        var reviceheight = FloorHeightSetting.GetReviceHeightFromFloor(heightPanel.GetHeight(), floorName);

                        string heightText;
                        if (reviceheight >= 0)
                        {
                            heightText = floorName + "+";
                        }
                        else
                        {
                            heightText = floorName + "";

                        }
                        heightText = heightText + reviceheight;
                        selectPoint.ToolTipText = heightText;
                    }
                    else
                    {
                        // Without a height the Z offset is 0. The tooltip shows the floor-relative
                        // height of the base point, rounded to one decimal.
                        zero -= basePoint;
                        zero.Z = 0;
                        string heightText = "";
                        FloorHeightSetting.GetReviceHeight(Calc.Round(basePoint.Z, 1), ref heightText);
                        selectPoint.ToolTipText = heightText;
                    }
                }

            }
            else
            {
                // Outside plan views the picked point is a full 3D target. The tooltip, when a
                // height is set, shows the point's height relative to the panel's floor.
                zero = point.Point - basePoint;
                if (heightPanel.IsHeightEnable())
                {
                    string heightText;
                    var height = FloorHeightSetting.GetReviceHeightFromFloor(point.Point.Z, heightPanel.FloorName);
                    height = Calc.Round(height, 1);
                    if (height >= 0)
                    {
                        heightText = heightPanel.FloorName + "+";
                    }
                    else
                    {
                        heightText = heightPanel.FloorName + "";

                    }
                    heightText = heightText + height;
                    selectPoint.ToolTipText = heightText;
                }
                else
                {
                    selectPoint.ToolTipText = "";
                }
            }
            ValleLia.Drawing.Layer toLayer = null;
            int panelViewMode = 2;
            double scalePanelScale = 0;
            RotateArg billboardRotateArg = null;
            GetPanel(point, ref toLayer, ref panelViewMode, ref scalePanelScale, ref billboardRotateArg);
            // PopIn returns 1 when the part was joined, which ends the paste here. On a pick, 3
            // reports that parts or a material subset are missing. 0 and 2 fall through to an
            // ordinary paste.
            if (isConnect)
            {
                var i = PopIn(copyData.Entities, point, replacedInfo, toLayer, sizeFix);
                if (i == 1)
                {
                    selectPoint.SelectByEnter = true;
                    return true;
                }
                else if (isOnSelected && i == 3)
                {
                    Application.Message.Error("部材または材料サブセットがないため、接続できません");
                }
            }
            // New copies with replaced IDs; in library mode the new ID of the pasted machine is
            // kept for the parts dialog and ChangeParts.
            var createEntities = CreateEntities(copyData.Entities, replacedInfo);
            if (loadToLibrary)
            {
                spotPartsEditID = replacedInfo.GetNewID(GetMachineID());
            }
            var scaleArg = GetScaleArg(basePoint, scalePanelScale);
            // Copies are created as joined to routes only on a real pick with connecting on.
            var joinType = isOnSelected && isConnect;
            success = CreateEntity(copyData, createEntities, replacedInfo, int16Dictionary, uInt32Dictionary,
                                   uInt32Dictionary2, uInt32Dictionary3, zero, GetRotateMatrix(point),
                                   point, floorName, toLayer, true, panelViewMode, billboardRotateArg,
                                   scaleArg, loadToLibrary, joinType);

            // Created entities are recorded so the part swap, route joining and the next rebuild's
            // cleanup can find them.
            createdEntities.Add(createEntities);
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Collects panel values for entity creation: the target layer when manual choice is on,
        /// the view mode (default 2), the scale multiplier (0 when none) and the billboard turn.
        /// </summary>
        private void GetPanel(SelectedPoint point, ref ValleLia.Drawing.Layer toLayer, ref int panelViewMode, ref double panelMultiply, ref RotateArg billboardRotateArg)
        {
            toLayer = null;
            if (LayerPanel != null)
            {
                if (LayerPanel.ManualChecked)
                {
                    toLayer = Layers.FindLayer(GetLayerID());
                }
            }
            panelViewMode = 2;
            panelMultiply = 0;
            billboardRotateArg = null;
            if (loadToLibrary)
            {
                if (panel != null)
                {
                    panelViewMode = panel.ViewMode;
                    panelMultiply = panel.Multiply;
                    if (panel.Billboard)
                    {
                        billboardRotateArg = GetRotate(point);
                    }
                }
            }
            else
            {
                if (scalePanel != null && scalePanel.IsScale == true)
                {
                    panelMultiply = scalePanel.Scale;
                }
            }
            GC.KeepAlive(this);
        }
        private CopyData LoadCopyData()
        {
            CopyData data;
            if (loadToLibrary)
            {
                var libraryFilename = "";
                data = base.LoadCopyData(PasteSourceType.Library, filename, ref pdfTemporaryFolder, ref imageTemporaryFolder, ref baseMatrix, ref baseScale, ref libraryFilename);
                if (data == null)
                {
                    Application.Message.Error("ライブラリからの読み込みに失敗しました。(" + libraryFilename + ")");
                    GC.KeepAlive(this);
                    return null;
                }
            }
            else
            {
                var pasteFilename = "";
                data = base.LoadCopyData(PasteSourceType.Clipboard, null, ref pdfTemporaryFolder, ref imageTemporaryFolder, ref baseMatrix, ref baseScale, ref pasteFilename);
                if (data == null)
                {
                    if (!string.IsNullOrEmpty(pasteFilename))
                    {
                        Application.Message.Error("貼り付けるデータを読み込むことができませんでした。" + "(" + pasteFilename + ")");
                    }
                    GC.KeepAlive(this);
                    return null;
                }
            }
            // Data below this version threshold gets its outside box reset to zero size at the
            // origin, with X as vector and Z as normal.
            if (data.Version < 0x1070100)
            {
                var center = Point.Empty;
                data.OutsideBox.Center = center;

                var vector = Point.XVector;
                data.OutsideBox.Vector = vector;

                var normal = Point.ZVector;
                data.OutsideBox.Normal = normal;

                data.OutsideBox.Width = 0;
                data.OutsideBox.Height = 0;
                data.OutsideBox.Depth = 0;
            }

            GC.KeepAlive(this);
            return data;
        }
        /// <summary>
        /// Moves basePoint to the point selected by basePointIndex and chainedItemIndex, returning
        /// false when that combination gives no point. It then keeps the height panel in step.
        /// </summary>
        private bool ResetBasePoint(bool firstTime)
        {
            var oldBasePointZ = basePoint.Z;
            var success = true;
            if (basePointIndex < 0)
            {
                // A chained index cannot apply to copyData's own base point, so it fails and the
                // caller moves on.
                if (chainedItemIndex < 0)
                {
                    basePoint = copyData.BasePoint;
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                var target = GetResetBasePointEntity(firstTime);
                if (target != null)
                {
                    var found = false;
                    var entity = target as FacilityEntity;
                    if (entity != null)
                    {
                        if (chainedItemIndex < 0)
                        {
                            // With chainedItemIndex -1, a parts cell uses its cell base point for
                            // the current view; other entities drawn as single marks use the mark
                            // point.
                            if (entity.IsPipe_PartsCell())
                            {
                                var cell = entity as Cell;
                                if (cell != null)
                                {
                                    var point = cell.GetPartsCellBasePoint(CurrentViewport);
                                    basePoint = point;
                                    found = true;
                                }
                            }
                            else if ((CurrentViewport != null) &&
                                     entity.canSingleDepiction(CurrentViewport) &&
                                     entity.CanSingleChainedItemPoint() == false &&
                                     entity.IsShowSingleMark())
                            {
                                var markPoint = entity.GetMarkPoint(CurrentViewport);
                                basePoint = markPoint;
                                found = true;
                            }
                        }
                        else
                        {
                            // Counts only connect-end items, in dictionary order. For example,
                            // chainedItemIndex 1 with items [end, not end, end] selects the third
                            // item.
                            if ((entity.ChainedItems != null) && (entity.ChainedItems.Count > 0))
                            {
                                var i = 0;
                                foreach (var chainedItem in entity.ChainedItems.Dictionary.Values)
                                {
                                    if (chainedItem.ConnectEnd)
                                    {
                                        if (i == chainedItemIndex)
                                        {
                                            basePoint = chainedItem.Point;
                                            found = true;
                                            break;
                                        }
                                        i++;
                                    }
                                }
                            }
                            if (!found)
                            {
                                success = false;
                            }
                        }
                    }
                    else if (chainedItemIndex >= 0)
                    {
                        success = false;
                    }
                    if (!found)
                    {
                        // Fallback: a "BasePoint" parameter, except on SingleLine, is parsed into
                        // basePoint. It still moves basePoint even when success was already set
                        // false above.
                        string description = null;
                        if (target.GetType() != typeof(SingleLine) && target.GetParameter("BasePoint", ref description))
                        {
                            Point parsedPoint = Point.Parse(description);
                            basePoint = parsedPoint;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                }
                else
                {
                    success = false;
                }
            }

            // The panel height follows the new base Z when no height is set, when the height is
            // off, or when it still equals the old base Z. For example, old Z 300, panel 300 and
            // new Z 500 give 500, while a panel at 2500 stays.
            if (heightPanel != null)
            {
                if (heightPanel.IsNoHeightSet())
                {
                    heightPanel.SetHeight(basePoint.Z);
                }
                if (heightPanel.IsHeightEnable() == false)
                {
                    heightPanel.SetHeight(basePoint.Z);
                }
                else if (heightPanel.GetHeight() == oldBasePointZ)
                {
                    heightPanel.SetHeight(basePoint.Z);
                }
            }
            GC.KeepAlive(this);
            return success;
        }
        private bool ResetBasePoint()
        {
            return ResetBasePoint(false);
        }
        /// <summary>
        /// Returns the entity at basePointIndex in enumeration order, or null when the index is
        /// outside the list. Negative indexes always give null.
        /// </summary>
        private DbEntity GetResetBasePointEntity(bool firstTime)
        {
            int i = 0;
            foreach (var value in copyData.Entities.Values)
            {
                if (i == basePointIndex)
                {
                    // On the first call, a single line attached to two entities is replaced by the
                    // attached route, the first one found.
                    if (firstTime)
                    {
                        FacilityEntity route;
                        if ((value is SingleLine line) && (line.OnLineIDs.Count == 2))
                        {
                            route = (copyData.Entities[line.OnLineIDs[0]] as FacilityEntity);
                            if ((route == null) || !route.IsRoute())
                            {
                                route = (copyData.Entities[line.OnLineIDs[1]] as FacilityEntity);
                            }
                        }
                        else
                        {
                            route = (value as FacilityEntity);
                        }
                        if ((route != null) && route.IsRoute() && (route.get_ChainedItem(1) != null) && (route.get_ChainedItem(2) != null))
                        {
                            var start = route.get_ChainedItem(1);
                            var end = route.get_ChainedItem(2);
                            // A route whose two ends differ in ConnectEnd is refused as base when
                            // its ends coincide or it runs inverted.
                            if (start.ConnectEnd != end.ConnectEnd)
                            {
                                if (Calc.IsNearZero(start.Point.Distance(end.Point)))
                                {
                                    GC.KeepAlive(this);
                                    return null;
                                }
                                if (start.IsInversionRoute(end))
                                {
                                    GC.KeepAlive(this);
                                    return null;
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                    return value;
                }
                i++;
            }
            return null;
        }
        /// <summary>
        /// Tries to join the copied pop-in part into an existing route container. It returns 0 when
        /// nothing could be tried, 1 when joined, 2 when refused after trying (pending updates
        /// cancelled) and 3 when adding the route connection failed with a message.
        /// </summary>
        private int PopIn(DbEntities entities, SelectedPoint item, ReplacedInformation info, ValleLia.Drawing.Layer toLayer, bool sizeFix)
        {
            uint id = 0;
            if (entities == null)
            {
                return 0;
            }
            var popInEntity = GetPopInFacilityEntity(entities);
            if ((popInEntity == null) || (item == null))
            {
                return 0;
            }
            var point = item.Point;
            var searchEntity = item.SearchEntity;
            var propertyName = item.SearchPropertyName;
            var type = item.SearchPointType;
            // When the pointer is not on a facility entity, one is searched for. A route is
            // approached at its first line end "OnLine[0]", anything else at its "BasePoint".
            if (!(item.Entity is FacilityEntity))
            {
                searchEntity = null;
                var result = FindFacilityEntity(item);
                if (result != null)
                {
                    searchEntity = result;
                    if (result.IsRoute())
                    {
                        type = SearchPointType.Route1;
                        propertyName = "OnLine[0]";
                    }
                    else
                    {
                        type = SearchPointType.Base;
                        propertyName = "BasePoint";
                    }
                }
            }
            if (CurrentViewport != null)
            {
                // The target point is shifted so that the part's cell or mark point, not its
                // BasePoint, lands on the pointer. For example, BasePoint at 0, mark at 100 and
                // pointer at 1000 give 900.
                if (popInEntity.IsPipe_PartsCell())
                {
                    var cell = popInEntity as Cell;
                    if (cell != null)
                    {
                        var cellBasePoint = cell.GetPartsCellBasePoint(CurrentViewport);
                        point += popInEntity.BasePoint - cellBasePoint;
                    }
                }
                else if (popInEntity.canSingleDepiction(CurrentViewport) &&
                         (popInEntity.CanSingleChainedItemPoint() == false) &&
                         popInEntity.IsShowSingleMark())
                {
                    var markPoint = popInEntity.GetMarkPoint(CurrentViewport);
                    point += popInEntity.BasePoint - markPoint;
                }
            }
            var head = GetConnectContainer(item.Viewport, searchEntity, type, propertyName, item.SearchPoint, point, item.Moved, popInEntity, ref id);
            if (head == null)
            {
                return 0;
            }
            // The part joined is a fresh copy with replaced IDs, moved to the manual layer when
            // one is chosen.
            FacilityEntity entity = CreateEntity(popInEntity) as FacilityEntity;
            if (entity == null)
            {
                return 0;
            }
            entity.ReplacedEntityID(info);
            if (toLayer != null)
            {
                SetLayer(entity, toLayer.ID, toLayer.Name);
            }
            var normal = entity.Normal;
            var vector = entity.Vector;
            // Orientation is recorded before rotation so OnShownContextForm can later derive the
            // user rotation from the joined result.
            var matrix = Matrix.FromPlane(normal, vector);
            defaultMatrix = matrix;

            DbEntities tempEntities = new DbEntities();
            tempEntities.Add(entity);
            RotateMatrixEntities(tempEntities, item);
            var addPartsCategory = entity.GetPropertyValue("形状タイプ");
            var addActionType = entity.GetPropertyValue("動作タイプ");
            // Junction-type parts, apart from chambers, cells and poly headers, are added as spot
            // junctions. Success records their orientation; failure refuses.
            if ((addPartsCategory == "J" || addActionType == "Junction")
                && typeof(Chamber) != entity.GetType()
                && typeof(Cell) != entity.GetType()
                && !entity.IsPolyHeader())
            {
                var junctionOffset = Point.Empty;
                if (head.AddSpotJunction(id, entity, item.Viewport, point, junctionOffset))
                {
                    var junctionVector = entity.Vector;
                    var junctionMatrix = Matrix.FromPlane(entity.Normal, junctionVector);
                    popInMatrix = junctionMatrix;
                    GC.KeepAlive(this);
                    return 1;
                }
                CancelUpdateEntities();
                return 2;
            }
            var basePoint = point;
            var onPlan = item.Viewport != null && item.Viewport.Normal.IsParallel(Point.ZVector);
            // In plan views, and for pipe cells outside plan mode, the part's Z comes from the
            // height panel, or else the command base point's Z. The local basePoint hides the
            // field here.
            if (onPlan || (ValleLia.Application.PlanMode == false && entity.IsPipe_Cell()))
            {
                if (heightPanel.IsHeightEnable())
                {
                    basePoint.Z = 0;
                    var height = basePoint.Z;
                    basePoint.Z = heightPanel.GetHeight() + height;
                }
                else
                {
                    basePoint.Z = 0;
                    basePoint.Z = this.basePoint.Z + basePoint.Z;
                }
            }
            // In plan mode, a design symbol on a route snaps to a type C node (its origin) when
            // one exists. Otherwise it snaps to a vertical route node; for shape type "S" on an
            // unresolved vertical route, it goes to the line's middle.
            if (ValleLia.Application.PlanMode && entity.IsDesignSymbol() && item.Viewport != null && item.Viewport.Normal.IsParallel(Point.ZVector))
            {
                var routeEntity = searchEntity as FacilityEntity;
                if ((routeEntity != null) && routeEntity.IsRoute())
                {
                    var typeCNode = head.GetDesignSymbolTypeCNode(routeEntity, entity, basePoint);
                    if (typeCNode != null)
                    {
                        uint key = routeEntity.ID;
                        if (typeCNode.ID != 0)
                        {
                            key = typeCNode.ID;
                        }
                        var nodeEntity = FindEntity(key) as FacilityEntity;
                        if (nodeEntity != null)
                        {
                            searchEntity = nodeEntity;
                            id = nodeEntity.ID;
                            basePoint = typeCNode.Movement.OrignPoint;
                        }
                    }
                    else
                    {
                        var routeID = searchEntity.ID;
                        ContainerNode verticalNode = null;
                        if (head.Nodes != null && head.GetVerticalRouteNode(ref routeID, basePoint, true, ref verticalNode))
                        {
                            var cylinderBumpHopperCategory = entity.get_PartsSystemData("形状タイプ");
                            if (verticalNode != null && verticalNode.Movement.IsRoute() && routeID == 0 && cylinderBumpHopperCategory == "S")
                            {
                                routeID = verticalNode.ID;
                                var line = verticalNode.Movement.GetLine();
                                basePoint = line.Middle;
                            }
                            if (routeID != 0)
                            {
                                searchEntity = FindEntity(routeID);
                                id = searchEntity.ID;
                            }
                        }
                    }
                }
            }
            else if (!entity.IsDesignSymbol() && item.Viewport != null && item.Viewport.Normal.IsParallel(Point.ZVector))
            {
                var shapeCategory = entity.get_PartsSystemData("形状タイプ");
                // For shape types "C" and "S" on vertical routes: a "C" part with no route found
                // trims the container and fails when still none. Otherwise the route moves to the
                // parent side on the lower point or the branch side on the upper point; upper wins
                // if both hold.
                if (shapeCategory == "C" || shapeCategory == "S")
                {
                    var routeID = searchEntity.ID;
                    ContainerNode verticalNode = null;
                    if (head.Nodes != null && head.GetVerticalRouteNode(ref routeID, basePoint, true, ref verticalNode))
                    {
                        if (shapeCategory == "C" && verticalNode != null && verticalNode.Movement.IsRoute())
                        {
                            if (routeID == 0)
                            {
                                head.VerticalRouteTrimContainer(verticalNode, basePoint, ref routeID);
                                if (routeID == 0)
                                {
                                    CancelUpdateEntities();
                                    return 2;
                                }
                            }
                            else
                            {
                                var lower = verticalNode.Movement.GetLowerVectorLine();
                                var onLinePoint = lower.Project(basePoint);
                                if (verticalNode.Movement.IsOnLowerPoint(onLinePoint) && verticalNode.GetMainNodeOfParentSide().ID != 0)
                                {
                                    routeID = verticalNode.GetMainNodeOfParentSide().ID;
                                }
                                if (verticalNode.Movement.IsOnUpperPoint(onLinePoint) && verticalNode.GetMainNodeOfBranchSide().ID != 0)
                                {
                                    routeID = verticalNode.GetMainNodeOfBranchSide().ID;
                                }
                            }
                        }
                        if (routeID != 0)
                        {
                            searchEntity = FindEntity(routeID);
                            id = routeID;
                        }
                    }
                }
            }
            var connectEntity = searchEntity as FacilityEntity;
            var pasteOverLap = false;
            sizeFix = head.EntityToAddSpotSizeFix(entity, sizeFix);
            if (connectEntity != null)
            {
                // A connect number of 0 from the property means the nearest connect-end chained
                // item of a non-route target is used instead.
                var cNo = connectEntity.GetConnectPointNo(propertyName);
                if (cNo == 0)
                {
                    ChainedItem nearItem = null;
                    if ((connectEntity.IsRoute() == false) && (connectEntity.ChainedItems != null))
                    {
                        nearItem = connectEntity.ChainedItems.GetNearPointChainedItem(item.Point);
                    }
                    if ((nearItem != null) && nearItem.ConnectEnd)
                    {
                        cNo = nearItem.No;
                    }
                }
                // Refuses sizes that cannot connect, and sprinkler-to-sprinkler joins.
                if (Container.IsConnectSizeType(connectEntity, cNo, entity) == false || (connectEntity.IsPipe_Sprinkler() && entity.IsPipe_Sprinkler()))
                {
                    CancelUpdateEntities();
                    return 2;
                }
                string message = null;
                // AddRouteContainer can move basePoint and returns the route used. A stand-alone
                // container or a zero route refuses, with code 3 when a message came back.
                var routeID = head.AddRouteContainer(connectEntity, cNo, entity, sizeFix, true, item.Viewport, ref basePoint, ref message);
                if ((head.Nodes == null) || head.Nodes.IsStandAlone() || (routeID == 0))
                {
                    CancelUpdateEntities();
                    if (!string.IsNullOrEmpty(message))
                    {
                        GC.KeepAlive(this);
                        return 3;
                    }
                    return 2;
                }
                id = routeID;
                // Joining onto another route than the target, or onto a non-route, counts as an
                // overlap paste, which later always allows connecting.
                if ((routeID != connectEntity.ID) || !connectEntity.IsRoute())
                {
                    pasteOverLap = true;
                }
            }
            bool notch = false;
            // A notch part whose end item 2 sits on the command base point is treated as a notch
            // placement; alignment offsets are then zero or taken from end 2.
            if (entity.IsEqualsPartsData("動作タイプ", "Notch") && (entity.get_ChainedItem(2) != null))
            {
                var basepoint = this.basePoint;
                var endPoint = entity.get_ChainedItem(2).Point;
                if (basepoint.IsNear(endPoint))
                {
                    notch = true;
                }
            }
            entity.BasePoint = basePoint;

            ContainerNode spotNode = null;
            var zeroConnect = false;
            var spotEntity = head.AddSpot(id, entity, item.Viewport, sizeFix, ref spotNode, ref zeroConnect);
            // No new spot entity means the part merged into a node. That node's first neighbour
            // must be a non-route entity with an ID, or the join is refused.
            if (spotEntity == null)
            {
                if (spotNode == null || spotNode.get_Node(0) == null || spotNode.get_Node(0).Movement.IsRoute() || spotNode.get_Node(0).ID == 0)
                {
                    CancelUpdateEntities();
                    return 2;
                }
                var nodeEntity = FindEntity(spotNode.get_Node(0).ID) as FacilityEntity;
                if ((nodeEntity != null) && (nodeEntity.get_ChainedItem(1) != null) && (nodeEntity.get_ChainedItem(2) != null))
                {
                    var moveVector = new Point();
                    if (notch)
                    {
                        moveVector = Point.Empty;
                    }
                    else
                    {
                        // The alignment shift runs from the neighbour's start point to the node
                        // origin, and is reversed when the part faces another way than the
                        // neighbour.
                        moveVector = spotNode.Movement.OrignPoint - nodeEntity.get_ChainedItem(1).Point;
                        var nodeVector = nodeEntity.Vector;
                        var entityVector = entity.Vector;
                        if (entityVector.IsNear(nodeVector) == false)
                        {
                            moveVector = -moveVector;
                        }
                    }
                    // Connecting follows the drawing setting (default true). An overlap paste
                    // forces it on; a zero-length connection forces it off. The same rule recurs
                    // below.
                    var key = "StaticSettings.Facility.NgOverLap";
                    var connectable = base.DrawingSettings.GetBoolean(key, true);
                    if (pasteOverLap)
                    {
                        connectable = true;
                    }
                    if (zeroConnect)
                    {
                        connectable = false;
                    }
                    head.MoveSpotPartsAlignment(spotEntity, spotNode, moveVector, connectable, item.Viewport);
                    // With matching sizes required, a merge that changed the part is refused after
                    // alignment.
                    if (sizeFix && !popInEntity.PartsID.IsEqual(nodeEntity.PartsID))
                    {
                        CancelUpdateEntities();
                        return 2;
                    }
                    var alignVector = nodeEntity.Vector;
                    var alignMatrix = Matrix.FromPlane(nodeEntity.Normal, alignVector);
                    popInMatrix = alignMatrix;
                }
                // The temporary copy is deleted; the container's entities take its place.
                entity.Delete();
                GC.KeepAlive(this);
                return 1;
            }
            if (item.Viewport != null && spotEntity.IsDesignSymbol())
            {
                // A design symbol must still face the view after the join. The view normal is
                // carried from the copy's plane to the spot entity's plane and compared with
                // tolerance 15.
                var viewNormal = item.Viewport.Normal;
                var entityVector = entity.Vector;
                var toPlaneMatrix = Matrix.ToPlane(entity.Normal, entityVector);
                viewNormal *= toPlaneMatrix;
                var spotVector = spotEntity.Vector;
                var fromPlaneMatrix = Matrix.FromPlane(spotEntity.Normal, spotVector);
                viewNormal *= fromPlaneMatrix;

                if (Point.IsParallel(viewNormal, item.Viewport.Normal, 15) == false)
                {
                    CancelUpdateEntities();
                    return 2;
                }
            }
            if (spotEntity.IsQuestionParts())
            {
                CancelUpdateEntities();
                return 2;
            }
            // With matching sizes required, a changeable, non-proxy, non-chip node that ended with
            // a different part is refused.
            if ((sizeFix && spotEntity.PartsID != null) && (!spotEntity.PartsID.IsEqual(popInEntity.PartsID) && spotNode.Movement.CanChangeParts()) && (!spotNode.Movement.IsProxy() && !spotNode.Movement.IsChip()))
            {
                CancelUpdateEntities();
                return 2;
            }
            // A part from another folder, other than rack-joint equivalents, is refused on
            // ordinary nodes; proxy nodes are handled next.
            if (((spotEntity.PartsFolderFullID != popInEntity.PartsFolderFullID) &&
                 (spotEntity.PartsID != null)) &&
                ((!spotEntity.PartsID.IsEqualFolderElRackJoint(popInEntity.PartsID) &&
                  (spotNode != null)) && (!spotNode.Movement.IsProxy() && !spotNode.Movement.IsChip())))
            {
                CancelUpdateEntities();
                return 2;
            }
            if ((((spotEntity.PartsFolderFullID != popInEntity.PartsFolderFullID) &&
                  (spotEntity.PartsID != null)) &&
                 ((!spotEntity.PartsID.IsEqualFolderElRackJoint(popInEntity.PartsID) &&
                   (spotNode != null)) && (spotNode.Movement.IsProxy() && (spotNode.get_Node(0) != null)))))
            {
                var nodeEntity = FindEntity(spotNode.get_Node(0).ID) as FacilityEntity;
                if ((nodeEntity != null) && (nodeEntity.get_ChainedItem(1) != null) && (nodeEntity.get_ChainedItem(2) != null))
                {
                    var moveVector = new Point();
                    if (notch)
                    {
                        moveVector = Point.Empty;
                        var packingKey = "PackingBaseCenter";
                        // For a notch on a proxy node, alignment stays at zero unless the
                        // "PackingBaseCenter" setting is off. Then it aligns the neighbour's end
                        // 2.
                        if (ValleLia.Application.Settings.GetBoolean(packingKey, true) == false)
                        {
                            moveVector = spotNode.Movement.OrignPoint - nodeEntity.get_ChainedItem(2).Point;
                            var nodeVector = nodeEntity.Vector;
                            var entityVector = entity.Vector;
                            if (entityVector.IsNear(nodeVector) == false)
                            {
                                moveVector = -moveVector;
                            }
                        }
                    }
                    else
                    {
                        moveVector = spotNode.Movement.OrignPoint - nodeEntity.get_ChainedItem(1).Point;
                        var nodeVector = nodeEntity.Vector;
                        var entityVector = entity.Vector;
                        if (entityVector.IsNear(nodeVector) == false)
                        {
                            moveVector = -moveVector;
                        }
                    }
                    var key = "StaticSettings.Facility.NgOverLap";
                    var connectable = base.DrawingSettings.GetBoolean(key, true);
                    if (pasteOverLap)
                    {
                        connectable = true;
                    }
                    if (zeroConnect)
                    {
                        connectable = false;
                    }
                    head.MoveSpotPartsAlignment(spotEntity, spotNode, moveVector, connectable, item.Viewport);
                    var alignVector = nodeEntity.Vector;
                    var alignMatrix = Matrix.FromPlane(nodeEntity.Normal, alignVector);
                    popInMatrix = alignMatrix;
                }
                entity.Delete();
                GC.KeepAlive(this);
                return 1;
            }
            var plusVector = Point.Empty;
            // Final alignment shift: a notch moves by node origin minus its end 2. A chamber on
            // one route moves by the route's start-to-end vector, dropped when it matches the
            // route direction and reversed on port 2.
            if (notch)
            {
                if (spotEntity.get_ChainedItem(2) != null)
                {
                    plusVector = spotNode.Movement.OrignPoint - spotEntity.get_ChainedItem(2).Point;
                }
            }
            else if ((typeof(Chamber) == spotEntity.GetType()) && ((spotNode.NodeCount == 1) && (spotNode.GetRouteNode(0) != null)))
            {
                var routeEntity = FindEntity(spotNode.GetRouteNode(0).ID) as FacilityEntity;
                if ((routeEntity != null) && routeEntity.IsRoute())
                {
                    plusVector = routeEntity.get_ChainedItem(2).Point - routeEntity.get_ChainedItem(1).Point;
                    var routeVector = routeEntity.Vector;
                    if (routeVector.IsSameDirection(plusVector))
                    {
                        plusVector = Point.Empty;
                    }
                    else if (spotNode.GetRouteNode(0).GetPortNo(spotNode) == 2)
                    {
                        plusVector = -plusVector;
                    }
                }
            }
            var overLapKey = "StaticSettings.Facility.NgOverLap";
            var canConnect = base.DrawingSettings.GetBoolean(overLapKey, true);
            if (pasteOverLap)
            {
                canConnect = true;
            }
            if (zeroConnect)
            {
                canConnect = false;
            }
            head.MoveSpotPartsAlignment(spotEntity, spotNode, plusVector, canConnect, item.Viewport);
            if (!spotEntity.IsQuestionParts())
            {
                var spotNormal = spotEntity.Normal;
                // For bump hoppers, the normal is flipped when the start item's Y vector points
                // against the part's, so popInMatrix shows the real facing.
                if (entity.IsBumpHopper() || entity.IsCubeCylinderBumpHopper())
                {
                    if (entity.get_ChainedItem(1) != null)
                    {
                        var entityYVector = entity.YVector;
                        var startYVector = entity.get_ChainedItem(1).YVector;
                        var component = startYVector.ComponentsOfVector(entityYVector);
                        if (component < 0)
                        {
                            spotNormal = -spotNormal;
                        }
                    }
                }
                var spotVector = spotEntity.Vector;
                var spotMatrix = Matrix.FromPlane(spotNormal, spotVector);
                popInMatrix = spotMatrix;
                entity.Delete();
                GC.KeepAlive(this);
                return 1;
            }
            CancelUpdateEntities();
            return 2;
        }
        /// <summary>
        /// Finds the container to join into, and its node ID through outID. If the searched entity
        /// has none yet, a new container is created with layer, purpose and parts subset taken from
        /// the connect point or the machine.
        /// </summary>
        private Container GetConnectContainer(Viewport viewport, DbEntity searchEntity, SearchPointType searchPointType, string searchPropertyName, Point searchPoint, Point point, bool moved, FacilityEntity facilityEntity, ref uint outID)
        {
            outID = 0;
            if (searchEntity == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(searchPropertyName))
            {
                GC.KeepAlive(this);
                return null;
            }
            var searchFacility = searchEntity as FacilityEntity;
            if (searchFacility == null)
            {
                return null;
            }
            var container = FindEntity(searchFacility.ContainerID) as Container;
            string value = null;
            if (searchFacility.GetParameter(searchPropertyName, ref value) == false)
            {
                GC.KeepAlive(this);
                return null;
            }
            if (string.IsNullOrEmpty(value))
            {
                GC.KeepAlive(this);
                return null;
            }
            var id = searchFacility.ID;
            var connectPointNo = searchFacility.GetConnectPointNo(searchPropertyName);
            // Machines can only be joined at a numbered connect point.
            if (searchFacility.IsMachine() && (connectPointNo <= 0))
            {
                GC.KeepAlive(this);
                return null;
            }
            if (point.IsNear(searchPoint) == false)
            {
                // A route end dragged off its line on paper returns the container with outID 0, so
                // the part is not joined to a route node.
                if ((searchPointType == SearchPointType.Route1) && searchPropertyName.Contains("["))
                {
                    var key = searchPropertyName.Substring(0, searchPropertyName.IndexOf("["));
                    if (searchFacility.GetParameter(key + "[0]", ref value))
                    {
                        var startPoint = Point.Parse(value);
                        if (searchFacility.GetParameter(key + "[1]", ref value))
                        {
                            var endPoint = Point.Parse(value);
                            startPoint *= viewport.ToPaperMatrix;
                            endPoint *= viewport.ToPaperMatrix;
                            if ((startPoint.IsNearXY(endPoint) == false) && moved && (Line.IsOnLineXY(startPoint, endPoint, point) == false))
                            {
                                GC.KeepAlive(this);
                                return container;
                            }
                        }
                    }
                }
                else if (point.IsNearXY(searchPoint))
                {
                    // On a vertical route seen from above, the node ID is replaced and the connect
                    // number cleared. After a drag, the nearest route node is searched instead.
                    if ((container != null) && container.GetVerticalRouteNode(ref id, point))
                    {
                        connectPointNo = 0;
                    }
                }
                else if (moved && (container != null))
                {
                    container.GetRouteNode(ref id, point, false);
                }
            }
            if (id != 0)
            {
                if (container == null)
                {
                    ValleLia.Entities.Drawing.Layer toLayer = null;
                    Purpose purpose = null;
                    PartsSubSet partsSubSet = null;
                    if (searchFacility.IsMachine())
                    {
                        if (GetLayerPurposeSubset(facilityEntity, 0, ref toLayer, ref purpose, ref partsSubSet) == false)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        if (GetLayerPurposeSubset(searchFacility, connectPointNo, ref toLayer, ref purpose, ref partsSubSet) == false)
                        {
                            return null;
                        }
                        // When the connect point has no purpose set, the machine's purpose and
                        // layer are used if they have one; the subset stays the connect point's.
                        if (purpose.IsNoSetting())
                        {
                            ValleLia.Entities.Drawing.Layer machineLayer = null;
                            Purpose machinePurpose = null;
                            PartsSubSet machinePartsSubSet = null;
                            if (GetLayerPurposeSubset(facilityEntity, 0, ref machineLayer, ref machinePurpose, ref machinePartsSubSet) && (machinePurpose.IsNoSetting() == false))
                            {
                                toLayer = machineLayer;
                                purpose = machinePurpose;
                            }
                        }
                    }
                    container = (Container)CreateEntity(typeof(Container));
                    if (container.CommonAttribute == null)
                    {
                        container.CommonAttribute = new FacilityCommonAttribute();
                    }
                    container.CommonAttribute.LayerID = toLayer.ID;
                    container.CommonAttribute.PurposeID = purpose.ID;
                    container.CommonAttribute.PartsSubSetID = partsSubSet.ID;
                }
                outID = id;
            }
            GC.KeepAlive(this);
            return container;
        }
        /// <summary>
        /// After a paste with connecting on, joins each created container's open edges to nearby
        /// main routes with new connecting routes. It returns false only when a needed container or
        /// minimum-length route could not be made.
        /// </summary>
        private bool PopInContainerAndTrimConnectRoute(DbEntities entities, SelectedPoint item, ref bool popIn)
        {
            var popInForInsideEgde = false;

            var addEntity = new DbEntities();
            addEntity.Add(entities);
            popIn = false;
            if (connectPanel != null && connectPanel.IsConnect && item != null)
            {
                var viewport = item.Viewport;
                if (viewport == null)
                {
                    viewport = CurrentViewport;
                    if (viewport == null)
                    {
                        return true;
                    }
                }

                List<PastePopInRouteInfo> pastePopInRouteInfos = new List<PastePopInRouteInfo>();
                var containerList = Container.GetContainerEntities(addEntity);
                foreach (var containerID in containerList.Keys)
                {
                    List<ContainerNode> popInContainerEdgeNodes = null;

                    if (FindEntity(containerID) is Container container)
                    {
                        // Temporary reverse duct route entities are added for the edge search and
                        // removed before leaving each container.
                        var reverseEntity = container.AddRouteEntityByDuctReverseRouteEntity(containerList[containerID]);
                        addEntity.Add(reverseEntity);
                        containerList[containerID].Add(reverseEntity);
                        popInContainerEdgeNodes = container.GetPopInContainerEgdeNodes(containerList[containerID], 1);

                        if (popInContainerEdgeNodes != null && popInContainerEdgeNodes.Count > 0)
                        {
                            var p = item.Point;
                            // Edges stay at their own height when a height or room height is set.
                            // Otherwise, in plan views they are put at the base point's Z; other
                            // views never use this rule.
                            var onLine = heightPanel.IsHeightEnable();
                            if (heightPanel.IsRoomHeight)
                            {
                                onLine = true;
                            }
                            var normal = Point.ZVector;
                            if (viewport.Normal.IsParallel(normal))
                            {
                                if (onLine == false)
                                {
                                    p.Z = basePoint.Z;
                                }
                            }
                            else
                            {
                                onLine = false;
                            }

                            PopInContainer(addEntity, containerList[containerID], ref container, ref popInContainerEdgeNodes,
                                viewport, item, p, onLine, connectPanel.IsMatchSize, ref popIn);

                            // Without trim connect, the container is only joined, and edge state
                            // is finished in mode 2.
                            if (!connectPanel.IsTrimConnect)
                            {
                                container.GetPopInContainerEgdeNodes(containerList[containerID], 2);
                                container.DeleteDuctReverseRouteEntity(reverseEntity);
                                continue;
                            }

                            while (popInContainerEdgeNodes != null && popInContainerEdgeNodes.Count > 0)
                            {
                                var edgeNode = popInContainerEdgeNodes[0];
                                popInContainerEdgeNodes.RemoveAt(0);
                                ContainerNode popInRouteNode = null;
                                FacilityEntity popInRouteEntity = null;
                                string popInRoutePropertyType = null;
                                PartsSubSet popInRoutePartsSubSet = null;
                                if (GetEdgeRouteAttribute(edgeNode, ref popInRouteNode, ref popInRouteEntity, ref popInRoutePropertyType, ref popInRoutePartsSubSet) == false) continue;
                                if (popInRouteEntity.IsModule) continue;

                                // The key tells the parent-side edge of a route from its
                                // branch-side edge, so both ends can remember separate main
                                // routes.
                                var popInKey = "";
                                if (popInRouteNode.IsParentSide(edgeNode))
                                {
                                    popInKey = popInRouteEntity.ID + "_P";
                                }
                                else
                                {
                                    popInKey = popInRouteEntity.ID + "_B";
                                }

                                var sopetLength = Container.GetAddLengthbySoptAndNotch(edgeNode, popInRouteEntity, viewport);
                                Point popInRouteYVector = -edgeNode.GetVectorOfNodeSide(edgeNode.get_Node(0));

                                var edgeXVector = Point.XVector;
                                if (popInRouteEntity.IsRectDuct())
                                {
                                    edgeXVector = popInRouteNode.Movement.Normal;
                                }
                                var onLinePoint = edgeNode.Movement.OrignPoint;
                                // connectL is the panel's horizontal length times 1000 and
                                // connectH its vertical length times 2000. For example, HLength
                                // 1.5 gives a box 1500 deep and 3000 wide.
                                var connectL = connectPanel.HLength * 1000;
                                var connectH = connectPanel.VLength * 2000;

                                Box searchAreaBox = GetSearchAreaBox(onLinePoint, popInRouteYVector, edgeXVector, connectL, connectH, viewport);
                                var mainRouteEntityId = 0u;
                                if (connectIDs.ContainsKey(popInKey))
                                {
                                    mainRouteEntityId = connectIDs[popInKey];
                                    connectIDs.Remove(popInKey);
                                }

                                var mainRouteEntity = FindEntity(mainRouteEntityId) as FacilityEntity;

                                var minOnLinePoint = new Point();
                                var minOnLineVector = new Point();
                                var minSubPoint = new Point();
                                PartsSubSet minPartsSubSet = null;

                                var routeContainer = GetPopInContainerNearRouteEntity(ref mainRouteEntity, addEntity, viewport,
                                    popInRoutePropertyType, searchAreaBox, popInRouteYVector, ref sopetLength, ref minOnLinePoint, ref minOnLineVector, ref minSubPoint, ref minPartsSubSet, ref popInForInsideEgde);

                                // A route is accepted only with the same material category. If the
                                // closest point differs from the route's sub point, a short
                                // container between them is created first and used as the main
                                // route.
                                if (routeContainer != null && popInRoutePartsSubSet.IsEqualsMaterialCategory(minPartsSubSet))
                                {
                                    if (minOnLinePoint.IsNear(minSubPoint) == false)
                                    {
                                        var addPoints = new PointArray();
                                        addPoints.Add(minSubPoint);
                                        addPoints.Add(minOnLinePoint);
                                        var containerId = 0u;
                                        if (!routeContainer.CreateContainer(mainRouteEntity, addPoints, ref containerId))
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                        mainRouteEntity = FindEntity(containerId) as FacilityEntity;

                                        if (mainRouteEntity == null)
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                    }
                                    if (mainRouteEntity != null && mainRouteEntity.IsModule) continue;

                                    // The box is pointed along the edge and made as deep as the
                                    // spot and notch addition before the connecting points are
                                    // built.
                                    searchAreaBox.Normal = popInRouteYVector;
                                    searchAreaBox.Depth = sopetLength;
                                    var resultPoints = GetConnectPoints(searchAreaBox, minOnLinePoint, minOnLineVector, connectPanel.IsEdgeUp);
                                    DeleteVerticalPointsforRectDuctType(mainRouteEntity, popInRouteEntity, resultPoints);

                                    var isPopInContainerMinimumLength = false;
                                    var minimunRouteID = 0u;
                                    double lowerPointPipeLength = 0;

                                    // The size table is passed only for rectangular duct to
                                    // rectangular duct, outside inside-edge cases.
                                    var sizeTableSetting = Parameters;
                                    if (popInForInsideEgde || !mainRouteEntity.IsRectDuct() || !popInRouteEntity.IsRectDuct())
                                    {
                                        sizeTableSetting = null;
                                    }

                                    if (!routeContainer.CreateContainer(mainRouteEntity, resultPoints, viewport, container, popInRouteEntity,
                                        minPartsSubSet, sizeTableSetting, ref isPopInContainerMinimumLength, ref minimunRouteID, ref lowerPointPipeLength))
                                    {
                                        // A failure caused by minimum length aborts the whole
                                        // join; any other failure only skips this edge.
                                        if (isPopInContainerMinimumLength)
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                        continue;
                                    }
                                    var bentnessPoint = new Point(0, 0, 0);
                                    List<uint> changeableBentnessIds = null;
                                    // Entities whose bends may change are added so the next
                                    // container search includes them.
                                    var bentnessIDs = routeContainer.GetBentnessIDs(popInRouteEntity.ID, searchAreaBox.Normal, mainRouteEntity.ID, ref bentnessPoint, ref changeableBentnessIds);
                                    foreach (var id in changeableBentnessIds)
                                    {
                                        if (!addEntity.Contains(id))
                                        {
                                            addEntity.Add(FindEntity(id));
                                        }
                                    }
                                    connectIDs[popInKey] = mainRouteEntity.ID;

                                    // Vectors that may tilt are reduced to their horizontal unit
                                    // direction before the parallel tests.
                                    if (Movement.CanTilt(minOnLineVector)) { minOnLineVector = minOnLineVector.UnitVectorXY(); }
                                    if (Movement.CanTilt(searchAreaBox.Normal)) { searchAreaBox.Normal = searchAreaBox.Normal.UnitVectorXY(); }
                                    if (Movement.CanTilt(bentnessPoint)) { bentnessPoint = bentnessPoint.UnitVectorXY(); }


                                    // Connections that leave the edge sideways are recorded, with
                                    // their bend direction and type, so OffSetRouteMove can spread
                                    // parallel ones apart later.
                                    if (searchAreaBox.Normal.IsVertical(minOnLineVector) == false &&
                                        (searchAreaBox.Normal.IsParallel(Point.ZVector) || !searchAreaBox.Normal.IsParallelXY(minOnLinePoint - searchAreaBox.get_PlaneCenter(0))))
                                    {
                                        var minSubSearchAreaBoxType = 0;
                                        var searchAreaBoxOrigin = searchAreaBox.get_PlaneCenter(0);
                                        if (minOnLineVector.IsParallel(searchAreaBox.Normal) == false)
                                        {
                                            minSubSearchAreaBoxType = 1;
                                            if (!bentnessPoint.IsEmpty() && minOnLineVector.IsParallel(bentnessPoint))
                                            {
                                                if (searchAreaBox.Normal.ComponentsOfVector(bentnessPoint) > 0)
                                                {
                                                    searchAreaBox.Normal = bentnessPoint;
                                                }
                                                else
                                                {
                                                    var v = -bentnessPoint;
                                                    searchAreaBox.Normal = v;
                                                }
                                            }
                                            else
                                            {
                                                minSubSearchAreaBoxType = 2;
                                                if (searchAreaBox.Normal.ComponentsOfVector(minOnLineVector) > 0)
                                                {
                                                    searchAreaBox.Normal = minOnLineVector;
                                                }
                                                else
                                                {
                                                    var v = -minOnLineVector;
                                                    searchAreaBox.Normal = v;
                                                }
                                            }
                                        }
                                        if (minOnLineVector.IsParallel(searchAreaBox.Normal))
                                        {
                                            var point = minOnLinePoint - searchAreaBoxOrigin;
                                            var minOnLineUnitVector = point.UnitVector();
                                            var popInRouteInfo = new PastePopInRouteInfo(popInRouteEntity.ID, bentnessIDs, searchAreaBoxOrigin,
                                                 searchAreaBox.Normal, minSubSearchAreaBoxType, minOnLineUnitVector, lowerPointPipeLength);
                                            pastePopInRouteInfos.Add(popInRouteInfo);
                                        }
                                    }

                                    // Edges are recomputed for the new container. If the same
                                    // route side appears again, the loop stops rather than connect
                                    // that edge twice.
                                    popInContainerEdgeNodes = routeContainer.GetPopInContainerEgdeNodes(containerList[containerID]);

                                    container = routeContainer;
                                    popIn = true;

                                    foreach (var nextedgeNode in popInContainerEdgeNodes)
                                    {
                                        if (nextedgeNode.GetRouteNode(0) != null && nextedgeNode.GetRouteNode(0).ID == popInRouteEntity.ID)
                                        {
                                            var popInNextKey = "";
                                            if (nextedgeNode.GetRouteNode(0).IsParentSide(nextedgeNode))
                                            {
                                                popInNextKey = popInRouteEntity.ID + "_P";
                                            }
                                            else
                                            {
                                                popInNextKey = popInRouteEntity.ID + "_B";
                                            }
                                            if (popInKey == popInNextKey)
                                            {
                                                popInContainerEdgeNodes = null;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (popInContainerEdgeNodes == null) break;
                            }
                            container.GetPopInContainerEgdeNodes(containerList[containerID], 2);
                            container.DeleteDuctReverseRouteEntity(reverseEntity);
                        }
                        else
                        {
                            container.DeleteDuctReverseRouteEntity(reverseEntity);
                        }
                    }
                }
                OffSetRouteMove(pastePopInRouteInfos);
                return true;
            }
            GC.KeepAlive(this);
            return true;

        }
        private bool PopInContainerAndTrimConnectRoute(DbEntities entities, SelectedPoint item)
        {
            var popIn = false;
            return PopInContainerAndTrimConnectRoute(entities, item, ref popIn);
        }
        /// <summary>
        /// Returns the container and route nearest the edge. The remembered main route is preferred
        /// while its container still returns it; otherwise every container is asked and the
        /// smallest routeDistance wins.
        /// </summary>
        private Container GetPopInContainerNearRouteEntity(ref FacilityEntity minRouteEntity, DbEntities addEntites,
                                                           Viewport viewport, string purposeType, Box box, Point edgeVector, ref double boxOffsetLength,
                                                           ref Point minOnLinePoint, ref Point minOnLineVector, ref Point minSubPoint, ref PartsSubSet minPartsSubSet, ref bool minIsElbow)
        {
            double distance = 0;
            var routeEntity = minRouteEntity;
            if (routeEntity != null)
            {
                var container = routeEntity.GetContainer();
                if (container != null)
                {
                    var point = new Point();
                    var point2 = new Point();
                    var point3 = new Point();
                    var length = boxOffsetLength;

                    if (container.GetPopInContainerNearRouteEntity(minRouteEntity.ID, addEntites, viewport, purposeType, box, edgeVector,
                        ref length, ref point, ref point2, ref point3, ref minPartsSubSet, ref minIsElbow, ref distance) == minRouteEntity.ID)
                    {
                        minOnLinePoint = point;
                        minOnLineVector = point2;
                        minSubPoint = point3;
                        boxOffsetLength = length;
                        GC.KeepAlive(this);
                        return container;
                    }
                }
            }
            uint minRouteID = 0;
            double minDistance = 0.0;
            Container minContainer = null;
            minPartsSubSet = null;
            minIsElbow = false;
            var minOffsetLength = boxOffsetLength;
            var isElbow = false;
            double routeDistance = 0;
            foreach (var value in Entities)
            {
                var candidate = value as Container;
                if (candidate != null)
                {
                    var fromPoint = new Point();
                    var onLineVector = new Point();
                    var subPoint = new Point();
                    PartsSubSet partsSubSet = null;
                    var offsetLength = boxOffsetLength;
                    var routeEntityID = candidate.GetPopInContainerNearRouteEntity(0, addEntites, viewport, purposeType, box,
                                                                                    edgeVector, ref offsetLength, ref fromPoint, ref onLineVector, ref subPoint, ref partsSubSet,
                                                                                    ref isElbow, ref routeDistance);
                    if (routeEntityID != 0)
                    {
                        if ((minRouteID == 0) || (routeDistance < minDistance))
                        {
                            minDistance = routeDistance;
                            minRouteID = routeEntityID;
                            minContainer = candidate;
                            minPartsSubSet = partsSubSet;
                            minOnLinePoint = fromPoint;
                            minOnLineVector = onLineVector;
                            minSubPoint = subPoint;
                            minIsElbow = isElbow;
                            minOffsetLength = offsetLength;
                        }
                    }
                }
            }
            // The box offset and outputs come from the winner. With no route found, null is
            // returned.
            boxOffsetLength = minOffsetLength;
            minRouteEntity = FindEntity(minRouteID) as FacilityEntity;
            if (minRouteEntity == null)
            {
                minContainer = null;
            }
            return minContainer;
        }
        /// <summary>
        /// Reads the route next to an edge node, its purpose type and its parts subset; false when
        /// any is missing or the purpose type is empty.
        /// </summary>
        private bool GetEdgeRouteAttribute(ContainerNode edgeNode, ref ContainerNode routeNode, ref FacilityEntity routeEntity, ref string purposeType, ref PartsSubSet partsSubSet)
        {
            var node1 = edgeNode.GetRouteNode(0);
            routeNode = node1;
            if (node1 == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            var entity1 = FindEntity(node1.ID) as FacilityEntity;
            routeEntity = entity1;
            if (entity1 == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            var purpose1 = entity1.GetPurpose();
            if (purpose1 != null && string.IsNullOrEmpty(purpose1.PurposeType) == false)
            {
                purposeType = purpose1.PurposeType;
                var part1 = FindEntity(routeNode.PartsSubSetID) as PartsSubSet;
                partsSubSet = part1;
                if (part1 == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Groups recorded connections that overlap the first remaining one and moves each group's
        /// containers so parallel routes do not overlap. For example, with three items where only 0
        /// and 2 overlap, {0,2} is handled and 1 alone is left.
        /// </summary>
        private void OffSetRouteMove(List<PastePopInRouteInfo> pastePopInRouteInfos)
        {
            if (pastePopInRouteInfos?.Count > 1)
            {
                while (pastePopInRouteInfos.Count > 1)
                {
                    List<PastePopInRouteInfo> overLapItems = new List<PastePopInRouteInfo>();
                    overLapItems.Add(pastePopInRouteInfos[0]);
                    pastePopInRouteInfos.RemoveAt(0);

                    for (var j = 0; j < pastePopInRouteInfos.Count; j++)
                    {
                        if (overLapItems[0].IsOverLap(pastePopInRouteInfos[j]))
                        {
                            overLapItems.Add(pastePopInRouteInfos[j]);
                            pastePopInRouteInfos.RemoveAt(j);
                            j--;
                        }
                    }
                    if (overLapItems.Count > 1)
                    {
                        Point tempPoint;
                        Container container;
                        FacilityEntity edgeRouteEntity;

                        var moveUnitVector = overLapItems[0].MoveVector;
                        // Within a group, items are reordered by pairwise swaps, and the move
                        // direction comes from the last item whose MoveVectorFlag is below 2.
                        for (var m = 0; m < overLapItems.Count; m++)
                        {
                            for (var l = m + 1; l < overLapItems.Count; l++)
                            {
                                if (overLapItems[m].IsNearConnectRoute(overLapItems[l]))
                                {
                                    overLapItems[m].Swap(overLapItems[l]);
                                }
                            }
                            if (overLapItems[m].MoveVectorFlag < 2)
                            {
                                moveUnitVector = overLapItems[m].MoveVector;
                            }
                        }
                        int index;
                        var move = 0;
                        for (index = 1; index < overLapItems.Count; index++)
                        {
                            move = overLapItems[move].IsDirectionPoint(overLapItems[index]) ? index : move;
                        }
                        var setPoint = new Point();
                        // Each item moves by the running sum of spacings to its predecessors plus
                        // its base-point offset from the reference item chosen above.
                        for (var i = 0; i < overLapItems.Count; i++)
                        {
                            overLapItems[i].MoveVector = moveUnitVector;
                            if (i > 0)
                            {
                                tempPoint = overLapItems[i].GetMoveVector(overLapItems[i - 1]);
                                setPoint += tempPoint;
                            }
                            edgeRouteEntity = FindEntity(overLapItems[i].EdgeRouteID) as FacilityEntity;
                            if (edgeRouteEntity != null)
                            {
                                container = edgeRouteEntity.GetContainer();
                                if (container != null)
                                {
                                    tempPoint = overLapItems[i].GetBasePointMoveVector(overLapItems[move]);
                                    var point = setPoint + tempPoint;
                                    container.MoveContainer(overLapItems[i].MoveIDs, point);
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Returns the first edge node where basePoint matches the node origin, a chained point on
        /// its axis, or its entity's base point. In plan views XY is enough; otherwise a full 3D
        /// match is needed.
        /// </summary>
        private ContainerNode GetBasePointEdgeNode(List<ContainerNode> edgeNodes, Point basePoint, Viewport viewport)
        {
            for (var i = 0; i < edgeNodes.Count; i++)
            {
                var edgeNode = edgeNodes[i];
                var pointArray = new PointArray();
                pointArray.Add(edgeNode.Movement.OrignPoint);

                var point = edgeNode.Movement.OrignPoint + edgeNode.Movement.Vector;

                var point2 = edgeNode.Movement.OrignPoint;
                var line = new Line(point2, point);
                if (FindEntity(edgeNode.ID) is FacilityEntity entity && entity.ChainedItems != null)
                {
                    foreach (var item in entity.ChainedItems.Dictionary.Values)
                    {
                        var point3 = line.Project(item.Point);
                        if (point3.IsNear(item.Point))
                        {
                            pointArray.Add(point3);
                        }
                    }
                    var basePoint1 = entity.BasePoint;
                    pointArray.Add(basePoint1);
                }

                foreach (Point point4 in pointArray)
                {
                    if (viewport != null)
                    {
                        var zV = Point.ZVector;

                        if (viewport.Normal.IsParallel(zV))
                        {
                            if (basePoint.IsNearXY(point4))
                            {
                                return edgeNode;
                            }
                        }
                    }
                    if (basePoint.IsNear(point4))
                    {
                        return edgeNode;
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// Builds the search box in front of an edge. Depth is boxDepth and width twice that,
        /// swapped with the height for vertical edges. For example, depth 1500 gives width 3000.
        /// </summary>
        private Box GetSearchAreaBox(Point edgePoint, Point edgeNormal, Point routeYVector, double boxDepth,
                                           double boxHeight, Viewport viewport)
        {
            var box = new Box();
            box.Center = edgePoint;
            box.Normal = edgeNormal;
            box.Depth = boxDepth;
            box.Width = boxDepth * 2;
            if (box.Normal.IsParallel(Point.ZVector))
            {
                box.Height = box.Width;
                box.Depth = boxHeight;
                box.Vector = routeYVector;
                GC.KeepAlive(this);
                return box;
            }
            box.Height = boxHeight;
            // For non-vertical edges the box vector is the horizontal perpendicular of the edge
            // direction.
            box.Vector = box.Normal;
            box.Vector.Z = 0;
            var v = box.Vector.UnitVector();
            var first = Point.Cross(Point.ZVector, v).UnitVector();
            box.Vector = first;
            var normalMatrix = viewport.TransformMatrix;
            var normalOnView = box.Normal * normalMatrix;
            var vectorMatrix = viewport.TransformMatrix;
            var vectorOnView = box.Vector * vectorMatrix;
            var yVectorMatrix = viewport.TransformMatrix;
            var yVectorOnView = box.YVector * yVectorMatrix;
            // Whichever of normal, vector or Y vector points most into the screen decides the
            // snap. A dominant normal gets view Z 1 and the vector 0; a dominant vector the
            // reverse; otherwise both are flattened onto the screen. Both are then carried back to
            // model space and normalized.
            if ((System.Math.Abs(normalOnView.Z) > System.Math.Abs(vectorOnView.Z)) && (System.Math.Abs(normalOnView.Z) > System.Math.Abs(yVectorOnView.Z)))
            {
                vectorOnView.Z = 0;
                normalOnView.Z = 1;
            }
            else if ((System.Math.Abs(vectorOnView.Z) > System.Math.Abs(normalOnView.Z)) && (System.Math.Abs(vectorOnView.Z) > System.Math.Abs(yVectorOnView.Z)))
            {
                vectorOnView.Z = 1;
                normalOnView.Z = 0;
            }
            else
            {
                vectorOnView.Z = 0;
                normalOnView.Z = 0;
            }
            var reverseMatrix = viewport.TransformReverseMatrix;
            var normalOnModel = normalOnView.UnitVector() * reverseMatrix;
            var normal = normalOnModel.UnitVector();
            box.Normal = normal;
            var matrix = viewport.TransformReverseMatrix;
            var vectorOnModel = vectorOnView.UnitVector() * matrix;
            var vector = vectorOnModel.UnitVector();
            box.Vector = vector;
            GC.KeepAlive(this);
            return box;
        }
        /// <summary>
        /// Builds the route points from the box's near face to the point on the main route, adding
        /// elbows for sideways or height offsets. The list is reversed at the end, so it starts on
        /// the main-route side.
        /// </summary>
        private PointArray GetConnectPoints(Box box, Point onLinePoint, Point onLineVector, bool isEdgeUp)
        {
            var pointArray = new PointArray();
            var point = box.get_PlaneCenter(0);
            pointArray.Add(point);
            pointArray.Add(onLinePoint);
            var first = box.get_PlaneCenter(0);
            if (onLinePoint.IsNear(first) == false)
            {
                var point2 = box.get_PlaneCenter(0);
                var toOnLine = onLinePoint - point2;
                if (box.Normal.IsParallel(toOnLine) == false)
                {
                    var point3 = box.get_PlaneCenter(0);
                    var toOnLine2 = onLinePoint - point3;
                    var zV = Point.ZVector;
                    if (zV.IsParallel(toOnLine2) == false)
                    {
                        // The level end is taken at the edge when the box faces up or down, never
                        // when the main route is vertical, and otherwise as isEdgeUp says.
                        var levelEndPoint = isEdgeUp;
                        var point5 = Point.ZVector;
                        if (point5.IsParallel(onLineVector))
                        {
                            levelEndPoint = false;
                        }
                        else
                        {
                            var zVector = Point.ZVector;
                            if (zVector.IsParallel(box.Normal))
                            {
                                levelEndPoint = true;
                            }
                        }
                        var onLine = false;
                        var firstCenter = box.get_PlaneCenter(0);
                        var second = box.get_PlaneCenter(1);
                        if (second.IsNear(firstCenter) == false)
                        {
                            var line = new Line();
                            line.S = Plane.Project(onLinePoint, Point.ZVector, box.get_PlaneCenter(0));
                            line.E = Plane.Project(onLinePoint, Point.ZVector, box.get_PlaneCenter(1));
                            // When the main-route point lies on the box's own axis, depth
                            // collapses and the far face center replaces the start point.
                            if (line.IsOnLine(onLinePoint))
                            {
                                box.Depth = 0;
                                var item = box.get_PlaneCenter(1);
                                pointArray[0] = item;
                                onLine = true;
                            }
                        }
                        if (levelEndPoint && !onLine)
                        {
                            var endPoint = pointArray[0];
                            var otherPoint = pointArray[1];
                            endPoint.Z = otherPoint.Z;
                            pointArray[0] = endPoint;
                            var zAxis = Point.ZVector;
                            // On a tilted box the level end is lowered by horizontal distance
                            // times normal Z over the normal's XY length. For example, distance
                            // 1000 and normal (0.6, 0, 0.8) give 1333.3.
                            if ((zAxis.IsVertical(box.Normal) == false) && Movement.CanTilt(box.Normal))
                            {
                                var endPoint2 = pointArray[1];
                                var endPoint3 = pointArray[0];
                                var normalZ = box.Normal.Z;
                                var rise = endPoint3.DistanceXY(endPoint2) * normalZ;
                                var offset = rise / box.Normal.LengthXY();
                                var endPoint4 = pointArray[0];
                                endPoint4.Z = endPoint4.Z - offset;
                                pointArray[0] = endPoint4;
                            }
                            var zAxis2 = Point.ZVector;
                            var center0 = box.get_PlaneCenter(0);
                            var center1 = box.get_PlaneCenter(1);
                            var startPoint = pointArray[0];
                            if (zAxis2.IsParallel(box.Normal) == false)
                            {
                                if (center1.IsNear(center0) == false && startPoint.IsNear(center0) == false)
                                {
                                    pointArray.Insert(0, box.get_PlaneCenter(0));
                                }
                            }
                            else
                            {
                                if (center1.IsNear(center0) && startPoint.IsNear(center0) == false)
                                {
                                    pointArray.Insert(0, box.get_PlaneCenter(0));
                                }
                            }
                        }
                        else
                        {
                            // A vertical box adds the projection of the route point onto the box's
                            // vector line as an elbow. Other boxes level the far end to the start
                            // instead, raised by the same tilt rule, and append the route point
                            // when not yet reached.
                            var plus = Point.ZVector;
                            if (plus.IsParallel(box.Normal))
                            {
                                var alongPoint = box.get_PlaneCenter(0) + box.Vector;
                                var projected = Line.Project(box.get_PlaneCenter(0), alongPoint, onLinePoint);
                                if (projected.IsNear(onLinePoint) == false)
                                {
                                    pointArray.Insert(1, projected);
                                }
                            }
                            else
                            {
                                var endPoint = pointArray[1];
                                var otherPoint = pointArray[0];
                                endPoint.Z = otherPoint.Z;
                                pointArray[1] = endPoint;
                                var zAxis = Point.ZVector;
                                if ((zAxis.IsVertical(box.Normal) == false) && Movement.CanTilt(box.Normal))
                                {
                                    var endPoint2 = pointArray[1];
                                    var endPoint3 = pointArray[0];
                                    var normalZ = box.Normal.Z;
                                    var rise = endPoint3.DistanceXY(endPoint2) * normalZ;
                                    var offset = rise / box.Normal.LengthXY();
                                    var endPoint4 = pointArray[1];
                                    endPoint4.Z = endPoint4.Z + offset;
                                    pointArray[1] = endPoint4;
                                }
                                var secondPoint = pointArray[1];
                                if (secondPoint.IsNear(onLinePoint) == false)
                                {
                                    pointArray.Add(onLinePoint);
                                }
                            }
                        }
                    }
                    var lastCenter = box.get_PlaneCenter(0);
                    var secondCenter = box.get_PlaneCenter(1);
                    // The far face center becomes the first point, replacing the start when it
                    // lies on the first segment.
                    if (secondCenter.IsNear(lastCenter) == false)
                    {
                        var center = box.get_PlaneCenter(1);
                        var projectPoint = Line.Project(pointArray[0], pointArray[1], box.get_PlaneCenter(1));
                        if (projectPoint.IsNear(center))
                        {
                            pointArray[0] = box.get_PlaneCenter(1);
                        }
                        else
                        {
                            pointArray.Insert(0, box.get_PlaneCenter(1));
                        }
                    }
                    pointArray.Reverse();
                    GC.KeepAlive(this);
                    return pointArray;
                }
            }
            var last2 = box.get_PlaneCenter(0);
            var other = box.get_PlaneCenter(1);
            if (other.IsNear(last2) == false)
            {
                var item = box.get_PlaneCenter(1);
                pointArray[0] = item;
            }
            pointArray.Reverse();
            GC.KeepAlive(this);
            return pointArray;
        }

        /// <summary>
        /// For a path whose first leg is vertical, the first point is dropped unless a vertical
        /// pipe between these routes is needed.
        /// </summary>
        private void DeleteVerticalPointsforRectDuctType(FacilityEntity mainRouteEntity, FacilityEntity branchRouteEntity, PointArray points)
        {
            if (points.Count > 2)
            {
                Point point;
                Point point2 = points[1];
                Point point3 = points[0];
                if (point3.IsNearXY(point2))
                {
                    point = points[1];
                    if (Container.IsNecessaryVerticalPipe(mainRouteEntity, branchRouteEntity, point) == false)
                    {
                        points.RemoveAt(0);
                    }
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The following lookups return the ID of the first parts subset, in FindEntities order,
        /// whose first pipe has the given kind, or 0 when there is none. This one looks for
        /// flexible duct.
        /// </summary>
        private uint GetFlexiblePartsSubsetID()
        {
            var entities = FindEntities(typeof(PartsSubSet));
            if (entities == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            foreach (var entity in entities.Values)
            {
                var subSet = entity as PartsSubSet;
                if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsDuct() && subSet.Pipes[0].IsShapeFlexible())
                {
                    var id = subSet.ID;
                    GC.KeepAlive(this);
                    return id;
                }
            }
            GC.KeepAlive(this);
            return 0;
        }
        /// <summary>
        /// Spiral duct: round duct that is not flexible and whose size type is a spiral duct
        /// category.
        /// </summary>
        private uint GetSpiralPartsSubsetID()
        {
            var entities = FindEntities(typeof(PartsSubSet));
            if (entities == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            foreach (var entity in entities.Values)
            {
                var subSet = entity as PartsSubSet;
                if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsDuct() && subSet.Pipes[0].IsShapeFlexible() == false && subSet.Pipes[0].IsSpiraDuct() && Size.IsSpiralDuctCategory(subSet.Pipes[0].GetSizeType()))
                {
                    var id = subSet.ID;
                    GC.KeepAlive(this);
                    return id;
                }
            }
            GC.KeepAlive(this);
            return 0;
        }
        /// <summary>
        /// Vinyl duct: neither rectangular nor spiral, with a vinyl duct size category.
        /// </summary>
        private uint GetVinylDuctPartsSubsetID()
        {
            var entities = FindEntities(typeof(PartsSubSet));
            if (entities == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            foreach (var entity in entities.Values)
            {
                var subSet = entity as PartsSubSet;
                if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsDuct() && subSet.Pipes[0].IsRectDuct() == false && subSet.Pipes[0].IsSpiraDuct() == false && Size.IsVinylDuctCategory(subSet.Pipes[0].GetSizeType()))
                {
                    var id = subSet.ID;
                    GC.KeepAlive(this);
                    return id;
                }
            }
            GC.KeepAlive(this);
            return 0;
        }
        /// <summary>
        /// Rectangular duct with a metal size category; the next method looks for the cardboard
        /// category.
        /// </summary>
        private uint GetRectanglePartsSubsetID()
        {
            var entities = FindEntities(typeof(PartsSubSet));
            if (entities == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            foreach (var entity in entities.Values)
            {
                var subSet = entity as PartsSubSet;
                if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsRectDuct() && Size.IsRectMetalDuctCategory(subSet.Pipes[0].GetSizeType()))
                {
                    var id = subSet.ID;
                    GC.KeepAlive(this);
                    return id;
                }
            }
            GC.KeepAlive(this);
            return 0;
        }
        private uint GetCardboardRectanglePartsSubsetID()
        {
            var entities = FindEntities(typeof(PartsSubSet));
            if (entities == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            foreach (var entity in entities.Values)
            {
                var subSet = entity as PartsSubSet;
                if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsRectDuct() && Size.IsRectCardboardDuctCategory(subSet.Pipes[0].GetSizeType()))
                {
                    var id = subSet.ID;
                    GC.KeepAlive(this);
                    return id;
                }
            }
            GC.KeepAlive(this);
            return 0;
        }
        /// <summary>
        /// Refrigerant pipe lookups for the two kinds, each matched with its own size category.
        /// </summary>
        private uint GetRefrigerantPipe2PartsSubsetID()
        {
            var entities = FindEntities(typeof(PartsSubSet));
            if (entities == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            foreach (var entity in entities.Values)
            {
                var subSet = entity as PartsSubSet;
                if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsRefrigerantPipe2() && Size.IsRefrigerantPipe2Category(subSet.Pipes[0].GetSizeType()))
                {
                    var id = subSet.ID;
                    GC.KeepAlive(this);
                    return id;
                }
            }
            GC.KeepAlive(this);
            return 0;
        }
        private uint GetRefrigerantPipe3PartsSubsetID()
        {
            var entities = FindEntities(typeof(PartsSubSet));
            if (entities == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            foreach (var entity in entities.Values)
            {
                var subSet = entity as PartsSubSet;
                if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsRefrigerantPipe3() && Size.IsRefrigerantPipe3Category(subSet.Pipes[0].GetSizeType()))
                {
                    var id = subSet.ID;
                    GC.KeepAlive(this);
                    return id;
                }
            }
            GC.KeepAlive(this);
            return 0;
        }
        /// <summary>
        /// Ordinary pipe: a pipe that is not refrigerant and has a pipe size category.
        /// </summary>
        private uint GetPipePartsSubsetID()
        {
            var entities = FindEntities(typeof(PartsSubSet));
            if (entities == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            foreach (var entity in entities.Values)
            {
                var subSet = entity as PartsSubSet;
                if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsPipe() && subSet.Pipes[0].IsRefrigerantPipe() == false && Size.IsPipeCategory(subSet.Pipes[0].GetSizeType()))
                {
                    var id = subSet.ID;
                    GC.KeepAlive(this);
                    return id;
                }
            }
            GC.KeepAlive(this);
            return 0;
        }
        private void RotateMatrixEntities(DbEntities entities, SelectedPoint selectedPoint)
        {
            RotateEntities(entities, GetRotateMatrix(selectedPoint));
        }
        /// <summary>
        /// Rebuilds the preview at the last accepted point, the same way as OnMovePoint, but
        /// without the room check. Nothing happens until copy data exists.
        /// </summary>
        private void PanelChanged(object sender, EventArgs e)
        {
            if (copyData != null)
            {
                CancelUpdateEntities();
                selectPoint.SelectByEnter = false;
                rubberOutSideItem.Visible = false;
                createdEntities.Clear();
                var success = true;

                var flexible = connectPanel is var _0 && _0 != null && !connectPanel.IsMatchSize;
                var connect = connectPanel is var _1 && _1 != null && connectPanel.IsConnect;
                if (!DoPaste(tempItemBak, ref success, connect, flexible))
                {
                    if (success)
                    {
                        success = ChangeParts();
                        if (success && outsideBox.IsEmpty())
                        {
                            success = PopInContainerAndTrimConnectRoute(createdEntities, tempItemBak);
                        }
                    }
                }
                SetRedrawRubber();
            }
        }

        /// <summary>
        /// Adopts the rotation and text lock from the context control, re-previews, and gives the
        /// control back its axes so it stays in step with the view.
        /// </summary>
        private void ContextControlClick(object sender, EventArgs e)
        {
            planeMatrix = contextControl.PlaneMatrix;
            textLock = contextControl.TextLock;
            var temp = tempItemBak;
            if (temp != null)
            {
                OnMovePoint(temp);
                if (loadToLibrary && panel != null && panel.Billboard)
                {
                    var line = Point.ZVector;
                    contextControl.SetMatrix(Point.XVector, line, planeMatrix);
                }
                else
                {
                    contextControl.SetMatrix(tempItemBak.Vector, tempItemBak.Normal, planeMatrix);
                }
            }
            GC.KeepAlive(this);
        }
        private void ContextCheckBoxChecked(object sender, EventArgs e)
        {
            textLock = contextControl.TextLock;
            var temp = tempItemBak;
            if (temp != null)
            {
                OnMovePoint(temp);
            }
        }
        private void ContextRotateByLineClick(object sender, EventArgs e)
        {
            // Starts picking a line; OnSpuitedLine then turns the paste to match it.
            StartSpuitLine("Command.Paste.SpuitLine");
        }

        private bool ContainsExcelXml()
        {
            // Checks for the "XML Spreadsheet" clipboard format.
            if (System.Windows.Forms.Clipboard.ContainsData("XML Spreadsheet") == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Debug-only test for clipboard text in Wavefront OBJ form: every line's first token must
        /// be one of the listed keywords. A blank line yields one empty token, which is not a
        /// keyword, so it also rejects the text.
        /// </summary>
        private bool ContainsTextObj()
        {
            if ((ValleLia.Application.Debug == false) || (System.Windows.Forms.Clipboard.ContainsText() == false))
            {
                GC.KeepAlive(this);
                return false;
            }
            TextReader reader = null;
            try
            {
                reader = new StringReader(System.Windows.Forms.Clipboard.GetText());
            }
            catch (Exception)
            {
                reader = null;
            }
            if (reader == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            var invalid = false;
            var str = reader.ReadLine();
            while (str != null)
            {
                var strArray = str.Trim().Split(new[] { ' ' });
                if (strArray.Length > 0 && strArray[0] != "o" && strArray[0] != "g"
                    && strArray[0] != "v" && strArray[0] != "vt" && strArray[0] != "vn"
                    && strArray[0] != "f" && strArray[0] != "usemtl"
                    && strArray[0] != "mtllib")
                {
                    invalid = true;
                    break;
                }
                str = reader.ReadLine();
            }
            reader.Dispose();
            if (invalid)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Debug-only test for a text point list. Blank lines are allowed; every other line must
        /// start with '+' and contain the point type name.
        /// </summary>
        private bool ContainsTextPointArray()
        {
            if ((ValleLia.Application.Debug == false) || (System.Windows.Forms.Clipboard.ContainsText() == false))
            {
                GC.KeepAlive(this);
                return false;
            }
            TextReader reader = null;
            try
            {
                reader = new StringReader(System.Windows.Forms.Clipboard.GetText());
            }
            catch (Exception)
            {
                reader = null;
            }
            if (reader == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            var invalid = false;
            var str = reader.ReadLine();
            while (str != null)
            {
                str = str.Trim();
                if (!string.IsNullOrEmpty(str) && (str[0] != '+' || str.IndexOf("ValleLia::Math::Point") == -1))
                {
                    invalid = true;
                    break;
                }
                str = reader.ReadLine();
            }

            reader.Dispose();
            if (invalid)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// The context rotation control gets its axis option unless any copied entity is an
        /// electric wire.
        /// </summary>
        private bool IsContextAxis()
        {
            if (copyData != null)
            {
                var entities = copyData.Entities;
                if (entities != null)
                {
                    foreach (var entity in entities.Values)
                    {
                        if (entity is ElectricWire)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        private void ManualCheckClick(object sender, EventArgs e)
        {
            // Keep-layer-filename is usable only while manual layer choice is off; any change then
            // rebuilds the preview.
            if (loadToLibrary == false && layerPanel != null)
            {
                if (base.LayerPanel != null)
                {
                    layerPanel.KeepLayerFilenameEnabled = base.LayerPanel.ManualChecked == false;
                }
            }
            PanelChanged(sender, e);
        }

        /// <summary>
        /// Checks that the parts of copied facility entities are available, collecting the
        /// languages whose parts are missing. For those languages it shows an error naming them,
        /// joined with "、", and returns false.
        /// </summary>
        private bool CheckPartsPackExist()
        {
            var hashSet = new HashSet<string>();
            var languages = new HashSet<SpotPartsTreeLanguage>();
            languages.Add(Application.SpotPartsTreeDefaultLanguage);
            foreach (var copyEntity in copyData.Entities)
            {
                // Entities are skipped when their language is already flagged or their sheet
                // already confirmed; user parts are never checked.
                if (copyEntity is FacilityEntity entity && entity.PartsID != null && entity.PartsID.IsEmpty() == false && (languages.Contains(entity.PartsID.GetPartsLanguage()) == false) && (hashSet.Contains(entity.PartsSheetID) == false))
                {
                    if (entity is UserPart)
                    {
                        continue;
                    }
                    // A missing sheet flags the language. Non-system sheets pass. Sheets with a
                    // parts program are confirmed once. Otherwise the single parts item must be
                    // found.
                    var partsSheet = CachePartsSheets.GetPartsSheet(entity.PartsSheetID);
                    if (partsSheet == null)
                    {
                        languages.Add(entity.PartsID.GetPartsLanguage());
                        continue;
                    }
                    if (partsSheet.IsSystemParts() == false)
                    {
                        continue;
                    }
                    if (hashSet.Contains(partsSheet.SheetID))
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(partsSheet.GetPartsProgramPath()) == false)
                    {
                        hashSet.Add(partsSheet.SheetID);
                        continue;
                    }
                    if (CachePartsSheets.GetPartsItem(entity.PartsID) == null)
                    {
                        languages.Add(entity.PartsID.GetPartsLanguage());
                    }
                }
            }
            // The default language is always in the set, so it is removed before deciding.
            languages.Remove(Application.SpotPartsTreeDefaultLanguage);
            if (languages.Count > 0)
            {
                var valueList = ValleLia.Application.ValueLists["LaunguageType"];
                var languageName = "";
                foreach (var language in languages)
                {
                    if (string.IsNullOrEmpty(languageName) == false)
                    {
                        languageName = languageName + "、";
                    }
                    languageName = languageName + valueList.get_NameOfValue(language.ToString());
                }
                Application.Message.Error(string.Format("登録されていない{0}の部材が含まれています。\r\n　必要な部材パックを登録してください。", languageName));
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        private uint GetMachineID()
        {
            var entity = FindMachine();
            if (entity != null)
            {
                var id = entity.ID;
                GC.KeepAlive(this);
                return id;
            }
            GC.KeepAlive(this);
            return 0;
        }
        /// <summary>
        /// First copied entity, in enumeration order, that is not a design symbol and is exactly a
        /// Machine, UserPart, Diffuser or Cell; subclasses do not count.
        /// </summary>
        private FacilityEntity FindMachine()
        {
            foreach (var copyEntity in copyData.Entities)
            {
                var entity = copyEntity as FacilityEntity;
                if (entity != null)
                {
                    if (!(entity.IsDesignSymbol()))
                    {
                        if ((typeof(Machine) == entity.GetType()) || (typeof(UserPart) == entity.GetType()) ||
                            (typeof(Diffuser) == entity.GetType()) || (typeof(Cell) == entity.GetType()))
                        {
                            GC.KeepAlive(this);
                            return entity;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// True only when every copied entity falls in one of the listed categories; with no
        /// entities it is true.
        /// </summary>
        private bool IsAddScalePanelByEntityCategory()
        {
            foreach (var current in copyData.Entities)
            {
                switch (((DbEntity)current).EntityCategoryType)
                {
                    case EntityCategoryType.Machine:
                    case EntityCategoryType.Parts:
                    case EntityCategoryType.Pipe:
                    case EntityCategoryType.Duct:
                    case EntityCategoryType.Other:
                    case EntityCategoryType.User:
                    case EntityCategoryType.Symbol:
                        break;
                    default:
                        GC.KeepAlive(this);
                        return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Decides whether a connect panel is offered. Copies with a container give 1, with
        /// isOverCount set above 500 facility entities. A pop-in part, or wires that can connect to
        /// facilities, give 2. Otherwise it returns false with 0.
        /// </summary>
        private bool IsAddPanel(ref bool isOverCount, ref int connectPanelNo)
        {
            var result = false;
            isOverCount = false;

            int entityCount = 0;
            connectPanelNo = 0;
            foreach (var value in copyData.Entities)
            {
                if ((typeof(SingleLine) == value.GetType()) == false)
                {
                    if (typeof(Container) == value.GetType())
                    {
                        result = true;
                    }
                    else if (value is FacilityEntity)
                    {
                        entityCount++;
                    }
                }
            }
            if (result)
            {
                connectPanelNo = 1;
                if (entityCount > 500)
                {
                    isOverCount = true;
                }
            }
            else if (GetPopInFacilityEntity(copyData.Entities) != null)
            {
                connectPanelNo = 2;
                result = true;
            }
            else if (CanConnectElectricWireAndFacilityEntity(copyData.Entities, false))
            {
                connectPanelNo = 2;
                result = true;
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// When a part was chosen in the parts dialog for a library load, the pasted machine
        /// (spotPartsEditID) takes that part. Without a dialog choice nothing changes. False when
        /// the part cannot be applied.
        /// </summary>
        private bool ChangeParts()
        {
            if (dialog == null || spotPartsEditID == 0)
            {
                return true;
            }
            var entity = FindEntity(spotPartsEditID) as FacilityEntity;
            var partsItem = dialog.GetPartsItem();
            if (entity == null || partsItem == null)
            {
                return true;
            }
            var changePartsArg = new ChangePartsArg();
            changePartsArg.IsPasteMode = true;
            var changed = base.ChangeParts(false, entity, changePartsArg, new GeneratePartsArg(partsItem));
            if (changed == null)
            {
                return false;
            }
            // When the swap produced a new entity, createdEntities and spotPartsEditID follow it,
            // so later steps find the replacement.
            if (changed.ID != entity.ID)
            {
                createdEntities.Remove(entity.ID);
                createdEntities.Add(changed);
                spotPartsEditID = changed.ID;
            }
            return true;
        }
        private void SetSpotPartsCreatePanelTextAndImage(SpotPartsCreateDialog spotPartsCreateDialog, SpotPartsCreatePanel panel)
        {
            if (spotPartsCreateDialog != null && panel != null)
            {
                // The panel image comes from the dialog's selected tree; the text is the chosen
                // part's name, left unchanged when no part is chosen.
                if (spotPartsCreateDialog.Arg.SelectTreeList != null)
                {
                    panel.ButtonImage = spotPartsCreateDialog.GetButtonImage();
                }
                else
                {
                    panel.ButtonImage = null;
                }
                var partsItem = spotPartsCreateDialog.GetPartsItem();
                if (partsItem != null)
                {
                    panel.MsgText = partsItem.GetPropertyValue("名称", "");
                }
            }
            GC.KeepAlive(this);
        }
        private void SetSpotPartsCreatePanelTextAndImage()
        {
            // Builds a point from the current layout and viewport, runs a paste with room height
            // off to create the library machine, and creates a dialog only to fill the panel. All
            // pending entities are then cancelled again.
            base.CancelUpdateEntities();
            SelectedPoint temp = null;
            if (CurrentLayout != null)
            {
                temp = new SelectedPoint
                {
                    Layout = CurrentLayout
                };
                if (CurrentViewport != null)
                {
                    temp.Viewport = CurrentViewport;
                    var normal = CurrentViewport.Normal;
                    temp.Normal = normal;
                    var vector = CurrentViewport.Vector;
                    temp.Vector = vector;
                }
            }
            heightPanel.NoRoomHeight(true);
            var flexible = connectPanel is var _0 && _0 != null && !connectPanel.IsMatchSize;
            var connect = connectPanel is var _1 && _1 != null && connectPanel.IsConnect;
            var success = true;
            if (!DoPaste(temp, ref success, connect, flexible))
            {
                var createDialog = CreateSpotPartsCreateDialog();
                SetSpotPartsCreatePanelTextAndImage(createDialog, spotPartsCreatePanel);
                var entity = FindEntity(spotPartsEditID) as FacilityEntity;
                if ((entity != null) && (spotPartsCreatePanel != null))
                {
                    spotPartsCreatePanel.MsgText = entity.Appellation;
                }
            }
            heightPanel.NoRoomHeight(false);
            CancelUpdateEntities();
        }
        /// <summary>
        /// Creates the parts dialog for the pasted machine (spotPartsEditID) in library edit mode.
        /// It returns null when there is no machine or the edit base, command arg or tree dialog
        /// cannot be made.
        /// </summary>
        private SpotPartsCreateDialog CreateSpotPartsCreateDialog()
        {
            if (createdEntities != null)
            {
                var key = spotPartsEditID;
                if (key != 0)
                {
                    var entity = FindEntity(key) as FacilityEntity;
                    if (entity == null) return null;

                    SpotPartsTreeItem item = null;
                    PartsSheetInfo info = null;
                    var language = Application.SpotPartsTreeDefaultLanguage;
                    var pcRevID = "";
                    var resetRevID = pcRevID;
                    var resetUpdate = pcRevID;
                    var checkedFromLibrary = true;

                    var baseEntity = SpotPartsEdit.GetEditBaseEntity(SpotPartsCommandArg.SpotPartsModes.Edit, entity,
                                                                     null, ref item, ref info, ref language, ref pcRevID, ref resetRevID, ref resetUpdate, ref checkedFromLibrary);

                    if (baseEntity == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    var entities = new List<FacilityEntity>();

                    entities.Add(baseEntity);
                    var arg = SpotPartsEdit.GetSpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.EditLibrary, baseEntity, entities, null, item, info, language, false);

                    if (arg == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    arg.Command = this;
                    arg.ExchangeNameSettings.Load(DocumentSettings);
                    if (arg.SelectTreeDialog == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    var spotParts = new SpotPartsCreateDialog
                    {
                        Arg = arg
                    };
                    string keyword = "Cmd.Parts.SpotPartsCreateDialog.";
                    ValleLia.Application.Parameters.GetWindowSize(keyword, spotParts);
                    spotParts.OnInitialize();
                    GC.KeepAlive(this);
                    return spotParts;
                }
            }
            return null;
        }

        private void SpotPartsEditShowDialog(object @object, EventArgs args)
        {
            // The dialog is kept only after OK, so that ChangeParts applies the chosen part;
            // cancelling clears it. The window size is saved either way.
            dialog = CreateSpotPartsCreateDialog();
            if (dialog != null)
            {
                var tempResult = ValleLia.Application.ModalDialog.Show(dialog);
                string keyword = "Cmd.Parts.SpotPartsCreateDialog.";
                ValleLia.Application.Parameters.SetWindowSize(keyword, dialog);
                if (tempResult != System.Windows.Forms.DialogResult.OK)
                {
                    dialog = null;
                }
                SetSpotPartsCreatePanelTextAndImage(dialog, spotPartsCreatePanel);
            }
        }

        /// <summary>
        /// 部屋情報を検索する
        /// </summary>
        private void FindRooms(Viewport viewport, bool isCeiling, double roomOffsetHeight, ref string floorName, ref string toolTipRoomName, ref Point point)
        {
            if (viewport != null)
            {
                // Room zones are refreshed only when a viewport is given; otherwise the zones from
                // the last call are reused.
                roomZones = GetRoomCategoryWithExternal(viewport);
            }

            if (roomZones != null)
            {
                base.FindRooms(roomZones, isCeiling, roomOffsetHeight, ref floorName, ref toolTipRoomName, ref point);
            }
        }

        /// <summary>
        /// Resets the tooltip and cursor. With room-height placement on, a point is accepted only
        /// in a plan view with a room under it; otherwise a tooltip explains that no room exists,
        /// with a "No" cursor on base search points.
        /// </summary>
        private bool IsSelectingPoint(SelectedPoint tempItem)
        {
            selectPoint.CursorName = "";
            selectPoint.ToolTipText = "";
            selectPoint.HideHeightOfToolTip = false;
            if (heightPanel.IsRoomHeight)
            {
                if (tempItem.Viewport != null)
                {
                    var zVector = Point.ZVector;
                    if (tempItem.Viewport.Normal.IsParallel(zVector))
                    {
                        var local = tempItem.Point;
                        var floorName = "";
                        var roomName = floorName;

                        FindRooms(tempItem.Viewport, heightPanel.IsCeiling, heightPanel.OffsetHeight, ref floorName, ref roomName, ref local);
                        if (!string.IsNullOrEmpty(floorName))
                        {
                            return true;
                        }
                        if (tempItem.SearchPointType == SearchPointType.Base)
                        {
                            selectPoint.CursorName = "No";
                        }
                        selectPoint.HideHeightOfToolTip = true;
                        selectPoint.ToolTipText = "「部屋に配置する」が選択されていますが、部屋がありません。";
                        return false;
                    }
                }
                if (tempItem.SearchPointType == SearchPointType.Base)
                {
                    selectPoint.CursorName = "No";
                }
                selectPoint.HideHeightOfToolTip = true;
                selectPoint.ToolTipText = "「部屋に配置する」が選択されていますが、部屋がありません。";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Removes marker shapes whose linked copied marker is not present in the drawing with the
        /// same ID and GUID. It returns true when any were removed.
        /// </summary>
        private bool RemoveCannotPasteMarkerShapes(CopyData copyData)
        {
            var entities = new DbEntities();
            foreach (DbEntity entity2 in copyData.Entities)
            {
                var marker = entity2 as IMarker;
                if ((marker != null) && marker.IsMarkerShape)
                {
                    var markerExists = false;
                    var linkageItem = entity2.GetLinkageItem("Marker");
                    if (linkageItem != null)
                    {
                        var key = linkageItem.ID;
                        var copiedMarker = (Marker)copyData.MarkerEntities.Find(key);
                        if (copiedMarker != null)
                        {
                            foreach (Marker marker3 in FindEntities(typeof(Marker)))
                            {
                                if ((marker3.ID == copiedMarker.ID) && (marker3.GUID == copiedMarker.GUID))
                                {
                                    markerExists = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!markerExists)
                    {
                        entities.Add(entity2);
                    }
                }
            }
            if (entities.Count > 0)
            {
                copyData.Entities.Remove(entities);
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 埋め込みイメージ情報を貼り付けのために最新化する
        /// </summary>
        private void EmbeddedImageInfoRemake(CopyData copyData)
        {

            // Keys are copied first because the loop adds and removes entries of the same
            // dictionary.
            var keys = new List<string>(copyData.EmbeddedImagesInfo.Keys);
            foreach (var fileName in keys)
            {
                var info = copyData.EmbeddedImagesInfo[fileName];

                var path = imageTemporaryFolder + @"\" + fileName + info.Extension;
                // Each image is registered from the temporary folder. When it comes back under
                // another name, the entry is re-keyed and every copied entity's image references
                // are renamed.
                var changedName = AddEmbeddedImageInfo(path, fileName);

                if (changedName != fileName)
                {
                    copyData.EmbeddedImagesInfo.Add(changedName, info);
                    copyData.EmbeddedImagesInfo.Remove(fileName);
                    foreach (var value in copyData.Entities)
                    {
                        if (value is Entity entity)
                        {
                            entity.ReplacedIdImageProperties(fileName, changedName);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The user's rotation from the context panel (planeMatrix) about the picked point. With
        /// the text lock on, texts keep their direction on the paper of the picked view.
        /// </summary>
        private RotateArg GetRotateMatrix(SelectedPoint point)
        {
            var arg = new RotateArg();
            arg.RotateMatrix = planeMatrix;
            arg.BasePoint = point.Point;
            if (textLock)
            {
                arg.TextLock = true;
                arg.EnabledTextLockMatrix = true;
                // Without a viewport the text-lock flags are still set, but no lock matrix is
                // given.
                if (point.Viewport != null)
                {
                    arg.TextLockMatrix = point.Viewport.ToPaperMatrix;
                }
            }
            return arg;
        }

        /// <summary>
        /// Billboard rotation: library entities, drawn on the XY plane, are turned about the picked
        /// point onto the plane of the picked view, so that they face it.
        /// </summary>
        private RotateArg GetRotate(SelectedPoint point)
        {
            var arg = new RotateArg();
            arg.BasePoint = point.Point;
            if (point.Viewport != null)
            {
                // Without a viewport only the base point is set, and the rotation matrix stays as
                // RotateArg created it.
                arg.RotateMatrix = Matrix.FromPlane(point.Viewport.Normal, point.Viewport.Vector);
            }
            return arg;
        }
    }
}
