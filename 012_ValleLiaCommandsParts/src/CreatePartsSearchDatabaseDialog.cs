/*
 * Shows a fixed dialog of check boxes that choose which parts sets go into the parts search
 * database and whether existing data is overwritten. OnLoad restores each box from
 * Application.Parameters, and OnFormClosed writes every box back whichever button closed the form,
 * so the next opening shows the last choices. The system box gates the three language boxes. Its
 * CheckedChanged handler enables or disables them, and each language property is true only when
 * both the system box and that language box are checked.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Dialog for choosing which parts to include when creating the parts search database.
	/// </summary>
	public class CreatePartsSearchDatabaseDialog : Form
	{
		private System.Windows.Forms.CheckBox checkBoxSystem;
		private System.Windows.Forms.CheckBox checkBoxJP;
		private System.Windows.Forms.CheckBox checkBoxCN;
		private System.Windows.Forms.CheckBox checkBoxEN;
		private System.Windows.Forms.CheckBox checkBoxUser;
		private System.Windows.Forms.CheckBox checkBoxOverwrite;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components = null;

		public CreatePartsSearchDatabaseDialog()
		{
			// InitializeComponent creates the controls, so it must run before the font setup and
			// before OnLoad or any property reads them.
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreatePartsSearchDatabaseDialog));
			this.checkBoxSystem = new System.Windows.Forms.CheckBox();
			this.checkBoxJP = new System.Windows.Forms.CheckBox();
			this.checkBoxCN = new System.Windows.Forms.CheckBox();
			this.checkBoxEN = new System.Windows.Forms.CheckBox();
			this.checkBoxUser = new System.Windows.Forms.CheckBox();
			this.checkBoxOverwrite = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkBoxSystem
			// 
			resources.ApplyResources(this.checkBoxSystem, "checkBoxSystem");
			this.checkBoxSystem.Checked = true;
			this.checkBoxSystem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxSystem.Name = "checkBoxSystem";
			this.checkBoxSystem.UseVisualStyleBackColor = true;
			this.checkBoxSystem.CheckedChanged += new System.EventHandler(this.CheckBoxSystem_CheckedChanged);
			// 
			// checkBoxJP
			// 
			resources.ApplyResources(this.checkBoxJP, "checkBoxJP");
			this.checkBoxJP.Checked = true;
			this.checkBoxJP.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxJP.Name = "checkBoxJP";
			this.checkBoxJP.UseVisualStyleBackColor = true;
			// 
			// checkBoxCN
			// 
			resources.ApplyResources(this.checkBoxCN, "checkBoxCN");
			this.checkBoxCN.Checked = true;
			this.checkBoxCN.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCN.Name = "checkBoxCN";
			this.checkBoxCN.UseVisualStyleBackColor = true;
			// 
			// checkBoxEN
			// 
			resources.ApplyResources(this.checkBoxEN, "checkBoxEN");
			this.checkBoxEN.Checked = true;
			this.checkBoxEN.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxEN.Name = "checkBoxEN";
			this.checkBoxEN.UseVisualStyleBackColor = true;
			// 
			// checkBoxUser
			// 
			resources.ApplyResources(this.checkBoxUser, "checkBoxUser");
			this.checkBoxUser.Checked = true;
			this.checkBoxUser.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxUser.Name = "checkBoxUser";
			this.checkBoxUser.UseVisualStyleBackColor = true;
			// 
			// checkBoxOverwrite
			// 
			resources.ApplyResources(this.checkBoxOverwrite, "checkBoxOverwrite");
			this.checkBoxOverwrite.Name = "checkBoxOverwrite";
			this.checkBoxOverwrite.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// CreatePartsSearchDatabaseDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.checkBoxUser);
			this.Controls.Add(this.checkBoxOverwrite);
			this.Controls.Add(this.checkBoxEN);
			this.Controls.Add(this.checkBoxCN);
			this.Controls.Add(this.checkBoxSystem);
			this.Controls.Add(this.checkBoxJP);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CreatePartsSearchDatabaseDialog";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// For example, with the system box unchecked and JP checked this gives false; the JP
		/// choice is kept but not used.
		/// </summary>
		public bool CreateSystemPartsJP { get { return checkBoxSystem.Checked && checkBoxJP.Checked; } }

		public bool CreateSystemPartsCN { get { return checkBoxSystem.Checked && checkBoxCN.Checked; } }

		public bool CreateSystemPartsEN { get { return checkBoxSystem.Checked && checkBoxEN.Checked; } }

		public bool CreateUserParts { get { return checkBoxUser.Checked; } }

		public bool Overwrite       { get { return checkBoxOverwrite.Checked; } }

		protected override void OnLoad(EventArgs e)
		{
			// The designer leaves the system box checked, so its CheckedChanged handler runs only
			// when the stored value is false, and then the language boxes are disabled before the
			// dialog shows. By default the system box and the three language boxes are on, and
			// user parts and overwrite are off.
			checkBoxSystem.Checked  = Application.Parameters.GetBoolean("Cmd.Facility.CreatePartsSearchDatabase.CreateSystem"   , true);
			checkBoxJP.Checked      = Application.Parameters.GetBoolean("Cmd.Facility.CreatePartsSearchDatabase.CreateJP"       , true);
			checkBoxCN.Checked      = Application.Parameters.GetBoolean("Cmd.Facility.CreatePartsSearchDatabase.CreateCN"       , true);
			checkBoxEN.Checked      = Application.Parameters.GetBoolean("Cmd.Facility.CreatePartsSearchDatabase.CreateEN"       , true);
			checkBoxUser.Checked    = Application.Parameters.GetBoolean("Cmd.Facility.CreatePartsSearchDatabase.CreateUser"     , false);
			checkBoxOverwrite.Checked = Application.Parameters.GetBoolean("Cmd.Facility.CreatePartsSearchDatabase.Overwrite"     , false);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// The values are saved on every close, Cancel included. They are written before
			// base.OnFormClosed, so FormClosed subscribers already see the stored settings.
			Application.Parameters.set_Boolean("Cmd.Facility.CreatePartsSearchDatabase.CreateSystem"   , checkBoxSystem.Checked);
			Application.Parameters.set_Boolean("Cmd.Facility.CreatePartsSearchDatabase.CreateJP"       , checkBoxJP.Checked);
			Application.Parameters.set_Boolean("Cmd.Facility.CreatePartsSearchDatabase.CreateCN"       , checkBoxCN.Checked);
			Application.Parameters.set_Boolean("Cmd.Facility.CreatePartsSearchDatabase.CreateEN"       , checkBoxEN.Checked);
			Application.Parameters.set_Boolean("Cmd.Facility.CreatePartsSearchDatabase.CreateUser"     , checkBoxUser.Checked);
			Application.Parameters.set_Boolean("Cmd.Facility.CreatePartsSearchDatabase.Overwrite"      , checkBoxOverwrite.Checked);
			base.OnFormClosed(e);
		}

		private void CheckBoxSystem_CheckedChanged(object sender, EventArgs e)
		{
			// Only Enabled changes and the language boxes keep their Checked state, so checking
			// the system box again restores the earlier language choices.
			checkBoxJP.Enabled = checkBoxSystem.Checked;
			checkBoxCN.Enabled = checkBoxSystem.Checked;
			checkBoxEN.Enabled = checkBoxSystem.Checked;
		}
	}
}
