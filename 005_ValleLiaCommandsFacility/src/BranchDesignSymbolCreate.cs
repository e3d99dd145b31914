/*
 * Draws branch pipe or duct routes from one selected horizontal main route to selected single-line
 * design symbols, working as an interactive command. The user picks the route first and the
 * symbols second. Every selection or panel change cancels the pending update, rebuilds the preview
 * through CreateBranch and redraws the trackers; Enter rebuilds once more and flushes the result.
 * Each symbol's connection choices (port index, direction, rotate point, reversal flags) live in
 * trackerDatas, keyed by symbol ID. The isAutoPointMode flag decides whether GetConnectData
 * re-picks ports or keeps the stored ones. While the command runs, the overlap drawing setting is
 * forced off and then restored.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using System.Windows.Forms;


namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The command moves through three selection steps by assigning SelectItem: the main route,
	/// then the symbols, then an angle point. Its per-run state is reset in OnInitialize, OnStart
	/// and OnEnter.
	/// </summary>
	public class BranchDesignSymbolCreate : FacilityCommand
	{
		/// <summary>
		/// Main options panel. Its AllTrackerMode and SingleRouteMode flags and its Length0/Length1
		/// values steer how ports are grouped and how far branch paths stand off from the route and
		/// the symbol.
		/// </summary>
		private BranchDesignSymbolCreatePanel		panel;
		/// <summary>
		/// Size and parts-subset panel. Its three sizes feed GetSize, and in duct mode its subset
		/// choice is the one drawn with.
		/// </summary>
		private BranchCreateSizePanel 				sizePanel;
		/// <summary>
		/// Height panel. When IsVerticalRoute is set, GetPointsToLevel1Route adds a vertical leg
		/// near the symbol and CreateContainer strips shapes from that tail.
		/// </summary>
		private BranchDesignSymbolCreateHeightPanel	heightPanel;
		/// <summary>
		/// First-step selection: the main route. It holds at most one entity, because
		/// OnSelectingEntity refuses a second.
		/// </summary>
		private SelectEntity 						selectRouteEntity;
		/// <summary>
		/// Second-step selection: the design symbols to connect.
		/// </summary>
		private SelectEntity 						selectSymbolEntity;
		/// <summary>
		/// Third-step selection, used only while a connection angle is picked for
		/// selectAngleTrackerData.
		/// </summary>
		private SelectPoint 						selectPoint;

		/// <summary>
		/// True when cmd[3] is "Duct". It switches every pipe/duct filter, the port kind passed to
		/// GetDesignSymbolPortPoints and the source of the subset.
		/// </summary>
		private	bool							ductMode;
		/// <summary>
		/// ID of the straight route chosen as the main route, or 0 when none is chosen. It is
		/// looked up again by ID each time, because building branches can replace the entity.
		/// </summary>
		private	uint							routeID;
		/// <summary>
		/// When true, GetConnectData re-picks each symbol's port and direction automatically.
		/// Handlers clear it around previews that must keep the user's tracker choices.
		/// </summary>
		private	bool							isAutoPointMode;
		/// <summary>
		/// Corner of the symbol area farthest along the world (1,1,0) diagonal. CreateBranch sets
		/// it, and GetTrackerDataGroups uses it to choose each group's representative.
		/// </summary>
		private ValleLia.Math.Point				topPoint;
		/// <summary>
		/// Connection state per selected symbol, keyed by symbol ID. SetTrackerDatas keeps it in
		/// step with the symbol selection.
		/// </summary>
		private Dictionary<uint, TrackerData>	trackerDatas;
		/// <summary>
		/// Tracker data whose direction is being edited. It is non-null from
		/// StartAngleChangeTrackerClicked until the point is picked or the user steps back.
		/// </summary>
		private TrackerData						selectAngleTrackerData;
		/// <summary>
		/// Parts-subset ID for which the two refrigerant subset IDs below were looked up. Resetting
		/// it to 0 forces a new lookup.
		/// </summary>
		private	uint							lastKeySubsetID;
		/// <summary>
		/// Cached refrigerant pair-type and triple-type subset IDs. A value of 0 means not yet
		/// found for lastKeySubsetID.
		/// </summary>
		private	uint							refrigerantPipe2SubsetID;
		private	uint							refrigerantPipe3SubsetID;
		private	bool							bSetBack;				//割出し後､元に戻す用

		public BranchDesignSymbolCreate()
		{
		}

		/// <summary>
		/// Decides whether the command can start. It stays disabled if any selected entity is not a
		/// non-unit-chart route of the right kind (duct or pipe per bDuctMode) with a non-vertical
		/// upper vector, or if more than one qualifying entity is selected; an empty selection
		/// enables it. Example: one horizontal duct with bDuctMode true enables it, while adding a
		/// second such duct disables it.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, bool bDuctMode, CommandStatus status)
		{	
			status.Exists  = true;
			// The status starts disabled so that every early return below leaves the command off.
			status.Enabled = false;
            bool found = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    SelectedEntity selectedEntity = selectEntity[i];
                    FacilityEntity fent = selectedEntity.Entity as FacilityEntity;
                    if (fent == null || fent.IsUnitChart() || !fent.IsRoute())
                    {
                        return;
                    }
                    ExpandRouteInfo expandRouteInfo = fent.GetExpandRouteInfo();
                    if (expandRouteInfo == null)
                    {
                        return;
                    }
                    ValleLia.Math.Point vector = ValleLia.Math.Point.ZVector;
                    // A route whose upper vector is parallel to Z is refused, matching the filter
                    // in OnSelectingEntity.
                    if (expandRouteInfo.UpperVector.IsParallel(vector))
                    {
                        return;
                    }
                    if (bDuctMode)
                    {
                        if (!fent.IsDuct())
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (!fent.IsPipe())
                        {
                            return;
                        }
                    }
                    // Reaching a second qualifying entity means more than one route is selected,
                    // so the command stays disabled.
                    if (found)
                    {
                        return;
                    }
                    found = true;
                }
            }
            status.Enabled = true;
        }

		/// <summary>
		/// Sets the mode, builds the panels and wires their events. It runs before OnStart and
		/// returns true so the command proceeds.
		/// </summary>
		public override bool OnInitialize(string[] cmd,string[] args,SelectEntity selectEntity)
		{
			selectRouteEntity = selectEntity;

			//オブジェクトはじめより呼ばれたとき
			ObjectStart = (selectEntity.Count > 0);

			ductMode = false;
			// The fourth command token selects duct mode; a missing or different token means pipe
			// mode.
			if( cmd.Length > 3 && cmd[3] == "Duct" )
				ductMode = true;

			if( !ductMode ) {
				// The measure panel shows its flow tab only in pipe mode.
				HvacMeasurePanel.IsShowFlowMeasureTab = true;
			}
			else {
				HvacMeasurePanel.IsShowFlowMeasureTab = false;
			}

			routeID = 0;

			// The route selection accepts only single picks, not ranges or groups.
			selectRouteEntity.EnabledSelectRange = false;
			selectRouteEntity.EnabledSelectGroup = false;
			selectSymbolEntity			= new SelectEntity();

			selectPoint					= new SelectPoint();

			trackerDatas				= new Dictionary<uint, TrackerData>();

			panel						= new BranchDesignSymbolCreatePanel(null, ductMode);

			string panelName =	"";

			// The third argument is 1 in duct mode and 0 in pipe mode; the panel name is empty.
			sizePanel					= new BranchCreateSizePanel( ductMode, true, ductMode ? 1 : 0, panelName, Application.PlanMode );
			heightPanel					= new BranchDesignSymbolCreateHeightPanel(null);

			var f = new PartsSubSetOrder();
			// The subset order loaded from the document settings gives the size panel its subset
			// ordering.
			f.Load( DocumentSettings );
			sizePanel.PartsSubSetOrder = f;

			// Only duct mode fills the subset combo and picks a subset here. Pipe mode takes its
			// subset from the selected route in OnSelectChangedEntity.
			if( ductMode )
				SetSubSetPanel();

			AddPanel( panel );
			AddPanel( sizePanel );
			AddPanel( heightPanel );

			// In pipe mode without a preselected route, the sizes stay disabled until a route is
			// picked, since the size lists come from that route's subset.
			if( !ductMode && !ObjectStart )
				sizePanel.SizeEnabled = false;

			// Called directly once so the purpose plan size is applied before any event is
			// attached.
			SizeCheckBoxChanged( null, null );

			// Sets the initial size list from the panel's current subset. A null subset leaves the
			// lists alone but still applies the plan size when purpose size is selected.
			var ent = FindEntity( sizePanel.PartsSubSetID ) as PartsSubSet;
			SetSizeList( ent );

			// Panel events drive all later previews. Option changes go to the tracker handlers,
			// size and height changes go to PanelChanged, and subset changes go to
			// SubSet_SelectedIndex.
			panel.ClearTrackerChanged				+= ClearTrackerChanged;
			panel.TrackerChanged					+= TrackerChanged;
			sizePanel.DuctSizeChanged				+= PanelChanged;
			sizePanel.SizeCheckBoxChanged			+= SizeCheckBoxChanged;
			sizePanel.SubSet_SelectedIndex			+= SubSet_SelectedIndex;
			sizePanel.RefrigerantPipeSizeConfigureButtonClick	+= RefrigerantPipeSizeConfigureButtonClick;
			sizePanel.DuctulatorButtonClick			+= DuctulatorButtonClick;
			heightPanel.PanelChanged				+= PanelChanged;

			// GC.KeepAlive only keeps this instance reachable up to this point; it does not change
			// any result here or in the other methods.
			GC.KeepAlive(this);
			return true;
		}

		public override void OnStart()
		{
			// Saves the overlap setting so OnEnd can put it back; the setting is forced to false
			// for the rest of the run.
			bSetBack	= DrawingSettings.GetBoolean( "StaticSettings.Facility.NgOverLap", true );
			DrawingSettings.set_Boolean( "StaticSettings.Facility.NgOverLap", false ); //不許可で設定しないと被りを回避できない

			// Resets per-run state. The refrigerant caches and their key start at 0 so the first
			// lookup fills them.
			selectAngleTrackerData	= null;
			lastKeySubsetID			= 0;
			refrigerantPipe2SubsetID = 0;
			refrigerantPipe3SubsetID = 0;

			OperationMessage		= "単線記号を接続する配管､ダクトを選択します";
			SelectItem				= selectRouteEntity;
			// With a preselected route, the command goes straight to the symbol step as if that
			// route had just been picked.
			if( selectRouteEntity.Count > 0 )
				OnSelectChangedEntity();
		}
		
		/// <summary>
		/// Restores the overlap setting, then drops the pending preview, dummy selections, trackers
		/// and tracker data. A route picked inside the command is cleared, while a preselected one
		/// is left as it is.
		/// </summary>
		public override void OnEnd()
		{
			DrawingSettings.set_Boolean( "StaticSettings.Facility.NgOverLap", bSetBack ); //元に戻す
			ClearDummySelectEntity();
			CancelUpdateEntities();
			ClearTracker();

			trackerDatas.Clear();

			if (!ObjectStart)
				selectRouteEntity.Clear();
			selectSymbolEntity.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only the selections are cleared, using the same rule for a preselected route as OnEnd;
		/// the preview is not touched.
		/// </summary>
		public override void OnModeChanged()
		{
			if( !ObjectStart )
				selectRouteEntity.Clear();
			selectSymbolEntity.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Confirms the branches. It drops the preview, rebuilds the branches once more from the
		/// stored tracker choices and flushes them as a real update.
		/// </summary>
		public override void OnEnter()
		{
			ClearDummySelectEntity();
			CancelUpdateEntities();
			Application.Message.Stock.Clear();
			ClearTracker();

			//オブジェクトはじめより呼ばれたとき
			if (!ObjectStart && selectRouteEntity.Count == 0)
            {
				// Enter with no route picked ends the command.
				CommandEnd();
            }
			else if( selectRouteEntity.Count > 0 && selectSymbolEntity.Count > 0 )
			{
				// Branches are drawn only when a subset ID resolves and that subset has pipe
				// parts. Otherwise an error is stocked and shown by the Flush further down.
				if( GetSubsetID( out uint subsetID ) && !EmptyPartsSubSetAndEmptySubSetStockErrorMsgOut( subsetID ) )
				{
					DbEntities	ents = selectSymbolEntity.GetEntities();

					// In all-tracker mode with automatic picking, each group representative's
					// choice is first copied to its members so the committed result matches the
					// preview.
					if( panel.AllTrackerMode && isAutoPointMode ) {
						var trackerDataGroups = GetTrackerDataGroups();
						foreach( var key in trackerDataGroups.Keys )
							StandardizeTrackerDatas( trackerDataGroups[key] );
					}
					// Automatic picking is switched off so GetConnectData keeps the stored port
					// indexes and directions.
					isAutoPointMode  = false;
					CreateBranch( ents );

					// The main route is looked up again after CreateBranch. Its volume data is
					// recalculated with 0 for pipes and 1 for ducts.
					var routeEnt = FindEntity(routeID) as FacilityEntity;
					if( routeEnt != null ) {
						var list = new DbEntities();
						list.Add( routeEnt);
						if( !ductMode )
							Calc_UpdateVolumeData(0, list);
						else
							Calc_UpdateVolumeData(1, list);
					}
					// Commits the created entities. The lifting-height or static-pressure check
					// then runs on the committed result.
					FlushUpdateEntities();

					// 揚程高さ､静圧高さチェック
					if( !ductMode ) {
						Calc_UpdateLiftingHeight();
					}
					else {
						Calc_UpdateStaticPressure();
					}
				}

				// Resets to the route step for the next set of branches. With a preselected route,
				// the command ends after this one commit.
				routeID						= 0;

				selectRouteEntity.Clear();
				selectSymbolEntity.Clear();
				trackerDatas.Clear();

				OperationMessage			= "単線記号を接続する配管､ダクトを選択します";
				SelectItem					= selectRouteEntity;
				Application.Message.Stock.Flush();
				
				if( ObjectStart )
					CommandEnd();
			}
		}

		
		/// <summary>
		/// Enter is disabled while picking an angle point. It is enabled at the route step, and at
		/// the symbol step only when a symbol is selected.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = (SelectItem == selectPoint) ? false : (SelectItem == selectRouteEntity || selectSymbolEntity.Count > 0);
			GC.KeepAlive(this);
		}

		
		/// <summary>
		/// Steps back one stage. From the angle pick it returns to the symbol step and re-previews
		/// with the stored direction. From the symbol step it returns to the route step. Otherwise
		/// it undoes the last flush or ends the command.
		/// </summary>
		public override void OnBack()
		{
			if( SelectItem == selectPoint )
			{
				selectAngleTrackerData	= null;
				SelectItem				= selectSymbolEntity;
				OperationMessage		= "接続する単線記号を選択します。選択するとルートが仮表示されますので､よろしければ右クリックの｢確定（Enter）｣を選択します";
				// The preview is rebuilt because OnMovePoint only ever showed temporary
				// directions.
				CancelUpdateAndCreateBranch();
				ClearTracker();
				CreateTrackers();
			}
			else
			{
				ClearDummySelectEntity();
				CancelUpdateEntities();
				ClearTracker();
				trackerDatas.Clear();

				// The symbol step falls back to the route step only when the route was picked
				// inside the command; a preselected route skips to the undo or end branches.
				if ( !ObjectStart && SelectItem == selectSymbolEntity )
				{
					selectRouteEntity.Clear();

					SelectItem			= selectRouteEntity;
					OperationMessage	= "単線記号を接続する配管､ダクトを選択します";
				}
				else if ( FlushCount > 0 )
				{
					// A positive FlushCount means a branch set was already committed in this
					// command, so Back undoes it instead of ending the command.
					Undo();
				}
				else 
				{
					ReSelectOnEnd		= true;
					CommandEnd();
				}
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Builds the context-menu form from copies of the three panels. Each copy is constructed
		/// from, or initialized by, its live panel so it shows the same values.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			var panel2 = new ContextPanel();


			var panel0 = new BranchDesignSymbolCreatePanel( panel, ductMode );
			panel2.AddControl( panel0 );

			string panelName =	"";

			var panel1 = new BranchCreateSizePanel( ductMode, true, ductMode ? 1 : 0, panelName, Application.PlanMode );
			// Only the ductulator button is wired on the copies; the other events stay on the live
			// panels.
			panel1.DuctulatorButtonClick			+= DuctulatorButtonClick;
			// The size enable state is copied explicitly; InitContextPanel takes the remaining
			// values from the live size panel.
			panel1.SizeEnabled = sizePanel.SizeEnabled;

			var y = new PartsSubSetOrder();
			y.Load( DocumentSettings );
			panel1.PartsSubSetOrder = y;

			panel1.InitContextPanel( sizePanel );
			panel2.AddControl( panel1 );

			var panel3 = new BranchDesignSymbolCreateHeightPanel( heightPanel );
			panel2.AddControl( panel3 );

			contextForm.Panel = panel2;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// The context-menu confirm runs the same path as Enter.
		/// </summary>
		public void ClickContextMenuItem(object sender,  EventArgs e)
		{
			OnEnter();
		}

		/// <summary>
		/// Selection filter for the route and symbol steps. Returning false refuses the entity
		/// under the cursor, and every entity is refused at any other step.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if( SelectItem == selectRouteEntity ) {
				FacilityEntity fent = entity as FacilityEntity;

				if ( fent != null && !fent.IsUnitChart() ) {

					// Only one main route may be held; once one is selected, any further pick is
					// refused.
					if( selectRouteEntity.Count > 0 ) {
						GC.KeepAlive(this);
						return false;
					}

					ExpandRouteInfo expandRouteInfo = fent.GetExpandRouteInfo();
					if( expandRouteInfo == null ) {
						GC.KeepAlive(this);
						return false;
					}

					ValleLia.Math.Point vector = ValleLia.Math.Point.ZVector;
					if( expandRouteInfo.UpperVector.IsParallel(vector) ) {
						GC.KeepAlive(this);
						return false;
					}

					if( ductMode ) {
						if( !fent.IsDuct() ) {
							GC.KeepAlive(this);
							return false;
						}
					}
					else {
						if( !fent.IsPipe() ) {
							GC.KeepAlive(this);
							return false;
						}
					}
					// Even after the checks above, the entity must itself report IsRoute to be
					// accepted.
					if( fent.IsRoute() ) {
						GC.KeepAlive(this);
						return true;
					}
					return false;
				}
				GC.KeepAlive(this);
				return false;
			}
			else if( SelectItem == selectSymbolEntity ) {
				// A symbol qualifies when it is a design symbol, shown single-line in the current
				// viewport, and has at least one free port of the current kind.
				if( entity is FacilityEntity fent && !fent.IsUnitChart() )
				{
					if( !fent.IsDesignSymbol() )
					{
						GC.KeepAlive(this);
						return false;
					}

					if( !fent.IsSingle( CurrentViewportID ) )
					{
						GC.KeepAlive(this);
						return false;
					}

					// Mode 1 asks for pipe ports and mode 0 for duct ports; SetTrackerDatas uses
					// the same mapping.
					var mode = (byte)(ductMode ? 0 : 1);
					PointArray    portPoints = fent.GetDesignSymbolPortPoints(mode == 1, CurrentViewport);
					if( portPoints != null && portPoints.Count != 0 )
					{
						PointArray connectPoints = GetConnectPoints(fent, portPoints);
						// When every port is already occupied by a chained item, nothing is left
						// to connect and the symbol is refused. Example: 2 ports with 2 connect
						// points leaves 0 free.
						if( connectPoints != null && portPoints.Count - connectPoints.Count == 0 )
						{
							GC.KeepAlive(this);
							return false;
						}
						return true;
					}
					GC.KeepAlive(this);
					return false;
				}
				GC.KeepAlive(this);
				return false;
			}
			return false;
		}

		/// <summary>
		/// At the route step, resolves the pick to a straight route and moves on to the symbol
		/// step. At the symbol step, refreshes the tracker data and rebuilds the preview and
		/// trackers.
		/// </summary>
		public override void OnSelectChangedEntity()
		//選択物体が変化したら呼ばれる
		{
			if( selectRouteEntity.Count > 0 && SelectItem == selectRouteEntity ) {
				FacilityEntity routeEnt = GetRouteEntity();
				if( routeEnt != null ) {
					// Pipe mode enables the sizes and loads them from the route's own subset. Duct
					// mode keeps the panel's subset and applies the plan size only when the manual
					// size box is unchecked.
					if( !ductMode ) {
						sizePanel.SizeEnabled = true;
						SetSizeList(routeEnt.GetPartsSubSet());
					}
					else if( !sizePanel.SizeCheckBoxChecked ) {
						sizePanel.AcquireSizeParametersByPlanSize( GetPurposePlanSize() );
					}
					routeID					= routeEnt.ID;
					isAutoPointMode			= true;
					SelectItem				= selectSymbolEntity;
					OperationMessage		= "接続する単線記号を選択します。選択するとルートが仮表示されますので､よろしければ右クリックの｢確定（Enter）｣を選択します";
				}
				else {
					// No straight route of the same size type was found, so the pick is dropped
					// and the route step stays active.
					selectRouteEntity.Clear();
				}
			}
			else if( SelectItem == selectSymbolEntity ) {
				DbEntities	ents = selectSymbolEntity.GetEntities();

				// The previous preview is cancelled first so each rebuild starts from the
				// committed drawing.
				CancelUpdateEntities();
				ClearDummySelectEntity();
				Application.Message.Stock.Clear();

				// Tracker data must exist before CreateBranch runs, because CreateBranch reads it
				// through GetConnectData.
				SetTrackerDatas(ents);
				if( GetSubsetID( out uint subsetID ) && !EmptyPartsSubSetAndEmptySubSetStockErrorMsgOut( subsetID ) && ents != null && ents.Count > 0 ) {
					DbEntities crePipeEnts = CreateBranch(ents);
					// The created routes and their single-line entities are shown as dummy
					// selections to mark the preview.
					AddDummySelectEntity(crePipeEnts);
					AddDummySelectEntity(GetSingleEntities(crePipeEnts));
				}

				ClearTracker();
				CreateTrackers();
				// Second pass in all-tracker mode. CreateTrackers has just copied each group's
				// choice to its members, so a non-automatic rebuild makes the preview follow those
				// shared choices. The flag is restored afterwards.
				if( panel.AllTrackerMode && isAutoPointMode ) {
					isAutoPointMode = false;
					CancelUpdateAndCreateBranch();
					isAutoPointMode = true;
				}
				// With no symbols left, automatic picking is turned back on for the next
				// selection.
				if( ents.Count == 0 )
					isAutoPointMode			= true;
			}
		}

		
		/// <summary>
		/// While an angle is being picked, previews the direction from the symbol's stored point
		/// toward the cursor, snapped by GetNearVector. The old direction is then restored, so only
		/// OnSelectChangedPoint makes the change stick.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		//マウスが動くたびに呼ばれる
		{
			{
				ValleLia.Math.Point start = selectAngleTrackerData.Point;
				ValleLia.Math.Point end = tempItem.Point - start;
				ValleLia.Math.Point newVector = end.UnitVectorXY();
				Rectangle area = GetRectangle();
				ValleLia.Math.Point oldVector = selectAngleTrackerData.Vector;
				ValleLia.Math.Point nearVector = GetNearVector(area, newVector);
				selectAngleTrackerData.Vector = nearVector;
				if( panel.AllTrackerMode )
					StandardizeTrackerDatas(selectAngleTrackerData);
				// Automatic picking is off during this preview so the temporary direction is used
				// instead of being recomputed.
				var saveMode = isAutoPointMode;
				isAutoPointMode = false;
				CancelUpdateAndCreateBranch();
				selectAngleTrackerData.Vector = oldVector;
				if( panel.AllTrackerMode )
					StandardizeTrackerDatas(selectAngleTrackerData);
				isAutoPointMode = saveMode;
			}
		}

		public override void OnLeavePoint()
		//マウスの動きが止まると呼ばれる
		{
		}

		/// <summary>
		/// Commits the snapped direction for the symbol being edited, then returns to the symbol
		/// step with a fresh preview and trackers.
		/// </summary>
		public override void OnSelectChangedPoint()
		//角度指定点が選択されたら呼ばれる
		{
			if( selectPoint.Count > 0 ) {
				ValleLia.Math.Point start = selectAngleTrackerData.Point;
				ValleLia.Math.Point end = selectPoint[0].Point - start;
				ValleLia.Math.Point newVector = end.UnitVectorXY();
				Rectangle area = GetRectangle();
				ValleLia.Math.Point nearVector = GetNearVector(area, newVector);
				selectAngleTrackerData.Vector = nearVector;
				if( panel.AllTrackerMode )
					StandardizeTrackerDatas(selectAngleTrackerData);
				selectPoint.Clear();
				selectAngleTrackerData = null;
				isAutoPointMode = false;
				SelectItem = selectSymbolEntity;
				OperationMessage = "接続する単線記号を選択します。選択するとルートが仮表示されますので､よろしければ右クリックの｢確定（Enter）｣を選択します";
				CancelUpdateAndCreateBranch();
				ClearTracker();
				CreateTrackers();
			}
		}
		/// <summary>
		/// Receives sizes from the measure bar and ignores them unless the ductulator button is
		/// enabled. args[1] names the kind and must match the mode; args[2] gives Size1 and, for
		/// ducts, an optional args[3] gives Size2.
		/// </summary>
		public override void OnSetHvacSize(string[] args)
		{
			if (!sizePanel.IsDuctulatorButtonEnabled())
			{
				GC.KeepAlive(this);
				return;
			}
			if( args.Length > 2 ) {
				if( args[1] == "Pipe" ) {
					if( !ductMode ) {
						sizePanel.Size1 = StringConvert.ToDouble(args[2]);
						sizePanel.SizeCheckBoxChecked = true;
					}
				}
				else if( args[1] == "Duct" ) {
					if( ductMode ) {
						sizePanel.Size1 = StringConvert.ToDouble(args[2]);
						if( args.Length > 3 )
							sizePanel.Size2 = StringConvert.ToDouble(args[3]);
						sizePanel.SizeCheckBoxChecked = true;
					}
				}
			}
			GC.KeepAlive(this);
		}
		public override void OnSetHvacSizeStatus(string[] args, CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the straight route found for the first selected entity that has one, or null
		/// when the selection is empty or none resolves.
		/// </summary>
		private FacilityEntity GetRouteEntity()
		//選択されたルートから同じサイズ種別の直管ルートエンティティーを取得
		{
			if( selectRouteEntity != null && selectRouteEntity.Count != 0 )
			{
				DbEntities	ents = GetEntities( selectRouteEntity );
				if( ents != null && ents.Count != 0 )
				{
					foreach( DbEntity ent in ents.Values )
					{
						FacilityEntity fent = GetRouteEntityByStraight(ent as FacilityEntity);
						if( fent != null )
						{
							GC.KeepAlive(this);
							return fent;
						}
					}
					return null;
				}
				GC.KeepAlive(this);
				return null;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Searches the straight nodes of the entity's container node. It returns the first route
		/// node with a nonzero ID whose entity has the same size type as the input, and null for a
		/// null or non-route input.
		/// </summary>
		private FacilityEntity GetRouteEntityByStraight( FacilityEntity fent )
		{
			if( fent != null && fent.IsRoute() )
			{
				ContainerNode	containerNode = fent.GetContainerNode();
				if( containerNode != null )
				{
					List<ContainerNode>	straights = containerNode.GetStraight();
					if( straights != null && straights.Count > 0 )
					{
						foreach( ContainerNode node in straights )
						{
							if( node.Movement.IsRoute() && node.ID != 0 )
							{
								var ent2 = FindEntity(node.ID) as FacilityEntity;
								if( ent2 != null && ent2.GetSizeType() == fent.GetSizeType() )
								{
									GC.KeepAlive(this);
									return ent2;
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first route entity among the nodes leading to the cut-length node in the
		/// route's container, with no size check. CreateContainer uses it to find the route it just
		/// created.
		/// </summary>
		private FacilityEntity GetRouteEntityByCutLengthNode( FacilityEntity fent )
		{
			if( fent != null && fent.IsRoute() )
			{
				Container		container = fent.GetContainer();
				ContainerNode	containerNode = fent.GetContainerNode();
				if( container != null && containerNode != null )
				{
					List<ContainerNode>	cutlengths = container.GetNodes_ToCutLengthNode(containerNode);
					if( cutlengths != null && cutlengths.Count > 0 )
					{
						foreach( ContainerNode node in cutlengths )
						{
							if( node.Movement.IsRoute() && node.ID != 0 )
							{
								var ent2 = FindEntity(node.ID) as FacilityEntity;
								if( ent2 != null )
								{
									GC.KeepAlive(this);
									return ent2;
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Turns a selection into entities. Each SingleLine item is expanded into the entities that
		/// form it in that item's viewport, skipping IDs already collected; any other item is added
		/// as it is.
		/// </summary>
		private DbEntities GetEntities(SelectEntity selectEntity)
		{
			DbEntities ents = new DbEntities();
				foreach( SelectedEntity sEnt in selectEntity.Items ) {
					//単線の場合は構成するエンティティーを取得する
					if( sEnt.Entity.GetType() == typeof(SingleLine) ) {
						List<uint> singleLineIDs = ( (SingleLine)sEnt.Entity ).GetSingleLineIDs( sEnt.Viewport.ID );
						if( singleLineIDs != null ) {
							foreach( uint id in  singleLineIDs ){
								if( !ents.Contains(id) ) {
									DbEntity ent = FindEntity(id);
									if( ent != null )
										ents.Add( ent );
								}
							}
						}
					}
					else {
						ents.Add( sEnt.Entity );
					}
				}
			GC.KeepAlive(this);
			return ents;
		}

		/// <summary>
		/// Builds or refreshes one TrackerData per selected symbol, measured against the main
		/// route, and removes data for symbols no longer selected. Nothing happens when the route
		/// cannot be found.
		/// </summary>
		private void SetTrackerDatas(DbEntities ents)
		{
			FacilityEntity ent = FindEntity(routeID) as FacilityEntity;
			if (ent != null) {
				Line line = GetRouteLine(ent);
				Rectangle area = GetRectangle(line);
				foreach (DbEntity ent2 in ents.Values) {
					if (ent2 is FacilityEntity fent) {
						if (!this.trackerDatas.ContainsKey(fent.ID)) {
							string text = fent.GetSymbolPartsPath();
							// The symbol area is the symbol's bounding box re-expressed in the
							// route's orientation.
							Rectangle symbolArea = this.GetSymbolArea(fent, area);
							byte connectionType = (byte)(this.ductMode ? 0 : 1);
							PointArray points = fent.GetDesignSymbolPortPoints((connectionType == 1), base.CurrentViewport);
							PointArray connectPoints = this.GetConnectPoints(fent, points);
							bool firstLevelReverse = false;
							ValleLia.Math.Point point = fent.BasePoint;
							ValleLia.Math.Point point2 = this.Project(line, point);
							ValleLia.Math.Point vector = area.YVector;
							ValleLia.Math.Point point3 = fent.BasePoint - point2;
							// FirstLevelReverse marks a symbol on the negative YVector side of the
							// route line. Example: a base point 3 units along -YVector from its
							// projection gives a component of -3, so the flag is set.
							if (point3.ComponentsOfVector(vector) < 0.0) {
								firstLevelReverse = true;
							}
							// A symbol with no ports of the current kind gets no tracker data, so
							// later steps skip it.
							if (points != null && points.Count > 0) {
								ValleLia.Math.Point vector2 = fent.Vector;
								ValleLia.Math.Point normal = fent.Normal;
								// An index of -1 means no port has been chosen yet, so
								// GetConnectData will pick one.
								this.trackerDatas.Add(fent.ID, new TrackerData(-1, points, connectPoints, text, normal, vector2, symbolArea, firstLevelReverse));
							}
						} else {
							// For a symbol already tracked, its area, ports and occupied ports are
							// refreshed, while the chosen index, direction and reversal flags are
							// kept.
							TrackerData trackerData = this.trackerDatas[fent.ID];
							Rectangle symbolArea2 = this.GetSymbolArea(fent, area);
							trackerData.SymbolArea = symbolArea2;
							byte connectionType2 = (byte)(this.ductMode ? 0 : 1);
							PointArray points2 = fent.GetDesignSymbolPortPoints((connectionType2 == 1), base.CurrentViewport);
							trackerData.Points = points2;
							trackerData.ConnectPoints = this.GetConnectPoints(fent, points2);
						}
					}
				}
				// Stale keys are collected first and removed afterwards, because the dictionary
				// cannot change while it is being enumerated.
				List<uint> list = new List<uint>();
				foreach (uint key in this.trackerDatas.Keys) {
					if (!ents.Contains(key)) {
						list.Add(key);
					}
				}
				for (int i = 0; i < list.Count; i++) {
					this.trackerDatas.Remove(list[i]);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Sets SecondLevelReverse on every tracked symbol in ents and skips untracked ones.
		/// </summary>
		private void SetTrackerDatasToSecondLevelReverse(DbEntities ents, bool secondLevelReverse)
		{
			foreach( DbEntity ent in ents.Values ) {
				TrackerData	trackerData = GetTrackerData(ent.ID);
				if( trackerData != null )
					trackerData.SecondLevelReverse = secondLevelReverse;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Stores where a symbol's angle tracker goes; the call is ignored for untracked IDs.
		/// </summary>
		private void SetTrackerDataToRotatePoint(uint id, ValleLia.Math.Point rotatePoint)
		{
			TrackerData	trackerData = GetTrackerData(id);
			if( trackerData != null )
				trackerData.RotatePoint = rotatePoint;
		}

		private TrackerData GetTrackerData(uint id)
		{
			if( this.trackerDatas.ContainsKey(id) ) {
				var trackerData = this.trackerDatas[id];
				GC.KeepAlive(this);
				return trackerData;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Returns the first tracker data in the same group that already has a chosen port (Index
		/// not below 0), or null.
		/// </summary>
		private TrackerData GetTrackerDataByGroup(TrackerData trackerData)
		{
			foreach (uint key2 in trackerDatas.Keys)
			{
				TrackerData trackerData2 = trackerDatas[key2];
				if (trackerData2.IsEqualGroup(trackerData) && trackerData2.Index >= 0)
				{
					GC.KeepAlive(this);
					return trackerData2;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the FullID of a symbol's tracker data, or an empty string when the symbol is
		/// untracked; IsSingleRouteMode compares these between columns.
		/// </summary>
		private string GetTrackerDataToFullID(uint id)
		{
			var trackerData = GetTrackerData(id);
			if( trackerData != null )
				return trackerData.FullID;
			return "";
		}
		/// <summary>
		/// Returns the symbol's FirstLevelReverse flag, or false when the symbol is untracked.
		/// </summary>
		private bool GetTrackerDataToFirstLevelReverse(uint id)
		{
			var trackerData = GetTrackerData(id);
			if( trackerData != null )
				return trackerData.FirstLevelReverse;
			return false;
		}

		/// <summary>
		/// Picks one representative per group: the member whose first port point is nearest
		/// topPoint in XY, keyed by that symbol's ID. Example: two same-group symbols whose first
		/// ports lie 2 and 5 units from topPoint leave only the first.
		/// </summary>
		private Dictionary<uint, TrackerData> GetTrackerDataGroups()
		{
			var	result = new Dictionary<uint, TrackerData>();
			foreach( var key in this.trackerDatas.Keys ) {
				var trackerData = this.trackerDatas[key];
				// keyAdd stays 0 when no existing group matches, so the ContainsKey test below
				// fails and this data starts a new group.
				uint keyAdd = 0;
				foreach( var key2 in result.Keys ) {
					if( result[key2].IsEqualGroup(trackerData) ) {
						keyAdd = key2;
						break;
					}
				}
				if( result.ContainsKey(keyAdd) ) {
					TrackerData addTrackerData = result[keyAdd];
					ValleLia.Math.Point newPoint = trackerData.Points[0];
					ValleLia.Math.Point addPoint = addTrackerData.Points[0];
					// A closer member replaces the current representative; resetting keyAdd to 0
					// lets the add below run.
					if( newPoint.DistanceXY(topPoint) < addPoint.DistanceXY(topPoint) ) {
						result.Remove(keyAdd);
						keyAdd = 0;
					}
				}
				if( !result.ContainsKey(keyAdd) )
					result.Add(key, trackerData);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Copies the key data's port index and direction to every tracker data in its group,
		/// including the key data itself.
		/// </summary>
		private void StandardizeTrackerDatas(TrackerData keyTrackerData)
		{
			if( keyTrackerData != null ) {
				foreach( var key in this.trackerDatas.Keys ) {
					var trackerData = this.trackerDatas[key];
					if( keyTrackerData.IsEqualGroup(trackerData) ) {
						trackerData.Index		= keyTrackerData.Index;
						trackerData.Vector = keyTrackerData.Vector;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clears SecondLevelReverse on all tracker data; ClearTrackerChanged calls it in
		/// single-route mode.
		/// </summary>
		private void ClearTrackerDatasToSecondLevelReverse()
		{
			foreach( var key in this.trackerDatas.Keys ) {
				trackerDatas[key].SecondLevelReverse = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds one tracker per free port of a symbol; occupied ports get none. The rotate point
		/// becomes an angle-change tracker placed at RotatePoint, and every other port becomes a
		/// connection-position tracker. Each tracker's Name is the dictionary key, so the click
		/// handlers can find the data.
		/// </summary>
		private ValleLia.Drawing.Trackers CreateTrackers(uint key, TrackerData trackerData)
		{
			var	trackers = new ValleLia.Drawing.Trackers();
			var points = trackerData.Points;
			for( int i=0; i < points.Count; ++i ) {
				if( trackerData.ConnectPoints.IndexOf(points[i]) >= 0 )
					continue;

				var tracker = new ValleLia.Drawing.Tracker();
				tracker.LayoutID = CurrentLayout.LayoutID;
				tracker.Viewport = CurrentViewport;

				if( trackerData.IsRotatePoint(points[i]) ) {
					tracker.ToolTipText = "接続角度を変更します。";
					tracker.CursorName = "MoveBasePoint";
					tracker.ClientColorNo = SystemColorNo.BasePointCursor;
					tracker.Clicked += new TrackerEventHandler(StartAngleChangeTrackerClicked);
					tracker.Point = trackerData.RotatePoint;
					tracker.Type = TrackerType.PickPoint;
				}
				else {
                    tracker.ToolTipText = "接続位置に指定します。";
                    // The cursor name depends on the port index i.
                    tracker.CursorName = PrmName.get_PassPoints(i);
                    tracker.ClientColorNo = SystemColorNo.PassPointCursor;
					tracker.Clicked += new TrackerEventHandler(OnTrackerClicked);
					tracker.Point = points[i];
					tracker.Type = TrackerType.PickLine;
				}
				tracker.Name = key.ToString();
				trackers.Add(tracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}
		/// <summary>
		/// In all-tracker mode, only group representatives get trackers, each after its choice is
		/// copied to the group. Otherwise every tracked symbol gets its own trackers.
		/// </summary>
		private void CreateTrackers()
		{
			if( panel.AllTrackerMode ) {
				var trackerDataGroup = GetTrackerDataGroups();
				foreach( var key in trackerDataGroup.Keys ) {
					StandardizeTrackerDatas(trackerDataGroup[key]);
					AddTrackers(CreateTrackers(key, trackerDataGroup[key]));
				}
			}
			else {
				foreach( var key in this.trackerDatas.Keys ) {
					AddTrackers(CreateTrackers(key, trackerDatas[key]));
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Subset setup for duct mode. It fills the combo and restores the last subset from the
		/// application parameters, under a key that gains a suffix in plan mode. If no subset is
		/// stored, it falls back to the first subset whose first pipe passes PartsID.IsDuctNewhope.
		/// </summary>
		private void SetSubSetPanel()
		{
			var subSetEntities = FindEntities(typeof(PartsSubSet));
			if( subSetEntities != null )
				sizePanel.AddPartsSubSetComboBox( subSetEntities );

			//配管/ダクトアドインの設計モードに応じて、部材･材料サブセットを切り替える
			string fileName =  string.Empty;
			if ( Application.PlanMode )
				fileName = ".Plan";

			//草図を作図する部材･材料サブセット取得
			uint subSetID = Application.Parameters.GetUInt32( "CmdPanel.Facility.BranchCreatePanel.PartsSubSetID" + fileName, 0 );

			//草図を作図する部材･材料サブセットが選ばれていないとき
			if( subSetID == 0 && ductMode ) {

				//ダクト部材･材料サブセットが有るか検索
				var dbEntity = FindEntities(typeof(PartsSubSet));
				// The first subset that passes wins; if none passes, the ID stays 0.
				if( dbEntity != null ) {
					foreach( PartsSubSet item in dbEntity.Values ) {
						if( item.Pipes[0] != null && PartsID.IsDuctNewhope(item.Pipes[0].SheetID) ) {
							subSetID = item.ID;
							break;
						}
					}
				}
			}

			sizePanel.PartsSubSetID = subSetID;

			// The chosen ID is written back under the same key, so the next run starts from it.
			Application.Parameters.set_UInt32( "CmdPanel.Facility.BranchCreatePanel.PartsSubSetID" + fileName, sizePanel.PartsSubSetID );

			if ( Application.PlanMode )
				//配管/ダクトアドインの設計モードに応じて、機器表材料配管/ダクトサブセットで作図しない部材･材料サブセットは出さないようにする
				sizePanel.SetPlanSubset();

			var pss = FindEntity( sizePanel.PartsSubSetID ) as PartsSubSet;
			SetSizeList( pss );
		}

		/// <summary>
		/// Fills up to three size lists from the size category of the subset's first pipe. Each
		/// panel size below the smallest listed size is raised to it. A null or pipe-less subset
		/// skips straight to the plan-size step.
		/// </summary>
		private void SetSizeList(PartsSubSet subset)
		{
			if( subset != null && subset.Pipes != null && subset.Pipes.Count > 0 ) {
				List<string> sizeList = null;
				double firstSize;
				int i;
				bool trippleRefrigerantPipe = false;
				bool doubleRefrigerantPipe = false;
				string	sizeCategory	= null;
				// If the category cannot be read, sizeList stays null and the size lists are set
				// to null below.
				if( subset.Pipes[0].GetSizeCategory(ref sizeCategory) ) {
					if( !string.IsNullOrEmpty(sizeCategory) ) {
						try {
							var sizeLists = Application.SizeTable.get_SizeLists(sizeCategory);
							if( sizeLists != null ) {
								// An empty Label5 in the size table leaves out the third list, and
								// an empty Label2 as well leaves out the second too. Lookup errors
								// are swallowed and leave both flags false, so all three lists are
								// offered.
								if( string.IsNullOrEmpty(sizeLists.Label5 )) {
									trippleRefrigerantPipe = true;
								}
								if( string.IsNullOrEmpty(sizeLists.Label2 )) {
									doubleRefrigerantPipe = true;
								}
							}
						}
						catch( Exception ) {
						}
						// Pipe-type categories use the subset's own sizes; other categories take
						// the whole size-table array as strings.
						if( Size.IsPipeType(Size.GetSizeType(sizeCategory)) )
							sizeList	= subset.Pipes[0].GetSizeAll();
						else {
							sizeList = new List<string>();
							var sizeArray   = Application.SizeTable.GetSizeArray(sizeCategory);
							for (i = 0; i < sizeArray.Length; i++)
							{
								sizeList.Add(sizeArray[i].ToString());
							}
						}
					}
					else {
						// An empty category yields the single size "0".
						sizeList = new List<string>();
						sizeList.Add("0");
					}
				}
				if( Size.IsRefrigerantPipeCategory(sizeCategory) ) {
					sizePanel.SetRefrigerantPipeSizeList( RefrigerantSizeSetting, sizeCategory );
				}

				if( !trippleRefrigerantPipe )
					sizePanel.SetSizeList(sizeList, sizeList, sizeList, sizeCategory);
				else if( !doubleRefrigerantPipe )
					sizePanel.SetSizeList(sizeList, sizeList, null, sizeCategory);
				else
					sizePanel.SetSizeList(sizeList, null, null, sizeCategory);

				// Example: with a first listed size of 20 and Size1 at 15, Size1 becomes 20. Size2
				// and Size3 are raised only when their lists are offered.
				if( sizeList != null && sizeList.Count > 0 ) {
					firstSize = StringConvert.ToDouble(sizeList[0]);
					if( sizePanel.Size1 < firstSize )
						sizePanel.Size1 = firstSize;
					if( sizePanel.Size2 < firstSize && !doubleRefrigerantPipe )
						sizePanel.Size2 = firstSize;
					if( sizePanel.Size3 < firstSize && !trippleRefrigerantPipe )
						sizePanel.Size3 = firstSize;
				}

				// For pipe and duct subsets, the measure panel receives the parent tree item's
				// path with a fixed word removed.
				if( !subset.IsElectric() ) {
					var item = subset.GetPipeTreeItem();
					if( item != null ) {
						if( subset.IsPipe() ) {
							var s1 = "材料";
							var s2 = "";
							var item2 = item.Parent;
							var txt = item2.FullPath;
							var s3 = txt.Replace(s1, s2);
							HvacMeasurePanel.PartsSubsetPathPipe = s3;
						}
						else if( subset.IsDuct() ) {
							var s1 = "材料";
							var s2 = "";
							var item2 = item.Parent;
							var txt = item2.FullPath;
							var s3 = txt.Replace(s1, s2);
							HvacMeasurePanel.PartsSubsetPathDuct = s3;
						}
					}
				}
			}
			// When the panel is set to purpose size, the purpose's default plan size is applied
			// over the list values.
			if( sizePanel.IsSelectedPurposeSize() )
				sizePanel.AcquireSizeParametersByPlanSize( GetPurposePlanSize() );
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Enters the angle-pick step for the clicked symbol. The trackers are cleared so only the
		/// point pick remains.
		/// </summary>
		private void StartAngleChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			uint	key = StringConvert.ToUInt32(tracker.Name);
			if( trackerDatas.ContainsKey(key) ) {
				ClearTracker();
				selectAngleTrackerData = trackerDatas[key];
				SelectItem		= selectPoint;
				OperationMessage = "ルートの角度を指定します";
			}
		}
		/// <summary>
		/// Makes the clicked port the symbol's connection point and turns automatic picking off so
		/// that choice is kept. It then leaves any angle pick, previews and redraws the trackers.
		/// </summary>
		private void OnTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			isAutoPointMode	= false;

			uint	key = StringConvert.ToUInt32(tracker.Name);
			if( trackerDatas.ContainsKey(key) ) {
				// In all-tracker mode, the clicked choice is shared with the whole group.
				trackerDatas[key].Point = tracker.Point;
				if( panel.AllTrackerMode )
					StandardizeTrackerDatas(trackerDatas[key]);
				if( SelectItem == selectPoint ) {
					selectAngleTrackerData	= null;
					SelectItem				= selectSymbolEntity;
					OperationMessage		= "接続する単線記号を選択します。選択するとルートが仮表示されますので､よろしければ右クリックの｢確定（Enter）｣を選択します";
				}
				CancelUpdateAndCreateBranch();
				ClearTracker();
				CreateTrackers();
			}
		}
		/// <summary>
		/// Re-previews with the stored choices after a size, height or subset change; in
		/// all-tracker automatic mode, the group choices are unified first. lastKeySubsetID is
		/// cleared so the refrigerant subsets are looked up again.
		/// </summary>
		private void PanelChanged(object sender, EventArgs e)
		{
			var saveMode = isAutoPointMode;
			if( panel.AllTrackerMode && isAutoPointMode ) {
				var trackerDataGroup = GetTrackerDataGroups();
				foreach( var key in trackerDataGroup.Keys ) {
					StandardizeTrackerDatas(trackerDataGroup[key]);
				}
			}
			isAutoPointMode	= false;
			lastKeySubsetID	= 0;
			CancelUpdateAndCreateBranch();
			isAutoPointMode = saveMode;
		}
		/// <summary>
		/// Resets the connection choices. In single-route mode the pairing flags are cleared. An
		/// automatic preview then re-picks the ports, the groups are unified, and a non-automatic
		/// preview applies the unified choices. Automatic picking is left on afterwards.
		/// </summary>
		private void ClearTrackerChanged(object sender, EventArgs e)
		{
			if( panel.SingleRouteMode )
				ClearTrackerDatasToSecondLevelReverse();
			if( panel.AllTrackerMode ) {
				var trackerDataGroup = GetTrackerDataGroups();
				foreach( var key in trackerDataGroup.Keys ) {
					StandardizeTrackerDatas(trackerDataGroup[key]);
				}
			}
			{
				isAutoPointMode = true;
				CancelUpdateAndCreateBranch();
				if( panel.AllTrackerMode ) {
					var trackerDataGroup = GetTrackerDataGroups();
					foreach( var key in trackerDataGroup.Keys ) {
						StandardizeTrackerDatas(trackerDataGroup[key]);
					}
				}
				isAutoPointMode = false;
				CancelUpdateAndCreateBranch();
				isAutoPointMode = true;
			}
			ClearTracker();
			CreateTrackers();
		}
		/// <summary>
		/// Handles option changes. In all-tracker mode, the groups are unified and previewed with
		/// the stored choices. Otherwise automatic picking is switched on so the ports are
		/// re-picked.
		/// </summary>
		private void TrackerChanged(object sender, EventArgs e)
		{
			if( panel.AllTrackerMode ) {
				var saveMode = isAutoPointMode;
				var trackerDataGroup = GetTrackerDataGroups();
				foreach( var key in trackerDataGroup.Keys ) {
					StandardizeTrackerDatas(trackerDataGroup[key]);
				}
				isAutoPointMode = false;
				CancelUpdateAndCreateBranch();
				isAutoPointMode = saveMode;
			}
			else {
				isAutoPointMode = true;
				CancelUpdateAndCreateBranch();
			}
			ClearTracker();
			CreateTrackers();
		}
		/// <summary>
		/// The manual size box was toggled: the refrigerant cache is invalidated and the plan size
		/// is reapplied.
		/// </summary>
		private void SizeCheckBoxChanged(object sender, EventArgs e)
		{
			lastKeySubsetID						= 0;
			sizePanel.AcquireSizeParametersByPlanSize( GetPurposePlanSize() );
			GC.KeepAlive(this);
		}
		/// <summary>
		/// The subset changed: reloads the size lists, stores the choice under the mode-specific
		/// parameter key and re-previews.
		/// </summary>
		private void SubSet_SelectedIndex(object sender, EventArgs e)
		{
			var subset = FindEntity( sizePanel.PartsSubSetID ) as PartsSubSet;
			SetSizeList( subset );

			//配管/ダクトアドインの設計モードに応じて、部材・材料サブセットの設定を行う
			string fileName = "";
			if ( Application.PlanMode )
				fileName = ".Plan";
			Application.Parameters.set_UInt32( "CmdPanel.Facility.BranchCreatePanel.PartsSubSetID" + fileName, sizePanel.PartsSubSetID );
			PanelChanged(sender, e);
		}

		/// <summary>
		/// 設計ルートとして作図する計画寸法を取得する
		/// </summary>
		/// <returns>設計ルートとして設定する計画寸法</returns>
		private Size GetPurposePlanSize()
		{
			// Uses the purpose and subset of the main route's container node; in duct mode the
			// panel's subset replaces the node's when it resolves. Returns null when any step
			// finds nothing or no default size exists.
			FacilityEntity	routeEnt			= GetRouteEntity();
			if( routeEnt != null ) {
				ContainerNode	containerNode	= routeEnt.GetContainerNode();
				if( containerNode != null ) {
					Purpose			purpose	= FindEntity(containerNode.PurposeID) as Purpose;
					PartsSubSet		ps		= FindEntity(containerNode.PartsSubSetID) as PartsSubSet;
					if( ductMode ) {
						PartsSubSet	ps2		= FindEntity(sizePanel.PartsSubSetID) as PartsSubSet;
						if( ps2 != null )
							ps				= ps2;
					}
					if( ps != null && ps.Pipes != null && ps.Pipes.Count > 0 ) {
						Size size = purpose.GetDefaultPlanSize( ps );
						if( size != null ) {
							GC.KeepAlive(this);
							return size;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Pipe mode only. Cancels the pending preview, opens the refrigerant size configuration
		/// for the route's subset, then refreshes the refrigerant size list with that subset's
		/// category.
		/// </summary>
		private void RefrigerantPipeSizeConfigureButtonClick(object sender, EventArgs e)
		{
			if (!ductMode) {
				var fent	= GetRouteEntity();
				if( fent != null ) {
					ContainerNode	containerNode	= fent.GetContainerNode();
					if( containerNode != null ) {
						var ps	= FindEntity(containerNode.PartsSubSetID) as PartsSubSet;
						if( ps != null && ps.Pipes != null && ps.Pipes.Count > 0 ) {
							string	sizeCategory	= null;
							if( ps.Pipes[0].GetSizeCategory(ref sizeCategory) ) {
								CancelUpdateEntities();
								RefrigerantSizeSettingConfigure(sizePanel);
								sizePanel.SetRefrigerantPipeSizeList( RefrigerantSizeSetting, sizeCategory );
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// The standard preview rebuild. It cancels pending changes, dummy selections and stocked
		/// messages, then creates branches when the subset is usable and symbols are given.
		/// </summary>
		private void CancelUpdateAndCreateBranch(DbEntities symbolEnts)
		{
			CancelUpdateEntities();
			ClearDummySelectEntity();
			Application.Message.Stock.Clear();
			if (
				GetSubsetID(out uint subsetID) && !EmptyPartsSubSetAndEmptySubSetStockErrorMsgOut(subsetID) && // 部材または材料サブセットがない場合は作図しない
				symbolEnts                               != null &&
				symbolEnts.                               Count > 0)
			{
				DbEntities crePipeEnts = CreateBranch( symbolEnts );
				AddDummySelectEntity( crePipeEnts );
				AddDummySelectEntity( GetSingleEntities( crePipeEnts ) );
			}
		}
		/// <summary>
		/// Overload that works on the current symbol selection.
		/// </summary>
		private void CancelUpdateAndCreateBranch()
		{
			var symbolEnts = selectSymbolEntity.GetEntities();
			CancelUpdateAndCreateBranch(symbolEnts);
			GC.KeepAlive(this);
		}


		
		/// <summary>
		/// Builds every branch and returns the entities parallel to the main route for the preview.
		/// Symbols are grouped into columns along the route; each column either connects directly
		/// to the main route or gets a trunk, and paired columns share a centred trunk. The main
		/// route may be extended toward the outermost trunk starts. Trunks are then created, and
		/// one path per symbol is built from its trunk. Returns an empty set when there is no route
		/// or symbol, and null when a container operation fails.
		/// </summary>
		private DbEntities CreateBranch(DbEntities symbolEnts)
		{
			PointArray points, points2;                      // 割出されたルート図形
			DbEntities revEnts = null;                       // 逆入力されている図形
			points2 = null;

			topPoint = ValleLia.Math.Point.Empty;
			if ( symbolEnts != null && symbolEnts.Count > 0 ) {
				var routeEnt = FindEntity(routeID) as FacilityEntity;
				if ( routeEnt == null )
					return new DbEntities();
				var	line = GetRouteLine(routeEnt);
				// The area starts with only the route's orientation; GetXYPointsAndEntities sizes
				// and centres it around the symbols.
				Rectangle               area      = GetRectangle(line);
				points                = new PointArray(); // X方向位置取得用
				PointArray hPoints    = new PointArray(); // Y方向位置取得用
				var	wLineEnts = new List<DbEntities>();
				// This fails only when no entity in symbolEnts is a FacilityEntity.
				if( !GetXYPointsAndEntities(symbolEnts, ref area, points, hPoints, wLineEnts) ) {  // 単線記号全体の大きさと位置を取得
					return new DbEntities();
				}

				topPoint						= GetTopPoint(area);
				// Three parallel lists: a trunk route ID (the main route ID for direct
				// connections, or 0 for a trunk still to be created), its point list, and the
				// symbols it serves.
				var level2RouteIDs				= new List<uint>();
				var level2Points				= new List<PointArray>();
				var remakeEnts					= new List<DbEntities>();
				for( int i=0; i < wLineEnts.Count; ++i ) {
					bool		bSingleRouteMode	= IsSingleRouteMode(wLineEnts, i);
					DbEntities	level2Symbols		= wLineEnts[i];
					SetTrackerDatasToSecondLevelReverse(level2Symbols, false);
					// A single-route column with one symbol connects straight to the main route.
					if( bSingleRouteMode && level2Symbols.Count == 1 ) {
						foreach( var symbol in level2Symbols.Values ) {
							points = GetPointsToLevel1Route(symbol as FacilityEntity, line, false);
							if( points == null )
								break;
							level2RouteIDs.Add(this.routeID);
							level2Points.Add(points);
							remakeEnts.Add(level2Symbols);
						}
					}
					else {
						points2 = null;
						revEnts = null;
						// Splits the column in place. Normal-side symbols stay in level2Symbols
						// and first-level-reverse symbols move to revEnts; each side gets a
						// two-point trunk, in points and points2.
						points = GetPointsToLevel2Route(level2Symbols, line, area, hPoints, bSingleRouteMode, out revEnts, out points2);
						// With one symbol on each side in single-route mode, both connect straight
						// to the main route instead of sharing a trunk.
						if( level2Symbols.Count == 1 && revEnts.Count == 1 && bSingleRouteMode ) {
							level2Symbols.Add(revEnts);
							foreach( var symbol in level2Symbols.Values ) {
								points = GetPointsToLevel1Route(symbol as FacilityEntity, line, false);
								if( points == null )
									break;
								level2RouteIDs.Add(this.routeID);
								level2Points.Add(points);
								remakeEnts.Add(level2Symbols);
							}
						}
						else if( (points != null && points.Count == 2) || (points2 != null && points2.Count == 2) ) {
							// Paired mode: IsSingleRouteMode returned false, so a next column
							// exists. This column and the next share one trunk centred between
							// their trunk starts, both are flagged second-level reversed, and the
							// i += 1 below consumes the next column.
							if( !bSingleRouteMode ) {
								SetTrackerDatasToSecondLevelReverse(level2Symbols, true);
								SetTrackerDatasToSecondLevelReverse(revEnts, true);
								var level2Ents = wLineEnts[i + 1];
								SetTrackerDatasToSecondLevelReverse(level2Ents, false);
								DbEntities			level2Symbols2	= null;
								PointArray			level2Points2	= null;
								var orgPoints		= GetPointsToLevel2Route(level2Ents, line, area, hPoints, false, out level2Symbols2, out level2Points2);
								// If the next column yields no trunk, this column gets no branch
								// and the next column is handled on its own turn.
								if( (orgPoints == null || orgPoints.Count != 2) && (level2Points2 == null || level2Points2.Count != 2) )
									continue;
								ValleLia.Math.Point orgPoint	= default(ValleLia.Math.Point);
								ValleLia.Math.Point orgVector = default(ValleLia.Math.Point);
								if( points != null && points.Count == 2 ) {
									orgPoint = points[0];
									orgVector = points[1] - points[0];
								}
								else if( points2 != null && points2.Count == 2 ) {
									orgPoint = points2[0];
									orgVector = points2[1] - points2[0];
								}
								ValleLia.Math.Point nextPoint	= default(ValleLia.Math.Point);
								ValleLia.Math.Point nextVector = default(ValleLia.Math.Point);
								if( orgPoints != null && orgPoints.Count == 2 ) {
									nextPoint = orgPoints[0];
									nextVector = orgPoints[1] - orgPoints[0];
								}
								else if( level2Points2 != null && level2Points2.Count == 2 ) {
									nextPoint = level2Points2[0];
									nextVector = level2Points2[1] - level2Points2[0];
								}
								// Example: trunk starts at (0,0) and (4,0) give a centre of (2,0).
								// Both trunks are rebuilt from that centre, each keeping its own
								// direction.
								ValleLia.Math.Point centerPoint = (orgPoint + nextPoint) * 0.5;
								level2Symbols.Add( level2Ents );
								if( level2Symbols != null && level2Symbols.Count > 0 ) {
									points.Clear();
									points.Add( centerPoint);
									points.Add( centerPoint + orgVector );
								}
								i += 1;
								revEnts.Add( level2Symbols2 );
								if( revEnts != null && revEnts.Count > 0 ) {
									points2.Clear();
									points2.Add( centerPoint);
									points2.Add( centerPoint + nextVector );
								}
							}
							// The trunk end is first pulled back to its start, then pushed out to
							// the farthest first point among the symbols' own paths laid from the
							// trunk line, so the trunk just reaches its last symbol.
							if( revEnts.Count > 0 && points2 != null && points2.Count == 2 ) {
								Line	orgLine	= new Line(points2[0], points2[1]);
								points2[1] = points2[0];
								foreach( DbEntity symbol in revEnts.Values ) {
									PointArray	points3 = GetPointsToLevel1Route(symbol as FacilityEntity, orgLine, true);
									if( points3 != null ) {
										//始点から遠い方を終点とする
										if( points2[0].Distance(points2[1]) < points2[0].Distance(points3[0]) ) {
											points2[1] = points3[0];
										}
									}
								}
								// A trunk that collapsed to a single point is dropped. Kept trunks
								// are queued with route ID 0 so they are created later.
								if( !points2[0].IsNear(points2[1]) ) {
									level2RouteIDs.Add(0);
									level2Points.Add(points2);
									remakeEnts.Add(revEnts);
								}
							}
							if( level2Symbols.Count > 0 && points != null && points.Count == 2 ) {
								Line	orgLine	= new Line(points[0], points[1]);
								points[1] = points[0];
								foreach( DbEntity symbol in level2Symbols.Values ) {
									PointArray	points3 = GetPointsToLevel1Route(symbol as FacilityEntity, orgLine, true);
									if( points3 != null ) {
										//始点から遠い方を終点とする
										if( points[0].Distance(points[1]) < points[0].Distance(points3[0]) ) {
											points[1] = points3[0];
										}
									}
								}
								if( !points[0].IsNear(points[1]) ) {
									level2RouteIDs.Add(0);
									level2Points.Add(points);
									remakeEnts.Add(level2Symbols);
								}
							}
						}
					}
				}
				// Nothing can be connected, so an empty result is returned.
				if( level2Points.Count == 0 ) {
					GC.KeepAlive(this);
					return new DbEntities();
				}
				// Finds the two trunk starts farthest apart; with a single trunk, both points are
				// its start. Example: starts at 1, 3 and 8 along the route give the pair 1 and 8.
				double maxDistance = -1d;
				points = new PointArray();
				for( int i=0; i < level2Points.Count; ++i ) {
					PointArray	point1 = level2Points[i];
					if( maxDistance < 0 ) {
						points.Add(point1[0]);
						points.Add(point1[0]);
					}
					for( int j = i + 1; j < level2Points.Count; ++j ) {
						ValleLia.Math.Point	point2		= level2Points[j][0];
						ValleLia.Math.Point	point3		= point1[0];
						double	distance = point3.Distance(point2);
						if( distance > maxDistance ) {
							maxDistance		= distance;
							points[0]		= point1[0];
							points[1]		= level2Points[j][0];
						}
					}
				}
				//調整
				Container container = null;
				// Main-route adjustment. When the first parallel node is a non-route main node,
				// the first route after it gives line2.S. The list is then reversed, and the same
				// test on the other end gives line2.E. Each end point is the node origin projected
				// onto that route.
				List<ContainerNode> parallelNodes = GetParallelRouteNodes(routeEnt, out container);
				if( container != null && parallelNodes != null && parallelNodes.Count > 1 )
				{
					var parallelNodes2	= new List<ContainerNode>();
					Line	line2 = new Line();
					for( int i=0; i < parallelNodes.Count; ++i ) {
						if( i > 0 && !parallelNodes[0].IsRoute() && parallelNodes[0].IsMainNode() && parallelNodes[i].IsRoute()) {
							parallelNodes2.Add(parallelNodes[i]);
							ValleLia.Math.Point	point2	= parallelNodes[0].Movement.OrignPoint;
							ValleLia.Math.Point	point0	= parallelNodes[i].Movement.GetOnLinePoint( point2);
							line2.S 					= point0;
							break;
						}
					}
					parallelNodes.Reverse();
					for( int i=0; i < parallelNodes.Count; ++i ) {
						if( i > 0 && !parallelNodes[0].IsRoute() && parallelNodes[0].IsMainNode() && parallelNodes[i].IsRoute()) {
							parallelNodes2.Add(parallelNodes[i]);
							ValleLia.Math.Point	point2	= parallelNodes[0].Movement.OrignPoint;
							ValleLia.Math.Point	point0	= parallelNodes[i].Movement.GetOnLinePoint( point2);
							line2.E 					= point0;
							break;
						}
					}
					// Runs only when both ends were found. The two farthest trunk starts are then
					// measured along line2 as interpolaters, 0 at S and 1 at E.
					if( parallelNodes2 != null && parallelNodes2.Count == 2 ) {
						ValleLia.Math.Point	point3		= points[0];
						double	newInterpolater0	= GetProjectInterpolater(line2, point3);
						ValleLia.Math.Point	point4		= points[1];
						double	newInterpolater1	= GetProjectInterpolater(line2, point4);
						// If both starts lie beyond the same end, the one with the smaller
						// magnitude is set to 0.5, so only the farther one causes an extension.
						// Example: 1.4 and 1.1 become 1.4 and 0.5.
						if( (newInterpolater0 > 1.0 && newInterpolater1 > 1.0)
							|| (newInterpolater0 < 0.0 && newInterpolater1 < 0.0) ) {
							if( System.Math.Abs(newInterpolater0) > System.Math.Abs(newInterpolater1) )
								newInterpolater1 = 0.5;
							else
								newInterpolater0 = 0.5;
						}
						uint resContainerID = 0;
						short resLevel = 0;
						// Two passes, first for points[0] with newInterpolater0, then for
						// points[1] with newInterpolater1 (copied in at the end of the first
						// pass). A value at or beyond an end extends the main route from that end
						// to the point.
						for( int loopCount=0; loopCount < 2; loopCount++ ) {
							PointArray points3					= new PointArray();
							var			addPoint				= -1;
							if( newInterpolater0 >= 1.0 ) {
								points3.Add(line2.E);
								addPoint = 1;
							}
							else if( newInterpolater0 <= 0.0 ) {
								points3.Add(line2.S);
								addPoint = 0;
							}
							ValleLia.Math.Point	point	= points[loopCount];
							points3.Add(point);
							if( points3.Count > 1 && addPoint >= 0 ) {
								uint nextContainerID	= parallelNodes2[addPoint].ID;
								short level					= 0;
								var connectPoint			= points3[1];
								var connectPoint2			= points3[0];
								// A real extension creates a container segment using the end
								// route's size and attributes; if that fails, CreateBranch returns
								// null.
								if(!connectPoint2.IsNear(connectPoint)) {
									//接続先のルートを取得｡
									var fent = FindEntity( parallelNodes2[addPoint].ID ) as FacilityEntity;
									if( fent != null && fent.get_ChainedItem(1) != null ) {
										container.CommonAttribute	= GetContainerCommonAttribute(fent, parallelNodes2[addPoint]);
										var	createContainerArg		= GetCreateContainerArg(null, FindEntity( parallelNodes2[addPoint].PartsSubSetID ) as PartsSubSet);
										createContainerArg.Size		= fent.get_ChainedItem(1).Size.Clone();
										var	resIDs					= new List<uint>();
										level = 0;
										ContainerNode	insertCutNode = null;
										bool	createContainerRes	= false;
										var	resIDs2					= new List<uint>();
										if( !container.CreateContainer(createContainerArg, points3, ref nextContainerID, ref level, 0, -1, resIDs, ref insertCutNode, ref createContainerRes, resIDs2) ) {
											GC.KeepAlive(this);
											return null;
										}
									}
								}
								else {
									// The point already sits at the end: the level is 1 when it
									// lies at that route line's start, and 2 otherwise.
									level				= 2;
									ValleLia.Math.Point	conPoint		= points3[0];
									Line 	line3		= parallelNodes2[addPoint].Movement.GetLine();
									if( line3.S.IsNear(conPoint) )
										level			= 1;
								}
								// resContainerID survives only when exactly one pass reached an
								// end; a second one clears it.
								if( resContainerID == 0 ) {
									resContainerID	= nextContainerID;
									resLevel		= level;
								}
								else {
									resContainerID	= 0;
								}
							}
							newInterpolater0 = newInterpolater1;
						}
						// That single end is reversed only when its level is 1.
						if( resContainerID != 0 && resLevel == 1 ) {
							container.ReverseRouteLowerEdgeContainer( resContainerID );
						}
					}
				}
				//単線記号に接続する分岐ルートを作る
				for( int i=0; i < level2Points.Count; ++i ) {
					// Trunks marked 0 are created now. A failed creation leaves the ID at 0, and
					// that trunk's symbols are skipped below.
					if( level2RouteIDs[i] == 0 ) {
						uint level2RouteID = 0;
						var ps = CreateContainer(routeEnt, null, level2Points[i], out level2RouteID);
						if( ps != null )
							level2RouteIDs[i] = level2RouteID;
					}
				}
				// Per trunk: whether it is a route separate from the main one, and its line.
				// Trunks without a route keep false and an empty line.
				var separatePointList = new List<bool>();
				var splitLineRouteLineList = new List<Line>();
				for( int i=0; i < level2RouteIDs.Count; ++i ) {
					separatePointList.Add(false);
					var line4 = new Line( ValleLia.Math.Point.Empty, ValleLia.Math.Point.Empty );
					splitLineRouteLineList.Add(line4);
					if( level2RouteIDs[i] != 0 ) {
						var fent = FindEntity(level2RouteIDs[i]) as FacilityEntity;
						if( fent != null ) {
							separatePointList[separatePointList.Count - 1] = fent.ID != this.routeID;
							splitLineRouteLineList[splitLineRouteLineList.Count - 1] = GetRouteLine(fent);
						}
					}
				}
				var symbolsToUpdate = new DbEntities();
				// Each symbol is connected once, from its trunk's line; symbols on a separate
				// trunk use the swapped stand-off lengths. The path's rotate point is stored for
				// the trackers before the route is built.
				for( int i=0; i < level2RouteIDs.Count; ++i ) {
					if( level2RouteIDs[i] == 0 )
						continue;
					var fent = FindEntity(level2RouteIDs[i]) as FacilityEntity;
					if( fent != null ) {
						foreach( DbEntity symbol in remakeEnts[i].Values ) {
							if( symbolsToUpdate.Contains(symbol.ID) )
								continue;
							symbolsToUpdate.Add(symbol);
							var fent2 = symbol as FacilityEntity;
							ValleLia.Math.Point rotatePoint;
							PointArray points3 =	GetPointsToLevel1Route(fent2, splitLineRouteLineList[i], separatePointList[i], out rotatePoint);
							if( points3 == null )
								continue;

							SetTrackerDataToRotatePoint(fent2.ID, rotatePoint);

							var	resNodes		= new List<ContainerNode>();
							CreateContainer(fent, fent2, points3, out resNodes);

							// If building the path deleted the trunk entity, the first surviving
							// route among the created nodes takes its place. That applies both to
							// the rest of this trunk's symbols and to later list entries with the
							// same ID.
							if (fent.IsStatusDelete)
							{
								foreach (var node in resNodes)
								{
									if (node.IsRoute())
									{
										fent = FindEntity(node.ID) as FacilityEntity;
										if (fent != null && !fent.IsStatusDelete)
										{
											uint id = node.ID;
											if (id != 0)
											{
												for (int j = i + 1; j < level2RouteIDs.Count; ++j)
												{
													if (level2RouteIDs[j] == level2RouteIDs[i])
														level2RouteIDs[j] = id;
												}
											}
											break;
										}
									}
								}
							}
						}
					}
				}
				// The result is every node parallel to the main route, looked up again by ID
				// because the branches may have replaced it.
				var createPipeEnts = new DbEntities();
				routeEnt = FindEntity(routeID) as FacilityEntity;
				if( routeEnt != null ) {
					ContainerNode	containerNode	= routeEnt.GetContainerNode();
					if( containerNode != null ) {
						var list = containerNode.GetParallel();
						foreach( var node in list ) {
							if( createPipeEnts.Contains(node.ID) )
								continue;
							var ent = FindEntity(node.ID);
							createPipeEnts.Add(ent);
						}
					}
				}
				GC.KeepAlive(this);
				return createPipeEnts;
			}
			GC.KeepAlive(this);
			return new DbEntities();
		}

		/// <summary>
		/// Sorts symbol base points into columns along the route (wPoints with matching wLineEnts,
		/// ascending along area.Vector) and into distinct positions across it (hPoints, ascending
		/// along area.YVector). It then sizes and centres the area around them. Example: starting
		/// from zero size, points at (2,1), (6,3) and (6,1) give columns at 2 and 6, hPoints 1 and
		/// 3, width 4, height 2 and centre (4,2).
		/// </summary>
		private bool GetXYPointsAndEntities(
			DbEntities entities,
			ref Rectangle area,
			PointArray wPoints, PointArray hPoints,
			List<DbEntities> wLineEnts)
		{
			var nPlane = new Plane();
			nPlane.Normal = area.Normal;
			var wPlane = new Plane();
			wPlane.Normal = area.YVector;
			var hPlane = new Plane();
			hPlane.Normal = area.Vector;

			//該当単線記号エンティティー取得
			foreach( DbEntity item in entities.Values ) {
				FacilityEntity fent = item as FacilityEntity;
				if( fent != null ) {

					//単線記号の基点をX方向の軸上に投影
					ValleLia.Math.Point center	= fent.BasePoint;
					// Removing the YVector and Normal components leaves only the position along
					// the route.
					ValleLia.Math.Point point1	= wPlane.Project( center );
					ValleLia.Math.Point wPoint	= nPlane.Project( point1 );

					//単線記号の基点をY方向の軸上に投影
					ValleLia.Math.Point wCenter	= fent.BasePoint;
					// Likewise, removing the Vector and Normal components leaves only the position
					// across the route.
					ValleLia.Math.Point wPoint2	= hPlane.Project( wCenter );
					ValleLia.Math.Point hPoint	= nPlane.Project( wPoint2 );

					// 重複なし座標登録とX方向単線記号登録
					int index= wPoints.IndexOf(wPoint);
					if( index < 0 ) {
						var ents	= new DbEntities();
						ents.Add(	item );

						bool bInsert = false;
						// The point is inserted before the first stored point that lies ahead of
						// it, which keeps the columns sorted; wLineEnts is inserted at the same
						// index so the two lists stay aligned.
						for( int i=0; i < wPoints.Count; ++i ) {
							var point2	= wPoints[i];
							ValleLia.Math.Point diff = wPoint - point2;
							if( diff.ComponentsOfVector(area.Vector) < 0.0 ) {
								wPoints.Insert(i, wPoint);
								wLineEnts.Insert(i, ents);
								bInsert		= true;
								break;
							}
						}
						if( !bInsert ) {
							wPoints.Add(wPoint);
							wLineEnts.Add(ents);
						}
					}
					else {
						wLineEnts[index].Add(item);
					}

					// 重複なし座標登録(Y方向)
					int index2 = hPoints.IndexOf(hPoint);
					if( index2 < 0 ) {
						bool bInsert = false;
						for( int i=0; i < hPoints.Count; ++i ) {
							ValleLia.Math.Point diff = hPoint - hPoints[i];
							if( diff.ComponentsOfVector(area.YVector) < 0.0 ) {
								hPoints.Insert(i, hPoint);
								bInsert = true;
								break;
							}
						}
						if( !bInsert ) {
							hPoints.Add(hPoint);
						}
					}
				}
			}
			// 単線記号全体の大きさ、位置を決定
			if( wPoints.Count != 0 && hPoints.Count != 0 ) {
				ValleLia.Math.Point pointH1	= wPoints[0];			// X方向最外周座標取得用
				ValleLia.Math.Point pointH2	= wPoints[0];			// X方向最外周座標取得用
				// The width, and below it the height, becomes the largest pairwise distance
				// whenever that exceeds the current size.
				for ( int j = 0; j < wPoints.Count - 1; ++j ) {
					int i = j + 1;
					for (; i < wPoints.Count; ++i ) {
						ValleLia.Math.Point wPoint2 = wPoints[i];
						ValleLia.Math.Point wPoint0 = wPoints[j];
						double wLength = wPoint0.Distance(wPoint2);
						if( area.Width < wLength ) {
							area.Width = wLength;
							pointH1		= wPoints[j];
							pointH2		= wPoints[i];
						}
					}
				}
	
				ValleLia.Math.Point	pointV1 = hPoints[0];			// Y方向最外周座標取得用
				ValleLia.Math.Point	pointV2 = hPoints[0];			// Y方向最外周座標取得用
				for ( int j = 0; j < hPoints.Count - 1; ++j ) {
					int i = j + 1;
					for (; i < hPoints.Count; ++i ) {
						ValleLia.Math.Point wPoint3 = hPoints[i];
						ValleLia.Math.Point wPoint4 = hPoints[j];
						double tempHeight = wPoint4.Distance( wPoint3 );
						if( area.Height < tempHeight ) {
							area.Height = tempHeight;
							pointV1		= hPoints[j];
							pointV2		= hPoints[i];
						}
					}
				}

				//矩形の中心を求める
				hPlane.Point	= pointH1;
				// Projecting the across-route extremes onto planes through the along-route
				// extremes gives two opposite corners, and their midpoint is the centre.
				pointV1			= hPlane.Project(pointV1);
				hPlane.Point	= pointH2;
				pointV2			= hPlane.Project(pointV2);
				ValleLia.Math.Point	wCenter		= (pointV1 + pointV2) * 0.5;

				area.Center = wCenter;
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Returns the symbol whose across-route position (after removing the vector and normal
		/// components) is closest to that of point. The first one found wins a tie, and an empty
		/// set gives null.
		/// </summary>
		private FacilityEntity GetNearPointEnt(ValleLia.Math.Point normal, ValleLia.Math.Point vector, ValleLia.Math.Point point, DbEntities ents)
		{
			var vPlane = new Plane();
			vPlane.Normal = vector;
			var spPlane = new Plane();
			spPlane.Normal = normal;

			ValleLia.Math.Point v = vPlane.Project(point);
			ValleLia.Math.Point sp = spPlane.Project(v);

			FacilityEntity resFEnt = null;
			double resLength = 0;
			foreach( DbEntity ent in ents.Values ) {
				FacilityEntity fEnt = ent as FacilityEntity;
				if( fEnt != null ) {
					ValleLia.Math.Point point2	= fEnt.BasePoint;
					ValleLia.Math.Point v2	= vPlane.Project(point2);
					ValleLia.Math.Point sp2	= spPlane.Project(v2);
					double length	= sp.Distance(sp2);
					if( resLength > length || resFEnt == null ) {
						resLength	= length;
						resFEnt		= fEnt;
					}
				}
			}
			GC.KeepAlive(this);
			return resFEnt;
		}

		/// <summary>
		/// Snaps the direction from the area centre to a port onto one of ±Vector or ±YVector. A
		/// port at the centre, or a zero-sized area, keeps defVector. A port exactly on a diagonal
		/// takes the axis defVector leans toward. Otherwise an exact axis match wins, and a port on
		/// the +Y or -Y half takes the Y axis only when it is steeper than the diagonal on that
		/// side.
		/// </summary>
		private ValleLia.Math.Point GetConnectVector(Rectangle area, ValleLia.Math.Point point, ValleLia.Math.Point defVector)
		{
			ValleLia.Math.Point resultVector = defVector;
			ValleLia.Math.Point vector;
			ValleLia.Math.Point point2	= Plane.Project(area.Center, area.Normal, point);
			if( !area.Center.IsNear(point2) ) {

				if( area.Width != 0 || area.Height != 0 ) {
			
					//中心から接続点への向き
					ValleLia.Math.Point interVavity	= point2 - area.Center;
					vector = interVavity.UnitVector();

					// bCheckYPosition is true when defVector has a larger component along YVector
					// than along Vector.
					bool bCheckYPosition = false;											//既定の向きがY軸寄りかどうか

					ValleLia.Math.Point point3	= area.YVector;
					if ( System.Math.Abs(point3.ComponentsOfVector(defVector)) > System.Math.Abs(area.Vector.ComponentsOfVector(defVector)) ) {
						bCheckYPosition = true;
					}

					//角の方向にあるとき
					ValleLia.Math.Point edge0 = area.get_Edge( 0 ) - area.Center;
					ValleLia.Math.Point edge1 = area.get_Edge( 1 ) - area.Center;
					if ( edge0.IsParallel(vector) ) {
						if( edge0.ComponentsOfVector(vector) > 0.0 ) {
							if( bCheckYPosition )
								resultVector = area.YVector;
							else
								resultVector = area.Vector;
						}
						else {
							if( bCheckYPosition )
								resultVector = -area.YVector;
							else
								resultVector = -area.Vector;
						}	
						
					}
					else if ( edge1.IsParallel(vector) ) {
						if( edge1.ComponentsOfVector(vector) > 0.0 ) {
							if( bCheckYPosition )
								resultVector = area.YVector;
							else
								resultVector = -area.Vector;
						}
						else {
							if( bCheckYPosition )
								resultVector = -area.YVector;
							else
								resultVector = area.Vector;
						}
					}
					//軸の方向にあるとき
					else if( area.Vector.IsSameDirection(vector) ) {
						resultVector = area.Vector;
					}
					else if( area.Vector.IsSameDirection(-vector) ) {
						resultVector = -area.Vector;
					}
					else if( area.YVector.IsSameDirection(vector) ) {
						resultVector = area.YVector;
					}
					else if( area.YVector.IsSameDirection(-vector) ) {
						resultVector = -area.YVector;
					}
					//+Y側にあるとき
					else if( area.YVector.ComponentsOfVector(vector) > 0.0 ) {
						// Example: if the diagonal's Y component is 0.707 and the port direction's
						// is 0.447, the port counts as lying on a side, and the sign along Vector
						// decides.
						ValleLia.Math.Point point4 = area.YVector;
						double n0 = point4.ComponentsOfVector(vector);
						ValleLia.Math.Point vector2 = area.get_Edge( 0 ) - area.Center;
						ValleLia.Math.Point point5 = vector2.UnitVector();
						ValleLia.Math.Point point6 = area.YVector;
						double n2 = point6.ComponentsOfVector( point5 );
						if( n0 > n2 ) {
							resultVector = area.YVector;
						}
						else if( area.Vector.ComponentsOfVector(vector) > 0.0 )
							resultVector = area.Vector;
						else
							resultVector = -area.Vector;
					}
					//-Y側にあるとき
					else {
						ValleLia.Math.Point point7 = area.YVector;
						double n  = -point7.ComponentsOfVector(vector);
						ValleLia.Math.Point vector3 = area.get_Edge( 2 ) - area.Center;
						ValleLia.Math.Point point8 = vector3.UnitVector();
						ValleLia.Math.Point point9 = area.YVector;
						double n2 = -point9.ComponentsOfVector( point8 );
						if( n > n2 ) {
							resultVector = -area.YVector;
						}
						else if( area.Vector.ComponentsOfVector( vector) > 0.0 )
							resultVector = area.Vector;
						else
							resultVector = -area.Vector;
					}
				}
			}
			GC.KeepAlive(this);
			return resultVector;
		}

		/// <summary>
		/// Aligns the symbol's bounding box, which includes a sprinkler water circle, to the
		/// route's orientation by growing a box around all eight corners. It then flattens that box
		/// to a rectangle in the area's normal.
		/// </summary>
		private Rectangle GetSymbolArea(FacilityEntity ent, Rectangle area)
		{
			Box box = ent.GetBoundingBoxByEnableSprinklerWaterCircle( CurrentViewport );

			var result = new Box();
			result.Normal = area.Normal;
			result.Vector = area.Vector;
			result.Center = box.Center;
			int i= 0;
			do {
				ValleLia.Math.Point edge = box.get_Edge(i);
				result.ExpandArea(edge);
				++i;
			}while( i < 8 );

			var result2 = result.GetRectangle(area.Normal);
			GC.KeepAlive(this);
			return result2;
		}

		/// <summary>
		/// Prepares a symbol's connection. It copies the symbol's area, flipping the normal or
		/// vector per the reversal flags, chooses or keeps a port, and returns the port point and
		/// direction. An untracked symbol gives false and empty outputs.
		/// </summary>
		private bool GetConnectData(FacilityEntity ent, bool swapLength, out Rectangle symbolarea, out ValleLia.Math.Point point, out ValleLia.Math.Point vector)
		{
			var	trackerData = GetTrackerData(ent.ID);
			if( trackerData == null ) {
				symbolarea	= new Rectangle();
				point		= new ValleLia.Math.Point();
				vector		= new ValleLia.Math.Point();

				GC.KeepAlive(this);
				return false;
			}
			// Switching between a trunk-side path (swapLength true) and a direct one invalidates
			// the chosen port.
			if( trackerData.SecondLevel != swapLength )
				trackerData.Index = -1;
			trackerData.SecondLevel = swapLength;

			symbolarea			= new Rectangle();
			symbolarea.Center	= trackerData.SymbolArea.Center;	  //中心
			symbolarea.Vector	= trackerData.SymbolArea.Vector;	  //vector
			symbolarea.Normal	= trackerData.SymbolArea.Normal;	  //normal
			symbolarea.Width	= trackerData.SymbolArea.Width;  //幅方向サイズ
			symbolarea.Height	= trackerData.SymbolArea.Height; //高さ方向サイズ
			if( trackerData.FirstLevelReverse )
				symbolarea.Normal.op_MultiplicationAssignment(-1d);
			if( trackerData.SecondLevelReverse ) {
				symbolarea.Vector.op_MultiplicationAssignment(-1d);
				symbolarea.Normal.op_MultiplicationAssignment(-1d);
			}

			// The preferred direction points against the area's Vector for trunk-side paths, and
			// against its YVector otherwise.
			ValleLia.Math.Point	defVector;
			if( swapLength )
				defVector	= -symbolarea.Vector;
			else
				defVector	= -symbolarea.YVector;

			// In all-tracker mode, a symbol with no chosen port borrows the port of a group member
			// that has one.
			if( trackerData.Index < 0 && panel.AllTrackerMode ) {
				var trackerData2 = GetTrackerDataByGroup(trackerData);
				if( trackerData2 != null ) {
					trackerData.Index	= trackerData2.Index;
					trackerData.Vector = trackerData2.Vector;
				}
			}
			// Automatic choice in two passes: the first accepts only free ports facing defVector,
			// the second any free port. In each pass the port nearest edge 2 of the area wins, and
			// the loop stops after a pass that recorded a positive distance.
			if( isAutoPointMode || trackerData.Index < 0 ) {
				for( int priority=0; priority < 2; ++priority ) {
					double		nearLength			= -1;
					for( int i=0; i < trackerData.Points.Count; ++i ) {
						var point2	= trackerData.Points[i];
						if( trackerData.ConnectPoints.IndexOf(point2) >= 0 )
							continue;
						ValleLia.Math.Point point0		= trackerData.Points[i];
						ValleLia.Math.Point vector2 = GetConnectVector(symbolarea, point0, defVector);
						if( priority == 0 && !defVector.IsSameDirection(vector2) )
							continue;
						ValleLia.Math.Point	point1	= trackerData.Points[i];
						ValleLia.Math.Point	point3	= symbolarea.get_Edge( 2 );
						double	length			= point3.Distance(point1);
						if( nearLength < 0 || nearLength > length ) {
							trackerData.Index	= i;
							trackerData.Vector = vector2;
							nearLength	= length;
						}
					}
					if( nearLength > 0 )
						break;
				}
			}

			var point4 = trackerData.Point;
			point = point4;
			ValleLia.Math.Point vector4 = trackerData.Vector;
			// A direction that was never set is derived from the current point.
			if( vector4.IsEmpty() ) {
				ValleLia.Math.Point	vector2		= GetConnectVector(symbolarea, point, defVector);
				trackerData.Vector = vector2;
			}
			var vector3 = trackerData.Vector;
			vector = vector3;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Returns the ports already occupied: those whose XY position matches an extend or
		/// negative-numbered chained item that is not flagged ConnectEnd. A port matching several
		/// items is listed once per match.
		/// </summary>
		private PointArray GetConnectPoints(FacilityEntity fent, PointArray portPoints)
		{
			PointArray result = new PointArray();
			if( fent != null && fent.ChainedItems != null && fent.ChainedItems.Count > 0
			&& portPoints != null && portPoints.Count > 0 ) {
				for( int i=0; i < portPoints.Count; ++i ) {
					foreach( var chainedItem in fent.ChainedItems.Dictionary.Values ) {
						if( chainedItem.IsExtend() || chainedItem.No < 0 ) {
							if (!chainedItem.ConnectEnd) {
								var point2 = portPoints[i];
								if (chainedItem.Point.IsNearXY(point2)) {
									var point = portPoints[i];
									result.Add(point);
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// True when the point is one of the symbol's occupied ports. The symbol must already be in
		/// trackerDatas.
		/// </summary>
		private bool IsConnectPoint(FacilityEntity fent, ValleLia.Math.Point point)
		{
			var trackerData = this.trackerDatas[fent.ID];
			if( trackerData != null && trackerData.ConnectPoints.IndexOf(point) >= 0 ) {
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Decides whether a column is handled alone. Outside single-route mode, a column pairs
		/// with the next one only when every one of its symbols shares the FullID of every symbol
		/// in that column; the last column is always alone. Example: two columns of one symbol each
		/// with equal FullIDs give false for the first.
		/// </summary>
		private bool IsSingleRouteMode(List<DbEntities> wLineEnts, int index)
		{
			if( !panel.SingleRouteMode ) {
				int i = index + 1;
				if( i < wLineEnts.Count) {
					foreach( DbEntity ent in wLineEnts[index].Values ) {
						var preID = GetTrackerDataToFullID(ent.ID);
						foreach( DbEntity ent2 in wLineEnts[i].Values ) {
							var nexID = GetTrackerDataToFullID(ent2.ID);
							if( nexID != preID ) {
								GC.KeepAlive(this);
								return true;
							}
						}
					}
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Trunk for one side. A point stood off from the symbol area by half its width plus
		/// Length1 (toward -Vector unless the port leans to +Vector) is projected onto the route.
		/// The trunk runs from that route point to the first point of the symbol's path laid from
		/// the helper line between them.
		/// </summary>
		private PointArray GetPointsToLevel2Route(ValleLia.Math.Line pipeLine, Rectangle symbolarea, ValleLia.Math.Point point, ValleLia.Math.Point vector)
		{
			var points = new PointArray();

			ValleLia.Math.Point	ConVector		= -symbolarea.Vector;
			if( !vector.IsParallel( symbolarea.YVector ) && vector.ComponentsOfVector(symbolarea.Vector) > 0.0 ){
				ConVector = symbolarea.Vector;
			}
			double			dimension		= GetPaperLength(panel.Length1);			//ベースから立ち上がる長さ
			ValleLia.Math.Point vector00 = ConVector * (symbolarea.Width * 0.5 + dimension);
			ValleLia.Math.Point point0	= symbolarea.Center + vector00;								//立ち上がった点
			ValleLia.Math.Point	projcetPoint	= Project(pipeLine, point0);				//立ち上がった点をルート上に投影した点
			// The stood-off point is projected onto the route point's plane along the area normal,
			// so the helper line lies level with the route.
			ValleLia.Math.Point projectPoint2 = Plane.Project( projcetPoint, symbolarea.Normal, point0 );
			ValleLia.Math.Point	result0			= default( ValleLia.Math.Point );
	
			var	lineCV			= new Line(projcetPoint, projectPoint2);
			PointArray	vPoints			= GetPointsToLevel1Route(lineCV, symbolarea, point, vector, true, out result0);
			points.Add( projcetPoint );
			ValleLia.Math.Point	result1			= vPoints[0];
			points.Add( result1 );

			GC.KeepAlive(this);
			return points;
		}

		/// <summary>
		/// Splits ents in place, moving first-level-reverse symbols to revEnts. The normal side's
		/// trunk is built from the symbol nearest the largest hPoint, and the reverse side's from
		/// the one nearest the smallest. Returns the normal trunk (empty if there is none) and
		/// passes the reverse trunk out in revPoints.
		/// </summary>
		private PointArray GetPointsToLevel2Route(DbEntities ents, ValleLia.Math.Line pipeLine, Rectangle area, PointArray hPoints,
										  bool singleRouteMode, out DbEntities revEnts, out PointArray revPoints)
		{
			revEnts = new DbEntities();
			revPoints = new PointArray();

			foreach( DbEntity symbol in ents.Values ) {
				if( GetTrackerDataToFirstLevelReverse( symbol.ID ) )
					revEnts.Add( symbol );
			}
			foreach( DbEntity symbol in revEnts.Values )
				ents.Remove( symbol.ID );

			var points = new PointArray();

			// With one symbol on each side in single-route mode there is no trunk; the caller
			// connects both symbols directly.
			if( ents.Count == 1 && revEnts.Count == 1 && singleRouteMode )
			{
				GC.KeepAlive(this);
				return points;
			}

			if( ents.Count > 0 ){
				ValleLia.Math.Point	point1	= hPoints[hPoints.Count - 1];
				FacilityEntity	fent	= GetNearPointEnt(area.Normal, area.Vector, point1, ents);

				Rectangle symbolarea;
				ValleLia.Math.Point point;
				ValleLia.Math.Point vector;
				if( !GetConnectData(fent, true, out symbolarea, out point, out vector) )
					return points;

				points = GetPointsToLevel2Route(pipeLine, symbolarea, point, vector);
				// For a paired column, the trunk is slid along the route to the position of the
				// symbol centre.
				if( !singleRouteMode ) {
					for( int j = 0; j < points.Count; ++j ) {
						ValleLia.Math.Point	point3	= points[j];
						ValleLia.Math.Point	orgPoint = Plane.Project( symbolarea.Center, symbolarea.Vector, point3);
						points[j] = orgPoint;
					}
				}
			}
			if( revEnts.Count > 0 ){
				ValleLia.Math.Point	point1	= hPoints[0];
				FacilityEntity fent		= GetNearPointEnt(area.Normal, area.Vector, point1, revEnts);

				Rectangle symbolarea;
				ValleLia.Math.Point point;
				ValleLia.Math.Point vector;
				if( !GetConnectData(fent, true, out symbolarea, out point, out vector) )
					return points;

				revPoints = GetPointsToLevel2Route(pipeLine, symbolarea, point, vector);
				if( !singleRouteMode ) {
					for( int j = 0; j < revPoints.Count; ++j ) {
						ValleLia.Math.Point	point3 = revPoints[j];
						ValleLia.Math.Point	orgPoint = Plane.Project( symbolarea.Center, symbolarea.Vector, point3);
						revPoints[j] = orgPoint;
					}
				}
			}
			GC.KeepAlive(this);
			return points;
		}
		
		/// <summary>
		/// Builds the path from the route to the port, ending at the port brought to the route's
		/// level. A port facing along the route gets a leg stood off by weight2. A port with the
		/// route behind it gets a detour around the symbol. A port facing the route gets a straight
		/// two-point path. Example: with the route on the x axis and a port at (5,3) facing -Y, the
		/// path is [(5,0),(5,3)], and with weight1 = 1 the rotate point is (5,2).
		/// </summary>
		private PointArray GetPointsToLevel1Route(ValleLia.Math.Line pipeLine, Rectangle symbolarea, ValleLia.Math.Point point, ValleLia.Math.Point vector, bool swapLength, out ValleLia.Math.Point rotatePoint)
		//メインルートから単線記号の接続点までの点列を求める
		//pipeLine          -- メインルート
		//symbolarea        -- 単線記号の外接四角
		//point             -- 単線記号の接続点
		//vector			-- 接続点の方向
		//swapLength		-- 立ち上がり寸法と接続寸法を入れ替える
		{
			PointArray			points		= new PointArray();
			ValleLia.Math.Point	projcetPoint	= Project(pipeLine, point);					//接続点をルート上に投影した点
			ValleLia.Math.Point projectPoint2 = Plane.Project( projcetPoint, symbolarea.Normal, point );
			double	weight1 = GetPaperLength(panel.Length0);
			double	weight2 = GetPaperLength(panel.Length1);

			ValleLia.Math.Point	vector2 = vector;

			// A direction not parallel to YVector is snapped to ±Vector by its sign along Vector.
			if( !vector.IsParallel( symbolarea.YVector ) ){
				if( vector.ComponentsOfVector(symbolarea.Vector) > 0.0 ) {
					vector2 = symbolarea.Vector;
				}
				else {
					vector2 = -symbolarea.Vector;
				}
			}
			ValleLia.Math.Point	belCVertical = -symbolarea.Vector;
			double			widthLen	= symbolarea.Width * 0.5;			//symbolareaの幅の半分
			// Swapping exchanges the two stand-off lengths and measures the detour across YVector
			// instead of Vector.
			if( swapLength ) {
				Calc.Swap<double>(ref weight1, ref weight2);
				belCVertical = -symbolarea.YVector;
				widthLen = symbolarea.Height * 0.5;
			}

			if( vector2.IsParallel( pipeLine.Vector ) ) {
				ValleLia.Math.Point	vector3 = projcetPoint + vector2 * weight2;
				points.Add( vector3 );

				ValleLia.Math.Point	vector4 = vector2 * weight2;				//ベースから立ち上がる寸法
				projcetPoint	= projectPoint2 + vector4;
			}
			else {
				ValleLia.Math.Point		vector6	= projcetPoint - projectPoint2;
				// The route lies behind the port direction. The detour width is half the area,
				// plus or minus the offset between the route point and the projection of the
				// symbol centre, depending on the side.
				if( vector6.ComponentsOfVector( vector2 ) < 0.0 ) {
					ValleLia.Math.Point point4 = Project(pipeLine, symbolarea.Center);
					ValleLia.Math.Point point7 = point4 - projcetPoint;
					if( point7.ComponentsOfVector(belCVertical) > 0.0 )
						widthLen	= point4.Distance( projcetPoint ) + widthLen;
					else
						widthLen	= widthLen - point4.Distance(projcetPoint);

					ValleLia.Math.Point pointC = belCVertical * (widthLen + weight2);
					points.Add( projcetPoint + pointC );
					ValleLia.Math.Point weightup = vector2 * weight1;
					projcetPoint	= projectPoint2 + weightup;
					ValleLia.Math.Point belCV = belCVertical * (widthLen + weight2);
					points.Add( projcetPoint + belCV );
				}
			}
			points.Add( projcetPoint );
			points.Add( projectPoint2 );

			double	ratio	= 1.0;
			// When the stored direction was turned away from the snapped axis, the second-to-last
			// point moves along ±YVector by the last segment's length. ratio holds the new length
			// over the old, and it later scales the vertical leg.
			if( !vector.IsParallel( vector2 ) ) {
				ValleLia.Math.Point	lastPoint	= points[points.Count - 1];
				ValleLia.Math.Point	prevPoint	= points[points.Count - 2];
				if( !prevPoint.IsNear( lastPoint ) ) {
					double	distance	= prevPoint.Distance( lastPoint );
					ValleLia.Math.Point	offset	= symbolarea.YVector * distance;
					ValleLia.Math.Point	yVector	= symbolarea.YVector;
					if( yVector.ComponentsOfVector( vector ) > 0.0 )
						points[points.Count - 2] = points[points.Count - 2] + offset;
					else
						points[points.Count - 2] = points[points.Count - 2] - offset;
					ValleLia.Math.Point	movedPoint	= points[points.Count - 2];
					ratio	= movedPoint.Distance( points[points.Count - 1] ) / distance;
				}
			}

			// The angle tracker sits at the second-to-last point, or, on a two-point path longer
			// than weight1, weight1 back from the port.
			rotatePoint	= points[points.Count - 2];
			if( points.Count == 2 ) {
				var point16	= points[0];
				var point18	= points[1];
				if( point18.Distance(point16) > weight1 ) {
					var point19	= points[0] - points[1];
					var point21 = point19.UnitVector() * weight1;
					var point20 = points[1] + point21;
					rotatePoint	= point20;
				}
			}
			// Vertical route. With VerticalPoint 0, a point offset by AddHeight in Z is appended
			// after the end. Otherwise the end is offset by AddHeight and an offset copy of the
			// previous point is inserted, so the vertical leg sits at that previous point. With
			// VerticalPoint 1, a point Length times ratio back from the end is inserted first.
			if( heightPanel.IsVerticalRoute ) {
				var point22 = new ValleLia.Math.Point(0.0, 0.0, heightPanel.AddHeight);
				if( heightPanel.VerticalPoint == 0 ) {
					ValleLia.Math.Point	p	= points[points.Count - 1];
					var sp0 = p + point22;
					points.Add( sp0 );
				}
				else {
					if( heightPanel.VerticalPoint == 1 ) {
						var weight3 = GetPaperLength(heightPanel.Length) * ratio;
						var sp1	= points[points.Count - 1];
						var sp2 = points[points.Count - 2] - sp1;
						var sp3 = sp2.UnitVector() * weight3;
						var sp4 = points[points.Count - 1] + sp3;
						var p3	= points[points.Count - 2];
						if( !p3.IsNear( sp4 ) )
							points.Insert( points.Count - 1, sp4 );
					}

					ValleLia.Math.Point index =
						points[points.Count - 1] + point22;
					points[points.Count - 1] = index;
					var sp5 = points[points.Count - 2] + point22;
					points.Insert( points.Count - 1, sp5 );
				}
			}
			GC.KeepAlive(this);
			return points;
		}

		/// <summary>
		/// Returns null when the chosen port is already occupied or the symbol has no tracker data.
		/// </summary>
		private PointArray GetPointsToLevel1Route(FacilityEntity ent, ValleLia.Math.Line pipeLine, bool swapLength, out ValleLia.Math.Point rotatePoint)
		{
			if( ent != null ) {
				Rectangle symbolarea;
				ValleLia.Math.Point point;
				ValleLia.Math.Point vector;
				if( GetConnectData(ent, swapLength, out symbolarea, out point, out vector) ) {
					if( IsConnectPoint(ent, point) ) {
						rotatePoint	= new ValleLia.Math.Point();
						return null;
					}
					return GetPointsToLevel1Route(pipeLine, symbolarea, point, vector, swapLength, out rotatePoint);
				}
			}
			rotatePoint	= new ValleLia.Math.Point();
			return null;
		}
		private PointArray GetPointsToLevel1Route(FacilityEntity ent, ValleLia.Math.Line pipeLine, bool swapLength)
		{
			ValleLia.Math.Point sp;
			return GetPointsToLevel1Route(ent, pipeLine, swapLength, out sp);
		}

		/// <summary>
		/// Divides by the current viewport's TransformScale, so 5 with a scale of 0.5 gives 10.
		/// Without a viewport the length is returned unchanged.
		/// </summary>
		private double GetPaperLength(double length)
		{
			if( CurrentViewport != null ) {
				var length2 = length / CurrentViewport.TransformScale;
				GC.KeepAlive(this);
				return length2;
			}
			GC.KeepAlive(this);
			return length;
		}

		/// <summary>
		/// Line of the route's chained item 1: E is the item's point and S is that point plus its
		/// vector. Without that item, a unit line along X from the origin is returned.
		/// </summary>
		private Line GetRouteLine(FacilityEntity ent)
		{
			ValleLia.Math.Point empty = ValleLia.Math.Point.Empty;
			ValleLia.Math.Point xVector = ValleLia.Math.Point.XVector;
			Line pipeLine = new Line(empty, xVector);
			if( ent != null && ent.get_ChainedItem(1) != null ) {
				var point1	= ent.get_ChainedItem(1).Point;
				pipeLine.E = point1;
				var vector3 = ent.get_ChainedItem(1).Vector;
				var vector1	= ent.get_ChainedItem(1).Point + vector3;			// Vector分が線長
				pipeLine.S = vector1;
			}
			GC.KeepAlive(this);
			return pipeLine;
		}

		/// <summary>
		/// Route-aligned rectangle for the current main route, or a default rectangle when the
		/// route is missing.
		/// </summary>
		private Rectangle GetRectangle()
		{
			Rectangle area = new Rectangle();
			var routeEnt = FindEntity(routeID) as FacilityEntity;
			if( routeEnt != null ) {
				var line = GetRouteLine(routeEnt);
				area = GetRectangle(line);
			}
			return area;
		}

		/// <summary>
		/// Orientation-only rectangle: Normal is Z and Vector is the route direction flattened to
		/// XY and normalized. Size and centre are left unset.
		/// </summary>
		private Rectangle GetRectangle( Line pipeLine )
		{
			var	result = new Rectangle();

			ValleLia.Math.Point vector = ValleLia.Math.Point.ZVector;
			result.Normal = vector;
			var point = pipeLine.Vector;		// ルートの向きを水平面上の向きにする
			result.Vector = point;

			ValleLia.Math.Point vector3 = result.Vector;
			vector3.Z = 0.0;
			var vector5 = vector3.UnitVector();
			result.Vector = vector5;

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Snaps a new direction in the area's axes. An exact axis match returns that axis
		/// reversed: the same direction gives the negative, the opposite gives the positive.
		/// Otherwise, among the quadrant's X axis, its Y axis and their 45-degree diagonal, the
		/// candidate with the largest dot product wins. Example: (0.9, 0.436) scores 0.945 on the
		/// diagonal against 0.9 on X, so the diagonal is chosen.
		/// </summary>
		private ValleLia.Math.Point GetNearVector(Rectangle area, ValleLia.Math.Point newVector)
		{
			bool	bSameDiredtion = false;

			//新しい向きとルートの向きの比較
			if( area.Vector.IsParallel(newVector, ref bSameDiredtion ) ) {
				if( bSameDiredtion ) {
					var vector = -area.Vector;
					GC.KeepAlive(this);
					return vector;
				}
				GC.KeepAlive(this);
				return area.Vector;
			}
			var point1	= area.YVector;
			if( point1.IsParallel(newVector, ref bSameDiredtion) ) {
				if( bSameDiredtion ) {
					var vector2 = -area.YVector;
					GC.KeepAlive(this);
					return vector2;
				}
				var	vector3 = area.YVector;
				GC.KeepAlive(this);
				return vector3;
			}

			//X,Y軸に平行でない場合は最も近い向きを選ぶ
			ValleLia.Math.Point vector4 = area.Vector;
			ValleLia.Math.Point vector5 = area.YVector;

			if( area.Vector.ComponentsOfVector(newVector) < 0.0) {
				vector4 = -area.Vector;
			}
			if( area.YVector.ComponentsOfVector(newVector) < 0.0) {
				vector5 = -area.YVector;
			}

			var	point	= vector4 + vector5;
			var	result	= point.UnitVector();
			var	comp	= result.ComponentsOfVector(newVector);
			var	comp2	= vector4.ComponentsOfVector(newVector);
			if(comp < comp2) {
				result	= vector4;
				comp	= comp2;
			}

			if( comp < vector5.ComponentsOfVector(newVector) ) {
				result	= vector5;
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns the corner among edges 0 to 3 that reaches farthest along the world (1,1,0)
		/// diagonal; on a tie the earlier corner is kept.
		/// </summary>
		private ValleLia.Math.Point GetTopPoint(Rectangle area)
		{
			ValleLia.Math.Point resultPoint = new ValleLia.Math.Point();

			ValleLia.Math.Point comb      = new ValleLia.Math.Point(1.0, 1.0, 0.0);
			var result2 = comb.UnitVector();

			ValleLia.Math.Point point3	= area.get_Edge(0) - area.Center;
			double length0		= point3.ComponentsOfVector(result2);
			resultPoint	= area.get_Edge(0);

			for ( int i = 1; i < 4; ++i )
			{
				ValleLia.Math.Point	point4		= area.get_Edge(i) - area.Center;
				double	length = point4.ComponentsOfVector(result2);

				if( length > length0 )
				{
					resultPoint	= area.get_Edge(i);
					length0		= length;
				}
			}
			GC.KeepAlive(this);
			return resultPoint;
		}

		/// <summary>
		/// Creates a route from points branching off one of the main route's parallel nodes.
		/// Without a symbol, the whole point list is created in one call and the new route's ID is
		/// returned. With a symbol, the path is built piece by piece so its last piece attaches to
		/// the symbol. Returns null with a stocked error when the start cannot be placed on the
		/// main route, or when the first step would run along it.
		/// </summary>
		private DbEntities CreateContainer(FacilityEntity routeEntity, DbEntity symbolEntity, PointArray points, out uint level2RouteID, out List<ContainerNode> parallelRouteNodes)
		//既存ルートから分岐する点列でルートを作図する
		{
			level2RouteID = 0;
			parallelRouteNodes = new List<ContainerNode>();
			if( points != null && points.Count >= 2 ) {
				FacilityEntity	fent = null;
				Container		container = null;
				List<ContainerNode>	parallelNodes = GetParallelRouteNodes(routeEntity, out container);
				
				parallelRouteNodes = parallelNodes;
				if( container != null && parallelNodes != null && parallelNodes.Count > 0 ) {
					ContainerNode		parentNode		= null;
					// The first parallel node that carries points[0] gives the start route. If the
					// start is at an end where an overlapping route continues, that route is used
					// instead, and the first point is dropped when the first segment is vertical.
					foreach( ContainerNode node in parallelNodes ) {
						ContainerNode	nextRouteNode	= null;
						fent			= GetPointOnLineRoute(node, points, out nextRouteNode);
						parentNode		= node;
						if( fent != null )
							break;
						if( nextRouteNode != null ) {
							if( points.Count >= 3 ) {
								ValleLia.Math.Point upVector = ValleLia.Math.Point.ZVector;
								ValleLia.Math.Point point11 = points[1];
								ValleLia.Math.Point dest = points[0] - point11;
								if( dest.IsParallel( upVector ) ) {
									ContainerNode	nextRouteNode2	= null;
									points.RemoveAt( 0 );
									fent = GetPointOnLineRoute( nextRouteNode, points, out nextRouteNode2 );
									parentNode = nextRouteNode;
								}
							}
							break;
						}
					}
					if( fent != null && parentNode != null && parentNode.IsRoute() ) {
						ValleLia.Math.Point point1	= points[1];
						// If the second point lies on the parent route, the branch would run along
						// the main route, so it is refused.
						ValleLia.Math.Point point2	= parentNode.Movement.GetOnLinePoint(point1);
						ValleLia.Math.Point point3	= points[1];
						if( point3.IsNear( point2 ) ) {
							Application.Message.Stock.Error("メインルートに接続できない単線記号がありました。");
							GC.KeepAlive(this);
							return null;
						}
						var commonAttribute = GetContainerCommonAttribute(fent, parentNode);
						uint subsetID;
						// The subset is the panel's in duct mode, and the node's subset after
						// refrigerant adjustment in pipe mode.
						if( ductMode ) {
							subsetID 	= sizePanel.PartsSubSetID;
						}
						else {
							subsetID	= GetRefrigerantPipeSubsetID( parentNode.PartsSubSetID );
						}
						commonAttribute.PartsSubSetID	= subsetID;
						commonAttribute.UnfixedSize		= sizePanel.IsSelectedPurposeSize();
						container.CommandName 			= "Cmd.Facility.BranchDesignSymbolCreate";
						var purposeId = commonAttribute.PurposeID;
						var	createContainerArg		= GetCreateContainerArg(FindEntity(purposeId) as Purpose, FindEntity(subsetID) as PartsSubSet);
						container.CommonAttribute		= commonAttribute;

						uint		id			= fent.ID;
						uint		remakeID	= 0;
						short       dir			= 0;
						bool		res			= false;
						if( symbolEntity == null ) {
							ContainerNode	insertCutNode = null;
							var			idList		= new List<uint>();
							var 		idList2		= new List<uint>();
							if( !container.CreateContainer(createContainerArg, points, ref id, ref dir, 0, -1, idList2, ref insertCutNode, ref res, idList) ) {
								GC.KeepAlive(this);
								return null;
							}
							//ルートの取得
							FacilityEntity ent2	= GetRouteEntityByCutLengthNode( FindEntity( id ) as FacilityEntity );
							if( ent2 != null )
								level2RouteID = ent2.ID;
							GC.KeepAlive(this);
							return IDToEntities(idList);
						}
						else {
							// pointCount is how many trailing points form the vertical tail. It is
							// 2 when the last or second-to-last segment is vertical, and 3 when a
							// vertical segment sits between two parallel horizontal ones. Once the
							// remaining count reaches it, the shape paths are cleared and stay
							// cleared.
							int			pointCount	= 0;
							if( this.heightPanel.IsVerticalRoute ) {
								bool	lastVertical	= false;
								if(points.Count > 1) {
									var vect		= ValleLia.Math.Point.ZVector;
									var point11		= points[points.Count - 2];
									var vectUnit	= (points[points.Count - 1] - point11);
									if( vectUnit.IsParallel( vect )) {
										pointCount	= 2;
										lastVertical	= true;
									}
								}
								if(!lastVertical && points.Count > 2) {
									var vect		= ValleLia.Math.Point.ZVector;
									var point11		= points[points.Count - 3];
									var vectUnit	= (points[points.Count - 2] - point11);
									if( vectUnit.IsParallel( vect )) {
										pointCount	= 2;

										if(points.Count > 3) {	// 垂直から横に折れ曲がる場合
											var point10		= points[points.Count - 4];
											var vectXY0		= (points[points.Count - 3] - point10);
											var point12		= points[points.Count - 2];
											var vectXY		= (points[points.Count - 1] - point12);
											if( vectXY.IsParallel( vectXY0 ) )
												pointCount	= 3;
										}
									}
								}
							}
							var remakeEnt	= new DbEntities();

							// Each piece has two points; when only two points are given, the first
							// piece runs just to their midpoint.
							var points2 = new PointArray();
							points2.Add( points[0] );
							points2.Add( points[1] );
							if( points.Count == 2 ) {
								points2[1] = (points[0] + points[1]) * 0.5;
							}

							// Trace for points A, B, C: the pieces are A–B, then B–mid(B,C), then
							// B–C with remakeID set to the symbol, after which points2 is empty
							// and the loop ends.
							do {
								if( points.Count == pointCount ) {
									createContainerArg.ShapePath		= "";
									createContainerArg.ShapeType		= "";
									createContainerArg.CapShapePath	= "";
								}

								ContainerNode	insertCutNode = null;
								var		idList	= new List<uint>();
								var		idList2	= new List<uint>();

								if( !container.CreateContainer(createContainerArg, points2, ref id, ref dir, remakeID, -1, idList2, ref insertCutNode, ref res, idList) ) {
									GC.KeepAlive(this);
									return null;
								}

								//ルートの取得
								GetRouteEntityByCutLengthNode( FindEntity( id ) as FacilityEntity );
								points2.Clear();
								remakeID = 0;
								var point4 = points[0];
								points.RemoveAt(0);
								if( points.Count > 1 ) {
									var point6 = points[0];
									points2.Add(point6);
									var point7 = points[1];
									points2.Add(point7);
									if( points.Count == 2 ) {
										var point8	= points[0] + points[1];
										var point9	= point8 * 0.5;
										points2[1] = point9;
									}
								}
								else if( points.Count > 0 ) {
									points2.Add(point4);
									var point8 = points[0];
									points2.Add(point8);
									remakeID = symbolEntity.ID;
								}

								container.CommonAttribute		= commonAttribute;
								container.CommandName 			= "Cmd.Facility.BranchDesignSymbolCreate";
								remakeEnt.Add(IDToEntities(idList));
							}while(points2.Count > 1);
							GC.KeepAlive(this);
							return remakeEnt;
						}
					}
					Application.Message.Stock.Error("メインルートに接続できない単線記号がありました。");
					GC.KeepAlive(this);
					return null;
				}
				GC.KeepAlive(this);
				return null;
			}
			GC.KeepAlive(this);
			return null;
		}
		private DbEntities CreateContainer(FacilityEntity routeEntity, DbEntity symbolEntity,
											PointArray points, out uint level2RouteID)
		{
			var parallelRouteNodes = new List<ContainerNode>();
			return CreateContainer(routeEntity, symbolEntity, points, out level2RouteID, out parallelRouteNodes );
		}
		private DbEntities CreateContainer(FacilityEntity routeEntity, DbEntity symbolEntity, PointArray points, out List<ContainerNode> parallelRouteNodes)
		{
			uint	id = 0;
			return CreateContainer(routeEntity, symbolEntity, points, out id, out parallelRouteNodes);
		}

		/// <summary>
		/// Returns the nodes parallel to the route's container node, plus the container itself. The
		/// list is empty when the route, the container or the node is missing, or when any of those
		/// nodes belongs to a module.
		/// </summary>
		private List<ContainerNode> GetParallelRouteNodes( FacilityEntity routeEntity, out Container container )
		{
			container = null;
			if( routeEntity == null ) {
				return new List<ContainerNode>();
			}
			//ルートが属するコンテナを取得
			container = FindEntity(routeEntity.ContainerID) as Container;
			if( container == null ) {
				GC.KeepAlive(this);
				return new List<ContainerNode>();
			}
			//ルートのコンテナノードを取得
			ContainerNode   containerNode = routeEntity.GetContainerNode(ref container);
			if( containerNode == null ) {
				GC.KeepAlive(this);
				return new List<ContainerNode>();
			}
			//平行するルートのノードのリストを取得
			List<ContainerNode>  result = containerNode.GetParallel();
			foreach( ContainerNode   node in result ) {
				var ent = FindEntity(node.ID) as FacilityEntity;
				if( ent != null && ent.IsModule ) {									//モジュールに含まれる場合は対象外
					GC.KeepAlive(this);
					return new List<ContainerNode>();
				}
			}
			return result;
		}

		/// <summary>
		/// 平行するルートのノードからpointsの始点が乗るルートエンティティを取得する
		/// 始点がノードの端にあり､分岐先に向きを変えられるルートが重なる場合は､そのノードをnextRouteNodeに取得してnullを返す
		/// </summary>
		/// <param name="routeNode">平行するルートのノード</param>
		/// <param name="points">2以上の点配列</param>
		/// <param name="nextRouteNode">重なっているルートのノード</param>
		/// <returns>取得条件を満たしたルートエンティティ</returns>
		private FacilityEntity GetPointOnLineRoute(ContainerNode routeNode, PointArray points, out ContainerNode nextRouteNode)
		{
			// An interpolater s in [0, 1] means points[0] projects onto the node's line. At the
			// start the parent-side main node is checked, and at the end the branch-side one. A
			// main node that cannot both change parts and turn makes the result null.
			nextRouteNode = null;
			if( routeNode.ID != 0 && routeNode.Movement.IsRoute() )
			{
				Line			routeLine	= routeNode.Movement.GetLine();
				ValleLia.Math.Point	projectPoint = points[0];
				double			s			= GetProjectInterpolater(routeLine, projectPoint);
				if( s >= 0 && s <= 1 )
				{
					var routeEntity = FindEntity(routeNode.ID) as FacilityEntity;
					var routePoint = routeLine.Lerp( s);
					ContainerNode	mainNode	= null;
					if( routeLine.S.IsNear(routePoint) ) {
						mainNode		= routeNode.GetMainNodeOfParentSide();
					}
					else if( routeLine.E.IsNear(routePoint) ) {
						mainNode		= routeNode.GetMainNodeOfBranchSide();
					}
					if( mainNode != null )
					{
						if( mainNode.Movement.CanChangeParts() && mainNode.Movement.CanTurn() )
						{
							var projectPoint2 = points[0];
							ValleLia.Math.Point vector	= points[1] - projectPoint2;
							var newVector = vector.UnitVector();
							mainNode = mainNode.GetMainNode();
							nextRouteNode = mainNode.GetOverLapRouteNode(newVector);
							if( nextRouteNode != null )
							{
								routeEntity = null;
							}
						}
						else
						{
							routeEntity = null; 
						}
					}
					GC.KeepAlive(this);
					return routeEntity;
				}
				return null;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Copies purpose and subset from the node, and layer, pen, paint, single, floor,
		/// size-fixing and insulation settings from the route. The insulation viewport list becomes
		/// null when there is none.
		/// </summary>
		private FacilityCommonAttribute GetContainerCommonAttribute(FacilityEntity pipe,
																ContainerNode node)
		{
			var container = new FacilityCommonAttribute();
			if( pipe != null && node != null ) {
				container.PurposeID			= node.PurposeID;
				container.PartsSubSetID		= node.PartsSubSetID;
				container.LayerID			= pipe.LayerID;
				container.PenColor			= pipe.PenColor;
				container.PenPattern		= pipe.PenPattern;
				container.PenWidth			= pipe.PenWidth;
				container.Paint				= pipe.Paint;
				container.Single			= pipe.Single;
				container.BaseFloorName		= pipe.BaseFloorName;
				container.UnfixedSize		= pipe.UnfixedSize;
				container.InsulationThickness = pipe.InsulationThickness;
				container.InsulationBasicNotDisp = pipe.InsulationBasicNotDisp;
				container.IsAutoInsulation = pipe.IsAutoInsulation;				
				container.InsulationDisplayViewIDs = pipe.InsulationDispViewportIDCount() < 1 ? null : pipe.InsulationDispViewportIDs.ToArray();
				GC.KeepAlive(this);
				return container;
			}
			return container;
		}

		/// <summary>
		/// Container-creation arguments with the panel size and fixed defaults. For a purpose whose
		/// joint-mark subset is not the refrigerant name and which allows cap-part changes, the
		/// shape and cap paths are set using the subset's joint language.
		/// </summary>
		private CreateContainerArg GetCreateContainerArg(Purpose purpose, PartsSubSet subset)
		{
			var createContainerArg = new CreateContainerArg();
			createContainerArg.Size = GetSize(subset);
			createContainerArg.UseSaddle = false;
			createContainerArg.TopUseSaddle = false;
			createContainerArg.AlignmentV = 0;
			createContainerArg.AlignmentH = 0;
			createContainerArg.ConnectHeight = false;
			createContainerArg.Direction = true;
			if( purpose != null ) {
				if( purpose.JointMarkSubSet != "冷媒" ) {
					if( purpose.IsChangeCapParts() ) {
						var saveLanguage = PartsID.GetDefinLanguage();
						if( subset != null )
							saveLanguage = subset.GetJointLanguage();
						createContainerArg.ShapePath			= "||";
						createContainerArg.ShapeType			= "T-90";
						createContainerArg.CapShapePath			= PartsID.GetFreeAnglePipeCapFolderPartsID(saveLanguage).FolderFullID;
					}
				}
			}
			GC.KeepAlive(this);
			return createContainerArg;
		}

		/// <summary>
		/// Builds the size from the category of the subset's first pipe and the three panel sizes.
		/// Pipe and refrigerant types are matched to the subset's pipe sizes, and rectangular ducts
		/// get outer dimensions.
		/// </summary>
		private Size GetSize(PartsSubSet subset)
		{
			string sizeCategory = null;
			Size size = new Size();
			if( subset != null ) {
				if( subset.Pipes != null && subset.Pipes.Count > 0 ) {
					sizeCategory = null;
					subset.Pipes[0].GetSizeCategory(ref sizeCategory);
					size.Category = sizeCategory;
				}

				size.Set( new double[] { sizePanel.Size1, sizePanel.Size2, sizePanel.Size3 } );
				if( size.IsPipeType() == true ) {
					subset.FindPipeSize( size );
				}
				if( size.IsRefrigerantPipeType() == true) {
					subset.FindPipeSize( size );
				}

				if( size.IsRectDuctType()	== true ) {	// 角ダクトのとき
					subset.UpdateRectDuctOutsize( size );
				}
			}
			GC.KeepAlive(this);
			return size;
		}

		/// <summary>
		/// Looks up each ID, skipping any that no longer resolve.
		/// </summary>
		private DbEntities IDToEntities(List<uint> remakeEntList)
		{
			DbEntities remakeEnts = new DbEntities();
			if( remakeEntList != null && remakeEntList.Count > 0 )
			{
				foreach( uint id in remakeEntList )
				{
					DbEntity	ent = FindEntity(id);
					if( ent != null )
						remakeEnts.Add(ent);
				}
			}
			GC.KeepAlive(this);
			return remakeEnts;
		}

		/// <summary>
		/// Adds end snapping to the line interpolater: a point near S gives 0, a point near E gives
		/// 1, and any other point on a degenerate line gives 2, which counts as outside. Example:
		/// when S, E and the point all coincide the result is 0, because the S check runs last.
		/// </summary>
		private double GetProjectInterpolater(Line line, ValleLia.Math.Point point)
		{
			double result = line.GetProjectInterpolater(point);
			if( line.S.IsNear(line.E) && !point.IsNear(line.S) )
				result = 2.0;
			if( line.E.IsNear(point) )
				result = 1.0;
			if( line.S.IsNear(point) )
				result = 0.0;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Projects in XY, then interpolates on the 3D line, so the result takes the line's height.
		/// </summary>
		private ValleLia.Math.Point Project(Line line, ValleLia.Math.Point point)
		//点をルートの線上(XY平面で)に投影した点を取得
		{
			ValleLia.Math.Point xy = line.ProjectXY(point);
			double result = line.GetProjectInterpolaterXY(xy);
			ValleLia.Math.Point result2 = line.Lerp(result);
			GC.KeepAlive(this);
			return result2;
		}

		/// <summary>
		/// Duct mode always succeeds with the panel's subset. Pipe mode uses the main route's
		/// subset through GetRefrigerantPipeSubsetID and fails when the route is missing.
		/// </summary>
		private bool GetSubsetID(out uint subsetID)
		{
			if( ductMode ) {
				subsetID = sizePanel.PartsSubSetID;
				GC.KeepAlive(this);
				return true;
			}
			var ent = FindEntity(routeID) as FacilityEntity;
			if( ent != null ) {
				subsetID = GetRefrigerantPipeSubsetID( ent.GetPartsSubSetID() );
				GC.KeepAlive(this);
				return true;
			}
			subsetID = 0;
			return false;
		}

		/// <summary>
		/// Swaps a refrigerant pair subset for a triple one, or the reverse, when the size panel
		/// asks for the other kind. Lookups use the subset order and the subset's pipe language,
		/// and are cached until the key subset changes. Any other subset is returned unchanged.
		/// </summary>
		private uint GetRefrigerantPipeSubsetID( uint subsetID )
		{
			if( lastKeySubsetID != subsetID ) {
				this.refrigerantPipe2SubsetID = 0;
				this.refrigerantPipe3SubsetID = 0;
			}
			lastKeySubsetID = subsetID;

			var subset = FindEntity(subsetID) as PartsSubSet;
			if( subset != null ) {
				DbEntities	entities;
				if( subset.IsRefrigerantPipe2() && sizePanel.IsRefrigerantPipe3() ) {
					if( this.refrigerantPipe3SubsetID == 0) {
						var	subsets2	= new PartsSubSetOrder();
						subsets2.Load( DocumentSettings );
						entities = FindEntities( typeof( PartsSubSet ));
						entities = Container.FindPartsSubSetEntities( subset.GetPipeLanguage(), entities );
						this.refrigerantPipe3SubsetID = Container.GetSubsetToSizeCategory(entities, subsets2, "冷媒トリプル管系", 0);
					}
					GC.KeepAlive(this);
					return this.refrigerantPipe3SubsetID;
				}
				else if( subset.IsRefrigerantPipe3() && sizePanel.IsRefrigerantPipe2() ) {
					if( this.refrigerantPipe2SubsetID == 0) {
						var	subsets		= new PartsSubSetOrder();
						subsets.Load( DocumentSettings );
						entities = FindEntities( typeof( PartsSubSet ));
						entities = Container.FindPartsSubSetEntities( subset.GetPipeLanguage(), entities );
						this.refrigerantPipe2SubsetID = Container.GetSubsetToSizeCategory(entities, subsets, "冷媒ペア管系", 0);
					}
					GC.KeepAlive(this);
					return this.refrigerantPipe2SubsetID;
				}
			}
			return subsetID;
		}

		/// <summary>
		/// Returns true and stocks an error when the subset is missing or has no pipe parts;
		/// callers then skip drawing.
		/// </summary>
		private bool EmptyPartsSubSetAndEmptySubSetStockErrorMsgOut( uint partsSubSetID )
		{
			var	ent = FindEntity( partsSubSetID ) as PartsSubSet;
			if( ent != null && !ent.IsEmptyPipeParts() ) {
				GC.KeepAlive(this);
				return false;
			}
			ValleLia.Application.Message.Stock.Error("部材または材料サブセットがないため、ルートを作図できません");
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Opens the measure bar on the ductulator tab in duct mode, or on the flow tab in pipe
		/// mode.
		/// </summary>
		private void DuctulatorButtonClick(object sender, EventArgs e)
		{
			string sMessage;
			if( ductMode ) {
				sMessage = "Main.HvacMeasureBar|Show|Ductulator";
			}
			else {
				sMessage = "Main.HvacMeasureBar|Show|FlowMeasure";
			}
			Application.MainForm.OnCommand(sMessage);
			GC.KeepAlive(this);
		}
	}
}
