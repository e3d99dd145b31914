/*
 * Runs the interactive pipe or duct sizing command: the user picks routes, the code recomputes
 * each route's size from its flow or air volume, and it shows a size and velocity label on each
 * run. OnInitialize fixes the mode from cmd[3] and builds the panels. Every selection, panel or
 * settings change goes through UpdateVolumeData and then ShowRubber, and both of these rebuild the
 * working set through GetEntities. OnEnter commits the pending changes with FlushUpdateEntities.
 * Several members are shared across these calls: the selection, the hopper dictionary (filled by
 * AddEqualSurface, consumed by EqualSurfaceEntity), hideRubberEntIDs, connectedRoutes and the
 * current label list.
 */
using System ;
using System.Collections.Generic ;
using System.Drawing ;
using System.Linq ;
using System.Windows.Forms ;
using ValleLia.Databases ;
using ValleLia.Entities ;
using ValleLia.Entities.Architecture ;
using ValleLia.Entities.Drawing ;
using ValleLia.Entities.Facility ;
using ValleLia.Forms ;
using ValleLia.Math ;
using ValleLia.Tools ;

namespace ValleLia.Commands.Facility
{
    public partial class Sizing : FacilityCommand
    {
        /// <summary>
        /// Main panel, used in both modes. Its RadioNo and IsArea/IsAll decide how picks are read:
        /// as single routes or as two-point sections, and whether whole routes are pulled in.
        /// </summary>
        private SizingPanel panel ;
        /// <summary>
        /// Duct-only options panel. It is created only when ductMode is set and stays null in pipe
        /// mode, so every read of it must sit behind a duct check.
        /// </summary>
        private SizingPanel2 panel2 ;
        /// <summary>
        /// Pipe-only options panel. It is created only when ductMode is false and stays null in
        /// duct mode.
        /// </summary>
        private SizingPanel3 panel3 ;
        private SelectEntity selectEntity ;
        /// <summary>
        /// Holds the last entity set built by GetEntities. UpdateVolumeData and ShowRubber each
        /// overwrite it.
        /// </summary>
        private ValleLia.Databases.DbEntities entities ;
        /// <summary>
        /// Labels currently shown. They are kept here so that every rebuild and OnEnd can remove
        /// exactly the items that were added.
        /// </summary>
        private List<ValleLia.Drawing.RubberOfRouteText> rubberItems ;
        /// <summary>
        /// Set once in OnInitialize when cmd[3] is "Duct". It selects the duct or pipe branch of
        /// almost every method below.
        /// </summary>
        private bool ductMode = false ;
        /// <summary>
        /// Pipe mode only; read from settings with a default of true. When set, UpdateSize sizes
        /// pipes with GetPipeSize and the panel's water temperature. Otherwise it uses
        /// GetPipeSizeHW with a per-pipe coefficient.
        /// </summary>
        private bool useDW = false ;
        /// <summary>
        /// Maps a hopper joint ID to the side it keeps flush. GetEntities clears it each time,
        /// AddEqualSurface fills it, and EqualSurfaceEntity reads it at the end of UpdateVolumeData
        /// in duct mode.
        /// </summary>
        private Dictionary<uint, EqualSurface> equalSurfacesHopper ;
        /// <summary>
        /// Only the keys matter: ShowRubber skips any representative entity whose ID is a key.
        /// Calc_UpdateVolumeData fills it, and it is cleared at the start of each UpdateVolumeData.
        /// </summary>
        private Dictionary<uint, uint> hideRubberEntIDs = null ;
        /// <summary>
        /// Route IDs that GetEntities appends to its result when they are not already present. It
        /// is cleared on mode change, after Enter and at the start of UpdateVolumeData.
        /// </summary>
        private List<uint> connectedRoutes = null ;

        private partial class EqualSurface
        {
            public UInt32 ID ;
            public EqualSideFlag EqualSide ;

            /// <summary>
            /// The face the hopper keeps flush, as Container.GetEqualSurfaceMoveVector numbers it:
            /// 2 for the first side only, 3 for the second side only, 0 for neither.
            /// </summary>
            public int GetSurfaceSideNo()
            {
                // The first-side bit is tested before the second, so a flag with both bits set
                // yields 2.
                if ( ( EqualSide & EqualSideFlag.FIRST_SIDE_ONLY ) != 0 ) {
                    return 2 ;
                }
                if ( ( EqualSide & EqualSideFlag.SECOND_SIDE_ONLY ) != 0 ) {
                    return 3 ;
                }
                return 0 ;
            }
        }

        /// <summary>
        /// Nothing is set up here. Every field used by the command is created in OnInitialize, so
        /// the instance is not usable before that call.
        /// </summary>
        public Sizing()
        {}

        /// <summary>
        /// Reports the command as enabled when nothing is selected. With a selection, it is enabled
        /// only if at least one selected FacilityEntity that is not a unit chart matches the mode:
        /// a duct when cmd3 is "Duct", otherwise a pipe. For example, a unit-chart pipe plus a
        /// plain pipe under a non-"Duct" cmd3 is enabled through the second item.
        /// </summary>
        public static void OnCommandStatus( string cmd3, SelectEntity selectEntity, CommandStatus status )
        {
            status.Exists  = true ;
            status.Enabled = false ;

            if ( selectEntity.Count > 0 ) {

                for ( int i = 0 ; i < selectEntity.Count ; i++ ) {
                    var ent = selectEntity[ i ].Entity as FacilityEntity ;
                    if ( ent != null  &&   ! ent.IsUnitChart() ) {
                        if ( cmd3 == "Duct" ) {
                            if ( ent.IsDuct() ) {
                                status.Enabled = true ;
                                break ;
                            }
                        }
                        else {
                            if ( ent.IsPipe() ) {
                                status.Enabled = true ;
                                break ;
                            }
                        }
                    }
                }
            }
            else {
                status.Enabled = true ;
            }
        }

        /// <summary>
        /// Sets up panels, events and selection rules. It always returns true. Every later handler
        /// relies on the collections created here being non-null.
        /// </summary>
        public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity )
        {
            this.selectEntity = selectEntity ;

            // A preselection marks the run as object-started. OnEnter then ends the command after
            // one commit instead of waiting for further picks.
            if ( selectEntity.Count > 0 ) {
                this.ObjectStart = true ;
                this.EnterByObjectStart = false ;
            }

            // The mode word is the fourth command token. Shorter commands, or any other word
            // there, leave pipe mode.
            if ( cmd.Length > 3 ) {
                if ( cmd[ 3 ] == "Duct" ) {
                    this.ductMode = true ;
                }
            }

            this.equalSurfacesHopper = new Dictionary<uint, EqualSurface>() ;

            this.connectedRoutes = new List<uint>() ;

            this.panel = new SizingPanel( this.ductMode ) ;
            if ( this.ductMode ) {
                this.panel2 = new SizingPanel2() ;
            }
            else {
                this.panel3 = new SizingPanel3() ;
            }

            this.AddPanel( this.panel, 10 ) ;
            if ( this.ductMode ) {
                this.AddPanel( this.panel2, 10 ) ;

                // KeepSizeConstant is offered only while the main panel's radio is 0. RadioChanged
                // repeats this rule whenever the radio moves.
                var no = (byte) ( this.panel.RadioNo == 0 ? 1 : 0 ) ;

                this.panel2.EnabledKeepSizeConstant = (no != 0) ;
            }
            else {
                this.AddPanel( this.panel3, 10 ) ;

                var no = (byte) ( this.panel.RadioNo == 0 ? 1 : 0 ) ;

                this.panel3.EnabledKeepSizeConstant = (no != 0) ;
            }

            // In area mode a selection is read as the two ends of a section. A preselection of
            // more than two items is dropped rather than trimmed, while one or two items are kept.
            if ( this.panel.IsArea() ) {
                if ( this.selectEntity.Count > 2 ) {
                    this.selectEntity.Clear() ;
                }
            }

            // Group and range picking are turned off in area mode so that each pick stays a single
            // end point. RadioChanged keeps these flags in step later.
            var selectGroupNo = (int) ( ! this.panel.IsArea() ? 1 : 0 ) ;

            selectEntity.EnabledSelectGroup = (selectGroupNo != 0) ;

            var selectRangeNo = (int) ( ! this.panel.IsArea() ? 1 : 0 ) ;

            selectEntity.EnabledSelectRange = (selectRangeNo != 0) ;

            // Wire panel events only after the panels exist. Radio changes reset the selection,
            // while option changes only recompute.
            this.panel.RadioChanged += this.RadioChanged ;
            if ( this.ductMode ) {
                this.panel2.PanelChanged += this.PanelChanged ;
            }
            else {
                this.panel3.PanelChanged += this.PanelChanged ;
            }

            rubberItems = new List<ValleLia.Drawing.RubberOfRouteText>() ;

            this.hideRubberEntIDs = new Dictionary<uint, uint>() ;

            // Pipe mode reads the setting once here, and OnOptionSettingsChanged rereads it. The
            // same flag also enables the temperature field on the pipe panel.
            if ( ! this.ductMode ) {
                var key = "StaticSettings.Facility.Calculation.Sizing.UseDW" ;
                var no = (byte) ( ValleLia.Application.Settings.GetBoolean( key, true ) ? 1 : 0 ) ;

                this.useDW = (no != 0) ;

                this.panel3.WaterTemperatureEnabled = (no != 0) ;
            }

            // GC.KeepAlive only keeps this instance reachable up to this point. It does not change
            // any result, and the same holds for every later call.
            GC.KeepAlive( this ) ;

            return true ;
        }

