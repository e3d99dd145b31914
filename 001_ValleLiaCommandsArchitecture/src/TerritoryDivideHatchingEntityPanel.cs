/*
 * Lets the user pick any mix of five entity kinds (wall, pillar, beam, floor, machine foundation)
 * through check boxes, and keeps the choice in the application parameter store. AcquireParameters
 * loads each box, defaulting to true, and UpdateParameters writes them back under the same keys.
 * Each box's CheckedChanged handler keeps at least one box checked: a change that would leave all
 * five unchecked is undone silently, and any other change raises CheckedEntityChanged. The
 * skipEvent flag is the shared state that lets the loader and that undo step change boxes without
 * the handlers reacting.
 */
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
	public class TerritoryDivideHatchingEntityPanel : UserControl, ICommandChildPanel
	{
		public TerritoryDivideHatchingEntityPanel() : base()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so the check boxes already exist when it is applied.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			Text = "Target";
		}

		// Dispose implementation by generator
		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary> 
		private System.ComponentModel.Container components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary> 
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary> 
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TerritoryDivideHatchingEntityPanel));
			this.wallCheckBox = new System.Windows.Forms.CheckBox();
			this.pillarCheckBox = new System.Windows.Forms.CheckBox();
			this.beamCheckBox = new System.Windows.Forms.CheckBox();
			this.floorCheckBox = new System.Windows.Forms.CheckBox();
			this.machineFoundationCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// wallCheckBox
			// 
			resources.ApplyResources(this.wallCheckBox, "wallCheckBox");
			this.wallCheckBox.Name = "wallCheckBox";
			this.wallCheckBox.UseVisualStyleBackColor = true;
			this.wallCheckBox.CheckedChanged += new System.EventHandler(this.WallCheckBox_CheckedChanged);
			// 
			// pillarCheckBox
			// 
			resources.ApplyResources(this.pillarCheckBox, "pillarCheckBox");
			this.pillarCheckBox.Name = "pillarCheckBox";
			this.pillarCheckBox.UseVisualStyleBackColor = true;
			this.pillarCheckBox.CheckedChanged += new System.EventHandler(this.PillarCheckBox_CheckedChanged);
			// 
			// beamCheckBox
			// 
			resources.ApplyResources(this.beamCheckBox, "beamCheckBox");
			this.beamCheckBox.Name = "beamCheckBox";
			this.beamCheckBox.UseVisualStyleBackColor = true;
			this.beamCheckBox.CheckedChanged += new System.EventHandler(this.BeamCheckBox_CheckedChanged);
			// 
			// floorCheckBox
			// 
			resources.ApplyResources(this.floorCheckBox, "floorCheckBox");
			this.floorCheckBox.Name = "floorCheckBox";
			this.floorCheckBox.UseVisualStyleBackColor = true;
			this.floorCheckBox.CheckedChanged += new System.EventHandler(this.FloorCheckBox_CheckedChanged);
			// 
			// machineFoundationCheckBox
			// 
			resources.ApplyResources(this.machineFoundationCheckBox, "machineFoundationCheckBox");
			this.machineFoundationCheckBox.Name = "machineFoundationCheckBox";
			this.machineFoundationCheckBox.UseVisualStyleBackColor = true;
			this.machineFoundationCheckBox.CheckedChanged += new System.EventHandler(this.MachineFoundationCheckBox_CheckedChanged);
			// 
			// TerritoryDivideHatchingEntityPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.machineFoundationCheckBox);
			this.Controls.Add(this.floorCheckBox);
			this.Controls.Add(this.beamCheckBox);
			this.Controls.Add(this.pillarCheckBox);
			this.Controls.Add(this.wallCheckBox);
			this.Name = "TerritoryDivideHatchingEntityPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// While this is true, every CheckedChanged handler returns at once.
		/// </summary>
		private bool skipEvent;
		private CheckBox wallCheckBox;
		private CheckBox pillarCheckBox;
		private CheckBox beamCheckBox;
		private CheckBox floorCheckBox;
		private CheckBox machineFoundationCheckBox;

        /// <summary>
        /// Raised with null EventArgs, and only after a user change that leaves at least one box
        /// checked.
        /// </summary>
        public event System.EventHandler CheckedEntityChanged;

        /// <summary>
        /// The setters assign the box, which raises CheckedChanged when the value differs, so
        /// changes from code also go through the handlers' rules.
        /// </summary>
        public bool CheckedWall
        {
			get { return wallCheckBox.Checked; }
			set { wallCheckBox.Checked = value; }
        }

		public bool CheckedPillar
		{
			get { return pillarCheckBox.Checked; }
			set { pillarCheckBox.Checked = value; }
		}

		public bool CheckedBeam
		{
			get { return beamCheckBox.Checked; }
			set { beamCheckBox.Checked = value; }
		}

		public bool CheckedFloor
		{
			get { return floorCheckBox.Checked; }
			set { floorCheckBox.Checked = value; }
		}

		public bool CheckedMachineFoundation
		{
			get { return machineFoundationCheckBox.Checked; }
			set { machineFoundationCheckBox.Checked = value; }
		}

		#region ICommandChildPanel メンバ

		public virtual void AcquireParameters()
		{
			// The handlers return early while loading, so loaded values raise no
			// CheckedEntityChanged and are not held to the at-least-one rule.
			skipEvent = true;
			string paraName;
            paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedWall";
            // A missing key gives true, so a first run starts with all five kinds selected.
            CheckedWall = Parameters.GetBoolean(paraName, true);
			paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedPillar";
            CheckedPillar = Parameters.GetBoolean(paraName, true);
			paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedBeam";
            CheckedBeam = Parameters.GetBoolean(paraName, true);
			paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedFloor";
            CheckedFloor = Parameters.GetBoolean(paraName, true);
            paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedMachineFoundation";
            CheckedMachineFoundation = Parameters.GetBoolean(paraName, true);
			// Cleared so that later clicks are handled again.
			skipEvent = false;
		}

		public virtual void UpdateParameters()
		{
			string paraName;
			// These keys match those in AcquireParameters one for one, so values saved here are
			// the ones loaded there.
			paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedWall";
			Parameters.set_Boolean(paraName, CheckedWall);
			paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedPillar";
            Parameters.set_Boolean(paraName, CheckedPillar);
			paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedBeam";
            Parameters.set_Boolean(paraName, CheckedBeam);
			paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedFloor";
            Parameters.set_Boolean(paraName, CheckedFloor);
			paraName = "CmdPanel.Architecture.TerritoryDivideHatchingEntityPanel.CheckedMachineFoundation";
            Parameters.set_Boolean(paraName, CheckedMachineFoundation);
		}
		#endregion

		#region チェックボックスイベントハンドラ

		/// <summary>
		/// Returns true only when all five boxes are unchecked.
		/// </summary>
		private bool IsCheckedEmpty()
		{
			return !CheckedWall && !CheckedPillar && !CheckedBeam  && !CheckedFloor && !CheckedMachineFoundation;
		}

		private void WallCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (skipEvent) return;

			// For example, if only wall is checked and the user unchecks it, all five are now
			// false, so wall is checked again; that nested CheckedChanged is ignored because
			// skipEvent is set, and no event fires because the selection ends as it began.
			if (IsCheckedEmpty())
			{
                skipEvent = true;
				CheckedWall = true;
                skipEvent = false;
			}
			else
			{
				// Subscribers get null as EventArgs, so they cannot rely on e.
				CheckedEntityChanged?.Invoke(this, null);
			}
		}

		private void PillarCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (skipEvent) return;

            // Same rule as the wall handler, but it restores the pillar box.
            if (IsCheckedEmpty())
            {
                skipEvent = true;
                CheckedPillar = true;
                skipEvent = false;
            }
            else
            {
                CheckedEntityChanged?.Invoke(this, null);
            }
        }

		private void BeamCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (skipEvent) return;

            // Same rule, but it restores the beam box.
            if (IsCheckedEmpty())
            {
                skipEvent = true;
                CheckedBeam = true;
                skipEvent = false;
            }
            else
            {
                CheckedEntityChanged?.Invoke(this, null);
            }
        }

		private void FloorCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (skipEvent) return;

            // Same rule, but it restores the floor box.
            if (IsCheckedEmpty())
            {
                skipEvent = true;
                CheckedFloor = true;
                skipEvent = false;
            }
            else
            {
                CheckedEntityChanged?.Invoke(this, null);
            }
        }

		private void MachineFoundationCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (skipEvent) return;

			// Same rule, but it restores the machine foundation box.
			if (IsCheckedEmpty())
			{
                skipEvent = true;
				CheckedMachineFoundation = true;
                skipEvent = false;
            }
            else
			{
				CheckedEntityChanged?.Invoke(this, null);
			}
		}
		#endregion
	}
}
