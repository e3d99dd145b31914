/*
 * Runs an interactive command that adds, flips or removes hidden-line marks on electric wires, in
 * the mode chosen on a HiddenLinePanel. OnInitialize picks the starting mode from args[1], hooks
 * the panel events and builds a tracker selection, and OnStart then applies that mode through
 * ProcessRadioChanged. In Create and Release modes the command's entity selection is active. Every
 * selection change cancels the pending update and recomputes it, and Enter commits it with
 * FlushUpdateEntities. In Exchange mode the active selection becomes the tracker set instead. One
 * square tracker is shown for each hidden-line point, and clicking one flips that gap and commits
 * at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    public class HiddenLine : ElectricCommand
    {
        private bool waitExecute;

        private HiddenLinePanel panel;

        private SelectEntity cmdSelectEntity;

        private SelectTracker selectTracker;

        #region static

        /// <summary>
        /// Enabled when nothing is preselected, or when at least one preselected entity is an
        /// ElectricWire; a selection with no wire leaves the command disabled.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;
            if (selectEntity.Count == 0)
            {
                status.Enabled = true;
            }
            else
            {
                IEnumerator enumerator = selectEntity.GetEntities().GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        DbEntity dbEntity = (DbEntity)enumerator.Current;
                        if (typeof(ElectricWire).IsInstanceOfType(dbEntity))
                        {
                            status.Enabled = true;
                            break;
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
        }

        #endregion

        #region Method
				
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			cmdSelectEntity = selectEntity;
			// ObjectStart records that entities were selected before the command began; it later
			// delays the first commit and ends the command after a commit.
			ObjectStart = (selectEntity.Count > 0);
			if (args.Length >= 2)
			{
				// Only "Exchange" and "Release" are recognised; any other or missing args[1] falls
				// through to ProcessTypes.None, which the panel turns into Create.
				if (args[1] == "Exchange")
				{
					panel = new HiddenLinePanel(HiddenLinePanel.ProcessTypes.Exchange);
				}
				else if (args[1] == "Release")
				{
					panel = new HiddenLinePanel(HiddenLinePanel.ProcessTypes.Release);
				}
			}
			if (panel == null)
			{
				panel = new HiddenLinePanel(HiddenLinePanel.ProcessTypes.None);
			}
			AddPanel(panel, 20);
			panel.RadioChanged += ProcessRadioChanged;
			panel.SettingClicked += SettingClicked;
			selectTracker = new SelectTracker();
			return true;
		}

		public override void OnStart()
		{
			// Applies the panel's current mode directly, and only then sets waitExecute, because
			// ProcessRadioChanged always resets it to false.
			ProcessRadioChanged(this, null);
			waitExecute = ObjectStart;
		}

		public override void OnEnd()
		{
			cmdSelectEntity.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Enter ends the command when the tracker selection is active or nothing is selected. With
		/// a preselection, the first Enter only clears waitExecute and a later Enter commits. After
		/// a commit the selection is cleared for the next pick, or the command ends if it began
		/// with a preselection.
		/// </summary>
		public override void OnEnter()
		{
			SelectEntity selectEntity = cmdSelectEntity;
			if (base.SelectItem == selectEntity)
			{
				if (selectEntity.Count == 0)
				{
					CommandEnd();
				}
				else if (waitExecute)
				{
					waitExecute = false;
				}
				else
				{
					FlushUpdateEntities();
					cmdSelectEntity.Clear();
					if (ObjectStart)
					{
						CommandEnd();
					}
				}
			}
			else
			{
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Back undoes the last committed change while any exist; with nothing committed it leaves
		/// the command.
		/// </summary>
		public override void OnBack()
		{
			if (base.FlushCount > 0)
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

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Restricts picking to electric wires, so the selection handled by HiddenLineCreate
			// and HiddenLineDelete holds wires only.
			bool isWire = typeof(ElectricWire).IsInstanceOfType(entity);
			GC.KeepAlive(this);
			return isWire;
		}

		public override void OnSelectChangedEntity()
		{
			// The previous uncommitted preview is discarded first, so the pending change always
			// matches the current selection alone.
			CancelUpdateEntities();

			if (panel.ProcessType == HiddenLinePanel.ProcessTypes.Create)
			{
                this.HiddenLineCreate();
            }
            else
            {
				// Every mode other than Create, Exchange and None included, goes through
				// HiddenLineDelete.
				this.HiddenLineDelete();
			}
		}
		
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form gets its own panel linked to the main one, so its buttons drive the
			// main panel and through it this command.
			HiddenLinePanel hiddenLinePanel = new HiddenLinePanel(HiddenLinePanel.ProcessTypes.None);
			hiddenLinePanel.InitContextPanel(panel);
			contextForm.Panel = hiddenLinePanel;
			GC.KeepAlive(this);
		}

		public override void OnSelectTracker(SelectedTracker item)
		{
			int trackerIndex = 0;
			// Each tracker in the selection is handled exactly as if it had been clicked, one
			// after another.
			if (0 < item.Count)
			{
				do
				{
					ExchangeHiddenLineTrackerClicked(item[trackerIndex], null);
					trackerIndex++;
				}
				while (trackerIndex < item.Count);
			}
			GC.KeepAlive(this);
		}

		public override void OnCurrentLayoutChanged()
		{
			// Trackers belong to a layout's viewports, so they are rebuilt for the new layout only
			// while Exchange mode shows them.
			if (panel.ProcessType == HiddenLinePanel.ProcessTypes.Exchange)
			{
				ShowHiddenLineTrackers(base.CurrentLayout);
			}
			Invalidate();
		}

		#endregion

		#region command

		private void HiddenLineCreate()
		{
			DbEntities entities = cmdSelectEntity.GetEntities();
			SetupAutoWiringHiddenLine(true, true, entities);
		}

		private void HiddenLineDelete()
		{
			IEnumerator enumerator = cmdSelectEntity.GetEntities().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DbEntity dbEntity = (DbEntity)enumerator.Current;
					ElectricWire electricWire = dbEntity as ElectricWire;
					if (electricWire != null)
					{
						electricWire.ClearAutoWiringHiddenLine();
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds one magenta square tracker for each wire, each viewport of the layout and each
		/// key in that wire's hidden-line points for the viewport. A null layout just leaves the
		/// trackers cleared.
		/// </summary>
		private void ShowHiddenLineTrackers(Layout layout)
		{
			ClearTracker();
			if (layout != null)
			{
				TrackerHoop trackerHoop;
				Viewport viewport;
				IEnumerator enumerator;
				IDisposable disposable;
				List<Viewport> list = new List<Viewport>();
				list.AddRange(layout.ViewportList.List);
				enumerator = FindEntities(typeof(ElectricWire)).GetEnumerator();
				try
				{
                    while (enumerator.MoveNext())
                    {
                        DbEntity entity = (DbEntity)enumerator.Current;
                        ElectricWire electricWire = entity as ElectricWire;
                        if (electricWire != null)
                        {
                            List<Viewport>.Enumerator enumerator2 = list.GetEnumerator();
                            while (enumerator2.MoveNext())
                            {
                                viewport = enumerator2.Current;
                                Dictionary<short, Point> autoHiddenLinePointsDictionary = electricWire.GetAutoHiddenLinePointsDictionary(viewport);
                                Dictionary<short, Point>.KeyCollection.Enumerator enumerator3 = autoHiddenLinePointsDictionary.Keys.GetEnumerator();
                                while (enumerator3.MoveNext())
                                {
                                    short result = enumerator3.Current;
                                    trackerHoop = new TrackerHoop();
                                    trackerHoop.ClientColorNo = SystemColorNo.Magna;
                                    trackerHoop.Type = TrackerType.Square;
                                    short gapKey = result;
                                    uint iD = entity.ID;
                                    string closeParenthesis = ")";
                                    string openParenthesis = "(";
                                    // The name packs the wire ID and gap key as "ID(key)", e.g.
                                    // wire 1234 with key 3 gives "1234(3)";
                                    // ExchangeHiddenLineTrackerClicked parses it back.
                                    string text = iD.ToString() + openParenthesis + gapKey.ToString() + closeParenthesis;
                                    trackerHoop.Name = text;
                                    trackerHoop.Clicked += ExchangeHiddenLineTrackerClicked;
                                    trackerHoop.LayoutID = viewport.LayoutID;
                                    trackerHoop.Viewport = viewport;
                                    Matrix transformReverseMatrix = viewport.TransformReverseMatrix;
                                    // The stored point is multiplied by the viewport's reverse
                                    // transform before it becomes the tracker position.
                                    Point value = autoHiddenLinePointsDictionary[result] * transformReverseMatrix;
                                    trackerHoop.Point = value;
                                    AddTracker(trackerHoop);
                                }
                            }
                        }
                    }
				}
				finally
				{
					disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Event

		private void ProcessRadioChanged(object sender, EventArgs e)
		{
			CancelUpdateEntities();
			HiddenLinePanel.ProcessTypes processType = panel.ProcessType;
			// Create and Release work on the entity selection and drop any trackers, then
			// recompute the pending change for whatever is already selected.
			if (processType == HiddenLinePanel.ProcessTypes.Create || processType == HiddenLinePanel.ProcessTypes.Release)
			{
				base.SelectItem = cmdSelectEntity;
				ClearTracker();
				OnSelectChangedEntity();
			}
			else if (processType == HiddenLinePanel.ProcessTypes.Exchange)
			{
				// Exchange swaps the active selection to trackers and clears the entity selection,
				// so no wire-based change stays pending.
				base.SelectItem = selectTracker;
				cmdSelectEntity.Clear();
				ShowHiddenLineTrackers(base.CurrentLayout);
			}
			SetOperationMessage();
			waitExecute = false;
			Invalidate();
		}

		private void SettingClicked(object sender, EventArgs e)
		{
			CancelUpdateEntities();
			// Settings accepted with OK are committed at once. The pending change is then rebuilt
			// either way, by Create or by Delete depending on the mode.
			if (WiringHiddenLineSettingConfigure(ValleLia.Application.MainForm) == DialogResult.OK)
			{
				FlushUpdateEntities();
			}
			if (panel.ProcessType == HiddenLinePanel.ProcessTypes.Create)
			{
				HiddenLineCreate();
				return;
			}
			HiddenLineDelete();
		}

		/// <summary>
		/// Reads back the wire ID and gap key written into the tracker name, flips that gap in the
		/// tracker's viewport and commits immediately. A returned key of 0 is treated as no change
		/// and the update is cancelled.
		/// </summary>
		private void ExchangeHiddenLineTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			uint parameterName = StringConvert.ToUInt32(StringConvert.GetParameterName(tracker.Name));
			short parameterParenthesisToInt = (short)StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
			ElectricWire electricWire = FindEntity(parameterName) as ElectricWire;
			if (electricWire != null)
			{
				short newKey = electricWire.ExchangeAutoHiddenLineDiffItem(parameterParenthesisToInt, tracker.Viewport);
				if (newKey != 0)
				{
					FlushUpdateEntities();
					// When the flip yields a different key, the name is rewritten to keep the
					// tracker in step, e.g. "1234(3)" with new key 5 becomes "1234(5)".
					if (parameterParenthesisToInt != newKey)
					{
						string text = tracker.Name.Substring(0, tracker.Name.IndexOf("("));
						string closeParenthesis = ")";
						string openParenthesis = "(";
						string idPart = text;
						short keyPart = newKey;
						string newName = idPart + openParenthesis + keyPart.ToString() + closeParenthesis;
						tracker.Name = newName;
					}
				}
				else
				{
					CancelUpdateEntities();
				}
			}
		}

		private void DeleteHiddenLineTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			uint parameterName = StringConvert.ToUInt32(StringConvert.GetParameterName(tracker.Name));
			StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
			FindEntity(parameterName);
		}
		#endregion

		#region

		private void SetOperationMessage()
		{
			// With ProcessTypes.None no branch matches, and the previous operation message stays.
			HiddenLinePanel.ProcessTypes processType = panel.ProcessType;
			if (processType != HiddenLinePanel.ProcessTypes.Create)
			{
				if (processType != HiddenLinePanel.ProcessTypes.Exchange)
				{
					if (processType == HiddenLinePanel.ProcessTypes.Release)
					{
						base.OperationMessage = "Please choose electrical wire to remove hidden line process.";
					}
				}
				else
				{
					base.OperationMessage = "Please specify point to change direction of hidden line.";
				}
			}
			else
			{
				base.OperationMessage = "Please choose electrical wire to perform hidden line process.";
			}
		}

		#endregion

		#region

		public HiddenLine()
		{
		}

		#endregion
	}
}
