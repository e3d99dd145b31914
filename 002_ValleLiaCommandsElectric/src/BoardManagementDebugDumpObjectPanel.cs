/*
 * Shows a board item for inspection as two DumpObjectPanel views in a split container. The left
 * pane shows the item's BoardTypeSettingTypeInfo and the right pane shows the board item itself.
 * The panels are created in the constructor after InitializeComponent, because the split container
 * must already exist to host them.
 */
namespace ValleLia.Commands.Electric
{
    #region Using directives
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    #endregion
    public class BoardManagementDebugDumpObjectPanel : UserControl
	{
		private ValleLia.Forms.Controls.SplitContainer primaryTableSplitContainer;

		private Container components;

		private DumpObjectPanel dumpBoardTypeObjectPanel;

		private DumpObjectPanel dumpBoardItemObjectPanel;

		public BoardManagementDebugDumpObjectPanel(ElectricBoardManagementInfoBoardItem boardItem)
		{
			// If any step throws, the finally block disposes the control before the exception
			// propagates.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				// Each panel is docked to fill its half of the splitter: Panel1 holds the type
				// info and Panel2 holds the board item.
				DumpObjectPanel dumpObjectPanel = new DumpObjectPanel();
				dumpBoardTypeObjectPanel = dumpObjectPanel;
				dumpObjectPanel.Dock = DockStyle.Fill;
				primaryTableSplitContainer.Panel1.Controls.Add(dumpBoardTypeObjectPanel);
				dumpBoardTypeObjectPanel.SetObject(boardItem.BoardTypeSettingTypeInfo);
				dumpObjectPanel = new DumpObjectPanel();
				dumpBoardItemObjectPanel = dumpObjectPanel;
				dumpObjectPanel.Dock = DockStyle.Fill;
				primaryTableSplitContainer.Panel2.Controls.Add(dumpBoardItemObjectPanel);
				dumpBoardItemObjectPanel.SetObject(boardItem);
				GC.KeepAlive(this);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Lays out a 400 by 200 control with the splitter at 198, designed at 96 DPI and scaled by
		/// DPI at runtime.
		/// </summary>
		private void InitializeComponent()
		{
			primaryTableSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
			((ISupportInitialize)primaryTableSplitContainer).BeginInit();
			primaryTableSplitContainer.SuspendLayout();
			SuspendLayout();
			primaryTableSplitContainer.Dock = DockStyle.Fill;
			primaryTableSplitContainer.Location = new System.Drawing.Point(0, 0);
			primaryTableSplitContainer.Name = "primaryTableSplitContainer";
			primaryTableSplitContainer.Size = new System.Drawing.Size(400, 200);
			primaryTableSplitContainer.SplitterDistance = 198;
			primaryTableSplitContainer.TabIndex = 2;
			SizeF sizeF = new SizeF(96f, 96f);
			AutoScaleDimensions = sizeF;
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			Controls.Add(primaryTableSplitContainer);
			Name = "BoardManagementDebugDumpObjectPanel";
			Size = new System.Drawing.Size(400, 200);
			((ISupportInitialize)primaryTableSplitContainer).EndInit();
			primaryTableSplitContainer.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Disposes the components container when disposing, and the base disposal always runs
		/// through the finally block.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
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

		private void DisposeComponents()
		{
			Container container = components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}
	}
}
