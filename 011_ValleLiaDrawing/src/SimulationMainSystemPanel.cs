/*
 * Hosts the editing area for one simulation system, chosen through SetSystem. It builds one
 * SimulationIntervalPanel per interval plus a summary panel, and shows the total in sumLabel. It
 * also drives the drawing-side highlights ("rubbers") in the Document. Systems take one of two
 * parallel branches: anything that is neither SimulationSystemSmokeExhaust nor
 * SimulationSystemStaticPressure is handled as a lifting-height (pipe) system with a
 * LiftingHeightSet, and the rest as a duct system with a StaticPressureSet. Events from child
 * panels come back into the handlers here, which update interval data, recompute sums, mark
 * calculations dirty and recolor entities. The isSkipEvent flag suppresses handler chains while
 * this control changes checkboxes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using Rectangle = System.Drawing.Rectangle;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Bound to one Document and one SimulationDocument for its whole lifetime; the system it shows
	/// changes only through SetSystem.
	/// </summary>
	public class SimulationMainSystemPanel : UserControl
	{
		/// <summary>
		/// Raised with this control as sender and null args when the system-add split button is
		/// clicked while it is already checked; the button is not unchecked here.
		/// </summary>
		public event EventHandler SystemAddButtonCheckOff;

		/// <summary>
		/// Raised with the button's own sender and args when the text-create button is clicked
		/// while it is already checked.
		/// </summary>
		public event EventHandler SimulationTextButtonClicked;

		/// <summary>
		/// Raised with null sender and null args after a joint-dialog overwrite has changed the
		/// lifting-height set.
		/// </summary>
		public event EventHandler SimulationMainPanel_UptedeList;

		private Panel segmentsPanel;

		private CheckBox groupSamePartsCheckBox;

		private CheckBox showRubberCheckBox;

		private FlatButton expandButton;

		private Label sumLabel;

		private SplitFlatButton systemAddSplitButton;

		private FlatButton segmentTextCreateButton;

		private FlatButton excelExportButton;

		private Panel commandsPanel;

		private ContextMenuStrip intervalContextMenuStrip;

		private ToolStripMenuItem intervalUpToolStripMenuItem;

		private ToolStripMenuItem intervalDownToolStripMenuItem;

		private ToolStripSeparator toolStripMenuItem1;

		private ToolStripMenuItem intervalDeleteToolStripMenuItem;

		private ToolStripMenuItem intervalResetToolStripMenuItem;

		private FlatButton flatButtonTemperature;

		private IContainer components;

		private Document document;

		private SimulationDocument simulationDocument;

		/// <summary>
		/// Owner control; UpdateRubbers casts it to SimulationPanel and reads IsInitializedPanel
		/// and CanFocus from it.
		/// </summary>
		private UserControl parentSimulationPanel;

		/// <summary>
		/// Id of the shown system. TargetSystem resolves it through simulationDocument on every
		/// access, so no system object is cached in this control.
		/// </summary>
		private uint targetSystemId;

		/// <summary>
		/// Interval panels in the order they were added, which is reverse interval order: index 0
		/// holds the last interval of the set.
		/// </summary>
		private List<SimulationIntervalPanel> segmentPanelList;

		/// <summary>
		/// Set while this control changes checkboxes itself, so handlers that test it ignore those
		/// changes; where nesting is possible the old value is saved and restored.
		/// </summary>
		private bool isSkipEvent;

		/// <summary>
		/// Interval name labels currently added to the document. ClearIntervalNameRubberItems
		/// removes each one from the document before emptying this list.
		/// </summary>
		private RubberItems rubberTextItems;

		/// <summary>
		/// Circle markers around the entities of the selected row in the interval panels.
		/// RemoveIntervalCircleRubberItems removes them by external id and entity id.
		/// </summary>
		private RubberItems rubberCircleItems;

		/// <summary>
		/// Panel that last received focus through SegmentPanel_Enter; its selection color is turned
		/// off when another panel is entered.
		/// </summary>
		private SimulationIntervalPanel currentIntervalPanel;

		/// <summary>
		/// Summary panel for duct systems. SetSystem creates it only when the set has intervals,
		/// and ClearSegments detaches it and resets it to null.
		/// </summary>
		private SimulationDuctSumPanel ductSumPanel;

		/// <summary>
		/// Summary panel for pipe systems. Once created it is kept; SetSystem adds it again and
		/// gives it the current LiftingHeightSet.
		/// </summary>
		private SimulationPipeSumPanel pipeSumPanel;

		/// <summary>
		/// Grid cell that SimulationSetSpuitData writes into; while it is null, incoming values are
		/// dropped.
		/// </summary>
		private DataGridViewCell spuitingCell;

		[DebuggerNonUserCode]
		[DebuggerStepThrough]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			try
			{
				// Only managed disposal releases the components container, which owns the context
				// menu. base.Dispose runs in every case through finally.
				if (disposing)
				{
					DisposeComponents();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Builds the controls and sets an initial zero total that depends on the classification.
		/// PipeResistance shows a head in m and may show the temperature button; every other
		/// classification shows a fan total pressure in Pa and hides the button.
		/// </summary>
		public SimulationMainSystemPanel(Document document, SimulationDocument simulationDocument, UserControl parentSimulationPanel)
		{
			// If any step throws, finally disposes the partly built control, and the exception
			// still reaches the caller.
			bool succeeded = false;
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				// Set after SetupDefaultFont so that the sum label stays at 9 pt bold.
				sumLabel.Font = new Font(sumLabel.Font.FontFamily, 9f, FontStyle.Bold);
				segmentPanelList = new List<SimulationIntervalPanel>();
				this.document = document;
				this.simulationDocument = simulationDocument;
				this.parentSimulationPanel = parentSimulationPanel;
				rubberTextItems = new RubberItems();
				rubberCircleItems = new RubberItems();
				if (this.simulationDocument.Classification == SimulationClassification.PipeResistance)
				{
					// The format groups thousands and keeps two decimals, so 1234.5 would read
					// 1,234.50; here it shows 0.00 until a set is loaded.
					sumLabel.Text = string.Format("全揚程 {0:#,##0.00} m", 0.0);
					string key = "StaticSettings.Facility.Calculation.Simulation.UseDW";
					// Temperature button visibility follows the UseDW static setting; when the
					// setting cannot be read as true, the default false hides the button.
					flatButtonTemperature.Visible = Application.Settings.GetBoolean(key, false);
				}
				else
				{
					sumLabel.Text = string.Format("送風機全圧 {0:#,##0.00} Pa", 0.0);
					flatButtonTemperature.Visible = false;
				}
				GC.KeepAlive(this);
				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Disposes the designer container, which owns the context menu created with it; child
		/// controls in Controls are disposed by the WinForms base class.
		/// </summary>
		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates every child control, applies localized resources, and wires each button,
        /// checkbox and menu item to its handler in this class. commandsPanel holds the three
        /// command buttons, and intervalContextMenuStrip is later shared by all interval panels.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Drawing.SimulationMainSystemPanel));
            this.segmentsPanel = new System.Windows.Forms.Panel();
            this.groupSamePartsCheckBox = new System.Windows.Forms.CheckBox();
            this.showRubberCheckBox = new System.Windows.Forms.CheckBox();
            this.expandButton = new ValleLia.Forms.Controls.FlatButton();
            this.sumLabel = new System.Windows.Forms.Label();
            this.systemAddSplitButton = new ValleLia.Forms.Controls.SplitFlatButton();
            this.segmentTextCreateButton = new ValleLia.Forms.Controls.FlatButton();
            this.excelExportButton = new ValleLia.Forms.Controls.FlatButton();
            this.commandsPanel = new System.Windows.Forms.Panel();
            this.intervalContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.intervalUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.intervalDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.intervalDeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.intervalResetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flatButtonTemperature = new ValleLia.Forms.Controls.FlatButton();
            this.commandsPanel.SuspendLayout();
            this.intervalContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // segmentsPanel
            // 
            resources.ApplyResources(this.segmentsPanel, "segmentsPanel");
            this.segmentsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.segmentsPanel.Name = "segmentsPanel";
            // 
            // groupSamePartsCheckBox
            // 
            resources.ApplyResources(this.groupSamePartsCheckBox, "groupSamePartsCheckBox");
            this.groupSamePartsCheckBox.Name = "groupSamePartsCheckBox";
            this.groupSamePartsCheckBox.UseVisualStyleBackColor = true;
            this.groupSamePartsCheckBox.CheckedChanged += new System.EventHandler(this.GroupSamePartsCheckBox_CheckedChanged);
            // 
            // showRubberCheckBox
            // 
            resources.ApplyResources(this.showRubberCheckBox, "showRubberCheckBox");
            this.showRubberCheckBox.Name = "showRubberCheckBox";
            this.showRubberCheckBox.UseVisualStyleBackColor = true;
            this.showRubberCheckBox.CheckedChanged += new System.EventHandler(this.ShowRubberCheckBox_CheckedChanged);
            // 
            // expandButton
            // 
            this.expandButton.ButtonImageKey = "FolderPlus";
            this.expandButton.FlatStyle = false;
            resources.ApplyResources(this.expandButton, "expandButton");
            this.expandButton.Name = "expandButton";
            this.expandButton.ShowImage = true;
            this.expandButton.ShowText = false;
            this.expandButton.ButtonClick += new System.EventHandler(this.ExpandButton_ButtonClick);
            // 
            // sumLabel
            // 
            resources.ApplyResources(this.sumLabel, "sumLabel");
            this.sumLabel.Name = "sumLabel";
            // 
            // systemAddSplitButton
            // 
            this.systemAddSplitButton.ButtonImageKey = "SimulationPanel.SelRoute";
            resources.ApplyResources(this.systemAddSplitButton, "systemAddSplitButton");
            this.systemAddSplitButton.FlatStyle = false;
            this.systemAddSplitButton.HelpTopic = null;
            this.systemAddSplitButton.Name = "systemAddSplitButton";
            this.systemAddSplitButton.ShowImage = true;
            this.systemAddSplitButton.DropDownButtonClick += new System.EventHandler(this.SystemAddSplitButton_DropDownButtonClick);
            this.systemAddSplitButton.ButtonClick += new System.EventHandler(this.SystemAddSplitButton_ButtonClick);
            // 
            // segmentTextCreateButton
            // 
            this.segmentTextCreateButton.ButtonImageKey = "SimulationPanel.TextCreate";
            resources.ApplyResources(this.segmentTextCreateButton, "segmentTextCreateButton");
            this.segmentTextCreateButton.FlatStyle = false;
            this.segmentTextCreateButton.Name = "segmentTextCreateButton";
            this.segmentTextCreateButton.ShowImage = true;
            this.segmentTextCreateButton.ButtonClick += new System.EventHandler(this.SegmentTextCreateButton_ButtonClick);
            // 
            // excelExportButton
            // 
            resources.ApplyResources(this.excelExportButton, "excelExportButton");
            this.excelExportButton.ButtonImageKey = "SimulationPanel.Excel";
            this.excelExportButton.FlatStyle = false;
            this.excelExportButton.Name = "excelExportButton";
            this.excelExportButton.ShowImage = true;
            this.excelExportButton.ButtonClick += new System.EventHandler(this.ExcelExportButton_ButtonClick);
            // 
            // commandsPanel
            // 
            resources.ApplyResources(this.commandsPanel, "commandsPanel");
            this.commandsPanel.Controls.Add(this.systemAddSplitButton);
            this.commandsPanel.Controls.Add(this.excelExportButton);
            this.commandsPanel.Controls.Add(this.segmentTextCreateButton);
            this.commandsPanel.Name = "commandsPanel";
            // 
            // intervalContextMenuStrip
            // 
            this.intervalContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.intervalUpToolStripMenuItem,
            this.intervalDownToolStripMenuItem,
            this.toolStripMenuItem1,
            this.intervalDeleteToolStripMenuItem,
            this.intervalResetToolStripMenuItem});
            this.intervalContextMenuStrip.Name = "intervalContextMenuStrip";
            resources.ApplyResources(this.intervalContextMenuStrip, "intervalContextMenuStrip");
            // 
            // intervalUpToolStripMenuItem
            // 
            this.intervalUpToolStripMenuItem.Name = "intervalUpToolStripMenuItem";
            resources.ApplyResources(this.intervalUpToolStripMenuItem, "intervalUpToolStripMenuItem");
            this.intervalUpToolStripMenuItem.Click += new System.EventHandler(this.IntervalUpToolStripMenuItem_Click);
            // 
            // intervalDownToolStripMenuItem
            // 
            this.intervalDownToolStripMenuItem.Name = "intervalDownToolStripMenuItem";
            resources.ApplyResources(this.intervalDownToolStripMenuItem, "intervalDownToolStripMenuItem");
            this.intervalDownToolStripMenuItem.Click += new System.EventHandler(this.IntervalDownToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // intervalDeleteToolStripMenuItem
            // 
            this.intervalDeleteToolStripMenuItem.Name = "intervalDeleteToolStripMenuItem";
            resources.ApplyResources(this.intervalDeleteToolStripMenuItem, "intervalDeleteToolStripMenuItem");
            this.intervalDeleteToolStripMenuItem.Click += new System.EventHandler(this.IntervalDeleteToolStripMenuItem_Click);
            // 
            // intervalResetToolStripMenuItem
            // 
            this.intervalResetToolStripMenuItem.Name = "intervalResetToolStripMenuItem";
            resources.ApplyResources(this.intervalResetToolStripMenuItem, "intervalResetToolStripMenuItem");
            this.intervalResetToolStripMenuItem.Click += new System.EventHandler(this.IntervalResetToolStripMenuItem_Click);
            // 
            // flatButtonTemperature
            // 
            resources.ApplyResources(this.flatButtonTemperature, "flatButtonTemperature");
            this.flatButtonTemperature.BackColor = System.Drawing.SystemColors.Window;
            this.flatButtonTemperature.FlatStyle = false;
            this.flatButtonTemperature.Name = "flatButtonTemperature";
            this.flatButtonTemperature.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleRight;
            this.flatButtonTemperature.ButtonClick += new System.EventHandler(this.FlatButtonTemperature_Click);
            // 
            // SimulationMainSystemPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.flatButtonTemperature);
            this.Controls.Add(this.commandsPanel);
            this.Controls.Add(this.sumLabel);
            this.Controls.Add(this.segmentsPanel);
            this.Controls.Add(this.groupSamePartsCheckBox);
            this.Controls.Add(this.showRubberCheckBox);
            this.Controls.Add(this.expandButton);
            this.Name = "SimulationMainSystemPanel";
            this.commandsPanel.ResumeLayout(false);
            this.intervalContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		/// <summary>
		/// Mirrors groupSamePartsCheckBox. Setting it raises CheckedChanged, which regroups every
		/// interval panel unless isSkipEvent is set.
		/// </summary>
		public bool IsSumSameParts
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = groupSamePartsCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				groupSamePartsCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// TargetSystem as a duct system; null when the id is not found or the system is of another
		/// type.
		/// </summary>
		private SimulationSystemDuct SystemDuct
		{
			get
			{
				SimulationSystemDuct result = this.TargetSystem as SimulationSystemDuct;
				return result;
			}
		}

		/// <summary>
		/// Looked up by targetSystemId on each access, so it reflects the document's current
		/// content and can be null.
		/// </summary>
		private SimulationSystem TargetSystem
		{
			get
			{
				SimulationSystem result = this.simulationDocument.get_SystemItem(targetSystemId);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Builds one key per classification, for example
		/// SimulationMainSystemPanel.PipeResistance.IsSumSameParts, so each classification keeps
		/// its own grouping choice.
		/// </summary>
		public static string GetIsSumSamePartsParameterKey(SimulationClassification classification)
		{
			string text = ".IsSumSameParts";
			return "SimulationMainSystemPanel." + classification.ToString() + text;
		}

		/// <summary>
		/// Loads the grouping choice for the document's classification, defaulting to true.
		/// Assigning the property fires the checkbox handler.
		/// </summary>
		public void AcquireParameters()
		{
			IsSumSameParts = Application.Parameters.GetBoolean(GetIsSumSamePartsParameterKey(simulationDocument.Classification), true);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Stores IsSumSameParts under the same key that GetIsSumSamePartsParameterKey builds. The
		/// key is assembled inline here, so the two must be changed together.
		/// </summary>
		public void UpdateParameters()
		{
			string text = ".IsSumSameParts";
			short classNo = (short)simulationDocument.Classification;
			string keyPrefix = "SimulationMainSystemPanel.";
			Application.Parameters.set_Boolean(keyPrefix + ((SimulationClassification)classNo).ToString() + text, IsSumSameParts);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rebuilds the whole panel for a system. ClearSegments runs while targetSystemId still
		/// names the previous system, so that system's entity colors and rubbers are reset before
		/// the new id is stored.
		/// </summary>
		public void SetSystem(uint targetSystemId)
		{
			ClearSegments();
			this.targetSystemId = targetSystemId;
			string key = "SimulationPanel.ShowRubberAll";
			// When ShowRubberAll is on, every interval's DisplayRubber is forced on before its
			// panel is created, so the panels start checked.
			bool showAll = Application.Parameters.get_Boolean(key);
            // Pipe branch: any system that is neither smoke-exhaust nor static-pressure is cast to
            // SimulationSystemLiftingHeight.
            if (!(this.TargetSystem is SimulationSystemSmokeExhaust) && !(this.TargetSystem is SimulationSystemStaticPressure))
            {
				var lhSet = ((SimulationSystemLiftingHeight)this.TargetSystem).GetLiftingHeightSet();
				// The summary panel is added only when there is at least one interval, and it is
				// added before the interval panels.
				if (lhSet.IntervalCount > 0)
				{
					if (pipeSumPanel == null)
					{
						pipeSumPanel = new SimulationPipeSumPanel(document, lhSet);
						pipeSumPanel.Dock = DockStyle.Top;
						pipeSumPanel.DataChanged += SumPanel_ChangedChanged;
						pipeSumPanel.Enter += SegmentPanel_Enter;
						pipeSumPanel.Tag = null;
					}
					segmentsPanel.Controls.Add(pipeSumPanel);
				}
				var pipeSumCtl = pipeSumPanel;
				if (pipeSumCtl != null)
				{
					// Points the existing summary panel at this system's set.
					pipeSumCtl.LiftingHeightSet = lhSet;
				}
				// Walks from the last interval down to 0. With 3 intervals, panels are added for
				// 2, 1, 0, and segmentPanelList[0] holds interval 2. SetSelectedMaxFlowSpeedItem
				// relies on this reversal.
				int i = lhSet.IntervalCount - 1;
				if (i >= 0)
				{
					do
					{
						if (showAll)
						{
							lhSet.get_Interval(i).DisplayRubber = true;
						}
						AddSegmentPipe(lhSet.get_Interval(i));
						i--;
					}
					while (i >= 0);
				}
			}
            else
            {
				// Duct branch for smoke-exhaust and static-pressure systems, with the same steps
				// on a StaticPressureSet.
				var sp = ((SimulationSystemDuct)this.TargetSystem).GetStaticPressureSet();
				if (sp.IntervalCount > 0)
				{
					if (this.ductSumPanel == null)
					{
						this.ductSumPanel = new SimulationDuctSumPanel(this.document, sp);
						this.ductSumPanel.Dock = DockStyle.Top;
						this.ductSumPanel.DataChanged += this.SumPanel_ChangedChanged;
						this.ductSumPanel.Enter += this.SegmentPanel_Enter;
						this.ductSumPanel.Tag = null;
					}
					this.segmentsPanel.Controls.Add(this.ductSumPanel);
				}
				SimulationDuctSumPanel simulationDuctSumPanel = this.ductSumPanel;
				if (simulationDuctSumPanel != null)
				{
					simulationDuctSumPanel.StaticPressureSet = sp;
				}
				int intervalNo = sp.IntervalCount - 1;
				if (intervalNo >= 0)
				{
					do
					{
						if (showAll)
						{
							sp.get_Interval(intervalNo)!.DisplayRubber = true;
						}
						this.AddSegmentDuct(sp.get_Interval(intervalNo)!);
						intervalNo--;
					}
					while (intervalNo >= 0);
				}
			}
			// Both refreshes read the data model rather than the panels, so they run after every
			// interval has its final DisplayRubber and PanelCollapse values.
			UpdateIntervalPanelExpand();
			UpdateIntervalPanelCheckBox();
		}

		public void SimulationLockBySpuit()
		{
		}

		/// <summary>
		/// Forgets the spuit target, so later SimulationSetSpuitData calls do nothing.
		/// </summary>
		public void SimulationUnlockBySpuit()
		{
			spuitingCell = null;
		}

		/// <summary>
		/// Remembers the grid cell that the next SimulationSetSpuitData call fills.
		/// </summary>
		public void SimulationSetSpuitCell(DataGridViewCell cell)
		{
			spuitingCell = cell;
		}

		/// <summary>
		/// Writes the value into the remembered cell and then recomputes the duct summary. With no
		/// remembered cell, nothing happens.
		/// </summary>
		public void SimulationSetSpuitData(string value)
		{
			DataGridViewCell dataGridViewCell = spuitingCell;
			if (dataGridViewCell != null)
			{
				dataGridViewCell.Value = value;
				SimulationDuctSumPanel simulationDuctSumPanel = ductSumPanel;
				if (simulationDuctSumPanel != null)
				{
					simulationDuctSumPanel.UpdateSum();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes and disposes each interval panel, empties the list, and detaches the duct
		/// summary panel. It then clears all rubbers of the system that targetSystemId currently
		/// names.
		/// </summary>
		private void ClearSegments()
		{
			int panelIndex = 0;
			if (0 < segmentPanelList.Count)
			{
				do
				{
					Panel panel = segmentsPanel;
					List<SimulationIntervalPanel> list = segmentPanelList;
					panel.Controls.Remove(list[panelIndex]);
					SimulationIntervalPanel simulationIntervalPanel = segmentPanelList[panelIndex];
					if (simulationIntervalPanel != null)
					{
						((IDisposable)simulationIntervalPanel).Dispose();
					}
					panelIndex++;
				}
				while (panelIndex < segmentPanelList.Count);
			}
			segmentPanelList.Clear();
			SimulationDuctSumPanel simulationDuctSumPanel = ductSumPanel;
			if (simulationDuctSumPanel != null)
			{
				segmentsPanel.Controls.Remove(simulationDuctSumPanel);
				ductSumPanel = null;
			}
			ClearRubbers();
		}

		/// <summary>
		/// Creates one duct interval panel and registers it in both segmentsPanel and
		/// segmentPanelList, so later loops find it.
		/// </summary>
		private void AddSegmentDuct(StaticPressureInterval interval)
		{
			SimulationIntervalPanel simulationIntervalPanel = CreateIntervalPanel(interval);
			if (simulationIntervalPanel != null)
			{
				segmentsPanel.Controls.Add(simulationIntervalPanel);
				segmentPanelList.Add(simulationIntervalPanel);
			}
			GC.KeepAlive(this);
		}

		private void AddSegmentPipe(LiftingHeightInterval interval)
		{
			SimulationIntervalPanel simulationIntervalPanel = CreateIntervalPanel(interval);
			if (simulationIntervalPanel != null)
			{
				segmentsPanel.Controls.Add(simulationIntervalPanel);
				segmentPanelList.Add(simulationIntervalPanel);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Wires a lifting-height interval panel. Tag holds the interval so the menu handlers can
		/// reach it through SourceControl, and the shared context menu is attached. Unlike the duct
		/// overload, AllValueOverwrite is subscribed here.
		/// </summary>
		private SimulationIntervalPanel CreateIntervalPanel(LiftingHeightInterval interval)
		{
			SimulationIntervalPanel simulationIntervalPanel = new SimulationIntervalPanel(interval, IsSumSameParts);
			simulationIntervalPanel.Tag = interval;
			simulationIntervalPanel.ContextMenuStrip = intervalContextMenuStrip;
			simulationIntervalPanel.CheckedChanged += SegmentPanel_DisplayRubber_CheckedChanged;
			simulationIntervalPanel.SelectedChanged += SegmentPanel_DisplayRubber_SelectedChanged;
			simulationIntervalPanel.ValueOverwrited += SegmentPanel_UpdateSum;
			simulationIntervalPanel.ExpandButtunClicked += SegmentPanel_ExpandClick;
			simulationIntervalPanel.Enter += SegmentPanel_Enter;
			simulationIntervalPanel.CellEnter += SegmentPanel_CellEnter;
			simulationIntervalPanel.AllValueOverwrite += SegmentPanel_AllValueOverwrite;
			simulationIntervalPanel.RowSelectionChanged += SegmentPanel_RowSelectionChanged;
			GC.KeepAlive(this);
			return simulationIntervalPanel;
		}

		/// <summary>
		/// Same wiring for a duct interval, without the AllValueOverwrite subscription.
		/// </summary>
		private SimulationIntervalPanel CreateIntervalPanel(StaticPressureInterval interval)
		{
			SimulationIntervalPanel simulationIntervalPanel = new SimulationIntervalPanel(interval, IsSumSameParts);
			simulationIntervalPanel.Tag = interval;
			simulationIntervalPanel.ContextMenuStrip = intervalContextMenuStrip;
			simulationIntervalPanel.CheckedChanged += SegmentPanel_DisplayRubber_CheckedChanged;
			simulationIntervalPanel.SelectedChanged += SegmentPanel_DisplayRubber_SelectedChanged;
			simulationIntervalPanel.ValueOverwrited += SegmentPanel_UpdateSum;
			simulationIntervalPanel.ExpandButtunClicked += SegmentPanel_ExpandClick;
			simulationIntervalPanel.Enter += SegmentPanel_Enter;
			simulationIntervalPanel.CellEnter += SegmentPanel_CellEnter;
			simulationIntervalPanel.RowSelectionChanged += SegmentPanel_RowSelectionChanged;
			GC.KeepAlive(this);
			return simulationIntervalPanel;
		}

		/// <summary>
		/// Derives the master checkbox from the DisplayRubber values and stops at the first
		/// disagreement. All true gives Checked, all false Unchecked, and a mix Indeterminate; for
		/// example true, true, false ends Indeterminate at the third interval. With no intervals
		/// the state stays Checked.
		/// </summary>
		private void UpdateIntervalPanelCheckBox()
		{
			CheckState checkState = CheckState.Checked;
			bool hasFirst = false;
			if (!(this.TargetSystem is SimulationSystemSmokeExhaust) && !(this.TargetSystem is SimulationSystemStaticPressure))
			{
				// A missing system, or one of another type, leaves the checkbox untouched.
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = this.TargetSystem as SimulationSystemLiftingHeight;
				if (simulationSystemLiftingHeight == null)
				{
					return;
				}
				LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				for (int i = 0; i < liftingHeightSet.IntervalCount; i++)
				{
					LiftingHeightInterval interval = liftingHeightSet.get_Interval(i);
					if (!hasFirst)
					{
						checkState = (interval.DisplayRubber ? CheckState.Checked : CheckState.Unchecked);
						hasFirst = true;
					}
					else if ((interval.DisplayRubber && checkState == CheckState.Unchecked) || (!interval.DisplayRubber && checkState == CheckState.Checked))
					{
						checkState = CheckState.Indeterminate;
						break;
					}
				}
			}
			else
			{
				if (SystemDuct == null)
				{
					return;
				}
				StaticPressureSet staticPressureSet = SystemDuct.GetStaticPressureSet();
				for (int j = 0; j < staticPressureSet.IntervalCount; j++)
				{
					StaticPressureInterval interval2 = staticPressureSet.get_Interval(j);
					if (!hasFirst)
					{
						checkState = (interval2.DisplayRubber ? CheckState.Checked : CheckState.Unchecked);
						hasFirst = true;
					}
					else if ((interval2.DisplayRubber && checkState == CheckState.Unchecked) || (!interval2.DisplayRubber && checkState == CheckState.Checked))
					{
						checkState = CheckState.Indeterminate;
						break;
					}
				}
			}
			// isSkipEvent is raised while CheckState is set, so ShowRubberCheckBox_CheckedChanged
			// does not push the state back to every panel. The previous value is restored rather
			// than cleared, because callers may already have it set.
			bool isSkipEvent = this.isSkipEvent;
			this.isSkipEvent = true;
			showRubberCheckBox.CheckState = checkState;
			this.isSkipEvent = isSkipEvent;
		}

		

		/// <summary>
		/// Picks the expand button icon: FolderPlus if any interval is collapsed, otherwise
		/// FolderMinus, which includes an empty set. ExpandButton_ButtonClick reads this icon key
		/// as its state.
		/// </summary>
		private void UpdateIntervalPanelExpand()
		{
			if (!(TargetSystem is SimulationSystemSmokeExhaust) && !(TargetSystem is SimulationSystemStaticPressure))
			{
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
				if (simulationSystemLiftingHeight == null)
				{
					return;
				}
				LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				for (int i = 0; i < liftingHeightSet.IntervalCount; i++)
				{
					LiftingHeightInterval liftingHeightInterval = liftingHeightSet.get_Interval(i);
					if (liftingHeightInterval != null && liftingHeightInterval.PanelCollapse)
					{
						expandButton.ButtonImageKey = "FolderPlus";
						GC.KeepAlive(this);
						return;
					}
				}
				expandButton.ButtonImageKey = "FolderMinus";
				return;
			}
			if (SystemDuct == null)
			{
				return;
			}
			StaticPressureSet staticPressureSet = SystemDuct.GetStaticPressureSet();
			for (int j = 0; j < staticPressureSet.IntervalCount; j++)
			{
				StaticPressureInterval staticPressureInterval = staticPressureSet.get_Interval(j);
				if (staticPressureInterval != null && staticPressureInterval.PanelCollapse)
				{
					expandButton.ButtonImageKey = "FolderPlus";
					GC.KeepAlive(this);
					return;
				}
			}
			expandButton.ButtonImageKey = "FolderMinus";
			GC.KeepAlive(this);
		}

		private void AddIntervalNameRubberItem(uint externalID, uint id, ValleLia.Math.Point point, string text)
		{
			RubberOfRouteText rubberOfRouteText = CreateIntervalNameRubberItem(document, externalID, id, point, text);
			if (rubberOfRouteText != null)
			{
				document.AddCalcRubberItem(rubberOfRouteText);
				rubberTextItems.Add(rubberOfRouteText);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Changes only the checked look of the route-select button; no command runs.
		/// </summary>
		public void SimulationSetSelRouteButtonChecked([MarshalAs(UnmanagedType.U1)] bool value)
		{
			systemAddSplitButton.Checked = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Changes only the checked look of the text-create button.
		/// </summary>
		public void SimulationSetTextButtonChecked([MarshalAs(UnmanagedType.U1)] bool value)
		{
			segmentTextCreateButton.Checked = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds name labels at interval boundaries; boundary i, from 0 to IntervalCount
		/// inclusive, lies between intervals i-1 and i. Unless isAllShow is set, a boundary is kept
		/// only when a neighboring interval has DisplayRubber. With 3 intervals and only interval 1
		/// checked, boundaries 1 and 2 are labeled and boundaries 0 and 3 are skipped. Returns an
		/// empty list for an empty set or a system of the wrong type.
		/// </summary>
		public static List<RubberOfRouteText> CreateIntervalNameRubberItems(Document document, SimulationSystem system, [MarshalAs(UnmanagedType.U1)] bool isAllShow)
		{
			if (!(system is SimulationSystemSmokeExhaust) && !(system is SimulationSystemStaticPressure))
			{
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = system as SimulationSystemLiftingHeight;
                if (simulationSystemLiftingHeight == null)
                {
                    return new List<RubberOfRouteText>();
                }
                LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				List<RubberOfRouteText> list = new List<RubberOfRouteText>();
				if (liftingHeightSet.IntervalCount > 0)
				{
					List<IntervalPoint> ipList = new List<IntervalPoint>();
					for (int i = 0; i <= liftingHeightSet.IntervalCount; i++)
					{
						if (!isAllShow)
						{
							if (i == 0)
							{
								if (!liftingHeightSet.get_Interval(0).DisplayRubber)
								{
									continue;
								}
							}
							else if (i == liftingHeightSet.IntervalCount)
							{
								if (!liftingHeightSet.get_Interval(i - 1).DisplayRubber)
								{
									continue;
								}
							}
							else if (!liftingHeightSet.get_Interval(i).DisplayRubber && !liftingHeightSet.get_Interval(i - 1).DisplayRubber)
							{
								continue;
							}
						}
						// The point list is reused for every boundary, so it is cleared first;
						// when GetIntervalPoint returns false, that boundary adds nothing.
						ipList.Clear();
						if (liftingHeightSet.GetIntervalPoint(i, ipList))
						{
							using (List<IntervalPoint>.Enumerator enumerator = ipList.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									IntervalPoint ip = enumerator.Current;
									// Every point of boundary i gets a label named by
									// NumberToAlphabet(i); a null label, meaning the entity is
									// hidden in the viewport, is skipped.
									RubberOfRouteText rubberOfRouteText = CreateIntervalNameRubberItem(document, ip.ExternalID, ip.ID, ip.Point, LiftingHeightInterval.NumberToAlphabet(i));
									if (rubberOfRouteText != null)
									{
										list.Add(rubberOfRouteText);
									}
								}
								continue;
							}
						}

					}
				}
				return list;
			}
			SimulationSystemDuct simulationSystemDuct = system as SimulationSystemDuct;
			if (simulationSystemDuct == null)
			{
				return new List<RubberOfRouteText>();
			}
			List<RubberOfRouteText> rubberTexts = new List<RubberOfRouteText>();
			StaticPressureSet staticPressureSet = simulationSystemDuct.GetStaticPressureSet();
			if (staticPressureSet.IntervalCount > 0)
			{
				List<IntervalPoint> ipList2 = new List<IntervalPoint>();
				// The duct set uses the same boundary rule and the same NumberToAlphabet naming as
				// the pipe set.
				for (int j = 0; j <= staticPressureSet.IntervalCount; j++)
				{
					if (!isAllShow)
					{
						if (j == 0)
						{
							if (!staticPressureSet.get_Interval(0).DisplayRubber)
							{
								continue;
							}
						}
						else if (j == staticPressureSet.IntervalCount)
						{
							if (!staticPressureSet.get_Interval(j - 1).DisplayRubber)
							{
								continue;
							}
						}
						else if (!staticPressureSet.get_Interval(j).DisplayRubber && !staticPressureSet.get_Interval(j - 1).DisplayRubber)
						{
							continue;
						}
					}
					ipList2.Clear();
					if (staticPressureSet.GetIntervalPoint(j, ipList2))
					{
						using (List<IntervalPoint>.Enumerator enumerator = ipList2.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								IntervalPoint ip2 = enumerator.Current;
								RubberOfRouteText rubberOfRouteText2 = CreateIntervalNameRubberItem(document, ip2.ExternalID, ip2.ID, ip2.Point, LiftingHeightInterval.NumberToAlphabet(j));
								if (rubberOfRouteText2 != null)
								{
									rubberTexts.Add(rubberOfRouteText2);
								}
							}
							continue;
						}
					}

				}
			}
			return rubberTexts;
		}

		/// <summary>
		/// Makes one label at a point, shifted by the external reference base point when externalID
		/// is nonzero and that reference exists. When a current layout viewport exists, the label
		/// is tied to it, and null is returned if the entity is not drawn there. Without a layout
		/// or viewport, no visibility check is made.
		/// </summary>
		private static RubberOfRouteText CreateIntervalNameRubberItem(Document document, uint externalID, uint id, ValleLia.Math.Point point, string name)
		{
			ValleLia.Math.Point basePoint = point;
			ValleLia.Math.Point basePoint2 = point;
			if (externalID != 0U)
			{
				ExternalReferenceSetting.Item item = document.ExternalReferenceSetting.Find(externalID);
				if (item != null)
				{
					basePoint.op_AdditionAssignment(item.BasePoint);
					basePoint2.op_AdditionAssignment(item.BasePoint);
				}
			}
			RubberOfRouteText rubberOfRouteText = new RubberOfRouteText(basePoint, basePoint2, name);
			if (document.CurrentLayoutID != 0U && document.get_Layout(document.CurrentLayoutID) != null)
			{
				uint currentViewportID = document.get_Layout(document.CurrentLayoutID).CurrentViewportID;
				Viewport viewport = document.get_Layout(document.CurrentLayoutID).ViewportList.Find(currentViewportID);
				if (viewport != null)
				{
					rubberOfRouteText.ViewportName = viewport.Name;
					if (!document.IsDrawEntity(externalID, id, viewport))
					{
						return null;
					}
				}
			}
			// Fixed 15 by 15 text size with no offset, tooltip or triangle; TargetID links the
			// label to its entity id.
			SizeF textSize = new SizeF(15f, 15f);
			rubberOfRouteText.TextSize = textSize;
			rubberOfRouteText.OffsetY = 0.0;
			rubberOfRouteText.TargetID = id;
			rubberOfRouteText.ToolTip = false;
			rubberOfRouteText.DispTriangle = false;
			rubberOfRouteText.NoWidthCheck = true;
			return rubberOfRouteText;
		}

		/// <summary>
		/// Maps external id to entity id to that interval's DisplayRubber. Entities whose result is
		/// a machine are left out, while single ids are always included. When an id appears in
		/// several intervals, the later interval's value wins. Returns an empty map for a system of
		/// the wrong type.
		/// </summary>
		public static Dictionary<uint, Dictionary<uint, bool>> GetRubberDisplayStates(SimulationSystem system)
		{

			LiftingHeightInterval liftingHeightInterval;
            LiftingHeightSet liftingHeightSet;
            StaticPressureInterval staticPressureInterval;
            StaticPressureSet staticPressureSet;
			bool isPipe = !(system is SimulationSystemSmokeExhaust) && !(system is SimulationSystemStaticPressure);
			Dictionary<uint, Dictionary<uint, bool>> result;
			if (isPipe)
			{
				result = new Dictionary<uint, Dictionary<uint, bool>>();
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = system as SimulationSystemLiftingHeight;
                if (simulationSystemLiftingHeight == null)
                {
                    return result;
                }
                liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				for (int i = 0; i < liftingHeightSet.IntervalCount; i++)
				{
					liftingHeightInterval = liftingHeightSet.get_Interval(i);
					// The inner map for an external id is created once and then shared by every
					// interval with that external id.
					if (!result!.ContainsKey(liftingHeightInterval.ExternalID))
					{
						result[liftingHeightInterval.ExternalID] = new Dictionary<uint, bool>();
					}
					Dictionary<uint, bool> dictionary = result[liftingHeightInterval.ExternalID];
					foreach (uint key in liftingHeightInterval.IDs)
					{
						if (!liftingHeightInterval.Results.ContainsKey(key) || !liftingHeightInterval.Results[key].IsMachine())
						{
							dictionary[key] = liftingHeightInterval.DisplayRubber;
						}
					}
					foreach (uint key2 in liftingHeightInterval.SingleIDs)
					{
						dictionary[key2] = liftingHeightInterval.DisplayRubber;
					}
				}
				return result;
			}
			result = new Dictionary<uint, Dictionary<uint, bool>>();
			SimulationSystemDuct simulationSystemDuct = system as SimulationSystemDuct;
			if (simulationSystemDuct == null)
			{
				return result;
			}
			staticPressureSet = simulationSystemDuct.GetStaticPressureSet();
			for (int j = 0; j < staticPressureSet.IntervalCount; j++)
			{
				staticPressureInterval = staticPressureSet.get_Interval(j);
				if (!result!.ContainsKey(staticPressureInterval.ExternalID))
				{
					result[staticPressureInterval.ExternalID] = new Dictionary<uint, bool>();
				}
				Dictionary<uint, bool> dictionary2 = result[staticPressureInterval.ExternalID];
				foreach (uint key3 in staticPressureInterval.IDs)
				{
					if (!staticPressureInterval.Results.ContainsKey(key3) || !staticPressureInterval.Results[key3].IsMachine())
					{
						dictionary2[key3] = staticPressureInterval.DisplayRubber;
					}
				}
				foreach (uint key4 in staticPressureInterval.StaticPressureIntervalSingleIDs)
				{
					dictionary2[key4] = staticPressureInterval.DisplayRubber;
				}
			}
			return result;
		}

		private void UpdateIntervalRubbers()
		{
			UpdateRubbers(true);
		}

		public void UpdateAllRubbers()
		{
			UpdateRubbers(false);
		}

		/// <summary>
		/// Rebuilds the highlights. It resets entity colors and removes name labels, and also
		/// removes circles unless intervalOnly is set. Before the parent SimulationPanel is
		/// initialized it does nothing. When the parent cannot take focus, it only requests a
		/// rubber redraw and leaves everything cleared. Otherwise, entities of checked intervals
		/// turn Red and the rest Green, labels are added again, and circles for selected rows are
		/// added when intervalOnly is false.
		/// </summary>
		public void UpdateRubbers([MarshalAs(UnmanagedType.U1)] bool intervalOnly)
		{
			// parentSimulationPanel must be a SimulationPanel at this point, because a failed cast
			// throws.
			if (!((SimulationPanel)parentSimulationPanel!).IsInitializedPanel)
			{
				GC.KeepAlive(this);
				return;
			}
			ClearIntervalRubbers();
			ClearIntervalNameRubberItems();
			if (!intervalOnly)
			{
				ClearIntervalCircleRubberItems();
			}
			if (!parentSimulationPanel.CanFocus)
			{
				document.SetRedrawRubber();
				GC.KeepAlive(this);
				return;
			}
			if (TargetSystem != null)
			{
				Dictionary<uint, Dictionary<uint, bool>> rubberDisplayStates = GetRubberDisplayStates(TargetSystem!);
				foreach (uint key in rubberDisplayStates.Keys)
				{
					Dictionary<uint, bool> dictionary = rubberDisplayStates[key];
					foreach (uint key2 in dictionary.Keys)
					{
						// True maps to Red and false to Green; Green is also the neutral color
						// that ClearIntervalRubbers uses.
						RubberFixColorEnum targetColor = ((!dictionary[key2]) ? RubberFixColorEnum.Green : RubberFixColorEnum.Red);
						document.SetEntityFixColor(key, key2, targetColor);
					}
				}
				// isAllShow is false, so only boundaries next to checked intervals get labels.
				using (List<RubberOfRouteText>.Enumerator enumerator3 = CreateIntervalNameRubberItems(document, TargetSystem, false).GetEnumerator())
				{
					while (enumerator3.MoveNext())
					{
						RubberOfRouteText item = enumerator3.Current;
						document.AddCalcRubberItem(item);
						rubberTextItems.Add(item);
					}
				}
				if (!intervalOnly)
				{
					AddIntervalCircleRubberItemsForSelected();
				}
				document.SetRedrawRubber();
				document.SetRedrawLayout();
				document.RedrawShading();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Removes every kind of highlight this control adds: entity colors, name labels and
		/// circles.
		/// </summary>
		public void ClearRubbers()
		{
			ClearIntervalRubbers();
			ClearIntervalNameRubberItems();
			ClearIntervalCircleRubberItems();
		}

		/// <summary>
		/// Resets every entity of the current system to Green. With no system nothing changes, and
		/// a redraw is requested only when at least one external id was found.
		/// </summary>
		private void ClearIntervalRubbers()
		{
			if (TargetSystem != null)
			{
				Dictionary<uint, Dictionary<uint, bool>> rubberDisplayStates = GetRubberDisplayStates(TargetSystem);
				foreach (uint externalId in rubberDisplayStates.Keys)
				{
					foreach (uint entityId in rubberDisplayStates[externalId].Keys)
					{
						document.SetEntityFixColor(externalId, entityId, RubberFixColorEnum.Green);
					}
				}
				if (rubberDisplayStates.Count > 0)
				{
					ClearIntervalNameRubberItems();
					document.SetRedrawLayout();
					document.RedrawShading();
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Removes each tracked label from the document and then empties the tracking list, so the
		/// two stay in step.
		/// </summary>
		private void ClearIntervalNameRubberItems()
		{
			IEnumerator enumerator = ((IEnumerable)rubberTextItems.List).GetEnumerator();
			while (enumerator.MoveNext())
			{
				IRubberItem rubberItem = (IRubberItem)enumerator.Current;
				document.RemoveCalcRubberItem(rubberItem);
			}
			rubberTextItems.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Passing null ids removes every tracked circle.
		/// </summary>
		private void ClearIntervalCircleRubberItems()
		{
			RemoveIntervalCircleRubberItems(0U, null);
		}

		private void AddIntervalCircleRubberItems()
		{
			List<SimulationIntervalPanel> list = segmentPanelList;
			IEnumerator enumerator = list.GetEnumerator();
			while (enumerator.MoveNext())
			{
				SimulationIntervalPanel simulationIntervalPanel = (SimulationIntervalPanel)enumerator.Current;
				if (simulationIntervalPanel.IsSelectionColorDefault())
				{
					int selectedRowIndex = simulationIntervalPanel.SelectedRowIndex;
					if (selectedRowIndex >= 0)
					{
						Dictionary<uint, SimulationIntervalPanel.EntityInfo> entityInfos = simulationIntervalPanel.GetEntityInfos(selectedRowIndex);
						AddIntervalCircleRubberItem(simulationIntervalPanel.GetEntityExternalID(), entityInfos);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds one circle per entity in infos, skipping entities that are not drawn in the current
		/// viewport when one exists. The box center is shifted by the external reference base
		/// point, as labels are. Null or empty infos add nothing.
		/// </summary>
		private void AddIntervalCircleRubberItem(uint externalID, Dictionary<uint, SimulationIntervalPanel.EntityInfo> infos)
		{
			if (infos != null && infos.Count != 0)
			{
				Viewport viewport = null;
				if (document.CurrentLayoutID != 0U)
				{
					Layout layout = document.get_Layout(document.CurrentLayoutID);
					if (layout != null)
					{
						uint currentViewportID = layout.CurrentViewportID;
						viewport = layout.ViewportList.Find(currentViewportID);
					}
				}
				IEnumerator enumerator = infos.Keys.GetEnumerator();
				while (enumerator.MoveNext())
				{
					uint entityId = (uint)enumerator.Current;
					if (viewport != null && !document.IsDrawEntity(externalID, entityId, viewport))
					{
						continue;
					}
					SimulationIntervalPanel.EntityInfo entityInfo = infos[entityId];
					RubberOfCircleByBox rubberOfCircleByBox = new RubberOfCircleByBox();
					rubberOfCircleByBox.ExternalID = externalID;
					rubberOfCircleByBox.ID = entityId;
					rubberOfCircleByBox.IsRoute = entityInfo.IsRoute;
					if (viewport != null)
					{
						rubberOfCircleByBox.ViewportName = viewport.Name;
					}
					Box boundingBox = entityInfo.BoundingBox;
					if (externalID != 0U)
					{
						ExternalReferenceSetting.Item item = document.ExternalReferenceSetting.Find(externalID);
						if (item != null)
						{
							boundingBox.Center.op_AdditionAssignment(item.BasePoint);
						}
					}
					rubberOfCircleByBox.BaseBox = boundingBox;
					document.AddCalcRubberItem(rubberOfCircleByBox);
					rubberCircleItems.Add(rubberOfCircleByBox);
				}
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// For each panel that shows its default selection color and has a selected row (index 0 or
		/// more), circles the entities of that row.
		/// </summary>
		private void AddIntervalCircleRubberItemsForSelected()
		{
			List<SimulationIntervalPanel> list = segmentPanelList;
			IEnumerator enumerator = list.GetEnumerator();
			while (enumerator.MoveNext())
			{
				SimulationIntervalPanel simulationIntervalPanel = (SimulationIntervalPanel)enumerator.Current;
				if (simulationIntervalPanel.IsSelectionColorDefault())
				{
					int selectedRowIndex = simulationIntervalPanel.SelectedRowIndex;
					if (selectedRowIndex >= 0)
					{
						Dictionary<uint, SimulationIntervalPanel.EntityInfo> entityInfos = simulationIntervalPanel.GetEntityInfos(selectedRowIndex);
						AddIntervalCircleRubberItem(simulationIntervalPanel.GetEntityExternalID(), entityInfos);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes circles. With rubberIds null, every tracked circle goes; otherwise only circles
		/// whose external id and entity id pair is among the given ids. Matches are gathered into a
		/// separate list first, so rubberCircleItems is not changed while its List is being walked.
		/// Returns at once when nothing is tracked.
		/// </summary>
		private void RemoveIntervalCircleRubberItems(uint externalID, uint[] rubberIds)
		{
			if (rubberCircleItems.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			List<IRubberItem> list;
			if (rubberIds != null)
			{
				UInt32CollectionDictionary intervalId = new UInt32CollectionDictionary();
				for (int i = 0; i < rubberIds.Length; i++)
				{
					intervalId.Add(externalID, rubberIds[i]);
				}
				list = new List<IRubberItem>();
				IEnumerator enumerator = ((IEnumerable)rubberCircleItems.List).GetEnumerator();
				while (enumerator.MoveNext())
				{
					IRubberItem rubberItem = (IRubberItem)enumerator.Current;
					RubberOfCircleByBox rubberOfCircleByBox = rubberItem as RubberOfCircleByBox;
					if (rubberOfCircleByBox != null && intervalId.Contains(rubberOfCircleByBox.ExternalID, rubberOfCircleByBox.ID))
					{
						list.Add(rubberItem);
					}
				}
			}
			else
			{
				list = new List<IRubberItem>(rubberCircleItems.List);
			}
			IEnumerator enumerator2 = list.GetEnumerator();
			while (enumerator2.MoveNext())
			{
				IRubberItem rubberItem2 = (IRubberItem)enumerator2.Current;
				// Each circle is removed from the document and from the tracking list together.
				document.RemoveCalcRubberItem(rubberItem2);
				rubberCircleItems.Remove(rubberItem2);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Checks or unchecks the first CheckBox among the panel's direct children. For duct
		/// intervals, the model's DisplayRubber is also written here. Changes made while
		/// isSkipEvent is set are ignored by SegmentPanel_DisplayRubber_CheckedChanged.
		/// </summary>
		private void SetIntervalPanelCheckBox(SimulationIntervalPanel targetPanel, [MarshalAs(UnmanagedType.U1)] bool isChecked)
		{
			var interval = targetPanel.Tag as StaticPressureInterval;
			if (interval != null)
            {
				interval.DisplayRubber = isChecked;
			}
			IEnumerator enumerator = ((IEnumerable)targetPanel.Controls).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					CheckBox checkBox = ((Control)enumerator.Current) as CheckBox;
					if (checkBox != null)
					{
						checkBox.Checked = isChecked;
						break;
					}
				}
			}
			finally
			{
				// The enumerator is disposed only if it implements IDisposable, as foreach would
				// do.
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Expands or collapses one panel. For duct intervals, PanelCollapse is stored as the
		/// inverse of isExpand, so isExpand true gives PanelCollapse false.
		/// </summary>
		private void SetIntervalPanelExpand(SimulationIntervalPanel targetPanel, [MarshalAs(UnmanagedType.U1)] bool isExpand)
		{
			StaticPressureInterval staticPressureInterval = targetPanel.Tag as StaticPressureInterval;
			if (staticPressureInterval != null)
			{
				byte panelCollapse = (byte)(isExpand ? 0 : 1);
				staticPressureInterval.PanelCollapse = panelCollapse != 0;
			}
			if (isExpand)
			{
				targetPanel.Expand();
			}
			else
			{
				targetPanel.Collapse();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Converts an interval index to a list position, because panels were added in reverse.
		/// With 5 panels, interval 1 maps to 5 - 1 - 1 = 3. Indexes outside 0 to Count - 1 are
		/// ignored.
		/// </summary>
		public void SetSelectedMaxFlowSpeedItem(int intervalIndex)
		{
			if (intervalIndex >= 0 && intervalIndex < segmentPanelList.Count)
			{
				intervalIndex = segmentPanelList.Count - intervalIndex - 1;
				segmentPanelList[intervalIndex].SetSelectedMaxFlowSpeedResultSum();
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shows the temperature button only for lifting-height systems, and only when the UseDW
		/// setting is on.
		/// </summary>
		public void UpdateVisibleForLiftingHeightTemperature()
		{
			if (typeof(SimulationSystemLiftingHeight).IsInstanceOfType(TargetSystem))
			{
				string key = "StaticSettings.Facility.Calculation.Simulation.UseDW";
				flatButtonTemperature.Visible = Application.Settings.GetBoolean(key, false);
			}
			else
			{
				flatButtonTemperature.Visible = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Master checkbox: pushes its checked state to every interval panel and then rebuilds
		/// interval rubbers once. It is ignored while isSkipEvent is set, which
		/// UpdateIntervalPanelCheckBox uses when it syncs this box from the model.
		/// </summary>
		private void ShowRubberCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (!isSkipEvent)
			{
				if (showRubberCheckBox.Checked)
				{
                    var enumer = segmentPanelList.GetEnumerator();
                    if (enumer.MoveNext())
                    {
                        do
                        {
                            var simulationIntervalPanel = enumer.Current;
                            SetIntervalPanelCheckBox(simulationIntervalPanel, true);
                        } while (enumer.MoveNext());
                    }
				}
				else
				{
					List<SimulationIntervalPanel> panels = segmentPanelList;
					IEnumerator enumerator = ((IEnumerable)panels).GetEnumerator();
					while (enumerator.MoveNext())
					{
						SimulationIntervalPanel targetPanel2 = (SimulationIntervalPanel)enumerator.Current;
						SetIntervalPanelCheckBox(targetPanel2, false);
					}
				}
				// Only interval colors and labels are rebuilt; the selection circles stay as they
				// are.
				UpdateIntervalRubbers();
			}
		}

		/// <summary>
		/// Regroups each panel's rows with the new setting, then scrolls the current panel back
		/// into view if there is one.
		/// </summary>
		private void GroupSamePartsCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (!isSkipEvent)
			{
				IEnumerator enumerator = ((IEnumerable)segmentPanelList).GetEnumerator();
				while (enumerator.MoveNext())
				{
					((SimulationIntervalPanel)enumerator.Current).ChangeSumUp(IsSumSameParts);
				}
				SimulationIntervalPanel simulationIntervalPanel = currentIntervalPanel!;
				if (simulationIntervalPanel != null)
				{
					segmentsPanel.ScrollControlIntoView(simulationIntervalPanel);
					GC.KeepAlive(this);
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// One panel's checkbox changed: the master checkbox is derived again and the interval
		/// rubbers are rebuilt. Only CheckBox senders are acted on.
		/// </summary>
		private void SegmentPanel_DisplayRubber_CheckedChanged(object sender, EventArgs e)
		{
			if (!isSkipEvent && sender is CheckBox)
			{
				UpdateIntervalPanelCheckBox();
				UpdateIntervalRubbers();
			}
		}

		/// <summary>
		/// Selecting a panel makes it the only checked one. isSkipEvent stays set across the loop,
		/// so individual checkbox changes do not each trigger a rebuild; the master checkbox and
		/// rubbers are refreshed once afterwards.
		/// </summary>
		private void SegmentPanel_DisplayRubber_SelectedChanged(object sender, EventArgs e)
		{
			if (!isSkipEvent)
			{
				SimulationIntervalPanel simulationIntervalPanel = sender as SimulationIntervalPanel;
				if (simulationIntervalPanel != null)
				{
					isSkipEvent = true;
					List<SimulationIntervalPanel> list = segmentPanelList;
					IEnumerator enumerator = ((IEnumerable)list).GetEnumerator();
					while (enumerator.MoveNext())
					{
						SimulationIntervalPanel simulationIntervalPanel2 = (SimulationIntervalPanel)enumerator.Current;
						// The byte round trip yields true for the sender panel and false for every
						// other panel.
						SetIntervalPanelCheckBox(simulationIntervalPanel2, (byte)((simulationIntervalPanel2 == simulationIntervalPanel) ? 1 : 0) != 0);
					}
					isSkipEvent = false;
					UpdateIntervalPanelCheckBox();
					UpdateIntervalRubbers();
				}
			}
		}

		/// <summary>
		/// Runs after a joint edit dialog reports an overwrite. It applies the dialog's parts id,
		/// display name and length across the lifting-height set, notifies the owner through
		/// SimulationMainPanel_UptedeList, and recomputes the sum. Duct systems and other senders
		/// are ignored.
		/// </summary>
		private void SegmentPanel_AllValueOverwrite(object sender, EventArgs e)
		{
			SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
			if (simulationSystemLiftingHeight != null)
			{
				LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				SimulationEditJointDialog simulationEditJointDialog = sender as SimulationEditJointDialog;
				if (simulationEditJointDialog == null)
				{
					GC.KeepAlive(this);
					return;
				}
				liftingHeightSet.Overwrite(simulationEditJointDialog.PartsID, simulationEditJointDialog.DisplayName, simulationEditJointDialog.Length);
				var eh = SimulationMainPanel_UptedeList;
				eh?.Invoke(null, null);
				SegmentPanel_UpdateSum(null, null);
			}
		}

		/// <summary>
		/// Refreshes circles for one panel. It first removes circles for all of the panel's entity
		/// ids, then, if the panel shows its default selection color and has a selected row, adds
		/// circles for that row. A rubber redraw is requested either way.
		/// </summary>
		private void SegmentPanel_RowSelectionChanged(object sender, EventArgs e)
		{
			SimulationIntervalPanel simulationIntervalPanel = sender as SimulationIntervalPanel;
			if (simulationIntervalPanel != null)
			{
				RemoveIntervalCircleRubberItems(simulationIntervalPanel.GetEntityExternalID(), simulationIntervalPanel.GetEntityIDs());
				if (!simulationIntervalPanel.IsSelectionColorDefault() || simulationIntervalPanel.SelectedRowIndex < 0)
				{
					document.SetRedrawRubber();
					GC.KeepAlive(this);
				}
				else
				{
					Dictionary<uint, SimulationIntervalPanel.EntityInfo> entityInfos = simulationIntervalPanel.GetEntityInfos(simulationIntervalPanel.SelectedRowIndex);
					AddIntervalCircleRubberItem(simulationIntervalPanel.GetEntityExternalID(), entityInfos);
					document.SetRedrawRubber();
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Focus moved to a control. The previous current panel loses its selection color, then the
		/// set records the entered panel's list position and selected row. A control that is not a
		/// listed interval panel, such as a summary panel, sets CurrentPanelNo to -1 and leaves
		/// currentIntervalPanel unchanged. CheckSelectChangedByMouse runs only when focus moves to
		/// a different panel.
		/// </summary>
		private void SegmentPanel_Enter(object sender, EventArgs e)
		{
			SimulationIntervalPanel simulationIntervalPanel = currentIntervalPanel;
			if (simulationIntervalPanel != null)
			{
				simulationIntervalPanel.UpdateSelectionColor(false);
			}
			if (sender == null)
			{
				GC.KeepAlive(this);
				return;
			}
			Control control = sender as Control;
			if (control != null)
			{
				SimulationSystem targetSystem = TargetSystem;
				// Without a system there is nothing to record, so the current panel is forgotten.
				if (targetSystem == null)
				{
					currentIntervalPanel = null;
					return;
				}
				if (!(targetSystem is SimulationSystemSmokeExhaust) && !(targetSystem is SimulationSystemStaticPressure))
				{
					SimulationSystemLiftingHeight simulationSystemLiftingHeight = targetSystem as SimulationSystemLiftingHeight;
					if (simulationSystemLiftingHeight == null)
					{
						return;
					}
					LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
					SimulationIntervalPanel simulationIntervalPanel2 = control as SimulationIntervalPanel;
					if (simulationIntervalPanel2 != null && segmentPanelList.Contains(simulationIntervalPanel2))
					{
						// CurrentPanelNo is a position in segmentPanelList, which counts from the
						// last interval.
						liftingHeightSet.CurrentPanelNo = segmentPanelList.IndexOf(simulationIntervalPanel2);
						simulationIntervalPanel2.UpdateSelectionColor(true);
						if (currentIntervalPanel != simulationIntervalPanel2)
						{
							simulationIntervalPanel2.CheckSelectChangedByMouse();
						}
						currentIntervalPanel = simulationIntervalPanel2;
						liftingHeightSet.CurrentPanelSelectedRowNo = simulationIntervalPanel2.SelectedRowIndex;
					}
					else
					{
						liftingHeightSet.CurrentPanelNo = -1;
					}
					GC.KeepAlive(this);
					return;
				}
				else
				{
					if (SystemDuct == null)
					{
						return;
					}
					StaticPressureSet staticPressureSet = SystemDuct.GetStaticPressureSet();
					SimulationIntervalPanel simulationIntervalPanel3 = control as SimulationIntervalPanel;
					if (simulationIntervalPanel3 != null && segmentPanelList.Contains(simulationIntervalPanel3))
					{
						staticPressureSet.CurrentPanelNo = segmentPanelList.IndexOf(simulationIntervalPanel3);
						simulationIntervalPanel3.UpdateSelectionColor(true);
						if (currentIntervalPanel != simulationIntervalPanel3)
						{
							simulationIntervalPanel3.CheckSelectChangedByMouse();
						}
						currentIntervalPanel = simulationIntervalPanel3;
						staticPressureSet.CurrentPanelSelectedRowNo = simulationIntervalPanel3.SelectedRowIndex;
					}
					else
					{
						staticPressureSet.CurrentPanelNo = -1;
					}
					GC.KeepAlive(this);
					return;
				}
			}
		}

		/// <summary>
		/// Records the entered panel's selected row in the set without changing CurrentPanelNo.
		/// </summary>
		private void SegmentPanel_CellEnter(object sender, EventArgs e)
		{
			if (!isSkipEvent)
			{
				SimulationIntervalPanel simulationIntervalPanel = sender as SimulationIntervalPanel;
				if (simulationIntervalPanel != null && TargetSystem != null)
				{
					if (!(TargetSystem is SimulationSystemSmokeExhaust) && !(TargetSystem is SimulationSystemStaticPressure))
					{
						SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
						if (simulationSystemLiftingHeight == null)
						{
							return;
						}
						LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
						liftingHeightSet.CurrentPanelSelectedRowNo = simulationIntervalPanel.SelectedRowIndex;
					}
					else
					{
						StaticPressureSet staticPressureSet = SystemDuct.GetStaticPressureSet();
						staticPressureSet.CurrentPanelSelectedRowNo = simulationIntervalPanel.SelectedRowIndex;
					}
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Derives the expand icon again after one panel is expanded or collapsed.
		/// </summary>
		private void SegmentPanel_ExpandClick(object sender, EventArgs e)
		{
			UpdateIntervalPanelExpand();
		}

		/// <summary>
		/// A panel value was overwritten. The matching summary panel recomputes, the label shows
		/// the new total, and calculations are marked dirty. Nothing is recomputed when the set is
		/// empty or the summary panel does not exist. Temperature button visibility is refreshed as
		/// well.
		/// </summary>
		private void SegmentPanel_UpdateSum(object sender, EventArgs e)
		{
			if (!(TargetSystem is SimulationSystemSmokeExhaust) && !(TargetSystem is SimulationSystemStaticPressure))
			{
				string key = "StaticSettings.Facility.Calculation.Simulation.UseDW";
				flatButtonTemperature.Visible = Application.Settings.GetBoolean(key, false);
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
				if (simulationSystemLiftingHeight != null && simulationSystemLiftingHeight.GetLiftingHeightSet().IntervalCount > 0)
				{
					SimulationPipeSumPanel simulationPipeSumPanel = pipeSumPanel;
					if (simulationPipeSumPanel != null)
					{
						simulationPipeSumPanel.UpdateSum();
						string format = "全揚程 {0:#,##0.00} m";
						// For example, a LiftingHeight of 1234.5 shows as 1,234.50 followed by the
						// m unit.
						sumLabel.Text = string.Format(format, pipeSumPanel.LiftingHeight);
						document.SetDirtyOfCalculations();
					}
				}
				GC.KeepAlive(this);
				return;
			}
			flatButtonTemperature.Visible = false;
			if (SystemDuct != null && SystemDuct.GetStaticPressureSet().IntervalCount > 0)
			{
				SimulationDuctSumPanel simulationDuctSumPanel = ductSumPanel;
				if (simulationDuctSumPanel != null)
				{
					simulationDuctSumPanel.UpdateSum();
					string format2 = "送風機全圧 {0:#,##0.00} Pa";
					sumLabel.Text = string.Format(format2, ductSumPanel.StaticPressure);
					document.SetDirtyOfCalculations();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The summary panel changed its own data, so the label is refreshed but nothing is
		/// recomputed. Calculations are marked dirty unless isSkipEvent is set. With no intervals
		/// or no summary panel, the label is emptied.
		/// </summary>
		private void SumPanel_ChangedChanged(object sender, EventArgs e)
		{
			if (!(TargetSystem is SimulationSystemSmokeExhaust) && !(TargetSystem is SimulationSystemStaticPressure))
			{
				string key = "StaticSettings.Facility.Calculation.Simulation.UseDW";
				flatButtonTemperature.Visible = Application.Settings.GetBoolean(key, false);
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
				if (simulationSystemLiftingHeight == null)
				{
					return;
				}
				if (simulationSystemLiftingHeight.GetLiftingHeightSet().IntervalCount > 0)
				{
					SimulationPipeSumPanel simulationPipeSumPanel = pipeSumPanel;
					if (simulationPipeSumPanel != null)
					{
						string format = "全揚程 {0:#,##0.00} m";
						sumLabel.Text = string.Format(format, simulationPipeSumPanel.LiftingHeight);
						if (!isSkipEvent)
						{
							document.SetDirtyOfCalculations();
						}
						GC.KeepAlive(this);
						return;
					}
				}
				sumLabel.Text = "";
				GC.KeepAlive(this);
				return;
			}
			flatButtonTemperature.Visible = false;
			if (SystemDuct == null)
			{
				return;
			}
			if (SystemDuct.GetStaticPressureSet().IntervalCount > 0)
			{
				SimulationDuctSumPanel simulationDuctSumPanel = ductSumPanel;
				if (simulationDuctSumPanel != null)
				{
					string format2 = "送風機全圧 {0:#,##0.00} Pa";
					sumLabel.Text = string.Format(format2, simulationDuctSumPanel.StaticPressure);
					if (!isSkipEvent)
					{
						document.SetDirtyOfCalculations();
					}
					GC.KeepAlive(this);
					return;
				}
			}
			sumLabel.Text = "";
			GC.KeepAlive(this);
		}

		/// <summary>
		/// When the button is already checked, only SystemAddButtonCheckOff is raised. Otherwise
		/// the button is checked and an add command is sent with the classification name and a mode
		/// suffix. For example, Cmd.Facility.SimulationSystemAdd|PipeResistance|Single, or
		/// |SingleAuto when AutoAddSystem is on.
		/// </summary>
		private void SystemAddSplitButton_ButtonClick(object sender, EventArgs e)
        {
            if (systemAddSplitButton.Checked)
            {
                var eh = SystemAddButtonCheckOff;
                eh?.Invoke(this, null);
            }
			else
			{
				SimulationSetSelRouteButtonChecked(true);
				string key = "SimulationPanel.AutoAddSystem";
				if (Application.Parameters.GetBoolean(key, false))
				{
					string text = "|SingleAuto";
					short classNo = (short)simulationDocument.Classification;
					string commandPrefix = "Cmd.Facility.SimulationSystemAdd|";
					document.OnCommand(commandPrefix + ((SimulationClassification)classNo).ToString() + text);
				}
				else
				{
					string singleSuffix = "|Single";
					short classNo2 = (short)simulationDocument.Classification;
					string commandPrefix2 = "Cmd.Facility.SimulationSystemAdd|";
					document.OnCommand(commandPrefix2 + ((SimulationClassification)classNo2).ToString() + singleSuffix);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Opens the settings drop-down under the split button, preloaded with both stored options.
		/// The auto-add option can be changed only while the button is unchecked. The values are
		/// saved when the drop-down closes.
		/// </summary>
		private void SystemAddSplitButton_DropDownButtonClick(object sender, EventArgs e)
		{
			SimulationMainSystemChangeSettingDropDown simulationMainSystemChangeSettingDropDown = new SimulationMainSystemChangeSettingDropDown();
			string key = "SimulationPanel.ShowRubberAll";
			simulationMainSystemChangeSettingDropDown.IsCheckAllWhenSystemChange = Application.Parameters.GetBoolean(key, false);
			string key2 = "SimulationPanel.AutoAddSystem";
			simulationMainSystemChangeSettingDropDown.IsCheckAutoAddSystem = Application.Parameters.GetBoolean(key2, false);
			byte checkedEnable = (byte)(systemAddSplitButton.Checked ? 0 : 1);
			simulationMainSystemChangeSettingDropDown.SetEnableCheckAutoAddSystemCheckBox(checkedEnable != 0);
			simulationMainSystemChangeSettingDropDown.DropDownClosed += SystemAddSplitButton_DropDownClosed;
			Size size = simulationMainSystemChangeSettingDropDown.Size;
			Rectangle bounds = systemAddSplitButton.Bounds;
			// The drop-down bounds are computed in screen coordinates from the button's rectangle
			// inside commandsPanel.
			Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(commandsPanel.RectangleToScreen(bounds), size);
			simulationMainSystemChangeSettingDropDown.Bounds = rectangle;
			simulationMainSystemChangeSettingDropDown.Show(this);
		}

		/// <summary>
		/// Writes both drop-down choices back to the parameters; ShowRubberAll is read again at the
		/// next SetSystem.
		/// </summary>
		private void SystemAddSplitButton_DropDownClosed(object sender, EventArgs e)
		{
			SimulationMainSystemChangeSettingDropDown simulationMainSystemChangeSettingDropDown = sender as SimulationMainSystemChangeSettingDropDown;
			if (simulationMainSystemChangeSettingDropDown != null)
			{
				string key = "SimulationPanel.ShowRubberAll";
				Application.Parameters.set_Boolean(key, simulationMainSystemChangeSettingDropDown.IsCheckAllWhenSystemChange);
				string key2 = "SimulationPanel.AutoAddSystem";
				Application.Parameters.set_Boolean(key2, simulationMainSystemChangeSettingDropDown.IsCheckAutoAddSystem);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The icon key is the state. FolderMinus means all panels are expanded, so a click
		/// collapses each one and flips the icon; otherwise each panel is expanded.
		/// </summary>
		private void ExpandButton_ButtonClick(object sender, EventArgs e)
		{
			if (expandButton.ButtonImageKey == "FolderMinus")
			{
				List<SimulationIntervalPanel> list = segmentPanelList;
				IEnumerator enumerator = ((IEnumerable)list).GetEnumerator();
				while (enumerator.MoveNext())
				{
					SimulationIntervalPanel targetPanel = (SimulationIntervalPanel)enumerator.Current;
					SetIntervalPanelExpand(targetPanel, false);
				}
				expandButton.ButtonImageKey = "FolderPlus";
			}
			else
			{
				List<SimulationIntervalPanel> panelList = segmentPanelList;
				IEnumerator enumerator = ((IEnumerable)panelList).GetEnumerator();
				while (enumerator.MoveNext())
				{
					SimulationIntervalPanel targetPanel2 = (SimulationIntervalPanel)enumerator.Current;
					SetIntervalPanelExpand(targetPanel2, true);
				}
				expandButton.ButtonImageKey = "FolderMinus";
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sends an export command only when classification and system type match: pipe resistance
		/// with a lifting-height system, duct pressure loss with a static-pressure system, or duct
		/// smoke exhaust with a smoke-exhaust system. The last pairing adds an extra suffix. Any
		/// other pairing does nothing.
		/// </summary>
		private void ExcelExportButton_ButtonClick(object sender, EventArgs e)
		{
            if (this.simulationDocument.Classification == SimulationClassification.PipeResistance && typeof(SimulationSystemLiftingHeight).IsInstanceOfType(this.TargetSystem))
            {
				string str = "Cmd.Facility.LiftingHeightExcelExport";
				string str2 = "|System";
				this.document.OnCommand(str + str2);
			}
            else if (this.simulationDocument.Classification == SimulationClassification.DuctPressureLoss 
				&& typeof(SimulationSystemStaticPressure).IsInstanceOfType(this.TargetSystem))
            {
				string str = "Cmd.Facility.StaticPressureExcelExport";
				string str2 = "|System";
				this.document.OnCommand(str + str2);
			}
            else if(this.simulationDocument.Classification == SimulationClassification.DuctSmokeExhaust
				&& typeof(SimulationSystemSmokeExhaust).IsInstanceOfType(this.TargetSystem))
            {
				string str = "Cmd.Facility.StaticPressureExcelExport";
				string str2 = "|System|SmokeFromSimulationPanel";
				this.document.OnCommand(str + str2);
			}
            GC.KeepAlive(this);
		}

		/// <summary>
		/// When unchecked, starts the text-create command and checks the button. When checked,
		/// raises SimulationTextButtonClicked and leaves the button unchanged here.
		/// </summary>
		private void SegmentTextCreateButton_ButtonClick(object sender, EventArgs e)
		{

			if (!this.segmentTextCreateButton.Checked)
            {
				this.document.OnCommand("Cmd.Facility.CalcTextCreate");
				this.SimulationSetTextButtonChecked(true);
				return;
			}

			var eh = this.SimulationTextButtonClicked;
			if (eh != null)
				eh(sender, e);
		}

		/// <summary>
		/// Moves one step up the interval of the panel on which the context menu was opened, found
		/// through that panel's Tag. All panels and every rubber are then rebuilt. Returns without
		/// change when the source control or its Tag is missing.
		/// </summary>
		private void IntervalUpToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!(TargetSystem is SimulationSystemSmokeExhaust) && !(TargetSystem is SimulationSystemStaticPressure))
			{
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
				if (simulationSystemLiftingHeight == null)
				{
					return;
				}
				LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				Control sourceControl = intervalContextMenuStrip.SourceControl;
				if (sourceControl == null)
				{
					GC.KeepAlive(this);
					return;
				}
				LiftingHeightInterval item = sourceControl.Tag as LiftingHeightInterval;
				if (item == null)
				{
					GC.KeepAlive(this);
					return;
				}
				liftingHeightSet.Up(item);
			}
			else
			{
				if (SystemDuct == null)
				{
					return;
				}
				StaticPressureSet staticPressureSet = SystemDuct.GetStaticPressureSet();
				Control sourceControl2 = intervalContextMenuStrip.SourceControl;
				if (sourceControl2 == null)
				{
					GC.KeepAlive(this);
					return;
				}
				StaticPressureInterval item2 = sourceControl2.Tag as StaticPressureInterval;
				if (item2 == null)
				{
					GC.KeepAlive(this);
					return;
				}
				staticPressureSet.Up(item2!);
			}
			// SetSystem rebuilds the panels so their order follows the moved interval.
			SetSystem(targetSystemId);
			UpdateAllRubbers();
		}

		/// <summary>
		/// Same as moving up, but calls Down on the set.
		/// </summary>
		private void IntervalDownToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!(TargetSystem is SimulationSystemSmokeExhaust) && !(TargetSystem is SimulationSystemStaticPressure))
			{
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
				if (simulationSystemLiftingHeight == null)
				{
					return;
				}
				LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				Control sourceControl = intervalContextMenuStrip.SourceControl;
				if (sourceControl == null)
				{
					GC.KeepAlive(this);
					return;
				}
				LiftingHeightInterval item = sourceControl.Tag as LiftingHeightInterval;
				if (item == null)
				{
					GC.KeepAlive(this);
					return;
				}
				liftingHeightSet.Down(item);
			}
			else
			{
				if (SystemDuct == null)
				{
					return;
				}
				StaticPressureSet staticPressureSet = SystemDuct.GetStaticPressureSet();
				Control sourceControl2 = intervalContextMenuStrip.SourceControl;
				if (sourceControl2 == null)
				{
					GC.KeepAlive(this);
					return;
				}
				StaticPressureInterval item2 = sourceControl2.Tag as StaticPressureInterval;
				if (item2 == null)
				{
					GC.KeepAlive(this);
					return;
				}
				staticPressureSet.Down(item2!);
			}
			SetSystem(targetSystemId);
			UpdateAllRubbers();
		}

		/// <summary>
		/// Deletes every interval whose DisplayRubber is on, not only the one clicked; with none
		/// checked, a warning is shown. The confirmation joins the names with commas, so two
		/// intervals give first,second. After Yes, intervals are removed by name, the remaining
		/// ones are renamed, and the panels, dirty flag and rubbers are refreshed.
		/// </summary>
		private void IntervalDeleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!(TargetSystem is SimulationSystemSmokeExhaust) && !(TargetSystem is SimulationSystemStaticPressure))
			{
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
				if (simulationSystemLiftingHeight == null)
				{
					return;
				}
				LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				List<LiftingHeightInterval> list = new List<LiftingHeightInterval>();
				for (int i = 0; i < liftingHeightSet.IntervalCount; i++)
				{
					LiftingHeightInterval liftingHeightInterval = liftingHeightSet.get_Interval(i);
					if (liftingHeightInterval.DisplayRubber)
					{
						list.Add(liftingHeightInterval);
					}
				}
				if (list.Count == 0)
				{
					Application.MessageBox.ShowWarning("削除する区間が選択されていません。削除する区間にチェックを入れてから削除を選択してください。", intervalDeleteToolStripMenuItem.Text);
					return;
				}
				string text = "";
				IEnumerator enumerator = ((IEnumerable)list).GetEnumerator();
				while (enumerator.MoveNext())
				{
					LiftingHeightInterval liftingHeightInterval2 = (LiftingHeightInterval)enumerator.Current;
					if (!string.IsNullOrEmpty(text))
					{
						text += ",";
					}
					text += liftingHeightInterval2!.Name;
				}
				if (Application.MessageBox.ShowInformationYesNo(string.Format("チェックの入った区間({0})を削除します。よろしいですか。\r\n※削除後、区間名は新たに付け直されます。", text), intervalDeleteToolStripMenuItem.Text) == DialogResult.Yes)
				{
					// Rubbers are cleared while the checked intervals still exist, so their entity
					// colors can still be reset to Green.
					ClearRubbers();
					enumerator = ((IEnumerable)list).GetEnumerator();
					while (enumerator.MoveNext())
					{
						LiftingHeightInterval liftingHeightInterval3 = (LiftingHeightInterval)enumerator.Current;
						liftingHeightSet.Remove(liftingHeightInterval3.Name);
					}
					// Names are renumbered only after every checked interval is removed, because
					// removal looks intervals up by name.
					liftingHeightSet.UpdateIntervalNames();
					SetSystem(targetSystemId);
					document.SetDirtyOfCalculations();
					UpdateAllRubbers();
				}
				return;
			}
			if (SystemDuct == null)
			{
				return;
			}
			// Duct branch: the same delete of checked intervals, on the StaticPressureSet.
			StaticPressureSet staticPressureSet = SystemDuct.GetStaticPressureSet();
			List<StaticPressureInterval> checkedIntervals = new List<StaticPressureInterval>();
			for (int j = 0; j < staticPressureSet.IntervalCount; j++)
			{
				StaticPressureInterval staticPressureInterval = staticPressureSet.get_Interval(j);
				if (staticPressureInterval.DisplayRubber)
				{
					checkedIntervals.Add(staticPressureInterval);
				}
			}
			if (checkedIntervals.Count == 0)
			{
				Application.MessageBox.ShowWarning("削除する区間が選択されていません。削除する区間にチェックを入れてから削除を選択してください。", intervalDeleteToolStripMenuItem.Text);
				return;
			}
			string intervalNames = "";
			{
				var enumer = checkedIntervals.GetEnumerator();
				if (enumer.MoveNext())
				{
					do
					{
						var staticPressureInterval3 = enumer.Current;
						if (!string.IsNullOrEmpty(intervalNames))
						{
							intervalNames += ",";
						}
						intervalNames += staticPressureInterval3.Name;
					} while (enumer.MoveNext());
				}
			}
			if (Application.MessageBox.ShowInformationYesNo(string.Format("チェックの入った区間({0})を削除します。よろしいですか。\r\n※削除後、区間名は新たに付け直されます。", intervalNames), intervalDeleteToolStripMenuItem.Text) == DialogResult.Yes)
			{
				ClearRubbers();
                {
					var enumer = checkedIntervals.GetEnumerator();
					if (enumer.MoveNext())
					{
						do
						{
							var staticPressureInterval3 = enumer.Current;
							staticPressureSet.Remove(staticPressureInterval3.Name);
						} while (enumer.MoveNext());
					}
				}
				staticPressureSet.UpdateIntervalNames();
				SetSystem(targetSystemId);
				document.SetDirtyOfCalculations();
				UpdateAllRubbers();
			}
		}

		/// <summary>
		/// After confirmation, resets the overwritten settings of every checked interval. The
		/// intervals and their names are kept; otherwise the steps match delete.
		/// </summary>
		private void IntervalResetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!(TargetSystem is SimulationSystemSmokeExhaust) && !(TargetSystem is SimulationSystemStaticPressure))
			{
				SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
				if (simulationSystemLiftingHeight == null)
				{
					return;
				}
				LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				List<LiftingHeightInterval> list = new List<LiftingHeightInterval>();
				for (int i = 0; i < liftingHeightSet.IntervalCount; i++)
				{
					LiftingHeightInterval liftingHeightInterval = liftingHeightSet.get_Interval(i);
					if (liftingHeightInterval.DisplayRubber)
					{
						list.Add(liftingHeightInterval);
					}
				}
				if (list.Count == 0)
				{
					Application.MessageBox.ShowWarning("リセットする区間が選択されていません。リセットする区間にチェックを入れてからリセットを選択してください。", intervalResetToolStripMenuItem.Text);
					return;
				}
				string text = "";
				IEnumerator enumerator = ((IEnumerable)list).GetEnumerator();
				while (enumerator.MoveNext())
				{
					LiftingHeightInterval liftingHeightInterval2 = (LiftingHeightInterval)enumerator.Current;
					if (!string.IsNullOrEmpty(text))
					{
						text += ",";
					}
					text += liftingHeightInterval2!.Name;
				}
				if (Application.MessageBox.ShowInformationYesNo(string.Format("チェックの入った区間({0})の設定をリセットします。よろしいですか。", text), intervalResetToolStripMenuItem.Text) == DialogResult.Yes)
				{
					ClearRubbers();
					enumerator = ((IEnumerable)list).GetEnumerator();
					while (enumerator.MoveNext())
					{
						LiftingHeightInterval liftingHeightInterval3 = (LiftingHeightInterval)enumerator.Current;
						liftingHeightInterval3.ClearOverwrite();
					}
					SetSystem(targetSystemId);
					document.SetDirtyOfCalculations();
					UpdateAllRubbers();
				}
				return;
			}
			if (SystemDuct == null)
			{
				return;
			}
			StaticPressureSet staticPressureSet = SystemDuct.GetStaticPressureSet();
			List<StaticPressureInterval> checkedIntervals = new List<StaticPressureInterval>();
			for (int j = 0; j < staticPressureSet.IntervalCount; j++)
			{
				StaticPressureInterval staticPressureInterval = staticPressureSet.get_Interval(j);
				if (staticPressureInterval.DisplayRubber)
				{
					checkedIntervals.Add(staticPressureInterval);
				}
			}
			if (checkedIntervals.Count == 0)
			{
				Application.MessageBox.ShowWarning("リセットする区間が選択されていません。リセットする区間にチェックを入れてからリセットを選択してください。", intervalResetToolStripMenuItem.Text);
				return;
			}
			string intervalNames = "";
            {
				var enumer = checkedIntervals.GetEnumerator();
				if (enumer.MoveNext())
                {
                    do
                    {
						var staticPressureInterval3 = enumer.Current;
						if (!string.IsNullOrEmpty(intervalNames))
						{
							intervalNames += ",";
						}
						intervalNames += staticPressureInterval3.Name;
                    }while (enumer.MoveNext()); 
                }
            }
			if (Application.MessageBox.ShowInformationYesNo(string.Format("チェックの入った区間({0})の設定をリセットします。よろしいですか。", intervalNames), intervalResetToolStripMenuItem.Text) == DialogResult.Yes)
			{
				ClearRubbers();
				{
					var enumer = checkedIntervals.GetEnumerator();
					if (enumer.MoveNext())
					{
						do
						{
							var staticPressureInterval3 = enumer.Current;
							staticPressureInterval3.ClearOverwrite();
						} while (enumer.MoveNext());
					}
				}
				SetSystem(targetSystemId);
				document.SetDirtyOfCalculations();
				UpdateAllRubbers();
			}
		}

		/// <summary>
		/// Opens the temperature dialog for a lifting-height set. The set is changed and
		/// UpdateLiftingHeight is called only when the user confirms with OK and the value differs
		/// from the current one.
		/// </summary>
		private void FlatButtonTemperature_Click(object sender, EventArgs e)
		{
			SimulationSystemLiftingHeight simulationSystemLiftingHeight = TargetSystem as SimulationSystemLiftingHeight;
			if (simulationSystemLiftingHeight != null)
			{
				LiftingHeightSet liftingHeightSet = simulationSystemLiftingHeight.GetLiftingHeightSet();
				SimulationTemperatureDialog simulationTemperatureDialog = new SimulationTemperatureDialog();
				simulationTemperatureDialog.Temperature = liftingHeightSet.Temperature;
				if (Application.ModalDialog.Show(simulationTemperatureDialog, this) == DialogResult.OK && liftingHeightSet.Temperature != simulationTemperatureDialog.Temperature)
				{
					liftingHeightSet.Temperature = simulationTemperatureDialog.Temperature;
					document.UpdateLiftingHeight();
				}
				GC.KeepAlive(this);
			}
		}
	}
}
