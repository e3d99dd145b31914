/*
 * A small tool window with three buttons that each call one output method on the assigned panel
 * (Excel, CG or scene) and then close the dialog. When shown, the dialog registers with
 * FormManager as a drop-down, and it removes itself from FormManager when closed.
 */
namespace ValleLia.Drawing
{
	using static ValleLia.Application;
	using ValleLia.Forms;
	using System;
	using System.ComponentModel;
	using dcApp = ValleLia.Application;

	public class InterferenceOutputDlg : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button buttonExcel;
		private System.Windows.Forms.Button buttonCG;
		private System.Windows.Forms.Button buttonScene;

		/// <summary>
		/// The caller must assign this before any button is clicked, because every click handler
		/// calls into it without checking for null.
		/// </summary>
		public InterferencePanel panel;

		public InterferenceOutputDlg()
		{
			InitializeComponent();
			dcApp.DpiHelper.SetupDefaultFont((System.Windows.Forms.ContainerControl)this);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				base.Dispose(true);
			}
			else
				base.Dispose(false);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Drawing.InterferenceOutputDlg));
			this.buttonExcel = new System.Windows.Forms.Button();
			this.buttonCG = new System.Windows.Forms.Button();
			this.buttonScene = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// buttonExcel
			resources.ApplyResources(this.buttonExcel, "buttonExcel");
			this.buttonExcel.Name = "buttonExcel";
			this.buttonExcel.UseVisualStyleBackColor = true;
			this.buttonExcel.Click += new System.EventHandler(this.buttonExcel_Click);
			// buttonCG
			resources.ApplyResources(this.buttonCG, "buttonCG");
			this.buttonCG.Name = "buttonCG";
			this.buttonCG.UseVisualStyleBackColor = true;
			this.buttonCG.Click += new System.EventHandler(this.buttonCG_Click);
			// buttonScene
			resources.ApplyResources(this.buttonScene, "buttonScene");
			this.buttonScene.Name = "buttonScene";
			this.buttonScene.UseVisualStyleBackColor = true;
			this.buttonScene.Click += new System.EventHandler(this.buttonScene_Click);
			// InterferenceOutputDlg
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.buttonScene);
			this.Controls.Add(this.buttonCG);
			this.Controls.Add(this.buttonExcel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "InterferenceOutputDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			dcApp.FormManager.AddDropDown(this);
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			dcApp.FormManager.Remove(this);
		}

		private void buttonExcel_Click(object sender, EventArgs e)
		{
			panel.OutputExcel();
			this.Close();
		}

		private void buttonCG_Click(object sender, EventArgs e)
		{
			panel.OutputCG();
			this.Close();
		}

		private void buttonScene_Click(object sender, EventArgs e)
		{
			panel.OutputScene();
			this.Close();
		}
	}
}