        public override void OnStart()
        {
            // When the named debug switch is on, labels are drawn with their rubber colour.
            if ( ValleLia.Application.get_Debug( "ラバー色表示" ) ) {
                this.RubberColorInRubberEntities = true ;
            }

            this.SetOperationMessage() ;

            // Hands the shared selection object to the framework, so that picks made during the
            // command land in the set that GetEntities reads.
            this.SelectItem = this.selectEntity ;

        }

        public override void OnEnd()
        {
            // Removes labels before clearing the selection, so no label outlives the command.
            this.DeleteRubber() ;

            this.selectEntity.Clear() ;

            this.ClearDummySelectEntity() ;

        }

        /// <summary>
        /// A mode switch discards the current picks and the extra routes collected for them.
        /// </summary>
        public override void OnModeChanged()
        {
            this.selectEntity.Clear() ;

            this.connectedRoutes.Clear() ;

            GC.KeepAlive( this ) ;
        }

        public override void OnEnter()
        {
            // Enter with nothing picked simply ends the command.
            if ( this.selectEntity.Count == 0 ) {
                base.CommandEnd() ;
            }
            else {
                // The named debug switch turns on the calculation tables' debug mode for this one
                // commit. It is turned off again after the collected debug lines are printed.
                if ( ValleLia.Application.get_Debug( "計算" ) ) {
                    ValleLia.Application.CalculationTables.DebugMode = true ;
                }
                // Warnings that UpdateSize queues through Message.Stock during this commit are
                // gathered between this Clear and the Flush below.
                ValleLia.Application.Message.Stock.Clear() ;

                // Recomputes against the current selection immediately before committing, so the
                // flushed sizes match the selection at the moment of Enter.
                this.UpdateVolumeData() ;

                this.FlushUpdateEntities() ;

                // The selection is cleared after the flush. The ShowRubber below therefore
                // rebuilds from an empty pick set, which removes the labels of the committed run.
                this.selectEntity.Clear() ;

                this.connectedRoutes.Clear() ;

                ValleLia.Application.Message.Stock.Flush() ;

                if ( ValleLia.Application.get_Debug( "計算" ) ) {
                    foreach ( string debugString in ValleLia.Application.CalculationTables.DebugStack ) {
                        ValleLia.Application.Message.Information( debugString ) ;
                    }
                    ValleLia.Application.CalculationTables.DebugStack.Clear() ;
                    ValleLia.Application.CalculationTables.DebugMode = false ;
                }

                this.ClearDummySelectEntity() ;

                this.ShowRubber() ;

                // After sizes are committed, pipe mode updates lifting height and duct mode
                // updates static pressure.
                if ( ! this.ductMode ) {
                    this.Calc_UpdateLiftingHeight() ;
                }
                else {
                    this.Calc_UpdateStaticPressure() ;
                }

                if ( this.ObjectStart ) {
                    this.CommandEnd() ;
                }
            }
        }

        public override void OnEnterStatus( CommandStatus status )
        {
            status.Enabled = true ;

            GC.KeepAlive( this ) ;
        }

        /// <summary>
        /// While commits exist, Back undoes the latest one and redraws its labels. With nothing
        /// committed, it ends the command and asks for the selection to be restored.
        /// </summary>
        public override void OnBack()
        {
            if ( this.FlushCount > 0 ) {
                this.Undo() ;
                this.Invalidate() ;
                this.ShowRubber() ;
            }
            else {
                this.ReSelectOnEnd = true ;
                this.CommandEnd() ;
            }
        }

        public override void OnBackStatus( CommandStatus status )
        {
            status.Enabled = true ;

            GC.KeepAlive( this ) ;
        }

        /// <summary>
        /// Builds the context panel for the current mode from the same panel objects the command
        /// uses, so both views share their settings.
        /// </summary>
        public override void OnShownContextForm( ContextForm contextForm )
        {
            if ( ductMode ) {
                var defaultPanel = new SizingContextPanel( this.panel, this.panel2 ) ;
                contextForm.Panel = defaultPanel ;
            }
            else {
                var defaultPanel = new SizingContextPanel2( this.panel, this.panel3 ) ;
                contextForm.Panel = defaultPanel ;
            }

            GC.KeepAlive( this ) ;
        }

        /// <summary>
        /// Filters each candidate pick. In area mode a third pick is refused unless the command
        /// started with a preselection. Otherwise only FacilityEntity items that are not unit
        /// charts, that belong to a container (ContainerID not 0), and that match the mode are
        /// accepted.
        /// </summary>
        public override bool OnSelectingEntity( DbEntity entity )
        {
            if ( panel.IsArea() ) {
                if ( selectEntity.Count == 2 ) {
                    if ( ! this.ObjectStart ) {
                        return false ;
                    }
                }
            }

            var ent = entity as FacilityEntity ;
            if ( ent != null && !ent.IsUnitChart() && ent.ContainerID != 0u) {
                if ( ductMode ) {
                    var ret = ent.IsDuct() ;

                    GC.KeepAlive( this ) ;

                    return ret ;
                }
                else {
                    var ret = ent.IsPipe() ;

                    GC.KeepAlive( this ) ;

                    return ret ;
                }
            }

            GC.KeepAlive( this ) ;
            return false ;
        }

