/*
 * Lets the user choose which element kinds go into the generated script: thirteen check boxes, all
 * checked at start, plus OK and Cancel buttons whose DialogResult closes the form. After the
 * dialog is shown, the caller reads the Is properties, each of which returns its box's Checked
 * state; the dialog itself writes nothing.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// レブロスクリプト作成の対象（要素の種類）を選ぶダイアログ
	/// </summary>
	public class RebroScriptCreateDebugDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox checkBoxPipe;
		private System.Windows.Forms.CheckBox checkBoxDuct;
		private System.Windows.Forms.CheckBox checkBoxSpiralDuct;
		private System.Windows.Forms.CheckBox checkBoxFlexibleDuct;
		private System.Windows.Forms.CheckBox checkBoxElRack;
		private System.Windows.Forms.CheckBox checkBoxElectricWire;
		private System.Windows.Forms.CheckBox checkBoxParts;
		private System.Windows.Forms.CheckBox checkBoxAirDiffuser;
		private System.Windows.Forms.CheckBox checkBoxMachineFoundation;
		private System.Windows.Forms.CheckBox checkBoxSteel;
		private System.Windows.Forms.CheckBox checkBoxAccessDoor;
		private System.Windows.Forms.CheckBox checkBoxELPipe;
		private System.Windows.Forms.CheckBox checkBoxELCable;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// okButton is the AcceptButton and cancelButton is the CancelButton, so Enter and Esc
		/// close the dialog with OK and Cancel.
		/// </summary>
		private System.Windows.Forms.Button okButton;
		private System.ComponentModel.Container components = null;

		public RebroScriptCreateDebugDialog()
		{
			// InitializeComponent must run first, because the lines after it change the form it
			// builds.
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// InitializeComponent の枠なしを上書きする
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The boxes sit in two columns at x 12 and 162 and in rows 24 apart starting at y 12, with
		/// tab order running left to right and then down. A new box needs a Location, a TabIndex
		/// and a Controls.Add to appear, and the buttons' TabIndex values must move up to match.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkBoxPipe = new System.Windows.Forms.CheckBox();
			this.checkBoxDuct = new System.Windows.Forms.CheckBox();
			this.checkBoxSpiralDuct = new System.Windows.Forms.CheckBox();
			this.checkBoxFlexibleDuct = new System.Windows.Forms.CheckBox();
			this.checkBoxElRack = new System.Windows.Forms.CheckBox();
			this.checkBoxElectricWire = new System.Windows.Forms.CheckBox();
			this.checkBoxParts = new System.Windows.Forms.CheckBox();
			this.checkBoxAirDiffuser = new System.Windows.Forms.CheckBox();
			this.checkBoxMachineFoundation = new System.Windows.Forms.CheckBox();
			this.checkBoxSteel = new System.Windows.Forms.CheckBox();
			this.checkBoxAccessDoor = new System.Windows.Forms.CheckBox();
			this.checkBoxELPipe = new System.Windows.Forms.CheckBox();
			this.checkBoxELCable = new System.Windows.Forms.CheckBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkBoxPipe
			// 
			this.checkBoxPipe.AutoSize = true;
			this.checkBoxPipe.Checked = true;
			this.checkBoxPipe.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxPipe.Location = new System.Drawing.Point(12, 12);
			this.checkBoxPipe.Name = "checkBoxPipe";
			this.checkBoxPipe.Size = new System.Drawing.Size(140, 19);
			this.checkBoxPipe.TabIndex = 0;
			this.checkBoxPipe.Text = "配管";
			this.checkBoxPipe.UseVisualStyleBackColor = true;
			// 
			// checkBoxDuct
			// 
			this.checkBoxDuct.AutoSize = true;
			this.checkBoxDuct.Checked = true;
			this.checkBoxDuct.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxDuct.Location = new System.Drawing.Point(162, 12);
			this.checkBoxDuct.Name = "checkBoxDuct";
			this.checkBoxDuct.Size = new System.Drawing.Size(140, 19);
			this.checkBoxDuct.TabIndex = 1;
			this.checkBoxDuct.Text = "ダクト";
			this.checkBoxDuct.UseVisualStyleBackColor = true;
			// 
			// checkBoxSpiralDuct
			// 
			this.checkBoxSpiralDuct.AutoSize = true;
			this.checkBoxSpiralDuct.Checked = true;
			this.checkBoxSpiralDuct.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxSpiralDuct.Location = new System.Drawing.Point(12, 36);
			this.checkBoxSpiralDuct.Name = "checkBoxSpiralDuct";
			this.checkBoxSpiralDuct.Size = new System.Drawing.Size(140, 19);
			this.checkBoxSpiralDuct.TabIndex = 2;
			this.checkBoxSpiralDuct.Text = "スパイラルダクト";
			this.checkBoxSpiralDuct.UseVisualStyleBackColor = true;
			// 
			// checkBoxFlexibleDuct
			// 
			this.checkBoxFlexibleDuct.AutoSize = true;
			this.checkBoxFlexibleDuct.Checked = true;
			this.checkBoxFlexibleDuct.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxFlexibleDuct.Location = new System.Drawing.Point(162, 36);
			this.checkBoxFlexibleDuct.Name = "checkBoxFlexibleDuct";
			this.checkBoxFlexibleDuct.Size = new System.Drawing.Size(140, 19);
			this.checkBoxFlexibleDuct.TabIndex = 3;
			this.checkBoxFlexibleDuct.Text = "フレキシブルダクト";
			this.checkBoxFlexibleDuct.UseVisualStyleBackColor = true;
			// 
			// checkBoxElRack
			// 
			this.checkBoxElRack.AutoSize = true;
			this.checkBoxElRack.Checked = true;
			this.checkBoxElRack.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxElRack.Location = new System.Drawing.Point(12, 60);
			this.checkBoxElRack.Name = "checkBoxElRack";
			this.checkBoxElRack.Size = new System.Drawing.Size(140, 19);
			this.checkBoxElRack.TabIndex = 4;
			this.checkBoxElRack.Text = "ラック";
			this.checkBoxElRack.UseVisualStyleBackColor = true;
			// 
			// checkBoxElectricWire
			// 
			this.checkBoxElectricWire.AutoSize = true;
			this.checkBoxElectricWire.Checked = true;
			this.checkBoxElectricWire.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxElectricWire.Location = new System.Drawing.Point(162, 60);
			this.checkBoxElectricWire.Name = "checkBoxElectricWire";
			this.checkBoxElectricWire.Size = new System.Drawing.Size(140, 19);
			this.checkBoxElectricWire.TabIndex = 5;
			this.checkBoxElectricWire.Text = "電線";
			this.checkBoxElectricWire.UseVisualStyleBackColor = true;
			// 
			// checkBoxParts
			// 
			this.checkBoxParts.AutoSize = true;
			this.checkBoxParts.Checked = true;
			this.checkBoxParts.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxParts.Location = new System.Drawing.Point(12, 84);
			this.checkBoxParts.Name = "checkBoxParts";
			this.checkBoxParts.Size = new System.Drawing.Size(140, 19);
			this.checkBoxParts.TabIndex = 6;
			this.checkBoxParts.Text = "部材";
			this.checkBoxParts.UseVisualStyleBackColor = true;
			// 
			// checkBoxAirDiffuser
			// 
			this.checkBoxAirDiffuser.AutoSize = true;
			this.checkBoxAirDiffuser.Checked = true;
			this.checkBoxAirDiffuser.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAirDiffuser.Location = new System.Drawing.Point(162, 84);
			this.checkBoxAirDiffuser.Name = "checkBoxAirDiffuser";
			this.checkBoxAirDiffuser.Size = new System.Drawing.Size(140, 19);
			this.checkBoxAirDiffuser.TabIndex = 7;
			this.checkBoxAirDiffuser.Text = "制気口";
			this.checkBoxAirDiffuser.UseVisualStyleBackColor = true;
			// 
			// checkBoxMachineFoundation
			// 
			this.checkBoxMachineFoundation.AutoSize = true;
			this.checkBoxMachineFoundation.Checked = true;
			this.checkBoxMachineFoundation.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMachineFoundation.Location = new System.Drawing.Point(12, 108);
			this.checkBoxMachineFoundation.Name = "checkBoxMachineFoundation";
			this.checkBoxMachineFoundation.Size = new System.Drawing.Size(140, 19);
			this.checkBoxMachineFoundation.TabIndex = 8;
			this.checkBoxMachineFoundation.Text = "機器基礎";
			this.checkBoxMachineFoundation.UseVisualStyleBackColor = true;
			// 
			// checkBoxSteel
			// 
			this.checkBoxSteel.AutoSize = true;
			this.checkBoxSteel.Checked = true;
			this.checkBoxSteel.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxSteel.Location = new System.Drawing.Point(162, 108);
			this.checkBoxSteel.Name = "checkBoxSteel";
			this.checkBoxSteel.Size = new System.Drawing.Size(140, 19);
			this.checkBoxSteel.TabIndex = 9;
			this.checkBoxSteel.Text = "鋼材";
			this.checkBoxSteel.UseVisualStyleBackColor = true;
			// 
			// checkBoxAccessDoor
			// 
			this.checkBoxAccessDoor.AutoSize = true;
			this.checkBoxAccessDoor.Checked = true;
			this.checkBoxAccessDoor.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAccessDoor.Location = new System.Drawing.Point(12, 132);
			this.checkBoxAccessDoor.Name = "checkBoxAccessDoor";
			this.checkBoxAccessDoor.Size = new System.Drawing.Size(140, 19);
			this.checkBoxAccessDoor.TabIndex = 10;
			this.checkBoxAccessDoor.Text = "点検口";
			this.checkBoxAccessDoor.UseVisualStyleBackColor = true;
			// 
			// checkBoxELPipe
			// 
			this.checkBoxELPipe.AutoSize = true;
			this.checkBoxELPipe.Checked = true;
			this.checkBoxELPipe.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxELPipe.Location = new System.Drawing.Point(162, 132);
			this.checkBoxELPipe.Name = "checkBoxELPipe";
			this.checkBoxELPipe.Size = new System.Drawing.Size(140, 19);
			this.checkBoxELPipe.TabIndex = 11;
			this.checkBoxELPipe.Text = "電気配管";
			this.checkBoxELPipe.UseVisualStyleBackColor = true;
			// 
			// checkBoxELCable
			// 
			this.checkBoxELCable.AutoSize = true;
			this.checkBoxELCable.Checked = true;
			this.checkBoxELCable.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxELCable.Location = new System.Drawing.Point(12, 156);
			this.checkBoxELCable.Name = "checkBoxELCable";
			this.checkBoxELCable.Size = new System.Drawing.Size(140, 19);
			this.checkBoxELCable.TabIndex = 12;
			this.checkBoxELCable.Text = "ケーブル";
			this.checkBoxELCable.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(136, 188);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 25);
			this.okButton.TabIndex = 13;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(217, 188);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.TabIndex = 14;
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// RebroScriptCreateDebugDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(304, 225);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.checkBoxELCable);
			this.Controls.Add(this.checkBoxELPipe);
			this.Controls.Add(this.checkBoxAccessDoor);
			this.Controls.Add(this.checkBoxSteel);
			this.Controls.Add(this.checkBoxMachineFoundation);
			this.Controls.Add(this.checkBoxAirDiffuser);
			this.Controls.Add(this.checkBoxParts);
			this.Controls.Add(this.checkBoxElectricWire);
			this.Controls.Add(this.checkBoxElRack);
			this.Controls.Add(this.checkBoxFlexibleDuct);
			this.Controls.Add(this.checkBoxSpiralDuct);
			this.Controls.Add(this.checkBoxDuct);
			this.Controls.Add(this.checkBoxPipe);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RebroScriptCreateDebugDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "レブロスクリプトの作成";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>配管をスクリプトに書くかどうか</summary>
		public bool IsPipe { get { return this.checkBoxPipe.Checked; } }
		/// <summary>ダクトをスクリプトに書くかどうか</summary>
		public bool IsDuct { get { return this.checkBoxDuct.Checked; } }
		/// <summary>スパイラルダクトをスクリプトに書くかどうか</summary>
		public bool IsSpiralDuct { get { return this.checkBoxSpiralDuct.Checked; } }
		/// <summary>フレキシブルダクトをスクリプトに書くかどうか</summary>
		public bool IsFlexibleDuct { get { return this.checkBoxFlexibleDuct.Checked; } }
		/// <summary>ラックをスクリプトに書くかどうか</summary>
		public bool IsElRack { get { return this.checkBoxElRack.Checked; } }
		/// <summary>電線をスクリプトに書くかどうか</summary>
		public bool IsElectricWire { get { return this.checkBoxElectricWire.Checked; } }
		/// <summary>部材をスクリプトに書くかどうか</summary>
		public bool IsParts { get { return this.checkBoxParts.Checked; } }
		/// <summary>制気口をスクリプトに書くかどうか</summary>
		public bool IsAirDiffuser { get { return this.checkBoxAirDiffuser.Checked; } }
		/// <summary>機器基礎をスクリプトに書くかどうか</summary>
		public bool IsMachineFoundation { get { return this.checkBoxMachineFoundation.Checked; } }
		/// <summary>鋼材をスクリプトに書くかどうか</summary>
		public bool IsSteel { get { return this.checkBoxSteel.Checked; } }
		/// <summary>点検口をスクリプトに書くかどうか</summary>
		public bool IsAccessDoor { get { return this.checkBoxAccessDoor.Checked; } }
		/// <summary>電気配管をスクリプトに書くかどうか</summary>
		public bool IsELPipe { get { return this.checkBoxELPipe.Checked; } }
		/// <summary>ケーブルをスクリプトに書くかどうか</summary>
		public bool IsELCable { get { return this.checkBoxELCable.Checked; } }
	}
}
