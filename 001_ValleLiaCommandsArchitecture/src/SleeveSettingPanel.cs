/*
 * Defines part of a Windows Forms user control for editing lists of sleeve sizes, with tab pages
 * for pipe, refrigerant pipe, two-wall pipe, duct, spiral duct and electric items. The constructor
 * builds the designer controls, then runs further state setup and DPI font setup, and disposes the
 * half-built control if any of these steps throws. The control keeps the settings object, six
 * stored key handlers and a validation flag as fields. DisposeComponents releases the designer's
 * component container.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// スリーブサイズ一覧の設定パネル。
	/// </summary>
	public partial class SleeveSettingPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Designer-created controls: InitializeComponent builds and lays them out, so they are
		/// null until it has run and must not be used by any code that runs earlier.
		/// </summary>
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPagePipe;
		private System.Windows.Forms.TabPage tabPageRefrigerant;
		private System.Windows.Forms.TabPage tabPageTwoWallPipe;
		private System.Windows.Forms.TabPage tabPageDuct;
		private System.Windows.Forms.TabPage tabPageSpiralDuct;
		private System.Windows.Forms.GroupBox groupBox8;
		private ValleLia.Forms.Controls.FlatButton buttonPurposeAssignmentDuct;
		private ValleLia.Forms.Controls.SplitContainer splitContainer13;
		private System.Windows.Forms.GroupBox groupBox5;
		private ValleLia.Forms.Controls.ValueBox valueBoxPolygon;
		private System.Windows.Forms.GroupBox groupBox4;
		private ValleLia.Forms.Controls.ValueBox valueBoxRectangular;
		private System.Windows.Forms.TabPage tabPageElectric;
		private System.Windows.Forms.GroupBox groupBox14;
		private ValleLia.Forms.Controls.FlatButton buttonRowAddConduitPipe;
		private ValleLia.Forms.Controls.FlatButton buttonRowDeleteConduitPipe;
		private ValleLia.Forms.Controls.DataGridView dataGridViewConduitPipe;
		private System.Windows.Forms.GroupBox groupBox15;
		private ValleLia.Forms.Controls.FlatButton buttonRowAddCable;
		private ValleLia.Forms.Controls.FlatButton buttonRowDeleteCable;
		private ValleLia.Forms.Controls.DataGridView dataGridViewCable;
		private System.Windows.Forms.GroupBox groupBox10;
		private ValleLia.Forms.Controls.ValueBox valueBoxCableRack;
		private System.Windows.Forms.GroupBox groupBox11;
		private ValleLia.Forms.Controls.ValueBox valueBoxRaceway;
		private System.Windows.Forms.GroupBox groupBox12;
		private ValleLia.Forms.Controls.ValueBox valueBoxCableDuct;
		private System.Windows.Forms.GroupBox groupBox13;
		private ValleLia.Forms.Controls.ValueBox valueBoxBusDuct;
		private ValleLia.Forms.Controls.ValueBox valueBoxConduitPipe;
		private ValleLia.Forms.Controls.ValueBox valueBoxCable;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripPipe;
		private System.Windows.Forms.ToolStripMenuItem menuItemCopyPipe;
		private System.Windows.Forms.ToolStripMenuItem menuItemEditPipe;
		private System.Windows.Forms.ToolStripMenuItem menuItemDeletePipe;
		private System.Windows.Forms.ToolStripMenuItem menuItemSortPipe;
		private ValleLia.Forms.Controls.ValueBox valueBoxDuctSize;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripDuct;
		private System.Windows.Forms.ToolStripMenuItem menuItemCopyDuct;
		private System.Windows.Forms.ToolStripMenuItem menuItemEditDuct;
		private System.Windows.Forms.ToolStripMenuItem menuItemDeleteDuct;
		private System.Windows.Forms.ToolStripMenuItem menuItemSortDuct;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox valueBoxPipeRemarks;
		private ValleLia.Forms.Controls.DataGridView dataGridViewPipe;
		private ValleLia.Forms.Controls.SplitFlatButton splitFlatButtonAddPipe;
		private System.Windows.Forms.Label label18;
		private ValleLia.Forms.Controls.SplitFlatButton splitFlatButtonAddDuct;
		private ValleLia.Forms.Controls.ValueBox valueBoxDuctName;
		private ValleLia.Forms.Controls.SplitFlatButton splitFlatButtonAddSpiralDuct;
		private ValleLia.Forms.Controls.ValueBox valueBoxSpiralDuctName;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.ValueBox valueBoxSpiralDuctRemarks;
		private ValleLia.Forms.Controls.DataGridView dataGridViewSpiralDuct;
		private ValleLia.Forms.Controls.FlatButton buttonPurposeAssignmentPipe;
		private ValleLia.Forms.Controls.ValueBox valueBoxRefrigerantPipeName;
		private System.Windows.Forms.GroupBox groupBox3;
		private ValleLia.Forms.Controls.ValueBox valueBoxRefrigerantPipeRemarks;
		private ValleLia.Forms.Controls.DataGridView dataGridViewRefrigerantPipe;
		private ValleLia.Forms.Controls.ValueBox valueBoxTwoWallPipe;
		private ValleLia.Forms.Controls.FlatButton buttonRowAddTwoWallPipe;
		private ValleLia.Forms.Controls.FlatButton buttonRowDeleteTwoWallPipe;
		private ValleLia.Forms.Controls.DataGridView dataGridViewTwoWallPipe;
		private ValleLia.Forms.Controls.SplitFlatButton splitFlatButtonAddRefrigerantPipe;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripRefrigerantPipe;
		private System.Windows.Forms.ToolStripMenuItem menuItemCopyRefrigerantPipe;
		private System.Windows.Forms.ToolStripMenuItem menuItemEditRefrigerantPipe;
		private System.Windows.Forms.ToolStripMenuItem menuItemDeleteRefrigerantPipe;
		private System.Windows.Forms.ToolStripMenuItem menuItemSortRefrigerantPipe;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripSpiralDuct;
		private System.Windows.Forms.ToolStripMenuItem menuItemCopySpiralDuct;
		private System.Windows.Forms.ToolStripMenuItem menuItemEditSpiralDuct;
		private System.Windows.Forms.ToolStripMenuItem menuItemDeleteSpiralDuct;
		private System.Windows.Forms.ToolStripMenuItem menuItemSortSpiralDuct;
		private ValleLia.Forms.Controls.FlatButton buttonRowAddPipe;
		private ValleLia.Forms.Controls.FlatButton buttonRowDeletePipe;
		private ValleLia.Forms.Controls.FlatButton buttonRowAddRefrigerantPipe;
		private ValleLia.Forms.Controls.FlatButton buttonRowDeleteRefrigerantPipe;
		private ValleLia.Forms.Controls.FlatButton buttonRowAddSpiralDuct;
		private ValleLia.Forms.Controls.FlatButton buttonRowDeleteSpiralDuct;
		private ValleLia.Forms.Controls.ValueBox valueBoxDuctRemarks;
		private ValleLia.Forms.Controls.ValueBox valueBoxPipeName;
		private ValleLia.Forms.Controls.FlatButton buttonPurposeAssignmentRefrigerantPipe;
		private ValleLia.Forms.Controls.FlatButton buttonPurposeAssignmentSpiralDuct;
		private ValleLia.Forms.Controls.HelpIcon helpIcon;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnConduitPipe1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnConduitPipe2;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnCable1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnCable2;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnPipe1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnPipe2;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnRefrigerantPipe1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnRefrigerantPipe2;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnRefrigerantPipe3;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnSpiralDuct1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnSpiralDuct2;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnTwoWallPipe1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumnTwoWallPipe2;
		/// <summary>
		/// Container for designer components that are not child controls; it can stay null, which
		/// is why DisposeComponents checks it before disposing.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Starts as null, because the constructor does not assign it, so code that reads it must
		/// allow for that until it has been set.
		/// </summary>
		private SleeveSizeListSettings sleeveSizeListSettings;

		/// <summary>
		/// There is one stored handler per grid: pipe, refrigerant pipe, two-wall pipe, spiral
		/// duct, conduit pipe and cable. Keeping a handler in a field lets the same delegate
		/// instance that was attached be detached later, since removing a newly created delegate
		/// from an event would not match the one attached.
		/// </summary>
		private PreviewKeyDownEventHandler previewKeyDownDelegatePipe;
		private PreviewKeyDownEventHandler previewKeyDownDelegateRefrigerantPipe;
		private PreviewKeyDownEventHandler previewKeyDownDelegateTwoWallPipe;
		private PreviewKeyDownEventHandler previewKeyDownDelegateSpiralDuct;
		private PreviewKeyDownEventHandler previewKeyDownDelegateConduitPipe;
		private PreviewKeyDownEventHandler previewKeyDownDelegateCable;

		/// <summary>
		/// Defaults to false; it is a per-instance switch shared by whatever members of the class
		/// read it.
		/// </summary>
		private bool noCellValidating;

		// コンストラクタ。
		public SleeveSettingPanel()
		{
			// Becomes true only after every setup step has finished. The finally block uses it to
			// tell a successful construction from one that threw part way through.
			bool ok = false;
			try
			{
				// このメソッドはVisual Studioのフォームデザイナで必要です。
				this.InitializeComponent();
				// Runs only after InitializeComponent has returned, so all the designer controls
				// already exist when it starts.
				this.InitializeStates();
				// Comes after both initialization steps, so the font setup sees the finished
				// control tree rather than an empty one.
				Application.DpiHelper.SetupDefaultFont(this);
				// ISettingsPanel
				this.Text = "List of size";
				ok = true;
			}
			finally
			{
				// The try has no catch block, so any exception still reaches the caller after this
				// cleanup. The caller never receives the instance and so could not dispose it
				// itself; disposing here is the only chance to release what was already created.
				if (!ok)
				{
					this.Dispose();
				}
			}
		}

		// コンポーネントを破棄します。
		private void DisposeComponents()
		{
			// Reads the field once into a local, so the null check and the Dispose call act on the
			// same reference.
			IContainer container = this.components;
			if (container != null)
			{
				// Disposing the container also disposes each component that was added to it.
				container.Dispose();
			}
			// Keeps this panel reachable until the container has been disposed, so the garbage
			// collector cannot finalize it while this method is still running.
			GC.KeepAlive(this);
		}
	}
}