        /// <summary>
        /// Each accepted change of selection recomputes sizes, redraws labels and refreshes the
        /// prompt, in that order.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            this.UpdateVolumeData() ;
            this.ShowRubber() ;
            this.SetOperationMessage() ;
        }

        /// <summary>
        /// In pipe mode the DW flag is reread first so that the recomputation below uses the new
        /// sizing formula.
        /// </summary>
        public override void OnOptionSettingsChanged()
        {
            if ( ! ductMode ) {
                var key = "StaticSettings.Facility.Calculation.Sizing.UseDW" ;
                var no = (byte) ( ValleLia.Application.Settings.GetBoolean( key, true ) ? 1 : 0 ) ;

                this.useDW = (no != 0) ;

                this.panel3.WaterTemperatureEnabled = (no != 0) ;
            }
            this.UpdateVolumeData() ;
            this.ShowRubber() ;
        }

        /// <summary>
        /// Area and non-area modes read picks differently, so the current picks are dropped and the
        /// selection flags are reset to match the new radio.
        /// </summary>
        private void RadioChanged( object sender, EventArgs e )
        {
            this.selectEntity.Clear() ;

            var selectGroupNo = (int) ( ! panel.IsArea() ? 1 : 0 ) ;

            this.selectEntity.EnabledSelectGroup = (selectGroupNo != 0) ;

            var selectRangeNo = (int) ( ! panel.IsArea() ? 1 : 0 ) ;
            this.selectEntity.EnabledSelectRange = (selectRangeNo != 0) ;
            if ( ductMode ) {
                var no = (byte) ( panel.RadioNo == 0 ? 1 : 0 ) ;

                panel2.EnabledKeepSizeConstant = (no != 0) ;
            }
            else {
                var no = (byte) ( panel.RadioNo == 0 ? 1 : 0 ) ;

                panel3.EnabledKeepSizeConstant = (no != 0) ;
            }

            // Drops pending size changes without recomputing, since the selection is now empty.
            // ShowRubber then clears the labels.
            this.CancelUpdateEntities() ;

            this.ShowRubber() ;

            this.SetOperationMessage() ;
        }

        private void PanelChanged( object sender, EventArgs e )
        {
            this.UpdateVolumeData() ;
            this.ShowRubber() ;
        }

        /// <summary>
        /// Rebuilds all labels. Old items are removed first, then the entity set is regathered and
        /// extended to whole routes. Each run of equally sized nodes gets one representative from
        /// GetDisplayRubberEnitity. The shared checkedEntities set ensures later members of an
        /// already labelled run are skipped.
        /// </summary>
        private void ShowRubber()
        {
            foreach ( var item in this.rubberItems ) {
                this.RemoveRubberItem( item ) ;
            }
            this.rubberItems.Clear() ;

            var ents = this.GetEntities( this.selectEntity ) ;

            this.entities = ents ;

            if ( ents != null ) {
                // Expansion here does not depend on IsAll, unlike in GetEntities, so labels always
                // cover complete routes.
                this.entities.Add( this.ExpandEntities( ents ) ) ;
                var checkedEntities = new DbEntities() ;
                foreach ( var ent in this.entities.Values ) {
                    var fent = this.GetDisplayRubberEnitity( ent, checkedEntities ) ;

                    if ( fent != null && ! hideRubberEntIDs.ContainsKey( fent.ID ) ) {
                        this.AddRubber( fent ) ;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one label for a Pipe or Duct. It skips entities that the current viewport does not
        /// draw or that sit in one of its hide areas. Without a viewport these checks are skipped.
        /// </summary>
        private void AddRubber( FacilityEntity fent )
        {
            if ( fent != null ) {
                var viewport = this.CurrentViewport ;
                if ( viewport != null ) {

                    bool draw = fent.IsDraw( viewport ) ;
                    if ( ! draw ) {
                        GC.KeepAlive( this ) ;
                        return ;
                    }
                    bool hide = fent.ContainsHideAreas( viewport ) ;
                    if ( hide ) {
                        GC.KeepAlive( this ) ;
                        return ;
                    }
                }

                ValleLia.Drawing.RubberOfRouteText item = null ;
                // Exact type comparison, so subclasses of Pipe or Duct get no label here.
                if ( fent.GetType() == typeof( Pipe ) ) {
                    item = this.GetPipeRubberItem( fent ) ;
                }
                else if ( fent.GetType() == typeof( Duct ) ) {
                    item = this.GetDuctRubberItem( fent ) ;
                }

                if ( item != null ) {
                    // Tags the label with the name of the viewport the visibility checks used.
                    if ( viewport != null )
                        item.ViewportName = viewport.Name ;
                    this.AddRubberItem( item ) ;
                    this.rubberItems.Add( item ) ;
                }
                GC.KeepAlive( this ) ;
                return ;
            }
        }

        private void DeleteRubber()
        {
            foreach ( var item in this.rubberItems ) {
                this.RemoveRubberItem( item ) ;
            }
            this.rubberItems.Clear() ;

            GC.KeepAlive( this ) ;
        }

        /// <summary>
        /// Builds a pipe label from the pipe's end points. It returns null for neck pipes and for a
        /// pipe whose volume for the current mode (air in duct mode, flow otherwise) is exactly
        /// zero.
        /// </summary>
        private ValleLia.Drawing.RubberOfRouteText GetPipeRubberItem( DbEntity ent )
        {
            var pipe = ent as Pipe ;
            if ( pipe != null &&  ! pipe.IsNeck() ) {
                if ( ( ductMode && pipe.AirVolume == 0.0 ) || ( ! ductMode && pipe.FlowVolume == 0.0 ) ) {
                    GC.KeepAlive( this ) ;
                    return null ;
                }
                // Offsets the label by half the outside or circle diameter so it sits off the
                // pipe. For other size types the offset stays 0.
                double h = 0.0 ;
                if ( pipe.Size.IsPipeType() ) {
                    h = pipe.Size.Outside * 0.5 ;
                }
                else if ( pipe.Size.IsCircleDuctType() ) {
                    h = pipe.Size.Diameter * 0.5 ;
                }

                ValleLia.Math.Point point1 = pipe.StartPoint ;
                ValleLia.Math.Point point2 = pipe.EndPoint ;
                var containerNode = pipe.ContainerNode ;
                // For a flexible shape the straight chord is shorter than the bent length, so both
                // ends are pushed out evenly along the chord. Example: a chord of 1000 with
                // BendLength 1200 gives dist 100, and the label line runs 100 beyond each end,
                // 1200 long in total.
                if ( containerNode != null && containerNode.Movement.IsShapeFlexible() ) {
                    var bendLength = pipe.BendLength ;
                    var dist = (bendLength - point1.Distance( point2 )) * 0.5 ;
                    var unitVec = (point2 - point1).UnitVector() ;
                    var offset1 = unitVec * dist ;
                    point1 = point1 - offset1 ;
                    var offset2 = unitVec * dist ;
                    point2 = point2 + offset2 ;
                }

                string display ;
                // First line shows the size, the second shows volume and velocity. "#,##0.#" adds
                // group separators and keeps at most one decimal, so 1234.56 prints as 1,234.6.
                if ( ductMode )
                    display = string.Format( "{2}\r\n{0:#,##0.#}m³/h {1:#,##0.#}m/s",
                                             pipe.AirVolume, pipe.AirVelocity, pipe.FormatedSize ) ;
                else
                    display = string.Format( "{2}\r\n{0:#,##0.#}l/min {1:#,##0.#}m/s",
                                             pipe.FlowVolume, pipe.FlowVelocity, pipe.FormatedSize ) ;

                var item = new ValleLia.Drawing.RubberOfRouteText( point1, point2, display, pipe.FormatedSize ) ;
                item.OffsetY = (float) h ;
                item.TargetID = ent.ID ;
                item.ToolTip = true ;
                // A red background marks a pipe whose CheckCalculation returns false.
                var backNo = (byte) ( pipe.CheckCalculation() ? 0 : 1 ) ;
                item.RedBack = (backNo != 0) ;
                item.DispTriangle = true ;

                GC.KeepAlive( this ) ;
                return item ;
            }

            GC.KeepAlive( this ) ;
            return null ;
        }

        /// <summary>
        /// Builds a duct label. It returns null outside duct mode and for a duct whose air volume
        /// is exactly zero.
        /// </summary>
        private ValleLia.Drawing.RubberOfRouteText GetDuctRubberItem( DbEntity ent )
        {
            if ( !(this.ductMode) )
                return null ;

            var duct = ent as Duct ;
            if ( duct != null  &&  duct.AirVolume != 0.0 ) {
                if ( ductMode  ||  duct.FlowVolume != 0.0 ) {
                    var point1 = duct.StartPoint ;
                    var point2 = duct.EndPoint ;
                    string display ;
                    string key = "StaticSettings.Facility.Calculation.UseCircleSize" ;
                    // The setting, which defaults to true, chooses whether the shown velocity is
                    // AirCircleVelocity or AirVelocity. Both variants show the same air volume.
                    if ( ValleLia.Application.Settings.GetBoolean(key, true) ) {
                        display = string.Format( "{2}\r\n{0:#,##0.#}m³/h {1:#,##0.#}m/s",
                                                        duct.AirVolume, duct.AirCircleVelocity, duct.FormatedSize ) ;
                    }
                    else {
                        display = string.Format( "{2}\r\n{0:#,##0.#}m³/h {1:#,##0.#}m/s",
                                                        duct.AirVolume, duct.AirVelocity, duct.FormatedSize ) ;
                    }

                    var item = new ValleLia.Drawing.RubberOfRouteText( point1, point2, display, duct.FormatedSize ) ;
                    item.OffsetY = 0 ;
                    item.TargetID = ent.ID ;
                    item.DuctMode = true ;
                    item.ToolTip = true ;
                    var backNo = ( duct.CheckCalculation() ? 0 : 1 ) ;
                    item.RedBack = ( backNo != 0 ) ;
                    item.DispTriangle = true ;

                    GC.KeepAlive( this ) ;
                    return item ;

                }
            }

            GC.KeepAlive( this ) ;
            return null ;
        }

        /// <summary>
        /// Builds a point label at a diffuser's base point showing only its volume: air in duct
        /// mode, flow otherwise. A zero volume for the mode gives null.
        /// </summary>
        private ValleLia.Drawing.RubberOfRouteText GetDiffuserRubberItem( DbEntity ent )
        {
            var d = ent as Diffuser ;
            if ( d == null )
                return null ;

            if ( ( ductMode && d.AirVolume == 0.0 ) || ( ! ductMode && d.FlowVolume == 0.0 ) ) {
                GC.KeepAlive( this ) ;
                return null ;
            }

            var pt = d.BasePoint ;
            string display ;
            if ( ductMode )
                display = string.Format( "{0:#,##0.#}m³/h", d.AirVolume ) ;
            else
                display = string.Format( "{0:#,##0.#}l/min", d.FlowVolume ) ;

            var item = new ValleLia.Drawing.RubberOfRouteText( pt, pt, display ) ;
            item.OffsetY = 0 ;
            item.TargetID = ent.ID ;

            GC.KeepAlive( this ) ;
            return item ;
        }

        /// <summary>
        /// Turns the raw picks into the working set. It also rebuilds the hopper dictionary and the
        /// dummy selection. The returned set is not whole-route expanded, because the IsAll
        /// expansion below feeds only the dummy selection.
        /// </summary>
        private ValleLia.Databases.DbEntities GetEntities( SelectEntity selectEntity )
        {
            this.equalSurfacesHopper.Clear() ;

            var ents = new ValleLia.Databases.DbEntities() ;
            ValleLia.Databases.DbEntities entities2 ;
            ValleLia.Databases.DbEntities ent = new ValleLia.Databases.DbEntities() ;

            foreach ( var selectedItem in selectEntity.Items ) {
                entities2 = this.SingleLineToDouble( selectedItem ) ;

                // Area mode pairs consecutive non-empty picks. The first is held in ent, and the
                // second is merged with it plus the route between them, after which ent is emptied
                // for the next pair. With picks A then B, ents gets A alone and then A, B and the
                // route between them.
                if ( this.panel.IsArea() ) {
                    if ( ent.Count == 0 && entities2.Count > 0 ) {
                        ent.Add( entities2 ) ;
                    }
                    else if ( entities2.Count > 0 ) {
                        entities2 = this.ExpandSectionEntities( ent, entities2 ) ;
                        ent.Clear() ;
                    }
                }
                ents.Add( entities2 ) ;
            }

            // Scans every gathered duct for neighbouring hoppers before the size change, so
            // EqualSurfaceEntity can realign them afterwards.
            foreach ( var ent2 in ents.Values ) {
                this.AddEqualSurface( ent2, this.equalSurfacesHopper ) ;
            }

            // Adds the bend route nodes of each container's members that are missing. Nodes with
            // ID 0 have no entity and are skipped.
            Dictionary<UInt32, DbEntities> dictionary1 = Container.GetContainerEntities( ents ) ;
            foreach ( var containerID in dictionary1.Keys ) {
                Container container1 = FindEntity( containerID ) as Container;
                if ( container1 != null ) {
                    foreach ( DbEntity ent2 in dictionary1[ containerID ].Values ) {
                        var routeNodes = container1.GetBendRouteNodes( ent2 ) ;
                        if ( routeNodes != null  &&  routeNodes.Count > 0 ) {
                            foreach ( var node in routeNodes ) {
                                if ( node.ID != 0  &&  ! ents.Contains( node.ID ) ) {
                                    ents.Add( FindEntity( node.ID ) ) ;
                                }
                            }
                        }
                    }
                }
            }

            // Appends the collected connected routes that are missing, ignoring IDs that no longer
            // resolve to an entity.
            if ( this.connectedRoutes.Count > 0 ) {
                foreach ( var id in this.connectedRoutes ) {
                    if ( ! ents.Contains( id ) ) {
                        var ent2 = FindEntity( id ) ;
                        if ( ent2 != null )
                            ents.Add( ent2 ) ;
                    }
                }
            }

            DbEntities entities = new DbEntities() ;
            if ( panel.IsAll() ) {
                entities.Add( this.ExpandEntities( ents ) ) ;
            }

            entities.Add( ents ) ;
            // The dummy selection is replaced, not extended. It ends up holding the set, its
            // expansion when IsAll, and their single-line forms.
            this.ClearDummySelectEntity() ;
            this.AddDummySelectEntity( entities ) ;
            this.AddDummySelectEntity( this.GetSingleEntities( entities ) ) ;

            return ents ;
        }

        /// <summary>
        /// Recomputes sizes as pending changes. It cancels earlier pending changes, regathers the
        /// set, and lets Calc_UpdateVolumeData refresh volumes and hidden-label IDs. It then widens
        /// the set with routes the size change affects, sizes every enabled entity, and reconnects
        /// each container. In duct mode it finally realigns hoppers.
        /// </summary>
        private void UpdateVolumeData()
        {
            this.CancelUpdateEntities() ;

            this.hideRubberEntIDs.Clear() ;

            this.connectedRoutes.Clear() ;

            DbEntities entities2 ;
            var entities = this.GetEntities( this.selectEntity ) ;

            this.entities = entities ;
            entities2 = entities ;

            // The mode is passed as 1 for duct and 0 for pipe. hideRubberEntIDs is handed over so
            // the calculation can mark entities whose labels ShowRubber should skip.
            this.Calc_UpdateVolumeData( this.ductMode ? 1 : 0, entities2, null, this.hideRubberEntIDs ) ;

            if ( this.panel.IsAll() ) {
                entities2.Add( this.ExpandEntities( entities2 ) ) ;
            }

            // When containers are found, entities2 is replaced by what each container reports via
            // AddRouteEntitiesBySizeChange. With no containers it keeps the gathered set.
            Dictionary<UInt32, DbEntities> dictionary0 = Container.GetContainerEntities( entities2 ) ;
            var entsC2 = new DbEntities() ;
            if ( dictionary0 != null && dictionary0.Count > 0 ) {
                foreach ( var id in dictionary0.Keys ) {

                    var container = FindEntity( id ) as Container ;
                    if ( container != null ) {
                        entsC2.Add( container.AddRouteEntitiesBySizeChange( dictionary0[ id ] ) ) ;
                    }
                }
                entities2 = entsC2 ;
            }

            // Each container names the route entities whose width and height must swap. UpdateSize
            // receives this as its sizeSwap flag.
            var dictionary = Container.GetContainerEntities( entities2 ) ;

            var ents = new DbEntities() ;
            if ( dictionary != null  &&  dictionary.Count > 0 ) {
                foreach ( var id in dictionary.Keys ) {
                    Container container = FindEntity( id ) as Container ;
                    if ( container != null ) {
                        var container2 = container.GetSizeSwapRouteEntity( dictionary[ id ] ) ;
                        ents.Add( container2 ) ;
                    }
                }
            }

            // A maxVolume of 0 means each route is sized by its own volume. In area mode with
            // keep-size checked, every route in the section is sized for the largest volume; for
            // example, volumes 300, 500 and 800 all size for 800.
            double maxVolume = 0 ;
            if ( this.panel.IsArea() ) {
                if ( ( this.ductMode && this.panel2.IsKeepSizeConstant ) ||
                     ( !this.ductMode && this.panel3.IsKeepSizeConstant ) ) {
                    maxVolume = this.GetMaxVolume( entities2 ) ;
                }
            }

            foreach ( var entity in entities2.Values ) {
                if ( entity.IsStatusEnable ) {
                    this.UpdateSize( entity, ents.Contains( entity.ID ), maxVolume ) ;
                }
            }

            if ( dictionary != null && dictionary.Count > 0 ) {
                foreach (var id in dictionary.Keys) {

                    var container = FindEntity( id ) as Container ;

                    // If any container fails to reconnect, every pending change from this pass is
                    // cancelled. The method then returns before the hopper realignment.
                    if ( container != null &&  container.ReplacePointContainerNoReviceFlow( 
                            dictionary[id], ContainerNode.WorkFlag.Connect, true ) == false ) {
                        this.CancelUpdateEntities() ;
                        GC.KeepAlive( this ) ;
                        return ;
                    }
                }
            }

            if ( this.ductMode ) {
                this.EqualSurfaceEntity( this.equalSurfacesHopper ) ;
            }
        }

        /// <summary>
        /// Sizes one route entity by writing size parameters. It returns false for non-routes,
        /// entities without a size, necks, skipped junction ducts, and categories whose size list
        /// has no first property name. It returns true once a sizing branch ran, even if that
        /// branch only queued a warning.
        /// </summary>
        private bool UpdateSize( DbEntity entity, bool sizeSwap, double maxVolume )
        {
            Duct duct ;
            string prop1 = null ;
            string prop2 = null ;

            var sizedEnt = entity as FacilityEntity ;
            if ( sizedEnt == null  ||  ! sizedEnt.IsRoute()  ||  sizedEnt.Size == null ) {
                GC.KeepAlive( this ) ;
                return false ;
            }

            if ( sizedEnt.IsNeck() ) {
                GC.KeepAlive( this ) ;
                return false ;
            }

            // Used only in duct mode for a flexible container when the panel's NoFlex is set. The
            // value comes from the settings key for the spiral-duct parts folder if it exists,
            // otherwise from that folder's property with default "0.0". It stays 0 in every other
            // case.
            double roughnessDegree = 0 ;        // フレキシブルダクトの絶対粗度
            if ( this.ductMode ) {
                var panelData = this.panel as SizingPanel ;
                if ( panelData != null  &&  panelData.NoFlex ) {
                    var container = sizedEnt.GetContainerNode() ;
                    if ( container != null  &&  container.Movement.IsShapeFlexible() ) {
                        var folderID = ValleLia.Tools.PartsID.GetDuctSpiralFolderPartsID().FolderFullID ;
                        if ( ValleLia.Application.Settings.ContainsKey( "SubSetSettings."+folderID+".絶対粗度" ) ) {
                            roughnessDegree = ValleLia.Application.Settings.get_Double( "SubSetSettings."+folderID+".絶対粗度" ) ;
                        }
                        else {
                            var folder = this.CachePartsSheets.GetPartsFolder( folderID ) ;
                            if ( folder != null ) {
                                roughnessDegree = StringConvert.ToDouble( folder.GetPropertyValue( "絶対粗度", "0.0" ) ) ;
                            }
                        }
                    }
                }
            }

            var sizeList = ValleLia.Application.SizeTable.get_SizeLists( sizedEnt.Size.Category ) ;

            string propertyName1 ;
            string propertyName2 ;
            
            // Property names come from the size list for the entity's category. Any pipe-type size
            // always writes to "PipeSize" instead of the list's first name.
            if ( sizeList != null &&  ! string.IsNullOrEmpty( sizeList.PropertyName1 ) ) {
                propertyName1 = sizeList.PropertyName1 ;
                propertyName2 = sizeList.PropertyName2 ;

                if ( sizedEnt.Size.IsPipeType() ) {
                    propertyName1 = "PipeSize" ;
                }

                // On swapped routes the width and height names trade places. With "Duct_W" and
                // "Duct_H", the computed width is written to "Duct_H" and the height to "Duct_W".
                if ( sizeSwap ) {
                    if ( propertyName1 == "Duct_W" )
                        propertyName1 = "Duct_H" ;
                    else if ( propertyName1 == "Duct_H" )
                        propertyName1 = "Duct_W" ;

                    if ( propertyName2 == "Duct_W" )
                        propertyName2 = "Duct_H" ;
                    else if ( propertyName2 == "Duct_H" )
                        propertyName2 = "Duct_W" ;
                }

                if ( sizedEnt.IsDuct() ) {
                    var pressureLossUnit = this.panel2.PressureLossUnit ;
                    duct = entity as Duct ;
                    var pipe = entity as Pipe ;

                    if ( duct != null ) {
                        // A duct whose two chained items sit at the same point is left unsized
                        // when its parent node or its first branch node is a junction whose entity
                        // is not a Chamber.
                        if ( duct.get_ChainedItem( 1 ) != null  &&  duct.get_ChainedItem( 2 ) != null  &&
                             duct.get_ChainedItem( 1 ).Point.IsNear( duct.get_ChainedItem( 2 ).Point ) ) {

                            var containerNode = duct.GetContainerNode() ;
                            if ( containerNode != null ) {
                                if ( containerNode.Parent != null  &&
                                     containerNode.Parent.GetMainNode().Movement.IsJunction() &&
                                     ! ( FindEntity( containerNode.Parent.GetMainNode().ID ) is Chamber ) ) {
                                    GC.KeepAlive( this ) ;
                                    return false ;
                                }
                                if ( containerNode.BranchNodeCount > 0  &&
                                     containerNode.get_Branch( 0 ).GetMainNode().Movement.IsJunction() &&
                                     ! ( FindEntity( containerNode.get_Branch( 0 ).GetMainNode().ID) is Chamber ) ) {
                                    GC.KeepAlive( this ) ;
                                    return false ;
                                }
                            }
                        }
                        // Volume precedence: the section maximum when set, otherwise the duct's
                        // own air volume. When that is near zero, the volume found across the
                        // nearest branch by GetStraightEdgeFlowVolume is used.
                        var flowVolume = duct.AirVolume ;
                        if ( maxVolume > 0 ) {
                            flowVolume = maxVolume ;
                        }
                        if ( Calc.IsNearZero( flowVolume ) ) {
                            flowVolume = this.GetStraightEdgeFlowVolume( duct, true ) ;
                        }

                        // The table returns the equivalent round size in metres, so multiplying by
                        // 1000 gives millimetres; 0.35 becomes 350.
                        var size = ValleLia.Application.CalculationTables.GetCircleDuctSize( flowVolume, pressureLossUnit, duct.RoughnessDegree ) ;
                        var circleSize = size * 1000.0 ;
                        ValleLia.Application.Message.Debug( "計算",
                                    string.Format( string.Concat(string.Concat(string.Concat(string.Concat("風量", "："), "{0:#,##0.#} [m/s] \t"), "円形ダクトサイズ"), "：") + "{1:#,##0.#} [mm]",
                                                   duct.AirVolume, circleSize ) ) ;
                        if ( sizedEnt.Size.IsRectDuctCategory() ) {
                            double width = 0 ;
                            double height = 0 ;
                            var panel = this.panel2 ;
                            if ( panel != null ) {
                                // Radio 1 keeps the current width and derives height, radio 2
                                // keeps the current height and derives width, and any other value
                                // derives both from the aspect ratio. The same ref string is
                                // reused for the second read, which overwrites the first value
                                // after it has been converted.
                                if ( panel.RadioNo == 1 ) {
                                    prop1 = null ;
                                    sizedEnt.GetParameter( propertyName1, ref prop1 ) ;
                                    width = StringConvert.ToDouble( prop1 ) ;
                                    sizedEnt.GetParameter( propertyName2, ref prop1 ) ;
                                    height = StringConvert.ToDouble( prop1 ) ;
                                    CalculationTables.GetRectDuctSizeWithWidth( size, width, true, ref height ) ;
                                }
                                else if ( this.panel2.RadioNo == 2 ) {
                                    prop2 = null ;
                                    sizedEnt.GetParameter( propertyName1, ref prop2 ) ;
                                    width = StringConvert.ToDouble( prop2 ) ;
                                    sizedEnt.GetParameter( propertyName2, ref prop2 ) ;
                                    height = StringConvert.ToDouble( prop2 ) ;
                                    CalculationTables.GetRectDuctSizeWithWidth( size, height, true, ref width ) ;
                                }
                                else {
                                    CalculationTables.GetRectDuctSize( size, this.panel2.AspectRatio, true, ref width, ref height ) ;
                                }
                            }
                            else {
                                // Without the duct panel the rectangle is derived with aspect
                                // ratio 1.0.
                                CalculationTables.GetRectDuctSize( size, 1.0, true, ref width, ref height ) ;
                            }
                            // Writes both sides only when both came out positive; otherwise a
                            // warning is queued and nothing is written.
                            if ( width > 0  &&  height > 0 ) {
                                entity.SetParameter( propertyName1, width.ToString() ) ;
                                entity.SetParameter( propertyName2, height.ToString() ) ;
                                ValleLia.Application.Message.Debug( "計算",
                                            string.Format( string.Concat( " → ", "サイズ", "：", "{0:#,##0.#}", "×" ) + "{1:#,##0.#} [mm]",
                                                           duct.Size != null ? duct.Size.Value1 : 0.0,
                                                           duct.Size != null ? duct.Size.Value2 : 0.0 ) ) ;
                            }
                            else {
                                ValleLia.Application.Message.Stock.Warning( "サイズを求めることができない部分がありました。風量または流量を確認してください。" ) ;
                            }
                        }
                        else if ( size > 0 ) {
                            entity.SetParameter( propertyName1, circleSize.ToString() ) ;
                            ValleLia.Application.Message.Debug( "計算",
                                        string.Format( string.Concat( " → ", "サイズ", "：" ) + "{0:#,##0.#} [mm]",
                                                       duct.Size != null ? duct.Size.Value1 : 0.0 ) ) ;
                        }
                        else {
                            ValleLia.Application.Message.Stock.Warning( "サイズを求めることができない部分がありました。風量または流量を確認してください。" ) ;
                        }
                    }
                    else if ( pipe != null ) {
                        // A Pipe handled under duct sizing gets the junction check only when it is
                        // not a display primitive. Unlike the duct case, there is no same-point
                        // condition.
                        if ( ! pipe.IsDisplayPrimitive() ) {
                            var containerNode = pipe.GetContainerNode() ;
                            if ( containerNode != null ) {
                                if ( containerNode.Parent != null  &&
                                    containerNode.Parent.GetMainNode().Movement.IsJunction() &&
                                     ! ( FindEntity( containerNode.Parent.GetMainNode().ID ) is Chamber ) ) {
                                    GC.KeepAlive( this ) ;
                                    return false ;
                                }
                                if ( containerNode.BranchNodeCount > 0  &&
                                     containerNode.get_Branch( 0 ).GetMainNode().Movement.IsJunction() &&
                                     ! ( FindEntity( containerNode.get_Branch( 0 ).GetMainNode().ID) is Chamber ) ) {
                                    GC.KeepAlive( this ) ;
                                    return false ;
                                }
                            }
                        }
                        var flowVolume = pipe.AirVolume ;
                        if ( maxVolume > 0 ) {
                            flowVolume = maxVolume ;
                        }
                        if ( Calc.IsNearZero( flowVolume ) ) {
                            flowVolume = this.GetStraightEdgeFlowVolume( pipe, true ) ;
                        }
                        double size ;
                        // A positive flexible roughness replaces the pipe's own roughness.
                        if ( roughnessDegree > 0 ) {
                            size = ValleLia.Application.CalculationTables.GetCircleDuctSize( flowVolume, pressureLossUnit, roughnessDegree ) ;
                        }
                        else {
                            size = ValleLia.Application.CalculationTables.GetCircleDuctSize( flowVolume, pressureLossUnit, pipe.RoughnessDegree ) ;
                        }
                        var s = size * 1000 ;
                        ValleLia.Application.Message.Debug( "計算",
                                    string.Format( string.Concat(string.Concat(string.Concat(string.Concat("流量", "："), "{0:#,##0.#} [l/min] \t"), "サイズ"), "：") + "{1:#,##0.#} [mm]",
                                                   pipe.AirVolume, s ) ) ;

                        if ( size > 0 ) {
                            var pipeEntity = entity as FacilityEntity ;
                            // Spiral ducts store the size as "PipeInnerSize". A "Duct_Phi"
                            // property gets the size after Calc.RoundUp(size, 2), scaled to
                            // millimetres. Anything else gets the plain millimetre size.
                            if ( pipeEntity != null  &&  pipeEntity.PartsID.IsSpiralDuct() ) {
                                entity.SetParameter( "PipeInnerSize", s.ToString() ) ;
                            }
                            else if ( propertyName1 == "Duct_Phi" ) {
                                var s2 = Calc.RoundUp( size, 2 ) * 1000 ;
                                entity.SetParameter( propertyName1, s2.ToString() ) ;
                            }
                            else {
                                entity.SetParameter( propertyName1, s.ToString() ) ;
                            }
                            ValleLia.Application.Message.Debug( "計算",
                                        string.Format( string.Concat( " → ", "サイズ", "：", "{0:#,##0.#} [mm] \t", "×", "：" ) + "{1:#,##0.#} [mm]",
                                                       pipe.Size != null ? pipe.Size.Value1 : 0.0, pipe.InnerDiameter * 1000 ) ) ;
                        }
                        else {
                            ValleLia.Application.Message.Stock.Warning( "サイズを求めることができない部分がありました。風量または流量を確認してください。" ) ;
                        }
                    }
                }
                else {
                    // Pipe mode sizes only Pipe entities; anything else returns false.
                    var pipe = entity as Pipe ;
                    if ( pipe == null ) {
                        GC.KeepAlive( this ) ;
                        return false ;
                    }

                    var pressureLossUnit = this.panel3.PressureLossUnit ;
                    double size ;
                    if ( this.useDW ) {
                        var temperature = this.panel3.WaterTemperature ;
                        // The temperature is clamped to 0..100 with a queued warning, so a panel
                        // value of 120 is sized at 100.
                        if ( temperature < 0 ) {
                            ValleLia.Application.Message.Stock.Warning( "温度にマイナスが指定されました。0℃で計算します。" ) ;
                            temperature = 0 ;
                        }
                        else if ( temperature > 100 ) {
                            ValleLia.Application.Message.Stock.Warning( "100℃より高い温度が指定されました。100℃で計算します。" ) ;
                            temperature = 100 ;
                        }
                        var flowVolume = pipe.FlowVolume ;
                        if ( maxVolume > 0 ) {
                            flowVolume = maxVolume ;
                        }
                        if ( Calc.IsNearZero( flowVolume ) ) {
                            flowVolume = this.GetStraightEdgeFlowVolume( pipe, false ) ;
                        }
                        size = ValleLia.Application.CalculationTables.GetPipeSize( flowVolume, pressureLossUnit, pipe.RoughnessDegree, temperature ) ;
                    }
                    else {
                        // This branch ignores the section maximum and always starts from the
                        // pipe's own flow volume.
                        var flowVolume = pipe.FlowVolume ;
                        if ( Calc.IsNearZero( flowVolume ) ) {
                            flowVolume = this.GetStraightEdgeFlowVolume( pipe, false ) ;
                        }
                        // Reads the named pipe property, defaulting to "130", as the coefficient
                        // for GetPipeSizeHW.
                        var roughness = StringConvert.ToDouble( pipe.GetPropertyValue( "流量係数", "130" ) ) ;
                        size = ValleLia.Application.CalculationTables.GetPipeSizeHW( flowVolume, pressureLossUnit, roughness ) ;
                    }
                    ValleLia.Application.Message.Debug( "計算",
                                string.Format( string.Concat(string.Concat(string.Concat(string.Concat("流量", "："), "{0:#,##0.#} [l/min] \t"), "サイズ"), "：") + "{1:#,##0.#} [mm]",
                                               pipe.FlowVolume, size*1000 ) ) ;
                    // A positive size is written as the inner size in millimetres; otherwise only
                    // a warning is queued.
                    if ( size > 0 ) {
                        var s = size * 1000 ;
                        entity.SetParameter( "PipeInnerSize", s.ToString() ) ;
                        ValleLia.Application.Message.Debug( "計算",
                                    string.Format( string.Concat( " → ", "サイズ", "：", "{0:#,##0.#} [mm] \t", "×", "：" ) + "{1:#,##0.#} [mm]",
                                                   pipe.Size != null ? pipe.Size.Value1 : 0.0, pipe.InnerDiameter* 1000 ) ) ;
                    }
                    else {
                                ValleLia.Application.Message.Stock.Warning( "サイズを求めることができない部分がありました。風量または流量を確認してください。" ) ;
                    }
                }

                GC.KeepAlive( this ) ;
                return true ;
            }

            GC.KeepAlive( this ) ;
            return false ;
        }

        /// <summary>
        /// Extends each container's entities to their full routes using GetRouteWithParameter.
        /// Upper, lower, box and simulation-box division are on, and junctions are off. An entity
        /// already collected in the same container is not expanded again. Every collected route is
        /// also scanned for hoppers.
        /// </summary>
        private DbEntities ExpandEntities( DbEntities ents )
        {
            var ret = new DbEntities() ;

            var dictionary = Container.GetContainerEntities( ents ) ;

            foreach ( var id in dictionary.Keys ) {
                var gra = new GetRouteArg() ;
                gra.UpperFlag = true ;
                gra.LowerFlag = true ;
                gra.JunctionFlag = false ;
                gra.BoxFlag = true ;
                gra.DivideSimulationBoxFlag = true ;
                var routes = new DbEntities() ;
                foreach ( var ent in dictionary[ id ].Values ) {
                    if ( ! routes.Contains( ent.ID ) ) {
                        var fent = ent as FacilityEntity ;
                        if ( fent != null  &&  fent.IsRoute() ) {
                            routes.Add( fent.GetRouteWithParameter( this.CurrentViewport, gra ) ) ;
                        }
                    }
                }

                foreach ( var ent in routes.Values ) {
                    this.AddEqualSurface( ent, this.equalSurfacesHopper ) ;
                }

                ret.Add( routes ) ;
            }

            GC.KeepAlive( this ) ;
            return ret ;
        }

        /// <summary>
        /// Returns both pick sets plus the route between them. Each side's anchor is its first
        /// route entity or, if it has none, its last FacilityEntity. When either side has no
        /// FacilityEntity, only the union is returned.
        /// </summary>
        private DbEntities ExpandSectionEntities( DbEntities ents1, DbEntities ents2 )
        {
            var ret = new DbEntities() ;
            ret.Add( ents1 ) ;
            ret.Add( ents2 ) ;
            FacilityEntity ent1 = null ;
            FacilityEntity ent2 = null ;

            foreach ( DbEntity dbEnt in ents1 ) {
                var ent = dbEnt as FacilityEntity ;
                if ( ent != null ) {
                    ent1 = ent ;
                    if ( ent.IsRoute() ) {
                        break ;
                    }
                }
            }

            foreach ( DbEntity dbEnt in ents2 ) {
                var ent = dbEnt as FacilityEntity ;
                if ( ent != null ) {
                    ent2 = ent ;
                    if ( ent.IsRoute() ) {
                        break ;
                    }
                }
            }

            if ( ent1 != null  &&  ent2 != null ) {
                ret.Add( ent1.GetRouteBetween( ent2, null ) ) ;

                GC.KeepAlive( this ) ;
                return ret ;
            }

            GC.KeepAlive( this ) ;
            return ret ;
        }

        /// <summary>
        /// For a duct not yet recorded, it walks the straight nodes on the parent side and then on
        /// its own side, looking for a CubeCylinderHopper joint that is not yet recorded. The walk
        /// stops once a joint reports a side other than NoEqual. Nodes with ID 0 are collected as
        /// visited: meeting one again ends the parent-side walk and is skipped on the own side.
        /// </summary>
        private void AddEqualSurface( DbEntity ent, Dictionary<UInt32, EqualSurface> equalSurfacesHopper )
        {
            if ( ent != null  &&  ! equalSurfacesHopper.ContainsKey( ent.ID ) ) {
                var duct = ent as Duct ;
                if ( duct != null ) {
                    var equalSide = EqualSideFlag.NoEqual ;

                    var containerNode = duct.ContainerNode ;
                    if ( containerNode == null ) {
                        GC.KeepAlive( this ) ;
                        return ;
                    }

                    var containerNodes = new List<ContainerNode>() ;

                    containerNodes.Add( containerNode ) ;

                    if ( containerNode.Parent != null ) {

                        var searchedNodes = containerNode.Parent.
                                            GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(
                                                                                    containerNode ) ;
                        if ( searchedNodes != null ) {
                            foreach ( var n in searchedNodes ) {
                                if ( equalSide != EqualSideFlag.NoEqual ) {
                                    break ;
                                }

                                if ( containerNodes.Contains( n ) ) {
                                    break ;
                                }

                                if ( n.ID != 0 ) {
                                    if ( ! equalSurfacesHopper.ContainsKey( n.ID ) ) {
                                        var joint = FindEntity( n.ID ) as DuctJoint ;
                                        if ( joint != null  &&  joint.IsCubeCylinderHopper() ) {
                                            equalSide = joint.GetEqualSide() ;
                                            equalSurfacesHopper[ n.ID ] = new EqualSurface() ;
                                            equalSurfacesHopper[ n.ID ].ID = n.ID ;
                                            equalSurfacesHopper[ n.ID ].EqualSide = equalSide ;
                                        }
                                    }
                                }
                                else {
                                    containerNodes.Add( n ) ;
                                }
                            }
                        }

                        var searchedNodes2 = containerNode.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(
                                                                                        containerNode.Parent ) ;
                        if ( searchedNodes2 != null ) {
                            foreach ( var n in searchedNodes2 ) {
                                if ( equalSide != EqualSideFlag.NoEqual ) {
                                    break ;
                                }

                                if ( ! containerNodes.Contains( n ) ) {
                                    if ( n.ID != 0 ) {
                                        if ( ! equalSurfacesHopper.ContainsKey( n.ID ) ) {
                                            var joint = FindEntity( n.ID ) as DuctJoint ;
                                            if ( joint != null  &&  joint.IsCubeCylinderHopper() ) {
                                                equalSide = joint.GetEqualSide() ;
                                                equalSurfacesHopper[ n.ID ] = new EqualSurface() ;
                                                equalSurfacesHopper[ n.ID ].ID = n.ID ;
                                                equalSurfacesHopper[ n.ID ].EqualSide = equalSide ;
                                            }
                                        }
                                    }
                                    else {
                                        containerNodes.Add( n ) ;
                                    }
                                }
                            }
                        }
                    }
                    GC.KeepAlive( this ) ;
                    return ;
                }
                else {
                    return ;
                }
            }

            GC.KeepAlive( this ) ;
        }

        /// <summary>
        /// For each recorded hopper of the exact type name with a non-zero side, it asks the
        /// container for the nodes and vector that keep that face flush. It moves the nodes'
        /// entities up to the first duct joint not straight along the vector, so only the
        /// contiguous straight run shifts. A near-zero vector or an empty node list moves nothing.
        /// </summary>
        private void EqualSurfaceEntity( Dictionary<UInt32, EqualSurface> equalSurfacesHopper )
        {
            List<ContainerNode> nodes = null ;

            foreach ( var eqs in equalSurfacesHopper.Values ) {
                var fentity = FindEntity( eqs.ID ) as FacilityEntity ;
                if ( fentity != null ) {
                    if ( fentity.EntityTypeName == "Facility.DuctJoint.CubeCylinderHopper" ) {
                        var surfaceNo = eqs.GetSurfaceSideNo() ;
                        var container = FindEntity( fentity.ContainerID ) as Container ;
                        if ( container != null ) {
                            if ( surfaceNo != 0 ) {
                                nodes = null ;
                                var moveVec = new ValleLia.Math.Point() ;
                                if ( container.GetEqualSurfaceMoveVector( fentity.ID, surfaceNo, 
                                                                          ref nodes, ref moveVec  )  &&
                                     nodes != null  &&  nodes.Count > 0  &&  ! moveVec.IsNear() ) {
                                    var ents = new DbEntities() ;
                                    for ( int i = 0 ; i < nodes.Count ; i++ ) {
                                        var ent = FindEntity( nodes[i].ID ) ;
                                        if ( ent != null ) {
                                            var duct = ent as DuctJoint ;
                                            if ( duct != null ) {
                                                var norm = moveVec.UnitVector() ;
                                                if ( ! duct.IsStraight( norm ) ) {
                                                    break ;
                                                }
                                            }

                                            ents.Add( ent ) ;
                                        }
                                    }
                                    var arg = new MoveArg() ;
                                    arg.MoveVector = moveVec ;
                                    foreach ( var item in ents.Values ) {
                                        var move = item as ValleLia.Entities.IMove ;
                                        if ( move != null ) {
                                            move.Move( arg ) ;
                                        }
                                    }
                                    container.MoveContainer( ents, arg.MoveVector, false ) ;
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive( this ) ;
        }

        /// <summary>
        /// Picks one label target per run of same-sizing nodes and marks the whole run as checked,
        /// so later members return null. count becomes half the route count rounded up: 1→1, 2→1,
        /// 3→2, 4→2, 5→3. The route where the countdown reaches zero is returned, so with 5 routes
        /// the third one gets the label.
        /// </summary>
        private FacilityEntity GetDisplayRubberEnitity( DbEntity ent, DbEntities checkedEntities )
        {
            if ( ent != null  &&  ! checkedEntities.Contains( ent.ID ) ) {
                var fent = ent as FacilityEntity ;
                if ( fent == null ) {
                    return null ;
                }

                var containerNode = fent.ContainerNode ;
                if ( containerNode != null  &&  fent.IsRoute() ) {
                    var container = FindEntity( fent.ContainerID ) as Container ;
                    if ( container == null ) {
                        GC.KeepAlive( this ) ;
                        return null ;
                    }

                    var nodes = container.GetSameSizingNodes( containerNode, this.ductMode ) ;
                    if ( nodes == null ) {
                        GC.KeepAlive( this ) ;
                        return null ;
                    }

                    int count = 0 ;
                    for ( int i = 0 ; i < nodes.Count ; i++ ) {
                        if ( nodes[ i ].Movement.IsRoute()  &&  nodes[ i ].ID != 0u ) {
                            count++ ;
                        }
                    }

                    // With no route nodes, count becomes (int)0.6 = 0 and never reaches zero
                    // again, so the entity passed in is returned unchanged.
                    count = (int) ( count * 0.5 + 0.6 ) ;

                    for ( int i = 0 ; i < nodes.Count ; i++ ) {
                        if ( nodes[ i ].Movement.IsRoute()  &&  nodes[ i ].ID != 0u ) {
                            var routeEnt = FindEntity( nodes[ i ].ID ) as FacilityEntity ;
                            if ( routeEnt != null ) {
                                checkedEntities.Add( routeEnt ) ;
                            }
                            count-- ;
                            if ( count == 0 ) {
                                fent = routeEnt ;
                            }
                        }
                    }

                    GC.KeepAlive( this ) ;
                    return fent ;
                }

                GC.KeepAlive( this ) ;
                return null ;
            }

            GC.KeepAlive( this ) ;
            return null ;
        }

        /// <summary>
        /// Returns the largest volume among Duct and Pipe entities, or 0 if none. Air volume is
        /// used for ducts and flow volume for everything else.
        /// </summary>
        private double GetMaxVolume( DbEntities ents )
        {
            double maxVolume = 0.0 ;

            foreach ( DbEntity dbEnt in ents ) {
                var fent = dbEnt as FacilityEntity ;
                if ( fent != null ) {
                    if ( ! ( fent is Duct )  &&  ! ( fent is Pipe ) ) {
                        continue ;
                    }

                    if ( fent.IsDuct() ) {
                        if ( maxVolume < fent.AirVolume ) {
                            maxVolume = fent.AirVolume ;
                        }
                    }
                    else if ( maxVolume < fent.FlowVolume ) {
                        maxVolume = fent.FlowVolume ;
                    }
                }
            }

            GC.KeepAlive( this ) ;
            return maxVolume ;
        }

        private double GetStraightEdgeFlowVolume( FacilityEntity fent, bool isAir )
        {
            var containerNode = fent.GetContainerNode() ;
            if ( containerNode == null ) {
                GC.KeepAlive( this ) ;
                return 0.0 ;
            }

            var nodes = containerNode.GetNodes_StraightNodeToBranchingNode() ;
            if ( nodes != null  &&  nodes.Count != 0  &&  nodes.Contains( containerNode ) ) {
                if ( ! nodes[ 0 ].IsShapeC()  &&  ! nodes[ nodes.Count - 1 ].IsShapeC() ) {
                    GC.KeepAlive( this ) ;
                    return 0.0 ;
                }

                ContainerNode branchingNode ;
                ContainerNode otherSide ;
                // If the run's last node is the IsShapeC end, the branching end is the first node
                // and the walk starts toward branch 0. Otherwise the branching end is the last
                // node and the walk starts toward the parent.
                if ( nodes[ nodes.Count - 1 ].IsShapeC() ) {
                    branchingNode = nodes[ 0 ] ;
                    otherSide = containerNode.get_Branch( 0 ) ;
                }
                else {
                    branchingNode = nodes[ nodes.Count - 1 ] ;
                    otherSide = containerNode.Parent ;
                }

                var node = containerNode.GetNodeToBranchingNodeOfOtherNodeSide( otherSide ) ;
                var prevNode = containerNode ;
                while ( node != null ) {
                    if ( node.IsRoute()  &&  node.NodeCount > 2 ) {
                        var routeEnt = FindEntity( node.ID ) as FacilityEntity ;
                        if ( routeEnt != null ) {
                            var volume = isAir ? routeEnt.AirVolume : routeEnt.FlowVolume ;
                            if ( ! Calc.IsNearZero( volume ) ) {
                                GC.KeepAlive( this ) ;
                                return volume ;
                            }
                        }
                    }
                    var nextNode = node.GetNodeToBranchingNodeOfOtherNodeSide( prevNode ) ;
                    prevNode = node ;
                    node = nextNode ;
                }

                for ( int i = 0 ; i < branchingNode.NodeCount ; i++ ) {
                    var routeNode = branchingNode.GetRouteNode( i ) ;
                    if ( routeNode != null  &&  containerNode.IsParallelRouteNode( routeNode )  &&  routeNode.ID != 0u ) {
                        var routeEnt = FindEntity( routeNode.ID ) as FacilityEntity ;
                        if ( routeEnt != null ) {
                            var volume = isAir ? routeEnt.AirVolume : routeEnt.FlowVolume ;
                            if ( ! Calc.IsNearZero( volume ) ) {
                                GC.KeepAlive( this ) ;
                                return volume ;
                            }
                        }
                    }
                }

                return 0.0 ;
            }

            GC.KeepAlive( this ) ;
            return 0.0 ;
        }

        private void SetOperationMessage()
        {
            // Area mode has its own prompt in both modes; otherwise the prompt names ducts or
            // pipes.
            if ( this.panel.IsArea() ) {
                this.OperationMessage = "区間を選択し、右クリックの｢確定（Enter）｣を選択します。" ;
            }
            else if ( this.ductMode ) {
                this.OperationMessage = "サイジングするダクトを指定します。" ;
            }
            else {
                this.OperationMessage = "サイジングする配管を指定します。" ;
            }
        }

        /// <summary>
        /// Holds a volume, a centre line and a size for an edge. HitTest reports whether another
        /// line runs parallel and close enough to count as the same edge.
        /// </summary>
        public struct EdgeData
        {
            public double Volume ;
            public ValleLia.Math.Line Line ;
            public double MaxSize ;

            public bool HitTest( Line line, double maxSize )
            {
                var baseVec = line.Vector ;
                var vec = this.Line.Vector ;
                if ( ! vec.IsParallel(baseVec) ) {
                    return false ;
                }

                // Uses half the larger of the two sizes as the tolerance. For example, sizes 200
                // and 300 give 150, so parallel lines whose aligned start points are 100 apart
                // hit.
                var w = System.Math.Max( this.MaxSize, maxSize ) * 0.5 ;
                var v = this.Line.Vector ;
                // Start points are compared first, and only when the start offset has a near-zero
                // component along this line's vector. If the starts line up but are too far apart,
                // the result is false without checking the ends.
                var pt = this.Line.S - line.S ;
                var pt2 = pt.ComponentsOfVector( v ) ;
                if ( Calc.IsNearZero( pt2) ) {
                    var dist = this.Line.S.Distance( line.S ) ;
                    if ( dist < w ) {
                        return true ;
                    }

                    return false ;
                }

                v = this.Line.Vector ;
                // Otherwise the end points get the same test. Lines whose neither pair of ends
                // lines up never hit.
                var pt3 = this.Line.E - line.E ;
                var pt4 = pt3.ComponentsOfVector( v ) ;
                if ( Calc.IsNearZero( pt4 ) ) {
                    var dist = this.Line.E.Distance( line.E ) ;
                    if ( dist < w ) {
                        return true ;
                    }

                    return false ;
                }

                return false ;
            }
        }
    }
}
