/*
 * Runs hidden-line processing for a drawing: it works out where one entity covers another in a
 * viewport, in manual, reset, select-order and automatic modes. OnInitialize turns cmd[3] into
 * hiddenType and builds the option panels. Later, OnEnter, StartButton_Click or
 * OnSelectChangedEntity gathers candidate entities through SearchEntities or SearchEntitiesByAuto,
 * filtered by IsExclude against the hiddenSetting that SetHiddenSetting builds. The candidates go
 * to SetHiddenLines or ProcessHiddenLines, and the result is committed with FlushUpdateEntities.
 * Container node data is cached per external database in nodeDataDictionary, where GetNextType and
 * GetHiddenState use it to relax gaps between connected route parts. Defining DEBUG keeps the
 * Debug.WriteLine call in this file compiled.
 */
#define DEBUG

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
	public partial class HiddenLine : Command
	{
		/// <summary>
		/// Mode of the command, set by OnInitialize from cmd[3]. OnInitialize never assigns
		/// AutoAfter, but SetHiddenSetting has its own settings for it. None makes SetHiddenSetting
		/// return false.
		/// </summary>
		public enum HiddenTypes
		{
			None,
			Manual,
			Reset,
			SelectOrder,
			Auto,
			AutoAfter
		}

		/// <summary>
		/// How two nodes of one container relate, as computed by GetNextType. NextNextBend is
		/// assigned only in GetHiddenState, through IsNextNextBend. GetHiddenState clears gap and
		/// insulation for every value except None.
		/// </summary>
		public enum NextType
		{
			None,
			NextStraight,
			NextWedge,
			NextBend,
			NextNextBend,
			NextBendCup,
			NextBendWedge,
			NextBendBoxWedge
		}

		/// <summary>
		/// Per-entity working record that pairs a database entity with its built HiddenEntity and
		/// the container and node identifiers that GetHiddenState compares between two items.
		/// </summary>
		public class Item
		{
			public DbEntity Entity;

			/// <summary>
			/// Geometry used for crossing work; Parallel_CrossLineProcess calls CrossLineProcess on
			/// it with each target's HiddenEntity.
			/// </summary>
			public HiddenEntity HiddenEntity;

			public HiddenStates.CategoryTypes CategoryType;

			/// <summary>
			/// Rule set that GetHiddenState queries first, with the other item's category, to seed
			/// gap and half; a null value skips that step.
			/// </summary>
			public HiddenStates.HiddenOver HiddenOverStates;

			public short HidePenPattern;

			/// <summary>
			/// Zero means the entity belongs to no container. GetHiddenState compares nodes only
			/// when both items share the same nonzero ContainerID and the same ExternalID.
			/// </summary>
			public uint ContainerID;

			/// <summary>
			/// Key into the NodeData maps; GetNextType looks it up in NodeStraightArr, so an ID
			/// that SetNodeData never loaded yields NextType.None.
			/// </summary>
			public uint NodeID;

			/// <summary>
			/// Start node of the route's single line, set by SetRouteNodeSE from the first
			/// OnLineIDs entry and used for the next-next-bend checks in GetHiddenState.
			/// </summary>
			public uint NodeIDS;

			/// <summary>
			/// End node of the route's single line, taken from the last OnLineIDs entry.
			/// </summary>
			public uint NodeIDE;

			/// <summary>
			/// Alternative node ID that GetHiddenState tries when the direct NodeID comparison
			/// gives None; zero means there is none.
			/// </summary>
			public uint BoxID;

			public uint WallID;

			public System.Drawing.Point MinIndex;

			public System.Drawing.Point MaxIndex;

			public ValleLia.Math.PointF Offset;

			public int PurposeOrderNo;

			public int RoutePriority;

			public bool RouteDirectionV;

			public bool RouteDirectionVertical;

			/// <summary>
			/// When the item in the second position is connected to the first, GetHiddenState sets
			/// notHidden.
			/// </summary>
			public bool SingleMachine;

			public bool HiddenPurposeMachine;

			public uint PurposeID;

			/// <summary>
			/// When the item in the first position is connected to the second, GetHiddenState sets
			/// notHidden.
			/// </summary>
			public bool IsDisplaySingleDamper;

			/// <summary>
			/// Other items this one is tested against in Parallel_CrossLineProcess; null means
			/// there is nothing to process.
			/// </summary>
			public List<Item> TargetItems;

			/// <summary>
			/// Returns true for the six facility categories: piping, heat pipe, duct, duct box,
			/// machine and electric. TwoD, ThreeD, Steel, Architecture and any other category
			/// return false.
			/// </summary>
			public bool IsFacilityCategoryType()
			{
				switch (CategoryType)
				{
					case HiddenStates.CategoryTypes.Piping:
					case HiddenStates.CategoryTypes.HeatPipe:
					case HiddenStates.CategoryTypes.Duct:
					case HiddenStates.CategoryTypes.DuctBox:
					case HiddenStates.CategoryTypes.Machine:
					case HiddenStates.CategoryTypes.Electric:
						return true;
				}
				return false;
			}

			/// <summary>
			/// Returns false for a null entity or an entity that is not a FacilityEntity; otherwise
			/// the result comes from the entity's own IsRoute.
			/// </summary>
			public bool IsRoute()
			{
				if (Entity == null)
				{
					return false;
				}
				FacilityEntity facilityEntity = Entity as FacilityEntity;
				if (facilityEntity == null)
				{
					return false;
				}
				bool result = facilityEntity.IsRoute();
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Groups items by a System.Drawing.Point key, and also carries a flat item list and the
		/// settings and purpose order used for the run.
		/// </summary>
		public class Items : Dictionary<System.Drawing.Point, List<Item>>
		{
			public List<Item> list;

			public HiddenLineSettings HiddenSetting;

			public HiddenLinePurposeOrder PurposeOrder;

			/// <summary>
			/// The backing list is created on first read, so this property never returns null. The
			/// public list field stays null until this getter has run once.
			/// </summary>
			public List<Item> List
			{
				get
				{
					if (list == null)
					{
						list = new List<Item>();
					}
					return list;
				}
			}
		}

		/// <summary>
		/// Container graph cache for one database, keyed in nodeDataDictionary by ExternalID, where
		/// 0 is the host drawing. GetNodeData creates it empty and SetNodeData fills it.
		/// </summary>
		public class NodeData
		{
			public uint ExternalID;

			/// <summary>
			/// Node ID mapped to the IDs of its straight neighbours, as returned by
			/// GetHLStraightNodeIDs.
			/// </summary>
			public Dictionary<uint, UInt32Collection> NodeStraightArr;

			/// <summary>
			/// Node ID mapped to the branch IDs filled by GetHLStraightNodeIDs for the same node;
			/// it is always added together with NodeStraightArr.
			/// </summary>
			public Dictionary<uint, UInt32Collection> NodeBranchArr;

			/// <summary>
			/// Node ID mapped to its ContainerNode; SetRouteNodeSE can store null here when an
			/// entity has no container node.
			/// </summary>
			public Dictionary<uint, ContainerNode> NodeArr;
		}

		/// <summary>
		/// Public so callers can read the mode; it stays None until OnInitialize recognises cmd[3].
		/// </summary>
		public HiddenTypes hiddenType = HiddenTypes.None;

		/// <summary>
		/// Per-category hidden rules, loaded once in the constructor.
		/// </summary>
		private HiddenStates hiddenStates;

        private HiddenLinePanel1 panel1;

        private HiddenLinePanel5 panel5;

        private HiddenLinePanel2 panel2;

        private HiddenLineSelectOrderProssesingPanel panelSelectOrderProsessing;

        private HiddenLinePanel3 panel3;

        private HiddenLinePanel4 panel4;

        private HiddenLinePanel6 panel6;

        private SelectEntity selectEntity;

		private SelectViewport selectViewport;

		/// <summary>
		/// First pick in select-order mode: the upper element, which does the hiding. It is
		/// single-select and allows external entities.
		/// </summary>
		private SelectEntity selectOrderEntity1;

		/// <summary>
		/// Second pick in select-order mode: the lower element, which is hidden.
		/// OnSelectChangedEntity switches to it only after the first pick is non-empty.
		/// </summary>
		private SelectEntity selectOrderEntity2;

		/// <summary>
		/// Target viewport that the search, settings and parallel methods all read. Several methods
		/// reassign it, so it must point at the right viewport before SetHiddenSetting or a search
		/// runs.
		/// </summary>
		private Viewport viewport;

		private UInt32CollectionDictionary resetEntityIDs;

		/// <summary>
		/// Per-ExternalID node caches that GetNodeData creates on demand; they live as long as the
		/// command instance.
		/// </summary>
		private Dictionary<uint, NodeData> nodeDataDictionary;

		/// <summary>
		/// Built fresh by SetHiddenSetting for the current mode. IsExclude and GetHidePenPattern
		/// dereference it, so SetHiddenSetting must run before either of them.
		/// </summary>
		private HiddenLineSettings hiddenSetting;

		/// <summary>
		/// When true, the parallel callbacks advance the progress bar and stop the loop if it
		/// reports cancellation; otherwise the timeout check applies.
		/// </summary>
		private bool progressBar;

		/// <summary>
		/// Read from args[2] in Auto mode. AutoHiddenOff selects SearchEntitiesByAutoOnUpdating.
		/// Update makes SearchEntitiesByAuto keep entities that are already auto-hidden, whatever
		/// their draw range.
		/// </summary>
		private UpdateAutoHiddenLinesMode updateAutoHiddenLinesMode;

		/// <summary>
		/// Checked only when progressBar is false. While it is set, autoHiddenStopwatch must be
		/// non-null and running, because the parallel callbacks read its ElapsedMilliseconds.
		/// </summary>
		private bool autoHiddenTimeoutMode;

		/// <summary>
		/// Limit compared against autoHiddenStopwatch; once the elapsed time exceeds it, each
		/// parallel callback stops the loop.
		/// </summary>
		private int autoHiddenTimeoutMilliseconds;

		private Stopwatch autoHiddenStopwatch;

		private bool autoHiddenTimeout;

		/// <summary>
		/// Allows external selection and loads the category hidden rules from HiddenStates.xml in
		/// the application's file directory before any mode is chosen.
		/// </summary>
		public HiddenLine()
		{
			EnabledSelectExternal = true;
			nodeDataDictionary = new Dictionary<uint, NodeData>();
			hiddenStates = new HiddenStates();
			string fileName = "HiddenStates.xml";
			hiddenStates.Load(Application.Directories.Files + fileName);
            GC.KeepAlive(this);
        }

		/// <summary>
		/// Static enablement check for the menu entries. The command starts disabled and is enabled
		/// only outside check mode with ShowClipHideEntity off. args[1], when present, names a
		/// viewport. Manual, Reset and SelectOrder need either no viewport or one with auto hidden
		/// lines off; Auto needs a viewport. For example, args {"x","12"} where viewport 12 has
		/// AutoHiddenLine on enables Auto and disables the other three. Any other cmd[3] leaves the
		/// command disabled.
		/// </summary>
		public static void OnCommandStatus(Database database, string[] cmd, string[] args, CommandStatus status)
		{
			status.Enabled = false;
			if (database == null || !database.CheckMode)
			{
				if (!Application.StaticSettings.ShowClipHideEntity)
				{
					Viewport viewport = null;
					if (args.Length > 1)
					{
						string text = args[1];
						viewport = database.Viewports[StringConvert.ToUInt32(text)];
					}
					if (cmd[3] == "Manual")
					{
						status.Enabled = viewport == null || !viewport.AutoHiddenLine;
					}
					else if (cmd[3] == "Auto")
					{
						status.Enabled = viewport != null;
					}
					else if (cmd[3] == "Reset")
					{
						status.Enabled = viewport == null || !viewport.AutoHiddenLine;
					}
					else if (cmd[3] == "SelectOrder")
					{
						status.Enabled = viewport == null || !viewport.AutoHiddenLine;
					}
				}
			}
		}

		/// <summary>
		/// Needs at least four cmd tokens, with cmd[3] selecting the mode. A viewport ID of 0 in
		/// args[1] is ignored. Returns false in check mode, for an unknown mode, and for Auto
		/// without a viewport.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (cmd.Length < 4)
			{
				return false;
			}
			if (CheckMode)
			{
				return false;
			}
			this.selectEntity = selectEntity;
			if (args.Length > 1)
			{
				uint viewportID = StringConvert.ToUInt32(args[1]);
				if (viewportID != 0)
				{
					viewport = Viewports[viewportID];
				}
			}
			if (cmd[3] == "Manual")
			{
				hiddenType = HiddenTypes.Manual;
				// External selection follows the global CheckExternal flag; when it is off,
				// external picks already in the selection are dropped.
				bool checkExternal = Application.HiddenLineSettings.CheckExternal;
				selectEntity.EnabledSelectExternal = checkExternal;
				if (!checkExternal)
				{
					selectEntity.ClearExternal();
				}
                // A selection made before the command started puts it in object-start mode. The
                // whole-drawing and current-view flags are then cleared so the run uses the
                // selection, and StartButton_Click ends the command after a single run.
                if (((selectEntity.Count + selectEntity.ExternalCount) > 0))
                {
                    ObjectStart = true;
                } else
                {
                    ObjectStart = false;
                }
				EnterByObjectStart = false;
				if (ObjectStart)
				{
					Application.HiddenLineSettings.IsAllChecked = false;
					Application.HiddenLineSettings.IsCurrentViewChecked = false;
				}
				// With a viewport, panel1 offers a choice between all entities and the selection.
				// Without one, panel5 also offers the whole layout and the current view.
				if (viewport != null)
				{
					panel1 = new HiddenLinePanel1();
					panel1.ButtonStartClick += StartButton_Click;
					panel1.RadioButtonCheckedChanged += RadioButton_CheckedChanged;
					panel1.PurposeRadioButtonCheckedChanged += PurposeRadioButton_CheckedChanged;
					panel1.SettingsButtonClick += SettingsButton_Click;
					AddPanel(panel1, false);
				}
				else
				{
					panel5 = new HiddenLinePanel5();
					panel5.ButtonStartClick += StartButton_Click;
					panel5.RadioButtonCheckedChanged += RadioButton_CheckedChanged;
					panel5.PurposeRadioButtonCheckedChanged += PurposeRadioButton_CheckedChanged;
					panel5.SettingsButtonClick += SettingsButton_Click;
					AddPanel(panel5, false);
				}
				panel2 = new HiddenLinePanel2();
				panel2.External_CheckedChanged += External_CheckedChanged;
				panel3 = new HiddenLinePanel3();
				panel4 = new HiddenLinePanel4();
				AddPanel(panel2, false);
				AddPanel(panel3, false);
				AddPanel(panel4, false);
			}
			else if (cmd[3] == "Auto")
			{
				if (viewport == null)
				{
					return false;
				}
				// Without args[2], updateAutoHiddenLinesMode keeps its default enum value.
				if (args.Length > 2)
				{
					updateAutoHiddenLinesMode = StringConvert.ToEnum<UpdateAutoHiddenLinesMode>(args[2]);
				}
				hiddenType = HiddenTypes.Auto;
			}
			else if (cmd[3] == "Reset")
			{
				// Reset starts with an empty selection. Without a viewport, a SelectViewport
				// picker is created, and OnSelectViewport performs the reset on the viewport the
				// user picks.
				hiddenType = HiddenTypes.Reset;
				selectEntity.Clear();
				ObjectStart = false;
				if (viewport == null)
				{
					selectViewport = new SelectViewport();
				}
			}
			else
			{
				if (!(cmd[3] == "SelectOrder"))
				{
					return false;
				}
				hiddenType = HiddenTypes.SelectOrder;
				selectEntity.Clear();
				ObjectStart = false;
				// Two single-select pickers, one for the upper side and one for the lower side.
				// OnSelectChangedEntity moves from the first to the second once the first holds an
				// entity.
				selectOrderEntity1 = new SelectEntity();
				selectOrderEntity1.EnabledSelectExternal = true;
				selectOrderEntity1.SetSingleSelect();
				selectOrderEntity2 = new SelectEntity();
				selectOrderEntity2.EnabledSelectExternal = true;
				selectOrderEntity2.SetSingleSelect();
				panel6 = new HiddenLinePanel6();
				panel6.RadioChanged += new EventHandler(SelectOrderRadioButton_CheckedChanged);
				panelSelectOrderProsessing = new HiddenLineSelectOrderProssesingPanel();
				panel3 = new HiddenLinePanel3();
				panel3.SetManualMode();
				panel4 = new HiddenLinePanel4();
				AddPanel(panel6, false);
				AddPanel(panelSelectOrderProsessing, false);
				AddPanel(panel3, false);
				AddPanel(panel4, false);
			}
			// Runs for every mode, but only changes anything when Manual created panel1 or panel5.
			UpdateStartButton();
			return true;
		}

		public override void OnEnd()
		{
			// Null-conditional calls, because each mode creates only some of these selections.
			selectEntity?.Clear();
			selectOrderEntity1?.Clear();
			selectOrderEntity2?.Clear();
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Reset and SelectOrder just end on Enter. The other modes start processing under the same
		/// condition that OnEnterStatus uses to enable Enter.
		/// </summary>
		public override void OnEnter()
		{
			if ((hiddenType == HiddenTypes.Reset) || (hiddenType == HiddenTypes.SelectOrder))
			{
				CommandEnd();
				return;
			}
			if ((panel1 != null && panel1.IsAll) || (panel5 != null && (panel5.IsAll || panel5.IsCurrentView)) || (selectEntity.Count + selectEntity.ExternalCount) > 0)
			{
				StartButton_Click(this, null);
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			switch (hiddenType)
			{
				case HiddenTypes.Reset:
					status.Enabled = true;
					break;
				case HiddenTypes.SelectOrder:
					// In select-order mode, Enter is enabled only while the first pick is active,
					// that is, between completed pairs.
					status.Enabled = (SelectItem == selectOrderEntity1);
					break;
				default:
					if ((panel1 != null && panel1.IsAll) || (panel5 != null && (panel5.IsAll || panel5.IsCurrentView)) || (selectEntity.Count + selectEntity.ExternalCount) > 0)
					{
						status.Enabled = true;
					}
					break;
			}
            GC.KeepAlive(this);
        }

		/// <summary>
		/// In select-order mode, Back on the second pick returns to an empty first pick. Elsewhere
		/// it undoes the last flushed run if there is one, and otherwise ends the command.
		/// </summary>
		public override void OnBack()
		{
			if (hiddenType == HiddenTypes.SelectOrder)
			{
				if (SelectItem == selectOrderEntity1)
				{
					if (FlushCount > 0)
					{
						Undo();
					}
					else
					{
						CommandEnd();
					}
				}
				else
				{
					SelectItem = selectOrderEntity1;
					selectOrderEntity1.Clear();
					OperationMessage = "隠線処理で隠す側(上)の要素を選択します。";
				}
			}
			else if (FlushCount > 0)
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

		public override void OnShownContextForm(ContextForm contextForm)
		{
			if (panel6 != null)
			{
				// The context form gets a new panel initialised from the live panel6 rather than
				// panel6 itself. This happens only in select-order mode, the only mode that
				// creates panel6.
				HiddenLinePanel6 hiddenLinePanel = new HiddenLinePanel6();
				hiddenLinePanel.InitContextPanel(panel6);
				contextForm.Panel = hiddenLinePanel;
			}
            GC.KeepAlive(this);
        }

		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Base lines of either kind can never be picked.
			return !(entity is ArchiBaseLine) && !(entity is ArchiBaseLineArc);
		}

		/// <summary>
		/// In select-order Create mode, a non-empty first pick advances to the second. A non-empty
		/// second pick processes the pair on the current viewport, unless auto hidden lines are on,
		/// and then both picks are cleared to start a new pair. In Release mode, each change resets
		/// the first pick's entities at once. In the other modes, only the start button is
		/// refreshed.
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			if (hiddenType == HiddenTypes.SelectOrder)
			{
				if (panel6.ProcessType == HiddenLinePanel6.ProcessTypes.Create)
				{
					if (SelectItem == selectOrderEntity1)
					{
						if (selectOrderEntity1.Count == 0 && selectOrderEntity1.ExternalCount == 0)
						{
							OperationMessage = "隠線処理で隠す側(上)の要素を選択します。";
						}
						else
						{
							SelectItem = selectOrderEntity2;
							OperationMessage = "隠線処理で隠される側(下)の要素を選択します。";
						}
					}
					else if (selectOrderEntity2.Count != 0 || selectOrderEntity2.ExternalCount != 0)
					{
						panel3.UpdateParameters();
						panel4.UpdateParameters();
						panelSelectOrderProsessing.UpdateParameters();
						viewport = CurrentViewport;
						if (viewport != null)
						{
							if (!viewport.AutoHiddenLine)
							{
								SetHiddenLinesOfSelectOrder();
								FlushUpdateEntities(true);
							}
							else
							{
								Application.Message.Error("※自動隠線がオンになっています。手動隠線を行う場合は、自動隠線をオフにしてから行ってください。");
							}
						}
						// The picks are cleared whether or not processing ran, so an auto-on
						// viewport still returns the user to the first pick.
						selectOrderEntity1.Clear();
						selectOrderEntity2.Clear();
						SelectItem = selectOrderEntity1;
						OperationMessage = "隠線処理で隠す側(上)の要素を選択します。";
					}
				}
				else
				{
					// Release needs only the first pick, so the reset happens on every selection
					// change.
					ResetHiddenLinesOfSelectOrder();
					selectOrderEntity1.Clear();
					FlushUpdateEntities(true);
				}
			}
			else
			{
				UpdateStartButton();
			}
		}

		/// <summary>
		/// Used by Reset mode when no viewport was given; a viewport with auto hidden lines on is
		/// left unchanged and reported.
		/// </summary>
		public override void OnSelectViewport(SelectedViewport item)
		{
			viewport = item.Viewport;
			if (!viewport.AutoHiddenLine)
			{
				ResetHiddenLines();
				FlushUpdateEntities(true);
			}
			else
			{
				Application.Message.Error("※自動隠線を解除する場合は、自動隠線をオフにしてください。");
			}
            GC.KeepAlive(this);
        }

		/// <summary>
		/// Reads all panel values first. panel1 processes one viewport and flushes only if
		/// SetHiddenLines returns true, and cancels otherwise. The third argument is true unless
		/// add mode is checked in the global settings.
		/// </summary>
		private void StartButton_Click(object sender, EventArgs e)
		{
			if (panel1 != null)
			{
				panel1.UpdateParameters();
			}
			if (panel5 != null)
			{
				panel5.UpdateParameters();
			}
			panel2.UpdateParameters();
			panel3.UpdateParameters();
			panel4.UpdateParameters();
			if (panel1 != null)
			{
				if (SetHiddenLines(!panel1.IsAll, panel2.IsExternal, !Application.HiddenLineSettings.IsAddChecked))
				{
					FlushUpdateEntities(true);
				}
				else
				{
					CancelUpdateEntities();
				}
			}
			else if (panel5 != null)
			{
				if (panel5.IsAll)
				{
					bool autoHiddenLineFound = false;
					// Whole-layout run: the viewport field is rebound to each viewport of the
					// current layout in turn, so SetHiddenLines sees it. Viewports with auto
					// hidden lines on are skipped and reported with a single message, and one
					// flush follows the loop.
					foreach (Viewport layoutViewport in Viewports.Values)
					{
						if (layoutViewport.LayoutID != CurrentLayoutID)
						{
							continue;
						}
						viewport = layoutViewport;
						if (!layoutViewport.AutoHiddenLine)
						{
							SetHiddenLines(false, panel2.IsExternal, !Application.HiddenLineSettings.IsAddChecked);
						}
						else
						{
							autoHiddenLineFound = true;
						}
					}
					if (autoHiddenLineFound)
					{
						Application.Message.Error("※自動隠線がオンになっています。手動隠線を行う場合は、自動隠線をオフにしてから行ってください。");
					}
					FlushUpdateEntities(true);
				}
				else
				{
					viewport = CurrentViewport;
					if (viewport != null)
					{
						if (!viewport.AutoHiddenLine)
						{
							if (SetHiddenLines(panel5.IsSelected, panel2.IsExternal, !Application.HiddenLineSettings.IsAddChecked))
							{
								FlushUpdateEntities(true);
							}
							else
							{
								CancelUpdateEntities();
							}
						}
						else
						{
							// When auto hidden lines block the run, a selection-based request also
							// loses its selection.
							if (panel5.IsSelected)
							{
								selectEntity.Clear();
							}
							Application.Message.Error("※自動隠線がオンになっています。手動隠線を行う場合は、自動隠線をオフにしてから行ってください。");
						}
					}
				}
			}
			// Preselected and whole-scope runs end the command. Selection runs go through
			// OnSelectChangedEntity, which here only refreshes the start button, so the user can
			// select again.
			if (ObjectStart)
			{
				CommandEnd();
			}
			else if ((panel1 == null || !panel1.IsAll) && (panel5 == null || !panel5.IsAll))
			{
				OnSelectChangedEntity();
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// Whole-drawing, whole-layout and current-view choices clear the selection. Purpose mode
		/// disables the architecture and cross-line options, in line with SetHiddenSetting forcing
		/// both off when IsPurposeChecked is set.
		/// </summary>
		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (panel1 != null)
			{
				if (panel1.IsAll)
				{
					selectEntity.Clear();
					OperationMessage = "[開始する]ボタンを押して､図面全体の要素を隠線処理します";
				}
				else
				{
					OperationMessage = "要素を選択し､[開始する]ボタンを押します。選択した要素内で隠線処理します";
				}
				if (panel2 != null)
				{
					panel2.ArchitectureEnabled = !panel1.IsPurposeChecked;
				}
				if (panel3 != null)
				{
					panel3.CrossLineEnabled = !panel1.IsPurposeChecked;
				}
			}
			else if (panel5 != null)
			{
				if (panel5.IsAll)
				{
					selectEntity.Clear();
					OperationMessage = "[開始する]ボタンを押して､レイアウト全体を隠線処理します";
				}
				else if (panel5.IsCurrentView)
				{
					selectEntity.Clear();
					OperationMessage = "[開始する]ボタンを押して､カレントビューに対して隠線処理します";
				}
				else
				{
					OperationMessage = "要素を選択し､[開始する]ボタンを押します。選択した要素内で隠線処理します";
				}
				if (panel2 != null)
				{
					panel2.ArchitectureEnabled = !panel5.IsPurposeChecked;
				}
				if (panel3 != null)
				{
					panel3.CrossLineEnabled = !panel5.IsPurposeChecked;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Applies the same enabling as RadioButton_CheckedChanged, without touching the selection
		/// or the message.
		/// </summary>
		private void PurposeRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (panel1 != null)
			{
				if (panel2 != null)
				{
					panel2.ArchitectureEnabled = !panel1.IsPurposeChecked;
				}
				if (panel3 != null)
				{
					panel3.CrossLineEnabled = !panel1.IsPurposeChecked;
				}
			}
			else if (panel5 != null)
			{
				if (panel2 != null)
				{
					panel2.ArchitectureEnabled = !panel5.IsPurposeChecked;
				}
				if (panel3 != null)
				{
					panel3.CrossLineEnabled = !panel5.IsPurposeChecked;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Keeps the selection's external flag in step with the checkbox; turning it off drops the
		/// external picks that are already selected.
		/// </summary>
		private void External_CheckedChanged(object sender, EventArgs e)
		{
			if (selectEntity == null)
			{
				return;
			}
			HiddenLinePanel2 hiddenLinePanel = panel2;
			if (hiddenLinePanel != null)
			{
				selectEntity.EnabledSelectExternal = hiddenLinePanel.IsExternal;
				if (!selectEntity.EnabledSelectExternal)
				{
					selectEntity.ClearExternal();
				}
				UpdateStartButton();
			}
		}

		/// <summary>
		/// Release mode uses no line or gap parameters, so panel3 and panel4 are disabled. When a
		/// pick is already in progress, any pending entity updates are cancelled and both picks are
		/// cleared.
		/// </summary>
		private void SelectOrderRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (panel6.ProcessType == HiddenLinePanel6.ProcessTypes.Create)
			{
				panel3.Enabled = true;
				panel4.Enabled = true;
			}
			else if (panel6.ProcessType == HiddenLinePanel6.ProcessTypes.Release)
			{
				panel3.Enabled = false;
				panel4.Enabled = false;
			}
			if (SelectItem != null)
			{
				CancelUpdateEntities();
				selectOrderEntity1.Clear();
				selectOrderEntity2.Clear();
				SelectItem = selectOrderEntity1;
				if (panel6.ProcessType == HiddenLinePanel6.ProcessTypes.Create)
				{
					OperationMessage = "隠線処理で隠す側(上)の要素を選択します。";
				}
				else
				{
					OperationMessage = "手動隠線を解除する要素を選択します。";
				}
			}
		}

		/// <summary>
		/// Opens the drawing expression settings dialog on a fixed tab with a fixed hint.
		/// </summary>
		private void SettingsButton_Click(object sender, EventArgs e)
		{
			string hint = "隠線処理";
			string tabPageName = "表示";
			string text = "図面の表現";
			DrawingExpressionSetting(Application.MainForm, text, tabPageName, hint);
            GC.KeepAlive(this);
        }

		private void UpdateStartButton()
		{
			if (panel1 != null)
			{
				// The button's state depends only on the combined count of normal and external
				// selected entities.
				panel1.SetButtonEnable((selectEntity.Count + selectEntity.ExternalCount) > 0);
			}
			else if (panel5 != null)
			{
				panel5.SetButtonEnable((selectEntity.Count + selectEntity.ExternalCount) > 0);
			}
            GC.KeepAlive(this);
        }

		/// <summary>
		/// Interference.NotifyLinkageThrow is raised only for the duration of the base flush when
		/// the argument is true.
		/// </summary>
		private void FlushUpdateEntities(bool notReInterference)
		{
			if (notReInterference)
			{
				Interference.NotifyLinkageThrow = true;
			}
			base.FlushUpdateEntities();
			if (notReInterference)
			{
				Interference.NotifyLinkageThrow = false;
			}
		}

		/// <summary>
		/// Collects entities drawn in the viewport, grouped under key 0 for the host and under
		/// SettingItem.ID for each external reference. The viewport range is shifted back by the
		/// viewport offset into draw-entity coordinates. For example, range X 100 with offset X 30
		/// tests from X 70. A viewport bar takes every drawn entity without a range test.
		/// </summary>
		private Dictionary<uint, DbEntities> SearchEntities(bool includeExternal)
		{
			Dictionary<uint, DbEntities> dictionary = new Dictionary<uint, DbEntities>();
			DbEntities dbEntities = new DbEntities();
			RectangleF range = viewport.Range;
			Point offset = viewport.Offset;
			range.X -= (float)offset.X;
			range.Y -= (float)offset.Y;
			foreach (DrawEntity drawEntity in viewport.DrawEntities.Values)
			{
				if (viewport.IsViewportBar)
				{
					DbEntity entity = FindEntity(drawEntity.ID);
					if (entity != null && !IsExclude(entity) && entity.IsStatusNormal)
					{
						dbEntities.Add(entity);
					}
				}
				else if (drawEntity.Intersects(range, 0f))
				{
					DbEntity entity = FindEntity(drawEntity.ID);
					if (entity != null && !IsExclude(entity))
					{
						dbEntities.Add(entity);
					}
				}
			}
			// Groups are added only when non-empty, so callers see only keys that have entities.
			if (dbEntities.Count > 0)
			{
				dictionary[0u] = dbEntities;
			}
			if (includeExternal)
			{
				foreach (ExternalDrawEntities externalDrawEntities in viewport.ExternalDrawEntitiesList)
				{
					DbEntities externalEntities = new DbEntities();
					RectangleF externalRange = range;
					Matrix toPaperMatrix = viewport.ToPaperMatrix;
					// The external reference's base point, converted to paper coordinates and
					// scaled, shifts the range further. For example, a range X of 70 and a base
					// point that maps to 20 test from X 50.
					Point basePoint = externalDrawEntities.SettingItem.BasePoint * toPaperMatrix * viewport.Scale;
					PointF baseOffset = basePoint.op_Implicit();
					externalRange.X -= baseOffset.X;
					externalRange.Y -= baseOffset.Y;
					foreach (DrawEntity drawEntity in externalDrawEntities.DrawEntities.Values)
					{
						if (viewport.IsViewportBar)
						{
							DbEntity entity = FindEntity(externalDrawEntities.SettingItem.ID, drawEntity.ID);
							if (entity != null && !IsExclude(entity))
							{
								externalEntities.Add(entity);
							}
						}
						else if (drawEntity.Intersects(externalRange, 0f))
						{
							DbEntity entity = FindEntity(externalDrawEntities.SettingItem.ID, drawEntity.ID);
							if (entity != null && !IsExclude(entity))
							{
								externalEntities.Add(entity);
							}
						}
					}
					if (externalEntities.Count > 0)
					{
						dictionary[externalDrawEntities.SettingItem.ID] = externalEntities;
					}
				}
			}
            GC.KeepAlive(this);
            return dictionary;
		}

		/// <summary>
		/// Scans every entity of one database. In Update mode, entities already auto-hidden in this
		/// viewport are kept without a range test. Other entities must draw in the viewport and,
		/// unless this is a bar viewport, their draw range moved by offset must meet the margin
		/// range or the range, depending on IsMarginClip.
		/// </summary>
		private DbEntities SearchEntitiesByAuto(Database database, PointF offset)
		{
			DbEntities dbEntities = new DbEntities();
			foreach (DbEntity entity in database.get_Entities(typeof(ValleLia.Entities.Entity)))
			{
				if (entity.IsStatusNormal && !IsExclude(entity))
				{
					if (updateAutoHiddenLinesMode == UpdateAutoHiddenLinesMode.Update && viewport.ContainsAutoHiddenEntity(entity.ExternalID, entity.ID))
					{
						dbEntities.Add(entity);
					}
					else if (entity.IsDraw(viewport))
					{
						if (viewport.IsViewportBar)
						{
							dbEntities.Add(entity);
						}
						else
						{
							RectangleF drawRange = entity.GetDrawRange(viewport);
							// A negative width or height means the entity has no usable extent, so
							// it is skipped.
							if (drawRange.Width >= 0f && drawRange.Height >= 0f)
							{
								drawRange.Offset(offset);
								RectangleF rectangleF = entity.IsMarginClip(viewport) ? viewport.MarginRange : viewport.Range;
								if (rectangleF.IntersectsWith(drawRange))
								{
									dbEntities.Add(entity);
								}
							}
						}
					}
				}
			}
            GC.KeepAlive(this);
            return dbEntities;
		}

		/// <summary>
		/// The host is searched with no offset. Each external database is searched with its
		/// base-point offset between BeginExternal and EndExternal, and the finally block restores
		/// the viewport's external state even if the search throws. Finally, the viewport's target
		/// IDs are appended to its update list.
		/// </summary>
		private Dictionary<uint, DbEntities> SearchEntitiesByAuto(bool includeExternal)
		{
			Dictionary<uint, DbEntities> dictionary = new Dictionary<uint, DbEntities>();
			DbEntities dbEntities;
			if (updateAutoHiddenLinesMode == UpdateAutoHiddenLinesMode.AutoHiddenOff)
			{
				dbEntities = SearchEntitiesByAutoOnUpdating(base.Database, PointF.Empty);
			}
			else
			{
				dbEntities = SearchEntitiesByAuto(base.Database, PointF.Empty);
			}
			if (dbEntities.Count > 0)
			{
				dictionary[0u] = dbEntities;
			}
			if (includeExternal)
			{
				foreach (ExternalReferenceDatabases.Item externalReferenceDatabase in base.ExternalReferenceDatabases)
				{
					ExternalReferenceSetting.Item settingItem = externalReferenceDatabase.SettingItem;
					uint referenceViewportID = settingItem.ReferenceViewportID;
					viewport.BeginExternal(externalReferenceDatabase.Database.Viewports[referenceViewportID], settingItem);
					try
					{
						Matrix toPaperMatrix = viewport.ToPaperMatrix;
						Point basePoint = externalReferenceDatabase.SettingItem.BasePoint * toPaperMatrix * viewport.Scale;
						PointF location = basePoint.op_Implicit();
						DbEntities externalEntities;
						if (updateAutoHiddenLinesMode == UpdateAutoHiddenLinesMode.AutoHiddenOff)
						{
							externalEntities = SearchEntitiesByAutoOnUpdating(externalReferenceDatabase.Database, location);
						}
						else
						{
							externalEntities = SearchEntitiesByAuto(externalReferenceDatabase.Database, location);
						}
						if (externalEntities.Count > 0)
						{
							dictionary[externalReferenceDatabase.SettingItem.ID] = externalEntities;
						}
					}
					finally
					{
						viewport.EndExternal();
					}
				}
			}
			viewport.UpdateDrawEntityIDsForAutoHiddenLine.AddRange(viewport.TargetEntityIDsForAutoHiddenLine);
            GC.KeepAlive(this);
            return dictionary;
		}

		/// <summary>
		/// Takes the union of the entities already auto-hidden for this database and the targeted
		/// IDs that draw in range. Contains keeps a target that is already auto-hidden from being
		/// added twice.
		/// </summary>
		private DbEntities SearchEntitiesByAutoOnUpdating(Database database, PointF offset)
		{
			DbEntities dbEntities = new DbEntities();
			HiddenEntities hiddenEntities = viewport.FindAutoHiddenEntities(database.ExternalID);
			if (hiddenEntities != null)
			{
				foreach (uint key in hiddenEntities.Keys)
				{
					DbEntity dbEntity = database.FindEntity(key);
					if (dbEntity != null && dbEntity.IsStatusNormal && !IsExclude(dbEntity))
					{
						dbEntities.Add(dbEntity);
					}
				}
			}
			if (viewport.TargetEntityIDsForAutoHiddenLine.ContainsKey(database.ExternalID))
			{
				foreach (uint id in viewport.TargetEntityIDsForAutoHiddenLine[database.ExternalID])
				{
					DbEntity targetEntity = database.FindEntity(id);
					if (targetEntity != null && !dbEntities.Contains(id) && targetEntity.IsStatusNormal && !IsExclude(targetEntity) && targetEntity.IsDraw(viewport))
					{
						if (viewport.IsViewportBar)
						{
							dbEntities.Add(targetEntity);
						}
						else
						{
							RectangleF drawRange = targetEntity.GetDrawRange(viewport);
							if (drawRange.Width >= 0f && drawRange.Height >= 0f)
							{
								drawRange.Offset(offset);
								RectangleF rectangleF = targetEntity.IsMarginClip(viewport) ? viewport.MarginRange : viewport.Range;
								if (rectangleF.IntersectsWith(drawRange))
								{
									dbEntities.Add(targetEntity);
								}
							}
						}
					}
				}
			}
            GC.KeepAlive(this);
            return dbEntities;
		}

		/// <summary>
		/// Host entities are reset with the plain viewport ID. External entities use the ID with
		/// the top bit set, so viewport 5 becomes 0x80000005. A redraw of the layout is requested
		/// when any external reset reports a change.
		/// </summary>
		private void ResetHiddenLines()
		{
			bool updated = false;
			foreach (DbEntity entity in base.Entities)
			{
				entity.ResetHiddenLines(viewport.ID);
			}
			foreach (ExternalReferenceDatabases.Item externalReferenceDatabase in base.ExternalReferenceDatabases)
			{
				foreach (DbEntity externalEntity in externalReferenceDatabase.Database.Entities)
				{
					if (externalEntity.ResetHiddenLines(viewport.ID | 0x80000000u))
					{
						updated = true;
					}
				}
			}
			if (updated)
			{
				viewport.UpdateDrawEntity = true;
				SetRedrawLayout(viewport.Layout.ID);
			}
		}

		/// <summary>
		/// Resets only the first pick in select-order Release mode, using the same ID scheme as
		/// ResetHiddenLines. It also stores the current viewport in the field and does nothing when
		/// there is none.
		/// </summary>
		private void ResetHiddenLinesOfSelectOrder()
		{
			Viewport viewport = CurrentViewport;
			this.viewport = viewport;
			if (viewport == null)
			{
				return;
			}
			bool updated = false;
			for (int i = 0; i < selectOrderEntity1.Count; i++)
			{
				uint viewportID = viewport.ID;
				selectOrderEntity1[i].Entity.ResetHiddenLines(viewportID);
			}
			for (int j = 0; j < selectOrderEntity1.ExternalCount; j++)
			{
				uint externalViewportID = viewport.ID | 0x80000000u;
				if (selectOrderEntity1.ExternalItems[j].Entity.ResetHiddenLines(externalViewportID))
				{
					updated = true;
				}
			}
			if (updated)
			{
				viewport.UpdateDrawEntity = true;
				SetRedrawLayout(viewport.Layout.ID);
			}
		}

		/// <summary>
		/// Builds a fresh settings object for the current mode. Manual copies the global settings.
		/// Auto copies the application-wide around-view settings for bar viewports and the
		/// viewport's own settings otherwise. AutoAfter turns the four facility categories off and
		/// uses the After flags. SelectOrder turns all eight categories on, so IsExclude drops
		/// nothing the user picked. Returns false, with hiddenSetting null, for other modes.
		/// </summary>
		private bool SetHiddenSetting()
		{
			hiddenSetting = new HiddenLineSettings();
            switch (hiddenType)
            {
                case HiddenTypes.Manual:
                    hiddenSetting.CheckPipe = Application.HiddenLineSettings.CheckPipe;
                    hiddenSetting.CheckDuct = Application.HiddenLineSettings.CheckDuct;
                    hiddenSetting.CheckElectric = Application.HiddenLineSettings.CheckElectric;
                    hiddenSetting.CheckMachine = Application.HiddenLineSettings.CheckMachine;
                    hiddenSetting.CheckArchitecture = Application.HiddenLineSettings.CheckArchitecture;
                    hiddenSetting.CheckSteel = Application.HiddenLineSettings.CheckSteel;
                    hiddenSetting.Check2D = Application.HiddenLineSettings.Check2D;
                    hiddenSetting.Check3D = Application.HiddenLineSettings.Check3D;
                    hiddenSetting.CheckRouteCenterLine = Application.HiddenLineSettings.CheckRouteCenterLine;
                    hiddenSetting.HidePenPattern = Application.HiddenLineSettings.HidePenPattern;
                    hiddenSetting.EnabledHidePenPattern2 = Application.HiddenLineSettings.EnabledHidePenPattern2;
                    hiddenSetting.HidePenPattern2 = Application.HiddenLineSettings.HidePenPattern2;
                    hiddenSetting.TargetEntityTypesOfHidePenPattern2 = Application.HiddenLineSettings.TargetEntityTypesOfHidePenPattern2;
                    hiddenSetting.CheckCrossLine = Application.HiddenLineSettings.CheckCrossLine;
                    hiddenSetting.CheckDoubleLineGap = Application.HiddenLineSettings.CheckDoubleLineGap;
                    hiddenSetting.LineGapDouble = Application.HiddenLineSettings.LineGapDouble;
                    hiddenSetting.LineGapSingle = Application.HiddenLineSettings.LineGapSingle;
                    hiddenSetting.IsPurposeChecked = Application.HiddenLineSettings.IsPurposeChecked;
                    hiddenSetting.CheckPurposeOrder = Application.HiddenLineSettings.CheckPurposeOrder;
                    hiddenSetting.CheckRouteDirection = Application.HiddenLineSettings.CheckRouteDirection;
                    hiddenSetting.IsRouteDirectionVChecked = Application.HiddenLineSettings.IsRouteDirectionVChecked;
                    // In purpose mode, architecture and cross lines are forced off, as
                    // RadioButton_CheckedChanged does in the panels.
                    if (hiddenSetting.IsPurposeChecked)
                    {
                        hiddenSetting.CheckArchitecture = false;
                        hiddenSetting.CheckCrossLine = false;
                    }
                    break;
                case HiddenTypes.Auto:
                    // Bar viewports leave the purpose-order and route-direction flags at the
                    // values of a new HiddenLineSettings.
                    if (viewport.IsViewportBar)
                    {
                        hiddenSetting.CheckPipe = Application.AroundViewAutoHiddenLineSettings.CheckPipe;
                        hiddenSetting.CheckDuct = Application.AroundViewAutoHiddenLineSettings.CheckDuct;
                        hiddenSetting.CheckElectric = Application.AroundViewAutoHiddenLineSettings.CheckElectric;
                        hiddenSetting.CheckMachine = Application.AroundViewAutoHiddenLineSettings.CheckMachine;
                        hiddenSetting.CheckArchitecture = Application.AroundViewAutoHiddenLineSettings.CheckArchitecture;
                        hiddenSetting.CheckSteel = Application.AroundViewAutoHiddenLineSettings.CheckSteel;
                        hiddenSetting.Check2D = Application.AroundViewAutoHiddenLineSettings.Check2D;
                        hiddenSetting.Check3D = Application.AroundViewAutoHiddenLineSettings.Check3D;
                        hiddenSetting.CheckRouteCenterLine = Application.AroundViewAutoHiddenLineSettings.CheckRouteCenterLine;
                        hiddenSetting.HidePenPattern = Application.AroundViewAutoHiddenLineSettings.HidePenPattern;
                        hiddenSetting.EnabledHidePenPattern2 = Application.AroundViewAutoHiddenLineSettings.EnabledHidePenPattern2;
                        hiddenSetting.HidePenPattern2 = Application.AroundViewAutoHiddenLineSettings.HidePenPattern2;
                        hiddenSetting.TargetEntityTypesOfHidePenPattern2 = Application.AroundViewAutoHiddenLineSettings.TargetEntityTypesOfHidePenPattern2;
                        hiddenSetting.CheckCrossLine = Application.AroundViewAutoHiddenLineSettings.CheckCrossLine;
                        hiddenSetting.LineGapSingle = Application.AroundViewAutoHiddenLineSettings.LineGapSingle;
                        hiddenSetting.LineGapDouble = Application.AroundViewAutoHiddenLineSettings.LineGapDouble;
                        hiddenSetting.CheckDoubleLineGap = Application.AroundViewAutoHiddenLineSettings.CheckDoubleLineGap;
                        hiddenSetting.IsPurposeChecked = false;
                        break;
                    }
                    hiddenSetting.CheckPipe = viewport.AutoHiddenLineSettings.CheckPipe;
                    hiddenSetting.CheckDuct = viewport.AutoHiddenLineSettings.CheckDuct;
                    hiddenSetting.CheckElectric = viewport.AutoHiddenLineSettings.CheckElectric;
                    hiddenSetting.CheckMachine = viewport.AutoHiddenLineSettings.CheckMachine;
                    hiddenSetting.CheckArchitecture = viewport.AutoHiddenLineSettings.CheckArchitecture;
                    hiddenSetting.CheckSteel = viewport.AutoHiddenLineSettings.CheckSteel;
                    hiddenSetting.Check2D = viewport.AutoHiddenLineSettings.Check2D;
                    hiddenSetting.Check3D = viewport.AutoHiddenLineSettings.Check3D;
                    hiddenSetting.CheckRouteCenterLine = viewport.AutoHiddenLineSettings.CheckRouteCenterLine;
                    hiddenSetting.HidePenPattern = viewport.AutoHiddenLineSettings.HidePenPattern;
                    hiddenSetting.EnabledHidePenPattern2 = viewport.AutoHiddenLineSettings.EnabledHidePenPattern2;
                    hiddenSetting.HidePenPattern2 = viewport.AutoHiddenLineSettings.HidePenPattern2;
                    hiddenSetting.TargetEntityTypesOfHidePenPattern2 = viewport.AutoHiddenLineSettings.TargetEntityTypesOfHidePenPattern2;
                    hiddenSetting.CheckCrossLine = viewport.AutoHiddenLineSettings.CheckCrossLine;
                    hiddenSetting.CheckDoubleLineGap = viewport.AutoHiddenLineSettings.CheckDoubleLineGap;
                    hiddenSetting.LineGapDouble = viewport.AutoHiddenLineSettings.LineGapDouble;
                    hiddenSetting.LineGapSingle = viewport.AutoHiddenLineSettings.LineGapSingle;
                    hiddenSetting.IsPurposeChecked = viewport.AutoHiddenLineSettings.IsPurposeChecked;
                    hiddenSetting.CheckPurposeOrder = viewport.AutoHiddenLineSettings.CheckPurposeOrder;
                    hiddenSetting.CheckRouteDirection = viewport.AutoHiddenLineSettings.CheckRouteDirection;
                    hiddenSetting.IsRouteDirectionVChecked = viewport.AutoHiddenLineSettings.IsRouteDirectionVChecked;
                    if (hiddenSetting.IsPurposeChecked)
                    {
                        hiddenSetting.CheckArchitecture = false;
                        hiddenSetting.CheckCrossLine = false;
                    }
                    break;
                case HiddenTypes.AutoAfter:
                    if (viewport.IsViewportBar)
                    {
                        hiddenSetting.CheckPipe = false;
                        hiddenSetting.CheckDuct = false;
                        hiddenSetting.CheckMachine = false;
                        hiddenSetting.CheckElectric = false;
                        hiddenSetting.CheckArchitecture = Application.AroundViewAutoHiddenLineSettings.AfterCheckArchitecture;
                        hiddenSetting.CheckSteel = Application.AroundViewAutoHiddenLineSettings.AfterCheckSteel;
                        hiddenSetting.Check2D = Application.AroundViewAutoHiddenLineSettings.AfterCheck2D;
                        hiddenSetting.Check3D = Application.AroundViewAutoHiddenLineSettings.AfterCheck3D;
                        hiddenSetting.CheckRouteCenterLine = false;
                        hiddenSetting.HidePenPattern = Application.AroundViewAutoHiddenLineSettings.HidePenPattern;
                        hiddenSetting.EnabledHidePenPattern2 = Application.AroundViewAutoHiddenLineSettings.EnabledHidePenPattern2;
                        hiddenSetting.HidePenPattern2 = Application.AroundViewAutoHiddenLineSettings.HidePenPattern2;
                        hiddenSetting.TargetEntityTypesOfHidePenPattern2 = Application.AroundViewAutoHiddenLineSettings.TargetEntityTypesOfHidePenPattern2;
                        hiddenSetting.CheckCrossLine = Application.AroundViewAutoHiddenLineSettings.CheckCrossLine;
                        hiddenSetting.CheckDoubleLineGap = Application.AroundViewAutoHiddenLineSettings.CheckDoubleLineGap;
                        hiddenSetting.LineGapDouble = Application.AroundViewAutoHiddenLineSettings.LineGapDouble;
                        hiddenSetting.LineGapSingle = Application.AroundViewAutoHiddenLineSettings.LineGapSingle;
                        hiddenSetting.IsPurposeChecked = false;
                        break;
                    }
                    hiddenSetting.CheckPipe = false;
                    hiddenSetting.CheckDuct = false;
                    hiddenSetting.CheckMachine = false;
                    hiddenSetting.CheckElectric = false;
                    hiddenSetting.CheckArchitecture = viewport.AutoHiddenLineSettings.AfterCheckArchitecture;
                    hiddenSetting.CheckSteel = viewport.AutoHiddenLineSettings.AfterCheckSteel;
                    hiddenSetting.Check2D = viewport.AutoHiddenLineSettings.AfterCheck2D;
                    hiddenSetting.Check3D = viewport.AutoHiddenLineSettings.AfterCheck3D;
                    hiddenSetting.CheckRouteCenterLine = false;
                    hiddenSetting.HidePenPattern = viewport.AutoHiddenLineSettings.HidePenPattern;
                    hiddenSetting.EnabledHidePenPattern2 = viewport.AutoHiddenLineSettings.EnabledHidePenPattern2;
                    hiddenSetting.HidePenPattern2 = viewport.AutoHiddenLineSettings.HidePenPattern2;
                    hiddenSetting.TargetEntityTypesOfHidePenPattern2 = viewport.AutoHiddenLineSettings.TargetEntityTypesOfHidePenPattern2;
                    hiddenSetting.CheckCrossLine = viewport.AutoHiddenLineSettings.CheckCrossLine;
                    hiddenSetting.CheckDoubleLineGap = viewport.AutoHiddenLineSettings.CheckDoubleLineGap;
                    hiddenSetting.LineGapDouble = viewport.AutoHiddenLineSettings.LineGapDouble;
                    hiddenSetting.LineGapSingle = viewport.AutoHiddenLineSettings.LineGapSingle;
                    hiddenSetting.IsPurposeChecked = false;
                    break;
                case HiddenTypes.SelectOrder:
                    hiddenSetting.CheckPipe = true;
                    hiddenSetting.CheckDuct = true;
                    hiddenSetting.CheckElectric = true;
                    hiddenSetting.CheckMachine = true;
                    hiddenSetting.CheckArchitecture = true;
                    hiddenSetting.CheckSteel = true;
                    hiddenSetting.Check2D = true;
                    hiddenSetting.Check3D = true;
                    hiddenSetting.CheckRouteCenterLine = Application.HiddenLineSettings.CheckRouteCenterLine;
                    hiddenSetting.HidePenPattern = Application.HiddenLineSettings.HidePenPattern;
                    hiddenSetting.EnabledHidePenPattern2 = false;
                    hiddenSetting.HidePenPattern2 = 2;
                    hiddenSetting.TargetEntityTypesOfHidePenPattern2 = null;
                    hiddenSetting.CheckCrossLine = false;
                    hiddenSetting.CheckDoubleLineGap = Application.HiddenLineSettings.CheckDoubleLineGap;
                    hiddenSetting.LineGapDouble = Application.HiddenLineSettings.LineGapDouble;
                    hiddenSetting.LineGapSingle = Application.HiddenLineSettings.LineGapSingle;
                    hiddenSetting.IsPurposeChecked = false;
                    hiddenSetting.CheckPurposeOrder = false;
                    hiddenSetting.CheckRouteDirection = false;
                    hiddenSetting.IsRouteDirectionVChecked = false;
                    break;
                default:
                    hiddenSetting = null;
                    break;
            }
            return hiddenSetting != null;
		}

		/// <summary>
		/// Starts from exclude = true, so any category outside the eight listed is always excluded.
		/// Piping and HeatPipe share CheckPipe, and Duct and DuctBox share CheckDuct. Needs
		/// hiddenSetting to be set.
		/// </summary>
		private bool IsExclude(DbEntity entity)
		{
			bool exclude = true;
            switch (entity.HiddenCategoryType)
            {
                case HiddenStates.CategoryTypes.Piping:
                case HiddenStates.CategoryTypes.HeatPipe:
                    exclude = !hiddenSetting.CheckPipe;
                    break;
                case HiddenStates.CategoryTypes.Duct:
                case HiddenStates.CategoryTypes.DuctBox:
                    exclude = !hiddenSetting.CheckDuct;
                    break;
                case HiddenStates.CategoryTypes.TwoD:
                    exclude = !hiddenSetting.Check2D;
                    break;
                case HiddenStates.CategoryTypes.ThreeD:
                    exclude = !hiddenSetting.Check3D;
                    break;
                case HiddenStates.CategoryTypes.Steel:
                    exclude = !hiddenSetting.CheckSteel;
                    break;
                case HiddenStates.CategoryTypes.Architecture:
                    exclude = !hiddenSetting.CheckArchitecture;
                    break;
                case HiddenStates.CategoryTypes.Machine:
                    exclude = !hiddenSetting.CheckMachine;
                    break;
                case HiddenStates.CategoryTypes.Electric:
                    exclude = !hiddenSetting.CheckElectric;
                    break;
            }
            return exclude;
		}

		/// <summary>
		/// True when the item's node is not a junction and one of its straight neighbours that is
		/// not a branch is a Pipe parallel to the view normal. A node absent from NodeArr passes
		/// the junction test, a cached null node returns false, and a node SetNodeData never loaded
		/// returns false.
		/// </summary>
		private bool IsVerticalPipe(Item item1)
		{
			NodeData nodeData = GetNodeData(item1.Entity.ExternalID);
			if (nodeData.NodeArr.ContainsKey(item1.NodeID))
			{
				ContainerNode containerNode = nodeData.NodeArr[item1.NodeID];
				if (containerNode == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (containerNode.Movement.IsJunction())
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			UInt32Collection straightIDs = null;
			UInt32Collection branchIDs = null;
			if (!nodeData.NodeStraightArr.TryGetValue(item1.NodeID, out straightIDs))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!nodeData.NodeBranchArr.TryGetValue(item1.NodeID, out branchIDs))
			{
				branchIDs = null;
			}
			foreach (uint id in straightIDs)
			{
				if (branchIDs != null && branchIDs.Contains(id))
				{
					continue;
				}
				Pipe pipe = FindEntity(nodeData.ExternalID, id) as Pipe;
				if (pipe != null && pipe.Vector.IsParallel(viewport.Normal))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Matches four support-type strings exactly; GetHiddenState clears gap and insulation when
		/// either item matches one.
		/// </summary>
		private bool IsSupportEntityType(DbEntity entity)
		{
			bool result;
            switch (entity.EntityType)
            {
                case "Facility.Support.Support":
                case "Facility.Support.SupportSteel":
                case "Facility.UBolt.UBolt":
                case "Facility.Machine.Support":
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// The flags arrive seeded by the caller, are first adjusted by item1's over-state rules,
		/// and are then relaxed by connection checks, so the connection rules have the last word.
		/// Node relations are tried directly, then through item1's BoxID if it is nonzero or
		/// item2's otherwise, then through the route end nodes. For example, item1 with NodeIDS 10
		/// and item2 with node 30, where GetNextType(10, 30) is NextBend, gives NextNextBend.
		/// </summary>
		private void GetHiddenState(Item item1, Item item2, ref bool gap, ref bool insulation, ref bool half, ref bool includeRouteCenterLine, ref bool notHidden)
		{
			NextType nextType = NextType.None;
			HiddenStates.HiddenOver hiddenOverStates = item1.HiddenOverStates;
			if (hiddenOverStates != null)
			{
				hiddenOverStates.GetHiddenState(item2.CategoryType, ref gap, ref half);
			}
			bool connected = false;
			uint containerID = item1.ContainerID;
			if (containerID != 0 && containerID == item2.ContainerID && item1.Entity.ExternalID == item2.Entity.ExternalID)
			{
				NodeData nodeData = GetNodeData(item1.Entity.ExternalID);
				nextType = GetNextType(nodeData, item1.NodeID, item2.NodeID);
				if (nextType == NextType.None)
				{
					if (item1.BoxID != 0)
					{
						nextType = GetNextType(nodeData, item1.BoxID, item2.NodeID);
					}
					else if (item2.BoxID != 0)
					{
						nextType = GetNextType(nodeData, item1.NodeID, item2.BoxID);
					}
					if (nextType == NextType.None)
					{
						if (IsNextNextBend(nodeData, item1.NodeIDS, item2.NodeID) || IsNextNextBend(nodeData, item1.NodeIDE, item2.NodeID) || IsNextNextBend(nodeData, item2.NodeIDS, item1.NodeID) || IsNextNextBend(nodeData, item2.NodeIDE, item1.NodeID))
						{
							nextType = NextType.NextNextBend;
						}
					}
				}
				// Writes only when the application is in debug mode and the GetHLStraightNodeIDs
				// flag is on.
				if (Application.Debug && Application.get_Debug("GetHLStraightNodeIDs"))
				{
					Debug.WriteLine("GetHiddenState ID[" + item1.NodeID + "]×ID[" + item2.NodeID + "] " + nextType.ToString());
				}
				switch (nextType)
				{
					// A direct straight neighbour keeps half only when item2 is a falling tee, and
					// keeps includeRouteCenterLine only when item2 is a machine.
					case NextType.NextStraight:
						gap = false;
						insulation = false;
						connected = true;
						if (!IsFallingTee(item2))
						{
							half = false;
						}
						if (!IsMachine(item2))
						{
							includeRouteCenterLine = false;
						}
						break;
					case NextType.NextWedge:
					case NextType.NextBend:
					case NextType.NextBendCup:
					case NextType.NextBendWedge:
					case NextType.NextBendBoxWedge:
						gap = false;
						insulation = false;
						connected = true;
						break;
					case NextType.NextNextBend:
						// In an isometric view, two single lines keep their gap; every other
						// combination loses it.
						if (viewport.IsIsomeView)
						{
							if (!(item1.Entity is SingleLine) || !(item2.Entity is SingleLine))
							{
								gap = false;
							}
						}
						else
						{
							gap = false;
						}
						insulation = false;
						connected = true;
						break;
				}
			}
			// Supports lose gap and insulation whether or not they are connected.
			if (IsSupportEntityType(item1.Entity) || IsSupportEntityType(item2.Entity))
			{
				gap = false;
				insulation = false;
			}
			// Two racks, or two pipe covers, lose gap and insulation with each other.
			if ((item1.Entity.EntityType == "Facility.Machine.RefrigerantPipeRack" && item2.Entity.EntityType == "Facility.Machine.RefrigerantPipeRack") || (item1.Entity.EntityType == "Facility.Machine.PipeCover" && item2.Entity.EntityType == "Facility.Machine.PipeCover"))
			{
				gap = false;
				insulation = false;
			}
			// notHidden is raised only for items found connected through the container graph.
			if (connected)
			{
				if (item1.IsDisplaySingleDamper)
				{
					notHidden = true;
				}
				if (item2.SingleMachine)
				{
					notHidden = true;
				}
			}
            GC.KeepAlive(this);
		}

		private bool IsMachine(Item item)
		{
			bool result;
			// True only for facility entities that report themselves as machines.
			if (item.Entity is FacilityEntity facilityEntity && facilityEntity.IsMachine())
			{
				result = true;
			}
			else
			{
				result = false;
			}
            GC.KeepAlive(this);
            return result;
		}

		/// <summary>
		/// A tee counts as falling only when its shape type starts with "T" and its Y vector points
		/// exactly against the view normal (valvavan product near -1).
		/// </summary>
		private bool IsFallingTee(Item item)
		{
			// Non-facility entities, entities with no container node and nodes with no shape type
			// all count as not falling.
			if (!(item.Entity is FacilityEntity facilityEntity))
			{
				return false;
			}
			ContainerNode containerNode = facilityEntity.GetContainerNode();
			if (containerNode == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			string shapeType = facilityEntity.GetShapeType(containerNode);
			if (shapeType == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (shapeType.StartsWith("T"))
			{
				double valvavan = Point.Valvavan(viewport.Normal, facilityEntity.YVector);
				if (Calc.IsNearValue(valvavan, -1.0))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The second pattern applies only when it is enabled with a type list, and only to
		/// entities that are not facilities drawable as a single depiction. It matches by exact
		/// target type or by category key prefix through ContainsStartWith; everything else gets
		/// the first pattern.
		/// </summary>
		private short GetHidePenPattern(DbEntity entity)
		{
			HiddenLineSettings hiddenLineSettings = hiddenSetting;
			if (hiddenLineSettings.EnabledHidePenPattern2 && hiddenLineSettings.TargetEntityTypesOfHidePenPattern2 != null)
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null || !facilityEntity.canSingleDepiction(viewport))
				{
					if (hiddenSetting.TargetEntityTypesOfHidePenPattern2.Contains(entity.TargetEntityType))
					{
						GC.KeepAlive(this);
						return hiddenSetting.HidePenPattern2;
					}
					EntityInfo entityInfo = Application.EntityInfos[entity.TargetEntityType];
					if (entityInfo != null && hiddenSetting.TargetEntityTypesOfHidePenPattern2.ContainsStartWith(entityInfo.CategoryKey))
					{
						GC.KeepAlive(this);
						return hiddenSetting.HidePenPattern2;
					}
				}
			}
			return hiddenSetting.HidePenPattern;
		}

		/// <summary>
		/// Get-or-create. A new entry has three empty maps, so callers can index into them without
		/// null checks and fill them through SetNodeData.
		/// </summary>
		private NodeData GetNodeData(uint externalID)
		{
			NodeData nodeData;
			if (nodeDataDictionary.ContainsKey(externalID))
			{
				nodeData = nodeDataDictionary[externalID];
			}
			else
			{
				nodeData = new NodeData();
				nodeData.ExternalID = externalID;
				nodeData.NodeStraightArr = new Dictionary<uint, UInt32Collection>();
				nodeData.NodeBranchArr = new Dictionary<uint, UInt32Collection>();
				nodeData.NodeArr = new Dictionary<uint, ContainerNode>();
				nodeDataDictionary[externalID] = nodeData;
			}
            GC.KeepAlive(this);
            return nodeData;
		}

		/// <summary>
		/// Returns at once when the node is already cached, so a container is loaded at most once
		/// per node. Otherwise it loads every node of the container. NodeArr keeps the first node
		/// seen for an ID; straight and branch lists are stored only for nonzero IDs that resolve
		/// to facility entities.
		/// </summary>
		private void SetNodeData(NodeData nodeData, uint containerID, uint nodeID)
		{
			UInt32Collection branchIDs = null;
			if (nodeData.NodeStraightArr.ContainsKey(nodeID))
			{
                GC.KeepAlive(this);
                return;
            }
			if (FindEntity(nodeData.ExternalID, containerID) is Container container && container.Nodes != null)
			{
				List<ContainerNode> allNodes = container.Nodes.GetAllNodes();
				if (allNodes != null && 0 < allNodes.Count)
				{
					foreach (ContainerNode node in allNodes)
					{
						if (!nodeData.NodeArr.ContainsKey(node.ID))
						{
							nodeData.NodeArr[node.ID] = node;
						}
						if (node.ID != 0 && !nodeData.NodeStraightArr.ContainsKey(node.ID))
						{
							uint externalID = nodeData.ExternalID;
							if (FindEntity(externalID, node.ID) is FacilityEntity facilityEntity)
							{
								// A new collection for each node, because GetHLStraightNodeIDs
								// fills it by ref and it is stored as that node's branch list.
								branchIDs = new UInt32Collection();
								nodeData.NodeStraightArr.Add(node.ID, facilityEntity.GetHLStraightNodeIDs(node, ref branchIDs));
								nodeData.NodeBranchArr.Add(node.ID, branchIDs);
							}
						}
					}
				}
			}
            GC.KeepAlive(this);
        }

		/// <summary>
		/// For a route facility other than a SingleLine, finds its container node, caching even a
		/// null result, takes the node's first single line, and records the first and last
		/// OnLineIDs as the item's start and end nodes. An empty list leaves both unchanged.
		/// </summary>
		private void SetRouteNodeSE(NodeData nodeData, Item item)
		{
			if (item.Entity is FacilityEntity facilityEntity && facilityEntity.GetType() != typeof(SingleLine) && facilityEntity.IsRoute())
			{
				ContainerNode containerNode = null;
				// NodeArr is keyed by entity ID here, the same key SetNodeData stores node.ID
				// under, because FindEntity resolves node IDs as entity IDs.
				if (!nodeData.NodeArr.TryGetValue(facilityEntity.ID, out containerNode))
				{
					containerNode = facilityEntity.GetContainerNode();
					nodeData.NodeArr[facilityEntity.ID] = containerNode;
				}
				if (containerNode != null && containerNode.SingleIDCount > 0)
				{
					uint externalID = nodeData.ExternalID;
					if (FindEntity(externalID, containerNode.get_SingleID(0)) is SingleLine singleLine)
					{
						List<uint> onLineIDs = singleLine.OnLineIDs;
						if (onLineIDs.Count > 0)
						{
							item.NodeIDS = onLineIDs[0];
							item.NodeIDE = onLineIDs[onLineIDs.Count - 1];
						}
					}
				}
			}
            GC.KeepAlive(this);
        }

		/// <summary>
		/// Both IDs need straight lists, otherwise the result is None. When each lists the other,
		/// the pair is NextStraight, or NextWedge if either lists the other as a branch. Otherwise
		/// a shared neighbour makes a bend: a cup when either node's shape type starts with "C", a
		/// wedge when a branch list holds the shared neighbour, and a box wedge when that neighbour
		/// is a duct-box chamber. For example, 10 {11} and 12 {11} share 11, giving NextBend.
		/// </summary>
		private NextType GetNextType(NodeData nodeData, uint id1, uint id2)
		{
			UInt32Collection straightIDs1 = null;
			UInt32Collection straightIDs2 = null;
			if (nodeData.NodeStraightArr.TryGetValue(id1, out straightIDs1) && nodeData.NodeStraightArr.TryGetValue(id2, out straightIDs2))
			{
				if (straightIDs1.Contains(id2) && straightIDs2.Contains(id1))
				{
					UInt32Collection branchIDs1 = null;
					UInt32Collection branchIDs2 = null;
					if (nodeData.NodeBranchArr.TryGetValue(id1, out branchIDs1) && nodeData.NodeBranchArr.TryGetValue(id2, out branchIDs2))
					{
						if (branchIDs1.Contains(id2) || branchIDs2.Contains(id1))
						{
							GC.KeepAlive(this);
							return NextType.NextWedge;
						}
					}
					return NextType.NextStraight;
				}
				foreach (uint next1 in straightIDs1)
				{
					// A node that lists itself is skipped, so it cannot pose as a shared
					// neighbour.
					if (id1 == next1)
					{
						continue;
					}
					foreach (uint next2 in straightIDs2)
					{
						if (id2 == next2)
						{
							continue;
						}
						if (next1 == next2)
						{
							ContainerNode node1 = null;
							ContainerNode node2 = null;
							// The cup test requires both IDs to be present in NodeArr before
							// either shape type is read.
							if (nodeData.NodeArr.TryGetValue(id1, out node1) && nodeData.NodeArr.TryGetValue(id2, out node2) && ((node1 != null && node1.ShapeType != null && node1.ShapeType.StartsWith("C")) || (node2 != null && node2.ShapeType != null && node2.ShapeType.StartsWith("C"))))
							{
								GC.KeepAlive(this);
								return NextType.NextBendCup;
							}
							UInt32Collection branchIDs1 = null;
							UInt32Collection branchIDs2 = null;
							if (nodeData.NodeBranchArr.TryGetValue(id1, out branchIDs1) && nodeData.NodeBranchArr.TryGetValue(id2, out branchIDs2) && (branchIDs1.Contains(next1) || branchIDs1.Contains(next2) || branchIDs2.Contains(next1) || branchIDs2.Contains(next2)))
							{
								Chamber chamber = FindEntity(nodeData.ExternalID, next1) as Chamber;
								if (chamber != null && chamber.IsDuctBox())
								{
									GC.KeepAlive(this);
									return NextType.NextBendBoxWedge;
								}
								GC.KeepAlive(this);
								return NextType.NextBendWedge;
							}
							GC.KeepAlive(this);
							return NextType.NextBend;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return NextType.None;
		}

		/// <summary>
		/// Equal IDs never count. Only wedge, bend and bend-wedge relations qualify; straight, cup
		/// and box-wedge relations do not.
		/// </summary>
		private bool IsNextNextBend(NodeData nodeData, uint id1, uint id2)
		{
			if (id1 == id2)
			{
				return false;
			}
			NextType nextType = GetNextType(nodeData, id1, id2);
            switch (nextType)
            {
                case NextType.NextWedge:
                case NextType.NextBend:
                case NextType.NextBendWedge:
                    return true;
            }
            return false;
		}

		/// <summary>
		/// Puts the host entities of both picks under key 0, upper pick first, and groups external
		/// picks by each entity's ExternalID. The result of SetHiddenSetting is not checked, since
		/// SelectOrder always produces settings.
		/// </summary>
		private bool SetHiddenLinesOfSelectOrder()
		{
			Dictionary<uint, DbEntities> dictionary = null;
			DbEntities externalEntities1 = null;
			DbEntities externalEntities2 = null;
			SetHiddenSetting();
			dictionary = new Dictionary<uint, DbEntities>();
			dictionary[0u] = new DbEntities();
			dictionary[0u].Add(selectOrderEntity1.GetEntities());
			for (int i = 0; i < selectOrderEntity1.ExternalCount; i++)
			{
				externalEntities1 = null;
				uint externalID = selectOrderEntity1.ExternalItems[i].Entity.ExternalID;
				if (!dictionary.TryGetValue(externalID, out externalEntities1))
				{
					externalEntities1 = new DbEntities();
					dictionary[externalID] = externalEntities1;
				}
				DbEntity dbEntity = selectOrderEntity1.ExternalItems[i].Entity;
				externalEntities1.Add(dbEntity);
			}
			dictionary[0u].Add(selectOrderEntity2.GetEntities());
			for (int j = 0; j < selectOrderEntity2.ExternalCount; j++)
			{
				externalEntities2 = null;
				uint externalID2 = selectOrderEntity2.ExternalItems[j].Entity.ExternalID;
				if (!dictionary.TryGetValue(externalID2, out externalEntities2))
				{
					externalEntities2 = new DbEntities();
					dictionary[externalID2] = externalEntities2;
				}
				DbEntity dbEntity2 = selectOrderEntity2.ExternalItems[j].Entity;
				externalEntities2.Add(dbEntity2);
			}
            GC.KeepAlive(this);
            return ProcessHiddenLines(dictionary, false);
		}

		/// <summary>
		/// Looks the entity's node up by entity ID in its database cache; returns null when nothing
		/// is cached yet.
		/// </summary>
		private ContainerNode GetNode(Item item)
		{
			NodeData nodeData = null;
			ContainerNode node = null;
			nodeData = GetNodeData(item.Entity.ExternalID);
			if (nodeData != null && nodeData.NodeArr.TryGetValue(item.Entity.ID, out node))
			{
				GC.KeepAlive(this);
				return node;
			}
			return null;
		}

		/// <summary>
		/// Passes its result back through entity.ParallelBuffer. With auto hidden lines on, an
		/// existing auto hidden entity is reused and the method returns before the progress step or
		/// timeout check. A new hidden entity is stored only if Setup succeeds. The loop stops when
		/// the progress bar reports cancellation or when the stopwatch passes the timeout.
		/// </summary>
		private void Parallel_CreateHiddenEntity(DbEntity entity, ParallelLoopState state)
		{
			if (viewport.AutoHiddenLine)
			{
				HiddenEntity hiddenEntity = viewport.FindAutoHiddenEntity(entity.ExternalID, entity.ID);
				if (hiddenEntity != null)
				{
					entity.ParallelBuffer = hiddenEntity;
					GC.KeepAlive(this);
					return;
				}
			}
			HiddenEntity createdEntity = entity.CreateHiddenEntity(viewport, hiddenSetting);
			if (createdEntity != null)
			{
				createdEntity.Setup();
				if (createdEntity.SetupSuccess)
				{
					entity.ParallelBuffer = createdEntity;
				}
			}
			if (!state.IsStopped)
			{
				if (progressBar)
				{
					if (Application.ProgressBar.PerformStepForParallel())
					{
						state.Stop();
					}
				}
				else if (autoHiddenTimeoutMode)
				{
					long timeout = autoHiddenTimeoutMilliseconds;
					if (autoHiddenStopwatch.ElapsedMilliseconds > timeout)
					{
						state.Stop();
					}
				}
			}
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Handles each pair once by processing only targets with a larger ID; for items 5 and 9
		/// that list each other, only item 5 does the work. Two ducts or two circle ducts of the
		/// same type whose chained end points, indexes 1 and 2, are near each other are joined ends
		/// and are skipped. The inner loop stops as soon as the parallel loop is stopped.
		/// </summary>
		private void Parallel_CrossLineProcess(Item item1, ParallelLoopState state)
		{
			if (item1.TargetItems != null)
			{
				foreach (Item targetItem in item1.TargetItems)
				{
					uint targetID = targetItem.Entity.ID;
					if (item1.Entity.ID < targetID)
					{
						DbEntity dbEntity = targetItem.Entity;
						if (item1.Entity.EntityType == dbEntity.EntityType && (item1.Entity.EntityType == "Facility.Duct.Duct" || item1.Entity.EntityType == "Facility.Pipe.CircleDuct"))
						{
							FacilityEntity facilityEntity = item1.Entity as FacilityEntity;
							FacilityEntity facilityEntity2 = targetItem.Entity as FacilityEntity;
							if (facilityEntity != null && facilityEntity.ChainedItems != null && facilityEntity.ChainedItems[1] != null && facilityEntity.ChainedItems[2] != null && facilityEntity2 != null && facilityEntity2.ChainedItems != null && facilityEntity2.ChainedItems[1] != null && facilityEntity2.ChainedItems[2] != null)
							{
								if (facilityEntity.ChainedItems[1].Point.IsNear(facilityEntity2.ChainedItems[1].Point))
								{
									continue;
								}
								if (facilityEntity.ChainedItems[1].Point.IsNear(facilityEntity2.ChainedItems[2].Point))
								{
									continue;
								}
								if (facilityEntity.ChainedItems[2].Point.IsNear(facilityEntity2.ChainedItems[1].Point))
								{
									continue;
								}
								if (facilityEntity.ChainedItems[2].Point.IsNear(facilityEntity2.ChainedItems[2].Point))
								{
									continue;
								}
							}
						}
						item1.HiddenEntity.CrossLineProcess(targetItem.HiddenEntity);
					}
					if (state.IsStopped)
					{
						break;
					}
				}
			}
			if (!state.IsStopped)
			{
				if (progressBar)
				{
					if (Application.ProgressBar.PerformStepForParallel())
					{
						state.Stop();
					}
				}
				else if (autoHiddenTimeoutMode)
				{
					long timeout = autoHiddenTimeoutMilliseconds;
					if (autoHiddenStopwatch.ElapsedMilliseconds > timeout)
					{
						state.Stop();
					}
				}
			}
            GC.KeepAlive(this);
        }
	}
}
