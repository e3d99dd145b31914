/*
 * Hosts a BoardManagementPanel that edits copies of the board type setting, the board management
 * info and the main line management info, so the command's own objects are not edited. The
 * constructor clones the command's settings, then assigns BoardManagementInfo, which builds the
 * first panel. Each later assignment clones again and replaces the panel. After OK, the caller
 * reads the copies and the update dictionaries, which come from whichever panel is current.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 盤の管理ダイアログ: holds a BoardManagementPanel on copies of the board type setting, the board
	/// management info and the main line management info; the getters give the edited copies. In viewer
	/// mode (choose a circuit) the tables are not edited and the chosen row is read from SecondaryTablePanel.
	/// The panel is built again whenever BoardManagementInfo is set (BoardTypeSetting first).
	/// </summary>
	public class BoardManagementDialog : Form
	{
		private const string ParameterKey = "Cmd.Electric.BoardManagementDialog";

		private readonly ElectricCommand command;
		private readonly bool viewerMode;
		private readonly ElectricCircuitTypeSetting circuitTypeSetting;
		private ElectricBoardTypeSetting boardTypeSetting;
		private ElectricBoardManagementInfo boardManagementInfo;
		private ElectricMainLineManagementInfo mainLineManagementInfo;
		private BoardManagementPanel panel;
		private Panel panelHost;
		private Button okButton;
		private Button cancelButton;

		public BoardManagementDialog(ElectricCommand command, bool viewerMode, ElectricCircuitTypeSetting circuitTypeSetting)
		{
			this.command = command;
			this.viewerMode = viewerMode;
			this.circuitTypeSetting = circuitTypeSetting;
			this.boardTypeSetting = command.ElectricBoardTypeSetting.Clone();
			// Looked up, not created: a dialog opened to choose a circuit adds nothing to the drawing.
			var mainLineEntity = command.Database.FindEntity(typeof(ValleLia.Entities.Facility.ElectricMainLineManagementInfo)) as ValleLia.Entities.Facility.ElectricMainLineManagementInfo;
			// Without an entity, the main lines start from an empty info.
			this.mainLineManagementInfo = mainLineEntity != null ? mainLineEntity.GetElectricMainLineManagementInfo().Clone() : new ElectricMainLineManagementInfo();
			this.InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = viewerMode ? LanguageText.BoardManagementDialog.ViewerTitle : LanguageText.BoardManagementDialog.Title;
			// Must follow InitializeComponent, because the setter adds the first panel to
			// panelHost.
			this.BoardManagementInfo = null;
		}

		public ElectricBoardTypeSetting BoardTypeSetting
		{
			get { return this.boardTypeSetting; }
			// Cloning here does not rebuild the panel or relink the current board management info.
			// Both happen on the next BoardManagementInfo assignment.
			set { this.boardTypeSetting = value.Clone(); }
		}

		/// <summary>Null starts an empty one.</summary>
		public ElectricBoardManagementInfo BoardManagementInfo
		{
			get { return this.boardManagementInfo; }
			set
			{
				this.boardManagementInfo = value != null ? value.Clone() : new ElectricBoardManagementInfo();
				// Links the copy to the board type copy held at this moment.
				this.boardManagementInfo.SetReferenceBoardTypeSetting(this.boardTypeSetting);
				this.CreatePanel();
			}
		}

		public ElectricMainLineManagementInfo MainLineManagementInfo { get { return this.mainLineManagementInfo; } }
		/// <summary>
		/// These pass through to the current panel, so after a BoardManagementInfo assignment they
		/// return the new panel's values.
		/// </summary>
		public BoardManagementSecondaryTablePanel SecondaryTablePanel { get { return this.panel.SecondaryTablePanel; } }
		public Dictionary<uint, double> LoadCapacitiesForUpdateVA { get { return this.panel.LoadCapacitiesForUpdateVA; } }
		public Dictionary<uint, double> LoadCapacitiesForUpdateW { get { return this.panel.LoadCapacitiesForUpdateW; } }
		public Dictionary<uint, string> PhasesForUpdate { get { return this.panel.PhasesForUpdate; } }
		public Dictionary<uint, double> VoltagesForUpdate { get { return this.panel.VoltagesForUpdate; } }
		public Dictionary<uint, double> OpeRatedCurrentsForUpdate { get { return this.panel.OpeRatedCurrentsForUpdate; } }
		public Dictionary<uint, double> OpeMaxCurrentsForUpdate { get { return this.panel.OpeMaxCurrentsForUpdate; } }
		public Dictionary<uint, string> ConstructionSectionsForUpdate { get { return this.panel.ConstructionSectionsForUpdate; } }
		public Dictionary<uint, string> StartMethodsForUpdate { get { return this.panel.StartMethodsForUpdate; } }

		private void CreatePanel()
		{
			if (this.panel != null)
			{
				// The old panel is removed and disposed before the new one is added, so the host
				// holds one panel at a time.
				this.panelHost.Controls.Remove(this.panel);
				this.panel.Dispose();
			}
			this.panel = new BoardManagementPanel(this.command, this.viewerMode, this.boardManagementInfo, this.mainLineManagementInfo, this.circuitTypeSetting);
			this.panelHost.Controls.Add(this.panel);
		}

		public void AcquireParameters()
		{
			// Restores the window size, then the panel's own stored settings. UpdateParameters
			// saves both in the same order.
			ValleLia.Application.Parameters.GetWindowSize(ParameterKey, this);
			this.panel.AcquireParameters();
		}

		public void UpdateParameters()
		{
			ValleLia.Application.Parameters.SetWindowSize(ParameterKey, this);
			this.panel.UpdateParameters();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// KeyPreview lets the form see keys first, and the panel gets each key before the
			// normal KeyDown event is raised.
			this.panel.CallKeyDown(e);
			base.OnKeyDown(e);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// A cell being edited is taken in before OK hands the copies on.
			if (this.DialogResult == DialogResult.OK)
			{
				// Cancel skips these commits, so an unfinished cell edit is dropped.
				this.panel.SecondaryTablePanel.EndEditByCommit();
				this.panel.PrimaryTablePanel.EndEditByCommit();
			}
			base.OnFormClosing(e);
		}

		private void InitializeComponent()
		{
			this.panelHost = new Panel();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.panelHost.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panelHost.Location = new System.Drawing.Point(8, 8);
			this.panelHost.Size = new System.Drawing.Size(884, 510);
			this.panelHost.Name = "panelHost";
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(716, 526);
			this.okButton.Size = new System.Drawing.Size(85, 25);
			this.okButton.Text = "OK";
			this.okButton.Name = "okButton";
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(807, 526);
			this.cancelButton.Size = new System.Drawing.Size(85, 25);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Name = "cancelButton";
			this.CancelButton = this.cancelButton;
			this.KeyPreview = true;
			this.ClientSize = new System.Drawing.Size(900, 559);
			this.Controls.AddRange(new Control[] { this.panelHost, this.okButton, this.cancelButton });
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "BoardManagementDialog";
			this.ResumeLayout(false);
		}
	}
}
