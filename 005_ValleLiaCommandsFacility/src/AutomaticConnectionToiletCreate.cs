/*
 * Builds a preview of automatic piping that links the selected vertical pipes to nearby equipment
 * and metal fittings, and rebuilds it on every change to the selection, the settings or a tracker
 * choice. CreateToiletSystem gathers the selected entities and calls CreateToiletSystemCore. That
 * runs one pass each for water supply, drainage without grading and drainage, then a vent pass fed
 * by the terminal data the drainage passes collect. In each pass, CreateSystemList groups the
 * equipment and assigns the groups to vertical pipes, and CreateSystemPiping draws main, trunk and
 * takeout routes through CreateContainer. The isTempFlushing flag marks a flushed preview that
 * ReCreateToiletSystem or OnEnd undoes. The two connectIndex dictionaries keep the user's tracker
 * choices across rebuilds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Primitives.Rectangle;
using Zone = ValleLia.Drawing.Zone;

namespace ValleLia.Commands.Facility
{
    public class AutomaticConnectionToiletCreate : AutomaticConnectionCreate
    {
        /// <summary>
        /// Upper bound on the number of alternative targets a tracker cycles through. With 5
        /// candidate targets the tracker offers 3; with fewer than 2 no tracker is added at all.
        /// </summary>
        private const int maxTrackerCount = 3;

        /// <summary>
        /// Selection set handed in by OnInitialize; every rebuild reads its entities, and OnEnter
        /// clears it after accepting a result.
        /// </summary>
        private SelectEntity cmdSelectEntity;
        /// <summary>
        /// True while a preview has been flushed into the drawing but not accepted.
        /// ReCreateToiletSystem, OnBack and OnEnd rely on it to undo exactly one flushed preview.
        /// </summary>
        private bool isTempFlushing = false;

        /// <summary>
        /// Debug tuning values read from the debug panel at construction and refreshed by
        /// DebugPanel_Changed; most take effect only when Application.Debug is true.
        /// </summary>
        private double debugTolerateEquipmentAngle;
        private double debugAdjustToMetalFittingDistance;
        private bool debugEnabledConnectToTrunkRoute;
        private bool debugIsCreateGroupingRectangle;
        private bool debugIsCreateTrackersForOnlyOneEquipment;

        /// <summary>
        /// Tracker choice per metal-fitting entity ID: the index into its sorted list of candidate
        /// targets. A missing key means index 0.
        /// </summary>
        private Dictionary<uint, int> connectIndexForMetalFittings;
        /// <summary>
        /// Tracker choice for a single equipment item, keyed by use type plus entity ID, because
        /// the same item can belong to several passes. A missing key means index 0.
        /// </summary>
        private Dictionary<Tuple<AutomaticConnectionToiletSettingUseType, uint>, int> connectIndexForOnlyOneEquipments;

        /// <summary>
        /// Seeds the debug fields from the panel's stored parameters so that the first build uses
        /// them even if the panel is never shown.
        /// </summary>
        public AutomaticConnectionToiletCreate() : base()
        {
            AutomaticConnectionToiletDebugPanel panel = new AutomaticConnectionToiletDebugPanel();
            panel.AcquireParameters();
            this.debugTolerateEquipmentAngle = panel.TolerateEquipmentAngle;
            this.debugAdjustToMetalFittingDistance = panel.AdjustToMetalFittingDistance;
            this.debugEnabledConnectToTrunkRoute = panel.EnabledConnectToTrunkRoute;
            this.debugIsCreateGroupingRectangle = panel.IsCreateGroupingRectangle;
            this.debugIsCreateTrackersForOnlyOneEquipment = panel.IsCreateTrackersForOnlyOneEquipment;
        }

        /// <summary>
        /// The base setting cast to the toilet-specific type; a setting of another type would make
        /// this cast throw.
        /// </summary>
        private AutomaticConnectionToiletSetting automaticConnectionSetting
        {
            get { return (AutomaticConnectionToiletSetting)this.SelectedAutomaticConnectionSetting; }
        }

        /// <summary>
        /// Disables the layer panel, lets the base initialise, then keeps the selection set and
        /// empties it so that the user starts picking from nothing.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.AddFacilityLayerPanel(21, "");
            this.LayerPanel.Enabled = false;

            bool result = base.OnInitialize(cmd, args, selectEntity);

            this.cmdSelectEntity = selectEntity;
            selectEntity.Clear();

            // GC.KeepAlive only keeps this instance reachable up to the call and changes no state;
            // the same call recurs before returns throughout the class.
            GC.KeepAlive( this );
                        
            return result;
        }

        /// <summary>
        /// Binds the stored selection set to the command; the prompt asks for vertical pipes,
        /// fixtures and cleanouts, followed by Enter from the context menu.
        /// </summary>
        public override void OnStart()
        {
            this.SelectItem = this.cmdSelectEntity;
            this.OperationMessage = "自動接続する竪管、衛生器具、掃除口を選択し、右クリックの｢確定(Enter)｣を選択します。";
        }

        /// <summary>
        /// A preview that OnEnter never accepted is still flagged as temporary, so ending the
        /// command undoes it.
        /// </summary>
        public override void OnEnd()
        {
            if ( this.isTempFlushing )
                this.Undo();
        }

        /// <summary>
        /// With something selected, Enter accepts the current preview: clearing isTempFlushing
        /// stops a later rebuild or OnEnd from undoing it. The trackers and the selection are then
        /// reset for the next round. Enter with an empty selection ends the command.
        /// </summary>
        public override void OnEnter()
        {
            if ( this.cmdSelectEntity.Count >= 1 )
            {
                this.ClearTracker();
                this.isTempFlushing = false;
                this.cmdSelectEntity.Clear();
            }
            else
                this.CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive( this );
        }

        /// <summary>
        /// Back ends the command when nothing has been flushed. Otherwise it undoes the last flush
        /// and clears the temporary flag so that the same preview is not undone twice.
        /// </summary>
        public override void OnBack()
        {
            if ( this.FlushCount == 0 )
                this.CommandEnd();
            else
            {
                this.Undo();
                this.isTempFlushing = false;
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive( this );
        }

        /// <summary>
        /// Pick filter. A SingleLine stands in for the first Pipe found among its OnLineIDs. Module
        /// pipes are rejected. A pipe is accepted when IsEnabledTargetVerticalPipe allows it. A
        /// machine or metal fitting is accepted as soon as any non-None use type yields at least
        /// one equipment item from it. Everything else is rejected.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            FacilityEntity pickEntity = entity as FacilityEntity;

            if ( pickEntity == null )
                return false;

            if ( typeof(SingleLine).IsInstanceOfType( entity ) == true )
            {
                foreach ( uint lineID in ((SingleLine)entity).OnLineIDs )
                {
                    Pipe pipe = this.FindEntity( lineID ) as Pipe;

                    if ( pipe != null )
                    {
                        pickEntity = pipe;
                        break;
                    }
                }
            }

            if ( typeof(Pipe).IsInstanceOfType( pickEntity ) == true )
            {
                // Module pipes are never offered as connection targets, whatever their direction.
                if ( pickEntity.IsModule )
                {
                    GC.KeepAlive( this );

                    return false;
                }

                if ( this.IsEnabledTargetVerticalPipe( this.automaticConnectionSetting, (Pipe)pickEntity, this.CurrentViewport ) == true )
                {
                    GC.KeepAlive( this );

                    return true;
                }
            }
            else if ( pickEntity.IsMachine() == true || pickEntity.IsPipe_MetalFitting() == true )
            {
                // The None member is skipped because it matches no use type. The loop stops at the
                // first use type that produces an item.
                foreach ( AutomaticConnectionToiletSettingUseType useType in Enum.GetValues( typeof(AutomaticConnectionToiletSettingUseType) ) )
                {
                    if ( useType == AutomaticConnectionToiletSettingUseType.None )
                        continue;

                    AutomaticConnectionToiletCreateAttribute attribute = new AutomaticConnectionToiletCreateAttribute( this.automaticConnectionSetting, useType, pickEntity.BaseFloorName, this );
                    List<AutomaticConnectionToiletCreateEquipmentItem> equipmentItems = AutomaticConnectionToiletCreateEquipmentItem.Create( pickEntity, attribute );

                    // Reaching the loop body at all means the item list is non-empty, which is
                    // enough to accept the pick.
                    foreach ( AutomaticConnectionToiletCreateEquipmentItem item in equipmentItems )
                    {
                        GC.KeepAlive( this );

                        return true;
                    }
                }
            }

            GC.KeepAlive( this );

            return false;
        }

        /// <summary>
        /// A selection change starts from scratch: passing true also discards the stored tracker
        /// choices.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            this.ReCreateToiletSystem( true );
        }

        public override void OnAutomaticConnectionSettingChanged()
        {
            this.ReCreateToiletSystem( true );
        }

        /// <summary>
        /// Outside debug mode no panel is attached. In debug mode the panel is filled with the
        /// current debug values, and its change event triggers a full rebuild.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            if ( Application.Debug == false )
            {
                GC.KeepAlive( this );

                return;
            }

            AutomaticConnectionToiletDebugPanel panel = new AutomaticConnectionToiletDebugPanel();

            panel.TolerateEquipmentAngle = this.debugTolerateEquipmentAngle;
            panel.AdjustToMetalFittingDistance = this.debugAdjustToMetalFittingDistance;
            panel.EnabledConnectToTrunkRoute = this.debugEnabledConnectToTrunkRoute;
            panel.IsCreateGroupingRectangle = this.debugIsCreateGroupingRectangle;
            panel.IsCreateTrackersForOnlyOneEquipment = this.debugIsCreateTrackersForOnlyOneEquipment;
            panel.PanelChanged += new EventHandler( this.DebugPanel_Changed );

            contextForm.Panel = panel;

            GC.KeepAlive( this );
        }

        /// <summary>
        /// Copies the edited values back, persists them through UpdateParameters, and rebuilds with
        /// tracker choices cleared.
        /// </summary>
        private void DebugPanel_Changed(object sender, EventArgs args)
        {
            AutomaticConnectionToiletDebugPanel panel = (AutomaticConnectionToiletDebugPanel)sender;

            this.debugTolerateEquipmentAngle = panel.TolerateEquipmentAngle;
            this.debugAdjustToMetalFittingDistance = panel.AdjustToMetalFittingDistance;
            this.debugEnabledConnectToTrunkRoute = panel.EnabledConnectToTrunkRoute;
            this.debugIsCreateGroupingRectangle = panel.IsCreateGroupingRectangle;
            this.debugIsCreateTrackersForOnlyOneEquipment = panel.IsCreateTrackersForOnlyOneEquipment;

            panel.UpdateParameters();
            this.ReCreateToiletSystem( true );
        }

        /// <summary>
        /// Pass true to forget the tracker choices, as selection and setting changes do, or false
        /// to keep them, as tracker clicks do. The old trackers are removed before the rebuild adds
        /// new ones.
        /// </summary>
        private void ReCreateToiletSystem(bool isClearChangeByTracker)
        {
            if ( isClearChangeByTracker == true )
            {
                this.connectIndexForMetalFittings = new Dictionary<uint, int>();
                this.connectIndexForOnlyOneEquipments = new Dictionary<Tuple<AutomaticConnectionToiletSettingUseType, uint>, int>();
            }

            this.ClearTracker();

            // Rolls back the previous preview before building a new one. Without this, each
            // rebuild would stack new pipes on top of the old ones. ReSelect then restores the
            // selection that the undo may have disturbed.
            if ( this.isTempFlushing == true )
            {
                this.Undo();
                this.CancelUpdateEntities();

                this.isTempFlushing = false;
                this.cmdSelectEntity.ReSelect( false );
            }

            this.CreateToiletSystem();
        }

        /// <summary>
        /// Collects the context entities, runs the core build with overlap checking switched off,
        /// restores the setting, and flushes the result as a temporary preview.
        /// </summary>
        private void CreateToiletSystem()
        {
            // NGOL設定 ONの場合、処理時間に差が出るので、接続時はNGOLをOFFにする
            String key = "StaticSettings.Facility.NgOverLap";
            // Remembers the user's NgOverLap flag, with true as the default, so that it can be
            // restored once the build is done.
            Boolean ngolFlag = this.DrawingSettings.GetBoolean( key, true);
            String key2 = "StaticSettings.Facility.NgOverLap";
            this.DrawingSettings.set_Boolean( key2, false);

            DbEntities selectEntities = this.cmdSelectEntity.GetEntities();

            // The target floor comes from the last non-route facility entity in the selection. If
            // only routes are selected it stays empty, and only entities whose floor name is also
            // empty pass the floor filter below.
            String targetBaseFloorName = "";
            foreach ( DbEntity dbEntity in selectEntities )
            {
                FacilityEntity entity = dbEntity as FacilityEntity;
                if ( entity == null)
                    continue;

                // 配管系は除外
                if ( entity.IsRoute() == true )
                    continue;
                
                targetBaseFloorName = entity.BaseFloorName;
            }

            DbEntities contextEntities = new DbEntities();

            foreach ( DbEntity dbEntity in selectEntities )
            {
                FacilityEntity entity = dbEntity as FacilityEntity;

                if ( entity == null )
                    continue;

                // As in OnSelectingEntity, a SingleLine is replaced by the first Pipe among its
                // OnLineIDs before it is classified.
                if ( typeof(SingleLine).IsInstanceOfType( entity ) == true )
                {
                    foreach ( uint lineID in ((SingleLine)entity).OnLineIDs )
                    {
                        Pipe pipe = this.FindEntity( lineID ) as Pipe;

                        if ( pipe != null )
                        {
                            entity = pipe;
                            break;
                        }
                    }
                }

                // Route entities go into the context regardless of floor, so that vertical pipes
                // that span floors stay usable. Other entities are kept only when their floor
                // matches the target floor.
                if ( entity.IsRoute() == true )
                {
                    contextEntities.Add( entity );
                }

                // 基準階が違うと除外
                if ( targetBaseFloorName == entity.BaseFloorName )
                {
                    contextEntities.Add( entity );
                }
            }

            UInt32Collection createdEntityIDs =
                this.CreateToiletSystemCore( contextEntities, targetBaseFloorName );

            // Restores the saved flag before the flush, so the user's setting holds even when
            // nothing was created.
            String key3 = "StaticSettings.Facility.NgOverLap";
            this.DrawingSettings.set_Boolean( key3, ngolFlag );
            // The preview is flushed and flagged as temporary only when at least one entity was
            // created; an empty build leaves nothing to undo.
            if ( createdEntityIDs.Count >= 1 )
            {
                this.FlushUpdateEntities();
                this.isTempFlushing = true;
            }
        }

        /// <summary>
        /// Runs the passes in a fixed order. Water supply, drainage without grading and drainage
        /// come first. The vent pass must come last because it builds its groups from terminal data
        /// that the drainage passes append to terminalInfoForVents. The result is the set of
        /// distinct IDs created across all passes.
        /// </summary>
        private UInt32Collection CreateToiletSystemCore(DbEntities selectEntities, String targetBaseFloorName )
        {
            UInt32Collection result = new UInt32Collection();

            List<AutomaticConnectionToiletSettingUseType> useTypes = new List<AutomaticConnectionToiletSettingUseType>();

            useTypes.Add( AutomaticConnectionToiletSettingUseType.WaterSupply );
            useTypes.Add( AutomaticConnectionToiletSettingUseType.WaterDrainageNoGrading );
            useTypes.Add( AutomaticConnectionToiletSettingUseType.WaterDrainage );

            // Two progress steps per pass for the three listed use types plus the vent pass: (3 +
            // 1) × 2 = 8 steps.
            Application.ProgressBar.Start( false, "自動接続中...", 0, (useTypes.Count + 1) * 2, 1, 100 );

            List<TerminalInfoForVentPiping> terminalInfoForVents = new List<TerminalInfoForVentPiping>();

            foreach ( AutomaticConnectionToiletSettingUseType useType in useTypes )
            {
                AutomaticConnectionToiletCreateAttribute attribute =
                    new AutomaticConnectionToiletCreateAttribute( this.automaticConnectionSetting, useType, targetBaseFloorName, this );

                // In debug mode the panel's angle tolerance overrides the one taken from the
                // settings.
                if ( Application.Debug == true )
                    attribute.TolerateEquipmentAngle = this.debugTolerateEquipmentAngle;

                List<AutomaticConnectionToiletCreateEquipmentGroup> groupList =
                    this.CreateSystemList_GetEquipmentGroupList( selectEntities, attribute );

                List<AutomaticConnectionToiletCreateSystem> systemList =
                    this.CreateSystemList( groupList, selectEntities, attribute );

                Application.ProgressBar.PerformStep();

                Dictionary<uint, UInt32Collection> creatdMainRoutes = new Dictionary<uint, UInt32Collection>();
                
                foreach ( AutomaticConnectionToiletCreateSystem systemItem in systemList )
                {
                    // Passing the shared list lets drainage-type systems add terminal data for the
                    // vent pass.
                    UInt32Collection ids = this.CreateSystemPiping( systemItem, attribute, terminalInfoForVents );
                    creatdMainRoutes[systemItem.SystemID] = ids;

                    // Entity IDs are merged without duplicates, because several systems may touch
                    // the same created node.
                    foreach ( uint id in ids )
                    {
                        if ( result.Contains( id ) == false )
                            result.Add( id );
                    }
                }

                Application.ProgressBar.PerformStep();
            }

            {
                // The vent pass has no equipment of its own. Each terminal recorded by a drainage
                // system becomes a vent group built from that terminal's main pipe, and terminals
                // whose pipe no longer exists are skipped.
                AutomaticConnectionToiletCreateAttribute attribute =
                    new AutomaticConnectionToiletCreateAttribute( this.automaticConnectionSetting, AutomaticConnectionToiletSettingUseType.VentPiping, targetBaseFloorName, this );

                if ( Application.Debug == true )
                    attribute.TolerateEquipmentAngle = this.debugTolerateEquipmentAngle;

                List<AutomaticConnectionToiletCreateEquipmentGroup> groupList =
                    new List<AutomaticConnectionToiletCreateEquipmentGroup>();

                foreach ( TerminalInfoForVentPiping info in terminalInfoForVents )
                {
                    Pipe takeoutMainPipe = this.FindEntity( info.TakeoutMainPipeID ) as Pipe;

                    if ( takeoutMainPipe == null )
                        continue;

                    foreach ( AutomaticConnectionToiletCreateEquipmentItem item in AutomaticConnectionToiletCreateEquipmentItem.Create( takeoutMainPipe, attribute ) )
                    {
                        ValleLia.Math.Point offsetVector = info.VirtualMainLineOffsetVector;
                        // Each vent group carries the orientation, offset and zone of the drainage
                        // group it came from, so the vent line runs along it.
                        AutomaticConnectionToiletCreateEquipmentGroupForVentPiping group = new AutomaticConnectionToiletCreateEquipmentGroupForVentPiping( info.IsCrossVector, item, offsetVector, info.BelongZone );
                        groupList.Add( group );
                    }
                }

                List<AutomaticConnectionToiletCreateSystem> systemList = this.CreateSystemList( groupList, selectEntities, attribute );

                Application.ProgressBar.PerformStep();

                Dictionary<uint, UInt32Collection> creatdMainRoutes = new Dictionary<uint, UInt32Collection>();

                foreach ( AutomaticConnectionToiletCreateSystem systemItem in systemList )
                {
                    // The overload without a terminal list is used here, so the vent pass records
                    // no further terminal data.
                    UInt32Collection ids = this.CreateSystemPiping( systemItem, attribute );
                    creatdMainRoutes[systemItem.SystemID] = ids;

                    foreach ( uint id in ids )
                    {
                        if ( result.Contains( id ) == false )
                            result.Add( id );
                    }
                }

                Application.ProgressBar.PerformStep();
            }

            Application.ProgressBar.End( true );

            GC.KeepAlive( this );

            return result;
        }

        /// <summary>
        /// Returns the ID of the straight route segment of a vertical pipe's container that spans
        /// the main-route height for this use type, or 0. It returns 0 when the pipe is not
        /// vertical, has no purpose, or has a use type the attribute does not cover. As a side
        /// result, the first non-route node whose origin lies at that height is written to
        /// findFittingID, but only while findFittingID is still 0.
        /// </summary>
        private uint GetTargetVerticalPipeID(AutomaticConnectionToiletCreateAttribute toiletCreateAttribute, Pipe pipeEntity, bool useVerticalPipeTakeoutHeightForWaterSupply, ref uint findFittingID )
        {
            if ( pipeEntity.IsVerticalRoute() == false )
            {
                GC.KeepAlive( this );

                return 0;
            }

            Purpose pipeEntitityPurpose = this.FindEntity( pipeEntity.PurposeID ) as Purpose;

            if ( pipeEntitityPurpose == null )
            {
                GC.KeepAlive( this );

                return 0;
            }

            AutomaticConnectionToiletSettingUseType pipeUseType = AutomaticConnectionToiletCreateEquipmentItem.GetUseTypeByPurposeName( pipeEntitityPurpose.PurposeType );

            // Use types are combined as bit flags, so a zero intersection means this pipe's
            // purpose plays no part in the current pass.
            if ( ( toiletCreateAttribute.UseType & pipeUseType ) == AutomaticConnectionToiletSettingUseType.None )
            {
                GC.KeepAlive( this );

                return 0;
            }

            AutomaticConnectionToiletCreatePipingAttribute pipingAttribute;

            // For water-supply pipes, callers may ask for the takeout height instead of the
            // main-route height. Both heights are measured from the base floor elevation.
            if ( useVerticalPipeTakeoutHeightForWaterSupply == true &&
                 pipeUseType == AutomaticConnectionToiletSettingUseType.WaterSupply )
                pipingAttribute = new AutomaticConnectionToiletCreateWaterSupplyPipingAttribute( toiletCreateAttribute, pipeUseType );
            else
                pipingAttribute = new AutomaticConnectionToiletCreatePipingAttribute( toiletCreateAttribute, pipeUseType );

            double mainRouteHeight;

            if ( typeof(AutomaticConnectionToiletCreateWaterSupplyPipingAttribute).IsInstanceOfType( pipingAttribute ) == true )
            {
                mainRouteHeight = toiletCreateAttribute.BaseFloorElevation + ((AutomaticConnectionToiletCreateWaterSupplyPipingAttribute)pipingAttribute).VerticalPipeTakeoutHeight;
            }
            else
            {
                mainRouteHeight = toiletCreateAttribute.BaseFloorElevation + pipingAttribute.MainRouteHeight;
            }

            ContainerNode pipeContainerNode = pipeEntity.GetContainerNode();
            uint pipeContainerMainID = 0;

            // Node ID 0 and nodes that do not resolve to facility entities are ignored. Only the
            // first matching route segment is kept.
            foreach ( ContainerNode containerNode in pipeContainerNode.GetNodes_StraightNodeWithBranchingNode() )
            {
                if ( containerNode.ID == 0 )
                    continue;

                if ( this.FindEntity( containerNode.ID ) is FacilityEntity == false )
                    continue;

                if ( containerNode.IsRoute() == true )
                {
                    if ( pipeContainerMainID != 0 )
                        continue;

                    // Projecting (0, 0, height) onto the segment's line gives the point of that
                    // line at the given height, assuming the line is vertical. IsOnLine then tells
                    // whether the segment actually reaches that height. For example, with a
                    // segment from Z 0 to Z 3000 and a target of 500, the segment is chosen.
                    Line mainLine = containerNode.Movement.GetLine();
                    Point testPoint = new Point( 0, 0, mainRouteHeight );
                    Point projectPoint = mainLine.Project( testPoint );

                    if ( mainLine.IsOnLine( projectPoint ) == true )
                    {
                        pipeContainerMainID = containerNode.ID;
                    }
                }
                else
                {
                    // A fitting already sitting at the target height is reported separately;
                    // callers use it to reject that pipe.
                    if ( findFittingID != 0 )
                        continue;

                    Point orignPoint = containerNode.Movement.OrignPoint;

                    if ( Calc.IsNearValue( orignPoint.Z, mainRouteHeight ) == true )
                    {
                        findFittingID = containerNode.ID;
                    }
                }
            }

            GC.KeepAlive( this );

            return pipeContainerMainID;
        }

        /// <summary>
        /// Looks up the segment at the ordinary main-route height and discards any fitting found
        /// there.
        /// </summary>
        private uint GetTargetVerticalPipeID(AutomaticConnectionToiletCreateAttribute toiletCreateAttribute, Pipe pipeEntity)
        {
            uint findFittingID = 0;
            return this.GetTargetVerticalPipeID( toiletCreateAttribute, pipeEntity, false, ref findFittingID );
        }

        /// <summary>
        /// Decides whether a picked pipe may serve as a vertical target. It must be a vertical pipe
        /// with a purpose that maps to at least one non-None use type. For such a type, shafts
        /// qualify at once; other pipes qualify only when their route segments together span at
        /// least 4000 minus 0.001 in Z.
        /// </summary>
        private bool IsEnabledTargetVerticalPipe(AutomaticConnectionToiletSetting toiletSetting, Pipe pipeEntity, Viewport viewport)
        {
            if ( pipeEntity.IsPipe() == true && pipeEntity.IsVerticalRoute() == true )
            {
                Purpose pipeEntitityPurpose = this.FindEntity( pipeEntity.PurposeID ) as Purpose;
                if ( pipeEntitityPurpose == null )
                {
                    GC.KeepAlive( this );

                    return false;
                }

                AutomaticConnectionToiletSettingUseType pipeUseType =
                    AutomaticConnectionToiletCreateEquipmentItem.GetUseTypeByPurposeName( pipeEntitityPurpose.PurposeType );

                foreach ( AutomaticConnectionToiletSettingUseType useType in Enum.GetValues( typeof(AutomaticConnectionToiletSettingUseType) ) )
                {
                    if ( useType == AutomaticConnectionToiletSettingUseType.None )
                        continue;

                    AutomaticConnectionToiletWaterSupplyRoutingAttribute routingAttribute =
                        toiletSetting[ useType ] as AutomaticConnectionToiletWaterSupplyRoutingAttribute;

                    // Skips use types that share no flag bit with the pipe's purpose, so a pipe
                    // never qualifies through an unrelated pass.
                    if ( (useType & pipeUseType ) == 0 )
                        continue;

                    if ( pipeEntity.IsShaft == true )
                    {
                        GC.KeepAlive( this );

                        return true;
                    }

                    ContainerNode containerNode = pipeEntity.GetContainerNode();

                    bool hasMinMaxZ = false;

                    double minZ = 0;
                    double maxZ = 0;
                    double deltaZ;

                    // Gathers the lowest and highest Z over all straight route segments, taking
                    // the smaller and larger of each segment's two ends. For example, segments
                    // from 0 to 2500 and from 2500 to 4200 give minZ 0 and maxZ 4200.
                    foreach (ContainerNode tempNode in containerNode.GetNodes_ParallelNodeWithBranchingNode())
                    {
                        if ( tempNode.IsRoute() == false )
                            continue;

                        Line tempLine = tempNode.Movement.GetLine();
                        double tempMinZ = tempLine.S.Z;

                        tempLine = tempNode.Movement.GetLine();
                        double tempMaxZ = tempLine.E.Z;

                        double tempMin = System.Math.Min(tempMinZ, tempMaxZ);
                        double tempMax = System.Math.Max(tempMinZ, tempMaxZ);

                        if (hasMinMaxZ == false )
                        {
                            minZ = tempMin;
                            maxZ = tempMax;
                            hasMinMaxZ = true;
                            continue;
                        }

                        if ( tempMin < minZ )
                            minZ = tempMin;

                        if (tempMax > maxZ )
                            maxZ = tempMax;
                    }

                    // Continuing that example, 4200 − 0 = 4200 meets the 3999.999 threshold and
                    // qualifies the pipe. A span of 3999.9 would not.
                    deltaZ = maxZ - minZ;

                    // 排水配管・給水配管の縦管の高さ以上なら装置を通りませんので、通気管配管の接続先になれない。
                    // 2024/06：排水勾配配管継承等で高さ情報が計算されない場合があるので、自動接続結果が正しくならない。
                    // 原因特定できないので、暫定対策として 高さが取れなくても4mなら縦管接続対象としておく。
                    if ( deltaZ >= 4.0 * 1000 - 0.001 )
                    {
                        GC.KeepAlive( this );

                        return true;
                    }
                }

                GC.KeepAlive( this );

                return false;
            }

            GC.KeepAlive( this );

            return false;
        }

        /// <summary>
        /// Returns the distinct zone names that the pipe's straight route segments depend on, in
        /// first-seen order. existUnsetZone is only ever set to true here, never reset, so a caller
        /// must pass it in as false.
        /// </summary>
        private List<String> GetDependOnZoneListOfVerticalPipe(Pipe pipeEntity, AutomaticConnectionToiletCreateAttribute toiletCreateAttribute, ref bool existUnsetZone)
        {
            List<String> result = new List<String>();
            ContainerNode containerNode = pipeEntity.GetContainerNode();

            if ( containerNode == null )
            {
                GC.KeepAlive( this );
                return result;
            }

            List<ContainerNode> containerNodes = containerNode.GetNodes_ParallelNodeWithBranchingNode();

            if ( containerNodes == null )
            {
                GC.KeepAlive( this );
                return result;
            }

            foreach ( ContainerNode tempNode in containerNode.GetNodes_ParallelNodeWithBranchingNode() )
            {
                if ( tempNode.IsRoute() == false )
                    continue;

                Pipe tempPipeEntity = this.FindEntity( tempNode.ID ) as Pipe;

                if ( tempPipeEntity == null )
                    continue;

                bool tempExistUnsetZone = false;

                // Each segment reports its own unset-zone flag; any true result makes the combined
                // flag true.
                List<String> tempZoneList = tempPipeEntity.GetDependOnZoneList( "___ROOM___", true, ref tempExistUnsetZone );

                if ( tempExistUnsetZone == true )
                    existUnsetZone = true;

                if ( tempZoneList != null )
                {
                    foreach ( String tempZoneName in tempZoneList )
                    {
                        if ( result.Contains( tempZoneName ) == false )
                            result.Add( tempZoneName );
                    }
                }
            }

            GC.KeepAlive( this );

            return result;
        }

        /// <summary>
        /// Turns equipment groups into per-vertical-pipe systems for one pass. Normal groups go to
        /// the best vertical pipe first. Water-supply systems are then split per takeout. Lone
        /// items are attached to a neighbouring group, or to their own line toward the pipe. Line
        /// offsets are adjusted next, and metal fittings are attached last, after all groups have
        /// settled.
        /// </summary>
        private List<AutomaticConnectionToiletCreateSystem> CreateSystemList(List<AutomaticConnectionToiletCreateEquipmentGroup> equipmentGroupList,
                                                                               DbEntities entities, AutomaticConnectionToiletCreateAttribute toiletCreateAttribute )
        {
            List<Pipe> verticalPipeList = this.CreateSystemList_GetVerticalPipeList( entities, toiletCreateAttribute );
            List<AutomaticConnectionToiletCreateSystem> result = new List<AutomaticConnectionToiletCreateSystem>();

            foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in equipmentGroupList )
            {
                AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne groupItemForOnlyOne =
                    groupItem as AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne;

                // Metal fittings are left out here and handled near the end of this method, once
                // the systems exist for them to be attached to.
                if ( groupItemForOnlyOne != null && groupItemForOnlyOne.IsPipe_MetalFitting == true )
                    continue;

                this.CreateSystemList_ForNormalEquipment( groupItem, toiletCreateAttribute, verticalPipeList, result );
            }

            // For water supply, each system is replaced by the systems that
            // CreateSystemList_ReviseWaterSupplyVerticalPipes creates around new takeout pipes. A
            // system with no usable takeout therefore drops out of the result.
            if ( toiletCreateAttribute.UseType == AutomaticConnectionToiletSettingUseType.WaterSupply )
            {
                List<AutomaticConnectionToiletCreateSystem> tempsystemList = new List<AutomaticConnectionToiletCreateSystem>();

                foreach ( AutomaticConnectionToiletCreateSystem systemItem in result )
                {
                    tempsystemList.AddRange( this.CreateSystemList_ReviseWaterSupplyVerticalPipes( systemItem, toiletCreateAttribute ) );
                }

                result = tempsystemList;
            }

            foreach ( AutomaticConnectionToiletCreateSystem systemItem in result )
            {
                AutomaticConnectionToiletCreatePipingAttribute pipingAttribute =
                    new AutomaticConnectionToiletCreatePipingAttribute( toiletCreateAttribute, systemItem.UseType );

                // A lone item with no group in its own system to connect to gets its virtual main
                // line aimed straight at the vertical route's base point.
                foreach ( AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne groupItemForOnlyOne
                          in systemItem.EquipmentGroupListForOnlyOne )
                {
                    List<AutomaticConnectionToiletCreateEquipmentGroup> connectToGroupList =
                        groupItemForOnlyOne.GetEnabledConnectToGroupList( pipingAttribute, systemItem, false );

                    connectToGroupList.Sort( new AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne.ConnectToGroupItemSortComparer( groupItemForOnlyOne, toiletCreateAttribute ) );

                    if ( connectToGroupList.Count == 0 )
                    {
                        Point mainLinePoint = systemItem.VerticalRoute.BasePoint;
                        groupItemForOnlyOne.SetVirtualMainLineForOnlyOneEquipmentDirect( pipingAttribute, mainLinePoint );
                    }
                }
            }

            if ( Application.Debug == true && this.debugIsCreateGroupingRectangle == true )
            {
                this.DebugCreateEquipmentGroups( equipmentGroupList, toiletCreateAttribute );
            }

            // Sets each group's next-group link first, because the two offset adjustments that
            // follow rely on it. The trunk-route setup runs only in debug mode with its flag
            // enabled.
            foreach ( AutomaticConnectionToiletCreateSystem systemItem in result )
            {
                AutomaticConnectionToiletCreatePipingAttribute pipingAttribute =
                    new AutomaticConnectionToiletCreatePipingAttribute( toiletCreateAttribute, systemItem.UseType );

                systemItem.UpdateGroupItemForSetNextGroupID( pipingAttribute );
                systemItem.UpdateAdjustVirtualMainLineOffsetsForCombineNearLine( pipingAttribute );
                systemItem.UpdateAdjustVirtualMainLineOffsetsForAvoidCrossFitting( pipingAttribute );

                if ( Application.Debug == true && this.debugEnabledConnectToTrunkRoute == true )
                    systemItem.InitializeEquipmentGroupForConnectToTrunkRoute( pipingAttribute );
            }

            // Lone items that have no activated virtual main line are merged into a candidate
            // group chosen by the stored tracker index. Their now-redundant groups are collected
            // and removed only after the loop, because the list being enumerated must not change.
            foreach ( AutomaticConnectionToiletCreateSystem systemItem in result )
            {
                AutomaticConnectionToiletCreatePipingAttribute pipingAttribute =
                    new AutomaticConnectionToiletCreatePipingAttribute( toiletCreateAttribute, systemItem.UseType );

                List<long> removeGroupIDs = new List<long>();

                foreach ( AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne groupItemForOnlyOne
                          in systemItem.EquipmentGroupListForOnlyOne )
                {
                    if ( groupItemForOnlyOne.IsActivatedVirtualMainLinePoint == true )
                        continue;

                    List<AutomaticConnectionToiletCreateEquipmentGroup> connectToGroupList =
                        this.CreateSystemList_FindConnectToGroupList( groupItemForOnlyOne, toiletCreateAttribute, systemItem );

                    if ( connectToGroupList.Count < 1 )
                        continue;

                    Tuple<AutomaticConnectionToiletSettingUseType, uint> tupleINdexDic =
                        new Tuple<AutomaticConnectionToiletSettingUseType, uint>( toiletCreateAttribute.UseType, groupItemForOnlyOne.EquipmentItemForOnlyOne.EntityID );

                    int activeIndex = 0;

                    // With no stored choice, the first candidate after sorting is used. A stored
                    // index comes from a tracker cycling through at most maxTrackerCount entries.
                    if ( this.connectIndexForOnlyOneEquipments.TryGetValue( tupleINdexDic, out activeIndex ) == false )
                        activeIndex = 0;

                    connectToGroupList[activeIndex].AddItem( groupItemForOnlyOne.EquipmentItemForOnlyOne, true );
                    removeGroupIDs.Add( groupItemForOnlyOne.GroupID );

                    // Worked through the clamp: 1 candidate means no tracker, 2 give a two-way
                    // tracker, and 7 are cut to 3. Trackers for lone items are created only in
                    // debug mode with their flag set.
                    int trackerCount = connectToGroupList.Count;

                    if ( trackerCount > AutomaticConnectionToiletCreate.maxTrackerCount )
                    {
                        trackerCount = AutomaticConnectionToiletCreate.maxTrackerCount;
                    }
                    else if ( trackerCount < 2 )
                    {
                        continue;
                    }

                    if ( Application.Debug == true && this.debugIsCreateTrackersForOnlyOneEquipment == true )
                    {
                        this.AddOnlyOneEquipmentTracker( toiletCreateAttribute, groupItemForOnlyOne, activeIndex, trackerCount );
                    }
                }

                foreach ( long removeGroupID in removeGroupIDs )
                {
                    systemItem.RemoveGroup( removeGroupID );
                }
            }

            // Metal fittings choose among groups of every system in this pass rather than a single
            // one. The fitting is resized to suit the chosen system before it is added, and it
            // gets a tracker whenever there are 2 or more candidates.
            foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in equipmentGroupList )
            {
                AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne groupItemForOnlyOne =
                    groupItem as AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne;

                if ( groupItemForOnlyOne == null )
                    continue;

                if ( groupItemForOnlyOne.IsPipe_MetalFitting == false )
                    continue;

                List<AutomaticConnectionToiletCreateEquipmentGroup> connectToGroupList =
                    this.CreateSystemList_FindConnectToGroupList( groupItemForOnlyOne, toiletCreateAttribute, result );

                if ( connectToGroupList.Count < 1 )
                    continue;

                int activeIndex = 0;

                if ( this.connectIndexForMetalFittings.TryGetValue( groupItemForOnlyOne.EquipmentItemForOnlyOne.EntityID, out activeIndex ) == false )
                    activeIndex = 0;

                AutomaticConnectionToiletCreateEquipmentGroup connectTargetItem = connectToGroupList[activeIndex];

                this.CreateSystemList_ReviseMetalFittingSize( groupItemForOnlyOne, connectTargetItem, toiletCreateAttribute );

                connectTargetItem.AddItem( groupItemForOnlyOne.EquipmentItemForOnlyOne, true );

                int trackerCount = connectToGroupList.Count;

                if ( trackerCount > AutomaticConnectionToiletCreate.maxTrackerCount )
                {
                    trackerCount = AutomaticConnectionToiletCreate.maxTrackerCount;
                }
                else if ( trackerCount < 2 )
                {
                    continue;
                }

                this.AddMetalFittingTracker( toiletCreateAttribute, groupItemForOnlyOne, activeIndex, trackerCount );
            }

            // Debug-only adjustment that pulls virtual main lines toward metal fittings. Distances
            // below 0.001 count as switched off.
            if ( Application.Debug == true && this.debugAdjustToMetalFittingDistance >= 0.001 )
            {
                foreach ( AutomaticConnectionToiletCreateSystem systemItem in result )
                {
                    AutomaticConnectionToiletCreatePipingAttribute pipingAttribute =
                        new AutomaticConnectionToiletCreatePipingAttribute( toiletCreateAttribute, systemItem.UseType );

                    systemItem.UpdateAdjustVirtualMainLineOffsetsForMetalFitting( pipingAttribute, this.debugAdjustToMetalFittingDistance );
                }
            }

            GC.KeepAlive( this );

            return result;
        }

        /// <summary>
        /// Makes a metal fitting's size suit the target system's vertical route. It returns the
        /// fitting unchanged when the sizes already agree. When they differ, it returns the entity
        /// produced by ChangeParts. It returns null when the entity is not a Valve or its parts
        /// item has no folder.
        /// </summary>
        private FacilityEntity CreateSystemList_ReviseMetalFittingSize(AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne groupItemForOnlyOne,
                                                                       AutomaticConnectionToiletCreateEquipmentGroup findNearestGroupItem,
                                                                       AutomaticConnectionToiletCreateAttribute toiletCreateAttribute )
        {
            Valve metalFittingEntity = this.FindEntity( groupItemForOnlyOne.EquipmentItemForOnlyOne.EntityID ) as Valve;

            if ( metalFittingEntity == null )
            {
                GC.KeepAlive( this );
                return null;
            }

            AutomaticConnectionToiletCreateSystem parentSystem = findNearestGroupItem.ParentSystem;
            AutomaticConnectionToiletCreatePipingAttribute pipingAttribute =
                new AutomaticConnectionToiletCreatePipingAttribute( toiletCreateAttribute, parentSystem.UseType );

            Size metalFittingEntitySize =
                AutomaticConnectionToiletCreateEquipmentItem.GetPartsSubSetSize( this.DocumentSettings, parentSystem.VerticalRoute, groupItemForOnlyOne.EquipmentItemForOnlyOne.GetChainedSize(),
                                                                                 groupItemForOnlyOne.EquipmentItemForOnlyOne.GetChainedSizeCategory() );
            Size verticalRouteSize =
                AutomaticConnectionToiletCreateEquipmentItem.GetPartsSubSetSize( this.DocumentSettings, parentSystem.VerticalRoute, pipingAttribute.MainRouteSize );

            // The comparison uses only the first size value of each size, with the library's
            // near-equality tolerance.
            if ( Calc.IsNearValue( metalFittingEntitySize.Value1, verticalRouteSize.Value1 ) == true )
            {
                GC.KeepAlive( this );
                return metalFittingEntity;
            }

            PartsItem metalFittingPartsItem = metalFittingEntity.GetPartsItem();

            if ( metalFittingPartsItem != null && metalFittingPartsItem.ParentFolder != null )
            {
                String partsNameNumber = metalFittingPartsItem.ItemID;

                PartsFolder metalFittingPartsFolder = metalFittingPartsItem.ParentFolder;
                // Picks the first item ID, in folder order, whose numeric value exceeds the route
                // size minus 0.001. For a route size of 50 and IDs "40", "50", "65", "50" wins
                // because 50 > 49.999. If no ID qualifies, the current item ID is kept.
                double workVerticalRouteSize = ( verticalRouteSize.Value1 - 0.001 );

                foreach ( String itemID in metalFittingPartsFolder.ItemIDs )
                {
                    if ( StringConvert.ToDouble( itemID ) > workVerticalRouteSize )
                    {
                        partsNameNumber = itemID;
                        break;
                    }
                }

                PartsItem partsItem = metalFittingPartsFolder.GetPartsItem( partsNameNumber );

                // The name, type number, parametric data, parts information and aggregate are
                // reset to the new part's values; the symbol subscript and ratio are kept.
                ChangePartsArg changeArg = new ChangePartsArg();

                changeArg.IsResetName = true;
                changeArg.IsResetTypeNumber = true;
                changeArg.IsResetParametric = true;
                changeArg.IsResetPartsInformation = true;
                changeArg.IsResetAggregate = true;
                changeArg.IsResetSymbolSubScript = false;
                changeArg.IsResetSymbolRatio = false;

                GeneratePartsArg generateArg = new GeneratePartsArg( partsItem );
                GC.KeepAlive( this );
                return this.ChangeParts( false, metalFittingEntity, changeArg, generateArg );
            }

            GC.KeepAlive( this );
            return null;
        }

        /// <summary>
        /// Attaches one group to the best compatible vertical pipe, then either joins the existing
        /// system for that pipe or starts a new one. When no pipe is compatible, the group stays
        /// unassigned.
        /// </summary>
        private void CreateSystemList_ForNormalEquipment(AutomaticConnectionToiletCreateEquipmentGroup groupItem,
                                                         AutomaticConnectionToiletCreateAttribute toiletCreateAttribute,
                                                         List<Pipe> verticalPipeList,
                                                         List<AutomaticConnectionToiletCreateSystem> systemList  )
        {
            Pipe verticalPipeItem = null;
            double verticalPipeItemDistance = 0;
            bool isVerticalPipeItemNearGroupZone = false;

            foreach ( Pipe tempPipeEntity in verticalPipeList )
            {
                Purpose tempPipeEntityPurpose = this.FindEntity( tempPipeEntity.PurposeID ) as Purpose;

                if ( tempPipeEntityPurpose == null )
                    continue;

                if ( groupItem.EnabledConnectGroupOfPurpose( tempPipeEntityPurpose.PurposeType, toiletCreateAttribute ) == false )
                    continue;

                bool isTempPipeEntityNearGroupZone = false;
                bool existUnsetZone = false;

                List<String> tempPipeEntityZoneList =
                    this.GetDependOnZoneListOfVerticalPipe( tempPipeEntity, toiletCreateAttribute, ref existUnsetZone );

                // A pipe counts as near when one of its zones has the group's zone name. A group
                // without a zone treats any pipe that has unset zones as near.
                if ( groupItem.BelongZone != null )
                {
                    foreach ( String zoneName in tempPipeEntityZoneList )
                    {
                        if ( groupItem.BelongZone.ZoneName == zoneName )
                        {
                            isTempPipeEntityNearGroupZone = true;
                            break;
                        }
                    }
                }
                else
                {
                    isTempPipeEntityNearGroupZone =
                        existUnsetZone == true ? true : isTempPipeEntityNearGroupZone;
                }

                Point tempPipeEntityPoint = tempPipeEntity.BasePoint;
                double tempDistance = groupItem.GetDistanceXY( tempPipeEntityPoint );

                // Ranking: a near pipe always beats a far one, and between two pipes of equal
                // standing the strictly closer XY distance wins. For example, with the current
                // best far at 800 and a candidate near at 1500, the candidate still replaces it.
                if ( verticalPipeItem != null )
                {
                    if ( isVerticalPipeItemNearGroupZone == false && isTempPipeEntityNearGroupZone == false )
                    {
                        if ( tempDistance >= verticalPipeItemDistance )
                            continue;
                    }
                    else if ( isVerticalPipeItemNearGroupZone == true && isTempPipeEntityNearGroupZone == false )
                    {
                        continue;
                    }
                    else if ( isVerticalPipeItemNearGroupZone == true )
                    {
                        if ( tempDistance >= verticalPipeItemDistance )
                            continue;
                    }
                }

                verticalPipeItem = tempPipeEntity;
                verticalPipeItemDistance = tempDistance;
                isVerticalPipeItemNearGroupZone = isTempPipeEntityNearGroupZone;
            }

            if ( verticalPipeItem != null )
            {
                bool foundSystemItem = false;

                // A system is identified by its vertical pipe's ID; the group is added to each
                // system with that ID.
                foreach ( AutomaticConnectionToiletCreateSystem systemItem in systemList )
                {
                    if ( systemItem.SystemID == verticalPipeItem.ID )
                    {
                        systemItem.AddGroup( groupItem );
                        foundSystemItem = true;
                    }
                }

                if ( foundSystemItem == false )
                {
                    // A new system takes its use type from the pipe's purpose when that can be
                    // found, and otherwise from the pass attribute.
                    AutomaticConnectionToiletSettingUseType systemItemUseType = toiletCreateAttribute.UseType;
                    Purpose tempPipeEntityPurpose = this.FindEntity( verticalPipeItem.PurposeID ) as Purpose;

                    if ( tempPipeEntityPurpose != null )
                        systemItemUseType = AutomaticConnectionToiletCreateEquipmentItem.GetUseTypeByPurposeName( tempPipeEntityPurpose.PurposeType );

                    AutomaticConnectionToiletCreateSystem systemItem =
                        new AutomaticConnectionToiletCreateSystem( verticalPipeItem, systemItemUseType );

                    systemItem.AddGroup( groupItem );
                    systemList.Add( systemItem );
                }
            }

            GC.KeepAlive( this );
        }

        /// <summary>
        /// Lists the groups a lone item or metal fitting can connect to, across the given systems
        /// and sorted by the metal-fitting comparer. Later entries that duplicate an earlier choice
        /// are then pruned, so that each remaining index, and each tracker position, means a
        /// different connection.
        /// </summary>
        private List<AutomaticConnectionToiletCreateEquipmentGroup> CreateSystemList_FindConnectToGroupList(AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne groupItemForOnlyOne,
                                                                                                            AutomaticConnectionToiletCreateAttribute toiletCreateAttribute,
                                                                                                            List<AutomaticConnectionToiletCreateSystem> systemList )
        {
            // The systems are copied into a fresh list before being handed to
            // GetEnabledConnectToGroupList.
            List<AutomaticConnectionToiletCreateSystem> tempSystemList = new List<AutomaticConnectionToiletCreateSystem>();
            tempSystemList.AddRange( systemList );

            List<AutomaticConnectionToiletCreateEquipmentGroup> result = groupItemForOnlyOne.GetEnabledConnectToGroupList( toiletCreateAttribute, tempSystemList, true );

            result.Sort( new AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne.ConnectToGroupItemSortComparerForMetalFitting(
                             this.DocumentSettings, groupItemForOnlyOne, toiletCreateAttribute ) );

            bool hasNearestResult = false;
            bool hasNearestIsCrossVector = false;
            double nearestHeightDelta = 0;
            double nearestDistance = 0;

            Point equipmentChainedPoint = groupItemForOnlyOne.EquipmentItemForOnlyOne.GetChainedPoint();

            // The bound is re-read on every pass, so removals inside the inner loop shrink it.
            // Each removal decrements otherIndex so that the element shifted into that slot is
            // also checked.
            for ( int index = 0; index < result.Count - 1; index++ )
            {
                AutomaticConnectionToiletCreatePipingAttribute pipingAttribute =
                    new AutomaticConnectionToiletCreatePipingAttribute( toiletCreateAttribute, result[index].ParentSystem.UseType );
                AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne.ConnectToGroupItemSortComparer.GetDistanceInfos(
                    toiletCreateAttribute, groupItemForOnlyOne, result[index], ref hasNearestResult, ref hasNearestIsCrossVector,
                    ref nearestHeightDelta, ref nearestDistance );

                Point virtualMainLinePoint = result[index].GetVirtualMainLinePoint( pipingAttribute );
                Point baseVector = result[index].GetBaseVector( pipingAttribute );
                Point virtualMainLinePoint2 = virtualMainLinePoint + baseVector;
                Line virtualMainLine = new Line( virtualMainLinePoint, virtualMainLinePoint2 );

                AutomaticConnectionToiletCreateSystem assignSystemItem = result[index].ParentSystem;
                Point assignTrunkVector;

                if (assignSystemItem.IsTrunkVectorIsBaseVector(pipingAttribute) == true )
                    assignTrunkVector = toiletCreateAttribute.CrossVector;
                else
                    assignTrunkVector = toiletCreateAttribute.BaseVector;

                // Measures how far the equipment point lies from the vertical route along the
                // trunk direction of the assigned system. A value near zero marks the equipment as
                // level with that route for the pruning rules below.
                double verticalRouteHeightDelta =
                    Point.Valvavan( assignSystemItem.VerticalRoute.BasePoint - equipmentChainedPoint, assignTrunkVector );

                bool verticalRouteHeightIsNearZero = Calc.IsNearZero( verticalRouteHeightDelta );

                for ( int otherIndex = index + 1; otherIndex < result.Count; otherIndex++ )
                {
                    // Candidates from other use types are never pruned against this one.
                    if ( result[index].ParentSystem.UseType != result[otherIndex].ParentSystem.UseType )
                        continue;

                    // When orientations differ, the later candidate is dropped only if this one is
                    // a trunk-route group in the same system and the equipment is level with the
                    // route. Otherwise both are kept.
                    if ( result[index].IsCrossVector != result[otherIndex].IsCrossVector )
                    {
                        if ( result[index] is AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute &&
                             verticalRouteHeightIsNearZero == true && result[index].ParentSystem.SystemID == result[otherIndex].ParentSystem.SystemID
                           )
                        {
                            result.RemoveAt( otherIndex );
                            otherIndex--;
                        }

                        continue;
                    }

                    bool otherHasNearestResult = false;
                    bool otherHasNearestIsCrossVector = false;
                    double otherNearestHeightDelta = 0;
                    double otherNearestDistance = 0;

                    AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne.ConnectToGroupItemSortComparer.GetDistanceInfos(
                        toiletCreateAttribute, groupItemForOnlyOne, result[otherIndex], ref otherHasNearestResult, ref otherHasNearestIsCrossVector,
                        ref otherNearestHeightDelta, ref otherNearestDistance );

                    // Among same-orientation candidates, one whose nearest-side orientation
                    // differs from the current entry's is dropped.
                    if ( hasNearestIsCrossVector  != otherHasNearestIsCrossVector )
                    {
                        result.RemoveAt( otherIndex );
                        otherIndex--;

                        continue;
                    }

                    AutomaticConnectionToiletCreatePipingAttribute otherPipingAttribute =
                        new AutomaticConnectionToiletCreatePipingAttribute( toiletCreateAttribute, result[otherIndex].ParentSystem.UseType );
                    Point otherVirtualMainLinePoint = result[otherIndex].GetVirtualMainLinePoint( otherPipingAttribute );

                    // A candidate whose virtual main line point lies on this entry's virtual main
                    // line, measured in XY, would produce the same pipe, so it is dropped.
                    if ( Calc.IsNearZero( virtualMainLine.DistanceXY( otherVirtualMainLinePoint ) )  == true )
                    {
                        result.RemoveAt( otherIndex );
                        otherIndex--;

                        continue;
                    }

                    // Two same-orientation candidates in one system collapse into the earlier one
                    // when the equipment is level with the vertical route.
                    if ( result[index].ParentSystem.SystemID == result[otherIndex].ParentSystem.SystemID  &&
                         verticalRouteHeightIsNearZero == true )
                    {
                        result.RemoveAt( otherIndex );
                        otherIndex--;

                        continue;
                    }
                }
            }

            GC.KeepAlive( this );

            return result;
        }

        /// <summary>
        /// Single-system form, used for lone items, which may only connect inside their own system.
        /// </summary>
        private List<AutomaticConnectionToiletCreateEquipmentGroup> CreateSystemList_FindConnectToGroupList(AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne groupItemForOnlyOne,
                                                                                                            AutomaticConnectionToiletCreateAttribute toiletCreateAttribute,
                                                                                                            AutomaticConnectionToiletCreateSystem systemItem  )
        {
            List<AutomaticConnectionToiletCreateSystem> tempSystemList = new List<AutomaticConnectionToiletCreateSystem>();
            tempSystemList.Add( systemItem );

            GC.KeepAlive( this );
            return this.CreateSystemList_FindConnectToGroupList( groupItemForOnlyOne, toiletCreateAttribute, tempSystemList );
        }

        /// <summary>
        /// Builds equipment groups for one pass. Every pair of items that CheckSameGrouping accepts
        /// is recorded. The pairs are sorted, with matching aggregates first and then by XY
        /// distance, and merged into groups by orientation. Items that end up in no group become
        /// single-item groups.
        /// </summary>
        private List<AutomaticConnectionToiletCreateEquipmentGroup> CreateSystemList_GetEquipmentGroupList(DbEntities selectEntities,
                                                                                                           AutomaticConnectionToiletCreateAttribute toiletCreateAttribute )
        {
            List<AutomaticConnectionToiletCreateEquipmentItem> equipmentItems =
                new List<AutomaticConnectionToiletCreateEquipmentItem>();

            foreach ( DbEntity dbEntity in selectEntities )
            {
                FacilityEntity entity = dbEntity as FacilityEntity;

                if ( entity == null )
                    continue;

                equipmentItems.AddRange( AutomaticConnectionToiletCreateEquipmentItem.Create( entity, toiletCreateAttribute ) );
            }
            
            List < Tuple<bool, bool, double, AutomaticConnectionToiletCreateEquipmentItem, AutomaticConnectionToiletCreateEquipmentItem> > groupingItems =
                new List<Tuple<bool, bool, double, AutomaticConnectionToiletCreateEquipmentItem, AutomaticConnectionToiletCreateEquipmentItem>>();

            // All unordered pairs are tested, so n items give n × (n − 1) / 2 checks; 4 items make
            // 6 checks.
            for ( int index = 0; index < equipmentItems.Count-1; index++ )
            {
                AutomaticConnectionToiletCreateEquipmentItem tempItem =
                    equipmentItems[index];

                for ( int otherIndex = index + 1; otherIndex < equipmentItems.Count; otherIndex++ )
                {
                    AutomaticConnectionToiletCreateEquipmentItem tempOtherItem = equipmentItems[otherIndex];

                    AutomaticConnectionToiletCreateEquipmentItem.SameGroupingResultItem sameResultItem =
                        tempItem.CheckSameGrouping( tempOtherItem, toiletCreateAttribute );

                    if ( sameResultItem == null )
                        continue;

                    var addGroupingItem = new Tuple<bool, bool, double, AutomaticConnectionToiletCreateEquipmentItem, AutomaticConnectionToiletCreateEquipmentItem>
                        ( sameResultItem.IsEqualsAggregate, sameResultItem.IsCrossVector, sameResultItem.DistanceXY, tempItem, tempOtherItem );
                    groupingItems.Add( addGroupingItem );
                }
            }

            // Merging in this order lets the closest compatible pairs form groups before more
            // distant ones.
            groupingItems.Sort( new EquipmentGroupingSortComparer() );

            // 複数系統グループでは使用しない為、AutomaticConnectionToiletCreateEquipmentGroupとする
            List<AutomaticConnectionToiletCreateEquipmentGroup> result =
                new List<AutomaticConnectionToiletCreateEquipmentGroup>();

            // Example: items A, B, C with pairs (A, B, 100) and (B, C, 200) in the same
            // orientation. The first pair creates {A, B}; the second finds B in that group and
            // adds C, giving {A, B, C}.
            foreach ( var groupingItem in groupingItems )
            {
                AutomaticConnectionToiletCreateEquipmentGroup containsGroup = null;

                foreach ( AutomaticConnectionToiletCreateEquipmentGroup resultItem in result )
                {
                    // A pair is ignored when either item already sits in a group of the other
                    // orientation, so no item joins groups in both directions.
                    if ( (resultItem.ContainsEquipmentItemID( groupingItem.Item4.ItemID ) == true ||
                          resultItem.ContainsEquipmentItemID( groupingItem.Item5.ItemID ) == true ) &&
                          resultItem.IsCrossVector != groupingItem.Item2 )
                    {
                        containsGroup = resultItem;
                        break;
                    }

                }

                if ( containsGroup != null )
                    continue;

                AutomaticConnectionToiletCreateEquipmentGroup groupItem1 = null;
                AutomaticConnectionToiletCreateEquipmentGroup groupItem2 = null;

                foreach ( AutomaticConnectionToiletCreateEquipmentGroup resultItem in result )
                {
                    if ( resultItem.IsCrossVector != groupingItem.Item2 )
                        continue;

                    if ( resultItem.ContainsEquipmentItemID( groupingItem.Item4.ItemID ) == true )
                        groupItem1 = resultItem;
                    else if ( resultItem.ContainsEquipmentItemID( groupingItem.Item5.ItemID ) == true )
                        groupItem2 = resultItem;
                }

                // Both items grouped in different groups: the second group is merged into the
                // first and removed. Only one grouped: the other item joins that group. Neither
                // grouped: a new group of the pair's orientation is created.
                if ( groupItem1 != null )
                {
                    if ( groupItem2 != null )
                    {
                        if ( groupItem1.GroupID != groupItem2.GroupID )
                        {
                            groupItem1.MergeGroup( groupItem2, false );
                            result.Remove( groupItem2 );
                        }
                    }
                    else
                    {
                        AutomaticConnectionToiletCreateEquipmentItem otherItem = groupingItem.Item5;
                        groupItem1.AddItem( otherItem, false );
                    }
                }
                else
                {
                    if ( groupItem2 != null )
                    {
                        AutomaticConnectionToiletCreateEquipmentItem otherItem = groupingItem.Item4;
                        groupItem2.AddItem( otherItem, false );
                    }
                    else
                    {
                        AutomaticConnectionToiletCreateEquipmentGroup addGroupItem =
                            new AutomaticConnectionToiletCreateEquipmentGroup( groupingItem.Item2 );

                        AutomaticConnectionToiletCreateEquipmentItem equipMent1 = groupingItem.Item4;
                        AutomaticConnectionToiletCreateEquipmentItem equipMent2 = groupingItem.Item5;

                        addGroupItem.AddItem( equipMent1, false );
                        addGroupItem.AddItem( equipMent2, false );

                        result.Add( addGroupItem );
                    }
                }
            }

            // Every item not placed in any group still gets a group of its own, so every item is
            // represented in the result.
            foreach ( AutomaticConnectionToiletCreateEquipmentItem equipmentItem in equipmentItems )
            {
                bool found = false;

                foreach ( AutomaticConnectionToiletCreateEquipmentGroup resultItem in result )
                {
                    found = resultItem.ContainsEquipmentItemID( equipmentItem.ItemID );

                    if ( found == true )
                        break;
                }

                if ( found == true )
                    continue;

                AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne newResultItem =
                    new AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne( equipmentItem );

                result.Add( newResultItem );
            }

            GC.KeepAlive( this );

            return result;
        }

        /// <summary>
        /// Collects the distinct route segments of the selected route pipes that sit at the
        /// water-supply takeout height, or at the main-route height for other use types. A pipe is
        /// skipped when no segment spans that height or when a fitting already sits there.
        /// </summary>
        private List<Pipe> CreateSystemList_GetVerticalPipeList(DbEntities selectEntities, AutomaticConnectionToiletCreateAttribute toiletCreateAttribute)
        {
            List<Pipe> verticalPipeList = new List<Pipe>();

            foreach ( DbEntity dbEntity in selectEntities )
            {
                Pipe verticalPipe = dbEntity as Pipe;

                if ( verticalPipe == null )
                    continue;

                if ( verticalPipe.IsRoute() == false )
                    continue;

                uint verticalPipeContainerMainID = 0;
                uint targetFittingID = 0;

                // Passing true selects the takeout height for water-supply pipes, the height at
                // which new takeouts are branched off later.
                verticalPipeContainerMainID = this.GetTargetVerticalPipeID( toiletCreateAttribute, verticalPipe, true, ref targetFittingID );

                // 自系統配管の縦管高さ取得対象にならない場合、次の縦管探索対象にする。    
                if ( verticalPipeContainerMainID == 0 )
                {
                    continue;
                }
            
                // A fitting found at that height excludes the pipe; the code does not branch a
                // second time at the same point.
                if ( targetFittingID != 0 )
                {
                    continue;
                }
                

                // 結果に縦管が追加済みの場合は結果追加処理を行わない。
                bool alreadyAdded = false;

                foreach ( Pipe targetVerticalPipe in verticalPipeList )
                {
                    if ( targetVerticalPipe.ID == verticalPipeContainerMainID )
                    {
                        alreadyAdded = true;
                        break;
                    }
                }

                // 結果に追加する
                if ( alreadyAdded == false )
                {
                    // The list stores the segment pipe, not the selected pipe, and only when it
                    // resolves to a route.
                    Pipe mainRoutePipe = this.FindEntity( verticalPipeContainerMainID ) as Pipe;

                    if ( mainRoutePipe != null && mainRoutePipe.IsRoute() == true )
                    {
                        verticalPipeList.Add( mainRoutePipe );
                    }
                }
            }

            GC.KeepAlive( this );

            return verticalPipeList;
        }

        /// <summary>
        /// Splits one water-supply system into new short vertical takeouts. There is one per zone
        /// when valves are required per space, and a single one otherwise. The takeouts are spaced
        /// along an offset vector from the original vertical route and chained together by
        /// horizontal pipes at the takeout height. The systems built around the new takeouts are
        /// returned.
        /// </summary>
        private List<AutomaticConnectionToiletCreateSystem> CreateSystemList_ReviseWaterSupplyVerticalPipes(AutomaticConnectionToiletCreateSystem systemItem, AutomaticConnectionToiletCreateAttribute toiletCreateAttribute )
        {
            AutomaticConnectionToiletCreateWaterSupplyPipingAttribute waterSupplyPipingAttribute =
                new AutomaticConnectionToiletCreateWaterSupplyPipingAttribute( toiletCreateAttribute, AutomaticConnectionToiletSettingUseType.WaterSupply );

            List<Zone> zoneList = new List<Zone>();

            // Collects the distinct zones in first-seen order. Groups without a zone share the key
            // (0, 0) and a null entry in the list.
            if (waterSupplyPipingAttribute.IsValveEachSpace == true )
            {
                Dictionary<EntityKey, Zone> checkDictionaryZones = new Dictionary<EntityKey, Zone>();

                foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in systemItem.EquipmentGroupList )
                {
                    if ( groupItem.BelongZone == null )
                    {
                        EntityKey tempKey = new EntityKey( 0, 0 );

                        if ( checkDictionaryZones.ContainsKey( tempKey ) == false )
                        {
                            checkDictionaryZones[tempKey] = null;
                            zoneList.Add( null );
                        }
                    }
                    else
                    {
                        uint internalID = groupItem.BelongZone.ID;
                        EntityKey tempKey = new EntityKey( groupItem.BelongZone.ExternalID, internalID );

                        if ( checkDictionaryZones.ContainsKey( tempKey ) == false )
                        {
                            checkDictionaryZones[tempKey] = groupItem.BelongZone;
                            zoneList.Add( groupItem.BelongZone );
                        }
                    }
                }
            }
            else
            {
                zoneList.Add( null );
            }

            Dictionary<EntityKey, List<AutomaticConnectionToiletCreateEquipmentGroup>> revisedGroupItemsDic =
                new Dictionary<EntityKey, List<AutomaticConnectionToiletCreateEquipmentGroup>>();

            // Maps each zone key to its groups. Every zone in zoneList gets an entry, which the
            // sort comparer and the later lookups rely on. Without per-space valves, every group
            // goes under the key (0, 0).
            if ( waterSupplyPipingAttribute.IsValveEachSpace == true )
            {
                foreach ( Zone zoneItem in zoneList )
                {
                    EntityKey zoneKey;

                    if ( zoneItem != null )
                    {
                        zoneKey = new EntityKey( zoneItem.ExternalID, zoneItem.ID );
                    }
                    else
                    {
                        zoneKey = new EntityKey( 0, 0 );
                    }

                    List<AutomaticConnectionToiletCreateEquipmentGroup> dicItems =
                        new List<AutomaticConnectionToiletCreateEquipmentGroup>();

                    foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in systemItem.EquipmentGroupList )
                    {
                        if ( groupItem.BelongZone == null )
                        {
                            if ( zoneKey == new EntityKey( 0, 0 ) )
                            {
                                dicItems.Add( groupItem );
                                continue;
                            }
                        }

                        if ( groupItem.BelongZone != null )
                        {
                            uint zoneInternalID = groupItem.BelongZone.ID;
                            EntityKey groupKey = new EntityKey( groupItem.BelongZone.ExternalID, zoneInternalID );

                            if ( zoneKey == groupKey )
                            {
                                dicItems.Add( groupItem );
                                continue;
                            }
                        }
                    }

                    revisedGroupItemsDic[zoneKey] = dicItems;
                }
            }
            else
            {
                List<AutomaticConnectionToiletCreateEquipmentGroup> dicItems =
                    new List<AutomaticConnectionToiletCreateEquipmentGroup>();

                foreach (AutomaticConnectionToiletCreateEquipmentGroup groupItem in systemItem.EquipmentGroupList )
                {
                    dicItems.Add( groupItem );
                }

                EntityKey zoneKey = new EntityKey( 0, 0 );

                revisedGroupItemsDic[zoneKey] = dicItems;
            }

            // The takeouts are laid out across the trunk: along the cross vector when the trunk
            // runs along the base vector, and along the base vector otherwise.
            Point offsetVector = new Point();

            if (systemItem.IsTrunkVectorIsBaseVector(waterSupplyPipingAttribute) == true )
            {
                offsetVector = waterSupplyPipingAttribute.CrossVector;
            }
            else
            {
                offsetVector = waterSupplyPipingAttribute.BaseVector;
            }

            int checkAllEquipmentCount = 0;
            int checkUseOhterCrossLineCount = 0;

            foreach (AutomaticConnectionToiletCreateEquipmentGroup groupItem in systemItem.EquipmentGroupList )
            {
                checkAllEquipmentCount += groupItem.EquipmentCount;

                checkUseOhterCrossLineCount +=
                    groupItem.GetEquipmentCountAtRegularVector( systemItem.VerticalRoute.BasePoint, offsetVector );
            }


            // When more than half the equipment lies off the chosen side, the direction is
            // flipped. For example, with 5 items of which 2 are on that side, 5 − 2 = 3 > 2, so
            // the vector is reversed.
            if ( checkAllEquipmentCount - checkUseOhterCrossLineCount > checkUseOhterCrossLineCount )
            {
                offsetVector.Reverse();
            }

            // Zones are ordered by the value of their group nearest the route along the offset
            // vector, so that takeouts are assigned outward in that order.
            zoneList.Sort( new CreateRoomListSortComparer( systemItem.VerticalRoute.BasePoint, offsetVector, revisedGroupItemsDic ) );

            List<Tuple<Pipe, Point>> revisedVerticalPipes = new List<Tuple<Pipe, Point>>();
            
            // The chain starts at the original vertical route's XY position, at the takeout height
            // above the base floor elevation.
            double baseFloorElevationTemp = waterSupplyPipingAttribute.BaseFloorElevation;
            double main1Z = waterSupplyPipingAttribute.VerticalPipeTakeoutHeight + baseFloorElevationTemp;
            Point currentTakeoutPoint = new Point( systemItem.VerticalRoute.BasePoint.X, systemItem.VerticalRoute.BasePoint.Y, main1Z);

            revisedVerticalPipes.Add( new Tuple<Pipe, Point>( systemItem.VerticalRoute, currentTakeoutPoint ) );

            List<AutomaticConnectionToiletCreateSystem> resultSystemList =
                new List<AutomaticConnectionToiletCreateSystem>();

            foreach ( Zone zoneItem in zoneList )
            {
                EntityKey zoneKey;

                if ( zoneItem != null )
                {
                    zoneKey = new EntityKey( zoneItem.ExternalID, zoneItem.ID );
                }
                else
                {
                    zoneKey = new EntityKey( 0, 0 );
                }

                // Each zone moves one more spacing along the vector. With a spacing d, the first
                // zone sits at base + d and the second at base + 2d.
                Point moveOffsetVector = offsetVector * waterSupplyPipingAttribute.VerticalPipeTakeoutDistance;
                currentTakeoutPoint += moveOffsetVector;

                Tuple<Pipe, Point> revisedVerticalPipeItem =
                    this.CreateSystemList_ReviseWaterSupplyVerticalPipes_CreateRevisedVerticalPipeItem( systemItem, waterSupplyPipingAttribute,
                                                                                                        offsetVector, currentTakeoutPoint,
                                                                                                        revisedGroupItemsDic[zoneKey],  resultSystemList );

                if ( revisedVerticalPipeItem != null )
                {
                    revisedVerticalPipes.Add( revisedVerticalPipeItem );
                }
            }

            // Links consecutive chain points with horizontal containers at the takeout height,
            // from the original route to the first takeout, then from each takeout to the next.
            for ( int index = 0; index < revisedVerticalPipes.Count - 1; index++ )
            {
                Tuple<Pipe, Point> tempFromVerticalItem = revisedVerticalPipes[index];
                Tuple<Pipe, Point> tempToVerticalItem = revisedVerticalPipes[index + 1];

                PointArray containerPoints = new PointArray();
                Point tempFromPoint = tempFromVerticalItem.Item2;
                containerPoints.Add( tempFromPoint );

                Point tempToPoint = tempToVerticalItem.Item2;
                containerPoints.Add( tempToPoint );

                UInt32Collection createdEntityIDs = new UInt32Collection();

                Container container = tempFromVerticalItem.Item1.GetContainer();

                this.CreateContainer( waterSupplyPipingAttribute, container, systemItem.VerticalRoute,
                                      tempFromVerticalItem.Item1.ID, 0,
                                      tempToVerticalItem.Item1.ID, 0,
                                      containerPoints, waterSupplyPipingAttribute.MainRouteSize, createdEntityIDs );
            }

            GC.KeepAlive( this );

            return resultSystemList;
        }

        /// <summary>
        /// Creates one new takeout: a vertical pipe from the main-route height up to the takeout
        /// height. A valve is inserted at the valve height, and a system is built for the given
        /// groups around the segment at the main-route height. It returns null when no pipe was
        /// created, and otherwise the pipe and its top point.
        /// </summary>
        private Tuple<Pipe, Point> CreateSystemList_ReviseWaterSupplyVerticalPipes_CreateRevisedVerticalPipeItem(AutomaticConnectionToiletCreateSystem systemItem,
                                                                                                                  AutomaticConnectionToiletCreateWaterSupplyPipingAttribute waterSupplyPipingAttribute,
                                                                                                                  Point verticalRouteOffsetVector, Point revisedVerticalPipeBasePoint,
                                                                                                                  List<AutomaticConnectionToiletCreateEquipmentGroup> revisedGroupItems,
                                                                                                                  List<AutomaticConnectionToiletCreateSystem> revisedSystemList )
        {
            ContainerNode mainRouteNode = null;

            double baseFloorElevationTemp = waterSupplyPipingAttribute.BaseFloorElevation;
            double main0Z = waterSupplyPipingAttribute.MainRouteHeight + baseFloorElevationTemp;

            double revisedVerticalX = revisedVerticalPipeBasePoint.X;
            double revisedVerticalY = revisedVerticalPipeBasePoint.Y;

            // Both ends share the same XY position, so the container is a single vertical run.
            Point myTakeoutPoint0 = new Point( revisedVerticalX, revisedVerticalY, main0Z );
            baseFloorElevationTemp = waterSupplyPipingAttribute.BaseFloorElevation;
            double main1Z = waterSupplyPipingAttribute.VerticalPipeTakeoutHeight + baseFloorElevationTemp;

            Point myTakeoutPoint1 = new Point( revisedVerticalX, revisedVerticalY, main1Z );

            PointArray containerPoints = new PointArray();
            containerPoints.Add( myTakeoutPoint0 );
            containerPoints.Add( myTakeoutPoint1 );

            Container container = (Container)this.CreateEntity( typeof(Container) );
            UInt32Collection createdEntityIDs = new UInt32Collection();

            List<ContainerNode> revisedVerticalNodes = 
                this.CreateContainer( waterSupplyPipingAttribute, container, systemItem.VerticalRoute,  0, 0, 0, 0,
                                      containerPoints, waterSupplyPipingAttribute.MainRouteSize, createdEntityIDs );

            Pipe revisedVerticalEntity = null;

            // Takes the first created route node that resolves to a Pipe.
            foreach ( ContainerNode tempNode in revisedVerticalNodes )
            {
                if ( tempNode.IsRoute() == false )
                    continue;

                revisedVerticalEntity = this.FindEntity( tempNode.ID ) as Pipe;
                if ( revisedVerticalEntity != null )
                    break;
            }

            if ( revisedVerticalEntity == null )
            {
                GC.KeepAlive( this );

                return null;
            }

            // A horizontal direction perpendicular to the offset vector, normalised to unit
            // length.
            Point takeoutVector = Point.Cross( verticalRouteOffsetVector, Point.ZVector ).UnitVector();

            int plusSideCount = 0;

            foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in revisedGroupItems )
            {
                Point checkPoint = groupItem.GetVirtualMainLinePoint( waterSupplyPipingAttribute ) - myTakeoutPoint1;

                // Counts the groups whose virtual main line point lies on the negative side of
                // that direction.
                if ( Point.Valvavan( checkPoint, takeoutVector ) < 0 )
                    ++plusSideCount;
            }

            // Flips the direction when more than half the groups are on the negative side. For
            // example, 3 groups with 2 negative give 3 < 4, so it flips.
            if ( revisedGroupItems.Count < plusSideCount * 2 )
                takeoutVector.Reverse();

            // The valve comes from a fixed parts entry; if the parts cache lacks it, the pipe is
            // kept without a valve.
            PartsID valveID = new PartsID( "2-01-02-01-014", "100", "40×40");
            PartsItem valveParts = this.CachePartsSheets.GetPartsItem( valveID );

            if ( valveParts != null )
            {
                PartsFolder folder = valveParts.ParentFolder;
                FacilityEntity newEntity = this.CreateEntity( folder.DllName, folder.ClassName ) as FacilityEntity;
                newEntity.EntityTypeName = valveParts.ParentFolder.EntityTypeName;
                newEntity.SetPartsID( valveParts.PartsID, valveParts.SheetRevisionID );
                newEntity.BaseFloorName = waterSupplyPipingAttribute.BaseFloorName;

                // Placed at the pipe's XY midpoint and at the valve height above the base floor
                // elevation.
                Point valvePoint = revisedVerticalEntity.MiddlePoint;
                double baseFloorElevationTemp2 = waterSupplyPipingAttribute.BaseFloorElevation;

                valvePoint.Z = waterSupplyPipingAttribute.VerticalPipeTakeoutValveHeight + baseFloorElevationTemp2;

                Point normal = takeoutVector;

                // The valve faces the takeout direction turned by −90 degrees about Z, and its
                // axis points down.
                normal *= Matrix.RotationZ( -90 );

                PartsAlignmentInfo alignmentInfo = new PartsAlignmentInfo();
                alignmentInfo.Point = valvePoint;
                alignmentInfo.Normal = normal;
                alignmentInfo.Vector = -Point.ZVector;

                newEntity.PartsAlignmentInfo = alignmentInfo;
                                
                Container valveHandleContainer = revisedVerticalEntity.GetContainer();
                mainRouteNode = null;
                Point straightPoint = new Point();
                bool modelingFlag = true;
                Viewport vp = waterSupplyPipingAttribute.Viewport;

                // AddSpotParts inserts a valve into the pipe's container at the given point, using
                // the new entity as its template. The template entity is then deleted so that it
                // does not remain in the drawing.
                valveHandleContainer.AddSpotParts( revisedVerticalEntity.ID, newEntity, vp, valvePoint, false, false, ref mainRouteNode, ref straightPoint, ref modelingFlag );
                
                newEntity.Delete();
            }

            // The two-argument lookup uses the ordinary main-route height, so the new system is
            // based on the lower part of the takeout.
            uint targetMainRouteForWaterSupplyID = this.GetTargetVerticalPipeID( waterSupplyPipingAttribute, revisedVerticalEntity );

            Pipe targetMainRouteForWaterSupply = this.FindEntity( targetMainRouteForWaterSupplyID ) as Pipe;

            if ( targetMainRouteForWaterSupply != null )
            {
                AutomaticConnectionToiletCreateSystem svItem = new AutomaticConnectionToiletCreateSystem( targetMainRouteForWaterSupply, systemItem.UseType );

                foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in revisedGroupItems )
                {
                    svItem.AddGroup( groupItem );
                }

                revisedSystemList.Add( svItem );
            }

            GC.KeepAlive( this );

            return new Tuple<Pipe, Point>( revisedVerticalEntity, myTakeoutPoint1 );
        }

        /// <summary>
        /// Draws one system in a fixed order. Main routes come first, because the trunk and takeout
        /// routes connect to them through the creatdMainRoutes map. Terminal groups are then linked
        /// to the vertical route, the trunk-route group is expanded, and equipment takeouts follow.
        /// Vent tees are replaced next, and drainage systems record terminal data for the vent
        /// pass.
        /// </summary>
        private UInt32Collection CreateSystemPiping(AutomaticConnectionToiletCreateSystem systemItem,
                                                    AutomaticConnectionToiletCreateAttribute attribute,
                                                    List<TerminalInfoForVentPiping> pipeIDsForVentConnect )
        {
            AutomaticConnectionToiletCreatePipingAttribute pipingAttribute =
                new AutomaticConnectionToiletCreatePipingAttribute( attribute, systemItem.UseType );

            // 作成された管の一覧を返却するため
            UInt32Collection result = new UInt32Collection();

            List<AutomaticConnectionToiletCreateEquipmentGroup> sortedGroupItems =
                systemItem.GetSortedEquipmentGroupList( pipingAttribute );

            // 主配管経路は共線の可能性があるため、共用可能な経路を取得する。
            List<Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>>> mainRouteLines =
                this.CreateSystemPiping_GetMainRouteLines( pipingAttribute, sortedGroupItems, systemItem.VerticalRoute );

            // 主配管経路を作成します。
            Dictionary<long, uint> creatdMainRoutes = this.CreateSystemPiping_CreateMainRoutes( pipingAttribute, systemItem.VerticalRoute, mainRouteLines, result );

            // 主管に逃し管などがある場合の処理
            // 主管の末端が中くぐり管になるケースがあるため、最終的な主管情報を取得してから末端管の処理をする。
            foreach ( Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>> mainRouteLine in mainRouteLines )
            {
                // Only the terminal line of a chain, whose first group has no next group, is
                // linked to the vertical route. The others already end on their next group's line.
                AutomaticConnectionToiletCreateEquipmentGroup groupItem = mainRouteLine.Item2[0];

                if ( groupItem.NextGroupItem == null && creatdMainRoutes.ContainsKey( groupItem.GroupID ) == true )
                {
                    uint mainRouteTempID = creatdMainRoutes[groupItem.GroupID];
                    this.CreateSystemPiping_CreateTrunkRoute( pipingAttribute, groupItem, systemItem.VerticalRoute, mainRouteTempID, creatdMainRoutes, result );
                }
            }

            // 中くぐり管つなぎ配管
            if ( systemItem.EquipmentGroupForTrunkRoute != null )
            {
                this.CreateSystemPiping_ExpandTrunkRoute( pipingAttribute , systemItem.EquipmentGroupForTrunkRoute,
                                                          systemItem.VerticalRoute, creatdMainRoutes, result );
            }

            // The list exists only in the vent pass; a null value tells the takeout code to skip
            // collecting tee nodes.
            List<ContainerNode> createdTakeoutBaseFittingNodeForVents = null;

            if ( attribute.UseType == AutomaticConnectionToiletSettingUseType.VentPiping )
                createdTakeoutBaseFittingNodeForVents = new List<ContainerNode>();

            // トラップつなぎ配管
            foreach ( AutomaticConnectionToiletCreateEquipmentGroup sortedGroupItem in sortedGroupItems )
            {
                // Groups whose main route failed to be created get no takeouts.
                if ( creatdMainRoutes.ContainsKey( sortedGroupItem.GroupID ) == true )
                {
                    uint mainRouteTempID = creatdMainRoutes[sortedGroupItem.GroupID];

                    this.CreateSystemPiping_CreateTakeoutRoute( pipingAttribute, sortedGroupItem, systemItem.VerticalRoute, mainRouteTempID, creatdMainRoutes,
                                                                createdTakeoutBaseFittingNodeForVents, result );
                }
            }

            // 中くぐり管周りの設備の配管継承で誤継承したものを解消の為の処理
            if ( systemItem.EquipmentGroupForTrunkRoute != null )
            {
                AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute equipmentGroupForTrunkRoute =
                    systemItem.EquipmentGroupForTrunkRoute;

                if ( creatdMainRoutes.ContainsKey( equipmentGroupForTrunkRoute.GroupID ) == true )
                {
                    uint mainRouteTempID = creatdMainRoutes[equipmentGroupForTrunkRoute.GroupID];

                    this.CreateSystemPiping_CreateTakeoutRoute( pipingAttribute, equipmentGroupForTrunkRoute, systemItem.VerticalRoute, mainRouteTempID, creatdMainRoutes,
                                                                createdTakeoutBaseFittingNodeForVents, result );
                }
            }

            // Each collected tee whose parts subset offers a matching replacement gets a new work
            // path, and its container is rebuilt so that the shape refreshes.
            if ( pipingAttribute.UseType == AutomaticConnectionToiletSettingUseType.VentPiping )
            {
                foreach ( ContainerNode createdTakeoutBaseFittingNodeForVent in createdTakeoutBaseFittingNodeForVents )
                {
                    String assemblyPath =
                        this.CreateSystemPiping_GetReplaceYTeeForVentPartsPath( createdTakeoutBaseFittingNodeForVent );

                    if ( String.IsNullOrEmpty( assemblyPath ) == false )
                    {
                        Joint joinbEntity = this.FindEntity( createdTakeoutBaseFittingNodeForVent.ID ) as Joint;

                        if ( joinbEntity != null && joinbEntity.GetContainer() != null )
                        {
                            createdTakeoutBaseFittingNodeForVent.SetWorkPath( assemblyPath );

                            DbEntities contextEntities = new DbEntities();
                            contextEntities.Add( joinbEntity );

                            joinbEntity.GetContainer()
                                       .ReplacePointContainer( contextEntities, ContainerNode.WorkFlag.RefreshSubSetShape, true, false, true, true );
                        }
                    }
                }
            }

            // Only passes whose use type shares a flag with WaterDrainage, and that received a
            // list, contribute vent terminals.
            if ( pipeIDsForVentConnect != null && ( pipingAttribute.UseType & AutomaticConnectionToiletSettingUseType.WaterDrainage ) != 0 )
            {
                pipeIDsForVentConnect.AddRange( this.CreateSystemPiping_GetTerminalInfoForVentPipings( pipingAttribute, systemItem, creatdMainRoutes ) );
            }

            GC.KeepAlive( this );

            return result;
        }

        private UInt32Collection CreateSystemPiping(AutomaticConnectionToiletCreateSystem systemItem,
                                                    AutomaticConnectionToiletCreateAttribute attribute )
        {
            GC.KeepAlive( this );

            return this.CreateSystemPiping( systemItem, attribute, null );
        }

        /// <summary>
        /// Merges the groups' virtual main lines into shared collinear routes. Each line runs from
        /// the group toward its next group's point or the vertical route. It is stretched to cover
        /// the projections of the groups that feed into it, then combined in XY with existing
        /// parallel lines that have the same next group.
        /// </summary>
        private List<Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>>> CreateSystemPiping_GetMainRouteLines(AutomaticConnectionToiletCreatePipingAttribute attribute,
                                                                                                                            List<AutomaticConnectionToiletCreateEquipmentGroup> sortedGroupItems,
                                                                                                                            Pipe verticalRoute )
        {
            List<Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>>> result =
                new List<Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>>>();

            foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in sortedGroupItems )
            {
                Point nextMainRoutePoint = verticalRoute.BasePoint;

                if ( groupItem.NextGroupItem != null )
                    nextMainRoutePoint = groupItem.NextGroupItem.GetVirtualMainLinePoint( attribute );

                Line groupVirtualMainLine = groupItem.GetVirtualMainLineToTrunkConnectPoint( attribute, nextMainRoutePoint );

                // When a feeding group's projection falls outside the line, the nearer end is
                // moved: S when the interpolation parameter is 0 or less, E otherwise.
                foreach ( AutomaticConnectionToiletCreateEquipmentGroup innerGroupItem in sortedGroupItems )
                {
                    if ( innerGroupItem.NextGroupItem != null && innerGroupItem.NextGroupItem.GroupID == groupItem.GroupID  )
                    {
                        Point innerGroupPoint = innerGroupItem.GetVirtualMainLinePoint( attribute );
                        Point trunkProjectPoint = groupItem.GetVirtualMainLineProjectXY( attribute, innerGroupPoint );

                        if ( groupVirtualMainLine.IsOnLineXY( trunkProjectPoint ) == false )
                        {
                            if ( groupVirtualMainLine.GetProjectInterpolaterXY( trunkProjectPoint ) <= 0 )
                                groupVirtualMainLine.S = trunkProjectPoint;
                            else
                                groupVirtualMainLine.E = trunkProjectPoint;
                        }
                    }
                }

                bool foundedSameLine = false;

                Point routeVector = groupItem.GetBaseVector( attribute );

                List<AutomaticConnectionToiletCreateEquipmentGroup> mainRouteLines = new List<AutomaticConnectionToiletCreateEquipmentGroup>();

                int index = 0;
                
                // The index loop, with a decrement after RemoveAt, keeps the scan correct while
                // absorbed entries are removed from the result.
                while ( index < result.Count )
                {
                    Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>> tempResultItem = result[index];
                    Line resultLine = tempResultItem.Item1;
                    List<AutomaticConnectionToiletCreateEquipmentGroup> resultGroupItems = tempResultItem.Item2;

                    if ( Point.IsParallelXY( resultLine.Vector, routeVector ) &&
                         resultGroupItems[0].NextGroupItem == groupItem.NextGroupItem)
                    {
                        // A new line lying wholly on an existing one just adds its group to that
                        // entry, and no new entry is made.
                        if ( resultLine.IsOnLineXY( groupVirtualMainLine.S ) == true &&
                             resultLine.IsOnLineXY( groupVirtualMainLine.E ) == true )
                        {
                            resultGroupItems.Add( groupItem );
                            foundedSameLine = true;
                        }
                        else if ( groupVirtualMainLine.IsOnLineXY( resultLine.S ) == true &&
                                  groupVirtualMainLine.IsOnLineXY( resultLine.E ) == true )
                        {
                            // An existing line lying wholly on the new one hands its groups over
                            // and is removed; the new line keeps its extent.
                            mainRouteLines.AddRange( resultGroupItems );

                            result.RemoveAt( index );
                            index--;
                        }
                        else if ( resultLine.IsOnLineXY( groupVirtualMainLine.S ) == true &&
                                  resultLine.IsOnLineXY( groupVirtualMainLine.E ) == false ) 
                        {
                            // Partial overlap: take an existing line from X 0 to 100 and a new
                            // line from 50 to 150. S = 50 lies on the existing line, and the
                            // existing S = 0 is not on the new line, so the new S becomes 0. The
                            // merged line runs from 0 to 150 and absorbs the old groups.
                            if ( groupVirtualMainLine.IsOnLineXY( resultLine.S ) == false )
                                groupVirtualMainLine.S = resultLine.S;
                            else
                                groupVirtualMainLine.S = resultLine.E;

                            mainRouteLines.AddRange( resultGroupItems );

                            result.RemoveAt( index );
                            index--;
                        }
                        else if ( resultLine.IsOnLineXY( groupVirtualMainLine.E ) == true &&
                                  resultLine.IsOnLineXY( groupVirtualMainLine.S ) == false ) 
                        {
                            if ( groupVirtualMainLine.IsOnLineXY( resultLine.S ) == false )
                                groupVirtualMainLine.E = resultLine.S;
                            else
                                groupVirtualMainLine.E = resultLine.E;

                            mainRouteLines.AddRange( resultGroupItems );

                            result.RemoveAt( index );
                            index--;
                        }
                    }
                    index++;
                }

                if ( foundedSameLine == true )
                    continue;

                mainRouteLines.Add( groupItem );
                Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>> addTuple
                    = new Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>>( groupVirtualMainLine, mainRouteLines );

                result.Add( addTuple );
            }

            GC.KeepAlive( this );

            return result;
        }

        /// <summary>
        /// Creates one main-route container per merged line and maps every group ID on that line to
        /// the created route node whose XY direction matches the line. A line whose next group
        /// already has a route connects its end to that route. When the junction falls inside the
        /// line, the line is split into two containers.
        /// </summary>
        private Dictionary<long, uint> CreateSystemPiping_CreateMainRoutes(AutomaticConnectionToiletCreatePipingAttribute attribute, Pipe verticalRoute,
                                                                           List<Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>>> mainRouteLines,
                                                                           UInt32Collection createdEntityIDs)
        {
            Dictionary<long, uint> result = new Dictionary<long, uint>();

            foreach ( Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>> routeLine in mainRouteLines )
            {
                List<AutomaticConnectionToiletCreateEquipmentGroup> groupItems = routeLine.Item2;
                Line mainRouteLine = routeLine.Item1;

                uint targetMainRoute = 0;
                AutomaticConnectionToiletCreateEquipmentGroup targetMainRouteGroup = groupItems[0];

                bool hasRevisedEndPoint = false;
                Point revisedEndPoint = new Point();

                if ( targetMainRouteGroup.NextGroupItem != null )
                {
                    uint tempMainRouteID = 0;

                    // A connection is made only when the next group's route was created earlier in
                    // this loop, so the order of the lines decides which ends get joined.
                    if (result.TryGetValue( targetMainRouteGroup.NextGroupItem.GroupID, out tempMainRouteID) == true )
                    {
                        foreach ( Tuple<Line, List<AutomaticConnectionToiletCreateEquipmentGroup>> checkLine in mainRouteLines )
                        {
                            if ( checkLine.Item2.Contains( targetMainRouteGroup.NextGroupItem) == false )
                                continue;

                            Line nextLine = checkLine.Item1;
                            Point nextLinePoint = nextLine.Middle;

                            // The middle of the next line is projected onto this one. If that
                            // point is not near either end, the pipe is split there so that the
                            // junction lands on the next route.
                            nextLinePoint = mainRouteLine.ProjectXY( nextLinePoint );

                            if ( mainRouteLine.S.IsNearXY( nextLinePoint ) == false &&
                                 mainRouteLine.E.IsNearXY( nextLinePoint ) == false )
                            {
                                revisedEndPoint = nextLinePoint;
                                hasRevisedEndPoint = true;
                            }
                            break;
                        }

                        Line   tempCreateLine  = new Line();
                        Point  connectAdaptVector = mainRouteLine.Vector;
                        // Finds the segment of the next route that a line cast from S along this
                        // line's direction reaches.
                        uint   tempMainContainerRouteID =
                            this.CreateSystemPiping_GetTargetMainRouteID( tempMainRouteID, mainRouteLine.S, connectAdaptVector, ref tempCreateLine );

                        targetMainRoute = tempMainContainerRouteID;
                    }
                }


                PointArray containerPoints = new PointArray();
                containerPoints.Add( mainRouteLine.S );

                if ( hasRevisedEndPoint == true )
                    containerPoints.Add( revisedEndPoint );
                else
                    containerPoints.Add( mainRouteLine.E );

                Container container = (Container)this.CreateEntity( typeof(Container) );

                // First container: from S to the split point or to E, with its last end connected
                // to the target route when one was found.
                List<ContainerNode> containerNodes =
                    this.CreateContainer( attribute, container, verticalRoute,
                                          0, 0, targetMainRoute, 0, containerPoints, attribute.MainRouteSize, createdEntityIDs );

                if ( containerNodes != null )
                {
                    ContainerNode mainRouteNode = null;

                    foreach ( ContainerNode containerNode in containerNodes )
                    {
                        if ( containerNode.IsRoute() == true )
                        {
                            Point mainRouteVector = mainRouteLine.Vector;
                            Line tempCreatedLine = containerNode.Movement.GetLine();
                            Point tempCreatedLineVector = tempCreatedLine.Vector;

                            if ( tempCreatedLineVector.IsParallelXY( mainRouteVector ) == false )
                                continue;

                            mainRouteNode = containerNode;
                            break;
                        }
                    }

                    if ( mainRouteNode != null )
                    {
                        foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in groupItems )
                        {
                            result[groupItem.GroupID] = mainRouteNode.ID;
                        }
                    }

                }

                // Second container: from the split point to E, starting from the target route, so
                // that the main route continues past the junction.
                if ( hasRevisedEndPoint == true )
                {
                    PointArray workPoints = new PointArray();

                    workPoints.Add( revisedEndPoint );
                    workPoints.Add( mainRouteLine.E );

                    this.CreateContainer( attribute, container, verticalRoute, targetMainRoute, 0, 0, 0, workPoints, attribute.MainRouteSize, createdEntityIDs );
                }
            }

            GC.KeepAlive( this );

            return result;
        }

        /// <summary>
        /// Links a terminal main route to the vertical route. The first call for a vertical route
        /// runs a pipe from the group's projection of the vertical point to the vertical route and
        /// records it under the vertical route's ID, in the same map as the group IDs. Later calls
        /// join the main route to that recorded trunk instead. It returns false only when the main
        /// route cannot be found.
        /// </summary>
        private bool CreateSystemPiping_CreateTrunkRoute(AutomaticConnectionToiletCreatePipingAttribute attribute,
                                                         AutomaticConnectionToiletCreateEquipmentGroup groupItem,
                                                         Pipe verticalRoute, uint mainRouteID,
                                                         Dictionary<long, uint> createdTrunkRoutes,
                                                         UInt32Collection createdEntityIDs )
        {
            long verticalRouteID = verticalRoute.ID;

            Point baseVector = groupItem.GetBaseVector( attribute );
            Point verticalRoutePoint = verticalRoute.BasePoint;
            Point connectPoint = groupItem.GetVirtualMainLineProjectXY( attribute, verticalRoutePoint );

            Pipe mainRoute = this.FindEntity( mainRouteID ) as Pipe;

            if ( mainRoute == null )
            {
                return false;
            }

            // A trunk already exists, so a short connector is cast along the base vector and drawn
            // from the trunk point back to the main route.
            if ( createdTrunkRoutes.ContainsKey( verticalRouteID ) == true )
            {
                uint mainContainerRouteID = createdTrunkRoutes[verticalRouteID];

                Line createdLine = new Line();

                uint tempMainContainerRouteID =
                    this.CreateSystemPiping_GetTargetMainRouteID( mainContainerRouteID, connectPoint, baseVector, ref createdLine );

                if (tempMainContainerRouteID != 0 )
                {
                    Pipe containerRoute = this.FindEntity( tempMainContainerRouteID ) as Pipe;

                    if (containerRoute != null )
                    {
                        PointArray containerPoints2 = new PointArray();

                        containerPoints2.Add( createdLine.E );
                        containerPoints2.Add( createdLine.S );

                        this.CreateContainer( attribute, containerRoute.GetContainer(), verticalRoute,
                                              tempMainContainerRouteID, 0, mainRouteID, 0, containerPoints2, attribute.MainRouteSize, createdEntityIDs );
                    }
                }
            }
            else
            {
                // The end point takes the vertical route's XY position at the connection height,
                // so the new pipe stays horizontal.
                Point mainRoute2NewVerticalPoint = verticalRoute.BasePoint;
                mainRoute2NewVerticalPoint.Z = connectPoint.Z;

                PointArray containerPoints = new PointArray();
                containerPoints.Add( connectPoint );
                containerPoints.Add( mainRoute2NewVerticalPoint );

                List<ContainerNode> resultNodes =
                    this.CreateContainer( attribute, mainRoute.GetContainer(), verticalRoute,
                                          mainRouteID, 0, verticalRoute.ID, 0, containerPoints, attribute.MainRouteSize, createdEntityIDs );

                ContainerNode mainRoute2NewVerticalNode = null;

                if ( resultNodes != null )
                {
                    foreach ( ContainerNode resultNode in resultNodes )
                    {
                        if ( this.FindEntity( resultNode.ID ) is Pipe == false )
                            continue;

                        Line resultLine = resultNode.Movement.GetLine();
                        Point resultVector = resultLine.Vector;

                        // The recorded trunk is the first created pipe perpendicular, in XY, to
                        // the group's base vector.
                        if ( resultVector.IsVerticalXY( baseVector ) == true &&
                             mainRoute2NewVerticalNode == null )
                        {
                            mainRoute2NewVerticalNode = resultNode;
                        }
                    }

                    if ( mainRoute2NewVerticalNode != null )
                    {
                        createdTrunkRoutes[verticalRouteID] = mainRoute2NewVerticalNode.ID;
                    }
                }
            }

            GC.KeepAlive( this );

            return true;
        }

        /// <summary>
        /// Connects each item of the trunk-route group, working outward from the vertical route.
        /// The first item creates a trunk pipe from its projection to the vertical route and
        /// records it. Later items get short connectors cast along the cross vector to that trunk,
        /// and zero-length connectors are skipped.
        /// </summary>
        private bool CreateSystemPiping_ExpandTrunkRoute(AutomaticConnectionToiletCreatePipingAttribute attribute,
                                                         AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute groupItemForTrunkRoute,
                                                         Pipe verticalRoute, Dictionary<long, uint> createdTrunkRoutes, UInt32Collection createdEntityIDs)
        {
            long verticalRouteID = verticalRoute.ID;

            Point crossVector = groupItemForTrunkRoute.GetCrossVector( attribute );
            Point verticalRoutePoint = verticalRoute.BasePoint;

            List<AutomaticConnectionToiletCreateEquipmentItem> sortEquipmentItems =
                groupItemForTrunkRoute.GetSortedEquipmentItemList( attribute, verticalRoutePoint );

            foreach ( AutomaticConnectionToiletCreateEquipmentItem equipmentItem in sortEquipmentItems )
            {
                Point takeoutPoint = equipmentItem.GetTakeoutEdgePoint( attribute );
                Point projectPoint = groupItemForTrunkRoute.GetVirtualMainLineProjectXY( attribute, takeoutPoint );

                if ( createdTrunkRoutes.ContainsKey( verticalRouteID ) == true )
                {
                    uint mainContainerRouteID = createdTrunkRoutes[verticalRouteID];

                    Line createdLine = new Line();
                    
                    uint tempMainContainerRouteID =
                        this.CreateSystemPiping_GetTargetMainRouteID( mainContainerRouteID, projectPoint, crossVector, ref createdLine );

                    // A connector of near-zero XY length would join the trunk to itself, so none
                    // is drawn.
                    if ( tempMainContainerRouteID != 0 && Calc.IsNearZero( createdLine.LengthXY() ) == false )
                    {
                        Pipe containerRoute = this.FindEntity( tempMainContainerRouteID ) as Pipe;

                        if ( containerRoute != null )
                        {
                            PointArray containerPoints2 = new PointArray();

                            containerPoints2.Add( createdLine.E );
                            containerPoints2.Add( createdLine.S );

                            this.CreateContainer( attribute, containerRoute.GetContainer(), verticalRoute,
                                                  tempMainContainerRouteID, 0, 0, 0, containerPoints2, attribute.MainRouteSize, createdEntityIDs );
                        }
                    }
                }
                else
                {
                    Point mainRoute2NewVerticalPoint = verticalRoute.BasePoint;
                    mainRoute2NewVerticalPoint.Z = projectPoint.Z;

                    PointArray containerPoints = new PointArray();
                    containerPoints.Add( projectPoint );
                    containerPoints.Add( mainRoute2NewVerticalPoint );

                    // When the projection already sits on the vertical route's XY position, there
                    // is no horizontal run to draw, and the item is skipped.
                    if ( projectPoint.IsNearXY( mainRoute2NewVerticalPoint ) == false )
                    {
                        Container container = (Container)this.CreateEntity( typeof(Container) );
                    
                        List<ContainerNode> resultNodes =
                            this.CreateContainer( attribute, container, verticalRoute,
                                                  0, 0, verticalRoute.ID, 0, containerPoints, attribute.MainRouteSize, createdEntityIDs );

                        ContainerNode mainRoute2NewVerticalNode = null;

                        if ( resultNodes != null )
                        {
                            foreach ( ContainerNode resultNode in resultNodes )
                            {
                                if ( this.FindEntity( resultNode.ID ) is Pipe == false )
                                    continue;

                                Point createBaseVector = groupItemForTrunkRoute.GetBaseVector( attribute );

                                Line resultLine = resultNode.Movement.GetLine();
                                Point resultVector = resultLine.Vector;

                                if ( resultVector.IsParallelXY( createBaseVector ) == true &&
                                    mainRoute2NewVerticalNode == null )
                                {
                                    mainRoute2NewVerticalNode = resultNode;
                                }
                            }

                            if ( mainRoute2NewVerticalNode != null )
                            {
                                createdTrunkRoutes[verticalRouteID] = mainRoute2NewVerticalNode.ID;
                            }
                        }
                    }
                }
            }
            
            GC.KeepAlive( this );

            return true;
        }

        /// <summary>
        /// Draws the takeouts of one group, starting from the items nearest its next-group point or
        /// the vertical route. In the vent pass it also collects, for each item, the T-shaped node
        /// that joins that item's pipe, so that the caller can swap that tee afterwards.
        /// </summary>
        private bool CreateSystemPiping_CreateTakeoutRoute(AutomaticConnectionToiletCreatePipingAttribute attribute,
                                                           AutomaticConnectionToiletCreateEquipmentGroup groupItem,
                                                           Pipe verticalRoute, uint mainRouteID,
                                                           Dictionary<long, uint> createdMainRoutes,
                                                           List<ContainerNode> createdTakeoutBaseFittingNodeForVents,
                                                           UInt32Collection createdEntityIDs )
        {
            Point verticalPipePoint = verticalRoute.BasePoint;

            if ( groupItem.NextGroupItem != null )
            {
                verticalPipePoint = groupItem.NextGroupItem.GetVirtualMainLinePoint( attribute );
            }

            List<AutomaticConnectionToiletCreateEquipmentItem> sortedEquipmentItems =
                groupItem.GetSortedEquipmentItemList( attribute, verticalPipePoint );

            List<ContainerNode> containerNodes;

            List<Tuple<Line, uint>> createdTakeoutRoutes = new List<Tuple<Line, uint>>();

            foreach ( AutomaticConnectionToiletCreateEquipmentItem sortedEquipmentItem in sortedEquipmentItems )
            {
                containerNodes =
                    this.CreateSystemPiping_CreateTakeoutRouteCore( attribute, groupItem, verticalRoute, mainRouteID,
                                                                    createdMainRoutes, sortedEquipmentItem, createdTakeoutRoutes, createdEntityIDs );


                // A tee qualifies when the route node on its parent side, or on any branch side,
                // is the equipment's own entity.
                if ( createdTakeoutBaseFittingNodeForVents != null )
                {
                    ContainerNode ventChangeTakeoutBranchNode = null;

                    foreach ( ContainerNode containerNode in containerNodes )
                    {
                        if ( containerNode.IsShapeT() == false )
                            continue;

                        if ( containerNode.GetRouteNodeOfParentSide() != null &&
                             containerNode.GetRouteNodeOfParentSide().ID == sortedEquipmentItem.EntityID )
                        {
                            ventChangeTakeoutBranchNode = containerNode;
                            break;
                        }

                        for ( int branchIndex = 0; branchIndex < containerNode.BranchNodeCount; branchIndex++ )
                        {
                            if ( containerNode.GetRouteNodeOfBranchSide( branchIndex ) != null &&
                                 containerNode.GetRouteNodeOfBranchSide( branchIndex ).ID == sortedEquipmentItem.EntityID )
                            {
                                ventChangeTakeoutBranchNode = containerNode;
                                break;
                            }
                        }

                        if ( ventChangeTakeoutBranchNode != null )
                            break;
                    }

                    if ( ventChangeTakeoutBranchNode == null )
                        continue;

                    createdTakeoutBaseFittingNodeForVents.Add( ventChangeTakeoutBranchNode );
                }
            }

            GC.KeepAlive( this );

            return true;
        }

        /// <summary>
        /// Builds one equipment takeout. The path runs from the chained point to the takeout edge
        /// point, then along a connector at main-route height to the chosen target route. It
        /// returns an empty list when the points collapse, null when container creation fails, and
        /// the created nodes otherwise.
        /// </summary>
        private List<ContainerNode> CreateSystemPiping_CreateTakeoutRouteCore(AutomaticConnectionToiletCreatePipingAttribute attribute,
                                                                              AutomaticConnectionToiletCreateEquipmentGroup groupItem,
                                                                              Pipe                                            verticalRoute,
                                                                              uint                                            mainRouteID,
                                                                              Dictionary<long, uint>                          createdMainRoutes,
                                                                              AutomaticConnectionToiletCreateEquipmentItem    equipmentItem,
                                                                              List<Tuple<Line, uint>>                         createdTakeoutRoutes,
                                                                              UInt32Collection                                createdEntityIDs)
        {
            Point crossVector = groupItem.GetBaseVector( attribute );

            Point crossVectorVertical = crossVector.Vertical();

            Point verticalPipePoint = verticalRoute.BasePoint;
            long verticalPipeGroupID = verticalRoute.ID;

            if ( groupItem.NextGroupItem != null )
            {
                verticalPipePoint = groupItem.NextGroupItem.GetVirtualMainLinePoint( attribute );
                verticalPipeGroupID = groupItem.NextGroupItem.GroupID;
            }

            PointArray containerPoints = new PointArray();

            short equipmentNo = equipmentItem.GetChainedNo();
            Point equipmentPoint = equipmentItem.GetChainedPoint();
            Point equipmentPipingEdgePoint = equipmentItem.GetTakeoutEdgePoint( attribute );

            string trapSizeCategory = equipmentItem.GetChainedSizeCategory();
            double trapSize = equipmentItem.GetChainedSize();

            // A trap size of 0 falls back to the main-route size.
            if ( trapSize == 0 )
                trapSize = attribute.MainRouteSize;

            containerPoints.Add( equipmentPoint );
            containerPoints.Add( equipmentPipingEdgePoint );

            double baseFloorElevationTemp = attribute.BaseFloorElevation;
            double main0Z = attribute.MainRouteHeight + baseFloorElevationTemp;

            Point mainRoutePoint = new Point( equipmentPipingEdgePoint.X, equipmentPipingEdgePoint.Y, main0Z );
            Point connectPoint =
                groupItem.GetVirtualMainLineProjectXY( attribute, mainRoutePoint );

            // Distance in XY from the connect point to the line through the next-group or vertical
            // point along the vertical of the base vector. Zero means the takeout meets the next
            // route head-on.
            Point centerPoint = verticalPipePoint + crossVectorVertical;

            double distance =
                Line.DistanceXY( verticalPipePoint, centerPoint, connectPoint );

            uint targetMainRouteID = 0;
            bool found = false;

            Line createLine = new Line();

            // Head-on case: connect along the base vector to the route recorded for the next group
            // or the vertical route. If none is recorded, createLine stays empty and found stays
            // false.
            if ( Calc.IsNearZero( distance ) )
            {
                if ( createdMainRoutes.TryGetValue( verticalPipeGroupID, out uint tempmainRouteID ) == true )
                {
                    targetMainRouteID =
                        this.CreateSystemPiping_GetTargetMainRouteID( tempmainRouteID, mainRoutePoint, crossVector, ref createLine );
                    found = true;
                }
            }
            else
            {
                // Otherwise a takeout pipe that an earlier item in this group created on the same
                // line is reused, so that neighbouring items share one branch.
                uint alreadyCreatedRouteID = 0;

                foreach ( Tuple<Line, uint> tempData in createdTakeoutRoutes )
                {
                    Line tempLine = tempData.Item1;

                    double tempDistance = tempLine.DistanceXY( connectPoint );

                    if ( Calc.IsNearZero( tempDistance ) )
                    {
                        alreadyCreatedRouteID = tempData.Item2;
                        break;
                    }
                }

                if ( alreadyCreatedRouteID != 0 )
                {
                    targetMainRouteID =
                        this.CreateSystemPiping_GetTargetMainRouteID( alreadyCreatedRouteID, mainRoutePoint, crossVector, ref createLine );
                }
                else
                {
                    // With no shared branch, the connector goes from the edge point to the group's
                    // main route along the vertical of the base vector.
                    targetMainRouteID =
                        this.CreateSystemPiping_GetTargetMainRouteID( mainRouteID, mainRoutePoint, crossVectorVertical, ref createLine );
                }
            }

            containerPoints.Add( createLine.S );
            containerPoints.Add( createLine.E );
            // Collinear points are merged, so a straight run does not produce extra nodes.
            containerPoints.RemoveOnLinePoint( false );

            if ( containerPoints.Count <= 1 )
            {
                GC.KeepAlive( this );

                return new List<ContainerNode>();
            }

            // A three-point path with parallel segments is a straight run and makes no branch; the
            // code creates no takeout in that case.
            if ( containerPoints.Count == 3 )
            {
                Point mainRouteVector = containerPoints[2] - containerPoints[1];
                Point takeoutVector = containerPoints[1] - containerPoints[0];

                if ( Point.IsParallel( takeoutVector, mainRouteVector ) == true )
                {
                    GC.KeepAlive( this );

                    return new List<ContainerNode>();
                }
            }

            Size equipmentSize = AutomaticConnectionToiletCreateEquipmentItem.GetPartsSubSetSize( this.DocumentSettings, verticalRoute, trapSize, trapSizeCategory );

            // The equipment's existing container is extended when it has one; otherwise a new
            // container is created.
            Container entityContainer = ((FacilityEntity)this.FindEntity( equipmentItem.EntityID )).GetContainer();

            if ( entityContainer == null )
                entityContainer = (Container)this.CreateEntity( typeof(Container) );

            List<ContainerNode> containerNodes =
                this.CreateContainer( attribute, entityContainer, verticalRoute, equipmentItem.EntityID, equipmentNo, targetMainRouteID, 0, containerPoints, equipmentSize.Value1, createdEntityIDs );

            if ( containerNodes == null )
            {
                GC.KeepAlive( this );

                return null;
            }

            // When a new connector was created, its horizontal segment at main-route height,
            // parallel to the connector direction, is recorded for reuse by later items.
            if ( found == false )
            {
                ContainerNode mainRouteNode = null;

                foreach ( ContainerNode containerNode in containerNodes )
                {
                    if ( containerNode.IsRoute() == false )
                        continue;

                    Point z1 = Point.ZVector;

                    if ( Point.IsParallel( containerNode.Movement.Vector, z1 ) == true )
                        continue;

                    Line tempLine = containerNode.Movement.GetLine();

                    if ( Calc.IsNearValue( tempLine.S.Z, main0Z ) == true &&
                         Calc.IsNearValue( tempLine.E.Z, main0Z ) == true )
                    {
                        Point tempVector = tempLine.Vector;

                        if ( tempVector.IsParallelXY( crossVectorVertical ) == false )
                            continue;

                        mainRouteNode = containerNode;
                        break;
                    }
                }
                
                if ( mainRouteNode != null )
                {
                    Line tempLine = mainRouteNode.Movement.GetLine();
                    createdTakeoutRoutes.Add( new Tuple<Line, uint>( tempLine, mainRouteNode.ID ) );
                }
            }

            GC.KeepAlive( this );

            return containerNodes;
        }

        /// <summary>
        /// Finds the straight segment, among the route's parallel nodes, that is hit by a line cast
        /// from startPoint along connectVector. It fills createRouteLine from startPoint to the hit
        /// point at startPoint's Z and returns that segment's ID, or 0 when no segment is crossed.
        /// </summary>
        private uint CreateSystemPiping_GetTargetMainRouteID(uint routeID, Point startPoint, Point connectVector, ref Line createRouteLine)
        {
            Pipe containerRoute = this.FindEntity( routeID ) as Pipe;

            if ( containerRoute == null )
            {
                return 0;
            }

            ContainerNode containerNode = containerRoute.GetContainerNode();
            
            if ( containerNode == null )
            {
                GC.KeepAlive( this );

                return 0;
            }

            List<ContainerNode> parallelNodes =
                containerNode.GetNodes_ParallelNodeWithBranchingNode();

            if ( parallelNodes == null )
            {
                GC.KeepAlive( this );

                return 0;
            }

            ContainerNode resultContainerNode = null;
            double resultDistance = 0;
            Point resultProjectPoint = new Point();

            foreach ( ContainerNode tempNode in parallelNodes )
            {
                if ( tempNode.IsRoute() == false )
                    continue;

                Line tempMainRouteLine = tempNode.Movement.GetLine();
                Point crossPoint = new Point();

                // Segments parallel to the cast line have no cross point and are skipped.
                if ( tempMainRouteLine.GetCrossPointXY( startPoint, startPoint + connectVector, ref crossPoint ) == false )
                    continue;

                // When no segment is hit within its extent, the segment with the nearest end wins
                // and the line goes to that end. For example, a segment from (0, 0) to (100, 0)
                // with a cast from (150, 50) along (0, −1) crosses at (150, 0). E at distance 50
                // beats S at 150, so the line ends at (100, 0).
                if ( tempMainRouteLine.IsOnLineXY( crossPoint ) == false )
                {
                    double tempDistance1 = crossPoint.DistanceXY( tempMainRouteLine.S );
                    double tempDistance2 = crossPoint.DistanceXY( tempMainRouteLine.E );

                    double tempDistance = System.Math.Min( tempDistance1, tempDistance2 );

                    if ( resultContainerNode == null || tempDistance < resultDistance )
                    {
                        resultContainerNode = tempNode;
                        resultDistance = tempDistance;

                        if ( tempDistance1 <= tempDistance2 )
                            resultProjectPoint = tempMainRouteLine.S;
                        else
                            resultProjectPoint = tempMainRouteLine.E;
                    }
                }
                else
                {
                    // A hit within a segment's extent is taken at once, ahead of any end-point
                    // fallback.
                    resultContainerNode = tempNode;

                    resultProjectPoint = crossPoint;
                    break;
                }
            }

            if ( resultContainerNode == null )
            {
                GC.KeepAlive( this );

                return 0;
            }

            createRouteLine.S = startPoint;
            createRouteLine.E = resultProjectPoint;
            // Forcing E to the start height keeps the connector horizontal even when segments sit
            // at other heights.
            createRouteLine.E.Z = startPoint.Z;

            uint result = resultContainerNode.ID;

            GC.KeepAlive( this );

            return result;
        }

        /// <summary>
        /// Shared creation helper. The container takes its layer, purpose, parts subset, paint,
        /// flow display and single-line state from the vertical route, and its insulation settings
        /// from the attribute. The points are then routed with the given end connections. It
        /// returns null on failure; otherwise it adds the non-zero IDs of the new nodes to
        /// createdEntityIDs without duplicates and returns those nodes.
        /// </summary>
        private List<ContainerNode> CreateContainer(AutomaticConnectionToiletCreatePipingAttribute   attribute,
                                                    Container                                       container,
                                                    Pipe                                            verticalRoute,
                                                    uint                                            connectId,
                                                    short                                           connectNo,
                                                    uint                                            lastConnectId,
                                                    short                                           lastConnectNo,
                                                    PointArray                                      routePoints,
                                                    double                                          routeSize,
                                                    UInt32Collection                                createdEntityIDs)
        {
            FacilityCommonAttribute commonAttribute = new FacilityCommonAttribute();
            commonAttribute.LayerID = verticalRoute.LayerID;
            commonAttribute.PurposeID = verticalRoute.PurposeID;
            commonAttribute.PartsSubSetID = verticalRoute.GetPartsSubSetID();
            commonAttribute.BaseFloorName = attribute.BaseFloorName;
            commonAttribute.Paint = verticalRoute.Paint;
            commonAttribute.FlowDisp = verticalRoute.IsFlowDisp();
            commonAttribute.Single = verticalRoute.IsSingle( attribute.Viewport.ID );

            // With insulation disabled, both auto-insulation and the thickness are forced off
            // rather than left as they were.
            if ( attribute.IsInsulationEnabled == true )
            {
                commonAttribute.IsAutoInsulation = attribute.IsInsulationByPurpose;
                commonAttribute.InsulationThickness = attribute.InsulationThickness;
            }
            else
            {
                commonAttribute.IsAutoInsulation = false;
                commonAttribute.InsulationThickness = 0;
            }

            int tempIsNotDisp = attribute.IsInsulationVisible == false ? 1 : 0;
            commonAttribute.InsulationBasicNotDisp = ( tempIsNotDisp != 0 );

            container.CommonAttribute = commonAttribute;

            CreateContainerArg containerArg = new CreateContainerArg();
            // The route size is converted into the vertical route's parts-subset size before
            // routing.
            containerArg.Size = AutomaticConnectionToiletCreateEquipmentItem.GetPartsSubSetSize( this.DocumentSettings, verticalRoute, routeSize );

            List<UInt32> entityIDs = new List<UInt32>();

            ContainerNode targetNode = null;

            ChainedItems chainedItems = null;
            List<uint> remainTemporaryID = new List<uint>();

            List<ContainerNode> createlContainerNodes = new List<ContainerNode>();

            bool isSetupPartsSubSetDone = false;

            if ( container.CreateContainer( containerArg, routePoints, ref connectId, ref connectNo, lastConnectId, lastConnectNo, entityIDs, ref targetNode, ref isSetupPartsSubSetDone, ref chainedItems, remainTemporaryID, null, createlContainerNodes ) == false )
            {
                GC.KeepAlive( this );

                return null;
            }

            foreach ( var item in createlContainerNodes )
            {
                if ( item.ID == 0 )
                    continue;

                if ( createdEntityIDs.Contains( item.ID ) == false )
                    createdEntityIDs.Add( item.ID );
            }

            GC.KeepAlive( this );

            return createlContainerNodes;
        }

        /// <summary>
        /// For each group with a created main route, picks a vent connection point from the
        /// sanitary items' takeout edges, ignoring metal fittings. It measures their signed
        /// position along the base vector from the group's search point and takes the farther side.
        /// A main-route segment is then found from that point, and the group's data are recorded
        /// for the vent pass.
        /// </summary>
        private List<TerminalInfoForVentPiping> CreateSystemPiping_GetTerminalInfoForVentPipings(AutomaticConnectionToiletCreatePipingAttribute attribute,
                                                                                                 AutomaticConnectionToiletCreateSystem systemItem,
                                                                                                 Dictionary<long, uint> createdMainRoutes)
        {
            List<TerminalInfoForVentPiping> result
                = new List<TerminalInfoForVentPiping>();

            foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in systemItem.GetEquipmentGroupListIncludeTrunkRoute(attribute) )
            {
                uint createdMainRouteID = 0;

                if ( createdMainRoutes.TryGetValue( groupItem.GroupID, out createdMainRouteID ) == false )
                    continue;

                AutomaticConnectionToiletCreateEquipmentItem maximumZItem = null;
                double maximumZItemY = 0;

                AutomaticConnectionToiletCreateEquipmentItem secondMaximumZItem = null;
                double secondMaximumZItemY = 0;

                AutomaticConnectionToiletCreateEquipmentItem minimumZItem = null;
                AutomaticConnectionToiletCreateEquipmentItem secondMinimumZItem = null;
                double minimumZItemY = 0;

                Point firstPoint = systemItem.VerticalRoute.BasePoint;

                List<AutomaticConnectionToiletCreateEquipmentItem> sortedEquipmentItems = groupItem.GetSortedEquipmentItemList( attribute, firstPoint );
                Point searchPoint = systemItem.VerticalRoute.BasePoint;

                if ( groupItem.NextGroupItem != null )
                    searchPoint = groupItem.NextGroupItem.GetVirtualMainLinePoint( attribute );

                Point yVector = groupItem.GetBaseVector( attribute );

                foreach ( AutomaticConnectionToiletCreateEquipmentItem equipmentItem in sortedEquipmentItems )
                {
                    AutomaticConnectionToiletCreateEquipmentSanitaryItem equipmentSanitaryItem =
                        equipmentItem as AutomaticConnectionToiletCreateEquipmentSanitaryItem;

                    if ( equipmentSanitaryItem == null || equipmentSanitaryItem.IsPipe_MetalFitting == true )
                        continue;

                    // The sign tells which side of the search point the item lies on; the size
                    // tells how far.
                    double resultY = Point.Valvavan( equipmentItem.GetTakeoutEdgePoint( attribute ) - searchPoint, yVector );

                    // A new extreme replaces the old one only when it is not near-equal to it, and
                    // the old extreme becomes the second point. For example, values of 100, then
                    // 300, then 299.99999 leave 300 as the maximum with 100 second.
                    if ( maximumZItem == null ||
                         Calc.IsNearValue( resultY, maximumZItemY ) == false && resultY > maximumZItemY )
                    {
                        secondMaximumZItem = maximumZItem;
                        maximumZItem = equipmentItem;
                        maximumZItemY = resultY;
                    }

                    if ( minimumZItem == null ||
                         Calc.IsNearValue( resultY, minimumZItemY ) == false && resultY < minimumZItemY )
                    {
                        secondMinimumZItem = minimumZItem;
                        minimumZItem = equipmentItem;
                        minimumZItemY = resultY;
                    }
                }

                if ( maximumZItem == null || minimumZItem == null )
                    continue;

                Point resultPoint = new Point();

                // The side with the larger absolute value wins, and ties go to the maximum side.
                // The point is the midpoint between the extreme item and the second one, or
                // between the extreme item and the search point when there is no second one. For
                // example, max 300 and min −100 pick the maximum side.
                if ( System.Math.Abs( maximumZItemY ) >= System.Math.Abs( minimumZItemY ) )
                {
                    Point maximumZPoint = maximumZItem.GetTakeoutEdgePoint( attribute );

                    if ( secondMaximumZItem != null )
                    {
                        Point otherPoint = secondMaximumZItem.GetTakeoutEdgePoint( attribute );
                        resultPoint = ( maximumZPoint + otherPoint ) * 0.5;
                    }
                    else
                    {
                        resultPoint = ( maximumZPoint + searchPoint ) * 0.5;
                    }
                }
                else
                {
                    Point minimumZPoint = minimumZItem.GetTakeoutEdgePoint( attribute );

                    if ( secondMinimumZItem != null )
                    {
                        Point otherPoint = secondMinimumZItem.GetTakeoutEdgePoint( attribute );

                        resultPoint = ( minimumZPoint + otherPoint ) * 0.5;
                    }
                    else
                    {
                        resultPoint = ( minimumZPoint + searchPoint ) * 0.5;
                    }
                }

                Line resultLine = new Line();
                
                Point yVectorVertical = yVector.Vertical();
                // targetMainRouteID may be 0 when no segment is crossed; the vent pass then finds
                // no pipe for this entry and skips it.
                uint targetMainRouteID =
                    this.CreateSystemPiping_GetTargetMainRouteID( createdMainRouteID, resultPoint, yVectorVertical, ref resultLine );

                Point offsetVector = groupItem.GetVirtualMainLineOffsetVector( attribute );

                TerminalInfoForVentPiping terminalInfoForVentPiping =
                    new TerminalInfoForVentPiping( groupItem.IsCrossVector, offsetVector, targetMainRouteID, groupItem.BelongZone );

                result.Add( terminalInfoForVentPiping );
            }

            GC.KeepAlive( this );
            
            return result;
        }

        /// <summary>
        /// Looks for a replacement tee for a vent takeout among the joint's type-change options of
        /// the same shape type. The replacement's folder property must not contain "TY", and its
        /// size list must match the joint's chained sizes one for one. It returns the assembly path
        /// of the first match, or an empty string.
        /// </summary>
        private String CreateSystemPiping_GetReplaceYTeeForVentPartsPath(ContainerNode takeoutBaseFitting )
        {
            if ( takeoutBaseFitting == null )
            {
                return "";
            }

            uint takeoutBaseFittingID = takeoutBaseFitting.ID;
            Joint takeoutBaseEntity = this.FindEntity( takeoutBaseFittingID ) as Joint;

            if ( takeoutBaseEntity == null )
                return "";

            PartsSubSet subSet = takeoutBaseEntity.GetPartsSubSet();

            if ( subSet == null )
            {
                GC.KeepAlive( this );
                return "";
            }

            List<PartsSubSetJoint> changeJoints = 
                subSet.GetTypeChangeJoints( takeoutBaseEntity.ChainedItems, 0 );

            if ( changeJoints == null )
            {
                GC.KeepAlive( this );
                return "";
            }

            PartsSubSetJointTypeNode currentTypeJoint = null;

            foreach ( PartsSubSetJoint changeJoint in changeJoints )
            {
                List<PartsSubSetJointTypeNode> typeNodes =
                    changeJoint[ takeoutBaseEntity.PartsShapeType ];

                if ( typeNodes != null )
                {
                    foreach ( PartsSubSetJointTypeNode typeNode in typeNodes )
                    {
                        if ( typeNode.JointData.AssemblyPath == takeoutBaseEntity.PartsFolderFullID )
                        {
                            currentTypeJoint = typeNode;
                            break;
                        }
                    }

                    if ( currentTypeJoint != null )
                        break;
                }
            }

            PartsSubSetJointTypeNode resultTypeNode = null;

            // The first matching type node is taken, in the order the joints list it.
            foreach ( PartsSubSetJoint changeJoint in changeJoints )
            {
                List<PartsSubSetJointTypeNode> typeNodes =
                    changeJoint[ takeoutBaseEntity.PartsShapeType ];

                if ( typeNodes != null )
                {
                    foreach ( PartsSubSetJointTypeNode typeNode in typeNodes )
                    {
                        PartsFolder targetFolder = typeNode.JointData.GetPartsFolder();

                        if ( targetFolder == null )
                            continue;

                        String checkRyakugo = targetFolder.GetPropertyValue( "略号", "" );

                        if ( String.IsNullOrEmpty( checkRyakugo ) == false &&
                             checkRyakugo.Contains( "TY" ) == true )
                            continue;

                        if ( typeNode.JointData.PartsSizies == null )
                            continue;

                        // Each chained size removes one near-equal entry from a copy of the
                        // candidate sizes. The candidate matches only when every chained size was
                        // found and nothing is left. For example, [100, 100, 50] against chained
                        // sizes 100, 50, 100 matches, while [100, 50] against the same three does
                        // not.
                        foreach ( List<double> checkSizies in typeNode.JointData.PartsSizies )
                        {
                            List<double> tempSizies = new List<double>();
                            tempSizies.AddRange( checkSizies );

                            if ( takeoutBaseEntity.ChainedItems != null )
                            {
                                bool allChaindChangeSize = true;

                                foreach ( ChainedItem chainedTempItem in takeoutBaseEntity.ChainedItems.Values )
                                {
                                    int removeIndex = 0;
                                    bool found = false;

                                    while ( removeIndex < tempSizies.Count )
                                    {
                                        if ( Calc.IsNearValue( chainedTempItem.Size.Value1, tempSizies[removeIndex] ) == true )
                                        {
                                            tempSizies.RemoveAt( removeIndex );
                                            found = true;
                                            break;
                                        }

                                        ++removeIndex;
                                    }

                                    if ( found == false )
                                        allChaindChangeSize = false;
                                }

                                if ( tempSizies.Count < 1 && allChaindChangeSize == true )
                                {
                                    resultTypeNode = typeNode;
                                    break;
                                }
                            }
                        }

                        if ( resultTypeNode != null )
                            break;
                    }

                    if ( resultTypeNode != null )
                        break;
                }
            }

            if ( resultTypeNode == null )
            {
                GC.KeepAlive( this );

                return "";
            }

            String result = resultTypeNode.JointData.AssemblyPath;

            GC.KeepAlive( this );

            return result;
        }

        /// <summary>
        /// Adds a clickable marker at a metal fitting's chained point. The marker's name holds the
        /// entity ID in parentheses and the candidate count in brackets, which is all the click
        /// handler needs to cycle the choice.
        /// </summary>
        private void AddMetalFittingTracker(AutomaticConnectionToiletCreateAttribute attribute,
                                            AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne groupItem,
                                            int activeIndex, int maxCount)
        {
            Tracker tracker = new Tracker();
            tracker.LayoutID = attribute.Viewport.LayoutID;
            tracker.Viewport = attribute.Viewport;
            tracker.ClientColorNo = SystemColorNo.Tracker2;
            tracker.Name = "Tracker(" + groupItem.EquipmentItemForOnlyOne.EntityID + ")[" + maxCount + "]";

            Point point = groupItem.EquipmentItemForOnlyOne.GetChainedPoint();

            tracker.Point = point;
            // The tooltip counts from 1, so index 0 of 3 shows as 1/3.
            tracker.ToolTipText = String.Format( "掃除口を別の接続先に切り替えます。[{0}/{1}]", activeIndex + 1, maxCount );
            tracker.Clicked += new TrackerEventHandler( this.MetalFittingTrackerClicked );
            this.AddTracker( tracker );
        }

        /// <summary>
        /// Moves the fitting to its next candidate and rebuilds while keeping all stored choices.
        /// With 3 candidates the index runs 0, 1, 2, then back to 0. An entity with no stored entry
        /// was on 0, so it moves to 1.
        /// </summary>
        private void MetalFittingTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            UInt32 entityID = (UInt32)StringConvert.GetParameterParenthesisToInt( tracker.Name, 0 );
            int maxCount = StringConvert.GetParameterBracketToInt( tracker.Name, 0 );

            int activeIndex = 0;

            if ( this.connectIndexForMetalFittings.TryGetValue( entityID, out activeIndex ) == true )
            {
                ++activeIndex;
            }
            else
            {
                activeIndex = 1;
            }

            if ( activeIndex >= maxCount )
            {
                activeIndex = 0;
            }

            this.connectIndexForMetalFittings[entityID] = activeIndex;
            this.ReCreateToiletSystem( false );
        }

        /// <summary>
        /// Debug-only marker for a lone item. Its colour depends on the pass, and its name holds
        /// the use type and the entity ID in two sets of parentheses plus the candidate count in
        /// brackets.
        /// </summary>
        private void AddOnlyOneEquipmentTracker(AutomaticConnectionToiletCreateAttribute attribute,
                                                AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne groupItem,
                                                int activeIndex, int maxCount)
        {
            Tracker tracker = new Tracker();
            tracker.LayoutID = attribute.Viewport.LayoutID;
            tracker.Viewport = attribute.Viewport;

            switch ( (Int16)attribute.UseType )
            {
            case (Int16)AutomaticConnectionToiletSettingUseType.WaterSupply:
                tracker.ClientColorNo = SystemColorNo.Tracker3;
                break;
            case (Int16)AutomaticConnectionToiletSettingUseType.WaterDrainageNoGrading:
                tracker.ClientColorNo = SystemColorNo.Tracker4;
                break;
            case (Int16)AutomaticConnectionToiletSettingUseType.WaterDrainage:
                tracker.ClientColorNo = SystemColorNo.Tracker5;
                break;
            default:
                tracker.ClientColorNo = SystemColorNo.Tracker1;
                break;
            }

            tracker.Name = "Tracker(" + (AutomaticConnectionToiletSettingUseType)attribute.UseType + ")("
                           + groupItem.EquipmentItemForOnlyOne.EntityID + ")[" + maxCount + "]";

            Point point = groupItem.EquipmentItemForOnlyOne.GetChainedPoint();

            tracker.Point = point;
            tracker.ToolTipText = String.Format( "器具を別の接続先に切り替えます。[{0}/{1}]", activeIndex + 1, maxCount );
            tracker.Clicked += new TrackerEventHandler( this.OnlyOneEquipmentTrackerClicked );
            this.AddTracker( tracker );
        }

        /// <summary>
        /// Parses the use type and entity ID back out of the name to form the same key
        /// CreateSystemList uses. It then advances and wraps the index exactly as the metal-fitting
        /// handler does, and rebuilds with choices kept.
        /// </summary>
        private void OnlyOneEquipmentTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            AutomaticConnectionToiletSettingUseType useType =
                StringConvert.ToEnum<AutomaticConnectionToiletSettingUseType>( StringConvert.GetParameterParenthesis( tracker.Name, 0 ) );
            UInt32 entityID = (UInt32)StringConvert.GetParameterParenthesisToInt( tracker.Name, 1 );
            int maxCount = StringConvert.GetParameterBracketToInt( tracker.Name, 0 );

            Tuple<AutomaticConnectionToiletSettingUseType, uint> tupleINdexDic =
                new Tuple<AutomaticConnectionToiletSettingUseType, uint>( useType, entityID );

            int activeIndex = 0;

            if ( this.connectIndexForOnlyOneEquipments.TryGetValue( tupleINdexDic, out activeIndex ) == true )
            {
                ++activeIndex;
            }
            else
            {
                activeIndex = 1;
            }

            if ( activeIndex >= maxCount )
            {
                activeIndex = 0;
            }

            this.connectIndexForOnlyOneEquipments[tupleINdexDic] = activeIndex;
            this.ReCreateToiletSystem( false );
        }

        /// <summary>
        /// Debug aid that draws a rectangle around the chained items of every group assigned to a
        /// system, on the vertical route's layer. The vent pass is skipped.
        /// </summary>
        private void DebugCreateEquipmentGroups(List<AutomaticConnectionToiletCreateEquipmentGroup> equipmentGroupList, AutomaticConnectionToiletCreateAttribute attribute)
        {
            if ( attribute.UseType == AutomaticConnectionToiletSettingUseType.VentPiping )
            {
                GC.KeepAlive( this );
                return;
            }

            foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in equipmentGroupList )
            {
                if ( groupItem.ParentSystem == null )
                    continue;

                Box box = groupItem.GetBoundingBoxOfChainedItems( attribute );

                Rectangle rectangle = new Rectangle();

                rectangle.Shape.Center = box.Center;
                rectangle.Shape.Vector = box.Vector;
                rectangle.Shape.Normal = box.Normal;
                rectangle.Shape.Width = box.Width;
                rectangle.Shape.Height = box.Height;

                DbEntities createEntities = this.CreateEntitiesPrimitiveBase( rectangle );

                if ( createEntities != null )
                {
                    foreach ( DbEntity dbEntity in createEntities )
                    {
                        Entity entity = dbEntity as Entity;

                        if ( entity == null )
                            continue;

                        entity.LayerID = groupItem.ParentSystem.VerticalRoute.LayerID;
                        entity.PenWidth = 22;
                        entity.PenPattern = 21;
                    }
                }
            }

            GC.KeepAlive( this );
        }

        /// <summary>
        /// Orders grouping pairs: pairs with equal aggregates come first, then pairs by ascending
        /// XY distance. The orientation flag is not part of the order.
        /// </summary>
        private class EquipmentGroupingSortComparer : IComparer<Tuple<bool, bool, double, AutomaticConnectionToiletCreateEquipmentItem, AutomaticConnectionToiletCreateEquipmentItem> >
        {
            public virtual int Compare(Tuple<bool, bool, double, AutomaticConnectionToiletCreateEquipmentItem, AutomaticConnectionToiletCreateEquipmentItem> x,
                                       Tuple<bool, bool, double, AutomaticConnectionToiletCreateEquipmentItem, AutomaticConnectionToiletCreateEquipmentItem> y
                                       )
            {
                // When exactly one side has a true flag, that side sorts first: x true gives −1
                // and x false gives 1.
                if ( x.Item1 != y.Item1 )
                {
                    int resultInt = -1;

                    if ( x.Item1 != true )
                        resultInt = -resultInt;

                    return resultInt;
                }

                double xValue = x.Item3;

                int result = xValue.CompareTo( y.Item3 );

                GC.KeepAlive( this );

                return result;
            }
        }

        /// <summary>
        /// Orders zones by the signed position of their nearest group along the offset vector from
        /// the vertical route. A null zone is looked up under the key (0, 0), so every zone being
        /// sorted must have an entry in the dictionary.
        /// </summary>
        private class CreateRoomListSortComparer : IComparer<Zone>
        {
            private Point verticalRoutePoint;
            private Point verticalRouteOffsetVector;
            private Dictionary<EntityKey, List<AutomaticConnectionToiletCreateEquipmentGroup>> revisedGroupItemsDic;

            public CreateRoomListSortComparer(Point verticalRoutePoint, Point verticalRouteOffsetVector, Dictionary<EntityKey, List<AutomaticConnectionToiletCreateEquipmentGroup>> revisedGroupItemsDic )
            {
                this.verticalRoutePoint = verticalRoutePoint;
                this.verticalRouteOffsetVector = verticalRouteOffsetVector;
                this.revisedGroupItemsDic = revisedGroupItemsDic;
            }

            public virtual int Compare(Zone x, Zone y)
            {
                EntityKey xKey;

                if ( x == null )
                {
                    xKey = new EntityKey( 0, 0 );
                }
                else
                {
                    xKey = new EntityKey( x.ExternalID, x.ID );
                }

                List<AutomaticConnectionToiletCreateEquipmentGroup> xItems = this.revisedGroupItemsDic[xKey];

                bool hasXResult = false;
                double xResult = 0;

                // The group with the smallest absolute value represents the zone, but the
                // comparison uses its signed value. For example, groups at −50 and 200 give −50.
                foreach ( AutomaticConnectionToiletCreateEquipmentGroup groupItem in xItems )
                {
                    double tempResult = groupItem.GetMinDistanceValvavan( this.verticalRoutePoint, this.verticalRouteOffsetVector );

                    if ( hasXResult == false || System.Math.Abs( tempResult ) < System.Math.Abs( xResult ) )
                    {
                        xResult = tempResult;
                        hasXResult = true;
                    }
                }

                EntityKey yKey;

                if ( y == null )
                {
                    yKey = new EntityKey( 0, 0 );
                }
                else
                {
                    yKey = new EntityKey( y.ExternalID, y.ID );
                }

                List<AutomaticConnectionToiletCreateEquipmentGroup> yItems = this.revisedGroupItemsDic[yKey];

                bool hasYResult = false;
                double yResult = 0;

                foreach (AutomaticConnectionToiletCreateEquipmentGroup groupItem in yItems )
                {
                    double tempResult = groupItem.GetMinDistanceValvavan( this.verticalRoutePoint, this.verticalRouteOffsetVector );

                    if ( hasYResult == false || System.Math.Abs( tempResult ) < System.Math.Abs( yResult ) )
                    {
                        yResult = tempResult;
                        hasYResult = true;
                    }
                }

                double xValue = xResult;

                int result = xValue.CompareTo( yResult );

                GC.KeepAlive( this );

                return result;
            }
        }

        /// <summary>
        /// Carries the data from a drainage-system group to the vent pass: its orientation, virtual
        /// main-line offset, main-route pipe ID and zone. It is set once in the constructor.
        /// </summary>
        private class TerminalInfoForVentPiping
        {
            private bool    isCrossVector;
            private Point   virtualMainLineOffsetVector;
            private uint    takeoutMainPipeID;
            private Zone    belongZone;

            public TerminalInfoForVentPiping(bool isCrossVector, Point virtualMainLineOffsetVector, uint takeoutMainPipeID, Zone belongZone)
            {
                this.isCrossVector = isCrossVector;
                this.virtualMainLineOffsetVector = virtualMainLineOffsetVector;
                this.takeoutMainPipeID = takeoutMainPipeID;
                this.belongZone = belongZone;
            }

            public bool IsCrossVector
            {
                get { return this.isCrossVector; }
            }

            public Point VirtualMainLineOffsetVector
            {
                get { return this.virtualMainLineOffsetVector; }
            }

            public uint TakeoutMainPipeID
            {
                get { return this.takeoutMainPipeID; }
            }

            public Zone BelongZone
            {
                get { return this.belongZone; }
            }
        }
    }
}
