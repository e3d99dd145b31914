/*
 * Lets the user pick vertical pipes or ducts and annotate them with a leader polyline, a row of
 * StandPipeLance marks, an optional stack of valve or damper symbols with their codes, and one
 * RouteInfomationText label. GetEntities turns the selection into a de-duplicated entity list.
 * GetStandPipes turns that list into standPipeInfos: it keeps only route nodes parallel to Z,
 * merges pieces stacked at the same plan position, and sorts them according to the order panel.
 * OnStart and OnEnter switch SelectItem between the entity picker and the vertex picker. On each
 * mouse move, CreateMark rebuilds a preview after CancelUpdateEntities, and OnEnter commits it
 * with FlushUpdateEntities. All handlers share the pipe list, the chosen leader start pipe
 * (leaderLineExternalID/EntityID), the current viewport and the last hovered point.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Text = ValleLia.Entities.General.Text;
using Point = ValleLia.Math.Point;
using Polyline = ValleLia.Entities.General.Polyline;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Drawing command driven by the Command framework through its On... overrides. It holds the
	/// panels, the two pickers and the pipe list for the duration of one command run.
	/// </summary>
	public class StandPipeMarkCreate : Command
	{
		/// <summary>
		/// 指示記号のタイプ
		/// </summary>
		const Int16 SymbolPenWidth = 11;
		/// <summary>
		/// Both constants are applied by CreateSymbol as the pen and single pen of every inserted
		/// symbol. The pattern is also used for the symbol's code text in CreateSymbolText.
		/// </summary>
		const Int16 SymbolPenPattern = 1;

		/// <summary>
		/// Supplies mark length, pitch, arrow shape, size and angle, symbol distance, the color-fit
		/// option and the mark-position side.
		/// </summary>
		StandPipeMarkCreatePanel panel;
		/// <summary>
		/// Its BasePosition decides whether and how GetStandPipes reorders the pipes; the Select
		/// value keeps selection order.
		/// </summary>
		StandPipeMarkOrderPanel panelOrder;
		/// <summary>
		/// Supplies the arrow-direction override, top/bottom auto choice and the size-format
		/// options for the label.
		/// </summary>
		StandPipeMarkAutoCreatePanel autopanel;
		/// <summary>
		/// Font, scale and style source for the label and the symbol texts; also owns the dropper
		/// buttons.
		/// </summary>
		TextCreatePanelFormat1 panelFormat;
		/// <summary>
		/// The selection handed to OnInitialize; it is reused as the SelectItem whenever the
		/// command is back in its pipe-picking phase.
		/// </summary>
		SelectEntity selectEntity;
		/// <summary>
		/// Unique entities from GetEntities; GetStandPipes rebuilds standPipeInfos from this list
		/// every time it runs.
		/// </summary>
		List<DbEntity> entities;
		/// <summary>
		/// Vertex picker for the leader; index 0 is the first vertex and the base point tracks the
		/// last vertex or the start pipe.
		/// </summary>
		SelectPoint selectPoint;
		Polyline leaderLine;

		/// <summary>
		/// Together with the next field, identifies which StandPipeInfo the leader starts from. The
		/// pair 0/0 makes GetLeaderLineStartStandPipe fall back to the first pipe and store its IDs
		/// here.
		/// </summary>
		uint leaderLineExternalID;
		uint leaderLineEntityID;
		/// <summary>
		/// Clone of the last hovered point, so that ChangeTrackerClicked can redraw the preview
		/// with the rubber segment after the start pipe changes.
		/// </summary>
		SelectedPoint lastSelectedPoint;
		/// <summary>
		/// Current vertical pipes; cleared and refilled on every GetStandPipes call, so references
		/// to its items do not survive a rebuild.
		/// </summary>
		List<StandPipeInfo> standPipeInfos;

		List<StyleInfo> styleInfos;
		/// <summary>
		/// Set by CreateMark(SelectedPoint) from the first vertex; CreateLine, the mark builder and
		/// the label width calculation read it afterwards.
		/// </summary>
		Viewport viewport;
		/// <summary>
		/// Chosen in OnInitialize from the command arguments (pipe or duct variant) and passed to
		/// AddLayerPanel.
		/// </summary>
		LayerPanelValueType layerPanelValueType;
		/// <summary>
		/// True when the command started on a preselection; OnEnter then ends the command after the
		/// first committed placement.
		/// </summary>
		bool commandEndFlag;

		/// <summary>
		/// Key shared by AddLayerPanel in OnInitialize and SetLayerInitial in OnStart.
		/// </summary>
		private const string LayerInitialKey = @"配管･ダクト･電気\竪管記号\";

		public bool noUpdateParameters;

		public StandPipeMarkCreate()
		{
			// Zero IDs mean no start pipe has been chosen yet.
			this.leaderLineExternalID = 0;
			this.leaderLineEntityID = 0;
			this.EnabledSelectExternal = true;
		}

		//----- コマンドの状態 -----
		public static new void OnCommandStatus(String[] cmd, String[] args, Database database, SelectEntity selectEntity, ValleLia.Tools.CommandStatus status)
		{
			// Disabled unless either nothing is preselected or at least one selected item passes
			// IsSelectableEntity.
			status.Enabled = false;

			if (selectEntity.TotalCount > 0)
			{
				// SetStatus only ever writes true, so concurrent writes from the parallel loop
				// cannot turn the command back off.
				Action<SelectedEntity, ParallelLoopState> setStatus = new CommandStatus(status).SetStatus;
				if (selectEntity.Count > 0)
				{
					// SetStatus calls Break on the first selectable entity, so IsCompleted is false
					// once an item among the drawing's own selection was selectable; in that case
					// the method returns here and the external items are not examined.
					if (!Parallel.ForEach(selectEntity.Items, setStatus).IsCompleted) return;
				}
				// Reached when the own-selection loop found nothing selectable or there were no
				// own items, so external references get their turn.
				if (selectEntity.ExternalCount > 0)
				{
					Parallel.ForEach(selectEntity.ExternalItems, setStatus);
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		//----- コマンドの初期化 -----
		public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			// Module-level selection is switched off so the picker returns individual pipes and
			// single lines.
			selectEntity.EnabledSelectModule = false;
			// Vertex snapping with layer and base floor checking for the leader vertices.
			this.selectPoint = new SelectPoint
			{
				CheckLayerAndBaseFloor = true,
				SelectMode = SelectPoint.SelectModeFlags.Vertex
			};

			// ObjectStart records a preselection; OnEnd, OnBack and OnEnterStatus behave
			// differently when it is set.
			this.ObjectStart = (selectEntity.TotalCount > 0);
			this.entities = this.GetEntities(selectEntity);
			// A null viewport makes GetStandPipe skip the visibility test and leaves
			// GetTopBottomStandPipe recording only each node's own ID; later calls with a viewport
			// fill in the full run.
			this.GetStandPipes(null);
			this.commandEndFlag = false;
			if (selectEntity.TotalCount > 0) this.commandEndFlag = true;

			this.panel = new StandPipeMarkCreatePanel(StandPipeMarkCreatePanel.MarkCreateMode.Auto, this.Database.Settings);
			this.panelOrder = new StandPipeMarkOrderPanel();
			this.autopanel = new StandPipeMarkAutoCreatePanel();
			this.panelFormat = new TextCreatePanelFormat1(TextCreatePanelFormat1.TextFormatTypes.StandardScale | TextCreatePanelFormat1.TextFormatTypes.Angle, this);
			this.noUpdateParameters = false;

			this.layerPanelValueType = LayerPanelValueType.SinglePipeLancePart;
			// A fourth argument equal to "Duct" selects the duct layer panel type; shorter
			// argument lists keep the pipe type.
			if (cmd.Length > 3 && cmd[3] == "Duct")
			{
				this.layerPanelValueType = LayerPanelValueType.DuctSinglePipeLancePart;
			}
			this.AddLayerPanel(this.layerPanelValueType, LayerInitialKey);

			this.AddDesignPanel(DesignPanelValueType.SymbolPartsSingle, true, true, true, false, false);
			// The dropper button of the format panel starts or cancels the "TextSetting" dropper
			// in OnTextSettingSpuitClicked.
			this.panelFormat.TextSettingSpuitClicked += new EventHandler(this.OnTextSettingSpuitClicked);

			this.AddPanel(this.autopanel, 10);
			this.AddPanel(this.panelOrder, 10);
			this.AddPanel(this.panel, 10);
			this.AddPanel(this.panelFormat, 20);
			this.AddHeightPanel("StandPipeMark");

			return true;
		}

		//----- コマンドの開始/終了 -----
		public override void OnStart()
		{
			if(Application.get_Debug("ラバー色表示"))
			{
				this.RubberColorInRubberEntities = true;
			}
			// Without pipes the command opens in the entity-picking phase; with a preselection it
			// goes straight to vertex picking from the start pipe.
			if (this.standPipeInfos.Count == 0)
			{
				this.OperationMessage = "竪管､竪ダクトを選択します";
				this.selectEntity.Clear();
				this.SelectItem = this.selectEntity;
			}
			else
			{
				this.OperationMessage = "引出し線の頂点を指定して、右クリックの｢確定（Enter）｣を選択します";
				this.SelectItem = this.selectPoint;
				StandPipeInfo si = this.GetLeaderLineStartStandPipe();
				this.selectPoint.SetBasePoint(si.Point);
				// The height panel is filled from the start pipe only when the user has not
				// enabled an explicit height.
				if (!this.HeightPanel.IsEnabledHeight)
				{
					this.SetHeightPanel(si);
				}
				if (this.selectPoint.Panel != null)
				{
					// Gives the point panel an angle pitch of "30" and a length pitch of 0.0 for
					// the leader vertices.
					String line = "30";
					this.selectPoint.Panel.AnglePitch = line;
					this.selectPoint.Panel.LengthPitchModel = 0.0;
				}
			}
			// Applies the initial layer for this command's key after the phase has been chosen.
			this.SetLayerInitial(StandPipeMarkCreate.LayerInitialKey);

		}

		public override void OnEnd()
		{
			this.selectPoint.Clear();
			// A preselection that started the command is left in place; an interactive one is
			// dropped.
			if (!this.ObjectStart)
			{
				this.selectEntity.Clear();
			}
		}

		public override void OnModeChanged()
		{
			// Drops picked vertices and resets the base point when the view mode changes.
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
		}

		//----- OnEnter処理 -----
		public override void OnEnter()
		{
			// Entity-picking phase: Enter rebuilds the pipes from the current selection and moves
			// to vertex picking if any vertical pipe was found.
			if (this.SelectItem == this.selectEntity)
			{
				if (this.selectEntity.TotalCount > 0)
				{
					this.entities = this.GetEntities(this.selectEntity);
					this.GetStandPipes(null);
					// When the selection holds no usable pipe, the command stays in the picking
					// phase with no message change.
					if (this.standPipeInfos.Count > 0)
					{
						this.OperationMessage = "引出し線の頂点を指定して、右クリックの｢確定（Enter）｣を選択します";
						this.SelectItem = this.selectPoint;
						StandPipeInfo si = this.GetLeaderLineStartStandPipe();
						this.selectPoint.SetBasePoint(si.Point);
						if (!this.HeightPanel.IsEnabledHeight)
						{
							this.SetHeightPanel(si);
						}
						if (this.selectPoint.Panel != null)
						{
							String line = "30";
							this.selectPoint.Panel.AnglePitch = line;
							this.selectPoint.Panel.LengthPitchModel = 0.0;
						}
					}
				}
				else
				{
					// Enter with an empty selection ends the command.
					this.CommandEnd();
				}
			}
			else if (this.SelectItem == this.selectPoint && this.selectPoint.Count > 0 &&
				this.CheckLayerIDAndFloor(null) == 0)
			{
				// Commit path, reached only with at least one vertex and a zero result from
				// CheckLayerIDAndFloor. The final entities are built without a rubber point and
				// then flushed.
				this.CreateMark(null);
				this.ClearTracker();
				this.FlushUpdateEntities();
				this.Invalidate();
				this.selectPoint.Clear();
				this.selectPoint.SetBasePoint();
				// After committing, the command returns to pipe picking so another group can be
				// annotated.
				this.selectEntity.Clear();
				this.OperationMessage = "竪管､竪ダクトを選択します";
				this.SelectItem = this.selectEntity;
				if(this.standPipeInfos != null) this.standPipeInfos.Clear();
				// A preselected start allows one placement only.
				if (this.commandEndFlag) this.CommandEnd();
			}
		}

		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
			// Enter is available once a vertex exists, or during interactive pipe picking.
			if (this.selectPoint.Count > 0)
			{
				status.Enabled = true;
			}
			else
			{
				status.Enabled = (!this.ObjectStart && this.SelectItem == this.selectEntity);
			}
		}

		//----- OnBack処理 -----
		public override void OnBack()
		{
			// Any uncommitted preview is thrown away before stepping back.
			this.CancelUpdateEntities();
			// From vertex picking (interactive start only), Back returns to pipe picking and
			// removes the start-pipe trackers.
			if (!this.ObjectStart && this.SelectItem == this.selectPoint)
			{
				this.ClearTracker();
				this.selectPoint.SetBasePoint();
				this.SelectItem = this.selectEntity;
				this.OperationMessage = "竪管､竪ダクトを選択します";
			}
			else if (this.FlushCount > 0)
			{
				// Otherwise the last committed placement is undone while there is one to undo.
				this.Undo();
			}
			else
			{
				// With nothing left to undo, Back ends the command and asks for the selection to
				// be restored.
				this.ReSelectOnEnd = true;
				this.CommandEnd();
			}
		}

		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
			status.Enabled = true;
		}

		//----- OnShownContextForm -----
		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		//----- ClickContextMenuItem -----
		public void ClickContextMenuItem(Object sender, EventArgs e)
		{
			this.OnEnter();
		}

		//----- OnSelectingEntity -----
		public override Boolean OnSelectingEntity(DbEntity entity)
		{
			// Restricts picking to entities accepted by IsSelectableEntity.
			Boolean ret = StandPipeMarkCreate.IsSelectableEntity(entity);
			return ret;
		}

		//----- OnMovePoint -----
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Each move starts from an empty preview; the old preview entities are cancelled
			// before rebuilding.
			this.CancelUpdateEntities();
			// Pipes are gathered again in the hovered viewport (or the first vertex's viewport) so
			// that visibility and clipping follow that view.
			this.GetStandPipes(tempItem.Viewport);
			// Before the first vertex, the base point is kept on the start pipe so the rubber
			// segment grows from it.
			if (this.selectPoint.Count == 0)
			{
				StandPipeInfo si = this.GetLeaderLineStartStandPipe();
				if (si == null) return;
				Point p = this.selectPoint.GetBasePoint();
				if (!p.IsEqual(si.Point))
				{
					this.selectPoint.SetBasePoint(si.Point);
				}
			}
			// Rebuilds the whole preview with the hovered point as the provisional last vertex.
			this.CreateMark(tempItem);
			this.ShowLeaderLineStartTrackers();
			// Stored for ChangeTrackerClicked.
			this.lastSelectedPoint = tempItem.Clone();
			this.Invalidate();
		}

		//----- OnLeavePoint -----
		public override void OnLeavePoint()
		{
			// Redraws the preview without the rubber point when the cursor leaves the drawing.
			this.CreateMark(null);
			this.Invalidate();
		}

		//----- OnSelectingPoint -----
		public override Boolean OnSelectingPoint(SelectedPoint tempItem)
		{
			// Rejects the click with an error when the mark length is below 0.01; the mark builder
			// also returns null for such lengths.
			if (this.panel.Length < 0.01)
			{
				Application.Message.Error(String.Format("竪管記号の長さに{0}未満の数値は指定できません。", 0.01));
				return false;
			}
			this.CancelUpdateEntities();
			this.GetStandPipes(tempItem.Viewport);
			// A vertex is accepted only when at least one vertical pipe is visible in the clicked
			// viewport.
			return (this.standPipeInfos.Count > 0);
		}
		
		public override void OnSelectChangedPoint()
		{
			// After a vertex is added, the preview is rebuilt without a rubber point and the base
			// point moves to the newest vertex, so the next rubber segment starts there.
			if(this.selectPoint.Count > 0)
			{
				this.CancelUpdateEntities();
				this.GetStandPipes(null);
				this.CreateMark(null);// 削除
				this.Invalidate();
				Int32 count = this.selectPoint.Count - 1;
				Point p = this.selectPoint[count].Point;
				this.selectPoint.SetBasePoint(p);
			}
			else
			{
				// With every vertex removed, the base point returns to the start pipe when there
				// is one.
				StandPipeInfo si = this.GetLeaderLineStartStandPipe();
				if (si != null)
				{
					this.selectPoint.SetBasePoint(si.Point);
				}
			}
		}

		public override void OnOptionSettingsChanged()
		{
			if(this.panelFormat != null)
			{
				this.panelFormat.OnOptionSettingsChanged();
			}
		}

		public override Boolean OnSpuitingEntity(String key, DbEntity entity)
		{
			// Plain Text and RouteInfomationText are both accepted as sources for the format
			// dropper.
			if (entity is Text)
			{
				return true;
			}
			else if(entity is RouteInfomationText)
			{
				return true;
			}
			return false;
		}

		public override void OnSpuitedEntity(String key, DbEntity entity)
		{
			// Only the "TextSetting" key copies font, spacing, margins, background and standard
			// scale into the format panel. Both dropper buttons are unchecked whatever the key or
			// entity type.
			if(key == "TextSetting")
			{
				if (entity is Text)
				{
					Text text = entity as Text;
					// The format and style are read, changed and written back as whole values so
					// that the panel receives the update.
					TextFormatSetting format = this.panelFormat.Format;
					format.FamilyName = text.FontName;
					format.TextSize = text.Size;
					format.Magnification = text.FontRatio;
					format.Bold = text.Bold;
					format.Italic = text.Italic;
					format.Space = text.CharVacancy;
					format.LineSpace = text.LineVacancy;
					format.LeftRightMargin = text.HorizontalMargin;
					format.TopBottomMargin = text.VerticalMargin;
					this.panelFormat.Format = format;
					TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;
					style.Background = text.Background;
					this.panelFormat.Style = style;
					this.panelFormat.StandardScale = text.StandardScale;
				}
				else if (entity is RouteInfomationText)
				{
					RouteInfomationText text = entity as RouteInfomationText;
					TextFormatSetting format = this.panelFormat.Format;
					format.FamilyName = text.FontName;
					format.TextSize = text.Size;
					format.Magnification = text.FontRatio;
					format.Bold = text.Bold;
					format.Italic = text.Italic;
					format.Space = text.CharVacancy;
					format.LineSpace = text.LineVacancy;
					format.LeftRightMargin = text.HorizontalMargin;
					format.TopBottomMargin = text.VerticalMargin;
					this.panelFormat.Format = format;
					TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;
					style.Background = text.Background;
					this.panelFormat.Style = style;
					this.panelFormat.StandardScale = text.StandardScale;
				}
			}
			this.panelFormat.SelectSpuitChecked = false;
			this.panelFormat.TextSettingSpuitChecked = false;
		}

		public override void OnCancelSpuitEntity(String key)
		{
			this.panelFormat.SelectSpuitChecked = false;
			this.panelFormat.TextSettingSpuitChecked = false;
		}

		//
		// 竪管のマーカー描画
		//
		private StandPipeLance CreateMark(Point point, UInt32 externalID, UInt32 standPipeID, SelectedPoint sp, String floorName)
		{
			// Builds one mark for a single pipe. It takes color, pen and code from the pipe's
			// single line, its purpose or the design panel, then arrow direction and shape.
			StandPipeLance ent = (StandPipeLance)this.CreateEntity(typeof(StandPipeLance));
			FacilityEntity fent = this.FindEntity(externalID, standPipeID) as FacilityEntity;
			ContainerNode containerNode;
			UInt32 singleID = 0;
			// singleID stays 0 when the pipe has no container node or the node lists no single
			// IDs.
			if (fent != null && (containerNode = fent.ContainerNode) != null && containerNode.SingleIDCount > 0)
			{
				singleID = containerNode.get_SingleID(0);
			}
			SingleLine sl = (SingleLine)this.FindEntity(externalID, singleID);

			ent.LayerID = this.GetLayerID();
			// With the color-fit option, the mark takes the pipe's display color in the picked
			// viewport; otherwise it takes the design panel color.
			if (fent != null && this.panel.FitSpearColor)
			{
				ent.PenColor = fent.GetDisplayColor(sp.Viewport);
			}
			else
			{
				ent.PenColor = this.DesignPanel.Color;
			}
			// Pen width and pattern come from the single line. A value of 0 falls back to its
			// layer's nonzero value, e.g. line width 0 with layer width 13 gives 13. The layer is
			// looked up in the external database when externalID is nonzero.
			if (sl != null)
			{
				Layer layer = null;
				if (externalID != 0)
				{
					var db = this.ExternalReferenceDatabases.Find(externalID);
					layer = db?.Database.Layers.FindLayer(sl.LayerID);
				}
				else
				{
					layer = this.Layers.FindLayer(sl.LayerID);
				}
				ent.PenWidth = sl.SinglePenWidth;
				if (sl.SinglePenWidth == 0 && layer is object)
				{
					short stemp = layer.SinglePenWidth;
					if (stemp != 0)
					{
						ent.PenWidth = stemp;
					}
				}
				ent.PenPattern = sl.SinglePenPattern;
				if (sl.SinglePenPattern == 0 && layer is object)
				{
					short stemp = layer.SinglePenPattern;
					if (stemp != 0)
					{
						ent.PenPattern = stemp;
					}
				}
				ent.Code = sl.Code;
				ent.CodePartsPathMode = sl.CodePartsPathMode;
			}
			else
			{
				// Without a single line, the design panel pattern is used unless the pipe has a
				// purpose, whose single width and pattern then replace it.
				ent.PenPattern = this.DesignPanel.Pattern;
				if (fent != null)
				{
					Purpose purpose = this.FindEntity(fent.ExternalID, fent.PurposeID) as Purpose;
					if (purpose != null)
					{
						ent.PenWidth = purpose.SinglePenWidth;
						ent.PenPattern = purpose.SinglePenPattern;
						// QuoteCode stores the purpose's note text code with path mode off;
						// otherwise the purpose's parts path is stored with path mode on.
						if (purpose.QuoteCode)
						{
							ent.Code = purpose.GetNoteTextCode();
							ent.CodePartsPathMode = false;
						}
						else
						{
							ent.Code = purpose.CodePartsPath;
							ent.CodePartsPathMode = true;
						}
					}
				}
			}

			if (this.viewport != null)
			{
				ent.ViewportName = this.viewport.Name;
			}

			// Only model-space marks get a standard scale; paper marks get 0.
			if (ent.IsModel)
			{
				ent.StandardScale = this.GetStandardScale(sp?.Viewport, ent.OwnerDrawingSurface);
			}
			else
			{
				ent.StandardScale = 0.0;
			}

			ent.Point = point;
			// Lengths below 0.01 return null, and CreateMark(SelectedPoint) then cancels the whole
			// preview.
			if(this.panel.Length < 0.01)
			{
				return null;
			}
			ent.Length = this.panel.Length;

			// st keeps the direction implied by the pipe. It is compared against the final
			// ArrowDirection further down, so it must not be overwritten by the panel override.
			StandPipeLance.StreamType st = StandPipeLance.StreamType.None;
			ent.ArrowDirection = StandPipeLance.StreamType.None;
			if (fent != null)
			{
				// 流れの向きを設定する
				Point vector = fent.Vector;
				// The riser counts as reversed when its route vector points downward, meaning its
				// valvavan product with +Z is negative.
				Boolean blRever = Point.Valvavan(Point.ZVector, vector) < 0.0 ? true : false;
				Purpose purpose = this.FindEntity(fent.ExternalID, fent.PurposeID) as Purpose;
				if (purpose != null)
				{
					// A purpose that does not reverse flow inverts the flag. A downward pipe then
					// gives LowerStream and an upward pipe gives UpperStream; a reversing purpose
					// gives the opposite.
					if (!purpose.IsFlowReverse())
					{
						blRever = (!blRever);
					}
				}
				st = (!blRever) ? StandPipeLance.StreamType.LowerStream : StandPipeLance.StreamType.UpperStream;
				ent.ArrowDirection = st;
				// A purpose with no flow hides the arrow, but st keeps the computed direction.
				if (purpose != null && purpose.IsFlowNone())
				{
					ent.ArrowDirection = StandPipeLance.StreamType.None;
				}
			}

			// Panel values 0, 1 and 2 force up, down or no arrow; any other value leaves the
			// computed direction.
			switch (this.autopanel.ArrowDirection)
			{
				case 0:
					ent.ArrowDirection = StandPipeLance.StreamType.UpperStream;
					break;
				case 1:
					ent.ArrowDirection = StandPipeLance.StreamType.LowerStream;
					break;
				case 2:
					ent.ArrowDirection = StandPipeLance.StreamType.None;
					break;
			}
			if (!String.IsNullOrEmpty(floorName))
			{
				ent.BaseFloor = floorName;
			}
			// When the forced arrow opposes the pipe's computed flow, a local pipe (ExternalID 0)
			// is passed to its container's StandPipeMarkContainer. A false result stocks an error
			// message.
			if ((st == StandPipeLance.StreamType.UpperStream && ent.ArrowDirection == StandPipeLance.StreamType.LowerStream) ||
				(st == StandPipeLance.StreamType.LowerStream && ent.ArrowDirection == StandPipeLance.StreamType.UpperStream))
			{
				// Without a facility entity or a container, the mark is returned at this point.
				if(fent == null) return ent;
				if (fent.ExternalID == 0)
				{
					Container container = this.FindEntity(fent.ContainerID) as Container;
					if (container == null) return ent;
					if (!container.StandPipeMarkContainer(fent))
					{
						Application.Message.Stock.Error("流れの自動調整が行えませんでした。");
					}
				}
			}
			// Shape flag 0 is the normal arrow, 1 a triangle, and anything else no arrow.
			switch (panel.ArrowShapeFlag)
			{
				case 0: ent.ArrowShape = StandPipeLance.ArrowType.Normal; break;
				case 1: ent.ArrowShape = StandPipeLance.ArrowType.Triangle; break;
				default: ent.ArrowShape = StandPipeLance.ArrowType.None; break;
			}

			ent.ArrowSize = this.panel.ArrowSize;
			ent.ArrowAngle = this.panel.Angle;
			ent.ArrowVector = sp.Vector;
			// Only marks on local pipes take the pipe's ID as their EntityID.
			if (externalID == 0)
			{
				ent.EntityID = standPipeID;
			}
			return ent;
		}

		//
		// 竪管のマーカー描画（マーカーと引出線）
		//
		private void CreateMark(SelectedPoint tempPoint)
		{
			// 生成する引出し線と竪管引出し線記号を格納するリスト
			DbEntities ret_ents = new DbEntities();

			// Builds the full preview or final result: leader polyline, one mark per pipe,
			// optional symbols, a line under the marks and the label. Anything created earlier but
			// not flushed is cancelled first.
			this.CancelUpdateEntities();
			if (this.standPipeInfos.Count == 0)
			{
				return;
			}
			// The first vertex anchors everything; when none is picked yet, the hovered point
			// takes its place, and with neither present nothing is drawn.
			SelectedPoint sp0 = this.selectPoint[0];
			if (sp0 == null)
			{
				sp0 = tempPoint;
				if (tempPoint == null)
				{
					return;
				}
			}
			// Records (external, ID) pairs already marked, so that non-straight pipes sharing a
			// run get only one mark.
			EntityKeySet addedKeys = new EntityKeySet();
			this.viewport = sp0.Viewport;
			StandPipeInfo tlStandPipeInfo = this.GetLeaderLineStartStandPipe();
			FacilityEntity tlFent = this.GetDoubleEntity(this.FindEntity(tlStandPipeInfo.ExternalID, tlStandPipeInfo.ID)) as FacilityEntity;

			// レイヤ高さ取得
			String baseFloorName = null;
			// The base floor comes from the height panel when the user enabled a height, otherwise
			// from the start pipe's floor.
			if(this.HeightPanel.IsEnabledHeight)
			{
				baseFloorName = this.HeightPanel.BaseFloor;
			}
			else if (tlFent != null)
			{
				baseFloorName = tlFent.BaseFloorName;
			}

			// 竪管引出し線
			Polyline leaderLine = (Polyline)this.CreateEntity(typeof(Polyline));
			leaderLine.LayerID = this.GetLayerID();
			leaderLine.PenColor = this.DesignPanel.Color;
			leaderLine.PenWidth = this.DesignPanel.Width;
			leaderLine.PenPattern = this.DesignPanel.Pattern;
			leaderLine.Paint = this.DesignPanel.Paint;
			leaderLine.ViewportName = this.viewport.Name;
			if(!String.IsNullOrEmpty(baseFloorName))
			{
				leaderLine.BaseFloor = baseFloorName;
			}

			leaderLine.ClearPoints();

			{
				// The leader starts at the start pipe's plan position, raised to the first
				// vertex's Z so the whole polyline lies at vertex height.
				Point tlp = tlStandPipeInfo.Point;
				tlp.Z = sp0.Point.Z;
				leaderLine.Add(tlp);
			}
			leaderLine.Add(sp0.Point);
			for (Int32 i = 1; i < this.selectPoint.Count; i++)
			{
				Point p = this.selectPoint[i].Point;
				leaderLine.Add(p);
			}
			// The rubber point is appended only after a real vertex exists; before that the
			// hovered point is already sp0.
			if (tempPoint != null && this.selectPoint.Count > 0)
			{
				leaderLine.Add(tempPoint.Point);
			}

			// Panel pitch divided by viewport scale gives model spacing, e.g. pitch 5 at scale
			// 0.01 is 500.
			Double scale = sp0.Viewport.Scale;
			Double pitch = this.panel.Pitch / scale;

			// マーカーの設置点は最後に指定した点からスタート
			Int32 lastIndex = leaderLine.Points.Count - 1;
			Point markStart = leaderLine.Points[lastIndex];

			// テキスト（ループ外）
			RouteInfomationText text = this.CreateText(sp0);
			// A label that could not be created cancels the whole preview.
			if (text == null)
			{
				this.CancelUpdateEntities();
				return;
			}
			ret_ents.Add(text);

			// マーカー（ループ内）
			Boolean isRefrigerant = false;
			// dv is the direction in which the marks advance; nv (dv crossed with the normal) is
			// used below to lift the label off the line.
			Point dv = sp0.Vector;
			Point nv = Point.Cross(sp0.Vector, sp0.Normal);
			Int32 mindx;
			Int32 aindx = 0;
			// aindx walks every pipe while mindx counts placed marks. A skipped pipe decrements
			// mindx before the loop increments it, so pipes A, skipped B, C get slots 0 and 1 with
			// no gap, and mindx ends equal to the number of marks.
			for (mindx = 0 ; aindx < this.standPipeInfos.Count; aindx++, mindx++)
			{
				if (!this.standPipeInfos[aindx].IsStraight)
				{
					Boolean hasEntity = false;
					foreach (EntityKey ek in addedKeys)
					{
						if (this.standPipeInfos[aindx].ExternalID == ek.ExternalID && this.standPipeInfos[aindx].IDs.Contains(ek.EntityID))
						{
							mindx--;
							hasEntity = true;
							break;
						}
					}
					if (hasEntity) continue;
				}
				UInt32 basestandPipeID = this.standPipeInfos[aindx].ID;
				addedKeys.Add(this.standPipeInfos[aindx].ExternalID, basestandPipeID);

				StandPipeInfo tempInfo = this.standPipeInfos[aindx];
				// Pipes grouped under a parallel top use the top's ID and external ID for the
				// mark.
				StandPipeInfo targetInfo = tempInfo.ParallelTopInfo;
				if (targetInfo != null)
				{
					tempInfo = targetInfo;
				}
				UInt32 standPipeID = tempInfo.ID;
				Point hstStandPipePoint = tlStandPipeInfo.Point;
				Point mvp = new Point();
				if (tempPoint != null)
				{
					mvp = tempPoint.Point;
				}
				else if (this.selectPoint.Count > 0)
				{
					Int32 i5 = this.selectPoint.Count - 1;
					mvp = this.selectPoint[i5].Point;
				}
				else
				{
					mvp = hstStandPipePoint;
				}
				Point vn = this.viewport.Normal;
				Point vv = this.viewport.Vector;
				// isUpper is true when the cursor (or last vertex, or the start pipe itself) lies
				// at a non-negative revised angle from the start pipe in the viewport plane.
				Double ang = Angle.Revise(Plane.GetAngle(hstStandPipePoint, vn, vv, mvp));
				Boolean isUpper = (ang >= 0) ? true : false;
				if (this.autopanel != null)
				{
					if(this.autopanel.IsAutoCheckTopBottom)
					{
						// With auto top/bottom on and a run of several pieces, the mark attaches
						// to the top piece when the leader goes upward and to the bottom piece
						// otherwise.
						if (this.standPipeInfos[aindx].IDs.Count > 1)
						{
							standPipeID = (isUpper) ? this.standPipeInfos[aindx].TopID : this.standPipeInfos[aindx].BottomID;
						}
					}
				}

				// マーカーの配置
				Point mv = dv * (mindx * pitch);
				Point sp = markStart + mv;
				StandPipeLance sl = this.CreateMark(sp, tempInfo.ExternalID, standPipeID, sp0, baseFloorName);
				// A null mark means the length was too small, so nothing of this preview is kept.
				if (sl == null)
				{
					this.CancelUpdateEntities();
					return;
				}
				ret_ents.Add(sl);
				// Symbols are looked up with the pipe's own StandPipeInfo and external ID, but
				// with the chosen mark ID.
				if(this.panel.DoInsertSymbol)
				{
					UInt32 standPipeItemExternalID = standPipeInfos[aindx].ExternalID;
					// 指示記号のヒモ付
					DbEntities symbols = CreateSymbols(sp0, sl, this.standPipeInfos[aindx], isUpper, standPipeItemExternalID, standPipeID, baseFloorName);
					if (symbols.Count > 0)
					{
						ret_ents.Add(symbols);
					}
				}
				FacilityEntity fent = FindEntity(tempInfo.ExternalID, standPipeID) as FacilityEntity;
				if (fent != null)
				{
					// Once one pipe is found to be refrigerant, the flag stays true for the label.
					if (!isRefrigerant)
					{
						isRefrigerant = fent.IsRefrigerantPipe();
					}

					Point v = fent.BasePoint;
					// The label registers each pipe as a lead target, with the entity's base point
					// when the entity exists.
					text.AddLeadLineEntity(fent.ExternalID, fent.ID, v);
				}
				else
				{
					text.AddLeadLineEntity(tempInfo.ExternalID, standPipeID);
				}
			}

			// 説明文字に対するサイズ表記の追加
			if (autopanel != null)
			{
				String originFormat;
				// The refrigerant size format has its format list replaced by a single "c0" for
				// number-only or "b0" otherwise, and is then re-joined.
				if (isRefrigerant && autopanel.RefrigerantSizeMark)
				{
					originFormat = GetRouteInfomationTextFormat("冷媒サイズ記号(円)");
					StringCollection formatObject = new StringCollection();
					StringCollection formatObjectIndex = new StringCollection();
					StringCollection formatValues = new StringCollection();
					StringCollection formats = new StringCollection();
					StringCollection formatStyles = new StringCollection();
					StringConvert.DivStringFormat(originFormat, formatObject, formatObjectIndex, formatValues, formats, formatStyles);
					formats.Clear();
					if (autopanel.IsNumberOnly)
					{
						formats.Add(@"c0");
					}
					else
					{
						formats.Add(@"b0");
					}
					originFormat = StringConvert.JoinStringFormat(formatObject, formatObjectIndex, formatValues, formats, formatStyles);
				}
				else
				{
					originFormat = GetRouteInfomationTextFormat("サイズ");
					// The plain size format swaps the FormatedSize property for its no-unit
					// variant when number-only is on.
					if (autopanel.IsNumberOnly)
					{
						List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(originFormat);
						foreach (StringConvert.FormatComponent fc in list)
						{
							if (fc.PropertyID == "FormatedString.FormatedSize")
							{
								fc.PropertyID = @"FormatedString.FormatedSizeNoUnit";
							}
						}
						originFormat = StringConvert.JoinStringFormat(list);
					}
				}
				text.OriginFormat = originFormat;
			}
			// 説明文字の配置
			TextFormatSetting format = this.panelFormat.Format;
			// Label width, converted to model length under the Scaling option: multiplied by the
			// label's standard scale when that is nonzero, otherwise divided by the viewport
			// scale.
			Double textWidth = text.GetRefrigerantTextWidth(this.viewport); // 文字の幅のサイズ

			if (format.Scaling)
			{
				Viewport vp = this.viewport;
				if (vp != null && vp.Scale != 0.0)
				{
					if (text.StandardScale != 0.0)
					{
						textWidth = text.StandardScale * textWidth;
					}
					else
					{
						textWidth = textWidth / viewport.Scale;
					}
				}
			}
			Double ll = 0.0;
			// With at least one mark, a line runs from markStart over all marks plus the label
			// width. The label is moved to one unit before the marks' end and 0.3/scale to the
			// side. For 2 marks at pitch 500, lll is 1000 and the label sits at 999 along dv.
			if (mindx > 0)
			{
				Double lll = mindx * pitch;
				Point p8 = dv * (lll + textWidth);
				Point p7 = markStart + p8; // 引出し線の終点
				ValleLia.Entities.General.Line line3 = this.CreateLine(markStart, p7, baseFloorName);
				ret_ents.Add(line3);
				// ll keeps the line length for the right-side shift applied at the end.
				ll = line3.Length;
				Point p1 = nv * (0.3 / viewport.Scale); // 引出し線の終点に書く余白の描画のベクトル
				Point p2 = dv * (lll - 1.0); // 文字設置点までの余白ベクトル
				Point p3 = markStart + p2 - p1; // 余白中のテキストの場所
				Point p4 = text.BasePoint; // テキスト位置
				Point p5 = p3 - p4; // テキスト位置からの余白中のテキストの場所
				text.Offset = p5; // テキストの移動

			}
			// norm is the first vertex's direction turned 60 degrees about Z, the direction of the
			// end segment added below.
			Point norm = sp0.Vector;
			norm.RotateZ(60);
			Int32 count = leaderLine.Points.Count;
			if (this.panel.IsMarkPositionLeft && count >= 2)
			{
				// The end segment is the mark length times the panel standard scale when that is
				// positive, otherwise the mark length divided by the viewport scale.
				Double stdReverseScale = this.panelFormat.StandardScale;
				Double xNeko;
				if (stdReverseScale > 0.0)
				{
					xNeko = this.panel.Length * stdReverseScale;
				}
				else
				{
					Double vpScale = this.viewport.Scale;
					xNeko = this.panel.Length / vpScale;
				}

				Point HighBasePoint = leaderLine.Points[count - 1];
				Point newPoint1 = norm * xNeko;
				Point newPoint2 = HighBasePoint + newPoint1;
				Line xNekoLine = new Line(HighBasePoint, newPoint2);
				if (!this.panel.IsMarkPositionLeft)
				{

					Point moveP = -sp0.Vector * ll;
					xNekoLine.Move(moveP);
				}
				// Counts trailing leader segments that are zero-length or parallel to the new
				// segment, walking back from the end. For 3 points whose last segment is parallel,
				// the count is 1.
				Int32 lineReplaceCount = 0;
				for (Int32 idx = count - 1; idx >= 1; idx--)
				{
					Point p = leaderLine.Points[idx - 1];
					Point p8 = leaderLine.Points[idx];
					Line line4 = new Line(p8, p);
					if (!Calc.IsNearZero(line4.Length())
						&& !xNekoLine.Vector.IsParallel(line4.Vector))
					{
						break;
					}
					lineReplaceCount++;
				}
				// Those trailing points are removed (the last lineReplaceCount points), and the
				// segment end nearer to the new last point is appended.
				if (lineReplaceCount > 0)
				{
					leaderLine.Points.RemoveRange(count - lineReplaceCount, lineReplaceCount);
					Point xp = leaderLine.Points.LastPoint;
					Double subS = (xp - xNekoLine.S).Length();
					Double subE = (xp - xNekoLine.E).Length();
					if (subS < subE)
					{
						leaderLine.Add(xNekoLine.S);
					}
					else
					{
						leaderLine.Add(xNekoLine.E);
					}
				}
			}

			// For right-side placement, every entity in ret_ents moves back by ll along the first
			// vertex direction: labels through Offset, others through BasePoint. The leader
			// polyline is not in ret_ents and stays where it is.
			if (!this.panel.IsMarkPositionLeft)
			{
				foreach (DbEntity item in ret_ents)
				{
					Entity entity = item as Entity;
					if (entity is object)
					{
						Point moveP = -sp0.Vector * ll;
						if ((item as Entity).GetType() != typeof(RouteInfomationText))
						{
							Point p = (item as Entity).BasePoint + moveP;
							(item as Entity).BasePoint = p;
						}
						else
						{
							RouteInfomationText tx_ti = item as RouteInfomationText;
							Point p = tx_ti.Offset + moveP;
							tx_ti.Offset = p;
						}
					}

				}
			}
		}

		//
		// 直線の描画
		//
		private ValleLia.Entities.General.Line CreateLine(Point s, Point e, String floorName)
		{
			// Plain line with design panel pen on the command layer. It reads this.viewport, so
			// CreateMark must have set the viewport first.
			ValleLia.Entities.General.Line line = (ValleLia.Entities.General.Line)this.CreateEntity(typeof(ValleLia.Entities.General.Line));
			line.StartPoint = s;
			line.EndPoint = e;
			line.LayerID = this.GetLayerID();
			line.PenColor = this.DesignPanel.Color;
			line.PenWidth = this.DesignPanel.Width;
			line.PenPattern = this.DesignPanel.Pattern;
			line.ViewportName = this.viewport.Name;
			if (!String.IsNullOrEmpty(floorName))
			{
				line.BaseFloor = floorName;
			}
			return line;
		}

		//
		// テキストの、初期設定値を蓄え、描画
		//
		private RouteInfomationText CreateText(SelectedPoint p1)
		{
			// Configures the label from the format panel and design panel. Its position is locked
			// and its angle follows the picked vector.
			RouteInfomationText text = (RouteInfomationText)this.CreateEntity(typeof(RouteInfomationText));

			Viewport p0 = p1.Viewport;
			text.SetCommonMode(null, p0, this.DesignPanel.ModelMode);

			text.TextPositionLocked = true;

			TextFormatSetting format = this.panelFormat.Format;

			text.StandardScale = this.GetStandardScale(p1?.Viewport, text.OwnerDrawingSurface);
			text.FontName = format.FamilyName;
			text.Bold = format.Bold;
			text.Italic = format.Italic;
			text.Size = format.TextSize;
			text.FontRatio = format.Magnification;
			text.CharVacancy = format.Space;
			text.LineVacancy = format.LineSpace;
			text.HorizontalMargin = format.LeftRightMargin;
			text.VerticalMargin = format.TopBottomMargin;

			text.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftTop;

			TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;

			text.TextType = ValleLia.Primitives.Text.DrawingType.Above;
			text.Background = style.Background;
			text.Lateral = false;
			text.Placement = ValleLia.Drawing.Text.Alignment.Center;
			text.HaveLine = false;
			Point v = Point.Empty;
			text.LeadLineOffset = v;
			text.ArrowType = EdgeMark.Type.None;
			text.Decoration = ValleLia.Primitives.Text.DecorationType.None;

			text.LayerID = this.GetLayerID();

			text.PenColor = this.DesignPanel.Color;
			text.PenWidth = this.DesignPanel.Width;
			text.PenPattern = this.DesignPanel.Pattern;
			text.Tentative = false;
			text.BaseAlignmentManualed = false;
			text.BaseAngleMode = RouteInfomationText.BaseAngleModeType.Vector;
			text.Normal = p1.Normal;
			text.Vector = p1.Vector;
			// The picked vector is mapped into viewport space; its XY angle becomes OffsetAngle
			// only when it is not near zero.
			Matrix tmx = p1.Viewport.TransformMatrix;
			Point v2 = p1.Vector * tmx;
			Double ang = v2.AngleXY();
			if (!Calc.IsNearZero(ang))
			{
				text.OffsetAngle = ang;
			}
			text.ForStandPipe = true;

			return text;
		}

		//
		// 指示記号の描画
		//
		private Symbol CreateSymbol(Point point, Point vector, PartsID symbolID, String entityTypeName, SelectedPoint sp, String floorName)
		{
			Symbol sym;
			IDrawingSurface ids = sp.Viewport;
			sym = (Symbol)this.CreateEntity(typeof(Symbol));
			sym.EntityTypeName = entityTypeName;
			sym.SetPartsID(symbolID);
			PartsAlignmentInfo pai = new PartsAlignmentInfo();
			pai.Point = point;
			Matrix reverse = ids.TransformReverseMatrix;
			// The symbol normal is +Z mapped back through the surface's reverse transform.
			Point defNorm = Point.ZVector * reverse;
			pai.Normal = defNorm;
			pai.Vector = vector;
			// The symbol scale is the reciprocal of the surface's TransformScale, e.g. 0.01 gives
			// 100, and 1.0 when the scale is 0.
			if (ids.TransformScale != 0.0)
			{
				pai.Scale = 1.0 / ids.TransformScale;
			}
			else
			{
				pai.Scale = 1.0;
			}
			sym.PartsAlignmentInfo = pai;
			sym.LayerID = this.GetLayerID();
			sym.PenColor = this.DesignPanel.Color;
			sym.PenWidth = StandPipeMarkCreate.SymbolPenWidth;
			sym.PenPattern = StandPipeMarkCreate.SymbolPenPattern;
			sym.SinglePenWidth = StandPipeMarkCreate.SymbolPenWidth;
			sym.SinglePenPattern = StandPipeMarkCreate.SymbolPenPattern;
			sym.ShowViewportName = sp.Viewport.Name;
			if (!String.IsNullOrEmpty(floorName))
			{
				sym.BaseFloor = floorName;
			}
			return sym;
		}

		//
		// 指示記号の描画
		//
		private DbEntities CreateSymbols(SelectedPoint p1, StandPipeLance lance, StandPipeInfo standPipeInfo, Boolean isUpper, UInt32 externalID, UInt32 standPipeID, String floorName)
		{
			DbEntities ents = new DbEntities();
			// Returns an empty collection when the pipe info, the facility entity or its routes
			// are missing.
			if (standPipeInfo == null) return ents;

			FacilityEntity fent = this.FindEntity(externalID, standPipeID) as FacilityEntity;
			if (fent == null) return ents;

			// Routes are collected up and down with equal size, using the pipe's normal as the
			// vertical route normal.
			GetRouteArg garg = new GetRouteArg();
			garg.UpperFlag = true;
			garg.LowerFlag = true;
			garg.SetSizeEqual();
			Point routeNormal = fent.Normal;
			garg.VerticalRouteNormal = routeNormal;

			DbEntities routes = fent.GetRouteWithParameter(p1.Viewport, garg);
			if (routes.Count == 0)
			{
				return ents;
			}

			// The Z range of the pipe's visible run, as stored by GetTopBottomStandPipe, bounds
			// which fittings qualify.
			Double minZ = System.Math.Min(standPipeInfo.Line.S.Z, standPipeInfo.Line.E.Z);
			Double maxZ = System.Math.Max(standPipeInfo.Line.S.Z, standPipeInfo.Line.E.Z);

			List<PartsInfo> partsInfos = new List<PartsInfo>();// 配管～竪管の範囲 配置する弁類の情報のリスト

			// A fitting qualifies when it is drawn, parallel to the pipe, and not a route node.
			// Its parent-side and first branch-side route nodes must belong to this pipe's IDs,
			// and its height must lie within the range, with near-equal values counting as inside.
			foreach (DbEntity e in routes)
			{
				FacilityEntity item = e as FacilityEntity;
				if (item == null) continue;
				if (item.IsDraw(p1.Viewport))
				{
					Point v1 = item.Vector;
					Point v2 = fent.Vector;
					if (v2.IsParallel(v1))
					{
						// 配管矩形が分岐継手の場合
						ContainerNode cn1 = item.GetContainerNode();
						if (cn1 is object && !cn1.IsRoute())
						{
							ContainerNode nt1 = cn1.GetRouteNodeOfParentSide();
							if (nt1 is object && !standPipeInfo.IDs.Contains(nt1.ID))
							{
								continue;
							}
							ContainerNode nt2 = cn1.GetRouteNodeOfBranchSide(0);
							if (nt2 is object && !standPipeInfo.IDs.Contains(nt2.ID))
							{
								continue;
							}
							Double l = item.CenterLinePoint.Z + item.ExternalBasePoint.Z;
							if ((!Calc.IsNearValue(minZ, l) && minZ > l) || (!Calc.IsNearValue(maxZ, l) && maxZ < l))
							{
								continue;
							}
							PartsInfo partsInfo = GetSymbolPartsOnLance(item);
							if (partsInfo is object)
							{
								partsInfos.Add(partsInfo);
							}
						}
					}
				}
			}
			if (partsInfos.Count == 0) return ents;

			partsInfos.Sort(PartsInfo.CompareByHeight);

			List<PartsInfo> addInfos = new List<PartsInfo>();

			Point sdp;
			Point middle = standPipeInfo.Line.Middle;
			Double midZ = middle.Z;
			Double pitch;
			Point startPoint;
			// Upward leaders take parts at or above the run's middle in sorted order, starting
			// from the mark's far end and stepping backward. Downward leaders take parts below the
			// middle, prepended so their order reverses, starting from the mark's start and
			// stepping forward.
			if (isUpper)
			{
				foreach (PartsInfo pi in partsInfos)
				{
					if (pi.Height >= midZ)
					{
						addInfos.Add(pi);
					}
				}
				startPoint = lance.GetEndPoint(p1.Viewport);
				pitch = -1;
			}
			else
			{
				foreach (PartsInfo pi in partsInfos)
				{
					if (pi.Height < midZ)
					{
						addInfos.Insert(0, pi);
					}
				}
				startPoint = lance.GetStartPoint();
				pitch = 1;
			}

			Viewport vp = p1.Viewport;
			Double disSym = this.panel.SymbolDistance;
			// The symbol distance is a paper value converted to model length.
			Double len = PaperToModel(disSym, vp, lance.OwnerDrawingSurface);
			Point wv = (lance.Vector * len) * pitch;
			Point sp = startPoint + wv;

			foreach (PartsInfo pi in addInfos)
			{
				Point v = lance.Vector;
				Symbol symb = this.CreateSymbol(sp, v, pi.SymbolID, pi.EntitiyTypeName, p1, floorName);
				Box box = symb.GetBoundingBox(this.viewport);
				ents.Add(symb);

				// Each code text is placed at the midpoint of box edges 0 and 3 of its symbol,
				// then the next symbol moves one distance further.
				Point basePoint = (box.get_Edge(0) + box.get_Edge(3)) * 0.5;
				Text txt = this.CreateSymbolText(p1, basePoint, pi.Code, floorName);
				ents.Add(txt);
				sdp = lance.Vector * len * pitch;
				sp += sdp;
			}
			return ents;
		}

		//
		// 指示記号の文字を描画
		//
		private Text CreateSymbolText(SelectedPoint p1, Point basePoint, String str, String floorName)
		{
			Text text = (Text)this.CreateEntity(typeof(Text));
			text.ViewportName = p1.Viewport.Name;

			// As with marks, only model-space texts get a standard scale.
			if (text.IsModel)
			{
				Viewport vp = p1.Viewport;
				text.StandardScale = this.GetStandardScale(vp, text.OwnerDrawingSurface);
			}
			else
			{
				text.StandardScale = 0.0;
			}

			TextFormatSetting format = this.panelFormat.Format;
			text.FontName = format.FamilyName;
			text.Bold = format.Bold;
			text.Italic = format.Italic;
			text.Size = format.TextSize;
			text.FontRatio = format.Magnification;

			text.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;

			TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;

			text.TextType = ValleLia.Primitives.Text.DrawingType.Above;
			text.Background = false;
			text.StringFormat = str;

			text.LayerID = this.GetLayerID();

			text.PenColor = this.DesignPanel.Color;
			text.PenWidth = this.DesignPanel.Width;
			text.PenPattern = StandPipeMarkCreate.SymbolPenPattern;

			text.BasePoint = basePoint;
			text.Normal = p1.Normal;
			text.Vector = p1.Vector;

			if (!String.IsNullOrEmpty(floorName))
			{
				text.BaseFloor = floorName;
			}

			return text;
		}

		//
		// フォーマットを返す
		//
		private String GetRouteInfomationTextFormat(String formatKeyName)
		{
			// Returns the first stand pipe mark format whose display name equals the key, or null
			// when the format lists are absent or nothing matches.
			if (Application.RouteInfomationFormats == null)
			{
				return null;
			}
			RouteInfomationFormatList list = Application.RouteInfomationFormats.StandPipeMarkFormats;
			if (list is object)
			{
				foreach (RouteInfomationFormat item in list)
				{
					if (StringConvert.GetDisplayNameOfStringFormat(item.Format) == formatKeyName)
					{
						return item.Format;
					}
				}
			}
			return null;
		}

		private Double GetStandardScale(Viewport viewport, IDrawingSurface ownerDrawingSurface)
		{
			// Zero or positive panel values are returned as is. A negative value means automatic:
			// the reciprocal of the viewport's TransformScale, then of the owner surface's, then
			// 1.0. For example, -1 with TransformScale 0.02 gives 50.
			Double ret = this.panelFormat.StandardScale;
			if (ret < 0.0)
			{
				if (viewport is object && viewport.TransformScale != 0.0)
				{
					ret = 1.0 / viewport.TransformScale;
				}
				else if (ownerDrawingSurface is object && ownerDrawingSurface.TransformScale != 0.0)
				{
					ret = 1.0 / ownerDrawingSurface.TransformScale;
				}
				else
				{
					ret = 1.0;
				}
			}
			return ret;
		}

		private Double PaperToModel(Double value, Viewport viewport, IDrawingSurface ownerDrawingSurface)
		{
			// A standard scale of 0 divides by TransformScale, using the base viewport for
			// flattened models. Otherwise the value is multiplied, e.g. 3 with scale 50 gives 150.
			Double std = this.GetStandardScale(viewport, ownerDrawingSurface);
			if (std == 0.0)
			{
				if (viewport.Type == DrawingSurfaceType.FlattenModel && viewport.BaseViewport is object)
				{
					value = value / viewport.BaseViewport.TransformScale;
				}
				else
				{
					value = value / viewport.TransformScale;
				}
			}
			else
			{
				value = std * value;
			}

			return value;
		}

		private void ShowLeaderLineStartTrackers()
		{
			// One clickable tracker for each visible pipe other than the current start pipe; none
			// when there is at most one pipe.
			this.ClearTracker();
			if (this.standPipeInfos.Count <= 1) return;

			StandPipeInfo lst = this.GetLeaderLineStartStandPipe();
			UInt32 le = lst.ExternalID;
			UInt32 lid = lst.ID;
			foreach (StandPipeInfo c in this.standPipeInfos)
			{
				UInt32 ce = c.ExternalID;
				if (ce == le && c.ID == lid) continue;

				FacilityEntity fent = this.GetDoubleEntity(this.FindEntity(ce, c.ID)) as FacilityEntity;
				if (fent == null || !fent.IsDraw(this.CurrentViewport))
				{
					continue;
				}
				Tracker t = new Tracker();
				t.Type = TrackerType.ModifyPoint;
				t.ClientColorNo = SystemColorNo.PreviousColor;
				// ChangeTrackerClicked reads the external ID back from the parentheses and the
				// entity ID from the brackets of this name.
				t.Name = String.Format("ModifyPoint({0})[{1}]", c.ExternalID, c.ID);
				t.LayoutID = this.CurrentLayoutID;
				t.Viewport = this.CurrentViewport;
				t.Point = c.Point;
				t.Clicked += new TrackerEventHandler(this.ChangeTrackerClicked);
				this.AddTracker(t);
			}
		}

		private void ChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			this.CancelUpdateEntities();
			// The clicked pipe becomes the leader start; vertices are dropped and the preview is
			// redrawn from it with the last hovered point.
			this.leaderLineExternalID = (UInt32)StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
			this.leaderLineEntityID = (UInt32)StringConvert.GetParameterBracketToInt(tracker.Name, 0);
			StandPipeInfo si = this.GetLeaderLineStartStandPipe();
			if (si is object)
			{
				this.selectPoint.Clear();
				this.selectPoint.SetBasePoint(si.Point);
				this.CreateMark(this.lastSelectedPoint);
				this.ShowLeaderLineStartTrackers();
				this.Invalidate();
			}
		}

		private StandPipeInfo GetLeaderLineStartStandPipe()
		{
			// Returns the stored start pipe, or resets the stored IDs to the first pipe when the
			// stored pair no longer matches; null only for an empty list.
			if (this.standPipeInfos.Count == 0)
			{
				return null;
			}
			foreach (StandPipeInfo si in this.standPipeInfos)
			{
				if (si.ExternalID == this.leaderLineExternalID && si.ID == this.leaderLineEntityID)
				{
					return si;
				}
			}
			this.leaderLineExternalID = this.standPipeInfos[0].ExternalID;
			this.leaderLineEntityID = this.standPipeInfos[0].ID;
			return this.standPipeInfos[0];
		}

		private List<DbEntity> GetEntities(SelectEntity selectEntity)
		{
			List<DbEntity> list = new List<DbEntity>();
			EntityKeySet keySet = new EntityKeySet();
			// Single lines are replaced by the parallel center-line entities listed for their
			// viewport, not added themselves. Every entity enters once per (external, ID) pair.
			foreach (SelectedEntity se in selectEntity.GetTotalSelectedEntityList())
			{
				UInt32 exID = se.Entity.ExternalID;
				// 単線
				if (se.Entity.GetType() == typeof(SingleLine))
				{
					// 指定した単線から並行中心線を取得
					List<UInt32> ids = ((SingleLine)se.Entity).GetSingleLineIDs(se.Viewport.ID);
					if (ids is object)
					{
                        foreach (UInt32 id in ids)
                        {
                            if (!keySet.Contains(exID, id))
                            {
                                DbEntity mitem = FindEntity(exID, id);
                                if (mitem is object)
                                {
                                    list.Add(mitem);
                                    keySet.Add(exID, id);
                                }
                            }
                        }
                    }
				}
				else if (!keySet.Contains(exID, se.Entity.ID))
				{
					list.Add(se.Entity);
					keySet.Add(exID, se.Entity.ID);
				}
			}
			return list;
		}

		private void GetStandPipes(Viewport viewport)
		{
			// 作成時の input vp か指示されたvp
			Viewport pickVp = null;
            // The first vertex's viewport takes priority over the argument, so pipes stay tied to
            // the view where placement began.
            if (this.selectPoint is object && this.selectPoint.Count > 0)
            {
                var pickLast = this.selectPoint[0];
                pickVp = pickLast.Viewport;
            }
            if (pickVp is null)
            {
                pickVp = viewport;
			}

			if (this.standPipeInfos == null)
			{
				this.standPipeInfos = new List<StandPipeInfo>();
			}
			this.standPipeInfos.Clear();

			if (this.entities != null)
			{
				// Maps a base pipe key to the IDs of other pieces in the same parallel group;
				// GetStandPipe fills it.
				Dictionary<EntityKey, List<UInt32>> sameParallels = new Dictionary<EntityKey, List<uint>>();
				// entities の全探査
				foreach (DbEntity ent in this.entities)
				{
					this.GetStandPipe(pickVp, ent, sameParallels);
				}

				// For each group, a top info is built from the base pipe's first ID at its node
				// line start plus external base point. It is then attached to the base and to
				// every listed piece.
				foreach(EntityKey baseKey in sameParallels.Keys)
				{
					StandPipeInfo baseInfo = null;
					StandPipeInfo topInfo = null;
					foreach(StandPipeInfo info in this.standPipeInfos)
					{
						if(info.ExternalID == baseKey.ExternalID && info.ID == baseKey.EntityID)
						{
							baseInfo = info;
							break;
						}
					}
                    if (baseInfo is object)
                    {
	                    FacilityEntity fent = (FacilityEntity)this.FindEntity(baseInfo.ExternalID, baseInfo.IDs[0]);
                        ContainerNode cn;
                        Container c1 = this.FindEntity(fent.ExternalID, fent.ContainerID) as Container;
                        if (c1 is object && (cn = c1.Nodes.Find(fent.ID)) is object)
                        {
                            topInfo = new StandPipeInfo();
                            Point refpoint = fent.ExternalBasePoint;
                            Line line = cn.Movement.GetLine();
                            Point p = line.S + refpoint;
                            topInfo.Point = p;
                            topInfo.Size = fent.ChainedItems[ValleLia.Entities.Facility.Pipe.ChainedItemName.PartsSize].Size;
                            topInfo.InsulationThickness = fent.InsulationThickness;
                            topInfo.ExternalID = fent.ExternalID;
                            topInfo.ID = fent.ID;
                            baseInfo.ParallelTopInfo = topInfo;
                        }
                    }

					if(topInfo is object)
					{
						foreach(UInt32 entID in sameParallels[baseKey])
						{
							foreach(StandPipeInfo info in this.standPipeInfos)
							{
								if(info.ExternalID == baseKey.ExternalID && info.ID == entID)
								{
									info.ParallelTopInfo = topInfo;
									break;
								}
							}
						}
					}
				}
                // Pipes stay in selection order when the order panel is set to Select.
                if (this.panelOrder is object && this.panelOrder.BasePosition != StandPipeMarkOrderPanel.BasePositionType.Select)
                    SortStandPipes(pickVp);
			}
		}

		private void GetStandPipe(Viewport viewport, DbEntity ent, Dictionary<EntityKey, List<UInt32>> sameParallels)
		{
			// Single lines resolve to their route entity; other entity kinds pass through.
			FacilityEntity fent = this.GetDoubleEntity(ent) as FacilityEntity;
			if (fent is null)return;

			// Visibility is tested only when a viewport is given.
			if (viewport is object && !fent.IsDraw(viewport))
			{
				return;
			}
			Container pcon = this.FindEntity(fent.ExternalID, fent.ContainerID) as Container;
			if (pcon == null) return;
			ContainerNode cn;
			// Only route nodes whose movement is parallel to Z become pipes; p is the node line
			// start in drawing coordinates.
			if ((cn = pcon.Nodes.Find(ent.ID)) == null || !cn.Movement.IsRoute())
			{
				return;
			}

			Point v1 = cn.Movement.Vector;
			Point v2 = Point.ZVector;
			if (!v2.IsParallel(v1))
			{
				return;
			}
			Line line = cn.Movement.GetLine();
			Point p = line.S;
			Point refpoint = fent.ExternalBasePoint;
			p += refpoint;

			List<UInt32> overlapStackEndPiece = null;
			Int32 si = standPipeInfos.Count;
			if (si > 0)
			{
				// Two pipes within 0.02 in plan are one stack, and the one with the higher start
				// wins. Equal heights keep the existing info. A lower existing info is removed and
				// its parallel group is handed to the new one; a higher existing info makes the
				// new one be dropped.
				for (Int32 j = 0; j < si; j++)
				{
					Point v = standPipeInfos[j].Point - p;
					Double dp = v.LengthXY();
					if (Calc.IsNearZero(dp, 0.02))
					{
						Double h = p.Z;
						if (!Calc.IsNearValue(standPipeInfos[j].Point.Z, h))
						{
							Double sub = standPipeInfos[j].Point.Z;
							if (!(sub > p.Z))
							{
								UInt32 bid = standPipeInfos[j].ID;
								EntityKey key2 = new EntityKey(standPipeInfos[j].ExternalID, bid);
								if(sameParallels.ContainsKey(key2))
								{
									overlapStackEndPiece = sameParallels[key2];
									sameParallels.Remove(key2);
								}
								this.standPipeInfos.RemoveAt(j);
								break;
							}
						}
						return;
					}
					// For a non-straight pipe whose run already contains this entity, the entity
					// ID is filed under the group holding that pipe, or under a new group keyed by
					// that pipe. IDs already filed are skipped.
					if (!standPipeInfos[j].IsStraight && standPipeInfos[j].ExternalID == ent.ExternalID && standPipeInfos[j].IDs.Contains(ent.ID))
					{
						EntityKey sameKey = EntityKey.Empty;
						Boolean registered = false;
						foreach (EntityKey key in sameParallels.Keys)
						{
							if(key.ExternalID == ent.ExternalID)
							{
								if(sameParallels[key].Contains(ent.ID))
								{
									registered = true;
									break;
								}
								UInt32 id = standPipeInfos[j].ID;
								if(sameParallels[key].Contains(id))
								{
									sameKey = key;
									break;
								}
							}
						}
						if (registered) continue;

						if(sameKey.IsInvalid)
						{
							UInt32 id = standPipeInfos[j].ID;
							EntityKey key = new EntityKey(standPipeInfos[j].ExternalID, id);
							if(!sameParallels.ContainsKey(key))
							{
								sameParallels.Add(key, new List<UInt32>());
							}
							sameKey = key;
						}
						sameParallels[sameKey].Add(ent.ID);
					}
				}
			}
			StandPipeInfo sif = new StandPipeInfo();
			sif.Point = p;
			sif.Size = fent.ChainedItems[ValleLia.Entities.Facility.Pipe.ChainedItemName.PartsSize].Size;
			sif.InsulationThickness = fent.InsulationThickness;
			sif.ExternalID = ent.ExternalID;
			sif.ID = ent.ID;
			// Fills the IDs, straightness and visible line before the info is stored.
			this.GetTopBottomStandPipe(viewport, cn, sif, ent.ExternalID);
			this.standPipeInfos.Add(sif);
			if(overlapStackEndPiece != null)
			{
				EntityKey key1 = new EntityKey(sif.ExternalID, sif.ID);
				if(!sameParallels.ContainsKey(key1))
				{
					sameParallels.Add(key1, overlapStackEndPiece);
				}
				else
				{
					foreach(UInt32 id in overlapStackEndPiece)
					{
	
						if (!sameParallels[key1].Contains(id))
						{
							sameParallels[key1].Add(id);
						}
					}
				}
			}
		}

		private void GetTopBottomStandPipe(Viewport viewport, ContainerNode node, StandPipeInfo info, UInt32 externalID)
		{
			// IDs start as just the node itself; without a viewport nothing more is filled in.
			info.IDs = new List<UInt32>();
			info.IDs.Add(node.ID);
			if (viewport is object)
			{
				Point v1 = node.Movement.Vector;
				Point v2 = Point.ZVector;
				Boolean isSame = false;
				// isSame tells whether the node runs in the same direction as +Z; it orients the
				// merged line and the ID order.
				v2.IsParallel(v1, ref isSame);

				List<ContainerNode> nodes = node.GetNodes_ParallelNodeWithBranchingNode();
				if (nodes == null) return;

				info.IsStraight = true;

				Int32 j;
				// Nodes without an entity are dropped, and any node with shape type "S(H)" marks
				// the run as not straight.
				for (j = nodes.Count - 1; j >= 0; j--)
				{
					FacilityEntity fent1 = this.FindEntity(externalID, nodes[j].ID) as FacilityEntity;
					if (fent1 == null)
					{
						nodes.RemoveAt(j);
						continue;
					}
					else
					{
						String shapeTypeS = "S(H)";
						if (nodes[j].Movement.ShapeType == shapeTypeS)
						{
							info.IsStraight = false;
						}
					}
				}

				Boolean hasEntity = false;
				RouteLine hstLine = new RouteLine(isSame);
				ViewRouteInfos viewRouteInfos = new ViewRouteInfos();
				Boolean isFlag = false;
				Int32 i, r;
				ContainerNode lastNode;
				FacilityEntity fent;
				ContainerNode subNode;

				// Nodes are walked in order, collecting the visible stretch of routes that
				// contains this node. A hidden node ends the stretch if the node is already in it;
				// otherwise it clears the stretch and starts over.
				for (i = 0, r = nodes.Count; i < r; i++)
				{
					lastNode = nodes[i];
					if (i > 0)
					{
						subNode = nodes[i - 1];
					}
					else
					{
						subNode = null;
					}
					fent = (FacilityEntity)this.FindEntity(externalID, lastNode.ID);
					if (!fent.IsDraw(viewport))
					{
						if (isFlag && fent.IsRoute() && subNode is object && !((FacilityEntity)this.FindEntity(externalID, subNode.ID)).IsRoute())
						{
							viewRouteInfos.Add(fent);
						}
						if (hasEntity) break;
						viewRouteInfos.Clear();
						hstLine.Reset();
						isFlag = false;
						continue;
					}
					if (fent.IsRoute())
					{
						hasEntity |= lastNode.ID == node.ID;
						Boolean isCut = false;
						Boolean isReverse = false;
						Line ln = lastNode.Movement.GetLine();
						Point nv = lastNode.Movement.Vector;
						Point testNormal = Point.ZVector;
						Boolean isSameDirection = false;
						testNormal.IsParallel(nv, ref isSameDirection);
						Point ct = fent.ExternalBasePoint;
						ln += ct;
						// A visible route is clipped to the viewport: an unclipped route merges
						// its whole line, while clipped pieces are merged into one line first.
						List<ViewportClipBox.ClipLineResult> result = fent.GetClipLine(viewport, true, ln, ref isCut, ref isReverse);
						if (result.Count == 0)
						{
							hstLine.Merge(ln);
							viewRouteInfos.Add(fent, ln);
						}
						else
						{
							RouteLine cutLine = new RouteLine(isSameDirection);
							foreach (ViewportClipBox.ClipLineResult resultLine in result)
							{
								Line temp = new Line(resultLine.S, resultLine.E);
								cutLine.Merge(temp);
							}
							if (cutLine.Exists)
							{
								Line v = cutLine.ToLine();
								hstLine.Merge(v);
								Line l3 = cutLine.ToLine();
								viewRouteInfos.Add(fent, l3);
							}
						}
						isFlag = true;
					}
					else
					{
						// A visible fitting before any route adds the preceding route node, so a
						// stretch that begins at a fitting keeps its neighbor.
						if (!isFlag && subNode is object)
						{
							FacilityEntity fent2 = (FacilityEntity)this.FindEntity(externalID, subNode.ID);
							if (fent2.IsRoute())
							{
								viewRouteInfos.Add(fent2);
							}
						}
					}
				}
				// When the node is not in any visible stretch, IDs keep only the node and Line is
				// left untouched.
				if (!hasEntity)
				{
					return;
				}
				// For a downward run the ID list is reversed.
				if (!isSame)
				{
					viewRouteInfos.Reverse();
				}
				if (viewRouteInfos.Count > 0)
				{
					info.IDs.Clear();
					info.IDs.AddRange(viewRouteInfos.GetIDs());
				}
				info.ParallelTopInfo = null;
				Line l4 = hstLine.ToLine();
				info.Line = l4;
			}
		}

		private static Boolean IsSelectableEntity(DbEntity entity)
		{
			FacilityEntity fent = null;
			// A single line stands for the first route entity lying on it.
			if (entity is SingleLine sl)
			{
				// 単線のとき、引出し線に関わる並行のどれかを指示
				DbEntity[] items = sl.GetOnLineEntities();
				if (items is object)
				{
					Int32 count = items.Length;
					if (count > 0)
					{
						for (Int32 i = 0; i < items.Length; i++)
						{
							if (fent is object) break;
							fent = items[i] as FacilityEntity;
							if (fent == null || !fent.IsRoute()) fent = null;
						}
					}
				}
			}
			else
			{
				fent = entity as FacilityEntity;
			}
			if (fent == null) return false;
			// Electrical routes are excluded; the rest qualify when their container node is a
			// route parallel to Z.
			if (fent.IsElectric()) return false;
			ContainerNode cn = fent.GetContainerNode();
			if (cn != null && cn.Movement.IsRoute())
			{
				Point v1 = cn.Movement.Vector;
				Point v2 = Point.ZVector;
				if(v2.IsParallel(v1))
				{
					return true;
				}
			}
			return false;
		}

		private void SortStandPipes(Viewport viewport)
		{
			if (this.panelOrder is object && this.panelOrder.BasePosition != StandPipeMarkOrderPanel.BasePositionType.Select)
			{
				// A single pipe needs no ordering.
				if (this.standPipeInfos.Count == 1) return;
				// Each pipe, or its parallel top, is mapped onto the viewport's drawing plane, and
				// ordering uses those coordinates.
				for (Int32 i = 0; i < this.standPipeInfos.Count; i++)
				{
					Point p = this.standPipeInfos[i].Point;
					if (this.standPipeInfos[i].ParallelTopInfo != null)
					{
						p = this.standPipeInfos[i].ParallelTopInfo.Point;
					}
					if(viewport is object)
					{
						Matrix m = Matrix.ToPlane(viewport.DrawingPlaneNormal, viewport.DrawingPlaneVector);
						Point p2 = p * m;
						this.standPipeInfos[i].TransformedPoint = p2;
						continue;
					}
					this.standPipeInfos[i].TransformedPoint = p;
				}
				List<StandPipeInfo> list = new List<StandPipeInfo>(this.standPipeInfos);
				this.standPipeInfos.Clear();
				// Rows (Horizontal) or columns are peeled off one at a time until every pipe is
				// placed.
				while (list.Count > 0)
				{
					if (this.panelOrder.Horizontal)
					{
						this.standPipeInfos.AddRange(this.FilterStandPipesBySameY(list));
					}
					else
					{
						this.standPipeInfos.AddRange(this.FilterStandPipesBySameX(list));
					}
				}
			}
		}

		private List<StandPipeInfo> FilterStandPipesBySameY(List<StandPipeInfo> list)
		{
			List<StandPipeInfo> sl = new List<StandPipeInfo>();
			if (list.Count == 0) return sl;

			// Finds the first pipe with the highest Y for top positions or the lowest Y for bottom
			// positions. Pipes overlapping it in Y form the row, sorted left-to-right for left
			// positions and right-to-left otherwise.
			Int32 pendingIndex = 0;
			Double lastY = list[0].TransformedPoint.Y;
			for (Int32 i = 1; i < list.Count; i++)
			{
				Point tp = list[i].TransformedPoint;
				switch(this.panelOrder.BasePosition)
				{
					case StandPipeMarkOrderPanel.BasePositionType.LeftTop:
					case StandPipeMarkOrderPanel.BasePositionType.RightTop:
						{
							Double dateY = tp.Y;
							if (lastY < dateY)
							{
								pendingIndex = i;
								lastY = dateY;
							}
						}
						break;
					case StandPipeMarkOrderPanel.BasePositionType.LeftBottom:
					case StandPipeMarkOrderPanel.BasePositionType.RightBottom:
						{
							Double dateY = tp.Y;
							if (lastY > dateY)
							{
								pendingIndex = i;
								lastY = dateY;
							}
						}
						break;
				}
			}

			sl.Add(list[pendingIndex]);
			list.RemoveAt(pendingIndex);

			for (Int32 i = list.Count - 1; i >= 0; i--)
			{
				if(sl[0].IsOverlapY(list[i]))
				{
					sl.Add(list[i]);
					list.RemoveAt(i);
				}
			}
			switch (panelOrder.BasePosition)
			{
				case StandPipeMarkOrderPanel.BasePositionType.LeftTop:
				case StandPipeMarkOrderPanel.BasePositionType.LeftBottom:
					sl.Sort(CompareStandPipeByLeftOrder);
					break;
				case StandPipeMarkOrderPanel.BasePositionType.RightTop:
				case StandPipeMarkOrderPanel.BasePositionType.RightBottom:
					sl.Sort(CompareStandPipeByRightOrder);
					break;
			}
			return sl;
		}

		private List<StandPipeInfo> FilterStandPipesBySameX(List<StandPipeInfo> list)
		{
			List<StandPipeInfo> sl = new List<StandPipeInfo>();
			if (list.Count == 0) return sl;

			// Finds the first pipe with the lowest X for left positions or the highest X for right
			// positions. Pipes overlapping it in X form the column, sorted top-down for top
			// positions and bottom-up otherwise.
			Int32 pendingIndex = 0;
			Double lastX = list[0].TransformedPoint.X;
			for (Int32 i = 1; i < list.Count; i++)
			{
				Point tp = list[i].TransformedPoint;
				switch(panelOrder.BasePosition)
				{
					case StandPipeMarkOrderPanel.BasePositionType.LeftTop:
					case StandPipeMarkOrderPanel.BasePositionType.LeftBottom:
						{
							Double dateX = tp.X;
							if (lastX > dateX)
							{
								pendingIndex = i;
								lastX = dateX;
							}
						}
						break;
					case StandPipeMarkOrderPanel.BasePositionType.RightTop:
					case StandPipeMarkOrderPanel.BasePositionType.RightBottom:
						{
							Double dateX = tp.X;
							if (lastX < dateX)
							{
								pendingIndex = i;
								lastX = dateX;
							}
						}
						break;
				}
			}

			sl.Add(list[pendingIndex]);
			list.RemoveAt(pendingIndex);

			for (Int32 i = list.Count - 1; i >= 0; i--)
			{
				if(sl[0].IsOverlapX(list[i]))
				{
					sl.Add(list[i]);
					list.RemoveAt(i);
				}
			}

			switch (this.panelOrder.BasePosition)
			{
				case StandPipeMarkOrderPanel.BasePositionType.LeftTop:
				case StandPipeMarkOrderPanel.BasePositionType.RightTop:
					sl.Sort(CompareStandPipeByTopOrder);
					break;
				case StandPipeMarkOrderPanel.BasePositionType.LeftBottom:
				case StandPipeMarkOrderPanel.BasePositionType.RightBottom:
					sl.Sort(CompareStandPipeByBottomOrder);
					break;
			}
			return sl;
		}

		private Int32 CompareStandPipeByLeftOrder(StandPipeInfo info1, StandPipeInfo info2)
		{
			// Ascending X; ties put higher Y first for top positions and lower Y first for bottom
			// positions.
			Double tpX = info1.TransformedPoint.X;
			Double tpX2 = info2.TransformedPoint.X;
			if (tpX < tpX2)
			{
				return (-1);
			}
			else if (tpX > tpX2)
			{
				return 1;
			}

			switch(this.panelOrder.BasePosition)
			{
				case StandPipeMarkOrderPanel.BasePositionType.LeftTop:
				case StandPipeMarkOrderPanel.BasePositionType.RightTop:
					{
						Double tpY = info1.TransformedPoint.Y;
						Double tpY2 = info2.TransformedPoint.Y;
						if (tpY > tpY2)
						{
							return (-1);
						}
						else if (tpY < tpY2)
						{
							return 1;
						}
					}
					break;
				case StandPipeMarkOrderPanel.BasePositionType.LeftBottom:
				case StandPipeMarkOrderPanel.BasePositionType.RightBottom:
					{
						Double tpY = info1.TransformedPoint.Y;
						Double tpY2 = info2.TransformedPoint.Y;
						if (tpY < tpY2)
						{
							return (-1);
						}
						else if (tpY > tpY2)
						{
							return 1;
						}
					}
					break;
			}
			return 0;
		}

		private Int32 CompareStandPipeByRightOrder(StandPipeInfo info1, StandPipeInfo info2)
		{
			// Descending X, with the same Y tie-break as the left order.
			Double tpX = info1.TransformedPoint.X;
			Double tpX2 = info2.TransformedPoint.X;
			if (tpX > tpX2)
			{
				return (-1);
			}
			else if (tpX < tpX2)
			{
				return 1;
			}

			switch(panelOrder.BasePosition)
			{
				case StandPipeMarkOrderPanel.BasePositionType.LeftTop:
				case StandPipeMarkOrderPanel.BasePositionType.RightTop:
					{
						Double tpY = info1.TransformedPoint.Y;
						Double tpY2 = info2.TransformedPoint.Y;
						if (tpY > tpY2)
						{
							return (-1);
						}
						else if (tpY < tpY2)
						{
							return 1;
						}
					}
					break;
				case StandPipeMarkOrderPanel.BasePositionType.LeftBottom:
				case StandPipeMarkOrderPanel.BasePositionType.RightBottom:
					{
						Double tpY = info1.TransformedPoint.Y;
						Double tpY2 = info2.TransformedPoint.Y;
						if (tpY < tpY2)
						{
							return (-1);
						}
						else if (tpY > tpY2)
						{
							return 1;
						}
					}
					break;
			}
			return 0;
		}

		private Int32 CompareStandPipeByTopOrder(StandPipeInfo info1, StandPipeInfo info2)
		{
			// Descending Y; ties use ascending X for left positions and descending X for right
			// positions.
			Double tpY = info1.TransformedPoint.Y;
			Double tpY2 = info2.TransformedPoint.Y;
			if (tpY < tpY2)
			{
				return (1);
			}
			else if (tpY > tpY2)
			{
				return (-1);
			}

			switch(this.panelOrder.BasePosition)
			{
				case StandPipeMarkOrderPanel.BasePositionType.LeftTop:
				case StandPipeMarkOrderPanel.BasePositionType.LeftBottom:
					{
						Double tpX = info1.TransformedPoint.X;
						Double tpX2 = info2.TransformedPoint.X;
						if (tpX < tpX2)
						{
							return (-1);
						}
						else if (tpX > tpX2)
						{
							return (1);
						}
					}
					break;
				case StandPipeMarkOrderPanel.BasePositionType.RightTop:
				case StandPipeMarkOrderPanel.BasePositionType.RightBottom:
					{
						Double tpX = info1.TransformedPoint.X;
						Double tpX2 = info2.TransformedPoint.X;
						if (tpX > tpX2)
						{
							return (-1);
						}
						else if (tpX < tpX2)
						{
							return (1);
						}
					}
					break;
			}
			return 0;
		}

		private Int32 CompareStandPipeByBottomOrder(StandPipeInfo info1, StandPipeInfo info2)
		{
			// Ascending Y, with the same X tie-break as the top order.
			Double tpY = info1.TransformedPoint.Y;
			Double tpY2 = info2.TransformedPoint.Y;
			if (tpY > tpY2)
			{
				return 1;
			}
			else if (tpY < tpY2)
			{
				return (-1);
			}

			switch(this.panelOrder.BasePosition)
			{
				case StandPipeMarkOrderPanel.BasePositionType.LeftTop:
				case StandPipeMarkOrderPanel.BasePositionType.LeftBottom:
					{
						Double tpX = info1.TransformedPoint.X;
						Double tpX2 = info2.TransformedPoint.X;
						if (tpX < tpX2)
						{
							return (-1);
						}
						else if (tpX > tpX2)
						{
							return (1);
						}
					}
					break;
				case StandPipeMarkOrderPanel.BasePositionType.RightTop:
				case StandPipeMarkOrderPanel.BasePositionType.RightBottom:
					{
						Double tpX = info1.TransformedPoint.X;
						Double tpX2 = info2.TransformedPoint.X;
						if (tpX > tpX2)
						{
							return (-1);
						}
						else if (tpX < tpX2)
						{
							return (1);
						}
					}
					break;
			}
			return 0;
		}
        
		private void OnTextSettingSpuitClicked(Object sender, EventArgs e)
		{
			String key = "TextSetting";
			this.panelFormat.SelectSpuitChecked = false;
			// The button toggles: a running "TextSetting" dropper is cancelled, otherwise one is
			// started. The other dropper button is unchecked in both cases.
			if (this.IsSpuiting() && key == this.GetSpuitKey())
			{
				this.CancelSpuit();
				this.panelFormat.TextSettingSpuitChecked = false;
			}
			else
			{
				this.StartSpuit(key, "書式を参照する文字を選択します", "Dropper");
				this.panelFormat.TextSettingSpuitChecked = true;
			}
		}

		private DbEntity GetDoubleEntity(DbEntity entity)
		{
			// Returns the first route facility entity lying on a single line, or the entity itself
			// when it is not a single line or none is found.
			if (entity is SingleLine sle)
			{
				// 単線のとき、引出し線に関わる並行のどれかを指示
				DbEntity[] items = sle.GetOnLineEntities();
				if (items is object)
				{
					Int32 count = items.Length;
					if (count > 0)
					{
						for (Int32 i = 0; i < items.Length; i++)
						{
							FacilityEntity fent2 = items[i] as FacilityEntity;
							if (fent2 != null && fent2.IsRoute())
							{
								return items[i];
							}
						}
					}
				}
			}
			return entity;
		}
		
		private PartsInfo GetSymbolPartsOnLance(FacilityEntity fent)
		{
			PartsItem pitem = fent.GetOriginalSymbolPartsItem();
			if (pitem == null) return null;
			PartsID id = null;
			// A missing, empty or "―" SymbolID, or an empty parts ID, means the fitting has no
			// symbol and gets no PartsInfo.
			String ids = pitem.GetPropertyValue("SymbolID");
			if (!String.IsNullOrEmpty(ids) && ids != "―")
			{
				id = new PartsID(ids);
				if (id.IsEmpty())
				{
					id = null;
				}
			}
			if (id == null) return null;

			PartsInfo pi = new PartsInfo();
			pi.EntitiyTypeName = pitem.ParentFolder.EntityTypeName;
			pi.SymbolID = id.GetPartsIDByLanguage();
			pi.Type = PartsInfo.PartsType.Unknown;
			// Valves take their code from "略号" and dampers from "DamperMarkText"; other types stay
			// Unknown with no code.
			if (fent.GetType() == typeof(ValleLia.Entities.Facility.Valve))
			{
				pi.Type = PartsInfo.PartsType.Valve;
				fent.GetParameter("略号", ref pi.Code);
			}
			else if (fent.GetType() == typeof(ValleLia.Entities.Facility.Damper))
			{
				pi.Type = PartsInfo.PartsType.Damper;
				fent.GetParameter("DamperMarkText", ref pi.Code);
			}

			// Height is the center-line Z plus the external base point, comparable with the pipe's
			// line Z.
			Point p = fent.CenterLinePoint;
			Point ct = fent.ExternalBasePoint;
			p += ct;
			pi.Height = p.Z;
			return pi;
		}

		private void SetHeightPanel(StandPipeInfo standPipeInfo)
		{
			String floorName = null;
			FacilityEntity fent = this.GetDoubleEntity(this.FindEntity(standPipeInfo.ExternalID, standPipeInfo.ID)) as FacilityEntity;
			Double hKagen = 0.0;
			if (fent is object)
			{
				floorName = null;
				// For an external pipe whose floor is unknown locally, the floor and offset are
				// derived from the height alone. Otherwise the offset is measured from the pipe's
				// own floor. The offset is rounded before display.
				if (fent.IsExternal && !this.FloorHeightSetting.Contains(fent.BaseFloorName))
				{
					Double height = standPipeInfo.Point.Z + 0.0;
					this.FloorHeightSetting.GetReviceHeight(height, ref floorName, ref hKagen);
				}
				else
				{
					Double height = standPipeInfo.Point.Z + 0.0;
					hKagen = this.FloorHeightSetting.GetReviceHeightFromFloor(height, fent.BaseFloorName);
					floorName = fent.BaseFloorName;
				}
				this.HeightPanel.BaseFloor = floorName;
				this.HeightPanel.HeightFromBaseFloor = Calc.Round(hKagen);
			}
		}

		/// <summary>
		/// Name and button text paired with a SettingsProvider created with each instance.
		/// </summary>
		public class StyleInfo
		{
			private SettingsProvider styles;

			public String Name;
			public String ButtonText;

			public StyleInfo()
			{
				this.styles = new SettingsProvider();
			}

			public SettingsProvider Styles
			{
				get { return this.styles; }
			}
		}

		/// <summary>
		/// Adapter handed to Parallel.ForEach in OnCommandStatus; every worker shares the one
		/// wrapped status object.
		/// </summary>
		public class CommandStatus
		{
			private ValleLia.Tools.CommandStatus status;

			public CommandStatus(ValleLia.Tools.CommandStatus status)
			{
				this.status = status;
			}

			public void SetStatus(SelectedEntity selectedEntity, ParallelLoopState parallelLoopState)
			{
				// A selectable entity enables the command and asks the loop to stop scheduling
				// further items.
				if (StandPipeMarkCreate.IsSelectableEntity(selectedEntity.Entity))
				{
					this.status.Enabled = true;
					parallelLoopState.Break();
				}
			}
		}
	}
}
