/*
 * Modal dialog that collects a wall material name and a fire-proof type for the wall list panel.
 * The caller passes the names already in use and whether it is editing. In edit mode the caller
 * presets WallMaterialName, FireProofType and BfEditWallMaterialName before showing the form.
 * Closing with OK runs the checks in OnFormClosing, which keep the form open on an empty or
 * duplicate name, so the caller reads the two properties only after an OK result.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture {
	public class OptionWallInfosEditDialog : Form, IMoveFocusByEnterKey {
		private ValueBox wallMaterialNameTextBox;
		private ValueBox fireProofTypeComboBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.ComponentModel.Container components;
		public string BfEditWallMaterialName;
		private System.Collections.Specialized.StringCollection usingWallMaterialName;
		private bool isEditMode;

		/// <summary>
		/// If any setup step throws, the finally block disposes the half-built form before the
		/// exception leaves the constructor.
		/// </summary>
		public OptionWallInfosEditDialog(System.Collections.Specialized.StringCollection usingWallMaterialName, bool isEdit) {
			bool initialized = false;
			try {
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.usingWallMaterialName = usingWallMaterialName;
				this.isEditMode = isEdit;
				if (isEdit) {
					this.Text = "Editing of wall material";
				} else {
					this.Text = "Addition of wall material";
					// Only a new entry gets a default choice, the first of the three resource
					// items; in edit mode the caller sets the value through FireProofType.
					this.fireProofTypeComboBox.SelectedIndex = 0;
				}
				GC.KeepAlive(this);
				initialized = true;
			} finally {
				if (!initialized) {
					base.Dispose(true);
				}
			}
		}

		//
		// 使用されているリソースに後処理を実行します。
		//
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					this.DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		#region Windows フォーム デザイナで生成されたコード

		private void DisposeComponents() {
			var container = this.components;
			if (container != null) {
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionWallInfosEditDialog));
			this.wallMaterialNameTextBox = new ValueBox();
			this.fireProofTypeComboBox = new ValueBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// wallMaterialNameTextBox
			// 
			resources.ApplyResources(this.wallMaterialNameTextBox, "wallMaterialNameTextBox");
			this.wallMaterialNameTextBox.Name = "wallMaterialNameTextBox";
			// 
			// fireProofTypeComboBox
			// 
			resources.ApplyResources(this.fireProofTypeComboBox, "fireProofTypeComboBox");
			((System.Collections.ArrayList)(this.fireProofTypeComboBox.Items)).Add(resources.GetString("fireProofTypeComboBox.Items"));
			((System.Collections.ArrayList)(this.fireProofTypeComboBox.Items)).Add(resources.GetString("fireProofTypeComboBox.Items1"));
			((System.Collections.ArrayList)(this.fireProofTypeComboBox.Items)).Add(resources.GetString("fireProofTypeComboBox.Items2"));
			this.fireProofTypeComboBox.Name = "fireProofTypeComboBox";
			this.fireProofTypeComboBox.Style = ValueBoxStyle.DropDownList;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// OptionWallInfosEditDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.wallMaterialNameTextBox);
			this.Controls.Add(this.fireProofTypeComboBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionWallInfosEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		#endregion Windows フォーム デザイナで生成されたコード.

		public string WallMaterialName {
			get {
				var result = this.wallMaterialNameTextBox.Value;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.wallMaterialNameTextBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		public string FireProofType {
			get {
				var result = this.fireProofTypeComboBox.Value;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.fireProofTypeComboBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		#region IMoveFocusByEnterKey

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			list.Add(this.wallMaterialNameTextBox, MoveFocusKeyGroup.OK);
			list.Add(this.fireProofTypeComboBox, MoveFocusKeyGroup.OK);
			GC.KeepAlive(this);
		}

		#endregion IMoveFocusByEnterKey

		protected override void OnFormClosing(FormClosingEventArgs e) {
			if (DialogResult == DialogResult.OK) {
				if (string.IsNullOrEmpty(this.WallMaterialName)) {
					ValleLia.Application.MessageBox.ShowError("Material is not inputed.", Text);
					e.Cancel = true;
					GC.KeepAlive(this);
				} else if (this.usingWallMaterialName.Contains(this.WallMaterialName)) {
					// The name the row held before editing is also in the used list, so keeping it
					// unchanged is accepted; any other name found there is rejected.
					if (this.WallMaterialName != this.BfEditWallMaterialName) {
						ValleLia.Application.MessageBox.ShowError("The same material is already used.", Text);
						e.Cancel = true;
						GC.KeepAlive(this);
					}
				}
			}
		}
	}
}
