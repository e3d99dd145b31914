/*
 * Dialog for choosing a layer group name, either from a list or by typing. Callers fill the
 * choices through GroupNames and read or preset the result through GroupName. The dialog's height
 * is fixed by its size limits, while its width may grow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Summary description for LayerGroupSettingDialog.
	/// </summary>
	public class LayerGroupSettingDialog : Form
	{
		private Button okButton;
		private Button cancelButton;
		private ComboBoxWithHeadline comboBoxWithHeadlineGroup;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Parameterless constructor for Designer.
		/// </summary>
		public LayerGroupSettingDialog()
		{
			// If any setup step fails, the form is disposed before the exception is rethrown.
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);

				// ダイアログのサイズを制限します. 
				MinimumSize = Size;
				MaximumSize = new System.Drawing.Size(Application.DpiHelper.ToDevice(1280), this.Height);

				GC.KeepAlive(this);
			}
			catch
			{
				// DISPOSE して終了します. 
				this.Dispose(true);
				throw;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerGroupSettingDialog));
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.comboBoxWithHeadlineGroup = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// comboBoxWithHeadlineGroup
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineGroup, "comboBoxWithHeadlineGroup");
			this.comboBoxWithHeadlineGroup.Name = "comboBoxWithHeadlineGroup";
			// 
			// LayerGroupSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.comboBoxWithHeadlineGroup);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayerGroupSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		public string GroupName
		{
			get
			{
				string value = this.comboBoxWithHeadlineGroup.Text;

				GC.KeepAlive(this);

				return value;
			}
			set
			{
				this.comboBoxWithHeadlineGroup.Text = value;

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Appends rather than replaces, so repeated calls accumulate items and duplicates within
		/// value are kept. The "グループ未設定" entry is added at the end only when it is missing.
		/// </summary>
		public List<string> GroupNames
		{
			set {
				foreach (string name in value)
					this.comboBoxWithHeadlineGroup.Items.Add(name);

				string noGroupSetting = "グループ未設定";
				if (!this.comboBoxWithHeadlineGroup.Items.Contains(noGroupSetting)) {
					string itemName = "グループ未設定";
					this.comboBoxWithHeadlineGroup.Items.Add(itemName);
				}

				GC.KeepAlive(this);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}

				GC.KeepAlive(this);
			}
			base.Dispose(disposing);
		}
	}
}
