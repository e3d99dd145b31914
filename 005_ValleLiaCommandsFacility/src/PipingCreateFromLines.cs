/*
 * Turns drawn route lines into pipe or duct containers, interactively. Model lines, two-point
 * polylines and arcs or ellipse arcs under 180 degrees count as route curves. OnStart collects all
 * texts and candidate curves and builds lookups from them: texts that parse as sizes, texts whose
 * string matches a purpose code (mapped to a layer), and one endpoint record per visible curve.
 * Each selection change can grow the selection through connected curves. Overlapping collinear
 * pieces are then merged, crossings trimmed, and the result grown into EntityChainTree graphs
 * whose parent and child links carry direction. RecreateRouteEntity clears each node, fills layer
 * and size from nearby texts or from the panels, applies alignment offsets and writes pending
 * containers; OnEnter commits them and OnBack cancels or undoes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using Line = ValleLia.Math.Line;
using Layer = ValleLia.Entities.Drawing.Layer;
using Arc = ValleLia.Entities.General.Arc;
using EllipseArc = ValleLia.Entities.General.EllipseArc;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
namespace ValleLia.Commands.Facility
{
    public partial class PipingCreateFromLines : FacilityCommand
    {
        #region enum
        /// <summary>
        /// Where a route node's layer or size came from. Panel is the default, set by the
        /// RouteAttribute constructor and again by ClearEntityChainTreeAttribute before each
        /// rebuild. Entity marks a value read from a text whose rectangle holds the segment. The
        /// Extended values mark values copied from such a node along unbranched runs. The SubSetID
        /// variants make ExtendedSizeAttribute copy PartsSubSetID as well as the size.
        /// </summary>
        private enum  ReferenceFlag
        {
            Panel,
            Entity,
            EntityAndSubSetID,
            ExtendedEntity,
            ExtendedEntityAndSubSetID
        }
        #endregion
        #region private class 
            /// <summary>
            /// Pairs a text's footprint rectangle on the drawing plane with the Size parsed from
            /// its string. SetTexToSizeList builds one per usable text for the pipe list, plus a
            /// converted copy for the duct list.
            /// </summary>
            private class TextToSizeAttribute
            {
                public Rectangle Rectangle;
                public Size Size;
                public TextToSizeAttribute()
                {
                    this.Size = new Size();
                }
                /// <summary>
                /// Derives the duct-mode entry from a pipe-mode entry. Three-value sizes return
                /// null and never reach the duct list. A two-value size becomes the rectangular
                /// category, with the first parsed value as W and the second as H. Any other size
                /// keeps its values and gets the spiral category. Example: a text reading 400x300
                /// is parsed as GasInside 400 and LiquidInside 300, and the copy made here gets W
                /// 400 and H 300.
                /// </summary>
                public TextToSizeAttribute GetDuctSize()
                {
                    if (true == this.Size.IsRefrigerantPipe3Category()) return null;
                    // A new attribute is returned, so the entry already stored in the pipe list
                    // keeps its own Size object and category.
                    var retAttribute = new TextToSizeAttribute();
                    retAttribute.Rectangle = this.Rectangle;
                    retAttribute.Size.Copy(this.Size);
                    if (true == this.Size.IsRefrigerantPipe2Category()) {
                        retAttribute.Size.Category = "矩形ダクト系";
                        retAttribute.Size.W = this.Size.GasInside;
                        retAttribute.Size.H = this.Size.LiquidInside;
                    } else {
                        retAttribute.Size.Category = "スパイラルダクト系";
                    }
                    return retAttribute;
                }
            }
            /// <summary>
            /// Footprint of a text whose string equals a purpose code, plus the layer chosen for
            /// that code and the layer's purpose and parts subset. Stored by text ID in
            /// texToLayerPipeDic or texToLayerDuctDic and read by AddLayerAttributeFromTextEntity
            /// and SpuitedEntityToLayer.
            /// </summary>
            private class TexToLayerAttribute
            {
                public Rectangle Rectangle;
                public uint LayerID;
                public uint PurposeID;
                public uint PartsSubSetID;
                public TexToLayerAttribute()
                {

                }
            }
            /// <summary>
            /// Per-node data for one route segment: its endpoints, the unit Vector and Length
            /// derived from them, where its layer and size came from, and the values used to draw
            /// it. Vector and Length are only refreshed by InfoUpdate, so any code that moves an
            /// endpoint must call it before Vector or Length is read.
            /// </summary>
            private class RouteAttribute
            {
                public bool IsArc;
                public Point SPoint;
                public Point EPoint;
                public Point Vector;
                public double Length;
                public ReferenceFlag ReferenceLayer;
                public uint LayerID;
                public uint PurposeID;
                public uint PartsSubSetID;
                public ReferenceFlag ReferenceSize;
                public Size Size;
                public Line CenterLine;
                /// <summary>
                /// True while CenterLine holds the segment as it was before the first Move since
                /// the last MoveCenterLine. Move and MoveCenterLine use it to save and restore
                /// exactly once.
                /// </summary>
                public bool isKeepCenterLine;

                /// <summary>
                /// Rebuilt from the current endpoints on every read, so it follows later edits;
                /// changing the returned Line does not change the node.
                /// </summary>
                public Line Line
                {
                    get
                    {
                        var ret = new Line(this.SPoint, this.EPoint);
                        return ret;
                    }
                }

                /// <summary>
                /// A new node starts with both references at Panel, so the propagation steps see it
                /// as not yet resolved.
                /// </summary>
                public RouteAttribute()
                {
                    this.Size = new Size();
                    this.ReferenceLayer = ReferenceFlag.Panel;
                    this.ReferenceSize = ReferenceFlag.Panel;
                    this.isKeepCenterLine = false;
                }
                /// <summary>
                /// Reverses the segment: swaps the endpoints and negates Vector, leaving Length as
                /// it is. CreateEntityChainTree uses it when a segment found at a node's start is
                /// hung as a sibling under that node's parent, so that it points away from the
                /// shared point.
                /// </summary>
                public void Swape()
                {
                    var keepPoint = this.SPoint;
                    this.SPoint = this.EPoint;
                    this.EPoint = keepPoint;
                    this.Vector *= -1.0;
                }
                /// <summary>
                /// Translates both endpoints. Only the first call since the last restore saves the
                /// original segment, so repeated moves add up while CenterLine keeps the unmoved
                /// position. Vector and Length are not recomputed here; a pure translation leaves
                /// them unchanged.
                /// </summary>
                public void Move(Point moveVector)
                {
                    if (false == this.isKeepCenterLine) {
                        this.isKeepCenterLine = true;
                        var cntr = new Line(this.SPoint, this.EPoint);
                        this.CenterLine = cntr;
                    }
                    this.SPoint += moveVector;
                    this.EPoint += moveVector;
                }
                /// <summary>
                /// Puts back the endpoints saved by the first Move, recomputes Vector and Length,
                /// and clears the flag. It does nothing when no Move happened.
                /// ClearEntityChainTreeAttribute calls it before each rebuild, so alignment offsets
                /// do not pile up from one rebuild to the next.
                /// </summary>
                public void MoveCenterLine()
                {
                    if (true == this.isKeepCenterLine) {
                        this.SPoint = this.CenterLine.S;
                        this.EPoint = this.CenterLine.E;
                        this.InfoUpdate();
                        this.isKeepCenterLine = false;
                    }
                }
                /// <summary>
                /// Vector is used for the parallel tests throughout the tree code and Length for
                /// the lengthen-only checks, so both must match the endpoints after every endpoint
                /// edit.
                /// </summary>
                public void InfoUpdate()
                {
                    this.Vector = (this.EPoint - this.SPoint).UnitVector();
                    this.Length = this.EPoint.Distance(this.SPoint);
                }
            }
            /// <summary>
            /// Node of a route graph. A child normally begins where its parent ends. Roots have a
            /// null Parent and are held in entityChainTreeList. Nodes are re-linked in place by
            /// CreateEntityChainTree, CorrectTo90DegreeBranch, SeparateOverLappingRoute and
            /// CreateRouteEntity, so each node must appear in exactly one Children list or be a
            /// root.
            /// </summary>
            private class EntityChainTree
            {
                public RouteAttribute Attribute;
                public EntityChainTree Parent;
                public List<EntityChainTree> Children;

                public EntityChainTree()
                {
                    this.Attribute = new RouteAttribute();
                    this.Parent = null;
                    this.Children = new List<EntityChainTree>();
                }
            }
            /// <summary>
            /// Planar endpoints of one candidate curve, plus the layer and pen color used by the
            /// mask filters in FindNearEntity. IsNearPointS and IsNearPointE mark ends already
            /// joined to another curve; joining and trimming treat those ends as fixed. The Keep
            /// fields hold an end's original position from the first time tolerance snapping moves
            /// it, so that ResetPoint can undo the snap.
            /// </summary>
            private class EntityToPointAttribute
            {
                public bool IsArc;
                public uint EntityID;
                public uint LayerID;
                public short PenColor;
                public bool IsNearPointS;
                public bool IsNearPointE;
                public Point SPoint;
                public Point EPoint;
                public Point Vector;
                public Point KeepSPoint;
                public Point KeepEPoint;
                public bool IsKeepSPoint;
                public bool IsKeepEPoint;
                public EntityToPointAttribute()
                {
                    this.IsKeepSPoint = false;
                    this.IsKeepEPoint = false;
                }
                /// <summary>
                /// True only when both ends are joined; the trimming passes skip such curves
                /// because they have no free end to move.
                /// </summary>
                public bool IsNearPoint()
                {
                    if (this.IsNearPointS == true && this.IsNearPointE == true)
                        return true;
                    else
                        return false;
                }
                /// <summary>
                /// The original is saved only on the first change since the last ResetPoint, so a
                /// second snap cannot overwrite it with an already snapped position.
                /// </summary>
                public void SetSPoint(Point point)
                {
                    if (false == this.IsKeepSPoint) {
                        this.KeepSPoint = this.SPoint;
                        this.IsKeepSPoint = true;
                    }
                    this.SPoint = point;
                }
                /// <summary>
                /// Same rule as SetSPoint, for the end point.
                /// </summary>
                public void SetEPoint(Point point)
                {
                    if (false == this.IsKeepEPoint) {
                        this.KeepEPoint = this.EPoint;
                        this.IsKeepEPoint = true;
                    }
                    this.EPoint = point;
                }

                /// <summary>
                /// Restores only the ends that were changed and clears their flags.
                /// ResetRouteEntityToPointList calls it on every cached record when the expansion
                /// settings change, before the selection is grown again.
                /// </summary>
                public void ResetPoint()
                {
                    if (true == this.IsKeepSPoint) {
                        this.SPoint = this.KeepSPoint;
                        this.IsKeepSPoint = false;
                    }
                    if (true == this.IsKeepEPoint) {
                        this.EPoint = this.KeepEPoint;
                        this.IsKeepEPoint = false;
                    }
                }
            }
        #endregion
        #region private fielda
        /// <summary>
        /// The three panels are created in OnInitialize and read on every rebuild: the size and
        /// subset panel, the height and vertical alignment panel, and the expansion panel that
        /// controls automatic selection, tolerance, masks and horizontal alignment.
        /// </summary>
        private PipingCreatePanel panel = null;
        private PipingCreateSettingPanel heightPanel = null;
        private PipingCreateFromLinesExpansionPanel expansionPanel = null;
        private SelectEntity selectEntity = null;
        /// <summary>
        /// 0 is pipe mode; 1 is duct mode, chosen by a "Duct" argument at index 3 of cmd or later
        /// by the panel's pipe or duct choice. It selects the text-to-layer dictionary, the parse
        /// rules in GetSizeFromText and the duct-only steps in container creation.
        /// </summary>
        private int materialMode;
        /// <summary>
        /// All Text entities, and all line, polyline, arc and ellipse-arc entities in the document,
        /// gathered once in OnStart. The lazily built lookups below are made from them.
        /// </summary>
        private DbEntities textEntities = null;
        private DbEntities targetEntities = null;
        /// <summary>
        /// Endpoint records for every candidate curve drawn in the current viewport. Null means not
        /// built yet, and SetRouteEntityToPointList builds it only once. FindNearEntity searches it
        /// and can move its records' ends by tolerance snapping; ResetRouteEntityToPointList undoes
        /// those moves.
        /// </summary>
        private List<EntityToPointAttribute> routeEntityToPointList = null;
        /// <summary>
        /// Built together, once per run. The duct list holds converted copies of the pipe entries
        /// and leaves out three-value sizes.
        /// </summary>
        private List<TextToSizeAttribute> texToSizePipeList = null;
        private List<TextToSizeAttribute> texToSizeDuctList = null;
        /// <summary>
        /// Text ID to layer data, one dictionary per material mode. SetWorkingData builds both so
        /// that switching mode needs no rebuild.
        /// </summary>
        private Dictionary<uint, TexToLayerAttribute> texToLayerPipeDic = null;
        private Dictionary<uint, TexToLayerAttribute> texToLayerDuctDic = null;
        /// <summary>
        /// Roots of the current route graphs. It is null before OnStart, which RecreateRouteEntity
        /// treats as nothing to draw; CreateRouteEntity may add roots to it when a node fails and
        /// is detached.
        /// </summary>
        private List<EntityChainTree> entityChainTreeList = null;
        /// <summary>
        /// Both are in model units. GetRealLengthFromExpansionPanel divides them by the viewport
        /// scale when the panel gives paper values. A toleranceLength of 0 turns every tolerance
        /// branch off through IsToleranceCheck.
        /// </summary>
        private double toleranceLength = 0.0;
        private double minLength = 0.0;
        /// <summary>
        /// Subset IDs resolved in OnStart for the rectangular and spiral duct categories;
        /// IsValidSizeOfPartsSubSet falls back to them when the chosen subset has the wrong duct
        /// shape.
        /// </summary>
        private uint rectMetalDuctPartsSubSetID = 0;
        private uint spiralDuctPartsSubSetID = 0;
        /// <summary>
        /// Last entries of the Duct_WH and Duct_Phi value lists. Texts whose MaxSize exceeds the
        /// first are not treated as size labels, and the second is the limit for circular duct
        /// sizes.
        /// </summary>
        private double maxSizeDuctWH = 0.0;
        private double maxSizeDuctPhi = 0.0;
        /// <summary>
        /// Selection count seen by the last ExtendedSelection. A smaller current count means the
        /// user removed items, which takes the pruning path instead of expansion.
        /// </summary>
        private int selectEntityCount = 0;
        /// <summary>
        /// One list of entity IDs per user pick, as picked before expansion. ExpansionChanged
        /// replays these picks, and ExtendedSelection prunes IDs that have left the selection.
        /// </summary>
        private List<List<uint>> backupSelectEntityIDsList = null;
        /// <summary>
        /// The NgOverLap preference as it was when the command started; OnEnd writes it back.
        /// </summary>
        private bool backupNgOverLap = false;

        #endregion
        #region public method
        public PipingCreateFromLines()
        {

        }
        #endregion
        #region public property

        /// <summary>
        /// When false, ExtendedSelection keeps the selection exactly as picked and no curves are
        /// added.
        /// </summary>
        public bool IsPanelPointCheck => this.expansionPanel.IsExpansion;
        /// <summary>
        /// Gap bridging needs both expansion on and a positive tolerance. With tolerance 0, the gap
        /// branches in JoinStraightLine, TrimCrossLine, FindNearEntity and SetEntityChainTree are
        /// all skipped.
        /// </summary>
        public bool IsToleranceCheck
        {
            get
            {
                if ((true == this.expansionPanel.IsExpansion) && (this.ToleranceLength > 0))
                    return true;
                else
                    return false;
            }
        }
        public double ToleranceLength => this.toleranceLength;
        public double MinLength => this.minLength;
        /// <summary>
        /// The two auto flags control whether RecreateRouteEntity reads layers and sizes from
        /// texts; the two mask flags restrict FindNearEntity to curves sharing the key curve's
        /// layer or pen color.
        /// </summary>
        public bool IsPanelAutoLayer => this.expansionPanel.IsDrawingLayer;
        public bool IsPanelAutoSize => this.expansionPanel.IsDrawingPenColor;
        public bool IsPanelMaskLayer => this.expansionPanel.MaskLayer;
        public bool IsPanelMaskPenColor => this.expansionPanel.MaskPenColor;


        #endregion

        #region public override method
        /// <summary>
        /// Resets every cached lookup to null so OnStart and SetWorkingData rebuild them, clears
        /// the selection passed in, creates the panels and wires their events. The size and subset
        /// panel is given its subset order, refrigerant size list and all PartsSubSet entities
        /// before it is shown. Always returns true.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.entityChainTreeList = null;
            this.texToSizePipeList = null;
            this.texToSizeDuctList = null;
            this.texToLayerPipeDic = null;
            this.texToLayerDuctDic = null;
            this.routeEntityToPointList = null;
            this.selectEntityCount = 0;
            this.textEntities = new DbEntities();
            this.targetEntities = new DbEntities();
            selectEntity.Clear();
            this.selectEntity = selectEntity;

            // Selection is handled by this command through OnSelectingEntity and
            // OnSelectChangedEntity, and group selection is turned off so each pick stays its own
            // group.
            selectEntity.SelectMode = SelectEntity.SelectModeFlags.SelectNoSelect;
            this.selectEntity.EnabledSelectGroup = false;



            this.materialMode = 0;
            // Only an exact "Duct" at index 3 switches to duct mode; shorter argument lists or any
            // other value keep pipe mode.
            if (3 < cmd.Length) {
                if (cmd[3] == "Duct") {
                    this.materialMode = 1;
                }
            }


            int textMaterialMode = this.materialMode;
            var p = new PipingCreatePanel(textMaterialMode, 2, false, this.ArticleMarkSetting);
            this.panel = p;

            PartsSubSetOrder subsetOrder = new PartsSubSetOrder();
            subsetOrder.Load(this.DocumentSettings);
            p.SetPartsSubSetOrder(subsetOrder);

            p.SetRefrigerantPipeSizeList(this.RefrigerantSizeSetting);


            p.AddPartsSubSetComboBox(this.FindEntities(typeof(PartsSubSet)));



            var p1 = new PipingCreateSettingPanel(0, this.FloorHeightSetting, this.Settings, false, true);
            this.heightPanel = p1;
            p1.UseConnectHeight = false;



            this.AddPanel(p, 20);
            p.PartsSubSetConfigureButtonClick += this.PartsSubSetConfigureButtonClick;
            p.RefrigerantPipeSizeConfigureButtonClick += this.RefrigerantSizeSettingConfigureButtonClick;
            p.SpoitButtonClick += this.PanelSpoitButtonClick;
            p.PartsSubSetSelectedChanged += this.PartsSubSetSelectedChanged;
            p.SizeTextChanged += this.PanelChanged;
            p.SingleModeChanged += this.SingleModeChanged;
            p.PipeOrDuctSelectedChanged += this.PipeOrDuctSelectedChanged;

            // The layer panel's single mode mirrors the size panel's SingleMode. The same sync is
            // repeated in SingleModeChanged and PipeOrDuctSelectedChanged, because the layer panel
            // can be replaced.
            this.AddFacilityLayerPanel(this.materialMode, (string)null);

            if (null != this.LayerPanel) {
                this.LayerPanel.SingleMode = (PipingCreatePanel.SingleModeFlag.Single == p.SingleMode) ? true : false;
            }
            this.AddPanel(this.heightPanel, 20);
            p1.HeightTextChanged += this.PanelChanged;
            p1.VerticalAlignmentChanged += this.PanelChanged;
            p1.BaseFloorComboBoxSelectedChanged += this.PanelChanged;
            p1.SpoitButtonClick += this.HeightPanelSpoitButtonClick;



            var p2 = new PipingCreateFromLinesExpansionPanel(this.materialMode);
            this.expansionPanel = p2;
            this.AddPanel(p2, 20);
            p2.ExpansionChanged += this.ExpansionChanged;
            p2.GetDrawingChanged += this.PanelChanged;
            p2.AlignmentChanged += this.PanelChanged;

            // Read here without a viewport. GetRealLengthFromExpansionPanel recomputes both,
            // converting paper values by scale, when working data is first built and whenever the
            // expansion settings change.
            this.toleranceLength = this.expansionPanel.GetRealExpandedLntervalParameters();
            this.minLength = this.expansionPanel.GetRealMinLangthParameters();

            return true;
        }
        /// <summary>
        /// Saves and turns off the NgOverLap preference for the run, creates the per-run lists,
        /// resolves the duct subsets and size limits, gathers texts and candidate curves, then
        /// builds the working lookups. The preference is restored in OnEnd.
        /// </summary>
        public override void OnStart()
        {
            string preferenceKey = "StaticSettings.Facility.NgOverLap";
            this.backupNgOverLap = this.DrawingSettings.GetBoolean(preferenceKey, true);
            preferenceKey = "StaticSettings.Facility.NgOverLap";
            this.DrawingSettings.set_Boolean(preferenceKey, false);

            this.entityChainTreeList = new List<EntityChainTree>();
            this.backupSelectEntityIDsList = new List<List<uint>>();

            this.SelectItem = this.selectEntity;
            this.OperationMessage = "経路を示す線を選択します。";

            PartsSubSetOrder subsetOrder = new PartsSubSetOrder();
            subsetOrder.Load(this.DocumentSettings);
            var subsetEntities = this.FindEntities(typeof(PartsSubSet));

            // Subset lookups by category name; these IDs are used only in duct mode by
            // IsValidSizeOfPartsSubSet.
            this.rectMetalDuctPartsSubSetID = Container.GetSubsetToSizeCategory(subsetEntities, subsetOrder, "矩形ダクト系", 0);
            this.spiralDuctPartsSubSetID = Container.GetSubsetToSizeCategory(subsetEntities, subsetOrder, "スパイラルダクト系", 1);

            string valueListName = "Duct_WH";
            // The last value of each list is used as the maximum, so the lists are read as
            // ascending. An empty list would give an index of -1 and throw.
            string[] vs = Application.ValueLists[valueListName].GetValueArray();
            this.maxSizeDuctWH = StringConvert.ToDouble(vs[vs.Length - 1]);
            valueListName = "Duct_Phi";
            vs = Application.ValueLists[valueListName].GetValueArray();
            this.maxSizeDuctPhi = StringConvert.ToDouble(vs[vs.Length - 1]);


            // Texts are the source for sizes and layer codes; lines, polylines, arcs and ellipse
            // arcs are the route candidates. GetRouteEntityToPoint filters the candidates further.
            this.textEntities = this.FindEntities(typeof(Text));
            this.targetEntities = this.FindEntities(typeof(ValleLia.Entities.General.Line));
            this.targetEntities.Add(this.FindEntities(typeof(Polyline)));
            this.targetEntities.Add(this.FindEntities(typeof(Arc)));
            this.targetEntities.Add(this.FindEntities(typeof(EllipseArc)));
            // Needs CurrentViewport and does nothing without one; OnSelectChangedEntity calls it
            // again, so the lookups are built once a viewport exists.
            this.SetWorkingData();
        }

        /// <summary>
        /// Puts the saved NgOverLap value back, then clears the selection and the preview labels.
        /// </summary>
        public override void OnEnd()
        {
            string preferenceKey = "StaticSettings.Facility.NgOverLap";
            bool b = this.backupNgOverLap;
            this.DrawingSettings.set_Boolean(preferenceKey, b);

            this.selectEntity.Clear();
            this.ClearRubberItem();
        }

        /// <summary>
        /// With a selection, warns about hidden layers or floors, commits the pending containers,
        /// stores the subset for the current layer key, and clears selection, picks and trees for
        /// the next route. With no selection, Enter ends the command.
        /// </summary>
        public override void OnEnter()
        {
            if (0 < this.selectEntity.Count) {
                // The layer IDs are read from the trees before they are cleared a few lines below,
                // so this must run first.
                this.CheckLayersAndShowWarning(this.GetLayerIDList());
                this.FlushUpdateEntities();

                this.SavePartsSubSetID();
                this.selectEntityCount = 0;
                this.backupSelectEntityIDsList.Clear();
                this.entityChainTreeList.Clear();
                this.selectEntity.Clear();
                this.ClearRubberItem();
            } else {
                this.CommandEnd();
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// Pending containers are always dropped first. If anything was committed in this run, the
        /// last commit is undone; otherwise Back ends the command.
        /// </summary>
        public override void OnBack()
        {
            this.CancelUpdateEntities();
            if (0 < this.FlushCount) {
                this.Undo();
            } else {
                this.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        /// <summary>
        /// Only curves for which GetRouteEntityToPoint builds a record can be picked: model-space
        /// lines, two-point polylines, arcs under 180 degrees, and nothing with coincident ends.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            if (null == this.GetRouteEntityToPoint(entity))
                return false;
            else
                return true;
        }


        /// <summary>
        /// Working data must exist before the selection is grown and trees are built, because both
        /// read routeEntityToPointList.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            SetWorkingData();
            SelectChangedEntity(false);
        }

        /// <summary>
        /// The context panel wraps the same panel instances, so changes made there raise the same
        /// events as the docked panels.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            PipingCreatePanel panel1 = this.panel;
            PipingCreateSettingPanel panel2 = this.heightPanel;
            PipingCreateFromLinesExpansionPanel panel3 = this.expansionPanel;
            var contextPanel = new PipingCreateFromLinesContextPanel(panel1, panel2, panel3, this.LayerPanel, 0); ;

            contextPanel.IntervalButtonUpper += this.Context_IntervalButtonUpper;
            contextPanel.IntervalButtonDown += this.Context_IntervalButtonDown;
            contextPanel.RefrigerantPipeSizeflatButtonClick += this.RefrigerantSizeSettingConfigureButtonClick;

            contextForm.Panel = contextPanel;
        }

        /// <summary>
        /// When the chosen layer has a purpose, the panel's auto single-mode text is cleared and
        /// the layer name is shown. Then the subset is chosen: the one stored for this layer key if
        /// it still exists, otherwise the layer's own. If that differs from the panel's subset it
        /// is assigned to the panel; otherwise the route is rebuilt here.
        /// </summary>
        public override void OnLayerChanged()
        {
            {
                Purpose purpose = null;
                uint purposeID = this.GetLayerPurposeID();
                if (0 != purposeID) {
                    purpose = this.FindEntity(purposeID) as Purpose;
                }
                if (null != purpose) {
                    this.panel.SetAutoSingleModeText("");
                    var layer = this.Layers.FindLayer(this.GetSelectedLayerID());
                    if (null != layer) {
                        this.panel.LayerName = layer.Name;
                    } else {
                        this.panel.LayerName = "";
                    }
                }
            }

            uint partsSubSetID = this.LoadPartsSubSetID();
            // A stored ID of 0, or one whose entity was deleted, falls back to the layer's subset.
            if (partsSubSetID == 0 || null == this.FindEntity(partsSubSetID)) {
                partsSubSetID = this.GetLayerPartsSubSetID();
            }
            if (0 != partsSubSetID && this.panel.PartsSubSetID != partsSubSetID) {
                this.panel.PartsSubSetID = partsSubSetID;
            } else {
                this.RecreateRouteEntity(false);
            }
        }
        /// <summary>
        /// Only Text entities can be picked with the eyedropper.
        /// </summary>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            return IsSpuitingEntity(entity);
        }
        /// <summary>
        /// The key tells which panel started the eyedropper; the matching button is unchecked after
        /// the pick is applied.
        /// </summary>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            if ("SpuitTextToLayer" == key) {
                SpuitedEntityToLayer(entity);
                this.LayerPanel.SpuitButtonChecked = false;
            } else if ("SpuitTextToSize" == key) {
                SpuitedEntityToSize(entity);
                this.panel.SpoitButtonChecked = false;
            } else if ("SpuitTextToHeight" == key) {
                SpuitedEntityToHeight(entity);
                this.heightPanel.SpoitButtonChecked = false;
            }
        }

        /// <summary>
        /// Cancelling only unchecks the button of the panel that started the eyedropper.
        /// </summary>
        public override void OnCancelSpuitEntity(string key)
        {
            if ("SpuitTextToLayer" == key) {
                this.LayerPanel.SpuitButtonChecked = false;
            } else if ("SpuitTextToSize" == key) {
                this.panel.SpoitButtonChecked = false;
            } else if ("SpuitTextToHeight" == key) {
                this.heightPanel.SpoitButtonChecked = false;
            }
        }
        #endregion
        #region public override method
        /// <summary>
        /// Toggles the layer eyedropper: a second press while it is checked cancels it.
        /// </summary>
        public override void StartSpuitLayer()
        {
            if (this.LayerPanel.SpuitButtonChecked) {
                this.CancelSpuit();
                this.LayerPanel.SpuitButtonChecked = false;
            } else {
                this.StartSpuit("SpuitTextToLayer", "参照する要素を選択します", null);
                this.LayerPanel.SpuitButtonChecked = true;
            }
        }
        #endregion
        #region private method
        #region Event

        /// <summary>
        /// Pending route containers are dropped before the dialog opens. On OK, the dialog's
        /// changes are committed, the combo box is refilled, the chosen ID is selected and the
        /// subset order is reloaded. On cancel, anything the dialog left pending is dropped again.
        /// </summary>
        private void PartsSubSetConfigureButtonClick(object sender, EventArgs e)
        {
            this.CancelUpdateEntities();
            uint partsSubSetID = this.panel.PartsSubSetID;
            if (this.PartsSubSetConfigure(Application.MainForm, ref partsSubSetID)) {
                this.FlushUpdateEntities();
                this.panel.ClearPartsSubSetComboBox();
                this.panel.AddPartsSubSetComboBox(this.FindEntities(typeof(PartsSubSet)));
                this.panel.PartsSubSetID = partsSubSetID;

                PartsSubSetOrder subsetOrder = new PartsSubSetOrder();
                subsetOrder.Load(this.DocumentSettings);
                this.panel.SetPartsSubSetOrder(subsetOrder);
            } else {
                this.CancelUpdateEntities();
            }
        }

        /// <summary>
        /// Drops the pending preview, lets the user edit refrigerant sizes, then gives the panel
        /// the new list.
        /// </summary>
        private void RefrigerantSizeSettingConfigureButtonClick(object sender, EventArgs e)
        {
            this.CancelUpdateEntities();
            this.RefrigerantSizeSettingConfigure(this.panel);
            this.panel.SetRefrigerantPipeSizeList(this.RefrigerantSizeSetting);
        }

        /// <summary>
        /// Toggles the size eyedropper; the picked text goes to SpuitedEntityToSize.
        /// </summary>
        private void PanelSpoitButtonClick(object sender, EventArgs e)
        {
            if (this.panel.SpoitButtonChecked) {
                this.CancelSpuit();
                this.panel.SpoitButtonChecked = false;
            } else {
                this.StartSpuit("SpuitTextToSize", "参照する要素を選択します", null);
                this.panel.SpoitButtonChecked = true;
            }
        }

        /// <summary>
        /// Toggles the height eyedropper; the picked text goes to SpuitedEntityToHeight.
        /// </summary>
        private void HeightPanelSpoitButtonClick(object sender, EventArgs e)
        {
            if (this.heightPanel.SpoitButtonChecked) {
                this.CancelSpuit();
                this.heightPanel.SpoitButtonChecked = false;
            } else {
                this.StartSpuit("SpuitTextToHeight", "参照する要素を選択します", null);
                this.heightPanel.SpoitButtonChecked = true;
            }
        }
        /// <summary>
        /// Refills the subset combo box for the new material, adopts the panel's mode and replaces
        /// the layer panel with one for that mode. Both text-to-layer dictionaries were already
        /// built in SetWorkingData, so no lookup is rebuilt here.
        /// </summary>
        private void PipeOrDuctSelectedChanged(object sender, EventArgs e)
        {
            this.panel.ResetPartsSubSetComboBox(this.FindEntities(typeof(PartsSubSet)));
            this.materialMode = this.panel.MaterialMode;

            this.RemovePanel(this.LayerPanel);
            this.AddFacilityLayerPanel(this.materialMode, default(Command.SubMaterialMode), null, false, true);
            if (null != this.LayerPanel) {
                this.LayerPanel.SingleMode = (PipingCreatePanel.SingleModeFlag.Single == this.panel.SingleMode) ? true : false;
            }
        }

        /// <summary>
        /// Keeps the layer panel's single mode in step with the size panel, then redraws, because
        /// CreateCommonAttribute reads SingleMode.
        /// </summary>
        private void SingleModeChanged(object sender, UserOperationEventArgs e)
        {
            if (null != this.LayerPanel) {
                this.LayerPanel.SingleMode = (PipingCreatePanel.SingleModeFlag.Single == this.panel.SingleMode) ? true : false;
            }
            this.RecreateRouteEntity(false);
        }
        /// <summary>
        /// Works out the size choices for the selected subset and gives the panel one, two or three
        /// size inputs. It may reset vertical alignment when the category group changes, then
        /// redraws. Nothing happens when the panel's subset ID finds no PartsSubSet.
        /// </summary>
        private void PartsSubSetSelectedChanged(object sender, EventArgs e)
        {
            string categoryName = null;
            var partsSubset = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;
            if (null != partsSubset) {
                string pattern = "";
                // pattern is only passed to the two-input SetSizeList calls, together with the
                // busduct size list.
                if (true == partsSubset.IsElBusduct()) {
                    var sizeTable = Application.SizeTable;
                    pattern = "KYTEC";
                    if (true == partsSubset.IsElSchneiderBusduct()) {
                        pattern = "SCHNEIDER";
                    }
                }
                categoryName = string.Empty;
                var keepSizeType = this.panel.SizeType;
                bool push2Valid = false;
                bool push3Valid = false;
                List<string> sizeList = null;
                List<string> wVL = null;
                List<string> hVL = null;
                List<BusductSizeInfo> bsList = null;

                // The category comes from the subset itself. Failing that, an electric subset with
                // pipes uses its first pipe's size type.
                if (true == partsSubset.GetSizeCategory(ref categoryName)) {
                    if (false == string.IsNullOrEmpty(categoryName)) {
                        SizeList sizeTypeList = Application.SizeTable.get_SizeLists(categoryName);
                        if (null != sizeTypeList) {
                            // Each flag becomes true only when the matching label of the size list
                            // is empty; if no size list is found, both stay false.
                            push2Valid = (!string.IsNullOrEmpty(sizeTypeList.Label2)) ? push2Valid : true;
                            push3Valid = (!string.IsNullOrEmpty(sizeTypeList.Label5)) ? push3Valid : true;
                        }

                        // Pipe types use the subset's own sizes. Other types use the busduct list
                        // when there is one, the size table for everything but racks, ducts and
                        // laceways, and separate W and H value lists for those three.
                        if (true == Size.IsPipeType(Size.GetSizeType(categoryName))) {
                            sizeList = partsSubset.GetSizeAll();
                        } else {
                            if (true == partsSubset.HasBusductSizeList()) {
                                bsList = partsSubset.GetBusductSizeList();
                                sizeList = new List<string>();
                                // Widths and heights go into one list and duplicates are removed.
                                // Example: sizes 100x50 and 200x50 give 100, 50, 200.
                                foreach (BusductSizeInfo bs in bsList) {
                                    var w = bs.Width;
                                    sizeList.Add(w.ToString());
                                    var h = bs.Height;
                                    sizeList.Add(h.ToString());
                                }
                                sizeList = sizeList.Distinct().ToList();
                            }
                            else if (false == partsSubset.IsElRack() && false == partsSubset.IsElDuct() && false == partsSubset.IsElLaceway()) {
                                sizeList = Application.SizeTable.GetSizeList(categoryName);
                            } else {
                                var wValList = new ValueList();
                                var hValList = new ValueList();
                                if (true == partsSubset.IsElRack()) {
                                    string keyName = "ElRack_W";
                                    wValList.AddRange(Application.ValueLists[keyName]);
                                    keyName = "ElRack_H";
                                    hValList.AddRange(Application.ValueLists[keyName]);
                                } else if (true == partsSubset.IsElDuct()) {
                                    string keyName = "ElDuct_W";
                                    wValList.AddRange(Application.ValueLists[keyName]);
                                    keyName = "ElDuct_H";
                                    hValList.AddRange(Application.ValueLists[keyName]);
                                } else {
                                    string keyName = "ElLaceway_W";
                                    wValList.AddRange(Application.ValueLists[keyName]);
                                    keyName = "ElLaceway_H";
                                    hValList.AddRange(Application.ValueLists[keyName]);
                                }
                                wVL = new List<string>();
                                if (0 < wValList.Count) {
                                    foreach (ValueListItem item in wValList) {
                                        wVL.Add(item.Name);
                                    }
                                }
                                hVL = new List<string>();
                                if (0 < hValList.Count) {
                                    foreach (ValueListItem item in hValList) {
                                        hVL.Add(item.Name);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (true == partsSubset.IsElectric() && null != partsSubset.Pipes && 0 < partsSubset.Pipes.Count) {
                    categoryName = partsSubset.Pipes[0].GetSizeType();
                    if (false == string.IsNullOrEmpty(categoryName)) {
                        SizeList sizeTypeList = Application.SizeTable.get_SizeLists(categoryName);
                        if (null != sizeTypeList) {
                            push2Valid = (!string.IsNullOrEmpty(sizeTypeList.Label2)) ? push2Valid : true;
                            push3Valid = (!string.IsNullOrEmpty(sizeTypeList.Label5)) ? push3Valid : true;
                        }
                        sizeList = Application.SizeTable.GetSizeList(categoryName);
                    }
                }
                if (null == sizeList) sizeList = new List<string>();
                // An empty list becomes a single "0", so the panel always has at least one entry.
                if (0 == sizeList.Count) sizeList.Add("0");

                // Label5 set (or no size list) gives three inputs sharing one list; Label5 empty
                // with Label2 set gives two inputs; both empty gives one. Example: a list with
                // Label2 filled and Label5 empty takes the middle branch.
                if (false == push3Valid) {
                    this.panel.SetSizeList(sizeList, sizeList, sizeList, categoryName);
                } else if (false == push2Valid) {
                    if (null != wVL && null != hVL) {
                        this.panel.SetSizeList(wVL, hVL, null, categoryName, pattern, bsList);
                    } else {
                        this.panel.SetSizeList(sizeList, sizeList, null, categoryName, pattern, bsList);
                    }
                } else {
                    this.panel.SetSizeList(sizeList, null, null, categoryName);
                }

                // Vertical alignment is reset only when the category moves into or out of the
                // rectangular duct group or the electric group, or when there was no previous
                // type, so a user's choice survives changes within one group.
                if (null != this.heightPanel &&
                    ((Size.IsRectDuctCategory(keepSizeType) && !Size.IsRectDuctCategory(categoryName)) ||
                    (!Size.IsRectDuctCategory(keepSizeType) && Size.IsRectDuctCategory(categoryName)) ||
                    (Size.IsElCategory(keepSizeType) && !Size.IsElCategory(categoryName)) ||
                    (!Size.IsElCategory(keepSizeType) && Size.IsElCategory(categoryName)) ||
                    string.IsNullOrEmpty(keepSizeType))) {
                    // Electric pipe and cable-pipe categories take the same value as ordinary
                    // pipes; rectangular and cardboard ducts and other electric categories take
                    // the other.
                    if (!Size.IsRectDuctCategory(categoryName) && !Size.IsRectCardboardDuctCategory(categoryName)
                        && (!Size.IsElCategory(categoryName) || Size.IsElPipeCategory(categoryName) || Size.IsElCablePipeCategory(categoryName))) {
                        this.heightPanel.VerticalAlignment = 0;
                    } else {
                        this.heightPanel.VerticalAlignment = 2;
                    }
                }

                this.RecreateRouteEntity(false);
            }
        }
        /// <summary>
        /// Any height, alignment, floor, size-text or drawing-option change redraws the route
        /// without a progress bar.
        /// </summary>
        private void PanelChanged(object sender, EventArgs e)
        {
            this.RecreateRouteEntity(false);
        }
        /// <summary>
        /// Recomputes the lengths, undoes earlier tolerance snaps on the cached records, replays
        /// every saved pick as its own selection group, then grows all groups again with reSelect
        /// true.
        /// </summary>
        private void ExpansionChanged(object sender, EventArgs e)
        {

            this.GetRealLengthFromExpansionPanel();
            this.ResetRouteEntityToPointList();

            if (0 < this.backupSelectEntityIDsList.Count) {
                this.selectEntity.Clear();
                var selectEntityIDs = new List<uint>();
                foreach (List<uint> idList in this.backupSelectEntityIDsList) {
                    var dbEntities = new DbEntities();
                    foreach (uint id in idList) {
                        dbEntities.Add(this.FindEntity(id));
                    }
                    this.selectEntity.Add(dbEntities);
                }
            }

            this.SelectChangedEntity(true);
        }
        /// <summary>
        /// The context panel's interval buttons call the height panel's own up and down handlers.
        /// </summary>
        private void Context_IntervalButtonUpper(object sender, EventArgs e)
        {
            this.heightPanel.FlatButtonUp_ButtonClick(null, null);
        }

        private void Context_IntervalButtonDown(object sender, EventArgs e)
        {
            this.heightPanel.FlatButtonDn_ButtonClick(null, null);
        }

        #endregion Event
        /// <summary>
        /// Exact type match, so types derived from Text are not accepted.
        /// </summary>
        private bool IsSpuitingEntity(DbEntity entity)
        {
            return (typeof(Text) == entity.GetType()) ? true : false;
        }
        /// <summary>
        /// Parses the picked text as a pipe size, then maps it onto the panel's current category;
        /// unparsable text leaves the panel unchanged.
        /// </summary>
        private void SpuitedEntityToSize(DbEntity entity)
        {
            if (entity is Text text) {
                Size size = this.GetSizeFromText(text.String, false);
                if (null == size) return;
                this.SetSize(size);
            }
        }
        private void SpuitedEntityToHeight(DbEntity entity)
        {
            if (entity is Text text) {
                double height = StringConvert.ToDouble(text.String);
                // A zero result is accepted only when the text is literally "0" or "0.0"; other
                // strings that convert to zero leave the height unchanged.
                if (0.0 == height && text.String != "0" && text.String != "0.0") return;
                this.heightPanel.RouteHeight = height;
            }
        }
        /// <summary>
        /// Looks up the picked text in the dictionary for the current mode. The layer is applied
        /// only when that text maps to an existing layer whose purpose is in the layer panel's
        /// purpose mask.
        /// </summary>
        private void SpuitedEntityToLayer(DbEntity entity)
        {
            if (entity is Text text) {
                Dictionary<uint, TexToLayerAttribute> atributes = null;
                if (0 == this.materialMode) {
                    atributes = this.texToLayerPipeDic;
                } else {
                    atributes = this.texToLayerDuctDic;
                }
                if (false == atributes.ContainsKey(text.ID)) return;

                var attribute = atributes[text.ID];
                uint layerID = attribute.LayerID;
                var layer = this.Layers.FindLayer(layerID);
                if (null != layer && null != this.LayerPanel.PurposeMask) {
                    uint purposeID = layer.PurposeID;
                    if (true == this.LayerPanel.PurposeMask.Contains(purposeID)) {
                        this.SetLayer(attribute.LayerID);
                    }
                }
            }
        }
        /// <summary>
        /// Converts the expansion panel's interval and minimum length to model units. Paper values
        /// are divided by the viewport scale; example: a paper value of 5 at scale 0.01 gives 500.
        /// Without a viewport both values are left unchanged.
        /// </summary>
        private void GetRealLengthFromExpansionPanel()
        {
            if (null == this.CurrentViewport) return;
            if (true == this.expansionPanel.IsPaperValue) {
                double paperValue = this.expansionPanel.ExpandedLnterval;
                this.toleranceLength = paperValue / this.CurrentViewport.Scale;
            } else {
                this.toleranceLength = this.expansionPanel.ExpandedLnterval;
            }

            if (true == this.expansionPanel.IsPaperValue) {
                double paperValue = this.expansionPanel.MinLangth;
                this.minLength = paperValue / this.CurrentViewport.Scale;
            } else {
                this.minLength = this.expansionPanel.MinLangth;
            }
        }

        /// <summary>
        /// Pipe key, one per mode and layer. Example: mode 0 and layer ID 12 give
        /// "PipingCreate.PartsSubSetID.0_12".
        /// </summary>
        private string GetKeyOfPartsSubSetIDByPipingCreate()
        {
            uint layerID = this.GetSelectedLayerID();
            string ret = string.Format("PipingCreate.PartsSubSetID.{0}_{1}", this.materialMode, layerID);
            return ret;
        }
        /// <summary>
        /// Duct key with a fixed 0 in place of the layer ID, so duct mode keeps one subset whatever
        /// layer is chosen.
        /// </summary>
        private string GetKeyOfPartsSubSetIDByDuct()
        {
            string ret = string.Format("PipingCreateFromLines.PartsSubSetID.{0}_{1}", this.materialMode, 0u);
            return ret;
        }
        /// <summary>
        /// Stores the subset only when the ID still resolves to a PartsSubSet, so a stale or zero
        /// ID never overwrites a good one.
        /// </summary>
        private void SavePartsSubSetID()
        {
            uint partsSubSetID = this.panel.PartsSubSetID;
            if (this.FindEntity(partsSubSetID) is PartsSubSet) {
                if (0 == this.materialMode) {
                    this.Parameters.set_UInt32(this.GetKeyOfPartsSubSetIDByPipingCreate(), partsSubSetID);
                } else {
                    this.Parameters.set_UInt32(this.GetKeyOfPartsSubSetIDByDuct(), partsSubSetID);
                }
            }
        }
        /// <summary>
        /// Duct mode falls back to the layer-based key; because materialMode is 1 there, that key
        /// is the mode-1 form for the current layer. 0 means nothing is stored.
        /// </summary>
        private uint LoadPartsSubSetID()
        {
            if (0 == this.materialMode) {
                return this.Parameters.GetUInt32(this.GetKeyOfPartsSubSetIDByPipingCreate(), 0);
            } else {
                return this.Parameters.GetUInt32(this.GetKeyOfPartsSubSetIDByDuct(), this.Parameters.GetUInt32(this.GetKeyOfPartsSubSetIDByPipingCreate(), 0));
            }
        }
        /// <summary>
        /// Adds a label preview for each node whose size came from a text, and in pipe mode also
        /// for each node whose layer came from a text, then recurses into all children.
        /// </summary>
        private void AddSizeRubber(EntityChainTree entityChainTree)
        {
            {
                var attribute = entityChainTree.Attribute;
                if ((ReferenceFlag.Panel != attribute.ReferenceSize) || (ReferenceFlag.Panel != attribute.ReferenceLayer && 0 == materialMode)) {
                    string text = attribute.Size.ToString();
                    attribute = entityChainTree.Attribute;
                    var textRubber = new RubberOfRouteText(attribute.SPoint, attribute.EPoint, text);
                    this.AddRubberItem(textRubber);
                }
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                AddSizeRubber(entityChainTree.Children[index]);
            }
        }
        //panel
        private Size GetSize()
        {
            // Builds the size from the panel: the category comes from the subset, or from the
            // first pipe of an electric subset, and the values from the three inputs unless a
            // fixed-size busduct supplies them. Pipe and refrigerant sizes are then looked up in
            // the subset and written back to the panel. Without a subset an empty Size is
            // returned, which makes CreateRouteEntity skip the node.
            var retSize = new Size();
            string categoryName = null;
            var partsSubset = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;
            if (null != partsSubset) {
                categoryName = null;
                if (true == partsSubset.GetSizeCategory(ref categoryName)) {
                    retSize.Category = categoryName;
                } else {
                    if (true == partsSubset.IsElectric() && null != partsSubset.Pipes && 0 < partsSubset.Pipes.Count) {
                        retSize.Category = partsSubset.Pipes[0].GetSizeType();
                    }
                }
                if (true == partsSubset.IsElFixSizeBusduct()) {
                    if (false == this.panel.GetBusductSize(retSize)) {
                        //no sizeList
                        double[] vs = new double[] { this.panel.Size1, this.panel.Size2, this.panel.Size3 };
                        retSize.Set(vs);
                    }
                } else {
                    double[] vs = new double[] { this.panel.Size1, this.panel.Size2, this.panel.Size3 };
                    retSize.Set(vs);
                }

                // The values looked up in the subset are written back, so the panel shows what
                // will actually be drawn.
                if (true == retSize.IsPipeType()) {
                    partsSubset.FindPipeSize(retSize);
                    this.panel.Size1 = retSize.Inside;
                }

                if (true == retSize.IsRefrigerantPipe2Type()) {
                    partsSubset.FindPipeSize(retSize);
                    this.panel.Size1 = retSize.GasInside;
                    this.panel.Size2 = retSize.LiquidInside;
                }

                if (true == retSize.IsRefrigerantPipe3Type()) {
                    partsSubset.FindPipeSize(retSize);
                    this.panel.Size1 = retSize.GasInside;
                    this.panel.Size2 = retSize.Gas2Inside;
                    this.panel.Size3 = retSize.LiquidInside;
                }

                if (true == retSize.IsRectDuctType()) {
                    partsSubset.UpdateRectDuctOutsize(retSize);
                }
            }
            return retSize;
        }
        private void SetSize(Size setSize)
        {
            // Null means the text could not be parsed; the panel is left as it is.
            if (null == setSize) return;
            {
                string setTextType = null;

                var partsSubset = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;
                // When the subset has no category, an electric subset with pipes uses its first
                // pipe's size type instead; otherwise setTextType stays null and nothing is
                // applied.
                if (null != partsSubset && false == partsSubset.GetSizeCategory(ref setTextType)) {
                    setTextType = null;
                    if (true == partsSubset.IsElectric() && null != partsSubset.Pipes && 0 < partsSubset.Pipes.Count) {
                        setTextType = partsSubset.Pipes[0].GetSizeType();
                    }
                }


                if (false == string.IsNullOrEmpty(setTextType)) {
                    // Same size kind: the size is converted into the subset's category and spread
                    // over the panel inputs according to its shape, and the unused inputs are set
                    // to 0.
                    if (Size.GetSizeType(setTextType) == setSize.Type) {
                        var size = setSize.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), setTextType);
                        if (size.IsRectDuctType()) {
                            this.panel.Size1 = size.W;
                            this.panel.Size2 = size.H;
                            this.panel.Size3 = 0.0;
                            this.panel.SetBusductSize();
                        } else if (size.IsCopperRefrigerantPipeCategory()) {
                            this.panel.Size1 = size.Inside;
                            this.panel.Size2 = 0.0;
                            this.panel.Size3 = 0.0;
                            this.panel.SetRefrigerantPipSize();
                        } else if (size.IsRefrigerantPipe2Type()) {
                            this.panel.Size1 = size.GasInside;
                            this.panel.Size2 = size.LiquidInside;
                            this.panel.Size3 = 0.0;
                            this.panel.SetRefrigerantPipSize();
                        } else if (size.IsRefrigerantPipe3Type()) {
                            this.panel.Size1 = size.GasInside;
                            this.panel.Size2 = size.Gas2Inside;
                            this.panel.Size3 = size.LiquidInside;
                            this.panel.SetRefrigerantPipSize();
                        } else {
                            this.panel.Size1 = size.Value1;
                            this.panel.Size2 = 0.0;
                            this.panel.Size3 = 0.0;
                        }
                    } else {
                        // setTextType can only be non-empty when partsSubset was found, so it is
                        // not null here. A rectangular subset given a non-rectangular duct size
                        // takes two converted values; anything else takes the nearest spiral size
                        // as a single value, if there is one.
                        if (true == partsSubset.IsRectDuct() && false == setSize.IsRectDuctType() && true == setSize.IsDuctCategory()) {
                            var textSize = setSize.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), setTextType);
                            this.panel.Size1 = textSize.Value1;
                            this.panel.Size2 = textSize.Value2;
                            this.panel.Size3 = 0.0;
                        } else {
                            var textSize = setSize.GetSpiralDuctCategoryNearSize();
                            if (null != textSize) {
                                this.panel.Size1 = textSize.Value1;
                                this.panel.Size2 = 0.0;
                                this.panel.Size3 = 0.0;
                            }
                        }
                    }
                }
            }
        }
        private Purpose GetPurposeEntityOfLayer()
        {
            uint purposeID = this.GetLayerPurposeID();
            if (0 == purposeID)
                return null;

            return this.FindEntity(purposeID) as Purpose;
        }
        private Size GetPipeSizeFromText(string strSizeText)
        {
            return this.GetSizeFromText(strSizeText, true);
        }
        /// <summary>
        /// Parses a size label. The text must start with a digit. The letters ｘ, X and x become ×.
        /// With × the parts give up to three values, and any zero part or a fourth part returns
        /// null. Without × the longest prefix ending in a digit is read. Example: "50A" gives 50.
        /// </summary>
        private Size GetSizeFromText(string strSizeText, bool pipeSize)
        {
            if (string.IsNullOrEmpty(strSizeText)) return null;
            if (0 > ("0123456789").IndexOf(strSizeText.Substring(0, 1))) return null;
            if (strSizeText.Contains("ｘ")) {
                strSizeText = strSizeText.Replace("ｘ", "×");
            }
            if (strSizeText.Contains("X")) {
                strSizeText = strSizeText.Replace("X", "×");
            }
            if (strSizeText.Contains("x")) {
                strSizeText = strSizeText.Replace("x", "×");
            }

            Size size;
            double value1 = 0.0;
            double value2 = 0.0;
            double value3 = 0.0;
            if (true == strSizeText.Contains("×")) {
                // If SplitX yields fewer than two parts, all values stay 0 and the result is null
                // below.
                var ss = StringConvert.SplitX(strSizeText);
                if (null != ss && 1 < ss.Length) {
                    for (int index = 0; index < ss.Length; index++) {
                        double v = StringConvert.ToDouble(ss[index]);
                        if (0.0 == v) return null;

                        if (0.0 == value1) {
                            value1 = v;
                        } else if (0.0 == value2) {
                            value2 = v;
                        } else if (0.0 == value3) {
                            value3 = v;
                        } else {
                            return null;
                        }
                    }
                }
            } else {
                // Scans from the end for the last digit and parses everything up to it, so
                // trailing letters are ignored.
                for (int index = strSizeText.Length - 1; 0 <= index; index--) {
                    if (0 <= "0123456789".IndexOf(strSizeText.Substring(index, 1))) {
                        double v = StringConvert.ToDouble(strSizeText.Substring(0, index + 1));
                        if (0.0 == v) return null;
                        value1 = v;
                        break;
                    }
                }
            }

            size = new Size();

            // Three values fill GasInside, LiquidInside and then Gas2Inside in that order.
            // Example: "15.88×12.7×9.52" gives GasInside 15.88, LiquidInside 12.7 and Gas2Inside
            // 9.52.
            if (0.0 < value3) {
                size.Category = "冷媒トリプル管系";
                size.GasInside = value1;
                size.LiquidInside = value2;
                size.Gas2Inside = value3;
            } else if (0.0 < value2) {
                // 冷媒ペア管or矩形ダクト系
                if (1 == materialMode && false == pipeSize) {
                    // Duct mode reads two values as W and H only when not parsing a pipe size; in
                    // every other case they are a refrigerant pair.
                    size.Category = "矩形ダクト系";
                    size.W = value1;
                    size.H = value2;
                } else {
                    size.Category = "冷媒ペア管系";
                    size.GasInside = value1;
                    size.LiquidInside = value2;
                }
            } else if (0.0 < value1) {
                // One value in duct mode gets the spiral category; otherwise no category is set
                // and only Inside is filled.
                if (1 == materialMode && false == pipeSize) {
                    size.Category = "スパイラルダクト系";
                }
                size.Inside = value1;
            }

            // Nothing usable parsed, as judged by Size.IsEmpty, is reported as null, the same as a
            // failed parse.
            if (true == size.IsEmpty()) return null;
            return size;
        }
        /// <summary>
        /// Round-trip check: "12" and "12.0" pass, while "012" fails because 12 prints back as
        /// "12".
        /// </summary>
        private bool IsNumeralText(string strSizeText)
        {
            var value = StringConvert.ToDouble(strSizeText);
            if (strSizeText == value.ToString() || strSizeText == value.ToString() + ".0") {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Maps each code string to the IDs of matching purposes: duct purposes in duct mode, pipe
        /// purposes otherwise. The code is the note text when QuoteCode is set, else CodePartsPath.
        /// Empty codes are skipped, and several purposes can share one code.
        /// </summary>
        private Dictionary<string, List<uint>> GetPurposeDictionary()
        {
            bool IsDuct = (1 == this.materialMode) ? true : false;
            var retDic = new Dictionary<string, List<uint>>();
            foreach (DbEntity entity in this.FindEntities(typeof(Purpose))) {
                var purpose = entity as Purpose;
                if (null == purpose) continue;
                if (false == purpose.IsPipe() && false == purpose.IsDuct()) continue;
                if (IsDuct != purpose.IsDuct()) continue;

                string code = null;
                if (true == purpose.QuoteCode) {
                    code = purpose.GetNoteTextCode();
                } else {
                    code = purpose.CodePartsPath;
                }
                if (string.IsNullOrEmpty(code)) continue;

                if (false == retDic.ContainsKey(code)) {
                    retDic.Add(code, new List<uint>());
                }
                retDic[code].Add(purpose.ID);
            }
            return retDic;
        }
        /// <summary>
        /// Returns the first layer whose purpose is in purposeIDs. The search ends with null at the
        /// first entry that is not a Layer.
        /// </summary>
        private Layer GetLayerIDFormTextEntity(DbEntities entities, List<uint> purposeIDs)
        {
            foreach (DbEntity entitiy in entities) {
                Layer layer = entitiy as Layer;
                if (null == layer) return null;
                if (purposeIDs.Contains(layer.PurposeID)) {
                    return layer;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds both size lists from texts drawn in the current viewport. Each footprint is the
        /// bounding-box face chosen by which box axis is parallel to Z; texts with no axis parallel
        /// to Z are skipped.
        /// </summary>
        private void SetTexToSizeList(DbEntities textEntities)
        {
            if (null == this.CurrentViewport) return;
            // Built only once per run: OnInitialize sets both lists to null, and nothing else
            // clears them.
            if (null != this.texToSizePipeList && null != this.texToSizeDuctList) return;
            this.texToSizePipeList = new List<TextToSizeAttribute>();
            this.texToSizeDuctList = new List<TextToSizeAttribute>();
            foreach (DbEntity entity in textEntities) {
                if (false == entity.IsDraw(this.CurrentViewport)) continue;
                if (!(entity is Text textEntity)) continue;
                var size = this.GetPipeSizeFromText(textEntity.String);
                if (null == size) continue;
                // Sizes larger than the biggest duct W/H value are not treated as size labels.
                if (size.MaxSize > this.maxSizeDuctWH) continue;

                var retAttribute = new TextToSizeAttribute();
                {
                    Box box = textEntity.GetBoundingBox();
                    if (true == box.Normal.IsParallel(Point.ZVector)) {
                        retAttribute.Rectangle = box.get_Plane(1);
                    } else if (true == box.Vector.IsParallel(Point.ZVector)) {
                        retAttribute.Rectangle = box.get_Plane(2);
                    } else if (true == box.YVector.IsParallel(Point.ZVector)) {
                        retAttribute.Rectangle = box.get_Plane(4);
                    } else {
                        continue;
                    }
                }
                retAttribute.Size = size;

                this.texToSizePipeList.Add(retAttribute);
                retAttribute = retAttribute.GetDuctSize();
                if (null != retAttribute) {
                    this.texToSizeDuctList.Add(retAttribute);
                }
            }
        }
        /// <summary>
        /// Builds the dictionary for the current materialMode only, and only if that one is still
        /// null. SetWorkingData flips the mode to fill the other one.
        /// </summary>
        private void SetTexToLayerDic(DbEntities textEntities)
        {
            if (null == this.CurrentViewport) return;
            if (0 == this.materialMode) {
                if (null != this.texToLayerPipeDic) return;
            } else {
                if (null != this.texToLayerDuctDic) return;
            }
            var retDic = new Dictionary<uint, TexToLayerAttribute>();

            Dictionary<string, List<uint>> purposeDic = this.GetPurposeDictionary();
            var layers = this.FindEntities(typeof(Layer));

            foreach (DbEntity entity in textEntities) {
                if (false == entity.IsDraw(this.CurrentViewport)) continue;
                if (entity is Text textEntity && false == string.IsNullOrEmpty(textEntity.String)) {
                    // The whole text string must equal a purpose code exactly; partial matches are
                    // ignored.
                    if (purposeDic.ContainsKey(textEntity.String)) {
                        var layerEntity = this.GetLayerIDFormTextEntity(layers, purposeDic[textEntity.String]);
                        if (null == layerEntity) continue;

                        var retAttribute = new TexToLayerAttribute();
                        {
                            Box box = textEntity.GetBoundingBox();
                            if (true == box.Normal.IsParallel(Point.ZVector)) {
                                retAttribute.Rectangle = box.get_Plane(1);
                            } else if (true == box.Vector.IsParallel(Point.ZVector)) {
                                retAttribute.Rectangle = box.get_Plane(2);
                            } else if (true == box.YVector.IsParallel(Point.ZVector)) {
                                retAttribute.Rectangle = box.get_Plane(4);
                            } else {
                                continue;
                            }
                        }
                        retAttribute.LayerID = layerEntity.ID;
                        retAttribute.PurposeID = layerEntity.PurposeID;
                        retAttribute.PartsSubSetID = layerEntity.PartsSubSetID;
                        retDic.Add(textEntity.ID, retAttribute);
                    }
                }
            }
            if (0 == this.materialMode) {
                this.texToLayerPipeDic = retDic;
            } else {
                this.texToLayerDuctDic = retDic;
            }
        }
        /// <summary>
        /// Builds the endpoint record for one candidate, using exact runtime types. Paper-space
        /// entities, polylines with other than two points, and arcs of 180 degrees or more (or
        /// within Angle.IsNear of 180) are rejected. Arcs keep only their end points, so later
        /// geometry treats them as chords flagged IsArc.
        /// </summary>
        private EntityToPointAttribute GetRouteEntityToPoint(DbEntity ent)
        {
            EntityToPointAttribute retAttribute = null;
            if (typeof(ValleLia.Entities.General.Line) == ent.GetType()) {
                if (!(ent is ValleLia.Entities.General.Line tEnt)) return retAttribute;
                if (false == tEnt.IsModel) return retAttribute;
                retAttribute = new EntityToPointAttribute();
                retAttribute.IsArc = false;
                retAttribute.LayerID = tEnt.LayerID;
                retAttribute.PenColor = tEnt.PenColor;
                retAttribute.EntityID = tEnt.ID;
                retAttribute.SPoint = tEnt.StartPoint;
                retAttribute.EPoint = tEnt.EndPoint;
            } else if (typeof(Polyline) == ent.GetType()) {
                if (!(ent is Polyline tEnt)) return retAttribute;
                if (true == tEnt.IsModel && 2 == tEnt.Points.Count) {
                    retAttribute = new EntityToPointAttribute();
                    retAttribute.IsArc = false;
                    retAttribute.LayerID = tEnt.LayerID;
                    retAttribute.PenColor = tEnt.PenColor;
                    retAttribute.EntityID = tEnt.ID;
                    retAttribute.SPoint = tEnt.StartPoint;
                    retAttribute.EPoint = tEnt.EndPoint;
                } else {
                    return retAttribute;
                }
            } else if (typeof(Arc) == ent.GetType()) {
                if (!(ent is Arc tEnt)) return retAttribute;
                if (false == tEnt.IsModel) return retAttribute;
                if (180.0 <= tEnt.SweepAngle || true == Angle.IsNear(tEnt.SweepAngle, 180.0)) return retAttribute;
                retAttribute = new EntityToPointAttribute();
                retAttribute.IsArc = true;
                retAttribute.LayerID = tEnt.LayerID;
                retAttribute.PenColor = tEnt.PenColor;
                retAttribute.EntityID = tEnt.ID;
                retAttribute.SPoint = tEnt.StartPoint;
                retAttribute.EPoint = tEnt.EndPoint;
            } else if (typeof(EllipseArc) == ent.GetType()) {
                if (!(ent is EllipseArc tEnt)) return retAttribute;
                if (false == tEnt.IsModel) return retAttribute;
                if (180.0 <= tEnt.SweepAngle || true == Angle.IsNear(tEnt.SweepAngle, 180.0)) return retAttribute;
                retAttribute = new EntityToPointAttribute();
                retAttribute.IsArc = true;
                retAttribute.LayerID = tEnt.LayerID;
                retAttribute.PenColor = tEnt.PenColor;
                retAttribute.EntityID = tEnt.ID;
                retAttribute.SPoint = tEnt.StartPoint;
                retAttribute.EPoint = tEnt.EndPoint;
            }
            // Ends are flattened to Z 0, so all joining is done in plan. Curves whose flattened
            // ends coincide return null, which also keeps them out of selection.
            if (null != retAttribute) {
                retAttribute.SPoint.Z = 0.0;
                retAttribute.EPoint.Z = 0.0;
                if (retAttribute.EPoint.IsNear(retAttribute.SPoint))
                    return null;
                retAttribute.Vector = (retAttribute.EPoint - retAttribute.SPoint).UnitVector();
            }
            return retAttribute;
        }
        /// <summary>
        /// Caches a record for each candidate drawn in the current viewport; it runs only once per
        /// run because of the null check.
        /// </summary>
        private void SetRouteEntityToPointList(DbEntities entities)
        {
            if (null == this.CurrentViewport) return;
            if (null != this.routeEntityToPointList) return;
            this.routeEntityToPointList = new List<EntityToPointAttribute>();
            foreach (DbEntity entity in entities) {
                if (false == entity.IsDraw(this.CurrentViewport)) continue;
                var retAttribute = this.GetRouteEntityToPoint(entity);
                if (null != retAttribute) {
                    this.routeEntityToPointList.Add(retAttribute);
                }
            }
        }

        /// <summary>
        /// Builds all lookups for the current viewport; it does nothing without one.
        /// </summary>
        private void SetWorkingData()
        {
            if (null == this.CurrentViewport) return;
            {
                // Builds the other mode's dictionary first, then the current one. Example: mode 0
                // sets 1, builds the duct dictionary, then sets 0 and builds the pipe one, so
                // materialMode ends as it started.
                int keepMode = this.materialMode;
                this.materialMode = (0 == keepMode) ? 1 : 0;
                this.SetTexToLayerDic(this.textEntities);
                this.materialMode = (0 == keepMode) ? 0 : 1;
                this.SetTexToLayerDic(this.textEntities);

                this.SetTexToSizeList(this.textEntities);
                // Lengths are computed before the first build of the record cache, which is the
                // only time they need a viewport here.
                if (null == this.routeEntityToPointList) {
                    this.GetRealLengthFromExpansionPanel();
                }

                this.SetRouteEntityToPointList(this.targetEntities);
            }
        }

        /// <summary>
        /// Undoes every tolerance snap made on the cached records, so new expansion settings start
        /// from the drawn geometry.
        /// </summary>
        private void ResetRouteEntityToPointList()
        {
            var retList = this.routeEntityToPointList;
            if (null != retList) {
                if (0 < retList.Count) {
                    foreach (EntityToPointAttribute attri in retList) {
                        attri.ResetPoint();
                    }
                }
            }
        }
        /// <summary>
        /// Merges selected segments that overlap, or lie in line with a small gap, into one.
        /// GetCrossOverLine2 returns an empty line for pairs that do not qualify. A merged pair
        /// keeps the first record with crossLine's ends and drops the second; the joined flags at
        /// those ends are taken from the second record.
        /// </summary>
        private void JoinStraightLine(List<EntityToPointAttribute> selectEntityToPointList)
        {
            this.ResetNearPoint(selectEntityToPointList);

            for (int index = 0; index < selectEntityToPointList.Count - 1; index++) {
                var attribute1 = selectEntityToPointList[index];
                for (int index2 = index + 1; index2 < selectEntityToPointList.Count; index2++) {
                    var attribute2 = selectEntityToPointList[index2];
                    var crossLine = Line.GetCrossOverLine2(attribute1.SPoint, attribute1.EPoint, attribute2.SPoint, attribute2.EPoint);
                    if (true == crossLine.IsEmpty) continue;
                    // ラインが交わらず、且つ、公差より大きな場合
                    {
                        double digitalLength = selectEntityToPointList[index2].SPoint.Distance(selectEntityToPointList[index2].EPoint);
                        double attributeLength = attribute1.SPoint.Distance(attribute1.EPoint) + digitalLength;
                        // A span at least as long as the two segments together means a gap, not an
                        // overlap. Example: 0–10 and 12–20 give a span of 20 against 18. Such a
                        // pair is merged only with tolerance on, some pair of ends within
                        // ToleranceLength, and no joined end caught by IsOnLineExclusionEdge.
                        if ((crossLine.Length() >= attributeLength) && (false == Calc.IsNearValue(crossLine.Length(), attributeLength))) {
                            if (true == this.IsToleranceCheck) {
                                if ((attribute1.SPoint.Distance(selectEntityToPointList[index2].SPoint) > this.ToleranceLength) &&
                                    (attribute1.SPoint.Distance(selectEntityToPointList[index2].EPoint) > this.ToleranceLength) &&
                                    (attribute1.EPoint.Distance(selectEntityToPointList[index2].SPoint) > this.ToleranceLength) &&
                                    (attribute1.EPoint.Distance(selectEntityToPointList[index2].EPoint) > this.ToleranceLength)) {
                                    continue;
                                }
                            } else {
                                continue;
                            }
                            if ( true == attribute1.IsNearPointS && crossLine.IsOnLineExclusionEdge(attribute1.SPoint) 
                                || true == attribute1.IsNearPointE && crossLine.IsOnLineExclusionEdge(attribute1.EPoint)) {
                                continue;
                            }
                            if (true == selectEntityToPointList[index2].IsNearPointS && true == crossLine.IsOnLineExclusionEdge(selectEntityToPointList[index2].SPoint) ||
                                true == selectEntityToPointList[index2].IsNearPointE && true == crossLine.IsOnLineExclusionEdge(selectEntityToPointList[index2].EPoint)) {
                                continue;
                            }
                        }
                    }
                    // From here the pair is merged: the first record takes the combined span.
                    attribute1.SPoint = crossLine.S;
                    // When both of the second record's ends match the same combined end, the later
                    // test wins.
                    if (true == selectEntityToPointList[index2].SPoint.IsNear(crossLine.S)) {
                        attribute1.IsNearPointS = selectEntityToPointList[index2].IsNearPointS;
                    }
                    if (true == selectEntityToPointList[index2].EPoint.IsNear(crossLine.S)) {
                        attribute1.IsNearPointS = selectEntityToPointList[index2].IsNearPointE;
                    }

                    attribute1.EPoint = crossLine.E;
                    if (true == selectEntityToPointList[index2].SPoint.IsNear(crossLine.E)) {
                        attribute1.IsNearPointE = selectEntityToPointList[index2].IsNearPointS;
                    }
                    if (true == selectEntityToPointList[index2].EPoint.IsNear(crossLine.E)) {
                        attribute1.IsNearPointE = selectEntityToPointList[index2].IsNearPointE;
                    }
                    selectEntityToPointList.RemoveAt(index2);
                    // Setting index2 back to index makes the loop's increment restart at index +
                    // 1, so the merged segment is compared again with every remaining one.
                    index2 = index;
                }
            }
        }
        /// <summary>
        /// With tolerance, only ends within half the tolerance of a crossing are extended; without
        /// it, ends are extended to the nearest crossing at any distance.
        /// </summary>
        private void TrimCrossLine(List<EntityToPointAttribute> selectEntityToPointList)
        {
            if (true == this.IsToleranceCheck) {
                this.TrimCrossLineByTolerance(selectEntityToPointList);
            } else {
                this.TrimCrossLineByNonTolerance(selectEntityToPointList);
            }
        }
        /// <summary>
        /// For each segment not joined at both ends, finds other free segments whose crossing with
        /// it lies outside it while one of the other's ends sits at that crossing. If the crossing
        /// is within half the tolerance of an end that is not joined, that end is moved to it.
        /// Example: tolerance 10, segment 0–100 on the x axis and a crossing at x 103, which is 3
        /// from the end, so the end moves to 103.
        /// </summary>
        private void TrimCrossLineByTolerance(List<EntityToPointAttribute> selectEntityToPointList)
        {
            ResetNearPoint(selectEntityToPointList);

            double halfLength = (0.5 * this.ToleranceLength);
            for (int index = 0; index < selectEntityToPointList.Count; index++) {
                var attribute = selectEntityToPointList[index];
                // A segment joined at both ends has no free end to move.
                if (true == attribute.IsNearPoint()) continue;

                var line = new Line(attribute.SPoint, attribute.EPoint);
                for (int index2 = 0; index2 < selectEntityToPointList.Count; index2++) {
                    if (index == index2 ||
                        true == selectEntityToPointList[index2].IsNearPoint()) {
                        continue;
                    }
                    Line crossPoint = new Line();
                    if (false == line.GetCrossPoint(selectEntityToPointList[index2].SPoint, selectEntityToPointList[index2].EPoint, ref crossPoint)) continue;
                    // Crossings on the segment itself are skipped; only extensions beyond its ends
                    // are handled.
                    if (true == line.IsOnLine(crossPoint.S)) continue;

                    if (selectEntityToPointList[index2].SPoint.IsNear(crossPoint.E) ||
                        selectEntityToPointList[index2].EPoint.IsNear(crossPoint.E)) {
                        // When the crossing is within half the tolerance of the start, the nearer
                        // end is moved; the end check runs only when the start check fails.
                        if (line.S.Distance(crossPoint.S) < halfLength) {
                            if (line.S.Distance(crossPoint.S) > line.E.Distance(crossPoint.S)) {
                                if (false == attribute.IsNearPointE) {
                                    attribute.EPoint = crossPoint.S;
                                }
                            } else {
                                if (false == attribute.IsNearPointS) {
                                    attribute.SPoint = crossPoint.S;
                                }
                            }
                        } else if (line.E.Distance(crossPoint.S) < halfLength) {
                            if (false == attribute.IsNearPointE) {
                                attribute.EPoint = crossPoint.S;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Trims without a tolerance, in two passes, after recomputing the joined flags. The first
        /// pass joins each free segment to its nearest crossing with another segment, at any
        /// distance, when that crossing is not strictly inside the other segment; both segments'
        /// ends move there and are marked joined. The second pass extends the remaining free
        /// segments to the nearest crossing that lies on another segment, moving only themselves.
        /// </summary>
        private void TrimCrossLineByNonTolerance(List<EntityToPointAttribute> selectEntityToPointList)
        {
            ResetNearPoint(selectEntityToPointList);

            for (int index1 = 0; index1 < selectEntityToPointList.Count; index1++) {
                if (true == selectEntityToPointList[index1].IsNearPoint()) continue;
                var attribute1 = selectEntityToPointList[index1];
                double minLength = 0.0;
                int mminIndex = -1;
                Line minLine = new Line();
                for (int index2 = 0; index2 < selectEntityToPointList.Count; index2++) {
                    if (index1 == index2) continue;
                    Line crossPoint = new Line();
                    if (false == Line.GetCrossPoint(attribute1.SPoint, attribute1.EPoint, selectEntityToPointList[index2].SPoint, selectEntityToPointList[index2].EPoint, ref crossPoint)) continue;
                    // Crossings strictly inside this segment are ignored; only points at or beyond
                    // its ends are candidates.
                    if (true == Line.IsOnLineExclusionEdge(attribute1.SPoint, attribute1.EPoint, crossPoint.S)) continue;
                    double length1 = 0.0;
                    double length2 = 0.0;
                    length1 = attribute1.SPoint.Distance(crossPoint.S);
                    length2 = attribute1.EPoint.Distance(crossPoint.S);
                    // Distance is measured from the nearer end, and the smallest such distance
                    // over all other segments wins.
                    if (length1 < length2) {
                        if (0 > mminIndex || length1 < minLength) {
                            mminIndex = index2;
                            minLength = length1;
                            minLine = crossPoint;
                        }
                    } else {
                        if (0 > mminIndex || length2 < minLength) {
                            mminIndex = index2;
                            minLength = length2;
                            minLine = crossPoint;
                        }
                    }
                }
                if (-1 != mminIndex) {
                    var attribute2 = selectEntityToPointList[mminIndex];
                    // A crossing strictly inside the other segment is left to the second pass.
                    if (true == Line.IsOnLineExclusionEdge(attribute2.SPoint, attribute2.EPoint, minLine.E)) continue;
                    // The end of the first segment nearer the crossing is the one moved; the other
                    // segment's nearer end moves too, unless that end is already joined.
                    bool IsSPointNear = (attribute1.SPoint.Distance(minLine.S) < attribute1.EPoint.Distance(minLine.S)) ? true : false;
                    double length = attribute2.SPoint.Distance(minLine.E);
                    if (length < attribute2.EPoint.Distance(minLine.E)) {
                        if (false == attribute2.IsNearPointS) {
                            if (true == IsSPointNear) {
                                if (false == attribute1.IsNearPointS) {
                                    attribute1.SPoint = minLine.E;
                                    attribute1.IsNearPointS = true;
                                    attribute2.SPoint = minLine.E;
                                    attribute2.IsNearPointS = true;
                                }
                            } else {
                                if (false == attribute1.IsNearPointE) {
                                    attribute1.EPoint = minLine.E;
                                    attribute1.IsNearPointE = true;
                                    attribute2.SPoint = minLine.E;
                                    attribute2.IsNearPointS = true;
                                }
                            }
                        }
                    } else {
                        if (false == attribute2.IsNearPointE) {
                            if (true == IsSPointNear) {
                                if (false == attribute1.IsNearPointS) {
                                    attribute1.SPoint = minLine.E;
                                    attribute1.IsNearPointS = true;
                                    attribute2.EPoint = minLine.E;
                                    attribute2.IsNearPointE = true;
                                }
                            } else {
                                if (false == attribute1.IsNearPointE) {
                                    attribute1.EPoint = minLine.E;
                                    attribute1.IsNearPointE = true;
                                    attribute2.EPoint = minLine.E;
                                    attribute2.IsNearPointE = true;
                                }
                            }
                        }
                    }
                }
            }

            // Second pass: handles T-junctions, where the crossing lies on the other segment, for
            // segments still free after the first pass.
            for (int index1 = 0; index1 < selectEntityToPointList.Count; index1++) {
                if (true == selectEntityToPointList[index1].IsNearPoint()) continue;
                var attribute1 = selectEntityToPointList[index1];
                double minLength = 0.0;
                int minIndex = -1;
                Line minLine = new Line();
                for (int index2 = 0; index2 < selectEntityToPointList.Count; index2++) {
                    if (index1 == index2) continue;
                    Line crossPoint = new Line();
                    if (false == Line.GetCrossPoint(attribute1.SPoint, attribute1.EPoint, selectEntityToPointList[index2].SPoint, selectEntityToPointList[index2].EPoint, ref crossPoint)) continue;
                    if (true == Line.IsOnLineExclusionEdge(attribute1.SPoint, attribute1.EPoint, crossPoint.S)) continue;
                    var attribute2 = selectEntityToPointList[index2];
                    // Only crossings on the other segment count here, so an end is never stretched
                    // toward empty space.
                    if (false == Line.IsOnLine(attribute2.SPoint, attribute2.EPoint, crossPoint.E)) continue;
                    double length1 = 0.0;
                    double length2 = 0.0;
                    length1 = attribute1.SPoint.Distance(crossPoint.S);
                    length2 = attribute1.EPoint.Distance(crossPoint.S);
                    if (length1 < length2) {
                        if (0 > minIndex || length1 < minLength) {
                            minIndex = index2;
                            minLength = length1;
                            minLine = crossPoint;
                        }
                    } else {
                        if (0 > minIndex || length2 < minLength) {
                            minIndex = index2;
                            minLength = length2;
                            minLine = crossPoint;
                        }
                    }
                }
                if (-1 != minIndex) {
                    var vecLine = selectEntityToPointList[minIndex];

                    // Only the nearer end of this segment moves; the other segment keeps its
                    // geometry.
                    double length = attribute1.SPoint.Distance(minLine.S);
                    if (length < attribute1.EPoint.Distance(minLine.S)) {
                        if (false == attribute1.IsNearPointS) {
                            attribute1.SPoint = minLine.E;
                            attribute1.IsNearPointS = true;
                        }

                    } else {
                        if (false == attribute1.IsNearPointE) {
                            attribute1.EPoint = minLine.E;
                            attribute1.IsNearPointE = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the joined flags from scratch. Arcs never mark or get marked. An end is
        /// marked when it coincides with an end of another line, or when one segment's end lies on
        /// the other segment, as at a T.
        /// </summary>
        private void ResetNearPoint(List<EntityToPointAttribute> selectEntityToPointList)
        {
            for (int index1 = 0; index1 < selectEntityToPointList.Count; index1++) {
                selectEntityToPointList[index1].IsNearPointS = false;
                selectEntityToPointList[index1].IsNearPointE = false;
            }
            for (int index1 = 0; index1 < selectEntityToPointList.Count; index1++) {
                // Records can already be fully joined by marks set from earlier pairs; those are
                // skipped as keys, though they can still be marked by later pairs.
                if (true == selectEntityToPointList[index1].IsNearPoint()) continue;
                if (true == selectEntityToPointList[index1].IsArc) continue;
                for (int index2 = 0; index2 < selectEntityToPointList.Count; index2++) {
                    if (index1 == index2) continue;
                    if (true == selectEntityToPointList[index2].IsArc) continue;

                    if (true == selectEntityToPointList[index1].SPoint.IsNear(selectEntityToPointList[index2].SPoint)) {
                        selectEntityToPointList[index1].IsNearPointS = true;
                        selectEntityToPointList[index2].IsNearPointS = true;
                    } else if (true == selectEntityToPointList[index1].SPoint.IsNear(selectEntityToPointList[index2].EPoint)) {
                        selectEntityToPointList[index1].IsNearPointS = true;
                        selectEntityToPointList[index2].IsNearPointE = true;
                    }
                    if (true == selectEntityToPointList[index1].EPoint.IsNear(selectEntityToPointList[index2].SPoint)) {
                        selectEntityToPointList[index1].IsNearPointE = true;
                        selectEntityToPointList[index2].IsNearPointS = true;
                    } else if (true == selectEntityToPointList[index1].EPoint.IsNear(selectEntityToPointList[index2].EPoint)) {
                        selectEntityToPointList[index1].IsNearPointE = true;
                        selectEntityToPointList[index2].IsNearPointE = true;
                    }

                    if (true == Line.IsOnLine(selectEntityToPointList[index1].SPoint, selectEntityToPointList[index1].EPoint, selectEntityToPointList[index2].SPoint)) {
                        selectEntityToPointList[index2].IsNearPointS = true;
                    } else if (true == Line.IsOnLine(selectEntityToPointList[index1].SPoint, selectEntityToPointList[index1].EPoint, selectEntityToPointList[index2].EPoint)) {
                        selectEntityToPointList[index2].IsNearPointE = true;
                    }
                    if (true == Line.IsOnLine(selectEntityToPointList[index2].SPoint, selectEntityToPointList[index2].EPoint, selectEntityToPointList[index1].SPoint)) {
                        selectEntityToPointList[index1].IsNearPointS = true;
                    } else if (true == Line.IsOnLine(selectEntityToPointList[index2].SPoint, selectEntityToPointList[index2].EPoint, selectEntityToPointList[index1].EPoint)) {
                        selectEntityToPointList[index1].IsNearPointE = true;
                    }
                }
            }
        }
        /// <summary>
        /// Appends to nextAttribute every cached candidate not yet visited that connects to
        /// keyAttribute and passes the layer and pen masks. Connections are end contact, T contact,
        /// or, with tolerance, a bridged crossing or in-line gap. The in-line case moves the
        /// candidate's cached ends with SetSPoint or SetEPoint, and the move stays until
        /// ResetRouteEntityToPointList.
        /// </summary>
        private void FindNearEntity(EntityToPointAttribute keyAttribute, Dictionary<uint, uint> extendedIDs, List<EntityToPointAttribute> nextAttribute)
        {
            var ar = routeEntityToPointList;
            var nextList = new List<EntityToPointAttribute>();
            foreach (EntityToPointAttribute attribute in ar) {
                if (true == extendedIDs.ContainsKey(attribute.EntityID)) continue;
                if (true == this.IsPanelMaskLayer) {
                    if (keyAttribute.LayerID != attribute.LayerID) continue;
                }
                if (true == this.IsPanelMaskPenColor) {
                    if (keyAttribute.PenColor != attribute.PenColor) continue;
                }

                // End contact uses 0.001, or 0.01 when either curve is an arc, since arc end
                // points come from computed geometry.
                double tDsit = 0.001;
                if (true == attribute.IsArc || true == keyAttribute.IsArc) {
                    tDsit = 0.01;
                }
                if (true == keyAttribute.SPoint.IsNear(attribute.SPoint, tDsit) ||
                    true == keyAttribute.SPoint.IsNear(attribute.EPoint, tDsit) ||
                    true == keyAttribute.EPoint.IsNear(attribute.SPoint, tDsit) ||
                    true == keyAttribute.EPoint.IsNear(attribute.EPoint, tDsit)) {
                    nextList.Add(attribute);
                    continue;
                }
                // An arc key connects only by end contact.
                if (true == keyAttribute.IsArc) continue;
                bool IsParallel = keyAttribute.Vector.IsParallel(attribute.Vector);
                if (false == IsParallel) {
                    // IsMin is true when the candidate is longer than MinLength; T connections and
                    // crossings only accept such candidates.
                    bool IsMin = (attribute.SPoint.Distance(attribute.EPoint) <= this.MinLength) ? false : true;

                    if (false == Line.IsOnLine(keyAttribute.SPoint, keyAttribute.EPoint, attribute.SPoint) &&
                        false == Line.IsOnLine(keyAttribute.SPoint, keyAttribute.EPoint, attribute.EPoint)) {
                        // The key's start on the candidate is accepted only for a candidate longer
                        // than MinLength; the key's end on a long enough candidate is accepted
                        // through the empty branch.
                        if (true == Line.IsOnLine(attribute.SPoint, attribute.EPoint, keyAttribute.SPoint)) {
                            if (false == IsMin)
                                continue;
                        } else if (true == Line.IsOnLine(attribute.SPoint, attribute.EPoint, keyAttribute.EPoint) && true == IsMin) {
                        } else {
                            if (false == this.IsToleranceCheck) continue;
                            if (true == attribute.IsArc) continue;
                            if (false == IsMin) continue;
                            var crossPoint = new Line();
                            Line.GetCrossPoint(keyAttribute.SPoint, keyAttribute.EPoint, attribute.SPoint, attribute.EPoint, ref crossPoint);

                            double halfLength = (0.5 * this.ToleranceLength);
                            // With tolerance, a crossing is kept only when one segment has an end
                            // at it and the other segment, which does not reach it, has an end
                            // within half the tolerance of it.
                            if ((true == Line.IsOnLine(keyAttribute.SPoint, keyAttribute.EPoint, crossPoint.S) ||
                                false == ((true == attribute.SPoint.IsNear(crossPoint.E) || true == attribute.EPoint.IsNear(crossPoint.E)) &&
                                (keyAttribute.SPoint.Distance(crossPoint.S) < halfLength || keyAttribute.EPoint.Distance(crossPoint.S) < halfLength))) &&
                                (true == Line.IsOnLine(attribute.SPoint, attribute.EPoint, crossPoint.E) ||
                                false == ((true == keyAttribute.SPoint.IsNear(crossPoint.S) || true == keyAttribute.EPoint.IsNear(crossPoint.S)) &&
                                (attribute.SPoint.Distance(crossPoint.E) < halfLength || attribute.EPoint.Distance(crossPoint.E) < halfLength)))
                                ) {
                                continue;
                            }
                        }
                    }
                } else {
                    // In-line case: needs tolerance, a non-arc candidate on the key's line (the
                    // projection of its start equals its start) and no overlap with the key.
                    if (false == this.IsToleranceCheck) continue;
                    if (true == attribute.IsArc) continue;
                    var projectPoint = Line.Project(keyAttribute.SPoint, keyAttribute.EPoint, attribute.SPoint);
                    if (false == projectPoint.IsNear(attribute.SPoint)) continue;
                    if (true == Line.IsCrossOverLine(keyAttribute.SPoint, keyAttribute.EPoint, attribute.SPoint, attribute.EPoint)) continue;

                    // The candidate end nearer the key end is snapped to it. Example: key 0–10,
                    // candidate 13–30 on the same line, tolerance 5. The key's end is 3 from the
                    // candidate's start, so the start moves to 10.
                    if (keyAttribute.SPoint.Distance(attribute.SPoint) < this.ToleranceLength) {
                        if (keyAttribute.SPoint.Distance(attribute.SPoint) > keyAttribute.SPoint.Distance(attribute.EPoint)) {
                            attribute.SetEPoint(keyAttribute.SPoint);
                        } else {
                            attribute.SetSPoint(keyAttribute.SPoint);
                        }
                    } else if (keyAttribute.EPoint.Distance(attribute.SPoint) < this.ToleranceLength) {
                        if (keyAttribute.EPoint.Distance(attribute.SPoint) > keyAttribute.EPoint.Distance(attribute.EPoint)) {
                            attribute.SetEPoint(keyAttribute.EPoint);
                        } else {
                            attribute.SetSPoint(keyAttribute.EPoint);
                        }
                    } else if (keyAttribute.SPoint.Distance(attribute.EPoint) < this.ToleranceLength) {
                        attribute.SetEPoint(keyAttribute.SPoint);
                    } else if (keyAttribute.EPoint.Distance(attribute.EPoint) < this.ToleranceLength) {
                        attribute.SetEPoint(keyAttribute.EPoint);
                    } else {
                        continue;
                    }
                }
                nextList.Add(attribute);
            }
            nextAttribute.AddRange(nextList);
        }
        /// <summary>
        /// Breadth-first flood from one entity. entityList grows while it is walked, and each
        /// reached ID is both key and value in the result. With a progress bar, a cancel clears the
        /// result, closes the bar and returns it empty; callers treat an empty result as cancelled.
        /// </summary>
        private Dictionary<uint, uint> ExtendedSelectionForEntity(DbEntity dbEntity, bool setProgressBar, int progressBarMaxCount, ref int progressBarCount)
        {
            Dictionary<uint, uint> extendedList = new Dictionary<uint, uint>();

            List<EntityToPointAttribute> entityList = new List<EntityToPointAttribute>();
            entityList.Add(GetRouteEntityToPoint(dbEntity));

            for (int index = 0; index < entityList.Count; index++) {
                if (!extendedList.ContainsKey(entityList[index].EntityID)) {
                    {
                        uint keyID = entityList[index].EntityID;
                        extendedList.Add(entityList[index].EntityID, keyID);
                    }
                    FindNearEntity(entityList[index], extendedList, entityList);
                    if (setProgressBar) {
                        int count = progressBarCount;
                        // Integer percentage. Example: step 30 of 120 gives 25.
                        int barValue = count * 100 / progressBarMaxCount;
                        progressBarCount = count + 1;
                        if (Application.ProgressBar.Set(barValue)) {
                            extendedList.Clear();
                            Application.ProgressBar.End();
                            return extendedList;
                        }
                    }
                }
            }
            return extendedList;
        }
        /// <summary>
        /// Flood without a progress bar.
        /// </summary>
        private Dictionary<uint, uint> ExtendedSelectionForEntity(DbEntity dbEntity)
        {
            int test = 0;
            return ExtendedSelectionForEntity(dbEntity, false, 0, ref test);
        }
        /// <summary>
        /// Two paths. When the selection shrank and this is not a replay, saved picks lose IDs no
        /// longer selected, empty picks are dropped and the labels cleared. Otherwise, if expansion
        /// is on, each selection group (all on a replay, only the newest pick otherwise) is
        /// replaced by the union of floods from its members. A cancelled flood steps the selection
        /// back and stops.
        /// </summary>
        private void ExtendedSelection(bool reSelect)
        {

            if (false == reSelect && this.selectEntityCount > this.selectEntity.Count) {
                for (int index1 = 0; index1 < this.backupSelectEntityIDsList.Count; index1++) {
                    var list = this.backupSelectEntityIDsList[index1];
                    for (int index2 = 0; index2 < list.Count; index2++) {
                        if (false == this.selectEntity.ContainsEntity(list[index2])) {
                            list.RemoveAt(index2);
                            index2--;
                        }
                    }
                    if (0 == list.Count) {
                        this.backupSelectEntityIDsList.RemoveAt(index1);
                        index1--;
                    }
                }

                this.selectEntityCount = this.selectEntity.Count;
                this.ClearRubberItem();
            } else {
                this.selectEntityCount = this.selectEntity.Count;

                if (0 == this.selectEntity.Count) {
                    this.ClearRubberItem();
                    return;
                }
                // With expansion off the selection is kept as picked; the count was already
                // updated above.
                if (false == this.IsPanelPointCheck) return;

                Application.ProgressBar.Start(true, "拡張要素の検索", 0, 100, 1, 5);

                int count = 0;
                var selectDic = new Dictionary<int, DbEntities>();
                if (reSelect) {
                    for (int index = 0; index < this.selectEntity.Count; index++) {
                        if (false == selectDic.ContainsKey(this.selectEntity[index].SelectNo)) {
                            int no = this.selectEntity[index].SelectNo;
                            selectDic.Add(no, new DbEntities());
                        }
                        DbEntity entity = this.selectEntity[index].Entity;
                        selectDic[this.selectEntity[index].SelectNo].Add(entity);
                    }
                } else {
                    // On a new pick only the group of the last selected item is grown, and its IDs
                    // as picked are saved for replay.
                    int index0 = this.selectEntity.Count - 1;
                    int no = this.selectEntity[index0].SelectNo;
                    selectDic.Add(no, new DbEntities());
                    var idList = new List<uint>();
                    for (int index = 0; index < this.selectEntity.Count; index++) {
                        if (no == this.selectEntity[index].SelectNo) {
                            DbEntity entity = this.selectEntity[index].Entity;
                            selectDic[no].Add(entity);
                            idList.Add(this.selectEntity[index].Entity.ID);
                        }
                    }
                    this.backupSelectEntityIDsList.Add(idList);
                }

                DbEntities keyEntities = new DbEntities();
                foreach (int key in selectDic.Keys) {
                    var newEntities = new DbEntities();
                    foreach (DbEntity entity in selectDic[key]) {
                        // Members are removed and then come back as one grown group.
                        this.selectEntity.Remove(entity.ID);
                        // Entities already reached by an earlier flood in this call are not
                        // flooded again.
                        if (keyEntities.Contains(entity.ID)) continue;
                        if (newEntities.Contains(entity.ID)) continue;

                        var extendedEntityIDs = this.ExtendedSelectionForEntity(entity, true, this.routeEntityToPointList.Count, ref count);
                        if (0 == extendedEntityIDs.Count) {
                            this.selectEntity.Back();
                            this.selectEntityCount = this.selectEntity.Count;
                            Application.ProgressBar.Set(100);
                            Application.ProgressBar.End();
                            return;
                        }
                        foreach (uint uid in extendedEntityIDs.Keys) {
                            newEntities.Add(this.FindEntity(uid));
                        }
                    }
                    this.selectEntity.Add(newEntities);
                    keyEntities.Add(newEntities);
                }
                this.selectEntityCount = this.selectEntity.Count;
                Application.ProgressBar.Set(100);
                Application.ProgressBar.End();
            }
        }
        /// <summary>
        /// isParent true: the new node becomes a child of baseTree. With divide, the new node also
        /// takes over all of baseTree's earlier children, and baseTree is cut to end at line.S,
        /// which splits baseTree there. isParent false: the new node becomes the parent of a root
        /// baseTree, or, when baseTree has a parent, a reversed sibling under that parent.
        /// </summary>
        private EntityChainTree CreateEntityChainTree(EntityChainTree baseTree, bool isParent, bool divide, Line line)
        {
            var retTree = new EntityChainTree();
            retTree.Attribute.SPoint = line.S;
            retTree.Attribute.EPoint = line.E;
            retTree.Attribute.InfoUpdate();

            if (true == isParent) {
                retTree.Parent = baseTree;
                baseTree.Children.Add(retTree);
                if (true == divide) {
                    // Example: baseTree has children A and B, and N was just appended. A and B
                    // move under N, and the removal leaves baseTree with only N.
                    for (int index = 0; index < baseTree.Children.Count - 1; index++) {
                        baseTree.Children[index].Parent = retTree;
                        retTree.Children.Add(baseTree.Children[index]);
                    }
                    if (1 < baseTree.Children.Count) {
                        do {
                            baseTree.Children.RemoveAt(0);
                        }
                        while (1 < baseTree.Children.Count);
                    }
                    baseTree.Attribute.EPoint = line.S;
                    baseTree.Attribute.InfoUpdate();
                }
            } else {
                if (null == baseTree.Parent) {
                    baseTree.Parent = retTree;
                    retTree.Children.Add(baseTree);
                } else {
                    retTree.Attribute.Swape();
                    retTree.Parent = baseTree.Parent;
                    baseTree.Parent.Children.Add(retTree);
                }
            }
            return retTree;
        }
        private EntityChainTree CreateEntityChainTree(EntityChainTree baseTree, bool isParent, Line line)
        {
            return this.CreateEntityChainTree(baseTree, isParent, false, line);
        }

        /// <summary>
        /// Grows one tree from the first remaining segment and takes every attached segment out of
        /// the list. nextBranch grows while it is walked, and the walk runs twice. Pass 0 joins by
        /// end contact, T contact and crossings; pass 1 also collects in-line segments that are
        /// apart, to bridge gaps. The root is found by climbing Parent links. Returns null on
        /// cancel.
        /// </summary>
        private EntityChainTree SetEntityChainTree(List<EntityToPointAttribute> selectEntityToPointList, bool setProgressBar, int progressBarMaxCount, ref int progressBarCount)
        {
            if (0 == selectEntityToPointList.Count) return null;

            var rootAttribute = selectEntityToPointList[0];
            selectEntityToPointList.RemoveAt(0);

            var rootTree = new EntityChainTree();
            rootTree.Attribute.SPoint = rootAttribute.SPoint;
            rootTree.Attribute.EPoint = rootAttribute.EPoint;
            rootTree.Attribute.IsArc = rootAttribute.IsArc;
            rootTree.Attribute.InfoUpdate();

            List<EntityChainTree> nextBranch = new List<EntityChainTree>();
            nextBranch.Add(rootTree);

            for (int count = 0; count < 2; count++) {
                for (int bindex = 0; bindex < nextBranch.Count; bindex++) {
                    var keyTree = nextBranch[bindex];
                    var samusVactorList = new List<EntityToPointAttribute>();
                    for (int index = 0; index < selectEntityToPointList.Count; index++) {
                        double tParam = 0.001;
                        var attribute = selectEntityToPointList[index];
                        if (true == attribute.IsArc || true == keyTree.Attribute.IsArc) {
                            tParam = 0.01;
                        }
                        // The four end-contact cases set the orientation. Segments at the key's
                        // start are laid to end there and become its parent or a reversed sibling;
                        // segments at the key's end are laid to start there and become children.
                        if (true == keyTree.Attribute.SPoint.IsNear(attribute.SPoint, tParam)) {
                            var tLine = new Line(attribute.EPoint, attribute.SPoint);
                            var addTree = this.CreateEntityChainTree(keyTree, false, tLine);
                            addTree.Attribute.IsArc = attribute.IsArc;
                            nextBranch.Add(addTree);
                            selectEntityToPointList.RemoveAt(index);
                            index--;
                            continue;
                        }
                        if (true == keyTree.Attribute.SPoint.IsNear(attribute.EPoint, tParam)) {
                            var tLine = new Line(attribute.SPoint, attribute.EPoint);
                            var addTree = this.CreateEntityChainTree(keyTree, false, tLine);
                            addTree.Attribute.IsArc = attribute.IsArc;
                            nextBranch.Add(addTree);
                            selectEntityToPointList.RemoveAt(index);
                            index--;
                            continue;
                        }
                        if (true == keyTree.Attribute.EPoint.IsNear(attribute.SPoint, tParam)) {
                            var tLine = new Line(attribute.SPoint, attribute.EPoint);
                            var addTree = this.CreateEntityChainTree(keyTree, true, tLine);
                            addTree.Attribute.IsArc = attribute.IsArc;
                            nextBranch.Add(addTree);
                            selectEntityToPointList.RemoveAt(index);
                            index--;
                            continue;
                        }
                        if (true == keyTree.Attribute.EPoint.IsNear(attribute.EPoint, tParam)) {
                            var tLine = new Line(attribute.EPoint, attribute.SPoint);
                            var addTree = this.CreateEntityChainTree(keyTree, true, tLine);
                            addTree.Attribute.IsArc = attribute.IsArc;
                            nextBranch.Add(addTree);
                            selectEntityToPointList.RemoveAt(index);
                            index--;
                            continue;
                        }
                        if (true == keyTree.Attribute.IsArc) continue;

                        Line crossPoint = new Line();
                        // With no crossing, pass 1 collects a non-arc segment that is in line with
                        // the key (its start projects onto itself) but touches neither of the
                        // key's points.
                        if (false == Line.GetCrossPoint(keyTree.Attribute.SPoint, keyTree.Attribute.EPoint, attribute.SPoint, attribute.EPoint, ref crossPoint)) {
                            if ((1 == count) && (false == attribute.IsArc)) {
                                var pPoint = Line.Project(keyTree.Attribute.SPoint, keyTree.Attribute.EPoint, attribute.SPoint);

                                if (pPoint.IsNear(attribute.SPoint)) {
                                    if (false == Line.IsOnLine(keyTree.Attribute.SPoint, keyTree.Attribute.EPoint, attribute.SPoint)) {
                                        if (false == Line.IsOnLine(keyTree.Attribute.SPoint, keyTree.Attribute.EPoint, attribute.EPoint)) {
                                            samusVactorList.Add(attribute);
                                            continue;
                                        }
                                    }
                                }
                            }

                            continue;
                        }
                        {
                            Line tLine;
                            // The candidate's start lies on the key, as at a T. The key is split
                            // at that point, the tail becomes a divided child, and the candidate
                            // hangs from the split point.
                            if (true == Line.IsOnLine(keyTree.Attribute.SPoint, keyTree.Attribute.EPoint, attribute.SPoint)) {
                                tLine = new Line(attribute.SPoint, keyTree.Attribute.EPoint);
                                var addTree1 = this.CreateEntityChainTree(keyTree, true, true, tLine);
                                addTree1.Attribute.IsArc = keyTree.Attribute.IsArc;
                                nextBranch.Add(addTree1);
                                tLine = new Line(attribute.SPoint, attribute.EPoint);
                                var addTree2 = this.CreateEntityChainTree(keyTree, true, tLine);
                                addTree2.Attribute.IsArc = attribute.IsArc;
                                nextBranch.Add(addTree2);
                                selectEntityToPointList.RemoveAt(index);
                                index--;
                                continue;
                            }
                            if (true == Line.IsOnLine(keyTree.Attribute.SPoint, keyTree.Attribute.EPoint, attribute.EPoint)) {
                                tLine = new Line(attribute.EPoint, keyTree.Attribute.EPoint);
                                var addTree1 = this.CreateEntityChainTree(keyTree, true, true, tLine);
                                addTree1.Attribute.IsArc = keyTree.Attribute.IsArc;
                                nextBranch.Add(addTree1);
                                tLine = new Line(attribute.EPoint, attribute.SPoint);
                                var addTree2 = this.CreateEntityChainTree(keyTree, true, tLine);
                                addTree2.Attribute.IsArc = attribute.IsArc;
                                nextBranch.Add(addTree2);
                                selectEntityToPointList.RemoveAt(index);
                                index--;
                                continue;
                            }
                            // The key touches the candidate's interior; only non-arc candidates
                            // longer than MinLength are split.
                            if (attribute.SPoint.Distance(attribute.EPoint) > this.MinLength && false == attribute.IsArc) {
                                // The key's start lies on the candidate. The candidate's first
                                // part becomes the parent or a sibling ending at key.SPoint, and
                                // the second part its child from that point.
                                if (true == Line.IsOnLine(attribute.SPoint, attribute.EPoint, keyTree.Attribute.SPoint)) {
                                    tLine = new Line(attribute.SPoint, keyTree.Attribute.SPoint);
                                    var addTree1 = this.CreateEntityChainTree(keyTree, false, tLine);
                                    addTree1.Attribute.IsArc = attribute.IsArc;
                                    nextBranch.Add(addTree1);
                                    tLine = new Line(keyTree.Attribute.SPoint, attribute.EPoint);
                                    var addTree2 = this.CreateEntityChainTree(addTree1, true, tLine);
                                    addTree2.Attribute.IsArc = attribute.IsArc;
                                    nextBranch.Add(addTree2);
                                    selectEntityToPointList.RemoveAt(index);
                                    index--;
                                    continue;
                                }
                                // The key's end lies on the candidate. Both parts of the candidate
                                // become children of the key starting at its end.
                                if (true == Line.IsOnLine(attribute.SPoint, attribute.EPoint, keyTree.Attribute.EPoint)) {
                                    tLine = new Line(keyTree.Attribute.EPoint, attribute.SPoint);
                                    var addTree1 = this.CreateEntityChainTree(keyTree, true, tLine);
                                    addTree1.Attribute.IsArc = attribute.IsArc;
                                    nextBranch.Add(addTree1);
                                    tLine = new Line(keyTree.Attribute.EPoint, attribute.EPoint);
                                    var addTree2 = this.CreateEntityChainTree(keyTree, true, tLine);
                                    addTree2.Attribute.IsArc = attribute.IsArc;
                                    nextBranch.Add(addTree2);
                                    selectEntityToPointList.RemoveAt(index);
                                    index--;
                                    continue;
                                }
                            }
                        }
                    }
                    // Progress is advanced only in pass 0, once per key node.
                    if (0 == count && setProgressBar) {
                        int position = progressBarCount;
                        int barValue = position * 100 / progressBarMaxCount;
                        progressBarCount = position + 1;
                        if (Application.ProgressBar.Set(barValue)) {
                            return null;
                        }
                    }
                    // Gap bridging. Any parent or sibling sets one of the before flags, and any
                    // child sets one of the back flags, so a node is bridged backward only when it
                    // has no parent and forward only when it has no children.
                    if (0 < samusVactorList.Count) {
                        bool beforeParallel = false;
                        bool beforeBack = false;
                        {
                            var keyParent = keyTree.Parent;
                            if (null != keyParent) {
                                beforeParallel = keyTree.Attribute.Vector.IsParallel(keyParent.Attribute.Vector);
                                beforeBack = (true == beforeParallel) ? beforeBack : true;
                                for (int index = 0; index < keyTree.Parent.Children.Count && false == beforeParallel; index++) {
                                    if (keyTree != keyTree.Parent.Children[index]) {
                                        {
                                            var tParent = keyTree.Parent.Children[index];
                                            beforeParallel = keyTree.Attribute.Vector.IsParallel(tParent.Attribute.Vector);
                                            beforeBack = (true == beforeParallel) ? beforeBack : true;
                                        }
                                    }
                                }
                            }
                        }
                        bool backParallel = false;
                        bool backNotBack = false;
                        {
                            for (int index = 0; index < keyTree.Children.Count && false == backParallel; index++) {
                                {
                                    var tChild = keyTree.Children[index];
                                    backParallel = keyTree.Attribute.Vector.IsParallel(tChild.Attribute.Vector);
                                    backNotBack = (true == backParallel) ? backNotBack : true;
                                }
                            }
                        }
                        if (false == beforeParallel && false == beforeBack) {
                            // Backward search runs against the key's direction from its start; the
                            // forward search below runs along it from its end.
                            var nextVactor = -keyTree.Attribute.Vector;
                            var samusVactor = this.GetAttributeOfSameVectorAndNearPoint(keyTree.Attribute.SPoint, nextVactor, samusVactorList);
                            var tLine = new Line();
                            if (true == this.GetAddLine(keyTree, false, samusVactor, ref tLine)) {
                                var addTree = this.CreateEntityChainTree(keyTree, false, tLine);
                                addTree.Attribute.IsArc = samusVactor.IsArc;
                                nextBranch.Add(addTree);
                                selectEntityToPointList.Remove(samusVactor);
                            }
                        }
                        if (false == backParallel && false == backNotBack) {
                            var nextVactor = keyTree.Attribute.Vector;
                            var samusVactor = this.GetAttributeOfSameVectorAndNearPoint(keyTree.Attribute.EPoint, nextVactor, samusVactorList);
                            var tLine = new Line();
                            if (true == this.GetAddLine(keyTree, true, samusVactor, ref tLine)) {
                                var addTree = this.CreateEntityChainTree(keyTree, true, tLine);
                                addTree.Attribute.IsArc = samusVactor.IsArc;
                                nextBranch.Add(addTree);
                                selectEntityToPointList.Remove(samusVactor);
                            }
                        }
                    }
                }
            }
            // Attachments at the start may have put new parents above the first root, so the code
            // climbs to the real top.
            var routeTree = rootTree.Parent;
            if (null != routeTree) {
                do {
                    rootTree = routeTree;
                    routeTree = rootTree.Parent;
                }
                while (null != routeTree);
            }
            if (true == this.IsToleranceCheck) {
                this.CorrectTo90DegreeBranch(rootTree);
            }
            return rootTree;
        }
        /// <summary>
        /// Among candidates lying wholly ahead of keyPoint along keyVector (both ends with a
        /// non-negative component), returns the one with the nearest end. Example: keyPoint 0 and
        /// vector +x, with candidates 5–9 and 12–15, returns the first; a candidate at −3 to −1 is
        /// skipped. Returns null when none qualifies.
        /// </summary>
        private EntityToPointAttribute GetAttributeOfSameVectorAndNearPoint(Point keyPoint, Point keyVector, List<EntityToPointAttribute> parallelList)
        {
            EntityToPointAttribute retAttribute = null;
            double keyLength = 0.0;
            for (int index = 0; index < parallelList.Count; index++) {
                if (0 > Point.ComponentsOfVector(parallelList[index].SPoint - keyPoint, keyVector)) continue;
                if (0 > Point.ComponentsOfVector(parallelList[index].EPoint - keyPoint, keyVector)) continue;
                double length1 = keyPoint.Distance(parallelList[index].SPoint);
                double length2 = keyPoint.Distance(parallelList[index].EPoint);
                if (null == retAttribute) {
                    keyLength = length1;
                    retAttribute = parallelList[index];
                }
                if (keyLength > length1) {
                    keyLength = length1;
                    retAttribute = parallelList[index];
                }
                if (keyLength > length2) {
                    keyLength = length2;
                    retAttribute = parallelList[index];
                }
            }
            return retAttribute;
        }
        /// <summary>
        /// Builds the bridge from the key's end (isParent) or to the key's start, choosing the
        /// candidate end by IsPush. It fails when the candidate is null or when the end IsPush
        /// points at is already joined.
        /// </summary>
        private bool GetAddLine(EntityChainTree entityChainTree, bool isParent, EntityToPointAttribute attribute, ref Line retLine)
        {
            if (null == attribute) return false;
            bool IsPush = false;
            // IsPush is true when the candidate's start is farther than its end from the measured
            // key point: the key's start for isParent, the key's end otherwise.
            if (isParent) {
                if ((entityChainTree.Attribute.SPoint.Distance(attribute.SPoint) > entityChainTree.Attribute.SPoint.Distance(attribute.EPoint))) {
                    IsPush = true;
                } else {
                    IsPush = false;
                }
            } else {
                if ((entityChainTree.Attribute.EPoint.Distance(attribute.SPoint) > entityChainTree.Attribute.EPoint.Distance(attribute.EPoint))) {
                    IsPush = true;
                } else {
                    IsPush = false;
                }
            }
            if (true == IsPush) {
                if (true == attribute.IsNearPointE) return false;
            } else {
                if (true == attribute.IsNearPointS) return false;
            }

            if (isParent) {
                if (true == IsPush) {
                    retLine = new Line(entityChainTree.Attribute.EPoint, attribute.SPoint);
                } else {
                    retLine = new Line(entityChainTree.Attribute.EPoint, attribute.EPoint);
                }
            } else {
                if (true == IsPush) {
                    retLine = new Line(attribute.SPoint, entityChainTree.Attribute.SPoint);
                } else {
                    retLine = new Line(attribute.EPoint, entityChainTree.Attribute.SPoint);
                }
            }
            return true;
        }
        /// <summary>
        /// Squares corners, recursively, when tolerance is on. A non-parallel child with one
        /// grandchild that is shorter than MinLength (measured from the grandchild's start to the
        /// crossing) or is an arc is removed. The grandchild takes its place, and the parent's end
        /// and the grandchild's start move to the crossing of their lines. Parallel children are
        /// later restarted at the parent's final end.
        /// </summary>
        private void CorrectTo90DegreeBranch(EntityChainTree entityChainTree)
        {
            List<int> chnageIndexList = new List<int>();
            bool isKeep = false;
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                var attribute = entityChainTree.Children[index].Attribute;
                if (true == entityChainTree.Attribute.Vector.IsParallel(attribute.Vector)) {
                    chnageIndexList.Add(index);
                    continue;
                }
                if (1 == entityChainTree.Children[index].Children.Count) {
                    var crossPoint = new Line();
                    var attribute1 = entityChainTree.Children[index].Children[0].Attribute.Line;
                    var attribute2 = entityChainTree.Attribute.Line;
                    if (true == attribute2.GetCrossPoint(attribute1, ref crossPoint)) {
                        double tLength = entityChainTree.Children[index].Children[0].Attribute.SPoint.Distance(crossPoint.E);
                        // The first removal sets the parent's end; later ones may only lengthen
                        // the parent, never shorten it.
                        if (tLength < this.MinLength || true == entityChainTree.Children[index].Attribute.IsArc) {
                            {
                                var tc = entityChainTree.Children[index].Children;
                                entityChainTree.Children[index] = tc[0];
                                entityChainTree.Children[index].Parent = entityChainTree;
                            }
                            if (false == isKeep) {
                                entityChainTree.Attribute.EPoint = crossPoint.S;
                                entityChainTree.Attribute.InfoUpdate();

                                entityChainTree.Children[index].Attribute.SPoint = crossPoint.E;
                                entityChainTree.Children[index].Attribute.InfoUpdate();
                                isKeep = true;
                            } else {
                                var cAttribute = entityChainTree.Attribute;
                                {
                                    double tPos = cAttribute.Length;
                                    if (tPos < cAttribute.SPoint.Distance(crossPoint.S)) {
                                        entityChainTree.Attribute.EPoint = crossPoint.S;
                                        entityChainTree.Attribute.InfoUpdate();
                                    }
                                }
                                entityChainTree.Children[index].Attribute.SPoint = crossPoint.E;
                                entityChainTree.Children[index].Attribute.InfoUpdate();
                            }
                        }
                    }
                } else if (2 == entityChainTree.Children[index].Children.Count && 1 == entityChainTree.Children.Count) {
                    var attribute3 = entityChainTree.Children[index].Children[1].Attribute;
                    if (true == entityChainTree.Children[index].Children[0].Attribute.Vector.IsParallel(attribute3.Vector)) {
                        var vecTree = entityChainTree.Children[index].Children[1];

                        var crossPoint = new Line();
                        var attribute1 = entityChainTree.Children[index].Children[0].Attribute.Line;
                        var attribute2 = entityChainTree.Attribute.Line;
                        if (true == attribute2.GetCrossPoint(attribute1, ref crossPoint)) {
                            double tLength = entityChainTree.Children[index].Children[0].Attribute.SPoint.Distance(crossPoint.E);
                            if (tLength < this.MinLength || true == entityChainTree.Children[index].Attribute.IsArc) {
                                {
                                    var tc = entityChainTree.Children[index].Children;
                                    entityChainTree.Children[index] = tc[0];
                                    entityChainTree.Children[index].Parent = entityChainTree;
                                }
                                entityChainTree.Children.Add(vecTree);
                                vecTree.Parent = entityChainTree;

                                entityChainTree.Attribute.EPoint = crossPoint.S;
                                entityChainTree.Attribute.InfoUpdate();

                                entityChainTree.Children[index].Attribute.SPoint = crossPoint.E;
                                entityChainTree.Children[index].Attribute.InfoUpdate();

                                vecTree.Attribute.SPoint = crossPoint.E;
                                vecTree.Attribute.InfoUpdate();
                            }
                        }
                    }
                }
            }
            // Parallel children restart at the parent's final end, so straight runs stay joined
            // after corner moves.
            for (int index = 0; index < chnageIndexList.Count; index++) {
                var pAttribute = entityChainTree.Attribute;
                entityChainTree.Children[chnageIndexList[index]].Attribute.SPoint = pAttribute.EPoint;
                entityChainTree.Children[chnageIndexList[index]].Attribute.InfoUpdate();
            }

            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                this.CorrectTo90DegreeBranch(entityChainTree.Children[index]);
            }
        }
        /// <summary>
        /// Turns the current selection into trees. Fresh records are made from the selected
        /// entities, not the cached ones. Those records are joined and trimmed, then consumed one
        /// tree at a time, with overlaps split off into extra roots. Returns false on cancel; the
        /// tree list is then partial, and SelectChangedEntity restores the previous one.
        /// </summary>
        private bool SetEntityChainTreeList(bool setProgressBar)
        {
            if (true == setProgressBar)
                Application.ProgressBar.Start(true, "経路情報の生成", 0, 100, 1, 5);
            this.entityChainTreeList = new List<EntityChainTree>();

            var copyEntities = this.selectEntity.GetEntities();
            {
                var selectEntityToPointList = new List<EntityToPointAttribute>();
                foreach (DbEntity entity in copyEntities) {
                    var attribute1 = this.GetRouteEntityToPoint(entity);
                    if (null == attribute1) continue;
                    selectEntityToPointList.Add(attribute1);
                }

                if (true == setProgressBar) {
                    if (Application.ProgressBar.Set(10))
                        return false;
                }

                this.JoinStraightLine(selectEntityToPointList);
                if (true == setProgressBar) {
                    if (Application.ProgressBar.Set(20)) {
                        Application.ProgressBar.End();
                        return false;
                    }
                }

                this.TrimCrossLine(selectEntityToPointList);
                if (true == setProgressBar) {
                    if (Application.ProgressBar.Set(30)) {
                        Application.ProgressBar.End();
                        return false;
                    }
                }

                int progressBarMaxCount = selectEntityToPointList.Count;
                // Integer start offset. Example: 250 records give 250 / 100 × 30 = 60; fewer than
                // 100 give 0.
                int progressBarCount = progressBarMaxCount / 100 * 30;
                while (0 < selectEntityToPointList.Count) {
                    EntityChainTree rootTree1 = this.SetEntityChainTree(selectEntityToPointList, setProgressBar, progressBarMaxCount,
                                                                        ref progressBarCount);
                    if (null != rootTree1) {
                        List<EntityChainTree> entityChainTrees = this.SeparateOverLappingRoute(rootTree1);
                        this.entityChainTreeList.AddRange(entityChainTrees);
                    } else {
                        if (true == setProgressBar) {
                            Application.ProgressBar.End();
                        }
                        return false;
                    }
                }
            }
            if (true == setProgressBar) {
                Application.ProgressBar.Set(100);
                Application.ProgressBar.End();
            }
            return true;
        }
        private bool SetEntityChainTreeList()
        {
            return this.SetEntityChainTreeList(false);
        }
        /// <summary>
        /// Detaches children that run along the parent's line without simply continuing from its
        /// end; those with children of their own become new roots in list, and leaves are dropped.
        /// Then, among siblings that start together in the same direction, the longer one is kept.
        /// Finally the method recurses.
        /// </summary>
        private void SeparateOverLappingRoute(EntityChainTree keyChainTree, List<EntityChainTree> list)
        {
            for (int index = 0; index < keyChainTree.Children.Count; index++) {
                var attribute = keyChainTree.Attribute;
                bool isBack = false;
                if (keyChainTree.Children[index].Attribute.Vector.IsParallel(attribute.Vector, ref isBack)) {
                    if (isBack == false) {
                        if (true == keyChainTree.Attribute.EPoint.IsNear(keyChainTree.Children[index].Attribute.SPoint)) continue;
                    }

                    if (0 < keyChainTree.Children[index].Children.Count) {
                        list.Add(keyChainTree.Children[index]);
                        keyChainTree.Children[index].Parent = null;
                    }
                    keyChainTree.Children.RemoveAt(index);
                    index--;
                }
            }

            for (int index = 0; index < keyChainTree.Children.Count - 1; index++) {
                int index2 = index + 1;
                while (1 < keyChainTree.Children.Count) {
                    var aT = keyChainTree.Children[index2].Attribute;
                    bool isBack = false;
                    if (true == keyChainTree.Children[index].Attribute.Vector.IsParallel(aT.Vector, ref isBack)) {
                        if (false == isBack) {
                            var aT1 = keyChainTree.Children[index].Attribute;
                            if (true == keyChainTree.Children[index2].Attribute.SPoint.IsNear(aT1.SPoint)) {
                                var cKT = keyChainTree.Children[index].Attribute;
                                var aT2 = keyChainTree.Children[index2].Attribute;
                                if (cKT.Length > aT2.Length) {
                                    if (0 < keyChainTree.Children[index2].Children.Count) {
                                        list.Add(keyChainTree.Children[index2]);
                                        keyChainTree.Children[index2].Parent = null;
                                    }
                                    keyChainTree.Children.RemoveAt(index2);
                                    index--;
                                    index2--;
                                } else {
                                    if (0 < keyChainTree.Children[index].Children.Count) {
                                        list.Add(keyChainTree.Children[index]);
                                        keyChainTree.Children[index].Parent = null;
                                    }
                                    keyChainTree.Children.RemoveAt(index);
                                    index--;
                                    index2--;
                                }
                            }
                        }
                    }
                    index++;
                    index2++;
                    if (index >= keyChainTree.Children.Count - 1) break;
                }
            }
            for (int index = 0; index < keyChainTree.Children.Count; index++) {
                this.SeparateOverLappingRoute(keyChainTree.Children[index], list);
            }
        }
        /// <summary>
        /// retList grows while it is walked, so subtrees detached from earlier roots are checked as
        /// well.
        /// </summary>
        private List<EntityChainTree> SeparateOverLappingRoute(EntityChainTree entityChainTree)
        {
            var retList = new List<EntityChainTree>();
            retList.Add(entityChainTree);
            for (int index = 0; index < retList.Count; index++) {
                this.SeparateOverLappingRoute(retList[index], retList);
            }
            return retList;
        }
        /// <summary>
        /// Resets every node to Panel references with an empty size, and moves it back onto its
        /// saved centre line; the node count becomes the rebuild's progress maximum.
        /// </summary>
        private void ClearEntityChainTreeAttribute(EntityChainTree entityChainTree, ref int count)
        {
            count++;
            entityChainTree.Attribute.ReferenceLayer = ReferenceFlag.Panel;
            entityChainTree.Attribute.LayerID = 0;
            entityChainTree.Attribute.PurposeID = 0;
            entityChainTree.Attribute.PartsSubSetID = 0;
            entityChainTree.Attribute.ReferenceSize = ReferenceFlag.Panel;
            entityChainTree.Attribute.Size = new Size();
            entityChainTree.Attribute.MoveCenterLine();
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                this.ClearEntityChainTreeAttribute(entityChainTree.Children[index], ref count);
            }
        }
        private int ClearEntityChainTreeAttribute()
        {
            int count = 0;
            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];
                this.ClearEntityChainTreeAttribute(rootTree, ref count);
            }
            return count;
        }

        /// <summary>
        /// Collects the unbranched run through a node. It walks up while the parent has a single
        /// child and down while the node has a single child, stopping at nodes whose layer or size
        /// reference is not Panel. Parents are inserted at the front, so the list stays in route
        /// order.
        /// </summary>
        private void GetBetweenBranchesTrees(EntityChainTree baseEntityChainTree, List<EntityChainTree> betweenBranchesTrees, bool isLayer)
        {
            if (null != baseEntityChainTree.Parent) {
                if (1 == baseEntityChainTree.Parent.Children.Count) {
                    if (false == betweenBranchesTrees.Contains(baseEntityChainTree.Parent)) {
                        var reference = (true == isLayer) ? baseEntityChainTree.Parent.Attribute.ReferenceLayer : baseEntityChainTree.Parent.Attribute.ReferenceSize;
                        if (ReferenceFlag.Panel == reference) {
                            betweenBranchesTrees.Insert(0, baseEntityChainTree.Parent);
                            this.GetBetweenBranchesTrees(baseEntityChainTree.Parent, betweenBranchesTrees, isLayer);
                        }
                    }
                }
            }
            if (1 == baseEntityChainTree.Children.Count) {
                if (false == betweenBranchesTrees.Contains(baseEntityChainTree.Children[0])) {
                    var reference = (true == isLayer) ? baseEntityChainTree.Children[0].Attribute.ReferenceLayer : baseEntityChainTree.Children[0].Attribute.ReferenceSize;
                    if (ReferenceFlag.Panel == reference) {
                        betweenBranchesTrees.Add(baseEntityChainTree.Children[0]);
                        this.GetBetweenBranchesTrees(baseEntityChainTree.Children[0], betweenBranchesTrees, isLayer);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the purpose's own size when its type and sanitary flag match the subset's
        /// category, otherwise the subset's default plan size. Returns null when the purpose, its
        /// subset or the given subset is missing.
        /// </summary>
        private Size GetPurposeSize(uint purposeID, uint partsSubSetID)
        {
            Size returnSize = null;
            var purpose = this.FindEntity(purposeID) as Purpose;
            if (null != purpose) {
                var purposeSubset = this.FindEntity(purpose.SubSetID) as PartsSubSet;
                var subset = this.FindEntity(partsSubSetID) as PartsSubSet;
                if (null != purposeSubset && null != subset) {
                    returnSize = new Size();
                    returnSize.Category = subset.GetSizeCategory();
                    if (purpose.Size.Type == returnSize.Type && purpose.Size.IsSanitaryCategory() == returnSize.IsSanitaryCategory()) {
                        returnSize.Copy(purpose.Size);
                    } else {
                        returnSize.Copy(subset.GetDefaultPlanSize());
                    }
                }
            }
            return returnSize;
        }
        /// <summary>
        /// The first text rectangle holding the segment (result Plane or On) sets the node's layer
        /// and purpose. In duct mode with a valid panel subset, the panel's subset and size are
        /// used; otherwise the layer's subset and the purpose size. Then the method recurses.
        /// </summary>
        private void AddLayerAttributeFromTextEntity(EntityChainTree entityChainTree)
        {
            Dictionary<uint, TexToLayerAttribute> TexToLayerDic = null;
            if (0 == materialMode) {
                TexToLayerDic = this.texToLayerPipeDic;
            } else {
                TexToLayerDic = this.texToLayerDuctDic;
            }

            foreach (TexToLayerAttribute tAttribute in TexToLayerDic.Values) {
                var line = entityChainTree.Attribute.Line;
                var IsValid = tAttribute.Rectangle.ContainsPlane(line);
                if (Rectangle.ContainsRes.Empty == IsValid) continue;
                if (Rectangle.ContainsRes.Plane == IsValid ||
                    Rectangle.ContainsRes.On == IsValid) {
                    entityChainTree.Attribute.ReferenceLayer = ReferenceFlag.Entity;
                    entityChainTree.Attribute.LayerID = tAttribute.LayerID;
                    entityChainTree.Attribute.PurposeID = tAttribute.PurposeID;
                    Size retSize = null;
                    if ((this.FindEntity(this.panel.PartsSubSetID) is PartsSubSet) && 1 == this.materialMode) {
                        entityChainTree.Attribute.PartsSubSetID = this.panel.PartsSubSetID;
                        retSize = this.GetSize();
                    } else {
                        entityChainTree.Attribute.PartsSubSetID = tAttribute.PartsSubSetID;
                        var pa = entityChainTree.Attribute;
                        retSize = this.GetPurposeSize(pa.PurposeID, pa.PartsSubSetID);
                    }
                    if (null != retSize) {
                        entityChainTree.Attribute.Size.Copy(retSize);
                    }
                    break;
                }
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                AddLayerAttributeFromTextEntity(entityChainTree.Children[index]);
            }
        }
        private void AddLayerAttributeFromTextEntity()
        {
            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];
                this.AddLayerAttributeFromTextEntity(rootTree);
            }
        }
        /// <summary>
        /// Copies the layer data of each text-derived node to the Panel nodes of its unbranched
        /// run, then keeps calling ExtendedLayerAttributeOfAll until a full sweep changes nothing.
        /// </summary>
        private void ExtendedLayerAttribute(EntityChainTree entityChainTree)
        {
            if (ReferenceFlag.Entity == entityChainTree.Attribute.ReferenceLayer) {
                var betweenBranchesTrees = new List<EntityChainTree>();
                this.GetBetweenBranchesTrees(entityChainTree, betweenBranchesTrees, true);
                for (int index = 0; index < betweenBranchesTrees.Count; index++) {
                    betweenBranchesTrees[index].Attribute.ReferenceLayer = ReferenceFlag.ExtendedEntity;
                    {
                        var pa = entityChainTree.Attribute;
                        betweenBranchesTrees[index].Attribute.LayerID = pa.LayerID;
                        pa = entityChainTree.Attribute;
                        betweenBranchesTrees[index].Attribute.PurposeID = pa.PurposeID;
                        pa = entityChainTree.Attribute;
                        betweenBranchesTrees[index].Attribute.PartsSubSetID = pa.PartsSubSetID;
                        pa = entityChainTree.Attribute;
                        betweenBranchesTrees[index].Attribute.ReferenceSize = pa.ReferenceSize;
                        var size = entityChainTree.Attribute.Size;
                        betweenBranchesTrees[index].Attribute.Size.Copy(size);
                    }
                }
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                this.ExtendedLayerAttribute(entityChainTree.Children[index]);
            }
        }
        private void ExtendedLayerAttribute()
        {
            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];
                this.ExtendedLayerAttribute(rootTree);
            }
            bool IsExtended;
            do {
                IsExtended = false;
                for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                    var rootTree = this.entityChainTreeList[index];
                    IsExtended = (true == this.ExtendedLayerAttributeOfAll(rootTree)) ? true : IsExtended;
                }
            } while (true == IsExtended);
        }
        /// <summary>
        /// For a Panel node, finds its run, takes its source from the parent before the run or the
        /// first non-Panel child after it, and copies that node's data to the whole run. Each
        /// change turns Panel nodes into Extended ones, so the fixed-point loop always ends.
        /// </summary>
        private bool ExtendedLayerAttributeOfAll(EntityChainTree entityChainTree)
        {
            bool IsExtended = false;
            if (ReferenceFlag.Panel == entityChainTree.Attribute.ReferenceLayer) {
                var betweenBranchesTrees = new List<EntityChainTree>();
                betweenBranchesTrees.Add(entityChainTree);
                this.GetBetweenBranchesTrees(entityChainTree, betweenBranchesTrees, true);
                EntityChainTree keyTree = null;
                if (null != betweenBranchesTrees[0].Parent) {
                    if (ReferenceFlag.Panel != betweenBranchesTrees[0].Parent.Attribute.ReferenceLayer) {
                        keyTree = betweenBranchesTrees[0].Parent;
                    }
                }
                if (null == keyTree) {
                    if (0 < betweenBranchesTrees[betweenBranchesTrees.Count - 1].Children.Count) {
                        for (int index = 0; index < betweenBranchesTrees[betweenBranchesTrees.Count - 1].Children.Count; index++) {
                            if (ReferenceFlag.Panel != betweenBranchesTrees[betweenBranchesTrees.Count - 1].Children[index].Attribute.ReferenceLayer) {
                                keyTree = betweenBranchesTrees[betweenBranchesTrees.Count - 1].Children[index];
                                break;
                            }
                        }
                    }
                }
                if (null != keyTree) {
                    for (int index = 0; index < betweenBranchesTrees.Count; index++) {
                        betweenBranchesTrees[index].Attribute.ReferenceLayer = ReferenceFlag.ExtendedEntity;
                        {
                            var pa = keyTree.Attribute;
                            betweenBranchesTrees[index].Attribute.LayerID = pa.LayerID;
                            pa = keyTree.Attribute;
                            betweenBranchesTrees[index].Attribute.PurposeID = pa.PurposeID;
                            pa = keyTree.Attribute;
                            betweenBranchesTrees[index].Attribute.PartsSubSetID = pa.PartsSubSetID;
                            pa = keyTree.Attribute;
                            betweenBranchesTrees[index].Attribute.ReferenceSize = pa.ReferenceSize;
                            var size = keyTree.Attribute.Size;
                            betweenBranchesTrees[index].Attribute.Size.Copy(size);
                        }
                    }
                    IsExtended = true;
                }
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                IsExtended = (true == this.ExtendedLayerAttributeOfAll(entityChainTree.Children[index])) ? true : IsExtended;
            }
            return IsExtended;
        }
        private void AddSizeAttributeFromTextEntity()
        {
            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];
                this.AddSizeAttributeFromTextEntity(rootTree);
            }
        }
        /// <summary>
        /// Reports whether the subset can supply a size at least as large as the text's MaxSize. In
        /// duct mode a subset of the wrong shape is swapped for the default rectangular or spiral
        /// subset. Circular sizes are compared with maxSizeDuctPhi, and non-duct sizes are looked
        /// up with FindPipeSize. Rectangular sizes, and calls without a subset, return true.
        /// Example: a circular 1200 against a maximum of 1000 gives false.
        /// </summary>
        private bool IsValidSizeOfPartsSubSet(uint partsSubSetID, Size textToSize)
        {
            var tSize = textToSize.Clone();
            PartsSubSet subSet = null;
            if (this.FindEntity(partsSubSetID) is PartsSubSet) {
                subSet = this.FindEntity(partsSubSetID) as PartsSubSet;
                if (null != subSet && 1 == this.materialMode) {
                    if (true == tSize.IsRectDuctType()) {
                        if (false == subSet.IsRectDuct()) {
                            subSet = this.FindEntity(this.rectMetalDuctPartsSubSetID) as PartsSubSet;
                        }
                    } else {
                        if (true == subSet.IsRectDuct()) {
                            subSet = this.FindEntity(this.spiralDuctPartsSubSetID) as PartsSubSet;
                        } else {
                            tSize.Category = subSet.GetSizeCategory();
                        }
                    }
                }
            }

            double ret = textToSize.MaxSize;
            if (null != subSet) {
                if (true == tSize.IsCircleDuctType()) {
                    ret = this.maxSizeDuctPhi;
                } else if (false == tSize.IsDuctType()) {
                    subSet.FindPipeSize(tSize);
                    ret = tSize.MaxSize;
                }
            }

            if (ret >= textToSize.MaxSize) return true;
            return false;
        }
        /// <summary>
        /// Copies each text-derived size along its unbranched run; EntityAndSubSetID sources also
        /// copy PartsSubSetID. It then repeats the whole-tree pass until nothing changes, and
        /// finally applies SetParallelSizeAttribute to each root, storing the result there when it
        /// is not empty.
        /// </summary>
        private void ExtendedSizeAttribute(EntityChainTree entityChainTree)
        {
            if (ReferenceFlag.Entity == entityChainTree.Attribute.ReferenceSize || ReferenceFlag.EntityAndSubSetID == entityChainTree.Attribute.ReferenceSize) {
                var betweenBranchesTrees = new List<EntityChainTree>();
                this.GetBetweenBranchesTrees(entityChainTree, betweenBranchesTrees, false);
                for (int index = 0; index < betweenBranchesTrees.Count; index++) {
                    betweenBranchesTrees[index].Attribute.ReferenceSize = ReferenceFlag.ExtendedEntity;
                    {
                        var size = entityChainTree.Attribute.Size;
                        betweenBranchesTrees[index].Attribute.Size.Copy(size);
                        if (ReferenceFlag.EntityAndSubSetID == entityChainTree.Attribute.ReferenceSize) {
                            betweenBranchesTrees[index].Attribute.ReferenceSize = ReferenceFlag.ExtendedEntityAndSubSetID;
                            var pa = entityChainTree.Attribute;
                            betweenBranchesTrees[index].Attribute.PartsSubSetID = pa.PartsSubSetID;
                        }
                    }
                }
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                this.ExtendedSizeAttribute(entityChainTree.Children[index]);
            }
        }
        private void ExtendedSizeAttribute()
        {
            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];
                this.ExtendedSizeAttribute(rootTree);
            }
            bool IsExtended = false;
            do {
                IsExtended = false;
                for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                    var rootTree = this.entityChainTreeList[index];
                    IsExtended = (true == this.ExtendedSizeAttributeOfAll(rootTree)) ? true : IsExtended;
                }
            } while (true == IsExtended);

            ValleLia.Tools.SizeTable table = Size.GetSizeTable(this.DocumentSettings);

            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var giveSize = new Size();
                if (ReferenceFlag.Panel != entityChainTreeList[index].Attribute.ReferenceSize) {
                    giveSize.Copy(entityChainTreeList[index].Attribute.Size);
                }
                this.SetParallelSizeAttribute(entityChainTreeList[index], giveSize, table);
                if (false == giveSize.IsEmpty()) {
                    entityChainTreeList[index].Attribute.Size = giveSize.Clone();
                }
            }
        }
        /// <summary>
        /// Nodes still at Panel, or whose layer no longer exists, take the panel's layer, purpose,
        /// subset and size. Every node gets the panel height on both ends.
        /// </summary>
        private void AddAttributeFromPanel(EntityChainTree entityChainTree, uint panelLayerID, uint panelPurposeID, uint panelPartsSubSetID, Size panelSize, double panelHeight)
        {
            if (ReferenceFlag.Panel == entityChainTree.Attribute.ReferenceLayer || false == (this.FindEntity(entityChainTree.Attribute.LayerID) is Layer)) {
                entityChainTree.Attribute.LayerID = panelLayerID;
                entityChainTree.Attribute.PurposeID = panelPurposeID;
                entityChainTree.Attribute.PartsSubSetID = panelPartsSubSetID;
                entityChainTree.Attribute.Size.Copy(panelSize);
            }
            entityChainTree.Attribute.SPoint.Z = panelHeight;
            entityChainTree.Attribute.EPoint.Z = panelHeight;
            entityChainTree.Attribute.InfoUpdate();

            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                AddAttributeFromPanel(entityChainTree.Children[index], panelLayerID, panelPurposeID, panelPartsSubSetID, panelSize, panelHeight);
            }
        }
        private void AddAttributeFromPanel()
        {
            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];

                var layerID = this.GetLayerID();
                var purposeID = this.GetLayerPurposeID();
                var panelPartsSubSetID = this.panel.PartsSubSetID;
                var panelSize = this.GetSize();

                var panelHeight = this.heightPanel.Height;

                this.AddAttributeFromPanel(rootTree, layerID, purposeID, panelPartsSubSetID, panelSize, panelHeight);
            }
        }

        /// <summary>
        /// Shifts a node sideways by half its width, or by a full width when isStraightOnly. The
        /// side comes from Cross(ZVector, Vector): for Vector (1,0,0) it is (0,1,0), and
        /// directionValue −1 flips it. With isStraightOnly, only parallel children are followed.
        /// </summary>
        private void OffsetAlignment(EntityChainTree entityChainTree, double directionValue, bool isStraightOnly)
        {
            var vector = ValleLia.Math.Point.Cross(ValleLia.Math.Point.ZVector, entityChainTree.Attribute.Vector).UnitVector();
            vector *= directionValue;

            var move = new Point();
            if (true == isStraightOnly) {
                move = vector * entityChainTree.Attribute.Size.Width;
            } else {
                double bolderWidth = entityChainTree.Attribute.Size.Width * 0.5;
                move = vector * bolderWidth;
            }
            entityChainTree.Attribute.Move(move);

            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                if (true == isStraightOnly) {
                    if (false == entityChainTree.Attribute.Vector.IsParallel(entityChainTree.Children[index].Attribute.Vector)) {
                        continue;
                    }
                }
                OffsetAlignment(entityChainTree.Children[index], directionValue, isStraightOnly);
            }
        }

        /// <summary>
        /// After offsetting, joins each node to its children at their line crossings. The first
        /// crossing child sets the parent's end. Later crossing children are first pushed a full
        /// width the other way, and the parent only lengthens. Children with no crossing restart at
        /// the parent's end.
        /// </summary>
        private void TrimCrossAlignment(EntityChainTree entityChainTree, double directionValue)
        {
            List<int> chnageIndexList = new List<int>();

            bool IsKeep = false;
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                var crossPoint = new Line();
                var line1 = entityChainTree.Attribute.Line;
                var line2 = entityChainTree.Children[index].Attribute.Line;
                if (true == line2.GetCrossPoint(line1, ref crossPoint)) {
                    if (false == IsKeep) {
                        entityChainTree.Attribute.EPoint = crossPoint.E;
                        entityChainTree.Attribute.InfoUpdate();
                        entityChainTree.Children[index].Attribute.SPoint = crossPoint.E;
                        entityChainTree.Children[index].Attribute.InfoUpdate();
                        IsKeep = true;
                    } else {
                        this.OffsetAlignment(entityChainTree.Children[index], directionValue * -1, true);
                        line1 = entityChainTree.Attribute.Line;
                        Line line2_ = entityChainTree.Children[index].Attribute.Line;
                        if (true == line2_.GetCrossPoint(line1, ref crossPoint)) {
                            var p = entityChainTree.Attribute;
                            double tLength = p.Length;
                            if (tLength < p.SPoint.Distance(crossPoint.E)) {
                                entityChainTree.Attribute.EPoint = crossPoint.E;
                                entityChainTree.Attribute.InfoUpdate();
                            }
                            entityChainTree.Children[index].Attribute.SPoint = crossPoint.E;
                            entityChainTree.Children[index].Attribute.InfoUpdate();
                        }
                    }
                } else {
                    chnageIndexList.Add(index);
                }
            }
            for (int index = 0; index < chnageIndexList.Count; index++) {
                var pAttribute = entityChainTree.Attribute;
                entityChainTree.Children[chnageIndexList[index]].Attribute.SPoint = pAttribute.EPoint;
                entityChainTree.Children[chnageIndexList[index]].Attribute.InfoUpdate();
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                this.TrimCrossAlignment(entityChainTree.Children[index], directionValue);
            }
        }

        /// <summary>
        /// Every node is offset before any trimming starts, because trimming intersects the offset
        /// lines of parent and child.
        /// </summary>
        private void ChangeAlignment()
        {
            double direction = 1.0;
            if (true == this.expansionPanel.IsAlignmentLeft) {
                direction = -1.0;
            }
            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];
                this.OffsetAlignment(rootTree, direction, false);
            }

            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];
                this.TrimCrossAlignment(rootTree, direction);
            }
        }

        /// <summary>
        /// Pen fields and fill are fixed here; only layer, purpose, subset, single mode and base
        /// floor come from the node and the panels.
        /// </summary>
        private FacilityCommonAttribute CreateCommonAttribute(RouteAttribute routeAttribute)
        {
            var commonAttribute = new FacilityCommonAttribute();

            commonAttribute.LayerID = routeAttribute.LayerID;
            commonAttribute.PurposeID = routeAttribute.PurposeID;
            commonAttribute.PartsSubSetID = routeAttribute.PartsSubSetID;
            commonAttribute.PenColor = 0;
            commonAttribute.PenPattern = 0;
            commonAttribute.PenWidth = 0;
            commonAttribute.Paint = PaintFlags.NoFill;
            int keySingle = (PipingCreatePanel.SingleModeFlag.Single == this.panel.SingleMode) ? 1 : 0;
            commonAttribute.Single = (0 != keySingle) ? true : false;
            commonAttribute.BaseFloorName = this.heightPanel.BaseFloorName;
            commonAttribute.PipeSectionMarkType = -1;
            commonAttribute.IsAutoInsulation = false;
            return commonAttribute;
        }
        /// <summary>
        /// Size comes from the node; vertical alignment comes from the height panel; everything
        /// else is fixed.
        /// </summary>
        private CreateContainerArg GetCreateContainerArg(RouteAttribute routeAttribute)
        {
            var arg = new CreateContainerArg();
            arg.Size = routeAttribute.Size;
            arg.AlignmentV = this.heightPanel.VerticalAlignment;
            arg.AlignmentH = 0;
            arg.ConnectHeight = false;
            arg.Direction = true;
            arg.ShapePath = "";
            arg.ShapeType = "";
            arg.Reverse = false;
            return arg;
        }
        /// <summary>
        /// Creates one container segment from the node's ends, chained to inPutID. If creation
        /// fails, the node is cut loose as a new root (or removed when it is a root) and false is
        /// returned, which the retry loop in RecreateRouteEntity sees as a change in list count.
        /// Order: non-parallel children starting at this end, then the parallel continuation, then
        /// a child starting elsewhere.
        /// </summary>
        private bool CreateRouteEntity(EntityChainTree entityChainTree, Container container, uint inPutID, ref uint outPutID, bool setProgressBar, int progressBarMaxCount, ref int progressBarCount)
        {
            outPutID = 0;
            container.CommonAttribute = this.CreateCommonAttribute(entityChainTree.Attribute);
            var cArg = this.GetCreateContainerArg(entityChainTree.Attribute);
            if (true == cArg.Size.IsEmpty()) {
                return false;
            }

            var oPList = new PointArray();
            oPList.Add(entityChainTree.Attribute.SPoint);
            oPList.Add(entityChainTree.Attribute.EPoint);



            var nextCntn = new List<uint>();

            uint putID = inPutID;
            uint nextKey = 0;
            short identifier = 0;
            if (false == container.CreateContainer(cArg, oPList, ref putID, ref identifier, 0, 0, nextCntn)) {
                if (null != entityChainTree.Parent) {
                    this.entityChainTreeList.Add(entityChainTree);
                    entityChainTree.Parent.Children.Remove(entityChainTree);
                    entityChainTree.Parent = null;
                } else {
                    this.entityChainTreeList.Remove(entityChainTree);
                }
                return false;
            }
            if (true == setProgressBar) {
                int position = progressBarCount;
                int barValue = position * 100 / progressBarMaxCount;
                progressBarCount = position + 1;
                if (Application.ProgressBar.Set(barValue)) {
                    return false;
                }
            }

            // outPutID is set only when the incoming ID has no node in the container.
            if (null == container.GetNode(inPutID)) {
                outPutID = putID;
            }
            EntityChainTree paraTree = null;
            EntityChainTree vactorTree = null;
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                var attribute1 = entityChainTree.Attribute;
                var attribute2 = entityChainTree.Children[index].Attribute;
                if (true == attribute1.Vector.IsParallel(attribute2.Vector)) {
                    paraTree = entityChainTree.Children[index];
                    continue;
                }
                var attribute11 = entityChainTree.Attribute;
                var attribute21 = entityChainTree.Children[index].Attribute;
                if (false == attribute11.EPoint.IsNear(attribute21.SPoint)) {
                    vactorTree = entityChainTree.Children[index];
                    continue;
                }
                nextKey = 0;
                if (false == this.CreateRouteEntity(entityChainTree.Children[index], container, putID, ref nextKey, setProgressBar,
                                                    progressBarMaxCount, ref progressBarCount)) {
                    return false;
                }
                // When putID's node is gone after a branch, chaining continues from the ID that
                // branch returned.
                if (null == container.GetNode(putID)) {
                    if (0 < nextKey)
                        putID = nextKey;
                }
            }
            if (null != paraTree) {
                uint Key = 0;
                if (false == this.CreateRouteEntity(paraTree, container, putID, ref Key, setProgressBar, progressBarMaxCount, ref progressBarCount)) {
                    return false;
                }
            }
            if (null != vactorTree) {
                var oldCommand = container.CommandName;
                // The child that does not start at this end is created under a temporary command
                // name, which is put back afterwards.
                container.CommandName = "Cmd.Common.Paste";
                uint Key = 0;
                if (false == this.CreateRouteEntity(vactorTree, container, putID, ref Key, setProgressBar, progressBarMaxCount, ref progressBarCount)) {
                    return false;
                }
                container.CommandName = oldCommand;
            }
            return true;
        }
        /// <summary>
        /// AutomaticDivisionDuct is off while containers are created and is restored on every exit.
        /// In duct mode, DuctBranchToBump is then called on each container with the saved value.
        /// </summary>
        private bool CreateRouteEntity(bool setProgressBar, int progressBarMaxCount, ref int progressBarCount)
        {
            string preferenceKey = "StaticSettings.Facility.AutomaticDivisionDuct";
            bool toValue = this.DrawingSettings.GetBoolean(preferenceKey, true);
            preferenceKey = "StaticSettings.Facility.AutomaticDivisionDuct";
            this.DrawingSettings.set_Boolean(preferenceKey, false);

            var containers = new DbEntities();
            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];
                if (false == (this.CreateEntity(typeof(Container)) is Container container)) {
                    preferenceKey = "StaticSettings.Facility.AutomaticDivisionDuct";
                    this.DrawingSettings.set_Boolean(preferenceKey, toValue);
                    return false;
                }
                containers.Add(container);
                uint key = 0;
                if (false == this.CreateRouteEntity(rootTree, container, 0, ref key, setProgressBar, progressBarMaxCount, ref progressBarCount)) {
                    preferenceKey = "StaticSettings.Facility.AutomaticDivisionDuct";
                    this.DrawingSettings.set_Boolean(preferenceKey, toValue);
                    return false;
                }
            }
            preferenceKey = "StaticSettings.Facility.AutomaticDivisionDuct";
            this.DrawingSettings.set_Boolean(preferenceKey, toValue);

            if (0 == this.materialMode) return true;

            foreach (DbEntity entity in containers) {
                var container = entity as Container;
                if (null == container) continue;
                container.DuctBranchToBump(toValue);
            }
            return true;
        }
        /// <summary>
        /// Shows one warning covering hidden layers, hidden floors or both; the scan stops once
        /// both kinds are found.
        /// </summary>
        private void CheckLayersAndShowWarning(List<uint> ids)
        {
            if (null != this.CurrentViewport) {
                bool isInvalidLayer = false;
                bool isInvalidFloor = false;
                foreach (uint id in ids) {
                    if (false == this.IsLayerDisplay(id, this.CurrentViewport)) {
                        isInvalidLayer = true;
                    }
                    if (false == this.CurrentViewport.FloorMask.IsDisplay(id, this.heightPanel.BaseFloorName)) {
                        isInvalidFloor = true;
                    }
                    if (isInvalidLayer && isInvalidFloor) break;
                }
                if (true == isInvalidLayer) {
                    if (true == isInvalidFloor) {
                        Application.MessageBox.ShowWarning("非表示のレイヤー・フロアに作図しようとしています。作図されますが、表示されません。\n表示するには、レイヤーは[表示]-[レイヤー一覧]で、フロアはレイアウトを右クリックし[フロアの表示/非表示]で表示状態にしてください。", Name);
                    } else {
                        Application.MessageBox.ShowWarning("非表示のレイヤーに作図しようとしています。作図されますが、表示されません。\n表示するには、[表示]-[レイヤー一覧]で、レイヤーを表示状態にしてください。", Name);
                    }
                } else if (true == isInvalidFloor) {
                    Application.MessageBox.ShowWarning("非表示のフロアに作図しようとしています。作図されますが、表示されません。\n表示するには、レイアウトを右クリックし[フロアの表示/非表示]で、フロアを表示状態にしてください。", Name);
                }
            }
        }
        /// <summary>
        /// Collects distinct layer IDs depth-first over one tree.
        /// </summary>
        private void GetLayerIDList(EntityChainTree entityChainTree, List<uint> ids)
        {
            if (-1 == ids.IndexOf(entityChainTree.Attribute.LayerID)) {
                ids.Add(entityChainTree.Attribute.LayerID);
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                this.GetLayerIDList(entityChainTree.Children[index], ids);
            }
        }
        private List<uint> GetLayerIDList()
        {
            var retList = new List<uint>();
            for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                var rootTree = this.entityChainTreeList[index];
                this.GetLayerIDList(rootTree, retList);
            }
            return retList;
        }
        /// <summary>
        /// Rebuild order: drop pending containers; reset attributes; read and spread layers from
        /// texts (auto layer); fill from the panels; read and spread sizes from texts (auto size);
        /// offset for alignment; add labels; create containers. Creation repeats until a pass
        /// leaves the tree count unchanged, since failed nodes become new roots. Returns false on
        /// cancel or when the last pass failed.
        /// </summary>
        private bool RecreateRouteEntity(bool setProgressBar)
        {
            if (null == this.entityChainTreeList) return true;
            this.CancelUpdateEntities();
            if (0 == this.entityChainTreeList.Count) return true;

            if (true == setProgressBar)
                Application.ProgressBar.Start(true, "経路の作図", 0, 100, 1, 5);

            // The node count is the progress maximum for container creation.
            int progressBarMaxCount = this.ClearEntityChainTreeAttribute();
            // Paneと要素の整合性
            if (true == this.IsPanelAutoLayer) {
                this.AddLayerAttributeFromTextEntity();
                this.ExtendedLayerAttribute();
            }
            // Must follow the text steps: it only fills nodes still at Panel, or whose layer is
            // missing.
            this.AddAttributeFromPanel();
            if (true == setProgressBar) {
                if (Application.ProgressBar.Set(10)) {
                    Application.ProgressBar.End();
                    return false;
                }
            }

            if (true == this.IsPanelAutoSize) {
                this.AddSizeAttributeFromTextEntity();
                this.ExtendedSizeAttribute();
            }
            if (true == setProgressBar) {
                if (Application.ProgressBar.Set(20)) {
                    Application.ProgressBar.End();
                    return false;
                }
            }

            if (false == this.expansionPanel.IsAlignmentCenter) {
                this.ChangeAlignment();
            }
            if (true == setProgressBar) {
                if (Application.ProgressBar.Set(30)) {
                    Application.ProgressBar.End();
                    return false;
                }
            }

            this.ClearRubberItem();
            if (true == this.IsPanelAutoLayer || true == this.IsPanelAutoSize) {
                for (int index = 0; index < this.entityChainTreeList.Count; index++) {
                    this.AddSizeRubber(this.entityChainTreeList[index]);
                }
            }

            int progressBarCount = progressBarMaxCount / 100 * 30;
            int entityChainTreeCount = 0;
            bool ret = true;
            do {
                // Progress restarts from the same offset on every pass.
                int preCount = progressBarCount;
                entityChainTreeCount = this.entityChainTreeList.Count;
                ret = true;
                if (false == this.CreateRouteEntity(setProgressBar, progressBarMaxCount, ref preCount)) {
                    this.CancelUpdateEntities();
                    ret = false;
                }
            } while (entityChainTreeCount != this.entityChainTreeList.Count);
            if (true == setProgressBar) {
                Application.ProgressBar.Set(100);
                Application.ProgressBar.End();
            }
            return ret;
        }

        /// <summary>
        /// Grows the selection, then rebuilds trees and draws. If tree building is cancelled, the
        /// last selection step is undone with Back, the bookkeeping is redone and the previous
        /// trees are restored. If drawing fails or is cancelled, the same happens and the previous
        /// trees are drawn again without a progress bar.
        /// </summary>
        private void SelectChangedEntity(bool reSelect)
        {
            this.ExtendedSelection(reSelect);
            var backupChainTreeList = this.entityChainTreeList;

            if (false == this.SetEntityChainTreeList(true)) {
                this.selectEntity.Back();
                this.ExtendedSelection(reSelect);
                this.entityChainTreeList = backupChainTreeList;
            }
            if (false == this.RecreateRouteEntity(true)) {
                this.selectEntity.Back();
                this.ExtendedSelection(reSelect);
                this.entityChainTreeList = backupChainTreeList;
                this.RecreateRouteEntity(false);
            }
        }
        #endregion
    }
}
