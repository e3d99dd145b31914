/*
 * Hosts the board editor: the classification panel and tree on the left choose what the two tables
 * on the right show, and both tables get this panel so they can reach the command, the undo
 * history and the pending update values. The tree, the classification panel and the tables all
 * work on the same two info objects that were passed in. Every completed edit should call
 * BackupBoardManagementInfo. Undo and redo copy a kept clone back into those shared objects, then
 * rebuild the tree and reselect the board. FlushUpdateBoardManagement commits open cell edits,
 * lets the board management command write, and then empties the pending dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 盤の管理パネル: the board classifications and the main line / board / circuit tree on the left,
	/// the primary and secondary tables of the chosen board on the right. It keeps the undo history of
	/// the edits (BackupBoardManagementInfo after each one) and the circuit values edited in the tables
	/// that the command writes to the drawing's equipment (the ...ForUpdate dictionaries, by circuit ID).
	/// </summary>
	public class BoardManagementPanel : UserControl
	{
		/// <summary>
		/// Key given to ValleLia.Application.get_Debug by the Debug property; when it reports true,
		/// the constructor adds a third tab holding the debug main line tree.
		/// </summary>
		private const string DebugName = "盤の管理";

		private readonly ElectricCommand command;
		private readonly bool viewerMode;
		private readonly ElectricBoardManagementInfo boardManagementInfo;
		private readonly ElectricMainLineManagementInfo mainLineManagementInfo;
		private readonly ElectricBoardManagementClassificationPanel classificationPanel;
		private readonly BoardManagementTreeViewPanel treeViewPanel;
		private readonly BoardManagementPrimaryTablePanel primaryTablePanel;
		private readonly BoardManagementSecondaryTablePanel secondaryTablePanel;
		private readonly BoardManagementDebugMainLineTreeViewPanel debugMainLineTreeViewPanel;

		// The states after each edit; historyIndex is the one shown.
		private readonly List<KeyValuePair<ElectricBoardManagementInfo, ElectricMainLineManagementInfo>> history = new List<KeyValuePair<ElectricBoardManagementInfo, ElectricMainLineManagementInfo>>();
		/// <summary>
		/// -1 means the list is empty. The constructor's first BackupBoardManagementInfo raises it
		/// to 0, and UndoBoardManagementInfo never goes below 0, so the opening state always stays
		/// reachable.
		/// </summary>
		private int historyIndex = -1;

		/// <summary>
		/// These eight dictionaries hold the values edited since the last flush.
		/// FlushUpdateBoardManagement clears all of them together after the command has written, so
		/// a value stays pending until then.
		/// </summary>
		public Dictionary<uint, double> LoadCapacitiesForUpdateVA { get; } = new Dictionary<uint, double>();
		public Dictionary<uint, double> LoadCapacitiesForUpdateW { get; } = new Dictionary<uint, double>();
		public Dictionary<uint, string> PhasesForUpdate { get; } = new Dictionary<uint, string>();
		public Dictionary<uint, double> VoltagesForUpdate { get; } = new Dictionary<uint, double>();
		public Dictionary<uint, double> OpeRatedCurrentsForUpdate { get; } = new Dictionary<uint, double>();
		public Dictionary<uint, double> OpeMaxCurrentsForUpdate { get; } = new Dictionary<uint, double>();
		public Dictionary<uint, string> ConstructionSectionsForUpdate { get; } = new Dictionary<uint, string>();
		public Dictionary<uint, string> StartMethodsForUpdate { get; } = new Dictionary<uint, string>();

		/// <summary>The classification last chosen when a board was added, offered for the next one.</summary>
		public uint LastSelectedAddBoardClassificationID { get; set; }

		/// <summary>
		/// Builds the layout, takes the first history entry, and then fills the tables for the
		/// classification the classification panel starts with. The info objects passed in are the
		/// ones the tables edit in place and the ones that undo copies into.
		/// </summary>
		public BoardManagementPanel(ElectricCommand command, bool viewerMode, ElectricBoardManagementInfo boardManagementInfo, ElectricMainLineManagementInfo mainLineManagementInfo, ElectricCircuitTypeSetting circuitTypeSetting)
		{
			this.command = command;
			this.viewerMode = viewerMode;
			this.boardManagementInfo = boardManagementInfo;
			this.mainLineManagementInfo = mainLineManagementInfo;
			// Layout is suspended while the child controls are built and docked;
			// ResumeLayout(false) at the end lifts it without forcing an immediate layout pass.
			this.SuspendLayout();
			this.classificationPanel = new ElectricBoardManagementClassificationPanel(boardManagementInfo);
			this.classificationPanel.Dock = DockStyle.Top;
			this.classificationPanel.Height = 160;
			// Choosing a classification fills both tables for it. Choosing a board shows that
			// board with no main line or circuit row picked (ID 0).
			this.classificationPanel.BoardClassificationSelected += delegate { this.ShowBoardClassification(this.classificationPanel.SelectedBoardClassificationID); };
			this.classificationPanel.BoardSelected += delegate { this.ShowBoard(this.classificationPanel.SelectedBoardID, 0); };
			this.treeViewPanel = new BoardManagementTreeViewPanel(viewerMode, boardManagementInfo);
			this.treeViewPanel.Dock = DockStyle.Fill;
			this.treeViewPanel.SelectionChanged += this.TreeViewPanel_SelectionChanged;
			this.primaryTablePanel = new BoardManagementPrimaryTablePanel(this, viewerMode, boardManagementInfo);
			this.primaryTablePanel.Dock = DockStyle.Fill;
			this.secondaryTablePanel = new BoardManagementSecondaryTablePanel(this, viewerMode, boardManagementInfo, mainLineManagementInfo, circuitTypeSetting);
			this.secondaryTablePanel.Dock = DockStyle.Fill;

			SplitContainer split = new SplitContainer();
			split.Dock = DockStyle.Fill;
			split.SplitterDistance = 220;
			// The Fill tree is added before the Top classification panel because WinForms docks
			// the later-added control first. The classification panel therefore takes its 160 px
			// strip at the top, and the tree fills the rest.
			split.Panel1.Controls.Add(this.treeViewPanel);
			split.Panel1.Controls.Add(this.classificationPanel);
			TabControl tables = new TabControl();
			tables.Dock = DockStyle.Fill;
			tables.TabPages.Add(new TabPage(LanguageText.BoardManagement.Title));
			// The secondary table sits on the first tab, so it is the one visible when the panel
			// opens.
			tables.TabPages[0].Controls.Add(this.secondaryTablePanel);
			tables.TabPages.Add(new TabPage(LanguageText.BoardManagementClassificationPanel.Name01));
			tables.TabPages[1].Controls.Add(this.primaryTablePanel);
			// Debug is checked only here. When it is false, debugMainLineTreeViewPanel stays null,
			// and so does the DebugMainLineTreeViewPanel property.
			if (this.Debug)
			{
				this.debugMainLineTreeViewPanel = new BoardManagementDebugMainLineTreeViewPanel(this, this.secondaryTablePanel, viewerMode, boardManagementInfo, mainLineManagementInfo);
				this.debugMainLineTreeViewPanel.Dock = DockStyle.Fill;
				tables.TabPages.Add(new TabPage(LanguageText.BoardManagementClassificationPanel.Name02));
				tables.TabPages[2].Controls.Add(this.debugMainLineTreeViewPanel);
			}
			split.Panel2.Controls.Add(tables);
			this.Controls.Add(split);
			this.Dock = DockStyle.Fill;
			this.Text = LanguageText.BoardManagementPanel.Title01;
			this.ResumeLayout(false);

			// The backup comes after the layout and before the first display, so history[0] holds
			// the state exactly as it was passed in.
			this.BackupBoardManagementInfo();
			this.ShowBoardClassification(this.classificationPanel.SelectedBoardClassificationID);
		}

		public ElectricCommand Command { get { return this.command; } }
		/// <summary>
		/// Read again on every access rather than stored, so it can differ from the value used when
		/// the debug tab was built.
		/// </summary>
		public bool Debug { get { return ValleLia.Application.get_Debug(DebugName); } }
		public bool ViewerMode { get { return this.viewerMode; } }
		public BoardManagementTreeViewPanel TreeViewPanel { get { return this.treeViewPanel; } }
		public ElectricBoardManagementClassificationPanel ClassificationPanel { get { return this.classificationPanel; } }
		public BoardManagementPrimaryTablePanel PrimaryTablePanel { get { return this.primaryTablePanel; } }
		public BoardManagementSecondaryTablePanel SecondaryTablePanel { get { return this.secondaryTablePanel; } }
		public BoardManagementDebugMainLineTreeViewPanel DebugMainLineTreeViewPanel { get { return this.debugMainLineTreeViewPanel; } }

		private void TreeViewPanel_SelectionChanged(object sender, EventArgs e)
		{
			// A chosen board node takes precedence; the circuit and main line IDs are looked at
			// only when no board is chosen.
			ElectricBoardManagementInfoBoardItem boardItem = this.treeViewPanel.SelectedBoardItem;
			if (boardItem != null)
			{
				this.classificationPanel.SetSelectedBoardID(boardItem.ID);
				this.ShowBoard(boardItem.ID, 0);
				return;
			}
			// A main line or circuit shows the board it hangs under, with its row chosen.
			uint id = this.treeViewPanel.SelectedCircuitID != 0 ? this.treeViewPanel.SelectedCircuitID : this.treeViewPanel.SelectedMainLineID;
			ElectricBoardManagementInfoCircuitItem circuitItem = this.boardManagementInfo.CircuitItem(this.treeViewPanel.SelectedCircuitID);
			ElectricBoardManagementInfoMainLineItem mainLineItem = this.boardManagementInfo.get_MainLineItem(this.treeViewPanel.SelectedMainLineID);
			// The board comes from the circuit's parent board, otherwise from the main line's
			// ParentBoardID. If neither is found, the result is 0 and the tables are left as they
			// were.
			uint boardID = circuitItem != null && circuitItem.ParentBoardItem != null ? circuitItem.ParentBoardItem.ID : mainLineItem != null ? mainLineItem.ParentBoardID : 0;
			if (boardID != 0)
			{
				this.classificationPanel.SetSelectedBoardID(boardID);
				this.ShowBoard(boardID, id);
			}
		}

		private void ShowBoard(uint boardID, uint mainLineOrCircuitID)
		{
			// ID 0 stands for no board, and neither table is touched.
			if (boardID == 0)
			{
				return;
			}
			// Both tables are always refreshed together. Only the secondary one is told which main
			// line or circuit row to select, with 0 meaning none.
			this.primaryTablePanel.SetTableDataGridView(boardID);
			this.secondaryTablePanel.SetTableDataGridView(boardID, mainLineOrCircuitID);
		}

		private void ShowBoardClassification(uint boardClassificationID)
		{
			if (boardClassificationID == 0)
			{
				return;
			}
			this.primaryTablePanel.SetTableDataGridViewFromBoardClassification(boardClassificationID);
			this.secondaryTablePanel.SetTableDataGridViewFromBoardClassification(boardClassificationID);
		}

		/// <summary>Builds the tree and the classification lists again after the info changed.</summary>
		public void UpdateTreeView(bool keepExpanded)
		{
			this.treeViewPanel.UpdateTreeView(keepExpanded);
			this.classificationPanel.UpdateClassifications();
		}

		public void UpdateTreeView()
		{
			// Callers that pass no argument keep the tree's expanded nodes.
			this.UpdateTreeView(true);
		}

		/// <summary>Keeps the state after an edit for undo; the states undone before it are dropped.</summary>
		public void BackupBoardManagementInfo()
		{
			// Drops every state after the shown one. For example, with 3 states and historyIndex 1
			// this is RemoveRange(2, 1), and the new state is then added at index 2. On the first
			// call, with -1 and an empty list, it is RemoveRange(0, 0).
			this.history.RemoveRange(this.historyIndex + 1, this.history.Count - this.historyIndex - 1);
			// Clones are kept because the live info objects go on being edited after this.
			this.history.Add(new KeyValuePair<ElectricBoardManagementInfo, ElectricMainLineManagementInfo>(this.boardManagementInfo.Clone(), this.mainLineManagementInfo.Clone()));
			this.historyIndex = this.history.Count - 1;
		}

		public void UndoBoardManagementInfo()
		{
			if (this.historyIndex > 0)
			{
				// The index moves before the restore, so the restore reads the state at the new
				// position.
				this.RestoreBoardManagementInfo(--this.historyIndex);
			}
		}

		public void RedoBoardManagementInfo()
		{
			// Redo works only while undone states remain after the shown one; the next
			// BackupBoardManagementInfo removes them.
			if (this.historyIndex < this.history.Count - 1)
			{
				this.RestoreBoardManagementInfo(++this.historyIndex);
			}
		}

		// The tables hold the info objects themselves, so the kept state is copied into them.
		private void RestoreBoardManagementInfo(int index)
		{
			// The board on show is read before the copy so that it can be chosen again afterwards.
			uint boardID = this.classificationPanel.SelectedBoardID;
			this.boardManagementInfo.Copy(this.history[index].Key);
			this.mainLineManagementInfo.Copy(this.history[index].Value);
			this.UpdateTreeView(true);
			// If the board does not exist in the restored state, for instance one added after that
			// state was kept, the tables show the selected classification instead.
			if (this.boardManagementInfo.get_BoardItem(boardID) != null)
			{
				this.classificationPanel.SetSelectedBoardID(boardID);
				this.ShowBoard(boardID, 0);
			}
			else
			{
				this.ShowBoardClassification(this.classificationPanel.SelectedBoardClassificationID);
			}
		}

		/// <summary>
		/// The dialog's keys: Ctrl+Z and Ctrl+Y undo and redo the edits; the others go to the table
		/// that has the focus (copy, paste, delete).
		/// </summary>
		public void CallKeyDown(KeyEventArgs e)
		{
			// In viewer mode Ctrl+Z and Ctrl+Y are not intercepted; they fall through to the
			// focused table like any other key.
			if (!this.viewerMode && e.Control && (e.KeyCode == Keys.Z || e.KeyCode == Keys.Y))
			{
				if (e.KeyCode == Keys.Z)
				{
					this.UndoBoardManagementInfo();
				}
				else
				{
					this.RedoBoardManagementInfo();
				}
				e.Handled = true;
			}
			else if (this.secondaryTablePanel.ContainsFocus)
			{
				this.secondaryTablePanel.CallKeyDown(e);
			}
			else if (this.primaryTablePanel.ContainsFocus)
			{
				this.primaryTablePanel.CallKeyDown(e);
			}
		}

		/// <summary>The length of a main line branch as the drawing routes it, in m (blank when 0).</summary>
		public string GetVirtualWireLength(IVirtualElectricWire virtualWire, bool rightAngle)
		{
			// A null wire and a zero length both give an empty string.
			if (virtualWire == null)
			{
				return "";
			}
			double value = this.command.Document.GetVirtualElectricWireLength(0, virtualWire, rightAngle).Total;
			// The total is scaled by 0.001 and shown with one decimal, so 2500 becomes "2.5". A
			// total that Calc.IsNearZero accepts is shown blank.
			return Calc.IsNearZero(value) ? "" : string.Format("{0:0.0}", value * 0.001);
		}

		// The names the circuits had when the drawing was last written: the board management command keeps them.
		private BoardManagement BoardManagementCommand { get { return this.command as BoardManagement; } }

		public bool TryGetDefaultCircuitName(uint id, out string value)
		{
			// value is set to null first because an out parameter must be assigned even when the
			// command is not BoardManagement and the call returns false.
			value = null;
			return this.BoardManagementCommand != null && this.BoardManagementCommand.TryGetDefaultCircuitName(id, ref value);
		}

		public bool TryGetDefaultParentBoardName(uint id, out string value)
		{
			value = null;
			return this.BoardManagementCommand != null && this.BoardManagementCommand.TryGetDefaultParentBoardName(id, ref value);
		}

		/// <summary>
		/// Unlike the two name lookups, this one leaves the ref value as the caller passed it when
		/// the command is not BoardManagement.
		/// </summary>
		public bool TryGetDefaultCircuitType(uint id, ref ElectricCircuitType value)
		{
			return this.BoardManagementCommand != null && this.BoardManagementCommand.TryGetDefaultCircuitType(id, ref value);
		}

		public bool TryGetDefaultCircuitSubscript(uint id, ref string value)
		{
			return this.BoardManagementCommand != null && this.BoardManagementCommand.TryGetDefaultCircuitSubscript(id, ref value);
		}

		public void RegistDefaultNameForBackup(uint circuitID, string circuitName, string parentBoardName, ElectricCircuitType circuitType, string circuitSubscript)
		{
			// Under any other command, nothing is kept.
			if (this.BoardManagementCommand != null)
			{
				this.BoardManagementCommand.RegistDefaultNameForBackup(circuitID, circuitName, parentBoardName, circuitType, circuitSubscript);
			}
		}

		/// <summary>Writes the edits to the drawing now (the board management command only), and starts the pending values afresh.</summary>
		public void FlushUpdateBoardManagement()
		{
			// Under any other command, the pending dictionaries are not cleared either.
			if (this.BoardManagementCommand == null)
			{
				return;
			}
			// Edits still open in either table are committed first, so their values are in place
			// before the command writes.
			this.secondaryTablePanel.EndEditByCommit();
			this.primaryTablePanel.EndEditByCommit();
			this.BoardManagementCommand.FlushUpdateBoardManagement();
			// Cleared only after the write, so the next edits start from an empty set.
			this.LoadCapacitiesForUpdateVA.Clear();
			this.LoadCapacitiesForUpdateW.Clear();
			this.PhasesForUpdate.Clear();
			this.VoltagesForUpdate.Clear();
			this.OpeRatedCurrentsForUpdate.Clear();
			this.OpeMaxCurrentsForUpdate.Clear();
			this.ConstructionSectionsForUpdate.Clear();
			this.StartMethodsForUpdate.Clear();
		}

		public void AcquireParameters()
		{
			// Both of these forwarders call the primary table before the secondary one.
			this.primaryTablePanel.AcquireParameters();
			this.secondaryTablePanel.AcquireParameters();
		}

		public void UpdateParameters()
		{
			this.primaryTablePanel.UpdateParameters();
			this.secondaryTablePanel.UpdateParameters();
		}
	}
}
