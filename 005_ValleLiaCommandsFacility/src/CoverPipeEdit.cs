/*
 * Interactive command that edits the cover areas carried by the pipes of one pipe route. The
 * panel's modes are add, move (a whole cover or one edge), change part and length, and delete. A
 * pipe comes from the preselection or is picked. RadioButton_Changed then gathers its bend routes
 * into routes and either switches to point picking (add) or lays a tracker handle on each cover it
 * can place. A handle's CursorName encodes mode, pipe ID, cover index and point, and GetTrackerArg
 * parses it back for the edit helpers. Pointer moves and panel changes leave uncommitted edits
 * behind CancelUpdateEntities; clicks and Enter commit them with FlushUpdateEntities.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility
{
	using static ValleLia.Entities.FacilityItems.CoverArea;
	using Point = ValleLia.Math.Point;

	public class CoverPipeEdit : Command
	{
		/// <summary>
		/// Panel whose mode flags (Add, Move, Change, Delete) steer every callback, and whose
		/// Length and PartsID feed new and changed covers.
		/// </summary>
		private CoverPipeEditPanel panel;

		/// <summary>
		/// Picker for the target pipe. OnInitialize swaps in the preselection, and the picker is
		/// cleared as soon as its first item has been copied into selectEntityID.
		/// </summary>
		private SelectEntity selectEntity = new SelectEntity();

		private SelectPoint selectPoint = new SelectPoint();

		/// <summary>
		/// XOR preview of the covers whose handles were clicked in change mode; SetRubberItem
		/// rebuilds it.
		/// </summary>
		private RubberOfPrimitive rubberItem = new RubberOfPrimitive();

		/// <summary>
		/// CursorName strings of the handles clicked since the last RadioButton_Changed, in the
		/// form "command|pipeID|coverIndex|point". CreateTracker skips covers listed here, and the
		/// move, change and rubber code replays them.
		/// </summary>
		private List<string> clickedTrackerArgs = new List<string>();

		/// <summary>
		/// Cover kind taken from the command's variant. It selects which cover list the pipe calls
		/// work on and turns on the UB penetration branches.
		/// </summary>
		private CoverAreaType CoverType;

		/// <summary>
		/// Inserted into the tooltips and operation prompts built with string.Format.
		/// </summary>
		private string messagetext;

		/// <summary>
		/// ID of the target pipe, with 0 meaning none is chosen. Copying it out lets selectEntity
		/// be cleared and reused for the next pick.
		/// </summary>
		private uint selectEntityID;

		/// <summary>
		/// Viewport and layout of the pick. GetViewport falls back to CurrentViewport when the
		/// viewport is null, and each tracker gets the layout ID.
		/// </summary>
		private Viewport selectEntityViewport;
		private uint selectEntityLayoutID;

		/// <summary>
		/// Groups of route entities around the target pipe. RadioButton_Changed rebuilds them and
		/// every edit helper reads them; while no pipe is chosen they are null.
		/// </summary>
		private List<DbEntities> routes = null;

		public bool IsUBpenet => CoverType == CoverAreaType.UBpenet;

		private int lastEnteredFlushCount;

		public CoverPipeEdit()
		{
		}

		/// <summary>
		/// The command's variant names the cover kind (Cmd.Facility.CoverPipeEdit.SayaKan,
		/// .CeilingCap, .Fireproof, .UBpenet; さや管 without one). The panel lists that kind's parts
		/// from the drawing's exchange name settings. A preselected pipe is the target (OnStart).
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The fourth element of cmd names the cover kind. With three or fewer elements, or a
			// null cmd, the kind is SayaKan.
			CoverType = (cmd != null && cmd.Length > 3) ? StringConvert.ToEnum<CoverAreaType>(cmd[3]) : CoverAreaType.SayaKan;
			ExchangeNameSettings exchangeNameSettings = new ExchangeNameSettings();
			exchangeNameSettings.Load(this.DocumentSettings);
			// The panel is built for this cover kind from the drawing's exchange name settings.
			// Its events are wired before AddPanel so that radio and value changes reach this
			// command.
			panel = new CoverPipeEditPanel(new PartsSheets(), exchangeNameSettings, CoverType);
			panel.RadioButtonChanged += RadioButton_Changed;
			panel.PanelChanged += Panel_Changed;
			AddPanel(panel);
			// ObjectStart records that the command began on a non-empty preselection. Several
			// branches then end the command after one action instead of returning to pipe picking.
			if (selectEntity != null)
			{
				ObjectStart = selectEntity.Count > 0;
				this.selectEntity = selectEntity;
			}
			return true;
		}

		/// <summary>
		/// The command is enabled when nothing is selected, or when at least one selected entity is
		/// a facility pipe that is a route or a pipe bend. Other entities are skipped, so a mixed
		/// selection still enables it.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					FacilityEntity facilityEntity = selectEntity.get_Item(i).Entity as FacilityEntity;
					if (facilityEntity is null)
					{
						continue;
					}
					if (facilityEntity.IsPipe() && (facilityEntity.IsRoute() || facilityEntity.IsPipeBend()))
					{
						status.Enabled = true;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		public override void OnStart()
		{
			if (ValleLia.Application.get_Debug("ラバー色表示"))
			{
				RubberColorInRubberEntities = true;
			}
			// The rubber item is registered once here and only cleared and refilled afterwards.
			AddRubberItem((IRubberItem)(object)rubberItem);
			base.SelectItem = (SelectItem)(object)selectEntity;
			// Only the first preselected item is used. Its ID, viewport and layout are kept before
			// the selection is cleared, and RadioButton_Changed then builds the handles or point
			// picking for the current mode.
			if (selectEntity.Count > 0)
			{
				selectEntityID = selectEntity.get_Item(0).Entity.ID;
				selectEntityViewport = selectEntity.get_Item(0).Viewport;
				selectEntityLayoutID = selectEntity.get_Item(0).Layout.ID;
				selectEntity.Clear();
			}
			RadioButton_Changed(this, null);
		}

		public override void OnEnd()
		{
			base.ClearDummySelectEntity();
			rubberItem.Visible = false;
			rubberItem.Clear();
			base.ClearTracker();
			selectPoint.Clear();
			// The selection is cleared here only when the command picked its own pipe; a
			// preselected start leaves it alone at this point.
			if (!base.ObjectStart)
			{
				selectEntity.Clear();
			}
			GC.KeepAlive((object)this);
		}

		public override void OnModeChanged()
		{
			// Pending uncommitted edits are dropped along with both selections when the mode
			// changes.
			CancelUpdateEntities();
			selectEntity.Clear();
			selectPoint.Clear();
			GC.KeepAlive((object)this);
		}

		public override void OnEnter()
		{
			// Pending previews are cancelled first. In change mode each clicked cover is then
			// re-applied from the panel's current values and committed. After that the panel is
			// disabled and the handles are rebuilt with no cover clicked.
			CancelUpdateEntities();
			if (panel.Change && clickedTrackerArgs.Count > 0)
			{
				foreach (string clickedTrackerArg in clickedTrackerArgs)
				{
					ChangeCover(clickedTrackerArg);
				}
				FlushUpdateEntities();
				panel.SetEnable(enable: false);
				RadioButton_Changed(this, null);
			}
			else
			{
				// Otherwise Enter, while handles or point picking are active on a self-picked
				// pipe, returns to picking a pipe. Enter during pipe picking, or on a preselected
				// pipe, ends the command.
				if (!base.ObjectStart)
				{
					if (!object.Equals(base.SelectItem, selectEntity))
					{
						selectEntity.Clear();
						base.SelectItem = (SelectItem)(object)selectEntity;
						selectEntityID = 0u;
						RadioButton_Changed(null, null);
						return;
					}
				}
				base.CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive((object)this);
		}

		public override void OnBack()
		{
			// Back depends on what is being picked: a point (add position or move target), nothing
			// (handles only), or a pipe.
			CancelUpdateEntities();
			SelectPoint obj = selectPoint;
			if (object.Equals(base.SelectItem, obj))
			{
				if (base.ObjectStart)
				{
					base.CommandEnd();
					return;
				}
				// While picking a point, back returns to pipe picking in add mode. In move mode it
				// returns to the handles, and RadioButton_Changed also forgets the clicked
				// handles.
				if (panel.Add)
				{
					selectEntity.Clear();
					base.SelectItem = (SelectItem)(object)selectEntity;
					selectEntityID = 0u;
				}
				else
				{
					base.SelectItem = null;
				}
				RadioButton_Changed(null, null);
			}
			else if (object.Equals(base.SelectItem, null))
			{
				// With handles shown, back first discards clicked handles. With none clicked it
				// ends a preselected command, or else returns to pipe picking.
				if (clickedTrackerArgs.Count > 0)
				{
					RadioButton_Changed(null, null);
				}
				else if (base.ObjectStart)
				{
					base.CommandEnd();
				}
				else
				{
					selectEntity.Clear();
					base.SelectItem = (SelectItem)(object)selectEntity;
					selectEntityID = 0u;
					RadioButton_Changed(null, null);
				}
			}
			else
			{
				if (!object.Equals(base.SelectItem, selectEntity))
				{
					return;
				}
				if (base.ObjectStart)
				{
					base.CommandEnd();
				}
				else if (base.FlushCount > 0)
				{
					Undo();
				}
				else
				{
					base.CommandEnd();
				}
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive((object)this);
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form hosts a second view over the same panel instance, so both share one
			// mode and one set of values.
			CoverPipeEditContextPanel coverPipeEditContextPanel = new CoverPipeEditContextPanel(panel);
			contextForm.Panel = (Control)(object)coverPipeEditContextPanel;
			GC.KeepAlive((object)this);
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity is null)
			{
				return false;
			}
			// Same filter as OnCommandStatus: only facility pipes that are routes or pipe bends
			// can be picked.
			if (facilityEntity.IsPipe() && (facilityEntity.IsRoute() || facilityEntity.IsPipeBend()))
			{
				GC.KeepAlive((object)this);
				return true;
			}
			return false;
		}

		public override void OnSelectChangedEntity()
		{
			if (selectEntity.Count == 0)
			{
				GC.KeepAlive((object)this);
				return;
			}
			// The first picked entity becomes the target. The picker is emptied so that
			// RadioButton_Changed can switch to the current mode.
			selectEntityID = selectEntity.get_Item(0).Entity.ID;
			selectEntityViewport = selectEntity.get_Item(0).Viewport;
			selectEntityLayoutID = selectEntity.get_Item(0).Layout.ID;
			selectEntity.Clear();

			RadioButton_Changed(null, null);
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// The debug flag ラバーOFF turns all previews off.
			if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("ラバーOFF"))
			{
				GC.KeepAlive((object)this);
				return;
			}
			Viewport viewport = default;
			// Each move first cancels the edit left by the previous move, so only the edit for the
			// current pointer position stays pending. Add mode previews a new cover, and move mode
			// previews moving each clicked handle.
			if (panel.Add)
			{
				CancelUpdateEntities();
				viewport = (tempItem.Viewport ?? GetViewport());
				AddCover(tempItem.Point, viewport);
			}
			else if (panel.Move)
			{
				CancelUpdateEntities();
				viewport = (tempItem.Viewport ?? GetViewport());
				// Handles are processed by descending cover index (see GetArgsByIndexDescending).
				foreach (string clickedTrackerArg in GetArgsByIndexDescending())
				{
					MoveCover(clickedTrackerArg, tempItem.Point, viewport);
				}
			}
		}

		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count == 0)
			{
				GC.KeepAlive((object)this);
				return;
			}
			// A picked point commits the edit for the last point in selectPoint. After a move the
			// handles are rebuilt on the same pipe, unless the command was preselected and ends.
			if (panel.Move)
			{
				CancelUpdateEntities();
				int index = selectPoint.Count - 1;
				SelectedPoint selectedPoint = selectPoint[index];
				Viewport viewport = selectedPoint.Viewport ?? GetViewport();
				foreach (string clickedTrackerArg in GetArgsByIndexDescending())
				{
					MoveCover(clickedTrackerArg, selectedPoint.Point, viewport);
				}
				FlushUpdateEntities();
				if (base.ObjectStart)
				{
					base.CommandEnd();
				}
				else
				{
					RadioButton_Changed(null, null);
				}
			}
			else if (panel.Add)
			{
				CancelUpdateEntities();
				int index2 = selectPoint.Count - 1;
				Viewport viewport = selectPoint[index2].Viewport ?? GetViewport();
				int index3 = selectPoint.Count - 1;
				ref readonly Point point = ref selectPoint[index3].Point;
				AddCover(point, viewport);
				FlushUpdateEntities();
				if (base.ObjectStart)
				{
					base.CommandEnd();
					return;
				}
				selectEntity.Clear();
				base.SelectItem = (SelectItem)(object)selectEntity;
				selectEntityID = 0u;
				RadioButton_Changed(null, null);
			}
		}

		public void Panel_Changed(object sender, EventArgs e)
		{
			// Panel edits act only in change mode with a chosen pipe. They re-apply the panel's
			// part and length to the clicked covers as an uncommitted preview and redraw the
			// rubber; OnEnter commits.
			if (selectEntityID == 0 || !panel.Change)
			{
				return;
			}

			CancelUpdateEntities();
			foreach (string clickedTrackerArg in clickedTrackerArgs)
			{
				ChangeCover(clickedTrackerArg);
			}
			SetRubberItem();
		}

		public void RadioButton_Changed(object sender, EventArgs e)
		{
			// Central reset: clicked handles, dummy selection, rubber and trackers are dropped and
			// routes are rebuilt from selectEntityID. Every mode switch and end-of-action path
			// comes through here.
			clickedTrackerArgs.Clear();
			base.ClearDummySelectEntity();
			rubberItem.Visible = false;
			rubberItem.Clear();
			base.ClearTracker();
			routes = null;
			if (selectEntityID != 0)
			{
				routes = GetPipeEntities();
				// Add mode (none of Move, Delete, Change): the routes are highlighted as dummy
				// selection and the next pick is a point.
				if (!panel.Move && !panel.Delete && !panel.Change)
				{
					foreach (DbEntities route in routes)
					{
						AddDummySelectEntity(route);
					}
					selectPoint.Clear();
					base.SelectItem = (SelectItem)(object)selectPoint;
				}
				else
				{
					base.SelectItem = null;
					// When no handle could be placed, for example a route without covers, the
					// command returns to pipe picking. A preselected command switches the panel to
					// Add instead.
					if (!CreateTracker())
					{
						selectEntity.Clear();
						base.SelectItem = (SelectItem)(object)selectEntity;
						selectEntityID = 0u;
						if (base.ObjectStart)
						{
							panel.Add = true;
						}
					}
				}
			}
			// The prompt is set last because it depends on the SelectItem chosen above.
			base.OperationMessage = GetOperationMessage();
		}

		/// <summary>
		/// Places a handle on each cover of each pipe in routes, except covers whose handle is
		/// already in clickedTrackerArgs. Returns true only if at least one main handle was added;
		/// move mode's edge handles do not count.
		/// </summary>
		private bool CreateTracker()
		{
			bool result = false;

			base.ClearTracker();
			List<DbEntities> list = routes;
			if (list is null || list.Count == 0)
			{
				GC.KeepAlive((object)this);
				return false;
			}

			Viewport viewport = GetViewport();
			if (viewport is null)
			{
				return false;
			}

			string text = null;
			if (panel.Delete)
			{
				text = string.Format("{0}を削除します", messagetext);
			}
			else if (panel.Move)
			{
				text = string.Format("{0}を移動します", messagetext);
			}
			else if (panel.Change)
			{
				text = string.Format("{0}を変更します", messagetext);
			}
			// Pending previews are cancelled before cover positions are read.
			CancelUpdateEntities();
			foreach (DbEntities route in routes)
			{
				foreach (DbEntity value in route.Values)
				{
					if (!(value is Pipe pipe))
					{
						continue;
					}
					for (int i = 0; i < pipe.CoverListCount(); i++)
					{
						// Each clicked argument is parsed and compared by pipe ID and cover index.
						// A cover clicked earlier gets no new handle, so it cannot be clicked
						// twice.
						bool alreadyClicked = false;
						foreach (string clickedTrackerArg in clickedTrackerArgs)
						{
							uint id = 0u;
							int index = 0;
							string command = null;
							Point trPoint = default;
							if (GetTrackerArg(clickedTrackerArg, ref id, ref index, ref command, ref trPoint) && pipe.ID == id && i == index)
							{
								alreadyClicked = true;
							}
						}
						if (alreadyClicked)
						{
							continue;
						}
						Tracker tracker = new Tracker();
						Tracker tracker2 = null;
						Tracker tracker3 = null;
						tracker.Visible = true;
						if (panel.Delete)
						{
							uint iD = pipe.ID;
							tracker.CursorName = "Delete" + "|" + iD + "|" + i;
							tracker.ClientColorNo = SystemColorNo.CadPipeCover;
							// A cover whose point GetCoverPoint cannot give for this viewport gets
							// no main handle.
							if (!pipe.GetCoverPoint(i, CoverType, viewport, ref tracker.Point))
							{
								tracker = null;
							}
						}
						else if (panel.Move)
						{
							uint iD = pipe.ID;
							tracker.CursorName = "Move" + "|" + iD + "|" + i;
							tracker.ClientColorNo = SystemColorNo.CadPipeChainExtend;
							if (!pipe.GetCoverPoint(i, CoverType, viewport, ref tracker.Point))
							{
								tracker = null;
							}
							Point point2 = default;
							Point point3 = default;
							double coverLength = 0.0;
							// Move mode also adds start-edge and end-edge handles when the cover
							// reports its edge points. Dragging one of them resizes the cover
							// instead of moving it.
							if (pipe.GetCoverPointWithEdgePoint(i, CoverType, ref point2, ref point3, ref coverLength))
							{
								tracker2 = new Tracker();
								tracker2.CursorName = "SedgeMove" + "|" + iD + "|" + i;
								tracker2.ClientColorNo = SystemColorNo.CadHelperPolylines;
								tracker2.Point = point2;
								tracker3 = new Tracker();
								tracker3.CursorName = "EedgeMove" + "|" + iD + "|" + i;
								tracker3.ClientColorNo = SystemColorNo.CadHelperPolylines;
								tracker3.Point = point3;
							}
						}
						else if (panel.Change)
						{
							uint iD = pipe.ID;
							tracker.CursorName = "Change" + "|" + iD + "|" + i;
							tracker.ClientColorNo = SystemColorNo.CadPipeCover;
							if (!pipe.GetCoverPoint(i, CoverType, viewport, ref tracker.Point))
							{
								tracker = null;
							}
						}
						// The point suffix completes the fourth field GetTrackerArg needs. For
						// example, "Delete|120|0" becomes "Delete|120|0|" plus the point text.
						// Edge handles reuse the main handle's suffix.
						string pointSuffix = "";
						if (tracker != null)
						{
							pointSuffix = "|" + tracker.Point.ToString();
							tracker.CursorName += pointSuffix;
							tracker.ToolTipText = text;
							tracker.Clicked += TrackerClickedEvent;
							tracker.LayoutID = this.selectEntityLayoutID;
							tracker.Viewport = viewport;
							AddTracker(tracker);
							result = true;
						}
						if (tracker2 != null)
						{
							tracker2.CursorName += pointSuffix;
							tracker2.ToolTipText = text;
							tracker2.Clicked += TrackerClickedEvent;
							tracker2.LayoutID = this.selectEntityLayoutID;
							tracker2.Viewport = viewport;
							AddTracker(tracker2);
						}
						if (tracker3 != null)
						{
							tracker3.CursorName += pointSuffix;
							tracker3.ToolTipText = text;
							tracker3.Clicked += TrackerClickedEvent;
							tracker3.LayoutID = this.selectEntityLayoutID;
							tracker3.Viewport = viewport;
							AddTracker(tracker3);
						}
					}
				}
			}

			Invalidate();
			return result;
		}

		private Viewport GetViewport()
		{
			// The pick's viewport, or the current one when the pick gave none.
			return selectEntityViewport ?? CurrentViewport;
		}

		private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			// Move mode remembers the handle, switches to picking the target point, and redraws
			// the handles without it; more handles can still be added before the point is picked.
			if (panel.Move)
			{
				clickedTrackerArgs.Add(tracker.CursorName);
				base.SelectItem = (SelectItem)(object)selectPoint;
				base.OperationMessage = GetOperationMessage();
				CreateTracker();
			}
			else if (panel.Change)
			{
				// Change mode remembers the handle, loads that cover's part and length into the
				// panel and enables it, then shows the preview.
				clickedTrackerArgs.Add(tracker.CursorName);
				SetPanel(tracker.CursorName);
				SetRubberItem();
				CreateTracker();
			}
			else if (panel.Delete)
			{
				// Delete mode removes the cover at once and commits. When no cover handle remains,
				// a preselected command ends; otherwise it returns to pipe picking.
				DeleteCover(tracker.CursorName);
				FlushUpdateEntities();
				if (!CreateTracker())
				{
					if (base.ObjectStart)
					{
						base.CommandEnd();
						return;
					}
					selectEntity.Clear();
					base.SelectItem = (SelectItem)(object)selectEntity;
					selectEntityID = 0u;
					RadioButton_Changed(null, null);
				}
			}
		}

		private string GetOperationMessage()
		{
			// Checked in this order: pipe picking, then Add, Move, Change and Delete. Move gives a
			// different prompt when the target point is being picked. With no mode set the prompt
			// is an empty string.
			if (object.Equals(base.SelectItem, selectEntity))
			{
				return "配管を選択します。";
			}
			if (panel.Add)
			{
				string result = string.Format("{0}を追加する位置を指定します。", messagetext);
				GC.KeepAlive((object)this);
				return result;
			}
			if (panel.Move)
			{
				SelectPoint pointSelect = selectPoint;
				if (object.Equals(base.SelectItem, pointSelect))
				{
					return "移動先の位置を指定します。";
				}
				string result2 = string.Format("移動する{0}のハンドルをクリックします。", messagetext);
				GC.KeepAlive((object)this);
				return result2;
			}
			if (panel.Change)
			{
				string result3 = string.Format("変更する{0}のハンドルをクリックします。", messagetext);
				GC.KeepAlive((object)this);
				return result3;
			}
			if (panel.Delete)
			{
				string result4 = string.Format("削除する{0}のハンドルをクリックします。", messagetext);
				GC.KeepAlive((object)this);
				return result4;
			}
			GC.KeepAlive((object)this);
			return "";
		}

		private PointArray GetCoverPoints(DbEntity entity)
		{
			// A non-pipe entity gives an empty PointArray.
			PointArray result = new PointArray();
			Pipe pipe = entity as Pipe;
			if (pipe is null)
			{
				return result;
			}
			result = pipe.GetCoverPoints();
			GC.KeepAlive((object)this);
			return result;
		}

		/// <summary>
		/// Collects bend route groups for one entity. Pipe and PipeBend are matched by exact type,
		/// so derived types fall through. Empty groups are not added.
		/// </summary>
		private List<DbEntities> GetPipeEntities(DbEntity entity)
		{
			List<DbEntities> list = new List<DbEntities>();
			if (entity is null)
			{
				return list;
			}
			if (entity.GetType().Equals(typeof(Pipe)) || entity.GetType().Equals(typeof(PipeBend)))
			{
				DbEntities bendRouteEntities2 = (entity as FacilityEntity).GetBendRouteEntities();
				if (bendRouteEntities2 != null && bendRouteEntities2.Count > 0)
				{
					list.Add(bendRouteEntities2);
				}
			}
			else if (entity.GetType().Equals(typeof(SingleLine)))
			{
				SingleLine singleLine = entity as SingleLine;
				if (singleLine.OnLineIDs == null || singleLine.OnLineIDs.Count == 0)
				{
					GC.KeepAlive((object)this);
					return list;
				}
				// For a single line, each on-line pipe contributes its bend route unless a group
				// already holds it. For example, OnLineIDs {A, B} with B on A's route give one
				// group.
				foreach (uint onLineID in singleLine.OnLineIDs)
				{
					if (!(base.FindEntity(onLineID) is Pipe pipe))
					{
						continue;
					}
					bool alreadyListed = false;
					foreach (DbEntities item in list)
					{
						if (item.Contains(pipe.ID))
						{
							alreadyListed = true;
							break;
						}
					}
					if (alreadyListed)
					{
						continue;
					}
					DbEntities bendRouteEntities = pipe.GetBendRouteEntities();
					if (bendRouteEntities != null && bendRouteEntities.Count > 0)
					{
						list.Add(bendRouteEntities);
					}
				}
			}
			GC.KeepAlive((object)this);
			return list;
		}

		private List<DbEntities> GetPipeEntities()
		{
			List<DbEntities> list = null;
			list = new List<DbEntities>();
			// A target ID that no longer resolves gives an empty list instead of null.
			DbEntity dbEntity = base.FindEntity(selectEntityID);
			if (dbEntity is null)
			{
				return list;
			}
			List<DbEntities> bendGroups = GetPipeEntities(dbEntity);
			if (bendGroups != null && bendGroups.Count > 0)
			{
				list.AddRange(bendGroups);
			}
			ExpandPipeEntities(ref list);
			return list;
		}

		/// <summary>
		/// Extends routes through the container that holds the route entities. With no container
		/// the list is left as it is.
		/// </summary>
		private void ExpandPipeEntities(ref List<DbEntities> routes)
		{
			Container container = null;
			foreach (DbEntities route in routes)
			{
				foreach (DbEntity value in route.Values)
				{
					FacilityEntity facilityEntity = value as FacilityEntity;
					if (facilityEntity is null)
					{
						continue;
					}
					container = facilityEntity.GetContainer();
					if (container != null)
					{
						break;
					}
				}
			}
			if (container is null)
			{
				GC.KeepAlive((object)this);
				return;
			}
			if (!panel.Add)
			{
				// Outside add mode the container appends the entities of its bend route nodes to
				// routes.
				container.GetNodesEntities(container.GetBendRouteNodes(), ref routes);
			}
			else
			{
				// In add mode the single-line entities of each route pipe's container node are
				// gathered, each ID once. They are appended as one extra group, which
				// RadioButton_Changed then highlights.
				DbEntities dbEntities = new DbEntities();
				foreach (DbEntities route in routes)
				{
					foreach (DbEntity value in route.Values)
					{
						if (!(value is Pipe pipe))
						{
							continue;
						}
						ContainerNode containerNode = container.Nodes.Find(pipe.ID);
						if (containerNode != null && containerNode.Movement.IsRoute())
						{
							for (int i = 0; i < containerNode.SingleIDCount; i++)
							{
								if (!dbEntities.Contains(containerNode.get_SingleID(i)))
								{
									DbEntity dbEntity = base.FindEntity(containerNode.get_SingleID(i));
									if (dbEntity != null)
									{
										dbEntities.Add(dbEntity);
									}
								}
							}
						}
					}
				}
				if (dbEntities != null && dbEntities.Count > 0)
				{
					routes.Add(dbEntities);
				}
			}
			GC.KeepAlive((object)this);
		}

		private void DeleteCover(string arg)
		{
			uint id = 0u;
			int index = 0;
			string command = null;
			Point trPoint = default;
			if (GetTrackerArg(arg, ref id, ref index, ref command, ref trPoint))
			{
				List<DbEntities> list = routes;
				if (list is not null && list.Count != 0)
				{
					// The cover is removed from the pipe found by the handle's pipe ID. Only when
					// the removal succeeds are the pipe's single lines backed up.
					if (FindTrackerEntity(routes, id) is Pipe pipe && pipe.RemoveCoverList(index))
					{
						BackUpSingleLine(pipe);
					}
				}
				else
				{
					GC.KeepAlive((object)this);
				}
			}
		}

		private void ChangeCover(string arg)
		{
			uint id = 0u;
			int index = 0;
			string command = null;
			Point trPoint = default;
			if (GetTrackerArg(arg, ref id, ref index, ref command, ref trPoint))
			{
				List<DbEntities> list = routes;
				if (list is not null && list.Count != 0)
				{
					// The cover at the handle's index gets the panel's length and part.
					if (FindTrackerEntity(routes, id) is Pipe pipe && pipe.ReplaceCoverList(index, panel.Length, panel.PartsID))
					{
						BackUpSingleLine(pipe);
					}
				}
				else
				{
					GC.KeepAlive((object)this);
				}
			}
		}

		/// <summary>
		/// Moves a whole cover to the route pipe whose line lies nearest the new point, at the
		/// point's foot on that pipe. The pipe is found anew on every call, so the cover can move
		/// onto a different pipe of the route.
		/// </summary>
		private void MoveCover(uint id, int index, Point newPoint, Viewport viewport)
		{
			if (viewport is null)
			{
				return;
			}
			List<DbEntities> list = routes;
			if (list is null || list.Count == 0)
			{
				GC.KeepAlive((object)this);
				return;
			}
			if (!(FindTrackerEntity(routes, id) is Pipe pipe))
			{
				return;
			}
			Point outPoint = default;
			if (!(FindOnLineEntity(routes, newPoint, viewport, near: true, ref outPoint) is Pipe pipe2))
			{
				return;
			}
			Point bendmidPoint = outPoint;
			pipe2.GetBendmidPoint(viewport, pipe2.StartPoint, pipe2.EndPoint, ref bendmidPoint);
			// For a UB penetration cover whose foot is not on the target pipe's straight line, the
			// move is refused when any route pipe already has a UB cover at that place.
			if (IsUBpenet)
			{
				Point endPoint = pipe2.EndPoint;
				if (!Math.Line.IsOnLine(pipe2.StartPoint, endPoint, outPoint))
				{
					foreach (DbEntities route in routes)
					{
						foreach (DbEntity value in route.Values)
						{
							if (value is Pipe pipe3 && pipe3.ContainsCoverListUBpenet(outPoint, bendmidPoint, viewport))
							{
								GC.KeepAlive((object)this);
								return;
							}
						}
					}
				}
			}

			bool replaced;
			// On the same pipe the cover is replaced in place. On another pipe, a cover with the
			// old one's length, part, mode and type is added first, and the old one is removed
			// only after the add succeeds.
			if (pipe2.ID == pipe.ID)
			{
				replaced = ((!IsUBpenet) ? pipe2.ReplaceCoverList(index, outPoint, CoverType, true) : pipe2.ReplaceCoverListUBpenet(index, outPoint, bendmidPoint, true, viewport));
				if (replaced)
				{
					BackUpSingleLine(pipe2);
				}
			}
			else
			{
				CoverArea coverArea = pipe.GetCoverArea(index);
				if (coverArea != null)
				{
					replaced = ((!IsUBpenet) ? pipe2.AddCoverList(outPoint, coverArea.Length, coverArea.PartsID, coverArea.Mode, coverArea.Type, true) : pipe2.AddCoverListUBpenet(outPoint, bendmidPoint, coverArea.Length, coverArea.PartsID, coverArea.Mode, true, viewport));
					if (replaced)
					{
						BackUpSingleLine(pipe2);
						if (pipe.RemoveCoverList(index))
						{
							BackUpSingleLine(pipe);
						}
					}
				}
			}
		}

		private void MoveCover(string arg, Point newPoint, Viewport viewport)
		{
			uint id = 0u;
			int index = 0;
			string command = null;
			Point trPoint = default;
			if (GetTrackerArg(arg, ref id, ref index, ref command, ref trPoint))
			{
				// Dispatches on the command field. Edge moves also refresh the panel with the
				// resized cover's length and part.
				switch (command)
				{
					case "Move":
						MoveCover(id, index, newPoint, viewport);
						break;
					case "SedgeMove":
						EdgeMoveCover(sEdge: true, id, index, newPoint, viewport);
						SetPanel(id, index);
						break;
					case "EedgeMove":
						EdgeMoveCover(sEdge: false, id, index, newPoint, viewport);
						SetPanel(id, index);
						break;
				}
			}
		}

		private List<string> GetArgsByIndexDescending()
		{
			// Higher cover indices are handled first so removals do not shift the remaining ones.
			List<string> list = new List<string>(clickedTrackerArgs);
			// Only the index is compared. For example, indices 0, 2 and 1 are handled as 2, 1, 0.
			// List.Sort is not stable, so equal indices on different pipes have no fixed order.
			list.Sort((a, b) =>
			{
				uint idA = 0u;
				uint idB = 0u;
				int indexA = 0;
				int indexB = 0;
				string commandA = null;
				string commandB = null;
				Point pointA = default;
				Point pointB = default;
				GetTrackerArg(a, ref idA, ref indexA, ref commandA, ref pointA);
				GetTrackerArg(b, ref idB, ref indexB, ref commandB, ref pointB);
				return indexB.CompareTo(indexA);
			});
			return list;
		}

		/// <summary>
		/// Backs up each single-line entity of the pipe's container node, but only when that node's
		/// movement is a route. Missing IDs are skipped.
		/// </summary>
		private void BackUpSingleLine(FacilityEntity facilityEntity)
		{
			if (facilityEntity != null)
			{
				ContainerNode containerNode = facilityEntity.GetContainerNode();
				if (containerNode != null && containerNode.Movement.IsRoute())
				{
					for (int i = 0; i < containerNode.SingleIDCount; i++)
					{
						DbEntity dbEntity = base.FindEntity(containerNode.get_SingleID(i));
						if (dbEntity != null)
						{
							dbEntity.Backup();
						}
					}
				}
			}
			GC.KeepAlive((object)this);
		}

		private void SetPanel(uint id, int index)
		{
			List<DbEntities> list = routes;
			if (list is not null && list.Count != 0)
			{
				// Loads the cover's length and part into the panel. The panel is left as it is
				// when the pipe or cover is not found.
				if (FindTrackerEntity(routes, id) is Pipe pipe && pipe.GetCoverArea(index) is CoverArea coverArea)
				{
					panel.Length = coverArea.Length;
					panel.PartsID = coverArea.PartsID;
				}
				GC.KeepAlive((object)this);
			}
			else
			{
				GC.KeepAlive((object)this);
			}
		}

		private void SetPanel(string arg)
		{
			uint id = 0u;
			int index = 0;
			string command = null;
			Point trPoint = default;
			// The panel is enabled only when the argument parses.
			if (GetTrackerArg(arg, ref id, ref index, ref command, ref trPoint))
			{
				SetPanel(id, index);
				panel.SetEnable(enable: true);
				GC.KeepAlive((object)this);
			}
		}

		/// <summary>
		/// Rebuilds the XOR preview of each clicked cover, drawn with its pipe's pen width. It
		/// becomes visible only when routes and a viewport exist; otherwise it stays hidden and
		/// empty.
		/// </summary>
		private void SetRubberItem()
		{
			rubberItem.Visible = false;
			rubberItem.Clear();
			List<DbEntities> list = routes;
			if (list is not null && list.Count != 0)
			{
				Viewport viewport = GetViewport();
				if (viewport != null)
				{
					rubberItem.LayoutID = 0u;
					foreach (string clickedTrackerArg in clickedTrackerArgs)
					{
						uint id = 0u;
						int index = 0;
						string command = null;
						Point trPoint = default;
						if (GetTrackerArg(clickedTrackerArg, ref id, ref index, ref command, ref trPoint) && FindTrackerEntity(routes, id) is Pipe pipe)
						{
							Primitives.Primitives primitivesCoverPipe = pipe.GetPrimitivesCoverPipe(viewport, index);
							if (primitivesCoverPipe != null)
							{
								foreach (string key in primitivesCoverPipe.Keys)
								{
									Primitives.Primitive primitive = primitivesCoverPipe[key];
									primitive.Paint = PaintFlags.XORPen;
									primitive.SetPenWidth((sbyte)pipe.PenWidth);
									rubberItem.Add((IPrimitive)(object)primitivesCoverPipe[key]);
								}
							}
						}
					}
					rubberItem.Visible = true;
					Invalidate();
				}
			}
			else
			{
				GC.KeepAlive((object)this);
			}
		}

		private bool GetTrackerArg(string arg, ref uint id, ref int index, ref string command, ref Point trPoint)
		{
			if (string.IsNullOrEmpty(arg))
			{
				GC.KeepAlive((object)this);
				return false;
			}
			// Example: "Move|120|3|p" gives command "Move", id 120, index 3 and the point parsed
			// from p. With fewer than four fields the method returns false and leaves the ref
			// values unchanged; fields after the fourth are ignored.
			string[] array = arg.Split('|');
			if (array.Length < 4)
			{
				GC.KeepAlive((object)this);
				return false;
			}
			command = array[0];
			id = StringConvert.ToUInt32(array[1]);
			index = StringConvert.ToInt32(array[2]);
			Point trPoint2 = Point.Parse(array[3]);
			trPoint = trPoint2;
			GC.KeepAlive((object)this);

			return true;
		}

		private DbEntity FindTrackerEntity(List<DbEntities> routes, uint id)
		{
			// Returns the entity from the first group that contains the ID. An ID of 0 or empty
			// routes give null.
			if (id != 0 && routes != null && routes.Count > 0)
			{
				foreach (DbEntities route in routes)
				{
					if (!route.Contains(id))
					{
						continue;
					}
					DbEntity dbEntity = route[id];
					GC.KeepAlive((object)this);
					return dbEntity;
				}
			}
			GC.KeepAlive((object)this);
			return null;
		}

		/// <summary>
		/// Finds the point halfway along the run between pipe1 and pipe2, measured from point1 to
		/// point2. It collects the entities from the first of the two pipes to the second, in ents
		/// order, and swaps the points when pipe2 comes first so that point1 stays with the first
		/// entity. Fewer than three entities give null.
		/// </summary>
		private DbEntity FindOnLineEntity(DbEntities ents, Pipe pipe1, Point point1, Pipe pipe2, Point point2, ref Point onPoint, ref double outLength)
		{
			if (ents is null || ents.Count < 2 || pipe1 is null || pipe2 is null)
			{
				GC.KeepAlive((object)this);
				return null;
			}

			bool collecting = false;
			List<DbEntity> list = new List<DbEntity>();
			bool pipe2First = false;
			foreach (DbEntity value in ents.Values)
			{
				if (value.ID == pipe1.ID)
				{
					list.Add(value);
					if (collecting)
					{
						break;
					}
					collecting = true;
				}
				else if (value.ID == pipe2.ID)
				{
					list.Add(value);
					if (collecting)
					{
						break;
					}
					pipe2First = true;
					collecting = true;
				}
				else if (collecting)
				{
					list.Add(value);
				}
			}
			if (pipe2First)
			{
				Point point3 = point1;
				point1 = point2;
				point2 = point3;
			}
			if (list.Count <= 2)
			{
				return null;
			}

			// The first length is the distance from the first pipe's bend-side end to point1,
			// clamped by GetArcLineLength. Inner pipes and bends add their full lengths, and the
			// last pipe adds the distance from its bend-side end to point2.
			List<double> segmentLengths = new List<double>();
			Pipe firstPipe = list[0] as Pipe;
			PipeBend firstBend = list[1] as PipeBend;
			if (firstPipe != null && firstBend != null && firstPipe.get_ChainedItem(1) != null && firstPipe.get_ChainedItem(2) != null)
			{
				Point basePoint = firstBend.BasePoint;
				if (firstPipe.get_ChainedItem(1).Point.Distance(basePoint) < firstPipe.get_ChainedItem(2).Point.Distance(basePoint))
				{
					segmentLengths.Add(GetArcLineLength(new Math.Line(firstPipe.get_ChainedItem(1).Point, firstPipe.get_ChainedItem(2).Point), point1));
				}
				else
				{
					segmentLengths.Add(GetArcLineLength(new Math.Line(firstPipe.get_ChainedItem(2).Point, firstPipe.get_ChainedItem(1).Point), point1));
				}
			}

			for (int i = 1; i < list.Count - 1; i++)
			{
				if (list[i] is Pipe pipe4)
				{
					segmentLengths.Add(pipe4.LengthRealLines_NoFake);
				}
				if (list[i] is PipeBend pipeBend2)
				{
					segmentLengths.Add(pipeBend2.Length);
				}
			}

			Pipe lastPipe = list[list.Count - 1] as Pipe;
			PipeBend pipeBend = list[list.Count - 2] as PipeBend;
			if (lastPipe != null && pipeBend != null && lastPipe.get_ChainedItem(1) != null && lastPipe.get_ChainedItem(2) != null)
			{
				Point basePoint2 = pipeBend.BasePoint;
				if (lastPipe.get_ChainedItem(1).Point.Distance(basePoint2) < lastPipe.get_ChainedItem(2).Point.Distance(basePoint2))
				{
					segmentLengths.Add(GetArcLineLength(new Math.Line(lastPipe.get_ChainedItem(1).Point, lastPipe.get_ChainedItem(2).Point), point2));
				}
				else
				{
					segmentLengths.Add(GetArcLineLength(new Math.Line(lastPipe.get_ChainedItem(2).Point, lastPipe.get_ChainedItem(1).Point), point2));
				}
			}

			double remaining = 0.0;
			for (int j = 0; j < segmentLengths.Count; j++)
			{
				remaining = segmentLengths[j] + remaining;
			}
			// The total is rounded to the nearest 10, returned in outLength, and halved to give
			// the distance to walk. For example, 300 + 157 + 420 = 877 rounds to 880, and the walk
			// is 440.
			remaining = Calc.Round(remaining / 10.0, 0) * 10.0;
			outLength = remaining;
			remaining *= 0.5;

			// The walk uses up whole segments. 440 passes 300 and leaves 140, which is within the
			// 157 bend at k = 1. A walk past every segment gives null.
			int k = 0;
			while (k < segmentLengths.Count && remaining > segmentLengths[k])
			{
				remaining -= segmentLengths[k];
				k++;
			}
			if (k >= segmentLengths.Count)
			{
				return null;
			}

			Pipe pipe = list[k] as Pipe;
			if (pipe != null && pipe.get_ChainedItem(1) != null && pipe.get_ChainedItem(2) != null)
			{
				// When the midpoint falls on a pipe, the offset is measured from the bend-side
				// end. For k = 0 the walk ran from the far end, so it is flipped: with segments
				// 500, 100, 200 the walk is 400, and the offset is 500 - 400 = 100.
				if (k == 0)
				{
					pipeBend = list[1] as PipeBend;
					remaining = segmentLengths[0] - remaining;
				}
				else
				{
					pipeBend = list[k - 1] as PipeBend;
				}
				if (pipeBend is null)
				{
					return null;
				}
				Point basePoint3 = pipeBend.BasePoint;
				if (pipe.get_ChainedItem(1).Point.Distance(basePoint3) < pipe.get_ChainedItem(2).Point.Distance(basePoint3))
				{
					onPoint = pipe.get_ChainedItem(1).Point - pipe.get_ChainedItem(1).Vector * remaining;
				}
				else
				{
					onPoint = pipe.get_ChainedItem(2).Point - pipe.get_ChainedItem(2).Vector * remaining;
				}
				GC.KeepAlive((object)this);
				return pipe;
			}

			PipeBend pipeBend4 = list[k] as PipeBend;
			if (pipeBend4 is null)
			{
				return null;
			}
			// When the midpoint falls on a bend, the nearer neighbouring pipe is used. In the 880
			// example, 140 is more than half of 157, so the next pipe is used with 157 - 140 = 17
			// measured from that side.
			if (remaining <= segmentLengths[k] * 0.5)
			{
				if (k - 1 >= 0)
				{
					pipe = list[k - 1] as Pipe;
				}
			}
			else
			{
				remaining = segmentLengths[k] - remaining;
				if (k + 1 < list.Count)
				{
					pipe = list[k + 1] as Pipe;
				}
			}
			if (pipe is null || pipe.get_ChainedItem(1) == null || pipe.get_ChainedItem(2) == null)
			{
				return null;
			}

			Point basePoint4 = pipeBend4.BasePoint;
			Math.Line line;
			if (pipe.get_ChainedItem(1).Point.Distance(basePoint4) < pipe.get_ChainedItem(2).Point.Distance(basePoint4))
			{
				// A pipe whose two chained points coincide uses its Vector to give the line a
				// direction.
				if (pipe.get_ChainedItem(1).Point.IsNear(pipe.get_ChainedItem(2).Point))
				{
					line = new Math.Line(pipe.get_ChainedItem(1).Point, pipe.get_ChainedItem(1).Point + pipe.Vector);
				}
				else
				{
					line = new Math.Line(pipe.get_ChainedItem(1).Point, pipe.get_ChainedItem(2).Point);
				}
			}
			else
			{
				if (pipe.get_ChainedItem(2).Point.IsNear(pipe.get_ChainedItem(1).Point))
				{
					line = new Math.Line(pipe.get_ChainedItem(2).Point, pipe.get_ChainedItem(2).Point + pipe.Vector);
				}
				else
				{
					line = new Math.Line(pipe.get_ChainedItem(2).Point, pipe.get_ChainedItem(1).Point);
				}
			}
			if (!GetArcLineCrossPoint(line, pipeBend4.BendArc, remaining, ref onPoint))
			{
				return null;
			}
			GC.KeepAlive((object)this);
			return pipe;
		}

		private DbEntity FindOnLineEntity(DbEntities ents, Point point, Viewport viewport, bool near, ref Point onPoint)
		{
			// A near search takes the closest foot; otherwise only a foot lying on the point
			// counts.
			if (near)
			{
				DbEntity nearEntity = null;
				double minLength = 0.0;
				return FindOnLineNearEntity(ents, point, viewport, nearEntity, ref minLength, ref onPoint);
			}
			return FindOnLineFixEntity(ents, point, viewport, ref onPoint);
		}

		private DbEntity FindOnLineEntity(List<DbEntities> routes, Point point, Viewport viewport, bool near, ref Point onPoint)
		{
			if (routes != null && routes.Count > 0)
			{
				// The best entity and minLength carry across all groups, so the result is the
				// nearest pipe over the whole route. An exact search stops at the first group with
				// a hit.
				if (near)
				{
					DbEntity dbEntity = null;
					double minLength = 0.0;
					foreach (DbEntities route in routes)
					{
						dbEntity = FindOnLineNearEntity(route, point, viewport, dbEntity, ref minLength, ref onPoint);
					}
					return dbEntity;
				}
				foreach (DbEntities route2 in routes)
				{
					DbEntity dbEntity = FindOnLineFixEntity(route2, point, viewport, ref onPoint);
					if (dbEntity != null)
					{
						GC.KeepAlive((object)this);
						return dbEntity;
					}
				}
			}
			return null;
		}

		private DbEntity FindOnLineNearEntity(DbEntities ents, Point point, Viewport viewport, DbEntity nearEntity, ref double minLength, ref Point onPoint)
		{
			if (ents is null || ents.Count == 0)
			{
				GC.KeepAlive((object)this);
				return null;
			}

			// The seed entity stands for a prior best whose distance is in minLength. Until an
			// entity is found, any hit is taken; later hits replace it only when strictly nearer,
			// so ties keep the earlier entity.
			DbEntity dbEntity = nearEntity;
			foreach (DbEntity value in ents.Values)
			{
				Point outPoint = default;
				if (GetProjectPoint(value, viewport, point, ref outPoint))
				{
					double distance = point.Distance(outPoint);
					if (dbEntity is null || minLength > distance)
					{
						minLength = distance;
						dbEntity = value;
						onPoint = outPoint;
					}
				}
			}
			GC.KeepAlive((object)this);
			return dbEntity;
		}

		private DbEntity FindOnLineFixEntity(DbEntities ents, Point point, Viewport viewport, ref Point onPoint)
		{
			if (ents is null || ents.Count == 0)
			{
				GC.KeepAlive((object)this);
				return null;
			}

			DbEntity dbEntity = null;
			foreach (DbEntity value in ents.Values)
			{
				Point outPoint = default;
				if (GetProjectPoint(value, viewport, point, ref outPoint))
				{
					double distance = point.Distance(outPoint);
					// The first entity whose foot lies within Calc.IsNearZero of the point wins.
					if (Calc.IsNearZero(distance))
					{
						dbEntity = value;
						onPoint = outPoint;
						break;
					}
				}
			}
			GC.KeepAlive((object)this);
			return dbEntity;
		}

		private DbEntity FindOnEdgeEntity(DbEntities ents, bool sEdge, ref Point onPoint)
		{
			if (ents is null || ents.Count == 0)
			{
				GC.KeepAlive((object)this);
				return null;
			}
			Pipe pipe = null;
			PipeBend pipeBend = null;
			foreach (DbEntity value in ents.Values)
			{
				// For the start edge the first pipe and first bend in order are used; otherwise
				// the last of each. The pipe's end farther from the bend's base point is returned.
				if (sEdge)
				{
					if (pipe is null)
					{
						pipe = value as Pipe;
					}
					if (pipeBend is null)
					{
						pipeBend = value as PipeBend;
					}
					if (pipe != null && pipeBend != null)
					{
						break;
					}
					continue;
				}
				if (value is Pipe)
				{
					pipe = value as Pipe;
				}
				if (value is PipeBend)
				{
					pipeBend = value as PipeBend;
				}
			}
			if (pipe != null && pipeBend != null && pipe.get_ChainedItem(1) != null && pipe.get_ChainedItem(2) != null)
			{
				Point basePoint = pipeBend.BasePoint;
				double startToBend = pipe.get_ChainedItem(1).Point.Distance(basePoint);
				if (startToBend < pipe.get_ChainedItem(2).Point.Distance(basePoint))
				{
					onPoint = pipe.get_ChainedItem(2).Point;
				}
				else
				{
					onPoint = pipe.get_ChainedItem(1).Point;
				}
				GC.KeepAlive((object)this);
				return pipe;
			}
			GC.KeepAlive((object)this);
			return null;
		}

		/// <summary>
		/// 追加: a cover of the panel's part and length on the route's pipe nearest the point (at
		/// its projection on the pipe; a UB penetration cover at its bend middle).
		/// </summary>
		private void AddCover(Point point, Viewport viewport)
		{
			if (viewport is null || routes is null || routes.Count == 0)
			{
				return;
			}
			Point outPoint = default;
			if (!(FindOnLineEntity(routes, point, viewport, near: true, ref outPoint) is Pipe pipe))
			{
				return;
			}
			bool added;
			if (IsUBpenet)
			{
				Point bendmidPoint = outPoint;
				pipe.GetBendmidPoint(viewport, pipe.StartPoint, pipe.EndPoint, ref bendmidPoint);
				// New covers get mode EqualUpper. A UB penetration cover also takes the pipe's
				// bend-middle point near the foot.
				added = pipe.AddCoverListUBpenet(outPoint, bendmidPoint, panel.Length, panel.PartsID, VecterMode.EqualUpper, true, viewport);
			}
			else
			{
				added = pipe.AddCoverList(outPoint, panel.Length, panel.PartsID, VecterMode.EqualUpper, CoverType, true);
			}
			if (added)
			{
				BackUpSingleLine(pipe);
			}
		}

		/// <summary>
		/// 端点の移動: the cover's start (sEdge) or end edge goes to the point's projection on its
		/// pipe while the other edge stays; the cover's centre and length follow.
		/// </summary>
		private void EdgeMoveCover(bool sEdge, uint id, int index, Point newPoint, Viewport viewport)
		{
			if (viewport is null || routes is null || routes.Count == 0)
			{
				return;
			}
			if (!(FindTrackerEntity(routes, id) is Pipe pipe))
			{
				return;
			}
			Point s = default;
			Point e = default;
			double length = 0.0;
			if (!pipe.GetCoverPointWithEdgePoint(index, CoverType, ref s, ref e, ref length))
			{
				return;
			}
			Point onPoint = default;
			if (!GetProjectPoint(pipe, viewport, newPoint, ref onPoint))
			{
				return;
			}
			// The other edge stays fixed. Example: edges (0,0) and (1000,0) with the end handle
			// projected to (1400,0) give length 1400 and centre (700,0). A length near zero is
			// refused.
			Point fixedEdge = sEdge ? e : s;
			double newLength = fixedEdge.Distance(onPoint);
			if (Calc.IsNearZero(newLength))
			{
				return;
			}
			Point center = (fixedEdge + onPoint) * 0.5;
			if (pipe.ReplaceCoverList(index, center, CoverType, newLength, false))
			{
				BackUpSingleLine(pipe);
			}
		}

		/// <summary>
		/// The point's foot on a pipe's centre line as seen in the view (measured on paper, applied
		/// to the model line); false for other entities and for a foot beyond the pipe's ends.
		/// </summary>
		private bool GetProjectPoint(DbEntity entity, Viewport viewport, Point point, ref Point outPoint)
		{
			if (!(entity is Pipe pipe))
			{
				return false;
			}
			Point sp = pipe.StartPoint;
			Point ep = pipe.EndPoint;
			double interpolater = (viewport != null)
				? Math.Line.GetProjectInterpolaterXY(viewport.PointToPaper(sp), viewport.PointToPaper(ep), viewport.PointToPaper(point))
				: Math.Line.GetProjectInterpolaterXY(sp, ep, point);
			// Feet up to 0.001 of the pipe's length beyond either end are still accepted and are
			// lerped just past that end.
			if (interpolater < -0.001 || interpolater > 1.001)
			{
				return false;
			}
			outPoint = new Math.Line(sp, ep).Lerp(interpolater);
			return true;
		}

		/// <summary>
		/// Distance from line.S to the point, clamped to the segment. For a length of 100, a point
		/// 130 from S and 30 from E gives 100, and a point more than 100 from E gives 0; the second
		/// check wins when both apply.
		/// </summary>
		private double GetArcLineLength(Math.Line line, Point point)
		{
			Point point2 = point;
			double lineLength = line.Length();
			double startDistance = line.S.Distance(point);
			double endDistance = line.E.Distance(point);
			if (lineLength < startDistance)
			{
				point2 = line.E;
			}
			if (lineLength < endDistance)
			{
				point2 = line.S;
			}
			double result = line.S.Distance(point2);
			GC.KeepAlive((object)this);
			return result;
		}

		private bool GetArcLineCrossPoint(Math.Line line, Math.Arc shape, double length, ref Point outPoint)
		{
			double arcLength = shape.Length();
			Point s = shape.S;
			Point e = shape.E;
			// The length is turned into a share of the sweep angle. For example, 17 along a
			// 90-degree arc of length 157 gives about 9.7 degrees. The angle is measured from the
			// arc end nearer line.S.
			double angle = shape.SweepAngle * (length / arcLength);
			if (s.Distance(line.S) > e.Distance(line.S))
			{
				angle = shape.SweepAngle - angle;
			}
			Point pointInCircumference = shape.GetPointInCircumference(shape.StartAngle + angle);
			Math.Line crossLine = default;
			// The ray from the arc's centre through that circumference point is crossed with the
			// line, and the start of the result is used. When the two do not cross, the method
			// returns false.
			if (line.GetCrossPoint(shape.Center, pointInCircumference, ref crossLine))
			{
				outPoint = crossLine.S;
				GC.KeepAlive((object)this);
				return true;
			}
			return false;
		}
	}
}
