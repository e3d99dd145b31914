/*
 * Runs an interactive command that places a connecting-port entity on a drawing. OnInitialize
 * builds the layer, design, connect-type, size and height panels and a point selector. As the
 * cursor moves, CreatePoint rebuilds a preview entity from the picked point and the panel values,
 * and OnSelectChangedPoint commits it once enough points are picked. Wire-type ports are committed
 * on the first click with fixed axes, while other types take a second click that sets the
 * direction. The entity field holds the uncommitted preview: any path that drops it calls
 * CancelUpdateEntities first, and a commit passes CheckParameters before FlushUpdateEntities.
 */
using System;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using System.Collections.Specialized;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Parts
{
    public class PartsConnectingPortCreate : Command
    {
        /// <summary>
        /// Layer key passed both to the layer panel at setup and to SetLayerInitial on each start.
        /// </summary>
        private const string LayerInitialKey = @"機器器具\接続口、有意点\";
        private PartsConnectingPortCreatePanel panel;
        private PartsConnectingPortCreateSizePanel panelSize;
        private PartsConnectingPortCreateHeightPanel panelHeight;
        private SelectPoint selectPoint;
        /// <summary>
        /// Preview entity built by CreatePoint; null when nothing is pending, and set back to null
        /// after every commit or cancel.
        /// </summary>
        private PartsConnectingPort entity;

        public PartsConnectingPortCreate()
        {
        }
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            AddLayerPanel(LayerPanelValueType.Layer, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.Line, true, true, true, false, true);
            panelHeight = new PartsConnectingPortCreateHeightPanel();

            var pnlSize = new PartsConnectingPortCreateSizePanel();
            // The connect panel gets the size panel so that switching connect type can save and
            // reload the size values for each type.
            var pnl = new PartsConnectingPortCreatePanel(pnlSize);
            panelSize = pnlSize;
            panel = pnl;
            AddPanel(panel, 20);
            AddPanel(panelSize, 20);
            // Changing the connect type rewrites the operation message, since wire ports take one
            // click and the other types take two.
            panel.CheckedChanged += CheckedChanged;
            panelHeight.SetFloorHeightSetting(FloorHeightSetting);
            AddPanel(panelHeight, 20);
            selectPoint = new SelectPoint();
            selectPoint.CheckLayerAndBaseFloor = true;
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.Axis1;
            return true;
        }

        public override void OnStart()
        {
            SetOperationMessage();
            SelectItem = selectPoint;
            SetLayerInitial(LayerInitialKey);
        }

        public override void OnEnd()
        {
            selectPoint.Clear();
        }

        /// <summary>
        /// Picked points and any preview are dropped, so picking starts over from the first click.
        /// </summary>
        public override void OnModeChanged()
        {
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }
        public override void OnEnter()
        {
            CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter ends the command only while no point has been picked, so it cannot drop a
            // half-placed port.
            status.Enabled = (selectPoint.Count == 0);
        }

        /// <summary>
        /// Back first cancels a pending preview. It then undoes the last committed port if this run
        /// has committed any, and with nothing committed it ends the command.
        /// </summary>
        public override void OnBack()
        {
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }

            if (FlushCount > 0)
            {
                Undo();
                entity = null;
            }
            else
            {
                CommandEnd();
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            CreatePoint(tempItem);
            Invalidate();
        }

        public override void OnLeavePoint()
        {
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        public override void OnSelectChangedPoint()
        {
            // With two points, the second fixes the direction from the first. The port is
            // validated and then either committed or rejected with the error list shown, and in
            // both cases selection resets for the next port.
            if (selectPoint.Count >= 2)
            {
                CreatePoint(selectPoint[1]);
                var errors = new StringCollection();
                if (entity.CheckParameters(errors))
                {
                    panelHeight.AddHeightHistory();
                    FlushUpdateEntities();
                }
                else
                {
                    Application.Message.Error(errors);
                    CancelUpdateEntities();
                }
                Invalidate();
                entity = null;
                selectPoint.Clear();
                selectPoint.SetBasePoint();
            }
            else if (selectPoint.Count == 1)
            {
                // Wire ports need no direction, so the first click alone commits the port.
                if(panel.IsElectricWire())
                {
                    CreatePoint(selectPoint[0]);
                    var errors = new StringCollection();
                    if (entity.CheckParameters(errors))
                    {
                        panelHeight.AddHeightHistory();
                        FlushUpdateEntities();
                    }
                    else
                    {
                        Application.Message.Error(errors);
                        CancelUpdateEntities();
                    }
                    Invalidate();
                    entity = null;
                    selectPoint.Clear();
                    selectPoint.SetBasePoint();
                }
                else
                {
                    // Other types keep the first click as the base point, so the second pick is
                    // measured from it.
                    var pt = selectPoint[selectPoint.Count - 1].Point;
                    selectPoint.SetBasePoint(pt);
                }
            }
            else
            {
                selectPoint.SetBasePoint();
                if (entity != null)
                {
                    CancelUpdateEntities();
                    entity = null;
                    Invalidate();
                }
            }
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        /// <summary>
        /// Fills the preview entity for the given cursor or picked point, creating it on first use
        /// and reusing it afterwards. Example: a first click at (0,0,0) and a cursor at (10,0,0)
        /// give base (0,0,0) and Vector (1,0,0).
        /// </summary>
        private void CreatePoint(SelectedPoint point)
        {
            if (entity == null)
            {
                entity = (PartsConnectingPort)CreateEntity(typeof(PartsConnectingPort));
            }
            var basePt = new Point();
            var vp = new Point();
            var yp = new Point();
            // With no point picked yet, or for wire ports, the port sits at the given point with
            // Vector along +Y and YVector along -X.
            if(selectPoint.Count == 0 || panel.IsElectricWire())
            {
                basePt = point.Point;
                vp = Point.YVector;
                yp = -Point.XVector;
            }
            else
            {
                basePt = selectPoint[0].Point;

                // A cursor on the base point gives no direction, so the entity keeps its previous
                // values.
                if (point.Point.IsNear(selectPoint[0].Point))
                {
                    return;
                }
                else
                {
                    vp = (point.Point - selectPoint[0].Point).UnitVector();
                    var vw = point.Viewport;
                    if (vw == null)
                    {
                        return;
                    }
                    var m = vw.ToPaperMatrix;
                    // The direction is carried into paper space to find the side direction as seen
                    // in that viewport.
                    yp = vp * m;

                    // A direction seen end-on in the viewport has no in-plane perpendicular, so -X
                    // is used instead.
                    if (yp.IsParallel(Point.ZVector))
                    {
                        yp = -Point.XVector;
                    }
                    else
                    {
                        // Otherwise the depth part is dropped, the vector is turned 90 degrees
                        // about Z in paper space and normalized, and the result is carried back to
                        // model space.
                        yp.Z = 0;
                        yp.RotateZ(90);
                        yp = yp.UnitVector();
                        var m2 = point.Viewport.ToModelMatrix;
                        yp *= m2;
                    }
                }
            }
            
            // When the height panel's height option is on, its base height replaces the picked Z.
            if(panelHeight.IsHeight)
            {
                basePt.Z = panelHeight.BaseHeight;
            }

            // The tooltip shows the floor-relative height text for the Z actually used.
            selectPoint.ToolTipText = panelHeight.GetFloorHeightText(basePt.Z);
            var vw1 = point.Viewport;
            var lt = point.Layout;
            entity.SetCommonMode(lt, vw1, DesignPanel.ModelMode);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.BasePoint = basePt;
            entity.Vector = vp;
            entity.YVector = yp;
            entity.ConnectingType = panel.ConnectType;
            entity.PurposeName = panel.PurposeName;
            entity.SizeCategory = panel.SizeCategory;
            entity.SizeList0 = panelSize.Size1;
            entity.SizeList1 = panelSize.Size2;
            entity.SizeList2 = panelSize.Size3;
            entity.PipeTypeName = panelSize.PipeTypeName;
            entity.InsertTypeName = panelSize.InsertTypeName;
            // The stored connect type name is looked up in the part attribute table from the size
            // panel's connect and canvas type names.
            entity.ConnectTypeName = Application.PartAttributeJudgeTable.GetConnectTypeNameByCanvasTypeName(panelSize.ConnectTypeName, panelSize.CanvasTypeName);
            entity.FlowDirection = StringConvert.ToEnum<PartsChainedItem.FlowDirections>(panelSize.FlowDirection);
            entity.InsertLength = panelSize.InsertLength;
            entity.Length = panelSize.Length; ;
            entity.ConnectScope = PartsChainedItem.ConnectScopes.None;
        }

        /// <summary>
        /// A None connect type leaves the current message as it is.
        /// </summary>
        private void SetOperationMessage()
        {
            var p = panel;
            if (p != null)
            {
                if (p.ConnectType == PartsConnectingPort.ConnectingTypes.None)
                {

                }
                else if (p.ConnectType == PartsConnectingPort.ConnectingTypes.ElectricWire)
                {
                    OperationMessage = "接続口の位置を指定します";
                }
                else
                {
                    OperationMessage = "接続口の位置、向きを指定します";
                }
            }
        }

        private void CheckedChanged(object sender, EventArgs e)
        {
            SetOperationMessage();
        }
    }
}
